/*
 * Drives a first-person touch scheme: the camera target is parented to the player at eye height, a
 * virtual stick moves the player along its own axes, and drags turn the player and pitch the view.
 * init must run before the other methods, because it sets relativeTransform through
 * notifyNewCameraTarget. ProcessCameraMove stores the pitch in angleUp, and onUpdate applies it
 * each frame, while yaw comes from the player's rotation through the parent link.
 * ProcessPlayerMove2 and onUpdate2 hold a variant in which the stick turns the player instead of
 * strafing.
 */
using UnityEngine;

public class GameInputTouchFirstPerson : GameInputTouch {
	float dotUp;
	float dotRight;
	float dotLeft;
	float dotDown;
	/// <summary>
	/// Camera pitch in degrees, written by ProcessCameraMove within -30 to 35 and read by onUpdate.
	/// </summary>
	float angleUp;
	
	Vector3 angles;

	protected override void init() {
		// Eye height of 1.7 above the player's origin; the offset must be set before
		// notifyNewCameraTarget copies it to the target.
		offsetTarget = new Vector3(0, 1.7f, 0);
		notifyNewCameraTarget(cameraSmooth.target);
		minDotTurn = 0.25f;
	}

	protected override void notifyNewCameraTarget(Transform t) {
		// An unparented target is attached to the player with zero local rotation, so it inherits
		// the player's yaw; an already parented target keeps its parent.
		if(t.parent == null) {
			t.parent = StateMgr.instance.player.myTransform;
			t.localRotation = Quaternion.identity;
		}
		
		relativeTransform = t;
		// FPP
		relativeTransform.localPosition = offsetTarget;
	}
	
	protected override void onUpdate() {
		angles = relativeTransform.eulerAngles;
		// Rebuilds the rotation from the stored pitch and the current yaw with roll forced to
		// zero, so pitch never accumulates from frame to frame.
		relativeTransform.eulerAngles = new Vector3(angleUp, angles.y, 0);
	}

	protected override void ProcessPlayerMove(Vector2 pos) { // if player uses the touch input down
		float dist = Vector2.Distance(pos, guiGame.navCenter);

		// Touches within 4 units of the stick center count as a release.
		if(dist < 4) {
			ProcessPlayerStop();
			return;
		}

		// normalize input pos
		Vector2 dir = pos - guiGame.navCenter;
		Vector3 v = new Vector3(dir.x, dir.y, 0);
		v = v.normalized;
		dir.x = v.x;
		dir.y = v.y;

		// Both the drawn knob offset and the speed are capped at maxButtonRange.
		if(dist > maxButtonRange) {
			dist = maxButtonRange;
		}

		btnPos.x = guiGame.navDefaultPos.x + dist * dir.x;
		btnPos.y = guiGame.navDefaultPos.y + dist * dir.y;

		guiGame.elemPlayerMove.SetPosition2D(btnPos.x, btnPos.y);

		// A distance of exactly 4 passes the stop check but fails this one, leaving speed at zero
		// and the last move direction in place.
		if(dist > 4) {
			// Speed scales with stick travel: with maxButtonRange 50, a touch 25 units away gives
			// 0.5.
			speedMultiplier = dist / maxButtonRange;

			Vector3 moveDir = Vector3.zero;
			dotUp = Vector2.Dot(dir, vUp);
			dotRight = Vector2.Dot(dir, vRight);
			dotLeft = Vector2.Dot(dir, vLeft);
			dotDown = Vector2.Dot(dir, vDown);

			// Each axis adds in proportion to its dot product, but only above minDotTurn (0.25); a
			// direction with dots of 0.707 on both vUp and vRight blends forward and right
			// equally, while an axis with a dot of 0.2 is ignored.
			if(dotUp > minDotTurn) {
				moveDir += dotUp * player.myTransform.forward;
			}

			if(dotRight > minDotTurn) {
				moveDir += dotRight * player.myTransform.right;
			}		

			if(dotLeft > minDotTurn) {
				moveDir += dotLeft * -player.myTransform.right;
			}		

			if(dotDown > minDotTurn) {
				moveDir += dotDown * -player.myTransform.forward;
			}				

			player.myMoveDir = moveDir;
		} else {
			speedMultiplier = 0;
		}

		// The knob has already been moved by this point; a dead player is then stopped instead of
		// being given speed.
		if(player.isDead) {
			ProcessPlayerStop();
			return;
		}

		player.currentMoveSpeed = player.getCurrentAttWithPercentModifier(ActorBase.ATT_MAX_MOVE_SPEED) * speedMultiplier;
		// Manual input cancels any pending automatic movement.
		distAutoMove = 0;
	}
	
