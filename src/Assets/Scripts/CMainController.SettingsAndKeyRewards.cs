/*
 * Drives the main screen's popup panels: the settings toggles, the slide menu, the team and
 * skill-upgrade confirmations, the free-battle field panel, treasure-key rewards, the tutorial
 * list and the buff-skill panel. Most entry points are NGUI callbacks that read the sender from
 * UIButton.current, UIToggle.current or UITweener.current. Each popup records which screen is open
 * in m_nScene. The shared PanelAlert dialog is rewired for each confirmation by adding its Yes/No
 * handlers on open and removing them on close. Key rewards flow from SelectKeyReward through
 * CGameProxy.SelectKeyReward to SelectKeyRewardFinishHandler, which starts the StartOpenBox
 * animation; m_nSelKeyItemCd carries the chosen key across these steps.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

/**
 * @class	CMainController
 * 
 * @brief	게임 메인 처리 클래스.
 * 
 * @date	2014-01-16
 */
public partial class CMainController : MonoBehaviour
{
	/**
	 * @brief	설정창 닫기 처리.
	 * 
	 * @date	2014-02-08
	 */
	public void CloseSettings()
	{
		// The panel fades and shrinks by playing its scale and alpha tweens in reverse;
		// StartClosePanel receives the panel transform to finish the close.
		Transform trnfPnl = m_trnfRoot.Find("PanelSettings");
		TweenScale twScale = trnfPnl.GetComponent<TweenScale>();
		twScale.PlayReverse();
		twScale.enabled = true;
		TweenAlpha twAlpha = trnfPnl.GetComponent<TweenAlpha>();
		twAlpha.PlayReverse();
		twAlpha.enabled = true;

		StartCoroutine("StartClosePanel", trnfPnl);
		m_nScene = 0;

		//설정 조정
		string strPS = PlayerPrefs.GetString("NotiState");
		CGameProxy.Instance.Mobblo.Params("data", strPS);
		CGameProxy.Instance.Mobblo.Params("gcd", CDefine.GAME_ID);
		CGameProxy.Instance.Mobblo.Invoke("UpdGameUserNotiRcvYn");
	}

	/**
	 * @brief	노티체인지.
	 * 			온 오프 설정 기능.
	 * @date	2014-04-15
	 */
	public void ChangeNoti()
	{
		// In a toggle group this handler fires for the toggle turning off as well as the one
		// turning on, so only the activated toggle (value true) is handled.
		if( UIToggle.current.value == true )
		{
			// While m_bF3 is set, one activation is consumed without saving, and the flag is
			// cleared so later activations are saved.
			if( m_bF3 == true )
			{
				m_bF3 = false;
				return;
			}

			if( UIToggle.current.name == "ToggleOn" )
			{
				PlayerPrefs.SetString("NotiState", "Y");
			}
			else if( UIToggle.current.name == "ToggleOff" )
			{
				PlayerPrefs.SetString("NotiState", "N");
			}
		}
	}

	/**
	 * @brief	BGM 체인지.
	 * 			온 오프 설정 기능.
	 * @date	2014-03-19
	 */
	public void ChangeBGM()
	{
		// Same pattern as ChangeNoti: only the toggle turning on is handled, and the m_bF1 flag
		// swallows one activation.
		if( UIToggle.current.value == true ) 
		{
			if( m_bF1 == true )
			{
				m_bF1 = false;
				return;
			}

			string strBGM = "N";
			if( UIToggle.current.name == "ToggleOn" )
			{
				// Any toggle other than "ToggleOn" counts as off: the GameController audio source
				// is paused rather than stopped, and "N" is reported.
				GameObject.Find("GameController").audio.Play();
				strBGM = "Y";
			} 
			else 
			{
				GameObject.Find("GameController").audio.Pause();
			}
			
			CGameProxy.Instance.ChangeBGM(strBGM);
		}
	}

	/**
	 * @brief	SND 체인지.
	 * 			온 오프 설정 기능.
	 * @date	2014-03-19
	 */
	public void ChangeSND()
	{
		// Same guard as ChangeBGM, but using m_bF2; no audio source is touched here, only the
		// "Y"/"N" value is passed to the proxy.
		if( UIToggle.current.value == true ) 
		{
			if( m_bF2 == true )
			{
				m_bF2 = false;
				return;
			}

			string strSND = "N";
			if( UIToggle.current.name == "ToggleOn" )
			{ 
				strSND = "Y";
			} 
			
			CGameProxy.Instance.ChangeSND(strSND); 
		}
	}

	/**
	 * @brief	Tween 리셋 처리.
	 * 
	 * @date	2014-01-21
	 */
	public void ResetTweener()
	{
		// Runs as a tween's finish callback: it hides the tweened object, rewinds it and
		// re-enables the tweener so the next showing plays from the start, then clears the
		// notice-in-progress flag.
		UITweener.current.gameObject.SetActive(false);
		UITweener.current.ResetToBeginning();
		UITweener.current.enabled = true;
		m_bNowNotice = false;
	}

