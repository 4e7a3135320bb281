/*
 * Tests the guild battle features for a veteran account that has founded its own guild, by driving
 * the game with text commands and reading the rendered UI tree. Each test boots through
 * BootToOwnGuild and then issues tap, send and wait commands. It clears the captured StringWriter
 * before the tree dumps it asserts on, so older output cannot satisfy an assertion. In finally it
 * stops the host and resets the static Game.settingsPath, so that path does not carry into the
 * next boot that leaves it unset.
 */
using System.IO;
using System.Text.RegularExpressions;
using MobbloGameLib;
using Xunit;

public class GuildBattleTests
{
	// the seed's veteran signs in, founds a guild and reaches its main screen
	private static GameHost BootToOwnGuild(StringWriter output)
	{
		GameHost host = Steps.BootToScreen(output, "OpenGuildMessage", "mobblo-veteran.json");
		// Founding comes first because the attendance and battle panels these tests open are
		// reached from the guild's own main screen. Without a guild, the same screen shows the
		// guild list instead.
		Steps.FoundGuild(host);
		return host;
	}

	[Fact]
	public void AMemberChecksInAndSendsTheAttendanceRewardToThePostBox()
	{
		StringWriter output = new StringWriter();
		GameHost host = BootToOwnGuild(output);
		try
		{
			host.Run("send \"UI Root\" OpenAttendPopup");
			host.Run("wait 2");
			// ButtonAttd checks in. The alert has to be dismissed before ButtonRcv below can send
			// the reward.
			host.Run("tap \"UI Root/PanelAttend/Sprite/ButtonAttd\"");
			host.Run("wait 2");
			host.Run("tree \"UI Root/PanelAlert\"");
			Assert.Contains("出席チェックが完了しました。", output.ToString());

			host.Run("tap \"UI Root/PanelAlert/Bg/Sprite/ButtonOk\"");
			host.Run("tap \"UI Root/PanelAttend/Sprite/ButtonRcv\"");
			host.Run("wait 2");
			output.GetStringBuilder().Clear();
			host.Run("tree \"UI Root/PanelAlert\"");
			host.Run("tree \"UI Root/PanelAttend\"");
			string sTree = output.ToString();
			Assert.Contains("ポストに送付されました。", sTree);
			// The attendance panel's count for the day must include the one check-in just made.
			Assert.Contains("今日1人", sTree);
		}
		finally
		{
			host.Stop();
			Game.settingsPath = null;
		}
	}

	[Fact]
	public void AHeroOfTheBattleDeckIsTakenOutAndAnotherPutInItsSlot()
	{
		const string kGB = "UI Root/PanelGuildBattle";
		StringWriter output = new StringWriter();
		GameHost host = BootToOwnGuild(output);
		try
		{
			host.Run("send \"UI Root\" OpenGuildBtl");
			host.Run("wait 2");
			// the knight out of the first slot: the hero list opens
			host.Run("tap \"" + kGB + "/Bg/Sprite/Team/Hero1\"");
			host.Run("tap \"" + kGB + "/PanelHeroInfo/Bg/ButtonExit\"");
			output.GetStringBuilder().Clear();
			host.Run("tree \"" + kGB + "/Bg/Sprite\"");
			Assert.Contains("EmptyHero1", output.ToString());
			// Grid cells are named with a three-digit sort prefix before ":Item:" and the hero
			// number. The prefix depends on the list's order, so hero 6's cell is found in the
			// tree instead of being hard-coded. An empty match means the hero is not listed.
			string sPriest = Regex.Match(output.ToString(), "\\d{3}:Item:6").Value;
			Assert.NotEmpty(sPriest);

			// the priest into it
			host.Run("tap \"" + kGB + "/Bg/Sprite/TabSprite2/Panel/Grid/" + sPriest + "\"");
			// ButtonApp places the selected hero into the emptied slot. The following taps return
			// to the team tab before the slot is read.
			host.Run("tap \"" + kGB + "/PanelHeroInfo/Bg/ButtonApp\"");
			host.Run("tap \"" + kGB + "/Bg/Sprite/Team/Arrow1\"");
			host.Run("tap \"" + kGB + "/Bg/Sprite/TabButton1\"");
			output.GetStringBuilder().Clear();
			host.Run("tree \"" + kGB + "/Bg/Sprite/Team/Hero1\"");
			Assert.Contains("Charc [001_priest]", output.ToString());
		}
		finally
		{
			host.Stop();
			Game.settingsPath = null;
		}
	}

