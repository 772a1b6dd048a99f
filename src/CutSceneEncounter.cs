/*
 * A cut scene bound to a set of spawn-point objects that counts as valid only while every spawn
 * has a live NPC. isValid calls initEncounter, which resolves the SpawnPoint components; the index
 * lookups depend on this, since spawns is filled there. A subclass can override forceSpawn so that
 * missing NPCs are spawned before the check. The remaining helpers turn an encounter NPC or the
 * player and build move events that steer them toward the player or an object.
 */
using System;

[UnityEngine.AddComponentMenu("CutScenes/CutSceneEncounter")]
public class CutSceneEncounter : CutScene {
    public string encounterId;
    public string topicId;
    public UnityEngine.GameObject[] objSpawns;

    /// <summary>
    /// Filled by initEncounter in the same order as objSpawns, so an index names the same slot in
    /// both arrays. It is null until initEncounter runs.
    /// </summary>
    protected SpawnPoint[] spawns;


    void Awake() {
    }

    public void initEncounter() {
        spawns = new SpawnPoint[objSpawns.Length];
        for (int n = 0; n < objSpawns.Length; n++) {
            // An entry is null if that object has no SpawnPoint component.
            spawns[n] = (SpawnPoint)objSpawns[n].GetComponent(typeof(SpawnPoint));
        }
        // When forceSpawn is true, missing NPCs are spawned here, so verifySpawnsActive then sees
        // them.
        if (forceSpawn())
            forceSpawnAll();
    }

    public bool verifySpawnsActive() {
        // Ensure our encounter still has live NPCs.
        for (int n = 0; n < spawns.Length; n++) {
            // Stops at the first spawn that is not spawned or whose NPC is dead. An empty spawns
            // array yields true.
            if (!spawns[n].isSpawned)
                return false;
            else if (spawns[n].getActorNPC().isDead)
                return false;
        }
        return true;
    }

    /// <summary>
    /// Defaults to false; a subclass returns true to have initEncounter spawn any missing NPCs.
    /// </summary>
    public virtual bool forceSpawn() {
        return false;
    }

    public void forceSpawnAll() {
        for (int n=0; n < spawns.Length; n++) {
            if (!spawns[n].isSpawned)
                spawns[n].spawnNpc();
        }
    }

    public override string getCutSceneName() {
        // For example, encounterId "A" gives "Encounter_A".
        return "Encounter_" + encounterId;
    }

    /**
     * Gets a Game Object by index (SpawnPoint, Trigger, Volume).
     * @param index
     * @return 
     */
    public UnityEngine.GameObject getSpawnByIndex(int index) {
        // Only the upper bound is checked; an index at or past the end returns null.
        if (index < objSpawns.Length)
            return objSpawns[index];
        return null;
    }

    public SpawnPoint getSpawnPointByIndex(int index) {
        if (index < spawns.Length)
            return spawns[index];
        return null;
    }

    /**
     * Gets this Actor NPC.
     * 
     * @param spawnIndex	Spawn point index.
     * @return The Actor NPC.
     */
    public ActorNPC getActorNpc(int spawnIndex) {
        SpawnPoint pt = getSpawnPointByIndex(spawnIndex);
        if (pt == null)
            return null;
        return pt.getActorNPC();
    }

    /**
     * Faces the player.
     * 
     * @param spawnIndex
     */
    public void facePlayer(int spawnIndex) {
        faceTransform(spawnIndex, StateMgr.instance.player.myTransform);
    }

    /**
     * Faces a transform.
     * 
     * @param spawnIndex
     * @param t
     */
    public void faceTransform(int spawnIndex, UnityEngine.Transform t) {
        UnityEngine.GameObject obj = getSpawnByIndex(spawnIndex);
        if (obj == null)
            return;

        UnityEngine.Transform tSpawn = obj.transform;
        // This points from the spawn to the target, so the spawn ends up facing the target.
        UnityEngine.Vector3 vTarget = t.position - tSpawn.position;
        // Zeroing y keeps the turn horizontal. A target at (3,5,4) seen from a spawn at the origin
        // gives (3,0,4), which normalizes to (0.6,0,0.8).
        vTarget.y = 0;
        vTarget = vTarget.normalized;
        tSpawn.rotation = UnityEngine.Quaternion.LookRotation(vTarget);
    }

    public CutSceneEvent createMoveTowardsPlayer(int spawnIndex, float moveToRange, float speedMultiplier) {
        ActorNPC npc = getActorNpc(spawnIndex);
        if (npc == null)
            return null;

        // Rotates the spawn-point object toward the player. If the slot has no NPC, the method has
        // already returned null with no event.
        facePlayer(spawnIndex);

        CutSceneEvent ev = CutSceneEvent.createMoveActor(npc, StateMgr.instance.player.myTransform, moveToRange, speedMultiplier);

        return ev;
    }

    public CutSceneEvent createSpawnMoveTowardsObject(int spawnIndex, UnityEngine.GameObject objTarget, float moveToRange,
                                                      float speedMultiplier) {

        ActorNPC npc = getActorNpc(spawnIndex);
        if (npc == null)
            return null;

        // Here the NPC actor itself is turned toward the target, whereas createMoveTowardsPlayer
        // rotates the spawn-point object.
        npc.facePos(objTarget.transform.position);            


        CutSceneEvent ev = CutSceneEvent.createMoveActor(npc, objTarget.transform, moveToRange, speedMultiplier);

        return ev;
    }

    public CutSceneEvent createPlayerMoveTowardsObject(UnityEngine.GameObject obj, float moveToRange, float speedMultiplier) {
        StateMgr.instance.player.facePos(obj.transform.position);
        CutSceneEvent ev = CutSceneEvent.createMoveActor(StateMgr.instance.player, obj.transform, moveToRange, speedMultiplier);
        return ev;
    }

    public override bool isValid() {
        // Re-resolves the spawns on every call, so validity reflects the spawn points' current
        // state.
        initEncounter();

        return verifySpawnsActive();
    }

}
