/*
 * Central GUI manager. At startup it reads the screen size, sorts it into one of a few known
 * resolutions and derives a scale factor, getPixelSpacing, that every layout helper uses to map a
 * 480x320 design onto the real screen. PreLoadGame wires up the layered sprite managers and text
 * prefabs. Update then lazily creates press sprites, dialogs and the text overlay, and each frame
 * steps animations and per-frame handlers. Factory methods build GuiElement2D buttons, labels and
 * sprites and register them in named groups kept in htGroup. Touches flow through
 * ProcessUITouchStarted, Continued and Finished, which hit-test visible groups, honour a modal
 * group, pulse pressed elements and fire their handlers.
 */
using System.Collections; 
using System.Collections.Generic;
using UnityEngine;

public partial class GuiMgr : MonoBehaviour
{
	/// <summary>
	/// Resolution class chosen by configure. It starts at 0, the same value as GUI_MODE_800X480,
	/// until configure runs.
	/// </summary>
	public static int guiMode; 
	/// <summary>
	/// Mode ids compared in configure, useLargeScreen and getPixelSpacing. 1024x600 and 1280x800
	/// have no fixed scale and fall through to the large-screen and width checks there; every
	/// unlisted size becomes GUI_MODE_UNKNOWN.
	/// </summary>
	public static int GUI_MODE_800X480 = 0; 
	public static int GUI_MODE_854X480 = 1; 
	public static int GUI_MODE_960X540 = 2; 
	public static int GUI_MODE_1280X720 = 3; 
	public static int GUI_MODE_1024X600 = 4; 
	public static int GUI_MODE_1280X800 = 5;
	public static int GUI_MODE_UNKNOWN = 10;
	/// <summary>
	/// Gate read by useLargeScreen: the large-screen layout is only chosen while this is true.
	/// </summary>
	private static bool useLargeScreenGui = true;
	
	/// <summary>
	/// Screen size in pixels, 480x320 only until configure overwrites it with the device size. The
	/// derived points below are computed from these defaults when the class loads and recomputed by
	/// configure.
	/// </summary>
	public static int SCREEN_WIDTH = 480; 
	public static int SCREEN_HEIGHT = 320;
	public static Vector2 SCREEN_CENTER  = new Vector2(SCREEN_WIDTH / 2f, SCREEN_HEIGHT / 2f);

	/// <summary>
	/// Upper left corner (0, SCREEN_HEIGHT), since y grows upward here. It stays zero until
	/// configure runs.
	/// </summary>
	public static Vector2 SCREEN_UL;

	/// <summary>
	/// Dividing by 1.25 puts this at 80% of the height, e.g. 256 on the default 320.
	/// </summary>
	public static Vector2 SCREEN_CENTER_TOP = new Vector2(SCREEN_WIDTH / 2f, SCREEN_HEIGHT / 1.25f);
	/// <summary>
	/// A quarter of the height up; zero until configure sets it.
	/// </summary>
	public static Vector2 SCREEN_CENTER_BOTTOM;
	public static Vector2 SCREEN_CENTER_TOP_LEFT = new Vector2(SCREEN_WIDTH / 3f, SCREEN_HEIGHT / 1.25f);

	/// <summary>
	/// Icon ids passed to SpriteManager.AddSpriteIcon. ICON_EMPTY is also the default group icon
	/// and marks placeholder buttons that ProcessUITouchStarted passes over outside modal dialogs.
	/// </summary>
	public static int ICON_BACKGROUND = 179;
	public static int ICON_EMPTY = 180;
	public static int ICON_EMPTY_BUTTON = 120;
	
	/// <summary>
	/// Button shapes for CreateSpriteLabelButton, each mapped there to its own drawn size and
	/// source region.
	/// </summary>
	public static int BUTTON_SMALL = 0;
	public static int BUTTON_LARGE = 1;
	public static int BUTTON_LONG = 2;
	public static int BUTTON_MEDIUM = 3;
	public static int BUTTON_MEDIUM_LARGE = 4;
	
	public static float BUTTON_SCALE_FACTOR = 1.0f;
	/// <summary>
	/// Character size used to place button text; configure rescales it, e.g. to 15x24 at 800x480.
	/// </summary>
	public static float CHAR_WIDTH = 10;
	public static float CHAR_HEIGHT = 16;
	
	/// <summary>
	/// Layer ids for getSpriteManager. Any other value, SPRITE_LAYER_DEFAULT included, maps to the
	/// tab manager.
	/// </summary>
	public static int SPRITE_LAYER_GAME = 0;
	public static int SPRITE_LAYER_DEFAULT = 1;
	public static int SPRITE_LAYER_TOP = 2;
	public static int SPRITE_LAYER_BACKGROUND = 3;
	public static int SPRITE_LAYER_BACKGROUND2 = 4;
	public static int SPRITE_LAYER_BACKGROUND_LARGE = 5;
	
	/// <summary>
	/// Thickness in layout units for bars made by CreateGuiBar's orientation overload, scaled later
	/// like every other bar dimension.
	/// </summary>
	public static float GUI_BAR_WIDTH = 4;
	
	/// <summary>
	/// Rectangle kinds for getRect; any other value, 0 included, yields the full screen.
	/// </summary>
	public static int RECT_LARGE_LEFT = 1;
	public static int RECT_UPPER_LEFT = 2;
	public static int RECT_CENTER_LEFT = 3;
	public static int RECT_CENTER_STANDARD = 4;
	public static int RECT_LOWER_LEFT = 5;
	
	/// <summary>
	/// Indices for getTextPrefab; unknown values fall back to the lower-left prefab.
	/// </summary>
	public static int TEXT_PREFAB_LOWER_LEFT = 0;
	public static int TEXT_PREFAB_UPPER_LEFT = 1;
	public static int TEXT_PREFAB_UPPER_RIGHT = 2;
	public static int TEXT_PREFAB_UPPER_RIGHT_BLACK = 3;
	public static int TEXT_PREFAB_CENTER = 4;
	public static int TEXT_PREFAB_CENTER_BLACK = 5;
	public static int TEXT_PREFAB_UPPER_LEFT_SMALL = 6;
	
	// static instance
	public static GuiMgr instance;
	
	// Reference to sprite management script
	private SpriteManager spriteManagerGame;
	/// <summary>
	/// Set up in PreLoadGame from named scene objects. spriteManagerBackgroundLarge stays null
	/// unless useLargeScreen held at that time.
	/// </summary>
	private SpriteManager spriteManagerTab;
	private SpriteManager spriteManagerBackground;
	private SpriteManager spriteManagerBackground2;
	private SpriteManager spriteManagerBackgroundLarge;
	private SpriteManager spriteManagerTop;
	/// <summary>
	/// Timed text overlay created on the first Update; Update counts down its timeToShow and hides
	/// it.
	/// </summary>
	public TextOverlay textOverlayTab;
	
	/// <summary>
	/// Loaded from the resolution-specific folder by initGuiTextPrefabs; null until then.
	/// </summary>
	private GameObject textPrefab;
	private GameObject textPrefabUpperLeft;
	private GameObject textPrefabUpperLeftSmall;
	private GameObject textPrefabUpperRight;
	private GameObject textPrefabUpperRightBlack;
	private GameObject textPrefabCenter;
	private GameObject textPrefabCenterBlack;


	/// <summary>
	/// Played when a button fires, unless the element sets noSound.
	/// </summary>
	public AudioClip soundButtonClick;
	/// <summary>
	/// Position of the latest touch start, recorded before any hit test.
	/// </summary>
	public Vector2 lastTouchStartPos;
	
	// All of our groups
	protected Dictionary<string, GuiElementGroup> htGroup;
	/// <summary>
	/// The showPress element currently pulsing. Its handler fires on touch finish only if the
	/// finger is still inside it.
	/// </summary>
	protected GuiElement2D elemPressed;

	/// <summary>
	/// Hidden press sprites made on the first Update and hidden again after every touch finish.
	/// </summary>
	protected Sprite spritePressSmall;
	protected Sprite spritePressLarge;
	protected Sprite spritePressSmallGame;
	
	// All animating elements
	public List<GuiElement2D> animateList;
	/// <summary>
	/// Handlers whose onUpdate runs each frame until it returns false.
	/// </summary>
	public List<GuiHandler> updateList;
	/// <summary>
	/// Scratch list for entries to drop after iterating animateList or updateList, since removing
	/// during foreach would throw. Both passes share it and clear it afterwards.
	/// </summary>
	protected ArrayList listToRemove;
	
