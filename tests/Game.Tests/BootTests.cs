using System.IO;
using System.Net;
using System.Net.Sockets;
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
			host.Run("tree \"UI Root Main(Clone)\"");
			string sTree = output.ToString();
			Assert.DoesNotContain("PanelIndicator2", sTree);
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
	public void NicknamesOfOneOrTwentyLettersAreRefusedWithTheGamesMessageAndMainChangesToAnother()
	{
		StringWriter output = new StringWriter();
		GameHost host = BootNewAccount(output);
		try
		{
			Steps.EnterNickname(host, "a");
			host.Run("tree \"UI Root/PanelNickname\"");

			Assert.Contains("ErrMsg \"名前は2～14文字で設定してください\"", output.ToString());
			Assert.Equal("Intro", Application.loadedLevelName);

			// on main, the server refuses a name of 20 letters; Kenji changes it
			Steps.EnterNickname(host);
			Steps.TapTitle(host);
			host.Run("type \"" + Steps.kMain + "/PanelNickname/Input\" abcdefghijklmnopqrst");
			host.Run("send \"" + Steps.kMain + "\" ChangeNickname");
			host.Run("wait 2");
			output.GetStringBuilder().Clear();
			host.Run("tree \"" + Steps.kMain + "/PanelNickname/ErrMsg\"");
			Assert.Contains("ErrMsg \"名前は2～14文字で設定してください\"", output.ToString());
			host.Run("type \"" + Steps.kMain + "/PanelNickname/Input\" Kenji");
			host.Run("send \"" + Steps.kMain + "\" ChangeNickname");
			host.Run("wait 2");
			host.Run("tree \"" + Steps.kMain + "/PanelWindow/Account/Nickname\"");
			Assert.Contains("Nickname \"Kenji\"", output.ToString());
			// a name with an ampersand reaches the server whole
			host.Run("type \"" + Steps.kMain + "/PanelNickname/Input\" Ken&Ji");
			host.Run("send \"" + Steps.kMain + "\" ChangeNickname");
			host.Run("wait 2");
			host.Run("tree \"" + Steps.kMain + "/PanelWindow/Account/Nickname\"");
			Assert.Contains("Nickname \"Ken&Ji\"", output.ToString());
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

	[Fact]
	public void TheNetworkAlertsRetrySendsTheRequestThatFailedNotOneThatCameThrough()
	{
		StringWriter output = new StringWriter();
		GameHost host = Steps.BootToMain(output);
		string sServer = CDefine.SERVER_URL;
		try
		{
			// the PVP panel asks for its info while this machine's server is out of reach, main's post check once it is back
			TcpListener closed = new TcpListener(IPAddress.Loopback, 0);
			closed.Start();
			CDefine.SERVER_URL = "http://127.0.0.1:" + ((IPEndPoint)closed.LocalEndpoint).Port + "/";
			closed.Stop();
			host.Run("send \"" + Steps.kMain + "\" OpenAreaPvp");
			CDefine.SERVER_URL = sServer;
			CGameProxy.Instance.GetNewPost();
			host.Run("wait 2");
			host.Run("tap \"" + Steps.kMain + "/PanelAlert/Bg/Sprite/ButtonYes\"");
			host.Run("wait 2");
			host.Run("tree \"" + Steps.kMain + "\"");

			// the retry asks for the PVP info again: it shows, and the panel waits no more
			string sTree = output.ToString();
			Assert.Contains("Score \"1,000点\"", sTree);
			Assert.DoesNotContain("PanelIndicator2", sTree);
		}
		finally
		{
			CDefine.SERVER_URL = sServer;
			host.Stop();
		}
	}

	[Fact]
	public void TheDaysFirstLoginShowsItsAttendanceAndPostsItsReward()
	{
		StringWriter output = new StringWriter();
		GameHost host = Steps.BootToMain(output);
		try
		{
			host.Run("tree \"UI Root Main(Clone)/PanelAttend/Bg/AttendReward01\"");
			Assert.Contains("SeqNo \"1\"", output.ToString());
			Assert.Contains("Cover", output.ToString());

			Steps.Go(host, "GoPost");
			host.Run("tap \"UI Root/Panel/Tab4\"");
			host.Run("wait 2");
			host.Run("tree \"UI Root/PanelView/Grid4\"");
			Assert.Contains("Msg \"出席報酬 1日目\"", output.ToString());

			// the same day's next login shows no attendance
			output.GetStringBuilder().Clear();
			Steps.RestartToMain(host);
			host.Run("tree \"UI Root Main(Clone)/PanelAttend\"");
			Assert.Contains("no such object", output.ToString());
		}
		finally
		{
			host.Stop();
		}
	}

	[Fact]
	public void TheSettingsAndTheBuffSkillGuideHoldAtTheNextLogin()
	{
		StringWriter output = new StringWriter();
		GameHost host = Steps.BootToMain(output);
		try
		{
			// one tap on each pair's other toggle: the sound off and on again, the BGM off
			Steps.Go(host, "OpenSettings", 1);
			foreach (string sToggle in new[] { "SND/ToggleOff", "SND/ToggleOn", "BGM/ToggleOff" })
			{
				host.Run("tap \"" + Steps.kMain + "/PanelSettings/Bg/Sprite/" + sToggle + "\"");
				host.Run("wait 1");
			}
			// the buff skills' guide, to its end
			Steps.Go(host, "OpenActiveSkill", 3);
			for (int i = 0; i < 4; i++)
			{
				host.Run("tap \"" + Steps.kMain + "/PanelTutoGirl/Text/Button\"");
				host.Run("wait 3");
			}

			Steps.RestartToMain(host);
			Assert.Equal("N", CGameProxy.Instance.BGM);
			Assert.Equal("Y", CGameProxy.Instance.SOUND);
			Steps.Go(host, "OpenSettings", 1);
			host.Run("tap \"" + Steps.kMain + "/PanelSettings/Bg/Sprite/BGM/ToggleOn\"");
			host.Run("wait 1");
			Assert.Equal("Y", CGameProxy.Instance.BGM);
			Steps.Go(host, "OpenActiveSkill", 3);
			output.GetStringBuilder().Clear();
			host.Run("tree \"" + Steps.kMain + "/PanelTutoGirl\"");
			Assert.DoesNotContain("バフスキル", output.ToString());
		}
		finally
		{
			host.Stop();
		}
	}

	[Fact]
	public void ABuffSkillsUpgradeRaisesItsLevelForADiamond()
	{
		StringWriter output = new StringWriter();
		GameHost host = Steps.BootToMain(output);
		try
		{
			Steps.Go(host, "OpenActiveSkill", 3);
			host.Run("tap \"" + Steps.kMain + "/PanelPlayerSkill/BgSprite/PanelView/Grid/ActiveItem:00/UpgradeButton\"");
			host.Run("tap \"" + Steps.kMain + "/PanelAlert/Bg/Sprite/ButtonYes\"");
			host.Run("wait 3");
			output.GetStringBuilder().Clear();
			host.Run("tree \"" + Steps.kMain + "/PanelPlayerSkill/BgSprite/PanelView/Grid/ActiveItem:00\"");
			host.Run("tree \"" + Steps.kMain + "/PanelWindow/TopUI/Diamond\"");
			Assert.Contains("TitleLabel \"Lv2 Heal\"", output.ToString());
			Assert.Contains("Label \"49\"", output.ToString());
		}
		finally
		{
			host.Stop();
		}
	}

	[Fact]
	public void ATreasureKeyOpensItsBox()
	{
		StringWriter output = new StringWriter();
		GameHost host = Steps.BootToMain(output, "mobblo-veteran.json");
		try
		{
			Steps.Go(host, "OpenFreeBattle", 2);
			host.Run("tap \"" + Steps.kMain + "/PanelField/Bg/MainSprite/SubBG3/Key/Gold:10101\"");
			host.Run("wait 3");
			output.GetStringBuilder().Clear();
			host.Run("tree \"" + Steps.kMain + "/PanelBoxReward/Bg\"");
			Assert.Contains("Label \"ダイヤ 5\"", output.ToString());
			Assert.Contains("Text \"ゴールドキー\"", output.ToString());
			Assert.Contains("Cnt \"0\"", output.ToString());
		}
		finally
		{
			host.Stop();
		}
	}

	[Fact]
	public void TheServersMessageReachesTheWorldChat()
	{
		StringWriter output = new StringWriter();
		GameHost host = Steps.BootToMain(output);
		try
		{
			// polled 300 s after the start, shown 10 s later: the chat closed, in its toast; then in the chat, opened, at its next turn
			host.Run("wait 320");
			output.GetStringBuilder().Clear();
			host.Run("tree \"" + Steps.kMain + "/PanelChatMessage/Message\"");
			Assert.Contains("フリフオールスターズへようこそ！", output.ToString());
			output.GetStringBuilder().Clear();
			host.Run("send \"" + Steps.kMain + "\" OpenChat");
			host.Run("wait 10");
			host.Run("tree \"" + Steps.kMain + "/PanelChat/Chat Window1/Chat Area\"");
			Assert.Contains("フリフオールスターズへようこそ！", output.ToString());
		}
		finally
		{
			host.Stop();
		}
	}

	// a guide's steps on the screen sRoot, 3 s each: g the girl's button, b the pointed button, - none
	private static void Guide(GameHost host, string sRoot, string sSteps)
	{
		foreach (char ch in sSteps)
		{
			if (ch != '-')
				host.Run("tap \"" + sRoot + (ch == 'g' ? "/PanelTutoGirl/Text/Button\"" : "/PanelTutorial/Button\""));
			host.Run("wait 3");
		}
	}

	[Fact]
	public void TheLobbysGuidedSwapIsNotGuidedAgain()
	{
		StringWriter output = new StringWriter();
		GameHost host = Steps.BootToMain(output);
		try
		{
			// main's two steps, then the team screen's to the swap and back
			Guide(host, Steps.kMain, "gb");
			Guide(host, "UI Root", "-gbbbggb");
			Steps.RestartToMain(host);
			output.GetStringBuilder().Clear();
			host.Run("tree \"" + Steps.kMain + "/PanelTutoGirl\"");
			Assert.DoesNotContain("ロビー", output.ToString());
			Assert.Contains("スタート", output.ToString());
			// the next guide's first step points at nothing
			output.GetStringBuilder().Clear();
			host.Run("tree \"" + Steps.kMain + "/PanelTutorial\"");
			Assert.DoesNotContain("Button", output.ToString());
		}
		finally
		{
			host.Stop();
		}
	}

	[Fact]
	public void TheDungeonGuideGoesOnByItsButtonsIntoTheFirstDungeon()
	{
		StringWriter output = new StringWriter();
		GameHost host = Steps.BootToMain(output);
		try
		{
			Guide(host, Steps.kMain, "gb");
			Guide(host, "UI Root", "-gbbbggb");
			// main's start guide opens the area map, whose guide points at the first dungeon, then at its entry
			Guide(host, Steps.kMain, "gbb-");
			Guide(host, "UI Root Area(Clone)", "ggbb");
			host.Run("wait 5");
			Assert.Equal("a01_01", Application.loadedLevelName);
		}
		finally
		{
			host.Stop();
		}
	}

	[Fact]
	public void TheSlideMenusButtonSlidesItOutAndBack()
	{
		StringWriter output = new StringWriter();
		GameHost host = Steps.BootToMain(output);
		try
		{
			host.Run("tap \"" + Steps.kMain + "/SMenu/Sprite/Button\"");
			host.Run("wait 1");
			host.Run("tree \"" + Steps.kMain + "/SMenu/Sprite/Button\"");
			host.Run("tap \"" + Steps.kMain + "/SMenu/Sprite/Button\"");
			host.Run("wait 1");
			host.Run("tree \"" + Steps.kMain + "/SMenu/Sprite/Button\"");
			Assert.Contains("Button [BtnSub02]\nButton [BtnSub01]", output.ToString().Replace("\r", ""));
		}
		finally
		{
			host.Stop();
		}
	}

	[Fact]
	public void ThePanelsHelpButtonOpensItsHelpPage()
	{
		StringWriter output = new StringWriter();
		GameHost host = Steps.BootToMain(output);
		try
		{
			Steps.Go(host, "OpenActiveSkill", 1);
			host.Run("tap \"" + Steps.kMain + "/PanelPlayerSkill/BgSprite/ButtonHelp:Skill\"");
			host.Run("tree \"" + Steps.kMain + "/PanelHelp\"");
			Assert.Contains("Scn [h_act_bg1]", output.ToString());
		}
		finally
		{
			host.Stop();
		}
	}
}
