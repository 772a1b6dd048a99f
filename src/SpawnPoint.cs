/*
 * Spawns an NPC at this point when its conditions allow and tracks it until it is removed.
 * PostLoadGame and PostLoadGameLate create object pools for the NPC models, and PostLoadGameLate
 * spawns at once in zones that pre-spawn. Otherwise onWake starts a repeating UpdateSpawn check
 * that counts down secondsUntilSpawn once per call before calling spawnNpc; onSleep stops it.
 * connectToActorNPC and notifySpawnWasRemoved link and unlink the ActorNPC, and a kill is recorded
 * in a shared data table under a key built from this point's position, after which spawnNpc no
 * longer spawns here.
 */
using PaperPlaneTools;
using P31RestKit;
using Holoville.HOTween.Core;
using Holoville.HOTween;
using UnityThreading;
using System;
using UnityEngine;

public class SpawnPoint : MonoBehaviour
{

  /// <summary>
  /// Data table holding per-point kill records, keyed by spawnStatusKey, with value "1" once this
  /// point's NPC was killed.
  /// </summary>
  public static string SPAWN_POINT_INFO_TABLE = "SpawnPointInfo";

  /// <summary>
  /// Seconds between repeated UpdateSpawn calls. secondsUntilSpawn drops by one per call, not per
  /// second: respawnDelaySecs 30 means 30 decrements and a spawn on the 31st call, about 60
  /// seconds.
  /// </summary>
  const float CHECK_INTERVAL = 2f;

  //============================================================
  // Serialize to ActorNPC
  //============================================================
  public enum TEMPLATE_NPC_TAG
  {
    NPC1 = 1,
    NPC2 = 2,
    NPC3 = 3,
    NPC4 = 4,

  }
  public float roamRange;
  public bool roamWaypointsOnly;
  public float scatterRange;
  /// <summary>
  /// In template zones this tag picks the NPC id through the zone info; otherwise npcIds is used.
  /// </summary>
  [HideInInspector]
  public TEMPLATE_NPC_TAG npcTemplateTag = TEMPLATE_NPC_TAG.NPC1;
  /// <summary>
  /// Candidate ids for normal zones; with more than one, each spawn picks one uniformly at random.
  /// </summary>
  [HideInInspector]
  public string[] npcIds = new string[1];
  //============================================================
  // /Serialize to ActorNPC
  //============================================================
  // Conditions
  //============================================================
  public string conditionHasQuestId;
  /// <summary>
  /// onWake turns empty strings in these fields into null, and a null condition is not checked.
  /// </summary>
  public string conditionCompletedQuestId;
  public string conditionNotCompletedQuestId;
  public string conditionGameFlag;
  public string conditionNotGameFlag;
  //============================================================
  // Others
  //============================================================
  public float aggroRange = ActorNPC.DEFAULT_AGGRO_RANGE;
  public float roamDelay = 15f;
  public int percentSpawn = 100;
  public int respawnDelaySecs = 30;
  /// <summary>
  /// -1 disables the window. spawnNpc tests it only when both hours are set, while the removal
  /// check in UpdateSpawn needs only hourEnd.
  /// </summary>
  public int hourStart = -1;
  public int hourEnd = -1;

  /// <summary>
  /// Name of a component type added to the spawned NPC's GameObject when it lacks one.
  /// </summary>
  public string customComponent;

  public bool isSpawned;

  public Transform myTransform;

  int secondsUntilSpawn;
  int spawnCount;
  ActorNPC actorNpc;

  string spawnStatusKey;

  void Awake()
  {
    myTransform = transform;
    // Computed once from the Awake position, so moving the point later does not change its key.
    spawnStatusKey = calcSpawnStatusKey();
  }

  public ActorNPC getActorNPC()
  {
    return actorNpc;
  }

  public void PreLoadGame()
  {

  }

  public void PostLoadGame()
  {

    // Template zones resolve their NPC in PostLoadGameLate, so only explicit npcIds get pools
    // here.
    if (!StateMgr.instance.getZoneInfo().isTemplateZone)
    {
      for (int i = 0; i < npcIds.Length; i++)
      {
        Npc npc = GameDataMgr.instance.gameDataLoader.getNpc(npcIds[i]);
        if (npc == null)
        {
          print("Npc not found: " + npcIds[i]);
        }
        else
        {
          string poolId = npc.modelName; //Depends on ability animations
          StateMgr.instance.prefabMgr.createObjectPool(poolId);
        }
      }
    }
  }

