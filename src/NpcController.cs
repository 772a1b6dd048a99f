/*
 * Runs an NPC or pet actor as a small state machine that ticks at most four times per second. Pets
 * switch between following the player and fighting the player's enemy; other NPCs roam, fight,
 * flee, follow or always flee. Each branch picks a goal and calls moveToTarget, which either heads
 * straight for it or walks an A* path from the zone's PathMgr. The controller only writes
 * actorNpc.targetPos and currentMoveSpeed for the actor to act on. findTarget and callForHelp scan
 * player.listTargets, so an aggroed NPC can pull nearby friendly NPCs into its fight.
 */
using System;
using System.Linq;
using UnityEngine;

public class NpcController
{
	/// <summary>
	/// Pets keep inside this band around the player: beyond 3.5 units they close in, under 1.5 they
	/// back away, and in between they stand still.
	/// </summary>
	private static float MAX_FOLLOW_DIST = 3.5f;
	private static float MIN_FOLLOW_DIST = 1.5f;

	/// <summary>
	/// State ids are compared with ==, and other controllers read them too: callForHelp skips NPCs
	/// whose state is STATE_FLEE_ALWAYS.
	/// </summary>
	public static int STATE_ROAM = 0;
	public static int STATE_FIGHT = 1;
	public static int STATE_FLEE = 2;
	public static int STATE_FOLLOW = 3;
	public static int STATE_FLEE_ALWAYS = 4;

	private ActorNPC actorNpc;
	private ActorPlayer player;
	
	public int state;

	private ZoneInfo zoneInfo;
	private float distanceToTarget;

	/// <summary>
	/// handleRoam sets this, and the next roam point is picked once roamDelay seconds have passed;
	/// flee-always also resets it on every flee step.
	/// </summary>
	public float timeLastRoam;
	/// <summary>
	/// Set by setState on entering STATE_FLEE; UpdateNonPet measures the flee phases from it.
	/// </summary>
	private float timeFlee;

	public bool enableDirectMove;

	public GameObject[] pathNodesObj;
	public Node[] currentPathNodes;
	/// <summary>
	/// Index of the path node being walked to; -1 means the last path search failed, so direct
	/// movement is used until the target's closest node changes.
	/// </summary>
	public int currentPathNodeTargetIndex;

	public GameObject objClosestToTarget;
	public GameObject objClosestToMe;

	/// <summary>
	/// The path is recomputed only when the node closest to the target differs from this cached
	/// one.
	/// </summary>
	public Node lastNodeClosestToTarget;

	public Vector3 roamTargetPos;

	private float timeNextUpdate;
	
	/// <summary>
	/// Scratch fields reused across calls; myPos is refreshed at the start of each update and of
	/// moveToTarget.
	/// </summary>
	private float scratchDist;
	private Vector3 diff;
	private Vector3 myPos;
	
	
	/// <summary>
	/// Pets start in STATE_FOLLOW and all others in STATE_ROAM, with no target; StateMgr.instance
	/// must already hold the player and zone info.
	/// </summary>
	public NpcController(ActorNPC actorNpc)
	{
		this.actorNpc = actorNpc;
		this.player = StateMgr.instance.player;
		actorNpc.targetInfo = null;


		if(actorNpc.isPet) 
		{
			state = STATE_FOLLOW;
		}
		else
		{
			state = STATE_ROAM;
		}

		zoneInfo = StateMgr.instance.getZoneInfo();


	}

	
	public void onControllerUpdate()
	{


		if(timeNextUpdate > Time.time) 
		{
			return;
		}
		// The next decision is allowed 0.25 seconds later, which limits decisions to four per
		// second.
		timeNextUpdate = Time.time + 0.25f;
		
		
		// During a cutscene the AI, scripts and call for help are all skipped, but the throttle
		// above has already advanced.
		if(StateMgr.instance.cutSceneActive) 
		{
			return;
		}
		
		if(actorNpc.isPet) 
		{
			UpdatePet();
		}
		else
		{
			UpdateNonPet();
		}




		//Run Script Logic/////////
		if(actorNpc.scriptMgr != null) 
		{
			// Scripts run after the state logic, so they see the state chosen on this tick.
			actorNpc.scriptMgr.onUpdate();
		}



		// An aggroed NPC alerts its friends on every tick; callForHelp returns early for pets.
		if(actorNpc.isAggro) 
		{
			callForHelp();
		}

	}

