// Stand-in for UnityEngine (Unity engine): GameObject — components, active state, tags, Find.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Keeps its Transform first in the component list and registers with EngineHost.Objects on
	/// creation. SetActive and AddComponent hand life cycle calls to EngineHost, and lookups walk
	/// the component list and the Transform children.
	/// </summary>
	public sealed class GameObject : Object
	{
		internal Transform _transform;
		internal readonly List<Component> _comps = new List<Component>(4);
		internal bool _active = true, _asset, _persistent;
		string _tag = "Untagged";
		public int layer;

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) : this(name, typeof(Transform), true) { }
		internal GameObject(string name, Type transformType, bool awake)
		{
			_name = name;
			_transform = (Transform)Activator.CreateInstance(transformType, true);
			_transform._go = this;
			_comps.Add(_transform);
			EngineHost.Objects.Add(this);
			if (awake) EngineHost.TryAwake(_transform);
		}

		public Transform transform { get { return _transform; } }
		public string tag { get { return _tag; } set { _tag = value; } }
		public bool activeSelf { get { return _active; } }
		public bool activeInHierarchy {
			get {
				for (Transform t = _transform; t != null; t = t._parent) if (!t._go._active) return false;
				return true;
			}
		}

		public void SetActive(bool value)
		{
			if (_active == value) return;
			bool was = activeInHierarchy;
			_active = value;
			if (was != activeInHierarchy && !_asset) EngineHost.ActiveChanged(this, !was);
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type type)
		{
			if (typeof(Transform).IsAssignableFrom(type))
				return type.IsInstanceOfType(_transform) ? null : EngineHost.ReplaceTransform(this, type);
			foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
				foreach (Type t in r.types) if (t != null && GetComponent(t) == null) AddComponent(t);
			Component c = (Component)Activator.CreateInstance(type, true);
			c._go = this;
			_comps.Add(c);
			EngineHost.InitSerialized(c);
			EngineHost.TryAwake(c);
			return c;
		}

		public T GetComponent<T>()
		{
			foreach (Component c in _comps) if (c is T) return (T)(object)c;
			return default(T);
		}
		public Component GetComponent(Type type)
		{
			foreach (Component c in _comps) if (type.IsInstanceOfType(c)) return c;
			return null;
		}
		public T[] GetComponents<T>()
		{
			List<T> r = new List<T>();
			foreach (Component c in _comps) if (c is T) r.Add((T)(object)c);
			return r.ToArray();
		}
		// Active objects only, as Unity's overloads without includeInactive.
		public T GetComponentInChildren<T>()
		{
			T[] a = Collect<T>(true);
			return a.Length > 0 ? a[0] : default(T);
		}
		public T[] GetComponentsInChildren<T>() { return Collect<T>(false); }
		public T GetComponentInParent<T>()
		{
			for (Transform t = _transform; t != null; t = t._parent) {
				if (!t._go.activeInHierarchy) continue;
				T c = t._go.GetComponent<T>();
				if (c != null) return c;
			}
			return default(T);
		}

		T[] Collect<T>(bool first)
		{
			List<T> r = new List<T>();
			if (activeInHierarchy) Collect(this, first, r);
			return r.ToArray();
		}
		static void Collect<T>(GameObject g, bool first, List<T> r)
		{
			foreach (Component c in g._comps) if (c is T) { r.Add((T)(object)c); if (first) return; }
			foreach (Transform ch in g._transform._children.ToArray()) {
				if (ch._go._active) Collect(ch._go, first, r);
				if (first && r.Count > 0) return;
			}
		}

		// Active scene objects only; "a/b" walks the hierarchy from an object named "a", "/a/b" from a root.
		public static GameObject Find(string name)
		{
			bool rootOnly = name.StartsWith("/");
			string path = rootOnly ? name.Substring(1) : name;
			int slash = path.IndexOf('/');
			string head = slash < 0 ? path : path.Substring(0, slash);
			foreach (GameObject g in EngineHost.Objects.ToArray()) {
				if (g._destroyed || g._name != head || (rootOnly && g._transform._parent != null) || !g.activeInHierarchy) continue;
				if (slash < 0) return g;
				Transform t = g._transform.Find(path.Substring(slash + 1));
				if (t != null && t._go.activeInHierarchy) return t._go;
			}
			return null;
		}
		/// <summary>
		/// A tag that is not defined gives an empty array here, whereas Unity throws.
		/// </summary>
		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			List<GameObject> r = new List<GameObject>();
			foreach (GameObject g in EngineHost.Objects) if (!g._destroyed && g._tag == tag && g.activeInHierarchy) r.Add(g);
			return r.ToArray();
		}
	}
}
