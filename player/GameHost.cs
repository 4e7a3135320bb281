// The start's host: builds the scenes as the Unity scenes would hold them, runs frames and takes the
// commands tree, tap, type, send, wait and quit. The tests drive this same class.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;

public class GameHost
{
	private const float kMaxWait = 60f;

	private TextWriter m_output;

	public bool quit { get; private set; }

	// the game server stand-in, when this host started it
	private AllStars.Server.GameServer m_server;

	public GameHost(TextWriter output)
	{
		m_output = output;
	}

	#region Scenes

	// the objects each scene holds, with the components the code finds on them
	private static readonly Dictionary<string, object[][]> s_scenes = new Dictionary<string, object[][]>
	{
		{ "Intro", new[] { Obj("GameController", typeof(CGameProxy), typeof(CHttpDelegate), typeof(AudioSource)), Obj("UI Root") } },
		// main shows its UI from a prefab: the lobby, or the area map (ExeLoadLevelAsync("areamap") goes to main)
		{ "main", new[] { Obj("MainController", typeof(CMainSceneController)), Obj("Stage") } },
		{ "areamap", new[] { Obj("MainController", typeof(CMainSceneController)), Obj("Stage") } },
		{ "team", new[] { Obj("UI Root", typeof(CTeamController), typeof(AudioSource)) } },
		{ "visit", new[] { Obj("UI Root", typeof(CVisitController), typeof(AudioSource)) } },
		{ "post", new[] { Obj("UI Root", typeof(CPostBoxController), typeof(AudioSource)) } },
		{ "shop", new[] { Obj("UI Root", typeof(CShopController), typeof(AudioSource)) } },
		// the main lobby's GoJewel: the jewels are the team screen's (CTeamController's PanelJwl), no shop's
		{ "jewel", new[] { Obj("UI Root", typeof(CTeamController), typeof(AudioSource)) } },
		{ "friend", new[] { Obj("UI Root", typeof(CFriendsController)) } },
		{ "illu", new[] { Obj("UI Root", typeof(CIllustController)) } },
		{ "achieve", new[] { Obj("UI Root", typeof(CAchieveController)) } },
		{ "guild", new[] { Obj("UI Root", typeof(CGuildController)) } },
		// the guild home's main camera moves between the castle's views with its tween
		{ "guildMain", new[] { Obj("UI Root", typeof(CGuildMainController), typeof(AudioSource)), Obj("Main Camera", typeof(Camera), typeof(TweenPosition)) } },
		{ "a", DungeonField() },
		// the dungeon stages the server names (seed [stages]); the player brings the UI Root from the bundle
		{ "a01_01", DungeonField() },
		{ "a01_02", DungeonField() },
		{ "a01_02_2", DungeonField() },
		{ "a02_01", DungeonField() },
		// the free battle's fields (a<area>_s<difficulty>): CFreeStageController adds CFreePlayer to FreePlayer
		{ "a01_s01", FreeField() },
		{ "a01_s02", FreeField() },
		{ "a01_s03", FreeField() },
		{ "a03_tutorial", new[] { Obj("Stage", typeof(CTutoStageController)), Obj("UI Root", typeof(CTutoUIController)), Fighter("Player", typeof(CTutoPlayer), typeof(CharacterController)) } },
		// the arena, and another match of it that the PVP result's GoPVP loads
		{ "a01_pvp", PvpField() },
		{ "a05_pvp", PvpField() },
		{ "a05_pvp_01", TeamPvpField() },
		// the guild battle: CGuildBtlStage renames "UI Root GB" to "UI Root" at its Awake; three fighters a side
		{ "Gd_pvp_01", new[]
			{
				Obj("UI Root GB", typeof(CGuildBtlUIController)), Obj("Stage", typeof(CGuildBtlStage)),
				Fighter("GuildBtlPlayer1", typeof(CGuildBtlPlayer)), Fighter("GuildBtlPlayer2", typeof(CGuildBtlPlayer)), Fighter("GuildBtlPlayer3", typeof(CGuildBtlPlayer)),
				Fighter("GuildBtlEnemy1", typeof(CGuildBtlEnemy)), Fighter("GuildBtlEnemy2", typeof(CGuildBtlEnemy)), Fighter("GuildBtlEnemy3", typeof(CGuildBtlEnemy)),
			} },
	};

	// the prefabs the game instantiates as a whole screen, with the components they hold (tagged "UI Root")
	private static readonly Dictionary<string, Type[]> s_prefabs = new Dictionary<string, Type[]>
	{
		{ "UI Root Main", new[] { typeof(CMainController), typeof(AudioSource) } },
		{ "UI Root Area", new[] { typeof(CAreaMap), typeof(AudioSource) } },
		// the interfaces of a dungeon and of PVP, that CPlayer and CPVPStage instantiate from UIRoots.unity3d
		{ "UI Root", new[] { typeof(CUIController) } },
		{ "UI Root Pvp", new[] { typeof(CPVPUIController) } },
		// the free battle's interface, that CFreeStageController instantiates and renames "UI Root"
		{ "UI Root Free", new[] { typeof(CFreeUIController) } },
	};

	// a fighter of a field: its scripts, with the NavMeshAgent it walks with, its AudioSource and the TweenPosition
	// of its knock-back (still until the code plays it)
	private static object[] Fighter(string sName, params Type[] components)
	{
		return Obj(sName, [.. components, typeof(NavMeshAgent), typeof(AudioSource), typeof(TweenPosition)]);
	}

	private static object[][] DungeonField()
	{
		return new[] { Obj("Stage", typeof(CStageController)), Fighter("Player", typeof(CPlayer), typeof(CharacterController)) };
	}

	private static object[][] PvpField()
	{
		return new[] { Obj("Stage", typeof(CPVPStage)), Fighter("PVPPlayer", typeof(CPVPPlayer)), Fighter("PVPEnemy", typeof(CPVPEnemy), typeof(SkinnedMeshRenderer)) };
	}

	private static object[][] TeamPvpField()
	{
		return new[] { Obj("Stage", typeof(CTeamPvpStage)), Obj("UI Root TeamPvp", typeof(CTPVPUIController)), Fighter("TPVPPlayer", typeof(CTPVPPlayer)), Fighter("TPVPEnemy", typeof(CTPVPEnemy)) };
	}

	private static object[][] FreeField()
	{
		return new[] { Obj("Stage", typeof(CFreeStageController)), Fighter("FreePlayer", typeof(CharacterController)) };
	}

