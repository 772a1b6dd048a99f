using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// One mesh placed in the world. It is kept only while the tree is built; its arrays are released
/// once the owning leaf concatenates them.
/// </summary>
public class MeshInstance {
    // This value is the unique index of the material
    // to use when this mesh is rendered. Fast lookup.
    public int matIndex;

    // The world position of the mesh. This special case
    // value is used while building the tree and ignored
    // after it is packed. We also use the bbox as the 
    // other condition for adding.
    public Vector3 pos;

    // Now the mesh data we want to append
    public Vector3[] vertices;
    public Vector2[] uv;
    public int[] triangles;

    public MeshInstance(Vector3 pos, int matIndex) {
        this.pos = pos;
        this.matIndex = matIndex;
    }

    // Apply a matrix transform to the vertices and copy trisUv and trisVert.
    public void compileMesh(Matrix4x4 matrix, Mesh mesh) {
        // Copy vertices and apply the mesh transform
        vertices = mesh.vertices;
        // Unity's Mesh.vertices returns a copy, so transforming it in place leaves the source mesh
        // untouched.
        for (int i=0; i < vertices.Length; i++) {
            vertices[i] = matrix.MultiplyPoint3x4(vertices[i]);    
        }
        
        // Copy UV - Don't need to transform/replicate since it's never edited
        uv = mesh.uv;

        // copy triangles -- don't need to transform or build indices since
        // the QuadNode.pack() function does all of that while compiling real
        // meshes.
        triangles = mesh.triangles;

    }

    /**
     * Save and Load routines for all fields in this class.
    **/
    public void saveToStream(FileWriteStream st) {
        // Field order here must match loadFromStream exactly.
        st.writeInt(matIndex);
        st.writeVector3(pos);
        st.writeVector3Array(vertices);
        st.writeVector2Array(uv);
        st.writeIntArray(triangles);
    }
    public void loadFromStream(FileReadStream st) {
        matIndex = st.readInt();
        pos = st.readVector3();
        vertices = st.readVector3Array();
        uv = st.readVector2Array();
        triangles = st.readIntArray();
    }    
}

public class QuadNodeStats {
    public int leafNodeCount = 0;
    public int totalMeshCount = 0;

    public override string ToString() {
        return "QuadNodeStats - LeafNodes: " + leafNodeCount + ", TotalMeshes: " + totalMeshCount;
    }
}

/// <summary>
/// Square spatial node over x and z. Leaves own the mesh data; inner nodes always have exactly four
/// children.
/// </summary>
public class QuadNode {

    public static int nodeId = 0;
    public static int queryDistanceCalcs = 0;


    public string name;                     // Readable debugging name quad_[depth]_[index]
    public int depth;                       // Depth for debugging
    public Bounds bbox;                     // World-space bounding box
    
    // Non-null if this is a non-leaf node. Cache of 4 children used to optimize
    // spatial queries.
    public QuadNode [] child;

    // Mesh instances held by a leaf node until their data is concatenated.
    public MeshInstance [] meshes;

    // These vars are used by queryGameScene() at runtime to decide what to show and
    // hide in the current frame.
    public Vector2 pos;                     // Globe position x,z (in this quad)
    public float radius;                    // Globe radius
    public bool isActive;                   // is this node activated?


    ////////////////// RUNTIME CACHE! Editor doesn't touch this stuff. Leaf nodes only /////
    // This data is precalc'd static, generated once the tree is built, but must be done after all
    // MeshInstances have been added (Ie in pack())
    private List<int> listMatIndex;     // list of unique mats
    private List<int> listMatTris;      // count of tris for each unique mat
    private List<int> listMeshOffset;   // offset into the super mesh vertices for each subMesh
    private Vector3 [] verts;    // Concatenation of all the mesh data
    private Vector2 [] uv;                  
    public Color [] colors;
    private List<int[]> triangles;

    private int numMaterials;
    private int totalVerts = 0;
    private int totalUv = 0;
    private int numMeshes;
    ////////////////////////////////////////

    // Constructor
    public QuadNode(string name, int depth, Bounds bbox) {
        this.depth = depth;
        this.bbox = bbox;
        // Half-diagonal of the square footprint, which gives the circle enclosing the node; e.g.
        // extents.x 50 gives a radius of 70.7. This assumes the x and z extents are equal.
        radius = bbox.extents.x * 1.414f;       // See TerrainPack notes for calculation
                                                // (how to calc radius of containing circle)

        pos = new Vector2(bbox.center.x, bbox.center.z);

        // The name comes from the static counter, so every node gets a distinct htTemp key while
        // the tree is built.
        this.name = getNodeId();            
    }