	/// <summary>
	/// Pets act only in STATE_FOLLOW and STATE_FIGHT; in any other state this does nothing.
	/// </summary>
	private void UpdatePet()
	{
		myPos = actorNpc.myTransform.position;

		if(state == STATE_FOLLOW) 
		{

			if(player.targetInfo != null && player.targetInfo.isEnemy(player)) 
			{
				actorNpc.targetInfo = player.targetInfo;
			}

			if(actorNpc.targetInfo != null) 
			{
				// The pet starts fighting when its target is an aggroed NPC, or when the player is
				// auto-attacking and the target is not the player's own target info.
				if(actorNpc.targetInfo.isAggroNPC()) 
				{
					state = STATE_FIGHT;
					actorNpc.isAggro = true;
				}
				else if(player.isAutoAttack && actorNpc.targetInfo != player.getExternalTargetInfo()) 
				{
					state = STATE_FIGHT;
					actorNpc.isAggro = true;
				}
			}



			// At 5 units the pet targets the player and moves at full speed, at 1 unit the -1
			// multiplier backs it off, and at 2.5 units it stops. Both moving branches replace any
			// enemy target with the player.
			scratchDist = Vector3.Distance(myPos, player.myTransform.position);
			if(scratchDist > MAX_FOLLOW_DIST) 
			{
				actorNpc.targetInfo = player.getExternalTargetInfo();
				moveToTarget(1.0f);
			}
			else if(scratchDist < MIN_FOLLOW_DIST) 
			{
				actorNpc.targetInfo = player.getExternalTargetInfo();
				moveToTarget(-1.0f);
			}
			else
			{
				// Inside the band it drops a player-controlled target but keeps an enemy target.
				if(actorNpc.targetInfo != null && actorNpc.targetInfo.isPlayerControlled()) 
				{
					actorNpc.targetInfo = null;
				}
				actorNpc.currentMoveSpeed = 0.0f;
			}

		}
		else if(state == STATE_FIGHT) 
		{
			// The fight ends when verifyTarget fails; the pet goes back to following.
			if(verifyTarget()) 
			{
				actorNpc.targetPos = actorNpc.targetInfo.t.position;
				distanceToTarget = Vector3.Distance(myPos, actorNpc.targetPos);
				// Inside attack range the pet stops and attacks whenever the attack timer allows;
				// otherwise it chases at full speed.
				if(distanceToTarget < actorNpc.getCurrentAtt(ActorBase.ATT_ATTACK_RANGE)) 
				{
					actorNpc.currentMoveSpeed = 0.0f;
					
					if(actorNpc.attackTimer.isReadyAttackBegin()) 
					{
						actorNpc.onPrimaryAttackBegin();
					}
				}
				else
				{
					moveToTarget(1.0f);
				}
			}
			else 
			{
				clearTarget(STATE_FOLLOW);
			}
		}
	}
	
	
	/// <summary>
	/// The states are tested with separate ifs in order. A branch that switches to a state tested
	/// later, such as roam to fight through findTarget, runs that state's branch on the same tick.
	/// </summary>
	private void UpdateNonPet()
	{
		myPos = actorNpc.myTransform.position;


		if(state == STATE_ROAM)
		{
			findTarget();

			if(state == STATE_ROAM)  // state can be changed when findTarget is called
			{

				if(Time.time > timeLastRoam + actorNpc.roamDelay) 
				{
					handleRoam();
				}
				// Only horizontal distance counts: within 1.5 units the roam point is reached,
				// otherwise the NPC walks toward it at half speed.
				diff = myPos - roamTargetPos;
				diff.y = 0.0f;
				if(diff.magnitude < 1.5f) 
				{
					actorNpc.currentMoveSpeed = 0.0f;
				}
				else
				{
					moveToTarget(0.5f);
				}
			}


		}
		
		if(state == STATE_FIGHT) 
		{
			if(verifyTarget()) 
			{
				actorNpc.targetPos = actorNpc.targetInfo.t.position;
				distanceToTarget = Vector3.Distance(myPos, actorNpc.targetPos);
				if(distanceToTarget < actorNpc.getCurrentAtt(ActorBase.ATT_ATTACK_RANGE)) 
				{
					actorNpc.currentMoveSpeed = 0.0f;

					// The NPC attacks only while listEvtInfo has fewer than 4 entries, and chases
					// only while it is empty.
					if(actorNpc.attackTimer.isReadyAttackBegin() && actorNpc.listEvtInfo.Count < 4) 
					{
						actorNpc.onPrimaryAttackBegin();
					}
				}
				else if(actorNpc.listEvtInfo.Count < 1)
				{
					moveToTarget(1.0f);
				}
			}
			else 
			{
				clearTarget(STATE_ROAM);
			}
		}
		if(state == STATE_FLEE) 
		{
			if(verifyTarget()) 
			{
				actorNpc.targetPos = actorNpc.targetInfo.t.position;
				
				// Flee phases: for the first 3 seconds the NPC backs away at 35% of max speed, up
				// to 7 seconds it stands still, and after that it fights. Fleeing at t=10, it is
				// backing at t=12, standing at t=15 and fighting at t=17.1.
				float time = Time.time - timeFlee;
				if(time < 3) 
				{
					actorNpc.currentMoveSpeed = -0.35f * actorNpc.getCurrentAttWithPercentModifier(ActorBase.ATT_MAX_MOVE_SPEED);
				}
				else if(time < 7) 
				{
					actorNpc.currentMoveSpeed = 0.0f;
				}
				else
				{
					setState(STATE_FIGHT);
				}
			
				actorNpc.controller.slopeLimit = 40.0f;
				// It keeps calling for help on every flee tick.
				callForHelp();
			}
			else 
			{
				clearTarget(STATE_ROAM);
			}
		}
		if(state == STATE_FOLLOW) 
		{
			// A following non-pet only closes in beyond 3.5 units and never backs off; findTarget
			// can still switch it to fighting.
			if(Vector3.Distance(myPos, player.myTransform.position) > MAX_FOLLOW_DIST) 
			{
				actorNpc.targetInfo = player.getExternalTargetInfo();
				moveToTarget(1.0f);
			}
			else
			{
				actorNpc.currentMoveSpeed = 0.0f;
			}
			
			findTarget();
		}
		if(state == STATE_FLEE_ALWAYS) 
		{
			// The NPC flees from the first target other than itself (matched by object name)
			// within 10 units. It aims 5 to 15 units directly away, with up to ±0.375 random
			// jitter on x and z before normalizing.
			bool fleeing = false;
			foreach(TargetInfo targetInfo in player.listTargets)
			{
				if(targetInfo.actor == null || targetInfo.obj.name == actorNpc.gameObject.name) continue;
				
				if(Vector3.Distance(myPos, targetInfo.t.position) >= 10.0f) continue;
					
				//Flee
				Vector3 enemyPos = targetInfo.t.position;
				Vector3 diff = myPos - enemyPos;
				diff = diff.normalized;
				diff.x += (UnityEngine.Random.value - 0.5f) * 0.75f;
				diff.z += (UnityEngine.Random.value - 0.5f) * 0.75f;
				
				Vector3 randPos = myPos + diff.normalized * UnityEngine.Random.Range(5f, 15f);
				
				actorNpc.targetPos = randPos;
				actorNpc.currentMoveSpeed = actorNpc.getCurrentAttWithPercentModifier(ActorBase.ATT_MAX_MOVE_SPEED);
				actorNpc.controller.slopeLimit = 40.0f;
				
				// Setting the roam timer and point here makes the roam code below keep walking
				// toward the flee point until roamDelay passes.
				timeLastRoam = Time.time;
				roamTargetPos = randPos;
				
				fleeing = true;
				break;
			}
			// With no threat nearby, the NPC roams as in STATE_ROAM.
			if(!fleeing) 
			{
				//Roam
				if(Time.time > timeLastRoam + actorNpc.roamDelay) {
					handleRoam();
				}
				
				diff = myPos - roamTargetPos;
				diff.y = 0.0f;
				if(diff.magnitude < 1.5f) {
					actorNpc.currentMoveSpeed = 0.0f;
				}
				else {
					moveToTarget(0.5f);
				}
			}
		}
	}
	
