using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Central rules engine for combat and ability use. It keeps one shared CombatEvent and one target
/// list per ability, so results from one call are overwritten by the next.
/// </summary>
public class GameEventMgr
{
	public static float TICK_DURATION = 2.0f; // tick duration for DOT/HOT ,

	// weapon damage multiplier
	// make our weapon a bit RANDOM based on this multiplies
	static float WEAPON_DAMAGE_MIN = 0.75f;
	static float WEAPON_DAMAGE_MAX = 1.25f;

  // the level difference percent per level difference, ie for each level different we gain of 5% bonus damge of critical
  const int LEVEL_PERCENT_DIFF = 5;

	static float ATTACK_RATING_MIN = 0.5f;
	static float ATTACK_RATING_MAX = 2.0f;

	//the base chance for auto-critical , could have skill add to this
	static float BASE_CRITICAL_CHANCE = 0.05f;

	// eg. to use potion must be in combat with ability prepared in last 3 seconds
	static float REQ_STATE_MAX_DELAY = 3.0f;

	public GameDataLoader gameData;

	public GameEventMgr(GameDataLoader gameData) {
		this.gameData = gameData;
		// Requires the player's GameObject to exist when this is constructed.
		GameObject go = GameObject.Find(ActorPlayer.PLAYER_GAME_OBJECT);
		player = (ActorPlayer) go.GetComponent(typeof(ActorPlayer));
		listToRemove = new ArrayList();
		combatEvent = new CombatEvent( this);
		transparentShader = Shader.Find("Transparent/Diffuse");
	} // END functiuon init

	public static string PS_ARROW_NORMAL = "ArrowNormal";

	// rating from level,stat-str,weapon type(melee vs ranged)
	public float getAttackRating(ActorBase actor) {
		float rating = actor.level * 5.0f;
		rating *= 1.0f + .05f* ( actor.getCurrentAtt( ActorBase.ATT_STRENGTH) - 10);
		if( actor.isUsingBow())
			rating *= actor.getCurrentAttPercentAsMultiplier( ActorBase.ATT_RANGE_POWER_BONUS);
		else
			rating *= actor.getCurrentAttPercentAsMultiplier( ActorBase.ATT_MELEE_POWER_BONUS);
		return  rating;
	} // END getAttackRating

	public float getDefenseRating(ActorBase actor) {
		return actor.getCurrentAtt(ActorBase.ATT_DEFENSE);
	} // END getDefenseRating

	private bool criticalHitRoll( TargetInfo objSrcInfo)
	{
		int roll = UnityEngine.Random.Range(0, 100);
		// The roll is 0-99, so a chance of 0 never crits and a chance of 100 or more always crits.
		if( roll < calcCriticalChance(objSrcInfo.actor))
		{
			return true;
		}
		return false;
	}// END function criticalHitRoll

	public int calcCriticalChance( ActorBase actor) {
		// Crit percent is the crit attribute plus half of agility, truncated. Example: 5 + 15 *
		// 0.5 = 12.5, which becomes 12.
		return (int) (actor.getCurrentAtt(ActorBase.ATT_CRITICAL_CHANCE) + actor.getCurrentAtt(ActorBase.ATT_AGILITY) * 0.5f);
	} // END calcCriticalChance

	private bool toHitRoll(TargetInfo objSrcInfo, TargetInfo objTargetInfo)
	{
		// A stunned target is always hit. Block and parry also refuse stunned targets, so nothing
		// avoids the hit.
		if( objTargetInfo.actor.isStunned) {
			return true; // auto-hit
		}
		float attackChance = 90.0f;

		// The hit chance starts at 90%, then drops by the level-gap percent and the target's
		// agility, with a floor of 15%. Example: levels 10 vs 12 and agility 8 give 90 - 10 - 8 =
		// 72%.
		float dodgeChance = getPercentModLevelDiff( objSrcInfo.actor.level, objTargetInfo.actor.level, LEVEL_PERCENT_DIFF);
		attackChance -= getPercentModLevelDiff( objSrcInfo.actor.level, objTargetInfo.actor.level, LEVEL_PERCENT_DIFF);
		attackChance -= objTargetInfo.actor.getCurrentAtt(ActorBase.ATT_AGILITY);
		if( attackChance < 15)
			attackChance = 15;

		// This is a float roll compared with <=, so a chance of 100 or more always hits.
		float roll =  UnityEngine.Random.Range( 0f, 100f);
		if( roll <= attackChance)
		{
			return true;
		}
		return false;
	} // END function toHitRoll

	private bool blockRoll(TargetInfo objSrcInfo, TargetInfo objTargetInfo)
	{
			if( objTargetInfo.actor.isStunned) {
				return false;
			}
			if( objTargetInfo.actor.isPlayer() ) {
				if( ! objTargetInfo.actor.isDefend)
					return false;
				// The player only blocks while actively defending and while the block animation is
				// between 10% and 95% of its normalized time. Outside that window the block fails
				// before any roll.
				float animTime = objTargetInfo.actor.modelMgr.modelAnimation[ModelMgr.ANIM_BLOCK].normalizedTime;
				MonoBehaviour.print( "block animTime: " + animTime);
			if( animTime < .1f || animTime > 0.95f) {
					return false;
				}
			} // END if
		// A block needs a shield and needs the attacker to be in the defender's view. The roll is
		// 0-99 against the block attribute, so a value of 0 never blocks.
		if( objTargetInfo.actor.isUsingShield() && objTargetInfo.actor.isVisibleToMe( objSrcInfo.t)) {
			int roll = UnityEngine.Random.Range(0, 100);
			if( roll < objTargetInfo.actor.getCurrentAtt(ActorBase.ATT_BLOCK)) {
				return true;
			}
		} // END if
		return false;
	}// END function playerBlockRoll


