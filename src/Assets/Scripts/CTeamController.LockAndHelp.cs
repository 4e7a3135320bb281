/*
 * Team-screen UI handlers. They cover equipment lock toggles, the paged help panel, the top
 * resource bar, scene changes, the diamond-paid random level-up flow, the grid refresh and the
 * enchant-material picker. They share state through m_nScene/m_nOldScene: each popup saves the
 * current value in m_nOldScene, sets its own code, and restores the old value on close. The random
 * level-up runs in order: RandomLevelUpConfirm, then RandomLevelUp (which sets m_bClick and calls
 * the proxy), then RandomLevelUpFinishHandler, then the display coroutine, then
 * CloseRandomLevelUpResult. The result panel's tap trigger is switched between CloseEnchantResult
 * and CloseRandomLevelUpResult along the way.
 */
using System.Collections;
using UnityEngine;

public partial class CTeamController : MonoBehaviour
{
	#region public method
	public void SelectLock()
	{
		PlaySound(7);

		// The slot number is the last character of the clicked button's parent name, so a parent
		// named "Eqmt2" gives 2; only one digit is read.
		int nSelEqmt = int.Parse(UIButton.current.transform.parent.name.Substring(UIButton.current.transform.parent.name.Length - 1));

		Transform trnf = m_trnfRoot.Find("PanelEqmt");
		Transform trnfBg = trnf.Find("Bg");

		// Slots 1–3 map to the hero's AP, DP and HP equipment. Ticking a slot with no equipment
		// shows an alert, unticks its toggle and returns before m_nArrPrtct is touched.
		switch(nSelEqmt)
		{
		case 1:
			if(m_heroVO.EquipmentAp == null)
			{
				Alert("装備がありません。");

				UIToggle tglOff = trnfBg.Find("Eqmt" + nSelEqmt + "/Toggle").GetComponent<UIToggle>();
				tglOff.value = false;

				return;
			}
			break;
		case 2:
			if(m_heroVO.EquipmentDp == null)
			{
				Alert("装備がありません。");

				UIToggle tglOff = trnfBg.Find("Eqmt" + nSelEqmt + "/Toggle").GetComponent<UIToggle>();
				tglOff.value = false;

				return;
			}
			break;
		case 3:
			if(m_heroVO.EquipmentHp == null)
			{
				Alert("装備がありません。");

				UIToggle tglOff = trnfBg.Find("Eqmt" + nSelEqmt + "/Toggle").GetComponent<UIToggle>();
				tglOff.value = false;

				return;
			}
			break;
		}

		// Cost grows with MaxEnchant. For example, MaxEnchant 3 gives 5*3*2/2 = 15, plus 20 = 35.
		int nReqCost = ((5 * m_heroVO.MaxEnchant) * (m_heroVO.MaxEnchant - 1)) / 2;
		nReqCost += 20;
		
		int nActiveSlot = 0;
		
		// Rebuilds m_nArrPrtct from every toggle's current state (1 = locked, 0 = free), not just
		// from the clicked slot.
		for (int i = 0; i < 3; i++) 
		{
			UIToggle cbox = trnfBg.Find("Eqmt" + (i + 1) + "/Toggle").GetComponent<UIToggle>();
			if (cbox.value == true) 
			{
				m_nArrPrtct[i] = 1;
				
				nActiveSlot += (nReqCost * 5);
			} 
			else 
			{
				m_nArrPrtct[i] = 0;
			}
		}
		
		// This sum equals three times the per-slot amount only when all three toggles are on. With
		// cost 35, each checked slot adds 175 and three give 525. In that case the slot just
		// clicked is unticked and cleared, so at most two stay locked.
		if (nActiveSlot == (nReqCost * 5 * 3)) 
		{
			Alert("ロックは最大2か所まで可能です。");
			
			UIToggle cbox = trnfBg.Find("Eqmt" + nSelEqmt + "/Toggle").GetComponent<UIToggle>();
			cbox.value = false;

			m_nArrPrtct[nSelEqmt - 1] = 0;
			nActiveSlot -= (nReqCost * 5);
		}			
	}

