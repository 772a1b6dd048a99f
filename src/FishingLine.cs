/*
 * Animates a fishing float and the line from its owner out to a target and back. castFishingLine
 * unparents the object, adds a LineRenderer and Rigidbody when missing, and throws the float with
 * an impulse. Update redraws the line every frame and marks the cast done within 1 unit of the
 * target. onCatchFish spawns a fish and a splash, then reels in, and reset reattaches the float at
 * its starting local position and clears the line, fish and splash. Start must run before any
 * cast, because it records the owner.
 */
using UnityEngine;

public class FishingLine : MonoBehaviour {
	
	public static float POINT_DENSITY = 0.25f;
	
	private LineRenderer myLine;
	/// <summary>
	/// False before the first cast and again after reset; while false, Update draws nothing.
	/// </summary>
	private bool initialized;
	private Vector3 targetPos;
	private Transform myTransform;
	private Transform myOwner;
	private Vector3 orgLocalPos;
	private Vector3 lastStartLinePos;
	private int currentNumPoints;
	private float timeCast;
	private float timeReel;
	private bool castDone;
	private Rigidbody rb;
	private bool reelIn;
	private GameObject objFish;
	private GameObject objSplash;
	
	void Start () {
		this.myTransform = transform;
		// castFishingLine clears the parent, so this cached owner is the only link back for
		// drawing and reset.
		this.myOwner = this.myTransform.parent;
		this.orgLocalPos = this.myTransform.localPosition;
	}

	public void castFishingLine(Vector3 targetPos) {
		this.initialized = true;
		this.myTransform.parent = null;
		this.targetPos = targetPos;
		if (this.myLine == null) {
			// The renderer is created once and reused. It uses world space because the object is
			// no longer parented once cast.
			this.myLine = (LineRenderer) gameObject.AddComponent(typeof(LineRenderer));
			this.myLine.useWorldSpace = true;
			this.myLine.SetWidth(0.02f,0.02f);
			this.myLine.material.color = Color.white;
		}
		this.currentNumPoints = 0;
		this.timeCast = Time.time;
		this.reelIn = false;
		this.rb = (Rigidbody) gameObject.GetComponent(typeof(Rigidbody));
		if (this.rb == null) {
			this.rb = (Rigidbody) gameObject.AddComponent(typeof(Rigidbody));
		}
		this.rb.mass = 1;
		this.rb.isKinematic = false;

		// The y boost is added after normalizing. A flat direction (1,0,0) becomes (1,2,0), and
		// with the factor 8 the impulse is (8,16,0).
		Vector3 forceDir = targetPos - this.myTransform.position;
		forceDir = forceDir.normalized;
		forceDir.y += 2;
		this.rb.AddForce(forceDir * 8.0f, ForceMode.Impulse);
		if (audio != null) {
			audio.Play();
		}
	}
	
	void Update () {
		// Once the owner is destroyed, the unparented float would otherwise be left in the world.
		if (this.myOwner == null) {
			GameObject.Destroy(gameObject);
			return;
		}
		
		if (this.initialized) {
			updateLine();

			if (!this.castDone) {
				if (reachedTarget()) {
					this.castDone = true;
				}
			}
		}
	}

	public void onCatchFish(Item item) {
		objFish = StateMgr.instance.prefabMgr.CreateModelPrefab(item.modelName, this.gameObject);
		objSplash = ParticleSystemMgr.createParticleSystem("Splash1", null);
		objSplash.transform.position = objFish.transform.position + Vector3.up;
		objSplash.transform.localScale = new Vector3(10,10,10);
		// Reeling in starts straight after the fish and splash appear.
		reelInLine();
	}

	public void reelInLine() {
		this.reelIn = true;
		this.timeReel = Time.time;
		this.rb.isKinematic = false;


		Vector3 forceDir = this.myOwner.position - this.myTransform.position;
		forceDir = forceDir.normalized;
		// The bigger y boost gives a steep lob. From (1,0,0) the direction becomes (1,6,0), and
		// with the factor 2 the impulse is (2,12,0).
		forceDir.y += 6;
		this.rb.AddForce(forceDir * 2.0f, ForceMode.Impulse);
		if (audio != null) {
			audio.Play();
		}
	}

