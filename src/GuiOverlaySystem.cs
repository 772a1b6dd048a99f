/*
 * Runs the in-game system menu: a main screen with load, save, options, main-menu and continue
 * buttons, and a slot screen that lists every save slot for loading or saving. The constructor
 * builds every element once and puts them in two layout groups. onTouch changes currentMode or
 * acts at once, and refresh then shows, hides and positions elements to match that mode. Leaving
 * for the main menu and overwriting a filled slot first open the shared confirm dialog;
 * modalAction and confirmSaveSlot keep the request until onModalDialogClosed reads the answer.
 * Slot labels come from reading the header of each slot's player save file.
 */
using UnityEngine;

public class GuiOverlaySystem: GuiHandler {

	public static string GROUP_ID = "system";

	private static int MODE_MENU = 0;
	private static int MODE_SAVE = 1;
	private static int MODE_LOAD = 2;
	private static int MODE_OPTIONS = 3;

	private GuiMgr guiMgr;
	private GuiOverlayGame guiGame;
	private FileMgr fileMgr;
	
	/// <summary>
	/// One of the MODE_ values; onShowGroup sets it back to MODE_MENU each time the group is shown.
	/// </summary>
	private int currentMode;
	public int enableSave;

	/// <summary>
	/// Set before the confirm dialog opens, so onModalDialogClosed knows which request the answer
	/// applies to: "MainMenu", "Options" or "SaveGame".
	/// </summary>
	private string modalAction;

	private GuiElement2D elemLoadGame;
	private GuiElement2D elemSaveGame;
	private GuiElement2D elemOptions;
	private GuiElement2D elemMainMenu;
	private GuiElement2D elemContinueLastSave; // only when dead

	private GuiElement2D[] elemSaveSlot;
	private GuiElement2D elemTitle;

	private LayoutGroup layoutGroupMenu;
	private LayoutGroup layoutGroupSlots;

	/// <summary>
	/// Slot picked for an overwrite while the confirm dialog is open; onModalDialogClosed saves to
	/// it only on OK.
	/// </summary>
	private int confirmSaveSlot;

	private GuiElementGroup group;



