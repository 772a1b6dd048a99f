using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The base class for all playable and non-playable actors in the game.
/// </summary>
public class ActorBase : MonoBehaviour
{
    /// <summary>
    /// These are static and writable, so changing one affects every actor. DELAY_EQUIP defaults to
    /// 0.
    /// </summary>
    public static float DELAY_EQUIP;
    public static float DELAY_CRAFT = 2.5f;
    public static float DELAY_USE_ITEM = 1.5f;
    /// <summary>
    /// Delay before registering attack strike.
    /// </summary>
    public static float DELAY_ATTACK_STRIKE = 0.4f;
    /// <summary>
    /// Array index for strength stat.
    /// </summary>
    public static int ATT_STRENGTH = 0;
    /// <summary>
    /// Array index for agility stat.
    /// </summary>
    public static int ATT_AGILITY = 1;
    /// <summary>
    /// Array index for endurance stat.
    /// </summary>
    public static int ATT_ENDURANCE = 2;
    /// <summary>
    /// Array index for intellect stat.
    /// </summary>
    public static int ATT_INTELLECT = 3;
    /// <summary>
    /// Array index for spirit stat.
    /// </summary>
    public static int ATT_SPIRIT = 4;
    /// <summary>
    /// Array index for attack power stat.
    /// </summary>
    public static int ATT_ATTACK_POWER = 5;
    /// <summary>
    /// Array index for attack range stat.
    /// </summary>
    public static int ATT_ATTACK_RANGE = 6;
    /// <summary>
    /// Array index for attack speed stat.
    /// </summary>
    public static int ATT_ATTACK_SPEED = 7;
    /// <summary>
    /// Array index for defense stat.
    /// </summary>
    public static int ATT_DEFENSE = 8;
    /// <summary>
    /// Array index for max health bonus stat.
    /// </summary>
    public static int ATT_MAX_HEALTH_BONUS = 9;
    /// <summary>
    /// Array index for max mana bonus stat.
    /// </summary>
    public static int ATT_MAX_MANA_BONUS = 10;
    /// <summary>
    /// Reserved array index for future use.
    /// </summary>
    public static int ATT_RESERVED11 = 11;
    /// <summary>
    /// Array index for mobile activate range stat.
    /// </summary>
    public static int ATT_ACTIVATE_RANGE = 12;
    /// <summary>
    /// Array index for secondary attack power stat.
    /// </summary>
    public static int ATT_ATTACK_POWER_SH = 13;
    /// <summary>
    /// Array index for secondary attack range stat.
    /// </summary>
    public static int ATT_ATTACK_RANGE_SH = 14;
    /// <summary>
    /// Array index for secondary attack speed stat.
    /// </summary>
    public static int ATT_ATTACK_SPEED_SH = 15;
    /// <summary>
    /// Reserved array index for future use.
    /// </summary>
    public static int ATT_RESERVED16 = 16;
    /// <summary>
    /// Reserved array index for future use.
    /// </summary>
    public static int ATT_RESERVED17 = 17;
    /// <summary>
    /// Array index for melee rune absorb % stat.
    /// </summary>
    public static int ATT_ABSORB_MELEE = 18;
    /// <summary>
    /// Array index for spell rune absorb % stat.
    /// </summary>
    public static int ATT_ABSORB_SPELL = 19;
    /// <summary>
    /// Array index for attack speed % bonus stat.
    /// </summary>
    public static int ATT_ATTACK_SPEED_BONUS = 20;
    /// <summary>
    /// Array index for max speed stat.
    /// </summary>
    public static int ATT_MAX_MOVE_SPEED = 21;
    /// <summary>
    /// Array index for melee combat power bonus.
    /// </summary>
    public static int ATT_MELEE_POWER_BONUS = 22;
    /// <summary>
    /// Array index for ranged combat power bonus.
    /// </summary>
    public static int ATT_RANGE_POWER_BONUS = 23;
    /// <summary>
    /// Array index for dual wield % critical chance.
    /// </summary>
    public static int ATT_DUAL_WIELD = 24;
    /// <summary>
    /// Array index for melee critical hit %.
    /// </summary>
    public static int ATT_CRITICAL_CHANCE = 25;
    /// <summary>
    /// Array index for fishing % items.
    /// </summary>
    public static int ATT_FISHING = 26;
    /// <summary>
    /// Array index for hide % items/abilities.
    /// </summary>
    public static int ATT_HIDE = 27;
    /// <summary>
    /// Array index for block % shield block.
    /// </summary>
    public static int ATT_BLOCK = 28;
    /// <summary>
    /// Array index for parry % weapon parry.
    /// </summary>
    public static int ATT_PARRY = 29;
    /// <summary>
    /// Array index for fire bonus.
    /// </summary>
    public static int ATT_FIRE_BONUS = 30;
    /// <summary>
    /// Array index for nature bonus.
    /// </summary>
    public static int ATT_NATURE_BONUS = 31;
    /// <summary>
    /// Array index for alteration bonus.
    /// </summary>
    public static int ATT_ALTERATION_BONUS = 32;
    /// <summary>
    /// Array index for wrath bonus.
    /// </summary>
    public static int ATT_WRATH_BONUS = 33;
    /// <summary>
    /// Array index for ice bonus.
    /// </summary>
    public static int ATT_ICE_BONUS = 34;
    /// <summary>
    /// Array index for fire resist.
    /// </summary>
    public static int ATT_FIRE_RESIST = 35;
    /// <summary>
    /// Array index for nature resist.
    /// </summary>
    public static int ATT_NATURE_RESIST = 36;
    /// <summary>
    /// Array index for alteration resist.
    /// </summary>
    public static int ATT_ALTERATION_RESIST = 37;
    /// <summary>
    /// Array index for wrath resist.
    /// </summary>
    public static int ATT_WRATH_RESIST = 38;
    /// <summary>
    /// Array index for ice resist.
    /// </summary>
    public static int ATT_ICE_RESIST = 39;
    /// <summary>
    /// Array index for stun resist.
    /// </summary>
    public static int ATT_STUN_RESIST = 40;
    /// <summary>
    /// The maximum number of different types of custom base and equipment
    /// modified stats.
    /// </summary>
    public static int NUM_ATT = 40;
    /// <summary>
    /// The maximum number of different types of stack groups used for
    /// highest duration effects.
    /// </summary>
    public static int TOTAL_ALL_STACK_GROUPS = 30;
    /// <summary>
    /// The last stack group that receives updates.
    /// </summary>
    public static int LAST_ABILITY_STACK_UPDATE = 22;
    /// <summary>
    /// The first stack group that changes dynamically.
    /// </summary>
    public static int FIRST_ABILITY_STACK = 10;
    /// <summary>
    /// The first index in the custom array that modified stats are calculated
    /// into remaining total percentages.
    /// </summary>
    public static int START_PERCENT_CALC = 18;
    /// <summary>
    /// The last index in the custom array that modified stats are calculated
    /// into remaining total percentages.
    /// </summary>
    public static int END_PERCENT_CALC = 40;
    /// <summary>
    /// A movement state where the actor is not riding a mount.
    /// </summary>
    public static int STATE_NORMAL = 1;
    /// <summary>
    /// A movement state where the actor is swimming in water.
    /// </summary>
    public static int STATE_SWIMMING = 2;
    /// <summary>
    /// A movement state where the actor is riding their mount.
    /// </summary>
    public static int STATE_RIDING = 3;
    /// <summary>
    /// A movement state where the actor is stealthed.
    /// </summary>
    public static int STATE_STEALTH = 4;
    /// <summary>
    /// A movement state where the actor is floating above the ground, not a part of the physics system.
    /// </summary>
    public static int STATE_LEVITATE = 5;
    /// <summary>
    /// A movement state where the actor is playing a mounting animation.
    /// </summary>
    public static int STATE_MOUNT_RIDABLE = 6;
    /// <summary>
    /// A movement state where the actor is playing a dismounting animation.
    /// </summary>
    public static int STATE_DISMOUNT_RIDABLE = 7;

    /// <summary>
    /// True to enable shadows underneath characters, false otherwise.
    /// </summary>
    public static bool enableActorShadows = true;
    /// <summary>
    /// When regaining health over time, the health regen per tick is
    /// calculated as a percent of maximum health.
    /// This value is the percent value for NPC health regen per tick.
    /// </summary>
    public static float NPC_REGEN_PERCENT = 0.03f;

    /// <summary>
    /// Unique ids to identify instances.
    /// </summary>
    private static int nextActorId;

    /// <summary>
    /// The id is a string built by getNewActorId from the static counter.
    /// </summary>
    public string actorId;
    public string mountObjName = string.Empty;