    public bool isLeaf() {
        if (child == null) {
            return true;
        }        
        return false;
    }

    /***************************************************************************************
      PROCESSING METHODS
    ***************************************************************************************/

    /**
     * Walk the world tree and call packNotify.onBecameActive or InActive as appropriate
     * based on the state and whether it still contains meshes. Internally updates isActive
     * for fast query at rendertime.
    
    **/
    public void traverse(QuadTreeStream qst, TerrainPack packNotify) {

        if (isLeaf()) {
            // Leaves with no meshes never change state or notify.
            if (numMeshes > 0) {

                queryDistanceCalcs++;
                // A node counts as near when its enclosing circle overlaps the active circle:
                // distance 100, radius 70.7 and activeRadius 30 is near, since 29.3 <= 30.
                if (Vector2.Distance(pos, qst.activePos) - radius <= qst.activeRadius) {

                    if (!isActive) {
                        isActive = true;
                        packNotify.onBecameActive(this);
                    }
                } else {
                    if (isActive) {
                        isActive = false;
                        packNotify.onBecameInactive(this);
                    }
                }
            }
        } else {            
            queryDistanceCalcs++;
            // Non-leaf nodes only set isActive here; notifications come from leaves alone.
            if (Vector2.Distance(pos, qst.activePos) - radius <= qst.activeRadius) {
                isActive = true;
                // Recurse to 4 children
                for (int i = 0; i < 4; i++) {
                    child[i].traverse(qst, packNotify);
                }

            } else {
                // A child's circle lies inside its parent's circle, so once the parent is out of
                // range every child test fails and each active leaf gets onBecameInactive. An
                // inactive parent that stays out of range skips its whole subtree.
                if (isActive) {
                    // always traverse when deactivation, to make sure all leaf nodes
                    // deactivate.
                    for (int i = 0; i < 4; i++) {
                        child[i].traverse(qst, packNotify);
                    }
                    isActive = false;
                }
            }
        }
    }