	/**
	 * @brief	슬라이드 메뉴 이동.
	 * 
	 * @date	2014-01-21
	 */
	public void MoveSlideMenu()
	{
		UIButton btn = UIButton.current;

		Transform trnfTwn = m_trnfRoot.Find("SMenu");
		TweenPosition twPos = trnfTwn.GetComponent<TweenPosition>();
		twPos.duration = 0.3f;

		// A local x of 0 means the menu is fully shown. It then slides out to x = -353; otherwise
		// it slides back in to 0. The button sprite is swapped for every state so hover and press
		// never show the other icon.
		if( trnfTwn.transform.localPosition.x == 0 ) 
		{
			twPos.from = new Vector3(0f, 0f, 0f);
			twPos.to = new Vector3(-353f, 0f, 0f);
			btn.normalSprite = "BtnSub02";
			btn.hoverSprite = "BtnSub02";
			btn.pressedSprite = "BtnSub02";
			btn.disabledSprite = "BtnSub02";
		}
		else 
		{
			twPos.from = new Vector3(-353f, 0f, 0f);
			twPos.to = new Vector3(0f, 0f, 0f);
			btn.normalSprite = "BtnSub01";
			btn.hoverSprite = "BtnSub01";
			btn.pressedSprite = "BtnSub01";
			btn.disabledSprite = "BtnSub01";

			// Opening the menu also hides the "Cnt" badge under the menu button.
			Transform trnf = m_trnfRoot.Find("SMenu/Sprite/Button/Cnt");
			trnf.gameObject.SetActive(false);
		}
		
		twPos.ResetToBeginning();
		twPos.enabled = true;
	}

	/**
	 * @brief	용병영입.
	 * 
	 * @date	2014-02-20
	 */
	public void GoHeroInfo()
	{
		string btnName = UIButton.current.name;
		// The hero slot index comes from the last character of the button name, e.g. a name ending
		// in "3" gives index 2. Only one digit is read, so this covers slots 1 to 9.
		int nSelIdx = int.Parse(btnName.Substring(btnName.Length - 1)) - 1;
		CGameProxy.Instance.DirHeroIndex = nSelIdx;
		// Scene code 99 is set before the async load of "team"; "main" is stored so the team scene
		// knows where it came from.
		m_nScene = 99;
		CGameProxy.Instance.PreviousSceneName = "main";
		CGameProxy.Instance.ExeLoadLevelAsync("team");
	}

	/**
	 * @brief	팀관리 확인.
	 * 
	 * @date	2014-02-20
	 */
	public void ConfirmTeam()
	{
		// Reuses the shared alert dialog: the single Button230 is hidden and the Yes/No pair is
		// shown and wired to GoTeam and CloseConfirmTeam.
		Transform trnfPnl = m_trnfRoot.Find("PanelAlert/Bg/Sprite");
		UILabel lblAlert = trnfPnl.Find("Label").GetComponent<UILabel>();
		lblAlert.text = "チームが編成されていません。\n\nチーム管理に移動しますか？";
		trnfPnl.Find("Button230").gameObject.SetActive(false);
		trnfPnl.Find("ButtonNo").gameObject.SetActive(true);
		UIButton uiButton = trnfPnl.Find("ButtonNo").GetComponent<UIButton>();
		EventDelegate.Add(uiButton.onClick, CloseConfirmTeam);
		trnfPnl.Find("ButtonYes").gameObject.SetActive(true);
		uiButton = trnfPnl.Find("ButtonYes").GetComponent<UIButton>();
		EventDelegate.Add(uiButton.onClick, GoTeam);
		trnfPnl.parent.parent.gameObject.SetActive(true);
		// Scene code 7 marks the team confirmation as open; CloseConfirmTeam resets it to 0.
		m_nScene = 7;
	}

	/**
	 * @brief	팀관리 확인 닫기.
	 * 
	 * @date	2014-02-20
	 */
	public void CloseConfirmTeam()
	{
		Transform trnfPnl = m_trnfRoot.Find("PanelAlert/Bg/Sprite");
		// Restores the dialog to its single-button layout.
		trnfPnl.Find("Button230").gameObject.SetActive(true);
		trnfPnl.Find("ButtonNo").gameObject.SetActive(false);
		trnfPnl.Find("ButtonYes").gameObject.SetActive(false);
		trnfPnl.parent.parent.gameObject.SetActive(false);

		// Both handlers are detached so the next use of the shared dialog does not also fire this
		// confirmation's actions.
		UIButton uiButton = trnfPnl.Find("ButtonNo").GetComponent<UIButton>();
		EventDelegate.Remove(uiButton.onClick, CloseConfirmTeam);
		uiButton = trnfPnl.Find("ButtonYes").GetComponent<UIButton>();
		EventDelegate.Remove(uiButton.onClick, GoTeam);

		m_nScene = 0;
	}

