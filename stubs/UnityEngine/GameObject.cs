// Stand-in for the Unity engine: GameObject, its components, tags and messages.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal List<Component> m_components = new List<Component>();
		internal bool m_bActiveSelf = true;
		internal bool m_bKeep;
		internal bool m_bPlaceholder;
		// a scene object or a prefab's copy that the start built with its components: it holds no other
		internal bool m_bScripted;
		internal bool m_bAsset;
		// a copy of a prefab that woke when it was made: the components its prefab held are awake
		internal bool m_bWoken;
		private Transform m_transform;

		public GameObject() : this("New Game Object")
		{
		}

		public GameObject(string sName)
		{
			name = sName;
			m_transform = new Transform();
			Attach(m_transform);
			Engine.s_objects.Add(this);
		}

		public string tag { get; set; } = "Untagged";
		public int layer { get; set; }
		public Transform transform { get { return m_transform; } }
		public GameObject gameObject { get { return this; } }
		public bool activeSelf { get { return m_bActiveSelf; } }
		public AudioSource audio { get { return GetComponent<AudioSource>(); } }
		public Camera camera { get { return GetComponent<Camera>(); } }

		public bool activeInHierarchy
		{
			get { return m_bActiveSelf && (m_transform.parent == null || m_transform.parent.gameObject.activeInHierarchy); }
		}

		public void SetActive(bool bValue)
		{
			if (m_bActiveSelf == bValue)
				return;
			bool bWas = activeInHierarchy;
			m_bActiveSelf = bValue;
			if (bWas != activeInHierarchy)
				Engine.ActiveChanged(this, !bWas);
		}

		public bool CompareTag(string sTag)
		{
			return tag == sTag;
		}

		internal void Attach(Component c)
		{
			c.m_gameObject = this;
			c.name = name;
			m_components.Add(c);
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(Type type)
		{
			if (type == typeof(Transform))
				return m_transform;
			Component c = (Component)Activator.CreateInstance(type, true);
			Attach(c);
			Engine.Added(c);
			return c;
		}

		public T GetComponent<T>()
		{
			return (T)(object)GetComponent(typeof(T));
		}

		/// <summary>
		/// A placeholder object without the asked component gets one added, woken if its prefab
		/// copy woke, and returned, where Unity returns null for a missing component.
		/// </summary>
		public Component GetComponent(Type type)
		{
			foreach (Component c in m_components)
				if (!c.m_bDestroyed && type.IsInstanceOfType(c))
					return c;
			// a placeholder holds what its prefab or scene would have held
			if (m_bPlaceholder && !m_bScripted && typeof(Component).IsAssignableFrom(type) && type != typeof(Component) && type != typeof(Behaviour))
			{
				// of an abstract kind (a UITweener) the prefab held one of its kinds: the first by name
				Type kind = type;
				if (type.IsAbstract)
				{
					kind = null;
					foreach (Type t in type.Assembly.GetTypes())
						if (!t.IsAbstract && type.IsAssignableFrom(t) && (kind == null || string.CompareOrdinal(t.Name, kind.Name) < 0))
							kind = t;
				}
				if (kind != null)
				{
					Component c = AddComponent(kind);
					if (m_bWoken)
						Engine.Awake(c);
					return c;
				}
			}
			return null;
		}

		public Component GetComponent(string sType)
		{
			Type type = Engine.FindType(sType);
			return type == null ? null : GetComponent(type);
		}

		public T[] GetComponents<T>()
		{
			List<T> list = new List<T>();
			foreach (Component c in m_components)
				if (!c.m_bDestroyed && c is T)
					list.Add((T)(object)c);
			return list.ToArray();
		}

		public T GetComponentInChildren<T>()
		{
			T[] all = GetComponentsInChildren<T>(false);
			// a placeholder holds what its prefab would have held
			if (all.Length == 0 && m_bPlaceholder)
				return (T)(object)GetComponent(typeof(T));
			return all.Length > 0 ? all[0] : default(T);
		}

		public T[] GetComponentsInChildren<T>(bool bIncludeInactive)
		{
			List<T> list = new List<T>();
			Collect(list, bIncludeInactive);
			return list.ToArray();
		}

		private void Collect<T>(List<T> list, bool bIncludeInactive)
		{
			if (!bIncludeInactive && !activeInHierarchy)
				return;
			list.AddRange(GetComponents<T>());
			foreach (Transform t in m_transform.Children())
				t.gameObject.Collect(list, bIncludeInactive);
		}

		/// <summary>
		/// Inactive objects on the way up are searched here too, where Unity returns only
		/// components found on active objects.
		/// </summary>
		public T GetComponentInParent<T>()
		{
			for (Transform t = m_transform; t != null; t = t.parent)
			{
				T[] found = t.gameObject.GetComponents<T>();
				if (found.Length > 0)
					return found[0];
			}
			return default(T);
		}

		public void SendMessage(string sMethod)
		{
			Engine.Send(this, sMethod, null);
		}

		public void SendMessage(string sMethod, object arg)
		{
			Engine.Send(this, sMethod, new[] { arg });
		}

		/// <summary>
		/// The options are ignored in this stub; Unity, with RequireReceiver, logs an error when no
		/// method on the object takes the message.
		/// </summary>
		public void SendMessage(string sMethod, object arg, SendMessageOptions options)
		{
			Engine.Send(this, sMethod, new[] { arg });
		}

		public void SendMessage(string sMethod, SendMessageOptions options)
		{
			Engine.Send(this, sMethod, null);
		}

		public static GameObject Find(string sName)
		{
			string sPath = sName.TrimStart('/');
			string[] parts = sPath.Split('/');
			foreach (GameObject go in Engine.Live())
			{
				if (go.name != parts[0] || !go.activeInHierarchy)
					continue;
				if (parts.Length == 1)
					return go;
				Transform t = go.transform.FindExisting(sPath.Substring(parts[0].Length + 1));
				if (t != null && t.gameObject.activeInHierarchy)
					return t.gameObject;
			}
			// missing scene content: a blank placeholder of that name
			GameObject root = Engine.Placeholder(parts[0], null);
			return parts.Length == 1 ? root : root.transform.Find(sPath.Substring(parts[0].Length + 1)).gameObject;
		}

		public static GameObject FindWithTag(string sTag)
		{
			foreach (GameObject go in Engine.Live())
				if (go.tag == sTag && go.activeInHierarchy)
					return go;
			// Where Unity returns null when no active object has the tag, this stub returns null
			// only when Engine.IsAbsent holds for the tag, and otherwise makes a placeholder that
			// carries it.
			if (Engine.IsAbsent(sTag))
				return null;
			GameObject ph = Engine.Placeholder(sTag, null);
			ph.tag = sTag;
			return ph;
		}

		public static GameObject[] FindGameObjectsWithTag(string sTag)
		{
			List<GameObject> list = new List<GameObject>();
			foreach (GameObject go in Engine.Live())
				if (go.tag == sTag && go.activeInHierarchy)
					list.Add(go);
			return list.ToArray();
		}

	}

	public enum SendMessageOptions
	{
		RequireReceiver = 0,
		DontRequireReceiver = 1,
	}
}
