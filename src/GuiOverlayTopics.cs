/*
 * Runs a conversation panel for an NPC or an item. A fixed column of label buttons lists fixed
 * entries (Greeting, Trade or Back), then topics, then quests, and a text area to the right shows
 * the chosen entry. fillNpcTopics or fillItemTopics must run first: it sets either npc or item and
 * leaves the other null, and onTouch picks its branch from that. Each button holds a tag in
 * m_UserData and an id in m_UserData2, which onTouch uses to choose an action. Quest details and
 * rewards live in a second group that is visible only while currentTextPanel is the quest panel.
 * Dialog results return through onModalDialogClosed, keyed by modalAction.
 */
using System;
using System.Collections;
using UnityEngine;

public class GuiOverlayTopics : GuiHandler {
	
	public static string GROUP_ID = "topics";
	/// <summary>
	/// Second group holding the quest action button, the quest summary and the reward slots, so
	/// they can be hidden while a plain topic is displayed.
	/// </summary>
	public static string REWARD_GROUP_ID = "topicReward";
	
	/// <summary>
	/// Size of the fixed button pool built in the constructor; the fill methods overwrite slots by
	/// index and blank the unused tail instead of creating or destroying buttons.
	/// </summary>
	protected static int MAX_TOPICS = 20;
	/// <summary>
	/// Converts line counts into pixels for scroll extents and vertical offsets; for example, 20
	/// lines * 16 = 320 px.
	/// </summary>
	protected static float TOPIC_TEXT_HEIGHT = 16; // aprox.
	/// <summary>
	/// Values for currentTextPanel; onScroll and onShowGroup treat the quest panel differently
	/// because it also uses the reward group.
	/// </summary>
	protected static int TEXT_PANEL_TOPIC = 0;
	protected static int TEXT_PANEL_QUEST = 1;
	
	protected GuiMgr guiMgr;
	protected GuiOverlayGame guiGame;
	protected ActorPlayer player;
	protected GameDataLoader gameData;
	protected Npc npc;
	protected Item item;
	/// <summary>
	/// Topics currently listed, in slot order starting at startTopicIndex; fillSubTopics inserts
	/// into it and redraws the buttons from it. Quests are not stored here; they are drawn after
	/// the topics.
	/// </summary>
	protected ArrayList topicList;
	
	protected GuiElementGroup group;
	protected String groupBack;
	protected GuiElement2D elemTargetName;
	protected GuiElement2D[] elemTopic;
	protected GuiElement2D elemText;
	
	// Quest stuff.
	protected Quest quest;
	protected GuiElement2D elemDetailText;
	protected GuiElement2D elemRewardItemText;
	protected GuiElement2D[] elemRewardIcons;
	protected GuiElement2D[] elemRewardItems;
	protected GuiElement2D elemQuestButton;
	protected bool showQuestMarker;
	
	// Indexes of various topic buttons, subject to change.
	protected int startTopicIndex;
	
	/// <summary>
	/// Records which kind of content last filled elemText.
	/// </summary>
	protected int currentTextPanel;
	
	/// <summary>
	/// Tag for the dialog that is currently open; it is set just before each showModalDialog so
	/// that onModalDialogClosed knows how to read the result.
	/// </summary>
	protected String modalAction;
	/// <summary>
	/// Last topic displayed; the ability confirmation reads its cost and ability after the dialog
	/// closes.
	/// </summary>
	protected Topic currentTopic;


