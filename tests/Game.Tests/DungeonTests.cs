using System.IO;
using System.Text.RegularExpressions;
using MobbloGameLib;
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
			Assert.Contains("Sprite [worldmap]", sTree);
			Assert.Contains("Label \"Slime Festival\"", sTree);
			Assert.DoesNotContain("PanelDgnInfo", sTree);
			// main's screen has made way for it
			host.Run("tree \"" + Steps.kMain + "\"");
			Assert.Contains("no such object: " + Steps.kMain, output.ToString());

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
	public void ThePopupsBoosterAndMercenariesAndTheChosenMercenaryJoinsThePlay()
	{
		StringWriter output = new StringWriter();
		GameHost host = Steps.BootToScreen(output, "GoDungeon");
		try
		{
			host.Run("tap \"UI Root Area(Clone)/PanelWindow/DungeonBg/D01\"");
			host.Run("wait 1");
			host.Run("tap \"UI Root Area(Clone)/PanelDgnInfo/Bg/Sprite/PassiveItem1\"");
			host.Run("tree \"UI Root Area(Clone)/PanelDgnInfo\"");
			string sTree = output.ToString();
			Assert.Contains("DgnName \"Forest 1\"", sTree);
			Assert.Contains("Check", sTree.Substring(0, sTree.IndexOf("PassiveItem2")));
			Assert.Contains("Price \"100\"", sTree);
			// the friends' heroes: chosen, Aki's Paladin (level 3, the most exp); listed, Ren's Squire
			Assert.Matches(new Regex("SelHero\\s+Charc \\[001_knight\\]\\s+Lv \"Lv3\""), sTree);
			Assert.Matches(new Regex("M:01\\s+Charc \\[001_knight\\]\\s+Lv \"Lv1\""), sTree);
			// the popup's help: the dungeon's one page, closed again
			host.Run("tap \"UI Root Area(Clone)/PanelDgnInfo/Bg/Sprite/ButtonHelp:Dgn\"");
			output.GetStringBuilder().Clear();
			host.Run("tree \"UI Root Area(Clone)/PanelHelp\"");
			Assert.Matches(new Regex("Label \"1/1\"\\s+Scn \\[h_dgn_bg1\\]"), output.ToString());
			host.Run("send \"UI Root Area(Clone)\" CloseHelp");
			host.Run("tree \"UI Root Area(Clone)/PanelHelp\"");
			Assert.Contains("no such object: UI Root Area(Clone)/PanelHelp", output.ToString());

			host.Run("send \"UI Root Area(Clone)\" EnterDungeon");
			host.Run("wait 10");
			Assert.Equal("a01_01", Application.loadedLevelName);
			output.GetStringBuilder().Clear();
			host.Run("tree");
			Assert.Contains("Label \"1 - 1\"", output.ToString());
			Assert.Contains("001_slime(Clone)", output.ToString());
			// the result's panels wait for its result, the pause, tips, alerts and hurry-up for theirs
			output.GetStringBuilder().Clear();
			host.Run("tree \"UI Root\"");
			Assert.DoesNotMatch(@"\b(PanelRewards|PanelSuccess|PanelFailure|PanelAlert|Pause|PanelEvent|PanelTutorial|Hurryup|PanelBg|Boss|Danger|Change|Fever)\b", output.ToString());

			// the battle banner has started the play: the summon button calls the mercenary in, once
			host.Run("wait 2");
			output.GetStringBuilder().Clear();
			host.Run("tree \"UI Root/Panel\"");
			Assert.Matches(new Regex("SummonButton\\r?\\n"), output.ToString());
			host.Run("send \"UI Root\" Summon");
			host.Run("wait 2");
			output.GetStringBuilder().Clear();
			host.Run("tree Summon");
			Assert.Contains("001_knight(Clone)", output.ToString());
			output.GetStringBuilder().Clear();
			host.Run("tree \"UI Root/Panel\"");
			Assert.Contains("SummonButton (disabled)", output.ToString());
		}
		finally
		{
			host.Stop();
		}
	}

	[Fact]
	public void TheAttackBoosterRaisesTheAttackByATenthAndLeavesThePlayToTheUser()
	{
		StringWriter output = new StringWriter();
		GameHost host = Steps.BootToScreen(output, "GoDungeon");
		try
		{
			// the popup's second booster is Attack Up
			host.Run("tap \"UI Root Area(Clone)/PanelWindow/DungeonBg/D01\"");
			host.Run("wait 1");
			host.Run("tap \"UI Root Area(Clone)/PanelDgnInfo/Bg/Sprite/PassiveItem2\"");
			host.Run("tree \"UI Root Area(Clone)/PanelDgnInfo/Bg/Sprite/ItemDes\"");
			Assert.Contains("ItemDes \"attack +10%\"", output.ToString());
			host.Run("send \"UI Root Area(Clone)\" EnterDungeon");
			host.Run("wait 15");
			// no auto play; the knight's attack buff: the five elements' 10% and the booster's
			output.GetStringBuilder().Clear();
			host.Run("tree \"UI Root/Panel/Auto\"");
			Assert.DoesNotContain("Auto_FX", output.ToString());
			Assert.Equal(0.2f, CGameProxy.Instance.TeamList[0].TotalBuffAttack, 3);
		}
		finally
		{
			host.Stop();
		}
	}

	[Fact]
	public void TheHealBuffSkillRaisesTheHerosHealthAndEachBuffSkillFloatsItsName()
	{
		StringWriter output = new StringWriter();
		GameHost host = Steps.BootToScreen(output, "GoTeam");
		try
		{
			// the archer's buff skill becomes Guard (item 3), the mage's Atk Up (item 2): grid cell, buff skill, the play's button,
			// the seconds after the hero before it that it can come in, its float
			string[][] heroes =
			{
				new[] { "001:Item:2", "ActiveItem03", "Char2:2", "4", "Def  Up!" },
				new[] { "000:Item:3", "ActiveItem02", "Char3:3", "10", "Atk Up!" },
			};
			foreach (string[] h in heroes)
			{
				host.Run("tap \"UI Root/PanelView/Grid/" + h[0] + "\"");
				host.Run("send \"UI Root\" OpenActiveItem");
				host.Run("tap \"UI Root/PanelActive/Bg/" + h[1] + "\"");
				host.Run("tap \"UI Root/PanelActive/Bg/Button230\"");
				host.Run("tap \"UI Root/PanelAlert/Bg/Sprite/ButtonYes\"");
				host.Run("wait 3");
				host.Run("send \"UI Root\" ClosePopup");
			}
			host.Run("send \"UI Root\" GoBack");
			host.Run("wait 5");
			Steps.Go(host, "GoDungeon");
			// the knight fights the slimes until its Heal has cooled (20 seconds)
			Play(host, 1, null, 0);
			host.Run("tap \"UI Root/Panel/Attack\"");
			host.Run("wait 25");
			CHeroVO hero = CGameProxy.Instance.TeamList[0];
			float fHealth = hero.CurrentHealthPoint;
			Assert.True(fHealth < hero.HealthPoint);
			host.Run("tap \"UI Root/Panel/ActiveItem\"");
			host.Run("wait 1");
			Assert.True(hero.CurrentHealthPoint > fHealth);
			output.GetStringBuilder().Clear();
			host.Run("tree DmgText(Clone)");
			Assert.Contains("Label \"[00EA37]ヒール![-]\"", output.ToString());

			// the archer, in after 30 seconds, floats its Guard's name; the mage, in 10 seconds later, its Atk Up's
			foreach (string[] h in heroes)
			{
				host.Run("wait " + h[3]);
				host.Run("tap \"UI Root/Panel/" + h[2] + "\"");
				host.Run("tap \"UI Root/Panel/ActiveItem\"");
				output.GetStringBuilder().Clear();
				host.Run("tree DmgText(Clone)");
				Assert.Contains("Label \"[00EA37]" + h[4] + "[-]\"", output.ToString());
			}
		}
		finally
		{
			host.Stop();
		}
	}

	[Fact]
	public void WonDungeonsAddTheirGoldExpAndMonstersAndOpenTheNextDungeon()
	{
		StringWriter output = new StringWriter();
		GameHost host = Steps.BootToScreen(output, "GoDungeon");
		try
		{
			// the win's banner has slid in and gone on by itself to the reward card: its OK waits for the card to turn
			// (the boss's warning has played and gone)
			Play(host, 1, "Auto", 26);
			output.GetStringBuilder().Clear();
			host.Run("tree \"UI Root/GameTextPanel\"");
			Assert.Contains("Time", output.ToString());
			Assert.DoesNotContain("ButtonOK", output.ToString());
			Assert.DoesNotContain("King Slime", output.ToString());
			host.Run("wait 34");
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
			int nExp = CGameProxy.Instance.TeamList[0].TotalExperience;
			Assert.True(nExp > 0);

			// a second win (the auto play stays on): the heroes' exp adds up; the other card too, for 10 diamonds
			Play(host, 1, null, 60);
			host.Run("send \"UI Root\" ReceiveAnotherItem");
			host.Run("wait 5");
			output.GetStringBuilder().Clear();
			host.Run("tree \"UI Root/GameTextPanel/PanelSuccess\"");
			Assert.Contains("Item0", output.ToString());
			Assert.Contains("Item1", output.ToString());
			Assert.Equal(40, CGameProxy.Instance.Diamond);
			host.Run("tap \"UI Root/GameTextPanel/PanelSuccess/ButtonGomap\"");
			host.Run("wait 10");
			Assert.True(CGameProxy.Instance.TeamList[0].TotalExperience > nExp);

			// the defeated monsters count for the Monster Hunter
			host.Run("send \"UI Root Area(Clone)\" PrevScene");
			host.Run("wait 5");
			Steps.Go(host, "GoAchieve");
			output.GetStringBuilder().Clear();
			host.Run("tree \"UI Root/PanelAchieve/Panel3/MasterItem1\"");
			Assert.Contains("Label \"6/10\"", output.ToString());
		}
		finally
		{
			host.Stop();
		}
	}

	[Fact]
	public void AnEntrySpendsAWingAWingPostRefillsThemAndAtNoneTheAlertOffersADiamond()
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

			// the nine spent, the alert offers a diamond now the wing present was received (before it: the post box)
			host.Run("send \"UI Root\" GoBack");
			host.Run("wait 5");
			for (int i = 0; i < 9; i++)
			{
				Play(host, 1, null, 0);
				host.Run("send \"UI Root\" ConformHandler");
				host.Run("wait 10");
			}
			Play(host, 1, null, 0);
			host.Run("tree \"UI Root Area(Clone)/PanelAlert\"");
			Assert.Contains("ダイヤ1個を消費して挑戦しますか？", output.ToString());
		}
		finally
		{
			host.Stop();
		}
	}

	// from the map: enters the dungeon D<nDgn, two digits> (0: the area's event dungeon), then for nSeconds taps sTap each second
	// ("Auto": once; null: none)
	private static void Play(GameHost host, int nDgn, string sTap, int nSeconds)
	{
		host.Run(nDgn == 0 ? "send \"UI Root Area(Clone)\" OpenEventDungeon" : "tap \"UI Root Area(Clone)/PanelWindow/DungeonBg/D" + nDgn.ToString("00") + "\"");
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
			// the time runs out: the hurry-up counts its last seconds, then the failure and its continue for 3 diamonds
			Play(host, 1, null, 170);
			host.Run("tree \"UI Root/GameTextPanel/Hurryup\"");
			Assert.Matches("Hurryup\\s+Label \"00:0", output.ToString());
			host.Run("wait 30");
			host.Run("tree \"UI Root/GameTextPanel/PanelAlert\"");
			Assert.Contains("Label \"x3\"", output.ToString());

			output.GetStringBuilder().Clear();
			host.Run("tap \"UI Root/GameTextPanel/PanelAlert/Bg/Sprite/ButtonContinue\"");
			host.Run("wait 1");
			host.Run("tree \"UI Root/GameTextPanel\"");
			Assert.DoesNotContain("PanelFailure", output.ToString());
			Assert.Equal(47, CGameProxy.Instance.Diamond);
			Assert.Equal("a01_01", Application.loadedLevelName);

			// lost again and given up: the play's wing came back once
			host.Run("wait 200");
			host.Run("send \"UI Root\" CloseAlert");
			host.Run("tap \"UI Root/GameTextPanel/PanelFailure/ButtonGomap\"");
			host.Run("wait 10");
			output.GetStringBuilder().Clear();
			host.Run("tree \"UI Root Area(Clone)/PanelWindow/TopUI/Wing\"");
			Assert.Contains("Label \"5/5\"", output.ToString());
		}
		finally
		{
			host.Stop();
		}
	}

	[Fact]
	public void ForestTwoWarpsPastItsTrap()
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

			// Forest 2 (Auto still on): the goblin, then the way to the portal past the spike trap (it makes the hero bleed),
			// then the second stage
			Play(host, 2, null, 0);
			bool bBled = false;
			for (int i = 0; i < 40 && Application.loadedLevelName == "a01_02"; i++)
			{
				host.Run("wait 0.5");
				bBled |= CGameProxy.Instance.BloodCount > 0;
			}
			Assert.True(bBled);
			Assert.Equal("a01_02_2", Application.loadedLevelName);
			output.GetStringBuilder().Clear();
			host.Run("tree \"UI Root/Panel/Area\"");
			Assert.Contains("Label \"1 - 2\"", output.ToString());
		}
		finally
		{
			host.Stop();
		}
	}

	[Fact]
	public void ClearingForestsFifteenthOpensDesertsFirstAndTheAreasRewardOnce()
	{
		// the seed's veteran has cleared Forest up to its 14th
		StringWriter output = new StringWriter();
		GameHost host = Steps.BootToScreen(output, "GoDungeon", "mobblo-veteran.json");
		try
		{
			Play(host, 15, "Auto", 60);
			// the result: the crystals held under the level's cap, not in red
			host.Run("tap \"UI Root/GameTextPanel/PanelRewards/Sprite/ButtonOK\"");
			host.Run("wait 5");
			host.Run("tree \"UI Root/GameTextPanel/PanelSuccess/ResultBox\"");
			Assert.Matches("Jewel \"\\+\\d+ \\(2\\d\\d/19,000\\)\"", output.ToString());
			host.Run("tap \"UI Root/GameTextPanel/PanelSuccess/ButtonGomap\"");
			host.Run("wait 10");
			host.Run("send \"UI Root Area(Clone)\" GoNextArea");
			host.Run("wait 3");
			output.GetStringBuilder().Clear();
			host.Run("tree \"UI Root Area(Clone)/PanelWindow/DungeonBg\"");
			Assert.Contains("D01 [blank]", output.ToString());
			Assert.Contains("D02 [button_lock]", output.ToString());

			// the cleared area's reward waits on its header
			host.Run("send \"UI Root Area(Clone)\" GoPrevArea");
			host.Run("wait 3");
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
			Game.settingsPath = null;
		}
	}

	[Fact]
	public void TheExpBoosterRaisesTheHeroesExp()
	{
		StringWriter output = new StringWriter();
		GameHost host = Steps.BootToScreen(output, "GoShop");
		try
		{
			host.Run("tap \"UI Root/PanelWindow/Tab3\"");
			host.Run("tap \"UI Root/PanelView/Grid/ShopItem:00007:35/SpriteBg/Button230\"");
			host.Run("tap \"UI Root/PanelAlert2/Bg/Sprite/ButtonYes\"");
			host.Run("wait 3");
			host.Run("send \"UI Root\" CloseAlert");
			host.Run("send \"UI Root\" GoBack");
			host.Run("send \"UI Root\" GoBack");
			host.Run("wait 5");
			Steps.Go(host, "GoDungeon");

			// Forest 1's monsters give each hero 30 exp, 39 with the booster
			Play(host, 1, "Auto", 60);
			host.Run("tap \"UI Root/GameTextPanel/PanelRewards/Sprite/ButtonOK\"");
			host.Run("wait 5");
			output.GetStringBuilder().Clear();
			host.Run("tree \"UI Root/GameTextPanel/PanelSuccess/Result1\"");
			Assert.Contains("AcqExpr \"39\"", output.ToString());
		}
		finally
		{
			host.Stop();
		}
	}

	[Fact]
	public void AClearByAttackTapsMakesTheUserItsRulerAndTheEventDungeonRanksTheTime()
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

			// the event, open now the area's first dungeon is cleared, ranks the user's time
			Play(host, 0, "Attack", 40);
			host.Run("send \"UI Root\" ConformHandler");
			host.Run("wait 10");
			host.Run("send \"UI Root Area(Clone)\" OpenEventDungeon");
			host.Run("wait 1");
			output.GetStringBuilder().Clear();
			host.Run("tree \"UI Root Area(Clone)/PanelEvtDgnInfo/Bg/Sprite\"");
			sTree = output.ToString();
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
}
