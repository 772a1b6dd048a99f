/*
 * Sets a game flag once the player carries an item inside this trigger. Entering starts a check
 * once per second, first after 0.1 s. If the player has itemId but not the flag, the check adds
 * the flag, updates quest progress and shows msg. Leaving cancels the check, and an empty itemId
 * never starts it.
 */
using UnityEngine;

public class GameFlagOnItem : MonoBehaviour {
	public string itemId;
	public string gameFlag;
	public string msg;
	
	void OnTriggerEnter (Collider other) {
		if(other.gameObject == StateMgr.instance.player.gameObject && itemId != null && itemId != string.Empty) {
			InvokeRepeating("CheckForItem", .1f, 1.0f);
		}
	}
	
	public void CheckForItem() {
		if(!StateMgr.instance.player.achievementMgr.hasAchievement(gameFlag) &&
			StateMgr.instance.player.inventory.hasItem(itemId)) {
			StateMgr.instance.player.achievementMgr.addAchievement(new Achievement(gameFlag, gameFlag, 1, Achievement.ACHIEVEMENT_TYPE_GAME_FLAG));
			StateMgr.instance.player.questMgr.findQuestProgressUpdate(gameFlag);
			// force a quest progress update
			StateMgr.instance.player.questMgr.onDisplayQuestProgress();
			if(msg != null && msg != string.Empty) {
				StateMgr.instance.player.onGameMessage(msg);
			}
		}
	}
	
	void OnTriggerExit (Collider other) {
		if(other.gameObject == StateMgr.instance.player.gameObject) {
			// cancel the invoke
			CancelInvoke();	
		}
	}
}
