// Stand-in for the Unity 4 engine: plain physics. A collider is a world axis-aligned box (the box
// around its turned shape); a rigidbody moves by its velocity each step, with no gravity and no
// contacts; overlaps with a trigger raise OnTriggerEnter/OnTriggerExit; raycasts test the boxes.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Collider : Component
	{
		public bool enabled = true;
		public bool isTrigger;
		public Vector3 center = Vector3.zero;
		public Vector3 size = Vector3.one;

		public Rigidbody attachedRigidbody
		{
			get
			{
				for (Transform t = transform; t != null; t = t.parent)
				{
					Rigidbody rb = t.GetComponent<Rigidbody>();
					if (rb) return rb;
				}
				return null;
			}
		}

		public Bounds bounds
		{
			get
			{
				Transform t = transform;
				Vector3 h = size * 0.5f;
				Bounds b = new Bounds(t.TransformPoint(center), Vector3.zero);
				for (int i = 0; i < 8; i++)
					b.Encapsulate(t.TransformPoint(center + new Vector3((i & 1) == 0 ? -h.x : h.x, (i & 2) == 0 ? -h.y : h.y, (i & 4) == 0 ? -h.z : h.z)));
				return b;
			}
		}

		internal bool Live { get { return enabled && !destroyed && gameObject.activeInHierarchy; } }
	}

	public class BoxCollider : Collider { }

	public class Rigidbody : Component
	{
		public Vector3 velocity;
		public bool isKinematic;

		public void MovePosition(Vector3 p) { transform.position = p; }
		public void MoveRotation(Quaternion r) { transform.rotation = r; }
	}

	public struct RaycastHit
	{
		public Vector3 point;
		public Vector3 normal { get; set; }
		public float distance { get; set; }
		public Collider collider { get; set; }
	}

	public struct LayerMask
	{
		int mask;
		public int value { get { return mask; } set { mask = value; } }
		public static implicit operator int(LayerMask m) { return m.mask; }
		public static implicit operator LayerMask(int v) { LayerMask m = new LayerMask(); m.mask = v; return m; }
	}

	public static class Physics
	{
		public static bool raycastsHitTriggers = true;
		static HashSet<long> touching = new HashSet<long>();

		internal static void Reset() { touching.Clear(); }

		static List<Collider> Colliders()
		{
			List<Collider> list = new List<Collider>();
			foreach (GameObject go in Engine.SceneObjects())
				foreach (Collider c in go.GetComponents<Collider>())
					if (c.Live) list.Add(c);
			return list;
		}

		internal static void Step(float dt)
		{
			List<Collider> all = Colliders();
			foreach (GameObject go in Engine.SceneObjects())
			{
				Rigidbody rb = go.GetComponent<Rigidbody>();
				if (rb == null || rb.isKinematic || !go.activeInHierarchy) continue;
				go.transform.position += rb.velocity * dt;
			}
			HashSet<long> now = new HashSet<long>();
			List<KeyValuePair<Collider, Collider>> entered = new List<KeyValuePair<Collider, Collider>>();
			Bounds[] boxes = all.ConvertAll(c => c.bounds).ToArray();
			for (int i = 0; i < all.Count; i++)
			{
				Rigidbody rbi = all[i].attachedRigidbody;
				for (int j = 0; j < all.Count; j++)
				{
					if (i == j) continue;
					Collider a = all[i], b = all[j];
					if (!a.isTrigger && !b.isTrigger) continue;
					if (rbi == null || (j < i && b.attachedRigidbody != null)) continue;
					if (rbi == b.attachedRigidbody) continue;
					if (!boxes[i].Intersects(boxes[j])) continue;
					long key = Key(a, b);
					now.Add(key);
					if (!touching.Contains(key)) entered.Add(new KeyValuePair<Collider, Collider>(a, b));
				}
			}
			touching = now;
			// Each pair is reported once, on the step where it starts to overlap. While a pair
			// keeps overlapping, Unity also sends OnTriggerStay to both sides on every physics
			// step, but that message is not sent here.
			foreach (KeyValuePair<Collider, Collider> pair in entered)
			{
				Notify(pair.Key, pair.Value, "OnTriggerEnter");
				Notify(pair.Value, pair.Key, "OnTriggerEnter");
			}
		}

		static long Key(Collider a, Collider b)
		{
			int x = Math.Min(a.GetInstanceID(), b.GetInstanceID()), y = Math.Max(a.GetInstanceID(), b.GetInstanceID());
			return ((long)x << 32) | (uint)y;
		}

		static void Notify(Collider self, Collider other, string message)
		{
			if (!self.Live || !other.Live) return;
			self.gameObject.SendMessage(message, other);
			Rigidbody rb = self.attachedRigidbody;
			if (rb != null && rb.gameObject != self.gameObject) rb.gameObject.SendMessage(message, other);
		}

		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance, int layerMask) { return Raycast(ray.origin, ray.direction, out hitInfo, distance, layerMask); }

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance, int layerMask)
		{
			hitInfo = new RaycastHit();
			Vector3 dir = direction.normalized;
			float best = distance;
			bool found = false;
			foreach (Collider c in Colliders())
			{
				if ((layerMask & (1 << c.gameObject.layer)) == 0) continue;
				if (c.isTrigger && !raycastsHitTriggers) continue;
				float t;
				Vector3 n;
				if (!RayBox(origin, dir, c.bounds, out t, out n) || t > best) continue;
				best = t;
				found = true;
				hitInfo.point = origin + dir * t;
				hitInfo.normal = n;
				hitInfo.distance = t;
				hitInfo.collider = c;
			}
			return found;
		}

		static bool RayBox(Vector3 o, Vector3 d, Bounds b, out float t, out Vector3 normal)
		{
			float tmin = 0f, tmax = float.MaxValue;
			normal = Vector3.zero;
			Vector3 min = b.min, max = b.max;
			for (int axis = 0; axis < 3; axis++)
			{
				float oa = o[axis], da = d[axis];
				if (Mathf.Abs(da) < 1e-8f)
				{
					if (oa < min[axis] || oa > max[axis]) { t = 0; return false; }
					continue;
				}
				float t1 = (min[axis] - oa) / da, t2 = (max[axis] - oa) / da;
				float sign = -1f;
				if (t1 > t2) { float s = t1; t1 = t2; t2 = s; sign = 1f; }
				if (t1 > tmin)
				{
					tmin = t1;
					normal = Vector3.zero;
					normal[axis] = sign;
				}
				tmax = Mathf.Min(tmax, t2);
				if (tmin > tmax) { t = 0; return false; }
			}
			if (normal == Vector3.zero) normal = -d;
			t = tmin;
			return true;
		}

		public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask)
		{
			List<Collider> result = new List<Collider>();
			foreach (Collider c in Colliders())
			{
				if ((layerMask & (1 << c.gameObject.layer)) == 0) continue;
				Bounds b = c.bounds;
				Vector3 p = new Vector3(Mathf.Clamp(position.x, b.min.x, b.max.x), Mathf.Clamp(position.y, b.min.y, b.max.y), Mathf.Clamp(position.z, b.min.z, b.max.z));
				if ((p - position).sqrMagnitude <= radius * radius) result.Add(c);
			}
			return result.ToArray();
		}
	}
}
