using System.IO;
using Xunit;

// the engine stand-in is one player per process: tests run one at a time
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class PlayerTests
{
	[Fact]
	public void TheIntroRunsItsBootAndAnswersCommands()
	{
		StringWriter output = new StringWriter();
		GameHost host = new GameHost(output);
		host.Boot();
		host.Run("wait 2");

		// Start1 shows the title after its wait; Update animates the loading label
		host.Run("tree \"UI Root\"");
		Assert.Contains("Sprite1", output.ToString());
		Assert.Contains("Label \"しばらくお待ちください", output.ToString());

		// a message to a handler, as inspector wiring and plugins send it
		host.Run("send GameController ShowAllStars");
		host.Run("tree \"UI Root/Camera/Anchor/Panel/Sprite\"");
		Assert.Contains("Sprite2", output.ToString());

		host.Run("jump");
		Assert.Contains("unknown command: jump", output.ToString());
		host.Run("tap \"UI Root/NoSuchButton\"");
		Assert.Contains("no such object: UI Root/NoSuchButton", output.ToString());

		host.Run("quit");
		Assert.True(host.quit);
	}
}