	/**
	 * @brief	프리배틀 정보불러오기핸들러.
	 * 
	 * @date	2014-02-04
	 */
	private void GetFreeBattleInfoFinishHandler()
	{
		//필드 데이터 처리
		Transform trnfPnl = m_trnfRoot.Find("PanelField");

		Transform trnfBg = trnfPnl.Find("Bg/MainSprite/SubBG1");
		//맵 이동됨
		trnfBg.Find("LocationSprite/LocationLabel").GetComponent<UILabel>().text = CGameProxy.Instance.SceneVO.Name;
		// Picks one of three difficulty icons from the scene number: SceneNo 5 gives 5 % 3 = 2,
		// "free_difficulty_2"; SceneNo 6 gives 0, which is mapped to 3.
		int nMod = CGameProxy.Instance.SceneVO.SceneNo % 3;
		if( nMod == 0 )
		{
			nMod = 3;
		}
		trnfBg.Find("LocationSprite/LevelIconSprite").GetComponent<UISprite>().spriteName = "free_difficulty_" + nMod;

		//패시브아이템 골드량 조정
		int nSum = 0;
		// Totals the price of every passive item marked in use.
		for( int i = 0; i < CGameProxy.Instance.FreePassiveItemList.Count; i++ )
		{
			if( CGameProxy.Instance.FreePassiveItemList[i].IsUse == true )
			{
				nSum += CGameProxy.Instance.FreePassiveItemList[i].Price;
			}
		}

		// If the current gold cannot cover that total, every selection is cleared instead of
		// dropping only some of them.
		if( CGameProxy.Instance.CurrentGold < nSum )
		{
			for( int i = 0; i < CGameProxy.Instance.FreePassiveItemList.Count; i++ )
			{
				CGameProxy.Instance.FreePassiveItemList[i].IsUse = false;
			}
		}

		//패시브
		Transform trnfTmp1 = trnfBg.Find("PassiveItemSprite");
		// m_nPssItemGold is rebuilt from scratch, so after this loop it equals the price of the
		// passive items still selected.
		m_nPssItemGold = 0;
		for( int i = 0; i < CGameProxy.Instance.FreePassiveItemList.Count; i++ )
		{
			// Slot objects are named Passive1, Passive2, ... and must exist for every entry in
			// FreePassiveItemList.
			Transform trnfTmp2 = trnfTmp1.Find("Passive" + (i + 1));

			trnfTmp2.Find("GoldSprite/Label").GetComponent<UILabel>().text = CGameProxy.Instance.FreePassiveItemList[i].Price.ToString("###,###");
			if( CGameProxy.Instance.FreePassiveItemList[i].IsUse == true )
			{
				trnfTmp2.Find("Check").gameObject.SetActive(true);
				m_nPssItemGold += CGameProxy.Instance.FreePassiveItemList[i].Price;
			}
			else
			{
				trnfTmp2.Find("Check").gameObject.SetActive(false);
			}
		}

		//용병
		Transform trnfMercPanel = trnfPnl.Find("Bg/MainSprite/SubBG2");
		Transform trnfMercPnl = trnfMercPanel.Find("PanelMerc/Grid");
		UIGrid mercPnlGrid = trnfMercPnl.GetComponent<UIGrid>();
		int nCnt = trnfMercPnl.childCount;
		// Existing grid children are reused by position and new ones are instantiated from
		// m_trnfItemPrf only when the list is longer than the grid. Each row is renamed "M:" with
		// a two-digit index, e.g. "M:07".
		for( int i = 0; i < CGameProxy.Instance.MercenaryList.Count; i++ )
		{
			Transform trnfMerc = null;

			if( i < nCnt )
			{
				trnfMerc = trnfMercPnl.GetChild(i);
			}
			else
			{
				trnfMerc = Instantiate(m_trnfItemPrf, new Vector3(0f, 0f, 0f), Quaternion.identity) as Transform;
				trnfMerc.parent = trnfMercPnl;
				trnfMerc.localScale = new Vector3(0.66f, 0.66f, 0.66f);
			}

			trnfMerc.name = "M:" + i.ToString("0#");

			Transform trnfMercCharc = trnfMerc.Find("Charc");
			DisplayHero(trnfMercCharc, CGameProxy.Instance.MercenaryList[i]);
		}

		//여분은 제거
		if( nCnt > CGameProxy.Instance.MercenaryList.Count )
		{
			// Extra rows are destroyed from the last child backward. DestroyImmediate takes them
			// out of the hierarchy at once, so Reposition below lays out only the live rows.
			int nDelCnt = nCnt - CGameProxy.Instance.MercenaryList.Count;
			for( int i = 0; i < nDelCnt; i++ )
			{
				Transform trnf = trnfMercPnl.GetChild(nCnt - (i + 1));
				DestroyImmediate(trnf.gameObject); 
			}
		}
		mercPnlGrid.Reposition();

		// With at least one mercenary the first is preselected; with none the "NoHero" placeholder
		// is shown.
		if( CGameProxy.Instance.MercenaryList.Count > 0 )
		{
			CGameProxy.Instance.SelectedMercenaryIndex = 0;

			trnfMercPanel.Find("NoHero").gameObject.SetActive(false);
		}
		else
		{
			trnfMercPanel.Find("NoHero").gameObject.SetActive(true);
		}

		//키
		Transform trnfKeyPanel = trnfPnl.Find("Bg/MainSprite/SubBG3");
		// Each key count defaults to 0 when the proxy has no item VO for that code; 10101, 10102
		// and 10103 feed the gold, silver and bronze labels.
		int nCnt0 = 0;
		CItemVO itemVO = CGameProxy.Instance.GetItemVO(10101);
		if( itemVO != null )
		{
			nCnt0 = itemVO.Count;
		}
		trnfKeyPanel.Find("Key/GoldSprite/CntLabel").GetComponent<UILabel>().text = nCnt0.ToString("#,##0");
		int nCnt1 = 0;
		itemVO = CGameProxy.Instance.GetItemVO(10102);
		if( itemVO != null )
		{
			nCnt1 = itemVO.Count;
		}
		trnfKeyPanel.Find("Key/SilverSprite/CntLabel").GetComponent<UILabel>().text = nCnt1.ToString("#,##0");
		int nCnt2 = 0;
		itemVO = CGameProxy.Instance.GetItemVO(10103);
		if( itemVO != null )
		{
			nCnt2 = itemVO.Count;
		}
		trnfKeyPanel.Find("Key/BronzeSprite/CntLabel").GetComponent<UILabel>().text = nCnt2.ToString("#,##0");

		// The panel is activated only after every section has been filled.
		trnfPnl.gameObject.SetActive(true);
	}

