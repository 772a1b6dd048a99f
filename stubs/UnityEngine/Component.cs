// Stand-in for the Unity engine's Component and Behaviour: the owner GameObject, lookups and messages that
// delegate to it, the component shortcuts, and Behaviour.enabled with OnEnable/OnDisable. Plain stand-in, no drawing.
using System;

namespace UnityEngine
{
	/// <summary>
	/// Component forwards lookups, messages and shortcut properties to its owning GameObject, so
	/// each of them needs m_GameObject to be set. Behaviour.enabled tells Engine.EnabledChanged
	/// only about real changes.
	/// </summary>
	public class Component : Object
	{
		[NonSerialized] internal GameObject m_GameObject;
		[NonSerialized] internal bool m_Awoken;

		public GameObject gameObject { get { return m_GameObject; } }
		public Transform transform { get { return m_GameObject.m_Transform; } }
		public string tag { get { return m_GameObject.tag; } set { m_GameObject.tag = value; } }

		// Unity 3: the GameObject's active state.
		public bool active { get { return m_GameObject.active; } set { m_GameObject.active = value; } }

		public Component GetComponent(Type type) { return m_GameObject.GetComponent(type); }
		public T GetComponent<T>() where T : Component { return m_GameObject.GetComponent(typeof(T)) as T; }
		public Component GetComponentInChildren(Type type) { return m_GameObject.GetComponentInChildren(type); }

		public void SendMessage(string methodName) { m_GameObject.SendMessage(methodName); }
		public void SendMessage(string methodName, object value) { m_GameObject.SendMessage(methodName, value); }
		public void SendMessage(string methodName, object value, SendMessageOptions options) { m_GameObject.SendMessage(methodName, value, options); }

		public Animation animation { get { return m_GameObject.animation; } }
		public AudioSource audio { get { return m_GameObject.audio; } }
		public Camera camera { get { return m_GameObject.camera; } }
		public Collider collider { get { return m_GameObject.collider; } }
		public Renderer renderer { get { return m_GameObject.renderer; } }
		public Rigidbody rigidbody { get { return m_GameObject.rigidbody; } }
		public GUITexture guiTexture { get { return m_GameObject.guiTexture; } }
		public GUIText guiText { get { return m_GameObject.GetComponent(typeof(GUIText)) as GUIText; } }
	}

	public class Behaviour : Component
	{
		bool m_Enabled = true;
		[NonSerialized] internal bool m_OnEnableCalled;

		public bool enabled {
			get { return m_Enabled; }
			set {
				if (m_Enabled == value) return;
				m_Enabled = value;
				Engine.EnabledChanged(this);
			}
		}
	}
}
