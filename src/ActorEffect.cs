/*
 * Holds one effect instance created by an ability: its source actor, skill, remaining duration,
 * and the power it has built up. The owning group calls onTick, onAttack or onHit on each event,
 * and a false return tells the group to drop the effect and call onRemove. apply branches on
 * effect.type to change the target's attributes, health, mana, state or inventory, or game-wide
 * state, with private handlers for the more involved types. cumulativePower and applyCount are
 * shared by apply, the damage buffer in onHit and the revert in onRemove, and the group saves and
 * restores both.
 */
using UnityEngine;

public class ActorEffect
{
	/// <summary>
	/// Compared against the Ability.APPLY_* constants; it picks which event method applies the
	/// effect, who receives it, and whether onRemove reverts it.
	/// </summary>
	public int applyEvent = 0;										//ability activation source
	public ActorBase srcActor = null;								//source attack ability
	/// <summary>
	/// Set only by the constructor, when duration equals DURATION_INFINITE; onTick then never
	/// decrements duration.
	/// </summary>
	public bool infinite = false;									//infinite duration effect

	public int abilitySkill = 0;									//src ability's skill
	/// <summary>
	/// Ticks left. With duration 3, ticks one to three apply and return true while counting down to
	/// 0, and the fourth tick returns false.
	/// </summary>
	public int duration = 0;										//Effect duration
	/// <summary>
	/// Sum of every power passed to apply; onRemove negates it to undo attribute changes. For the
	/// melee damage buffer it is the absorb capacity left, and -1 once the buffer breaks.
	/// </summary>
	public int cumulativePower = 0;									//keep track of total power(for sum effects)

	public Effect effect = null;									//effect
	/// <summary>
	/// Raised by every apply call; onTick reads it so an effect without reapply is applied only on
	/// its first tick.
	/// </summary>
	public int applyCount = 0;										//number of times this effect was applied
	
	/// <summary>
	/// Set when the damage buffer is used up; the group reads it after a false return and cancels
	/// itself.
	/// </summary>
	public bool flagCancelAbility = false;							//marks cancel of the ability/group apply

	//constructor
	public ActorEffect(ActorBase srcActor, int applyEvent, Effect effect, int abilitySkill, int duration)
	{
		this.srcActor = srcActor;
		this.applyEvent = applyEvent;
		this.effect = effect;
		this.abilitySkill = abilitySkill;
		this.duration = duration;

		// Only exactly -1 marks the effect as infinite.
		if(duration == DURATION_INFINITE) {
			infinite = true;
		}

		applyCount = 0;
	}

	/// <summary>
	/// Sentinel duration that makes the constructor set infinite.
	/// </summary>
	public static int DURATION_INFINITE = -1;

	//apply/maintain effects continuously
	//when duration <1, effect is removed
	//returns false when effect ends
	public bool onTick(ActorBase actorTarget)
	{
		// Checked before applying, so an effect created with duration 0 is never applied by a tick
		// and is dropped on the first one.
		if(duration == 0)
			return false;

		//apply effect
		if(applyEvent == Ability.APPLY_DEFAULT) {
			// The first tick always applies; later ticks apply again only with effect.reapply set,
			// with power worked out anew each time.
			if(applyCount < 1 || effect.reapply) {
				apply(actorTarget, Ability.generateEffectPower(abilitySkill, effect));
			}
		}

		//decrement duration
		if(!infinite) {
			// Only finite effects count down; an infinite one keeps returning true until its group
			// removes it.
			duration--;
		}

		return true;
	}

	//EVENT HANDLING
	//===================================================================================================
	//process attack event
	//returns false when done
	public bool onAttack(CombatEvent combatEvent)
	{
		//handle special cases
		if(effect.type == Effect.EFFECT_DAMAGE_BONUS) {
			// Bonus and multiply change the combat event directly and skip apply, so applyCount
			// and cumulativePower stay unchanged for them.
			combatEvent.addDamage(Ability.generateEffectPower(abilitySkill, effect));
		}
		else if(effect.type == Effect.EFFECT_DAMAGE_MULTIPLY) {
			combatEvent.multiplyDamage(Ability.generateEffectPower(abilitySkill, effect));
		}
		else {
			// Every other effect type goes to the actor being attacked.
			apply(combatEvent.objTargetInfo.actor, Ability.generateEffectPower(abilitySkill, effect));
		}

		// Any other applyEvent keeps the effect alive for later attacks.
		if(applyEvent == Ability.APPLY_ON_ATTACK_TARGET_ONCE)
			return false;		//no more effects for one-time application

		return true;			//still more effects to process
	}

