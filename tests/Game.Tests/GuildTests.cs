using System.IO;
using MobbloGameLib;
using Xunit;

public class GuildTests
{
	// the seed's veteran (level 10, 150,000 gold: enough to found a guild) signs in, up to the guild screen
	private static GameHost BootVeteranToGuild(StringWriter output)
	{
		Game.settingsPath = null;
		return BootToGuild(output, Path.Combine(Path.GetDirectoryName(Game.settingsPath), "mobblo-veteran.json"));
	}

	// a new account of the Mobblo user in sSettings (null: the default one) up to the guild screen
	private static GameHost BootToGuild(StringWriter output, string sSettings)
	{
		Game.settingsPath = sSettings;
		GameHost host = new GameHost(output);
		host.Boot();
		host.Run("wait 5");
		host.Run("type \"UI Root/PanelNickname/Input\" Hiro");
		host.Run("send GameController RegistAccount");
		host.Run("wait 5");
		host.Run("tap \"UI Root/Camera/Anchor/Panel/BG\"");
		host.Run("wait 10");
		host.Run("send \"UI Root Main(Clone)\" OpenGuildMessage");
		host.Run("wait 5");
		return host;
	}

	[Fact]
	public void ANewAccountAppliesToAListedGuildAndSeesItAmongItsApplications()
	{
		StringWriter output = new StringWriter();
		GameHost host = BootToGuild(output, null);
		try
		{
			host.Run("tap \"UI Root/PanelGuild/Panel1/PanelView/Grid/G:00:501/ButtonApp\"");
			host.Run("wait 1");
			host.Run("tree \"UI Root/PanelAlert\"");
			Assert.Contains("ギルド加入申請をしました。", output.ToString());

			host.Run("tap \"UI Root/PanelAlert/Bg/Sprite/ButtonOk\"");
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
		GameHost host = BootVeteranToGuild(output);
		try
		{
			host.Run("tree \"UI Root/PanelGuild/Panel1\"");
			Assert.Contains("GuildNm \"Lv3 ドラゴン団\"", output.ToString());

			host.Run("tap \"UI Root/PanelGuild/Panel1/ButtonMake\"");
			host.Run("type \"UI Root/PanelMkGuild/Bg/Sprite/MkGuild/InputGNm\" 虹の応援団");
			host.Run("type \"UI Root/PanelMkGuild/Bg/Sprite/MkGuild/InputIntro\" みんなで楽しく");
			host.Run("tap \"UI Root/PanelMkGuild/Bg/Sprite/MkGuild/EmbBg\"");
			host.Run("tap \"UI Root/PanelMkGuild/Bg/Sprite/EmblemPopup/Scroll View/Grid/EMB:07\"");
			host.Run("tap \"UI Root/PanelMkGuild/Bg/Sprite/EmblemPopup/ButtonOk\"");
			host.Run("tap \"UI Root/PanelMkGuild/Bg/Sprite/MkGuild/ButtonMake\"");
			host.Run("wait 5");
			output.GetStringBuilder().Clear();
			host.Run("tree \"UI Root/PanelGuild\"");
			host.Run("tap \"UI Root/PanelGuild/Button/Member\"");
			host.Run("wait 2");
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
}
