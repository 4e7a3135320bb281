/*
 * Tests joining, founding, inviting and guild facilities by driving the game with text commands
 * and asserting on the dumped UI tree. FoundGuild and Invite are setup helpers: each returns a
 * running host at a known screen, and the tests continue from there. Invite switches users by
 * changing the static Game.settingsPath and rebooting or restarting the same host, with the tests
 * relying on the invitation outliving the switch. Every test stops the host in finally. Those that
 * set a settings path also reset it to null, so it does not carry into a later boot.
 */
using System.IO;
using System.Text.RegularExpressions;
using MobbloGameLib;
using Xunit;

public class GuildTests
{
	[Fact]
	public void ANewAccountAppliesToAListedGuildAndSeesItAmongItsApplications()
	{
		StringWriter output = new StringWriter();
		// Without a settings file a new default account boots, so it has no guild and can apply.
		GameHost host = Steps.BootToScreen(output, "OpenGuildMessage");
		try
		{
			// G:00:501 is the fixed key of a seeded guild on the list.
			host.Run("tap \"UI Root/PanelGuild/Panel1/PanelView/Grid/G:00:501/ButtonApp\"");
			host.Run("wait 1");
			host.Run("tree \"UI Root/PanelAlert\"");
			Assert.Contains("ギルド加入申請をしました。", output.ToString());

			host.Run("tap \"UI Root/PanelAlert/Bg/Sprite/ButtonOk\"");
			// The second tab lists the account's own applications. ButtonDel there is the way to
			// withdraw one.
			host.Run("tap \"UI Root/PanelGuild/PanelBg/TabButton2\"");
			host.Run("wait 1");
			output.GetStringBuilder().Clear();
			host.Run("tree \"UI Root/PanelGuild/Panel2\"");
			string sTree = output.ToString();
			Assert.Contains("GuildNm \"Lv3 ドラゴン団\"", sTree);
			Assert.Contains("ButtonDel", sTree);
		}
		finally
		{
			host.Stop();
		}
	}

	[Fact]
	public void AnAccountWithoutAGuildFoundsOneAndIsItsMaster()
	{
		StringWriter output = new StringWriter();
		// the seed's veteran (level 10, 150,000 gold: enough to found a guild)
		GameHost host = Steps.BootToScreen(output, "OpenGuildMessage", "mobblo-veteran.json");
		try
		{
			// This dump is taken before founding, so it shows only the guild list with no panel or
			// alert open.
			host.Run("tree \"UI Root\"");
			Assert.Contains("GuildNm \"Lv3 ドラゴン団\"", output.ToString());
			// The word boundaries keep longer names such as PanelAlert2 from counting as
			// PanelAlert.
			Assert.DoesNotMatch(@"\b(Panel2|Panel3|PanelMkGuild|PanelAlert)\b", output.ToString());

			Steps.FoundGuild(host);
			output.GetStringBuilder().Clear();
			host.Run("tree \"UI Root\"");
			// After founding, the main guild screen must open with none of its popups showing.
			Assert.DoesNotMatch(@"\b(PanelAttend|PanelGuildBattle|PanelBuilding|PanelShopInfo|PanelAlert)\b", output.ToString());
			// the camera's moves: the indicator over each until it has played; no left at the left end, no right at the right one
			host.Run("tap \"UI Root/PanelGuild/ButtonLeft\"");
			output.GetStringBuilder().Clear();
			host.Run("tree \"UI Root/PanelIndicator\"");
			// StartsWith checks that the indicator is the dumped node itself, which means it is
			// shown right after the tap.
			Assert.StartsWith("PanelIndicator", output.ToString());
			host.Run("wait 2");
			output.GetStringBuilder().Clear();
			host.Run("tree \"UI Root\"");
			// Once the move has played, the indicator is gone and the camera is at the left end,
			// so ButtonLeft is hidden.
			Assert.DoesNotMatch(@"\b(PanelIndicator|ButtonLeft)\b", output.ToString());
			Assert.Contains("ButtonRight", output.ToString());
			// From the left end, two moves to the right reach the right end, where ButtonRight is
			// hidden in turn.
			for (int i = 0; i < 2; i++)
			{
				host.Run("tap \"UI Root/PanelGuild/ButtonRight\"");
				host.Run("wait 2");
			}
			output.GetStringBuilder().Clear();
			host.Run("tree \"UI Root\"");
			Assert.DoesNotMatch(@"\b(PanelIndicator|ButtonRight)\b", output.ToString());
			Assert.Contains("ButtonLeft", output.ToString());
			host.Run("tap \"UI Root/PanelGuild/Button/Member\"");
			host.Run("wait 2");
			// The member panel of a new guild shows it at level 1, its emblem and a single member
			// marked as Master.
			host.Run("tree \"UI Root/PanelMember\"");
			string sTree = output.ToString();
			Assert.Contains("Label \"Lv1 虹の応援団\"", sTree);
			Assert.Contains("Emblem [emb_7]", sTree);
			Assert.Contains("Nm \"Lv10 Hiro\"", sTree);
			Assert.Contains("Master", sTree);
			Assert.Contains("メンバー 1/20", sTree);
		}
		finally
		{
			host.Stop();
			Game.settingsPath = null;
		}
	}