	/// <summary>
	/// Sets the speed from the multiplier, where a negative value walks backward. The goal is the
	/// target in fight or follow (targetInfo must be set) and roamTargetPos in every other state.
	/// The NPC then moves either directly or along the waypoint graph.
	/// </summary>
	public void moveToTarget(float speedMultiplier)
	{
		myPos = actorNpc.myTransform.position;


		PathMgr thisPathMgr = zoneInfo.pathMgr;
		

		Vector3 targetPos = Vector3.zero;
		if(state == STATE_FIGHT) 
		{
			targetPos = actorNpc.targetInfo.t.position;
		}
		else if(state == STATE_FOLLOW) 
		{

			targetPos = actorNpc.targetInfo.t.position;
		}
		else
		{
			targetPos = roamTargetPos;
		}

		actorNpc.currentMoveSpeed = speedMultiplier * actorNpc.getCurrentAttWithPercentModifier(ActorBase.ATT_MAX_MOVE_SPEED);

		if(!thisPathMgr.hasWaypoints) 
		{
			updateDirectMovement();
			return;
		}




		double distTemp;

		Node tmpRandClosestNode = thisPathMgr.graph.ClosestNode(targetPos, out distTemp, false);
		Node srcClosestNode = thisPathMgr.graph.ClosestNode(myPos, out distTemp, false);
		
		// Direct movement is used within 3 units, or when the NPC is nearer the target than the
		// target's closest node is. For example, at 8 units from the target with that node 10
		// away, pathing would only detour.
		distTemp = Vector3.Distance(myPos, targetPos);
		if(distTemp < 3) 
		{
			updateDirectMovement();
			return;
		}
		if(distTemp < Vector3.Distance(targetPos, tmpRandClosestNode.getNodePos())) 
		{
			updateDirectMovement();
			return;
		}
		
		// A* is rerun only when the target's closest node changes. Otherwise the path and current
		// index are reused, so small target movements cause no new search.
		bool calcNodePath = false;
		if(lastNodeClosestToTarget == null || lastNodeClosestToTarget.obj != tmpRandClosestNode.obj) 
		{
			calcNodePath = true;
		}

		enableDirectMove = false;
		if(calcNodePath) 
		{
			//Calculate A* path
			lastNodeClosestToTarget = tmpRandClosestNode;
			objClosestToTarget = tmpRandClosestNode.obj;
			objClosestToMe = srcClosestNode.obj;
			if(thisPathMgr.findPath(srcClosestNode, tmpRandClosestNode)) 
			{
				currentPathNodes = thisPathMgr.aStar.PathByNodes;
				currentPathNodeTargetIndex = 0;

				pathNodesObj = new GameObject[currentPathNodes.Length];
				for(int i = 0; i < currentPathNodes.Length; i++) 
				{
					pathNodesObj[i] = currentPathNodes[i].obj;
				}
				
				updatePathMovement();
			}
			else
			{
				// Storing -1 makes the reuse branch move directly until the target's closest node
				// changes.
				currentPathNodeTargetIndex = -1;
				updateDirectMovement();
				return;
			}
		}
		else
		{
			//Reuse A* path
			if(currentPathNodeTargetIndex > -1) 
			{
				updatePathMovement();
			}
			else
			{
				updateDirectMovement();
			}
		}


	}

