/*
 * Shows a full-screen modal list of item buttons in two columns, under a title, with a Cancel
 * button. Before the group is shown, a caller fills the buttons with configQuest, configWeapons or
 * configEquipped. Each of these sets every button's icon and text, and some buttons' data.
 * onShowGroup positions the columns against the current screen rect. A touch copies the button's
 * data into result and closes the dialog, so what result means depends on which config method ran
 * last: a quest list index, an equip slot constant, or a slot index, with -1 for Cancel.
 */
using UnityEngine;

public class GuiDialogChooseReward : GuiHandler
{
	public static string GROUP_ID = "dialogReward";
	
	/// <summary>
	/// One button per equip slot index below EQUIP_SLOT_NONE; configEquipped relies on this to
	/// index elemItem by slot.
	/// </summary>
	public static int MAX_ITEMS = Item.EQUIP_SLOT_NONE;
	
	private GuiMgr guiMgr;
	private ActorPlayer player;
	private GuiOverlayGame guiGame;
	
	public GuiElement2D elemTitle;
	public GuiElement2D[] elemItem;
	private GuiElement2D elemButtonCancel;
	
	public AbilityInstance abilityInstance;
	
	private LayoutGroup layoutGroup;
	private LayoutGroup layoutGroup2;
	private LayoutGroup layoutGroupButtons;
	
	public int result;
	
	public GuiDialogChooseReward(GuiMgr guiMgr, GuiOverlayGame guiGame, ActorPlayer player)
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
		Vector2 origin = r.getLowerLeft();
		Vector2 size = new Vector2(r.width, r.height);
		
		Sprite s = guiMgr.createBlackSprite(GuiMgr.SPRITE_LAYER_TOP);
		s.SetPosition2D (origin, size);
		guiMgr.CreateSprite(GROUP_ID, s);
		
		guiMgr.CreateGuiFrame(GROUP_ID, r, GuiMgr.getPixelSpacing(4), GuiMgr.SPRITE_LAYER_TOP);
		
		
		LayoutMgrVertical layout = new LayoutMgrVertical();
		layout.spacingBorder = new Vector2( GuiMgr.getPixelSpacing(8), GuiMgr.getPixelSpacing(8));
		// The first vertical group holds the title plus the first half of the buttons; the second
		// group holds the rest.
		layoutGroup = new LayoutGroup(null, layout);
		
		LayoutMgrVertical layout2 = new LayoutMgrVertical();
		layout2.spacingBorder = new Vector2( GuiMgr.getPixelSpacing(8), GuiMgr.getPixelSpacing(8));
		layoutGroup2 = new LayoutGroup(null, layout2);
		
	    elemTitle = guiMgr.CreateLabel (GROUP_ID, "Choose your reward:", new Vector2(origin.x + GuiMgr.getPixelSpacing(10) ,origin.y + size.y - GuiMgr.getPixelSpacing(20)), GuiMgr.TEXT_PREFAB_UPPER_LEFT, TagInfo.LAYER_GUI_TEXT_TOP);
		layoutGroup.addElement(elemTitle);
		
		// create buttons
		elemItem = new GuiElement2D[MAX_ITEMS];
		for(int i=0; i<MAX_ITEMS; i++)
		{
			// Buttons start at Vector2.zero; their real positions come from the layout groups in
			// onShowGroup.
			elemItem[i] = guiMgr.CreateSpriteButton(GROUP_ID, GuiMgr.ICON_EMPTY, Vector2.zero, "Item", false, GuiMgr.SPRITE_LAYER_TOP);
			elemItem[i].SetData(i);
			elemItem[i].handler = this;
			// Integer division splits the buttons. With 7 buttons, for example, 7/2 is 3, so
			// indices 0 to 2 go in the left column and 3 to 6 in the right.
			if(i < MAX_ITEMS / 2)
			{
				layoutGroup.addElement(elemItem[i]);
			}
			else
			{
				layoutGroup2.addElement(elemItem[i]);
			}
		}
		
		// cancel button
		elemButtonCancel = guiMgr.CreateSpriteLabelButton(GROUP_ID, "Cancel", origin + new Vector2(GuiMgr.getPixelSpacing (10) + size.x / 2f, GuiMgr.getPixelSpacing(20)), TagInfo.LAYER_GUI_TEXT_TOP);
		elemButtonCancel.handler = this;
		elemButtonCancel.SetData(-1);
		
