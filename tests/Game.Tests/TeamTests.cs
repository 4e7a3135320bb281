/*
 * Drives the lobby's team, illustrated book, post box and guide screens through GameHost commands
 * and checks tree dumps written to a shared StringWriter. Most checks clear the writer just before
 * the tree commands they read, so Contains and Matches see only those dumps. Some clear once and
 * dump two subtrees in a row, so one assertion covers both. Every test stops the host in finally,
 * and the one that boots the veteran settings also sets Game.settingsPath back to null.
 */
using System.IO;
using System.Text.RegularExpressions;
using MobbloGameLib;
using Xunit;

public class TeamTests
{
	[Fact]
	public void TheIllustratedBookDimsMissingCharactersAndSellsAnOwnedOneAgainForItsDiamonds()
	{
		StringWriter output = new StringWriter();
		GameHost host = Steps.BootToMain(output);
		try
		{
			Steps.Go(host, "GoIllust");
			// a character the account does not own is dimmed
			output.GetStringBuilder().Clear();
			host.Run("tree \"UI Root/PanelView/Grid/000:Item:1\"");
			Assert.Contains("Charc [001_knight]", output.ToString());
			Assert.DoesNotContain("Dim", output.ToString());
			output.GetStringBuilder().Clear();
			host.Run("tree \"UI Root/PanelView/Grid/004:Item:5\"");
			Assert.Contains("Charc [001_dragon]", output.ToString());
			Assert.Contains("Dim", output.ToString());

			// The tap selects the owned knight, which the confirm then offers to buy again.
			host.Run("tap \"UI Root/PanelView/Grid/000:Item:1\"");
			host.Run("send \"UI Root\" OpenConfirmBuyCharc");
			host.Run("tap \"UI Root/PanelAlert/Bg/Sprite/ButtonYes\"");
			host.Run("wait 2");
			output.GetStringBuilder().Clear();
			host.Run("tree \"UI Root/PanelAlert/Bg/Sprite\"");
			host.Run("tree \"UI Root/PanelWindow/TopUI/Diamond\"");
			Assert.Contains("Label \"ヒーローを購入しました。\"", output.ToString());
			// The buy left 20 of the new account's 50 diamonds, a price of 30.
			Assert.Contains("Label \"20\"", output.ToString());

			// 20 diamonds do not buy it again
			host.Run("send \"UI Root\" CloseAlert");
			// The confirm is opened again without buying. With 20 diamonds against the price of
			// 30, it shows the shortage text instead of a Yes path.
			host.Run("send \"UI Root\" OpenConfirmBuyCharc");
			output.GetStringBuilder().Clear();
			host.Run("tree \"UI Root/PanelAlert/Bg/Sprite\"");
			Assert.Contains("Label \"ダイヤが不足しています。\"", output.ToString());
		}
		finally
		{
			host.Stop();
		}
	}

	[Fact]
	public void AHeroWithdrawnFromTheTeamStaysOutAfterARestart()
	{
		StringWriter output = new StringWriter();
		GameHost host = Steps.BootToMain(output);
		try
		{
			Steps.Go(host, "GoTeam");
			host.Run("tree \"UI Root\"");
			// Right after GoTeam none of the team screen's sub-panels exist yet.
			Assert.DoesNotMatch(@"\b(PanelEnch|PanelBg|PanelActive|PanelCompResult|PanelIndicator)\b", output.ToString());
			// The second item is selected before WithDraw. The window's team labels then keep
			// Knight and lose Archer.
			host.Run("tap \"UI Root/PanelView/Grid/001:Item:2\"");
			host.Run("send \"UI Root\" WithDraw");
			host.Run("wait 2");
			output.GetStringBuilder().Clear();
			host.Run("tree \"UI Root/PanelWindow\"");
			Assert.Contains("Nm \"Knight\"", output.ToString());
			Assert.DoesNotContain("Nm \"Archer\"", output.ToString());

			// the server keeps the team: a new start shows it on main
			Steps.RestartToMain(host);
			output.GetStringBuilder().Clear();
			host.Run("tree \"UI Root Main(Clone)/PanelWindow\"");
			Assert.Contains("Nm \"Mage\"", output.ToString());
			Assert.DoesNotContain("Nm \"Archer\"", output.ToString());
		}
		finally
		{
			host.Stop();
		}
	}

