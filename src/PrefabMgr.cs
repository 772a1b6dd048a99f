/*
 * Creates model GameObjects from prefabs under models/low/ in Resources, with optional per-model
 * pooling. Awake builds an alias table of prefab file names, which getModelPath applies. Each pool
 * is an ArrayList keyed by model id; its first element, loaded by createObjectPool, also serves as
 * the template for later clones. CreateModelPrefab reuses an inactive pooled object, else clones
 * that template or loads from Resources. preDestroyPooled parks pooled objects inactive for reuse,
 * and OnDisable destroys every pooled object. Pooling is off while MAX_PREFAB_POOL_SIZE is below
 * 1.
 */
using UnityEngine;
using System.Collections;

public class PrefabMgr : MonoBehaviour {

    /// <summary>
    /// Upper bound on objects per pool; at 0, createObjectPool and preDestroyPooled do nothing, so
    /// no pools are built and CreateModelPrefab always loads from Resources.
    /// </summary>
    public static int MAX_PREFAB_POOL_SIZE=0;
    
    /// <summary>
    /// Alias table from requested model name to prefab file name.
    /// </summary>
    Hashtable prefabMap;
    /// <summary>
    /// Pools keyed by model id, each an ArrayList of GameObjects.
    /// </summary>
    Hashtable htPool;
    
	void Awake () {
	    
	    prefabMap = new Hashtable();
	    htPool = new Hashtable();
	    
    // map by prefab name, NOTE each prefab must have same name as file name
	    prefabMap["bearBrownSmall"] = "bearBrown";
	    prefabMap["darkWarrior"] = "knight";
	    prefabMap["guardTroll"] = "villagerTroll";
	    prefabMap["ghostBoss"] = "ghost";
	    prefabMap["skeleton"] = "skeletonWarrior";
	    prefabMap["villagerMale"] = "villagerMale1";
	    prefabMap["villagerFemale"] = "villagerFemale1";
	    prefabMap["lord"] = "lordMale1";
	   
	}
    
    public string getModelPath(string modelName)
    {
        string newModel = (string)prefabMap[modelName];
        string modelPath = null;
        
        // Names without an alias are used as the file name directly: "skeleton" resolves to
        // models/low/skeletonWarrior, while an unlisted "wolf" resolves to models/low/wolf.
        if (newModel == null)
        {
            modelPath = "models/low/" + modelName;
        }
        else
        {
            modelPath = "models/low/" + newModel;
        }
        return modelPath;
    }
    
    public GameObject CreateModelPrefab(string modelId)
    {
        GameObject modelObj = null;
        // replace model with pooled obj instance
        modelObj = findPooledObject(modelId); 
        // Lookup order: an inactive pooled instance, then a clone of the pool's first object, then
        // a fresh load from Resources; new objects are renamed to modelId so their name matches
        // the pool key.
        if (modelObj == null)
        {
            GameObject modelPrefab = findPooledObjectPrefab(modelId);
            if (modelPrefab == null)
            {
                print("loading model prefab from file: " + modelId);
                modelObj = Instantiate(Resources.Load(getModelPath(modelId))) as GameObject;
            }
            else
            {
                print("using existing model as prefab: " + modelId);                
                modelObj = Instantiate(modelPrefab) as GameObject;
            }
            modelObj.name = modelId;    
            modelObj.transform.position = Vector3.zero;
            modelObj.transform.rotation = Quaternion.identity;
        }
        else
        {            
            // Reused objects are moved back to the origin because preDestroyPooled parked them far
            // away.
            modelObj.transform.position = Vector3.zero;
            modelObj.transform.rotation = Quaternion.identity;
            print("Using pooled object: " + modelId);
        }
        
        return modelObj;
    }
    
    public GameObject CreateModelPrefab(string modelId, GameObject parentObj)
    {
        GameObject modelObj = null;        
        modelObj = findPooledObject(modelId); 
        
        if (modelObj == null)
        {
            GameObject modelPrefab = findPooledObjectPrefab(modelId);
            if (modelPrefab == null)
            {
                modelObj = Instantiate(Resources.Load(getModelPath(modelId))) as GameObject;
            }
            else
            {
                modelObj = Instantiate(modelPrefab) as GameObject;
            }
            modelObj.name = modelId;  
            modelObj.transform.position = Vector3.zero;
            modelObj.transform.rotation = Quaternion.identity;
        }
        else
        {
            print ("Using pooled object" + modelId);
        }
        
        // With a parent, the model sits at the parent's origin and takes its rotation; without one
        // it is detached and placed at the world origin. This placement also applies to reused
        // pooled objects.
        if (parentObj != null)
        {
            modelObj.transform.parent = parentObj.transform;
            modelObj.transform.localPosition = Vector3.zero;
            modelObj.transform.localRotation = Quaternion.identity;
        }
        else
        {    
            modelObj.transform.parent = null;
            modelObj.transform.localPosition = Vector3.zero;
            modelObj.transform.localRotation = Quaternion.identity;
            modelObj.transform.position = Vector3.zero;
            modelObj.transform.rotation = Quaternion.identity;
        }
        
        return modelObj;
    }
    
