/*
 * On start, applies inspector mip-map bias values to the shared material's main texture and two
 * decal textures, which every user of those textures sees.
 */
using UnityEngine;

public class MipBiasTerrain : MonoBehaviour {
	public float biasBase = 0f;
	public float biasDecal1 = 0f;
	public float biasDecal2 = 0f;

	// Use this for initialization
	void Start () {
		renderer.sharedMaterial.GetTexture("_MainTex").mipMapBias = biasBase;
		renderer.sharedMaterial.GetTexture("_DecalTex").mipMapBias = biasDecal1;
		renderer.sharedMaterial.GetTexture("_DecalTexB").mipMapBias = biasDecal2;
	}
}
