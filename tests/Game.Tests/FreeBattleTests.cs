using System.IO;
using System.Text.RegularExpressions;
using MobbloGameLib;
using UnityEngine;
using Xunit;

public class FreeBattleTests
{
	// the seed's veteran (level 10, a full team, 10 free battle tickets) opens the free battle from main and enters its field
	private static GameHost BootVeteranToField(StringWriter output)
	{
		GameHost host = Steps.BootToMain(output, "mobblo-veteran.json");
		Steps.Go(host, "OpenFreeBattle", 2);
		Steps.Go(host, "GoFreeBattle");
		return host;
	}

	[Fact]
	public void EnteringAFreeBattleLoadsItsFieldWithTheTeamAndItsMonsters()
	{
		StringWriter output = new StringWriter();
		GameHost host = BootVeteranToField(output);
		try
		{
			Assert.Equal("a01_s01", Application.loadedLevelName);
			output.GetStringBuilder().Clear();
			host.Run("tree \"UI Root/Panel\"");
			host.Run("tree Sector:00");
			string sTree = output.ToString();
			// the team's three heroes, the field's first difficulty, and the seeded monsters of its sector
			Assert.Contains("Background [001_knight]", sTree);
			Assert.Contains("Background [001_archer]", sTree);
			Assert.Contains("Background [001_mage]", sTree);
			// each hero once: one slot each, one model for the field's player
			Assert.Single(Regex.Matches(sTree, "Char1:"));
			Assert.Single(Regex.Matches(sTree, "Char3:"));
			Assert.Contains("Sprite [field_mission_1]", sTree);
			Assert.Contains("FreeMonster(Clone)", sTree);
			Assert.DoesNotMatch("\\b(Danger|Change|Fever)\\b", sTree);
			Assert.Matches("001_(slime|goblin)\\(Clone\\)", sTree);
			output.GetStringBuilder().Clear();
			host.Run("tree FreePlayer");
			Assert.Single(Regex.Matches(output.ToString(), "\\(Clone\\)"));
			// the pause, the alerts and the hurry-up wait until the field shows them
			output.GetStringBuilder().Clear();
			host.Run("tree \"UI Root/GameTextPanel\"");
			Assert.DoesNotMatch("Hurryup|Pause|PanelAlert", output.ToString());
		}
		finally
		{
			Game.settingsPath = null;
			host.Stop();
		}
	}

	[Fact]
	public void AFieldWhoseTimeRunsOutSavesItsResult()
	{
		StringWriter output = new StringWriter();
		GameHost host = BootVeteranToField(output);
		try
		{
			// the field's minute runs out: the result popup, with the tickets left after the saved play
			host.Run("wait 70");
			output.GetStringBuilder().Clear();
			host.Run("tree \"UI Root/GameTextPanel/PanelSuccess\"");
			string sTree = output.ToString();
			Assert.Contains("Time \"01:00 00\"", sTree);
			Assert.Contains("Gold \"0\"", sTree);
			Assert.Contains("Label \"9/10\"", sTree);
		}
		finally
		{
			Game.settingsPath = null;
			host.Stop();
		}
	}

	[Fact]
	public void TheAttackButtonHitsTheFieldsMonstersAndDoesItsMission()
	{
		StringWriter output = new StringWriter();
		GameHost host = BootVeteranToField(output);
		try
		{
			// the field's mission is one monster: the player walks to the nearest and defeats it, and the field is won
			host.Run("tap \"UI Root/Panel/Attack\"");
			host.Run("wait 15");
			output.GetStringBuilder().Clear();
			host.Run("tree \"UI Root/Panel/Mission\"");
			host.Run("tree \"UI Root/GameTextPanel/Result\"");
			host.Run("tree \"UI Root/Panel/DropJewel\"");
			string sTree = output.ToString();
			Assert.Contains("Cnt \"00\"", sTree);
			Assert.Contains("Label \"Win!\"", sTree);
			// the mission's crystal has flown to the player, who counts it
			Assert.Contains("DropJewel\n  Label \"1\"", sTree.Replace("\r", ""));
		}
		finally
		{
			Game.settingsPath = null;
			host.Stop();
		}
	}