	/// <summary>
	/// Group hit-tested before all others on touch start.
	/// </summary>
	public GuiElementGroup primaryGroup;
	/// <summary>
	/// While isModalActive is set, only this group's buttons receive touches.
	/// </summary>
	public GuiElementGroup modalGroup = null;
	public bool isModalActive;
	public GuiHandler modalCloseHandler;
	
	public GuiDialogConfirm guiConfirm;
	public GuiDialogConfirm guiConfirmGame;
	public GuiDialogConfirmCut guiConfirmCut;
	
	private Camera camDefault;
	private Camera camTop;
	private AudioSource audioSrc;
	
	private Vector2 startSize;
	
	/// <summary>
	/// True when the screen matches the size in either orientation, e.g. a 480x800 portrait screen
	/// matches checkRez(800, 480).
	/// </summary>
	protected static bool checkRez(int dim1, int dim2) {
		if ((SCREEN_WIDTH == dim1) && (SCREEN_HEIGHT == dim2)) {
			return true;
		} else if ((SCREEN_WIDTH == dim2) && (SCREEN_HEIGHT == dim1)) {
			return true; 
		}
		return false;
	}
	
	/// <summary>
	/// Must run before any layout math. It sets the screen size, then guiMode, then the derived
	/// points, and the character size last, because useLargeScreen and getPixelSpacing read guiMode
	/// and SCREEN_WIDTH.
	/// </summary>
	public static void configure() {
		// On Android the size comes from DisplayMetricsAndroid instead of Screen.
		if (Application.platform == RuntimePlatform.Android) { 
			SCREEN_WIDTH = DisplayMetricsAndroid.WidthPixels;
			SCREEN_HEIGHT = DisplayMetricsAndroid.HeightPixels;
		} else { 
			SCREEN_WIDTH = Screen.width;
			SCREEN_HEIGHT = Screen.height;
		}
 
		// Maps the size to a mode id. Anything unlisted, e.g. 1920x1080, becomes GUI_MODE_UNKNOWN
		// and is handled by the width checks in getPixelSpacing.
		if (checkRez(1024, 600)) {  
		    guiMode = GUI_MODE_1024X600; 
		} else if (checkRez(800, 480)) { 
		    guiMode = GUI_MODE_800X480; 
		} else if (checkRez(854, 480)) { 
		    guiMode = GUI_MODE_854X480; 
		} else if (checkRez(960, 540)) { 
		    guiMode = GUI_MODE_960X540; 
		} else if (checkRez(1280, 720)) { 
		    guiMode = GUI_MODE_1280X720; 
		} else if (checkRez(1280, 800)) { 
		    guiMode = GUI_MODE_1280X800; 
		} else { 
		    guiMode = GUI_MODE_UNKNOWN; 
		} 
		
		SCREEN_CENTER  = new Vector2(SCREEN_WIDTH / 2f, SCREEN_HEIGHT / 2f);
		SCREEN_CENTER_TOP = new Vector2(SCREEN_WIDTH / 2f, SCREEN_HEIGHT / 1.25f);
		SCREEN_CENTER_BOTTOM = new Vector2(SCREEN_WIDTH / 2f, SCREEN_HEIGHT / 4f);
		SCREEN_CENTER_TOP_LEFT = new Vector2(SCREEN_WIDTH / 3f, SCREEN_HEIGHT / 1.25f);
		SCREEN_UL  = new Vector2(0, SCREEN_HEIGHT);
		
		// The four fixed modes take 10x16 scaled by their factor, e.g. 15x24 at 1.5. Large screens
		// use 12.5x20 unscaled. Other screens at least 1024 wide get 10x16 through
		// getPixelSpacing, and smaller unknown screens keep the current values.
		if (guiMode == GUI_MODE_800X480) {
		    CHAR_WIDTH = getPixelSpacing(10);
		    CHAR_HEIGHT = getPixelSpacing(16);
		} else if (guiMode == GUI_MODE_854X480) {
		    CHAR_WIDTH = getPixelSpacing(10);
		    CHAR_HEIGHT = getPixelSpacing(16);
		} else if (guiMode == GUI_MODE_960X540) {
		    CHAR_WIDTH = getPixelSpacing(10);
		    CHAR_HEIGHT = getPixelSpacing(16);
		} else if (guiMode == GUI_MODE_1280X720) {
		    CHAR_WIDTH = getPixelSpacing(10);
		    CHAR_HEIGHT = getPixelSpacing(16);
		} else if (useLargeScreen()) {
		    CHAR_WIDTH = 12.5f;
		    CHAR_HEIGHT = 20;
		} else if (SCREEN_WIDTH >= 1024) {
		    CHAR_WIDTH = getPixelSpacing(10);
		    CHAR_HEIGHT = getPixelSpacing(16);
		}

	}
	
	/// <summary>
	/// Icons are 50 layout units square, e.g. 75 pixels at 800x480 or 100 at 1280x720.
	/// </summary>
	public static float getIconSize() {
	    return getPixelSpacing(50f);
	}
	
	public static float getIconHalfSize() {
	    return getIconSize() / 2f;
	}
	
	/// <summary>
	/// Maps 0..1 fractions of the screen to pixels, e.g. (0.5, 0.25) on 800x480 gives (400, 120).
	/// </summary>
	public static Vector2 getScreenRelative(Vector2 relVec) {
	    return new Vector2(relVec.x * SCREEN_WIDTH, relVec.y * SCREEN_HEIGHT);
	}
	
	public static float getScreenRelativeX(float relX) {
	    return relX * SCREEN_WIDTH;
	}
	
	public static float getScreenRelativeY(float relY) {
	    return relY * SCREEN_HEIGHT;
	}
	
	/// <summary>
	/// Packs the universal rect as RectLL(left, bottom, width, height); the second pair holds the
	/// size, not a corner.
	/// </summary>
	public static void getUniversalRect(out RectLL r) {
	    Vector2 boundsMin, boundsMax;
	    getUniversalRect(out boundsMin, out boundsMax);
	    r = new RectLL(boundsMin.x, boundsMin.y, boundsMax.x, boundsMax.y);
	}
	
	// The 480x320 layout area, scaled and centred on the screen: its lower left corner and its size.
	public static void getUniversalRect(out Vector2 pos, out Vector2 size) {
	    // e.g. at 800x480 the size is 720x480 and the centre is (400, 240), so the corner is (40,
	    // 0).
	    size = getPixelSpacing(new Vector2(480, 320));
	    pos = getCenteredRectPos(size);
	}
	
	/// <summary>
	/// Layout rects in pixels with the origin at the lower left. The 480x320 kinds are scaled by
	/// getPixelSpacing and pinned to the left edge at the top, middle or bottom. RECT_LARGE_LEFT
	/// takes the full height, and RECT_CENTER_STANDARD matches getUniversalRect.
	/// </summary>
	public static void getRect(out RectLL r, int rectType) {
	    if (rectType == RECT_LARGE_LEFT) {
	        r = new RectLL(0, 0, getPixelSpacing(480f), SCREEN_HEIGHT); 
	    } else if (rectType == RECT_UPPER_LEFT) {
	        // e.g. at 1280x720 the rect is 960x640, so its bottom sits at 720 - 640 = 80.
	        r = new RectLL(0, SCREEN_HEIGHT - getPixelSpacing(320f), getPixelSpacing(480f), getPixelSpacing(320f));
	    } else if (rectType == RECT_CENTER_LEFT) {
	        r = new RectLL(0, SCREEN_HEIGHT / 2f - getPixelSpacing(160f), getPixelSpacing(480f), getPixelSpacing(320f));
	    } else if (rectType == RECT_LOWER_LEFT) {
	        r = new RectLL(0, 0, getPixelSpacing(480f), getPixelSpacing(320f));
	    } else if (rectType == RECT_CENTER_STANDARD) {
	        Vector2 size = getPixelSpacing(new Vector2(480, 320));
	        Vector2 pos = getCenteredRectPos(size);
	        r = new RectLL(pos.x, pos.y, size.x, size.y);
	    } else {
	        r = new RectLL(0, 0, SCREEN_WIDTH, SCREEN_HEIGHT);
	    }
	}

