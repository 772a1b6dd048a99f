/*
 * Creates particle-effect GameObjects by name. Each prefab is loaded from Resources under
 * particles/low/ only once, and a deactivated template copy of it is cached and cloned for each
 * request. The static helpers reach the instance held by StateMgr and activate the clone. The
 * ability helpers pick a mount point on the source or target actor by effect type, attach the
 * effect there and configure its ParticleSystemUpdater. Awake builds both tables, so it must run
 * before any creation call.
 */
using UnityEngine;
using System.Collections;

public class ParticleSystemMgr : MonoBehaviour {
	/// <summary>
	/// Name to inactive template instance; entries are added on first use and nothing here removes
	/// them.
	/// </summary>
	private Hashtable htSystem;
	/// <summary>
	/// Effect name to resource name; names with no entry are used as the resource name unchanged.
	/// LevelUp and FallingStarsGold load the same prefab.
	/// </summary>
	private Hashtable htPrefabName;

	private void Awake () {
		htSystem = new Hashtable ();

		htPrefabName = new Hashtable ();
		htPrefabName ["Fireblast"] = "PSFireblast";
		htPrefabName ["FireblastCast"] = "PSFireblastCast";
		htPrefabName ["BlueBolt"] = "PSBlueBoltCollider";
		htPrefabName ["BlueShield"] = "PSBlueShield";
		htPrefabName ["RedShield"] = "PSRedShield";
		htPrefabName ["GreenShield"] = "PSGreenShield";
		htPrefabName ["GreenBolt"] = "PSGreenBolt";
		htPrefabName ["RedBolt"] = "PSRedBoltCollider";
		htPrefabName ["FallingStars"] = "PSFallingStars";
		htPrefabName ["FallingStarsBlue"] = "PSFallingStarsBlue";
		htPrefabName ["FallingStarsGold"] = "PSFallingStarsGold";
		htPrefabName ["SwordTrailGreen"] = "SwordTrailPowerGreen";
		htPrefabName ["SwordTrailBlue"] = "SwordTrailPowerBlue";
		htPrefabName ["SwordTrailRed"] = "SwordTrailPowerRed";
		htPrefabName ["FireblastBolt"] = "PSFireblastBolt";
		htPrefabName ["LevelUp"] = "PSFallingStarsGold";
	}

	/// <summary>
	/// Same as createParticleSystem but hands back the clone deactivated; a null result passes
	/// through.
	/// </summary>
	public static GameObject createParticleSystemInactive (string systemName, GameObject target) {
		GameObject go = createParticleSystem (systemName, target);
		if (go != null) {
			go.SetActive (false);
		}
		return go;
	}

	// this method will create the particlesystem and make sure it's active before returning
	public static GameObject createParticleSystem (string systemName, GameObject target) {
		GameObject go = StateMgr.instance.psMgr.createParticleSystemInstance (systemName, target);
		if (go != null) {
			// Clones copy the template's inactive state, so they must be switched on here.
			go.SetActive (true);
		}
		return go;
	}

	public string getParticleSystemPath (string systemName) {
		// The Hashtable indexer gives null for a missing key, so the name falls back to itself,
		// e.g. "BlueBolt" becomes particles/low/PSBlueBoltCollider and "Smoke" becomes
		// particles/low/Smoke.
		string val = (string)htPrefabName [systemName];
		if (val == null) {
			val = systemName;
		}
		return "particles/low/" + val;
	}

