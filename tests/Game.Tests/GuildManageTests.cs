using System.IO;
using System.Text.RegularExpressions;
using MobbloGameLib;
using Xunit;

public class GuildManageTests
{
	private const string kMembers = "UI Root/PanelMember/Sprite";

	// the Mobblo user of sSettings (null: the default one) signs in on the host's server, named sNick when new, up to main
	private static void SignIn(GameHost host, string sSettings, string sNick)
	{
		Game.settingsPath = sSettings;
		host.Boot();
		host.Run("wait 5");
		host.Run("type \"UI Root/PanelNickname/Input\" " + sNick);
		host.Run("send GameController RegistAccount");
		host.Run("wait 5");
		host.Run("tap \"UI Root/Camera/Anchor/Panel/BG\"");
		host.Run("wait 10");
		host.Run("send \"UI Root Main(Clone)\" OpenGuildMessage");
		host.Run("wait 5");
	}

	private static string Veteran()
	{
		Game.settingsPath = null;
		return Path.Combine(Path.GetDirectoryName(Game.settingsPath), "mobblo-veteran.json");
	}

	// the veteran founds a guild; the default user (Mika) applies to it from the guild list; the veteran is back on its main screen
	private static GameHost FoundAndApply(StringWriter output)
	{
		GameHost host = new GameHost(output);
		SignIn(host, Veteran(), "Hiro");
		host.Run("tap \"UI Root/PanelGuild/Panel1/ButtonMake\"");
		host.Run("type \"UI Root/PanelMkGuild/Bg/Sprite/MkGuild/InputGNm\" 虹の応援団");
		host.Run("type \"UI Root/PanelMkGuild/Bg/Sprite/MkGuild/InputIntro\" みんなで楽しく");
		host.Run("tap \"UI Root/PanelMkGuild/Bg/Sprite/MkGuild/EmbBg\"");
		host.Run("tap \"UI Root/PanelMkGuild/Bg/Sprite/EmblemPopup/Scroll View/Grid/EMB:07\"");
		host.Run("tap \"UI Root/PanelMkGuild/Bg/Sprite/EmblemPopup/ButtonOk\"");
		host.Run("tap \"UI Root/PanelMkGuild/Bg/Sprite/MkGuild/ButtonMake\"");
		host.Run("wait 5");

		SignIn(host, null, "Mika");
		output.GetStringBuilder().Clear();
		host.Run("tree \"UI Root/PanelGuild/Panel1/PanelView/Grid\"");
		string sItem = Regex.Match(output.ToString(), @"G:\d+:\d+(?=\s+EmbBg\s+Emb \S+\s+GuildNm ""Lv1 虹の応援団"")").Value;
		host.Run("tap \"UI Root/PanelGuild/Panel1/PanelView/Grid/" + sItem + "/ButtonApp\"");
		host.Run("wait 1");

		SignIn(host, Veteran(), "Hiro");
		return host;
	}

	// the master opens the member panel's applications tab; its tree
	private static string OpenApplications(GameHost host, StringWriter output)
	{
		host.Run("tap \"UI Root/PanelGuild/Button/Member\"");
		host.Run("tap \"" + kMembers + "/Tab2\"");
		host.Run("wait 2");
		output.GetStringBuilder().Clear();
		host.Run("tree \"" + kMembers + "\"");
		return output.ToString();
	}

	// approves the application shown in sTree
	private static void ApproveFirst(GameHost host, string sTree)
	{
		string sItem = Regex.Match(sTree, @"\d+:GAppItem:\d+").Value;
		host.Run("tap \"" + kMembers + "/Panel/Grid/" + sItem + "/ButtonApprove\"");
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
			Assert.Contains("メンバー 2/20", sTree);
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
			ApproveFirst(host, OpenApplications(host, output));

			// Mika, now a member, leaves from her own row of the member list and is back on main
			SignIn(host, null, "Mika");
			host.Run("tap \"UI Root/PanelGuild/Button/Member\"");
			host.Run("wait 2");
			output.GetStringBuilder().Clear();
			host.Run("tree \"" + kMembers + "\"");
			string sItem = Regex.Match(output.ToString(), @"\d+:GMemItem:\d+(?=\s+Profile\s+Img\s+Nm ""Lv1 Mika"")").Value;
			Assert.NotEqual("", sItem);
			host.Run("tap \"" + kMembers + "/Panel/Grid/" + sItem + "/ButtonWithdraw\"");
			host.Run("tap \"UI Root/PanelAlert/Bg/Sprite/ButtonYes\"");
			host.Run("wait 5");
			output.GetStringBuilder().Clear();
			host.Run("tree \"UI Root Main(Clone)/PanelWindow/TopUI\"");
			Assert.Contains("Gold", output.ToString());

			// the master's member list: Hiro alone
			SignIn(host, Veteran(), "Hiro");
			host.Run("tap \"UI Root/PanelGuild/Button/Member\"");
			host.Run("wait 2");
			output.GetStringBuilder().Clear();
			host.Run("tree \"" + kMembers + "\"");
			string sTree = output.ToString();
			Assert.Contains("Nm \"Lv10 Hiro\"", sTree);
			Assert.DoesNotContain("Mika", sTree);
			Assert.Contains("メンバー 1/20", sTree);
		}
		finally
		{
			host.Stop();
			Game.settingsPath = null;
		}
	}
}
