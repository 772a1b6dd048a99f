/*
 * Builds and plays scripted cut scenes as an ordered queue of typed events, each set up by a
 * static factory on CutSceneEvent and run by its ActivateEvent. A CutScene subclass adds events
 * with addEvent, then calls StartCutScene, which saves the camera target, creates the caption text
 * objects and schedules one UpdateCutScene call after 0.1 seconds. UpdateCutScene pops and
 * activates events until it reaches one that waits for a tap (waitForContinue) or must finish on
 * its own (mustFinish), and stores it in evtWaiting. Each frame, Update advances that waiting
 * event and calls onNext once it completes, while player taps reach onNext directly. When the
 * queue empties, endCutScene tears down the text, restores the camera and records progress under
 * getCutSceneName.
 */
using System.Collections.Generic;
using UnityEngine;

// util class for creating cutscene events
public class CutSceneEvent
{
    // how long to wait before playing next evt
    public static int CUT_SCENE_DELAY = 0;

    /// <summary>
    /// Event type codes compared against eventType in ActivateEvent, waitForContinue, mustFinish,
    /// updateContinuous and UpdateContinousEvent; each factory sets exactly one of them.
    /// </summary>
    public static int CUT_SCENE_TEXT_MSG = 1;
    public static int CUT_SCENE_CAMERA_TARGET = 2;
    public static int CUT_SCENE_SEND_MESSAGE = 3;
    public static int CUT_SCENE_RECEIVE_QUEST = 4;
    public static int CUT_SCENE_MOVE_ACTOR = 5;
    public static int CUT_SCENE_DESTROY_OBJECT = 6;
    public static int CUT_SCENE_DIALOG_OPTIONS = 7;
    public static int CUT_SCENE_DIALOG_QUEST = 8;
    public static int CUT_SCENE_MOVE_CAMERA_TARGET = 9;
    public static int CUT_SCENE_GUI_DIALOG = 10;
    public static int CUT_SCENE_EVENT_GROUP = 11;
    public static int CUT_SCENE_PLAY_ANIMATION = 12;
    public static int CUT_SCENE_CAMERA_LOOK_AT = 13;
    public static int CUT_SCENE_ACTIVATE_ABILITY = 14;
    public static int CUT_SCENE_FADE_TO_BLACK = 15;
    public static int CUT_SCENE_FADE_FROM_BLACK = 16;
    public static int CUT_SCENE_ACTIVATE_OBJECT_TREE = 17;
    public static int CUT_SCENE_AUTO_SAVE = 18;
    public static int CUT_SCENE_SPAWN_NPC = 19;
    public static int CUT_SCENE_PLAY_SOUND = 20;
    public static int CUT_SCENE_STOP_ANIMATION = 21;
    public static int CUT_SCENE_POSITION_OBJECT = 22;
    public static int CUT_SCENE_ACTOR_LOOK_AT = 23;
    public static int CUT_SCENE_STOP_SOUND = 24;

    /// <summary>
    /// Owning cut scene, set by the addEvent methods; ActivateEvent calls back into it at the end,
    /// so an event activated before being added would fail there.
    /// </summary>
    public CutScene cutScene;

    // evt data...
    public int eventType;
    /// <summary>
    /// Shared string payload whose meaning depends on the type: caption text, quest id, dialog
    /// topic or GUI group id.
    /// </summary>
    public string msg;
    public float evtTime; // how long into the cutscene elapsed before evt fires off, always used to sync evt to timebased cutscenes

    public float timeAutoContinue; // how long till the event completes on its own
    /// <summary>
    /// Set by instant events during activation and by UpdateContinousEvent for timed ones; Update
    /// reads it on the waiting event to auto-advance, and group events read it on their children.
    /// </summary>
    public bool isComplete; // has the event finished

    // this is used for grouping of event ie. sending several evts off simult
    public List<CutSceneEvent> childEvents;    

    /// <summary>
    /// Mover for MOVE_ACTOR and ability source for ACTIVATE_ABILITY; actor2 is the ability target.
    /// </summary>
    public ActorBase actor; // gameObject
    public ActorBase actor2; // gameObject
    public GameObject obj; // gameObject
    public Transform t; // transform
    public Transform t2; // transform2
    public Vector3 pos;
    public Quaternion rot;
    public string objNameTarget; // target for sendMessage
    /// <summary>
    /// Besides the SendMessage method name, this also carries the animation name, ability id or NPC
    /// id depending on the type.
    /// </summary>
    public string method; // msg to send
    public Object param; // param for sendMessage
    public Npc npc;
    public GuiHandler guiHandler;

    // scratch vars
    public int dataInt;
    /// <summary>
    /// Holds the arrival range for MOVE_ACTOR and the fade duration for the fade events; dataFloat2
    /// holds the MOVE_ACTOR speed multiplier, and dataInt holds the ability skill or the value 1
    /// for a queued animation.
    /// </summary>
    public float dataFloat;
    public float dataFloat2;
    /// <summary>
    /// Returned by mustFinish for types not listed there, so a PLAY_ANIMATION with this set blocks
    /// taps until its clip time runs out.
    /// </summary>
    public bool waitTilDone;

    public CutSceneEvent(int evtType)
    {
        eventType = evtType;
    }

    /// <summary>
    /// The length becomes timeAutoContinue, which UpdateContinousEvent counts down; with len 2, the
    /// delay completes about two seconds after activation, and because mustFinish is true for
    /// delays, taps cannot skip it.
    /// </summary>
    public static CutSceneEvent createDelay(float len)
    {
        CutSceneEvent retVal = new CutSceneEvent(CUT_SCENE_DELAY);
        retVal.timeAutoContinue = len;
        return retVal;
    }