	private bool parryRoll(TargetInfo objSrcInfo, TargetInfo objTargetInfo)
	{
			if( objTargetInfo.actor.isStunned) {
				return false;
			}
			if( objTargetInfo.actor.isPlayer() ) {
				if( ! objTargetInfo.actor.isDefend)
					return false;
				float animTime = 0f;
				// Dual wielding uses its own parry animation for the timing window.
				if( objTargetInfo.actor.isDualWielding())
					animTime = objTargetInfo.actor.modelMgr.modelAnimation[ModelMgr.ANIM_DUAL_PARRY].normalizedTime;
				else
					animTime = objTargetInfo.actor.modelMgr.modelAnimation[ModelMgr.ANIM_PARRY].normalizedTime;
				if( animTime < .1f || animTime > 0.95f) {
					return false;
				}
			} // END if

		if( objTargetInfo.actor.isVisibleToMe( objSrcInfo.t)) {
			int roll = UnityEngine.Random.Range(0, 100);
			if( roll < objTargetInfo.actor.getCurrentAtt(ActorBase.ATT_PARRY))
			{
				// A successful parry ends the defend state, so the player has to raise it again
				// before the next parry.
				objTargetInfo.actor.isDefend = false;
				return  true;
			}
		} // END if
		return false;
	}// END function playerblockRoll

	/**
	 * Main function to determine damage
	 */
  public void getDamageRange(int slotId, ActorBase actorSrc, ActorBase actorTarget, out Vector2 damageRange) {
		// first, determine the rating, ie 1.0 means no difference,
		// 0.75 means we suck a bit and should do .75*damage, or 1.25-rating means we do extra
		float attackRating = getAttackRating( actorSrc);
		// Rating is attack / defense, clamped to 0.5..1.5. Defense is floored at 1 to avoid a
		// divide by zero. A missing target leaves the rating at 1.0.
		float rating = 1.0f;
		// might be null becuz target might have dissapeared, we will return what we have
		if( actorTarget != null){
			float defenseRating = actorTarget.getCurrentAtt(ActorBase.ATT_DEFENSE);
			if( defenseRating < 1)
				defenseRating = 1;
			rating = attackRating / defenseRating;
		} // END if
		if( rating < 0.5f) rating = 0.5f;
		else if( rating > 1.5f) rating = 1.5f;

    // Per-level cap on damage per attack-speed unit. Example: level 10 allows 30. With speed 2 and
    // power 80, 80/2 = 40 exceeds 30, so power becomes 30 * 2 = 60.
    float DPS = 3.0f;
		float weaponDamage = 0f;
		if( slotId == Item.EQUIP_SLOT_PRIMARY)
		{
			weaponDamage = actorSrc.getCurrentAtt(ActorBase.ATT_ATTACK_POWER);
			if( shouldClampDpsRange( actorSrc)) {
				// melee attacks should have a cap on their DPS, ie a MAX attack power, but how much to allow them is config-able
				float currentAttackSpeed = actorSrc.getCurrentAtt(ActorBase.ATT_ATTACK_SPEED);
				float atkSec = weaponDamage/currentAttackSpeed;
				if( (atkSec) > actorSrc.level * DPS)
				{
					weaponDamage = actorSrc.level * DPS * currentAttackSpeed;
				}
			} // END if
		} // END if
		else
		{
			// Any slot other than primary uses the secondary-hand power and speed attributes.
			weaponDamage = actorSrc.getCurrentAtt( ActorBase.ATT_ATTACK_POWER_SH);
			if( shouldClampDpsRange(actorSrc)) {
				float currentAttackSpeedSh = actorSrc.getCurrentAtt( ActorBase.ATT_ATTACK_SPEED_SH);
				float atkSec = weaponDamage / currentAttackSpeedSh;
			if( (atkSec) > actorSrc.level * DPS)
				{
					weaponDamage = actorSrc.level * DPS * currentAttackSpeedSh;
				}
			} // END if
		}// END if

		// The final range is 0.75x to 1.25x of rating times power. Example: rating 1.2 and power
		// 60 give 54..90.
		float damageMin = WEAPON_DAMAGE_MIN * rating * weaponDamage;
		float damageMax = WEAPON_DAMAGE_MAX * rating * weaponDamage;
		damageRange.x = damageMin;
		damageRange.y = damageMax;
	} // END function getDamageRange

	// don't clamp damage on epic boss
	private bool shouldClampDpsRange( ActorBase actorSrc) {
		// player always has a CAP on range, else we go insane
		if( actorSrc.isPlayer())
			return true;
		// Every non-player is treated as an NPC here. Bosses skip the cap.
		return ! actorSrc.asNPC().npc.isBoss;
	} // END function shouldCamplDpsRange 

	/// <summary>
	/// A reused field that receives the out value, so damageRoll allocates nothing.
	/// </summary>
	private Vector2 damageRange = Vector2.zero;