	/**
	 * @brief	영웅 디스플레이 처리.
	 * 
	 * @date	2014-02-20
	 * 
	 * @param	trnfCharc	trnf 캐릭터.
	 * @param	heroVO  	CHeroVO VO.
	 */
	public void DisplayHero(Transform trnfCharc, CHeroVO heroVO)
	{
		// The parent sprite's depth is the base for layering: portrait +1, level label +2, frame
		// +19 and stars +20 to +26, so stars draw over the frame and the frame over the portrait.
		int depth = trnfCharc.parent.GetComponent<UISprite>().depth;
		trnfCharc.parent.Find("Frame").GetComponent<UISprite>().spriteName = "team_slot_fram_" + heroVO.AttributeType;
		UISprite uiSprite = trnfCharc.GetComponent<UISprite>();

		// The atlas is chosen from the first three characters of ImageName, which must be at least
		// three characters long, and is loaded from the m_bundleUIChar bundle.
		uiSprite.atlas = m_bundleUIChar.Load("UICharacter" + heroVO.ImageName.Substring(0, 3), typeof(UIAtlas)) as UIAtlas;
		uiSprite.spriteName = heroVO.ImageName;
		uiSprite.depth = depth + 1;

		trnfCharc.Find("New").gameObject.SetActive(heroVO.IsNew);

		trnfCharc.Find("Lv").gameObject.SetActive(true);
		UILabel lbl = trnfCharc.Find("Lv").GetComponent<UILabel>();
		lbl.text = "Lv" + heroVO.Level;
		lbl.depth = depth + 2;

		//희귀도 숫자 
		Transform trnfNum1 = trnfCharc.Find("Num1");
		// The rarity number is always hidden here; rarity is shown only through stars.
		trnfNum1.gameObject.SetActive(false);

		//희귀도 별
		for( int i = 0; i < 7; i++ ) 
		{
			Transform trnfTmp = trnfCharc.Find("S" + (i + 1));

			if( i < heroVO.MaxEnchant )
			{
				trnfTmp.gameObject.SetActive(true);
				UISprite starSprite = trnfTmp.GetComponent<UISprite>();
				starSprite.depth = depth + (20 + i);

				if( i < heroVO.Enchant )
				{
					starSprite.spriteName = "ico_star";
				}
				else
				{
					starSprite.spriteName = "ico_star_bg";
				}
			}
			else
			{
				trnfTmp.gameObject.SetActive(false);
			}
		}
		trnfCharc.parent.Find("Frame").GetComponent<UISprite>().depth = depth + 19;
	}

	/**
	 * @brief	열쇠 클릭 처리.
	 * 
	 * @date	2014-03-06
	 */
	public void SelectKeyReward()
	{
		string strName = UIButton.current.name;
		// Key buttons are named "prefix:itemCode", and the part after the colon is the key's item
		// code. It is stored so ReSelectKeyReward and the finish handler use the same key.
		m_nSelKeyItemCd = int.Parse(strName.Split(':')[1]);

		CItemVO itemVO = CGameProxy.Instance.GetItemVO(m_nSelKeyItemCd);
		// A missing item VO and a count of 0 are both treated as having no key, and the request is
		// not sent.
		if( itemVO == null || itemVO.Count == 0 )
		{
			Alert("トレジャーキーが不足しています。");
			return;
		}

		CGameProxy.Instance.SelectKeyReward(m_nSelKeyItemCd);
	}

	/**
	 * @brief	열쇠 다시 클릭 처리.
	 * 
	 * @date	2014-03-06
	 */
	public void ReSelectKeyReward()
	{
		CItemVO itemVO = CGameProxy.Instance.GetItemVO(m_nSelKeyItemCd);
		if( itemVO == null || itemVO.Count == 0 )
		{
			Alert("トレジャーキーが不足しています。");
			return;
		}
		// The retry button stays disabled until StartOpenBox re-enables it at the end of the
		// opening animation.
		UIButton.current.isEnabled = false;
		CGameProxy.Instance.SelectKeyReward(m_nSelKeyItemCd);
	}