	/// <summary>
	/// Picks the nearest enemy within aggroRange, skipping hidden ones (ATT_HIDE &gt; 0) that fail
	/// the spot check; on a tie the first found wins. A found target makes the NPC aggro and
	/// switches it to STATE_FIGHT. It also keeps the target in combat for two more game ticks,
	/// sends the taunt if the NPC has one, and calls for help.
	/// </summary>
	private void findTarget()
	{
		float minDistSoFar = 999999;
		TargetInfo bestTarget = null;

		foreach(TargetInfo targetInfo in player.listTargets)
		{

			if(targetInfo.isEnemy(actorNpc))
			{
				
				float dist = Vector3.Distance(actorNpc.myTransform.position, targetInfo.t.position);

				if(dist < actorNpc.aggroRange) 
				{
					if(targetInfo.actor.getCurrentAtt(ActorBase.ATT_HIDE) > 0 && !spotCheck(targetInfo))
					{
						continue;
					}
					if(dist < minDistSoFar)
					{
						minDistSoFar = dist;
						bestTarget = targetInfo;
					}
				}
			}
			
			
		}
		if(bestTarget != null)
		{
			actorNpc.targetInfo = bestTarget;
			actorNpc.isAggro = true;
			actorNpc.modelMgr.onAggro();
			actorNpc.targetInfo.actor.nextOutOfCombatTick = StateMgr.instance.gameTick + 2;
			
			state = STATE_FIGHT;
			
			if(actorNpc.npc.taunt.txt != string.Empty)
			{
				actorNpc.targetInfo.actor.onGameMessage(actorNpc.gameObject.name + " says: " + actorNpc.npc.taunt.txt);
			}
			
			callForHelp();
		}
	}