		// The Cancel row is right-aligned and placed at the screen's lower right when the group is
		// shown.
		LayoutMgrHorizontal layout1 = new LayoutMgrHorizontal(LayoutMgr.LayoutAnchor.ANCHOR_LOWER_LEFT);
		layout1.layoutFlag = LayoutMgr.LayoutFlag.ALIGN_RIGHT;
		layoutGroupButtons = new LayoutGroup(null, layout1);
		layoutGroupButtons.addElement(elemButtonCancel);
		
		group.Hide();
	}
	public void configQuest(Quest quest)
	{
		elemTitle.SetText("Choose a reward:");
		int i=0;
		// i indexes elemItem directly, so quest.itemList must hold at most MAX_ITEMS entries.
		foreach(string s in quest.itemList)
		{
			Item item = player.gameData.getItem(s);
			elemItem[i].m_Sprite.SetToIcon(item.iconId);
			elemItem[i].SetText(item.name);
			// The data is the position in quest.itemList, which is what result receives on touch.
			elemItem[i].SetData(i);
			i++;
		}
		// The leftover buttons are blanked so that no icon from a previous configuration remains.
		for(; i<MAX_ITEMS; i++)
		{
			elemItem[i].m_Sprite.SetToIcon(GuiMgr.ICON_EMPTY);
			elemItem[i].SetText(" ");
		}
	}
	public void configWeapons()
	{
		elemTitle.SetText("Choose an equipped weapon:");
		
		if(StateMgr.instance.player.itemInstancePrimary != null)
		{
			elemItem[0].m_Sprite.SetToIcon(player.itemInstancePrimary.item.iconId);
			elemItem[0].SetText(player.itemInstancePrimary.item.name);
			// For a filled slot the result is the equip slot constant; an empty slot gives -1, the
			// same value as Cancel.
			elemItem[0].SetData(Item.EQUIP_SLOT_PRIMARY);
		}
		else
		{
			elemItem[0].m_Sprite.SetToIcon(GuiMgr.ICON_EMPTY_BUTTON);
			elemItem[0].SetText("(Empty)");
			elemItem[0].SetData(-1);
		}
		
		if(StateMgr.instance.player.itemInstanceSecondary != null)
		{
			elemItem[1].m_Sprite.SetToIcon(player.itemInstanceSecondary.item.iconId);
			elemItem[1].SetText(player.itemInstanceSecondary.item.name);
			elemItem[1].SetData(Item.EQUIP_SLOT_SECONDARY);
		}
		else
		{
			elemItem[1].m_Sprite.SetToIcon(GuiMgr.ICON_EMPTY_BUTTON);
			elemItem[1].SetText("(Empty)");
			elemItem[1].SetData(-1);
		}
		
		// Only the first two buttons are used for weapons; the rest are blanked.
		for(int i=2; i<MAX_ITEMS; i++)
		{
			elemItem[i].m_Sprite.SetToIcon(GuiMgr.ICON_EMPTY);
			elemItem[i].SetText(" ");
		}
	}
	
	public void configEquipped()
	{
		elemTitle.SetText("Choose an equipped item:");
		// Empty slots keep their slot index as data, so touching one returns that index just like
		// a filled slot.
		for(int i=0; i<Item.EQUIP_SLOT_NONE; i++)
		{
			if(StateMgr.instance.player.inventory.slot[i].isEmpty)
			{
				elemItem[i].m_Sprite.SetToIcon(GuiMgr.ICON_EMPTY_BUTTON);
				elemItem[i].SetText("(Empty)");
				elemItem[i].SetData(i);
			}
			else
			{
				elemItem[i].m_Sprite.SetToIcon(StateMgr.instance.player.inventory.slot[i].itemInstance.item.iconId);
				elemItem[i].SetText(StateMgr.instance.player.inventory.slot[i].itemInstance.item.name);
				elemItem[i].SetData(i);
			}
		}
	}
	
	public override void onShowGroup (GuiElementGroup group)
	{
		RectLL r;
		GuiMgr.getUniversalRect(out r);
		
		// Layout runs on each show rather than in the constructor, so positions follow the current
		// universal rect. The second column starts at the rect's horizontal center.
		layoutGroup.layout(r.getUpperLeft());
		layoutGroup2.layout(new Vector2(r.getCenter().x, r.getUpperLeft().y));
		layoutGroupButtons.layout(r.getLowerRight());
	}
	
	public override void onHideGroup (GuiElementGroup group)
	{}
	
	public override void onTouch(GuiElement2D elem)
	{
		// result is overwritten on every touch before the dialog closes.
		result = elem.m_UserDataInt;
		guiMgr.closeModalDialog();
	}
}
