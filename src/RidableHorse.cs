/*
 * Drives a summonable mount that works in one of two modes, chosen by whether trackStart is set.
 * Without a track, LateUpdate runs standard mode: a riderless horse walks toward targetPos for up
 * to two seconds, and a ridden horse stays on its rider and only plays animations and sound. With
 * a track, Update moves the rider from node to node over time and refuses dismounting until the
 * last node is passed. Mounting takes two steps: onActivate starts the player's mount animation,
 * then an Invoke calls onMount after mountDelay, and onDismount reverses what onMount changed.
 */
using UnityEngine;

/// <summary>
/// Player can summon and ride a horse.
/// Movement for mounts: http://answers.unity3d.com/questions/195623/3rd-person-movement-on-animals.html
/// </summary>
public class RidableHorse : Activatable
{
	/// <summary>
	/// Values held in trackState: START before a ridden track begins, IN_PROGRESS while a leg is
	/// traversed, END once the last node has been passed.
	/// </summary>
	public static int TRACK_STATE_START = 0;
	public static int TRACK_STATE_IN_PROGRESS = 1;
	public static int TRACK_STATE_END = 2;

	/// <summary>
	/// Child looked up with GameUtil.FindFromBase when mountPointName is empty; in onMount the
	/// rider's model is reparented onto the found object.
	/// </summary>
	public static string DEFAULT_MOUNT_POINT = "ho01 Spine2";
	
	/// <summary>
	/// Set by InitMount so Start skips initialization when InitMount has already been called
	/// directly.
	/// </summary>
	private bool initialized = false;
	private GameObject gameMgr;
	private GameDataLoader gameData;

	public string prefabName = "horse";
	public string mountName = "My mount";
	
	private ActorBase rider;
	
	public Transform myTransform;

	// Movement
	private Vector3 targetPos;
	/// <summary>
	/// True while the riderless horse walks toward targetPos; cleared after two seconds, within one
	/// unit of the target, or in onActivate and onMount.
	/// </summary>
	private bool doMove = false;
	/// <summary>
	/// Time.time at the start of the current walk; updateStandard ends the walk once more than 2
	/// seconds have passed.
	/// </summary>
	private float timeMoveStart = 0f;
	/// <summary>
	/// Given to the rider as ATT_MAX_MOVE_SPEED while mounted, and used as the speed of the
	/// riderless horse after a track has started.
	/// </summary>
	public float moveSpeed = 8f;
	
	/// <summary>
	/// Set in onActivate and cleared in onMount; while set, the riderless idle branch applies no
	/// gravity.
	/// </summary>
	private bool mountStarted = false; // prevent player movement during mount animation
	
	public string mountPointName;
	
	// Raycast
	private Ray worldRay;
	
	// Physics
	private float myGravity;
	
	// Model properties
	public Vector3 modelOffset = new Vector3( 0, -1.5f, 0 );
	/// <summary>
	/// Used in positionForAnimatedMount: x shifts the horse along the rider's right and y along the
	/// rider's forward, so the default places it 0.8 units behind the rider.
	/// </summary>
	public Vector3 mountOffset = new Vector3(0, -0.8f, 0);
	/// <summary>
	/// When false, positionController leaves the CharacterController sizes as set in the scene.
	/// </summary>
	public bool autoCalcCollider = true;
	
	/// <summary>
	/// Seconds from onActivate to finishAnimatedMount, and the dismount wait when the rider has no
	/// dismount clip.
	/// </summary>
	private float mountDelay = 1.5f;

	/// <summary>
	/// Chooses the fly ride animation in Awake and enables vertical movement for the rider while
	/// mounted.
	/// </summary>
	public bool canFly;
	private SkinnedMeshRenderer skinnedMesh;
	private CharacterController cc;

	private string walkAnim;
	private string rideAnim;
	public string rideAnimOverride;
	private string idleAnim;
	