	// the scene objects tagged other than by their name: the free battle's player is the field's "Player"; the team battle's and
	// the guild battle's interfaces are the scene's "UI Root" (CGameProxy finds its loading panel and alerts by the tag); the guild home's camera is the main one
	private static readonly Dictionary<string, string> s_tags = new Dictionary<string, string>
	{
		{ "FreePlayer", "Player" },
		{ "UI Root TeamPvp", "UI Root" },
		{ "UI Root GB", "UI Root" },
		{ "Main Camera", "MainCamera" },
	};

	// content of a scene that the code takes as there: path, tag, position, components; a trigger, hidden until the code
	// shows it (untagged: there from the start)
	private static readonly Dictionary<string, object[][]> s_content = new Dictionary<string, object[][]>
	{
		// the tutorial's portal, where CTutoStageController walks the player to (step 25)
		{ "a03_tutorial", new[] { new object[] { "Stage/warpzone_03", "Warp", new Vector3(79.52661f, 2.8f, 71.44942f) } } },
		// Forest 2's first stage: its portal to the second (the stage's to warp) and the portal trap on the way there
		{ "a01_02", new[]
			{
				new object[] { "Stage/warpzone_01", "Warp", new Vector3(0f, 1.7f, 12f) },
				new object[] { "Stage/portaltrap_01", null, new Vector3(0f, 1.7f, 9f), typeof(CPortalTrapController) },
			} },
	};

	private static void Place(string sScene)
	{
		object[][] content;
		if (!s_content.TryGetValue(sScene, out content))
			return;
		foreach (object[] c in content)
		{
			// under the scene's new root of that name (the old scene's may still be there)
			string[] parts = ((string)c[0]).Split('/', 2);
			GameObject root = Engine.Roots().FindLast(r => r.name == parts[0]);
			GameObject go = root.transform.Find(parts[1]).gameObject;
			go.transform.position = (Vector3)c[2];
			go.AddComponent<BoxCollider>().isTrigger = true;
			for (int i = 3; i < c.Length; i++)
				go.AddComponent((Type)c[i]);
			if (c[1] == null)
				continue;
			go.tag = (string)c[1];
			go.SetActive(false);
		}
	}

	// other prefabs the game instantiates, with their tag and components
	private static readonly Dictionary<string, object[]> s_tagged = new Dictionary<string, object[]>
	{
		// the monsters of the tutorial and of a dungeon (Resources), that the player's attacks find by their tag
		{ "TutoMonster", new object[] { "Monster", typeof(CTutoMonster), typeof(AudioSource) } },
		{ "Monster", new object[] { "Monster", typeof(CMonster), typeof(AudioSource), typeof(SkinnedMeshRenderer), typeof(TweenPosition) } },
		// the free battle's monsters (Resources "FreeMonster", that each sector of the field makes)
		{ "FreeMonster", new object[] { "Monster", typeof(CFreeMonster), typeof(AudioSource), typeof(SkinnedMeshRenderer), typeof(TweenPosition) } },
	};

