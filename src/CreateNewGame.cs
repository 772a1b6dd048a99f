using UnityEngine;

public class CreateNewGame : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        // Runs every frame, so the save files are written and the game loaded again on each Update
        // for as long as this component is active.
        onCreateNewGame(GameDataMgr.instance.createCharacterInfo);

        // start game

        GameDataMgr.instance.LoadGameFull(FileMgr.AUTOSAVE_INDEX);

    }

    void OnGUI()
    {

    }

    // create a new game based on the user input
    void onCreateNewGame(CreateCharacterInfo info)
    {
        // With no creation info nothing is written, yet Update still loads the autosave slot.
        if (info == null)
        {
            MonoBehaviour.print("create new game info is null");
            return;
        }

        FileMgr fm = new FileMgr();

        // create world file
        string sWorldFilename = fm.getSaveGameWorldFilename(FileMgr.AUTOSAVE_INDEX);
        FileWriteStream fsWorld = fm.getSaveGameStream();

        // Each file begins with the save version so the loader can read the rest; the order of
        // writes that follows is the format and must match the reader field for field.
        fsWorld.writeInt(StateMgr.SAVE_GAME_VERSION_1);

        // starting zone
        fsWorld.writeString(info.startZoneId);
        GameObject playerGo = GameObject.Find("Player");
        ActorPlayer actorPlayer = (ActorPlayer)playerGo.GetComponent(typeof(ActorPlayer));
        // The player object is placed at the chosen start so its transform can be written as the
        // saved start position and facing.
        actorPlayer.PreLoadGame();
        actorPlayer.transform.position = info.startZonePos;
        actorPlayer.transform.eulerAngles = new Vector3(0, info.startFacing, 0);
        fsWorld.writePositionAndRotation(actorPlayer.transform);

        fsWorld.close();
        fm.saveMemoryStream(fsWorld.ms, sWorldFilename);


        // create player file
        string sPlayerFilename = fm.getSaveGamePlayerFilename(FileMgr.AUTOSAVE_INDEX);
        FileWriteStream fsPlayer = fm.getSaveGameStream();

        fsPlayer.writeInt(StateMgr.SAVE_GAME_VERSION_1);

        // tick
        int incrementTicks = StateMgr.getTotalTicksForHours(8);
        fsPlayer.writeInt(incrementTicks);

        // style
        fsPlayer.writeFloat(0);

        fsPlayer.writeFloat(info.difficulty);

        // map pos
        fsPlayer.writeVector2(new Vector2(24.0f, 148.0f));

        // map rotation
        fsPlayer.writeFloat(0);

        // curSceneTitle
        fsPlayer.writeString("My House");

        // curMapId
        fsPlayer.writeString("contsouth-topdown");

        // autoWalk
        fsPlayer.writeBool(false);

        // save player equipment
        actorPlayer.initForNewGame(info);
        actorPlayer.saveToStream(fsPlayer);

        // list of monster killed
        fsPlayer.writeInt(0);

        // list of placed items
        fsPlayer.writeInt(0);

        // list of loot collected
        fsPlayer.writeInt(0);

        // list of loot collected
        fsPlayer.writeInt(0);

        fsPlayer.close();
        fm.saveMemoryStream(fsPlayer.ms, sPlayerFilename);

    }

}