    public static CutSceneEvent createTextMsg(string msg)
    {
        return createTextMsg(msg, false);
    }

    /// <summary>
    /// With splitLines true the text goes through GameDataLoader.splitText with a width argument of
    /// 40, and the line count it reports is discarded.
    /// </summary>
    public static CutSceneEvent createTextMsg(string msg, bool splitLines)
    {
        CutSceneEvent retVal = new CutSceneEvent(CUT_SCENE_TEXT_MSG);

        if (splitLines)
        {
            int numLines;
            retVal.msg = GameDataLoader.splitText(40, msg, out numLines);
        }
        else
        {
            retVal.msg = msg;
        }
        return retVal;
    }

    public static CutSceneEvent createCamTarget(string objName)
    {
        // Returns null when no object has this name; addEvent logs and drops a null event instead
        // of queuing it.
        GameObject obj = GameObject.Find(objName);
        if (obj == null)
        {
            return null;
        }

        return createCamTarget(obj);
    }

    public static CutSceneEvent createCamTarget(GameObject obj)
    {
        CutSceneEvent retVal = new CutSceneEvent(CUT_SCENE_CAMERA_TARGET);
        retVal.t = obj.transform;
        return retVal;
    }

    public static CutSceneEvent createCamTarget(Transform t)
    {
        CutSceneEvent retVal = new CutSceneEvent(CUT_SCENE_CAMERA_TARGET);
        retVal.t = t;
        return retVal;
    }

    public static CutSceneEvent createSendMessage(string objNameTarget, string method, Object param)
    {
        CutSceneEvent retVal = new CutSceneEvent(CUT_SCENE_SEND_MESSAGE);
        retVal.objNameTarget = objNameTarget;
        retVal.method = method;
        retVal.param = param;
        return retVal;
    }

    public static CutSceneEvent createQuest(string questId)
    {
        CutSceneEvent retVal = new CutSceneEvent(CUT_SCENE_RECEIVE_QUEST);
        retVal.msg = questId;
        return retVal;
    }

    public static CutSceneEvent createMoveActor(ActorBase actor, Transform tDest, float moveRange)
    {
        // Uses a speed multiplier of 0.5, so the actor moves at half its base move speed.
        return createMoveActor(actor, tDest, moveRange, 0.5f);
    }

    /// <summary>
    /// moveRange is the arrival distance: UpdateContinousEvent completes the event once the actor
    /// is closer than this to tDest.
    /// </summary>
    public static CutSceneEvent createMoveActor(ActorBase actor, Transform tDest, float moveRange, float speedMultiplier)
    {
        CutSceneEvent retVal = new CutSceneEvent(CUT_SCENE_MOVE_ACTOR);
        retVal.actor = actor;
        retVal.t = tDest;
        retVal.dataFloat = moveRange;
        retVal.dataFloat2 = speedMultiplier;
        return retVal;
    }

    public static CutSceneEvent createDestroyObject(string objName)
    {
        CutSceneEvent retVal = new CutSceneEvent(CUT_SCENE_DESTROY_OBJECT);
        retVal.objNameTarget = objName;
        return retVal;
    }

    public static CutSceneEvent createDialogOptions(Npc npc, string currentTopic)
    {
        CutSceneEvent retVal = new CutSceneEvent(CUT_SCENE_DIALOG_OPTIONS);
        retVal.npc = npc;
        retVal.msg = currentTopic;
        return retVal;
    }

    public static CutSceneEvent createDialogQuest(Npc npc, string questId)
    {
        CutSceneEvent retVal = new CutSceneEvent(CUT_SCENE_DIALOG_QUEST);
        retVal.npc = npc;
        retVal.msg = questId;
        return retVal;
    }

    public static CutSceneEvent createMoveCameraTarget(Vector3 destPos, Quaternion destRot)
    {
        CutSceneEvent retVal = new CutSceneEvent(CUT_SCENE_MOVE_CAMERA_TARGET);
        retVal.pos = destPos;
        retVal.rot = destRot;
        return retVal;
    }

    public static CutSceneEvent createGuiDialog(string groupId, GuiHandler handler)
    {
        CutSceneEvent retVal = new CutSceneEvent(CUT_SCENE_GUI_DIALOG);
        retVal.guiHandler = handler;
        retVal.msg = groupId;
        return retVal;
    }

    public static CutSceneEvent createEventGroup()
    {
        CutSceneEvent retVal = new CutSceneEvent(CUT_SCENE_EVENT_GROUP);
        retVal.childEvents = new List<CutSceneEvent>();
        return retVal;
    }

    /// <summary>
    /// Returns null when the object is missing or has no ActorNPC component.
    /// </summary>
    public static CutSceneEvent createPlayNpcAnimation(GameObject targetObj, string animName, bool waitTilDone)
    {
        if (targetObj == null)
        {
            return null;
        }

        ActorNPC npc = (ActorNPC)targetObj.GetComponent(typeof(ActorNPC));
        if (npc == null)
        {
            return null;
        }

        // A clip that exists is switched to the override layer and set to play once, so it plays
        // over the NPC's other animations and then stops.
        if (npc.modelMgr.modelAnimation[animName] != null)
        {
            npc.modelMgr.modelAnimation[animName].layer = ModelMgr.LAYER_OVERRIDE;
            npc.modelMgr.modelAnimation[animName].wrapMode = WrapMode.Once;
        }

        // The event targets the NPC's model object from modelMgr, not the object passed in, so the
        // clip length is read from the model's Animation.
        return createPlayAnimation(npc.modelMgr.getModel(), animName, waitTilDone, false);
    }

    public static CutSceneEvent createPlayAnimation(GameObject targetObj, string animName)
    {
        return createPlayAnimation(targetObj, animName, false, false);
    }

