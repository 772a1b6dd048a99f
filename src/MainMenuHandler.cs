/*
 * Builds and runs the main menu screens: the main buttons, the options tabs for controls, graphics
 * and audio, the load list, the cloud register, upload and download flows, the confirmation
 * dialogs, a server status screen and a rating prompt. The constructor creates every element group
 * once through GuiMgr, tags each button with a command string through SetData and sets this object
 * as its handler. onTouch dispatches on those strings and switches screens with ShowOnlyGroup and
 * ShowGroup, and onShowGroup lays out each group as it appears. Three fields carry state between
 * touches: confirmMode, inputField and selectedSaveSlot. confirmMode says which flow the OK button
 * finishes, inputField says which field receives keyboard text, and selectedSaveSlot holds the
 * save slot chosen for upload.
 */
using System;
using UnityEngine;


/// <summary>
/// Set as the handler of every group and button it creates, so GuiMgr sends group-shown events,
/// touches and keyboard text back to the overrides below.
/// </summary>
public class MainMenuHandler : GuiHandler
{
	/*
	============================================================
	STATIC STUFF
	============================================================
	*/
	
	public static string GROUP_MAIN = "mainMenu";
	/// <summary>
	/// Each name is used twice: when its group is created, and in every ShowOnlyGroup or ShowGroup
	/// call that shows it. Changing a value means both uses must still agree.
	/// </summary>
	public static string GROUP_OPTIONS_COMMON = "optionsCommon";
	public static string GROUP_OPTIONS_CONTROLS = "optionsControls";
	public static string GROUP_OPTIONS_AUDIO = "optionsAudio";
	public static string GROUP_OPTIONS_GRAPHICS = "optionsGraphics";
	public static string GROUP_CONFIRM_NEW = "confirmNew";
	public static string GROUP_LOAD_GAME = "loadGame";
	public static string GROUP_CLOUD_STORAGE = "cloudStorage";
	public static string GROUP_CLOUD_UPLOAD = "cloudUpload";
	public static string GROUP_CLOUD_REGISTER = "cloudRegister";
	public static string GROUP_CLOUD_EMAIL_AND_PIN = "cloudEmailAndPin";
	public static string GROUP_CONFIRM_DOWNLOAD = "confirmDownload";
	public static string GROUP_CONFIRM_UPLOAD = "confirmUpload";
	public static string GROUP_STATUS = "statusInfo";
	public static string GROUP_MORE_GAMES = "moreGames";
	public static string GROUP_RATE_IT = "rateIt";
	/// <summary>
	/// PlayerPrefs key whose stored value is read in onShowGroup with a default of 0. The Rate and
	/// No Thanks choices write -1 to it, which marks the prompt as answered.
	/// </summary>
	private string menuImpKey = "MenuImpressions";
	
	/*
	============================================================
	VARS
	============================================================
	*/
	
	private FileMgr fileMgr;
	/// <summary>
	/// Index of the most recent save, read once in the constructor. A value of -1 or below means
	/// there is no save. In that case the Continue, Load and Upload buttons are never created, and
	/// New starts a game at once without a confirmation.
	/// </summary>
	private int indexRecentGame;
	/// <summary>
	/// One description per save slot, built once in the constructor. The upload list and the load
	/// list share it, so their labels show the slots as they were when the menu was built.
	/// </summary>
	private string[] saveDesc;
	/// <summary>
	/// Records which flow the next OK touch completes. The OK branch acts on "New", "Load",
	/// "DownloadCloud" and "UploadCloud". The values "Cloud" and "SendRegister" are also stored
	/// here, but OK does nothing for them.
	/// </summary>
	private string confirmMode;
	
	// element groups
	public GuiElementGroup groupMain;
	
	private GuiElementGroup groupOptionsCommon;
	private GuiElementGroup groupOptionsControls;
	private GuiElementGroup groupOptionsGraphics;
	private GuiElementGroup groupOptionsAudio;
	
	private GuiElementGroup groupLoadGame;
	private GuiElementGroup groupCloudStorage;
	private GuiElementGroup groupCloudUpload;
	private GuiElementGroup groupCloudUploadEmail;
	/// <summary>
	/// A single confirmation group serves both New and Load, and confirmMode tells the two apart.
	/// </summary>
	private GuiElementGroup groupConfirm;
	private GuiElementGroup groupCloudDownload;
	private GuiElementGroup groupConfirmDownload;
	private GuiElementGroup groupCloudRegister;
	private GuiElementGroup groupCloudEmailAndPin;
	private GuiElementGroup groupStatus;
	
	private GuiElementGroup groupRateIt;
	
	public GuiElement2D elemCloudStorage;
	private GuiElement2D elemStatusMsg;
	/// <summary>
	/// Its command is "Cancel", so leaving the status screen always returns to the main group.
	/// </summary>
	public GuiElement2D elemStatusButton;
	
	// buttons - need to hold on to some
	private GuiElement2D elemContinue;
	/// <summary>
	/// Stays null when there is no recent save, because this button is then never created.
	/// </summary>
	private GuiElement2D elemLoad;
	private GuiElement2D elemEmailRegister;
	private GuiElement2D elemEmail;
	private GuiElement2D elemPin;
	/// <summary>
	/// The one Next button on the email and pin screen. UploadCloud and DownloadCloud replace its
	/// command before the screen is used, so it carries on whichever flow started. Its starting
	/// command "None" matches no branch in onTouch.
	/// </summary>
	private GuiElement2D elemNext;
	
	/// <summary>
	/// A background sprite placed in the options tab bar. updateHilight moves it behind whichever
	/// tab's content is showing.
	/// </summary>
	private GuiElement2D elemHilight;
	/// <summary>
	/// The music volume slider knob. Its charDim field holds the lowest and highest x that the
	/// knob's left edge can take.
	/// </summary>
	private GuiElement2D elemVolumeButton;
	
	private GUIMainMenu mm;
	/// <summary>
	/// Set by an UploadSaveSlot touch and read when the upload is confirmed with OK.
	/// </summary>
	private int selectedSaveSlot;
	/// <summary>
	/// Names the field that the next onKeyInput call writes to. Each Enter* or EmailRegister touch
	/// sets it before the keyboard opens.
	/// </summary>
	private string inputField;
	/// <summary>
	/// Kept only in memory. It changes nothing but the main-menu fade condition in onShowGroup.
	/// </summary>
	private bool remindLaterSelected;
	
	/// <summary>
	/// Created on first use by onMoreGames. The next touch of any kind deactivates it again in
	/// onTouchStarted.
	/// </summary>
	private GameObject objMoreGames;
	
	/*
	============================================================
	INIT METHODS
	============================================================
	*/

