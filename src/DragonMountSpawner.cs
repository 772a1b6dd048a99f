/*
 * Offers a ridable mount inside a trigger volume. When the player enters and the optional
 * game-flag and in-progress-quest conditions pass, it finds the mount by name or spawns it at the
 * trigger. It then points the mount's RidableHorse at the prefab name and the track start node. On
 * exit, the mount is destroyed unless the player is riding it. mountName links spawning, lookup
 * and reuse.
 */
using UnityEngine;

public class DragonMountSpawner : MonoBehaviour {
	public GameObject trackStartNode;
	public string condActiveQuestId;
	public string condGameFlag;
	public string mountName;
	public string mountPrefab;
	private QuestConditionTest questTest;
	private GameObject mySpawnedObj;
	private RidableHorse ridable;

	void Start() {
		questTest = new QuestConditionTest(QuestConditionTest.COND_QUEST_IN_PROGRESS);
		this.mySpawnedObj = GameObject.Find(this.mountName);
	}

	void OnTriggerEnter(Collider other) {
		if (other.gameObject != StateMgr.instance.player.gameObject) {
			return;
		}
		// The lookup is repeated on each entry, so a mount destroyed on an earlier exit is spawned
		// again instead of being referenced.
		this.mySpawnedObj = GameObject.Find (mountName);
		// A null or empty condition field turns that check off; when both are set, both must pass.
		if (this.condGameFlag != null && this.condGameFlag != string.Empty) {
			if (!StateMgr.instance.player.achievementMgr.hasAchievement(this.condGameFlag)) {
				return;
			}
		}
		if (this.condActiveQuestId != null && this.condActiveQuestId != string.Empty) {
			if (!this.questTest.test(StateMgr.instance.player, this.condActiveQuestId)) {
				return;
			}
		}
		if (this.mySpawnedObj == null) {
			spawnMount();
		}
		this.ridable = (RidableHorse) this.mySpawnedObj.GetComponent(typeof(RidableHorse));
		this.ridable.prefabName = mountPrefab;
		this.ridable.trackStart = trackStartNode;
	}
	void spawnMount() {
		PrefabMgr prefabMgr = (PrefabMgr)FindObjectOfType(typeof(PrefabMgr));
		this.mySpawnedObj = prefabMgr.CreateModelPrefab(this.mountPrefab);
		this.mySpawnedObj.transform.position = transform.position; 
		this.mySpawnedObj.name = this.mountName;
	}
	void OnTriggerExit(Collider other) {
		if (other.gameObject != StateMgr.instance.player.gameObject) {
			return;
		}
		if (this.mySpawnedObj == null) {
			return;
		}
		// The comparison uses the RidableHorse cached on entry, so a mount the player is riding is
		// kept when they ride out of the trigger.
		if (StateMgr.instance.player.ridable != this.ridable) {
			StateMgr.instance.player.removeTarget(ridable.externalTargetInfo);
			GameObject.Destroy(this.mySpawnedObj);
		}
	}
}
