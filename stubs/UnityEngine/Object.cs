// Stand-in for the Unity engine: UnityEngine.Object, the base of every engine object.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Object
	{
		internal bool m_bDestroyed;
		private string m_sName = "";

		public virtual string name
		{
			get { return m_sName; }
			set { m_sName = value; }
		}

		public int GetInstanceID()
		{
			return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);
		}

		public override string ToString()
		{
			return m_sName + " (" + GetType().Name + ")";
		}

		public override bool Equals(object o)
		{
			return ReferenceEquals(this, o) || (o == null && m_bDestroyed);
		}

		public override int GetHashCode()
		{
			return GetInstanceID();
		}

		public static implicit operator bool(Object o)
		{
			return !ReferenceEquals(o, null) && !o.m_bDestroyed;
		}

		public static bool operator ==(Object a, Object b)
		{
			bool bA = a, bB = b;
			if (!bA || !bB)
				return bA == bB;
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b)
		{
			return !(a == b);
		}

		public static void Destroy(Object o)
		{
			Engine.Destroy(o, 0f);
		}

		public static void Destroy(Object o, float fDelay)
		{
			Engine.Destroy(o, fDelay);
		}

		public static void DestroyImmediate(Object o)
		{
			Engine.DestroyNow(o);
		}

		public static void DontDestroyOnLoad(Object o)
		{
			// For a child, this stub keeps the child's root, where Unity warns that
			// DontDestroyOnLoad works only on root objects.
			GameObject go = o as GameObject ?? (o as Component)?.gameObject;
			if (go != null)
				go.transform.root.gameObject.m_bKeep = true;
		}

		public static Object Instantiate(Object original)
		{
			return Engine.Clone(original, null);
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			return Engine.Clone(original, t => { t.position = position; t.rotation = rotation; });
		}

		public static Object FindObjectOfType(Type type)
		{
			foreach (Object o in Engine.AllObjects(type))
				return o;
			return null;
		}

		public static T[] FindObjectsOfType<T>() where T : Object
		{
			return (T[])FindObjectsOfType(typeof(T));
		}

		public static Object[] FindObjectsOfType(Type type)
		{
			List<Object> list = new List<Object>(Engine.AllObjects(type));
			Array result = Array.CreateInstance(type, list.Count);
			for (int i = 0; i < list.Count; i++)
				result.SetValue(list[i], i);
			return (Object[])result;
		}
	}
}
