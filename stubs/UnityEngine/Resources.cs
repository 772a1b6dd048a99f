// Stand-in for the Unity engine's Resources and TextAsset: Load finds <ResourcesPath>/<path>.<ext> (names matched
// without regard to case); the extension gives the kind (.prefab text prefab -> GameObject template, text files ->
// TextAsset, art files -> blank Texture2D/AudioClip/Material/Mesh named after the file). Plain stand-in, no drawing.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		internal byte[] m_Bytes = new byte[0];
		public byte[] bytes { get { return m_Bytes; } }
		public string text { get { return Encoding.UTF8.GetString(m_Bytes).TrimStart('\uFEFF'); } }
	}

	public static class Resources
	{
		static readonly Dictionary<string, Object> s_Cache = new Dictionary<string, Object>();	// by full file path

		// Kind order when several files share the name.
		static readonly string[] s_Extensions = {
			".prefab", ".bytes", ".txt", ".xml", ".json", ".csv",
			".png", ".jpg", ".tga", ".psd", ".wav", ".mp3", ".ogg", ".aif", ".mat", ".mesh", ".fbx", ".obj"
		};

		public static Object Load(string path) { return Load(path, typeof(Object)); }

		public static Object Load(string path, Type systemTypeInstance)
		{
			foreach (string file in Files(path)) {
				Object o = LoadFile(file);
				if ((object)o != null && !o.m_Destroyed && systemTypeInstance.IsInstanceOfType(o)) return o;
			}
			return null;
		}

		public static Object[] FindObjectsOfTypeAll(Type type) { return Object.FindObjectsOfTypeAll(type); }

		internal static void ClearCache() { s_Cache.Clear(); }

		// Files <path>.<known ext>, case-insensitive, in kind order.
		static List<string> Files(string path)
		{
			List<string> found = new List<string>();
			string dir = EngineHost.ResourcesPath;
			string[] parts = path.Replace('\\', '/').Split('/');
			for (int i = 0; i < parts.Length - 1; i++) {
				if (parts[i].Length == 0) continue;
				dir = Entry(dir, parts[i], true);
				if (dir == null) return found;
			}
			if (!Directory.Exists(dir)) return found;
			string name = parts[parts.Length - 1];
			List<string> files = new List<string>();
			foreach (string f in Directory.GetFiles(dir))
				if (string.Equals(Path.GetFileNameWithoutExtension(f), name, StringComparison.OrdinalIgnoreCase)) files.Add(f);
			foreach (string ext in s_Extensions)
				foreach (string f in files)
					if (string.Equals(Path.GetExtension(f), ext, StringComparison.OrdinalIgnoreCase)) found.Add(f);
			return found;
		}

		static string Entry(string dir, string name, bool directory)
		{
			if (!Directory.Exists(dir)) return null;
			string exact = Path.Combine(dir, name);
			if (directory ? Directory.Exists(exact) : File.Exists(exact)) return exact;
			foreach (string d in directory ? Directory.GetDirectories(dir) : Directory.GetFiles(dir))
				if (string.Equals(Path.GetFileName(d), name, StringComparison.OrdinalIgnoreCase)) return d;
			return null;
		}

		static Object LoadFile(string file)
		{
			Object o;
			if (s_Cache.TryGetValue(file, out o) && !o.m_Destroyed) return o;
			string name = Path.GetFileNameWithoutExtension(file);
			switch (Path.GetExtension(file).ToLowerInvariant()) {
			case ".prefab":
				o = PrefabLoader.Load(file);
				break;
			case ".bytes": case ".txt": case ".xml": case ".json": case ".csv":
				TextAsset ta = new TextAsset();
				ta.m_Bytes = File.ReadAllBytes(file);
				o = ta;
				break;
			case ".png": case ".jpg": case ".tga": case ".psd":
				// The image file is not read at all, unlike Unity, which imports its pixels and
				// size.
				o = new Texture2D();
				break;
			case ".wav": case ".mp3": case ".ogg": case ".aif":
				o = new AudioClip();
				break;
			case ".mat":
				o = new Material();
				break;
			default:
				// Model files (.fbx, .obj) also land here as an empty Mesh, so asking for a
				// GameObject finds nothing, unlike Unity, which gives the model's GameObject.
				o = new Mesh();
				break;
			}
			if ((object)o == null) return null;
			o.name = name;
			s_Cache[file] = o;
			return o;
		}
	}
}
