/*
 * Turns touch input into player walking, turning, climbing, camera height and UI taps; when
 * touches are off, it replays the mouse and keys as fake touches. Update gathers the frame's input
 * and sends each event through ProcessTouch, which routes it by phase and finger. A touch that
 * begins in the nav rect becomes the joystick finger that drives ProcessPlayerMove, and a touch
 * the GUI accepts is flagged per finger and sent to the GUI until it ends. Other drags over the
 * camera rect change camera height and turning, and a double tap walks toward a raycast ground
 * point, counted down through distAutoMove. Each frame first clears move speed and the camera-turn
 * flag, and onUpdate runs last to move the camera target onto the player.
 */
using UnityEngine;

public class GameInputTouch : MonoBehaviour 
{
	public static string NAV_CAMERA_GROUP_ID = "navCamera";
		
	/// <summary>
	/// Indices into moveKeys; the eight values 0..7 match its eight slots.
	/// </summary>
	protected static int MOVE_FORWARD = 0;
	protected static int MOVE_BACKWARD = 1;
	protected static int TURN_LEFT = 2;
	protected static int TURN_RIGHT = 3;
	protected static int CAM_UP = 4;
	protected static int CAM_DOWN = 5;
	protected static int CAM_LEFT = 6;
	protected static int CAM_RIGHT = 7;
	/// <summary>
	/// These two reuse 0 and 1 but index the separate two-slot climbKeys array.
	/// </summary>
	protected static int CLIMB_UP = 0;
	protected static int CLIMB_DOWN = 1;

	protected GameObject gameMgr;
	protected SpriteManager spriteManager;
	protected GuiMgr gui;
	protected ActorPlayer player;

	// if turned with the camera, turnSpeedUpdated is true to prevent
	// the navbar from overriding the turn speed
	protected bool turnSpeedUpdated = false;

	// holds how far the double tap walk has left to go, and where the player stood last frame
	protected float distAutoMove = 0f;
	protected Vector3 lastAutoMovePos;
	protected float acceleration = 0f;

	/// <summary>
	/// Set by left button down and cleared on release; while set, Update replays the mouse as
	/// finger 1 in the Moved phase, with the delta since lastTouchPosMouse.
	/// </summary>
	protected bool mouseDown = false;
	/// <summary>
	/// Remembers whether any WASD key was held last frame, so the fake Began and Ended touches at
	/// (50,50) are sent only when that changes.
	/// </summary>
	protected bool moveKeysActive = false;
	protected bool climbKeysActive = false;
	protected bool[] moveKeys = new bool[8];
	protected bool[] climbKeys = new bool[2];
	/// <summary>
	/// Rebuilt every frame from held keys as the fake joystick position: (50,50) moved 25 along
	/// each held axis.
	/// </summary>
	protected Vector2 lastTouchPos;
	protected Vector2 lastTouchPosMouse;
	protected Vector2 startTouchPos;

	// player move/speed stuff
	protected float speedMultiplier = 0f;

	/// <summary>
	/// -1 means no finger owns the joystick. Keyboard fakes use finger 0, the mouse uses finger 1
	/// and skill-bar hotkeys use finger 4.
	/// </summary>
	protected int navFingerId;
	/// <summary>
	/// Dead-zone radius around navCenter: inside it ProcessPlayerMove stops the player, and a
	/// vertical offset this small or smaller gives no forward or backward speed.
	/// </summary>
	protected float restPosSize = 4f;

	//setting for camera y view
	protected bool invertY;

	protected GuiOverlayGame guiGame;

	/// <summary>
	/// Unit directions for dot-product tests; ProcessPlayerMove reads vRight and vLeft.
	/// </summary>
	protected Vector2 vUp;
	protected Vector2 vLeft;
	protected Vector2 vRight;
	protected Vector2 vDown;
	protected RectLL rectNavCamera;

	/// <summary>
	/// Turn rate at full sideways joystick deflection, scaled by the dot product in
	/// ProcessPlayerMove.
	/// </summary>
	protected float buttonTurnSpeed = 120f;
	/// <summary>
	/// Multiplies the horizontal drag delta in ProcessCameraMove; a key press that gives delta 3
	/// turns at 45.
	/// </summary>
	protected float turnSpeed = 15f;
	/// <summary>
	/// Sideways dot product needed before the joystick turns; init lowers it to 0.25.
	/// </summary>
	protected float minDotTurn = 0.45f;
	/// <summary>
	/// Caps how far the knob is drawn from navDefaultPos, and is the divisor for speedMultiplier.
	/// </summary>
	protected float maxButtonRange = 20f;
	