	// CamInfo
	public float camTargetOffsetY = 0.9f;
	/// <summary>
	/// Swapped into CameraSmooth while the player rides; onMount saves the player's own values and
	/// onDismount restores them.
	/// </summary>
	public float camDistance;
	public float camHeight;
	public float camMinHeight;
	
	/// <summary>
	/// When set, the horse runs in track mode; its TrackNode becomes the first target in InitMount
	/// and again on each mount.
	/// </summary>
	public GameObject trackStart;
	/// <summary>
	/// Shown to the rider once, when a ridden track reaches its end.
	/// </summary>
	public string msgTrackFinished;
	
	/// <summary>
	/// Runs before Start, so audioSrc and the animation names exist before InitMount or any update.
	/// walkAnim prefers a walk2 clip if the animation has one, and rideAnim is fly for flying
	/// mounts, otherwise walk, unless rideAnimOverride is non-empty.
	/// </summary>
	private void Awake() 
	{
		// Add required audio sources
		audioSrc = (AudioSource)gameObject.AddComponent( typeof(AudioSource) );
		
		walkAnim = "walk2";
		if ( animation.GetClip( "walk2" ) == null )
		{
			walkAnim = "walk";
		}
		
		if ( canFly )
		{
			rideAnim = "fly";
		}
		else
		{
			rideAnim = "walk";
		}
		
		if ( rideAnimOverride != null && rideAnimOverride != string.Empty )
		{
			rideAnim = rideAnimOverride;
		}
		
		idleAnim = "idle";
	}
	
	// Use this for initialization
	void Start () 
	{
		if ( !initialized )
		{
			InitMount();
			
		}
	}
	
	/// <summary>
	/// Public so the horse can be set up before Start. It caches components, registers this horse
	/// with the child RidableTrigger, finds the mount point, sizes the controller and, on a track,
	/// aims at the first node.
	/// </summary>
	public void InitMount()
	{
		initialized = true;
		
		gameData = StateMgr.instance.gameData;
		
		worldRay = new Ray( Vector3.zero, Vector3.down );
		
		myTransform = transform;
		cc = (CharacterController)gameObject.GetComponent( typeof(CharacterController) );
		skinnedMesh = (SkinnedMeshRenderer)gameObject.GetComponentInChildren( typeof(SkinnedMeshRenderer) );
		
		// Setup mount trigger
		RidableTrigger rideTrigger = (RidableTrigger)gameObject.GetComponentInChildren( typeof(RidableTrigger) );
		if ( rideTrigger != null )
		{
			rideTrigger.setRidable( this );
		}
		
		// Get mount point
		if ( mountPointName == null || mountPointName == string.Empty )
		{
			objMountPoint = GameUtil.FindFromBase( gameObject, DEFAULT_MOUNT_POINT );
		}
		else
		{
			objMountPoint = GameUtil.FindFromBase( gameObject, mountPointName );
		}
		
		// Depends on skinnedMesh and cc having been fetched above.
		positionController();
		
		// Check for gameplay track
		if ( trackStart != null )
		{
			trackState = TRACK_STATE_START;
			setNextTrackNode( (TrackNode)trackStart.GetComponent( typeof(TrackNode) ) );
		}
	}
	
	// Track mode
	// ======================================================
	
	public TrackNode getCurrentTrackNode()
	{
		return currentTrackNode;
	}
	
	public float getCurrentNodeTime()
	{
		return currentNodeTime;
	}
	
	public void setCurrentNodeTime( float f )
	{
		currentNodeTime = f;
	}
	
    /// <summary>
    /// Starts a new leg: the start pose is the horse's current position, the end pose is the node's
    /// transform, and currentNodeTime restarts at 0. node must be non-null because its nodeTime is
    /// read.
    /// </summary>
    public void setNextTrackNode( TrackNode node )
    {
		// Update current node info
		currentTrackNode = node;
		nodeTotalTime = node.nodeTime;
		currentNodeTime = 0;
		
		nodeStartPos = myTransform.position;
		nodeStartRot = myTransform.rotation;
		
		nodeEndPos = node.transform.position;
		nodeEndRot = node.transform.rotation;
    }

