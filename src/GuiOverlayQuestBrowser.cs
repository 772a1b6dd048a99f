/*
 * Lists all quests from Quest.ListAll five per page as buttons, and Next and Prev page through
 * them by moving currentOffset. refresh writes each visible quest's name and id onto its button
 * and blanks the buttons past the end of the list. Touching a quest button adds that quest as
 * active in the player's quest manager, unless it is already active or completed.
 */
using UnityEngine;

public class GuiOverlayQuestBrowser : GuiHandler {

	public static string GROUP_ID = "questBrowser";
	public static int ITEMS_PER_PAGE = 5;
	
	GuiMgr guiMgr;
	GameDataLoader gameData;
	GuiOverlayGame guiGame;
	public string resultId;		// UNUSED
	int slotId;

	/// <summary>
	/// Index in Quest.ListAll of the first quest on the current page; it starts at 0 and changes
	/// only in steps of ITEMS_PER_PAGE.
	/// </summary>
	int currentOffset;
	
	
	GuiElement2D elemChoose;
	GuiElement2D[] elemQuest;
	GuiElement2D elemNext;
	GuiElement2D elemPrev;
	
	public GuiOverlayQuestBrowser(GuiMgr guiMgr) {
		this.guiMgr = guiMgr;
		guiGame = StateMgr.instance.getGuiOverlayGame();
		gameData = GameDataMgr.instance.gameDataLoader;
		resultId = string.Empty;

		RectLL rect;
		GuiMgr.getUniversalRect(out rect);
		
		GuiElementGroup group = guiMgr.createGroup(GROUP_ID, 157);
		group.handler = this;
		
		Vector2 posLL = rect.getUpperRight();
		posLL.x -= GuiMgr.getPixelSpacing(4f);
		posLL.y -= GuiMgr.getPixelSpacing(8f);
		elemChoose = guiMgr.CreateLabel(GROUP_ID, "Choose a quest", posLL, GuiMgr.TEXT_PREFAB_UPPER_RIGHT, TagInfo.LAYER_GUI_TEXT_TOP);
		
		float top = GuiMgr.getPixelSpacing(214f);
		float spacing = GuiMgr.getPixelSpacing(44f);
		elemQuest = new GuiElement2D[ITEMS_PER_PAGE];
		for(int i=0; i<ITEMS_PER_PAGE; i++) {
			elemQuest[i] = guiMgr.CreateSpriteLabelButton(GROUP_ID, " ", rect.getLowerLeft()+ new Vector2(GuiMgr.getPixelSpacing(40f), top-i*spacing), TagInfo.LAYER_GUI_TEXT_TOP, GuiMgr.BUTTON_LONG);
			elemQuest[i].handler = this;
		}
		
		elemNext = guiMgr.CreateSpriteLabelButton(GROUP_ID, "Next", rect.getLowerLeft() + GuiMgr.getPixelSpacing(new Vector2(390f, 10f)), TagInfo.LAYER_GUI_TEXT_TOP);
		elemNext.handler = this;
		elemPrev = guiMgr.CreateSpriteLabelButton(GROUP_ID, "Prev", rect.getLowerLeft() + GuiMgr.getPixelSpacing(new Vector2(390f, 50f)), TagInfo.LAYER_GUI_TEXT_TOP);
		elemPrev.handler = this;
	}
	

	void refresh() {
		for(int i=0; i<ITEMS_PER_PAGE; i++) {
			int listPos = currentOffset + i;
			if(listPos < Quest.ListAll.Count) {
				elemQuest[i].SetText(Quest.ListAll[listPos].name);
				elemQuest[i].SetData("Quest", Quest.ListAll[listPos].id);
			}
			else {
				elemQuest[i].SetText(string.Empty);
				// Buttons past the end of the list get empty text and empty data instead of a
				// quest id.
				elemQuest[i].SetData(string.Empty);
			}
		}
	}
	void nextPage() {
		int listSize = Quest.ListAll.Count;
		// With 12 quests, offset 10 gives 15 >= 12, so the page showing quests 10 and 11 is the
		// last one.
		if((currentOffset + ITEMS_PER_PAGE) >= listSize) {			// 0-based indexing
			guiGame.guiMessageTabView.ShowMessage("You are on the last page.");
			return;
		}
		currentOffset += ITEMS_PER_PAGE;
	}
	void prevPage() {
		if(currentOffset == 0) {
			guiGame.guiMessageTabView.ShowMessage("You are on the first page.");
			return;
		}
		currentOffset -= ITEMS_PER_PAGE;
	}
	public override void onTouch(GuiElement2D elem) {
		if(elem == elemNext) {
			nextPage();
			refresh();
			return;
		}
		if(elem == elemPrev) {
			prevPage();
			refresh();
			return;
		}

		// The quest id read here is the one refresh stored with SetData("Quest", id).
		if((string)elem.m_UserData == "Quest") {
			string questId = (string)elem.m_UserData2;
			Quest quest = gameData.getQuest(questId);
			QuestMgr questMgr = StateMgr.instance.player.questMgr;
			if(questMgr.isActive(questId)) {
				guiGame.guiMessageTabView.ShowMessage("Already active: " + quest.name);
			}
			else if(questMgr.isCompleted(questId)) {
				guiGame.guiMessageTabView.ShowMessage("Already completed: " + quest.name);
			}
			else {
				questMgr.addActiveQuest(questId);
			}
			return;
		}
	}
	
	public override void onShowGroup(GuiElementGroup group) {
		guiGame.guiMessageTabView.ShowMessage("Browse Quests");
		refresh();
	}
}
