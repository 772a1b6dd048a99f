using System.Collections;
using System.Collections.Generic;
using UnityEngine;


/// <summary>
///  Controls general settings for the Zone scene.  Should be attached to a GameObject
///  named "ZoneInfo"
/// </summary>
public class ZoneInfo : MonoBehaviour
{
	/// <summary>
	/// The scene object must have exactly this name for lookups by this constant to find it.
	/// </summary>
	public static string ZONE_INFO_OBJECT = "ZoneInfo";
	public static string ZONE_GAME_LOADER = "SceneLoader";
	public static float fov = 45f;
	
	public bool debugMode = false;
	public string zoneName;
	public string zoneMap;
	public bool isOutdoor;		// used to determin when player is in a cave, castle, etc.
	public string skyboxPrefabName;
	public bool enablePlayerTorch;
	public int mountLevelAllowed;
	public Vector3 homePos;			// The location the player should be teleported to when hiting the 'Home' button in the LeftPanelMap GUI.
	
	public bool isTemplateZone;		// Use this flag for templates.  For example, caves that are a level2 entrance to other zones.
									// We put this in the zone first, so we can access common assets from the town (such as p31 models).
	
	public float defaultViewDistance = 75f;
	public float terrainObjectDistance = 100f;
	public float terrainDetailDistance = 30f;
	public float terrainDetailMediumDistance = 60f;
	
	public enum BACKGROUND_MUSIC {VILLAGE, OUTDOORS, CITY, COMBAT, DUNGEON, THEME, NONE, OUTDOORS2, VILLAGE2, OUTDOORS3, OUTDOORS4};
	
	public ZoneInfo.BACKGROUND_MUSIC zoneMusic;
	
	
	/// <summary>
	/// Note that these strings must be in the same order as ZoneInfo.BACKGROUND_MUSIC
	/// </summary>
	private string[] musicPrefabs = new string[] {"village", "outdoors", "city", "combat", "dungeon", "theme", string.Empty, "outdoors2", "village2", "outdoors3", "outdoors4"};
	/// <summary>
	/// Note that these strings must be in the same order as ZoneInfo.BACKGROUND_MUSIC
	/// </summary>
	private string[] musicTracks = new string[] {"melancholyday_30", "simple_lives_full-slow", "return_of_the_knights_full", "ancient_chase_30v1", "silverfall_full", "emperorVictorious", string.Empty, "fairywinds-complete", "Goddess-of-Fate", "boneriders-complete", "warriors-heart-complete"};
	
	
	public Hashtable htTemplate;
	
	public Color zoneClearColor = new Color(0,0,0);

	public bool enableFog;
	public bool autoCalcFog;
	public float fogValue;

	public Color colorUnderwater = new Color(0, 0, 0.3f);
	public bool isPlayerUnderwater;
	
	public bool enableWeather; // creates dynamic weather instead of statically placed weather prefab
	public bool weatherStartImmediately;
	
	public GameObject weatherSystemPrefab;
	public int weatherDelayTicks = 120;
	public int weatherDurationTicks = 60;
	
	private GameObject weather;
	private int ticksNextWeatherChange;
	
	private ArrayList listWaterListener;
	
	private GameDataLoader gameData;
	
	private float currentNameAlpha;
	private GUIText textName;
	
	private Camera camActorModelTerrainObject;
	private Camera camGUIText;
	private Camera camSky;
	
	public PathMgr pathMgr;
	
	private float viewDistFactor = 1f;
	
	private ActorPlayer player;
	
	private int musicChangeDelayTicks;
	
	private MapInfo mapInfo;
	
	private float targetFogDensity;
	
	public ZoneMusicMgr zoneMusicMgr;
	
	public bool gen2SpawnAll;
	
	private void Awake()
	{
		if (!Application.isEditor) {
			debugMode = false;
		}

		listWaterListener = new ArrayList();
		
		// Created in Awake so that listeners can register before PreLoadGame or the first tick
		// runs.
		listGameTimeListeners = new List<GameTimeListener>();
		
		// Awake scales each distance once. Older devices get 0.6 and newer ones 1.6, so the
		// default view of 75 becomes 45 or 120. terrainDetailDistance is never scaled.
		if (PlayerOptions.DEVICE_GEN < 3) {
			defaultViewDistance *= 0.6f;
			terrainObjectDistance *= 0.6f;
			terrainDetailMediumDistance *= 0.6f;
		} else {
			if (GuiMgr.useLargeScreen()) {
				defaultViewDistance *= 1.6f;
				terrainObjectDistance *= 1.6f;
				terrainDetailMediumDistance *= 1.6f;
			} else {
				defaultViewDistance *= 1.6f;
				terrainObjectDistance *= 1.6f;
				terrainDetailMediumDistance *= 1.6f;
			}
		}
	}
	