	//process target hit by attacker
	//return false when done
	public bool onHit(CombatEvent combatEvent)
	{
		//handle special cases
		if(effect.type == Effect.EFFECT_MELEE_DAMAGE_BUFFER) {
			// Zero means the buffer has not been charged yet; the first hit fills it with
			// generated power.
			if(cumulativePower == 0) {
				cumulativePower = Ability.generateEffectPower(abilitySkill, effect);
			}

			// Example: a buffer of 50 hit for 30 leaves 20, zeroes the damage and keeps the
			// effect; a later hit for 20 empties it and cancels the group.
			if(cumulativePower >= combatEvent.getTotalDamage()) {
				cumulativePower -= combatEvent.getTotalDamage();
				combatEvent.setTotalDamage(0);
				combatEvent.wasAbsorbed = true;

				if(cumulativePower > 0) {
					//damage is totally absorbed, end here
					return true;
				}

				flagCancelAbility = true;
				return false;
			}
			else {
				// Example: a buffer of 20 hit for 50 lets 30 through, then marks the buffer spent
				// and ends the effect.
				combatEvent.setTotalDamage(combatEvent.getTotalDamage() - cumulativePower);
				cumulativePower = -1;
				
				flagCancelAbility = true;
				return false;
			}
		}

		//go through effects(apply mainly to target)
		if(applyEvent == Ability.APPLY_ON_HIT_ATTACKER || applyEvent == Ability.APPLY_ON_HIT_ATTACKER_ONCE) {
			apply(combatEvent.objSrcInfo.actor, Ability.generateEffectPower(abilitySkill, effect));
		}
		else {
			apply(combatEvent.objTargetInfo.actor, Ability.generateEffectPower(abilitySkill, effect));
		}

		if(applyEvent == Ability.APPLY_ON_HIT_ATTACKER_ONCE)
			return false;		//no more effects for one-time application

		return true;			//more effects
	}
	//===================================================================================================


