/*
 * Runs an NPC conversation as a cut scene. init turns the targeted NPC toward the player, frames
 * the camera and queues a greeting, and addDialogText splits reply text into pages. Dialog-option
 * and quest events bring up the button panels. Button presses come back through onDialogButton,
 * which queues the reply pages and then a new options event, and advances the scene.
 * CutSceneDialogHandler and CutSceneDialogQuestHandler read actorNpc and push their own events
 * onto this scene. onEndCutScene releases the NPC and the camera target, and reset clears the init
 * flag so the next addDialogText sets things up again.
 */
using System.Collections;
using UnityEngine;



public class CutSceneDialog : CutScene {
	
	
	private bool initialized;
	
	/// <summary>
	/// This empty object is the camera target; it is created in init and destroyed in
	/// onEndCutScene.
	/// </summary>
	private GameObject objDialogTarget;
	
	private ActorNPC actorNpc;
	
	private CutSceneDialogQuestHandler questHandler;
	
	void init() {
		
		if(initialized) {
			return;	
		}
		initialized=true;
		
		
		objDialogTarget = new GameObject("DialogTarget");
		
		// The NPC comes from the player's current target, so a target must be selected before the
		// first addDialogText.
		actorNpc = StateMgr.instance.player.targetInfo.actorNpc;
		
		// Horizontal direction from NPC to player; y is zeroed so the NPC turns without tilting.
		Vector3 diff = StateMgr.instance.player.myTransform.position - StateMgr.instance.player.targetInfo.t.position;
		
		diff.y=0;
		diff = diff.normalized;
		StateMgr.instance.player.targetInfo.t.rotation = Quaternion.LookRotation(diff);
		
		Vector3 pos = StateMgr.instance.player.targetInfo.t.position;
		
		actorNpc.targetPos = pos;
		// Pinning targetPos to the current spot and zeroing speed keeps the NPC in place during
		// the talk.
		actorNpc.currentMoveSpeed =0;
		actorNpc.hideOverheadIcon();
		
		
		questHandler = StateMgr.instance.getGuiOverlayGame().cutSceneDialogQuestHandler;
		
		
		CameraSmooth cs = (CameraSmooth)Camera.main.GetComponent(typeof(CameraSmooth));
		
		cs.height = 1.5f;
		
		// The target starts where the camera already looks, and the queued move then carries it to
		// pos.
		objDialogTarget.transform.position = cs.target.position;
		objDialogTarget.transform.rotation = StateMgr.instance.player.myTransform.rotation;
		
		
		// pos moves from the NPC's centre toward the player by the controller radius and rises
		// 1.5; for example, radius 0.5 and diff (0,0,1) add (0,1.5,0.5).
		pos += diff*StateMgr.instance.player.targetInfo.actor.asNPC().controller.radius;
		pos.y+=1.5f;
		
			addEvent(CutSceneEvent.createPlayAnimation(actorNpc.modelMgr.getModel(), getGreetingAnim(actorNpc), true, false));
		
		
		addEvent(CutSceneEvent.createCamTarget(objDialogTarget));
		addEvent(CutSceneEvent.createMoveCameraTarget( pos, StateMgr.instance.player.myTransform.rotation));
		
	}
	
	
	public override UnityEngine.Vector2 getTextScreenPos ()
	{
		return GuiMgr.SCREEN_CENTER_TOP;
	}
	
	public override UnityEngine.Vector2 getTextContinueScreenPos ()
	{
		return new Vector2(GuiMgr.SCREEN_WIDTH/2.0f,GuiMgr.getPixelSpacing(12.0f));
	}
	
	public string getGreetingAnim(ActorNPC actorNpc) {
		
		
			return ModelMgr.ANIM_GREETING;
	}
	
	public void reset() {
		initialized = false;	
	}
	
	public ActorNPC getActorNpc() {
		return actorNpc;
	}
	
	
	public void addDialogText(TextData textData, bool autoContinueLast) {
		
		init();
		
		// Splits on newlines and groups up to four lines into one text event; for example, six
		// lines give pages of 4 and 2.
		string[] words = textData.txt.Split("\n"[0]);
		
		int lineCount=0;
		
		string diaText="";
		
		int numCut = words.Length;
		
		
		CutSceneEvent lastEvt=null;
		for(int i=0;i<numCut;i++) {
			
			lineCount++;
			diaText+=words[i]+"\n";
			if(lineCount==4||i==(numCut-1)) {
				
				
				CutSceneEvent evt = CutSceneEvent.createTextMsg(diaText);
				
				// Pages of four characters or fewer, such as runs of blank lines that leave only
				// newlines, are not queued.
				if(diaText.Length>4) {
					lastEvt = evt;
					addEvent(evt);
				}
				lineCount=0;
				diaText="";
			}
		}
		// A tiny auto-continue time moves past the last page without a tap.
		if(lastEvt!=null&&autoContinueLast) {
			
			lastEvt.timeAutoContinue = 0.01f;
		}
		
	}
	
	
	public override void onEndCutScene ()
	{
		actorNpc.showOverheadIcon();
		actorNpc=null;
		if(objDialogTarget!=null) {
			Destroy(objDialogTarget);
			objDialogTarget=null;
		}
	}
	
	
	public override string getCutSceneName ()
	{
		return "DialogGeneric";
	}
	
