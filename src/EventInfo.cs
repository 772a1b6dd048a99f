/*
 * Holds a delayed event that becomes due after a time delay or after an animation reaches a
 * playback time. It then runs a primary or secondary strike on an actor according to its slot
 * type.
 */
using UnityEngine;

public class EventInfo {
	public int evtType;
	public float delay;
	private float timeStart;
	private AnimationState animState;
	private string animName;
	
	public EventInfo(int evtType, AnimationState animState, float delay) {
		this.evtType = evtType;
		this.animState = animState;
		this.delay = delay;
		// With no animation state, the delay counts from construction.
		this.timeStart = Time.time;
		if (animState != null)
			animName = animState.name;
		else
			animName = string.Empty;
	}
	
	public EventInfo(int evtType, float delay) {
		this.evtType = evtType;
		this.delay = delay;
		this.timeStart = Time.time;
	}
	
	public string getAnimName() {
		return animName;
	}

	public bool isEventTriggerReached() {
		if (animState == null) {
			if (Time.time > (timeStart + delay)) return true;
			return false;
		}
		// With an animation, delay is compared to the state's playback time, so speed changes made
		// through setSpeed move the trigger.
		if (animState.time > delay) return true;
		return false;
	}
	
	public void setSpeed(float f) {
		if (animState != null) animState.speed = f;
	}
	
	public void onExecute(ActorBase actor) {
		if (evtType == Item.EQUIP_SLOT_PRIMARY) actor.onPrimaryAttackStrike();
		else if (evtType == Item.EQUIP_SLOT_SECONDARY) actor.onSecondaryAttackStrike();
	}
}
