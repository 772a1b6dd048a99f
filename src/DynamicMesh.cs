/*
 * Splits a mesh into a splitFactor by splitFactor grid of X/Z cells, gives each triangle to the
 * cells holding its first vertex, and caches each cell's index list in a binary file named after
 * the game object. Later runs load that file instead. MeshNode gathers indices in list during the
 * split, and compile turns them into the triangles array on save. Every 3 seconds, Update rebuilds
 * the mesh's triangle list from only the cells within 80 units of the player.
 */
using UnityEngine;
using System.Collections;
using System.IO;

public class MeshNode {
	public Bounds bounds;
	private ArrayList list;
	public int[] triangles;
	/// <summary>
	/// Static and only ever increased, by both compile and loadFromStream, so it sums over every
	/// node of every DynamicMesh and is never reset.
	/// </summary>
	public static int totalTris;
	public bool active;
	
	public MeshNode(Bounds b) {
		bounds = b;
		
		list = new ArrayList();
		
		active = true;
	}
	
	public void addTriangle(int index1, int index2, int index3) {
		list.Add(index1);
		list.Add(index2);
		list.Add(index3);
	}
	
	/// <summary>
	/// Reads fields in the order saveToStream writes them: center xyz, size xyz, index count, then
	/// indices; the count is of indices, three per triangle.
	/// </summary>
	public void loadFromStream(FileReadStream stm) {
		Vector3 center = Vector3.zero;
		center.x = stm.readFloat();
		center.y = stm.readFloat();
		center.z = stm.readFloat();
		
		Vector3 size = Vector3.zero;
		size.x = stm.readFloat();
		size.y = stm.readFloat();
		size.z = stm.readFloat();
		
		bounds.center = center;
		bounds.size = size;
		
		int count = stm.readInt();
		triangles = new int[count];
		for (int i = 0; i < count; i++) {
			triangles[i] = stm.readInt();
		}
		
		totalTris += triangles.Length / 3;
	}
	
	public void saveToStream(BinaryWriter bw) {
		// triangles is filled only here from list, which is then cleared, so a second save of the
		// same node writes zero indices.
		compile();
		
		bw.Write(bounds.center.x);
		bw.Write(bounds.center.y);
		bw.Write(bounds.center.z);
		bw.Write(bounds.size.x);
		bw.Write(bounds.size.y);
		bw.Write(bounds.size.z);
		
		bw.Write(triangles.Length);
		for (int i = 0; i < triangles.Length; i++) {
			bw.Write(triangles[i]);
		}
	}
	
	private void compile() {
		totalTris += list.Count / 3;
		MonoBehaviour.print("Compile node triangle count: " + list.Count/3);
		
		triangles = new int[list.Count];
		int i = 0;
		foreach (int index in list) {
			triangles[i] = index;
			i++;
		}
		
		list.Clear();
	}
}

public class DynamicMesh : MonoBehaviour {
	public int splitFactor = 4;
	
	private Mesh mesh;
	private ArrayList nodeList;
	private FileMgr fileMgr;
	private string dataFilename;
	private float timeNextUpdate;
	private Transform playerTransform;
	
	private void Start() {
		MeshFilter meshFilter = (MeshFilter)GetComponent(typeof(MeshFilter));
		mesh = meshFilter.mesh;
		
		nodeList = new ArrayList();
		
		fileMgr = new FileMgr();
		dataFilename = fileMgr.getResourcesPath() + "/" + gameObject.name + ".data";
		if (!nodeDataExists()) {
			calcNodeData();
		}
		else {
			loadNodeData();
		}
		
		GameObject playerObj = GameObject.Find(ActorPlayer.PLAYER_GAME_OBJECT);
		playerTransform = playerObj.transform;
		
		timeNextUpdate = 3;
	}
	