  public void PostLoadGameLate()
  {
    if (StateMgr.instance.getZoneInfo().isTemplateZone)
    {
      //Template zones
      string id = StateMgr.instance.getZoneInfo().getTemplateNpcId(npcTemplateTag);
      if (id == null || id == string.Empty)
      {
        return;
      }

      StateMgr.instance.prefabMgr.createObjectPool(GameDataMgr.instance.gameDataLoader.getNpc(id).modelName);
    }

    //Pre-spawn when the zone loads the first time for dungeons. Ex. otherwise spawn as the player approaches
    if (StateMgr.instance.getZoneInfo().preSpawn())
    {
      // One immediate check with no repeating timer; secondsUntilSpawn starts at 0, so a fresh
      // point spawns now if its conditions pass.
      onWake(false);
      if (actorNpc != null)
      {
        actorNpc.OnTargetSleep(false);
      }
    }
  }

  private string calcSpawnStatusKey()
  {
    Vector3 p = gameObject.transform.position;
    //Forcing the min/max digits to 1 , and for completeness, we need zeros included
    string formatMask = "{0:0.0}";
    // e.g. position (12.34, 0, -3.06) gives "12.3_0.0_-3.1".
    return string.Format(formatMask, p.x) + "_" + string.Format(formatMask, p.y) + "_" + string.Format(formatMask, p.z);
  }

  public void onWake(bool repeatCheck)
  {

    // spawnNpc tests each condition only against null, so empty strings from the inspector must
    // become null to count as unset.
    if (conditionHasQuestId == string.Empty) { conditionHasQuestId = null; };
    if (conditionGameFlag == string.Empty) { conditionGameFlag = null; };
    if (conditionCompletedQuestId == string.Empty) { conditionCompletedQuestId = null; };
    if (conditionNotCompletedQuestId == string.Empty) { conditionNotCompletedQuestId = null; };
    if (conditionNotGameFlag == string.Empty) { conditionNotGameFlag = null; };

    if (repeatCheck)
    {
      // First check after 0.1 s, then every CHECK_INTERVAL seconds until onSleep cancels it.
      InvokeRepeating("UpdateSpawn", 0.1f, CHECK_INTERVAL);
    }
    else
    {
      UpdateSpawn();
    }
  }

  public void onSleep()
  {
    CancelInvoke();
    // After a sleep, the next wake decrements five times and spawns on the sixth check, about 10
    // seconds later.
    secondsUntilSpawn = 5;
  }

  void UpdateSpawn()
  {
    if (!isSpawned)
    {
      if (secondsUntilSpawn <= 0)
      {

        this.spawnNpc();
        // Resets the countdown whether or not spawnNpc actually spawned, so a spawn blocked by a
        // condition is retried after respawnDelaySecs checks.
        secondsUntilSpawn = respawnDelaySecs;
      }
      else
      {
        secondsUntilSpawn--;
      }
    }
    else
    {
      //Already spawned
      //================
      //1. Out-of-time removal
      if (hourEnd > -1)
      {
        if (!StateMgr.instance.isInTimeWindow(hourStart, hourEnd))
        {
          // An aggro NPC is left in place and checked again on the next call.
          if (!actorNpc.isAggro && !actorNpc.forceRemove)
          {
            actorNpc.forceRemove = true;
          }
        }
      }
    }
  }

  /// <summary>
  /// Links the NPC both ways, marks the point spawned and restarts the countdown.
  /// </summary>
  public void connectToActorNPC(ActorNPC actorNpc)
  {
    this.actorNpc = actorNpc;
    isSpawned = true;
    actorNpc.setSpawnPoint(this);
    this.secondsUntilSpawn = respawnDelaySecs;

    // True only for a non-empty name; the component is added only when the NPC lacks it, so the
    // one spawnNpc adds is not added twice.
    if (!(customComponent == null) & (customComponent != string.Empty))
    {
      Component com = actorNpc.gameObject.GetComponent(customComponent);
      if (com == null)
      {
        actorNpc.gameObject.AddComponent(customComponent);
      }
    }
    
  }

  public void notifySpawnWasRemoved(bool wasKilled)
  {
    print("Spawn was removed, killed: " + wasKilled);
    actorNpc = null;
    isSpawned = false;

    // A kill writes "1" under this point's key, which spawnNpc then treats as already killed; any
    // other removal sets the countdown to 0 so the next check tries to respawn.
    if (wasKilled)
    {
      secondsUntilSpawn = respawnDelaySecs;
      DataTable dataTable = StateMgr.instance.dataMgr.getDataTable(SPAWN_POINT_INFO_TABLE, true);
      dataTable.htData[spawnStatusKey] = "1";
    }
    else
    {
      secondsUntilSpawn = 0;
    }
  }

