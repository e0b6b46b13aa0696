// Stand-in for UnityEngine.Transform: an object's place in the hierarchy (parent, ordered children) and its position, rotation and scale.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Positions compose through the parents by scale and offset; rotations are kept as Euler
	/// angles of the object itself and do not turn its children (nothing here is drawn).
	/// </summary>
	public class Transform : Component, IEnumerable
	{
		internal Transform m_Parent;
		internal readonly List<Transform> m_Children = new List<Transform>();
		internal Vector3 m_LocalPosition = Vector3.zero;
		internal Vector3 m_LocalEulerAngles = Vector3.zero;
		internal Vector3 m_LocalScale = Vector3.one;

		public Transform parent
		{
			get { return m_Parent; }
			set { SetParent(value, true); }
		}

		public Transform root
		{
			get
			{
				Transform t = this;
				while (t.m_Parent != null)
				{
					t = t.m_Parent;
				}
				return t;
			}
		}

		public void SetParent(Transform parent)
		{
			SetParent(parent, true);
		}

		/// <summary>With worldPositionStays the world position and scale are kept; otherwise the local ones.</summary>
		public void SetParent(Transform parent, bool worldPositionStays)
		{
			Engine.SetParent(this, parent, worldPositionStays);
		}

		public int childCount
		{
			get { return m_Children.Count; }
		}

		public Transform GetChild(int index)
		{
			if (index < 0 || index >= m_Children.Count)
			{
				throw new UnityException("Transform child out of bounds");
			}
			return m_Children[index];
		}

		/// <summary>A child by name, or by a path of names below this one ("Panel/Button"); inactive ones too.</summary>
		public Transform Find(string n)
		{
			Transform current = this;
			foreach (string part in n.Split('/'))
			{
				Transform next = null;
				foreach (Transform child in current.m_Children)
				{
					if (child.m_GameObject.m_Name == part)
					{
						next = child;
						break;
					}
				}
				if (next == null)
				{
					return null;
				}
				current = next;
			}
			return current;
		}

		public int GetSiblingIndex()
		{
			return m_Parent != null ? m_Parent.m_Children.IndexOf(this) : 0;
		}

		public void SetSiblingIndex(int index)
		{
			if (m_Parent == null)
			{
				return;
			}
			m_Parent.m_Children.Remove(this);
			m_Parent.m_Children.Insert(Math.Max(0, Math.Min(index, m_Parent.m_Children.Count)), this);
		}

		public void SetAsFirstSibling()
		{
			SetSiblingIndex(0);
		}

		public void SetAsLastSibling()
		{
			SetSiblingIndex(int.MaxValue);
		}

		public Vector3 localPosition
		{
			get { return m_LocalPosition; }
			set { m_LocalPosition = value; }
		}

		public Vector3 position
		{
			get
			{
				if (m_Parent == null)
				{
					return m_LocalPosition;
				}
				return m_Parent.position + Multiply(m_Parent.lossyScale, m_LocalPosition);
			}
			set
			{
				m_LocalPosition = m_Parent == null ? value : Divide(value - m_Parent.position, m_Parent.lossyScale);
			}
		}

		public Vector3 localScale
		{
			get { return m_LocalScale; }
			set { m_LocalScale = value; }
		}

		public Vector3 lossyScale
		{
			get { return m_Parent == null ? m_LocalScale : Multiply(m_Parent.lossyScale, m_LocalScale); }
		}

		public Vector3 localEulerAngles
		{
			get { return m_LocalEulerAngles; }
			set { m_LocalEulerAngles = value; }
		}

		public Vector3 eulerAngles
		{
			get { return m_LocalEulerAngles; }
			set { m_LocalEulerAngles = value; }
		}

		public Quaternion localRotation
		{
			get { return ToQuaternion(m_LocalEulerAngles); }
			set { m_LocalEulerAngles = ToEuler(value); }
		}

		public Quaternion rotation
		{
			get { return localRotation; }
			set { localRotation = value; }
		}

		/// <summary>Turns the object by angle degrees about axis (one of the coordinate axes, as the code uses it).</summary>
		public void Rotate(Vector3 axis, float angle)
		{
			Vector3 e = m_LocalEulerAngles + axis * angle;
			m_LocalEulerAngles = new Vector3(Repeat360(e.x), Repeat360(e.y), Repeat360(e.z));
		}

		public IEnumerator GetEnumerator()
		{
			return new List<Transform>(m_Children).GetEnumerator();
		}

		private static float Repeat360(float degrees)
		{
			degrees %= 360f;
			return degrees < 0f ? degrees + 360f : degrees;
		}

		private static Vector3 Multiply(Vector3 a, Vector3 b)
		{
			return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);
		}

		private static Vector3 Divide(Vector3 a, Vector3 b)
		{
			return new Vector3(b.x != 0f ? a.x / b.x : 0f, b.y != 0f ? a.y / b.y : 0f, b.z != 0f ? a.z / b.z : 0f);
		}

		/// <summary>Unity's Euler order: z, then x, then y, in degrees.</summary>
		private static Quaternion ToQuaternion(Vector3 euler)
		{
			double rad = Math.PI / 360.0;
			double cx = Math.Cos(euler.x * rad), sx = Math.Sin(euler.x * rad);
			double cy = Math.Cos(euler.y * rad), sy = Math.Sin(euler.y * rad);
			double cz = Math.Cos(euler.z * rad), sz = Math.Sin(euler.z * rad);
			return new Quaternion(
				(float)(cy * sx * cz + sy * cx * sz),
				(float)(sy * cx * cz - cy * sx * sz),
				(float)(cy * cx * sz - sy * sx * cz),
				(float)(cy * cx * cz + sy * sx * sz));
		}

		private static Vector3 ToEuler(Quaternion q)
		{
			double deg = 180.0 / Math.PI;
			double sinX = 2.0 * (q.w * q.x - q.y * q.z);
			double x = Math.Abs(sinX) >= 1.0 ? Math.Sign(sinX) * Math.PI / 2.0 : Math.Asin(sinX);
			double y = Math.Atan2(2.0 * (q.w * q.y + q.x * q.z), 1.0 - 2.0 * (q.x * q.x + q.y * q.y));
			double z = Math.Atan2(2.0 * (q.w * q.z + q.x * q.y), 1.0 - 2.0 * (q.x * q.x + q.z * q.z));
			return new Vector3(Repeat360((float)(x * deg)), Repeat360((float)(y * deg)), Repeat360((float)(z * deg)));
		}
	}
}
