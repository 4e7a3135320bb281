// The start: plays the Unity player's part for the game, and takes commands one a line.
using System;

public static class Program
{
	public static int Main(string[] args)
	{
		GameHost host = new GameHost(Console.Out);
		host.Boot();
		string sLine;
		while (!host.quit && (sLine = Console.ReadLine()) != null)
			host.Run(sLine);
		host.Stop();
		return 0;
	}
}