	//apply single effect
	//===================================================================================================
	public void apply(ActorBase actorTarget, int power)
	{
		// Both counters change before the type dispatch, so types that do nothing or return early,
		// such as a chain back to self, still count.
		applyCount++;
		cumulativePower += power;

		if(effect.type == Effect.EFFECT_INCREASE_ATTRIBUTE) {
			// effectDataInt picks the attribute and power gives the signed amount; onRemove
			// reverts it through this same path.
			actorTarget.processAttModify(effect.effectDataInt, power);
		}
		else if(effect.type == Effect.EFFECT_DECREASE_ATTRIBUTE) {
			actorTarget.processAttModify(effect.effectDataInt, -power);
		}
		else if(effect.type == Effect.EFFECT_DAMAGE_HEALTH) {
			actorTarget.processHealthChange(-power, srcActor);
		}
		else if(effect.type == Effect.EFFECT_RESTORE_HEALTH) {
			actorTarget.processHealthChange(power, srcActor);
		}
		else if(effect.type == Effect.EFFECT_DAMAGE_MANA) {
			actorTarget.processManaChange(-power);
		}
		else if(effect.type == Effect.EFFECT_RESTORE_MANA) {
			actorTarget.processManaChange(power);
		}
		else if(effect.type == Effect.EFFECT_STUN) {
			actorTarget.setStunned(true);
		}
		else if(effect.type == Effect.EFFECT_CHARM_ENEMY) {
			// The target must be an ActorNPC, or the cast throws.
			ActorNPC actor = (ActorNPC)actorTarget;
			actor.configureAsPlayerPet();
		}
		else if(effect.type == Effect.EFFECT_MOVE_STATE_CHANGE) {
			actorTarget.asPlayer().setState(effect.effectDataInt);
		}
		else if(effect.type == Effect.EFFECT_ABILITY_CHAIN) {
			if(srcActor != null) {
				//special case - don't chain back to self
				if(applyEvent == Ability.APPLY_ON_ATTACK_TARGET_ONCE && actorTarget == srcActor) {
					return;
				}

				int chainSkill = effect.effectDataInt;
				// With reapply set, the chained ability keeps this effect's skill instead of the
				// fixed skill in effectDataInt; effectData names the chained ability.
				if(effect.reapply) {
					chainSkill = abilitySkill;
				}

				StateMgr.instance.gameEventMgr.onActivateAbility(srcActor.getExternalTargetInfo(), 
						actorTarget.getExternalTargetInfo(), 
						StateMgr.instance.gameData.getAbility(effect.effectData), chainSkill, 0,0,false, true);
			}
		}
		else if(effect.type == Effect.EFFECT_APPLY_FORCE) {
			// Power is used as the horizontal distance and effectDataInt as the vertical height.
			handleApplyForce(actorTarget, power, effect.effectDataInt);
		}
		else if(effect.type == Effect.EFFECT_DRAIN_LIFE) {
			//annoyingly difficult to abstract from drain life
			//so we are duplicating it
			if(srcActor != null) {
				// The target loses exactly what the source gains. Nothing happens without a source
				// actor, which is the case for effects restored by the group's loadFromStream.
				actorTarget.processHealthChange(-power, srcActor);
				srcActor.processHealthChange(power, actorTarget);
			}
		}
		else if(effect.type == Effect.EFFECT_BLINK) {
			handleBlink(actorTarget, power);
		}
		else if(effect.type == Effect.EFFECT_TELEPORT) {
			if(actorTarget.isPlayer()) {
				string location = effect.effectData;
				// The coordinates are packed into the effect's fields: minPower is x,
				// effectDataInt is y, maxPower is z, and effectData is the zone id.
				float x = effect.minPower;
				float y = effect.effectDataInt;
				float z = effect.maxPower;
				handleTeleport(actorTarget, location, x, y, z);
			}
		}
		else if(effect.type == Effect.EFFECT_CREATE_MOUNT) {
			handleCreateMount();
		}
		else if(effect.type == Effect.EFFECT_CHANGE_ALIGNMENT) {
			// Switching to neutral also resets both faction values to zero.
			StateMgr.instance.player.factionMgr.currentAlignment = effect.effectDataInt;
			if(effect.effectDataInt == Faction.ALIGN_NEUTRAL) {
				StateMgr.instance.player.factionMgr.setFactionValue(Faction.Lawful, 0);
				StateMgr.instance.player.factionMgr.setFactionValue(Faction.Outlaw, 0);
			}
		}
		else if(effect.type == Effect.EFFECT_SEND_MESSAGE) {
			// Unity's SendMessage calls the method named in effectData; DontRequireReceiver means
			// no error if the target has none.
			actorTarget.SendMessage(effect.effectData, null, SendMessageOptions.DontRequireReceiver);
		}
		else if(effect.type == Effect.EFFECT_LEVITATE) {
			if(actorTarget.isPlayer()) {
				// onRemove sets this height back to 0 and turns vertical movement off.
				actorTarget.asPlayer().maxVerticalHeight = 3.5f;
				actorTarget.asPlayer().enableVerticalMove = true;
			}
		}
		else if(effect.type == Effect.EFFECT_LEVEL_UP) {
			// Each pass adds exactly the XP missing for the next level in levelTable. Example: at
			// level 4 with 900 XP and levelTable[5] of 1000, it adds 100.
			for(int i=0; i < effect.effectDataInt; i++) {
				ActorPlayer actorPlayer = actorTarget.asPlayer();
				MonoBehaviour.print("level: "+actorPlayer.level);
				if(actorPlayer.level < ActorPlayer.MAX_LEVEL) {
					int xpNeeded = actorPlayer.levelTable[actorPlayer.level+1] - actorPlayer.xp;
					actorPlayer.addXP(xpNeeded);
				}
				else {
					StateMgr.instance.getGuiOverlayGame().guiMessageGame.ShowMessage("Max level reached!");
				}
			}
		}
		else if(effect.type == Effect.EFFECT_ADD_GOLD) {
			// Power is the amount of gold.
			actorTarget.inventory.addGold(power);
		}
		else if(effect.type == Effect.EFFECT_HENCHMAN) {
			if(actorTarget.isPlayer()) {
				ActorPlayer actorPlayer = actorTarget.asPlayer();
				// Acts on the player's current target NPC: records its id as a henchman and turns
				// it into a pet that is marked as not summoned.
				actorPlayer.addHenchman(actorPlayer.targetInfo.actorNpc.npc.id);
				actorPlayer.targetInfo.actorNpc.configureAsPlayerPet();
				actorPlayer.targetInfo.actorNpc.isPlayerSummoned = false;
			}
		}
		else if(effect.type == Effect.EFFECT_QUICKSTART) {
			// Always acts on the player, whatever the target: adds 1500 gold, gives up to 12 XP
			// top-ups that stop at level 12, and marks two fixed quests completed if they are not
			// already.
			StateMgr.instance.player.inventory.addGold(1500);
			for(int i=0; i< 12; i++) {
				if(StateMgr.instance.player.level < 12) {
					int xpNeeded = StateMgr.instance.player.levelTable[StateMgr.instance.player.level+1] - StateMgr.instance.player.xp;
					StateMgr.instance.player.addXP(xpNeeded);
				}
			}
			if (!StateMgr.instance.player.questMgr.isCompleted("Q7_find_sufok"))
				StateMgr.instance.player.questMgr.addCompletedQuest("Q7_find_sufok");
			if (!StateMgr.instance.player.questMgr.isCompleted("Q11_find_darius"))
				StateMgr.instance.player.questMgr.addCompletedQuest("Q11_find_darius");
		}
		else if(effect.type == Effect.EFFECT_MINIGAME) {
			handleMinigame(effect.effectData);
		}
		else if(effect.type == Effect.EFFECT_PLAY_CUT_SCENE) {
			handleCutScene();
		}
		else if(effect.type == Effect.EFFECT_PICK_POCKET) {
			handlePickpocket(actorTarget);
		}
		else if(effect.type == Effect.EFFECT_TICK_TIME) {
			// Sets the global tick length to 2/power seconds, so power 4 gives 0.5. Power 0
			// divides a float by zero and gives infinity. onRemove restores 2.0.
			GameEventMgr.TICK_DURATION = 2.0f/power;
		}
		else if(effect.type == Effect.EFFECT_PROMO) {
			MonoBehaviour.print ("Promo Activated");
			// Sets a game-flag achievement, grants 100 gold, saves slot 0 and opens an external
			// link.
			StateMgr.instance.player.achievementMgr.ensureAchievement("PromoDone", Achievement.ACHIEVEMENT_TYPE_GAME_FLAG);
			StateMgr.instance.player.inventory.addGold(100);
			StateMgr.instance.SaveGame(0);
			Application.OpenURL("http://itunes.apple.com/us/app/pocket-frogs/id386644958?mt=8#");
		}
		else if(effect.type == Effect.EFFECT_RESET_SKILLS) {
			// Gives one point per level above 1, so a level 10 player gets 9 points, before all
			// abilities are cleared.
			StateMgr.instance.player.abilityMgr.pointsToSpend = StateMgr.instance.player.level - 1;
			StateMgr.instance.player.abilityMgr.clearAll();

			CharClass charClass = StateMgr.instance.gameData.getCharClass(StateMgr.instance.player.charClass);
			//First search for the starting ability(Set as active)
			foreach(string abilityId in charClass.startingAbilityList) {
				foreach(string abilityGroupId in charClass.abilityGroupList) {
					AbilityGroup abilityGroup = StateMgr.instance.gameData.getAbilityGroup(abilityGroupId);
					// The break adds each starting ability once, at rank 1, under the first class
					// group that contains it.
					if(abilityGroup.getAbilityIndex(abilityId) > -1) {
						StateMgr.instance.player.abilityMgr.addAbility(abilityGroup, StateMgr.instance.gameData.getAbility(abilityId), 1);
						break;
					}
				}					
			}
			// Runs after the starting abilities are back, so their passive effects take hold
			// again.
			StateMgr.instance.player.activatePassiveAbilities();
			StateMgr.instance.getGuiOverlayGame().guiMessageGame.ShowMessage("Skill reset successful.");
		}
		else if(effect.type == Effect.EFFECT_RESET_ATTS) {
			StateMgr.instance.player.setBaseRaceAtts();
			// Base race attributes are restored first, then one attribute point per level above 1
			// is handed back.
			StateMgr.instance.player.attPointsToSpend = StateMgr.instance.player.level - 1;
			StateMgr.instance.getGuiOverlayGame().guiMessageGame.ShowMessage("Attribute reset successful.");
		}
		else if(effect.type == Effect.EFFECT_GRANT_KARMA) {
			// Karma is kept in PlayerPrefs, not in the save, and defaults to 0. Each unit of
			// effectDataInt adds 100, so 3 adds 300.
			int currentKarma = PlayerPrefs.GetInt(GuiOverlayTradeKarma.KARMA_KEY, 0);
			currentKarma += (effect.effectDataInt * 100);
			PlayerPrefs.SetInt(GuiOverlayTradeKarma.KARMA_KEY, currentKarma);
			StateMgr.instance.getGuiOverlayGame().guiMessageGame.ShowMessage("You received Karma.");
		}
	}
	//===================================================================================================

	
	//Removal
	//===================================================================================================
	//called whenever this effect is removed
	public void onRemove(ActorBase actorTarget)
	{
		//exit when the effect is not reverted
		if(!effect.revertOnRemove)
			return;

		// Only effects applied to their own holder (default, on attack self, on hit self) are
		// reverted; effects sent to other actors are left alone.
		if(applyEvent != Ability.APPLY_DEFAULT && applyEvent != Ability.APPLY_ON_ATTACK_SELF && applyEvent != Ability.APPLY_ON_HIT_SELF) {
			return;
		}

		//special cases have to revert manually.deal with them
		if(effect.type == Effect.EFFECT_INCREASE_ATTRIBUTE || effect.type == Effect.EFFECT_DECREASE_ATTRIBUTE) {
			// Applies the negated total through apply. Example: +5 applied twice gives 10, so the
			// revert passes -10 to the attribute and brings cumulativePower back to 0; for a
			// decrease the sign flips the same way.
			apply(actorTarget, -cumulativePower);
			
			if(cumulativePower != 0)
				MonoBehaviour.print("warning: Cumulative power is not zero for reverted effect!");
		}
		else if(effect.type == Effect.EFFECT_STUN) {
			actorTarget.setStunned(false);
		}
		else if(effect.type == Effect.EFFECT_CHARM_ENEMY) {
			ActorNPC actor = (ActorNPC)actorTarget;
			actor.unConfigurePlayerPet();
		}
		else if(effect.type == Effect.EFFECT_MOVE_STATE_CHANGE) {
			// Returns the player to the normal state whatever state the effect had set.
			actorTarget.asPlayer().setState(ActorBase.STATE_NORMAL);
		}
		else if(effect.type == Effect.EFFECT_LEVITATE) {
			if(actorTarget.isPlayer()) {
				actorTarget.asPlayer().maxVerticalHeight = 0;
				actorTarget.asPlayer().enableVerticalMove = false;
			}
		}
		else if(effect.type == Effect.EFFECT_TICK_TIME) {
			GameEventMgr.TICK_DURATION = 2.0f;
		}
	}
	//===================================================================================================

