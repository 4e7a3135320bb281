/*
 * Drives the battle menu of the main screen: the battle choice popup, PVP, team battle and chat
 * channel change. Opening and closing set m_nScene (13 popup, 14 PVP, 18 team battle, 12 channel,
 * 11 chat, 99 when loading a level). Closing PVP or team battle returns to 13 only while the
 * battle panel is still shown. The two finish handlers fill panels from server data and set the
 * flags that let Update show remaining times.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

/// <summary>
/// メイン : バトル選択ポップアップ・PVP・チームバトル・チャンネル
/// </summary>
public partial class CMainController : MonoBehaviour
{
	#region Battle Popup
	// バトル選択ポップアップを開ける
	public void OpenBattlePopup()
	{
		m_nScene = 13;
		m_trnfRoot.Find("PanelBattle").gameObject.SetActive(true);
	}

	// バトル選択ポップアップを閉じる
	public void CloseBattlePopup()
	{
		m_trnfRoot.Find("PanelBattle").gameObject.SetActive(false);
		// The state resets only if it is still 13, so closing the popup after a sub-screen has set
		// its own state (for example 14) keeps that state.
		if (m_nScene == 13)
		{
			m_nScene = 0;
		}
	}
	#endregion

	#region PVP
	// PVPを開ける (バトル選択のPVPボタン)
	public void OpenAreaPvp()
	{
		m_nScene = 14;
		m_trnfPvp.gameObject.SetActive(true);
		SelectTabByIndex(0);
	}

	// PVPへ出撃する (デッキが揃っていなければヒーロータブへ)
	public void GoPvp()
	{
		// All three PvpDeck slots must be filled; the first null slot calls SelectEmptyHero
		// instead of loading the level.
		for (int i = 0; i < 3; i++)
		{
			if (CGameProxy.Instance.PvpDeck[i] == null)
			{
				SelectEmptyHero();
				return;
			}
		}
		// Scene 99 marks leaving for another level; the remaining-time display is stopped and
		// IsExPvp cleared before the async load starts.
		m_nScene = 99;
		m_bRemTime = false;
		CGameProxy.Instance.IsExPvp = false;
		CGameProxy.Instance.ExeLoadLevelAsync("a01_pvp");
	}

	// PVPを閉じる (バトル選択に戻る)
	public void CloseAreaPvp()
	{
		m_bRemTime = false;
		DisplayArrow(false);
		m_trnfPvp.gameObject.SetActive(false);
		m_nScene = m_trnfRoot.Find("PanelBattle").gameObject.activeSelf ? 13 : 0;
	}

	// PVP情報取得完了
	private void GetPvpInfoFinishHandler()
	{
		Transform trnfSprite = m_trnfPvp.Find("Bg/Sprite");
		Transform trnfTab = trnfSprite.Find("TabSprite1");
		trnfTab.gameObject.SetActive(true);

		// Stats come from the first AreaAllList entry; with no PvpAccountVO the labels keep their
		// previous text.
		CPvpAccountVO pvpAccountVO = CGameProxy.Instance.AreaAllList[0].PvpAccountVO;
		if (pvpAccountVO != null)
		{
			trnfTab.Find("Sprite/LabelLarge1").GetComponent<UILabel>().text = pvpAccountVO.CurrentAppCount + " / 10";
			trnfTab.Find("Sprite/LabelLarge2").GetComponent<UILabel>().text = pvpAccountVO.RemainTime;
			trnfTab.Find("Score").GetComponent<UILabel>().text = pvpAccountVO.Score.ToString("#,##0") + "点";
			// A ranking of 0 or below shows "--"; the score format "#,##0" turns 12345 into
			// "12,345点".
			trnfTab.Find("Rank").GetComponent<UILabel>().text = (pvpAccountVO.Ranking > 0) ? string.Format("{0}位", pvpAccountVO.Ranking) : "--";
			trnfTab.Find("Win").GetComponent<UILabel>().text = string.Format("{0}勝 / {1}戦", pvpAccountVO.Win, pvpAccountVO.Total);
		}

		// 出撃デッキ
		for (int i = 0; i < 3; i++)
		{
			DisplayDeckHero(trnfSprite, i, CGameProxy.Instance.PvpDeck[i]);
		}

		// ランキング初期化までの残り時間 (Update で表示)
		m_bRemTime = true;
		m_trnfIndc2.gameObject.SetActive(false);
	}

	// デッキのヒーロー1体を表示する (空なら空き枠)
	private void DisplayDeckHero(Transform trnfSprite, int nIdx, CHeroVO heroVO)
	{
		Transform trnfHero = trnfSprite.Find("Team/Hero" + (nIdx + 1));
		Transform trnfEmpty = trnfSprite.Find("Team/EmptyHero" + (nIdx + 1));

		if (heroVO == null)
		{
			trnfHero.gameObject.SetActive(false);
			trnfEmpty.gameObject.SetActive(true);
			return;
		}

		trnfEmpty.gameObject.SetActive(false);
		DisplayHero(trnfHero.Find("Charc"), heroVO, false);
		trnfHero.gameObject.SetActive(true);
		UIEventTrigger trgr = trnfHero.GetComponent<UIEventTrigger>();
		// Removing before adding keeps the click handler registered once, since this runs every
		// time a deck is shown.
		EventDelegate.Remove(trgr.onClick, SelectDeckHeroHandler);
		EventDelegate.Add(trgr.onClick, SelectDeckHeroHandler);
	}
	#endregion

	#region Team Battle
	// チームバトルを開ける (バトル選択のチームバトルボタン: 情報取得完了で表示)
	public void OpenTeamPopup()
	{
		CGameProxy.Instance.AddTeamBtlInfo();
	}

	// チームバトルへ出撃する (チケットがなければダイヤで挑戦するかの確認)
	public void GoTeamPvp()
	{
		if (CGameProxy.Instance.TeamBtlAppCount <= 0)
		{
			// With no tickets left, the confirm popup opens, told whether any diamonds are held;
			// otherwise UseTPvpDia runs.
			OpenTPvpConfirm(CGameProxy.Instance.CurrentDiamond != 0);
			return;
		}
		UseTPvpDia();
	}

	// チームバトル情報取得完了
	private void AddTeamBtlInfoFinish(List<string[]> list)
	{
		m_trnfTeamBtl.gameObject.SetActive(true);
		m_nScene = 18;

		Transform trnfBtl = m_trnfTeamBtl.Find("Bg/Sprite/TabSprite1");
		trnfBtl.gameObject.SetActive(true);

		// チケット (枚数\u0002次の1枚の起算時刻: Update で残り時間を表示)
		CGameProxy.Instance.TeamBtlAppCount = int.Parse(list[0][0]);
		// Row 0 holds the ticket count and the start time of the next ticket; Update uses the
		// stored time for LabelLarge2. A non-numeric count makes int.Parse throw.
		m_sTPvpTime = list[0][1];
		m_lblRemTPvpTime = trnfBtl.Find("Sprite/LabelLarge2").GetComponent<UILabel>();
		m_bRemTpvpAppTime = true;
		trnfBtl.Find("Sprite/LabelLarge1").GetComponent<UILabel>().text = CGameProxy.Instance.TeamBtlAppCount + " / 10";

		// チームスキル (番号\u0002名前...)
		for (int i = 1; i < list.Count; i++)
		{
			// Rows 1 onward fill labels Skill1, Skill2 and so on; a one-column row shows that
			// column, otherwise the second column (the name) is shown.
			string[] sCols = list[i];
			trnfBtl.Find("Skill" + i + "/Label").GetComponent<UILabel>().text = (sCols.Length > 1) ? sCols[1] : sCols[0];
		}

		DisplayTeamDeck();

		// チームバトル初期化までの残り時間 (Update で表示)
		m_lbRemTpvp = trnfBtl.Find("Label").GetComponent<UILabel>();
		m_bRemTPvpTime = true;
		if (m_trnfIndc3 == null)
		{
			m_trnfIndc3 = m_trnfRoot.Find("PanelIndicator3");
		}
		m_trnfIndc3.gameObject.SetActive(false);
	}

	// チームバトルのタブ (タブボタン名の番号: 1 情報, 3 ランキング, 4 報酬; 2 ヒーローは SelectTPvpEmptyHero)
	public void SelectTPvpTab()
	{
		// The tab number is the last character of the button name, so "Tab3" gives 3; a non-digit
		// makes int.Parse throw. All tabs are hidden first. Tab 1 requests the info again, tabs 3
		// and 4 show the indicator and request their lists, and any other number leaves all tabs
		// hidden.
		int nIdx = int.Parse(UIButton.current.name.Substring(UIButton.current.name.Length - 1));
		Transform trnfSprite = m_trnfTeamBtl.Find("Bg/Sprite");
		for (int i = 1; i <= 4; i++)
		{
			trnfSprite.Find("TabSprite" + i).gameObject.SetActive(false);
		}
		DisplayArrow(false);
		switch (nIdx)
		{
		case 1:
			CGameProxy.Instance.AddTeamBtlInfo();
			break;
		case 3:
			m_trnfIndc2.gameObject.SetActive(true);
			CGameProxy.Instance.GetTeamBtlRank50();
			break;
		case 4:
			m_trnfIndc2.gameObject.SetActive(true);
			CGameProxy.Instance.GetTeamBtlRewards();
			break;
		}
	}

	// チームバトルのデッキを表示する
	private void DisplayTeamDeck()
	{
		Transform trnfSprite = m_trnfTeamBtl.Find("Bg/Sprite");
		for (int i = 0; i < 3; i++)
		{
			DisplayDeckHero(trnfSprite, i, CGameProxy.Instance.TPVPDeckList[i]);
		}
	}

	// チームバトルを閉じる (バトル選択に戻る)
	public void CloseTeamPopup()
	{
		m_bRemTPvpTime = false;
		m_bRemTpvpAppTime = false;
		DisplayArrow(false);
		m_trnfTeamBtl.gameObject.SetActive(false);
		m_nScene = m_trnfRoot.Find("PanelBattle").gameObject.activeSelf ? 13 : 0;
	}
	#endregion

	#region Channel
	// チャンネル変更を開ける
	public void OpenChannel()
	{
		m_nScene = 12;
		m_trnfRoot.Find("PanelChat/PanelChannel").gameObject.SetActive(true);
	}

	// チャンネル変更を閉じる (チャットに戻る)
	public void CloseChannel()
	{
		m_nScene = 11;
		m_trnfRoot.Find("PanelChat/PanelChannel").gameObject.SetActive(false);
	}

	// チャンネル変更 (入力したワールドチャンネルに入る)
	public void ChangeChannel()
	{
		UIInput uiInput = m_trnfRoot.Find("PanelChat/PanelChannel/Bg/Sprite/Input").GetComponent<UIInput>();
		int nChnlNo;
		// Input that is not a number, is outside 1 to 100, or equals the current channel just
		// closes the dialog.
		if (!int.TryParse(uiInput.value.Trim(), out nChnlNo) || !WorldChatChannel.IsValidWorldChannelNo(nChnlNo)
			|| nChnlNo == ChatManager.instance.worldChannel.worldChannelNo)
		{
			CloseChannel();
			return;
		}
		m_trnfRoot.Find("PanelIndicator2").gameObject.SetActive(true);
		UpdateChannelNameLabel(nChnlNo);
		// When connected, only the world subscription is switched; otherwise chat connects from
		// scratch with the new channel and the current guild number.
		if (ChatManager.instance.connected)
			ChatManager.instance.worldChannel.Change(nChnlNo);
		else
			ChatManager.instance.Init(nChnlNo, ChatManager.instance.guildChannel.guildNo);
		CloseChannel();
	}
	#endregion
}
