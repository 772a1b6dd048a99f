/*
 * A chest that may be locked by level or by key and trapped by an ability, and that fills an
 * inventory from a loot table. PreLoadGame caches singletons and defaults. PostLoadGameLate then
 * resolves ids, restores saved lock, trap and spawn state from the Persister, and finds or creates
 * the inventory. PreSaveGame writes that state back into the Persister's integer slots. Activation
 * checks the lock and starts a one-second timed open, after which onLootChest fires any trap or
 * shows the loot.
 */
using System.Collections;
using UnityEngine;

public class LootableChest : Activatable {

    public static int ICON_CHEST_UNLOCKED = 366;
    public static int ICON_CHEST_LOCKED = 386;
    public static int ICON_CHEST_TRAPPED = 387;

    public static string LOOT_ID_EMPTY = "L8_empty";

    public enum TEMPLATE_CHEST_TAG { CHEST1 = 1, CHEST2, CHEST3, CHEST4 };
    
    public string lootId;
    
    public TEMPLATE_CHEST_TAG chestTemplateTag = TEMPLATE_CHEST_TAG.CHEST1;
    
    /// <summary>
    /// When set, contents are generated on first loot rather than when the inventory is created,
    /// put is disabled, and the saved state is not marked persist-always.
    /// </summary>
    public bool onZoneResetContents;

    public GameObject objAnimate;

    public string inventoryId;
    public Inventory inventory;

    public int defaultLockLevel;
    public string itemIdKey;

    public int defaultDisarmLevel;
    public string trapAbilityId;

    public int currentLockLevel = 0;
    public int currentDisarmLevel = 0;

    public int factionChangeValue;
    public string factionChangeId;

    GameDataLoader gameData;
    GuiOverlayGame guiGame;

    /// <summary>
    /// Records that a reset-contents chest has already generated its loot; saved as userDataInt3, 1
    /// or 0.
    /// </summary>
    bool tempChestHasSpawned = false;

    private void Awake()
    {
        SphereCollider sc = (SphereCollider)this.GetComponent(typeof(SphereCollider));
        if (sc != null)
        {
            sc.radius = 1f;
        }
    }

    public void PreLoadGame() {
        guiGame = GuiOverlayGame.instance;
        gameData = GameDataMgr.instance.gameDataLoader;

        // Defaults apply first; PostLoadGameLate may override them from template data or saved
        // state.
        currentLockLevel = defaultLockLevel;
        currentDisarmLevel = defaultDisarmLevel;
    }

    public void PostLoadGame() {
    }

