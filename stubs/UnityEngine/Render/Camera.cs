// Stand-in for UnityEngine (Unity engine): orthographic Camera looking along +z, over Screen.width x Screen.height pixels.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		static readonly List<Camera> live = new List<Camera>();
		[SerializeField] float m_OrthographicSize = 5f;
		[SerializeField] bool m_Orthographic = true;
		public float orthographicSize { get { return m_OrthographicSize; } set { m_OrthographicSize = value; } }
		public bool orthographic { get { return m_Orthographic; } set { m_Orthographic = value; } }
		public float aspect { get { return (float)Screen.width / Screen.height; } }

		// The enabled camera tagged MainCamera, else one named "Main Camera".
		public static Camera main
		{
			// Unity's Camera.main looks only at the MainCamera tag and gives null without one; the
			// fallback to the name is this stub's own.
			get {
				Camera named = null;
				foreach (Camera c in live) {
					if (c == null || !c.isActiveAndEnabled) continue;
					if (c.gameObject.tag == "MainCamera") return c;
					if (named == null && c.gameObject.name == "Main Camera") named = c;
				}
				return named;
			}
		}
		void OnEnable() { if (!live.Contains(this)) live.Add(this); }
		void OnDisable() { live.Remove(this); }

		public Vector3 ScreenToWorldPoint(Vector3 p)
		{
			Vector3 c = transform.position; float h = m_OrthographicSize;
			// This is always an orthographic mapping that ignores the camera's rotation, even when
			// orthographic is false, unlike Unity, which uses the perspective frustum and the full
			// camera transform.
			return new Vector3(c.x + (p.x / Screen.width - 0.5f) * 2f * h * aspect, c.y + (p.y / Screen.height - 0.5f) * 2f * h, c.z + p.z);
		}
		public Vector3 WorldToScreenPoint(Vector3 p)
		{
			Vector3 c = transform.position; float h = m_OrthographicSize;
			return new Vector3(((p.x - c.x) / (2f * h * aspect) + 0.5f) * Screen.width, ((p.y - c.y) / (2f * h) + 0.5f) * Screen.height, p.z - c.z);
		}
		public Vector3 ScreenToViewportPoint(Vector3 p) { return new Vector3(p.x / Screen.width, p.y / Screen.height, p.z); }
	}
}
