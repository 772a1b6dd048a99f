/*
 * Static helpers for searching, toggling and re-layering whole object hierarchies, plus creation
 * of track node objects.
 */
using UnityEngine;

public class GameUtil {
	
	/// <summary>
	/// Searches the object and all its descendants, inactive ones included, in hierarchy order and
	/// returns the first exact name match, or null.
	/// </summary>
	public static GameObject FindFromBase(GameObject baseObj, string objName) {
		if(baseObj == null) {
			return null;
		}
		
		Component[] components = baseObj.GetComponentsInChildren(typeof(Transform),true);
		
		for (int i = 0; i < components.Length; i++) {
			GameObject obj = components[i].gameObject;
			if(obj.name == objName) {
				return obj;
			}
		}
		return null;
	}

	/// <summary>
	/// Works like FindFromBase but matches any name containing objName, so a short fragment can
	/// match an earlier object in the order.
	/// </summary>
	public static GameObject FindFromBaseWildcard(GameObject baseObj, string objName) {
		Component[] components = baseObj.GetComponentsInChildren(typeof(Transform),true);
		
		for (int i = 0; i < components.Length; i++) {
			GameObject obj = components[i].gameObject;
			if(obj.name.Contains(objName)) {
				return obj;
			}
		}
		return null;
	}
	
	public static void setLayerRecursively(GameObject objBase, int layer) {
		// Without the includeInactive flag, inactive children keep their current layer.
		Component[] children = objBase.GetComponentsInChildren(typeof(Transform));
		
		for (int i = 0; i < children.Length; i++) {
			children[i].gameObject.layer = layer;
		}	
	}
	
	public static GameObject createTrackNode(Vector3 pos) {
		return createTrackNode("TrackNodeGame", pos);
	}
    /// <summary>
    /// Creates a new object at pos with a TrackNode component attached.
    /// </summary>
    public static GameObject createTrackNode(string name, Vector3 pos) {
		GameObject obj = new GameObject(name);
		obj.transform.position = pos;
		obj.AddComponent(typeof(TrackNode));
        return obj;
	}
	
	public static void disableAllParticleEffects(GameObject objRoot) {
		if(objRoot == null) {
			return;
		}
		
		// Stops the legacy emitters from creating new particles; existing particles live out their
		// lifetime.
		Component[] part = objRoot.GetComponentsInChildren(typeof(ParticleEmitter));
		for (int u = 0; u < part.Length; u++) {
			((ParticleEmitter)part[u]).emit = false;
		}
	}
	
	public static void disableByName(GameObject objRoot, string name) {
		if(objRoot == null) {
			return;
		}

		GameObject obj = FindFromBase(objRoot, name);		
		
		if(obj != null) {
			obj.SetActive(false);
		}
	}
	
	/// <summary>
	/// Applies the state to t and then to every descendant, depth first.
	/// </summary>
	public static void setActiveRecursively (Transform t, bool ac) {
        t.gameObject.SetActive(ac);
        for (int count = t.GetChildCount(), i = 0; i < count; i++) {
            t.GetChild(i).gameObject.SetActive(ac);
            setActiveRecursively( t.GetChild(i), ac );
        }
    }
}