	/**
	* Constructor
	*/
	public GuiOverlayTopics(GuiMgr guiMgr, GuiOverlayGame guiGame, ActorPlayer player) {
		this.guiMgr = guiMgr;
		this.player = player;
		this.guiGame = guiGame;
		
		gameData = StateMgr.instance.gameData;		
		topicList = new ArrayList();
		
		// This object is the group's handler, so scroll and show callbacks for the group come back
		// to onScroll and onShowGroup.
		group = guiMgr.createGroup( GROUP_ID, 185, new RectLL( 0, -50, GuiMgr.SCREEN_WIDTH, GuiMgr.SCREEN_HEIGHT) );
		group.handler = this;
		group.CreateScrollbar(new Vector2(440,0), new Vector2(40, 268), 1000f);
		// Vertical bar at x 150 that separates the topic column from the text column, which starts
		// at x 156.
		Sprite sprite1 = guiMgr.CreateGuiBar( 150, 0, 6, 270, GuiMgr.SPRITE_LAYER_DEFAULT );
		guiMgr.CreateSprite( GROUP_ID, sprite1);	
		
		
		elemTargetName = guiMgr.CreateLabel( GROUP_ID, String.Empty, Vector2.zero, GuiMgr.TEXT_PREFAB_UPPER_RIGHT, TagInfo.LAYER_GUI_TEXT_TOP ); 
		elemTargetName.SetPosition2D( GuiMgr.SCREEN_WIDTH - 2, GuiMgr.SCREEN_HEIGHT - 1 );
		
		
		// topics on left side...
		float topicStartY = 244;
		float topicSpacingY = 32;
		elemTopic = new GuiElement2D[MAX_TOPICS];
		// Buttons stack downward 32 px apart from y 244: slot 0 sits at 244, slot 1 at 212 and
		// slot 7 at 20.
		for (int x = 0; x < MAX_TOPICS; x++) {
			elemTopic[x] = guiMgr.CreateLabelButton( GROUP_ID, "              ", 
				new Vector2( 4, topicStartY - x * topicSpacingY ), 0, TagInfo.LAYER_GUI_TEXT); 
			elemTopic[x].rectPadding = new Vector2(4, 8);
			elemTopic[x].handler = this;
		}
		
		//
		// Large text portion...
		//		
		elemText = guiMgr.CreateLabel( GROUP_ID, String.Empty, new Vector2( 156, 0), GuiMgr.TEXT_PREFAB_UPPER_LEFT, TagInfo.LAYER_GUI_TEXT);
		
		
		//
		//  Quest Stuff
		//
		guiMgr.createGroup( REWARD_GROUP_ID, 185, new RectLL( 0, -50, GuiMgr.SCREEN_WIDTH, GuiMgr.SCREEN_HEIGHT) );
		// The reward group's return value is not kept; its elements are added and toggled through
		// REWARD_GROUP_ID.
		elemQuestButton = guiMgr.CreateSpriteLabelButton( REWARD_GROUP_ID, String.Empty, Vector2.zero, TagInfo.LAYER_GUI_TEXT, GuiMgr.BUTTON_LARGE ); 
		elemQuestButton.handler = this;
		
		elemDetailText = guiMgr.CreateLabel( REWARD_GROUP_ID, String.Empty, Vector2.zero, GuiMgr.TEXT_PREFAB_UPPER_LEFT, TagInfo.LAYER_GUI_TEXT);
		
		elemRewardItemText = guiMgr.CreateLabel( REWARD_GROUP_ID, "Choose an item:", Vector2.zero, GuiMgr.TEXT_PREFAB_UPPER_LEFT, TagInfo.LAYER_GUI_TEXT);
			
		// reward icons and text
		elemRewardIcons = new GuiElement2D[Quest.MAX_REWARDS];
		// One icon button and one name label for each possible reward; resetTextAreaQuest gives
		// them their positions later.
		elemRewardItems = new GuiElement2D[Quest.MAX_REWARDS];
		for (int x = 0; x < Quest.MAX_REWARDS; x++) {
			elemRewardIcons[x] = guiMgr.CreateSpriteButton( REWARD_GROUP_ID, GuiMgr.ICON_EMPTY, Vector2.zero); 
			elemRewardIcons[x].handler = this;
			elemRewardItems[x] = guiMgr.CreateLabel( REWARD_GROUP_ID, String.Empty, Vector2.zero, 0, TagInfo.LAYER_GUI_TEXT);
		}
	}
	
	/**
	* Populates the topics list with npc topics, also sets to to 
	* 'current' npc.
	*/
	public void fillNpcTopics(Npc npc) {
		// Makes npc the current target and clears item so that onTouch takes the NPC branch. Slot
		// 0 is Greeting, slot 1 is Trade for merchants, then come the filtered topics, then the
		// quests.
		topicList.Clear();
		this.npc = npc;
		item = null; 
		showQuestMarker = true;
		player.achievementMgr.ensureAchievement( npc.id, Achievement.ACHIEVEMENT_TYPE_NPC );
		
		elemTargetName.SetText( npc.name );
		// Showing the greeting also hides the reward group through resetTextArea(TextData).
		resetTextArea(npc.greeting);
		elemTopic[0].SetText("Greeting");
		elemTopic[0].SetData("Greeting");
		elemTopic[0].SetHilighted(true);
		
		// First slot after the fixed entries; fillSubTopics redraws from here, so Greeting and
		// Trade stay in place.
		startTopicIndex = 1;
		// 'trade' only if merchant
		if (npc.isMerchant) {
			startTopicIndex = 2;
			elemTopic[1].SetText("Trade");
			elemTopic[1].SetData("Trade");
		}
		
		int start = startTopicIndex;		
		foreach( String topicId in npc.topicList) {
			// The level range includes the minimum and excludes the maximum: minLevel 5 with
			// maxLevel 10 admits levels 5 to 9.
			Topic topic = gameData.getTopic( topicId );
			// Skip any topic that player is not the appropriate level, or that has a
			// negative or not acceptable alignment
			if (player.level >= topic.minLevel 
				&& player.level < topic.maxLevel
			){
				// An alignment of -1 or lower matches every player; any other value must equal the
				// player's current alignment.
				if (topic.alignment <= -1 || topic.alignment == player.factionMgr.currentAlignment) {
					// An empty prerequisite means no prior quest is required.
					if (topic.questPrereq == String.Empty || player.questMgr.isCompleted( topic.questPrereq) ){ 
						topicList.Add(topic);
						elemTopic[start].SetText( topic.name);
						elemTopic[start].SetData("Topic", topic.id);
						start++;
					}
				}
			}
		}	
		// Quests continue from the first free slot; fillQuestsNpc also blanks every slot after
		// them.
		fillQuestsNpc(start);
	}
	
