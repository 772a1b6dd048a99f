// Stand-in for the public C# A* path-finding library the project adapted to Unity (Graph, Node, AStar):
// a directed graph of positioned nodes joined by weighted arcs, and an A* search with a Euclidean heuristic.
// Every node is passable here, so ClosestNode's ignorePassableProperty makes no difference.
using System.Collections.Generic;
using UnityEngine;

public class Node
{
	internal double X, Y, Z;
	public GameObject obj;		// the waypoint object this node was made for
	internal List<Node> arcEnds = new List<Node>();
	internal List<double> arcWeights = new List<double>();

	internal Node(double x, double y, double z) {
		X = x;
		Y = y;
		Z = z;
	}

	public Vector3 getNodePos() {
		return new Vector3((float)X, (float)Y, (float)Z);
	}

	internal double DistanceTo(double x, double y, double z) {
		double dx = X - x, dy = Y - y, dz = Z - z;
		return System.Math.Sqrt(dx * dx + dy * dy + dz * dz);
	}
}

public class Graph
{
	private List<Node> nodes = new List<Node>();

	public Node AddNode(float x, float y, float z) {
		Node n = new Node(x, y, z);
		nodes.Add(n);
		return n;
	}

	// A one-way arc from startNode to endNode.
	public void AddArc(Node startNode, Node endNode, float weight) {
		startNode.arcEnds.Add(endNode);
		startNode.arcWeights.Add(weight);
	}

	public Node ClosestNode(Vector3 pos, out double distance, bool ignorePassableProperty) {
		Node best = null;
		distance = double.MaxValue;
		foreach (Node n in nodes) {
			double d = n.DistanceTo(pos.x, pos.y, pos.z);
			if (d < distance) {
				distance = d;
				best = n;
			}
		}
		return best;
	}
}

public class AStar
{
	private Graph graph;
	private Node[] path;

	public AStar(Graph graph) {
		this.graph = graph;
	}

	// The nodes of the last path found, start to end; null if the last search found none.
	public Node[] PathByNodes {
		get { return path; }
	}

	public bool SearchPath(Node startNode, Node endNode) {
		path = null;
		if (startNode == null || endNode == null) {
			return false;
		}
		Dictionary<Node, double> cost = new Dictionary<Node, double>();
		Dictionary<Node, Node> cameFrom = new Dictionary<Node, Node>();
		HashSet<Node> closed = new HashSet<Node>();
		PriorityQueue<Node, double> open = new PriorityQueue<Node, double>();
		cost[startNode] = 0;
		open.Enqueue(startNode, Heuristic(startNode, endNode));
		while (open.Count > 0) {
			Node n = open.Dequeue();
			if (n == endNode) {
				List<Node> list = new List<Node>();
				for (Node p = endNode; p != null; p = cameFrom.ContainsKey(p) ? cameFrom[p] : null) {
					list.Add(p);
				}
				list.Reverse();
				path = list.ToArray();
				return true;
			}
			if (!closed.Add(n)) {
				continue;
			}
			for (int i = 0; i < n.arcEnds.Count; i++) {
				Node m = n.arcEnds[i];
				double c = cost[n] + n.arcWeights[i];
				if (!closed.Contains(m) && (!cost.ContainsKey(m) || c < cost[m])) {
					cost[m] = c;
					cameFrom[m] = n;
					open.Enqueue(m, c + Heuristic(m, endNode));
				}
			}
		}
		return false;
	}

	private static double Heuristic(Node n, Node target) {
		return n.DistanceTo(target.X, target.Y, target.Z);
	}
}
