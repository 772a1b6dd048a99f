// Stand-in for the Unity engine's Time: frame time driven by EngineHost.Step (scaled by timeScale), repeatable
// realtimeSinceStartup that advances with the frames. Plain stand-in, no drawing.
namespace UnityEngine
{
	public static class Time
	{
		static float s_Time, s_DeltaTime, s_Realtime;
		static int s_FrameCount;

		public static float time { get { return s_Time; } }
		public static float deltaTime { get { return s_DeltaTime; } }
		public static float timeScale = 1f;
		public static float fixedDeltaTime = 0.02f;
		public static float realtimeSinceStartup { get { return s_Realtime; } }
		public static int frameCount { get { return s_FrameCount; } }

		internal static void Advance(float dt)
		{
			s_FrameCount++;
			s_Realtime += dt;
			s_DeltaTime = dt * timeScale;
			s_Time += s_DeltaTime;
		}

		internal static void Reset()
		{
			s_Time = s_DeltaTime = s_Realtime = 0f;
			s_FrameCount = 0;
			timeScale = 1f;
			fixedDeltaTime = 0.02f;
		}
	}
}
