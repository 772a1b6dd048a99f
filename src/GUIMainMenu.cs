/*
 * Runs the main menu scene. Awake loads player options and sets up input. Start makes sure game
 * data exists, picks the background for the screen size, routes touches to a menu handler and adds
 * a Cloud Storage button. Starting a new game fades to black and loads character creation after a
 * delay. Register, download and upload each hide the status button, run a coroutine of WWW
 * requests to the store endpoint, then call a completion method that writes a message into the
 * stored notify element and shows the status button again.
 */
using UnityEngine;
using System.Collections;
using Prime31;
using System.IO;
using System.Collections.Generic;

public class GUIMainMenu : MonoBehaviour 
{
	private GameDataMgr gameDataMgr;
    private Transform tCam;
	private int state = 0;
	/// <summary>
	/// Sent as the "key" value in every request and in the upload form.
	/// </summary>
	public static string gameId = "[GAME_ID]";
	private static string baseUrl = "https://game-store.example/store";
    private string confirmMode = "";

	public InputHandler inputHandler;
	private SimpleGuiTouchHandler simpleHandler;

	/// <summary>
	/// Start reads this flag once and clears it, then opens the common and controls option groups
	/// instead of the main group.
	/// </summary>
	public static bool jumpToOptions = false;
	/// <summary>
	/// Set by each cloud operation before its request starts. The completion methods write into
	/// whichever element was stored last.
	/// </summary>
	private GuiElement2D elemNotify = null;
	private MainMenuHandler handler;

	public GameObject gameDataPrefab;
	/// <summary>
	/// Static, so the flag set in onGameCenterFail outlives this component.
	/// </summary>
	public static bool gameCenterFailed = false;

	public string playerId;
	public string pin;
	
	private void Awake () 
	{
		StateMgr.debugMode = false;
        //set up options
		PlayerOptions.LoadOptions();
		PlayerOptions.ApplyOptionsMenu();
		// Must run after LoadOptions, because the music volume comes from the loaded options.
		audio.volume = PlayerOptions.optionMusicVolume;

		playerId = "[email]";
		pin = "[PIN]";

        InputHandler.init();
	}


	// Use this for initialization
	void Start () 
	{
        tCam = Camera.main.transform;
		Time.timeScale = 1.0f;

		gameDataMgr = GameDataMgr.instance;
		// When no GameDataMgr instance exists yet, the prefab is instantiated and its GameDataMgr
		// component is used instead.
		if (gameDataMgr == null)
		{
			print ("state mgr could not fine game data");
			GameObject o = (GameObject)Instantiate(gameDataPrefab, Vector3.zero, Quaternion.identity);
			o.name = "GameData";
			gameDataMgr = (GameDataMgr) o.GetComponent("GameDataMgr");
		}
		gameDataMgr.ensureGameDataIsLoaded();

		GuiMgr.instance.PreLoadGame();

		// Exactly one of the two background objects stays active; the large one is chosen when
		// GuiMgr reports a large screen.
		if (GuiMgr.useLargeScreen())
		{
			GameObject.Find("Background").active = false;
			GameObject.Find("BackgroundLarge").active = true;
		}
		else
		{
			GameObject.Find("Background").active = true;
			GameObject.Find("BackgroundLarge").active = false;
		}

		// register the simple touch handler
		simpleHandler = new SimpleGuiTouchHandler();
		inputHandler = new InputHandler();
		// Touches reach SimpleGuiTouchHandler.ProcessTouch through inputHandler, which Update and
		// OnGUI drive every frame.
		inputHandler.myTouchHandler = this.simpleHandler.ProcessTouch;

		// create the menu handler
		this.handler = new MainMenuHandler(this);
		// The button is added to the main layout group's element list, and onGameCenterFail
		// removes it from that same list.
		handler.elemCloudStorage = GuiMgr.instance.CreateSpriteLabelButton(MainMenuHandler.GROUP_MAIN, "Cloud Storage", Vector2.zero, TagInfo.LAYER_GUI_TEXT_TOP, GuiMgr.BUTTON_LARGE);
		handler.elemCloudStorage.SetData("Cloud");
		handler.elemCloudStorage.handler = handler;
		handler.groupMain.layoutGroup.addElement(handler.elemCloudStorage);
		GuiMgr.instance.ShowOnlyGroup(MainMenuHandler.GROUP_MAIN);

		if (jumpToOptions)
		{
			jumpToOptions = false;
			GuiMgr.instance.ShowOnlyGroup(MainMenuHandler.GROUP_OPTIONS_COMMON);
			GuiMgr.instance.ShowGroup(MainMenuHandler.GROUP_OPTIONS_CONTROLS);
		}
    }
	/// <summary>
	/// Takes the cloud button out of the layout list before hiding it.
	/// </summary>
	public void onGameCenterFail()
	{
		gameCenterFailed = true;
		handler.groupMain.layoutGroup.listElements.Remove(handler.elemCloudStorage);
		handler.elemCloudStorage.Hide();
	}

