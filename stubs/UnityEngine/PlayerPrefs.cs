// Stand-in for the Unity engine's PlayerPrefs: kept in a text file at EngineHost.PrefsPath (one "kind<TAB>key<TAB>value"
// line each), loaded lazily and written on every set, so values outlive a run. Plain stand-in, no drawing.
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		static Dictionary<string, object> s_Values;

		static Dictionary<string, object> Values()
		{
			if (s_Values != null) return s_Values;
			s_Values = new Dictionary<string, object>();
			string path = EngineHost.PrefsPath;
			if (File.Exists(path))
				foreach (string line in File.ReadAllLines(path)) {
					string[] p = line.Split('\t');
					if (p.Length != 3) continue;
					if (p[0] == "i") s_Values[p[1]] = int.Parse(p[2], CultureInfo.InvariantCulture);
					else if (p[0] == "f") s_Values[p[1]] = float.Parse(p[2], CultureInfo.InvariantCulture);
				}
			return s_Values;
		}

		static void Write()
		{
			List<string> lines = new List<string>();
			foreach (KeyValuePair<string, object> kv in s_Values) {
				if (kv.Value is int) lines.Add("i\t" + kv.Key + "\t" + ((int)kv.Value).ToString(CultureInfo.InvariantCulture));
				else lines.Add("f\t" + kv.Key + "\t" + ((float)kv.Value).ToString("R", CultureInfo.InvariantCulture));
			}
			string path = EngineHost.PrefsPath;
			Directory.CreateDirectory(Path.GetDirectoryName(path));
			File.WriteAllLines(path, lines);
		}

		internal static void Forget() { s_Values = null; }

		public static int GetInt(string key, int defaultValue)
		{
			object v;
			return Values().TryGetValue(key, out v) && v is int ? (int)v : defaultValue;
		}

		public static float GetFloat(string key, float defaultValue)
		{
			object v;
			return Values().TryGetValue(key, out v) && v is float ? (float)v : defaultValue;
		}

		/// <summary>
		/// Each set rewrites the whole file straight away. Unity instead keeps changes in memory
		/// until PlayerPrefs.Save is called or the application quits normally.
		/// </summary>
		public static void SetInt(string key, int value) { Values()[key] = value; Write(); }
		public static void SetFloat(string key, float value) { Values()[key] = value; Write(); }
	}
}
