// Stand-in for the Unity engine: Component, Behaviour and MonoBehaviour (coroutines, Invoke).
using System;
using System.Collections;

namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject m_gameObject;

		public GameObject gameObject { get { return m_gameObject; } }

		public override string name
		{
			get { return m_gameObject != null ? m_gameObject.name : base.name; }
			set
			{
				if (m_gameObject != null)
					m_gameObject.name = value;
				else
					base.name = value;
			}
		}
		public Transform transform { get { return m_gameObject.transform; } }

		public string tag
		{
			get { return m_gameObject.tag; }
			set { m_gameObject.tag = value; }
		}

		public GUIText guiText { get { return GetComponent<GUIText>(); } }
		public AudioSource audio { get { return GetComponent<AudioSource>(); } }
		public Camera camera { get { return GetComponent<Camera>(); } }
		public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }

		// a copy as Unity makes it: its serialized lists and arrays are its own
		internal virtual Component Copy()
		{
			// Every field is copied here, private and non-serialized ones too, and only arrays and
			// generic lists get copies of their own. Unity's Instantiate copies serialized fields
			// only, and other fields keep their initial values.
			Component c = (Component)MemberwiseClone();
			for (Type t = GetType(); t != typeof(Component); t = t.BaseType)
			{
				foreach (System.Reflection.FieldInfo f in t.GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly))
				{
					object v = f.GetValue(c);
					if (v is Array)
						f.SetValue(c, ((Array)v).Clone());
					else if (v is System.Collections.IList && f.FieldType.IsGenericType)
						f.SetValue(c, Activator.CreateInstance(v.GetType(), v));
				}
			}
			return c;
		}

		public T GetComponent<T>() { return m_gameObject.GetComponent<T>(); }
		public Component GetComponent(Type type) { return m_gameObject.GetComponent(type); }
		public T[] GetComponents<T>() { return m_gameObject.GetComponents<T>(); }
		public T GetComponentInChildren<T>() { return m_gameObject.GetComponentInChildren<T>(); }
		public T[] GetComponentsInChildren<T>() { return m_gameObject.GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool bIncludeInactive) { return m_gameObject.GetComponentsInChildren<T>(bIncludeInactive); }
		public T GetComponentInParent<T>() { return m_gameObject.GetComponentInParent<T>(); }
		public bool CompareTag(string sTag) { return m_gameObject.CompareTag(sTag); }
		public void SendMessage(string sMethod) { m_gameObject.SendMessage(sMethod); }
		public void SendMessage(string sMethod, object arg) { m_gameObject.SendMessage(sMethod, arg); }
	}

	public class Behaviour : Component
	{
		private bool m_bEnabled = true;

		public bool enabled
		{
			get { return m_bEnabled; }
			set
			{
				if (m_bEnabled == value)
					return;
				m_bEnabled = value;
				if (gameObject != null && gameObject.activeInHierarchy)
					Engine.EnabledChanged(this, value);
			}
		}
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool m_bAwoken;
		internal bool m_bStarted;

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			return Engine.StartCoroutine(this, routine, null);
		}

		public Coroutine StartCoroutine(string sMethod)
		{
			return StartCoroutine(sMethod, null);
		}

		public Coroutine StartCoroutine(string sMethod, object arg)
		{
			object result = Engine.Call(this, sMethod, arg == null ? null : new[] { arg });
			return Engine.StartCoroutine(this, (IEnumerator)result, sMethod);
		}

		public void StopCoroutine(string sMethod)
		{
			Engine.StopCoroutines(this, sMethod);
		}

		// nothing here starts an Invoke: none is pending to cancel
		public void CancelInvoke(string sMethod)
		{
		}

		public bool IsInvoking(string sMethod)
		{
			return false;
		}

	}
}
