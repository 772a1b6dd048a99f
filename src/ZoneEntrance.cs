/*
 * A trigger that moves the player into another zone when activated, guarded by a lock level that a
 * key item or a pick-lock effect can clear. PreLoadGame looks up the game manager, player and game
 * data and sets the starting lock, and it must run before PostLoadGameLate, which restores the
 * lock state from the persister, reapplies the time-based lock and adds a map label. PreSaveGame
 * writes the same lock values back. When the entrance leads into or out of a template zone, onZone
 * passes the return point and template contents through a data table keyed by zone id.
 */
using System.Collections;
using UnityEngine;

public class ZoneEntrance : Activatable
{
	/// <summary>
	/// Keys into the template data table; the template entrance writes all of them, and the
	/// template exit reads back only the return keys.
	/// </summary>
	public static string TEMPLATE_TARGET_ZONE_ID = "targetZoneId" ;
	public static string TEMPLATE_TARGET_ZONE_NAME = "targetZoneName" ;
	public static string TEMPLATE_NPC1 = "npc1" ;
	public static string TEMPLATE_NPC2 = "npc2" ;
	public static string TEMPLATE_NPC3 = "npc3" ;
	public static string TEMPLATE_NPC4 = "npc4" ;
	public static string TEMPLATE_CHEST1 = "chest1" ;
	public static string TEMPLATE_CHEST2 = "chest2" ;
	public static string TEMPLATE_CHEST3 = "chest3" ;
	public static string TEMPLATE_CHEST4 = "chest4" ;
	public static string TEMPLATE_LOCK_LEVEL = "lockLevel" ;
	public static string TEMPLATE_ITEM_ID_KEY = "itemIdKey" ;
	public static string TEMPLATE_DISARM_LEVEL = "disarmLevel";
	public static string TEMPLATE_CHEST_TRAP = "chestTrap";
	public static string TEMPLATE_RETURN_ZONE_ID = "returnZoneId" ;
	public static string TEMPLATE_RETURN_POS = "returnPos" ;
	public static string TEMPLATE_RETURN_FACING = "returnFacing" ;
	public static string TEMPLATE_ENTRANCE_ID = "entranceId" ;

	// inspector properties
	public bool isTemplateExit = false;
	public string targetZoneId;
	public string targetObjectName = string.Empty ;
	public Vector3 targetPos;
	public float facing;
	/// <summary>
	/// Game hours, where -1 disables the hour. With both hours set, resetLockForGameTime locks only
	/// inside the window from hourLocked to hourUnlocked.
	/// </summary>
	public int hourLocked = -1;
	public int hourUnlocked = -1;
	public int lockLevel;
	/// <summary>
	/// Runtime lock, where 0 or less means open. It is saved as userDataInt1.
	/// </summary>
	public int currentLockLevel;
	public string keyItemId;
	public bool showMapLabel = true;
	/// <summary>
	/// The label uses this fixed position only when both x and y are above -1; otherwise the
	/// position is computed from the zone map.
	/// </summary>
	public Vector2 forceMapPos = new Vector2(-1,-1);
	
	// if isTargetTemplate, then
	public bool isTargetTemplate = false;
	public string templateZoneName = string.Empty ;
	public string templateNpcId1 = string.Empty ;
	public string templateNpcId2 = string.Empty ;
	public string templateNpcId3 = string.Empty ;
	public string templateNpcId4 = string.Empty ;
	public string templateChestId1 = string.Empty ;
	public string templateChestId2 = string.Empty ;
	public string templateChestId3 = string.Empty ;
	public string templateChestId4 = string.Empty ;
	public int templateLockLevel ;
	public int templateDisarmLevel;
	public string templateChestTrap = string.Empty;
	public string templateItemIdKey = string.Empty ;

	private GameObject gameMgr ;
	private GuiOverlayGame guiGame ;
	private StateMgr stateMgr ;
	private GameDataLoader gameData ;
	private GameObject playerObj ;
	private ActorPlayer player ;
	/// <summary>
	/// Game tick at which a key or a pick opened the lock, or -1 for none. While fewer than 12
	/// hours of ticks have passed, the load-time relock is skipped.
	/// </summary>
	private int tickUnlocked = -1 ;
	private ZoneEntranceTimeListener timeListener ;

	private void Awake()
	{
		// Sets the trigger sphere radius to 1 when a SphereCollider is present.
		SphereCollider sc = (SphereCollider) GetComponent( typeof( SphereCollider ) );
		if( sc != null )
		{
			sc.radius = 1f;
		}
	}

	private void PreLoadGame()
	{
		gameMgr = GameObject.Find( "GameMgr" );
		stateMgr = (StateMgr) gameMgr.GetComponent( typeof( StateMgr ) );
		gameData = stateMgr.gameData ;
		guiGame = (GuiOverlayGame) gameMgr.GetComponent( typeof( GuiOverlayGame ) );
		playerObj = GameObject.Find( ActorPlayer.PLAYER_GAME_OBJECT );
		player = (ActorPlayer) playerObj.GetComponent(typeof( ActorPlayer));

		// The renamed object later drives both the map label and the name check in
		// resetLockForGameTime.
		if(isTargetTemplate && templateZoneName != null)
		{
			name = templateZoneName;
		}

		// Starts at the full lock level. PostLoadGameLate overwrites it only if saved data was
		// restored.
		currentLockLevel = lockLevel ;
		timeListener = new ZoneEntranceTimeListener(this) ;
	}

