/*
 * Checks that Config.Init loads the shipped settings, and that LoadConfigXml throws
 * InvalidDataException for a temporary Config-Bad.xml whose root element is settings.
 */
using System.IO;
using UnityEngine;
using Xunit;

public class ConfigTests
{
	[Fact]
	public void InitLoadsTheShippedSettings()
	{
		Config.instance.Init();

		Assert.Equal("STUDIO", Config.instance.mode);
		Assert.False(Config.instance.isNativeBuild);
		Assert.Equal(new[] { "バカ", "死ね" }, Config.instance.EnumerateChatForbiddenWords());
	}

	[Fact]
	public void AFileWhoseRootIsNotConfigIsRefused()
	{
		string sRoot = Path.Combine(Path.GetTempPath(), "config-test-" + System.Guid.NewGuid());
		Directory.CreateDirectory(Path.Combine(sRoot, "AllStars/Config"));
		File.WriteAllText(Path.Combine(sRoot, "AllStars/Config/Config-Bad.xml"), "<settings mode=\"X\" />");
		// The old root is put back in finally, so later tests read the shipped files even when the
		// assert fails.
		string sOld = Resources.root;
		Resources.root = sRoot;
		try
		{
			Assert.Throws<InvalidDataException>(() => Config.LoadConfigXml("Config-Bad"));
		}
		finally
		{
			Resources.root = sOld;
		}
	}
}