	// ヘルプ
	public void OpenHelp()
	{
		Transform trnf = m_trnfRoot.Find("PanelHelp");

		// The topic follows the ':' in the button name, for example "…:Ench" selects help division
		// 0. An unknown topic leaves the page and division values as they were.
		switch(UIButton.current.name.Split(':')[1])
		{
		case "Ench":
			m_nMaxPg = 1;
			m_nCurPg = 1;

			m_nHelpDv = 0;

			break;
		case "Comp":
			m_nMaxPg = 1;
			m_nCurPg = 1;

			m_nHelpDv = 1;

			break;
		case "Act":
			m_nMaxPg = 1;
			m_nCurPg = 1;

			m_nHelpDv = 2;

			break;
		case "Eqmt":
			m_nMaxPg = 1;
			m_nCurPg = 1;

			m_nHelpDv = 3;

			break;
		case "Attr":
			m_nMaxPg = 1;
			m_nCurPg = 1;

			m_nHelpDv = 4;

			break;
		default:
			break;
		}

		// Every topic here has one page, so this branch hides both arrows.
		if(m_nCurPg == m_nMaxPg)
		{
			trnf.Find("Bg/ButtonLeft").gameObject.SetActive(false);
			trnf.Find("Bg/ButtonRight").gameObject.SetActive(false);
		}
		else
		{
			trnf.Find("Bg/ButtonLeft").gameObject.SetActive(false);
			trnf.Find("Bg/ButtonRight").gameObject.SetActive(true);
		}

		ProcessHelp();

		// Scene 90 marks help as open, and CloseHelp restores the saved value.
		m_nOldScene = m_nScene;
		m_nScene = 90;

		trnf.gameObject.SetActive(true);
	}

	void ProcessHelp()
	{
		Transform trnf = m_trnfRoot.Find("PanelHelp");

		// Shows the page counter, for example "1/1", then picks the sprite for the current
		// division and page. Only page 1 has an image for each topic, and "Attr" draws from a
		// different atlas.
		trnf.Find("Bg/Sprite/Label").GetComponent<UILabel>().text = m_nCurPg + "/" + m_nMaxPg;

		switch(m_nHelpDv)
		{
		case 0:
			switch(m_nCurPg)
			{
			case 1:
				ChangeHelpBackgroundImage("UIHelp01", "h_ench_bg1");
				break;
			default:
				break;
			}
			break;
		case 1:
			switch(m_nCurPg)
			{
			case 1:
				ChangeHelpBackgroundImage("UIHelp01", "h_comp_bg1");
				break;
			default:
				break;
			}
			break;
		case 2:
			switch(m_nCurPg)
			{
			case 1:
				ChangeHelpBackgroundImage("UIHelp01", "h_act_bg1");
				break;
			default:
				break;
			}
			break;
		case 3:
			switch(m_nCurPg)
			{
			case 1:
				ChangeHelpBackgroundImage("UIHelp01", "h_eqmt_bg1");
				break;
			default:
				break;
			}
			break;
		case 4:
			switch(m_nCurPg)
			{
			case 1:
				ChangeHelpBackgroundImage("UIHelp02", "h_team_bg1");
				break;
			default:
				break;
			}
			break;
		default:
			break;
		}
	}

	void ChangeHelpBackgroundImage(string sAtlasNm, string sSprtNm)
	{
		Transform trnf = m_trnfRoot.Find("PanelHelp");

		UISprite uiSprt = trnf.Find("Bg/Scn").GetComponent<UISprite>();
		// The atlas is loaded by name from m_bundleTuto each time, so the bundle must still be
		// loaded when help is shown.
		uiSprt.atlas = m_bundleTuto.Load(sAtlasNm, typeof(UIAtlas)) as UIAtlas;
		uiSprt.spriteName = sSprtNm;
	}

	/// <summary>
	/// Works like ChangeHelpBackgroundImage but targets the "Des" sprite under the background.
	/// </summary>
	void ChangeHelpForegroundText(string sAtlasNm, string sSprtNm)
	{
		Transform trnf = m_trnfRoot.Find("PanelHelp");
		
		UISprite uiSprt = trnf.Find("Bg/Scn/Des").GetComponent<UISprite>();
		uiSprt.atlas = m_bundleTuto.Load(sAtlasNm, typeof(UIAtlas)) as UIAtlas;
		uiSprt.spriteName = sSprtNm;
	}

