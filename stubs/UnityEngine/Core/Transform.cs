// Stand-in for UnityEngine (Unity engine): Transform — hierarchy with sibling order, local/world position, rotation, scale.
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Unity's Space also has World; with only Self here, Translate always rotates the offset by
	/// the transform's rotation.
	/// </summary>
	public enum Space { Self }

	public class Transform : Component
	{
		internal Transform _parent;
		internal readonly List<Transform> _children = new List<Transform>();
		internal Vector3 _lp;
		internal Quaternion _lr = Quaternion.identity;
		internal Vector3 _ls = Vector3.one;

		protected internal Transform() { }

		public Vector3 localPosition { get { return _lp; } set { _lp = value; } }
		public Vector3 localScale { get { return _ls; } set { _ls = value; } }
		public Vector3 position {
			get { return _parent == null ? _lp : _parent.TransformPoint(_lp); }
			set { _lp = _parent == null ? value : _parent.InverseTransformPoint(value); }
		}
		public Quaternion rotation {
			get { return _parent == null ? _lr : _parent.rotation * _lr; }
			set { _lr = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * value; }
		}
		/// <summary>
		/// Unity's localRotation can also be read; here it has only a setter.
		/// </summary>
		public Quaternion localRotation { set { _lr = value; } }
		public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
		public Vector3 lossyScale { get { return _parent == null ? _ls : Vector3.Scale(_parent.lossyScale, _ls); } }

		public Vector3 TransformPoint(Vector3 p)
		{
			Vector3 q = _lp + _lr * Vector3.Scale(_ls, p);
			return _parent == null ? q : _parent.TransformPoint(q);
		}
		public Vector3 InverseTransformPoint(Vector3 p)
		{
			Vector3 q = Quaternion.Inverse(_lr) * ((_parent == null ? p : _parent.InverseTransformPoint(p)) - _lp);
			return new Vector3(Div(q.x, _ls.x), Div(q.y, _ls.y), Div(q.z, _ls.z));
		}
		static float Div(float a, float b) { return b == 0f ? 0f : a / b; }

		public void Translate(Vector3 translation, Space relativeTo = Space.Self)
		{
			position += relativeTo == Space.Self ? rotation * translation : translation;
		}
		public void Rotate(Vector3 eulers) { _lr = _lr * Quaternion.Euler(eulers); }
		public void Rotate(float xAngle, float yAngle, float zAngle) { Rotate(new Vector3(xAngle, yAngle, zAngle)); }

		public Transform parent { get { return _parent; } set { SetParent(value, true); } }

		public void SetParent(Transform p) { SetParent(p, true); }
		public void SetParent(Transform p, bool worldPositionStays)
		{
			if ((object)p == _parent) return;
			Vector3 wp = position, ws = lossyScale;
			Quaternion wr = rotation;
			bool wasActive = _go.activeInHierarchy;
			if (_parent != null) _parent._children.Remove(this);
			_parent = p;
			if (p != null) p._children.Add(this);
			if (worldPositionStays) {
				position = wp;
				rotation = wr;
				Vector3 ps = p == null ? Vector3.one : p.lossyScale;
				_ls = new Vector3(Div(ws.x, ps.x), Div(ws.y, ps.y), Div(ws.z, ps.z));
			}
			if (p != null && p._go._asset && !_go._asset) EngineHost.MakeAsset(_go);
			else if (!_go._asset && wasActive != _go.activeInHierarchy) EngineHost.ActiveChanged(_go, !wasActive);
		}

		/// <summary>
		/// For a root transform, Unity gives and changes the order among the scene's root objects;
		/// this stub returns 0 and SetSiblingIndex does nothing.
		/// </summary>
		public int GetSiblingIndex() { return _parent == null ? 0 : _parent._children.IndexOf(this); }
		public void SetSiblingIndex(int index)
		{
			if (_parent == null) return;
			List<Transform> l = _parent._children;
			l.Remove(this);
			l.Insert(Mathf.Clamp(index, 0, l.Count), this);
		}

		// "a/b/c": each step a direct child by name, inactive ones included.
		public Transform Find(string n)
		{
			Transform t = this;
			foreach (string part in n.Split('/')) {
				Transform next = null;
				foreach (Transform c in t._children) if (c._go._name == part) { next = c; break; }
				if (next == null) return null;
				t = next;
			}
			return t;
		}
	}
}
