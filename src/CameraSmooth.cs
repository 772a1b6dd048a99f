/*
 * Drives the camera from a target transform that Awake finds by name, choosing a mode each
 * LateUpdate. Free-camera and first-person modes copy the target's pose. Third-person places the
 * camera behind and above the target, pulls it in to any terrain hit, and eases toward that point.
 * shake starts a countdown that jitters the camera or the target and raises move damping until the
 * countdown ends.
 */
using UnityEngine;

public class CameraSmooth : MonoBehaviour
{	
	public Transform target;
	public float distance = 10.0f;
	public float height = 1.0f;
	public float minHeight = 1.0f;
	public Transform myTransform;
	public Transform tLookAt;
	public Vector3 lookAtOffset;
	public bool freeCamera;

	float currentHeightTarget;
	float currentDistanceTarget;
	public static float DEFAULT_MOVE_DAMPING = 10f;
	public static float RIDE_MOVE_DAMPING = 100f;
	private float moveDamping = 10f;
	private float currentMoveDamping;
	private float rotationDamping = 10f;
	private float shakeMoveDamping = 1000f;
	private int layerMask;
	private RaycastHit hit;
	private Vector3 newPos;
	private Ray ray;
	private Vector3 camWantedPos;
	private Vector3 dir;
	private bool wasHit;
	private Quaternion currentRotation;
	private float shakeTime;

	public void Awake()
	{
		myTransform = transform;
		ray = new Ray(Vector3.zero, Vector3.zero);
		currentHeightTarget = height;
		currentDistanceTarget = distance;
		// The mask covers the world, object and medium-detail terrain layers. The & 31 keeps each
		// shift count within an int's 32 bits.
		layerMask = 1 << TagInfo.LAYER_TERRAIN_WORLD ;
		layerMask |= 1 << (TagInfo.LAYER_TERRAIN_OBJECT & 31);
		layerMask |= 1 << (TagInfo.LAYER_TERRAIN_DETAIL_MEDIUM & 31);
		target = GameObject.Find ("CameraTarget").transform;
		newPos = Vector3.zero;
		currentMoveDamping = moveDamping;
	}
	
	public void PostLoadGame() {
		myTransform = transform;
		Vector3 finPos = StateMgr.instance.player.myTransform.position;
		finPos.y += 3.0F;
		myTransform.position = finPos;
		myTransform.rotation = StateMgr.instance.player.myTransform.rotation;
	}
	
	void LateUpdate () {
		if (!target) return;
		if (freeCamera) {
			doFreeCamera();
			return;
		}
		// First-person style still uses the third-person camera during cutscenes and while the
		// player is riding.
		if (PlayerOptions.camStyle == PlayerOptions.CAM_STYLE_FIRST) {
			if (StateMgr.instance.cutSceneActive) doThirdPersonCamStyle();
			else if (StateMgr.instance.player.moveState == ActorBase.STATE_RIDING) doThirdPersonCamStyle();
			else doFirstPersonCamStyle();
		} else {
			doThirdPersonCamStyle();
		}
	}
	
	public void setMoveDamping(float f) {
		currentMoveDamping = f;
	}
	
	private void doFreeCamera() {
		if (tLookAt != null) target.LookAt(tLookAt.position + lookAtOffset);
		if (shakeTime > 0) {
			updateShakeFixedStyle();
		} else {
			myTransform.rotation = target.rotation;
			myTransform.position = target.position;
		}
	}
	
	private void doFirstPersonCamStyle() {
		if (shakeTime > 0) {
			updateShakeFixedStyle();
		} else {
			myTransform.rotation = target.rotation; 
			myTransform.position = target.position; 
		}
	}
	
	private void updateShakeFixedStyle() {
		Vector3 offset = Random.insideUnitSphere * shakeTime;
		myTransform.position = Vector3.Lerp(myTransform.position, target.position + offset, moveDamping * Time.deltaTime);
		myTransform.rotation = target.rotation; 
		shakeTime -= Time.deltaTime;
		// When the countdown runs out, damping returns to the default so normal follow speed
		// resumes.
		if (shakeTime <= 0) currentMoveDamping = moveDamping;
	}
	
	private void doThirdPersonCamStyle() {
		if (shakeTime > 0) {
			if (PlayerOptions.camStyle == PlayerOptions.CAM_STYLE_3RD_FIXED) updateShakeFixedStyle();
			else updateShakeThirdPerson();
		}
		
		// While the player rides a horse on a track, the target faces only the horse's yaw and
		// height is capped at the horse's camHeight. At track end, height resets to 1.
		if (StateMgr.instance.player.moveState == ActorBase.STATE_RIDING && StateMgr.instance.player.ridable.trackStart != null) {
			if (StateMgr.instance.player.ridable.trackState != RidableHorse.TRACK_STATE_END) {
				Vector3 rotVec = StateMgr.instance.player.ridable.myTransform.rotation.eulerAngles;
				rotVec.x = 0.0F;
				rotVec.z = 0.0F;
				target.rotation = Quaternion.Euler(rotVec);
				if (height > StateMgr.instance.player.ridable.camHeight) {
					height = StateMgr.instance.player.ridable.camHeight;
				}
			} else {
				height = 1.0F;
			}
		}
		
		
		camWantedPos = target.position;
		// Example: distance 10 and height 1 put the wanted point 10 units behind along the
		// target's forward and 1 unit above it.
		camWantedPos = camWantedPos + (-distance) * target.forward;
		camWantedPos.y = target.position.y + height;
		dir = camWantedPos - target.position;
		ray.origin = target.position;
		ray.direction = dir.normalized;
		wasHit = false;
		// The ray reaches 1.5 units past the follow distance, so terrain slightly beyond the
		// wanted point also pulls the camera in to the hit.
		if (Physics.Raycast(ray, out hit, distance + 1.5f, layerMask)) {
			wasHit = true;
			camWantedPos = hit.point;
		}
		// The Lerp factor is damping times deltaTime. At damping 10 and 60 fps, about 0.17 of the
		// gap closes per frame. At shake damping 1000 the factor clamps to 1 and the camera snaps.
		myTransform.position = Vector3.Lerp(myTransform.position, camWantedPos, currentMoveDamping * Time.deltaTime);
		myTransform.rotation = Quaternion.Slerp(myTransform.rotation, Quaternion.LookRotation(-dir), rotationDamping * Time.deltaTime);
	}
	
	private void updateShakeThirdPerson() {
		Vector3 offset = Random.insideUnitSphere * shakeTime;
		// Moves the target itself, so the offset feeds into the wanted position computed
		// afterwards this frame.
		target.position += offset;
		// Random.insideUnitSphere gives random values from -1 to 1
		shakeTime -= Time.deltaTime;
		if (shakeTime <= 0) currentMoveDamping = moveDamping;
	}
	
	public void shake(float duration) {
		currentMoveDamping = shakeMoveDamping;
		shakeTime = duration;
	}
}
