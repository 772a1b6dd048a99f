/*
 * Shows the player's achievements as a single text block chosen by category buttons: general
 * stats, completed quests, or titles. Each button stores its category as user data; touching it
 * sets the category, resets paging and rebuilds the text. On large screens the quest list is paged
 * 20 at a time with a Show More button; on small screens the whole list is shown and a scrollbar
 * moves the elements held in scrollList.
 */
using UnityEngine;
using System.Collections;

public class GuiOverlayAchievements : GuiHandler {
	private GuiElement2D elemTopTitle, elemAchText, elemBtnGeneral, elemBtnQuests, elemBtnTitles, elemMore;
	
	// lists
	private ArrayList scrollList;

    private int CATEGORY_GENERAL = 0;
    private int CATEGORY_BATTLE = 1;
    private int CATEGORY_QUESTS = 2;
    private int CATEGORY_TITLES = 3;
    private int category;
	
	private GuiMgr guiMgr;
	private StateMgr stateMgr;
	private ActorPlayer player;
    private GuiOverlayGame guiGame;
	public static string GROUP_ID = "achieve";
	private string modalAction;
    /// <summary>
    /// First completed quest shown on the current large-screen page; reset to 0 whenever a category
    /// button is pressed.
    /// </summary>
    private int currentStartIndex;
    private static int ACH_PER_LARGE_PAGE = 20;
	

    private void refreshAchievements()
    {
        string text = string.Empty;

        if (category == CATEGORY_GENERAL)
        {
            // general stats
            Achievement a = player.achievementMgr.getAchievement(Achievement.ACHIEVEMENT_GOLD_ACQUIRED, true);

            text = text + "Gold Acquired: " + a.quantity + "\n";

            a = player.achievementMgr.getAchievement(Achievement.ACHIEVEMENT_ENEMIES_DEFEATED, true);
            text = text + "Enemies Defeated: " + a.quantity + "\n";

            text = text + "Quests Completed: " + player.questMgr.getNumCompletedQuests() + "\n";

            elemMore.Hide();
        }
        else if (category == CATEGORY_QUESTS)
        {
            // Example with 45 completed quests: pages show entries 0–19, 20–39, then 40–44; the
            // index is never wrapped, so a further press shows nothing and the text falls back to
            // None.
            if (GuiMgr.useLargeScreen())
            {
                // completed quests
                int count = 0;
                foreach (string id in player.questMgr.completedQuestList)
                {
                    if (count >= currentStartIndex && count < currentStartIndex + ACH_PER_LARGE_PAGE)
                    {

                        Quest q = GameDataMgr.instance.gameDataLoader.getQuest(id);
                        text = text + q.name + " \n";
                    }
                    count++;
                }

                // Show More stays visible whenever there are over 20 completed quests, on every
                // page.
                if (player.questMgr.getNumCompletedQuests() > ACH_PER_LARGE_PAGE)
                {
                    elemMore.Show();
                }
                else
                {
                    elemMore.Hide();
                }
            }
            else
            {
                // all completed quests
                foreach (string id in player.questMgr.completedQuestList)
                {
                    Quest q = GameDataMgr.instance.gameDataLoader.getQuest(id);
                    text = text + q.name + " \n";
                }

                elemMore.Hide();
            }
        }
        else if (category == CATEGORY_TITLES)
        {
            // get all achievements of type title or npc threshold
            foreach (System.Collections.DictionaryEntry entry in player.achievementMgr.htAchievement)
            {
                Achievement cheev = entry.Value as Achievement;
                if (cheev.type == Achievement.ACHIEVEMENT_TYPE_TITLE)
                {
                    text = text + cheev.data + "\n";
                }
                else if (cheev.type == Achievement.ACHIEVEMENT_TYPE_NPC_THRESHOLD)
                {
                    text = text + cheev.data + " \n";
                }
            }

            elemMore.Hide();
        }

        // Text shorter than two characters counts as an empty list and is replaced with None.
        if (text.Length < 2)
        {
            text = "None";
        }

        elemAchText.SetText(text);
    }