    /**
     * Get a list of all leaf nodes that are part of the active set + have more
     * than 0 visible meshes.
    **/
    public void findActiveLeafs(QuadTreeStream qst, List<QuadNode>leafList) {
        // Uses the same overlap test as traverse but neither reads nor changes isActive.
        if (isLeaf()) {
            if (numMeshes > 0) {
                
                if (Vector2.Distance(pos, qst.activePos) - radius <= qst.activeRadius) {
                    leafList.Add(this);
                }
            }
        } else {
            if (Vector2.Distance(pos, qst.activePos) - radius <= qst.activeRadius) {
                // Recurse to 4 children
                for (int i = 0; i < 4; i++) {
                    child[i].findActiveLeafs(qst, leafList);
                }
            }
        }
    }

    
    // When meshes[] is populated, find out how many unique materials we need
    // by scanning the material indices. Unique indices give us the set of 
    // materials.
    private int calcNumMaterials() {
        if (numMeshes < 1) return 0;

        listMatIndex.Clear();
        listMatTris.Clear();

        // Find the unique material indices. Calc size later
        for (int i = 0; i < meshes.Length; i++) {
            // Submesh order is the order in which each material first appears in meshes.
            // listMatTris gets a zero per material, filled later by calcNodeMeshStats.
            if (!listMatIndex.Contains(meshes[i].matIndex)) {
                listMatIndex.Add(meshes[i].matIndex);
                listMatTris.Add(0);
            }
        }
        
        return listMatIndex.Count;
    }

    
    /****
     
     The brunt of the work after the tree is packed / loaded. Generate
     the concatenated mesh data so there are no more than the number
     of unique materials (because Unity is kind of lame that way).
     Also, this is allocated in runtime as there's no point in todiskin it.

     Mesh computation is split into several functions to allow the loadFromStream + pack to use
     different codepaths for accomplishing roughly the same result. LoadFromStream deals with
     many other issues and uses slightly different data structures, so there's a separate
     calculation function for LFS.
     
    ****/
    public void calcNodeMeshStats(bool useVertexColors) {
        // Must run once per leaf, after meshes holds the final instances. It frees meshes at the
        // end, and saveToStream then writes the leaf as empty.
        totalVerts = 0;
        totalUv = 0;

        // Make sure this is always set, even thing it could be recalculated when this
        // is called from packToStream and LoadFromStream
        listMatIndex = new List<int>();
        listMatTris = new List<int>();
        listMeshOffset = new List<int>();


        numMaterials = calcNumMaterials();
        
        // Leaf node with no visible meshes
        if (numMaterials < 1) {
            return;            
        }


        // Build the mesh offsets so the indices are adjusted to the combined mesh
        // Save the start offset for reference. Also count the total num of verts.
        for (int i = 0; i < meshes.Length; i++) {
            // sub index at mesh[i]
            listMeshOffset.Add(totalVerts);   

            // inc total verts for combined mesh
            totalVerts += meshes[i].vertices.Length;
            // Offsets are running vertex totals: meshes of 4, 6 and 3 vertices get offsets 0, 4
            // and 10, with totalVerts 13.
            totalUv += meshes[i].uv.Length;
        }





        // Calculate the tris per submesh
        for (int j = 0; j < listMatIndex.Count; j++) {
            int matIndex = listMatIndex[j];
            for (int i = 0; i < meshes.Length; i++) {
                if (meshes[i].matIndex == matIndex) {
                    listMatTris[j]  = listMatTris[j] + meshes[i].triangles.Length;   // inc submesh num tris
                }
            }
        }

        // preAlloc Verts, and UV to totals. Allocate triangles[] when we know how many submeshes we need
        verts = new Vector3[totalVerts];
        uv = new Vector2[totalUv];
        if (useVertexColors) {
            colors = new Color[totalVerts];
        }

        triangles = new List<int[]>();



        // Recreate the verts and uv arrays (build these outside of match loop, otherwise we'd copy over multiple
        // times which sucks)
        int counter = 0;
        for (int i = 0; i < meshes.Length; i++) {
            for (int j = 0; j < meshes[i].vertices.Length; j++) {
                verts[counter] = meshes[i].vertices[j];
                // uv is filled by the vertex counter, so each mesh needs at least as many uv
                // entries as vertices.
                uv[counter] = meshes[i].uv[j];
                
                if (useVertexColors) {
                    // Vertex colors start opaque white; setAlphaAll and addAlphaAll change them
                    // afterwards.
                    colors[counter] = Color.white;
                }

                counter++;
            }
        }


        // Construct the submesh TRI arrays
        for (int i = 0; i < numMaterials; i++) {
            int matIndex = listMatIndex[i];
            int triCount = listMatTris[i];

            // Each material's indices are shifted by their mesh's vertex offset; e.g. index 2 in
            // the second mesh above becomes 6.
            triangles.Add(new int[triCount]);
            counter = 0;
            for (int j = 0; j < meshes.Length; j++) {
                if (meshes[j].matIndex == matIndex) {
                    for (int k = 0; k < meshes[j].triangles.Length; k++) {
                        // save with offset
                        triangles[i][counter] = meshes[j].triangles[k] + listMeshOffset[j];
                        counter++;
                    }
                }
            }
        }

        // eliminate for ram saving.. never used again!
        for (int i = 0; i < meshes.Length; i++) {
            // After this only the concatenated arrays remain, and the per-mesh data cannot be
            // saved or rebuilt.
            meshes[i].vertices = null;
            meshes[i].uv = null;
            meshes[i].triangles = null;
        }
        meshes = null;

    }


    public void fillMesh(TerrainPack pack, MeshRenderer meshRenderer, Mesh mesh) {
        // This attribute will become null when the mesh[] array is invalidated
        // by converting all the meshes into single verts and tris. I could
        // convert the unity mesh into an interleaved array to pull the data
        // back out but that data starts in meshes[] externally, transforms
        // go einto it, and then we lose it because *we* don the lame conversion
        // thinking with don't need to store it again.

        // We'll assume 'this' is a leaf node thereby calling fillMesh.
        if (numMeshes < 1) {
            mesh.Clear();
            return;
        }


        mesh.Clear();
        // subMeshCount and vertices are set before SetTriangles, because triangle indices must
        // refer to vertices already on the mesh.
        mesh.subMeshCount = numMaterials;


        // assign the vertex stuff
        mesh.vertices = verts;
        mesh.uv = uv;
        // colors exists only when calcNodeMeshStats ran with useVertexColors, so fadeIn has to
        // match that setting.
        if (pack.fadeIn) {
            mesh.colors = colors;
        }
        // assign the tris
        for (int i = 0; i < numMaterials; i++) {
            mesh.SetTriangles(triangles[i], i);
        }

        mesh.RecalculateBounds();
        mesh.RecalculateNormals();


        // Construct the unity3d renderer and setup the 'node sees this material at raw index x' attributes
        // We tell the calling entity to setup the u3d so the codepaths all modify the node respectivly
        ArrayList mats = new ArrayList();

        meshRenderer.enabled = false;    // otherwise unity3d barks about it.. u3d is a beotch
        for (int i = 0; i < numMaterials; i++) {
            // Submesh i draws with pack.mat[listMatIndex[i]], so the material array must follow
            // listMatIndex order.
            int mIndex = listMatIndex[i];
            mats.Add(pack.mat[mIndex]);
        }

        // Set the array of unique materials (and map directly) since
        // each submesh in the mesh (0 .. numMaterials-1) is going to
        // map to each unique textureIndex (also ranges from 0..numMats-1)
        
        meshRenderer.sharedMaterials = (Material [])mats.ToArray(typeof(Material));
        meshRenderer.enabled = true;
    }