	public GameObject createParticleSystemInstance (string systemName, GameObject target) {
		// A null or empty name yields null, which callers skip as no effect.
		if (systemName == null || systemName == string.Empty) {
			return null;
		}

		GameObject go = null;
		GameObject goParticleSystem = (GameObject)htSystem [systemName];
		// On a cache hit only a clone is made; a miss loads the prefab, keeps an instance as
		// template and disables it before cloning, so the template itself never plays.
		if (goParticleSystem != null) {
			go = (GameObject)Object.Instantiate (goParticleSystem);
		} else {
			goParticleSystem = Object.Instantiate (Resources.Load (getParticleSystemPath(systemName))) as GameObject;
			htSystem[systemName] = goParticleSystem;
			goParticleSystem.SetActive (false);
			go = (GameObject)Object.Instantiate (goParticleSystem);
		}

		if (target != null) {
			// Parenting makes the effect follow the mount, and the position is snapped to the
			// mount's world position. Without a target the clone stays unparented at its prefab
			// position.
			go.transform.parent = target.transform;
			go.transform.position = target.transform.position;
		}
		// With a parent this aligns the effect to the mount; otherwise it aligns it to world axes.
		go.transform.localRotation = Quaternion.identity;

		// The layer is set on the clone and all its children.
		GameUtil.setLayerRecursively (go, TagInfo.LAYER_ACTOR_MODEL);

		return go;
	}

	/// <summary>
	/// psIndex 1 uses the primary attack fields and 2 the secondary ones; the mount value
	/// "bothHands" spawns one effect per hand. Other indices do nothing, and the created objects
	/// are not returned.
	/// </summary>
	public static void configureAbilityParticleSystemAuto (Ability ability, TargetInfo srcInfo, TargetInfo targetInfo, int psIndex) {
		if (psIndex == 1) {
			if (ability.psAttackMount == "bothHands") {
				configureAbilityParticleSystem (ability, srcInfo, targetInfo, psIndex, ModelMgr.MOUNT_RIGHT_HAND, ability.psAttack, ability.psAttackType);
				configureAbilityParticleSystem (ability, srcInfo, targetInfo, psIndex, ModelMgr.MOUNT_LEFT_HAND, ability.psAttack, ability.psAttackType);
			} else {
				configureAbilityParticleSystem (ability, srcInfo, targetInfo, psIndex, ability.psAttackMount, ability.psAttack, ability.psAttackType);
			}
		} else if (psIndex == 2) {
			if (ability.psAttackMount2 == "bothHands") {
				configureAbilityParticleSystem (ability, srcInfo, targetInfo, psIndex, ModelMgr.MOUNT_RIGHT_HAND, ability.psAttack2, ability.psAttackType2);
				configureAbilityParticleSystem (ability, srcInfo, targetInfo, psIndex, ModelMgr.MOUNT_LEFT_HAND, ability.psAttack2, ability.psAttackType2);
			} else {
				configureAbilityParticleSystem (ability, srcInfo, targetInfo, psIndex, ability.psAttackMount2, ability.psAttack2, ability.psAttackType2);
			}
		}
	}

	/// <summary>
	/// The attack type picks the attach point: PS_STATIC uses the target's mount,
	/// PS_STATIC_SOURCE_OBJ the source's. Any other type uses the source's mount and gives the
	/// updater the target's mesh center as its effect target.
	/// </summary>
	public static GameObject configureAbilityParticleSystem (Ability ability, TargetInfo srcInfo, TargetInfo targetInfo, int psIndex, string psMount, string ps, int psAttackType) {
		GameObject goMount;
		GameObject goTargetMount = null;
		if (psAttackType == Ability.PS_STATIC) {
			goMount = targetInfo.actor.modelMgr.getMountPoint (psMount);
		} else if (psAttackType == Ability.PS_STATIC_SOURCE_OBJ) {
			goMount = srcInfo.actor.modelMgr.getMountPoint (psMount);
		} else {
			goMount = srcInfo.actor.modelMgr.getMountPoint (psMount);
			goTargetMount = targetInfo.actor.modelMgr.getMountPoint (ModelMgr.MOUNT_MESH_CENTER);
		}
		if (goMount != null) {
			print ("configure ps for sourceObject mount: " + goMount.name);
		}
		// goMount is null when the mount point is not found, and the effect is then created
		// unattached.
		GameObject goPS = createParticleSystem (ps, goMount);
		if (goPS != null) {
			print ("created ps: " + goPS.name);
			ParticleSystemUpdater psu = (ParticleSystemUpdater)goPS.GetComponent (typeof(ParticleSystemUpdater));
			if (psu != null) {
				psu.setEffectType (psAttackType);
				// For a player's once-per-target attack, every effect except psIndex 2 lasts
				// exactly one attack interval.
				if (ability.applyEvent == Ability.APPLY_ON_ATTACK_TARGET_ONCE && psIndex != 2 && srcInfo.actor.isPlayer ()) {
					psu.duration = srcInfo.actor.attackTimer.getAttackInterval ();
				}
				if (goTargetMount != null) {
					psu.setEffectTarget (goTargetMount.transform);
				}
			}
		}
		return goPS;
	}