	/**
	* Populates the topics list with item topics and quests, also sets 
	* to to 'current' item.
	*/
	public void fillItemTopics(Item item) {
		// Clears npc so that onTouch takes the item branch. Slot 0 becomes Back and is not
		// highlighted, and item topics are listed without any filtering.
		topicList.Clear();
		npc = null;
		this.item = item;
		showQuestMarker = true;
		
		
		// Wraps the item name as one line of text so it can use the same text-area reset as a
		// greeting.
		TextData td = new TextData();
		td.txt = item.name;
		td.numLines = 1;
		resetTextArea(td);
		elemTopic[0].SetText("Back");
		elemTopic[0].SetData("Back");
		elemTopic[0].SetHilighted(false);
		
		startTopicIndex = 1;
		
		int start = startTopicIndex;		
		foreach( String topicId in item.topicList) {
			Topic topic = gameData.getTopic( topicId );
			topicList.Add(topic);
			elemTopic[start].SetText( topic.name);
			elemTopic[start].SetData("Topic", topic.id);
			start++;
		}	
		fillQuestForItem(start);
	}
	
	/// <summary>
	/// Start quests are listed when their prerequisites are met and they are not completed. End
	/// quests are listed when they are not completed, not inactive and not already listed. Quest
	/// names get a "*" prefix when showQuestMarker is set, and both fill methods set it true.
	/// </summary>
	private void fillQuestsNpc(int startIndex) {
		int start = startIndex;
		foreach (String questId in npc.questStartList) {
			Quest quest = gameData.getQuest(questId);
			
			int status = player.questMgr.getQuestStatus(quest.id);
			if (quest.isPrereqsComplete(player.questMgr)) {
				if (!player.questMgr.isCompleted(quest.id)) {
					if (showQuestMarker) {
						elemTopic[start].SetText("*" + quest.name);
					}
					else {
						elemTopic[start].SetText(quest.name);
					}
					elemTopic[start].SetData("QuestData", quest.id);
					elemTopic[start].SetHilighted(false);
					start++;
				}
			}
		}
		
		foreach (String questId in npc.questEndList) {
			Quest quest = gameData.getQuest(questId);

			int status = player.questMgr.getQuestStatus(quest.id);
			if (!player.questMgr.isCompleted(quest.id)) {
				// Looks only at slots below start, so a quest that this NPC both starts and ends
				// appears once.
				if (!findQuestInTopics(quest.id, start)) { // dont allow dupes
					// Only quests the player has already accepted are offered from the end list.
					if (status != QuestMgr.QUEST_STATUS_INACTIVE) {
						if (showQuestMarker) {
							elemTopic[start].SetText("*" + quest.name);
						}
						else {
							elemTopic[start].SetText(quest.name);
						}
						elemTopic[start].SetData("QuestData", quest.id);
						elemTopic[start].SetHilighted(false);
						start++;
					}
				}
			}
		}
		
		// Null data makes onTouch ignore these slots, and the empty text removes entries left over
		// from an earlier fill.
		for (; start < MAX_TOPICS; start ++) {
			elemTopic[start].SetText(String.Empty);
			elemTopic[start].SetHilighted(false);
			elemTopic[start].SetData((string)null);
		}
	}
	
	/// <summary>
	/// Returns whether any slot from 0 to maxIndex - 1 holds questId as its second data value.
	/// </summary>
	private bool findQuestInTopics(string questId, int maxIndex) {
		for(int i = 0; i < maxIndex; i++) {
			if (elemTopic[i].m_UserData2 == questId ) {
				return true;
			}
		}
		return false;
	}
	
