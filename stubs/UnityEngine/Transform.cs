// Stand-in for the Unity engine: UnityEngine.Transform (position, rotation and scale in a parent/child hierarchy). Draws nothing; plays nothing.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// World position and rotation are worked out up the parent chain on each read; lossyScale
	/// multiplies local scales component by component, ignoring rotation, while Unity derives it
	/// from the whole world matrix.
	/// </summary>
	public class Transform : Component, IEnumerable
	{
		[NonSerialized] Vector3 m_LocalPosition = Vector3.zero;
		[NonSerialized] Quaternion m_LocalRotation = Quaternion.identity;
		[NonSerialized] Vector3 m_LocalScale = Vector3.one;
		[NonSerialized] Transform m_Parent;
		[NonSerialized] internal List<Transform> children = new List<Transform>();

		public Vector3 localPosition
		{
			get { return m_LocalPosition; }
			set { m_LocalPosition = value; }
		}

		public Quaternion localRotation
		{
			get { return m_LocalRotation; }
			set { m_LocalRotation = value; }
		}

		public Vector3 localScale
		{
			get { return m_LocalScale; }
			set { m_LocalScale = value; }
		}

		public Vector3 position
		{
			get { return m_Parent == null ? m_LocalPosition : m_Parent.TransformPoint(m_LocalPosition); }
			set { m_LocalPosition = m_Parent == null ? value : m_Parent.InverseTransformPoint(value); }
		}

		public Quaternion rotation
		{
			get { return m_Parent == null ? m_LocalRotation : m_Parent.rotation * m_LocalRotation; }
			set { m_LocalRotation = m_Parent == null ? value : Quaternion.Inverse(m_Parent.rotation) * value; }
		}

		public Vector3 lossyScale
		{
			get { return m_Parent == null ? m_LocalScale : Vector3.Scale(m_Parent.lossyScale, m_LocalScale); }
		}

		// Setting the parent keeps the world position, rotation and scale.
		public Transform parent
		{
			get { return m_Parent; }
			set
			{
				if (value == m_Parent)
					return;
				Vector3 p = position, s = lossyScale;
				Quaternion r = rotation;
				SetParentRaw(value);
				if (value != null && value.gameObject.inScene != gameObject.inScene)
				{
					if (value.gameObject.inScene)
						gameObject.EnterScene();
					else
						gameObject.LeaveScene();
				}
				position = p;
				rotation = r;
				Vector3 ps = value == null ? Vector3.one : value.lossyScale;
				m_LocalScale = new Vector3(Divide(s.x, ps.x), Divide(s.y, ps.y), Divide(s.z, ps.z));
				gameObject.RefreshTree();
			}
		}

		internal void SetParentRaw(Transform value)
		{
			if (m_Parent != null)
				m_Parent.children.Remove(this);
			m_Parent = value;
			if (value != null)
				value.children.Add(this);
		}

		static float Divide(float a, float b)
		{
			return b == 0f ? 0f : a / b;
		}

		public Vector3 TransformPoint(Vector3 position)
		{
			Vector3 p = m_LocalPosition + m_LocalRotation * Vector3.Scale(m_LocalScale, position);
			return m_Parent == null ? p : m_Parent.TransformPoint(p);
		}

		public Vector3 InverseTransformPoint(Vector3 position)
		{
			Vector3 p = m_Parent == null ? position : m_Parent.InverseTransformPoint(position);
			p = Quaternion.Inverse(m_LocalRotation) * (p - m_LocalPosition);
			return new Vector3(Divide(p.x, m_LocalScale.x), Divide(p.y, m_LocalScale.y), Divide(p.z, m_LocalScale.z));
		}

		public void Rotate(Vector3 eulerAngles)
		{
			m_LocalRotation = m_LocalRotation * Quaternion.Euler(eulerAngles);
		}

		// Unity 4's old form: about a world axis through the object's own position, angle in radians.
		[Obsolete("use Transform.Rotate instead.")]
		public void RotateAround(Vector3 axis, float angle)
		{
			rotation = Quaternion.AngleAxis(angle * Mathf.Rad2Deg, axis) * rotation;
		}

		public int childCount { get { return children.Count; } }

		[Obsolete("use Transform.childCount instead.")]
		public int GetChildCount()
		{
			return children.Count;
		}

		public Transform GetChild(int index)
		{
			// An index out of range throws the list's ArgumentOutOfRangeException, unlike Unity,
			// which throws a UnityException.
			return children[index];
		}

		// A path of child names separated by '/'; inactive children are found too.
		public Transform FindChild(string name)
		{
			return Find(name, false);
		}

		// With fromRoot, the first name of the path is this transform's own.
		internal Transform Find(string path, bool fromRoot)
		{
			Transform t = this;
			string[] names = path.Split('/');
			for (int i = 0; i < names.Length && t != null; i++)
			{
				if (i == 0 && fromRoot)
				{
					if (t.name != names[0])
						return null;
					continue;
				}
				Transform next = null;
				foreach (Transform child in t.children)
					if (child.name == names[i])
					{
						next = child;
						break;
					}
				t = next;
			}
			return t;
		}

		public IEnumerator GetEnumerator()
		{
			return children.ToArray().GetEnumerator();
		}
	}
}
