// Stands in for the Unity engine's QualitySettings/QualityLevel, RenderSettings and PrimitiveType.
// Plain data: the values are kept, nothing is rendered.
namespace UnityEngine
{
	public enum QualityLevel
	{
		Fastest = 0, Fast = 1, Simple = 2, Good = 3, Beautiful = 4, Fantastic = 5
	}

	public static class QualitySettings
	{
		public static QualityLevel currentLevel = QualityLevel.Good;
		public static int pixelLightCount = 1;
	}

	public static class RenderSettings
	{
		public static bool fog;
		public static Color fogColor = new Color(0.5f, 0.5f, 0.5f, 1f);
		public static float fogDensity = 0.01f;
		public static float fogStartDistance;
		public static float fogEndDistance = 300f;
		public static Color ambientLight = new Color(0.2f, 0.2f, 0.2f, 1f);
		public static float haloStrength = 0.5f;
		public static Material skybox;
	}

	public enum PrimitiveType
	{
		Sphere = 0, Capsule = 1, Cylinder = 2, Cube = 3, Plane = 4
	}
}