    /// <summary>
    /// Holds the numerical values of stats for an actor.
    /// </summary>
    public float[] attBase;
    /// <summary>
    /// Holds the numerical values of all modified or
    /// equipment effected stats for an actor, that will
    /// be added to or subtracted from base values to
    /// determine current stats.
    /// </summary>
    public float[] attMod;
    /// <summary>
    /// The groups of abilities or ability-like effects that
    /// might conflict with one another.
    /// </summary>
    public ActorEffectGroup[] effectGroup;
    /// <summary>
    /// A mapping of ability ids to when the cooldown is over for them.
    /// </summary>
    public Hashtable htTimeNextUse;
    public int level = 1;
    /// <summary>
    /// This is compared against stateMgr.gameTick in isInCombat.
    /// </summary>
    public int nextOutOfCombatTick;
    /// <summary>
    /// This is the net damage from player-controlled sources, minus their healing, and it is not
    /// clamped.
    /// </summary>
    public int playerDamage;
    public int currentHealth;
    public int maxHealth;
    public int currentMana;
    public int maxMana;
    public float currentMoveSpeed;
    /// <summary>
    /// Set to true once this actor is killed, which prevents it from doing anything
    /// anymore.
    /// </summary>
    public bool isDead;
    /// <summary>
    /// The particular actor that killed me. Might or might not be the actor
    /// that attacked me or used an ability on me last.
    /// </summary>
    public ActorBase actorThatKilledMe;
    /// <summary>
    /// This is set whenever health, mana or their maximums change.
    /// </summary>
    public bool statsChanged = true;
    /// <summary>
    /// TargetInfo for the current target.
    /// </summary>
    public TargetInfo targetInfo;
    public AttackTimer attackTimer;
    public AttackTimer attackTimerSecondary;
    /// <summary>
    /// ActionInfo for the current action being performed.
    /// </summary>
    public ActionInfo actionInfo;
    /// <summary>
    /// A list used for queuing delayed events. Usually used
    /// by attack animations.
    /// </summary>
    public List<EventInfo> listEvtInfo;
    /// <summary>
    /// Refers to the current event being processed.
    /// </summary>
    protected EventInfo evtInfoExecute;
    /// <summary>
    /// A list of Event Infos to remove after they are done being
    /// executed.
    /// </summary>
    protected ArrayList listRemove;
    public GameDataLoader gameData;
    public Inventory inventory;
    public CharacterController controller;
    public float heightAboveGround;
    public RidableHorse ridable;
    /// <summary>
    /// This is passed to gameEventMgr as this actor's own side of every attack and ability.
    /// </summary>
    protected TargetInfo externalTargetInfo;
    public GuiOverlayGame guiGame;
    protected GameObject gameMgr;
    protected StateMgr stateMgr;
    protected GameEventMgr gameEventMgr;
    protected PrefabMgr prefabMgr;
    protected ZoneInfo zoneInfo;
    public SkinnedMeshRenderer skinnedMesh;
    /// <summary>
    /// A value of 0 means no move-speed restore is pending.
    /// </summary>
    protected float timeResetMoveSpeed;
    public string idleAnim;
    public string walkAnim;
    public string runAnim;
    public string moveBackAnim;
    public string moveVerticalAnim;
    public string readyAnim;
    /// <summary>
    /// An animation used for pain or to hit by another character or spell.
    /// </summary>
    public string hitAnim;
    /// <summary>
    /// For players: the current movement state the player is in.
    /// STATE_NORMAL
    /// STATE_SWIMMING
    /// STATE_RIDING
    /// STATE_STEALTH
    /// STATE_LEVITATE
    /// </summary>
    public int moveState = STATE_NORMAL;
    public bool enableVerticalMove;
    protected int loadedMoveState;
    public bool applyForce;
    public Vector3 applyForceVec;
    public float applyForceTime;
    /// <summary>
    /// Cannot move or act.
    /// </summary>
    public bool isStunned;
    /// <summary>
    /// Cannot act.
    /// Knocked down, falls down on the ground and
    /// lays there while the attacker can inflict damage.
    /// </summary>
    public bool isKnockedDown;
    /// <summary>
    /// Set while the actor is blocking or parrying.
    /// </summary>
    public bool isDefend;
    /// <summary>
    /// This is compared against Time.time in updateEvents.
    /// </summary>
    public float timeDefendDone;
    protected Sprite spriteShadow;
    protected Ray worldRay;
    protected bool initialized;
    public GameObject model;
    protected Sprite spriteIconOverhead;
    public ModelMgr modelMgr;
    /// <summary>
    /// Class that holds all of this actor's abilities.
    /// </summary>
    public AbilityMgr abilityMgr;
    protected GameObject worldNode;
    /// <summary>
    /// null means the slot is empty; the weapon checks below treat null that way.
    /// </summary>
    public ItemInstance itemInstancePrimary;
    public ItemInstance itemInstanceSecondary;
    public Transform myTransform;
    /// <summary>
    /// The radius of the controller when not stunned or
    /// knocked down.
    /// </summary>
    public float controllerBaseRadius;
    /// <summary>
    /// This is shared by both attack paths and overwritten on every attack.
    /// </summary>
    private float strikeDelay;
    /// <summary>
    /// This is a scratch vector shared by the facing checks.
    /// </summary>
    private Vector3 dir;

    /// <summary>
    /// Calls initialization if not done already. This method
    /// is present because the editor may want to reference GetComponent
    /// methods after a load.
    /// </summary>
    public void Initialize()
    {
        // The flag is set before any work, so later calls such as editor lookups are no-ops.
        if (initialized)
        {
            return;
        }
        initialized = true;
        // Initialize base attribute storage.
        attBase = new float[NUM_ATT];
        attMod = new float[NUM_ATT];
        // Initialize abilities and spells effect lists.
        effectGroup = new ActorEffectGroup[TOTAL_ALL_STACK_GROUPS];
        for (int i = 0; i < TOTAL_ALL_STACK_GROUPS; ++i)
        {
            effectGroup[i] = new ActorEffectGroup(this, "stack" + i);
        }
        // Used to track when abilities can be used.
        htTimeNextUse = new Hashtable();
        // Used in attack calculations, cache results.
        statsChanged = true;
        // Used for melee weapon delays.
        attackTimer = new AttackTimer(this, ATT_ATTACK_SPEED);
        attackTimerSecondary = new AttackTimer(this, ATT_ATTACK_SPEED_SH);
        // Used for begin/invoke/end actions, and resting.
        actionInfo = new ActionInfo(this);
        // Used to hold delayed events, usually for delaying attack strikes.
        listEvtInfo = new List<EventInfo>();
        // List used to remove processed events.
        listRemove = new ArrayList();
        // All actors begin at level 1.
        level = 1;
        isDead = false;
        // Create the class that manages all abilities.
        abilityMgr = new AbilityMgr();
        myTransform = transform;
        worldRay = new Ray(Vector3.zero, Vector3.down);
        // GameDataMgr.instance must exist before any actor initializes.
        gameData = GameDataMgr.instance.gameDataLoader;
        moveState = STATE_NORMAL;
    }

    public TargetInfo getExternalTargetInfo()
    {
        return externalTargetInfo;
    }

    public ModelMgr getModelMgr()
    {
        return modelMgr;
    }

    /// <summary>
    /// Add an event to take place at a later time.
    /// </summary>
    /// <param name="evtInfo">
    /// The event to take place at a later time.
    /// </param>
    public void addEventInfo(EventInfo evtInfo)
    {
        listEvtInfo.Add(evtInfo);
    }

    /// <summary>
    /// Called if not generated from editor to create the character controller.
    /// </summary>
    public void createCharacterController()
    {
        controller = (CharacterController)GetComponent(typeof(CharacterController));
        if (controller == null)
        {
            controller = (CharacterController)gameObject.AddComponent(
                typeof(CharacterController)
            );
        }
        // Height 2 and radius 1 with the center one unit up put the capsule's base at the actor's
        // origin. center minus position is just (0, 1, 0).
        controller.height = 2;
        controller.radius = 1;
        Vector3 center = transform.position;
        center.y += 1;
        controller.center = center - transform.position;
    }

    /// <summary>
    /// Called if actor shadows are enabled to
    /// create a circle sprite underneath the actor.
    /// </summary>
    public void createShadow()
    {
        if (enableActorShadows)
        {
            spriteShadow = StateMgr.instance.spriteManagerShadow.AddSpriteIcon(
                161,
                Vector2.zero
            );
            GameObject objSprite = new GameObject("Shadow");
            // The shadow is parented to the actor so it follows the actor's movement.
            objSprite.transform.parent = gameObject.transform;
            spriteShadow.client = objSprite;
            spriteShadow.SetSizeXZ(2, 2);
            spriteShadow.clientTransform.localPosition = new Vector3(0, 0, 0);
            spriteShadow.Transform();
        }
    }

    /// <summary>
    /// Called if an actor needs to display an icon above its head to show
    /// status such as resting or dead.
    /// </summary>
    public void createIconOverhead(int iconId)
    {
        // The first request with ICON_EMPTY creates nothing. Once the sprite exists, every id,
        // including ICON_EMPTY, is passed to SetSpriteToIcon.
        if (spriteIconOverhead == null)
        {
            if (iconId == GuiMgr.ICON_EMPTY)
            {
                return;
            }
            spriteIconOverhead = StateMgr.instance.spriteManagerWorldIcon.AddSpriteIcon(
                iconId,
                Vector2.zero
            );
            spriteIconOverhead.m_manager.SetBillboarded(spriteIconOverhead);
            GameObject objSprite = new GameObject("IconOverhead");
            objSprite.transform.parent = gameObject.transform;
            spriteIconOverhead.client = objSprite;
            spriteIconOverhead.SetSizeXZ(1, 1);
            // The icon sits three units above the actor's origin.
            spriteIconOverhead.clientTransform.localPosition = new Vector3(0, 3, 0);
        }
        else
        {
            spriteIconOverhead.m_manager.SetSpriteToIcon(spriteIconOverhead, iconId);
        }
    }

    /// <summary>
    /// Called by a force ability when used on an actor.
    /// </summary>
    /// <param name="v">
    /// A vector that describes the direction and intensity of the movement of the actor.
    /// </param>
    /// <param name="duration">
    /// The time in seconds that the force effect is applied, affecting the actor.
    /// </param>
    public void setApplyForceInfo(Vector3 v, float duration)
    {
        applyForce = true;
        applyForceVec = v;
        applyForceTime = duration;
    }

    /// <summary>
    /// Called while the actor is still affected by a force ability.
    /// </summary>
    public void updateAppliedForce()
    {
        // Each frame moves by the vector scaled by twice the remaining time, so the push fades to
        // nothing as time runs out. Over a duration d the total distance comes to about d squared
        // times the vector: 1 second gives roughly one vector length, and 2 seconds roughly four.
        controller.Move(applyForceVec * Time.deltaTime * (applyForceTime * 2.0f));
        applyForceTime -= Time.deltaTime;
        // The force stays on until the remaining time drops below zero, so the frame that lands on
        // exactly zero still moves, by a zero amount.
        if (applyForceTime < 0)
        {
            applyForce = false;
        }
    }

    /// <summary>
    /// Called every game tick to process any delayed events and to return
    /// stats to normal after a delay.
    /// Stops the actor from defending if the defend time has expired.
    /// </summary>
    protected void updateEvents()
    {
        // Process start moving again after being stunned or knocked-down.
        if (timeResetMoveSpeed != 0 && Time.time > timeResetMoveSpeed)
        {
            // The speed is restored to getBaseMoveSpeed, not to the value it had before the delay,
            // so any other base move speed set in the meantime is overwritten.
            setBaseAtt(ATT_MAX_MOVE_SPEED, getBaseMoveSpeed());
            timeResetMoveSpeed = 0;
            // Remove the knocked down status.
            if (isPlayer() && isKnockedDown)
            {
                isKnockedDown = false;
            }
        }
        // Defending ends only on the first tick after timeDefendDone has passed, so it lasts at
        // least one second after onActionDefend.
        if (Time.time > timeDefendDone)
        {
            isDefend = false;
        }
        if (listEvtInfo.Count < 1)
        {
            return;
        }
        // Any pending event, such as a queued attack strike, ends defending at once, even when
        // timeDefendDone has not yet passed.
        isDefend = false;
        // Fast update for the first event.
        if (listEvtInfo.Count > 1)
        {
            EventInfo evt = listEvtInfo[0];
            evt.setSpeed(1.5f);
        }
        listRemove.Clear();
        // Handlers run during the foreach and must not add events to listEvtInfo directly, because
        // changing a List while it is being enumerated throws.
        foreach (EventInfo evt in listEvtInfo)
        {
            if (evt.isEventTriggerReached())
            {
                // evtInfoExecute is set only while onExecute runs. This is how strike handlers
                // such as onPrimaryAttackStrike pass the triggering event on to gameEventMgr;
                // outside a handler it is null.
                evtInfoExecute = evt;
                evt.onExecute(this);
                evtInfoExecute = null;
                listRemove.Add(evt);
            }
        }
        if (listRemove.Count > 0)
        {
            // Finished events are removed in a second pass, because removing them inside the
            // foreach above would throw.
            foreach (EventInfo evt in listRemove)
            {
                listEvtInfo.Remove(evt);
            }
            listRemove.Clear();
        }
    }

