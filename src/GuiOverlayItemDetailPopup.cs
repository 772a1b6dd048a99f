/*
 * Shows a popup beside a touched item icon, with a background, a close button, a row of up to four
 * action buttons chosen by mode, the detail text lines, and an ability button when the item has an
 * ability. The caller first calls setInfo, which sizes and places the group rect, picks the
 * actions and fills the text, and then shows the group, at which point onShowGroup lays every
 * element out inside that rect. Each action button holds its action name as user data. A touch on
 * it is forwarded to the notify handler and the popup then hides. The group is created hidden.
 */
using System.Collections.Generic;
using UnityEngine;

public class GuiOverlayItemDetailPopup : GuiHandler
{
    public static string GROUP1_ID = "itemDetailPopup";
    public static string GROUP2_ID = "itemDetailPopup2";

    public static int MODE_INVENTORY = 0;
    public static int MODE_INVENTORY_SELL = 1;
    public static int MODE_INVENTORY_BUY = 2;
    public static int MODE_INVENTORY_LOOT = 3;
    public static int MODE_INVENTORY_PUT = 4;
    public static int MODE_INFO_ONLY = 5;

    public static int MAX_ITEM_ACTIONS = 4;

    public GuiElementGroup group;
    GuiMgr guiMgr;
    GuiOverlayGame guiGame;
    ActorPlayer player;
    GameDataLoader gameData;
    GuiHandler handlerNotify;
    ItemInstance itemInstance;
    bool isEquipped;
    bool showCloseButton;

    ItemSlotDetailInfo detailInfo;

    GuiElementGroup groupOwner;
    GuiElement2D elemBg;
    LayoutGroup layoutGroupActions;
    LayoutGroup layoutGroupDetail;
    GuiElement2D[] elemActions;
    Color colorSelected;
    GuiElement2D[] elemDetail;
    GuiElement2D elemAbilityInfo;
    GuiElement2D elemClose;

    public GuiOverlayItemDetailPopup(string groupId, GuiMgr guiMgr, GuiOverlayGame guiGame, ActorPlayer player)
    {
        this.guiMgr = guiMgr;
        this.guiGame = guiGame;
        this.player = player;
        this.gameData = GameDataMgr.instance.gameDataLoader;

        RectLL rect;
        GuiMgr.getUniversalRect(out rect);

        group = this.guiMgr.createGroup(groupId, 153);
        group.handler = this;
        // The universal rect is only a starting value; setInfo replaces it with the popup's real
        // size and place.
        group.m_Rect = rect;

        SpriteManager spriteManager = guiMgr.getSpriteManager(GuiMgr.SPRITE_LAYER_BACKGROUND2);

        // The background is positioned here but is stretched to the group rect each time the group
        // is shown.
        Sprite s =  spriteManager.AddSprite2D
            (rect.getLowerLeft() + GuiMgr.getPixelSpacing(new Vector2(4, 4f)),
             GuiMgr.getPixelSpacing(new Vector2(200, 170)),
             new Vector2(213f, 179f), new Vector2(197f, 168f)); // center 4 pixels
        elemBg = guiMgr.CreateSprite(groupId, s);

        s = spriteManager.AddSprite2D(Vector2.zero, GuiMgr.getPixelSpacing(new Vector2(21f, 21f)), new Vector2(486f, 506f), new Vector2(21f, 21f)); // x2 size
        elemClose = guiMgr.CreateSpriteButton(groupId, s, null, false);
        elemClose.handler = this;
        // The "Close" data lets a close touch take the same forwarding path as actions, so the
        // notify handler sees it before the popup hides.
        elemClose.m_UserData = "Close";

        LayoutMgrHorizontal l1 = new LayoutMgrHorizontal(LayoutMgr.LayoutAnchor.ANCHOR_UPPER_LEFT);
        l1.layoutFlag = LayoutMgr.LayoutFlag.ALIGN_LEFT;
        l1.spacingBorder = new Vector2(5f, 5f);
        l1.spacing = new Vector2(0f, 0f);
        layoutGroupActions = new LayoutGroup(null, l1);
        elemActions = new GuiElement2D[MAX_ITEM_ACTIONS];
        for (int i = 0; i < MAX_ITEM_ACTIONS; i++) {
            elemActions[i] = guiMgr.CreateSpriteLabelButton(groupId, string.Empty, Vector2.zero, TagInfo.LAYER_GUI_TEXT_TOP);
            // Each action button starts at the base size of 70 by 36 spacing units; addAction
            // widens the combo buttons from this base.
            elemActions[i].SetPosition2D(0f, 0f, GuiMgr.getPixelSpacing(70), GuiMgr.getPixelSpacing(36));
            elemActions[i].handler = this;
            layoutGroupActions.addElement(elemActions[i]);
        }

        LayoutMgrVertical l2 = new LayoutMgrVertical();
        l2.layoutFlag = LayoutMgr.LayoutFlag.ALIGN_LEFT;
        l2.spacingBorder = new Vector2(6f, 6f);
        l2.spacing = new Vector2(4f, 0f);
        layoutGroupDetail = new LayoutGroup(null, l2);
        elemDetail = new GuiElement2D[ItemSlotDetailInfo.NUM_LINES];
        for (int i = 0; i < ItemSlotDetailInfo.NUM_LINES; i++) {
            elemDetail[i] = guiMgr.CreateLabel(groupId, string.Empty, Vector2.zero, GuiMgr.TEXT_PREFAB_UPPER_LEFT_SMALL, TagInfo.LAYER_GUI_TEXT_TOP);
            layoutGroupDetail.addElement(elemDetail[i]);
        }

        elemAbilityInfo = guiMgr.CreateSpriteButton(groupId, GuiMgr.ICON_EMPTY, Vector2.zero, GuiMgr.SPRITE_LAYER_TOP);
        elemAbilityInfo.handler = this;

        group.Hide();
    }