	// the inspector's wiring the scenes hold under "UI Root": a button's onClick, a toggle's onChange or a tween's onFinished calls a
	// method of the scene's controller; a toggle marked on starts checked (NGUI runs its onChange at Start), a tab's toggle names its group
	private static readonly Dictionary<string, string[][]> s_wiring = new Dictionary<string, string[][]>
	{
		// the illustrated book's wait indicator, hidden until a request shows it
		{ "illu", new[] { new[] { "hidden", "PanelIndicator" } } },
		{ "achieve", new[]
			{
				new[] { "button", "PanelAchieve/Panel3/MasterItem1/Stt/ButtonRewds", "ReceiveMasterAchieveRewards" },
				new[] { "button", "PanelAchieve/Panel3/MasterItem2/Stt/ButtonRewds", "ReceiveMasterAchieveRewards" },
				new[] { "button", "PanelAchieve/Panel3/MasterItem3/Stt/ButtonRewds", "ReceiveMasterAchieveRewards" },
				new[] { "button", "PanelAchieve/PanelBg/TabButton1", "GetAccountAchieveDailyList" },
				new[] { "button", "PanelAchieve/PanelBg/TabButton2", "GetAccountAchieveList" },
				new[] { "button", "PanelAchieve/PanelBg/TabButton3", "GetAccountMasterAchieveList" },
			} },
		{ "friend", new[]
			{
				new[] { "toggle", "PanelFriends/Tab1", "SelectTabHandler", "2" },
				new[] { "toggle", "PanelFriends/Tab2", "SelectTabHandler", "2" },
				new[] { "toggle on", "PanelFriends/Tab3", "SelectTabHandler", "2" },
				new[] { "toggle", "PanelFriends/Tab4", "SelectTabHandler", "2" },
			} },
		{ "guild", new[]
			{
				new[] { "button", "PanelGuild/PanelBg/TabButton1", "SelectTabHandler" },
				new[] { "button", "PanelGuild/PanelBg/TabButton2", "SelectTabHandler" },
				new[] { "button", "PanelGuild/PanelBg/TabButton3", "SelectTabHandler" },
				new[] { "button", "PanelGuild/Panel1/ButtonFind", "FindGuild" },
				new[] { "button", "PanelGuild/Panel1/ButtonMake", "OpenMakeGuildPopup" },
				new[] { "button", "PanelMkGuild/Bg/Sprite/MkGuild/EmbBg", "OpenEmblemPopup" },
				new[] { "button", "PanelMkGuild/Bg/Sprite/EmblemPopup/ButtonOk", "SelectEmblem" },
				new[] { "button", "PanelMkGuild/Bg/Sprite/MkGuild/ButtonMake", "MakeGuild" },
				new[] { "button", "PanelAlert/Bg/Sprite/ButtonOk", "CloseAlert" },
				// the other tabs' panels, the founding popup and the alert, hidden until a tab, ButtonMake or an alert shows them
				new[] { "hidden", "PanelGuild/Panel2" },
				new[] { "hidden", "PanelGuild/Panel3" },
				new[] { "hidden", "PanelMkGuild" },
				new[] { "hidden", "PanelAlert" },
			} },
		{ "visit", new[]
			{
				new[] { "button", "PanelWindow/Account/AddFriend", "AddFriend" },
				new[] { "button", "PanelWindow/Account/DelFriend", "DelFriend" },
				new[] { "button", "PanelWindow/Menu/Summon", "SummonFriendHero" },
				new[] { "button", "PanelWindow/Menu/Support", "SupportHero" },
				// the fade over a team's arrival: hidden when it has played
				new[] { "tween", "PanelFade/Sprite", "ResetTweener" },
				new[] { "button", "PanelWindow/Account/Button", "InviteGuild" },
			} },
		{ "guildMain",
			[
				new[] { "button", "PanelGuild/Button/Member", "OpenGuildMembers" },
				new[] { "button", "PanelMember/Sprite/Tab1", "SelectMemberTabHandler" },
				new[] { "button", "PanelMember/Sprite/Tab2", "SelectMemberTabHandler" },
				new[] { "button", "PanelAttend/Sprite/ButtonAttd", "AddGuildAttd" },
				new[] { "button", "PanelAttend/Sprite/ButtonRcv", "ReceiveGuildAttdItem" },
				new[] { "button", "PanelAlert/Bg/Sprite/ButtonOk", "CloseAlert" },
				// the guild battle panel: its tabs (SelectTab reads the tab button's name), the hero info's buttons
				// (into the deck: the arrows that put it in a slot; out of it)
				new[] { "button", "PanelGuildBattle/Bg/Sprite/TabButton1", "SelectTab" },
				new[] { "button", "PanelGuildBattle/Bg/Sprite/TabButton2", "SelectTab" },
				new[] { "button", "PanelGuildBattle/Bg/Sprite/TabButton3", "SelectTab" },
				new[] { "button", "PanelGuildBattle/Bg/Sprite/TabButton4", "SelectTab" },
				new[] { "button", "PanelGuildBattle/PanelHeroInfo/Bg/ButtonApp", "AppHero" },
				new[] { "button", "PanelGuildBattle/PanelHeroInfo/Bg/ButtonExit", "DelGuildBtlHero" },
				new[] { "trigger", "PanelGuildBattle/Bg/Sprite/Team/Arrow1", "AppGuildBtlHero" },
				new[] { "trigger", "PanelGuildBattle/Bg/Sprite/Team/Arrow2", "AppGuildBtlHero" },
				new[] { "trigger", "PanelGuildBattle/Bg/Sprite/Team/Arrow3", "AppGuildBtlHero" },
				// the settings' tabs, a building's effect (ActivateGuildBd reads the button's name), the guild shop's tabs (buttons of one
				// toggle group: CloseHousingPopup reads the second's toggle) and its theme's apply
				new[] { "button", "PanelSetting/Bg/Sprite/Tab1", "SelectSettingTabHandler" },
				new[] { "button", "PanelSetting/Bg/Sprite/Tab2", "SelectSettingTabHandler" },
				new[] { "button", "PanelBdInfo/Sprite/ButtonActDia", "ActivateGuildBd" },
				new[] { "button", "PanelBdInfo/Sprite/ButtonActPt", "ActivateGuildBd" },
				new[] { "button", "PanelShopInfo/Sprite/TabButton1", "SelectShopTabHandler" },
				new[] { "button", "PanelShopInfo/Sprite/TabButton2", "SelectShopTabHandler" },
				new[] { "radio", "PanelShopInfo/Sprite/TabButton1", "3" },
				new[] { "radio", "PanelShopInfo/Sprite/TabButton2", "3" },
				// a building's upgrade (the shop's on its first tab)
				new[] { "button", "PanelBdInfo/Sprite/ButtonUpg", "UpgradeGuildBd" },
				new[] { "button", "PanelShopInfo/Sprite/TapPanel1/ButtonUpg", "UpgradeGuildBd" },
				new[] { "button", "PanelShopInfo/PanelShop/Sprite/ButtonApp", "UpdGuildBdThemePoss" },
				.. ChatWindows(),
				.. ChatTabs("SelectChatTabHandler"),
				// the camera's move between the castle's three views: the indicator, shown meanwhile, hidden when the main camera's tween has played
				new[] { "button", "PanelGuild/ButtonLeft", "MoveLeft" },
				new[] { "button", "PanelGuild/ButtonRight", "MoveRight" },
				new[] { "finish", "/Main Camera", "MoveFinishHandler" },
				// the popups, hidden until their Open... shows them
				new[] { "hidden", "PanelMember" },
				new[] { "hidden", "PanelAttend" },
				new[] { "hidden", "PanelAlert" },
				new[] { "hidden", "PanelGuildBattle" },
				new[] { "hidden", "PanelGuildBattle/PanelHeroInfo" },
				new[] { "hidden", "PanelSetting" },
				new[] { "hidden", "PanelBuilding" },
				new[] { "hidden", "PanelBdInfo" },
				new[] { "hidden", "PanelShopInfo" },
				new[] { "hidden", "PanelShopInfo/PanelShop" },
			] },
		// the guild battle's entry: the shuffle of the second and third fighters (ShuffleBtn reads the button's name); the alert's OK
		{ "Gd_pvp_01", new[]
			{
				new[] { "button", "PanelGBEnter/Bg/Sprite/MyTeam/ShuffleButton1", "ShuffleBtn" },
				new[] { "button", "PanelGBEnter/Bg/Sprite/MyTeam/ShuffleButton2", "ShuffleBtn" },
				new[] { "button", "PanelAlert/Bg/Sprite/Button230", "CloseAlert" },
				// the entry panel, hidden until its deck is shown
				new[] { "hidden", "PanelGBEnter" },
				// the fight's gauges, hidden until the round has been shown
				new[] { "hidden", "PanelInGame" },
			} },
		// the tutorial's buttons, and its "Complete" banner that goes on to the next step when it has played
		{ "a03_tutorial", new[]
			{
				new[] { "button", "PanelTutorial/Text/Button", "GoNextStep" },
				new[] { "button", "Panel/Attack", "Attack" },
				new[] { "button", "Panel/SkillButton1", "UseSkill" },
				new[] { "button", "Panel/Char2", "ChangeCharcter" },
				new[] { "tween", "Panel/Complete", "GoNextStep" },
			} },
		// the dungeon's interface (prefab): its battle banner starts the play when it has played; the tutorial's button
		{ "UI Root", new[]
			{
				new[] { "tween", "GameTextPanel/BattleStart", "StartPlayGameHandler" },
				// the boss's warning, hidden again when it has played
				new[] { "tween", "GameTextPanel/Warning", "ResetTweener3" },
				new[] { "button", "PanelTutorial/Text/Button", "GoNextStep" },
				// the result: its banner slides in (CPlayer resets its TweenPositions), then the reward card's OK, then the map
				new[] { "slide", "GameTextPanel/Result", "FinishResultMessage" },
				new[] { "button", "GameTextPanel/PanelRewards/Sprite/ButtonOK", "CloseRewardsItemPopup" },
				new[] { "button", "GameTextPanel/PanelSuccess/ButtonGomap", "ConformHandler" },
				new[] { "button", "GameTextPanel/PanelFailure/ButtonGomap", "ConformHandler" },
				// the failure's continue for diamonds; the attack button
				new[] { "button", "GameTextPanel/PanelAlert/Bg/Sprite/ButtonContinue", "ContinuePlay" },
				new[] { "button", "Panel/Attack", "Attack" },
				// the reward card, the result's panels and the continue, hidden until the result shows them
				new[] { "hidden", "GameTextPanel/PanelRewards" },
				new[] { "hidden", "GameTextPanel/PanelSuccess" },
				new[] { "hidden", "GameTextPanel/PanelFailure" },
				new[] { "hidden", "GameTextPanel/PanelAlert" },
				// the pause, the event's result, the tips and the alert, hidden until the game shows them
				new[] { "hidden", "GameTextPanel/Pause" },
				new[] { "hidden", "GameTextPanel/PanelEvent" },
				new[] { "hidden", "PanelTutorial" },
				new[] { "hidden", "PanelAlert" },
				// the reward card's OK, until the card has turned (AfterSelectRewardItem); the hurry-up, until the time nearly runs out
				new[] { "hidden", "GameTextPanel/PanelRewards/Sprite/ButtonOK" },
				new[] { "hidden", "GameTextPanel/Hurryup" },
				// the pause's and the result's background, the boss's gauge, the danger, the change and the fever, until the play shows them
				new[] { "hidden", "PanelBg" },
				new[] { "hidden", "Panel/Boss" },
				new[] { "hidden", "Panel/Danger" },
				new[] { "hidden", "Panel/Change" },
				new[] { "hidden", "Panel/Fever" },
			} },
		// the post box's tabs (SelectTabHandler reads the tab button's name: Tab1 wings ... Tab4 diamonds, heroes, items);
		// its wait indicator and a received hero's result, hidden until a receive shows them, and the result's close
		{ "post", new[]
			{
				new[] { "button", "Panel/Tab1", "SelectTabHandler" },
				new[] { "button", "Panel/Tab2", "SelectTabHandler" },
				new[] { "button", "Panel/Tab3", "SelectTabHandler" },
				new[] { "button", "Panel/Tab4", "SelectTabHandler" },
				new[] { "hidden", "PanelIndicator" },
				new[] { "hidden", "PanelSelectResult" },
				new[] { "button", "PanelSelectResult/Bg/Result/SpriteClose", "CloseSummonResult" },
			} },
		// the chat windows of the screens that hold the chat, and of the Intro, where the chat connects and subscribes
		{ "Intro", ChatWindows() },
		{ "UI Root Main", MainPanels() },
		// the free battle's interface: the attack button; the result's and the pause's background, the pause, the alerts, the
		// hurry-up, the danger, the change and the fever, hidden until the field shows them
		{ "UI Root Free", new[]
			{
				new[] { "button", "Panel/Attack", "Attack" },
				new[] { "hidden", "PanelBg" },
				new[] { "hidden", "PanelAlert" },
				new[] { "hidden", "GameTextPanel/PanelAlert" },
				new[] { "hidden", "GameTextPanel/Pause" },
				new[] { "hidden", "GameTextPanel/Hurryup" },
				new[] { "hidden", "Panel/Danger" },
				new[] { "hidden", "Panel/Change" },
				new[] { "hidden", "Panel/Fever" },
			} },
		{ "UI Root Area", AreaPanels() },
		{ "shop", ShopTabs() },
		{ "team", TeamPanels() },
		{ "jewel", TeamPanels() },
		// the PVP and team battle interfaces: the players' panels slide in, then out (two TweenPosition each)
		// and the PVP round's result goes on to the next state when its scale tween has played; the entry panel and its fight order
		{ "UI Root Pvp",
			[
				.. PvpPanels(), new[] { "scale", "Panel/Result", "FinishResult" }, .. EntryPanel(),
			] },
		{ "a05_pvp_01", [.. PvpPanels(), .. EntryPanel()] },
	};

