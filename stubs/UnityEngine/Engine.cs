// Stand-in for the Unity engine's player loop: component life cycle (Awake, OnEnable, Start, Update, LateUpdate,
// OnGUI, OnDisable, OnDestroy), SendMessage, Invoke and coroutine scheduling, the Destroy queue and level loading.
// Plain stand-in, no drawing.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	internal static class Engine
	{
		internal static bool s_BuildingTemplate;	// GameObjects made now are prefab templates (Resources)
		internal static bool s_DeferAwake;			// a scene builder runs: Awake/OnEnable after it returns

		static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();	// awoken, not destroyed
		static readonly List<MonoBehaviour> s_PendingStart = new List<MonoBehaviour>();
		static readonly List<MonoBehaviour> s_Scheduled = new List<MonoBehaviour>();	// with Invokes or coroutines
		static readonly List<KeyValuePair<Object, float>> s_DestroyQueue = new List<KeyValuePair<Object, float>>();

		internal static readonly Dictionary<string, Action> s_Scenes = new Dictionary<string, Action>();
		internal static readonly List<string> s_SceneOrder = new List<string>();
		internal static string s_PendingLevel;

		// ---- reflection ----

		static readonly Dictionary<Type, Dictionary<string, MethodInfo[]>> s_Methods = new Dictionary<Type, Dictionary<string, MethodInfo[]>>();
		static readonly Dictionary<string, Type> s_Types = new Dictionary<string, Type>();

		// Instance methods of that name, public or not, declared on the type or its bases (most derived first).
		static MethodInfo[] Methods(Type type, string name)
		{
			Dictionary<string, MethodInfo[]> byName;
			if (!s_Methods.TryGetValue(type, out byName)) s_Methods[type] = byName = new Dictionary<string, MethodInfo[]>();
			MethodInfo[] found;
			if (byName.TryGetValue(name, out found)) return found;
			List<MethodInfo> list = new List<MethodInfo>();
			for (Type t = type; t != null && t != typeof(Component) && t != typeof(Object); t = t.BaseType)
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length <= 1) list.Add(m);
			return byName[name] = list.ToArray();
		}

		static MethodInfo Pick(MethodInfo[] methods, object arg, bool hasArg)
		{
			if (methods.Length == 0) return null;
			if (hasArg)
				foreach (MethodInfo m in methods) {
					ParameterInfo[] ps = m.GetParameters();
					if (ps.Length == 1 && (arg == null ? !ps[0].ParameterType.IsValueType : ps[0].ParameterType.IsInstanceOfType(arg))) return m;
				}
			foreach (MethodInfo m in methods)
				if (m.GetParameters().Length == 0) return m;
			return methods[0];
		}

		static object Invoke(Object target, MethodInfo m, object arg)
		{
			ParameterInfo[] ps = m.GetParameters();
			object[] args = null;
			if (ps.Length == 1) {
				if (arg == null && ps[0].ParameterType.IsValueType) arg = Activator.CreateInstance(ps[0].ParameterType);
				args = new object[] { arg };
			}
			try {
				return m.Invoke(target, args);
			}
			catch (TargetInvocationException e) {
				LogException(e.InnerException ?? e);
			}
			catch (Exception e) {
				LogException(e);
			}
			return null;
		}

		internal static void LogException(Exception e)
		{
			Console.WriteLine(e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace);
		}

		// Calls a life-cycle method without argument if the component's type has one.
		static object Callback(Component c, string name)
		{
			MethodInfo[] ms = Methods(c.GetType(), name);
			foreach (MethodInfo m in ms)
				if (m.GetParameters().Length == 0) return Invoke(c, m, null);
			return null;
		}

		static bool Has(Component c, string name) { return Methods(c.GetType(), name).Length > 0; }

		// Method by name with 0 or 1 argument; null if there is none.
		internal static object CallMethod(MonoBehaviour mb, string name, object arg, bool hasArg)
		{
			MethodInfo m = Pick(Methods(mb.GetType(), name), arg, hasArg);
			if (m == null) return null;
			return Invoke(mb, m, arg);
		}

		internal static Type FindType(string name)
		{
			Type found;
			if (s_Types.TryGetValue(name, out found)) return found;
			foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies()) {
				Type t = a.GetType(name, false);
				if (t == null) {
					try {
						foreach (Type x in a.GetTypes())
							if (x.Name == name) { t = x; break; }
					}
					catch (ReflectionTypeLoadException) { }
				}
				if (t != null) { found = t; break; }
			}
			if (found != null) s_Types[name] = found;
			return found;
		}

		// ---- messages ----

		internal static void SendMessage(GameObject go, string name, object arg, bool hasArg, SendMessageOptions options)
		{
			bool received = false;
			if (go.activeInHierarchy)
				foreach (Component c in go.m_Components.ToArray()) {
					MonoBehaviour mb = c as MonoBehaviour;
					if ((object)mb == null || mb.m_Destroyed) continue;
					MethodInfo m = Pick(Methods(mb.GetType(), name), arg, hasArg);
					if (m == null) continue;
					received = true;
					Invoke(mb, m, arg);
				}
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + name + " has no receiver!");
		}

		// Sends to every awoken MonoBehaviour on an active object (OnApplicationQuit, OnLevelWasLoaded, ...).
		internal static void SendToAll(string name, object arg, bool hasArg)
		{
			foreach (MonoBehaviour mb in s_Behaviours.ToArray())
				if (!mb.m_Destroyed && mb.m_GameObject.activeInHierarchy) CallMethod(mb, name, arg, hasArg);
		}

		// ---- life cycle ----

		internal static void ComponentAdded(Component c)
		{
			GameObject go = c.m_GameObject;
			if (go.m_Template || s_DeferAwake || !go.activeInHierarchy) return;
			Alive(c);
		}

		// The component's object is active in the hierarchy: Awake once, then OnEnable.
		static void Alive(Component c)
		{
			if (c.m_Destroyed) return;
			if (!c.m_Awoken) {
				c.m_Awoken = true;
				MonoBehaviour mb = c as MonoBehaviour;
				if ((object)mb != null) {
					s_Behaviours.Add(mb);
					s_PendingStart.Add(mb);
				}
				Callback(c, "Awake");
				if (c.m_Destroyed || !c.m_GameObject.activeInHierarchy) return;
			}
			Behaviour b = c as Behaviour;
			if ((object)b != null && b.enabled && !b.m_OnEnableCalled) {
				b.m_OnEnableCalled = true;
				Callback(b, "OnEnable");
			}
		}

		// The component's object became inactive: OnDisable, coroutines end.
		static void Dead(Component c)
		{
			Behaviour b = c as Behaviour;
			if ((object)b != null && b.m_OnEnableCalled) {
				b.m_OnEnableCalled = false;
				Callback(b, "OnDisable");
			}
			MonoBehaviour mb = c as MonoBehaviour;
			if ((object)mb != null) mb.StopAllCoroutines();
		}

		internal static void ActivationChanged(GameObject go, bool active)
		{
			if (go.m_Template || (active && s_DeferAwake)) return;
			Propagate(go, active);
		}

		static void Propagate(GameObject go, bool active)
		{
			foreach (Component c in go.m_Components.ToArray()) {
				if (go.activeInHierarchy != active) return;
				if (active) Alive(c); else Dead(c);
			}
			foreach (Transform child in go.m_Transform.m_Children.ToArray())
				if (child.m_GameObject.m_ActiveSelf) Propagate(child.m_GameObject, active);
		}

		// A new tree (Instantiate) is in the scene.
		internal static void TreeCreated(GameObject root)
		{
			if (!s_DeferAwake && root.activeInHierarchy) Propagate(root, true);
		}

		internal static void EnabledChanged(Behaviour b)
		{
			if (!b.m_Awoken || b.m_Destroyed || !b.m_GameObject.activeInHierarchy) return;
			if (b.enabled && !b.m_OnEnableCalled) {
				b.m_OnEnableCalled = true;
				Callback(b, "OnEnable");
			}
			else if (!b.enabled && b.m_OnEnableCalled) {
				b.m_OnEnableCalled = false;
				Callback(b, "OnDisable");
			}
		}

		// ---- destroy ----

		internal static void QueueDestroy(Object obj, float t)
		{
			s_DestroyQueue.Add(new KeyValuePair<Object, float>(obj, Time.time + t));
		}

		static void ProcessDestroyQueue()
		{
			while (true) {
				List<Object> due = new List<Object>();
				for (int i = 0; i < s_DestroyQueue.Count; i++)
					if (s_DestroyQueue[i].Value <= Time.time) {
						due.Add(s_DestroyQueue[i].Key);
						s_DestroyQueue.RemoveAt(i--);
					}
				if (due.Count == 0) return;
				foreach (Object o in due) DestroyNow(o);
			}
		}

		internal static void DestroyNow(Object obj)
		{
			if (obj.m_Destroyed) return;
			GameObject go = obj as GameObject;
			Component c = obj as Component;
			if ((object)go != null) DestroyGameObject(go);
			else if ((object)c != null) {
				if (c is Transform) {
					Debug.LogError("Can't destroy Transform component of '" + c.name + "'.");
					return;
				}
				ComponentGone(c);
				c.m_GameObject.m_Components.Remove(c);
			}
			else obj.Unregister();
		}

		static void DestroyGameObject(GameObject go)
		{
			if (go.m_Destroyed) return;
			foreach (Component c in go.m_Components.ToArray()) ComponentGone(c);
			foreach (Transform child in go.m_Transform.m_Children.ToArray()) DestroyGameObject(child.m_GameObject);
			Transform p = go.m_Transform.m_Parent;
			if ((object)p != null) p.m_Children.Remove(go.m_Transform);
			go.Unregister();
		}

		static void ComponentGone(Component c)
		{
			if (c.m_Destroyed) return;
			Behaviour b = c as Behaviour;
			if ((object)b != null && b.m_OnEnableCalled) {
				b.m_OnEnableCalled = false;
				Callback(b, "OnDisable");
			}
			if (c.m_Awoken) Callback(c, "OnDestroy");
			MonoBehaviour mb = c as MonoBehaviour;
			if ((object)mb != null) {
				mb.StopAllCoroutines();
				mb.CancelInvoke();
			}
			c.Unregister();
		}

		// ---- Invoke and coroutines ----

		internal static void Track(MonoBehaviour mb)
		{
			if (!s_Scheduled.Contains(mb)) s_Scheduled.Add(mb);
		}

		internal static Coroutine StartCoroutine(MonoBehaviour mb, IEnumerator routine, string methodName)
		{
			if (!mb.m_GameObject.activeInHierarchy) {
				Debug.LogError("Coroutine couldn't be started because the the game object '" + mb.name + "' is inactive!");
				return null;
			}
			Coroutine co = new Coroutine();
			co.m_Owner = mb;
			co.m_MethodName = methodName;
			co.m_Stack.Push(routine);
			if (mb.m_Coroutines == null) mb.m_Coroutines = new List<Coroutine>();
			mb.m_Coroutines.Add(co);
			Track(mb);
			Advance(co);
			return co;
		}

		// Runs the coroutine up to its next yield.
		static void Advance(Coroutine co)
		{
			while (!co.m_Done) {
				if (co.m_Stack.Count == 0) { co.m_Done = true; return; }
				IEnumerator top = co.m_Stack.Peek();
				bool more;
				try {
					more = top.MoveNext();
				}
				catch (Exception e) {
					LogException(e);
					co.m_Done = true;
					return;
				}
				if (co.m_Done) return;
				if (!more) { co.m_Stack.Pop(); continue; }
				object y = top.Current;
				if (y is IEnumerator) { co.m_Stack.Push((IEnumerator)y); continue; }
				co.m_Wait = y;
				co.m_YieldFrame = Time.frameCount;
				if (y is WaitForSeconds) co.m_WaitUntil = Time.time + ((WaitForSeconds)y).m_Seconds;
				return;
			}
		}

		static bool Ready(Coroutine co, bool endOfFrame)
		{
			object w = co.m_Wait;
			if (w is WaitForEndOfFrame) return endOfFrame && Time.frameCount >= co.m_YieldFrame;
			if (endOfFrame) return false;
			if (w is WWW) return ((WWW)w).isDone;
			if (w is Coroutine) return ((Coroutine)w).m_Done;
			if (Time.frameCount <= co.m_YieldFrame) return false;
			if (w is WaitForSeconds) return Time.time >= co.m_WaitUntil;
			return true;
		}

		static void RunScheduled(bool endOfFrame)
		{
			foreach (MonoBehaviour mb in s_Scheduled.ToArray()) {
				if (mb.m_Destroyed) { s_Scheduled.Remove(mb); continue; }
				if (!endOfFrame && mb.m_Invokes != null)
					foreach (MonoBehaviour.InvokeEntry e in mb.m_Invokes.ToArray()) {
						if (mb.m_Destroyed) break;
						if (!mb.m_Invokes.Contains(e) || Time.time < e.time || e.frame == Time.frameCount) continue;
						e.frame = Time.frameCount;		// at most once a frame
						if (e.rate < 0f) mb.m_Invokes.Remove(e);
						else e.time = e.rate > 0f ? e.time + e.rate : Time.time;
						CallMethod(mb, e.method, null, false);
					}
				if (mb.m_Coroutines != null)
					foreach (Coroutine co in mb.m_Coroutines.ToArray())
						if (!co.m_Done && !mb.m_Destroyed && Ready(co, endOfFrame)) Advance(co);
				if (mb.m_Coroutines != null) mb.m_Coroutines.RemoveAll(c => c.m_Done);
				if ((mb.m_Invokes == null || mb.m_Invokes.Count == 0) && (mb.m_Coroutines == null || mb.m_Coroutines.Count == 0))
					s_Scheduled.Remove(mb);
			}
		}

		// ---- frame ----

		static void RunPendingStarts()
		{
			List<MonoBehaviour> keep = new List<MonoBehaviour>();
			while (s_PendingStart.Count > 0) {
				MonoBehaviour[] batch = s_PendingStart.ToArray();
				s_PendingStart.Clear();
				foreach (MonoBehaviour mb in batch) {
					if (mb.m_Destroyed || mb.m_Started) continue;
					if (!mb.enabled || !mb.m_GameObject.activeInHierarchy) { keep.Add(mb); continue; }
					mb.m_Started = true;
					IEnumerator e = Callback(mb, "Start") as IEnumerator;
					if (e != null && !mb.m_Destroyed) StartCoroutine(mb, e, "Start");
				}
			}
			s_PendingStart.AddRange(keep);
		}

		static void CallAll(string name)
		{
			foreach (MonoBehaviour mb in s_Behaviours.ToArray()) {
				if (mb.m_Destroyed || !mb.m_Started || !mb.enabled || !mb.m_GameObject.activeInHierarchy) continue;
				Callback(mb, name);
			}
		}

		/// <summary>
		/// Unity runs FixedUpdate and physics on a fixed time step, which can happen several times
		/// or not at all in a frame. This frame order has no FixedUpdate step, and
		/// Physics.Internal_Step runs exactly once per Step.
		/// </summary>
		internal static void Step(float dt)
		{
			WWW.Internal_Await(dt);	// the frame takes real time while a request is under way
			Time.Advance(dt);
			Input.BeginFrame();
			RunPendingStarts();
			CallAll("Update");
			RunScheduled(false);
			CallAll("LateUpdate");
			Physics.Internal_Step();
			Animation.Internal_Step(Time.deltaTime);
			// Unity may call OnGUI several times a frame, once per GUI event such as layout and
			// repaint. Here each behaviour gets one OnGUI call per Step.
			CallAll("OnGUI");
			RunScheduled(true);
			// Objects destroyed with no delay during Update are removed only here, so until then
			// they still get LateUpdate, OnGUI and end-of-frame coroutines. Unity destroys them
			// before rendering.
			ProcessDestroyQueue();
			s_Behaviours.RemoveAll(mb => mb.m_Destroyed);
			if (s_PendingLevel != null) LoadLevelNow();
		}

		// ---- levels ----

		internal static void LoadLevelNow()
		{
			string name = s_PendingLevel;
			s_PendingLevel = null;
			foreach (Object o in new List<Object>(Object.s_All)) {
				GameObject go = o as GameObject;
				if ((object)go != null && !go.m_Destroyed && !go.m_Template && (object)go.m_Transform.m_Parent == null && !go.m_DontDestroyOnLoad)
					DestroyGameObject(go);
			}
			s_DestroyQueue.RemoveAll(e => e.Key.m_Destroyed);
			s_Behaviours.RemoveAll(mb => mb.m_Destroyed);
			int index = s_SceneOrder.IndexOf(name);
			Application.s_LoadedLevelName = name;
			Application.s_LoadedLevel = index;
			s_DeferAwake = true;
			try {
				s_Scenes[name]();
			}
			catch (Exception e) {
				LogException(e);
			}
			finally {
				s_DeferAwake = false;
			}
			foreach (Object o in new List<Object>(Object.s_All)) {
				GameObject go = o as GameObject;
				if ((object)go == null || !go.activeInHierarchy) continue;
				foreach (Component c in go.m_Components.ToArray())
					if (go.activeInHierarchy) Alive(c);
			}
			SendToAll("OnLevelWasLoaded", index, true);
		}

		internal static void Reset()
		{
			foreach (Object o in new List<Object>(Object.s_All)) {
				GameObject go = o as GameObject;
				if ((object)go != null && !go.m_Destroyed && (object)go.m_Transform.m_Parent == null) DestroyGameObject(go);
			}
			foreach (Object o in new List<Object>(Object.s_All)) o.Unregister();
			s_Behaviours.Clear();
			s_PendingStart.Clear();
			s_Scheduled.Clear();
			s_DestroyQueue.Clear();
			s_PendingLevel = null;
			s_DeferAwake = false;
			Resources.ClearCache();
		}
	}
}
