using System.IO;
using MobbloGameLib;

// the steps the tests share: a boot up to the main screen, the shipped Mobblo users, the lobby's screens
public static class Steps
{
	public const string kMain = "UI Root Main(Clone)";

	// the path of the shipped settings file sFile beside the default one (null: the default user)
	public static string ShippedSettings(string sFile)
	{
		Game.settingsPath = null;
		if (sFile == null)
			return null;
		return Path.Combine(Path.GetDirectoryName(Game.settingsPath), sFile);
	}

	// a new account of the Mobblo user of the shipped file sSettingsFile (null: the default one) up to the main screen
	public static GameHost BootToMain(StringWriter output, string sSettingsFile = null)
	{
		Game.settingsPath = ShippedSettings(sSettingsFile);
		GameHost host = new GameHost(output);
		host.Boot();
		SignIn(host);
		return host;
	}

	// BootToMain, then the screen the lobby's method sGo goes to
	public static GameHost BootToScreen(StringWriter output, string sGo, string sSettingsFile = null)
	{
		GameHost host = BootToMain(output, sSettingsFile);
		Go(host, sGo);
		return host;
	}

	// on a booted host: the nickname of a new account, then the title's tap and nWait seconds (10: up to main)
	public static void SignIn(GameHost host, string sNickname = "Hiro", int nWait = 10)
	{
		host.Run("wait 5");
		EnterNickname(host, sNickname);
		TapTitle(host, nWait);
	}

	// the nickname panel's name, registered
	public static void EnterNickname(GameHost host, string sNickname = "Hiro")
	{
		host.Run("type \"UI Root/PanelNickname/Input\" " + sNickname);
		host.Run("send GameController RegistAccount");
		host.Run("wait 5");
	}

	// the title's tap, then nWait seconds
	public static void TapTitle(GameHost host, int nWait = 10)
	{
		host.Run("tap \"UI Root/Camera/Anchor/Panel/BG\"");
		host.Run("wait " + nWait);
	}

	// a new start of an account the server knows, up to main
	public static void RestartToMain(GameHost host)
	{
		host.Boot();
		host.Run("wait 5");
		TapTitle(host);
	}

	// the lobby's method sGo, then nWait seconds
	public static void Go(GameHost host, string sGo, int nWait = 5)
	{
		host.Run("send \"" + kMain + "\" " + sGo);
		host.Run("wait " + nWait);
	}

	// on the guild screen: founds 虹の応援団 with the seventh emblem
	public static void FoundGuild(GameHost host)
	{
		host.Run("tap \"UI Root/PanelGuild/Panel1/ButtonMake\"");
		host.Run("type \"UI Root/PanelMkGuild/Bg/Sprite/MkGuild/InputGNm\" 虹の応援団");
		host.Run("type \"UI Root/PanelMkGuild/Bg/Sprite/MkGuild/InputIntro\" みんなで楽しく");
		host.Run("tap \"UI Root/PanelMkGuild/Bg/Sprite/MkGuild/EmbBg\"");
		host.Run("tap \"UI Root/PanelMkGuild/Bg/Sprite/EmblemPopup/Scroll View/Grid/EMB:07\"");
		host.Run("tap \"UI Root/PanelMkGuild/Bg/Sprite/EmblemPopup/ButtonOk\"");
		host.Run("tap \"UI Root/PanelMkGuild/Bg/Sprite/MkGuild/ButtonMake\"");
		host.Run("wait 5");
	}
}
