using UnityEngine;

public class PathMgr
{
	public bool hasWaypoints;
	public Graph graph;
	public AStar aStar;
	public GameObject[] waypoints;

	public PathMgr()
	{
		graph = new Graph();
		
		// find all the waypoints, and all the paths
		waypoints = GameObject.FindGameObjectsWithTag(TagInfo.TAG_WAYPOINT);
		
		if(waypoints == null || waypoints.Length == 0)
		{
			MonoBehaviour.print("No Waypoints found");
			hasWaypoints = false;
			return;
		}	
		
		MonoBehaviour.print("Waypoint count: " + waypoints.Length);

		Node n;
		
		hasWaypoints = true;
		// build the graph - pass one, create all the nodes
		
		int numWaypoints = waypoints.Length;
		for(int c = 0; c < numWaypoints; c++)
		{
			GameObject waypointObj = waypoints[c];
			Vector3 pos = waypointObj.transform.position;
			n = graph.AddNode(pos.x, pos.y, pos.z);
			if(n != null)
			{
				n.obj = waypointObj;
				Waypoint wayPointReference = (Waypoint)waypointObj.GetComponent(typeof(Waypoint));
				wayPointReference.node = n;	
			}
			else
			{
				MonoBehaviour.print("waypoint node " + c + " node is null!");
			}
		}



		// pass two, create all the arcs
		Waypoint wayPointReference2;
		
		for(int b = 0; b < numWaypoints; b++)
		{
			GameObject waypointObj = waypoints[b];
			wayPointReference2 = (Waypoint)waypointObj.GetComponent(typeof(Waypoint));
			// Arcs go both ways. A pair that lists each other gets two arcs each way.
			for(int c = 0; c < Waypoint.MAX_CONNECTIONS; c++)
			{
				if(wayPointReference2.connections[c] != null)
				{
					// NOTE - WE ARE ADDING DOUBLE ARCS HERE!!!!!!!!!!!
					// this is so that connections are bidirectional - you can always travel to a waypoint by a straight line
					Waypoint wayPointReference3 = (Waypoint)wayPointReference2.connections[c].GetComponent(typeof(Waypoint));
					// Every arc costs 1 whatever its length, so path cost counts hops.
					graph.AddArc(wayPointReference2.node, wayPointReference3.node, 1f);
					graph.AddArc(wayPointReference3.node, wayPointReference2.node, 1f);
				}
			}
		}
		
		aStar = new AStar(graph);

	}
	
	public bool findPath(Node nodeStart, Node nodeEnd)
	{
		// aStar is only built when waypoints exist, so this guard must stay first.
		if(hasWaypoints == false)return false;

		if(aStar.SearchPath(nodeStart, nodeEnd))
		{
			return true;
		}
		
		return false;
	}
}