	protected Vector3 tempOffset;
	/// <summary>
	/// The camera target is held 1.6 above the player's position.
	/// </summary>
	protected Vector3 offsetTarget = new Vector3(0f, 1.6f, 0f);
	protected bool firstFrame = true;
	protected Vector2 btnPos = new Vector2();
	protected Vector2 elemPosAscend = new Vector2();
	protected Vector2 elemPosDescend = new Vector2();
	protected Transform relativeTransform;
	protected CameraSmooth cameraSmooth;

	/// <summary>
	/// Indexed directly by fingerId, so every id passed to ProcessTouch must lie in 0..23.
	/// </summary>
	protected bool[] uiTouchFlag = new bool[24];
	/// <summary>
	/// Set by onRemove; once true, Update returns at once.
	/// </summary>
	protected bool wasRemoved = false;

	// initialization
	private void Start () 
	{
		// save some important info
		gameMgr = GameObject.Find("GameMgr");
		// ActorPlayer must be on this same GameObject, and the scene needs an object named
		// "GameMgr" that carries GuiMgr and GuiOverlayGame.
		player = (ActorPlayer) GetComponent(typeof(ActorPlayer));
		gui = (GuiMgr) gameMgr.GetComponent(typeof(GuiMgr));
		guiGame = (GuiOverlayGame) gameMgr.GetComponent(typeof(GuiOverlayGame));
		
		cameraSmooth = (CameraSmooth) Camera.main.GetComponent(typeof(CameraSmooth));	
		
		restPosSize = 4f;

		// setup
		for (int i = 0; i < 24; i++)
		{
			uiTouchFlag[i] = false;
		}

		mouseDown = false;

		InputHandler.init();

		// reset id
		navFingerId = -1;

		// first frame we don't process anything
		firstFrame = true;
		
		speedMultiplier = 0f;
		acceleration = 0f;

		vUp = new Vector2(0f, 1f);
		vLeft = new Vector2(-1f, 0f);
		vRight = new Vector2(1f, 0f);
		vDown = new Vector2(0f, -1f);

		// Used both as the ascend button's size and as its margin from the right screen edge.
		float spacing20 = GuiMgr.getPixelSpacing(40f);

		// setup rectangles
		rectNavCamera = new RectLL(0f, GuiMgr.getPixelSpacing(100f), GuiMgr.SCREEN_WIDTH, GuiMgr.SCREEN_HEIGHT - GuiMgr.getPixelSpacing(100f));

		// setup screen rects
		elemPosAscend = new Vector2((GuiMgr.SCREEN_WIDTH - spacing20), (GuiMgr.SCREEN_HEIGHT / 1.5f) - spacing20);
		guiGame.elemAscend.SetPosition2D(elemPosAscend.x, elemPosAscend.y, spacing20, spacing20);
		// Computed from elemAscend's position after SetPosition2D, so this must follow it; descend
		// sits one button height lower plus a getPixelSpacing(4) gap.
		elemPosDescend = new Vector2(guiGame.elemAscend.m_ScreenPos.x, guiGame.elemAscend.m_ScreenPos.y - spacing20 - GuiMgr.getPixelSpacing(4f));

		// Read only once here; changing the option later has no effect on this component.
		if(PlayerOptions.optionInvertY.getValue() == PlayerOptions.OPTION_ON)
		{
			invertY = true;
		}
		else
		{
			invertY = false;
		}

		guiGame.groupNavVertical.Hide();
		
		// Must come after cameraSmooth is assigned, because init reads cameraSmooth.target.
		this.init();
	}
	
	protected virtual void init()
	{
		// Subclasses may override this hook; here the camera's current target becomes the
		// transform that onUpdate drives.
		this.notifyNewCameraTarget(this.cameraSmooth.target);

		this.minDotTurn = 0.25f;
	}
	
	protected virtual void notifyNewCameraTarget(Transform t)
	{
		this.relativeTransform = t;
		
		// With no parent, the target moves only where onUpdate puts it, not with a parent
		// transform.
		this.relativeTransform.parent = null;
	}
	
	/// <summary>
	/// While riding, a lerp factor of 1 snaps the target straight to the player plus the ridable's
	/// extra height. Otherwise it closes 10 * deltaTime of the gap each frame, about 17% at 60 fps.
	/// Rotation is copied from the player in both cases.
	/// </summary>
	protected virtual void onUpdate()
	{
		if(this.player.moveState == ActorBase.STATE_RIDING)
		{
			this.tempOffset = this.offsetTarget;
			this.tempOffset.y += this.player.ridable.camTargetOffsetY;
			this.relativeTransform.position = Vector3.Lerp(this.relativeTransform.position, this.player.myTransform.position + tempOffset, 1f);
		}
		else
		{
			this.relativeTransform.position = Vector3.Lerp(this.relativeTransform.position, this.player.myTransform.position + this.offsetTarget, 10f * Time.deltaTime);
		}
		
		this.relativeTransform.rotation = player.myTransform.rotation;
	}
	
