/*
 * Queues a short arrival scene: a half-second delay, a cut to a named camera, a 1.5 s delay and a
 * text message. It does this only when no achievement named TarynRidge exists.
 */
using UnityEngine;

[AddComponentMenu("CutScenes/TarynRidge")]
public class CutSceneTarynRidge : CutScene {
	void Start() {
		if (StateMgr.instance.player.achievementMgr.hasAchievement(getCutSceneName())) {
			return;
		}
		addEvent(CutSceneEvent.createDelay(0.5f));
		addEvent(CutSceneEvent.createCamTarget(GameObject.Find("CamTarynRidge")));
		addEvent(CutSceneEvent.createDelay(1.5f));
		CutSceneEvent csMessage = CutSceneEvent.createTextMsg("The village of Taryn Ridge looms over the bay. Speak with Sufok at the Red Lion Inn.", true);
		addEvent(csMessage);
	}

	/// <summary>
	/// The key checked in Start is this string, not the class name.
	/// </summary>
	public override string getCutSceneName() {
		return "TarynRidge";
	}
}