    /**
	 * If AutoCalcCollider is false, then the center and dimensions entered
	 * in the ModelEventMgr, if these values are not natural for the selected prefab, will be used.
	 * Natural values are:
	 * center x 0,
	 * center z 0,
	 * center y is 1 unless the prefab is over 2 units tall then 2 is used,
	 * for the center height
	 * dimension radius is 1 unless the prefab's shortest distance from x to z
	 * is longer than 1,
	 * dimension height is 2 unless the prefab is over 2 units tall then it
	 * will match the height of the prefab.
	 */
    public void positionController()
    {
        Bounds b = skinnedMesh.bounds;
        float maxSize = b.size.y;
        // maxSize is the largest of the three bound dimensions. For a player with bounds of 1 by 2
        // by 0.8, the radius is 2 / 2.5 = 0.8, the height is 2 and the center is at 1.02.
        if (b.size.x > maxSize)
        {
            maxSize = b.size.x;
        }
        if (b.size.z > maxSize)
        {
            maxSize = b.size.z;
        }
        if (isPlayer())
        {
            controller.radius = maxSize / 2.5f;
            controller.height = b.size.y;
        }
        else
        {
            // NPCs get a slimmer and taller capsule: the same 2-unit bounds give a radius of about
            // 0.67 and a height of 2.5.
            controller.radius = maxSize / 3.0f;
            controller.height = b.size.y + 0.5f;
            if (!modelMgr.getModelEventMgr().autoCalcCollider)
            {
                float forceHeight = modelMgr.getModelEventMgr().colliderForceHeight;
                if (forceHeight != 0)
                {
                    controller.height = forceHeight;
                }
            }
            // Set a maximum value for the controller height.
            if (controller.height > 8)
            {
                controller.height = 8;
            }
        }
        // The radius is kept at 0.5 or more and never above the height, in that order, so a very
        // short mesh ends up with radius equal to height.
        if (controller.radius < 0.5f)
        {
            controller.radius = 0.5f;
        }
        if (controller.radius > controller.height)
        {
            controller.radius = controller.height;
        }
        // The small offset lifts the capsule slightly above the pivot so its base does not start
        // inside the ground.
        float centerYOffset = 0.02f;
        controller.center = new Vector3(0, controller.height / 2.0f + centerYOffset, 0);

        if (!isPlayer())
        {
            if (!modelMgr.getModelEventMgr().autoCalcCollider)
            {
                Vector3 center = controller.center;
                center.z = modelMgr.getModelEventMgr().colliderCenterZ;
                center.y += modelMgr.getModelEventMgr().colliderCenterYOffset;
                controller.center = center;
                // A manual collider radius replaces the clamped value, so the 0.5 minimum and the
                // height limit above do not apply to colliderRadius.
                controller.radius = modelMgr.getModelEventMgr().colliderRadius;
            }
            // The attack range is updated only after the collider is final.
            asNPC().updateAttackRange();
        }
        // The base radius is recorded last, from the final radius. setControllerRadiusScale then
        // scales that value, for example 1.2 times 0.5 for a radius of 0.6.
        controllerBaseRadius = controller.radius;
    }

    /**
	 * This method exists only so that the editor has a way to view
	 * the Auto Calc algorithms and allow the user to note the results.
	 */
    public void positionControllerRelease1()
    {
        Bounds b = skinnedMesh.bounds;
        float maxSize = b.size.y;
        if (b.size.x > maxSize)
        {
            maxSize = b.size.x;
        }
        if (b.size.z > maxSize)
        {
            maxSize = b.size.z;
        }
        if (isPlayer())
        {
            controller.radius = maxSize / 2.5f;
            controller.height = b.size.y;
        }
        else
        {
            controller.radius = maxSize / 3.0f;
            controller.height = b.size.y + 0.5f;
            if (!modelMgr.getModelEventMgr().autoCalcCollider)
            {
                float forceHeight = modelMgr.getModelEventMgr().colliderForceHeight;
                if (forceHeight != 0)
                {
                    controller.height = forceHeight;
                }
            }
            // Set a maximum value for the controller height.
            if (controller.height > 8)
            {
                controller.height = 8;
            }
        }
        if (controller.radius < 0.5f)
        {
            controller.radius = 0.5f;
        }
        if (controller.radius > controller.height)
        {
            controller.radius = controller.height;
        }
        float centerYOffset = 0.02f;
        controller.center = new Vector3(0, controller.height / 2.0f + centerYOffset, 0);

        if (!isPlayer())
        {
            if (!modelMgr.getModelEventMgr().autoCalcCollider)
            {
                Vector3 center = controller.center;
                center.z = modelMgr.getModelEventMgr().colliderCenterZ;
                center.y += modelMgr.getModelEventMgr().colliderCenterYOffset;
                controller.center = center;
                controller.radius = modelMgr.getModelEventMgr().colliderRadius;
            }
            asNPC().updateAttackRange();
        }
        controllerBaseRadius = controller.radius;
    }

    /// <summary>
    /// Used to vary the controller radius when the NPC is stunned
    /// or knocked down.
    /// </summary>
    /// <param name="scale">
    /// The scale of the current controller size to what it was when
    /// the NPC was last placed in the world.
    /// </param>
    public void setControllerRadiusScale(float scale)
    {
        controller.radius = controllerBaseRadius * scale;
    }

    /// <summary>
    /// Process Ability create Effect by the Effect Rule using
    /// the Effect and the spell or ability amount.
    /// </summary>
    /// <param name="srcActor">
    /// The actor that created the effect, can be null if its created on the
    /// actor itself.
    /// </param>
    /// <param name="ability">
    /// The ability that caused this effect to be processed.
    /// </param>
    /// <param name="abilitySkill">
    /// The skill level with which the ability is used; determines the
    /// strength of the effects.
    /// </param>
    public void processAbilityEffects(ActorBase srcActor, Ability ability, int abilitySkill)
    {
        // A dead actor ignores new effects entirely.
        if (isDead) return;
        print(gameObject.name + " - Process ability effects: " + ability.name + " AbilitySkill: " + abilitySkill + " duration: " + ability.duration);
        // If the ability has no duration the effects are applied once.
        if (ability.duration == 0)
        {
            foreach (string strEffectId in ability.effectList)
            {
                ActorEffect ae = new ActorEffect(
                    srcActor,
                    Ability.APPLY_DEFAULT,
                    gameData.getEffect(strEffectId),
                    abilitySkill,
                    0
                );
                ae.apply(this, Ability.generateEffectPower(abilitySkill, ae.effect));
            }
        }
        // The ability is a stack type.
        else
        {
            // Clear and remove all previous effects.
            ActorEffectGroup group = effectGroup[ability.stackGroup];
            group.removeAll();
            group.setAbilitySource(ability);
            foreach (string effectId in ability.effectList)
            {
                Effect effect = gameData.getEffect(effectId);
                ActorEffect ae = group.addEffect(
                    srcActor,
                    ability.applyEvent,
                    effect,
                    abilitySkill,
                    ability.duration
                );
                // Effects with any other apply event are only stored in the group. They wait for
                // that event instead of taking effect now.
                if (ability.applyEvent == Ability.APPLY_DEFAULT)
                {
                    ae.apply(this, Ability.generateEffectPower(abilitySkill, effect));
                }
            }
        }
        // Make the NPC attack the source of the ability
        // to fight back, unless the ability used is specifically designed
        // to be friendly. Only make the NPC attack
        // if the source is not null.
        if (srcActor != null)
        {
            if (!ability.isFriendly())
            {
                if (!isPlayer())
                {
                    asNPC().attackTarget(srcActor.getExternalTargetInfo());
                }
                // Effects that fire once on the next attack skip the pain reaction.
                if (ability.applyEvent != Ability.APPLY_ON_ATTACK_TARGET_ONCE)
                {
                    modelMgr.onPain();
                }
            }
        }
        // Derived stats are recomputed last, after every effect has been applied, so the new
        // maximums reflect all of the effects.
        calcDerivedStats();
    }

    /// <summary>
    /// Clear effects that only last for the first attack.
    /// </summary>
    /// <param name="evt">
    /// The combat event that caused this call.
    /// </param>
    public void clearOnAttackTargetOnceAbilities(CombatEvent evt)
    {
        // Only groups from FIRST_ABILITY_STACK up to, but not including, LAST_ABILITY_STACK_UPDATE
        // are checked, which is groups 10 through 21 with the current values.
        for (int i = FIRST_ABILITY_STACK; i < LAST_ABILITY_STACK_UPDATE; ++i)
        {
            if (effectGroup[i].applyEvent == Ability.APPLY_ON_ATTACK_TARGET_ONCE)
            {
                effectGroup[i].removeAll();
            }
        }
    }

    /// <summary>
    /// Clear the effect group having the index specified.
    /// </summary>
    /// <param name="index">
    /// A Index value from 0 up to Total Ability stock groups -1.
    /// </param>
    public void clearEffectGroup(int index)
    {
        effectGroup[index].removeAll();
    }

    /// <summary>
    /// Regain a percentage of the maximum health, at least one point.
    /// </summary>
    /// <param name="percent">
    /// The percent for the health to be regained, a value of 0.0f to 1.0f.
    /// </param>
    public void regenHealthPercent(float percent)
    {
        // The result is truncated toward zero and then raised to at least 1. At 3% of 20 health,
        // 0.6 becomes 0 and then 1; at 3% of 500 it is 15.
        int iRegen = (int)(percent * maxHealth);
        if (iRegen < 1) iRegen = 1;
        currentHealth += iRegen;
        clampValues();
    }

