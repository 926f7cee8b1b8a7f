// Stand-in for UnityEngine.Events (Unity engine): UnityAction delegates and UnityEvent listener lists.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);

	[Serializable]
	public abstract class UnityEventBase
	{
		// A scene's serialized entry (object, method, optional argument); cloned with the object that holds the event.
		[Serializable]
		internal class PersistentCall { public Object target; public string methodName; public object argument; }

		[SerializeField] internal List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();
		[NonSerialized] List<Delegate> m_RuntimeCalls;

		// Stand-in hook for the host: what the editor's OnClick list holds.
		public void AddPersistentCall(Object target, string methodName, object argument = null)
		{
			m_PersistentCalls.Add(new PersistentCall { target = target, methodName = methodName, argument = argument });
		}

		protected void AddCall(Delegate d) { (m_RuntimeCalls ?? (m_RuntimeCalls = new List<Delegate>())).Add(d); }

		protected void InvokeAll(object[] args)
		{
			foreach (var c in (m_PersistentCalls ?? new List<PersistentCall>()).ToArray()) {
				if (c.target == null) continue;
				object[] a = c.argument != null ? new[] { c.argument } : args;
				// Finds a method by name and argument count, in the target's type or a base type,
				// and otherwise one with no parameters; Unity instead binds a persistent call by
				// its parameter types.
				MethodInfo m = FindMethod(c.target.GetType(), c.methodName, a.Length) ?? FindMethod(c.target.GetType(), c.methodName, 0);
				if (m == null) { Debug.LogWarning("UnityEvent: no method " + c.methodName + " on " + c.target.name); continue; }
				Call(() => m.Invoke(c.target, m.GetParameters().Length == 0 ? null : a));
			}
			if (m_RuntimeCalls == null) return;
			foreach (var d in m_RuntimeCalls.ToArray()) Call(() => d.DynamicInvoke(args));
		}

		static void Call(Action a)
		{
			try { a(); } catch (TargetInvocationException e) { ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
		}

		static MethodInfo FindMethod(Type t, string name, int argc)
		{
			for (; t != null; t = t.BaseType)
				foreach (var m in t.GetMethods(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static | BindingFlags.DeclaredOnly))
					if (m.Name == name && m.GetParameters().Length == argc) return m;
			return null;
		}
	}

	[Serializable]
	public class UnityEvent : UnityEventBase
	{
		public void AddListener(UnityAction call) { AddCall(call); }
		public void Invoke() { InvokeAll(new object[0]); }
	}

	[Serializable]
	public class UnityEvent<T0> : UnityEventBase
	{
		public void AddListener(UnityAction<T0> call) { AddCall(call); }
		public void Invoke(T0 arg0) { InvokeAll(new object[] { arg0 }); }
	}
}