	// Update is called once per frame
	private void Update()
	{
		// wait one frame so we don't screw up centerPos
		if (firstFrame == true)
		{
			firstFrame = false;

			return;
		}

		if (wasRemoved == true)
		{
			return;
		}

		// Cleared before any input, so a camera drag blocks joystick turning only for the frame it
		// happens in.
		turnSpeedUpdated = false;
		
		// Speed starts at zero every frame; only auto-walk, the joystick or a double tap sets it
		// again, so the player stops once input ends.
		player.currentMoveSpeed = 0;
		
		if(StateMgr.instance.cutSceneActive)
		{
			distAutoMove = 0;
		}
		
		// if distAutoMove > 0 then we have double tap moving
		if (distAutoMove > 0)
		{
			// distAutoMove is reduced by the distance covered since the last frame. The player walks at
			// full speed until it runs out, or a stop, a joystick move or a cutscene clears it.
			player.currentMoveSpeed = player.getCurrentAttWithPercentModifier(ActorBase.ATT_MAX_MOVE_SPEED);
			// For example, with 3.0 left and 0.25 covered since last frame, 2.75 remains; the walk
			// goes on while the value stays above zero.
			distAutoMove -= Vector3.Distance(transform.position, lastAutoMovePos);
			lastAutoMovePos = transform.position;
		}

		// check for non-touch mouse and keyboard controls
		// used to debug in editor without phone/tablet
		if (InputHandler.useTouches == false)
		{
			if (mouseDown == true)
			{
				Vector2 tempPos = (Vector2) Input.mousePosition;

				Vector2 posDelta = tempPos - lastTouchPosMouse;

				// Passes the previous mouse position, so the joystick and vertical-button tests
				// use last frame's point, and posDelta carries the motion.
				ProcessTouch(lastTouchPosMouse, TouchPhase.Moved, 1, 0, posDelta);

				lastTouchPosMouse = (Vector2) Input.mousePosition;
			}
			
			if (player.enableVerticalMove == true)
			{
				// Fakes holding a fixed screen point as finger 0; this climbs only if that point
				// lies inside elemAscend's or elemDescend's m_Rect.
				if (climbKeys[CLIMB_UP] == true)
				{
					ProcessTouch(new Vector2(450, 235), TouchPhase.Stationary, 0, 0, Vector2.zero);
				}
				else if (climbKeys[CLIMB_DOWN] == true)
				{
					ProcessTouch(new Vector2(450, 185), TouchPhase.Stationary, 0, 0, Vector2.zero);
				}
			}

			// nav input
			if (moveKeys[MOVE_FORWARD] == true || moveKeys[MOVE_BACKWARD] == true || moveKeys[TURN_LEFT] == true || moveKeys[TURN_RIGHT] == true)
			{
				if (moveKeysActive == false)
				{
					// Sent only on the first frame a WASD key is held; finger 0 takes the joystick
					// only if (50,50) lies inside navRect.
					ProcessTouch(new Vector2(50, 50), TouchPhase.Began, 0, 0, Vector2.zero);
				}

				moveKeysActive = true;
			}
			else
			{
				if (moveKeysActive == true)
				{
					// Releasing the last WASD key ends finger 0, which puts the knob back and
					// stops the player.
					ProcessTouch(new Vector2(50, 50), TouchPhase.Ended, 0, 0, Vector2.zero);
				}
			
				moveKeysActive = false;
			}
			
			// camera input
			if (moveKeys[CAM_UP] == true)
			{
				ProcessCameraMove(new Vector2(0, 4));
			}
			else if (moveKeys[CAM_DOWN] == true)
			{
				ProcessCameraMove(new Vector2(0, -4));
			}
			else if (moveKeys[CAM_LEFT] == true)
			{
				ProcessCameraMove(new Vector2(-3, 0));
			}
			else if (moveKeys[CAM_RIGHT] == true)
			{
				ProcessCameraMove(new Vector2(3, 0));
			}
			
		
			// move navbar if needed
			if (moveKeysActive == true)
			{
				Vector2 posDelta = Vector2.zero;
				
				lastTouchPos = new Vector2(50, 50);

				// Example: W and D held give (75,75), which ProcessPlayerMove measures against
				// navCenter.
				if (moveKeys[MOVE_FORWARD] == true)
				{
					lastTouchPos.y += 25;
				}
				else if (moveKeys[MOVE_BACKWARD] == true)
				{
					lastTouchPos.y -= 25;
				}
		
				if (moveKeys[TURN_LEFT] == true)
				{
					lastTouchPos.x -= 25;
				}
				else if (moveKeys[TURN_RIGHT] == true)
				{
					lastTouchPos.x += 25;
				}
				
				this.ProcessTouch(lastTouchPos, TouchPhase.Moved, 0, 0, posDelta);
			}
			
		}
		
		if (player.enableVerticalMove == true)
		{
			// The buttons' draw position and touch rect are reset every time the group is shown.
			// The touch rect is getPixelSpacing(50) square, while Start sized the ascend element
			// with getPixelSpacing(40).
			if (guiGame.groupNavVertical.isHidden == true && StateMgr.instance.isPaused == false)
			{
				guiGame.groupNavVertical.Show();

				guiGame.elemAscend.SetPosition2D(this.elemPosAscend);
				guiGame.elemAscend.m_Rect.Set(this.elemPosAscend.x, this.elemPosAscend.y, GuiMgr.getPixelSpacing(50f), GuiMgr.getPixelSpacing(50f));

				guiGame.elemDescend.SetPosition2D(this.elemPosDescend);
				guiGame.elemDescend.m_Rect.Set(this.elemPosDescend.x, this.elemPosDescend.y, GuiMgr.getPixelSpacing(50f), GuiMgr.getPixelSpacing(50f));

				guiGame.groupNavVertical.Show();
			}
		}
		else
		{
			if (guiGame.groupNavVertical.isHidden == false)
			{
				guiGame.groupNavVertical.Hide();
			}
		}

		// touch input
		if (InputHandler.useTouches == true)
		{
			// Each real touch keeps its own fingerId and tapCount, so double taps and per-finger
			// ownership come straight from the device.
			int touchCount = Input.touchCount;

			// loop through touches
			if (touchCount > 0)
			{
				for (int i = 0; i < touchCount; ++i)
				{
					Touch touch = Input.GetTouch(i);

					ProcessTouch(touch.position, touch.phase, touch.fingerId, touch.tapCount, touch.deltaPosition);
				}
			}
		}
		else 
		{
			// Only one mouse branch runs per frame. Right-click sends an Ended with tapCount 2,
			// which ProcessTouch handles as a double-tap walk to the cursor.
			if (Input.GetMouseButtonDown(0))
			{
				mouseDown = true;

				lastTouchPosMouse = (Vector2) Input.mousePosition;

				ProcessTouch(lastTouchPosMouse, TouchPhase.Began, 1, 0, Vector2.zero);
			}
			else if (Input.GetMouseButtonDown(1))
			{
				ProcessTouch((Vector2) Input.mousePosition, TouchPhase.Ended, 1, 2, Vector2.zero);
			}
			else if (Input.GetMouseButtonUp(0))
			{
				lastTouchPosMouse = (Vector2) Input.mousePosition;
				mouseDown = false;
				
				ProcessTouch(lastTouchPosMouse, TouchPhase.Ended, 1, 0, Vector2.zero);
			}
			
			// Keys latched here are read by the non-touch block above on the next frame, so key
			// input lags by one frame.
			this.doKeyInput();
		}

		if (StateMgr.instance.cutSceneActive == true)
		{
			// Runs after all input, so during a cutscene no turn set this frame survives.
			player.currentTurnSpeed = 0f;
		}
		
		if(StateMgr.instance.isPaused)
		{
			if(!this.guiGame.groupNavVertical.isHidden)
			{
				this.guiGame.groupNavVertical.Hide();
			}
			if(!this.guiGame.elemPlayerMove.hidden)
			{
				this.guiGame.elemPlayerMove.Hide();
			}
		}

		// Last, so the camera target follows the player after this frame's input.
		this.onUpdate();
	}