	// the area map: the chat windows; the dungeon popup, hidden until a dungeon's tap opens it, and its boosters (TogglePassiveItem
	// reads the trigger's name); the keys; the guide
	private static string[][] AreaPanels()
	{
		List<string[]> wires = new List<string[]>(ChatWindows());
		wires.AddRange(ChatTabs("SelectChatTabHandler"));
		wires.Add(new[] { "hidden", "PanelDgnInfo" });
		// the dungeon popup's help (OpenHelp reads the name after the ':')
		wires.Add(new[] { "button", "PanelDgnInfo/Bg/Sprite/ButtonHelp:Dgn", "OpenHelp" });
		for (int i = 1; i <= 5; i++)
			wires.Add(new[] { "trigger", "PanelDgnInfo/Bg/Sprite/PassiveItem" + i, "TogglePassiveItem" });
		wires.AddRange(KeyButtons());
		wires.AddRange(TutorialButtons());
		return wires.ToArray();
	}

	private static string[][] PvpPanels()
	{
		return new[] { new[] { "tweens", "PanelLeft" }, new[] { "tweens", "PanelRight" } };
	}

	// the entry panel of PVP and the team battle, hidden until DisplayPvpDeck shows it, and its fight order: a tap on one of
	// MyTeam's heroes (UpdateOrder reads the trigger's name); the alert's OK
	private static string[][] EntryPanel()
	{
		return new[]
		{
			new[] { "button", "PanelAlert/Bg/Sprite/Button230", "CloseAlert" },
			new[] { "hidden", "PanelPvpEnter" },
			new[] { "trigger", "PanelPvpEnter/Bg/Sprite/MyTeam/Hero1", "UpdateOrder" },
			new[] { "trigger", "PanelPvpEnter/Bg/Sprite/MyTeam/Hero2", "UpdateOrder" },
			new[] { "trigger", "PanelPvpEnter/Bg/Sprite/MyTeam/Hero3", "UpdateOrder" },
		};
	}

