using UnityEngine;

public class Teleporter : MonoBehaviour {
	
	public GameObject objTarget;  // if this is set, take priority over the static position stored
	private Vector3 pos;
	
	// Use this for initialization
	void Start () {
		// The target position is read once at Start, so moving objTarget later has no effect.
		if(objTarget != null) {
			pos = objTarget.transform.position;
		}
		else {
			// With neither target nor a SafeSpot, pos stays Vector3.zero and the player is sent to
			// the world origin.
			GameObject objSafeSpot = GameObject.Find("SafeSpot");
			if(objSafeSpot != null) {
				pos = objSafeSpot.transform.position;
			}
		}
	}
	
	void OnTriggerEnter (Collider other) {
		if(other.gameObject != StateMgr.instance.player.gameObject) {
			return;
		}
		
		StateMgr.instance.player.myTransform.position = pos;
	}
}
