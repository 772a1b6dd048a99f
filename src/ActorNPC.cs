/*
 * Drives a non-player character from creation to removal: PrepareForLoad derives level, attributes
 * and stats from the Npc record, and FinishLoad, run afterwards, binds an inventory, builds the
 * character controller, registers with StateMgr and creates the NpcController. Each frame onUpdate
 * moves the actor, picks animations and tracks the ground below it. Each game tick onTick handles
 * regeneration, effects and the removal countdown, and returns false once the NPC should go.
 * OnTargetWake builds the model on first use and shows it, while OnTargetSleep hides or destroys
 * it. saveToStream and loadFromStream must keep the same field order.
 */
using UnityEngine;
using System;
using System.Collections;

public class ActorNPC : ActorBase {
	/// <summary>
	/// Starting value for aggroRange on every new instance.
	/// </summary>
	public static float DEFAULT_AGGRO_RANGE = 15.0f;
	
	/// <summary>
	/// Status codes returned by getQuestForPlayerStatus; updateOverheadIcon maps each one to an
	/// overhead icon.
	/// </summary>
	public static int QUEST_STATUS_PLAYER_NONE = 0;
	public static int QUEST_STATUS_PLAYER_GIVE = 1;
	public static int QUEST_STATUS_PLAYER_GIVE_FUTURE = 2;
	public static int QUEST_STATUS_PLAYER_COMPLETE = 3;
	
	/// <summary>
	/// UpdateWorldInfo hides the shadow sprite when distFromPlayer, refreshed in onTick, exceeds
	/// this distance.
	/// </summary>
	public static float NPC_SHADOW_DISTANCE = 20f;
	
	/// <summary>
	/// onDeath sends this name through SendMessage to the game manager object, so any method with
	/// this name on that object runs.
	/// </summary>
	private static string MSG_ON_NPC_DEATH = "onNpcDeath";
	
	public float aggroRange = DEFAULT_AGGRO_RANGE;

	public string npcId;
	public Npc npc;
	public string inventoryId; //used to lookup inventory in stateMgr, which lets the npc owner live forever after destroyning.
	public bool isAggro = false;
	public Faction faction;
	/// <summary>
	/// Counts game ticks once dead or forceRemove is set. onDeath sets it to 60 or 150 and onLoot
	/// sets it to 0; below 1 the corpse sinks and loses its sprites, and below 0 onTick reports
	/// removal.
	/// </summary>
	public int ticksUntilRemove = 0;
	public bool useGravity;
	public SpawnPoint spawnPoint = null;
	public GameObject spawnPointObj;
	/// <summary>
	/// Holds this placeholder until setSpawnPoint runs; saveToStream writes it as is.
	/// </summary>
	Vector3 spawnPointPos = new Vector3(-99999f, -99999, -999990);
	/// <summary>
	/// Captured in PrepareForLoad before any movement; FinishLoad uses it as the first move target
	/// and roam target.
	/// </summary>
	public Vector3 homePos;
	public Quaternion originalRotation;
	public NpcController npcController;
	public Vector3 targetPos;
	private Vector3 moveDirection;
	public float distToTargetPos;
	/// <summary>
	/// Refreshed from CollisionFlags after each gravity Move. With normal gravity movement, false
	/// keeps Move running even at zero speed so the NPC keeps falling.
	/// </summary>
	private bool grounded = false;
	private Ray moveRay;
	/// <summary>
	/// Set when a side collision left the NPC less than 0.01 units from where the move began;
	/// updateAnimation then plays idle or ready instead of walking.
	/// </summary>
	public bool movementBlocked = false;
	private bool doMove = true;
	private ActorPlayer player;
	public bool isPet = false;
	public bool isPlayerSummoned = false;
	public float roamRange;
	public bool roamWaypointsOnly = false;
	public float roamDelay = 15.0f;
	public ActionScriptMgr scriptMgr;
	public float distFromPlayer;
	public bool forceRemove = false;
	public GameObject objWaker;
	public int tickDied;
	bool hasDeathStreak = false;
	
	Transform camTransform;
	RaycastHit hit;
	/// <summary>
	/// Reach from the controller's centre offset plus its radius, recomputed by updateAttackRange;
	/// 1.7 is used while there is no controller.
	/// </summary>
	private float baseRange = 1.7f;
	private float defaultWeaponRange = 1.5f;
	Vector3 rayStart;
	/// <summary>
	/// Starts far from any real position so the first UpdateWorldInfo call passes the 0.01 movement
	/// check and casts its ray.
	/// </summary>
	Vector3 lastRayStart = new Vector3(-9999, -9999, -9999);
	Vector3 surface;
	Vector3 move;
	CollisionFlags colFlags;
	Vector3 targetDir;
	Quaternion targetRot; //for smoothing rotation.
	Vector3 moveStartPos;
	float distMoved;
	Collider[] hits;
	
	// prepare for load is the first part of creating a new npc.
	public void PrepareForLoad() {
		initialized = false;
		Initialize();
		
		myTransform = transform;
		stateMgr = StateMgr.instance;
		gameEventMgr = stateMgr.gameEventMgr;
		guiGame = stateMgr.getGuiOverlayGame();
		prefabMgr = stateMgr.prefabMgr;
		
		homePos = myTransform.position;
		moveDirection = Vector3.zero;
		originalRotation = myTransform.localRotation;
		player = StateMgr.instance.player;
		
		// npcId must be set before this call; the record supplies the name, level range, faction,
		// stats and movement style.
		npc = gameData.getNpc(npcId);
		gameObject.name = npc.name;
		setDefaultAnims();
		
		// Unique NPCs use their record id as the inventory key, so every instance of that NPC
		// resolves to the same inventory in StateMgr.
		if (npc.isUnique) {
			inventoryId = npc.id;
		}
		else {
			inventoryId = string.Empty;
		}
				
		moveRay = new Ray(Vector3.zero, Vector3.zero); //default
		externalTargetInfo = new TargetInfo(TargetInfo.TARGET_TYPE_NPC, gameObject);
		
		// calculate level
		if (npc.minLevel < 0) {
			int minLevel = StateMgr.instance.player.level + npc.minLevel;
			int maxLevel = StateMgr.instance.player.level + npc.maxLevel;
			if (minLevel < 1) minLevel = 1;
			level = UnityEngine.Random.Range(minLevel, maxLevel + 1);
		} else {
			// The integer Random.Range excludes its upper bound, hence the +1: minLevel 4 and
			// maxLevel 6 yield 4, 5 or 6.
			level = UnityEngine.Random.Range(npc.minLevel, npc.maxLevel + 1);
		}
		
		faction = gameData.getFaction(npc.factionId);

		//set basic attributes
		calcBaseAttributes();
		attBase[ATT_MAX_MOVE_SPEED] = npc.moveSpeed;
		
		// Derived stats are computed before health and mana are filled, so the maximums already
		// reflect this level and these attributes.
		calcDerivedStats();
		calcDefaultAttackStats();
		updateAttackRange();
		
		currentHealth = maxHealth;
		currentMana = maxMana;
		
		// Flying NPCs skip gravity in both onUpdate and updateMovement.
		useGravity = true;
		if (npc.moveStyle == Npc.MOVE_FLYING) {
			useGravity = false;
		}

		// Camera.main must exist here; UpdateWorldInfo turns the overhead icon toward this
		// transform.
		camTransform = Camera.main.transform;
	}