    void Update()
    {
        // IsInvoking is true only between StartNew and LoadNew. In that window input is ignored
        // and the camera moves along its forward axis at one unit per second.
        if (!IsInvoking()) {
            inputHandler.onUpdate();
            // Escape always returns to the main group alone.
            if (Input.GetKeyDown(KeyCode.Escape)) {
                GuiMgr.instance.ShowOnlyGroup(MainMenuHandler.GROUP_MAIN);
            }
        }
        else {
            tCam.position += tCam.forward * Time.deltaTime;
        }
    }
	void OnGUI()
	{
		inputHandler.onGuiUpdate();
	}
	public void StartNew () 
	{
		// The 2.5 second delay is longer than the 2.3 second fade, so the screen is already black
		// when the level loads.
		Invoke ("LoadNew", 2.5f);
		
		GameObject cam = (GameObject)Instantiate (Resources.Load ("misc/CamFadeToBlack"));
		MaterialFade f = (MaterialFade)cam.GetComponent(typeof(MaterialFade));
		f.fadeTime = 2.3f;
		f.fadeIn = true;
		f.destroyWhenDone = false;

		// Hiding every group keeps menu buttons from being pressed during the fade.
		GuiMgr.instance.HideAllGroups();
	}
	public void LoadNew ()
	{
		//skip chacacter select for new game
		Application.LoadLevel ("CreateCharacter1");
	}
	
	string encodeEmail (string email) 
	{
		string s = email.ToLower();
		s = s.Replace ("@", "%40");
		return s;
	}

    public void registerCloud(GuiElement2D elemNotify) 
	{
		// save elemNotify so we can update the message as soon as we get the response
		this.elemNotify = elemNotify;
		handler.elemStatusButton.Hide();

		// The only check is for an '@'. If it is missing, the method fails at once without a
		// request, and registerComplete still shows the status button again.
		if (!playerId.Contains("@"))
		{
			registerComplete(false, "Invalid Email Address");
			return;
		}
		StartCoroutine(CoCloudRegister(elemNotify));
	}

	public IEnumerator CoCloudRegister(GuiElement2D elemNotify) 
	{
		print("sending registration info: " + playerId);
		string url = baseUrl + "?action=register&name=" + encodeEmail(playerId) + "&key=" + gameId;
		print ("register url: " + url);
		WWW www = new WWW (url);
		yield return www;
		
		print ("Parsing www bytes");

		bool success = false;
		string result = string.Empty;
		
		// check for www errors
		if (www.error != null) 
		{
			success = false;
			result = www.error;
		}
		else if (www.text == "OK")
		{
			success = true;
			result = "OK";
		}
		else
		{
			print ("register complete result: " + result);
			print ("register www.text: " + www.text);
			result = "Error";
			success = false;
		}

		// notify that we are done
		registerComplete(success, result);
	}
	/// <summary>
	/// The result string is only printed; the notify element gets fixed text.
	/// </summary>
	private void registerComplete(bool success, string result)
	{
		print ("register complete result: " + result);

		if (success)
		{
			if (elemNotify != null)
			{
				elemNotify.SetText("Registration Submitted.");
			}
		}
		else
		{
			if (elemNotify != null)
			{
				elemNotify.SetText("Registration Failed");
			}
		}

		handler.elemStatusButton.Show();
	}
    public void downloadFromCloud(GuiElement2D elemNotify) 
	{
		this.elemNotify = elemNotify;
		handler.elemStatusButton.Hide();
		StartCoroutine(CoDownloadFromCloud(elemNotify));
	}

	public void onPlayerFailedAuthenticate( string s )
	{
		onGameCenterFail();
	}
	