	private float damageRoll( int slotId, TargetInfo objSrcInfo, TargetInfo objTargetInfo)
	{
		getDamageRange( slotId, objSrcInfo.actor, objTargetInfo.actor, out damageRange);
		float dmg = UnityEngine.Random.Range(damageRange.x, damageRange.y);
		return  dmg;
	} // END function damageRoll

	// is player using two weapons
	public bool dualWieldRoll(TargetInfo objSrcInfo, TargetInfo objTargetInfo)
	{
		int roll = UnityEngine.Random.Range(0, 100);
		if( roll < objSrcInfo.actor.getCurrentAtt(ActorBase.ATT_DUAL_WIELD))
		{
			return true;
		}
	return false;
} // END tryDualWield

	// an actor can resist its type of DOT -- types: fire, ice, poison, disease, magic
  // if there is a src, we should add bonus resist, otherwise, don't worry about it
   public bool resistRoll(TargetInfo objSrcInfo, TargetInfo objTargetInfo, Ability ability) {
		 // Only ability types 1..5 can be resisted. Friendly abilities and dead targets never
		 // resist.
		 if( ability.type >= 1 && ability.type <= 5) {
			 if( ability.isFriendly()) {
					return false; // bad canot resit heals
			 	}
				if( objTargetInfo.actor.isDead)
					return false; // canot resit if already dead
				// Types 1..5 map to consecutive resist attributes starting at fire. Type 1 is fire
				// resist, and type 3 is fire resist + 2.
				int attResist = ActorBase.ATT_FIRE_RESIST - 1 + ability.type;
				int roll = UnityEngine.Random.Range( 0, 100);

				// When a source exists, 4% per level in the target's favour is added. With no
				// source, as with traps, only the raw resist counts.
				if( objSrcInfo != null) {
					int calcResist = objTargetInfo.actor.getCurrentAttInt( attResist) + getPercentModLevelDiff( objSrcInfo.actor.level, objTargetInfo.actor.level, 4);
					if( roll < calcResist ) {
						return true;
					}
				} else {
					int calcResist = objTargetInfo.actor.getCurrentAttInt(attResist);
					if( roll < calcResist) {
						return true;
					}
				} // END if
		 }
		 return false;
	} // END funciton

   public bool abilityProcRoll(ActorBase srcActor, Ability ability)
   {
     int procRate = 35;
     int procRoll = UnityEngine.Random.Range( 0, 100);

     // The proc chance is 35% plus agility. Example: agility 20 gives 55%.
     if( procRoll < (procRate + srcActor.getCurrentAttInt( ActorBase.ATT_AGILITY))) {
        return true;
     } else {
        return false;
     }
  } // END function abilityProcRoll


  public bool createBasicAttackBolt(TargetInfo objSrcInfo, TargetInfo objTargetInfo, GameObject objBasicAttackBolt)
  {
		if( objTargetInfo == null)
			return false;
	objBasicAttackBolt.transform.parent = null;
	psu = (ParticleSystemUpdater) objBasicAttackBolt.GetComponent( typeof(ParticleSystemUpdater));
	objBasicAttackBolt.transform.LookAt( objTargetInfo.actor.myTransform);
	psu.setBoltInfoBasicAttack( this, objSrcInfo.actor, objTargetInfo.obj);
    return true;
  } // END function createBasicAttackBolt


    public void onBasicAttack(int slotId, TargetInfo objSrcInfo, TargetInfo objTargetInfo, EventInfo evtInfo)  {

		// A shielded target can only block and an unshielded one can only parry. Both are checked
		// before the miss roll, so avoided attacks never reach the hit roll.
		if( objTargetInfo.actor.isUsingShield()) {
				if( blockRoll(objSrcInfo, objTargetInfo)) {
							combatEvent.resetWithEventInfo( objSrcInfo, objTargetInfo, 0, -1, slotId, evtInfo);
							objTargetInfo.actor.onHitBlocked( combatEvent);
							objSrcInfo.actor.onAttackBlocked( combatEvent);
							return;
				} // END if
			} else {
				if( parryRoll( objSrcInfo, objTargetInfo)) {
						combatEvent.resetWithEventInfo( objSrcInfo, objTargetInfo, 0, -1, slotId, evtInfo);
						objTargetInfo.actor.onHitParried( combatEvent);
						objSrcInfo.actor.onAttackParried( combatEvent);
						return;
				} // END if
			} // ENS
			if( !toHitRoll(objSrcInfo, objTargetInfo)) {
				combatEvent.resetWithEventInfo( objSrcInfo, objTargetInfo, 0, -1, slotId, evtInfo);
				objTargetInfo.actor.onHitMissed( combatEvent);
				objSrcInfo.actor.onAttackMissed( combatEvent);
				return;
			} // END if

			combatEvent.isCriticalHit = criticalHitRoll( objSrcInfo);
			float randomDamageResult = damageRoll( slotId, objSrcInfo, objTargetInfo);
			// Damage is floored at 1 before doubling, so a crit always deals at least 2 before
			// item and effect changes.
			if( randomDamageResult < 1f)
				randomDamageResult = 1;
			if(combatEvent.isCriticalHit)
			{
				randomDamageResult = randomDamageResult * 2;
			}
		// Resetting the event clears earlier fields, so isHit is set after it. The crit flag is
		// set before the reset and is not among the values passed to it.
		combatEvent.resetWithEventInfo( objSrcInfo, objTargetInfo, (int) randomDamageResult, 0, slotId, evtInfo);
		combatEvent.isHit = true;

		if( slotId == Item.EQUIP_SLOT_PRIMARY)
		{
			ItemInstance itemInstance = objSrcInfo.actor.inventory.getItemInstance( Item.EQUIP_SLOT_PRIMARY);
			if( itemInstance != null)
				itemInstance.onAttack( combatEvent, objSrcInfo.actor, objTargetInfo.actor);
		}
		else
		{
			ItemInstance itemInstance = objSrcInfo.actor.inventory.getItemInstance( Item.EQUIP_SLOT_SECONDARY);
			if( itemInstance != null)
				itemInstance.onAttack( combatEvent, objSrcInfo.actor, objTargetInfo.actor);
		}
		// POST COMBAT PHASE
		processAttackEffects(objSrcInfo.actor);
		processHitEffects(objTargetInfo.actor);
		objSrcInfo.actor.onAttackStrike( combatEvent);
		objTargetInfo.actor.onHit( combatEvent);
		objTargetInfo.actor.processHealthChange( -combatEvent.getTotalDamage(), objSrcInfo.actor, combatEvent.hasBonusDamage());
	} // END function basicAttack

