using UnityEngine;

/// <summary>
/// A generic ok / cancel confirm diaglog
/// Used in both the background2 sprite layer (when used in the MainMenu scene) 
/// and the game sprite layer (when used in the GUIOverlayGame)
/// </summary>
public class GuiDialogConfirm : GuiHandler
{
	public static string GROUP_ID = "dialogConfirm";
	public static string GAME_GROUP_ID = "dialogConfirmGame";
	
	public static int MODE_OK_CANCEL = 1;
	public static int MODE_OK = 2;
	
	public static int RESULT_OK = 1;
	public static int RESULT_CANCEL = 0;
	
	private GuiMgr guiMgr;
	
	public GuiElement2D elemButton1; // OK
	public GuiElement2D elemButton2; // CANCEL
	public GuiElement2D elemMsg;
	
	public int currentMode;
	public int result;
	public string sData;
	
	private Vector2 posOkCancel;
	private Vector2 posOk;
	
	/// <summary>
	/// groupId lets the menu and game instances (GROUP_ID, GAME_GROUP_ID) exist side by side.
	/// </summary>
	public GuiDialogConfirm(GuiMgr guiMgr, string groupId, int textLayer, int spriteLayer)
	{
		this.guiMgr = guiMgr;
		
		
		// Get the layout boundaries
		RectLL r;
		GuiMgr.getUniversalRect(out r);
		
		// register a group code
		GuiElementGroup elemGroup = guiMgr.createGroup(groupId);
		elemGroup.handler = this;
		
		// Origin and size are in base units. getPixelSpacing converts them for the box and the
		// label.
		Vector2 origin = new Vector2(50, 65);
		Vector2 position = r.getLowerLeft() + GuiMgr.getPixelSpacing(origin);
		
		Vector2 size = new Vector2(380, 160);
		Vector2 sizeAdj = GuiMgr.getPixelSpacing(size);
		
		Sprite sprite = null;
		GuiElement2D elem = null;
		// The game layer gets a black box plus a frame. Any other layer gets the background2 box
		// sprite.
		if(spriteLayer == GuiMgr.SPRITE_LAYER_GAME)
		{
			// Game environment - Big black box with stripes on top n bottom.  Set the frame on the background 2 layer
			sprite = guiMgr.createBlackSprite(GuiMgr.SPRITE_LAYER_GAME);
			elem = guiMgr.CreateSprite(groupId, sprite);
			elem.SetPosition2D(position.x, position.y, sizeAdj.x, sizeAdj.y);
			
			Vector2 framePosition = r.getLowerLeft() + origin;
			guiMgr.CreateGuiFrame(groupId, new RectLL(framePosition.x, framePosition.y, size.x, size.y), 4, spriteLayer);
		}
		else
		{
			// Menu - Big yellow box
			SpriteManager spriteMgr = guiMgr.getSpriteManager(GuiMgr.SPRITE_LAYER_BACKGROUND2);
			
			sprite = spriteMgr.AddSprite2D(position, sizeAdj, new Vector2(213, 179), new Vector2(197, 168));
			elem = guiMgr.CreateSprite(groupId, sprite);
		}
		
		// Create the dialog message
		elemMsg = guiMgr.CreateLabel (groupId, string.Empty, new Vector2(position.x + GuiMgr.getPixelSpacing(10),position.y + sizeAdj.y - GuiMgr.getPixelSpacing(10)), GuiMgr.TEXT_PREFAB_UPPER_LEFT, textLayer);
		
	    // create the buttons
		posOkCancel = new Vector2(position.x + GuiMgr.getPixelSpacing(90), position.y + GuiMgr.getPixelSpacing(20));
		// Right-aligned 100 units from the box edge. OK moves here when it is the only button.
		posOk = new Vector2(position.x + sizeAdj.x - GuiMgr.getPixelSpacing(100), position.y + GuiMgr.getPixelSpacing(20));
		
		elemButton1 = guiMgr.CreateSpriteLabelButton(groupId, "OK", posOkCancel, textLayer, GuiMgr.BUTTON_SMALL, spriteLayer);
		elemButton1.handler = this;
		// The button data is copied into result on touch: RESULT_OK is 1 and RESULT_CANCEL is 0.
		elemButton1.SetData(RESULT_OK);
		
		elemButton2 = guiMgr.CreateSpriteLabelButton(groupId, "Cancel", new Vector2(position.x + GuiMgr.getPixelSpacing(30) + sizeAdj.x / 2f, position.y+ GuiMgr.getPixelSpacing(20)), textLayer, GuiMgr.BUTTON_SMALL, spriteLayer);
		elemButton2.handler = this;
		elemButton2.SetData(RESULT_CANCEL);
		
		// Stays hidden until it is opened as a modal dialog.
		elemGroup.Hide();
	}
	
	public void setDialogInfo(string message, int mode)
	{
		elemMsg.SetText(message);
		currentMode = mode;
	}
	
	public override void onShowGroup (GuiElementGroup group)
	{
		// The mode must be set with setDialogInfo before showing. Any other value leaves both
		// buttons as they were last shown.
		if(currentMode == MODE_OK_CANCEL)
		{
			elemButton2.Show();
			elemButton1.SetPosition2D( posOkCancel );
		}
		else if(currentMode == MODE_OK)
		{
			elemButton2.Hide();
			elemButton1.SetPosition2D( posOk );
		}
	}
	
	public override void onHideGroup (GuiElementGroup group)
	{}
	
	public override void onTouch(GuiElement2D elem)
	{
		result = elem.m_UserDataInt;
		guiMgr.closeModalDialog();
	}
}
