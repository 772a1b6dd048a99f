/*
 * Runs a conversation panel inside the tab view. It lists an NPC's or an item's topics and quests,
 * or the player's active quests, on a reused pool of buttons. It then shows the chosen topic or
 * quest text, and for quests a summary and reward rows in a separate reward group. The npc and
 * item fields pick the list: npc is checked first, then item, and with neither set onShowGroup
 * falls back to the quest journal. Button presses reach onTouch as command strings stored in each
 * element's data, and dialogs report back through onModalDialogClosed, which reads the modalAction
 * saved before the dialog opened.
 */
using System.Collections;
using UnityEngine;

public class GuiOverlayTopicsNew : GuiHandler
{
	/// <summary>
	/// Size of the topic button pool. The buttons are created once in the constructor and refilled
	/// in order from slot 0 by every fill method.
	/// </summary>
	private static int MAX_TOPICS = 8;
	/// <summary>
	/// Slot 0 of the action row always holds the primary command (Greeting, Done or Quests). Slot 1
	/// holds Trade or Browse, or is hidden.
	/// </summary>
	private static int MAX_ACTIONS = 2;
	
	public static string GROUP_ID = "topicsNew";
	public static string REWARD_GROUP_ID = "topicRewardNew";
	private static int TEXT_PANEL_QUEST = 1;
	/// <summary>
	/// Left unassigned, so it is zero and differs from TEXT_PANEL_QUEST. onShowGroup uses
	/// currentTextPanel to decide whether to rebuild the quest view.
	/// </summary>
	private static int TEXT_PANEL_TOPIC;
	
	private GuiMgr guiMgr;
	private GuiOverlayGame guiGame;
	private ActorPlayer player;
	private GameDataLoader gameData;
	public GuiElementGroup group;
	private GuiElement2D elemTargetName;
	private GuiElement2D [] elemActionButtons;
	
	//topics
	private GuiElement2D [] elemTopicButtons;
	private GuiElement2D elemText;
	//quests
	private Quest quest = null;
	private GuiElement2D elemDetailText;
	private GuiElement2D elemRewardItemText;
	private GuiElement2D [] elemRewardIcons;
	private GuiElement2D [] elemRewardItems;

	private int startTopicIndex = 0;
	private int currentTextPanel = TEXT_PANEL_TOPIC;
	/// <summary>
	/// Remembers which dialog was opened last, so onModalDialogClosed knows how to read the
	/// dialog's result. It is set just before each showModalDialog call.
	/// </summary>
	private string modalAction;

	/// <summary>
	/// npc and item select the current mode. At most one of them is set by the fill methods, and
	/// fillPlayerQuestTopics clears both.
	/// </summary>
	private Npc npc = null;
	private Item item = null;
	
	//for scrolling, etc
	private Topic currentTopic = null;
	/// <summary>
	/// minY and maxY are vertical scroll bounds in screen pixels, measured from the panel's lower
	/// edge. resetTextAreaQuest raises maxY to fit the reward rows.
	/// </summary>
	private float minY;
	private float maxY; 
	private float momentum;
    private float deceleration;
    private float currentScroll = 0;
	
	ItemSlotDetailInfo detailInfo;
	LayoutGroup layoutGroup;
	
	/// <summary>
	/// Created on the first Browse press and reused afterwards.
	/// </summary>
	private GuiOverlayQuestBrowser questBrowser = null;
	
