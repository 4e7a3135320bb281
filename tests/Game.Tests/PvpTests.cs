using System.IO;
using UnityEngine;
using Xunit;

public class PvpTests
{
	// a new account up to the main screen's PVP panel
	private static GameHost BootToPvpPanel(StringWriter output)
	{
		GameHost host = Steps.BootToMain(output);
		host.Run("send \"UI Root Main(Clone)\" OpenBattlePopup");
		host.Run("send \"UI Root Main(Clone)\" OpenAreaPvp");
		host.Run("wait 2");
		return host;
	}

	[Fact]
	public void ThePvpPanelShowsTheAccountsPvpInfo()
	{
		StringWriter output = new StringWriter();
		GameHost host = BootToPvpPanel(output);
		try
		{
			output.GetStringBuilder().Clear();
			host.Run("tree \"UI Root Main(Clone)/PanelPvp/Bg/Sprite/TabSprite1\"");
			string sTree = output.ToString();
			Assert.Contains("LabelLarge1 \"10 / 10\"", sTree);
			Assert.Contains("Score \"1,000点\"", sTree);
			// the seeded rival Kai has more points
			Assert.Contains("Rank \"2位\"", sTree);
			Assert.Contains("Win \"0勝 / 0戦\"", sTree);
		}
		finally
		{
			host.Stop();
		}
	}

	[Fact]
	public void ADeckHerosInfoShowsItsExpPercent()
	{
		StringWriter output = new StringWriter();
		GameHost host = BootToPvpPanel(output);
		try
		{
			host.Run("tap \"UI Root Main(Clone)/PanelPvp/Bg/Sprite/Team/Hero1\"");
			output.GetStringBuilder().Clear();
			host.Run("tree \"UI Root Main(Clone)/PanelPvp/PanelHeroInfo/Bg/Progress Bar\"");
			// a new hero: no exp of the 100 its level needs
			Assert.Contains("Label \"0%\"", output.ToString());
		}
		finally
		{
			host.Stop();
		}
	}

	[Fact]
	public void StartingAMatchLoadsTheArenaWithTheEnemyTeam()
	{
		StringWriter output = new StringWriter();
		GameHost host = BootToPvpPanel(output);
		try
		{
			Steps.Go(host, "GoPvp");
			Assert.Equal("a01_pvp", Application.loadedLevelName);

			output.GetStringBuilder().Clear();
			host.Run("tree \"UI Root/PanelPvpEnter/Bg/Sprite\"");
			string sTree = output.ToString();
			Assert.Contains("NickName \"Lv3 Kai\"", sTree);
			Assert.Contains("PvpPoint \"1,050点\"", sTree);
			Assert.Contains("EnemyHero3", sTree);
			Assert.Contains("NickName \"Lv1 Hiro\"", sTree);

			// the fight order: the second hero first, the third second, the first last
			host.Run("tap \"UI Root/PanelPvpEnter/Bg/Sprite/MyTeam/Hero2\"");
			host.Run("tap \"UI Root/PanelPvpEnter/Bg/Sprite/MyTeam/Hero3\"");
			output.GetStringBuilder().Clear();
			host.Run("tree \"UI Root/PanelPvpEnter/Bg/Sprite/MyTeam\"");
			Assert.Matches(@"(?s)Hero1.*number_3.*Hero2.*number_1.*Hero3.*number_2", output.ToString());
		}
		finally
		{
			host.Stop();
		}
	}
}