	public void GoHelpPrev()
	{
		// The page is clamped to at least 1. The left arrow shows only past page 1, and the right
		// arrow shows only below m_nMaxPg.
		m_nCurPg--;

		if(m_nCurPg < 1)
		{
			m_nCurPg = 1;
		}

		if(m_nCurPg == 1)
		{
			m_trnfRoot.Find("PanelHelp/Bg/ButtonLeft").gameObject.SetActive(false);
		}
		else
		{
			m_trnfRoot.Find("PanelHelp/Bg/ButtonLeft").gameObject.SetActive(true);
		}

		if(m_nCurPg < m_nMaxPg)
		{
			m_trnfRoot.Find("PanelHelp/Bg/ButtonRight").gameObject.SetActive(true);
		}
		else
		{
			m_trnfRoot.Find("PanelHelp/Bg/ButtonRight").gameObject.SetActive(false);
		}
		
		ProcessHelp();
	}

	public void GoHelpNext()
	{
		// Mirror of GoHelpPrev: the page is clamped to at most m_nMaxPg and the arrows are updated
		// the same way.
		m_nCurPg++;
		
		if(m_nCurPg > m_nMaxPg)
		{
			m_nCurPg = m_nMaxPg;
		}
		
		if(m_nCurPg == 1)
		{
			m_trnfRoot.Find("PanelHelp/Bg/ButtonLeft").gameObject.SetActive(false);
		}
		else
		{
			m_trnfRoot.Find("PanelHelp/Bg/ButtonLeft").gameObject.SetActive(true);
		}
		
		if(m_nCurPg < m_nMaxPg)
		{
			m_trnfRoot.Find("PanelHelp/Bg/ButtonRight").gameObject.SetActive(true);
		}
		else
		{
			m_trnfRoot.Find("PanelHelp/Bg/ButtonRight").gameObject.SetActive(false);
		}
		
		ProcessHelp();
	}

	public void CloseHelp()
	{
		Transform trnf = m_trnfRoot.Find("PanelHelp");

		trnf.gameObject.SetActive(false);

		m_nScene = m_nOldScene;
	}

	// リソース系
	public void UpdateResourceHandler()
	{
		m_trnfTopUI.Find("Wing/Label").GetComponent<UILabel>().text = CGameProxy.Instance.CurrentWing + "/" + CGameProxy.Instance.MaxWing;
		m_trnfTopUI.Find("Wing/Label2").GetComponent<UILabel>().text = CGameProxy.Instance.WingSec;

		// "###,##0" adds group separators and keeps at least one digit: 1234567 becomes
		// "1,234,567" and 0 becomes "0".
		m_trnfTopUI.Find("Gold/Label").GetComponent<UILabel>().text = CGameProxy.Instance.CurrentGold.ToString("###,##0");
		m_trnfTopUI.Find("Diamond/Label").GetComponent<UILabel>().text = CGameProxy.Instance.CurrentDiamond.ToString("###,##0");
	}

	public void UpdateMessageHandler(string sCnts)
	{
		m_trnfRoot.Find("PanelMessage/Message/Label").GetComponent<UILabel>().text = sCnts;
		m_trnfRoot.Find("PanelMessage/Message").gameObject.SetActive(true);
	}

	void UpdatePostBoxHandler(bool bNew)
	{
		m_trnfRoot.Find("PanelTopUI/TopUI/Postbox/New").gameObject.SetActive(bNew);
	}

	public void GoHome()
	{
		// Each scene-leaving method sets m_nScene to 99 and hides the 3D character preview before
		// handing control to CGameProxy. "team" is passed as the scene to return to.
		m_nScene = 99;

		GameObject.Find("Charc Camera").transform.Find("Charc").gameObject.SetActive(false);
		
		CGameProxy.Instance.ExeLoadLevelAsync("main");
	}

	public void GoShopWing()
	{
		m_nScene = 99;

		GameObject.Find("Charc Camera").transform.Find("Charc").gameObject.SetActive(false);
		
		CGameProxy.Instance.GoShopWing("team");
	}

	public void GoShopGold()
	{
		m_nScene = 99;

		GameObject.Find("Charc Camera").transform.Find("Charc").gameObject.SetActive(false);
		
		CGameProxy.Instance.GoShopGold("team");
	}

	public void GoShopDiamond()
	{
		m_nScene = 99;

		GameObject.Find("Charc Camera").transform.Find("Charc").gameObject.SetActive(false);
		
		CGameProxy.Instance.GoShopDiamond("team");
	}

