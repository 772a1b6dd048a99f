/*
 * Builds a hidden menu of up to MAX_GROUPS stacked buttons, one for each of the player's ability
 * groups, and sends a tap on one to the abilities overlay. The constructor creates and positions
 * the buttons once. onShowGroup labels them from the player's current groups, stores each group id
 * as button data and hides the unused buttons. onTouch reads that id back, hands the matching
 * group to guiGame.guiAbilities, then hides this group and shows the abilities group.
 */
using UnityEngine;

public class GuiOverlayAbilityGroups :  GuiHandler
{
	public static bool testBuild = false;
	public static string GROUP_ID = "abilityGroups";
	public static int MAX_GROUPS = 4;

    private GuiMgr guiMgr = null;
    private ActorPlayer player = null;
    private StateMgr stateMgr = null;
    private GameDataLoader gameData = null;
    private GuiOverlayGame guiGame = null;

    private GuiElement2D[] elemGroups = null;
	private LayoutGroup layoutGroup = null;

	private LayoutGroup layoutGroupTest = null;

    public GuiOverlayAbilityGroups(GuiMgr guiMgr, GuiOverlayGame guiGame, StateMgr stateMgr, ActorPlayer player)
    {
        this.guiMgr = guiMgr;
        this.guiGame = guiGame;
        this.player = player;
        this.stateMgr = stateMgr;
		gameData = stateMgr.gameData;

		GuiElementGroup group = guiMgr.createGroup(GROUP_ID, 154);
		group.handler = this;

		// create a layout for the buttons
		LayoutMgrVertical layoutMgr = new LayoutMgrVertical();
		layoutMgr.layoutFlag = LayoutMgr.LayoutFlag.ALIGN_CENTER;
		layoutMgr.spacing = GuiMgr.getPixelSpacing(new Vector2(10,10));
		layoutGroup = new LayoutGroup(null,layoutMgr);
    	
	 	RectLL rect;
    	// Large screens center the buttons in the left region; other screens use the universal
    	// rect.
    	if (GuiMgr.useLargeScreen())
    		GuiMgr.getRect(out rect, GuiMgr.RECT_LARGE_LEFT);
    	else	
    		GuiMgr.getUniversalRect(out rect);

		// create ability group buttons
		elemGroups = new GuiElement2D[MAX_GROUPS];
		for (int i = 0; i < MAX_GROUPS; i++)
		{
			// create the group button
			elemGroups[i] = guiMgr.CreateSpriteLabelButton(GROUP_ID,string.Empty,Vector2.zero,TagInfo.LAYER_GUI_TEXT_TOP, GuiMgr.BUTTON_MEDIUM);
			elemGroups[i].handler = this;
			layoutGroup.addElement(elemGroups[i]);
		}

		// layout the buttons
		layoutGroup.layout(rect.getCenter());
        	
		// hide the group
        group.Hide();

		// in test build add an item browser and a button to open it
		if (testBuild)
		{		
			GuiOverlayItemBrowser itemBrowser = new GuiOverlayItemBrowser(guiMgr,guiGame,stateMgr,player);

			// create a layout for the buttons
			layoutMgr = new LayoutMgrVertical();
			layoutMgr.layoutFlag = LayoutMgr.LayoutFlag.ALIGN_CENTER;
			layoutMgr.spacing = GuiMgr.getPixelSpacing(new Vector2(10,10));
			layoutGroupTest = new LayoutGroup(null,layoutMgr);

			GuiElement2D elemBrowse = guiMgr.CreateSpriteLabelButton(GROUP_ID,"Browse Items",rect.getLowerLeft(),TagInfo.LAYER_GUI_TEXT_TOP, GuiMgr.BUTTON_MEDIUM);
			// onTouch checks for this string with isCommand to tell this button apart from the
			// group buttons.
			elemBrowse.SetData("BrowseItems");
			elemBrowse.handler = this;
		}
    }

	public override void onTouch(GuiElement2D elem)
	{
		// if in test build and browsing items
		if (testBuild && elem.isCommand("BrowseItems"))
		{
			guiMgr.HideGroup(GROUP_ID);
			guiMgr.ShowGroup(GuiOverlayItemBrowser.GROUP_ID);
			return;
		}
		
		// m_UserData holds the ability group id that onShowGroup stored on the button.
		AbilityGroup abilityGroup = gameData.getAbilityGroup(elem.m_UserData);
		guiGame.guiAbilities.setAbilityGroup(abilityGroup);

		guiMgr.HideGroup(GROUP_ID);
		guiMgr.ShowGroup(GuiOverlayAbilities.GROUP_ID);			
	}

	public override void onShowGroup(GuiElementGroup group)
	{
		// i ends as the number of filled buttons. With 2 groups, buttons 0 and 1 show and the loop
		// below hides buttons 2 and 3.
		int i = 0;
        foreach (AbilityGroup abilityGroup in player.abilityMgr.listAbilityGroups)
        {
            elemGroups[i].Show();
			elemGroups[i].SetText(abilityGroup.name);
			elemGroups[i].SetData(abilityGroup.id);
			i++;
        }
		
		RectLL rect;
    	if (GuiMgr.useLargeScreen())
    		GuiMgr.getRect(out rect, GuiMgr.RECT_LARGE_LEFT);
    	else	
    		GuiMgr.getUniversalRect(out rect);
		// Layout runs again each time the menu opens, so the buttons are placed against the
		// current screen rect.
		layoutGroup.layout(rect.getCenter());

		// hide any not being used
		for (int j = i; j < MAX_GROUPS; j++)
		{
			elemGroups[j].Hide();
		}
	}
}
