/*
 * Builds and runs the in-game HUD. It draws the player's health, mana and XP bars and effect
 * icons, and a target panel with its own health bar, level and info icon. It also runs a paged
 * action bar that slides in and out, the default-action and defend buttons, a movement pad, and a
 * pool of floating combat text. Awake fixes the shared static layout from screen metrics.
 * PostLoadGame must then run: it looks up components, creates every element and builds the
 * sub-overlays, and Update, onTick, onTarget and onNoTarget all dereference what it created.
 * Per-frame work (target hilight, messages, default action) runs in Update, while the status bars
 * and action-link text refresh in onTick.
 */
using System.Collections;
using UnityEngine;

public class GuiOverlayGame : MonoBehaviour 
{
	/// <summary>
	/// Group ids are the string keys passed to guiMgr.createGroup, CreateSprite and ShowGroup, so
	/// each element belongs to the group named here and is shown or hidden with it.
	/// </summary>
	public static string GROUP_ID = "game";
	public static string GROUP_ACHIEVEMENT_ID = "gameAch";
	public static string NAV_VERTICAL_GROUP_ID = "navVertical";
	public static string GROUP_BLACK_SPRITE = "BlackSprite"; 

    /// <summary>
    /// Size of the ring of floating-text elements shared by damage, XP, status and level-up
    /// messages; a ninth message in quick succession reuses the slot of the first.
    /// </summary>
    private static int DAMAGE_TEXT_POOL_SIZE = 8;
    
    private static int DEFAULT_ACTION = 0;
    /// <summary>
    /// Action-link slots run from FIRST inclusive to LAST exclusive. LAST starts at 5 but Awake
    /// raises it to 10 on large screens, and the arrays in PostLoadGame are sized from it, so it
    /// must be settled before PostLoadGame runs.
    /// </summary>
    public static int PLAYER_ACTION_LINK_FIRST = 0;
    public static int PLAYER_ACTION_LINK_LAST = 5;

    /// <summary>
    /// These starting values are overwritten in Awake with screen-scaled values before any element
    /// is placed.
    /// </summary>
    private static float STATUS_BAR_WIDTH = 100f;
    private static float STATUS_BAR_HEIGHT = 8f;
    private static float STATUS_BAR_PLAYER_LEFT = 50f;
    private static float STATUS_BAR_PLAYER_HEALTH_BOTTOM = 312f;
    private static float STATUS_BAR_PLAYER_MANA_BOTTOM = 304f;
    private static float STATUS_BAR_PLAYER_XP_BOTTOM = 296f;
    private static float STATUS_BAR_NPC_LEFT = 349;
    private static float STATUS_BAR_NPC_HEALTH_BOTTOM = 295f;

    private float targetHilightSize = 70f;
    private float baseActionIconSize = 42f;

    /// <summary>
    /// Set in Awake so other code can reach the HUD without a lookup; the last instance to wake
    /// wins.
    /// </summary>
    public static GuiOverlayGame instance;

    private StateMgr stateMgr;
    private SpriteManager spriteManager;
    private GuiMgr guiMgr;
	private ActorPlayer player;

	public GuiElementGroup group;
    private GuiElement2D elemPortrait;
    private GuiElement2D elemHealth;
    private GuiElement2D elemMana;
    /// <summary>
    /// Holds up to MAX_ACTIVE_SPRITES icons for the player's non-passive effects, laid out in a row
    /// below the XP bar.
    /// </summary>
    private GuiElement2D[] elemActiveAbilities;

    private GuiElement2D elemActionBackground;

	private LayoutGroup layoutGroupActions;
    public GuiElement2D elemDefaultAction;
    public GuiElement2D elemDefend;
    /// <summary>
    /// elemActionLinkText runs parallel to elemActionLink: entry i holds the quantity number drawn
    /// over button i and is moved with it in layoutElements.
    /// </summary>
    public GuiElement2D[] elemActionLink;
    public GuiElement2D[] elemActionLinkText;
    public GuiElement2D elemToggleActionLinkPage;
    /// <summary>
    /// Index into player.actionLinks of the first visible slot; toggleCurrentActionLinkOffset flips
    /// it between 0 and 5, and setCurrentActionLinkOffset forces 0 when ten slots are visible.
    /// </summary>
    public int currentActionLinkOffset = 0;
        
    public GuiElement2D elemToggleActionBar;

    public GuiElement2D elemAchieve;
    public GuiElement2D elemAchieveText;

    public GuiElement2D elemPlayerMove;
    /// <summary>
    /// navRect is the movement pad grown by navBorder on every side, navCenter its middle and
    /// navDefaultPos its lower-left corner; all three are computed once in PostLoadGame.
    /// </summary>
    public RectLL navRect;
    public Vector2 navCenter;   
    public Vector2 navDefaultPos;

    /// <summary>
    /// Loaded in Awake and instantiated by the static createOverlayMessage calls for each
    /// area-title message.
    /// </summary>
    public GameObject areaTitlePrefab;
	
	public GuiElementGroup groupNavVertical;
    public GuiElement2D elemCameraUp;
    public GuiElement2D elemCameraDown;
    public GuiElement2D elemAscend;
    public GuiElement2D elemDescend;

	private GuiElement2D elemXP;

    // damage text
    public GuiElement2D[] elemDamageText;
    /// <summary>
    /// Two independent ring counters: nextDamageText picks the pool element, nextDamageTextOffset
    /// picks a horizontal shift from elemDamageTextOffset; only notifyDamage advances the second.
    /// </summary>
    private int nextDamageText = 0;
    private int[] elemDamageTextOffset;
    private int nextDamageTextOffset;

    public string lastWorldMap;

    // targeting
    public GameObject objTarget;
    /// <summary>
    /// Target-panel elements: the name is drawn twice, once in black, and the health bar is three
    /// stacked sprites so the whole bar can be shown or hidden together.
    /// </summary>
    private GuiElement2D elemTargetNameBg;
    private GuiElement2D elemTargetName;
    private GuiElement2D elemTargetHealth;
    private GuiElement2D elemTargetHealthBg;
    private GuiElement2D elemTargetHealthOverlay;
    private GuiElement2D elemTargetLevelBg;
    private GuiElement2D elemTargetLevel;
    private GuiElement2D elemTargetInfoIcon;
    private Sprite spriteTargetHilight;
	private GameObject objTargetHilight;
    private GuiElement2D[] elemTargetActiveAbilities;

    private Sprite spriteNpcHilight;
    private GameObject objNpcHilight;

    private GuiElement2D elemFPS;
    private int frameCount;
	
    private float targetOffsetY;

    private static int MAX_ACTIVE_SPRITES = 5;
    
    private static int SPRITE_TARGET_OBJECT = 181;
    public static int SPRITE_TARGET_NPC = 383;
    public static int SPRITE_TARGET_NPC_FRIENDLY = 347;

    public static int LAYOUT_STYLE_RIGHT_HANDED = 0;
    public static int LAYOUT_STYLE_LEFT_HANDED = 1;
	
    private GuiOverlayGameHandler handler;

    public GuiOverlayTabView guiTabView;
    private GuiOverlayStats guiStats;
    public GuiOverlayInventoryNew guiInventoryNew;
    public GuiOverlayMap guiMap;
    public GuiOverlayLoot guiLoot;
	public GuiOverlayTopicsNew guiTopicsNew;
    public GuiOverlayTrade guiTrade;
	public GuiOverlayActionProgress guiProgress;
    public GuiOverlayMessage guiMessageGame;
	public GuiOverlayMessage guiMessageGame2;
    public GuiOverlayMessage guiMessageTabView;
	public GuiOverlayAbilityGroups guiAbilityGroups;
	public GuiOverlayAbilities guiAbilities;
	public GuiOverlayAbilityDetail guiAbilityDetail;
	public GuiOverlayQuests guiQuests;
	public GuiDialogActionLink guiActionLink;
	public GuiOverlayItemDetail guiItemDetail;
	public GuiOverlayItemDetailPopup guiItemDetailPopup;
	public GuiOverlayItemDetailPopup guiItemDetailPopup2;
	public GuiDialogChooseReward guiChooseReward;
	public GuiOverlayCrafting guiCrafting;
	public GuiOverlayRecipeDetail guiRecipeDetail;
	public GuiOverlayAchievements guiAchievements;
	public GuiOverlaySystem guiSystem;
	public GuiOverlayTradeKarma guiTradeKarma;
	public GuiOverlayBuyKarma guiBuyKarma;
	public GuiTutorial guiTutorial;

    /// <summary>
    /// True until the first Update, which then calls updateFirstFrame once.
    /// </summary>
    private bool firstFrame;
    
    /// <summary>
    /// showActionBar is the state the bar is sliding toward; the two positions are the ends of that
    /// slide, and actionBarToggleBtnPos is the toggle button's offset from the bar's corner.
    /// </summary>
    private bool showActionBar;
    private Vector2 actionBarPosShow;
    private Vector2 actionBarPosHide;
    private Vector2 actionBarToggleBtnPos;

	private Transform camTransform;

	public CutSceneDialogHandler cutSceneDialogHandler;
	public CutSceneDialogQuestHandler cutSceneDialogQuestHandler;

    public GuiElement2D elemBlackSprite;

    private Color lightRed = new Color(1f, 0.35f, 0.3f);

	private float timeLastFPS;

	/// <summary>
	/// Scratch fields reused by updateTargetInfo each frame.
	/// </summary>
	private Vector3 screenPos;
	private ActorNPC actorNpc;

	/// <summary>
	/// onTarget records the hilight's resting local position in targetSpriteLocalBasePos, and
	/// updateTargetInfo adds the bobbing offset to it every frame.
	/// </summary>
	private Vector3 targetSpriteLocalOffset;
	private Vector3 targetSpriteLocalBasePos;

	private Vector3 rotHilight;

