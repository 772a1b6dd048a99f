/*
 * Places its camera high above the origin looking down and waits until the third Update, then
 * destroys its own GameObject. The first frame does nothing.
 */
using UnityEngine;
using System.Collections.Generic;

public class CameraFlyThroughGeneric : MonoBehaviour {
	private Object[] terrains;
	private Object[] actorNpcs;
	private List<GameObject> listDestroy;
	private int frame = 0;
	Camera cam;
	Vector3 camViewPos;
	bool fogState;

	// Use this for initialization
	void Start () {
		cam = gameObject.camera;
		cam.gameObject.transform.position = new Vector3(0, 1000, 0);
		cam.gameObject.transform.LookAt(Vector3.zero);
		cam.nearClipPlane = 100;
		cam.farClipPlane = 10000;
		camViewPos = Vector3.zero;
		listDestroy = new List<GameObject>();
	}
	
	// Update is called once per frame
	void Update () {
		frame++;
		if (frame == 1) {
		} else if (frame == 3) {
			onFinish();
		}
	}

	public void onFinish() {
		// Destroying the GameObject also removes the camera configured in Start.
		Destroy(this.gameObject);
	}
}
