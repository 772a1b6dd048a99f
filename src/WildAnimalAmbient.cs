using UnityEngine;
using System.Collections;

/// <summary>
/// Walks a Transform through a queue of PathPoints; done is true whenever the queue is empty.
/// </summary>
public class PathPointMgr {
	public static int STATE_UNKNOWN = -1;
	public static int STATE_MOVING = 1;
	public static int STATE_WAITING = 2;
	public static int STATE_DONE = 0;
	
	public ArrayList listPathPoints;
	public bool smoothSpeed;
	public float currentSpeed;
	public bool done;
	public float modelOffsetY;
	public bool followGround;
	
	private Vector3 targetDir;
	private Quaternion rot;
	private Vector3 move;
	private RaycastHit hit;
	private Vector3 rayStart;
	private Ray ray;
	private Vector3 newPos;
	
	public PathPointMgr(float modelOffsetY, bool followGround) {
		listPathPoints = new ArrayList();
		done = true;
		this.modelOffsetY = modelOffsetY;
		this.followGround = followGround;
		// precreate so there's no GC allocs
		ray = new Ray(Vector3.zero, -Vector3.up);	
	}
	
	public void addPathPoint(PathPoint p) {
		listPathPoints.Add(p);
		done = false;
	}
	
	public void clearPathPoints() {
		listPathPoints.Clear();
		done = true;
	}
	
	/// <summary>
	/// Returns STATE_MOVING, STATE_WAITING or STATE_DONE; a point within 1.5 units counts as
	/// reached.
	/// </summary>
	public int followPath(Transform t, float speed) {
		if(done) {
			return STATE_DONE;	
		}
		PathPoint nextPoint = (PathPoint) listPathPoints[0];
		float dist = Vector3.Distance(nextPoint.pos, t.position);
		if(dist > 1.5f) {
			// move towards the target
			moveTowardsPos(t, nextPoint.pos, speed);
			return STATE_MOVING;
		}
		else {
			// we've arrived
			if(nextPoint.waitTime > 0) {
				// stop moving and wait
				currentSpeed = 0;
				// waitTime is counted down on the stored point itself, so a point's wait is used
				// up only once.
				nextPoint.waitTime -= Time.deltaTime;
				return STATE_WAITING;
			}
			else {
				// we will just pop the current one off in favor of the next
				// one
				listPathPoints.RemoveAt(0);
				if(listPathPoints.Count < 1){
					done = true;
					return STATE_DONE;	
				} 
				else {
					// Reports MOVING on the frame the point is popped, even though nothing moved
					// that frame.
					return STATE_MOVING;	
				}
			}
		}
	}
	
	public void moveAwayFromPlayer(Transform t, float speed) {
		// move away from the player for a random distance
		// add random variation to X and Z axis
		Vector3 playerPos = StateMgr.instance.player.myTransform.position;
		Vector3 dir = t.position - playerPos;
		dir = dir.normalized;
		// Adds up to ±0.375 of jitter to a unit direction before normalising again, so flight
		// stays roughly away from the player.
		dir.x += (Random.value - .5f) * .75f;
		dir.z += (Random.value - .5f) * .75f;
		// find random distance away from player
		Vector3 destPos = t.position + dir.normalized * Random.Range(5f, 15f);
		moveTowardsPos(t, destPos, speed);
	}
	
	public void moveTowardsPos(Transform t, Vector3 pos, float speed) {
		if(smoothSpeed) {
			if(currentSpeed < speed) {
				// With smoothSpeed it speeds up at 2 units/s², e.g. 0 to 2.5 in about 1.25s; it
				// may overshoot speed by one step and never slows down.
				currentSpeed += (2f * Time.deltaTime);
			}
		}
		else {
			currentSpeed = speed;	
		}
		targetDir = pos - t.position;
		targetDir.y = 0;
		targetDir = targetDir.normalized;
		rot = Quaternion.LookRotation(targetDir , Vector3.up);
		// A Slerp factor of deltaTime turns only part of the way each frame, so the animal curves
		// instead of snapping while moving along its forward direction.
		t.rotation = Quaternion.Slerp(t.rotation , rot , Time.deltaTime) ;
		
		move = t.forward * (Time.deltaTime * currentSpeed);
		t.position += move;
		
		rayStart = t.position;
		// The ray starts 10 units above and reaches 20 down, so ground within 10 units above or
		// below is found; with no hit, height is left as it is.
		rayStart.y += 10f;
		
		ray.origin = rayStart;
		if(Physics.Raycast(ray , out hit , 20f, WildAnimalAmbient.groundPathLayerMask)) {				
			newPos = hit.point;
			newPos.y += modelOffsetY;
			if(!followGround) {
				// In flying mode height moves toward the target by speed per second instead of
				// sitting on the ground.
				if(t.position.y < pos.y) {
					newPos.y = t.position.y + (Time.deltaTime * currentSpeed);	
				}
				else if(t.position.y > pos.y) {
					newPos.y = t.position.y - (Time.deltaTime * currentSpeed);	
				}
			}
			t.position = newPos;
		}
	}
}

public class PathPoint {
	public Vector3 pos;
	public float waitTime;
	
	public PathPoint(Vector3 pos)  {
		this.pos = pos;
		waitTime = 0;	
	}
}