	[Fact]
	public void ReceivedPostsShowTheirRewardsAndLeaveTheBox()
	{
		StringWriter output = new StringWriter();
		GameHost host = Steps.BootToMain(output);
		try
		{
			Steps.Go(host, "GoPost");
			output.GetStringBuilder().Clear();
			host.Run("tree \"UI Root\"");
			Assert.DoesNotMatch(@"\b(Loading|PanelIndicator|PanelSelectResult)\b", output.ToString());
			Assert.Contains("Nm \"ウィング\"", output.ToString());

			// the receive shows the wait indicator until its answer
			host.Lookup("UI Root/PanelView/Grid1/000:PostItem:1/Button").SendMessage("OnClick");
			Assert.NotNull(host.Lookup("UI Root/PanelIndicator"));
			host.Run("wait 2");
			output.GetStringBuilder().Clear();
			host.Run("tree \"UI Root/PanelAcq\"");
			Assert.Contains("Label \"ウィング 獲得\"", output.ToString());
			Assert.Contains("Cnt \"5\"", output.ToString());

			// the diamonds' tab: its post raises the diamonds by 10
			host.Run("tap \"UI Root/Panel/Tab4\"");
			host.Run("wait 2");
			host.Run("tap \"UI Root/PanelView/Grid4/000:PostItem:2/Button\"");
			host.Run("wait 2");
			output.GetStringBuilder().Clear();
			host.Run("tree \"UI Root/PopupWindow/TopUI/Diamond\"");
			// 50 diamonds plus the post's 10.
			Assert.Contains("Label \"60\"", output.ToString());

			// the box, read again from the server, no longer holds them
			host.Run("send \"UI Root\" GoPost");
			host.Run("wait 5");
			output.GetStringBuilder().Clear();
			host.Run("tree \"UI Root/PanelView/Grid1\"");
			host.Run("tap \"UI Root/Panel/Tab4\"");
			host.Run("wait 2");
			host.Run("tree \"UI Root/PanelView/Grid4\"");
			// The \b after the digit keeps names such as PostItem:12 from matching, since the next
			// character must not be a word character.
			Assert.DoesNotMatch(":PostItem:[12]\\b", output.ToString());
		}
		finally
		{
			host.Stop();
		}
	}

	[Fact]
	public void PostsReceivedOneByOneGiveEachItsOwnItemAndAHeroJoinsTheHeroes()
	{
		StringWriter output = new StringWriter();
		GameHost host = Steps.BootToMain(output);
		try
		{
			// the wings and the day's attendance, then a reward posted after them (the achievements' crystals), beside the hero
			Steps.Go(host, "GoPost");
			// The first post is tapped without a wait; the tab switch and Receive's own wait
			// follow.
			host.Run("tap \"UI Root/PanelView/Grid1/000:PostItem:1/Button\"");
			host.Run("tap \"UI Root/Panel/Tab4\"");
			host.Run("wait 2");
			// The post is found by its index 002 in Grid4's dump, not by its full name.
			Receive(host, output, "Grid4/002", "ゴールド 獲得");
			host.Run("send \"UI Root\" GoHome");
			host.Run("wait 5");
			Steps.Go(host, "GoAchieve");
			// The achievement's reward goes to the box, so GoPost reloads it before tab 3 is read.
			host.Run("tap \"UI Root/PanelAchieve/Panel3/MasterItem3/Stt/ButtonRewds\"");
			host.Run("wait 1");
			host.Run("send \"UI Root\" GoPost");
			host.Run("wait 5");
			host.Run("tap \"UI Root/Panel/Tab3\"");
			host.Run("wait 2");
			Receive(host, output, "Grid3/000", "Hero Collector 獲得");
			host.Run("tap \"UI Root/Panel/Tab4\"");
			host.Run("wait 2");
			// The hero post is tapped by its full name, with a longer wait before the draw result
			// is read.
			host.Run("tap \"UI Root/PanelView/Grid4/001:PostItem:3/Button\"");
			host.Run("wait 4");

			// the hero post's hero is shown as drawn, then joins the heroes
			output.GetStringBuilder().Clear();
			host.Run("tree \"UI Root/PanelSelectResult\"");
			Assert.Contains("Nm \"[f7a60a]Lv1[-] Priest\"", output.ToString());
			host.Run("tap \"UI Root/PanelSelectResult/Bg/Result/SpriteClose\"");
			host.Run("send \"UI Root\" GoHome");
			host.Run("wait 5");
			Steps.Go(host, "GoTeam");
			output.GetStringBuilder().Clear();
			host.Run("tree \"UI Root/PanelView/Grid\"");
			// The fourth item's next line, indented four spaces, must be the priest sprite.
			Assert.Matches(":Item:4\n    Charc \\[001_priest\\]", output.ToString());
		}
		finally
		{
			host.Stop();
		}
	}

