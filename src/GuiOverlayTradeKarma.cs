/*
 * Runs the karma shop: a fixed stock in the chest inventory "IAP-CHEST", paid for with a karma
 * balance kept in PlayerPrefs under "KP" rather than with gold. The constructor builds the same
 * 5-by-5 slot grid as the gold trade screen, plus a Buy Karma button and a karma readout, and then
 * finds or creates the chest and restocks it. Buy and BuyStack only validate and open a confirm
 * dialog, recording the choice in modalAction. onModalDialogClosed then performs the transfer,
 * writes the new balance back to PlayerPrefs, autosaves and logs the purchase. refreshItemIcons
 * reloads the balance from PlayerPrefs every time, so the stored value is what the screen
 * displays.
 */
using UnityEngine;

public class GuiOverlayTradeKarma : GuiHandler
{
	public static string GROUP_ID = "tradeKarma";
	/// <summary>
	/// PlayerPrefs key for the karma balance: read in the constructor and on every refresh, and
	/// written after each purchased unit.
	/// </summary>
	public static string KARMA_KEY = "KP";

	const string IAP_CHEST_ID = "IAP-CHEST";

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

	private GuiElement2D elemBuyKarma = null;
	private GuiElement2D elemKarmaDesc = null;
	private GuiElement2D elemKarmaValue = null;

	private ItemSlotDetailInfo detailInfo;
	private Vector2 detailInfoPos;

	private GuiElementGroup group;

	private string modalAction;
	/// <summary>
	/// In-memory copy of the balance. Purchases subtract from it and then persist it, and
	/// refreshItemIcons replaces it with the stored value.
	/// </summary>
	int karma;
	
