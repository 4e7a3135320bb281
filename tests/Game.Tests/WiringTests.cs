using System.IO;
using System.Text.RegularExpressions;
using Xunit;

public class WiringTests
{
	[Fact]
	public void ThePostBoxsDiamondTabListsTheDiamondPostAndReceivingItRaisesTheDiamonds()
	{
		StringWriter output = new StringWriter();
		GameHost host = new GameHost(output);
		host.Boot();
		try
		{
			Steps.SignIn(host);
			Steps.Go(host, "GoPost");
			host.Run("tree \"UI Root/PopupWindow/TopUI/Diamond\"");
			int nBefore = Diamonds(output);

			host.Run("tap \"UI Root/Panel/Tab4\"");
			host.Run("wait 2");
			output.GetStringBuilder().Clear();
			host.Run("tree \"UI Root/PanelView/Grid4\"");
			Assert.Contains("000:PostItem:2", output.ToString());

			host.Run("tap \"UI Root/PanelView/Grid4/000:PostItem:2/Button\"");
			host.Run("wait 2");
			host.Run("tree \"UI Root/PopupWindow/TopUI/Diamond\"");
			Assert.Equal(nBefore + 10, Diamonds(output));
		}
		finally
		{
			host.Stop();
		}
	}

	// the diamonds the top bar shows, read from the tree just printed
	private static int Diamonds(StringWriter output)
	{
		string sTree = output.ToString();
		output.GetStringBuilder().Clear();
		Match m = Regex.Match(sTree, "Label \"([0-9,]+)\"");
		Assert.True(m.Success, sTree);
		return int.Parse(m.Groups[1].Value.Replace(",", ""));
	}
}