	//move target toward or away from source actor
	void handleApplyForce (ActorBase actor, float distance, float height)
	{
		Vector3 v3Force = Vector3.zero;
		if (srcActor != null) {
			// Pushes the target directly away from the source; with no source it pushes backwards
			// from the target's facing.
			v3Force = actor.myTransform.position - srcActor.myTransform.position;
		} else {
			v3Force = -actor.myTransform.forward;
		}
		v3Force = v3Force.normalized;
		v3Force *= distance;
		// Height replaces the y part after normalising, and the whole vector is then doubled.
		// Example: distance 3 and height 1 straight along x gives (6, 2, 0).
		v3Force.y = height;

		v3Force *= 2;

		//DO KNOCK DOWN STUFF HERE
		//all the following is copied from SKNOCKDOWN node

		actor.setKnockedDown(true);

		// The knockdown animation is set to four times the force time, 2 seconds.
		float forceTime = 0.5f;
		actor.setApplyForceInfo(v3Force, forceTime);

		//this stuff is used by the anims
		actor.modelMgr.configAnimationTime(ModelMgr.ANIM_KNOCKDOWN, forceTime * 4);
		
		//need this because we ahve to fix a bug where the animation goes wacky for the first play
		//of the frame
		MonoBehaviour.print ("*****play anim KNOCKDOWN*****");
		actor.modelMgr.queueAnimation(ModelMgr.ANIM_KNOCKDOWN, 0);	//play immediately
		if (actor.modelMgr.modelAnimation[ModelMgr.ANIM_KNOCKDOWN] != null)
			actor.modelMgr.modelAnimation[ModelMgr.ANIM_KNOCKDOWN].time = 0.01f;
		//current frame has to be at least 1!! or else transition has to take longer than one frame
	}