	// ======================================================
	// End Track mode
	
	// Update is called once per frame
	void Update () 
	{
		// Track mode runs in Update, while standard mode runs in LateUpdate, which Unity calls
		// after every Update of the frame.
		if ( trackStart != null )
		{
			updateTrack();
		}
	}
	
	void LateUpdate()
	{
		// A non-null mountObjName means a remount is pending on the player.
		if ( StateMgr.instance.player.mountObjName != null )
		{
			remount();
		}

		if ( trackStart == null )
		{
		    updateStandard();    
		}
	}
	
	/// <summary>
	/// An empty name just clears the pending value. A name equal to this GameObject's name mounts
	/// this horse through onActivate and then clears the value, so the mount happens once; any
	/// other name is left for the horse it matches.
	/// </summary>
	private void remount()
	{
		if ( StateMgr.instance.player.mountObjName == string.Empty )
		{
			StateMgr.instance.player.mountObjName = null;
			return;
		}
		
		// Processed within mount script
		if ( StateMgr.instance.player.mountObjName == gameObject.name )
		{
			print( "Remounting" );
			onActivate();
			
			StateMgr.instance.player.mountObjName = null;
		}	
	}
	
	// Audio
	// ======================================================
	
	private void updateMoveSound( bool isMoving )
	{
		// Starts soundMovement only when audioSrc is silent, so calling this every frame does not
		// restart the clip; false stops playback.
		if ( isMoving )
		{
			if ( !audioSrc.isPlaying )
			{
				audioSrc.clip = soundMovement;
				audioSrc.Play();
			}
		}
		else
		{
			if ( audioSrc.isPlaying )
			{
				audioSrc.Stop();
			}
		}
	}
	
	// Std. Mode
	// ======================================================
	
	private void updateStandard()
	{
		// While ridden, the horse is a child of the rider, so zeroing localPosition keeps it on
		// the rider; animation and sound follow the rider's currentMoveSpeed.
		if ( rider != null )
		{
			myTransform.localPosition = Vector3.zero;
			
			if ( rider.currentMoveSpeed != 0 )
			{
				animation.CrossFade( rideAnim, 0.1f );
				updateMoveSound( true );
			}
			else
			{
				animation.CrossFade( idleAnim );
				updateMoveSound( false );
			}

		}
		else
		{			
			if ( doMove )
			{
				animation.CrossFade( walkAnim );
				
				Vector3 dir = targetPos - myTransform.position;
				// Flattening dir keeps the horse upright when the target is above or below it.
				dir.y = 0;
				
				float dist = 0;
				
				dir = dir.normalized;
				
				// The 2-second cap ends the walk even when the target is never reached.
				if ( Time.time - timeMoveStart > 2f )
				{
					doMove = false;
				}
				else if ( dir.magnitude > 0.01f )
				{
					dist = Vector3.Distance( targetPos, myTransform.position );
					
					// Example: a target 5 units away keeps the horse walking, while at 0.9 units
					// the walk ends.
					if ( dist > 1f )
					{
						Quaternion qRot = Quaternion.LookRotation( dir, Vector3.up );
						// Slerp by 0.1 turns a tenth of the remaining angle each frame, so the
						// turn slows as it closes.
						myTransform.rotation = Quaternion.Slerp( myTransform.rotation, qRot, 0.1f );
						
						move = myTransform.forward;
						// With forward flat, this moves 3 units per second horizontally while
						// pressing 3 units per second downward to keep the controller grounded.
						move.y = -1f;
						
						cc.Move( move * 3f * Time.deltaTime );
						
						updateMoveSound( true );
					}
					else
					{
						doMove = false;
					}
					
				}
				else
				{
					doMove = false;
				}

			}
			else
			{
				// Idle handling runs only within 100 units of the player; farther away the horse
				// neither animates nor falls.
				if ( Vector3.Distance( myTransform.position, StateMgr.instance.player.myTransform.position ) < 100f )
				{
					animation.CrossFade( idleAnim );
					if ( !mountStarted )
					{
						cc.Move( Physics.gravity * Time.deltaTime );
					}
					
				    updateMoveSound( false );
				}
			}
		}
	}

