/*
 * At Start, caches the ActorNPC and resets one player faction value to 0. onMsgDispel kills the
 * NPC through onDeath with no killer. onMsgDeath activates the object named
 * MerificusPalaceActivator and all its children.
 */
using UnityEngine;

public class MerificusPalace : MonoBehaviour {
	
	private ActorNPC actorNpc;
	
	// Use this for initialization
	void Start () {
		actorNpc = (ActorNPC)GetComponent(typeof(ActorNPC));
		if(StateMgr.instance.player != null && StateMgr.instance.player.factionMgr != null) {
			StateMgr.instance.player.factionMgr.setFactionValue("F22_merificuspal", 0);
		}
	}
	
	public void onMsgDispel() {
		// destroy merificus
		actorNpc.onDeath(null);	
	}
	
	public void onMsgDeath() {
		GameObject objActivator = GameObject.Find("MerificusPalaceActivator");
		GameUtil.setActiveRecursively(objActivator.transform, true);
	}
}
