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
			Assert.Contains("LabelLarge1 \"10 / 10\"", output.ToString());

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

			// the battle took a ticket; the next one counts down from 30 minutes
			host.Run("send \"UI Root Main(Clone)\" OpenBattlePopup");
			host.Run("send GameController AddTeamBtlInfo");
			host.Run("wait 2");
			output.GetStringBuilder().Clear();
			host.Run("tree \"UI Root Main(Clone)/PanelTeamPvp/Bg/Sprite/TabSprite1/Sprite\"");
			Assert.Contains("LabelLarge1 \"9 / 10\"", output.ToString());
			Assert.Matches("LabelLarge2 \"29 : [0-5][0-9]\"", output.ToString());
		}
		finally
		{
			host.Stop();
		}
	}

	[Fact]
	public void TheTeamBattleTabsShowItsRankingAndRewards()
	{
		StringWriter output = new StringWriter();
		GameHost host = Steps.BootToMain(output);
		try
		{
			host.Run("send \"UI Root Main(Clone)\" OpenBattlePopup");
			host.Run("send GameController AddTeamBtlInfo");
			host.Run("wait 2");
			host.Run("tap \"UI Root Main(Clone)/PanelTeamPvp/Bg/Sprite/TabButton3\"");
			output.GetStringBuilder().Clear();
			host.Run("tree \"UI Root Main(Clone)/PanelTeamPvp/Bg/Sprite\"");
			string sTree = output.ToString();
			Assert.DoesNotContain("TabSprite1", sTree);
			// the rivals and the account, all at 1,000 points
			Assert.Matches(@"(?s)Rank ""1位"".*Nm ""Lv1 Hiro"".*My.*Rank ""2位"".*Nm ""Lv3 Kai""", sTree);

			host.Run("tap \"UI Root Main(Clone)/PanelTeamPvp/Bg/Sprite/TabButton4\"");
			output.GetStringBuilder().Clear();
			host.Run("tree \"UI Root Main(Clone)/PanelTeamPvp/Bg/Sprite\"");
			sTree = output.ToString();
			Assert.DoesNotContain("TabSprite3", sTree);
			Assert.Contains("Ranking \"2位 ~ 10位\"", sTree);
			Assert.Contains("RewardTitle \"80 diamonds\"", sTree);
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