            protected virtual void onUpdate2() {
            if(player.moveState == ActorBase.STATE_RIDING) {
                // While riding, the offset is raised by the mount's height and a lerp factor of 1
                // snaps the target into place; otherwise it closes the gap at a rate of 10 per
                // second.
                tempOffset = offsetTarget;
                tempOffset.y += player.ridable.camTargetOffsetY;
                relativeTransform.position = Vector3.Lerp(relativeTransform.position, player.myTransform.position + tempOffset, 1f);
            } else {
                relativeTransform.position = Vector3.Lerp(relativeTransform.position, player.myTransform.position + offsetTarget, 10 * Time.deltaTime);
            }
			
			relativeTransform.rotation = player.myTransform.rotation;
	}

    protected virtual void ProcessPlayerMove2(Vector2 pos) {
        float dist = Vector2.Distance(pos, guiGame.navCenter);
        if(dist < restPosSize) {
            ProcessPlayerStop();
            return;
        }

        Vector2 dir = pos - guiGame.navCenter;

        Vector3 v = new Vector3(dir.x, dir.y, 0);
        v = v.normalized;
        dir.x = v.x;
        dir.y = v.y;

        if(dist > maxButtonRange) {
            dist = maxButtonRange;
        }

        btnPos.x = guiGame.navDefaultPos.x + dist * dir.x;
        btnPos.y = guiGame.navDefaultPos.y + dist * dir.y;

        guiGame.elemPlayerMove.SetPosition2D(btnPos.x, btnPos.y);

        // Turning uses only the sideways part of the stick, scaled by its dot product, and is
        // skipped when turnSpeedUpdated is set.
        if(!turnSpeedUpdated) {
            if(Vector2.Dot(dir, vRight) > minDotTurn) {
                player.currentTurnSpeed = buttonTurnSpeed * Vector2.Dot(dir, vRight);
            } else if(Vector2.Dot(dir, vLeft) > minDotTurn) {
                player.currentTurnSpeed = -buttonTurnSpeed * Vector2.Dot(dir, vLeft);
            } else {
                player.currentTurnSpeed = 0;
            }
        }

        // Speed follows the vertical offset from the center: above the center gives forward speed,
        // below gives half speed backward; with a range of 40 and a touch 40 straight down, the
        // multiplier is -0.5.
        float distFromCenter = pos.y - guiGame.navCenter.y;
        if(distFromCenter > restPosSize) {
            speedMultiplier = dist / maxButtonRange;
        } else if(distFromCenter < -restPosSize) {
            speedMultiplier = -0.5f * (dist / maxButtonRange);
        } else {
            speedMultiplier = 0;
        }

        if(player.isDead) {
            ProcessPlayerStop();
            return;
        }
        player.currentMoveSpeed = player.getCurrentAttWithPercentModifier(ActorBase.ATT_MAX_MOVE_SPEED) * speedMultiplier;
        distAutoMove = 0;
    }

	protected override void ProcessCameraMove(Vector2 posDelta) {
		// With invertY the drag sign flips; each unit of drag shifts pitch by ten times the frame
		// time.
		if(System.Math.Abs(posDelta.y) > 0) {
			if(invertY) {
				angleUp -= -posDelta.y * Time.deltaTime * 10;
			} else {
				angleUp -= posDelta.y * Time.deltaTime * 10;
			}
			
			if(angleUp > 35f) {
				angleUp = 35;
			}
			
			if(angleUp < -30f) {
				angleUp = -30f;
			}
		}

		if(System.Math.Abs(posDelta.x) > 0) {
			// Yaw rotates the player itself, and the parented camera target follows.
			player.myTransform.Rotate(0, posDelta.x * turnSpeed * Time.deltaTime, 0);
		}
	}
}