	public GuiOverlayTopicsNew(GuiMgr guiMgr, GuiOverlayGame guiGame, ActorPlayer player)
	{
		this.guiMgr = guiMgr;
		this.player = player;
		this.guiGame = guiGame;
		gameData = StateMgr.instance.gameData;
		
		RectLL rect;
		// Large screens place the panel in the upper-left region; other screens use the full
		// universal rect.
		if(GuiMgr.useLargeScreen())
		{
			GuiMgr.getRect(out rect,GuiMgr.RECT_UPPER_LEFT);
		}
		else
		{
			GuiMgr.getUniversalRect(out rect);
		}
		
		// Registers the group as a child of the tab view and makes the tab view its parent
		// handler, so the panel is shown and hidden as one of the tab view's pages.
		group = guiMgr.createGroup(GROUP_ID,185);
		group.m_Rect = rect;
		group.handler = this;
		GuiElementGroup tabGroup = guiMgr.getGroup(GuiOverlayTabView.GROUP_ID);
		group.parentHandler = tabGroup.handler;
		GuiOverlayTabView overlayTab = (GuiOverlayTabView)tabGroup.handler;
		overlayTab.addChildGroup(group);
		
		Sprite bgSprite = null;
		// On small screens a black strip and a thin bar are drawn just below the tab row. They
		// form a backdrop for the action buttons placed there.
		if(!GuiMgr.useLargeScreen())
		{
			bgSprite = guiMgr.createBlackSprite(GuiMgr.SPRITE_LAYER_TOP);
			bgSprite.SetPosition2D(new Vector2(GuiOverlayTabView.tabLL.x,
								    GuiOverlayTabView.tabLL.y-GuiMgr.getPixelSpacing(40)),
									new Vector2(rect.width+2,GuiMgr.getPixelSpacing(40)));
			GuiElement2D elem = guiMgr.CreateSprite(GROUP_ID,bgSprite);
			
			Vector2 tabLL = rect.getLowerLeft();
			
			bgSprite = guiMgr.CreateGuiBar(-1,((GuiOverlayTabView.tabLL.y))/GuiMgr.getPixelSpacing(1)-40,
								Screen.width,4f,
								GuiMgr.SPRITE_LAYER_TOP);
			guiMgr.CreateSprite(GROUP_ID,bgSprite);
		}
		
		
		elemTargetName = guiMgr.CreateLabel(GROUP_ID, string.Empty, Vector2.zero,
											GuiMgr.TEXT_PREFAB_UPPER_RIGHT,TagInfo.LAYER_GUI_TEXT_TOP);
		elemTargetName.SetPosition2D(rect.getUpperRight());

		
		elemActionButtons = new GuiElement2D[MAX_ACTIONS];
		// Action buttons sit in a row 36 pixel units below the tab row, each 120 units to the
		// right of the previous one, starting 10 units in.
		for(int i=0;i<MAX_ACTIONS;i++)
		{
			Vector2 pos = new Vector2(GuiOverlayTabView.tabLL.x,
									  GuiOverlayTabView.tabLL.y-GuiMgr.getPixelSpacing(36))+
						  GuiMgr.getPixelSpacing(new Vector2(10+i*120,0));
						  
			elemActionButtons[i] = guiMgr.CreateSpriteLabelButton(GROUP_ID,
																"Greeting",
																pos,
																TagInfo.LAYER_GUI_TEXT_TOP,
																GuiMgr.BUTTON_MEDIUM);
			elemActionButtons[i].handler = this;
		}
		elemActionButtons[0].SetText("Greeting");
		elemActionButtons[0].SetData("Greeting");
		elemActionButtons[1].SetText("Trade");
		elemActionButtons[1].SetData("Trade");
		
		//layout group
		LayoutMgrVertical layoutMgr = new LayoutMgrVertical();
		layoutMgr.spacingBorder = new Vector2(GuiMgr.getPixelSpacing(8),GuiMgr.getPixelSpacing(8));
		layoutGroup = new LayoutGroup(null,layoutMgr);
		
		elemTopicButtons = new GuiElement2D[MAX_TOPICS];
		for(int i=0;i<MAX_TOPICS;i++)
		{
			elemTopicButtons[i] = guiMgr.CreateSpriteLabelButton(
												GROUP_ID,
												string.Empty,
												Vector2.zero,
												TagInfo.LAYER_GUI_TEXT,
												GuiMgr.BUTTON_LONG);
			Vector2 pos = rect.getLowerLeft()+GuiMgr.getPixelSpacing(new Vector2(60,0));
			Vector2 size = GuiMgr.getPixelSpacing(new Vector2(360,50));
			elemTopicButtons[i].SetPosition2D(pos.x,pos.y,size.x,size.y);
			elemTopicButtons[i].handler = this;
			
			layoutGroup.addElement(elemTopicButtons[i]);
		}
		
		
		// minY lies 216 units and maxY 1000 units above the panel's lower-left corner.
		minY = rect.getLowerLeft().y+GuiMgr.getPixelSpacing(216);
		maxY = rect.getLowerLeft().y+GuiMgr.getPixelSpacing(1000);

		Vector2 pos2 = rect.getUpperLeft();
		elemText = guiMgr.CreateLabel(GROUP_ID,string.Empty,pos2,
					  GuiMgr.TEXT_PREFAB_UPPER_LEFT, TagInfo.LAYER_GUI_TEXT);
					  
					  //========== REWARD INFO ==============
		detailInfo = new ItemSlotDetailInfo(gameData);
		// Reward details live in their own group with its own full-screen rect rather than inside
		// GROUP_ID. This is why onShowGroup, onHideGroup and the text resets show and hide it
		// explicitly.
		guiMgr.createGroup(REWARD_GROUP_ID,185,
										new RectLL(0,-50,GuiMgr.SCREEN_WIDTH,GuiMgr.SCREEN_HEIGHT));
		elemDetailText = guiMgr.CreateLabel(REWARD_GROUP_ID, string.Empty,Vector2.zero,
											GuiMgr.TEXT_PREFAB_UPPER_LEFT, TagInfo.LAYER_GUI_TEXT);
		elemRewardItemText = guiMgr.CreateLabel(REWARD_GROUP_ID,"Choose an item:",Vector2.zero,
											GuiMgr.TEXT_PREFAB_UPPER_LEFT, TagInfo.LAYER_GUI_TEXT);
		elemRewardIcons = new GuiElement2D[Quest.MAX_REWARDS];
		elemRewardItems = new GuiElement2D[Quest.MAX_REWARDS];
		// One icon button and one name label per reward slot. Icons get this handler so tapping
		// one opens the ItemDetail popup.
		for(int i=0;i<Quest.MAX_REWARDS;i++)
		{
			elemRewardIcons[i] = guiMgr.CreateSpriteButton(REWARD_GROUP_ID, GuiMgr.ICON_EMPTY, Vector2.zero);
			elemRewardIcons[i].handler = this;
			elemRewardItems[i] = guiMgr.CreateLabel(REWARD_GROUP_ID, string.Empty, Vector2.zero,
													0, TagInfo.LAYER_GUI_TEXT);
		}
		
		//manually track position of main panel, hiding the text below it.
		GuiElement2D panelIconButton = guiMgr.CreateSpriteButton(GROUP_ID, GuiMgr.ICON_EMPTY, Vector2.zero);
        Vector2 scPos = rect.getLowerLeft();
        panelIconButton.SetPosition2D(scPos.x, scPos.y, rect.width, GuiMgr.getPixelSpacing(264));
		panelIconButton.handler = this;
        panelIconButton.m_Sprite.iconId = 0;
		panelIconButton.noSound = true;
	}
	
