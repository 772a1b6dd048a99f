/*
 * Keeps one target for the player. When there is none, it picks the nearest "Target"-tagged object
 * within 15 units; it drops the target once it is more than 15 units away. Changes go out through
 * SendMessage, so this class's own onTarget and onNoTarget handlers, and those on sibling
 * components, receive them.
 */
using UnityEngine;

public class PlayerMgr : MonoBehaviour
{

	//Targeting//
	public GameObject playerObj;
	public Transform playerTransform;
	public ActorPlayer actorPlayer;
	
	private static float maxTargetDist = 15.0f;
	public GameObject objTarget;
	
	
	void Start()
	{
		objTarget = null;
		playerObj = GameObject.Find(ActorPlayer.PLAYER_GAME_OBJECT);
		// Start needs the player object in the scene.
		actorPlayer = (ActorPlayer)playerObj.GetComponent("ActorPlayer");
		playerTransform = playerObj.transform;
	}


	
	void Update()
	{
		if(objTarget == null) 
		{
			GameObject closestTarget = findClosestTarget();
			if(closestTarget != null) 
			{
				SendMessage("onTarget", closestTarget);
			}
		}
		else
		{
			Vector3 playerPos = playerTransform.position;
			float dist = Vector3.Distance(playerPos, objTarget.transform.position);
			if(dist > maxTargetDist) 
			{
				SendMessage("onNoTarget");
			}
		}
	}




	//Targeting
	public void onTarget(GameObject obj) 
	{
		objTarget = obj;
	}
	
	public void onNoTarget() 
	{
		objTarget = null;
	}
	
	
	
	
	/// <summary>
	/// Returns null when nothing is tagged or the nearest object is 15 or more units away.
	/// </summary>
	public GameObject findClosestTarget() 
	{
		Vector3 playerPos = playerTransform.position;
		GameObject[] targets = GameObject.FindGameObjectsWithTag("Target");
		float minDistSoFar = 999999;
		GameObject closest = null;
		foreach(GameObject target in targets) 
		{
			float dist = Vector3.Distance(playerPos, target.transform.position);
			if(dist < minDistSoFar) 
			{
				minDistSoFar = dist;
				closest = target;
			}
		}
		if(minDistSoFar < maxTargetDist) 
		{
			return closest;
		}
		return null;
	}
	
}
