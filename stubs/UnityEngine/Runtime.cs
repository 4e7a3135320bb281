// Stand-in for the Unity engine: simulated time, the application, logging, yield instructions and resources.
using System;
using System.Collections;
using System.IO;

namespace UnityEngine
{
	public static class Time
	{
		private static float s_fTime;
		private static int s_nFrame;

		public static float time { get { return s_fTime; } }
		/// <summary>
		/// A fixed frame length scaled by timeScale here, where Unity measures each frame.
		/// </summary>
		public static float deltaTime { get { return Engine.kFrameTime * timeScale; } }
		/// <summary>
		/// The simulated clock here; Unity counts real seconds regardless of timeScale.
		/// </summary>
		public static float realtimeSinceStartup { get { return s_fTime; } }
		public static float fixedDeltaTime { get; set; } = 0.02f;
		public static float timeScale { get; set; } = 1f;
		public static int frameCount { get { return s_nFrame; } }

		internal static void Advance(float fDelta)
		{
			s_fTime += fDelta;
			s_nFrame++;
		}

		internal static void Reset()
		{
			s_fTime = 0f;
			s_nFrame = 0;
			timeScale = 1f;
		}
	}

	public static class Debug
	{
		/// <summary>
		/// Always false here; Unity gives true in the editor and in development builds.
		/// </summary>
		public static bool isDebugBuild { get { return false; } }

		public static void Log(object message) { Console.WriteLine(message); }
		public static void Log(object message, Object context) { Console.WriteLine(message); }
		public static void LogError(object message) { Console.Error.WriteLine("Error: " + message); }
		public static void LogError(object message, Object context) { Console.Error.WriteLine("Error: " + message); }
		public static void LogWarning(object message) { Console.WriteLine("Warning: " + message); }
		public static void LogWarning(object message, Object context) { Console.WriteLine("Warning: " + message); }
		public static void LogException(Exception e) { Console.Error.WriteLine("Exception: " + e); }
		/// <summary>
		/// These do nothing here; in the Unity editor Break pauses play and the draw calls show
		/// lines.
		/// </summary>
		public static void Break() { }
		public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration, bool depthTest) { }
		public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration, bool depthTest) { }
	}

	public class YieldInstruction
	{
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal bool m_bDone;
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float m_fSeconds;

		public WaitForSeconds(float fSeconds)
		{
			m_fSeconds = fSeconds;
		}
	}

	public sealed class WaitForEndOfFrame : YieldInstruction
	{
	}

	public class AsyncOperation : YieldInstruction
	{
		public bool isDone { get; internal set; }
	}

	public class TextAsset : Object
	{
		private string m_sText;
		private byte[] m_bytes;

		internal TextAsset(byte[] bytes)
		{
			m_bytes = bytes;
			m_sText = System.Text.Encoding.UTF8.GetString(bytes).TrimStart('\uFEFF');
		}

		public string text { get { return m_sText; } }
	}

	public static class Resources
	{
		private static string s_sRoot;

		/// The folder that holds the game's Assets/Resources: found above the program unless set.
		public static string root
		{
			get
			{
				for (string s = AppContext.BaseDirectory; s_sRoot == null && s != null; s = Path.GetDirectoryName(s))
					if (Directory.Exists(Path.Combine(s, "src/Assets/Resources")))
						s_sRoot = Path.Combine(s, "src/Assets/Resources");
				return s_sRoot;
			}
			set { s_sRoot = value; }
		}

		public static T Load<T>(string sPath) where T : Object
		{
			return (T)Load(sPath, typeof(T));
		}

		public static Object Load(string sPath, Type type)
		{
			if (type == typeof(TextAsset))
			{
				foreach (string sExt in new[] { ".txt", ".xml", ".json", ".bytes", ".csv" })
				{
					string sFile = Path.Combine(root ?? "", sPath + sExt);
					if (File.Exists(sFile))
					{
						TextAsset ta = new TextAsset(File.ReadAllBytes(sFile));
						ta.name = Path.GetFileName(sPath);
						return ta;
					}
				}
				return null;
			}
			// Other types are never null here: a blank asset of the asked name is made, where
			// Unity returns null for a missing path.
			return Assets.Blank(Path.GetFileName(sPath), type);
		}

		public static AsyncOperation UnloadUnusedAssets()
		{
			AsyncOperation op = new AsyncOperation();
			op.isDone = true;
			return op;
		}
	}

	/// Missing art: blank placeholder assets, named as asked.
	internal static class Assets
	{
		internal static Object Blank(string sName, Type type)
		{
			Object o;
			if (type == typeof(GameObject) || type == typeof(Object))
			{
				GameObject go = new GameObject(sName);
				go.m_bPlaceholder = true;
				go.m_bAsset = true;
				Engine.s_objects.Remove(go);
				Engine.FillPrefab(go);
				o = go;
			}
			else if (typeof(Component).IsAssignableFrom(type))
			{
				GameObject go = (GameObject)Blank(sName, typeof(GameObject));
				o = go.GetComponent(type);
			}
			else
				o = (Object)Activator.CreateInstance(type, true);
			o.name = sName;
			return o;
		}
	}
}