	// main: the chat windows; the PVP and team battle panels and their hero info, hidden until opened, their tabs (SelectTab, SelectTPvpTab read the
	// tab button's name), the hero info's buttons and the arrows that put the chosen hero into a deck slot
	private static string[][] MainPanels()
	{
		List<string[]> wires = new List<string[]>(ChatWindows());
		wires.AddRange(ChatTabs(null));
		// the free battle's field panel: its difficulties (toggles of group 1) and its boosters (ToggleFreePassiveItem reads the number)
		for (int i = 1; i <= 3; i++)
			wires.Add(new[] { "radio", "PanelField/Bg/MainSprite/SubBG4/Toggle" + i, "1" });
		for (int i = 1; i <= 4; i++)
			wires.Add(new[] { "trigger", "PanelField/Bg/MainSprite/SubBG1/PassiveItemSprite/Passive" + i, "ToggleFreePassiveItem" });
		wires.Add(new[] { "hidden", "PanelPvp" });
		wires.Add(new[] { "hidden", "PanelTeamPvp" });
		wires.Add(new[] { "hidden", "PanelPvp/PanelHeroInfo" });
		wires.Add(new[] { "hidden", "PanelTeamPvp/PanelHeroInfo" });
		// the wait indicator, hidden until a request shows it; the alert, hidden until shown, and its OK
		wires.Add(new[] { "hidden", "PanelIndicator2" });
		wires.Add(new[] { "hidden", "PanelAlert" });
		wires.Add(new[] { "button", "PanelAlert/Bg/Sprite/Button230", "CloseAlert" });
		for (int i = 1; i <= 4; i++)
			wires.Add(new[] { "button", "PanelPvp/Bg/Sprite/TabButton" + i, "SelectTab" });
		wires.Add(new[] { "button", "PanelTeamPvp/Bg/Sprite/TabButton1", "SelectTPvpTab" });
		wires.Add(new[] { "button", "PanelTeamPvp/Bg/Sprite/TabButton2", "SelectTPvpEmptyHero" });
		wires.Add(new[] { "button", "PanelTeamPvp/Bg/Sprite/TabButton3", "SelectTPvpTab" });
		wires.Add(new[] { "button", "PanelTeamPvp/Bg/Sprite/TabButton4", "SelectTPvpTab" });
		wires.Add(new[] { "button", "PanelPvp/PanelHeroInfo/Bg/ButtonApp", "ChangePvpDeck" });
		wires.Add(new[] { "button", "PanelPvp/PanelHeroInfo/Bg/ButtonExit", "RemovePvpDeck" });
		wires.Add(new[] { "button", "PanelTeamPvp/PanelHeroInfo/Bg/ButtonApp", "ChangeTeamDeck" });
		wires.Add(new[] { "button", "PanelTeamPvp/PanelHeroInfo/Bg/ButtonExit", "RemoveTPvpDeck" });
		for (int i = 1; i <= 3; i++)
		{
			wires.Add(new[] { "trigger", "PanelPvp/Bg/Sprite/Team/Arrow" + i, "AppPvpHero" });
			wires.Add(new[] { "trigger", "PanelTeamPvp/Bg/Sprite/Team/Arrow" + i, "AppTPvpHero" });
			// the team battle's arrows, hidden until a chosen hero shows them (DisplayArrow)
			wires.Add(new[] { "hidden", "PanelTeamPvp/Bg/Sprite/Team/Arrow" + i });
		}
		wires.AddRange(KeyButtons());
		wires.AddRange(TutorialButtons());
		// the slide menu's button (MoveSlideMenu swaps its sprite) and the help of the panels (OpenHelp reads the name after the ':');
		// the buff skills' panel hidden until opened
		wires.Add(new[] { "button", "SMenu/Sprite/Button", "MoveSlideMenu", "BtnSub01" });
		wires.Add(new[] { "button", "PanelPlayerSkill/BgSprite/ButtonHelp:Skill", "OpenHelp" });
		wires.Add(new[] { "hidden", "PanelPlayerSkill" });
		// the settings, hidden until OpenSettings shows them (their toggles start then): each On/Off pair one group
		wires.Add(new[] { "hidden", "PanelSettings" });
		string[] pairs = { "BGM", "SND", "PUSH" };
		for (int i = 0; i < pairs.Length; i++)
		{
			wires.Add(new[] { "radio", "PanelSettings/Bg/Sprite/" + pairs[i] + "/ToggleOn", (5 + i).ToString() });
			wires.Add(new[] { "radio", "PanelSettings/Bg/Sprite/" + pairs[i] + "/ToggleOff", (5 + i).ToString() });
		}
		wires.Add(new[] { "button", "PanelPvp/Bg/Sprite/ButtonHelp:Pvp", "OpenHelp" });
		wires.Add(new[] { "button", "PanelField/Bg/MainSprite/ButtonHelp:Fld", "OpenHelp" });
		wires.Add(new[] { "button", "PanelTeamPvp/Bg/Sprite/ButtonHelp:TPvp", "OpenHelp" });
		return wires.ToArray();
	}

	// the guides' girl, hidden until a guide shows her: her button goes on to the next step
	private static string[][] GuideGirl()
	{
		return new[]
		{
			new[] { "hidden", "PanelTutoGirl" },
			new[] { "button", "PanelTutoGirl/Text/Button", "GoNextStep" },
		};
	}

	// the girl, the guide's panel and the pointed button of a guide's step, hidden until a step shows them: each goes on to the next step
	private static string[][] TutorialButtons()
	{
		return
		[
			.. GuideGirl(),
			new[] { "hidden", "PanelTutorial" },
			new[] { "button", "PanelTutorial/Button", "GoNextStep" },
			new[] { "hidden", "PanelTutorial/Button" },
		];
	}

	// the free battle panel's treasure keys (SelectKeyReward reads the key's item code after the ':' of the button's name),
	// and the box's again and close buttons
	private static string[][] KeyButtons()
	{
		return new[]
		{
			new[] { "button", "PanelField/Bg/MainSprite/SubBG3/Key/Gold:10101", "SelectKeyReward" },
			new[] { "button", "PanelField/Bg/MainSprite/SubBG3/Key/Silver:10102", "SelectKeyReward" },
			new[] { "button", "PanelField/Bg/MainSprite/SubBG3/Key/Bronze:10103", "SelectKeyReward" },
			new[] { "button", "PanelBoxReward/Bg/ReButton", "ReSelectKeyReward" },
			new[] { "button", "PanelBoxReward/Bg/CloseButton", "CloseKeyReward" },
			new[] { "hidden", "PanelField" },
			new[] { "hidden", "PanelBoxReward" },
		};
	}