  /// <summary>
  /// Pick an npc and pssh it out into the game world
  /// </summary>
  public void spawnNpc()
  {
    // Debug-mode zones destroy their spawn points instead of spawning.
    if (StateMgr.instance.getZoneInfo().debugMode)
    {
      Destroy(gameObject);
      return;
    }

    string npcId = string.Empty;
    if (StateMgr.instance.getZoneInfo().isTemplateZone)
    {
      //Template zones
      npcId = StateMgr.instance.getZoneInfo().getTemplateNpcId(npcTemplateTag);
      if (npcId == null || npcId == string.Empty)
      {
        Destroy(gameObject);
        return;
      }
    }
    else
    {
      int idsCount = npcIds.Length;
      if (idsCount == 1) { npcId = npcIds[0]; }
      else
      {
        // The int overload excludes the max, e.g. three ids give 0, 1 or 2.
        int choice = UnityEngine.Random.Range(0, idsCount);
        npcId = npcIds[choice];
      }
    }

    Npc npc = GameDataMgr.instance.gameDataLoader.getNpc(npcId);
    if (npc == null)
    {
      print("Npc is null: " + npcId);
      Destroy(gameObject);
      return;
    }

    //Only spawn unique npcs once per game - most likely for quests
    if (npc.isUnique)
    {
      // Skipped once the player's achievement for this NPC id has a positive quantity, or while a
      // live NPC with the same id exists.
      if (StateMgr.instance.player.achievementMgr.getAchievement(npc.id, true).quantity > 0)
      {
        return;
      }

      //Existing spawn already
      foreach (ActorNPC existingNpc in StateMgr.instance.npcListAll)
      {
        if (existingNpc.npc.id == npc.id)
        {
          return;
        }
      }
    }

    //Quest-has condition
    if (conditionHasQuestId != null && !StateMgr.instance.player.questMgr.isActive(conditionHasQuestId))
    {
      return;
    }

    //Game-flag condition
    if (conditionGameFlag != null && !StateMgr.instance.player.achievementMgr.hasAchievement(conditionGameFlag))
    {
      return;
    }

    //Game-not-flag condition
    if (conditionNotGameFlag != null && StateMgr.instance.player.achievementMgr.hasAchievement(conditionNotGameFlag))
    {
      return;
    }

    //Completed-Quest condition
    if (conditionCompletedQuestId != null && !StateMgr.instance.player.questMgr.isCompleted(conditionCompletedQuestId))
    {
      return;
    }

    if (conditionNotCompletedQuestId != null && StateMgr.instance.player.questMgr.isCompleted(conditionNotCompletedQuestId))
    {
      return;
    }

    if (hourStart > -1 && hourEnd > -1 && !StateMgr.instance.isInTimeWindow(hourStart, hourEnd))
    {
      return;
    }

    //Has been spawn and killed already?
    DataTable dataTable = StateMgr.instance.dataMgr.getDataTable(SPAWN_POINT_INFO_TABLE, true);
    // A missing key defaults to "0", meaning not killed yet.
    string dataVal = dataTable.getString(spawnStatusKey, "0");
    if (dataVal == "1")
    {
      return;
    }


    ActorNPC actorNpc = StateMgr.instance.spawnNpc(null, npcId, myTransform.position, myTransform.rotation, true);
    actorNpc.aggroRange = this.aggroRange;
    actorNpc.roamRange = this.roamRange;
    actorNpc.roamDelay = this.roamDelay;
    actorNpc.roamWaypointsOnly = this.roamWaypointsOnly;

    if (!(customComponent == null) & (customComponent != string.Empty))
    {
      actorNpc.gameObject.AddComponent(customComponent);
    }

    // Sets isSpawned and resets the countdown before scatter is applied.
    connectToActorNPC(actorNpc);
    spawnCount++;

    //Apply scatter
    if (scatterRange != 0 && StateMgr.instance.getZoneInfo().preSpawn())
    {
      Vector2 pRand = UnityEngine.Random.insideUnitCircle;
      pRand *= scatterRange;
      Vector3 p = actorNpc.myTransform.position;
      p.x += pRand.x;
      p.z += pRand.y;
      StateMgr.instance.getZoneInfo().setWorldPositionWithController(p, actorNpc.myTransform, actorNpc.controller);
    }
  }

  void OnDrawGizmos()
  {
    // Draws a 4-unit green ray along the point's forward axis and a yellow unit cube in the
    // editor.
    bool showMarkers = true;
    if (showMarkers)
    {
      Gizmos.color = Color.green;
      Vector3 direction = transform.TransformDirection(Vector3.forward) * 4;
      Gizmos.DrawRay(transform.position, direction);

      Gizmos.color = Color.yellow;
      Gizmos.DrawCube(transform.position, new Vector3(1f, 1f, 1f));
    }
  }

}
