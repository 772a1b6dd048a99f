/*
 * Draws the shared tab strip at the top of the GUI: a background, a black top band, bar sprites
 * and a row of MAX_TABS icon buttons laid out left to right. addTabGroup fills the tabs in order
 * and tags each with CMD_SHOW_GROUP and a group id. Touching a tab switches groups through GuiMgr.
 * onChildShown hides every other tab or child group, so one panel shows under the strip. The
 * static tabLL gives other overlays the strip's lower-left corner.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GuiOverlayTabView : GuiHandler {

	public static string GROUP_ID = "tabView";

	public static float TAB_VIEW_LEFT = 0f;
	private static int MAX_TABS = 10;

	private GuiMgr guiMgr;
	private string currentTabGroup;
	private ArrayList groupList;

	private StateMgr stateMgr;

	/// <summary>
	/// Index of the next unused tab; also the count of filled tabs, and onShowGroup hides tabs from
	/// here up.
	/// </summary>
	private int nextTab;

	private static float defaultHeight = 54f;

	/// <summary>
	/// Lower-left corner of the tab strip, set in the constructor; GuiOverlaySystem places its
	/// title just below this y.
	/// </summary>
	public static Vector2 tabLL = Vector2.zero;


	// handles

	private GuiElementGroup group;

	// elements

	private LayoutGroup layoutGroup;

	public GuiElement2D[] elemProfileTabs;

	public GuiElement2D elemGuiBar;

	public List<GuiElementGroup> listChildGroups;




	public GuiOverlayTabView( GuiMgr guiMgr, StateMgr stateMgr ) {

		this.guiMgr = guiMgr;
		this.stateMgr = stateMgr;
		
		// Gui Group

		group = guiMgr.createGroup( GROUP_ID );
		group.handler = this;
		
		listChildGroups = new List<GuiElementGroup>();

		nextTab = 0;
		
		elemProfileTabs = new GuiElement2D[MAX_TABS];

		groupList = new ArrayList();

		Sprite sprite = null;

		RectLL rectGui;

		if( GuiMgr.useLargeScreen() ) {
			GuiMgr.getRect( out rectGui, GuiMgr.RECT_LARGE_LEFT );
			// Large screens draw the background over the whole screen, starting one pixel outside
			// the left panel's corner and one pixel larger than the screen.
			sprite = guiMgr.getSpriteManager( GuiMgr.SPRITE_LAYER_BACKGROUND_LARGE ).AddSprite2D( Vector2.zero, Vector3.zero, new Vector2( 0, 256 ), new Vector2( 256, 256 ) );
			sprite.SetPosition2D( rectGui.getLowerLeft()-new Vector2(1,1), new Vector2(GuiMgr.SCREEN_WIDTH+1,GuiMgr.SCREEN_HEIGHT+1) );
		}
		else {
			GuiMgr.getUniversalRect( out rectGui );
			sprite = guiMgr.getSpriteManager( GuiMgr.SPRITE_LAYER_BACKGROUND ).AddSprite2D( Vector2.zero, Vector3.zero, new Vector2( 0, 512 ), new Vector2( 480, 320 ) );
			sprite.SetPosition2D( rectGui.getLowerLeft(), new Vector2( rectGui.width+1, rectGui.height + 1 ) );
		}

		// The strip takes defaultHeight (54) spacing units at the top of the rect.
		tabLL = new Vector2( rectGui.getLowerLeft().x, rectGui.getUpperLeft().y - GuiMgr.getPixelSpacing(defaultHeight) );
		guiMgr.CreateSprite( GROUP_ID, sprite );

		if( GuiMgr.useLargeScreen() == false ) {
			Sprite spriteTop = guiMgr.createBlackSprite( GuiMgr.SPRITE_LAYER_TOP );
			spriteTop.SetPosition2D( tabLL, new Vector2( rectGui.width+1, GuiMgr.getPixelSpacing(defaultHeight) ) );
			GuiElement2D elemBlack = guiMgr.CreateSprite( GROUP_ID, spriteTop );
			
			
		}
		else {
			Sprite spriteTop = guiMgr.createBlackSprite( GuiMgr.SPRITE_LAYER_TOP );
			spriteTop.SetPosition2D( tabLL, new Vector2( GuiMgr.SCREEN_WIDTH+1, GuiMgr.getPixelSpacing(defaultHeight) ) );
			GuiElement2D elemBlack = guiMgr.CreateSprite( GROUP_ID, spriteTop );

			Vector2 ll = Vector2.zero;

			// On screens shorter than 768 pixels the full-width bar sits at the bottom edge;
			// otherwise it is raised by the strip height.
			if( UnityEngine.Screen.height < 768 ) {
				ll.y = 0;
			}
			else {
				ll.y += GuiMgr.getPixelSpacing(defaultHeight);
			}
			spriteTop = guiMgr.CreateGuiBar( ll.x, ll.y, GuiMgr.SCREEN_WIDTH, true, GuiMgr.SPRITE_LAYER_TOP );

			elemGuiBar = guiMgr.CreateSprite( GROUP_ID, spriteTop );

			spriteTop = guiMgr.CreateGuiBar( 0, 0, tabLL.y, false, GuiMgr.SPRITE_LAYER_DEFAULT );
			GuiElement2D elemBarL = guiMgr.CreateSprite( GROUP_ID, spriteTop );
			elemBarL.SetPosition2D( GuiMgr.SCREEN_CENTER.x + GuiMgr.getPixelSpacing(20), 0 );
		}


		Vector2 ll2 = rectGui.getLowerLeft();

		// This bar replaces any earlier one in elemGuiBar, and onShowGroup positions it under the
		// strip.
		Sprite spriteTop2 = guiMgr.CreateGuiBar( ll2.x, ll2.y + 266f, 481, true, GuiMgr.SPRITE_LAYER_TOP );
		elemGuiBar = guiMgr.CreateSprite( GROUP_ID, spriteTop2 );


		LayoutMgrHorizontal hLayoutMgr = new LayoutMgrHorizontal( LayoutMgr.LayoutAnchor.ANCHOR_UPPER_LEFT );
		hLayoutMgr.layoutFlag = LayoutMgr.LayoutFlag.ALIGN_LEFT;
		hLayoutMgr.spacingBorder = new Vector2( 2, 2 );
		hLayoutMgr.spacing = new Vector2( 2, 0 );

		layoutGroup = new LayoutGroup( null, hLayoutMgr );

		
		for( int i = 0; i < MAX_TABS; i++ ) {
			// The starting positions step 46 units per tab, and every tab is sized to 46 spacing
			// units square; the horizontal layout group positions them again with 2-unit gaps from
			// the upper left.
			elemProfileTabs[i] = guiMgr.CreateSpriteButton( GROUP_ID, GuiMgr.ICON_EMPTY, new Vector2(TAB_VIEW_LEFT + i*46f,270f), GuiMgr.SPRITE_LAYER_TOP );

			if( i == 9 ) {
				elemProfileTabs[i].SetSize( GuiMgr.getPixelSpacing(46f), GuiMgr.getPixelSpacing(46f) );
			}
			else {
				elemProfileTabs[i].SetSize( GuiMgr.getPixelSpacing(46f), GuiMgr.getPixelSpacing(46f) );
			}
			
			elemProfileTabs[i].handler = this;

			layoutGroup.addElement( elemProfileTabs[i] );
		}
	}

	/// <summary>
	/// Resets the tab icons, the fill count and the current group, so addTabGroup starts again from
	/// tab 0.
	/// </summary>
	public void clearTabs() {

		groupList.Clear();

		for( int i = 0; i < MAX_TABS; i++ ) {
			if( elemProfileTabs[i] != null ) {
				elemProfileTabs[i].m_Sprite.SetToIcon( GuiMgr.ICON_EMPTY );
			}
		}

		nextTab = 0;
		currentTabGroup = null;

	}

	public void addTabGroup( string groupId, string desc ) {
		addTabGroup( guiMgr.getGroup( groupId ), desc );
	}


	/// <summary>
	/// Fills the next free tab with the group's icon and id and makes this view the group's parent
	/// handler. More than MAX_TABS calls since clearTabs index past the array and throw.
	/// </summary>
	public void addTabGroup( GuiElementGroup group, string desc ) {

		elemProfileTabs[nextTab].m_Sprite.SetToIcon( group.groupIconId );

		elemProfileTabs[nextTab].SetData( GuiElement2D.CMD_SHOW_GROUP, group.groupId );

		groupList.Add( group );
		group.parentHandler = this;

		nextTab++;

		return;

	}

	public void setCurrentTabGroup( string groupId ) {
		setCurrentTabGroup( guiMgr.getGroup( groupId ) );
	}

	public string getCurrentTabGroup() {
		return currentTabGroup;
	}

	/// <summary>
	/// Highlights each tab whose stored group id matches and clears the highlight on the rest; the
	/// current group is kept by id string.
	/// </summary>
	public void setCurrentTabGroup( GuiElementGroup group ) {

		for( int i = 0; i < MAX_TABS; i++ ) {
			if( elemProfileTabs[i].m_UserData2 == group.groupId ) {
				elemProfileTabs[i].SetHilighted( true );
			}
			else {
				elemProfileTabs[i].SetHilighted( false );
			}
		}

		currentTabGroup = group.groupId;
	}
	
	public override void onTouch( GuiElement2D elem ) {
		
		if( elem.m_UserData == GuiElement2D.CMD_SHOW_GROUP ) {

			// The game overlay tab unpauses and shows the game view alone. On large screens the
			// old panel is swapped for the new one beside the strip. Elsewhere only the tab view
			// is shown, and its onShowGroup shows the chosen group.
			if( elem.m_UserData2 == GuiOverlayGame.GROUP_ID ) {

				stateMgr.UnpauseGame();

				guiMgr.ShowOnlyGroup( GuiOverlayGame.GROUP_ID );
			}
			else if( GuiMgr.useLargeScreen() ) {
				guiMgr.HideGroup( currentTabGroup );
				setCurrentTabGroup( elem.m_UserData2 );
				guiMgr.ShowGroup( currentTabGroup );
			}
			else {
				setCurrentTabGroup( elem.m_UserData2 );
				guiMgr.ShowOnlyGroup( GROUP_ID );
			}
		}

	}

	/// <summary>
	/// Lays out the tabs again, puts the bar under the strip, hides unused tabs and then shows the
	/// current tab group.
	/// </summary>
	public override void onShowGroup( GuiElementGroup group ) {

		RectLL rectGui;

		if( GuiMgr.useLargeScreen() ) {
			GuiMgr.getRect( out rectGui, GuiMgr.RECT_LARGE_LEFT );
		}
		else {
			GuiMgr.getUniversalRect( out rectGui );
		}
		layoutGroup.layout( rectGui.getUpperLeft() );
		elemGuiBar.SetPosition2D( rectGui.getUpperLeft().x, rectGui.getUpperLeft().y - GuiMgr.getPixelSpacing(defaultHeight), GuiMgr.SCREEN_WIDTH+1, elemGuiBar.getSize().y );

		for( int i = nextTab; i < MAX_TABS; i++) {
			elemProfileTabs[i].Hide();
		}

		guiMgr.ShowGroup( currentTabGroup );
	}

	/// <summary>
	/// Keeps one child visible: it records the newly shown group, then hides every visible group
	/// tied to another tab and every other recorded child. Tabs with a null or empty id are
	/// skipped.
	/// </summary>
	public override void onChildShown( GuiElementGroup group ) {

		addChildGroup( group );

		for( int i = 0; i < MAX_TABS; i++ ) {
			if( elemProfileTabs[i].m_UserData2 != null && elemProfileTabs[i].m_UserData2 != "" && elemProfileTabs[i].m_UserData2 != group.groupId ) {
				GuiElementGroup tabGroup = guiMgr.getGroup( elemProfileTabs[i].m_UserData2 );

				if( tabGroup.isHidden == false ) {
					guiMgr.HideGroup( elemProfileTabs[i].m_UserData2 );
				}
			}
		}

		foreach( GuiElementGroup curChild in listChildGroups ) {
			if( group.groupId != curChild.groupId ) {
				if( curChild.isHidden == false ) {
					guiMgr.HideGroup( curChild.groupId );
				}
			}
		}
	}

	/// <summary>
	/// Adds a group only once, so repeated showings do not grow the list.
	/// </summary>
	public void addChildGroup( GuiElementGroup childGroup ) {

		if( listChildGroups.Contains( childGroup ) == false ) {
			listChildGroups.Add( childGroup );
		}
	}


}