    /// <summary>
    /// Regain a percentage of the maximum mana, at least one point.
    /// </summary>
    /// <param name="percent">
    /// The percent for the mana to be regained, a value of 0.0f to 1.0f.
    /// </param>
    protected void regenManaPercent(float percent)
    {
        // Same rounding as health: 3% of 20 mana gives 1, and 3% of 500 gives 15.
        int iRegen = (int)(percent * maxMana);
        if (iRegen < 1) iRegen = 1;
        currentMana += iRegen;
        clampValues();
    }

    /// <summary>
    /// Called to calculate the percentage of the max health
    /// or mana to regain every game tick.
    /// </summary>
    public float calcRegenPercent()
    {
        // The result is 2% plus a quarter percent per point of spirit. Spirit 20 gives 0.02 + 0.05
        // = 0.07, or 7% per tick. Because getCurrentAtt caps spirit at 1000, the highest possible
        // value is 2.52.
        return 0.02f + (getCurrentAtt(ATT_SPIRIT) * 0.0025f);
    }

    public virtual void UpdateWorldInfo()
    {
    }

    /// <summary>
    /// Normal time progression tick invoked every game tick.
    /// </summary>
    public virtual bool onTick()
    {
        return true;
    }

    /// <summary>
    /// Remove all the effects placed on this actor.
    /// </summary>
    public void removeAllEffects()
    {
        for (int i = 0; i < TOTAL_ALL_STACK_GROUPS; ++i)
        {
            effectGroup[i].removeAll();
        }
    }

    /// <summary>
    /// Advance the effect groups on tick each. This will execute the effect
    /// once for effects which damage or recover a certain amount of a statistic.
    /// </summary>
    public void tickEffectGroups()
    {
        // Only groups 0 through 21 are ticked here. Groups from LAST_ABILITY_STACK_UPDATE up to
        // TOTAL_ALL_STACK_GROUPS hold effects that never receive ticks from this loop.
        for (int i = 0; i < LAST_ABILITY_STACK_UPDATE; i++)
        {
            if (effectGroup[i].hasEffects)
            {
                effectGroup[i].onTick();
            }
        }
    }

