using System.IO;
using MobbloGameLib;
using Xunit;

// the seed's veteran (six heroes, the enchant and compose tutorials done, 150,000 gold) on the team screen
public class GrowthTests
{
	[Fact]
	public void AnEnchantRaisesTheHerosStarsAndTakesTheMaterialAndTheGold()
	{
		StringWriter output = new StringWriter();
		GameHost host = Steps.BootToScreen(output, "GoTeam", "mobblo-veteran.json");
		try
		{
			host.Run("tap \"UI Root/PanelView/Grid/000:Item:1\"");
			host.Run("send \"UI Root\" OpenEnchant");
			host.Run("tap \"UI Root/PanelEnch/PanelView/Grid/004:Item:4\"");
			host.Run("send \"UI Root\" EnchantHero");
			host.Run("wait 6");
			output.GetStringBuilder().Clear();
			host.Run("tree \"UI Root/PanelEnchResult/Bg/Result/HeroBg\"");
			Assert.Contains("S1 [ico_star]", output.ToString());
			Assert.Contains("S2 [ico_star_bg]", output.ToString());

			// 2,000 gold for one material, which leaves the grid; the hero's cell shows its star
			host.Run("send \"UI Root\" CloseEnchantResult");
			host.Run("send \"UI Root\" CloseEnchant");
			host.Run("send \"UI Root\" ClosePopup");
			host.Run("wait 1");
			output.GetStringBuilder().Clear();
			host.Run("tree \"UI Root/PanelTopUI/TopUI/Gold\"");
			Assert.Contains("Label \"148,000\"", output.ToString());
			output.GetStringBuilder().Clear();
			host.Run("tree \"UI Root/PanelView/Grid\"");
			string sTree = output.ToString();
			Assert.DoesNotContain(":Item:4", sTree);
			Assert.Contains("000:Item:1\n    Charc [001_knight]\n      Lv \"Lv1\"\n      Num1 [team_adventure]\n      S1 [ico_star]", sTree.Replace("\r", ""));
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
			host.Run("tap \"UI Root/PanelView/Grid/005:Item:6\"");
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
}
