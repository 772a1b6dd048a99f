/*
 * A gate or door that swings between its placed pose and the pose of objOpenTransform, optionally
 * behind a lock. The player opens it through onActivate, either with a key item or after a
 * pick-lock effect in processObjectEffect clears the lock. Other objects can open, close or toggle
 * it by sending the names held in the MSG constants. PreLoadGame must run before the other
 * methods, because it caches both poses and the references they use. The lock level and open state
 * are saved through the persister and restored in PostLoadGameLate.
 */
using UnityEngine;

public class Gate : Activatable {
	public int lockLevel = 0;
	public string keyItemId = null;
	public GameObject objOpenTransform;
	public bool canPlayerClose = false;
	public bool msgOnly;

	/// <summary>
	/// Seconds into the current swing; -1 while idle.
	/// </summary>
	public float timeSwing;
	public bool isOpen;
	
	public string gameFlagOnOpen;
	
	/// <summary>
	/// A full swing lasts 0.4 seconds.
	/// </summary>
	public static float GATE_SWING_TIME = .4f;

	public static string MSG_OPEN_GATE = "msgOpenGate";
	public static string MSG_CLOSE_GATE = "msgCloseGate";
	public static string MSG_TOGGLE_GATE = "msgToggleGate";

	// privates
	private StateMgr stateMgr;
	private GuiOverlayGame guiGame;
	private GameDataLoader gameData;
	private GameObject playerObj;
	private ActorPlayer player;
	
	private Transform myTransform;
	Quaternion qRotationOpen;
	Quaternion qRotationClosed;
	Vector3 posOpen;
	Vector3 posClosed;

	public void PreLoadGame() {
		stateMgr = StateMgr.instance;
		gameData = GameDataMgr.instance.gameDataLoader;
		guiGame = stateMgr.getGuiOverlayGame();
		player = stateMgr.player;
		
		myTransform = transform;
		qRotationClosed = myTransform.rotation;
		posClosed = myTransform.position;
		
		// The open pose is read in world space from the marker object.
		qRotationOpen = objOpenTransform.transform.rotation;
		posOpen = objOpenTransform.transform.position;
		
		timeSwing = -1;
	}
	
	public void PostLoadGameLate() {
		Persister persister = getPersister();
		if(persister != null) {
			// Only restored data changes the gate; otherwise the scene's lockLevel and closed pose
			// stay. A restored open gate snaps to the open pose without animation.
			if(persister.dataRestored) {
				lockLevel = persister.userDataInt1;
				if(persister.userDataInt2 != 0) {
					isOpen = true;
					myTransform.position = posOpen;
					myTransform.rotation = qRotationOpen;
				}
			}
			persister.setPersistAlways(true);
		} else {
			print ("Warning: Gate Entrance " + gameObject.name + " has no persister!");
		}
	}
	
	public void PreSaveGame() {
		Persister persister = getPersister();
		if(persister != null) {
			persister.userDataInt1 = lockLevel;
			if(isOpen) {
				persister.userDataInt2 = 1;
			} else {
				persister.userDataInt2 = 0;
			}
		}
	}
	
	public override void onActivate() {
		// Activation is ignored while a swing is under way.
		if(timeSwing > 0) {
			return;
		}
		
		if(msgOnly) {
			guiGame.guiMessageGame.ShowMessage("You need to find a switch.");
			return;
		}

		// An open gate that the player may not close stays open.
		if(isOpen && !canPlayerClose) {
			return;
		}
		
		if(lockLevel > 0) {
			// A matching key item opens the lock and is consumed; without a keyItemId, the lock
			// can only be cleared by a pick-lock effect.
			if(keyItemId != null) {
				if(player.inventory.hasItem(keyItemId)) {
					Item item = gameData.getItem(keyItemId);
					guiGame.guiMessageGame.ShowMessage("The " + item.name + " unlocks the door.");
					player.inventory.consumeItem(item);
					lockLevel = 0;
				}
				else {
					guiGame.guiMessageGame.ShowMessage("You don't have the key.");
				}
				
			} else {
				guiGame.guiMessageGame.ShowMessage("This door is locked.");
			}
			
		} else {
			updateGameFlag();
			initSwingGate();
		}
	}
	
	public void processObjectEffect(ObjectEffect oe) {
		if(oe.effect.type == Effect.EFFECT_PICK_LOCK) {
			if(lockLevel <= 0) {
				oe.srcActor.onGameMessage("The entrance is unlocked.");
			} else if(oe.power >= lockLevel) {
				lockLevel = 0;
				oe.srcActor.onGameMessage("You opened the lock.");
				guiGame.onTarget(gameObject);
			} else {
				oe.srcActor.onGameMessage("You failed to open the lock.");
			}
		} else {
			oe.srcActor.onGameMessage("No effect.");
		}
	}
	
	/// <summary>
	/// Opening by message skips the lock check.
	/// </summary>
	public void msgOpenGate() {
		if(!isOpen) {
			updateGameFlag();
			initSwingGate();
		}
	}
	
	public void msgCloseGate() {
		if(isOpen) {
			initSwingGate();
		}
	}
	
	public void msgToggleGate() {
		if(!isOpen) {
			msgOpenGate();
		} else {
			msgCloseGate();
		}
	}

	/// <summary>
	/// Starts a stepped animation driven by Invoke every 0.05 seconds rather than by Update.
	/// </summary>
	void initSwingGate() {
		timeSwing = 0;
		Invoke("swingGate", .05f);
	}
	
	void swingGate() {
		timeSwing += .05f;
		
		// Each step adds 0.05, so perc reaches 1 after about eight steps; isOpen keeps its old
		// value until the end and so picks the direction.
		float perc = timeSwing / GATE_SWING_TIME;
		
		if(!isOpen) {
			myTransform.rotation = Quaternion.Slerp(qRotationClosed, qRotationOpen, perc);
			myTransform.position = Vector3.Lerp(posClosed, posOpen, perc);
		} else {
			myTransform.rotation = Quaternion.Slerp(qRotationOpen, qRotationClosed, perc);
			myTransform.position = Vector3.Lerp(posOpen, posClosed, perc);
		}
		
		if(perc < 1) {
			Invoke("swingGate", .05f);
		} else {
			timeSwing = -1;
			// The state flips only once the pose has reached its end.
			isOpen = !isOpen;
		}
	}
	
	void updateGameFlag() {
		// Records the flag as a game-flag achievement the first time it is set; null or empty
		// flags are skipped.
		if(gameFlagOnOpen != null && gameFlagOnOpen != string.Empty && !player.achievementMgr.hasAchievement(gameFlagOnOpen)) {
			Achievement ach = new Achievement(gameFlagOnOpen, string.Empty, 1, Achievement.ACHIEVEMENT_TYPE_GAME_FLAG);
			player.achievementMgr.addAchievement(ach);			
		}
	}
	
	void OnDrawGizmos() {
		Gizmos.color = Color.white;
		Gizmos.DrawCube(transform.position, new Vector3(1,4,1));
	}
}
