// Stand-in for Unity's physics (Collider, BoxCollider, Rigidbody, RaycastHit, Physics): axis-aligned boxes only, rotation ignored.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Collider : Component
	{
		[SerializeField] bool m_Enabled = true;

		public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }

		// The nearest Rigidbody on this object or up the hierarchy.
		public Rigidbody attachedRigidbody
		{
			get
			{
				for (Transform t = transform; t != null; t = t.parent)
				{
					Rigidbody rb = t.GetComponent<Rigidbody>();
					if (rb != null) return rb;
				}
				return null;
			}
		}

		// World axis-aligned box; false when the collider has no box.
		internal virtual bool GetWorldBox(out Vector3 min, out Vector3 max)
		{
			min = max = Vector3.zero;
			return false;
		}
	}

	public class BoxCollider : Collider
	{
		[SerializeField] Vector3 m_Center = Vector3.zero;
		[SerializeField] Vector3 m_Size = Vector3.one;

		public Vector3 center { get { return m_Center; } set { m_Center = value; } }
		public Vector3 size { get { return m_Size; } set { m_Size = value; } }

		internal override bool GetWorldBox(out Vector3 min, out Vector3 max)
		{
			Vector3 scale = transform.lossyScale;
			Vector3 c = transform.position + Vector3.Scale(m_Center, scale);
			Vector3 h = Vector3.Scale(m_Size, scale) * 0.5f;
			h = new Vector3(Math.Abs(h.x), Math.Abs(h.y), Math.Abs(h.z));
			min = c - h;
			max = c + h;
			return true;
		}
	}

	public class Rigidbody : Component
	{
	}

	public struct RaycastHit
	{
		internal Collider _collider;

		public Vector3 point { get; internal set; }
		public float distance { get; internal set; }
		public Rigidbody rigidbody { get { return _collider != null ? _collider.attachedRigidbody : null; } }
	}

	public static class Physics
	{
		public const int AllLayers = -1;

		// Every enabled collider on an active object whose layer is in the mask, with its world box.
		static IEnumerable<KeyValuePair<Collider, Vector3[]>> Boxes(int layerMask)
		{
			foreach (GameObject go in Engine.Objects)
			{
				if (!go.activeInHierarchy) continue;
				if ((layerMask & (1 << go.layer)) == 0) continue;
				foreach (Collider c in go.GetComponents<Collider>())
				{
					Vector3 min, max;
					if (!c.enabled || !c.GetWorldBox(out min, out max)) continue;
					yield return new KeyValuePair<Collider, Vector3[]>(c, new[] { min, max });
				}
			}
		}

		// Sweeps the box from center along direction; the nearest collider hit within maxDistance.
		// Colliders the box overlaps at its start are not reported, as in Unity.
		public static bool BoxCast(Vector3 center, Vector3 halfExtents, Vector3 direction, out RaycastHit hitInfo, Quaternion orientation, float maxDistance, int layerMask)
		{
			hitInfo = new RaycastHit();
			Vector3 d = direction.normalized;
			float[] c = { center.x, center.y, center.z };
			float[] h = { Math.Abs(halfExtents.x), Math.Abs(halfExtents.y), Math.Abs(halfExtents.z) };
			float[] dir = { d.x, d.y, d.z };
			bool found = false;
			float best = maxDistance;
			foreach (var box in Boxes(layerMask))
			{
				float[] lo = { box.Value[0].x - h[0], box.Value[0].y - h[1], box.Value[0].z - h[2] };
				float[] hi = { box.Value[1].x + h[0], box.Value[1].y + h[1], box.Value[1].z + h[2] };
				float enter = float.NegativeInfinity, exit = float.PositiveInfinity;
				int axis = -1;
				bool miss = false;
				for (int i = 0; i < 3 && !miss; i++)
				{
					if (dir[i] == 0f)
					{
						if (c[i] <= lo[i] || c[i] >= hi[i]) miss = true;
						continue;
					}
					float t0 = (lo[i] - c[i]) / dir[i];
					float t1 = (hi[i] - c[i]) / dir[i];
					if (t0 > t1) { float t = t0; t0 = t1; t1 = t; }
					if (t0 > enter) { enter = t0; axis = i; }
					if (t1 < exit) exit = t1;
				}
				if (miss || axis < 0 || enter < 0f || enter > exit || enter > best) continue;
				if (found && enter == best) continue;

				// Contact: the face hit on the sweep axis, the middle of the overlap on the others.
				float[] p = new float[3];
				Vector3 bmin = box.Value[0], bmax = box.Value[1];
				float[] mn = { bmin.x, bmin.y, bmin.z };
				float[] mx = { bmax.x, bmax.y, bmax.z };
				for (int i = 0; i < 3; i++)
				{
					float at = c[i] + dir[i] * enter;
					if (i == axis)
					{
						p[i] = dir[i] > 0f ? mn[i] : mx[i];
					}
					else
					{
						float a = Math.Max(at - h[i], mn[i]);
						float b = Math.Min(at + h[i], mx[i]);
						p[i] = (a + b) * 0.5f;
					}
				}
				found = true;
				best = enter;
				hitInfo = new RaycastHit { _collider = box.Key, point = new Vector3(p[0], p[1], p[2]), distance = enter };
			}
			return found;
		}

		// Every enabled collider on an active object that the sphere touches.
		public static Collider[] OverlapSphere(Vector3 position, float radius)
		{
			var result = new List<Collider>();
			foreach (var box in Boxes(AllLayers))
			{
				Vector3 min = box.Value[0], max = box.Value[1];
				float dx = position.x - Math.Clamp(position.x, min.x, max.x);
				float dy = position.y - Math.Clamp(position.y, min.y, max.y);
				float dz = position.z - Math.Clamp(position.z, min.z, max.z);
				if (dx * dx + dy * dy + dz * dz <= radius * radius) result.Add(box.Key);
			}
			return result.ToArray();
		}
	}
}