	//instantly moves player to random position on circumference.could be far
	void handleBlink(ActorBase actor, float distance)
	{
		int count = 0;
		bool found = false;

		Vector3 position = actor.myTransform.position;
		// Raising the ray origin by one unit keeps the horizontal ray clear of the ground.
		position.y++;
		while(!found) {
			//go around in a circle picking random point on circumference
			Vector2 point = Random.insideUnitCircle;
			Vector3 point3 = new Vector3(point.x, 0, point.y);

			RaycastHit hit;
			// The actor moves only if no world-layer object lies within distance in that
			// direction.
			if(!Physics.Raycast(new Ray(position, point3), out hit, distance, ActorPlayer.worldObjectLayerMask)) {
				actor.myTransform.position += (point3 * distance);

				//face away from source
				actor.faceTarget();	//face target will throw us the other way

				//move actor down to ground if need be
				if(Physics.Raycast(new Ray(actor.myTransform.position, -Vector3.up), out hit, distance, ActorPlayer.worldObjectLayerMask)) {
					Vector3 temp = actor.myTransform.position;
					// Puts the actor 0.5 above the ground point found below the new spot.
					temp.y = hit.point.y + 0.5f;
					actor.myTransform.position = temp;
				}
				found = true;
			}

			count++;

			// Gives up after six tries, leaving the actor where it was if every direction was
			// blocked.
			if(count > 5) {
				found = true;
			}
		}
	}

