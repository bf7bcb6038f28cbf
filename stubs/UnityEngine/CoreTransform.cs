// Stand-in for UnityEngine.Transform and RectTransform: hierarchy and local/world position, rotation, scale.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		internal Transform _parent;
		internal readonly List<Transform> _children = new List<Transform>();
		internal Vector3 _lp;
		internal Quaternion _lr = Quaternion.identity;
		internal Vector3 _ls = Vector3.one;

		internal virtual Vector3 LocalPos { get { return _lp; } set { _lp = value; } }

		public Vector3 localPosition { get { return LocalPos; } set { LocalPos = value; } }
		public Quaternion localRotation { get { return _lr; } set { _lr = value; } }
		public Vector3 localScale { get { return _ls; } set { _ls = value; } }
		public Vector3 localEulerAngles { get { return _lr.eulerAngles; } set { _lr = Quaternion.Euler(value); } }
		public Vector3 position
		{
			get { return (object)_parent == null ? LocalPos : _parent.TransformPoint(LocalPos); }
			set { LocalPos = (object)_parent == null ? value : _parent.InverseTransformPoint(value); }
		}
		public Quaternion rotation
		{
			get { return (object)_parent == null ? _lr : _parent.rotation * _lr; }
			set { _lr = (object)_parent == null ? value : Quaternion.Inverse(_parent.rotation) * value; }
		}
		public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
		public Vector3 lossyScale
		{
			get { Vector3 s = _ls; for (Transform p = _parent; (object)p != null; p = p._parent) s = Vector3.Scale(s, p._ls); return s; }
		}
		public Vector3 forward { get { return rotation * Vector3.forward; } set { rotation = Quaternion.LookRotation(value); } }
		public Vector3 up { get { return rotation * Vector3.up; } set { rotation = Quaternion.FromToRotation(Vector3.up, value); } }
		public Vector3 right { get { return rotation * Vector3.right; } set { rotation = Quaternion.FromToRotation(Vector3.right, value); } }
		public Matrix4x4 localToWorldMatrix
		{
			get { Matrix4x4 m = Matrix4x4.TRS(LocalPos, _lr, _ls); return (object)_parent == null ? m : _parent.localToWorldMatrix * m; }
		}
		public Matrix4x4 worldToLocalMatrix { get { return localToWorldMatrix.inverse; } }

		static Vector3 Div(Vector3 v, Vector3 s) { return new Vector3(s.x == 0f ? 0f : v.x / s.x, s.y == 0f ? 0f : v.y / s.y, s.z == 0f ? 0f : v.z / s.z); }

		public Vector3 TransformPoint(Vector3 p)
		{
			p = _lr * Vector3.Scale(p, _ls) + LocalPos;
			return (object)_parent == null ? p : _parent.TransformPoint(p);
		}
		public Vector3 TransformPoint(float x, float y, float z) { return TransformPoint(new Vector3(x, y, z)); }
		public Vector3 InverseTransformPoint(Vector3 p)
		{
			if ((object)_parent != null) p = _parent.InverseTransformPoint(p);
			return Div(Quaternion.Inverse(_lr) * (p - LocalPos), _ls);
		}
		public Vector3 TransformDirection(Vector3 d) { return rotation * d; }
		public Vector3 InverseTransformDirection(Vector3 d) { return Quaternion.Inverse(rotation) * d; }
		public Vector3 TransformVector(Vector3 v)
		{
			v = _lr * Vector3.Scale(v, _ls);
			return (object)_parent == null ? v : _parent.TransformVector(v);
		}
		public Vector3 InverseTransformVector(Vector3 v)
		{
			if ((object)_parent != null) v = _parent.InverseTransformVector(v);
			return Div(Quaternion.Inverse(_lr) * v, _ls);
		}
		public Vector3 InverseTransformVector(float x, float y, float z) { return InverseTransformVector(new Vector3(x, y, z)); }

		public void Translate(Vector3 translation, Space relativeTo) { position += relativeTo == Space.World ? translation : TransformDirection(translation); }

		public void Rotate(Vector3 eulerAngles, Space relativeTo)
		{
			Quaternion q = Quaternion.Euler(eulerAngles);
			if (relativeTo == Space.Self) _lr = _lr * q;
			else rotation = q * rotation;
		}
		public void Rotate(float xAngle, float yAngle, float zAngle, Space relativeTo) { Rotate(new Vector3(xAngle, yAngle, zAngle), relativeTo); }
		public void Rotate(Vector3 axis, float angle) { Rotate(axis, angle, Space.Self); }
		public void Rotate(Vector3 axis, float angle, Space relativeTo)
		{
			rotation = Quaternion.AngleAxis(angle, relativeTo == Space.Self ? TransformDirection(axis) : axis) * rotation;
		}

		public void LookAt(Vector3 worldPosition) { LookAt(worldPosition, Vector3.up); }
		public void LookAt(Vector3 worldPosition, Vector3 worldUp)
		{
			Vector3 d = worldPosition - position;
			if (d.sqrMagnitude > 0f) rotation = Quaternion.LookRotation(d, worldUp);
		}

		public Transform parent { get { return _parent; } set { SetParent(value, true); } }
		public void SetParent(Transform parent) { SetParent(parent, true); }
		public void SetParent(Transform parent, bool worldPositionStays)
		{
			if (!parent) parent = null;
			if ((object)parent == _parent) return;
			Vector3 wp = position, ws = lossyScale;
			Quaternion wr = rotation;
			if ((object)_parent != null) _parent._children.Remove(this);
			_parent = parent;
			if ((object)parent != null) parent._children.Add(this);
			if (worldPositionStays)
			{
				position = wp;
				rotation = wr;
				_ls = Div(ws, (object)parent == null ? Vector3.one : parent.lossyScale);
			}
			GameObject.Refresh(_go);
		}
		public Transform root { get { Transform t = this; while ((object)t._parent != null) t = t._parent; return t; } }
		public int childCount { get { return _children.Count; } }
		public Transform GetChild(int index) { return _children[index]; }
		public Transform Find(string name)
		{
			Transform t = this;
			foreach (string part in name.Split('/'))
			{
				Transform next = null;
				foreach (Transform c in t._children) if (c._go._name == part) { next = c; break; }
				if ((object)next == null) return null;
				t = next;
			}
			return t;
		}
		public Transform FindChild(string name) { return Find(name); }
		/// <summary>
		/// A transform with no parent keeps its place here, whereas Unity reorders it among the
		/// scene's root objects.
		/// </summary>
		public void SetSiblingIndex(int index)
		{
			if ((object)_parent == null) return;
			_parent._children.Remove(this);
			_parent._children.Insert(Mathf.Clamp(index, 0, _parent._children.Count), this);
		}
		public void SetAsFirstSibling() { SetSiblingIndex(0); }
		/// <summary>
		/// Enumerates a copy of the child list taken at this call, so every child is still visited
		/// even if children are moved during the loop; Unity's enumerator reads the live child list
		/// by index at each step, so reparenting inside the loop skips children there.
		/// </summary>
		public IEnumerator GetEnumerator() { return _children.ToArray().GetEnumerator(); }
	}

	public sealed class RectTransform : Transform
	{
		/// <summary>
		/// Only Vertical (1) is declared, while Unity's enum also has Horizontal as 0; a cast of 0
		/// still reaches the x component in SetSizeWithCurrentAnchors.
		/// </summary>
		public enum Axis { Vertical = 1 }

		internal Vector2 _ap, _amin = new Vector2(0.5f, 0.5f), _amax = new Vector2(0.5f, 0.5f), _sd = new Vector2(100f, 100f), _pivot = new Vector2(0.5f, 0.5f);

		// anchoredPosition is kept; localPosition follows from the anchors in the parent's rect (Unity's rule).
		internal override Vector3 LocalPos
		{
			get { Vector2 r = AnchorRef(); return new Vector3(r.x + _ap.x, r.y + _ap.y, _lp.z); }
			set { Vector2 r = AnchorRef(); _ap = new Vector2(value.x - r.x, value.y - r.y); _lp.z = value.z; }
		}
		Vector2 ParentSize() { var p = _parent as RectTransform; return (object)p == null ? Vector2.zero : p.rect.size; }
		Vector2 AnchorRef()
		{
			var p = _parent as RectTransform;
			if ((object)p == null) return Vector2.zero;
			Rect pr = p.rect;
			return new Vector2(pr.x + pr.width * (_amin.x + (_amax.x - _amin.x) * _pivot.x), pr.y + pr.height * (_amin.y + (_amax.y - _amin.y) * _pivot.y));
		}

		public Rect rect
		{
			get
			{
				Vector2 ps = ParentSize();
				float w = _sd.x + ps.x * (_amax.x - _amin.x), h = _sd.y + ps.y * (_amax.y - _amin.y);
				return new Rect(-_pivot.x * w, -_pivot.y * h, w, h);
			}
		}
		public Vector2 anchoredPosition { get { return _ap; } set { _ap = value; } }
		public Vector3 anchoredPosition3D { get { return new Vector3(_ap.x, _ap.y, _lp.z); } set { _ap = new Vector2(value.x, value.y); _lp.z = value.z; } }
		public Vector2 anchorMin { get { return _amin; } set { _amin = value; } }
		public Vector2 anchorMax { get { return _amax; } set { _amax = value; } }
		public Vector2 sizeDelta { get { return _sd; } set { _sd = value; } }
		public Vector2 offsetMin
		{
			get { return _ap - Vector2.Scale(_sd, _pivot); }
			set { Vector2 o = value - offsetMin; _sd -= o; _ap += Vector2.Scale(o, Vector2.one - _pivot); }
		}
		public Vector2 offsetMax
		{
			get { return _ap + Vector2.Scale(_sd, Vector2.one - _pivot); }
			set { Vector2 o = value - offsetMax; _sd += o; _ap += Vector2.Scale(o, _pivot); }
		}

		public void SetSizeWithCurrentAnchors(Axis axis, float size)
		{
			int i = (int)axis;
			_sd[i] = size - ParentSize()[i] * (_amax[i] - _amin[i]);
		}
	}
}
