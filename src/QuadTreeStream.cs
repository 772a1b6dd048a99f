/*
 * Builds, saves and loads a quad tree of terrain meshes, and runs position queries against it.
 * build first computes square root bounds around every object's renderer. It then compiles each
 * object's mesh into a MeshInstance and hands it to the root, with a hashtable shared across the
 * steps. Finally it packs the tree and gathers stats. The tree can be written under the project's
 * Resources/terrain folder and read back as a TextAsset, after which traverse is driven by a world
 * position and radius.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

public class QuadTreeStream
{
    public QuadNode root;

    public QuadNodeStats stats;

    // simple material id ref structure
    public List<Material> listMaterials;

    // our simple mesh reference
    public List<Mesh> listMeshes;

    //our hashtable for attaching mestInstances to the right QuadNode
    private Hashtable htBuild;

    public int meshCount;

    public int nodeCount;

    /// <summary>
    /// Query centre in the ground plane: world x goes to x and world z goes to y.
    /// </summary>
    public Vector2 activePos;
	public float activeRadius;
	
	public QuadTreeStream()
	{
        listMaterials = new List<Material>();
        listMeshes = new List<Mesh>();
	}

    public void traverse(TerrainPack pack, Vector3 pos, float searchRadius)
	{
		// The query is stored on this object before descending, because the root receives this
		// stream rather than the arguments.
		activePos.x = pos.x;
		activePos.y = pos.z;
		activeRadius = searchRadius;

        // just for testing purposes
    	QuadNode.queryDistanceCalcs = 0;

        root.traverse(this, pack);
    }

    public void build(int meshesPerNode, List<GameObject> objList)
    {
        // Order matters: processMesh calls into root, so buildRoot must run first, and the table
        // that prepareStructure fills is consumed by pack in finishBuild.
        htBuild = new Hashtable();

        buildRoot(objList);

        foreach (GameObject obj in objList)
        {
            processMesh(obj, meshesPerNode);
        }

        finishBuild();
    }

    private void buildRoot(List<GameObject> objList)
    {
        log("building root");
        // Starts as a zero-size box at the origin, so the origin always lies inside the result.
        Bounds boundsForAll = new Bounds(Vector3.zero, Vector3.zero);
        foreach (GameObject obj in objList)
        {
            MeshRenderer mr = (MeshRenderer)obj.GetComponent(typeof(MeshRenderer));
            boundsForAll.Encapsulate(mr.bounds);
        }
        Vector3 boundsMin = boundsForAll.min;
        Vector3 boundsMax = boundsForAll.max;
        // Squares the x/z footprint: min takes the smaller of its x and z, and max the larger. For
        // example, min (2, 5) and max (10, 30) become (2, 2) and (30, 30).
        if (boundsMin.x < boundsMin.z)
        {
            boundsMin.z = boundsMin.x;
        }
        else
        {
            boundsMin.x = boundsMin.z;
        }
        if (boundsMax.x < boundsMax.z)
        {
            boundsMax.x = boundsMax.z;
        }
        else
        {
            boundsMax.z = boundsMax.x;
        }
        Vector3 c = boundsForAll.center;
        // Height is fixed at 100 units centred on the combined centre, whatever the meshes' real
        // height.
        boundsMin.y = c.y - 50f;
        boundsMax.y = c.y + 50f;
        boundsForAll.SetMinMax(boundsMin, boundsMax);

        root = new QuadNode("root", 0, boundsForAll);
        log("buildRoot done: " + boundsForAll);
    }

    public void processMesh(GameObject obj, int meshesPerNode)
    {
        MeshFilter mesh_filter = (MeshFilter)obj.GetComponent(typeof(MeshFilter));
        Mesh mesh = mesh_filter.sharedMesh;

        int materialId = getMaterialIndex(obj.renderer.sharedMaterial);

        MeshInstance mesh_instance = new MeshInstance(obj.transform.position, materialId);
        // Bakes the object's world transform into the instance.
        mesh_instance.compileMesh(obj.transform.localToWorldMatrix, mesh);

        root.prepareStructure(meshesPerNode, htBuild, mesh_instance);
    }

    private void finishBuild()
    {
        root.pack(htBuild);
        calcStats();
    }

    public void calcStats()
    {
        stats = new QuadNodeStats();
        root.getStats(stats);
    }

    public int getMaterialIndex(Material mat)
    {
        // A repeated material maps to its first index, so each one is stored once; both index
        // lookups scan their list linearly.
        if (listMaterials.Contains(mat) == false)
        {
            listMaterials.Add(mat);
        }
        return listMaterials.IndexOf(mat);
    }

    public int getMeshIndex(Mesh mesh)
    {
        if (listMeshes.Contains(mesh) == false)
        {
            listMeshes.Add(mesh);
        }
        return listMeshes.IndexOf(mesh);
    }

    public void saveToResourceFile(string filename)
    {
        string cFileName = Application.dataPath + "/Resources/terrain/" + filename;
        log("TerrainQuadTreeStream save to file: " + cFileName);
        FileStream fs = new FileStream(cFileName, FileMode.Create);
        BinaryWriter bw = new BinaryWriter(fs);
        FileWriteStream fws = new FileWriteStream(bw);
        root.saveToStream(fws);
        fws.close();
    }

    public void loadFromResourceFile(string assetFilename, float detailLevel, bool useVertexColors)
    {
        string resourceFilename = "terrain/" + assetFilename;
        // If nothing is found at this path, ta is null and reading ta.bytes throws.
        TextAsset ta = Resources.Load(resourceFilename) as TextAsset;
		MemoryStream ms = new MemoryStream(ta.bytes);
		BinaryReader br = new BinaryReader(ms);
        loadFromStream(br, detailLevel, useVertexColors);
        ta = null;
    }

    public void loadFromStream(BinaryReader br, float detailLevel, bool useVertexColors)
    {
        FileReadStream rs = new FileReadStream(br);
        // The root is recreated with empty bounds before reading, so nothing from a previous build
        // survives a load.
        root = new QuadNode("root", 0, new Bounds());
        root.loadFromStream(rs, detailLevel, useVertexColors);
        rs.close();
    }

    private void log(string s)
    {
        Debug.Log(s);
    }
}
