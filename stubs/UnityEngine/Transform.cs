// Unity engine stand-in: Transform, the parent/child hierarchy with local and world position,
// rotation and scale. Setting parent keeps the world position, rotation and scale, as in Unity.
using System.Collections.Generic;

namespace UnityEngine
{

	public class Transform : Component
	{
		internal readonly List<Transform> m_Children = new List<Transform>();
		Transform m_Parent;
		Vector3 m_LocalPosition = Vector3.zero;
		Quaternion m_LocalRotation = Quaternion.identity;
		Vector3 m_LocalScale = Vector3.one;

		internal Transform() { }

		public Transform parent {
			get { return m_Parent; }
			set { SetParent(value, true); }
		}

		public void SetParent(Transform parent) {
			SetParent(parent, true);
		}

		public void SetParent(Transform newParent, bool worldPositionStays) {
			if (ReferenceEquals(newParent, m_Parent)) return;
			Vector3 worldPosition = position;
			Quaternion worldRotation = rotation;
			Vector3 worldScale = lossyScale;
			if (m_Parent != null) m_Parent.m_Children.Remove(this);
			else World.RemoveRoot(gameObject);
			m_Parent = newParent;
			if (newParent != null) newParent.m_Children.Add(this);
			else World.AddRoot(gameObject);
			if (worldPositionStays) {
				position = worldPosition;
				rotation = worldRotation;
				Vector3 parentScale = newParent == null ? Vector3.one : newParent.lossyScale;
				m_LocalScale = new Vector3(Divide(worldScale.x, parentScale.x), Divide(worldScale.y, parentScale.y), Divide(worldScale.z, parentScale.z));
			}
			World.RefreshActive(gameObject);
		}

		static float Divide(float a, float b) {
			return b == 0f ? a : a / b;
		}

		public Transform root {
			get {
				Transform t = this;
				while (t.m_Parent != null) t = t.m_Parent;
				return t;
			}
		}

		public int childCount {
			get { return m_Children.Count; }
		}

		/// <summary>
		/// An index out of range throws ArgumentOutOfRangeException from the list in this stub;
		/// Unity throws UnityException.
		/// </summary>
		public Transform GetChild(int index) {
			return m_Children[index];
		}

		public int GetSiblingIndex() {
			return m_Parent == null ? World.RootIndex(gameObject) : m_Parent.m_Children.IndexOf(this);
		}

		/// <summary>Finds a descendant by a child name or a "a/b/c" path of names.</summary>
		public Transform Find(string name) {
			Transform current = this;
			foreach (string part in name.Split('/')) {
				Transform next = null;
				foreach (Transform child in current.m_Children)
					if (child.name == part) { next = child; break; }
				if (next == null) return null;
				current = next;
			}
			return current;
		}

		public Vector3 localPosition {
			get { return m_LocalPosition; }
			set { m_LocalPosition = value; }
		}

		public Quaternion localRotation {
			get { return m_LocalRotation; }
			set { m_LocalRotation = value; }
		}

		public Vector3 localScale {
			get { return m_LocalScale; }
			set { m_LocalScale = value; }
		}

		public Vector3 position {
			get { return m_Parent == null ? m_LocalPosition : m_Parent.TransformPoint(m_LocalPosition); }
			set { m_LocalPosition = m_Parent == null ? value : m_Parent.InverseTransformPoint(value); }
		}

		public Quaternion rotation {
			get { return m_Parent == null ? m_LocalRotation : m_Parent.rotation * m_LocalRotation; }
			set { m_LocalRotation = m_Parent == null ? value : Quaternion.Inverse(m_Parent.rotation) * value; }
		}

		public Vector3 lossyScale {
			// Multiplies the scales per axis, which ignores the skew a rotated child of an
			// unevenly scaled parent gets; Unity derives lossyScale from the full matrix.
			get { return m_Parent == null ? m_LocalScale : Vector3.Scale(m_Parent.lossyScale, m_LocalScale); }
		}

		public Vector3 TransformPoint(Vector3 position) {
			Vector3 local = rotation * Vector3.Scale(lossyScale, position);
			return this.position + local;
		}

		public Vector3 InverseTransformPoint(Vector3 position) {
			Vector3 scale = lossyScale;
			Vector3 p = Quaternion.Inverse(rotation) * (position - this.position);
			return new Vector3(Divide(p.x, scale.x), Divide(p.y, scale.y), Divide(p.z, scale.z));
		}

		public void Rotate(float xAngle, float yAngle, float zAngle) {
			m_LocalRotation = m_LocalRotation * Quaternion.Euler(xAngle, yAngle, zAngle);
		}

		public void RotateAround(Vector3 point, Vector3 axis, float angle) {
			Quaternion q = Quaternion.AngleAxis(angle, axis);
			position = point + q * (position - point);
			rotation = q * rotation;
		}
	}
}