	/**
	 * @brief	열쇠 보상 선택 완료핸들러.
	 * 
	 * @date	2014-03-07
	 * 
	 * @param	nSelItemCd	int 선택된 아이템CD.
	 * @param	nItemCnt  	int 아이템카운트.
	 * @param	heroVO	  	CHeroVO 영웅VO.
	 */
	private void SelectKeyRewardFinishHandler(int nSelItemCd, int nItemCnt, CHeroVO heroVO)
	{
		// Scene code 4 marks the reward popup as open; CloseKeyReward sets it back to 3.
		m_nScene = 4;

		//아이템 정보
		Transform trnfPnl = m_trnfRoot.Find("PanelBoxReward");
		Transform trnfBg = trnfPnl.Find("Bg");
		Transform trnfTmpt = trnfBg.Find("Item1");
		// The reward item starts shrunk to a tenth at y = 64, before the tweens in StartOpenBox
		// run.
		trnfTmpt.localScale = new Vector3(0.1f, 0.1f, 0f);
		trnfTmpt.localPosition = new Vector3(0, 64, 0f);

		Transform trnfTmp1 = trnfTmpt.Find("Hero");
		Transform trnfTmp2 = trnfTmpt.Find("Img");
		// A non-null heroVO means the reward is a hero, shown with its portrait; otherwise the
		// item image and label are shown.
		if( heroVO != null ) 
		{
			trnfTmp2.gameObject.SetActive(false);
			trnfTmp1.gameObject.SetActive(true);

			//영웅
			UISprite HeroCharcSpr = trnfTmp1.Find("Charc").transform.GetComponent<UISprite>(); 
			// Unlike DisplayHero, the atlas here comes from Resources.Load, and every star shows
			// the empty background up to the hero's maxEnchant.
			HeroCharcSpr.atlas = Resources.Load("UICharacter" + heroVO.Character.imageName.Substring(0, 3), typeof(UIAtlas)) as UIAtlas;
			HeroCharcSpr.spriteName = heroVO.Character.imageName;
			
			//희귀도 별
			for( int i = 0; i < 7; i++ )
			{
				Transform trnfTmp3 = trnfTmp1.Find("Charc/S" + (i + 1));
				
				if( i < heroVO.Character.maxEnchant )
				{
					trnfTmp3.gameObject.SetActive(true);
					UISprite starSprite = trnfTmp3.GetComponent<UISprite>();
					starSprite.spriteName = "ico_star_bg";
				}
				else
				{
					trnfTmp3.gameObject.SetActive(false);
				} 
			}
		}
		else
		{
			trnfTmp2.gameObject.SetActive(true);
			trnfTmp1.gameObject.SetActive(false);

			//나머지
			UISprite image = trnfTmp2.GetComponent<UISprite>();
			UILabel txt = trnfTmp2.Find("Label").GetComponent<UILabel>();
			// Only item codes 0, 10000 and 20001 set the image and text; any other code leaves
			// what the previous reward displayed.
			switch( nSelItemCd )
			{
				case 0: // 아이템1
					image.spriteName = "gold";
					txt.text = "ゴールド " + nItemCnt;
					break;
				case 10000: // 아이템2
					CItemVO itemVO = CGameProxy.Instance.GetItemVO(nSelItemCd);
					image.spriteName = "jewel";
					txt.text = itemVO.ItemName + " " + nItemCnt;
					break;
				case 20001: // 아이템3
					image.spriteName = "diamond";
					txt.text = "ダイヤ " + nItemCnt;
					break;
			}
		}

		//키개수
		CItemVO vo = CGameProxy.Instance.GetItemVO(m_nSelKeyItemCd);
		// The key icon suffix is the code modulo 10100, e.g. 10102 % 10100 = 2 gives
		// "freein_key2".
		trnfBg.Find("KeyBg/KeyIcon").GetComponent<UISprite>().spriteName = "freein_key" + m_nSelKeyItemCd % 10100;
		// vo is looked up again after the reward call, so the count shown is whatever the proxy
		// holds at this point.
		trnfBg.Find("KeyBg/Cnt").GetComponent<UILabel>().text = vo.Count.ToString("#,##0");
		trnfBg.Find("KeyBg/Text").GetComponent<UILabel>().text = string.Format("{0}", vo.ItemName);
		trnfBg.Find("BoxSprite").gameObject.SetActive(true);
		trnfBg.Find("BoxOpen").gameObject.SetActive(false);

		trnfPnl.gameObject.SetActive(true);
		StartCoroutine("StartOpenBox");

		//필드 정보
		Transform trnf = m_trnfRoot.Find("PanelField/Bg/MainSprite/SubBG3");
		//키 
		switch( m_nSelKeyItemCd )
		{
			// The field panel's matching key label is updated too, so it shows the same count
			// after the popup closes.
			case 10101:
				trnf.Find("Key/GoldSprite/CntLabel").GetComponent<UILabel>().text = vo.Count.ToString("#,##0");
				break;
			case 10102:
				trnf.Find("Key/SilverSprite/CntLabel").GetComponent<UILabel>().text = vo.Count.ToString("#,##0");
				break;
			case 10103:
				trnf.Find("Key/BronzeSprite/CntLabel").GetComponent<UILabel>().text = vo.Count.ToString("#,##0");
				break;
		}
	}

