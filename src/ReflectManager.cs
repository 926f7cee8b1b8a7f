using System.Collections.Generic;
using UnityEngine;

// The bounce of a ball (a circle of world radius) moving from origin along dir off the collider it
// reaches. Every ball of a shot starts on the same path, so results are kept until the next shot
// (Clear).
public static class ReflectManager
{
	public struct ReflectInfo
	{
		public Vector2 reflect;		// new direction, unit length
		public Vector2 normal;		// surface normal at the contact, out of the collider
		public Vector2 centroid;	// centre of the ball at the contact

		public override string ToString()
		{
			return string.Format("reflect:{0} normal:{1} centroid:{2}", reflect, normal, centroid);
		}
	}

	static Dictionary<string, ReflectInfo> cache = new Dictionary<string, ReflectInfo>();

	public static void Clear()
	{
		cache.Clear();
	}

	// A contact at distance 0 (the ball already touches col) keeps centroid == origin, and a ball
	// already moving away from the surface keeps its direction. Without a contact with col the ball
	// turns back from pos.
	public static ReflectInfo GetReflectInfo(float radius, Vector2 origin, Vector2 dir, Collider2D col, Vector3 pos, List<Collider2D> ignore)
	{
		Vector2 d = dir.normalized;
		string key = string.Format("{0},{1},{2},{3},{4},{5}", origin.x, origin.y, d.x, d.y, radius, col.GetInstanceID());
		ReflectInfo info;
		if (cache.TryGetValue(key, out info)) {
			return info;
		}

		info.centroid = pos;
		info.normal = -d;
		float nearest = Mathf.Infinity;
		foreach (RaycastHit2D hit in Physics2D.CircleCastAll(origin, radius, d, Mathf.Infinity, 1 << col.gameObject.layer)) {
			if (hit.collider != col || hit.distance >= nearest) {
				continue;
			}
			nearest = hit.distance;
			if (hit.distance <= 0) {
				info.centroid = origin;
				info.normal = NormalAt(col, origin, hit.normal);
			} else {
				info.centroid = origin + d * hit.distance;
				info.normal = hit.normal;
			}
		}
		info.reflect = Vector2.Dot(d, info.normal) < 0 ? Vector2.Reflect(d, info.normal).normalized : d;
		cache[key] = info;
		return info;
	}

	// The outward normal of col's surface nearest to p (a cast that starts touching has no contact
	// normal of its own). Box, circle and edge colliders, from their live transform in 2D.
	static Vector2 NormalAt(Collider2D col, Vector2 p, Vector2 otherwise)
	{
		Transform t = col.transform;
		float angle = t.eulerAngles.z * Mathf.Deg2Rad;
		Vector2 ax = new Vector2(Mathf.Cos(angle), Mathf.Sin(angle));
		Vector2 ay = new Vector2(-ax.y, ax.x);
		Vector2 scale = t.lossyScale;
		Vector2 pos = t.position;
		Vector2 n = Vector2.zero;

		if (col is CircleCollider2D) {
			Vector2 offset = Vector2.Scale(((CircleCollider2D)col).offset, scale);
			n = p - (pos + ax * offset.x + ay * offset.y);
		} else if (col is BoxCollider2D) {
			BoxCollider2D box = (BoxCollider2D)col;
			Vector2 offset = Vector2.Scale(box.offset, scale);
			Vector2 rel = p - (pos + ax * offset.x + ay * offset.y);
			float lx = Vector2.Dot(rel, ax), ly = Vector2.Dot(rel, ay);
			float hx = Mathf.Abs(box.size.x * scale.x) / 2, hy = Mathf.Abs(box.size.y * scale.y) / 2;
			if (Mathf.Abs(lx) < hx && Mathf.Abs(ly) < hy) {
				// inside: out through the nearest side
				n = (hx - Mathf.Abs(lx) < hy - Mathf.Abs(ly)) ? ax * Mathf.Sign(lx) : ay * Mathf.Sign(ly);
			} else {
				n = rel - ax * Mathf.Clamp(lx, -hx, hx) - ay * Mathf.Clamp(ly, -hy, hy);
			}
		} else if (col is EdgeCollider2D) {
			EdgeCollider2D edge = (EdgeCollider2D)col;
			Vector2[] points = edge.points;
			float best = Mathf.Infinity;
			for (int i = 0; i + 1 < points.Length; i++) {
				Vector2 la = Vector2.Scale(points[i] + edge.offset, scale), lb = Vector2.Scale(points[i + 1] + edge.offset, scale);
				Vector2 a = pos + ax * la.x + ay * la.y;
				Vector2 b = pos + ax * lb.x + ay * lb.y;
				Vector2 ab = b - a;
				float f = ab.sqrMagnitude > 0 ? Mathf.Clamp01(Vector2.Dot(p - a, ab) / ab.sqrMagnitude) : 0;
				Vector2 away = p - (a + ab * f);
				if (away.sqrMagnitude < best) {
					best = away.sqrMagnitude;
					n = away;
				}
			}
		}
		return n.sqrMagnitude > 0 ? n.normalized : otherwise;
	}
}