	/// <summary>
	/// Lower left corner that centres a rect of this size. A rect larger than the screen gets a
	/// negative corner.
	/// </summary>
	public static Vector2 getCenteredRectPos(Vector2 size) {
	    Vector2 pos = GuiMgr.SCREEN_CENTER;
	    pos.x -= (size.x / 2);
	    pos.y -= (size.y / 2);
	    return pos;
	}

	/// <summary>
	/// 1024x600 is large whenever the flag is set. Other screens need a width of at least 1024,
	/// must not be 1280x720, and on Android need WidthPixels / XDPI of at least 5. Narrower screens
	/// are never large.
	/// </summary>
	public static bool useLargeScreen() {
		if (guiMode == GUI_MODE_1024X600) {
		    if (useLargeScreenGui) {
		        return true;
		    }
		} else if (SCREEN_WIDTH >= 1024) {
		    if (guiMode == GUI_MODE_1280X720) {
		        return false; 
		    }   
		    if (Application.platform == RuntimePlatform.Android) {
		        // e.g. WidthPixels 1280 with XDPI 320 gives 4, below 5, so that device stays on
		        // the normal layout.
		        float width = DisplayMetricsAndroid.WidthPixels / DisplayMetricsAndroid.XDPI;
		        if (width < 5) {
		            return false; 
		        }
		    }
		    if (useLargeScreenGui) {
		        return true;
		    }
		}
		return false; 
	}

	/// <summary>
	/// Scale factor from layout units to pixels: 1.5 for 800x480, 854x480 and 960x540, 2 for
	/// 1280x720, 1 for large screens, 2 for other screens wider than 1024, otherwise 1. A 1024-wide
	/// screen that is not large falls to the last branch and scales by 1, because this test is
	/// strictly greater.
	/// </summary>
	public static float getPixelSpacing(float spacing) {
	    if (guiMode == GUI_MODE_800X480) {
	        return spacing * 1.5f;
	    } else if (guiMode == GUI_MODE_854X480) {
	        return spacing * 1.5f;
	    } else if (guiMode == GUI_MODE_960X540) {
	        return spacing * 1.5f;
	    } else if (guiMode == GUI_MODE_1280X720) { 
	        return spacing * 2;
	    } else if (useLargeScreen()) { 
	        return spacing;  
	    } else if (SCREEN_WIDTH > 1024) { 
	        return spacing *2;
	    } else {
	        return spacing;    
	    }  
	} 

	/// <summary>
	/// Same table as the float overload, but truncated toward zero: 5 at 1.5 gives 7, not 8.
	/// </summary>
	public static int getPixelSpacing(int spacing) {
	    if (guiMode == GUI_MODE_800X480) {
	        return (int) (spacing * 1.5f);
	    } else if (guiMode == GUI_MODE_854X480) {
	        return (int) (spacing * 1.5f);
	    } else if (guiMode == GUI_MODE_960X540) {
	        return (int) (spacing * 1.5f);
	    } else if (guiMode == GUI_MODE_1280X720) { 
	        return (int) (spacing * 2);
	    } else if (useLargeScreen()) { 
	        return spacing;  
	    } else if (SCREEN_WIDTH > 1024) { 
	        return (int) (spacing *2);
	    } else {
	        return spacing;    
	    }  
	} 
	
	/// <summary>
	/// Scales each axis separately with the float overload.
	/// </summary>
	public static Vector2 getPixelSpacing(Vector2 spacing) {
	    return new Vector2(getPixelSpacing(spacing.x), getPixelSpacing(spacing.y));
	}
	
	/// <summary>
	/// Sets the singleton and empty collections, then runs configure so the static screen metrics
	/// are ready before PreLoadGame. The press sprites are cleared here and built on the first
	/// Update.
	/// </summary>
	void Awake() {
	  	instance = this;
	  	htGroup = new Dictionary<string, GuiElementGroup>();
		spritePressSmall = null;
		spritePressLarge = null;
	  	spritePressSmallGame = null;
				
	  	animateList = new List<GuiElement2D>();
	  	updateList = new List<GuiHandler>();
	  	listToRemove = new ArrayList();
	  	
	  	configure();
	}

	void Start() {
	}

	/// <summary>
	/// Text prefabs load first, since they depend only on the static mode. Each sprite manager is
	/// then found by scene object name and given the screen size. The game and tab managers share
	/// this object's camera, while the background and top managers use cameras on their own
	/// objects.
	/// </summary>
	public void PreLoadGame() {
		initGuiTextPrefabs();
		spriteManagerGame = (SpriteManager) GetComponent(typeof(SpriteManager));
		camDefault = (Camera) GetComponent(typeof(Camera));
		spriteManagerGame.Configure2D(camDefault, SCREEN_WIDTH, SCREEN_HEIGHT);

		GameObject gameObjTab = GameObject.Find("SpriteManagerTab");
		spriteManagerTab = (SpriteManager) gameObjTab.GetComponent(typeof(SpriteManager));
		spriteManagerTab.Configure2D(camDefault, SCREEN_WIDTH, SCREEN_HEIGHT);
		
		GameObject gameObjBackgroundTab = GameObject.Find("SpriteManagerTabBackground");
		spriteManagerBackground = (SpriteManager) gameObjBackgroundTab.GetComponent(typeof(SpriteManager));
	    Camera camBackground =  (Camera) spriteManagerBackground.GetComponent(typeof(Camera));   
	    spriteManagerBackground.Configure2D(camBackground, SCREEN_WIDTH, SCREEN_HEIGHT);
		
		GameObject gameObjBackground2Tab = GameObject.Find("SpriteManagerTabBackground2");
		spriteManagerBackground2 = (SpriteManager) gameObjBackground2Tab.GetComponent(typeof(SpriteManager));
	    Camera camBackground2 =  (Camera) spriteManagerBackground2.GetComponent(typeof(Camera));   
	    spriteManagerBackground2.Configure2D(camBackground2, SCREEN_WIDTH, SCREEN_HEIGHT);
		
		GameObject gameObjTopTab = GameObject.Find("SpriteManagerTop");
		spriteManagerTop = (SpriteManager) gameObjTopTab.GetComponent(typeof(SpriteManager));
		camTop = (Camera) spriteManagerTop.GetComponent(typeof(Camera));
		spriteManagerTop.Configure2D(camTop, SCREEN_WIDTH, SCREEN_HEIGHT);

		// The large background is only created on large screens. It is parented under the
		// background object at its origin and drawn with the background camera; otherwise
		// SPRITE_LAYER_BACKGROUND_LARGE maps to null.
		if (useLargeScreen()) { 
		    GameObject gameObjBackgroundLargeTab = Instantiate( Resources.Load("gui/SpriteManagerTabBackgroundLarge")) as GameObject;
		    gameObjBackgroundLargeTab.transform.parent = gameObjBackgroundTab.transform;
		    gameObjBackgroundLargeTab.transform.localPosition = Vector3.zero;
		    spriteManagerBackgroundLarge = (SpriteManager) gameObjBackgroundLargeTab.GetComponent(typeof(SpriteManager));
		    spriteManagerBackgroundLarge.Configure2D(camBackground, SCREEN_WIDTH, SCREEN_HEIGHT);  
		}

		// May be null; the first Update then falls back to the player's audio source.
		audioSrc = (AudioSource) GetComponent(typeof(AudioSource));
	  
	  	isModalActive = false;
	}
	void Update() {
	  // Runs once, on the first frame, because these sprites need the managers configured in
	  // PreLoadGame. The two confirm dialogs differ in group id, text layer and sprite layer: one
	  // draws on the top layer, the other on the game layer.
	  if (spritePressSmall == null) {
	    	spritePressSmall = getDefaultSpriteManager().AddSpriteIcon(146, Vector2.zero);
	    	spritePressSmall.hidden = true;
	    	
	    	spritePressLarge = getDefaultSpriteManager().AddSprite2D(Vector2.zero, Vector2.zero, new Vector2(350, 400), new Vector2(150, 50));
	    	spritePressLarge.hidden = true;
	    	
	    	spritePressSmallGame = getSpriteManager(SPRITE_LAYER_GAME).AddSpriteIcon(146, Vector2.zero);
	    	spritePressSmallGame.hidden = true;
	    	
	    	guiConfirm = new GuiDialogConfirm(this, GuiDialogConfirm.GROUP_ID, TagInfo.LAYER_GUI_TEXT_TOP, SPRITE_LAYER_TOP);
	    	guiConfirmGame = new GuiDialogConfirm(this, GuiDialogConfirm.GAME_GROUP_ID, TagInfo.LAYER_GUI_TEXT, SPRITE_LAYER_GAME);
	    	guiConfirmCut = new GuiDialogConfirmCut(this);
	    	
	    	if (audioSrc == null) {
	    		audioSrc = StateMgr.instance.player.audioSrc;
	    	}

			textOverlayTab = new TextOverlay(this, spriteManagerTop, TagInfo.LAYER_GUI_TEXT_TOP);
			textOverlayTab.Hide();
	    }
	    
		// Animations pause while time is frozen. Finished ones, whose Animate returns false, are
		// removed after the loop.
		if (Time.timeScale != 0) {
		    foreach (GuiElement2D elem in animateList) {
		    	if (!elem.animator.Animate()) {
		    		listToRemove.Add(elem);
		    	}
		    }
		    foreach (GuiElement2D elem in listToRemove) {
		    	animateList.Remove(elem);
		    }
		    listToRemove.Clear();
	 	}

	    // Update handlers run even while time is frozen; each one returning false is dropped.
	    foreach (GuiHandler handler in updateList) {
	        if (!handler.onUpdate()) {
	            listToRemove.Add(handler);
	        }
	    }
	    foreach (GuiHandler handler in listToRemove) {
	        updateList.Remove(handler);
	    }
	    listToRemove.Clear();	
	    
	    // Counts the overlay down by Time.fixedDeltaTime per frame and hides it once timeToShow
	    // reaches zero or below. A non-positive value means no countdown.
	    if (textOverlayTab.timeToShow > 0) {
	    	textOverlayTab.timeToShow -= Time.fixedDeltaTime;
	    	if (textOverlayTab.timeToShow <= 0) {
	    		textOverlayTab.Hide();
	    	}
	    }
	}
	
