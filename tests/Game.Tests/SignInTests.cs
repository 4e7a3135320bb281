/*
 * Checks the boot's sign-in. One test records the Intro's status label over 90 frames and checks
 * the order of two messages. The other boots with a settings file that holds only env_flag and
 * expects the login error alert.
 */
using System.Collections.Generic;
using System.IO;
using MobbloGameLib;
using UnityEngine;
using Xunit;

public class SignInTests
{
	// the Intro's status label, frame by frame, as the boot sets it
	private static List<string> BootLabels(GameHost host, int nFrames)
	{
		List<string> labels = new List<string>();
		for (int i = 0; i < nFrames; i++)
		{
			Engine.Frame();
			// The label is read again after every frame. Empty and repeated texts are skipped, so
			// the list holds each distinct text once, in first-seen order.
			UILabel label = host.Lookup("UI Root/Camera/Anchor/Panel").transform.Find("Label").GetComponent<UILabel>();
			if (!string.IsNullOrEmpty(label.text) && !labels.Contains(label.text))
				labels.Add(label.text);
		}
		return labels;
	}

	[Fact]
	public void TheBootSignsInThroughTheSdk()
	{
		Game.settingsPath = null;
		GameHost host = new GameHost(TextWriter.Null);
		host.Boot();

		List<string> labels = BootLabels(host, 90);

		int nId = labels.IndexOf("Mobblo IDを読み込み中…");
		int nInfo = labels.IndexOf("Mobblo情報を読み込み中…");
		// IndexOf gives -1 for a missing text, so this fails if either label never showed or the
		// second came first.
		Assert.True(nId >= 0 && nInfo > nId, string.Join(" | ", labels));
	}

	[Fact]
	public void WithNoSignedInUserTheLoginErrorAlertOpens()
	{
		// A fresh temp file per run. The finally sets settingsPath back to null so later boots use
		// the default user.
		string sPath = Path.Combine(Path.GetTempPath(), "mobblo-nouser-" + System.Guid.NewGuid() + ".json");
		File.WriteAllText(sPath, "{ \"env_flag\": \"REAL\" }");
		Game.settingsPath = sPath;
		try
		{
			StringWriter output = new StringWriter();
			GameHost host = new GameHost(output);
			host.Boot();
			host.Run("wait 3");
			host.Run("tree \"UI Root/PanelAlert\"");

			Assert.Contains("Mobbloログインに失敗しました。", output.ToString());
			Assert.Contains("Button230", output.ToString());
		}
		finally
		{
			Game.settingsPath = null;
		}
	}
}
