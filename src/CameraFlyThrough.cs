/*
 * Runs a short setup pass. On the first frame it activates all terrain tiles, forces light fog,
 * and on capable devices moves NPC models to the origin playing idle. On the third frame it
 * updates terrain tiles, restores fog and the NPC models, and destroys itself.
 */
using UnityEngine;
using System.Collections.Generic;

public class CameraFlyThrough : MonoBehaviour {
	private Object[] terrains;
	private Object[] actorNpcs;
	private List<ActorNPC> listActive;
	private int frame = 0;
	Camera cam;
	Vector3 camViewPos;
	bool fogState;

	// Use this for initialization
	void Start () {
		cam = gameObject.camera;
		cam.gameObject.transform.position = new Vector3(0, 5000, 0);
		cam.gameObject.transform.LookAt(Vector3.zero);
		cam.nearClipPlane = 100;
		cam.farClipPlane = 10000;
		camViewPos = Vector3.zero;
		listActive = new List<ActorNPC>();
	}
	
	// Update is called once per frame
	void Update () {
		frame++;
		// Frame 2 does nothing, which leaves at least one frame between setup and onFinish.
		if (frame == 1) {
			terrains = FindObjectsOfType(typeof(DynamicTerrain));
			for (int i = 0; i < terrains.Length; i++) {
				DynamicTerrain dt = (DynamicTerrain)terrains[i];
				dt.activateAllTiles();
			}
			// Saves the fog setting so that onFinish turns fog off again only if it was off
			// before.
			fogState = RenderSettings.fog;
			if (!fogState) {
				RenderSettings.fog = true;
				RenderSettings.fogDensity = 0.001F;
			}
			if (PlayerOptions.DEVICE_GEN > 2) {
				actorNpcs = Resources.FindObjectsOfTypeAll(typeof(ActorNPC));
				for (int i = 0; i < actorNpcs.Length; i++) {
					ActorNPC npc = (ActorNPC)actorNpcs[i];
					// Only NPCs that have a model are recorded, so onFinish restores exactly
					// those.
					if (npc.modelMgr.getModel() != null) {
						listActive.Add(npc);
						npc.modelMgr.getModel().SetActive(true);
						npc.modelMgr.getModel().transform.position = camViewPos;
						npc.modelMgr.queueAnimation("idle");
					}
				}
			}
		} else if (frame == 3) {
			onFinish();
		}
	}

	public void onFinish() {
		for (int i = 0; i < terrains.Length; i++) {
			DynamicTerrain dt = (DynamicTerrain)terrains[i];
			dt.doTileUpdate();
		}
		if (!fogState) RenderSettings.fog = false;
		foreach (ActorNPC npc in listActive) {
			if (npc != null && npc.modelMgr.getModel() != null) {
				// Models of inactive NPCs are hidden again, and each model returns to its
				// event-manager offset.
				if (!npc.active) npc.modelMgr.getModel().SetActive(false);
				npc.modelMgr.getModel().transform.localPosition = npc.modelMgr.getModelEventMgr().modelOffset;
			}
		}
		listActive.Clear();
		Destroy(this.gameObject);
	}
}
