/*
 * Runs an NPC's scripted behaviour. Each ScriptInstance pairs an ActionScript with a remaining-use
 * count and the tick it must pass before firing again. The manager builds instances from the NPC's
 * script ids. onUpdate then tests each ready instance's condition in checkEvent and runs its
 * action in executeScript. checkEvent may store a friendly NPC in the shared abilityTarget field,
 * which executeScript reads, so the two must run in that order for the same instance.
 */
using UnityEngine;
using System.Collections.Generic;

public class ScriptInstance {
	public ActionScript script;
	public int count;
	public int nextActionTick;

	public ScriptInstance(ActionScript script){
		this.script = script;
		// onUpdate treats a count of 0 as used up and only decrements positive counts, so a
		// negative count never runs out.
		this.count = script.actionCount;
		// onUpdate needs nextActionTick below gameTick, so an instance created at tick 10 stores
		// 11 and can first fire at tick 12.
		this.nextActionTick = StateMgr.instance.gameTick + 1;
	}
}

public class ActionScriptMgr {
	public ActorNPC actorNpc;
	public List<ScriptInstance> scriptList;
	/// <summary>
	/// Written by checkEvent and read by the following executeScript call.
	/// </summary>
	private ActorBase abilityTarget;
	
	public ActionScriptMgr(ActorNPC actorNpc)
	{
		this.actorNpc = actorNpc;
		scriptList = new List<ScriptInstance>();
		foreach(string scriptId in actorNpc.npc.scriptList)
		{
			ScriptInstance si = new ScriptInstance(actorNpc.gameData.getActionScript(scriptId));
			scriptList.Add(si);	
		}
	}
	
	/// <summary>
	/// When duplicates are refused, any instance with the same id blocks the add, even one whose
	/// count has reached 0.
	/// </summary>
	public void addScriptInstance(string scriptId, bool allowDuplicates)
	{
		if(allowDuplicates == false)
		{
			foreach(ScriptInstance si in scriptList)
			{
				if(si.script.id == scriptId)
				{
					return;	
				}
			}
		}
		
		ScriptInstance si2 = new ScriptInstance(actorNpc.gameData.getActionScript(scriptId));
		scriptList.Add(si2);		
	}

	public void onUpdate()
	{
		int gameTick = StateMgr.instance.gameTick;
		
		foreach(ScriptInstance si in scriptList)
		{
			if(si.count == 0)continue;
			// Strict comparison: firing at tick 20 with actionDelay 5 stores 25, so the next
			// firing is at tick 26 or later.
			if(si.nextActionTick >= gameTick)continue;

			// A failed check leaves the tick unchanged, so the condition is retried on the next
			// update.
			if(checkEvent(si) == false)continue;

			executeScript(si.script);
			if(si.count > 0)
			{
				si.count--;
			}
			si.nextActionTick = gameTick + si.script.actionDelay;
		}
		
	}
	
	/// <summary>
	/// Death scripts run here regardless of count, delay or the state checks in checkEvent.
	/// </summary>
	public void deathEvent()
	{
		foreach(ScriptInstance si in scriptList)
		{
			if(si.script.eventType != ActionScript.EVENT_DEATH)continue;
			
			executeScript(si.script);
		}
	}
	
