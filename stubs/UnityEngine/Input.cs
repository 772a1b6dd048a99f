// Stand-in for the Unity engine's Input (touches, keys, mouse emulated from the touch like on iOS), Touch,
// TouchPhase and KeyCode. The host (EngineHost.Tap/Drag/Key) queues input; each frame consumes one queued
// frame of it. Positions are screen pixels, origin bottom-left. Plain stand-in, no drawing.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }

	public enum KeyCode
	{
		None = 0,
		Escape = 27,
		Alpha1 = 49, Alpha2 = 50, Alpha3 = 51, Alpha4 = 52, Alpha5 = 53, Alpha6 = 54,
		BackQuote = 96,
		A = 97, D = 100, F = 102, R = 114, S = 115, W = 119,
		UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276
	}

	public struct Touch
	{
		internal TouchPhase m_Phase;
		internal Vector2 m_Position, m_DeltaPosition;
		internal int m_FingerId, m_TapCount;

		public TouchPhase phase { get { return m_Phase; } }
		public Vector2 position { get { return m_Position; } }
		public Vector2 deltaPosition { get { return m_DeltaPosition; } }
		public int fingerId { get { return m_FingerId; } }
		public int tapCount { get { return m_TapCount; } }
	}

	public static class Input
	{
		// One frame of queued host input.
		internal sealed class Frame
		{
			public readonly List<Touch> touches = new List<Touch>();
			public readonly List<KeyCode> keysDown = new List<KeyCode>();
			public readonly List<KeyCode> keysUp = new List<KeyCode>();
		}

		internal static readonly Queue<Frame> s_Queue = new Queue<Frame>();
		static Frame s_Current = new Frame();
		static Vector3 s_MousePosition;
		static bool s_MouseDown, s_MouseUp;
		// Tap count as on the device: a touch that begins within 0.3 s and 30 px of the end of the last tap (a touch
		// that did not move) counts on.
		static float s_LastTapEnd = -1f;
		static Vector2 s_LastTapPos;
		static int s_TapCount;
		static bool s_Moved;

		internal static void BeginFrame()
		{
			s_Current = s_Queue.Count > 0 ? s_Queue.Dequeue() : new Frame();
			s_MouseDown = s_MouseUp = false;
			for (int i = 0; i < s_Current.touches.Count; i++) {
				Touch t = s_Current.touches[i];
				if (t.m_Phase == TouchPhase.Began) {
					s_TapCount = s_LastTapEnd >= 0f && Time.realtimeSinceStartup - s_LastTapEnd < 0.3f && (t.m_Position - s_LastTapPos).magnitude < 30f ? s_TapCount + 1 : 1;
					s_Moved = false;
				}
				if (t.m_Phase == TouchPhase.Moved) s_Moved = true;
				t.m_TapCount = s_TapCount;
				if (t.m_Phase == TouchPhase.Ended) { s_LastTapEnd = s_Moved ? -1f : Time.realtimeSinceStartup; s_LastTapPos = t.m_Position; }
				s_Current.touches[i] = t;
				s_MousePosition = new Vector3(t.m_Position.x, t.m_Position.y, 0f);
				if (t.m_Phase == TouchPhase.Began) s_MouseDown = true;
				if (t.m_Phase == TouchPhase.Ended) s_MouseUp = true;
			}
		}

		internal static void Reset()
		{
			s_Queue.Clear();
			s_Current = new Frame();
			s_MousePosition = Vector3.zero;
			s_MouseDown = s_MouseUp = false;
			s_LastTapEnd = -1f;
		}

		public static int touchCount { get { return s_Current.touches.Count; } }
		public static Touch GetTouch(int index) { return s_Current.touches[index]; }

		public static bool GetKeyDown(KeyCode key) { return s_Current.keysDown.Contains(key); }
		public static bool GetKeyUp(KeyCode key) { return s_Current.keysUp.Contains(key); }

		public static Vector3 mousePosition { get { return s_MousePosition; } }
		public static bool GetMouseButtonDown(int button) { return button == 0 && s_MouseDown; }
		public static bool GetMouseButtonUp(int button) { return button == 0 && s_MouseUp; }
	}
}