	/// <summary>
	/// Awake sets the singleton and recomputes the static layout. Because those fields are static,
	/// they are shared by every instance and rewritten each time one wakes.
	/// </summary>
	private void Awake()
	{
		instance = this;
		GuiMgr.configure();
		
		// Bars stack downward from the top edge with one spacing unit between them. If
		// getPixelSpacing returned its input and SCREEN_HEIGHT were 320, height would be 12,
		// health bottom 320-5-12 = 303, mana 303-12-1 = 290 and XP 290-12-1 = 277.
		STATUS_BAR_PLAYER_LEFT = GuiMgr.getPixelSpacing(50f);
		STATUS_BAR_WIDTH = GuiMgr.getPixelSpacing(100f);
		STATUS_BAR_HEIGHT = GuiMgr.getPixelSpacing(12f);
        STATUS_BAR_PLAYER_HEALTH_BOTTOM = GuiMgr.SCREEN_HEIGHT - GuiMgr.getPixelSpacing(5f) - STATUS_BAR_HEIGHT;
		STATUS_BAR_PLAYER_MANA_BOTTOM = STATUS_BAR_PLAYER_HEALTH_BOTTOM - STATUS_BAR_HEIGHT - GuiMgr.getPixelSpacing(1f);
		STATUS_BAR_PLAYER_XP_BOTTOM = STATUS_BAR_PLAYER_MANA_BOTTOM - STATUS_BAR_HEIGHT - GuiMgr.getPixelSpacing(1f);
		// The target bar is right-aligned with a margin of 31 spacing units and sits lower than
		// the player's health bar, which uses a margin of 5.
		STATUS_BAR_NPC_LEFT = GuiMgr.SCREEN_WIDTH - STATUS_BAR_WIDTH - GuiMgr.getPixelSpacing(31f);
        STATUS_BAR_NPC_HEALTH_BOTTOM = GuiMgr.SCREEN_HEIGHT - GuiMgr.getPixelSpacing(14f) - STATUS_BAR_HEIGHT;
	
		// Large screens show all ten action links in one row and widen the message areas;
		// MESSAGE_WIDTH leaves a MESSAGE_GAME_LEFT margin on both sides.
		if(GuiMgr.useLargeScreen())
		{
			PLAYER_ACTION_LINK_LAST = 10;
			GuiOverlayMessage.MESSAGE_GAME_LEFT = 70f;
			GuiOverlayMessage.MESSAGE_GAME_BOTTOM = GuiMgr.SCREEN_HEIGHT - 50f;
			GuiOverlayMessage.MESSAGE_TAB_LEFT = 70f;
			GuiOverlayMessage.MESSAGE_TAB_BOTTOM = GuiMgr.SCREEN_HEIGHT/2f;
			GuiOverlayMessage.MESSAGE_WIDTH = GuiMgr.SCREEN_WIDTH - (2 * GuiOverlayMessage.MESSAGE_GAME_LEFT);
		}
		
		string dir = GuiMgr.getGuiTextDir();
		// If the resource is missing, the `as` cast leaves areaTitlePrefab null and
		// createOverlayMessage has nothing to instantiate.
		areaTitlePrefab = Resources.Load(dir + "OverlayAreaMsg") as GameObject;
	}
	
	private void Start()
	{
	}
	