	/// <summary>
	/// Puts the text label 4 units right of and 100 units below the panel's upper-left corner. It
	/// measures the rendered text height and starts the button stack 60 units right of the label
	/// and just under it. Buttons whose data is null are hidden, which is how cleared pool slots
	/// disappear. It is called after every refill so the buttons follow the new text height.
	/// </summary>
	private void resetTopicButtonPositions()
	{
		RectLL rect;
		if(GuiMgr.useLargeScreen())
		{
			GuiMgr.getRect(out rect,GuiMgr.RECT_UPPER_LEFT);
		}
		else
		{
			GuiMgr.getUniversalRect(out rect);
		}
		
        Vector2 scOffset = GuiMgr.getPixelSpacing(new Vector2(4, -100));
		
        elemText.SetPosition2D(rect.getUpperLeft()+scOffset);
		Rect textRect = elemText.m_Text.GetScreenRect(guiMgr.getDefaultCamera());
			
			Vector2 scPos = rect.getUpperLeft()+scOffset;
			scPos.x += GuiMgr.getPixelSpacing(60);
			scPos.y -= textRect.height;
			layoutGroup.layout(scPos);
		
			for(int i=0;i<MAX_TOPICS;i++)
        	{
				if(elemTopicButtons[i].m_UserData == null)
				{
					elemTopicButtons[i].Hide();
				}
			}
			
	}
	
	/// <summary>
	/// Empties every slot's text and data. The next resetTopicButtonPositions then hides them all
	/// until a fill method writes new data.
	/// </summary>
	private void clearTopicButtons()
	{
		for(int i=0;i<MAX_TOPICS;i++)
		{
			elemTopicButtons[i].SetText(string.Empty);
			elemTopicButtons[i].SetData(null);
		}
	}
	
	/// <summary>
	/// Switches to NPC mode and resets the view to the NPC's greeting. The greeting reset clears
	/// the buttons before the topic and quest lists are written back into them. Slot 1 shows Trade
	/// only for merchants; otherwise its data is nulled so onShowGroup keeps it hidden.
	/// </summary>
	public void fillNpcTopics(Npc npc)
	{
		this.npc = npc;
		this.item = null;
		player.achievementMgr.ensureAchievement(npc.id,Achievement.ACHIEVEMENT_TYPE_NPC);
		elemTargetName.SetText(npc.name);
		
		elemActionButtons[0].SetText("Greeting");
		elemActionButtons[0].SetData("Greeting");
		if(npc.isMerchant)
		{
			elemActionButtons[1].Show();
			elemActionButtons[1].SetText("Trade");
			elemActionButtons[1].SetData("Trade");
		}
		else
		{
			elemActionButtons[1].SetText(string.Empty);
			elemActionButtons[1].SetData(null);
			elemActionButtons[1].Hide();
		}
		
		resetTextArea(npc.greeting);
        fillTopicsOptionalExclude(null);
	}
	
	/// <summary>
	/// Writes the enabled topics of the npc, or of the item if no npc is set, into slots 0 upward,
	/// skipping excludeId. Quest entries are then appended from the next free slot. For example, 3
	/// topics fill slots 0 to 2 and the quests start at slot 3.
	/// </summary>
	public void fillTopicsOptionalExclude(string excludeId)
	{
		int j = 0;
		ArrayList topics = null;
		if(npc != null)
		{
			topics = npc.getEnabledTopics(excludeId,null);
		}
		else if(item != null)
		{
			topics = item.getEnabledTopics(excludeId);
		}
		
		foreach(string id in topics)
		{
			Topic t = GameDataMgr.instance.gameDataLoader.getTopic(id);
			t.fillGuiElement(elemTopicButtons[j]);
			j+=1;
		}
		
		fillQuests(j);
		resetTopicButtonPositions();
	}
	
	/// <summary>
	/// Item mode: the text area shows only the item's name. The single action reads Done but
	/// carries the Back command, which returns to the tab view. The item's topics come first,
	/// followed by its optional start quest.
	/// </summary>
	public void fillItemTopics(Item item)
	{
		npc = null;
		this.item = item;
		TextData textData = new TextData();
		textData.txt = item.name;
		textData.numLines = 1;
		
		resetTextArea(textData);
		
		elemActionButtons[0].SetText("Done");
		elemActionButtons[0].SetData("Back");
		
		elemActionButtons[1].SetText(string.Empty);
		elemActionButtons[1].SetData(null);
		elemActionButtons[1].Hide();
		
		int j = 0;
		foreach(string id in item.topicList)
		{
			Topic t = gameData.getTopic(id);
			elemTopicButtons[j].SetText(t.name);
			elemTopicButtons[j].SetData("Topic",t.id);
			j+=1;
		}
		
		fillQuestForItem(j);
		resetTopicButtonPositions();
	}
	
	/// <summary>
	/// Quest entries are marked with a leading asterisk and carry the QuestData command. The first
	/// pass adds quests this NPC can start. The second adds end-list quests that are neither
	/// inactive nor completed and are not already listed in slots below j. For example, a quest
	/// that is both startable and already listed from the start pass is not added twice.
	/// </summary>
	private void fillQuestsNpc(int startIndex)
	{
		int j = startIndex;
		foreach(string id in npc.questStartList)
		{
			Quest q = gameData.getQuest(id);
			if(q.canStartQuest(npc))
			{
				elemTopicButtons[j].SetText("*"+q.name);
				elemTopicButtons[j].SetData("QuestData",q.id);
				j+=1;
			}
		}
		foreach(string id in npc.questEndList)
		{
			Quest q = gameData.getQuest(id);
			int qs = player.questMgr.getQuestStatus(q.id);
			if(!player.questMgr.isCompleted(q.id) && !findQuestInTopics(q.id,j) && 
				qs != QuestMgr.QUEST_STATUS_INACTIVE)
			{
				elemTopicButtons[j].SetText("*"+q.name);
				elemTopicButtons[j].SetData("QuestData",q.id);
				j+=1;
			}
		}
	}
	