	private void PostLoadGameLate()
	{
		Persister persister = getPersister() ;
		if( persister != null )
		{
			if( persister.dataRestored )
			{
				currentLockLevel = persister.userDataInt1 ;
				tickUnlocked = persister.userDataInt2;
			}

			// Entrances are persisted because their customized names show up. So, persist the lock too.
			persister.setPersistAlways( true ) ;

			// reset the lock if it's time 
			resetLockForGameTime();
		}
		else
		{
			print( "Warning: Zone Entrance " + this.gameObject.name + " has no persister!" ) ;
		}

		//
		// create a map label
		//
		string labelText = this.gameObject.name ;
		if( this.isTargetTemplate )
		{
			labelText = this.templateZoneName ;
		}
		if( this.showMapLabel )
		{
			// use the hard coded position instead of the calculated one if we have one
			if( this.forceMapPos.x > -1f && this.forceMapPos.y > -1f )
			{
				StateMgr.instance.getGuiOverlayGame().guiMap.createMapLabel( labelText, this.forceMapPos ) ;
			}
			else
			{
				// With no map info for the zone and no forced position, no label is created.
				if( StateMgr.instance.getZoneInfo().findMapInfo() )
				{
					Vector2 calculatedPos = StateMgr.instance.getZoneInfo().getMapCoordinates( transform.position ) ;
					StateMgr.instance.getGuiOverlayGame().guiMap.createMapLabel( labelText, calculatedPos ) ;
				}
			}
		}
	}

	private void resetLockForGameTime() // with exception for ticks
	{
		// if the lock was picked recently, don't reset it
		if( tickUnlocked > -1)
		{
			int currentTick = StateMgr.instance.gameTick ;
			int deltaTicks = currentTick - tickUnlocked ;
			// Example: if unlocked at tick 100 and fewer than 12 hours' worth of ticks have passed
			// since, the lock stays open.
			if( deltaTicks < StateMgr.getTotalTicksForHours(12) )
			{
				return ;
			}
		}
		// This method only ever locks, never unlocks. With only hourLocked set, the entrance is
		// locked on every load; with only hourUnlocked set, nothing changes.
		if( hourLocked > -1 && hourUnlocked > -1 )
		{
			// lock it if it's in the correct logical window
			if( StateMgr.instance.isInTimeWindow( hourLocked, hourUnlocked ) )
			{
				currentLockLevel = lockLevel ;
			}
		}
		else if( hourLocked > -1 )
		{
			// just lock it during the correct hour
			currentLockLevel = lockLevel ;
		}
		// This name check runs last, so it overrides any lock applied above.
		if(name == "Bruno's Blades")
		{
			currentLockLevel = 0; // Don't lock the shop entrance
		} 
	}

	public void PreSaveGame()
	{
		Persister persister = getPersister();
		if( persister != null )
		{
			persister.userDataInt1 = currentLockLevel ;
			persister.userDataInt2 = tickUnlocked ;
		}
	}

	public override void onActivate()
	{
		// Opening the lock with a key does not enter the zone; the player must activate again, and
		// only then does the else branch call onZone.
		if( this.currentLockLevel > 0 )
		{
			// pick lock mebby
			if( keyItemId != null && keyItemId != string.Empty )
			{
				if( player.inventory.hasItem( keyItemId ) )
				{
					Item keyItem = gameData.getItem( keyItemId ) ;
					guiGame.guiMessageGame.ShowMessage( "The " + keyItem.name + " unlocks the door." );
					player.inventory.consumeItem( keyItem );
					this.currentLockLevel = 0 ;
					this.tickUnlocked = StateMgr.instance.gameTick ;
					guiGame.onTarget( gameObject );
				}
				else
				{
					guiGame.guiMessageGame.ShowMessage( "You need a key." );
				}
			}
			else
			{
				guiGame.guiMessageGame.ShowMessage( "The entrance is locked." );
			}
		}
		else
		{
			onZone() ;
		}
	}