    public static CutSceneEvent createPlayAnimation(GameObject targetObj, string animName, bool waitTilDone, bool playSequenced)
    {
        CutSceneEvent retVal = new CutSceneEvent(CUT_SCENE_PLAY_ANIMATION);
        retVal.obj = targetObj;
        retVal.method = animName;
        // waitTilDone and timeAutoContinue stay at their defaults unless the clip is found, so a
        // missing clip yields an event that neither plays nor blocks.
        retVal.waitTilDone = false;

        if (targetObj.animation != null && targetObj.animation[animName] != null)
        {
            // The clip length doubles as a countdown: updateContinuous is true while it is above
            // zero, so a waiting or grouped animation completes after e.g. 1.5 seconds for a 1.5
            // second clip.
            retVal.timeAutoContinue = targetObj.animation[animName].length;
            retVal.waitTilDone = waitTilDone;
        }

        if (playSequenced)
        {
            // dataInt 1 makes ActivateEvent queue the clip behind the current one instead of
            // cross-fading to it immediately.
            retVal.dataInt = 1;
        }

        return retVal;
    }

    public static CutSceneEvent createCameraLookAt(GameObject targetObj)
    {
        return createCameraLookAt(targetObj, Vector3.zero);
    }

    /// <summary>
    /// The offset is stored in pos and handed to the camera as lookAtOffset on activation.
    /// </summary>
    public static CutSceneEvent createCameraLookAt(GameObject targetObj, Vector3 offset)
    {
        CutSceneEvent retVal = new CutSceneEvent(CUT_SCENE_CAMERA_LOOK_AT);
        retVal.t2 = targetObj.transform;
        retVal.pos = offset;
        return retVal;
    }

    public static CutSceneEvent createActivateAbility(ActorBase srcActor, ActorBase destActor, string abilityId, int abilitySkill)
    {
        CutSceneEvent retVal = new CutSceneEvent(CUT_SCENE_ACTIVATE_ABILITY);
        retVal.actor = srcActor;
        retVal.actor2 = destActor;
        retVal.method = abilityId;
        retVal.dataInt = abilitySkill;
        return retVal;
    }

    public static CutSceneEvent createFadeToBlack(float fadeTime)
    {
        CutSceneEvent retVal = new CutSceneEvent(CUT_SCENE_FADE_TO_BLACK);
        retVal.dataFloat = fadeTime;
        return retVal;
    }

    public static CutSceneEvent createFadeFromBlack(float fadeTime)
    {
        CutSceneEvent retVal = new CutSceneEvent(CUT_SCENE_FADE_FROM_BLACK);
        retVal.dataFloat = fadeTime;
        return retVal;
    }

    // toggle an object tree on/off, good for things like map markers or other regions that only show up for a brief time
    public static CutSceneEvent createActivateObjectTree(GameObject objRoot)
    {
        // Activation only calls SetActive(true) on objRoot, which enables it together with its
        // children in the hierarchy.
        CutSceneEvent retVal = new CutSceneEvent(CUT_SCENE_ACTIVATE_OBJECT_TREE);
        retVal.obj = objRoot;
        return retVal;
    }

    public static CutSceneEvent createAutoSave()
    {
        CutSceneEvent retVal = new CutSceneEvent(CUT_SCENE_AUTO_SAVE);
        return retVal;
    }

    // play a given sound at location specified
    public static CutSceneEvent createPlaySound(GameObject objSource)
    {
        CutSceneEvent retVal = new CutSceneEvent(CUT_SCENE_PLAY_SOUND);
        retVal.obj = objSource;
        return retVal;
    }

    /// <summary>
    /// The NPC id travels in method and is spawned at pos with identity rotation.
    /// </summary>
    public static CutSceneEvent createSpawnNpc(string npcId, Vector3 pos)
    {
        CutSceneEvent retVal = new CutSceneEvent(CUT_SCENE_SPAWN_NPC);
        retVal.method = npcId;
        retVal.pos = pos;
        return retVal;
    }

    public static CutSceneEvent createStopAnimation(GameObject objTarget)
    {
        CutSceneEvent retVal = new CutSceneEvent(CUT_SCENE_STOP_ANIMATION);
        retVal.obj = objTarget;
        return retVal;
    }

    public static CutSceneEvent createPositionObject(Transform tSrc, Transform tTarget)
    {
        CutSceneEvent retVal = new CutSceneEvent(CUT_SCENE_POSITION_OBJECT);
        retVal.t = tSrc;
        retVal.t2 = tTarget;
        return retVal;
    }

    public static CutSceneEvent createActorLookAt(GameObject objActor, Vector3 pos)
    {
        CutSceneEvent retVal = new CutSceneEvent(CUT_SCENE_ACTOR_LOOK_AT);
        retVal.obj = objActor;
        retVal.pos = pos;
        return retVal;
    }

    public static CutSceneEvent createStopSound(GameObject objSource)
    {
        CutSceneEvent retVal = new CutSceneEvent(CUT_SCENE_STOP_SOUND);
        retVal.obj = objSource;
        return retVal;
    }