	// End Standard Mode
	// ======================================================
	
	// Track mode
	// ======================================================
	
	private void updateTrack()
	{
		if ( rider != null )
		{
            if (currentTrackNode == null)
			{
				animation.CrossFade( idleAnim );
				
				// Display msg that tracking mode has ended
				if ( trackState != TRACK_STATE_END 
					&& msgTrackFinished != null 
					&& msgTrackFinished != string.Empty )
				{
					rider.onGameMessage( gameObject.name + " says,\n \"" + msgTrackFinished + "\"", 3f );
				}
				
				trackState = TRACK_STATE_END;
				
				
				updateMoveSound( false );
			}
			else
			{
				trackState = TRACK_STATE_IN_PROGRESS;
				
				animation.CrossFade( rideAnim );
				updateMoveSound( true );
			
				currentNodeTime += Time.deltaTime;
			
				// Example: a nodeTime of 4 at 60 frames per second adds about 0.0042 per frame and
				// reaches 1 after 4 seconds. A nodeTime of 0 gives positive infinity, which is
				// clamped to 1, so that leg ends in one frame.
				float percent = currentNodeTime / nodeTotalTime;
			
				if ( percent > 1f )
				{
					percent = 1f;
				}
			
				// The rider is moved and the horse follows as its child. Position is lerped from
				// the leg's start, while rotation eases toward the node's rotation by deltaTime
				// each frame, so it may not match fully on arrival.
				rider.myTransform.position = Vector3.Lerp( nodeStartPos, nodeEndPos, percent );
				rider.myTransform.rotation = Quaternion.Slerp( rider.myTransform.rotation, nodeEndRot, Time.deltaTime );
			
				// An exact comparison works because percent was clamped to exactly 1.
				if ( percent == 1f ) // Reached node
				{
					// Move to next node
					if ( currentTrackNode.objNextNode != null )
					{
						// The next leg starts from the horse's current position, which is the node
						// just reached.
						setNextTrackNode( (TrackNode)currentTrackNode.objNextNode.GetComponent( typeof(TrackNode) ) );
					}
					else
					{
						currentTrackNode = null;
					}
				}
			}
		}
		else if ( trackState == TRACK_STATE_IN_PROGRESS || trackState == TRACK_STATE_END )
		{
			// Track state but no rider
			animation.CrossFade( rideAnim );
			
			// With no rider after the track has begun, the horse runs forward and upward; forward
			// plus half of up, normalized, climbs at about 26.6 degrees at moveSpeed.
			Vector3 dir = myTransform.forward.normalized + Vector3.up * 0.5f;
			cc.Move( dir.normalized * moveSpeed * Time.deltaTime );
		}
		else
		{
			// Idle
			animation.CrossFade( idleAnim );
			// Before the track starts and with no rider, the horse idles and falls under gravity.
			cc.Move( Physics.gravity * Time.deltaTime );
		}
	}

	// End Track Mode
	// ======================================================