		private void processAttackEffects(ActorBase actor) {
		listToRemove.Clear();
		for( int i = 0; i < ActorBase.LAST_ABILITY_STACK_UPDATE; i++) {
			// Effect groups whose onAttack returns false are collected into listToRemove, which is
			// cleared on every pass.
			if( actor.effectGroup[i].hasEffects && ! actor.effectGroup[i].onAttack( combatEvent) ) {
				listToRemove.Add( actor.effectGroup[i]);
			} // END if
			} // END if
	} // END function processAttackEffects

	// HIT EFFECTS
	private void processHitEffects(ActorBase actor) {
		listToRemove.Clear();
		// The absorb multiplier is applied before the target's effects see the event.
		combatEvent.multiplyDamage( actor.getCurrentAttPercentAsMultiplier(ActorBase.ATT_ABSORB_MELEE));
		for (int i = 0; i < ActorBase.LAST_ABILITY_STACK_UPDATE; i++)
		{
			if( actor.effectGroup[i].hasEffects &&  !actor.effectGroup[i].onHit(combatEvent) )
			{
				listToRemove.Add( actor.effectGroup[i]);
			} // END if
		} // END for
	} // END function


	public bool onUseItem( TargetInfo objSrcInfo, TargetInfo objTargetInfo, Item item) {
		if( ! objSrcInfo.actor.inventory.canUseItem( item)) {
			objSrcInfo.actor.onGameMessage("That item has no charges remaining.");
			return false;
		} // END if
		// Item use runs the ability with no health or mana cost and with item consumption on.
		// Charges are only spent if activation succeeds.
		bool okActivate = onActivateAbility( objSrcInfo, objTargetInfo, gameData.getAbility( item.abilityId), item.abilitySkill, 0, 0, true, false);
		if( okActivate) {
			objSrcInfo.actor.inventory.onUseItem(item);
		} else {
			return false;
		} // END if
		return true;
	} // END if

