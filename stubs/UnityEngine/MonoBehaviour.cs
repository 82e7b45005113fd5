// Stand-in for the Unity engine (written from the game's callers): MonoBehaviour, coroutines, Invoke, message methods found by reflection.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		[NonSerialized] internal bool m_awoken;
		[NonSerialized] internal bool m_enableCalled;
		[NonSerialized] internal bool m_started;

		// Awake the first time, then OnEnable when enabled.
		internal void Wake()
		{
			if (m_destroyed || !gameObject.activeInHierarchy)
				return;
			if (!m_awoken)
			{
				m_awoken = true;
				Messages.Call(this, "Awake");
				if (m_destroyed || !gameObject.activeInHierarchy)
					return;
			}
			if (enabled && !m_enableCalled)
			{
				m_enableCalled = true;
				Messages.Call(this, "OnEnable");
			}
		}

		internal void Disable()
		{
			if (!m_enableCalled)
				return;
			m_enableCalled = false;
			Messages.Call(this, "OnDisable");
		}

		internal void CallDestroy()
		{
			Engine.StopCoroutines(this);
			Engine.CancelInvokes(this, null);
			if (m_awoken)
				Messages.Call(this, "OnDestroy");
		}

		public Coroutine StartCoroutine(IEnumerator routine) { return Engine.StartCoroutine(this, routine); }
		public void StopCoroutine(Coroutine routine) { Engine.StopCoroutines(this, routine); }
		public void StopAllCoroutines() { Engine.StopCoroutines(this); }

		public void Invoke(string methodName, float time) { Engine.AddInvoke(this, methodName, time, -1f); }
		public void InvokeRepeating(string methodName, float time, float repeatRate) { Engine.AddInvoke(this, methodName, time, repeatRate); }
		public void CancelInvoke() { Engine.CancelInvokes(this, null); }
		public void CancelInvoke(string methodName) { Engine.CancelInvokes(this, methodName); }
		public bool IsInvoking(string methodName) { return Engine.IsInvoking(this, methodName); }
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour m_owner;
		internal IEnumerator m_routine;
		internal object m_wait;
		internal float m_resumeAt;
		internal int m_lastFrame;
		internal bool m_done;
	}

	// Finds and calls message methods by name through reflection (any visibility, base classes included).
	static class Messages
	{
		static readonly Dictionary<(Type, string), MethodInfo[]> s_cache = new Dictionary<(Type, string), MethodInfo[]>();
		const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		// Methods of that name with no or one parameter, the most derived first.
		static MethodInfo[] Find(Type type, string name)
		{
			if (s_cache.TryGetValue((type, name), out MethodInfo[] found))
				return found;
			List<MethodInfo> list = new List<MethodInfo>();
			for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
				foreach (MethodInfo m in t.GetMethods(Flags))
					if (m.Name == name && m.GetParameters().Length <= 1 && !m.IsGenericMethodDefinition)
						list.Add(m);
			found = list.ToArray();
			s_cache[(type, name)] = found;
			return found;
		}

		internal static bool Has(MonoBehaviour mb, string name) { return Find(mb.GetType(), name).Length > 0; }

		static MethodInfo Pick(MethodInfo[] methods, bool withValue)
		{
			foreach (MethodInfo m in methods)
				if ((m.GetParameters().Length == 1) == withValue)
					return m;
			return methods.Length > 0 ? methods[0] : null;
		}

		internal static object Invoke(MonoBehaviour mb, string name, object value, out bool found)
		{
			MethodInfo m = Pick(Find(mb.GetType(), name), value != null);
			found = m != null;
			if (m == null)
				return null;
			object[] args = null;
			if (m.GetParameters().Length == 1)
			{
				ParameterInfo p = m.GetParameters()[0];
				if (value is AnimationEvent e && !p.ParameterType.IsInstanceOfType(e))
					value = p.ParameterType == typeof(string) ? e.stringParameter : p.ParameterType == typeof(float) ? e.floatParameter : p.ParameterType == typeof(int) ? (object)e.intParameter : e.objectReferenceParameter;
				args = new object[] { value ?? (p.ParameterType.IsValueType ? Activator.CreateInstance(p.ParameterType) : null) };
			}
			try
			{
				return m.Invoke(mb, args);
			}
			catch (TargetInvocationException e)
			{
				Engine.ScriptException(e.InnerException ?? e);
			}
			catch (ArgumentException e)
			{
				Engine.ScriptException(e);
			}
			return null;
		}

		// A message from the engine (Awake, Start, Update...). An IEnumerator result runs as a coroutine.
		internal static void Call(MonoBehaviour mb, string name, object value = null)
		{
			object result = Invoke(mb, name, value, out bool found);
			// Any message whose method returns an IEnumerator is started as a coroutine here,
			// Awake and Update included. Unity runs only some messages, such as Start, as
			// coroutines, and does not do so for Awake or Update.
			if (result is IEnumerator routine && mb && mb.gameObject.activeInHierarchy)
				Engine.StartCoroutine(mb, routine);
		}

		// SendMessage: every MonoBehaviour of an active object; true when one had the method.
		internal static bool Send(GameObject go, string name, object value)
		{
			if (go == null || !go.activeInHierarchy)
				return false;
			bool received = false;
			foreach (Component c in go.m_components.ToArray())
				if (c is MonoBehaviour mb && !mb.m_destroyed && Has(mb, name))
				{
					received = true;
					Call(mb, name, value);
				}
			return received;
		}
	}
}