    /// <summary>
    /// Builds the whole HUD once the game is loaded. StateMgr, SpriteManager and GuiMgr are taken
    /// from this same GameObject, and the player is found by name. The order below matters: arrays
    /// and buttons must exist before setCurrentActionLinkOffset binds actions to them, and
    /// guiMessageGame2 must exist before guiMessageGame, which takes it as an argument.
    /// </summary>
    public void PostLoadGame()
    {
		// Cached so updateTargetInfo can turn the object hilight to face the camera every frame.
		camTransform = Camera.main.transform;
		
		stateMgr = (StateMgr)gameObject.GetComponent(typeof(StateMgr));
        spriteManager = (SpriteManager)gameObject.GetComponent(typeof(SpriteManager));
        guiMgr = (GuiMgr)gameObject.GetComponent(typeof(GuiMgr));
        GameObject gUI = GameObject.Find(ActorPlayer.PLAYER_GAME_OBJECT);
        player = (ActorPlayer) gUI.GetComponent(typeof(ActorPlayer));
		
		RectLL rectUniversal;
		GuiMgr.getUniversalRect(out rectUniversal);

		group = guiMgr.createGroup(GROUP_ID, 151);
        // The handler receives presses from the portrait, the action-bar buttons and the page
        // toggle, and is also given the tab view.
        handler = new GuiOverlayGameHandler(guiMgr, stateMgr, player, this);
        group.handler = handler;

        guiTabView = new GuiOverlayTabView(guiMgr, stateMgr);
        handler.guiTabView = guiTabView;

        Sprite sprite = null;

        firstFrame = true;
        showActionBar = true;
        
        // Atlas coordinates for the shared bar frame. Each bar below is built from three sprites
        // at the same spot: background, coloured fill and overlay. Only the fill is kept in a
        // field, because only its width changes.
        Vector2 barBackground = new Vector2(100f, 669f);
        Vector2 barOverlay = new Vector2(0f, 669f);

		Vector2 barSize = new Vector2(100f, 12f);
		
		// player status bars
        Vector2 health = new Vector2(STATUS_BAR_PLAYER_LEFT, STATUS_BAR_PLAYER_HEALTH_BOTTOM);
        Vector2 mana = new Vector2(STATUS_BAR_PLAYER_LEFT, STATUS_BAR_PLAYER_MANA_BOTTOM);
        Vector2 xp = new Vector2(STATUS_BAR_PLAYER_LEFT, STATUS_BAR_PLAYER_XP_BOTTOM);
		
        sprite = spriteManager.AddSprite2D(health, new Vector2(STATUS_BAR_WIDTH, STATUS_BAR_HEIGHT), barBackground, barSize);
        guiMgr.CreateSprite(GROUP_ID, sprite);
        sprite = spriteManager.AddSprite2D(health, new Vector2(STATUS_BAR_WIDTH, STATUS_BAR_HEIGHT), new Vector2(0f, 685f), barSize);
        elemHealth = guiMgr.CreateSprite(GROUP_ID, sprite);
        sprite = spriteManager.AddSprite2D(health, new Vector2(STATUS_BAR_WIDTH, STATUS_BAR_HEIGHT), barOverlay, barSize);
        guiMgr.CreateSprite(GROUP_ID, sprite);

        sprite = spriteManager.AddSprite2D(mana, new Vector2(STATUS_BAR_WIDTH, STATUS_BAR_HEIGHT), barBackground, barSize);
        guiMgr.CreateSprite(GROUP_ID, sprite);
        sprite = spriteManager.AddSprite2D(mana, new Vector2(STATUS_BAR_WIDTH, STATUS_BAR_HEIGHT), new Vector2(0f, 701f), barSize);
        elemMana = guiMgr.CreateSprite(GROUP_ID, sprite);
        sprite = spriteManager.AddSprite2D(mana, new Vector2(STATUS_BAR_WIDTH, STATUS_BAR_HEIGHT), barOverlay, barSize);
        guiMgr.CreateSprite(GROUP_ID, sprite);

        sprite = spriteManager.AddSprite2D(xp, new Vector2(STATUS_BAR_WIDTH, STATUS_BAR_HEIGHT), barBackground, barSize);
		guiMgr.CreateSprite(GROUP_ID, sprite);
		sprite = spriteManager.AddSprite2D(xp, new Vector2(STATUS_BAR_WIDTH, STATUS_BAR_HEIGHT), new Vector2(0f, 653f), barSize);
		elemXP = guiMgr.CreateSprite(GROUP_ID, sprite);
        sprite = spriteManager.AddSprite2D(xp, new Vector2(STATUS_BAR_WIDTH, STATUS_BAR_HEIGHT), barOverlay, barSize);
		guiMgr.CreateSprite(GROUP_ID, sprite);

		// The target bar keeps all three of its sprites so onTarget, onNoTarget and Update can
		// show or hide them as a set.
		sprite = spriteManager.AddSprite2D(new Vector2(STATUS_BAR_NPC_LEFT, STATUS_BAR_NPC_HEALTH_BOTTOM), new Vector2(STATUS_BAR_WIDTH, STATUS_BAR_HEIGHT), barBackground, barSize);
		elemTargetHealthBg = guiMgr.CreateSprite(GROUP_ID, sprite);
		sprite = spriteManager.AddSprite2D(new Vector2(STATUS_BAR_NPC_LEFT, STATUS_BAR_NPC_HEALTH_BOTTOM), new Vector2(STATUS_BAR_WIDTH, STATUS_BAR_HEIGHT), new Vector2(0f, 685f), barSize);
		elemTargetHealth = guiMgr.CreateSprite(GROUP_ID, sprite);
		sprite = spriteManager.AddSprite2D(new Vector2(STATUS_BAR_NPC_LEFT, STATUS_BAR_NPC_HEALTH_BOTTOM), new Vector2(STATUS_BAR_WIDTH, STATUS_BAR_HEIGHT), barOverlay, barSize);
		elemTargetHealthOverlay = guiMgr.CreateSprite(GROUP_ID, sprite);
		
		// NEW ACHIEVEMENT BANNER
		GuiElementGroup groupAchievement = guiMgr.createGroup(GROUP_ACHIEVEMENT_ID, 1);
		// The achievement banner and its text live in their own group so notifyAchieve can show
		// them whatever state the main game group is in.
		sprite = spriteManager.AddSprite2D(Vector2.zero, GuiMgr.getPixelSpacing(new Vector2(326f, 62f)), new Vector2(324f, 831f), new Vector2(326f, 62f));
		elemAchieve = guiMgr.CreateSprite(GROUP_ACHIEVEMENT_ID, sprite);
		elemAchieveText = guiMgr.CreateLabel(GROUP_ACHIEVEMENT_ID, string.Empty, Vector2.zero, GuiMgr.TEXT_PREFAB_LOWER_LEFT, TagInfo.LAYER_GUI_TEXT);
		
		Vector2 playerPos = new Vector2(0f, (GuiMgr.SCREEN_HEIGHT - GuiMgr.getPixelSpacing(50f)));
		elemPortrait = guiMgr.CreateSpriteButton(GROUP_ID, 153, playerPos, GuiMgr.SPRITE_LAYER_GAME);

		elemPortrait.handler = handler;
		// The string is the data the handler receives when the portrait is pressed.
		elemPortrait.SetData("ShowProfile");

        // player icons
        float iconSize = GuiMgr.getPixelSpacing(20f);
        // Icons sit in a row just below the XP bar, one iconSize apart: with iconSize 20, icon 2
        // starts 40 units right of STATUS_BAR_PLAYER_LEFT.
        elemActiveAbilities = new GuiElement2D[MAX_ACTIVE_SPRITES];
        for(int i = 0; i < MAX_ACTIVE_SPRITES; i++)
        {
            sprite = spriteManager.AddSpriteIcon(GuiMgr.ICON_EMPTY, Vector2.zero);
            elemActiveAbilities[i] = guiMgr.CreateSprite(GROUP_ID, sprite);
			elemActiveAbilities[i].SetPosition2D(STATUS_BAR_PLAYER_LEFT + (iconSize * i), STATUS_BAR_PLAYER_XP_BOTTOM - iconSize, iconSize, iconSize);
        }

        // The same row layout is used for the target's effects, placed below the target health
        // bar.
        elemTargetActiveAbilities = new GuiElement2D[MAX_ACTIVE_SPRITES];
        for(int i = 0; i < MAX_ACTIVE_SPRITES; i++)
        {
            sprite = spriteManager.AddSpriteIcon(GuiMgr.ICON_EMPTY, Vector2.zero);
            elemTargetActiveAbilities[i] = guiMgr.CreateSprite(GROUP_ID, sprite);
			elemTargetActiveAbilities[i].SetPosition2D(STATUS_BAR_NPC_LEFT + (iconSize * i), STATUS_BAR_NPC_HEALTH_BOTTOM - iconSize, iconSize, iconSize);
        }
        
        baseActionIconSize = 42f;
        if(GuiMgr.useLargeScreen())
        {
            baseActionIconSize = 50f;
        }

        // The starting rectangle is replaced right away. The bar is centred horizontally at the
        // bottom edge: with a scaled width of 328, halfSize.x is 164, so its left edge is
        // SCREEN_CENTER.x - 164.
        sprite = spriteManager.AddSprite2D(new Vector2(88f, 0f), new Vector2(300f, 48f), new Vector2(212f, 685f), new Vector2(392f, 76f));
        elemActionBackground = guiMgr.CreateSprite(GROUP_ID, sprite);
        if(GuiMgr.useLargeScreen())
        {
            Vector2 size = new Vector2(646f, 72f);
            size = GuiMgr.getPixelSpacing(size);
            Vector2 halfSize = size * 0.5f;
			
            elemActionBackground.SetPosition2D(GuiMgr.SCREEN_CENTER.x - halfSize.x, 0f, size.x, size.y);
        }
        else
        {
            Vector2 size = new Vector2(328f, 60f);
            size = GuiMgr.getPixelSpacing(size);
            Vector2 halfSize = size * 0.5f;
			
            elemActionBackground.SetPosition2D(GuiMgr.SCREEN_CENTER.x - halfSize.x, 0f, size.x, size.y);
        }

        // The shown position is where the bar was just placed. The hidden position is the same
        // point lowered by one action-icon size, so hiding slides the row of buttons down below
        // the screen edge while the top strip stays visible.
        actionBarPosShow = elemActionBackground.m_ScreenPos;
        actionBarPosHide = elemActionBackground.m_ScreenPos;
        actionBarPosHide.y -= GuiMgr.getPixelSpacing(baseActionIconSize);

        elemToggleActionBar = guiMgr.CreateSpriteButton(GROUP_ID, GuiMgr.ICON_EMPTY, Vector2.zero);
        elemToggleActionBar.noSound = true;

        float toggleIconSize = GuiMgr.getIconSize();
        float halfArrow = toggleIconSize * 0.5f;
        // Centres the toggle arrow horizontally on the bar and places it half an icon plus 6
        // spacing units below the bar's top edge; layoutElements adds this offset to the bar's
        // position every time it lays out.
        actionBarToggleBtnPos = new Vector2(elemActionBackground.getSize().x * 0.5f - halfArrow, elemActionBackground.getSize().y - (halfArrow + GuiMgr.getPixelSpacing(6f)));
        
        elemToggleActionBar.handler = handler;
        elemToggleActionBar.m_Sprite.iconId = 0;
        // Buttons added to this horizontal layout are packed left to right from a lower-left
        // anchor with no border; layoutElements supplies the origin.
        LayoutMgrHorizontal layoutHorzActions = new LayoutMgrHorizontal(LayoutMgr.LayoutAnchor.ANCHOR_LOWER_LEFT);
        layoutHorzActions.layoutFlag = LayoutMgr.LayoutFlag.ALIGN_LEFT;
        const float borderSpacing = 0f;
        
		layoutHorzActions.spacingBorder = new Vector2(borderSpacing, borderSpacing);
        layoutGroupActions = new LayoutGroup(null, layoutHorzActions);

        // Both arrays are sized from PLAYER_ACTION_LINK_LAST as it stands after Awake, so they
        // hold 5 or 10 entries.
        elemActionLink = new GuiElement2D[PLAYER_ACTION_LINK_LAST];
        elemActionLinkText = new GuiElement2D[PLAYER_ACTION_LINK_LAST];
        GuiElement2D guiElem;

        for(int i = PLAYER_ACTION_LINK_FIRST; i < PLAYER_ACTION_LINK_LAST; i++)
        {
            // The position given here is overwritten by the layout. updatePlayerActionQuantityText
            // indexes elemActionLinkText by the button's m_UserDataInt, so each button must carry
            // its own slot index i.
            elemActionLink[i] = guiMgr.CreateSpriteButton(GROUP_ID, GuiMgr.ICON_EMPTY, new Vector2(93f  + 49f * i, 0f), GuiMgr.SPRITE_LAYER_GAME);
            elemActionLink[i].SetPosition2DAutoAdjust(0f, 0f, baseActionIconSize, baseActionIconSize);
            elemActionLink[i].handler = handler;
            elemActionLink[i].SetData(i);
            layoutGroupActions.addElement(elemActionLink[i]);
            
            guiElem = guiMgr.CreateSpriteText(GROUP_ID, Vector2.zero, 3, GuiMgr.SPRITE_LAYER_GAME);
            elemActionLinkText[i] = guiElem;
            // Aligns the quantity text to the button now; layoutElements does it again whenever
            // the buttons move.
            elemActionLinkText[i].SetSpriteTextScreenPos(elemActionLink[i].GetSpriteTextPosition());
            elemActionLinkText[i].ClearSpriteText();
        }

        // The page toggle is added to the layout after the links, so it ends the row.
        elemToggleActionLinkPage = guiMgr.CreateSpriteButton(GROUP_ID, 175, new Vector2(336f, 0f), GuiMgr.SPRITE_LAYER_GAME);
        elemToggleActionLinkPage.SetPosition2DAutoAdjust(0f, 0f, baseActionIconSize, baseActionIconSize);
        elemToggleActionLinkPage.handler = handler;
        elemToggleActionLinkPage.showPress = true;
		layoutGroupActions.addElement(elemToggleActionLinkPage);

        // The default-action and defend buttons each get their own PlayerAction starting empty.
        // updateDefaultAction then fills or clears them based on the current target and riding
        // state.
        elemDefaultAction = guiMgr.CreateSpriteButton(GROUP_ID, GuiMgr.ICON_EMPTY, Vector2.zero, GuiMgr.SPRITE_LAYER_GAME);
        elemDefaultAction.handler = handler;
        elemDefaultAction.playerAction = new PlayerAction(player);
        elemDefaultAction.playerAction.ClearData(GuiMgr.ICON_EMPTY);
        elemDefaultAction.hilightIconId = GuiElement2D.CIRCLE_HILIGHT_ICON;
        elemDefaultAction.noSound = true;

        elemDefend = guiMgr.CreateSpriteButton(GROUP_ID, GuiMgr.ICON_EMPTY, Vector2.zero, GuiMgr.SPRITE_LAYER_GAME);
        elemDefend.handler = handler;
        elemDefend.playerAction = new PlayerAction(player);
        elemDefend.playerAction.ClearData(GuiMgr.ICON_EMPTY);
        elemDefend.hilightIconId = GuiElement2D.CIRCLE_HILIGHT_ICON;
        elemDefend.noSound = true;

        // movement button
        sprite = spriteManager.AddSprite2D(Vector2.zero, GuiMgr.getPixelSpacing(new Vector2(50f, 50f)), new Vector2(200f, 950f), new Vector2(50f, 50f));
        // The movement pad is a plain sprite, not a button; its touch area is navRect.
        elemPlayerMove = guiMgr.CreateSprite(GROUP_ID, sprite);

        float navBorder = GuiMgr.getPixelSpacing(15f);
        float navBottom = GuiMgr.getPixelSpacing(30f);
        float navLeft = 0f;
        float navSize = GuiMgr.getPixelSpacing(50f);
        float navHalfSize = GuiMgr.getPixelSpacing(25f);
        float defaultActionLeft = 0f;
        float actionBottom = GuiMgr.getPixelSpacing(5f);
        float defendLeft = 0f;
        float defaultActionMargin = GuiMgr.getPixelSpacing(40f);
        float defendMargin = GuiMgr.getPixelSpacing(10f);
        
        // With the left-handed option the pad goes near the left edge and both action buttons near
        // the right edge, each a margin plus one icon in from it. Otherwise the pad is 80 units in
        // from the right edge and the buttons sit at their margins from the left edge.
        if(PlayerOptions.optionOrientControls.getValue() == PlayerOptions.ORIENT_LEFT)
        {
            navLeft = GuiMgr.getPixelSpacing(30f);
            defaultActionLeft = GuiMgr.SCREEN_WIDTH - (defaultActionMargin + GuiMgr.getIconSize());
            defendLeft = GuiMgr.SCREEN_WIDTH - (defendMargin + GuiMgr.getIconSize());
        }
		else // right-handed
		{
            navLeft = GuiMgr.SCREEN_WIDTH - GuiMgr.getPixelSpacing(80f);
            defaultActionLeft = defaultActionMargin;
            defendLeft = defendMargin;
		}

        float actionSpacing = GuiMgr.getPixelSpacing(12f);
        // Large screens raise the pad and buttons by 30% of the screen height, enlarge the pad and
        // buttons to 80 units, widen the border, and push the controls 20 to 50 units further from
        // the screen edge they sit on.
        if(GuiMgr.useLargeScreen())
        {
            actionSpacing = GuiMgr.getPixelSpacing(36f);
            navBottom += GuiMgr.getPixelSpacing(GuiMgr.SCREEN_HEIGHT * 0.3f);
            actionBottom = GuiMgr.getPixelSpacing(GuiMgr.SCREEN_HEIGHT * 0.3f);
            navBorder += GuiMgr.getPixelSpacing(20f);

            if(PlayerOptions.optionOrientControls.getValue() == PlayerOptions.ORIENT_LEFT)
            {
                navLeft = GuiMgr.getPixelSpacing(50f);
            }
            else
            {
                navLeft = GuiMgr.SCREEN_WIDTH - GuiMgr.getPixelSpacing(100f);
            }

            navSize = GuiMgr.getPixelSpacing(80f);
            navHalfSize = GuiMgr.getPixelSpacing(40f);
            elemPlayerMove.SetSize(navSize, navSize);
            elemDefaultAction.SetSize(navSize, navSize);
            elemDefend.SetSize(navSize, navSize);

            if(PlayerOptions.optionOrientControls.getValue() == PlayerOptions.ORIENT_LEFT)
            {
                navLeft += GuiMgr.getPixelSpacing(20f);
                defaultActionLeft -= GuiMgr.getPixelSpacing(50f);
                defendLeft -= GuiMgr.getPixelSpacing(50f);
            }
            else
            {
                navLeft -= GuiMgr.getPixelSpacing(20f);
                defaultActionLeft += GuiMgr.getPixelSpacing(50f);
                defendLeft += GuiMgr.getPixelSpacing(50f);
            }
        }

        // Example with scaled values navLeft 240, navBottom 30, navSize 50 and navBorder 15:
        // navRect starts at (225, 15) and is 80 by 80, and navCenter is (265, 55).
        navRect = new RectLL(navLeft - navBorder, navBottom - navBorder, navSize + 2f * navBorder, navSize + 2f * navBorder);
        navCenter = new Vector2(navLeft + navHalfSize, navBottom + navHalfSize);
        navDefaultPos = new Vector2(navLeft, navBottom);
        elemPlayerMove.SetPosition2D(navDefaultPos);
        elemDefaultAction.SetPosition2D(defaultActionLeft, actionBottom);
        // The defend button sits directly above the default-action button, one icon height plus
        // actionSpacing higher.
        elemDefend.SetPosition2D(defendLeft, actionBottom + GuiMgr.getIconSize() + actionSpacing);
		
		elemFPS = guiMgr.CreateLabel(GROUP_ID, string.Empty, Vector2.zero, GuiMgr.TEXT_PREFAB_LOWER_LEFT, TagInfo.LAYER_GUI_TEXT);
		
		// target info (upper right)
		elemTargetName = guiMgr.CreateLabel(GROUP_ID, string.Empty, Vector2.zero, GuiMgr.TEXT_PREFAB_UPPER_RIGHT, TagInfo.LAYER_GUI_TEXT);
		// The black copy of the name is placed one spacing unit right of and below the coloured
		// one, and both receive the same text in onTarget.
		elemTargetName.SetPosition2D(GuiMgr.SCREEN_WIDTH - GuiMgr.getPixelSpacing(33f), GuiMgr.SCREEN_HEIGHT + GuiMgr.getPixelSpacing(1f));
		elemTargetNameBg = guiMgr.CreateLabel(GROUP_ID, string.Empty, Vector2.zero, GuiMgr.TEXT_PREFAB_UPPER_RIGHT_BLACK, TagInfo.LAYER_GUI_TEXT);
		elemTargetNameBg.SetPosition2D(GuiMgr.SCREEN_WIDTH - GuiMgr.getPixelSpacing(32f), (float)GuiMgr.SCREEN_HEIGHT);

        GameObject objWorldIconMgr = GameObject.Find("WorldIconMgr");
        SpriteManager spriteMgrWorldIcons = (SpriteManager)objWorldIconMgr.GetComponent(typeof(SpriteManager));
        // The object hilight is a world-space sprite from the WorldIconMgr sprite manager. It is
        // bound to a new GameObject that onTarget moves onto, or parents to, the targeted object.
        spriteTargetHilight = spriteMgrWorldIcons.AddSpriteIcon(SPRITE_TARGET_OBJECT, Vector2.zero);

        objTargetHilight = new GameObject("ObjectTargetHilight");
        spriteTargetHilight.client = objTargetHilight;
        spriteTargetHilight.SetSizeXY(1f, 1f);
        spriteTargetHilight.clientTransform.localPosition = new Vector3(0f, 0f, 0f);
        spriteTargetHilight.Transform();

        GameObject objShadowMgr = GameObject.Find("ShadowMgr");
        SpriteManager spriteMgrShadows = (SpriteManager) objShadowMgr.GetComponent(typeof(SpriteManager));
        // The NPC ring comes from the ShadowMgr sprite manager and is sized on X and Z so it lies
        // flat. onTarget parents it to the NPC, and updateTargetInfo spins it.
        spriteNpcHilight = spriteMgrShadows.AddSprite2D(new Vector2(2f, 2f), new Vector2(2f, 2f), new Vector2(760f, 956f), new Vector2(100f, 100f));
        objNpcHilight = new GameObject("NpcTargetHilight");
        spriteNpcHilight.client = objNpcHilight;
		spriteNpcHilight.SetSizeXZ(2f, 2f);
		spriteNpcHilight.clientTransform.localPosition = new Vector3(0f, 0f, 0f);
		spriteNpcHilight.Transform();
        
        // Target level
        sprite = spriteManager.AddSpriteIcon(385, Vector2.zero);
        // The info icon shares the level badge's position, so a chest or trap icon replaces the
        // level number area for non-NPC targets.
        elemTargetLevelBg = guiMgr.CreateSprite(GROUP_ID, sprite);
        elemTargetLevelBg.SetPosition2D(GuiMgr.SCREEN_WIDTH - GuiMgr.getPixelSpacing(44f), STATUS_BAR_NPC_HEALTH_BOTTOM - GuiMgr.getPixelSpacing(20f));
        elemTargetLevel = guiMgr.CreateSpriteText(GROUP_ID, Vector2.zero, 2, GuiMgr.SPRITE_LAYER_GAME);
        elemTargetLevel.ClearSpriteText();
        sprite = spriteManager.AddSpriteIcon(GuiMgr.ICON_EMPTY, Vector2.zero);
        elemTargetInfoIcon = guiMgr.CreateSprite(GROUP_ID, sprite);
        elemTargetInfoIcon.SetPosition2D(elemTargetLevelBg.m_ScreenPos);
		
        // damage text
        elemDamageText = new GuiElement2D[DAMAGE_TEXT_POOL_SIZE];
        // Each pooled text element starts empty and is filled and animated later by the notify
        // methods.
        for(int i = 0; i < DAMAGE_TEXT_POOL_SIZE; i++)
        {
            elemDamageText[i] = guiMgr.CreateSpriteText(GROUP_ID, Vector2.zero, 8, GuiMgr.SPRITE_LAYER_GAME);
            elemDamageText[i].ClearSpriteText();
        }
        
        nextDamageText = 0;

        elemDamageTextOffset = new int[DAMAGE_TEXT_POOL_SIZE];
        float textScale = 100f / DAMAGE_TEXT_POOL_SIZE;
        // textScale is 100/8 = 12.5, so the offsets are -50, -38, -25, -13, 0, 12, 25 and 37 after
        // truncation. Consecutive damage numbers are therefore spread horizontally instead of
        // stacking.
        for(int i = 0; i < DAMAGE_TEXT_POOL_SIZE; i++)
        {
            elemDamageTextOffset[i] = -50 + (int)(textScale * i);
        }
        
        nextDamageTextOffset = 0;

        // create sub-menus
        guiInventoryNew = new GuiOverlayInventoryNew(guiMgr, this, player);
        // Each sub-overlay receives this HUD, and most also receive the player, so they can call
        // back into it.
        guiStats = new GuiOverlayStats(guiMgr, this, player);
        guiMap = new GuiOverlayMap(guiMgr, this, player);
        guiLoot = new GuiOverlayLoot(guiMgr, this, player);
        guiTopicsNew = new GuiOverlayTopicsNew(guiMgr, this, player);
        guiTrade = new GuiOverlayTrade(guiMgr, this, player);
		guiAbilityGroups = new GuiOverlayAbilityGroups(guiMgr, this, stateMgr, player);
        guiAbilities = new GuiOverlayAbilities(guiMgr, this, player);
		guiAbilityDetail = new GuiOverlayAbilityDetail(guiMgr, this, stateMgr, player);
        
        guiActionLink = new GuiDialogActionLink(guiMgr, this, player);
        
        guiQuests = new GuiOverlayQuests(guiMgr, this, player);
        guiItemDetail = new GuiOverlayItemDetail(guiMgr, this, stateMgr, player);
        guiItemDetailPopup = new GuiOverlayItemDetailPopup(GuiOverlayItemDetailPopup.GROUP1_ID, guiMgr, this, player);
        guiItemDetailPopup2 = new GuiOverlayItemDetailPopup(GuiOverlayItemDetailPopup.GROUP2_ID, guiMgr, this, player);
        guiChooseReward = new GuiDialogChooseReward(guiMgr, this, player);
        guiCrafting = new GuiOverlayCrafting(guiMgr, this, stateMgr, player);
        guiRecipeDetail = new GuiOverlayRecipeDetail(guiMgr, this, stateMgr);
		guiAchievements = new GuiOverlayAchievements(guiMgr, this, stateMgr, player);
		guiSystem = new GuiOverlaySystem(guiMgr, this);
		guiTradeKarma = new GuiOverlayTradeKarma(guiMgr, this, player);
		guiBuyKarma = new GuiOverlayBuyKarma(guiMgr, this);
		guiTutorial = new GuiTutorial(guiMgr, this);
        
        guiProgress = new GuiOverlayActionProgress(guiMgr);
        
        // The second game message line is one MESSAGE_HEIGHT above the first and is passed into
        // the first one's constructor; the tab-view message uses the top sprite layer.
        guiMessageGame2 = new GuiOverlayMessage(guiMgr, "gameMsg2", new Vector2(GuiOverlayMessage.MESSAGE_GAME_LEFT, GuiOverlayMessage.MESSAGE_GAME_BOTTOM + GuiOverlayMessage.MESSAGE_HEIGHT), GuiMgr.SPRITE_LAYER_GAME, true, false, null);
        guiMessageGame = new GuiOverlayMessage(guiMgr, "gameMsg", new Vector2(GuiOverlayMessage.MESSAGE_GAME_LEFT, GuiOverlayMessage.MESSAGE_GAME_BOTTOM), GuiMgr.SPRITE_LAYER_GAME, true, false, guiMessageGame2);
        guiMessageTabView = new GuiOverlayMessage(guiMgr, "tabMsg", new Vector2(GuiOverlayMessage.MESSAGE_TAB_LEFT, GuiOverlayMessage.MESSAGE_TAB_BOTTOM), GuiMgr.SPRITE_LAYER_TOP, false, true, null);

		// cut scene
		cutSceneDialogHandler = new CutSceneDialogHandler(guiMgr);
		cutSceneDialogQuestHandler = new CutSceneDialogQuestHandler(guiMgr);

        // Binds the visible buttons to player.actionLinks and sets the page-toggle icon. This
        // needs elemActionLink, elemToggleActionLinkPage and the player, all created above.
        setCurrentActionLinkOffset(currentActionLinkOffset);
        
        // create vertical nav group
        float iconOffset = GuiMgr.getPixelSpacing(40f);
        
		// The ascend and descend icons are placed on the right side in their own group, descend
		// one icon plus 4 units below ascend, both sized iconOffset square.
		groupNavVertical = guiMgr.createGroup(NAV_VERTICAL_GROUP_ID);
        
        Vector2 iconPos = new Vector2(GuiMgr.SCREEN_WIDTH - iconOffset, GuiMgr.SCREEN_HEIGHT/1.5f - iconOffset);
		sprite = spriteManager.AddSpriteIcon(176, iconPos);
		elemAscend = guiMgr.CreateSprite(NAV_VERTICAL_GROUP_ID, sprite);
		elemAscend.SetPosition2D(iconPos.x, iconPos.y, iconOffset, iconOffset);
		
		iconPos = new Vector2(elemAscend.m_ScreenPos.x, elemAscend.m_ScreenPos.y - iconOffset - GuiMgr.getPixelSpacing(4f));
        sprite = spriteManager.AddSpriteIcon(175, iconPos);
		elemDescend = guiMgr.CreateSprite(NAV_VERTICAL_GROUP_ID, sprite);
		elemDescend.SetPosition2D(iconPos.x, iconPos.y, iconOffset, iconOffset);
		
		// A half-transparent black sprite kept in its own group, so it can be shown or hidden
		// separately from the HUD.
		GuiElementGroup groupBlackSprite = guiMgr.createGroup(GROUP_BLACK_SPRITE);
		sprite = guiMgr.createBlackSprite(GuiMgr.SPRITE_LAYER_GAME);
		elemBlackSprite = guiMgr.CreateSprite(GROUP_BLACK_SPRITE, sprite);
		elemBlackSprite.m_Sprite.SetAlpha(0.5f);
    }
    
