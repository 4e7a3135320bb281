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

	[Fact]
	public void AnEntrySpendsAWingAndAWingPostRefillsThem()
	{
		StringWriter output = new StringWriter();
		GameHost host = Steps.BootToScreen(output, "GoDungeon");
		try
		{
			host.Run("tap \"UI Root Area(Clone)/PanelWindow/DungeonBg/D01\"");
			host.Run("send \"UI Root Area(Clone)\" EnterDungeon");
			host.Run("wait 10");
			host.Run("send \"UI Root\" ConformHandler");
			host.Run("wait 10");
			host.Run("tree \"UI Root Area(Clone)/PanelWindow/TopUI/Wing\"");
			// one wing spent, the recharge counting down
			Assert.Contains("Label \"4/5\"", output.ToString());
			Assert.Matches("Label2 \"[01][0-9]:[0-9]{2}\"", output.ToString());

			// the new account's post of 5 wings
			host.Run("send \"UI Root Area(Clone)\" GoPost");
			host.Run("wait 5");
			host.Run("tap \"UI Root/PanelView/Grid1/000:PostItem:1/Button\"");
			host.Run("wait 2");
			Assert.Equal(9, CGameProxy.Instance.CurrentWing);
		}
		finally
		{
			host.Stop();
		}
	}

	// from the map: enters the dungeon D0<nDgn> (0: the area's event dungeon), then for nSeconds taps sTap each second
	// ("Auto": once; null: none)
	private static void Play(GameHost host, int nDgn, string sTap, int nSeconds)
	{
		host.Run(nDgn == 0 ? "send \"UI Root Area(Clone)\" OpenEventDungeon" : "tap \"UI Root Area(Clone)/PanelWindow/DungeonBg/D0" + nDgn + "\"");
		host.Run("wait 1");
		host.Run("send \"UI Root Area(Clone)\" EnterDungeon");
		host.Run("wait 10");
		for (int i = 0; i < nSeconds; i++)
		{
			if (sTap != null && (sTap != "Auto" || i == 0))
				host.Run("tap \"UI Root/Panel/" + sTap + "\"");
			host.Run("wait 1");
		}
	}

	// a won play's reward card, its result, back to the map
	private static void BackToMap(GameHost host)
	{
		host.Run("tap \"UI Root/GameTextPanel/PanelRewards/Sprite/ButtonOK\"");
		host.Run("wait 5");
		host.Run("tap \"UI Root/GameTextPanel/PanelSuccess/ButtonGomap\"");
		host.Run("wait 10");
	}

	[Fact]
	public void AFailedPlayGoesOnForDiamonds()
	{
		StringWriter output = new StringWriter();
		GameHost host = Steps.BootToScreen(output, "GoDungeon");
		try
		{
			// the time runs out: the failure and its continue for 3 diamonds
			Play(host, 1, null, 200);
			host.Run("tree \"UI Root/GameTextPanel/PanelAlert\"");
			Assert.Contains("Label \"x3\"", output.ToString());

			output.GetStringBuilder().Clear();
			host.Run("tap \"UI Root/GameTextPanel/PanelAlert/Bg/Sprite/ButtonContinue\"");
			host.Run("wait 1");
			host.Run("tree \"UI Root/GameTextPanel\"");
			Assert.DoesNotContain("PanelFailure", output.ToString());
			Assert.Equal(47, CGameProxy.Instance.Diamond);
			Assert.Equal("a01_01", Application.loadedLevelName);
		}
		finally
		{
			host.Stop();
		}
	}

	[Fact]
	public void AWonPlaysOtherCardIsBoughtForTenDiamonds()
	{
		StringWriter output = new StringWriter();
		GameHost host = Steps.BootToScreen(output, "GoDungeon");
		try
		{
			Play(host, 1, "Auto", 60);
			host.Run("send \"UI Root\" ReceiveAnotherItem");
			host.Run("wait 5");
			host.Run("tree \"UI Root/GameTextPanel/PanelSuccess\"");
			// the result shows the card taken and the other one
			Assert.Contains("Item0", output.ToString());
			Assert.Contains("Item1", output.ToString());
			Assert.Equal(40, CGameProxy.Instance.Diamond);
		}
		finally
		{
			host.Stop();
		}
	}

	[Fact]
	public void ClearingEveryDungeonOfAnAreaGivesItsRewardOnce()
	{
		StringWriter output = new StringWriter();
		GameHost host = Steps.BootToScreen(output, "GoDungeon");
		try
		{
			Play(host, 1, "Auto", 60);
			BackToMap(host);
			host.Run("tree \"UI Root Area(Clone)/Header\"");
			Assert.Contains("Label", output.ToString());
			Assert.DoesNotContain("    Sprite", output.ToString());

			// Forest 2 (Auto still on) clears the area: its reward waits on the header
			Play(host, 2, null, 90);
			BackToMap(host);
			output.GetStringBuilder().Clear();
			host.Run("tree \"UI Root Area(Clone)/Header/Rewards\"");
			Assert.Contains("Sprite", output.ToString());

			output.GetStringBuilder().Clear();
			host.Run("send \"UI Root Area(Clone)\" ReceiveAreaRewards");
			host.Run("wait 1");
			host.Run("tree \"UI Root Area(Clone)/PanelAcq2\"");
			host.Run("tree \"UI Root Area(Clone)/Header\"");
			string sTree = output.ToString();
			Assert.Contains("Label \"エリアクリア報酬\"", sTree);
			Assert.DoesNotContain("Rewards", sTree);
			Assert.True(CGameProxy.Instance.IsNewPost);
		}
		finally
		{
			host.Stop();
		}
	}

	[Fact]
	public void ForestTwoWarpsToItsSecondStageAndItsTrapStrikes()
	{
		StringWriter output = new StringWriter();
		GameHost host = Steps.BootToScreen(output, "GoDungeon");
		try
		{
			Play(host, 1, "Auto", 60);
			BackToMap(host);
			// the goblin, then the way to the portal past the spike trap (it makes the hero bleed), then the second stage
			Play(host, 2, null, 0);
			bool bBled = false;
			for (int i = 0; i < 40 && Application.loadedLevelName == "a01_02"; i++)
			{
				host.Run("wait 0.5");
				bBled |= CGameProxy.Instance.BloodCount > 0;
			}
			Assert.True(bBled);
			Assert.Equal("a01_02_2", Application.loadedLevelName);
			host.Run("tree \"UI Root/Panel/Area\"");
			Assert.Contains("Label \"1 - 2\"", output.ToString());
		}
		finally
		{
			host.Stop();
		}
	}

	[Fact]
	public void TheEventDungeonRanksTheUsersTime()
	{
		StringWriter output = new StringWriter();
		GameHost host = Steps.BootToScreen(output, "GoDungeon");
		try
		{
			// the event opens when the area's first dungeon is cleared
			Play(host, 1, "Auto", 60);
			BackToMap(host);
			Play(host, 0, "Attack", 40);
			host.Run("send \"UI Root\" ConformHandler");
			host.Run("wait 10");
			host.Run("send \"UI Root Area(Clone)\" OpenEventDungeon");
			host.Run("wait 1");
			output.GetStringBuilder().Clear();
			host.Run("tree \"UI Root Area(Clone)/PanelEvtDgnInfo/Bg/Sprite\"");
			string sTree = output.ToString();
			Match my = Regex.Match(sTree, "My\\s+Label \"(00:[0-9]{2} [0-9]{2})\"");
			Assert.True(my.Success, sTree);
			Assert.Contains("Label \"Lv1  Hiro\"", sTree);
			Assert.Contains("Label \"" + my.Groups[1].Value + "\"", sTree.Substring(sTree.IndexOf("Hiro")));
			Assert.Contains("Label \"Lv3  Aki\"", sTree);
		}
		finally
		{
			host.Stop();
		}
	}

	[Fact]
	public void AClearByAttackTapsMakesTheUserItsRulerWithTheTime()
	{
		StringWriter output = new StringWriter();
		GameHost host = Steps.BootToScreen(output, "GoDungeon");
		try
		{
			Play(host, 1, "Attack", 40);
			BackToMap(host);
			host.Run("tap \"UI Root Area(Clone)/PanelWindow/DungeonBg/D01\"");
			host.Run("wait 1");
			host.Run("tree \"UI Root Area(Clone)/PanelDgnInfo/Bg/Sprite/ROD\"");
			string sTree = output.ToString();
			Assert.Contains("Nickname \"Lv1 Hiro\"", sTree);
			Assert.Matches("PlayTime \"00:[0-9]{2} [0-9]{2}\"", sTree);
			Assert.DoesNotContain("PlayTime \"00:00 00\"", sTree);

			// closing the popup asks again: the crown on the dungeon
			output.GetStringBuilder().Clear();
			host.Run("send \"UI Root Area(Clone)\" CloseDungeonPopup");
			host.Run("wait 1");
			host.Run("tree \"UI Root Area(Clone)/PanelWindow/DungeonBg/D01\"");
			Assert.Contains("Sprite", output.ToString());
		}
		finally
		{
			host.Stop();
		}
	}

	[Fact]
	public void ABoosterIsChosenByTap()
	{
		StringWriter output = new StringWriter();
		GameHost host = Steps.BootToScreen(output, "GoDungeon");
		try
		{
			host.Run("tap \"UI Root Area(Clone)/PanelWindow/DungeonBg/D01\"");
			host.Run("tap \"UI Root Area(Clone)/PanelDgnInfo/Bg/Sprite/PassiveItem1\"");
			host.Run("tree \"UI Root Area(Clone)/PanelDgnInfo/Bg/Sprite\"");
			string sTree = output.ToString();
			Assert.Contains("Check", sTree.Substring(0, sTree.IndexOf("PassiveItem2")));
			Assert.Contains("Price \"100\"", sTree);
		}
		finally
		{
			host.Stop();
		}
	}

	[Fact]
	public void DefeatedMonstersCountForTheMonsterHunter()
	{
		StringWriter output = new StringWriter();
		GameHost host = Steps.BootToScreen(output, "GoDungeon");
		try
		{
			Play(host, 1, "Auto", 60);
			BackToMap(host);
			host.Run("send \"UI Root Area(Clone)\" PrevScene");
			host.Run("wait 5");
			Steps.Go(host, "GoAchieve");
			host.Run("tree \"UI Root/PanelAchieve/Panel3/MasterItem1\"");
			Assert.Contains("Label \"3/10\"", output.ToString());
		}
		finally
		{
			host.Stop();
		}
	}
}
