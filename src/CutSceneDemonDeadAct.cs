/*
 * Polls every two seconds. Once NPC N85 is dead and the cut scene has not been seen, it sets the
 * player lawful, records the gf_won_game flag and plays the cut scene.
 */
using UnityEngine;

[AddComponentMenu("CutScenes/CutSceneDemonDeadAct")]
public class CutSceneDemonDeadAct : MonoBehaviour {
	
	public bool isDone;
	
	public GameObject objCutScene;
 
	private CutScene myCutScene;
	
	private Transform camTarget;
	
	void Start () {
		
		myCutScene = (CutScene)(objCutScene.GetComponent(typeof(CutScene)));
		
		InvokeRepeating("doCheck", 2, 2);
	}
	
	
	
	public void doCheck() {
		
		// While another cut scene runs, the check waits for the next poll.
		if(StateMgr.instance.cutSceneActive) {
			return;	
		}
		
		if(isDone) {
			return;	
		}
		
		// Once isDone is set, every later poll returns at once.
		if(StateMgr.instance.player.achievementMgr.hasAchievement(myCutScene.getCutSceneName())) {
			isDone = true;
			return;	
		}
		
		if(!myCutScene.isValid()) {
			return;	
		}
		
		if(!StateMgr.instance.player.achievementMgr.isNpcDead("N85")) {
			return;	
		}
		
		StateMgr.instance.player.factionMgr.currentAlignment = Faction.ALIGN_LAWFUL;
		StateMgr.instance.player.factionMgr.setFactionValue(Faction.Lawful, 1);
		
		StateMgr.instance.player.achievementMgr.ensureAchievement("gf_won_game", Achievement.ACHIEVEMENT_TYPE_GAME_FLAG);
		
		myCutScene.gameObject.SetActive(true);
		myCutScene.StartCutScene();
		
		myCutScene.allowTargeting=false;
		
	}
}