	private bool checkEvent(ScriptInstance si)
	{
		// Cleared first so a target found for an earlier instance is not reused.
		abilityTarget = null;
		// An eventReqState of -1 or lower means any controller state is accepted.
		if(si.script.eventReqState > -1 && si.script.eventReqState != actorNpc.npcController.state)return false;
		if(actorNpc.isStunned || actorNpc.isKnockedDown)return false;
		if(actorNpc.IsInvoking() == true)return false;
		
		if(si.script.eventType == ActionScript.EVENT_ALWAYS)
		{
			if(actorNpc.isDead == true)return false;
			return true;
		}
		
		if(si.script.eventType == ActionScript.EVENT_HEALTH_PERCENT_BELOW)
		{
			if(actorNpc.isDead == true)return false;
			// With eventData 30, a health of 29 percent fires and 30 does not.
			if(actorNpc.getHealthPercentage() < si.script.eventData)
			{
				return true;
			}

			return false;
		}
		
		if(si.script.eventType == ActionScript.EVENT_DISTANCE_GREATER_THAN)
		{
			if(actorNpc.isDead == true)return false;
			if(actorNpc.targetInfo == null)return false;
			if(Vector3.Distance(actorNpc.myTransform.position, actorNpc.targetInfo.t.position) > si.script.eventData)
			{
				return true;
			}
			
			return false;
		}
		
		if(si.script.eventType == ActionScript.EVENT_DISTANCE_LESS_THAN)
		{
			if(actorNpc.isDead == true)return false;
			if(actorNpc.targetInfo == null)return false;
			if(Vector3.Distance(actorNpc.myTransform.position, actorNpc.targetInfo.t.position) < si.script.eventData)
			{
				return true;
			}
			
			return false;
		}
				
		// check friendly healths!
		if(si.script.eventType == ActionScript.EVENT_FRIEND_HEALTH_PERCENT_BELOW)
		{
			if(actorNpc.isDead == true)return false;
			// Picks the first living, non-player-controlled NPC below the threshold in list order;
			// this NPC itself is not excluded.
			foreach(ActorNPC npc in StateMgr.instance.npcListAll)
			{
				if(npc.getHealthPercentage() < si.script.eventData && npc.isDead == false && npc.getExternalTargetInfo().isPlayerControlled() == false)
				{
					abilityTarget = npc;
					return true;
				}
			}
			return false;
		}
		
		// The quest checks below do not test isDead.
		if(si.script.eventType == ActionScript.EVENT_QUEST_ACTIVE)
		{
			if(StateMgr.instance.player.questMgr.isActive(si.script.eventData2))
			{
				return true;	
			}
			return false;
		}
		
		if(si.script.eventType == ActionScript.EVENT_QUEST_INACTIVE)
		{
			if(StateMgr.instance.player.questMgr.isActive(si.script.eventData2) == false)
			{
				return true;	
			}
			return false;
		}
		
		if(si.script.eventType == ActionScript.EVENT_QUEST_COMPLETE)
		{
			if(StateMgr.instance.player.questMgr.isCompleted(si.script.eventData2))
			{
				return true;	
			}
			return false;
		}
		

		
		// Unrecognised event types never fire.
		return false;
	}
	
	private void executeScript(ActionScript script)
	{
		if(script.actionType == ActionScript.ACTION_USE_ABILITY)
		{
			// Without a target, the ability starts without turning the NPC.
			if(abilityTarget != null)
			{
				actorNpc.facePos(abilityTarget.myTransform.position);
				actorNpc.targetPos = abilityTarget.myTransform.position;
			}
			
			AbilityInstance ai = new AbilityInstance(null, actorNpc.gameData.getAbility(script.actionData), script.actionDataInt);
			actorNpc.onBeginAbility(ai, abilityTarget);
			
			return;
		}
		
		if(script.actionType == ActionScript.ACTION_FLEE)
		{
			actorNpc.npcController.setState(NpcController.STATE_FLEE);
			return;
		}
		
		if(script.actionType == ActionScript.ACTION_CUSTOM_SCRIPT)
		{
			// actionData names the method to call, and a missing receiver is not an error.
			actorNpc.gameObject.SendMessage(script.actionData, null, SendMessageOptions.DontRequireReceiver);
			return;	
		}
		
		if(script.actionType == ActionScript.ACTION_FOLLOW_PLAYER)
		{
			if(actorNpc.isAggro == false)
				actorNpc.npcController.setState(NpcController.STATE_FOLLOW);
			return;	
		}
		
		if(script.actionType == ActionScript.ACTION_DESPAWN)
		{
			// Flags the NPC for immediate removal and drops it from the player's henchmen.
			actorNpc.forceRemove = true;
			actorNpc.ticksUntilRemove = 0;
			StateMgr.instance.player.removeHenchman(actorNpc.npc.id);
			return;	
		}
		
		if(script.actionType == ActionScript.ACTION_UNSET_PET)
		{
			actorNpc.npcController.setState(NpcController.STATE_ROAM);
			// Roaming is re-centred on the spot where the NPC stops.
			actorNpc.homePos = actorNpc.myTransform.position;
			return;	
		}

	}

}
