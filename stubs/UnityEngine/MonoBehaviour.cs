// Stand-in for the Unity engine's MonoBehaviour (Invoke*, coroutines, print) and the coroutine yield types
// (Coroutine, YieldInstruction, WaitForSeconds, WaitForEndOfFrame). Plain stand-in, no drawing.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		internal sealed class InvokeEntry
		{
			public string method;
			public float time;
			public float rate;		// < 0: once
			public int frame = -1;	// frame it last ran
		}

		[NonSerialized] internal List<InvokeEntry> m_Invokes;
		[NonSerialized] internal List<Coroutine> m_Coroutines;
		[NonSerialized] internal bool m_Started;

		public void Invoke(string methodName, float time)
		{
			AddInvoke(methodName, time, -1f);
		}

		public void InvokeRepeating(string methodName, float time, float repeatRate)
		{
			AddInvoke(methodName, time, repeatRate);
		}

		void AddInvoke(string methodName, float time, float rate)
		{
			if (m_Invokes == null) m_Invokes = new List<InvokeEntry>();
			m_Invokes.Add(new InvokeEntry { method = methodName, time = Time.time + time, rate = rate });
			Engine.Track(this);
		}

		public void CancelInvoke()
		{
			if (m_Invokes != null) m_Invokes.Clear();
		}

		public void CancelInvoke(string methodName)
		{
			if (m_Invokes != null) m_Invokes.RemoveAll(e => e.method == methodName);
		}

		public bool IsInvoking()
		{
			return m_Invokes != null && m_Invokes.Count > 0;
		}

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			return Engine.StartCoroutine(this, routine, null);
		}

		public Coroutine StartCoroutine(string methodName)
		{
			object r = Engine.CallMethod(this, methodName, null, false);
			IEnumerator e = r as IEnumerator;
			if (e == null) {
				Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
				return null;
			}
			return Engine.StartCoroutine(this, e, methodName);
		}

		public void StopCoroutine(string methodName)
		{
			if (m_Coroutines == null) return;
			foreach (Coroutine co in m_Coroutines)
				if (co.m_MethodName == methodName) co.m_Done = true;
		}

		public void StopAllCoroutines()
		{
			if (m_Coroutines == null) return;
			foreach (Coroutine co in m_Coroutines) co.m_Done = true;
		}

		public static void print(object message)
		{
			Debug.Log(message);
		}
	}

	public class YieldInstruction { }

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour m_Owner;
		internal string m_MethodName;
		internal Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();	// nested IEnumerators, innermost on top
		internal object m_Wait;			// what the coroutine waits for
		internal float m_WaitUntil;
		internal int m_YieldFrame;
		internal bool m_Done;
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float m_Seconds;
		public WaitForSeconds(float seconds) { m_Seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction
	{
		public WaitForEndOfFrame() { }
	}
}