	public bool onActivateAbility( TargetInfo objSrcInfo, TargetInfo objTargetInfo, Ability ability, int abilitySkill, int healthCost, int manaCost, bool consumeItem, bool isChain) {
		// Chained activations skip the combat, cost and item checks.
		if( ! isChain && ! verifyBasicReqs( objSrcInfo, ability, healthCost, manaCost, consumeItem))
			return false;

		if( ability.abilityTarget == Ability.TARGET_OBJECT) {
			// abilities targeted against an object, ie a TRAP, or smash a rock etc
			if( objTargetInfo == null) {
				objSrcInfo.actor.onGameMessage("Invalid Target");
				return false;
			}
			if( !objSrcInfo.actor.isVisibleToMe( objTargetInfo.t)) {
				objSrcInfo.actor.onGameMessage( "You can't see your target!");
				return false;
			}
			// Each effect is sent to the object as a message. The object may ignore it, since no
			// receiver is required.
			foreach( string strEffectId in ability.effectList) {
				Effect effect = gameData.getEffect(strEffectId);
				int calcEffectPower = Ability.generateEffectPower( abilitySkill, effect);

				ObjectEffect info = new ObjectEffect( objSrcInfo.actor, effect, calcEffectPower);
				objTargetInfo.obj.SendMessage("processObjectEffect", info, SendMessageOptions.DontRequireReceiver);
			} // END for
			objSrcInfo.actor.resetCooldown(ability);
			payCosts( objSrcInfo, ability, healthCost, manaCost, consumeItem);
			return true;
		} // END if

		if( ability.abilityTarget == Ability.TARGET_INVENTORY_ITEM) {
			// The target item is the slot chosen in the player's reward-choice GUI.
			ItemInstance itemInstance = objSrcInfo.actor.inventory.getItemInstance( player.guiGame.guiChooseReward.result);
			if( itemInstance != null) {
				if ( ! verifyOtherReqs( objSrcInfo, objTargetInfo, ability)) {
					objSrcInfo.actor.onGameMessage("Ability failed");
					return false;
				} // END if
				objSrcInfo.actor.onGameMessage( ability.msgReceive);
				// replace the attackType of the CHAINED effect
				Effect chainedEffect = ability.findFirstChainedEffect();
				if( chainedEffect != null) {
					// The ability's range is reused as the number of activations. A
					// once-per-target apply event forces this to 1.
					int activateEffect = (int) ability.range;
					if( ability.applyEvent == Ability.APPLY_ON_ATTACK_TARGET_ONCE) {
						activateEffect = 1;
					} // END if
					itemInstance.setAbilityOnAttack( gameData.getAbility( chainedEffect.effectData), chainedEffect.effectDataInt, activateEffect);
				} else  {
					MonoBehaviour.print("Ability with inventory target has no chained effect!");
					return false;
				}// END if
			} else {
				return false;
			}
			objSrcInfo.actor.resetCooldown(ability);
			payCosts( objSrcInfo, ability, healthCost, manaCost, consumeItem);
			return true;
		} // END if

		// World-area abilities pay their costs but do not reset the cooldown here.
		if( ability.abilityTarget == Ability.TARGET_AREA_WORLD) {
			handleWorldTargetAbility(objSrcInfo, ability, abilitySkill);
			payCosts( objSrcInfo, ability, healthCost, manaCost, consumeItem);
			return true;
		} // END if


			// activate BOLT
	  	// eg. bolt, AreaRadius, Enemy, Friendly
		determineActorAbilityTargets(ability, ability.range, objSrcInfo, objTargetInfo, isChain);
		// An empty target list means targeting already failed, and the reason was shown to the
		// user by determineActorAbilityTargets.
		if( ability.listTargetInfo.Count < 1) {
			MonoBehaviour.print("Aborted ability");
			return false;
		} // END if
		if( ! verifyOtherReqs( objSrcInfo, objTargetInfo, ability)) {
			objSrcInfo.actor.onGameMessage("Ability failed");
			return false;
		} // END if
		bool resisted = false;

		// Costs are paid before any target is processed. A full resist still costs.
		payCosts( objSrcInfo, ability, healthCost, manaCost, consumeItem);
		foreach( TargetInfo objInfo in ability.listTargetInfo) {
			if( ability.isBolt()) {
				// Bolts only spawn a projectile here. Effects are applied later by the
				// ParticleSystemUpdater, using the ability id and skill.
				GameObject newGo  = ParticleSystemMgr.createParticleSystem(ability.psAttack, null);
        ParticleSystemUpdater psUpdater = (ParticleSystemUpdater) newGo.GetComponent( typeof( ParticleSystemUpdater));
        // save the ability ID in the string for later, and detect it
        psUpdater.setBoltInfo( this, objSrcInfo.actor, objInfo.obj, ability.id, abilitySkill);
        newGo.transform.position = objSrcInfo.actor.modelMgr.getMountPoint(ability.psReadyMount).transform.position;

			} else {
				resisted =  resistRoll( objSrcInfo, objInfo, ability);
				if( resisted) {
					objInfo.actor.onResist(objSrcInfo);
				} else {
					if( ability.psAttack != String.Empty)
						ParticleSystemMgr.configureAbilityParticleSystemAuto(ability, objSrcInfo, objInfo, 1);
					if( ! ability.isAttackAbility() && ability.psAttack2 != String.Empty)
						ParticleSystemMgr.configureAbilityParticleSystemAuto(ability, objSrcInfo, objInfo, 2);
					objInfo.actor.processAbilityEffects(objSrcInfo.actor, ability, abilitySkill);
					notifyAbilityReceived( objInfo, ability);
				}
			} // END if
			} // END for
			if( ability.camShake == Ability.CAMERA_SHAKE_ACTIVATE) {
				// play a shaking effect of the camera
				shakeCamera();
			}

			// resisted holds only the last target's result, so this message depends on the final
			// target in the list.
			if( ability.applyEvent == Ability.APPLY_DEFAULT && ! ability.isBolt() && ! resisted) {
					notifyAbilityActivated( objSrcInfo, ability);
				}
			objSrcInfo.actor.resetCooldown(ability);

			if( ability.isAttackAbility()) {
				if( objSrcInfo.actor.isPlayer()) {
					// A player's attack ability on a living actor also switches auto-attack on.
					if( objTargetInfo != null && objTargetInfo.isActor() && ! objTargetInfo.actor.isDead) {
						if( ! objSrcInfo.player.isAutoAttack) {
								objSrcInfo.player.toggleAttack();
								if( ! PlayerOptions.autoSwing)
									objSrcInfo.player.updateAttacks();
					} // END if
				} // END if
			} // END if
		} // ENDif
		return true;
	} // END onActivateAbility function

