// Stand-in for the Unity engine's PlayerPrefs (a file in persistentDataPath) and Caching (bundles by url and version).
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		private static Dictionary<string, string> s_values;
		private static string s_sFile;

		private static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }

		// loaded on first use, and again when the player points persistentDataPath elsewhere
		private static Dictionary<string, string> Values
		{
			get
			{
				if (s_values == null || s_sFile != FilePath)
				{
					s_sFile = FilePath;
					s_values = File.Exists(s_sFile)
						? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(s_sFile))
						: new Dictionary<string, string>();
				}
				return s_values;
			}
		}

		public static string GetString(string sKey)
		{
			string s;
			return Values.TryGetValue(sKey, out s) ? s : "";
		}

		/// <summary>
		/// Each set writes the file at once here; Unity keeps changes in memory until Save or quit.
		/// </summary>
		public static void SetString(string sKey, string sValue)
		{
			Values[sKey] = sValue ?? "";
			Save();
		}

		public static void Save()
		{
			Dictionary<string, string> values = Values;
			File.WriteAllText(s_sFile, JsonSerializer.Serialize(values));
		}
	}

	public static class Caching
	{
		/// <summary>
		/// The limit is stored but never applied here; Unity evicts bundles beyond it.
		/// </summary>
		public static long maximumAvailableDiskSpace { get; set; } = long.MaxValue;
		public static bool ready { get { return true; } }

		private static string Folder
		{
			get
			{
				string sPath = Path.Combine(Application.temporaryCachePath, "bundles");
				Directory.CreateDirectory(sPath);
				return sPath;
			}
		}

		/// The file that holds a url's download of that version.
		internal static string Entry(string sUrl, int nVersion)
		{
			StringBuilder sb = new StringBuilder();
			foreach (char c in sUrl)
				sb.Append(char.IsLetterOrDigit(c) || c == '.' ? c : '_');
			return Path.Combine(Folder, sb + "@" + nVersion);
		}

		public static bool IsVersionCached(string sUrl, int nVersion)
		{
			return File.Exists(Entry(sUrl, nVersion));
		}

		public static bool MarkAsUsed(string sUrl, int nVersion)
		{
			string sFile = Entry(sUrl, nVersion);
			if (!File.Exists(sFile))
				return false;
			File.SetLastWriteTimeUtc(sFile, System.DateTime.UtcNow);
			return true;
		}

		public static bool CleanCache()
		{
			Directory.Delete(Folder, true);
			return true;
		}
	}
}
