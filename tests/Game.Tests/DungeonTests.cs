using System.IO;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

public class DungeonTests
{
	[Fact]
	public void TheAreaMapShowsTheSeededAreasAndTheirDungeons()
	{
		StringWriter output = new StringWriter();
		GameHost host = Steps.BootToScreen(output, "GoDungeon");
		try
		{
			host.Run("tree \"UI Root Area(Clone)\"");
			string sTree = output.ToString();
			Assert.Contains("Label \"1.Forest\"", sTree);
			Assert.Contains("D01 [blank]", sTree);
			Assert.Contains("D02 [button_lock]", sTree);

			output.GetStringBuilder().Clear();
			host.Run("send \"UI Root Area(Clone)\" GoNextArea");
			host.Run("wait 3");
			host.Run("tree \"UI Root Area(Clone)/Header\"");
			Assert.Contains("Label \"2.Desert\"", output.ToString());
		}
		finally
		{
			host.Stop();
		}
	}

	[Fact]
	public void EnteringADungeonLoadsItsStage()
	{
		StringWriter output = new StringWriter();
		GameHost host = Steps.BootToScreen(output, "GoDungeon");
		try
		{
			host.Run("tap \"UI Root Area(Clone)/PanelWindow/DungeonBg/D01\"");
			host.Run("wait 1");
			host.Run("tree \"UI Root Area(Clone)/PanelDgnInfo\"");
			Assert.Contains("DgnName \"Forest 1\"", output.ToString());

			host.Run("send \"UI Root Area(Clone)\" EnterDungeon");
			host.Run("wait 10");

			Assert.Equal("a01_01", Application.loadedLevelName);
			output.GetStringBuilder().Clear();
			host.Run("tree");
			Assert.Contains("Label \"1 - 1\"", output.ToString());
			Assert.Contains("001_slime(Clone)", output.ToString());
		}
		finally
		{
			host.Stop();
		}
	}

	// on the area map: Forest 1 entered and played by itself up to its reward card (the auto play, once tapped, stays on)
	private static void PlayForest1(GameHost host, bool bTapAuto = true)
	{
		host.Run("tap \"UI Root Area(Clone)/PanelWindow/DungeonBg/D01\"");
		host.Run("send \"UI Root Area(Clone)\" EnterDungeon");
		host.Run("wait 10");
		host.Run("send Player StartPlayGameHandler");
		if (bTapAuto)
			host.Run("tap \"UI Root/Panel/Auto\"");
		host.Run("wait 60");
	}

	[Fact]
	public void TheHeroesExpAddsUpOverTwoWonDungeons()
	{
		StringWriter output = new StringWriter();
		GameHost host = Steps.BootToScreen(output, "GoDungeon");
		try
		{
			int[] arrExp = new int[2];
			for (int i = 0; i < 2; i++)
			{
				PlayForest1(host, i == 0);
				host.Run("tap \"UI Root/GameTextPanel/PanelRewards/Sprite/ButtonOK\"");
				host.Run("wait 5");
				host.Run("tap \"UI Root/GameTextPanel/PanelSuccess/ButtonGomap\"");
				host.Run("wait 10");
				arrExp[i] = CGameProxy.Instance.TeamList[0].TotalExperience;
			}
			Assert.True(arrExp[0] > 0 && arrExp[1] > arrExp[0], arrExp[0] + " then " + arrExp[1]);
		}
		finally
		{
			host.Stop();
		}
	}

	[Fact]
	public void AWonDungeonAddsItsGoldAndOpensTheNextDungeon()
	{
		StringWriter output = new StringWriter();
		GameHost host = Steps.BootToScreen(output, "GoDungeon");
		try
		{
			PlayForest1(host);
			// the win's banner has slid in and gone on by itself to the reward card, which has turned
			output.GetStringBuilder().Clear();
			host.Run("tree \"UI Root/GameTextPanel/PanelRewards\"");
			Assert.Contains("Des \"報酬を獲得しました。\"", output.ToString());
			Assert.Contains("ButtonOK", output.ToString());

			// its OK shows the result, then back to the map
			host.Run("tap \"UI Root/GameTextPanel/PanelRewards/Sprite/ButtonOK\"");
			host.Run("wait 5");
			output.GetStringBuilder().Clear();
			host.Run("tree \"UI Root/GameTextPanel/PanelSuccess/Item0\"");
			Assert.Contains("Label \"Gold 100\"", output.ToString());

			host.Run("tap \"UI Root/GameTextPanel/PanelSuccess/ButtonGomap\"");
			host.Run("wait 10");
			Assert.Equal("main", Application.loadedLevelName);
			output.GetStringBuilder().Clear();
			host.Run("tree \"UI Root Area(Clone)/PanelWindow\"");
			string sTree = output.ToString();
			// 5,000 to start, the card's 100 and the monsters' gold
			Match gold = Regex.Match(sTree, "Gold\\s+Label \"([0-9,]+)\"");
			Assert.True(gold.Success, sTree);
			Assert.True(int.Parse(gold.Groups[1].Value.Replace(",", "")) > 5100, sTree);
			Assert.Contains("D02 [blank]", sTree);
		}
		finally
		{
			host.Stop();
		}
	}
}