	/**
	 * @brief	열쇠 오픈 박스.
	 * 
	 * @date	2014-03-07
	 * 
	 * @returns	.
	 */
	IEnumerator StartOpenBox() 
	{
		Transform trnfPnl = m_trnfRoot.Find("PanelBoxReward");
		Transform trnfBg = trnfPnl.Find("Bg");
		Transform trnfItem = trnfBg.Find("Item1");

		// The closed box stays on screen for one second before it opens.
		yield return new WaitForSeconds(1f);

		//박스
		trnfBg.Find("BoxSprite").gameObject.SetActive(false);
		trnfBg.Find("BoxOpen").gameObject.SetActive(true);
		// The effect prefab is parented to the background at scale 360 and removed automatically
		// after two seconds.
		Transform trnf = Instantiate(m_trnfRsltPrf, trnfBg.position, Quaternion.identity) as Transform;
		trnf.parent = trnfBg;
		trnf.localScale = new Vector3(360f, 360f, 360f);
		trnf.localPosition = new Vector3(0f, 40f, 0f);
		Destroy(trnf.gameObject, 2f);

		TweenScale twScale = trnfItem.GetComponent<TweenScale>();
		twScale.ResetToBeginning();
		twScale.enabled = true;
		
		TweenPosition twPos = trnfItem.GetComponent<TweenPosition>();
		twPos.ResetToBeginning();
		twPos.enabled = true;

		PlaySound(1);

		// Half a second after the item tweens start, the retry button is enabled and forced to its
		// Normal visual state.
		yield return new WaitForSeconds(0.5f);
		
		UIButton uiBtn = trnfBg.Find("ReButton").GetComponent<UIButton>();
		uiBtn.isEnabled = true;
		uiBtn.SetState(UIButtonColor.State.Normal, true);
	}

	/**
	 * @brief	사운드 출력.
	 * 
	 * @date	2014-04-30
	 * 
	 * @param	nSnd	int 사운드 종류.
	 */
	private void PlaySound(int nSnd)
	{
		// A SOUND setting of "N" mutes all effects. Codes outside 1 to 4 play nothing.
		if( CGameProxy.Instance.SOUND == "N" )
		{
			return;
		}

		switch( nSnd )
		{
			case 1:
				audio.PlayOneShot(m_auKeyRewd);
				break;
			case 2:
				audio.PlayOneShot(m_auPss);
				break;
			case 3:
				audio.PlayOneShot(m_auActUpg);
				break;
			case 4:
				audio.PlayOneShot(m_auAttd);
				break;
		}
	}

	/**
	 * @brief	보상 닫기.
	 * 
	 * @date	2014-03-07
	 */
	public void CloseKeyReward()
	{
		// Scene code 3 is restored, and the field panel underneath remains open.
		m_nScene = 3;
		m_trnfRoot.Find("PanelBoxReward").gameObject.SetActive(false);
	}

	/**
	 * @brief	튜토리얼 오픈.
	 * 
	 * @date	2014-03-17
	 */
	public void OpenTutorial()
	{
		m_nScene = 6;

		Transform trnfPnl = m_trnfRoot.Find("PanelTuto");
		TweenScale twScale = trnfPnl.GetComponent<TweenScale>();
		twScale.PlayForward();
		twScale.enabled = true;
		TweenAlpha twAlpha = trnfPnl.GetComponent<TweenAlpha>();
		twAlpha.PlayForward();
		twAlpha.enabled = true;
		trnfPnl.gameObject.SetActive(true);

		// There are four mission rows. The first is cleared by the Tutorial flag, the others by
		// Missions[0] to Missions[2]. Only rows 2 to 4 have their collider disabled when cleared.
		for( int i = 0; i < 4; i++ )
		{
			Transform trnf = trnfPnl.Find("Bg/Mission" + (i + 1));
			if( i == 0 )
			{
				if( CGameProxy.Instance.Tutorial == "Y" )
				{
					trnf.Find("Clear").gameObject.SetActive(true);
				}
			}
			else
			{
				if( CGameProxy.Instance.Missions[i - 1] == "Y" )
				{
					trnf.Find("Clear").gameObject.SetActive(true);
					trnf.GetComponent<BoxCollider>().enabled = false;
				}
			}

			// Tuto holds the 1-based number of a mission to celebrate; its Clear mark's scale
			// tween is replayed once, and Tuto is reset to 0 so reopening does not replay it.
			if( CGameProxy.Instance.Tuto == (i + 1) )
			{
				Transform trnfMission = trnf.Find("Clear");
				TweenScale twScale2 = trnfMission.GetComponent<TweenScale>();
				twScale2.ResetToBeginning();
				twScale2.enabled = true;
				CGameProxy.Instance.Tuto = 0;
			}
		}
	}

	/**
	 * @brief	튜토리얼 닫기.
	 * 
	 * @date	2014-03-17
	 */
	public void CloseTutorial()
	{
		Transform trnfPnl = m_trnfRoot.Find("PanelTuto");
		TweenScale twScale = trnfPnl.GetComponent<TweenScale>();
		twScale.PlayReverse();
		twScale.enabled = true;
		TweenAlpha twAlpha = trnfPnl.GetComponent<TweenAlpha>();
		twAlpha.PlayReverse();
		twAlpha.enabled = true;

		StartCoroutine("StartClosePanel", trnfPnl);
		m_nScene = 0;
	}

