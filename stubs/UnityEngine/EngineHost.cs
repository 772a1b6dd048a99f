// Stand-in for the Unity player itself: the host-side control of the engine stand-in (scenes, paths, screen,
// frame stepping, input feeding, quit). Not part of the Unity API. Plain stand-in, no drawing.
using System;
using System.IO;

namespace UnityEngine
{
	public static class EngineHost
	{
		static string s_DataPath, s_PersistentDataPath, s_ResourcesPath, s_PrefsPath;

		// Application.dataPath. Default: <temp>/UnityPlayer/Game.app/Data (so dataPath/../../Documents is <temp>/UnityPlayer/Documents).
		public static string DataPath {
			get { return s_DataPath ?? Path.Combine(Path.GetTempPath(), "UnityPlayer", "Game.app", "Data"); }
			set { s_DataPath = value; }
		}

		// Application.persistentDataPath. Default: DataPath/../../Documents.
		public static string PersistentDataPath {
			get { return s_PersistentDataPath ?? Path.GetFullPath(Path.Combine(DataPath, "..", "..", "Documents")); }
			set { s_PersistentDataPath = value; }
		}

		// Folder Resources.Load reads. Default: the Resources folder beside Game.csproj (searched upwards from the program,
		// then from the current folder).
		public static string ResourcesPath {
			get {
				if (s_ResourcesPath != null) return s_ResourcesPath;
				foreach (string start in new string[] { AppContext.BaseDirectory, Directory.GetCurrentDirectory() })
					for (DirectoryInfo d = new DirectoryInfo(start); d != null; d = d.Parent)
						if (File.Exists(Path.Combine(d.FullName, "Game.csproj"))) return s_ResourcesPath = Path.Combine(d.FullName, "Resources");
				return s_ResourcesPath = Path.Combine(AppContext.BaseDirectory, "Resources");
			}
			set { s_ResourcesPath = value; }
		}

		// PlayerPrefs file. Default: DataPath/../PlayerPrefs.txt.
		public static string PrefsPath {
			get { return s_PrefsPath ?? Path.GetFullPath(Path.Combine(DataPath, "..", "PlayerPrefs.txt")); }
			set { s_PrefsPath = value; PlayerPrefs.Forget(); }
		}

		// A scene: the builder makes its objects; Awake/OnEnable run after it returns. Index = registration order.
		public static void RegisterScene(string name, Action build)
		{
			if (!Engine.s_SceneOrder.Contains(name)) Engine.s_SceneOrder.Add(name);
			Engine.s_Scenes[name] = build;
		}

		public static void SetScreen(int width, int height)
		{
			Screen.s_Width = width;
			Screen.s_Height = height;
		}

		// Application.LoadLevel(name), then one frame (the level is built at its end).
		public static void LoadScene(string name)
		{
			Application.LoadLevel(name);
			Step();
		}

		// One frame: Start, input, Update, Invokes/coroutines, LateUpdate, physics, animation, OnGUI,
		// end-of-frame coroutines, Destroy queue, pending level load.
		public static void Step(float dt = 1f / 30f) { Engine.Step(dt); }

		public static void StepSeconds(float seconds, float dt = 1f / 30f)
		{
			int frames = Math.Max(1, (int)Math.Ceiling(seconds / dt - 1e-4));
			for (int i = 0; i < frames; i++) Engine.Step(dt);
		}

		// Destroys everything (also DontDestroyOnLoad objects and loaded resources), resets time, input, keyboard
		// and pending loads. Registered scenes and paths stay.
		public static void Reset()
		{
			Engine.Reset();
			Time.Reset();
			Input.Reset();
			iPhoneKeyboard.s_Open = null;
			iPhoneKeyboard.s_PendingText = null;
			Application.s_LoadedLevelName = "";
			Application.s_LoadedLevel = -1;
			PlayerPrefs.Forget();
		}

		// Input (screen pixels, origin bottom-left), queued after input already queued; one queued frame per Step.
		// Tap: Began this frame, Ended the next.
		public static void Tap(float x, float y)
		{
			Vector2 p = new Vector2(x, y);
			QueueTouch(TouchPhase.Began, p, Vector2.zero);
			QueueTouch(TouchPhase.Ended, p, Vector2.zero);
		}

		// Drag: Began at (x1,y1), Moved in `steps` frames to (x2,y2), Ended there.
		public static void Drag(float x1, float y1, float x2, float y2, int steps = 5)
		{
			Vector2 from = new Vector2(x1, y1), to = new Vector2(x2, y2), last = from;
			QueueTouch(TouchPhase.Began, from, Vector2.zero);
			for (int i = 1; i <= steps; i++) {
				Vector2 p = Vector2.Lerp(from, to, (float)i / steps);
				QueueTouch(TouchPhase.Moved, p, p - last);
				last = p;
			}
			QueueTouch(TouchPhase.Ended, to, Vector2.zero);
		}

		static void QueueTouch(TouchPhase phase, Vector2 pos, Vector2 delta)
		{
			Input.Frame f = new Input.Frame();
			f.touches.Add(new Touch { m_Phase = phase, m_Position = pos, m_DeltaPosition = delta, m_FingerId = 0, m_TapCount = 1 });
			Input.s_Queue.Enqueue(f);
		}

		// Key pressed in the next queued frame, released in the one after.
		public static void Key(KeyCode key)
		{
			Input.Frame down = new Input.Frame(), up = new Input.Frame();
			down.keysDown.Add(key);
			up.keysUp.Add(key);
			Input.s_Queue.Enqueue(down);
			Input.s_Queue.Enqueue(up);
		}

		// Types into the open iPhoneKeyboard and presses Done (or into the next one opened).
		public static void TypeText(string text) { iPhoneKeyboard.Type(text); }

		// OnApplicationPause(paused) to all objects.
		public static void Pause(bool paused) { Engine.SendToAll("OnApplicationPause", paused, true); }

		// Application.Quit: OnApplicationQuit to all objects; the requests under way finish (up to their timeout)
		// before the host ends the process.
		public static void Quit()
		{
			Application.Quit();
			WWW.Internal_AwaitAll();
		}
	}
}
