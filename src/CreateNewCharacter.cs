/*
 * Runs the character-creation scene. Start makes sure game data exists and is loaded, wires up the
 * GUI and touch input, and records one camera pose for each creation step. Each frame, Update
 * eases the main camera toward the pose for the current step of guiCreateChar. ProcessTouch sends
 * touches that begin on the interface to GuiMgr. StartIntro fades the screen and loads the intro
 * scene one second later.
 */
using UnityEngine;

public class CreateNewCharacter : MonoBehaviour
{
    public GameObject gameDataPrefab;
    public GameObject mainCamera;
    public GameObject closeCamera;

    public Vector2 layoutTablePos;
    public Vector2 layoutTableSpacing;

    public Vector2 layoutTableModelPos;
    public Vector2 layoutTableModelSpacing;

    public Vector2 btnZoomPos;

    public Vector2 layoutTitlePos;
    public Vector2 layoutTextPos;
    public Vector2 layoutSummaryPos;

    GuiMgr guiMgr;
    PrefabMgr prefabMgr;
    GameDataMgr gameDataMgr;

    public InputHandler inputHandler;
    GuiCreateCharacter guiCreateChar;

    Transform camTransform;
    Vector3 posStart;
    Quaternion rotStart;
    Vector3 posRace;
    Quaternion rotRace;
    Vector3 posGender;
    Quaternion rotGender;
    Vector3 posClass;
    Quaternion rotClass;
    Vector3 posModel;
    Quaternion rotModel;

    public Vector3 closeCamPosNormal;
    public Vector3 closeCamPosTroll;

    // text defaults
    public int textCharsPerLine = 30;
    public float textBoxAlpha = 0.75f;

    /// <summary>
    /// Indexed directly by fingerId, so it holds flags for ids 0 through 23.
    /// </summary>
    bool[] uiTouchFlag = new bool[24]; // true if starting a touch with this fingerId on the gui

    void Start()
    {
        InputHandler.init(); // init multitouch

        gameDataMgr = GameDataMgr.instance;

        // If no GameDataMgr instance exists yet, one is made from gameDataPrefab and its component
        // is used instead.
        if (gameDataMgr == null)
        {
            print("state mgr could not fine game data");
            GameObject gameDataGo = (GameObject)GameObject.Instantiate(gameDataPrefab, Vector3.zero, Quaternion.identity);
            gameDataGo.name = "GameData";
            gameDataMgr = (GameDataMgr)gameDataGo.GetComponent("GameDataMgr");
        }

        // This must run after gameDataMgr is resolved, whichever way it was found.
        gameDataMgr.ensureGameDataIsLoaded();

        prefabMgr = (PrefabMgr)GetComponent(typeof(PrefabMgr));
        guiMgr = (GuiMgr)GameObject.FindObjectOfType(typeof(GuiMgr));
        guiMgr.PreLoadGame();

        guiCreateChar = new GuiCreateCharacter(this, prefabMgr);

        // initialize camera close up position
        closeCamPosNormal = closeCamera.transform.position;
        // Vector3 is a struct, so this copies the value and raising y does not change the normal
        // position. For example, a normal y of 1.5 gives a troll y of 1.75.
        closeCamPosTroll = closeCamPosNormal;
        closeCamPosTroll.y += 0.25f;

        inputHandler = new InputHandler();
        // Touches reach ProcessTouch through this delegate when inputHandler.onUpdate runs.
        inputHandler.myTouchHandler = new ProcessTouchHandler(ProcessTouch);

        // get cam stuff
        camTransform = Camera.main.transform;
        // The pose is captured before any movement, so the steps up to difficulty return the
        // camera to where the scene started.
        posStart = camTransform.position;
        rotStart = camTransform.rotation;

        GameObject camObject = null;
        camObject = GameObject.Find("CamRace");
        posRace = camObject.transform.position;
        rotRace = camObject.transform.rotation;

        camObject = GameObject.Find("CamClass");
        posClass = camObject.transform.position;
        rotClass = camObject.transform.rotation;

        camObject = GameObject.Find("CamModel");
        posModel = camObject.transform.position;
        rotModel = camObject.transform.rotation;

        GameObject go = GameObject.Instantiate(Resources.Load("misc/CameraFlyThroughGeneric")) as GameObject;
    }