	/// <summary>
	/// An item offers at most one quest, its start quest, whatever the player's status for it.
	/// </summary>
	private void fillQuestForItem(int startIndex) {
		int start = startIndex;
		if (item.startQuestId != String.Empty) {
			Quest quest = gameData.getQuest(item.startQuestId);
			if (showQuestMarker) {
				elemTopic[start].SetText("*" + quest.name);
			}
			else {
				elemTopic[start].SetText(quest.name);
			}
			elemTopic[start].SetData("QuestData", quest.id);
			start++;
		} 
				
		for (; start < MAX_TOPICS; start ++) {
			elemTopic[start].SetText(String.Empty);
			elemTopic[start].SetHilighted(false);
			elemTopic[start].SetData((string)null);
		}		
	}
	/**
	* Adds subtopics to the current topic list.
	*/
	private void fillSubTopics(Topic topic, bool removeParentTopic) {
		// insert subtopics right after the parent in order
		int index = topicList.IndexOf(topic);
		if (removeParentTopic) {
			topicList.Remove(topic);
		}
		ArrayList newTopics = new ArrayList();
		foreach( String topicId in topic.topicList) {
			Topic newTopic = gameData.getTopic( topicId );
			// Subtopics already in the list are skipped, so touching the same topic twice adds
			// nothing.
			if (!topicList.Contains(newTopic)) {
				newTopics.Add( newTopic );
			}
		}
		// Example: the list [A, B] and a touch on A whose subtopics are [C, B]. index is 0,
		// newTopics is [C], and the list becomes [A, C, B].
		topicList.InsertRange(index + 1, newTopics);
		
		// Redraws every topic from startTopicIndex; the quests are then redrawn after them,
		// shifted down by the number of inserted subtopics.
		int start = startTopicIndex;
		foreach (Topic newTopic in topicList) {
			elemTopic[start].SetText( newTopic.name );
			elemTopic[start].SetData("Topic", newTopic.id);
			start++;
		}
		fillQuests(start);
	}
	
	/// <summary>
	/// The quest source follows the current target: the NPC's start and end lists, or the item's
	/// start quest.
	/// </summary>
	private void fillQuests(int index) {
		if (npc != null) {
			fillQuestsNpc(index);
		}
		else {
			fillQuestForItem(index);
		}
	}
    
    /** 
	 * Called when a GuiElement2D is touched.
	 * 
	 * @param elem The element that was touched.
	 */
	public override void onTouch( GuiElement2D elem ) {
		// All highlights are cleared first; only the quest and topic branches highlight the
		// touched element again, and Greeting re-highlights slot 0 through fillNpcTopics. The
		// quest button and reward icons also route here and use the same tags.
		for (int x = 0; x < MAX_TOPICS; x++) {
			elemTopic[x].SetHilighted(false);
		}
		if (npc != null) { // NPC..
			if (elem.m_UserData == "Greeting") {
				fillNpcTopics(npc);
			}
			else if (elem.m_UserData != null) {
				if (elem.m_UserData == "QuestData") {
					quest = gameData.getQuest( elem.m_UserData2 );
					resetTextAreaQuest();
					elem.SetHilighted(true);
				}
				else if (elem.m_UserData == "Trade") {
					// Switches the tab view to the trade tab, then shows only the tab view group,
					// which hides this overlay.
					guiGame.guiTabView.setCurrentTabGroup( GuiOverlayTrade.GROUP_ID);
					guiMgr.ShowOnlyGroup( GuiOverlayTabView.GROUP_ID );
				}
				else if (elem.m_UserData == "Topic") {
					// A topic shows its text, expands its subtopics in place and teaches its
					// recipe if it has one.
					Topic topic = gameData.getTopic( elem.m_UserData2 );
					resetTextArea(topic);
					fillSubTopics(topic, false);
					if (topic.recipeId != String.Empty) {
						onReadRecipe(topic.recipeId);
					}
					elem.SetHilighted(true);
				}
				else if (elem.m_UserData == "AcceptQuest") {
					onAcceptQuest();
				}
				else if (elem.m_UserData == "CompleteQuest") {
					onCompleteQuest();
				}
				else if (elem.m_UserData == "ItemDetail") {
					// Reward icons carry this tag. Both of this overlay's groups are hidden before
					// the item detail group is shown, and the detail overlay receives GROUP_ID
					// together with the item.
					guiGame.guiItemDetail.setItemInfo(GROUP_ID, gameData.getItem(elem.m_UserData2));
					guiMgr.HideGroup(GROUP_ID);
					guiMgr.HideGroup(REWARD_GROUP_ID);
					guiMgr.ShowGroup(GuiOverlayItemDetail.GROUP_ID);
				}
			}
		}
		else if (item != null && elem.m_UserData != null) {
			// Works like the NPC branch, except that Back replaces Greeting and there is no Trade
			// entry.
			if (elem.m_UserData == "QuestData") {
				quest = gameData.getQuest( elem.m_UserData2 );
				resetTextAreaQuest();
				elem.SetHilighted(true);
			}
			else if (elem.m_UserData == "Back") {
				// Returns to the tab view and hides this overlay.
				guiMgr.ShowOnlyGroup( GuiOverlayTabView.GROUP_ID );
			}
			else if (elem.m_UserData == "Topic") {
				Topic topic = gameData.getTopic( elem.m_UserData2 );
				resetTextArea(topic);
				fillSubTopics(topic, false);
				if (topic.recipeId != String.Empty) {
					onReadRecipe(topic.recipeId);
				}
				elem.SetHilighted(true);
			}
			else if (elem.m_UserData == "AcceptQuest") {
				onAcceptQuest();
			}
			else if (elem.m_UserData == "CompleteQuest") {
				onCompleteQuest();
			}
			else if (elem.m_UserData == "ItemDetail") {
				guiGame.guiItemDetail.setItemInfo(GROUP_ID, gameData.getItem(elem.m_UserData2));
				guiMgr.HideGroup(GROUP_ID);
				guiMgr.HideGroup(REWARD_GROUP_ID);
				guiMgr.ShowGroup(GuiOverlayItemDetail.GROUP_ID);
			}
			
		}
	}
	