	// finish loading the creature. Will be good to do this sometime next frame after PrepareForLoad
	public void FinishLoad() {
		// A unique NPC's inventory can already exist from an earlier instance and is kept.
		// Otherwise a new inventory is created and filled with forced loot, and merchants always
		// restock.
		inventory = StateMgr.instance.getInventoryById(inventoryId);
		if (inventory == null) {
			//create inventory
			inventoryId = StateMgr.instance.createNpcInventory( this );
			inventory = StateMgr.instance.getInventoryById( inventoryId );
			spawnLootContents( true );
		}
		else if (npc.isMerchant) {
			//refresh inventory
			spawnLootContents( true );
		}
		inventory.setOwner(this);
		
		gameMgr = StateMgr.instance.gameObject;
		zoneInfo = stateMgr.getZoneInfo();
		// The controller exists only from here on, so updateAttackRange calls made during
		// PrepareForLoad fall back to the 1.7 base reach.
		createCharacterController();
		controller.stepOffset = 0.5f;
		
		//add to actors
		stateMgr.addNpc(this);
		
		targetPos = homePos;
		// onTick and onUpdate both call into npcController, so neither may run before FinishLoad.
		npcController = new NpcController(this);
		npcController.roamTargetPos = homePos;
		
		// The script manager is created only for NPCs whose record lists scripts; addActionScript
		// can still create it later.
		if (npc.scriptList.Count > 0) {
			ensureScriptMgr();
		}

		//pets
		if (isPet) {
			// configureAsPlayerPet sets the controller state, so it must follow the NpcController
			// creation above.
			configureAsPlayerPet();
		}

		//guards must have a primary weapon.
		if (!npc.isMerchant && inventory.getItemInstance(Item.EQUIP_SLOT_PRIMARY) == null) {
			//pick a random weapon
			int slotId = inventory.findBestMeleeWeaponInBackpack();
			if (slotId > -1) {
				inventory.swapItemSlots(slotId, Item.EQUIP_SLOT_PRIMARY);
			}
		}
		
		//if zone is preSpawn, we need to wake up model
		if (StateMgr.instance.getZoneInfo().preSpawn()) {
			OnTargetWake();
			positionController();
			if (isDead) {
				positionControllerDead();
				clampDeathAnim();
				GameUtil.disableAllParticleEffects(modelMgr.model);
			}
			
			//disable collision with other dead people
			foreach (ActorNPC npcActor in StateMgr.instance.npcListAll) {
				if (npcActor == this)
					continue;
				if (npcActor.isDead && npcActor.controller != null) {
					Physics.IgnoreCollision(npcActor.controller, controller);
				}
			}
		}
	} //FinishLoad

	/// <summary>
	/// Assigns the standard animation names without checking the model; createModel replaces them
	/// with fallbacks the model actually has.
	/// </summary>
	public void setDefaultAnims() {
		walkAnim = ModelMgr.ANIM_WALK;
		runAnim = ModelMgr.ANIM_RUN;
		moveBackAnim = ModelMgr.ANIM_WALK_BACK;
		idleAnim = ModelMgr.ANIM_IDLE;
		moveVerticalAnim = ModelMgr.ANIM_CLIMB;
		readyAnim = ModelMgr.ANIM_READY_DEFAULT;
	}

	//Set animations for swimming
	public void setSwimmingAnims() {
		// If the model has no swim clip, the current animations are left unchanged.
		if (modelMgr.modelAnimation[ModelMgr.ANIM_SWIM] == null)
			return;

		walkAnim = ModelMgr.ANIM_SWIM;
		runAnim = ModelMgr.ANIM_SWIM;
		moveBackAnim = ModelMgr.ANIM_SWIM;
		idleAnim = ModelMgr.ANIM_SWIM_IDLE;
		moveVerticalAnim = ModelMgr.ANIM_SWIM;
		readyAnim = ModelMgr.ANIM_SWIM_IDLE;
	}
	
	//set up npc to do all action scripts
	public void ensureScriptMgr() {
		// Created lazily, so repeated calls keep a single manager.
		if (scriptMgr == null) {
			scriptMgr = new ActionScriptMgr(this);
		}
	}
	
	//create a specific action script for this NPC
	public void addActionScript(string scriptId, bool allowDuplicates) {
		ensureScriptMgr(); //make sure we have a manager installed
		scriptMgr.addScriptInstance(scriptId, allowDuplicates);
	}
	