	/**
	 * @brief	액티브스킬 오픈처리.
	 * 
	 * @date	2014-03-17
	 */
	public void OpenActiveSkill()
	{
		m_nScene = 5;
		// Opening the panel clears the level-up flag and hides the "First" marker on the
		// buff-skill button.
		CGameProxy.Instance.IsLevelUp = false;

		m_trnfRoot.Find("PanelWindow/Account/ButtonAct/First").gameObject.SetActive(false);

		//읽음 
		Transform trnfPnl = m_trnfRoot.Find("PanelPlayerSkill/BgSprite/InsideBg1/Profile");
		trnfPnl.Find("Nickname").GetComponent<UILabel>().text = string.Format("Lv{0} ", CGameProxy.Instance.AccountLevelManager.GetLevel(CGameProxy.Instance.AccExperience)) + CGameProxy.Instance.Nickname;
		// The profile texture is loaded only when ProfileImage is neither empty nor the literal
		// text "null"; otherwise the default image is shown.
		if( CGameProxy.Instance.ProfileImage != string.Empty && CGameProxy.Instance.ProfileImage != "null" )
		{
			trnfPnl.Find("Image").gameObject.SetActive(false);
			trnfPnl.Find("Texture").gameObject.SetActive(true);

			StartCoroutine(LoadImage(trnfPnl.Find("Texture").GetComponent<UITexture>(), CGameProxy.Instance.ProfileImage));
		}
		else
		{
			trnfPnl.Find("Image").gameObject.SetActive(true);
			trnfPnl.Find("Texture").gameObject.SetActive(false);
		}

		// At the maximum account level the bar is full and labeled "Max". Below it the experience
		// ratio is shown as a percentage, e.g. 0.456 becomes "45.6%". A ratio of 0 hides the bar
		// through alpha.
		if( CGameProxy.Instance.AccountLevelVO.Level == CGameProxy.Instance.AccountLevelManager.GetMaxLevel() )
		{
			UISlider uiSlider = trnfPnl.Find("Progress Bar").GetComponent<UISlider>();
			uiSlider.value = 1f;
			trnfPnl.Find("Progress Bar/Label").GetComponent<UILabel>().text = "Max";
		}
		else
		{
			float fRatio = CGameProxy.Instance.AccountLevelManager.GetExprRatio(CGameProxy.Instance.AccExperience);
			UISlider uiSlider = trnfPnl.Find("Progress Bar").GetComponent<UISlider>();
			uiSlider.value = fRatio;
			trnfPnl.Find("Progress Bar/Label").GetComponent<UILabel>().text = (fRatio * 100d).ToString("##0.##") + "%";
			if( fRatio == 0 )
			{
				uiSlider.alpha = 0;
			}
			else
			{
				uiSlider.alpha = 1;
			}
		}

		//액티브아이템
		Transform trnfActPnl = m_trnfRoot.Find("PanelPlayerSkill/BgSprite/PanelView/Grid");
		UIGrid ActGrid = trnfActPnl.GetComponent<UIGrid>();
		int nCnt = trnfActPnl.childCount;
		// Rows are reused or instantiated as in the mercenary grid. Each is named "ActiveItem:"
		// plus a two-digit index, which UpgradeActiveSkill parses to find its list entry.
		for( int i = 0; i < CGameProxy.Instance.ActiveItemList.Count; i++ )
		{
			Transform trnfTemp = null;
			
			if( i < nCnt )
			{
				trnfTemp = trnfActPnl.GetChild(i);
			}
			else
			{
				trnfTemp = Instantiate(m_trnfActPrf, new Vector3(0f, 0f, 0f), Quaternion.identity) as Transform;
				trnfTemp.parent = trnfActPnl;
				trnfTemp.localScale = new Vector3(1f, 1f, 1f);
			}

			trnfTemp.name = "ActiveItem:" + i.ToString("0#"); 

			UIButton uiBtn = trnfTemp.Find("UpgradeButton").GetComponent<UIButton>();	                
			// The handler is removed before it is added, so a reused row never holds the upgrade
			// callback twice.
			EventDelegate.Remove(uiBtn.onClick, UpgradeActiveSkill);
			EventDelegate.Add(uiBtn.onClick, UpgradeActiveSkill);

			DisplayActiveItem(trnfTemp, CGameProxy.Instance.ActiveItemList[i]);
		}

		//여분은 제거
		if( nCnt > CGameProxy.Instance.ActiveItemList.Count )
		{
			int nCnt2 = nCnt - CGameProxy.Instance.ActiveItemList.Count;
			for( int i = 0; i < nCnt2; i++ )
			{
				Transform trnf = trnfActPnl.GetChild(nCnt - (i + 1));
				DestroyImmediate(trnf.gameObject); 
			}
		}
		ActGrid.Reposition();

		Transform trnfPlSkl = m_trnfRoot.Find("PanelPlayerSkill");
		trnfPlSkl.gameObject.SetActive(true);
		TweenScale twScale = trnfPlSkl.GetComponent<TweenScale>();
		twScale.PlayForward();
		twScale.enabled = true;
		TweenAlpha twAlpha = trnfPlSkl.GetComponent<TweenAlpha>();
		twAlpha.PlayForward();
		twAlpha.enabled = true;

		// On first visit (Guides[0] is "N") guide 11 is opened over the panel.
		if( CGameProxy.Instance.Guides[0] == "N" )
		{
			OpenGuide(11); 
		}
	}	

