/*
 * Shows a modal grid of buttons, one per player action link, with a Cancel button below. The
 * constructor builds the grid once and hides the group. Each time the group is shown, the player's
 * links are checked and the button icons are refreshed. A touch stores the button's slot index in
 * result, or -1 for Cancel, and closes the modal dialog.
 */
using UnityEngine;

public class GuiDialogActionLink : GuiHandler
{
	public static string GROUP_ID = "dialogLink";

	public GuiElement2D[] actionSlots;

	private GuiMgr guiMgr;
	private ActorPlayer player;
	private GuiOverlayGame guiGame;

	private GuiElement2D elemButtonCancel;

	public int result;

	public GuiDialogActionLink(GuiMgr guiMgr, GuiOverlayGame guiGame, ActorPlayer player)
	{
		this.guiMgr = guiMgr;
		this.player = player;
		this.guiGame = guiGame;
		
		// register a group code
		GuiElementGroup group = guiMgr.createGroup(GROUP_ID);
		group.handler = this;
		
		// Get the layout boundaries
		RectLL r;
		GuiMgr.getUniversalRect(out r);
		
		Vector2 origin = r.getLowerLeft() + GuiMgr.getPixelSpacing (new Vector2(50, 70));
		Vector2 size = GuiMgr.getPixelSpacing(new Vector2(380, 180));
		
		SpriteManager spriteMgr = guiMgr.getSpriteManager(GuiMgr.SPRITE_LAYER_BACKGROUND2);
		Sprite s = spriteMgr.AddSprite2D(r.getLowerLeft() + GuiMgr.getPixelSpacing (new Vector2(4, 4)),GuiMgr.getPixelSpacing (new Vector2(200, 170)), new Vector2(213, 179), new Vector2(197, 168));
		s.SetPosition2D (origin, size);
		guiMgr.CreateSprite(GROUP_ID, s);
				
		// populate the action slots
		int max = ActorPlayer.NUM_ACTION_LINKS;
		actionSlots = new GuiElement2D[ActorPlayer.NUM_ACTION_LINKS];
		for(int i=0; i<max; i++)
		{
			// Slots fill rows of five from the top left: i=7 gives row 1, col 2, so x is 50+2*55
			// and y sits one 55 step below the first row.
			int row = i / 5;
			int col = i % 5;
			
			Vector2 absPos = new Vector2(origin.x + GuiMgr.getPixelSpacing(50) + col * GuiMgr.getPixelSpacing(55),
										 origin.y + size.y - GuiMgr.getPixelSpacing(70) - row * GuiMgr.getPixelSpacing(55));
					
			actionSlots[i] = guiMgr.CreateSpriteButton(GROUP_ID, GuiMgr.ICON_EMPTY_BUTTON, absPos, GuiMgr.SPRITE_LAYER_TOP);
			
			// The slot index is stored as the button's data so that onTouch can read it back from
			// m_UserDataInt.
			actionSlots[i].SetData(i);
			actionSlots[i].handler = this;
		}
		
		elemButtonCancel = guiMgr.CreateSpriteLabelButton(GROUP_ID, "Cancel", new Vector2(origin.x + size.x - GuiMgr.getPixelSpacing(144), origin.y + GuiMgr.getPixelSpacing(15)), TagInfo.LAYER_GUI_TEXT_TOP);
		elemButtonCancel.handler = this;
		// -1 marks Cancel; onTouch treats only values above -1 as a chosen slot.
		elemButtonCancel.SetData(-1);
		
		group.Hide();
	}
	
	public override void onShowGroup (GuiElementGroup group)
	{
		// The links are verified before their icons are read. The loop reads one entry per slot,
		// so actionLinks must hold at least NUM_ACTION_LINKS entries.
		player.verifyActionLinks();

		// update the actionslots icon
		for(int i=0; i<ActorPlayer.NUM_ACTION_LINKS; i++)
		{
			actionSlots[i].m_Sprite.SetToIcon(player.actionLinks[i].iconId);
		}
	}
	
	public override void onHideGroup (GuiElementGroup group)
	{}
	
	public override void onTouch(GuiElement2D elem)
	{
		result = elem.m_UserDataInt;
		if(result > -1)
		{
			guiGame.guiMessageTabView.ShowMessage("Action Link Created");
		}
		guiMgr.closeModalDialog();
	}
}
