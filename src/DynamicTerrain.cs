using UnityEngine;
using System.Collections.Generic;

public class MeshRef {
	public MeshRenderer meshRenderer;
	public Mesh mesh;
	public Vector3 pos;
	public Color[] colors;
	public int state;//-1, initial deactivated; 0, deactivated; 1, fade in; 2, activated max opaque

	public MeshRef(MeshRenderer meshRenderer, Mesh m, Vector3 p) {
		this.meshRenderer = meshRenderer;
		mesh = m;
		pos = p;
		colors = new Color[mesh.vertices.Length];
		
		//we want to initialize our terrain nodes as deactivated, so the first call to deactivate method will be skipped
		//this means the first call to deactive the node will begin the fade out process
		state = -1;
	}
}

/// <summary>
/// The state starts at -1, which matches neither guard, so the first activateNode or deactivateNode
/// call always applies.
/// </summary>
public class TerrainNodeInfo {
	public GameObject obj;
	public Bounds bounds;
	public MeshRef[] meshRefDetail;
	public List<Renderer> listRenderers;
	public int[] rendLayers;
	public bool updateDetail;
	private int state = -1;

	public TerrainNodeInfo (GameObject obj, Bounds bounds) {
		this.obj = obj;
		this.bounds = bounds;
		
		listRenderers = new List<Renderer>();
		
		//we want to initialize our terrain nodes as deactivated, so the first call to deactivate method will be skipped
		//this means the first call to deactive the node will begin the fade out process
		state = -1;
	}
	
	public void deactivateNode() {
		if (state == 0)		//already deactivated
			return;
		
		foreach (Renderer r in listRenderers) {
			r.gameObject.active = false;
		}
		
		state = 0;
	}
	
	public void activateNode() {
		if (state == 1)		//already activated
			return;
		
		int index = 0;
		foreach (Renderer r in listRenderers) {
			r.gameObject.active = true;
			
			index++;
		}
		
		state = 1;
	}
	
	//Init terrain detail meshes that have fade in/out when activated/deactivated
	public void initTerrainDetail() {
		Component[] children = obj.GetComponentsInChildren (typeof(Transform));
		List<MeshRef> meshRefList = new List<MeshRef>();
		for (int i = 0; i < children.Length; i++) {
			Transform t = (Transform)children[i];

			if (t.gameObject.layer == TagInfo.LAYER_TERRAIN_DETAIL) {
				MeshFilter mf = (MeshFilter)t.gameObject.GetComponent(typeof(MeshFilter));
				// Only meshes with this shader get fading, because fading works by writing
				// per-vertex colour alpha.
				if (mf != null && t.gameObject.renderer.sharedMaterial.shader.name == "UnlitVertexAlpha") {
					// Reading mf.mesh gives this renderer its own mesh instance, so colour writes
					// do not change other objects sharing the asset.
					meshRefList.Add(new MeshRef((MeshRenderer)t.gameObject.renderer, mf.mesh, t.position));
				}
			}
		}
		
		//convert list of MeshRef objects to MeshRef array
		meshRefDetail = new MeshRef[meshRefList.Count];
		for (int i = 0; i < meshRefList.Count; i++) {
			meshRefDetail[i] = meshRefList[i];
			//init mesh colors to opaque white
			for (int j = 0; j < meshRefDetail[i].mesh.vertices.Length; j++) {
				meshRefDetail[i].colors[j] = Color.white;
			}
			meshRefDetail[i].mesh.colors = meshRefDetail[i].colors;
		}
	}
}

public class DynamicTerrain : MonoBehaviour {
	public string terrainName;
	public float viewDistance = 200;

//===============================

	private static float MIN_DIST_MOVED_TILE_UPDATE = 25;		//distance moved between tile updates
	private static float MIN_DIST_MOVED_DETAIL_UPDATE = 10;		//distance moved between terrain detail updates

//===============================

	private Transform playerTransform;
	private Transform camTransform;
	
	private Vector3 posLastUpdate;
	private Vector3 posLastDetailUpdate;
	
	private List<TerrainNodeInfo> listTerrainNodeInfo;
	
	private Transform myTransform;
	
	public Bounds terrainBounds;	//this assumes one continuous terrain is managed under this script
	
	private bool fadeInTerrainDetail;
	
	private float fadeRange;
	
	private float dist;
	