    /// <summary>
    /// Re-lays out the action row from the bar's current position, then moves the quantity texts
    /// and toggle arrow to match. animActionBar calls it every frame of a slide. It returns early
    /// if PostLoadGame has not created the layout yet.
    /// </summary>
    public void layoutElements()
    {
        if(layoutGroupActions == null)
        {
            return;
        }

        if(GuiMgr.useLargeScreen())
        {
            // The row starts 72 spacing units into the bar on large screens and 38 otherwise, one
            // unit below its bottom.
            layoutGroupActions.layout(new Vector2(elemActionBackground.m_ScreenPos.x + GuiMgr.getPixelSpacing(72f), elemActionBackground.m_ScreenPos.y + GuiMgr.getPixelSpacing(-1f)));
        }
        else
        {
            layoutGroupActions.layout(new Vector2(elemActionBackground.m_ScreenPos.x + GuiMgr.getPixelSpacing(38f), elemActionBackground.m_ScreenPos.y + GuiMgr.getPixelSpacing(-1f)));
        }

        // Runs after the layout, because GetSpriteTextPosition reads each button's new position.
        for(int i = 0; i < PLAYER_ACTION_LINK_LAST; i++)
        {
            elemActionLinkText[i].SetSpriteTextScreenPos(elemActionLink[i].GetSpriteTextPosition());
        }
            
        elemToggleActionBar.SetPosition2D(elemActionBackground.m_ScreenPos + actionBarToggleBtnPos);
    }
    
