/*
 * Holds the state of one attack between a source and a target. One instance is reset for each
 * attack, and damage modifiers then adjust a running total that is measured against the base
 * damage.
 */
using UnityEngine;
using System.Collections;



public class CombatEvent {
	public GameEventMgr gameEventMgr;
	public TargetInfo objSrcInfo;
	public TargetInfo objTargetInfo;
	public int slotId;
	public bool isCriticalHit;
	public bool wasAbsorbed;
	public bool wasImmune;
	public bool hasAbilities;
	
	public ArrayList abilityListSource;
	public ArrayList abilityListTarget;
	
	public bool isHit;
	
	public EventInfo evtInfo;
	
	private int baseDamage;
	private int totalDamage;
	private int bonusDamageAdd;
	private float damageMultiplier;
	private int damageType;

	public CombatEvent( GameEventMgr gameEventMgr)
	{
		this.gameEventMgr = gameEventMgr;
		abilityListSource = new ArrayList();
		abilityListTarget = new ArrayList();
	}
	/// <summary>
	/// Reinitializes this reused instance for a new attack, clearing the ability lists rather than
	/// reallocating them.
	/// </summary>
	public void resetWithEventInfo( TargetInfo objSrcInfo, TargetInfo objTargetInfo,int baseDamage, int damageType, int slotId, EventInfo evtInfo)
	{
		this.objSrcInfo = objSrcInfo;
		this.objTargetInfo = objTargetInfo;
		this.damageType = damageType;
		this.baseDamage = baseDamage;
		totalDamage = baseDamage;
		this.slotId = slotId;
		wasAbsorbed = false;
		wasImmune = false;
		hasAbilities = false;
		isHit = false;
		this.evtInfo = evtInfo;
		abilityListSource.Clear();
		abilityListTarget.Clear();
	}
	
	/// <summary>
	/// Reports bonus damage when modifiers raised the total above the base, or when the hit is
	/// flagged critical.
	/// </summary>
	public bool hasBonusDamage()
	{
		if(totalDamage > baseDamage){
			return true;
		}
		if(isCriticalHit){
			return true;
		}
		
		return false;
	}
	
	public void addDamage( int amt)
	{
		totalDamage  += amt;
	}
	
	/// <summary>
	/// Scales the base damage, not the running total, so multipliers stack additively: base 10 with
	/// x1.5 then x2 adds 5 then 10, for a total of 25.
	/// </summary>
	public void multiplyDamage( float multiplier)
	{
		totalDamage += (int)(baseDamage * (multiplier-1));
	}
	
	public int getTotalDamage()
	{
		return totalDamage;
	}
	public void setTotalDamage( int amt)
	{
		totalDamage = amt;
	}


}

public class ObjectEffect {
	public int power;
	public Effect effect;
	public ActorBase srcActor;
	
	public ObjectEffect( ActorBase srcActor, Effect effect, int power)
	{
		this.srcActor = srcActor;
		this.effect = effect;
		this.power = power;
	}
}
