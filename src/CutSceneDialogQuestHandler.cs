/*
 * Shows a quest panel during dialog, with the quest summary, reward item icons and a bottom row of
 * Cancel plus Accept or Complete chosen by quest status. setInfo must run before the group is
 * shown, because onShowGroup hides whichever buttons setInfo left out of that row. Touches accept
 * the quest, complete it (through a reward-choice modal when several items are offered) or cancel.
 * Each finished outcome queues a new dialog options event on the CutSceneDialog and advances it.
 */
using UnityEngine;

public class CutSceneDialogQuestHandler : GuiHandler {
	
	public static string GROUP_ID="cutSceneDialogQuest";
	
	public GuiElementGroup group;
	
	private CutSceneDialog cutDialog;
	
	private Quest quest;
	
	private LayoutGroup layoutGroup;
	
	private LayoutGroup layoutGroup2;
	
	private GuiElement2D elemText;
	
	private GuiElement2D[] elemRewardItems;
	
	private GuiElement2D elemOK;
	
	private GuiElement2D elemCancel;
	
	private string modalAction;
	
	private GuiOverlayGame guiGame;
	
	
	public CutSceneDialogQuestHandler(GuiMgr guiMgr) {
		
		group = guiMgr.createGroup(GROUP_ID, 185, new RectLL(0,-1000, GuiMgr.SCREEN_WIDTH, 1000+GuiMgr.SCREEN_HEIGHT));
		group.handler = this;
		
		guiGame = StateMgr.instance.getGuiOverlayGame();
		
		RectLL rect;
		GuiMgr.getUniversalRect(out rect);
		
		guiMgr.CreateBackground(GROUP_ID, rect);
		guiMgr.CreateGuiFrame(GROUP_ID, rect, 4.0f, GuiMgr.SPRITE_LAYER_DEFAULT);
		
		
		LayoutMgrVertical layoutMgr = new LayoutMgrVertical();
		layoutGroup = new LayoutGroup(null, layoutMgr);
		elemText = guiMgr.CreateLabel(GROUP_ID, string.Empty, new Vector2(4.0f, GuiMgr.SCREEN_CENTER.y), GuiMgr.TEXT_PREFAB_UPPER_LEFT, TagInfo.LAYER_GUI_TEXT_TOP);
		layoutGroup.addElement(elemText);
		
		// There is one icon button per possible reward, stacked under the text by the vertical
		// layout.
		elemRewardItems = new GuiElement2D[Quest.MAX_REWARDS];
		
		for(int i=0;i<Quest.MAX_REWARDS;i++) {
			
			elemRewardItems[i] = guiMgr.CreateSpriteButton(GROUP_ID, GuiMgr.ICON_EMPTY_BUTTON, Vector2.zero, "Item", false, GuiMgr.SPRITE_LAYER_DEFAULT);
			elemRewardItems[i].SetSize(36.0f,36.0f);
			elemRewardItems[i].handler = this;
			layoutGroup.addElement(elemRewardItems[i]);
		}
		
		//difference with normal dialog, with a accept quest button
		
		elemOK = guiMgr.CreateSpriteLabelButton(GROUP_ID,"Accept",Vector2.zero, TagInfo.LAYER_GUI_TEXT, GuiMgr.BUTTON_MEDIUM);
		elemOK.handler=this;
		
		elemCancel = guiMgr.CreateSpriteLabelButton(GROUP_ID,"Cancel",Vector2.zero, TagInfo.LAYER_GUI_TEXT, GuiMgr.BUTTON_MEDIUM);
		elemCancel.handler=this;
		
		// The bottom row is laid out horizontally from its lower-left anchor, aligned right, with
		// buttons 10 apart.
		LayoutMgrHorizontal layoutMgr2 = new LayoutMgrHorizontal(LayoutMgr.LayoutAnchor.ANCHOR_LOWER_LEFT);
		layoutMgr2.layoutFlag = LayoutMgr.LayoutFlag.ALIGN_RIGHT;
		layoutMgr2.spacing = new Vector2(10.0f,4.0f);
		
		layoutGroup2  = new LayoutGroup(null, layoutMgr2);
		layoutGroup2.addElement(elemCancel);
		layoutGroup2.addElement(elemOK);
		
		group.Hide();
	}
 
	
	private void setOkBtnCommand(string s) {
		
		// An empty command hides OK; otherwise the same string becomes both the label and the data
		// that onTouch matches with isCommand.
		if(s==null||s==string.Empty) {
			elemOK.SetText(string.Empty);
			elemOK.Hide();
			return;
		}
		elemOK.SetText(s);
		elemOK.SetData(s);
	}
	