	/// <summary>
	/// Builds the ModelMgr and chooses each animation as the first listed clip the model has; a
	/// model with no walk clip, for example, walks with its run clip. It then lifts the transform
	/// so the controller starts above the ground.
	/// </summary>
	private void createModel() {
		//Instantiate model
		modelMgr = new ModelMgr(this);
		model = modelMgr.getModel();
		skinnedMesh = (SkinnedMeshRenderer)model.GetComponentInChildren(typeof(SkinnedMeshRenderer));
		GameUtil.setLayerRecursively(model, TagInfo.LAYER_ACTOR_MODEL);
		
		readyAnim = ModelMgr.ANIM_READY_DEFAULT;
		hitAnim = ModelMgr.ANIM_HIT_DEFAULT;
		walkAnim = getFirstFoundAnim(ModelMgr.ANIM_WALK, ModelMgr.ANIM_RUN);
		runAnim = getFirstFoundAnim(ModelMgr.ANIM_RUN, ModelMgr.ANIM_WALK);
		moveBackAnim = getFirstFoundAnim(ModelMgr.ANIM_WALK_BACK, ModelMgr.ANIM_WALK, ModelMgr.ANIM_RUN);
		idleAnim = getFirstFoundAnim(ModelMgr.ANIM_IDLE, ModelMgr.ANIM_IDLE);
		moveVerticalAnim = getFirstFoundAnim(ModelMgr.ANIM_CLIMB, ModelMgr.ANIM_RUN);

		positionController();
		
		// Example: controller height 2 and centre y 0.5 give offset 0.5, so a model without an
		// animation-based collider is raised by 2.65.
		float offset = controller.height/2 - controller.center.y; //determines on which axis we should lift our model up.
		Vector3 pos = myTransform.position;

		if (modelMgr.modelEventMgr.autoCalcCollider) {
			pos.y += 0.1f; //don't need offset if we base collider off animation.
		} else {
			pos.y += offset + 2.15f; //generic offset
		}
		
		myTransform.position = pos;
		
		//Create shadow projector
		if (enableActorShadows) {
			createShadow();
		}
		
		updateOverheadIcon();
		// Only humanoid NPCs get equipment attached to their model.
		if (npc.isHumanoid) {
			initEquipment();
		}
	}

	public void setSpawnPoint(SpawnPoint sp) {
		spawnPoint = sp;
		// Kept so saveToStream can write where this NPC spawned.
		spawnPointPos = sp.myTransform.position;
		spawnPointObj = sp.gameObject;
	}

	private void calcBaseAttributes() {
		//if minLevel is < 0, it means this is an arena NPC, so we set its attributes based
		//on player level
		if (npc.minLevel < 0) {
			// Integer division: level 7 gives 10 + 2 = 12 for every primary attribute.
			int att = 10 + level/3;
			setBaseAtt(ATT_STRENGTH, att);
			setBaseAtt(ATT_AGILITY, att);
			setBaseAtt(ATT_ENDURANCE, att);
			setBaseAtt(ATT_INTELLECT, att);
			setBaseAtt(ATT_SPIRIT, att);
		} else {
			setBaseAtt(ATT_STRENGTH, npc.str);
			setBaseAtt(ATT_AGILITY, npc.agi);
			setBaseAtt(ATT_ENDURANCE, npc.end);
			setBaseAtt(ATT_INTELLECT, npc.intellect);
			setBaseAtt(ATT_SPIRIT, npc.spi);
		}

		//Default Resists
		setBaseAtt(ATT_FIRE_RESIST, npc.fireResist);
		// The nature resist takes its value from the record's poisonResist field.
		setBaseAtt(ATT_NATURE_RESIST, npc.poisonResist);
		setBaseAtt(ATT_ALTERATION_RESIST, npc.alterationResist);
		setBaseAtt(ATT_WRATH_RESIST, npc.wrathResist);
		setBaseAtt(ATT_ICE_RESIST, npc.iceResist);
	}
	
	public void onUpdate() {
		//model was destroyed
		if (skinnedMesh == null) {
			return;
		}
		
		//Do not update layer is not ACTOR_MODEL
		if (modelMgr.model.layer == 0) {
			return;
		}

		//Dead state
		if (isDead) {
			// A corpse only receives applied force and gravity; once the countdown is below 1 it
			// sinks one unit per second.
			if (applyForce) {
				updateAppliedForce();
				if (npc.moveStyle == Npc.MOVE_NORMAL && useGravity) {
					controller.Move(Physics.gravity * Time.deltaTime);
				}
			}
			if (ticksUntilRemove < 1) {
				myTransform.position += Vector3.down * Time.deltaTime; //jedi vanish
				// The flag makes sure the DeathStreak effect is created only once per corpse; it
				// is raised half a unit above the mesh centre mount.
				if (!hasDeathStreak) {
					hasDeathStreak = true;
					GameObject ps = ParticleSystemMgr.createParticleSystem("DeathStreak", modelMgr.getMountPoint(ModelMgr.MOUNT_MESH_CENTER));
					ps.transform.localPosition = ps.transform.localPosition + new Vector3(0, 0.5f, 0);
				}
			}
			
			return; 
		}
		
		if (forceRemove && ticksUntilRemove < 1) {
			// On the last ticks before a forced removal the model switches to its transparent
			// state.
			modelMgr.onTransparentState(true);
		}
		
		// Aggro NPCs and pets update their controller every frame; idle ones are updated once per
		// tick in onTick.
		if (isAggro || isPet) {
			npcController.onControllerUpdate();
		}
		
		// Movement runs before animation so updateAnimation sees this frame's speed and blocked
		// state.
		updateMovement();
		updateAnimation();
		UpdateWorldInfo();
		updateEvents();
	} //onUpdate
	
	public void clampDeathAnim() {
		// Stops all clips, then holds the die clip at its end with full weight, so the body shows
		// dead without playing the animation.
		modelMgr.stopAllAnimation();
		if (modelMgr.modelAnimation[ModelMgr.ANIM_DIE] != null) {
			modelMgr.modelAnimation[ModelMgr.ANIM_DIE].enabled = true;
			modelMgr.modelAnimation[ModelMgr.ANIM_DIE].weight = 1;
			modelMgr.modelAnimation[ModelMgr.ANIM_DIE].normalizedTime = 1;
		}
	}
	
	//Updates info for cameras
	public override void UpdateWorldInfo() {
		//Update sprite icon
		if (spriteIconOverhead != null && !spriteIconOverhead.hidden) {
			//Billboard code
			spriteIconOverhead.clientTransform.eulerAngles = new Vector3(-90, camTransform.eulerAngles.y, 0);
			
			spriteIconOverhead.Transform();  //This puts the icon back at the npc after we modify it for billboarding
		}

		//Send a ray downward @ actor to find the terrain directly below us (or the terrain for the ground)
		rayStart = myTransform.position;
		rayStart.y += 2f; //Small offset since we technically ride above the ground.
		if (Vector3.Distance(rayStart, lastRayStart) < 0.01f) { //don't bother if we don't move
			return;
		}
		lastRayStart = rayStart;
		worldRay.origin = rayStart;
		
		// Casts up to 100 units against the world layers. On a miss, worldNode and
		// heightAboveGround keep their old values. Because the ray starts 2 units up, an NPC
		// standing on flat ground reads about 2.
		if (Physics.Raycast(worldRay, out hit, 100.0f, ActorPlayer.worldLayerMask)) {
			//Track world node
			if (worldNode != hit.collider.gameObject) {
				worldNode = hit.collider.gameObject;
				onNewWorldNode();
			}
			heightAboveGround = hit.distance;
			
			//Update Shadow
			if (enableActorShadows) {
				if (distFromPlayer > NPC_SHADOW_DISTANCE) {
					spriteShadow.hidden = true;
				}
				else {
					spriteShadow.hidden = false;
					spriteShadow.Transform();
				}
			}
			
			//Follow terrain code
			if (modelMgr.modelEventMgr.followTerrain) {
				// The ground normal is taken into local space and its sideways x part is dropped,
				// so the model tilts only forward and back, easing toward the slope at 3 ×
				// deltaTime per frame.
				surface = myTransform.InverseTransformDirection(hit.normal);
				surface.x = 0;
				modelMgr.modelTransform.localRotation = Quaternion.Slerp(modelMgr.modelTransform.localRotation , Quaternion.FromToRotation(Vector3.up, surface.normalized), 3.0f * Time.deltaTime);
			}
		}
	} //UpdateWorldInfo
	
