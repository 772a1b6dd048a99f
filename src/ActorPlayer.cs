/*
 * Drives the player character. It builds the player's managers and action bar, creates or restores
 * the character, and each frame moves the character controller, picks animations, tracks targets
 * and starts auto attacks. Setup runs in a fixed order: Awake builds the shared layer masks, and
 * PreLoadGame creates the action links, inventory and managers. Then initForNewGame fills them for
 * a new character, or loadFromStream for a saved one. PostLoadGame then builds the model,
 * controller, audio and henchmen from that data. Update moves the player before UpdateWorldInfo
 * probes the ground, so fall damage and the shadow use this frame's position; Update also runs
 * every NPC's onUpdate. Targets are chosen from listTargets, which addTarget fills, and onTarget
 * and onNoTarget report each change to the GameMgr object by message.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ActorPlayer : ActorBase, WaterListener
{
    public static string		PLAYER_GAME_OBJECT = "Player";
    /// <summary>
    /// Size of actionLinks. Every loop over the action bar depends on it, and so does the save
    /// format, which writes exactly this many entries.
    /// </summary>
    public static int 		NUM_ACTION_LINKS = 10;
    /// <summary>
    /// Highest level. levelTable holds MAX_LEVEL + 1 entries, so it can be indexed directly by
    /// level from 0 through MAX_LEVEL, and getNextLevelPercent stops here.
    /// </summary>
    public static int		MAX_LEVEL = 50;
    /// <summary>
    /// These masks are static, so every ActorPlayer shares them. onAwake rebuilds them, and they
    /// must be set before UpdateWorldInfo, handleDefaultVerticalMove or findBestTarget casts a ray
    /// with them.
    /// </summary>
    public static int		visibilityLayerMask;
    public static int 		worldLayerMask;
    public static int	 	shadowLayerMask;
    public static int 		worldObjectLayerMask;
    public static int		moveBlockMask;
    /// <summary>
    /// Forward speed above which updateAnimation switches from walkAnim to runAnim in the normal
    /// move state; a speed of exactly 2.0 still walks.
    /// </summary>
    public static float		RUN_THRESHOLD = 2.0f;
    /// <summary>
    /// Sentinel stored in fallStart when no fall is being tracked. UpdateWorldInfo compares it with
    /// exact equality.
    /// </summary>
    public static float		NOT_FALLING = -99999.0f;

    /// <summary>
    /// Method names for SendMessage to the GameMgr object, so a receiving component needs a method
    /// with exactly this name.
    /// </summary>
    private static string 	MSG_ON_TARGET = "onTarget";
    private static string 	MSG_ON_NO_TARGET = "onNoTarget";
    private static string 	MSG_ON_PLAYER_DEATH = "onPlayerDeath";

    public  float 			currentTurnSpeed;
    /// <summary>
    /// Positive values climb or rise and negative values descend; updateAnimation treats any
    /// nonzero value as vertical motion.
    /// </summary>
    public	float			currentVerticalSpeed;
	public Vector3			myMoveDir;
	public float			maxVerticalHeight;
	public bool				grounded;
	/// <summary>
	/// Height at which the current fall began, or NOT_FALLING. UpdateWorldInfo sets it once the
	/// player is clear of the ground and uses it on landing to size fall damage.
	/// </summary>
	float					fallStart;
	public Climbable		climbable;
    public float            timeBlocked;
    public float            timeParried;
    /// <summary>
    /// Candidate targets in insertion order. addTarget keeps it free of duplicates, and
    /// FindTargetAtScreenPos takes the first collider hit in this order.
    /// </summary>
    public List<TargetInfo> listTargets;
    /// <summary>
    /// One PlayerAction per action bar button, created in PreLoadGame. The array is never resized,
    /// so indexes 0 to NUM_ACTION_LINKS - 1 stay valid after that.
    /// </summary>
    public PlayerAction[]	actionLinks;
    public bool				isAutoAttack = false;
    public bool				isTargetEnemy = false;
    public FactionMgr		factionMgr;
    public int 				modelDataInt = 0;
    public int 				xp = 0;			// experience points
    /// <summary>
    /// Unspent attribute points. levelUp adds one per level gained, and both stream methods carry
    /// the value.
    /// </summary>
    public int				attPointsToSpend = 0;
    /// <summary>
    /// Cumulative XP needed for each level, filled by calcLevelTable. Entries 0 and 1 are zero, so
    /// a new character starts at level 1 with zero XP.
    /// </summary>
    public int[]			levelTable;
    public QuestMgr			questMgr;
    public AchievementMgr	achievementMgr;
	public CraftingMgr		craftingMgr;
    public AudioSource      audioSrc;

    public string			gender = "Male";
    public string           baseModel = "humanMale1";
    public string           baseHead = string.Empty;
    public string           baseSkin = "HumanMaleSkin1";
    public string           hairMatName = "hair1";
    public string           hairStyle = string.Empty;
    public string           charName = string.Empty;
    public string           charRace = string.Empty;
    public string           charClass = string.Empty;
    /// <summary>
    /// Last ground hit from UpdateWorldInfo; its point places the shadow and its normal tilts the
    /// shadow and a mount.
    /// </summary>
    RaycastHit				hit;
	Vector3					rayStart;
    /// <summary>
    /// Starts far from any real position so the first UpdateWorldInfo never takes the early exit
    /// for an unmoved player.
    /// </summary>
    Vector3                 lastRayStart = new Vector3(-9999, -9999, -9999);
	/// <summary>
	/// Henchman NPC ids as strings. They are saved as a count followed by each id, and
	/// createHenchman spawns or repositions them.
	/// </summary>
	ArrayList	    		listHenchman;
    Transform               camTransform;
    float                   nextFootstepTime;
    Vector3                 shadowTestPos;
    Vector3                 dirShadow;
    RaycastHit				hitViz;
    Vector3                 rideNormal;

    /// <summary>
    /// Length of the forward wall probes in handleDefaultVerticalMove. The probes start one unit
    /// behind the player, so walls up to about 2.5 units ahead count.
    /// </summary>
    float					maxDistToWall = 3.5f;
    /// <summary>
    /// Reach added to a weapon's own range. With no primary weapon the range is baseRange + 2,
    /// which is 4.5.
    /// </summary>
    float					baseRange = 2.5f;

    /// <summary>
    /// Kept out of Unity serialization. findBestTarget reuses targetRay for every candidate instead
    /// of building a new Ray each time.
    /// </summary>
    [System.NonSerialized]
    private float targetDist;
    [System.NonSerialized]
    private Ray targetRay;

    /// <summary>
    /// Unity calls Awake once when the component is created, before Start. onAwake is public, so
    /// the masks can also be rebuilt on demand.
    /// </summary>
    void Awake()
    {
        Debug.Log("ActorPlayer Awake");
        onAwake();
    }

    public void onAwake()
	{
		// Only the terrain layer is included in the visibility mask.
		visibilityLayerMask = (1 << TagInfo.LAYER_TERRAIN_WORLD);

		// Terrain, water plane and lifts. findBestTarget uses this mask to look for a wall between
		// the player and a target.
		worldLayerMask = (1 << TagInfo.LAYER_TERRAIN_WORLD);
		// The & 31 keeps the shift count inside the 32 bits of an int mask.
		worldLayerMask |= (1 << (TagInfo.LAYER_WATER_PLANE & 31));
        worldLayerMask |= (1 << (TagInfo.LAYER_LIFT & 31));

		// Adds terrain objects to the terrain and lift layers. The ground probe and the climbing
		// wall probes use this mask.
		worldObjectLayerMask = (1 << TagInfo.LAYER_TERRAIN_WORLD);
		worldObjectLayerMask |= (1 << (TagInfo.LAYER_TERRAIN_OBJECT & 31));
        worldObjectLayerMask |= (1 << (TagInfo.LAYER_LIFT & 31));

		// Same three layers as worldObjectLayerMask, built separately for the camera-to-shadow
		// visibility test.
		shadowLayerMask = (1 << TagInfo.LAYER_TERRAIN_WORLD);
		shadowLayerMask |= (1 << (TagInfo.LAYER_TERRAIN_OBJECT & 31));
		shadowLayerMask |= (1 << (TagInfo.LAYER_LIFT & 31));

        moveBlockMask = worldObjectLayerMask;
        moveBlockMask |= TagInfo.LAYER_NPC;
	}

    /// <summary>
    /// Resets the player to an empty, uninitialized state before a game is created or loaded. It
    /// creates the action links, the inventory, the quest, achievement, crafting and faction
    /// managers, and empty target and henchman lists. initForNewGame and loadFromStream both write
    /// into these objects, so this must run first.
    /// </summary>
    public void PreLoadGame()
    {
        initialized = false;
        // Each link gets a fresh PlayerAction bound to this player.
        actionLinks = new PlayerAction[NUM_ACTION_LINKS];
        for (int i = 0; i < NUM_ACTION_LINKS; i++)
        {
            actionLinks[i] = new PlayerAction(this);
        }

        Initialize();

        // setOwner links the inventory back to this player before anything is added to it.
        inventory = new Inventory();
        inventory.setOwner(this);
        questMgr = new QuestMgr(this);
        achievementMgr = new AchievementMgr();
		craftingMgr = new CraftingMgr(this, GameDataMgr.instance.gameDataLoader);
		factionMgr = new FactionMgr();
		
        // Animation names for an unarmed player; getRunAnim replaces runAnim later when model
        // slots change.
        readyAnim = ModelMgr.ANIM_H2H_READY;
        hitAnim = ModelMgr.ANIM_H2H_HIT;
        walkAnim = ModelMgr.ANIM_WALK;
        runAnim = ModelMgr.ANIM_RUN_NORMAL;
        moveBackAnim = ModelMgr.ANIM_WALK_BACK;
        idleAnim = ModelMgr.ANIM_IDLE;
        moveVerticalAnim = ModelMgr.ANIM_CLIMB;

        setBaseAtt(ATT_MAX_MOVE_SPEED, gameData.playerMoveSpeed);
        // guiGame and prefabMgr are looked up by type in the scene. guiGame is used throughout for
        // messages, status updates and the action bar offset.
        guiGame = (GuiOverlayGame)FindObjectOfType(typeof(GuiOverlayGame));
        prefabMgr = (PrefabMgr)FindObjectOfType(typeof(PrefabMgr));
        // Wraps this game object as a target of player type.
        externalTargetInfo = new TargetInfo(TargetInfo.TARGET_TYPE_PLAYER, gameObject);
        listTargets = new List<TargetInfo>();
        listHenchman = new ArrayList();
    }

    /// <summary>
    /// Start runs after Awake, once the scene objects exist, and attaches the input component
    /// there.
    /// </summary>
    void Start()
    {
        setupGameInput();
    }

    /// <summary>
    /// Replaces any GameInputTouch already on the object with the input component for the current
    /// camera style. onRemove runs on the old component before Destroy removes it. The main
    /// camera's transform is then cached for the shadow test.
    /// </summary>
    public void setupGameInput()
    {
        GameInputTouch existingGameInput = (GameInputTouch)GetComponent(typeof(GameInputTouch));
        if (existingGameInput != null)
        {
            existingGameInput.onRemove();
            Destroy(existingGameInput);
        }

        // First person and relative third person each get their own input type; any other style
        // falls to GameInputTouch.
        if (PlayerOptions.camStyle == PlayerOptions.CAM_STYLE_FIRST)
            gameObject.AddComponent(typeof(GameInputTouchFirstPerson));
        else if (PlayerOptions.camStyle == PlayerOptions.CAM_STYLE_3RD_RELATIVE)
            gameObject.AddComponent(typeof(GameInputTouchRelative));
        else
            gameObject.AddComponent(typeof(GameInputTouch));
        // UpdateWorldInfo reads camTransform for the shadow ray, so this must be set before the
        // first shadow update.
        camTransform = Camera.main.transform;
    }

    /// <summary>
    /// Finishes setup once the character data is in place. It links to the game and zone managers
    /// and registers for water events. It then builds the model, controller and audio, restores
    /// equipment, passive abilities, the saved move state and henchmen, and patches a few save
    /// states. It reads loadedMoveState and listHenchman, so loadFromStream, when used, must run
    /// before it.
    /// </summary>
    public void PostLoadGame()
    {
        gameMgr = GameObject.Find("GameMgr");
        stateMgr = StateMgr.instance;
        gameEventMgr = stateMgr.gameEventMgr;
        zoneInfo = stateMgr.getZoneInfo();
        // Registers this player as a water listener of the current zone.
        zoneInfo.AddWaterListener(this);

        // The audio source is created here, not in PreLoadGame, and updateMovement plays footsteps
        // through it, so movement must not run before PostLoadGame.
        audioSrc = (AudioSource)gameObject.AddComponent(typeof(AudioSource));
        audioSrc.volume = 0.4f;

        // The level table is rebuilt from scratch, so a loaded game uses the XP curve that
        // calcLevelTable computes now.
        levelTable = new int[MAX_LEVEL + 1];
        calcLevelTable();

        Debug.Log("base model: " + baseModel + " base Skin: " + baseSkin);
        // ModelMgr builds the visible model from the appearance fields, and the model goes on the
        // actor-model layer.
        modelMgr = new ModelMgr(this);
        model = modelMgr.getModel();
        GameUtil.setLayerRecursively(model, TagInfo.LAYER_ACTOR_MODEL);
        skinnedMesh = (SkinnedMeshRenderer)model.GetComponentInChildren(typeof(SkinnedMeshRenderer));
        // The character controller must exist before positionController, the ignored collisions
        // below and any movement.
        createCharacterController();
        controller.slopeLimit = 40;

        positionController();

        if (enableActorShadows)
        {
            createShadow();
        }
        setBaseAtt(ATT_MAX_MOVE_SPEED, gameData.playerMoveSpeed);
        attackTimer.resetAll();
        attackTimerSecondary.resetAll();
        initEquipment();
        activatePassiveAbilities();
        // Restores the move state that loadFromStream read; riding and swimming were saved as
        // normal.
        setState(loadedMoveState);
        configureLighting();
        // Spawns or repositions each henchman listed by loadFromStream.
        createHenchman();

        // cast aside any ignored collision
        foreach (ActorNPC npc in StateMgr.instance.npcListAll)
        {
            // Dead NPCs keep their controllers; ignoring collision with them lets the player pass
            // through corpses.
            if (npc.isDead && npc.controller != null)
            {
                Physics.IgnoreCollision(npc.controller, controller);
            }
        }

        preCacheActions();
        // A load starts grounded and not falling, so the first landing check deals no damage.
        fallStart = NOT_FALLING;
        grounded = true;

        // give back the monoscope if the player level has already passed it
        if (level > 2)
        {
            // Adds one instance of this item if the inventory holds none. findItem returns a
            // negative slot when the item is absent, so an existing copy is never duplicated.
            Item rewardItem = GameDataMgr.instance.gameDataLoader.getItem("I655");
            int itemSlot = inventory.findItem(rewardItem);

            if (itemSlot < 0)
            {
                inventory.addItemInstance(new ItemInstance(rewardItem));
            }
        }

        // If the cutscene occurred, make sure that the achievement is
        // marked correctly
        if (achievementMgr.isNpcDead("N84"))
        {
            achievementMgr.ensureAchievement("CutSceneMerificusPalace", Achievement.ACHIEVEMENT_TYPE_GAME_FLAG);
        }
    }

    /// <summary>
    /// Sets the five base attributes from charRace. Troll gets strength 13 and endurance 11, Elf
    /// gets agility 12 and intellect 12, Human gets endurance 12 and spirit 12, and every other
    /// pair gets 10. The table matches the start of initForNewGame but reads the stored charRace
    /// field.
    /// </summary>
    public void setBaseRaceAtts()
    {
        if (charRace == "Troll")
            setBaseAtt(ATT_STRENGTH, 13);
        else
            setBaseAtt(ATT_STRENGTH, 10);

        if (charRace == "Elf")
            setBaseAtt(ATT_AGILITY, 12);
        else
            setBaseAtt(ATT_AGILITY, 10);

        if (charRace == "Human")
            setBaseAtt(ATT_ENDURANCE, 12);
        else if (charRace == "Troll")
            setBaseAtt(ATT_ENDURANCE, 11);
        else
            setBaseAtt(ATT_ENDURANCE, 10);

        if (charRace == "Elf")
            setBaseAtt(ATT_INTELLECT, 12);
        else
            setBaseAtt(ATT_INTELLECT, 10);

        if (charRace == "Human")
            setBaseAtt(ATT_SPIRIT, 12);
        else
            setBaseAtt(ATT_SPIRIT, 10);
    }

    /// <summary>
    /// Builds a new character from a CreateCharacterInfo. It sets race attributes and combat
    /// defaults, level 1, class abilities, appearance, full health and mana, and the class's
    /// starting gear and action links. It uses abilityMgr, factionMgr, inventory and actionLinks,
    /// so PreLoadGame must already have run.
    /// </summary>
    public void initForNewGame(CreateCharacterInfo info)
    {
        // bonus attributes from race
        if (info.charRace == "Troll")
            setBaseAtt(ATT_STRENGTH, 13);
        else
            setBaseAtt(ATT_STRENGTH, 10);

        if (info.charRace == "Elf")
            setBaseAtt(ATT_AGILITY, 12);
        else
            setBaseAtt(ATT_AGILITY, 10);

        if (info.charRace == "Human")
            setBaseAtt(ATT_ENDURANCE, 12);
        else if (info.charRace == "Troll")
            setBaseAtt(ATT_ENDURANCE, 11);
        else
            setBaseAtt(ATT_ENDURANCE, 10);

        if (info.charRace == "Elf")
            setBaseAtt(ATT_INTELLECT, 12);
        else
            setBaseAtt(ATT_INTELLECT, 10);

        if (info.charRace == "Human")
            setBaseAtt(ATT_SPIRIT, 12);
        else
            setBaseAtt(ATT_SPIRIT, 10);

        // Unarmed combat defaults. onUnequipItemInstance restores the same primary values, so an
        // empty main hand matches a new character.
        setBaseAtt(ATT_ATTACK_SPEED, 2.0f);
        setBaseAtt(ATT_ATTACK_POWER, 1.0f);
        setBaseAtt(ATT_ATTACK_RANGE, baseRange + 2);
        setBaseAtt(ATT_CRITICAL_CHANCE, 3);
        setBaseAtt(ATT_PARRY, 40);

        // That exact name turns on the shared test build flag, which adds the debug abilities
        // below; loadFromStream checks the same name.
        if (info.charName == "cmtest")
        {
            GuiOverlayAbilityGroups.testBuild = true;
        }
        // Level 1 needs levelTable[1] XP, which is 0, so xp starts at 0.
        level = 1;
        levelTable = new int[MAX_LEVEL + 1];
        calcLevelTable();
        xp = levelTable[level];

        abilityMgr.pointsToSpend = 0;
        attPointsToSpend = 0;
        factionMgr.currentAlignment = Faction.ALIGN_LAWFUL;

        // starting abilities
        CharClass classData = gameData.getCharClass(info.charClass);
        // Every ability group of the class is added first, so each group is already in place when
        // its abilities are added below.
        foreach (string agId in classData.abilityGroupList)
        {
            abilityMgr.addAbilityGroup(gameData.getAbilityGroup(agId));
        }

        // Each starting ability goes into the first class group that lists it; an ability that no
        // group of the class lists is skipped.
        foreach (string ab in classData.startingAbilityList)
        {
            foreach (string agId in classData.abilityGroupList)
            {
                AbilityGroup ag = gameData.getAbilityGroup(agId);
                if (ag.getAbilityIndex(ab) > -1)
                {
                    abilityMgr.addAbility(ag, gameData.getAbility(ab), 1);
                    break; // go to next ability
                }
            }
        }

        // add more class abilities for the dev test build
        if (GuiOverlayAbilityGroups.testBuild)
        {
            // Every non-empty entry of the debug group is added at rank 1, and action link 4 is
            // bound to ability A53.
            AbilityGroup ag = gameData.getAbilityGroup("G5_debug");
            abilityMgr.addAbilityGroup(ag);
            foreach (string ability in ag.abilityList)
            {
                if (ability != string.Empty)
                {
                    Ability sp = gameData.getAbility(ability);
                    abilityMgr.addAbility(ag, sp, 1);
                }
            }
            actionLinks[4].SetData(PlayerAction.PLAYER_ACTION_ABILITY, "A53");
        }

        // Identity and appearance are copied before calcDerivedStats and before the class gear
        // block, which tests charClass.
        gender = info.gender;
        charName = info.charName;
        charRace = info.charRace;
        charClass = info.charClass;

        baseModel = info.baseModel;
        baseHead = info.baseHead;
        baseSkin = info.baseSkin;
        hairMatName = info.hairMatName;
        hairStyle = info.hairStyle;
        modelDataInt = info.modelDataInt;

        // Derived stats depend on the attributes set above; health and mana are then filled to the
        // new maxima.
        calcDerivedStats();
        currentHealth = maxHealth;
        currentMana = maxMana;

        // starting equipment
        // All playable races and classes start with a shirt
        int itemSlot = inventory.addItemInstance(new ItemInstance(gameData.getItem("I276")));
        // Swapping the new item's slot with the chest slot moves it into the equipped chest
        // position.
        inventory.swapItemSlots(Item.EQUIP_SLOT_CHEST, itemSlot);

        // Have to lookup the items to get CRC hashes
        if (charClass == "CC0_warrior")
        {
            // Class gear is only added to the pack, not equipped; action links hold an equip
            // action that points at it. A class that matches none of these branches gets no extra
            // gear or links.
            inventory.addItemInstance(new ItemInstance(gameData.getItem("I188")));
            inventory.addItemInstance(new ItemInstance(gameData.getItem("I228")));
            actionLinks[0].SetData(PlayerAction.PLAYER_ACTION_ABILITY, "A8_power_attack");
            actionLinks[1].SetData(PlayerAction.PLAYER_ACTION_ITEM_EQUIP, "I188");
            actionLinks[2].SetData(PlayerAction.PLAYER_ACTION_ITEM_EQUIP, "I228");
        }
        else if (charClass == "CC1_rogue")
        {
            inventory.addItemInstance(new ItemInstance(gameData.getItem("I173")));
            actionLinks[0].SetData(PlayerAction.PLAYER_ACTION_ABILITY, "A108");
            actionLinks[1].SetData(PlayerAction.PLAYER_ACTION_ITEM_EQUIP, "I173");
        }
        else if (charClass == "CC2_wizard")
        {
            inventory.addItemInstance(new ItemInstance(gameData.getItem("I203")));
            actionLinks[0].SetData(PlayerAction.PLAYER_ACTION_ABILITY, "A1_fire_blast");
            actionLinks[1].SetData(PlayerAction.PLAYER_ACTION_ITEM_EQUIP, "I203");
        }
        else if (charClass == "CC3_ranger")
        {
            inventory.addItemInstance(new ItemInstance(gameData.getItem("I1_hunting_knif")));
            inventory.addItemInstance(new ItemInstance(gameData.getItem("I218")));
            // load up on arrows at the start
            for (int i = 0; i < 160; i++)
            {
                // Adds 160 arrow instances, one call each.
                inventory.addItemInstance(new ItemInstance(gameData.getItem("I16_wooden_arrow")));
            }
            actionLinks[0].SetData(PlayerAction.PLAYER_ACTION_ABILITY, "A8_power_attack");
            actionLinks[1].SetData(PlayerAction.PLAYER_ACTION_ITEM_EQUIP, "I1_hunting_knif");
        }
        else if (charClass == "CC4_paladin")
        {
            inventory.addItemInstance(new ItemInstance(gameData.getItem("I188")));
            inventory.addItemInstance(new ItemInstance(gameData.getItem("I228")));
            actionLinks[0].SetData(PlayerAction.PLAYER_ACTION_ABILITY, "A183");
            actionLinks[1].SetData(PlayerAction.PLAYER_ACTION_ITEM_EQUIP, "I188");
            actionLinks[2].SetData(PlayerAction.PLAYER_ACTION_ITEM_EQUIP, "I228");
        }
        // starting with a small amount of gold
        inventory.addGold(20);
    }

    /// <summary>
    /// Empties every action link that holds the given ability, not just the first one.
    /// </summary>
    public void clearActionLink(string abilityId)
    {
        for (int i = 0; i < NUM_ACTION_LINKS; i++)
        {
            if (actionLinks[i].actionType == PlayerAction.PLAYER_ACTION_ABILITY && actionLinks[i].actionId == abilityId)
            {
                actionLinks[i].ClearData();
            }
        }
    }

    /// <summary>
    /// Calls onPrecache on each action link; PostLoadGame calls this after the links have been
    /// restored.
    /// </summary>
    public void preCacheActions()
    {
        for (int i = 0; i < NUM_ACTION_LINKS; i++)
        {
            actionLinks[i].onPrecache();
        }
    }

    /// <summary>
    /// Coroutine, so it must be started with StartCoroutine; calling it alone runs nothing. It
    /// waits for the end of the frame, then either moves the player within the current zone or
    /// starts a zone transition that keeps the current yaw.
    /// </summary>
    public IEnumerator handleTeleport(string zoneId, float x, float y, float z)
    {
        yield return new WaitForEndOfFrame();

        // Inside the same zone only the transform moves and no zone reload happens; the
        // coordinates are used as given.
        ZoneInfo zoneInfo = StateMgr.instance.getZoneInfo();
        if (zoneInfo.getZoneId() == zoneId)
            myTransform.position = new Vector3(x, y, z);
        else
            StateMgr.instance.TransitionToZone(zoneId, new Vector3(x, y, z), myTransform.eulerAngles.y, string.Empty);

        yield return null;
    }

    /// <summary>
    /// Starts at most one swing per call. The primary hand wins when both timers are ready, and the
    /// off hand can begin only on a call where the primary is not ready. Nothing happens while
    /// paused.
    /// </summary>
    public void updateAttacks()
    {
        if (StateMgr.instance.isPaused)
            return;

        if (attackTimer.isReadyAttackBegin())
        {
            onPrimaryAttackBegin();
        }
        else if (isDualWielding())
        {
            if (attackTimerSecondary.isReadyAttackBegin())
            {
                onSecondaryAttackBegin();
            }
        }
    }

    /// <summary>
    /// Per-frame driver. A dead player hides the main GUI group, stops auto attack and does nothing
    /// else. Escape unpauses or opens the profile and ends the frame early. Otherwise the steps run
    /// in order: movement, animation, attacks, targeting, world info, events, then every NPC's
    /// update.
    /// </summary>
    void Update()
    {
        if (isDead)
        {
            if (!guiGame.group.isHidden)
                guiGame.group.Hide();
			
            isAutoAttack = false;
            return;
        }

        // only handle 'Back' button when the game is running
		if (Input.GetKeyDown(KeyCode.Escape))
        {
            // When paused, Escape resumes the game and shows only the main game group, which hides
            // any other overlay group.
            if (StateMgr.instance.isPaused)
            {
                StateMgr.instance.UnpauseGame();
                StateMgr.instance.getGuiOverlayGame().getGuiMgr().ShowOnlyGroup(GuiOverlayGame.GROUP_ID);
            }
            else
            {
                // try bringing up the profile
                StateMgr.instance.getGuiOverlayGame().getGuiOverlayGameHandler().onProfile();
            }
            // Returning here skips movement and every NPC update for this frame.
            return;
        }

        updateMovement();
        updateAnimation();
        // Automatic swings run only when the autoSwing option is on and auto attack is active.
        if (PlayerOptions.autoSwing && isAutoAttack)
        {
            updateAttacks();
        }
        updateAutoTarget();

        // UpdateWorldInfo runs after updateMovement, so the ground probe sees this frame's
        // position.
        UpdateWorldInfo();
        updateEvents();

        // NPC per-frame logic is driven from here, so NPCs also stand still while the player is
        // dead or on a frame that handled Escape.
        foreach (ActorNPC npc in StateMgr.instance.npcListAll)
        {
            npc.onUpdate();
        }
    }

    /// <summary>
    /// For each stored henchman id, reuses an NPC with that id already in npcListAll, or spawns a
    /// new one. Either way it is placed 3 units to the player's right with the player's rotation,
    /// configured as a pet, and has isPlayerSummoned set false.
    /// </summary>
    void createHenchman()
    {  // position this guy to the side of the player a bit

        foreach (string id in listHenchman)
        {
            ActorNPC actorNpc = null;
            foreach (ActorNPC npc in StateMgr.instance.npcListAll)
            {
                if (npc.npc.id == id)
                {  // already spawned !
                    actorNpc = npc;
                    break;
                }
            }

            // Every henchman gets the same spot, 3 units along the player's right vector.
            Vector3 pos = myTransform.position + (myTransform.right * 3.0f);
            Quaternion rot = myTransform.rotation;
            if (actorNpc == null)
            {
                actorNpc = StateMgr.instance.spawnNpc(id, pos, rot);
            }
            else
            {
                actorNpc.myTransform.position = pos;
                actorNpc.myTransform.rotation = rot;
            }

            actorNpc.configureAsPlayerPet();
            actorNpc.isPlayerSummoned = false;
        }
    }

    /// <summary>
    /// Moves the character controller for this frame according to moveState. A stun or an action in
    /// progress freezes movement. Normal, stealth and levitate share the walking path; swimming
    /// moves at half speed with its own vertical speed, and riding turns only when off a track.
    /// Footstep audio starts and stops here.
    /// </summary>
    void updateMovement()
    {
        if (applyForce)
            updateAppliedForce();

        // While stunned or acting, the speeds are zeroed every frame, so any values set for them
        // are dropped until the action ends.
        if (isStunned || actionInfo.isActing)
        {
            currentMoveSpeed = 0;
            currentTurnSpeed = 0;

            if (enableVerticalMove)
                currentVerticalSpeed = 0;
            else
            {
                // CharacterController.Move applies no gravity, so gravity is added here by hand;
                // afterwards collisionFlags shows whether the controller touched ground below.
                controller.Move(Physics.gravity * Time.deltaTime);
                if ((controller.collisionFlags & CollisionFlags.Below) != 0)
                    grounded = true;
                else
                    grounded = false;
            }
            if (audioSrc.isPlaying)
                audioSrc.Stop();
            return;
        }

        // In third person the move direction always follows the facing; first person keeps
        // whatever myMoveDir already holds.
        if (PlayerOptions.camStyle != PlayerOptions.CAM_STYLE_FIRST)
            myMoveDir = myTransform.forward.normalized;

        if (moveState == STATE_NORMAL ||
            moveState == STATE_STEALTH ||
            moveState == STATE_LEVITATE)
        {
            // rotate you by the y axis delta
            if (currentTurnSpeed != 0)
                myTransform.Rotate(Vector3.up, currentTurnSpeed * Time.deltaTime);

            // With vertical movement on, any fall being tracked is cancelled, so climbing or lift
            // movement never counts toward fall damage.
            if (enableVerticalMove)
            {
                fallStart = NOT_FALLING;
                handleDefaultVerticalMove();
            }
            else
            {
                // move in the forward dir
                grounded = controller.SimpleMove(myMoveDir * currentMoveSpeed);

                // grounded comes from SimpleMove above, which takes units per second and applies
                // gravity itself. Footsteps start only while moving and grounded, and stop once
                // speed is zero.
                if (currentMoveSpeed != 0)
                {
                    if (!audioSrc.isPlaying && grounded)
                    {
                        audioSrc.clip = stateMgr.soundFootstep;
                        audioSrc.Play();
                    }
                }
                else if (audioSrc.isPlaying)
                {
                    audioSrc.Stop();
                }
            }
        }
        else if (moveState == STATE_SWIMMING)
        {
            // Swimming cancels any fall. The flattened direction is scaled to half of
            // currentMoveSpeed and the vertical part is replaced by currentVerticalSpeed: speed 4
            // with vertical speed 1 and a level facing moves 2 units per second forward and 1 up.
            fallStart = NOT_FALLING;
            myTransform.Rotate(Vector3.up, currentTurnSpeed * Time.deltaTime);
            Vector3 end = myMoveDir;

            end.y = 0;
            end *= currentMoveSpeed * 0.5f;
            end.y = currentVerticalSpeed;
            controller.Move(end * Time.deltaTime);
            if (audioSrc.isPlaying)
                audioSrc.Stop();
        }
        else if (moveState == STATE_RIDING)
        {
            if (audioSrc.isPlaying)
                audioSrc.Stop();
            // On a track (trackStart set) the player cannot turn the mount.
            if (ridable.trackStart == null)
            {
                myTransform.Rotate(Vector3.up, currentTurnSpeed * Time.deltaTime);
            }
            // Off a track, vertical movement moves like swimming but at full horizontal speed. On
            // a track with vertical movement, nothing is moved here.
            if (enableVerticalMove)
            {
                if (ridable.trackStart == null)
                {
                    Vector3 end = myMoveDir;
                    end.y = 0;
                    end *= currentMoveSpeed;
                    end.y = currentVerticalSpeed;
                    controller.Move(end * Time.deltaTime);
                }
            }
            else
            {
                grounded = controller.SimpleMove(myMoveDir * currentMoveSpeed);
            }
        }
    }

    /// <summary>
    /// Moves the player while vertical movement is enabled. Outside levitation it probes for a wall
    /// straight ahead at two heights. If either probe hits, or a climbable has not aligned the
    /// player yet, the player moves with the vertical speed through Move; otherwise it walks with
    /// gravity through SimpleMove. Levitation always moves freely but is pushed down once above
    /// maxVerticalHeight.
    /// </summary>
    void handleDefaultVerticalMove()
    {
        // onActionDismount runs on every call, before any probing.
        onActionDismount();
        if (moveState != STATE_LEVITATE)
        {
            // Alignment is requested only while the player is actually moving up or down.
            if (climbable != null && currentVerticalSpeed != 0)
            {
                climbable.alignPlayer();
            }
            RaycastHit raycastHit;
            Vector3 fwd = myTransform.forward.normalized;
            bool moveHorizontally = false;

            // check that we're not about to move into a wall when climbing or controlling a lift
            Vector3 chestJutOffset = new Vector3(0.0f, -0.4f, 0.0f);
            // The ray starts one unit behind the player along the facing, so a wall the player
            // already touches still lies ahead of the origin.
            Ray chestWallTest = new Ray(myTransform.position + chestJutOffset - fwd, fwd);

            // The probe 0.4 below the position runs first; the one 0.2 above runs only if it
            // misses.
            if (Physics.Raycast(chestWallTest, out raycastHit, maxDistToWall, worldObjectLayerMask))
            {
                moveHorizontally = true;
            }
            else
            {
                // now do a test at chest height
                Vector3 waistOffset = new Vector3(0.0f, 0.2f, 0.0f);
                chestWallTest = new Ray(myTransform.position + waistOffset - fwd, fwd);
                if (Physics.Raycast(chestWallTest, out raycastHit, maxDistToWall, worldObjectLayerMask))
                {
                    moveHorizontally = true;
                }
            }

            // A climbable that has not aligned the player forces climb-style movement even with no
            // wall in front.
            if (!moveHorizontally && climbable != null && !climbable.playerHasAligned)
            {
                moveHorizontally = true;
            }
            // For example, climbing with vertical speed 1.5 and move speed 0 moves the controller
            // 1.5 units per second straight up, with no gravity.
            if (moveHorizontally)
            {
                Vector3 end = myMoveDir;
                end.y = 0;
                end *= currentMoveSpeed;
                end.y = currentVerticalSpeed;
                controller.Move(end * Time.deltaTime);
            }
            else
            {
                // With no wall and no pending alignment the player walks normally, so vertical
                // speed is ignored and gravity applies.
                grounded = controller.SimpleMove(myMoveDir * currentMoveSpeed);
            }
        }
        else // levitating, so we don't check proximity to walls
        {
            Vector3 end = myMoveDir;
            end.y = 0;
            end *= currentMoveSpeed;
            // Above the cap the vertical speed is set to -1, so the player sinks one unit per
            // second; the value stays in currentVerticalSpeed after this frame.
            if (heightAboveGround > maxVerticalHeight)
            {
                currentVerticalSpeed = -1.0f;
            }
            end.y = currentVerticalSpeed;
            controller.Move(end * Time.deltaTime);
        }
    }

    // Must be called after the JCharacterController has done it's move
    public override void UpdateWorldInfo()
    {
        // Casts worldRay from 2 units above the player's position against world objects. The hit
        // object becomes worldNode, and the hit distance, measured from that raised start, becomes
        // heightAboveGround. The same hit drives fall tracking, fall damage, mount tilt and the
        // shadow.
        rayStart = myTransform.position;
        rayStart.y += 2.0f;

        // Skips the whole update when the start point moved less than 0.01 units since the last
        // cast and no fall is being tracked. While a fall is tracked, it casts every frame.
        if (Vector3.Distance(rayStart, lastRayStart) < 0.01f && fallStart == NOT_FALLING)
            return;

        lastRayStart = rayStart;
        worldRay.origin = rayStart;

        if (Physics.Raycast(worldRay, out hit, 200, worldObjectLayerMask))
        {
            if (worldNode != hit.collider.gameObject)
            {
                worldNode = hit.collider.gameObject;
                onNewWorldNode();
            }

            // updateAnimation treats values above 2.5 as airborne, and the fall check below starts
            // tracking above 4.
            heightAboveGround = hit.distance;

            // A fall starts being tracked once the hit is more than 4 units away and the
            // controller is not grounded. The first such frame records the height, and later
            // frames keep it.
            if (heightAboveGround > 4.0f && !grounded)
            {
                if (fallStart == NOT_FALLING)
                    fallStart = myTransform.position.y;
            }
            else if (grounded)
            {
                // check fall damage
                if (fallStart != NOT_FALLING && moveState != STATE_SWIMMING && moveState != STATE_LEVITATE)
                {
                    // Damage is the fall distance squared, truncated: 5 units cost 25 health and
                    // 3.5 units cost 12. Below level 5 there is no damage, and swimming or
                    // levitating landings are skipped, but the fall is still cleared.
                    float fallDist = fallStart - myTransform.position.y;
                    Debug.Log("Fall height: " + fallDist);
                    int losthealth = (int)(fallDist * fallDist);
                    if (level < 5)
                    {
                        losthealth = 0;
                    }
                    if (losthealth > 0)
                    {
                        modelMgr.queueAnimation(ModelMgr.ANIM_LAND);
                        processHealthChange(-losthealth, null);
                    }
                }
                // Cleared on every grounded frame, so a fall never carries over into the next one.
                fallStart = NOT_FALLING;
            }

            // Off a track, the mount slerps each frame toward the ground normal in the player's
            // local space. The normal's x is zeroed first, so only pitch along the facing follows
            // the slope.
            if (moveState == ActorPlayer.STATE_RIDING)
            {
                if (ridable.trackStart == null)
                {
                    rideNormal = myTransform.InverseTransformDirection(hit.normal);
                    rideNormal.x = 0f;
                    ridable.myTransform.localRotation = Quaternion.Slerp(
                        ridable.myTransform.localRotation,
                        Quaternion.FromToRotation(Vector3.up, rideNormal.normalized),
                        3f * Time.deltaTime
                    );
                }
            }

            // hide the shadow when something lies between the camera and the ground point
            if (enableActorShadows)
            {
                // With vertical movement enabled the shadow is always hidden.
                if (enableVerticalMove)
                {
                    spriteShadow.hidden = true;
                }
                else
                {
                    // The test ray runs from the camera toward the ground point. If it hits a
                    // shadow-layer object more than 0.1 units short of that point, the view is
                    // blocked and the shadow is hidden. If the ray hits nothing within 100 units,
                    // the previous hidden state is kept.
                    shadowTestPos = camTransform.position;
                    dirShadow = hit.point - shadowTestPos;

                    // add some margin for error
                    if (Physics.Raycast(new Ray(shadowTestPos, dirShadow.normalized), out hitViz, 100, shadowLayerMask))
                    {
                        if (hitViz.distance < Vector3.Distance(hit.point, shadowTestPos) - 0.1f)
                            spriteShadow.hidden = true;
                        else
                            spriteShadow.hidden = false;
                    }

                    // A visible shadow sits at the ground point, rotated so its up axis points
                    // opposite the surface normal.
                    if (!spriteShadow.hidden)
                    {
                        spriteShadow.clientTransform.position = hit.point;
                        spriteShadow.clientTransform.rotation = Quaternion.FromToRotation(Vector3.up, -hit.normal);
                        spriteShadow.Transform();
                    }
                }
            }
        }
        else
        {
            // No world object was hit within 200 units, so the origin is rebuilt 2 units above the
            // player and the ray is cast again. On a hit the player is placed at that origin;
            // otherwise the player moves to an object named SafeSpot if the scene has one, and
            // stays put if not.
            worldRay.origin = myTransform.position;
            worldRay.origin += new Vector3(0, 2.0f, 0);
            if (Physics.Raycast(worldRay, out hit, 200, worldObjectLayerMask))
            {
                // player has slipped through the ground
                // bring him up to the surface
                myTransform.position = worldRay.origin;
            }
            else
            {
                // attempt to do an emergency reset
                GameObject safeSpot = GameObject.Find("SafeSpot");
                if (safeSpot != null)
                {
                    myTransform.position = safeSpot.transform.position;
                }
            }
        }
    }

    /// <summary>
    /// Runs only when worldNode changes. Standing on a lift makes it the player's parent so the
    /// player moves with it; any other node detaches the player.
    /// </summary>
    public void onNewWorldNode()
    {
        if (worldNode.layer == TagInfo.LAYER_LIFT)
        {
            myTransform.parent = worldNode.transform;
        }
        else if (myTransform.parent != null)
        {
            myTransform.parent = null;
        }
    }

    /// <summary>
    /// Weapons belong in hand while auto attack is on or while the player is in combat.
    /// </summary>
    public bool shouldWeaponsBeInHand()
    {
        if (isAutoAttack)
            return true;
        if (isInCombat())
            return true;
        return false;
    }

    /// <summary>
    /// Queues a draw or sheath animation only when the hand state differs from
    /// shouldWeaponsBeInHand; a null name, returned when there is nothing to sheath, queues
    /// nothing.
    /// </summary>
    void updateWeaponSheathState()
    {
        bool shouldWeaponsBeInHand = this.shouldWeaponsBeInHand();
        if (shouldWeaponsBeInHand)
        {
            if (!modelMgr.weaponsInHand)
            {
                string anim = getUnsheathAnim();
                if (anim != null)
                {
                    modelMgr.queueAnimation(anim);
                }
            }
        }
        else
        {
            if (modelMgr.weaponsInHand)
            {
                string anim = getSheathAnim();
                if (anim != null)
                {
                    modelMgr.queueAnimation(anim);
                }
            }
        }
    }

    /// <summary>
    /// A bow in the primary hand has its own draw animation; every other loadout reuses the sheath
    /// animation name for drawing.
    /// </summary>
    string getUnsheathAnim()
    {
        if (itemInstancePrimary != null && itemInstancePrimary.item.isBow())
        {
            return ModelMgr.ANIM_UNSHEATH_BOW;
        }
        return getSheathAnim();
    }

    /// <summary>
    /// Chooses by loadout: a weapon in the secondary hand or a bow in the primary gives the dual
    /// animation, and any other primary item gives the primary one. Nothing in the primary and no
    /// weapon in the secondary gives null.
    /// </summary>
    string getSheathAnim()
    {
        if (itemInstanceSecondary != null && itemInstanceSecondary.item.isWeaponAny())
        {
            return ModelMgr.ANIM_SHEATH_DUAL;
        }
        else
        {
            if (itemInstancePrimary != null)
            {
                if (itemInstancePrimary.item.isBow())
                {
                    return ModelMgr.ANIM_SHEATH_DUAL;
                }
                return ModelMgr.ANIM_SHEATH_PRIMARY;
            }
        }
        return null;
    }

    /// <summary>
    /// Periodic tick; a dead player does nothing. Health regenerates only out of combat, and
    /// weapons are drawn or sheathed only out of combat while standing still. Mana regenerates even
    /// in combat. Effects tick before calcDerivedStats, so this tick's stats include them, and then
    /// the quest manager ticks. Always returns true.
    /// </summary>
    public override bool onTick()
    {
        if (isDead)
            return true;

        // if the character is going to do anything, do it now
        // like apply effects for spells, attacks, healing, etc
        if (!isInCombat())
        {
            regenHealthPercent(calcRegenPercent());
            if (currentMoveSpeed == 0)
            {
                updateWeaponSheathState();
            }
        }
        regenManaPercent(calcRegenPercent());
        tickEffectGroups();
        calcDerivedStats();
        questMgr.onTick();
        return true;
    }

    /// <summary>
    /// The overloads route messages to the GUI message box, with optional display time and line
    /// count.
    /// </summary>
    public override void onGameMessage(string s)
    {
        guiGame.guiMessageGame.ShowMessage(s);
    }

    public override void onGameMessage(string s, float displayTime)
    {
        guiGame.guiMessageGame.ShowMessage(s, displayTime);
    }

    public void onGameMessage(string s, float displayTime, int numLines)
    {
        guiGame.guiMessageGame.ShowMessage(s, displayTime, numLines);
    }

    /// <summary>
    /// Picks this frame's body animation. In first person outside riding it only walks or idles.
    /// Otherwise a bow first gets its own weapon animation. The body then takes the first match
    /// among vertical, forward, backward, turning and standing, and standing splits into climbing,
    /// falling, swimming, ready and idle.
    /// </summary>
    void updateAnimation()
    {
        if (PlayerOptions.camStyle == PlayerOptions.CAM_STYLE_FIRST && moveState != ActorPlayer.STATE_RIDING)
        {
            if (currentMoveSpeed > 0.0f)
                modelMgr.queueAnimation(ModelMgr.ANIM_WALK);
            else
                modelMgr.queueAnimation(ModelMgr.ANIM_IDLE);
            return;
        }

        if (isUsingBow())
        {
            // if moving don't play any looping anims
            if (currentMoveSpeed != 0)
            {
                // A moving bow, or an idle bow without auto attack, crossfades to idle over 0.3
                // seconds and stops its other clips; with auto attack it fades to the ready pose
                // over one second.
                modelMgr.getObjPrimaryWeapon().animation.CrossFade(ModelMgr.ANIM_IDLE, 0.3f, PlayMode.StopAll);
            }
            else if (isAutoAttack)
            {
                modelMgr.getObjPrimaryWeapon().animation.CrossFade(ModelMgr.ANIM_READY_DEFAULT, 1.0f);
            }
            else
            {
                modelMgr.getObjPrimaryWeapon().animation.CrossFade(ModelMgr.ANIM_IDLE, 0.3f, PlayMode.StopAll);
            }
        }

        // Any vertical speed, up or down, plays moveVerticalAnim and skips every horizontal case.
        if (currentVerticalSpeed != 0) // climbing or falling
        {
            modelMgr.queueAnimation(moveVerticalAnim);
        }
        else if (currentMoveSpeed > 0.0f)
        {
            // In the normal state a speed of 1.5 walks and 3.0 runs. Swimming uses the swim
            // animation, and stealth, levitation and riding use walkAnim.
            if (moveState == STATE_NORMAL)
            {
                if (currentMoveSpeed <= RUN_THRESHOLD)
                    modelMgr.queueAnimation(walkAnim, 0.35f);
                else
                    modelMgr.queueAnimation(runAnim, 0.35f);
            }
            else if (moveState == STATE_SWIMMING)
                modelMgr.queueAnimation(ModelMgr.ANIM_SWIM, 0.2f);
            else
                modelMgr.queueAnimation(walkAnim, 0.2f);
        }
        else
        {
            // Negative speed means moving backward. Turning in place also uses the backward
            // animation, with 1.5 as the second argument.
            if (currentMoveSpeed < 0.0f)
            {
                if (isAutoAttack)
                    modelMgr.queueAnimation(moveBackAnim, 0.1f);
                else
                    modelMgr.queueAnimation(moveBackAnim);
            }
            else if (currentTurnSpeed != 0.0f)
            {
                modelMgr.queueAnimation(moveBackAnim, 1.5f);
            }
            else
            {
                if (heightAboveGround > 2.5f) // airborne
                {
                    // Airborne with vertical movement: on a climb, standing still shows the climb
                    // idle once the climbable has aligned the player, and the plain idle before
                    // that or with no climbable. Other vertical animations keep playing.
                    if (enableVerticalMove)
                    {
                        if (moveVerticalAnim == ModelMgr.ANIM_CLIMB)
                        {
                            if (climbable != null)
                            {
                                if (climbable.playerHasAligned)
                                {
                                    modelMgr.queueAnimation(ModelMgr.ANIM_CLIMB_IDLE);
                                }
                                else
                                {
                                    modelMgr.queueAnimation(idleAnim);
                                }
                            }
                            else
                            {
                                modelMgr.queueAnimation(idleAnim);
                            }
                        }
                        else
                        {
                            modelMgr.queueAnimation(moveVerticalAnim);
                        }
                    }
                    else if (worldNode != null && !grounded)
                    {
                        // Airborne, without vertical movement and not grounded: a water plane
                        // below shows swimming, and anything else shows falling.
                        if (worldNode.layer == TagInfo.LAYER_WATER_PLANE)
                            modelMgr.queueAnimation(ModelMgr.ANIM_SWIM);
                        else
                            modelMgr.queueAnimation(ModelMgr.ANIM_FALL);
                    }
                    else
                    {
                        modelMgr.queueAnimation(idleAnim);
                    }
                }
                else if (isAutoAttack)
                {
                    // On the ground and at rest, auto attack or weapons in hand show the ready
                    // pose.
                    modelMgr.queueAnimation(readyAnim);
                }
                else if (modelMgr.weaponsInHand)
                {
                    modelMgr.queueAnimation(readyAnim);
                }
                else
                {
                    modelMgr.queueAnimation(idleAnim);
                }
            }
        }
    }

    /// <summary>
    /// With autoSwing on this flips auto attack; with it off it only ever turns auto attack on.
    /// Turning it on can delay the first swing, warns when the current target is out of range or
    /// too close, and draws weapons.
    /// </summary>
    public void toggleAttack()
    {
        if (PlayerOptions.autoSwing)
        {
            isAutoAttack = !isAutoAttack;
        }
        else
        {
            isAutoAttack = true;
        }

        modelMgr.onToggleAttackMode(isAutoAttack);
        if (isAutoAttack)
        {
            // Applies only when weapons are sheathed and a primary item is equipped: the primary
            // swing waits at least 1 second, and the off hand waits 1.5 when dual wielding.
            if (!modelMgr.weaponsInHand && itemInstancePrimary != null)
            {
                // add a small delay to the attack to make sure it doesn't attack
                // another beat when entering melee
                attackTimer.setMinDelayFromNow(1.0f);
                if (isDualWielding())
                    attackTimerSecondary.setMinDelayFromNow(1.5f);
            }
            if (targetInfo != null)
            {
                float currentDist = Vector3.Distance(targetInfo.t.position, myTransform.position);
                float attackRange = getCurrentAtt(ATT_ATTACK_RANGE);
                // The minimum range is 16% of the attack range. The unarmed 4.5 gives 0.72, so a
                // target nearer than that is reported as too close.
                float minAttackRange = attackRange * 0.16f;
                if (currentDist > attackRange)
                {
                    onGameMessage("Your target is out of range.");
                }
                else if (currentDist < minAttackRange)
                {
                    onGameMessage("Your target is too close.");
                }
            }
            updateWeaponSheathState();
        }
    }

    /// <summary>
    /// Turns auto attack off and tells the model, without touching the weapons; onTick sheathes
    /// them later once conditions allow.
    /// </summary>
    private void setAutoAttackOff()
    {
        isAutoAttack = false;
        modelMgr.onToggleAttackMode(isAutoAttack);
    }

    /// <summary>
    /// Duplicates are ignored, so each TargetInfo appears once under Contains equality.
    /// </summary>
    public void addTarget(TargetInfo info)
    {
        if (!listTargets.Contains(info))
        {
            listTargets.Add(info);
        }
    }

    /// <summary>
    /// When the removed entry is the current target, the no-target message goes out before the
    /// entry leaves the list.
    /// </summary>
    public void removeTarget(TargetInfo info)
    {
        if (targetInfo == info)
        {  // we removed the  target !
            onNoTarget();
        }
        listTargets.Remove(info);
    }

    public void clearTargets()
    {
        listTargets.Clear();
    }

    /// <summary>
    /// Path for automatic selection: the player neither faces the target nor starts auto attack.
    /// </summary>
    void onTarget(TargetInfo info)
    {
        onTarget(info, false);
    }

    /// <summary>
    /// Makes info the current target and caches whether it is an enemy. When the player picked it
    /// directly, the player faces it, except a dead NPC; a living hostile aggro NPC also turns auto
    /// attack on. The GameMgr object is then told the target's game object.
    /// </summary>
    void onTarget(TargetInfo info, bool playerTouched)
    {
        targetInfo = info;
        isTargetEnemy = targetInfo.isEnemy(this);

        if (playerTouched)
        {
            if (targetInfo.isAggroNPC() && isTargetEnemy)
            {
                if (!targetInfo.actor.isDead)
                    faceTarget();
                if (!isAutoAttack)
                    toggleAttack();
            }
            else if (targetInfo.isNPC())
            {
                if (!targetInfo.actor.isDead)
                    faceTarget();
            }
            else
            {  // Center the camera
                faceTarget();
            }
        }

        gameMgr.SendMessage(MSG_ON_TARGET, info.obj);
    }

    public void onNoTarget()
    {
        targetInfo = null;
        gameMgr.SendMessage(MSG_ON_NO_TARGET);
        isTargetEnemy = false;
    }

    void updateAutoTarget()
    {
        // A cutscene that does not allow targeting clears the target and auto attack every frame.
        if (StateMgr.instance.cutSceneActive && CutScene.activeCutScene != null && !CutScene.activeCutScene.allowTargeting)
        {
            onNoTarget();
            setAutoAttackOff();
            return;
        }
        // Keeps the current target and refreshes isTargetEnemy unless one of these holds: its
        // transform is gone, it is beyond maxTargetRange, or it is out of sight and either beyond
        // 3 units or a pet. It is also dropped when combat holds a target that is neither an aggro
        // NPC nor a zone entrance, or when the player is riding and the target is ridable. Any of
        // these drops it, and a new one is picked below.
        if (targetInfo != null)
        {
            if (targetInfo.t == null)
            {
                onNoTarget();
            }
            else
            {
                if (Vector3.Distance(myTransform.position, targetInfo.t.position) > targetInfo.maxTargetRange)
                {
                    onNoTarget();
                }
                else if (!isVisibleToMe(targetInfo.t))
                {
                    if (Vector3.Distance(myTransform.position, targetInfo.t.position) > 3.0f || targetInfo.isPet)
                    {
                        onNoTarget();
                    }
                    else
                    {
                        isTargetEnemy = targetInfo.isEnemy(this);
                        return;
                    }
                }
                else if (isInCombat() && !targetInfo.isAggroNPC() && !targetInfo.isZoneEntrance())
                {
                    onNoTarget();
                }
                else if (moveState == STATE_RIDING &&
                        targetInfo.isRidable())
                {  // while riding don't get the ride target unless by manual target selection
                    onNoTarget();
                }
                else
                {
                    isTargetEnemy = targetInfo.isEnemy(this);
                    return;
                }
            }
        }

        //
        // only reach this code if we lose our current target
        //
        targetInfo = findBestTarget();
        if (targetInfo != null)
        {
            onTarget(targetInfo);

            // A hostile aggro NPC turns auto attack on, but only in the normal move state. Once
            // auto attack is on, the player snaps to face a visible target on the horizontal
            // plane. Any other target turns auto attack off.
            if (targetInfo.isAggroNPC() && targetInfo.isEnemy(this))
            {
                if (!isAutoAttack)
                {
                    // we don't toggle attack unless outside the bounds
                    // of standard legal combat
                    if (moveState == STATE_NORMAL)
                    {
                        toggleAttack();
                    }
                }
                if (isAutoAttack)
                {
                    if (isVisibleToMe(targetInfo.t))
                    {
                        Vector3 distTo = targetInfo.t.position - myTransform.position;
                        distTo.y = 0;
                        Quaternion look = Quaternion.LookRotation(distTo);
                        myTransform.rotation = look;
                    }
                }
            }
            else
            {
                setAutoAttackOff();
            }
        }
        else
        {
            setAutoAttackOff();
        }
    }

    // return true if we've hit something
    public bool FindTargetAtScreenPos(Vector2 screenTouchPos)
    {
        // Selects the target under a screen touch. A ray from the main camera is tested against
        // each non-player target's own collider up to 25 units. The first living, eligible target
        // in list order wins, not the nearest; a corpse is used only when nothing else was hit.
        // Returns false while paused, while dead, or on a miss.
        if (stateMgr.isPaused || isDead)
            return false;

        Ray ray = Camera.main.ScreenPointToRay(screenTouchPos);

        RaycastHit hit;
        TargetInfo corpseTargetInfo = null;

        foreach (TargetInfo info in listTargets)
        {
            if (!info.isPlayer())
            {  
                if (info.myCollider.Raycast(ray, out hit, 25.0f))
                {
                    // Range is measured from the player, not from the camera.
                    if (Vector3.Distance(myTransform.position, info.t.position) > info.maxTargetRange)
                        continue;
                    // In combat, touch can pick only aggro NPCs and zone entrances.
                    if (isInCombat() && !info.isAggroNPC() && !info.isZoneEntrance())
                        continue;

                    // select corpses
                    if (info.isNPC() && info.actor.isDead)  // only if there's not a better target
                    {
                        // Later corpse hits overwrite earlier ones, so the last corpse in list
                        // order is kept.
                        corpseTargetInfo = info;
                        continue;
                    }                                       // else select this one
                    // PlayOneShot leaves any footstep clip on the same source playing.
                    StateMgr.instance.player.audioSrc.PlayOneShot(StateMgr.instance.soundTarget);
                    // Switching to a different object sends the no-target message first, so
                    // listeners see the old target cleared before the new one arrives; re-picking
                    // the same object skips that.
                    if (targetInfo != null)
                    {
                        if (info.obj != targetInfo.obj)
                            onNoTarget();

                        onTarget(info, true);
                        return true;
                    }
                    onTarget(info, true);
                    return true;
                }
            }
        }

        if (corpseTargetInfo != null)
        {
            if (targetInfo != null)
            {
                if (corpseTargetInfo.obj != targetInfo.obj)
                    onNoTarget();

                onTarget(corpseTargetInfo, true);
                return true;
            }
            onTarget(corpseTargetInfo, true);
            return true;
        }

        return false;
    }

    /// <summary>
    /// Picks the nearest eligible target and prefers any aggro NPC over all others. An eligible
    /// target is not the player, is an aggro NPC if the player is in combat, and is not ridable
    /// while riding. It must be within its maxTargetRange and either visible or, for non-pets,
    /// within 3 units. No world wall may lie between raised points unless it is closer than 4
    /// units. Returns null when nothing qualifies.
    /// </summary>
    TargetInfo findBestTarget()
    {
        bool inCombat = isInCombat();

        TargetInfo nextCombatTarget = null;
        TargetInfo nextNonAggroTarget = null;

        Vector3 myPos = myTransform.position;

        // The starting distances exceed any range, so the first eligible target of each kind
        // always takes the slot.
        float closestDistCombat = 999999;
        float closestDistNonAggro = 999999;

        foreach (TargetInfo info in listTargets)
        {
            if (info.obj == gameObject) // don't target yourself
                continue;

            if (inCombat)
            {
                if (!info.isAggroNPC())
                    continue;
            }
            if (moveState == STATE_RIDING &&
                    info.isRidable())
            {  // while riding don't get the ride target unless by manual target selection
                continue;
            }

            // if it's in range
            float targetDist = Vector3.Distance(myPos, info.t.position);
            if (targetDist < info.maxTargetRange)
            {
                if (isVisibleToMe(info.t) || (targetDist < 3.0f && !info.isPet))	// is it visible
                {
                    Vector3 targetPos = info.t.position;
                    Vector3 startPos = myTransform.position;

                    // nudge up
                    targetPos.y += 2.0f;
                    // Both ends are raised 2 units so the wall ray runs above the ground.
                    startPos.y += 2.0f;

                    Vector3 aim = targetPos - startPos;
                    targetRay.origin = startPos;
                    targetRay.direction = aim.normalized;
                    // The ray stops 0.05 short of the target distance, and a target under 4 units
                    // skips the wall test entirely.
                    if (targetDist < 4.0f ||
                        !Physics.Raycast(targetRay, targetDist - 0.05f, worldLayerMask))	// and there's no wall in the way
                    {
                        if (info.isAggroNPC())
                        {
                            if (targetDist < closestDistCombat)
                            {
                                nextCombatTarget = info;
                                closestDistCombat = targetDist;
                            }
                        }
                        else
                        {
                            if (targetDist < closestDistNonAggro)
                            {
                                closestDistNonAggro = targetDist;
                                nextNonAggroTarget = info;
                            }
                        }
                    }
                }
            }
        }
        // Any aggro NPC found wins over a nearer non-aggro target, for example an aggro NPC at 10
        // units over another target at 2.
        if (nextCombatTarget != null)
            return nextCombatTarget;

        return nextNonAggroTarget;
    }


    /// <summary>
    /// Marks the player dead, records the killer, plays the death on the model and tells GameMgr.
    /// It cancels the current action and progress bar, and names the killer when one is known.
    /// After this, Update and onTick do nothing beyond hiding the GUI.
    /// </summary>
    public override void onDeath(ActorBase srcActor)
    {
        isDead = true;
        actorThatKilledMe = srcActor;
        modelMgr.onDeath();
        gameMgr.SendMessage(MSG_ON_PLAYER_DEATH);
        actionInfo.onCancel();
        guiGame.guiProgress.CancelProgress();

        if (srcActor != null)
        {
            guiGame.guiMessageGame.ShowMessage("You were killed by: " + srcActor.name);
        }
    }

    public bool isTargeting(GameObject obj)
    {
        if (targetInfo != null && targetInfo.obj == obj)
            return true;
        return false;
    }

    public override bool isPlayer()
    {
        return true;
    }

    public override bool isPlayerControlled()
    {
        return true;
    }

    /// <summary>
    /// Writes the whole character in a fixed order that loadFromStream reads back field by field,
    /// so any change here needs the matching change there, or existing saves are misread.
    /// </summary>
    public void saveToStream(FileWriteStream stm)
    {
        stm.writeString(charName);
        stm.writeString(gender);
        stm.writeString(charRace);
        stm.writeString(charClass);
        stm.writeString(baseModel);
        stm.writeString(baseHead);
        stm.writeString(baseSkin);
        stm.writeString(hairMatName);
        stm.writeString(hairStyle);
        stm.writeInt(modelDataInt);

        stm.writeInt(currentHealth);
        stm.writeInt(currentMana);
        // All NUM_ATT base values first, then all NUM_ATT modifier values, as floats.
        for (int i = 0; i < NUM_ATT; i++)
            stm.writeFloat(attBase[i]);
        for (int i = 0; i < NUM_ATT; i++)
            stm.writeFloat(attMod[i]);
        stm.writeInt(level);
        stm.writeInt(xp);
        stm.writeInt(attPointsToSpend);

        // Riding and swimming are saved as the normal state, so a loaded player starts on foot and
        // not swimming.
        if (moveState == STATE_RIDING || moveState == STATE_SWIMMING)
            stm.writeInt(STATE_NORMAL);
        else
            stm.writeInt(moveState);

        stm.writeInt(listHenchman.Count);
        foreach (string id in listHenchman)
        {
            stm.writeString(id);
        }
        factionMgr.saveToStream(stm);

        abilityMgr.saveToStream(stm);

        // One block per stack group; every group is written, even an empty one.
        for (int i = 0; i < TOTAL_ALL_STACK_GROUPS; i++)
            effectGroup[i].saveToStream(stm);

        inventory.saveToStream(stm);
        questMgr.saveToStream(stm);
        achievementMgr.saveToStream(stm);
        craftingMgr.saveToStream(stm);
        // loadFromStream reads this field into mountObjName, and the horse of that name remounts.
        if (ridable == null)
            stm.writeString(string.Empty);
        else
            stm.writeString(ridable.gameObject.name);

        // Each link writes its type, and its id only when the type is not PLAYER_ACTION_NONE.
        // loadFromStream mirrors this, so the stream stays aligned.
        for (int i = 0; i < NUM_ACTION_LINKS; i++)
        {
            stm.writeInt(actionLinks[i].actionType);
            if (actionLinks[i].actionType != PlayerAction.PLAYER_ACTION_NONE)
                stm.writeString(actionLinks[i].actionId);
        }

        // With no GUI a 0 is written in its place, so the record length does not change.
        if (guiGame != null)
            stm.writeInt(guiGame.currentActionLinkOffset);
        else
            stm.writeInt(0);
    }

    /// <summary>
    /// Reads a save written by saveToStream, in the same order, into objects that PreLoadGame
    /// created, and passes version to the sub-readers that take it. The move state goes into
    /// loadedMoveState for PostLoadGame to apply. guiGame must already be set, because the final
    /// action bar offset is written into it.
    /// </summary>
    public void loadFromStream(int version, FileReadStream stm)
    {
        charName = stm.readString();
        // Same test build trigger as initForNewGame.
        if (charName == "cmtest")
        {
            GuiOverlayAbilityGroups.testBuild = true;
        }
        gender = stm.readString();
        charRace = stm.readString();
        charClass = stm.readString();
        baseModel = stm.readString();
        baseHead = stm.readString();
        baseSkin = stm.readString();
        hairMatName = stm.readString();
        hairStyle = stm.readString();
        modelDataInt = stm.readInt();
        currentHealth = stm.readInt();
        currentMana = stm.readInt();
        for (int i = 0; i < NUM_ATT; i++)
            attBase[i] = stm.readFloat();
        for (int i = 0; i < NUM_ATT; i++)
            attMod[i] = stm.readFloat();
        level = stm.readInt();
        xp = stm.readInt();
        attPointsToSpend = stm.readInt();
        loadedMoveState = stm.readInt();
        // The list is cleared first, so ids left over from a previous game are not kept.
        listHenchman.Clear();
        int num = stm.readInt();
        for (int i = 0; i < num; i++)
        {
            listHenchman.Add(stm.readString());
        }
        factionMgr.loadFromStream(stm);

        abilityMgr.loadFromStream(version, stm);

        for (int i = 0; i < TOTAL_ALL_STACK_GROUPS; i++)
            effectGroup[i].loadFromStream(stm);

        inventory.loadFromStream(version, stm);
        // Derived stats are recomputed once the equipment is back, before the quest, achievement
        // and crafting data are read.
        calcDerivedStats();
        questMgr.loadFromStream(stm);
        achievementMgr.loadFromStream(stm);
        craftingMgr.loadFromStream(version, stm); ;
        mountObjName = stm.readString();

        // A link saved as NONE is cleared, so it does not keep earlier data.
        for (int i = 0; i < NUM_ACTION_LINKS; i++)
        {
            int actionType = stm.readInt();
            if (actionType != PlayerAction.PLAYER_ACTION_NONE)
            {
                string actionId = stm.readString();
                actionLinks[i].SetData(actionType, actionId);
            }
            else
            {
                actionLinks[i].ClearData();
            }
        }
        guiGame.currentActionLinkOffset = stm.readInt();
    }

    /// <summary>
    /// Updates the model after an equipment slot changes. Armor slots change the material, model
    /// slots rebuild the model and recompute runAnim, and the chest slot also sets the armored
    /// flag. Does nothing until PostLoadGame has created modelMgr.
    /// </summary>
    public override void onEquippedSlotChange(int slotId)
    {
        if (modelMgr == null)
            return;
        if (inventory.isArmorSlot(slotId))
        {
            modelMgr.updatePlayerMaterial(slotId);
        }
        else if (inventory.isModelSlot(slotId))
        {
            modelMgr.updateModel(slotId);
            runAnim = getRunAnim();
        }

        if (slotId == Item.EQUIP_SLOT_CHEST)
        {
            if (inventory.slot[slotId].isEmpty)
            {
                modelMgr.getModelEventMgr().isArmored = false;
            }
            else
            {
                Item item = inventory.slot[slotId].itemInstance.item;

                // Only heavy and medium armor set the flag; any other chest item, or an empty
                // chest, clears it.
                if (item.itemType == Item.ITEM_TYPE_HEAVY_ARMOR || item.itemType == Item.ITEM_TYPE_MEDIUM_ARMOR)
                {
                    modelMgr.getModelEventMgr().isArmored = true;
                }
                else
                {
                    modelMgr.getModelEventMgr().isArmored = false;
                }
            }
        }
    }

    /// <summary>
    /// Applies a newly equipped item. A primary or secondary item sets that hand's attack speed,
    /// power and range, and defense is recomputed from all slots. With applyEffects, the item's
    /// effect group is emptied and refilled with the item's effects and its rune's, each at power
    /// level 1 with infinite duration. Derived stats and the attack timers are then refreshed.
    /// </summary>
    public override void onEquipItemInstance(ItemInstance itemInstance, bool applyEffects)
    {
        Item item = itemInstance.item;

        Debug.Log("EquipItemInstance: " + item.name + " iconId: " + item.iconId);

        if (item.slot == Item.EQUIP_SLOT_PRIMARY)
        {
            itemInstancePrimary = itemInstance;
            setBaseAtt(ATT_ATTACK_SPEED, item.weaponSpeed);
            setBaseAtt(ATT_ATTACK_POWER, item.power);
            // Range is baseRange plus the item's range, so a weapon with range 1 reaches 3.5.
            setBaseAtt(ATT_ATTACK_RANGE, baseRange + item.range);
        }
        else if (item.slot == Item.EQUIP_SLOT_SECONDARY)
        {
            itemInstanceSecondary = itemInstance;
            setBaseAtt(ATT_ATTACK_SPEED_SH, item.weaponSpeed);
            setBaseAtt(ATT_ATTACK_POWER_SH, item.power);
            setBaseAtt(ATT_ATTACK_RANGE_SH, baseRange + item.range);
        }

        calcBaseDefense();

        if (applyEffects)
        {
            ActorEffectGroup eg = getEffectGroup(item);
            // Emptying the group first means refilling it never stacks the same effects twice.
            eg.removeAll();
            if (item.effectList.Count > 0)
            {
                foreach (string effId in item.effectList)
                {
                    Effect effect = gameData.getEffect(effId);
                    ActorEffect ae = eg.addEffect(null, Ability.APPLY_DEFAULT, effect, 1, ActorEffect.DURATION_INFINITE);
                    ae.apply(this, Ability.generateEffectPower(1, effect));
                }
            }
            if (itemInstance.runeItemId != string.Empty)
            {
                Item runeItem = gameData.getItem(itemInstance.runeItemId);
                foreach (string effId in runeItem.effectList)
                {
                    Effect effect = gameData.getEffect(effId);
                    ActorEffect ae = eg.addEffect(null, Ability.APPLY_DEFAULT, effect, 1, ActorEffect.DURATION_INFINITE);
                    ae.apply(this, Ability.generateEffectPower(1, effect));
                }
            }
        }

        calcDerivedStats();
        attackTimer.resetAll();
    }

    /// <summary>
    /// Reverses onEquipItemInstance for one hand. The primary returns to speed 2, power 1 and range
    /// 4.5, and the secondary to speed 2 with zero power and range. Defense is recomputed and the
    /// item's effect group emptied, which also drops the rune effects added to it.
    /// </summary>
    public override void onUnequipItemInstance(ItemInstance itemInstance)
    {
        Debug.Log("UnequipItemInstance: " + itemInstance.item.name);
        if (itemInstance.item.slot == Item.EQUIP_SLOT_PRIMARY)
        {
            itemInstancePrimary = null;
            setBaseAtt(ATT_ATTACK_SPEED, 2.0f);
            setBaseAtt(ATT_ATTACK_POWER, 1.0f);
            setBaseAtt(ATT_ATTACK_RANGE, baseRange + 2);
        }
        else if (itemInstance.item.slot == Item.EQUIP_SLOT_SECONDARY)
        {
            itemInstanceSecondary = null;
            setBaseAtt(ATT_ATTACK_SPEED_SH, 2.0f);
            setBaseAtt(ATT_ATTACK_POWER_SH, 0);
            setBaseAtt(ATT_ATTACK_RANGE_SH, 0);
        }

        calcBaseDefense();

        ActorEffectGroup eg = getEffectGroup(itemInstance.item);
        eg.removeAll();
        calcDerivedStats();
        attackTimer.resetAll();
    }

    /// <summary>
    /// Run animation by loadout. A primary with a torch or shield in the secondary, or a drawn bow,
    /// gives the one-hand run. Drawn dual weapons give the dual run, and a single drawn weapon
    /// gives the armed run. Sheathed weapons or no primary give the normal run.
    /// </summary>
    public override string getRunAnim()
    {
        if (itemInstanceSecondary != null && itemInstancePrimary != null)
        {
            if (itemInstanceSecondary.item.isTorch() || itemInstanceSecondary.item.isShield())
            {
                return ModelMgr.ANIM_RUN_1HAND;
            }
            else if (modelMgr.weaponsInHand)
            {
                if (itemInstancePrimary.item.isBow())
                {
                    return ModelMgr.ANIM_RUN_1HAND;
                }
                else
                {
                    return ModelMgr.ANIM_RUN_DUAL;
                }
            }
            else
            {
                return ModelMgr.ANIM_RUN_NORMAL;
            }
        }
        else if (itemInstancePrimary != null)
        {
            if (modelMgr.weaponsInHand)
            {
                if (itemInstancePrimary.item.isBow())
                {
                    return ModelMgr.ANIM_RUN_1HAND;
                }
                else
                {
                    return ModelMgr.ANIM_RUN;
                }
            }
            else
            {
                return ModelMgr.ANIM_RUN_NORMAL;
            }
        }
        else
        {
            return ModelMgr.ANIM_RUN_NORMAL;
        }
    }

    void calcBaseDefense()
    {
        int defense = 0;

        // Sums the power of every armor and shield in the slots below EQUIP_SLOT_NONE, which this
        // loop uses as the equipment slot count.
        for (int i = 0; i < Item.EQUIP_SLOT_NONE; i++)
        {
            if (!inventory.slot[i].isEmpty)
            {
                Item item = inventory.slot[i].itemInstance.item;
                if (item.isArmor())
                {
                    defense += item.power;
                }
                else if (item.isShield())
                {  // incorrect use of power, but ok..
                    defense += item.power;
                }
            }
        }

        setBaseAtt(ATT_DEFENSE, defense);
    }

    public void setStealth(bool b)
    {
    }

    /// <summary>
    /// Clears every link whose isValid returns false.
    /// </summary>
    public void verifyActionLinks()
    {
        for (int i = 0; i < NUM_ACTION_LINKS; i++)
        {
            if (!actionLinks[i].isValid())
            {
                actionLinks[i].ClearData();
            }
        }
    }

    /// <summary>
    /// Equips the current action's item by swapping its inventory slot with the item's equipment
    /// slot. Nothing happens if the item is not found or already sits in that slot.
    /// </summary>
    public void onActionEquip()
    {
        Item item = actionInfo.item;
        int slot = inventory.findItem(item);

        if (slot < 0) // item not found
            return;

        if (item.slot == slot)
            return;

        inventory.swapItemSlots(item.slot, slot);
    }
    public override void onActionUseItem()
    {
        guiGame.updatePlayerStatus();
        guiGame.updateVisiblePlayerActionQuantityText();
    }
    public override void onActionAbility()
    {
        guiGame.updatePlayerStatus();
    }

    /// <summary>
    /// Starts crafting: records the recipe as the current action and plays the working animation
    /// for a cooking fire, or the craft animation otherwise. Both are stretched to DELAY_CRAFT, and
    /// the move restore is scheduled after the same delay.
    /// </summary>
    public void onBeginCraft(string recipeId)
    {
        Recipe recipe = gameData.getRecipe(recipeId);
        actionInfo.setActionInfo(recipe);
        if (recipe.craftStation == Recipe.CRAFT_STATION_TYPE_COOKING_FIRE)
        {
            modelMgr.configAnimationTime(ModelMgr.ANIM_WORKING, ActorBase.DELAY_CRAFT);
            modelMgr.queueAnimation(ModelMgr.ANIM_WORKING);
            setDelayMoveRestore(ActorBase.DELAY_CRAFT);
        }
        else
        {
            modelMgr.configAnimationTime(ModelMgr.ANIM_CRAFT, ActorBase.DELAY_CRAFT);
            modelMgr.queueAnimation(ModelMgr.ANIM_CRAFT);
            setDelayMoveRestore(ActorBase.DELAY_CRAFT);
        }
    }

    public override void onActionCraft()
    {
        guiGame.updatePlayerStatus();
    }

    /// <summary>
    /// Rangers may not use short or long blades in the secondary slot; everything else goes through
    /// canUseItemType.
    /// </summary>
    public bool canUseItem(Item item)
    {
        if (item.slot == Item.EQUIP_SLOT_SECONDARY)
        {
            if (item.itemType == Item.ITEM_TYPE_SHORT_BLADE ||
                item.itemType == Item.ITEM_TYPE_LONG_BLADE)
            {
                if (charClass == "CC3_ranger")
                    return false;
            }
        }
        return canUseItemType(item.itemType);
    }

    /// <summary>
    /// Types up to ITEM_TYPE_SIMPLE_WEAPON are open to everyone. A higher type needs an active
    /// EFFECT_ALLOW_ITEM_TYPE effect whose data equals the type, found in the stack groups from
    /// LAST_ABILITY_STACK_UPDATE to the end.
    /// </summary>
    public bool canUseItemType(int type)
    {
        if (type <= Item.ITEM_TYPE_SIMPLE_WEAPON)
            return true;

        for (int i = LAST_ABILITY_STACK_UPDATE; i < TOTAL_ALL_STACK_GROUPS; i++)
        {
            if (effectGroup[i].hasEffects)
            {
                foreach (ActorEffect ae in effectGroup[i].effects)
                {
                    if (ae.effect.type == Effect.EFFECT_ALLOW_ITEM_TYPE && ae.effect.effectDataInt == type)
                        return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Decides whether using an ability counts as a crime. Outlaws and uses with no target never
    /// do. Otherwise a lawful NPC must be within its own aggroRange of the player. Then a
    /// lock-picking effect on a lootable chest or zone entrance is a crime, and so is a
    /// non-friendly ability on a living, non-aggro, lawful or neutral NPC.
    /// </summary>
    public bool isCommittingCrime(AbilityInstance ai)
    {
        // outlaws get off scot free
        if (factionMgr.currentAlignment == Faction.ALIGN_OUTLAW)
            return false;

        if (targetInfo == null)
        {
            return false;
        }
        bool lawsApply = false;

        // check for police in the area
        foreach (ActorNPC npc in StateMgr.instance.npcListAll)
        {
            if (npc.faction.alignment == Faction.ALIGN_LAWFUL &&
                Vector3.Distance(npc.myTransform.position, myTransform.position) < npc.aggroRange)
            {
                lawsApply = true;
            }
        }

        if (!lawsApply)
        {
            return false;
        }

        // canned cases
        if (targetInfo.isLootableChest() || targetInfo.isZoneEntrance())
        {
            // A chest or entrance with no lock-pick effect falls through to the NPC check below.
            foreach (string effId in ai.ability.effectList)
            {
                Effect effect = gameData.getEffect(effId);
                if (effect.type == Effect.EFFECT_PICK_LOCK)
                    return true;
            }
        }

        // attacking lawful NPCs
        if (!ai.ability.isFriendly() && targetInfo.isNPC())
        {
            // Dead targets and aggro NPCs are not protected, so using an ability on them returns
            // false even with lawful NPCs nearby.
            if (targetInfo.actor.isDead || targetInfo.isAggroNPC())
                return false;
            // do the faction align check
            if (targetInfo.actor.asNPC().faction.alignment == Faction.ALIGN_LAWFUL ||
                targetInfo.actor.asNPC().faction.alignment == Faction.ALIGN_NEUTRAL)
                return true;
        }
        return false;
    }

    /// <summary>
    /// Passes each equip link that holds a melee weapon to the GUI handler in bar order, refreshing
    /// status after each; autoEquipRanged does the same for bows.
    /// </summary>
    public void autoEquipMelee()
    {
        for (int i = 0; i < NUM_ACTION_LINKS; i++)
        {
            if (actionLinks[i].actionType == PlayerAction.PLAYER_ACTION_ITEM_EQUIP
                && actionLinks[i].item.isMeleeWeapon())
            {
                guiGame.getGuiOverlayGameHandler().onEquipLink(actionLinks[i].item);
                guiGame.updatePlayerStatus();
            }
        }
    }

    public void autoEquipRanged()
    {
        for (int i = 0; i < NUM_ACTION_LINKS; i++)
        {
            if (actionLinks[i].actionType == PlayerAction.PLAYER_ACTION_ITEM_EQUIP &&
                actionLinks[i].item.isBow())
            {
                guiGame.getGuiOverlayGameHandler().onEquipLink(actionLinks[i].item);
                guiGame.updatePlayerStatus();
            }

        }
    }

    /// <summary>
    /// Amounts under 1 are ignored. Otherwise XP is added and shown, then levelUp runs one step at
    /// a time until the level the table gives is reached, with a notice per level. XP never lowers
    /// the level: at level 2, a gain that reaches levelTable[4] calls levelUp twice.
    /// </summary>
    public void addXP(int amount)
    {
        if (amount < 1)
            return;

        xp += amount;
        guiGame.notifyPlayerXP(amount);
        int levelToBe = calcLevel();
        if (level < levelToBe)
        {
            while (level != levelToBe)
            {
                levelUp();
                guiGame.notifyLevelUp();
            }
        }
    }

    /// <summary>
    /// Each level grants one attribute point and one ability point, recomputes stats and refills
    /// health but not mana, then plays the level-up particles at the feet.
    /// </summary>
    void levelUp()
    {
        level++;
        attPointsToSpend++;
        abilityMgr.pointsToSpend++;
        calcDerivedStats();
        currentHealth = maxHealth;
        ParticleSystemMgr.createParticleSystem("LevelUp", modelMgr.getMountPoint(ModelMgr.MOUNT_FEET));
    }

    public int getNumHenchman()
    {
        return listHenchman.Count;
    }


    public bool hasHenchman()
    {
        if (getNumHenchman() > 0)
            return true;
        return false;
    }


    /// <summary>
    /// Ids are stored as given, duplicates included; removeHenchman drops only the first match.
    /// </summary>
    public void addHenchman(string npcId)
    {
        listHenchman.Add(npcId);
    }


    public void removeHenchman(string npcId)
    {
        listHenchman.Remove(npcId);
    }

    /// <summary>
    /// Progress toward the next level as a whole percent from 0 to 100, returned as a float, and 0
    /// at MAX_LEVEL. For example, with levelTable[level] at 100, levelTable[level + 1] at 300 and
    /// xp at 250, actualXp is 150 of 200, which gives 75.
    /// </summary>
    public float getNextLevelPercent()
    {
        if (level == MAX_LEVEL)
            return 0f;  // MAX
        // from level1 to level2 means we have level1 - level2
        int actualXp = xp - levelTable[level];
        float totalXp = levelTable[level + 1] - levelTable[level];
        // The division is done in floats, so partial progress survives until the cast truncates
        // it.
        int xpPercent = (int)(((float)actualXp / (float)totalXp) * 100.0f);

        // Values above 100 are capped, and a negative value returns 0.
        if (xpPercent > 100)
            xpPercent = 100;
        else if (xpPercent < 0)
            return 0;

        return xpPercent;
    }

    /// <summary>
    /// Scans down from MAX_LEVEL and returns the highest level whose threshold xp meets.
    /// levelTable[1] is 0, so any xp of 0 or more gives at least 1; a negative xp falls back to the
    /// current level.
    /// </summary>
    int calcLevel()
    {
        for (int i = MAX_LEVEL; i > 0; i--)
        {
            if (xp >= levelTable[i])
                return i;
        }

        return level;
    }

    /// <summary>
    /// Builds cumulative thresholds. Levels 2 and 3 each add twice calcKillXP at the previous
    /// level. Levels 4 through 50 add that value times 5 + i / 5 in integer division, so the
    /// multiplier is 5 at level 4, 6 at levels 5 to 9, 7 at 10 and 15 at 50.
    /// </summary>
    void calcLevelTable()
    {
        levelTable[0] = 0;
        levelTable[1] = 0;
        for (int i = 2; i <= 3; i++)
        {
            levelTable[i] = levelTable[i - 1] + StateMgr.calcKillXP(i - 1, i - 1) * 2;
        }
        for (int i = 4; i <= 50; i++)
        {
            levelTable[i] = levelTable[i - 1] + StateMgr.calcKillXP(i - 1, i - 1) * (5 + (i / 5));
        }

    }

    void configureLighting()
    {
    }

    // The bubbles DeepWater puts on a swimmer rise only while the view is under the surface.
    public void onCameraUnderwater()
    {
        showWaterBubbles(true);
    }

    public void onCameraAboveWater()
    {
        showWaterBubbles(false);
    }

    /// <summary>
    /// Finds the bubble effect under the model's root mount by wildcard name and toggles it; if the
    /// model has none, nothing happens.
    /// </summary>
    void showWaterBubbles(bool show)
    {
        GameObject obj = GameUtil.FindFromBaseWildcard(modelMgr.getMountPoint(ModelMgr.MOUNT_ROOT), DeepWater.PS_WATER_BUBBLES);
        if (obj != null)
            obj.SetActive(show);
    }

    /// <summary>
    /// Disables every Light in the scene whose game object name differs from objName; lights with
    /// that name are left as they are.
    /// </summary>
    void disableAllLightsExcept(string objName)
    {
        Object[] allLights = GameObject.FindObjectsOfType(typeof(Light));
        for (int i = 0; i < allLights.Length; i++)
        {
            Light light = (Light)allLights[i];
            if (light.gameObject.name != objName)
            {
                light.enabled = false;
            }
        }
    }

    /// <summary>
    /// Editor gizmos: a red 4-unit ray along the forward direction and a yellow unit cube at the
    /// player's position.
    /// </summary>
    void OnDrawGizmos()
    {
        Gizmos.color = Color.red;
        Vector3 forward = transform.TransformDirection(Vector3.forward) * 4;
        Gizmos.DrawRay(transform.position, forward);
        Gizmos.color = Color.yellow;
        Gizmos.DrawWireCube(transform.position, new Vector3(1, 1, 1));
    }
}
