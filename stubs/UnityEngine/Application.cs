// Stand-in for the Unity engine's Application: LoadLevel through the scenes registered with EngineHost (at the
// end of the frame), paths from the host, the iPhone platform, OpenURL printed, Quit. Plain stand-in, no drawing.
namespace UnityEngine
{
	public enum RuntimePlatform
	{
		WindowsPlayer = 2,
		IPhonePlayer = 8,
		Android = 11
	}

	public static class Application
	{
		internal static string s_LoadedLevelName = "";
		internal static int s_LoadedLevel = -1;

		public static void LoadLevel(string name)
		{
			if (!Engine.s_Scenes.ContainsKey(name)) {
				Debug.LogError("Level '" + name + "' (-1) couldn't be loaded because it has not been added to the build settings.");
				return;
			}
			Engine.s_PendingLevel = name;
		}

		public static void LoadLevel(int index)
		{
			if (index < 0 || index >= Engine.s_SceneOrder.Count) {
				Debug.LogError("Level " + index + " couldn't be loaded because it has not been added to the build settings.");
				return;
			}
			Engine.s_PendingLevel = Engine.s_SceneOrder[index];
		}

		public static string loadedLevelName { get { return s_LoadedLevelName; } }

		public static void OpenURL(string url) { System.Console.WriteLine("OpenURL: " + url); }

		public static string dataPath { get { return EngineHost.DataPath; } }
		public static string persistentDataPath { get { return EngineHost.PersistentDataPath; } }
		public static bool isEditor { get { return false; } }
		public static RuntimePlatform platform { get { return RuntimePlatform.IPhonePlayer; } }

		public static void Quit() { Engine.SendToAll("OnApplicationQuit", null, false); }
	}
}