	public GuiOverlaySystem( GuiMgr guiMgr, GuiOverlayGame guiGame ) {

		this.guiMgr = guiMgr;
		this.guiGame = guiGame;

		fileMgr = new FileMgr();

		RectLL rectGui;

		// Large screens use the left-hand panel rect and a one-column grid; other screens use the
		// full universal rect and a two-column grid with more vertical spacing.
		if( GuiMgr.useLargeScreen() ) {
			GuiMgr.getRect( out rectGui, GuiMgr.RECT_LARGE_LEFT );
		}
		else {
			GuiMgr.getUniversalRect( out rectGui );
		}

		group = guiMgr.createGroup( GROUP_ID, 159 );
		group.handler = this;
		
		group.m_Rect = rectGui;

		LayoutMgrGrid grid = null;

		if( GuiMgr.useLargeScreen() ) {
			grid = new LayoutMgrGrid( 1 );
			grid.spacing = GuiMgr.getPixelSpacing( new Vector2(30,24) );
		}
		else {
			grid = new LayoutMgrGrid( 2 );
			grid.spacing = GuiMgr.getPixelSpacing( new Vector2(30,54) );
		}

		layoutGroupMenu = new LayoutGroup( null, grid );

		elemTitle = guiMgr.CreateLabel( GROUP_ID, "System Menu", new Vector2(rectGui.getCenter().x, GuiOverlayTabView.tabLL.y - GuiMgr.getPixelSpacing(16)), GuiMgr.TEXT_PREFAB_CENTER, TagInfo.LAYER_GUI_TEXT );

		float buttonLeft = 24;
		float buttonRight = 230;


		elemLoadGame = guiMgr.CreateSpriteLabelButton( GROUP_ID, "Load Game", rectGui.getLowerLeft() + GuiMgr.getPixelSpacing( new Vector2(buttonLeft,170) ), TagInfo.LAYER_GUI_TEXT, GuiMgr.BUTTON_LARGE );
		elemLoadGame.handler = this;
		layoutGroupMenu.addElement( elemLoadGame );

		elemSaveGame = guiMgr.CreateSpriteLabelButton( GROUP_ID, "Save Game", rectGui.getLowerLeft() + GuiMgr.getPixelSpacing( new Vector2(buttonLeft,80) ), TagInfo.LAYER_GUI_TEXT, GuiMgr.BUTTON_LARGE );
		elemSaveGame.handler = this;
		layoutGroupMenu.addElement( elemSaveGame );

		elemMainMenu = guiMgr.CreateSpriteLabelButton( GROUP_ID, "Main Menu", rectGui.getLowerLeft() + GuiMgr.getPixelSpacing( new Vector2(buttonLeft+buttonRight,170) ), TagInfo.LAYER_GUI_TEXT, GuiMgr.BUTTON_LARGE );
		elemMainMenu.handler = this;
		layoutGroupMenu.addElement( elemMainMenu );


		elemOptions = guiMgr.CreateSpriteLabelButton( GROUP_ID, "Options", rectGui.getLowerLeft() + GuiMgr.getPixelSpacing( new Vector2(buttonLeft+buttonRight,80) ), TagInfo.LAYER_GUI_TEXT, GuiMgr.BUTTON_LARGE );
		elemOptions.handler = this;
		layoutGroupMenu.addElement( elemOptions );
		
		// Sits at the same spot as the save button; refresh shows one or the other depending on
		// whether the player is dead.
		elemContinueLastSave = guiMgr.CreateSpriteLabelButton( GROUP_ID, "Continue Last Save", rectGui.getLowerLeft() + GuiMgr.getPixelSpacing( new Vector2(140,80) ), TagInfo.LAYER_GUI_TEXT, GuiMgr.BUTTON_LARGE );
		elemContinueLastSave.handler = this;
		layoutGroupMenu.addElement( elemContinueLastSave );

		// On large screens each menu button grows by a quarter; for example, 200x60 becomes
		// 250x75.
		if( GuiMgr.useLargeScreen() ) {
			foreach( GuiElement2D curElem in layoutGroupMenu.listElements ) {
				Vector2 size = curElem.getSize();
				curElem.SetSize( size.x * 1.25f, size.y * 1.25f );
			}
		}

		// One button per save slot; slot 0 is the auto-save and the rest are numbered from 1.
		elemSaveSlot = new GuiElement2D[FileMgr.MAX_SAVES];

		if( GuiMgr.useLargeScreen() ) {
			grid = new LayoutMgrGrid( 1 );
		}
		else {
			grid = new LayoutMgrGrid( 2 );
		}

		grid.spacing = GuiMgr.getPixelSpacing( new Vector2(30,24) );
		
		layoutGroupSlots = new LayoutGroup( null, grid );

		for( int i = 0; i < FileMgr.MAX_SAVES; i++ ) {
			elemSaveSlot[i] = guiMgr.CreateSpriteLabelButton( GROUP_ID, "          ", Vector2.zero, TagInfo.LAYER_GUI_TEXT, GuiMgr.BUTTON_LARGE );
			elemSaveSlot[i].handler = this;
			if( i == 0 ) {
				elemSaveSlot[i].SetText( "Auto-Save" );
			}
			else {
				// These labels are replaced by getSaveDesc text each time refresh shows the slots.
				elemSaveSlot[i].SetText( "Save " + i );
			}
			layoutGroupSlots.addElement( elemSaveSlot[i] );

			if( GuiMgr.useLargeScreen() ) {
				Vector2 size = elemSaveSlot[i].getSize();
				elemSaveSlot[i].SetSize( size.x * 1.25f, size.y * 1.25f );
			}
		}


	}

