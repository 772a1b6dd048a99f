/*
 * Sets every animation state on this object to one playback speed at startup, unless that speed is
 * 1.
 */
using UnityEngine;

public class AnimationConfig : MonoBehaviour {
	public float animSpeed = 1.0f;
	// Use this for initialization
	void Start () {
		if(animSpeed != 1.0f){
			foreach(AnimationState state in this.animation){
				state.speed = animSpeed;
			}
		}
	}

}