    public void PostLoadGameLate() {
        Persister p = getPersister();
        if(p == null) {
            print("LootableChest: " + gameObject.name + " has no persister!");
        }

        if(StateMgr.instance.getZoneInfo().isTemplateZone) {
            // dev mode
            if (StateMgr.instance.getZoneInfo().debugMode) {
                inventoryId = "templateInventoryId";
                p.persistId = "templatePersister";
            }
            // play from eddy
            else {
                string eddyTableId = ZoneEntrance.getDataTableId(StateMgr.instance.getZoneInfo().getZoneId());

                print("TableId: " + eddyTableId);

                Hashtable h = StateMgr.instance.dataMgr.getDataTable(eddyTableId).htData;

                if(h == null) {
                    print("Tempate data is null\n");
                }

                // In a template zone entered through an entrance, the entrance id is prefixed to
                // the persist id, e.g. entrance e1 and persist id chestA give e1_chestA, so each
                // entrance keeps its own chest state.
                string entranceId = (string)h[ZoneEntrance.TEMPLATE_ENTRANCE_ID];
                                
                p.persistId = entranceId + "_" + p.persistId;
                                
                // Loot, lock, key, trap level and trap ability come from the template table, with
                // the loot chosen by this chest's template tag.
                lootId = StateMgr.instance.getZoneInfo().getTemplateChestId(chestTemplateTag);
                currentLockLevel = (int)h[ZoneEntrance.TEMPLATE_LOCK_LEVEL];
                itemIdKey = (string)h[ZoneEntrance.TEMPLATE_ITEM_ID_KEY];
                currentDisarmLevel = (int)h[ZoneEntrance.TEMPLATE_DISARM_LEVEL];
                trapAbilityId = (string)h[ZoneEntrance.TEMPLATE_CHEST_TRAP];
            }
        }

        // The inventory is keyed by the persister id, including any entrance prefix added above,
        // and this replaces the inventoryId set earlier.
        inventoryId = getPersister().persistId;

        // Saved values win over defaults and template data; a saved userDataInt3 above 0 means
        // contents were already spawned.
        if(p.dataRestored) {
            currentLockLevel = p.userDataInt1;
            currentDisarmLevel = p.userDataInt2;

            if(p.userDataInt3 > 0) {
                tempChestHasSpawned = true;
            }
            else {
                tempChestHasSpawned = false;
            }
        }

        if (onZoneResetContents) {
            p.setPersistAlways(false);
        }
        else {
            p.setPersistAlways(true);
        }

        // An existing inventory is reused. Otherwise one is created for this chest and, unless
        // contents reset, filled right away, so persisted chests roll their loot only once.
        inventory = StateMgr.instance.getInventoryById(inventoryId);
        if (inventory == null) {
            StateMgr.instance.createChestInventory(this);
            inventory = StateMgr.instance.getInventoryById(inventoryId);

            if (!onZoneResetContents) {
                spawnChestContents();
            }
        }

        if (onZoneResetContents) {
            inventory.setEnablePut(false);
        }
        else {
            inventory.setEnablePut(true);
        }
    }

    /// <summary>
    /// Mirrors the restore in PostLoadGameLate: slot 1 holds the lock, slot 2 the trap, slot 3 the
    /// spawn flag.
    /// </summary>
    public void PreSaveGame() {
        Persister p = getPersister();
        if (p != null) {
            p.userDataInt1 = currentLockLevel;
            p.userDataInt2 = currentDisarmLevel;
            if(tempChestHasSpawned) {
                p.userDataInt3 = 1;
            }
            else {
                p.userDataInt3 = 0;
            }
        }
    }

    public bool isEmpty() {
        return inventory.isEmpty();
    }

    public override void onActivate() {
        float t = 1.0f;

        // see if we can get in
        if (currentLockLevel > 0) {
            // guess the key?
            if (itemIdKey != null && itemIdKey != string.Empty) {
                Item keyItem = GameDataMgr.instance.gameDataLoader.getItem(itemIdKey);

                print("Key: " + keyItem.name);

                // A successful consumeItem clears the lock, but the method still returns below, so
                // opening takes a second activation.
                if (StateMgr.instance.player.inventory.consumeItem(keyItem)) {
                    guiGame.guiMessageGame.ShowMessage("Unlocked with " + keyItem.name);
                    currentLockLevel = 0;
                    guiGame.onTarget(this.gameObject);
                }
                else {
                    guiGame.guiMessageGame.ShowMessage("The chest is locked.");
                }
            }
            // cannot open
            else {
                guiGame.guiMessageGame.ShowMessage("The chest is locked.");
            }

            // A locked chest without a usable key can only be opened by lock picking in
            // processObjectEffect.
            return;
        }

        // see if we are still activating
        if (!StateMgr.instance.player.IsInvoking()) {
            // Opening starts only when the player has no pending Invoke. t sets both the progress
            // bar length and the delay before onLootChest, so the two end together.
            doFactionChange();

            guiGame.guiProgress.ShowProgress(this.name, t);

            StateMgr.instance.player.modelMgr.queueAnimation(ModelMgr.ANIM_WORKING);

            if (objAnimate != null) {
                objAnimate.animation.CrossFade("Take 001", 0.3f);

                ParticleEmitter p = (ParticleEmitter)objAnimate.GetComponentInChildren(typeof(ParticleEmitter));
                if (p != null) {
                    p.emit = true;
                }

                StateMgr.instance.player.audioSrc.PlayOneShot(StateMgr.instance.soundChestOpen);
            }

            Invoke("onLootChest", t);
        }
    }
        
