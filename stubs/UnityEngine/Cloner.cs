// Stand-in for the Unity engine's Instantiate: deep copy of a GameObject tree (fields copied by Unity's
// serialization rule, references inside the tree remapped to the copies) or memberwise copy of an asset.
// Plain stand-in, no drawing.
#pragma warning disable SYSLIB0050	// FieldAttributes.NotSerialized is how [NonSerialized] shows
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	/// <summary>
	/// Instantiate first copies the whole GameObject tree: names, active flags, tags, layers, local
	/// poses and a fresh instance of each live non-Transform component. Every original-to-copy pair
	/// goes into a reference-keyed map, and only then does CopyFields fill the new components. That
	/// way references into the tree resolve to the copies whatever order they are met in, while
	/// references outside it stay shared. The root then takes the given pose, or the original's
	/// world pose, and the original's world scale.
	/// </summary>
	internal static class Cloner
	{
		const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		internal static Object Instantiate(Object original, bool hasPose, Vector3 position, Quaternion rotation)
		{
			if (Object.IsNull(original)) throw new ArgumentException("The thing you want to instantiate is null.");
			GameObject go = original as GameObject;
			Component comp = original as Component;
			if ((object)go == null && (object)comp == null) return original.CloneAsset();
			if ((object)go == null) go = comp.m_GameObject;

			Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			GameObject root = CopyTree(go, null, map);
			foreach (KeyValuePair<Object, Object> kv in map)
				if (kv.Key is Component && !(kv.Key is Transform)) CopyFields(kv.Key, kv.Value, map);
			Transform rt = root.m_Transform;
			rt.m_LocalPosition = hasPose ? position : go.m_Transform.position;
			rt.m_LocalRotation = hasPose ? rotation : go.m_Transform.rotation;
			rt.m_LocalScale = go.m_Transform.lossyScale;
			root.m_Name = go.m_Name + "(Clone)";
			Engine.TreeCreated(root);
			return (object)comp != null ? (Object)map[comp] : root;
		}

		static GameObject CopyTree(GameObject src, Transform parent, Dictionary<Object, Object> map)
		{
			GameObject dst = new GameObject(src.m_Name);
			dst.m_Template = false;
			dst.m_ActiveSelf = src.m_ActiveSelf;
			dst.m_Tag = src.m_Tag;
			dst.m_Layer = src.m_Layer;
			Transform st = src.m_Transform, dt = dst.m_Transform;
			dt.m_LocalPosition = st.m_LocalPosition;
			dt.m_LocalRotation = st.m_LocalRotation;
			dt.m_LocalScale = st.m_LocalScale;
			if ((object)parent != null) {
				dt.m_Parent = parent;
				parent.m_Children.Add(dt);
			}
			map[src] = dst;
			map[st] = dt;
			foreach (Component c in src.m_Components) {
				if (c is Transform || c.m_Destroyed) continue;
				Component cc = (Component)Activator.CreateInstance(c.GetType());
				cc.m_GameObject = dst;
				dst.m_Components.Add(cc);
				map[c] = cc;
			}
			foreach (Transform child in st.m_Children) CopyTree(child.m_GameObject, dt, map);
			return dst;
		}

		static bool IsEngine(Type t) { return t.Assembly == typeof(Object).Assembly; }

		// Fields of the component's own classes (below Component): engine types all but [NonSerialized];
		// scripts public or [SerializeField] ones of a type Unity serializes.
		static void CopyFields(object src, object dst, Dictionary<Object, Object> map)
		{
			for (Type t = src.GetType(); t != null && t != typeof(Component) && t != typeof(object); t = t.BaseType) {
				bool engine = IsEngine(t);
				foreach (FieldInfo f in t.GetFields(Fields)) {
					if ((f.Attributes & FieldAttributes.NotSerialized) != 0) continue;
					if (!engine && (f.IsInitOnly || !(f.IsPublic || f.IsDefined(typeof(SerializeField), false)) || !Serializable(f.FieldType))) continue;
					f.SetValue(dst, CopyValue(f.GetValue(src), engine, map, 0));
				}
			}
		}

		static bool Serializable(Type t)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string)) return true;
			if (typeof(Object).IsAssignableFrom(t)) return true;
			if (t.IsArray) return t.GetArrayRank() == 1 && !t.GetElementType().IsArray && Serializable(t.GetElementType());
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serializable(t.GetGenericArguments()[0]);
			if (t.IsValueType && IsEngine(t)) return true;
			if (t.IsAbstract || t.IsInterface || t.IsGenericType) return false;
			return t.IsDefined(typeof(SerializableAttribute), false) && (t.Namespace == null || !t.Namespace.StartsWith("System"));
		}

		static object CopyValue(object v, bool engine, Dictionary<Object, Object> map, int depth)
		{
			if (v == null) return null;
			Object o = v as Object;
			if ((object)o != null) {
				Object copy;
				return map.TryGetValue(o, out copy) ? copy : o;
			}
			Type t = v.GetType();
			if (t.IsValueType || v is string) return v;
			if (t.IsArray) {
				Array src = (Array)v;
				Array dst = Array.CreateInstance(t.GetElementType(), src.Length);
				for (int i = 0; i < src.Length; i++) dst.SetValue(CopyValue(src.GetValue(i), engine, map, depth), i);
				return dst;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) {
				IList src = (IList)v;
				IList dst = (IList)Activator.CreateInstance(t);
				foreach (object e in src) dst.Add(CopyValue(e, engine, map, depth));
				return dst;
			}
			if (engine) return v;
			// a [Serializable] class of the scripts: copied by value, like Unity (nesting limited)
			if (depth >= 7) return null;
			object copyObj = RuntimeHelpers.GetUninitializedObject(t);
			ConstructorInfo ctor = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
			if (ctor != null) ctor.Invoke(copyObj, null);
			for (Type bt = t; bt != null && bt != typeof(object); bt = bt.BaseType)
				foreach (FieldInfo f in bt.GetFields(Fields)) {
					if ((f.Attributes & FieldAttributes.NotSerialized) != 0 || f.IsInitOnly || !(f.IsPublic || f.IsDefined(typeof(SerializeField), false)) || !Serializable(f.FieldType)) continue;
					f.SetValue(copyObj, CopyValue(f.GetValue(v), false, map, depth + 1));
				}
			return copyObj;
		}
	}
}