	// the veteran founds a guild, on its main screen
	private static GameHost FoundGuild(StringWriter output)
	{
		GameHost host = Steps.BootToScreen(output, "OpenGuildMessage", "mobblo-veteran.json");
		Steps.FoundGuild(host);
		return host;
	}

	[Fact]
	public void AMembersMainScreenShowsTheGuildTabAfterANewStart()
	{
		StringWriter output = new StringWriter();
		GameHost host = FoundGuild(output);
		try
		{
			// A fresh start has to restore the guild from the server for the chat to offer its
			// guild tab.
			Steps.RestartToMain(host);
			host.Run("send \"" + Steps.kMain + "\" OpenChat");
			host.Run("tree \"" + Steps.kMain + "/PanelChat/Chat Top\"");
			// ChatGuild under the chat's top bar is the guild tab this test expects after the
			// restart.
			Assert.Contains("ChatGuild", output.ToString());
		}
		finally
		{
			host.Stop();
			Game.settingsPath = null;
		}
	}

	// Mika has an account; the veteran founds a guild, finds her by name, visits her and invites her; Mika sees the
	// invitation counted on the guild screen's third tab; its item's ButtonApp opens it
	private static GameHost Invite(StringWriter output)
	{
		GameHost host = new GameHost(output);
		// A null path boots the default user, which creates the account that is invited later.
		Game.settingsPath = null;
		host.Boot();
		Steps.SignIn(host, "Mika");
		// The path must change before Boot, which reads it, to switch to the veteran.
		Game.settingsPath = Steps.ShippedSettings("mobblo-veteran.json");
		host.Boot();
		Steps.SignIn(host, "Hiro");
		Steps.Go(host, "OpenGuildMessage");
		Steps.FoundGuild(host);
		// Founding leaves the guild screen open, so the test goes back to main before opening the
		// friends screen.
		host.Run("send \"UI Root\" GoBack");
		host.Run("wait 5");
		Steps.Go(host, "GoFriends");
		host.Run("tap \"UI Root/PanelFriends/Tab4\"");
		// The typed nickname is searched by sending GetGameFriendsListByNickname. FriendItem:0000
		// is taken as the first result.
		host.Run("type \"UI Root/PanelFriends/Panel4/Input\" Mika");
		host.Run("send \"UI Root\" GetGameFriendsListByNickname");
		host.Run("tap \"UI Root/PanelFriends/Panel4/PanelView/Grid/FriendItem:0000/ButtonVst\"");
		host.Run("wait 3");
		// The visited account's button sends the guild invitation, and the alert confirms it
		// succeeded.
		host.Run("tap \"UI Root/PanelWindow/Account/Button\"");
		host.Run("wait 1");
		host.Run("tree \"UI Root/PanelAlert\"");
		Assert.Contains("ギルド招待に成功しました。", output.ToString());

		Game.settingsPath = null;
		// The default user comes back through a restart rather than a plain boot, then opens the
		// guild screen.
		Steps.RestartToMain(host);
		Steps.Go(host, "OpenGuildMessage");
		host.Run("tap \"UI Root/PanelGuild/PanelBg/TabButton3\"");
		host.Run("wait 1");
		output.GetStringBuilder().Clear();
		host.Run("tree \"UI Root/PanelGuild\"");
		string sTree = output.ToString().Replace("\r", "");
		// The Noti badge nested under TabButton3 shows a count of 1, the single invitation.
		Assert.Contains("TabButton3\n      Noti\n        Label \"1\"", sTree);
		// The invitation row is found by the inviting guild's name, because its key is assigned on
		// the server.
		string sItem = Regex.Match(sTree, @"G:\d+:\d+(?=\s+EmbBg\s+Emb \S+\s+GuildNm ""Lv1 虹の応援団"")").Value;
		Assert.NotEqual("", sItem);
		// Tapping ButtonApp opens the invitation. Each test then accepts or deletes it.
		host.Run("tap \"UI Root/PanelGuild/Panel3/PanelView/Grid/" + sItem + "/ButtonApp\"");
		return host;
	}

	[Fact]
	public void AnInvitedAccountAcceptsAndIsAMember()
	{
		StringWriter output = new StringWriter();
		GameHost host = Invite(output);
		try
		{
			host.Run("send \"UI Root\" AppInviteGuild");
			host.Run("wait 5");
			output.GetStringBuilder().Clear();
			host.Run("tree \"UI Root/PanelGuild/GuildInfo\"");
			string sTree = output.ToString();
			Assert.Contains("Label \"Lv1 虹の応援団\"", sTree);
			// Accepting takes the guild from one member to two of twenty.
			Assert.Contains("Label \"2/20\"", sTree);
		}
		finally
		{
			host.Stop();
			Game.settingsPath = null;
		}
	}

