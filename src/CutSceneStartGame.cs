/*
 * Plays the opening scene unless an achievement with this scene's name already exists. It spawns a
 * voice-over prefab chosen by gender and race, looks up one sound object per spoken line by name,
 * and queues a long event list on the CutScene base. The list first shows the player seated and
 * working and fades out after a knock. It then moves the player to a talk position and alternates
 * camera targets, paired sound start and stop events, NPC animations and text messages. It ends by
 * sending onDeath to the NPC and granting a quest.
 */
using UnityEngine;

public class CutSceneStartGame : CutScene {
	void Start () {
		// When the achievement exists, nothing is spawned or queued, including the voice-over.
		if (StateMgr.instance.player.achievementMgr.hasAchievement(getCutSceneName())) {
			return;
		}
		// These are exact string compares. Any gender other than "Male" takes the female branch,
		// and any race other than "Elf", Troll included, gets a human voice-over. For example,
		// gender "Female" with race "Troll" loads VoiceOverHumanFemale.
		if (StateMgr.instance.player.gender == "Male") {
			if (StateMgr.instance.player.charRace == "Elf") {
				GameObject t = Instantiate(Resources.Load("sounds/VoiceOverElfMale")) as GameObject;
			} else {
				GameObject t = Instantiate(Resources.Load("sounds/VoiceOverHumanMale")) as GameObject;
			}
		} else {
			if (StateMgr.instance.player.charRace == "Elf") {
				GameObject t = Instantiate(Resources.Load("sounds/VoiceOverElfFemale")) as GameObject;
			} else {
				GameObject t = Instantiate(Resources.Load("sounds/VoiceOverHumanFemale")) as GameObject;
			}
		}
		// Each clip object is found once and reused for both its play event and its stop event.
		GameObject stranger = GameObject.Find("well-stranger");
		GameObject whatHappend = GameObject.Find("what-happened");
		GameObject father = GameObject.Find("my-father");
		GameObject fatherDied = GameObject.Find("my-father-died");
		GameObject whatMustIDo = GameObject.Find("what-must-i-do");
		GameObject myNameIs = GameObject.Find("My-Name-Is");
		GameObject aye = GameObject.Find("Aye");
		GameObject during = GameObject.Find("DuringHisYears");
		GameObject iGoNiw = GameObject.Find("I-go-now");
		GameObject wasBetrayed = GameObject.Find("I-was-betrayed");
		GameObject inMyPack = GameObject.Find("InMyPack");
		GameObject itWillTell = GameObject.Find("It-will-tell");
		GameObject noIsALie = GameObject.Find("No-that-is-a-lie");
		GameObject travelTo = GameObject.Find("TravelTo");

		GameObject playerModel = StateMgr.instance.player.modelMgr.getModel();
		// Both sitting clips use animation layer 4. sitworking loops until the later stop event,
		// while sitlook plays once.
		playerModel.animation["sitworking"].wrapMode = WrapMode.Loop;
		playerModel.animation["sitworking"].layer = 4;
		playerModel.animation["sitlook"].wrapMode = WrapMode.Once;
		playerModel.animation["sitlook"].layer = 4;
		GameObject pos = null;
		 
		// Troll characters get their own seated anchor; every other race uses PosDefault.
		if (StateMgr.instance.player.charRace == "Troll") {
			pos = GameObject.Find ("PosTroll");
		} else {
			pos = GameObject.Find ("PosDefault");
		}

		// The seated sequence runs: place the player, aim the camera, fade in, loop the working
		// clip, wait 3 s, knock, play the look-up clip. After 1.5 s it fades out over 1 s and
		// waits another 1 s before stopping the animation, so the move that follows happens on a
		// black screen.
		addEvent(CutSceneEvent.createPositionObject(StateMgr.instance.player.myTransform, pos.transform));
		addEvent(CutSceneEvent.createCamTarget(GameObject.Find ("CutCamSitting")));
		addEvent(CutSceneEvent.createFadeFromBlack(1));
		addEvent(CutSceneEvent.createPlayAnimation(playerModel, "sitworking"));
		addEvent(CutSceneEvent.createDelay(3));
		addEvent(CutSceneEvent.createPlaySound(GameObject.Find ("SoundKnock")));
		addEvent(CutSceneEvent.createPlayAnimation(playerModel, "sitlook"));
		addEvent(CutSceneEvent.createDelay(1.5f));
		addEvent(CutSceneEvent.createFadeToBlack(1));
		addEvent(CutSceneEvent.createDelay(1.0f));
		addEvent(CutSceneEvent.createStopAnimation(playerModel));

		GameObject talkPos = GameObject.Find ("PosTalk");
		// The jump to PosTalk is queued before the fade in, so it stays hidden.
		addEvent(CutSceneEvent.createPositionObject(StateMgr.instance.player.myTransform, talkPos.transform));
		addEvent(CutSceneEvent.createFadeFromBlack(1));
		addEvent(CutSceneEvent.createCamTarget(GameObject.Find ("CutCam2")));
		addEvent(CutSceneEvent.createPlaySound(stranger));
		addEvent(CutSceneEvent.createTextMsg("\"Well stranger, who are you? And why are you wandering around in the middle of the night bleeding to death?\"", true));
		// Each spoken line follows the same order: camera, play sound, optional NPC animation,
		// text, then stop sound. Each clip is therefore cut by the event right after its text.
		addEvent(CutSceneEvent.createStopSound(stranger));
		addEvent(CutSceneEvent.createCamTarget(GameObject.Find ("CutCam4")));
		addEvent(CutSceneEvent.createPlaySound(myNameIs));
		addEvent(CutSceneEvent.createPlayNpcAnimation(GameObject.Find("Sir Roderick"), "mynameis", false));
		// The 0.5f is a second argument to addEvent, not to createTextMsg. Other lines pass 5.0f
		// or 0 in the same place.
		addEvent(CutSceneEvent.createTextMsg("\"My name is Sir Roderick. \nI was a friend of your father.\""), 0.5f);
		addEvent(CutSceneEvent.createStopSound(myNameIs));
		addEvent(CutSceneEvent.createCamTarget(GameObject.Find ("CutCam2")));
		addEvent(CutSceneEvent.createPlaySound(father));
		addEvent(CutSceneEvent.createTextMsg("\"My father died many years ago.\""), 0.5f);
		addEvent(CutSceneEvent.createStopSound(father));
		addEvent(CutSceneEvent.createCamTarget(GameObject.Find ("CutCam3")));
		addEvent(CutSceneEvent.createPlaySound(aye));
		addEvent(CutSceneEvent.createPlayNpcAnimation(GameObject.Find("Sir Roderick"), "aye", false));
		addEvent(CutSceneEvent.createTextMsg("\"Aye. . .and I fear I will soon follow him.\nMy wounds are deep.\""), 0.5f);
		// This second message shares the aye clip, so that clip is stopped only after both
		// messages.
		addEvent(CutSceneEvent.createTextMsg("[Roderick coughs]"));
		addEvent(CutSceneEvent.createStopSound(aye));
		addEvent(CutSceneEvent.createCamTarget(GameObject.Find ("CutCam2")));
		addEvent(CutSceneEvent.createPlaySound(whatHappend));
		addEvent(CutSceneEvent.createTextMsg("\"What happened to you?\""));
		addEvent(CutSceneEvent.createStopSound(whatHappend));
		addEvent(CutSceneEvent.createCamTarget(GameObject.Find ("CutCam4")));
		addEvent(CutSceneEvent.createPlaySound(wasBetrayed));
		addEvent(CutSceneEvent.createPlayNpcAnimation(GameObject.Find("Sir Roderick"), "betrayed", false));
		addEvent(CutSceneEvent.createTextMsg("\"I was betrayed by the same people\nwho murdered your father.\""));
		addEvent(CutSceneEvent.createStopSound(wasBetrayed));
		addEvent(CutSceneEvent.createCamTarget(GameObject.Find ("CutCam2")));
		addEvent(CutSceneEvent.createPlaySound(fatherDied));
		addEvent(CutSceneEvent.createTextMsg("\"But, my father died in a hunting accident . . .\""));
		addEvent(CutSceneEvent.createStopSound(fatherDied));
		addEvent(CutSceneEvent.createCamTarget(GameObject.Find ("CutCam3")));
		addEvent(CutSceneEvent.createPlaySound(noIsALie));
		addEvent(CutSceneEvent.createPlayNpcAnimation(GameObject.Find("Sir Roderick"), "lie", false));
		addEvent(CutSceneEvent.createTextMsg("\"No, that is a lie.  Before you were born,\n your father was the Captain\n of King Owyn's Guard.\""));
		addEvent(CutSceneEvent.createStopSound(noIsALie));
		addEvent(CutSceneEvent.createCamTarget(GameObject.Find ("CutCam1")));
		addEvent(CutSceneEvent.createPlaySound(during));
		addEvent(CutSceneEvent.createPlayNpcAnimation(GameObject.Find("Sir Roderick"), "during", false));
		addEvent(CutSceneEvent.createTextMsg("\"During his years of service,\n he made some powerful enemies.\""));
		addEvent(CutSceneEvent.createStopSound(during));
		addEvent(CutSceneEvent.createCamTarget(GameObject.Find ("CutCam1")));
		addEvent(CutSceneEvent.createPlaySound(inMyPack));
		addEvent(CutSceneEvent.createPlayNpcAnimation(GameObject.Find("Sir Roderick"), "inmypack", false));
		addEvent(CutSceneEvent.createTextMsg("\"In my pack you will find a letter from your father.\nHe gave it to me for safekeeping\n not long before his death.\""));
		addEvent(CutSceneEvent.createStopSound(inMyPack));
		addEvent(CutSceneEvent.createCamTarget(GameObject.Find ("CutCam4")));
		addEvent(CutSceneEvent.createPlaySound(itWillTell));
		addEvent(CutSceneEvent.createPlayNpcAnimation(GameObject.Find("Sir Roderick"), "itwilltell", false));
		addEvent(CutSceneEvent.createTextMsg("\"It will tell you the truth about who your father was.\nYou are the last person I can turn to.\nThe kingdom of Aralon hangs\n on the brink of destruction.\""));
		addEvent(CutSceneEvent.createStopSound(itWillTell));	
		addEvent(CutSceneEvent.createCamTarget(GameObject.Find ("CutCam2")));
		addEvent(CutSceneEvent.createPlaySound(whatMustIDo));
		addEvent(CutSceneEvent.createTextMsg("\"What must I do?\""), 0.5f);
		addEvent(CutSceneEvent.createStopSound(whatMustIDo));	
		addEvent(CutSceneEvent.createCamTarget(GameObject.Find ("CutCam3")));
		addEvent(CutSceneEvent.createPlaySound(travelTo));
		addEvent(CutSceneEvent.createPlayNpcAnimation(GameObject.Find("Sir Roderick"), "travel", false));
		addEvent(CutSceneEvent.createTextMsg("\"Travel to the village of Taryn Ridge\nand speak with Sufok,\nthe innkeeper at the Red Lion.\n  He can tell you more.\""), 0.5f);
		addEvent(CutSceneEvent.createStopSound(travelTo));	
		addEvent(CutSceneEvent.createCamTarget(GameObject.Find ("CutCam4")));
		addEvent(CutSceneEvent.createPlaySound(iGoNiw));
		addEvent(CutSceneEvent.createPlayNpcAnimation(GameObject.Find("Sir Roderick"), "igonow", false));
		addEvent(CutSceneEvent.createTextMsg("I go now to greet your father\nin the Great Grey Halls.\nMay courage follow you.\""), 5.0f);
		addEvent(CutSceneEvent.createStopSound(iGoNiw));	

		// Sends onDeath to the object named Sir Roderick, with the player as the argument.
		addEvent(CutSceneEvent.createSendMessage("Sir Roderick","onDeath", StateMgr.instance.player));
		addEvent(CutSceneEvent.createTextMsg("[Roderick dies]"), 0);

		// The quest Q7_find_sufok is granted as the next-to-last event, followed by a notice
		// message.
		addEvent(CutSceneEvent.createQuest ("Q7_find_sufok"));
		addEvent(CutSceneEvent.createTextMsg("[You received a quest]"), 0);
	}

	/// <summary>
	/// This string is also the achievement key tested at the top of Start; changing it changes
	/// which players skip the scene.
	/// </summary>
	public override string getCutSceneName() {
		return "CutSceneStartGame";
	}
}