	/// <summary>
	/// Checks only slots 0 to maxIndex-1, meaning the entries already written in this pass, by
	/// comparing the quest id stored as secondary data.
	/// </summary>
	private bool findQuestInTopics(string questId,int maxIndex)
	{
		for(int i=0;i<maxIndex;i+=1)
		{
			if(elemTopicButtons[i].m_UserData2 == questId)
			{
				return true;
			}
		}
		return false;
	}
	
	/// <summary>
	/// Unlike the NPC path, the item's start quest is listed without a canStartQuest check whenever
	/// its id is non-empty.
	/// </summary>
	private void fillQuestForItem(int startIndex)
	{
		int j = startIndex;
		if(item.startQuestId != string.Empty)
		{
			Quest q = gameData.getQuest(item.startQuestId);
			elemTopicButtons[j].SetText("*"+q.name);
			elemTopicButtons[j].SetData("QuestData",q.id);
			j+=1;
		}
	}
	
	/// <summary>
	/// Journal mode: with no npc or item, every active quest is listed as a QuestData button.
	/// Tapping one later shows its journal text with an Abandon button. The buttons are shown
	/// explicitly here as well as positioned.
	/// </summary>
	public void fillPlayerQuestTopics()
	{
		npc = null;
		item = null;
		clearTopicButtons();
		
		TextData textData = new TextData();
		textData.txt = string.Empty;
		textData.numLines = 1;
		
		resetTextArea(textData);
		
		elemActionButtons[0].SetText("Quests");
		elemActionButtons[0].SetData("PlayerQuests");
		
		// On test builds slot 1 becomes a Browse button that opens the quest browser; otherwise it
		// is hidden.
		if(GuiOverlayAbilityGroups.testBuild)
		{
			elemActionButtons[1].SetText("Browse");
			elemActionButtons[1].SetData("Browse");
		}
		else
		{
			elemActionButtons[1].Hide();
		}
		
		ArrayList activeQuests = new ArrayList();
		player.questMgr.fillActiveQuests(activeQuests);
		
		int j = 0;
		foreach(QuestInstance qi in activeQuests)
		{
			elemTopicButtons[j].SetText(qi.quest.name);
			elemTopicButtons[j].SetData("QuestData",qi.quest.id);
			elemTopicButtons[j].Show();
			j+=1;
		}
		
		resetTopicButtonPositions();
	}
	
	private void fillQuests(int index)
	{
		if(npc != null)
		{
			fillQuestsNpc(index);
		}
		else if(item != null)
		{
			fillQuestForItem(index);
		}
	}
	
	/// <summary>
	/// Dispatches on the command string stored in the touched element's primary data. The
	/// QuestData, Topic and ItemDetail commands also read an id from the secondary data.
	/// </summary>
	public override void onTouch(GuiElement2D elem)
	{
		if(elem.m_UserData == "Greeting")
		{
			fillNpcTopics(npc);
		}
		else if(elem.m_UserData == "QuestData")
		{
			quest = gameData.getQuest(elem.m_UserData2);
			resetTextAreaQuest();
		}
		else if(elem.m_UserData == "Trade")
		{
			guiGame.guiTabView.setCurrentTabGroup(GuiOverlayTrade.GROUP_ID);
			guiMgr.ShowOnlyGroup(GuiOverlayTabView.GROUP_ID);
		}
		else if(elem.m_UserData == "Topic")
		{
			Topic t = gameData.getTopic(elem.m_UserData2);
			resetTextArea(t);
			if(t.recipeId != string.Empty)
			{
				onReadRecipe(t.recipeId);
			}
		}
		else if(elem.m_UserData == "AcceptQuest")
		{
			onAcceptQuest();	
		}
		else if(elem.m_UserData == "CompleteQuest")
		{
			onCompleteQuest();	
		}
		else if(elem.m_UserData == "ItemDetail")
		{
			// This local item shadows the item field. It is built only to display reward details
			// in info-only mode, anchored at the touched icon's screen position.
			Item item = GameDataMgr.instance.gameDataLoader.getItem(elem.m_UserData2);
			
			ItemInstance itemInstance = new ItemInstance(item);
			detailInfo.fillInfo(itemInstance,false);
			
			guiGame.guiItemDetailPopup2.setInfo(
								GuiOverlayItemDetailPopup.MODE_INFO_ONLY,
								guiMgr.getGroup(REWARD_GROUP_ID),(GuiHandler)this,
								elem.m_ScreenPos,
								itemInstance,false,detailInfo);
			
			guiGame.guiItemDetailPopup2.group.Show();
		}
		else if(elem.m_UserData == "AbandonQuest")
		{
			onAbandonQuest();
		}
		else if(elem.m_UserData == "PlayerQuests")
		{
			fillPlayerQuestTopics();
		}
		else if(elem.m_UserData == "Back")
		{
			// Back is the item view's Done action. It restores the journal if this panel is the
			// current tab, then drops item mode. Large screens keep other groups visible with
			// ShowGroup; small screens show only the tab view.
			if(guiGame.guiTabView.getCurrentTabGroup() == GROUP_ID)
			{
				fillPlayerQuestTopics();
			}
			this.item = null;
			if(GuiMgr.useLargeScreen())
			{
				guiMgr.ShowGroup(GuiOverlayTabView.GROUP_ID);
			}
			else
			{
				guiMgr.ShowOnlyGroup(GuiOverlayTabView.GROUP_ID);
			}
		}
		else if(elem.isCommand("Browse"))
		{
			if(questBrowser == null)
			{
				questBrowser = new GuiOverlayQuestBrowser(GuiMgr.instance);
			}
			
			// Both this panel and its separate reward group are hidden before the browser is
			// shown.
			guiMgr.HideGroup(GROUP_ID);
			guiMgr.HideGroup(REWARD_GROUP_ID);
			
			guiMgr.ShowGroup(GuiOverlayQuestBrowser.GROUP_ID);
		}
		else if(elem.isCommand("Close"))
		{
			// Shows the reward group again when a Close command arrives.
			guiMgr.ShowGroup(REWARD_GROUP_ID);
		}
		else if(elem.isCommand("TestComplete"))
		{
			onCompleteQuest();
		}
	}
	
