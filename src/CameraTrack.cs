/*
 * Holds a track's start node and total time; its Start and Update do nothing.
 */
using UnityEngine;
using System.Collections;

public class CameraTrack : MonoBehaviour {

	private ArrayList tessPointList;
	public TrackNode startNode;
	public float totalTime;
	private Vector3[] pts;
	
	void Start () {
	}
	
	void Update() {
	}
}
