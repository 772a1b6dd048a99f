/*
 * Drives the "idle" animation by hand from real time rather than scaled game time, advancing one
 * full cycle every 5 seconds and wrapping to the start.
 */
using UnityEngine;

public class ManualAnimator : MonoBehaviour {
	private float timeLastFrame;

	void Start() {
		timeLastFrame = 0;
	}

	void Update () {
		float deltaTime = Time.realtimeSinceStartup - timeLastFrame;
		timeLastFrame = Time.realtimeSinceStartup;

		animation["idle"].enabled = true;
		animation["idle"].normalizedTime += deltaTime/5.0f; 
		if(animation["idle"].normalizedTime >= 1.0f) animation["idle"].normalizedTime = 0;
	}
}
