/*
 * Marks a road point linked to the next, drawn as a wire cube.
 */
using UnityEngine;

public class RoadPoint : MonoBehaviour
{
    public GameObject nextRoadPoint;

    void Start()
    {
    }

    void OnDrawGizmos()
    {
        Gizmos.color = Color.white;
        Gizmos.DrawWireCube(transform.position, new Vector3(1, 1, 1));
    }
}