	public void GoShopExtend()
	{
		m_nScene = 99;

		GameObject.Find("Charc Camera").transform.Find("Charc").gameObject.SetActive(false);
		
		CGameProxy.Instance.GoShopExtend("team");
	}

	public void GoPost()
	{
		m_nScene = 99;

		GameObject.Find("Charc Camera").transform.Find("Charc").gameObject.SetActive(false);
		
		// The post screen is loaded directly, so the return scene is stored on the proxy first.
		CGameProxy.Instance.PreviousSceneName = "team";
		CGameProxy.Instance.ExeLoadLevelAsync("post");
	}

	public void GoShop()
	{
		m_nScene = 99;

		GameObject.Find("Charc Camera").transform.Find("Charc").gameObject.SetActive(false);
		
		CGameProxy.Instance.GoShopSummon("team");
	}

	/// <summary>
	/// Coroutine that hides the given panel after half a second.
	/// </summary>
	IEnumerator StartClosePanel(Transform trnfPnl)
	{
		yield return new WaitForSeconds(0.5f);
		
		trnfPnl.gameObject.SetActive(false);
	}

	// ヒーロー
	public void OpenHeroPopupHander()
	{
		// Characters from the sixth onward are parsed as a 1-based team slot and turned into a
		// TeamList index. Empty slots (null) do nothing.
		int nSelHero = int.Parse(UIEventTrigger.current.name.Substring(5)) - 1;
		
		if(CGameProxy.Instance.TeamList[nSelHero] != null)
		{
			m_nSelHeroNo = CGameProxy.Instance.TeamList[nSelHero].HeroNo;
			
			OpenHeroPopup(true);
		}
	}

	// ランダムレベルアップ
	public void RandomLevelUpConfirm()
	{
		// At max level, the preview camera is turned off and m_bRecvyCam is set before the alert
		// is shown.
		if(m_heroVO.Level == m_heroVO.MaxLevel)
		{
			GameObject.Find("Charc Camera").camera.enabled = false;
			m_bRecvyCam = true;

			Alert("最大レベルに達しています。");

			return;
		}

		int nCost = m_heroVO.RandomLevelUpDiaCount;
		
		m_nScene = 14;

		Transform trnfAlert = GameObject.Find("UI Root").transform.Find("PanelAlert/Bg/Sprite");
		
		UILabel uiLbl = trnfAlert.Find("Label").GetComponent<UILabel>();
		// Reuses the shared alert panel: the single OK button is hidden and Yes/No are shown. Yes
		// is wired to RandomLevelUp and No to CloseRandomLevelUpConfirm. Both paths remove these
		// handlers again, which restores the one-button layout.
		uiLbl.text = string.Format("ダイヤ{0}個を消費して\nジャンプLvUpをしますか？\n\n※1～9からランダムでLvUp", nCost);
		
		trnfAlert.Find("Button230").gameObject.SetActive(false);
		
		trnfAlert.Find("ButtonNo").gameObject.SetActive(true);
		UIButton uiBtn = trnfAlert.Find("ButtonNo").GetComponent<UIButton>();
		EventDelegate.Add(uiBtn.onClick, CloseRandomLevelUpConfirm);
		
		trnfAlert.Find("ButtonYes").gameObject.SetActive(true);
		uiBtn = trnfAlert.Find("ButtonYes").GetComponent<UIButton>();
		EventDelegate.Add(uiBtn.onClick, RandomLevelUp);
		
		GameObject.Find("Charc Camera").camera.enabled = false;
		
		trnfAlert.parent.parent.gameObject.SetActive(true);
	}

	public void CloseRandomLevelUpConfirm()
	{
		Transform trnfAlert = GameObject.Find("UI Root").transform.Find("PanelAlert/Bg/Sprite");
		
		trnfAlert.Find("Button230").gameObject.SetActive(true);
		
		trnfAlert.Find("ButtonNo").gameObject.SetActive(false);
		trnfAlert.Find("ButtonYes").gameObject.SetActive(false);
		
		trnfAlert.parent.parent.gameObject.SetActive(false);
		
		UIButton uiBtn = trnfAlert.Find("ButtonNo").GetComponent<UIButton>();
		EventDelegate.Remove(uiBtn.onClick, CloseRandomLevelUpConfirm);
		uiBtn = trnfAlert.Find("ButtonYes").GetComponent<UIButton>();
		EventDelegate.Remove(uiBtn.onClick, RandomLevelUp);
		
		GameObject.Find("Charc Camera").camera.enabled = true;
		
		// Scene 1 is set directly here rather than restored from m_nOldScene.
		m_nScene = 1;
	}

