using System.IO;
using Xunit;

public class ShopTests
{
	[Fact]
	public void APremiumSummonShowsTheNewHeroTakesDiamondsAndTheTeamScreenHasIt()
	{
		StringWriter output = new StringWriter();
		GameHost host = Steps.BootToScreen(output, "GoShop");
		try
		{
			host.Run("tap \"UI Root/PanelWindow/Tab2\"");
			host.Run("tap \"UI Root/PanelView/Grid/ShopItem:00011:101/SpriteBg/Button230\"");
			host.Run("tap \"UI Root/PanelAlert2/Bg/Sprite/ButtonYes\"");
			host.Run("wait 5");
			output.GetStringBuilder().Clear();
			host.Run("tree \"UI Root/PanelSelectResult/Bg/Result/HeroBg\"");
			host.Run("tree \"UI Root/PanelWindow/TopUI/Diamond\"");
			string sTree = output.ToString();
			// the premium draw holds the Dragon and the Priest
			Assert.Matches("Nm \"\\[f7a60a\\]Lv1\\[-\\] (Dragon|Priest)\"", sTree);
			Assert.Contains("Label \"20\"", sTree);

			// the team screen lists it as a fourth hero, first by grade
			host.Run("send \"UI Root\" CloseSummonResult");
			host.Run("send \"UI Root\" GoBack");
			host.Run("send \"UI Root\" GoBack");
			host.Run("wait 5");
			Steps.Go(host, "GoTeam");
			output.GetStringBuilder().Clear();
			host.Run("tree \"UI Root/PanelView/Grid/000:Item:4\"");
			Assert.Matches("Charc \\[001_(dragon|priest)\\]", output.ToString());
		}
		finally
		{
			host.Stop();
		}
	}

	[Fact]
	public void TheFreeGiftShowsItsGiftAndOneLessLeftToday()
	{
		StringWriter output = new StringWriter();
		GameHost host = Steps.BootToScreen(output, "GoShop");
		try
		{
			host.Run("tap \"UI Root/PanelView/Grid/ShopItem:00008:10901/SpriteBg/Button230\"");
			host.Run("tap \"UI Root/PanelAlert2/Bg/Sprite/ButtonYes\"");
			host.Run("wait 1");
			output.GetStringBuilder().Clear();
			host.Run("tree \"UI Root/PanelAlert2/Bg/Sprite\"");
			Assert.Contains("[-]獲得\\n報酬がポストに送付されました。", output.ToString());

			// asked again: 4 of 5 left, the next one in 10 minutes
			host.Run("tap \"UI Root/PanelView/Grid/ShopItem:00008:10901/SpriteBg/Button230\"");
			output.GetStringBuilder().Clear();
			host.Run("tree \"UI Root/PanelAlert2/Bg/Sprite\"");
			Assert.Contains("今日の受け取り可能数 4/5[-]\\nまだ受け取ることができません。", output.ToString());
		}
		finally
		{
			host.Stop();
		}
	}
}
