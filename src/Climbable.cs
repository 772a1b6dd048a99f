using UnityEngine;

/// <summary>
/// A ladder or climbing wall: a trigger volume whose forward axis points into the climbing
/// surface. While the player is inside, ActorPlayer.climbable is set and vertical movement is on;
/// climbing turns the player to face the surface, and until that is done the player may still
/// move freely (ActorPlayer.handleDefaultVerticalMove).
/// </summary>
public class Climbable : MonoBehaviour {
	public static float ALIGN_SPEED = 5f;

	public bool playerHasAligned;

	public void OnTriggerEnter(Collider other) {
		ActorPlayer player = StateMgr.instance.player;
		if (other.gameObject != player.gameObject) {
			return;
		}
		player.climbable = this;
		player.enableVerticalMove = true;
		playerHasAligned = false;
	}

	public void OnTriggerExit(Collider other) {
		ActorPlayer player = StateMgr.instance.player;
		if (other.gameObject != player.gameObject) {
			return;
		}
		if (player.climbable == this) {
			player.climbable = null;
		}
		// A swimmer keeps vertical movement; DeepWater hands it back on leaving the water.
		if (player.moveState != ActorBase.STATE_SWIMMING) {
			player.enableVerticalMove = false;
		}
		playerHasAligned = false;
	}

	/// <summary>
	/// Called every frame the player climbs; turns the player a step towards the surface.
	/// </summary>
	public void alignPlayer() {
		Transform t = StateMgr.instance.player.myTransform;
		Vector3 dir = transform.forward;
		dir.y = 0;
		dir = dir.normalized;
		t.rotation = Quaternion.Slerp(t.rotation, Quaternion.LookRotation(dir), ALIGN_SPEED * Time.deltaTime);
		playerHasAligned = Vector3.Dot(t.forward, dir) > 0.99f;
	}
}
