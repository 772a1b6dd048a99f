/*
 * Queues one camera cut and three text messages in a row each time Start runs. There is no
 * achievement check, so the scene is not skipped on a later visit.
 */
using UnityEngine;

public class CutSceneTempleBoss : CutScene {
	void Start () {
		addEvent(CutSceneEvent.createCamTarget(GameObject.Find ("CutCam1")));
		addEvent(CutSceneEvent.createTextMsg("\"I sense mortal flesh.\""));
		addEvent(CutSceneEvent.createTextMsg("\"It has been so long . . .\""));
		addEvent(CutSceneEvent.createTextMsg("\"Prove yourself worthy, \nor I will feast on your soul.\""));
	}
	public override string getCutSceneName() {
		return "CutSceneTempleBoss";
	}

}