	private void onReadRecipe(String recipeId) {
		// A recipe is added only when the player lacks it; either way the player gets a message.
		if (recipeId != String.Empty) {
			if (!player.craftingMgr.hasRecipe( recipeId ) ) {
				player.craftingMgr.addCraftingRecipe( recipeId );
				guiGame.guiMessageTabView.ShowMessage( "You learned a new crafting recipe." );
			}
			else {
				guiGame.guiMessageTabView.ShowMessage( "You already have that crafting recipe." );
			}
		}
	}
	
	
	/// <summary>
	/// Used for the greeting and the item name: it places the text at the top, sizes the scroll
	/// range and hides the reward group.
	/// </summary>
	private void resetTextArea(TextData textData) {
		currentTextPanel = TEXT_PANEL_TOPIC;
		elemText.SetPosition2D( 156, 260 );
		string txt = textData.txt;
		int totalLines = textData.numLines;
		elemText.SetText( txt);
		
		// Text shorter than 270 px needs no scrolling: 16 lines give 256 px and the scrollbar is
		// disabled, while 17 lines give 272 px and it is enabled.
		float scrollSize = totalLines * TOPIC_TEXT_HEIGHT;
		if (scrollSize < 270) {
			group.setEnableScrollbar( false );
			group.resetScrollBar(270);
		}
		else {
			group.setEnableScrollbar( true );
			group.resetScrollBar(scrollSize);
		}
		MonoBehaviour.print("resetTextArea TextData, totalLines: " + totalLines + " scrollSize: " + scrollSize);
		
		guiMgr.HideGroup(REWARD_GROUP_ID);
		
	}
	
	private void resetTextArea(Topic topic) {
		// Also stores the topic in currentTopic so that the ability confirmation can use it later.
		player.achievementMgr.ensureAchievement(topic.id, Achievement.ACHIEVEMENT_TYPE_TOPIC);
		currentTextPanel = TEXT_PANEL_TOPIC;
		currentTopic = topic;
		elemText.SetPosition2D( 156, 260 );
		
		string txt = string.Empty;
		int totalLines = 0;
		// Player text longer than one character is shown as a lead-in; otherwise the topic name
		// becomes a heading counted as one line. For example, 10 text lines plus the heading give
		// 11 lines, which is 176 px, so there is no scrollbar.
		if (topic.playerText.txt.Length > 1) { 
			txt = topic.playerText.txt + "\n\n" + topic.text.txt;
			totalLines = topic.playerText.numLines + topic.text.numLines;
		}
		else {
			txt = "-- " + topic.name + " --\n\n" + topic.text.txt;
			totalLines = 1 + topic.text.numLines;
		}
		elemText.SetText( txt);
		
		float scrollSize = totalLines * TOPIC_TEXT_HEIGHT;
		if (scrollSize < 270) {
			group.setEnableScrollbar( false );
			group.resetScrollBar(270);
		}
		else {
			group.setEnableScrollbar( true );
			group.resetScrollBar(scrollSize);
		}
		MonoBehaviour.print("resetTextArea Topic, totalLines: " + totalLines + " scrollSize: " + scrollSize);
		
		guiMgr.HideGroup(REWARD_GROUP_ID);
		
		// A topic with an ability opens an OK/Cancel dialog. The cost is shown only when it is
		// positive, and the answer is handled under ConfirmAbility in onModalDialogClosed.
		if (topic.abilityId != String.Empty) {
			modalAction = "ConfirmAbility";
			int cost = topic.getCost();
			Ability ability = StateMgr.instance.gameData.getAbility(topic.abilityId);
			String msg = ability.name;
			if (cost > 0) {
				msg += ("\nCost: " + cost + " gold" );
			}
			guiGame.guiMessageTabView.Hide();
			guiMgr.guiConfirm.setDialogInfo( msg, GuiDialogConfirm.MODE_OK_CANCEL );
			guiMgr.showModalDialog( guiMgr.getGroup( GuiDialogConfirm.GROUP_ID ), this );
		}
	}
	
