// Stand-in for UnityEngine (Unity engine): 2D colliders (box, circle, edge) with world geometry
// taken from the live transform (position, z rotation, lossyScale x/y).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public abstract class Collider2D : Behaviour
	{
		internal static readonly List<Collider2D> live = new List<Collider2D>();
		static int serials;
		internal readonly int serial = ++serials;

		[SerializeField] Vector2 m_Offset;
		public Vector2 offset { get { return m_Offset; } set { m_Offset = value; } }

		void OnEnable() { if (!live.Contains(this)) live.Add(this); }
		void OnDisable() { live.Remove(this); Physics2D.Gone(this); }
		void OnDestroy() { live.Remove(this); Physics2D.Gone(this); }

		// World frame: centre of the local origin, rotation, and scale (x, y).
		internal Vector2 Pos { get { return transform.position; } }
		internal Quaternion Rot { get { return transform.rotation; } }
		internal Vector2 Scale { get { return transform.lossyScale; } }
		internal float MaxScale { get { Vector2 s = Scale; return Math.Max(Math.Abs(s.x), Math.Abs(s.y)); } }
		internal Vector2 ToWorld(Vector2 local) { return Pos + (Vector2)(Rot * (Vector3)Vector2.Scale(local, Scale)); }
		internal bool Degenerate { get { Vector2 s = Scale; return Math.Abs(s.x) < 1e-6f || Math.Abs(s.y) < 1e-6f; } }

		// Distance from p to the surface (<= 0 inside).
		internal abstract float Dist(Vector2 p);
		// Sweeps a circle of radius r from o along unit d; true with travel t and the surface normal there.
		internal abstract bool Sweep(Vector2 o, Vector2 d, float r, out float t, out Vector2 n);
		public abstract Bounds bounds { get; }
	}

	public class BoxCollider2D : Collider2D
	{
		[SerializeField] Vector2 m_Size = Vector2.one;
		[SerializeField] float m_EdgeRadius;
		public Vector2 size { get { return m_Size; } set { m_Size = value; } }
		public float edgeRadius { get { return m_EdgeRadius; } set { m_EdgeRadius = value; } }

		Vector2 Half { get { Vector2 s = Scale; return new Vector2(Math.Abs(m_Size.x * s.x), Math.Abs(m_Size.y * s.y)) * 0.5f; } }
		float Er { get { return m_EdgeRadius * MaxScale; } }
		Vector2 Center { get { return ToWorld(offset); } }
		Vector2 Local(Vector2 p) { return Quaternion.Inverse(Rot) * (Vector3)(p - Center); }

		internal override float Dist(Vector2 p)
		{
			Vector2 q = Local(p), h = Half;
			float dx = Math.Abs(q.x) - h.x, dy = Math.Abs(q.y) - h.y;
			float outside = new Vector2(Math.Max(dx, 0), Math.Max(dy, 0)).magnitude;
			return outside + Math.Min(Math.Max(dx, dy), 0f) - Er;
		}
		internal override bool Sweep(Vector2 o, Vector2 d, float r, out float t, out Vector2 n)
		{
			bool hit = Geometry2D.SweepBox(Local(o), Quaternion.Inverse(Rot) * (Vector3)d, Half, r + Er, out t, out n);
			n = Rot * (Vector3)n;
			return hit;
		}
		public override Bounds bounds
		{
			get {
				Vector2 h = Half; float e = Er;
				Vector3 ax = Rot * new Vector3(h.x, 0, 0), ay = Rot * new Vector3(0, h.y, 0);
				Vector3 ext = new Vector3(Math.Abs(ax.x) + Math.Abs(ay.x) + e, Math.Abs(ax.y) + Math.Abs(ay.y) + e, 0);
				return new Bounds(Center, ext * 2f);
			}
		}
	}

	public class CircleCollider2D : Collider2D
	{
		[SerializeField] float m_Radius = 0.5f;
		public float radius { get { return m_Radius; } set { m_Radius = value; } }
		internal float WorldRadius { get { return m_Radius * MaxScale; } }
		internal Vector2 Center { get { return ToWorld(offset); } }

		internal override float Dist(Vector2 p) { return (p - Center).magnitude - WorldRadius; }
		internal override bool Sweep(Vector2 o, Vector2 d, float r, out float t, out Vector2 n)
		{
			Vector2 c = Center;
			bool hit = Geometry2D.RayCircle(o, d, c, r + WorldRadius, out t);
			n = hit ? (o + d * t - c).normalized : Vector2.zero;
			return hit;
		}
		public override Bounds bounds { get { float w = WorldRadius * 2f; return new Bounds(Center, new Vector3(w, w, 0)); } }
	}

	public class EdgeCollider2D : Collider2D
	{
		[SerializeField] Vector2[] m_Points = { new Vector2(-0.5f, 0), new Vector2(0.5f, 0) };
		public Vector2[] points { get { return (Vector2[])m_Points.Clone(); } set { m_Points = (Vector2[])value.Clone(); } }

		Vector2[] World()
		{
			Vector2[] w = new Vector2[m_Points.Length];
			for (int i = 0; i < w.Length; i++) w[i] = ToWorld(m_Points[i] + offset);
			return w;
		}
		internal override float Dist(Vector2 p)
		{
			Vector2[] w = World(); float best = float.PositiveInfinity;
			for (int i = 0; i + 1 < w.Length; i++) best = Math.Min(best, (p - Geometry2D.Closest(p, w[i], w[i + 1])).magnitude);
			return best;
		}
		internal override bool Sweep(Vector2 o, Vector2 d, float r, out float t, out Vector2 n)
		{
			// Unity's EdgeCollider2D has an edgeRadius that thickens the edge; this stub has none,
			// so the swept radius r alone grows each segment.
			Vector2[] w = World(); float R = r;
			t = float.PositiveInfinity; n = Vector2.zero;
			for (int i = 0; i + 1 < w.Length; i++) {
				float ti; Vector2 ni;
				if (Geometry2D.SweepSegment(o, d, w[i], w[i + 1], R, out ti, out ni) && ti < t) { t = ti; n = ni; }
			}
			if (float.IsPositiveInfinity(t)) { t = 0; return false; }
			return true;
		}
		public override Bounds bounds
		{
			get {
				Vector2[] w = World();
				Bounds b = new Bounds(w.Length > 0 ? w[0] : Pos, Vector3.zero);
				foreach (Vector2 p in w) b.Encapsulate(p);
				return b;
			}
		}
	}

	// Plane geometry for the casts: a circle of radius R swept along a ray is a ray against the shape grown by R.
	static class Geometry2D
	{
		internal static bool RayCircle(Vector2 o, Vector2 d, Vector2 c, float R, out float t)
		{
			Vector2 m = o - c; t = 0;
			float b = Vector2.Dot(m, d), cc = m.sqrMagnitude - R * R;
			if (cc > 0 && b > 0) return false;
			float disc = b * b - cc;
			if (disc < 0) return false;
			t = Math.Max(0f, -b - (float)Math.Sqrt(disc));
			return true;
		}
		// Ray against segment a-b (any side); t along the ray.
		internal static bool RaySeg(Vector2 o, Vector2 d, Vector2 a, Vector2 b, out float t)
		{
			Vector2 e = b - a; t = 0;
			float den = d.x * e.y - d.y * e.x;
			if (Math.Abs(den) < 1e-12f) return false;
			Vector2 ao = a - o;
			t = (ao.x * e.y - ao.y * e.x) / den;
			float s = (ao.x * d.y - ao.y * d.x) / den;
			return t >= 0 && s >= -1e-6f && s <= 1 + 1e-6f;
		}
		internal static Vector2 Closest(Vector2 p, Vector2 a, Vector2 b)
		{
			Vector2 e = b - a; float l = e.sqrMagnitude;
			return l < 1e-12f ? a : a + e * Mathf.Clamp01(Vector2.Dot(p - a, e) / l);
		}
		// Ray against a capsule (segment a-b grown by R), entered from outside.
		internal static bool SweepSegment(Vector2 o, Vector2 d, Vector2 a, Vector2 b, float R, out float t, out Vector2 n)
		{
			t = float.PositiveInfinity; n = Vector2.zero;
			Vector2 e = b - a, side = e.sqrMagnitude > 1e-12f ? Vector2.Perpendicular(e).normalized : Vector2.zero;
			for (int k = 0; k < 2 && side != Vector2.zero; k++) {
				Vector2 sn = k == 0 ? side : -side; float ti;
				if (Vector2.Dot(d, sn) < 0 && RaySeg(o, d, a + sn * R, b + sn * R, out ti) && ti < t) { t = ti; n = sn; }
			}
			if (R > 0) foreach (Vector2 c in new[] { a, b }) {
				float ti;
				if (RayCircle(o, d, c, R, out ti) && ti < t) { t = ti; n = (o + d * ti - c).normalized; }
			}
			return !float.IsPositiveInfinity(t);
		}
		// Ray (box frame) against the box of half size h grown by R.
		internal static bool SweepBox(Vector2 o, Vector2 d, Vector2 h, float R, out float t, out Vector2 n)
		{
			t = float.PositiveInfinity; n = Vector2.zero;
			Vector2[] c = { new Vector2(-h.x, -h.y), new Vector2(h.x, -h.y), new Vector2(h.x, h.y), new Vector2(-h.x, h.y) };
			Vector2[] fn = { Vector2.down, Vector2.right, Vector2.up, Vector2.left };
			for (int i = 0; i < 4; i++) {
				Vector2 a = c[i], b = c[(i + 1) % 4]; float ti;
				if (Vector2.Dot(d, fn[i]) < 0 && RaySeg(o, d, a + fn[i] * R, b + fn[i] * R, out ti) && ti < t) { t = ti; n = fn[i]; }
				if (R > 0 && RayCircle(o, d, a, R, out ti) && ti < t) { t = ti; n = (o + d * ti - a).normalized; }
			}
			if (float.IsPositiveInfinity(t)) { t = 0; return false; }
			return true;
		}
	}
}
