/*
 * Runs one game scene end to end. Awake gathers the shared managers, scene objects and the player.
 * Start broadcasts PreLoadGame, restores a save slot, then broadcasts PostLoadGame and
 * PostLoadGameLate. Each frame counts down to a fixed-length tick, and every tick reaches the
 * player, each registered NPC, the overlay GUI and the zone; NPCs that report they are finished
 * are destroyed. Saving writes a small world file (zone and pose) and a player file whose fields
 * must be read back in exactly the order they are written. A string-keyed inventory table and the
 * data tables are pruned of non-persistent entries when a zone resets.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class StateMgr : MonoBehaviour {
	public static bool debugMode = true;
	/// <summary>
	/// Assigned in Awake, so the most recently woken StateMgr is the one every static caller
	/// reaches.
	/// </summary>
	public static StateMgr instance;
	public static float GAME_DIFFICULTY = 1.0f;
	public static int SAVE_GAME_VERSION_1 = 1;
	private bool firstDebugRun = false;
	/// <summary>
	/// Used only by ticksToMinutes.
	/// </summary>
	private static int TICKS_PER_MINUTE_REAL_TIME = 30;
	public static int TICKS_PER_HOUR = 30;
	/// <summary>
	/// Static initializers run in textual order, so TICKS_PER_HOUR is already 30 here and a game
	/// day is 24 * 30 = 720 ticks.
	/// </summary>
	private static int TICKS_PER_DAY = 24 * TICKS_PER_HOUR;
	/// <summary>
	/// Incremented once per tick in UpdateLocal, and written to and read from the player save file.
	/// </summary>
	public int gameTick;
	/// <summary>
	/// Seconds left before the next tick. Counts down by Time.deltaTime and is reset to
	/// GameEventMgr.TICK_DURATION.
	/// </summary>
	private float timeUntilNextTick;
	/// <summary>
	/// Registry of live ActorNPC components. addNpc ignores duplicates, and onTick drops NPCs whose
	/// own tick returns false.
	/// </summary>
	public ArrayList npcListAll;
	public bool isPaused = false;
	public bool isNet = false;
	public GameDataLoader gameData;
	public GameDataMgr gameDataMgr;
	public GameEventMgr gameEventMgr;
	public DataMgr dataMgr;
	public CombatSoundConfig combatSoundConfig;
	public AudioClip combatMusic;
	public AudioClip soundFootstep;
	public AudioClip soundCoins;
	public AudioClip soundBagRustle;
	public AudioClip soundUnlock;
	public AudioClip soundDoor;
	public AudioClip soundSplash;
	public AudioClip soundChestOpen;
	public AudioClip soundAcceptQuest;
	public AudioClip soundCompleteQuest;
	public AudioClip soundTarget;
	public AudioClip soundActionBar;
	public bool cutSceneActive = false;
	public PrefabMgr prefabMgr;
	public SpriteManager spriteManagerShadow;
	public SpriteManager spriteManagerWorldIcon;
	
	
	private GameObject unpauseListener=null;
	public GameObject gameDataPrefab;
	
	private FileMgr fileMgr;
	private GameObject gameDataObj;
	private ZoneInfo zoneInfo;
	private GameObject objPlayer;
	public ActorPlayer player;
	public ParticleSystemMgr psMgr;
	/// <summary>
	/// Scratch list reused by onTick (holding ActorNPCs) and onResetZone (holding string ids). Each
	/// use clears it before or after, so contents never carry over between uses.
	/// </summary>
	private ArrayList listToRemove;
	/// <summary>
	/// Maps an inventory id to its InventoryInstance. The instance's persistent flag decides
	/// whether it survives onResetZone.
	/// </summary>
	private Hashtable htInventory;
	/// <summary>
	/// Last known map position and direction. SaveGame refreshes them only when the zone has map
	/// info; otherwise the values loaded from the previous save are written back unchanged.
	/// </summary>
	public Vector2 playerMapPos = new Vector2();
	public float playerMapDir = 0;

	
	private GuiOverlayGame guiGame;
	/// <summary>
	/// Lets UpdateLocal switch GameDataMgr.mode to active once, after Start's LoadGame has already
	/// read the incoming mode.
	/// </summary>
	private bool firstFrame = true;
	
	private string baseUrl = "http://gamemetrics.example/gamemetrics?key=" + GUIMainMenu.gameId;

	/// <summary>
	/// Builds a fixed debug character placed at the main camera's position and switches to
	/// create-new-game mode. It sets firstDebugRun so that Start skips LoadGame, then loads the
	/// NewGame scene.
	/// </summary>
	void createDebugGame () {
		print ("creating new game at camera location");
		CreateCharacterInfo cr = new CreateCharacterInfo();
		cr.difficulty = 1.0f;
		cr.charName = "Santhar";
		cr.charRace = "Human";
		cr.charClass = "CC0_warrior";
		cr.baseSkin = string.Empty;
		cr.baseModel = "ElfFemale";
		cr.baseHead = "ElfFemaleHead1";		
		cr.hairStyle = "ElfFemaleHair3";
		cr.hairMatName = "black";
		cr.gender = "Female";
		cr.startZoneId = Application.loadedLevelName;
		cr.startZonePos = Camera.main.transform.position;
		gameDataMgr.createCharacterInfo = cr;
		GameDataMgr.mode = GameDataMgr.MODE_CREATE_NEW_GAME;
		firstDebugRun = true;
		Application.LoadLevel("NewGame");
	}
	
	/// <summary>
	/// Order matters here: a GameDataMgr must exist before ensureGameDataIsLoaded, and GameEventMgr
	/// is built from the loaded data. The scene must contain the player object, ShadowMgr and
	/// WorldIconMgr, because their components are fetched without null checks.
	/// </summary>
	void Awake () {
		print("StateMgr Awake");
		instance = this;

		Time.timeScale = 1.0f;
		
		PlayerOptions.LoadOptions();
		
		isNet = false;
		
		gameDataMgr = GameDataMgr.instance;
		// Fallback when no GameDataMgr singleton exists yet: the prefab is instantiated and its
		// component is used instead.
		if (gameDataMgr == null) {
			print ("state mgr could not fine game data");
			GameObject obj = (GameObject) GameObject.Instantiate(gameDataPrefab, Vector3.zero, Quaternion.identity);
			obj.name = "GameData";
			gameDataMgr = (GameDataMgr) obj.GetComponent("GameDataMgr");
		}

		GameObject objCamFader = (GameObject)Instantiate(Resources.Load("misc/CamFadeFromBlack"));
		
		fileMgr = new FileMgr();
		npcListAll = new ArrayList();
		listToRemove = new ArrayList();
		htInventory = new Hashtable();
		dataMgr = new DataMgr();
		
		gameDataMgr.ensureGameDataIsLoaded();
		gameData = gameDataMgr.gameDataLoader;
		
		// The mere presence of a ClientMgr object marks the game as networked, which routes Update
		// to UpdateNet instead of UpdateLocal.
		var clientMgrObj = GameObject.Find("ClientMgr");
		if (clientMgrObj != null) {
			isNet = true;
		}

		gameEventMgr = new GameEventMgr(gameData);		
		
		print ("loadedLevelName name: " + Application.loadedLevelName);
		
		
		objPlayer = GameObject.Find(ActorPlayer.PLAYER_GAME_OBJECT);
		player = (ActorPlayer) objPlayer.GetComponent(typeof(ActorPlayer));
		player.myTransform = player.transform;
		
		prefabMgr = (PrefabMgr) FindObjectOfType(typeof(PrefabMgr));
		
		
		
		GameObject objCombatSoundConfig = (GameObject) Instantiate(Resources.Load("sounds/CombatSoundConfig"));
		combatSoundConfig = (CombatSoundConfig)objCombatSoundConfig.GetComponent(typeof(CombatSoundConfig));

		//get shadow sprite mgr
		var objShadowMgr = GameObject.Find("ShadowMgr");
		spriteManagerShadow = (SpriteManager) objShadowMgr.GetComponent(typeof(SpriteManager));
		
		//get world icon sprite mgr
		var objWorldIconMgr = GameObject.Find("WorldIconMgr");
		spriteManagerWorldIcon = (SpriteManager) objWorldIconMgr.GetComponent(typeof(SpriteManager));
		
		// The debug game is created only when no character info was handed over from an earlier
		// scene.
		if (debugMode && gameDataMgr.createCharacterInfo == null) {
			createDebugGame();
		}
		
		isPaused = false;
		firstFrame = true;;
	
	}
	
	/// <summary>
	/// Runs after every Awake, so the zone info and GUI components found here are already
	/// initialized.
	/// </summary>
	void Start () {
		print("StateMgr Start");
		var objZoneInfo = GameObject.Find(ZoneInfo.ZONE_INFO_OBJECT);
		zoneInfo = (ZoneInfo)objZoneInfo.GetComponent(typeof(ZoneInfo));
		
		guiGame = (GuiOverlayGame) GetComponent(typeof(GuiOverlayGame));
		
		var guiMgr = (GuiMgr) GetComponent(typeof(GuiMgr));
		psMgr = (ParticleSystemMgr) GetComponent(typeof(ParticleSystemMgr));
		// Seeds Unity's random generator from elapsed real time; for example, 2.5 seconds after
		// startup gives a seed of 250000.
		UnityEngine.Random.seed = (int) (Time.realtimeSinceStartup * 100000f);
		
		gameTick = 0;
		timeUntilNextTick = 0;
		
		PlayerOptions.ApplyOptionsGame();
		
		// The object list is captured once, before LoadGame. NPCs and mounts created during
		// loading are not in it, so they do not receive the PostLoadGame messages.
		GameObject[] objs = (GameObject[]) FindObjectsOfType(typeof(GameObject));
		print ("Found: " + objs.Length + " objects");
		
		print ("Sending PreLoadGame");
		for (int i = 0; i < objs.Length; i++) {
			objs[i].SendMessage("PreLoadGame", null, SendMessageOptions.DontRequireReceiver);
		}
		
		// A debug run has no save slot to read, so loading is skipped.
		if (!firstDebugRun) {
			LoadGame(gameDataMgr.loadGameIndex);
		}
		
		print ("Sending PostLoadGame");
		for (int i = 0; i < objs.Length; i++) {
			objs[i].SendMessage("PostLoadGame", null, SendMessageOptions.DontRequireReceiver);
		}
		
		print ("Sending PostLoadGameLate");
		for (int i = 0; i < objs.Length; i++) {
			objs[i].SendMessage("PostLoadGameLate", null, SendMessageOptions.DontRequireReceiver);
		}
		
		guiMgr.ShowOnlyGroup(GuiOverlayGame.GROUP_ID);
		
		GameObject objFlyCam = (GameObject)Instantiate(Resources.Load("misc/CameraFlyThrough"));
	}
	
	public float getTimeUntilNextTick () {
		return timeUntilNextTick;
	}
	public void setTimeUntilNextTick (float f) {
		timeUntilNextTick = f;
	}
	
	public ActorPlayer getPlayer () {
		return player;
	}
	
	/// <summary>
	/// Duplicate registrations are ignored; Contains is a linear scan of the list.
	/// </summary>
	public void addNpc (ActorNPC npc) {
		if (!npcListAll.Contains(npc)) {
			npcListAll.Add(npc);
		}
	}
	public void removeNpc (ActorNPC npc) {
		npcListAll.Remove(npc);
	}
	
	/// <summary>
	/// Returns the first match in registration order and skips NPCs whose GameObject is inactive.
	/// Returns null when nothing matches.
	/// </summary>
	public ActorNPC findActiveNpcById (string npcId) {
		foreach (ActorNPC npc in npcListAll) {
			if (npc.gameObject.active && npc.npc.id == npcId) {
				return npc;
			}
		}
		return null;
	}
	public ActorNPC findActiveLivingNpcById (string npcId) {
		foreach (ActorNPC npc in npcListAll) {
			if (npc.gameObject.active && !npc.isDead && npc.npc.id == npcId) {
				return npc;
			}
		}
		return null;
	}
	
	public ActorNPC findPlayerSummonedPet () {
		foreach (ActorNPC npc in npcListAll) {
			if (npc.isPet && npc.isPlayerSummoned && !npc.isDead) {
				return npc;
			}
		}
		return null;
	}
	
	/// <summary>
	/// XP is enemyLevel * 50, scaled by 25% per level of difference, with the difference clamped to
	/// -3..5; a difference below -10 gives 0. Player 10 vs enemy 12: 600 + 0.5 * 600 = 900. Player
	/// 10 vs enemy 3: difference -7 is clamped to -3, giving 150 - 112.5 = 37 after truncation.
	/// Player 10 vs enemy 15: 750 + 1.25 * 750 = 1687.
	/// </summary>
	public static int calcKillXP (int playerLevel, int enemyLevel) {
		int diff = enemyLevel - playerLevel;
		int baseXP = enemyLevel*50;
		if (diff < -10) {
			return 0;
		} else if (diff > 5) {
			diff = 5;
		} else if (diff < -3) {
			diff = -3;
		}
		float diffPercent = diff*.25f;
		int ret = (int)(baseXP + diffPercent*baseXP);
		if (ret < 0) {
			ret = 0;
		}
		return ret;
	}

	
	/// <summary>
	/// Marks the NPC's inventory non-persistent so the next zone reset discards it, and removes the
	/// NPC from the player's henchmen. A pet gives no XP; a unique pet only counts toward
	/// achievements. Otherwise, XP is awarded when the player dealt more than 90% of the damage and
	/// is alive, and a unique NPC still credits quests and achievements when that XP branch is not
	/// taken.
	/// </summary>
	public void onNpcDeath (GameObject obj) {
		ActorNPC npcActor = (ActorNPC) obj.GetComponent(typeof(ActorNPC));
		// Requires the NPC's inventory id to be registered in htInventory; a missing key makes the
		// Hashtable indexer return null, and the next line then dereferences it.
		InventoryInstance invInst = (InventoryInstance) htInventory[npcActor.inventoryId];		
		invInst.persistent = false;
		instance.player.removeHenchman(npcActor.npc.id);
		
		if (npcActor.isPet) {
			if (npcActor.npc.isUnique) {
				player.achievementMgr.onNpcDeath(npcActor.npc);
			}
			return;
		} else if (npcActor.getPlayerDamagePercentage() > 90 && !player.isDead) {
			int xp = calcKillXP(player.level, npcActor.level);
			if (npcActor.npc.isBoss) {
				xp *= 3;
			}
			// Bosses triple the XP, and the result is divided by difficulty; for example, 900 XP
			// at difficulty 2.0 becomes 450.
			xp = (int) (xp * (1.0f/GAME_DIFFICULTY));
			player.addXP(xp);
			
			player.achievementMgr.onNpcDeath(npcActor.npc);
			player.questMgr.onNpcDeath(npcActor.npc);
		} else if (npcActor.npc.isUnique) {
			//player killed for credit
			player.achievementMgr.onNpcDeath(npcActor.npc);
			player.questMgr.onNpcDeath(npcActor.npc);
		}
	}
	
	void Update () {
		if (isNet) {
			UpdateNet();
		} else {
			UpdateLocal();
		}
	}
	
	/// <summary>
	/// Start's LoadGame still sees the mode that came with the scene, such as zone transition. It
	/// is switched to active only on this first frame.
	/// </summary>
	void UpdateLocal () {
		if (firstFrame) {
			firstFrame = false;
			
			if (GameDataMgr.mode == GameDataMgr.MODE_TRANSITION_ZONE) {
			}
			GameDataMgr.mode = GameDataMgr.MODE_GAME_ACTIVE;
			
			zoneInfo.onFirstFrame();
		}

		// Cutscenes freeze the clock. Pausing also stops it, because Time.deltaTime is 0 while
		// Time.timeScale is 0.
		if (!cutSceneActive) {
			timeUntilNextTick -= Time.deltaTime;
			// At most one tick runs per frame, and the countdown is reset to the full duration, so
			// any overshoot below zero is discarded.
			if (timeUntilNextTick <= 0) {
				gameTick++;
				onTick();
				timeUntilNextTick = GameEventMgr.TICK_DURATION;
			}
		}
	}
	
	/// <summary>
	/// Autosaves on quit only in a built player and only in a non-networked game.
	/// </summary>
	public void OnApplicationQuit () {
		if (!Application.isEditor) {
			if (!isNet) {
				SaveGame(FileMgr.AUTOSAVE_INDEX);
			}
		}
	}
	
	/// <summary>
	/// Autosaves whenever the application is paused outside the editor, whether or not the game is
	/// networked.
	/// </summary>
	public void OnApplicationPause (bool paused) {
		if (paused && !Application.isEditor) {
			SaveGame(FileMgr.AUTOSAVE_INDEX);
		}
	}
	
	/// <summary>
	/// NPCs whose onTick returns false are collected first and removed after the loop, because
	/// removing items from an ArrayList during foreach throws. Each removed NPC is dropped from the
	/// player's targets and has its model handed back to the prefab pool before it is destroyed.
	/// </summary>
	private void onTick () {
		player.onTick();
		
		listToRemove.Clear();
		foreach (ActorNPC npc in npcListAll) {
			if (!npc.onTick()) {
				listToRemove.Add(npc);
			}
		}
		foreach (ActorNPC npc in listToRemove) {
			npcListAll.Remove(npc);
			player.removeTarget(npc.getExternalTargetInfo());
			instance.prefabMgr.preDestroyPooled(npc.modelMgr.getModel());
			Destroy(npc.gameObject);
		}
		
		guiGame.onTick();
		
		zoneInfo.onTick();
	}
	
	private void UpdateNet () {
	}
	
	public ZoneInfo getZoneInfo () {
		return zoneInfo;
	}
	
	public GuiOverlayGame getGuiOverlayGame () {
		return guiGame;
	}
	
	public ParticleSystemMgr getParticleSystemMgr () {
		return psMgr;
	}

	/// <summary>
	/// Escapes only @, space and comma; every other character is passed through unchanged.
	/// </summary>
	private string encodeUrl(string s) {
		s = s.Replace("@","%40");
		s = s.Replace(" ", "%20");
		s = s.Replace(",", "%2C");
		return s;
	}

	/// <summary>
	/// A coroutine that must be run with StartCoroutine. It yields until the request finishes and
	/// does not read the response.
	/// </summary>
	public IEnumerator CoLogEvent(string eventData) {
		string url = baseUrl + "&action=log&event=" + encodeUrl(eventData);
		WWW www = new WWW(url);
		yield return www;
	}

	/// <summary>
	/// A networked game keeps Time.timeScale running and only sets the flag.
	/// </summary>
	public void PauseGame () {
		if (!isNet) {
			Time.timeScale = 0;
		}
		print ("pause game");
		isPaused = true;
	}
	
	/// <summary>
	/// Only one listener is held. It receives onUnpauseGame once and is then cleared, so each pause
	/// needs a new setUnpauseListener call.
	/// </summary>
	public void UnpauseGame () {
		Time.timeScale = 1;
		print ("Unpause game");
		isPaused = false;
		if (unpauseListener != null) {
			unpauseListener.SendMessage("onUnpauseGame", null, SendMessageOptions.DontRequireReceiver);
			unpauseListener = null;
		}
	}

	public void setUnpauseListener (GameObject obj) {
		unpauseListener = obj;
	}
	
	/// <summary>
	/// The mode is set before SaveGame, so the autosave writes zero awake NPCs and zero mounts and
	/// the old zone's actors are not carried over.
	/// </summary>
	public void TransitionToZone (string targetZoneId, Vector3 targetPos, float facing, string targetObjectName) {
		print ("Transition to zone: " + targetZoneId);
		GameDataMgr.mode = GameDataMgr.MODE_TRANSITION_ZONE;
		SaveGame(FileMgr.AUTOSAVE_INDEX);
		if (zoneInfo.zoneMusicMgr != null) {
			zoneInfo.zoneMusicMgr.onSceneDone();
		}
		gameDataMgr.TransitionToZone(targetZoneId, targetPos, facing, targetObjectName);
	}
	
	/// <summary>
	/// Reads the world file first, for the player's pose, then the player file. The player-file
	/// reads must mirror SaveGame's write order field for field. A missing player file returns
	/// early and leaves the state that Awake and Start set up.
	/// </summary>
	public void LoadGame (int slotIndex) {
		//Load player data		
		string playerData = fileMgr.getSaveGamePlayerFilename(slotIndex);
		print ("LoadGame from filename: " + playerData);
		FileReadStream strm = fileMgr.getLoadGameStream(playerData);
		if (strm == null) {
			print ("error finding stream LoadGame from filename: " + playerData);
			return;
		}
		
		//load world data
		string worldData = fileMgr.getSaveGameWorldFilename(slotIndex);
		print ("LoadGame from world filename: " + worldData);
		FileReadStream loadWorldStm = fileMgr.getLoadGameStream(worldData);
		// The version and zone name are read to advance the stream so the pose is read at the same
		// offset it was written.
		int loadWorldVersion = loadWorldStm.readInt();
		string loadWorldZoneName = loadWorldStm.readString();

		print ("Load game zone Id: " + loadWorldZoneName);
		
		loadWorldStm.readPositionAndRotation(player.transform);
		// Keeps only the yaw, so the player stands upright whatever pitch or roll was stored.
		var ea = player.transform.eulerAngles;
		ea.x = 0;
		ea.z = 0;
		player.transform.rotation = Quaternion.Euler(ea);
		
		loadWorldStm.close();
		
		//load player data
		int saveVersion = strm.readInt();
		gameTick = strm.readInt();
		timeUntilNextTick = strm.readFloat();
		GAME_DIFFICULTY = strm.readFloat();
		playerMapPos = strm.readVector2();
		playerMapDir = strm.readFloat();
		
		//Override position and rotation if
		if (GameDataMgr.mode == GameDataMgr.MODE_TRANSITION_ZONE) {
			player.transform.position = gameDataMgr.zonePos;
			player.transform.eulerAngles = new Vector3(0, gameDataMgr.facing, 0);
			
			if (gameDataMgr.targetObjectName != null  && gameDataMgr.targetObjectName != string.Empty) {
				GameObject objOverrideTarget = GameObject.Find(gameDataMgr.targetObjectName);
				if (objOverrideTarget != null) {
					player.transform.eulerAngles = new Vector3(0, objOverrideTarget.transform.eulerAngles.y, 0);
					Vector3 followSpot = objOverrideTarget.transform.position;
					followSpot += player.transform.forward * 3;
					
					
					Vector3 modResult;
					zoneInfo.getWorldPosition(followSpot, out modResult);
					modResult.y += .15f;
					
					player.transform.position = modResult;
				} else {
					print ("Failed to find targetObjectName on zone transition: " + gameDataMgr.targetObjectName);
				}
			}
		}
		
		
		
		string zoneName = strm.readString();
		string loadLastWorldMap = strm.readString();
		
		//The world map that is pinned in a zone is determined in zone level code
		if (!zoneInfo.hasWorldMap()) {
			guiGame.lastWorldMap = loadLastWorldMap;
		}
		
		
		bool weatherWasActive = strm.readBool();
		// Weather is never resumed immediately after a zone transition.
		if (GameDataMgr.mode == GameDataMgr.MODE_TRANSITION_ZONE) {
			weatherWasActive = false;
		}
		if (weatherWasActive) {
			zoneInfo.weatherStartImmediately = true;
		}
		
		player.loadFromStream(saveVersion, strm);

		dataMgr.loadFromStream(strm);
		loadInventoryData(saveVersion, strm);

		
		// Awake NPCs and mounts are restored only when GameDataMgr asks for it and the zone is not
		// the hard-coded exception. Otherwise onResetZone prunes the inventories and data tables
		// loaded just above, and the remaining records in the stream are left unread.
		if (gameDataMgr.restoreZoneDataFromFile && zoneName != "Fortress") {
			loadAwakeNpcData(saveVersion, strm);
			loadMountData(saveVersion, strm);
		} else {
			onResetZone();
		}
		
		strm.close();
	}
	
	public void SaveGame (int slotIndex) {
		SaveGame(slotIndex, false);
	}
	
	/// <summary>
	/// Nothing is saved while the player is dead. The world file holds the version, the zone id and
	/// a pose; when the player rides a horse bound to a track start, that start's pose is written
	/// instead of the player's.
	/// </summary>
	public void SaveGame (int slotIndex, bool worldFileOnly) {
		if (player.isDead) {
			return;
		}
		
		//save world file
		string worldData = fileMgr.getSaveGameWorldFilename(slotIndex);

		FileWriteStream wStm = fileMgr.getSaveGameStream();
		
		wStm.writeInt(SAVE_GAME_VERSION_1);
		wStm.writeString(zoneInfo.getZoneId());
		
		print ("Save game zone Id: " + zoneInfo.getZoneId());
		
		if (player.ridable != null && player.ridable.trackStart != null) {
			wStm.writePositionAndRotation(player.ridable.trackStart.transform);
		} else {
			wStm.writePositionAndRotation(player.transform);
		}
		
		wStm.close();
		
		fileMgr.saveMemoryStream(wStm.ms, worldData);
		
		//save player file
		string plaeerData = fileMgr.getSaveGamePlayerFilename(slotIndex);
		string saveCharName = player.charName;
		if (saveCharName.Length > 10) {
			saveCharName = saveCharName.Substring(0,10);
		}
		string desc =  saveCharName + ", Day " + getGameDay(gameTick) + ",Hr " + getGameHour(gameTick);
		desc += "\n" + zoneInfo.zoneName;
		
		// A world-file-only save stops here, before any save broadcasts or player data.
		if (worldFileOnly) {
			return;
		}
		
		// Every object gets PreSaveGame and then PreSaveGameLate, so state can be pushed into
		// shared stores before the player stream is written.
		GameObject[] objs = (GameObject[]) FindObjectsOfType(typeof(GameObject));
		
		print ("Sending PreSaveGame");
		for (int i = 0; i < objs.Length; i++) {
			objs[i].SendMessage("PreSaveGame", null, SendMessageOptions.DontRequireReceiver);
		}
		
		print ("Sending PreSaveGameLate");
		for (int i = 0; i < objs.Length; i++) {
			objs[i].SendMessage("PreSaveGameLate", null, SendMessageOptions.DontRequireReceiver);
		}
		
		FileWriteStream strm = fileMgr.getSaveGameStream();
		
		strm.writeInt(SAVE_GAME_VERSION_1);
		strm.writeInt(gameTick);
		strm.writeFloat(timeUntilNextTick);
		strm.writeFloat(GAME_DIFFICULTY);
		
		if (zoneInfo.findMapInfo()) {
			playerMapPos = zoneInfo.getMapCoordinates(player.myTransform.position);
			playerMapDir = zoneInfo.getMapDirection(player.myTransform.eulerAngles);
		}
		
		strm.writeVector2(playerMapPos);
		strm.writeFloat(playerMapDir);
		
		// A null zone name is written as an empty string, so the field is always present for
		// LoadGame to read.
		if (zoneInfo.zoneName == null) {
			strm.writeString(string.Empty);
		} else { 
			strm.writeString(zoneInfo.zoneName);
		}
		
		strm.writeString(getGuiOverlayGame().lastWorldMap);
		strm.writeBool(zoneInfo.isWeatherActive());
		
		player.saveToStream(strm);
		
		dataMgr.saveToStream(strm);
		saveInventoryData(strm);

		saveAwakeNpcData(strm);
		saveMountData(strm);
		
		strm.close();
		
		fileMgr.saveMemoryStream(strm.ms, plaeerData);
	}
	

	/// <summary>
	/// Each record is an id, a persistent flag and an inventory body, read after a count. An id
	/// that is already registered is overwritten.
	/// </summary>
	private void loadInventoryData(int saveVersion, FileReadStream stm) {
		int ct = stm.readInt();
		for (int i = 0; i < ct; i++) {
			string invId = stm.readString();
			bool persistent = stm.readBool();
			
			Inventory inv = new Inventory();
			inv.loadFromStream(saveVersion, stm);

			InventoryInstance invInst = new InventoryInstance(inv, persistent);
			htInventory[invId] = invInst;
		}
	}
	
	/// <summary>
	/// Hashtable enumeration order is unspecified, but loading keys each record by id, so the order
	/// does not matter.
	/// </summary>
	private void saveInventoryData(FileWriteStream stm) {
		int ct = htInventory.Count;
		stm.writeInt(ct);
		IDictionaryEnumerator enu = htInventory.GetEnumerator();
		while (enu.MoveNext()) {
			string key = (string) enu.Key;
			InventoryInstance val = (InventoryInstance) enu.Value;
			stm.writeString(key);
			stm.writeBool(val.persistent);
			val.inventory.saveToStream(stm);
		}
	}
	
	
	/// <summary>
	/// Each record is an NPC id, a spawn position and the NPC's own data. The NPC is spawned
	/// without a load cycle, so PrepareForLoad, loadFromStream, spawn-point connection and
	/// FinishLoad run in that order.
	/// </summary>
	private void loadAwakeNpcData(int saveVersion, FileReadStream stm) {
		Object[] allSpawnPoint = FindObjectsOfType(typeof(SpawnPoint));
		
		int ct = stm.readInt();
		
		print ("loading " + ct + " awake NPCs");
		for (int i = 0; i < ct; i++) {
			string npcId = stm.readString();
			Vector3 spawnPos = stm.readVector3();
			SpawnPoint spawnPoint = findZoneSpawnPoint(allSpawnPoint, spawnPos);
			
			ActorNPC actor = spawnNpc(npcId, Vector3.zero, Quaternion.identity, false);
			actor.PrepareForLoad();
			actor.loadFromStream(saveVersion, stm);
			
			if (spawnPoint != null) {
				spawnPoint.connectToActorNPC(actor);
			}
			actor.FinishLoad();
		}
	}
	
	/// <summary>
	/// During a zone transition a count of zero is written, so loadAwakeNpcData reads no NPC
	/// records.
	/// </summary>
	private void saveAwakeNpcData(FileWriteStream stm) {
		int ct = npcListAll.Count;
		
		//if transitioning to a new zone, don't save npc data
		if (GameDataMgr.mode == GameDataMgr.MODE_TRANSITION_ZONE) {
			stm.writeInt(0);
			print ("********Zone Transition, not saving " + ct + " npcs**********");
			return;
		}
		
		stm.writeInt(ct);
		print ("****SAVING " + ct + " awake npcs********");
		foreach (ActorNPC actor in npcListAll) {
			actor.saveToStream(stm);
		}
	}
	
	/// <summary>
	/// Returns the first spawn point within 1 unit of the saved position, or null when none is that
	/// close.
	/// </summary>
	private SpawnPoint findZoneSpawnPoint (Object[] allSpawnPoint, Vector3 pos) {
		for (int i = 0; i < allSpawnPoint.Length; i++) {
			SpawnPoint sp = (SpawnPoint) allSpawnPoint[i];
			if (Vector3.Distance(sp.myTransform.position, pos) < 1f) {
				return sp;
			}
		}
		return null;
	}
	
	public ActorNPC spawnNpc (string npcId, Vector3 pos, Quaternion rotation) {
		return spawnNpc (npcId, pos, rotation, true);
	}
	
	public ActorNPC spawnNpc (string npcId, Vector3 pos, Quaternion rotation, bool runLoadCycle) {
		return spawnNpc (null, npcId, pos, rotation, runLoadCycle);
	}
	
	/// <summary>
	/// Reuses and reactivates the given object, or creates a new one with an ActorNPC. Rotation is
	/// flattened to yaw. With runLoadCycle the NPC is prepared and finished immediately, with no
	/// stream data in between.
	/// </summary>
	public ActorNPC spawnNpc (GameObject objNpc, string npcId, Vector3 pos, Quaternion rotation, bool runLoadCycle) {
		ActorNPC npc = null;
		if (objNpc == null) {
			objNpc = new GameObject("spawnNpc");
			npc = (ActorNPC)objNpc.AddComponent(typeof(ActorNPC));
		} else {
			npc = (ActorNPC)objNpc.GetComponent(typeof(ActorNPC));
			objNpc.active = true;
			print ("Reusing objNpc");
		}
		
		objNpc.layer = TagInfo.LAYER_NPC;
		objNpc.transform.position = pos;
		objNpc.transform.rotation = rotation;
		
		var ea = objNpc.transform.eulerAngles;
		ea.x = 0;
		ea.z = 0;
		objNpc.transform.eulerAngles = ea;
		
		npc.npcId = npcId;
		
		if (runLoadCycle) {
			npc.PrepareForLoad();
			npc.FinishLoad();
		}
		
		return npc;
	}
	
	/// <summary>
	/// Counts the horses that have no track start, then fills an array with them. Each record is
	/// prefab name, object name, pose, track-start name, current node instance id (or 0) and node
	/// time, in the order loadMountData reads them.
	/// </summary>
	private void saveMountData(FileWriteStream stm) {
		if (GameDataMgr.mode == GameDataMgr.MODE_TRANSITION_ZONE) {
			stm.writeInt(0);
			return;
		}
		
		Object[] allRidables = FindObjectsOfType(typeof(RidableHorse));

		//number of non-followers
		int count = 0;
		for (int i = 0; i < allRidables.Length; i++) {
			RidableHorse h = (RidableHorse) allRidables[i];
			if (h.trackStart == null) {
				count++;
			}
		}
		
		int persIndex = 0;
		RidableHorse[] persObjs = new RidableHorse[count];
		for (int i = 0; i < allRidables.Length; i++) {
			RidableHorse h = (RidableHorse) allRidables[i];
			if (h.trackStart == null) {
				persObjs[persIndex] = h;
				persIndex++;
			}
		}

		int persCt = persObjs.Length;
		print ("Saving Mounts: " + persCt);
		stm.writeInt(persCt);
		for (int i = 0; i < persObjs.Length; i++) {
			RidableHorse ride = persObjs[i];
			stm.writeString(ride.prefabName);
			stm.writeString(ride.gameObject.name);
			stm.writePositionAndRotation(ride.myTransform);
			
			if (ride.trackStart != null) {
				stm.writeString(ride.trackStart.name);
			} else {
				stm.writeString(string.Empty);
			}
			
			if (ride.getCurrentTrackNode() != null) {
				stm.writeInt(ride.getCurrentTrackNode().GetInstanceID());
			} else {
				stm.writeInt(0);
			}
			stm.writeFloat(ride.getCurrentNodeTime());
		}
	}
	
	/// <summary>
	/// Recreates each mount from its prefab and restores its object name and pose. A non-empty
	/// track-start name is resolved with GameObject.Find, and a non-zero node id is matched against
	/// every TrackNode's instance id. InitMount runs last, after all fields are set.
	/// </summary>
	private void loadMountData(int saveVersion, FileReadStream stm) {
		int persCt = stm.readInt();
		print ("Loading Mounts: " + persCt);
		for (int i = 0; i < persCt; i++) {
			string prefabName = stm.readString();
			string goName = stm.readString();
			GameObject obj = prefabMgr.CreateModelPrefab(prefabName);
			RidableHorse ride = (RidableHorse)obj.GetComponent(typeof(RidableHorse));
			ride.prefabName = prefabName;
			obj.name = goName;
			stm.readPositionAndRotation(obj.transform);
			
			string trackStartName = stm.readString();
			if (trackStartName != string.Empty) {
				ride.trackStart = GameObject.Find(trackStartName);
			}
			
			int persIndex = stm.readInt();
			if (persIndex != 0) {
				//object is being chased
				var allTrackNodes = FindObjectsOfType(typeof(TrackNode));
				for (int j = 0; j < allTrackNodes.Length; j++) {
					TrackNode node = (TrackNode)allTrackNodes[j];
					if (node.GetInstanceID() == persIndex) {
						ride.setNextTrackNode(node);
					}
				}
			}
			
			float nodeTime = stm.readFloat();
			ride.setCurrentNodeTime(nodeTime);
			
			ride.InitMount();
		}
	}
	
	/// <summary>
	/// Returns null for an unknown id.
	/// </summary>
	public Inventory getInventoryById (string id) {
		InventoryInstance invInst = (InventoryInstance)htInventory[id];
		if (invInst != null) {
			return invInst.inventory;
		}
		return null;
	}
	
	/// <summary>
	/// A unique NPC's inventory is keyed by its own id and marked persistent, replacing any entry
	/// with that id. Other NPCs get a random unused id and a non-persistent inventory.
	/// </summary>
	public string createNpcInventory (ActorNPC ownerNpc) {
		Inventory inv = new Inventory();
		inv.setOwner(ownerNpc);
		string invId = getNpcInventoryId(ownerNpc.npc);
		InventoryInstance invInst = new InventoryInstance(inv, ownerNpc.npc.isUnique);
		htInventory[invId] = invInst;
		return invId;
	}
	
	/// <summary>
	/// The chest's inventory survives a zone reset unless the chest resets its contents on zone
	/// reset.
	/// </summary>
	public void createChestInventory (LootableChest srcChest) {
		Inventory inv = new Inventory();
		InventoryInstance invInst = new InventoryInstance(inv, !srcChest.onZoneResetContents);
		htInventory[srcChest.inventoryId] = invInst;
	}
	
	public void createCustomChest (string invId) {
		Inventory inv = new Inventory();
		InventoryInstance invInst = new InventoryInstance(inv, false);
		htInventory[invId] = invInst;
	}
	
	/// <summary>
	/// For non-unique NPCs, picks suffixes from 100..999999 (Random.Range excludes the int
	/// maximum), for example "npcId_48213", and retries until the id is not already in htInventory.
	/// </summary>
	private string getNpcInventoryId (Npc npc) {
		if (npc.isUnique) {
			return npc.id;
		} else {
			bool idValid = false;
			string id = string.Empty;
			while (!idValid) {
				int val = UnityEngine.Random.Range(100, 1000000);
				id = npc.id + "_" + val;
				InventoryInstance inv = (InventoryInstance) htInventory[id];
				if (inv == null) {
					idValid = true;
					return id;
				}
			}
			return null;
		}
	}
	
	/// <summary>
	/// In a template zone the chest id is prefixed with the entrance id stored in the zone's data
	/// table, so the same chest gets a distinct id in each entrance instance.
	/// </summary>
	private string getChestInventoryId (LootableChest chest) {
		if (zoneInfo.isTemplateZone) {
			string tableId = ZoneEntrance.getDataTableId(zoneInfo.getZoneId());
			Hashtable dataTable = dataMgr.getDataTable(tableId).htData;
			string entranceId = (string) dataTable[ZoneEntrance.TEMPLATE_ENTRANCE_ID];
			return entranceId + "_" + chest.getPersister().persistId;
		} else {
			return chest.getPersister().persistId;
		}
	}
	
	/// <summary>
	/// Ids are collected first and removed afterward, because a Hashtable cannot be modified while
	/// it is being enumerated. The same two-pass approach is used for the data tables.
	/// </summary>
	private void onResetZone () {
		//clear out all non-persistent inventories
		IDictionaryEnumerator enu = htInventory.GetEnumerator();
		while (enu.MoveNext()) {
			string id = (string) enu.Key;
			InventoryInstance invInst = (InventoryInstance) enu.Value;
			if (!invInst.persistent) {
				listToRemove.Add(id);
			}
		}
		foreach (string id in listToRemove) {
			htInventory.Remove(id);
		}
		listToRemove.Clear();
		
		//clear out data tables
		enu = dataMgr.htDataTable.GetEnumerator();
		while (enu.MoveNext()) {
			string tableId = (string) enu.Key;
			DataTable dataTable = (DataTable) enu.Value;
			if (!dataTable.persistent) {
				listToRemove.Add(tableId);
			}
		}
		foreach (string id in listToRemove) {
			dataMgr.removeDataTable(id);
		}
		listToRemove.Clear();
	}
	
	public void onBecomeOutlaw () {
		player.factionMgr.setCurrentAlignment(Faction.ALIGN_OUTLAW);
		player.onGameMessage("You are now an Outlaw!");
	}
	
	public void showOutlawConfirmDialog(GuiHandler handler) {
		getGuiOverlayGame().getGuiMgr().guiConfirmGame.setDialogInfo("You are about to become an outlaw.\nDo you want to continue?", GuiDialogConfirm.MODE_OK_CANCEL);
		getGuiOverlayGame().getGuiMgr().showModalDialog(getGuiOverlayGame().getGuiMgr().getGroup(GuiDialogConfirm.GAME_GROUP_ID), handler);
	}
	
	public void showAttackConfirmDialog(GuiHandler handler) {
		getGuiOverlayGame().getGuiMgr().guiConfirmGame.setDialogInfo("You are about to attack a friendly target.\nDo you want to continue?", GuiDialogConfirm.MODE_OK_CANCEL);
		getGuiOverlayGame().getGuiMgr().showModalDialog(getGuiOverlayGame().getGuiMgr().getGroup(GuiDialogConfirm.GAME_GROUP_ID), handler);
	}
	
	/// <summary>
	/// True only on the tick that starts the given hour. For tick 750: 750 % 30 is 0 and (750 %
	/// 720) / 30 is 1, so only hour 1 matches.
	/// </summary>
	public bool isExactGameHour (int hour) {
		int timeUntilNextHour = gameTick % StateMgr.TICKS_PER_HOUR;
		if (timeUntilNextHour != 0) {
			return false;
		}
		
		int thisHour = getGameHour(gameTick);
		if (thisHour == hour) {
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// The start hour is inclusive and the end hour exclusive. For a window of 22 to 4: hour 23
	/// passes the first wrap check; hour 2 becomes 26, which lies in 22..28; hour 4 becomes 28 and
	/// fails; hour 12 fails both checks.
	/// </summary>
	public bool isInTimeWindow (int hourStart, int hourEnd) {
		int thisHour = getGameHour(gameTick);
		
		if (hourStart <= hourEnd) {
			if (thisHour >= hourStart && thisHour < hourEnd) {
				return true;
			}
			return false;
		}
		
		//Time window crosses midnight
		if (thisHour >= hourStart && thisHour > hourEnd) {
			return true;
		}
		
		//attempt to wrap around into the next day
		int hourEndRev = hourEnd + 24;
		int thisHourRev = thisHour + 24;
		if (thisHourRev >= hourStart && thisHourRev < hourEndRev) {
			return true;
		}
		
		return false;
	}
	
	/// <summary>
	/// Days are 1-based. Tick 1000 falls on day 1 + 1000 / 720 = 2, and its hour is (1000 % 720) /
	/// 30 = 9.
	/// </summary>
	public static int getGameDay (int tick) {
		return 1 + tick / TICKS_PER_DAY;
	}
	
	public static int getGameHour (int tick) {
		return (tick % TICKS_PER_DAY) / TICKS_PER_HOUR;
	}
	
	/// <summary>
	/// Integer division by 30, so for example 95 ticks gives 3.
	/// </summary>
	public static int ticksToMinutes (int ticks) {
		return ticks / TICKS_PER_MINUTE_REAL_TIME;
	}
	
	/*
	 * Returns percent of day (0-1) 
	 */
	public static float getPercentDay (int tick) {
		// Fraction of the current day; for example, tick 1080 gives 360 / 720 = 0.5.
		float val = (tick % TICKS_PER_DAY);
		return (float)val/TICKS_PER_DAY;
	}
	
	public static int getTotalTicksForHours (int hours) {
			return TICKS_PER_HOUR*hours;
	}
	
	/// <summary>
	/// The fraction of a day that one tick covers: 1/720.
	/// </summary>
	public static float getTickPercentStep() {
		return 1f/TICKS_PER_DAY;
	}
	
	/*
	 * Returns a time str ie: Day 2, 5 pm
	 */
	public static string getTimeDesc (int tick) {
		// Hour 0 is Midnight, 12 is Noon and 17 becomes "5 PM". Tick 1000 gives "Day 2, 9 AM".
		int hour = getGameHour(tick);
		string hourDesc = null;
		if (hour == 0) {
			hourDesc = "Midnight";
		} else if (hour == 12) {
			hourDesc = "Noon";
		} else if (hour > 12) {
			hour -= 12;
			hourDesc = hour + " PM";
		} else {
			hourDesc = hour + " AM";
		}
		return "Day " + getGameDay(tick) + ", " + hourDesc;
	}

}