	public MainMenuHandler(GUIMainMenu mm)
	{
		// Every screen is built up front and left hidden except the main one, which is shown at
		// the end. Most elements start at Vector2.zero because their layout groups place them when
		// onShowGroup calls layout.
		this.mm = mm;
		fileMgr = new FileMgr();
		// Read only here, so saves made while this menu exists do not change which buttons it
		// offers.
		indexRecentGame = fileMgr.getMostRecentGameIndex();
		
		LayoutMgrGrid lm;
		
		// univeral stuff
		RectLL recUniversal;
		// The universal rect is the frame used for every label position and for the layout anchors
		// below.
		GuiMgr.getUniversalRect(out recUniversal);
		int buttonType = GuiMgr.BUTTON_LARGE;
		
		GuiElement2D elem;
		
		int numRows;
		Vector2 spacing;
		
		// main
		spacing = GuiMgr.getPixelSpacing(new Vector2(50,12));
		groupMain = GuiMgr.instance.createGroup(GROUP_MAIN);
		groupMain.handler = this;
		
		// With a save, the main column holds Continue, Load Game, New Game and Options. Without a
		// save it holds only New Game and Options.
		if(indexRecentGame>-1)
		{
			elemContinue = GuiMgr.instance.CreateSpriteLabelButton(GROUP_MAIN, "Continue", Vector2.zero, TagInfo.LAYER_GUI_TEXT_TOP, buttonType);
			elemContinue.SetData("Continue");
			elemContinue.handler = this;
			
			elemLoad = GuiMgr.instance.CreateSpriteLabelButton(GROUP_MAIN, "Load Game", Vector2.zero, TagInfo.LAYER_GUI_TEXT_TOP, buttonType);
			elemLoad.SetData("Load");
			elemLoad.handler = this;
		}
		
		elem = GuiMgr.instance.CreateSpriteLabelButton(GROUP_MAIN, "New Game", Vector2.zero, TagInfo.LAYER_GUI_TEXT_TOP, buttonType);
		elem.SetData("New");
		elem.handler = this;
			
		elem = GuiMgr.instance.CreateSpriteLabelButton(GROUP_MAIN, "Options", Vector2.zero, TagInfo.LAYER_GUI_TEXT_TOP, buttonType);
		elem.SetData("Options");
		elem.handler = this;
		
		numRows = 1;
		lm = new LayoutMgrGrid(numRows);
		lm.spacing = spacing;
		groupMain.CreateLayoutGroup(lm);
		
		buttonType = GuiMgr.BUTTON_MEDIUM;
		elem = GuiMgr.instance.CreateSpriteLabelButton(GROUP_MAIN, "More Games", Vector2.zero, TagInfo.LAYER_GUI_TEXT_TOP, buttonType);
		// Large screens scale this button by 1.4 in each direction; for example, a 100 by 40
		// button becomes 140 by 56. The same scaling is repeated on the cloud, slot and rating
		// buttons below.
		if(GuiMgr.useLargeScreen())
		{
			Vector2 s = elem.getSize();
			elem.SetSize(s.x * 1.4f, s.y * 1.4f);
		}
		// More Games is not placed by the grid. It is pinned to the lower-left corner of the
		// screen.
		LayoutMgr.positionElementSpecial(LayoutMgr.LayoutSpecial.SCREEN_LL, elem);
		elem.SetData("MoreGames");
		elem.handler = this;
		
		GuiMgr.instance.createGroup(GROUP_MORE_GAMES);
		
		// A single screen-sized button with no command data and sound turned off. It is the only
		// element in the more-games group.
		elem = GuiMgr.instance.CreateSpriteButton(GROUP_MORE_GAMES, GuiMgr.ICON_EMPTY, Vector2.zero);
		elem.noSound = true;
		elem.SetPosition2D(0, 0, Screen.width, Screen.height);
		elem.handler = this;
		elem.m_Sprite.iconId = 0;
		
		
		// cloud storage
		buttonType = GuiMgr.BUTTON_LARGE;
		groupCloudStorage = GuiMgr.instance.createGroup(GROUP_CLOUD_STORAGE);
		groupCloudStorage.handler = this;
		
		elem = GuiMgr.instance.CreateSpriteLabelButton(GROUP_CLOUD_STORAGE, "Register For Cloud", Vector2.zero, TagInfo.LAYER_GUI_TEXT_TOP, buttonType);
		elem.SetData("RegisterCloud");
		elem.handler = this;
		if(GuiMgr.useLargeScreen())
		{
			Vector2 s = elem.getSize();
			elem.SetSize(s.x * 1.4f, s.y * 1.4f);
		}
		
		// Upload is offered only when a local save exists to send.
		if(indexRecentGame>-1)
		{
			elem = GuiMgr.instance.CreateSpriteLabelButton(GROUP_CLOUD_STORAGE, "Upload Game To Cloud", Vector2.zero, TagInfo.LAYER_GUI_TEXT_TOP, buttonType);
			elem.SetData("UploadCloud");
			elem.handler = this;
			if(GuiMgr.useLargeScreen())
			{
				Vector2 s = elem.getSize();
				elem.SetSize(s.x * 1.4f, s.y * 1.4f);
			}
		}
			
		elem = GuiMgr.instance.CreateSpriteLabelButton(GROUP_CLOUD_STORAGE, "Download From Cloud", Vector2.zero, TagInfo.LAYER_GUI_TEXT_TOP, buttonType);
		elem.SetData("DownloadCloud");
		elem.handler = this;
		if(GuiMgr.useLargeScreen())
		{
			Vector2 s = elem.getSize();
			elem.SetSize(s.x * 1.4f, s.y * 1.4f);
		}
		
		numRows = 1;
		lm = new LayoutMgrGrid(numRows);
		lm.spacing = spacing;
		groupCloudStorage.CreateLayoutGroup(lm);

		buttonType = GuiMgr.BUTTON_MEDIUM;
		elem = GuiMgr.instance.CreateSpriteLabelButton(GROUP_CLOUD_STORAGE, "Cancel", Vector2.zero, TagInfo.LAYER_GUI_TEXT_TOP, buttonType);
		// Cancel buttons are pinned to the lower-right corner, and every Cancel command returns to
		// the main group.
		LayoutMgr.positionElementSpecial(LayoutMgr.LayoutSpecial.SCREEN_LR, elem);
		elem.SetData("Cancel");
		elem.handler = this;
		
		
		// register
		buttonType = GuiMgr.BUTTON_LONG;
		groupCloudRegister = GuiMgr.instance.createGroup(GROUP_CLOUD_REGISTER);
		groupCloudRegister.handler = this;
		
		// Starts with the player id as it is now. onShowGroup refreshes this text each time the
		// register screen appears.
		elemEmailRegister = GuiMgr.instance.CreateSpriteLabelButton(GROUP_CLOUD_REGISTER, mm.playerId, Vector2.zero, TagInfo.LAYER_GUI_TEXT_TOP, buttonType);
		elemEmailRegister.SetData("EmailRegister");
		elemEmailRegister.handler = this;

		numRows = 1;
		lm = new LayoutMgrGrid(numRows);
		lm.spacing = spacing;
		groupCloudRegister.CreateLayoutGroup(lm);
		
		Vector2 fracWidthHeight = new Vector2(0.5f, 0.7f);
		// Places the label at half the rect's width and 70% of its height. For a 960 by 640 rect
		// with its lower-left corner at (0,0), that is (480, 448).
		Vector2 delta = new Vector2(recUniversal.getSize().x * fracWidthHeight.x, recUniversal.getSize().y * fracWidthHeight.y);
		
		elem = GuiMgr.instance.CreateLabel(GROUP_CLOUD_REGISTER, string.Empty, recUniversal.getLowerLeft() + delta, GuiMgr.TEXT_PREFAB_CENTER, TagInfo.LAYER_GUI_TEXT_TOP);
		int numLines;
		// splitText wraps the text at 50 characters. The line count it returns is not used.
		elem.SetText(GameDataLoader.splitText(50, "A pin number will be generated and sent to your email address.  Use this pin to store and retrieve your cloud saved game.", out numLines));
		
		buttonType = GuiMgr.BUTTON_MEDIUM;
		elem = GuiMgr.instance.CreateSpriteLabelButton(GROUP_CLOUD_REGISTER, "Register", Vector2.zero, TagInfo.LAYER_GUI_TEXT_TOP, buttonType);
		LayoutMgr.positionElementSpecial(LayoutMgr.LayoutSpecial.SCREEN_LL, elem);
		elem.SetData("SendRegister");
		elem.handler = this;

		elem = GuiMgr.instance.CreateSpriteLabelButton(GROUP_CLOUD_REGISTER, "Cancel", Vector2.zero, TagInfo.LAYER_GUI_TEXT_TOP, buttonType);
		LayoutMgr.positionElementSpecial(LayoutMgr.LayoutSpecial.SCREEN_LR, elem);
		elem.SetData("Cancel");
		elem.handler = this;
		
		// email and pin
		buttonType = GuiMgr.BUTTON_LONG;
		groupCloudEmailAndPin = GuiMgr.instance.createGroup(GROUP_CLOUD_EMAIL_AND_PIN);
		groupCloudEmailAndPin.handler = this;
		
		elemEmail = GuiMgr.instance.CreateSpriteLabelButton(GROUP_CLOUD_EMAIL_AND_PIN, mm.playerId, Vector2.zero, TagInfo.LAYER_GUI_TEXT_TOP, buttonType);
		elemEmail.SetData("EnterEmail");
		elemEmail.handler = this;
		
		// Shows the current pin. onShowGroup refreshes it from mm each time this screen is shown.
		elemPin = GuiMgr.instance.CreateSpriteLabelButton(GROUP_CLOUD_EMAIL_AND_PIN, mm.pin, Vector2.zero, TagInfo.LAYER_GUI_TEXT_TOP, buttonType);
		elemPin.SetData("EnterPin");
		elemPin.handler = this;

		numRows = 1;
		lm = new LayoutMgrGrid(numRows);
		lm.spacing = spacing;
		groupCloudEmailAndPin.CreateLayoutGroup(lm);
		
		fracWidthHeight = new Vector2(0.5f, 0.7f);
		delta = new Vector2(recUniversal.getSize().x * fracWidthHeight.x, recUniversal.getSize().y * fracWidthHeight.y);
		
		elem = GuiMgr.instance.CreateLabel(GROUP_CLOUD_EMAIL_AND_PIN, string.Empty, recUniversal.getLowerLeft() + delta, GuiMgr.TEXT_PREFAB_CENTER, TagInfo.LAYER_GUI_TEXT_TOP);
		elem.SetText(GameDataLoader.splitText(50, "Enter your email and pin.", out numLines));
		
		buttonType = GuiMgr.BUTTON_MEDIUM;
		elemNext = GuiMgr.instance.CreateSpriteLabelButton(GROUP_CLOUD_EMAIL_AND_PIN, "Next", Vector2.zero, TagInfo.LAYER_GUI_TEXT_TOP, buttonType);
		LayoutMgr.positionElementSpecial(LayoutMgr.LayoutSpecial.SCREEN_LL, elemNext);
		// Given a real command later by UploadCloud or DownloadCloud.
		elemNext.SetData("None");
		elemNext.handler = this;

		elem = GuiMgr.instance.CreateSpriteLabelButton(GROUP_CLOUD_EMAIL_AND_PIN, "Cancel", Vector2.zero, TagInfo.LAYER_GUI_TEXT_TOP, buttonType);
		LayoutMgr.positionElementSpecial(LayoutMgr.LayoutSpecial.SCREEN_LR, elem);
		elem.SetData("Cancel");
		elem.handler = this;		
		
		// upload
		saveDesc = new string[FileMgr.MAX_SAVES];
		for(int i=0; i<FileMgr.MAX_SAVES; ++i)
		{
			// GuiOverlaySystem.getSaveDesc supplies each slot's description, which becomes that
			// slot's button text.
			saveDesc[i] = GuiOverlaySystem.getSaveDesc(fileMgr, i);
		}
		
		buttonType = GuiMgr.BUTTON_LARGE;
		
		spacing = GuiMgr.getPixelSpacing(new Vector2(50,30));
		groupCloudUpload = GuiMgr.instance.createGroup(GROUP_CLOUD_UPLOAD);
		groupCloudUpload.handler = this;
		
		for(int i=0; i<FileMgr.MAX_SAVES; ++i)
		{
			elem = GuiMgr.instance.CreateSpriteLabelButton(GROUP_CLOUD_UPLOAD, saveDesc[i], Vector2.zero, TagInfo.LAYER_GUI_TEXT_TOP, buttonType);
			// Stores the slot index as integer data next to the command. onTouch reads it back
			// through m_UserDataInt.
			elem.SetData("UploadSaveSlot", i);
			elem.handler = this;
			if(GuiMgr.useLargeScreen())
			{
				Vector2 s = elem.getSize();
				elem.SetSize(s.x * 1.4f, s.y * 1.4f);
			}
		}
		
		// Large screens get a grid argument of 1, while other screens get 2.
		if(GuiMgr.useLargeScreen())
			lm = new LayoutMgrGrid(1);
		else
			lm = new LayoutMgrGrid(2);
		lm.spacing = spacing;
		groupCloudUpload.CreateLayoutGroup(lm);
		
		buttonType = GuiMgr.BUTTON_MEDIUM;
		elem = GuiMgr.instance.CreateSpriteLabelButton(GROUP_CLOUD_UPLOAD, "Cancel", Vector2.zero, TagInfo.LAYER_GUI_TEXT_TOP, buttonType);
		LayoutMgr.positionElementSpecial(LayoutMgr.LayoutSpecial.SCREEN_LR, elem);
		elem.SetData("Cancel");
		elem.handler = this;
		
		// This heading sits higher than the other labels, at 90% of the rect's height, so it stays
		// above the slot buttons.
		fracWidthHeight = new Vector2(0.5f, 0.9f);
		delta = new Vector2(recUniversal.getSize().x * fracWidthHeight.x, recUniversal.getSize().y * fracWidthHeight.y);
		
		elem = GuiMgr.instance.CreateLabel(GROUP_CLOUD_UPLOAD, "Choose a game to upload:", recUniversal.getLowerLeft() + delta, GuiMgr.TEXT_PREFAB_CENTER, TagInfo.LAYER_GUI_TEXT_TOP);
		
		buttonType = GuiMgr.BUTTON_LARGE;
		
		spacing = GuiMgr.getPixelSpacing(new Vector2(50,30));
		groupLoadGame = GuiMgr.instance.createGroup(GROUP_LOAD_GAME);
		groupLoadGame.handler = this;
		
		for(int i=0; i<FileMgr.MAX_SAVES; ++i)
		{
			elem = GuiMgr.instance.CreateSpriteLabelButton(GROUP_LOAD_GAME, saveDesc[i], Vector2.zero, TagInfo.LAYER_GUI_TEXT_TOP, buttonType);
			// Touching one of these loads that slot directly, without a further confirmation.
			elem.SetData("LoadGameFull", i);
			elem.handler = this;
			if(GuiMgr.useLargeScreen())
			{
				Vector2 s = elem.getSize();
				elem.SetSize(s.x * 1.4f, s.y * 1.4f);
			}
		}
		
		if(GuiMgr.useLargeScreen())
			lm = new LayoutMgrGrid(1);
		else
			lm = new LayoutMgrGrid(2);
		lm.spacing = spacing;
		groupLoadGame.CreateLayoutGroup(lm);
		
		buttonType = GuiMgr.BUTTON_MEDIUM;
		elem = GuiMgr.instance.CreateSpriteLabelButton(GROUP_LOAD_GAME, "Cancel", Vector2.zero, TagInfo.LAYER_GUI_TEXT_TOP, buttonType);
		LayoutMgr.positionElementSpecial(LayoutMgr.LayoutSpecial.SCREEN_LR, elem);
		elem.SetData("Cancel");
		elem.handler = this;
		
		
		// Confirm New
		buttonType = GuiMgr.BUTTON_MEDIUM;
		groupConfirm = GuiMgr.instance.createGroup(GROUP_CONFIRM_NEW);
		groupConfirm.handler = this;
		
		// OK and Cancel serve both the New and the Load confirmation. What OK does depends on
		// confirmMode.
		elem = GuiMgr.instance.CreateSpriteLabelButton(GROUP_CONFIRM_NEW, "OK", Vector2.zero, TagInfo.LAYER_GUI_TEXT_TOP, buttonType);
		elem.SetData("OK");
		elem.handler = this;
		elem = GuiMgr.instance.CreateSpriteLabelButton(GROUP_CONFIRM_NEW, "Cancel", Vector2.zero, TagInfo.LAYER_GUI_TEXT_TOP, buttonType);
		elem.SetData("Cancel");
		elem.handler = this;

		numRows = 2;
		lm = new LayoutMgrGrid(numRows);
		lm.spacing = spacing;
		groupConfirm.CreateLayoutGroup(lm);
		
		fracWidthHeight = new Vector2(0.5f, 0.7f);
		delta = new Vector2(recUniversal.getSize().x * fracWidthHeight.x, recUniversal.getSize().y * fracWidthHeight.y);
		
		elem = GuiMgr.instance.CreateLabel(GROUP_CONFIRM_NEW, string.Empty, recUniversal.getLowerLeft() + delta, GuiMgr.TEXT_PREFAB_CENTER, TagInfo.LAYER_GUI_TEXT_TOP);
		elem.SetText(GameDataLoader.splitText(50, "Starting a new game will overwrite the game saved in the Auto-Save slot.  Make sure you have saved your existing game to another slot.", out numLines));
		
		// rate it
		buttonType = GuiMgr.BUTTON_MEDIUM;
		groupRateIt = GuiMgr.instance.createGroup(GROUP_RATE_IT);
		groupRateIt.handler = this;
		
		// Rate and No Thanks both store -1 under the impressions key. Remind Me only sets
		// remindLaterSelected.
		elem = GuiMgr.instance.CreateSpriteLabelButton(GROUP_RATE_IT, "OK", Vector2.zero, TagInfo.LAYER_GUI_TEXT_TOP, buttonType);
		if(GuiMgr.useLargeScreen())
		{
			Vector2 s = elem.getSize();
			elem.SetSize(s.x * 1.4f, s.y * 1.4f);
		}
		elem.SetData("Rate");
		elem.handler = this;
		
		elem = GuiMgr.instance.CreateSpriteLabelButton(GROUP_RATE_IT, "Remind Me", Vector2.zero, TagInfo.LAYER_GUI_TEXT_TOP, buttonType);
		if(GuiMgr.useLargeScreen())
		{
			Vector2 s = elem.getSize();
			elem.SetSize(s.x * 1.4f, s.y * 1.4f);
		}
		elem.SetData("RateLater");
		elem.handler = this;
		
		elem = GuiMgr.instance.CreateSpriteLabelButton(GROUP_RATE_IT, "No Thanks", Vector2.zero, TagInfo.LAYER_GUI_TEXT_TOP, buttonType);
		if(GuiMgr.useLargeScreen())
		{
			Vector2 s = elem.getSize();
			elem.SetSize(s.x * 1.4f, s.y * 1.4f);
		}
		elem.SetData("RateNoThanks");
		elem.handler = this;

		numRows = 3;
		lm = new LayoutMgrGrid(numRows);
		lm.spacing = spacing;
		groupRateIt.CreateLayoutGroup(lm);
		
		fracWidthHeight = new Vector2(0.5f, 0.7f);
		delta = new Vector2(recUniversal.getSize().x * fracWidthHeight.x, recUniversal.getSize().y * fracWidthHeight.y);
		
		elem = GuiMgr.instance.CreateLabel(GROUP_RATE_IT, string.Empty, recUniversal.getLowerLeft() + delta, GuiMgr.TEXT_PREFAB_CENTER, TagInfo.LAYER_GUI_TEXT_TOP);
		elem.SetText(GameDataLoader.splitText(50, "Are you enjoying Aralon: Sword and Shadow?  Please rate us in the App Store.", out numLines));
		
		
		// Confirm download
		buttonType = GuiMgr.BUTTON_MEDIUM;
		groupConfirmDownload = GuiMgr.instance.createGroup(GROUP_CONFIRM_DOWNLOAD);
		groupConfirmDownload.handler = this;
		
		// OK here acts only after confirmMode has been set to "DownloadCloud" by
		// DownloadCloudNext.
		elem = GuiMgr.instance.CreateSpriteLabelButton(GROUP_CONFIRM_DOWNLOAD, "OK", Vector2.zero, TagInfo.LAYER_GUI_TEXT_TOP, buttonType);
		elem.SetData("OK");
		elem.handler = this;
		elem = GuiMgr.instance.CreateSpriteLabelButton(GROUP_CONFIRM_DOWNLOAD, "Cancel", Vector2.zero, TagInfo.LAYER_GUI_TEXT_TOP, buttonType);
		elem.SetData("Cancel");
		elem.handler = this;

		numRows = 2;
		lm = new LayoutMgrGrid(numRows);
		lm.spacing = spacing;
		groupConfirmDownload.CreateLayoutGroup(lm);
		
		fracWidthHeight = new Vector2(0.5f, 0.7f);
		delta = new Vector2(recUniversal.getSize().x * fracWidthHeight.x, recUniversal.getSize().y * fracWidthHeight.y);
		
		elem = GuiMgr.instance.CreateLabel(GROUP_CONFIRM_DOWNLOAD, string.Empty, recUniversal.getLowerLeft() + delta, GuiMgr.TEXT_PREFAB_CENTER, TagInfo.LAYER_GUI_TEXT_TOP);
		elem.SetText(GameDataLoader.splitText(50, "Downloading a cloud saved game will overwrite the current game saved in the Auto-Save slot.  Make sure you have saved your current game to another slot.", out numLines));
		
		// Confirm upload
		buttonType = GuiMgr.BUTTON_MEDIUM;
		groupConfirmDownload = GuiMgr.instance.createGroup(GROUP_CONFIRM_UPLOAD);
		groupConfirmDownload.handler = this;
		
		elem = GuiMgr.instance.CreateSpriteLabelButton(GROUP_CONFIRM_UPLOAD, "OK", Vector2.zero, TagInfo.LAYER_GUI_TEXT_TOP, buttonType);
		elem.SetData("OK");
		elem.handler = this;
		elem = GuiMgr.instance.CreateSpriteLabelButton(GROUP_CONFIRM_UPLOAD, "Cancel", Vector2.zero, TagInfo.LAYER_GUI_TEXT_TOP, buttonType);
		elem.SetData("Cancel");
		elem.handler = this;

		numRows = 2;
		lm = new LayoutMgrGrid(numRows);
		lm.spacing = spacing;
		groupConfirmDownload.CreateLayoutGroup(lm);
		
		fracWidthHeight = new Vector2(0.5f, 0.7f);
		delta = new Vector2(recUniversal.getSize().x * fracWidthHeight.x, recUniversal.getSize().y * fracWidthHeight.y);
		
		elem = GuiMgr.instance.CreateLabel(GROUP_CONFIRM_UPLOAD, string.Empty, recUniversal.getLowerLeft() + delta, GuiMgr.TEXT_PREFAB_CENTER, TagInfo.LAYER_GUI_TEXT_TOP);
		elem.SetText(GameDataLoader.splitText(50, "Uploading a saved game will overwrite any existing game stored in the cloud.  Do you wish to continue?", out numLines));
		
		
		
		// status info
		buttonType = GuiMgr.BUTTON_LARGE;
		groupStatus = GuiMgr.instance.createGroup(GROUP_STATUS);
		groupStatus.handler = this;
		
		// The only button on the status screen. It returns to the main group whatever the
		// request's outcome.
		elemStatusButton = GuiMgr.instance.CreateSpriteLabelButton(GROUP_STATUS, "Return to Menu", Vector2.zero, TagInfo.LAYER_GUI_TEXT_TOP, buttonType);
		elemStatusButton.SetData("Cancel");
		elemStatusButton.handler = this;
		
		numRows = 1;
		lm = new LayoutMgrGrid(numRows);
		lm.spacing = spacing;
		groupStatus.CreateLayoutGroup(lm);
		
		fracWidthHeight = new Vector2(0.5f, 0.7f);
		delta = new Vector2(recUniversal.getSize().x * fracWidthHeight.x, recUniversal.getSize().y * fracWidthHeight.y);
		
		// Kept in a field because the cloud calls on mm receive this label and can change its text
		// while the request runs.
		elemStatusMsg = GuiMgr.instance.CreateLabel(GROUP_STATUS, string.Empty, recUniversal.getLowerLeft() + delta, GuiMgr.TEXT_PREFAB_CENTER, TagInfo.LAYER_GUI_TEXT_TOP);
		
		// Holds the same text that resetStatusMsg() restores before each cloud request.
		elemStatusMsg.SetText(GameDataLoader.splitText(50, "Communicating with Server\nPlease Wait", out numLines));
		
		
		// options
		buttonType = GuiMgr.BUTTON_MEDIUM_LARGE;
		groupOptionsCommon = GuiMgr.instance.createGroup(GROUP_OPTIONS_COMMON);
		groupOptionsCommon.handler = this;
		
		elem = GuiMgr.instance.CreateSpriteLabelButton(GROUP_OPTIONS_COMMON, "Controls", Vector2.zero, TagInfo.LAYER_GUI_TEXT_TOP, buttonType);
		elem.SetData("Controls");
		elem.handler = this;
		elem = GuiMgr.instance.CreateSpriteLabelButton(GROUP_OPTIONS_COMMON, "Graphics", Vector2.zero, TagInfo.LAYER_GUI_TEXT_TOP, buttonType);
		elem.SetData("Graphics");
		elem.handler = this;
		elem = GuiMgr.instance.CreateSpriteLabelButton(GROUP_OPTIONS_COMMON, "Audio", Vector2.zero, TagInfo.LAYER_GUI_TEXT_TOP, buttonType);
		elem.SetData("Audio");
		elem.handler = this;
		
		LayoutMgrHorizontal lmh;
		// The tab bar runs in a horizontal row from its upper-left anchor, with 2 pixels of scaled
		// border and no gap between tabs.
		lmh = new LayoutMgrHorizontal(LayoutMgr.LayoutAnchor.ANCHOR_UPPER_LEFT);
		lmh.spacingBorder = GuiMgr.getPixelSpacing(new Vector2(2,2));
		lmh.spacing = GuiMgr.getPixelSpacing(new Vector2(0,0));
		groupOptionsCommon.CreateLayoutGroup(lmh);
		
		// set done button
		buttonType = GuiMgr.BUTTON_MEDIUM;
		// Done is the only way out of the options screens that saves and applies the choices.
		elem = GuiMgr.instance.CreateSpriteLabelButton(GROUP_OPTIONS_COMMON, "Done", Vector2.zero, TagInfo.LAYER_GUI_TEXT_TOP, buttonType);
		LayoutMgr.positionElementSpecial(LayoutMgr.LayoutSpecial.SCREEN_LR, elem);
		elem.SetData("Done");
		elem.handler = this;
		
		
		// highlight mask
		SpriteManager sm = GuiMgr.instance.getSpriteManager(GuiMgr.SPRITE_LAYER_BACKGROUND);
		// Starts at the lower-left corner of the universal rect. updateHilight moves and resizes
		// it before any options content is shown.
		Sprite sprite = sm.AddSprite2D(recUniversal.getLowerLeft() + GuiMgr.getPixelSpacing(new Vector2(2,2)), GuiMgr.getPixelSpacing(new Vector2(200,170)), new Vector2(213,179), new Vector2(197,168));
		// Belongs to the tab bar group, so it is shown and hidden together with the tabs.
		elemHilight = GuiMgr.instance.CreateSprite(GROUP_OPTIONS_COMMON, sprite);
		
		// options controls
		buttonType = GuiMgr.BUTTON_MEDIUM_LARGE;
		// Option buttons are medium-large, or large on large screens. The value is shared by the
		// controls, graphics and audio groups.
		if(GuiMgr.useLargeScreen())
			buttonType = GuiMgr.BUTTON_LARGE;
		
		groupOptionsControls = GuiMgr.instance.createGroup(GROUP_OPTIONS_CONTROLS);
		groupOptionsControls.handler = this;
		
		// One padding value shared by every option label in the three option groups.
		Vector2 rectPad = GuiMgr.getPixelSpacing(new Vector2(50,-12));
		
		elem = GuiMgr.instance.CreateLabel(GROUP_OPTIONS_CONTROLS, "Movement Pad", Vector2.zero, GuiMgr.TEXT_PREFAB_UPPER_LEFT, TagInfo.LAYER_GUI_TEXT_TOP);
		elem.rectPadding = rectPad;
		
		// Each option button shows the option's current text. Touching it cycles to the next value
		// through next().
		elem = GuiMgr.instance.CreateSpriteLabelButton(GROUP_OPTIONS_CONTROLS, PlayerOptions.optionOrientControls.getOption(), Vector2.zero, TagInfo.LAYER_GUI_TEXT_TOP, buttonType);
		elem.SetData(PlayerOptions.OPTION_ORIENT_CONTROLS);
		elem.handler = this;
		
		elem = GuiMgr.instance.CreateLabel(GROUP_OPTIONS_CONTROLS, "Camera Style", Vector2.zero, GuiMgr.TEXT_PREFAB_UPPER_LEFT, TagInfo.LAYER_GUI_TEXT_TOP);
		elem.rectPadding = rectPad;
		
		elem = GuiMgr.instance.CreateSpriteLabelButton(GROUP_OPTIONS_CONTROLS, PlayerOptions.optionCameraStyle.getOption(), Vector2.zero, TagInfo.LAYER_GUI_TEXT_TOP, buttonType);
		elem.SetData(PlayerOptions.OPTION_CAMERA_STYLE);
		elem.handler = this;

		elem = GuiMgr.instance.CreateLabel(GROUP_OPTIONS_CONTROLS, "Invert Y Axis", Vector2.zero, GuiMgr.TEXT_PREFAB_UPPER_LEFT, TagInfo.LAYER_GUI_TEXT_TOP);
		elem.rectPadding = rectPad;
		
		elem = GuiMgr.instance.CreateSpriteLabelButton(GROUP_OPTIONS_CONTROLS, PlayerOptions.optionInvertY.getOption(), Vector2.zero, TagInfo.LAYER_GUI_TEXT_TOP, buttonType);
		elem.SetData(PlayerOptions.OPTION_INVERT_Y);
		elem.handler = this;
		
		elem = GuiMgr.instance.CreateLabel(GROUP_OPTIONS_CONTROLS, "Auto Attack", Vector2.zero, GuiMgr.TEXT_PREFAB_UPPER_LEFT, TagInfo.LAYER_GUI_TEXT_TOP);
		elem.rectPadding = rectPad;
		
		elem = GuiMgr.instance.CreateSpriteLabelButton(GROUP_OPTIONS_CONTROLS, PlayerOptions.optionAutoSwing.getOption(), Vector2.zero, TagInfo.LAYER_GUI_TEXT_TOP, buttonType);
		elem.SetData(PlayerOptions.OPTION_AUTO_SWING);
		elem.handler = this;
		
		// layout
		spacing = GuiMgr.getPixelSpacing(new Vector2(30,5));
		lm = new LayoutMgrGrid(2);
		lm.spacing = spacing;
		// Cells are 40% of the screen width; for example, a SCREEN_WIDTH of 960 gives 384. On
		// large screens this becomes 334 wide and 20 taller.
		lm.fixedCellWidth = (int)(GuiMgr.SCREEN_WIDTH*0.4f);
		lm.fixedCellHeight = GuiMgr.getPixelSpacing(38);
		if(GuiMgr.useLargeScreen())
		{
			lm.fixedCellWidth-=50;
			lm.fixedCellHeight+=20;
		}
		groupOptionsControls.CreateLayoutGroup(lm);
		
		// options graphics
		groupOptionsGraphics = GuiMgr.instance.createGroup(GROUP_OPTIONS_GRAPHICS);
		groupOptionsGraphics.handler = this;
		
		elem = GuiMgr.instance.CreateLabel(GROUP_OPTIONS_GRAPHICS, "Texture Detail", Vector2.zero, GuiMgr.TEXT_PREFAB_UPPER_LEFT, TagInfo.LAYER_GUI_TEXT_TOP);
		elem.rectPadding = rectPad;
		
		elem = GuiMgr.instance.CreateSpriteLabelButton(GROUP_OPTIONS_GRAPHICS, PlayerOptions.optionTextureDetail.getOption(), Vector2.zero, TagInfo.LAYER_GUI_TEXT_TOP, buttonType);
		elem.SetData(PlayerOptions.OPTION_TEXTURE_DETAIL);
		elem.handler = this;
		
		elem = GuiMgr.instance.CreateLabel(GROUP_OPTIONS_GRAPHICS, "Terrain Detail", Vector2.zero, GuiMgr.TEXT_PREFAB_UPPER_LEFT, TagInfo.LAYER_GUI_TEXT_TOP);
		elem.rectPadding = rectPad;
		
		elem = GuiMgr.instance.CreateSpriteLabelButton(GROUP_OPTIONS_GRAPHICS, PlayerOptions.optionTerrainDetail.getOption(), Vector2.zero, TagInfo.LAYER_GUI_TEXT_TOP, buttonType);
		elem.SetData(PlayerOptions.OPTION_TERRAIN_DETAIL);
		elem.handler = this;
		
		elem = GuiMgr.instance.CreateLabel(GROUP_OPTIONS_GRAPHICS, "Sky Detail", Vector2.zero, GuiMgr.TEXT_PREFAB_UPPER_LEFT, TagInfo.LAYER_GUI_TEXT_TOP);
		elem.rectPadding = rectPad;
		
		elem = GuiMgr.instance.CreateSpriteLabelButton(GROUP_OPTIONS_GRAPHICS, PlayerOptions.optionSkyDetail.getOption(), Vector2.zero, TagInfo.LAYER_GUI_TEXT_TOP, buttonType);
		elem.SetData(PlayerOptions.OPTION_SKY_DETAIL);
		elem.handler = this;
		
		
		// layout
		spacing = GuiMgr.getPixelSpacing(new Vector2(30,8));
		lm = new LayoutMgrGrid(2);
		lm.spacing = spacing;
		lm.fixedCellWidth = (int)(GuiMgr.SCREEN_WIDTH*0.4f);
		// The graphics and audio grids use taller 50-unit cells than the controls grid, which uses
		// 38.
		lm.fixedCellHeight = GuiMgr.getPixelSpacing(50);
		groupOptionsGraphics.CreateLayoutGroup(lm);

		// options audio
		groupOptionsAudio = GuiMgr.instance.createGroup(GROUP_OPTIONS_AUDIO);
		groupOptionsAudio.handler = this;
		
		elem = GuiMgr.instance.CreateLabel(GROUP_OPTIONS_AUDIO, "Background Music", Vector2.zero, GuiMgr.TEXT_PREFAB_UPPER_LEFT, TagInfo.LAYER_GUI_TEXT_TOP);
		elem.rectPadding = rectPad;
		
		elem = GuiMgr.instance.CreateSpriteLabelButton(GROUP_OPTIONS_AUDIO, PlayerOptions.optionMusic.getOption(), Vector2.zero, TagInfo.LAYER_GUI_TEXT_TOP, buttonType);
		elem.SetData(PlayerOptions.OPTION_MUSIC);
		elem.handler = this;
		
		elem = GuiMgr.instance.CreateLabel(GROUP_OPTIONS_AUDIO, "Music Volume", Vector2.zero, GuiMgr.TEXT_PREFAB_UPPER_LEFT, TagInfo.LAYER_GUI_TEXT_TOP);
		elem.rectPadding = rectPad;
		
		// The knob is a square whose side is 36 after pixel scaling.
		float sliderSize = GuiMgr.getPixelSpacing(36f);
		sprite = GuiMgr.instance.getSpriteManager(GuiMgr.SPRITE_LAYER_TOP).AddSprite2D(Vector2.zero, new Vector2(sliderSize,sliderSize), new Vector2(258f, 993f), new Vector2(36,36));
		// The knob's command matches no branch in onTouch. Dragging it is handled in
		// onTouchContinued.
		elemVolumeButton = GuiMgr.instance.CreateSpriteButton(GROUP_OPTIONS_AUDIO, sprite);
		elemVolumeButton.SetData(PlayerOptions.OPTION_MUSIC_VOLUME);
		elemVolumeButton.SetSize(sliderSize,sliderSize);
		elemVolumeButton.handler = this;
		
		// layout
		spacing = GuiMgr.getPixelSpacing(new Vector2(30,8));
		lm = new LayoutMgrGrid(2);
		lm.spacing = spacing;
		lm.fixedCellWidth = (int)(GuiMgr.SCREEN_WIDTH*0.4f);
		lm.fixedCellHeight = GuiMgr.getPixelSpacing(50);
		groupOptionsAudio.CreateLayoutGroup(lm);
		
		// The audio group is laid out here, before its first show, so the knob's m_ScreenPos is
		// valid for computing the track below.
		groupOptionsAudio.layoutGroup.layout(recUniversal.getCenter());
		Vector2 lineWidthHeight;
		if(GuiMgr.useLargeScreen())
			lineWidthHeight = GuiMgr.getPixelSpacing(new Vector2(200,6));
		else
			lineWidthHeight = GuiMgr.getPixelSpacing(new Vector2(160,6));
		Vector2 lineSP = elemVolumeButton.m_ScreenPos;
		// The knob's left edge may move from the track's start to the track's end minus the knob
		// width. For example, with x at 500, a 160-wide track and a 36 knob, the range is (500,
		// 624).
		elemVolumeButton.charDim = new Vector2(lineSP.x, lineSP.x + lineWidthHeight.x - sliderSize);
		// Centres the 6-high track on the knob. For a 36 knob this raises the track by 18 - 3 = 15
		// before scaling.
		lineSP.y += sliderSize*0.5f - GuiMgr.getPixelSpacing(3f);
		
		sprite = GuiMgr.instance.getDefaultSpriteManager().AddSprite2D(lineSP, lineWidthHeight, new Vector2(0f, 722f), new Vector2(160,6));
		elem = GuiMgr.instance.CreateSprite(GROUP_OPTIONS_AUDIO, sprite);
		elem.SetPosition2D(lineSP);
		
		
		
		// Only the main group is visible after construction. The other groups wait for onTouch to
		// show them.
		GuiMgr.instance.ShowOnlyGroup(GROUP_MAIN);
	}
	