    /// <summary>
    /// Performs the action for eventType with one if/else chain, then reports to
    /// cutScene.onActivateEvent, which is where GUI_DIALOG events are shown. Instant actions set
    /// isComplete here so that a group treats them as finished; continuous types are advanced later
    /// by CutScene.UpdateContinousEvent.
    /// </summary>
    public void ActivateEvent()
    {
        if (eventType == CUT_SCENE_DELAY)
        {
            // do nothing
        }
        else if (eventType == CUT_SCENE_TEXT_MSG)
        {
            // Shows the caption and resizes the black backdrop behind it; onDeactivateEvent hides
            // the backdrop when the next tap advances.
            cutScene.setText(msg);
        }
        else if (eventType == CUT_SCENE_CAMERA_TARGET)
        {
            // Assumes the main camera carries a CameraSmooth component; the cut scene restores the
            // saved target in endCutScene.
            CameraSmooth cam = (CameraSmooth)Camera.main.GetComponent(typeof(CameraSmooth));
            cam.target = t;
        }
        else if (eventType == CUT_SCENE_SEND_MESSAGE)
        {
            GameObject obj = GameObject.Find(objNameTarget);
            if (obj != null)
            {
                // DontRequireReceiver keeps the message from raising an error when no component
                // handles the method; an object that is not found is skipped silently.
                obj.SendMessage(method, param, SendMessageOptions.DontRequireReceiver);
            }
        }
        else if (eventType == CUT_SCENE_RECEIVE_QUEST)
        {
            // give quest to player
            if (!StateMgr.instance.player.questMgr.isActive(msg))
            {
                // Skips a quest that is already active so it is not added twice.
                StateMgr.instance.player.questMgr.addActiveQuest(msg);
            }
        }
        else if (eventType == CUT_SCENE_MOVE_ACTOR)
        {
            // Only NPCs get a target position here; a player actor is driven by the speed alone
            // and is stopped by UpdateContinousEvent once it is within range.
            if (!actor.isPlayer())
            {
                actor.asNPC().targetPos = t.position;
            }
            // For example, a base speed of 4 with the default multiplier 0.5 gives a move speed of
            // 2.
            actor.currentMoveSpeed = actor.getBaseMoveSpeed() * dataFloat2;
        }
        else if (eventType == CUT_SCENE_DESTROY_OBJECT)
        {
            GameObject obj = GameObject.Find(objNameTarget);
            if (obj != null)
            {
                // The object is destroyed directly only when the prefab manager's preDestroyPooled
                // returns false.
                if (!StateMgr.instance.prefabMgr.preDestroyPooled(obj))
                {
                    GameObject.Destroy(obj);
                }
            }
        }
        else if (eventType == CUT_SCENE_DIALOG_OPTIONS)
        {
            CutSceneDialog cutSceneDialog = (CutSceneDialog)cutScene;
        }
        else if (eventType == CUT_SCENE_DIALOG_QUEST)
        {
            CutSceneDialog cutSceneDialog = (CutSceneDialog)cutScene;
        }
        else if (eventType == CUT_SCENE_MOVE_CAMERA_TARGET)
        {
            CameraSmooth cam = (CameraSmooth)Camera.main.GetComponent(typeof(CameraSmooth));
            // Captures the camera's current target transform, which UpdateContinousEvent then
            // moves toward pos.
            t = cam.target.transform;
        }
        else if (eventType == CUT_SCENE_EVENT_GROUP)
        {
            // All children fire in the same frame, and the group stays the waiting event until
            // UpdateContinousEvent finds every blocking child complete.
            foreach (CutSceneEvent evt in this.childEvents)
            {
                evt.ActivateEvent();
            }
        }
        else if (eventType == CUT_SCENE_PLAY_ANIMATION)
        {
            // timeAutoContinue is above zero only when the factory found the clip, so this skips
            // playback for missing clips.
            if (timeAutoContinue > 0)
            {
                if (dataInt == 1)
                {
                    // CrossFadeQueued with a fade time of 0 starts the clip once the current one
                    // has ended.
                    obj.animation.CrossFadeQueued(method, 0f);
                }
                else
                {
                    obj.animation.CrossFade(method);
                }
            }
        }
        else if (eventType == CUT_SCENE_CAMERA_LOOK_AT)
        {
            CameraSmooth cam = (CameraSmooth)Camera.main.GetComponent(typeof(CameraSmooth));
            // Stores the camera target transform in t, then points the camera at t2 with the
            // stored offset.
            t = cam.target.transform;

            cam.tLookAt = t2;
            cam.lookAtOffset = pos;

            isComplete = true;
        }
        else if (eventType == CUT_SCENE_ACTIVATE_ABILITY)
        {
            StateMgr.instance.gameEventMgr.onActivateAbility(actor.getExternalTargetInfo(),
                actor2.getExternalTargetInfo(),
                GameDataMgr.instance.gameDataLoader.getAbility(method),
                dataInt, 0, 0, false, false);
        }
        else if (eventType == CUT_SCENE_ACTIVATE_OBJECT_TREE)
        {
            obj.SetActive(true);
            isComplete = true;
        }
        else if (eventType == CUT_SCENE_FADE_TO_BLACK)
        {
            // Both fade events spawn a fresh copy of the same Resources prefab and differ only in
            // fadeIn; the event completes at once, so the fade keeps running while the following
            // events play.
            GameObject goFadeInOut = (GameObject)GameObject.Instantiate(Resources.Load("misc/CamFadeToBlack"));
            MaterialFade matFade = (MaterialFade)goFadeInOut.GetComponent(typeof(MaterialFade));
            matFade.fadeTime = dataFloat;
            matFade.fadeIn = true;
            isComplete = true;
        }
        else if (eventType == CUT_SCENE_FADE_FROM_BLACK)
        {
            GameObject goFadeInOut = (GameObject)GameObject.Instantiate(Resources.Load("misc/CamFadeToBlack"));
            MaterialFade matFade = (MaterialFade)goFadeInOut.GetComponent(typeof(MaterialFade));
            matFade.fadeTime = dataFloat;
            matFade.fadeIn = false;
            isComplete = true;
        }
        else if (eventType == CUT_SCENE_AUTO_SAVE)
        {
            // Completes immediately after the save call.
            StateMgr.instance.SaveGame(0);
            isComplete = true;
        }
        else if (eventType == CUT_SCENE_PLAY_SOUND)
        {
            // A missing object or AudioSource is ignored, and the event is still marked complete
            // so it never holds up a group.
            if (obj != null && obj.audio != null)
            {
                obj.audio.Play();
            }
            isComplete = true;

        }
        else if (eventType == CUT_SCENE_SPAWN_NPC)
        {
            StateMgr.instance.spawnNpc(method, pos, Quaternion.identity);
            isComplete = true;
        }
        else if (eventType == CUT_SCENE_STOP_ANIMATION)
        {
            obj.animation.Stop();
            isComplete = true;
        }
        else if (eventType == CUT_SCENE_POSITION_OBJECT)
        {
            t.position = t2.position;
            t.rotation = t2.rotation;
            isComplete = true;
        }
        else if (eventType == CUT_SCENE_ACTOR_LOOK_AT)
        {
            if (obj != null)
            {
                // Assumes the object has an ActorBase component, which turns to face pos.
                ActorBase a = (ActorBase)obj.GetComponent(typeof(ActorBase));
                a.facePos(pos);
            }
            isComplete = true;

        }
        else if (eventType == CUT_SCENE_STOP_SOUND)
        {
            if (obj != null && obj.audio != null && obj.audio.isPlaying)
            {
                obj.audio.Stop();
            }
            isComplete = true;
        }

        // Runs for every type, including group children, so overrides of onActivateEvent see each
        // activation.
        cutScene.onActivateEvent(this);
    }


