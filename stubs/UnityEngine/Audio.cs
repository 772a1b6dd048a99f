// Stands in for the Unity engine's AudioSource and AudioClip. No sound is made: the source keeps its
// settings and whether it is playing (Play sets it, Stop clears it, PlayOneShot leaves it as is).
// playOnAwake starts it (with a clip) when it becomes enabled; disabling stops it. A clip is 1 second long unless set otherwise.
namespace UnityEngine
{
	public class AudioClip : Object
	{
		private float m_Length = 1f;

		public AudioClip() {
		}

		public float length { get { return m_Length; } }
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f;
		public float pitch = 1f;
		public bool loop;
		public bool mute;
		public bool playOnAwake = true;
		[System.NonSerialized] private bool m_Playing;

		public bool isPlaying { get { return m_Playing; } }

		// Called by the core as the source comes alive / goes away.
		void OnEnable() {
			if (playOnAwake && clip != null) m_Playing = true;
		}

		void OnDisable() {
			m_Playing = false;
		}

		public void Play() {
			m_Playing = true;
		}

		public void Stop() {
			m_Playing = false;
		}

		public void PlayOneShot(AudioClip clip) {
		}

		public void PlayOneShot(AudioClip clip, float volumeScale) {
		}
	}
}
