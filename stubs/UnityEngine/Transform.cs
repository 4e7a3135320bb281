// Stand-in for the Unity engine: Transform, the hierarchy of objects and their placement.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		private Transform m_parent;
		private List<Transform> m_children = new List<Transform>();

		public Vector3 localPosition { get; set; }
		public Quaternion localRotation { get; set; } = Quaternion.identity;
		public Vector3 localScale { get; set; } = Vector3.one;

		public Transform parent
		{
			get { return m_parent; }
			set
			{
				// as Unity's: the world position stays
				Vector3 v3World = position;
				if (m_parent != null)
					m_parent.m_children.Remove(this);
				m_parent = value;
				if (value != null)
					value.m_children.Add(this);
				position = v3World;
			}
		}

		public Transform root
		{
			get { return m_parent == null ? this : m_parent.root; }
		}

		public int childCount { get { return m_children.Count; } }

		public Transform GetChild(int nIndex)
		{
			// a placeholder has the children its prefab would have had
			while (nIndex >= m_children.Count && gameObject.m_bPlaceholder)
				Engine.Placeholder("Child" + m_children.Count, this);
			return m_children[nIndex];
		}

		internal List<Transform> Children()
		{
			return new List<Transform>(m_children);
		}

		public IEnumerator GetEnumerator()
		{
			return Children().GetEnumerator();
		}

		public Vector3 position
		{
			// World position here is the parent's position plus the local one; Unity also applies
			// the parents' rotation and scale.
			get { return m_parent == null ? localPosition : m_parent.position + localPosition; }
			set { localPosition = m_parent == null ? value : value - m_parent.position; }
		}

		public Quaternion rotation
		{
			// World rotation is the local one here; Unity combines it with the parents' rotations.
			get { return localRotation; }
			set { localRotation = value; }
		}

		public Vector3 eulerAngles
		{
			get { return localRotation.eulerAngles; }
			set { localRotation = Quaternion.Euler(value); }
		}

		public Vector3 localEulerAngles
		{
			get { return localRotation.eulerAngles; }
			set { localRotation = Quaternion.Euler(value); }
		}

		/// <summary>
		/// Only this transform's own scale here; Unity multiplies in the parents' scales.
		/// </summary>
		public Vector3 lossyScale { get { return localScale; } }

		public Vector3 forward { get { return localRotation * Vector3.forward; } }

		public void Translate(Vector3 v, Space relativeTo)
		{
			localPosition += relativeTo == Space.Self ? localRotation * v : v;
		}

		public void Rotate(Vector3 euler)
		{
			eulerAngles = eulerAngles + euler;
		}

		public void LookAt(Vector3 target)
		{
			Vector3 dir = target - position;
			if (dir.sqrMagnitude > 0f)
				localRotation = Quaternion.LookRotation(dir);
		}

		public void LookAt(Transform target)
		{
			LookAt(target.position);
		}

		/// <summary>
		/// Only the position is added here; Unity also applies this transform's rotation and scale.
		/// </summary>
		public Vector3 TransformPoint(Vector3 v)
		{
			return position + v;
		}

		internal Transform FindExisting(string sPath)
		{
			Transform cur = this;
			foreach (string sPart in sPath.Split('/'))
			{
				if (sPart.Length == 0)
					continue;
				Transform next = null;
				foreach (Transform c in cur.m_children)
					if (c.name == sPart && !c.m_bDestroyed)
					{
						next = c;
						break;
					}
				if (next == null)
					return null;
				cur = next;
			}
			return cur;
		}

		/// Missing scene or prefab content: blank children are made along the path.
		public Transform Find(string sPath)
		{
			Transform found = FindExisting(sPath);
			if (found != null || Engine.IsAbsent(sPath))
				return found;
			Transform cur = this;
			foreach (string sPart in sPath.Split('/'))
			{
				if (sPart.Length == 0)
					continue;
				Transform next = cur.FindExisting(sPart);
				cur = next != null ? next : Engine.Placeholder(sPart, cur).transform;
			}
			return cur;
		}

		public Transform FindChild(string sPath)
		{
			return Find(sPath);
		}
	}

	public enum Space
	{
		World = 0,
		Self = 1,
	}
}
