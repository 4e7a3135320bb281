/*
 * Drives the achievement screen through a booted game host and checks it tab by tab. The host
 * prints panels as text trees, and the test taps reward and tab buttons, waits simulated seconds
 * and then reads labels. It covers the master tab, the daily tab and the account tab, in that
 * order, all on the one host. Every assertion reads the one shared writer, so the test clears it
 * before each group of trees it checks.
 */
using System.IO;
using Xunit;

public class AchieveTests
{
	[Fact]
	public void EachTabListsItsAchievementsAndAReachedOnesRewardIsReceived()
	{
		StringWriter output = new StringWriter();
		GameHost host = Steps.BootToScreen(output, "GoAchieve");
		try
		{
			// the master tab: Hero Collector reached, its reward, then its next round
			host.Run("tree \"UI Root/PanelAchieve/Panel3/MasterItem3\"");
			Assert.Contains("Tit \"Hero Collector\"", output.ToString());
			Assert.Contains("Label \"3/3\"", output.ToString());
			// Clearing here drops the earlier tree, so the counts checked next can only come from
			// the trees printed after the reward tap.
			output.GetStringBuilder().Clear();
			host.Run("tap \"UI Root/PanelAchieve/Panel3/MasterItem3/Stt/ButtonRewds\"");
			host.Run("wait 1");
			host.Run("tree \"UI Root/PanelAcq\"");
			host.Run("tree \"UI Root/PanelAchieve/Panel3/MasterItem3\"");
			string sTree = output.ToString();
			// Both trees land in one string. The acquisition panel should show a count of 3, and
			// the achievement's next round should keep the 3 reached while its goal rises from 3
			// to 6.
			Assert.Contains("Cnt \"3\"", sTree);
			Assert.Contains("Lvl \"ROUND 2\"", sTree);
			Assert.Contains("Label \"3/6\"", sTree);

			// the daily tab: today's, the login's reward received
			host.Run("tap \"UI Root/PanelAchieve/PanelBg/TabButton1\"");
			host.Run("wait 1");
			output.GetStringBuilder().Clear();
			host.Run("tree \"UI Root/PanelAchieve/Panel1/PanelView/Grid\"");
			sTree = output.ToString();
			Assert.Contains("Title \"Daily Login\"", sTree);
			Assert.Contains("Cnts \"Play 3 dungeons\"", sTree);
			Assert.Contains("Cnts \"Fight 2 PVP battles\"", sTree);
			output.GetStringBuilder().Clear();
			// Only item :01 is tapped. Both items' trees are printed afterwards, and one combined
			// string is checked, so Finish and 1/3 are not tied to a given item here.
			host.Run("tap \"UI Root/PanelAchieve/Panel1/PanelView/Grid/AchieveItem:01/Button\"");
			host.Run("wait 1");
			host.Run("tree \"UI Root/PanelAcq\"");
			host.Run("tree \"UI Root/PanelAchieve/Panel1/PanelView/Grid/AchieveItem:01\"");
			host.Run("tree \"UI Root/PanelAchieve/Panel1/PanelView/Grid/AchieveItem:00\"");
			sTree = output.ToString();
			Assert.Contains("Cnt \"500\"", sTree);
			Assert.Contains("Finish", sTree);
			Assert.Contains("Label \"1/3\"", sTree);

			// the account tab
			host.Run("tap \"UI Root/PanelAchieve/PanelBg/TabButton2\"");
			host.Run("wait 1");
			output.GetStringBuilder().Clear();
			host.Run("tree \"UI Root/PanelAchieve/Panel2\"");
			sTree = output.ToString();
			Assert.Contains("Title \"Dungeon Clearer\"", sTree);
			Assert.Contains("Title \"Hero Keeper\"", sTree);
			Assert.Contains("Title \"Arena Champion\"", sTree);
			Assert.DoesNotContain("Guild Hero", sTree);
			Assert.Contains("Count \"進行クエスト : 2\"", sTree);
		}
		finally
		{
			// The host is stopped in finally, so an assertion that fails partway still shuts it
			// down.
			host.Stop();
		}
	}
}
