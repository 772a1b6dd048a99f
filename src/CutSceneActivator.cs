/*
 * Starts the linked cut scene when the player enters this trigger, but only once every gate
 * passes: no cut scene is running, this one has not been seen, the optional quest is active and
 * the optional hour window is open; outside the window it retries every five seconds.
 */
using UnityEngine;

[AddComponentMenu("CutScenes/CutSceneActivator")]
public class CutSceneActivator : MonoBehaviour {
	
	public bool isDone;
	
	public GameObject objCutScene;
	
	public string conditionQuestActive;

	private CutScene myCutScene;
	
	private Transform camTarget;
	
	public int hourStart=-1;
	
	public int hourEnd=-1;
	
	void Start () {
		
		myCutScene = (CutScene)(objCutScene.GetComponent(typeof(CutScene)));
		
		// Empty means no quest condition; turning it into null makes doCheck skip that test.
		if(conditionQuestActive==string.Empty) {
			conditionQuestActive=null;	
		}
	}
	
	
	public void OnTriggerEnter(Collider other) {
		
		if(other.gameObject!=StateMgr.instance.player.gameObject) {
			return;
		}
		
		doCheck();
		
	}
	
	public void doCheck() {
		
		if(StateMgr.instance.cutSceneActive) {
			return;	
		}
		
		if(isDone) {
			return;	
		}
		
		if(StateMgr.instance.player.achievementMgr.hasAchievement(myCutScene.getCutSceneName())) {
			isDone = true;
			return;	
		}
		
		if(conditionQuestActive!=null) {
			if(!StateMgr.instance.player.questMgr.isActive(conditionQuestActive)) {
				return;	
			}	
		}
		
		// A value of -1 in either hour turns the time window off.
		if(hourStart>-1&&hourEnd>-1) {
			if(!StateMgr.instance.isInTimeWindow( hourStart, hourEnd ) ) {
				// The guard stops repeated trigger entries from stacking extra five-second retry
				// timers.
				if(!IsInvoking()) {
					InvokeRepeating("doCheck", 5, 5);
				}
				return;
			}
		}
		
		if(!myCutScene.isValid()) {
			print("Aborting cut scene");
			return;	
		}
		
		print("cut scene is valid");
		GameUtil.setActiveRecursively(myCutScene.gameObject.transform, true);
		myCutScene.StartCutScene();
		
		myCutScene.allowTargeting=false;
		
	}
}