	public GuiOverlayTradeKarma(GuiMgr guiMgr, GuiOverlayGame guiGame, ActorPlayer player) {
		this.guiMgr = guiMgr;
		this.guiGame = guiGame;
		this.player = player;
		gameData = StateMgr.instance.gameData;

		// Defaults to 0 when the key has never been set.
		karma = PlayerPrefs.GetInt(KARMA_KEY, 0);

		// Setup various screen area's we want to display the inventory in depending on screen size.
		RectLL r;
		if (GuiMgr.useLargeScreen()) {
			GuiMgr.getRect(out r, GuiMgr.RECT_UPPER_LEFT);
		} else {
			GuiMgr.getUniversalRect(out r);
		}

		// Create UI elements for the given screen format...		
		group = guiMgr.createGroup(GROUP_ID, 339);
		group.handler = this;

		// Create item detail info...
		detailInfo = new ItemSlotDetailInfo(GameDataMgr.instance.gameDataLoader);
		detailInfo.isKarmaDetail = true;

		// Create target name
		float heightOffset = 0;
		if (GuiMgr.useLargeScreen()) {
			Vector2 pos = new Vector2(GuiMgr.getPixelSpacing(4f), GuiMgr.getPixelSpacing(GuiOverlayTabView.tabLL.y));

			// The title starts empty and setInventoryInfo fills it.
			elemTargetName = guiMgr.CreateLabel(GROUP_ID, string.Empty, pos, GuiMgr.TEXT_PREFAB_UPPER_LEFT, TagInfo.LAYER_GUI_TEXT_TOP);
			heightOffset = GuiMgr.getPixelSpacing(30);
		} else {
			elemTargetName = guiMgr.CreateLabel(GROUP_ID, string.Empty, r.getUpperRightWithOffset(GuiMgr.getPixelSpacing(new Vector2(0,-1))), GuiMgr.TEXT_PREFAB_UPPER_RIGHT, TagInfo.LAYER_GUI_TEXT_TOP);
		}

		// Create item slots
		slotElem = new GuiElement2D[NUM_TRADE_SLOTS];
		for (int i=0; i<NUM_TRADE_SLOTS; i++) {
			slotElem[i] = guiMgr.CreateSpriteButton(GROUP_ID, GuiMgr.ICON_EMPTY_BUTTON, Vector2.zero);
			slotElem[i].handler = this;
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
		// Slot offset k goes to column k % 5 and row k / 5, each step w apart. Element indices
		// line up only when Item.EQUIP_SLOT_NONE equals Inventory.NUM_EQUIP_SLOTS.
		for (int i=Item.EQUIP_SLOT_NONE; i<Item.EQUIP_SLOT_NONE+NUM_TRADE_SLOTS; i++) {
			int col = (i - Item.EQUIP_SLOT_NONE) % cols;
			int row = (i - Item.EQUIP_SLOT_NONE) / cols;
			int eid = slotIdToElemIndex(i);
			slotElem[eid].SetPosition2D(x + col * w, y - row * w);
			slotQuantity[eid].SetSpriteTextScreenPos(slotElem[eid].GetSpriteTextPosition());
		}

		// The last slot (element 24, the grid's bottom-right) anchors the Buy Karma button and
		// karma labels so they move with the grid. This must run after the positioning loop.
		Vector2 bl = slotElem[NUM_TRADE_SLOTS-1].m_ScreenPos;

		// Create Buy Karma button depending on screen format
		if (GuiMgr.useLargeScreen()) {
			elemBuyKarma = guiMgr.CreateSpriteLabelButton(GROUP_ID, "Buy Karma", 
				bl + GuiMgr.getPixelSpacing(new Vector2(80,40)), TagInfo.LAYER_GUI_TEXT,
				GuiMgr.BUTTON_LARGE);
		} else {
			elemBuyKarma = guiMgr.CreateSpriteLabelButton(GROUP_ID, "Buy Karma", 
				bl + GuiMgr.getPixelSpacing(new Vector2(100,30)), TagInfo.LAYER_GUI_TEXT, 
				GuiMgr.BUTTON_MEDIUM);
		}
		elemBuyKarma.handler = this;
		// The command name matches the BuyKarma branch of onTouch.
		elemBuyKarma.SetData("BuyKarma");

		// Create data labels...
		elemKarmaDesc = guiMgr.CreateLabel(GROUP_ID, "Karma:", Vector2.zero);
		elemKarmaDesc.SetPosition2D(bl + GuiMgr.getPixelSpacing(new Vector2(100,8)));
		// refreshItemIcons moves this text relative to the Karma: label, replacing this starting
		// position.
		elemKarmaValue = guiMgr.CreateSpriteText(GROUP_ID, bl + GuiMgr.getPixelSpacing(new Vector2(60,16)), 6, GuiMgr.SPRITE_LAYER_DEFAULT);

		// Text used to describe item pop-up
		this.detailInfoPos = r.getLowerLeft() + GuiMgr.getPixelSpacing(new Vector2(256,104));
		this.detailInfoPos.y -= heightOffset;

		// Get the magic (karma) shop...
		inventory = StateMgr.instance.getInventoryById(IAP_CHEST_ID);
		if (inventory == null) {
			MonoBehaviour.print("Could not find inventory: " + IAP_CHEST_ID);
			StateMgr.instance.createCustomChest(IAP_CHEST_ID);
			inventory = StateMgr.instance.getInventoryById(IAP_CHEST_ID);
		}

		// Clearing first means each construction rebuilds the stock from this list instead of
		// adding to what earlier purchases left.
		inventory.clear();
		inventory.addItemInstance(new ItemInstance(gameData.getItem("I664")));
		inventory.addItemInstance(new ItemInstance(gameData.getItem("I665")));
		inventory.addItemInstance(new ItemInstance(gameData.getItem("I666")));
		inventory.addItemInstance(new ItemInstance(gameData.getItem("I667")));
		inventory.addItemInstance(new ItemInstance(gameData.getItem("I668")));
		inventory.addItemInstance(new ItemInstance(gameData.getItem("I669")));
		inventory.addItemInstance(new ItemInstance(gameData.getItem("I670")));

		// Eleven item ids are added five times each, giving 55 additions.
		for (int i=0; i<5; i++) {// Put 5 of each of these.
			inventory.addItemInstance(new ItemInstance(gameData.getItem("I673")));
			inventory.addItemInstance(new ItemInstance(gameData.getItem("I674")));
			inventory.addItemInstance(new ItemInstance(gameData.getItem("I675")));
			inventory.addItemInstance(new ItemInstance(gameData.getItem("I676")));
			inventory.addItemInstance(new ItemInstance(gameData.getItem("I677")));
			inventory.addItemInstance(new ItemInstance(gameData.getItem("I678")));
			inventory.addItemInstance(new ItemInstance(gameData.getItem("I684")));
			inventory.addItemInstance(new ItemInstance(gameData.getItem("I679")));
			inventory.addItemInstance(new ItemInstance(gameData.getItem("I680")));
			inventory.addItemInstance(new ItemInstance(gameData.getItem("I681")));
			inventory.addItemInstance(new ItemInstance(gameData.getItem("I689")));
		}

		// Others...
		inventory.addItemInstance(new ItemInstance(gameData.getItem("I682")));
		inventory.addItemInstance(new ItemInstance(gameData.getItem("I683")));
		inventory.addItemInstance(new ItemInstance(gameData.getItem("I693")));
		inventory.addItemInstance(new ItemInstance(gameData.getItem("I694")));
		inventory.addItemInstance(new ItemInstance(gameData.getItem("I698")));
		

		// Extras depend on the current player's class string. A class not listed gets none, and
		// warrior and paladin get the same two items.
		string charclass = StateMgr.instance.player.charClass;
		// Warrior...
		if (charclass == "CC0_warrior") {
			inventory.addItemInstance(new ItemInstance(gameData.getItem("I687")));
			inventory.addItemInstance(new ItemInstance(gameData.getItem("I688")));
		}
		// Rogue...
		else if (charclass == "CC1_rogue") {
			inventory.addItemInstance(new ItemInstance(gameData.getItem("I692")));
		}
		// Wizard...
		else if (charclass == "CC2_wizard") {
			inventory.addItemInstance(new ItemInstance(gameData.getItem("I690")));
		}
		// Ranger...
		else if (charclass == "CC3_ranger") {
			inventory.addItemInstance(new ItemInstance(gameData.getItem("I691")));
		}
		// Paladin...
		else if (charclass == "CC4_paladin") {
			inventory.addItemInstance(new ItemInstance(gameData.getItem("I687")));
			inventory.addItemInstance(new ItemInstance(gameData.getItem("I688")));
		}
	}

	/// <summary>
	/// The value lasts only until the next refreshItemIcons, which reloads karma from PlayerPrefs.
	/// </summary>
	public void setKarma(int karma) {
		this.karma = karma;
	}

	/// <summary>
	/// Replaces the chest inventory set up by the constructor with the one passed in.
	/// </summary>
	public void setInventoryInfo(string targetName, Inventory inventory) {
		this.inventory = inventory;
		if (GuiMgr.useLargeScreen()) {
			elemTargetName.SetText("Trade - " + targetName);
		} else {
			elemTargetName.SetText(targetName);
		}
	}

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
			if (inventory.slot[slotId].isEmpty || inventory.slot[slotId].quantity < 2)
				slotQuantity[i].ClearSpriteText();
			else
				slotQuantity[i].SetSpriteTextToNumber(inventory.slot[slotId].quantity, Color.white);
		}

