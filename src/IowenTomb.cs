using UnityEngine;

/// <summary>
/// The cutscene plays only if the spirit dust is held and the speak-spirit flag is not yet set.
/// </summary>
public class IowenTomb : Activatable {

	public GameObject cutScene;
	
	private static string ID_SPIRIT_DUST = "I278";
	
	public override void onActivate() {
		bool goodToGo = true;
		// have they done this cutscene before
		if(StateMgr.instance.player.achievementMgr.hasAchievement("CutSceneSpeakSpirit")) {
			goodToGo = false;
		}
		// do they have the spirit dust
		else if(!StateMgr.instance.player.inventory.hasItem(ID_SPIRIT_DUST)) {
			goodToGo = false;
		}
		if(!goodToGo) {
			StateMgr.instance.player.onGameMessage("The tomb remains silent.");
			return;
		}
		// Only activates the cutscene object; setting the flag is left to whatever the cutscene
		// itself runs.
		cutScene.SetActive(true);	
	}
}