	/*
	============================================================
	OVERRIDES
	============================================================
	*/
	
	public override void onShowGroup(GuiElementGroup group)
	{
		// The main buttons are faded in only when there is no save, when the rating prompt has
		// been answered (stored -1) or when Remind Me was chosen. Otherwise this method makes no
		// fade call.
		if(group == groupMain)
		{
			int count = PlayerPrefs.GetInt(menuImpKey, 0);
			print("Menu impressions: " + count);
			if(indexRecentGame<0)
				GuiMgr.instance.fadeInButtonGroup(GROUP_MAIN, 0.3f, 1.0f, 0.5f);
			else if(count == -1)
				GuiMgr.instance.fadeInButtonGroup(GROUP_MAIN, 0.3f, 1.0f, 0.5f);
			else if(remindLaterSelected)
				GuiMgr.instance.fadeInButtonGroup(GROUP_MAIN, 0.3f, 1.0f, 0.5f);
		}
		
		RectLL recUniversal;
		// Fetched again on every show rather than kept from the constructor.
		GuiMgr.getUniversalRect(out recUniversal);
		
		if(group==groupOptionsCommon)
		{
			// Large screens shift the tab bar by (-60, 60) from the rect's upper-left corner.
			if(GuiMgr.useLargeScreen())
				group.layoutGroup.layout(recUniversal.getUpperLeft() + new Vector2(-60,60));
			else
				group.layoutGroup.layout(recUniversal.getUpperLeft());
		}
		else if(group==groupOptionsControls)
		{
			// Reads the tab's screen position, so the tab bar must already be laid out. onTouch
			// shows the tab bar group first and the content group second for exactly this reason.
			updateHilight(groupOptionsCommon.FindElementWithData("Controls"));
			groupOptionsControls.layoutGroup.layout(recUniversal.getCenter());
		}
		else if(group==groupOptionsGraphics)
		{
			updateHilight(groupOptionsCommon.FindElementWithData("Graphics"));
			groupOptionsGraphics.layoutGroup.layout(recUniversal.getCenter());
		}
		else if(group==groupOptionsAudio)
		{
			updateHilight(groupOptionsCommon.FindElementWithData("Audio"));
			groupOptionsAudio.layoutGroup.layout(recUniversal.getCenter());
			// Runs after layout, because layout puts the knob back at its grid cell. This step
			// moves it to the saved volume.
			positionVolumeSlider();
		}
		else if(group==groupConfirm)
		{
			group.layoutGroup.layout(recUniversal.getCenter());
		}
		else if(group==groupCloudRegister)
		{
			// Refreshed on every show so the text matches mm.playerId, which keyboard input and
			// the editor preset below may have changed.
			elemEmailRegister.SetText(mm.playerId);
			group.layoutGroup.layout(recUniversal.getCenter());
		}
		else if(group==groupCloudEmailAndPin)
		{
			elemEmail.SetText(mm.playerId);
			elemPin.SetText(mm.pin);
			group.layoutGroup.layout(recUniversal.getCenter());
		}
		else
		{
			group.layoutGroup.layout(recUniversal.getCenter());
		}
		
		// In the editor only, entering the cloud screen presets the player id so the cloud flow
		// can be tested without typing.
		if(group==groupCloudStorage && Application.isEditor)
			mm.playerId = "tester@mail.example";
		
	}
	
