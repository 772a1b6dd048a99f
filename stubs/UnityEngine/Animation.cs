// Stands in for the Unity engine's legacy animation: Animation, AnimationState, AnimationClip, TrackedReference,
// WrapMode, PlayMode, QueueMode. Nothing is posed; the states are timed so code that waits on animations runs.
// Rules: every clip name asked for has a state (made on first use, with a 1 second clip unless the Animation's
// clip of that name is known). Each frame the core calls Animation.Internal_Step(deltaTime): a playing state's
// time advances by deltaTime * speed; Once/Default stops at its length (disabled, time back to 0), Loop and
// PingPong wrap, ClampForever holds at the length and keeps playing. Fades are instant: CrossFade/Play stop
// the other states of the layer (or all, PlayMode.StopAll) and start the state from 0 unless it already plays.
// A queued state starts when no other state of its layer plays. playAutomatically plays `clip` on the first step.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Keeps one timed state per clip name, with a time and a weight, and the per-frame step moves
	/// each playing state forward.
	/// </summary>
	public enum WrapMode
	{
		Default = 0, Once = 1, Clamp = 1, Loop = 2, PingPong = 4, ClampForever = 8
	}

	public enum PlayMode
	{
		StopSameLayer = 0, StopAll = 4
	}

	public enum QueueMode
	{
		CompleteOthers = 0, PlayNow = 2
	}

	public class AnimationClip : Object
	{
		private float m_Length = 1f;
		public float frameRate = 30f;
		public WrapMode wrapMode = WrapMode.Default;

		public AnimationClip() {
		}

		/// <summary>
		/// Always 1 second here, since no keyframes are loaded; in Unity the length comes from the
		/// clip's curves.
		/// </summary>
		public float length { get { return m_Length; } }
	}

	// Base of AnimationState: compared by reference.
	public class TrackedReference
	{
		public static bool operator ==(TrackedReference x, TrackedReference y) {
			return ReferenceEquals(x, y);
		}

		public static bool operator !=(TrackedReference x, TrackedReference y) {
			return !ReferenceEquals(x, y);
		}

		public override bool Equals(object o) {
			return ReferenceEquals(this, o);
		}

		public override int GetHashCode() {
			return base.GetHashCode();
		}

		public static implicit operator bool(TrackedReference exists) {
			return !ReferenceEquals(exists, null);
		}
	}

	public class AnimationState : TrackedReference
	{
		internal Animation m_Animation;
		private bool m_Enabled;
		public string name;
		public AnimationClip clip;
		public float time;
		public float speed = 1f;
		public float weight;
		public int layer;
		public WrapMode wrapMode;

		internal AnimationState(Animation animation, AnimationClip clip) {
			m_Animation = animation;
			this.clip = clip;
			name = clip.name;
			wrapMode = clip.wrapMode;
		}

		public float length { get { return clip != null ? clip.length : 0f; } }

		public float normalizedTime {
			get { return length > 0f ? time / length : 0f; }
			set { time = value * length; }
		}

		public bool enabled {
			get { return m_Enabled; }
			set {
				m_Enabled = value;
				if (value && weight == 0f) weight = 1f;
			}
		}

		internal WrapMode Internal_WrapMode() {
			WrapMode w = wrapMode != WrapMode.Default ? wrapMode : m_Animation.wrapMode;
			return w == WrapMode.Default ? WrapMode.Once : w;
		}

		internal void Internal_Stop() {
			m_Enabled = false;
			time = 0f;
			weight = 0f;
		}

		internal void Internal_Advance(float deltaTime) {
			time += deltaTime * speed;
			float len = length;
			switch (Internal_WrapMode()) {
				case WrapMode.Loop:
				case WrapMode.PingPong:
					if (len > 0f) {
						float span = Internal_WrapMode() == WrapMode.PingPong ? 2f * len : len;
						time = time % span;
						if (time < 0f) time += span;
					}
					break;
				case WrapMode.ClampForever:
					if (time > len) time = len;
					break;
				default:
					if (time >= len || time < 0f) Internal_Stop();
					break;
			}
		}
	}

	public class Animation : Behaviour, IEnumerable
	{
		public AnimationClip clip;
		public bool playAutomatically = true;
		public WrapMode wrapMode = WrapMode.Default;
		[NonSerialized] private Dictionary<string, AnimationState> m_States;
		[NonSerialized] private List<AnimationState> m_Order;
		[NonSerialized] private List<AnimationState> m_Queue;
		[NonSerialized] private bool m_Started;

		private void Init() {
			if (m_States != null) return;
			m_States = new Dictionary<string, AnimationState>();
			m_Order = new List<AnimationState>();
			m_Queue = new List<AnimationState>();
		}

		private AnimationState State(string name) {
			Init();
			AnimationState s;
			if (!m_States.TryGetValue(name, out s)) {
				AnimationClip c = clip;
				if (c == null || c.name != name) {
					c = new AnimationClip();
					c.name = name;
				}
				s = new AnimationState(this, c);
				m_States[name] = s;
				m_Order.Add(s);
			}
			return s;
		}

		public AnimationState this[string name] {
			// Any non-null name gets a state, made on first use; Unity returns null for a name
			// with no clip.
			get { return name != null ? State(name) : null; }
		}

		public AnimationClip GetClip(string name) {
			// Likewise never null for a non-null name, unlike Unity.
			return name != null ? State(name).clip : null;
		}

		public IEnumerator GetEnumerator() {
			Init();
			return new List<AnimationState>(m_Order).GetEnumerator();
		}

		public bool isPlaying {
			get {
				if (m_States == null) return false;
				foreach (AnimationState s in m_Order) if (s.enabled) return true;
				return false;
			}
		}

		public bool IsPlaying(string name) {
			AnimationState s;
			return m_States != null && name != null && m_States.TryGetValue(name, out s) && s.enabled;
		}

		private void StartState(AnimationState s, PlayMode mode) {
			foreach (AnimationState o in m_Order) {
				if (o != s && (mode == PlayMode.StopAll || o.layer == s.layer)) o.Internal_Stop();
			}
			m_Queue.Remove(s);
			if (!s.enabled) s.time = 0f;
			s.enabled = true;
			s.weight = 1f;
		}

		public bool Play() {
			if (clip == null) return false;
			return Play(clip.name);
		}

		public bool Play(string animation) {
			return Play(animation, PlayMode.StopSameLayer);
		}

		/// <summary>
		/// Always true, since a missing state is made; Unity returns false when no animation has
		/// that name.
		/// </summary>
		public bool Play(string animation, PlayMode mode) {
			StartState(State(animation), mode);
			return true;
		}

		public void CrossFade(string animation) {
			CrossFade(animation, 0.3f, PlayMode.StopSameLayer);
		}

		public void CrossFade(string animation, float fadeLength) {
			CrossFade(animation, fadeLength, PlayMode.StopSameLayer);
		}

		/// <summary>
		/// fadeLength is ignored: the state takes full weight and the others stop at once, where
		/// Unity fades over fadeLength seconds.
		/// </summary>
		public void CrossFade(string animation, float fadeLength, PlayMode mode) {
			StartState(State(animation), mode);
		}

		public void Blend(string animation) {
			Blend(animation, 1f, 0.3f);
		}

		public void Blend(string animation, float targetWeight) {
			Blend(animation, targetWeight, 0.3f);
		}

		/// <summary>
		/// The weight is set at once and fadeLength is ignored, where Unity moves the weight toward
		/// targetWeight over fadeLength seconds.
		/// </summary>
		public void Blend(string animation, float targetWeight, float fadeLength) {
			AnimationState s = State(animation);
			s.enabled = true;
			s.weight = targetWeight;
		}

		public AnimationState CrossFadeQueued(string animation) {
			return CrossFadeQueued(animation, 0.3f, QueueMode.CompleteOthers, PlayMode.StopSameLayer);
		}

		public AnimationState CrossFadeQueued(string animation, float fadeLength) {
			return CrossFadeQueued(animation, fadeLength, QueueMode.CompleteOthers, PlayMode.StopSameLayer);
		}

		public AnimationState CrossFadeQueued(string animation, float fadeLength, QueueMode queue) {
			return CrossFadeQueued(animation, fadeLength, queue, PlayMode.StopSameLayer);
		}

		/// <summary>
		/// Returns the named state itself, where Unity queues and returns a copy of it.
		/// </summary>
		public AnimationState CrossFadeQueued(string animation, float fadeLength, QueueMode queue, PlayMode mode) {
			AnimationState s = State(animation);
			if (queue == QueueMode.PlayNow || !LayerBusy(s)) {
				StartState(s, mode);
			} else if (!m_Queue.Contains(s)) {
				m_Queue.Add(s);
			}
			return s;
		}

		private bool LayerBusy(AnimationState s) {
			foreach (AnimationState o in m_Order) {
				if (o != s && o.enabled && o.layer == s.layer) return true;
			}
			return false;
		}

		public void Stop() {
			if (m_States == null) return;
			foreach (AnimationState s in m_Order) s.Internal_Stop();
			m_Queue.Clear();
		}

		public void Stop(string name) {
			AnimationState s;
			if (m_States != null && name != null && m_States.TryGetValue(name, out s)) {
				s.Internal_Stop();
				m_Queue.Remove(s);
			}
		}

		internal void Internal_Advance(float deltaTime) {
			if (!m_Started) {
				m_Started = true;
				if (playAutomatically && clip != null && !isPlaying) Play();
			}
			if (m_States == null) return;
			foreach (AnimationState s in m_Order.ToArray()) {
				if (s.enabled) s.Internal_Advance(deltaTime);
			}
			foreach (AnimationState q in m_Queue.ToArray()) {
				if (!LayerBusy(q)) StartState(q, PlayMode.StopSameLayer);
			}
		}

		// Called by the core once a frame after LateUpdate.
		internal static void Internal_Step(float deltaTime) {
			Object[] all = Object.FindObjectsOfType(typeof(Animation));
			foreach (Object o in all) {
				Animation a = o as Animation;
				if (a != null && a.enabled) a.Internal_Advance(deltaTime);
			}
		}
	}
}
