/*
 * Shows the contents of a lootable inventory as a grid of up to 24 item buttons with quantities,
 * plus a gold amount and Take Gold and Take All buttons, and moves items and gold into the
 * player's inventory. The caller supplies the loot source through setInventoryInfo. Showing the
 * group then calls refreshItemIcons, which stores on each display button the inventory slot index
 * it shows, in m_UserDataInt. onTouch reads those indexes to open the item detail popup, to take a
 * single slot through the popup's Take command, or to empty everything. The layout and the choice
 * of detail popup differ between large and normal screens.
 */
using UnityEngine;

public class GuiOverlayLoot : GuiHandler {

	public static string GROUP_ID = "loot";
	/// <summary>
	/// Capacity of the loot grid, three rows of eight buttons; non-empty inventory slots beyond the
	/// 24th are not shown.
	/// </summary>
	static int NUM_SLOTS_TO_DISPLAY = 24;
	
	// Instance variables
	GuiMgr guiMgr;
	ActorPlayer player;
	StateMgr stateMgr;
	GameDataLoader gameData;
	GuiOverlayGame guiGame;
	public Inventory inventory;
	
	/// <summary>
	/// Display buttons in grid order; each holds the inventory slot index it shows in
	/// m_UserDataInt, or -1 when blank.
	/// </summary>
	GuiElement2D[] slotElem;
	GuiElement2D[] slotQuantity;
	/// <summary>
	/// Last slot button touched; the popup's Take command reads the slot index stored on it.
	/// </summary>
	GuiElement2D selectedSlot;
	GuiElement2D elemTargetName;
	GuiElement2D elemAbilityInfo;

	GuiElement2D elemGold;
	GuiElement2D elemGoldValue;
	ItemSlotDetailInfo detailInfo;
	GuiElement2D elemTakeGold;
	GuiElement2D elemTakeAll;