	public void onNewWorldNode() {
		//Implement lifts
		if (worldNode.layer == TagInfo.LAYER_LIFT) {
			myTransform.parent = worldNode.transform;
		}
		else {
			myTransform.parent = null;
		}
	}

	/// <summary>
	/// Returns false when the caller should remove this NPC. A corpse starting at 60 loses its
	/// sprites on the 60th tick, when the counter reaches 0. On the 61st tick it reaches -1, the
	/// spawn point is told it died, and false is returned.
	/// </summary>
	public override bool onTick() {
		//npc is dead
		if (isDead) {
			removeAllEffects();
			ticksUntilRemove -= 1;
			if (ticksUntilRemove < 1) {
				removeShadow();
			}
			if (ticksUntilRemove < 0) {
				removeShadow();
				if (spawnPoint != null) {
					spawnPoint.notifySpawnWasRemoved(true);
				}
				return false;
			}
			return true;
		}
		else if (forceRemove) {
			// A forced removal counts down in the same way but tells the spawn point the NPC did
			// not die. Until then the normal tick work below still runs.
			ticksUntilRemove--;
			if (ticksUntilRemove < 0) {
				removeShadow();
				if (spawnPoint != null) {
					spawnPoint.notifySpawnWasRemoved(false);
				}
				return false;
			}
		}

		// Health regenerates only outside combat, while mana regenerates every tick.
		if (!isInCombat()) {
			regenHealthPercent(NPC_REGEN_PERCENT);
		}
		regenManaPercent(NPC_REGEN_PERCENT);
		
		tickEffectGroups();
		
		//check distance from player
		distFromPlayer = Vector3.Distance(myTransform.position, player.myTransform.position);

		// if we haven't aggrod, give npcController the chance to find roamClosest
		if (!isAggro) {
			npcController.onControllerUpdate();
		}
		//if we have aggrod, notify player that we aren't out of combat
		else if (!isPet) {
			// Both out-of-combat ticks are pushed one tick ahead each tick, so neither the player
			// nor this NPC leaves combat while it is aggro.
			player.nextOutOfCombatTick = stateMgr.gameTick + 1;
			nextOutOfCombatTick = stateMgr.gameTick + 1;
		}
		
		calcDerivedStats();
		
		return true;
	} //onTick
	
	/// <summary>
	/// Nulls each sprite after removing it, so a second call does nothing.
	/// </summary>
	public void removeShadow() {
		if (spriteShadow != null) {
			spriteShadow.m_manager.RemoveSprite(spriteShadow);
			spriteShadow = null;
		}
		
		if (spriteIconOverhead != null) {
			spriteIconOverhead.m_manager.RemoveSprite(spriteIconOverhead);
			spriteIconOverhead = null;
		}
	}
	
	//For some reason, controller triggers won't call on basic collisions. This re-positions the controller to force the trigger
	private void ensureControllerTrigger() {
		myTransform.position = myTransform.position;
	}
	
	public void setPlayerAsFactionEnemy() {
		if (npc.factionId == Faction.Neutral) {
			return; //don't set neutral as enemy
		}
		
		// Sets the player's standing with this faction to -10; neutral factions are left
		// unchanged.
		StateMgr.instance.player.factionMgr.setFactionValue(npc.factionId, -10);
	}
	
	/// <summary>
	/// When the new target is player-controlled, a lawful NPC makes the player an outlaw if they
	/// aren't one already, and its faction turns against the player. An aggro NPC ignores its
	/// current target and, half the time, keeps its old target. The taunt is spoken only when aggro
	/// first starts.
	/// </summary>
	public void attackTarget(TargetInfo info) {
		//This code assumes the only type of targetable player is the actual player avatar.
		if (info.isPlayerControlled()) {
			if (faction.alignment == Faction.ALIGN_LAWFUL && StateMgr.instance.player.factionMgr.currentAlignment != Faction.ALIGN_OUTLAW) {
				StateMgr.instance.onBecomeOutlaw();
			}
			setPlayerAsFactionEnemy();
		}
		
		if (isAggro) {
			if (targetInfo == info)  {
				//we are already targeting, so just return
				return;
			}
			// Random.Range(0, 100) returns 0..99, so 50 of the 100 values refuse the switch.
			if (UnityEngine.Random.Range(0, 100) < 50) {
				//50% chance to refuse to switch aggro
				return;
			}
		}
		//only do taunts if aggro didn't exist before this
		if (!isAggro && npc.taunt.txt != string.Empty) {
			info.actor.onGameMessage(gameObject.name + " says: " + npc.taunt.txt);
		}
		targetInfo = info;

		isAggro = true;
		npcController.setState(NpcController.STATE_FIGHT);
	}
	
