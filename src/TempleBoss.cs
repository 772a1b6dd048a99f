using UnityEngine;

public class TempleBoss : MonoBehaviour {
	
	private GameObject objGateOpenOnDeath;
	
	// Use this for initialization
	void Start () {
		// Resolved once at Start; if gateBoss is inactive or missing, the death handler throws.
		objGateOpenOnDeath = GameObject.Find("gateBoss");
	}
	
	void onEventAggro() {
		// don't turn invisible just yet, the combat is harder if they don't see him teleport
	}
	
	void onEventDeath() {
		// open the gate
		objGateOpenOnDeath.SendMessage(Gate.MSG_OPEN_GATE);
		StateMgr.instance.player.onGameMessage("a faint voice whispers,", 3f);
		StateMgr.instance.player.onGameMessage("\"At last, my torment is ended . . .\"", 3f);
	}
}
