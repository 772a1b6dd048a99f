using UnityEngine;

/// <summary>
/// The tutorial pop-up over the game view (GuiOverlayGame.showTutorial, driven by BasicTutorial):
/// the text of a Tip from the game data in a dark box at the top of the screen with an OK button,
/// and optionally a pulsing circle on the screen position the tip is about. It uses the game's
/// sprite and text layers, which stay on while the game view is shown.
/// </summary>
public class GuiTutorial : GuiHandler
{
	public static string GROUP_ID = "tutorial";
	
	public GuiElementGroup group;
	public GuiElement2D elemHilight;	// GuiOverlayGame.updatePulses pulses it while showHilight
	public bool showHilight;
	
	private GuiMgr guiMgr;
	private GuiOverlayGame guiGame;
	private GuiElement2D elemBg;
	private GuiElement2D elemText;
	private GuiElement2D elemOK;
	
	private bool showTitle;
	private bool useHilight = true;
	
	public GuiTutorial(GuiMgr guiMgr, GuiOverlayGame guiGame)
	{
		this.guiMgr = guiMgr;
		this.guiGame = guiGame;
		
		group = guiMgr.createGroup(GROUP_ID);
		group.handler = this;
		
		elemBg = guiMgr.CreateSprite(GROUP_ID, guiMgr.createBlackSprite(GuiMgr.SPRITE_LAYER_GAME));
		elemText = guiMgr.CreateLabel(GROUP_ID, string.Empty, Vector2.zero, GuiMgr.TEXT_PREFAB_UPPER_LEFT, TagInfo.LAYER_GUI_TEXT);
		elemOK = guiMgr.CreateSpriteLabelButton(GROUP_ID, "OK", Vector2.zero, TagInfo.LAYER_GUI_TEXT, GuiMgr.BUTTON_SMALL, GuiMgr.SPRITE_LAYER_GAME);
		elemOK.handler = this;
		
		Sprite sprite = guiMgr.getSpriteManager(GuiMgr.SPRITE_LAYER_GAME).AddSpriteIcon(GuiElement2D.CIRCLE_HILIGHT_ICON, Vector2.zero);
		elemHilight = guiMgr.CreateSprite(GROUP_ID, sprite);
		
		group.Hide();
	}
	
	/// <summary>
	/// showTitle: put the tip's name above its text. useHilight: mark the position given to
	/// setTutorialId.
	/// </summary>
	public void config(bool showTitle, bool useHilight)
	{
		this.showTitle = showTitle;
		this.useHilight = useHilight;
	}
	
	public void setTutorialId(string tipId)
	{
		Tip tip = StateMgr.instance.gameData.getTip(tipId);
		string txt = tip.tipText.txt;
		int numLines = tip.tipText.numLines;
		if (showTitle) {
			txt = tip.name + "\n" + txt;
			numLines++;
		}
		elemText.SetText(txt);
		
		// The box spans the top of the screen: the text lines, then the OK button.
		RectLL r;
		GuiMgr.getUniversalRect(out r);
		float margin = GuiMgr.getPixelSpacing(8f);
		Vector2 size = new Vector2(r.width - 2 * margin, numLines * GuiMgr.CHAR_HEIGHT + elemOK.getSize().y + 3 * margin);
		Vector2 pos = r.getUpperLeft() + new Vector2(margin, -margin - size.y);
		elemBg.SetPosition2D(pos.x, pos.y, size.x, size.y);
		elemText.SetPosition2D(pos.x + margin, pos.y + size.y - margin);
		elemOK.SetPosition2DLowerRight(pos.x + size.x - margin, pos.y + margin);
		
		showHilight = false;
	}
	
	// hilightPos: lower left corner of what the tip is about, e.g. the movement pad.
	public void setTutorialId(string tipId, Vector2 hilightPos)
	{
		setTutorialId(tipId);
		elemHilight.SetPosition2D(hilightPos);
		showHilight = useHilight;
	}
	
	public override void onShowGroup(GuiElementGroup group)
	{
		if (!showHilight) {
			elemHilight.Hide();
		}
		guiGame.updatePulses();
	}
	
	public override void onHideGroup(GuiElementGroup group)
	{
		showHilight = false;
	}
	
	public override void onTouch(GuiElement2D elem)
	{
		if (elem == elemOK) {
			guiMgr.HideGroup(GROUP_ID);
			guiGame.updatePulses();
		}
	}
}
