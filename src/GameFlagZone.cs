/*
 * When the player enters this trigger zone, sets a game flag that is a current quest goal. The
 * first time, it records the flag as an achievement and refreshes quest progress.
 */
using UnityEngine;

public class GameFlagZone : MonoBehaviour {

	public string	gameFlag;
	public float	minSecondsInZone;
	
	void OnTriggerEnter(Collider other)
	{
		if( StateMgr.instance.player.transform.gameObject != other.gameObject )
			return;
		
		// When minSecondsInZone is 1 or more, entering the zone sets nothing here.
		if( minSecondsInZone < 1f )
			setFlag();
	}	
	
	public void setFlag()
	{
		if( StateMgr.instance.player.questMgr.isGameFlagGoal(gameFlag) ){
			print ("game flag goal found");
			// The achievement check limits the update to once per flag.
			if( false == StateMgr.instance.player.achievementMgr.hasAchievement(gameFlag) ) {
				print ("setting game flag goal");
				StateMgr.instance.player.achievementMgr.ensureAchievement(gameFlag, Achievement.ACHIEVEMENT_TYPE_GAME_FLAG);
				StateMgr.instance.player.questMgr.findQuestProgressUpdate(gameFlag);
				StateMgr.instance.player.questMgr.onDisplayQuestProgress();
			}
		}
	}

}