	public void RandomLevelUp()
	{
		// m_bClick blocks repeated Yes taps while the server request is pending.
		// RandomLevelUpFinishHandler clears it.
		if(m_bClick)
		{
			return;
		}

		int nCost = m_heroVO.RandomLevelUpDiaCount;

		// The diamond check happens here, after confirmation, against the cost the hero reports at
		// this moment.
		if(nCost > CGameProxy.Instance.CurrentDiamond)
		{
			GameObject.Find("Charc Camera").camera.enabled = false;
			m_bRecvyCam = true;

			Alert("ダイヤが不足しています。");
			
			return;
		}

		m_bClick = true;

		Transform trnfEnchRslt = m_trnfRoot.Find("PanelEnchResult");
		
		trnfEnchRslt.gameObject.SetActive(true);

		Transform trnfAlert = GameObject.Find("UI Root").transform.Find("PanelAlert/Bg/Sprite");
		
		trnfAlert.Find("Button230").gameObject.SetActive(true);
		
		trnfAlert.Find("ButtonNo").gameObject.SetActive(false);
		trnfAlert.Find("ButtonYes").gameObject.SetActive(false);
		
		trnfAlert.parent.parent.gameObject.SetActive(false);
		
		UIButton uiBtn = trnfAlert.Find("ButtonNo").GetComponent<UIButton>();
		EventDelegate.Remove(uiBtn.onClick, CloseRandomLevelUpConfirm);
		uiBtn = trnfAlert.Find("ButtonYes").GetComponent<UIButton>();
		EventDelegate.Remove(uiBtn.onClick, RandomLevelUp);
		
		// Scene 99 holds the screen while the proxy runs the level-up. The result comes back
		// through RandomLevelUpFinishHandler.
		m_nScene = 99;

		GameObject.Find("Charc Camera").transform.Find("Effect").gameObject.SetActive(false);
		
		CGameProxy.Instance.RandomLevelUp(m_heroVO.HeroNo);
	}

	void OpenMaxLvlRewards()
	{
		m_nOldScene = m_nScene;
		m_nScene = 15;

		m_trnfRoot.Find("PanelAcq").gameObject.SetActive(true);	
	
	}

	public void CloseMaxLvlRewards()
	{
		m_nScene = m_nOldScene;

		m_trnfRoot.Find("PanelAcq").gameObject.SetActive(false);
	}

	/// <summary>
	/// Completion callback: it releases the click guard and shows the result after a delay.
	/// </summary>
	void RandomLevelUpFinishHandler(int nRndLvl, bool bMaxLvl, int nAlarm)
	{
		m_bClick = false;

		StartCoroutine(DisplayRandomLevelUpHeroResult(nRndLvl, bMaxLvl, nAlarm));
	}
	
