// Stand-in for the Unity engine's UnityEngine.Object: name, instance id, Destroy at the end of the frame,
// Instantiate, DontDestroyOnLoad, FindObject(s)OfType and Unity's "null" after Destroy. Plain stand-in, no drawing.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Object
	{
		static int s_NextId;
		// Every engine object that is not destroyed, in creation order.
		internal static readonly LinkedList<Object> s_All = new LinkedList<Object>();

		[NonSerialized] internal int m_InstanceID;
		[NonSerialized] internal bool m_Destroyed;
		[NonSerialized] internal LinkedListNode<Object> m_Node;
		[NonSerialized] internal string m_Name = "";

		public Object() { Register(); }

		internal void Register()
		{
			m_InstanceID = ++s_NextId;
			m_Destroyed = false;
			m_Node = s_All.AddLast(this);
		}

		internal void Unregister()
		{
			m_Destroyed = true;
			if (m_Node != null && m_Node.List != null) s_All.Remove(m_Node);
			m_Node = null;
		}

		// Instantiate of an asset (Material, Mesh, ...): memberwise copy.
		internal Object CloneAsset()
		{
			Object o = (Object)MemberwiseClone();
			o.Register();
			o.m_Name = m_Name + "(Clone)";
			return o;
		}

		public string name {
			get {
				Component c = this as Component;
				if ((object)c != null && (object)c.m_GameObject != null) return c.m_GameObject.m_Name;
				return m_Name;
			}
			set {
				Component c = this as Component;
				if ((object)c != null && (object)c.m_GameObject != null) c.m_GameObject.m_Name = value;
				else m_Name = value;
			}
		}

		public int GetInstanceID() { return m_InstanceID; }

		internal static bool IsNull(Object o) { return (object)o == null || o.m_Destroyed; }

		public static bool operator ==(Object a, Object b)
		{
			bool an = IsNull(a), bn = IsNull(b);
			if (an || bn) return an && bn;
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b) { return !(a == b); }

		public static implicit operator bool(Object o) { return !IsNull(o); }

		public override bool Equals(object other)
		{
			if (other != null && !(other is Object)) return false;
			return this == (other as Object);
		}

		public override int GetHashCode() { return m_InstanceID; }

		public override string ToString() { return m_Destroyed ? "null" : name + " (" + GetType().FullName + ")"; }

		public static void Destroy(Object obj) { Destroy(obj, 0f); }

		public static void Destroy(Object obj, float t)
		{
			if (IsNull(obj)) return;
			Engine.QueueDestroy(obj, t);
		}

		public static void DestroyImmediate(Object obj)
		{
			if (IsNull(obj)) return;
			Engine.DestroyNow(obj);
		}

		public static Object Instantiate(Object original) { return Cloner.Instantiate(original, false, Vector3.zero, Quaternion.identity); }

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			return Cloner.Instantiate(original, true, position, rotation);
		}

		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject;
			if ((object)go == null && target is Component) go = ((Component)target).m_GameObject;
			if ((object)go != null) go.transform.root.gameObject.m_DontDestroyOnLoad = true;
		}

		public static Object FindObjectOfType(Type type)
		{
			Object[] all = FindObjectsOfType(type);
			return all.Length > 0 ? all[0] : null;
		}

		// Live scene objects only: components (or GameObjects) on objects active in the hierarchy.
		public static Object[] FindObjectsOfType(Type type)
		{
			List<Object> found = new List<Object>();
			foreach (Object o in s_All) {
				if (!type.IsInstanceOfType(o)) continue;
				GameObject go = o as GameObject;
				if ((object)go == null && o is Component) go = ((Component)o).m_GameObject;
				if ((object)go == null || !go.activeInHierarchy) continue;
				found.Add(o);
			}
			return ToTypedArray(found, type);
		}

		// Everything that is not destroyed, incl. inactive objects, prefab templates and assets.
		public static Object[] FindObjectsOfTypeAll(Type type)
		{
			List<Object> found = new List<Object>();
			foreach (Object o in s_All)
				if (type.IsInstanceOfType(o)) found.Add(o);
			return ToTypedArray(found, type);
		}

		internal static Object[] ToTypedArray(List<Object> list, Type type)
		{
			Type el = typeof(Object).IsAssignableFrom(type) ? type : typeof(Object);
			Object[] arr = (Object[])Array.CreateInstance(el, list.Count);
			for (int i = 0; i < list.Count; i++) arr[i] = list[i];
			return arr;
		}
	}

	// Marks a private field of a script as serialized (copied by Instantiate).
	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute { }

	// Inspector hint; no effect here.
	[AttributeUsage(AttributeTargets.Field)]
	public sealed class HideInInspector : Attribute { }

	// Editor menu hint; no effect here.
	[AttributeUsage(AttributeTargets.Class)]
	public sealed class AddComponentMenu : Attribute
	{
		public AddComponentMenu(string menuName) { }
	}

	public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }
}
