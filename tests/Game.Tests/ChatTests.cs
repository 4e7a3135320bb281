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
}