	/**
	 * @brief	액티브 아이템 디스플레이.
	 * 
	 * @date	2014-03-31
	 * 
	 * @param	trnf	  	trnf.
	 * @param	actItemVO 	CActiveItemVO.
	 */
	private void DisplayActiveItem(Transform trnf, CActiveItemVO actItemVO)
	{
		//스킬 아이콘
		trnf.Find("SkillSprite").GetComponent<UISprite>().spriteName = "active" + actItemVO.ItemCode; 

		//스킬명
		trnf.Find("TitleLabel").GetComponent<UILabel>().text = "Lv" + actItemVO.Level + " " + actItemVO.ItemName;

		//설명
		trnf.Find("Arrow/DescriptLabel").GetComponent<UILabel>().text = actItemVO.Description;

		//강화비용
		if( actItemVO.Level >= 50 )
		{
			//최대 레벨
			trnf.Find("Dia").gameObject.SetActive(false);
			trnf.Find("Gold").gameObject.SetActive(false);
			trnf.Find("UpgradeButton").gameObject.SetActive(false);

			trnf.Find("limitLabel").GetComponent<UILabel>().text = "最大レベル到達";
		}
		else
		{
			// When the account level is above the skill level the upgrade costs gold. Otherwise it
			// costs diamonds and the label names the next level, e.g. account Lv10 with skill Lv10
			// shows diamonds and "必要プレイヤーLv11".
			if( CGameProxy.Instance.AccountLevelVO.Level > actItemVO.Level )
			{
				trnf.Find("Gold").gameObject.SetActive(true);
				trnf.Find("Gold/Label").GetComponent<UILabel>().text = actItemVO.Gold.ToString("###,##0");
				
				trnf.Find("Dia").gameObject.SetActive(false);

				trnf.Find("limitLabel").GetComponent<UILabel>().text = string.Empty;
			}
			else
			{
				trnf.Find("Dia").gameObject.SetActive(true);
				trnf.Find("Dia/Label").GetComponent<UILabel>().text = actItemVO.Dia.ToString("###,##0");
				
				trnf.Find("Gold").gameObject.SetActive(false);

				trnf.Find("limitLabel").GetComponent<UILabel>().text = string.Format("必要プレイヤーLv{0}", actItemVO.Level + 1);
			}
		}
	}

	/**
	 * @brief	엑타브스킬 강화처리.
	 * 
	 * @date	2014-03-28
	 */
	public void UpgradeActiveSkill()
	{	
		// The pressed button and the selected skill VO are kept in fields for the confirmation
		// step, which runs after this method returns.
		m_uiBtnSel = UIButton.current;

		// The list index is parsed from the row name set in OpenActiveSkill, e.g. "ActiveItem:03"
		// gives 3.
		int nIndex = int.Parse(UIButton.current.transform.parent.name.Split(':')[1]);
		m_actitemVO = CGameProxy.Instance.ActiveItemList[nIndex];
		
		// The same level test as DisplayActiveItem picks the currency. m_bActSk records it: false
		// for gold, true for diamonds.
		if( CGameProxy.Instance.AccountLevelVO.Level > m_actitemVO.Level )
		{
			if( CGameProxy.Instance.CurrentGold < m_actitemVO.Gold )
			{
				Alert("ゴールドが不足しています。");
				return;
			}
			m_bActSk = false;
		}
		else
		{
			if( CGameProxy.Instance.CurrentDiamond < m_actitemVO.Dia )
			{
				Alert("ダイヤが不足しています。");
				return;
			}
			m_bActSk = true;
		}

		Transform trnfPnl = m_trnfRoot.Find("PanelAlert/Bg/Sprite");
		UILabel lblAlert = trnfPnl.Find("Label").GetComponent<UILabel>();
		lblAlert.text = "バフスキルを強化しますか？";
		trnfPnl.Find("Button230").gameObject.SetActive(false);
		trnfPnl.Find("ButtonNo").gameObject.SetActive(true);
		UIButton uiButton = trnfPnl.Find("ButtonNo").GetComponent<UIButton>();
		EventDelegate.Add(uiButton.onClick, CloseActiveSkillConfirm);
		trnfPnl.Find("ButtonYes").gameObject.SetActive(true);
		uiButton = trnfPnl.Find("ButtonYes").GetComponent<UIButton>();
		EventDelegate.Add(uiButton.onClick, UpgActiveSkill);
		trnfPnl.parent.parent.gameObject.SetActive(true);
		// Scene code 17 marks the upgrade confirmation as open over the skill panel; closing it
		// returns to 5.
		m_nScene = 17;
	}

	/**
	 * @brief	엑티브스킬 확인창 닫기.
	 * 
	 * @date	2014-03-28
	 */
	public void CloseActiveSkillConfirm()
	{
		// Mirrors CloseConfirmTeam: the dialog goes back to one button, and both handlers are
		// detached so later alerts do not trigger an upgrade.
		Transform trnfPnl = m_trnfRoot.Find("PanelAlert/Bg/Sprite");
		trnfPnl.Find("Button230").gameObject.SetActive(true);
		trnfPnl.Find("ButtonNo").gameObject.SetActive(false);
		trnfPnl.Find("ButtonYes").gameObject.SetActive(false);
		trnfPnl.parent.parent.gameObject.SetActive(false);
		
		UIButton uiButton = trnfPnl.Find("ButtonNo").GetComponent<UIButton>();
		EventDelegate.Remove(uiButton.onClick, CloseActiveSkillConfirm);
		uiButton = trnfPnl.Find("ButtonYes").GetComponent<UIButton>();
		EventDelegate.Remove(uiButton.onClick, UpgActiveSkill);

		m_nScene = 5;
	}
}
