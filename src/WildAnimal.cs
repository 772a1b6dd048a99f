/*
 * On Start, zeroes the NPC's aggro range, sets it to always flee, and rolls a flee distance
 * between 10 and 22.
 */
using UnityEngine;

public class WildAnimal : MonoBehaviour {
	public static float BASE_FLEE_DISTANCE = 10f;	// at least 10 meters away
	
	protected ActorNPC actorNpc;
	private float myFleeDist;
	
	// Use this for initialization
	void Start () {
		actorNpc = (ActorNPC)GetComponent(typeof(ActorNPC));
		actorNpc.aggroRange = 0;
		myFleeDist = BASE_FLEE_DISTANCE + Random.Range(0f, 12f);
		actorNpc.npcController.setState(NpcController.STATE_FLEE_ALWAYS);
	}
}
