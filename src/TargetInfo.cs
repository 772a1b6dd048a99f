/*
 * Wraps a targeted GameObject and classifies it as player, NPC or activatable. At construction it
 * caches the relevant components and a maximum target range. The predicates then answer hostility,
 * friendliness, lock and trap questions from those cached references, mostly by null checks or the
 * type code.
 */
using UnityEngine;

public class TargetInfo {
	public static int TARGET_TYPE_PLAYER = 0;
	public static float MAX_TARGET_DIST_ACTOR = 25F;
	public static float MAX_TARGET_DIST_ACTIVATABLE = 5F;
	
	public static int TARGET_TYPE_NPC = 1;
	public int type;
	public static int TARGET_TYPE_ACTIVATABLE = 2;
	public static int TARGET_TYPE_REMOTE_PLAYER = 10;
	
	public string targetName;
	public string targetInfo;
	public GameObject obj;
	public Collider myCollider;
	public Transform t;
	
	public float maxTargetRange;
	
	public ActorNPC actorNpc;
	public bool isPet;
	public ActorBase actor;
	public ActorPlayer player;
	public LootableChest lootableChest;
	public ZoneEntrance zoneEntrance;
	public TriggeredEffectMgr triggeredEffect;
	public FishingSpot fishingSpot;
	public RidableHorse ridableHorse;

	public TargetInfo (int type, GameObject obj) {
		this.type = type;
		this.obj = obj;
		this.t = obj.transform;
		this.myCollider = obj.collider;
		// NPC and player targets use the actor range. Other types look up every optional
		// component, and any of these may be null.
		if (type == TargetInfo.TARGET_TYPE_NPC) {
			actorNpc = (ActorNPC)obj.GetComponent(typeof(ActorNPC));
			actor = this.actorNpc;
			isPet = this.actorNpc.isPet;			
			targetName = actorNpc.name;
			maxTargetRange = TargetInfo.MAX_TARGET_DIST_ACTOR;
		}
		else if (type == TargetInfo.TARGET_TYPE_PLAYER) {
			player = (ActorPlayer)obj.GetComponent(typeof(ActorPlayer));
			actor = player;
			targetName = obj.name;
			maxTargetRange = TargetInfo.MAX_TARGET_DIST_ACTOR;
		}
		else {
			targetName = obj.name;
			lootableChest = (LootableChest)obj.GetComponent(typeof(LootableChest));
			zoneEntrance = (ZoneEntrance)obj.GetComponent(typeof(ZoneEntrance));
			triggeredEffect = (TriggeredEffectMgr)obj.GetComponent(typeof(TriggeredEffectMgr));
			fishingSpot = (FishingSpot)obj.GetComponent(typeof(FishingSpot));
			ridableHorse = (RidableHorse)obj.GetComponent(typeof(RidableHorse));
			
			// Fishing spots get the 25-unit actor range; every other non-actor target gets 5.
			if (fishingSpot == null) maxTargetRange = TargetInfo.MAX_TARGET_DIST_ACTIVATABLE;
			else maxTargetRange = TargetInfo.MAX_TARGET_DIST_ACTOR;
		}
	}
	
