// Stand-in for UnityEngine (Unity engine, UI module): Canvas, CanvasRenderer, RectTransform, TextAnchor — state only, no layout or drawing.
namespace UnityEngine
{
	public enum TextAnchor { UpperLeft, MiddleCenter }

	[RequireComponent(typeof(RectTransform))]
	public sealed class Canvas : Behaviour
	{
		public Camera worldCamera;
		public int sortingOrder;
	}

	public sealed class CanvasRenderer : Component { }

	// Anchors are taken to sit at the parent's centre, so anchoredPosition is the local position's x/y.
	public sealed class RectTransform : Transform
	{
		public Vector2 sizeDelta = new Vector2(100f, 100f);
		public Vector2 pivot = new Vector2(0.5f, 0.5f);

		public Vector2 anchoredPosition {
			get { Vector3 p = localPosition; return new Vector2(p.x, p.y); }
			set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
		}
		public Vector2 offsetMin {
			get { Vector2 a = anchoredPosition; return new Vector2(a.x - sizeDelta.x * pivot.x, a.y - sizeDelta.y * pivot.y); }
		}
		public Vector2 offsetMax {
			get { Vector2 a = anchoredPosition; return new Vector2(a.x + sizeDelta.x * (1f - pivot.x), a.y + sizeDelta.y * (1f - pivot.y)); }
		}
	}
}