	private void updateMovement() {
		if (applyForce) {
			updateAppliedForce();
		}
		
		//Check if knockdown is over
		if (isKnockedDown && !modelMgr.isPlayingAnim(ModelMgr.ANIM_KNOCKDOWN)) {
			isKnockedDown = false;
		}

		//Prevent movement without force application, knockdown, stun, magic
		if (isKnockedDown || applyForce || isStunned || actionInfo.isActing) {
			if (npc.moveStyle == Npc.MOVE_NORMAL && useGravity) {
				controller.Move(Physics.gravity * Time.deltaTime);
				if ((controller.collisionFlags & CollisionFlags.CollidedBelow) != 0) {
					grounded = true;
				}
				else {
					grounded = false;
				}
			}
			return;
		}
		
		//Turn towards target pos
		targetDir = targetPos - myTransform.position;
		
		// Flattening before normalising keeps the facing level. When the NPC stands on its target
		// the vector is zero, so distToTargetPos stays 0 and no turn happens.
		targetDir.y = 0; //try to stick to a plane, so mobs don't look up and down
		distToTargetPos = 0;
		targetDir = targetDir.normalized;
		if (targetDir.magnitude > 0.01f) {
			distToTargetPos = Vector3.Distance(targetPos, myTransform.position);
			// Beyond 1 unit the NPC turns 20% of the way toward its target each frame; within 1
			// unit the speed is zeroed so it stops.
			if (distToTargetPos > 1.0f) {
				targetRot = Quaternion.LookRotation(targetDir, Vector3.up);
				myTransform.rotation = Quaternion.Slerp(myTransform.rotation , targetRot, 0.2f);
			}
			else {
				currentMoveSpeed = 0; //slow down movement if we're getting near target
			}
		}
		
		//Move forward
		if (npc.moveStyle == Npc.MOVE_NORMAL) {
			if (useGravity) {
				if (currentMoveSpeed != 0 || !grounded) {
					moveStartPos = myTransform.position;
					move = targetPos - myTransform.position;
					move = move.normalized * currentMoveSpeed;
					// The direction aims straight at targetPos, then its vertical part is replaced
					// by a fixed downward pull, independent of the move speed.
					move.y = -9.8f;
					controller.Move(move * Time.deltaTime);
					if ((controller.collisionFlags & CollisionFlags.CollidedBelow) != 0) {
						grounded = true;
					}
					else {
						grounded = false;
					}
				
					//Check whether a side collision stopped us
					if ((controller.collisionFlags & CollisionFlags.CollidedSides) != 0) {
						// A side hit counts as blocked only if the NPC moved less than 0.01 units
						// during this move.
						distMoved = Vector3.Distance(myTransform.position, moveStartPos);
						if (distMoved < 0.01f) {
							movementBlocked = true;
						} else {
							movementBlocked = false;
						}
					} else {
						movementBlocked = false;
					}
				}
				else {
					movementBlocked = false;
				}
			}
			else {
				if (currentMoveSpeed != 0) {
					// Without gravity the NPC moves straight at targetPos, vertical part included.
					move = targetPos - myTransform.position;
					move = move.normalized;
					controller.Move(move * currentMoveSpeed * Time.deltaTime);
				}
				else {
					movementBlocked = false;
				}
			}
		}
		else if (npc.moveStyle == Npc.MOVE_FLYING) {
			if (currentMoveSpeed != 0) {
				move = myTransform.forward.normalized;
				// Flyers move along their facing and climb or dive when the target is more than
				// 0.3 above or below. A target 1 unit higher sets y to 0.2 before renormalising.
				float dist = targetPos.y - myTransform.position.y;
				if (dist > 0.3f) {
					move.y = 0.2f; //this is arbitrary so is -0.2f
					move = move.normalized;
				}
				else if (dist < -0.3f) {
					move.y = -0.2f;
					move = move.normalized;
				}
				controller.Move(move * currentMoveSpeed * Time.deltaTime);
			}
		}
		else if (npc.moveStyle == Npc.MOVE_WATERBOUND) {
		}
		else if (npc.moveStyle == Npc.MOVE_SPIDER) {
			if (currentMoveSpeed != 0) {
				if (!grounded) {
					//Launch over a barrier that's too high
					float dist = targetPos.y - myTransform.position.y;
					if (dist > 2) { //2 ft
						//only give once
						if (!applyForce) {
							Vector3 launchDir = targetPos - myTransform.position;
							launchDir = launchDir.normalized;
							launchDir.y += 0.3f; //this is arbitrary
							launchDir = launchDir.normalized * 25; //this is arbitrary
							setApplyForceInfo(launchDir, 0.5f);
						}
					}
					
					move = myTransform.forward.normalized;
					move.y = -9.8f;
					controller.Move(move * currentMoveSpeed * Time.deltaTime);
					if ((controller.collisionFlags & CollisionFlags.CollidedBelow) != 0) {
						grounded = true;
					}
					else {
						grounded = false;
					}
				}
				else {
					controller.Move(myTransform.forward.normalized * currentMoveSpeed * Time.deltaTime);
					if ((controller.collisionFlags & CollisionFlags.CollidedBelow) != 0) {
						grounded = true;
					}
					else {
						grounded = false;
					}
				}
			}
		}
	} //updateMovement

	private void updateAnimation() {
		// Positive speeds below 2.6 walk and higher speeds run, falling back to walk when the
		// model lacks a run clip. Negative speeds backpedal. Zero speed or a blocked path shows
		// ready when aggro and idle otherwise. Stunned or acting NPCs show idle.
		if (currentMoveSpeed > 0.01f && !movementBlocked) {
			//Prevent movement during stuns, knockdown, magic
			if (isStunned || actionInfo.isActing) {
				modelMgr.queueAnimation(idleAnim);
			}
			else if (currentMoveSpeed < 2.6f) { //2.6 is arbitrary
				//walk anim
				modelMgr.queueAnimation(walkAnim);
			}
			else {
				//run anim
				if (modelMgr.hasRunAnim) {
					modelMgr.queueAnimation(runAnim, 0.1f);
				} else {
					modelMgr.queueAnimation(walkAnim);
				}
			}
		} else if (currentMoveSpeed < -0.01f && !movementBlocked) {
			//Prevent movement during stuns, knockdown, magic
			if (isStunned || actionInfo.isActing) {
				modelMgr.queueAnimation(idleAnim);
			}
			else {
				//backpedal anim
				modelMgr.queueAnimation(moveBackAnim);
			}
			
		} else {
			if (isAggro)
				modelMgr.queueAnimation(readyAnim);
			else
				modelMgr.queueAnimation(idleAnim);
		}
	} //updateAnimation
	
	public void OnTargetWake() {
		// The model is built on the first wake only. Later wakes just restore its layer and
		// sprites, which OnTargetSleep hid.
		if (skinnedMesh == null) {
			createModel();
		}
		GameUtil.setLayerRecursively(modelMgr.model, TagInfo.LAYER_ACTOR_MODEL);

		if (spriteShadow != null) { spriteShadow.hidden = false; }
		if (spriteIconOverhead != null) { spriteIconOverhead.hidden = false; }
		
		// The collider is only available once the model and controller exist.
		externalTargetInfo.myCollider = collider;
		
		if (objWaker != null) {
			// The waker object is switched off while the NPC is awake.
			objWaker.active = false;
		}
		
		stateMgr.addNpc(this);
		
		if (isDead) {
			clampDeathAnim();
		}
	} //OnTargetWake
	
