using System.IO;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

public class MercenaryTests
{
	// a new account (friends with Aki and Ren) up to the first dungeon's popup
	private static GameHost BootToDungeonPopup(StringWriter output)
	{
		GameHost host = Steps.BootToScreen(output, "GoDungeon");
		host.Run("tap \"UI Root Area(Clone)/PanelWindow/DungeonBg/D01\"");
		host.Run("wait 1");
		return host;
	}

	[Fact]
	public void TheDungeonPopupListsTheFriendsHeroesAsMercenaries()
	{
		StringWriter output = new StringWriter();
		GameHost host = BootToDungeonPopup(output);
		try
		{
			output.GetStringBuilder().Clear();
			host.Run("tree \"UI Root Area(Clone)/PanelDgnInfo/Bg/Sprite\"");
			string sTree = output.ToString();
			// chosen: Aki's Paladin (level 3, the most exp); listed: Ren's Squire
			Assert.Matches(new Regex("SelHero\\s+Charc \\[001_knight\\]\\s+Lv \"Lv3\""), sTree);
			Assert.Matches(new Regex("M:01\\s+Charc \\[001_knight\\]\\s+Lv \"Lv1\""), sTree);
		}
		finally
		{
			host.Stop();
		}
	}

	[Fact]
	public void TheChosenMercenaryJoinsTheDungeon()
	{
		StringWriter output = new StringWriter();
		GameHost host = BootToDungeonPopup(output);
		try
		{
			host.Run("send \"UI Root Area(Clone)\" EnterDungeon");
			host.Run("wait 10");
			host.Run("send Player StartPlayGameHandler");
			host.Run("wait 2");
			output.GetStringBuilder().Clear();
			host.Run("tree \"UI Root/Panel\"");
			Assert.Matches(new Regex("SummonButton\\r?\\n"), output.ToString());

			// the summon button calls the mercenary in
			host.Run("send \"UI Root\" Summon");
			host.Run("wait 2");
			output.GetStringBuilder().Clear();
			host.Run("tree Summon");
			Assert.Contains("001_knight(Clone)", output.ToString());
			output.GetStringBuilder().Clear();
			host.Run("tree \"UI Root/Panel\"");
			Assert.Contains("SummonButton (disabled)", output.ToString());
		}
		finally
		{
			host.Stop();
		}
	}

	[Fact]
	public void TheAreaMapShowsTheOpenEventDungeon()
	{
		StringWriter output = new StringWriter();
		GameHost host = BootToDungeonPopup(output);
		try
		{
			output.GetStringBuilder().Clear();
			host.Run("tree \"UI Root Area(Clone)/PanelWindow/Event\"");
			Assert.Contains("Label \"Slime Festival\"", output.ToString());
		}
		finally
		{
			host.Stop();
		}
	}
}
