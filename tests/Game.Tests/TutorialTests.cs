using System.IO;
using MobbloGameLib;
using UnityEngine;
using Xunit;

public class TutorialTests
{
	private static void Next(GameHost host, int nTimes)
	{
		for (int i = 0; i < nTimes; i++)
		{
			host.Run("wait 3");
			host.Run("tap \"UI Root/PanelTutorial/Text/Button\"");
		}
	}

	[Fact]
	public void ANewPlayerPlaysTheTutorialThroughToMain()
	{
		// the Mobblo user the seed's [tutorial] names: a new player whose account starts with the tutorial
		Game.settingsPath = Steps.ShippedSettings("mobblo-tutorial.json");
		StringWriter output = new StringWriter();
		GameHost host = new GameHost(output);
		try
		{
			host.Boot();
			Steps.SignIn(host, "Hiro", 5);
			Assert.Equal("a03_tutorial", Application.loadedLevelName);

			// move to the arrow, tap the monster, the attack button, a skill, another hero, the portal
			Next(host, 3);
			host.Run("send Stage ProcessTutorial");
			host.Run("wait 40");
			Next(host, 1);
			host.Run("send Stage ProcessTutorial");
			host.Run("wait 20");
			Next(host, 1);
			host.Run("tap \"UI Root/Panel/Attack\"");
			host.Run("wait 5");
			Next(host, 1);
			host.Run("tap \"UI Root/Panel/SkillButton1\"");
			host.Run("wait 10");
			Next(host, 3);
			host.Run("tap \"UI Root/Panel/Char2:2\"");
			host.Run("wait 5");
			Next(host, 1);
			host.Run("send Stage ProcessTutorial");
			host.Run("wait 30");

			// the tutorial's dungeon, played in AUTO up to its boss
			Next(host, 2);
			host.Run("wait 80");
			host.Run("tree \"UI Root/PanelTutorial\"");
			Assert.Contains("おつかれさま。これが基本的な戦い方だよ。", output.ToString());
			Next(host, 2);
			host.Run("wait 10");

			Assert.Equal("main", Application.loadedLevelName);
			host.Run("tree \"UI Root Main(Clone)/PanelWindow/Account\"");
			Assert.Contains("Nickname \"Hiro\"", output.ToString());

			// the flag is saved: the next start goes to main
			Steps.RestartToMain(host);
			Assert.Equal("main", Application.loadedLevelName);
		}
		finally
		{
			host.Stop();
			Game.settingsPath = null;
		}
	}
}