    public void setStyle(bool showClose) {
        showCloseButton = showClose;
    }

    public Vector2 getScreenPos()
    {
        return elemBg.m_ScreenPos;
    }

    /// <summary>
    /// This overload always places the popup beside the icon and turns the close button on; the
    /// eight-argument form keeps whatever style was set earlier.
    /// </summary>
    public void setInfo(int mode, GuiElementGroup groupOwner, GuiHandler handlerNotifyAction, Vector2 itemIconPos, ItemInstance itemInstance, bool isEquipped, ItemSlotDetailInfo detailInfo) {
        setInfo(mode, groupOwner, handlerNotifyAction, itemIconPos, false, itemInstance, isEquipped, detailInfo);
        setStyle(true);
    }

    public void setInfo(int mode, GuiElementGroup groupOwner, GuiHandler handlerNotifyAction, Vector2 itemIconPos, bool fixedPosition,
                        ItemInstance itemInstance, bool isEquipped, ItemSlotDetailInfo detailInfo) {
        this.handlerNotify = handlerNotifyAction;
        this.itemInstance = itemInstance;
        this.isEquipped = isEquipped;
        this.detailInfo = detailInfo;
        this.groupOwner = groupOwner;

        Vector2 size;
        // Info-only popups are 30 units shorter because they have no row of action buttons.
        if (mode == MODE_INFO_ONLY) {
            size = GuiMgr.getPixelSpacing(new Vector2(220f, 130f));
        }
        else {
            size = GuiMgr.getPixelSpacing(new Vector2(220f, 160f));
        }

        if (GuiMgr.useLargeScreen()) {
            size.x += GuiMgr.getPixelSpacing(50f);
        }

        layoutGroupActions.layoutMgr.layoutFlag = LayoutMgr.LayoutFlag.ALIGN_LEFT;
        Vector2 newPos = itemIconPos;
        // The popup opens on the side of the icon facing the screen center: for an icon right of
        // center its right edge meets the icon's x, and otherwise it starts one icon width to the
        // right.
        if (!fixedPosition) {
            if (itemIconPos.x + GuiMgr.getIconHalfSize() > GuiMgr.SCREEN_CENTER.x) {
                newPos.x -= size.x;
            }
            else {
                newPos.x += GuiMgr.getIconSize();
            }
            if (itemIconPos.y + GuiMgr.getIconHalfSize() > GuiMgr.SCREEN_CENTER.y) {
                // For an icon above center, an icon y of 200, an icon size of 32 and a height of
                // 160 give a lower edge of 72, so the popup spans 72 to 232.
                newPos.y = itemIconPos.y + GuiMgr.getIconSize() - size.y;
            }
            else {
                newPos.y = itemIconPos.y - GuiMgr.getIconSize();
            }
        }

        group.m_Rect.Set(newPos.x, newPos.y, size.x, size.y);

        // Clearing must come before adding, because addAction fills the first button whose user
        // data is empty.
        this.clearActions();
        this.addItemActions(mode, isEquipped, itemInstance.item);

        for (int i = 0; i < ItemSlotDetailInfo.NUM_LINES; i++) {
            elemDetail[i].SetText(detailInfo.info[i]);
        }
    }