	/// <summary>
	/// Makes up to three requests in sequence: the player bytes, the world bytes, then a verify
	/// request carrying both byte counts. Save files are written only when the verify request
	/// returns "OK".
	/// </summary>
	public IEnumerator CoDownloadFromCloud(GuiElement2D elemNotify) 
	{
		// First download the player data
		string url = baseUrl + "?action=retrievePlayer&key=" + gameId + "&name=" + encodeEmail(playerId) + "&pin=" + pin;
		WWW www = new WWW (url);
		yield return www;
		
		print ("Parsing www bytes");

		MemoryStream msPlayer = null;
		int playerLen = -1;
		int worldLen = -1;
		bool success = false;
		string result = string.Empty;
		
		// check for www errors
		if (www.error != null) 
		{
			success = false;
			result = www.error;
			downloadComplete(success, result);
		}
		else if (www.text == "Error")
		{
			success = false;
			result = "Error";
			downloadComplete(success, result);
		}
		else
		{
			// save to memory stream
			msPlayer = new MemoryStream(www.bytes);
			// This byte count is sent as sizePlayer in the verify request.
			playerLen = www.bytes.Length;
			success = true;
		}



		// download world if successfullt download the player
		MemoryStream msWorld = null;
		if (success)
		{
			url = baseUrl + "?action=retrieveWorld&key=" + gameId + "&name=" + encodeEmail(playerId) + "&pin=" + pin;
			
			www = new WWW (url);
			yield return www;
			
			print ("Parsing www bytes");

			// check for www errors
			if (www.error != null) 
			{
				success = false;
				result = www.error;
			}
			else if (www.text == "Error")
			{
				success = false;
				result = "Error";
				downloadComplete(success, result);
			}
			else
			{
				msWorld = new MemoryStream(www.bytes);
				worldLen = www.bytes.Length;
				
				FileMgr fileMgr = new FileMgr();
		
				// verify the download with the server
				if (!(msPlayer == null || msWorld == null))
				{
					verifyResult = false;
					// Sends both downloaded lengths, so the server can compare them with what it
					// stores.
					url = baseUrl + "?action=verify&key=" + gameId + "&name=" + encodeEmail(playerId) + "&pin=" + pin + "&sizePlayer=" + playerLen + "&sizeWorld=" + worldLen;
					
					www = new WWW (url);
					yield return www;
					
					print ("Parsing www bytes for verify action");
		
					// check for www errors
					if (www.error != null) 
					{
						verifyResult = false;
					}
					else if (www.text == "OK")
					{
						verifyResult = true;
					}
					else
					{
						verifyResult = false;
					}
				
					if (verifyResult)
					{
						// save world and player
						// copy world to autosave
						fileMgr.saveMemoryStream(msWorld, fileMgr.getSaveGameWorldFilename(FileMgr.AUTOSAVE_INDEX));

						fileMgr.saveMemoryStream(msPlayer, fileMgr.getSaveGamePlayerFilename(FileMgr.AUTOSAVE_INDEX));
						success = true;
						result = "OK";
					}
					else
					{
						success = false;
						result = "Verify Failed";
					}
				}
			}
		}
		downloadComplete(success, result);
       
    }
	/// <summary>
	/// Shared by the download and upload coroutines, each of which resets it before its own verify
	/// request.
	/// </summary>
	bool verifyResult = false;
	private void downloadComplete(bool success, string result)
	{
		if (success)
		{
			if (elemNotify != null)
			{
				elemNotify.SetText("Download Successful");
			}
		}
		else
		{
			if (elemNotify != null)
			{
				elemNotify.SetText("Download Failed");
			}
		}

		handler.elemStatusButton.Show();
	}

    /// <summary>
    /// The names and paths must share an index order, because CoUpload reads fileLengths[0] as the
    /// world size and fileLengths[1] as the player size.
    /// </summary>
    public void uploadToCloud (int saveSlot, string deviceGen, GuiElement2D elemNotify) 
	{
		print ("upload to cloud slot: " + saveSlot);

		this.elemNotify = elemNotify;
		handler.elemStatusButton.Hide();
		
		FileMgr fileMgr = new FileMgr();
		
		string [] uploadFilenames = new string[2];
		uploadFilenames[0] = "world";
		uploadFilenames[1] = "player";
		
		string [] localFilePaths = new string [2];
		localFilePaths[0] = fileMgr.getDocFullPath(fileMgr.getSaveGameWorldFilename(saveSlot));
		localFilePaths[1] = fileMgr.getDocFullPath(fileMgr.getSaveGamePlayerFilename(saveSlot));

		UploadSaveFiles(deviceGen, uploadFilenames, localFilePaths);
	}
	