	// Use this for initialization
	// Do not put any code in start
	void Start ()
	{
		
	}
	
	/// <summary>
	/// Returns the zone id based on the current scene being used.
	/// </summary>
	public string getZoneId()
	{
		return GameDataMgr.instance.zoneId;
	}
	
	public bool hasWorldMap()
	{
		if (zoneMap == null || zoneMap == string.Empty) {
			return false;
		}
		return true;
	}
	
	public string getWorldMapName()
	{
		return zoneMap;
	}
	
	/// <summary>
	/// Called from SceneLoader when Loading Level is done.
	/// </summary>
	public void PreLoadGame()
	{
		
		// Gravity is reset on every zone load, so a change made in an earlier zone does not carry
		// over.
		Physics.gravity = new Vector3(0, -9.8f, 0);
		
		gameData = StateMgr.instance.gameData;
		
		player = StateMgr.instance.getPlayer();
		
		GameObject camActorModel  = GameObject.Find("CameraActorModelTerrainObject");
		if(camActorModel != null)
		{
			camActorModelTerrainObject  = camActorModel.camera;
		}
		
		GameObject guiCameraT  = GameObject.Find("GuiCameraText");
		camGUIText  = guiCameraT.camera;
		
		float nearClip = 0.3f;
		// This reads the distance after Awake has scaled it, so Awake must run before PreLoadGame.
		float farClip = defaultViewDistance;
	
		listCameraSettings = new ArrayList();
		
		// Add Default
		camSettingsDefault = new CameraSettings("Default", Camera.main, -1);
		
		camSettingsDefault.bgColorDefault = zoneClearColor;
		camSettingsDefault.enableFog = enableFog;
		camSettingsDefault.fogValue = fogValue;
		camSettingsDefault.nearClip = nearClip;
		camSettingsDefault.farClip = farClip;
		
		// This must come after camGUIText and the settings list are set up, because applying
		// settings writes the clip planes of camGUIText.
		addCameraSettings(camSettingsDefault);
		
		// Water
		camSettingsWater = new CameraSettings("Water", Camera.main, 5);
		camSettingsWater.bgColorDefault = colorUnderwater;
		camSettingsWater.enableFog = true;
		camSettingsWater.fogValue = 0.05f;
		camSettingsWater.nearClip = nearClip;
		camSettingsWater.farClip = farClip;
		
		// Weather
		// Add from RenderConfig
		
		if (hasWorldMap()) {
			StateMgr.instance.getGuiOverlayGame().lastWorldMap = getWorldMapName();
		}
		
		// Initialize Storekit Nodes for testing
		Instantiate(Resources.Load ("StoreKitManager") as GameObject);
		Instantiate(Resources.Load ("StoreKitEventListener") as GameObject);
		Debug.Log ("preloadgame ZoneInfo");
	}
	
	public void onFirstFrame()
	{
		// Call GameTime Listener to set game time
		float normTime = StateMgr.getPercentDay(StateMgr.instance.gameTick);
		foreach(GameTimeListener gtl in listGameTimeListeners)
		{
			gtl.onGameTime(normTime);
		}
	}
	
	private List<GameTimeListener> listGameTimeListeners;
	public void addGameTimeListener(GameTimeListener listener)
	{
		listGameTimeListeners.Add(listener);
	}
		
	private ArrayList listCameraSettings; 
	private CameraSettings currentCamSettings;
	private CameraSettings camSettingsDefault;
	private CameraSettings camSettingsWater;
	private CameraSettings camSettingsWeather;
	public void addCameraSettings(CameraSettings camSettings)
	{
		// Contains stops duplicates, so repeated underwater calls leave a single entry, and one
		// Remove clears it.
		if (!listCameraSettings.Contains(camSettings)) {
			listCameraSettings.Add(camSettings);
		}
		
		// Only entry 0 after the sort is applied. Which entry that is depends on how
		// CameraSettings compares, with Default given -1 and Water given 5.
		listCameraSettings.Sort();
		
		applyCameraSettings();
	}
	
