/*
 * Drives the main screen's team battle, PVP and free battle panels, filling their NGUI lists from
 * data handed back by CGameProxy requests. Each list handler reuses the grid's existing children
 * in order, creates the missing ones from a prefab, destroys any surplus from the end and then
 * repositions the grid. Tab and open actions show the m_trnfIndc2 indicator and fire a proxy
 * request, and the matching finish handler hides the indicator again. Free battle keeps
 * m_nPssItemGold as the running gold total of the selected passive items, which
 * ToggleFreePassiveItem adjusts and checks.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Text;

public partial class CMainController : MonoBehaviour
{
  #region TEAM BATTLE

	/// <summary>
	/// Fills the team battle ranking tab, one row per entry, with rank shown as index plus one.
	/// Rows in the grid are reused by position, so any per-row state has to be fully reset on every
	/// pass. An own-account row shows the "My" marker, and any other row shows the visit button.
	/// </summary>
	public void GetTeamBtlRank50FinishHandler(List<CPvpRankVO> list)
	{
		Transform trnfTeamBtl = m_trnfTeamBtl;
		Transform trnfTab = trnfTeamBtl.Find("Bg/Sprite/TabSprite3");
		trnfTab.gameObject.SetActive(true);

		Transform trnfGrid = trnfTab.Find("Panel/Grid");
		UIGrid uiGrid = trnfGrid.GetComponent<UIGrid>();
		int nbrOfChilds = trnfGrid.childCount;

		for (int i = 0; i < list.Count; i++)
		{
			CPvpRankVO vo = list[i];

			Transform rankItem = null;
			if (i < nbrOfChilds)
			{
				rankItem = trnfGrid.GetChild(i);
			}
			else
			{
				rankItem = Instantiate(m_trnfPvpRankPrf, trnfGrid.position, Quaternion.identity) as Transform;
				rankItem.parent = trnfGrid;
				rankItem.localScale = new Vector3(1f, 1f, 1f);
			}
			// The five-digit padding keeps name order the same as index order, e.g. 7 gives
			// "00007" and 12 gives "00012".
			rankItem.name = i.ToString("0000#") + ":PvpRankItem:" + vo.AccountNo;

      rankItem.Find("Rank").GetComponent<UILabel>().text = string.Format("{0}位", i + 1);

      string sImageUrl = vo.ProfileImage;
      // Both an empty string and the literal text "null" count as having no image and show the
      // placeholder.
      if (sImageUrl == string.Empty || sImageUrl == "null")
      {
        rankItem.Find("Profile/Fr/Img").gameObject.SetActive(true);
        rankItem.Find("Profile/Fr/Texture").gameObject.SetActive(false);
      }
      else
      {
        rankItem.Find("Profile/Fr/Img").gameObject.SetActive(false);
        rankItem.Find("Profile/Fr/Texture").gameObject.SetActive(true);
		
        StartCoroutine(LoadImage(rankItem.Find("Profile/Fr/Texture").GetComponent<UITexture>(), sImageUrl));
      }

      rankItem.Find("Nm").GetComponent<UILabel>().text = string.Format("Lv{0} ", vo.Level) + vo.Nickname;
      rankItem.Find("Lvl").GetComponent<UISprite>().spriteName = "pvpentry_lv_" + vo.PvpRankLevel;
      rankItem.Find("Score").GetComponent<UILabel>().text = string.Format("{0}点", vo.RankScore.ToString("#,##0"));
      
      if (vo.AccountNo == CGameProxy.Instance.AccountNo)
      {
        rankItem.Find("My").gameObject.SetActive(true);
        rankItem.Find("Button").gameObject.SetActive(false);
      }
      else
      {
        rankItem.Find("My").gameObject.SetActive(false);
        rankItem.Find("Button").gameObject.SetActive(true);
        
        UIButton button = rankItem.Find("Button").GetComponent<UIButton>();

        // Removing before adding stops a reused row from collecting a second GoVisit handler on
        // each refresh.
        EventDelegate.Remove(button.onClick, GoVisit);
        EventDelegate.Add(button.onClick, GoVisit);
      }
		}
		// Surplus rows are destroyed from the last index downward, e.g. 5 children and 3 entries
		// destroys index 4 and then index 3. DestroyImmediate detaches each one at once, so the
		// next lower index is still valid.
		if (nbrOfChilds > list.Count)
		{
			int diff = nbrOfChilds - list.Count;
			for (int i = 0; i < diff; i++)
			{
				Transform trnfChild = trnfGrid.GetChild(nbrOfChilds - (i + 1));
				DestroyImmediate(trnfChild.gameObject);
			}
		}
		uiGrid.Reposition();

		m_trnfIndc2.gameObject.SetActive(false);
	}

	/// <summary>
	/// Fills the team battle rewards tab from string arrays. Index 0 picks the format: "0" means
	/// rank positions and any other value means percentages. Indexes 2 and 3 are the range bounds
	/// and index 4 is the reward title. Equal bounds print a single value, e.g. "4","10" gives "4位
	/// ~ 10位" and "10","20" in percent mode gives "10% ~ 20%".
	/// </summary>
	private void GetTeamBtlRewardsListFinishHandler(List<string[]> list)
	{
		Transform trnfTeamBtl = m_trnfTeamBtl;
		Transform trnfTab = trnfTeamBtl.Find("Bg/Sprite/TabSprite4");
		trnfTab.gameObject.SetActive(true);

		Transform trnfGrid = trnfTab.Find("Panel/Grid");
		UIGrid uiGrid = trnfGrid.GetComponent<UIGrid>();
		int nbrOfChilds = trnfGrid.childCount;

		for (int i = 0; i < list.Count; i++)
		{
			string[] sArr = list[i];
			Transform rewardItem = null;
			if (i < nbrOfChilds)
			{
				rewardItem = trnfGrid.GetChild(i);
			}
			else
			{
				rewardItem = Instantiate(m_trnfPvpRewdPrf, trnfGrid.position, Quaternion.identity) as Transform;
				rewardItem.parent = trnfGrid;
				rewardItem.localScale = new Vector3(1f, 1f, 1f);
			}
			rewardItem.name = i.ToString("0000#") + ":PvpRewardItem";

      if (sArr[0] == "0")
      {
        if (sArr[2] == sArr[3])
        {
          rewardItem.Find("Ranking").GetComponent<UILabel>().text = string.Format("{0}位", sArr[2]);
        }
        else
        {
          rewardItem.Find("Ranking").GetComponent<UILabel>().text = string.Format("{0}位", sArr[2]) + " ~ " + string.Format("{0}位", sArr[3]);
        }
      }
      else
      {
        if (sArr[2] == sArr[3])
        {
          rewardItem.Find("Ranking").GetComponent<UILabel>().text = sArr[2] + "%";
        }
        else
        {
          rewardItem.Find("Ranking").GetComponent<UILabel>().text = sArr[2] + "% ~ " + sArr[3] + "%";
        }
      }
      rewardItem.Find("RewardTitle").GetComponent<UILabel>().text = sArr[4];
		}
		if (nbrOfChilds > list.Count)
		{
			int diff = nbrOfChilds - list.Count;
			for (int i = 0; i < diff; i++)
			{
				Transform trnfChild = trnfGrid.GetChild(nbrOfChilds - (i + 1));
				DestroyImmediate(trnfChild.gameObject);
			}
		}
		uiGrid.Reposition();

		m_trnfIndc2.gameObject.SetActive(false);
	}

  #endregion

  #region PVP

	//PVPタブ
	public void SelectTab()
	{
		// Takes the tab number from the last character of the button name, 1-based, e.g.
		// "TabButton3" gives index 2, so only single-digit tab names work.
		int nIdx = int.Parse(UIButton.current.name.Substring(UIButton.current.name.Length - 1)) - 1;
    SelectTabByIndex(nIdx);
	}

  //下部ボタンより
  public void SelectTabByIndex(int nIdx)
  {
    DisplayArrow(false);
		m_bRemTime = false;
    
    m_trnfIndc2.gameObject.SetActive(true);

		Transform trnfPvp = m_trnfPvp;
		Transform trnfAni = trnfPvp.Find("Bg/Sprite/Bg/Ani");
		trnfAni.gameObject.SetActive(false);
    Transform trnfSprite = trnfPvp.Find("Bg/Sprite");

    switch (nIdx)
    {
      case 0:
        trnfSprite.Find("TabSprite2").gameObject.SetActive(false);
        trnfSprite.Find("TabSprite3").gameObject.SetActive(false);
        trnfSprite.Find("TabSprite4").gameObject.SetActive(false);
        CGameProxy.Instance.GetPvpInfo(1);
        break;
      case 1: //ヒーロー
        trnfSprite.Find("TabSprite1").gameObject.SetActive(false);
        trnfSprite.Find("TabSprite3").gameObject.SetActive(false);
        trnfSprite.Find("TabSprite4").gameObject.SetActive(false);
        CGameProxy.Instance.GetPvpHeroList(1);
				UILabel uiLabelTabSprite = trnfSprite.Find("TabSprite2/Label").GetComponent<UILabel>();
				uiLabelTabSprite.text = "チームを編成してください。";
        break;
      case 2: //ランキング
        trnfSprite.Find("TabSprite1").gameObject.SetActive(false);
        trnfSprite.Find("TabSprite2").gameObject.SetActive(false);
        trnfSprite.Find("TabSprite4").gameObject.SetActive(false);

				// Restarts the ranking animation from its first frame each time the tab is picked.
				TweenAlpha trnfAniTeewAlpha = trnfAni.GetComponent<TweenAlpha>();
				trnfAniTeewAlpha.ResetToBeginning();
				trnfAniTeewAlpha.enabled = true;

				trnfAni.gameObject.SetActive(true);

        CGameProxy.Instance.GetPvpRankingList(1);
        break;
      case 3: //報酬
        trnfSprite.Find("TabSprite1").gameObject.SetActive(false);
        trnfSprite.Find("TabSprite2").gameObject.SetActive(false);
        trnfSprite.Find("TabSprite3").gameObject.SetActive(false);
        CGameProxy.Instance.GetPvpRewardsList(1);
        break;
    }
  }

	/// <summary>
	/// Formats the time left until dtSun, using at most two units. With days present it shows days
	/// and any hours; otherwise hours and any minutes; otherwise whole minutes or "under one
	/// minute". A past dtSun returns an empty string.
	/// </summary>
	public string GetRemainTime(DateTime dtCur, DateTime dtSun)
	{
		double[] dArr = new double[4];
		TimeSpan ts = dtSun - dtCur;
		StringBuilder sb = new StringBuilder();
		if (ts.TotalSeconds >= 0)
		{
			// Traces: 1 day 0 h 30 min gives "残り1日", 2 h 5 min gives "残り2時間5分", and 0 h 0 min 30 s
			// gives "残り1分未満 ".
			if (ts.Days >= 1)
			{
				sb.Append(string.Format("{0}日", ts.Days));
			}
			if (sb.Length == 0)
			{
				if (ts.Hours >= 1)
				{
					sb.Append(string.Format("{0}時間", ts.Hours));
				}
			}
			else
			{
				if (ts.Hours > 0)
				{
					sb.Append(string.Format("{0}時間", ts.Hours));
				}
        return string.Format("残り{0}", sb.ToString());
			}
			if (sb.Length == 0)
			{
				if (ts.Minutes >= 1)
				{
					sb.Append(string.Format("{0}分", ts.Minutes));
          return string.Format("残り{0}", sb.ToString());
				}
				else
				{
					sb.Append("1分未満 ");
          return string.Format("残り{0}", sb.ToString());
				}
			}
			else
			{
				if (ts.Minutes > 0)
				{
					sb.Append(string.Format("{0}分", ts.Minutes));
				}
        return string.Format("残り{0}", sb.ToString());
			}
		}
    return string.Empty;
	}
	
	//ヒーローなしから
	//下部ボタンにカーソルを合わせ画像を動かす
	public void SelectEmptyHero()
	{
			// Turns on the second tab toggle so the bottom buttons match, then loads the hero tab
			// as if it had been picked.
			Transform trnfPvp = m_trnfPvp;
			Transform trnfSprite = trnfPvp.Find("Bg/Sprite");
			UIToggle uiToggle = trnfSprite.Find("TabButton2").GetComponent<UIToggle>();
			uiToggle.value = true;
			SelectTabByIndex(1);
	}
  #endregion
  #region TEAM BATTLE

	//TEAM BATTLE
	//下部ボタンにカーソルを合わせ画像を動かす
	public void SelectTPvpEmptyHero()
	{
		Transform trnfTeamBtl = m_trnfTeamBtl;
		Transform trnfSprite = trnfTeamBtl.Find("Bg/Sprite");
		UIToggle uiToggle = trnfSprite.Find("TabButton2").GetComponent<UIToggle>();
		uiToggle.value = true;
		trnfSprite.Find("TabSprite1").gameObject.SetActive(false);
		trnfSprite.Find("TabSprite3").gameObject.SetActive(false);
		trnfSprite.Find("TabSprite4").gameObject.SetActive(false);

		// Unlike the PVP version, this uses the hero list the proxy already holds and sends no
		// request.
		GetTPvpHeroList(CGameProxy.Instance.HeroList);
	}

  #endregion

	#region FreeBattle

	//フリーバトル
	public void OpenFreeBattle()
	{
		//レベル7よりフリーバトルが遊べる
		if(CGameProxy.Instance.AccountLevelVO.Level < 7){
			return;
		}

		//チーム編成
		bool bConf = false;
		for (int i = 0; i < CGameProxy.Instance.TeamList.Length; i++)
		{
			if (CGameProxy.Instance.TeamList[i] == null)
			{
				bConf = true;
				break;
			}
		}
		if (bConf == true)
		{
			ConfirmTeam();
			return;
		}

		m_nScene = 3;

		m_trnfIndc2.gameObject.SetActive(true);

		CGameProxy.Instance.GetFreeBattleInfo(1);
	}

	/// <summary>
	/// Fills and opens the free battle panel for difficulty nDiflty, which names the toggle to
	/// preselect, e.g. 2 selects "Toggle2".
	/// </summary>
	private void GetFreeBattleInfoFinishHandler(int nDiflty)
	{
		Transform trnfRoot = m_trnfRoot;
		Transform trnfPanel = trnfRoot.Find("PanelField");

		Transform trnfBg = trnfPanel.Find("Bg/MainSprite");
		Transform trnfSubBG1 = trnfBg.Find("SubBG1");
		
		trnfSubBG1.Find("LocationSprite/LocationLabel").GetComponent<UILabel>().text = CGameProxy.Instance.SceneVO.Name;

		// Maps the scene number onto icons 1 to 3, e.g. SceneNo 6 gives 3 and SceneNo 7 gives 1.
		int nType = CGameProxy.Instance.SceneVO.SceneNo % 3;
		if (nType == 0)
			nType = 3;
		trnfSubBG1.Find("LocationSprite/LevelIconSprite").GetComponent<UISprite>().spriteName = "free_difficulty_" + nType;

		int nGldCst = 0;
		for (int i = 0; i < CGameProxy.Instance.FreePassiveItemList.Count; i++)
		{
			if (CGameProxy.Instance.FreePassiveItemList[i].IsUse)
				nGldCst += CGameProxy.Instance.FreePassiveItemList[i].Price;
		}
		// If the saved passive selections cost more than the current gold, all of them are
		// cleared, not just enough to fit.
		if (CGameProxy.Instance.CurrentGold < nGldCst)
		{
			for (int i = 0; i < CGameProxy.Instance.FreePassiveItemList.Count; i++)
			{
				CGameProxy.Instance.FreePassiveItemList[i].IsUse = false;
			}
		}

		Transform trnfPssItem = trnfSubBG1.Find("PassiveItemSprite");
		// Rebuilds the running total from the surviving selections. The UI children Passive1,
		// Passive2 and so on match list indexes 0, 1 and so on.
		m_nPssItemGold = 0;
		for (int i = 0; i < CGameProxy.Instance.FreePassiveItemList.Count; i++)
		{
			Transform trnf = trnfPssItem.Find("Passive" + (i + 1));
			trnf.Find("GoldSprite/Label").GetComponent<UILabel>().text = CGameProxy.Instance.FreePassiveItemList[i].Price.ToString("###,###");
			
			if (CGameProxy.Instance.FreePassiveItemList[i].IsUse)
			{
				trnf.Find("Check").gameObject.SetActive(true);
				m_nPssItemGold += CGameProxy.Instance.FreePassiveItemList[i].Price;
			}
			else
			{
				trnf.Find("Check").gameObject.SetActive(false);
			}
		}

		Transform trnfSubBG2 = trnfBg.Find("SubBG2");
		Transform trnfGrid = trnfSubBG2.Find("PanelMerc/Grid");
		UIGrid uiGrid = trnfGrid.GetComponent<UIGrid>();
		int nbrOfChilds = trnfGrid.childCount;

		for (int i = 0; i < CGameProxy.Instance.MercenaryList.Count; i++)
		{
			Transform obj = null;
			if (i < nbrOfChilds)
			{
				obj = trnfGrid.GetChild(i);
			}
			else
			{
				obj = Instantiate(m_trnfItemPrf, trnfGrid.position, Quaternion.identity) as Transform;
				obj.parent = trnfGrid;
				obj.localScale = new Vector3(0.66f, 0.66f, 0.66f);
			}
			// For example, mercenary 3 is named "M:03".
			obj.name = "M:" + i.ToString("0#");

			Transform trnfCharc = obj.Find("Charc");
			DisplayHero(trnfCharc, CGameProxy.Instance.MercenaryList[i]);
		}
		if (nbrOfChilds > CGameProxy.Instance.MercenaryList.Count)
		{
			int diff = nbrOfChilds - CGameProxy.Instance.MercenaryList.Count;
			for (int i = 0; i < diff; i++)
			{
				Transform trnfChild = trnfGrid.GetChild(nbrOfChilds - (i + 1));
				DestroyImmediate(trnfChild.gameObject);
			}
		}
		uiGrid.Reposition();
		// The first mercenary is preselected whenever any exist; otherwise the "NoHero" notice is
		// shown.
		if (CGameProxy.Instance.MercenaryList.Count > 0)
		{
			CGameProxy.Instance.SelectedMercenaryIndex = 0;
			trnfSubBG2.Find("NoHero").gameObject.SetActive(false);
		}
		else
		{
			trnfSubBG2.Find("NoHero").gameObject.SetActive(true);
		}

		Transform trnfTckt = trnfBg.Find("Button/OkButton/Sprite");
		int nTckts = 0;
		// A missing item VO counts as zero tickets.
		CItemVO vo = CGameProxy.Instance.GetItemVO(10200);
		if (vo != null)
		{
			nTckts = vo.Count;
		}
		trnfTckt.Find("Label").GetComponent<UILabel>().text = nTckts + "/10";

		Transform trnfSubBG4 = trnfBg.Find("SubBG4");

		// The panel is activated before the difficulty toggle is set and the open tweens play
		// forward.
		trnfPanel.gameObject.SetActive(true);
		trnfSubBG4.Find("Toggle" + nDiflty).GetComponent<UIToggle>().value = true;

		TweenScale trnfTW = trnfPanel.GetComponent<TweenScale>();
		trnfTW.PlayForward();
		trnfTW.enabled = true;

		TweenAlpha trnfTWA = trnfPanel.GetComponent<TweenAlpha>();
		trnfTWA.PlayForward();
		trnfTWA.enabled = true;

		m_trnfIndc2.gameObject.SetActive(false);
	}

	/// <summary>
	/// Plays the open tweens in reverse and hands the panel to the StartClosePanel coroutine.
	/// </summary>
	public void CloseFreeBattle()
	{
		m_nScene = 13;
		Transform trnfRoot = m_trnfRoot;
		Transform trnfPanel = trnfRoot.Find("PanelField");

		TweenScale trnfTW = trnfPanel.GetComponent<TweenScale>();
		trnfTW.PlayReverse();
		trnfTW.enabled = true;
		
		TweenAlpha trnfTWA = trnfPanel.GetComponent<TweenAlpha>();
		trnfTWA.PlayReverse();
		trnfTWA.enabled = true;

		StartCoroutine("StartClosePanel", trnfPanel);
	}

	public void GoFreeBattle()
	{

		// Entry is blocked with an alert when the ticket count is zero.
		int nTckts = 0;
		CItemVO vo = CGameProxy.Instance.GetItemVO(10200);
		if (vo != null)
		{
			nTckts = vo.Count;
		}
		if (nTckts == 0)
		{
      Alert("チケットが不足しています。");
			return;
		}
		CloseFreeBattle();

		Transform trnfLoading = m_trnfRoot.Find("Panel/Loading");
		UISprite uiSpriteLoading = trnfLoading.GetComponent<UISprite>();
		CGameProxy.Instance.SetLoadingSprite(uiSpriteLoading);
		trnfLoading.gameObject.SetActive(true);

		m_nScene = 100;
		Transform trnfRoot = m_trnfRoot;
		Transform trnfPanel = trnfRoot.Find("PanelField");

		Transform trnfBg = trnfPanel.Find("Bg/MainSprite");
		Transform trnfSubBG4 = trnfBg.Find("SubBG4");

		// Difficulty defaults to 1 unless Toggle2 or Toggle3 is on, with Toggle2 checked first.
		int nDiflty = 1;
		if (trnfSubBG4.Find("Toggle2").GetComponent<UIToggle>().value)
		{
			nDiflty = 2;
		}
		else if (trnfSubBG4.Find("Toggle3").GetComponent<UIToggle>().value)
		{
			nDiflty = 3;
		}

		CGameProxy.Instance.EnterFreeBattle(1, nDiflty);
	}


	/// <summary>
	/// Toggles one passive item, taking its index from the last digit of the trigger name, e.g.
	/// "Passive2" gives 1. Selecting checks current gold against the running total plus this price,
	/// e.g. 1000 gold with 600 already selected rejects a 500 item. The description label updates
	/// on both paths but not after the alert.
	/// </summary>
	public void ToggleFreePassiveItem()
	{
		Transform trnfPsvItem = m_trnfRoot.Find("PanelField/Bg/MainSprite/SubBG1/PassiveItemSprite");
		int nIdx = int.Parse(UIEventTrigger.current.name.Substring(UIEventTrigger.current.name.Length - 1)) - 1;
    PlaySound(SeValues.SoundCanccel);

		Transform trnf = trnfPsvItem.Find("Passive" + (nIdx + 1));
		
		if (CGameProxy.Instance.FreePassiveItemList[nIdx].IsUse)
		{
			CGameProxy.Instance.FreePassiveItemList[nIdx].IsUse = false;
			trnf.Find("Check").gameObject.SetActive(false);
			m_nPssItemGold -= CGameProxy.Instance.FreePassiveItemList[nIdx].Price;
		}
		else
		{
			if (CGameProxy.Instance.CurrentGold < m_nPssItemGold + CGameProxy.Instance.FreePassiveItemList[nIdx].Price)
			{
				Alert("ゴールドが不足しています。");
				return;
			}
			
			CGameProxy.Instance.FreePassiveItemList[nIdx].IsUse = true;
			trnf.Find("Check").gameObject.SetActive(true);
			m_nPssItemGold += CGameProxy.Instance.FreePassiveItemList[nIdx].Price;
		}
		trnfPsvItem.Find("PassiveExplain/Label").GetComponent<UILabel>().text = CGameProxy.Instance.FreePassiveItemList[nIdx].Description;
	}
	#endregion

	//他ゲームよりの閲覧開始
	public void GoRandomVisit()
	{
		// Clears the target user and records "main" as the previous scene before loading the visit
		// scene.
		CGameProxy.Instance.VisitedUserId = string.Empty;
		CGameProxy.Instance.PreviousSceneName = "main";
		CGameProxy.Instance.ExeLoadLevelAsync("visit");
	}

	// --------------------------------------------
	// Twitter
	// --------------------------------------------
	public void TWProfile()
	{
	}

	public void TWSetProfile()
	{
		Transform trnfWindow = m_trnfRoot.Find("PanelWindow/Account");
		// Uses the same empty or "null" test as the ranking rows to choose between the placeholder
		// image and the downloaded texture.
		if(CGameProxy.Instance.ProfileImage != string.Empty && CGameProxy.Instance.ProfileImage != "null")
		{
			trnfWindow.Find("Image").gameObject.SetActive(false);
			trnfWindow.Find("Texture").gameObject.SetActive(true);
			
			StartCoroutine(LoadImage(trnfWindow.Find("Texture").GetComponent<UITexture>(), CGameProxy.Instance.ProfileImage));
		}
		else
		{
			trnfWindow.Find("Image").gameObject.SetActive(true);
			trnfWindow.Find("Texture").gameObject.SetActive(false);
		}
		
	}


}