	IEnumerator DisplayRandomLevelUpHeroResult(int nRndLvl, bool bMaxLvl, int nAlarm)
	{
		// The one-second wait runs before any result UI appears. The max-level rewards panel opens
		// first, but the result view is still built afterward.
		yield return new WaitForSeconds(1.0f);

		if(bMaxLvl)
		{
			OpenMaxLvlRewards();
		}

		PlaySound(2);
		
		m_trnfRoot.Find("Camera3").camera.enabled = true;
		
		Transform trnfEnchRslt = m_trnfRoot.Find("PanelEnchResult");
		
		Transform trnfBg = trnfEnchRslt.Find("Bg");
		Transform trnfRslt = trnfBg.Find("Result");

		trnfRslt.Find("Bonus").GetComponent<UILabel>().text = string.Empty;
		
		trnfRslt.gameObject.SetActive(true);
		
		( m_trnfRoot.Find("PanelRandom/Rnd/Label") ).GetComponent<UILabel>().text = string.Format("Level UP +{0}", nRndLvl);

		m_trnfRoot.Find("PanelRandom").gameObject.SetActive(true);
		
		Camera cmr;
		cmr = GameObject.Find("Charc Camera").camera;
		cmr.enabled = true;
		// Zooms the preview camera in for the result view. CloseRandomLevelUpResult puts back size
		// 2.5 and the wider rect.
		cmr.orthographicSize = 1.8f;
		cmr.rect = new Rect(0.0f, -0.06f, 1.0f, 1.0f);
		
		Transform trnfParent = GameObject.Find("Charc Camera").transform.Find("Charc");
		trnfParent.localPosition = new Vector3(0.0285604f, -0.85f, 3.343755f);
		cmr.transform.Find("Charc").GetChild(0).localPosition = new Vector3(0.0f, 0.0f, 0.0f);
		
		// Destroy is deferred to the end of the frame, so the old model is still a child when the
		// new prefab instance is parented here.
		Destroy(trnfParent.GetChild(0).gameObject);
		
		Transform trnfCharc = Instantiate(m_heroVO.CharacterPrefab, trnfParent.position, trnfParent.rotation) as Transform;
		trnfCharc.parent = trnfParent;
		
		Transform trnfHero = trnfEnchRslt.Find("Bg/Result/HeroBg");

		trnfHero.Find("Nm").GetComponent<UILabel>().text = "[f7a60a]Lv" + m_heroVO.Level + "[-] " + m_heroVO.HeroName;

		for(int i = 0; i < 7; i++)
		{
			Transform trnfStar = trnfHero.Find("S" + (i + 1));
			trnfStar.Find("Sprite").gameObject.SetActive(false);
			if(i == 0)
			{
				UIAnchor anchor = trnfStar.GetComponent<UIAnchor>();
				// Centers the star row by shifting the first star 0.073 left for each extra slot.
				// For example, MaxEnchant 5 gives -0.292.
				anchor.relativeOffset.x = (m_heroVO.MaxEnchant - 1) * -0.073f;
			}
			
			// Of the seven star slots, only the first MaxEnchant are shown. Of those, the first
			// Enchant are filled.
			if(i < m_heroVO.MaxEnchant)
			{
				trnfStar.gameObject.SetActive(true);
				
				if(i < m_heroVO.Enchant)
				{
					trnfStar.GetComponent<UISprite>().spriteName = "ico_star";
				}
				else
				{
					trnfStar.GetComponent<UISprite>().spriteName = "ico_star_bg";
				}
			}
			else
			{
				trnfStar.gameObject.SetActive(false);
			}
		}
		
		Transform trnf = Instantiate(m_trnfEnchPrf, new Vector3(0.0f, 0.0f, 0.0f), Quaternion.identity) as Transform;
		// The name "effect" is how CloseRandomLevelUpResult finds and destroys this instance.
		trnf.name = "effect";
		trnf.parent = trnfBg;
		trnf.localScale = new Vector3(640.0f, 640.0f, 1.0f);
		trnf.localPosition = new Vector3(0.0f, -400.0f, 0.0f);
		
		UIEventTrigger uiTrg = trnfRslt.Find("Sprite").GetComponent<UIEventTrigger>();
		// Points the shared result-panel tap at the random level-up close handler. StartCloseEvent
		// switches it back to CloseEnchantResult.
		EventDelegate.Remove(uiTrg.onClick, CloseEnchantResult);
		EventDelegate.Add(uiTrg.onClick, CloseRandomLevelUpResult);

		if(nAlarm > 0)
		{
			UIButton uiBtn = m_trnfRoot.Find("PanelAlarm/Sprite/ButtonClose").GetComponent<UIButton>();
			// Removing before adding keeps exactly one CloseAlarm handler however often an alarm
			// is shown.
			EventDelegate.Remove(uiBtn.onClick, CloseAlarm);
			EventDelegate.Add(uiBtn.onClick, CloseAlarm);
			
			m_trnfRoot.Find("PanelAlarm").gameObject.SetActive(true);
		}

		trnfRslt.Find("Sprite").GetComponent<BoxCollider>().enabled = true;
		trnfRslt.Find("Sprite1").gameObject.SetActive(true);
	}
	