    /// <summary>
    /// Shows the achievement banner at the lower-left of the universal rect, slides its text in
    /// beside it, and plays the quest-complete sound. During a cut scene the banner sits 8 units up
    /// instead of 110.
    /// </summary>
    public void notifyAchieve(string ach)
    {
		RectLL rectUniversal;
		GuiMgr.getUniversalRect(out rectUniversal);

        guiMgr.ShowGroup(GROUP_ACHIEVEMENT_ID);
        float yOffset = GuiMgr.getPixelSpacing(110f);
        if(StateMgr.instance.cutSceneActive)
        {
            yOffset = GuiMgr.getPixelSpacing(8f);
        }
		elemAchieve.SetPosition2D(rectUniversal.left + GuiMgr.getPixelSpacing(4f), rectUniversal.bottom + yOffset);
		
		elemAchieveText.SetPosition2D(elemAchieve.m_ScreenPos.x + GuiMgr.getPixelSpacing(60f), elemAchieve.m_ScreenPos.y + GuiMgr.getPixelSpacing(24f));
		elemAchieveText.SetText("Achievement: " + ach);
		// Start and end positions are identical, so the animation does not move the banner; the
		// other arguments are passed to InitAnimation as given.
		elemAchieve.InitAnimation(elemAchieve.m_ScreenPos, elemAchieve.m_ScreenPos, 0.8f, 0f, 5f, true, false);
		elemAchieveText.InitAnimation(elemAchieve.m_ScreenPos, elemAchieve.m_ScreenPos, 0.8f, 0f, 5f, true, false);
        StateMgr.instance.player.audioSrc.PlayOneShot(StateMgr.instance.soundCompleteQuest);
    }	
	
    /// <summary>
    /// Flips the target state and restarts the slide. Stopping by name only ends a coroutine
    /// started by name, which is how animActionBar is started here, so a slide in progress is
    /// replaced by one heading the other way from wherever the bar is.
    /// </summary>
    public void toggleActionBar()
    {
        showActionBar = showActionBar ? false : true;
        StopCoroutine("animActionBar");
        StartCoroutine("animActionBar");
    }

    /// <summary>
    /// Toggles only when the requested state differs, so repeated calls do not restart the
    /// animation.
    /// </summary>
    public void setShowActionBar(bool show)
    {
        if(show)
        {
            if(showActionBar == false)
            {
                toggleActionBar();
            }
        }
        else
        {
            if(showActionBar == true)
            {
                toggleActionBar();
            }
        }
    }
    
    /// <summary>
    /// Each step lerps from the bar's current position toward the target by t, so motion eases out
    /// as it approaches. t grows by 2 × deltaTime, reaching 1 after about half a second of unpaused
    /// time; the step at t = 1 lands exactly on the target and ends the loop. While the game is
    /// paused, t and the bar stay put but the coroutine keeps yielding.
    /// </summary>
    private IEnumerator animActionBar()
    {
        bool done = false;
        float timeStart = Time.time;
        float t = 0f;

        while(!done)
        {
            if(!StateMgr.instance.isPaused)
            {
                if(t >= 1f)
                {
                    t = 1f;
                    done = true;
                }

                if(showActionBar)
                {
                    elemActionBackground.SetPosition2D(Vector2.Lerp(elemActionBackground.m_ScreenPos, actionBarPosShow, t));
                }
                else
                {
                    elemActionBackground.SetPosition2D(Vector2.Lerp(elemActionBackground.m_ScreenPos, actionBarPosHide, t));
                }

                layoutElements();
                t += 2f * Time.deltaTime;
            }

            yield return null;
        }
    }

    /// <summary>
    /// Restarts the attention pulses. It first stops every coroutine on this component, which
    /// includes earlier pulses and any running animActionBar slide. On small screens, while paused
    /// with tab 2 showing the stats group, tab 2 pulses if attribute points are unspent and tab 3
    /// if ability points are; otherwise both tabs are reset to white. The tutorial hilight pulses
    /// whenever it is shown.
    /// </summary>
    public void updatePulses()
    {
        StopAllCoroutines();

        if(!GuiMgr.useLargeScreen())
        {
            if(StateMgr.instance.isPaused && guiTabView.elemProfileTabs[2].m_UserData2 == GuiOverlayStats.GROUP_ID)
            {
                if(player.attPointsToSpend > 0)
                {
                    StartCoroutine(pulseGuiElement(guiTabView.elemProfileTabs[2]));
                }
                else
                {
                    guiTabView.elemProfileTabs[2].m_Sprite.color = Color.white;
                }
                
                if(player.abilityMgr.pointsToSpend > 0)
                {
                    StartCoroutine(pulseGuiElement(guiTabView.elemProfileTabs[3]));
                }
                else
                {
                    guiTabView.elemProfileTabs[3].m_Sprite.color = Color.white;
                }
            }
            else
            {
                guiTabView.elemProfileTabs[2].m_Sprite.color = Color.white;
                guiTabView.elemProfileTabs[3].m_Sprite.color = Color.white;
            }
        }
        
        if(guiTutorial.showHilight)
        {
            StartCoroutine(pulseGuiElement(guiTutorial.elemHilight));
        }
    }

    public GuiOverlayGameHandler getGuiOverlayGameHandler()
    {
        return handler;
    }
    
    public GuiMgr getGuiMgr()
    {
        return guiMgr;
    }
	
	/// <summary>
	/// Runs every frame. It does the one-time first-frame setup and counts frames between ticks.
	/// During a cut scene it hides both target hilights, advances only the game message and stops.
	/// Otherwise it refreshes or clears the target display, advances the messages (the game ones
	/// only while the HUD group is visible), and re-evaluates the default action.
	/// </summary>
	private void Update()
    {
	    if(firstFrame)
	    {
	        updateFirstFrame();
	    }
        
        frameCount++;
        
        if(StateMgr.instance.cutSceneActive)
        {
            spriteTargetHilight.hidden = true;
            spriteNpcHilight.hidden = true;
            
            if(guiMessageGame.isActive)
            {
                guiMessageGame.Update();
            }

            return;
        }
        
		if(objTarget != null)
		{
			if(group.isHidden == false)
            {
                updateTargetInfo();
            }
		}
        else
        {
            // clear hilight
            spriteTargetHilight.hidden = true;
            // With no target these are hidden again every frame, not only in onNoTarget.
            spriteNpcHilight.hidden = true;
			elemTargetHealthBg.m_Sprite.hidden = true;
			elemTargetHealth.m_Sprite.hidden = true;
			elemTargetLevelBg.m_Sprite.hidden = true;
			elemTargetHealthOverlay.m_Sprite.hidden = true;
        }
        
        if(group.isHidden == false)
        {
            if(guiProgress.isActive)
            {
                guiProgress.Update();
            }

            if(guiMessageGame.isActive)
            {
                guiMessageGame.Update();
            }

            if(guiMessageGame2.isActive)
            {
                guiMessageGame2.Update();
            }
        }

        if(guiMessageTabView.isActive)
        {
            guiMessageTabView.Update();
        }

        updateDefaultAction();
    }
    