	private void onReadRecipe(string recipeId)
	{
		// Learning is idempotent from the player's view: an already known recipe only produces a
		// message and is not added again.
		if(recipeId != string.Empty)
		{
			if(!player.craftingMgr.hasRecipe(recipeId))
			{
				player.craftingMgr.addCraftingRecipe(recipeId);
				guiGame.guiMessageTabView.ShowMessage("You learned a new crafting recipe.",3);
			}
			else
			{
				guiGame.guiMessageTabView.ShowMessage("You already have that crafting recipe.");
			}
		}
	}
	
	/// <summary>
	/// Plain-text reset used for greetings, item names and the journal. It clears the buttons and
	/// repositions them, which hides every slot, and returns to topic mode with the reward group
	/// hidden. Callers then refill the buttons and reposition again.
	/// </summary>
	private void resetTextArea(TextData textData)
	{
		clearTopicButtons();
		currentTextPanel = TEXT_PANEL_TOPIC;
		elemText.SetText(textData.txt);
		resetTopicButtonPositions();
		guiMgr.HideGroup(REWARD_GROUP_ID);
	}
	
	private void resetTextArea(Topic topic)
	{
		// Reading a topic records it as an achievement. A non-empty gameFlag is also recorded and
		// passed to the quest manager, so quests can progress just by hearing a topic.
		player.achievementMgr.ensureAchievement(topic.id,Achievement.ACHIEVEMENT_TYPE_TOPIC);
		if(topic.gameFlag != string.Empty)
		{
			player.achievementMgr.ensureAchievement(topic.gameFlag,Achievement.ACHIEVEMENT_TYPE_GAME_FLAG);
			player.questMgr.findQuestProgressUpdate(topic.gameFlag);
		}
		
		currentTextPanel = TEXT_PANEL_TOPIC;
		currentTopic = topic;
		
		clearTopicButtons();
		
		string txt = string.Empty;
		// A playerText longer than one character is shown as the player's line above the reply.
		// Otherwise a header is built from the name, e.g. "-- Rumors --" followed by a blank line
		// and the topic text.
		if(topic.playerText.txt.Length > 1)
		{
			txt = topic.playerText.txt+"\n\n"+topic.text.txt;
		}
		else
		{
			txt = "-- "+topic.name+" --\n\n"+topic.text.txt;
		}
		elemText.SetText(txt);
		elemText.SetPosition2D(0,minY);
		guiMgr.HideGroup(REWARD_GROUP_ID);
		
		// A faction-changing topic applies its value to the NPC's faction. If that turns the
		// faction hostile, the actions and topics are all cleared and the method returns, leaving
		// only the text on screen.
		if(topic.factionValue != 0 && npc != null)
		{
			player.factionMgr.setFactionValue(npc.factionId,topic.factionValue);
			if(player.factionMgr.isFactionEnemy(npc.factionId))
			{
				//hide actions.
				for(int i=0;i<MAX_ACTIONS;i++)
				{
					elemActionButtons[i].SetData(null,null);
					elemActionButtons[i].Hide();
				}
				clearTopicButtons();
				resetTopicButtonPositions();
                return;
			}
		}
		// Topics that grant an ability open an OK/Cancel dialog showing the ability name and, if
		// above zero, the gold cost. The purchase happens in onModalDialogClosed. The topic
		// buttons below are still filled while the dialog is open.
		if(topic.abilityId != string.Empty)
		{
			modalAction = "ConfirmAbility";
			int cost = topic.getCost();
			Ability a = StateMgr.instance.gameData.getAbility(topic.abilityId);
			string txt2 = a.name;
			if(cost > 0)
			{
				txt2 += "\nCost: "+cost+" gold";
			}
			
			guiGame.guiMessageTabView.Hide();
			guiMgr.guiConfirm.setDialogInfo(txt2,GuiDialogConfirm.MODE_OK_CANCEL);
			guiMgr.showModalDialog(guiMgr.getGroup(GuiDialogConfirm.GROUP_ID),this);
		}
		// The topic's own subtopics come first, followed by its start quest if the NPC can start
		// it.
		int j = 0;
		foreach(string id in topic.topicList)
		{
			Topic t = gameData.getTopic(id);
			elemTopicButtons[j].SetText(t.name);
			elemTopicButtons[j].SetData("Topic",t.id);
			j+=1;
		}
		
		if(topic.startQuestId != string.Empty)
		{
			
			Quest q = gameData.getQuest(topic.startQuestId);
			if(q.canStartQuest(npc))
			{
				elemTopicButtons[j].SetText("*"+q.name);
				elemTopicButtons[j].SetData("QuestData",q.id);
				j+=1;
			}
		}
		// A topic with no follow-ups falls back to the full topic list minus the current topic.
		// This way the conversation never runs out of choices. Otherwise only the npc or item
		// quests are appended after the subtopics.
		if(j == 0)
		{
			fillTopicsOptionalExclude(currentTopic.id);
		}
		else
		{
			fillQuests(j);
		}
		resetTopicButtonPositions();
	}
	
