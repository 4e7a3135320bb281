using System.IO;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

// main's battle popup: the PVP panel and the team battle panel (tabs, deck), and their fights
public class PvpTests
{
	private const string kPvp = Steps.kMain + "/PanelPvp";
	private const string kTeam = Steps.kMain + "/PanelTeamPvp";

	// on main: the battle popup's PVP (bTeam: its team battle) panel
	private static void Open(GameHost host, bool bTeam)
	{
		host.Run("send \"" + Steps.kMain + "\" OpenBattlePopup");
		host.Run("send \"" + Steps.kMain + "\" " + (bTeam ? "OpenTeamPopup" : "OpenAreaPvp"));
		host.Run("wait 2");
	}

	private static string Tree(GameHost host, StringWriter output, string sPath)
	{
		output.GetStringBuilder().Clear();
		host.Run("tree \"" + sPath + "\"");
		return output.ToString();
	}

	[Fact]
	public void ThePvpAndTeamBattleTabsShowTheInfoRankingsAndRewards()
	{
		StringWriter output = new StringWriter();
		GameHost host = Steps.BootToMain(output);
		try
		{
			Open(host, false);
			Assert.DoesNotContain("PanelHeroInfo", Tree(host, output, kPvp));
			string sTree = Tree(host, output, kPvp + "/Bg/Sprite/TabSprite1");
			Assert.Contains("LabelLarge1 \"10 / 10\"", sTree);
			Assert.Contains("Score \"1,000点\"", sTree);
			Assert.Contains("Rank \"2位\"", sTree);
			Assert.Contains("Win \"0勝 / 0戦\"", sTree);

			// the ranking: the seeded rivals Kai (1,050) and Mio (940) around the new account (1,000), the best first
			host.Run("tap \"" + kPvp + "/Bg/Sprite/TabButton3\"");
			host.Run("wait 2");
			sTree = Tree(host, output, kPvp + "/Bg/Sprite/TabSprite3/Panel/Grid");
			Assert.Matches(@"(?s)Nm ""Lv3 Kai"".*Nm ""Lv1 Hiro"".*Nm ""Lv2 Mio""", sTree);
			Assert.Contains("Score \"1,050点\"", sTree);
			Assert.Contains("Score \"940点\"", sTree);
			Assert.Contains("Rank \"3位\"", sTree);

			// the team battle's ranking (all at 1,000 points) and rewards
			host.Run("send \"" + Steps.kMain + "\" CloseAreaPvp");
			Open(host, true);
			host.Run("tap \"" + kTeam + "/Bg/Sprite/TabButton3\"");
			sTree = Tree(host, output, kTeam + "/Bg/Sprite");
			Assert.DoesNotContain("TabSprite1", sTree);
			Assert.Matches(@"(?s)Rank ""1位"".*Nm ""Lv1 Hiro"".*My.*Rank ""2位"".*Nm ""Lv3 Kai""", sTree);
			host.Run("tap \"" + kTeam + "/Bg/Sprite/TabButton4\"");
			sTree = Tree(host, output, kTeam + "/Bg/Sprite");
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
	public void ADeckHeroShowsItsExpAndIsSwappedForAnother()
	{
		StringWriter output = new StringWriter();
		GameHost host = Steps.BootToMain(output);
		try
		{
			Open(host, true);
			// the arrows wait for a chosen hero
			Assert.DoesNotContain("Arrow", Tree(host, output, kTeam + "/Bg/Sprite/Team"));
			// the knight of the first slot: a new hero, no exp of the 100 its level needs
			host.Run("tap \"" + kTeam + "/Bg/Sprite/Team/Hero1\"");
			Assert.Contains("Label \"0%\"", Tree(host, output, kTeam + "/PanelHeroInfo/Bg/Progress Bar"));

			// out of the first slot, then from the hero tab into the second, in the archer's place
			host.Run("tap \"" + kTeam + "/PanelHeroInfo/Bg/ButtonExit\"");
			host.Run("tap \"" + kTeam + "/Bg/Sprite/TabButton2\"");
			host.Run("tap \"" + kTeam + "/Bg/Sprite/TabSprite2/Panel/Grid/000:Item:1\"");
			host.Run("tap \"" + kTeam + "/PanelHeroInfo/Bg/ButtonApp\"");
			host.Run("tap \"" + kTeam + "/Bg/Sprite/Team/Arrow2\"");
			host.Run("wait 2");
			string sTree = Tree(host, output, kTeam + "/Bg/Sprite");
			Assert.Contains("EmptyHero1", sTree);
			Assert.Matches("Hero2\\s+Charc \\[001_knight\\]", sTree);
			// the archer is back in the hero list
			Assert.Contains("000:Item:2", sTree);

			// with the first slot empty the server refuses the battle: its alert, no entry panel, nothing on stderr
			TextWriter stderr = System.Console.Error;
			StringWriter log = new StringWriter();
			System.Console.SetError(log);
			Steps.Go(host, "GoTeamPvp");
			System.Console.SetError(stderr);
			sTree = Tree(host, output, "UI Root");
			Assert.Contains("予期しないエラーが発生しました。", sTree);
			Assert.DoesNotContain("PanelPvpEnter", sTree);
			Assert.DoesNotContain("Exception", log.ToString());
			// its OK closes it
			host.Run("tap \"UI Root/PanelAlert/Bg/Sprite/Button230\"");
			Assert.DoesNotContain("予期しないエラーが発生しました。", Tree(host, output, "UI Root"));
		}
		finally
		{
			host.Stop();
		}
	}

	[Fact]
	public void APvpMatchShowsTheEnemyTeamTakesTheFightOrderAndSavesItsResult()
	{
		StringWriter output = new StringWriter();
		GameHost host = Steps.BootToMain(output);
		try
		{
			Open(host, false);
			Steps.Go(host, "GoPvp");
			Assert.Equal("a01_pvp", Application.loadedLevelName);
			string sTree = Tree(host, output, "UI Root/PanelPvpEnter/Bg/Sprite");
			Assert.Contains("NickName \"Lv3 Kai\"", sTree);
			Assert.Contains("PvpPoint \"1,050点\"", sTree);
			Assert.Contains("EnemyHero3", sTree);
			Assert.Contains("NickName \"Lv1 Hiro\"", sTree);

			// the fight order: the second hero first, the third second, the first last
			host.Run("tap \"UI Root/PanelPvpEnter/Bg/Sprite/MyTeam/Hero2\"");
			host.Run("tap \"UI Root/PanelPvpEnter/Bg/Sprite/MyTeam/Hero3\"");
			Assert.Matches(@"(?s)Hero1.*number_3.*Hero2.*number_1.*Hero3.*number_2", Tree(host, output, "UI Root/PanelPvpEnter/Bg/Sprite/MyTeam"));

			// the rounds, to the score of 1,000 after a lost (-10) or won (+20) match
			host.Run("send \"UI Root\" StartPvp");
			host.Run("wait 90");
			Assert.Matches("Scr \"(990|1,?020)\"", Tree(host, output, "UI Root/PanelResult/ResultInfo"));

			// again: another arena match, to its result
			host.Run("send \"UI Root\" GoPVP");
			host.Run("wait 5");
			Assert.Equal("a05_pvp", Application.loadedLevelName);
			output.GetStringBuilder().Clear();
			host.Run("tree");
			sTree = output.ToString();
			Assert.Contains("PvpTitle \"アリーナ\"", sTree);
			Assert.Contains("PVPEnemy", sTree);
			host.Run("tap \"UI Root/PanelPvpEnter/Bg/Sprite/MyTeam/Hero3\"");
			Assert.Matches(@"(?s)Hero3.*number_1", Tree(host, output, "UI Root/PanelPvpEnter/Bg/Sprite/MyTeam"));
			host.Run("send \"UI Root\" StartPvp");
			host.Run("wait 90");
			Assert.Matches("Scr \"(9[78]0|1,?0[14]0)\"", Tree(host, output, "UI Root/PanelResult/ResultInfo"));

			// the two matches took two of the arena's tickets and none of the team battle's
			host.Run("send \"UI Root\" GoAreaMap");
			host.Run("wait 5");
			Open(host, false);
			Assert.Contains("LabelLarge1 \"8 / 10\"", Tree(host, output, kPvp + "/Bg/Sprite/TabSprite1"));
			host.Run("send \"" + Steps.kMain + "\" CloseAreaPvp");
			Open(host, true);
			Assert.Contains("LabelLarge1 \"10 / 10\"", Tree(host, output, kTeam + "/Bg/Sprite/TabSprite1"));
		}
		finally
		{
			host.Stop();
		}
	}

	// from main: a team battle, given up when its teams are shown; sYes: the button of main's root that the start's question shows
	private static void GiveUp(GameHost host, string sYes)
	{
		host.Run("send \"" + Steps.kMain + "\" GoTeamPvp");
		if (sYes != null)
			host.Run("tap \"" + Steps.kMain + sYes + "\"");
		host.Run("wait 5");
		host.Run("send Stage RenounceTeamBtl");
		host.Run("wait 5");
	}

	[Fact]
	public void ATeamBattleLoadsBothTeamsAndEndsWithItsResultSaved()
	{
		StringWriter output = new StringWriter();
		GameHost host = Steps.BootToMain(output);
		try
		{
			Open(host, true);
			string sTree = Tree(host, output, kTeam + "/Bg/Sprite/TabSprite1");
			Assert.Contains("Label \"Slash\"", sTree);
			Assert.Contains("LabelLarge1 \"10 / 10\"", sTree);

			// a server that lists no passive items: both teams still show
			CGameProxy.Instance.PvpPassiveItemList.Clear();
			Steps.Go(host, "GoTeamPvp");
			Assert.Equal("a05_pvp_01", Application.loadedLevelName);
			sTree = Tree(host, output, "UI Root/PanelPvpEnter/Bg/Sprite");
			Assert.Contains("NickName \"Lv3 Kai\"", sTree);
			Assert.Contains("EnemyHero3", sTree);
			Assert.Contains("NickName \"Lv1 Hiro\"", sTree);
			Assert.Contains("Hero3", sTree);
			// the fight order: the third hero first, the first second, the second last
			host.Run("tap \"UI Root/PanelPvpEnter/Bg/Sprite/MyTeam/Hero3\"");
			host.Run("tap \"UI Root/PanelPvpEnter/Bg/Sprite/MyTeam/Hero1\"");
			Assert.Matches(@"(?s)Hero1.*number_2.*Hero2.*number_3.*Hero3.*number_1", Tree(host, output, "UI Root/PanelPvpEnter/Bg/Sprite/MyTeam"));
			// its interface is the scene's one "UI Root" (no blank one with a loading panel)
			output.GetStringBuilder().Clear();
			host.Run("tree");
			Assert.Single(Regex.Matches(output.ToString(), "^UI Root\r?$", RegexOptions.Multiline));

			// the three rounds, to the result the server saved
			host.Run("send \"UI Root\" StartPvp");
			host.Run("wait 60");
			sTree = Tree(host, output, "UI Root/PanelResult");
			Assert.Contains("Nickname \"Lv3 Kai\"", sTree);
			Assert.Matches("SP \"(10|2)\"", sTree);
			Assert.Matches("BP \"(20|-10)\"", sTree);
			Assert.Matches("Label \".*(Win!!|Lose)", sTree);

			host.Run("send \"UI Root\" GoAreaMap");
			host.Run("wait 5");
			Assert.Equal("main", Application.loadedLevelName);

			// the battle took a ticket; the next one counts down from 30 minutes
			Open(host, true);
			sTree = Tree(host, output, kTeam + "/Bg/Sprite/TabSprite1/Sprite");
			Assert.Contains("LabelLarge1 \"9 / 10\"", sTree);
			Assert.Matches("LabelLarge2 \"29 : [0-6][0-9]\"", sTree);

			// the other nine given up: at none the start asks for a diamond; No closes the question
			for (int i = 0; i < 9; i++)
				GiveUp(host, null);
			Open(host, true);
			Assert.Contains("LabelLarge1 \"0 / 10\"", Tree(host, output, kTeam + "/Bg/Sprite/TabSprite1/Sprite"));
			host.Run("send \"" + Steps.kMain + "\" GoTeamPvp");
			Assert.Contains("対戦チケットが不足しています。", Tree(host, output, Steps.kMain + "/PanelAlert"));
			host.Run("tap \"" + Steps.kMain + "/PanelAlert/Bg/Sprite/ButtonNo\"");
			Assert.DoesNotContain("対戦チケット", Tree(host, output, Steps.kMain + "/PanelAlert"));

			// Yes: a battle for each of the 50 diamonds; then the start refuses and loads nothing
			for (int i = 0; i < 50; i++)
				GiveUp(host, "/PanelAlert/Bg/Sprite/ButtonYes");
			Assert.Equal(0, CGameProxy.Instance.CurrentDiamond);
			Steps.Go(host, "GoTeamPvp");
			Assert.Contains("ダイヤが不足しているためチームバトルに参加できません。", Tree(host, output, Steps.kMain + "/PanelAlert"));
			Assert.Equal("main", Application.loadedLevelName);
			host.Run("tap \"" + Steps.kMain + "/PanelAlert/Bg/Sprite/Button230\"");
			Assert.DoesNotContain("ダイヤが不足", Tree(host, output, Steps.kMain + "/PanelAlert"));
		}
		finally
		{
			host.Stop();
		}
	}
}
