/*
 * Drives the friends screen through GameHost text commands (tap, send, type, wait, tree) and
 * checks the printed object tree. Each test boots straight to the friends screen with
 * Steps.BootToScreen and stops the host in finally, so no test shares a running game with another.
 * The output writer collects every command's output, so it is cleared before the tree whose text
 * an assert must see alone. The tests cover deleting by long press, switching tabs, and adding,
 * visiting and deleting recommended users. They also cover finding a user by nickname and adding
 * him again, and the Mobblo friends tab.
 */
using System.IO;
using Xunit;

public class FriendsTests
{
	/// <summary>
	/// Each TabN has a matching PanelN under this path: Tab1 with Panel1, Tab3 with Panel3 and Tab4
	/// with Panel4.
	/// </summary>
	private const string kFriends = "UI Root/PanelFriends";

	[Fact]
	public void AFriendIsDeletedByALongPress()
	{
		StringWriter output = new StringWriter();
		GameHost host = Steps.BootToScreen(output, "GoFriends");
		try
		{
			// Sending OnPress True stands for a long press. The wait of 3 seconds lets the confirm
			// alert come up before its Yes is tapped.
			host.Run("send \"" + kFriends + "/Panel3/PanelView/Grid/FriendItem:0000\" OnPress True");
			host.Run("wait 3");
			host.Run("tap \"UI Root/PanelAlert/Bg/Sprite/ButtonYes\"");
			output.GetStringBuilder().Clear();
			host.Run("tree \"UI Root/PanelAlert\"");
			host.Run("tree \"" + kFriends + "/Panel3\"");
			string sTree = output.ToString();
			Assert.Contains("リストから削除しました。", sTree);
			// The first grid item is expected to be Aki, so after deleting it only Ren remains
			// listed.
			Assert.DoesNotContain("Aki", sTree);
			Assert.Contains("Nicknm \"Lv2 Ren\"", sTree);
		}
		finally
		{
			host.Stop();
		}
	}

	[Fact]
	public void OneTapShowsATabVisitedBefore()
	{
		StringWriter output = new StringWriter();
		GameHost host = Steps.BootToScreen(output, "GoFriends");
		try
		{
			// the Mobblo friends' tab, then the game friends' (the first shown) again
			host.Run("tap \"" + kFriends + "/Tab1\"");
			host.Run("tap \"" + kFriends + "/Tab3\"");
			host.Run("tree \"" + kFriends + "\"");
			// The tree must hold Panel3 and must not hold Panel1, so only the tab tapped last
			// keeps its panel.
			Assert.Contains("Panel3", output.ToString());
			Assert.DoesNotContain("Panel1", output.ToString());
		}
		finally
		{
			host.Stop();
		}
	}