	public GuiOverlayLoot(GuiMgr guiMgr, GuiOverlayGame guiGame, ActorPlayer player) {
		this.guiMgr = guiMgr;
		this.player = player;
		this.gameData = StateMgr.instance.gameData;
		this.guiGame = guiGame;
		GuiElementGroup group = guiMgr.createGroup(GROUP_ID, 186);
		group.handler = this;

		RectLL rect;
		if(GuiMgr.useLargeScreen()) {
			GuiMgr.getRect(out rect, GuiMgr.RECT_UPPER_LEFT);
		}
		else {
			GuiMgr.getUniversalRect(out rect);
		}
		UnityEngine.Vector2 LL = rect.getLowerLeft();

		// Non-multiple button positioning
		float extraYOffset = 0f;
		// On large screens the title sits beside the tab bar, and the grid is lowered by 30 spaced
		// pixels to leave room for it.
		if(GuiMgr.useLargeScreen()) {
			Vector2 posText = new Vector2(GuiMgr.getPixelSpacing(54f), GuiMgr.getPixelSpacing(GuiOverlayTabView.tabLL.y));
			elemTargetName = guiMgr.CreateLabel(
				GROUP_ID, 
				"loot", 
				posText, 
				GuiMgr.TEXT_PREFAB_UPPER_LEFT,
				TagInfo.LAYER_GUI_TEXT_TOP
				);
			extraYOffset = GuiMgr.getPixelSpacing(30f);
		}
		else {
			elemTargetName = guiMgr.CreateLabel(
				GROUP_ID, 
				"loot", 
				rect.getUpperRightWithOffset(GuiMgr.getPixelSpacing(new Vector2(0, -1))), 
				GuiMgr.TEXT_PREFAB_UPPER_RIGHT,
				TagInfo.LAYER_GUI_TEXT_TOP
				);
		}

		// Buttons
		Sprite spriteIcon = null;
		slotElem = new GuiElement2D[NUM_SLOTS_TO_DISPLAY];
		for(int i=0; i<NUM_SLOTS_TO_DISPLAY; ++i) {
			slotElem[i] = guiMgr.CreateSpriteButton(GROUP_ID, GuiMgr.ICON_EMPTY_BUTTON, Vector2.zero);
			slotElem[i].handler = this;
			// -1 marks the button as holding no inventory slot until refreshItemIcons assigns one.
			slotElem[i].SetData("SLOT", -1);
		}
		// Quantity text
		slotQuantity = new GuiElement2D[NUM_SLOTS_TO_DISPLAY];
		for (int i = 0; i < NUM_SLOTS_TO_DISPLAY; i++) {
			slotQuantity[i] = guiMgr.CreateSpriteText(GROUP_ID, Vector2.zero, 2, GuiMgr.SPRITE_LAYER_DEFAULT);
			slotQuantity[i].forceClipToRect = true;
			slotQuantity[i].ClearSpriteText();
			slotQuantity[i].SetSpriteTextToNumber(1, Color.white);
		}
		
		// Place buttons
		float posX = LL.x + GuiMgr.getPixelSpacing(4f);
		if(GuiMgr.useLargeScreen()) {
			// Tweak position to accommodate larger quests panel.
			posX += 50f;
		}
		float posY = LL.y + GuiMgr.getPixelSpacing(214f) - extraYOffset;
		float spacing = GuiMgr.getPixelSpacing(51f);
		int BUTTONS_PER_ROW = 8;
		// Row-major layout: with 8 per row, j = 10 gives column 2 and row 1, so that button sits
		// two spacings right of posX and one spacing below posY.
		for (int j = 0; j < NUM_SLOTS_TO_DISPLAY; ++j) {
			int posCol = j % BUTTONS_PER_ROW;
			int posRow = j / BUTTONS_PER_ROW;

			slotElem[j].SetPosition2D(posX + posCol * spacing, posY - posRow * spacing);
			// The quantity text copies its button's text position, so it has to be placed after
			// the button is moved.
			slotQuantity[j].SetSpriteTextScreenPos(slotElem[j].GetSpriteTextPosition());
		}

		// Gold icon
		spriteIcon = guiMgr.getDefaultSpriteManager().AddSprite2D(Vector2.zero, GuiMgr.getPixelSpacing(new Vector2(64f, 40f)), new Vector2(639f, 900f), new Vector2(64f, 40f));
		elemGold = guiMgr.CreateSprite(GROUP_ID, spriteIcon);
		elemGold.SetPosition2D(rect.getLowerLeft() + GuiMgr.getPixelSpacing(new Vector2(8f, 8f)));
		if(GuiMgr.useLargeScreen()) {
			// Gold is at the upper left, nxt to quests.
			elemGold.SetPosition2D(rect.getLowerLeft() + GuiMgr.getPixelSpacing(new Vector2(220f, 8f)));
		}
		// Gold text
		elemGoldValue = guiMgr.CreateSpriteText(GROUP_ID, Vector2.zero, 6, GuiMgr.SPRITE_LAYER_DEFAULT);
		
		// Misc.
		detailInfo = new ItemSlotDetailInfo(gameData);
		
		// Desired Take Gold, TakeAll button positioning.
		Vector2 posButton = LL + GuiMgr.getPixelSpacing(new Vector2(266f, 10f));
		elemTakeGold = guiMgr.CreateSpriteLabelButton(GROUP_ID, "Take Gold", posButton, TagInfo.LAYER_GUI_TEXT, GuiMgr.BUTTON_MEDIUM);
		elemTakeGold.handler = this;
		posButton = LL + GuiMgr.getPixelSpacing(new Vector2(376f, 10f));
		elemTakeAll = guiMgr.CreateSpriteLabelButton(GROUP_ID, "Take All", posButton, TagInfo.LAYER_GUI_TEXT, GuiMgr.BUTTON_MEDIUM);
		elemTakeAll.handler = this;
		// Large-screen buttons are shifted left and down and resized to 120 by 48.
		if(GuiMgr.useLargeScreen()) {
			// Apply adjustments.
			// Font size 34 requires taller buttons.
			float buttonOffsetLeftX = -160f;
			float buttonOffsetRightX = -120f;
			float buttonOffsetY = -100f;
			float buttonSizeWidth = 120f;
			float buttonSizeHeight = 24f+24f;
			elemTakeGold.Move2D(buttonOffsetLeftX, buttonOffsetY);
			elemTakeGold.SetSize(buttonSizeWidth, buttonSizeHeight);
			elemTakeAll.Move2D(buttonOffsetRightX, buttonOffsetY);
			elemTakeAll.SetSize(buttonSizeWidth, buttonSizeHeight);
		}
	}
	
	/// <summary>
	/// Must be called before the group is shown, because refreshItemIcons and onTouch read
	/// inventory directly.
	/// </summary>
	public void setInventoryInfo(string targetName, Inventory inventory) {
		this.inventory = inventory;
		if(GuiMgr.useLargeScreen()) {
			elemTargetName.SetText("Loot - "+targetName);
		}
		else {
			elemTargetName.SetText(targetName);
		}
	}
	