	private void PreLoadGame() {
		GameObject playerObj = GameObject.Find(ActorPlayer.PLAYER_GAME_OBJECT);
		playerTransform = playerObj.transform;
		camTransform = UnityEngine.Camera.main.transform;
		
		// These far-off positions make the first UpdateTerrain exceed both move thresholds, which
		// forces an initial tile update and detail update.
		posLastUpdate = new Vector3(-100000, -100000, -100000);
		posLastDetailUpdate = new Vector3(-100000, -100000, -100000);
		listTerrainNodeInfo = new List<TerrainNodeInfo>();
		myTransform = transform;
		
		// A default Bounds sits at the origin, so Encapsulate grows from there and terrainBounds
		// always includes the world origin.
		terrainBounds = new Bounds();
		
		// Inactive children are included so that tiles already switched off are still registered.
		Component[] children = gameObject.GetComponentsInChildren (typeof (Transform), true);
		for (int i = 0; i < children.Length; i++) {
			GameObject obj = children[i].gameObject;
			if (obj.name == "TerrainNode") {
				processTerrainNode(obj);
			}
		}
		
		Debug.Log("Terrain Node Count: " + listTerrainNodeInfo.Count);
	}
	
	public void PostLoadGameLate() {
		ZoneInfo zoneInfo = (ZoneInfo)FindObjectOfType(typeof(ZoneInfo));
		
		// This uses playerTransform and the node list, so PreLoadGame must have run first.
		fadeRange = zoneInfo.terrainDetailDistance;
		
		//update dynamic terrain
		UpdateTerrain();
		// One update runs now, then another every 2 seconds.
		float updateTime = 2;
		InvokeRepeating("UpdateTerrain", updateTime, updateTime);
		
		if (fadeInTerrainDetail) {
			// With a step of 0.05 alpha every 0.2 s, a fade from 0 to 1 takes about 20 ticks, or
			// roughly 4 s.
			InvokeRepeating("doTerrainDetailFadeUpdate", 0.2f, 0.2f);
		}
	}
	
	private void processTerrainNode(GameObject obj) {
		Component[] rends = obj.GetComponentsInChildren (typeof (Renderer), true);
		Bounds bounds = new Bounds(obj.transform.position, Vector3.zero);
		foreach (Renderer r in rends) {
			bounds.Encapsulate(r.bounds);
		}
		terrainBounds.Encapsulate(bounds);
		
		TerrainNodeInfo info = new TerrainNodeInfo(obj, bounds);
		listTerrainNodeInfo.Add(info);
		int index = 0;
		info.rendLayers = new int[rends.Length];
		foreach (Renderer r in rends) {
			info.listRenderers.Add(r);
			info.rendLayers[index] = r.gameObject.layer;
			index++;
		}
		
		// meshRefDetail stays null unless this runs, and the detail updates are guarded by the
		// same flag.
		if (fadeInTerrainDetail) {
			info.initTerrainDetail();
		}
	}
	
	public void UpdateTerrain() {
		float dist = Vector3.Distance(playerTransform.position, posLastUpdate);
		if (dist >= MIN_DIST_MOVED_TILE_UPDATE) {
			doTileUpdate();
		}
		
		if (fadeInTerrainDetail) {
			dist = Vector3.Distance(playerTransform.position, posLastDetailUpdate);
			if (dist >= MIN_DIST_MOVED_DETAIL_UPDATE) {
				//update state of terrain detail meshes
				doTerrainDetailUpdate();
			}
		}
	}
	
	private void doTerrainDetailUpdate() {
		posLastDetailUpdate = camTransform.position;

		foreach (TerrainNodeInfo info in listTerrainNodeInfo) {
			// Inactive tiles are skipped and keep their previous updateDetail value.
			if (info.obj.active) {
				dist = Mathf.Sqrt(info.bounds.SqrDistance(camTransform.position));	//use distance from camera, not player
				// For example, with fadeRange 50 a tile is checked while within 75, which catches
				// meshes before the player reaches range.
				if (dist <= fadeRange + MIN_DIST_MOVED_TILE_UPDATE) {			//fade range determines terrain detail meshes faded within range; add buffer
					info.updateDetail = true;
					updateNodeDetailState(info);
				}
				else {
					info.updateDetail = false;
				}
			}
		}
	}
	