	private void calcNodeData() {
		float totalWidth = mesh.bounds.size.x;
		float wSize = totalWidth/splitFactor;
		float totalDepth = mesh.bounds.size.z;
		float depthSize = totalDepth/splitFactor;
		float startX = mesh.bounds.min.x;
		float startZ = mesh.bounds.min.z;
		
		Vector3 size = new Vector3(wSize, 10000, depthSize);
		
		for (int i = 0; i < splitFactor; i++) {
			for (int j = 0; j < splitFactor; j++) {
				Bounds b = new Bounds(Vector3.zero, size);
				// Example: bounds min x 0, width 100, splitFactor 4 gives wSize 25, so cell j=2
				// spans x 50 to 75; the y range of -5000 to 5000 makes height irrelevant.
				Vector3 min = new Vector3(startX + j*wSize, -5000, startZ + i*depthSize);
				Vector3 max = new Vector3(startX + (j+1)*wSize, 5000, startZ + (i+1)*depthSize);
				b.SetMinMax(min, max);
				MeshNode node = new MeshNode(b);
		
				nodeList.Add(node);
			}
		}
		
		int numTriangles = mesh.triangles.Length / 3;
		print("Mesh Tris: " + numTriangles);
		for (int i = 0; i < numTriangles; i++) {
			int index = i*3;
			int vIndex = mesh.triangles[index];
			// A first vertex on a shared cell border can match two cells, adding the triangle to
			// both; one outside all cells leaves it in none.
			foreach (MeshNode node in nodeList) {
				if (node.bounds.Contains(mesh.vertices[vIndex])) {
					node.addTriangle(mesh.triangles[index], mesh.triangles[index + 1], mesh.triangles[index + 2]);
				}
			}
		}
		
		// CreateNew throws if the file exists; this runs only after nodeDataExists returned false.
		FileStream stream = new FileStream(dataFilename, FileMode.CreateNew);
		BinaryWriter bw = new BinaryWriter(stream);
		bw.Write(nodeList.Count);
		foreach (MeshNode node in nodeList) {
			node.saveToStream(bw);
			
			print("TotalTris: " + MeshNode.totalTris);
		}
		bw.Close();
	}
	
	private bool nodeDataExists() {
		return File.Exists(dataFilename);
	}
	
	private void loadNodeData() {
		FileStream stream = new FileStream(dataFilename, FileMode.Open, FileAccess.Read);
		BinaryReader br = new BinaryReader(stream);
		
		FileReadStream stm = new FileReadStream(br);
		
		int numNodes = stm.readInt();
		for (int i = 0; i < numNodes; i++) {
			MeshNode node = new MeshNode(new Bounds(Vector3.zero, Vector3.zero));
			node.loadFromStream(stm);
			nodeList.Add(node);
		}
		
		print("TotalTris: " + MeshNode.totalTris);	//total count is sum of ALL nodes
		
		stm.close();
	}
	
	private void Update() {
		timeNextUpdate -= Time.deltaTime;
		// The countdown starts at 3 in Start, so the first rebuild happens about 3 seconds in.
		if (timeNextUpdate > 0) {
			return;
		}
		
		timeNextUpdate = 3;
		
		Vector3 playerPos = playerTransform.position;
		
		int totalTris = 0;
		foreach (MeshNode node in nodeList) {
			// SqrDistance is zero when the player is inside the cell, so distance is measured to
			// the cell's nearest point.
			float dist = Mathf.Sqrt(node.bounds.SqrDistance(playerPos));
			if (dist < 80) {
				totalTris += node.triangles.Length;
				node.active = true;
			}
			else {
				node.active = false;
			}
		}
		
		print("TotalTris active: " + totalTris/3);
		
		// Sized by the first pass, so the second pass over the same active nodes fills it exactly.
		int[] indices = new int[totalTris];
		int index = 0;
		foreach (MeshNode node in nodeList) {
			if (node.active) {
				for (int i = 0; i < node.triangles.Length; i++) {
					indices[index] = node.triangles[i];
					index++;
				}
			}
		}
		
		print("final index: " + index);
		
		// Vertex data is read before Clear and set back before triangles, so the kept indices
		// still point at existing vertices.
		Vector3[] vertices = mesh.vertices;
		Vector2[] uv = mesh.uv;
		Vector3[] normals = mesh.normals;
		
		int[] tris = mesh.triangles;
		
		print("Old tris size: " + tris.Length);
		print("New tris size: " + indices.Length);
		
		mesh.Clear();
		mesh.vertices = vertices;
		mesh.uv = uv;
		mesh.normals = normals;		
		mesh.triangles = indices;
	}
}