	public void onSummon( ActorBase actor )
	{
		// Spawn in front of player
		Vector3 posTemp = actor.myTransform.position + ( actor.myTransform.forward * 2.5f );
		// getWorldPosition resolves a point 2.5 units ahead of the actor into targetPos, the place
		// the horse walks to after appearing.
		StateMgr.instance.getZoneInfo().getWorldPosition( posTemp, out targetPos );
		
		// Spawn on left side of screen
		posTemp = Camera.main.camera.transform.position;
		// The horse appears 5 units to the camera's left, then walks toward the point in front of
		// the actor for up to two seconds.
		posTemp += Camera.main.camera.transform.right * -5f;
		
		Vector3 posTemp2;
		StateMgr.instance.getZoneInfo().getWorldPosition( posTemp, out posTemp2 );
		posTemp2.y += 0.2f; // Hack to counter negative terrain bug. the horse may sink in ground if they are left/right leaning
		transform.position = posTemp2;
		
		
		// Rotate to face away from center
		Vector3 euler = Camera.main.camera.transform.eulerAngles;
		// Only the camera's yaw is copied, so the horse stands upright.
		euler.x = 0;
		euler.z = 0;
		transform.eulerAngles = euler;
		
		// Start moving
		doMove = true;
		timeMoveStart = Time.time;
	}
	
	public override void onActivate()
	{
		// IsInvoking is true while finishAnimatedMount or finishAnimatedDismount is still pending,
		// which blocks a second mount during either animation.
		if ( IsInvoking() )
		{
			return;
		}

        // Mounting is only allowed from the player's normal move state.
        if ( StateMgr.instance.player.moveState != ActorBase.STATE_NORMAL )
        {
            StateMgr.instance.player.onGameMessage( "You can't mount right now" );
            return;
        }

        print( "activate mount" );
		
		doMove = false;
		
		// Play mount anim
		// ----------------------
		actorMount = StateMgr.instance.player;
		// A max speed of zero holds the player still during the mount animation; onMount raises it
		// to moveSpeed.
		actorMount.setBaseAtt( ActorBase.ATT_MAX_MOVE_SPEED, 0f );

		positionForAnimatedMount();
        actorMount.modelMgr.queueAnimation(ModelMgr.ANIM_MOUNT, 0f);
		
		mountStarted = true;

		playMountSound();
		
		if ( actorMount.isPlayer() )
		{
			// Switch to 3rd person
			if ( PlayerOptions.camStyle == PlayerOptions.CAM_STYLE_FIRST )
			{
				PlayerOptions.camStyle = PlayerOptions.CAM_STYLE_3RD_RELATIVE;
				// Records that the camera style was forced, so onDismount brings back the option's
				// value.
				restoreCamStyle = true;
				actorMount.asPlayer().setupGameInput();
			}
			
			// Hide hair and head
        	actorMount.modelMgr.updateHeadAndHairVisibility(false);
		}
		
		// Calls onMount through finishAnimatedMount after mountDelay, 1.5 seconds by default.
		Invoke( "finishAnimatedMount", mountDelay );
	}
	
	/// <summary>
	/// Places the horse at the rider shifted by mountOffset along the rider's axes, copies the
	/// rider's rotation, then snaps it to the ground through the zone info using its controller.
	/// Example: a rider at the origin facing +z puts the horse at z = -0.8 before snapping.
	/// </summary>
	private void positionForAnimatedMount()
	{
		myTransform.position = actorMount.myTransform.position;
		myTransform.position += actorMount.myTransform.right * mountOffset.x;
		myTransform.position += actorMount.myTransform.forward * mountOffset.y;
		myTransform.eulerAngles = actorMount.myTransform.eulerAngles;
		
		Vector3 pos;
		StateMgr.instance.getZoneInfo().getWorldPosition( myTransform.position, out pos );
		StateMgr.instance.getZoneInfo().setWorldPositionWithController( pos, myTransform, cc );
	}
	
	/// <summary>
	/// Invoke takes only a method name, so this passes the stored actorMount to onMount.
	/// </summary>
	private void finishAnimatedMount()
	{
		onMount( actorMount );
	}

