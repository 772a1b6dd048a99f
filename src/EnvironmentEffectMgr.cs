/*
 * Applies an ability repeatedly to every living actor standing inside this object's trigger
 * collider. Actors are tracked in listActors as they enter and leave. Entry applies the effect at
 * once, then a repeating tick re-applies it to each tracked actor, with an optional resist roll,
 * and drops actors that have died.
 */
using UnityEngine;
using System.Collections;

public class EnvironmentEffectMgr : MonoBehaviour
{
	public string	abilityId;
	public int		skillLevel;
	public bool		noResist=false;
	public ArrayList 	listActors;
	Ability				ability;
	ArrayList			listRemove;

	/// <summary>
	/// The lists are created in Awake so that trigger callbacks arriving before Start find them
	/// ready.
	/// </summary>
	void Awake()
	{
		listActors = new ArrayList();
		listRemove = new ArrayList();
	}
	
	// Use this for initialization
	void Start () {
		ability = GameDataMgr.instance.gameDataLoader.getAbility(abilityId);
		if( ability == null ){
			print("EnvironmentEffect Ability not found: " + abilityId);
			return;
		}
		// Ticks start only if the ability was found, with the first tick one second after Start.
		InvokeRepeating("updateEffect", 1f, GameEventMgr.TICK_DURATION);
	}
	
	void OnTriggerEnter(Collider other)
	{
		ActorBase actor = (ActorBase)other.gameObject.GetComponent(typeof(ActorBase));
		if( actor == null )
			return;
		
		if( actor.isDead )
			return;
		listActors.Add(actor);
		// The hit on entry skips the resist roll that later ticks perform.
		applyEffect(actor);
	}

	void OnTriggerExit(Collider other)
	{
		ActorBase actor = (ActorBase)other.gameObject.GetComponent(typeof(ActorBase));
		if( actor == null )
			return;
		
		listActors.Remove(actor);
	}
	
	public void updateEffect()
	{
		// Dead actors are collected first and removed after the loop, because removing from
		// listActors while enumerating it would throw.
		listRemove.Clear();
		foreach( ActorBase actor in listActors ){
			bool resisted = false;
			if( (!noResist) && (StateMgr.instance.gameEventMgr.resistRoll(null, actor.getExternalTargetInfo(), ability)) ){
				actor.onResist(null);
				resisted = true;
			}
			if( !resisted ){
				applyEffect(actor);
			}
			
			if( actor.isDead ){ 
				listRemove.Add(actor);
			}
		}
		foreach( ActorBase actor1 in listRemove ){
			listActors.Remove(actor1);
		}
	}
	
	void applyEffect(ActorBase actor)
	{
		actor.processAbilityEffects(null, ability, skillLevel);
		ParticleSystemMgr.createParticleSystem(ability.psAttack, actor.modelMgr.getMountPoint(ability.psAttackMount));
		
		StateMgr.instance.gameEventMgr.notifyAbilityReceived(actor.getExternalTargetInfo(), ability);
	}
}