	/**
	 * Place the actor/targets INTO the target list, bolts  and some abilities must evaluate to determine
	 * the valid of each target specifier
	 */
	public void determineActorAbilityTargets(Ability ability, float range, TargetInfo objSrcInfo, TargetInfo objTargetInfo, bool isChain) {

		// The list is rebuilt on every call. An early return leaves it empty, which the caller
		// treats as an abort.
		ability.listTargetInfo.Clear();
		if( ability.abilityTarget == Ability.TARGET_SELF) {
				ability.listTargetInfo.Add( objSrcInfo);
			} else if( ability.abilityTarget == Ability.TARGET_ENEMY) {
				if( objTargetInfo == null) {
					objSrcInfo.actor.onGameMessage("You have no target.");
					return;
				}
				if( ! objTargetInfo.isActor()) {
					objSrcInfo.actor.onGameMessage("Invalid target.");
					return;
				}
				// Chained calls skip the sight and range checks.
				if( ! isChain && ! objSrcInfo.actor.isVisibleToMe(objTargetInfo.t)) {
						objSrcInfo.actor.onGameMessage("You can't see your target!");
						return;
					}
				if( !isChain && objSrcInfo.isPlayer()) {
					// check passive like inventory abilities -- do a RANGE check
					if( ! verifyRangeAndVisibility(objSrcInfo, objTargetInfo, range))
								return;
				} // END if
				ability.listTargetInfo.Add( objTargetInfo);
			} else if( ability.abilityTarget == Ability.TARGET_FRIENDLY) {
				/// ugliest IF statement EVAR
				if( objTargetInfo == null) {
					ability.listTargetInfo.Add( objSrcInfo);
				} else if( objTargetInfo.isEnemy(objSrcInfo.actor)) {
					ability.listTargetInfo.Add( objSrcInfo);
				} else {
					// if we target OURSELF, then there is no need to check
					if( objSrcInfo.t == objTargetInfo.t ) {
						// do nothing, were targeting ourselves, so no RANGE RESTRICTION, just return the info
					} else if( ! isChain && objSrcInfo.actor.isPlayer() && ! objSrcInfo.actor.isVisibleToMe( objTargetInfo.t)) {
						objSrcInfo.actor.onGameMessage("You can't see your target!");
						return;
					} // END if

					if( !isChain && objSrcInfo.isPlayer()) {
						if( ! verifyRangeAndVisibility(objSrcInfo, objTargetInfo, range))
								return;
					} // END if

					ability.listTargetInfo.Add( objTargetInfo);
				} // END if
			} else if( ability.abilityTarget == Ability.TARGET_AREA_RADIUS_ENEMY) {
				// Radius targeting scans only the player's known target list, using a strict <
				// range distance.
				foreach( TargetInfo infoCheck in player.listTargets) {
					if( infoCheck.isActor() && infoCheck.isEnemy(objSrcInfo.actor) && Vector3.Distance(infoCheck.t.position, objSrcInfo.t.position) < range) {
						ability.listTargetInfo.Add( infoCheck);
					} // END if
				} // END for
			} else if( ability.abilityTarget == Ability.TARGET_AREA_RADIUS_FRIENDLY) {
			} // END if
		return;
	} // END function determineActorAbilityTarget

	private bool verifyRangeAndVisibility( TargetInfo objSrcInfo, TargetInfo objTargetInfo, float range) {
		// Both points are raised by 2 before measuring. The ray runs from the source toward the
		// target and stops 0.05 short, so anything on the world layer in between counts as
		// blocking.
		Vector3 posSrc = objTargetInfo.t.position;
		Vector3 posTarget = objSrcInfo.t.position;
		posSrc.y += 2;
		posTarget.y += 2;
		Vector3 direction = posSrc - posTarget;
		float distance = Vector3.Distance( posSrc, posTarget);
		if( distance > range) {
			objSrcInfo.actor.onGameMessage("Target is out of range.");
			return false;
		} // END if
		// cast a ray to ensure we pass in a sight line (not blocked by objects)
		if( Physics.Raycast( new Ray( posTarget, direction.normalized), distance - 0.05f, ActorPlayer.worldObjectLayerMask)) {
			objSrcInfo.actor.onGameMessage("You cannot see your target.");
							return false;
						}
		return true;
	} // END function verifyRangeAndVisibility

	/**
	 * PRE-checks the cost with current stats
	 */
	public bool verifyBasicReqs(TargetInfo objSrcInfo, Ability ability,  int healthCost, int manaCost, bool consumeItem) {
		if( ability.reqNoCombat && objSrcInfo.actor.isInCombat()) {
			objSrcInfo.actor.onGameMessage("You can't use that ability in combat.");
			return false;
		}

		// Zero or negative costs are never checked.
		if( healthCost > 0 && objSrcInfo.actor.currentHealth < healthCost) {
			objSrcInfo.actor.onGameMessage("Not enough health");
			return false;
		} // END if
		if( manaCost > 0 && objSrcInfo.actor.currentMana < manaCost) {
			objSrcInfo.actor.onGameMessage("Not enough energy");
			return false;
		} // END if
		if( consumeItem && ability.consumeItem != String.Empty) {
			Item item = gameData.getItem( ability.consumeItem);
			// A required item must be found in the inventory. Its name is shown in the failure
			// message.
			if( objSrcInfo.actor.inventory.findItem(item) < 0) {
				objSrcInfo.actor.onGameMessage( "You need a " + item.name);
				return false;
			} // END if
		} // END if

		return true;

		} // END function

