using System.IO;
using UnityEngine;
using Xunit;

public class BootTests
{
	// the boot up to the nickname panel of an account the server does not know yet
	private static GameHost BootNewAccount(StringWriter output)
	{
		GameHost host = new GameHost(output);
		host.Boot();
		host.Run("wait 5");
		return host;
	}

	[Fact]
	public void AFirstStartTakesANicknameAndReachesMainWithTheServersValues()
	{
		StringWriter output = new StringWriter();
		GameHost host = BootNewAccount(output);
		try
		{
			host.Run("tree \"UI Root/PanelNickname\"");
			Assert.DoesNotContain("no such object", output.ToString());

			Steps.EnterNickname(host, "Hiro");
			Steps.TapTitle(host);

			Assert.Equal("main", Application.loadedLevelName);
			host.Run("tree \"UI Root Main(Clone)/PanelWindow\"");
			string sTree = output.ToString();
			Assert.Contains("Nickname \"Hiro\"", sTree);
			Assert.Contains("Label \"5,000\"", sTree);
			Assert.Contains("Nm \"Knight\"", sTree);

			// the running server knows the account now: no nickname step
			output.GetStringBuilder().Clear();
			host.Boot();
			host.Run("wait 5");
			host.Run("tree \"UI Root/PanelNickname\"");
			Assert.Contains("no such object: UI Root/PanelNickname", output.ToString());
		}
		finally
		{
			host.Stop();
		}
	}

	[Fact]
	public void TheLobbysDungeonButtonShowsTheAreaMap()
	{
		StringWriter output = new StringWriter();
		GameHost host = BootNewAccount(output);
		try
		{
			Steps.EnterNickname(host, "Hiro");
			Steps.TapTitle(host);

			Steps.Go(host, "GoDungeon");
			host.Run("tree \"UI Root Area(Clone)/PanelWorld\"");

			Assert.Contains("Sprite [worldmap]", output.ToString());
			Assert.DoesNotContain("no such object: UI Root Main(Clone)", output.ToString());
		}
		finally
		{
			host.Stop();
		}
	}

	[Fact]
	public void ANicknameOfOneCharacterIsRefusedWithTheGamesMessage()
	{
		StringWriter output = new StringWriter();
		GameHost host = BootNewAccount(output);
		try
		{
			Steps.EnterNickname(host, "a");
			host.Run("tree \"UI Root/PanelNickname\"");

			Assert.Contains("ErrMsg \"名前は2～14文字で設定してください\"", output.ToString());
			Assert.Equal("Intro", Application.loadedLevelName);
		}
		finally
		{
			host.Stop();
		}
	}

	[Fact]
	public void AServerErrorAnswerReachesTheGamesAlert()
	{
		StringWriter output = new StringWriter();
		GameHost host = BootNewAccount(output);
		try
		{
			Steps.EnterNickname(host, "Hiro");
			// an account in no guild asks for a guild battle: the server answers an error code
			CGameProxy.Instance.StartGuildBtl(77);
			host.Run("wait 1");
			host.Run("tree \"UI Root/PanelAlert\"");

			Assert.Contains("予期しないエラーが発生しました。", output.ToString());
		}
		finally
		{
			host.Stop();
		}
	}
}