    /// <summary>
    /// Makes the horse a child of the rider at zero local offset, so the rider's movement carries
    /// the horse, and moves the rider's model onto the horse's mount point.
    /// </summary>
    public void onMount( ActorBase actor )
	{
		rider = actor;
		doMove = false;
		
		isRiderPlayer = rider.isPlayer();
		
		myTransform.parent = rider.myTransform; // Stick to rider
		
		myTransform.position = rider.myTransform.position;
		myTransform.localPosition = Vector3.zero;
		myTransform.localRotation = Quaternion.identity;
		
		// Give player extra move speed
		rider.setBaseAtt( ActorBase.ATT_MAX_MOVE_SPEED, moveSpeed );
		rider.setRidableInfo( this );
		rider.setState( ActorBase.STATE_RIDING );
		
		// Collisions between rider and horse are ignored while mounted and turned back on in
		// onDismount.
		Physics.IgnoreCollision( rider.gameObject.collider, collider );
		
		rider.modelMgr.getModel().transform.localPosition = modelOffset;
		rider.modelMgr.getModel().transform.parent = objMountPoint.transform;
		
		rider.modelMgr.stopAnimation( ModelMgr.ANIM_MOUNT );
		rider.modelMgr.queueAnimation( ModelMgr.ANIM_RIDE_IDLE, 0.15f );

		// The horse is removed from the player's targets while ridden; onDismount adds it back.
		StateMgr.instance.player.removeTarget( externalTargetInfo );
		
		mountStarted = false;
		
		if ( canFly )
		{
			rider.enableVerticalMove = true;
		}
		else
		{
			rider.enableVerticalMove = false;
		}
		
		
		// Use new cam info
		if ( isRiderPlayer )
		{
			// The player's camera values are saved before the horse's are applied.
			CameraSmooth cs = (CameraSmooth)Camera.main.camera.GetComponent( typeof(CameraSmooth) );
			playerCamHeight = cs.height;
			playerCamDistance = cs.distance;
			playerCamMinHeight = cs.minHeight;
			
			cs.height = camHeight;
			cs.distance = camDistance;
			cs.minHeight = camMinHeight;
			
			StateMgr.instance.getGuiOverlayGame().setShowActionBar( false );
		}
		
		if ( trackStart != null )
		{
			// Every mount restarts the track from trackStart, with the first leg measured from the
			// current position.
			setNextTrackNode( (TrackNode)trackStart.GetComponent( typeof(TrackNode) ) );
		}
    }

	/// <summary>
	/// Creates the child AudioSource on first use and reuses it afterward; nothing plays when
	/// soundOnMount is unset.
	/// </summary>
	public void playMountSound()
	{
		if ( soundOnMount != null )
		{
			if ( objMountSound == null )
			{
				objMountSound = new GameObject( "soundOnMount" );
				objMountSound.transform.parent = myTransform;
				objMountSound.transform.localPosition = Vector3.zero;
				srcMountSound = (AudioSource)objMountSound.AddComponent( typeof(AudioSource) );
				srcMountSound.clip = soundOnMount;
				srcMountSound.loop = false;
			}
			
			srcMountSound.Play();
		}
	}

	// Unmount
	// ------------------
	public void onActionDismount()
	{	
		// Ignored while a mount or dismount Invoke is pending; on a track, dismounting waits until
		// trackState is END.
		if ( IsInvoking() )
		{
			return;
		}
		
		if ( trackStart != null && trackState != TRACK_STATE_END )
		{
			rider.onGameMessage( "You can't dismount here", 2f );
			return;
		}
		
		rider.modelMgr.queueAnimation( ModelMgr.ANIM_DISMOUNT );
		
		// The wait is one second less than the dismount clip's length, for example 1.5 seconds for
		// a 2.5-second clip, or mountDelay when there is no clip.
		if (rider.modelMgr.modelAnimation[ModelMgr.ANIM_DISMOUNT] != null)
		{
			Invoke("finishAnimatedDismount", rider.modelMgr.modelAnimation[ModelMgr.ANIM_DISMOUNT].length - 1);
		}
		else
		{
			Invoke( "finishAnimatedDismount", mountDelay );
		}
	}
	