	/// <summary>
	/// Routes keyboard text to the field named by inputField, and ignores it when no field is
	/// named. Both email fields write mm.playerId, so the register and the email and pin screens
	/// share one value.
	/// </summary>
	public override void onKeyInput(string s) 
	{
		print("on key input: " + s);
		if(inputField == "EnterEmail")
		{
			mm.playerId = s;
			elemEmail.SetText(s);
		}
		else if(inputField == "EnterPin")
		{
			mm.pin = s;
			elemPin.SetText(s);
		}
		else if(inputField == "EmailRegister")
		{
			mm.playerId = s;
			elemEmailRegister.SetText(s);
		}
	}
	
	private void positionVolumeSlider()
	{
		// Moves the knob to the stored music volume.
		elemVolumeButton.UpdateSliderPosition(PlayerOptions.optionMusicVolume);
	}
	
	public void resetStatusMsg()
	{
		// Restores the waiting text before each new server request.
		resetStatusMsg("Communicating with Server\nPlease Wait");
	}
	
	public void resetStatusMsg(string s)
	{
		elemStatusMsg.SetText(s);
	}
	
	/*
	============================================================
	IMPL
	============================================================
	*/
	
	private void updateHilight(GuiElement2D elem)
	{
		// Grows the tab's rectangle by the scaled padding on every side. For example, a tab at
		// (100, 500) measuring 120 by 40, with a padding of 2, gives (98, 498) measuring 124 by
		// 44.
		Vector2 sp = elem.m_ScreenPos;
		Vector2 size = elem.getSize();
		Vector2 padding = GuiMgr.getPixelSpacing(new Vector2(2,2));
		
		sp-=padding;
		size+=padding*2;
		elemHilight.SetPosition2D(sp.x, sp.y, size.x, size.y);
	}
	
