/*
 * Marks a point on a track in the editor: each node links to its next node and holds a nodeTime
 * value, and gizmos draw the link.
 */
using Holoville.HOTween;
using UnityEngine;

public class TrackNode: MonoBehaviour
{
    public GameObject objNextNode;
	public float nodeTime = 3;
	
	// Use this for initialization
	void Start ()
	{
		
	}

	void OnDrawGizmos()
	{
        bool DRAW_GIZMOS = true;
		if (!DRAW_GIZMOS)
		{
			return;
		}

        if(objNextNode != null)
        {
	        Gizmos.color = Color.green;
	        Gizmos.DrawLine(transform.position, objNextNode.transform.position);    
        }
	}

	void OnDrawGizmosSelected()
	{
		Gizmos.color = Color.red;
		// A selected node shows a 4-unit red forward ray and a yellow wire sphere of radius 1.
		Vector3 direction = transform.TransformDirection(Vector3.forward) * 4;
		Gizmos.DrawRay(transform.position, direction);

		Gizmos.color = Color.yellow;
		Gizmos.DrawWireSphere(transform.position, 1f);

	}
}
