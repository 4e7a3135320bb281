/*
 * Checks the chat panel on several screens of a booted game through text commands sent to a host.
 * The commands open the chat, change the world channel, send messages from each tab, and look for
 * masking and for errors at the server poll. Every test reads one shared writer of printed trees
 * and clears it before the part it checks. Each test stops its host in finally, and two of them
 * also undo static state they changed: the console's error writer and the game's settings path.
 */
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
		// For channel numbers from 1 to MAX_CHANNEL_NO, this gives a different channel in the same
		// range. With a maximum of 10, for example, channel 3 gives 4 and channel 10 wraps to 1.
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
				// Main comes first in the array, so the area map is opened only on the second
				// pass, from main.
				if (sRoot == kArea)
					Steps.Go(host, "GoDungeon");
				// This is computed inside the loop, after moving screens, so it differs from the
				// channel the current screen's chat is in.
				string sCh = OtherChannel();
				// the chat waits for OpenChat
				output.GetStringBuilder().Clear();
				host.Run("tree \"" + sRoot + "\"");
				// The word boundaries keep names such as PanelChatMessage from matching, so only a
				// panel named exactly PanelChat fails this check.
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

	// on a chat: the tab sTab's tap, then sText sent from the chat window nWindow
	private static void Send(GameHost host, string sRoot, string sTab, int nWindow, string sText)
	{
		// Each tab types into its own window's input. In the test below, the guild tab uses window
		// 2 and the world tab uses window 1.
		string sInput = sRoot + "/PanelChat/Chat Window" + nWindow + "/Chat Input";
		host.Run("tap \"" + sRoot + "/PanelChat/Chat Top/" + sTab + "\"");
		host.Run("type \"" + sInput + "\" " + sText);
		host.Run("send \"" + sInput + "\" OnSubmit");
		host.Run("wait 1");
	}

	[Fact]
	public void AGuildMemberSendsToTheGuildAndTheWorldWithTheChatTabsOfEachScreen()
	{
		StringWriter output = new StringWriter();
		GameHost host = Steps.BootToScreen(output, "OpenGuildMessage", "mobblo-veteran.json");
		try
		{
			// the master, on the guild home, then main and the area map: one message with each tab
			Steps.FoundGuild(host);
			host.Run("tree \"UI Root\"");
			Assert.DoesNotMatch(@"\bPanelChat\b", output.ToString());
			string[] roots = { "UI Root", kMain, kArea };
			for (int n = 0; n < roots.Length; n++)
			{
				// Pass 1 goes back from the guild home to main and waits 5 s for it to load. Pass
				// 2 goes from main to the area map.
				if (n == 1)
				{
					host.Run("send \"UI Root\" GoBack");
					host.Run("wait 5");
				}
				else if (n == 2)
					Steps.Go(host, "GoDungeon");
				host.Run("send \"" + roots[n] + "\" OpenChat");
				host.Run("wait 1");
				Send(host, roots[n], "ChatGuild", 2, "ギルドへ" + n);
				Send(host, roots[n], "ChatWorld", 1, "せかいへ" + n);
				// opened anew, each window holds its channel's messages
				host.Run("send \"" + roots[n] + "\" CloseChat");
				host.Run("send \"" + roots[n] + "\" OpenChat");
				foreach (string sTab in new[] { "ChatGuild", "ChatWorld" })
				{
					host.Run("tap \"" + roots[n] + "/PanelChat/Chat Top/" + sTab + "\"");
					output.GetStringBuilder().Clear();
					// The guild tab is read in window 2 and the world tab in window 1, matching
					// the windows that Send used for each.
					host.Run("tree \"" + roots[n] + "/PanelChat/Chat Window" + (sTab == "ChatGuild" ? 2 : 1) + "\"");
					Assert.Contains("Hiro : " + (sTab == "ChatGuild" ? "ギルドへ" : "せかいへ") + n, output.ToString());
					Assert.DoesNotContain(sTab == "ChatGuild" ? "せかいへ" : "ギルドへ", output.ToString());
				}
				host.Run("send \"" + roots[n] + "\" CloseChat");
			}
		}
		finally
		{
			host.Stop();
			// This static path is cleared after the host stops, so its value is not left behind
			// for later tests in the same process.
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
			// Console.Error belongs to the whole process, so it is put back even when an assertion
			// fails.
			Console.SetError(stderr);
			host.Stop();
		}
	}
}
