/*
 * Shows a merchant's stock as a 5-by-5 grid of slot buttons and lets the player buy from it with
 * gold. The constructor builds every element once in the "trade" group. setInventoryInfo must then
 * supply the shop inventory before the group is shown, because onShowGroup calls refreshItemIcons,
 * which reads it. Touching a slot stores it in selectedSlot and opens the item detail popup in buy
 * mode, and the Buy and BuyStack commands act on that stored slot.
 */
using UnityEngine;

public class GuiOverlayTrade : GuiHandler
{
	public static string GROUP_ID = "trade";

	const int NUM_TRADE_SLOTS = 25;

	private GuiMgr guiMgr;
	private ActorPlayer player;
	private GameDataLoader gameData;
	private GuiOverlayGame guiGame;

	// Trade data
	private Inventory inventory;

	// Gui elements
	private GuiElement2D[] slotElem = null;
	private GuiElement2D[] slotQuantity = null;
	private GuiElement2D selectedSlot = null;

	private GuiElement2D elemTargetName = null;
	private GuiElement2D elemGold = null;
	private GuiElement2D elemGoldValue = null;

	private ItemSlotDetailInfo detailInfo;
	private Vector2 detailInfoPos;

	public GuiOverlayTrade(GuiMgr guiMgr, GuiOverlayGame guiGame, ActorPlayer player) {
		this.guiMgr = guiMgr;
		this.guiGame = guiGame;
		this.player = player;
		gameData = StateMgr.instance.gameData;

		// Setup various screen area's we want to display the inventory in depending on screen size.
		RectLL r;
		if (GuiMgr.useLargeScreen()) {
			GuiMgr.getRect(out r, GuiMgr.RECT_UPPER_LEFT);
		} else {
			GuiMgr.getUniversalRect(out r);
		}

		// Create UI elements for the given screen format...		
		GuiElementGroup group = guiMgr.createGroup(GROUP_ID, 189);
		group.handler = this;

		// Create item detail info...
		detailInfo = new ItemSlotDetailInfo(GameDataMgr.instance.gameDataLoader);

		// Create target name
		float heightOffset = 0;
		// On large screens the title sits at the tab area's height and the grid and popup move
		// down by heightOffset (30 spacing units). On small screens the offset stays 0 and the
		// title is right-aligned at the rect's upper right.
		if (GuiMgr.useLargeScreen()) {
			Vector2 pos = new Vector2(GuiMgr.getPixelSpacing(4f), GuiMgr.getPixelSpacing(GuiOverlayTabView.tabLL.y));

			elemTargetName = guiMgr.CreateLabel(GROUP_ID, "merchant", pos, GuiMgr.TEXT_PREFAB_UPPER_LEFT, TagInfo.LAYER_GUI_TEXT_TOP);
			heightOffset = GuiMgr.getPixelSpacing(30);
		} else {
			elemTargetName = guiMgr.CreateLabel(GROUP_ID, "merchant", r.getUpperRightWithOffset(GuiMgr.getPixelSpacing(new Vector2(0,-1))), GuiMgr.TEXT_PREFAB_UPPER_RIGHT, TagInfo.LAYER_GUI_TEXT_TOP);
		}

		// Create item slots
		slotElem = new GuiElement2D[NUM_TRADE_SLOTS];
		for (int i=0; i<NUM_TRADE_SLOTS; i++) {
			slotElem[i] = guiMgr.CreateSpriteButton(GROUP_ID, GuiMgr.ICON_EMPTY_BUTTON, Vector2.zero);
			slotElem[i].handler = this;
			// Each button stores the inventory slot id, not its array index, so onTouch can read
			// it back from m_UserDataInt and index the shop inventory directly.
			slotElem[i].SetData("SLOT", elemIndexToSlotId(i));
		}

		// Create quantity indicators...
		slotQuantity = new GuiElement2D[NUM_TRADE_SLOTS];
		for (int i=0; i<NUM_TRADE_SLOTS; i++) {
			slotQuantity[i] = guiMgr.CreateSpriteText(GROUP_ID, Vector2.zero, 2, GuiMgr.SPRITE_LAYER_DEFAULT);
			slotQuantity[i].forceClipToRect = true;
			slotQuantity[i].ClearSpriteText();
			slotQuantity[i].SetSpriteTextToNumber(1, Color.white);
		}

		// Manually position slots...
		float x = r.getLowerLeft().x + GuiMgr.getPixelSpacing(2f);
		float y = r.getLowerLeft().y + GuiMgr.getPixelSpacing(214f) - heightOffset;
		float w = GuiMgr.getPixelSpacing(50);
		int cols = 5;
		// The loop counter is a slot id mapped back with slotIdToElemIndex, so it covers array
		// entries 0 to 24 only when Item.EQUIP_SLOT_NONE equals Inventory.NUM_EQUIP_SLOTS. For
		// offset 7, col is 7 % 5 = 2 and row is 7 / 5 = 1, giving x + 2w and y - w: columns run
		// right and rows run downward.
		for (int i=Item.EQUIP_SLOT_NONE; i<Item.EQUIP_SLOT_NONE+NUM_TRADE_SLOTS; i++) {
			int col = (i - Item.EQUIP_SLOT_NONE) % cols;
			int row = (i - Item.EQUIP_SLOT_NONE) / cols;
			int eid = slotIdToElemIndex(i);
			slotElem[eid].SetPosition2D(x + col * w, y - row * w);
			// Quantity text follows its button's text position, so it must be set after the button
			// is moved.
			slotQuantity[eid].SetSpriteTextScreenPos(slotElem[eid].GetSpriteTextPosition());
		}

		// Create gold display stuff
		if (!GuiMgr.useLargeScreen()) {
			var elemValueSprite = guiMgr.getDefaultSpriteManager().AddSprite2D(Vector2.zero, GuiMgr.getPixelSpacing(new Vector2(64,40)), new Vector2(639,900), new Vector2(64,40));
			elemGold = guiMgr.CreateSprite(GROUP_ID, elemValueSprite);
			elemGold.SetPosition2D(r.getLowerLeft() + GuiMgr.getPixelSpacing(new Vector2(330,8)));
			elemGoldValue = guiMgr.CreateSpriteText(GROUP_ID, Vector2.zero, 6, GuiMgr.SPRITE_LAYER_DEFAULT);
		}

		// Text used to describe item pop-up
		this.detailInfoPos = r.getLowerLeft() + GuiMgr.getPixelSpacing(new Vector2(256,104));
		this.detailInfoPos.y -= heightOffset;
	}

