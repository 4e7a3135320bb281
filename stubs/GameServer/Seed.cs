// The stand-in of the game server: the seed data file (seed.txt beside the server).
using System;
using System.Collections.Generic;
using System.IO;

namespace AllStars.Server
{
	public class Seed
	{
		private readonly Dictionary<string, List<string[]>> m_sections = new Dictionary<string, List<string[]>>();
		private readonly Dictionary<string, string> m_values = new Dictionary<string, string>();

		public static Seed Load()
		{
			Seed seed = new Seed();
			string sPath = Find();
			if (sPath == null)
				return seed;
			string sSection = "";
			foreach (string sRaw in File.ReadAllLines(sPath))
			{
				string sLine = sRaw.Trim();
				if (sLine.Length == 0 || sLine.StartsWith("#"))
					continue;
				if (sLine.StartsWith("["))
				{
					sSection = sLine.Trim('[', ']');
					continue;
				}
				int nEq = sLine.IndexOf('=');
				if (sSection == "account" && nEq > 0)
				{
					seed.m_values[sLine.Substring(0, nEq)] = sLine.Substring(nEq + 1);
					continue;
				}
				seed.Rows(sSection).Add(sLine.Split('|'));
			}
			return seed;
		}

		// beside this assembly, else walking up from the program to stubs/GameServer
		private static string Find()
		{
			string sBeside = Path.Combine(Path.GetDirectoryName(typeof(Seed).Assembly.Location) ?? "", "seed.txt");
			if (File.Exists(sBeside))
				return sBeside;
			string sDir = AppContext.BaseDirectory;
			while (sDir != null)
			{
				string sPath = Path.Combine(sDir, "seed.txt");
				if (File.Exists(sPath))
					return sPath;
				sPath = Path.Combine(sDir, "stubs", "GameServer", "seed.txt");
				if (File.Exists(sPath))
					return sPath;
				sDir = Path.GetDirectoryName(sDir.TrimEnd(Path.DirectorySeparatorChar));
			}
			return null;
		}

		public List<string[]> Rows(string sSection)
		{
			List<string[]> rows;
			if (!m_sections.TryGetValue(sSection, out rows))
			{
				rows = new List<string[]>();
				m_sections[sSection] = rows;
			}
			return rows;
		}

		public int Int(string sKey, int nDefault)
		{
			string s;
			return m_values.TryGetValue(sKey, out s) ? int.Parse(s) : nDefault;
		}

		public string Text(string sKey, string sDefault)
		{
			string s;
			return m_values.TryGetValue(sKey, out s) ? s : sDefault;
		}
	}
}
