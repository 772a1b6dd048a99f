/*
 * Shows the same loading screen as the game loader, with the manager check, the background fit and
 * a centered text element left blank, then loads the PalaceBedroomIntro scene. Start prepares the
 * screen and the game data, and Update waits five frames before the load.
 */
using UnityEngine;

public class IntroLoader : MonoBehaviour 
{
	public GameObject gameDataPrefab;
	private GameObject gameDataObj;
	private GameDataMgr gameDataMgr;
	private int numUpdates;
	
	void Start() 
	{
		gameDataMgr = GameDataMgr.instance;
		// Builds the manager from the prefab when the scene is entered without one.
		if (gameDataMgr == null)
		{
			print("game loader  could not fine game data");
			// we need to instantiate data manually because from other levels the GD is not created
			GameObject obj = (GameObject)Instantiate(gameDataPrefab, Vector3.zero, Quaternion.identity);
			obj.name = "GameData";
			gameDataMgr = (GameDataMgr)obj.GetComponent("GameDataMgr");
		}

		Time.timeScale = 1;
		
		gameDataMgr.ensureGameDataIsLoaded();
		numUpdates = 0;

		GameObject objBackground = GameObject.Find("Background");
		GUITexture bgTex = (GUITexture) objBackground.GetComponent(typeof(GUITexture));
		
		if (!GuiMgr.useLargeScreen()) {
			bgTex.pixelInset = new Rect(-Screen.width * .5f, -Screen.height * .5f, Screen.width, Screen.height);	
		}

		string guiTextDir = GuiMgr.getGuiTextDir();

		GameObject resPrefab = Resources.Load(guiTextDir + "GuiTextPrefabCenter") as GameObject;
		GameObject objGuiText = Instantiate(resPrefab) as GameObject;
		objGuiText.transform.position = new Vector3(0,1,-10f);
		GUIText guiText = (GUIText) objGuiText.GetComponent(typeof(GUIText));
		
		guiText.text = "";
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

		Application.LoadLevel("PalaceBedroomIntro");
	}

}
