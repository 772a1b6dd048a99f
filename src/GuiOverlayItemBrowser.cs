/*
 * Lets the player pick an equipment slot category, then page through the items of that slot and
 * add a new instance of a touched item to the player's inventory. Showing the group resets to slot
 * -1, the category view, where each button stands for a slot index. Touching one calls setSlotId,
 * which filters Item.ListAll into listItems, and refresh then redraws the page. Next and Prev move
 * currentOffset by one page and redraw. Each button's meaning travels in its user data, "ItemSlot"
 * with an index or "Item" with an id, and onTouch dispatches on it.
 */
using System.Collections.Generic;
using UnityEngine;

public class GuiOverlayItemBrowser : GuiHandler
{
    private static string LABEL_CHOOSE = "Choose an item";

    public static string GROUP_ID = "itemBrowser";
    public static int ITEMS_PER_PAGE = 8;

    public string resultId;

    GuiMgr guiMgr;
    ActorPlayer player;
    GameDataLoader gameData;
    StateMgr stateMgr;
    GuiOverlayGame guiGame;
    int slotId;
    int currentOffset;		// Offset from start of list of items for the current slot.
    List<Item> listItems;
    GuiElement2D elemChoose;
    GuiElement2D[] elemItem;
    GuiElement2D elemNext;
    GuiElement2D elemPrev;

    public GuiOverlayItemBrowser(GuiMgr guiMgr, GuiOverlayGame guiGame, StateMgr stateMgr, ActorPlayer player)
    {
        this.guiMgr = guiMgr;
        this.player = player;
        this.stateMgr = stateMgr;
        this.guiGame = guiGame;
        this.gameData = stateMgr.gameData;
        resultId = string.Empty;

        RectLL rect;

        // Large screens anchor the browser in the upper-left rect; other screens use the whole
        // universal rect.
        if (GuiMgr.useLargeScreen()) {
            GuiMgr.getRect(out rect, GuiMgr.RECT_UPPER_LEFT);
        }
        else {
            GuiMgr.getUniversalRect(out rect);
        }

        GuiElementGroup group = guiMgr.createGroup(GROUP_ID, 157);
        group.handler = this;

        Vector2 pos = rect.getUpperRight();
        pos.x -= GuiMgr.getPixelSpacing(4f);
        pos.y -= GuiMgr.getPixelSpacing(8f);

        elemChoose = guiMgr.CreateLabel(GROUP_ID, LABEL_CHOOSE, pos,GuiMgr.TEXT_PREFAB_UPPER_RIGHT, TagInfo.LAYER_GUI_TEXT_TOP);

        float xInset = GuiMgr.getPixelSpacing(4f);

        // Buttons stack downward from yFirst above the rect's lower-left corner, one ySpacing
        // apart: button 0 sits at 228 spacing units, button 7 at 228 - 7*32 = 4.
        float yFirst = GuiMgr.getPixelSpacing(218f + 10f);
		float ySpacing = GuiMgr.getPixelSpacing(32f);
		Vector2 v;
        elemItem = new GuiElement2D[ITEMS_PER_PAGE];
        for(int i = 0; i < ITEMS_PER_PAGE; i++) {
			v = rect.getLowerLeft() + new Vector2(xInset, yFirst - i * ySpacing);
			// Buttons start empty; refresh fills icon, text and user data once the group is shown.
			elemItem[i] = guiMgr.CreateSpriteButton(GROUP_ID, GuiMgr.ICON_EMPTY, v, string.Empty, false, GuiMgr.SPRITE_LAYER_DEFAULT);
			elemItem[i].SetSize(32f, 32f);
            elemItem[i].handler = this;
        }

		v = rect.getLowerLeft() + GuiMgr.getPixelSpacing(new Vector2(390f, 10f));
		elemNext = guiMgr.CreateSpriteLabelButton(GROUP_ID, "Next", v, TagInfo.LAYER_GUI_TEXT_TOP);
        elemNext.handler = this;

		v = rect.getLowerLeft() + GuiMgr.getPixelSpacing(new Vector2(390f, 50f));
		elemPrev = guiMgr.CreateSpriteLabelButton(GROUP_ID, "Prev", v, TagInfo.LAYER_GUI_TEXT_TOP);
        elemPrev.handler = this;

        listItems = new List<Item>();
    }

    /// <summary>
    /// Resets to the first page so a new list never opens mid-way; an id that matches no item
    /// leaves the list empty and the whole page blank.
    /// </summary>
    public void setSlotId(int id) {
        currentOffset = 0;
        slotId = id;
        listItems.Clear();
        foreach (Item item in Item.ListAll) {
            if (item.slot == id) {
                listItems.Add(item);
            }
        }
    }