    public void setAlphaAll(float alpha) {
        Color c = new Color(1, 1, 1, alpha);

        // Requires colors, which is allocated only when vertex colors are enabled.
        for (int i = 0; i < colors.Length; i++) {
            colors[i] = c;
        }
    }

    public void addAlphaAll(float alpha) {
        for (int i = 0; i < colors.Length; i++) {
            // Alpha is not clamped here.
            colors[i].a += alpha;
        }
    }

    /*********************************/
    /* STRUCTURING METHODS           */
    /*********************************/

    // called while not a Leaf and just exceeded the max meshes per node
    public void split(int meshesPerNode, Hashtable htTemp) {
        log("split node, depth: " + depth);
        createChildren();

        // relocate all our leaf meshes into the new tree structure

        ArrayList oldList = (ArrayList)htTemp[name];
        foreach (MeshInstance m in oldList) {
            prepareStructure(meshesPerNode, htTemp, m);
        }

        oldList.Clear();
    }

    void createChildren() {
        // split
        child = new QuadNode[4];
        Vector3 extents = bbox.extents;
        extents.y = bbox.size.y;            //hack, to get around partial y quad extents screwing up object visibility culling

        // Bounds takes a full size, so passing the parent's extents halves the width while y keeps
        // the full parent height. For a parent centered at 0 with size 100, children get size 50
        // at centers of plus or minus 25.
        float childWidth = extents.x * .5f;

        // child01
        Vector3 center = bbox.center;
        center.x -= childWidth;
        center.z -= childWidth;
        // Child order is (-x,-z), (-x,+z), (+x,+z), (+x,-z). Save and load both rely on this fixed
        // order.
        child[0] = new QuadNode("quad_" + (depth+1) + "_0", depth + 1, new Bounds(center, extents));

        // child02
        center = bbox.center;
        center.x -= childWidth;
        center.z += childWidth;
        child[1] = new QuadNode("quad_" + (depth+1) + "_1", depth + 1, new Bounds(center, extents));

        // child03
        center = bbox.center;
        center.x += childWidth;
        center.z += childWidth;
        child[2] = new QuadNode("quad_" + (depth+1) + "_2", depth + 1, new Bounds(center, extents));

        // child04
        center = bbox.center;
        center.x += childWidth;
        center.z -= childWidth;
        child[3] = new QuadNode("quad_" + (depth+1) + "_3", depth + 1, new Bounds(center, extents));
    }

    public string getNodeId() {
        // nodeId is static and never reset, so ids keep growing across every tree built in one
        // run.
        string id = "quad_" + depth + "_" + nodeId;
        nodeId++;

        return id;
    }

    /*
     Bounds checking
    */
    public bool contains(Vector3 pos) {
        return bbox.Contains(pos);
    }

    public void saveToStream(FileWriteStream st) {
        st.writeString(name);
        st.writeInt(depth);
        st.writeVector3(bbox.center);
        st.writeVector3(bbox.size);

        // Stream layout per node is name, depth, center, size and child count (4 or 0), then
        // either the four children or a mesh count followed by the meshes.
        if (!isLeaf()) {
            st.writeInt(4);
            for (int i = 0; i < 4; i++) {
                child[i].saveToStream(st);
            }
        } else {
            st.writeInt(0);         // leaf node marker (no children)

            if (meshes != null) {
                st.writeInt(meshes.Length);
                for (int i = 0; i < meshes.Length; i++) {
                    meshes[i].saveToStream(st);
                }                
            } else {
                st.writeInt(0);
            }
        }
    }