	[Fact]
	public void TheAreaMapsFreeBattleShowsDesertsFieldAndItsKeysAndOpensOne()
	{
		const string kMap = "UI Root Area(Clone)/";
		StringWriter output = new StringWriter();
		GameHost host = Steps.BootToScreen(output, "GoDungeon", "mobblo-veteran.json");
		try
		{
			// Desert's field, its first difficulty; the veteran's keys: a gold, two silver, three bronze; the silver box holds 10 crystals
			host.Run("send \"UI Root Area(Clone)\" GoNextArea");
			host.Run("wait 3");
			host.Run("send \"UI Root Area(Clone)\" OpenFreeBattle");
			host.Run("wait 2");
			output.GetStringBuilder().Clear();
			host.Run("tree \"" + kMap + "PanelField/Bg/MainSprite/SubBG1/LocationSprite\"");
			Assert.Contains("LocationLabel \"Desert Field\"", output.ToString());
			Assert.Contains("LevelIconSprite [free_difficulty_1]", output.ToString());
			output.GetStringBuilder().Clear();
			host.Run("tree \"" + kMap + "PanelField/Bg/MainSprite/SubBG3/Key/SilverSprite\"");
			Assert.Contains("CntLabel \"2\"", output.ToString());
			host.Run("tap \"" + kMap + "PanelField/Bg/MainSprite/SubBG3/Key/Silver:10102\"");
			host.Run("wait 3");
			output.GetStringBuilder().Clear();
			host.Run("tree \"" + kMap + "PanelBoxReward/Bg\"");
			Assert.Contains("Label \"クリスタル 10\"", output.ToString());
			Assert.Contains("Text \"シルバーキー\"", output.ToString());
		}
		finally
		{
			Game.settingsPath = null;
			host.Stop();
		}
	}

	[Fact]
	public void AHarderFieldWithABoosterIsPlayedToItsSavedResult()
	{
		const string kField = "UI Root Main(Clone)/PanelField/Bg/MainSprite/";
		StringWriter output = new StringWriter();
		GameHost host = Steps.BootToMain(output, "mobblo-veteran.json");
		try
		{
			// the second difficulty and the attack booster (100 gold), then the field
			Steps.Go(host, "OpenFreeBattle", 2);
			host.Run("tap \"" + kField + "SubBG4/Toggle2\"");
			host.Run("tap \"" + kField + "SubBG1/PassiveItemSprite/Passive2\"");
			Steps.Go(host, "GoFreeBattle");
			Assert.Equal("a01_s02", Application.loadedLevelName);
			Assert.Equal(150000 - 100, CGameProxy.Instance.CurrentGold);
			output.GetStringBuilder().Clear();
			host.Run("tree \"UI Root/Panel\"");
			Assert.Contains("PI2 [pi_2]", output.ToString());
			Assert.Contains("Sprite [field_mission_2]", output.ToString());
			// the booster's tenth
			CHeroVO hero = CGameProxy.Instance.TeamList[0];
			Assert.Equal(0.1f, hero.TotalBuffAttack - hero.FiveElemBuff, 3);
			// won and saved: the harder field's clear gold and its mission's 2 crystals
			host.Run("tap \"UI Root/Panel/Attack\"");
			host.Run("wait 20");
			output.GetStringBuilder().Clear();
			host.Run("tree \"UI Root/GameTextPanel\"");
			Assert.Contains("Label \"9/10\"", output.ToString());
			Assert.Contains("Jewel \"+2 (25", output.ToString());
			Assert.Equal(150000 - 100 + 200, CGameProxy.Instance.CurrentGold);
		}
		finally
		{
			Game.settingsPath = null;
			host.Stop();
		}
	}
}