	public override void onActivateEvent (CutSceneEvent evt)
	{
		// On entering an options event, the NPC is marked as met, the panel is shown, the effects
		// of the topic just chosen (evt.msg) are applied, and then the buttons are filled.
		if(evt.eventType == CutSceneEvent.CUT_SCENE_DIALOG_OPTIONS ) {
			
			
			StateMgr.instance.player.achievementMgr.ensureAchievement(actorNpc.npc.id, Achievement.ACHIEVEMENT_TYPE_NPC);
			getGuiTextContinue().text = string.Empty;
			StateMgr.instance.getGuiOverlayGame().getGuiMgr().ShowGroup(CutSceneDialogHandler.GROUP_ID);
			
			if(!actorNpc.npc.isMerchant) {
				StateMgr.instance.getGuiOverlayGame().cutSceneDialogHandler.elemDialogBtnTrade.Hide();
			}
			
			// Clearing first leaves unfilled buttons with null user data, so
			// hideUnsedDialogButtons hides them.
			clearDialogButtons();
			
			// msg is null when the handlers return to the options without a chosen topic, so
			// nothing is applied.
			if(evt.msg!=null) {
				Topic topic = GameDataMgr.instance.gameDataLoader.getTopic(evt.msg);
				StateMgr.instance.player.achievementMgr.ensureAchievement(topic.id, Achievement.ACHIEVEMENT_TYPE_TOPIC);
				
				// The topic's game flag is recorded and may advance quest progress.
				if(topic.gameFlag!=string.Empty) {
					StateMgr.instance.player.achievementMgr.ensureAchievement(topic.gameFlag, Achievement.ACHIEVEMENT_TYPE_GAME_FLAG);
					
					StateMgr.instance.player.questMgr.findQuestProgressUpdate(topic.gameFlag);
				}
				
				if(topic.scriptId!=string.Empty) {
					actorNpc.addActionScript(topic.scriptId, false);
				}
				
				if(topic.factionValue!=0) {
					
					StateMgr.instance.player.factionMgr.setFactionValue(actorNpc.npc.factionId, topic.factionValue);
					
				}
			}
			
			ArrayList enabledTopics = evt.npc.getEnabledTopics(evt.msg, actorNpc);
			
			
			// Topics fill buttons first and quests take the slots left over, and anything beyond
			// NUM_DIALOG_BUTTONS is not shown; for example, 2 topics and 2 quests on 3 buttons
			// show both topics and the first quest.
			int btnIndex = 0;
			foreach(string topicId in enabledTopics) {
				
				Topic topic = GameDataMgr.instance.gameDataLoader.getTopic(topicId);
				
				if(btnIndex<CutSceneDialogHandler.NUM_DIALOG_BUTTONS) {
					
					topic.fillGuiElement(StateMgr.instance.getGuiOverlayGame().cutSceneDialogHandler.elemDialogBtn[btnIndex]);
					btnIndex++;
				}
				
			}
			
			enabledTopics = evt.npc.getEnabledQuests(evt.msg);
			
			foreach(string questId in enabledTopics) {
				
				Quest topic = GameDataMgr.instance.gameDataLoader.getQuest(questId);
				
				if(btnIndex<CutSceneDialogHandler.NUM_DIALOG_BUTTONS) {
					
					topic.fillGuiElement(StateMgr.instance.getGuiOverlayGame().cutSceneDialogHandler.elemDialogBtn[btnIndex]);
					btnIndex++;
				}
				
			}
			
			hideUnsedDialogButtons();
			
		} else if(evt.eventType == CutSceneEvent.CUT_SCENE_DIALOG_QUEST) {
			
			
			// Clears the page text and hands the quest to the quest panel, hiding the black sprite
			// overlay.
			clearText();
			getGuiTextContinue().text = string.Empty;
			
			questHandler.setInfo(this, GameDataMgr.instance.gameDataLoader.getQuest( evt.msg));
			
			
			StateMgr.instance.getGuiOverlayGame().getGuiMgr().ShowGroup(CutSceneDialogQuestHandler.GROUP_ID);
			
			StateMgr.instance.getGuiOverlayGame().getGuiMgr().HideGroup(GuiOverlayGame.GROUP_BLACK_SPRITE);
			

			
		}
	}
	