    public void loadFromStream(FileReadStream st, float detailLevel, bool useVertexColors) {
        // The stored name replaces the one generated by the constructor or createChildren.
        name = st.readString();
        depth = st.readInt();
        Vector3 bboxCenter = st.readVector3();
        Vector3 bboxSize = st.readVector3();

        bbox = new Bounds(bboxCenter, bboxSize);
        radius = bbox.extents.x * 1.414f;       // See TerrainPack notes for calculation
        // (how to calc radius of containing circle)

        pos = new Vector2(bbox.center.x, bbox.center.z);

        int numChildren = st.readInt();
        if (numChildren > 0) {
            createChildren();
            for (int i = 0; i < 4; i++) {
                child[i].loadFromStream(st, detailLevel, useVertexColors);
            }
        } else {
            numMeshes = st.readInt();

            if (numMeshes > 0) {

                // detailLevel is the fraction kept: 10 meshes at 0.5 keeps the first 5. All 10 are
                // still read, so the stream stays aligned for the next node.
                int meshesToLoad = (int)(numMeshes * detailLevel);

                // When no meshes are kept, meshes stays null and numMeshes ends at 0.
                if (meshesToLoad > 0) {
                    meshes = new MeshInstance[meshesToLoad];
                }
                for (int i = 0; i < numMeshes; i++) {

                    // loadFromStream() never looks at this -- it's set in pack() which is never called from loadFromStream()
                    MeshInstance m = new MeshInstance(Vector3.zero, 0);        
                    m.loadFromStream(st);

                    if (i < meshesToLoad) {
                        meshes[i] = m;
                    } else {
                        // discard
                    }
                }
                numMeshes = meshesToLoad;
            }
        }

        // Cache mesh data
        calcNodeMeshStats(useVertexColors);
    }

    /*
     Build the tree by adding MeshInstance objects and growing into leaf nodes. Called
     using root object and starting queryAddMesh. It should never be called externally.

     We'll expect the leaf node children to be created already, but we
     can create them if not, at the expense of recursing 
    */
    public void prepareStructure(int meshesPerNode, Hashtable htTemp, MeshInstance m) {
        // A mesh outside this node is dropped with only a log line.
        if (!contains(m.pos)) {
            log("prepareStructure node does not contain position");
            return;
        }

        if (!isLeaf()) {
            for (int i = 0; i < 4; i++) {
                // Bounds.Contains includes the edges, so a position on a shared border goes to the
                // first matching child in array order.
                if (child[i].contains(m.pos)) {
                    child[i].prepareStructure(meshesPerNode, htTemp, m);
                    return;
                }
            }

            log("No child contained the mesh position");
            return;
        }

        // we are leaf node that contains the mesh, add to the leaf!
        if (htTemp[name] == null) {
            ArrayList l = new ArrayList();
            htTemp[name] = l;
            log("Created quadnode list: " + name);
        }

        ArrayList myList = (ArrayList)htTemp[name];
        // A full leaf splits, unless every mesh in it shares the new mesh's position; then the new
        // mesh is retried and lands in one of the new children.
        if (myList.Count >= meshesPerNode && hasOtherPosition(myList, m.pos)) {
            split(meshesPerNode, htTemp);        
            prepareStructure(meshesPerNode, htTemp, m);
        } else {
            myList.Add(m);
        }
    }

    private static bool hasOtherPosition(ArrayList list, Vector3 pos) {
        foreach (MeshInstance other in list) {
            if (other.pos != pos) {
                return true;
            }
        }
        return false;
    }

    // Build actual mesh data, no more Mesh instances around
    // All meshes for materials (individual submeshes) are concatenated and pointers
    // are jumped around by index. Yada yada wonky hack. 
    public void pack(Hashtable htTemp) {
        if (isLeaf()) {
            // Leaves that never received a mesh have no htTemp entry and keep meshes null.
            ArrayList l = (ArrayList)htTemp[name] as ArrayList;
            if (l != null) {
                if (l.Count > 0) {
                    log("packing: " + l.Count);

                    // Allocate for meshes based on number we can have (even though we might 'clear'
                    // the mesh.. we still keep the allocated space

                    // clonning? gasp
                    meshes = new MeshInstance[l.Count];
                    int counter = 0;
                    foreach (MeshInstance m in l) {
                        meshes[counter] = m;
                        counter++;
                    }
                    // clear mesh instances after pack.. no longer needed since pointers directly into node
                    // since no one else ref's them.
                    l.Clear();
                }
            } else {
                // This is allowable if the terrain leaf has no assets
            }
        } else {
            for (int i = 0; i < 4; i++) {
                child[i].pack(htTemp);
            }
        }
    }

    public void getStats(QuadNodeStats stats) {
        if (isLeaf()) {
            // Only leaves holding meshes are counted; empty leaves are left out of leafNodeCount.
            if (meshes != null) {
                stats.totalMeshCount += meshes.Length;
                stats.leafNodeCount++;
            } else {
                // This is allowable if the terrain leaf has no assets
            }
        } else {
            for (int i = 0; i < 4; i++) {
                child[i].getStats(stats);
            }
        }
    }

    void log(string s) {
        Debug.Log(s);
    }
}