	public void addToUpdateList(GuiHandler handler) {
	    if (!updateList.Contains(handler)) {
	        updateList.Add(handler);
	    }
	}
	
	/// <summary>
	/// Makes the group the only touch target: ProcessUITouchStarted then tests just its buttons and
	/// swallows misses, and ProcessUITouchContinued ignores drags. The handler, which may be null,
	/// is notified by closeModalDialog.
	/// </summary>
	public void showModalDialog(GuiElementGroup group, GuiHandler modalCloseHandler) {
		isModalActive = true;
		modalGroup = group;
		this.modalCloseHandler = modalCloseHandler;
		modalGroup.Show();
	}
	
	/// <summary>
	/// Needs an open modal group. The state is cleared before the handler runs, so the handler can
	/// open another modal dialog without it being undone.
	/// </summary>
	public void closeModalDialog() {
		GuiHandler closeHandler = null;
		
		if (modalCloseHandler != null) {
			closeHandler = modalCloseHandler;	
		}
		
		modalGroup.Hide();
		modalGroup = null;
		modalCloseHandler = null;
		isModalActive = false;
		
		if (closeHandler != null) {
			closeHandler.onModalDialogClosed(modalGroup);
		}
	}
		
	public Camera getDefaultCamera() {
	    return camDefault;
	}
	
	public Camera getTopCamera() {
	    return camTop;
	}
	
	/// <summary>
	/// The default layer has no branch of its own in getSpriteManager, so this returns the tab
	/// manager.
	/// </summary>
	public SpriteManager getDefaultSpriteManager() {
	    return getSpriteManager(SPRITE_LAYER_DEFAULT);
	}
	
	public SpriteManager getSpriteManager(int spriteLayer) {
	    if (spriteLayer == SPRITE_LAYER_GAME) {
	        return spriteManagerGame;
	    } else if (spriteLayer == SPRITE_LAYER_TOP) {
	        return spriteManagerTop;  
	    } else if (spriteLayer == SPRITE_LAYER_BACKGROUND) {
	        return spriteManagerBackground;    
	    } else if (spriteLayer == SPRITE_LAYER_BACKGROUND2) {
	        return spriteManagerBackground2;  
	    } else if (spriteLayer == SPRITE_LAYER_BACKGROUND_LARGE) {
	        return spriteManagerBackgroundLarge;    
	    }
	    return spriteManagerTab;
	}
	
	/// <summary>
	/// Picks the font folder from the scale. Large screens and a factor in [1.4, 1.6) use large/,
	/// 1.6 and above use high/, and anything else low/. e.g. 800x480 (1.5) gives GuiText/large/,
	/// 1280x720 (2) GuiText/high/ and a plain 480x320 GuiText/low/.
	/// </summary>
	public static string getGuiTextDir() {
	    string dir = "GuiText/";
	    	    
	    if (useLargeScreen()) {
	        dir += "large/";
	    } else if (getPixelSpacing(1f) >= 1.6f) {
	        dir += "high/";
	    } else if (getPixelSpacing(1f) >= 1.4f) {
	        dir += "large/";
	    } else {
	       dir += "low/"; 
	    }
		
		print("FONT BASE DIR: " + dir);
		
		return dir;
	}

	/// <summary>
	/// Loads each text prefab by fixed name from that folder; a missing asset leaves its field
	/// null.
	/// </summary>
	public void initGuiTextPrefabs() { 
	    string dir = getGuiTextDir(); 
		textPrefab = Resources.Load(dir + "GuiTextPrefab") as GameObject;
		textPrefabUpperLeft = Resources.Load(dir + "GuiTextPrefabUpperLeft") as GameObject;
		textPrefabUpperRight = Resources.Load(dir + "GuiTextPrefabUpperRight") as GameObject;
		textPrefabUpperRightBlack = Resources.Load(dir + "GuiTextPrefabUpperRightBlack") as GameObject;
		textPrefabCenter = Resources.Load(dir + "GuiTextPrefabCenter") as GameObject;
		textPrefabCenterBlack = Resources.Load(dir + "GuiTextPrefabCenterBlack") as GameObject;
		textPrefabUpperLeftSmall = Resources.Load(dir + "GuiTextPrefabUpperLeftSmall") as GameObject;
	}
	
	public GameObject getTextPrefab(int prefabIndex) {
		if (prefabIndex == TEXT_PREFAB_LOWER_LEFT) {
			return textPrefab;
		} else if (prefabIndex == TEXT_PREFAB_UPPER_LEFT) {
			return textPrefabUpperLeft;
		} else if (prefabIndex == TEXT_PREFAB_UPPER_RIGHT) {
			return textPrefabUpperRight;
		} else if (prefabIndex == TEXT_PREFAB_UPPER_RIGHT_BLACK) {
			return textPrefabUpperRightBlack;
		} else if (prefabIndex == TEXT_PREFAB_CENTER) {
			return textPrefabCenter;
		} else if (prefabIndex == TEXT_PREFAB_CENTER_BLACK) {
			return textPrefabCenterBlack;
		} else if (prefabIndex == TEXT_PREFAB_UPPER_LEFT_SMALL) {
			return textPrefabUpperLeftSmall;
		}
		return textPrefab;
	}
		
	/// <summary>
	/// Wraps an existing sprite as an element, reading its screen position back from the sprite.
	/// The group must already exist.
	/// </summary>
	public GuiElement2D CreateSprite(string groupName, Sprite sprite) {
		GuiElement2D elem = new GuiElement2D();
		elem.m_Type = GuiElement2D.GUI_ELEMENT_TYPE.SPRITE;
		elem.m_GroupName = groupName;
		elem.m_Sprite = sprite;
		elem.m_ScreenPos = sprite.GetScreenPos();
		addElementToGroup(groupName, elem);
		return elem;
	}

	// Create Generic Sprite Button
	public GuiElement2D CreateSpriteButton(string groupName, int iconId, Vector2 screenPos) {
	  	return CreateSpriteButton(groupName, iconId, screenPos, null, false, SPRITE_LAYER_DEFAULT);			
	}
		
	public GuiElement2D CreateSpriteButton(string groupName, int iconId, Vector2 screenPos, int spriteLayer) {
	  	return CreateSpriteButton(groupName, iconId, screenPos, null, false, spriteLayer);			
	}
	
