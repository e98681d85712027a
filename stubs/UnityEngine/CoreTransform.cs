// Stand-in for Unity's UnityEngine.Transform and RectTransform: local values as set, world values through the parent chain.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		internal Transform _parent;
		internal readonly List<Transform> _children = new List<Transform>();
		Vector3 _localPosition;
		Vector3 _localEulerAngles;
		Vector3 _localScale = Vector3.one;

		public Vector3 localPosition { get { return _localPosition; } set { _localPosition = value; } }

		/// <summary>
		/// Angles read back exactly as set here, so -90 stays -90; Unity stores a quaternion and
		/// returns the angle normalized to 0 to 360, here 270.
		/// </summary>
		public Vector3 localEulerAngles { get { return _localEulerAngles; } set { _localEulerAngles = value; } }

		public Vector3 localScale { get { return _localScale; } set { _localScale = value; } }

		public Vector3 lossyScale
		{
			get
			{
				var s = _localScale;
				for (var t = _parent; (object)t != null; t = t._parent) s = new Vector3(s.x * t._localScale.x, s.y * t._localScale.y, s.z * t._localScale.z);
				return s;
			}
		}

		public Vector3 position
		{
			get
			{
				var p = _localPosition;
				for (var t = _parent; (object)t != null; t = t._parent) p = t.ToParent(p);
				return p;
			}
			set
			{
				var chain = new List<Transform>();
				for (var t = _parent; (object)t != null; t = t._parent) chain.Add(t);
				var p = value;
				for (int i = chain.Count - 1; i >= 0; i--) {
					var t = chain[i];
					p = Apply(Transpose(RotM(t._localEulerAngles)), new Vector3(p.x - t._localPosition.x, p.y - t._localPosition.y, p.z - t._localPosition.z));
					p = new Vector3(Div(p.x, t._localScale.x), Div(p.y, t._localScale.y), Div(p.z, t._localScale.z));
				}
				_localPosition = p;
			}
		}

		public Quaternion rotation
		{
			get { return (object)_parent != null ? _parent.rotation * Quaternion.Euler(_localEulerAngles) : Quaternion.Euler(_localEulerAngles); }
		}

		public Vector3 forward { get { return Apply(WorldRotM(), Vector3.forward); } }

		public Transform parent { get { return _parent; } set { SetParent(value, true); } }

		public IEnumerator GetEnumerator() { return _children.ToArray().GetEnumerator(); }

		public void SetParent(Transform p) { SetParent(p, true); }

		public void SetParent(Transform p, bool worldPositionStays)
		{
			if (ReferenceEquals(p, _parent)) return;
			var wp = position;
			var wr = WorldRotM();
			var ws = lossyScale;
			var oldScale = (object)_parent != null ? _parent.lossyScale : Vector3.one;
			var oldRot = (object)_parent != null ? _parent.WorldRotM() : Identity;
			if ((object)_parent != null) _parent.RemoveChild(this);
			_parent = p;
			if ((object)p != null) p._children.Add(this);
			if (worldPositionStays) {
				position = wp;
				var newRot = (object)p != null ? p.WorldRotM() : Identity;
				if (!IsIdentity(oldRot) || !IsIdentity(newRot)) _localEulerAngles = ToEuler(Mul(Transpose(newRot), wr));
				var ps = (object)p != null ? p.lossyScale : Vector3.one;
				if (ps.x != oldScale.x || ps.y != oldScale.y || ps.z != oldScale.z) {
					_localScale = new Vector3(Div(ws.x, ps.x), Div(ws.y, ps.y), Div(ws.z, ps.z));
				}
			}
			var go = _gameObject;
			if (!go._asset && Engine.Immediate && go.activeInHierarchy) Engine.WakeTree(go);
		}

		internal void RemoveChild(Transform child)
		{
			for (int i = 0; i < _children.Count; i++) {
				if (ReferenceEquals(_children[i], child)) { _children.RemoveAt(i); return; }
			}
		}

		internal virtual void CopyFrom(Transform src)
		{
			_localPosition = src._localPosition;
			_localEulerAngles = src._localEulerAngles;
			_localScale = src._localScale;
		}

		// Puts rt in this transform's place in the hierarchy (GameObject.AddComponent<RectTransform>).
		internal void ReplaceWith(Transform rt)
		{
			rt._parent = _parent;
			if ((object)_parent != null) _parent._children[_parent._children.IndexOf(this)] = rt;
			foreach (var c in _children) {
				c._parent = rt;
				rt._children.Add(c);
			}
			_children.Clear();
			_parent = null;
		}

		Vector3 ToParent(Vector3 p)
		{
			p = new Vector3(p.x * _localScale.x, p.y * _localScale.y, p.z * _localScale.z);
			p = Apply(RotM(_localEulerAngles), p);
			return new Vector3(p.x + _localPosition.x, p.y + _localPosition.y, p.z + _localPosition.z);
		}

		float[] WorldRotM()
		{
			var m = RotM(_localEulerAngles);
			for (var t = _parent; (object)t != null; t = t._parent) m = Mul(RotM(t._localEulerAngles), m);
			return m;
		}

		static float Div(float a, float b) { return b == 0f ? 0f : a / b; }

		static readonly float[] Identity = { 1f, 0f, 0f, 0f, 1f, 0f, 0f, 0f, 1f };

		// Unity's rotation order: z, then x, then y (R = Ry * Rx * Rz), row-major 3x3.
		static float[] RotM(Vector3 e)
		{
			double d = Math.PI / 180.0;
			float sx = (float)Math.Sin(e.x * d), cx = (float)Math.Cos(e.x * d);
			float sy = (float)Math.Sin(e.y * d), cy = (float)Math.Cos(e.y * d);
			float sz = (float)Math.Sin(e.z * d), cz = (float)Math.Cos(e.z * d);
			return new float[] {
				cy * cz + sy * sx * sz, -cy * sz + sy * sx * cz, sy * cx,
				cx * sz, cx * cz, -sx,
				-sy * cz + cy * sx * sz, sy * sz + cy * sx * cz, cy * cx,
			};
		}

		static float[] Mul(float[] a, float[] b)
		{
			var r = new float[9];
			for (int i = 0; i < 3; i++) {
				for (int j = 0; j < 3; j++) r[i * 3 + j] = a[i * 3] * b[j] + a[i * 3 + 1] * b[3 + j] + a[i * 3 + 2] * b[6 + j];
			}
			return r;
		}

		static float[] Transpose(float[] m) { return new float[] { m[0], m[3], m[6], m[1], m[4], m[7], m[2], m[5], m[8] }; }

		static Vector3 Apply(float[] m, Vector3 v)
		{
			return new Vector3(m[0] * v.x + m[1] * v.y + m[2] * v.z, m[3] * v.x + m[4] * v.y + m[5] * v.z, m[6] * v.x + m[7] * v.y + m[8] * v.z);
		}

		static bool IsIdentity(float[] m)
		{
			for (int i = 0; i < 9; i++) {
				if (Math.Abs(m[i] - Identity[i]) > 1e-6f) return false;
			}
			return true;
		}

		static Vector3 ToEuler(float[] m)
		{
			double r = 180.0 / Math.PI;
			double x = Math.Asin(Math.Max(-1.0, Math.Min(1.0, -m[5])));
			double y, z;
			if (Math.Abs(m[5]) < 0.99999) {
				y = Math.Atan2(m[2], m[8]);
				z = Math.Atan2(m[3], m[4]);
			}
			else {
				y = Math.Atan2(-m[6], m[0]);
				z = 0.0;
			}
			return new Vector3(Deg(x * r), Deg(y * r), Deg(z * r));
		}

		static float Deg(double a)
		{
			a %= 360.0;
			if (a < 0.0) a += 360.0;
			return (float)a;
		}
	}

	public class RectTransform : Transform
	{
		Vector2 _sizeDelta = new Vector2(100f, 100f);
		Vector2 _anchorMax = new Vector2(0.5f, 0.5f);

		public Vector2 sizeDelta { get { return _sizeDelta; } set { _sizeDelta = value; } }

		public Vector2 anchorMax { get { return _anchorMax; } set { _anchorMax = value; } }

		// Anchored position taken as the local position's x and y (anchors at the pivot).
		public Vector2 anchoredPosition
		{
			get { return new Vector2(localPosition.x, localPosition.y); }
			set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
		}

		internal override void CopyFrom(Transform src)
		{
			base.CopyFrom(src);
			var r = src as RectTransform;
			if ((object)r == null) return;
			_sizeDelta = r._sizeDelta;
			_anchorMax = r._anchorMax;
		}
	}
}
