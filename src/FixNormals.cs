/*
 * At start, rewrites the skinned mesh's shared normals, either rescaling each normal to unit
 * length or multiplying each by a factor.
 */
using UnityEngine;

public class FixNormals : MonoBehaviour  {

	public bool normalizeExisting = false;
	public float multiplier = 1.0f;

	void Start(){
		SkinnedMeshRenderer meshRenderer = (SkinnedMeshRenderer)GetComponent(typeof(SkinnedMeshRenderer));
		

		if (meshRenderer != null) {
			Vector3[] normals = meshRenderer.sharedMesh.normals;
			
			for (int i=0; i<normals.Length; i++) {
				if(normalizeExisting) {
					normals[i] = normals[i].normalized;
				} else {
					normals[i] *= multiplier;
				}
			}
			
			// The normals getter returns a copy, so the edited array must be assigned back; this
			// changes the shared mesh for every renderer using it.
			meshRenderer.sharedMesh.normals = normals;
		}
	}
}
