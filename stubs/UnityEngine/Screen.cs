// Stand-in for the Unity engine's Screen: size set by the host (EngineHost.SetScreen, default 480x320).
// Plain stand-in, no drawing.
namespace UnityEngine
{
	public static class Screen
	{
		internal static int s_Width = 480, s_Height = 320;

		public static int width { get { return s_Width; } }
		public static int height { get { return s_Height; } }
	}
}
