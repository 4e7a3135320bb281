using System.IO;
using System.Text.RegularExpressions;
using MobbloGameLib;
using Xunit;

// the seed's veteran (eight heroes, two at their maximum level and enchant; the enchant and compose tutorials done;
// 150,000 gold, 100 diamonds) on the team screen
public class GrowthTests
{
	[Fact]
	public void TwoEnchantsRaiseTheHerosStarsAndTakeTheChosenMaterialsAndTheGold()
	{
		StringWriter output = new StringWriter();
		GameHost host = Steps.BootToScreen(output, "GoTeam", "mobblo-veteran.json");
		try
		{
			// the grid sorted by grade: the Knight (hero 1) last, the other Knight (4) before it
			host.Run("tap \"UI Root/PanelView/Grid/007:Item:1\"");
			host.Run("send \"UI Root\" OpenEnchant");

			// the enchant's item panel names the two potions, none owned
			host.Run("send \"UI Root\" OpenEnchantItem");
			output.GetStringBuilder().Clear();
			host.Run("tree \"UI Root/PanelEnch/PanelEnchItem/Sprite\"");
			Assert.Contains("Label \"Enchant Potion\"", output.ToString());
			Assert.Contains("Label \"Enchant Potion Ex\"", output.ToString());
			Assert.Contains("ButtonShop", output.ToString());
			host.Run("send \"UI Root\" CloseEnchantItem");

			host.Run("tap \"UI Root/PanelEnch/PanelView/Grid/006:Item:4\"");
			host.Run("send \"UI Root\" EnchantHero");
			host.Run("wait 6");
			output.GetStringBuilder().Clear();
			host.Run("tree \"UI Root/PanelEnchResult/Bg/Result/HeroBg\"");
			Assert.Contains("S1 [ico_star]", output.ToString());
			Assert.Contains("S2 [ico_star_bg]", output.ToString());

			// the material grid, sorted again, names each cell after its hero: the second enchant takes the Archer 5
			host.Run("send \"UI Root\" CloseEnchantResult");
			host.Run("tap \"UI Root/PanelEnch/PanelView/Grid/004:Item:5\"");
			host.Run("send \"UI Root\" EnchantHero");
			host.Run("wait 6");
			host.Run("send \"UI Root\" CloseEnchantResult");
			host.Run("send \"UI Root\" CloseEnchant");
			host.Run("send \"UI Root\" ClosePopup");
			host.Run("wait 1");

			// 2,000 then 3,250 gold; the team's heroes stay, the materials left the grid; the hero's cell shows two stars
			output.GetStringBuilder().Clear();
			host.Run("tree \"UI Root/PanelTopUI/TopUI/Gold\"");
			Assert.Contains("Label \"144,750\"", output.ToString());
			output.GetStringBuilder().Clear();
			host.Run("tree \"UI Root/PanelView/Grid\"");
			string sTree = output.ToString().Replace("\r", "");
			Assert.DoesNotContain(":Item:4", sTree);
			Assert.DoesNotContain(":Item:5", sTree);
			Assert.Contains(":Item:2", sTree);
			Assert.Contains(":Item:3", sTree);
			Assert.Contains(":Item:1\n    Charc [001_knight]\n      Lv \"Lv1\"\n      Num1 [team_adventure]\n      S1 [ico_star]\n      S2 [ico_star]\n      S3 [ico_star_bg]", sTree);
		}
		finally
		{
			host.Stop();
			Game.settingsPath = null;
		}
	}

	[Fact]
	public void AnEnchantWithTheChosenPotionTakesIt()
	{
		StringWriter output = new StringWriter();
		GameHost host = Steps.BootToScreen(output, "GoShop", "mobblo-veteran.json");
		try
		{
			// the potion (goods 30, item 10301) from the shop's third tab
			host.Run("tap \"UI Root/PanelWindow/Tab3\"");
			host.Run("tap \"UI Root/PanelView/Grid/ShopItem:00037:30/SpriteBg/Button230\"");
			host.Run("tap \"UI Root/PanelAlert2/Bg/Sprite/ButtonYes\"");
			host.Run("wait 3");
			host.Run("send \"UI Root\" GoBack");
			host.Run("wait 5");
			Steps.Go(host, "GoTeam");
			host.Run("tap \"UI Root/PanelView/Grid/007:Item:1\"");
			host.Run("send \"UI Root\" OpenEnchant");
			host.Run("send \"UI Root\" OpenEnchantItem");
			host.Run("tap \"UI Root/PanelEnch/PanelEnchItem/Sprite/Bg/Item:1\"");
			host.Run("send \"UI Root\" UseEnchantItem");
			output.GetStringBuilder().Clear();
			host.Run("tree \"UI Root/PanelEnch/PanelBg/HeroBg/EnchItem\"");
			Assert.Contains("SelItem [ico_Sucup]", output.ToString());

			// the enchant with a material hero spends it
			host.Run("tap \"UI Root/PanelEnch/PanelView/Grid/006:Item:4\"");
			host.Run("send \"UI Root\" EnchantHero");
			host.Run("wait 6");
			host.Run("send \"UI Root\" CloseEnchantResult");
			host.Run("send \"UI Root\" OpenEnchantItem");
			output.GetStringBuilder().Clear();
			host.Run("tree \"UI Root/PanelEnch/PanelEnchItem/Sprite/Bg/Item:1/Img\"");
			Assert.Contains("Label \"x0\"", output.ToString());
		}
		finally
		{
			host.Stop();
			Game.settingsPath = null;
		}
	}

