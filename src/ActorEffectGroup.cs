using UnityEngine;
using System.Collections.Generic;

public class ActorEffectGroup
{
	public string effectGroupId = null;				//In case we need this for removing
	ActorBase actor = null;							//Who's this attached to?  Cache

	public Ability srcAbility;						//Ability that's causing this EffectGroup
	public List<ActorEffect> effects = null;		//Effects in thie group

	/// <summary>
	/// Reused list so effects are not removed from effects while it is being iterated.
	/// </summary>
	List<ActorEffect> effectsToRemove = null;		//Scratch pad of effects to remove...

	public int applyEvent = Ability.APPLY_DEFAULT;	//Default
	public bool hasEffects = false;					//Optimization
	public bool isAttackAbility = false;			//Cache it to check isAttackAbility when using method

	/// <summary>
	/// Set during removeAll so callers can tell a removal is already in progress.
	/// </summary>
	public bool removing = false;					//prevent removing when removing
	public bool flagCancel = false;					//cancel the following abilities by the py no more effects
													//if ActorEffect.onHit returns a flagCancelAbility

	//constructor
	public ActorEffectGroup(ActorBase actor, string effectGroupId)
	{
		this.actor = actor;
		this.effects = new List<ActorEffect>();
		this.effectsToRemove = new List<ActorEffect>();
		this.effectGroupId = effectGroupId;
		this.applyEvent = Ability.APPLY_DEFAULT;
		this.hasEffects = false;
		this.removing = false;
		this.isAttackAbility = false;
	}

	//set source ability
	//set cached data based on ability (applyEvent, isAttackAbility)
	public void setAbilitySource(Ability ability)
	{
		srcAbility = ability;

		//cache some useful data from ability
		applyEvent = srcAbility.applyEvent;
		// applyEvent and isAttackAbility are cached from the ability, so the group must be given
		// its source before events are routed.
		isAttackAbility = srcAbility.isAttackAbility();
	}
	
	//get source ability
	public Ability getAbilitySource()
	{
		return srcAbility;
	}
	
	//add an effect to this group
	public ActorEffect addEffect(ActorBase srcActor, int applyEvent, Effect effect, int abilitySkill, int duration)
	{
		ActorEffect actorEffect = new ActorEffect(srcActor, applyEvent, effect, abilitySkill, duration);
		effects.Add(actorEffect);
		hasEffects = true;

		return actorEffect;
	}

	//finds if this actorEffectGroup has a specific effect type
	public bool hasEffectType(int effectType)
	{
		foreach(ActorEffect actorEffect in effects) {
			if(actorEffect.effect.type == effectType)
				return true;
		}

		return false;
	}

	//remove all effects
	public void removeAll()
	{
		removing = true;
		//Need to inform all effects on the way out...
		foreach(ActorEffect actorEffect in effects) {
			// Each effect reverts itself before the list is cleared, so reverted attribute effects
			// leave stats unchanged.
			actorEffect.onRemove(actor);
		}

		effects.Clear();
		effectsToRemove.Clear();
		srcAbility = null;
		hasEffects = false;
		isAttackAbility = false;
		removing = false;
		applyEvent = Ability.APPLY_DEFAULT;
	}

	//process tick events
	//returns false when done
	public bool onTick()
	{
		effectsToRemove.Clear();
		foreach(ActorEffect actorEffect in effects) {
			if(!actorEffect.onTick(actor)) {
				effectsToRemove.Add(actorEffect);
			}
		}

		//remove zero-duration actor effects
		foreach(ActorEffect actorEffect in effectsToRemove) {
			// Removed from the list before onRemove so a revert cannot see this effect as still
			// active.
			effects.Remove(actorEffect);
			actorEffect.onRemove(actor);
		}

		if(effects.Count < 1) {
			hasEffects = false;
			return false;	//everything done
		}

		// Once any effect has cancelled, the whole group reports done even if effects remain.
		if(flagCancel) {
			return false;
		}

		return true;	//still more effects
	}

	//check that the attack event animations match this actorEffectGroup's attack ability
	public bool isAttackAnimValid(CombatEvent evt)
	{
		//no combat event info
		if(evt.evtInfo == null) {
			return true;		//always do
		}

		if(srcAbility == null) {
			return true;		//always do
		}

		//no anim attack on ability
		if(srcAbility.animAttack == string.Empty) {
			return true;		//always do
		}

		return true;
	}

