using System;
using System.IO;
using UnityEngine;

/// <summary>
/// The scenes of the game. In Unity they are engine files that are not in the sources; each builder here makes
/// what the code finds in its scene (objects by name, components, inspector fields) and nothing more.
/// </summary>
public static class Scenes
{
	public static string zone2 = "ContSouthStart";	// Taryn Ridge, where HouseStart's ZoneEntrance leads
	static Vector3 start = new Vector3(4.331f, -4.256f, -2.344f);	// GuiCreateCharacter.handleFinish

	/// <summary>
	/// Paths as on the iPhone (FileMgr: PathFinder.dataPath = dataPath/../../Documents, so the saves go to
	/// runFolder/Documents), and one builder for every scene the code loads.
	/// </summary>
	public static void Register(string runFolder)
	{
		runFolder = Path.GetFullPath(runFolder);
		Directory.CreateDirectory(Path.Combine(runFolder, "Documents"));
		EngineHost.DataPath = Path.Combine(runFolder, "Fate.app", "Data");
		EngineHost.PrefsPath = Path.Combine(runFolder, "PlayerPrefs.txt");
		EngineHost.RegisterScene("MainMenu", MainMenu);
		EngineHost.RegisterScene("CreateCharacter1", CreateCharacter);
		EngineHost.RegisterScene("IntroLoader", () => Loader(typeof(IntroLoader)));
		EngineHost.RegisterScene("PalaceBedroomIntro", PalaceBedroomIntro);
		EngineHost.RegisterScene("NewGame", NewGame);
		EngineHost.RegisterScene(ZoneInfo.ZONE_GAME_LOADER, () => Loader(typeof(GameLoader)));
		EngineHost.RegisterScene("HouseStart", HouseStart);
		EngineHost.RegisterScene(zone2, Zone2);
		EngineHost.RegisterScene("Cellar", Cellar);
	}

	// ---- helpers ----

	static GameObject Make(string name, Vector3 pos, params Type[] types)
	{
		GameObject go = new GameObject(name);
		go.transform.position = pos;
		foreach (Type t in types) go.AddComponent(t);
		return go;
	}

	static GameObject Make(string name, params Type[] types) { return Make(name, Vector3.zero, types); }

	static T Get<T>(GameObject go) where T : Component { return go.GetComponent<T>(); }

	static GameObject GameDataPrefab() { return Resources.Load("misc/GameData") as GameObject; }

	static AudioClip Clip(string name) { AudioClip c = new AudioClip(); c.name = name; return c; }

	static GameObject MainCamera(Vector3 pos, params Type[] more)
	{
		GameObject cam = Make("Main Camera", pos, typeof(Camera));
		cam.tag = "MainCamera";
		foreach (Type t in more) cam.AddComponent(t);
		return cam;
	}

	// GuiMgr with its SpriteManager, Camera and AudioSource on `go`, and the sprite-manager objects it finds.
	static GameObject Gui(GameObject go)
	{
		foreach (Type t in new Type[] { typeof(SpriteManager), typeof(Camera), typeof(AudioSource), typeof(GuiMgr) }) go.AddComponent(t);
		Get<GuiMgr>(go).soundButtonClick = Clip("click");
		Make("SpriteManagerTab", typeof(SpriteManager));
		Make("SpriteManagerTabBackground", typeof(SpriteManager), typeof(Camera));
		Make("SpriteManagerTabBackground2", typeof(SpriteManager), typeof(Camera));
		Make("SpriteManagerTop", typeof(SpriteManager), typeof(Camera));
		return go;
	}

	static void Background(string name)
	{
		Make(name, new Vector3(0.5f, 0.5f, 0f), typeof(GUITexture));
	}

	// ---- menus and loaders ----

	static void MainMenu()
	{
		MainCamera(new Vector3(0f, 2f, -10f));
		// the menu's music first: PlayerOptions.ApplyOptionsMenu takes the first AudioSource found as the music
		GameObject menu = Make("MainMenu", typeof(AudioSource), typeof(GUIMainMenu));
		Get<AudioSource>(menu).clip = Clip("theme");
		Get<GUIMainMenu>(menu).gameDataPrefab = GameDataPrefab();
		Gui(Make("GuiMgr"));
		Background("Background");
		Background("BackgroundLarge");
	}