	// the team screen's panels (the jewel screen's too): the jewel panels: the stones of the list (Jwl<colour><grade>: equip, sell),
	// the making's jewels and stones (Jwl00, Jwl<colour><grade>, the third grade made only), both panels hidden until opened
	private static string[][] TeamPanels()
	{
		List<string[]> wires = new List<string[]>();
		for (int nColour = 1; nColour <= 3; nColour++)
		{
			for (int nGrade = 1; nGrade <= 3; nGrade++)
			{
				string sJwl = "Jwl" + nColour + nGrade;
				wires.Add(new[] { "button", "PanelJwl/PanelView/Grid/" + sJwl + "/ButtonEquip", "EquipJewel" });
				wires.Add(new[] { "button", "PanelJwl/PanelView/Grid/" + sJwl + "/ButtonSell", "SellJewel" });
				if (nGrade < 3)
					wires.Add(new[] { "button", "PanelJwlComp/PanelBg/JewelBg/" + sJwl, "StartMakeStone" });
			}
		}
		wires.Add(new[] { "button", "PanelJwlComp/PanelBg/JewelBg/Jwl00", "StartMakeStone" });
		wires.Add(new[] { "hidden", "PanelJwl" });
		wires.Add(new[] { "hidden", "PanelJwlComp" });
		// the buff skill popup's OK: a changed buff skill asks to pay for it
		wires.Add(new[] { "button", "PanelActive/Bg/Button230", "CloseActiveItem" });
		// the swap buttons that DisplaySelectButton shows (ExchangeHeroes reads the button's parent Charc<n>)
		for (int i = 1; i <= 3; i++)
		{
			wires.Add(new[] { "button", "PanelWindow/Charc" + i + "/Button", "ExchangeHeroes" });
			wires.Add(new[] { "hidden", "PanelWindow/Charc" + i + "/Button" });
		}
		// the enchant's potions (SelectEnchantItem reads the slot after the trigger's ':'), their panel hidden until opened
		wires.Add(new[] { "trigger", "PanelEnch/PanelEnchItem/Sprite/Bg/Item:1", "SelectEnchantItem" });
		wires.Add(new[] { "trigger", "PanelEnch/PanelEnchItem/Sprite/Bg/Item:2", "SelectEnchantItem" });
		wires.Add(new[] { "hidden", "PanelEnch/PanelEnchItem" });
		// the enchant, the hero's popup, the buff skill popup, the compose's result and the wait indicator, hidden until shown
		wires.Add(new[] { "hidden", "PanelEnch" });
		wires.Add(new[] { "hidden", "PanelBg" });
		wires.Add(new[] { "hidden", "PanelActive" });
		wires.Add(new[] { "hidden", "PanelCompResult" });
		wires.Add(new[] { "hidden", "PanelIndicator" });
		wires.AddRange(TutorialButtons());
		return wires.ToArray();
	}

	// the shop's tabs, one toggle group (CGameProxy.ShopIndex), DisplayShop checks the current one;
	// the Seven Gacha's card slots (their drawn faces hidden) and its buttons (shuffle, new deck, close);
	// the diamond present's friend list, hidden until opened (GoBack closes it first); a draw's result, hidden until shown; the guide
	private static string[][] ShopTabs()
	{
		int[] tabs = { 1, 2, 3, 4, 5, 6, 9 };
		List<string[]> wires = new List<string[]>(GuideGirl());
		for (int i = 0; i < tabs.Length; i++)
			wires.Add(new[] { "toggle", "PanelWindow/Tab" + tabs[i], "SelectTabHandler", "2" });
		for (int i = 1; i <= 7; i++)
		{
			wires.Add(new[] { "button", "PanelSelectCard/Bg/CardSlot/CardSlot:" + i, "SelectOneCard" });
			wires.Add(new[] { "hidden", "PanelSelectCard/Bg/CardSlotOpen/CardOpen:" + i + "/SelectedCard" });
		}
		foreach (string sSet in new[] { "Set2", "Set3" })
		{
			wires.Add(new[] { "button", "PanelSelectCard/Bg/ButtonList/" + sSet + "/AgainButton", "SelectAgain" });
			wires.Add(new[] { "button", "PanelSelectCard/Bg/ButtonList/" + sSet + "/RefreshButton", "ReissueHeroLotteryInfo" });
			wires.Add(new[] { "button", "PanelSelectCard/Bg/ButtonList/" + sSet + "/CloseButton", "CloseSelectCard" });
		}
		wires.Add(new[] { "button", "PanelSelectCard/Bg/ButtonList/Set1/CloseButton", "CloseSelectCard" });
		wires.Add(new[] { "hidden", "PanelPresentListView" });
		wires.Add(new[] { "hidden", "PanelPresentList" });
		wires.Add(new[] { "hidden", "PanelSelectResult" });
		return wires.ToArray();
	}

	// the world and guild chat windows: their inputs (CChatInput), each showing its window's text list; the chat hidden until OpenChat
	private static string[][] ChatWindows()
	{
		return new[]
		{
			new[] { "field", "PanelChat/Chat Window1" },
			new[] { "field", "PanelChat/Chat Window2" },
			new[] { "hidden", "PanelChat" },
		};
	}

	// the chat's world and guild tabs, one toggle group (CChatInput sends to the world while ChatWorld is on), ChatWorld on
	// as the scene starts; sHandler: the screen's handler of a tab's tap (it reads the button's name), none on main
	private static string[][] ChatTabs(string sHandler)
	{
		List<string[]> wires = new List<string[]>
		{
			new[] { "radio", "PanelChat/Chat Top/ChatWorld", "4", "on" },
			new[] { "radio", "PanelChat/Chat Top/ChatGuild", "4" },
		};
		if (sHandler != null)
		{
			wires.Add(new[] { "button", "PanelChat/Chat Top/ChatWorld", sHandler });
			wires.Add(new[] { "button", "PanelChat/Chat Top/ChatGuild", sHandler });
		}
		return wires.ToArray();
	}

