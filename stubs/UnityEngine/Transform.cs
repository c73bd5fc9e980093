// Stand-in for the Unity engine: Transform (the hierarchy, lookups by path and the composed local and
// world placement).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		internal Transform m_parent;
		internal readonly List<Transform> m_children = new List<Transform>();
		internal Vector3 m_localPosition = Vector3.zero;
		internal Quaternion m_localRotation = Quaternion.identity;
		internal Vector3 m_localScale = Vector3.one;

		// Placeholder children are laid out on one world grid, 60 units apart, so none overlaps another.
		private static int s_placeholderSlot;
		private const int PLACEHOLDER_COLUMNS = 20;
		private const float PLACEHOLDER_SPACING = 60f;

		internal static void _ResetPlaceholderSlots()
		{
			s_placeholderSlot = 0;
		}

		#region Hierarchy
		public Transform parent
		{
			get { return m_parent; }
			set { SetParent(value, true); }
		}

		public void SetParent(Transform parent)
		{
			SetParent(parent, true);
		}

		public void SetParent(Transform parent, bool worldPositionStays)
		{
			Vector3 pos = position;
			Quaternion rot = rotation;
			Vector3 scale = lossyScale;
			if (m_parent != null)
			{
				m_parent.m_children.Remove(this);
			}
			m_parent = parent;
			if (parent != null)
			{
				parent.m_children.Add(this);
			}
			if (worldPositionStays)
			{
				position = pos;
				rotation = rot;
				Vector3 ps = parent == null ? Vector3.one : parent.lossyScale;
				m_localScale = new Vector3(_Div(scale.x, ps.x), _Div(scale.y, ps.y), _Div(scale.z, ps.z));
			}
			EngineHost._OnTreeCreated(gameObject);
		}

		public int childCount { get { return m_children.Count; } }

		/// <summary>On a placeholder, the children up to the index asked are created, named by their index.</summary>
		public Transform GetChild(int index)
		{
			// Unity throws for any index outside the children. Here a placeholder instead creates
			// children until the index exists, and only a negative index or an ordinary object
			// reaches the throwing list lookup.
			while (gameObject.m_placeholder && index >= m_children.Count && index >= 0)
			{
				_CreatePlaceholderChild("child" + m_children.Count);
			}
			return m_children[index];
		}

		public IEnumerator GetEnumerator()
		{
			return new List<Transform>(m_children).GetEnumerator();
		}

		/// <summary>
		/// Finds a descendant by a path such as "a/b/c". On a placeholder the missing steps are created.
		/// </summary>
		public Transform Find(string name)
		{
			Transform current = this;
			foreach (string part in name.Split('/'))
			{
				if (part.Length == 0)
				{
					continue;
				}
				Transform next = null;
				foreach (Transform child in current.m_children)
				{
					if (!child.m_destroyed && child.gameObject.name == part)
					{
						next = child;
						break;
					}
				}
				if (next == null)
				{
					if (!current.gameObject.m_placeholder)
					{
						return null;
					}
					next = current._CreatePlaceholderChild(part);
				}
				current = next;
			}
			return current;
		}

		public Transform FindChild(string name)
		{
			return Find(name);
		}

		private Transform _CreatePlaceholderChild(string childName)
		{
			GameObject go = new GameObject(childName, true);
			go.m_placeholder = true;
			Transform t = go.transform;
			t.m_parent = this;
			m_children.Add(t);
			int slot = s_placeholderSlot++;
			// Unity creates nothing here. Each new placeholder takes the next of 20 columns, at
			// world x from -570 to 570, and moves one row lower every 20 slots: slot 21 lands at
			// (-510, -60, 0).
			Vector3 world = new Vector3((slot % PLACEHOLDER_COLUMNS - PLACEHOLDER_COLUMNS / 2) * PLACEHOLDER_SPACING + PLACEHOLDER_SPACING / 2,
				-(slot / PLACEHOLDER_COLUMNS) * PLACEHOLDER_SPACING, 0f);
			Vector3 ls = lossyScale;
			// A zero scale on any axis cannot be undone, so the grid point is then kept as the
			// local position.
			if (ls.x != 0f && ls.y != 0f && ls.z != 0f)
			{
				t.m_localPosition = InverseTransformPoint(world);
			}
			else
			{
				t.m_localPosition = world;
			}
			EngineHost._OnTreeCreated(go);
			return t;
		}
		#endregion

		#region Placement
		public Vector3 localPosition
		{
			get { return m_localPosition; }
			set { m_localPosition = value; }
		}

		public Quaternion localRotation
		{
			get { return m_localRotation; }
			set { m_localRotation = value; }
		}

		public Vector3 localScale
		{
			get { return m_localScale; }
			set { m_localScale = value; }
		}

		public Vector3 localEulerAngles
		{
			get { return m_localRotation.eulerAngles; }
			set { m_localRotation = Quaternion.Euler(value); }
		}

		public Vector3 position
		{
			get { return m_parent == null ? m_localPosition : m_parent.TransformPoint(m_localPosition); }
			set { m_localPosition = m_parent == null ? value : m_parent.InverseTransformPoint(value); }
		}

		public Quaternion rotation
		{
			get { return m_parent == null ? m_localRotation : m_parent.rotation * m_localRotation; }
			set { m_localRotation = m_parent == null ? value : Quaternion.Inverse(m_parent.rotation) * value; }
		}

		public Vector3 eulerAngles
		{
			get { return rotation.eulerAngles; }
			set { rotation = Quaternion.Euler(value); }
		}

		public Vector3 lossyScale
		{
			get
			{
				if (m_parent == null)
				{
					return m_localScale;
				}
				Vector3 p = m_parent.lossyScale;
				return new Vector3(p.x * m_localScale.x, p.y * m_localScale.y, p.z * m_localScale.z);
			}
		}

		public Vector3 forward { get { return rotation * new Vector3(0f, 0f, 1f); } }

		public void Rotate(float xAngle, float yAngle, float zAngle)
		{
			m_localRotation = m_localRotation * Quaternion.Euler(xAngle, yAngle, zAngle);
		}

		/// <summary>Turns the transform by angle degrees about the axis through a world point, moving its position too.</summary>
		public void RotateAround(Vector3 point, Vector3 axis, float angle)
		{
			float length = (float)System.Math.Sqrt(axis.x * axis.x + axis.y * axis.y + axis.z * axis.z);
			Vector3 n = new Vector3(axis.x / length, axis.y / length, axis.z / length);
			float half = angle * (float)System.Math.PI / 360f;
			float sin = (float)System.Math.Sin(half);
			Quaternion q = new Quaternion(n.x * sin, n.y * sin, n.z * sin, (float)System.Math.Cos(half));
			position = point + q * (position - point);
			rotation = q * rotation;
		}

		/// <summary>Local point to world point, through every parent.</summary>
		public Vector3 TransformPoint(Vector3 p)
		{
			Vector3 scaled = new Vector3(p.x * m_localScale.x, p.y * m_localScale.y, p.z * m_localScale.z);
			Vector3 inParent = m_localPosition + m_localRotation * scaled;
			return m_parent == null ? inParent : m_parent.TransformPoint(inParent);
		}

		/// <summary>World point to local point.</summary>
		public Vector3 InverseTransformPoint(Vector3 p)
		{
			Vector3 inParent = m_parent == null ? p : m_parent.InverseTransformPoint(p);
			Vector3 r = Quaternion.Inverse(m_localRotation) * (inParent - m_localPosition);
			return new Vector3(_Div(r.x, m_localScale.x), _Div(r.y, m_localScale.y), _Div(r.z, m_localScale.z));
		}

		private static float _Div(float a, float b)
		{
			return b == 0f ? 0f : a / b;
		}
		#endregion
	}
}