	/// <summary>
	/// Always unregisters from StateMgr. When removing from the world, the spawn point learns
	/// whether the NPC died and the model goes back to the pool before the object is destroyed;
	/// otherwise the model moves to layer 0, which onUpdate skips.
	/// </summary>
	public void OnTargetSleep(bool removeFromWorld) {
		stateMgr.removeNpc(this);
		
		if (removeFromWorld) {
			if (spawnPoint != null) {
				spawnPoint.notifySpawnWasRemoved(isDead);
			}
			removeShadow();
			StateMgr.instance.prefabMgr.preDestroyPooled(modelMgr.getModel());
			Destroy(gameObject);
		} else {
			GameUtil.setLayerRecursively(modelMgr.model, 0);
			if (spriteShadow != null) { spriteShadow.hidden = true; }
			if (spriteIconOverhead != null) { spriteIconOverhead.hidden = true; }
		}
	} //OnTargetSleep

	public void onDisable() {
		stateMgr.removeNpc(this);
		removeShadow();
		
		if (objWaker != null) {
			Destroy(objWaker);
		}
	} //onDisable
	
	/// <summary>
	/// CancelInvoke stops every repeating invoke on this component. Non-unique NPCs drop loot only
	/// when the player dealt over 75% of the damage and leave their corpse for 60 ticks; unique
	/// NPCs always unlock loot and stay for 150.
	/// </summary>
	public override void onDeath(ActorBase srcActor) {
		isDead = true;
		tickDied = StateMgr.instance.gameTick;
		currentHealth = 0;
		actorThatKilledMe = srcActor;
		CancelInvoke(); //stop all InvokeRepeats
		
		if (!npc.isUnique) {
			//only spawn loot if the player did more than 75% of the damage
			if (getPlayerDamagePercentage() > 75) {
				spawnLootContents(false);
			}
			ticksUntilRemove = 60;
		} else {
			//unlock loot for unique NPCs
			spawnLootContents(false);
			ticksUntilRemove = 150;
		}
		
		positionControllerDead();
		modelMgr.onDeath();
		
		gameMgr.SendMessage(MSG_ON_NPC_DEATH, gameObject);
		
		if (scriptMgr != null) {
			scriptMgr.deathEvent();
		}
		
		if (npc.id == "N84") {
			SendMessage("onMsgDeath");
		}
		
		// If the player is targeting this NPC, that target is cleared so it doesn't stay on a
		// corpse.
		if (player.isTargeting(gameObject)) {
			player.onNoTarget();
		}

	} //onDeath

	/// <summary>
	/// Stops collisions between this controller and the player's controller, and between it and
	/// every other active NPC's controller, so the corpse stops blocking movement.
	/// </summary>
	public void positionControllerDead() {
		//clear collision with player, and all other dead NPCs
		if (player.controller != null) {
			Physics.IgnoreCollision(player.controller, controller);
		}
		
		foreach (ActorNPC npcActor in StateMgr.instance.npcListAll) {
			if (npcActor == this)
				continue;
			if (npcActor.controller != null && npcActor.active && gameObject.active) {
				Physics.IgnoreCollision(npcActor.controller, controller);
			}
		}
	} //positionControllerDead
	
	public override void onEquippedSlotChange(int slotId) {
		// Equipment changes made before the model exists only change stats, with nothing to
		// redraw.
		if (modelMgr == null)
			return;
	
		if (inventory.isModelSlot(slotId)) {
			modelMgr.updateModel(slotId);
		}
	} //onEquippedSlotChange

	/// <summary>
	/// Reach is the horizontal distance of the controller centre plus its radius, plus weapon
	/// range. A centre at x 0.3, z 0.4 gives 0.5; with radius 0.5 and a primary weapon of range 1.2
	/// the attack range is 2.2. Without a weapon it is 1.0 + 1.5.
	/// </summary>
	public void updateAttackRange() {
		if (controller != null) {
			Vector2 center = new Vector2(controller.center.x, controller.center.z);
			float radius = center.magnitude;
			baseRange = radius + controller.radius;
		}
		else {
			baseRange = 1.7f;
		}
		
		if (itemInstancePrimary != null) {
			setBaseAtt(ATT_ATTACK_RANGE, baseRange + itemInstancePrimary.item.range);
		}
		else {
			setBaseAtt(ATT_ATTACK_RANGE, baseRange + defaultWeaponRange);
		}
		
		if (itemInstanceSecondary != null) {
			setBaseAtt(ATT_ATTACK_RANGE_SH, baseRange + itemInstanceSecondary.item.range);
		}
		else {
			setBaseAtt(ATT_ATTACK_RANGE_SH, baseRange + defaultWeaponRange);
		}
	} //updateAttackRange
	
	public override void onEquipItemInstance(ItemInstance itemInstance, bool applyEffects) {
		Item item = itemInstance.item;
		if (item.slot == Item.EQUIP_SLOT_PRIMARY) {
			itemInstancePrimary = itemInstance;
			setBaseAtt(ATT_ATTACK_SPEED, item.weaponSpeed);
			setBaseAtt(ATT_ATTACK_POWER, item.power);
			updateAttackRange();
		}
		else if (item.slot == Item.EQUIP_SLOT_SECONDARY) {
			itemInstanceSecondary = itemInstance;
			setBaseAtt(ATT_ATTACK_SPEED_SH, item.weaponSpeed);
			setBaseAtt(ATT_ATTACK_POWER_SH, item.power);
			updateAttackRange();
		}

		// Each item has its own effect group, which is emptied and then refilled with the item's
		// effects at infinite duration and power level 1, so equipping an item twice doesn't stack
		// them.
		if (applyEffects && item.effectList.Count > 0) {
			ActorEffectGroup ag = getEffectGroup(item);
			ag.removeAll();
			foreach (string effectId in item.effectList) {
				Effect effect = gameData.getEffect(effectId);
				ActorEffect actorEffect = ag.addEffect(null, Ability.APPLY_DEFAULT, effect, 1, ActorEffect.DURATION_INFINITE);
				actorEffect.apply(this, Ability.generateEffectPower(1, effect));
			}
		}
		
		calcDerivedStats();
		
		//immediately 'reset' attack timer back to weapon speed
		attackTimer.resetAll();
	}
	