	public void CloseRandomLevelUpResult()
	{
		m_trnfRoot.Find("Camera3").camera.enabled = false;
		
		m_trnfRoot.Find("PanelRandom").gameObject.SetActive(false);
		
		Transform trnfRslt = m_trnfRoot.Find("PanelEnchResult/Bg/Result");
		trnfRslt.Find("Sprite").GetComponent<BoxCollider>().enabled = false;
		trnfRslt.gameObject.SetActive(false);
		trnfRslt.Find("Sprite1").gameObject.SetActive(false);
		
		// Find returns null if no effect was created, so destruction is guarded.
		Transform trnf = m_trnfRoot.Find("PanelEnchResult/Bg/effect");
		if(trnf != null)
		{
			Destroy(trnf.gameObject);
		}

		Camera cmr;
		cmr = GameObject.Find("Charc Camera").camera;
		cmr.enabled = false;
		cmr.orthographicSize = 2.5f;
		cmr.rect = new Rect(-0.88f, -0.125f, 2.0f, 1.0f);
		
		m_trnfRoot.Find("PanelEnchResult").gameObject.SetActive(false);
		
		UpdateHero();
		
		// Puts the preview model back at its normal team-screen position and facing after
		// UpdateHero.
		cmr.transform.Find("Charc").localPosition = new Vector3(0.0f, 0.0f, 3.0f);
		cmr.transform.Find("Charc").localEulerAngles = new Vector3(0.0f, -180.0f, 0.0f);
		cmr.transform.Find("Charc").GetChild(0).localPosition = new Vector3(0.53f, 0.0f, 0.0f);

		GameObject.Find("Charc Camera").camera.enabled = true;
		
		UISprite uiSprt = trnfRslt.GetComponent<UISprite>();
		uiSprt.spriteName = "blank";
		
		m_uiSprtEnchStar = null;
		
		m_nScene = 1;
		
		// Started by name. The handler swap waits 0.5 s, so the tap that closed this panel does
		// not also fire CloseEnchantResult.
		StartCoroutine("StartCloseEvent");
	}
	
	IEnumerator StartCloseEvent()
	{
		yield return new WaitForSeconds(0.5f);

		Transform trnfRslt = m_trnfRoot.Find("PanelEnchResult/Bg/Result");
		
		UIEventTrigger uiTrg = trnfRslt.Find("Sprite").GetComponent<UIEventTrigger>();
		EventDelegate.Remove(uiTrg.onClick, CloseRandomLevelUpResult);
		EventDelegate.Add(uiTrg.onClick, CloseEnchantResult);
	}

	void ClearGrid(Transform tranfGrid, int nOffy)
	{
		// Always destroys child 0. DestroyImmediate removes it at once, so the next child moves to
		// index 0. The count is captured before the loop because childCount shrinks.
		int nClone = tranfGrid.childCount;
		for(int i = 0; i < nClone; i++)
		{
			DestroyImmediate(tranfGrid.GetChild(0).gameObject);
		}
		
		tranfGrid.GetComponent<UIGrid>().Reposition();
		tranfGrid.parent.GetComponent<UIPanel>().Refresh();
		// Scrolls the clip panel back to its origin, using nOffy as the vertical clip offset.
		tranfGrid.parent.position = new Vector3(0.0f, 0.0f, 0.0f);
		tranfGrid.parent.GetComponent<UIPanel>().clipOffset = new Vector2(0.0f, (float)nOffy);
	}
	
	public void CloseActiveItemTooltip()
	{
		UIEventTrigger.current.gameObject.SetActive(false);
	}

	// ヒーロー
	void Refresh()
	{
		UIGrid uiGrid = m_trnfGrid.GetComponent<UIGrid>();

		// Fills the visible slots with heroes starting at row m_nTeamRow (four per row). For
		// example, row 2 makes slot i show HeroList[8 + i]. Slots past the end of the list are
		// left unchanged.
		int nCnt = m_nTeamMaxLine * uiGrid.maxPerLine;
		int nStartpos = m_nTeamRow * 4;

		for(int i = 0; i < nCnt; i++)
		{
			if(nStartpos < CGameProxy.Instance.HeroList.Count)
			{
				UISprite uiSprt = m_trnfGrid.GetChild(i).GetComponent<UISprite>();
				uiSprt.depth = 1;
				// Names look like "005:Item:<HeroNo>". "00#" pads the list index to three digits.
				uiSprt.name = nStartpos.ToString("00#") + ":Item:" + CGameProxy.Instance.HeroList[nStartpos].HeroNo;

				DisplayHero(uiSprt.transform.Find("Charc"), CGameProxy.Instance.HeroList[nStartpos]);
			}

			nStartpos++;
		}

		m_trnfGrid.GetComponent<UIGrid>().Reposition();
	}

