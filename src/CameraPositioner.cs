//////////////////////////////////////////////////////////////////////////////
//Description - This script is used to position the camera takign into
//account the size of the player, and position it behind the player looking at
//the head.
//////////////////////////////////////////////////////////////////////////////

using UnityEngine;

public class CameraPositioner : MonoBehaviour { 
    /// <summary>
    /// Fixed screen point used to build the centre ray, whose direction is then replaced.
    /// </summary>
    public static Vector3 SCREEN_CENTER = new Vector2(240.0F, 160.0F);
	
	private float cameraOffset; //i.e how far behind the feet to look at
	private float cameraDist;
	private Vector3 cameraDir;   //A unit vector to describe the position relative toe the transform origin
	private Vector3 vOverhead;   //a unit vector for the overhead position+-
	private Vector3 defaultPos;
	
    private float t;
    
	private GameObject controller;
	private ActorPlayer player;
	private Transform playerTransform;
	private int layerMask;
	
	// Use this for initialization
	void Start () {
		//We store the default position ,but  normalized, and then use the 
		//magnitude to get the actual starting position
		cameraOffset = 7.0f;
		// With an offset of 7 the default position is (0, 4.67, -7), about 8.4 units away.
		defaultPos = new Vector3(0,cameraOffset/1.5f,-cameraOffset);
		cameraDir = defaultPos.normalized;
		cameraDist = defaultPos.magnitude;
		// The overhead position keeps roughly the same height reach but sits only 3 units behind.
		vOverhead = new Vector3(0,cameraDist-3f,-(3f));	
		controller = GameObject.Find(ActorPlayer.PLAYER_GAME_OBJECT);
		player = (ActorPlayer)controller.GetComponent(typeof(ActorPlayer));
		playerTransform = controller.transform;
		layerMask = 1 << TagInfo.LAYER_TERRAIN_WORLD ;
		// The layer number is masked to 0-31 so the shift stays within an int.
		layerMask |= 1 << (TagInfo.LAYER_TERRAIN_OBJECT & 31);
	}
	
	// Update is called once per frame
	void Update () {
		Ray ray = Camera.main.ScreenPointToRay(SCREEN_CENTER);
		RaycastHit hit;
		
		Vector3 negDir = ray.direction;
		negDir.x = -negDir.x;
		negDir.y = -negDir.y;
		negDir.z = -negDir.z;
		
		Vector3 playerPos = playerTransform.position;
		
		// The ray is reused from the player toward the default camera direction, in the player's
		// facing.
		ray.origin = playerPos;
		ray.direction = playerTransform.TransformDirection(cameraDir);
		
		Transform tCam = Camera.main.transform;
		
		
		// When terrain blocks the view or the player is dead, the camera rises overhead quickly
		// and returns slowly.
		if(Physics.Raycast(ray, out hit, cameraDist ,layerMask) || player.isDead) {
            //Do a quick fade
            t += 0.05f;
            
            if(t > 1f)
                t = 1.0f;
		}
        else {
            t -= 0.02f;
            if(t < 0.0f)
                t = 0.0f;
        }
        
        // t is kept within 0 to 1 so Slerp stays between the two positions.
        tCam.localPosition = Vector3.Slerp(defaultPos, vOverhead, t);		
        
		Vector3 target = playerPos;
		// Looks two units above the player's feet.
		target.y+= 2f;
		tCam.LookAt(target);
		return;
	}
	
	public void onTriggerEnter(Collider other) {
	}
}