	/// <summary>
	/// Menu buttons change mode or start an action, and slot buttons act according to currentMode.
	/// Every path that does not return ends in refresh, so the screen matches the new mode.
	/// </summary>
	public override void onTouch( GuiElement2D elem ) {

		if( elem == elemLoadGame ) {
			currentMode = MODE_LOAD;
			elemTitle.SetText( "Load Game" );
		}
		else if( elem == elemSaveGame ) {
			currentMode = MODE_SAVE;
			elemTitle.SetText( "Save Game" );
		}
		else if( elem == elemContinueLastSave ) {
			int mostRecentIndex = fileMgr.getMostRecentGameIndex();

			// The zone's music manager is told the scene is done before any full load; zones
			// without one skip this step.
			if( StateMgr.instance.getZoneInfo().zoneMusicMgr != null ) {
				StateMgr.instance.getZoneInfo().zoneMusicMgr.onSceneDone();
			}

			StateMgr.instance.gameDataMgr.LoadGameFull( mostRecentIndex );
		}
		else if( elem == elemMainMenu ) {
			modalAction = "MainMenu";
			
			guiGame.guiMessageTabView.Hide();
			// Options also leaves the game scene: after OK the main menu loads with its options
			// page selected.
			guiMgr.guiConfirm.setDialogInfo( "Quit without saving?", GuiDialogConfirm.MODE_OK_CANCEL );
			guiMgr.showModalDialog( guiMgr.getGroup( GuiDialogConfirm.GROUP_ID ), this );
		}
		else if( elem == elemOptions ) {
			modalAction = "Options";
			
			guiGame.guiMessageTabView.Hide();
			guiMgr.guiConfirm.setDialogInfo( "Quit without saving?", GuiDialogConfirm.MODE_OK_CANCEL );
			guiMgr.showModalDialog( guiMgr.getGroup( GuiDialogConfirm.GROUP_ID ), this );
		}
		else {
			for( int i = 0; i < FileMgr.MAX_SAVES; i++ ) {
				if( elem == elemSaveSlot[i] ) {
					if( currentMode == MODE_LOAD ) {
						// A slot counts as empty when its player save file cannot be opened.
						if( isSaveSlotEmpty( fileMgr, i ) ) {
							guiGame.guiMessageTabView.ShowMessage( "That save slot is empty." );
						}
						else {
							if( StateMgr.instance.getZoneInfo().zoneMusicMgr != null ) {
								StateMgr.instance.getZoneInfo().zoneMusicMgr.onSceneDone();
							}

							StateMgr.instance.gameDataMgr.LoadGameFull( i );
						}
					}
					else if( currentMode == MODE_SAVE ) {
						// Slot 0 is reserved for auto-save and cannot be picked for a manual save;
						// it is also disabled again here.
						if( i == 0 ) {
							guiGame.guiMessageTabView.ShowMessage( "That save slot is reserved." );
							elemSaveSlot[0].SetDisabled( true );
							return;
						}

						// Filled slots need confirmation. The return skips refresh while the
						// dialog is open, and the save happens in onModalDialogClosed.
						if( isSaveSlotEmpty( fileMgr, i ) == false ) {
							modalAction = "SaveGame";
							confirmSaveSlot = i;
							
							guiGame.guiMessageTabView.Hide();
							guiMgr.guiConfirm.setDialogInfo( "Overwrite existing saved game?", GuiDialogConfirm.MODE_OK_CANCEL );
							guiMgr.showModalDialog( guiMgr.getGroup( GuiDialogConfirm.GROUP_ID ), this );
							return;
						}
						else {
							StateMgr.instance.SaveGame( i );
							guiGame.guiMessageTabView.ShowMessage( "Game Saved" );

						}
					}
				}
			}
		}

		refresh();
	}

	private void doUpload() {

		// Each slot adds two paths, the player file and the world file, so the array has twice
		// MAX_SAVES entries.
		string[] files = new string[FileMgr.MAX_SAVES*2];
		int curIndex = 0;

		for( int i = 0; i < FileMgr.MAX_SAVES; i++ ) {
			string filename = fileMgr.getSaveGamePlayerFilename( i );
			
			string filepath = FileMgr.docPath + "/" + filename;
			
			files[curIndex] = filepath;
			curIndex++;

			filename = fileMgr.getSaveGameWorldFilename( i );
			
			filepath = FileMgr.docPath + "/" + filename;

			files[curIndex] = filepath;
			curIndex++;
		}
	}


	public override void onShowGroup( GuiElementGroup group ) {

		currentMode = MODE_MENU;
		refresh();
	}