    // evt that must wait until the end to finish...
    public bool waitForContinue()
    {
        // Types that hold the queue until the player taps, or until they complete on their own
        // (MOVE_CAMERA_TARGET); UpdateCutScene shows the continue prompt for these.
        if (eventType == CUT_SCENE_TEXT_MSG) return true;
        if (eventType == CUT_SCENE_DIALOG_OPTIONS) return true;
        if (eventType == CUT_SCENE_DIALOG_QUEST) return true;
        if (eventType == CUT_SCENE_MOVE_CAMERA_TARGET) return true;
        if (eventType == CUT_SCENE_GUI_DIALOG) return true;

        return false;

    }

    // evt that don't continue until they are finished...
    public bool mustFinish()
    {
        // Types that hold the queue and also block taps in onNext until isComplete; UpdateCutScene
        // hides the continue prompt for these.
        if (eventType == CUT_SCENE_MOVE_ACTOR) return true;
        if (eventType == CUT_SCENE_EVENT_GROUP) return true;
        if (eventType == CUT_SCENE_DELAY) return true;
        return waitTilDone;
    }

    public bool updateContinuous()
    {
        // Types that UpdateContinousEvent must drive each frame; any event with remaining
        // timeAutoContinue qualifies, including delays and animations with a found clip.
        if (eventType == CUT_SCENE_MOVE_CAMERA_TARGET) return true;
        if (timeAutoContinue > 0) return true;
        if (eventType == CUT_SCENE_MOVE_ACTOR) return true;
        if (eventType == CUT_SCENE_EVENT_GROUP) return true;
        return false;
    }


}


/// <summary>
/// Base class for a scripted sequence. Subclasses name it through getCutSceneName, queue events,
/// usually in init or PreStartCutScene, and may override the hook methods to handle event types
/// themselves.
/// </summary>
public abstract class CutScene : MonoBehaviour
{
    /// <summary>
    /// The cut scene that is playing, set by StartCutScene and cleared by endCutScene.
    /// </summary>
    public static CutScene activeCutScene;

    /// <summary>
    /// Increment used by addEvent without a time argument, so such an event gets the same evtTime
    /// as the event added before it.
    /// </summary>
    public static float DEFAULT_TIME = 0.0f;

    public float currentTime;

    public bool freeCamera;


    /// <summary>
    /// Pending events in play order; UpdateCutScene removes each one from the front as it activates
    /// it.
    /// </summary>
    protected List<CutSceneEvent> evtList = new List<CutSceneEvent>();
    /// <summary>
    /// Cleared on each UpdateCutScene call but not otherwise touched by the playback code shown
    /// here.
    /// </summary>
    protected List<CutSceneEvent> evtRemove = new List<CutSceneEvent>();
    protected List<CutSceneEvent> evtAsynch = new List<CutSceneEvent>(); // asynch's events happen during cutscene, but are not synched. ie music etc

    public bool allowTargeting = true;

    private GameObject m_TextObj;
    public abstract string getCutSceneName();

    private GUIText m_Text;
    private GameObject m_ShadowTextObj;
    private GUIText m_TextShadow;

    /// <summary>
    /// The event currently holding the queue; Update drives it each frame, and the next
    /// UpdateCutScene call deactivates it and clears it.
    /// </summary>
    protected CutSceneEvent evtWaiting;

    private GameObject m_TextContinueObj;
    private GUIText m_TextContinue;

    /// <summary>
    /// Running total of the time increments, advanced by addEvent and addEventToEventGroup.
    /// </summary>
    private float lastEventTime = 0.0f;

    protected bool isActive;

    protected GuiMgr guiMgr;

    public virtual void init(int data)
    {
    }

    /// <summary>
    /// Camera target captured in StartCutScene and restored in endCutScene.
    /// </summary>
    private Transform tSavedCamTarget;

    /// <summary>
    /// Empties both the caption and its shadow copy and hides the black backdrop; it relies on the
    /// text objects that StartCutScene creates.
    /// </summary>
    public void clearText()
    {
        m_Text.text = string.Empty;
        m_TextShadow.text = string.Empty;

        StateMgr.instance.getGuiOverlayGame().getGuiMgr().HideGroup(GuiOverlayGame.GROUP_BLACK_SPRITE);
    }

