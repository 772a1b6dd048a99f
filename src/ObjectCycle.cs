/*
 * Every 60 seconds, starting one second after Start, shows objRoot inside the StateMgr hour window
 * and hides it outside; a negative hour stops toggling.
 */
using UnityEngine;

public class ObjectCycle : MonoBehaviour {
	public GameObject objRoot;
	public int hourStart = 21;
	public int hourEnd = 5;

	// Use this for initialization
	void Start () {
		if (objRoot != null) {
			InvokeRepeating ("onUpdate", 1f, 60f);
		}
	}
	
	private void onUpdate () {
		if (hourStart > -1 && hourEnd > -1) {
			if (!StateMgr.instance.isInTimeWindow (hourStart, hourEnd)) {
				objRoot.SetActive (false);
			} else {
				objRoot.SetActive (true);
			}
		}
	}
}
