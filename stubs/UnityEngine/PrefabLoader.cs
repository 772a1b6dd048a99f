// Stand-in for the Unity engine's prefab assets: reads the text .prefab format (see BRIEF: "go", "pos", "rot",
// "scale", "comp", "FIELD = VALUE", nesting by tabs) into an inactive template tree held by Resources.
// Plain stand-in, no drawing.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
	internal static class PrefabLoader
	{
		sealed class Assign
		{
			public Component comp;
			public string member, value;
			public int line;
		}

		static string s_File;

		internal static GameObject Load(string file)
		{
			string outerFile = s_File;	// a res: reference may load another prefab
			s_File = file;
			string[] lines = File.ReadAllLines(file);
			GameObject root = null;
			// open contexts: indent and the GameObject or Component it opened
			List<KeyValuePair<int, object>> stack = new List<KeyValuePair<int, object>>();
			List<Assign> assigns = new List<Assign>();
			bool old = Engine.s_BuildingTemplate;
			Engine.s_BuildingTemplate = true;
			try {
				for (int n = 0; n < lines.Length; n++) {
					string raw = lines[n].TrimEnd('\r', '\n', ' ');
					string line = raw.TrimStart('\t');
					if (line.Trim().Length == 0 || line.TrimStart().StartsWith("#")) continue;
					line = line.Trim();
					int indent = raw.Length - raw.TrimStart('\t').Length;
					while (stack.Count > 0 && stack[stack.Count - 1].Key >= indent) stack.RemoveAt(stack.Count - 1);
					object ctx = stack.Count > 0 ? stack[stack.Count - 1].Value : null;
					string word = line.Split(' ')[0];
					if (word == "go") {
						GameObject go = NewGameObject(line.Substring(2).Trim());
						if (ctx is GameObject) go.m_Transform.SetParent(((GameObject)ctx).m_Transform, false);
						else if ((object)root == null) root = go;
						else { Error(n, "second root object"); continue; }
						stack.Add(new KeyValuePair<int, object>(indent, go));
					}
					else if (ctx is GameObject && (word == "pos" || word == "rot" || word == "scale")) {
						Vector3 v = (Vector3)Convert(line.Substring(word.Length).Trim(), typeof(Vector3), null, n);
						Transform t = ((GameObject)ctx).m_Transform;
						if (word == "pos") t.m_LocalPosition = v;
						else if (word == "rot") t.m_LocalRotation = Quaternion.Euler(v);
						else t.m_LocalScale = v;
					}
					else if (ctx is GameObject && word == "comp") {
						string typeName = line.Substring(4).Trim();
						Type type = Engine.FindType(typeName);
						GameObject go = (GameObject)ctx;
						if (type == null || !typeof(Component).IsAssignableFrom(type)) { Error(n, "unknown component " + typeName); continue; }
						Component c = type == typeof(Transform) ? go.m_Transform : go.AddComponent(type);
						stack.Add(new KeyValuePair<int, object>(indent, c));
					}
					else if (ctx is Component && line.IndexOf('=') > 0) {
						int eq = line.IndexOf('=');
						assigns.Add(new Assign { comp = (Component)ctx, member = line.Substring(0, eq).Trim(), value = line.Substring(eq + 1).Trim(), line = n });
					}
					else Error(n, "cannot read '" + line + "'");
				}
			}
			finally {
				Engine.s_BuildingTemplate = old;
			}
			if ((object)root != null)
				foreach (Assign a in assigns) Set(a, root);
			s_File = outerFile;
			return root;
		}

		static GameObject NewGameObject(string spec)
		{
			List<string> name = new List<string>();
			string tag = null;
			int layer = 0;
			bool inactive = false;
			foreach (string tok in spec.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries)) {
				if (tok.StartsWith("tag=")) tag = tok.Substring(4);
				else if (tok.StartsWith("layer=")) layer = int.Parse(tok.Substring(6), CultureInfo.InvariantCulture);
				else if (tok == "inactive") inactive = true;
				else name.Add(tok);
			}
			GameObject go = new GameObject(string.Join(" ", name));
			if (tag != null) go.m_Tag = tag;
			go.m_Layer = layer;
			go.m_ActiveSelf = !inactive;
			return go;
		}

		static void Error(int line, string message)
		{
			Debug.LogError("Prefab " + s_File + ":" + (line + 1) + ": " + message);
		}

		static void Set(Assign a, GameObject root)
		{
			const BindingFlags any = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
			for (Type t = a.comp.GetType(); t != null && t != typeof(Object); t = t.BaseType) {
				FieldInfo f = t.GetField(a.member, any);
				if (f != null) {
					f.SetValue(a.comp, Convert(a.value, f.FieldType, root, a.line));
					return;
				}
				PropertyInfo p = t.GetProperty(a.member, any);
				if (p != null && p.CanWrite) {
					p.SetValue(a.comp, Convert(a.value, p.PropertyType, root, a.line));
					return;
				}
			}
			Error(a.line, a.comp.GetType().Name + " has no field or property " + a.member);
		}

		static float F(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

		static object Convert(string text, Type type, GameObject root, int line)
		{
			try {
				if (text == "@") return null;
				if (type == typeof(string)) return text;
				if (type == typeof(bool)) return bool.Parse(text);
				if (type.IsEnum) return Enum.Parse(type, text, true);
				if (type.IsPrimitive) return System.Convert.ChangeType(double.Parse(text, CultureInfo.InvariantCulture), type, CultureInfo.InvariantCulture);
				if (type.IsArray || (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))) {
					Type el = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
					List<object> items = new List<object>();
					string inner = text.Trim().TrimStart('[').TrimEnd(']').Trim();
					if (inner.Length > 0)
						foreach (string s in inner.Split(','))
							items.Add(Convert(s.Trim(), el, root, line));
					if (type.IsArray) {
						Array arr = Array.CreateInstance(el, items.Count);
						for (int i = 0; i < items.Count; i++) arr.SetValue(items[i], i);
						return arr;
					}
					IList list = (IList)Activator.CreateInstance(type);
					foreach (object o in items) list.Add(o);
					return list;
				}
				if (typeof(Object).IsAssignableFrom(type)) return Reference(text, type, root, line);
				string[] p = text.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
				if (type == typeof(Vector2)) return new Vector2(F(p[0]), F(p[1]));
				if (type == typeof(Vector3)) return new Vector3(F(p[0]), F(p[1]), F(p[2]));
				if (type == typeof(Color)) return new Color(F(p[0]), F(p[1]), F(p[2]), p.Length > 3 ? F(p[3]) : 1f);
				if (type == typeof(Rect)) return new Rect(F(p[0]), F(p[1]), F(p[2]), F(p[3]));
				if (type == typeof(Quaternion))
					return p.Length == 4 ? new Quaternion(F(p[0]), F(p[1]), F(p[2]), F(p[3])) : Quaternion.Euler(F(p[0]), F(p[1]), F(p[2]));
			}
			catch (Exception e) {
				Error(line, "bad value '" + text + "' for " + type.Name + ": " + e.Message);
				return type.IsValueType ? Activator.CreateInstance(type) : null;
			}
			Error(line, "unsupported type " + type.Name);
			return type.IsValueType ? Activator.CreateInstance(type) : null;
		}

		// @path/in/prefab[:Type] ("@." is the root) or res:PATH.
		static Object Reference(string text, Type type, GameObject root, int line)
		{
			if (text.StartsWith("res:")) {
				string path = text.Substring(4).Trim();
				if (typeof(Component).IsAssignableFrom(type)) {
					GameObject go = Resources.Load(path, typeof(GameObject)) as GameObject;
					return (object)go == null ? null : go.GetComponent(type);
				}
				Object o = Resources.Load(path, type);
				if ((object)o == null) Error(line, "resource not found: " + path);
				return o;
			}
			if (!text.StartsWith("@")) {
				Error(line, "reference must start with @ or res: '" + text + "'");
				return null;
			}
			string spec = text.Substring(1);
			string typeName = null;
			int colon = spec.LastIndexOf(':');
			if (colon >= 0) {
				typeName = spec.Substring(colon + 1);
				spec = spec.Substring(0, colon);
			}
			Transform t = spec == "." || spec.Length == 0 ? root.m_Transform : root.m_Transform.FindPath(spec);
			if ((object)t == null) {
				Error(line, "no object " + spec + " in prefab");
				return null;
			}
			Type want = typeName != null ? Engine.FindType(typeName) : type;
			if (want == null) {
				Error(line, "unknown type " + typeName);
				return null;
			}
			if (want == typeof(GameObject) || want == typeof(Object)) return t.m_GameObject;
			return t.m_GameObject.GetComponent(want);
		}
	}
}