	// root: the scene's new "UI Root" (or "UI Root TeamPvp"; the old scene's is still there until the end of the frame), or a copy of a prefab
	private static void Wire(string sScene, GameObject root)
	{
		if (root == null)
			return;
		// a screen's loading indicator, hidden until the game shows it before a scene load (the Intro's title animates its own)
		if (sScene != "Intro")
			root.transform.Find("Panel/Loading").gameObject.SetActive(false);
		string[][] wires;
		if (!s_wiring.TryGetValue(sScene, out wires))
			return;
		MonoBehaviour target = Held<MonoBehaviour>(root.transform);
		foreach (string[] w in wires)
		{
			// a path from "/": an object of the scene beside the UI Root
			GameObject go = w[1].StartsWith("/") ? Engine.Roots().FindLast(r => r.name == w[1].Substring(1)) : root.transform.Find(w[1]).gameObject;
			if (w[0] == "field")
			{
				// a chat window's input showing its text list (found from the window: the input's whole path is absent, see Boot)
				go.transform.Find("Chat Input").GetComponent<CChatInput>().textList = go.transform.Find("Chat Area").GetComponent<UITextList>();
				continue;
			}
			if (w[0] == "button" || w[0] == "trigger")
			{
				// a button showing its own sprite w[3]
				if (w.Length > 3)
					go.AddComponent<UISprite>().spriteName = w[3];
				EventDelegate.Add(w[0] == "button" ? go.AddComponent<UIButton>().onClick : go.AddComponent<UIEventTrigger>().onClick, new EventDelegate(target, w[2]));
				continue;
			}
			if (w[0] == "radio")
			{
				// a toggle of the group w[2], on at start when marked so
				UIToggle radio = go.AddComponent<UIToggle>();
				radio.group = int.Parse(w[2]);
				radio.value = w.Length > 3;
				continue;
			}
			if (w[0] == "finish")
			{
				// the tween that the object holds calls w[2] when it has played
				EventDelegate.Add(go.GetComponent<UITweener>().onFinished, new EventDelegate(target, w[2]));
				continue;
			}
			if (w[0] == "hidden")
			{
				go.SetActive(false);
				continue;
			}
			if (w[0] == "tweens")
			{
				go.AddComponent<TweenPosition>();
				go.AddComponent<TweenPosition>();
				continue;
			}
			if (w[0] == "scale")
			{
				// it plays when the code enables it
				TweenScale scale = go.AddComponent<TweenScale>();
				scale.enabled = false;
				EventDelegate.Add(scale.onFinished, new EventDelegate(target, w[2]));
				continue;
			}
			if (w[0] == "slide" || w[0] == "tween")
			{
				// a banner: hidden, its tween plays when the code shows it (it slides in, or fades in)
				go.SetActive(false);
				UITweener tween = w[0] == "slide" ? go.AddComponent<TweenPosition>() : go.AddComponent<TweenAlpha>();
				EventDelegate.Add(tween.onFinished, new EventDelegate(target, w[2]));
				continue;
			}
			// a toggle (of the group w[3], a tab: one tap turns it on, the others off)
			UIToggle toggle = go.AddComponent<UIToggle>();
			EventDelegate.Add(toggle.onChange, new EventDelegate(target, w[2]));
			toggle.value = w[0] == "toggle on";
			if (w.Length > 3)
				toggle.group = int.Parse(w[3]);
		}
	}

	private static object[] Obj(string sName, params Type[] components)
	{
		object[] o = new object[components.Length + 1];
		o[0] = sName;
		components.CopyTo(o, 1);
		return o;
	}

	// the tweens that a scene's object or a monster holds (a knock-back) play when the code enables them
	private static void Still(GameObject go)
	{
		foreach (UITweener tween in go.GetComponents<UITweener>())
			tween.enabled = false;
	}

	// returns the scene's "UI Root"
	private static GameObject Build(object[][] objects)
	{
		GameObject root = null;
		foreach (object[] o in objects)
		{
			Type[] types = new Type[o.Length - 1];
			Array.Copy(o, 1, types, 0, types.Length);
			GameObject go = Engine.SceneObject((string)o[0], types);
			Still(go);
			string sTag;
			go.tag = s_tags.TryGetValue(go.name, out sTag) ? sTag : go.name;
			if (go.name.StartsWith("UI Root"))
				root = go;
		}
		return root;
	}

	#endregion