	/// <summary>
	/// Rebuilds visibility and layout from currentMode and whether the player is dead. The menu
	/// buttons and the slot buttons are handled as two independent halves, so only one set is
	/// visible at a time.
	/// </summary>
	private void refresh() {

		if( currentMode == MODE_MENU ) {
			RectLL rectGui;
			
			
			
			if( GuiMgr.useLargeScreen() ) {
				GuiMgr.getRect( out rectGui, GuiMgr.RECT_LARGE_LEFT );

				// A dead player's menu sits 30 spacing units lower, and Continue Last Save takes
				// the save button's laid-out position.
				if( StateMgr.instance.player.isDead ) {
					layoutGroupMenu.layout( rectGui.getCenter() - GuiMgr.getPixelSpacing( new Vector2(0,30) ) );
					elemContinueLastSave.SetPosition2D( elemSaveGame.m_ScreenPos );
				}
				else {
					layoutGroupMenu.layout( rectGui.getCenter() );
				}
				// The title is centred over the load button, half its width across and 90 spacing
				// units up.
				elemTitle.SetPosition2D( elemLoadGame.m_ScreenPos + GuiMgr.getPixelSpacing( new Vector2(elemLoadGame.getSize().x*0.5f, 90) ) );
			}
			else {
				GuiMgr.getRect( out rectGui, GuiMgr.RECT_CENTER_STANDARD );
				layoutGroupMenu.layout( rectGui.getCenter() + GuiMgr.getPixelSpacing( new Vector2(-30,-40) ) );
				elemContinueLastSave.SetPosition2D( elemSaveGame.m_ScreenPos );
			}
			
			
			elemLoadGame.Show();
			elemMainMenu.Show();


			// When dead, saving and options are hidden, only loading, the main menu or continuing
			// the latest save remain, and the title changes.
			if( StateMgr.instance.player.isDead ) {
				elemSaveGame.Hide();
				elemOptions.Hide();
				elemContinueLastSave.Show();
				elemTitle.SetText( "You are dead." );
			}
			else {
				elemContinueLastSave.Hide();
				elemSaveGame.Show();
				elemTitle.SetText( "System Menu" );
			}
		}
		else {
			elemLoadGame.Hide();
			elemSaveGame.Hide();
			elemOptions.Hide();
			elemMainMenu.Hide();
			elemContinueLastSave.Hide();
		}
		
		if( currentMode == MODE_SAVE || currentMode == MODE_LOAD ) {
			for( int i = 0; i < FileMgr.MAX_SAVES; i++ ) {
				elemSaveSlot[i].SetText( getSaveDesc( fileMgr, i ) );
				elemSaveSlot[i].Show();
			}

			// In save mode the auto-save slot is disabled and gives no press feedback; load mode
			// enables it again.
			if( currentMode == MODE_SAVE ) {
				elemSaveSlot[0].SetDisabled( true );
				elemSaveSlot[0].showPress = false;
			}
			else {
				elemSaveSlot[0].SetDisabled( false );
				elemSaveSlot[0].showPress = true;
			}

			if( GuiMgr.useLargeScreen() ) {
				RectLL rectGui;
				
				GuiMgr.getRect( out rectGui, GuiMgr.RECT_LARGE_LEFT );
				
				layoutGroupSlots.layout( new Vector2(rectGui.getCenter().x, rectGui.getCenter().y - GuiMgr.getPixelSpacing(50)) );
				// The load button is hidden in this mode, but its last laid-out position still
				// anchors the title.
				elemTitle.SetPosition2D( elemLoadGame.m_ScreenPos + GuiMgr.getPixelSpacing( new Vector2(elemLoadGame.getSize().x*0.5f, 90) ) );
			}
			else {
				RectLL rectGui;
				GuiMgr.getRect( out rectGui, GuiMgr.RECT_CENTER_STANDARD );

				layoutGroupSlots.layout( rectGui.getCenter() + GuiMgr.getPixelSpacing( new Vector2(0,-30) ) );
			}
		}
		else {
			for( int i = 0; i < FileMgr.MAX_SAVES; i++ ) {
				elemSaveSlot[i].Hide();
			}
		}
	}

	/// <summary>
	/// Only the player file is checked; a slot whose player stream opens counts as filled, and that
	/// stream is closed before returning.
	/// </summary>
	public static bool isSaveSlotEmpty( FileMgr fileMgr, int slotIndex ) {

		string filename = fileMgr.getSaveGamePlayerFilename( slotIndex );

		FileReadStream stm = fileMgr.getLoadGameStream( filename );

		if( stm == null ) {
			return true;
		}

		stm.close();

		return false;
	}

