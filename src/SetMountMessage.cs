/*
 * When the player enters while riding, passes msgTrackFinished to the mount; otherwise does
 * nothing.
 */
using UnityEngine;

public class SetMountMessage : MonoBehaviour {
	public string msgTrackFinished;
	
	void OnTriggerEnter (Collider other) {
		if(other.gameObject != StateMgr.instance.player.gameObject) {
			return;
		}
		if(StateMgr.instance.player.ridable != null) {
			StateMgr.instance.player.ridable.msgTrackFinished = msgTrackFinished;
		}
	}
}