	/// <summary>
	/// Resets a slot to unarmed values: the primary gets speed 2.0, power 1 and the default reach,
	/// and the secondary gets zero power and range. baseRange keeps whatever updateAttackRange last
	/// computed.
	/// </summary>
	public override void onUnequipItemInstance(ItemInstance itemInstance) {
		print("Npc UnequipItemInstance: " + itemInstance.item.name);
		
		if (itemInstance.item.slot == Item.EQUIP_SLOT_PRIMARY) {
			itemInstancePrimary = null;
			setBaseAtt(ATT_ATTACK_SPEED, 2.0f);
			setBaseAtt(ATT_ATTACK_POWER, 1.0f);
			setBaseAtt(ATT_ATTACK_RANGE, baseRange + defaultWeaponRange);
		}
		else if (itemInstance.item.slot == Item.EQUIP_SLOT_SECONDARY) {
			itemInstanceSecondary = null;
			setBaseAtt(ATT_ATTACK_SPEED_SH, 2.0f);
			setBaseAtt(ATT_ATTACK_POWER_SH, 0);
			setBaseAtt(ATT_ATTACK_RANGE_SH, 0);
		}

		ActorEffectGroup ag = getEffectGroup(itemInstance.item);
		ag.removeAll();
		
		calcDerivedStats();
		
		//immediately 'reset' attack timer back to weapon speed
		attackTimer.resetAll();
	}
	
	/// <summary>
	/// The field order here must match loadFromStream. The npc id and spawn position come first,
	/// and loadFromStream starts at homePos, so the caller reads those two first.
	/// </summary>
	public void saveToStream(FileWriteStream stm) {
		stm.writeString(npc.id);
		stm.writeVector3(spawnPointPos);
		stm.writeVector3(homePos);
		stm.writePositionAndRotation(myTransform);
		stm.writeBool(isDead);
		stm.writeInt(ticksUntilRemove);
		stm.writeBool(isAggro);
		stm.writeInt(currentHealth);
		stm.writeInt(currentMana);
		for (int i = 0; i < NUM_ATT; i++) {
			stm.writeFloat(attBase[i]);
		}
		for (int i = 0; i < NUM_ATT; i++) {
			stm.writeFloat(attMod[i]);
		}
		stm.writeInt(level);
		abilityMgr.saveToStream(stm);
		for (int i = 0; i < TOTAL_ALL_STACK_GROUPS; i++) {
			effectGroup[i].saveToStream(stm);
		}
		stm.writeString(inventoryId);
		stm.writeBool(isPet);
		stm.writeBool(isPlayerSummoned);
	}

	public void loadFromStream(int version, FileReadStream stm) {
		homePos = stm.readVector3();
		stm.readPositionAndRotation(myTransform);
		isDead = stm.readBool();
		// Living NPCs are placed one unit above their saved position; dead ones keep the exact
		// saved pose.
		if (!isDead) {
			myTransform.position += Vector3.up;
		}
		ticksUntilRemove = stm.readInt();
		isAggro = stm.readBool();
		currentHealth = stm.readInt();
		currentMana = stm.readInt();
		for (int i = 0; i < NUM_ATT; i++) {
			attBase[i] = stm.readFloat();
		}
		for (int i = 0; i < NUM_ATT; i++) {
			attMod[i] = stm.readFloat();
		}
		level = stm.readInt();
		abilityMgr.loadFromStream(version, stm);
		for (int i = 0; i < TOTAL_ALL_STACK_GROUPS; i++) {
			effectGroup[i].loadFromStream(stm);
		}
		inventoryId = stm.readString();
		inventory = StateMgr.instance.getInventoryById(inventoryId);
		isPet = stm.readBool();
		isPlayerSummoned = stm.readBool();
		
		// Derived stats are rebuilt from the restored base and modifier attributes.
		calcDerivedStats();
	} //loadFromStream
	
	#region support methods
	
	public float getNpcHeight() {
		// Needs the model, since skinnedMesh exists only after createModel.
		return skinnedMesh.bounds.size.y;
	}
	
	public override int getMaxHealth() {
		// Level 5 with endurance 12 and no bonus gives 120, a boss triples that to 360, and
		// GAME_DIFFICULTY 1.5 makes it 540 after truncation.
		int retVal = 2 * level * getCurrentAttInt(ATT_ENDURANCE) + getCurrentAttInt(ATT_MAX_HEALTH_BONUS);
		if (npc.isBoss) {
			retVal *= 3; //to make bosses tougher
		}
		return (int)(retVal * StateMgr.GAME_DIFFICULTY);
	}

	public override int getMaxMana() {
		int retVal = 2 * level * getCurrentAttInt(ATT_INTELLECT) + getCurrentAttInt(ATT_MAX_MANA_BONUS);
		if (npc.isBoss) { retVal *= 3; }
		return (int)(retVal * StateMgr.GAME_DIFFICULTY);
	}
	
	void calcDefaultAttackStats() {
		updateAttackRange();
		// The integer Random.Range(1, 5) yields 1..4, so attack speed is 1.9 to 2.2. Attack power
		// at level 10 is 20 + 2 = 22.
		setBaseAtt(ATT_ATTACK_SPEED, 1.8f + 0.1f * UnityEngine.Random.Range(1, 5));
		setBaseAtt(ATT_ATTACK_POWER, level * 2 + level/4);
		setBaseAtt(ATT_DEFENSE, npc.defense);
	}
	
	#endregion
	
	void spawnLootContents(bool forceRespawn) {
		// Existing contents are kept unless forceRespawn is set. The inventory is cleared before
		// the loot table lookup, so a forced respawn with no loot table leaves it empty.
		if (!inventory.isEmpty() && !forceRespawn) {
			return;
		}
		inventory.clear();
		
		Loot loot = gameData.getLoot(npc.lootId);
		if (loot == null) {
			return;
		}
		System.Collections.ArrayList itemIds = loot.generateLootItems(gameData);
		inventory.gold = loot.generateLootGold();
		
		foreach (string itemId in itemIds) {
			Item i = gameData.getItem(itemId);
			if (i != null) {
				inventory.addItemInstance(new ItemInstance(i));
			}
			else {
				// Unknown item ids are printed as a warning and skipped, so the rest of the loot
				// is still added.
				print ("**Warning: Item " + itemId + " does not exist");
			}
		}
	}
	