    public Material GetMaterial(string matName)
    {
        Material mat = (Material)prefabMap[matName];
        return mat;        
    }
    
    public ArrayList getPooledObjectList(string modelId)
    {
        return getPooledObjectList(modelId, false);
    }

    public ArrayList getPooledObjectList(string modelId, bool create)
    {
        ArrayList objList = (ArrayList)htPool[modelId];
        // An empty pool is created only when asked; plain lookups return null for unknown ids,
        // which hasObjectPool relies on.
        if (objList == null && create)
        {
            objList = new ArrayList();
            htPool[modelId] = objList;
        }
        return objList;
    }
    
    // only checks if pool exists
    public bool hasObjectPool(string modelId)
    {
        if (getPooledObjectList(modelId) == null)
            return false;
        return true;
    }
    
    public void createObjectPool(string modelId)
    {
        if (MAX_PREFAB_POOL_SIZE<1)
            return;
        ArrayList objList=null;
        if (!hasObjectPool(modelId))
        {
            // new pool
            objList = getPooledObjectList(modelId, true);
            
            print ("Creating object pool id: " + modelId);
            // The first pooled object is loaded from Resources and parked inactive at -10000 on
            // each axis, out of view; it also becomes the template that findPooledObjectPrefab
            // returns.
            GameObject modelObj = Instantiate(Resources.Load(getModelPath(modelId))) as GameObject;
            modelObj.name = modelId;
            modelObj.transform.position = new Vector3(-10000, -10000, -10000);
            modelObj.transform.rotation = Quaternion.identity;
            // The pooled tag is what preDestroyPooled checks to recognise objects it should
            // deactivate instead of destroy.
            modelObj.tag = TagInfo.TAG_POOLED;
            modelObj.active = false;
            objList.Add(modelObj);
        }
        else
        {
            // add to existing pool
            objList = getPooledObjectList(modelId);
            // The count includes the first object, so a maximum of 3 means three objects in total
            // for a model id.
            if (objList.Count>=MAX_PREFAB_POOL_SIZE)
            {
                print ("Reached Max pool size: " + objList.Count);
                return;
            }
            
            print ("Adding to object pool id: " + modelId);            
            GameObject prefab = (GameObject)objList[0];

            GameObject modelObj = Instantiate(prefab) as GameObject;
            modelObj.name = modelId;
            modelObj.transform.position = new Vector3(-10000, -10000, -10000);
            modelObj.transform.rotation = Quaternion.identity;
            modelObj.tag = TagInfo.TAG_POOLED;
            modelObj.active = false;
            objList.Add(modelObj);
            print ("pool size: " + objList.Count);
        }
    }
    
    public GameObject findPooledObject(string modelId)
    {
        if (!hasObjectPool(modelId))
            return null;
            
        ArrayList objList = getPooledObjectList(modelId);
        foreach(GameObject obj in objList)
        {
            // The first inactive object is activated before it is returned, so a second call does
            // not hand out the same one.
            if (!obj.activeInHierarchy)
            {
                obj.SetActive(true);
                return obj;
            }
        }
        return null;
    }
    
    public GameObject findPooledObjectPrefab(string modelId)
    {
        if (!hasObjectPool(modelId))
            return null;
            
        ArrayList objList = getPooledObjectList(modelId);
        // Pools built by createObjectPool get their first object as soon as the list is created,
        // so index 0 exists for them.
        return (GameObject)objList[0];
    }
    
    // return true if obj is pooled and was handled
    public bool preDestroyPooled(GameObject obj)
    {
        // Returns false when pooling is off or the object is not pooled, telling the caller to
        // destroy it normally.
        if (MAX_PREFAB_POOL_SIZE<1)
            return false;
            
        if (obj == null)
            return false;
        if (obj.tag == TagInfo.TAG_POOLED)
        {           
            // Detaching first keeps the object from being destroyed along with its former parent;
            // once inactive, it becomes available again to findPooledObject.
            obj.transform.parent = null;
            obj.transform.position = new Vector3(-10000, -10000, -10000);
            obj.SetActive(false);
            print ("Returning pooled object");
            return true;
        }
        return false;
    }
    
    void OnDisable()
    {
        if (htPool != null)
        {
            // Destroys every pooled object, each pool's template included, and empties the table
            // so that later lookups find no pools.
            IDictionaryEnumerator enumerator = htPool.GetEnumerator();
            while(enumerator.MoveNext())
            {
                string modelId = (string)enumerator.Key;
                ArrayList objList = (ArrayList)enumerator.Value;
                foreach(GameObject obj in objList)
                {
                    Destroy(obj);
                }
            }
            htPool.Clear();
        }
    }
}