	[Fact]
	public void SellingAHeroRemovesItFromTheGridAndAddsItsGold()
	{
		StringWriter output = new StringWriter();
		GameHost host = Steps.BootToScreen(output, "GoTeam", "mobblo-veteran.json");
		try
		{
			host.Run("tap \"UI Root/PanelView/Grid/002:Item:6\"");
			host.Run("send \"UI Root\" ConfirmSellHero");
			host.Run("tap \"UI Root/PanelAlert/Bg/Sprite/ButtonYes\"");
			host.Run("wait 2");
			output.GetStringBuilder().Clear();
			host.Run("tree \"UI Root/PanelAlert\"");
			Assert.Contains("1600ゴールドを獲得しました。", output.ToString());
			output.GetStringBuilder().Clear();
			host.Run("tree \"UI Root/PanelTopUI/TopUI/Gold\"");
			Assert.Contains("Label \"151,600\"", output.ToString());
			output.GetStringBuilder().Clear();
			host.Run("tree \"UI Root/PanelView/Grid\"");
			Assert.DoesNotContain(":Item:6", output.ToString());
			Assert.Contains(":Item:5", output.ToString());
		}
		finally
		{
			host.Stop();
			Game.settingsPath = null;
		}
	}

	[Fact]
	public void ARandomLevelUpRaisesTheHerosLevelForDiamonds()
	{
		StringWriter output = new StringWriter();
		GameHost host = Steps.BootToScreen(output, "GoTeam", "mobblo-veteran.json");
		try
		{
			host.Run("tap \"UI Root/PanelView/Grid/007:Item:1\"");
			host.Run("send \"UI Root\" RandomLevelUpConfirm");
			host.Run("tap \"UI Root/PanelAlert/Bg/Sprite/ButtonYes\"");
			host.Run("wait 3");

			// Lv1 rises by 1..9 for 5 diamonds
			output.GetStringBuilder().Clear();
			host.Run("tree \"UI Root/PanelRandom\"");
			host.Run("tree \"UI Root/PanelEnchResult/Bg/Result/HeroBg\"");
			host.Run("tree \"UI Root/PanelTopUI/TopUI/Diamond\"");
			string sTree = output.ToString();
			Match up = Regex.Match(sTree, "Label \"Level UP \\+([1-9])\"");
			Assert.True(up.Success, sTree);
			Assert.Contains("Nm \"[f7a60a]Lv" + (1 + int.Parse(up.Groups[1].Value)) + "[-] Knight\"", sTree);
			Assert.Contains("Label \"95\"", sTree);

			// up again while at level 4 or below: above it, the hero's detail shows its exp in percent, at the new level's start
			for (int i = 0; i < 4 && CGameProxy.Instance.HeroList.Find(h => h.HeroNo == 1).Level <= 4; i++)
			{
				host.Run("send \"UI Root\" RandomLevelUpConfirm");
				host.Run("tap \"UI Root/PanelAlert/Bg/Sprite/ButtonYes\"");
				host.Run("wait 3");
			}
			host.Run("send \"UI Root\" OpenHeroDetailInfo");
			output.GetStringBuilder().Clear();
			host.Run("tree \"UI Root/PanelInfo/Bg/Progress Bar\"");
			Assert.Contains("Label \"0%\"", output.ToString());
		}
		finally
		{
			host.Stop();
			Game.settingsPath = null;
		}
	}

	[Fact]
	public void AComposeOfTwoGrownHeroesMakesANewHeroAndItsCancelGivesThemBack()
	{
		StringWriter output = new StringWriter();
		GameHost host = Steps.BootToScreen(output, "GoTeam", "mobblo-veteran.json");
		try
		{
			// the Mage (7) and the Archer (8), Lv30 and ★5, first by grade
			host.Run("tap \"UI Root/PanelView/Grid/000:Item:7\"");
			host.Run("send \"UI Root\" OpenCompose");
			host.Run("tap \"UI Root/PanelComp/PanelView/Grid/001:Item:8\"");
			host.Run("send \"UI Root\" ConfirmComposeHero");
			host.Run("tap \"UI Root/PanelAlert/Bg/Sprite/ButtonYes\"");
			host.Run("wait 3");
			output.GetStringBuilder().Clear();
			host.Run("tree \"UI Root/PanelCompResult/Bg/Result\"");
			Assert.Matches("Nm \"\\[f7a60a\\]Lv1\\[-\\] (Dragon|Priest)\"", output.ToString());
			Assert.Contains("Label \"x30\"", output.ToString());

			// the cancel, for 30 diamonds, brings back the compose panel with the Mage
			host.Run("send \"UI Root\" ConfirmCancelComposedHero");
			host.Run("tap \"UI Root/PanelAlert/Bg/Sprite/ButtonYes\"");
			host.Run("wait 2");
			output.GetStringBuilder().Clear();
			host.Run("tree \"UI Root/PanelComp/PanelBg/HeroBg/CompHero\"");
			host.Run("tree \"UI Root/PanelTopUI/TopUI/Diamond\"");
			Assert.Contains("Charc [001_mage]\n    Lv \"Lv30\"", output.ToString().Replace("\r", ""));
			Assert.Contains("Label \"70\"", output.ToString());

			// back on the team screen: the Archer (8) too, and no new hero
			host.Run("send \"UI Root\" CloseCompose");
			host.Run("send \"UI Root\" ClosePopup");
			host.Run("wait 1");
			output.GetStringBuilder().Clear();
			host.Run("tree \"UI Root/PanelView/Grid\"");
			Assert.Contains(":Item:8", output.ToString());
			Assert.DoesNotContain(":Item:9", output.ToString());
		}
		finally
		{
			host.Stop();
			Game.settingsPath = null;
		}
	}
}