    private Vector3 vMove;

    /// <summary>
    /// Writes the same string to the caption and its shadow, then fits the backdrop to the rendered
    /// caption rectangle.
    /// </summary>
    public void setText(string s)
    {
        m_Text.text = s;
        m_TextShadow.text = s;

        // The border is added on every side: with a border of 6 pixel units and a 200 wide
        // rectangle, the backdrop starts 6 units to the left and is 212 wide.
        Rect rTemp = m_Text.GetScreenRect();
        float widthBGBorder = GuiMgr.getPixelSpacing(6);
        StateMgr.instance.getGuiOverlayGame().elemBlackSprite.SetPosition2D(rTemp.left - widthBGBorder, rTemp.top - widthBGBorder,
            rTemp.width + 2 * widthBGBorder, rTemp.height + 2 * widthBGBorder);

        // Resets the prompt text, although UpdateCutScene decides whether the prompt is shown.
        m_TextContinue.text = "Tap To Continue";
    }

    public GUIText getGuiText()
    {
        return m_Text;
    }

    public GUIText getGuiTextContinue()
    {
        return m_TextContinue;
    }

    /// <summary>
    /// The increment is relative to the previous event, so increments of 1 and then 2 give evtTime
    /// values of 1 and 3.
    /// </summary>
    public void addEvent(CutSceneEvent evt, float evtTimeIncrement)
    {
        if(evt == null)
        {

            print("Tried to add null event to CutScene: " + gameObject.name);
            return;
        }
        evt.cutScene = this;
        // Null events return before this point, so a failed factory call leaves lastEventTime
        // unchanged.
        evt.evtTime = lastEventTime + evtTimeIncrement;
        lastEventTime = evt.evtTime;
        evtList.Add(evt);
    }

    public void addEvent(CutSceneEvent evt)
    {
        if (evt == null)
        {

            print("Tried to add null event to CutScene: " + gameObject.name);
            return;
        }
        evt.cutScene = this;
        evt.evtTime = lastEventTime + DEFAULT_TIME;
        lastEventTime = evt.evtTime;
        evtList.Add(evt);
    }

    /// <summary>
    /// The group must come from createEventGroup, since that is where childEvents is created; the
    /// child is not added to evtList, so it runs only through its group.
    /// </summary>
    public void addEventToEventGroup(CutSceneEvent evt, CutSceneEvent evtGroup)
    {
        if (evt == null)
        {

            print("Tried to add null event to CutScene: " + gameObject.name);
            return;
        }
        evt.cutScene = this;
        evt.evtTime = lastEventTime + DEFAULT_TIME;
        lastEventTime = evt.evtTime;
        evtGroup.childEvents.Add(evt);
    }

    /// <summary>
    /// Asynchronous events are linked to the cut scene but get no evtTime and leave lastEventTime
    /// unchanged.
    /// </summary>
    public void addEventAsynch(CutSceneEvent evt)
    {
        if (evt == null)
        {

            print("Tried to add null event to CutScene: " + gameObject.name);
            return;
        }
        evt.cutScene = this;
        evtAsynch.Add(evt);
    }

    public virtual void PreStartCutScene()
    {
    }

    /// <summary>
    /// Events must be queued before the delayed UpdateCutScene call runs, because an empty evtList
    /// at that point ends the cut scene at once.
    /// </summary>
    public void StartCutScene()
    {
        // The subclass hook runs before any camera or GUI changes, so events queued there are in
        // place for the first update.
        PreStartCutScene();

        StateMgr.instance.getGuiOverlayGame().startCutScene();

        // break camera out of normal targeting routines for cutscene focus
        CameraSmooth cam = (CameraSmooth)Camera.main.GetComponent(typeof(CameraSmooth));
        // The target is saved before freeCamera is applied, so endCutScene can put the camera back
        // as it was.
        this.tSavedCamTarget = cam.target;
        cam.freeCamera = this.freeCamera;

        // create a text display and center it
        currentTime = 0.0f;

        guiMgr = (GuiMgr)FindObjectOfType(typeof(GuiMgr));

        GameObject txtPrefabCenter = guiMgr.getTextPrefab(GuiMgr.TEXT_PREFAB_CENTER);
        m_TextObj = (GameObject)Instantiate(txtPrefabCenter, new Vector3(0, 0, 0), Quaternion.identity);
        m_TextObj.name = "txtOverlay";
        m_Text = (GUIText)m_TextObj.GetComponent(typeof(GUIText));
        m_TextObj.transform.parent = guiMgr.gameObject.transform;
        // The three text objects are parented to the GuiMgr object and positioned by converting
        // screen positions to world space with GuiMgr.screenToWorld.
        m_TextObj.transform.position = GuiMgr.screenToWorld(getTextScreenPos()); // text display should be on the bottom 10% of the screen
        m_TextObj.transform.localRotation = Quaternion.identity;
        m_TextObj.layer = TagInfo.LAYER_GUI_TEXT;
        m_Text.text = string.Empty;

        GameObject txtPrefabCenterBlack = guiMgr.getTextPrefab(GuiMgr.TEXT_PREFAB_CENTER_BLACK);
        m_ShadowTextObj = (GameObject)Instantiate(txtPrefabCenterBlack, new Vector3(0, 0, 0), Quaternion.identity);
        m_ShadowTextObj.name = "txtOverlayShadow";
        m_TextShadow = (GUIText)m_ShadowTextObj.GetComponent(typeof(GUIText));
        m_ShadowTextObj.transform.parent = guiMgr.gameObject.transform;
        // The shadow is offset by one unit in x and minus one in y from the caption, so it shows
        // as a drop shadow behind the main text.
        m_ShadowTextObj.transform.position = GuiMgr.screenToWorld(new Vector2(getTextScreenPos().x + 1, getTextScreenPos().y - 1)); // text display should be on the bottom 10% of the screen
        m_ShadowTextObj.transform.localRotation = Quaternion.identity;
        m_ShadowTextObj.layer = TagInfo.LAYER_GUI_TEXT;
        m_TextShadow.text = string.Empty;


        GameObject txtPrefabCenter2 = guiMgr.getTextPrefab(GuiMgr.TEXT_PREFAB_CENTER);
        m_TextContinueObj = (GameObject)Instantiate(txtPrefabCenter2, new Vector3(0, 0, 0), Quaternion.identity);
        m_TextContinueObj.name = "txtContinueOverlay";
        m_TextContinue = (GUIText)m_TextContinueObj.GetComponent(typeof(GUIText));
        m_TextContinueObj.transform.parent = guiMgr.gameObject.transform;
        m_TextContinueObj.transform.position = GuiMgr.screenToWorld(getTextContinueScreenPos()); // text display should be on the bottom 10% of the screen
        m_TextContinueObj.transform.localRotation = Quaternion.identity;
        m_TextContinueObj.layer = TagInfo.LAYER_GUI_TEXT;
        m_TextContinue.text = "Tap To Continue";


        allowTargeting = true;
        isActive = true;
        activeCutScene = this;
        // Schedules a single call, not a repeating one; after that, playback advances only through
        // onNext, which comes from taps or from Update when the waiting event completes.
        Invoke("UpdateCutScene", 0.1f);
    }