    /// <summary>
    /// Copies the main camera's culling mask into the handler on the first Update after the HUD was
    /// built.
    /// </summary>
    public void updateFirstFrame()
    {
        handler.camTerrainMask = Camera.main.cullingMask;
        firstFrame = false;
    }
    
    /// <summary>
    /// Per-tick refresh: the bars and button states, then the link check, then the quantity
    /// numbers. frameCount is reset, so between ticks it counts the frames since the last tick.
    /// </summary>
    public void onTick()
    {
        updatePlayerStatus();

        player.verifyActionLinks();

        for(int i = PLAYER_ACTION_LINK_FIRST; i < PLAYER_ACTION_LINK_LAST; i++)
        {
            updatePlayerActionQuantityText(elemActionLink[i]);
        }

        frameCount = 0;
    }
    
    /// <summary>
    /// Clears the target panel. Both hilight objects are detached from the old target, so they are
    /// not moved with it or destroyed along with it.
    /// </summary>
    public void onNoTarget()
    {
        objTarget = null;

        objNpcHilight.transform.parent = null;
        objTargetHilight.transform.parent = null;
		elemTargetNameBg.SetText(string.Empty);
		elemTargetName.SetText(string.Empty);
        elemTargetName.Hide();
        
        elemTargetHealthBg.Hide();
        elemTargetHealth.Hide();
		elemTargetLevelBg.Hide();
        elemTargetHealthOverlay.Hide();

		elemTargetLevel.ClearSpriteText();
		elemTargetInfoIcon.m_Sprite.SetToIcon(GuiMgr.ICON_EMPTY);
		
        hideTargetEffects();
        updateDefaultAction();
        updatePlayerStatus();
    }
    
    /// <summary>
    /// Resets every target effect icon to empty.
    /// </summary>
    private void hideTargetEffects()
    {
        for(int i = 0; i < MAX_ACTIVE_SPRITES; i++)
        {
            elemTargetActiveAbilities[i].m_Sprite.SetToIcon(GuiMgr.ICON_EMPTY);
        }
    }
    
    /// <summary>
    /// Per-frame target display; the panel itself is set up in onTarget. For an NPC it resizes the
    /// health fill, spins the ground ring and lists effects. For anything else it turns the
    /// floating hilight toward the camera, bobs it, and picks an info icon from the object's state.
    /// </summary>
    private void updateTargetInfo()
    {
		screenPos = Vector3.zero;
        if(player.targetInfo.isNPC())
        {
            actorNpc = player.targetInfo.actorNpc;
            
            float hp = actorNpc.getHealthPercentage();
			if(elemTargetHealth.m_Sprite.hidden == false)
			{
            	// The full bar is getPixelSpacing(100) wide, so a health percentage of 40 fills 40
            	// of those 100 units.
            	elemTargetHealth.SetPosition2D(STATUS_BAR_NPC_LEFT, STATUS_BAR_NPC_HEALTH_BOTTOM, GuiMgr.getPixelSpacing(hp), STATUS_BAR_HEIGHT);
			}

            // Spins the ring about the vertical axis at 50 degrees per second.
            spriteNpcHilight.clientTransform.Rotate(Vector3.up, Time.deltaTime * 50);
            spriteNpcHilight.Transform();
            spriteNpcHilight.hidden = false;
            spriteTargetHilight.hidden = true;
            
            // Target Buffs & Debuffs
            int idx = 0;
            // idx advances for every stack that has effects, passive or not, but only non-passive
            // ones set an icon, and at most MAX_ACTIVE_SPRITES icons are written; the loop below
            // empties every slot from idx on.
            for(int i = ActorBase.FIRST_ABILITY_STACK; i < ActorBase.LAST_ABILITY_STACK_UPDATE; i++)
            {
                if(actorNpc.effectGroup[i].hasEffects)
                {
                    if(actorNpc.effectGroup[i].srcAbility.isPassive() == false && idx < MAX_ACTIVE_SPRITES)
                    {
                        elemTargetActiveAbilities[idx].m_Sprite.SetToIcon(actorNpc.effectGroup[i].srcAbility.iconId);
                    }
                    idx++;
                }
            }

            for(int i = idx; i < MAX_ACTIVE_SPRITES; i++)
            {
                elemTargetActiveAbilities[i].m_Sprite.SetToIcon(GuiMgr.ICON_EMPTY);
            }
        }
		else
		{
			// Yaw is the camera's plus 180 degrees, so the sprite faces back toward the camera.
			rotHilight.y = camTransform.eulerAngles.y + 180f;
			spriteTargetHilight.clientTransform.rotation = Quaternion.Euler(rotHilight);
			
			// Bobs ±0.1 units around the base position recorded in onTarget, one cycle every 2π/5
			// ≈ 1.26 seconds.
			targetSpriteLocalOffset.y = Mathf.Sin(5f * Time.time) * 0.1f;
			spriteTargetHilight.clientTransform.localPosition = targetSpriteLocalBasePos + targetSpriteLocalOffset;

            spriteTargetHilight.Transform();
            spriteTargetHilight.hidden = false;
            
            spriteNpcHilight.hidden = true;
       
            if(player.targetInfo.isLootableChest())
            {
                // A lock is checked before a trap, so a chest that is both locked and trapped
                // shows the locked icon.
                if(player.targetInfo.lootableChest.currentLockLevel > 0)
                {
                    elemTargetInfoIcon.m_Sprite.SetToIcon(LootableChest.ICON_CHEST_LOCKED);
                }
                else if(player.targetInfo.lootableChest.currentDisarmLevel > 0)
                {
                    elemTargetInfoIcon.m_Sprite.SetToIcon(LootableChest.ICON_CHEST_TRAPPED);
                }
                else
                {
                    elemTargetInfoIcon.m_Sprite.SetToIcon(LootableChest.ICON_CHEST_UNLOCKED);
                }
            }
            else if (player.targetInfo.isZoneEntrance())
            {
                if (player.targetInfo.zoneEntrance.currentLockLevel > 0)
                {
                    elemTargetInfoIcon.m_Sprite.SetToIcon(LootableChest.ICON_CHEST_LOCKED);
                }
                else
                {
                    elemTargetInfoIcon.m_Sprite.SetToIcon(LootableChest.ICON_CHEST_UNLOCKED);
                }
            }
            else if(player.targetInfo.isTriggeredEffect())
            {
                if(player.targetInfo.triggeredEffect.hasDuration)
                {
                    // Remaining seconds are truncated and then increased by one, so 2.3 shows 3
                    // and exactly 2.0 also shows 3.
                    int time = (int) player.targetInfo.triggeredEffect.timeRemaining + 1;
                    elemTargetInfoIcon.m_Sprite.SetToIcon(GuiMgr.ICON_EMPTY);
                    elemTargetLevel.SetSpriteTextToNumber(time, Color.yellow);
                }
                else
                {
                    elemTargetInfoIcon.m_Sprite.SetToIcon(LootableChest.ICON_CHEST_TRAPPED);
                }
            }
            else
            {
                elemTargetInfoIcon.m_Sprite.SetToIcon(GuiMgr.ICON_EMPTY);
            }
        }
    }
    
    /// <summary>
    /// Sets up the target panel for a new target. It shows or hides the health bar, places the
    /// hilight, writes the level and the name (with lock and trap notes for objects), then runs the
    /// per-frame update once and refreshes the buttons and bars.
    /// </summary>
    public void onTarget(GameObject obj)
    {
        objTarget = obj;
        TargetInfo targetInfo = player.targetInfo;
        string s = targetInfo.targetName;
        
        if(targetInfo.isNPC())
        {
            elemTargetHealthBg.Show();
            elemTargetHealth.Show();
			elemTargetLevelBg.Show();
            elemTargetHealthOverlay.Show();

            objNpcHilight.transform.parent = obj.transform;
            objNpcHilight.transform.localPosition = Vector3.zero;
            objTargetHilight.transform.parent = null;
			
			// Colour shows the level gap. For a level-10 player, a level-13 target is red, a
			// level-7 target green, and levels 8 to 12 yellow.
			if(targetInfo.actor.level - player.level > 2)
			{
				elemTargetLevel.SetSpriteTextToNumber(targetInfo.actor.level, Color.red);
			}
			else if(player.level - targetInfo.actor.level > 2)
			{
				elemTargetLevel.SetSpriteTextToNumber(targetInfo.actor.level, Color.green);
			}
			else
			{
				elemTargetLevel.SetSpriteTextToNumber(targetInfo.actor.level, Color.yellow);
			}
			
			float extraX = 0;
			// Single-digit levels are drawn 25 units from the right edge instead of 30.
			if(targetInfo.actor.level < 10)
			{
				extraX = -5;
			}
			
			elemTargetLevel.SetSpriteTextScreenPos(new Vector2(GuiMgr.SCREEN_WIDTH - GuiMgr.getPixelSpacing(30 + extraX), STATUS_BAR_NPC_HEALTH_BOTTOM - GuiMgr.getPixelSpacing(4f)));
			elemTargetInfoIcon.m_Sprite.SetToIcon(GuiMgr.ICON_EMPTY);
        }
        else
        {
            elemTargetHealthBg.Hide();
            elemTargetHealth.Hide();
			elemTargetLevelBg.Show();
            elemTargetHealthOverlay.Hide();
			
            if(targetInfo.isZoneEntrance())
            {
				// Zone entrances get a world position: the object's origin raised 1 unit and moved
				// 1.5 units along its forward direction.
				objTargetHilight.transform.position = obj.transform.position;
				Vector3 pushUp = new Vector3(0, 1, 0);
				pushUp += (obj.transform.forward * 1.5f);
				objTargetHilight.transform.position += pushUp;
            }
			else if (targetInfo.isRidable())
			{
				// Ridable targets carry the hilight 1.3 units up, plus the horse's own model
				// offset.
				objTargetHilight.transform.parent = obj.transform;
				Vector3 localPos = new Vector3(0f, 1.3f, 0f);
				localPos += targetInfo.ridableHorse.modelOffset;
				objTargetHilight.transform.localPosition = localPos;
				objTargetHilight.transform.rotation = Quaternion.Euler(0, 0, 0);
			}
            else
            {
                objTargetHilight.transform.parent = obj.transform;
				Vector3 localPos = new Vector3(0f, 1.3f, 0f);
				objTargetHilight.transform.localPosition = localPos;
                objTargetHilight.transform.rotation = Quaternion.Euler(0, 0, 0);
            }
			
            // Read after the placement above, so the bob in updateTargetInfo oscillates around the
            // spot chosen for this target.
            targetSpriteLocalBasePos = objTargetHilight.transform.localPosition;
            
            objNpcHilight.transform.parent = null;
            
            // Lock and trap notes are appended on new lines, e.g. "Chest\nLock: 3\nTrapped!".
            int lockLevel = targetInfo.getLockLevel();
            if(lockLevel > 0)
            {
                s = s + "\nLock: " + (lockLevel);
            }
            
            int disarmLevel = targetInfo.getDisarmLevel();
            if(disarmLevel > 0)
            {
                s = s + "\nTrapped!";
            }

            if(targetInfo.isTriggeredEffect())
            {
                elemTargetLevel.SetSpriteTextScreenPos(new Vector2(GuiMgr.SCREEN_WIDTH - 28f, STATUS_BAR_NPC_HEALTH_BOTTOM - 6f));
            }
        }

        elemTargetName.m_Text.text = s;
        elemTargetNameBg.m_Text.text = s;
        elemTargetNameBg.Show();
        elemTargetName.Show();
        
        updateTargetInfo();
        updateDefaultAction();
        updatePlayerStatus();
    }