	private bool spotCheck(TargetInfo info)
	{
		return StateMgr.instance.gameEventMgr.spotCheck(actorNpc.getExternalTargetInfo(), info);
	}
	
	/// <summary>
	/// Fails when there is no target, the target's transform or actor is gone, or a pet aims at a
	/// player-controlled target. It also fails when a non-boss is farther than the target's
	/// maxTargetRange; bosses never drop a target for distance.
	/// </summary>
	private bool verifyTarget()
	{
		if(actorNpc.targetInfo == null) return false;

		if(actorNpc.targetInfo.t == null) return false;
		
		if(actorNpc.targetInfo.actor.isDead) return false;
		
		if(actorNpc.isPet && actorNpc.targetInfo.isPlayerControlled()) {
			return false;
		}
		
		
		if(!actorNpc.npc.isBoss)
		{
			float distToTarget = Vector3.Distance(actorNpc.myTransform.position, actorNpc.targetInfo.t.position);
			if(distToTarget > actorNpc.targetInfo.maxTargetRange)
			{
				return false;
			}
		}
		return true;
	}
	
	
	
	/// <summary>
	/// The roam point defaults to homePos, and a roamRange under 0.1 keeps the NPC home. In
	/// waypoint mode it picks uniformly among waypoints within roamRange of home, plus the spawn
	/// point, or stays home if none qualify. With two such waypoints and a spawn point, each is
	/// picked with a 1 in 3 chance.
	/// </summary>
	private void handleRoam()
	{

		timeLastRoam = Time.time;
		
		roamTargetPos = actorNpc.homePos;
		if(actorNpc.roamRange < 0.1f) return;
		
		if(actorNpc.roamWaypointsOnly) 
		{
			if(zoneInfo.pathMgr.hasWaypoints) 
			{
				int numWaypoints = zoneInfo.pathMgr.waypoints.Length;
				System.Collections.ArrayList waypointList = new System.Collections.ArrayList();
				for(int num = 0; num < numWaypoints; num++)
				{
					GameObject waypoint = zoneInfo.pathMgr.waypoints[num];
					if(Vector3.Distance(actorNpc.homePos, waypoint.transform.position) <= actorNpc.roamRange) 
					{
						waypointList.Add(waypoint);
					}
				}
				if(waypointList.Count > 0) 
				{
					if(actorNpc.spawnPoint != null)
					{
						waypointList.Add(actorNpc.spawnPoint.gameObject);
					}
					int rand = UnityEngine.Random.Range(0, waypointList.Count);
					GameObject randWaypoint = (GameObject)waypointList[rand];
					roamTargetPos = randWaypoint.transform.position;
				}
				
			}
			return;
		}



		// Otherwise the point is random within a disc of radius roamRange around home, at home
		// height.
		Vector2 randomInCircle = UnityEngine.Random.insideUnitCircle * actorNpc.roamRange;
		roamTargetPos = actorNpc.homePos + new Vector3(randomInCircle.x, 0, randomInCircle.y);

	}


