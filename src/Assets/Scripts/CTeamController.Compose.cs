/*
 * Runs the hero-management panels of the team screen: picking a composition material, confirming
 * and showing a composition, cancelling it for diamonds, selling heroes, and viewing, selling and
 * equipping jewels. Each action follows the same path: a UI handler checks local state, opens the
 * shared "PanelAlert" dialog or calls a CGameProxy request, and a matching *Handler or
 * *FinishHandler method redraws the panels once the proxy reports back. The shared field m_nScene
 * records the current modal state, and ProcessBack reads it to decide which close method the back
 * action runs. m_nSelCompHeroNo holds the chosen material hero, with -1 meaning none, and
 * m_nCompRsltHeroNo holds the hero shown on the composition result until that screen is closed.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public partial class CTeamController : MonoBehaviour {

	/// <summary>
	/// Moves the pending pick (m_nSelCompHeroNo2, whose grid item is named m_sSelCompNm) into the
	/// material slot. If a material already sits there, it is first sent back to the grid as a new
	/// item.
	/// </summary>
	private void OnCompMatClickHandler() {
		CloseConfirmComposeHeroMat();

		Transform trnfGrid = m_trnfRoot.Find("PanelComp/PanelView/Grid");
		UIGrid uiGrid = trnfGrid.GetComponent<UIGrid>();
		Transform trnfCompTarget = m_trnfRoot.Find("PanelComp/PanelBg/HeroBg/CompHeroBg");
			
		// change hero
		if(m_nSelCompHeroNo > 0) {
			// The slot holds one item at a time, so its first child is the previous material.
			// DestroyImmediate removes it at once, which keeps child 0 free for the item built
			// below.
			DestroyImmediate(trnfCompTarget.GetChild(0).gameObject);
			
			// Rebuilds the grid entry for the returned material. The code here matches
			// OnCompMatDelClickHandler.
			CHeroVO heroVO = CGameProxy.Instance.GetHeroByHeroNo(m_nSelCompHeroNo);
			int nIndex = CGameProxy.Instance.GetHeroIndex(m_nSelCompHeroNo);
			Transform trnfItem = Instantiate(m_trnfItemPrf, new Vector3(0,0,0), Quaternion.identity) as Transform;
			
			uiGrid.AddChild(trnfItem);
			trnfItem.localScale = new Vector3(1, 1, 1);
			
			// display sprite
			UISprite uiSpr = trnfItem.GetComponent<UISprite>();
			uiSpr.depth = 1;
			// The grid item's name is the hero index padded by "00#" plus the hero number. For
			// example, index 7 and hero 123 give "007:Item:123".
			uiSpr.name = nIndex.ToString("00#") + ":Item:" + heroVO.HeroNo;
			DisplayHero(uiSpr.transform.Find("Charc"), heroVO);
			
			// register callback
			UIEventTrigger uiTrigger = trnfItem.GetComponent<UIEventTrigger>();
			// A click on the rebuilt grid item opens the material confirmation again.
			EventDelegate.Add(uiTrigger.onClick, ConfirmComposeHeroMat);
		}

		// The pending pick becomes the material. From this point ConfirmComposeHero sees a value
		// above zero.
		m_nSelCompHeroNo = m_nSelCompHeroNo2;	

		CHeroVO heroVO2 = CGameProxy.Instance.GetHeroByHeroNo(m_nSelCompHeroNo);

		// change hero item
		Transform trnfItem2 = GetChildByName(trnfGrid, m_sSelCompNm);
		// The grid entry of the new material is removed so the same hero is not listed both in the
		// grid and in the slot. Reposition then closes the gap.
		if(trnfItem2 != null) {
			DestroyImmediate(trnfItem2.gameObject);
		}
		uiGrid.Reposition();
		
		Transform trnfItem3 = Instantiate(m_trnfItemPrf, new Vector3(0,0,0), Quaternion.identity) as Transform;
		// The slot item is parented directly instead of going through AddChild, so the grid layout
		// does not touch it. Depth 22 and the zero anchor pin it over the slot background.
		trnfItem3.parent = trnfCompTarget;
		trnfItem3.localScale = new Vector3(1, 1, 1);

		// display sprite
		UISprite uiSpr3 = trnfItem3.GetComponent<UISprite>();
		uiSpr3.depth = 22;
		uiSpr3.SetAnchor(trnfCompTarget.gameObject, 0, 0, 0, 0);
		uiSpr3.MakePixelPerfect();
		DisplayHero(uiSpr3.transform.Find("Charc"), heroVO2);

		UIEventTrigger uiTrigger3 = trnfItem3.GetComponent<UIEventTrigger>();
		// A click on the slot item undoes the selection.
		EventDelegate.Add(uiTrigger3.onClick, OnCompMatDelClickHandler);

		// Resets the gold value whenever the material changes.
		m_nCompGold = 0;
	}
	
	/// <summary>
	/// Reverses OnCompMatClickHandler. It destroys the slot item, puts the material back into the
	/// grid with the same naming and click callback, and clears the selection to -1. It expects the
	/// slot to have a child, so it is only wired to the slot item's own click.
	/// </summary>
	private void OnCompMatDelClickHandler() {
		Transform trnfGrid = m_trnfRoot.Find("PanelComp/PanelView/Grid");
		UIGrid uiGrid = trnfGrid.GetComponent<UIGrid>();
		Transform trnfCompTarget = m_trnfRoot.Find("PanelComp/PanelBg/HeroBg/CompHeroBg");
		
		DestroyImmediate(trnfCompTarget.GetChild(0).gameObject);
		
		CHeroVO heroVO = CGameProxy.Instance.GetHeroByHeroNo(m_nSelCompHeroNo);
		int nIndex = CGameProxy.Instance.GetHeroIndex(m_nSelCompHeroNo);
		Transform trnfItem = Instantiate(m_trnfItemPrf, new Vector3(0,0,0), Quaternion.identity) as Transform;
		
		uiGrid.AddChild(trnfItem);
		trnfItem.localScale = new Vector3(1, 1, 1);
		
		// display sprite
		UISprite uiSpr = trnfItem.GetComponent<UISprite>();
		uiSpr.depth = 1;
		uiSpr.name = nIndex.ToString("00#") + ":Item:" + heroVO.HeroNo;
		DisplayHero(uiSpr.transform.Find("Charc"), heroVO);
		
		// register callback
		UIEventTrigger uiTrigger = trnfItem.GetComponent<UIEventTrigger>();
		EventDelegate.Add(uiTrigger.onClick, ConfirmComposeHeroMat);
		
		// Setting -1 is the "no material" value that ConfirmComposeHero rejects.
		m_nSelCompHeroNo = -1;
		m_nCompGold = 0;
	}
				
	/// <summary>
	/// Checks the selection before asking the player to confirm. It rejects a missing material, a
	/// material equal to the base hero, and a roster of three heroes or fewer. A hero found in any
	/// of party slots 0 to 2 or in the PvP deck gets a stronger warning text.
	/// </summary>
	public void ConfirmComposeHero() {
		
		// select sacrifice hero
		if(m_nSelCompHeroNo < 0) {
			Alert("素材ヒーローを選択してください。");
			return;
		}

		// select self hero
		if(m_heroVO.HeroNo == m_nSelCompHeroNo) {
			Alert("素材ヒーローを選択してください。");
			return;
		}
		
		// check hero count
		List<CHeroVO> addHeroList = CGameProxy.Instance.HeroList;
		// Count <= 3 means the roster must hold at least four heroes. For example, a count of 3
		// stops here and a count of 4 goes on.
		if(addHeroList.Count <= 3) {
			Alert("合成を行うには4体以上の\nヒーローが残っている必要があります。");
			return;
		}

		bool bIsPartyHero = false;
		for(int i = 0; i < 3; i++) {
			if(IsParty(i, m_heroVO.HeroNo)) {
				bIsPartyHero = true;
				break;
			}
		}
		if(IsPvpDeck(m_heroVO.HeroNo)) {
			bIsPartyHero = true;
		}
	
		// Turns the shared alert into a yes/no dialog. The single button "Button230" is hidden, No
		// closes the dialog and Yes runs ComposeHero. CloseConfirmComposeHero undoes each of these
		// changes.
		Transform trnfAlert = GameObject.Find("UI Root").transform.Find("PanelAlert/Bg/Sprite");
		UILabel uiLbl = trnfAlert.Find("Label").GetComponent<UILabel>();
		if(bIsPartyHero) {
			uiLbl.text = "編成中のヒーローです。\n\n合成に使用しますか？"; 
		} else {
			uiLbl.text = "合成しますか？"; 
		}
		trnfAlert.Find("Button230").gameObject.SetActive(false);
		trnfAlert.Find("ButtonNo").gameObject.SetActive(true);
		UIButton uiBtn = trnfAlert.Find("ButtonNo").GetComponent<UIButton>();
		EventDelegate.Add(uiBtn.onClick, CloseConfirmComposeHero);
		trnfAlert.Find("ButtonYes").gameObject.SetActive(true);
		uiBtn = trnfAlert.Find("ButtonYes").GetComponent<UIButton>();
		EventDelegate.Add(uiBtn.onClick, ComposeHero);

		// The alert root is two levels above "PanelAlert/Bg/Sprite", so this shows the whole
		// PanelAlert.
		trnfAlert.parent.parent.gameObject.SetActive(true);

		// With scene 11, ProcessBack calls CloseConfirmComposeHero.
		m_nScene = 11;
	}
	
	/// <summary>
	/// Restores the alert to its one-button state and removes both delegates so they do not build
	/// up over repeated uses. Setting scene 3 sends the next back action to CloseCompose.
	/// </summary>
	public void CloseConfirmComposeHero() {
		Transform trnfAlert = GameObject.Find("UI Root").transform.Find("PanelAlert/Bg/Sprite");
		UIButton uiBtn = null;

		trnfAlert.Find("Button230").gameObject.SetActive(true);
		trnfAlert.Find("ButtonNo").gameObject.SetActive(false);
		trnfAlert.Find("ButtonYes").gameObject.SetActive(false);

		trnfAlert.parent.parent.gameObject.SetActive(false);

		uiBtn = trnfAlert.Find("ButtonNo").GetComponent<UIButton>();
		EventDelegate.Remove(uiBtn.onClick, CloseConfirmComposeHero);
		uiBtn = trnfAlert.Find("ButtonYes").GetComponent<UIButton>();
		EventDelegate.Remove(uiBtn.onClick, ComposeHero);
	
		m_nScene = 3;
	}
	
	/// <summary>
	/// Closes the dialog first, which sets scene 3, and then replaces it with 99. ProcessBack has
	/// no case for 99, so back does nothing while the result is pending.
	/// </summary>
	public void ComposeHero() {
		CloseConfirmComposeHero();
		
		m_nScene = 99;

		// hero composition
		CGameProxy.Instance.ComposeHero(m_heroVO.HeroNo, m_nSelCompHeroNo);

		m_trnfCompRslt.gameObject.SetActive(true);
	
		PlaySound(1);
	}

	/// <summary>
	/// Same as ComposeHero but with no confirmation dialog to close, and it calls the proxy's
	/// ComposeHero2 request.
	/// </summary>
	public void ComposeHero2() {
		m_nScene = 99;
		
		// hero composition
		CGameProxy.Instance.ComposeHero2(m_heroVO.HeroNo, m_nSelCompHeroNo);
		
		m_trnfCompRslt.gameObject.SetActive(true);

		PlaySound(1);
	}
	
	/// <summary>
	/// Callback for a finished composition. It starts a coroutine so the result can be shown after
	/// a delay.
	/// </summary>
	public void ComposeHeroHandler(CHeroVO heroVO, int nAlarm) {
		StartCoroutine(DisplayComposeHeroResult(heroVO, nAlarm));
	}

	/// <summary>
	/// Fills in the result panel. It stores the resulting hero number for a later close or cancel,
	/// waits one second, renders the hero's 3D model through "Charc Camera", draws the name,
	/// attribute and stars, sets the cancel price, and adds an effect.
	/// </summary>
	private IEnumerator DisplayComposeHeroResult(CHeroVO heroVO, int nAlarm) {
	
		// init
		heroVO.Init();
		m_nCompRsltHeroNo = heroVO.HeroNo;

		// Anything after this yield runs a second later. The earlier lines, including the stored
		// hero number, take effect at once.
		yield return new WaitForSeconds(1);
		
		// sound play
		PlaySound(2);
		
		Transform trnfBg = m_trnfCompRslt.Find("Bg");
		Transform trnfRslt = trnfBg.Find("Result");
		trnfRslt.gameObject.SetActive(true);

		GameObject goCharcCamera = GameObject.Find("Charc Camera");
		Camera cmr = goCharcCamera.camera;
		cmr.enabled = true;
		cmr.orthographicSize = 1.8f;
		cmr.rect = new Rect(0f, -0.06f, 1f, 1f);
	
		Transform trnfParent = GameObject.Find("Charc Camera").transform.Find("Charc");
		trnfParent.localPosition = new Vector3(0.0285604f, -0.85f, 3.343755f);
		// Moves the old model's child to the origin and then destroys the old model. Destroy is
		// deferred, so the old child and the new instance exist together until the end of the
		// frame.
		cmr.transform.Find("Charc").GetChild(0).localPosition = new Vector3(0f, 0f, 0f);
		Destroy(trnfParent.GetChild(0).gameObject);
		Transform trnfCharc = Instantiate(heroVO.CharacterPrefab, trnfParent.position, trnfParent.rotation) as Transform;
		trnfCharc.parent = trnfParent;
		

		// display
		Transform trnfHero = m_trnfCompRslt.Find("Bg/Result/HeroBg");
		trnfHero.Find("Attr").GetComponent<UISprite>().spriteName = "attr_" + heroVO.AttributeType;
		trnfHero.Find("Nm").GetComponent<UILabel>().text = "[f7a60a]Lv" + heroVO.Level + "[-] " + heroVO.HeroName;
		
		// Shows stars S1 to S7 up to MaxEnchant. S1's anchor shifts left by 0.073 for each star
		// beyond the first. For example, MaxEnchant 5 gives (5-1)*-0.073 = -0.292, which keeps the
		// row centred.
		for(int i = 0; i < 7; i++) {
			Transform trnfStar = trnfHero.Find("S" + (i + 1));
			if(i == 0) {
				UIAnchor anchor = trnfStar.GetComponent<UIAnchor>();
				anchor.relativeOffset.x =  ((heroVO.MaxEnchant - 1) * -0.073f);
			}

			if(i < heroVO.MaxEnchant) {
				trnfStar.gameObject.SetActive(true);
			} else {
				trnfStar.gameObject.SetActive(false);
			}
		}
	
		// Sets the diamond cost of cancelling from MaxEnchant: 10 for 2 to 4, 30 for 5, 150 for 6
		// and 300 for 7. Any other value leaves m_nCancPrc as it was.
		switch(heroVO.MaxEnchant) {
		case 2:
			m_nCancPrc = 10;
				break;
		case 3:
			m_nCancPrc = 10;
			break;
		case 4:
			m_nCancPrc = 10;
			break;
		case 5:
			m_nCancPrc = 30;
			break;
		case 6:
			m_nCancPrc = 150;
			break;
		case 7:
			m_nCancPrc = 300;
			break;
		}
		
		// hide cancellation button on tutorial
		if(CGameProxy.Instance.TutoCompStep > 0) {
			// While TutoCompStep is above zero, cancel and close are both hidden, so the player
			// cannot leave the result screen by its own buttons.
			trnfRslt.Find("ButtonCancel").gameObject.SetActive(false);
			trnfRslt.Find("ButtonClose").gameObject.SetActive(false);
		} else {
			trnfRslt.Find("ButtonCancel").gameObject.SetActive(true);
			trnfRslt.Find("ButtonClose").gameObject.SetActive(true);

			UILabel uiLbl = trnfRslt.Find("ButtonCancel/Sprite/Label").GetComponent<UILabel>();
			uiLbl.text = "x" + m_nCancPrc;
		}

		// The effect is named "effect" so that CloseComposeResult can find it under
		// "PanelCompResult/Bg" and destroy it.
		Transform trnfEffect = Instantiate(m_trnfEnchPrf, new Vector3(0,0,0), Quaternion.identity) as Transform;
		trnfEffect.name = "effect";
		trnfEffect.parent = trnfBg;
		trnfEffect.localScale = new Vector3(640f, 640f, 1);
		trnfEffect.localPosition = new Vector3(0,-400,0);

		// show result about HP extension
		UIButton uiBtn;
		// nAlarm above zero opens the alarm panel. Removing CloseAlarm before adding it keeps
		// exactly one copy on the close button.
		if(nAlarm > 0) {
			uiBtn = m_trnfRoot.Find("PanelAlarm/Sprite/ButtonClose").GetComponent<UIButton>();
			// Without this Remove, each result with an alarm would add another CloseAlarm to the
			// button.
			EventDelegate.Remove(uiBtn.onClick, CloseAlarm);
			EventDelegate.Add(uiBtn.onClick, CloseAlarm);
			m_trnfRoot.Find("PanelAlarm").gameObject.SetActive(true);
		}
	}
	
	/// <summary>
	/// Undoes the result display. It hides the result and effect, returns "Charc Camera" to its
	/// normal rect, size and model offsets, closes the composition and popup panels, and reports
	/// completion for m_nCompRsltHeroNo.
	/// </summary>
	public void CloseComposeResult() {
		// hide hero panel
		Transform trnfHero = m_trnfRoot.Find("PanelCompResult/Bg/Result");		
		trnfHero.gameObject.SetActive(false);		

		Transform trnfEffect = m_trnfRoot.Find("PanelCompResult/Bg/effect");
		if(trnfEffect != null) {
			Destroy(trnfEffect.gameObject);
		}
		
		Camera cmr = GameObject.Find("Charc Camera").camera;
		cmr.enabled = false;
		cmr.orthographicSize = 2.5f;
		cmr.rect = new Rect(-0.88f, -0.125f, 2.0f, 1f);
		cmr.transform.Find("Charc").localPosition = new Vector3(0f, 0f, 3f);
		cmr.transform.Find("Charc").localEulerAngles = new Vector3(0f, -180f, 0f);
		cmr.transform.Find("Charc").GetChild(0).localPosition = new Vector3(0.53f, 0f, 0f);

		m_trnfCompRslt.gameObject.SetActive(false);

		Transform trnfRoot = m_trnfRoot.Find("PanelComp");
		trnfRoot.gameObject.SetActive(false);

		Transform trnfParent = GameObject.Find("Charc Camera").transform.Find("Charc");
		Destroy(trnfParent.GetChild(0).gameObject);

		m_trnfPopup.parent.gameObject.SetActive(false);
	
		// The proxy is told about completion before the stored hero number is cleared. The number
		// must still be valid when this call runs.
		CGameProxy.Instance.AddComposeHeroComplete(m_nCompRsltHeroNo);
	
		m_nCompRsltHeroNo = -1;
	}

	/// <summary>
	/// Finish callback for AddComposeHeroComplete. It closes the hero popup.
	/// </summary>
	private void AddComposeHeroCompleteFinishHandler() {
		ClosePopup();
	}
	
	/// <summary>
	/// Leaves the composition panel. It clears the material grid, turns the character camera back
	/// on, and redraws the hero. Scene 1 sends the next back action to ClosePopup.
	/// </summary>
	public void CloseCompose() {
		Transform trnfGrid = m_trnfRoot.Find("PanelComp/PanelView/Grid");
		ClearGrid(trnfGrid, -320);
		
		Transform trnfRoot = m_trnfRoot.Find("PanelComp");
		trnfRoot.gameObject.SetActive(false);
	
		GameObject goCharcCamera = GameObject.Find("Charc Camera");
		goCharcCamera.camera.enabled = true;

		UpdateHero();
	
		m_nScene = 1;
	}

	/// <summary>
	/// Opens the yes/no dialog for cancelling a composition, but only if the player's diamonds
	/// cover m_nCancPrc. For example, with a cost of 150 and 149 diamonds, the cancel is refused.
	/// </summary>
	public void ConfirmCancelComposedHero() {
		if(m_nCancPrc > CGameProxy.Instance.Diamond) {
			Alert("ダイヤが不足しているため\n合成キャンセルができません。");
			return;
		}

		Transform trnfAlert = GameObject.Find("UI Root").transform.Find("PanelAlert/Bg/Sprite");
		UILabel uiLbl = trnfAlert.Find("Label").GetComponent<UILabel>();
		uiLbl.text = "ダイヤ消費で合成をキャンセルし\n合成実行前に戻ることができます。\n\n合成をキャンセルしますか？"; 

		trnfAlert.Find("Button230").gameObject.SetActive(false);
		trnfAlert.Find("ButtonNo").gameObject.SetActive(true);
		UIButton uiBtn = trnfAlert.Find("ButtonNo").GetComponent<UIButton>();
		// The shared buttons may still hold the proxy's ReStart and ReSendRequest delegates.
		// Removing them means only the cancel handlers fire.
		EventDelegate.Remove(uiBtn.onClick, CGameProxy.Instance.ReStart);
		EventDelegate.Add(uiBtn.onClick, CloseConfirmCancelComposedHero);
		trnfAlert.Find("ButtonYes").gameObject.SetActive(true);
		uiBtn = trnfAlert.Find("ButtonYes").GetComponent<UIButton>();
		EventDelegate.Remove(uiBtn.onClick, CGameProxy.Instance.ReSendRequest);
		EventDelegate.Add(uiBtn.onClick, CancelComposedHero);
		
		trnfAlert.parent.parent.gameObject.SetActive(true);
	}	

	/// <summary>
	/// Restores the alert and removes the cancel-confirmation delegates. It does not touch
	/// m_nScene.
	/// </summary>
	public void CloseConfirmCancelComposedHero() {
		Transform trnfAlert = GameObject.Find("UI Root").transform.Find("PanelAlert/Bg/Sprite");
		UIButton uiBtn = null;	
		
		trnfAlert.Find("Button230").gameObject.SetActive(true);
		trnfAlert.Find("ButtonNo").gameObject.SetActive(false);
		trnfAlert.Find("ButtonYes").gameObject.SetActive(false);			
		
		trnfAlert.parent.parent.gameObject.SetActive(false);
	
		uiBtn = trnfAlert.Find("ButtonNo").GetComponent<UIButton>();
		EventDelegate.Remove(uiBtn.onClick, CloseConfirmCancelComposedHero);
		uiBtn = trnfAlert.Find("ButtonYes").GetComponent<UIButton>();
		EventDelegate.Remove(uiBtn.onClick, CancelComposedHero);	
	}
	
	/// <summary>
	/// m_bBtnPress blocks repeated requests while one is in flight. CancelComposedHeroFinishHandler
	/// clears it.
	/// </summary>
	public void CancelComposedHero() {
		if(!m_bBtnPress) {
			m_bBtnPress = true;
			CGameProxy.Instance.CancelComposedHero(m_nCompRsltHeroNo);
		}
	}
	
	/// <summary>
	/// After a cancel, it clears the press guard, closes the dialog and result, and reopens the
	/// hero popup and composition panel for the returned hero number.
	/// </summary>
	private void CancelComposedHeroFinishHandler(int nHeroNo) {
		m_bBtnPress = false;
		CloseConfirmCancelComposedHero();
		CloseComposeResult();
		
		m_nSelHeroNo = nHeroNo;
		OpenHeroPopup(false);
		OpenComposeHero(false);
	}
	
	/// <summary>
	/// Maps m_nScene to the close method for the current modal. Values with no case here, such as
	/// 10 or 99, make the back action do nothing.
	/// </summary>
	private void ProcessBack() {
		switch(m_nScene) {
		// close scene
		case 0:
			GoBack();
			break;
		// close popup 
		case 1:
			ClosePopup();
			break;
		// close enchant panel
		case 2:
			CloseEnchant();
			break;
		// close compose panel
		case 3:
			CloseCompose();
			break;
		// close jewel panel
		case 4:
			CloseJewel();
			break;
		// close make stone panel
		case 5:
			CloseMakeStone();
			break;
		// close active item panel
		case 6:
			CloseActiveItemPopup();
			break;
		case 7:
			CloseHeroDetailInfo();
			break;
		// hero sell
		case 8:
			CloseConfirmSellHero();
			break;
		// equipment
        case 9:
			CloseEquipment();
			break;
		// compose confirm
		case 11:
			CloseConfirmComposeHero();
			break;
		// compose sacri-fice offered select
		case 12:
			CloseConfirmComposeHeroMat();
			break;
		// enchantment
		case 13:
			CloseConfirmEnchHeroMat();
			break;
		// random level up
		case 14:
			CloseRandomLevelUpConfirm();	
			break;
		// onclick max lvl rewards
		case 15:
			CloseMaxLvlRewards();
			break;
		case 16:
			CloseEnchantItem();
			break;
		// イベント進化アイテムを使って進化
		case 17:
			CloseActiveItemConfirm();
			break;
		// heroview help
		case 90:
			CloseHelp();
			break;
		}
	}

	// sell hero
	public void ConfirmSellHero() {
		// A hero counts as in use if it is found in party slots 0 to 2 or in the PvP, guild battle
		// or team battle deck. In that case the dialog adds a warning line.
		bool bIsPartyHero = false;
		for(int i = 0; i < 3; i++) {
			if(IsParty(i, m_heroVO.HeroNo)) {
				bIsPartyHero = true;
				break;
			}
		}
		if(IsPvpDeck(m_heroVO.HeroNo)) {
			bIsPartyHero = true;
		}
		if(IsGuildBtlDeck(m_heroVO.HeroNo)) {
			bIsPartyHero = true;
		}
		if(IsTeamBtlDeck(m_heroVO.HeroNo)) {
			bIsPartyHero = true;
		}

		// check hero count
		List<CHeroVO> heroList = CGameProxy.Instance.HeroList;
		// A sale is refused when three or fewer heroes remain. m_bRecvyCam is set together with
		// turning the camera off.
		if(heroList.Count <= 3) {
			GameObject.Find("Charc Camera").camera.enabled = false;
			m_bRecvyCam = true;
			Alert("残りのヒーローが3体の場合\n売却できません。");
			return;
		}
		
		Transform trnfAlert = GameObject.Find("UI Root").transform.Find("PanelAlert/Bg/Sprite");
		UILabel uiLbl = trnfAlert.Find("Label").GetComponent<UILabel>();
		if(bIsPartyHero) {
			// The price is formatted with "#,###", so 12500 shows as "12,500".
			uiLbl.text = string.Format("編成中のヒーローです。\n\n売却:{0}\n売却額:{1}ゴールド\n\n上記ヒーローを売却しますか？", m_heroVO.HeroName, m_heroVO.SellPrice.ToString("#,###")); 
		} else {
			uiLbl.text = string.Format("売却:{0}\n売却額:{1}ゴールド\n\n上記ヒーローを売却しますか？", m_heroVO.HeroName, m_heroVO.SellPrice.ToString("#,###")); 
		}
		trnfAlert.Find("Button230").gameObject.SetActive(false);
		trnfAlert.Find("ButtonNo").gameObject.SetActive(true);
		UIButton uiBtn = trnfAlert.Find("ButtonNo").GetComponent<UIButton>();
		// Clears the proxy's retry delegates from the shared buttons before the sell handlers are
		// attached.
		EventDelegate.Remove(uiBtn.onClick, CGameProxy.Instance.ReStart);
		EventDelegate.Add(uiBtn.onClick, CloseConfirmSellHero);
		trnfAlert.Find("ButtonYes").gameObject.SetActive(true);
		uiBtn = trnfAlert.Find("ButtonYes").GetComponent<UIButton>();
		EventDelegate.Remove(uiBtn.onClick, CGameProxy.Instance.ReSendRequest);
		EventDelegate.Add(uiBtn.onClick, SellHero);
		
		trnfAlert.parent.parent.gameObject.SetActive(true);
	
		// The character camera is turned off while the dialog is open. CloseConfirmSellHero turns
		// it back on.
		GameObject.Find("Charc Camera").camera.enabled = false;
		
		m_nScene = 8;
	}
	
	public void CloseConfirmSellHero() {
		Transform trnfAlert = GameObject.Find("UI Root").transform.Find("PanelAlert/Bg/Sprite");
		UIButton uiBtn = null;
		
		trnfAlert.Find("Button230").gameObject.SetActive(true);
		trnfAlert.Find("ButtonNo").gameObject.SetActive(false);
		trnfAlert.Find("ButtonYes").gameObject.SetActive(false);
		
		trnfAlert.parent.parent.gameObject.SetActive(false);
		
		uiBtn = trnfAlert.Find("ButtonNo").GetComponent<UIButton>();
		EventDelegate.Remove(uiBtn.onClick, CloseConfirmSellHero);
		uiBtn = trnfAlert.Find("ButtonYes").GetComponent<UIButton>();
		EventDelegate.Remove(uiBtn.onClick, SellHero);
		
		GameObject.Find("Charc Camera").camera.enabled = true;
	
		m_nScene = 1;
	}
	
	/// <summary>
	/// Closes the dialog, hides the camera effect, subscribes to SellHeroFinish, and only then
	/// sends the request.
	/// </summary>
	public void SellHero() {
		CloseConfirmSellHero();
	
		Transform trnfEffect = GameObject.Find("Charc Camera").transform.Find("Effect");
		trnfEffect.gameObject.SetActive(false);
		
		CGameProxy.Instance.SellHeroFinish += new CGameProxy.SellHeroFinishDelegate(SellHeroHandler);
		CGameProxy.Instance.SellHero(m_heroVO.HeroNo);
	}

	/// <summary>
	/// Runs once per sale. It unsubscribes itself so that a later sale does not call it twice. Then
	/// it reports the gold and closes the detail view and the popup.
	/// </summary>
	public void SellHeroHandler(int nGold) {
		GameObject.Find("Charc Camera").camera.enabled = false;
		
		CGameProxy.Instance.SellHeroFinish -= new CGameProxy.SellHeroFinishDelegate(SellHeroHandler);
					
		PlaySound(5);
		
		m_nScene = 0;
		
		Alert(string.Format("ヒーローを売却して\n{0}ゴールドを獲得しました。",  nGold));
		
		CloseHeroDetailInfo();
		ClosePopup();
	}

	// update hero's jewels
	private void UpdateHeroJewel() {
		// Each of the three socket sprites shows "jwl_" plus the stone ID minus 10000, or
		// "jwl_blank" when the stone is 0 or below. For example, RedStone 10003 gives "jwl_3".
		Transform trnfPanel = m_trnfRoot.Find("PanelJwl/PanelBg/HeroBg");
		
		string sNm = string.Empty;
		if(m_heroVO.RedStone > 0) {
			sNm = "jwl_" + (m_heroVO.RedStone - 10000);
		} else {
			sNm = "jwl_blank";
		}
		trnfPanel.Find("J1/Jwl").GetComponent<UISprite>().spriteName = sNm;
		
		if(m_heroVO.GreenStone > 0) {
			sNm = "jwl_" + (m_heroVO.GreenStone - 10000);
		} else {
			sNm = "jwl_blank";
		}
		trnfPanel.Find("J2/Jwl").GetComponent<UISprite>().spriteName = sNm;
		
		if(m_heroVO.YellowStone > 0) {
			sNm = "jwl_" + (m_heroVO.YellowStone - 10000);
		} else {
			sNm = "jwl_blank";
		}
		trnfPanel.Find("J3/Jwl").GetComponent<UISprite>().spriteName = sNm;
		
	}
	
	// update jewel list
	private void UpdateJewelList() {
		Transform trnfPanel = m_trnfRoot.Find("PanelJwl");
		Transform trnfGridarent = m_trnfRoot.Find("PanelJwl/PanelView/Grid");
		UIGrid uiGrid = trnfGridarent.GetComponent<UIGrid>();
		
		uiGrid.Reposition();
		// Display current count of the jewelry
		CItemVO itemVO = CGameProxy.Instance.GetItemVO(10000);
		// A missing item record is shown as a count of 0 instead of an error.
		if(itemVO != null) {
			trnfPanel.Find("PanelBg/Sprite/JwCnt").GetComponent<UILabel>().text = itemVO.Count.ToString("#,##0");
		} else {
			trnfPanel.Find("PanelBg/Sprite/JwCnt").GetComponent<UILabel>().text = "0";
		}
			
		// Each grid row names its jewel by the last two characters of its name. A row ending in
		// "05" maps to item 10005, and its count label shows the owned count, or 0 if there is
		// none.
		for(int i = 0; i < trnfGridarent.childCount; i++) {
			Transform trnf = trnfGridarent.GetChild(i);
			// Display current count of the jewelry
			UILabel uiLbl = trnf.Find("J1/Label").GetComponent<UILabel>();
			
			int nJewlId = 10000 + int.Parse (trnf.name.Substring(trnf.name.Length - 2));
			CItemVO itemVO2 = CGameProxy.Instance.GetItemVO(nJewlId);
			if(itemVO2 == null) {
				uiLbl.text = "0";
			} else {
				uiLbl.text = itemVO2.Count.ToString("#,##0");
			}
		}
	}
	
	/// <summary>
	/// Opens the jewel panel for the current hero. m_nScene becomes 4 before the area check, so it
	/// stays 4 even when access is refused.
	/// </summary>
	public void OpenJewel() {
		GameObject.Find("Charc Camera").camera.enabled = false;
		m_nScene = 4;
		
		// check area
		int nOpenNum = 105;
		// 105/100 = 1 selects the area record and 105%100 = 5 is the stage shown in the refusal
		// message. The panel opens only once CurrentAreaNum reaches 105.
		CAreaVO areaVO = CGameProxy.Instance.GetArea(nOpenNum/100);
		int nStage = nOpenNum%100;
		if(CGameProxy.Instance.CurrentAreaNum < nOpenNum ) {
			m_bRecvyCam = true;
			Alert(string.Format("{0}-{1}をクリアすると\n使用できます。", areaVO.AreaName, nStage));
			return;
		}
		
		UpdateHeroJewel();
	
		Transform trnfRoot = m_trnfRoot.Find("PanelJwl");	
		trnfRoot.gameObject.SetActive(true);
		
		GameObject.Find("Charc Camera").camera.enabled = false;
		
		trnfRoot.Find("PanelBg/HeroBg/EnchHero").GetComponent<UISprite>().depth = 10;
		Transform trnfTarget = trnfRoot.Find("PanelBg/HeroBg/EnchHero/Charc");
		UISprite uiSprite = trnfTarget.GetComponent<UISprite>();
		// The atlas is loaded by the first three characters of ImageName. For example, "abc_01"
		// loads "UICharacterabc".
		uiSprite.atlas = Resources.Load("UICharacter" + m_heroVO.ImageName.Substring(0, 3), typeof(UIAtlas)) as UIAtlas;
		uiSprite.spriteName = m_heroVO.ImageName;
		trnfTarget.Find("Lv").GetComponent<UILabel>().text = "Lv" + m_heroVO.Level;
		
		// check hero enchant count
		for(int i = 0; i < 7; i++) {
			// Stars beyond MaxEnchant are hidden. Within that range, the first Enchant stars are
			// filled and the rest show the background sprite.
			Transform trnfStar = trnfTarget.Find("S" + (i + 1));
			if(i < m_heroVO.MaxEnchant) {
				trnfStar.gameObject.SetActive(true);
				UISprite uiSprite2 = trnfStar.GetComponent<UISprite>();
				if(i < m_heroVO.Enchant) {
					uiSprite2.spriteName = "ico_star";
				} else {
					uiSprite2.spriteName = "ico_star_bg";	
				}
			} else {
				trnfStar.gameObject.SetActive(false);
			}
		}
		
		UpdateJewelList();
	}
	
	public void CloseJewel() {
		Transform trnfGrid = m_trnfRoot.Find("PanelJwl/PanelView/Grid");
		
		Transform trnfRoot = m_trnfRoot.Find("PanelJwl");	
		trnfRoot.gameObject.SetActive(false);
		
		GameObject.Find("Charc Camera").camera.enabled = true;
	
		UpdateHero();
		
		m_nScene = 1;
	}
	
	public void SellJewel() {
		// The item ID comes from the pressed button's parent row, using the same two-character
		// rule as UpdateJewelList.
		int nId = 10000 + int.Parse(UIButton.current.transform.parent.name.Substring(UIButton.current.transform.parent.name.Length - 2));
		
		// '만약에'라서 확인용
		CItemVO vo = CGameProxy.Instance.GetItemVO(nId);
		// Checks locally that the jewel is held, before any request is sent.
		if (vo == null || vo.Count == 0)
		{
			Alert ("ジェムがありません。");
			return;
		}
		
		// Subscribes before the request. SellJewelHandler removes the subscription when the sale
		// completes.
		CGameProxy.Instance.SellJewelFinish += SellJewelHandler;
		CGameProxy.Instance.SellJewel(nId);
	}
	
	/// <summary>
	/// Unsubscribes first so the next sale adds a fresh handler, then refreshes counts and reports
	/// the gold with "#,##0" formatting.
	/// </summary>
	private void SellJewelHandler(string sItemNm, int nGold) {
		CGameProxy.Instance.SellJewelFinish -= SellJewelHandler;
		PlaySound(5);
		
		UpdateJewelList();
		
		Alert(string.Format("売却:{0}\n\n上記を売却して\n{1}ゴールドを獲得しました。", sItemNm, nGold.ToString("#,##0")));
	}

	/// <summary>
	/// Uses the same row-based ID and ownership check as SellJewel, but equips the jewel on the
	/// current hero.
	/// </summary>
	public void EquipJewel() {
		int nId = 10000 + int.Parse(UIButton.current.transform.parent.name.Substring(UIButton.current.transform.parent.name.Length - 2));
		
		// '만약에'라서 확인용
		CItemVO vo = CGameProxy.Instance.GetItemVO(nId);
		if (vo == null || vo.Count == 0)
		{
			Alert ("ジェムがありません。");
			return;
		}
		
		// This subscription lasts for one completed request. EquipJewelHandler removes it.
		CGameProxy.Instance.EquipJewelFinish += EquipJewelHandler;
		CGameProxy.Instance.EquipJewel(m_heroVO.HeroNo, nId);
	}
	
	/// <summary>
	/// Redraws both the hero's sockets and the jewel counts, since equipping changes both.
	/// </summary>
	public void EquipJewelHandler() {
		CGameProxy.Instance.EquipJewelFinish -= EquipJewelHandler;
		PlaySound(6);
		
		UpdateHeroJewel();
		UpdateJewelList();
	}
}