	public void setInfo(CutSceneDialog cutDialog, Quest q) {
		
		this.cutDialog = cutDialog;
		
		this.quest = q;
		
		int status = StateMgr.instance.player.questMgr.getQuestStatus(quest.id);
		
		// The row is rebuilt for each quest: inactive gets Cancel and Accept, in progress gets
		// Cancel only, and goals completed gets Cancel plus Complete only at the quest's end NPC.
		layoutGroup2.clear();
		
		print("quest status: "+status);
		
		if(status==QuestMgr.QUEST_STATUS_INACTIVE) {
			setOkBtnCommand("Accept");
			layoutGroup2.addElement(elemCancel);
			layoutGroup2.addElement(elemOK);
		}
		
		if(status==QuestMgr.QUEST_STATUS_IN_PROGRESS) {
			layoutGroup2.addElement(elemCancel);	
		}
		
		if(status==QuestMgr.QUEST_STATUS_GOALS_COMPLETED) {
			layoutGroup2.addElement(elemCancel);	
			if(cutDialog.getActorNpc().npc.isEndQuestNpc(q)) {
				layoutGroup2.addElement(elemOK);
				setOkBtnCommand("Complete");
			}
		}
		
		
		// Slots are blanked first so a quest with fewer items shows no icons left over from the
		// previous one.
		for(int i=0;i<Quest.MAX_REWARDS;i++) {
			elemRewardItems[i].m_Sprite.SetToIcon(GuiMgr.ICON_EMPTY);
			elemRewardItems[i].SetText(string.Empty);
		}
		
		string rewardStr = q.getSummaryText(GameDataMgr.instance.gameDataLoader, false, StateMgr.instance.player.questMgr);
		
		int curIndex=0;
		
		// Items fill slots in list order; for example, two items fill slots 0 and 1 and the rest
		// stay blank.
		if(q.itemList.Count>0){
			rewardStr+="Choose an item:";
			foreach(string itemId in q.itemList) {
				
				Item item = GameDataMgr.instance.gameDataLoader.getItem(itemId);
				
					elemRewardItems[curIndex].m_Sprite.SetToIcon( item.iconId);
					elemRewardItems[curIndex].SetText( item.name);
					elemRewardItems[curIndex].SetData("ItemDetail",item.id);
					
				curIndex++;
			}
		}
		
		elemText.SetText(rewardStr);
		
		RectLL universalRect;
		GuiMgr.getUniversalRect(out universalRect);
		// Text and rewards stack from the upper-left of the universal rect, and the buttons from
		// the lower-right.
		layoutGroup.layout(universalRect.getUpperLeft());
		layoutGroup2.layout(universalRect.getLowerRight());
		
	}
	
	public override void onTouch (GuiElement2D elem)
	{
		// Status is read fresh at touch time, so Accept and Complete act only if it still matches.
		int status = StateMgr.instance.player.questMgr.getQuestStatus(quest.id);
		
		if(elem==elemCancel) {
			
			cutDialog.addEvent(CutSceneEvent.createDialogOptions(cutDialog.getActorNpc().npc, null));
			
			cutDialog.UpdateCutScene();
			
			return;
		}
		
		if(elem.isCommand("Accept")) {
			// Accept on a quest that is no longer inactive does nothing and leaves the panel open.
			if(status==QuestMgr.QUEST_STATUS_INACTIVE) {
				onAcceptQuest();
				
				cutDialog.addEvent(CutSceneEvent.createDialogOptions(cutDialog.getActorNpc().npc, null));
				
				cutDialog.UpdateCutScene();	
			}
			return ;
		}
		
		
		if(elem.isCommand("OK")) {			
			
			cutDialog.addEvent(CutSceneEvent.createDialogOptions(cutDialog.getActorNpc().npc, null));
			
			cutDialog.UpdateCutScene();
			return;
		}
		
		
		if(elem.isCommand("Complete")) {
			
			if(status==QuestMgr.QUEST_STATUS_GOALS_COMPLETED) {
				onCompleteQuest();
				
			}
			return ;
			
		}
		
		
	}
	
