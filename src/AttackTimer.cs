/*
 * Schedules when an actor may next begin an attack. It uses Unity time and an interval derived
 * from one attribute index.
 */
using UnityEngine;

public class AttackTimer {
	private ActorBase actor;
	public float timeNextAttackBegin;
	public float timeNextAttackStrike;
	private int attIndex;
	
	public AttackTimer(ActorBase actor, int attIndex) {
		this.actor = actor;
		this.timeNextAttackBegin = 0;
		this.attIndex = attIndex;
	}
	
	public void resetAll() {
		resetAttackBegin();
		resetAttackStrike();
	}
	
	public void resetAttackBegin() {
		this.timeNextAttackBegin = Time.time + getAttackInterval();
	}

	public void resetAttackStrike() {
		this.timeNextAttackStrike = -1.0F;
	}
	
	public float getAttackInterval() {
		// Example: attribute 2.0 with multiplier 1.25 gives a 1.6 second interval, and a higher
		// multiplier shortens it.
		return actor.getCurrentAtt(attIndex) / actor.getCurrentAttPercentAsMultiplier(ActorBase.ATT_ATTACK_SPEED_BONUS);
	}

	public void addDelay(float delay) {
		this.timeNextAttackBegin += delay;
	}
	
	public void setMinDelayFromNow(float delay) {
		// Unlike addDelay, this replaces the scheduled time, so it can shorten the wait as well as
		// lengthen it.
		this.timeNextAttackBegin = Time.time + delay;
	}
	
	public bool isReadyAttackBegin() {
		if (Time.time >= this.timeNextAttackBegin) return true;
		return false;
	}

	public void startAttackStrike(EventInfo evtInfo) {
		actor.addEventInfo(evtInfo);
	}
}