	static void CreateCharacter()
	{
		GameObject cam = MainCamera(new Vector3(0f, 1.5f, -6f));
		GameObject close = Make("CloseCamera", new Vector3(0f, 1.2f, -2f), typeof(Camera));
		close.SetActive(false);
		Gui(Make("GuiMgr"));
		Make("CamRace", new Vector3(0f, 1.5f, -4f));
		Make("CamClass", new Vector3(0f, 1.4f, -3.5f));
		Make("CamModel", new Vector3(0.5f, 1.3f, -3f));
		Make("OrbitTarget", new Vector3(0f, 0.75f, 0f));
		GameObject go = Make("CreateNewCharacter", typeof(PrefabMgr), typeof(CreateNewCharacter));
		CreateNewCharacter cc = Get<CreateNewCharacter>(go);
		cc.gameDataPrefab = GameDataPrefab();
		cc.mainCamera = cam;
		cc.closeCamera = close;
		// layout, as fractions of the screen (lower-left origin)
		cc.layoutTablePos = new Vector2(0.15f, 0.6f);
		cc.layoutTableSpacing = new Vector2(4f, 4f);
		cc.layoutTableModelPos = new Vector2(0.25f, 0.6f);
		cc.layoutTableModelSpacing = new Vector2(4f, 4f);
		cc.btnZoomPos = new Vector2(0.82f, 0.45f);
		cc.layoutTitlePos = new Vector2(0.5f, 0.97f);
		cc.layoutTextPos = new Vector2(0.7f, 0.6f);
		cc.layoutSummaryPos = new Vector2(0.5f, 0.3f);
	}

	// IntroLoader and SceneLoader: the loader script and its Background.
	static void Loader(Type loader)
	{
		Background("Background");
		GameObject go = Make(loader.Name, loader);
		if (loader == typeof(IntroLoader)) Get<IntroLoader>(go).gameDataPrefab = GameDataPrefab();
		else Get<GameLoader>(go).gameDataPrefab = GameDataPrefab();
	}

	/// <summary>
	/// The intro's content is not in the sources, and no code loads NewGame after it: this stands for the scene's
	/// end, which goes on to NewGame after a few frames.
	/// </summary>
	static void PalaceBedroomIntro()
	{
		MainCamera(Vector3.zero);
		Make("IntroEnd", typeof(IntroEnd));
	}

	class IntroEnd : MonoBehaviour
	{
		int frames;

		void Update()
		{
			if (++frames == 10) Application.LoadLevel("NewGame");
		}
	}

	// CreateNewGame writes the first save through the scene's Player (used as data only: its own script is off).
	static void NewGame()
	{
		MainCamera(Vector3.zero);
		GameObject player = Make(ActorPlayer.PLAYER_GAME_OBJECT, typeof(ActorPlayer));
		Get<ActorPlayer>(player).enabled = false;
		Make("CreateNewGame", typeof(CreateNewGame));
	}

	// ---- zones ----

	// What every zone holds; returns GameMgr.
	static GameObject Zone(string zoneName, bool outdoor, Vector3 playerPos)
	{
		GameObject player = Make(ActorPlayer.PLAYER_GAME_OBJECT, playerPos, typeof(CharacterController), typeof(ActorPlayer));
		GameObject wake = Make("PlayerTrigger", playerPos, typeof(SphereCollider), typeof(PlayerTriggerWakeTarget));
		Get<SphereCollider>(wake).isTrigger = true;
		Get<SphereCollider>(wake).radius = 24f;
		wake.transform.parent = player.transform;
		Make("CameraTarget", playerPos + new Vector3(0f, 1.5f, 0f)).transform.parent = player.transform;
		MainCamera(playerPos + new Vector3(0f, 3f, -4f), typeof(CameraSmooth));
		GameObject zi = Make(ZoneInfo.ZONE_INFO_OBJECT, typeof(ZoneInfo));
		Get<ZoneInfo>(zi).zoneName = zoneName;
		Get<ZoneInfo>(zi).isOutdoor = outdoor;
		Get<ZoneInfo>(zi).zoneMusic = ZoneInfo.BACKGROUND_MUSIC.NONE;
		Make("ShadowMgr", typeof(SpriteManager));
		Make("WorldIconMgr", typeof(SpriteManager));
		Make("SpriteManagerMapOverview", typeof(SpriteManager), typeof(Camera));
		Make("GuiCameraText", typeof(Camera));
		Make("GuiCameraTextTop", typeof(Camera));
		Make("GuiCameraInventory", typeof(Camera));
		Make("PrefabMgr", typeof(PrefabMgr));
		GameObject mgr = Gui(Make("GameMgr", typeof(StateMgr)));
		mgr.AddComponent(typeof(GuiOverlayGame));
		mgr.AddComponent(typeof(ParticleSystemMgr));
		StateMgr sm = Get<StateMgr>(mgr);
		sm.gameDataPrefab = GameDataPrefab();
		sm.combatMusic = Clip("combatMusic");
		sm.soundFootstep = Clip("footstep");
		sm.soundCoins = Clip("coins");
		sm.soundBagRustle = Clip("bagRustle");
		sm.soundUnlock = Clip("unlock");
		sm.soundDoor = Clip("door");
		sm.soundSplash = Clip("splash");
		sm.soundChestOpen = Clip("chestOpen");
		sm.soundAcceptQuest = Clip("acceptQuest");
		sm.soundCompleteQuest = Clip("completeQuest");
		sm.soundTarget = Clip("target");
		sm.soundActionBar = Clip("actionBar");
		return mgr;
	}