	GuiOverlayItemDetailPopup getItemDetailPopup() {
		if(GuiMgr.useLargeScreen()) { return guiGame.guiItemDetailPopup2; }
		return guiGame.guiItemDetailPopup;
	}
	
	/// <summary>
	/// Returns the inventory slot index that refreshItemIcons stored for a grid position; -1 means
	/// the button is blank.
	/// </summary>
	int elemIndexToSlotId(int elemIndex) {
		return slotElem[elemIndex].m_UserDataInt;
	}
	
	public void refreshItemIcons() {
		RectLL rect;
		GuiMgr.getUniversalRect(out rect);
		
		// Clear everything.
		for(int i=0; i<NUM_SLOTS_TO_DISPLAY; ++i) {
			// Every button is reset first so that buttons beyond the current item count drop the
			// icons and indexes from a fuller inventory.
			slotElem[i].m_UserDataInt = -1;
			slotElem[i].m_Sprite.SetToIcon(GuiMgr.ICON_EMPTY_BUTTON);
			slotQuantity[i].ClearSpriteText();
		}
		// Draw items that have icons.
		int iSlot = 0;
		// Packs non-empty slots into consecutive buttons: if only inventory slots 0 and 5 hold
		// items, buttons 0 and 1 get indexes 0 and 5, and the rest stay blank.
		for(int i=0; i<Inventory.INVENTORY_SIZE; ++i) {
			if(inventory.slot[i].isEmpty == false) {
				slotElem[iSlot].m_UserDataInt = i;
				slotElem[iSlot].m_Sprite.SetToIcon(inventory.slot[i].itemInstance.item.iconId);
				// Quantity text
				if(inventory.slot[i].quantity > 1) {
					// A stack of one shows no number, because the reset above left the text empty.
					slotQuantity[iSlot].SetSpriteTextToNumber(inventory.slot[i].quantity, Color.white);
				}

				iSlot++;
				if(iSlot >= NUM_SLOTS_TO_DISPLAY) {
					break;
				}
			}
		}
		// Gold texts
		elemGoldValue.SetSpriteTextToNumber(inventory.gold, Color.yellow);
		if(GuiMgr.useLargeScreen()) {
			elemGoldValue.SetSpriteTextScreenPos(elemGold.m_ScreenPos + GuiMgr.getPixelSpacing(new Vector2(60f, 16f)));
		}
		else {
			elemGoldValue.SetSpriteTextScreenPos(rect.getLowerLeft() + GuiMgr.getPixelSpacing(new Vector2(60f, 16f)));
		}

		// Update inventory screen.
		if(GuiMgr.useLargeScreen()) {
			// On large screens the inventory panel is redrawn here as well, so it reflects the
			// items just moved.
			GuiOverlayInventoryNew guiInventory = (GuiOverlayInventoryNew)guiMgr.getGroup(GuiOverlayInventoryNew.GROUP_ID).handler;
			guiInventory.refreshItemIcons();
		}
		
	}
	
	public override void onShowGroup(GuiElementGroup group) {
		refreshItemIcons();
	}
	
