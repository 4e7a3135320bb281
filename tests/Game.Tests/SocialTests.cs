using System.IO;
using Xunit;

public class SocialTests
{
	[Fact]
	public void TheAchievementsAreListedAndAReachedOnesRewardIsReceived()
	{
		StringWriter output = new StringWriter();
		GameHost host = Steps.BootToScreen(output, "GoAchieve");
		try
		{
			host.Run("tree \"UI Root/PanelAchieve/Panel3/MasterItem3\"");
			Assert.Contains("Tit \"Hero Collector\"", output.ToString());
			Assert.Contains("Label \"3/3\"", output.ToString());

			output.GetStringBuilder().Clear();
			host.Run("tap \"UI Root/PanelAchieve/Panel3/MasterItem3/Stt/ButtonRewds\"");
			host.Run("wait 1");
			host.Run("tree \"UI Root/PanelAcq\"");
			host.Run("tree \"UI Root/PanelAchieve/Panel3/MasterItem3\"");
			string sTree = output.ToString();
			Assert.Contains("Cnt \"3\"", sTree);
			Assert.Contains("Lvl \"ROUND 2\"", sTree);
			Assert.Contains("Label \"3/6\"", sTree);
		}
		finally
		{
			host.Stop();
		}
	}

	[Fact]
	public void TheFriendsScreenListsTheGameFriends()
	{
		StringWriter output = new StringWriter();
		GameHost host = Steps.BootToScreen(output, "GoFriends");
		try
		{
			host.Run("tree \"UI Root/PanelFriends/Panel3\"");
			string sTree = output.ToString();
			Assert.Contains("Nicknm \"Lv3 Aki\"", sTree);
			Assert.Contains("Nicknm \"Lv2 Ren\"", sTree);
		}
		finally
		{
			host.Stop();
		}
	}

	[Fact]
	public void TheShopListsItsGoodsAndAGoldPurchaseShowsTheNewGold()
	{
		StringWriter output = new StringWriter();
		GameHost host = Steps.BootToScreen(output, "GoShop");
		try
		{
			host.Run("tree \"UI Root/PanelView/Grid\"");
			Assert.Contains("ShopItem:00008:10901", output.ToString());

			host.Run("tap \"UI Root/PanelWindow/Tab5\"");
			host.Run("tap \"UI Root/PanelView/Grid/ShopItem:00009:11/SpriteBg/Button230\"");
			host.Run("tap \"UI Root/PanelAlert2/Bg/Sprite/ButtonYes\"");
			host.Run("wait 1");
			output.GetStringBuilder().Clear();
			host.Run("tree \"UI Root/PanelWindow/TopUI\"");
			host.Run("tree \"UI Root/PanelAlert\"");
			string sTree = output.ToString();
			Assert.Contains("Label \"15,000\"", sTree);
			Assert.Contains("Label \"40\"", sTree);
			Assert.Contains("10,000ゴールドを購入しました。", sTree);
		}
		finally
		{
			host.Stop();
		}
	}
}