	void handleTeleport(ActorBase actor, string zoneId, float x, float y, float z)
	{
		// The coroutine runs on the player object and teleports the player, whatever actor is
		// passed in.
		StateMgr.instance.player.StartCoroutine(StateMgr.instance.player.handleTeleport(zoneId, x, y, z));
	}

	void handleCreateMount()
	{
		// Every RidableHorse without a trackStart is untargeted and destroyed before the zone
		// checks, so a refused summon still removes earlier mounts.
		Object[] objs = Object.FindObjectsOfType(typeof(RidableHorse));
		for (int i=0; i<objs.Length; i++) {
			RidableHorse mount = (RidableHorse)objs[i];
			if (mount.trackStart == null) {
				//might be the currently target object
				if (StateMgr.instance.player.isTargeting(mount.gameObject)) {
					StateMgr.instance.player.onNoTarget();
				}
				StateMgr.instance.player.removeTarget(mount.externalTargetInfo);
				Object.Destroy(mount.gameObject);
			}
		}

		// Summoning is refused in zones with mountLevelAllowed below 1 and while vertical movement
		// is enabled.
		if (StateMgr.instance.getZoneInfo().mountLevelAllowed < 1) {
			StateMgr.instance.player.onGameMessage ("You can't summon that mount here.");
			return;
		}


		if (StateMgr.instance.player.enableVerticalMove) {
			StateMgr.instance.player.onGameMessage ("You can't summon that mount here.");
			return;
		}


		PrefabMgr prefabMgr = (PrefabMgr)Object.FindObjectOfType(typeof(PrefabMgr));
		// effectData is the prefab name; onSummon mounts the player on the new horse at once.
		GameObject go = prefabMgr.CreateModelPrefab(effect.effectData);
		RidableHorse comp = (RidableHorse)go.GetComponent(typeof(RidableHorse));
		go.name = comp.mountName;
		comp.prefabName = effect.effectData;

		//the following is bad.no abstraction.
		//we want to ride the mount.it's just that simple
		comp.onSummon(StateMgr.instance.player);

	}