	public void removeCameraSettings(CameraSettings camSettings)
	{
		listCameraSettings.Remove(camSettings);
		
		listCameraSettings.Sort();
		
		applyCameraSettings();
	}
	
	public void applyCameraSettings()
	{
		if (listCameraSettings.Count > 0) {
			CameraSettings camSettings = (CameraSettings)listCameraSettings[0];
			// The unapply message goes out only when the winning entry changes. ApplySettings and
			// the apply message run on every call.
			if (camSettings != currentCamSettings) {// If same dont go through this
				// Restore previous camSettings
				if (currentCamSettings != null) {
					if(currentCamSettings.objNotify != null) {
						currentCamSettings.objNotify.SendMessage(CameraSettings.MSG_UNAPPLY, SendMessageOptions.DontRequireReceiver);
					}
				}
			}
			camSettings.ApplySettings();
			
			// Notify
			if (camSettings.objNotify != null) {
				camSettings.objNotify.SendMessage(CameraSettings.MSG_APPLY, SendMessageOptions.DontRequireReceiver);
			}
			
			currentCamSettings = camSettings;
		}
		
		// Handle Lightmapped Water
		if (camActorModelTerrainObject != null) {
			// The clip planes are copied after the settings are applied, so these cameras match
			// whichever settings won.
			camActorModelTerrainObject.nearClipPlane = Camera.main.nearClipPlane;
			camActorModelTerrainObject.farClipPlane = Camera.main.farClipPlane;
		}
		camGUIText.nearClipPlane = Camera.main.nearClipPlane;
		camGUIText.farClipPlane = Camera.main.farClipPlane;
	}

	/// <summary>
	/// Adds the water listener.
	/// </summary>
	/// <param name='wl'>
	/// Wl.  The listener must be an Actor for now
	/// </param>
	public void AddWaterListener (WaterListener wl)
	{
		listWaterListener.Add(wl);
	}
	public void onHideGameGUI()
	{
		if(camActorModelTerrainObject != null) {
			camActorModelTerrainObject.enabled = false;
		}
		
		if(camSky != null) {
			camSky.enabled = false;
		}
	}
	
	public void onShowGameGUI()
	{
		if(camActorModelTerrainObject != null) {
			camActorModelTerrainObject.enabled = true;
		}
		
		if(camSky != null) {
			camSky.enabled = true;
		}
	}
	
	public bool preSpawn()
	{
		
		// Returns true on device generation 3 and up, or when gen2SpawnAll is set.
		if (PlayerOptions.DEVICE_GEN > 2 || gen2SpawnAll) {
			return true;
		}
		return false;
	}
	
	private void PostLoadGame()
	{
		
		// A template zone takes its displayed name from its data table. In debugMode the table is
		// empty, so zoneName keeps its inspector value and template ids read as null.
		if (isTemplateZone) {
			// run template
			if (debugMode) {
				htTemplate = new Hashtable();// this is just placeholder data for testing in editor
			} else {
				htTemplate = StateMgr.instance.dataMgr.getDataTable(ZoneEntrance.getDataTableId(getZoneId())).htData;
				zoneName = (string)htTemplate[ZoneEntrance.TEMPLATE_TARGET_ZONE_NAME];
			}
		}
		
		// SHould be removed once all zones have a distance set
		CameraSmooth camSmooth = (CameraSmooth)Camera.main.GetComponent(typeof(CameraSmooth));
		if (isOutdoor) {
			camSmooth.distance = 4f;
		} else {
			camSmooth.distance = 3.5f;
		}
		
		GuiOverlayGame.createOverlayMessage(zoneName);
		
		pathMgr = new PathMgr();
		
		
		// Use Zone Music from Zone Info unless player prefs says no music.
		if (zoneMusic != BACKGROUND_MUSIC.NONE) {
			// see if user has music enabled
			if (PlayerOptions.optionMusic.getValue() != PlayerOptions.OPTION_OFF) {
				// The enum value is used as an index into musicPrefabs, so NONE (6) maps to the
				// empty entry. A new enum value needs a matching entry at the same position in
				// both arrays.
				string prefabPath = getMusicPrefabPath(zoneMusic);
				GameObject objMusic = Instantiate(Resources.Load (prefabPath)) as GameObject;

				// this should attach a ZoneMusicMgr on the prefab
				zoneMusicMgr = (ZoneMusicMgr)objMusic.GetComponent(typeof(ZoneMusicMgr));
			} else {
				
			}
		} else {
			// do nothing there is no music for this zone.
		}
		
		if (enableWeather) {
			if (weatherStartImmediately) {
				createWeatherSystem();
			} else {
				// Int Random.Range excludes the upper bound, so a delay of 120 gives 60 to 239
				// ticks.
				ticksNextWeatherChange = Random.Range(weatherDelayTicks/2, weatherDelayTicks*2);
			}
		}
		
		configureSkybox();
		
	}
	