	/// <summary>
	/// True only when an NPC is current and it is the quest's end NPC; while an item is current
	/// this is always false.
	/// </summary>
	private bool canNpcEndQuest(Quest questToEnd) {
		if (npc == null) {
			return false;
		}
		if (questToEnd.endQuestNpcId == npc.id) {
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// Picks the quest text by status, then stacks the action button, summary, reward header and
	/// reward rows below it. Each one is placed totalLines * 16 px down from y 260, and totalLines
	/// keeps growing as elements are added.
	/// </summary>
	private void resetTextAreaQuest() {
		currentTextPanel = TEXT_PANEL_QUEST;
		int status = player.questMgr.getQuestStatus( quest.id );

		float yPos = 260;
		elemText.SetPosition2D( 156, yPos );
		int totalLines = 0;
		guiMgr.ShowGroup(REWARD_GROUP_ID);
		TextData textData = null;
		
		// Order matters. Inactive and in-progress quests are checked first, so for any other
		// status an NPC that cannot end the quest shows the progress text; only the ending NPC
		// shows the end text.
		if (status == QuestMgr.QUEST_STATUS_INACTIVE) {
			textData = quest.startText;
		}
		else if (status == QuestMgr.QUEST_STATUS_IN_PROGRESS) {
			textData = quest.progressText;
		}
		else if (!canNpcEndQuest(quest)) {
			textData = quest.progressText;
		}
		else if (status == QuestMgr.QUEST_STATUS_GOALS_COMPLETED) {
			textData = quest.endText;
		}
		else if (status == QuestMgr.QUEST_STATUS_QUEST_COMPLETED) {
			elemText.SetText("*Quest Completed*");
			return;
		}
		totalLines = textData.numLines;
		elemText.SetText( textData.txt );
		
		// set button according to status
		if (status == QuestMgr.QUEST_STATUS_INACTIVE) {
			// Leaves a six-line gap below the text: with 10 text lines the button sits at 260 - 16
			// * 16 = 4.
			totalLines += 6;
			elemQuestButton.SetText( "Accept Quest" );
			elemQuestButton.SetData( "AcceptQuest" );
			elemQuestButton.SetPosition2D( 200, yPos - totalLines * TOPIC_TEXT_HEIGHT );
			elemQuestButton.Show();
		}
		else if (status == QuestMgr.QUEST_STATUS_IN_PROGRESS || !canNpcEndQuest(quest)) {
			totalLines += 6;
			elemQuestButton.SetText( "*Quest Accepted*" );
			// Null data makes a touch on this button do nothing in onTouch.
			elemQuestButton.SetData(null);
			elemQuestButton.SetPosition2D( 200, yPos - totalLines * TOPIC_TEXT_HEIGHT );
			elemQuestButton.Show();
		}
		else if (status == QuestMgr.QUEST_STATUS_GOALS_COMPLETED) {
			totalLines += 6;
			elemQuestButton.SetText( "Complete Quest" );
			elemQuestButton.SetData( "CompleteQuest" );
			elemQuestButton.SetPosition2D( 200, yPos - totalLines * TOPIC_TEXT_HEIGHT );
			elemQuestButton.Show();
		}
		else if (status == QuestMgr.QUEST_STATUS_QUEST_COMPLETED) {
			hideRewardInfo();
			elemDetailText.Hide();
		}
		
		// show the title and steps..
		totalLines += 2;
		// The summary sits two lines below the button. The flag passed to getSummaryText is false
		// only for inactive quests.
		elemDetailText.SetPosition2D( 160, yPos - totalLines * TOPIC_TEXT_HEIGHT );
		if (status == QuestMgr.QUEST_STATUS_INACTIVE) {
			elemDetailText.SetText( quest.getSummaryText(gameData, false, player.questMgr) );
		}
		else {
			elemDetailText.SetText( quest.getSummaryText(gameData, true, player.questMgr) );
		}
		elemDetailText.Show();
		
		totalLines += quest.getSummaryNumLines();
		
		// show the reward options..
		
		int rewardIndex = 0;
		// The reward header drops 9 lines plus one per goal below the summary. Each reward row
		// sits 3 lines lower than the one before, with its name label one line above the icon's
		// offset and 50 px to the right.
		if (quest.itemList.Count > 0) {
			totalLines += ( 9 + quest.goalList.Count );
			elemRewardItemText.SetPosition2D( 160, yPos - totalLines * TOPIC_TEXT_HEIGHT );
			elemRewardItemText.SetText( "Choose an item:" );
			elemRewardItemText.Show();
			
			totalLines ++;
			foreach( String itemId in quest.itemList) {
				totalLines += 3;
				Item item = gameData.getItem(itemId);
				elemRewardIcons[rewardIndex].m_Sprite.SetToIcon( item.iconId );
				elemRewardIcons[rewardIndex].SetData("ItemDetail", item.id );
				elemRewardItems[rewardIndex].SetText( item.name );
				elemRewardIcons[rewardIndex].SetPosition2D( 160, yPos - totalLines * TOPIC_TEXT_HEIGHT );
				elemRewardItems[rewardIndex].SetPosition2D( 210, yPos - (totalLines - 1) * TOPIC_TEXT_HEIGHT );
				elemRewardIcons[rewardIndex].Show();
				elemRewardItems[rewardIndex].Show();
				rewardIndex++;
			}
		}
		else {
			elemRewardItemText.SetText( String.Empty );
		}
		// Unused reward slots lose their label text and get empty tag data, so touching their
		// icons matches no branch in onTouch.
		for (int x = rewardIndex; x < Quest.MAX_REWARDS; x++) {
			elemRewardItems[x].SetText(String.Empty);
			elemRewardIcons[x].SetData(String.Empty, String.Empty);
			elemRewardIcons[x].m_Sprite.SetToIcon( GuiMgr.ICON_EMPTY );
			elemRewardItems[x].Hide();
		}
			
		// reset scrollbar		
		float scrollSize = totalLines * TOPIC_TEXT_HEIGHT;
		// The quest panel uses a 200 px threshold, compared with 270 px for topic text.
		if (scrollSize < 200) {
			group.setEnableScrollbar( false );
			group.resetScrollBar(200);
		}
		else {
			group.setEnableScrollbar( true );
			group.resetScrollBar(scrollSize);
		}
		
		MonoBehaviour.print("resetTextArea Quest, totalLines: " + totalLines + " scrollSize: " + scrollSize);
	}
	
	private void hideRewardInfo() {
		elemRewardItemText.SetText( String.Empty );
		for (int x = 0; x < Quest.MAX_REWARDS; x++) {
			elemRewardItems[x].SetText(String.Empty);
			elemRewardIcons[x].SetData(String.Empty, String.Empty);
			elemRewardIcons[x].m_Sprite.SetToIcon( GuiMgr.ICON_EMPTY );
			elemRewardItems[x].Hide();
		}
	}
	
	/// <summary>
	/// Refuses a quest that is already active. Any accept item is granted first, and a negative
	/// slot from the inventory aborts before the quest is registered. Then the quest is added and
	/// an OK dialog tagged QuestAccepted is opened.
	/// </summary>
	private void onAcceptQuest() {
		if (player.questMgr.isActive(quest.id)) {
			guiGame.guiMessageTabView.ShowMessage( "You have already accepted that quest." );
			return;
		}
		if (quest.itemOnAccept != String.Empty) {
			int slot = player.inventory.addItemInstance( new ItemInstance( gameData.getItem(quest.itemOnAccept) ));
			if (slot < 0) {
				guiGame.guiMessageTabView.ShowMessage( "Accept Quest Failed: Inventory is full.");
				return;
			}
		}
		
		player.questMgr.addActiveQuest( quest.id );
		elemQuestButton.SetText( "*Quest Accepted*" );
		modalAction = "QuestAccepted";
		String msg = "Quest Accepted\n\n";
		msg += quest.getSummaryTextSimple(gameData, false, player.questMgr);
		guiMgr.guiConfirm.setDialogInfo( msg, GuiDialogConfirm.MODE_OK );
		guiMgr.showModalDialog( guiMgr.getGroup( GuiDialogConfirm.GROUP_ID ), this );
	}
	/// <summary>
	/// With more than one reward item a chooser dialog opens; with one or none, the quest completes
	/// at once with a null reward item.
	/// </summary>
	private void onCompleteQuest() {
		if (player.questMgr.isCompleted(quest.id)) {
			guiGame.guiMessageTabView.ShowMessage( "You already completed this Quest.");
			return;
		}
		
		if (quest.itemList.Count > 1) { // choose reward via modal dialog
			modalAction = "ChooseReward";
			guiGame.guiChooseReward.configQuest(quest);
			guiMgr.showModalDialog( guiMgr.getGroup( GuiDialogChooseReward.GROUP_ID ), this );
		}
		else {
			processQuestCompleted(null);
		}
	}
	
	public override void onModalDialogClosed( GuiElementGroup group ) {
		if (modalAction == "ChooseReward") {
			// result is an index into quest.itemList; a value below 0 completes nothing.
			if (guiGame.guiChooseReward.result > -1) {
				Item item = gameData.getItem( (String)quest.itemList[ guiGame.guiChooseReward.result ] );
				processQuestCompleted (item);
			}
		}
		else if (modalAction == "ConfirmAbility") {
			// Gold is checked only after confirmation and is deducted before the ability is
			// activated; the cost comes from currentTopic.
			if (guiMgr.guiConfirm.result == GuiDialogConfirm.RESULT_OK) {
				// check if player has enough gold
				int cost = currentTopic.getCost();
				if (cost > player.inventory.gold) {
					guiGame.guiMessageTabView.ShowMessage("Not enough gold." );
					return;
				}
				player.inventory.addGold( - cost);
				Ability ability = GameDataMgr.instance.gameDataLoader.getAbility( currentTopic.abilityId );
				// For the single ability id tested here, the player's targetInfo is passed as the
				// second target; every other ability gets the external target info for both.
				if (ability.id == "A40") {
					StateMgr.instance.gameEventMgr.onActivateAbility( 
						player.getExternalTargetInfo(), player.targetInfo, ability, 1, 0, 0, false, false
					);
				}
				else {
					StateMgr.instance.gameEventMgr.onActivateAbility( 
						player.getExternalTargetInfo(), player.getExternalTargetInfo(), ability, 1, 0, 0, false, false
					);
				}
			}
		}
		else if (modalAction == "QuestCompleted") {
			if (npc != null) {
				
			}
		}
		else if (modalAction == "QuestAccepted") {
			if (npc != null) {
			}
		}
	}
	
	/// <summary>
	/// Completes the quest with the chosen reward, which may be null, then shows the reward summary
	/// in an OK dialog tagged QuestCompleted.
	/// </summary>
	private void processQuestCompleted(Item rewardItem) {
		player.questMgr.onCompleteQuest( quest.id, rewardItem );
		modalAction = "QuestCompleted";
		string msg = quest.getRewardSummary(rewardItem);
		guiMgr.guiConfirm.setDialogInfo( msg, GuiDialogConfirm.MODE_OK );
		guiMgr.showModalDialog( guiMgr.getGroup( GuiDialogConfirm.GROUP_ID ), this );
	}
	
	/// <summary>
	/// Moves the text by the scroll delta. On the quest panel, the button, summary and reward
	/// elements move too so the stack stays aligned.
	/// </summary>
	public override void onScroll( Vector2 posDelta, float currentScrollValue ) {
		elemText.Move2D( 0, posDelta.y );
		
		if (currentTextPanel == TEXT_PANEL_QUEST) {
			elemQuestButton.Move2D( 0, posDelta.y );
			elemDetailText.Move2D( 0, posDelta.y );
			elemRewardItemText.Move2D( 0, posDelta.y );
			for (int x = 0; x < Quest.MAX_REWARDS; x++) {
				elemRewardIcons[x].Move2D( 0, posDelta.y );
				elemRewardItems[x].Move2D( 0, posDelta.y);
			}
		}
	}
	
	/// <summary>
	/// Whenever a group reports being shown here, the reward group's visibility is set to match the
	/// current panel.
	/// </summary>
	public override void onShowGroup(GuiElementGroup group) {
		if (currentTextPanel == TEXT_PANEL_QUEST) {
			guiMgr.ShowGroup(REWARD_GROUP_ID);
		}
		else {
			guiMgr.HideGroup(REWARD_GROUP_ID);
		}
	}
	
}