    public virtual Vector2 getTextScreenPos()
    {
        return GuiMgr.SCREEN_CENTER_BOTTOM;
    }

    public virtual Vector2 getTextContinueScreenPos()
    {
        // Horizontally centered and 12 pixel-spacing units below the full screen height value.
        return new Vector2(GuiMgr.SCREEN_WIDTH / 2, GuiMgr.SCREEN_HEIGHT - GuiMgr.getPixelSpacing(12f));
    }

    /// <summary>
    /// Per-frame driver for the waiting event: continuous types are advanced, and once the event is
    /// complete, onNext advances the queue as if the player had tapped.
    /// </summary>
    void Update()
    {
        // if there is an evt being waited on then see if it needs to update continuously...
        if (evtWaiting != null)
        {
            // A MOVE_CAMERA_TARGET, for example, completes here and is then advanced by the
            // auto-continue below without a tap.
            if (evtWaiting.updateContinuous()) UpdateContinousEvent(evtWaiting);

            // auto continue the current eventm if an continous event is completed...
            if (evtWaiting.isComplete) onNext(Vector2.zero);
            
        }
    }

    /// <summary>
    /// Advances one continuous event by a frame and sets isComplete when it is done; it calls
    /// itself for group children, so nested groups are handled too.
    /// </summary>
    void UpdateContinousEvent(CutSceneEvent evtActive)
    {
        if (evtActive.isComplete)
        {
            return;
        }

        if (evtActive.eventType == CutSceneEvent.CUT_SCENE_MOVE_CAMERA_TARGET)
        {
            // Completes once the target is within 0.1 units of pos.
            if (Vector3.Distance(evtActive.t.position, evtActive.pos) > 0.1f)
            {
                // Each frame covers a 5 * deltaTime fraction of the remaining gap, so at 60 fps
                // about 8 percent of the distance is closed per frame, slowing as the target nears
                // pos.
                evtActive.t.position = Vector3.Slerp(evtActive.t.position, evtActive.pos, 5 * Time.deltaTime);
            }
            else
            {
                evtActive.isComplete = true;
            }
        }
        else if (evtActive.eventType == CutSceneEvent.CUT_SCENE_MOVE_ACTOR)
        {
            // The player's speed is reapplied each frame until arrival, and NPCs only get the
            // range check because their targetPos was set in ActivateEvent; in both cases the
            // speed drops to 0 inside dataFloat.
            if (evtActive.actor.isPlayer())
            {
                if (Vector3.Distance(evtActive.actor.myTransform.position, evtActive.t.position) < evtActive.dataFloat)
                {
                    evtActive.actor.currentMoveSpeed = 0;
                    evtActive.isComplete = true;
                }
                else
                {
                    evtActive.actor.currentMoveSpeed = evtActive.actor.getBaseMoveSpeed() * evtActive.dataFloat2;
                }
            }
            else
            {
                if (Vector3.Distance(evtActive.actor.myTransform.position, evtActive.t.position) < evtActive.dataFloat)
                {
                    evtActive.actor.currentMoveSpeed = 0;
                    evtActive.isComplete = true;
                }
            }
        }
        else if (evtActive.eventType == CutSceneEvent.CUT_SCENE_EVENT_GROUP)
        {
            // Stays true unless some child is still incomplete and either needs continuous updates
            // or waits for a tap.
            bool b = true;
            foreach (CutSceneEvent evt in evtActive.childEvents)
            {
                if (evt.updateContinuous()) UpdateContinousEvent(evt);

                // Children with no continuous work finish on activation.
                if (!evt.isComplete && (evt.updateContinuous() || evt.waitForContinue()))
                {
                    b = false;
                }
            }

            // completed only once all child events are complete...
            if (b == true)
            {
                evtActive.isComplete = true;
            }
        }
        else if (evtActive.timeAutoContinue > 0)
        {
            // Countdown used by delays and by animations with a found clip; it reaches zero after
            // roughly the starting value in seconds.
            evtActive.timeAutoContinue -= Time.deltaTime;
            if (evtActive.timeAutoContinue <= 0)
            {
                evtActive.isComplete = true;
            }
        }
    }

