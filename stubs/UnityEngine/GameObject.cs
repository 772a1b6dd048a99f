// Stand-in for the Unity engine's GameObject: components, active state (Unity 4 activeSelf/activeInHierarchy plus
// the Unity 3 `active`), tag, layer, Find, SendMessage and the component shortcuts. Plain stand-in, no drawing.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Holds a GameObject's component list and active flags and reports life-cycle changes to
	/// Engine. AddComponent hands each new component to Engine.ComponentAdded, and SetActive calls
	/// Engine.ActivationChanged only when activeInHierarchy actually flips. The static finders scan
	/// every registered object.
	/// </summary>
	public sealed class GameObject : Object
	{
		[NonSerialized] internal readonly List<Component> m_Components = new List<Component>();
		[NonSerialized] internal Transform m_Transform;
		[NonSerialized] internal bool m_ActiveSelf = true;
		[NonSerialized] internal bool m_Template;		// prefab held by Resources: out of the scene
		[NonSerialized] internal bool m_DontDestroyOnLoad;
		[NonSerialized] internal string m_Tag = "Untagged";
		[NonSerialized] internal int m_Layer;

		public GameObject() : this("New Game Object") { }

		public GameObject(string name)
		{
			m_Name = name;
			m_Template = Engine.s_BuildingTemplate;
			m_Transform = new Transform();
			m_Transform.m_GameObject = this;
			m_Components.Add(m_Transform);
		}

		public GameObject(string name, params Type[] components) : this(name)
		{
			foreach (Type t in components) AddComponent(t);
		}

		public Transform transform { get { return m_Transform; } }

		/// <summary>
		/// This stub accepts any string as a tag, unlike Unity, which raises an error for a tag not
		/// defined in the Tag Manager.
		/// </summary>
		public string tag { get { return m_Tag; } set { m_Tag = value; } }
		/// <summary>
		/// Any int is stored here, while Unity accepts only layers 0 to 31 and logs an error
		/// otherwise.
		/// </summary>
		public int layer { get { return m_Layer; } set { m_Layer = value; } }

		public bool activeSelf { get { return m_ActiveSelf; } }

		public bool activeInHierarchy {
			get { return !m_Template && !m_Destroyed && IsActiveChain(); }
		}

		// activeSelf of this object and all its parents (ignores the template flag).
		internal bool IsActiveChain()
		{
			for (Transform t = m_Transform; (object)t != null; t = t.m_Parent)
				if (!t.m_GameObject.m_ActiveSelf) return false;
			return true;
		}

		// Unity 3 name: reads activeInHierarchy, sets like SetActive.
		public bool active { get { return activeInHierarchy; } set { SetActive(value); } }

		public void SetActive(bool value)
		{
			if (m_ActiveSelf == value) return;
			bool before = activeInHierarchy;
			m_ActiveSelf = value;
			bool after = activeInHierarchy;
			if (before != after) Engine.ActivationChanged(this, after);
		}

		public Component GetComponent(Type type)
		{
			foreach (Component c in m_Components)
				if (!c.m_Destroyed && type.IsInstanceOfType(c)) return c;
			return null;
		}

		public T GetComponent<T>() where T : Component { return GetComponent(typeof(T)) as T; }

		public Component GetComponent(string type)
		{
			foreach (Component c in m_Components) {
				if (c.m_Destroyed) continue;
				for (Type t = c.GetType(); t != null && t != typeof(Component); t = t.BaseType)
					if (t.Name == type) return c;
			}
			return null;
		}

		// Depth first; only objects active in the hierarchy are searched (a prefab template counts as active).
		public Component GetComponentInChildren(Type type)
		{
			if (!IsActiveChain()) return null;
			Component c = GetComponent(type);
			if ((object)c != null) return c;
			foreach (Transform child in m_Transform.m_Children) {
				c = child.m_GameObject.GetComponentInChildren(type);
				if ((object)c != null) return c;
			}
			return null;
		}

		public Component[] GetComponentsInChildren(Type type) { return GetComponentsInChildren(type, false); }

		public Component[] GetComponentsInChildren(Type type, bool includeInactive)
		{
			List<Object> found = new List<Object>();
			CollectInChildren(type, includeInactive, found);
			Type el = typeof(Component).IsAssignableFrom(type) ? type : typeof(Component);
			Component[] arr = (Component[])Array.CreateInstance(el, found.Count);
			for (int i = 0; i < arr.Length; i++) arr[i] = (Component)found[i];
			return arr;
		}

		void CollectInChildren(Type type, bool includeInactive, List<Object> found)
		{
			if (!includeInactive && !m_ActiveSelf) return;
			foreach (Component c in m_Components)
				if (!c.m_Destroyed && type.IsInstanceOfType(c)) found.Add(c);
			foreach (Transform child in m_Transform.m_Children)
				child.m_GameObject.CollectInChildren(type, includeInactive, found);
		}

		public Component AddComponent(Type componentType)
		{
			Component c = (Component)Activator.CreateInstance(componentType);
			c.m_GameObject = this;
			m_Components.Add(c);
			Engine.ComponentAdded(c);
			return c;
		}

		public Component AddComponent(string className)
		{
			Type t = Engine.FindType(className);
			if (t == null) {
				Debug.LogError("AddComponent: class '" + className + "' not found");
				return null;
			}
			return AddComponent(t);
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		public void SendMessage(string methodName) { Engine.SendMessage(this, methodName, null, false, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, SendMessageOptions options) { Engine.SendMessage(this, methodName, null, false, options); }
		public void SendMessage(string methodName, object value) { Engine.SendMessage(this, methodName, value, true, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, object value, SendMessageOptions options) { Engine.SendMessage(this, methodName, value, true, options); }

		public static GameObject Find(string name)
		{
			if (name.IndexOf('/') >= 0) {
				bool rootOnly = name.StartsWith("/");
				string path = rootOnly ? name.Substring(1) : name;
				int slash = path.IndexOf('/');
				string first = slash < 0 ? path : path.Substring(0, slash);
				string rest = slash < 0 ? null : path.Substring(slash + 1);
				foreach (Object o in s_All) {
					GameObject go = o as GameObject;
					if ((object)go == null || go.m_Name != first || !go.activeInHierarchy) continue;
					if (rootOnly && (object)go.m_Transform.m_Parent != null) continue;
					if (rest == null) return go;
					Transform t = go.m_Transform.FindPath(rest);
					if ((object)t != null && t.m_GameObject.activeInHierarchy) return t.m_GameObject;
				}
				return null;
			}
			foreach (Object o in s_All) {
				GameObject go = o as GameObject;
				if ((object)go != null && go.m_Name == name && go.activeInHierarchy) return go;
			}
			return null;
		}

		public static GameObject FindWithTag(string tag)
		{
			foreach (Object o in s_All) {
				GameObject go = o as GameObject;
				if ((object)go != null && go.m_Tag == tag && go.activeInHierarchy) return go;
			}
			return null;
		}

		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			List<GameObject> found = new List<GameObject>();
			foreach (Object o in s_All) {
				GameObject go = o as GameObject;
				if ((object)go != null && go.m_Tag == tag && go.activeInHierarchy) found.Add(go);
			}
			return found.ToArray();
		}

		public static GameObject CreatePrimitive(PrimitiveType type)
		{
			string kind = type.ToString();
			GameObject go = new GameObject(kind);
			go.AddComponent(typeof(MeshFilter));
			go.AddComponent(typeof(MeshRenderer));
			if (kind == "Sphere") go.AddComponent(typeof(SphereCollider));
			else if (kind == "Capsule" || kind == "Cylinder") go.AddComponent(typeof(CapsuleCollider));
			else if (kind == "Cube") go.AddComponent(typeof(BoxCollider));
			else go.AddComponent(typeof(MeshCollider));
			return go;
		}

		public Animation animation { get { return GetComponent(typeof(Animation)) as Animation; } }
		public AudioSource audio { get { return GetComponent(typeof(AudioSource)) as AudioSource; } }
		public Camera camera { get { return GetComponent(typeof(Camera)) as Camera; } }
		public Collider collider { get { return GetComponent(typeof(Collider)) as Collider; } }
		public Renderer renderer { get { return GetComponent(typeof(Renderer)) as Renderer; } }
		public Rigidbody rigidbody { get { return GetComponent(typeof(Rigidbody)) as Rigidbody; } }
		public GUITexture guiTexture { get { return GetComponent(typeof(GUITexture)) as GUITexture; } }
	}
}