	public void onLoot() {
		// Emptying a corpse sets the countdown to 0: the body starts sinking at once, and on the
		// next onTick the counter drops to -1 and the NPC is removed.
		if (inventory.isEmpty() && isDead) {
			ticksUntilRemove = 0;
			player.removeTarget(getExternalTargetInfo());
			removeShadow();
		}
	}
	
	public bool isEndQuestNpc(string questId) {
		if (npc.questEndList.Contains(questId)) {
			return true;
		}
		return false;
	}

	/// <summary>
	/// Each quest status gets its own overhead icon; QUEST_STATUS_PLAYER_NONE clears it to the
	/// empty icon.
	/// </summary>
	public void updateOverheadIcon() {
		int status = getQuestForPlayerStatus();

		if (status == QUEST_STATUS_PLAYER_GIVE) {
			createIconOverhead(182);
		}
		else if (status == QUEST_STATUS_PLAYER_COMPLETE) {
			createIconOverhead(184);
		}
		else if (status == QUEST_STATUS_PLAYER_GIVE_FUTURE) {
			createIconOverhead(183);
		}
		else {
			createIconOverhead(GuiMgr.ICON_EMPTY);
		}
	} //updateOverheadIcon

	// this method returns the status of whatever quest is the most relevant. The most relevant quest
	// is defined by the priority:
	//
	//   1. End Quest that is completed
	//   2. Topic Start Quest that the player meets prereqs for
	//   3. Topic Start Quest that the player does not meet prereqs for
	//    
	public int getQuestForPlayerStatus() {
		// Enemies of the player's alignment never offer quests. Among start quests only the first
		// inactive one decides. The first topic with a start quest ends the search, even when that
		// quest is already completed and NONE is returned.
		if (player.factionMgr.isAlignmentEnemy(faction.alignment)) {
			return QUEST_STATUS_PLAYER_NONE;
		}

		// search through all end quests
		foreach (string questId in npc.questEndList) {
			if (player.questMgr.getQuestStatus(questId) == QuestMgr.QUEST_STATUS_GOALS_COMPLETED) {
				return QUEST_STATUS_PLAYER_COMPLETE;
			}
		}
		// search through all 1st-level start quests
		foreach (string questId in npc.questStartList) {
			if (player.questMgr.getQuestStatus(questId) == QuestMgr.QUEST_STATUS_INACTIVE) {
				Quest quest = gameData.getQuest(questId);
				if (quest.isPrereqsComplete(player.questMgr)) {
					return QUEST_STATUS_PLAYER_GIVE;
				}
				else {
					return QUEST_STATUS_PLAYER_GIVE_FUTURE;
				}
			}
		}
		// search through all topics to be able to check the start and end quests of the topics
		foreach (string topicId in npc.topicList) {
			Topic topic = gameData.getTopic(topicId);
			
			if (topic.startQuestId != string.Empty) {
				Quest quest = gameData.getQuest(topic.startQuestId); 
				if (player.questMgr.isCompleted(quest.id)) {
					return QUEST_STATUS_PLAYER_NONE;
				} else if (quest.isPrereqsComplete(player.questMgr)) {
					return QUEST_STATUS_PLAYER_GIVE;
				} else {
					return QUEST_STATUS_PLAYER_GIVE_FUTURE;
				}
			}
		}
		
		return QUEST_STATUS_PLAYER_NONE;
	} //getQuestForPlayerStatus
	
	/// <summary>
	/// Needs npcController, so call it only after FinishLoad; the current target and aggro are
	/// dropped before the pet starts following.
	/// </summary>
	public void configureAsPlayerPet() {
		isPet = true;
		targetInfo = null;
		isAggro = false;
		npcController.setState(NpcController.STATE_FOLLOW);
	}
	
	public void unConfigurePlayerPet() {
		isPet = false;
		targetInfo = null;
		// isAggro is left as it was; only the target and controller state change.
		npcController.setState(NpcController.STATE_ROAM);
	}
	
	public override bool isPlayerControlled() {
		// Pets count as player-controlled, so they are handled the same way wherever
		// isPlayerControlled is checked.
		return isPet;
	}

	public override float getBaseMoveSpeed() {
		return npc.moveSpeed;
	}
	
	public void hideOverheadIcon() {
		if (spriteIconOverhead != null) {
			spriteIconOverhead.hidden = true;
		}
	}

	public void showOverheadIcon() {
		if (spriteIconOverhead != null) {
			spriteIconOverhead.hidden = false;
		}
	}
	
	#region Debugging
	
	/// <summary>
	/// Editor-only view: a 4-unit ray shows the facing, a yellow box marks the NPC, a green box
	/// marks targetPos, and the current path is drawn on top.
	/// </summary>
	private void OnDrawGizmos() {
		Gizmos.color = Color.red;
		Vector3 directionF = transform.TransformDirection(Vector3.forward) * 4f;
		Gizmos.DrawRay(transform.position, directionF);
		
		Gizmos.color = Color.yellow;
		Gizmos.DrawWireCube (transform.position, new Vector3(1, 1, 1));
		
		//Box at target pos
		Gizmos.color = Color.green;
		Gizmos.DrawWireCube(targetPos, new Vector3(1, 1, 1));
		
		drawPath();
	}

	/// <summary>
	/// Draws lines through the controller's current path nodes, then spheres on the path graph
	/// nodes nearest the target and nearest this NPC; playerpos holds this NPC's own position.
	/// </summary>
	private void drawPath() {
		if (npcController == null) {
			return;
		}
		if (npcController.currentPathNodes == null) {
			return;
		}
		
		Gizmos.color = Color.yellow;
		Vector3 start = transform.position;
		
		// draw nav points
		foreach (Node n in npcController.currentPathNodes) {
			Gizmos.DrawLine(start, (n.getNodePos()));
			start = n.getNodePos();
		}
		
		//draw closest nodes
		Vector3 playerpos = myTransform.position;
		PathMgr pm = zoneInfo.pathMgr;
		double dist;
		if (targetInfo != null && targetInfo.t != null) {
			Vector3 targetpos = targetInfo.t.position;
			Node e = pm.graph.ClosestNode(targetpos, out dist, false);
			Gizmos.color = Color.yellow;
			Gizmos.DrawWireSphere(e.getNodePos(), 2);
		}
		
		Node n2 = pm.graph.ClosestNode(playerpos, out dist, false);
		Gizmos.color = Color.red;
		Gizmos.DrawWireSphere(n2.getNodePos(), 2);
	} //drawPath
	
	#endregion
} //ActorNPC