	/// <summary>
	/// Ends the dismount by returning the rider to STATE_NORMAL and stopping the dismount
	/// animation.
	/// </summary>
	private void finishAnimatedDismount()
	{
		rider.modelMgr.stopAnimation( ModelMgr.ANIM_DISMOUNT );
		rider.setState( ActorBase.STATE_NORMAL );
	}
	
	/// <summary>
	/// Reverses onMount: restores the rider's base speed, unparents the horse, returns the model to
	/// the rider, snaps both controllers to the ground and sends the horse walking away.
	/// </summary>
	public void onDismount()
	{
		// Restore move speed
		rider.setBaseAtt( ActorBase.ATT_MAX_MOVE_SPEED, rider.getBaseMoveSpeed() );
		rider.setRidableInfo( null );
		
		myTransform.parent = null;
		
		Vector3 euler = myTransform.eulerAngles;
		// Only yaw is kept, dropping any tilt picked up while parented.
		myTransform.rotation = Quaternion.Euler( 0, euler.y, 0 );
		
		rider.modelMgr.getModel().transform.parent = rider.myTransform;
		rider.modelMgr.getModel().transform.localScale = new Vector3( 1, 1, 1 );
		rider.modelMgr.getModel().transform.localPosition = Vector3.zero;
		rider.modelMgr.getModel().transform.localRotation = Quaternion.identity;
		
		euler = rider.myTransform.eulerAngles;
		rider.myTransform.rotation = Quaternion.Euler( 0, euler.y, 0 );
		
		positionController();
		rider.controller.radius = rider.controllerBaseRadius;
		
		// The horse walks toward a point 2.5 units to its left and 1 unit ahead, for up to two
		// seconds.
		Vector3 posLeftSide = myTransform.position - myTransform.right * 2.5f;
		targetPos = posLeftSide + myTransform.forward;
		doMove = true;
		timeMoveStart = Time.time;
		
		Vector3 temp;
		StateMgr.instance.getZoneInfo().getWorldPosition( myTransform.position, out temp );
		StateMgr.instance.getZoneInfo().setWorldPositionWithController( temp, myTransform, cc );
		
		// The rider is placed at the model's mesh-center mount point and snapped with the rider's
		// own controller.
		StateMgr.instance.getZoneInfo().setWorldPositionWithController( 
			rider.modelMgr.getMountPoint( ModelMgr.MOUNT_MESH_CENTER ).transform.position, 
			rider.myTransform, 
			rider.controller );
			
		Physics.IgnoreCollision( rider.gameObject.collider, collider, false );
		
		StateMgr.instance.player.addTarget( externalTargetInfo );
		
		if ( canFly )
		{
			rider.enableVerticalMove = false;
		}
		
		// Original
		if ( isRiderPlayer )
		{
			CameraSmooth cs = (CameraSmooth)Camera.main.camera.GetComponent( typeof(CameraSmooth) );
			cs.height = playerCamHeight;
			cs.distance = playerCamDistance;
			cs.minHeight = playerCamMinHeight;
			StateMgr.instance.getGuiOverlayGame().setShowActionBar( true );
			rider.modelMgr.updateHeadAndHairVisibility(false);
		
			// Only resets the camera style if onActivate forced third person.
			if ( restoreCamStyle )
			{
				restoreCamStyle = false;
				PlayerOptions.camStyle = PlayerOptions.optionCameraStyle.getValue();
				rider.asPlayer().setupGameInput();
			}
		
			rider.modelMgr.updateHeadAndHairVisibility(false);
		}
		
		// Clearing rider sends updateStandard and updateTrack back to their riderless branches.
		rider = null;
	}

	// Collisions
	// ======================================================
	
