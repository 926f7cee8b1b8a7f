// Stand-in for UnityEngine (Unity engine): Physics2D queries (circle casts, ray casts) computed against
// the live colliders, layers by name, and the per-frame contact step that sends collision messages.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public struct LayerMask
	{
		static readonly string[] names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "", "BallBouncingLayer", "BallBouncingLayer2" };
		int m_Mask;
		public static implicit operator int(LayerMask m) { return m.m_Mask; }
		public static implicit operator LayerMask(int i) { return new LayerMask { m_Mask = i }; }
		public static int NameToLayer(string name) { return string.IsNullOrEmpty(name) ? -1 : Array.IndexOf(names, name); }
	}

	public struct RaycastHit2D
	{
		public Vector2 centroid { get; set; }
		public Vector2 normal { get; set; }
		public float distance { get; set; }
		public Collider2D collider { get; internal set; }
	}

	public class Collision2D
	{
		public Collider2D collider { get; internal set; }
		public GameObject gameObject { get; internal set; }
	}

	public static class Physics2D
	{
		public const int DefaultRaycastLayers = ~(1 << 2);

		public static RaycastHit2D[] CircleCastAll(Vector2 origin, float radius, Vector2 direction, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			return Cast(origin, radius, direction, distance, layerMask);
		}
		public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			return Cast(origin, 0f, direction, distance, layerMask);
		}
		public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			RaycastHit2D[] h = Cast(origin, 0f, direction, distance, layerMask);
			return h.Length > 0 ? h[0] : new RaycastHit2D();
		}

		// Colliders in the scene that take part: active, enabled, not destroyed, not of zero scale.
		static List<Collider2D> Live()
		{
			List<Collider2D> l = new List<Collider2D>();
			foreach (Collider2D c in Collider2D.live.ToArray())
				if (c != null && c.isActiveAndEnabled && !c.Degenerate) l.Add(c);
			return l;
		}

		// Shapes already overlapping the start give distance 0 with centroid = origin; the rest are swept. Sorted by distance.
		static RaycastHit2D[] Cast(Vector2 o, float r, Vector2 dir, float maxDist, int mask)
		{
			Vector2 d = dir.normalized;
			List<RaycastHit2D> hits = new List<RaycastHit2D>();
			foreach (Collider2D c in Live()) {
				if ((mask & (1 << c.gameObject.layer)) == 0) continue;
				float t, dist = c.Dist(o); Vector2 n;
				if (dist < r || (r == 0f && dist <= 0f)) {
					hits.Add(new RaycastHit2D { collider = c, centroid = o, normal = -d, distance = 0f });
				} else if (d != Vector2.zero && c.Sweep(o, d, r, out t, out n) && t <= maxDist) {
					hits.Add(new RaycastHit2D { collider = c, centroid = o + d * t, normal = n, distance = t });
				}
			}
			return hits.OrderBy(h => h.distance).ToArray();
		}

		// Ball/other contacts of the last step, keyed by the pair's serials.
		static Dictionary<long, Collider2D[]> contacts = new Dictionary<long, Collider2D[]>();

		// Once per frame after FixedUpdate: a collider on a GameObject tagged "ball" against every other collider;
		// Enter when a pair starts to overlap, Exit when it stops (or at once when a side is disabled or destroyed: Gone).
		internal static void Step()
		{
			List<Collider2D> live = Live();
			Dictionary<long, Collider2D[]> old = contacts, now = new Dictionary<long, Collider2D[]>();
			List<Collider2D> balls = live.Where(c => c.gameObject.tag == "ball").ToList();
			var others = live.Where(c => c.gameObject.tag != "ball").Select(c => new { c, box = c.bounds }).ToList();
			foreach (Collider2D b in balls) {
				CircleCollider2D bc = b as CircleCollider2D;
				Bounds bb = b.bounds;
				foreach (var o in others) {
					if (!bb.Intersects(o.box) || o.c.gameObject == b.gameObject) continue;
					if (bc == null || o.c.Dist(bc.Center) < bc.WorldRadius) now[((long)b.serial << 32) | (uint)o.c.serial] = new[] { b, o.c };
				}
			}
			contacts = now;
			foreach (KeyValuePair<long, Collider2D[]> p in old)
				if (!now.ContainsKey(p.Key)) Send(p.Value[0], p.Value[1], "Exit");
			foreach (KeyValuePair<long, Collider2D[]> p in now.ToList())
				if (!old.ContainsKey(p.Key) && contacts.ContainsKey(p.Key)) Send(p.Value[0], p.Value[1], "Enter");
		}

		internal static void Gone(Collider2D c)
		{
			foreach (KeyValuePair<long, Collider2D[]> p in contacts.Where(p => p.Value[0] == (object)c || p.Value[1] == (object)c).ToList()) {
				contacts.Remove(p.Key);
				Send(p.Value[0], p.Value[1], "Exit");
			}
		}

		static void Send(Collider2D a, Collider2D b, string phase)
		{
			GameObject ga = a.gameObject, gb = b.gameObject;
			ComponentMessages.Send(ga, "OnCollision" + phase + "2D", new Collision2D { collider = b, gameObject = gb });
			ComponentMessages.Send(gb, "OnCollision" + phase + "2D", new Collision2D { collider = a, gameObject = ga });
		}
	}

	// Calls a message by name (with arg when it takes one) on every MonoBehaviour of a GameObject, through the core's dispatch.
	static class ComponentMessages
	{
		internal static void Send(GameObject go, string name, object arg)
		{
			if ((object)go == null) return;
			foreach (MonoBehaviour mb in go.GetComponents<MonoBehaviour>()) {
				MethodInfo m = EngineHost.Message(mb.GetType(), name);
				if (m != null) EngineHost.Call(mb, m, arg);
			}
		}
	}
}
