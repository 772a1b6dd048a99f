using UnityEngine;

/// <summary>
/// Holds shake settings; with a positive frequency it calls updateShake by name repeatedly after
/// the first interval.
/// </summary>
public class CameraShaker : MonoBehaviour {
	public float shakeFrequency = 1.0F;    //Freq to call random function
	public float shakeStrength = 0.5f;     //The total amount to shake by
	public float shakeDuration = 1.0f;     //How long to shake for 
	
	Camera myCam;
	// Use this for initialization
	void Start () {
		myCam = (Camera)GetComponent(typeof(Camera));
		if (shakeFrequency > 0) {
			InvokeRepeating("updateShake", shakeFrequency, shakeFrequency);
		}
	}
	
	// Update is called once per frame
	void Update () {
	}
}