	public void reset() {
		myTransform.parent = myOwner;
		myTransform.localPosition = this.orgLocalPos;
		myLine.SetVertexCount(0);
		this.initialized = false;
		this.castDone = false;
		if (objFish != null) {
			GameObject.Destroy(objFish);
			objFish = null;
			// The completion sound only plays when a fish object exists, so resetting an empty
			// cast is silent apart from stopping the audio.
			StateMgr.instance.player.audioSrc.PlayOneShot(StateMgr.instance.soundCompleteQuest);
		}
		if (objSplash != null) {
			GameObject.Destroy(objSplash);
			objSplash = null;
		}

		if (audio != null) {
			audio.Stop();
		}
	}

	private bool reachedTarget() {
		if (Vector3.Distance(this.myTransform.position, targetPos) < 1) {
			return true;
		}
		return false;
	}

	private void updateLine() {
		if (!this.castDone) {
			// Physics carries the float for the first half of FishingSpot.CAST_DELAY. After that
			// the body turns kinematic and the float moves straight at the target at 20 units per
			// second until castDone is set.
			if (Time.time - this.timeCast > FishingSpot.CAST_DELAY * 0.5f) {
				this.rb.isKinematic = true;
				Vector3 dir = targetPos - this.myTransform.position;
				dir = dir.normalized;
				this.myTransform.position += dir * Time.deltaTime * 20;
			}
		}
		else if (this.reelIn) {
			// The same handoff happens while reeling, after half of FishingSpot.REEL_TIME, moving
			// toward the owner at 20 units per second.
			if (Time.time - this.timeReel > FishingSpot.REEL_TIME * 0.5f ) {
				this.rb.isKinematic = true;
				Vector3 dir = this.myOwner.position - this.myTransform.position;
				dir = dir.normalized;
				this.myTransform.position += dir * Time.deltaTime * 20;
			}
		}
		
		float dist = Vector3.Distance(this.myOwner.position, this.myTransform.position);
		// One point per 4 units plus the two ends. At 10 units, (int)(0.25*10)+2 gives 4 points,
		// or 3 segments. The count is at least 2, so the divisor below is never 0.
		int numPoints = (int)(POINT_DENSITY * dist) + 2;
		this.currentNumPoints = numPoints;
		
		float pointDist = dist / (this.currentNumPoints - 1);

		this.myLine.SetVertexCount(this.currentNumPoints);
		for (int i = 0; i < this.currentNumPoints; i++) {
			if (i == 0) {
				this.lastStartLinePos = this.myOwner.position;
				this.myLine.SetPosition(i, this.myOwner.position);
			} else if (i == this.currentNumPoints - 1) {
				this.myLine.SetPosition(i, this.myTransform.position);
			} else {
				// Inner points are placed at fraction i / currentNumPoints, so with 4 points they
				// sit at 0.25 and 0.5. Slerp treats both positions as vectors from the world
				// origin.
				float pct = (((float) i) / (float) this.currentNumPoints);
				Vector3 nextPoint = Vector3.Slerp(myOwner.position, myTransform.position, pct);
				this.myLine.SetPosition(i, nextPoint);
			}
		}		
	}
	
	/// <summary>
	/// This uses the same point count rule as updateLine, but along a straight Lerp, and it records
	/// pos1 as the last start position. pos2 is a Vector2, so it is used with z set to 0.
	/// </summary>
	private void spanLineBetween(Vector3 pos1, Vector2 pos2) {
		bool spanLine = false;
		
		if (this.currentNumPoints == 0) {
			spanLine = true;
		} else if (Vector3.Distance(this.lastStartLinePos, myOwner.position) > 0.01f) {
			spanLine = true;
		}
		
		float dist = Vector3.Distance(pos1, pos2);
		int numPoints = (int)(POINT_DENSITY * dist) + 2;
		if (this.currentNumPoints != numPoints) {
			spanLine = true;
		}
		
		this.currentNumPoints = numPoints;
		
		float pointDist = dist / (this.currentNumPoints - 1);
		this.myLine.SetVertexCount(this.currentNumPoints);
		for (int i = 0; i < this.currentNumPoints; i++) {
			if (i == 0) {
				this.lastStartLinePos = pos1;
				this.myLine.SetPosition(i, pos1);
			} else if (i == this.currentNumPoints - 1) {
				this.myLine.SetPosition(i, pos2);
			} else {
				float pct = (((float) i) / (float) this.currentNumPoints);
				Vector3 nextPoint = Vector3.Lerp(pos1, pos2, pct);
				this.myLine.SetPosition(i, nextPoint);
			}
		}
	}

}