	public override void onDeactivateEvent (CutSceneEvent evt)
	{
		if(evt.eventType == CutSceneEvent.CUT_SCENE_DIALOG_OPTIONS ) {
			StateMgr.instance.getGuiOverlayGame().getGuiMgr().HideGroup(CutSceneDialogHandler.GROUP_ID);
			
		} else if(evt.eventType == CutSceneEvent.CUT_SCENE_DIALOG_QUEST) {
			
			
			StateMgr.instance.getGuiOverlayGame().getGuiMgr().HideGroup(CutSceneDialogQuestHandler.GROUP_ID);
			// The overhead icon is refreshed because the quest status may have changed in the
			// panel.
			actorNpc.updateOverheadIcon();
		}
	}
	
	
	public void onDialogButton(GuiElement2D elem) {
		
		// m_UserData holds "Topic" or "Quest", and m_UserData2 holds the id to look up.
		if(elem.m_UserData=="Topic") {
			
			Topic topic = GameDataMgr.instance.gameDataLoader.getTopic(elem.m_UserData2);
			
			// A topic that teaches an ability shows no reply text and opens a confirm dialog
			// instead; the handler's modalAction sends the answer to its onModalDialogClosed.
			if(topic.abilityId!=string.Empty) {
				
				clearText();
				
				int cost = topic.getCost();
				Ability ability = StateMgr.instance.gameData.getAbility(topic.abilityId);
				string strHint = ability.name;
				
				if(cost>0) {
					strHint+="\nCost: "+cost+" gold";	
				}
				
				guiMgr.HideGroup(CutSceneDialogHandler.GROUP_ID);
				StateMgr.instance.getGuiOverlayGame().cutSceneDialogHandler.modalAction="ConfirmAbility";
				StateMgr.instance.getGuiOverlayGame().cutSceneDialogHandler.setInfo(this);
				guiMgr.guiConfirmCut.setInfo(topic.text.txt + "\n", strHint);
				guiMgr.guiConfirmCut.sData =topic.id;
				guiMgr.showModalDialog(guiMgr.getGroup(GuiDialogConfirmCut.GROUP_ID), StateMgr.instance.getGuiOverlayGame().cutSceneDialogHandler);
				
				
				return ;
			}
			
			// When a new recipe will be granted, the last page waits for a tap so the recipe
			// notice follows as its own page.
			bool autoContinueLast = true;
			
			//test if already has recipe
			if(topic.recipeId!=string.Empty && !StateMgr.instance.player.craftingMgr.hasRecipe(topic.recipeId)) {
				autoContinueLast = false;		
			}
			
			
			addDialogText(topic.text, autoContinueLast);
			
			//test for gift recipe
			if(topic.recipeId!=string.Empty && !StateMgr.instance.player.craftingMgr.hasRecipe(topic.recipeId)) {
				
				StateMgr.instance.player.craftingMgr.addCraftingRecipe(topic.recipeId);
				
				Recipe recipe = GameDataMgr.instance.gameDataLoader.getRecipe(topic.recipeId);
				
				TextData td = new TextData();
				td.txt = "You learned a crafting recipe:\n"+recipe.name;
				td.numLines = 2;
				addDialogText(td, true);
			}
			
			// A new options event carrying this topic id brings the panel back and applies the
			// topic's effects.
			addEvent(CutSceneEvent.createDialogOptions(actorNpc.npc, topic.id));
			
		} else if(elem.m_UserData=="Quest") {
			
			
			Quest quest = GameDataMgr.instance.gameDataLoader.getQuest(elem.m_UserData2);
			
			int status = StateMgr.instance.player.questMgr.getQuestStatus(quest.id);
			// The text depends on quest status; once goals are completed, only the NPC that ends
			// the quest gives the end text.
			if(status == QuestMgr.QUEST_STATUS_INACTIVE) {
				addDialogText(quest.startText, false);
			} else if(status == QuestMgr.QUEST_STATUS_IN_PROGRESS) {
				addDialogText(quest.progressText, false);
			} else if(status == QuestMgr.QUEST_STATUS_GOALS_COMPLETED) {
				
				if(actorNpc.npc.isEndQuestNpc(quest)) {
					addDialogText(quest.endText, false);
				} else {
					addDialogText(quest.progressText, false);
				}
				
			}
			
			
			addEvent(CutSceneEvent.createDialogQuest(actorNpc.npc, quest.id));
		}
		
		
		// This explicit advance is needed because onNext will not leave an options or quest event.
		UpdateCutScene();
	}
	
	public void clearDialogButtons() {
		for(int i=0;i<CutSceneDialogHandler.NUM_DIALOG_BUTTONS;i++) {
			
			StateMgr.instance.getGuiOverlayGame().cutSceneDialogHandler.elemDialogBtn[i].m_UserData = null;
				
		}
	}
	
	public void hideUnsedDialogButtons() {
		for(int i=0;i<CutSceneDialogHandler.NUM_DIALOG_BUTTONS;i++) {
			
			if(StateMgr.instance.getGuiOverlayGame().cutSceneDialogHandler.elemDialogBtn[i].m_UserData == null) {
				StateMgr.instance.getGuiOverlayGame().cutSceneDialogHandler.elemDialogBtn[i].Hide();
			}
			
				
		}
	}
	
	public override void onNext(Vector2 touchPos) {
		
		if(isActive) {
			if(evtWaiting != null) {
				// Taps do not advance past options or quest events; those wait for a button, so
				// the panels cannot be skipped.
				if(evtWaiting.eventType != CutSceneEvent.CUT_SCENE_DIALOG_OPTIONS && evtWaiting.eventType != CutSceneEvent.CUT_SCENE_DIALOG_QUEST){
					UpdateCutScene();
				}
			} else {
				UpdateCutScene();
			}
			
		}
	}
}