	public override void onShowGroup (GuiElementGroup group)
	{
		
		// Buttons missing from the current row are hidden each time the panel shows.
		if(!layoutGroup2.listElements.Contains(elemOK)) {
			elemOK.Hide();
		}
		if(!layoutGroup2.listElements.Contains(elemCancel)) {
			elemCancel.Hide();
		}
		
	}
	
	
	
	private void onAcceptQuest() {
		
		
		if(StateMgr.instance.player.questMgr.isActive(quest.id)) {
			
			return ;
		}
		
		
		// An item given on accept must fit in the inventory; a negative result means it did not,
		// and then the quest is not added.
		if(quest.itemOnAccept!=string.Empty) {
			int result = StateMgr.instance.player.inventory.addItemInstance( new ItemInstance( GameDataMgr.instance.gameDataLoader.getItem(quest.itemOnAccept)));
			if(result<0) {
				StateMgr.instance.getGuiOverlayGame().guiMessageGame.ShowMessage("Accept Quest Failed: Inventory is full.");
				return ;
			}
			
		}
		
		
		StateMgr.instance.player.questMgr.addActiveQuest(quest.id);
		StateMgr.instance.getGuiOverlayGame().guiMessageGame.ShowMessage("New Quest Accepted");
		
		StateMgr.instance.player.audioSrc.PlayOneShot(StateMgr.instance.soundAcceptQuest);
		
		
	}
	
	private void onCompleteQuest() {
		
		if(StateMgr.instance.player.questMgr.isCompleted(quest.id)) {
			guiGame.guiMessageGame.ShowMessage("You already completed this Quest.");
			cutDialog.addEvent(CutSceneEvent.createDialogOptions(cutDialog.getActorNpc().npc, null));
			cutDialog.UpdateCutScene();
			
			return ;
		}
		
		
		// Several reward items open the choice modal and hide this panel and the message tabs; a
		// single item is given directly; with no items the quest completes with null.
		if(quest.itemList.Count > 1) {
			
			modalAction = "ChooseReward";
			guiGame.guiChooseReward.configQuest( quest);
			guiGame.guiMessageTabView.Hide();
			guiGame.getGuiMgr().getGroup(GROUP_ID).Hide();
			
			guiGame.getGuiMgr().showModalDialog(guiGame.getGuiMgr().getGroup(GuiDialogChooseReward.GROUP_ID), this);
			
		} else if(quest.itemList.Count==1) {
			
			processQuestCompleted( GameDataMgr.instance.gameDataLoader.getItem(quest.itemList[0] as string));
			
		} else {
			processQuestCompleted(null);
		}
		
	}
	
	private void processQuestCompleted(Item rewardItem) {
		
		StateMgr.instance.player.questMgr.onCompleteQuest(quest.id, rewardItem);
		guiGame.guiMessageGame.ShowMessage("Quest Completed.");
		
		
		StateMgr.instance.player.audioSrc.PlayOneShot(StateMgr.instance.soundCompleteQuest);
		
		cutDialog.addEvent(CutSceneEvent.createDialogOptions(cutDialog.getActorNpc().npc, null));
		cutDialog.UpdateCutScene();
	}
	
	
	public override void onModalDialogClosed (GuiElementGroup group)
	{
		if(modalAction=="ChooseReward") {
			// A result above -1 indexes itemList; -1 means no choice was made, so the options
			// return without completing the quest.
			if(guiGame.guiChooseReward.result>-1) {
				Item rewardItem = GameDataMgr.instance.gameDataLoader.getItem(quest.itemList[guiGame.guiChooseReward.result] as string);
				
				processQuestCompleted(rewardItem);
				
			} else {
				
				cutDialog.addEvent(CutSceneEvent.createDialogOptions(cutDialog.getActorNpc().npc, null));
				cutDialog.UpdateCutScene();
			}
			
		} else {
			
			// Any other modal close just returns to the options.
			cutDialog.addEvent(CutSceneEvent.createDialogOptions(cutDialog.getActorNpc().npc, null));
			cutDialog.UpdateCutScene();
		}
	}
	
}
