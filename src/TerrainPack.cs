using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Streams a quad-tree terrain from the TextAsset Resources/terrain/assetFilename (written by
/// QuadTreeStream.saveToResourceFile). Every frame the tree is walked around the camera; a leaf
/// that comes within viewDistance gets its own mesh object, one that leaves it loses the object.
/// The terrain detail option is the fraction of each leaf's meshes that is loaded. With fadeIn the
/// leaves use vertex colours and fade in over fadeTime seconds.
/// </summary>
public class TerrainPack : MonoBehaviour {
	public string assetFilename;
	public Material[] mat;			// indexed by the material index stored in the file
	public bool fadeIn;
	public float viewDistance = 200;
	public float fadeTime = 1;

	private QuadTreeStream quadTree;
	private Hashtable htNodeMesh;	// active leaf -> the MeshFilter made for it
	private List<QuadNode> listFading;
	private Transform camTransform;

	void Start() {
		htNodeMesh = new Hashtable();
		listFading = new List<QuadNode>();
		camTransform = Camera.main.transform;
		quadTree = new QuadTreeStream();
		quadTree.loadFromResourceFile(assetFilename, PlayerOptions.optionTerrainDetail.getValue(), fadeIn);
	}

	void Update() {
		quadTree.traverse(this, camTransform.position, viewDistance);
		if (fadeIn) {
			updateFade();
		}
	}

	/// <summary>
	/// The vertices are already in world space, so the object stays at the origin.
	/// </summary>
	public void onBecameActive(QuadNode node) {
		GameObject obj = new GameObject(node.name);
		obj.layer = gameObject.layer;
		MeshFilter meshFilter = (MeshFilter)obj.AddComponent(typeof(MeshFilter));
		MeshRenderer meshRenderer = (MeshRenderer)obj.AddComponent(typeof(MeshRenderer));
		Mesh mesh = new Mesh();
		meshFilter.mesh = mesh;
		if (fadeIn) {
			node.setAlphaAll(0);
			listFading.Add(node);
		}
		node.fillMesh(this, meshRenderer, mesh);
		htNodeMesh[node] = meshFilter;
	}

	public void onBecameInactive(QuadNode node) {
		MeshFilter meshFilter = (MeshFilter)htNodeMesh[node];
		htNodeMesh.Remove(node);
		listFading.Remove(node);
		Destroy(meshFilter.gameObject);
	}

	private void updateFade() {
		for (int i = listFading.Count - 1; i >= 0; i--) {
			QuadNode node = listFading[i];
			node.addAlphaAll(Time.deltaTime / fadeTime);
			MeshFilter meshFilter = (MeshFilter)htNodeMesh[node];
			meshFilter.mesh.colors = node.colors;
			if (node.colors[0].a >= 1) {
				listFading.RemoveAt(i);
			}
		}
	}
}