	private void uploadComplete(bool success, string result)
	{
		if (success)
		{
			if (elemNotify != null)
			{
				elemNotify.SetText("Upload Successful");
			}
		}
		else
		{
			if (elemNotify != null)
			{
				string resultString = "Upload Failed";
				// A non-empty result, either a WWW error or the server's body, is appended, for
				// example "Upload Failed: Verify Failed".
				if (result != string.Empty)
				{
					resultString += ": " +result;
				}
				elemNotify.SetText(resultString);
			}
		}

		handler.elemStatusButton.Show();
	}

    /// <summary>
	/// Upload Save Files
	/// </summary>
    public void UploadSaveFiles(string deviceGen, string[] uploadNames, string[] filePaths )
	{
		// create a WWWForm and add our binary data to it
		WWWForm form = new WWWForm();
		// Carries the same name, key and pin as the GET requests, plus deviceGen.
		form.AddField("name", encodeEmail(this.playerId));
		form.AddField("key", gameId);
		form.AddField("deviceGen", deviceGen);
		form.AddField("pin", pin);

        string debug = "Uploading files:\n";
		int [] fileLengths = new int[filePaths.Length];

        for (int i = 0; i < filePaths.Length; i++)
        {
            // A missing file is logged and skipped. Its fileLengths entry stays 0, and that 0 is
            // what the verify request sends for it.
            if (File.Exists(filePaths[i])) {
				

				byte[] fileData = ReadAllBytes (filePaths [i]);
				form.AddBinaryData (uploadNames[i], fileData);
				
				fileLengths[i] = fileData.Length;
                debug = debug + filePaths[i] + "\n";
            }
            else
            {
                UnityEngine.Debug.Log("ReadFile: " + filePaths[i] + " does not exist");
            }
        }
		
        UnityEngine.Debug.Log("Uploaded files: " + debug);
		// The Content-Type header is read only for logging.
		string content = (string)form.headers["Content-Type"];
		UnityEngine.Debug.Log ("content: " + content);
		
		// send it off to the server	
		StartCoroutine(CoUpload(baseUrl, form, fileLengths));
	}

	IEnumerator CoUpload ( string url, WWWForm form, int [] fileLengths) 
	{
		// Posts the form to the base URL with no action parameter.
		WWW w = new WWW(url, form);
		yield return w;
		
		bool success = false;
		string result = string.Empty;
        if (w.error != null)
        {
			UnityEngine.Debug.Log ("Upload failed: " + w.error);
			success = false;
			result = w.error;
        }
        else
        {
			UnityEngine.Debug.Log ("Upload server response: " + w.text);
			if (w.text == "OK")
			{
				success = true;
				result = "OK";
			}
			else
			{
				success = false;
				// Any body other than "OK" becomes the result, so the server's text appears after
				// "Upload Failed: ".
				result = w.text;
			}
        }
		
		if (success)
		{
			// Verify that the files are there
			verifyResult = false;
			// Index 1 holds the player length and index 0 the world length, following the order
			// set in uploadToCloud.
			string verifyUrl = baseUrl + "?action=verify&key=" + gameId + "&name=" + encodeEmail(playerId) + "&pin=" + pin + "&sizePlayer=" + fileLengths[1] + "&sizeWorld=" + fileLengths[0];
			
			WWW www = new WWW (verifyUrl);
			yield return www;
			
			print ("Parsing www bytes for verify action");

			// check for www errors
			if (www.error != null) 
			{
				verifyResult = false;
			}
			else if (www.text == "OK")
			{
				verifyResult = true;
			}
			else
			{
				verifyResult = false;
			}
			
			if (verifyResult)
			{
				success = true;
				result = "OK";
			}
			else
			{
				success = false;
				result = "Verify Failed";
			}
		}
		
		uploadComplete(success, result);
	}

	/// <summary>
	/// Opens the file read-only with FileShare.ReadWrite, so the open still succeeds if another
	/// handle has the file open for writing. The buffer is sized from the stream length cast to
	/// int, and the whole file is read with one Read call.
	/// </summary>
	private static byte[] ReadAllBytes(string fileName)
	{
		FileStream fs = new FileStream(fileName,FileMode.Open,FileAccess.Read,FileShare.ReadWrite);
		BinaryReader br = new BinaryReader(fs);
		int numBytes = (int)br.BaseStream.Length;
		byte[] bytes = new byte[numBytes];
		br.Read(bytes, 0, numBytes);
		br.Close();
		fs.Close();
		return bytes;
	}

}