    /// <summary>
    /// Any element other than Show More is treated as a category button, so only elements with
    /// handler set and a category stored in m_UserDataInt should reach here.
    /// </summary>
    public override void onTouch(GuiElement2D elem)
    {
        if (elem == elemMore)
        {
            // handle next page
            currentStartIndex += ACH_PER_LARGE_PAGE;
           
            
        }
        else
        {
            // handle new category
            category = elem.m_UserDataInt;
            currentStartIndex = 0;
        }

        refreshAchievements();
        
    }

    public override void onShowGroup(GuiElementGroup group)
    {
        refreshAchievements();
    }

    public override void onScroll(Vector2 posDelta, float currentScrollValue)
    {
        foreach (GuiElement2D elem in scrollList)
        {
            elem.Move2D(0, posDelta.y);
        }
    }

	public GuiOverlayAchievements(GuiMgr guiMgr, GuiOverlayGame guiGame, StateMgr stateMgr, ActorPlayer player)
    {
        this.guiMgr = guiMgr;
        this.stateMgr = stateMgr;
        this.guiGame = guiGame;
        this.player = player;
        this.scrollList = new ArrayList();


        category = CATEGORY_GENERAL;

        RectLL rect;
        if (GuiMgr.useLargeScreen())
        {
            GuiMgr.getRect(out rect, GuiMgr.RECT_UPPER_LEFT);
        }
        else
        {
            GuiMgr.getRect(out rect, GuiMgr.RECT_CENTER_STANDARD);
        }
        GuiElementGroup group = guiMgr.createGroup(GROUP_ID, 158);
        group.handler = this;

        // The scrollbar is created only on small screens, which are also the only ones shown the
        // full quest list.
        if (!GuiMgr.useLargeScreen())
        {
            group.CreateScrollbar(rect.getLowerLeft() + GuiMgr.getPixelSpacing(new Vector2(440, 0)), GuiMgr.getPixelSpacing(new Vector2(40, 268)), GuiMgr.getPixelSpacing(1000));
        }

        elemTopTitle = guiMgr.CreateLabel(GROUP_ID, "Achievements", rect.getLowerLeft() + GuiMgr.getPixelSpacing(new Vector2(4, 248)), 0, TagInfo.LAYER_GUI_TEXT);
        scrollList.Add(elemTopTitle);

        elemBtnGeneral = guiMgr.CreateSpriteLabelButton(GROUP_ID, "General", rect.getLowerLeft() + GuiMgr.getPixelSpacing(new Vector2(10, 210)), TagInfo.LAYER_GUI_TEXT, GuiMgr.BUTTON_MEDIUM);
        elemBtnGeneral.handler = this;
        elemBtnGeneral.SetData(CATEGORY_GENERAL);
        scrollList.Add(elemBtnGeneral);

        elemBtnQuests = guiMgr.CreateSpriteLabelButton(GROUP_ID, "Quests", rect.getLowerLeft() + GuiMgr.getPixelSpacing(new Vector2(140, 210)), TagInfo.LAYER_GUI_TEXT, GuiMgr.BUTTON_MEDIUM);
        elemBtnQuests.handler = this;
        elemBtnQuests.SetData(CATEGORY_QUESTS);
        scrollList.Add(elemBtnQuests);

        elemBtnTitles = guiMgr.CreateSpriteLabelButton(GROUP_ID, "Titles", rect.getLowerLeft() + GuiMgr.getPixelSpacing(new Vector2(270, 210)), TagInfo.LAYER_GUI_TEXT, GuiMgr.BUTTON_MEDIUM);
        elemBtnTitles.handler = this;
        elemBtnTitles.SetData(CATEGORY_TITLES);
        scrollList.Add(elemBtnTitles);

        elemAchText = guiMgr.CreateLabel(GROUP_ID, string.Empty, rect.getLowerLeft() + GuiMgr.getPixelSpacing(new Vector2(4, 200)), GuiMgr.TEXT_PREFAB_UPPER_LEFT, TagInfo.LAYER_GUI_TEXT);
        scrollList.Add(elemAchText);

        // Show More is placed from the screen's lower left rather than from the rectangle, so it
        // stays fixed.
        elemMore = guiMgr.CreateSpriteLabelButton(GROUP_ID, "Show More", GuiMgr.getPixelSpacing(new Vector2(4, 4)), TagInfo.LAYER_GUI_TEXT, GuiMgr.BUTTON_LONG);
        elemMore.handler = this;
    }
}
