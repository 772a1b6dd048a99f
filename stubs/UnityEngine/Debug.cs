// Stand-in for the Unity engine's Debug log: writes to standard output. Plain stand-in, no drawing.
namespace UnityEngine
{
	public static class Debug
	{
		public static void Log(object message) { System.Console.WriteLine(message); }
		public static void LogWarning(object message) { System.Console.WriteLine(message); }
		public static void LogError(object message) { System.Console.WriteLine(message); }
	}
}
