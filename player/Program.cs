// The start: plays the Unity player's part for the game, and takes commands one a line.
using System;
using System.IO;

public static class Program
{
	public static int Main(string[] args)
	{
		// PlayerPrefs and the download cache stay between runs
		UnityEngine.Application.persistentDataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "allstars");
		GameHost host = new GameHost(Console.Out);
		host.Boot();
		string sLine;
		DateTime dtLast = DateTime.Now;
		while (!host.quit && (sLine = Console.ReadLine()) != null)
		{
			// the device went on drawing frames while the user was reading
			host.Settle((int)((DateTime.Now - dtLast).TotalSeconds / UnityEngine.Engine.kFrameTime));
			host.Run(sLine);
			dtLast = DateTime.Now;
		}
		host.Stop();
		return 0;
	}
}