	// taps the post at sGridItem (grid/index) and finds sLabel on the received card
	private static void Receive(GameHost host, StringWriter output, string sGridItem, string sLabel)
	{
		output.GetStringBuilder().Clear();
		// sGridItem "Grid4/002" splits into the grid "Grid4" and the index "002". The regex over
		// the grid's dump then finds the full name, such as "002:PostItem:3", whose last number is
		// not known ahead.
		string sGrid = sGridItem.Split('/')[0];
		host.Run("tree \"UI Root/PanelView/" + sGrid + "\"");
		host.Run("tap \"UI Root/PanelView/" + sGrid + "/" + Regex.Match(output.ToString(), sGridItem.Split('/')[1] + ":PostItem:\\d+").Value + "/Button\"");
		host.Run("wait 2");
		output.GetStringBuilder().Clear();
		host.Run("tree \"UI Root/PanelAcq\"");
		Assert.Contains("Label \"" + sLabel + "\"", output.ToString());
	}

	[Fact]
	public void ChangingAHerosBuffSkillTakesItsDiamondsAndItsMadeEquipmentShowsInThePopup()
	{
		StringWriter output = new StringWriter();
		GameHost host = Steps.BootToScreen(output, "GoTeam");
		try
		{
			host.Run("tap \"UI Root/PanelView/Grid/002:Item:1\"");
			host.Run("send \"UI Root\" OpenActiveItem");
			// the popup lists the seed's buff skills 1 (Heal), 2 (Atk Up) and 3 (Guard)
			output.GetStringBuilder().Clear();
			host.Run("tree \"UI Root/PanelActive/Bg\"");
			// (?s) lets .* cross lines, so the three items must appear in this order.
			Assert.Matches("(?s)ActiveItem01\\s+Background \\[active1\\].*ActiveItem02\\s+Background \\[active2\\].*ActiveItem03\\s+Background \\[active3\\]", output.ToString());
			host.Run("tap \"UI Root/PanelActive/Bg/ActiveItem03\"");
			host.Run("tap \"UI Root/PanelActive/Bg/Button230\"");
			host.Run("tap \"UI Root/PanelAlert/Bg/Sprite/ButtonYes\"");
			host.Run("wait 3");
			// the hero's popup shows the new buff skill's icon
			output.GetStringBuilder().Clear();
			host.Run("tree \"UI Root/PanelBg/Bg/Frame/Active\"");
			Assert.Contains("Sprite [active3]", output.ToString());
			// 15 diamonds (a five-star character) of 50; the popup opens on the new buff skill
			host.Run("send \"UI Root\" OpenActiveItem");
			output.GetStringBuilder().Clear();
			host.Run("tree \"UI Root/PanelTopUI/TopUI/Diamond\"");
			host.Run("tree \"UI Root/PanelActive/Bg/Des\"");
			// Both dumps share the writer: 50 diamonds less 15 gives 35, and the description shows
			// Guard.
			Assert.Contains("Label \"35\"", output.ToString());
			Assert.Contains("Nm \"Guard\"", output.ToString());

			// the equipment guide's free making: closed, the popup shows the equipment made
			host.Run("send \"UI Root\" CloseActiveItem");
			host.Run("send \"UI Root\" OpenEquipment");
			// Two guide pages, each after a 3-second wait. Then PanelTutorial's button does the
			// free making before the panel is closed.
			for (int i = 0; i < 2; i++)
			{
				host.Run("wait 3");
				host.Run("tap \"UI Root/PanelTutoGirl/Text/Button\"");
			}
			host.Run("wait 3");
			host.Run("tap \"UI Root/PanelTutorial/Button\"");
			host.Run("wait 3");
			host.Run("send \"UI Root\" CloseEquipment");
			host.Run("wait 3");
			output.GetStringBuilder().Clear();
			host.Run("tree \"UI Root/PanelBg/Bg/Frame\"");
			// The frame's three slots must hold ap, dp and hp sprites in that order, with any
			// digits.
			Assert.Matches("Eqmt1\\s+Sprite \\[ap\\d+\\]\\s+Eqmt2\\s+Sprite \\[dp\\d+\\]\\s+Eqmt3\\s+Sprite \\[hp\\d+\\]", output.ToString());
		}
		finally
		{
			host.Stop();
		}
	}