	/// <summary>
	/// Gets the music prefab path.
	/// </summary>
	/// <returns>
	/// The music prefab path.
	/// </returns>
	/// <param name='musicId'>
	/// Music identifier. Must match prefab names.
	/// </param>
	private string getMusicPrefabPath(ZoneInfo.BACKGROUND_MUSIC musicId)
	{
		string rtn = "music/";
		return rtn + musicPrefabs[(int)musicId];
	}
	
	private string getMusicTrackPath(ZoneInfo.BACKGROUND_MUSIC musicId)
	{
		string rtn = "music/";
		return rtn + musicTracks[(int)musicId];
	}
	
	/// <summary>
	/// Skybox prefab must be in path Resources/SkyBox/
	/// </summary>
	private void configureSkybox()
	{
		if (skyboxPrefabName == null || skyboxPrefabName == string.Empty) {
			return;
		}
		
		GameObject objSkybox = null;
		// Low sky detail always loads the simple dome, but only if skyboxPrefabName is set,
		// because of the early return above.
		if (PlayerOptions.optionSkyDetail.getValue() == PlayerOptions.OPTION_LOW) {
			objSkybox = Resources.Load ("sky/skyDomeSimple") as GameObject;
		} else {
			objSkybox = Resources.Load ("sky/" + skyboxPrefabName) as GameObject;
		}
		
		if (objSkybox == null) {
			print ("Skybox prefab is null: " + skyboxPrefabName );
			return;
		}
		// The sky is placed at y 10000. Its child camera is kept so that hiding and showing the
		// GUI can toggle it.
		GameObject objSky = (GameObject)Instantiate(objSkybox, new Vector3(0, 10000, 0), Quaternion.identity);
		
		camSky = (Camera)objSky.GetComponentInChildren(typeof(Camera));
		
		if (PlayerOptions.optionSkyDetail.getValue() == PlayerOptions.OPTION_MEDIUM) {
			// Hide Clouds in skydome
			GameObject obj = GameObject.Find("SkydomeClouds");
			if (obj != null) {
				obj.active = false;
			}
		}
	}
	
	public void onPlayerUnderWater()
	{
		isPlayerUnderwater = true;
		
		addCameraSettings(camSettingsWater);
		
		// call all water listeners
		foreach(WaterListener wl in listWaterListener)
		{
			wl.onCameraUnderwater();
		}
	}

	public void onPlayerAboveWater()
	{
		isPlayerUnderwater = false;
		
		removeCameraSettings(camSettingsWater);
		
		// call all water listeners
		foreach(WaterListener wl in listWaterListener)
		{
			wl.onCameraAboveWater();
		}
	}
	
	public void onTick()
	{
		if (enableWeather) {
			// The weather countdown pauses while the player is underwater.
			if (!isPlayerUnderwater) {
				ticksNextWeatherChange--;
				// The change happens when the count drops below zero, so a duration of 60 lasts 61
				// ticks.
				if (ticksNextWeatherChange < 0) {
					updateWeather();
				}
			}
		} else {
			// this zone doesn't have weather, kill last weather system
			if (weather != null) {
				destroyWeatherSystem();
			}
			
		}
		
		// allow music to change based on encounters
		if (zoneMusicMgr != null) {
			zoneMusicMgr.updateMusic();
		}
		
		// Call GameTime Listener to set game time
		float normTime = StateMgr.getPercentDay(StateMgr.instance.gameTick);
		foreach(GameTimeListener gtl in listGameTimeListeners)
		{
			gtl.onGameTime(normTime);
		}
	}
	