		// Refresh...
		karma = PlayerPrefs.GetInt(KARMA_KEY, 0);
		elemKarmaValue.SetSpriteTextToNumber(karma, Color.yellow);
		// The value sits 80 or 60 spacing units right of the Karma: label and 4 below it,
		// depending on screen size.
		if (GuiMgr.useLargeScreen())
			elemKarmaValue.SetSpriteTextScreenPos(elemKarmaDesc.m_ScreenPos + GuiMgr.getPixelSpacing(new Vector2(80,-4)));
		else
			elemKarmaValue.SetSpriteTextScreenPos(elemKarmaDesc.m_ScreenPos + GuiMgr.getPixelSpacing(new Vector2(60,-4)));

		elemTargetName.Show();
	}

	public override void onShowGroup(GuiElementGroup group) {
		refreshItemIcons();
	}

	/// <summary>
	/// Hiding the shop also hides whichever detail popup getItemDetailPopup selects for this screen
	/// size.
	/// </summary>
	public override void onHideGroup(GuiElementGroup group)
	{
		guiMgr.HideGroup(getItemDetailPopup().group.groupId);
	}

	public override void onTouch(GuiElement2D elem)
	{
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
					if (karma >= item.getKarmaValue(1)) {
						// Try to put into player inventory first... 
						ItemInstance itemInstance = inventory.slot[idx].itemInstance;
						int slot = player.inventory.addItemInstance(itemInstance, false);
						if (slot >= 0) {
							modalAction = "Buy";
							guiGame.guiMessageTabView.Hide();
							guiMgr.guiConfirm.setDialogInfo("Purchase 1 " + itemInstance.item.name + "?\nTotal Karma Cost: " + item.getKarmaValue(1), GuiDialogConfirm.MODE_OK_CANCEL);
							guiMgr.showModalDialog(guiMgr.getGroup(GuiDialogConfirm.GROUP_ID), this);
							return;
						}
						else {
							guiGame.guiMessageTabView.ShowMessage("Your inventory is full.");
						}
					}
					else {
						guiGame.guiMessageTabView.ShowMessage("You don't have enough Karma.");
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
					if (karma >= item.getKarmaValue(quantity)) {
						modalAction = "BuyStack";
						ItemInstance itemInstance = inventory.slot[idx].itemInstance;

						guiGame.guiMessageTabView.Hide();
						guiMgr.guiConfirm.setDialogInfo("Purchase " + quantity + " " + itemInstance.item.name + "?\nTotal Karma Cost: " + item.getKarmaValue(quantity), GuiDialogConfirm.MODE_OK_CANCEL);
						guiMgr.showModalDialog(guiMgr.getGroup(GuiDialogConfirm.GROUP_ID), this);
						return;
					}
					else {
						guiGame.guiMessageTabView.ShowMessage("You don't have enough Karma.");
					}
				}
				else {
					guiGame.guiMessageTabView.ShowMessage("No item selected.");
				}
			}
			refreshItemIcons();
		}
		else if (elem.isCommand("BuyKarma")) {
			group.Hide();
			guiMgr.ShowGroup(GuiOverlayBuyKarma.GROUP_ID);
		}
	}

	/// <summary>
	/// modalAction says which purchase the dialog was for and is not cleared here, and selectedSlot
	/// is read again. Both must be unchanged since the dialog opened. Cancel leads only to the
	/// final refresh.
	/// </summary>
	public override void onModalDialogClosed(GuiElementGroup group)
	{
		if (modalAction == "Buy") {
			if (guiMgr.guiConfirm.result == GuiDialogConfirm.RESULT_OK) {
				int idx = this.selectedSlot.m_UserDataInt;

				ItemInstance itemInstance = inventory.slot[idx].itemInstance;
				inventory.takeItem(idx);
				player.inventory.addItemInstance(itemInstance);

				// The balance is written to PlayerPrefs right after subtracting, because the final
				// refreshItemIcons reloads karma from the key and would otherwise restore the old
				// value.
				karma -= itemInstance.item.getKarmaValue(1);
				PlayerPrefs.SetInt(KARMA_KEY, karma);

				// The purchase is persisted with an autosave and then logged as the item id
				// followed by ",1".
				StateMgr.instance.SaveGame(FileMgr.AUTOSAVE_INDEX);

				StateMgr.instance.StartCoroutine(StateMgr.instance.CoLogEvent(itemInstance.item.id + ",1"));

				// Sound
				guiGame.guiInventoryNew.playSoundCoins();

				guiGame.guiMessageTabView.ShowMessage("(Auto Saved)");

				// if screen is large, we'll want to refresh inventory item icons...
				if (GuiMgr.useLargeScreen()) {
					GuiOverlayInventoryNew guiInventory = (GuiOverlayInventoryNew)guiMgr.getGroup(GuiOverlayInventoryNew.GROUP_ID).handler;
					guiInventory.refreshItemIcons();
				}
			}
		}
		else if (modalAction == "BuyStack") {
			if (guiMgr.guiConfirm.result == GuiDialogConfirm.RESULT_OK) {
				bool fullInventory = false;
				// Try to put into player inventory first... 
				int idx = this.selectedSlot.m_UserDataInt;
				var item = inventory.slot[idx].itemInstance.item;
				int quantity = inventory.slot[idx].quantity;

				// Each unit re-reads the slot and costs the single-unit karma value, and the
				// balance is persisted after every unit. A unit with no room sets fullInventory
				// and is not charged. For a stack of 4 costing 10 each, four successful passes
				// subtract 40 in steps of 10 and write the key four times.
				for (int q=0; q<quantity; q++) {
					ItemInstance itemInstance = inventory.slot[idx].itemInstance;
					int slot = player.inventory.addItemInstance(itemInstance, false);
					if (slot >= 0) {
						// Remove from shop inventory and add to player...
						inventory.takeItem(idx);
						player.inventory.addItemInstance(itemInstance);
						karma -= itemInstance.item.getKarmaValue(1);
						PlayerPrefs.SetInt(KARMA_KEY, karma);
					}
					else {
						fullInventory = true;
					}
				}

				StateMgr.instance.SaveGame(FileMgr.AUTOSAVE_INDEX);

				// Product, quantity ==> log event
				StateMgr.instance.StartCoroutine(StateMgr.instance.CoLogEvent(item.id + "," + quantity));

				// Sound
				guiGame.guiInventoryNew.playSoundCoins();

				// fullInventory only changes the message; the sound and autosave happen either
				// way.
				if (fullInventory) {
					guiGame.guiMessageTabView.ShowMessage("Inventory is full. (Auto Saved)");
				} else {
					guiGame.guiMessageTabView.ShowMessage("(Auto Saved)");
				}

				// if screen is large, we'll want to refresh inventory item icons...
				if (GuiMgr.useLargeScreen()) {
					GuiOverlayInventoryNew guiInventory = (GuiOverlayInventoryNew)guiMgr.getGroup(GuiOverlayInventoryNew.GROUP_ID).handler;
					guiInventory.refreshItemIcons();
				}
			}
		} 

		// Runs for every dialog result and action, reloading the balance from PlayerPrefs.
		refreshItemIcons();
	}
}
