using UnityEngine;

/// <summary>
/// Base of the world objects the player can target and use: chests, gates, switches, zone
/// entrances, signs, mounts, fishing spots and the like. The player's wake trigger puts
/// externalTargetInfo in the target list, and the context button calls onActivate when the player
/// is in range.
/// </summary>
public class Activatable : MonoBehaviour {
	/// <summary>
	/// Made by whoever first needs it (PlayerTriggerWakeTarget, or the subclass itself) and then
	/// reused, so the same object is added to and removed from the player's targets.
	/// </summary>
	public TargetInfo externalTargetInfo;

	public Persister getPersister() {
		return (Persister)GetComponent(typeof(Persister));
	}

	public virtual void onActivate() {
	}

	/// <summary>
	/// Within the activatable target distance, extended by the player's activate range attribute.
	/// </summary>
	public virtual bool isInActivateRange(ActorPlayer player) {
		float range = TargetInfo.MAX_TARGET_DIST_ACTIVATABLE + player.getCurrentAtt(ActorBase.ATT_ACTIVATE_RANGE);
		return Vector3.Distance(player.myTransform.position, transform.position) <= range;
	}
}