	/// <summary>
	/// Each movement, camera or climb key sets its flag on press and clears it on release. Number
	/// keys 1-6 and backquote fake a tap as finger 4, Began and Ended in the same frame at fixed
	/// screen points; only one of them acts per frame. If a fake Began is not taken by the GUI, its
	/// Ended falls through to ProcessPlayerStop.
	/// </summary>
	private void doKeyInput()
	{
		// keyboard input
		if (Input.GetKeyDown(KeyCode.W) == true)
		{
			moveKeys[MOVE_FORWARD] = true;
		}
		else if (Input.GetKeyUp(KeyCode.W) == true)
		{
			moveKeys[MOVE_FORWARD] = false;
		}
		
		if (Input.GetKeyDown(KeyCode.S) == true)
		{
			moveKeys[MOVE_BACKWARD] = true;
		}
		else if (Input.GetKeyUp(KeyCode.S) == true)
		{
			moveKeys[MOVE_BACKWARD] = false;
		}
		
		if (Input.GetKeyDown(KeyCode.A) == true)
		{
			moveKeys[TURN_LEFT] = true;
		}
		else if (Input.GetKeyUp(KeyCode.A) == true)
		{
			moveKeys[TURN_LEFT] = false;
		}
		
		if (Input.GetKeyDown(KeyCode.D) == true)
		{
			moveKeys[TURN_RIGHT] = true;
		}
		else if (Input.GetKeyUp(KeyCode.D) == true)
		{
			moveKeys[TURN_RIGHT] = false;
		}

		if (Input.GetKeyDown(KeyCode.UpArrow) == true)
		{
			moveKeys[CAM_UP] = true;
		}
		else if (Input.GetKeyUp(KeyCode.UpArrow) == true)
		{
			moveKeys[CAM_UP] = false;
		}

		if (Input.GetKeyDown(KeyCode.DownArrow) == true)
		{
			moveKeys[CAM_DOWN] = true;
		}
		else if (Input.GetKeyUp(KeyCode.DownArrow) == true)
		{
			moveKeys[CAM_DOWN] = false;
		}

		if (Input.GetKeyDown(KeyCode.LeftArrow) == true)
		{
			moveKeys[CAM_LEFT] = true;
		}
		else if (Input.GetKeyUp(KeyCode.LeftArrow) == true)
		{
			moveKeys[CAM_LEFT] = false;
		}

		if (Input.GetKeyDown(KeyCode.RightArrow) == true)
		{
			moveKeys[CAM_RIGHT] = true;
		}
		else if (Input.GetKeyUp(KeyCode.RightArrow) == true)
		{
			moveKeys[CAM_RIGHT] = false;
		}

		if (Input.GetKeyDown(KeyCode.R) == true)
		{
			climbKeys[CLIMB_UP] = true;
		}
		else if (Input.GetKeyUp(KeyCode.R) == true)
		{
			climbKeys[CLIMB_UP] = false;
		}

		if (Input.GetKeyDown(KeyCode.F) == true)
		{
			climbKeys[CLIMB_DOWN] = true;
		}
		else if (Input.GetKeyUp(KeyCode.F) == true)
		{
			climbKeys[CLIMB_DOWN] = false;
		}

		// skill bar action keys
		if (Input.GetKeyDown(KeyCode.Alpha1) == true)
		{
			ProcessTouch(new Vector2(125, 25), TouchPhase.Began, 4, 0, Vector2.zero);
			ProcessTouch(new Vector2(125, 25), TouchPhase.Ended, 4, 0, Vector2.zero);
		}
		else if (Input.GetKeyDown(KeyCode.Alpha2) == true)
		{
			ProcessTouch(new Vector2(175, 25), TouchPhase.Began, 4, 0, Vector2.zero);
			ProcessTouch(new Vector2(175, 25), TouchPhase.Ended, 4, 0, Vector2.zero);
		}
		else if (Input.GetKeyDown(KeyCode.Alpha3) == true)
		{
			ProcessTouch(new Vector2(225, 25), TouchPhase.Began, 4, 0, Vector2.zero);
			ProcessTouch(new Vector2(225, 25), TouchPhase.Ended, 4, 0, Vector2.zero);
		}
		else if (Input.GetKeyDown(KeyCode.Alpha4) == true)
		{
			ProcessTouch(new Vector2(275, 25), TouchPhase.Began, 4, 0, Vector2.zero);
			ProcessTouch(new Vector2(275, 25), TouchPhase.Ended, 4, 0, Vector2.zero);
		}
		else if (Input.GetKeyDown(KeyCode.Alpha5) == true)
		{
			ProcessTouch(new Vector2(325, 25), TouchPhase.Began, 4, 0, Vector2.zero);
			ProcessTouch(new Vector2(325, 25), TouchPhase.Ended, 4, 0, Vector2.zero);
		}
		else if (Input.GetKeyDown(KeyCode.Alpha6) == true)
		{
			ProcessTouch(new Vector2(375, 25), TouchPhase.Began, 4, 0, Vector2.zero);
			ProcessTouch(new Vector2(375, 25), TouchPhase.Ended, 4, 0, Vector2.zero);
		}
		else if (Input.GetKeyDown(KeyCode.BackQuote) == true)
		{
			ProcessTouch(new Vector2(430, 50), TouchPhase.Began, 4, 0, Vector2.zero);
			ProcessTouch(new Vector2(430, 50), TouchPhase.Ended, 4, 0, Vector2.zero);
		}
	}