	public GuiElement2D CreateSpriteButton(string groupName, Sprite sprite) {
		return CreateSpriteButton(groupName, sprite, null, false);
	}

	/// <summary>
	/// Creates an icon sprite on the given layer at screenPos, then wraps it as a button.
	/// </summary>
	public GuiElement2D CreateSpriteButton(string groupName, int iconId, Vector2 screenPos, string buttonText, bool includeTextInButton, int spriteLayer) {
	    Sprite sprite = getSpriteManager(spriteLayer).AddSpriteIcon(iconId, screenPos); 
	    return CreateSpriteButton(groupName, sprite, buttonText, includeTextInButton);
	}
	
	/// <summary>
	/// Button text always uses the lower-left prefab on the top text layer and is placed just right
	/// of the sprite by calcTextPosition. A null text creates no text object. The next overload
	/// differs only in taking the text layer.
	/// </summary>
	public GuiElement2D CreateSpriteButton(string groupName, Sprite sprite, string buttonText, bool includeTextInButton) {
		GuiElement2D elem = new GuiElement2D();
		elem.m_Type = GuiElement2D.GUI_ELEMENT_TYPE.SPRITE_BUTTON;
		elem.m_GroupName = groupName;
		elem.m_Sprite = sprite;
		elem.m_ScreenPos = sprite.GetScreenPos();
		elem.includeTextInButton = includeTextInButton;
		
		if (buttonText != null) {
			elem.m_TextObj = (GameObject) Instantiate(textPrefab, new Vector3(0, 0, 0), Quaternion.identity);
			elem.m_TextObj.name = groupName + "_" + buttonText;
			elem.m_Text = (GUIText) elem.m_TextObj.GetComponent(typeof(GUIText));   
			elem.m_TextObj.transform.parent = transform;
			elem.m_TextObj.transform.position = calcTextPosition(elem.m_Type, sprite);
			elem.m_TextObj.transform.localRotation = Quaternion.identity;
			elem.m_TextObj.layer = TagInfo.LAYER_GUI_TEXT_TOP;
			elem.m_Text.text = buttonText;
		}

		addElementToGroup(groupName, elem);
		return elem;
	}
	
	public GuiElement2D CreateSpriteButton(string groupName, Sprite sprite, string buttonText, bool includeTextInButton, int textLayer) {
		GuiElement2D elem = new GuiElement2D();
		elem.m_Type = GuiElement2D.GUI_ELEMENT_TYPE.SPRITE_BUTTON;
		elem.m_GroupName = groupName;
		elem.m_Sprite = sprite;
		elem.m_ScreenPos = sprite.GetScreenPos();
		elem.includeTextInButton = includeTextInButton;
		
		if (buttonText != null) {
			elem.m_TextObj = (GameObject) Instantiate(textPrefab, new Vector3(0, 0, 0), Quaternion.identity);
			elem.m_TextObj.name = groupName + "_" + buttonText;
			elem.m_Text = (GUIText) elem.m_TextObj.GetComponent(typeof(GUIText));   
			elem.m_TextObj.transform.parent = transform;
			elem.m_TextObj.transform.position = calcTextPosition(elem.m_Type, sprite);
			elem.m_TextObj.transform.localRotation = Quaternion.identity;
			elem.m_TextObj.layer = textLayer;
			elem.m_Text.text = buttonText;
		}

		addElementToGroup(groupName, elem);
		return elem;
	}

	/// <summary>
	/// Uses prefab index 0, TEXT_PREFAB_LOWER_LEFT, on the normal text layer.
	/// </summary>
	public GuiElement2D CreateLabel(string groupName, string labelText, Vector2 screenPos) {
	    return CreateLabel(groupName, labelText, screenPos, 0, TagInfo.LAYER_GUI_TEXT);
	}

	/// <summary>
	/// A null text still adds an element, but one with no text object. The GameObject is named
	/// group_text, and the text is placed by screen fraction through screenToWorld.
	/// </summary>
	public GuiElement2D CreateLabel(string groupName, string labelText, Vector2 screenPos, int textPrefabIndex, int textLayer) {
		GuiElement2D elem = new GuiElement2D();
		elem.m_Type = GuiElement2D.GUI_ELEMENT_TYPE.LABEL;
		elem.m_GroupName = groupName;
		elem.m_ScreenPos = screenPos;
		
		if (labelText != null) {
		
		    GameObject tmpTextPrefab = getTextPrefab(textPrefabIndex);
			elem.m_TextObj = (GameObject) Instantiate(tmpTextPrefab, new Vector3(0, 0, 0), Quaternion.identity);
			elem.m_TextObj.name = groupName + "_" + labelText;
			elem.m_Text = (GUIText) elem.m_TextObj.GetComponent(typeof(GUIText));   
			elem.m_TextObj.transform.parent = transform;
			elem.m_TextObj.transform.position = GuiMgr.screenToWorld(screenPos);
			elem.m_TextObj.transform.localRotation = Quaternion.identity;
			elem.m_TextObj.layer = textLayer;
			elem.m_Text.text = labelText;
		    
		    
		}
		
		addElementToGroup(groupName, elem);
		return elem;
	}
	
	public GuiElement2D CreateSpriteLabelButton(string groupName, string labelText, Vector2 screenPos, int textLayer) {
	    return CreateSpriteLabelButton(groupName, labelText, screenPos, textLayer, BUTTON_SMALL);
	}
	
	/// <summary>
	/// Text on the top text layer puts the sprite on the top sprite layer too, so button and label
	/// draw in the same band. Any other text layer uses the default sprite layer.
	/// </summary>
	public GuiElement2D CreateSpriteLabelButton(string groupName, string labelText, Vector2 screenPos, int textLayer, int buttonSprite) {
	    int spriteLayer = SPRITE_LAYER_DEFAULT;
	    if (textLayer == TagInfo.LAYER_GUI_TEXT_TOP) {
	        spriteLayer = SPRITE_LAYER_TOP;
	    }
	    return CreateSpriteLabelButton(groupName, labelText, screenPos, textLayer, buttonSprite, spriteLayer);
	}

	/// <summary>
	/// Press feedback is on, so HandleTouchStart pulses this button and its handler fires on
	/// release rather than on touch start.
	/// </summary>
	public GuiElement2D CreateSpriteLabelButton(string groupName, string labelText, Vector2 screenPos, int textLayer, int buttonSprite, int spriteLayer) {
		GuiElement2D elem = new GuiElement2D();
		elem.m_Type = GuiElement2D.GUI_ELEMENT_TYPE.LABEL_BUTTON;
		elem.m_GroupName = groupName;
		elem.m_ScreenPos = screenPos;
		elem.includeTextInButton = false;
		elem.showPress = true;
		
        SpriteManager sm = getSpriteManager(spriteLayer); 
		    // Each shape scales its drawn size by getPixelSpacing but takes a fixed source region,
		    // e.g. BUTTON_SMALL at 800x480 draws 120x54. BUTTON_MEDIUM_LARGE reuses BUTTON_LARGE's
		    // region at a smaller drawn size.
		    if (buttonSprite == BUTTON_SMALL) {
		        elem.m_Sprite = sm.AddSprite2D(screenPos, getPixelSpacing(new Vector2(80, 36)), new Vector2(604, 662), new Vector2(80, 40));
		    } else if (buttonSprite == BUTTON_LARGE) {
		        elem.m_Sprite = sm.AddSprite2D(screenPos, getPixelSpacing(new Vector2(200, 50)), new Vector2(216, 767), new Vector2(200, 50));
		    } else if (buttonSprite == BUTTON_LONG) {
		        elem.m_Sprite = sm.AddSprite2D(screenPos, getPixelSpacing(new Vector2(366, 50)), new Vector2(400, 990), new Vector2(366, 50));
		    } else if (buttonSprite == BUTTON_MEDIUM) {
		        elem.m_Sprite = sm.AddSprite2D(screenPos, getPixelSpacing(new Vector2(100, 36)), new Vector2(216, 812), new Vector2(100, 39));
		    } else if (buttonSprite == BUTTON_MEDIUM_LARGE) {
		        elem.m_Sprite = sm.AddSprite2D(screenPos, getPixelSpacing(new Vector2(160, 40)), new Vector2(216, 767), new Vector2(200, 50));
		    }
		
		if (labelText != null) {
			// The label is centred on the sprite, using the centred prefab and calcTextPosition's
			// non-sprite-button case.
			GameObject tmpTextPrefab = getTextPrefab(TEXT_PREFAB_CENTER);
			elem.m_TextObj = (GameObject) Instantiate(tmpTextPrefab, new Vector3(0, 0, 0), Quaternion.identity);
			elem.m_TextObj.name = groupName + "_" + labelText;
			elem.m_Text = (GUIText) elem.m_TextObj.GetComponent(typeof(GUIText));   
			elem.m_TextObj.transform.parent = transform;
			elem.m_TextObj.transform.position = calcTextPosition(elem.m_Type, elem.m_Sprite);
			elem.m_TextObj.transform.localRotation = Quaternion.identity;
			elem.m_TextObj.layer = textLayer;
			elem.m_Text.text = labelText;
		}
		
		addElementToGroup(groupName, elem);
		return elem;
	}
	