    public void onLootChest() {
        StateMgr.instance.player.modelMgr.stopAnimation(ModelMgr.ANIM_WORKING);
        StateMgr.instance.player.modelMgr.queueAnimation(ModelMgr.ANIM_LOOT_UP);

        // are we trapped
        if (currentDisarmLevel > 0) {
            // A trap fires once: the disarm level drops to 0 and the method returns before showing
            // loot, so the next activation opens the chest. If trapAbilityId finds no ability, the
            // trap is skipped.
            Ability trapAbility = gameData.getAbility(trapAbilityId);
            if(trapAbility != null) {
                currentDisarmLevel = 0;

                guiGame.guiMessageGame.ShowMessage("You set off a trap!");
                guiGame.onTarget(this.gameObject);

                StateMgr.instance.gameEventMgr.processTrapActivated(trapAbility, StateMgr.instance.player);

                return;
            }
        }

        // ensure that we have our inventory
        if (onZoneResetContents && !tempChestHasSpawned) {
            // The flag is set before spawning, so later loots reuse the generated contents.
            tempChestHasSpawned = true;
            spawnChestContents();
        }

        // show loot
        guiGame.getGuiOverlayGameHandler().onLoot(this.gameObject.name, inventory);
    }

    private void spawnChestContents() {
        // Replaces any previous contents; an unknown lootId falls back to LOOT_ID_EMPTY with a
        // warning.
        inventory.clear();

        // get loot
        Loot loot = gameData.getLoot(lootId);
        if (loot == null) {
            print("Warning: " + this.name + " has an invalid loot id");
            loot = gameData.getLoot(LOOT_ID_EMPTY);
        }

        ArrayList itemIds = loot.generateLootItems(gameData);
        inventory.gold = loot.generateLootGold();
                
        foreach (string id in itemIds) {
            inventory.addItemInstance(new ItemInstance(gameData.getItem(id)));
        }
    }

    public void processObjectEffect(ObjectEffect oe) {
        if (oe.effect.type == Effect.EFFECT_PICK_LOCK) {
            if (currentLockLevel <= 0) {
                oe.srcActor.onGameMessage("The chest is unlocked.");
            }
            else if (oe.power >= currentLockLevel) {
                currentLockLevel = 0;
                oe.srcActor.onGameMessage("You opened the lock.");
                guiGame.onTarget(this.gameObject);
                doFactionChange();
            }
            else {
                oe.srcActor.onGameMessage("You failed to open the lock.");
                doFactionChange();
            }
        }
        else {
            oe.srcActor.onGameMessage("No effect.");
        }

        guiGame.onTarget(this.gameObject);        
    }

    public void doFactionChange() {
        // Skipped when the change value is 0, the id is null, or the id names no known faction.
        if(factionChangeValue == 0) {
            return;
        }

        if(factionChangeId == null) {
            return;
        }

        Faction f = gameData.getFaction(factionChangeId);
        if(f == null) {
            print("faction ID not found: " + factionChangeId);
            return;
        }

        StateMgr.instance.player.factionMgr.setFactionValue(factionChangeId, factionChangeValue);
    }

    private void OnDrawGizmos() {
        // Draws only when the local debug flag is true: a red one-unit wire cube at the chest and
        // a thin slab one unit below it.
        bool debug = false;
        if (!debug) {
            return;
        }

        Gizmos.color = Color.red;
        Gizmos.DrawWireCube(transform.position, new Vector3(1f, 1f, 1f));

        Vector3 v = transform.position;
        v.y -= 1f;
        Gizmos.DrawCube(v, new Vector3(1f, 0.05f,1f));
    }
}