    void refresh() {
        // A negative slotId means the category view, where button indices map to slot numbers
        // rather than items.
        if (slotId < 0) {
            // Show the item types.
            for (int i = 0; i < ITEMS_PER_PAGE; i++) {
                int itemIndex = currentOffset + i;
                // With offset 0, indices below EQUIP_SLOT_NONE show SLOT_DESC names, and
                // EQUIP_SLOT_NONE itself shows "Other", so items with no slot can still be
                // browsed.
                if (itemIndex < (Item.EQUIP_SLOT_NONE + 1)) {
                    // Show item slot.
                    elemItem[i].SetData("ItemSlot", itemIndex);
                    elemItem[i].m_Sprite.SetToIcon(GuiMgr.ICON_EMPTY_BUTTON);
                    if (itemIndex < Item.EQUIP_SLOT_NONE) {
                        elemItem[i].SetText(Item.SLOT_DESC[itemIndex]);
                    }
                    else if (itemIndex == Item.EQUIP_SLOT_NONE) {
                        elemItem[i].SetText("Other");
                    }
                    else {
                        elemItem[i].SetText(string.Empty);
                        elemItem[i].m_Sprite.SetToIcon(GuiMgr.ICON_EMPTY);
                    }
                }
                else {
                    // Empty
                    updateElem(elemItem[i], null);
                }
            }
        }
        else {
            refreshItems();
        }
    }

    public void refreshItems() {
        // Clears any earlier choice and restores the prompt before the page is redrawn.
        resultId = string.Empty;
		elemChoose.SetText(LABEL_CHOOSE);
        int numItems = listItems.Count;
        for (int i = 0; i < ITEMS_PER_PAGE; i++) {
            int itemIndex = currentOffset + i;
            // With 19 items and offset 16, buttons 0-2 show items 16-18 and buttons 3-7 are
            // cleared.
            if (itemIndex < numItems) {
                updateElem(elemItem[i], listItems[itemIndex]);
            }
            else {
                updateElem(elemItem[i], null);
            }
        }
    }

    void updateElem(GuiElement2D elem, Item item) {
        if (item != null) {
            elem.m_Sprite.SetToIcon(item.iconId);
            elem.SetText(item.name);
            elem.SetData("Item", item.id);
        }
        else
        {
            // Clearing the user data means onTouch matches neither "ItemSlot" nor "Item", so a
            // blank button does nothing.
            elem.m_Sprite.SetToIcon(GuiMgr.ICON_EMPTY);
            elem.SetText(string.Empty);
            elem.SetData(string.Empty, string.Empty);
        }
    }

    void nextPage() {
        int numItems = listItems.Count;
        if (slotId < 0) {
            // In the category view the offset moves without checking a count; buttons past the
            // last category render blank.
            currentOffset += ITEMS_PER_PAGE;
        }
        else {
            // With 19 items and offset 16, 16 + 8 >= 19, so the player is told this is the last
            // page and the offset stays.
            if (currentOffset + ITEMS_PER_PAGE >= numItems) {
                guiGame.guiMessageTabView.ShowMessage("You are on the last page.");
            }
            else {
                currentOffset += ITEMS_PER_PAGE;
            }
        }
    }

    void prevPage() {
        // The offset only ever changes by whole pages or resets to 0, so checking for 0 is enough
        // to stop before the start.
        if (currentOffset == 0) {
            guiGame.guiMessageTabView.ShowMessage("You are on the first page.");
        }
        else {
            currentOffset -= ITEMS_PER_PAGE;
        }
    }

    public override void onTouch(GuiElement2D elem) {
        // Next and Prev are matched by reference first, because they carry no user data of their
        // own.
        if (elem == elemNext) {
            nextPage();
            refresh();
        }
        else if(elem == elemPrev) {
            prevPage();
            refresh();
        }
        else if (elem.m_UserData == "ItemSlot") {
            setSlotId(elem.m_UserDataInt);
            refresh();
        }
        else if (elem.m_UserData == "Item") {
            string itemId = elem.m_UserData2;
            Item item = gameData.getItem(itemId);
            // The new instance goes to StateMgr.instance's player; a negative index means there
            // was no room for it.
            int invIndex = StateMgr.instance.player.inventory.addItemInstance(new ItemInstance(item));
            if (invIndex < 0) {
                guiGame.guiMessageTabView.ShowMessage("Inventory full");
            }
            else {
                guiGame.guiMessageTabView.ShowMessage("Added " + item.name);
            }
        }
    }

    public override void onShowGroup(GuiElementGroup group) {
        guiGame.guiMessageTabView.ShowMessage("Browse Items");
        // Every time it is shown, the browser returns to the category view on its first page.
        slotId = -1;
        currentOffset = 0;
        refresh();
    }
}