	/// <summary>
	/// The alert radius is half the aggroRange plus a random ±5, so an aggroRange of 20 gives 5 to
	/// 15. Friends within it that are not aggroed and not in STATE_FLEE_ALWAYS are told to attack
	/// this NPC's target.
	/// </summary>
	private void callForHelp() 
	{
		if(actorNpc.targetInfo == null) return;
		
		if(actorNpc.isPet) 
		{
			return;
		}
		
		float alertRadius = (actorNpc.aggroRange * 0.50f) + UnityEngine.Random.Range(-5f, 5f);
		
		foreach(TargetInfo targetInfo in player.listTargets)
		{
			if(targetInfo.isFriend(actorNpc))
			{
				float dist = Vector3.Distance(actorNpc.myTransform.position, targetInfo.t.position);
				if((dist < alertRadius) && (targetInfo.actorNpc.npcController.state != NpcController.STATE_FLEE_ALWAYS) && (targetInfo.actorNpc.isAggro == false))
				{
					targetInfo.actorNpc.attackTarget(actorNpc.targetInfo);
				}
			}
		}
	}

	/// <summary>
	/// STATE_FLEE_ALWAYS cannot be left through this method. timeFlee is set only when first
	/// entering flee, so repeated flee calls do not restart the timer; entering STATE_FIGHT calls
	/// for help.
	/// </summary>
	public void setState(int stateId)
	{
		if(state == STATE_FLEE_ALWAYS) 
		{
			return;
		}
		
		if(stateId == STATE_FLEE && state != STATE_FLEE) 
		{
			timeFlee = Time.time;
		}
		
		state = stateId;
		
		if(state == STATE_FIGHT) 
		{
			callForHelp();
		}
	}
	
	
	public void clearTarget(int restStateId)
	{
		state = restStateId;
		actorNpc.targetInfo = null;
		actorNpc.isAggro = false;
	}
	
	/// <summary>
	/// Moves on to the next node once within 1.5 units of the current one, and switches to direct
	/// movement at the last node; it advances at most one node per call.
	/// </summary>
	public void updatePathMovement()
	{
		Node n = currentPathNodes[currentPathNodeTargetIndex];

		if(isAtNode(n))
		{
			if(isAtLastNodeInPath())
			{
				updateDirectMovement();
				return;
			}
			currentPathNodeTargetIndex++;
			
			n = currentPathNodes[currentPathNodeTargetIndex];
		}

		actorNpc.targetPos = n.getNodePos();
	}
	
	public void updateDirectMovement()
	{
		enableDirectMove = true;
		
		if(state == STATE_FIGHT) 
		{
			actorNpc.targetPos = actorNpc.targetInfo.t.position;
		}
		else if(state == STATE_FOLLOW) 
		{
			actorNpc.targetPos = actorNpc.targetInfo.t.position;
		}
		else
		{
			actorNpc.targetPos = roamTargetPos;
		}
	}
	
	public bool isAtNode(Node n)
	{
		if(Vector3.Distance(actorNpc.myTransform.position, n.getNodePos()) < 1.5f) 
		{
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// An empty path counts as finished.
	/// </summary>
	public bool isAtLastNodeInPath()
	{
		int len = currentPathNodes.Length;
		if(len < 1) 
		{
			return true;
		}
		if(isAtNode(currentPathNodes[len-1])) 
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Draws the path in yellow from the actor through each node, a sphere around the node closest
	/// to the target, and a red sphere around the node closest to the actor.
	/// </summary>
	private void OnDrawGizmos() 
	{
		
		if(currentPathNodes == null) return;
		if(actorNpc == null) return;

		Gizmos.color = Color.yellow;
		
	    Vector3 lastPos = actorNpc.transform.position;
        for(int i = 0; i < currentPathNodes.Length; i++)
        {
            Node n = currentPathNodes[i];
            Gizmos.DrawLine(lastPos, n.getNodePos());
            lastPos = n.getNodePos();
        }
		
		myPos = actorNpc.myTransform.position;
		PathMgr thisPathMgr = zoneInfo.pathMgr;
		
		if(actorNpc.targetInfo != null && actorNpc.targetInfo.t != null) 
		{
			double distTemp;
			Vector3 targetPos = actorNpc.targetInfo.t.position;
			Node targetClosest = thisPathMgr.graph.ClosestNode(targetPos, out distTemp, false);
			Gizmos.DrawWireSphere(targetClosest.getNodePos(), 2.0f);
		}
		
		double dist;
		Node src = thisPathMgr.graph.ClosestNode(myPos, out dist, false);
		Gizmos.color = Color.red;
		Gizmos.DrawWireSphere(src.getNodePos(), 2.0f);
	
	}
}
