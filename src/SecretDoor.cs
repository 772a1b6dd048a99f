/*
 * Moves a door from its scene pose to the pose of objRevealedTransform when it gets the msgReveal
 * message, and keeps that state across saves. PreLoadGame must run first because it captures both
 * poses and the player. msgReveal records a game flag once and then steps reveal through repeated
 * Invokes. PreSaveGame writes the revealed state to the Persister's userDataInt2, and
 * PostLoadGameLate jumps straight to the revealed pose when restored data says so.
 */
using UnityEngine;

public class SecretDoor : MonoBehaviour 
{	
	public GameObject objRevealedTransform;
	public GameObject objActivate;	// used to avoid being clicked on by player
	public float timeMove;
	public bool isRevealed = false;
	public string gameFlagOnOpen;
	
	private StateMgr stateMgr;
	private GuiOverlayGame guiGame;
	
	private GameDataLoader gameData;
	private GameObject playerObj;
	private ActorPlayer player;

	// Copies of world object
	private Transform myTransform;
	
	// Used to track movement and position
	private Quaternion qRotationHidden;
	private Quaternion qRotationRevealed;
	private Vector3 posHidden;
	private Vector3 posRevealed;
	
	public static float MOVE_TIME = 1;
	
	/// <summary>
	/// Method name SecretDoorSwitch sends with SendMessage; it has to match the msgReveal method's
	/// name.
	/// </summary>
	public static string MSG_REVEAL = "msgReveal";
	
	public void PreLoadGame()
	{
		stateMgr = StateMgr.instance;
		
		gameData = GameDataMgr.instance.gameDataLoader;
		guiGame = stateMgr.getGuiOverlayGame();
		player = stateMgr.player;
		
		myTransform = transform;

		qRotationHidden = myTransform.rotation;
		posHidden = myTransform.position;
		
		qRotationRevealed = objRevealedTransform.transform.rotation;
		posRevealed = objRevealedTransform.transform.position;
		
		timeMove = -1;
	}

	public void PostLoadGameLate()
	{
		Persister p = getPersister();
		
		if ( p != null )
		{
			// Only a nonzero userDataInt2 in restored data reveals the door; otherwise it stays
			// where PreLoadGame found it.
			if ( p.dataRestored && p.userDataInt2 != 0 )
			{
				isRevealed = true;
				myTransform.position = posRevealed;
				myTransform.rotation = qRotationRevealed;
				objActivate.active = true;
			}
			
			p.setPersistAlways(true);
		}
		else
		{
			print ("Warning: Secret Door " + gameObject.name + " has no persister!");
		}
	}
	
	public void PreSaveGame()
	{
		Persister p = getPersister();
		
		if ( p != null )
		{
			if ( isRevealed )
			{
				p.userDataInt2 = 1;
			}
			else
			{
				p.userDataInt2 = 0;
			}
		}
	}

	public void msgReveal()
	{
		if ( isRevealed == false )
		{
			isRevealed = true;
			timeMove = 0;
			
			updateGameFlag();
			reveal();
		}
	}
	
	private void reveal()
	{
		// Each call adds 0.05 and schedules itself again 0.05 seconds later, so with MOVE_TIME 1
		// the door moves in about 20 steps over roughly a second before timeMove goes back to -1.
		timeMove += 0.05f;
		
		float percent = timeMove / MOVE_TIME;
		
		myTransform.rotation = Quaternion.Slerp( qRotationHidden, qRotationRevealed, percent );
		myTransform.position = Vector3.Lerp( posHidden, posRevealed, percent );
		
		if ( percent < 1.0f )
		{
			base.Invoke( "reveal", 0.05f );
		}
		else
		{
			timeMove = -1;
		}
	}
	
	private void updateGameFlag()
	{
		if ( gameFlagOnOpen != null && gameFlagOnOpen != string.Empty )
		{
			// The flag is stored as a game-flag achievement and added only if the player does not
			// already have it.
			if ( !player.achievementMgr.hasAchievement( gameFlagOnOpen ) )
			{
				Achievement newA = new Achievement( gameFlagOnOpen, string.Empty, 1, Achievement.ACHIEVEMENT_TYPE_GAME_FLAG );
				player.achievementMgr.addAchievement( newA );
			}
		}
	}
	
	private Persister getPersister()
	{
		return (Persister)GetComponent( typeof(Persister) );
	}

	// Editor only
	private void OnDrawGizmos()
	{
		Gizmos.color = Color.white;
		Gizmos.DrawCube( transform.position, new Vector3( 1, 4, 1 ) );
	}
}
