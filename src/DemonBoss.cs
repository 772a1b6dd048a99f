/*
 * Drives a two-phase boss fight from a half-second timer while the NPC is aggroed and alive. Until
 * the game flag is set, the boss is held in place, summons with ability A174 when no living N205
 * exists, and uses knockdown ability A175 every 6 s at most. The flag is set once the player's
 * N205 achievement quantity passes 2. After that, the boss can move and knockdown slows to every
 * 12 s at most. On death, every N205 in the NPC list is killed.
 */
using UnityEngine;


public class DemonBoss : MonoBehaviour {

	public static string FLAG_SHADOW_ELEMENTALS = "gf_demon_shadow_elementals";

	private ActorPlayer player;
	private ActorNPC actorNpc;
	private float playerDist;
	private int state;
	float timeLastSummon = 0;
	float timeLastKnockdown = 0;

	// Use this for initialization
	void Start () {
		actorNpc = (ActorNPC) gameObject.GetComponent(typeof(ActorNPC));
		player = StateMgr.instance.player;
		// The logic runs every 0.5 s instead of every frame, so the cooldowns below are only as
		// exact as half a second.
		InvokeRepeating("onUpdate",0.5f,0.5f);
	}
	
	void onUpdate() {
		if (!actorNpc.isAggro || actorNpc.isDead) {
			return;
		}
		if (!player.achievementMgr.hasAchievement("CutSceneMerificusDemon")) {
			actorNpc.aggroRange = 5;
		}
		// Speed is set to 5 on every tick and then overwritten with 0 in the first phase, so it
		// only takes effect once the flag exists.
		actorNpc.setBaseAtt(ActorBase.ATT_MAX_MOVE_SPEED, 5);
		playerDist = Vector3.Distance(actorNpc.myTransform.position, player.myTransform.position);
		if (!player.achievementMgr.hasAchievement(FLAG_SHADOW_ELEMENTALS)) {
			actorNpc.setBaseAtt(ActorBase.ATT_MAX_MOVE_SPEED, 0);
			if (StateMgr.instance.findActiveLivingNpcById("N205") == null) {
				doSummon(6);
			}
			// once more than two shadow elementals have been killed, set the flag
			// so the boss can be knocked down and the game can advance.
			if (StateMgr.instance.player.achievementMgr.hasAchievement ("N205")) {
				if (StateMgr.instance.player.achievementMgr.getAchievement("N205").quantity > 2) {
					player.achievementMgr.ensureAchievement(FLAG_SHADOW_ELEMENTALS, Achievement.ACHIEVEMENT_TYPE_GAME_FLAG);
				}
			}
			doKnockdown(6);
		} else {
			doKnockdown(12);
		}
	}

	void doSummon(float minInterval) {
		// Both timestamps start at 0, so the first use can only happen once Time.time exceeds
		// minInterval. For example, at 6.5 with interval 6 the summon fires, and the next one
		// comes no sooner than 12.5.
		if (Time.time - timeLastSummon > minInterval) {
			AbilityInstance ai = new AbilityInstance(null, actorNpc.gameData.getAbility ("A174"), 1);
			actorNpc.onBeginAbility (ai, player);
			timeLastSummon = Time.time;
		}
	}

	void doKnockdown(float minInterval) {
		// Only fires within 10 units and while the boss is neither stunned nor knocked down. The
		// timestamp updates only when the ability is begun.
		if (playerDist < 10 && !actorNpc.isStunned && !actorNpc.isKnockedDown) {
			if (Time.time - timeLastKnockdown > minInterval) {
				AbilityInstance ai = new AbilityInstance(null, actorNpc.gameData.getAbility ("A175"), 3);
				actorNpc.onBeginAbility (ai, player);
				timeLastKnockdown = Time.time;
			}
		}
	}

	void onEventDeath() {
		// kill any shadow elementals
		foreach (ActorNPC npc in StateMgr.instance.npcListAll) {
			if (npc.npc.id == "N205") {
				npc.kill(StateMgr.instance.player);
			}
		}
	}
}