	/// <summary>
	/// Must run before the group is first shown, since refreshItemIcons dereferences inventory.
	/// </summary>
	public void setInventoryInfo(string targetName, Inventory inventory) {
		this.inventory = inventory;
		if (GuiMgr.useLargeScreen()) {
			elemTargetName.SetText("Trade - " + targetName);
		} else {
			elemTargetName.SetText(targetName);
		}
	}

	/// <summary>
	/// Slot ids start after the equipment slots, so slot Inventory.NUM_EQUIP_SLOTS maps to element
	/// 0.
	/// </summary>
	private int slotIdToElemIndex(int slotId) {
		return slotId - Inventory.NUM_EQUIP_SLOTS;
	}

	private int elemIndexToSlotId(int elemIndex) {
		return elemIndex + Inventory.NUM_EQUIP_SLOTS;
	}

	private GuiOverlayItemDetailPopup getItemDetailPopup() {
		if (GuiMgr.useLargeScreen())
			return guiGame.guiItemDetailPopup2;
		else
			return guiGame.guiItemDetailPopup;
	}

	public void refreshItemIcons() {
		for (int i=0; i<NUM_TRADE_SLOTS; i++) {
			int slotId = elemIndexToSlotId(i);
			if (inventory.slot[slotId].isEmpty) {
				slotElem[i].m_Sprite.SetToIcon (GuiMgr.ICON_EMPTY_BUTTON);
			} else {
				slotElem[i].m_Sprite.SetToIcon (inventory.slot[slotId].itemInstance.item.iconId);
			}
		}

		for (int i=0; i<NUM_TRADE_SLOTS; i++) {
			int slotId = elemIndexToSlotId(i);
			// Counts below 2 show no number, so a single item displays only its icon.
			if (inventory.slot[slotId].isEmpty || inventory.slot[slotId].quantity < 2)
				slotQuantity[i].ClearSpriteText();
			else
				slotQuantity[i].SetSpriteTextToNumber(inventory.slot[slotId].quantity, Color.white);
		}

		if (!GuiMgr.useLargeScreen()) {
			elemGoldValue.SetSpriteTextToNumber(player.inventory.gold, Color.yellow);
			elemGoldValue.SetSpriteTextScreenPos(GuiMgr.getPixelSpacing(new Vector2(400,12)));
		} else { // If screen is large, we will want to refresh inventory item icons...
 			GuiOverlayInventoryNew guiInventory = (GuiOverlayInventoryNew)guiMgr.getGroup(GuiOverlayInventoryNew.GROUP_ID).handler;
			guiInventory.refreshItemIcons();
		}

		elemTargetName.Show();
	}

