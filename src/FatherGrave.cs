/*
 * A grave that enables its cutscene object only if the player lacks the CutSceneSpeakFather
 * achievement and carries item I608; otherwise it shows a message.
 */
using UnityEngine;

public class FatherGrave : Activatable{
	public GameObject cutScene;
	
	static string ID_SPIRIT_DUST_2 = "I608";
	public override void onActivate() {
		bool canActivate = true;
		if (StateMgr.instance.player.achievementMgr.hasAchievement("CutSceneSpeakFather")) {
			canActivate = false;
		}
		else if (!StateMgr.instance.player.inventory.hasItem(ID_SPIRIT_DUST_2)) {
			canActivate = false;
		}
		if (!canActivate) {
				StateMgr.instance.player.onGameMessage("The grave is silent.");
				return;
		}
		// Activation only enables the object; the cutscene component's own Start then builds the
		// scene.
		cutScene.SetActive(true);
	}
}
