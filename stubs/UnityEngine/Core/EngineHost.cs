// Stand-in for UnityEngine (Unity engine): the player loop — host hooks, message dispatch, life cycle, frames, scenes, Instantiate/Destroy.
#pragma warning disable SYSLIB0050 // Type.IsSerializable / FieldInfo.IsNotSerialized tell [Serializable] / [NonSerialized]
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	/// <summary>
	/// Runs a simulated player loop that the host steps with Frame, RunFrames or RunSeconds instead
	/// of a real clock. Each frame advances time by FrameTime and applies queued mouse and key
	/// input. It then runs fixed steps with physics, then Start, Update, coroutines, LateUpdate and
	/// OnGUI, then pending scene loads and destroys. GameObject creation and AddComponent call
	/// TryAwake, while Instantiate and scene loads defer Awake until the whole tree exists.
	/// Messages are found by reflection and cached per type, and Init clears all state between
	/// runs.
	/// </summary>
	public static class EngineHost
	{
		public static readonly List<string> Log = new List<string>();
		public static bool EchoToConsole = true;
		public static Action<string> SceneBuilder;
		public static SystemLanguage SystemLanguage = SystemLanguage.English;
		public static NetworkReachability InternetReachability = NetworkReachability.NotReachable;
		public static string Version = "1.0";

		internal static string persistentDataPath = "", resourcesPath = "";
		internal static string activeScene = "";
		// Live scene GameObjects (prefabs/assets excluded), in creation order.
		internal static readonly List<GameObject> Objects = new List<GameObject>();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		static readonly List<Component> live = new List<Component>(), toStart = new List<Component>(), deferred = new List<Component>();
		static readonly List<KeyValuePair<Object, double>> toDestroy = new List<KeyValuePair<Object, double>>();
		internal static readonly List<AsyncOperation> loads = new List<AsyncOperation>();
		static int deferDepth;
		static double fixedAcc;
		static readonly Queue<KeyValuePair<Vector3, bool>> mouse = new Queue<KeyValuePair<Vector3, bool>>();
		static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>();
		/// <summary>
		/// Every frame advances time by exactly this step, scaled by timeScale, unlike Unity, where
		/// deltaTime follows the real frame time.
		/// </summary>
		internal const float FrameTime = 1f / 60f;

		public static void Init(string persistentDataPath, string resourcesPath)
		{
			EngineHost.persistentDataPath = persistentDataPath;
			EngineHost.resourcesPath = resourcesPath;
			Directory.CreateDirectory(persistentDataPath);
			Objects.Clear(); coroutines.Clear(); live.Clear(); toStart.Clear(); deferred.Clear();
			toDestroy.Clear(); loads.Clear(); mouse.Clear(); keys.Clear();
			lock (Log) Log.Clear();
			deferDepth = 0; fixedAcc = 0; activeScene = "";
			Time.Reset();
			Input.Reset();
			Resources.Reset();
			SystemInfo.id = null;
		}

		public static void RegisterResource(string path, Object obj) { Resources.registered[path] = obj; }

		internal static void Append(string line)
		{
			lock (Log) Log.Add(line);
			if (EchoToConsole) Console.WriteLine(line);
		}

		/// <summary>
		/// Unlike Unity, which calls these methods by itself, they run only when the host calls
		/// this, and methods marked with any other load type are skipped.
		/// </summary>
		public static void RunBeforeSceneLoad(params Assembly[] assemblies)
		{
			foreach (Assembly a in assemblies)
				foreach (Type t in a.GetTypes())
					foreach (MethodInfo m in t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
						RuntimeInitializeOnLoadMethodAttribute at = m.GetCustomAttribute<RuntimeInitializeOnLoadMethodAttribute>();
						if (at == null || at.loadType != RuntimeInitializeLoadType.BeforeSceneLoad) continue;
						try { m.Invoke(null, null); } catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
					}
		}

		// An asset-like object: never awakened, updated or found; Instantiate makes live clones of it.
		public static GameObject CreatePrefab(string name)
		{
			GameObject g = new GameObject(name, typeof(Transform), false);
			MakeAsset(g);
			return g;
		}

		public static void LoadFirstScene(string name) { LoadNow(name, LoadSceneMode.Single); }
		// Unity's active scene while the BeforeSceneLoad methods run is the first scene.
		public static void SetFirstScene(string name) { activeScene = name; }
		// The mouse button the host's SetMouse presses (0 left, 1 right).
		public static int MouseButton { get { return Input._which; } set { Input._which = value; } }

		public static void SetMouse(Vector3 screenPos, bool buttonDown) { mouse.Enqueue(new KeyValuePair<Vector3, bool>(screenPos, buttonDown)); }
		public static void PressKey(KeyCode key) { keys.Add(key); }

		// OnApplicationPause(paused) to every active component that has it.
		public static void ApplicationPause(bool paused)
		{
			foreach (GameObject g in Objects.ToArray())
				if (!g._destroyed && g.activeInHierarchy)
					foreach (Component c in g._comps.ToArray()) Call(c, Message(c.GetType(), "OnApplicationPause"), paused);
		}

		public static void RunFrames(int n) { for (int i = 0; i < n; i++) Frame(); }
		public static void RunSeconds(float s) { RunFrames((int)Math.Ceiling(s / FrameTime - 1e-4)); }

		public static void Frame()
		{
			Time.frameCount++;
			Time._unscaled += FrameTime;
			Time._dt = FrameTime * Time.timeScale;
			Time._time += Time._dt;
			if (mouse.Count > 0) { KeyValuePair<Vector3, bool> m = mouse.Dequeue(); Input.SetMouse(m.Key, m.Value); }
			else Input.SetMouse(Input._mouse, Input._button);
			Input._keys.Clear(); Input._keys.UnionWith(keys); keys.Clear();

			fixedAcc += Time._dt;
			while (fixedAcc >= Time.fixedDeltaTime - 1e-7) {
				fixedAcc -= Time.fixedDeltaTime;
				Time._fixedTime += Time.fixedDeltaTime;
				Time._inFixed = true;
				FlushStart();
				Each(c => c._fixedUpdate);
				Physics2D.Step();
				Resume(Phase.Fixed);
				Time._inFixed = false;
			}
			FlushStart();
			Each(c => c._update);
			Resume(Phase.Update);
			Each(c => c._lateUpdate);
			// OnGUI runs once per frame here, while Unity can call it several times a frame, once
			// per GUI event.
			Each(c => c._onGUI);
			SceneLoads();
			Destroys();
			live.RemoveAll(c => c._destroyed);
			coroutines.RemoveAll(c => c.done);
		}

		static void Each(Func<Component, Action> pick)
		{
			int n = live.Count;
			for (int i = 0; i < n; i++) {
				Component c = live[i];
				if (!c._on || !c._started || c._destroyed) continue;
				Action a = pick(c);
				if (a == null) continue;
				try { a(); } catch (Exception e) { Debug.LogException(e); }
			}
		}

		static void FlushStart()
		{
			while (toStart.Count > 0) {
				Component[] a = toStart.ToArray();
				toStart.Clear();
				foreach (Component c in a) {
					c._startQueued = false;
					if (c._destroyed || !c._on || c._started) continue;
					c._started = true;
					// The return value is dropped, so an IEnumerator Start never runs its body,
					// unlike Unity, which starts it as a coroutine.
					Call(c, Msgs(c.GetType()).Start);
				}
			}
		}

		// ---- messages ----

		internal sealed class TypeMsgs { public MethodInfo Awake, OnEnable, OnDisable, Start, Update, LateUpdate, FixedUpdate, OnDestroy, OnGUI; public bool Ticks; }
		static readonly Dictionary<Type, TypeMsgs> msgCache = new Dictionary<Type, TypeMsgs>();
		static readonly Dictionary<KeyValuePair<Type, string>, MethodInfo> anyCache = new Dictionary<KeyValuePair<Type, string>, MethodInfo>();

		// The most derived declaration by that name (private ones of base classes included), taking 0 or 1 argument.
		static MethodInfo FindMethod(Type t, string name, int maxArgs)
		{
			for (Type k = t; k != null && k != typeof(Component) && k != typeof(Object); k = k.BaseType)
				foreach (MethodInfo m in k.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length <= maxArgs) return m;
			return null;
		}
		internal static TypeMsgs Msgs(Type t)
		{
			TypeMsgs r;
			if (msgCache.TryGetValue(t, out r)) return r;
			r = new TypeMsgs {
				Awake = FindMethod(t, "Awake", 0), OnEnable = FindMethod(t, "OnEnable", 0), OnDisable = FindMethod(t, "OnDisable", 0),
				Start = FindMethod(t, "Start", 0), Update = FindMethod(t, "Update", 0), LateUpdate = FindMethod(t, "LateUpdate", 0),
				FixedUpdate = FindMethod(t, "FixedUpdate", 0), OnDestroy = FindMethod(t, "OnDestroy", 0), OnGUI = FindMethod(t, "OnGUI", 0)
			};
			r.Ticks = r.Update != null || r.FixedUpdate != null || r.LateUpdate != null || r.OnGUI != null;
			msgCache[t] = r;
			return r;
		}
		internal static MethodInfo Message(Type t, string name)
		{
			KeyValuePair<Type, string> k = new KeyValuePair<Type, string>(t, name);
			MethodInfo m;
			if (!anyCache.TryGetValue(k, out m)) anyCache[k] = m = FindMethod(t, name, 1);
			return m;
		}
		internal static void Call(Component c, MethodInfo m, object arg = null)
		{
			if (m == null) return;
			try { m.Invoke(c, m.GetParameters().Length == 0 ? null : new[] { arg }); }
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
			catch (ArgumentException e) { Debug.LogException(e); }
		}
		static Action Bind(Component c, MethodInfo m)
		{
			if (m == null) return null;
			if (m.ReturnType == typeof(void)) return (Action)Delegate.CreateDelegate(typeof(Action), c, m);
			return () => m.Invoke(c, null);
		}

		// ---- life cycle ----

		internal static void TryAwake(Component c)
		{
			if (c._awoken || c._destroyed || c._go._asset || !c._go.activeInHierarchy) return;
			// During a scene build or Instantiate, every Awake waits until the outermost EndDefer,
			// including one for a component added by AddComponent in that time; Unity's
			// AddComponent awakes the component at once.
			if (deferDepth > 0) { if (!c._queued) { c._queued = true; deferred.Add(c); } return; }
			c._awoken = true;
			TypeMsgs ms = Msgs(c.GetType());
			if (ms.Ticks) {
				c._update = Bind(c, ms.Update); c._fixedUpdate = Bind(c, ms.FixedUpdate);
				c._lateUpdate = Bind(c, ms.LateUpdate); c._onGUI = Bind(c, ms.OnGUI);
				live.Add(c);
			}
			Call(c, ms.Awake);
			if (!c._destroyed && IsEnabled(c) && c._go.activeInHierarchy) Enable(c);
		}
		static bool IsEnabled(Component c) { Behaviour b = c as Behaviour; return b == null || b._enabled; }
		static void Enable(Component c)
		{
			if (c._on) return;
			c._on = true;
			TypeMsgs ms = Msgs(c.GetType());
			if (!c._started && !c._startQueued && (ms.Start != null || ms.Ticks)) { c._startQueued = true; toStart.Add(c); }
			Call(c, ms.OnEnable);
		}
		static void Disable(Component c)
		{
			if (!c._on) return;
			c._on = false;
			Call(c, Msgs(c.GetType()).OnDisable);
		}
		// go's activeInHierarchy became `on`: Awake/OnEnable or OnDisable down the tree (coroutines stop when deactivated).
		internal static void ActiveChanged(GameObject g, bool on)
		{
			foreach (Component c in g._comps.ToArray()) {
				if (c._destroyed) continue;
				if (on) { if (!c._awoken) TryAwake(c); else if (IsEnabled(c)) Enable(c); }
				else { Disable(c); if (c is MonoBehaviour) StopCoroutines((MonoBehaviour)c); }
			}
			foreach (Transform t in g._transform._children.ToArray()) if (t._go._active) ActiveChanged(t._go, on);
		}
		internal static void StopCoroutines(MonoBehaviour mb) { foreach (Coroutine co in coroutines) if (co.owner == (object)mb) co.done = true; }

		static void BeginDefer() { deferDepth++; }
		static void EndDefer()
		{
			if (--deferDepth > 0) return;
			while (deferred.Count > 0) {
				Component[] a = deferred.ToArray();
				deferred.Clear();
				foreach (Component c in a) { c._queued = false; TryAwake(c); }
			}
		}

		internal static void MakeAsset(GameObject g)
		{
			g._asset = true;
			Objects.Remove(g);
			foreach (Component c in g._comps) c._on = false;
			foreach (Transform t in g._transform._children) MakeAsset(t._go);
		}

		// AddComponent<RectTransform>() replaces the Transform in place, keeping the hierarchy.
		internal static Transform ReplaceTransform(GameObject g, Type type)
		{
			Transform old = g._transform, t = (Transform)Activator.CreateInstance(type, true);
			t._go = g; t._parent = old._parent; t._lp = old._lp; t._lr = old._lr; t._ls = old._ls;
			t._awoken = old._awoken; t._on = old._on; t._started = old._started;
			t._children.AddRange(old._children);
			foreach (Transform c in t._children) c._parent = t;
			if (old._parent != null) old._parent._children[old._parent._children.IndexOf(old)] = t;
			g._comps[0] = t;
			g._transform = t;
			old._destroyed = true;
			return t;
		}

		// ---- destroy ----

		internal static void DestroyLater(Object o, float t)
		{
			if ((object)o == null || o._destroyed) return;
			toDestroy.Add(new KeyValuePair<Object, double>(o, Time._time + t));
		}
		static void Destroys()
		{
			bool any = true;
			while (any) {
				any = false;
				foreach (KeyValuePair<Object, double> p in toDestroy.ToArray()) {
					if (p.Value > Time._time + 1e-9) continue;
					toDestroy.Remove(p);
					DestroyNow(p.Key);
					any = true;
				}
			}
		}
		internal static void DestroyNow(Object o)
		{
			if ((object)o == null || o._destroyed) return;
			GameObject g = o as GameObject;
			Component c = o as Component;
			if (g != null) {
				if (!g._asset && g.activeInHierarchy) ActiveChanged(g, false);
				Kill(g);
				if (g._transform._parent != null) g._transform._parent._children.Remove(g._transform);
				Objects.RemoveAll(x => x._destroyed);
			} else if (c is Transform) {
				Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
			} else if (c != null) {
				Disable(c);
				if (c is MonoBehaviour) StopCoroutines((MonoBehaviour)c);
				if (c._awoken) Call(c, Msgs(c.GetType()).OnDestroy);
				c._go._comps.Remove(c);
				c._destroyed = true;
			} else o._destroyed = true;
		}
		static void Kill(GameObject g)
		{
			foreach (Component c in g._comps.ToArray()) {
				if (c is MonoBehaviour) StopCoroutines((MonoBehaviour)c);
				if (c._awoken) Call(c, Msgs(c.GetType()).OnDestroy);
				c._destroyed = true;
			}
			g._destroyed = true;
			foreach (Transform t in g._transform._children.ToArray()) Kill(t._go);
		}

		// ---- scenes ----

		internal static void LoadNow(string name, LoadSceneMode mode)
		{
			if (mode == LoadSceneMode.Single)
				foreach (GameObject g in Objects.ToArray())
					if (!g._destroyed && g._transform._parent == null && !g._persistent) DestroyNow(g);
			activeScene = name;
			BeginDefer();
			// Scene content comes only from the host's SceneBuilder callback, with no scene files;
			// with none set, a Single load only destroys the old roots and sets activeScene.
			try { if (SceneBuilder != null) SceneBuilder(name); }
			catch (Exception e) { Debug.LogException(e); }
			finally { EndDefer(); }
		}
		static void SceneLoads()
		{
			foreach (AsyncOperation op in loads.ToArray()) {
				if (op._sync || (op.progress >= 0.9f && op.allowSceneActivation)) {
					loads.Remove(op);
					LoadNow(op._scene, op._mode);
					op.Finish();
				} else if (op.progress < 0.9f) op.progress = 0.9f;
			}
		}

		// ---- coroutines ----

		enum Phase { Fixed, Update }
		static void Resume(Phase phase)
		{
			foreach (Coroutine co in coroutines.ToArray()) {
				if (co.done) continue;
				if ((object)co.owner != null && co.owner._destroyed) { co.done = true; continue; }
				object w = co.wait;
				bool ready;
				if (w is WaitForFixedUpdate) ready = phase == Phase.Fixed;
				else if (phase != Phase.Update || co.frame > Time.frameCount) ready = false;
				else if (w is WaitForSeconds) ready = Time._time + 1e-9 >= co.until;
				else if (w is AsyncOperation) ready = ((AsyncOperation)w).isDone;
				else if (w is Coroutine) ready = ((Coroutine)w).done;
				else ready = true;
				if (ready) Step(co);
			}
		}
		// Runs the coroutine to its next yield; a yielded IEnumerator (WWW and other CustomYieldInstructions too) runs nested at once.
		internal static void Step(Coroutine co)
		{
			try {
				while (!co.done) {
					IEnumerator e = co.stack.Peek();
					if (!e.MoveNext()) {
						co.stack.Pop();
						if (co.stack.Count == 0) co.done = true;
						continue;
					}
					object y = e.Current;
					if (y is IEnumerator) { co.stack.Push((IEnumerator)y); continue; }
					co.wait = y;
					co.frame = Time.frameCount + 1;
					if (y is WaitForSeconds) co.until = Time._time + ((WaitForSeconds)y).seconds;
					return;
				}
			} catch (Exception ex) {
				co.done = true;
				Debug.LogException(ex);
			}
		}

		// ---- Instantiate ----

		internal static Object Clone(Object original, Transform parent, Vector3? pos, Quaternion? rot)
		{
			if ((object)original == null || original._destroyed) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject src = original as GameObject ?? ((Component)original)._go;
			Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			List<Component> order = new List<Component>();
			BeginDefer();
			try {
				GameObject root = CloneTree(src, map, order);
				root._name = src._name + "(Clone)";
				Transform rt = root._transform;
				Vector3 wp = src._transform.position;
				Quaternion wr = src._transform.rotation;
				if (parent != null) {
					rt._parent = parent;
					parent._children.Add(rt);
					if (parent._go._asset) MakeAsset(root);
				}
				if (pos.HasValue) { rt.position = pos.Value; rt.rotation = rot.Value; }
				else if (parent == null) { rt.position = wp; rt.rotation = wr; }
				foreach (KeyValuePair<Object, Object> p in map) if (p.Key is Component) CopyFields(p.Key, p.Value, map);
				foreach (Component c in order) TryAwake(c);
			} finally { EndDefer(); }
			return map[original];
		}
		static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map, List<Component> order)
		{
			GameObject g = new GameObject(src._name, src._transform.GetType(), false);
			g._active = src._active; g.tag = src.tag; g.layer = src.layer;
			Transform st = src._transform, t = g._transform;
			t._lp = st._lp; t._lr = st._lr; t._ls = st._ls;
			map[src] = g; map[st] = t;
			order.Add(t);
			foreach (Component c in src._comps) {
				if (c is Transform) continue;
				Component n = (Component)Activator.CreateInstance(c.GetType(), true);
				n._go = g;
				g._comps.Add(n);
				map[c] = n;
				order.Add(n);
			}
			foreach (Transform ch in st._children) {
				GameObject cg = CloneTree(ch._go, map, order);
				cg._transform._parent = t;
				t._children.Add(cg._transform);
			}
			return g;
		}

		// ---- serialized fields (what Instantiate copies) ----

		static readonly Assembly stubs = typeof(Object).Assembly;
		static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();

		// Game types: Unity's serialized fields (public or [SerializeField], serializable type). Engine stand-ins: all their
		// own state (as native components keep theirs) but readonly, [NonSerialized] and delegate fields.
		static FieldInfo[] Fields(Type t)
		{
			FieldInfo[] r;
			if (fieldCache.TryGetValue(t, out r)) return r;
			List<FieldInfo> l = new List<FieldInfo>();
			for (Type k = t; k != null && k != typeof(object) && k != typeof(Object) && k != typeof(Component) && k != typeof(Behaviour)
					&& k != typeof(MonoBehaviour) && k != typeof(Transform); k = k.BaseType)
				foreach (FieldInfo f in k.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (k.Assembly == stubs ? !f.IsInitOnly && !f.IsNotSerialized && !typeof(Delegate).IsAssignableFrom(f.FieldType) : Serialized(f)) l.Add(f);
			return fieldCache[t] = l.ToArray();
		}
		static bool Serialized(FieldInfo f)
		{
			return !f.IsInitOnly && !f.IsNotSerialized && (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && SerializableType(f.FieldType);
		}
		static bool SerializableType(Type t)
		{
			if (t.IsArray) return t.GetArrayRank() == 1 && SerializableElement(t.GetElementType());
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return SerializableElement(t.GetGenericArguments()[0]);
			return SerializableElement(t);
		}
		static bool SerializableElement(Type t)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
			if (t.Assembly == stubs) return !t.IsAbstract && !t.IsInterface && !typeof(Delegate).IsAssignableFrom(t);
			return t.IsSerializable && !t.IsGenericType && !t.IsAbstract && !typeof(Delegate).IsAssignableFrom(t)
				&& (t.Namespace == null || !t.Namespace.StartsWith("System"));
		}

		static void CopyFields(object from, object to, Dictionary<Object, Object> map, int depth = 0)
		{
			if (from is Behaviour) ((Behaviour)to)._enabled = ((Behaviour)from)._enabled;
			foreach (FieldInfo f in Fields(from.GetType())) f.SetValue(to, CopyValue(f.GetValue(from), map, depth));
		}
		static object CopyValue(object v, Dictionary<Object, Object> map, int depth)
		{
			if (v == null || v is string || v is Delegate) return v;
			Object o = v as Object;
			if ((object)o != null) { Object r; return map.TryGetValue(o, out r) ? r : o; }
			Type t = v.GetType();
			// A struct is returned boxed as it is, so reference fields inside it stay shared with
			// the original, unlike Unity, which copies them deeply when it clones.
			if (t.IsValueType) return v;
			Array a = v as Array;
			if (a != null) {
				Type et = t.GetElementType();
				if (et.IsValueType || et == typeof(string)) return a.Clone();
				Array n = Array.CreateInstance(et, a.Length);
				for (int i = 0; i < a.Length; i++) n.SetValue(CopyValue(a.GetValue(i), map, depth), i);
				return n;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) {
				IList n = (IList)Activator.CreateInstance(t);
				if (!typeof(Delegate).IsAssignableFrom(t.GetGenericArguments()[0]))
					foreach (object x in (IList)v) n.Add(CopyValue(x, map, depth));
				return n;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(Dictionary<,>)) {
				IDictionary n = (IDictionary)Activator.CreateInstance(t);
				foreach (DictionaryEntry e in (IDictionary)v) n[e.Key] = CopyValue(e.Value, map, depth);
				return n;
			}
			if (depth > 8 || !SerializableElement(t) || (t.Assembly != stubs && !t.IsSerializable)) return v;
			object c = New(t);
			CopyFields(v, c, map, depth + 1);
			return c;
		}
		static object New(Type t)
		{
			return t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
				? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t);
		}

		// Unity gives serialized strings, arrays, lists and serializable classes of a new component non-null values.
		internal static void InitSerialized(object o, int depth = 0)
		{
			Type t = o.GetType();
			if (t.Assembly == stubs || depth > 8) return;
			foreach (FieldInfo f in Fields(t)) {
				if (f.GetValue(o) != null) continue;
				Type ft = f.FieldType;
				if (ft == typeof(string)) f.SetValue(o, "");
				else if (ft.IsArray) f.SetValue(o, Array.CreateInstance(ft.GetElementType(), 0));
				else if (ft.IsGenericType) f.SetValue(o, Activator.CreateInstance(ft));
				else if (!typeof(Object).IsAssignableFrom(ft) && !ft.IsValueType) { object n = New(ft); InitSerialized(n, depth + 1); f.SetValue(o, n); }
			}
		}
	}
}