	public override void onShowGroup(GuiElementGroup group) {
		refreshItemIcons();
	}

	public override void onTouch(GuiElement2D elem)
	{
		// A slot touch highlights that button and clears the highlight on the other 24. It then
		// fills the buy popup from the slot, or hides the popup when the slot is empty.
		if (elem.m_UserData == "SLOT")
		{
			int slotId = elem.m_UserDataInt;
			for (int i=0; i<NUM_TRADE_SLOTS; i++) {
				if (slotElem[i] == elem) {
					elem.SetHilighted(true);
					this.selectedSlot = elem;

					if (slotId > -1) {
						detailInfo.fillInfo(inventory.slot[slotId], true, slotId);

						if (!inventory.slot[slotId].isEmpty) {
							Item item = inventory.slot[slotId].itemInstance.item;

							getItemDetailPopup().setInfo(GuiOverlayItemDetailPopup.MODE_INVENTORY_BUY, 
								guiMgr.getGroup(GROUP_ID), this, detailInfoPos,
								true, inventory.slot[slotId].itemInstance, inventory.isEquipSlot(slotId), detailInfo);
		
							getItemDetailPopup().setStyle(false);

							getItemDetailPopup().group.Show();
						}
						else {
							getItemDetailPopup().group.Hide();
						}
					}
				} else {
					slotElem[i].SetHilighted(false);
				}
			}

			refreshItemIcons();
		}
		else if (elem.isCommand("Buy")) {
			if (this.selectedSlot != null) {
				int idx = this.selectedSlot.m_UserDataInt;
				if (!inventory.slot[idx].isEmpty) {
					Item item = inventory.slot[idx].itemInstance.item;
					if (player.inventory.hasGold(item.getMerchantValue(1))) {
						// Try to put into player inventory first... 
						ItemInstance itemInstance = inventory.slot[idx].itemInstance;
						int slot = player.inventory.addItemInstance(itemInstance, false);
						if (slot >= 0) {
							// Remove from shop inventory and add to player...
							inventory.takeItem(idx);
							player.inventory.addItemInstance(itemInstance);
							player.inventory.gold -= itemInstance.item.getMerchantValue(1);
							refreshItemIcons();

							// Sound
							guiGame.guiInventoryNew.playSoundCoins();

							guiGame.guiMessageTabView.ShowMessage("You bought a " + item.name);
						}
						else {
							guiGame.guiMessageTabView.ShowMessage("Your inventory is full.");
						}
					}
					else {
						guiGame.guiMessageTabView.ShowMessage("You don't have enough gold.");
					}
				}
				else {
					guiGame.guiMessageTabView.ShowMessage("No item selected.");
				}
			}
			refreshItemIcons();
		} 
		else if (elem.isCommand("BuyStack")) {
			if (this.selectedSlot != null) {
				int idx = this.selectedSlot.m_UserDataInt;
				if (!inventory.slot[idx].isEmpty) {
					Item item = inventory.slot[idx].itemInstance.item;
					int quantity = inventory.slot[idx].quantity;
					if (player.inventory.hasGold(item.getMerchantValue(quantity))) {
						// Try to put into player inventory first... 
						for (int q=0; q<quantity; q++) {
							ItemInstance itemInstance = inventory.slot[idx].itemInstance;
							int slot = player.inventory.addItemInstance(itemInstance, false);
							if (slot >= 0) {
								// Remove from shop inventory and add to player...
								inventory.takeItem(idx);
								player.inventory.addItemInstance(itemInstance);
								player.inventory.gold -= itemInstance.item.getMerchantValue(1);
							}
							else {
								guiGame.guiMessageTabView.ShowMessage("Your inventory is full.");
							}
						}
						// The refresh, coin sound and "bought some" message follow the loop
						// whatever happened inside it.
						refreshItemIcons();
						guiGame.guiInventoryNew.playSoundCoins();
						guiGame.guiMessageTabView.ShowMessage("You bought some " + item.name);
					}
					else {
						guiGame.guiMessageTabView.ShowMessage("You don't have enough gold.");
					}
				}
				else {
					guiGame.guiMessageTabView.ShowMessage("No item selected.");
				}
			}
			refreshItemIcons();
		} 
	}
}
