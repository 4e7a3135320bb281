using System.IO;
using System.Text.RegularExpressions;
using Xunit;

public class LotteryTests
{
	[Fact]
	public void TheSevenGachaShowsItsDeckAndTheCardDrawn()
	{
		StringWriter output = new StringWriter();
		GameHost host = Steps.BootToScreen(output, "GoShop");
		try
		{
			// the summon tab's Seven Gacha, shuffled, then a card of the third slot for 40 diamonds
			host.Run("tap \"UI Root/PanelWindow/Tab2\"");
			host.Run("tap \"UI Root/PanelView/Grid/ShopItem:00000:00/SpriteBg/Button230\"");
			host.Run("wait 2");
			host.Run("tap \"UI Root/PanelSelectCard/Bg/ButtonList/Set2/AgainButton\"");
			host.Run("wait 2");
			host.Run("tap \"UI Root/PanelSelectCard/Bg/CardSlot/CardSlot:3\"");
			host.Run("wait 3");
			output.GetStringBuilder().Clear();
			host.Run("tree \"UI Root/PanelSelectCard/Bg/CardSlotOpen\"");
			host.Run("tree \"UI Root/PanelSelectResult/Bg/Result/HeroBg\"");
			host.Run("tree \"UI Root/PanelWindow/TopUI/Diamond\"");
			string sTree = output.ToString();
			// the card drawn is one of the deck's heroes; the six others show their targets' attributes
			Match drawn = Regex.Match(sTree, "CardOpen:3\\s+SelectedCard\\s+Label \"(Knight|Archer|Mage|Priest|Dragon)\"");
			Assert.True(drawn.Success, sTree);
			Assert.Contains("Nm \"[f7a60a]Lv1[-] " + drawn.Groups[1].Value + "\"", sTree);
			Assert.Equal(6, Regex.Matches(sTree, "attr \\[attr_\\d\\]").Count);
			Assert.Contains("Label \"10\"", sTree);
		}
		finally
		{
			host.Stop();
		}
	}

	[Fact]
	public void ADiamondPurchaseWithMoneyEndsInTheFailureAlert()
	{
		StringWriter output = new StringWriter();
		GameHost host = Steps.BootToScreen(output, "GoShop");
		try
		{
			host.Run("tap \"UI Root/PanelWindow/Tab6\"");
			output.GetStringBuilder().Clear();
			host.Run("tree \"UI Root/PanelView/Grid\"");
			string sItem = Regex.Match(output.ToString(), "ShopItem:\\d+:83").Value;
			Assert.NotEqual("", sItem);
			host.Run("tap \"UI Root/PanelView/Grid/" + sItem + "/SpriteBg/Button230\"");
			host.Run("tap \"UI Root/PanelAlert2/Bg/Sprite/ButtonYes\"");
			host.Run("wait 3");
			output.GetStringBuilder().Clear();
			host.Run("tree \"UI Root/PanelAlert/Bg/Sprite\"");
			host.Run("tree \"UI Root/PanelWindow/TopUI/Diamond\"");
			// the billing answered cancelled
			Assert.Contains("Label \"決済に失敗しました。\"", output.ToString());
			Assert.Contains("Label \"50\"", output.ToString());
		}
		finally
		{
			host.Stop();
		}
	}
}