	public bool isEnemy(ActorBase srcActor) {
		// Non-actors, dead actors and the source itself are never enemies.
		if (!isActor()) return false;
		if (actor.isDead) return false;
		if (actor == srcActor) return false;
		// For a player source, the target is treated as an NPC. It is never hostile if it is a
		// pet. Otherwise it is hostile if it is aggroed on the player's external target, or if it
		// is an enemy by faction or alignment.
		if (srcActor.isPlayer()) {
			if (actorNpc.isPet) return false;
			if (actorNpc.isAggro && actorNpc.targetInfo == srcActor.asPlayer().getExternalTargetInfo()) return true;
			if (srcActor.asPlayer().factionMgr.isFactionEnemy(actorNpc.faction.id)) return true;
			return srcActor.asPlayer().factionMgr.isAlignmentEnemy(actorNpc.faction.alignment);
		}
		
		// A pet source never treats a player as an enemy.
		if (srcActor.asNPC().isPet && actor.isPlayer()) return false;
		// Players and pets are judged by the local player's faction manager against the source
		// NPC's alignment and faction.
		if (isPlayerControlled()) {
			if (StateMgr.instance.player.factionMgr.isAlignmentEnemy(srcActor.asNPC().faction.alignment)) return true;
			if (StateMgr.instance.player.factionMgr.isFactionEnemy(srcActor.asNPC().faction.id)) return true;
			return false;
		}
		
		// Two NPCs are enemies when FactionMgr reports their alignments or their factions as
		// enemies.
		if (FactionMgr.isAlignmentEnemy(actorNpc.faction.alignment, srcActor.asNPC().faction.alignment)) return true;
		if (FactionMgr.isFactionEnemy(actorNpc.faction, srcActor.asNPC().faction)) return true;
		
		return false;
	}
	
	/// <summary>
	/// True only when neither side is the player, the target is not a pet, and both share a faction
	/// alignment.
	/// </summary>
	public bool isFriend(ActorBase srcActor) {
		if (!isActor()) return false;
		if (isPlayerControlled()) return false;
		if (srcActor.isPlayer()) return false;
		if (actorNpc.faction.alignment == srcActor.asNPC().faction.alignment) return true;
		return false;
	}

	public bool isNPC() {
		if (type == TargetInfo.TARGET_TYPE_NPC) return true;
		return false;
	}
	
	public bool isPlayer() {
		if (type == TargetInfo.TARGET_TYPE_PLAYER) return true;
		return false;
	}
	
	public bool isActor() {
		if (type == TargetInfo.TARGET_TYPE_NPC || type == TargetInfo.TARGET_TYPE_PLAYER) return true;
		return false;
	}

	/// <summary>
	/// Pets count as player-controlled alongside the player itself.
	/// </summary>
	public bool isPlayerControlled() {
		if (isPlayer()) return true;
		if (isNPC() && actorNpc.isPet) return true;
		return false;
	}
	
	public bool isAggroNPC() {
		if (isNPC() && actorNpc.isAggro && !actorNpc.isDead && !actorNpc.isPet) return true;
		return false;
	}

	public bool isActivatable() {
		if (type == TargetInfo.TARGET_TYPE_ACTIVATABLE) return true;
		return false;
	}
	
	public bool isLootableChest() {
		if (lootableChest != null) return true;
		return false;
	}
	
	public bool isZoneEntrance() {
		if (zoneEntrance != null) return true;
		return false;
	}
	
	public bool isTriggeredEffect() {
		if (triggeredEffect != null) return true;
		return false;
	}
	
	public bool isRidable() {
		if (ridableHorse != null) return true;
		return false;
	}
	
	public bool isLootable() {
		// Only dead NPCs are lootable here; chests are tested separately by isLootableChest.
		if (type == TargetInfo.TARGET_TYPE_NPC) {
			if (actorNpc.isDead) return true;
			return false;
		}
		return false;
	}
	
	public int getLockLevel() {
		// A zone entrance's lock level takes precedence over a chest's, and -1 means neither
		// component exists.
		if (zoneEntrance != null) return zoneEntrance.currentLockLevel;
		if (lootableChest != null) return lootableChest.currentLockLevel;
		return -1;
	}
	
	public bool isLocked() {
		// Level 0 and the -1 no-lock value both count as unlocked.
		if (getLockLevel() > 0) return true;
		return false;
	}
	
	public bool isTrapped() {
		if (lootableChest != null && lootableChest.currentDisarmLevel > 0) return true;
		return false;
	}
	public int getDisarmLevel() {
		if (lootableChest != null) return lootableChest.currentDisarmLevel;
		return 0;
	}
}
