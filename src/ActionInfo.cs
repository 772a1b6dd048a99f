using UnityEngine;

/// <summary>
/// Tracks the one pending delayed action of an actor: ability, item use or craft, carried out by
/// Invoke on the actor.
/// </summary>
public class ActionInfo {
	public static float adjustPercent = .5f;	// the value that the delay has to be only to ensure end animation works
	
	public string methodName;
	public float timeStart;
	public float timeDuration;
	public Item item;
	public AbilityInstance abilityInstance;
	public ActorBase abilityTarget;
	public Recipe recipe;
	public bool canInterrupt;
	
	private ActorBase actorBase;
	public bool isActing;
	public bool isDelayedActivate;
	
	public ActionInfo(ActorBase actorBase) {
		this.actorBase = actorBase;
	}
	
	public void setActionInfo(AbilityInstance abilityInstance, ActorBase abilityTarget) {
		setActionInfo(abilityInstance, abilityTarget, false);
	}
	
	public void setActionInfo(AbilityInstance abilityInstance, ActorBase abilityTarget, 
		bool isDelayedActivate) {
		isActing = true;
		this.isDelayedActivate = isDelayedActivate;
		this.abilityInstance = abilityInstance;
		this.abilityTarget = abilityTarget;
		timeStart = Time.time;
		if(!isDelayedActivate) {
			methodName = "onAbility";
			timeDuration = abilityInstance.ability.actDelay;
		}
		else {
			methodName = "onAbilityActivate";	
			// some abilities are one long animation, so we only want a short amount of time
			if(abilityInstance.ability.animAttack == ModelMgr.ANIM_CAST_SHORT_LH_FORWARD) {
				timeDuration = 1f;
			}
			else {
				timeDuration = .3f;	
			}
		}	
		// Runs after timeDuration on the actor; the target method name must exist on the actor's
		// class.
		actorBase.Invoke(methodName, timeDuration);
		// Only delayed activations can be interrupted; a normal ability cannot.
		canInterrupt = isDelayedActivate;
	}
	
	public void setActionInfo(Item item) {
		isActing = true;
		this.item = item;
		methodName = "onUseItem";
		timeStart = Time.time;
		timeDuration = ActorBase.DELAY_USE_ITEM;
		actorBase.Invoke(methodName, timeDuration);
		canInterrupt = true;
	}
	
	public void setActionInfo(Recipe recipe) {
		isActing = true;
		this.recipe = recipe;
		methodName = "onCraft";
		timeStart = Time.time;
		timeDuration = ActorBase.DELAY_CRAFT;
		actorBase.Invoke(methodName, timeDuration);
		canInterrupt = true;
	}
	
	/// <summary>
	/// Delays the pending action, pushing back only the part of progress past adjustPercent.
	/// Example: 2s duration, interrupted after 1.5s: 75% − 50% = 25%, new delay 1.5s counted from
	/// now, returns 0.5.
	/// </summary>
	public float adjustInvokeForInterrupt() {
		float curTime = Time.time - timeStart;
		float percentLost = curTime / timeDuration;
		// adjust the percent down, we want to leave some time for the player 
		// to actually complete the animation sequence.  This is somewhat
		// based on knowing the delay of the action before we do things,
		// that's ok, eh?
		float interruptedPercent = percentLost - adjustPercent;
		// Interrupts in the first half of the action keep the full duration, so the result is 0.
		if(interruptedPercent < 0) {
			interruptedPercent = 0;	
		}
		float newTime = timeDuration - (interruptedPercent * timeDuration);
		actorBase.CancelInvoke(methodName);
		actorBase.Invoke(methodName, newTime);
		float timeOffset = timeDuration - newTime;
		return timeOffset;
	}
	
	// used if we are stunned
	public void onStunOrKnockdown(bool forceStopAnims) {
		// Cancels every Invoke on the actor, not only the current action.
		actorBase.CancelInvoke();
		// A knocked down actor keeps its animation unless forceStopAnims is set.
		if(!actorBase.isKnockedDown || forceStopAnims) {
			actorBase.modelMgr.stopAllAnimation();
		}
		isActing = false;
	}
	
	public void onCancel() {
		actorBase.CancelInvoke();
		isActing = false;
	}
}