    /// <summary>
    /// A dead NPC changes what the default button can do; the loot action becomes available on a
    /// later tick (see updateDefaultAction).
    /// </summary>
    public void onNpcDeath(GameObject obj)
    {
        updateDefaultAction();
    }
    
    /// <summary>
    /// Hides the HUD group and shows the system overlay.
    /// </summary>
    public void onPlayerDeath()
    {
        guiMgr.getGroup(GROUP_ID).Hide();
        guiMgr.getGroup(GuiOverlaySystem.GROUP_ID).Show();
    }
    
	/// <summary>
	/// Picks the default-action and defend buttons' actions. Riding gives dismount; no target
	/// clears both. A living enemy gives attack and defend, and a non-hostile NPC gives talk unless
	/// it is aggro. Activatable objects give activate. Any other target falls through every branch
	/// and leaves both buttons as they were.
	/// </summary>
	private void updateDefaultAction()
	{
        // mount/dismount
        if(player.moveState == ActorBase.STATE_RIDING)
        {
            elemDefaultAction.playerAction.SetData(PlayerAction.PLAYER_ACTION_DISMOUNT);
            elemDefend.playerAction.ClearData(GuiMgr.ICON_EMPTY);
        }
        else if(player.targetInfo == null)
        {
            elemDefaultAction.playerAction.ClearData(GuiMgr.ICON_EMPTY);
            elemDefend.playerAction.ClearData(GuiMgr.ICON_EMPTY);
        }
        else if(player.targetInfo.isNPC())
        {
            if(player.targetInfo.actorNpc.isDead)
            {
                // Loot is offered only once the game tick has moved past the tick of death, so on
                // the tick the NPC dies the button is blank.
                if(player.targetInfo.actorNpc.tickDied != StateMgr.instance.gameTick)
                {
                    elemDefaultAction.playerAction.SetData(PlayerAction.PLAYER_ACTION_LOOT);
                }
                else
                {
                    elemDefaultAction.playerAction.ClearData(GuiMgr.ICON_EMPTY);
                }
                
                elemDefend.playerAction.ClearData(GuiMgr.ICON_EMPTY);
            }
            else if(player.isTargetEnemy)
            {
                elemDefaultAction.playerAction.SetData(PlayerAction.PLAYER_ACTION_ATTACK);
                elemDefend.playerAction.SetData(PlayerAction.PLAYER_ACTION_DEFEND);
            }
            else
            {
                if(player.targetInfo.actorNpc.isAggro)
                {
                    elemDefaultAction.playerAction.ClearData(GuiMgr.ICON_EMPTY);
                }
                else
                {
                    elemDefaultAction.playerAction.SetData(PlayerAction.PLAYER_ACTION_TALK);
                }
                
                elemDefend.playerAction.ClearData(GuiMgr.ICON_EMPTY);
            }
        }
        else if (player.targetInfo.isActivatable())
        {
            elemDefaultAction.playerAction.SetData(PlayerAction.PLAYER_ACTION_ACTIVATE);
            elemDefend.playerAction.ClearData(GuiMgr.ICON_EMPTY);
        }
    }
    
    /// <summary>
    /// Resizes the three player bars and fills the effect icons only while the HUD group is
    /// visible. The state of the default, defend and link buttons is refreshed either way.
    /// </summary>
    public void updatePlayerStatus()
    {
        if(group.isHidden == false)
        {
            float hp = player.getHealthPercentage();
            elemHealth.SetPosition2D(STATUS_BAR_PLAYER_LEFT,
                                     STATUS_BAR_PLAYER_HEALTH_BOTTOM,
                                     GuiMgr.getPixelSpacing(hp),
                                     STATUS_BAR_HEIGHT);

            hp = player.getManaPercentage();
            elemMana.SetPosition2D(STATUS_BAR_PLAYER_LEFT,
                                   STATUS_BAR_PLAYER_MANA_BOTTOM,
                                   GuiMgr.getPixelSpacing(hp),
                                   STATUS_BAR_HEIGHT);
            
            hp = player.getNextLevelPercent();
            elemXP.SetPosition2D(STATUS_BAR_PLAYER_LEFT,
                                 STATUS_BAR_PLAYER_XP_BOTTOM,
                                 GuiMgr.getPixelSpacing(hp),
                                 STATUS_BAR_HEIGHT);
                                        
            // status description icons
            int idx = 0;
            // Same slot rule as the target effects: passive stacks advance idx without drawing,
            // and the loop below empties the rest.
            for(int i = ActorBase.FIRST_ABILITY_STACK; i < ActorBase.LAST_ABILITY_STACK_UPDATE; i++)
            {
                if(player.effectGroup[i].hasEffects)
                {
                    if(player.effectGroup[i].srcAbility.isPassive() == false
                        && idx < MAX_ACTIVE_SPRITES)
                    {
                        elemActiveAbilities[idx].m_Sprite.SetToIcon(player.effectGroup[i].srcAbility.iconId);
                    }
                    
                    idx++;
                }
            }
    
            for(int i = idx; i < MAX_ACTIVE_SPRITES; i++)
            {
                elemActiveAbilities[i].m_Sprite.SetToIcon(GuiMgr.ICON_EMPTY);
            }
        }
        
        updatePlayerActionStatus(elemDefaultAction);
        updatePlayerActionStatus(elemDefend);

        for(int i = PLAYER_ACTION_LINK_FIRST; i < PLAYER_ACTION_LINK_LAST; i++)
        {
            updatePlayerActionStatus(elemActionLink[i]);
        }
    }
    
    /// <summary>
    /// Binds visible slot i to player.actionLinks[offset + i], so with offset 5 slot 0 shows action
    /// 5 and slot 4 shows action 9. The player's list must therefore hold at least offset +
    /// PLAYER_ACTION_LINK_LAST entries. With ten slots visible the offset is forced to 0 and the
    /// page toggle is blanked.
    /// </summary>
    public void setCurrentActionLinkOffset(int offset)
    {
        currentActionLinkOffset = offset;
        
        if(PLAYER_ACTION_LINK_LAST == 10)
        {
            currentActionLinkOffset = 0;
        }
        
        for(int i = PLAYER_ACTION_LINK_FIRST; i < PLAYER_ACTION_LINK_LAST; i++)
        {
            elemActionLink[i].playerAction = player.actionLinks[currentActionLinkOffset + i];
        }
        
        if(currentActionLinkOffset == 5)
        {
            elemToggleActionLinkPage.m_Sprite.SetToIcon(176);
        }
        else
        {
            elemToggleActionLinkPage.m_Sprite.SetToIcon(175);
        }
        
        if(PLAYER_ACTION_LINK_LAST == 10)
        {
            elemToggleActionLinkPage.m_Sprite.SetToIcon(GuiMgr.ICON_EMPTY);
        }
    }
    
    /// <summary>
    /// Offset 0 goes to page 5, and any other value returns to 0. Icons, enabled state and
    /// quantities are then refreshed for the newly bound actions.
    /// </summary>
    public void toggleCurrentActionLinkOffset()
    {
        if(currentActionLinkOffset == 0)
        {
            setCurrentActionLinkOffset(5);
        }
        else
        {
            setCurrentActionLinkOffset(0);
        }
        
        updatePlayerStatus();
        updateVisiblePlayerActionQuantityText();
    }
    
    /// <summary>
    /// Mirrors the bound action onto its button: icon, disabled when the action is not enabled, and
    /// hilighted while it is active.
    /// </summary>
    public void updatePlayerActionStatus(GuiElement2D elemAction)
    {
        PlayerAction act = elemAction.playerAction;
        
        elemAction.m_Sprite.SetToIcon(act.iconId);
        elemAction.SetDisabled(!act.isEnabled());
        elemAction.SetHilighted(act.isActive());
    }
    
    public void updateVisiblePlayerActionQuantityText()
    {
        player.verifyActionLinks();

        for(int i = PLAYER_ACTION_LINK_FIRST; i < PLAYER_ACTION_LINK_LAST; i++)
        {
            updatePlayerActionQuantityText(elemActionLink[i]);
        }
    }
    
    /// <summary>
    /// Shows the quantity only when it exceeds 1, so a stack of one or none shows no number. The
    /// text element is chosen by the button's stored slot index.
    /// </summary>
    public void updatePlayerActionQuantityText(GuiElement2D elemAction)
    {
        PlayerAction act = elemAction.playerAction;

        int qty = act.getQuantityText();
        int actIdx = elemAction.m_UserDataInt;
        
        if(qty > 1)
        {
            elemActionLinkText[actIdx].SetSpriteTextToNumber(qty, Color.white);
        }
        else
        {
            elemActionLinkText[actIdx].ClearSpriteText();
        }
    }
    
