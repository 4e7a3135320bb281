/*
 * Tests guild management by two accounts that take turns on one GameHost. SignIn points
 * Game.settingsPath at a settings file and reboots the same host, which switches the signed-in
 * user. The tests rely on the guild, applications and membership made by one user still being
 * there for the other. FoundAndApply leaves the master signed in with a pending application.
 * OpenApplications and ApproveFirst then act on it, and each test ends by resetting the static
 * settings path.
 */
using System.IO;
using System.Text.RegularExpressions;
using MobbloGameLib;
using Xunit;

public class GuildManageTests
{
	/// <summary>
	/// This is the member panel's root. Its tabs, grid rows and headcount label are all looked up
	/// under it.
	/// </summary>
	private const string kMembers = "UI Root/PanelMember/Sprite";

	// the Mobblo user of the shipped file sSettingsFile (null: the default one) signs in on the host's server, named sNick when new, up to the guild screen
	private static void SignIn(GameHost host, string sSettingsFile, string sNick)
	{
		// A null file name falls back to the default user's settings, which is how the second
		// account is chosen.
		Game.settingsPath = Steps.ShippedSettings(sSettingsFile);
		// Rebooting reloads settings, so it has to follow the settingsPath assignment.
		host.Boot();
		Steps.SignIn(host, sNick);
		Steps.Go(host, "OpenGuildMessage");
	}

	// the veteran founds a guild; the default user (Mika) applies to it from the guild list; the veteran is back on its main screen
	private static GameHost FoundAndApply(StringWriter output)
	{
		GameHost host = new GameHost(output);
		SignIn(host, "mobblo-veteran.json", "Hiro");
		Steps.FoundGuild(host);

		SignIn(host, null, "Mika");
		output.GetStringBuilder().Clear();
		host.Run("tree \"UI Root/PanelGuild/Panel1/PanelView/Grid\"");
		// Grid cell keys (G:n:n) are not known in advance. The lookahead picks the key whose row
		// shows the guild just founded at level 1, without taking the name into the match.
		string sItem = Regex.Match(output.ToString(), @"G:\d+:\d+(?=\s+EmbBg\s+Emb \S+\s+GuildNm ""Lv1 虹の応援団"")").Value;
		host.Run("tap \"UI Root/PanelGuild/Panel1/PanelView/Grid/" + sItem + "/ButtonApp\"");
		host.Run("wait 1");

		// The veteran signs back in so the caller starts as the master who can see and approve the
		// application.
		SignIn(host, "mobblo-veteran.json", "Hiro");
		return host;
	}

	// the master opens the member panel's applications tab; its tree
	private static string OpenApplications(GameHost host, StringWriter output)
	{
		host.Run("tap \"UI Root/PanelGuild/Button/Member\"");
		host.Run("tap \"" + kMembers + "/Tab2\"");
		host.Run("wait 2");
		output.GetStringBuilder().Clear();
		// The tree is captured only after the two-second wait, so the applications tab has
		// finished loading.
		host.Run("tree \"" + kMembers + "\"");
		return output.ToString();
	}

	// approves the application shown in sTree
	private static void ApproveFirst(GameHost host, string sTree)
	{
		// The first application item in tree order is taken. With no match the key is empty, and
		// the tap path points at the grid itself.
		string sItem = Regex.Match(sTree, @"\d+:GAppItem:\d+").Value;
		host.Run("tap \"" + kMembers + "/Panel/Grid/" + sItem + "/ButtonApprove\"");
		// Approval goes through a confirmation alert. Its result alert stays open for the caller
		// to read.
		host.Run("tap \"UI Root/PanelAlert/Bg/Sprite/ButtonYes\"");
		host.Run("wait 2");
	}

	[Fact]
	public void TheMasterApprovesAnApplicationAndTheMemberListShowsTheNewMember()
	{
		StringWriter output = new StringWriter();
		GameHost host = FoundAndApply(output);
		try
		{
			string sTree = OpenApplications(host, output);
			Assert.Contains("Nm \"Lv1 Mika\"", sTree);
			// The header is expected to count exactly one application, the one made in
			// FoundAndApply.
			Assert.Contains("申請 1件", sTree);

			ApproveFirst(host, sTree);
			output.GetStringBuilder().Clear();
			host.Run("tree \"UI Root/PanelAlert\"");
			Assert.Contains("加入を承認しました。", output.ToString());

			host.Run("tap \"UI Root/PanelAlert/Bg/Sprite/ButtonOk\"");
			host.Run("tap \"" + kMembers + "/Tab1\"");
			host.Run("wait 2");
			output.GetStringBuilder().Clear();
			host.Run("tree \"" + kMembers + "\"");
			sTree = output.ToString();
			Assert.Contains("Nm \"Lv10 Hiro\"", sTree);
			Assert.Contains("Nm \"Lv1 Mika\"", sTree);
			// The headcount label goes from one member to two of a twenty-member limit after the
			// approval.
			Assert.Contains("メンバー 2/20", sTree);
		}
		finally
		{
			host.Stop();
			Game.settingsPath = null;
		}
	}