	private void createWeatherSystem()
	{
		if(weatherSystemPrefab == null)
		{
			return;
		}
		
		weather = (GameObject)Instantiate(weatherSystemPrefab, Vector3.zero, Quaternion.identity);
		weather.name = "weather";
		// Weather is parented to the main camera at an offset of (0,4,4), so it follows the view.
		weather.transform.parent = Camera.main.transform;
		weather.transform.localPosition = new Vector3(0, 4, 4);
		weather.transform.localRotation = Quaternion.identity;
		
		// Creating weather sets the duration and destroying it sets the delay, so updateWeather
		// alternates between the two.
		ticksNextWeatherChange = weatherDurationTicks;
		
		RenderConfig rc = (RenderConfig)weather.GetComponent(typeof(RenderConfig));
		if (rc != null) {
			addCameraSettings(rc.getCameraSettings());
		}
	}
	
	public void updateWeather()
	{
		if(weather != null)
		{
			destroyWeatherSystem();
			ticksNextWeatherChange = Random.Range(weatherDelayTicks/2, weatherDelayTicks*2);
		}
		else
		{
			createWeatherSystem();
		}
	}
	
	private void destroyWeatherSystem()
	{
		if(weather == null)
		{
			return;
		}
		
		Component[] particleEmitters = weather.GetComponentsInChildren(typeof(ParticleEmitter));
	    for (int i = 0; i < particleEmitters.Length; i++)
    	{
			ParticleEmitter particleEmitter = (ParticleEmitter)particleEmitters[i];
			// Emission stops now and the object is destroyed after 3 seconds, so particles already
			// emitted can finish.
			particleEmitter.emit = false;
    	}
		
		RenderConfig rc = (RenderConfig)weather.GetComponent(typeof(RenderConfig));
		if (rc != null) {
			removeCameraSettings(rc.getCameraSettings());
		}
		
		Destroy(weather, 3);
	}
	
	public string getTemplateChestId(LootableChest.TEMPLATE_CHEST_TAG t)
	{
		// htTemplate is filled only by PostLoadGame in a template zone. A missing key returns null
		// from the Hashtable. Unknown tags fall back to CHEST1.
		if (t == LootableChest.TEMPLATE_CHEST_TAG.CHEST1) {
			return (string)htTemplate[ZoneEntrance.TEMPLATE_CHEST1];
		} else if (t == LootableChest.TEMPLATE_CHEST_TAG.CHEST2) {
			return (string)htTemplate[ZoneEntrance.TEMPLATE_CHEST2];
		} else if (t == LootableChest.TEMPLATE_CHEST_TAG.CHEST3) {
			return (string)htTemplate[ZoneEntrance.TEMPLATE_CHEST3];
		} else if (t == LootableChest.TEMPLATE_CHEST_TAG.CHEST4) {
			return (string)htTemplate[ZoneEntrance.TEMPLATE_CHEST4];
		} else {
			// default to first chest
			return (string)htTemplate[ZoneEntrance.TEMPLATE_CHEST1];
		}
	}
	
	// Get the templated npc id
	
	public string getTemplateNpcId(SpawnPoint.TEMPLATE_NPC_TAG t)
	{
		// Unknown tags fall back to NPC1. A missing key returns null.
		if (t == SpawnPoint.TEMPLATE_NPC_TAG.NPC1) {
			return (string)htTemplate[ZoneEntrance.TEMPLATE_NPC1];
		} else if (t == SpawnPoint.TEMPLATE_NPC_TAG.NPC2) {
			return (string)htTemplate[ZoneEntrance.TEMPLATE_NPC2];
		} else if (t == SpawnPoint.TEMPLATE_NPC_TAG.NPC3) {
			return (string)htTemplate[ZoneEntrance.TEMPLATE_NPC3];
		} else if (t == SpawnPoint.TEMPLATE_NPC_TAG.NPC4) {
			return (string)htTemplate[ZoneEntrance.TEMPLATE_NPC4];
		} else {
			// default to first 
			return (string)htTemplate[ZoneEntrance.TEMPLATE_NPC1];
		}
	}
	
	/// <summary>
	/// Determines whether our Dynamic Weather system is currently playing in this Zone
	/// </summary>
	/// <returns>
	/// <c>true</c> if this instance is weather active; otherwise, <c>false</c>.
	/// </returns>
	public bool isWeatherActive()
	{
		if (weather != null) {
			return true;
		}
		
		return false;
	}
	