	private void updateNodeDetailState(TerrainNodeInfo info) {
		for (int i = 0; i < info.meshRefDetail.Length; i++) {
			// From -1 a mesh snaps straight to hidden (0) or opaque (2). A hidden mesh in range
			// goes to 1 with alpha still 0 and fades in later. An opaque mesh out of range snaps
			// to hidden with no fade out.
			switch(info.meshRefDetail[i].state) {
			case -1://initial deactivate
				dist = Vector3.Distance(info.meshRefDetail[i].pos, camTransform.position);
				if (dist > fadeRange) {
					info.meshRefDetail[i].state = 0;
					for (int j = 0; j < info.meshRefDetail[i].colors.Length; j++) {
						info.meshRefDetail[i].colors[j].a = 0;
					}
					info.meshRefDetail[i].mesh.colors = info.meshRefDetail[i].colors;
					info.meshRefDetail[i].meshRenderer.enabled = false;
				}
				else {
					info.meshRefDetail[i].state = 2;
					for (int j = 0; j < info.meshRefDetail[i].colors.Length; j++) {
						info.meshRefDetail[i].colors[j].a = 1;
					}
					info.meshRefDetail[i].mesh.colors = info.meshRefDetail[i].colors;
				}
				break;	
			case 0:
				dist = Vector3.Distance(info.meshRefDetail[i].pos, camTransform.position);
				
				if (dist <= fadeRange) {
					info.meshRefDetail[i].state = 1;
					info.meshRefDetail[i].meshRenderer.enabled = true;
				}
				break;
			case 2:
				dist = Vector3.Distance(info.meshRefDetail[i].pos, camTransform.position);
				if (dist > fadeRange) {
					info.meshRefDetail[i].state = 0;
					for (int j = 0; j < info.meshRefDetail[i].colors.Length; j++) {
						info.meshRefDetail[i].colors[j].a = 0;
					}
					info.meshRefDetail[i].mesh.colors = info.meshRefDetail[i].colors;
					info.meshRefDetail[i].meshRenderer.enabled = false;
				}
				break;
			default:
				break;
			}
		}
	}
	
	//for dynamic terrain detail
	private void doTerrainDetailFadeUpdate() {
		foreach (TerrainNodeInfo info in listTerrainNodeInfo) {
			if (info.obj.active && info.updateDetail) {
				updateTerrainDetailFaders(info);
			}
		}
	}
	
	private bool hasFaders;
	
	private void updateTerrainDetailFaders(TerrainNodeInfo info) {
		hasFaders = false;
		
		for (int i = 0; i < info.meshRefDetail.Length; i++) {
			switch(info.meshRefDetail[i].state) {
			case 1://transparent to opaque (if no value of 1, will be deactivating)
				// Only the first vertex's alpha is checked, so all vertices must share one alpha
				// and the mesh needs at least one vertex.
				if (info.meshRefDetail[i].colors[0].a < 1) {
					for (int j = 0; j < info.meshRefDetail[i].colors.Length; j++) {
						info.meshRefDetail[i].colors[j].a += 0.05f;
					}
					info.meshRefDetail[i].mesh.colors = info.meshRefDetail[i].colors;
					hasFaders = true;	//still opaque meshes that has yet to reach full opacity
				}
				else {
					info.meshRefDetail[i].state = 2;
				}
				break;
			default:
				break;
			}
		}
		
		// Fade ticks stop for this tile until a later detail update sets updateDetail again.
		if (!hasFaders) {
			info.updateDetail = false;
		}
	}
	
	//for dynamic tile update
	public void doTileUpdate() {
		//adjust view distance to accomodate google earth style camera to increase terrain view range based on distance above player
		viewDistance = Camera.main.farClipPlane * 1.1f;
		
		posLastUpdate = playerTransform.position;
		
		// viewDistance was just replaced from the far clip plane, so a far clip of 500 gives 550
		// and the inspector value has no effect here. Distance is 0 when the player is inside the
		// bounds.
		dist = Mathf.Sqrt(terrainBounds.SqrDistance(playerTransform.position));
		if (dist > viewDistance) {
			//deactivate all terrain tiles
			foreach (TerrainNodeInfo info in listTerrainNodeInfo) {
				info.deactivateNode();
			}
			return;
		}
		
		foreach (TerrainNodeInfo info in listTerrainNodeInfo) {
			dist = Mathf.Sqrt(info.bounds.SqrDistance(playerTransform.position));
			if (dist < viewDistance) {
				info.activateNode();
			}
			else {
				info.deactivateNode();
			}
		}
	}
	
	public void activateAllTiles(){
		foreach (TerrainNodeInfo info in listTerrainNodeInfo) {
			info.activateNode();
		}
	}
}