	[Fact]
	public void ARecommendedUserIsAddedListedVisitedAndDeleted()
	{
		StringWriter output = new StringWriter();
		GameHost host = Steps.BootToScreen(output, "GoFriends");
		try
		{
			// the recommended users: those not yet friends, with their last login
			host.Run("tap \"" + kFriends + "/Tab4\"");
			output.GetStringBuilder().Clear();
			host.Run("tree \"" + kFriends + "/Panel4\"");
			// Using \s+ lets the nickname and its last-login label sit on neighbouring tree lines,
			// whatever their indentation.
			Assert.Matches("Nicknm \"Lv4 Sora\"\\s+Label \"最終ログイン30分前\"", output.ToString());
			Assert.DoesNotContain("Aki", output.ToString());
			host.Run("tap \"" + kFriends + "/Panel4/PanelView/Grid/FriendItem:0000/ButtonAdd\"");
			host.Run("wait 1");
			host.Run("tree \"UI Root/PanelToast\"");
			Assert.Contains("フレンド:Soraさん", output.ToString());

			// added, he is no longer recommended; the friends screen again lists him
			host.Run("send \"UI Root\" RefreshRecomUsers");
			output.GetStringBuilder().Clear();
			host.Run("tree \"" + kFriends + "/Panel4\"");
			Assert.DoesNotContain("Sora", output.ToString());
			Assert.Contains("検索結果がありません。", output.ToString());
			// Going home and opening the friends screen again rebuilds Panel3, which shows that
			// the added friend comes from the saved list and not from the recommended panel.
			host.Run("send \"UI Root\" GoHome");
			host.Run("wait 5");
			Steps.Go(host, "GoFriends");
			output.GetStringBuilder().Clear();
			host.Run("tree \"" + kFriends + "/Panel3\"");
			Assert.Contains("Nicknm \"Lv4 Sora\"", output.ToString());

			// visit him (the list's first: the latest login) and delete him
			host.Run("tap \"" + kFriends + "/Panel3/PanelView/Grid/FriendItem:0000/ButtonVst\"");
			host.Run("wait 3");
			// DelFriend sits on the visited user's account screen. GoBack then returns to the
			// friends list, which must still list Aki and Ren.
			host.Run("tap \"UI Root/PanelWindow/Account/DelFriend\"");
			output.GetStringBuilder().Clear();
			host.Run("tree \"UI Root/PanelAlert\"");
			Assert.Contains("リストから削除しました。", output.ToString());
			host.Run("send \"UI Root\" GoBack");
			host.Run("wait 5");
			output.GetStringBuilder().Clear();
			host.Run("tree \"" + kFriends + "/Panel3\"");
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
	public void ADeletedFriendFoundAndAddedAgainKeepsHisLastLogin()
	{
		StringWriter output = new StringWriter();
		GameHost host = Steps.BootToScreen(output, "GoFriends");
		try
		{
			// Ren (the second: the lower level) deleted, then found by his nickname and added again
			host.Run("send \"" + kFriends + "/Panel3/PanelView/Grid/FriendItem:0001\" OnPress True");
			host.Run("wait 3");
			host.Run("tap \"UI Root/PanelAlert/Bg/Sprite/ButtonYes\"");
			host.Run("tap \"" + kFriends + "/Tab4\"");
			// The nickname must be typed into the input before the search message is sent.
			host.Run("type \"" + kFriends + "/Panel4/Input\" Ren");
			host.Run("send \"UI Root\" GetGameFriendsListByNickname");
			output.GetStringBuilder().Clear();
			host.Run("tree \"" + kFriends + "/Panel4/PanelView/Grid\"");
			Assert.Matches("Nicknm \"Lv2 Ren\"\\s+Label \"最終ログイン1時間 30分前\"", output.ToString());
			host.Run("tap \"" + kFriends + "/Panel4/PanelView/Grid/FriendItem:0000/ButtonAdd\"");
			host.Run("wait 1");
			host.Run("tree \"UI Root/PanelToast\"");
			Assert.Contains("フレンド:Renさん", output.ToString());

			host.Run("send \"UI Root\" GoHome");
			host.Run("wait 5");
			Steps.Go(host, "GoFriends");
			output.GetStringBuilder().Clear();
			host.Run("tree \"" + kFriends + "/Panel3\"");
			// The same last-login text as in the search result is asserted after the rebuild.
			Assert.Matches("Nicknm \"Lv2 Ren\"\\s+Label \"最終ログイン1時間 30分前\"", output.ToString());
		}
		finally
		{
			host.Stop();
		}
	}

	[Fact]
	public void TheMobbloFriendsTabListsTheFriendsWhoPlay()
	{
		StringWriter output = new StringWriter();
		GameHost host = Steps.BootToScreen(output, "GoFriends");
		try
		{
			host.Run("tap \"" + kFriends + "/Tab1\"");
			output.GetStringBuilder().Clear();
			host.Run("tree \"" + kFriends + "/Panel1\"");
			Assert.Contains("FriendItem:0000", output.ToString());
			Assert.Contains("Nicknm \"フレンド1\"", output.ToString());
			Assert.DoesNotContain("フレンド2", output.ToString());
		}
		finally
		{
			host.Stop();
		}
	}
}