	/// <summary>
	/// True only when an NPC is set and its id equals the quest's end NPC id.
	/// </summary>
	private bool canNpcEndQuest(Quest questToEnd)
	{
		if(npc == null)
		{
			return false;
		}
		if(questToEnd.endQuestNpcId == npc.id)
		{
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// Quest view: picks the quest text, the action buttons and the reward layout from the quest
	/// status and from whether an NPC is talking. With an NPC, a quest that this NPC cannot end
	/// shows its progress text even after the goals are complete. For a completed quest that this
	/// NPC can end, only "*Quest Completed*" is shown and the method returns before any reward
	/// layout.
	/// </summary>
	private void resetTextAreaQuest()
	{
		currentTextPanel = TEXT_PANEL_QUEST;
		int qstatus = player.questMgr.getQuestStatus(quest.id);
		clearTopicButtons();
		guiMgr.ShowGroup(REWARD_GROUP_ID);
		TextData txtData = null;
		if(npc != null)
		{
			if(qstatus == QuestMgr.QUEST_STATUS_INACTIVE)
			{
				txtData = quest.startText;
			}
			else if(qstatus == QuestMgr.QUEST_STATUS_IN_PROGRESS)
			{
				txtData = quest.progressText;
			}
			else if(!canNpcEndQuest(quest))
			{
				txtData = quest.progressText;
			}
			else if(qstatus == QuestMgr.QUEST_STATUS_GOALS_COMPLETED)
			{
				txtData = quest.endText;
			}
			else if(qstatus == QuestMgr.QUEST_STATUS_QUEST_COMPLETED)
			{
				elemText.SetText("*Quest Completed*");
				return;
			}
		}
		else
		{
			// Without an NPC (journal or item), the journal entry is preferred and the start text
			// is used when the entry is empty.
			if(quest.journalEntry.txt != string.Empty)
			{
				txtData = quest.journalEntry;
			}
			else
			{
				txtData = quest.startText;
			}
		}
		
		// Accept is offered in every mode while the quest is inactive. In the journal, active
		// quests get Abandon instead, plus a Test Complete shortcut on test builds.
		if(qstatus == QuestMgr.QUEST_STATUS_INACTIVE)
		{
			elemTopicButtons[0].SetText("Accept Quest");
			elemTopicButtons[0].SetData("AcceptQuest");
		}
		else if(npc == null)
		{
			elemTopicButtons[0].SetText("Abandon Quest");
			elemTopicButtons[0].SetData("AbandonQuest");
			
			if(GuiOverlayAbilityGroups.testBuild)
			{
				elemTopicButtons[1].SetText("Test Complete");
				elemTopicButtons[1].SetData("TestComplete");
			}
		}
		else
		{
			if(qstatus == QuestMgr.QUEST_STATUS_IN_PROGRESS || !canNpcEndQuest(quest))
			{
			}
			else if(qstatus == QuestMgr.QUEST_STATUS_GOALS_COMPLETED)
			{
				elemTopicButtons[0].SetText("Complete Quest");
				elemTopicButtons[0].SetData("CompleteQuest");
			}
			else if(qstatus == QuestMgr.QUEST_STATUS_QUEST_COMPLETED)
			{
				hideRewardInfo();
				elemDetailText.Hide();
			}
		}
		
		Vector2 pos = group.m_Rect.getLowerLeft();
		elemText.SetText(txtData.txt);
		resetTopicButtonPositions();
		// The summary starts 10 pixels below the first action button, or below the text when no
		// button was set. Test builds push it down another 40 units to leave room for the extra
		// button.
		float startPos = elemTopicButtons[0].m_ScreenPos.y-10;
		if(elemTopicButtons[0].m_UserData == null)
		{
			Rect textRect = elemText.m_Text.GetScreenRect();
			startPos = textRect.y-10;
		}
		
		if(GuiOverlayAbilityGroups.testBuild)
		{
			startPos -= GuiMgr.getPixelSpacing(40);
		}
		// numButtons counts rows in CHAR_HEIGHT units below startPos, not buttons.
		int numButtons = 0;
		
		elemDetailText.SetPosition2D(pos.x+GuiMgr.getPixelSpacing(10),
										startPos);
		
		// Inactive quests show their summary without player progress; the true flag is passed for
		// every other status.
		if(qstatus == QuestMgr.QUEST_STATUS_INACTIVE)
		{
			elemDetailText.SetText(quest.getSummaryText(gameData,false,player.questMgr));
		}
		else
		{
			elemDetailText.SetText(quest.getSummaryText(gameData,true,player.questMgr));
		}
		elemDetailText.Show();
		numButtons += quest.getSummaryNumLines();
		
		Rect textRect2 = elemDetailText.m_Text.GetScreenRect(guiMgr.getDefaultCamera());
		maxY += textRect2.height+10;
		
		int index = 0;
		
		// Each reward takes 3 rows after a one-row "Choose an item:" label, and the name sits one
		// row above its icon. With a 4-line summary and 2 items: label at row 4, icon 0 at row 8
		// with its name at row 7, icon 1 at row 11 with its name at row 10.
		if(quest.itemList.Count > 0)
		{
			elemRewardItemText.SetPosition2D(pos.x+GuiMgr.getPixelSpacing(10),
											 startPos-numButtons*GuiMgr.CHAR_HEIGHT);
			elemRewardItemText.SetText("Choose an item:");
			elemRewardItemText.Show();
			numButtons += 1;
			foreach(string itemId in quest.itemList)
			{
				numButtons += 3;
				Item item = gameData.getItem(itemId);
				elemRewardIcons[index].m_Sprite.SetToIcon(item.iconId);
				elemRewardIcons[index].SetData("ItemDetail",item.id);

				elemRewardItems[index].SetText(item.name);
				elemRewardIcons[index].SetPosition2D(pos.x+GuiMgr.getPixelSpacing(10),
														startPos-numButtons*GuiMgr.CHAR_HEIGHT);
				elemRewardItems[index].SetPosition2D(pos.x+GuiMgr.getPixelSpacing(60),
														startPos-(numButtons-1)*GuiMgr.CHAR_HEIGHT);
				elemRewardIcons[index].Show();
				elemRewardItems[index].Show();
				// maxY follows the last reward icon, 550 units above it.
				maxY = elemRewardIcons[index].m_ScreenPos.y + GuiMgr.getPixelSpacing(550);
				index += 1;
			}
		}
		else
		{
			elemRewardItemText.SetText(string.Empty);
		}
	
		// Unused slots lose their data, so scrolling skips them and tapping sends no ItemDetail.
		// Their icons are also reset to the empty icon.
		for(int i=index;i<Quest.MAX_REWARDS;i++)
		{
			elemRewardItems[i].SetText(string.Empty);
			elemRewardIcons[i].SetData(null,null);
			elemRewardIcons[i].m_Sprite.SetToIcon(GuiMgr.ICON_EMPTY);
			elemRewardItems[i].Hide();
		}
	}
	
	/// <summary>
	/// Clears every reward slot the same way resetTextAreaQuest clears the unused ones.
	/// </summary>
	private void hideRewardInfo()
	{
		elemRewardItemText.SetText(string.Empty);
		for(int i=0;i<Quest.MAX_REWARDS;i++)
		{
			elemRewardItems[i].SetText(string.Empty);
			elemRewardIcons[i].SetData(null,null);
			elemRewardIcons[i].m_Sprite.SetToIcon(GuiMgr.ICON_EMPTY);
			elemRewardItems[i].Hide();
		}
	}
	
	private void onAcceptQuest()
	{
		if(player.questMgr.isActive(quest.id))
		{
			guiGame.guiMessageTabView.ShowMessage("You have already accepted that quest.");
			return;
		}
		
		// The accept-time item is added first. If the inventory returns a negative slot index, the
		// method stops before the quest is activated, so the quest is never active without its
		// item.
		if(quest.itemOnAccept != string.Empty)
		{
			int invIndex = player.inventory.addItemInstance(new ItemInstance(gameData.getItem(quest.itemOnAccept)));
			if(invIndex < 0)
			{
				guiGame.guiMessageTabView.ShowMessage("Accept Quest Failed: Inventory is full.");
				return;
			}
		}
		
		player.questMgr.addActiveQuest(quest.id);
		// The button keeps its AcceptQuest data, so a second tap reaches the already-accepted
		// guard above.
		elemTopicButtons[0].SetText("*Quest Accepted*");
		modalAction = "QuestAccepted";
		string txt = "Quest Accepted\n\n"+quest.getSummaryTextSimple(gameData,false,player.questMgr);
		guiMgr.guiConfirm.setDialogInfo(txt,GuiDialogConfirm.MODE_OK);
		guiGame.guiMessageTabView.Hide();
		guiMgr.showModalDialog(guiMgr.getGroup(GuiDialogConfirm.GROUP_ID),this);
	}
	
	private void onCompleteQuest()
	{
		if(player.questMgr.isCompleted(quest.id))
		{
			guiGame.guiMessageTabView.ShowMessage("You already completed this Quest.");
			return;
		}
		// More than one reward opens the choice dialog, and completion waits for
		// onModalDialogClosed. A single reward is granted directly, and no rewards complete the
		// quest with a null item.
		if(quest.itemList.Count > 1)
		{
			Debug.Log("show choose reward dialog");
			modalAction = "ChooseReward";
			guiGame.guiChooseReward.configQuest(quest);
			guiGame.guiMessageTabView.Hide();
			guiMgr.showModalDialog(guiMgr.getGroup(GuiDialogChooseReward.GROUP_ID),this);
		}
		else if(quest.itemList.Count == 1)
		{
			processQuestCompleted(gameData.getItem((string)quest.itemList[0]));
		}
		else
		{
			processQuestCompleted(null);
		}
	}
	
	private void onAbandonQuest()
	{
		if(!player.questMgr.isActive(quest.id))
		{
			guiGame.guiMessageTabView.ShowMessage("You have already abandoned that quest.");
			return;
		}
		
		// Only confirms here; the quest is removed in onModalDialogClosed and only on OK.
		modalAction = "QuestAbandoned";
		string txt = "Abandon this Quest?\n\n"+quest.getSummaryTextSimple(gameData,false,player.questMgr);
		guiMgr.guiConfirm.setDialogInfo(txt,GuiDialogConfirm.MODE_OK_CANCEL);
		guiGame.guiMessageTabView.Hide();
		guiMgr.showModalDialog(guiMgr.getGroup(GuiDialogConfirm.GROUP_ID),this);
	}
	
	public override void onModalDialogClosed(GuiElementGroup group)
	{
		// The dialog's result is an index into quest.itemList. Any value below zero means the
		// choice was cancelled, and the quest stays uncompleted.
		if(modalAction == "ChooseReward")
		{
			if(guiGame.guiChooseReward.result > -1)
			{
				Item selectedItem = gameData.getItem((string)quest.itemList[guiGame.guiChooseReward.result]);
				processQuestCompleted(selectedItem);
			}
			else
			{
				Debug.Log("Reward canceled");
			}
		}
		else if(modalAction == "ConfirmAbility")
		{
			if(guiMgr.guiConfirm.result == GuiDialogConfirm.RESULT_OK)
			{
				// The cost is read again from currentTopic and checked against the player's gold
				// before deducting. Not enough gold leaves both the gold and the ability
				// untouched.
				int cost = currentTopic.getCost();
				if(cost > player.inventory.gold)
				{
					guiGame.guiMessageTabView.ShowMessage("Not enough gold.");
					return;
				}
				
				player.inventory.addGold(-cost);
				Ability ability = GameDataMgr.instance.gameDataLoader.getAbility(currentTopic.abilityId);
				// Ability A40 is activated with the player's own targetInfo as the second target;
				// all others use the external target info for both.
				if(ability.id == "A40")
				{
					StateMgr.instance.gameEventMgr.onActivateAbility(
						player.getExternalTargetInfo(),player.targetInfo,
						ability,1,0,0,false,false);
				}
				else
				{
					StateMgr.instance.gameEventMgr.onActivateAbility(
												player.getExternalTargetInfo(),
												player.getExternalTargetInfo(),
												ability,1,0,0,false,false);
				}
			}
		}
		else if(modalAction == "QuestCompleted")
		{
			// After accepting or completing a quest with an NPC, the conversation is rebuilt from
			// the greeting so the quest buttons reflect the new status.
			if(npc != null)
			{
				guiGame.guiTopicsNew.fillNpcTopics(npc);
			}
		}
		else if(modalAction == "QuestAccepted")
		{
			if(npc != null)
			{
				guiGame.guiTopicsNew.fillNpcTopics(npc);
			}
		}
		else if(modalAction == "QuestAbandoned")
		{
			if(guiMgr.guiConfirm.result == GuiDialogConfirm.RESULT_OK)
			{
				player.questMgr.removeActiveQuest(quest.id);
				guiGame.guiMessageTabView.ShowMessage("Quest abandoned.");
				fillPlayerQuestTopics();
			}
		}
	}
	
	/// <summary>
	/// Completes the quest with the chosen reward, which may be null, and then shows the reward
	/// summary in an OK dialog tagged QuestCompleted.
	/// </summary>
	private void processQuestCompleted(Item rewardItem)
	{
		player.questMgr.onCompleteQuest(quest.id,rewardItem);
		
		modalAction = "QuestCompleted";
		string txt = quest.getRewardSummary(rewardItem);
		guiMgr.guiConfirm.setDialogInfo(txt,GuiDialogConfirm.MODE_OK);
		guiMgr.showModalDialog(guiMgr.getGroup(GuiDialogConfirm.GROUP_ID),this);
	}
	
	/// <summary>
	/// Runs each time the group is shown. A slot-1 action without data stays hidden, and a quest
	/// view is rebuilt so its status is current. With no npc or item the journal is filled.
	/// </summary>
	public override void onShowGroup(GuiElementGroup group)
	{
		if(elemActionButtons[1].m_UserData == null)
		{
			elemActionButtons[1].Hide();
		}
		
		if(currentTextPanel == TEXT_PANEL_QUEST)
		{
			guiMgr.ShowGroup(REWARD_GROUP_ID);
			resetTextAreaQuest();
		}
		else
		{
			guiMgr.HideGroup(REWARD_GROUP_ID);
		}
		
		if(npc == null && item == null)
		{
			fillPlayerQuestTopics();
		}
		resetTopicButtonPositions();
	}
	
	public override void onHideGroup(GuiElementGroup group)
	{
		// The reward group is separate from this group, so it has to be hidden along with it.
		if(group.groupId == GROUP_ID)
		{
			guiMgr.HideGroup(REWARD_GROUP_ID);
		}
	}
	
	public override void onTouchContinued(Vector2 pos, Vector2 posDelta)
    {
		// The text label's height above the panel's lower edge, read before this drag step moves
		// it.
		currentScroll = elemText.m_ScreenPos.y-group.m_Rect.getLowerLeft().y;
		
		elemText.Move2D(0,posDelta.y);
		// Only elements with data are moved; cleared, hidden slots stay put. The reward rows move
		// only while the quest view is active.
		for(int i=0;i<MAX_TOPICS;i++)
		{
			if(elemTopicButtons[i].m_UserData != null)
			{
				elemTopicButtons[i].Move2D(0,posDelta.y);
			}
		}
		if(currentTextPanel == TEXT_PANEL_QUEST)
		{
			elemDetailText.Move2D(0,posDelta.y);
			elemRewardItemText.Move2D(0,posDelta.y);
			for(int i=0;i<Quest.MAX_REWARDS;i++)
			{
				if(elemRewardIcons[i].m_UserData != null)
				{
					elemRewardItems[i].Move2D(0,posDelta.y);
					elemRewardIcons[i].Move2D(0,posDelta.y);
				}
			}
		}
		
		// The momentum is the last drag delta scaled by 15, e.g. a 2-pixel step gives 30, and
		// deceleration is reset to 1 on each step.
		momentum = posDelta.y*15;
        deceleration = 1f;
    }
	
	public override void onTouchFinished(Vector2 pos)
    {
        // Hands this handler to guiMgr's update list once the finger lifts, leaving momentum and
        // deceleration as set by the last drag step.
        guiMgr.addToUpdateList(this);
    }
}