	/// <summary>
	/// Routes one touch event by phase. On Began, an unpaused touch in navRect takes the joystick;
	/// otherwise the GUI, then corpse targeting, get the touch. On Moved or Stationary, GUI-owned
	/// fingers go to the GUI, the joystick finger drives movement and other fingers in
	/// rectNavCamera drive the camera. On Ended, a tap count of 2 starts a double-tap walk; any
	/// other ending of a finger not owned by the GUI stops the player.
	/// </summary>
	protected virtual void ProcessTouch(Vector2 pos, TouchPhase phase, int fingerId, int tapCount, Vector2 posDelta)
	{
		if (StateMgr.instance.cutSceneActive == true)
		{
			this.ProcessTouchCutScene(pos, phase, fingerId, tapCount, posDelta);

			return;
		}

		if (phase == TouchPhase.Began)
		{
			// was this touch in the joystick zone?
			if (StateMgr.instance.isPaused == false && guiGame.navRect.Contains(pos) == true)
			{
				speedMultiplier = 0f;

				navFingerId = fingerId;
				
				// update nav button
				ProcessPlayerMove(pos);
			}
			else
			{
				if (gui.ProcessUITouchStarted(pos) == true)
				{
					// Flags this finger so its later Moved and Ended events go to the GUI and skip
					// movement.
					uiTouchFlag[fingerId] = true;
					
					return;
				}
				else
				{
					// first check if we can target corpse to skin/loot
					if(player.FindTargetAtScreenPos(pos) == true)
					{
						return;
					}
				}
			}
		}
		else if (phase == TouchPhase.Stationary || phase == TouchPhase.Moved)
		{
			if (uiTouchFlag[fingerId] == true)
			{
				// if UI element try to process it
				gui.ProcessUITouchContinued(pos, posDelta);

				return;
			}
			else
			{
				if (StateMgr.instance.isPaused == false && fingerId == navFingerId)
				{
					// update nav button
					this.ProcessPlayerMove(pos);
				}
				else if (rectNavCamera.Contains(pos) == true)
				{
					// update camera
					ProcessCameraMove(posDelta);
				}

				// Every finger not owned by the GUI rewrites currentVerticalSpeed here, so with
				// several touches the one processed last in the frame decides it.
				if(guiGame.groupNavVertical.isHidden  == false)
				{
					if (guiGame.elemAscend.m_Rect.Contains(pos) == true)
					{
						player.currentVerticalSpeed = 1.5f;

						// if climbing, we stop turning while climbing up
						if (player.climbable != null)
						{
							player.currentTurnSpeed = 0f;
						}
					}
					else if (guiGame.elemDescend.m_Rect.Contains(pos) == true)
					{
						player.currentVerticalSpeed = -1.5f;

						// if climbing, we stop turning while climbing down
						if (player.climbable != null)
						{
							player.currentTurnSpeed = 0f;
						}
					}
					else
					{
						player.currentVerticalSpeed = 0f;
					}
				}
				else
				{
					player.currentVerticalSpeed = 0f;	
				}
			}
		}
		else if (phase == TouchPhase.Ended || phase == TouchPhase.Canceled)
		{
			if (uiTouchFlag[fingerId] == true)
			{
				gui.ProcessUITouchFinished(pos, tapCount);

				uiTouchFlag[fingerId] = false;

				return;
			}

			if (tapCount == 2)
			{
				ProcessDoubleTapMove(pos);
			}
			else
			{
				if (fingerId == navFingerId)
				{
					navFingerId = -1;
					
					// The knob goes back to its default position only when the joystick finger
					// itself lifts.
					guiGame.elemPlayerMove.SetPosition2D(guiGame.navDefaultPos);
				}

				ProcessPlayerStop();
			}
		}
	}

