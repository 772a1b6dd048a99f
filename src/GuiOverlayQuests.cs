/*
 * Shows the player's active quests as a scrollable overlay: a fixed column of quest name buttons
 * left of a divider bar and, on the right, the selected quest's start text, an abandon button, a
 * summary and any reward item choices. Showing the group calls fillQuests, which reloads the list
 * from the player's quest manager, hides the group when it is empty and otherwise selects the
 * first quest. Selecting a quest stores it in the quest field, and resetTextAreaQuest then lays
 * out the right-hand elements top-down by counting text lines and sizes the scrollbar from that
 * total. Abandon and item detail touches act on that stored quest, and onScroll shifts only the
 * right-hand elements.
 */
using UnityEngine;
using System;
using System.Collections;

public class GuiOverlayQuests : GuiHandler {
	private GuiMgr guiMgr;
	private GuiOverlayGame guiGame;
	private ActorPlayer player;
	private GameDataLoader gameData;
	/// <summary>
	/// Passed to the player's quest manager to be filled with the active quests, whose entries are
	/// then read as QuestInstance.
	/// </summary>
	private ArrayList questList;
	private GuiElementGroup group;
	private GuiElement2D[] elemQuest;
	private GuiElement2D elemText;
	/// <summary>
	/// Quest selected in the list; resetTextAreaQuest, onAbandonQuest and onTrackQuest all read it,
	/// so showQuest must have set it before any of them run.
	/// </summary>
	private Quest quest;
	private GuiElement2D elemDetailText;
	private GuiElement2D elemRewardItemText;
	private GuiElement2D[] elemRewardIcons;
	private GuiElement2D[] elemRewardItems;
	private GuiElement2D elemAbandon;

	public GuiOverlayQuests(GuiMgr guiMgr, GuiOverlayGame guiGame, ActorPlayer player) { 
		this.guiMgr = guiMgr;
		this.player = player;
		this.guiGame = guiGame;
		gameData = StateMgr.instance.gameData;
		
		questList = new ArrayList();

		group = guiMgr.createGroup(GROUP_ID, 155, new RectLL(0, -50, GuiMgr.SCREEN_WIDTH, GuiMgr.SCREEN_HEIGHT));
		group.handler = this;
		// The scrollbar sits at x 440 beside the detail area and is 40 by 268 pixels.
		group.CreateScrollbar(new Vector2(440, 0), new Vector2(40, 268), 1000);

		// Vertical bar at x 150 separating the quest name column from the detail text, which
		// starts at x 156.
		Sprite sprLine = guiMgr.CreateGuiBar(150, 0, 6, 270, GuiMgr.SPRITE_LAYER_DEFAULT); 
		guiMgr.CreateSprite(GROUP_ID, sprLine);

		float textAreaTopY = 244;
		float questTextHeight = 32;
		elemQuest = new GuiElement2D[MAX_QUESTS];
		for (int i = 0; i < MAX_QUESTS; i++){
			// Rows stack downward 32 pixels apart from y 244, so row 0 sits at 244 and row 7 at
			// 20.
			elemQuest[i] = guiMgr.CreateLabelButton(GROUP_ID, "              ", new Vector2(4, textAreaTopY - i*questTextHeight), 0, TagInfo.LAYER_GUI_TEXT);
			elemQuest[i].rectPadding = new Vector2(4, 8);
			elemQuest[i].handler = this;
		}
		elemText = guiMgr.CreateLabel(GROUP_ID, string.Empty, new Vector2(156, 0), GuiMgr.TEXT_PREFAB_UPPER_LEFT, TagInfo.LAYER_GUI_TEXT);
	
		elemAbandon = guiMgr.CreateSpriteLabelButton(GROUP_ID, "Abandon Quest", Vector2.zero,
							TagInfo.LAYER_GUI_TEXT, GuiMgr.BUTTON_LARGE);
		elemAbandon.handler = this;
		// onTouch recognises the abandon button by this data tag.
		elemAbandon.SetData("AbandonQuest");
		
		elemDetailText = guiMgr.CreateLabel(GROUP_ID, string.Empty, Vector2.zero, GuiMgr.TEXT_PREFAB_UPPER_LEFT, TagInfo.LAYER_GUI_TEXT);	// kill monsters, goals
		elemRewardItemText = guiMgr.CreateLabel(GROUP_ID, "Choose an item:", Vector2.zero, GuiMgr.TEXT_PREFAB_UPPER_LEFT, TagInfo.LAYER_GUI_TEXT);			// reward items
		elemRewardIcons = new GuiElement2D[Quest.MAX_REWARDS];
		elemRewardItems = new GuiElement2D[Quest.MAX_REWARDS];
		
		// Reward slots are created once at the origin and positioned for each quest in
		// resetTextAreaQuest.
		for (int i = 0; i < Quest.MAX_REWARDS; i++){
			elemRewardIcons[i] = guiMgr.CreateSpriteButton(GROUP_ID, GuiMgr.ICON_EMPTY, Vector2.zero);
			elemRewardIcons[i].handler = this;
			elemRewardItems[i] = guiMgr.CreateLabel(GROUP_ID, string.Empty, Vector2.zero, 0, TagInfo.LAYER_GUI_TEXT);
		}
	}
	