	/// <summary>
	/// Text-only button with no sprite, placed and named like CreateLabel.
	/// </summary>
	public GuiElement2D CreateLabelButton(string groupName, string labelText, Vector2 screenPos, int textPrefabIndex, int textLayer) {
		GuiElement2D elem = new GuiElement2D();
		elem.m_Type = GuiElement2D.GUI_ELEMENT_TYPE.LABEL_BUTTON;
		elem.m_GroupName = groupName;
		elem.m_ScreenPos = screenPos;
		elem.includeTextInButton = true;
		
		if (labelText != null) {
		    GameObject tmpTextPrefab = getTextPrefab(textPrefabIndex);
			elem.m_TextObj = (GameObject) Instantiate(tmpTextPrefab, new Vector3(0, 0, 0), Quaternion.identity);
			elem.m_TextObj.name = groupName + "_" + labelText;
			elem.m_Text = (GUIText) elem.m_TextObj.GetComponent(typeof(GUIText));   
			elem.m_TextObj.transform.parent = transform;
			elem.m_TextObj.transform.position = GuiMgr.screenToWorld(screenPos);
			elem.m_TextObj.transform.localRotation = Quaternion.identity;
			elem.m_TextObj.layer = textLayer;
			elem.m_Text.text = labelText;
		}
		
		addElementToGroup(groupName, elem);
		return elem;
	}

	public GuiElement2D CreateScrollbar(string groupName, Sprite sprite, Vector2 screenPos) {
	    GuiElement2D elem = new GuiElement2D();
	    elem.m_Type = GuiElement2D.GUI_ELEMENT_TYPE.SCROLLBAR;
	    elem.m_GroupName = groupName;
	    elem.m_ScreenPos = screenPos;
	    elem.m_Sprite = sprite;
	    addElementToGroup(groupName, elem);
	    return elem;
	}
	
	/// <summary>
	/// Reserves textLength empty icon sprites, one per character, all stacked at screenPos to be
	/// set later; zero makes an empty list.
	/// </summary>
	public GuiElement2D CreateSpriteText(string groupName, Vector2 screenPos, int textLength, int spriteLayer) {
	    GuiElement2D elem = new GuiElement2D();
	    elem.m_Type = GuiElement2D.GUI_ELEMENT_TYPE.SPRITE_TEXT;
	    elem.m_GroupName = groupName;
	    elem.m_SpriteList = new List<Sprite>();
	    for (int i = 0; i < textLength; i++) {
	        Sprite digitSprite = getSpriteManager(spriteLayer).AddSpriteIcon(GuiMgr.ICON_EMPTY, screenPos);
	        elem.m_SpriteList.Add(digitSprite);
	    }
	    elem.m_ScreenPos = screenPos;
	    addElementToGroup(groupName, elem);
	    return elem;
	}
	
	/// <summary>
	/// Uses a fixed icon on the default layer at the origin. The size is set to a tenth of
	/// slideSizeX on both axes after the element joins its group, e.g. 200 gives 20x20.
	/// </summary>
	public GuiElement2D CreateSlider(string groupName, Vector2 screenPos, float slideSizeX) {
	    GuiElement2D elem = new GuiElement2D();
	    elem.m_Type = GuiElement2D.GUI_ELEMENT_TYPE.SLIDER;
	    elem.m_GroupName = groupName;
	    elem.m_ScreenPos = screenPos;
	    Sprite sprite = getSpriteManager(SPRITE_LAYER_DEFAULT).AddSpriteIcon(385, Vector2.zero);
		elem.m_Sprite = sprite;
		addElementToGroup(groupName, elem);
		elem.SetSize(slideSizeX * 0.1f, slideSizeX * 0.1f);
	    return elem;
	}
	
	
	
	/// <summary>
	/// Returns a screen-fraction position for text. Sprite buttons get text starting at the
	/// sprite's right edge, centred vertically for one line of CHAR_HEIGHT; other types get the
	/// sprite's centre raised by one scaled unit. e.g. an 80x36 sprite at (100, 50) with
	/// CHAR_HEIGHT 24 on 800x480 gives (180, 56), i.e. (0.225, 0.117).
	/// </summary>
	public static Vector3 calcTextPosition(GuiElement2D.GUI_ELEMENT_TYPE elemType, Sprite buttonSprite) {
		if (elemType == GuiElement2D.GUI_ELEMENT_TYPE.SPRITE_BUTTON) {
			Vector2 screenPos = buttonSprite.GetScreenPos();
			screenPos.x += buttonSprite.width;
			screenPos.y += (buttonSprite.height / 2) - CHAR_HEIGHT / 2;
			return screenToWorld(screenPos);
		}
		
		Vector2 screenPos2 = buttonSprite.GetScreenPos();
		screenPos2.x += buttonSprite.width  / 2;
		screenPos2.y += (buttonSprite.height / 2) + getPixelSpacing(1f);
		return screenToWorld(screenPos2);
	}
	
	/// <summary>
	/// Divides by the screen size to give 0..1 fractions with z at 0, the viewport space that
	/// GUIText transforms use; there is no camera projection.
	/// </summary>
	public static Vector3 screenToWorld(Vector2 screenPos) {
	    return new Vector3(screenPos.x / SCREEN_WIDTH, screenPos.y / SCREEN_HEIGHT, 0);
	}
	
    public static Vector3 screenToWorldOld(Vector2 screenPos) {
		Vector3 pos = screenPos;
		pos.x += 0.5f;
		pos.y += 0.5f;
		pos.z = 1.5f;
		return Camera.main.ScreenToWorldPoint(pos);
	}

	/// <summary>
	/// Default groups cover the whole screen and use ICON_EMPTY as their icon.
	/// </summary>
	public GuiElementGroup createGroup(string groupId) {
	    return createGroup(groupId, ICON_EMPTY);
	}
	
	public GuiElementGroup createGroup(string groupId, RectLL r)
	{
	    return createGroup(groupId, ICON_EMPTY, r);
	}
	
	public GuiElementGroup createGroup(string groupId, int groupIconId)
	{
	    RectLL r = new RectLL(0f, 0f, SCREEN_WIDTH, SCREEN_HEIGHT);
	    return createGroup(groupId, groupIconId, r);
	}
			
	/// <summary>
	/// Registering an id that already exists replaces the old group in htGroup; the old group's
	/// sprites and text are not removed.
	/// </summary>
	public GuiElementGroup createGroup(string groupId, int groupIconId, RectLL r)
	{
	  	GuiElementGroup group = new GuiElementGroup(this, groupId, r);
	  	group.groupIconId = groupIconId;
	  	htGroup[groupId] = group;
	  	return group;
	}

	public GuiElementGroup getGroup(string groupId) {
	  	if (htGroup.ContainsKey(groupId)) {
  			return htGroup[groupId];
  		}
  		return null;
  	}
		
	/// <summary>
	/// Unknown ids are ignored. Without destroyAll the group is only unregistered, and its sprites
	/// and text stay on screen. With it, each sprite is removed through its own manager and each
	/// text object destroyed.
	/// </summary>
	public void removeGroup(string groupId, bool destroyAll) {
  		if (htGroup.ContainsKey(groupId)) {
  			GuiElementGroup group = htGroup[groupId];
	  		htGroup.Remove(groupId);
	  		
	  		if (destroyAll) {
	  			foreach (GuiElement2D elem in group.list) {
	  				if (elem.m_Sprite != null) {
			  			elem.m_Sprite.m_manager.RemoveSprite(elem.m_Sprite);
		  			}
	  				if (elem.m_Text != null) {
			  			Destroy(elem.m_TextObj);
		  			}
	  			}
	  			group.list.Clear();
	  		}
  		}
  	}
	
