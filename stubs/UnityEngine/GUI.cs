// Stand-in for the Unity engine's immediate-mode GUI and editor Gizmos: nothing is drawn, so these are no-ops.
namespace UnityEngine
{
	public static class GUI
	{
		// No clicks reach the immediate-mode GUI in the stand-in.
		public static bool Button(Rect position, string text) { return false; }
		public static bool Toggle(Rect position, bool value, string text) { return value; }
	}

	public static class Gizmos
	{
		public static Color color { get; set; } = Color.white;
		public static void DrawCube(Vector3 center, Vector3 size) { }
		public static void DrawWireCube(Vector3 center, Vector3 size) { }
		public static void DrawWireSphere(Vector3 center, float radius) { }
		public static void DrawLine(Vector3 from, Vector3 to) { }
		public static void DrawRay(Vector3 from, Vector3 direction) { }
	}
}
