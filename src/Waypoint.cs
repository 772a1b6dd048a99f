/*
 * Marks a path point with up to four linked waypoints, drawing a cyan line to each set link and a
 * 1-unit blue wire cube in the editor.
 */
using UnityEngine;

public class Waypoint : MonoBehaviour {
  public static int MAX_CONNECTIONS = 4;
  public Node node;
  public GameObject[] connections = new GameObject[MAX_CONNECTIONS];

  void OnDrawGizmos() {
    Gizmos.color = Color.cyan;

    for (int i=0; i < MAX_CONNECTIONS; i++) {
      if (connections[i] != null) {
        Gizmos.DrawLine(transform.position, connections[i].transform.position);
      }
    }

    Gizmos.color = Color.blue;
    Gizmos.DrawWireCube(transform.position, new Vector3(1f, 1f, 1f));
  }
}