	static int MAX_QUESTS = 8;
	/// <summary>
	/// Line height for laying out the detail column; rows in the quest list use their own 32 pixel
	/// spacing.
	/// </summary>
	static float QUEST_TEXT_HEIGHT = 16;
	
	public static string GROUP_ID = "quests";
	
	// ----------------------------------
	// fillQuests()
	// ----------------------------------	
	private void fillQuests(bool showNoQuestMsg){
		player.questMgr.fillActiveQuests(questList);
		clearHilights();
		
		if (questList.Count < 1){
			// The message appears only when the group is opened through onShowGroup; refreshes
			// after a touch pass false and just hide the group.
			if (showNoQuestMsg){ guiGame.guiMessageTabView.ShowMessage("You don't have any quests.");}
			group.Hide();
			return;
		}
		
		int i = 0;
		foreach (QuestInstance qinst in questList){
			elemQuest[i].SetText(qinst.quest.name);
			// Each filled row carries the quest id as secondary data, which showQuest passes to
			// gameData.getQuest.
			elemQuest[i].SetData("QuestData", qinst.quest.id);
			i++;
		}
		// Rows past the last quest are blanked and given null data, so they no longer carry the
		// quest tag that showQuest and onTouch check.
		for (; i < MAX_QUESTS; i++){
			elemQuest[i].SetText(string.Empty);
			elemQuest[i].SetData(null);
		}
		
		if (questList.Count > 0){
			// After every refill the first quest is highlighted and shown by default.
			showQuest(elemQuest[0]);
		}
	}
	private void showQuest(GuiElement2D elem){
		// Blank rows are ignored, so touching an empty slot changes nothing beyond the highlights
		// onTouch has already cleared.
		if (elem.m_UserData != "QuestData"){ return; }
		
		elem.SetHilighted(true);
		
		quest = gameData.getQuest(elem.m_UserData2);
		resetTextAreaQuest();
	}
	private void clearHilights(){
		for (int i = 0; i < MAX_QUESTS; i++){
			elemQuest[i].SetHilighted(false);
		}
	}
	public override void onTouch( GuiElement2D elem ){ 
		// Highlights are cleared on every touch, so only the row that showQuest selects ends up
		// highlighted.
		clearHilights();
		
		if (elem.m_UserData == "QuestData"){
			showQuest(elem);
		}
		else if (elem.m_UserData == "TrackQuest"){
			onTrackQuest();
			fillQuests(false);
		}
		else if (elem.m_UserData == "AbandonQuest"){
			onAbandonQuest();
			// The list is rebuilt afterwards so an abandoned quest disappears and the first
			// remaining quest is selected, or the group hides if none are left.
			fillQuests(false);
		}
		else if (elem.m_UserData == "ItemDetail"){
			// Passes this group's id along with the looked-up item, then swaps this overlay for
			// the item detail group.
			guiGame.guiItemDetail.setItemInfo(GROUP_ID, gameData.getItem(elem.m_UserData2));
			guiMgr.HideGroup(GROUP_ID);
			guiMgr.ShowGroup(GuiOverlayItemDetail.GROUP_ID);
		}
	}
	private void resetTextAreaQuest(){
		int questStatus = player.questMgr.getQuestStatus(quest.id);
		
		// Layout runs top-down from y 260 in units of QUEST_TEXT_HEIGHT, placing each element at
		// 260 minus the lines so far times 16: with a three-line start text the abandon button
		// lands at 260 - 7*16 = 148 and the summary at 260 - 9*16 = 116.
		float lowerY = 260;
		elemText.SetPosition2D(156, lowerY);
		int numLines = 0;
		TextData td = quest.startText;
			numLines = td.numLines;
		elemText.SetText(td.txt);
		
		numLines += 4;
		elemAbandon.SetPosition2D(200, lowerY-numLines*QUEST_TEXT_HEIGHT);
		elemAbandon.Show();
		numLines+= 2;
		elemDetailText.SetPosition2D(160, lowerY-numLines*QUEST_TEXT_HEIGHT);
		elemDetailText.SetText(quest.getSummaryText(gameData, true, player.questMgr));
		elemDetailText.Show();
		numLines += quest.getSummaryNumLines();
		
		// <item rewards>
		int i = 0;
		if (quest.itemList.Count > 0){
			// Reserves ten lines plus one per goal below the summary before the reward heading.
			numLines += 10;
			numLines += quest.goalList.Count;
		
			elemRewardItemText.SetPosition2D(160, lowerY-numLines*QUEST_TEXT_HEIGHT);
			elemRewardItemText.SetText("Choose an item:");
			elemRewardItemText.Show();
			numLines++;	// to account for the text message above
		
			foreach (string itemId in quest.itemList){
				// Each reward takes three lines; the icon sits at the new line count, and the name
				// sits one line (16 pixels) higher and 50 pixels further right.
				numLines += 3;
				Item item = gameData.getItem(itemId);
				elemRewardIcons[i].m_Sprite.SetToIcon(item.iconId);
				elemRewardIcons[i].SetData("ItemDetail", item.id);
				elemRewardItems[i].SetText(item.name);
				elemRewardIcons[i].SetPosition2D(160, lowerY-numLines*QUEST_TEXT_HEIGHT);
				elemRewardItems[i].SetPosition2D(200+10, lowerY-(numLines-1)*QUEST_TEXT_HEIGHT);
				elemRewardIcons[i].Show();
				elemRewardItems[i].Show();
				i++;
			}
		}
		else {
			elemRewardItemText.SetText(string.Empty);
		}
		// Unused slots lose the ItemDetail tag, so touching them no longer opens item detail.
		for (int j = i; j < Quest.MAX_REWARDS; j++){	// fill in the rest with blanks
			elemRewardItems[j].SetText(string.Empty);
			elemRewardIcons[j].m_Sprite.SetToIcon(GuiMgr.ICON_EMPTY);
			elemRewardIcons[j].SetData(string.Empty, string.Empty);
			elemRewardItems[j].Hide();
		}
		// </item rewards>
		
		float textSize = numLines*QUEST_TEXT_HEIGHT;
		// Below 200 pixels the content fits, so scrolling is disabled: 12 lines give 192, while 13
		// lines give 208 and set the scroll range to the laid-out height.
		if (textSize < 200){
			group.setEnableScrollbar(false);
			group.resetScrollBar(200);	// so the up/down scroller doesn't move
		}
		else {
			group.setEnableScrollbar(true);
			group.resetScrollBar(textSize);
		}
	}
	private void onAbandonQuest(){
		// Guards against acting on a quest that is no longer active, such as one already removed.
		if (!player.questMgr.isActive(quest.id)){
			guiGame.guiMessageTabView.ShowMessage("You have already abandoned that quest.");
			return;
		}
		
		player.questMgr.removeActiveQuest(quest.id);
		guiGame.guiMessageTabView.ShowMessage("Quest abandoned.");
	}
	private void onTrackQuest(){
		if (!player.questMgr.isActive(quest.id)){
			guiGame.guiMessageTabView.ShowMessage("You don't have this quest.");
			return;
		}
		
		player.questMgr.setCurrentQuestToTrack(quest.id);
		guiGame.guiMessageTabView.ShowMessage("You are now tracking this quest.");
	}
	
	private void processQuestCompleted(Item rewardItem){
	}
	public override void onScroll(Vector2 posDelta, float currentScrollValue){
		// Only the detail column moves vertically; the quest name buttons and the divider stay
		// fixed.
		elemText.Move2D(0, posDelta.y);
		elemAbandon.Move2D(0, posDelta.y);
		elemDetailText.Move2D(0, posDelta.y);
		elemRewardItemText.Move2D(0, posDelta.y);
		for (int i = 0; i < Quest.MAX_REWARDS; i++){
			elemRewardIcons[i].Move2D(0, posDelta.y);
			elemRewardItems[i].Move2D(0, posDelta.y);
		}
	}
	public override void onShowGroup( GuiElementGroup group ){ 
		fillQuests(true);	
	}
} // end class