	private void onZone()
	{
		// if we're entering a template, prepare the target:
		if( isTemplateExit ) {
			
			// The table is keyed by the current zone id, which matches the targetZoneId that the
			// template entrance used when it wrote the table. The facing was stored as a string,
			// so it is parsed here.
			string tableId = getDataTableId( StateMgr.instance.getZoneInfo().getZoneId() );
			Hashtable tempData = StateMgr.instance.dataMgr.getDataTable(tableId).htData;
			targetZoneId = (string)tempData[TEMPLATE_RETURN_ZONE_ID];
			targetPos = (Vector3)tempData[TEMPLATE_RETURN_POS] ;
			facing = float.Parse((string)tempData[TEMPLATE_RETURN_FACING] );
			// nothing else
			
		} else if( isTargetTemplate ) {
			
			// grab the datatable
			DataMgr dataMgr = StateMgr.instance.dataMgr ;
			string tableId = getDataTableId(targetZoneId);
			// The table is cleared and refilled on each entry and marked persistent, so the
			// template zone reads fresh values for this entrance.
			DataTable dataTable = dataMgr.getDataTable( tableId, true );
			dataTable.persistent = true ;
			
			Hashtable htData = dataTable.htData ;
			htData.Clear() ;
			
			htData[TEMPLATE_TARGET_ZONE_ID] = this.targetZoneId ;
			htData[TEMPLATE_TARGET_ZONE_NAME] = this.templateZoneName ;
			htData[TEMPLATE_NPC1] = this.templateNpcId1 ;
			htData[TEMPLATE_NPC2] = this.templateNpcId2 ;
			htData[TEMPLATE_NPC3] = this.templateNpcId3 ;
			htData[TEMPLATE_NPC4] = this.templateNpcId4 ;
			
			htData[TEMPLATE_CHEST1] = this.templateChestId1 ;
			htData[TEMPLATE_CHEST2] = this.templateChestId2 ;
			htData[TEMPLATE_CHEST3] = this.templateChestId3 ;
			htData[TEMPLATE_CHEST4] = this.templateChestId4 ;
			htData[TEMPLATE_LOCK_LEVEL] = this.templateLockLevel ;				
			htData[TEMPLATE_ITEM_ID_KEY] = this.templateItemIdKey ;				
			htData[TEMPLATE_DISARM_LEVEL] = this.templateDisarmLevel ;
			htData[TEMPLATE_CHEST_TRAP] = this.templateChestTrap;			
			
			// the zone to return to
			htData[TEMPLATE_RETURN_ZONE_ID] = StateMgr.instance.getZoneInfo().getZoneId() ;
			
			// position
			Vector3 playerPos = playerObj.transform.position;
			Vector3 playerForward = playerObj.transform.forward;
			// Since forward is a unit vector, the return point is one unit behind the player and
			// raised 0.2. Example: a player at (5,0,5) facing +z returns at (5,0.2,4).
			Vector3 deltaPos = playerPos - playerForward;
			deltaPos.y += 0.2f;
			htData[TEMPLATE_RETURN_POS] = (Vector3)deltaPos;

			// facing
			htData[TEMPLATE_RETURN_FACING] = (playerObj.transform.eulerAngles.y + 180f).ToString() ;
			htData[TEMPLATE_ENTRANCE_ID] = getPersister().persistId ;
		}
		
		// push the state
		stateMgr.TransitionToZone( targetZoneId, targetPos, facing, targetObjectName );
	}

	public void onGameTime(float t)
	{
		// If both hours are the same, the unlock check runs second and wins. Clearing tickUnlocked
		// there means a later reload is not held open by an old pick.
		if( hourLocked > -1 && StateMgr.instance.isExactGameHour( hourLocked ) )
		{
			currentLockLevel = lockLevel ;
		}
		if( hourUnlocked > -1 && StateMgr.instance.isExactGameHour( hourUnlocked ) )
		{
			currentLockLevel = 0 ;
			tickUnlocked = -1 ;
		}
	}

	public static string getDataTableId( string zoneId )
	{
		// Example: zone id "cave" gives "template_cave". Both the template entrance and the
		// template exit derive the table name this way.
		return "template_" + zoneId ;
	}

	public void processObjectEffect( ObjectEffect oe )
	{
		if( oe.effect.type == Effect.EFFECT_PICK_LOCK )
		{
			if( this.currentLockLevel <= 0 )
			{
				oe.srcActor.onGameMessage( "The entrance is unlocked." ) ;
			}
			else
			{
				// The pick succeeds when power is at least the lock level. Example: power 3 opens
				// lock 3, but power 2 fails. Picking never enters the zone.
				if( oe.power >= this.currentLockLevel )
				{
					this.currentLockLevel = 0 ;
					this.tickUnlocked = StateMgr.instance.gameTick ;
					oe.srcActor.onGameMessage( "You opened the lock." ) ; 

					// play pickLock animation
					this.guiGame.onTarget( gameObject );
				}
				else
				{
					oe.srcActor.onGameMessage( "You failed to open the lock." ) ; 
				}
			}
		}
		else
		{
			oe.srcActor.onGameMessage( "No effect." ) ;
		}
	}
	
	// Displays a cyan outline of the entrance area
	void OnDrawGizmos()
	{
		// Editor-only marker: a 1x4x1 box at the entrance and a 4-unit ray along its forward
		// direction.
		Gizmos.color = Color.cyan;
		Gizmos.DrawCube( transform.position, new Vector3( 1f, 4f, 1f ) ) ;
		
		// direction vector
		Vector3 dVector = transform.TransformDirection( Vector3.forward ) * 4f ;
		Gizmos.DrawRay( transform.position, dVector ) ;
	}

}
