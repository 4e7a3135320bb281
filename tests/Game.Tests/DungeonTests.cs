using System.IO;
using UnityEngine;
using Xunit;

public class DungeonTests
{
	// a new account up to the area map, as a user goes there from the lobby
	private static GameHost BootToAreaMap(StringWriter output)
	{
		GameHost host = new GameHost(output);
		host.Boot();
		host.Run("wait 5");
		host.Run("type \"UI Root/PanelNickname/Input\" Hiro");
		host.Run("send GameController RegistAccount");
		host.Run("wait 5");
		host.Run("tap \"UI Root/Camera/Anchor/Panel/BG\"");
		host.Run("wait 10");
		host.Run("send \"UI Root Main(Clone)\" GoDungeon");
		host.Run("wait 5");
		return host;
	}

	[Fact]
	public void TheAreaMapShowsTheSeededAreasAndTheirDungeons()
	{
		StringWriter output = new StringWriter();
		GameHost host = BootToAreaMap(output);
		try
		{
			host.Run("tree \"UI Root Area(Clone)\"");
			string sTree = output.ToString();
			Assert.Contains("Label \"1.Forest\"", sTree);
			Assert.Contains("D01 [blank]", sTree);
			Assert.Contains("D02 [button_lock]", sTree);

			output.GetStringBuilder().Clear();
			host.Run("send \"UI Root Area(Clone)\" GoNextArea");
			host.Run("wait 3");
			host.Run("tree \"UI Root Area(Clone)/Header\"");
			Assert.Contains("Label \"2.Desert\"", output.ToString());
		}
		finally
		{
			host.Stop();
		}
	}

	[Fact]
	public void EnteringADungeonLoadsItsStage()
	{
		StringWriter output = new StringWriter();
		GameHost host = BootToAreaMap(output);
		try
		{
			host.Run("tap \"UI Root Area(Clone)/PanelWindow/DungeonBg/D01\"");
			host.Run("wait 1");
			host.Run("tree \"UI Root Area(Clone)/PanelDgnInfo\"");
			Assert.Contains("DgnName \"Forest 1\"", output.ToString());

			host.Run("send \"UI Root Area(Clone)\" EnterDungeon");
			host.Run("wait 10");

			Assert.Equal("a01_01", Application.loadedLevelName);
			output.GetStringBuilder().Clear();
			host.Run("tree");
			Assert.Contains("Label \"1 - 1\"", output.ToString());
			Assert.Contains("001_slime(Clone)", output.ToString());
		}
		finally
		{
			host.Stop();
		}
	}
}
