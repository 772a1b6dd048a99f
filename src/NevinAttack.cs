/*
 * Every 2 seconds, starting 2 seconds after Start, makes a non-aggro NPC attack the player once
 * the player holds a given achievement.
 */
using UnityEngine;

public class NevinAttack : MonoBehaviour {
	
	private ActorNPC actorNpc;
	
	// Use this for initialization
	void Start () {
		actorNpc = (ActorNPC)GetComponent(typeof(ActorNPC));
		InvokeRepeating("checkAttack", 2, 2);
	}
	
	private void checkAttack() {
		if(!actorNpc.isAggro) {
			if(StateMgr.instance.player.achievementMgr.hasAchievement("TP71_rufus_needs")) {
				actorNpc.attackTarget(StateMgr.instance.player.getExternalTargetInfo());
			}
		}
	}
}