    void addItemActions(int mode, bool isEquipped, Item item) {
        // Info-only mode adds no actions, so hideUnsedActions later hides every action button.
        if (mode == MODE_INFO_ONLY) {
            return;
        }
        else if (mode == MODE_INVENTORY || mode == MODE_INVENTORY_SELL || mode == MODE_INVENTORY_PUT) {
            // When selling, a stacked item gets no Equip, Unequip or Read action, so only the sell
            // actions remain.
            if (mode != MODE_INVENTORY_SELL || item.stackSize == 1) {
                if (isEquipped) {
                    // The button reads "Bag" while the action handed to the notify handler is
                    // "Unequip"; the label and the action can differ.
                    this.addAction("Bag", "Unequip");
                }
                else if (item.isEquippable()) {
                    this.addAction("Equip");
                }
                else if (item.isReadable()) {
                    this.addAction("Read");
                }
            }
            // Inventory mode can reach the full four actions (equip or read, Link, Apply, Drop),
            // which exactly fills MAX_ITEM_ACTIONS.
            if (mode == MODE_INVENTORY || mode == MODE_INVENTORY_PUT) {
                if (item.canAddToActionBar()) {
                    this.addAction("Link", "Link");
                }
                if (item.isRune()) {
                    this.addAction("Apply", "Apply");
                }
            }

            // Some buttons are only on the big screen version.
            if (mode == MODE_INVENTORY) {
                if (GuiMgr.useLargeScreen()) {
                    this.addAction("Drop");
                }
            }
            else if (mode == MODE_INVENTORY_SELL) {
                this.addAction("Sell");
                // Sell All is offered only for stacks, so sell mode shows at most two actions.
                if (item.stackSize > 1) {
                    this.addAction("Sell All", "SellAll");
                }
            }
            else if (mode == MODE_INVENTORY_PUT) {
                this.addAction("Put");
            }
        }
        else if (mode == MODE_INVENTORY_BUY) {
            this.addAction("Buy");
            if (item.stackSize > 1) {
                this.addAction("Buy Stack", "BuyStack");
            }
        }
        else if (mode == MODE_INVENTORY_LOOT) {
            this.addAction("Take");
        }
    }

    void clearActions() {
        for (int i = 0; i < MAX_ITEM_ACTIONS; i++) {
            elemActions[i].m_UserData = string.Empty;
        }
    }

    void addAction(string action) {
        this.addAction(action, action);
    }

    /// <summary>
    /// When every button is already taken, the loop finds no free slot and the action is dropped
    /// silently.
    /// </summary>
    void addAction(string actionLabel, string action) {
        for (int i = 0; i < MAX_ITEM_ACTIONS; i++) {
            if (elemActions[i].m_UserData == string.Empty) {
                elemActions[i].SetText(actionLabel);
                elemActions[i].SetData(action);

                // Make two combo buttons wider to fit the text.
                Vector2 size = elemActions[0].getSize();
                // Combo labels always follow a plain action, so button 0 keeps the base width: a
                // width of 70 becomes 105 on large screens and 87.5 otherwise.
                if (actionLabel == "Buy Stack" || actionLabel == "Sell All") {
                    if (GuiMgr.useLargeScreen()) {
                        elemActions[i].SetSize(size.x * 1.5f, size.y);
                    }
                    else {
                        elemActions[i].SetSize(size.x * 1.25f, size.y);
                    }
                }
                else {
                    // Resetting plain buttons to the base width undoes any widening left over from
                    // an earlier popup.
                    elemActions[i].SetSize(size.x, size.y);
                }
                break;
            }
        }
    }

    void hideUnsedActions() {
        for (int i = 0; i < MAX_ITEM_ACTIONS; i++) {
            if (elemActions[i].m_UserData == string.Empty) {
                elemActions[i].Hide();
            }
        }
    }