	/// <summary>
	/// Throws KeyNotFoundException if the group was never created. Button status and rect are
	/// computed before showing, and the element takes the group's current visibility.
	/// </summary>
	public void addElementToGroup(string groupName, GuiElement2D elem) {
		GuiElementGroup group = htGroup[groupName];

		elem.group = group;

		elem.CalcIsButton();
		elem.UpdateRect();

		if (group.isHidden) { 
			elem.Hide();
		} else {
			elem.Show(); 
		}

		group.list.Add(elem);		
	}
	
	/// <summary>
	/// Also hides the text overlay, through HideAllGroups.
	/// </summary>
	public void ShowOnlyGroup(string groupName) { 
	    HideAllGroups();
		
		ShowGroup(groupName);  
	}
	
	/// <summary>
	/// Unknown group names throw here, unlike in getGroup.
	/// </summary>
	public void ShowGroup(string groupName) { 
		GuiElementGroup group = htGroup[groupName];
		group.Show(); 
	}

	public void HideGroup(string groupName) {
	  	GuiElementGroup group = htGroup[groupName];
	  	group.Hide(); 
	}
	
	public void HideAllGroups() {
		foreach(KeyValuePair<string, GuiElementGroup> keyAndValue in htGroup) {
			keyAndValue.Value.Hide();
		}
		
		if (textOverlayTab != null) {
			textOverlayTab.Hide();
		}
	}
	
	/// <summary>
	/// Returns whether the touch was consumed. A modal dialog takes every touch, hit or miss, and
	/// tests its buttons without the hidden or empty-icon checks. Otherwise the primary group wins,
	/// then all visible groups in dictionary order. Buttons showing ICON_EMPTY are passed over so
	/// the touch can reach a real button beneath them.
	/// </summary>
	public bool ProcessUITouchStarted(Vector2 pos) {
	    lastTouchStartPos = pos;

	    if (isModalActive) {
	        foreach (GuiElement2D elem in modalGroup.list) {
		        if (elem.isButton) {
		            if (elem.m_Rect.Contains(pos)) {
		                return HandleTouchStart(pos, elem); 
		            }
		        }
	        }
	        return true;
	    } else {
	        // Check Primary Group first
	        if (primaryGroup != null && !primaryGroup.isHidden) {
	            foreach (GuiElement2D elem in primaryGroup.list) {
	                if (elem.isButton && !elem.hidden) {
	                    if (elem.m_Rect.Contains(pos)) {
	                        if ((elem.m_Sprite != null) && (elem.m_Sprite.iconId == ICON_EMPTY)) {
	                            continue; 
	                        }
	                        return HandleTouchStart(pos, elem);
	                    }
	                }
	            }
	        }
	        
	        // If the primary group is also registered here, it is tested again, but a hit in it
	        // would already have returned above.
	        foreach(KeyValuePair<string, GuiElementGroup> keyAndValue in htGroup) {
	        	if (!keyAndValue.Value.isHidden) {
			        foreach (GuiElement2D elem in keyAndValue.Value.list) {
				        if (elem.isButton && !elem.hidden) {
				            if (elem.m_Rect.Contains(pos)) {
                                if ((elem.m_Sprite != null) && (elem.m_Sprite.iconId == ICON_EMPTY)) {
                                    continue; 
                                }
				                return HandleTouchStart(pos, elem); 
				            }
				        }
			        }  
			    }
			}   
        }
		return false;
	}
	
	/// <summary>
	/// With a handler, onTouchStarted always fires. Without press feedback, onTouch and the click
	/// sound fire at once. With it, the element becomes elemPressed, any earlier pressed sprite is
	/// reset to white, and a pulse starts that ProcessUITouchFinished stops. The touch is always
	/// reported as consumed.
	/// </summary>
	private bool HandleTouchStart(Vector2 pos, GuiElement2D elem) {
	    RectLL rect = elem.m_Rect;
	    if (elem.handler != null) {
            elem.handler.onTouchStarted(pos);
            if (!elem.showPress) {
                elem.handler.onTouch(elem); 
                if (!elem.noSound) {
            	    audioSrc.PlayOneShot(soundButtonClick);
            	}
            }
        }
        
        // A showPress element needs a sprite, since both the reset and the pulse colour it.
        if (elem.showPress) {
            if (elemPressed != null) {
			    elemPressed.m_Sprite.SetColor(Color.white);
			}
			elemPressed = elem;

			StartCoroutine(pulseGuiElement(elemPressed));
 		}
 		return true;
	}
	
	// Scrollbar tracking
	public void ProcessUITouchContinued(Vector2 pos, Vector2 posDelta) {
	    if (isModalActive) {
	        return;
	    }

		foreach(KeyValuePair<string, GuiElementGroup> keyAndValue in htGroup) {
        	if (!keyAndValue.Value.isHidden) {
				if (keyAndValue.Value.elemScrollbar != null &&  keyAndValue.Value.elemScrollbar.m_Rect.Contains(pos)) {
					keyAndValue.Value.onScroll(pos, posDelta); 
				}
		        if (keyAndValue.Value.handler != null) {
		            keyAndValue.Value.handler.onTouchContinued(pos, posDelta);
		        }
			}
		}					
	}
	
	/// <summary>
	/// Group handlers get the finish first. A pressed element then stops pulsing and turns white
	/// again. It fires onTouch with the click sound only if the finger lifted inside its rect and
	/// it is still visible; lifting outside cancels the press. The press sprites are hidden last,
	/// which needs the first Update to have run.
	/// </summary>
	public void ProcessUITouchFinished(Vector2 pos, int tapCount) {
		foreach(KeyValuePair<string, GuiElementGroup> keyAndValue in htGroup) {
        	if (!keyAndValue.Value.isHidden) {
		        if (keyAndValue.Value.handler != null) {
		            keyAndValue.Value.handler.onTouchFinished(pos);
		        }
	        }  
		}
		
		if (elemPressed != null) {
			// Stops every coroutine on this component, including the endless pulse.
			StopAllCoroutines();
		    elemPressed.m_Sprite.SetColor(Color.white);
		    if (elemPressed.m_Text != null) {
		        elemPressed.m_Text.material.color = Color.white;
		    }
		    
		    if (elemPressed.m_Rect.Contains(pos)) {
		        if (!elemPressed.hidden) {
			        if (elemPressed.handler != null) {
			            elemPressed.handler.onTouch(elemPressed);
			            
			            if (!elemPressed.noSound) { 
		            	    audioSrc.PlayOneShot(soundButtonClick);
		            	}
			        }
			    }
			}
			elemPressed = null;
		}
		
		spritePressSmall.hidden = true;
		spritePressLarge.hidden = true;
		spritePressSmallGame.hidden = true;
	}
	
	/// <summary>
	/// Fades the sprite from white to blue in steps of 0.02 per frame, about 50 frames, and ends on
	/// blue.
	/// </summary>
	IEnumerator glowGuiElement(GuiElement2D elem) {
		bool done = false;
		float timeStart = Time.time; 
		float timeDelta = 0.02f; 
		float t = 0;

		while (!done) {
			t += timeDelta;
			elem.m_Sprite.SetColor(Color.Lerp(Color.white, Color.blue, t));
			if (t >= 1) {
				done = true;
			} else { 
				yield return null;
			}
		}
	} 

	/// <summary>
	/// Reverse of glowGuiElement: blue back to white over about 50 frames.
	/// </summary>
	IEnumerator restoreGuiElement(GuiElement2D elem) {
		bool done = false;
		float timeStart = Time.time; 
		float timeDelta = 0.02f; 
		float t = 0;

		while (!done) {
			t += timeDelta;
			elem.m_Sprite.SetColor(Color.Lerp(Color.blue, Color.white, t));
			if (t >= 1) {
				done = true;
			} else { 
				yield return null;
			}
		}		
				
	} 
	
