/*
 * Keeps one persistent manager that loads game data once through FileMgr, holds the mode and
 * parameters for the next scene load, and keeps the player's skin and mask textures. LoadGameFull
 * and TransitionToZone set the static mode and their fields before loading the game loader scene.
 */
using UnityEngine;

public class GameDataMgr : MonoBehaviour
{
	public static GameDataMgr instance;
	
	public static int MODE_MAIN_MENU = 1;
	public static int MODE_LOAD_SAVED_GAME = 2;
	public static int MODE_TRANSITION_ZONE = 3;	// transitions from an actual zone
	public static int MODE_CREATE_NEW_GAME = 4;	// creates a new game, from create character or main menu
	public static int MODE_GAME_ACTIVE = 5;

	
	/// <summary>
	/// Static, so its value survives scene loads and is shared by all instances.
	/// </summary>
	public static int mode;	
	public GameDataLoader gameDataLoader;
	bool hasLoadedGameData = false;	
	FileMgr fileMgr;
	
	public Material matGuiAll;
	public Material matGuiBackground;
	public Material matGuiAllDepth;
	
	public string menuCommand;
	public int menuCommandData;
	public int loadGameIndex;
	public bool restoreZoneDataFromFile;

	public string zoneId;
	public Vector3 zonePos;
	public float facing;
	public string targetObjectName;

	public CreateCharacterInfo createCharacterInfo;
	public Texture2D texPlayerSkin;
	public Texture2D texPlayerMask;
	
	/// <summary>
	/// Every instance builds its own FileMgr, but only the first one becomes instance and persists
	/// across scene loads.
	/// </summary>
	void Awake()
	{
		print ("GameDataMgr awake");		
		fileMgr = new FileMgr();			
		
		if (instance == null)
		{				
			DontDestroyOnLoad (this);
			instance = this;						
		}		
		
	}
	
	public bool isGameDataLoaded()
	{
		return hasLoadedGameData;	
	}
	
	/// <summary>
	/// Loads only once; later calls do nothing. When DEVICE_GEN is above 2 it also swaps the GUI
	/// textures, and the depth material shares the main GUI texture.
	/// </summary>
	public void ensureGameDataIsLoaded()
	{
		if (hasLoadedGameData == false)
		{
			gameDataLoader = fileMgr.loadGameData();	
	
			if (PlayerOptions.DEVICE_GEN > 2)
			{
				matGuiAll.mainTexture = Resources.Load ("gui/gui") as Texture2D;				
				matGuiAllDepth.mainTexture = matGuiAll.mainTexture;
				matGuiBackground.mainTexture = Resources.Load ("gui/guiBackground") as Texture2D;				
			}
			
			hasLoadedGameData = true;
		}
	}

	/// <summary>
	/// Reloads the data without changing hasLoadedGameData or the GUI textures.
	/// </summary>
	public void forceGameDataReload()
	{
		print ("Forcing game data reload");
        gameDataLoader = fileMgr.loadGameData();
	}
	
	public void forceGameDataLoadWeb(GuiElement2D elemNotify)
	{
	}
	

	public void LoadGameFull(int index)
	{		
		mode = MODE_LOAD_SAVED_GAME;		
		loadGameIndex = index;
		// Loading a saved game restores zone data from the file, while a zone transition uses the
		// autosave slot with this flag off.
		restoreZoneDataFromFile = true;
		
		Time.timeScale = 1.0f;
		targetObjectName = "";
		Application.LoadLevel(ZoneInfo.ZONE_GAME_LOADER);				
	}

	public void TransitionToZone(string zoneId, Vector3 pos, float facing, string targetObjectName)
	{
		mode = MODE_TRANSITION_ZONE;
		this.zoneId = zoneId;
		this.zonePos = pos;
		this.facing = facing;
		this.targetObjectName = targetObjectName;
		
		loadGameIndex = FileMgr.AUTOSAVE_INDEX;
		restoreZoneDataFromFile = false;
		
		print ("Zoning to " + zoneId + ", Pos: " + pos + ", targetObjectName: " + targetObjectName);		
		Application.LoadLevel(ZoneInfo.ZONE_GAME_LOADER);		
	}
	
	public void loadPlayerMask(string gender, string baseModel)
	{		
		if (texPlayerMask != null)
		{
			texPlayerMask = null;
		}
		
		string maskFile = GameDataLoader.getMaskFilename(gender, baseModel);
		
		print ("Loading player mask: " + maskFile);
		// If the resource is missing or is not a texture, the as cast leaves texPlayerMask null.
		texPlayerMask = Resources.Load (maskFile) as Texture2D;
	}

	public void setPlayerSkin(Texture2D tex)
	{
		texPlayerSkin = tex;
	}
}