    void OnGUI()
    {
        inputHandler.onGuiUpdate();
    }

    void Update()
    {
        // While the LoadIntro call is pending, input and camera movement stop.
        if (IsInvoking()) return;

        inputHandler.onUpdate();

        // do the camera lerp stuff
        if (guiCreateChar.state <= GuiCreateCharacter.STATE_CHOOSE_DIFFICULTY)
        {
            // The chain relies on the state constants rising in step order. The first bound the
            // state does not exceed picks the pose, and any state past the class step gets the
            // model pose.
            moveCam(posStart, rotStart);
        }
        else if (guiCreateChar.state <= GuiCreateCharacter.STATE_CHOOSE_RACE)
        {
            moveCam(posRace, rotRace);
        }
        else if (guiCreateChar.state <= GuiCreateCharacter.STATE_CHOOSE_GENDER)
        {
            // The gender step reuses the race pose.
            moveCam(posRace, rotRace);
        }
        else if (guiCreateChar.state <= GuiCreateCharacter.STATE_CHOOSE_CLASS)
        {
            moveCam(posClass, rotClass);
        }
        else
        {
            moveCam(posModel, rotModel);
        }
    }

    void moveCam(Vector3 camTargetPos, Quaternion camTargetRot)
    {
        // Each frame covers a fraction of the remaining distance, so the motion eases out. At 60
        // fps that fraction is 2/60, about 3%. Lerp clamps t, so a frame longer than 0.5 s snaps
        // the camera to the target.
        camTransform.position = Vector3.Lerp(camTransform.position, camTargetPos, Time.deltaTime * 2);
        camTransform.rotation = Quaternion.Slerp(camTransform.rotation, camTargetRot, Time.deltaTime * 2);
    }

    public void ProcessTouch(Vector2 pos, TouchPhase phase, int fingerId,
                             int tapCount, Vector2 posDelta)
    {
        if (phase == TouchPhase.Began)
        {
            // A touch that starts on the interface is flagged and consumed. Its later phases then
            // go to the interface as well.
            if (GuiMgr.instance.ProcessUITouchStarted(pos))
            {
                uiTouchFlag[fingerId] = true;
                return;
            }
        }
        else if (phase == TouchPhase.Moved || phase == TouchPhase.Stationary)
        {
            // Move and stationary events go to the interface only for fingers that were marked
            // at touch start.
            if (uiTouchFlag[fingerId])
            {
                GuiMgr.instance.ProcessUITouchContinued(pos, posDelta);
                return;
            }
        }
        else if (phase == TouchPhase.Ended || phase == TouchPhase.Canceled)
        {
            // Clearing the flag lets a later touch with the same fingerId start fresh.
            if (uiTouchFlag[fingerId])
            {
                GuiMgr.instance.ProcessUITouchFinished(pos, tapCount);
                uiTouchFlag[fingerId] = false;
                return;
            }
        }
    }

    public void StartIntro()
    {
        // The 0.9 s fade finishes just before the 1 s delayed load.
        Invoke("LoadIntro", 1.0f);

        GameObject flashGo = (GameObject)GameObject.Instantiate(Resources.Load("misc/CamFadeToBlack"));
        MaterialFade flash = (MaterialFade)flashGo.GetComponent(typeof(MaterialFade));
        flash.fadeTime = 0.9f;
        flash.fadeIn = true;
        flash.destroyWhenDone = false;

        GuiMgr.instance.HideAllGroups();
    }

    public void LoadIntro()
    {
        Application.LoadLevel("IntroLoader");
    }
}
