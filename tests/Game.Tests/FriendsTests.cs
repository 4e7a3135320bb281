using System.IO;
using Xunit;

public class FriendsTests
{
	private const string kFriends = "UI Root/PanelFriends";

	[Fact]
	public void AFriendIsDeletedByALongPress()
	{
		StringWriter output = new StringWriter();
		GameHost host = Steps.BootToScreen(output, "GoFriends");
		try
		{
			host.Run("send \"" + kFriends + "/Panel3/PanelView/Grid/FriendItem:0000\" OnPress True");
			host.Run("wait 3");
			host.Run("tap \"UI Root/PanelAlert/Bg/Sprite/ButtonYes\"");
			output.GetStringBuilder().Clear();
			host.Run("tree \"UI Root/PanelAlert\"");
			host.Run("tree \"" + kFriends + "/Panel3\"");
			string sTree = output.ToString();
			Assert.Contains("リストから削除しました。", sTree);
			Assert.DoesNotContain("Aki", sTree);
			Assert.Contains("Nicknm \"Lv2 Ren\"", sTree);
		}
		finally
		{
			host.Stop();
		}
	}
}