	//process attack event
	//returns false when done
	public bool onAttack(CombatEvent evt)
	{
		//Self or the specific attacker receives the attack, not target receives it.
		if(applyEvent == Ability.APPLY_ON_ATTACK_TARGET_ONCE || applyEvent == Ability.APPLY_ON_ATTACK_TARGET || applyEvent == Ability.APPLY_ON_ATTACK_SELF) {
			//Only process this attack effect for this character on matching attack animations.
			if(!isAttackAnimValid(evt)) {
				return true;
			}

			//This is really important info... can tell the server
			evt.gameEventMgr.notifyAbilityActivated(evt.objSrcInfo, srcAbility);

			effectsToRemove.Clear();
			// Records the ability on the event so the source side knows it was activated.
			evt.abilityListSource.Add(srcAbility);		//marks as an effect we activated

			foreach(ActorEffect actorEffect in effects) {
				if(!actorEffect.onAttack(evt)) {
					effectsToRemove.Add(actorEffect);

					if(actorEffect.flagCancelAbility) {
						flagCancel = true;
					}
				}
			}

			//remove zero-duration actor effects
			foreach(ActorEffect actorEffect in effectsToRemove) {
				effects.Remove(actorEffect);
				actorEffect.onRemove(actor);
			}

			if(effects.Count < 1) {
				return false;	//everything done
			}

			if(flagCancel) {
				return false;
			}
		}

		return true;	//still more effects
	}

	//call from target's side when hit myself
	//return false when done
	public bool onHit(CombatEvent combatEvent)
	{
		if(applyEvent == Ability.APPLY_ON_HIT_ATTACKER || applyEvent == Ability.APPLY_ON_HIT_SELF || applyEvent == Ability.APPLY_ON_HIT_ATTACKER_ONCE) {
			effectsToRemove.Clear();
			combatEvent.gameEventMgr.notifyAbilityActivated(combatEvent.objTargetInfo, srcAbility);
			combatEvent.abilityListTarget.Add(srcAbility);		//marks as an effect we activated

			foreach(ActorEffect actorEffect in effects) {
				if(!actorEffect.onHit(combatEvent)) {
					effectsToRemove.Add(actorEffect);

					if(actorEffect.flagCancelAbility)
						flagCancel = true;
				}
			}

			//remove zero-duration actor effects
			foreach(ActorEffect actorEffect in effectsToRemove) {
				effects.Remove(actorEffect);
				actorEffect.onRemove(actor);
			}

			if(effects.Count < 1) {
				return false;	//everything done
			}

			if(flagCancel)
				return false;
		}

		return true;	//still more effects
	}


	/// <summary>
	/// Field order here must match loadFromStream exactly.
	/// </summary>
	public void saveToStream(FileWriteStream stm)
	{
		//src ability
		if(srcAbility != null) {
			stm.writeBool(true);
			stm.writeString(srcAbility.id);
		}
		else		//no source ability
			stm.writeBool(false);
			
		stm.writeInt(effects.Count);
		foreach(ActorEffect actorEffect in effects) {
			stm.writeString(actorEffect.effect.id);
			stm.writeInt(actorEffect.abilitySkill);
			stm.writeInt(actorEffect.duration);
			stm.writeInt(actorEffect.cumulativePower);
			stm.writeInt(actorEffect.applyCount);
			stm.writeInt(actorEffect.applyEvent);
		}
	}

	public void loadFromStream(FileReadStream stm)
	{
		//ability source
		bool hasSrcAbility = stm.readBool();
		if(hasSrcAbility) {
			Ability ability = GameDataMgr.instance.gameDataLoader.getAbility(stm.readString());
			setAbilitySource(ability);
		}
		else {
			srcAbility = null;
		}

		//effects
		int numEffects = stm.readInt();
		for(int i=0; i < numEffects; i++) {
			Effect effect = GameDataMgr.instance.gameDataLoader.getEffect(stm.readString());
			int abilitySkill = stm.readInt();
			int duration = stm.readInt();
			int cumulativePower = stm.readInt();
			int applyCount = stm.readInt();
			int applyEvent = stm.readInt();
			// The source actor is not saved, so loaded effects have none: drain life, chains and
			// pickpocket do nothing after load.
			ActorEffect actorEffect = addEffect(null, applyEvent, effect, abilitySkill, duration);
			actorEffect.applyCount = applyCount;
			actorEffect.cumulativePower = cumulativePower;
		}
	}
}
