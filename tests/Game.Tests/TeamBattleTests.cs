using System.IO;
using UnityEngine;
using Xunit;

public class TeamBattleTests
{
	[Fact]
	public void ATeamBattleLoadsBothTeamsAndEndsWithItsResultSaved()
	{
		StringWriter output = new StringWriter();
		GameHost host = new GameHost(output);
		host.Boot();
		try
		{
			Steps.SignIn(host);
			// the battle popup's team battle: its info opens the panel with the deck
			host.Run("send \"UI Root Main(Clone)\" OpenBattlePopup");
			host.Run("send GameController AddTeamBtlInfo");
			host.Run("wait 2");
			output.GetStringBuilder().Clear();
			host.Run("tree \"UI Root Main(Clone)/PanelTeamPvp/Bg/Sprite/TabSprite1\"");
			Assert.Contains("Label \"Slash\"", output.ToString());

			host.Run("send \"UI Root Main(Clone)\" UseTPvpDia");
			host.Run("wait 5");
			Assert.Equal("a05_pvp_01", Application.loadedLevelName);
			output.GetStringBuilder().Clear();
			host.Run("tree \"UI Root/PanelPvpEnter/Bg/Sprite\"");
			string sTree = output.ToString();
			Assert.Contains("NickName \"Lv3 Kai\"", sTree);
			Assert.Contains("EnemyHero3", sTree);
			Assert.Contains("NickName \"Lv1 Hiro\"", sTree);
			Assert.Contains("Hero3", sTree);

			// the three rounds, to the result the server saved
			host.Run("send \"UI Root\" StartPvp");
			host.Run("wait 60");
			output.GetStringBuilder().Clear();
			host.Run("tree \"UI Root/PanelResult\"");
			sTree = output.ToString();
			Assert.Contains("Nickname \"Lv3 Kai\"", sTree);
			Assert.Matches("SP \"(10|2)\"", sTree);
			Assert.Matches("BP \"(20|-10)\"", sTree);
			Assert.Matches("Label \".*(Win!!|Lose)", sTree);

			host.Run("send \"UI Root\" GoAreaMap");
			host.Run("wait 5");
			Assert.Equal("main", Application.loadedLevelName);
		}
		finally
		{
			host.Stop();
		}
	}

	[Fact]
	public void APvpFightPlaysItsRoundsToTheSavedResult()
	{
		StringWriter output = new StringWriter();
		GameHost host = new GameHost(output);
		host.Boot();
		try
		{
			Steps.SignIn(host);
			host.Run("send \"UI Root Main(Clone)\" OpenBattlePopup");
			host.Run("send \"UI Root Main(Clone)\" OpenAreaPvp");
			host.Run("wait 2");
			Steps.Go(host, "GoPvp");
			Assert.Equal("a01_pvp", Application.loadedLevelName);

			host.Run("send \"UI Root\" StartPvp");
			host.Run("wait 90");
			output.GetStringBuilder().Clear();
			host.Run("tree \"UI Root/PanelResult/ResultInfo\"");
			// the score of 1,000 after a lost (-10) or won (+20) match
			Assert.Matches("Scr \"(990|1,?020)\"", output.ToString());
		}
		finally
		{
			host.Stop();
		}
	}
}