/// <summary>
/// Ambient animal that wanders near its spawn point, flees while the player is close and destroys
/// itself when the player is far away.
/// </summary>
public class WildAnimalAmbient : MonoBehaviour {
	public static int groundPathLayerMask;
	public float modelOffsetY = 0;
	public float maxDistanceFromPlayer = 50f;
	public float fleeThreshold = 10f;
	public float walkSpeed = 1f;
	public float runSpeed = 2.5f;
	public float moveRange = 10f;
	public float minWaitTime = 0;
	public float maxWaitTime = 5f;
	public int pathPointCount = 8;
	public float maxOffsetY = 0;	// if this is set higher than 0, we will allow the animal to "fly" which means we will not
									// follow the ground for pathing, instead we will go up and down
	public int state;	// states include STATE_WAITING, STATE_MOVING, STATE_DONE
	
	private PathPointMgr pathPointMgr;
	private Transform myTransform;
	private float distFromPlayer;
	private bool fleeNow;
	private Animation modelAnimation;
	private Vector3 homePos;
	
	void Start() {
		// The static mask is shared by every PathPointMgr and is set again by each instance.
		groundPathLayerMask = 1 << TagInfo.LAYER_TERRAIN_WORLD;
		myTransform = transform;
		homePos = myTransform.position;
		// find out if we're using y ground offset or not
		bool followGround = true;
		if(maxOffsetY > 0) {
			followGround = false;	
		}
		pathPointMgr = new PathPointMgr(modelOffsetY, followGround);
		// The first path always has 10 points; later paths use pathPointCount.
		generateGroundPath(10, moveRange, minWaitTime, maxWaitTime);
		// grab the mesh
		modelAnimation = (Animation) GetComponentInChildren(typeof(Animation));
		InvokeRepeating("checkStatus", 2f, 2f);
	}
	
	void Update() {
		// first of all, if we wandered more than the allotted distance (moveRange) away from home, just move back there
		if(Vector3.Distance(myTransform.position, homePos) > moveRange) {
			pathPointMgr.moveTowardsPos(myTransform, homePos, runSpeed);
			return;
		}
		
		// let's see if they're fleeing
		if(fleeNow) {
			pathPointMgr.moveAwayFromPlayer(myTransform, runSpeed);
			modelAnimation.CrossFade("run");
			return;	
		}
		// The ambient walk always uses walkSpeed; runSpeed is only for fleeing and leashing.
		state = pathPointMgr.followPath(myTransform, walkSpeed);
		// move towards the path point
		if(state == PathPointMgr.STATE_MOVING) {
			modelAnimation.CrossFade("walk");
		}
		else {
			if(state == PathPointMgr.STATE_WAITING) {
				modelAnimation.CrossFade("idle");
			}
			else if(state == PathPointMgr.STATE_DONE) {
				// generate new ground path
				generateGroundPath(pathPointCount, moveRange, minWaitTime, maxWaitTime);
				modelAnimation.CrossFade("idle");
			}
			else {
				modelAnimation.CrossFade("idle");	
			}
		}
	}
	
	private void checkStatus() {
		distFromPlayer = Vector3.Distance(myTransform.position, StateMgr.instance.player.myTransform.position);
		// destroy if we're too far away
		if(distFromPlayer > maxDistanceFromPlayer) {
			// Destroy happens at frame end, so the flee check below still runs this tick.
			Destroy(gameObject);	
		}
		// flee if too close
		if(distFromPlayer < fleeThreshold) {
			fleeNow = true;
			// Clearing the path makes followPath return DONE after fleeing, which builds a fresh
			// path.
			pathPointMgr.clearPathPoints();
		}
		else {
			fleeNow = false;	
		}
	}
	
	private void generateGroundPath(int numPoints, float range, float minWait, float maxWait) {
		Vector3 lastPointPos = homePos;
		// Each point is within range of the previous one; a point farther than range from
		// home is replaced by home, so every point stays inside the leash.
		for(int i = 0; i < numPoints; i++) {
			PathPoint p = getNextGroundPoint(lastPointPos, range);
			if(Vector3.Distance(p.pos, homePos) > range) {
				p = new PathPoint(homePos);
			}
			// Float Range, so waits fall between minWait and maxWait in seconds.
			p.waitTime = Random.Range(minWait, maxWait);
			pathPointMgr.addPathPoint(p);
			lastPointPos = p.pos;
		}
	}
	
	private PathPoint getNextGroundPoint(Vector3 startPos, float range) {
		RaycastHit hit;
		Vector3 pos = startPos;
		Vector2 randDist = Random.insideUnitCircle * range;
		pos.x += randDist.x;
		pos.z += randDist.y;
		pos.y += 10f;
		Ray ray = new Ray(pos, -Vector3.up);
		if(Physics.Raycast(ray , out hit , 20f, groundPathLayerMask)) {
			Vector3 p = hit.point;
			p.y += modelOffsetY;
			// adjust it if it has a y variance
			if(maxOffsetY > 0) {
				// just add a random value between 0 and maxY
				p.y += Random.Range(0f, maxOffsetY);	
			}
			PathPoint r =  new PathPoint(p);
			return r;		
		}
		// When no ground is hit the point is the animal's current spot, which is reached at once
		// and only waits.
		return  new PathPoint(myTransform.position);
	}
	
	private void generateFlightPath() {
		
	}
	
	private void OnDrawGizmos() {
		if(pathPointMgr == null) {
			return;	
		}
		if(pathPointMgr.listPathPoints.Count > 0) {
			Gizmos.color = Color.green;
			PathPoint p = (PathPoint) pathPointMgr.listPathPoints[0];
			Gizmos.DrawWireCube(p.pos, new Vector3(1,1,1));
		}
	}
}