	/// <summary>
	/// While a cutscene is active, movement and camera input are ignored. A Began the GUI does not
	/// take calls onNext on the active cutscene with the touch point, and fingers owned by the GUI
	/// still get their Continued and Finished calls.
	/// </summary>
	protected virtual void ProcessTouchCutScene(Vector2 pos, TouchPhase phase, int fingerId, int tapCount, Vector2 posDelta)
	{
		bool doOnce = true;

		if (phase == TouchPhase.Began)
		{
			if (CutScene.activeCutScene != null)
			{
				if (gui.ProcessUITouchStarted(pos) == true)
				{
					uiTouchFlag[fingerId] = true;
					
					return;
				}

				if (doOnce == true)
				{
					CutScene.activeCutScene.onNext(pos);

					doOnce = false;
				}
			}
		}
		else if (phase == TouchPhase.Stationary || phase == TouchPhase.Moved)
		{
			if (uiTouchFlag[fingerId] == true)
			{
				// if UI element try to process it
				gui.ProcessUITouchContinued(pos, posDelta);
				
				return;
			}
		}
		else if (phase == TouchPhase.Ended || phase == TouchPhase.Canceled)
		{
			if (uiTouchFlag[fingerId] == true)
			{
				gui.ProcessUITouchFinished(pos, tapCount);
				
				uiTouchFlag[fingerId] = false;
				
				return;
			}
		}
	}