	/*
	============================================================
	INPUT
	============================================================
	*/
	
	public override void onTouch(GuiElement2D elem)
	{
		// Commands are checked in order and only the first match runs. Each command string must
		// equal the data given to its button in the constructor.
		print ("Command: " + elem.m_UserData);
		if(elem.isCommand("New"))
		{
			// With no save there is nothing to overwrite, so the game starts at once. Otherwise
			// the confirmation asks first.
			if(indexRecentGame<0)
				mm.StartNew();
			else
			{
				confirmMode = "New";
				GuiMgr.instance.ShowOnlyGroup(GROUP_CONFIRM_NEW);
			}
		}
		else if(elem.isCommand("Options"))
		{
			// ShowOnlyGroup hides everything else, so ShowGroup must come after it to add the tab
			// content. Options opens on the Controls tab.
			GuiMgr.instance.ShowOnlyGroup(GROUP_OPTIONS_COMMON);
			GuiMgr.instance.ShowGroup(GROUP_OPTIONS_CONTROLS);
		}
		else if(elem.isCommand("Controls"))
		{	
			GuiMgr.instance.ShowOnlyGroup(GROUP_OPTIONS_COMMON);
			GuiMgr.instance.ShowGroup(GROUP_OPTIONS_CONTROLS);
		}
		else if(elem.isCommand("Graphics"))
		{
			GuiMgr.instance.ShowOnlyGroup(GROUP_OPTIONS_COMMON);
			GuiMgr.instance.ShowGroup(GROUP_OPTIONS_GRAPHICS);
		}
		else if(elem.isCommand("Audio"))
		{
			GuiMgr.instance.ShowOnlyGroup(GROUP_OPTIONS_COMMON);
			GuiMgr.instance.ShowGroup(GROUP_OPTIONS_AUDIO);
		}
		else if(elem.isCommand("Continue"))
		{
			Debug.Log("Loading Most recent game: " + indexRecentGame);
			// Loads the save index read at construction.
			GameDataMgr.instance.LoadGameFull(indexRecentGame);
		}
		else if(elem.isCommand("Load"))
		{
			// Load first shows the shared confirmation. OK then opens the slot list.
			confirmMode = "Load";
			GuiMgr.instance.ShowOnlyGroup(GROUP_CONFIRM_NEW);
		}
		else if(elem.isCommand("LoadGameFull"))
		{
			// The slot index comes from the integer data set when the load list was built.
			GameDataMgr.instance.LoadGameFull(elem.m_UserDataInt);
		}
		else if(elem.isCommand("OK"))
		{
			// OK's effect depends entirely on the confirmMode left by the last flow.
			if(confirmMode == "New")
				mm.StartNew();
			else if(confirmMode == "Load")
				GuiMgr.instance.ShowOnlyGroup(GROUP_LOAD_GAME);
			else if(confirmMode == "DownloadCloud")
			{
				GuiMgr.instance.ShowOnlyGroup(GROUP_STATUS);
				resetStatusMsg();
				// The status label is passed in so the download can report progress and results on
				// it.
				mm.downloadFromCloud(elemStatusMsg);
			}
			else if(confirmMode == "UploadCloud")
			{
				GuiMgr.instance.ShowOnlyGroup(GROUP_STATUS);
				resetStatusMsg();
				
				// Sends the chosen slot, the device generation as text, and the status label for
				// progress messages.
				mm.uploadToCloud(selectedSaveSlot, iPhoneSettings.generation.ToString(), elemStatusMsg);
			}
		}
		else if(elem.isCommand("Cancel"))
		{
			// Every Cancel, including the status screen's button, returns to the main group.
			GuiMgr.instance.ShowOnlyGroup(GROUP_MAIN);
			if(GUIMainMenu.gameCenterFailed)
				elemCloudStorage.Hide();
		}
		else if(elem.isCommand("Done"))
		{
			// Options are saved, then applied, and only then does the main menu return. Leaving by
			// any other path does neither.
			PlayerOptions.SaveOptions();
			PlayerOptions.ApplyOptionsMenu();
			GuiMgr.instance.ShowOnlyGroup(GROUP_MAIN);
		}
		else if(elem.isCommand(PlayerOptions.OPTION_ORIENT_SCREEN))
		{
			// next() advances the option and returns its new text, which replaces the button label
			// straight away.
			elem.SetText(PlayerOptions.optionOrientScreen.next());
		}
		else if(elem.isCommand(PlayerOptions.OPTION_ORIENT_CONTROLS))
		{
			elem.SetText(PlayerOptions.optionOrientControls.next());
		}
		else if(elem.isCommand(PlayerOptions.OPTION_CAMERA_STYLE))
		{
			elem.SetText(PlayerOptions.optionCameraStyle.next());
		}
		else if(elem.isCommand(PlayerOptions.OPTION_AUTO_SWING))
		{
			elem.SetText(PlayerOptions.optionAutoSwing.next());
		}
		else if(elem.isCommand(PlayerOptions.OPTION_INVERT_Y))
		{
			elem.SetText(PlayerOptions.optionInvertY.next());
		}
		else if(elem.isCommand(PlayerOptions.OPTION_TEXTURE_DETAIL))
		{
			elem.SetText(PlayerOptions.optionTextureDetail.next());
		}
		else if(elem.isCommand(PlayerOptions.OPTION_TERRAIN_DETAIL))
		{
			elem.SetText(PlayerOptions.optionTerrainDetail.next());
		}
		else if(elem.isCommand(PlayerOptions.OPTION_SKY_DETAIL))
		{
			elem.SetText(PlayerOptions.optionSkyDetail.next());
		}
		else if(elem.isCommand(PlayerOptions.OPTION_MUSIC))
		{
			elem.SetText(PlayerOptions.optionMusic.next());
		}
		else if(elem.isCommand(PlayerOptions.OPTION_SOUNDS))
		{
			elem.SetText(PlayerOptions.optionSound.next());
		}
		else if(elem.isCommand("DownloadData"))
		{
			// make sure we've already downloaded data
			if(GameDataMgr.instance.isGameDataLoaded())
			{
				print("Updating game data");
				GameDataMgr.instance.forceGameDataLoadWeb(elem);
			}
		}
		else if(elem.isCommand("Cloud"))
		{
			confirmMode = "Cloud";
			GuiMgr.instance.ShowOnlyGroup(GROUP_CLOUD_STORAGE);
		}
		else if(elem.isCommand("UploadCloud"))
		{
			GuiMgr.instance.ShowOnlyGroup(GROUP_CLOUD_EMAIL_AND_PIN);
			// The shared Next button is pointed at the upload flow. Next then leads to the slot
			// list.
			elemNext.SetData("UploadCloudNext");
		}
		else if(elem.isCommand("UploadCloudNext"))
		{
			GuiMgr.instance.ShowOnlyGroup(GROUP_CLOUD_UPLOAD);
		}
		else if(elem.isCommand("DownloadCloud"))
		{
			GuiMgr.instance.ShowOnlyGroup(GROUP_CLOUD_EMAIL_AND_PIN);
			// The Next button is pointed at the download flow. Next then leads to the download
			// confirmation.
			elemNext.SetData("DownloadCloudNext");
		}
		else if(elem.isCommand("DownloadCloudNext"))
		{
			confirmMode = "DownloadCloud";
			GuiMgr.instance.ShowOnlyGroup(GROUP_CONFIRM_DOWNLOAD);
		}
		else if(elem.isCommand("UploadSaveSlot"))
		{
			confirmMode = "UploadCloud";
			// The chosen slot is kept until OK confirms the upload.
			selectedSaveSlot = elem.m_UserDataInt;
			GuiMgr.instance.ShowOnlyGroup(GROUP_CONFIRM_UPLOAD);
		}
		else if(elem.isCommand("MoreGames"))
		{
			// Opens an external web page instead of calling onMoreGames.
			Application.OpenURL("http://studio.example/other-games");
		}
		else if(elem.isCommand("RegisterCloud"))
		{
			GuiMgr.instance.ShowOnlyGroup(GROUP_CLOUD_REGISTER);
		}
		else if(elem.isCommand("EnterEmail"))
		{
			// inputField is set before the keyboard opens so onKeyInput knows where the text goes.
			// The keyboard starts with the current value filled in.
			inputField = "EnterEmail";
			mm.inputHandler.showKeyboard(this, mm.playerId);
		}
		else if(elem.isCommand("EnterPin"))
		{
			inputField = "EnterPin";
			mm.inputHandler.showKeyboard(this, mm.pin);
		}
		else if(elem.isCommand("EmailRegister"))
		{
			inputField = "EmailRegister";
			mm.inputHandler.showKeyboard(this, mm.playerId);

		}
		else if(elem.isCommand("SendRegister"))
		{
			// Shows the status screen with fresh text and then starts registration, which reports
			// through the status label.
			confirmMode = "SendRegister";
			GuiMgr.instance.ShowOnlyGroup(GROUP_STATUS);
			resetStatusMsg();
			mm.registerCloud(elemStatusMsg);
		}
		else if(elem.isCommand("Rate"))
		{
			// Storing -1 keeps the main buttons fading in from now on. The store's review page is
			// then opened.
			PlayerPrefs.SetInt(menuImpKey, -1);
			Application.OpenURL("itms-apps://ax.itunes.apple.com/WebObjects/MZStore.woa/wa/viewContentsUserReviews?type=Purple+Software&id=APP_STORE_ID");
		}
		else if(elem.isCommand("RateLater"))
		{
			// Only this in-memory flag changes. Nothing is written to PlayerPrefs.
			remindLaterSelected = true;
			GuiMgr.instance.ShowOnlyGroup(GROUP_MAIN);
		}
		else if(elem.isCommand("RateNoThanks"))
		{
			PlayerPrefs.SetInt(menuImpKey, -1);
			GuiMgr.instance.ShowOnlyGroup(GROUP_MAIN);
		}

	}
	