	[Fact]
	public void TheGuildBattleRankingContributionsAndRewardsAreListed()
	{
		const string kGB = "UI Root/PanelGuildBattle";
		StringWriter output = new StringWriter();
		GameHost host = BootToOwnGuild(output);
		try
		{
			host.Run("send \"UI Root\" OpenGuildBtl");
			host.Run("wait 2");
			// The ranking tab is expected to list the founded guild next to the two seeded ones.
			host.Run("tap \"" + kGB + "/Bg/Sprite/TabButton3\"");
			output.GetStringBuilder().Clear();
			host.Run("tree \"" + kGB + "/Bg/Sprite/TabSprite3\"");
			string sTree = output.ToString();
			Assert.Contains("Nm \"ドラゴン団\"", sTree);
			Assert.Contains("Nm \"星の騎士団\"", sTree);
			Assert.Contains("Nm \"虹の応援団\"", sTree);

			host.Run("tap \"" + kGB + "/Bg/Sprite/TabButton4\"");
			output.GetStringBuilder().Clear();
			host.Run("tree \"" + kGB + "/Bg/Sprite/TabSprite4\"");
			Assert.Contains("Nm \"Lv10 Hiro\"", output.ToString());
			// A guild that has just been founded has fought no battles, so the master's
			// contribution row reads zero points and zero runs.
			Assert.Contains("Score \"0点 / 0回\"", output.ToString());

			host.Run("send \"UI Root\" OpenGuildReward");
			host.Run("send \"UI Root\" OpenGuildMemReward");
			output.GetStringBuilder().Clear();
			host.Run("tree \"" + kGB + "/PanelGuildReward\"");
			host.Run("tree \"" + kGB + "/PanelGuildMemReward\"");
			sTree = output.ToString();
			Assert.Contains("Rank \"2位 ~ 10位\"", sTree);
			Assert.Contains("Rank \"1% ~ 10%\"", sTree);
			Assert.Contains("Ranking \"10回達成\"", sTree);
		}
		finally
		{
			host.Stop();
			Game.settingsPath = null;
		}
	}

	[Fact]
	public void AGuildBattleLoadsTheBattleSceneWithTheEnemyGuildAndSavesItsResult()
	{
		StringWriter output = new StringWriter();
		GameHost host = BootToOwnGuild(output);
		try
		{
			host.Run("send \"UI Root\" OpenGuildBtl");
			host.Run("wait 2");
			host.Run("send \"UI Root\" GoBattle");
			host.Run("wait 5");
			output.GetStringBuilder().Clear();
			host.Run("tree \"UI Root/PanelGBEnter\"");
			string sTree = output.ToString();
			Assert.Contains("ドラゴン団", sTree);
			Assert.Contains("Lv15 Aki", sTree);
			Assert.Contains("虹の応援団", sTree);
			Assert.Contains("Lv10 Hiro", sTree);

			// the second fighter shuffled: once a battle
			host.Run("tap \"UI Root/PanelGBEnter/Bg/Sprite/MyTeam/ShuffleButton1\"");
			output.GetStringBuilder().Clear();
			host.Run("tree \"UI Root/PanelGBEnter/Bg/Sprite/MyTeam\"");
			// Replace drops carriage returns so the "\n" in the expected text also matches on
			// Windows line endings. A label of 0 on the disabled button means the single shuffle
			// is spent.
			Assert.Contains("ShuffleButton1 (disabled)\n    Label \"0\"", output.ToString().Replace("\r", ""));

			// the rounds play out; the saved result gives the guild its points
			host.Run("send \"UI Root\" DisplayRound");
			// Sixty seconds gives the rounds time to play out and the result panel time to appear.
			host.Run("wait 60");
			output.GetStringBuilder().Clear();
			host.Run("tree \"UI Root/PanelResult\"");
			sTree = output.ToString();
			// The test accepts either of two point values, because the rounds do not always end
			// the same way.
			Assert.Matches("GP \"(30|5)\"", sTree);
			Assert.Contains("Label \"ドラゴン団\"", sTree);
		}
		finally
		{
			host.Stop();
			Game.settingsPath = null;
		}
	}
}
