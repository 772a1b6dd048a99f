using UnityEngine;

public class TargetDummy : MonoBehaviour {
 
	private ActorNPC actorNpc;
	
	// Use this for initialization
	void Start () {
		actorNpc = (ActorNPC)GetComponent(typeof(ActorNPC));
	}
	
	// Update is called once per frame
	void Update () {
		// Forced every frame so that combat code can never leave the dummy aggro or unstunned.
		actorNpc.isStunned = true;
		actorNpc.isAggro = false;
	}
}