	/// <summary>
	/// Primary-effect variant reading the mount, effect and type straight from the ability; its
	/// duration rule has no index check because it only handles the primary effect.
	/// </summary>
	public static GameObject configureAbilityParticleSystem (Ability ability, TargetInfo srcInfo, TargetInfo targetInfo) {
		GameObject goMount;
		GameObject goTargetMount = null;
		if (ability.psAttackType == Ability.PS_STATIC) {
			goMount = targetInfo.actor.modelMgr.getMountPoint (ability.psAttackMount);
		} else if (ability.psAttackType == Ability.PS_STATIC_SOURCE_OBJ) {
			goMount = srcInfo.actor.modelMgr.getMountPoint (ability.psAttackMount);
		} else {
			goMount = srcInfo.actor.modelMgr.getMountPoint (ability.psAttackMount);
			goTargetMount = targetInfo.actor.modelMgr.getMountPoint (ModelMgr.MOUNT_MESH_CENTER);
		}
		// Like the overload above, this logs the mount name only when the mount exists.
		if (goMount != null) {
			print ("configure ps for sourceObject mount: " + goMount.name);
		}
		GameObject goPS = createParticleSystem (ability.psAttack, goMount);
		if (goPS != null) {
			print ("created ps: " + goPS.name);
			ParticleSystemUpdater psu = (ParticleSystemUpdater)goPS.GetComponent (typeof(ParticleSystemUpdater));
			if (psu != null) {
				psu.setEffectType (ability.psAttackType);
				if (ability.applyEvent == Ability.APPLY_ON_ATTACK_TARGET_ONCE && srcInfo.actor.isPlayer ()) {
					psu.duration = srcInfo.actor.attackTimer.getAttackInterval ();
				}
				if (goTargetMount != null) {
					psu.setEffectTarget (goTargetMount.transform);
				}
			}
		}
		return goPS;
	}
	

	/// <summary>
	/// Secondary-effect variant using the second set of attack fields; it never sets the duration,
	/// matching the indexed overload with psIndex 2.
	/// </summary>
	public static GameObject configureAbilityParticleSystem2 (Ability ability, TargetInfo srcInfo, TargetInfo targetInfo) {
		print ("*********configureAbilityParticleSystem2*********");
		GameObject goMount;
		GameObject goTargetMount = null;
		if (ability.psAttackType2 == Ability.PS_STATIC) {
			goMount = targetInfo.actor.modelMgr.getMountPoint (ability.psAttackMount2);
		} else if (ability.psAttackType2 == Ability.PS_STATIC_SOURCE_OBJ) {
			goMount = srcInfo.actor.modelMgr.getMountPoint (ability.psAttackMount2);
		} else {
			goMount = srcInfo.actor.modelMgr.getMountPoint (ability.psAttackMount2);
			goTargetMount = targetInfo.actor.modelMgr.getMountPoint (ModelMgr.MOUNT_MESH_CENTER);
		}
		if (goMount != null) {
			print ("configure ps2 for sourceObject mount: " + goMount.name);
		}
		// As in the other variants, a null psAttack2 gives no effect, and the method returns null.
		GameObject goPS = createParticleSystem (ability.psAttack2, goMount);
		if (goPS != null) {
			print ("created ps: " + goPS.name);
			ParticleSystemUpdater psu = (ParticleSystemUpdater)goPS.GetComponent (typeof(ParticleSystemUpdater));
			if (psu != null) {
				psu.setEffectType (ability.psAttackType2);
				if (goTargetMount != null) {
					psu.setEffectTarget (goTargetMount.transform);
				}
			}
		}
		return goPS;
	}
}