	[Fact]
	public void TheMembersAttendanceShowsAsHisPointsOfTheDayInTheMemberList()
	{
		StringWriter output = new StringWriter();
		GameHost host = Steps.BootToScreen(output, "OpenGuildMessage", "mobblo-veteran.json");
		try
		{
			Steps.FoundGuild(host);
			host.Run("send \"UI Root\" OpenAttendPopup");
			host.Run("wait 2");
			host.Run("tap \"UI Root/PanelAttend/Sprite/ButtonAttd\"");
			host.Run("wait 2");
			host.Run("tap \"UI Root/PanelAlert/Bg/Sprite/ButtonOk\"");
			host.Run("tap \"UI Root/PanelGuild/Button/Member\"");
			host.Run("wait 2");
			output.GetStringBuilder().Clear();
			host.Run("tree \"" + kMembers + "\"");
			// The pattern requires the master's name, a last-login label counting seconds and a
			// 10pt point value in that order within one row. This ties the points to that member.
			Assert.Matches("Nm \"Lv10 Hiro\"\\s+Label \"最終ログイン\\d+秒前\"\\s+Point \"10pt\"", output.ToString());
		}
		finally
		{
			host.Stop();
			Game.settingsPath = null;
		}
	}

	[Fact]
	public void AMemberWhoLeavesIsGoneFromTheMemberList()
	{
		StringWriter output = new StringWriter();
		GameHost host = FoundAndApply(output);
		try
		{
			// The application is approved first so the applicant is a member who can withdraw.
			ApproveFirst(host, OpenApplications(host, output));

			// Mika, now a member, leaves from her own row of the member list and is back on main
			SignIn(host, null, "Mika");
			host.Run("tap \"UI Root/PanelGuild/Button/Member\"");
			host.Run("wait 2");
			output.GetStringBuilder().Clear();
			host.Run("tree \"" + kMembers + "\"");
			// The withdraw button sits in the member's own row, so the row key is found by its
			// profile name rather than by position.
			string sItem = Regex.Match(output.ToString(), @"\d+:GMemItem:\d+(?=\s+Profile\s+Img\s+Nm ""Lv1 Mika"")").Value;
			Assert.NotEqual("", sItem);
			host.Run("tap \"" + kMembers + "/Panel/Grid/" + sItem + "/ButtonWithdraw\"");
			host.Run("tap \"UI Root/PanelAlert/Bg/Sprite/ButtonYes\"");
			host.Run("wait 5");
			output.GetStringBuilder().Clear();
			// A Gold entry in the cloned main UI's top bar shows that withdrawing sent the user
			// back to the main screen.
			host.Run("tree \"UI Root Main(Clone)/PanelWindow/TopUI\"");
			Assert.Contains("Gold", output.ToString());

			// the master's member list: Hiro alone
			SignIn(host, "mobblo-veteran.json", "Hiro");
			host.Run("tap \"UI Root/PanelGuild/Button/Member\"");
			host.Run("wait 2");
			output.GetStringBuilder().Clear();
			host.Run("tree \"" + kMembers + "\"");
			string sTree = output.ToString();
			Assert.Contains("Nm \"Lv10 Hiro\"", sTree);
			Assert.DoesNotContain("Mika", sTree);
			// The headcount drops back to one, confirming the member was removed on the server and
			// not just hidden.
			Assert.Contains("メンバー 1/20", sTree);
		}
		finally
		{
			host.Stop();
			Game.settingsPath = null;
		}
	}

	[Fact]
	public void TheMasterChangesTheEmblemInTheSettings()
	{
		StringWriter output = new StringWriter();
		GameHost host = Steps.BootToScreen(output, "OpenGuildMessage", "mobblo-veteran.json");
		try
		{
			Steps.FoundGuild(host);
			host.Run("send \"UI Root\" OpenSetting");
			host.Run("tap \"UI Root/PanelSetting/Bg/Sprite/Tab2\"");
			host.Run("tap \"UI Root/PanelSetting/Bg/Sprite/Tab1\"");
			host.Run("send \"UI Root\" OpenEmblemPopup");
			// The emblem cell EMB:12 is expected to render as emb_12 once saved.
			host.Run("tap \"UI Root/PanelSetting/Bg/Sprite/EmblemPopup/Scroll View/Grid/EMB:12\"");
			host.Run("send \"UI Root\" SelectEmblem");
			// ChangeGuild saves the setting. The two-second wait lets the save finish before the
			// screen is left.
			host.Run("send \"UI Root\" ChangeGuild");
			host.Run("wait 2");

			// the guild screen anew shows the new emblem
			host.Run("send \"UI Root\" GoBack");
			host.Run("wait 5");
			Steps.Go(host, "OpenGuildMessage");
			host.Run("tree \"UI Root/PanelGuild/GuildInfo\"");
			Assert.Contains("Emblem [emb_12]", output.ToString());
		}
		finally
		{
			host.Stop();
			Game.settingsPath = null;
		}
	}

	[Fact]
	public void TheMasterAloneDismissesTheGuildAndIsBackOnMainWithoutOne()
	{
		StringWriter output = new StringWriter();
		GameHost host = Steps.BootToScreen(output, "OpenGuildMessage", "mobblo-veteran.json");
		try
		{
			Steps.FoundGuild(host);
			// With the master as the only member, dismissal is expected to go through.
			host.Run("send \"UI Root\" OpenDismissGuildConfirm");
			host.Run("tap \"UI Root/PanelAlert/Bg/Sprite/ButtonYes\"");
			host.Run("wait 5");
			Steps.Go(host, "OpenGuildMessage");
			host.Run("tree \"UI Root/PanelGuild/Panel1\"");
			string sTree = output.ToString();
			// ButtonMake on the guild list shows the account is back to having no guild, and the
			// dismissed guild is no longer listed.
			Assert.Contains("ButtonMake", sTree);
			Assert.DoesNotContain("虹の応援団", sTree);
		}
		finally
		{
			host.Stop();
			Game.settingsPath = null;
		}
	}
}
