/*
 * Runs a loading scene. Start makes sure the game data manager exists and has loaded its data,
 * fits the background and shows a random quick tip. Update then waits five frames and loads the
 * level chosen by the manager's mode. On devices whose generation is below 3, level names get a
 * low variant.
 */
using UnityEngine;

public class GameLoader : MonoBehaviour 
{
	public GameObject gameDataPrefab;
	private GameObject gameDataObj;
	private GameDataMgr gameDataMgr;
	private int numUpdates;
	
	void Start() 
	{
		gameDataMgr = GameDataMgr.instance;
		// No manager exists when this scene is reached without one, so one is built from the
		// prefab and named GameData.
		if (gameDataMgr == null)
		{
			print("game loader  could not fine game data");
			// we need to instantiate data manually because from other levels the GD is not created
			GameObject obj = (GameObject)Instantiate(gameDataPrefab, Vector3.zero, Quaternion.identity);
			obj.name = "GameData";
			gameDataMgr = (GameDataMgr)obj.GetComponent("GameDataMgr");
		}

		// Sets time to run at normal speed whatever scale the previous scene left.
		Time.timeScale = 1;
		
		gameDataMgr.ensureGameDataIsLoaded();
		numUpdates = 0;

		GameObject objBackground = GameObject.Find("Background");
		GUITexture bgTex = (GUITexture) objBackground.GetComponent(typeof(GUITexture));
		
		// On normal screens the background inset is centered and stretched to fill the whole
		// screen.
		if (!GuiMgr.useLargeScreen()) {
			bgTex.pixelInset = new Rect(-Screen.width * .5f, -Screen.height * .5f, Screen.width, Screen.height);	
		}
		
		
		string guiTextDir = GuiMgr.getGuiTextDir();

		GameObject resPrefab = Resources.Load(guiTextDir + "GuiTextPrefabCenter") as GameObject;
		GameObject objGuiText = Instantiate(resPrefab) as GameObject;
		objGuiText.transform.position = new Vector3(0,1,-10f);
		GUIText guiText = (GUIText) objGuiText.GetComponent(typeof(GUIText));
		
		// The lower bound is 5 and the upper bound is exclusive, so the first five tips are never
		// shown.
		int tipIndex = UnityEngine.Random.Range(5, Tip.ListQuickTips.Count);

		Tip tip = (Tip) Tip.ListQuickTips[tipIndex];
		
		guiText.text  = "Tip: " + tip.name + "\n\n" + tip.tipText.txt;
		
		Vector2 guiPos = new Vector2(Screen.width/2f, -Screen.height/2f);
		guiText.pixelOffset = guiPos;
	}
	
	void Update() 
	{
		// Lets five frames show the loading screen before the level load begins.
		if (numUpdates < 5)
		{
			numUpdates++;
			return;
		}

		if (GameDataMgr.mode == GameDataMgr.MODE_MAIN_MENU)
		{
			if (gameDataMgr.menuCommand == "New")
			{
			} 
			else if (gameDataMgr.menuCommand == "Continue") 
			{
			}
			else if (gameDataMgr.menuCommand == "Load")
			{
			}
		}
		else if (GameDataMgr.mode == GameDataMgr.MODE_LOAD_SAVED_GAME)
		{
			// figure out what level to load
			FileMgr fileMgr = new FileMgr();
			// Only the first two fields are read: the version, which comes first in the stream,
			// and then the zone id that names the level.
			int saveGameNum = gameDataMgr.loadGameIndex;
			
			string filename      = fileMgr.getSaveGameWorldFilename(saveGameNum);
			FileReadStream stream = fileMgr.getLoadGameStream(filename);

			// format of saved games are:
			// gameVersion
			// zoneId
			// ... rest of the actor data
			
			int saveGameVersion = stream.readInt();
			string zoneId = stream.readString();
            stream.close();
			
			gameDataMgr.zoneId = zoneId;
			string levelName = gameDataMgr.zoneId;

			// Lower device generations load a reduced version of the level where one exists.
			if(PlayerOptions.DEVICE_GEN < 3) {
				levelName = getLevelNameLow(levelName);
			}
			
			print("Loading Level: " + levelName);
			Application.LoadLevel(levelName);
		}
		else if (GameDataMgr.mode == GameDataMgr.MODE_TRANSITION_ZONE)
		{
			string levelName = gameDataMgr.zoneId;
			if(PlayerOptions.DEVICE_GEN < 3) {
				levelName = getLevelNameLow(levelName);
			}
			print("Loading Level: " + levelName);
			Application.LoadLevel(levelName);
		}
	}

	/// <summary>
	/// Maps each of the six listed zone names to its name with a Low suffix, e.g. ContNorth to
	/// ContNorthLow; any other name is returned unchanged.
	/// </summary>
	string getLevelNameLow(string baseLevelName) {
		if(baseLevelName == "ContSouthStart") {
			return "ContSouthStartLow";
		}
		if(baseLevelName == "ContSouth") {
			return "ContSouthLow";
		}
		if(baseLevelName == "ContNorth") {
			return "ContNorthLow";
		}
		if(baseLevelName == "CityEast") {
			return "CityEastLow";
		}
		if(baseLevelName == "City1") {
			return "City1Low";
		}
		if(baseLevelName == "ContDesert") {
			return "ContDesertLow";
		}
		
		return baseLevelName;
	}

}