	/// <summary>
	/// Casts up to 200 units against layers 11 and 8 and returns the distance from the feet to the
	/// hit point, or 0 when nothing is hit or the hit is within 0.01. Callers treat 0 as "no
	/// target". The distance uses the unflattened hit point, so a hit 3 across, 4 ahead and level
	/// gives 5.
	/// </summary>
	protected float ProjectWorldPos(Vector2 pos, out Vector3 worldPos)
	{
		worldPos = Vector3.zero;

		// ground at feet
		Vector3 feetPos = transform.position;
		
		//ray for checking screen
		Ray r = Camera.main.ScreenPointToRay((Vector3) pos);

		RaycastHit hit = new RaycastHit();

		int layerMask = 1 << 11; //Terrain only;
		layerMask |= 1 << 8; // targetMesh;

		// if we hit either terrain or targetable
		if(Physics.Raycast(r, out hit, 200, layerMask))
		{					
			worldPos = hit.point;
			
			// just setup the y to feetPos
			worldPos.y = feetPos.y;

			float dist = Vector3.Distance(hit.point, feetPos);

			// don't do anything if close
			if (dist > 0.01f) 
			{
				return dist;
			}
		}

		return 0f;
	}

	// determine angle of the player movement, and then determine direction we should head
	// nav button background does not change
	protected virtual void ProcessPlayerMove(Vector2 pos)
	{
		Vector2 vec = Vector2.zero;
		
		// The knob's offset from navCenter decides both direction and strength.
		float dist = Vector2.Distance(pos, this.guiGame.navCenter);

		if (dist < this.restPosSize)
		{
			this.ProcessPlayerStop();

			return;
		}

		// determine direction vector from nav center
		vec = pos - this.guiGame.navCenter;
		// Normalized through Vector3 so vec becomes a unit direction for the dot tests below.
		Vector3 vecTemp = new Vector3(vec.x, vec.y, 0f);
		vecTemp = vecTemp.normalized;
		
		vec.x = vecTemp.x;
		vec.y = vecTemp.y;

		if (dist > this.maxButtonRange)
		{
			dist = this.maxButtonRange;
		}
		
		// The knob is drawn around navDefaultPos, not navCenter. Example: a touch 30 straight
		// above center is capped to 20, so the knob sits 20 above its default.
		this.btnPos.x = this.guiGame.navDefaultPos.x + dist * vec.x;
		this.btnPos.y = this.guiGame.navDefaultPos.y + dist * vec.y;

		guiGame.elemPlayerMove.SetPosition2D(this.btnPos.x, this.btnPos.y);

		// Skipped when ProcessCameraMove already set a turn this frame. Example: vec (0.6,0.8) has
		// a right dot of 0.6, above 0.25, so the turn is 120 * 0.6 = 72.
		if (this.turnSpeedUpdated == false)
		{
			// given angle and turnSpeed, rotate player respectively
			if (Vector2.Dot(vec, this.vRight) > this.minDotTurn)
			{
				player.currentTurnSpeed = this.buttonTurnSpeed * Vector2.Dot(vec, this.vRight);
			}
			else if (Vector2.Dot(vec, this.vLeft) > this.minDotTurn)
			{
				player.currentTurnSpeed = -this.buttonTurnSpeed * Vector2.Dot(vec, this.vLeft);
			}
			else
			{
				player.currentTurnSpeed = 0f;
			}
			
		}
		
		// Forward and backward use the raw vertical offset, and backward runs at half rate.
		// Example: 10 below center with dist 10 gives -0.5 * 10/20 = -0.25.
		float yDiff = pos.y - this.guiGame.navCenter.y;

		if (yDiff > this.restPosSize)
		{
			this.speedMultiplier = dist / this.maxButtonRange;
		}
		else if (yDiff < -this.restPosSize)
		{
			this.speedMultiplier = -0.5f * (dist / this.maxButtonRange);
		}
		else
		{
			this.speedMultiplier = 0f;
		}
				
		if (player.isDead == true)
		{
			this.ProcessPlayerStop();
		}
		else
		{
			// remove manual move
			player.currentMoveSpeed = player.getCurrentAttWithPercentModifier(ActorBase.ATT_MAX_MOVE_SPEED) * this.speedMultiplier;	
			// Using the joystick cancels any double-tap walk in progress.
			this.distAutoMove = 0f;
		}
	}

