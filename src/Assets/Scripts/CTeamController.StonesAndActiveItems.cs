/*
 * Drives several popups on the team screen: gem crafting, choosing a hero's active buff item, and
 * rerolling equipment with per-slot locks. Gem crafting runs in a fixed order. StartMakeStone
 * records the chosen code, subscribes MakeStoneHandler and starts the StartProgress bar. When the
 * bar fills, DisplayMakeStoneResult reads the stored result. SetEnableButton clears that state 0.8
 * seconds later. Active item and equipment changes are sent through CGameProxy and finish in
 * handlers that refresh the hero display. m_nScene is rewritten on each open and close, and
 * m_nArrPrtct holds the lock flags shared by the equipment methods.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using LitJson;
using MobbloGameLib;

public partial class CTeamController : MonoBehaviour
{
	void UpdateStons()
	{
		// Refreshes every gem count label in the crafting panel from the item counts held by
		// CGameProxy.
		Transform trnfPanelJwlComp = m_trnfRoot.Find("PanelJwlComp");
		Transform trnfJewlBg = trnfPanelJwlComp.Find("PanelBg/JewelBg");
		
		// Item code 10000 is shown against a fixed 100; a missing item counts as 0.
		CItemVO itemVoStone = CGameProxy.Instance.GetItemVO(10000);
		UILabel uiLbl = trnfJewlBg.Find("Jwl00/Cnt").GetComponent<UILabel>();
		int nStoneCnt = 0;
		if(itemVoStone != null)
		{
			nStoneCnt = itemVoStone.Count;
		}
		// The "#,##0" format adds thousands separators, so 1234 is shown as "(1,234 / 100)".
		uiLbl.text = "(" + nStoneCnt.ToString("#,##0") + " / 100)";
		for(int i = 0; i < 9; i++)
		{
			// Maps i = 0..8 onto a 3x3 grid of two-digit types: i=0 gives 11, i=4 gives 22, i=8
			// gives 33. The row comes from i/3 and the column from i%3.
			int nStoneType = (i / 3 + 1) * 10 + (i % 3 + 1);
			int nStoneCode = 10000 + nStoneType;
			int nCnt = 0;
			CItemVO itemVO = CGameProxy.Instance.GetItemVO(nStoneCode);
			if(itemVO != null)
			{
				nCnt = itemVO.Count;
			}
			// Types ending in 1 or 2 show a "/ 5" target and types ending in 3 show only the
			// count. The 5 matches the minimum that StartMakeStone requires for those types.
			switch(i % 3)
			{
			case 0:
				trnfJewlBg.Find("Jwl" + nStoneType + "/Cnt").GetComponent<UILabel>().text = "(" + nCnt.ToString("#,##0") + " / 5)";
				break;
			case 1:
				trnfJewlBg.Find("Jwl" + nStoneType + "/Cnt").GetComponent<UILabel>().text = "(" + nCnt.ToString("#,##0") + " / 5)";
				break;
			case 2:
				trnfJewlBg.Find("Jwl" + nStoneType + "/Cnt").GetComponent<UILabel>().text = "(" + nCnt.ToString("#,##0") + ")";
				break;
			}
		}
	}
	
	public void OpenMakeStone()
	{
		// Resets all crafting state so DisplayMakeStoneResult cannot act on a previous selection,
		// then swaps the jewel list panel for the crafting panel.
		m_nScene = 5;
		
		m_nSelStoneCd = 0;
		m_nRsltStoneCd = 0;
		m_sRslt = string.Empty;
		
		m_trnfRoot.Find("PanelJwl").gameObject.SetActive(false);
		Transform trnfPanelJwlComp = m_trnfRoot.Find("PanelJwlComp");
		trnfPanelJwlComp.gameObject.SetActive(true);
		UpdateStons();
	}
	
	public void CloseMakeStone()
	{
		// Blocks closing while a craft result is stored. m_sRslt stays non-empty from
		// MakeStoneHandler until SetEnableButton clears it.
		if(m_sRslt != string.Empty)
		{
			return;
		}
		
		m_trnfRoot.Find("PanelJwlComp").gameObject.SetActive(false);
		m_trnfRoot.Find("PanelJwl").gameObject.SetActive(true);
		m_nScene = 4;
		UpdateJewelList();
	}
	
	public void StartMakeStone()
	{
		// A non-zero m_nSelStoneCd means a craft is already under way, so extra button presses are
		// ignored until SetEnableButton resets it.
		if(m_nSelStoneCd > 0)
		{
			return;
		}
		
		// The stone code comes from the last two characters of the pressed button's name, so a
		// button named "Jwl12" gives 10012. The name must end in two digits or int.Parse throws.
		m_nSelStoneCd = 10000 + int.Parse(UIButton.current.name.Substring(UIButton.current.name.Length - 2));
		
		int nCnt = 0;
		CItemVO itemVO = CGameProxy.Instance.GetItemVO(m_nSelStoneCd);
		if(itemVO != null)
		{
			nCnt = itemVO.Count;
		}
		
		int nMinCnt = 100;
		// Codes ending in 1 or 2 need 5 of that gem; any other ending needs 100. For 10013 the
		// check is count < 100.
		switch(m_nSelStoneCd % 10)
		{
		case 1:
		case 2:
			nMinCnt = 5;
			break;
		}
		if(nCnt < nMinCnt)
		{
			Alert("ジェムが不足しています。");
			// Clears the selection on failure so the guard above does not lock out the next
			// attempt.
			m_nSelStoneCd = 0;
			return;
		}
		UIButton.current.isEnabled = false;
		
		// Subscribes before sending the request; MakeStoneHandler removes itself, so each craft
		// keeps exactly one subscription.
		CGameProxy.Instance.MakeStoneFinish += MakeStoneHandler;
		CGameProxy.Instance.MakeStone(m_nSelStoneCd);
		// The progress animation runs alongside the request; its end, not the handler, triggers
		// the result display.
		StartCoroutine("StartProgress", UIButton.current.transform);
	}
	
	public void MakeStoneHandler(string sRslt, int nItemCd, int nRsltItemCd)
	{
		// Unsubscribes first so later MakeStoneFinish events do not reach this instance.
		CGameProxy.Instance.MakeStoneFinish -= MakeStoneHandler;
		
		// A reply for a different code than the one selected only raises an alert and stores
		// nothing.
		if(nItemCd != m_nSelStoneCd)
		{
			Alert("ERROR");
			return;
		}
		
		m_nRsltStoneCd = nRsltItemCd;
		m_sRslt = sRslt;
	}
	
	/// <summary>
	/// Fills the button's Progress sprite by 0.04 every 0.02 seconds. That is 25 steps, about half
	/// a second plus frame time, before the result is shown.
	/// </summary>
	IEnumerator StartProgress(Transform trnf)
	{
		Transform trnfPgrs = trnf.Find("Progress");
		trnfPgrs.gameObject.SetActive(true);
		UISprite uiSprt = trnfPgrs.GetComponent<UISprite>();
		uiSprt.fillAmount = 0;
		
		audio.PlayOneShot(m_auJwlStart);
		
		while(true)
		{
			yield return new WaitForSeconds(0.02f);
			uiSprt.fillAmount += 0.04f;
			if(uiSprt.fillAmount >= 1)
			{
				break;
			}
		}
		trnfPgrs.gameObject.SetActive(false);
		
		DisplayMakeStoneResult();
	}
	
	void DisplayMakeStoneResult()
	{
		// The "0#" format pads to two digits, so code 10011 gives "11" and a code of 10005 would
		// give "05", matching the Jwl node names.
		string sStoneIdx1 = (m_nSelStoneCd - 10000).ToString("0#");
		string sStoneIdx2 = (m_nRsltStoneCd - 10000).ToString("0#");
		
		Transform trnfStone1 = m_trnfRoot.Find("PanelJwlComp/PanelBg/JewelBg/Jwl" + sStoneIdx1);
		Transform trnfStone2 = m_trnfRoot.Find("PanelJwlComp/PanelBg/JewelBg/Jwl" + sStoneIdx2);
		
		// A result of "N" marks a failure on the source gem; any other value takes the success
		// branch.
		if(m_sRslt == "N")
		{
			audio.PlayOneShot(m_auJwlFailure);
			trnfStone1.Find("Failure").gameObject.SetActive(true);
		}
		else
		{
			audio.PlayOneShot(m_auJwlSuccess);
			// The arrow node name joins source and target indexes, so crafting 11 into 12 shows
			// "Arr1112".
			trnfStone1.parent.Find("Arr" + sStoneIdx1 + sStoneIdx2).gameObject.SetActive(true);
			trnfStone2.Find("Circle").gameObject.SetActive(true);
			trnfStone2.Find("Success").gameObject.SetActive(true);
		}
		// Counts are refreshed here, after the proxy has handled the craft, so the labels show the
		// new inventory.
		UpdateStons();
		StartCoroutine("SetEnableButton", trnfStone1);
	}
	
	/// <summary>
	/// Waits 0.8 seconds, re-enables the gem's button, and only then clears the craft state. This
	/// ends the window in which CloseMakeStone and StartMakeStone refuse to act.
	/// </summary>
	IEnumerator SetEnableButton(Transform trnf)
	{
		yield return new WaitForSeconds(0.8f);
		trnf.GetComponent<UIButton>().isEnabled = true;
		
		m_nSelStoneCd = 0;
		m_nRsltStoneCd = 0;
		m_sRslt = string.Empty;
	}
	
	public void ResetTweener()
	{
		// Works on whichever tween fired the current NGUI callback. It hides the tween's object
		// and rewinds the tween so that it can play forward again.
		UITweener.current.gameObject.SetActive(false);
		UITweener.current.ResetToBeginning();
		UITweener.current.enabled = true;
	}
	
	public void OpenActiveItem()
	{
		// The character camera is disabled while the popup is open and re-enabled by each close
		// path.
		GameObject.Find("Charc Camera").camera.enabled = false;
		
		m_nScene = 6;
		Transform trnfPanelActive = m_trnfRoot.Find("PanelActive");
		trnfPanelActive.gameObject.SetActive(true);
		trnfPanelActive.Find("Bg/Button230").GetComponent<UIButton>().isEnabled = true;
		TweenScale twScl = trnfPanelActive.GetComponent<TweenScale>();
		twScl.PlayForward();
		twScl.enabled = true;
		TweenAlpha twAlp = trnfPanelActive.GetComponent<TweenAlpha>();
		twAlp.PlayForward();
		twAlp.enabled = true;
		
		Transform trnf = trnfPanelActive.Find("Bg");
		// The first pass resets every listed item to its own sprite with the toggle off, so no
		// selection from an earlier opening remains.
		for(int i = 0; i < CGameProxy.Instance.ActiveItemList.Count; i++)
		{
			CActiveItemVO vo = CGameProxy.Instance.ActiveItemList[i];
			Transform trnfAi = trnf.Find("ActiveItem" + vo.ItemCode.ToString("0#"));
			trnfAi.Find("Background").GetComponent<UISprite>().spriteName = "active" + vo.ItemCode;
			trnfAi.GetComponent<UIToggle>().enabled = true;
			UIButton uiBtn = trnfAi.GetComponent<UIButton>();
			uiBtn.normalSprite = "active" + vo.ItemCode;
			uiBtn.hoverSprite = uiBtn.normalSprite;
			uiBtn.pressedSprite = uiBtn.normalSprite;
			trnfAi.GetComponent<UIToggle>().value = false;
		}
		for(int i = 0; i < CGameProxy.Instance.ActiveItemList.Count; i++)
		{
			CActiveItemVO vo = CGameProxy.Instance.ActiveItemList[i];
			Transform trnfAi = trnf.Find("ActiveItem" + vo.ItemCode.ToString("0#"));
			// LimitNo 0 means no area limit; otherwise the item stays locked while CurrentAreaNum
			// is below LimitNo. A LimitNo of 305 is shown as "3-5".
			if(vo.LimitNo == 0)
			{
				trnfAi.Find("Limit").gameObject.SetActive(false);
				trnfAi.GetComponent<UIToggle>().enabled = true;
				trnfAi.Find("Label").GetComponent<UILabel>().text = string.Format("Lv{0}", vo.Level);
			}
			else if(CGameProxy.Instance.CurrentAreaNum < vo.LimitNo)
			{
				trnfAi.Find("Limit").gameObject.SetActive(true);
				trnfAi.Find("Limit/Label").GetComponent<UILabel>().text = (vo.LimitNo / 100) + "-" + (vo.LimitNo % 100);
				trnfAi.GetComponent<UIToggle>().enabled = false;
			}
			else
			{
				trnfAi.Find("Limit").gameObject.SetActive(false);
				trnfAi.GetComponent<UIToggle>().enabled = true;
			}
			
			// Remove before Add keeps a single onChange handler per toggle across repeated
			// openings of the popup.
			EventDelegate.Remove(trnfAi.GetComponent<UIToggle>().onChange, UpdateSelectedActiveItem);
			EventDelegate.Add(trnfAi.GetComponent<UIToggle>().onChange, UpdateSelectedActiveItem);
			
			// Preselects the hero's current item and hides the cost sprite, because keeping the
			// current item is free.
			if(vo.ItemCode == m_heroVO.ActiveItemCode)
			{
				trnf.Find("Des/Sprite").gameObject.SetActive(false);
				m_nSelActItem = m_heroVO.ActiveItemCode;
				trnfAi.GetComponent<UIToggle>().value = true;
			}
		}
	}
	
	public void LimitActivItem()
	{
		// The item code is read from the last two characters of the parent object's name. LimitNo
		// is then split into area and stage, so 305 gives area 3 and stage 5, and the message uses
		// the area's name.
		int nCode = int.Parse(UIEventTrigger.current.transform.parent.name.Substring(UIEventTrigger.current.transform.parent.name.Length - 2));
		CActiveItemVO vo = CGameProxy.Instance.GetActiveItem(nCode);
		int nAreaNum = vo.LimitNo / 100;
		int nTmpNum = vo.LimitNo % 100;
		CAreaVO areaVO = CGameProxy.Instance.GetArea(nAreaNum);
		Alert(string.Format("{0}-{1}をクリアすると\n使用できます。", areaVO.AreaName, nTmpNum));
	}
	
	void UpdateSelectedActiveItem()
	{
		// Acts only when a toggle turns on; the toggle that turns off at the same time is ignored.
		if(UIToggle.current.value)
		{
			m_nSelActItem = int.Parse(UIToggle.current.name.Substring(UIToggle.current.name.Length - 2));
			Transform trnf = m_trnfRoot.Find("PanelActive/Bg");
			CActiveItemVO vo = CGameProxy.Instance.GetActiveItem(m_nSelActItem);
			trnf.Find("Des/Nm").GetComponent<UILabel>().text = vo.ItemName;
			trnf.Find("Des/Label").GetComponent<UILabel>().text = vo.Description;
			if(vo.ItemCode == m_heroVO.ActiveItemCode)
			{
				trnf.Find("Des/Sprite").gameObject.SetActive(false);
			}
			else
			{
				trnf.Find("Des/Sprite").gameObject.SetActive(true);
				// The cost to change is MaxEnchant*(MaxEnchant+1)/2, so MaxEnchant 4 shows 10.
				// CloseActiveItem checks the same formula.
				trnf.Find("Des/Sprite/Label").GetComponent<UILabel>().text = (m_heroVO.MaxEnchant * (m_heroVO.MaxEnchant + 1) / 2).ToString("#,##0");
			}
		}
	}
	
	public void CloseActiveItemPopup()
	{
		Transform trnfPanelActive = m_trnfRoot.Find("PanelActive");
		TweenScale twScl = trnfPanelActive.GetComponent<TweenScale>();
		twScl.PlayReverse();
		twScl.enabled = true;
		TweenAlpha twAlp = trnfPanelActive.GetComponent<TweenAlpha>();
		twAlp.PlayReverse();
		twAlp.enabled = true;
		GameObject.Find("Charc Camera").camera.enabled = true;
		
		// StartClosePanel receives the panel while the reverse tweens run. The hero view is
		// refreshed at once.
		StartCoroutine("StartClosePanel", trnfPanelActive);
		UpdateHero();
		m_nScene = 1;
	}
	
	public void CloseActiveItem()
	{
		// Choosing the current item closes the popup at no cost. Any other choice needs at least
		// the triangular cost in diamonds before a confirmation dialog is shown.
		if(m_heroVO.ActiveItemCode != m_nSelActItem)
		{
			int nCost = m_heroVO.MaxEnchant * (m_heroVO.MaxEnchant + 1) / 2;
			if(nCost > CGameProxy.Instance.CurrentDiamond)
			{
				Alert("ダイヤが不足しています。");
				return;
			}
			
			m_nScene = 17;
			// Reuses the shared alert dialog. The single button is swapped for No/Yes, and
			// CloseActiveItemConfirm undoes both listeners and buttons.
			Transform trnfAlert = GameObject.Find("UI Root").transform.Find("PanelAlert/Bg/Sprite");
			UILabel uiLbl = trnfAlert.Find("Label").GetComponent<UILabel>();
			uiLbl.text = "バフスキルを変更しますか？\n変更するとダイヤが消費されます。";
			trnfAlert.Find("Button230").gameObject.SetActive(false);
			
			trnfAlert.Find("ButtonNo").gameObject.SetActive(true);
			UIButton uiBtn = trnfAlert.Find("ButtonNo").GetComponent<UIButton>();
			EventDelegate.Add(uiBtn.onClick, CloseActiveItemConfirm);
			
			trnfAlert.Find("ButtonYes").gameObject.SetActive(true);
			uiBtn = trnfAlert.Find("ButtonYes").GetComponent<UIButton>();
			EventDelegate.Add(uiBtn.onClick, SetActiveItem);
			
			GameObject.Find("Charc Camera").camera.enabled = false;
			trnfAlert.parent.parent.gameObject.SetActive(true);
		}
		else
		{
			CloseActiveItemPopup();
		}
	}
	
	public void SetActiveItem()
	{
		// Shows the indicator, which ActiveItemFinishHandler hides. The dialog is closed first,
		// restoring m_nScene to 6, before the request is sent.
		m_trnfIndc.gameObject.SetActive(true);
		
		CloseActiveItemConfirm();
		CGameProxy.Instance.SetActiveItem(m_heroVO.HeroNo, m_nSelActItem, m_heroVO.MaxEnchant);
	}
	
	public void CloseActiveItemConfirm()
	{
		Transform trnfAlert = GameObject.Find("UI Root").transform.Find("PanelAlert/Bg/Sprite");
		trnfAlert.Find("Button230").gameObject.SetActive(true);
		
		trnfAlert.Find("ButtonNo").gameObject.SetActive(false);
		UIButton uiBtn = trnfAlert.Find("ButtonNo").GetComponent<UIButton>();
		// Removes the listeners added in CloseActiveItem, so a reopened dialog does not fire
		// SetActiveItem twice.
		EventDelegate.Remove(uiBtn.onClick, CloseActiveItemConfirm);
		
		trnfAlert.Find("ButtonYes").gameObject.SetActive(false);
		uiBtn = trnfAlert.Find("ButtonYes").GetComponent<UIButton>();
		EventDelegate.Remove(uiBtn.onClick, SetActiveItem);
		
		trnfAlert.parent.parent.gameObject.SetActive(false);
		
		m_nScene = 6;
	}
	
	public void ActiveItemFinishHandler()
	{
		m_trnfIndc.gameObject.SetActive(false);
		
		Transform trnfPanelActive = m_trnfRoot.Find("PanelActive");
		// Hides the panel directly without the reverse tweens used by CloseActiveItemPopup.
		trnfPanelActive.gameObject.SetActive(false);
		GameObject.Find("Charc Camera").camera.enabled = true;
		
		UpdateHero();
		m_nScene = 1;
	}
	
	public void OpenEquipment()
	{
		OpenHeroEquipment(false);
	}
	
	public void OpenHeroEquipment(bool bTuto)
	{
		GameObject.Find("Charc Camera").camera.enabled = false;
		
		// Tuto
		if(!bTuto && CGameProxy.Instance.Missions[3] == "N")
		{
			m_nDv = 2;
			CGameProxy.Instance.TutoEqmtStep = 5;
			OpenTutorial();
			return;
		}
		
		m_nScene = 9;
		Transform trnfPanelEquipment = m_trnfRoot.Find("PanelEqmt");
		Transform trnfPanelEquipmentBg = trnfPanelEquipment.Find("Bg");
		// All three lock toggles and m_nArrPrtct are cleared, so every session starts with no
		// slots locked.
		trnfPanelEquipmentBg.Find("Eqmt1/Toggle").GetComponent<UIToggle>().value = false;
		trnfPanelEquipmentBg.Find("Eqmt2/Toggle").GetComponent<UIToggle>().value = false;
		trnfPanelEquipmentBg.Find("Eqmt3/Toggle").GetComponent<UIToggle>().value = false;
		
		for(int i = 0; i < m_nArrPrtct.Length; i++)
		{
			m_nArrPrtct[i] = 0;
		}
		
		// Labels are filled before the panel is activated and its tweens start.
		DisplayHeroEquipment();
		trnfPanelEquipment.gameObject.SetActive(true);
		TweenScale twScl = trnfPanelEquipment.GetComponent<TweenScale>();
		twScl.PlayForward();
		twScl.enabled = true;
		TweenAlpha twAlp = trnfPanelEquipment.GetComponent<TweenAlpha>();
		twAlp.PlayForward();
		twAlp.enabled = true;
	}
	
	public void CloseEquipment()
	{
		m_nScene = 1;
		Transform trnfPanelEquipment = m_trnfRoot.Find("PanelEqmt");
		
		GameObject.Find("Charc Camera").camera.enabled = true;
		
		TweenScale twScl = trnfPanelEquipment.GetComponent<TweenScale>();
		twScl.PlayReverse();
		twScl.enabled = true;
		TweenAlpha twAlp = trnfPanelEquipment.GetComponent<TweenAlpha>();
		twAlp.PlayReverse();
		twAlp.enabled = true;
		
		UpdateHero();
		StartCoroutine("StartClosePanel", trnfPanelEquipment);
	}
	
	void DisplayHeroEquipment()
	{
		Transform trnf = m_trnfRoot.Find("PanelEqmt");
		Transform trnfBg = trnf.Find("Bg");
		// The attack, defense and HP slots follow the same pattern. An empty slot shows the slot
		// sprite with blank values. A legend code of 0 uses the plain sprite prefix; a non-zero
		// code uses the "ld" sprite and shows LegendValue multiplied by 100 with a percent sign.
		if(m_heroVO.EquipmentAp == null)
		{
			trnfBg.Find("Eqmt1/Sprite").GetComponent<UISprite>().spriteName = "big_sword_slot";
			trnfBg.Find("Eqmt1/EqmtNm").GetComponent<UILabel>().text = "装備無し";
			trnfBg.Find("Eqmt1/EqmtVal").GetComponent<UILabel>().text = string.Empty;
			trnfBg.Find("Eqmt1/LgdVal").GetComponent<UILabel>().text = string.Empty;
		}
		else
		{
			trnfBg.Find("Eqmt1/EqmtNm").GetComponent<UILabel>().text = m_heroVO.EquipmentAp.EquipmentName;
			trnfBg.Find("Eqmt1/EqmtVal").GetComponent<UILabel>().text = string.Format("攻撃力+{0}", m_heroVO.EquipmentAp.EquipmentValue);
			if(m_heroVO.EquipmentAp.LegendCode == 0)
			{
				trnfBg.Find("Eqmt1/Sprite").GetComponent<UISprite>().spriteName = "ap" + m_heroVO.EquipmentAp.EquipmentCode;
				trnfBg.Find("Eqmt1/LgdVal").GetComponent<UILabel>().text = string.Empty;
			}
			else
			{
				trnfBg.Find("Eqmt1/Sprite").GetComponent<UISprite>().spriteName = "apld" + m_heroVO.EquipmentAp.EquipmentCode;
				trnfBg.Find("Eqmt1/LgdVal").GetComponent<UILabel>().text = m_heroVO.EquipmentAp.LegendName + " +" + m_heroVO.EquipmentAp.LegendValue * 100 + "%";
			}
		}
		
		if(m_heroVO.EquipmentDp == null)
		{
			trnfBg.Find("Eqmt2/Sprite").GetComponent<UISprite>().spriteName = "big_shield_slot";
			trnfBg.Find("Eqmt2/EqmtNm").GetComponent<UILabel>().text = "装備無し";
			trnfBg.Find("Eqmt2/EqmtVal").GetComponent<UILabel>().text = string.Empty;
			trnfBg.Find("Eqmt2/LgdVal").GetComponent<UILabel>().text = string.Empty;
		}
		else
		{
			trnfBg.Find("Eqmt2/EqmtNm").GetComponent<UILabel>().text = m_heroVO.EquipmentDp.EquipmentName;
			trnfBg.Find("Eqmt2/EqmtVal").GetComponent<UILabel>().text = string.Format("防御力+{0}", m_heroVO.EquipmentDp.EquipmentValue);
			if(m_heroVO.EquipmentDp.LegendCode == 0)
			{
				trnfBg.Find("Eqmt2/Sprite").GetComponent<UISprite>().spriteName = "dp" + m_heroVO.EquipmentDp.EquipmentCode;
				trnfBg.Find("Eqmt2/LgdVal").GetComponent<UILabel>().text = string.Empty;
			}
			else
			{
				trnfBg.Find("Eqmt2/Sprite").GetComponent<UISprite>().spriteName = "dpld" + m_heroVO.EquipmentDp.EquipmentCode;
				trnfBg.Find("Eqmt2/LgdVal").GetComponent<UILabel>().text = m_heroVO.EquipmentDp.LegendName + " +" + m_heroVO.EquipmentDp.LegendValue * 100 + "%";
			}
		}
		
		if(m_heroVO.EquipmentHp == null)
		{
			trnfBg.Find("Eqmt3/Sprite").GetComponent<UISprite>().spriteName = "big_armor_slot";
			trnfBg.Find("Eqmt3/EqmtNm").GetComponent<UILabel>().text = "装備無し";
			trnfBg.Find("Eqmt3/EqmtVal").GetComponent<UILabel>().text = string.Empty;
			trnfBg.Find("Eqmt3/LgdVal").GetComponent<UILabel>().text = string.Empty;
		}
		else
		{
			trnfBg.Find("Eqmt3/EqmtNm").GetComponent<UILabel>().text = m_heroVO.EquipmentHp.EquipmentName;
			trnfBg.Find("Eqmt3/EqmtVal").GetComponent<UILabel>().text = string.Format("HP+{0}", m_heroVO.EquipmentHp.EquipmentValue);
			if(m_heroVO.EquipmentHp.LegendCode == 0)
			{
				trnfBg.Find("Eqmt3/Sprite").GetComponent<UISprite>().spriteName = "hp" + m_heroVO.EquipmentHp.EquipmentCode;
				trnfBg.Find("Eqmt3/LgdVal").GetComponent<UILabel>().text = string.Empty;
			}
			else
			{
				trnfBg.Find("Eqmt3/Sprite").GetComponent<UISprite>().spriteName = "hpld" + m_heroVO.EquipmentHp.EquipmentCode;
				trnfBg.Find("Eqmt3/LgdVal").GetComponent<UILabel>().text = m_heroVO.EquipmentHp.LegendName + " +" + m_heroVO.EquipmentHp.LegendValue * 100 + "%";
			}
		}
		
		int nCrystal = 0;
		CItemVO itemVO = CGameProxy.Instance.GetItemVO(10000);
		if(itemVO != null)
		{
			nCrystal = itemVO.Count;
		}
		// Shows the owned count of item 10000 against the account level's MaxMagicCount.
		trnfBg.Find("Jwl/Label").GetComponent<UILabel>().text = nCrystal + "/" + CGameProxy.Instance.AccountLevelVO.MaxMagicCount;
		// The reroll price is 5*M*(M-1)/2 + 20 for M = MaxEnchant, so M=1 gives 20 and M=3 gives
		// 35. SelectEquipment and SelectEqmtLock use the same formula.
		int nCost = 5 * m_heroVO.MaxEnchant * (m_heroVO.MaxEnchant - 1) / 2 + 20;
		trnfBg.Find("ButtonSelect/Label").GetComponent<UILabel>().text = string.Format("x{0}  生成",
			nCost);
	}
	
	public void SelectEquipment2()
	{
		string sRslt = string.Empty;
		// Joins the lock flags with colons, so locks on the first slot only give "1:0:0".
		for(int i = 0; i < m_nArrPrtct.Length; i++)
		{
			if(i == 0)
			{
				sRslt = m_nArrPrtct[i].ToString();
			}
			else
			{
				sRslt = sRslt + ":" + m_nArrPrtct[i].ToString();
			}
		}
		
		Transform trnf = m_trnfRoot.Find("PanelEqmt/Bg");
		// Select and Close stay disabled until DisplayEquipmentResult turns them back on.
		trnf.Find("ButtonSelect").GetComponent<UIButton>().isEnabled = false;
		trnf.Find("ButtonClose").GetComponent<UIButton>().isEnabled = false;
		
		CGameProxy.Instance.SelectEquipment2(m_heroVO.HeroNo, sRslt);
	}
	public void SelectEquipment()
	{
		string sRslt = string.Empty;
		int nCost = 0;
		int nCntCrystel = 5 * m_heroVO.MaxEnchant * (m_heroVO.MaxEnchant - 1) / 2 + 20;
		
		for(int i = 0; i < m_nArrPrtct.Length; i++)
		{
			if(i == 0)
			{
				sRslt = m_nArrPrtct[i].ToString();
			}
			else
			{
				sRslt = sRslt + ":" + m_nArrPrtct[i].ToString();
			}
			// Each locked slot adds five times the base price to nCost.
			if(m_nArrPrtct[i] == 1)
			{
				nCost += nCntCrystel * 5;
			}
		}
		
		int nStoneCnt = 0;
		CItemVO itemVO = CGameProxy.Instance.GetItemVO(10000);
		if(itemVO != null)
		{
			nStoneCnt = itemVO.Count;
		}
		// Only the base price is checked against the count of item 10000; a shortfall raises an
		// alert before any button is disabled.
		if(nStoneCnt < nCntCrystel)
		{
			Alert("クリスタルが不足しています。");
			return;
		}
		
		Transform trnf = m_trnfRoot.Find("PanelEqmt/Bg");
		trnf.Find("ButtonSelect").GetComponent<UIButton>().isEnabled = false;
		trnf.Find("ButtonClose").GetComponent<UIButton>().isEnabled = false;
		
		CGameProxy.Instance.SelectEquipment(m_heroVO.HeroNo, sRslt);
	}
	
	void SelectEquipmentFinishHandler(int nAlarm)
	{
		Transform trnf = m_trnfRoot.Find("PanelEqmt/Bg");
		PlaySound(8);
		
		for(int i = 0; i < m_nArrPrtct.Length; i++)
		{
			// The effect prefab is spawned only on unlocked slots (flag 0), scaled to 180 and
			// destroyed after 3 seconds.
			if(m_nArrPrtct[i] == 0)
			{
				Transform trnfEqmt = trnf.Find("Eqmt" + (i + 1));
				Transform trnfPop = Instantiate(m_trnfInstPrf, trnfEqmt.position, Quaternion.identity) as Transform;
				trnfPop.parent = trnfEqmt;
				trnfPop.localScale = new Vector3(180, 180, 180);
				Destroy(trnfPop.gameObject, 3f);
			}
		}
		
		StartCoroutine("DisplayEquipmentResult", nAlarm);
	}
	
	IEnumerator DisplayEquipmentResult(int nAlarm)
	{
		// Waits 1.5 seconds so the effects play before the labels change to the new equipment.
		yield return new WaitForSeconds(1.5f);
		
		DisplayHeroEquipment();
		
		Transform trnfBg = m_trnfRoot.Find("PanelEqmt/Bg");
		trnfBg.Find("ButtonSelect").GetComponent<UIButton>().isEnabled = true;
		trnfBg.Find("ButtonClose").GetComponent<UIButton>().isEnabled = true;
		
		// A positive nAlarm opens the alarm panel. Remove-then-Add keeps one CloseAlarm listener
		// on its close button.
		if(nAlarm > 0)
		{
			UIButton uiBtn = m_trnfRoot.Find("PanelAlarm/Sprite/ButtonClose").GetComponent<UIButton>();
			EventDelegate.Remove(uiBtn.onClick, CloseAlarm);
			EventDelegate.Add(uiBtn.onClick, CloseAlarm);
			m_trnfRoot.Find("PanelAlarm").gameObject.SetActive(true);
		}
	}
	
	public void CloseAlarm()
	{
		m_trnfRoot.Find("PanelAlarm").gameObject.SetActive(false);
	}
	
	public void SelectEqmtLock(int nIdx)
	{
		PlaySound(7);
		Transform trnf = m_trnfRoot.Find("PanelEqmt");
		Transform trnfBg = trnf.Find("Bg");
		
		// A slot with no equipment raises an alert, forces its toggle off and returns before
		// m_nArrPrtct is touched.
		switch(nIdx)
		{
		case 1:
			if(m_heroVO.EquipmentAp == null)
			{
				Alert("装備がありません。");
				UIToggle uiTg = trnfBg.Find("Eqmt" + nIdx + "/Toggle").GetComponent<UIToggle>();
				uiTg.value = false;
				return;
			}
			else
			{
				UIToggle uiTg = trnfBg.Find("Eqmt" + nIdx + "/Toggle").GetComponent<UIToggle>();
				uiTg.value = true;
			}
			break;
		case 2:
			if(m_heroVO.EquipmentDp == null)
			{
				Alert("装備がありません。");
				UIToggle uiTg = trnfBg.Find("Eqmt" + nIdx + "/Toggle").GetComponent<UIToggle>();
				uiTg.value = false;
				return;
			}
			break;
		case 3:
			if(m_heroVO.EquipmentHp == null)
			{
				Alert("装備がありません。");
				UIToggle uiTg = trnfBg.Find("Eqmt" + nIdx + "/Toggle").GetComponent<UIToggle>();
				uiTg.value = false;
				return;
			}
			break;
		}
		
		int nCntCrystel = 5 * m_heroVO.MaxEnchant * (m_heroVO.MaxEnchant - 1) / 2 + 20;

		int nCost = 0;
		// Rebuilds every lock flag from the three toggle states rather than only the clicked one,
		// so the array always mirrors the UI.
		for(int i = 0; i < 3; i++)
		{
			UIToggle uiTg = trnfBg.Find("Eqmt" + (i + 1) + "/Toggle").GetComponent<UIToggle>();
			if(uiTg.value)
			{
				m_nArrPrtct[i] = 1;
				nCost += nCntCrystel * 5;
			}
			else
			{
				m_nArrPrtct[i] = 0;
			}
		}
		// nCost equals three times the per-slot lock price only when all three toggles are on. The
		// toggle just clicked is then turned back off, leaving at most two locks.
		if(nCost == nCntCrystel * 5 * 3)
		{
			Alert("ロックは最大2か所まで可能です。");
			UIToggle uiTg = trnfBg.Find("Eqmt" + nIdx + "/Toggle").GetComponent<UIToggle>();
			uiTg.value = false;
			m_nArrPrtct[nIdx - 1] = 0;
			nCost -= nCntCrystel * 5;
		}
	}
}
