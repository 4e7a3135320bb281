using System;
using System.IO;
using Xunit;

public class VisitTests
{
	private const string kFriends = "UI Root/PanelFriends/Panel3";

	[Fact]
	public void VisitingAFriendShowsTheFriendsNameAndHeroes()
	{
		StringWriter output = new StringWriter();
		GameHost host = Steps.BootToScreen(output, "GoFriends");
		try
		{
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
		}
		finally
		{
			host.Stop();
		}
	}

	[Fact]
	public void AFriendBattlePlaysAgainstTheVisitedTeamAndIsRecorded()
	{
		StringWriter output = new StringWriter();
		StringWriter errors = new StringWriter();
		TextWriter stderr = Console.Error;
		GameHost host = Steps.BootToScreen(output, "GoFriends");
		try
		{
			Console.SetError(errors);
			host.Run("tap \"" + kFriends + "/PanelView/Grid/FriendItem:0000/ButtonVst\"");
			host.Run("wait 3");
			host.Run("send \"UI Root\" GoPVP");
			host.Run("wait 90");
			output.GetStringBuilder().Clear();
			host.Run("tree \"UI Root/PanelResult\"");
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
	public void AddingAndDeletingAFriendChangesTheList()
	{
		StringWriter output = new StringWriter();
		GameHost host = Steps.BootToScreen(output, "GoFriends");
		try
		{
			// search a player by name and add him
			host.Run("tap \"UI Root/PanelFriends/Tab4\"");
			host.Run("type \"UI Root/PanelFriends/Panel4/Input\" Sora");
			host.Run("send \"UI Root\" GetGameFriendsListByNickname");
			host.Run("tap \"UI Root/PanelFriends/Panel4/PanelView/Grid/FriendItem:0000/ButtonAdd\"");
			host.Run("wait 1");
			host.Run("tree \"UI Root/PanelToast\"");
			Assert.Contains("フレンド:Soraさん", output.ToString());

			// the friends screen again lists him
			host.Run("send \"UI Root\" GoHome");
			host.Run("wait 5");
			Steps.Go(host, "GoFriends");
			output.GetStringBuilder().Clear();
			host.Run("tree \"" + kFriends + "\"");
			Assert.Contains("Nicknm \"Lv4 Sora\"", output.ToString());

			// visit him (the list's first: the latest login) and delete him
			host.Run("tap \"" + kFriends + "/PanelView/Grid/FriendItem:0000/ButtonVst\"");
			host.Run("wait 3");
			host.Run("tap \"UI Root/PanelWindow/Account/DelFriend\"");
			output.GetStringBuilder().Clear();
			host.Run("tree \"UI Root/PanelAlert\"");
			Assert.Contains("リストから削除しました。", output.ToString());
			host.Run("send \"UI Root\" GoBack");
			host.Run("wait 5");
			output.GetStringBuilder().Clear();
			host.Run("tree \"" + kFriends + "\"");
			string sTree = output.ToString();
			Assert.DoesNotContain("Sora", sTree);
			Assert.Contains("Nicknm \"Lv3 Aki\"", sTree);
			Assert.Contains("Nicknm \"Lv2 Ren\"", sTree);
		}
		finally
		{
			host.Stop();
		}
	}

	[Fact]
	public void AFriendsHeroIsSummonedAndSupportedFromTheVisitAndTheHireCounted()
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
