// Stand-in for UnityEngine (Unity engine): Object, Component, Behaviour, MonoBehaviour.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Object differs from Unity's object in this stub only through its behaviour below; the
	/// comparison and lifetime rules match the comment on the equality operator.
	/// </summary>
	public class Object
	{
		static int nextId;
		internal readonly int _id = ++nextId;
		internal string _name;
		internal bool _destroyed;

		public string name {
			get { Component c = this as Component; return c != null ? c._go?._name : _name; }
			set { Component c = this as Component; if (c != null) c._go._name = value; else _name = value; }
		}
		public int GetInstanceID() { return _id; }
		public override int GetHashCode() { return _id; }
		public override bool Equals(object other) { return (other == null || other is Object) && this == (Object)other; }
		public override string ToString() { return name + " (" + GetType().FullName + ")"; }

		// A destroyed object equals null, as in Unity; two live references compare by identity.
		public static bool operator ==(Object a, Object b)
		{
			if ((object)a == null && (object)b == null) return true;
			if ((object)b == null) return a._destroyed;
			if ((object)a == null) return b._destroyed;
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object exists) { return exists != null; }

		public static T Instantiate<T>(T original) where T : Object { return (T)EngineHost.Clone(original, null, null, null); }
		public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)EngineHost.Clone(original, parent, null, null); }
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return (T)EngineHost.Clone(original, null, position, rotation); }

		public static void Destroy(Object obj, float t = 0f) { EngineHost.DestroyLater(obj, t); }
		[Obsolete("use Object.Destroy")]
		public static void DestroyObject(Object obj, float t = 0f) { EngineHost.DestroyLater(obj, t); }

		public static void DontDestroyOnLoad(Object target)
		{
			GameObject g = target as GameObject ?? (target as Component)?._go;
			if (g == null) return;
			if (g._transform._parent != null) { Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects."); return; }
			g._persistent = true;
		}

		public static T FindObjectOfType<T>() where T : Object { Object[] a = Find(typeof(T), true); return a.Length > 0 ? (T)a[0] : null; }
		public static T[] FindObjectsOfType<T>() where T : Object { return Array.ConvertAll(Find(typeof(T), false), o => (T)o); }

		static Object[] Find(Type type, bool first)
		{
			List<Object> r = new List<Object>();
			foreach (GameObject g in EngineHost.Objects) {
				if (g._destroyed || !g.activeInHierarchy) continue;
				if (type.IsInstanceOfType(g)) r.Add(g);
				else foreach (Component c in g._comps) if (type.IsInstanceOfType(c)) r.Add(c);
				if (first && r.Count > 0) break;
			}
			return r.ToArray();
		}
	}

	public class Component : Object
	{
		internal GameObject _go;
		// Life-cycle state kept by EngineHost: Awake done, OnEnable delivered (active and enabled), Start done.
		internal bool _awoken, _on, _started, _startQueued, _queued;
		internal Action _update, _fixedUpdate, _lateUpdate, _onGUI;

		public GameObject gameObject { get { return _go; } }
		public Transform transform { get { return _go?._transform; } }
		public string tag { get { return _go.tag; } set { _go.tag = value; } }

		public T GetComponent<T>() { return _go.GetComponent<T>(); }
		public T GetComponentInChildren<T>() { return _go.GetComponentInChildren<T>(); }
		public T GetComponentInParent<T>() { return _go.GetComponentInParent<T>(); }
	}

	public class Behaviour : Component
	{
		/// <summary>
		/// In Unity this flag is read and written through the public enabled property; here it is
		/// internal only, so scripts cannot switch a component off.
		/// </summary>
		internal bool _enabled = true;
		public bool isActiveAndEnabled { get { return _enabled && _go != null && _go.activeInHierarchy; } }
	}

	public class MonoBehaviour : Behaviour
	{
		public static void print(object message) { Debug.Log(message); }

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			if (routine == null) return null;
			if (_go != null && !_go.activeInHierarchy) {
				Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
				return null;
			}
			Coroutine co = new Coroutine(this, routine);
			EngineHost.coroutines.Add(co);
			EngineHost.Step(co);
			return co;
		}

		public void StopCoroutine(Coroutine routine) { if (routine != null) routine.done = true; }
	}
}