    /// <summary>
    /// Advances the queue: it deactivates the previous waiting event, then activates events from
    /// the front of evtList until one must be waited on or the list runs out, which ends the cut
    /// scene.
    /// </summary>
    public void UpdateCutScene()
    {
        // are we done?
        if (evtList.Count < 1)
        {
            // Cancels any pending delayed UpdateCutScene call before ending.
            CancelInvoke();

            endCutScene();
            return;
        }

        // Counts calls rather than elapsed time, since calls also come from taps and from Update.
        currentTime += 0.1f;
        evtRemove.Clear();

        // always end up here unless we hit the end of the list...
        bool traversing = false;
        // The loop runs once per activated event, so consecutive instant events such as camera
        // targets, sounds or fades all fire in the same call.
        while (!traversing)
        {
            // actives evt that are done
            {
                if (evtWaiting != null)
                {
                    // Deactivating before the next activation lets onDeactivateEvent hide the
                    // caption backdrop from the previous text message.
                    onDeactivateEvent(evtWaiting);
                    evtWaiting = null;
                }


                // are we done?
                if (evtList.Count < 1)
                {
                    traversing = true;
                    endCutScene();

                    return;
                }

                // activate the next evt
                CutSceneEvent evtActive = (CutSceneEvent)evtList[0];
                // The event is activated before it is removed from the list.
                evtActive.ActivateEvent();
                evtList.RemoveAt(0);

                // do we wait for this evt before continuing?
                if (evtActive.waitForContinue() || evtActive.mustFinish())
                {
                    // Stored so that Update can drive it and onNext can decide whether a tap is
                    // allowed to advance.
                    evtWaiting = evtActive;
                    traversing = true;

                    // Blocking events hide the continue prompt because taps are ignored until they
                    // complete.
                    if (evtActive.mustFinish())
                    {
                        getGuiTextContinue().active = false;
                    }
                    else
                    {
                        getGuiTextContinue().active = true;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Hook called by every ActivateEvent; overrides should call the base method to keep GUI_DIALOG
    /// groups showing.
    /// </summary>
    public virtual void onActivateEvent(CutSceneEvent evt)
    {
        if (evt.eventType == CutSceneEvent.CUT_SCENE_GUI_DIALOG)
        {
            // need to display a dialog with info for tutorial
            StateMgr.instance.getGuiOverlayGame().getGuiMgr().ShowGroup(evt.msg);
        }
    }

    /// <summary>
    /// Hook called by UpdateCutScene on the waiting event it is about to replace; the base method
    /// hides the caption backdrop after a text message.
    /// </summary>
    public virtual void onDeactivateEvent(CutSceneEvent evt)
    {
        if (evt.eventType == CutSceneEvent.CUT_SCENE_TEXT_MSG)
        {
            // need to clear out text box after message display
            StateMgr.instance.getGuiOverlayGame().getGuiMgr().HideGroup(GuiOverlayGame.GROUP_BLACK_SPRITE);

        }
    }

    /// <summary>
    /// Reached from UpdateCutScene once evtList is empty. The null checks on the text objects let
    /// repeated calls skip objects that were already destroyed.
    /// </summary>
    public void endCutScene()
    {
        if (m_TextObj != null)
        {
            Destroy(m_TextObj);
            m_TextObj = null;
        }

        if (m_TextContinueObj != null)
        {
            Destroy(m_TextContinueObj);
            m_TextContinueObj = null;
        }

        if (m_ShadowTextObj != null)
        {
            Destroy(m_ShadowTextObj);
            m_ShadowTextObj = null;
        }

        // Clearing activeCutScene and isActive makes onNext ignore further taps.
        isActive = false;
        activeCutScene = null;
        evtWaiting = null;

        // The cut scene name serves both as an achievement game flag and as the key for quest
        // progress updates.
        StateMgr.instance.player.achievementMgr.ensureAchievement(getCutSceneName(), Achievement.ACHIEVEMENT_TYPE_GAME_FLAG);
        StateMgr.instance.player.questMgr.findQuestProgressUpdate(getCutSceneName());
        StateMgr.instance.player.questMgr.onDisplayQuestProgress();


        evtList.Clear();      

        // restore the old cam target
        CameraSmooth cam = (CameraSmooth)Camera.main.GetComponent(typeof(CameraSmooth));
        // freeCamera is reset to false regardless of the value this cut scene applied.
        cam.target = this.tSavedCamTarget;
        cam.freeCamera = false;

        // make sure any overlay stuff is disabled...
        StateMgr.instance.getGuiOverlayGame().endCutScene();

        // Subclass hook, called last, after the camera and overlay have been restored.
        onEndCutScene();
    }

    public virtual void onEndCutScene()
    {

    }

    /// <summary>
    /// Tap handler, also called by Update with Vector2.zero; the base method ignores touchPos. It
    /// does nothing while the cut scene is inactive, or while a mustFinish event is still
    /// incomplete.
    /// </summary>
    public virtual void onNext(Vector2 touchPos)
    {
        if (isActive)
        {
            // user controlled dialog...
            if (evtWaiting != null)
            {
                // Events that only wait for a tap pass straight through to UpdateCutScene, which
                // is how a text message is dismissed.
                if (evtWaiting.mustFinish())
                {
                    if (evtWaiting.isComplete == false)
                    {
                        return;
                    }
                }
            }


            // Each accepted tap moves the queue on by one waiting event and fires any instant
            // events that follow it.
            UpdateCutScene();
        }

    }

    /// <summary>
    /// Base implementation accepts every cut scene; subclasses can override it with their own
    /// conditions.
    /// </summary>
    public virtual bool isValid()
    {
        return true;
    }
}