	public override void onTouch(GuiElement2D elem) {
		if(elem.isCommand("SLOT")) {
			int slotId = elem.m_UserDataInt;
			// Highlights only the touched button and clears the others. The popup opens only when
			// the button maps to a non-empty slot; otherwise it is hidden.
			for(int i=0; i<NUM_SLOTS_TO_DISPLAY; ++i) {
				if(slotElem[i] == elem) {
					elem.SetHilighted(true);
					selectedSlot = elem;
					if(slotId > -1) {
						detailInfo.fillInfo(inventory.slot[slotId], slotId);
						if(inventory.slot[slotId].isEmpty == false) {
							Item item = inventory.slot[slotId].itemInstance.item;
							getItemDetailPopup().setInfo(
								GuiOverlayItemDetailPopup.MODE_INVENTORY_LOOT,
								guiMgr.getGroup(GROUP_ID), 
								this, 
								elem.m_ScreenPos, 
								inventory.slot[slotId].itemInstance, 
								inventory.isEquipSlot(slotId), 
								detailInfo);
							getItemDetailPopup().group.Show();
						}
						else {
							getItemDetailPopup().group.Hide();
						}
					}
					else {
						getItemDetailPopup().group.Hide();
					}
				}
				else {
					slotElem[i].SetHilighted(false);
				}
			}
			refreshItemIcons();
		}
		else if(elem == elemTakeAll) {
			// Take Inventory items.
			bool isInventoryFull = false;
			bool tookItem = false;
			for(int i=0; i<NUM_SLOTS_TO_DISPLAY; ++i) {
				int slotId = slotElem[i].m_UserDataInt;
				if(slotId > -1) {
					bool takeSlot = false;
					// Moves the slot's contents one takeItem call at a time until the loot slot
					// reports empty. The call with false acts as a check: a negative result means
					// the player has no room. That ends this slot, but later slots are still
					// tried.
					while(takeSlot == false) {
						ItemInstance ii = inventory.slot[slotId].itemInstance;
						int slot = player.inventory.addItemInstance(ii, false);
						if(slot < 0) {
							isInventoryFull = true;
							takeSlot = true;
						}
						else {
							// Take the item.
							inventory.takeItem(slotId);
							player.inventory.addItemInstance(ii);
							// Each moved item goes to the quest manager so that quest progress can
							// count it.
							player.questMgr.findQuestProgressUpdate(ii.item);
							tookItem = true;
							
							if(inventory.slot[slotId].isEmpty == true) {
								takeSlot = true;
							}
						}
					}
				}
			}
			if(isInventoryFull) {
				guiGame.guiMessageTabView.ShowMessage("Your inventory is full.");
			}
			// The coin sound takes precedence whenever gold is present; the bag sound plays only
			// when items were taken and there is no gold.
			if(inventory.gold > 0) {
				guiGame.guiInventoryNew.playSoundCoins();
			}
			else if(tookItem == true) {
				guiGame.guiInventoryNew.playSoundBag();
			}
			

			// Gold is moved even when the inventory filled up. A full inventory keeps the window
			// open to show what is left; otherwise the game resumes and only the main game group
			// is shown.
			player.inventory.addGold(inventory.gold);
			inventory.gold = 0;
			if(isInventoryFull == true) {
				refreshItemIcons();
			}
			else {
				StateMgr.instance.UnpauseGame();
				guiMgr.ShowOnlyGroup(GuiOverlayGame.GROUP_ID);
			}
		}
		else if(elem == elemTakeGold) {
			// Take only gold.
			if(inventory.gold < 1) {
				guiGame.guiMessageTabView.ShowMessage("There is no gold remaining.");
				return;
			}
			// Gold is added to the player before the loot's gold is zeroed, and the refresh then
			// redraws the gold value as 0.
			guiGame.guiInventoryNew.playSoundCoins();
			guiGame.guiMessageTabView.ShowMessage("You took "+inventory.gold+" gold.");
			player.inventory.addGold(inventory.gold);
			inventory.gold = 0;
			refreshItemIcons();
		}
		else if(elem.isCommand("Take")) {
			// Here 'slot' refers to slot in inventory popup item detail info
			// Get inventory slot, (which is allowed to be empty).
			if(selectedSlot == null) {
				guiGame.guiMessageTabView.ShowMessage("No slot selected.");
				return;
			}
			// Uses the index this button held at the last refresh; a blank button holds -1 and
			// leads to the empty-slot message.
			int slotId = selectedSlot.m_UserDataInt;
			MonoBehaviour.print("Take item slotID: "+slotId);
			if(slotId > -1) {
				bool takeSlot = false;
				// Uses the same transfer as Take All, but for this one slot only. The bag sound
				// plays for each item moved, and a full-inventory message ends the loop.
				while(takeSlot == false) {
					ItemInstance ii = inventory.slot[slotId].itemInstance;
					int slot = player.inventory.addItemInstance(ii, false);
					if(slot < 0) {
						guiGame.guiMessageTabView.ShowMessage("Your inventory is full.");
						takeSlot = true;
						break;
					}
					else {
						// Take the item.
						guiGame.guiInventoryNew.playSoundBag();
						inventory.takeItem(slotId);
						player.inventory.addItemInstance(ii);
						player.questMgr.findQuestProgressUpdate(ii.item);
						if(inventory.slot[slotId].isEmpty == true) {
							takeSlot = true;
						}
					}
				}
			}
			else {
				guiGame.guiMessageTabView.ShowMessage("The selected slot is empty.");
			}
			refreshItemIcons();
		}
	}	
}