	protected float degToRad(float deg)
	{
		return 3.14159265f * deg/180.0f;
	}
	
	/// <summary>
	/// Zeroes all three speeds and the auto-walk distance; the knob position is left where it is.
	/// </summary>
	protected void ProcessPlayerStop()
	{
		player.currentMoveSpeed = 0f;
		player.currentTurnSpeed = 0f;
		player.currentVerticalSpeed = 0f;

		// for automove
		distAutoMove = 0f;
	}
	
	/// <summary>
	/// Ignores double taps while paused, on the joystick (there it only stops turning), below
	/// getPixelSpacing(100) in y, on the defend button, and, on large screens, in the outer 11% of
	/// either side. Otherwise it faces the raycast point and walks toward it.
	/// </summary>
	protected virtual void ProcessDoubleTapMove(Vector2 pos)
	{
		if (StateMgr.instance.isPaused == true)
		{
			return;
		}

		if (player.isDead == true)
		{
			this.ProcessPlayerStop();
			return;
		}
		
		// for now, don't allow move when default turn
		if (this.guiGame.navRect.Contains(pos) == true)
		{
			player.currentTurnSpeed = 0f;

			return;
		}

		// if they are trying to interact with UI
		
		// don't allow to move when we are interacting with social or inventory buttons up top
		if (pos.y < GuiMgr.getPixelSpacing(100f))
		{
			return;
		}
		
		if (GuiMgr.useLargeScreen() == true)
		{
			if (pos.x < GuiMgr.getScreenRelativeX(0.11f))
			{
				return;	
			}
			
			if (pos.x > GuiMgr.getScreenRelativeX(0.89f))
			{
				return;
			}
		}

		if (this.guiGame.elemDefend.m_Rect.Contains(pos) == true)
		{
			return;
		}
		else
		{
			Vector3 newTarget = Vector3.zero;

			float dist = this.ProjectWorldPos(pos, out newTarget);

			if (dist > 0f)
			{
				// Yaw only: pitch and roll are zeroed, so the player turns without tilting toward
				// the ground point.
				transform.LookAt(newTarget);
				
				// forget doing y stuff
				Vector3 tempForce = transform.eulerAngles;
				transform.eulerAngles = new Vector3(0f, tempForce.y, 0f);
				
				player.currentMoveSpeed = player.getCurrentAttWithPercentModifier(ActorBase.ATT_MAX_MOVE_SPEED);
				// Update counts this down by distance actually moved; a tap 5 units away walks
				// about 5 units unless other input cancels it.
				this.distAutoMove = dist;
				lastAutoMovePos = transform.position;
			}
			else
			{
				player.currentMoveSpeed = 0f;
				player.currentTurnSpeed = 0f;
				player.currentVerticalSpeed = 0f;
			}
		}
	}

	/// <summary>
	/// Vertical drags of more than 1 unit change camera height by 0.035 per unit, reversed when
	/// invertY is set, and clamped to minHeight..8. Example: a delta y of 20 raises height by 0.7.
	/// Any horizontal drag sets the turn speed and turnSpeedUpdated, so the joystick cannot
	/// override that turn in the same frame.
	/// </summary>
	protected virtual void ProcessCameraMove(Vector2 posDelta)
	{
		// forward/back
		if (Mathf.Abs(posDelta.y) > 1f)
		{
			if (invertY == true)
			{
				cameraSmooth.height += .035f * -posDelta.y;
			}
			else
			{
				cameraSmooth.height += .035f * posDelta.y;
			}
			
			if (cameraSmooth.height > 8f)
			{
				cameraSmooth.height = 8f;
			}
			else if (cameraSmooth.height < cameraSmooth.minHeight)
			{
				cameraSmooth.height = cameraSmooth.minHeight;
			}
		}

		// left/right
		if (Mathf.Abs(posDelta.x) > 0f)
		{
			player.currentTurnSpeed = posDelta.x * turnSpeed;
			turnSpeedUpdated = true;
		}
	}

	public virtual void onRemove()
	{
		// From the next frame on, Update ignores all input; nothing in this class clears the flag
		// again.
		this.wasRemoved = true;
	}
}