	/// Starts the player: the settings, the scenes, then the Intro scene until it waits for the user.
	public void Boot()
	{
		string sServer = Environment.GetEnvironmentVariable("ALLSTARS_SERVER");
		if (string.IsNullOrEmpty(sServer) && m_server == null)
		{
			// the body cipher's settings that are not given: this run's own, for its client and its server
			foreach (string sSetting in new[] { "ALLSTARS_KEY", "ALLSTARS_IV", "ALLSTARS_SALT" })
				if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable(sSetting)))
					Environment.SetEnvironmentVariable(sSetting, Convert.ToBase64String(System.Security.Cryptography.RandomNumberGenerator.GetBytes(24)));
			m_server = new AllStars.Server.GameServer();
			m_server.PlayPoints = MobbloGameLib.Game.AddPlayPoint;
			CDefine.SERVER_URL = m_server.Start();
		}
		else if (!string.IsNullOrEmpty(sServer))
			CDefine.SERVER_URL = sServer.EndsWith("/") ? sServer : sServer + "/";
		Engine.Reset();
		foreach (KeyValuePair<string, object[][]> scene in s_scenes)
		{
			object[][] objects = scene.Value;
			string sScene = scene.Key;
			Engine.RegisterScene(sScene, () =>
			{
				Wire(sScene, Build(objects));
				Place(sScene);
			});
		}
		foreach (KeyValuePair<string, Type[]> prefab in s_prefabs)
		{
			string sPrefab = prefab.Key;
			Engine.RegisterPrefab(sPrefab, "UI Root", prefab.Value);
			Engine.RegisterPrefabWiring(sPrefab, copy => Wire(sPrefab, copy));
		}
		// the game's name for "no warp" in a dungeon's stage, and the tag of the traps that only the stage's data makes
		Engine.RegisterAbsent("NoWarp");
		Engine.RegisterAbsent("Trap");
		// the chat, that only the Intro, main, the area map and the guild home hold (ChatWindows): elsewhere its lookups find none
		Engine.RegisterAbsent("PanelChat");
		Engine.RegisterAbsent(WorldChatChannel.WINDOW_PATH);
		Engine.RegisterAbsent(GuildChatChannel.WINDOW_PATH);
		// the attack trap's model (seed [monsters] type T): its strike, as high as a hero, is a trigger
		Engine.RegisterPrefabWiring("001_obs_1", copy =>
		{
			BoxCollider box = copy.AddComponent<BoxCollider>();
			box.isTrigger = true;
			box.size = new Vector3(1f, 5f, 1f);
		});
		foreach (KeyValuePair<string, object[]> prefab in s_tagged)
		{
			Engine.RegisterPrefab(prefab.Key, (string)prefab.Value[0], Array.ConvertAll(prefab.Value[1..], o => (Type)o));
			Engine.RegisterPrefabWiring(prefab.Key, Still);
		}
		Application.LoadLevel("Intro");
		Settle(1);
	}

	public void Stop()
	{
		if (m_server != null)
		{
			m_server.Stop();
			m_server = null;
		}
	}

	/// Runs frames for at least nFrames, then until no request or scene load is pending.
	public void Settle(int nFrames)
	{
		float fEnd = Time.time + kMaxWait;
		for (int i = 0; i < nFrames || (Engine.Busy() && Time.time < fEnd); i++)
			Engine.Frame();
	}

	#region Commands

	public void Run(string sLine)
	{
		List<string> args = Split(sLine);
		if (args.Count == 0)
			return;
		try
		{
			switch (args[0])
			{
			case "tree":
				Tree(args.Count > 1 ? args[1] : null);
				break;
			case "tap":
				Need(args, 2);
				Lookup(args[1]).SendMessage("OnClick");
				break;
			case "type":
				Need(args, 3);
				Field(args[1]).GetComponent<UIInput>().value = args[2];
				break;
			case "send":
				Need(args, 3);
				GameObject go = Lookup(args[1]);
				object arg = Argument(go, args[2], args.Count > 3 ? args[3] : null);
				if (arg is string || arg == null)
					Engine.UnitySendMessage(args[1], args[2], (string)arg);
				else
					go.SendMessage(args[2], arg);
				break;
			case "wait":
				Need(args, 2);
				Settle((int)Math.Ceiling(float.Parse(args[1]) / Engine.kFrameTime));
				return;
			case "quit":
				quit = true;
				return;
			default:
				m_output.WriteLine("unknown command: " + args[0]);
				return;
			}
		}
		catch (Exception e) when (e is ArgumentException || e is FormatException)
		{
			m_output.WriteLine(e.Message);
			return;
		}
		Settle(1);
	}

	private static void Need(List<string> args, int nCount)
	{
		if (args.Count < nCount)
			throw new ArgumentException("usage: tree [path] | tap <path> | type <path> <text> | send <object> <method> [arg] | wait <seconds> | quit");
	}

	/// Unity's SendMessage hands one object: a true/false or number as the type of the method's one parameter (bool, int, float).
	private static object Argument(GameObject go, string sMethod, string sArg)
	{
		foreach (MonoBehaviour mb in go.GetComponents<MonoBehaviour>())
		{
			for (Type t = mb.GetType(); sArg != null && t != null; t = t.BaseType)
			{
				foreach (System.Reflection.MethodInfo m in t.GetMethods(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly))
				{
					if (m.Name == sMethod && m.GetParameters().Length == 1 && m.GetParameters()[0].ParameterType.IsPrimitive)
						return Convert.ChangeType(sArg, m.GetParameters()[0].ParameterType, System.Globalization.CultureInfo.InvariantCulture);
				}
			}
		}
		return sArg;
	}

	/// An input field: under an active object (the nearest on its path), as the scene would hold it.
	private GameObject Field(string sPath)
	{
		string sParent = sPath.TrimEnd('/');
		for (int nSlash = sParent.LastIndexOf('/'); nSlash > 0; nSlash = sParent.LastIndexOf('/'))
		{
			sParent = sParent.Substring(0, nSlash);
			try
			{
				return Lookup(sParent).transform.Find(sPath.TrimEnd('/').Substring(nSlash + 1)).gameObject;
			}
			catch (ArgumentException)
			{
			}
		}
		return Lookup(sPath);
	}

	/// The active object at a /-separated path, without making placeholders.
	public GameObject Lookup(string sPath)
	{
		string[] parts = sPath.Trim('/').Split('/');
		foreach (GameObject root in Engine.Roots())
		{
			if (root.name != parts[0] || !root.activeInHierarchy)
				continue;
			Transform t = root.transform;
			for (int i = 1; i < parts.Length && t != null; i++)
			{
				Transform next = null;
				foreach (Transform c in t)
					if (c.name == parts[i] && c.gameObject.activeInHierarchy)
						next = c;
				t = next;
			}
			if (t != null)
				return t.gameObject;
		}
		throw new ArgumentException("no such object: " + sPath);
	}

	private void Tree(string sPath)
	{
		if (sPath == null)
		{
			foreach (GameObject root in Engine.Roots())
				if (root.activeInHierarchy)
					Print(root.transform, 0);
		}
		else
			Print(Lookup(sPath).transform, 0);
	}

	private void Print(Transform t, int nDepth)
	{
		StringBuilder sb = new StringBuilder();
		sb.Append(' ', nDepth * 2).Append(t.name);
		UILabel label = Held<UILabel>(t);
		if (label != null && !string.IsNullOrEmpty(label.text))
			sb.Append(" \"").Append(label.text.Replace("\n", "\\n")).Append('"');
		UISprite sprite = Held<UISprite>(t);
		if (sprite != null && !string.IsNullOrEmpty(sprite.spriteName))
			sb.Append(" [").Append(sprite.spriteName).Append(']');
		UIInput input = Held<UIInput>(t);
		if (input != null)
			sb.Append(" <").Append(input.value).Append('>');
		UIButton button = Held<UIButton>(t);
		if (button != null && !button.isEnabled)
			sb.Append(" (disabled)");
		m_output.WriteLine(sb.ToString());
		foreach (Transform c in t)
			if (c.gameObject.activeSelf)
				Print(c, nDepth + 1);
	}

	// the component the object holds, without making one on a placeholder
	private static T Held<T>(Transform t) where T : class
	{
		T[] all = t.gameObject.GetComponents<T>();
		return all.Length > 0 ? all[0] : null;
	}

	private static List<string> Split(string sLine)
	{
		List<string> args = new List<string>();
		StringBuilder cur = null;
		bool bQuoted = false;
		foreach (char ch in sLine)
		{
			if (ch == '"')
			{
				bQuoted = !bQuoted;
				cur = cur ?? new StringBuilder();
			}
			else if (char.IsWhiteSpace(ch) && !bQuoted)
			{
				if (cur != null)
					args.Add(cur.ToString());
				cur = null;
			}
			else
				(cur = cur ?? new StringBuilder()).Append(ch);
		}
		if (cur != null)
			args.Add(cur.ToString());
		return args;
	}

	#endregion
}
