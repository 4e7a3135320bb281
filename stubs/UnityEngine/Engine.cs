// Stand-in for the Unity player loop: simulated frames and time, lifecycle messages, coroutines,
// SendMessage, destruction, scene loading and blank placeholders for missing scene content.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		/// <summary>
		/// Every frame advances simulated time by exactly this step, whereas Unity's frame time
		/// varies from frame to frame.
		/// </summary>
		public const float kFrameTime = 1f / 30f;

		internal static List<GameObject> s_objects = new List<GameObject>();
		private static List<Routine> s_routines = new List<Routine>();
		private static List<KeyValuePair<Object, float>> s_destroys = new List<KeyValuePair<Object, float>>();
		private static Dictionary<string, Action> s_scenes = new Dictionary<string, Action>();
		private static Dictionary<string, KeyValuePair<string, Type[]>> s_prefabs = new Dictionary<string, KeyValuePair<string, Type[]>>();
		private static Dictionary<string, Action<GameObject>> s_prefabWires = new Dictionary<string, Action<GameObject>>();
		private static HashSet<string> s_absent = new HashSet<string>();
		private static string s_sPendingLevel;
		internal static AsyncOperation s_levelOp;
		private static Dictionary<string, Type> s_types = new Dictionary<string, Type>();
		private static List<GameObject> s_sceneObjects;

		private class Routine
		{
			public MonoBehaviour owner;
			public string method;
			public Stack<IEnumerator> stack = new Stack<IEnumerator>();
			public object wait;
			public Coroutine handle;
		}

		/// Registers how a scene is built when the game loads it by name.
		public static void RegisterScene(string sName, Action build)
		{
			s_scenes[sName] = build;
		}

		/// Registers the tag and the components that a prefab of that name holds.
		public static void RegisterPrefab(string sName, string sTag, params Type[] components)
		{
			s_prefabs[sName] = new KeyValuePair<string, Type[]>(sTag, components);
		}

		/// Registers a child's name or a tag that no scene holds (the game looks it up to learn that it is not
		/// there): Transform.Find and GameObject.FindWithTag make no placeholder of it.
		public static void RegisterAbsent(string sName)
		{
			s_absent.Add(sName);
		}

		internal static bool IsAbsent(string sPath)
		{
			return s_absent.Contains(sPath);
		}

		/// Registers the inspector's wiring of a prefab of that name: it runs on each copy the game makes of it.
		public static void RegisterPrefabWiring(string sName, Action<GameObject> wire)
		{
			s_prefabWires[sName] = wire;
		}

		internal static void FillPrefab(GameObject go)
		{
			KeyValuePair<string, Type[]> prefab;
			if (!s_prefabs.TryGetValue(go.name, out prefab))
				return;
			go.tag = prefab.Key;
			go.m_bScripted = true;
			foreach (Type t in prefab.Value)
				go.AddComponent(t);
		}

		/// Forgets every object, routine and scene: a new player.
		public static void Reset()
		{
			foreach (GameObject go in s_objects)
			{
				foreach (Component c in go.m_components)
					c.m_bDestroyed = true;
				go.m_bDestroyed = true;
			}
			s_objects.Clear();
			s_routines.Clear();
			s_destroys.Clear();
			s_scenes.Clear();
			s_prefabs.Clear();
			s_prefabWires.Clear();
			s_absent.Clear();
			s_sPendingLevel = null;
			s_sceneObjects = null;
			s_messages.Clear();
			Time.Reset();
			Random.Reset();
			Application.s_sLoadedLevelName = "";
		}

		internal static IEnumerable<GameObject> Live()
		{
			foreach (GameObject go in s_objects.ToArray())
				if (!go.m_bDestroyed)
					yield return go;
		}

		/// The roots of the hierarchy, in creation order.
		public static List<GameObject> Roots()
		{
			List<GameObject> list = new List<GameObject>();
			foreach (GameObject go in Live())
				if (go.transform.parent == null)
					list.Add(go);
			return list;
		}

		internal static IEnumerable<Object> AllObjects(Type type)
		{
			foreach (GameObject go in Live())
			{
				if (!go.activeInHierarchy)
					continue;
				if (type.IsInstanceOfType(go))
					yield return go;
				foreach (Component c in go.m_components.ToArray())
					if (!c.m_bDestroyed && type.IsInstanceOfType(c))
						yield return c;
			}
		}

		internal static Type FindType(string sName)
		{
			Type t;
			if (s_types.TryGetValue(sName, out t))
				return t;
			foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
			{
				t = a.GetType(sName) ?? a.GetType("UnityEngine." + sName);
				if (t != null)
					break;
			}
			s_types[sName] = t;
			return t;
		}

		/// An object of the scene being built, holding these components and no other; the scene's
		/// content that the code finds under it is made blank on demand, as for a placeholder.
		/// While a level is built, the objects wake once all of them exist, as in a Unity scene.
		public static GameObject SceneObject(string sName, params Type[] components)
		{
			GameObject go = new GameObject(sName);
			go.m_bPlaceholder = true;
			go.m_bActiveSelf = false;
			go.m_bScripted = true;
			foreach (Type t in components)
				go.AddComponent(t);
			if (s_sceneObjects != null)
				s_sceneObjects.Add(go);
			else
				go.SetActive(true);
			return go;
		}

		internal static GameObject Placeholder(string sName, Transform parent)
		{
			GameObject go = new GameObject(sName);
			go.m_bPlaceholder = true;
			if (parent != null)
				go.transform.parent = parent;
			return go;
		}

		#region Lifecycle

		internal static object Call(object target, string sMethod, object[] args)
		{
			int nArgs = args == null ? 0 : args.Length;
			for (Type t = target.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (m.Name != sMethod)
						continue;
					ParameterInfo[] ps = m.GetParameters();
					if (ps.Length == nArgs)
						return Invoke(m, target, args);
					// A method that takes one parameter and is sent no argument is called here
					// with null. Unity's SendMessage instead logs an error that the function
					// requires a parameter, and does not call it.
					if (ps.Length == 1 && nArgs == 0)
						return Invoke(m, target, new object[] { null });
					if (ps.Length == 0 && nArgs == 1)
						return Invoke(m, target, null);
				}
			}
			return null;
		}

		private static object Invoke(MethodInfo m, object target, object[] args)
		{
			try
			{
				return m.Invoke(target, args);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException);
				return null;
			}
			catch (ArgumentException)
			{
				Debug.LogError(m.DeclaringType.Name + "." + m.Name + " does not take that argument");
				return null;
			}
		}

		private static bool Has(object target, string sMethod)
		{
			for (Type t = target.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
				if (t.GetMember(sMethod, MemberTypes.Method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly).Length > 0)
					return true;
			return false;
		}

		private static void Message(MonoBehaviour mb, string sMethod)
		{
			object result = Call(mb, sMethod, null);
			if (result is IEnumerator)
				StartCoroutine(mb, (IEnumerator)result, null);
		}

		internal static void Added(Component c)
		{
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb != null && !c.gameObject.m_bAsset && c.gameObject.activeInHierarchy)
				Wake(mb);
		}

		internal static void Awake(Component c)
		{
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb != null && !mb.m_bAwoken)
			{
				mb.m_bAwoken = true;
				Message(mb, "Awake");
			}
		}

		private static void Wake(MonoBehaviour mb)
		{
			Awake(mb);
			if (mb.enabled && !mb.m_bDestroyed)
				Message(mb, "OnEnable");
		}

		internal static void ActiveChanged(GameObject go, bool bActive)
		{
			foreach (Component c in go.m_components.ToArray())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb == null || mb.m_bDestroyed)
					continue;
				if (bActive)
					Wake(mb);
				else if (mb.enabled)
				{
					Message(mb, "OnDisable");
					StopCoroutines(mb, null);
				}
			}
			foreach (Transform t in go.transform.Children())
				if (t.gameObject.m_bActiveSelf)
					ActiveChanged(t.gameObject, bActive);
		}

		internal static void EnabledChanged(Behaviour b, bool bEnabled)
		{
			MonoBehaviour mb = b as MonoBehaviour;
			if (mb == null)
				return;
			if (bEnabled)
				Wake(mb);
			else
				Message(mb, "OnDisable");
		}

		internal static void Destroy(Object o, float fDelay)
		{
			if (o != null)
				s_destroys.Add(new KeyValuePair<Object, float>(o, Time.time + fDelay));
		}

		internal static void DestroyNow(Object o)
		{
			if (ReferenceEquals(o, null) || o.m_bDestroyed)
				return;
			GameObject go = o as GameObject;
			if (go != null)
			{
				foreach (Transform t in go.transform.Children())
					DestroyNow(t.gameObject);
				foreach (Component c in go.m_components.ToArray())
					DestroyNow(c);
				go.m_bDestroyed = true;
				go.transform.parent = null;
				s_objects.Remove(go);
				return;
			}
			MonoBehaviour mb = o as MonoBehaviour;
			if (mb != null)
			{
				if (mb.gameObject.activeInHierarchy && mb.enabled && mb.m_bAwoken)
					Message(mb, "OnDisable");
				if (mb.m_bAwoken)
					Message(mb, "OnDestroy");
				StopCoroutines(mb, null);
			}
			Component comp = o as Component;
			if (comp != null && !(comp is Transform))
				comp.gameObject.m_components.Remove(comp);
			o.m_bDestroyed = true;
		}

		internal static Object Clone(Object original, Action<Transform> place)
		{
			if (original == null)
				return null;
			GameObject goOrig = original as GameObject ?? ((Component)original).gameObject;
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			GameObject copy = CloneTree(goOrig, null, map);
			copy.name = goOrig.name + "(Clone)";
			foreach (Object o in map.Values)
				Remap(o, map);
			Action<GameObject> wire;
			if (goOrig.m_bAsset && s_prefabWires.TryGetValue(goOrig.name, out wire))
				wire(copy);
			if (place != null)
				place(copy.transform);
			if (copy.activeInHierarchy)
			{
				copy.m_bWoken = true;
				WakeTree(copy);
			}
			return original is GameObject ? (Object)copy : map[original];
		}

		private static GameObject CloneTree(GameObject src, Transform parent, Dictionary<Object, Object> map)
		{
			GameObject go = new GameObject(src.name);
			go.tag = src.tag;
			go.layer = src.layer;
			go.m_bActiveSelf = src.m_bActiveSelf;
			go.m_bPlaceholder = src.m_bPlaceholder;
			go.m_bScripted = src.m_bScripted;
			map[src] = go;
			map[src.transform] = go.transform;
			go.transform.localPosition = src.transform.localPosition;
			go.transform.localRotation = src.transform.localRotation;
			go.transform.localScale = src.transform.localScale;
			foreach (Component c in src.m_components)
			{
				if (c is Transform || c.m_bDestroyed)
					continue;
				Component cc = c.Copy();
				MonoBehaviour mb = cc as MonoBehaviour;
				if (mb != null)
				{
					mb.m_bAwoken = false;
					mb.m_bStarted = false;
				}
				go.Attach(cc);
				map[c] = cc;
			}
			if (parent != null)
				go.transform.parent = parent;
			foreach (Transform t in src.transform.Children())
				CloneTree(t.gameObject, go.transform, map);
			return go;
		}

		private static void Remap(Object o, Dictionary<Object, Object> map)
		{
			if (!(o is Component) || o is Transform)
				return;
			for (Type t = o.GetType(); t != null && t != typeof(Component); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.Name == "m_gameObject" || !typeof(Object).IsAssignableFrom(f.FieldType))
						continue;
					Object v = f.GetValue(o) as Object;
					Object mapped;
					if (!ReferenceEquals(v, null) && map.TryGetValue(v, out mapped))
						f.SetValue(o, mapped);
				}
			}
		}

		private static void WakeTree(GameObject go)
		{
			if (!go.m_bActiveSelf)
				return;
			foreach (Component c in go.m_components.ToArray())
				if (c is MonoBehaviour && !((MonoBehaviour)c).m_bAwoken && !c.m_bDestroyed)
					Wake((MonoBehaviour)c);
			foreach (Transform t in go.transform.Children())
				WakeTree(t.gameObject);
		}

		#endregion

		#region Messages

		internal static void Send(GameObject go, string sMethod, object[] args)
		{
			foreach (Component c in go.m_components.ToArray())
				if (c is MonoBehaviour && !c.m_bDestroyed)
					Call(c, sMethod, args);
		}

		private static List<string[]> s_messages = new List<string[]>();

		/// Native plugins call back into the game this way: delivered at the start of the next frame.
		public static void UnitySendMessage(string sObject, string sMethod, string sMessage)
		{
			s_messages.Add(new[] { sObject, sMethod, sMessage });
		}

		private static void DeliverMessages()
		{
			List<string[]> messages = s_messages;
			s_messages = new List<string[]>();
			foreach (string[] m in messages)
				GameObject.Find(m[0]).SendMessage(m[1], m[2]);
		}

		#endregion

		#region Coroutines

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string sMethod)
		{
			Routine r = new Routine();
			r.owner = owner;
			r.method = sMethod;
			r.handle = new Coroutine();
			if (routine == null)
			{
				r.handle.m_bDone = true;
				return r.handle;
			}
			r.stack.Push(routine);
			Step(r);
			if (!r.handle.m_bDone)
				s_routines.Add(r);
			return r.handle;
		}

		internal static void StopCoroutines(MonoBehaviour owner, string sMethod)
		{
			foreach (Routine r in s_routines.ToArray())
				if (r.owner == (object)owner && (sMethod == null || r.method == sMethod))
				{
					r.handle.m_bDone = true;
					s_routines.Remove(r);
				}
		}


		// Runs a routine until it yields something to wait for.
		private static void Step(Routine r)
		{
			r.wait = null;
			while (r.stack.Count > 0)
			{
				IEnumerator top = r.stack.Peek();
				bool bMore;
				try
				{
					bMore = top.MoveNext();
				}
				catch (Exception e)
				{
					Debug.LogException(e);
					bMore = false;
					r.stack.Clear();
					break;
				}
				if (!bMore)
				{
					r.stack.Pop();
					continue;
				}
				object y = top.Current;
				if (y is IEnumerator)
				{
					r.stack.Push((IEnumerator)y);
					continue;
				}
				if (y is WaitForSeconds)
					r.wait = Time.time + ((WaitForSeconds)y).m_fSeconds;
				else
					r.wait = y ?? (object)Time.frameCount;
				return;
			}
			r.handle.m_bDone = true;
		}

		private static bool Ready(Routine r, bool bEndOfFrame)
		{
			object w = r.wait;
			if (w is WaitForEndOfFrame)
				return bEndOfFrame;
			if (bEndOfFrame)
				return false;
			if (w is int)
				return Time.frameCount > (int)w;
			if (w is float)
				return Time.time >= (float)w;
			if (w is Coroutine)
				return ((Coroutine)w).m_bDone;
			if (w is WWW)
				return ((WWW)w).isDone;
			if (w is AsyncOperation)
				return ((AsyncOperation)w).isDone;
			return true;
		}

		private static void RunRoutines(bool bEndOfFrame)
		{
			foreach (Routine r in s_routines.ToArray())
			{
				if (!s_routines.Contains(r))
					continue;
				if (r.owner.m_bDestroyed)
				{
					s_routines.Remove(r);
					continue;
				}
				if (!Ready(r, bEndOfFrame))
					continue;
				Step(r);
				if (r.handle.m_bDone)
					s_routines.Remove(r);
			}
		}

		/// Whether a coroutine waits on a request or a scene load that is not finished.
		public static bool Busy()
		{
			foreach (Routine r in s_routines)
			{
				if (r.wait is WWW && !((WWW)r.wait).isDone)
					return true;
				if (r.wait is AsyncOperation && !((AsyncOperation)r.wait).isDone)
					return true;
			}
			return s_sPendingLevel != null || s_messages.Count > 0;
		}

		#endregion

		#region Frames

		/// One frame of the player loop: Start, FixedUpdate, physics, Update, animators and agents,
		/// coroutines, LateUpdate, end-of-frame coroutines, destruction, scene loading.
		public static void Frame()
		{
			Time.Advance(kFrameTime);
			DeliverMessages();
			// as Unity: what a Start makes starts in the same frame, before Update and the coroutines
			for (bool bStarted = true; bStarted; )
			{
				bStarted = false;
				foreach (GameObject go in Live())
				{
					if (!go.activeInHierarchy)
						continue;
					foreach (Component c in go.m_components.ToArray())
					{
						MonoBehaviour mb = c as MonoBehaviour;
						if (mb == null || mb.m_bDestroyed || !mb.enabled || mb.m_bStarted || !mb.m_bAwoken)
							continue;
						mb.m_bStarted = true;
						bStarted = true;
						Message(mb, "Start");
					}
				}
			}
			// FixedUpdate and the physics step run exactly once per frame here; Unity runs them
			// zero or more times per frame, on their own fixed timestep.
			Each("FixedUpdate");
			Physics.Step();
			Each("Update");
			Animator.Step();
			NavMeshAgent.Step();
			// requests are answered within the frame: simulated time does not run ahead of the network
			foreach (Routine r in s_routines.ToArray())
				if (r.wait is WWW)
					((WWW)r.wait).Wait();
			RunRoutines(false);
			Each("LateUpdate");
			RunRoutines(true);
			foreach (KeyValuePair<Object, float> d in s_destroys.ToArray())
				if (d.Value <= Time.time)
				{
					s_destroys.Remove(d);
					DestroyNow(d.Key);
				}
			if (s_sPendingLevel != null)
			{
				string sLevel = s_sPendingLevel;
				s_sPendingLevel = null;
				BuildLevel(sLevel);
				// An async load is done by the end of the frame that requested it, whereas Unity's
				// LoadLevelAsync loads over several frames and sets isDone only once loading has
				// finished.
				if (s_levelOp != null)
					s_levelOp.isDone = true;
				s_levelOp = null;
			}
		}

		private static void Each(string sMethod)
		{
			foreach (GameObject go in Live())
			{
				if (!go.activeInHierarchy)
					continue;
				foreach (Component c in go.m_components.ToArray())
				{
					MonoBehaviour mb = c as MonoBehaviour;
					if (mb != null && !mb.m_bDestroyed && mb.enabled && mb.m_bStarted && Has(mb, sMethod))
						Call(mb, sMethod, null);
				}
			}
		}

		internal static void LoadLevel(string sName)
		{
			s_sPendingLevel = sName;
		}

		private static void BuildLevel(string sName)
		{
			foreach (GameObject go in Roots())
				if (!go.m_bKeep)
					DestroyNow(go);
			Application.s_sLoadedLevelName = sName;
			Action build;
			// A name with no registered build only logs a warning, after the current scene's roots
			// are already destroyed and the name is recorded as loaded. Unity logs an error for a
			// level missing from the build settings and keeps the current scene.
			if (!s_scenes.TryGetValue(sName, out build))
			{
				Debug.LogWarning("Level '" + sName + "' is not registered");
				return;
			}
			s_sceneObjects = new List<GameObject>();
			try
			{
				build();
			}
			finally
			{
				List<GameObject> built = s_sceneObjects;
				s_sceneObjects = null;
				foreach (GameObject go in built)
					go.m_bActiveSelf = true;
				foreach (GameObject go in built)
					if (!go.m_bDestroyed && go.activeInHierarchy)
						WakeTree(go);
			}
		}

		#endregion
	}
}
