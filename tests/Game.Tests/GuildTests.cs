using System.IO;
using MobbloGameLib;
using Xunit;

public class GuildTests
{
	[Fact]
	public void ANewAccountAppliesToAListedGuildAndSeesItAmongItsApplications()
	{
		StringWriter output = new StringWriter();
		GameHost host = Steps.BootToScreen(output, "OpenGuildMessage");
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
		// the seed's veteran (level 10, 150,000 gold: enough to found a guild)
		GameHost host = Steps.BootToScreen(output, "OpenGuildMessage", "mobblo-veteran.json");
		try
		{
			host.Run("tree \"UI Root/PanelGuild/Panel1\"");
			Assert.Contains("GuildNm \"Lv3 ドラゴン団\"", output.ToString());

			Steps.FoundGuild(host);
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
