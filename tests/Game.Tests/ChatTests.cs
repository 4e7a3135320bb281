using System;
using System.IO;
using Xunit;

public class ChatTests
{
	private const string kMain = "UI Root Main(Clone)";
	private const string kArea = "UI Root Area(Clone)";

	// a world channel other than the chat's (the start enters one at random)
	private static string OtherChannel()
	{
		return (ChatManager.instance.worldChannel.worldChannelNo % WorldChatChannel.MAX_CHANNEL_NO + 1).ToString();
	}

	[Fact]
	public void MainAndTheAreaMapEnterAnotherWorldChannel()
	{
		StringWriter output = new StringWriter();
		GameHost host = Steps.BootToMain(output);
		try
		{
			foreach (string sRoot in new[] { kMain, kArea })
			{
				if (sRoot == kArea)
					Steps.Go(host, "GoDungeon");
				string sCh = OtherChannel();
				// the chat waits for OpenChat
				output.GetStringBuilder().Clear();
				host.Run("tree \"" + sRoot + "\"");
				Assert.DoesNotMatch(@"\bPanelChat\b", output.ToString());
				host.Run("send \"" + sRoot + "\" OpenChat");
				host.Run("send \"" + sRoot + "\" OpenChannel");
				host.Run("type \"" + sRoot + "/PanelChat/PanelChannel/Bg/Sprite/Input\" " + sCh);
				host.Run("send \"" + sRoot + "\" ChangeChannel");
				host.Run("wait 1");
				output.GetStringBuilder().Clear();
				host.Run("tree \"" + sRoot + "/PanelChat\"");
				Assert.Contains("Ch." + sCh + "に入場しました。", output.ToString());
				Assert.Contains("Label \"Ch." + sCh + "\"", output.ToString());
			}
		}
		finally
		{
			host.Stop();
		}
	}

	[Fact]
	public void AMessageWithAForbiddenWordAppearsMasked()
	{
		StringWriter output = new StringWriter();
		GameHost host = Steps.BootToMain(output);
		try
		{
			host.Run("send \"" + kMain + "\" OpenChat");
			host.Run("type \"" + kMain + "/PanelChat/Chat Window1/Chat Input\" おまえはバカだ");
			host.Run("send \"" + kMain + "/PanelChat/Chat Window1/Chat Input\" OnSubmit");
			host.Run("wait 1");
			host.Run("tree \"" + kMain + "/PanelChat/Chat Window1\"");

			Assert.Contains("Hiro : おまえは**だ", output.ToString());
			Assert.DoesNotContain("バカ", output.ToString());
		}
		finally
		{
			host.Stop();
		}
	}

	[Fact]
	public void AGuildMessageShowsInTheGuildWindow()
	{
		StringWriter output = new StringWriter();
		GameHost host = Steps.BootToScreen(output, "OpenGuildMessage", "mobblo-veteran.json");
		try
		{
			// the master sends from the guild screen's chat: its guild window (opened anew) and main's show it
			Steps.FoundGuild(host);
			host.Run("tree \"UI Root\"");
			Assert.DoesNotMatch(@"\bPanelChat\b", output.ToString());
			host.Run("send \"UI Root\" OpenChat");
			host.Run("wait 1");
			host.Run("type \"UI Root/PanelChat/Chat Window2/Chat Input\" 団員のみなさん");
			host.Run("send \"UI Root/PanelChat/Chat Window2/Chat Input\" OnSubmit");
			host.Run("wait 1");
			host.Run("send \"UI Root\" CloseChat");
			host.Run("send \"UI Root\" OpenChat");
			host.Run("tree \"UI Root/PanelChat/Chat Window2\"");
			Assert.Contains("Hiro : 団員のみなさん", output.ToString());
			output.GetStringBuilder().Clear();
			host.Run("send \"UI Root\" CloseChat");
			host.Run("send \"UI Root\" GoBack");
			host.Run("wait 5");
			host.Run("send \"" + kMain + "\" OpenChat");
			host.Run("wait 1");
			host.Run("tree \"" + kMain + "/PanelChat/Chat Window2\"");
			Assert.Contains("Hiro : 団員のみなさん", output.ToString());
		}
		finally
		{
			host.Stop();
			MobbloGameLib.Game.settingsPath = null;
		}
	}

	[Fact]
	public void TheTeamScreenHoldsNoChatAtTheMessagePoll()
	{
		StringWriter output = new StringWriter();
		StringWriter log = new StringWriter();
		TextWriter stderr = Console.Error;
		GameHost host = Steps.BootToScreen(output, "GoTeam");
		try
		{
			// the poll 300 s after the start, its message 10 s later (Debug.LogException writes to stderr)
			Console.SetError(log);
			host.Run("wait 300");
			Assert.DoesNotContain("Exception", log.ToString());
			host.Run("tree \"UI Root\"");
			Assert.DoesNotContain("PanelChat", output.ToString());
		}
		finally
		{
			Console.SetError(stderr);
			host.Stop();
		}
	}
}
