using System.IO;
using Xunit;

public class RankingTests
{
	// a new account up to the main screen's battle popup
	private static GameHost BootToBattlePopup(StringWriter output)
	{
		GameHost host = Steps.BootToMain(output);
		host.Run("send \"UI Root Main(Clone)\" OpenBattlePopup");
		return host;
	}

	[Fact]
	public void ThePvpRankingTabListsTheAccountsByScore()
	{
		StringWriter output = new StringWriter();
		GameHost host = BootToBattlePopup(output);
		try
		{
			host.Run("send \"UI Root Main(Clone)\" OpenAreaPvp");
			host.Run("wait 2");
			host.Run("tap \"UI Root Main(Clone)/PanelPvp/Bg/Sprite/TabButton3\"");
			host.Run("wait 2");
			output.GetStringBuilder().Clear();
			host.Run("tree \"UI Root Main(Clone)/PanelPvp/Bg/Sprite/TabSprite3/Panel/Grid\"");
			// the seeded rivals Kai (1,050) and Mio (940) around the new account (1,000), the best first
			string sTree = output.ToString();
			int nKai = sTree.IndexOf("Nm \"Lv3 Kai\"");
			int nHiro = sTree.IndexOf("Nm \"Lv1 Hiro\"");
			int nMio = sTree.IndexOf("Nm \"Lv2 Mio\"");
			Assert.True(nKai >= 0 && nKai < nHiro && nHiro < nMio, sTree);
			Assert.Contains("Score \"1,050点\"", sTree);
			Assert.Contains("Score \"1,000点\"", sTree);
			Assert.Contains("Score \"940点\"", sTree);
			Assert.Contains("Rank \"3位\"", sTree);
		}
		finally
		{
			host.Stop();
		}
	}

	[Fact]
	public void ChangingTheTeamBattleDeckShowsTheNewHeroInTheDeck()
	{
		StringWriter output = new StringWriter();
		GameHost host = BootToBattlePopup(output);
		try
		{
			host.Run("send GameController AddTeamBtlInfo");
			host.Run("wait 2");
			// the knight out of the first slot, then from the hero tab into the second, in the archer's place
			host.Run("tap \"UI Root Main(Clone)/PanelTeamPvp/Bg/Sprite/Team/Hero1\"");
			host.Run("tap \"UI Root Main(Clone)/PanelTeamPvp/PanelHeroInfo/Bg/ButtonExit\"");
			host.Run("tap \"UI Root Main(Clone)/PanelTeamPvp/Bg/Sprite/TabButton2\"");
			host.Run("tap \"UI Root Main(Clone)/PanelTeamPvp/Bg/Sprite/TabSprite2/Panel/Grid/000:Item:1\"");
			host.Run("tap \"UI Root Main(Clone)/PanelTeamPvp/PanelHeroInfo/Bg/ButtonApp\"");
			host.Run("tap \"UI Root Main(Clone)/PanelTeamPvp/Bg/Sprite/Team/Arrow2\"");
			host.Run("wait 2");
			output.GetStringBuilder().Clear();
			host.Run("tree \"UI Root Main(Clone)/PanelTeamPvp/Bg/Sprite\"");
			string sTree = output.ToString();
			Assert.Contains("EmptyHero1", sTree);
			Assert.Matches("Hero2\\s+Charc \\[001_knight\\]", sTree);
			// the archer is back in the hero list
			Assert.Contains("000:Item:2", sTree);
		}
		finally
		{
			host.Stop();
		}
	}
}
