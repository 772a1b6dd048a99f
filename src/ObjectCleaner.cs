/*
 * When this component is destroyed, it destroys every Mesh, Texture2D and AudioClip found, each
 * kind gated by its own flag.
 */
using UnityEngine;

public class ObjectCleaner : MonoBehaviour {
	public bool destroyMeshes;
	public bool destroyTextures;
	public bool destroyAudioClips;

	// Use this for initialization
	void Start () {
	
	}
	
	void OnDestroy() {
		if(destroyMeshes) {
			// FindObjectsOfTypeAll also returns assets and inactive objects, not only objects in
			// the scene.
			Object[] objs = Object.FindObjectsOfTypeAll(typeof(Mesh));
           
			for (var i = 0 ; i < objs.Length; i++) {
				Object.Destroy(objs[i]);
			}
		}
		
		if(destroyTextures) {
			Object[] objs = Object.FindObjectsOfTypeAll(typeof(Texture2D));
           
			for (var i = 0 ; i < objs.Length; i++) {
				Object.Destroy(objs[i]);
			}
		}

		if (destroyAudioClips) {
			Object[] objs = Object.FindObjectsOfTypeAll(typeof(AudioClip));
           
			for (var i = 0 ; i < objs.Length; i++) {
				Object.Destroy(objs[i]);
			}
		}
	}
}