	static T Place<T>(string name, Vector3 pos, string persistId) where T : Component
	{
		GameObject go = Make(name, pos, typeof(SphereCollider));
		if (persistId != null) ((Persister)go.AddComponent(typeof(Persister))).persistId = persistId;
		return (T)go.AddComponent(typeof(T));
	}

	static SpawnPoint Spawn(string npcId, Vector3 pos)
	{
		GameObject go = Make("SpawnPoint " + npcId, pos, typeof(SphereCollider), typeof(SpawnPoint));
		go.layer = TagInfo.LAYER_SPAWN_POINT;
		SpawnPoint sp = Get<SpawnPoint>(go);
		sp.npcIds = new string[] { npcId };
		return sp;
	}

	static void Entrance(string name, Vector3 pos, string targetZone, Vector3 targetPos)
	{
		ZoneEntrance ze = Place<ZoneEntrance>(name, pos, "entrance_" + name);
		ze.targetZoneId = targetZone;
		ze.targetPos = targetPos;
	}

	static void HouseStart()
	{
		Zone("My House", false, start);
		Vector3 p = start;
		// the opening cutscene (CutSceneStartGame): started by its activator when the player stands in it
		Make("PosDefault", p);
		Make("PosTroll", p);
		Make("PosTalk", p + new Vector3(0f, 0f, 2f));
		Make("CutCamSitting", p + new Vector3(1.5f, 1.5f, -1.5f));
		Make("CutCam1", p + new Vector3(-2f, 1.6f, 3f));
		Make("CutCam2", p + new Vector3(0f, 1.6f, 5f));
		Make("CutCam3", p + new Vector3(2f, 1.6f, 3f));
		Make("CutCam4", p + new Vector3(0f, 1.6f, 0.5f));
		Make("IowenPos", p + new Vector3(0f, 0f, 3f));	// where the memory crystal's spirit stands (CutSceneSpeakSpirit)
		Get<AudioSource>(Make("SoundKnock", p, typeof(AudioSource))).clip = Clip("knock");
		Spawn(Ids.roderick, p + new Vector3(0f, 0f, 3.5f));
		GameObject cut = Make("CutSceneStartGame", typeof(CutSceneStartGame));
		cut.SetActive(false);
		GameObject act = Make("CutSceneActivator", p, typeof(BoxCollider), typeof(CutSceneActivator));
		Get<BoxCollider>(act).isTrigger = true;
		Get<BoxCollider>(act).size = new Vector3(3f, 3f, 3f);
		Get<CutSceneActivator>(act).objCutScene = cut;
		// the tips of the first steps (BasicTutorial), once the opening cutscene has been seen
		Make("BasicTutorial", typeof(BasicTutorial));

		// one of each world object, around the player
		Spawn(Ids.hostile, p + new Vector3(20f, 0f, 0f));
		Spawn(Ids.hostile, p + new Vector3(21f, 0f, 2.5f));	// its mate, for the area abilities
		Spawn(Ids.merchant, p + new Vector3(-4f, 0f, 3f));
		LootableChest chest = Place<LootableChest>("Chest", p + new Vector3(2f, 0f, -2f), "HouseStartChest");
		chest.lootId = Ids.loot;
		chest.defaultLockLevel = 1;	// opens with its key (the merchant sells two) or a pick lock
		chest.itemIdKey = "I811_iron_key";
		chest.defaultDisarmLevel = 1;
		chest.trapAbilityId = "A722_trap";
		Entrance("Taryn Ridge", p + new Vector3(0f, 0f, -6f), zone2, Vector3.zero);
		Place<Signpost>("Signpost", p + new Vector3(3f, 0f, 3f), null).signText = "Taryn Ridge, to the east";
		GameObject gateOpen = Make("GateOpen", p + new Vector3(-3.5f, 0f, 10.5f));
		gateOpen.transform.eulerAngles = new Vector3(0f, 90f, 0f);
		Gate gate = Place<Gate>("Gate", p + new Vector3(-4f, 0f, 10f), "HouseStartGate");
		gate.objOpenTransform = gateOpen;
		Place<GateSwitch>("GateSwitch", p + new Vector3(-2f, 0f, 10f), "HouseStartGateSwitch").objGate = gate.gameObject;
		GameObject lift = Make("Lift", p + new Vector3(-12f, 0f, 8f), typeof(BoxCollider), typeof(Persister), typeof(Lift));
		lift.layer = TagInfo.LAYER_LIFT;
		Get<Persister>(lift).persistId = "HouseStartLift";
		Get<Lift>(lift).posEnd = p + new Vector3(-12f, 4f, 8f);
		GameObject doorOpen = Make("SecretDoorOpen", p + new Vector3(-6f, 0f, -1.5f));
		GameObject doorActivate = Make("SecretDoorPassage", p + new Vector3(-6f, 0f, -1f));
		doorActivate.SetActive(false);
		GameObject door = Make("SecretDoor", p + new Vector3(-6f, 0f, 0f), typeof(BoxCollider), typeof(Persister), typeof(SecretDoor));
		Get<Persister>(door).persistId = "HouseStartSecretDoor";
		Get<SecretDoor>(door).objRevealedTransform = doorOpen;
		Get<SecretDoor>(door).objActivate = doorActivate;
		GameObject switched = Make("SecretDoorSwitchOn", p + new Vector3(-6f, 0.2f, 2f));
		SecretDoorSwitch sds = Place<SecretDoorSwitch>("SecretDoorSwitch", p + new Vector3(-6f, 0f, 2f), "HouseStartSecretDoorSwitch");
		sds.objTransformSwitched = switched;
		sds.objSecretDoor = door;
		Place<FishingSpot>("FishingSpot", p + new Vector3(0f, 0f, 8f), null);
		// the quest giver beside the merchant (his own spawn stays in Taryn Ridge), a work table, and a cooking fire by the pond
		Spawn(Ids.sufok, p + new Vector3(-2f, 0f, 5f));
		Place<CraftStation>("Work Table", p + new Vector3(-1.5f, 0f, 2f), null).craftStation = Recipe.CRAFT_STATION_TYPE_WORK_TABLE;
		Place<CraftStation>("Cooking Fire", p + new Vector3(2f, 0f, 7.5f), null).craftStation = Recipe.CRAFT_STATION_TYPE_COOKING_FIRE;
		// a horse on a short track (a horse without one is saved as the player's mount and comes back from the save)
		GameObject trackEnd = Make("HorseTrackEnd", p + new Vector3(4f, 0f, 14f), typeof(TrackNode));
		GameObject track = Make("HorseTrack", p + new Vector3(4f, 0f, 6f), typeof(TrackNode));
		Get<TrackNode>(track).objNextNode = trackEnd;
		GameObject horse = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("models/low/horse"), p + new Vector3(4f, 0f, 4f), Quaternion.identity);
		horse.name = "Horse";
		Get<RidableHorse>(horse).trackStart = track;
		HouseStartWorld(p);
		// move and fight: a floor below the level for the double tap's ray, a ladder against a wall, a pool, the NPCs' path
		GameObject floor = Make("Floor", p + new Vector3(0f, -2f, 0f), typeof(BoxCollider));
		floor.layer = TagInfo.LAYER_TERRAIN_WORLD;
		Get<BoxCollider>(floor).size = new Vector3(120f, 1f, 120f);
		GameObject wall = Make("LadderWall", p + new Vector3(-12f, 3f, -7.2f), typeof(BoxCollider));
		wall.layer = TagInfo.LAYER_TERRAIN_OBJECT;
		Get<BoxCollider>(wall).size = new Vector3(2f, 8f, 0.4f);
		GameObject ladder = Make("Ladder", p + new Vector3(-12f, 3f, -6f), typeof(BoxCollider), typeof(Climbable));
		ladder.transform.eulerAngles = new Vector3(0f, 180f, 0f);
		Get<BoxCollider>(ladder).isTrigger = true;
		Get<BoxCollider>(ladder).size = new Vector3(2f, 8f, 2f);
		GameObject pool = Make("Pool", p + new Vector3(-12f, -0.2f, 6f), typeof(BoxCollider), typeof(DeepWater));
		Get<BoxCollider>(pool).isTrigger = true;
		Get<BoxCollider>(pool).size = new Vector3(6f, 2.4f, 6f);
		Place<FishingSpot>("Pool Fish", p + new Vector3(-14f, 0f, 4f), null);	// within a pole's reach of the swimmer
		Waypoint last = null;
		foreach (Vector3 w in new Vector3[] { new Vector3(1f, 0f, -3f), new Vector3(8f, 0f, -4f), new Vector3(15f, 0f, -4f), new Vector3(20f, 0f, -2f) }) {
			GameObject go = Make("Waypoint", p + w, typeof(Waypoint));
			go.tag = TagInfo.TAG_WAYPOINT;
			if (last != null) last.connections[0] = go;
			last = Get<Waypoint>(go);
		}
		// a second bandit, beyond the wake radius from the start
		Spawn(Ids.hostile, p + new Vector3(-20f, 0f, -40f));
	}

	static void Zone2()
	{
		Vector3 p = Vector3.zero;
		Zone("Taryn Ridge", true, p);
		Entrance("My House", p + new Vector3(0f, 0f, 4f), "HouseStart", start);
		Spawn(Ids.sufok, p + new Vector3(3f, 0f, 3f));
		// the view of the village when the player first comes with Q7 (CutSceneTarynRidge)
		Make("CamTarynRidge", p + new Vector3(-3f, 4f, -6f));
		Activator("CutSceneTarynRidge", typeof(CutSceneTarynRidge), p).conditionQuestActive = "Q7_find_sufok";
		// two bandits on the road north, out of reach until the player walks toward them (EncounterBandits)
		Make("BanditCam1", p + new Vector3(3f, 2f, 16f));
		CutSceneActivator bandits = Activator("EncounterBandits", typeof(EncounterBandits), p + new Vector3(0f, 0f, 20f));
		EncounterBandits enc = (EncounterBandits)bandits.objCutScene.GetComponent(typeof(EncounterBandits));
		enc.encounterId = "ridge_road";
		enc.objSpawns = new GameObject[] { Spawn(Ids.hostile, p + new Vector3(-4f, 0f, 40f)).gameObject, Spawn(Ids.hostile, p + new Vector3(4f, 0f, 40f)).gameObject };
		// time of day (a sun and the ambient light follow the game time), weather and the zone's music
		ZoneInfo zi = (ZoneInfo)UnityEngine.Object.FindObjectOfType(typeof(ZoneInfo));
		zi.zoneMusic = ZoneInfo.BACKGROUND_MUSIC.OUTDOORS;
		zi.enableWeather = true;
		zi.weatherSystemPrefab = Resources.Load("particles/rain") as GameObject;
		zi.weatherDelayTicks = 20;
		zi.weatherDurationTicks = 10;
		Color[] colors = { new Color(0.1f, 0.1f, 0.3f), new Color(0.9f, 0.6f, 0.4f), new Color(1f, 1f, 0.9f), new Color(0.8f, 0.4f, 0.3f) };
		LightCycle sun = Get<LightCycle>(Make("Sun", typeof(Light), typeof(LightCycle)));
		sun.lightColors = colors;
		sun.lightAngles = new Vector3[] { new Vector3(-30f, 0f, 0f), new Vector3(10f, 90f, 0f), new Vector3(80f, 180f, 0f), new Vector3(10f, 270f, 0f) };
		AmbientCycle ambient = Get<AmbientCycle>(Make("Ambient", typeof(AmbientCycle)));
		ambient.lightColors = colors;
		ambient.syncMaterials = new Material[0];
		Zone2World(p);
		OldCamp(p);
	}

	// ---- world jobs: entrances, map, world objects, mounts, fishing ----

	static ZoneEntrance Entrance(string name, Vector3 pos, string targetZone, int lockLevel, string keyItemId)
	{
		ZoneEntrance ze = Place<ZoneEntrance>(name, pos, "entrance_" + name);
		ze.targetZoneId = targetZone;
		ze.lockLevel = lockLevel;
		ze.keyItemId = keyItemId;
		return ze;
	}

	// The zone's map (maps/low/NAME), its MapInfo over a square of the world, and labels in map pixels.
	static void Map(string map, Rect world, string[] labels, Vector2[] positions)
	{
		((ZoneInfo)UnityEngine.Object.FindObjectOfType(typeof(ZoneInfo))).zoneMap = map;
		Get<MapInfo>(Make("MapInfo", typeof(MapInfo))).worldRect = world;
		MapLabels ml = Get<MapLabels>(Make("MapLabels", typeof(MapLabels)));
		ml.labels = labels;
		ml.labelPosition = positions;
	}

	static void HouseStartWorld(Vector3 p)
	{
		Map("housestart", new Rect(p.x - 20f, p.z - 12f, 40f, 40f), new string[] { "Tamsin's stall", "Pond" },
			new Vector2[] { new Vector2(205f, 192f), new Vector2(256f, 256f) });
		LootableChest supplies = Place<LootableChest>("Supplies", p + new Vector3(-2.5f, 0f, -1.5f), "HouseStartSupplies");
		supplies.lootId = "L9_supplies";
		// a cellar (a template zone) behind a locked door, and a path to Taryn Ridge that is barred from 20:00 to 9:00
		ZoneEntrance cellar = Entrance("Old Cellar", p + new Vector3(-3f, 0f, -6f), "Cellar", 1, "I811_iron_key");
		cellar.isTargetTemplate = true;
		cellar.templateZoneName = "Old Cellar";
		ZoneEntrance path = Entrance("Ridge Path", p + new Vector3(3f, 0f, -6f), zone2, 2, null);
		path.targetObjectName = "My House";
		path.hourLocked = 20;
		path.hourUnlocked = 9;
		Place<Signpost>("Signpost2", p + new Vector3(-5f, 0f, -3f), null).signText = "The old cellar. Keep out!";
		GameObject ironOpen = Make("IronGateOpen", p + new Vector3(-8.5f, 0f, 5.5f));
		Gate iron = Place<Gate>("Iron Gate", p + new Vector3(-9f, 0f, 5f), "HouseStartIronGate");
		iron.objOpenTransform = ironOpen;
		iron.lockLevel = 1;
		iron.keyItemId = "I811_iron_key";
		Place<LiftSwitch>("LiftSwitch", p + new Vector3(-11f, 0f, 6f), "HouseStartLiftSwitch").objLift = GameObject.Find("Lift");
		SwingTrap swing = Place<SwingTrap>("SwingTrap", p + new Vector3(12f, 0f, 4f), "HouseStartSwingTrap");
		swing.rotationDown = new Vector3(0f, 0f, 90f);
		swing.swingTime = 2f;
		GameObject ball = Make("BallTrap", p + new Vector3(12f, 3f, -4f), typeof(SphereCollider), typeof(Rigidbody), typeof(Persister), typeof(BallTrap));
		Get<Rigidbody>(ball).isKinematic = true;
		Get<Persister>(ball).persistId = "HouseStartBallTrap";
		// the tripwire below it: the player walking through releases the ball (PhysicsSwitch)
		GameObject wire = Make("Tripwire", p + new Vector3(12f, 0f, -4f), typeof(BoxCollider), typeof(PhysicsSwitch));
		Get<BoxCollider>(wire).isTrigger = true;
		Get<BoxCollider>(wire).size = new Vector3(0.5f, 1f, 3f);
		Get<PhysicsSwitch>(wire).gameObj = ball;
		// a teleporter stone that sends whoever steps on it to the pond
		GameObject tp = Make("Teleporter", p + new Vector3(-8f, 0f, -4f), typeof(BoxCollider), typeof(Teleporter));
		Get<BoxCollider>(tp).isTrigger = true;
		Get<BoxCollider>(tp).size = new Vector3(2f, 2f, 2f);
		Get<Teleporter>(tp).objTarget = Make("TeleportTarget", p + new Vector3(0f, 0f, 5f));
	}

	// The ground, for the code's downward rays (ZoneInfo.getWorldPosition: a target object, a summoned mount).
	static void Ground(Vector3 p)
	{
		GameObject ground = Make("Ground", p + new Vector3(0f, -0.5f, 0f), typeof(BoxCollider));
		ground.layer = TagInfo.LAYER_TERRAIN_WORLD;
		Get<BoxCollider>(ground).size = new Vector3(200f, 1f, 200f);
	}

	static void Zone2World(Vector3 p)
	{
		Ground(p);
		((ZoneInfo)UnityEngine.Object.FindObjectOfType(typeof(ZoneInfo))).mountLevelAllowed = 1;
		Map("contsouth-topdown", new Rect(p.x - 64f, p.z - 64f, 128f, 128f), new string[] { "Sufok's camp" }, new Vector2[] { new Vector2(268f, 268f) });
		Place<FishingSpot>("Ridge Pond", p + new Vector3(-6f, 0f, 6f), null).catchItemIds = new string[] { "I531", "I802_wood" };
		// a shed south of the village, beyond the sight of the lawful (picking its locks is no crime): a chest, a strongbox
		// beyond a pick lock of skill 1, and a door home
		LootableChest shed = Place<LootableChest>("Shed Chest", p + new Vector3(8f, 0f, -20f), "RidgeShedChest");
		shed.lootId = Ids.loot;
		shed.defaultLockLevel = 1;
		LootableChest box = Place<LootableChest>("Strongbox", p + new Vector3(11f, 0f, -20f), "RidgeStrongbox");
		box.lootId = "L10_strongbox";
		box.defaultLockLevel = 3;
		Entrance("Shed Door", p + new Vector3(8f, 0f, -24f), "HouseStart", 2, null).targetPos = start;
	}

	// The template zone behind the Old Cellar door: its name and contents come from the entrance's table.
	static void Cellar()
	{
		Zone("Cellar", false, Vector3.zero);
		Ground(Vector3.zero);
		((ZoneInfo)UnityEngine.Object.FindObjectOfType(typeof(ZoneInfo))).isTemplateZone = true;
		Place<ZoneEntrance>("Way Out", new Vector3(0f, 0f, -3f), "entrance_CellarExit").isTemplateExit = true;
	}

	// A cutscene object (inactive until its activator starts it) and the activator the player walks into.
	static CutSceneActivator Activator(string name, Type cutScene, Vector3 pos)
	{
		GameObject cut = Make(name, cutScene);
		cut.SetActive(false);
		GameObject act = Make(name + "Activator", pos, typeof(BoxCollider), typeof(CutSceneActivator));
		Get<BoxCollider>(act).isTrigger = true;
		Get<BoxCollider>(act).size = new Vector3(3f, 3f, 3f);
		Get<CutSceneActivator>(act).objCutScene = cut;
		return Get<CutSceneActivator>(act);
	}

	// Brannoc the mercenary south of Taryn Ridge (beyond the wake radius from the way in), and the old camp of the
	// journal's quest (Q3): its zone sets the game flag when the player enters; its location flags an NPC that
	// enters (N4_mercenary + "_" + "camp").
	static void OldCamp(Vector3 p)
	{
		Spawn("N4_mercenary", p + new Vector3(0f, 0f, -30f));
		GameObject camp = Make("Old Camp", p + new Vector3(0f, 0f, -42f), typeof(BoxCollider), typeof(GameFlagZone), typeof(LocationMsg));
		Get<BoxCollider>(camp).isTrigger = true;
		Get<BoxCollider>(camp).size = new Vector3(8f, 4f, 8f);
		Get<GameFlagZone>(camp).gameFlag = "gf_old_camp";
		Get<LocationMsg>(camp).locName = "camp";
	}

	/// <summary>Ids of the game data (data/gameData.txt) the zones use.</summary>
	public static class Ids
	{
		public static string roderick = "N5_roderick";
		public static string hostile = "N1_bandit";
		public static string merchant = "N3_merchant";
		public static string sufok = "N2_sufok";
		public static string loot = "L3_chest";
	}
}