	// static bool to ensure that they have teh right weapon, are behind, or have the right bonuses on their weapon etc
	private bool verifyOtherReqs(TargetInfo objSrcInfo, TargetInfo objTargetInfo, Ability ability) {

		if( ability.reqWeapon != Ability.WEAPON_REQ_NONE) {
			if( ability.reqWeapon == Ability.WEAPON_REQ_MELEE) {
				if( !objSrcInfo.actor.isPrimaryMeleeWeapon()) {
					objSrcInfo.actor.onGameMessage("You need a melee weapon.");
					return false;
				}
			} else if (ability.reqWeapon == Ability.WEAPON_REQ_RANGE) {
				if( ! objSrcInfo.actor.isUsingBow()) {
					objSrcInfo.actor.onGameMessage("You need a ranged weapon.");
					return false;
				}
			} else if (ability.reqWeapon == Ability.WEAPON_REQ_DUAL) {
				if( ! objSrcInfo.actor.isDualWielding()) {
					objSrcInfo.actor.onGameMessage("You need a secondary weapon.");
					return false;
				}
			} else if (ability.reqWeapon == Ability.WEAPON_REQ_SHIELD) {
				if( ! objSrcInfo.actor.isUsingShield()) {
					objSrcInfo.actor.onGameMessage("You need a shield.");
					return false;
				}
			}
		} // END if

		if( ability.reqBehind) {
			// Behind and stunned requirements fail with no message when there is no target or the
			// target is not an actor.
			if( objTargetInfo == null) {
				return false;
			}
			if( ! objTargetInfo.isActor()) {
				return false;
			}
			if( !objSrcInfo.actor.isBehindActor(objTargetInfo.actor)) {
				objSrcInfo.actor.onGameMessage("You must be behind your target.");
				return false;
			}
		} // END if

		if( ability.reqStealth) {
			if( ! objSrcInfo.actor.isStealthed()) {
				objSrcInfo.actor.onGameMessage("You must be stealthed.");
				return false;
			}
		} // END if

		if( ability.reqStunned) {
			if( objTargetInfo == null) {
				return false;
			}
			if( ! objTargetInfo.isActor() ) {
				return false;
			}
			if( ! objTargetInfo.actor.stunned()) {
				objSrcInfo.actor.onGameMessage("Your target must be stunned.");
				return false;
			}
		} // END if

		if( ability.reqParried) {
			// A parried or blocked requirement means the state must have happened within
			// REQ_STATE_MAX_DELAY (3 s) of Time.time. It reads objSrcInfo.player.
			if( Time.time - objSrcInfo.player.timeParried > REQ_STATE_MAX_DELAY) {
				objSrcInfo.actor.onGameMessage("Your must parry first.");
				return false;
			}
		} // END if

		if( ability.reqBlocked) {
			if( Time.time - objSrcInfo.player.timeBlocked > REQ_STATE_MAX_DELAY) {
				objSrcInfo.actor.onGameMessage("Your must block first.");
				return false;
			}
		} // END if

		return true;

		} // END function verifyOtherReqs

	// call this per-use, after charge system is configured
	private void payCosts(TargetInfo objSrcInfo, Ability ability, int healthCost, int manaCost, bool consumeItem) {
		objSrcInfo.actor.processHealthChange( -healthCost, objSrcInfo.actor);
		objSrcInfo.actor.processManaChange( -manaCost);

		// Item consumption checks for the item again, so nothing is consumed if it is gone by now.
		if( consumeItem && ability.consumeItem != String.Empty) {
			Item item = gameData.getItem( ability.consumeItem);
			if( objSrcInfo.actor.inventory.findItem(item) >= 0) {
				objSrcInfo.actor.inventory.consumeItem(item); // try to consume it, load next in chain, if reach max
			} // END findItem
		} // END if
	} // END function coinsumeActivation

	private string getMessage( TargetInfo infoSource, String s) {
		// Strings without % are returned unchanged. Only %TARGET_NAME% is replaced.
		if( ! s.Contains( "%"))
			return s;
		string sNew = s;
		if( s.Contains("%TARGET_NAME%")) {
			sNew = sNew.Replace( "%TARGET_NAME%", infoSource.actor.targetInfo.obj.name);
		} // END if
		return sNew;
	} // END if

	public void notifyAbilityActivated( TargetInfo info, Ability ability) {
		// Messages are shown only for the ability with id "A135". All other abilities stay silent
		// here.
		if( !ability.isPassive() &&  ability.msgActivate != String.Empty && info.isActor() && ability.id == "A135") {
		info.actor.onGameMessage( ability.getMsg( ability.msgActivate, info.actor));
		} // END if
	} // END function

	public void notifyAbilityReceived( TargetInfo info, Ability ability) {
		if( !ability.isPassive() && ability.msgReceive != String.Empty && info.isActor() && ability.id == "A135") {
			info.actor.onGameMessage( ability.getMsg( ability.msgReceive, info.actor));
		} // END if
	} // END function notifyAbilityReceived

	/// <summary>
	/// Percent bonus from the level gap, measured from the source to the target. Example: source
	/// level 10, target level 12, 5 per level gives +10; a lower target gives a negative value.
	/// </summary>
	public static int getPercentModLevelDiff( int levelSrc, int levelTarget, int diffPerLevel){
		return (levelTarget - levelSrc) * diffPerLevel;
	} // END function getPercentModDifference

	public bool spotCheck( TargetInfo infoSpotter, TargetInfo infoHidden) {
		int roll = UnityEngine.Random.Range(0, 100);
		// The roll succeeds only on 95-99, a 5% chance. A spotted player is told.
		if( roll < 95) {
			return false;
		}
		if( infoHidden.isPlayer()) {
			infoHidden.actor.asPlayer().onSpotted();
		}
		return true;
	} // END function spotCheck