    /// <summary>
    /// Check all valid effect groups to see if an ability with this id is being
    /// used by this actor.
    /// </summary>
    /// <param name="abilityId">
    /// The id of the ability, there may be only one that is in effect at a time,
    /// but we can't rely on that so the entire group of effects is checked just in case.
    /// </param>
    /// <returns>
    /// True if the ability is currently in use by the actor, false otherwise.
    /// </returns>
    public bool isAbilityActive(string abilityId)
    {
        // All 30 groups are scanned, including those that are never ticked, because an ability may
        // sit in any stack group.
        for (int i = 0; i < TOTAL_ALL_STACK_GROUPS; ++i)
        {
            if (effectGroup[i].hasEffects
                && effectGroup[i].srcAbility != null
                && effectGroup[i].srcAbility.id == abilityId)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Remove an ability by its id if the actor has it.
    /// </summary>
    /// <param name="abilityId">
    /// The id of the ability.
    /// </param>
    public void removeAbilityIfActive(string abilityId)
    {
        for (int i = 0; i < TOTAL_ALL_STACK_GROUPS; ++i)
        {
            if (effectGroup[i].hasEffects
                && effectGroup[i].srcAbility != null
                && effectGroup[i].srcAbility.id == abilityId)
            {
                clearEffectGroup(i);
            }
        }
    }

    /// <summary>
    /// Gets the maximum amount of health from level, endurance and
    /// the max health bonus.
    /// </summary>
    /// <returns>
    /// The maximum amount of health that this actor has.
    /// </returns>
    public virtual int getMaxHealth()
    {
        // For example, level 3 with endurance 10 and a bonus of 25 gives 2 * 3 * 10 + 25 = 85.
        // Each attribute is first clamped to 0 through 1000 as an int.
        return (2 * level * getCurrentAttInt(ActorBase.ATT_ENDURANCE))
            + getCurrentAttInt(ActorBase.ATT_MAX_HEALTH_BONUS);
    }

    /// <summary>
    /// Gets the maximum amount of mana from level, intellect and
    /// the max mana bonus.
    /// </summary>
    /// <returns>
    /// The maximum amount of mana that this actor has.
    /// </returns>
    public virtual int getMaxMana()
    {
        // For example, level 2 with intellect 15 and a bonus of 0 gives 60.
        return (2 * level * getCurrentAttInt(ActorBase.ATT_INTELLECT))
            + getCurrentAttInt(ActorBase.ATT_MAX_MANA_BONUS);
    }

    /// <summary>
    /// Calculate the current values for the current and maximum
    /// statistics of this actor.
    /// </summary>
    public void calcDerivedStats()
    {
        // Setup final statistics level.
        maxHealth = getMaxHealth();
        // The maximums must be recomputed before clamping, so that current values are cut down to
        // the new limits. Clamping does not raise current values when the maximums grow.
        maxMana = getMaxMana();
        clampValues();
        statsChanged = true;
    }

    /// <summary>
    /// Return a number that describes current health as a percentage
    /// of the maximum possible value: 100% is the maximum: 70% means 7 of
    /// every 10 possible health points are present.
    /// </summary>
    /// <returns>
    /// The results of (current health / max health) as a percent as
    /// a real number.
    /// </returns>
    public float getHealthPercentage()
    {
        // For example, 35 of 50 gives 70. When maxHealth is 0 the float division does not throw;
        // it yields NaN or infinity.
        return 100.0f * ((float)currentHealth / (float)maxHealth);
    }

    /// <summary>
    /// Return a number that describes current mana as a percentage
    /// of the maximum possible value: 100% is the maximum: 70% means 7 of
    /// every 10 possible mana points are present.
    /// </summary>
    /// <returns>
    /// The results of (current mana / max mana) as a percent as
    /// a real number.
    /// </returns>
    public float getManaPercentage()
    {
        // For example, 21 of 30 gives 70. When maxMana is 0 the result is NaN or infinity rather
        // than an exception.
        return 100.0f * ((float)currentMana / (float)maxMana);
    }

    /// <summary>
    /// Called when a CombatEvent is resolving with an attribute bonus
    /// or penalty to be resolved.
    /// </summary>
    /// <param name="att">
    /// Attribute id.
    /// </param>
    /// <param name="amount">
    /// The amount of the modification to apply.
    /// </param>
    public void processAttModify(int att, int amount)
    {
        modifyAtt(att, amount);
    }

    /// <summary>
    /// Add or subtract from current health.
    /// </summary>
    /// <param name="amount">
    /// amount to modify, positive for healing, negative for damage.
    /// </param>
    /// <param name="srcActor">
    /// The actor the caused the health change.
    /// </param>
    public void processHealthChange(int amount, ActorBase srcActor)
    {
        processHealthChange(amount, srcActor, false);
    }

    /// <summary>
    /// Add or subtract from current health.
    /// </summary>
    /// <param name="amount">
    /// amount to modify, positive for healing, negative for damage.
    /// </param>
    /// <param name="srcActor">
    /// The actor the caused the health change.
    /// </param>
    /// <param name="showBonus">
    /// True to show the HP value with star icon indicating a bonus.
    /// </param>
    public void processHealthChange(int amount, ActorBase srcActor, bool showBonus)
    {
        // The raw amount is applied before clamping. Overkill damage therefore still counts in
        // full toward playerDamage and in notifyDamage.
        currentHealth += amount;

        if (srcActor != null)
        {
            if (srcActor.isPlayerControlled())
            {
                // Healing from a player-controlled source lowers playerDamage, because the sign of
                // the amount is flipped.
                playerDamage += -amount;
            }
        }
        guiGame.notifyDamage(this, amount, showBonus);
        // Health is clamped before the death check, so a big hit leaves currentHealth at exactly
        // 0, never below.
        clampValues();
        // The isDead guard keeps onDeath from firing a second time for an actor that is already
        // dead.
        if ((currentHealth <= 0) && (!isDead))
        {
            onDeath(srcActor);
        }
        if (isPlayer())
        {
            guiGame.updatePlayerStatus();
        }
        statsChanged = true;
    }

    /// <summary>
    /// Add or subtract from current mana.
    /// </summary>
    /// <param name="amount">
    /// amount to modify, positive for restore, negative for damage.
    /// </param>
    public void processManaChange(int amount)
    {
        currentMana += amount;
        clampValues();
        if (isPlayer())
        {
            guiGame.updatePlayerStatus();
        }
        statsChanged = true;
    }

    /// <summary>
    /// Clamp health and mana between 0 and maximum.
    /// </summary>
    protected void clampValues()
    {
        if (currentHealth > maxHealth)
        {
            currentHealth = maxHealth;
        }
        else if (currentHealth < 0)
        {
            currentHealth = 0;
        }
        if (currentMana > maxMana)
        {
            currentMana = maxMana;
        }
        else if (currentMana < 0)
        {
            currentMana = 0;
        }
    }

    /// <summary>
    /// This method returns an integer value that corresponds to the total amount
    /// of damage taken from the player as a percent of the maximum health.
    /// </summary>
    /// <returns>
    /// A positive integer representing % of maximum health that was required to kill
    /// this actor by the player.
    /// </returns>
    public int getPlayerDamagePercentage()
    {
        // For example, 150 player damage against 200 max health gives 75. The result can go above
        // 100, because overkill and any damage dealt before a heal both count, and the int cast
        // truncates.
        int per = (int)(((float)this.playerDamage / (float)this.maxHealth) * 100.0f);
        return per;
    }

    /// <summary>
    /// Kill this actor with the source used for notification purposes (null allowed).
    /// </summary>
    /// <param name="srcActor">
    /// The actor who killed this actor (can be null).
    /// </param>
    public void kill(ActorBase srcActor)
    {
        // The amount is the negated current health. An actor already at 0 gets an amount of 0, yet
        // still reaches onDeath if it is not yet marked dead.
        processHealthChange(-currentHealth, srcActor);
    }

    /// <summary>
    /// Used for any messages to be displayed above the unit such as
    /// "Stunned", "Miss", etc.
    /// </summary>
    /// <param name="s">
    /// The message to display.
    /// </param>
    public virtual void onGameMessage(string s)
    {
        print(gameObject.name + " msg: " + s);
    }

    public virtual void onGameMessage(string s, float duration)
    {
        // The base version ignores the duration.
        onGameMessage(s);
    }

    /// <summary>
    /// Stops the actor from moving and restores the move speed
    /// after the given delay.
    /// </summary>
    public void setDelayMoveRestore(float delaySecs)
    {
        // Move speed is zeroed through the base value, and updateEvents restores it once Time.time
        // passes the stored time. Calling this again replaces the restore time rather than adding
        // to it, so the most recent delay wins.
        setBaseAtt(ATT_MAX_MOVE_SPEED, 0);
        // A timeResetMoveSpeed of 0 means no restore is pending, which is why updateEvents checks
        // for it before comparing times.
        timeResetMoveSpeed = Time.time + delaySecs;
    }

    /// <summary>
    /// Checks for any error condition associated with attempting a basic melee
    /// or ranged attack on the current target in a lightweight way that can
    /// be called frequently.
    /// </summary>
    /// <returns>
    /// True if the attack can begin, false otherwise.
    /// </returns>
    private bool verifyCanAttack(int attIndexRange)
    {
        // Check for dead.
        if (isDead)
        {
            return false;
        }
        // Check for cut-scene active.
        if (StateMgr.instance.cutSceneActive)
        {
            return false;
        }
        // Check for no target.
        if (targetInfo == null)
        {
            onGameMessage("You have no target.");
            return false;
        }
        if (targetInfo.actor == null)
        {
            return false;
        }
        // Check for target dead.
        if (targetInfo.actor.isDead)
        {
            onGameMessage("Your target is dead.");
            return false;
        }
        // Checks that may silently fail every frame come before the messaged ones. The facing and
        // range checks also need targetInfo.t and the target's controller, so the null checks must
        // run first.
        if (actionInfo.isActing)
        {
            return false;
        }
        // Check for stunned.
        if (isStunned)
        {
            return false;
        }
        if (!isVisibleToMe(targetInfo.t))
        {
            onGameMessage("You can't see your target!");
            return false;
        }
        // Check for in melee range.
        float distToTarget = Vector3.Distance(targetInfo.t.position, myTransform.position);
        float distBeginOfAttackRange = getCurrentAtt(attIndexRange);
        // The too-close limit is taken from the raw range before the player's target-radius
        // allowance is added. With a range of 10, anything nearer than 2 is refused, while a
        // player may reach out to 10 plus the target's collider radius.
        float distEndOfAttackRange = distBeginOfAttackRange * 0.2f;

        if (this.isPlayer())
        {
            distBeginOfAttackRange += targetInfo.actor.controller.radius;
        }

        if (distToTarget > distBeginOfAttackRange)
        {
            // An out-of-range target is refused without a message. A player who can use bows is
            // switched to the ranged weapon instead, so the next attempt can use the bow's range.
            if (isPlayer() && asPlayer().canUseItemType(Item.ITEM_TYPE_BOW))
            {
                asPlayer().autoEquipRanged();
            }
            return false;
        }
        if (distToTarget < distEndOfAttackRange)
        {
            onGameMessage("Your target is too close.");
            // Being too close switches a player back to melee. The attack is still refused this
            // time, and only the next attempt uses the new weapon.
            if (isPlayer())
            {
                asPlayer().autoEquipMelee();
            }
            return false;
        }
        if (isUsingBow() && !hasArrows())
        {
            onGameMessage("You need to equip some arrows.");
            return false;
        }
        // Check for faction in PvP combat.
        if (isPlayerControlled())
        {
            // This reads the faction and enemy flag of the global player object, not of this
            // actor. Any player-controlled actor may only attack when that player is an outlaw or
            // the target is flagged as an enemy.
            if (StateMgr.instance.player.factionMgr.currentAlignment != Faction.ALIGN_OUTLAW
                && !StateMgr.instance.player.isTargetEnemy)
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Process the first step of an attack: for a bow, prepare the arrow and
    /// queue the strike; for melee, play the attack animation, queue the strike
    /// and play the swing sound.
    /// </summary>
    public void onPrimaryAttackBegin()
    {
        // Make sure the enemy is in melee/ranged attack range.
        if (!verifyCanAttack(ATT_ATTACK_RANGE))
        {
            return;
        }
        // The bow path queues its strike after 0.6 seconds and melee after 0.4. The arrow is
        // created now so it is already at the mount point while the bow is drawn.
        attackTimer.resetAttackBegin();
        if (isUsingBow())
        {
            // Ranged.
            strikeDelay = 0.6f;
            if (modelMgr.objBolt == null)
            {
                modelMgr.objBolt = createArrow();
            }

            EventInfo evtInfo = new EventInfo(Item.EQUIP_SLOT_PRIMARY, strikeDelay);
            attackTimer.startAttackStrike(evtInfo);
            // Restore the move speed after an arbitrary delay.
            setDelayMoveRestore(1);
        }
        else
        {
            // Melee.
            strikeDelay = 0.4f;
            // Play the attack animation.
            AnimationState animState = modelMgr.onAttackBegin(Item.EQUIP_SLOT_PRIMARY);
            EventInfo evtInfo = new EventInfo(Item.EQUIP_SLOT_PRIMARY, animState, strikeDelay);
            attackTimer.startAttackStrike(evtInfo);

            //Play Swing Sound.
            StateMgr.instance.combatSoundConfig.PlaySwing( modelMgr.getModelEventMgr() );

        } // Melee.
    }

    /// <summary>
    /// Called when a character begins to use their secondary weapon or
    /// object.
    /// </summary>
    public void onSecondaryAttackBegin()
    {
        // Make sure the enemy is in melee/ranged attack range.
        if (!verifyCanAttack(ATT_ATTACK_RANGE_SH))
        {
            return;
        }
        // Only proceed if the dual wield roll succeeds.
        if (!gameEventMgr.dualWieldRoll(externalTargetInfo, targetInfo))
        {
            return;
        }

        strikeDelay = 0.4f;
        // Play the attack animation.
        AnimationState animState = modelMgr.onAttackBegin(Item.EQUIP_SLOT_SECONDARY);
        EventInfo evtInfo = new EventInfo(Item.EQUIP_SLOT_SECONDARY, animState, strikeDelay);
        attackTimerSecondary.resetAttackBegin();
        attackTimerSecondary.startAttackStrike(evtInfo);

        //Play Swing Sound.
        StateMgr.instance.combatSoundConfig.PlaySwing(modelMgr.getModelEventMgr());
    }

    /// <summary>
    /// Called when a physical attack is about to strike the target so the
    /// target can be modified to apply the needed effects of the attack.
    /// </summary>
    public void onPrimaryAttackStrike()
    {
        bool isRangedAttack = isUsingBow();
        // Make sure the enemy is still in attack range and not stunned or dead.
        if (!verifyCanAttack(ATT_ATTACK_RANGE))
        {
            return;
        }
        if (isRangedAttack)
        {
            setDelayMoveRestore(0.5f);
            // Get the animation used to launch the bolt.
            modelMgr.onAttackBegin(Item.EQUIP_SLOT_PRIMARY);
            modelMgr.getObjPrimaryWeapon().animation.CrossFade(ModelMgr.ANIM_ITEM_SHOOT, 0);

            if (modelMgr.objBolt == null)
            {
                modelMgr.objBolt = createArrow();
            }
            // The arrow object is handed over to the bolt, and the reference is cleared so the
            // next shot makes a fresh arrow.
            gameEventMgr.createBasicAttackBolt(externalTargetInfo, targetInfo, modelMgr.objBolt);
            modelMgr.objBolt = null;

            //Play Swing Sound.
            StateMgr.instance.combatSoundConfig.PlaySwing(modelMgr.getModelEventMgr());
        }
        else
        {
            gameEventMgr.onBasicAttack(Item.EQUIP_SLOT_PRIMARY, externalTargetInfo, targetInfo, evtInfoExecute);
        }
        attackTimer.resetAttackStrike();
        // Striking from stealth always ends stealth, after the hit has been resolved.
        if (moveState == STATE_STEALTH)
        {
            setState(STATE_NORMAL);
        }
    }

    public void onSecondaryAttackStrike()
    {
        // Make sure the enemy is in melee/ranged attack range.
        if (!verifyCanAttack(ATT_ATTACK_RANGE_SH))
        {
            return;
        }
        gameEventMgr.onBasicAttack(Item.EQUIP_SLOT_SECONDARY, externalTargetInfo, targetInfo,
            evtInfoExecute);
        attackTimerSecondary.resetAttackStrike();
        if (moveState == STATE_STEALTH)
        {
            setState(STATE_NORMAL);
        }
    }

    // Ranged. Create the particle system that is the arrow.
    private GameObject createArrow()
    {
        GameObject objParticle = ParticleSystemMgr.createParticleSystem(
                GameEventMgr.PS_ARROW_NORMAL,
                modelMgr.getMountPoint(ModelMgr.MOUNT_PRIMARY)
            );

        // Particle effect attached to arrow for magic arrows.
        if (itemInstancePrimary.abilityOnAttack != null
            && itemInstancePrimary.onAttackCharges > 0)
        {
            print("Create arrow particle effect: "
                + itemInstancePrimary.abilityOnAttack.psReady);
            ParticleSystemMgr.createParticleSystem(
                itemInstancePrimary.abilityOnAttack.psReady,
                GameUtil.FindFromBase(objParticle, ModelMgr.OBJECT_NAME_MOUNT_ITEM)
            );
        }
        return objParticle;
    }

    public virtual void onAttackStrike(CombatEvent evt)
    {
        modelMgr.onAttackStrike(evt);
        // Show critical effect if applicable.
        if (evt.isCriticalHit)
        {
            guiGame.notifyStatus(this, StatusMsg.STATUS_CRITICAL);
            StateMgr.instance.combatSoundConfig.PlayCriticalHit(modelMgr.getModelEventMgr());
        }
        else
        {
            // The hit sound uses both attacker and target models, so evt.objTargetInfo.actor must
            // be set here.
            StateMgr.instance.combatSoundConfig.PlayHit(modelMgr.getModelEventMgr(), evt.objTargetInfo.actor.modelMgr.getModelEventMgr());
        }

        // Remove applicable ability effect.
        clearOnAttackTargetOnceAbilities(evt);
    }

    public virtual void onAttackMissed(CombatEvent evt)
    {
        modelMgr.onAttackMissed(evt);
        // Remove applicable ability effect.
        clearOnAttackTargetOnceAbilities(evt);
    }

    /// <summary>
    /// When an actor is blocked.
    /// </summary>
    /// <param name="evt">
    /// The source of the block.
    /// </param>
    public virtual void onAttackBlocked(CombatEvent evt)
    {
        modelMgr.onAttackBlocked(evt);
        clearOnAttackTargetOnceAbilities(evt);
    }

    public virtual void onHit(CombatEvent evt)
    {
        if (isDead)
        {
            return;
        }
        modelMgr.onHit(evt);
        // Immune and absorbed hits skip the interrupt. The NPC still retaliates below whatever
        // kind of hit it was.
        if (evt.wasImmune)
        {
            guiGame.notifyStatus(this, StatusMsg.STATUS_IMMUNE);
        }
        else if (evt.wasAbsorbed)
        {
            guiGame.notifyStatus(this, StatusMsg.STATUS_ABSORB);
        }
        else if ((actionInfo.isActing)
            && actionInfo.canInterrupt)
        {
            // Readjust the current progress and time remaining
            // on the progress bar by adjusting the invoke time.
            float timeLeft = actionInfo.adjustInvokeForInterrupt();
            if (isPlayer())
            {
                guiGame.guiProgress.setProgressTime(timeLeft);
            }
        }
        // Getting a hit while mounted or stealthed
        // causes a player to immediately dismount or leave stealth.
        if (isPlayer())
        {
            ActorPlayer theActor = asPlayer();
            if (theActor.moveState == ActorBase.STATE_RIDING)
            {
                theActor.onActionDismount();
            }
            else if (theActor.moveState == ActorBase.STATE_STEALTH)
            {
                theActor.setState(ActorBase.STATE_NORMAL);
            }
        }
        else
        {
            asNPC().attackTarget(evt.objSrcInfo);
        }
    }

    public void onHitMissed(CombatEvent evt)
    {
        guiGame.notifyStatus(this, StatusMsg.STATUS_MISS, false, Color.grey);
        if (!isPlayer())
        {
            asNPC().attackTarget(evt.objSrcInfo);
        }
    }

    public void onResist(TargetInfo objSrcInfo)
    {
        guiGame.notifyStatus(this, StatusMsg.STATUS_RESIST);
        if (!isPlayer() && objSrcInfo != null)
        {
            asNPC().attackTarget(objSrcInfo);
        }
    }

    public virtual void onHitBlocked(CombatEvent evt)
    {
        modelMgr.onHitBlocked(evt);
        StateMgr.instance.combatSoundConfig.PlayBlock(modelMgr.getModelEventMgr());
        guiGame.notifyStatus(this, StatusMsg.STATUS_BLOCK);
        if (!isPlayer())
        {
            asNPC().attackTarget(evt.objSrcInfo);
        }
        else
        {
            asPlayer().timeBlocked = Time.time;
        }
    }


    public virtual void onAttackParried(CombatEvent evt)
    {
        modelMgr.onAttackParried(evt);
    }

    public virtual void onHitParried(CombatEvent evt)
    {
        modelMgr.onHitParried(evt);
        StateMgr.instance.combatSoundConfig.PlayParry(modelMgr.getModelEventMgr());
        guiGame.notifyStatus(this, StatusMsg.STATUS_PARRY);
        if (!isPlayer())
        {
            asNPC().attackTarget(evt.objSrcInfo);
        }
        else
        {
            asPlayer().timeParried = Time.time;
        }
    }

    /// <summary>
    /// Given an ability, return the group for it.
    /// </summary>
    /// <param name="ability">
    /// The ability.
    /// </param>
    /// <returns>
    /// The stack group used by the ability.
    /// </returns>
    public ActorEffectGroup getEffectGroup(Ability ability)
    {
        return effectGroup[ability.stackGroup];
    }

    public ActorEffectGroup getEffectGroup(Item item)
    {
        // Item slot numbers are used directly as effect group indexes, so every slot must be below
        // TOTAL_ALL_STACK_GROUPS.
        return effectGroup[item.slot];
    }

    public void onCancelAbility(Ability ability)
    {
        ActorEffectGroup group = getEffectGroup(ability);
        if (group != null)
        {
            group.removeAll();
        }
    }

    /// <summary>
    /// Called to begin using an item.
    /// </summary>
    public void onBeginUseItem(Item item)
    {
        actionInfo.setActionInfo(item);
        // Check if we wanted a ready animation:
        if (item.animReady != string.Empty)
        {
            modelMgr.queueAnimation(item.animReady);
        }

        // Use a particle effect for begin spell/ability.
        if (item.psAttackMode != string.Empty)
        {
            ParticleSystemMgr.createParticleSystem(
                item.psAttackMode,
                modelMgr.getMountPoint(ModelMgr.MOUNT_RIGHT_HAND)
            );
        }
    }

    public void onUseItem()
    {
        Item item = actionInfo.item;
        if (item.animAttack != string.Empty)
        {
            modelMgr.queueAnimation(item.animAttack);
        }
        gameEventMgr.onUseItem(
            externalTargetInfo, targetInfo, item
        );
        onActionUseItem();
        // isActing is cleared only after the override hook runs, so onActionUseItem still sees the
        // action in progress.
        actionInfo.isActing = false;
    }

    public virtual void onActionUseItem()
    {
    }

    /// <summary>
    /// Sets up to use an ability that requires a skill check.
    /// </summary>
    /// <param name="abilityInstance">
    /// The ability to use.
    /// </param>
    /// <param name="abilityTarget">
    /// The target of the ability, if required, or null.
    /// </param>
    public void onBeginAbility(AbilityInstance abilityInstance, ActorBase abilityTarget)
    {
        actionInfo.setActionInfo(abilityInstance, abilityTarget);
        // Check if we wanted a ready animation:
        if (abilityInstance.ability.animReady != string.Empty)
        {
            // A positive actDelay stretches the ready animation to fit that delay before it is
            // queued.
            if (abilityInstance.ability.actDelay > 0)
            {
                modelMgr.configAnimationTime(abilityInstance.ability.animReady, abilityInstance.ability.actDelay);
            }
            modelMgr.queueAnimationSequenced(abilityInstance.ability.animReady, 0.1f);
        }

        if (abilityInstance.ability.camShake == Ability.CAMERA_SHAKE_READY)
        {
            gameEventMgr.shakeCamera();
        }

        // Use a particle effect for begin spell/ability.
        GameObject objPS = null;
        if (abilityInstance.ability.psReady != string.Empty)
        {
            // The special mount name "bothHands" creates one system per hand; any other value is
            // looked up as a mount point name.
            if (abilityInstance.ability.psReadyMount == "bothHands")
            {
                objPS = ParticleSystemMgr.createParticleSystem(
                    abilityInstance.ability.psReady,
                    modelMgr.getMountPoint(ModelMgr.MOUNT_RIGHT_HAND)
                );
                objPS = ParticleSystemMgr.createParticleSystem(
                    abilityInstance.ability.psReady,
                    modelMgr.getMountPoint(ModelMgr.MOUNT_LEFT_HAND)
                );
            }
            else
            {
                objPS = ParticleSystemMgr.createParticleSystem(
                    abilityInstance.ability.psReady,
                    modelMgr.getMountPoint(abilityInstance.ability.psReadyMount)
                );
            }
        }
    }

    /// <summary>
    /// Called when the ability with a skill check is cancelled.
    /// </summary>
    /// <param name="abilityInstance">
    /// The ability to cancel.
    /// </param>
    public void onCancelAbility(AbilityInstance abilityInstance)
    {
    }

    /// <summary>
    /// Called when this actor has finished using an ability with a skill check required.
    /// </summary>
    public void onAbility()
    {
        AbilityInstance abilityInstance = actionInfo.abilityInstance;
        // With an attack animation and the default apply event, the action is re-armed with the
        // third argument set to true and activation waits. Otherwise activation happens at once.
        if (abilityInstance.ability.animAttack != string.Empty
            && abilityInstance.ability.applyEvent == Ability.APPLY_DEFAULT)
        {
            modelMgr.queueAnimationSequenced(abilityInstance.ability.animAttack, 0.15f);
            actionInfo.setActionInfo(abilityInstance, actionInfo.abilityTarget, true);
            return;
        }
        else
        {
            onAbilityActivate();
        }
    }

    /// <summary>
    /// Called when the invoke animation is finished to activate the ability
    /// on its target.
    /// </summary>
    public void onAbilityActivate()
    {
        AbilityInstance abilityInstance = actionInfo.abilityInstance;
        // See if we are using it on a specific target:
        if (actionInfo.abilityTarget != null)
        {
            gameEventMgr.onActivateAbility(
                externalTargetInfo, actionInfo.abilityTarget.getExternalTargetInfo(),
                abilityInstance.ability, abilityInstance.skillLevel,
                abilityInstance.getHealthCost(), abilityInstance.getManaCost(),
                true, false
            );
        }
        else
        {
            gameEventMgr.onActivateAbility(
                externalTargetInfo, targetInfo,
                abilityInstance.ability, abilityInstance.skillLevel,
                abilityInstance.getHealthCost(), abilityInstance.getManaCost(),
                true, false
            );
        }
        onActionAbility();
        actionInfo.isActing = false;
    }

    /// <summary>
    /// Forces a cooldown on the ability for this actor.
    /// </summary>
    /// <param name="ability">
    /// The ability.
    /// </param>
    public void resetCooldown(Ability ability)
    {
        // Cooldowns are stored in game ticks, not seconds. At tick 100 with a cooldown of 30 the
        // ability is ready again from tick 130.
        htTimeNextUse[ability.id] = stateMgr.gameTick + ability.cooldown;
    }

    public virtual void onActionAbility()
    {
    }

    /// <summary>
    /// When the game state is loaded, we want to activate any passive abilities
    /// just as though the user had invoked them.
    /// </summary>
    public void activatePassiveAbilities()
    {
        IDictionaryEnumerator iter = abilityMgr.htAbility.GetEnumerator();
        while (iter.MoveNext())
        {
            AbilityInstance ai = (AbilityInstance)iter.Value;
            if (ai.ability.isPassive())
            {
                // Passives are applied with this actor as their own source.
                processAbilityEffects(this, ai.ability, ai.skillLevel);
            }
        }
    }

    public void onCraft()
    {
        Recipe recipe = actionInfo.recipe;
        // Ingredients are checked before create. A false result from create is reported as a full
        // inventory.
        if (recipe.verifyItemReqs(inventory))
        {
            bool result = recipe.create(gameData, inventory);
            if (!result)
            {
                guiGame.guiMessageGame.ShowMessage("Your inventory is full.");
            }
            else
            {
                Item item = gameData.getItem(recipe.itemId);
                guiGame.guiMessageGame.ShowMessage("You crafted a " + item.name);
            }
        }
        else
        {
            guiGame.guiMessageGame.ShowMessage("You are missing some ingredients.");
        }
        onActionCraft();
        // isActing is cleared after onActionCraft, so the hook still sees the craft in progress.
        actionInfo.isActing = false;
    }

    public virtual void onActionCraft()
    {
    }

    /// <summary>
    /// Returns whether this actor is stunned.
    /// </summary>
    /// <returns>
    /// True if this actor is stunned, false otherwise.
    /// </returns>
    public bool stunned()
    {
        return (isStunned);
    }

    /// <summary>
    /// Called to notify this actor that they are stunned.
    /// </summary>
    /// <param name="b">
    /// True to stun this actor, false to stop stunning the actor if stunned.
    /// </param>
    public void setStunned(bool b)
    {
        isStunned = b;
        if (isStunned)
        {
            guiGame.notifyStatus(this, StatusMsg.STATUS_STUN);
            // Stun and knockdown both go through onStunOrKnockdown, with false for stun and true
            // for knockdown. Clearing either flag has no other side effects.
            actionInfo.onStunOrKnockdown(false);
            if (isPlayer())
            {
                guiGame.guiProgress.CancelProgress();
            }
        }
    }

    /// <summary>
    /// If this actor is knocked down, the actor will not be able
    /// to attack or defend.
    /// </summary>
    /// <param name="b">
    /// Set to true if knocked down, false if not.
    /// </param>
    public void setKnockedDown(bool b)
    {
        // Knockdown is ignored once the actor is dead; stun is not.
        if (isDead)
        {
            return;
        }
        isKnockedDown = b;
        if (isKnockedDown)
        {
            actionInfo.onStunOrKnockdown(true);
            if (isPlayer())
            {
                guiGame.guiProgress.CancelProgress();
            }
        }
    }

    /// <summary>
    /// Removes all effect groups that change the movement state.
    /// </summary>
    private void removeMoveStateEffects()
    {
        for (int i = 0; i < LAST_ABILITY_STACK_UPDATE; i++)
        {
            // Groups that are already in the middle of removing are skipped, so a removal that
            // leads back into a state change does not clear the same group a second time.
            if (effectGroup[i].hasEffectType(Effect.EFFECT_MOVE_STATE_CHANGE)
                && !(effectGroup[i].removing))
            {
                effectGroup[i].removeAll();
            }
        }
    }

    /// <summary>
    /// Called when the actor is spotted by an NPC. Ends stealth if the actor
    /// is stealthed.
    /// </summary>
    public void onSpotted()
    {
        if (moveState == STATE_STEALTH)
        {
            setState(STATE_NORMAL);
            onGameMessage("You are no longer stealthed.");
        }
    }

    /// <summary>
    /// Set the actor's movement state, cleaning up the previous state and
    /// setting the animations for the new one.
    /// </summary>
    /// <param name="st">
    /// New player state for movement.
    /// </param>
    public void setState(int st)
    {
        // Returning early for an unchanged state keeps the cleanup below from running twice, for
        // example calling onDismount again while already riding.
        if (moveState == st)
        {
            return;
        }
        int oldState = moveState;
        // Clean up the previous movement state.
        if (oldState == STATE_RIDING)
        {
            currentMoveSpeed = 0;
            if (ridable != null)
            {
                ridable.onDismount();
            }
            // The mount is dismounted before the reference is cleared, so leaving the riding state
            // always releases the horse.
            ridable = null;
        }
        else if (oldState == STATE_SWIMMING)
        {
            enableVerticalMove = false;
            moveVerticalAnim = ModelMgr.ANIM_CLIMB;
        }
        else if (oldState == STATE_STEALTH)
        {
            modelMgr.onTransparentState(false);
            removeMoveStateEffects();
        }
        else if (oldState == STATE_LEVITATE)
        {
            removeMoveStateEffects();
        }
        // Set up the new movement state.
        moveState = st;
        if (moveState == STATE_NORMAL)
        {
            walkAnim = ModelMgr.ANIM_WALK;
            runAnim = getRunAnim();
            moveBackAnim = ModelMgr.ANIM_WALK_BACK;
            idleAnim = ModelMgr.ANIM_IDLE;
            moveVerticalAnim = ModelMgr.ANIM_CLIMB;
        }
        else if (moveState == STATE_RIDING)
        {
            walkAnim = ModelMgr.ANIM_RIDE;
            runAnim = ModelMgr.ANIM_RIDE;
            moveBackAnim = ModelMgr.ANIM_RIDE;
            idleAnim = ModelMgr.ANIM_RIDE_IDLE;
            moveVerticalAnim = ModelMgr.ANIM_RIDE_IDLE;
            currentMoveSpeed = 0.01f;
            enableVerticalMove = false;
        }
        else if (moveState == STATE_SWIMMING)
        {
            walkAnim = ModelMgr.ANIM_SWIM;
            runAnim = ModelMgr.ANIM_SWIM;
            moveBackAnim = ModelMgr.ANIM_SWIM;
            idleAnim = ModelMgr.ANIM_SWIM_IDLE;
            moveVerticalAnim = ModelMgr.ANIM_SWIM;
            enableVerticalMove = true;
        }
        else if (moveState == STATE_STEALTH)
        {
            walkAnim = ModelMgr.ANIM_WALK_STEALTH;
            runAnim = ModelMgr.ANIM_WALK_STEALTH;
            moveBackAnim = ModelMgr.ANIM_WALK_STEALTH;
            modelMgr.onTransparentState(true);
        }
        else if (moveState == STATE_LEVITATE)
        {
            walkAnim = ModelMgr.ANIM_LEVITATE;
            runAnim = ModelMgr.ANIM_LEVITATE;
            moveBackAnim = ModelMgr.ANIM_LEVITATE;
            idleAnim = ModelMgr.ANIM_LEVITATE;
            moveVerticalAnim = ModelMgr.ANIM_LEVITATE;
        }
    }

    /// <summary>
    /// Return the run animation depending on the current state.
    /// </summary>
    /// <returns>
    /// The run animation for the current state.
    /// </returns>
    public virtual string getRunAnim()
    {
        return ModelMgr.ANIM_RUN;
    }

    /// <summary>
    /// Find the first found animation out of the two passed.
    /// </summary>
    /// <param name="animName1">
    /// First animation clip name.
    /// </param>
    /// <param name="animName2">
    /// Second animation clip name.
    /// </param>
    /// <returns>
    /// The first animation that is present and recognized.
    /// </returns>
    public string getFirstFoundAnim(string animName1, string animName2)
    {
        // Unity's Animation indexer returns null for an unknown clip name. The result is null when
        // none of the names exist.
        if (modelMgr.modelAnimation[animName1] != null)
        {
            return animName1;
        }
        else if (modelMgr.modelAnimation[animName2] != null)
        {
            return animName2;
        }
        return null;
    }

    /// <summary>
    /// Find the first found animation out of the three passed.
    /// </summary>
    /// <param name="animName1">
    /// First animation clip name.
    /// </param>
    /// <param name="animName2">
    /// Second animation clip name.
    /// </param>
    /// <param name="animName3">
    /// Third animation clip name.
    /// </param>
    /// <returns>
    /// The first animation that is present and recognized.
    /// </returns>
    public string getFirstFoundAnim(string animName1, string animName2, string animName3)
    {
        if (modelMgr.modelAnimation[animName1] != null)
        {
            return animName1;
        }
        else if (modelMgr.modelAnimation[animName2] != null)
        {
            return animName2;
        }
        else if (modelMgr.modelAnimation[animName3] != null)
        {
            return animName3;
        }
        return null;
    }

    /// <summary>
    /// Set the RidableHorse (mount controller) information associated with
    /// this actor.
    /// </summary>
    /// <param name="ridable">
    /// The RidableHorse information, null to clear the information.
    /// </param>
    public void setRidableInfo(RidableHorse ridable)
    {
        this.ridable = ridable;
    }

    /// <summary>
    /// Called by player to demount if they are riding.
    /// </summary>
    public void onActionDismount()
    {
        if (moveState != STATE_RIDING)
        {
            return;
        }
        ridable.onActionDismount();
    }

    /// <summary>
    /// Called by player to defend themselves with a shield or weapon.
    /// </summary>
    public void onActionDefend()
    {
        // Defending turns auto-attack on for a player who has it off.
        if (isPlayer() && !asPlayer().isAutoAttack)
        {
            asPlayer().toggleAttack();
        }
        isDefend = true;
        // Block with a shield.
        if (isUsingShield())
        {
            modelMgr.queueAnimation(ModelMgr.ANIM_BLOCK, 0.2f);
        }
        // Parry with weapon.
        else if (isDualWielding() && modelMgr.weaponsInHand)
        {
            modelMgr.queueAnimation(ModelMgr.ANIM_DUAL_PARRY, 0.2f);
        }
        else if (hasWeaponEquipped() && modelMgr.weaponsInHand)
        {
            modelMgr.queueAnimation(ModelMgr.ANIM_PARRY, 0.2f);
        }
        else
        {
            // No animation available for defense.
            isDefend = false;
        }
        if (isDefend)
        {
            // A successful defend halts movement for one second and lasts one second.
            setDelayMoveRestore(1);
            timeDefendDone = Time.time + 1;
        }
    }

    /// <summary>
    /// Returns the center of the bounds of the skinned mesh renderer.
    /// </summary>
    /// <returns>
    /// The world position of the center of the model's bounds.
    /// </returns>
    public Vector3 getModelCenter2()
    {
        // This is the world-space center of the mesh bounds.
        return this.skinnedMesh.renderer.bounds.center;
    }

    public virtual bool isPlayer()
    {
        return false;
    }

    /// <summary>
    /// Return whether the character is controlled by a player
    /// or AI.
    /// </summary>
    /// <returns>
    /// True if this is a player (ally or enemy), false otherwise.
    /// </returns>
    public virtual bool isPlayerControlled()
    {
        return false;
    }

    public virtual void onDeath(ActorBase srcActor)
    {
    }

    public virtual void onEquippedSlotChange(int slotId)
    {
    }

    public virtual void onEquipItemInstance(ItemInstance itemInstance, bool applyEffects)
    {
    }

    public virtual void onUnequipItemInstance(ItemInstance itemInstance)
    {
    }

    /// <summary>
    /// Used when the game loads at idle state to get the unit standing
    /// with any equipment they might have equipped on.
    /// </summary>
    public void initEquipment()
    {
        // EQUIP_SLOT_NONE serves as the slot count: every slot below it is refreshed.
        for (int i = 0; i < Item.EQUIP_SLOT_NONE; i++)
        {
            onEquippedSlotChange(i);
        }
    }

    private float clamp(float f, float min, float max)
    {
        if (f < min)
        {
            return min;
        }
        else if (f > max)
        {
            return max;
        }
        return f;
    }

    private int clamp(int n, int min, int max)
    {
        if (n < min)
        {
            return min;
        }
        else if (n > max)
        {
            return max;
        }
        return n;
    }

    public float getBaseAtt(int att)
    {
        return attBase[att];
    }

    public int getBaseAttInt(int att)
    {
        return (int)attBase[att];
    }

    /// <summary>
    /// Returns the sum of base and modified values of an attribute.
    /// </summary>
    public float getCurrentAtt(int att)
    {
        // Base and modifier are added, then clamped to 0 through 1000, so a total pushed negative
        // by modifiers reads as 0.
        return clamp(attBase[att] + attMod[att], 0, 1000);
    }

    public int getCurrentAttInt(int att)
    {
        // The sum is truncated before clamping: 12.9 becomes 12 and -0.5 becomes 0.
        return clamp((int)(attBase[att] + attMod[att]), 0, 1000);
    }

    public float getCurrentAttPercentAsMultiplier(int att)
    {
        // The total is read as a percent bonus. A total of 25 gives 1.25 and -40 gives 0.6; the
        // result is clamped to 0 through 2, so -150 gives 0 and 150 gives 2.
        float percent = attBase[att] + attMod[att];
        percent *= 0.01f;
        float ret = 1f + percent;
        return clamp(ret, 0, 2);
    }

    public float getCurrentAttWithPercentModifier(int att)
    {
        // Here the modifier scales the base instead of adding to it. Base 40 with modifier 50
        // gives 40 + 20 = 60. The result is clamped to 0 through 100, and with a base of 0 it
        // stays 0 whatever the modifier.
        float percent = attMod[att] * 0.01f;
        float newVal = attBase[att] + (attBase[att] * percent);
        return clamp(newVal, 0, 100);
    }

    public void setBaseAtt(int att, float val)
    {
        attBase[att] = val;
    }

    public void setBaseAttInt(int att, int val)
    {
        attBase[att] = val;
    }

    /// <summary>
    /// Direct access to modifying current att on equip, unequip, abilities.
    /// </summary>
    public void modifyAtt(int att, float val)
    {
        attMod[att] += val;
    }

    public void modifyAttInt(int att, int val)
    {
        attMod[att] += val;
    }

    public StateMgr getStateMgr()
    {
        return stateMgr;
    }

    public ActorPlayer asPlayer()
    {
        // This is a direct cast, so it throws on the wrong actor type. Callers check isPlayer
        // first.
        return (ActorPlayer)this;
    }

    public ActorNPC asNPC()
    {
        // This is a direct cast, so it throws when called on a player.
        return (ActorNPC)this;
    }

    /// <summary>
    /// Returns the unmodified base move speed.
    /// </summary>
    /// <returns>
    /// The unmodified base move speed now.
    /// </returns>
    public virtual float getBaseMoveSpeed()
    {
        return GameDataMgr.instance.gameDataLoader.playerMoveSpeed;
    }

    /// <summary>
    /// Check if the actor has a melee weapon equipped in the primary slot.
    /// </summary>
    /// <returns>
    /// True if this actor has a weapon equipped, false otherwise.
    /// </returns>
    public bool hasWeaponEquipped()
    {
        if (itemInstancePrimary == null)
        {
            return false;
        }
        return itemInstancePrimary.item.isMeleeWeapon();
    }

    /// <summary>
    /// Return if this actor has a melee primary weapon, or no primary item
    /// at all (true), or another item such as a ranged weapon in the primary
    /// slot (false).
    /// </summary>
    /// <returns>
    /// True if no primary item or a melee primary weapon is equipped,
    /// false otherwise.
    /// </returns>
    public bool isPrimaryMeleeWeapon()
    {
        // Unlike hasWeaponEquipped, an empty primary slot counts as melee here.
        if (itemInstancePrimary == null)
        {
            return true;
        }
        return itemInstancePrimary.item.isMeleeWeapon();
    }

    /// <summary>
    /// Return if this actor has a melee secondary weapon, or no secondary item
    /// at all (true), or another item in the secondary slot (false).
    /// </summary>
    /// <returns>
    /// True if no secondary item or a melee secondary weapon is equipped,
    /// false otherwise.
    /// </returns>
    public bool isSecondaryMeleeWeapon()
    {
        if (itemInstanceSecondary == null)
        {
            return true;
        }
        return itemInstanceSecondary.item.isMeleeWeapon();
    }

    /// <summary>
    /// Checks if this actor's primary weapon is a bow of any kind.
    /// </summary>
    /// <returns>
    /// True if this actor is using a bow, false otherwise.
    /// </returns>
    public bool isUsingBow()
    {
        if (itemInstancePrimary == null)
        {
            return false;
        }
        return itemInstancePrimary.item.isBow();
    }

    /// <summary>
    /// Determines if this actor's secondary item is arrows.
    /// </summary>
    /// <returns>
    /// True if the secondary item is arrows, false otherwise.
    /// </returns>
    public bool hasArrows()
    {
        if (itemInstanceSecondary == null)
        {
            return false;
        }
        return itemInstanceSecondary.item.isArrows();
    }

    /// <summary>
    /// Check if this actor has melee weapons in both the primary
    /// and the secondary slot.
    /// </summary>
    /// <returns>
    /// True if both hands have melee weapons in them, false otherwise.
    /// </returns>
    public bool isDualWielding()
    {
        if (itemInstanceSecondary == null)
        {
            return false;
        }
        if (!itemInstanceSecondary.item.isMeleeWeapon())
        {
            return false;
        }
        if (itemInstancePrimary == null)
        {
            return false;
        }
        if (!itemInstancePrimary.item.isMeleeWeapon())
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// This method determines if an actor is currently
    /// using a shield as it's secondary item.
    /// </summary>
    /// <returns>
    /// True if the actor is using a shield, false otherwise.
    /// </returns>
    public bool isUsingShield()
    {
        if (itemInstanceSecondary == null)
        {
            return false;
        }
        return itemInstanceSecondary.item.isShield();
    }

    /// <summary>
    /// Use one arrow - the Inventory method does the work.
    /// </summary>
    public void consumeAmmo()
    {
        inventory.consumeItem(Item.EQUIP_SLOT_SECONDARY);
    }

    /// <summary>
    /// Makes the actor face the direction of their current or last target.
    /// </summary>
    public void faceTarget()
    {
        if (targetInfo == null)
        {
            return;
        }
        Vector3 toTarget = targetInfo.t.position - myTransform.position;
        // Height is dropped so the actor only turns around the vertical axis.
        toTarget.y = 0;
        Quaternion rot = Quaternion.LookRotation(toTarget);
        myTransform.rotation = rot;
    }

    /// <summary>
    /// Makes the actor face the direction of the world point passed.
    /// </summary>
    /// <param name="pos">
    /// A world position in the current space (not local).
    /// </param>
    public void facePos(Vector3 pos)
    {
        Vector3 toTarget = pos - myTransform.position;
        toTarget.y = 0;
        Quaternion rot = Quaternion.LookRotation(toTarget);
        myTransform.rotation = rot;
    }

    /// <summary>
    /// Calculates a vector to the passed transform and normalizes it.
    /// Does a dot product with my forward.
    /// </summary>
    /// <param name="t">
    /// The transform to check against.
    /// </param>
    /// <returns>
    /// True if "t" is roughly in front of me, false otherwise.
    /// </returns>
    public bool isVisibleToMe(Transform t)
    {
        dir = t.position - myTransform.position;
        // The threshold 0.2 is the cosine of roughly 78 degrees, so a target counts as visible
        // anywhere within about 78 degrees either side of forward. A target at exactly this
        // actor's position normalizes to a zero vector, giving a dot of 0 and a result of false.
        // This writes the shared field dir rather than a local.
        if (Vector3.Dot(dir.normalized, myTransform.forward) > 0.2f)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Calculates a vector to the passed transform and normalizes it.
    /// Does a dot product with my forward.
    /// </summary>
    /// <param name="t">
    /// The transform to check against.
    /// </param>
    /// <returns>
    /// True if "t" is in front of me, false otherwise.
    /// </returns>
    public bool isInFrontOfMe(Transform t)
    {
        dir = t.position - myTransform.position;
        // The threshold 0.5 is the cosine of 60 degrees, so this is a narrower cone than
        // isVisibleToMe: a target 70 degrees off forward is visible but not in front. It also
        // overwrites the shared dir field.
        if (Vector3.Dot(dir.normalized, myTransform.forward) > 0.5f)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Does a dot product of the actor's forward with my forward.
    /// </summary>
    /// <param name="actor">
    /// The actor to check against.
    /// </param>
    /// <returns>
    /// True if I face the same way as the actor.
    /// </returns>
    public bool isBehindActor(ActorBase actor)
    {
        // Only the two facing directions are compared, not the positions. Any heading within 90
        // degrees of the other actor's heading counts, even when this actor stands in front of it.
        if (Vector3.Dot(actor.myTransform.forward, myTransform.forward) > 0)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Return if the unit is stealthed or not - player only.
    /// </summary>
    /// <returns>
    /// True if the character is stealthed, false otherwise.
    /// </returns>
    public bool isStealthed()
    {
        // Only players are ever reported as stealthed; an NPC in STATE_STEALTH returns false.
        if (isPlayer() && asPlayer().moveState == STATE_STEALTH)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Check if a specific ability is ready to use by looking
    /// up the map with the ability id, and comparing the
    /// tick set when the ability was invoked with the
    /// global tick counter.
    /// </summary>
    /// <param name="ability">
    /// The ability to check the readiness of.
    /// </param>
    /// <returns>
    /// true if the ability is ready to use, false otherwise.
    /// </returns>
    public bool isAbilityReadyToUse(Ability ability)
    {
        // First time used, no start delay set.
        if (htTimeNextUse[ability.id] == null)
        {
            return true;
        }
        // There is a start delay set, the time period to wait has expired.
        else if ((int)(htTimeNextUse[ability.id]) <= stateMgr.gameTick)
        {
            return true;
        }
        // There is a start delay set, the time period to wait has not yet expired.
        else
        {
            return false;
        }
    }

    public bool isInCombat()
    {
        // The actor counts as in combat up to and including nextOutOfCombatTick.
        if (nextOutOfCombatTick < stateMgr.gameTick)
        {
            return false;
        }
        return true;
    }

    public static string getNewActorId()
    {
        return (string.Empty + nextActorId++);
    }
}
