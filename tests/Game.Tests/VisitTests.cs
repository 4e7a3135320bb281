/*
 * Checks the friends screen by driving the game through GameHost's text commands: a friend battle,
 * sending social points, and a visit whose summon and support show up again on a later visit. Each
 * test boots straight to the friends screen with Steps.BootToScreen, runs tap, wait and send
 * commands, clears the output writer before a tree dump so the assertions see only that dump, and
 * stops the host in finally. The battle test also swaps Console.Error for a StringWriter and
 * restores it before stopping.
 */
using System;
using System.IO;
using Xunit;

public class VisitTests
{
	/// <summary>
	/// Path prefix of the friends panel, shared by the taps on the first friend item and the tree
	/// dumps.
	/// </summary>
	private const string kFriends = "UI Root/PanelFriends/Panel3";

	[Fact]
	public void AFriendBattlePlaysAgainstTheVisitedTeamAndIsRecorded()
	{
		StringWriter output = new StringWriter();
		StringWriter errors = new StringWriter();
		// Kept so finally can restore the real error stream; otherwise later code would keep
		// writing into this test's writer.
		TextWriter stderr = Console.Error;
		GameHost host = Steps.BootToScreen(output, "GoFriends");
		try
		{
			// Redirected only after boot, so the captured errors come from the visit and battle
			// alone.
			Console.SetError(errors);
			host.Run("tap \"" + kFriends + "/PanelView/Grid/FriendItem:0000/ButtonVst\"");
			host.Run("wait 3");
			host.Run("send \"UI Root\" GoPVP");
			host.Run("wait 90");
			output.GetStringBuilder().Clear();
			host.Run("tree \"UI Root/PanelResult\"");
			// (?s) lets the dots cross newlines, so these three names may sit on different lines
			// of the dump but must appear in this order.
			Assert.Matches(@"(?s)Round3.*EHero.*Button230", output.ToString());
			// the server answered the match's start and its end
			Assert.DoesNotContain("BattleWithFriend", errors.ToString());
			Assert.DoesNotContain("SendFriendBattle", errors.ToString());
		}
		finally
		{
			Console.SetError(stderr);
			host.Stop();
		}
	}

	[Fact]
	public void SendingSocialPointsShowsTheSentStateAndTheCountOnceADay()
	{
		StringWriter output = new StringWriter();
		GameHost host = Steps.BootToScreen(output, "GoFriends");
		try
		{
			host.Run("tap \"" + kFriends + "/PanelView/Grid/FriendItem:0000/ButtonSp\"");
			host.Run("wait 1");
			output.GetStringBuilder().Clear();
			host.Run("tree \"UI Root/PanelToast\"");
			host.Run("tree \"" + kFriends + "\"");
			string sTree = output.ToString();
			Assert.Contains("プレゼント:Akiさん", sTree);
			// 19/20 means one send of the day's twenty has been used.
			Assert.Contains("TodayCount \"今日の送付可能回数:19/20 \"", sTree);
			Assert.Contains("ButtonSp (disabled)", sTree);

			// the friends screen again: still sent today, the count kept
			host.Run("send \"UI Root\" GoHome");
			host.Run("wait 5");
			Steps.Go(host, "GoFriends");
			output.GetStringBuilder().Clear();
			host.Run("tree \"" + kFriends + "\"");
			sTree = output.ToString();
			Assert.Contains("TodayCount \"今日の送付可能回数:19/20 \"", sTree);
			Assert.Contains("ButtonSp (disabled)", sTree);
		}
		finally
		{
			host.Stop();
		}
	}

	[Fact]
	public void AVisitShowsTheFriendsTeamAndItsHeroIsSummonedAndSupportedAndTheHireCounted()
	{
		StringWriter output = new StringWriter();
		GameHost host = Steps.BootToScreen(output, "GoFriends");
		try
		{
			host.Run("tap \"" + kFriends + "/PanelView/Grid/FriendItem:0000/ButtonVst\"");
			host.Run("wait 3");
			host.Run("tap \"UI Root/PanelWindow/Menu/Summon\"");
			host.Run("tap \"UI Root/PanelWindow/Menu/Support\"");
			host.Run("wait 1");

			// the visit again shows them from the server: Aki's knight in, mine out, one user of Aki's mercenaries
			host.Run("send \"UI Root\" GoBack");
			host.Run("wait 5");
			host.Run("tap \"" + kFriends + "/PanelView/Grid/FriendItem:0000/ButtonVst\"");
			host.Run("wait 3");
			output.GetStringBuilder().Clear();
			host.Run("tree \"UI Root/PanelWindow\"");
			string sTree = output.ToString();
			Assert.Contains("Nickname \"Lv3 Aki\"", sTree);
			Assert.Contains("Nm \"Paladin\"", sTree);
			Assert.Contains("Nm \"Ranger\"", sTree);
			Assert.Contains("Nm \"Sorcerer\"", sTree);
			Assert.Contains("DelFriend", sTree);
			Assert.Contains("Mark [ico_hero_h]", sTree);
			Assert.Contains("Mark [ico_hero_out_h]", sTree);
			Assert.Contains("Cnt \"8個\"", sTree);
			Assert.Contains("Label \"0 / 1\"", sTree);
			Assert.Contains("Label \"傭兵利用者:1人\"", sTree);
		}
		finally
		{
			host.Stop();
		}
	}
}