	/// <summary>
	/// Turns the text yellow, then loops white to blue to white, each half about 34 frames at 0.03
	/// per frame. It never ends on its own; ProcessUITouchFinished stops it and restores the
	/// colours.
	/// </summary>
	IEnumerator pulseGuiElement(GuiElement2D elem) {
		bool done = false;
		float timeStart = Time.time;
		float timeDelta = 0.03f;
		float t = 0;
		
	    if (elem.m_Text != null) {
	        elem.m_Text.material.color = Color.yellow;	    
	    }

		while (true) {
		    t = 0;
		    while (t < 1) {
			    t += timeDelta;
				elem.m_Sprite.SetColor(Color.Lerp(Color.white, Color.blue, t));
				if (t >= 1) {
					done = true;
				} else { 
					yield return null; 
				}
			}
			
			t = 0;
		    while (t < 1) {
			    t += timeDelta;
				elem.m_Sprite.SetColor(Color.Lerp(Color.blue, Color.white, t));
				if (t >= 1) {
					done = true;
				} else { 
					yield return null; 
				}
			}
		}		
	}
	
	/// <summary>
	/// Stretches one fixed source region from the background layer over the given pixel rect and
	/// adds it to the group.
	/// </summary>
	public void CreateBackground(string groupId, RectLL rect) {
	    Sprite sprite = getSpriteManager(SPRITE_LAYER_BACKGROUND).AddSprite2D(Vector3.zero, Vector3.zero, new Vector2(0, 512), new Vector2(480, 320));
	    sprite.SetPosition2D(rect.left, rect.bottom, rect.width, rect.height);
	    CreateSprite(groupId, sprite);
	}
	
	/// <summary>
	/// Same for the large-background layer, which exists only on large screens.
	/// </summary>
	public void CreateBackgroundLarge(string groupId, RectLL rect) {
	    Sprite sprite = getSpriteManager(SPRITE_LAYER_BACKGROUND_LARGE).AddSprite2D(Vector3.zero, Vector3.zero, new Vector2(0, 256), new Vector2(256, 256));
	    sprite.SetPosition2D(rect.left, rect.bottom, rect.width, rect.height);
	    CreateSprite(groupId, sprite);
	}
	
	/// <summary>
	/// The rect is in layout units, since CreateGuiBar scales every value. The first two bars run
	/// horizontally along the bottom and top edges, and the last two vertically along the left and
	/// right edges. The right bar is shifted one unit outward.
	/// </summary>
	public void CreateGuiFrame(string groupId, RectLL rect, float thickness, int spriteLayer) {
	    Sprite leftSide = CreateGuiBar(rect.left, rect.bottom, rect.width, thickness, spriteLayer);
	    CreateSprite(groupId, leftSide);
	    Sprite upperSide = CreateGuiBar(rect.left, rect.bottom + rect.height - thickness, rect.width, thickness, spriteLayer);
	    CreateSprite(groupId, upperSide);
	    Sprite lowerSide = CreateGuiBar(rect.left, rect.bottom, thickness, rect.height, spriteLayer);
	    CreateSprite(groupId, lowerSide);
	    Sprite rightSide = CreateGuiBar(rect.left + rect.width - thickness + 1, rect.bottom, thickness, rect.height, spriteLayer);
	    CreateSprite(groupId, rightSide);
	}
	
	/// <summary>
	/// GUI_BAR_WIDTH becomes the height of horizontal bars and the width of vertical ones.
	/// </summary>
	public Sprite CreateGuiBar(float left, float bottom, float size, bool isHorizontal, int spriteLayer) {
	    if (isHorizontal) { 
    	    return CreateGuiBar(left, bottom, size, GUI_BAR_WIDTH, spriteLayer);
	    } else {
	        return CreateGuiBar(left, bottom, GUI_BAR_WIDTH, size, spriteLayer);
	    }
	}

	/// <summary>
	/// Orientation comes from the shape: taller than wide is vertical, and anything else, squares
	/// included, is horizontal. Horizontal bars longer than 200 units use a 480-wide source image,
	/// shorter ones a 160-wide one. Position and size are scaled by getPixelSpacing, e.g. (10, 10,
	/// 100, 4) at 800x480 becomes (15, 15, 150, 6).
	/// </summary>
	public Sprite CreateGuiBar(float left, float bottom, float width, float height, int spriteLayer) {
	    bool isHorizontal = true; 
	    if (height > width) {
	        isHorizontal = false;
	    }
	    
	    Sprite sprite = null;
	    Vector2 imgSize = Vector2.zero;
	    Vector2 imgUV = Vector2.zero;
	    
	    if (isHorizontal) {
	        imgSize.y = 6;
	        if (width > 200) {
	            imgSize.x = 480;
	            imgUV.y = 711;
	        } else {
	            imgSize.x = 160;
	            imgUV.y = 721;
	        }
	    } else {
	        imgSize.x = 6;
	        imgSize.y = 270;
	        imgUV.y = 1015;
	    }
	    SpriteManager sm = getSpriteManager(spriteLayer);
        sprite = sm.AddSprite2D(getPixelSpacing(new Vector2(left, bottom)), getPixelSpacing(new Vector2(width, height)), imgUV, imgSize);
        
	    return sprite;
	}
	
	/// <summary>
	/// A 50-unit square taken from a fixed region, placed at the origin on the chosen layer.
	/// </summary>
	public Sprite createBlackSprite(int spriteLayer) {
        SpriteManager sm = getSpriteManager(spriteLayer); 
        return sm.AddSprite2D(Vector2.zero, getPixelSpacing(new Vector2(50, 50)), new Vector2(710, 440), new Vector2(32, 32));
	}
	
	/// <summary>
	/// Only label buttons fade, and each needs both a sprite and text; both are made fully
	/// transparent at once. Element i starts at startDelay + i * elemFadeSpacingTime, so with a
	/// delay of 0.5 and spacing of 0.1 the third button starts at 0.7. Throws on an unknown group.
	/// </summary>
	public void fadeInButtonGroup(string groupId, float startDelay, float elemFadeInTime, float elemFadeSpacingTime) {
	    GuiElementGroup group = getGroup(groupId);
	    int i = 0; 
	    foreach (GuiElement2D elem in group.list) {
	        if (elem.m_Type == GuiElement2D.GUI_ELEMENT_TYPE.LABEL_BUTTON) {
	            // force animation to start at current position
	            Vector2 screenPos = elem.m_ScreenPos;
	            elem.m_Sprite.SetAlpha(0);
	            Color col = elem.m_Text.material.color;
	            col.a = 0; 
	            elem.m_Text.material.color = col; 
	            // Start and end are the same point, so the button stays in place while it fades
	            // in.
	            elem.InitAnimation(screenPos, screenPos, 0, 1, elemFadeInTime, false, false);        
	            elem.animator.startDelay = startDelay + elemFadeSpacingTime * i;
	            i++;
	        }
	    }
	}
	
	
	/// <summary>
	/// Counts decimal digits; 0 and every negative number give 1. e.g. for 472 the remainders are
	/// 47, 4, 0, so the count is 3.
	/// </summary>
	public static int getDigitCount(int n) {
	    int count = 1; 
	    int remainder = n / 10; 
	    while (remainder > 0) {
	        remainder = remainder / 10; 
	        count++;
	    }
	    return count; 
	}
	
	/// <summary>
	/// Returns the digit at index, counted from the left. e.g. for n = 472, index 0 gives delta 2,
	/// divider 100 and digit 4; index 1 gives divider 10 and 47 % 10 = 7; index 2 gives delta 0 and
	/// 472 % 10 = 2.
	/// </summary>
	public static int getDigit(int n, int index) {
	    int digitCount = getDigitCount(n);
	    int delta = digitCount - (index + 1); 
	    
	    if (delta == 0) {
	        return (n % 10);
	    }
	    
	    // divider becomes 10 to the power delta, with one factor added per extra place.
	    int divider = 10;
	    for (int i = 1; i < delta; i++) {
	        divider *= 10;
	    }
	    
        int digit = n / divider;
        if (digit >= 10) {
            return digit % 10;
        }
        return digit;
	}	
	
	/// <summary>
	/// Shows the text for timeToShow seconds of Update's countdown; a value of zero or less keeps
	/// it up until something hides it.
	/// </summary>
	public void ShowTextOverlayTab(string textToShow, float timeToShow) {
		textOverlayTab.timeToShow = timeToShow;
		textOverlayTab.Show();
		textOverlayTab.SetText(textToShow);
	}
}
