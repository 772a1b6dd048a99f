/*
 * Builds and starts a scripted talk between the player and a spirit model. Start spawns the model
 * at a scene anchor and queues camera-target and text-message events on the CutScene base, then
 * starts playback. Events play in the order they are added, so each camera switch comes before the
 * lines shown from that view. The last event removes the spirit model by name.
 */
using UnityEngine;

public class CutSceneSpeakSpirit : CutScene {
	void Start () {
		PrefabMgr prefabMgr = (PrefabMgr)FindObjectOfType(typeof(PrefabMgr));
		// createDestroyObject at the end uses this same string, so the two names must stay in
		// step.
		GameObject gameObj = prefabMgr.CreateModelPrefab("IowenSpirit");
		GameObject posObj = GameObject.Find("IowenPos");
		gameObj.transform.position = posObj.transform.position;
		gameObj.transform.rotation = posObj.transform.rotation;
		// The anchor's pose is copied before parenting, so the model starts on the anchor and then
		// moves with it.
		gameObj.transform.parent = posObj.transform;
		GameUtil.setLayerRecursively(gameObj, TagInfo.LAYER_ACTOR_MODEL);

		addEvent(CutSceneEvent.createCamTarget(GameObject.Find ("CutCam1")));
		addEvent(CutSceneEvent.createTextMsg("\"Who calls me from beyond the Veil?\""));

		addEvent(CutSceneEvent.createCamTarget(GameObject.Find ("CutCam2")));
		// The character name is read here, while the events are built, not when the message is
		// shown.
		addEvent(CutSceneEvent.createTextMsg("\"My name is " + StateMgr.instance.player.charName + ".\nRenlyn Lordel was my father.\""));

		addEvent(CutSceneEvent.createCamTarget(GameObject.Find ("CutCam1")));
		addEvent(CutSceneEvent.createTextMsg("\"Lordel? Yes, I see traces of his spirit in you.\nAsk your questions, "+StateMgr.instance.player.charName+".\nMy time is short.\""));

		addEvent(CutSceneEvent.createCamTarget(GameObject.Find ("CutCam2")));
		addEvent(CutSceneEvent.createTextMsg("\"How did you die?\""));

		addEvent(CutSceneEvent.createCamTarget(GameObject.Find ("CutCam1")));
		addEvent(CutSceneEvent.createTextMsg("\"The demon Merificus slew me as I slept.\""));

		addEvent(CutSceneEvent.createCamTarget(GameObject.Find ("CutCam2")));
		addEvent(CutSceneEvent.createTextMsg("\"So he is a demon?\nBut he appears human . . .\""));

		addEvent(CutSceneEvent.createCamTarget(GameObject.Find ("CutCam1")));
		addEvent(CutSceneEvent.createTextMsg("\"He is a creature of another world.\nHe maintains a powerful\nspell of disguise.\""));
		addEvent(CutSceneEvent.createTextMsg("\"I tried many times to convince my\nbeloved husband to be rid of Merificus,\nbut I was too late.\""));
		addEvent(CutSceneEvent.createTextMsg("\"Merificus had taken control\n of Owyn's mind, and he \nwould not listen to me.\""));
		addEvent(CutSceneEvent.createTextMsg("\"Find a way to break Merificus's spell.\nSave my husband from suffering my fate.\""));
		addEvent(CutSceneEvent.createTextMsg("\"I return now to my rest.\nMay peace come again to Aralon.\""));

		addEvent(CutSceneEvent.createCamTarget(GameObject.Find ("CutCam2")));
		addEvent(CutSceneEvent.createTextMsg("\"Farewell, my Queen.\""));
		addEvent(CutSceneEvent.createDestroyObject("IowenSpirit"));

		// Comes after every addEvent call, so the whole queue exists before playback begins.
		StartCutScene();
	}

	public override string getCutSceneName() {
		return "CutSceneSpeakSpirit";
	}
}
