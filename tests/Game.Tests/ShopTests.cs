using System.Diagnostics;
using System.IO;
using System.Text.RegularExpressions;
using System.Threading;
using MobbloGameLib;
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
	public void OneTapShowsATabVisitedBefore()
	{
		StringWriter output = new StringWriter();
		GameHost host = Steps.BootToScreen(output, "GoShop");
		try
		{
			// the items' tab, then the first one (shown at the start) again: its free gift
			host.Run("tap \"UI Root/PanelWindow/Tab3\"");
			host.Run("tap \"UI Root/PanelWindow/Tab1\"");
			Assert.Contains("ShopItem:00008:10901", Tree(host, output, "UI Root/PanelView/Grid"));
		}
		finally
		{
			host.Stop();
		}
	}

	[Fact]
	public void TheShopsGuideGoesOnByItsButton()
	{
		StringWriter output = new StringWriter();
		GameHost host = Steps.BootToScreen(output, "GoShop");
		try
		{
			// three pages, then the guide is done
			host.Run("tap \"UI Root/PanelTutoGirl/Text/Button\"");
			host.Run("wait 3");
			Assert.Contains("ウィングスロット", Tree(host, output, "UI Root/PanelTutoGirl"));
			host.Run("tap \"UI Root/PanelTutoGirl/Text/Button\"");
			host.Run("wait 3");
			host.Run("tap \"UI Root/PanelTutoGirl/Text/Button\"");
			host.Run("wait 3");
			Assert.DoesNotContain("PanelTutoGirl", Tree(host, output, "UI Root"));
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

	private static string Tree(GameHost host, StringWriter output, string sPath)
	{
		output.GetStringBuilder().Clear();
		host.Run("tree \"" + sPath + "\"");
		return output.ToString();
	}

	// a goods' buy button, then the Yes of its confirm sAlert
	private static void Buy(GameHost host, string sItem, string sAlert = "PanelAlert2")
	{
		host.Run("tap \"UI Root/PanelView/Grid/" + sItem + "/SpriteBg/Button230\"");
		host.Run("tap \"UI Root/" + sAlert + "/Bg/Sprite/ButtonYes\"");
		host.Run("wait 3");
	}

	[Fact]
	public void CrystalsAndSlotExtensionsAreBoughtInTheirTabs()
	{
		StringWriter output = new StringWriter();
		GameHost host = Steps.BootToScreen(output, "GoShop");
		try
		{
			host.Run("tap \"UI Root/PanelWindow/Tab5\"");
			Buy(host, "ShopItem:00003:41");
			Assert.Contains("Label \"クリスタル1,000個を購入しました。\"", Tree(host, output, "UI Root/PanelAlert"));
			Assert.Contains("Label \"1,000/10,000\"", Tree(host, output, "UI Root/PanelWindow/Background/cristal"));
			host.Run("send \"UI Root\" CloseAlert");

			host.Run("tap \"UI Root/PanelWindow/Tab3\"");
			Buy(host, "ShopItem:00006:32");
			Assert.Contains("Label \"ヒーロースロットを拡張しました。\"", Tree(host, output, "UI Root/PanelAlert"));
			Assert.Contains("Label \"10\"", Tree(host, output, "UI Root/PanelWindow/TopUI/Diamond"));

			// the wing bag is paid in Mobblo cash, which the user has none of: its transaction closes unpaid, the diamonds stay
			host.Run("send \"UI Root\" CloseAlert");
			Buy(host, "ShopItem:00038:31");
			Assert.Contains("PanelDim", Tree(host, output, "UI Root/PanelDim"));
			Assert.Contains("Label \"10\"", Tree(host, output, "UI Root/PanelWindow/TopUI/Diamond"));
		}
		finally
		{
			host.Stop();
		}
	}

	[Fact]
	public void GoldAndTheEnchantPotionAreBoughtAndTheExpBoosterIsInUseOnMain()
	{
		StringWriter output = new StringWriter();
		GameHost host = Steps.BootToScreen(output, "GoShop");
		try
		{
			// gold (tab 5) for 10 diamonds, then the potion and the booster (tab 3)
			host.Run("tap \"UI Root/PanelWindow/Tab5\"");
			Buy(host, "ShopItem:00009:11");
			Assert.Contains("10,000ゴールドを購入しました。", Tree(host, output, "UI Root/PanelAlert"));
			Assert.Contains("Label \"15,000\"", Tree(host, output, "UI Root/PanelWindow/TopUI/Gold"));
			host.Run("send \"UI Root\" CloseAlert");
			host.Run("tap \"UI Root/PanelWindow/Tab3\"");
			Buy(host, "ShopItem:00037:30");
			Assert.Contains("Label \"Enchant Potionを購入しました。\"", Tree(host, output, "UI Root/PanelAlert"));
			host.Run("send \"UI Root\" CloseAlert");
			Buy(host, "ShopItem:00007:35");
			Assert.Contains("Label \"EXP増加効果が適用されました。\"", Tree(host, output, "UI Root/PanelAlert"));
			Assert.Contains("Label \"15\"", Tree(host, output, "UI Root/PanelWindow/TopUI/Diamond"));

			host.Run("send \"UI Root\" CloseAlert");
			host.Run("send \"UI Root\" GoBack");
			host.Run("wait 5");
			Assert.Contains("Use35 [use35]", Tree(host, output, Steps.kMain + "/PanelWindow/Account"));
		}
		finally
		{
			host.Stop();
		}
	}

	[Fact]
	public void TheVeteransExpBoosterRunsOutOnMain()
	{
		StringWriter output = new StringWriter();
		GameHost host = Steps.BootToScreen(output, "GoShop", "mobblo-veteran.json");
		try
		{
			// back on main, in use for the 10 seconds it had left at the first login
			host.Run("send \"UI Root\" GoBack");
			host.Run("wait 5");
			Assert.Contains("Use35 [use35]", Tree(host, output, Steps.kMain + "/PanelWindow/Account/Use35"));

			// the game checks the end each second by the clock; the server's list no longer holds it
			Stopwatch watch = Stopwatch.StartNew();
			while (watch.Elapsed.TotalSeconds < 20 && !Tree(host, output, Steps.kMain + "/PanelWindow/Account/Use35").Contains("use35_off"))
			{
				Thread.Sleep(500);
				host.Run("wait 1");
			}
			Assert.Contains("Use35 [use35_off]", Tree(host, output, Steps.kMain + "/PanelWindow/Account/Use35"));
		}
		finally
		{
			host.Stop();
			Game.settingsPath = null;
		}
	}

	[Fact]
	public void DiamondsTheDailyDiamondsAndAPackageEndInTheFailureAlertWithTheBillingUnpaid()
	{
		StringWriter output = new StringWriter();
		GameHost host = Steps.BootToScreen(output, "GoShop");
		try
		{
			// each opens its transaction; the billing's unpaid answer closes it failed (only then the alert), the diamonds stay
			Buy(host, "ShopItem:00018:60", "PanelAlert3");
			Assert.Contains("Label \"決済に失敗しました。\"", Tree(host, output, "UI Root/PanelAlert"));
			host.Run("send \"UI Root\" CloseAlert");
			Buy(host, "ShopItem:00019:11101", "PanelAlert6");
			Assert.Contains("Label \"決済に失敗しました。\"", Tree(host, output, "UI Root/PanelAlert"));
			host.Run("send \"UI Root\" CloseAlert");
			host.Run("tap \"UI Root/PanelWindow/Tab6\"");
			Buy(host, Regex.Match(Tree(host, output, "UI Root/PanelView/Grid"), "ShopItem:\\d+:83").Value);
			Assert.Contains("Label \"決済に失敗しました。\"", Tree(host, output, "UI Root/PanelAlert"));
			Assert.Contains("Label \"50\"", Tree(host, output, "UI Root/PanelWindow/TopUI/Diamond"));
		}
		finally
		{
			host.Stop();
		}
	}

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
}
