using System.IO;
using Xunit;

public class ChatTests
{
	private const string kMain = "UI Root Main(Clone)";
	private const string kArea = "UI Root Area(Clone)";

	[Fact]
	public void EnteringAWorldChannelShowsTheChannelMessage()
	{
		StringWriter output = new StringWriter();
		GameHost host = Steps.BootToMain(output);
		try
		{
			Steps.Go(host, "GoDungeon");
			host.Run("send \"" + kArea + "\" OpenChat");
			host.Run("send \"" + kArea + "\" OpenChannel");
			host.Run("type \"" + kArea + "/PanelChat/PanelChannel/Bg/Sprite/Input\" 7");
			host.Run("send \"" + kArea + "\" ChangeChannel");
			host.Run("wait 1");
			host.Run("tree \"" + kArea + "/PanelChat\"");

			Assert.Contains("Ch.7に入場しました。", output.ToString());
			Assert.Contains("Label \"Ch.7\"", output.ToString());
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
	public void MainChangesTheWorldChannel()
	{
		StringWriter output = new StringWriter();
		GameHost host = Steps.BootToMain(output);
		try
		{
			host.Run("send \"" + kMain + "\" OpenChat");
			host.Run("send \"" + kMain + "\" OpenChannel");
			host.Run("type \"" + kMain + "/PanelChat/PanelChannel/Bg/Sprite/Input\" 9");
			host.Run("send \"" + kMain + "\" ChangeChannel");
			host.Run("wait 1");
			host.Run("tree \"" + kMain + "/PanelChat\"");
			Assert.Contains("Ch.9に入場しました。", output.ToString());
			Assert.Contains("Label \"Ch.9\"", output.ToString());
		}
		finally
		{
			host.Stop();
		}
	}
}