	public IEnumerator PlayOneShot()
	{
		m_ani = m_trnfSel.GetComponent<Animator>();

		// The flag is set for one frame and then cleared, so the Animator sees a short pulse.
		m_ani.SetBool("IsTouch", true);
		yield return null;
		m_ani.SetBool("IsTouch", false);
	}

	// エンチャント素材
	public void OpenEnchantItem()
	{
		Transform trnf = m_trnfRoot.Find("PanelEnch/PanelEnchItem");

		m_nOldScene = m_nScene;
		// Scene 16 while the enchant-material panel is open, restored by CloseEnchantItem.
		m_nScene = 16;

		int n1 = 0;
		int n2 = 0;
		
		CItemVO vo;
		// Slot 1 shows the owned count of item 10301 with the name and description of goods 30.
		// Slot 2 shows item 10302 with goods 38. A missing item counts as 0.
		vo = CGameProxy.Instance.GetItemVO(10301);
		if(vo != null)
		{
			n1 = vo.Count;
		}
		
		CGoodsVO goodsvo;
		goodsvo = CGameProxy.Instance.GetGoods(30);

		// No material is selected on open. SelectEnchantItem sets one.
		m_nSelEnchItem = 0;

		Transform trnfItem = trnf.Find("Sprite/Bg/Item:1");
		trnfItem.transform.Find("Sprite").gameObject.SetActive(false);
		trnfItem.Find("Img/Label").GetComponent<UILabel>().text = "x" + n1;
		trnfItem.Find("Nm/Label").GetComponent<UILabel>().text = goodsvo.GoodsName;
		trnfItem.Find("Des").GetComponent<UILabel>().text = goodsvo.Description;

		UIAnchor uiAnc = trnf.Find("Sprite/ButtonClose").GetComponent<UIAnchor>();
		
		vo = CGameProxy.Instance.GetItemVO(10302);
		if(vo != null)
		{
			n2 = vo.Count;
		}

		goodsvo = CGameProxy.Instance.GetGoods(38);

		trnfItem = trnf.Find("Sprite/Bg/Item:2");
		trnfItem.transform.Find("Sprite").gameObject.SetActive(false);
		trnfItem.Find("Img/Label").GetComponent<UILabel>().text = "x" + n2;
		trnfItem.Find("Nm/Label").GetComponent<UILabel>().text = goodsvo.GoodsName;
		trnfItem.Find("Des").GetComponent<UILabel>().text = goodsvo.Description;

		uiAnc = trnf.Find("Sprite/ButtonClose").GetComponent<UIAnchor>();
		
		// With neither material owned, Use is replaced by a shop button.
		if(n1 == 0 && n2 == 0)
		{
			trnf.Find("Sprite/ButtonUse").gameObject.SetActive(false);
			trnf.Find("Sprite/ButtonShop").gameObject.SetActive(true);
		}
		else
		{
			trnf.Find("Sprite/ButtonUse").gameObject.SetActive(true);
			trnf.Find("Sprite/ButtonShop").gameObject.SetActive(false);
		}

		trnf.gameObject.SetActive(true);
	}

	public void SelectEnchantItem()
	{
		int nItemSlot;
		// The slot comes from the text after ':' in names like "Item:2", giving item id 10302.
		nItemSlot = int.Parse(UIEventTrigger.current.name.Split(':')[1]);

		Transform trnf = UIEventTrigger.current.transform.parent;
		for(int i = 0; i < trnf.childCount; i++)
		{
			// Clears the selection highlight on every sibling except the tapped one, which is
			// highlighted below.
			if(trnf.GetChild(i) != UIEventTrigger.current.transform)
			{
				trnf.GetChild(i).transform.Find("Sprite").gameObject.SetActive(false);
			}
		}
		
		int n1 = 0;
		CItemVO vo;
		vo = CGameProxy.Instance.GetItemVO(10300 + nItemSlot);
		if(vo != null)
		{
			n1 = vo.Count;
		}

		UIEventTrigger.current.transform.Find("Sprite").gameObject.SetActive(true);
		m_nSelEnchItem = 10300 + nItemSlot;
	}
	
	public void CloseEnchantItem()
	{
		Transform trnf = m_trnfRoot.Find("PanelEnch/PanelEnchItem");
		m_nScene = m_nOldScene;
		trnf.gameObject.SetActive(false);
	}
	#endregion
}
