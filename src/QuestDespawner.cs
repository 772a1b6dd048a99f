/*
 * Every 2 seconds after a 1 s delay, sets a non-aggro NPC to follow whenever the quest named by
 * followIfQuestActive is active.
 */
using UnityEngine;

public class QuestDespawner : MonoBehaviour {
	public string followIfQuestActive;
	private ActorNPC actorNpc;
	
	// Use this for initialization
	void Start () {
		actorNpc = (ActorNPC)GetComponent(typeof(ActorNPC));
		InvokeRepeating("CheckFollow", 1f, 2f);
	}
	
	public void CheckFollow() {
		if(actorNpc.isAggro) {
			return;
		}
		if(StateMgr.instance.player.questMgr.isActive(followIfQuestActive)) {
			actorNpc.npcController.setState(NpcController.STATE_FOLLOW);	
		}
	}
}