	[Fact]
	public void ANewUsersEnchantAndComposeGuidesGoThroughAndTheTeamScreenOpensAgain()
	{
		StringWriter output = new StringWriter();
		StringWriter log = new StringWriter();
		// stderr is swapped for log during the guides and restored in finally, even when an
		// assertion fails.
		TextWriter stderr = System.Console.Error;
		GameHost host = Steps.BootToScreen(output, "GoTeam");
		try
		{
			// each guide's steps (its sample heroes hold buff skill 2): the girl's button, or the pointed one; the compose's ends on main
			System.Console.SetError(log);
			foreach (string sOpen in new[] { "OpenEnchant", "OpenCompose" })
			{
				host.Run("tap \"UI Root/PanelView/Grid/001:Item:2\"");
				host.Run("send \"UI Root\" " + sOpen);
				// Both buttons are tapped in each of the 12 rounds. A tap on an absent object only
				// writes "no such object" to the output, as PlayerTests checks, so the loop needs
				// no knowledge of which panel is shown.
				for (int i = 0; i < 12; i++)
				{
					host.Run("wait 3");
					host.Run("tap \"UI Root/PanelTutoGirl/Text/Button\"");
					host.Run("tap \"UI Root/PanelTutorial/Button\"");
				}
				if (sOpen == "OpenEnchant")
				{
					// the guide gives back the enchant panel's scene: the back key closes the panel
					host.Run("send \"UI Root\" ProcessBack");
					output.GetStringBuilder().Clear();
					host.Run("tree \"UI Root/PanelEnch\"");
					Assert.Contains("no such object", output.ToString());
				}
			}
			// The compose guide ends on main, so GoTeam is sent from there.
			Assert.Equal("main", UnityEngine.Application.loadedLevelName);
			Steps.Go(host, "GoTeam");
			output.GetStringBuilder().Clear();
			host.Run("tree \"UI Root/PanelView/Grid\"");
			Assert.Contains(":Item:4", output.ToString());
			// No exception text reached stderr while the guides ran.
			Assert.DoesNotContain("Exception", log.ToString());
		}
		finally
		{
			System.Console.SetError(stderr);
			host.Stop();
		}
	}

	[Fact]
	public void ASlotsSwapButtonPutsTheChosenHeroInTheTeam()
	{
		StringWriter output = new StringWriter();
		GameHost host = Steps.BootToScreen(output, "GoTeam", "mobblo-veteran.json");
		try
		{
			// the veteran's Mage (hero 7, out of the team) into the first slot
			host.Run("tap \"UI Root/PanelView/Grid/000:Item:7\"");
			// DisplaySelectButton shows the slots' buttons. Tapping Charc1's button puts the
			// chosen hero there, and afterwards Charc1 shows Mage and no button.
			host.Run("send \"UI Root\" DisplaySelectButton");
			host.Run("tap \"UI Root/PanelWindow/Charc1/Button\"");
			host.Run("wait 3");
			output.GetStringBuilder().Clear();
			host.Run("tree \"UI Root/PanelWindow/Charc1\"");
			Assert.Contains("Nm \"Mage\"", output.ToString());
			Assert.DoesNotContain("Button", output.ToString());
		}
		finally
		{
			host.Stop();
			// The veteran path is cleared so later tests boot the default user.
			Game.settingsPath = null;
		}
	}
}
