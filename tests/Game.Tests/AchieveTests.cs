using System.IO;
using Xunit;

public class AchieveTests
{
	[Fact]
	public void TheDailyTabListsTodaysAchievementsAndACompletedOnesRewardIsReceived()
	{
		StringWriter output = new StringWriter();
		GameHost host = Steps.BootToScreen(output, "GoAchieve");
		try
		{
			host.Run("tap \"UI Root/PanelAchieve/PanelBg/TabButton1\"");
			host.Run("wait 1");
			host.Run("tree \"UI Root/PanelAchieve/Panel1/PanelView/Grid\"");
			string sTree = output.ToString();
			Assert.Contains("Title \"Daily Login\"", sTree);
			Assert.Contains("Cnts \"Play 3 dungeons\"", sTree);
			Assert.Contains("Cnts \"Fight 2 PVP battles\"", sTree);

			output.GetStringBuilder().Clear();
			host.Run("tap \"UI Root/PanelAchieve/Panel1/PanelView/Grid/AchieveItem:01/Button\"");
			host.Run("wait 1");
			host.Run("tree \"UI Root/PanelAcq\"");
			host.Run("tree \"UI Root/PanelAchieve/Panel1/PanelView/Grid/AchieveItem:01\"");
			host.Run("tree \"UI Root/PanelAchieve/Panel1/PanelView/Grid/AchieveItem:00\"");
			sTree = output.ToString();
			Assert.Contains("Cnt \"500\"", sTree);
			Assert.Contains("Finish", sTree);
			Assert.Contains("Label \"1/3\"", sTree);
		}
		finally
		{
			host.Stop();
		}
	}

	[Fact]
	public void TheAccountTabListsTheAccountAchievements()
	{
		StringWriter output = new StringWriter();
		GameHost host = Steps.BootToScreen(output, "GoAchieve");
		try
		{
			host.Run("tap \"UI Root/PanelAchieve/PanelBg/TabButton2\"");
			host.Run("wait 1");
			host.Run("tree \"UI Root/PanelAchieve/Panel2\"");
			string sTree = output.ToString();
			Assert.Contains("Title \"Dungeon Clearer\"", sTree);
			Assert.Contains("Title \"Hero Keeper\"", sTree);
			Assert.Contains("Title \"Arena Champion\"", sTree);
			Assert.DoesNotContain("Guild Hero", sTree);
			Assert.Contains("Count \"進行クエスト : 2\"", sTree);
		}
		finally
		{
			host.Stop();
		}
	}
}