    public override void onShowGroup(GuiElementGroup group)
    {
        guiMgr.primaryGroup = this.group;	// its buttons take the touch before the slots it covers
        Vector2 rectPos = this.group.m_Rect.getLowerLeft();
        Vector2 rectSize = this.group.m_Rect.getSize();

        // The background is stretched to exactly fill the rect that setInfo chose.
        elemBg.SetPosition2D(rectPos.x, rectPos.y, rectSize.x, rectSize.y);

        Vector2 posClose = this.group.m_Rect.getUpperRight();
        // The close button is inset from the upper-right corner by 1.1 times its own size.
        posClose -= (elemClose.getSize() * 1.1f);
        elemClose.SetPosition2D(posClose);

        // The action row is anchored to the upper-left or upper-right corner of the rect,
        // depending on its layout flag.
        if (layoutGroupActions.layoutMgr.layoutFlag == LayoutMgr.LayoutFlag.ALIGN_LEFT) {
            layoutGroupActions.layout(this.group.m_Rect.getUpperLeft());
        }
        else {
            layoutGroupActions.layout(this.group.m_Rect.getUpperRight());
        }

        this.hideUnsedActions();
        float spacing = GuiMgr.getPixelSpacing(4f);
        // Detail lines start below the action row when the first button is visible; when it is
        // not, they start 4 units below the top.
        if (!elemActions[0].hidden) {
            spacing += elemActions[0].m_Rect.height;
        }
        Vector2 posDetail = this.group.m_Rect.getUpperLeft() + new Vector2(GuiMgr.getPixelSpacing(4), - spacing);
        layoutGroupDetail.layout(posDetail);
        for (int i = 0; i < ItemSlotDetailInfo.NUM_LINES; i++) {
            elemDetail[i].Show();
        }

        // Without an instance, the ability button and the close-button style are left as they
        // were.
        if (itemInstance == null) {
            return;
        }

        Item item = itemInstance.item;

        // Ability button.
        if (item.abilityId != string.Empty) {
            elemAbilityInfo.Show();
            elemAbilityInfo.m_Sprite.SetToIcon(gameData.getAbility(item.abilityId).iconId);
            elemAbilityInfo.SetData("Ability", item.abilityId, item.abilitySkill);
            // The detail info chooses which text line the ability icon anchors to, and the icon
            // sits 24 units below that line.
            Vector2 posAbility = elemDetail[detailInfo.getIconIndexAnchor()].m_ScreenPos;
            posAbility.y -= GuiMgr.getPixelSpacing(24f);
            Vector2 size = GuiMgr.getPixelSpacing(new Vector2(36f, 36f));
            elemAbilityInfo.SetPosition2D(posAbility.x, posAbility.y, size.x, size.y);
        }
        else {
            elemAbilityInfo.Hide();
        }

        if (!showCloseButton) {
            elemClose.Hide();
        }
    }

    public override void onHideGroup(GuiElementGroup group) {
    }

    public override void onTouch(GuiElement2D elem) {
        // Allow jumping to ability detail while the details popup is open.
        if (elem == elemAbilityInfo) {
            string abilityId = elem.m_UserData2;
            group.Hide();
            // The owner's group id is the return target, so leaving the ability view reopens the
            // owner; both the popup and the owner are hidden first.
            guiGame.guiAbilityDetail.setAbilityInfo(groupOwner.groupId, null, gameData.getAbility(abilityId), itemInstance.item);
            groupOwner.Hide();
            guiMgr.ShowGroup(GuiOverlayAbilityDetail.GROUP_ID);
        }
        else {
            // The handler is notified before the popup hides, and it reads the action name from
            // the element's user data.
            handlerNotify.onTouch(elem);
            group.Hide();
        }
    }

    public override void onTouchStarted(Vector2 pos) {
    }

    public override void onTouchContinued(Vector2 pos, Vector2 posDelta) {
    }

    public override void onTouchFinished(Vector2 pos) {
    }

    int getActionLinkIndex(Item item) {
        // Returns the first action-link slot whose action id equals the item's id, or -1 when none
        // does.
        for (int i = 0; i < ActorPlayer.NUM_ACTION_LINKS; i++) {
            if (StateMgr.instance.player.actionLinks[i].actionId == item.id) {
                return i;
            }
        }
        return -1;
    }
}