    /// <summary>
    /// Zero damage shows nothing. In third-person views the number starts 1.2 to 2 units above the
    /// actor, projected to the screen; in first person it starts at a fixed spot just left of
    /// centre. Each number then gets the next horizontal offset and rises 120 units. Negative
    /// amounts are light red on player-controlled actors and yellow on others; positive amounts are
    /// green.
    /// </summary>
    public void notifyDamage(ActorBase actor, int damage, bool showBonus)
    {
        if(damage == 0)
        {
            return;
        }

        GuiElement2D gui = getNextDamageText();
        
        Vector2 pos;
        if(PlayerOptions.camStyle != PlayerOptions.CAM_STYLE_FIRST)
        {
            Vector3 pos3d = actor.myTransform.position;
            pos3d.y = pos3d.y + 1;
            pos3d.y = pos3d.y + Random.Range(0.2f, 1.0f);
            // The projected point's depth is dropped when assigned to a Vector2.
            pos = Camera.main.WorldToScreenPoint(pos3d);
        }
        else
        {
            pos.x = (GuiMgr.SCREEN_CENTER.x - GuiMgr.getPixelSpacing(20f));
            pos.y = GuiMgr.getPixelSpacing(100f);
        }
            
        pos.x += getNextDamageTextOffset();
        
        Vector2 destination = pos;
        destination.y += GuiMgr.getPixelSpacing(120f);
        
        int amount = damage;
        if(amount < 0)
        {
            if(actor.getExternalTargetInfo().isPlayerControlled())
            {
                gui.SetSpriteTextToNumber(amount, lightRed, true);
            }
            else
            {
                gui.SetSpriteTextToNumber(amount, Color.yellow, true);
            }
        }
        else
        {
            gui.SetSpriteTextToNumber(amount, Color.green, true);
        }

        gui.InitAnimation(pos, destination, 0.8f, 0f, 1.5f, true, showBonus);
    }
	
	/// <summary>
	/// Floats cyan XP text from half a unit to the player's right, 1 unit up, shifted 25 screen
	/// units left.
	/// </summary>
	public void notifyPlayerXP(int amount)
	{
		GuiElement2D gui = getNextDamageText();
        
		Vector3 pos3d = player.myTransform.position;
		pos3d.y = pos3d.y + 1;
		pos3d = pos3d + player.myTransform.right * 0.5f;
		Vector2 pos = Camera.main.WorldToScreenPoint(pos3d);
        pos.x -= 25;
		
		Vector2 destination = pos;
        destination.y += GuiMgr.getPixelSpacing(120f);
        
		gui.SetSpriteTextToNumberWithMsg(amount, true, StatusMsg.STATUS_XP.offset, StatusMsg.STATUS_XP.span, Color.cyan);

		gui.InitAnimation(pos, destination, 0.7f, 0f, 2f, true, false);
	}
	
	public void notifyStatus(ActorBase actor, StatusMsg status)
	{
		notifyStatus(actor, status, false);
	}
	
	/// <summary>
	/// Picks the colour from whose side the actor is on: cyan for player-controlled actors, red for
	/// the rest.
	/// </summary>
	public void notifyStatus(ActorBase actor, StatusMsg status, bool showBonus)
	{
        if(actor.getExternalTargetInfo().isPlayerControlled())
		{
			notifyStatus(actor, status, showBonus, Color.cyan);
		}
		else
		{
			notifyStatus(actor, status, showBonus, Color.red);
		}
	}
	
	/// <summary>
	/// Status text starts 1 unit above the actor, plus a random 0.1 to 1.5 units outside
	/// first-person view, and rises 120 units.
	/// </summary>
	public void notifyStatus(ActorBase actor, StatusMsg status, bool showBonus, Color c)
	{
		GuiElement2D gui = getNextDamageText();
        
		Vector3 pos3d = actor.myTransform.position;
		pos3d.y = pos3d.y + 1;
        if(PlayerOptions.camStyle != PlayerOptions.CAM_STYLE_FIRST)
        {
            pos3d.y = pos3d.y + Random.Range(0.1f, 1.5f);
        }
        Vector2 pos = Camera.main.WorldToScreenPoint(pos3d);
		
		Vector2 destination = pos;
        destination.y += GuiMgr.getPixelSpacing(120f);
        
		if(actor.getExternalTargetInfo().isPlayerControlled())
		{
			gui.SetSpriteTextToMsg(status.offset, status.span, c);
		}
		else
		{
			gui.SetSpriteTextToMsg(status.offset, status.span, c);
		}

		gui.InitAnimation(pos, destination, 0.7f, 0f, 1.5f, true, showBonus);
	}
    
    /// <summary>
    /// Shows the level-up message in white above the player, nudged slightly right outside
    /// first-person view.
    /// </summary>
    public void notifyLevelUp()
    {
		GuiElement2D gui = getNextDamageText();
        
		Vector3 pos3d = player.myTransform.position;
		pos3d.y = pos3d.y + 1;
        if(PlayerOptions.camStyle != PlayerOptions.CAM_STYLE_FIRST)
        {
		    pos3d = pos3d + player.myTransform.right * 0.2f;
        }
        
        Vector2 pos = Camera.main.WorldToScreenPoint(pos3d);
		
		Vector2 destination = pos;
        destination.y += GuiMgr.getPixelSpacing(120f);
        
		gui.SetSpriteTextToMsg(StatusMsg.STATUS_LEVEL_UP.offset, StatusMsg.STATUS_LEVEL_UP.span, Color.white);

		gui.InitAnimation(pos, destination, 0.7f, 0f, 2.5f, true, true);
    }
    
    /// <summary>
    /// Hands out pool elements in a fixed cycle. With nextDamageText at 7 it returns element 7 and
    /// wraps the counter to 0, so the ninth request reuses whatever the first was showing.
    /// </summary>
    private GuiElement2D getNextDamageText()
    {
        int idx = nextDamageText;
        nextDamageText++;
        
        if(nextDamageText >= DAMAGE_TEXT_POOL_SIZE)
        {
            nextDamageText = 0;
        }
        
        return elemDamageText[idx];
    }
    
    /// <summary>
    /// Cycles through the eight offsets independently of the element pool, because only
    /// notifyDamage draws from it.
    /// </summary>
    private int getNextDamageTextOffset()
    {
        int idx = nextDamageTextOffset;
        nextDamageTextOffset++;
        
        if(nextDamageTextOffset >= DAMAGE_TEXT_POOL_SIZE)
        {
            nextDamageTextOffset = 0;
        }
        
        return elemDamageTextOffset[idx];
    }

    /// <summary>
    /// Each call instantiates a fresh title object from the prefab loaded in Awake, reached through
    /// StateMgr's HUD reference.
    /// </summary>
    public static void createOverlayMessage(string msg)
    {
        GameObject obj = Instantiate(StateMgr.instance.getGuiOverlayGame().areaTitlePrefab, Vector3.zero, Quaternion.identity) as GameObject;
        OverlayAreaTitle title = (OverlayAreaTitle) obj.GetComponent(typeof(OverlayAreaTitle));
        title.setText(msg);
    }

    public static void createOverlayMessage(string msg, float y)
    {
        GameObject obj = Instantiate(StateMgr.instance.getGuiOverlayGame().areaTitlePrefab, Vector3.zero, Quaternion.identity) as GameObject;
        OverlayAreaTitle title = (OverlayAreaTitle) obj.GetComponent(typeof(OverlayAreaTitle));
        title.setText(msg);
        // Passes 0.5 as the first position argument and the caller's y as the second.
        title.setPosition(0.5f, y);
    }
    
    /// <summary>
    /// The tutorial id is set before the tutorial group is shown.
    /// </summary>
    public void showTutorial(string tutorialId)
    {
		guiTutorial.setTutorialId(tutorialId);
		guiMgr.ShowGroup(GuiTutorial.GROUP_ID);
    }

    public void showTutorial(string tutorialId, Vector2 hilightPos)
    {
		guiTutorial.setTutorialId(tutorialId, hilightPos);
		guiMgr.ShowGroup(GuiTutorial.GROUP_ID);
    }
    
    /// <summary>
    /// Setting cutSceneActive switches Update to its reduced cut-scene path. Any action in progress
    /// is cancelled and the HUD group is hidden.
    /// </summary>
    public void startCutScene()
    {
        StateMgr.instance.cutSceneActive = true;
        guiProgress.CancelProgress();
        guiMgr.getGroup(GROUP_ID).Hide();
		player.modelMgr.updateHeadAndHairVisibility(true);
    }
    
    /// <summary>
    /// Shows the HUD group through ShowOnlyGroup, clears the cut-scene flag and resets the player's
    /// head and hair visibility.
    /// </summary>
    public void endCutScene()
    {
        guiMgr.ShowOnlyGroup(GROUP_ID);
        StateMgr.instance.cutSceneActive = false;
		player.modelMgr.updateHeadAndHairVisibility(false);
    }

    private static Color darkGrey = new Color(0.2f, 0.2f, 0.2f);
    /// <summary>
    /// Fades the element's sprite from white to dark grey and back, forever. t rises by 0.03 each
    /// frame, so each half takes about 34 steps, counted in frames rather than time. The last step
    /// of each half does not yield, so the next half starts in the same frame. The loop never ends
    /// on its own; updatePulses stops it with StopAllCoroutines. Text, if present, is turned yellow
    /// at the start and is not reset here.
    /// </summary>
    public IEnumerator pulseGuiElement(GuiElement2D elem)
    {
        bool done = false;
        float timeStart = Time.time;
        float timeDelta = 0.03f;
        float t = 0;
        
        if(elem.m_Text != null)
        {
            elem.m_Text.material.color = Color.yellow;
        }
        
        while(true)
        {
            t = 0;
            while(t < 1f)
            {
                t += timeDelta;
                elem.m_Sprite.SetColor(Color.Lerp(Color.white, darkGrey, t));
                if(t >= 1f)
                {
                    done = true;
                }
                else
                {
                    yield return null;
                }
            }
            
            t = 0;
            while(t < 1f)
            {
                t += timeDelta;
                elem.m_Sprite.SetColor(Color.Lerp(darkGrey, Color.white, t));
                if(t >= 1f)
                {
                    done = true;
                }
                else
                {
                    yield return null;
                }
            }
        }
    }
}
