// Stand-in for the Unity engine: the application (scene loading by name, paths, quitting).
using System;
using System.IO;

namespace UnityEngine
{
	public static class Application
	{
		internal static string s_sLoadedLevelName = "";
		private static string s_sDataPath;

		public static string loadedLevelName { get { return s_sLoadedLevelName; } }

		/// The folder that holds PlayerPrefs and the download cache (the player sets it).
		public static string persistentDataPath
		{
			get
			{
				if (s_sDataPath == null)
				{
					s_sDataPath = Path.Combine(Path.GetTempPath(), "allstars-" + Environment.ProcessId);
					Directory.CreateDirectory(s_sDataPath);
				}
				return s_sDataPath;
			}
			set
			{
				s_sDataPath = value;
				Directory.CreateDirectory(value);
			}
		}

		public static string temporaryCachePath
		{
			get
			{
				string sPath = Path.Combine(persistentDataPath, "cache");
				Directory.CreateDirectory(sPath);
				return sPath;
			}
		}

		public static void LoadLevel(string sName)
		{
			Engine.LoadLevel(sName);
		}

		public static AsyncOperation LoadLevelAsync(string sName)
		{
			Engine.LoadLevel(sName);
			return Engine.s_levelOp = new AsyncOperation();
		}

		public static void Quit()
		{
		}
	}
}
