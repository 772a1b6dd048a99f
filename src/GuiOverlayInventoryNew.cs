/*
 * Drives the inventory screen: equipment slots, a backpack grid for the current bag, bag and drop
 * buttons, a gold readout, and a stripped-down 3D copy of the player model lit on its own layer.
 * The constructor builds and places every element once, with one layout for large screens and
 * another for the universal rect. refreshItemIcons copies inventory state into the slot buttons
 * and stores each button's real inventory index in its data, which onTouch, the drag handlers and
 * onModalDialogClosed all read back through selectedSlot. Taps select a slot and open the item
 * popup, whose buttons come back to onTouch; actions needing confirmation set modalAction and open
 * a dialog that onModalDialogClosed resolves. Drags run from onTouchStarted through
 * onTouchContinued to onTouchFinished, with resetDrag clearing the state between them, while
 * onUpdate advances the model's idle animation and the red-to-white slot flashes.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// Acts as handler for its group and for the slot, bag and drop buttons it creates, so GuiMgr
/// routes show, hide, touch, update and modal-close events for all of them here.
/// </summary>
public class GuiOverlayInventoryNew : GuiHandler
{
    /// <summary>
    /// Every element is created under this group id, so it is shown and hidden along with the
    /// group.
    /// </summary>
    public static string GROUP_ID = "inventoryNew";

    /// <summary>
    /// Looked up by name with GameObject.Find; the camera is switched on in onShowGroup and off in
    /// onHideGroup.
    /// </summary>
    public static string INVENTORY_CAMERA_OBJECT = "GuiCameraInventory";

    public static string TUTORIAL_FLAG = "gf_tutorial_inventory";

    /// <summary>
    /// Static and reassigned by each constructor; onTouchFinished treats any drop inside it as a
    /// request to equip the dragged item.
    /// </summary>
    public static RectLL equipRect;

    private GuiMgr guiMgr;
    private ActorPlayer player;
    private GameDataLoader gameData;

    private GameObject objInventoryCamera;

    private GuiElementGroup group;
    /// <summary>
    /// One button per visible slot: indices below Item.EQUIP_SLOT_NONE are equipment slots at fixed
    /// spots, the rest form the backpack grid for the current bag.
    /// </summary>
    private GuiElement2D[] slotElem;
    /// <summary>
    /// Parallel to slotElem, holding each slot's stack-size label.
    /// </summary>
    private GuiElement2D[] slotQuantity;

    /// <summary>
    /// Last slot button tapped; its m_UserDataInt is the real inventory index, used by popup
    /// actions, dialog results and drags.
    /// </summary>
    private GuiElement2D selectedSlot;
    /// <summary>
    /// Icon that follows the pointer during a drag; hidden whenever a drag is reset.
    /// </summary>
    private GuiElement2D dragSlot;
    private Vector2 dragStartPos;
    private bool isDragging;

    private GuiElement2D elemGold;
    private GuiElement2D elemGoldValue;

    /// <summary>
    /// Restarted by resetDrag; a drag cannot begin until 0.1 seconds after that moment.
    /// </summary>
    private float touchStartTime;

    /// <summary>
    /// Elements whose tint is moved toward white on each onUpdate until they are white again.
    /// </summary>
    private ArrayList listFadeToWhite;
    /// <summary>
    /// Scratch list for finished fades, because an ArrayList cannot be changed while foreach walks
    /// it.
    /// </summary>
    private ArrayList listRemove;

    private ItemSlotDetailInfo detailInfo;
    /// <summary>
    /// Drop area for the backpack grid in onTouchFinished.
    /// </summary>
    private RectLL backpackRect;

    /// <summary>
    /// Names the action that opened the current modal dialog, so onModalDialogClosed knows how to
    /// read that dialog's result.
    /// </summary>
    private string modalAction;

    private GuiOverlayGame guiGame;

    /// <summary>
    /// Chooses the popup mode through determinePopupMode; when both flags are set, sell mode wins.
    /// </summary>
    private bool enableSell;
    private bool enablePut;

    private GameObject modelInventory;
    private GuiElement2D[] elemBags;
    /// <summary>
    /// Bag whose slots the backpack grid shows; starts at 0, so the first bag is shown and
    /// highlighted.
    /// </summary>
    private int currentBag;
    private GuiElement2D elemDrop;
    private Animation animModel;

    /// <summary>
    /// Depth in front of the inventory camera at which the model is placed, indexed by GUI mode;
    /// static and refilled by each constructor.
    /// </summary>
    private static float[] modelDistance = new float[20];

    /// <summary>
    /// Total slot buttons, equipment included; static, and the constructor raises it to 46 on large
    /// screens, which changes every later loop and array size.
    /// </summary>
    private static int SLOTS_VISIBLE = 22;

    /// <summary>
    /// Builds every element once. On large screens it also changes the statics SLOTS_VISIBLE,
    /// Inventory.NUM_BAGS and equipRect, so those values depend on this having run.
    /// </summary>
    public GuiOverlayInventoryNew(GuiMgr guiMgr, GuiOverlayGame guiGame, ActorPlayer player)
    {
        modelDistance[GuiMgr.GUI_MODE_800X480] = 3.0f;
        modelDistance[GuiMgr.GUI_MODE_854X480] = 3.0f;
        modelDistance[GuiMgr.GUI_MODE_960X540] = 3.5f;
        modelDistance[GuiMgr.GUI_MODE_1280X720] = 3.5f;
        modelDistance[GuiMgr.GUI_MODE_1024X600] = 5.5f;
        modelDistance[GuiMgr.GUI_MODE_1280X800] = 7.5f;
        // The unknown mode's distance depends on whether the large-screen layout is in use.
        if (GuiMgr.useLargeScreen())
        {
            modelDistance[GuiMgr.GUI_MODE_UNKNOWN] = 6.5f;
        }
        else
        {
            modelDistance[GuiMgr.GUI_MODE_UNKNOWN] = 3.5f;
        }

        this.guiMgr = guiMgr;
        this.guiGame = guiGame;
        this.player = player;
        gameData = GameDataMgr.instance.gameDataLoader;

        listFadeToWhite = new ArrayList();
        listRemove = new ArrayList();

        float x;
        float y;
        float w;
        float h;
        RectLL groupRect;

        // Screen height minus 192 scaled pixels; the large-screen panel hangs below this line.
        float topLeftY = GuiMgr.SCREEN_HEIGHT - GuiMgr.getPixelSpacing(192);

        w = GuiMgr.getPixelSpacing(480);
        h = GuiMgr.getPixelSpacing(264);
        // Large screen: the panel sits at the right edge with a 10 pixel margin, the equipment
        // area starts at its bottom, and the backpack area spans four icon rows below that bottom.
        if (GuiMgr.useLargeScreen())
        {
            SLOTS_VISIBLE = 46;

            // With zero bags, elemBags is created empty, every bag loop in this class is skipped,
            // and getSlotFromIndex always asks for the start of bag 0.
            Inventory.NUM_BAGS = 0;

            x = GuiMgr.SCREEN_WIDTH - w - 10;
            y = topLeftY - h;

            groupRect = new RectLL(x, y, w, h);

            equipRect = new RectLL(groupRect.left, groupRect.bottom, GuiMgr.getPixelSpacing(250), GuiMgr.getPixelSpacing(240));

            float backpackH = GuiMgr.getIconSize() * 4;
            backpackRect = new RectLL(groupRect.left,
                                        groupRect.bottom - backpackH,
                                        w,
                                        backpackH);
        }
        else
        {
            // Universal layout: the group fills the universal rect, equipment starts at its
            // lower-left corner and the backpack column starts 268 scaled pixels to the right.
            GuiMgr.getUniversalRect(out groupRect);
            Vector2 bottomLeft = groupRect.getLowerLeft();

            equipRect = new RectLL(bottomLeft.x, bottomLeft.y, GuiMgr.getPixelSpacing(250), GuiMgr.getPixelSpacing(240));

            backpackRect = new RectLL(bottomLeft.x + GuiMgr.getPixelSpacing(268),
                                        bottomLeft.y + GuiMgr.getPixelSpacing(0),
                                        GuiMgr.getPixelSpacing(150),
                                        GuiMgr.getPixelSpacing(264));
        }

        dragStartPos = Vector2.zero;
        isDragging = false;

        // GameObject.Find returns only active objects, so the camera must be active when this
        // runs; afterwards it is toggled through this stored reference.
        objInventoryCamera = GameObject.Find(INVENTORY_CAMERA_OBJECT);

        group = guiMgr.createGroup(GROUP_ID, 153);
        group.handler = this;
        group.m_Rect = groupRect;

        Sprite s = null;
        // bags
        float size = GuiMgr.getPixelSpacing(51);
        // The bag column sits at the group's right edge, starting 216 scaled pixels above its
        // bottom and stepping down one button per bag; with a scaled size of 51, bag 2 sits 102
        // pixels below bag 0.
        float bagX = group.m_Rect.getLowerRight().x - size - GuiMgr.getPixelSpacing(2);
        float bagY = group.m_Rect.getLowerLeft().y + GuiMgr.getPixelSpacing(216);
        elemBags = new GuiElement2D[Inventory.NUM_BAGS];
        for (int i = 0; i < Inventory.NUM_BAGS; ++i)
        {
            elemBags[i] = guiMgr.CreateSpriteButton(GROUP_ID, 141, new Vector2(bagX, bagY - i*size));
            elemBags[i].handler = this;
            // onTouch recognises bag buttons by the "BAG" tag and reads the bag number from
            // m_UserDataInt.
            elemBags[i].SetData("BAG", i);
            if (i == currentBag)
            {
                elemBags[i].SetHilighted(true);
            }
        }

        // Large screens get no drop button, so elemDrop stays null and every later use checks for
        // that.
        if (GuiMgr.useLargeScreen())
        {
            elemDrop = null;
        }
        else
        {
            // Placed one button below the last bag, in the same column.
            elemDrop = guiMgr.CreateSpriteButton(GROUP_ID, 190, new Vector2(bagX, bagY - Inventory.NUM_BAGS * size));
            elemDrop.m_UserData = "Drop";
            elemDrop.handler = this;
        }

        // equipment
        bagX = 0;
        // All slot buttons start at the origin; the equipment and grid code below gives them their
        // final positions.
        slotElem = new GuiElement2D[SLOTS_VISIBLE];
        for (int i = 0; i < SLOTS_VISIBLE; ++i)
        {
            slotElem[i] = guiMgr.CreateSpriteButton(GROUP_ID, GuiMgr.ICON_EMPTY_BUTTON, Vector2.zero);
            slotElem[i].handler = this;
            // Starts as the visible index; refreshItemIcons replaces it with the real inventory
            // index.
            slotElem[i].SetData("SLOT", i);
        }

        slotQuantity = new GuiElement2D[SLOTS_VISIBLE];
        for (int i = 0; i < SLOTS_VISIBLE; ++i)
        {
            slotQuantity[i] = guiMgr.CreateSpriteText(GROUP_ID, Vector2.zero, 2, GuiMgr.SPRITE_LAYER_DEFAULT);
            slotQuantity[i].forceClipToRect = true;
            slotQuantity[i].ClearSpriteText();
        }

        // Equipment slots sit at fixed offsets from the group's lower-left corner, in unscaled
        // pixels, forming two columns around the model: left at x 10 to 60, right at x 150 to 200.
        positionElementRelative(slotElem[Item.EQUIP_SLOT_HEAD],         new Vector2(60, 214));
        positionElementRelative(slotElem[Item.EQUIP_SLOT_CHEST],        new Vector2(30, 162));
        positionElementRelative(slotElem[Item.EQUIP_SLOT_PRIMARY],      new Vector2(10, 110));
        positionElementRelative(slotElem[Item.EQUIP_SLOT_GLOVES],       new Vector2(30, 61));
        positionElementRelative(slotElem[Item.EQUIP_SLOT_PANTS],        new Vector2(60, 10));
                                      
        positionElementRelative(slotElem[Item.EQUIP_SLOT_NECK],         new Vector2(150, 214));
        positionElementRelative(slotElem[Item.EQUIP_SLOT_SHOULDERS],    new Vector2(180, 164));
        positionElementRelative(slotElem[Item.EQUIP_SLOT_SECONDARY],    new Vector2(200, 113));
        positionElementRelative(slotElem[Item.EQUIP_SLOT_RING],         new Vector2(180, 62));
        positionElementRelative(slotElem[Item.EQUIP_SLOT_BOOTS],        new Vector2(150, 11));

        // The grid loop below only positions labels from EQUIP_SLOT_NONE upward, so among the
        // equipment slots only the secondary slot gets its quantity label placed, here.
        slotQuantity[Item.EQUIP_SLOT_SECONDARY].SetSpriteTextScreenPos(slotElem[Item.EQUIP_SLOT_SECONDARY].GetSpriteTextPosition());


        // main inventory
        int colCount = 3;
        // Grid shape: large screens under 768 pixels high use 12 columns of 40 unscaled pixels;
        // taller large screens use 9 columns; other screens use 3 columns aligned to the group's
        // right edge.
        if (GuiMgr.useLargeScreen())
        {
            if (GuiMgr.SCREEN_HEIGHT < 768)
            {
                colCount = 12;
                size = 40;
                x = group.m_Rect.getLowerLeft().x + GuiMgr.getPixelSpacing(2);
                // Here y is an absolute screen value (two 40 pixel rows plus 2 scaled pixels), not
                // an offset from the group.
                y = size * 2f + GuiMgr.getPixelSpacing(2);
            }
            else
            {
                colCount = 9;
                x = group.m_Rect.getLowerLeft().x + GuiMgr.getPixelSpacing(20);
                y = group.m_Rect.getLowerLeft().y - size;
            }
        }
        else
        {
            colCount = 3;
            // With 3 columns the grid starts four button widths plus 2 scaled pixels left of the
            // group's right edge.
            x = group.m_Rect.getUpperRight().x - (colCount+1) * size - GuiMgr.getPixelSpacing(2);
            y = group.m_Rect.getLowerLeft().y + GuiMgr.getPixelSpacing(216);
        }

        for (int i = Item.EQUIP_SLOT_NONE; i < SLOTS_VISIBLE; ++i)
        {
            // Grid position counts from the first backpack slot; with 3 columns, index
            // EQUIP_SLOT_NONE + 4 lands in column 1, row 1, that is one size right of x and one
            // size below y.
            int curCol = ((i-Item.EQUIP_SLOT_NONE) % colCount);
            int curRow = ((i-Item.EQUIP_SLOT_NONE) / colCount);
            slotElem[i].SetPosition2D(x + curCol * size, y - curRow * size);
            slotQuantity[i].SetSpriteTextScreenPos(slotElem[i].GetSpriteTextPosition());
        }


        // The drag icon lives on the top sprite layer so it draws above the slot buttons.
        s = guiMgr.getSpriteManager(GuiMgr.SPRITE_LAYER_TOP).AddSpriteIcon(GuiMgr.ICON_EMPTY_BUTTON, Vector2.zero);
        dragSlot = guiMgr.CreateSprite(GROUP_ID, s);
        dragSlot.Hide();

        s = guiMgr.getSpriteManager(GuiMgr.SPRITE_LAYER_TOP).AddSprite2D(Vector2.zero, GuiMgr.getPixelSpacing(new Vector2(64, 40)), new Vector2(639, 900), new Vector2(64, 40));
        elemGold = guiMgr.CreateSprite(GROUP_ID, s);
        if (GuiMgr.useLargeScreen())
        {
            elemGold.SetPosition2D(0, 0);
        }
        else
        {
            // Small screens place the gold icon once, relative to the group's lower-right corner;
            // large screens place it in refreshItemIcons.
            elemGold.SetPosition2D(group.m_Rect.getLowerRight() - GuiMgr.getPixelSpacing(new Vector2(200, -8)));
        }
        elemGoldValue = guiMgr.CreateSpriteText(GROUP_ID, Vector2.zero, 6, GuiMgr.SPRITE_LAYER_TOP);

        // One detail object, refilled for each tapped slot and handed to the item popup.
        detailInfo = new ItemSlotDetailInfo(gameData);
    }

    /// <summary>
    /// Offsets are unscaled pixels from the group's lower-left corner, so group.m_Rect must already
    /// be set when this is called.
    /// </summary>
    private void positionElementRelative(GuiElement2D elem, Vector2 posRelative)
    {
        elem.SetPosition2D(group.m_Rect.getLowerLeft() + GuiMgr.getPixelSpacing(posRelative));
    }

    /// <summary>
    /// Turns a visible slot index into an inventory index: equipment indices pass through, and
    /// backpack indices are shifted to the current bag's start, so with a bag starting at 30,
    /// visible index EQUIP_SLOT_NONE + 2 maps to 32.
    /// </summary>
    private int getSlotFromIndex(int i)
    {
        if (i < Item.EQUIP_SLOT_NONE)
        {
            return i;
        }
        return i - Item.EQUIP_SLOT_NONE + player.inventory.getBagStartIndex(currentBag);
    }

    /// <summary>
    /// Rereads the inventory into every visible element; it must run after any inventory change or
    /// bag switch, because the slot buttons store the inventory index that the touch and dialog
    /// code reads back.
    /// </summary>
    public void refreshItemIcons()
    {
        RectLL universalRect;
        GuiMgr.getUniversalRect(out universalRect);
        Inventory inv = player.inventory;

        for (int i = 0; i < SLOTS_VISIBLE; ++i)
        {
            int index = getSlotFromIndex(i);

            // Empty slots show the empty-button icon; filled ones show the item's own icon.
            if (inv.slot[index].isEmpty)
            {
                slotElem[i].m_Sprite.SetToIcon(GuiMgr.ICON_EMPTY_BUTTON);
            }
            else
            {
                slotElem[i].m_Sprite.SetToIcon(inv.slot[index].itemInstance.item.iconId);
            }
            // This stored index is what onTouch, the drag handlers and onModalDialogClosed use to
            // reach the inventory slot.
            slotElem[i].SetData("SLOT", index);
        }

        for (int i = 0; i < SLOTS_VISIBLE; ++i)
        {
            int index = getSlotFromIndex(i);
            // The count is only shown for stacks of two or more, so single items and empty slots
            // have a blank label.
            if (inv.slot[index].isEmpty || inv.slot[index].quantity < 2)
            {
                slotQuantity[i].ClearSpriteText();
            }
            else
            {
                slotQuantity[i].SetSpriteTextToNumber(inv.slot[index].quantity, Color.white);
            }
        }

        // Only the current bag stays highlighted, undoing any hover highlight left from a drag.
        for (int i = 0; i < Inventory.NUM_BAGS; ++i)
        {
            if(currentBag == i)
            {
                elemBags[i].SetHilighted(true);
            }
            else
            {
                elemBags[i].SetHilighted(false);
            }
        }

        if (elemDrop != null)
        {
            elemDrop.SetHilighted(false);
        }

        elemGoldValue.SetSpriteTextToNumber(player.inventory.gold, Color.yellow);
        // Large screens pin the gold display 150 and 48 scaled pixels in from the top-right corner
        // on every refresh, with the amount 60 by 10 pixels further along.
        if (GuiMgr.useLargeScreen())
        {
            elemGold.SetPosition2D(GuiMgr.SCREEN_WIDTH - GuiMgr.getPixelSpacing(150),
            GuiMgr.SCREEN_HEIGHT - GuiMgr.getPixelSpacing(48));
            elemGoldValue.SetSpriteTextScreenPos(elemGold.m_ScreenPos + GuiMgr.getPixelSpacing(new Vector2(60, 10)));
        }
        else
        {
            elemGoldValue.SetSpriteTextScreenPos(elemGold.m_ScreenPos + GuiMgr.getPixelSpacing(new Vector2(54, 12)));
        }
    }

    public void setEnableSell(bool b)
    {
        enableSell = b;
    }

    public void setEnablePut(bool b)
    {
        enablePut = b;
    }

    /// <summary>
    /// Switches the inventory camera on, hides any leftover drag icon and refreshes the icons, and
    /// the first time only, builds the model copy, which is then reused on every later show.
    /// </summary>
    public override void onShowGroup(GuiElementGroup group)
    {
        objInventoryCamera.SetActive(true);

        dragSlot.Hide();

        refreshItemIcons();

        if (modelInventory == null)
        {
            GameObject inventoryCamera = GameObject.Find("GuiCameraInventory");

            // Clones the player's current model when the screen is first shown; it is not rebuilt
            // on later shows.
            modelInventory = (GameObject)Object.Instantiate(player.modelMgr.getModel());

            Vector2 slotPos;
            Vector3 pos;


            if (GuiMgr.useLargeScreen())
            {
                // Large screens anchor the model at the pants slot plus a scaled offset of (64,
                // 50), turned into a world point at the current mode's distance.
                slotPos = slotElem[Item.EQUIP_SLOT_PANTS].m_ScreenPos + GuiMgr.getPixelSpacing(new Vector2(64, 50));  // move model down
                // ScreenToWorldPoint reads the z value as the distance in front of the camera.
                pos = objInventoryCamera.camera.ScreenToWorldPoint(new Vector3(slotPos.x, slotPos.y, modelDistance[GuiMgr.guiMode]));

                modelInventory.transform.parent = inventoryCamera.transform;
                modelInventory.transform.position = pos;
                modelInventory.transform.localRotation = Quaternion.Euler(23.81f, 177.52f, 352.19f);
            }
            else
            {
                // Other screens use a fixed scaled screen point of (130, 50) instead of a slot
                // position.
                pos = objInventoryCamera.camera.ScreenToWorldPoint(new Vector3(GuiMgr.getPixelSpacing(130), GuiMgr.getPixelSpacing(50), modelDistance[GuiMgr.guiMode]));

                modelInventory.transform.parent = inventoryCamera.transform;
                modelInventory.transform.position = pos;
                modelInventory.transform.localRotation = Quaternion.AngleAxis(150.0f, Vector3.up);
            }

            // Moves the whole copy to the overlay layer; the two lights made below use that same
            // layer as their culling mask.
            GameUtil.setLayerRecursively(modelInventory, TagInfo.LAYER_GUI_OVERLAY3);

            Component[] renderList;
            // Of the plain mesh renderers, only the head and hair are kept and forced visible;
            // every other one is destroyed together with its game object.
            renderList = modelInventory.GetComponentsInChildren(typeof(MeshRenderer), true);
            for (int i = 0; i < renderList.Length; ++i)
            {
                MeshRenderer skinRender = (MeshRenderer)renderList[i];
                if (skinRender.gameObject.transform.name == ModelMgr.OBJECT_NAME_HEAD
                || skinRender.gameObject.transform.name == ModelMgr.OBJECT_NAME_HAIR)
                {
                    skinRender.enabled = true;
                }
                else
                {
                    Object.Destroy(skinRender.gameObject);
                }
            }

            // Skinned meshes survive only when their parent's name contains "player"; the rest are
            // destroyed.
            renderList = modelInventory.GetComponentsInChildren(typeof(SkinnedMeshRenderer), true);
            for (int i = 0; i < renderList.Length; ++i)
            {
                SkinnedMeshRenderer skinRender = (SkinnedMeshRenderer)renderList[i];
                if (skinRender.gameObject.transform.parent.name.Contains("player"))
                {
                    continue;
                }
                Object.Destroy(skinRender.gameObject);
            }

            // Particle emitters and audio sources are removed, so the copy neither emits effects
            // nor plays sounds.
            renderList = modelInventory.GetComponentsInChildren(typeof(ParticleEmitter));
            for (int i = 0; i < renderList.Length; ++i)
            {
                ParticleEmitter emitter = (ParticleEmitter)renderList[i];
                Object.Destroy(emitter);
            }

            renderList = modelInventory.GetComponentsInChildren(typeof(AudioSource));
            for (int i = 0; i < renderList.Length; ++i)
            {
                AudioSource audioSrc = (AudioSource)renderList[i];
                Object.Destroy(audioSrc);
            }
            // Only the first Animation component found is kept; onShowGroup and onUpdate drive its
            // idle clip.
            animModel = (Animation)modelInventory.GetComponentInChildren(typeof(Animation));

            createLightForInventoryModel(modelInventory);
        }

        // Idle is looped at full weight on every show; onUpdate then sets its time by hand.
        animModel[ModelMgr.ANIM_IDLE].enabled = true;
        animModel[ModelMgr.ANIM_IDLE].weight = 1;
        animModel[ModelMgr.ANIM_IDLE].wrapMode = WrapMode.Loop;

        // Registers this handler so onUpdate runs while the screen is open.
        guiMgr.addToUpdateList(this);

        if (!player.achievementMgr.hasAchievement(TUTORIAL_FLAG))
        {
        }
    }

    /// <summary>
    /// Switches the model camera off and closes the item popup; the model copy is kept for the next
    /// show.
    /// </summary>
    public override void onHideGroup(GuiElementGroup group)
    {
        objInventoryCamera.SetActive(false);
        guiMgr.HideGroup(GuiOverlayItemDetailPopup.GROUP1_ID);
    }

    private int determinePopupMode()
    {
        if (enableSell)
        {
            return GuiOverlayItemDetailPopup.MODE_INVENTORY_SELL;
        }
        else if (enablePut)
        {
            return GuiOverlayItemDetailPopup.MODE_INVENTORY_PUT;
        }
        else
        {
            return GuiOverlayItemDetailPopup.MODE_INVENTORY;
        }
    }

    /// <summary>
    /// Handles both slot taps and the buttons of the item popup, which receives this handler in
    /// setInfo; elements are told apart by their m_UserData tag.
    /// </summary>
    public override void onTouch(GuiElement2D elem)
    {
        // Restarts the drag timer, so the 0.1 second delay in onTouchContinued counts from this
        // touch.
        resetDrag();

        Inventory inv = player.inventory;

        if (elem.m_UserData == "SLOT")
        {
            // The real inventory index stored by refreshItemIcons, not the button's visible
            // position.
            int slot = elem.m_UserDataInt;
            for (int i = 0; i < SLOTS_VISIBLE; ++i)
            {
                // The touched button is highlighted and selected; every other slot button loses
                // its highlight.
                if (slotElem[i] == elem)
                {
                    elem.SetHilighted(true);
                    selectedSlot = elem;
                    // Remembers where the touch began so onTouchContinued can measure how far the
                    // pointer has moved.
                    dragStartPos = guiMgr.lastTouchStartPos;

                    // Filled even for an empty slot, before the empty check below.
                    detailInfo.fillInfo(inv.slot[slot], slot);

                    if (!inv.slot[slot].isEmpty)
                    {
                        Item item = inv.slot[slot].itemInstance.item;
                        guiGame.guiItemDetailPopup.setInfo(determinePopupMode(), guiMgr.getGroup(GROUP_ID), (GuiHandler)this, elem.m_ScreenPos, inv.slot[slot].itemInstance, inv.isEquipSlot(slot), detailInfo);
                        guiGame.guiItemDetailPopup.group.Show();
                        // For an equippable item, its equipment slot flashes red and fades back to
                        // white, showing where the item would go.
                        if (item.slot < Item.EQUIP_SLOT_NONE)
                        {
                            slotElem[item.slot].m_Sprite.SetColor(Color.red);
                            fadeToWhite(slotElem[item.slot]);
                        }
                    }
                    else
                    {
                        guiGame.guiItemDetailPopup.group.Hide();
                        // Tapping an empty equipment slot shows that slot's description instead of
                        // a popup.
                        if (slot < Item.EQUIP_SLOT_NONE)
                        {
                            guiGame.guiMessageTabView.ShowMessage(Item.SLOT_DESC[slot]);
                        }
                    }
                }
                else
                {
                    slotElem[i].SetHilighted(false);
                }
            }
        }
        else
        {
            resetDrag();

            // Switching bags changes the visible-to-inventory mapping, so the icons are refreshed
            // and the popup is hidden.
            if (elem.m_UserData == "BAG")
            {
                currentBag = elem.m_UserDataInt;
                refreshItemIcons();
                guiGame.guiItemDetailPopup.group.Hide();
                return;
            }

            // Every action below works on the selected slot, so without one the touch is ignored.
            if (selectedSlot == null)
            {
                return;
            }

            int slot = selectedSlot.m_UserDataInt;
            if (elem.m_UserData == "Equip")
            {
                Item item = inv.slot[slot].itemInstance.item;
                if (!player.canUseItem(item))
                {
                    guiGame.guiMessageTabView.ShowMessage("You can't use that");
                    return;
                }
                playSoundBag();
                // Swaps with the item's own equipment slot, so whatever was equipped there moves
                // into the selected slot.
                inv.swapItemSlots(item.slot, slot);
                refreshItemIcons();
            }
            else if (elem.m_UserData == "Unequip")
            {
                Item item = inv.slot[slot].itemInstance.item;
                // Moves the item to the first empty slot of the current bag; -1 means none is free
                // and nothing happens.
                int emptyIndex = inv.findFirstEmptyBackpackSlot(currentBag);
                if (emptyIndex > -1)
                {
                    playSoundBag();
                    inv.swapItemSlots(emptyIndex, slot);
                    refreshItemIcons();
                }
            }
            else if (elem.m_UserData == "Drop")
            {
                // Large screens confirm the drop in a dialog; elsewhere the user is told to drag
                // the item onto the drop button instead.
                if (GuiMgr.useLargeScreen())
                {
                    modalAction = "Drop";
                    guiGame.guiMessageTabView.Hide();
                    guiMgr.guiConfirm.setDialogInfo("Are you sure you want to drop this item?", GuiDialogConfirm.MODE_OK_CANCEL);
                    guiMgr.showModalDialog(guiMgr.getGroup(GuiDialogConfirm.GROUP_ID), this);
                }
                else
                {
                    guiGame.guiMessageTabView.ShowMessage("Drag an item here to destroy it.");
                }
            }
            else if (elem.m_UserData == "Link")
            {
                // The chosen link is read from the link dialog's result in onModalDialogClosed.
                modalAction = "Link";
                guiGame.guiMessageTabView.Hide();
                guiMgr.showModalDialog(guiMgr.getGroup(GuiDialogActionLink.GROUP_ID), this);
            }
            else if (elem.m_UserData == "Read")
            {
                Item item = inv.slot[slot].itemInstance.item;
                guiGame.guiTopicsNew.fillItemTopics(item);
                // On smaller screens the inventory is hidden before the topics view opens.
                if (!GuiMgr.useLargeScreen())
                {
                    guiMgr.HideGroup(GROUP_ID);
                }
                guiMgr.ShowGroup(GuiOverlayTopicsNew.GROUP_ID);
            }
            else if (elem.m_UserData == "Sell")
            {
                modalAction = "Sell";
                Item item = inv.slot[slot].itemInstance.item;
                guiGame.guiMessageTabView.Hide();
                // The confirm text quotes the value of one unit; the "Sell" branch of
                // onModalDialogClosed sells exactly one.
                guiMgr.guiConfirm.setDialogInfo("Are you sure you want to sell this item?\nSell Value: " + item.getSellValue(1) + " gold", GuiDialogConfirm.MODE_OK_CANCEL);
                guiMgr.showModalDialog(guiMgr.getGroup(GuiDialogConfirm.GROUP_ID), this);
            }
            else if (elem.m_UserData == "SellAll")
            {
                modalAction = "SellAll";
                Item item = inv.slot[slot].itemInstance.item;
                int quantity = inv.slot[slot].quantity;
                guiGame.guiMessageTabView.Hide();
                // The confirm text quotes the value of the whole stack at its current quantity.
                guiMgr.guiConfirm.setDialogInfo("Are you sure you want to sell this stack of items?\nSell Value: " + item.getSellValue(quantity) + " gold", GuiDialogConfirm.MODE_OK_CANCEL);
                guiMgr.showModalDialog(guiMgr.getGroup(GuiDialogConfirm.GROUP_ID), this);
            }
            else if (elem.m_UserData == "Put")
            {
                modalAction = "Put";
                Item item = inv.slot[slot].itemInstance.item;
                guiGame.guiMessageTabView.Hide();
                guiMgr.guiConfirm.setDialogInfo("Put this item into container?\n", GuiDialogConfirm.MODE_OK_CANCEL);
                guiMgr.showModalDialog(guiMgr.getGroup(GuiDialogConfirm.GROUP_ID), this);
            }
            else if (elem.m_UserData == "Apply")
            {
                // Enchanting takes two dialogs: this one picks an equipped target, and
                // onModalDialogClosed then asks for confirmation. All groups are hidden first, and
                // the tab view is shown again when the dialogs end.
                modalAction = "Apply";
                guiGame.guiMessageTabView.Hide();
                guiMgr.HideAllGroups();
                guiGame.guiChooseReward.configEquipped();
                guiMgr.showModalDialog(guiMgr.getGroup(GuiDialogChooseReward.GROUP_ID), this);
            }
        }
    }

    /// <summary>
    /// Adding an element already fading does not duplicate it, and each call re-registers this
    /// handler for updates.
    /// </summary>
    private void fadeToWhite(GuiElement2D elem)
    {
        if (!listFadeToWhite.Contains(elem))
        {
            listFadeToWhite.Add(elem);
        }
        guiMgr.addToUpdateList(this);
    }

    /// <summary>
    /// Returns false once the group is hidden; otherwise it drives the idle clip and the colour
    /// fades and returns true.
    /// </summary>
    public override bool onUpdate()
    {
        if (group.isHidden)
        {
            return false;
        }

        // The idle clip's time follows real time since startup, so it does not depend on
        // Time.timeScale.
        animModel[ModelMgr.ANIM_IDLE].time = Time.realtimeSinceStartup;

        if (listFadeToWhite.Count < 1)
        {
            return true;
        }

        listRemove.Clear();
        foreach (GuiElement2D elem in listFadeToWhite)
        {
            Color c = elem.m_Sprite.color;
            // A fade ends when blue exceeds 0.99; going from red with 5% steps, blue after n
            // frames is 1 - 0.95^n, which passes 0.99 after about 90 frames.
            if (c.b > 0.99f)
            {
                listRemove.Add(elem);
                continue;
            }
            c = Color.Lerp(c, Color.white, 0.05f);
            elem.m_Sprite.SetColor(c);
        }
        // Finished elements are removed only after the loop, since the list cannot change while it
        // is being walked.
        foreach (GuiElement2D elem in listRemove)
        {
            listFadeToWhite.Remove(elem);
        }
        return true;
    }

    /// <summary>
    /// Dispatches on modalAction; confirm-based actions only change the inventory when the confirm
    /// result is OK. The slot always comes from selectedSlot as it was when the action was chosen.
    /// </summary>
    public override void onModalDialogClosed(GuiElementGroup group)
    {
        Inventory inv = player.inventory;

        if (modalAction == "Drop")
        {
            if (guiMgr.guiConfirm.result == GuiDialogConfirm.RESULT_OK)
            {
                int slot = selectedSlot.m_UserDataInt;
                inv.removeItemAtSlot(slot);
                playSoundBag();
                refreshItemIcons();
            }
        }
        else if (modalAction == "Link")
        {
            // The result indexes player.actionLinks; -1 means no link was chosen.
            int result = guiGame.guiActionLink.result;
            if (result > -1)
            {
                int slot = selectedSlot.m_UserDataInt;
                Item item = inv.slot[slot].itemInstance.item;

                // Weapons, shields and arrows are linked as an equip action; every other item is
                // linked as a use action.
                if (item.isWeaponAny() || item.isShield() || item.isArrows())
                {
                    player.actionLinks[result].SetData(PlayerAction.PLAYER_ACTION_ITEM_EQUIP, item.id);
                }
                else
                {
                    player.actionLinks[result].SetData(PlayerAction.PLAYER_ACTION_ITEM_USE, item.id);
                }
            }
        }
        else if (modalAction == "Sell")
        {
            if (guiMgr.guiConfirm.result == GuiDialogConfirm.RESULT_OK)
            {
                int slot = selectedSlot.m_UserDataInt;
                Item item = inv.slot[slot].itemInstance.item;
                // Removes one instance from the stack and pays the sell value of one unit.
                inv.slot[slot].popItemInstanceInternal();
                inv.addGold(item.getSellValue(1));
                playSoundCoins();
                refreshItemIcons();
                guiGame.guiMessageTabView.ShowMessage("You sold a " + item.name);
            }
        }
        else if (modalAction == "SellAll")
        {
            if (guiMgr.guiConfirm.result == GuiDialogConfirm.RESULT_OK)
            {
                int slot = selectedSlot.m_UserDataInt;
                Item item = inv.slot[slot].itemInstance.item;
                // The quantity is read before popping because each pop makes the stack smaller; a
                // stack of 5 is popped 5 times and paid getSellValue(5).
                int quantity = inv.slot[slot].quantity;
                for (int i = 0; i < quantity; ++i)
                {
                    inv.slot[slot].popItemInstanceInternal();
                }
                inv.addGold(item.getSellValue(quantity));
                playSoundCoins();
                refreshItemIcons();
                guiGame.guiMessageTabView.ShowMessage("You sold " + item.name);
            }
        }
        else if (modalAction == "Put" && guiMgr.guiConfirm.result == GuiDialogConfirm.RESULT_OK)
        {
            int slot = selectedSlot.m_UserDataInt;
            ItemInstance item = inv.slot[slot].itemInstance;
            // The item leaves the player's slot only when this add returns an index above -1;
            // otherwise the container is reported full.
            if (guiGame.guiLoot.inventory.addItemInstance(item, false) > -1)
            {
                inv.slot[slot].popItemInstanceInternal();
                guiGame.guiLoot.inventory.addItemInstance(item);
                guiGame.guiMessageTabView.ShowMessage("You put an item in this container.");
                playSoundBag();
            }
            else
            {
                guiGame.guiMessageTabView.ShowMessage("This container is full.");
            }
            // Icons are refreshed whether or not the put succeeded.
            refreshItemIcons();
        }
        else if (modalAction == "Apply")
        {
            // The choose-reward result is the inventory index of the target; a filled target leads
            // to a confirm dialog, and modalAction becomes "ApplyConfirm" so that dialog's close
            // lands in the next branch.
            int results = guiGame.guiChooseReward.result;
            if (results > -1)
            {
                if (!inv.slot[results].isEmpty)
                {
                    modalAction = "ApplyConfirm";
                    guiGame.guiMessageTabView.Hide();
                    guiMgr.guiConfirm.setDialogInfo("Are you sure you want to enchant this item?\n\nEnchant: " + inv.slot[results].itemInstance.item.name, GuiDialogConfirm.MODE_OK_CANCEL);
                    // The tab view is shown again because the Apply step hid all groups before
                    // opening the chooser.
                    guiMgr.ShowGroup(GuiOverlayTabView.GROUP_ID);
                    guiMgr.showModalDialog(guiMgr.getGroup(GuiDialogConfirm.GROUP_ID), this);
                }
                else
                {
                    guiMgr.ShowGroup(GuiOverlayTabView.GROUP_ID);
                    refreshItemIcons();
                }
            }
            else
            {
                guiMgr.ShowGroup(GuiOverlayTabView.GROUP_ID);
                refreshItemIcons();
            }
        }
        else if (modalAction == "ApplyConfirm")
        {
            if (guiMgr.guiConfirm.result == GuiDialogConfirm.RESULT_OK)
            {
                // The chooser's result is read again here; it still holds the target picked in the
                // previous step.
                int results = guiGame.guiChooseReward.result;
                if (results > -1)
                {
                    if (!inv.slot[results].isEmpty)
                    {
                        int slot = selectedSlot.m_UserDataInt;
                        ItemInstance item = inv.slot[slot].itemInstance;
                        // The selected item is consumed, its item id is stored as the target's
                        // runeItemId, and the target is then unequipped and equipped again through
                        // the player.
                        inv.slot[slot].popItemInstanceInternal();
                        inv.slot[results].itemInstance.runeItemId = item.item.id;
                        StateMgr.instance.player.onUnequipItemInstance(inv.slot[results].itemInstance);
                        StateMgr.instance.player.onEquipItemInstance(inv.slot[results].itemInstance, true);
                    }

                }
            }
            // The tab view comes back and the icons are refreshed whether or not the enchant was
            // confirmed.
            guiMgr.ShowGroup(GuiOverlayTabView.GROUP_ID);
            refreshItemIcons();
        }
    }

    public void playSoundCoins()
    {
        player.audioSrc.PlayOneShot(StateMgr.instance.soundCoins);
    }

    public void playSoundBag()
    {
        player.audioSrc.PlayOneShot(StateMgr.instance.soundBagRustle);
    }

    /// <summary>
    /// Every new touch clears any drag state and restarts the drag timer.
    /// </summary>
    public override void onTouchStarted(Vector2 pos)
    {
        resetDrag();
    }

    /// <summary>
    /// A drag starts only when a filled slot is selected, the pointer is still inside that slot, it
    /// has moved at least a quarter icon from the start point, and 0.1 seconds have passed since
    /// the last reset; with 64 pixel icons the move must be 16 pixels.
    /// </summary>
    public override void onTouchContinued(Vector2 pos, Vector2 posDelta)
    {
        if (selectedSlot == null)
        {
            return;
        }

        Inventory inv = player.inventory;

        int slot = selectedSlot.m_UserDataInt;
        if (inv.slot[slot].isEmpty)
        {
            return;
        }

        if (!isDragging)
        {
            if (!selectedSlot.m_Rect.Contains(pos))
            {
                return;
            }

            float dist = Vector2.Distance(pos, dragStartPos);
            if (dist < GuiMgr.getIconSize() * 0.25f)
            {
                return;
            }
            if (Time.realtimeSinceStartup - touchStartTime < 0.1f)
            {
                return;
            }
            if (dist < 1f)
            {
                return;
            }
        }

        // drag started
        if (!isDragging)
        {
            // The drag icon is centred on the pointer by subtracting half an icon size, and the
            // item popup is hidden.
            isDragging = true;
            dragSlot.m_Sprite.SetToIcon(inv.slot[slot].itemInstance.item.iconId);
            dragSlot.SetPosition2D(pos.x - GuiMgr.getIconHalfSize(), pos.y - GuiMgr.getIconHalfSize());
            guiGame.guiItemDetailPopup.group.Hide();
        }
        else // drag continued
        {
            dragSlot.SetPosition2D(pos.x - GuiMgr.getIconHalfSize(), pos.y - GuiMgr.getIconHalfSize());
            // Hover feedback: a bag under the pointer lights up and shows a hint, while the
            // current bag keeps its highlight.
            for (int i = 0; i < Inventory.NUM_BAGS; ++i)
            {
                if (elemBags[i].m_Rect.Contains(pos))
                {
                    guiGame.guiMessageTabView.ShowMessage("Place in bag " + (i+1), 1f);
                    elemBags[i].SetHilighted(true);
                }
                else if(i != currentBag)
                {
                    elemBags[i].SetHilighted(false);
                }
            }
            // The backpack slot under the pointer lights up; the selected slot keeps its
            // highlight.
            for (int i = Item.EQUIP_SLOT_NONE; i < SLOTS_VISIBLE; ++i)
            {
                if (slotElem[i].m_Rect.Contains(pos))
                {
                    slotElem[i].SetHilighted(true);
                }
                else if (slotElem[i] != selectedSlot)
                {
                    slotElem[i].SetHilighted(false);
                }
            }
            if (elemDrop != null)
            {
                if (elemDrop.m_Rect.Contains(pos))
                {
                    guiGame.guiMessageTabView.ShowMessage("Destroy Item", 1f);
                    elemDrop.SetHilighted(true);
                }
                else
                {
                    elemDrop.SetHilighted(false);
                }
            }
        }
    }

    /// <summary>
    /// Resolves the drop by area, in order: equipment area, backpack area, then bag buttons and the
    /// drop button. The drag is always reset at the end.
    /// </summary>
    public override void onTouchFinished(Vector2 pos)
    {
        if (isDragging)
        {
            Inventory inv = player.inventory;
            int slot = selectedSlot.m_UserDataInt;
            Item item = inv.slot[slot].itemInstance.item;

            // A drop anywhere in the equipment area equips into the item's own slot, not the slot
            // under the pointer.
            if (equipRect.Contains(pos))
            {
                if (inv.isEquipSlot(item.slot))
                {
                    if (!player.canUseItem(item))
                    {
                        guiGame.guiMessageTabView.ShowMessage("You cannot use this item.");
                        resetDrag();
                        return;
                    }
                    inv.swapItemSlots(item.slot, slot);
                }
                else
                {
                    guiGame.guiMessageTabView.ShowMessage("This item cannot be equipped.");
                }
                refreshItemIcons();
            }
            else if (backpackRect.Contains(pos))
            {
                // Finds the grid slot under the pointer and swaps with it, after checking the move
                // is valid.
                for (int i = Item.EQUIP_SLOT_NONE; i < SLOTS_VISIBLE; ++i)
                {
                    if (slotElem[i].m_Rect.Contains(pos))
                    {
                        // The target slot's inventory index, as mapped through the current bag.
                        int action = getSlotFromIndex(i);
                        // Dropping a slot onto itself is skipped.
                        if (action == slot)
                        {
                            continue;
                        }
                        // An equipment target must be the item's own equipment slot; any other
                        // gives up the drop without a message.
                        if (inv.isEquipSlot(action))
                        {
                            if (action != item.slot)
                            {
                                resetDrag();
                                return; // invalid equip slot
                            }
                        }
                        else
                        {
                            // When the item comes from an equipment slot, a filled target's item
                            // will move into that slot, so it must belong to the same equipment
                            // slot and be usable by the player.
                            if (inv.isEquipSlot(slot))
                            {
                                // validate swap will be valid for both
                                if (!inv.slot[action].isEmpty)
                                {
                                    if (inv.slot[action].itemInstance.item.slot != item.slot)
                                    {
                                        guiGame.guiMessageTabView.ShowMessage("Invalid slot");
                                        resetDrag();
                                        return; // invalid equip slot
                                    }
                                    if (!player.canUseItem(inv.slot[action].itemInstance.item))
                                    {
                                        guiGame.guiMessageTabView.ShowMessage("You cannot use this item.");
                                        resetDrag();
                                        return;
                                    }
                                }
                            }
                        }
                        playSoundBag();
                        inv.swapItemSlots(action, slot);
                        refreshItemIcons();
                    }
                }
            }
            else
            {
                // Dropping on a bag moves the item into that bag; a false result means the bag is
                // full. Only the first bag hit is used.
                for (int i = 0; i < Inventory.NUM_BAGS; ++i)
                {
                    if (elemBags[i].m_Rect.Contains(pos))
                    {
                        if(!inv.moveSlotToBag(i, slot))
                        {
                            guiGame.guiMessageTabView.ShowMessage("That bag is full.");
                        }
                        else
                        {
                            playSoundBag();
                            refreshItemIcons();
                        }
                        break;
                    }
                }
                // Dropping on the drop button opens the same confirm dialog as the large-screen
                // Drop button, resolved by the "Drop" branch.
                if (elemDrop != null && elemDrop.m_Rect.Contains(pos))
                {
                    modalAction = "Drop";
                    guiGame.guiMessageTabView.Hide();
                    guiMgr.guiConfirm.setDialogInfo("Are you sure you want to drop this item?", GuiDialogConfirm.MODE_OK_CANCEL);
                    guiMgr.showModalDialog(guiMgr.getGroup(GuiDialogConfirm.GROUP_ID), this);
                }
            }
        }
        // Runs after every release, dragging or not; the early returns above reset the drag
        // themselves.
        resetDrag();
    }

    /// <summary>
    /// Clears the drag flag and start point, hides the drag icon and restarts the timer used for
    /// the 0.1 second start delay.
    /// </summary>
    private void resetDrag()
    {
        isDragging = false;
        dragSlot.Hide();
        dragStartPos = Vector2.zero;
        touchStartTime = Time.realtimeSinceStartup;
    }

    /// <summary>
    /// Adds two point lights as children of the model, a blue one at local (1, 2, 1) and an orange
    /// one at (-1, 2, 1), and returns the second; the first is reached through the model's
    /// children.
    /// </summary>
    private GameObject createLightForInventoryModel(GameObject parentObj)
    {
        GameObject lightObj = new GameObject("InventoryLight");
        Light lightComp = (Light)lightObj.AddComponent(typeof(Light));
        lightComp.type = LightType.Point;
        lightComp.range = 30;
        lightComp.color = Color.blue;
        lightComp.intensity = 0.4f;
        // A mask with only the overlay layer's bit set, so the light affects only objects on that
        // layer; layer 10, for example, would give 1024.
        lightComp.cullingMask = 1 << TagInfo.LAYER_GUI_OVERLAY3;
        lightObj.transform.parent = parentObj.transform;
        lightObj.transform.localPosition = new Vector3(1,2,1);
        lightObj.transform.localRotation = Quaternion.identity;

        lightObj = new GameObject("InventoryLight2");
        lightComp = (Light)lightObj.AddComponent(typeof(Light));
        lightComp.type = LightType.Point;
        lightComp.range = 30;
        lightComp.color = new Color(1, 0.5f, 0);
        lightComp.intensity = 0.4f;
        lightComp.cullingMask = 1 << TagInfo.LAYER_GUI_OVERLAY3;
        lightObj.transform.parent = parentObj.transform;
        lightObj.transform.localPosition = new Vector3(-1,2,1);
        lightObj.transform.localRotation = Quaternion.identity;

        return lightObj;
    }
}