	public void OnRidableTrigger( Collider other )
	{
		// Check player or npc
		if ( rider == null )
		{
			return;
		}
		
		// A ridden horse knocks down any NPC it touches unless that NPC is already down; hitting
		// terrain layers instead knocks down the rider, calls setDelayMoveRestore with 1.5 and
		// sets the rider to STATE_NORMAL.
		if ( other.gameObject.layer == TagInfo.LAYER_NPC ) // Hit NPC
		{
			ActorBase actor = (ActorBase)other.gameObject.GetComponent( typeof(ActorBase) );
			
			if ( !actor.isKnockedDown )
			{
                Ability ability = GameDataMgr.instance.gameDataLoader.getAbility( "A137" ); // Horse Stunned - KnockDown				
				actor.processAbilityEffects( null, ability, 2 );
				// The event manager is notified so listeners see the ability as received.
				StateMgr.instance.gameEventMgr.notifyAbilityReceived( actor.getExternalTargetInfo(), ability );
				
			}
		}
		else if (other.gameObject.layer == TagInfo.LAYER_TERRAIN_WORLD
			|| other.gameObject.layer == TagInfo.LAYER_TERRAIN_OBJECT
			|| other.gameObject.layer == TagInfo.LAYER_TERRAIN_DETAIL_MEDIUM)
		{
			if (!rider.isKnockedDown)
			{
				Ability abilityTemp = GameDataMgr.instance.gameDataLoader.getAbility("A137"); // Horse Stunned - KnockDown				
				rider.processAbilityEffects(null, abilityTemp, 2);
				StateMgr.instance.gameEventMgr.notifyAbilityReceived(rider.getExternalTargetInfo(), abilityTemp);

				rider.setDelayMoveRestore(1.5f);
				rider.setState(ActorBase.STATE_NORMAL);
			}
		}
		
	}
	
	// ======================================================
	// End Collisions

	public void positionController()
	{
		// Fits the CharacterController to the skinned mesh's world bounds: height equals the
		// bounds height, and radius is that height divided by 2.5, at least 0.5 and no more than
		// the height. Example: 2 units tall gives radius 0.8, while 1 unit gives 0.4, raised to
		// 0.5.
		if ( !autoCalcCollider )
		{
			return;
		}
		
		Bounds b = skinnedMesh.bounds;

		cc.height = b.size.y;
		
		float width = b.size.y;
		cc.radius = width / 2.5f;
		if ( cc.radius < 0.5f )
		{
			cc.radius = 0.5f;
		}
		if ( cc.radius > cc.height )
		{
			cc.radius = cc.height;
		}
		
		// The bounds center is in world space, so subtracting the position turns it into an
		// offset.
		cc.center = b.center - transform.position;
	}
	
	// Vars
	private bool isRiderPlayer;
	
	// AudioSource
	public AudioClip soundMovement;
	/// <summary>
	/// Added in Awake and used for the movement sound.
	/// </summary>
	public AudioSource audioSrc;
	
    public AudioClip soundOnMount;
	private AudioSource srcMountSound;
	private GameObject objMountSound;
	private GameObject objMountPoint;
	
	// Cam var
	private Transform playerCamTarget;
	/// <summary>
	/// Player camera values saved in onMount and restored in onDismount.
	/// </summary>
	private float playerCamDistance;
	private float playerCamHeight;
	private float playerCamMinHeight;
	
	// Movement
	private Vector3 move;
	
	// Mounting
	private ActorBase actorMount;
	
	// Node
	// ================
	private Vector3 nodeStartPos;
	private Quaternion nodeStartRot;
	
	private Vector3 nodeEndPos;
	private Quaternion nodeEndRot;
	
	/// <summary>
	/// Becomes null after the last node, which updateTrack treats as the track's end.
	/// </summary>
	private TrackNode currentTrackNode;
	
	private float nodeTotalTime;
	private float currentNodeTime;
	
	private bool restoreCamStyle = false;
	
	public int trackState = TRACK_STATE_START;
}
