/*
 * Tweens a transform's position, Euler rotation and scale toward targets over separate durations,
 * after an optional delay, in either Update or LateUpdate. Rotation targets are offsets from the
 * start value and scale targets are absolute. Position targets are offsets only for root objects.
 * A channel runs only while its time is positive.
 */
using UnityEngine;

public class ObjectAnimator : MonoBehaviour {
	public float startDelay = -1;
	public Vector3 targetLocalPos;
	public float localPosAnimTime = -1;
	public Vector3 targetLocalRot;
	public float localRotAnimTime = -1;
	public Vector3 targetLocalScale;
	public float localScaleAnimTime = -1;
	public bool animateLate = false;

	private float currentTime = 0;
	private Vector3 startLocalPos;
	private Vector3 startLocalRot;
	private Vector3 startLocalScale;
	private Transform myTransform;

	void Start () {
		myTransform = transform;

		// Root objects animate world position and treat the target as an offset; parented objects
		// keep targetLocalPos as an absolute local position.
		if (myTransform.parent == null) {
			startLocalPos = myTransform.position;
			targetLocalPos = startLocalPos + targetLocalPos;
		} else {
			startLocalPos = myTransform.localPosition;
		}
		startLocalRot = myTransform.eulerAngles;
		startLocalScale = myTransform.localScale;
		targetLocalRot = startLocalRot + targetLocalRot;
	}

	private void doAnimation () {
		if (startDelay > 0f) {
			startDelay -= Time.deltaTime;
			return;
		}

		// One clock drives all channels, e.g. 0.5s into a 2s move gives anim 0.25.
		currentTime += Time.deltaTime;
		float anim;
		if (localPosAnimTime > 0) {
			anim = currentTime / localPosAnimTime;
			if (myTransform.parent == null) {
				myTransform.position = Vector3.Lerp (startLocalPos, targetLocalPos, anim);
			} else {
				myTransform.localPosition = Vector3.Lerp (startLocalPos, targetLocalPos, anim);
			}
			// Vector3.Lerp clamps anim to 1, so this frame lands on the target; the channel is
			// then switched off.
			if (anim > 1f) {
				localPosAnimTime = -1;
			}
		}
		if (localRotAnimTime > 0) {
			anim = currentTime / localRotAnimTime;
			myTransform.eulerAngles = Vector3.Lerp (startLocalRot, targetLocalRot, anim);
			if (anim > 1f) {
				localRotAnimTime = -1;
			}
		}
		if (localScaleAnimTime > 0) {
			anim = currentTime / localScaleAnimTime;
			myTransform.localScale = Vector3.Lerp (startLocalScale, targetLocalScale, anim);
			if (anim > 1f) {
				localScaleAnimTime = -1;
			}
		}
	}

	void Update () {
		if (!animateLate) {
			doAnimation ();
		}
	}

	void LateUpdate() {
		if (animateLate) {
			doAnimation ();
		}
	}
}