	/// <summary>
	/// Builds a slot label by reading the player save header in order: int version, int timestamp,
	/// two floats, a Vector2, a float, a string, the quest title string, a bool and the save
	/// description string. Each read is guarded, so a file that ends early gives "Unknown". A
	/// missing file gives "Empty", or "Empty (Auto-Save)" for slot 0.
	/// </summary>
	public static string getSaveDesc( FileMgr fileMgr, int slotIndex ) {

		string filename = fileMgr.getSaveGamePlayerFilename( slotIndex );

		FileReadStream stm = fileMgr.getLoadGameStream( filename );

		string desc = null;

		if( stm == null ) {
			desc = "Empty";
			if( slotIndex == 0 ) {
				desc += " (Auto-Save)";
			}
			return desc;
		}

		if( verifyStream( stm, 4 ) == false ) {
			return "Unknown";
		}
		int version = stm.readInt();

		if( verifyStream( stm, 4 ) == false ) {
			return "Unknown";
		}
		int timeStamp = stm.readInt();

		if( verifyStream( stm, 4 ) == false ) {
			return "Unknown";
		}
		float dummy = stm.readFloat();

		if( verifyStream( stm, 4 ) == false ) {
			return "Unknown";
		}
		dummy = stm.readFloat();

		// A Vector2 is two 4-byte floats, so 8 bytes are required.
		if( verifyStream( stm, 8 ) == false ) {
			return "Unknown";
		}
		Vector2 dummyV2 = stm.readVector2();

		if( verifyStream( stm, 4 ) == false ) {
			return "Unknown";
		}
		dummy = stm.readFloat();

		if( verifyStreamString( stm ) == false ) {
			return "Unknown";
		}
		string dummyStr = stm.readString();

		if( verifyStreamString( stm ) == false ) {
			return "Unknown";
		}
		string questTitle = stm.readString();

		if( verifyStream( stm, 4 ) == false ) {
			return "Unknown";
		}
		bool bossQuest = stm.readBool();

		if( verifyStreamString( stm ) == false ) {
			return "Unknown";
		}
		string saveDesc = stm.readString();

		stm.close();

		if( slotIndex == 0 ) {
			desc += " (Auto-Save)";
		}
		else {
			// Manual slots show the stored description with the day and hour derived from the
			// timestamp, then the first header string on a second line.
			desc = saveDesc + ", Day " + StateMgr.getGameDay( timeStamp ) + ",Hr " + StateMgr.getGameHour( timeStamp );
			desc += "\n" + dummyStr;

		}

		MonoBehaviour.print( "verified save" );
		return desc;
	}

	/// <summary>
	/// True only when the stream exists and has at least numBytes left; for example, 3 bytes
	/// remaining with 4 needed returns false.
	/// </summary>
	public static bool verifyStream( FileReadStream stm, int numBytes ) {

		if( stm == null ) {
			return false;
		}

		if( stm.getBytesRemaining() < numBytes ) {
			return false;
		}
		return true;
	}

	/// <summary>
	/// Only checks that the stream exists and has at least one byte left; it does not check the
	/// full length of the string that follows.
	/// </summary>
	public static bool verifyStreamString( FileReadStream stm ) {

		if( stm == null ) {
			return false;
		}

		if( stm.getBytesRemaining() < 1 ) {
			return false;
		}

		byte bNull = (byte)stm.br.PeekChar();
		return true;
	}

	/// <summary>
	/// Reads the confirm dialog's answer for the request stored in modalAction; Cancel leaves the
	/// game running unchanged.
	/// </summary>
	public override void onModalDialogClosed( GuiElementGroup group ) {

		if( modalAction == "MainMenu" || modalAction == "Options" ) {
			if( modalAction == "Options" ) {
				// The options flag is set before the OK check, so the main menu opens on its
				// options page only when Options started the dialog.
				GUIMainMenu.jumpToOptions = true;
			}
			else {
				GUIMainMenu.jumpToOptions = false;
			}
			if( guiMgr.guiConfirm.result == GuiDialogConfirm.RESULT_OK ) {
				if( StateMgr.instance.getZoneInfo().zoneMusicMgr != null ) {
					StateMgr.instance.getZoneInfo().zoneMusicMgr.onSceneDone();
				}
				Application.LoadLevel( "MainMenu" );
			}
		}
		else if( modalAction == "SaveGame" ) {
			if( guiMgr.guiConfirm.result == GuiDialogConfirm.RESULT_OK ) {
				StateMgr.instance.SaveGame( confirmSaveSlot );
				guiGame.guiMessageTabView.ShowMessage( "Game Saved" );
				// refresh rewrites the slot labels, so the overwritten slot shows its new
				// description.
				refresh();
			}

		}
	}
}
