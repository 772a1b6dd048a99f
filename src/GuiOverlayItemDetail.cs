/*
 * Shows one item full-screen: its icon, the text lines built by ItemSlotDetailInfo, an ability
 * button when the item has an ability, and a Back button. setItemInfo must be called before the
 * group is shown, since onShowGroup reads the stored item at once. Back hides this group and shows
 * the group id given to setItemInfo. The ability button hands this group's id to the ability
 * detail overlay so that it can return here.
 */
using UnityEngine;

// Shows detail on an item: what it costs, what it does, flavor text, etc.
public class GuiOverlayItemDetail : GuiHandler
{
    public static string GROUP_ID = "itemDetail";

    GuiMgr guiMgr;
    ActorPlayer player;
    GameDataLoader gameData;
    GuiOverlayGame guiGame;

    Item item;
    ItemInstance itemInstance;
    string modalAction;
    string returnGroupId;

    ItemSlotDetailInfo detailInfo;

    GuiElement2D elemIcon;
    GuiElement2D[] elemDetail;
    GuiElement2D elemAbilityInfo;
    GuiElement2D elemDone;

    public GuiOverlayItemDetail(GuiMgr guiMgr, GuiOverlayGame guiGame, StateMgr stateMgr, ActorPlayer player)
    {
        this.guiMgr = guiMgr;
        this.guiGame = guiGame;
        this.player = player;
        this.gameData = stateMgr.gameData;

        // The group covers a fixed 480x270 area, and the element positions below use that same
        // coordinate space.
        GuiElementGroup group = guiMgr.createGroup(GROUP_ID, 152, new RectLL(0f, 0f, 480f, 270f));
        group.handler = this;

        Sprite s = guiMgr.getDefaultSpriteManager().AddSpriteIcon(GuiMgr.ICON_EMPTY, new Vector2(2f, 214f));
        elemIcon = guiMgr.CreateSprite(GROUP_ID, s);

        detailInfo = new ItemSlotDetailInfo(gameData);

        elemDetail = new GuiElement2D[ItemSlotDetailInfo.NUM_LINES];
        elemDetail[0] = guiMgr.CreateLabel(GROUP_ID, string.Empty, new Vector2(54f, 224f));

        float yStart = 196f;
        float ySpacing = 24f;
        for (int i = 1; i < ItemSlotDetailInfo.NUM_LINES; i++) {
            elemDetail[i] = guiMgr.CreateLabel(GROUP_ID, string.Empty, new Vector2(4f, yStart - i * ySpacing));
        }

        elemAbilityInfo = guiMgr.CreateSpriteButton(GROUP_ID, GuiMgr.ICON_EMPTY, Vector2.zero);
		elemAbilityInfo.SetPosition2D(2f, 120f);
        elemAbilityInfo.handler = this;

        elemDone = guiMgr.CreateSpriteLabelButton(GROUP_ID, "Back", new Vector2(396f, 4f), TagInfo.LAYER_GUI_TEXT);
        elemDone.handler = this;
    }

    public void setItemInfo(string returnGroupId, Item item)
    {
        this.returnGroupId = returnGroupId;
        this.item = item;
        // A fresh instance wraps the item, because fillInfo works from an instance rather than a
        // bare item.
        this.itemInstance = new ItemInstance(item);
    }

    public override void onShowGroup(GuiElementGroup group)
    {
        refreshItemDetails();
    }

    void refreshItemDetails()
    {
        elemIcon.m_Sprite.SetToIcon(item.iconId);
        detailInfo.fillInfo(itemInstance, false);
        for (int i = 0; i < ItemSlotDetailInfo.NUM_LINES; i++) {
            elemDetail[i].SetText(detailInfo.info[i]);
        }
        // An empty abilityId hides the button so that it cannot be touched.
        if (item.abilityId != string.Empty) {
            elemAbilityInfo.Show();
            elemAbilityInfo.m_Sprite.SetToIcon(gameData.getAbility(item.abilityId).iconId);
            // The ability id is stored as the second data value, which onTouch reads back from
            // m_UserData2.
            elemAbilityInfo.SetData("Ability", item.abilityId, item.abilitySkill);
        }
        else {
            elemAbilityInfo.Hide();
        }
    }

    public override void onTouch(GuiElement2D elem) {
        if (elem == elemDone) {
            guiMgr.HideGroup(GROUP_ID);
            guiMgr.ShowGroup(returnGroupId);
        }
        else if (elem.m_UserData == "Ability") {
            string abilityId = elem.m_UserData2;
            guiMgr.HideGroup(GROUP_ID);
            // Passing GROUP_ID as the return target makes the ability view's own back action
            // reopen this item.
            guiGame.guiAbilityDetail.setAbilityInfo(GROUP_ID, null, gameData.getAbility(abilityId), item);
            guiMgr.ShowGroup(GuiOverlayAbilityDetail.GROUP_ID);
        }
    }
}