	[Fact]
	public void ADeletedInvitationLeavesTheList()
	{
		StringWriter output = new StringWriter();
		GameHost host = Invite(output);
		try
		{
			host.Run("send \"UI Root\" DelInviteGuild");
			host.Run("wait 1");
			output.GetStringBuilder().Clear();
			host.Run("tree \"UI Root/PanelWindow\"");
			host.Run("tree \"UI Root/PanelGuild/PanelBg\"");
			string sTree = output.ToString();
			// After deleting, the invitation list shows its empty-list message and no Noti badge
			// remains on any tab.
			Assert.Contains("招待されたギルドがありません。", sTree);
			Assert.DoesNotContain("Noti", sTree);
		}
		finally
		{
			host.Stop();
			Game.settingsPath = null;
		}
	}

	[Fact]
	public void ABuildingsUpgradeAsksForPointsAndItsEffectGoesIntoForceWithDiamonds()
	{
		StringWriter output = new StringWriter();
		GameHost host = FoundGuild(output);
		try
		{
			host.Run("send \"UI Root\" OpenGuildBdList");
			host.Run("wait 1");
			// BD:01:2 is the building whose upgrade and diamond activation are exercised.
			host.Run("tap \"UI Root/PanelBuilding/Sprite/Bg/Scroll View/Grid/BD:01:2\"");
			host.Run("wait 1");
			// its upgrade asks for the training ground's 500 points, that the new guild has not
			host.Run("tap \"UI Root/PanelBdInfo/Sprite/ButtonUpg\"");
			host.Run("tree \"UI Root/PanelAlert\"");
			Assert.Contains("ギルドポイントが不足しています。", output.ToString());
			// Activating the effect with diamonds does not need the guild points the upgrade
			// lacked.
			host.Run("tap \"UI Root/PanelBdInfo/Sprite/ButtonActDia\"");
			host.Run("wait 1");
			output.GetStringBuilder().Clear();
			host.Run("tree \"UI Root/PanelAlert\"");
			host.Run("tree \"UI Root/PanelBdInfo\"");
			string sTree = output.ToString();
			Assert.Contains("施設効果適用を開始しました。", sTree);
			Assert.Contains("Nm \"Lv10 Hiro\"", sTree);
			// Once the effect is active, ButtonActDia disappears and the master's name appears in
			// the building panel.
			Assert.DoesNotContain("ButtonActDia", sTree);
		}
		finally
		{
			host.Stop();
			Game.settingsPath = null;
		}
	}

	[Fact]
	public void TheMasterBuysAThemeInTheGuildShopAndAppliesIt()
	{
		StringWriter output = new StringWriter();
		GameHost host = FoundGuild(output);
		const string kThemes = "UI Root/PanelShopInfo/PanelShop/Sprite/Bg/Scroll View/Grid";
		try
		{
			host.Run("send \"UI Root\" OpenGuildBdList");
			host.Run("wait 1");
			// Housing themes are bought from the building-list entry BD:02:3. ButtonEquip on its
			// tab opens the theme shop grid held in kThemes.
			host.Run("tap \"UI Root/PanelBuilding/Sprite/Bg/Scroll View/Grid/BD:02:3\"");
			host.Run("wait 1");
			host.Run("tap \"UI Root/PanelShopInfo/Sprite/TabButton2\"");
			host.Run("wait 1");
			host.Run("tap \"UI Root/PanelShopInfo/Sprite/TapPanel2/Bg/Scroll View/Grid/BD:02:3/ButtonEquip\"");
			host.Run("wait 1");
			// Button230 buys theme BD:3:2. Its alert has to be dismissed before the theme can be
			// selected and applied.
			host.Run("tap \"" + kThemes + "/BD:3:2/SpriteBg/Button230\"");
			host.Run("wait 1");
			host.Run("tap \"UI Root/PanelAlert/Bg/Sprite/ButtonOk\"");
			host.Run("tap \"" + kThemes + "/BD:3:2\"");
			host.Run("tap \"UI Root/PanelShopInfo/PanelShop/Sprite/ButtonApp\"");
			host.Run("wait 1");
			output.GetStringBuilder().Clear();
			host.Run("tree \"UI Root/PanelAlert\"");
			host.Run("tree \"" + kThemes + "/BD:3:2\"");
			string sTree = output.ToString();
			Assert.Contains("テーマが適用されました。", sTree);
			Assert.Contains("Buyername \"Hiro\"", sTree);
			// The bought theme's cell shows the buyer's name and a Check mark for the applied
			// theme.
			Assert.Contains("Check", sTree);

			// the theme popup closed, the shop's building list shows the treasury in its theme
			host.Run("tap \"UI Root/PanelAlert/Bg/Sprite/ButtonOk\"");
			// Closing the housing popup returns to the shop's building list, where the treasury is
			// shown at level 1 after the theme change.
			host.Run("send \"UI Root\" CloseHousingPopup");
			host.Run("wait 2");
			output.GetStringBuilder().Clear();
			host.Run("tree \"UI Root/PanelShopInfo/Sprite/TapPanel2\"");
			Assert.Contains("Nm \"Lv1 黄金の宝物庫\"", output.ToString());
		}
		finally
		{
			host.Stop();
			Game.settingsPath = null;
		}
	}
}