	public bool findMapInfo()
	{
		// The result is cached. The map lookups below return zero until this has found a MapInfo.
		if (mapInfo != null) {
			return true;
		}
		
		mapInfo = (MapInfo)GameObject.FindObjectOfType(typeof(MapInfo));
		if (mapInfo == null) {
			return false;
		}
		return true;
	}
	
	public Vector2 getMapCoordinates(Vector3 worldPos)
	{
		if(mapInfo == null)
		{
			// Vector3.zero converts to Vector2.zero.
			return Vector3.zero;
		}
		
		return mapInfo.getMapCoordinates(worldPos);
	}
	
	public float getMapDirection(Vector3 angles)
	{
		if (mapInfo == null) {
			return 0f;
		}
		
		return mapInfo.getMapDirection(angles);
	}
	
	/// <summary>
	/// Gets the world position based on the x,z position given.
	/// </summary>
	/// <returns>
	/// The world position.
	/// </returns>
	/// <param name='pos'>
	/// Pos.
	/// </param>
	public bool getWorldPosition(Vector3 pos, out Vector3 hitPos)
	{
		// raise y to 2 so we can start the raycast below
		RaycastHit hit;
		Vector3 newPoint = pos;
		// The ray starts 2 units above pos and reaches 100, so it finds ground from 2 above to 98
		// below pos.y. The hit is lifted 0.1.
		newPoint.y = newPoint.y + 2f;
		Ray ray = new Ray(newPoint, new Vector3(0, -1, 0));
		
		if (Physics.Raycast(ray, out hit, 100f, ActorPlayer.worldObjectLayerMask)) {
			hitPos = hit.point;
			hitPos.y += 0.1f;
			return true;
		} else {
			hitPos = Vector3.zero;
			return false;
		}
	}
	
	/// <summary>
	/// Sets the world position.  This will raycast against the world to see if it collides with any terreain
	/// or other world objects.  Uses the ActorPlayer world object layer mask.
	/// </summary>
	/// <param name='targetWorldPos'>
	/// The world position to move the active item to
	/// </param>
	/// <param name='t'>
	/// the transform to update with the new world position
	/// </param>
	/// <param name='cc'>
	/// The Character Controller that is assigned to one of the items in the transfor hierarchy.
	/// </param>
	public void setWorldPositionWithController(Vector3 targetWorldPos, Transform t, CharacterController cc)
	{
		if (cc == null) {
			return;
		}
		Vector3 newPoint = targetWorldPos;
		// The ray goes through the controller's center. The offset is removed afterwards, so the
		// transform keeps its offset from the capsule.
		newPoint.x += cc.center.x;
		newPoint.z += cc.center.z;
		
		RaycastHit hit;
		
		Vector3 dir = newPoint;
		dir.y += 4f;
		Ray ray = new Ray(dir, new Vector3(0, -1, 0));
		if (Physics.Raycast(ray, out hit, 100f, ActorPlayer.worldObjectLayerMask)) {
			Vector3 worldPos = hit.point;
			
			// This puts the capsule bottom 0.07 above the ground. For example, with center.y 1 and
			// height 2, the y is hit plus 0.07.
			worldPos.y += cc.center.y + 0.07f - cc.height * 0.5f;
			worldPos.x -= cc.center.x;
			worldPos.z -= cc.center.z;
			t.position = worldPos;
		}
	}
	
	public Vector3 getWorldPositionWithController(Vector3 targetWorldPos, Transform t, CharacterController cc)
	{
		Vector3 newPoint = targetWorldPos;
		newPoint.x += cc.center.x;
		newPoint.z += cc.center.z;
		
		RaycastHit hit;
		
		Vector3 dir = newPoint;
		// This differs from the setter: it starts 2 units up, adds center.y + 0.1 without
		// subtracting half the height, and returns the current position on a miss.
		dir.y += 2f;
		Ray ray = new Ray(dir, new Vector3(0, -1, 0));
		if (Physics.Raycast(ray, out hit, 100f, ActorPlayer.worldObjectLayerMask)) {
			Vector3 worldPos = hit.point;
			worldPos.y += cc.center.y + 0.1f;
			print("getWorldPositionWithController Hit: " + hit.transform.gameObject.name);
			worldPos.x -= cc.center.x;
			worldPos.z -= cc.center.z;
			return worldPos;
		}
		return t.position;
	}
}
