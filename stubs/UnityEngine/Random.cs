// Stand-in for the Unity engine's Random: a seeded, repeatable generator (System.Random made anew when the seed is set).
namespace UnityEngine
{
	public static class Random
	{
		static int s_Seed = System.Environment.TickCount;
		static System.Random s_Rand = new System.Random(s_Seed);

		public static int seed {
			get { return s_Seed; }
			set { s_Seed = value; s_Rand = new System.Random(value); }
		}

		// 0..1, both ends included.
		public static float value { get { return (float)(s_Rand.Next(0x1000001) / (double)0x1000000); } }

		public static float Range(float min, float max) { return min + (max - min) * value; }

		// min included, max excluded; max == min gives min; max < min gives a value in (max..min], as Unity.
		public static int Range(int min, int max)
		{
			if (min < max) return (int)(min + (long)(s_Rand.NextDouble() * ((long)max - min)));
			if (min > max) return (int)(min - (long)(s_Rand.NextDouble() * ((long)min - max)));
			return min;
		}

		public static Vector3 insideUnitSphere {
			get {
				while (true) {
					Vector3 v = new Vector3(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f));
					if (v.sqrMagnitude <= 1f) return v;
				}
			}
		}

		public static Vector2 insideUnitCircle {
			get {
				while (true) {
					Vector2 v = new Vector2(Range(-1f, 1f), Range(-1f, 1f));
					if (v.sqrMagnitude <= 1f) return v;
				}
			}
		}
	}
}
