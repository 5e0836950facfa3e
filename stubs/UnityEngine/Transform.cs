// Stand-in for the Unity 4 engine: Transform, the position, rotation, scale and hierarchy of a GameObject.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Stands in for Unity's Transform: world position, rotation and scale are computed on each
	/// read by walking up the parent chain, and writes are mapped back into local values. Unity
	/// composes full matrices, but here lossyScale is a plain per-axis product of local scales that
	/// ignores rotation. SetParent also reports activity changes to Engine.
	/// </summary>
	public enum Space { World = 0, Self = 1 }

	public class Transform : Component, IEnumerable
	{
		internal Transform parentInternal;
		internal readonly List<Transform> children = new List<Transform>();

		public Vector3 localPosition = Vector3.zero;
		public Quaternion localRotation = Quaternion.identity;
		public Vector3 localScale = Vector3.one;

		public Transform parent
		{
			get { return parentInternal; }
			set { SetParent(value, true); }
		}

		public void SetParent(Transform newParent, bool worldPositionStays)
		{
			if (newParent == parentInternal) return;
			Vector3 pos = position;
			Quaternion rot = rotation;
			Vector3 scale = lossyScale;
			bool wasActive = go.activeInHierarchy;
			if (parentInternal != null) parentInternal.children.Remove(this);
			parentInternal = newParent;
			if (newParent != null) newParent.children.Add(this);
			if (worldPositionStays)
			{
				position = pos;
				rotation = rot;
				Vector3 ps = newParent != null ? newParent.lossyScale : Vector3.one;
				localScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
			}
			if (wasActive != go.activeInHierarchy) Engine.ActiveChanged(go, go.activeInHierarchy);
		}

		static float Div(float a, float b) { return b == 0 ? 0 : a / b; }

		public IEnumerator GetEnumerator() { return children.ToArray().GetEnumerator(); }

		public Transform Find(string path)
		{
			Transform t = this;
			foreach (string part in path.Split('/'))
			{
				Transform found = null;
				foreach (Transform c in t.children)
					if (c.go.name == part) { found = c; break; }
				if (found == null) return null;
				t = found;
			}
			return t;
		}

		public Transform FindChild(string name) { return Find(name); }

		public Vector3 position
		{
			get { return parentInternal == null ? localPosition : parentInternal.TransformPoint(localPosition); }
			set { localPosition = parentInternal == null ? value : parentInternal.InverseTransformPoint(value); }
		}

		public Quaternion rotation
		{
			get { return parentInternal == null ? localRotation : parentInternal.rotation * localRotation; }
			set { localRotation = parentInternal == null ? value : Quaternion.Inverse(parentInternal.rotation) * value; }
		}

		public Vector3 lossyScale
		{
			get
			{
				Vector3 s = parentInternal == null ? Vector3.one : parentInternal.lossyScale;
				return new Vector3(s.x * localScale.x, s.y * localScale.y, s.z * localScale.z);
			}
		}

		public Vector3 eulerAngles
		{
			get { return rotation.eulerAngles; }
			set { rotation = Quaternion.Euler(value); }
		}

		public Vector3 forward
		{
			get { return rotation * Vector3.forward; }
			set { rotation = Quaternion.LookRotation(value); }
		}

		public Vector3 right { get { return rotation * Vector3.right; } }
		public Vector3 up { get { return rotation * Vector3.up; } }

		public Vector3 TransformPoint(Vector3 p)
		{
			Vector3 local = localPosition + localRotation * new Vector3(p.x * localScale.x, p.y * localScale.y, p.z * localScale.z);
			return parentInternal == null ? local : parentInternal.TransformPoint(local);
		}

		public Vector3 InverseTransformPoint(Vector3 p)
		{
			if (parentInternal != null) p = parentInternal.InverseTransformPoint(p);
			Vector3 v = Quaternion.Inverse(localRotation) * (p - localPosition);
			return new Vector3(Div(v.x, localScale.x), Div(v.y, localScale.y), Div(v.z, localScale.z));
		}

		public Vector3 InverseTransformDirection(Vector3 d) { return Quaternion.Inverse(rotation) * d; }

		public void LookAt(Transform target, Vector3 worldUp) { LookAt(target.position, worldUp); }

		public void LookAt(Vector3 worldPosition, Vector3 worldUp)
		{
			Vector3 dir = worldPosition - position;
			if (dir.sqrMagnitude > 0) rotation = Quaternion.LookRotation(dir, worldUp);
		}

		public void Rotate(float x, float y, float z) { Rotate(x, y, z, Space.Self); }

		public void Rotate(float x, float y, float z, Space relativeTo)
		{
			Quaternion q = Quaternion.Euler(x, y, z);
			if (relativeTo == Space.Self) localRotation = localRotation * q;
			else rotation = q * rotation;
		}
	}
}
