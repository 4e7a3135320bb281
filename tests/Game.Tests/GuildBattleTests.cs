using System.IO;
using MobbloGameLib;
using Xunit;

public class GuildBattleTests
{
	// the seed's veteran signs in, founds a guild and reaches its main screen
	private static GameHost BootToOwnGuild(StringWriter output)
	{
		GameHost host = Steps.BootToScreen(output, "OpenGuildMessage", "mobblo-veteran.json");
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
			Assert.Contains("今日1人", sTree);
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

			// the rounds play out; the saved result gives the guild its points
			host.Run("send \"UI Root\" DisplayRound");
			host.Run("wait 60");
			output.GetStringBuilder().Clear();
			host.Run("tree \"UI Root/PanelResult\"");
			sTree = output.ToString();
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