	/// <summary>
	/// Handles a volume drag only while the knob is visible and the touch is inside the knob's
	/// rectangle. The volume is stored and applied to mm's audio at once, but it is saved to disk
	/// only by Done.
	/// </summary>
	public override void onTouchContinued(Vector2 pos, Vector2 posDelta)
	{
		if(!elemVolumeButton.hidden)
		{
			if(elemVolumeButton.m_Rect.Contains(pos))
			{
				// Centres the knob on the finger's x and keeps its y; for example, a touch at x
				// 520 with a 36-wide knob puts the left edge at 502.
				elemVolumeButton.SetPosition2D(pos.x - (elemVolumeButton.getSize().x/2), elemVolumeButton.m_ScreenPos.y);
				float percentVol = elemVolumeButton.CalcSliderValue();
				
				PlayerOptions.optionMusicVolume = percentVol;
				elemVolumeButton.UpdateSliderPosition(percentVol);
				
				mm.audio.volume = percentVol;
			}
		}
	}
	
	public override void onTouchStarted(Vector2 pos)
	{
		// Any touch that starts while the more-games object is active dismisses it and returns to
		// the main group.
		if(objMoreGames!=null && objMoreGames.active)
		{
			objMoreGames.SetActive(false);
			GuiMgr.instance.ShowOnlyGroup(GROUP_MAIN);
			
			if(GUIMainMenu.gameCenterFailed)
				elemCloudStorage.Hide();
		}
	}
	
	private void onMoreGames()
	{
		// The prefab is loaded from Resources and instantiated only once. Later calls reactivate
		// the same object.
		if(objMoreGames==null)
		{
			objMoreGames = Instantiate(Resources.Load("gui/MoreGames") as GameObject) as GameObject;
		}
		objMoreGames.SetActive(true);	
	}
}
