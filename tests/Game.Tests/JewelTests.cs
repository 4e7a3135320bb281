/*
 * Drives the jewel screens of a seeded veteran account through GameHost text commands and checks
 * the dumped UI tree. Each test gets to the team screen with BootVeteranToTeam, sends taps,
 * messages and waits, then reads a subtree through Tree. Tree clears the shared StringWriter
 * first, so only that dump is checked. The finally blocks stop the host and set the static
 * Game.settingsPath back to null, so later tests boot with the default settings.
 */
using System.IO;
using System.Text.RegularExpressions;
using MobbloGameLib;
using Xunit;

public class JewelTests
{
	// the seed's veteran (area 1-14 cleared, 250 jewels, five red stones and two green ones) up to the team screen
	private static GameHost BootVeteranToTeam(StringWriter output)
	{
		// BootToScreen points Game.settingsPath at the veteran file and runs the lobby's GoTeam,
		// so the tap and OpenJewel act on the team screen.
		GameHost host = Steps.BootToScreen(output, "GoTeam", "mobblo-veteran.json");
		host.Run("tap \"UI Root/PanelView/Grid/007:Item:1\"");
		host.Run("send \"UI Root\" OpenJewel");
		return host;
	}

	private static string Tree(GameHost host, StringWriter output, string sPath)
	{
		// Clearing first leaves only this dump in the writer, and removing "\r" lets the callers'
		// patterns rely on "\n" line ends alone.
		output.GetStringBuilder().Clear();
		host.Run("tree \"" + sPath + "\"");
		return output.ToString().Replace("\r", "");
	}

	[Fact]
	public void MakingAStoneShowsTheNewStoneAndTakesTheJewels()
	{
		StringWriter output = new StringWriter();
		GameHost host = BootVeteranToTeam(output);
		try
		{
			host.Run("send \"UI Root\" OpenMakeStone");
			// The counter reads the seed's 250 jewels against the 100 that one stone costs.
			Assert.Contains("Cnt \"(250 / 100)\"", Tree(host, output, "UI Root/PanelJwlComp/PanelBg/JewelBg/Jwl00"));
			host.Run("tap \"UI Root/PanelJwlComp/PanelBg/JewelBg/Jwl00\"");
			host.Run("wait 3");

			// 100 jewels gone; the arrow points at the stone made, of the first grade, one more of it
			string sTree = Tree(host, output, "UI Root/PanelJwlComp/PanelBg/JewelBg");
			Assert.Contains("Cnt \"(150 / 100)\"", sTree);
			// The captured digit names the made stone's kind, and the trailing 1 in Arr00X1 is the
			// first grade.
			Match made = Regex.Match(sTree, "Arr00(\\d)1");
			Assert.True(made.Success, sTree);
			// This maps the kind to how many the seed held before. For example, Arr0011 gives kind
			// "1", so sBefore is "5" and the stone's label must read "(6 / 5)"; a kind of 2
			// expects "(3 / 5)".
			string sBefore = made.Groups[1].Value == "1" ? "5" : made.Groups[1].Value == "2" ? "2" : "0";
			string sCnt = Tree(host, output, "UI Root/PanelJwlComp/PanelBg/JewelBg/Jwl" + made.Groups[1].Value + "1/Cnt");
			Assert.Contains("Cnt \"(" + (int.Parse(sBefore) + 1) + " / 5)\"", sCnt);
		}
		finally
		{
			// settingsPath is static and the tests run one at a time, so leaving the veteran path
			// set would change the next test's boot.
			host.Stop();
			Game.settingsPath = null;
		}
	}

	[Fact]
	public void SellingAStoneNamesIt()
	{
		StringWriter output = new StringWriter();
		GameHost host = BootVeteranToTeam(output);
		try
		{
			host.Run("tap \"UI Root/PanelJwl/PanelView/Grid/Jwl11/ButtonSell\"");
			host.Run("wait 2");
			Assert.Contains("売却:レッドジェム Lv1", Tree(host, output, "UI Root/PanelAlert"));
		}
		finally
		{
			host.Stop();
			Game.settingsPath = null;
		}
	}

	[Fact]
	public void EquippingAJewelShowsItOnTheHero()
	{
		StringWriter output = new StringWriter();
		GameHost host = BootVeteranToTeam(output);
		try
		{
			// Before equipping, the second slot shows the blank sprite and the Jwl21 row's J1
			// label reads 2. After equipping, these become jwl_21 and 1.
			Assert.Contains("Jwl [jwl_blank]", Tree(host, output, "UI Root/PanelJwl/PanelBg/HeroBg/J2"));
			Assert.Contains("Label \"2\"", Tree(host, output, "UI Root/PanelJwl/PanelView/Grid/Jwl21/J1"));
			host.Run("tap \"UI Root/PanelJwl/PanelView/Grid/Jwl21/ButtonEquip\"");
			host.Run("wait 2");

			// the green stone sits in the hero's second slot, one left in the list
			Assert.Contains("Jwl [jwl_21]", Tree(host, output, "UI Root/PanelJwl/PanelBg/HeroBg/J2"));
			Assert.Contains("Label \"1\"", Tree(host, output, "UI Root/PanelJwl/PanelView/Grid/Jwl21/J1"));
		}
		finally
		{
			host.Stop();
			Game.settingsPath = null;
		}
	}
}