	private GameObject createTriggeredEffectCollider( string colliderType, float data) {

		GameObject go = null;
		bool isParticleSystem = false;
		// "Box" and "Sphere" build visible red trigger shapes. Box uses data for x and z and
		// defaultColliderHeight for y. Any other value is taken as a particle system name and
		// keeps its own look.
		if( colliderType == "Box")
		{
				go = GameObject.CreatePrimitive( PrimitiveType.Cube);
				go.transform.localScale = new Vector3( data,defaultColliderHeight,data);
		} else if( colliderType == "Sphere")
		{
				go = GameObject.CreatePrimitive(PrimitiveType.Sphere);
				go.transform.localScale = new Vector3(data,data,data);
		} else {
			go = ParticleSystemMgr.createParticleSystem( colliderType, null);
			isParticleSystem = true;
		}

		if( ! isParticleSystem) {
			go.collider.isTrigger = true;
			go.renderer.material.shader = transparentShader;
			go.renderer.material.color = new Color( 1,0,0,0.35f);
		} // END if
		return go;
	} // END function

	private float defaultColliderHeight = 1f;

	private void handleWorldTargetAbility(TargetInfo objSrcInfo, Ability ability, int abilitySkill) {
	// for a certain effect types, we'll handle it specially (ie summon NPC, or collider)
		if( ability.applyEvent == Ability.APPLY_TRIGGERED) {
			GameObject coll = null;
			TriggeredEffectMgr effectMgr = null;
			// The first pass builds colliders and the second pass attaches the chained ability.
			// This way the effect order in the list does not matter. Only the last collider built
			// gets the range and the chain.
			foreach( string strId in ability.effectList) {
				Effect effect = gameData.getEffect(strId);
				if( effect.type == Effect.EFFECT_COLLIDER) {
					coll = createTriggeredEffectCollider( effect.effectData, effect.effectDataInt);
					coll.transform.position = objSrcInfo.t.position + objSrcInfo.t.forward.normalized * 4;
					coll.transform.rotation = objSrcInfo.t.rotation;
					// Spiketrap is tipped by -90 on x, scaled down, and placed at the caster's
					// right side instead of 4 units ahead.
					if( effect.effectData == "Spiketrap") {
							Vector3 euler = coll.transform.eulerAngles;
							euler.x = -90;
							coll.transform.rotation = Quaternion.Euler( euler);
							coll.transform.localScale = new Vector3( 0.02f,0.02f,0.02f);
							coll.transform.position = objSrcInfo.t.position + objSrcInfo.t.right;
							}
					GameUtil.setLayerRecursively( coll, TagInfo.LAYER_ACTOR_MODEL);
					coll.name = ability.name;
					effectMgr = (TriggeredEffectMgr) coll.AddComponent( typeof( TriggeredEffectMgr));
					effectMgr.srcActor = objSrcInfo.actor;
					effectMgr.timeRemaining = ability.duration;
					effectMgr.hasDuration = true;
				} // END if type collider
				} // END foreach
				if( effectMgr != null) {
					// For triggered abilities, range is reused as the maximum number of triggers.
					effectMgr.maxTotalTriggers = (int) ability.range;
				} // END if
			foreach( string strId in ability.effectList) {
				Effect effect = gameData.getEffect(strId);
				if( effect.type == Effect.EFFECT_ABILITY_CHAIN) {
					if( effectMgr != null) {
						effectMgr.ability = gameData.getAbility( effect.effectData);
						effectMgr.skillLevel = effect.effectDataInt;
					} // END if
				} // END if
			} // END foreach
		} else {
					foreach( string strId in ability.effectList) {
						Effect effect = gameData.getEffect(strId);
						if( effect.type == Effect.EFFECT_SUMMON_ALLY) {
								// The summon spawns 4 units ahead of the caster and 2 units up.
								Vector3 posSummon = objSrcInfo.t.position + objSrcInfo.t.forward.normalized * 4;
								posSummon.y += 2;
								if( objSrcInfo.isPlayer()) {
									// A player keeps at most one summoned pet. Any existing one is
									// killed first.
									ActorNPC petExisting = StateMgr.instance.findPlayerSummonedPet();
									if( petExisting != null)
										petExisting.kill(player);
									ActorNPC npcSummoned = StateMgr.instance.spawnNpc( effect.effectData, posSummon, Quaternion.identity);
									npcSummoned.configureAsPlayerPet();
									npcSummoned.isPlayerSummoned = true;
								} else {
									ActorNPC npcSummoned = StateMgr.instance.spawnNpc( effect.effectData, posSummon, Quaternion.identity);
								}
				} // END if SUMMON ALLY
			} // END foreach
		} // END if
	} // END function


	public void processTrapActivated( Ability ability, ActorBase actor) {
		// Traps have no source actor. They roll resist without a level bonus and apply effects at
		// skill 1.
		if( resistRoll(null, actor.getExternalTargetInfo(), ability)) {
			actor.onResist(null);
			return;
		} // END if

		ParticleSystemMgr.createParticleSystem(ability.psAttack, actor.modelMgr.getMountPoint(ability.psAttackMount));
		actor.processAbilityEffects(null, ability, 1);
		if( ability.msgReceive != String.Empty) {
			actor.onGameMessage(ability.msgReceive);
		}
		return;
	} // END function processTrapActivated, trap must be TRIGGERED

	// play a shaking effect of the camera
	public void shakeCamera() {
		// The main camera must carry a CameraSmooth component.
		CameraSmooth smooth = (CameraSmooth) Camera.main.GetComponent(typeof(CameraSmooth));
		smooth.shake( 0.7f);
	} // END function

	private Shader transparentShader; // reduce the repetitive code
	// need to clean up after selves
	ArrayList listToRemove;
	ActorPlayer player;
	CombatEvent combatEvent;
	private void LogGameEvent(String s) {
	}
	ParticleSystemUpdater psu;

} // END class GameEventMgr