	void handleMinigame(string miniGame)
	{
		if (miniGame == "Warlock") {
			MonoBehaviour.print ("Player a game of Warlock");
		}
	}

	void handleCutScene()
	{
		// Any running cut scene is ended first, so only one plays at a time.
		if (StateMgr.instance.cutSceneActive) {
			CutScene.activeCutScene.endCutScene();
		}
		GameObject temp = new GameObject(effect.effectData);
		// effectData is both the object's name and the component type added by name; effectDataInt
		// is passed to init.
		CutScene cutScene = (CutScene)temp.AddComponent(effect.effectData);
		cutScene.freeCamera = true;
		cutScene.init(effect.effectDataInt);
		cutScene.StartCutScene();
	}

	void handlePickpocket(ActorBase actorTarget)
	{
		if (srcActor == null || actorTarget == null)
			return;

		if (srcActor == actorTarget)
			return;

		// Players can always be targeted; NPCs must be humanoid.
		if (!actorTarget.isPlayer() && !actorTarget.asNPC().npc.isHumanoid) {
			StateMgr.instance.getGuiOverlayGame().guiMessageGame.ShowMessage("Can only pickpocket humanoids.");
			return;
		}

		// The roll is 0 to 99 and succeeds when it is at or below percentage. Example: power 60
		// minus a level modifier of 10 gives 50, so 51 of the 100 rolls succeed.
		int randomRoll = Random.Range(0, 100);

		int percentage = cumulativePower;
		percentage -= GameEventMgr.getPercentModLevelDiff(srcActor.level, actorTarget.level, 3);

		if (randomRoll > percentage) {
			// On a failed roll the target is warned, and an NPC target attacks the thief.
			actorTarget.onGameMessage("You feel a tug at your purse!");
			if (!actorTarget.isPlayer())
				actorTarget.asNPC().attackTarget(srcActor.getExternalTargetInfo());
			return;
		}

		//yes pickpocket
		bool grabGold = false;

		// NPC thieves always take gold; a player takes gold when effectDataInt is 1 and otherwise
		// tries for an item first.
		if (!srcActor.isPlayer() || effect.effectDataInt == 1) {
			grabGold = true;
		}

		int findQuestItemSlot = -1;
		if (!grabGold) {
			findQuestItemSlot = actorTarget.inventory.findPickpocketItemSlot();
		}

		if (findQuestItemSlot > -1) {
			ItemInstance itemInstance = actorTarget.inventory.slot[findQuestItemSlot].itemInstance;

			// A negative slot aborts before anything is taken from the target.
			int slot = srcActor.inventory.addItemInstance(itemInstance, false);
			if (slot < 0) {
				srcActor.onGameMessage("Failed: Your inventory is full.");
				return;
			}

			StateMgr.instance.getGuiOverlayGame().guiInventoryNew.playSoundBag();
			actorTarget.inventory.takeItem(findQuestItemSlot);
			srcActor.inventory.addItemInstance(itemInstance);
			srcActor.onGameMessage("You got a " + itemInstance.item.name);

			if (srcActor.isPlayer()) {
				// A stolen item counts toward the player's find quests.
				srcActor.asPlayer().questMgr.findQuestProgressUpdate(itemInstance.item);
			}
		}
		else {
			// The gold path is used when there is no pickpocket item or when gold was chosen;
			// taking zero only shows a message.
			int goldAmount = actorTarget.inventory.onPickpocketGold();
			if (goldAmount == 0) {
				srcActor.onGameMessage("No gold found.");
			}
			else {
				StateMgr.instance.getGuiOverlayGame().guiInventoryNew.playSoundCoins();
				srcActor.inventory.addGold(goldAmount);
				srcActor.onGameMessage("You took " + goldAmount + " gold.");
			}
		}

	}
}
