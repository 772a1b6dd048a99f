/*
 * Drives a third-person touch scheme in which stick input moves the player relative to a free
 * camera target rather than to the player's facing. The target is unparented and follows the
 * player's position in each onUpdate, while horizontal drags spin it and vertical drags change
 * cameraSmooth.height. ProcessPlayerMove reads the target's axes, so rotating the camera changes
 * which way the stick steers.
 */
using UnityEngine;

public class GameInputTouchRelative : GameInputTouch {
	float dotUp;
	float dotRight;
	float dotLeft;
	float dotDown;
	
	float distFromCenter;
	Vector2 dir;
	Vector3 vNormalize;
	Vector3 moveDir;

	protected override void init() {
		notifyNewCameraTarget(cameraSmooth.target);
		minDotTurn = 0.25f;
	}

	protected override void notifyNewCameraTarget(Transform t) {
		relativeTransform = t;
		// Detached so that turning the player does not turn the camera.
		relativeTransform.parent = null;
	}

	protected override void onUpdate() {
		if(player.moveState == ActorBase.STATE_RIDING) {
			tempOffset = offsetTarget;
			tempOffset.y += player.ridable.camTargetOffsetY;
			relativeTransform.position = Vector3.Lerp(relativeTransform.position, player.myTransform.position + tempOffset, 1f);
		} else {
			relativeTransform.position = Vector3.Lerp(relativeTransform.position, player.myTransform.position + offsetTarget, 10 * Time.deltaTime);
		}
	}

	protected override void ProcessPlayerMove(Vector2 pos) { // if player uses the touch input down
		if(StateMgr.instance.player.isDead) {
			ProcessPlayerStop();
			return;
		}
		
		// While paused, input is dropped without stopping the player or moving the knob.
		if (StateMgr.instance.isPaused)
		{
			return;
		}
		
		
		distFromCenter = Vector2.Distance(pos, guiGame.navCenter);

		// Below restPosSize the stick counts as released; a distance of exactly restPosSize passes
		// this check but gets zero speed further down.
		if(distFromCenter < restPosSize) {
			ProcessPlayerStop();
			return;
		}

		// normalize input pos
		dir = pos - guiGame.navCenter;
		vNormalize.x = dir.x;
		vNormalize.y = dir.y;
		vNormalize.z = 0;
		vNormalize = vNormalize.normalized;
		dir.x = vNormalize.x;
		dir.y = vNormalize.y;

		if(distFromCenter > maxButtonRange) {
			distFromCenter = maxButtonRange;
		}

		btnPos.x = guiGame.navDefaultPos.x + distFromCenter * dir.x;
		btnPos.y = guiGame.navDefaultPos.y + distFromCenter * dir.y;

		guiGame.elemPlayerMove.SetPosition2D(btnPos.x, btnPos.y);

		if(distFromCenter > restPosSize) {
			speedMultiplier = distFromCenter / maxButtonRange;

			moveDir = Vector3.zero;
			dotUp = Vector2.Dot(dir, vUp);
			dotRight = Vector2.Dot(dir, vRight);
			dotLeft = Vector2.Dot(dir, vLeft);
			dotDown = Vector2.Dot(dir, vDown);

			// The axes come from the camera target, so pushing up moves the player away from the
			// camera whatever way the player faces.
			if(dotUp > minDotTurn) {
				moveDir += dotUp * relativeTransform.forward;
			}

			if(dotRight > minDotTurn) {
				moveDir += dotRight * relativeTransform.right;
			}		

			if(dotLeft > minDotTurn) {
				moveDir += dotLeft * -relativeTransform.right;
			}		

			if(dotDown > minDotTurn) {
				moveDir += dotDown * -relativeTransform.forward;
			}
			
			// While riding on a mount with a trackStart, the player's rotation is left alone here;
			// riding freely turns the player slowly at a rate of 2 per second, and on foot the
			// rate is 20 per second.
			if(player.moveState == ActorBase.STATE_RIDING) {
				if(player.ridable.trackStart == null) {
					player.myTransform.rotation = Quaternion.Slerp(player.myTransform.rotation, Quaternion.LookRotation(moveDir.normalized), 2.0f * Time.deltaTime);
				}
			} else {
				player.myTransform.rotation = Quaternion.Slerp(player.myTransform.rotation, Quaternion.LookRotation(moveDir.normalized), 20.0f * Time.deltaTime);
			}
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
		
		// Vertical drags under one unit are ignored; each unit shifts the height by 0.035, so a
		// drag of 20 raises it by 0.7, clamped between minHeight and 8.
		if(System.Math.Abs(posDelta.y) > 1) {
			if(invertY) {
				cameraSmooth.height += .035f * -posDelta.y;
			} else {
				cameraSmooth.height += .035f * posDelta.y;
			}
			
			if(cameraSmooth.height > 8) {
				cameraSmooth.height = 8;
			}
			else if(cameraSmooth.height < cameraSmooth.minHeight) {
				  cameraSmooth.height = cameraSmooth.minHeight;
			}
		}
		
		if(System.Math.Abs(posDelta.x) > 0) {
			// Horizontal drags spin the camera target around its vertical axis.
			cameraSmooth.target.Rotate(0, posDelta.x * turnSpeed * Time.deltaTime, 0);
		}
	}
}
