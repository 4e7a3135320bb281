/*
 * Drives the hero-list, hero-detail, deck-editing, reward and ranking screens for both the PvP
 * mode and the team-battle mode of the main controller. Which mode's panel gets drawn is chosen
 * each time by whether m_trnfPvp is active, so most methods pick between m_trnfPvp and
 * m_trnfTeamBtl the same way. Deck edits go out through CGameProxy, and the proxy's replies land
 * in the *FinishHandler methods, which redraw slots and move hero cells between the grid and
 * m_pvpEquipHero. m_nSelectedHeroNo, m_nDelHeroNo and m_nDeckIdx carry state from a click to the
 * matching finish handler, so each handler relies on them having been set by the request that
 * preceded it.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public partial class CMainController : MonoBehaviour
{
	private void GetTPvpHeroList(List<CHeroVO> list)
	{
		// Kept so SelectHeroHandler can find the clicked hero by number later.
		m_heroList = list;

		Transform trnfTab = m_trnfTeamBtl.Find("Bg/Sprite/TabSprite2");
		trnfTab.gameObject.SetActive(true);

		// Negating CompareTo sorts by CampareGrade in descending order, so the highest grade comes
		// first.
		list.Sort(
			delegate(CHeroVO x, CHeroVO y)
			{
				return -1 * x.CampareGrade.CompareTo(y.CampareGrade);
			}
		);

		trnfTab.Find("Label").GetComponent<UILabel>().text = "チームバトルのチームを編成してください。";

		// The grid is initialised only once, and on later calls it is only cleared and refilled.
		if (m_teamBtlGrid.IsInit() == false)
		{
			m_teamBtlGrid.InitData(null);
		}

		if (m_trnfTeamBtlGrid.childCount != 0)
		{
			m_teamBtlGrid.ClearItem();
		}

		int nHeroCount = list.Count;
		for (int i = 0; i < nHeroCount; i++)
		{
			PvPCellData cellData = new PvPCellData();
			cellData.Index = i;
			cellData.heroVO = list[i];
			cellData.onClickHero = new EventDelegate(this, "SelectHeroHandler");

			// Every hero is added first, and the inner loop removes the ones already in a
			// team-battle slot. Those cells are kept in m_pvpEquipHero under their slot index
			// instead of being discarded.
			m_teamBtlGrid.AddItem(cellData);
			// 출전중인 팀배틀 유닛
			for (int e = 0; e < 3; e++)
			{
				CHeroVO outHero = CGameProxy.Instance.TPVPDeckList[e];
				if (outHero != null)
				{
					if (outHero.HeroNo == list[i].HeroNo)
					{
						m_pvpEquipHero[e] = cellData;
						m_teamBtlGrid.RemoveItem(cellData);
						break;
					}
				}
			}
		}
		// Called once after the loop so the grid redraws after all adds and removes are done,
		// rather than once per item.
		m_teamBtlGrid.UpdateAllCellData();

		m_trnfIndc2.gameObject.SetActive(false);
	}

	public void DisplayHero(Transform trnfCharc, CHeroVO heroVO, bool bStt)
	{
		// The parent sprite's depth is the base for every layer below. The character is at +1, Lv
		// at +2, the deck icon at +3, the frame at +19 and the stars at +20 to +26, so stars draw
		// over the frame and the frame draws over the character.
		int frameDepth = trnfCharc.parent.GetComponent<UISprite>().depth;
		trnfCharc.parent.Find("Frame").GetComponent<UISprite>().spriteName = "team_slot_fram_" + heroVO.AttributeType;

		UISprite sprite = trnfCharc.GetComponent<UISprite>();
		// The atlas name uses the first three characters of ImageName, so ImageName must be at
		// least three characters long or Substring throws.
		sprite.atlas = m_bundleUIChar.Load("UICharacter" + heroVO.ImageName.Substring(0, 3), typeof(UIAtlas)) as UIAtlas;
		sprite.spriteName = heroVO.ImageName;
		sprite.depth = frameDepth + 1;

		// new
		trnfCharc.Find("New").gameObject.SetActive(heroVO.IsNew);

		// LV
		trnfCharc.Find("Lv").gameObject.SetActive(true);
		UILabel labelLv = trnfCharc.Find("Lv").GetComponent<UILabel>();
		labelLv.text = "Lv" + heroVO.Level;
		labelLv.depth = frameDepth + 2;

		// PvP 덱 아이콘
		Transform trnfNum1 = trnfCharc.Find("Num1");
		// Hidden by default so that a reused icon does not keep the mark from an earlier hero.
		trnfNum1.gameObject.SetActive(false);

		// The mark is shown only when the caller asks for it (bStt) and the hero sits in any PvP
		// deck.
		if (bStt && IsPvpDeck(heroVO.HeroNo) == true)
		{
			trnfNum1.gameObject.SetActive(true);
			trnfNum1.GetComponent<UISprite>().spriteName = "team_pvp";
			trnfNum1.GetComponent<UISprite>().depth = frameDepth + 3;
		}
		// Star
		for (int i = 0; i < 7; i++)
		{
			Transform trnfStar = trnfCharc.Find("S" + (i + 1));
			// Slots S1 to S7 work like this: slots below MaxEnchant are shown, filled up to
			// Enchant, and the rest are hidden. For example, MaxEnchant 5 with Enchant 3 gives S1
			// to S3 filled, S4 and S5 as empty backgrounds, and S6 and S7 hidden.
			if (i < heroVO.MaxEnchant)
			{
				trnfStar.gameObject.SetActive(true);
				UISprite spriteStar = trnfStar.GetComponent<UISprite>();
				spriteStar.depth = frameDepth + (20 + i);
				if (i < heroVO.Enchant)
				{
					spriteStar.spriteName = "ico_star";	
				}
				else
				{
					spriteStar.spriteName = "ico_star_bg";	
				}
			}
			else
			{
				trnfStar.gameObject.SetActive(false);
			}
		}

		trnfCharc.parent.Find("Frame").GetComponent<UISprite>().depth = frameDepth + 19;
	}

	public bool IsPvpDeck(int nHeroNo)
	{
		// Scans every deck in the jagged PvpDeckList and skips empty slots. The flag breaks out of
		// both loops at the first match.
		bool bOut = false;

		for (int i = 0; i < CGameProxy.Instance.PvpDeckList.Length; i++)
		{
			for (int j = 0; j < CGameProxy.Instance.PvpDeckList[i].Length; j++)
			{
				if (CGameProxy.Instance.PvpDeckList[i][j] != null)
				{
					if (CGameProxy.Instance.PvpDeckList[i][j].HeroNo == nHeroNo)
					{
						bOut = true;
						break;
					}
				}
			}

			if (bOut == true)
			{
				break;
			}
		}

		return bOut;
	}

	// 덱 편성에서 유닛을 선택한 경우
	public void SelectDeckHeroHandler()
	{
		// The slot index is the last character of the clicked object's name minus one. The deck
		// icons are named Hero1 to Hero3, so "Hero2" gives index 1. Only a single trailing digit
		// is read.
		int nHeroPos = int.Parse(UIEventTrigger.current.name.Substring(UIEventTrigger.current.name.Length - 1)) - 1;

		// An inactive PvP root means team-battle mode, so the hero comes from the team-battle deck
		// instead of the PvP deck.
		if (m_trnfPvp.gameObject.activeSelf == false)
		{
			OpenHeroInfo(CGameProxy.Instance.TPVPDeckList[nHeroPos]);
		}
		else
		{
			OpenHeroInfo(CGameProxy.Instance.PvpDeck[nHeroPos]);
		}
	}

	// 유닛 선택에서 유닛을 선택한 경우
	public void SelectHeroHandler()
	{
		// The trigger's name must have at least three ':'-separated fields, with the hero number
		// in the third. The full name is also kept in m_selectHeroInfo.
		m_selectHeroInfo = UIEventTrigger.current.name;

		string[] split = m_selectHeroInfo.Split(':');
		int nHeroNo = int.Parse(split[2]);

		int nHeroCount = m_heroList.Count;
		for (int i = 0; i < nHeroCount; i++)
		{
			if (m_heroList[i].HeroNo == nHeroNo)
			{
				// Clears the new flag both in the data and on the clicked cell's badge, so the
				// badge stays off after the grid redraws.
				m_heroList[i].IsNew = false;
				UIEventTrigger.current.transform.Find("Charc/New").gameObject.SetActive(false);
				OpenHeroInfo(m_heroList[i]);
				break;
			}
		}
	}

	public void OpenHeroInfo(CHeroVO heroVO)
	{
		// The previous scene is saved so that CloseHeroInfo and CloseTeamHeroInfo can restore it.
		m_nOldScene = m_nScene;
		m_nScene = (int)Scenes.HERO_INFO;

		bool bPvp = true;
		DisplayArrow(false);
		// Remembered for the later apply or remove buttons, which act on this hero.
		m_nSelectedHeroNo = heroVO.HeroNo;
		Transform trnfInfo = m_trnfPvp.Find("PanelHeroInfo/Bg");
		if (m_trnfPvp.gameObject.activeSelf == false)
		{
			trnfInfo = m_trnfTeamBtl.Find("PanelHeroInfo/Bg");
			bPvp = false;
		}

		// 캐릭터 아이콘
		DisplayHero(trnfInfo.Find("Item/Charc"), heroVO, true);
		// 이름
		trnfInfo.Find("Nm").GetComponent<UILabel>().text = heroVO.HeroName;
		// 레벨
		trnfInfo.Find("Lvl").GetComponent<UILabel>().text = string.Empty + "[E59909]Lv" + heroVO.Level + "[-]";
		// EXP
		UISlider slider = trnfInfo.Find("Progress Bar").GetComponent<UISlider>();
		// At or above max level the fill is hidden and the label reads Max. Otherwise a zero ratio
		// makes the slider fully transparent. The label shows the ratio as a percentage with up to
		// two decimals, so 0.456 becomes 45.6%.
		if (heroVO.Level >= heroVO.MaxLevel)
		{
			slider.transform.Find("Foreground").gameObject.SetActive(false);
			slider.transform.Find("Label").GetComponent<UILabel>().text = "Max";
		}
		else
		{
			slider.transform.Find("Foreground").gameObject.SetActive(true);
			if (heroVO.CurrentExperienceRatio > 0)
			{
				slider.alpha = 1.0f;
				slider.value = heroVO.CurrentExperienceRatio;
			}
			else
			{
				slider.alpha = 0f;
				slider.value = heroVO.CurrentExperienceRatio;
			}
			slider.transform.Find("Label").GetComponent<UILabel>().text = (heroVO.CurrentExperienceRatio * 100f).ToString("0.##") + "%";
		}

		// HP
		int nEquipmentHp = (heroVO.EquipmentHp != null)? heroVO.EquipmentHp.EquipmentValue : 0;
		// The base figure has the equipment bonus taken out, and the bracketed figure adds that
		// bonus back to the increment, cut down to an int. For example, InfoHealthPoint 1500,
		// equipment 200 and increment 50.4 show as "1,300" then "(+250)". AP and DP below work the
		// same way.
		trnfInfo.Find("Hp/Label").GetComponent<UILabel>().text = (heroVO.InfoHealthPoint - nEquipmentHp).ToString("###,##0") + "[E59909](+" + (int)(nEquipmentHp + heroVO.InfoHealthPointInc) + ")[-]";
		// AP
		int nEquipmentAp = (heroVO.EquipmentAp != null)? heroVO.EquipmentAp.EquipmentValue : 0;
		trnfInfo.Find("Ap/Label").GetComponent<UILabel>().text = (heroVO.OriginAttackPoint - nEquipmentAp).ToString("###,##0") + "[E59909](+" + (int)(nEquipmentAp + heroVO.InfoOriginAttackPointInc) + ")[-]";
		// DP
		int nEquipmentDp = (heroVO.EquipmentDp != null)? heroVO.EquipmentDp.EquipmentValue : 0;
		trnfInfo.Find("Dp/Label").GetComponent<UILabel>().text = (heroVO.OriginDefencePoint - nEquipmentDp).ToString("###,##0") + "[E59909](+" + (int)(nEquipmentDp + heroVO.InfoOriginDefencePointInc) +")[-]";

		DisplayHeroEquipment(heroVO);

		// 덱 편성 상태
		bool bDeck = false;
		// Membership is checked only against the deck of the current mode, and it decides which of
		// the two buttons is shown.
		if (bPvp == true)
		{
			for (int i = 0; i < CGameProxy.Instance.PvpDeck.Length; i++)
			{
				if (CGameProxy.Instance.PvpDeck[i] != null)
				{
					if (CGameProxy.Instance.PvpDeck[i].HeroNo == heroVO.HeroNo)
					{
						bDeck = true;
						break;
					}
				}
			}
		}
		else
		{
			for (int i = 0; i < CGameProxy.Instance.TPVPDeckList.Length; i++)
			{
				if (CGameProxy.Instance.TPVPDeckList[i] != null)
				{
					if (CGameProxy.Instance.TPVPDeckList[i].HeroNo == heroVO.HeroNo)
					{
						bDeck = true;
						break;
					}
				}
			}
		}
		
		// 출격 버튼
		if (bDeck == true)
		{
			trnfInfo.Find("ButtonApp").gameObject.SetActive(false);
			trnfInfo.Find("ButtonExit").gameObject.SetActive(true);
		}
		else
		{
			trnfInfo.Find("ButtonApp").gameObject.SetActive(true);
			trnfInfo.Find("ButtonExit").gameObject.SetActive(false);
		}

		if (bPvp == true)
		{
			m_trnfPvp.Find("PanelHeroInfo").gameObject.SetActive(true);
		}
		else
		{
			m_trnfTeamBtl.Find("PanelHeroInfo").gameObject.SetActive(true);
		}
	}

	public void DisplayArrow(bool bShow)
	{
		Transform trnfTeam = m_trnfPvp.Find("Bg/Sprite/Team");
		if (m_trnfPvp.gameObject.activeSelf == false)
		{
			trnfTeam = m_trnfTeamBtl.Find("Bg/Sprite/Team");
		}
		trnfTeam.Find("Arrow1").gameObject.SetActive(bShow);		
		trnfTeam.Find("Arrow2").gameObject.SetActive(bShow);		
		trnfTeam.Find("Arrow3").gameObject.SetActive(bShow);		
	}

	/// <summary>
	/// Each of the three slots (Eqmt1 attack, Eqmt2 defence, Eqmt3 HP) shows an empty-slot sprite
	/// and clears its labels when nothing is equipped. A LegendCode of 0 selects the plain sprite
	/// prefix and a blank legend label. Any other code selects the "ld" prefix and shows
	/// LegendValue as a percentage, so 0.15 appears as "+15%".
	/// </summary>
	private void DisplayHeroEquipment (CHeroVO heroVO)
	{
		Transform trnfEqmt = m_trnfPvp.Find("PanelHeroInfo/Bg");
		if (m_trnfPvp.gameObject.activeSelf == false)
		{
			trnfEqmt = m_trnfTeamBtl.Find("PanelHeroInfo/Bg");
		}
		
		// 공격자 장비
		if (heroVO.EquipmentAp == null)
		{
			trnfEqmt.Find("Eqmt1/Sprite").GetComponent<UISprite>().spriteName = "big_sword_slot";
			trnfEqmt.Find("Eqmt1/EqmtNm").GetComponent<UILabel>().text = "装備無し";
			trnfEqmt.Find("Eqmt1/EqmtVal").GetComponent<UILabel>().text = string.Empty;
			trnfEqmt.Find("Eqmt1/LgdVal").GetComponent<UILabel>().text = string.Empty;
		}
		else
		{
			trnfEqmt.Find("Eqmt1/EqmtNm").GetComponent<UILabel>().text = heroVO.EquipmentAp.EquipmentName;
			trnfEqmt.Find("Eqmt1/EqmtVal").GetComponent<UILabel>().text = string.Format("攻撃力+{0}", heroVO.EquipmentAp.EquipmentValue);
			if (heroVO.EquipmentAp.LegendCode == 0)
			{
				trnfEqmt.Find("Eqmt1/Sprite").GetComponent<UISprite>().spriteName = "ap" + heroVO.EquipmentAp.EquipmentCode;
				trnfEqmt.Find("Eqmt1/LgdVal").GetComponent<UILabel>().text = string.Empty;
			}
			else
			{
				trnfEqmt.Find("Eqmt1/Sprite").GetComponent<UISprite>().spriteName = "apld" + heroVO.EquipmentAp.EquipmentCode;
				trnfEqmt.Find("Eqmt1/LgdVal").GetComponent<UILabel>().text = heroVO.EquipmentAp.LegendName + " +" + (heroVO.EquipmentAp.LegendValue * 100f) + "%";
			}
		}
		
		// 방어자 장비
		if (heroVO.EquipmentDp == null)
		{
			trnfEqmt.Find("Eqmt2/Sprite").GetComponent<UISprite>().spriteName = "big_shield_slot";
			trnfEqmt.Find("Eqmt2/EqmtNm").GetComponent<UILabel>().text = "装備無し";
			trnfEqmt.Find("Eqmt2/EqmtVal").GetComponent<UILabel>().text = string.Empty;
			trnfEqmt.Find("Eqmt2/LgdVal").GetComponent<UILabel>().text = string.Empty;
		}
		else
		{
			trnfEqmt.Find("Eqmt2/EqmtNm").GetComponent<UILabel>().text = heroVO.EquipmentDp.EquipmentName;
			trnfEqmt.Find("Eqmt2/EqmtVal").GetComponent<UILabel>().text = string.Format("防御力+{0}", heroVO.EquipmentDp.EquipmentValue);
			if (heroVO.EquipmentDp.LegendCode == 0)
			{
				trnfEqmt.Find("Eqmt2/Sprite").GetComponent<UISprite>().spriteName = "dp" + heroVO.EquipmentDp.EquipmentCode;
				trnfEqmt.Find("Eqmt2/LgdVal").GetComponent<UILabel>().text = string.Empty;
			}
			else
			{
				trnfEqmt.Find("Eqmt2/Sprite").GetComponent<UISprite>().spriteName = "dpld" + heroVO.EquipmentDp.EquipmentCode;
				trnfEqmt.Find("Eqmt2/LgdVal").GetComponent<UILabel>().text = heroVO.EquipmentDp.LegendName + " +" + (heroVO.EquipmentDp.LegendValue * 100f) + "%";
			}
		}
		
		// HP 장비
		if (heroVO.EquipmentHp == null)
		{
			trnfEqmt.Find("Eqmt3/Sprite").GetComponent<UISprite>().spriteName = "big_armor_slot";
			trnfEqmt.Find("Eqmt3/EqmtNm").GetComponent<UILabel>().text = "装備無し";
			trnfEqmt.Find("Eqmt3/EqmtVal").GetComponent<UILabel>().text = string.Empty;
			trnfEqmt.Find("Eqmt3/LgdVal").GetComponent<UILabel>().text = string.Empty;
		}
		else
		{
			trnfEqmt.Find("Eqmt3/EqmtNm").GetComponent<UILabel>().text = heroVO.EquipmentHp.EquipmentName;
			trnfEqmt.Find("Eqmt3/EqmtVal").GetComponent<UILabel>().text = string.Format("HP+{0}", heroVO.EquipmentHp.EquipmentValue);
			if (heroVO.EquipmentHp.LegendCode == 0)
			{
				trnfEqmt.Find("Eqmt3/Sprite").GetComponent<UISprite>().spriteName = "hp" + heroVO.EquipmentHp.EquipmentCode;
				trnfEqmt.Find("Eqmt3/LgdVal").GetComponent<UILabel>().text = string.Empty;
			}
			else
			{
				trnfEqmt.Find("Eqmt3/Sprite").GetComponent<UISprite>().spriteName = "hpld" + heroVO.EquipmentHp.EquipmentCode;
				trnfEqmt.Find("Eqmt3/LgdVal").GetComponent<UILabel>().text = heroVO.EquipmentHp.LegendName + " +" + (heroVO.EquipmentHp.LegendValue * 100f) + "%";
			}
		}	
	}

	public void CloseTeamHeroInfo()
	{
		// Restores the scene saved by OpenHeroInfo.
		m_nScene = m_nOldScene;
		m_trnfTeamBtl.Find("PanelHeroInfo").gameObject.SetActive(false);
	}

	public void CloseHeroInfo()
	{
		m_nScene = m_nOldScene;
		m_trnfPvp.Find("PanelHeroInfo").gameObject.SetActive(false);
	}

	public void AppTPvpHero()
	{
		// Uses the same last-digit naming rule as SelectDeckHeroHandler to find the target slot.
		int nIndex = int.Parse(UIEventTrigger.current.name.Substring(UIEventTrigger.current.name.Length - 1)) - 1;

		DisplayArrow(false);

		// The hero being replaced is recorded before the request, and 0 means the slot was empty.
		if (CGameProxy.Instance.TPVPDeckList[nIndex] == null)
		{
			m_nDelHeroNo = 0;
		}
		else
		{
			m_nDelHeroNo = CGameProxy.Instance.TPVPDeckList[nIndex].HeroNo;
		}

		// The result arrives in UpdTeamBtlDeckFinishHandler, which rebuilds the list.
		CGameProxy.Instance.UpdTeamBtlDeck(nIndex, m_nSelectedHeroNo);
	}

	public void AppPvpHero()
	{
		int nIndex = int.Parse(UIEventTrigger.current.name.Substring(UIEventTrigger.current.name.Length - 1)) - 1;

		DisplayArrow(false);

		if (CGameProxy.Instance.PvpDeck[nIndex] == null)
		{
			m_nDelHeroNo = 0;
		}
		else
		{
			m_nDelHeroNo = CGameProxy.Instance.PvpDeck[nIndex].HeroNo;
		}
		// ChangePvpDeckFinishHandler later reads m_nDelHeroNo to return the replaced hero to the
		// grid.
		CGameProxy.Instance.ChangePvpDeck(1, nIndex, m_nSelectedHeroNo);
	}

	public void RemovePvpDeck()
	{
		CGameProxy.Instance.RemovePvpDeck(1, m_nSelectedHeroNo);
	}

	public void RemoveTPvpDeck()
	{
		int nDeckIdx = -1;
		// Looks for the slot that holds the selected hero. If the hero is in no slot, nDeckIdx
		// stays -1 and no request is sent.
		for (int i = 0; i < 3; ++i)
		{
			if (CGameProxy.Instance.TPVPDeckList[i] == null)
			{
				continue;
			}

			if (CGameProxy.Instance.TPVPDeckList[i].HeroNo == m_nSelectedHeroNo)
			{
				nDeckIdx = i;
				break;
			}
		}

		if (nDeckIdx != -1)
		{
			m_trnfTeamBtl.Find("PanelHeroInfo").gameObject.SetActive(false);
			CGameProxy.Instance.DelTeamBtlDeck(nDeckIdx, m_nSelectedHeroNo);
		}
	}

	public void ChangePvpDeck()
	{
		// Shows the slot arrows so the player can pick a target slot, then closes the detail
		// panel.
		DisplayArrow(true);
		CloseHeroInfo();
	}

	public void ChangeTeamDeck()
	{
		DisplayArrow(true);
		CloseTeamHeroInfo();
	}

	void GetPvpHeroListFinishHandler(List<CHeroVO> list)
	{
		m_heroList = list;
		Transform trnfTab = m_trnfPvp.Find("Bg/Sprite/TabSprite2");
		trnfTab.gameObject.SetActive(true);


		// This is the same descending-grade order used in GetTPvpHeroList and UpdateHeroPvpApp, so
		// the grid order stays stable when cells are added or removed later.
		list.Sort(
			delegate(CHeroVO x, CHeroVO y)
			{
				return -1 * x.CampareGrade.CompareTo(y.CampareGrade);
			}
		);

		if (m_pvpGrid.IsInit() == false)
		{
			m_pvpGrid.InitData(null);
		}

		if (m_trnfPvpGrid.childCount != 0)
		{
			m_pvpGrid.ClearItem();
		}

		int nHeroCount = list.Count;
		for (int i = 0; i < nHeroCount; i++)
		{
			PvPCellData cellData = new PvPCellData();
			cellData.Index = i;
			cellData.heroVO = list[i];
			cellData.onClickHero = new EventDelegate(this, "SelectHeroHandler");

			// Heroes already in the PvP deck are removed from the grid and kept in m_pvpEquipHero
			// by slot. UpdateHeroPvpApp later adds them back from there.
			m_pvpGrid.AddItem(cellData);
			// 출전중인 PvP 유닛
			for (int e = 0; e < 3; e++)
			{
				CHeroVO outHero = CGameProxy.Instance.PvpDeck[e];
				if (outHero != null)
				{
					if (outHero.HeroNo == list[i].HeroNo)
					{
						m_pvpEquipHero[e] = cellData;
						m_pvpGrid.RemoveItem(cellData);
						break;
					}
				}
			}
		}
		m_pvpGrid.UpdateAllCellData();

		m_trnfIndc2.gameObject.SetActive(false);
	}

	void GetPvpRewardsListFinishHandler(List<string[]> list)
	{
		Transform trnfTab = m_trnfPvp.Find("Bg/Sprite/TabSprite4");
		trnfTab.gameObject.SetActive(true);

		Transform trnfGrid = trnfTab.Find("Panel/Grid");
		UIGrid uiGrid = trnfGrid.GetComponent<UIGrid>();

		// Existing rows are reused by position, new rows are created from the prefab only when the
		// list is longer, and surplus rows are destroyed afterwards.
		int nChildCount = trnfGrid.childCount;
		for (int i = 0; i < list.Count; i++)
		{
			string[] columns = list[i];

			Transform trans = null;
			if (i < nChildCount)
			{
				// 기존 항목 재사용
				trans = trnfGrid.GetChild(i);
			}
			else
			{
				trans = GameObject.Instantiate(m_trnfPvpRewdPrf, trnfGrid.position, Quaternion.identity) as Transform;
				trans.parent = trnfGrid;
				trans.localScale = new Vector3(1, 1, 1);
			}

			// The zero-padded index (row 3 becomes "00003") is part of each row's name.
			trans.name = i.ToString("0000#") + ":PvpRewardItem";
			// Column 0 picks the format. "0" means rank places in columns 2 and 3, shown as one
			// place when they are equal ("1位") or as a range ("4位 ~ 10位"). Any other value shows
			// columns 2 and 3 as a percentage range. Column 4 is the reward title.
			if (columns[0] == "0")
			{
				// 순위
				if (columns[2] == columns[3])
				{
					// 단일 순위
					trans.Find("Ranking").GetComponent<UILabel>().text = string.Format("{0}位", columns[2]);
				}
				else
				{
					// 순위 범위
					trans.Find("Ranking").GetComponent<UILabel>().text = string.Format("{0}位", columns[2]) + " ~ " + string.Format("{0}位", columns[3]);
				}
			}
			else
			{
				// 상위 퍼센트
				trans.Find("Ranking").GetComponent<UILabel>().text = columns[2] + "% ~ " + columns[3] + "%";
			}

			trans.Find("RewardTitle").GetComponent<UILabel>().text = columns[4];
		}

		// Surplus rows are destroyed from the last child backwards. With 5 children and 3 rows,
		// children 4 and then 3 are removed. DestroyImmediate takes them out at once, so
		// Reposition does not lay out rows that are already gone.
		if (nChildCount > list.Count)
		{
			int nInactiveCount = nChildCount - list.Count;
			for (int i = 0; i < nInactiveCount; ++i)
			{
				Transform trans = trnfGrid.GetChild(nChildCount - (i + 1));
				GameObject.DestroyImmediate(trans.gameObject);
			}
		}

		uiGrid.Reposition();
		m_trnfIndc2.gameObject.SetActive(false);
	}

	public void GetPvpRankingListFinishHandler(List<CPvpRankVO> list)
	{
		Transform trnfTab = m_trnfPvp.Find("Bg/Sprite/TabSprite3");
		trnfTab.gameObject.SetActive(true);

		Transform trnfGrid = trnfTab.Find("Panel/Grid");
		UIGrid uiGrid = trnfGrid.GetComponent<UIGrid>();

		int nChildCount = trnfGrid.childCount;
		for (int i = 0; i < list.Count; i++)
		{
			CPvpRankVO vo = list[i] as CPvpRankVO;

			Transform trans = null;
			if (i < nChildCount)
			{
				// 기존 항목 재사용
				trans = trnfGrid.GetChild(i);
			}
			else
			{
				trans = GameObject.Instantiate(m_trnfPvpRankPrf, trnfGrid.position, Quaternion.identity) as Transform;
				trans.parent = trnfGrid;
				trans.localScale = new Vector3(1, 1, 1);
			}

			// The account number goes into the third ':'-field of the row name, which is where
			// GoVisit reads it from.
			trans.name = i.ToString("0000#") + ":PvpRankItem:" + vo.AccountNo;
			// 순위
			trans.Find("Rank").GetComponent<UILabel>().text = string.Format("{0}位", vo.Ranking);
			// 프로필사진
			string profile = vo.ProfileImage;
			// An empty profile string or the literal text "null" shows the placeholder image.
			// Otherwise the texture is loaded asynchronously by the LoadImage coroutine.
			if (profile == string.Empty || profile == "null")
			{
				trans.Find("Profile/Fr/Img").gameObject.SetActive(true);
				trans.Find("Profile/Fr/Texture").gameObject.SetActive(false);
			}
			else
			{
				trans.Find("Profile/Fr/Img").gameObject.SetActive(false);
				trans.Find("Profile/Fr/Texture").gameObject.SetActive(true);
				StartCoroutine(LoadImage(trans.Find("Profile/Fr/Texture").GetComponent<UITexture>(), profile));
			}
			// 닉네임
			trans.Find("Nm").GetComponent<UILabel>().text = string.Format("Lv{0} ", vo.Level) + vo.Nickname;
			// 등급 표기
			trans.Find("Lvl").GetComponent<UISprite>().spriteName = "pvpentry_lv_" + vo.PvpRankLevel;
			// 점수
			trans.Find("Score").GetComponent<UILabel>().text = string.Format("{0}点", vo.RankScore.ToString("#,##0"));

			// The player's own row shows a marker instead of the visit button.
			if (vo.AccountNo == CGameProxy.Instance.AccountNo)
			{
				trans.Find("My").gameObject.SetActive(true);
				trans.Find("Button").gameObject.SetActive(false);
			}
			else
			{
				trans.Find("My").gameObject.SetActive(false);
				trans.Find("Button").gameObject.SetActive(true);
				// 이벤트연결
				UIButton btnMy = trans.Find("Button").GetComponent<UIButton>();
				// Removing before adding keeps a reused row from ending up with GoVisit registered
				// twice.
				EventDelegate.Remove(btnMy.onClick, GoVisit);
				EventDelegate.Add(btnMy.onClick, GoVisit);
			}
		}

		if (nChildCount > list.Count)
		{
			int nInactiveCount = nChildCount - list.Count;
			for (int i = 0; i < nInactiveCount; ++i)
			{
				Transform trans = trnfGrid.GetChild(nChildCount - (i + 1));
				GameObject.DestroyImmediate(trans.gameObject);
			}
		}

		uiGrid.Reposition();
		m_trnfIndc2.gameObject.SetActive(false);
	}

	public void GoVisit()
	{
		m_nScene = (int) Scenes.VISIT;
		// Reads the account number from the third ':'-field of the button's parent row name.
		CGameProxy.Instance.VisitedUserId = UIButton.current.transform.parent.name.Split(':')[2];
		CGameProxy.Instance.PreviousSceneName = "main";
		CGameProxy.Instance.ExeLoadLevelAsync("visit");
	}

	void RemovePvpDeckFinishHandler(int nDeckIdx)
	{
		// Saves the slot for UpdateHeroPvpApp, which uses m_nDeckIdx to know which m_pvpEquipHero
		// entry to change.
		m_nDeckIdx = nDeckIdx;

		Transform trnfTeam = m_trnfPvp.Find("Bg/Sprite");
		trnfTeam.Find("Team/EmptyHero" + (nDeckIdx + 1)).gameObject.SetActive(true);
		trnfTeam.Find("Team/Hero" + (nDeckIdx + 1)).gameObject.SetActive(false);

		CloseHeroInfo();
		UpdateHeroPvpApp(m_nSelectedHeroNo, false);
	}

	private void UpdateHeroPvpApp(int nHeroNo, bool bShow)
	{
		// Grid bookkeeping and bonus labels are skipped entirely while the hero-list tab is
		// hidden.
		if (m_trnfPvp.Find("Bg/Sprite/TabSprite2").gameObject.activeSelf == false)
		{
			return;
		}

		// When true, the hero's cell leaves the grid and is stored in the current slot. When
		// false, the cell stored in the slot goes back into the grid and the slot is cleared, and
		// nHeroNo is not used in that case.
		if(bShow == true)
		{
			IReuseCellData cellData = m_pvpGrid.getPvpCellDataByHeroNo(nHeroNo);
			m_pvpEquipHero[m_nDeckIdx] = cellData;
			m_pvpGrid.RemoveItem(cellData);
		}
		else
		{
			m_pvpGrid.AddItem(m_pvpEquipHero[m_nDeckIdx]);
			m_pvpEquipHero[m_nDeckIdx] = null;
		}

		// 등급별 정렬
		m_pvpGrid.SortList(
			delegate(IReuseCellData x, IReuseCellData y)
			{
				// The list is re-sorted because an added cell lands out of grade order.
				return -1 * (x as PvPCellData).heroVO.CampareGrade.CompareTo((y as PvPCellData).heroVO.CampareGrade);
			}
		);
		m_pvpGrid.UpdateAllCellData();

		Transform trnfBg = m_trnfRoot.Find("PanelPvp/Bg/Sprite");

		// 3개 데미지 보너스 갱신
		for (int i = 0; i < 3; ++i)
		{
			if (CGameProxy.Instance.PvpDeck[i] != null)
			{
				// 보너스 % 갱신
				Transform trnfIcon = trnfBg.Find("Team/Hero" + (i + 1));

				// Each occupied slot compares itself with the other two slots, (i+1)%3 and
				// (i+2)%3. A matching AttributeType adds 5. A neighbour whose type equals (own
				// type + 4) % 5 adds 10. For example, slot types 2, 2 and 1 give slot 0 +5 from
				// slot 1 and +10 from slot 2, since (2+4)%5 = 1, for 15%.
				int nValue = 0;
				for (int j = 0; j < 2; ++j)
				{
					int nRightIndex = (i + (j + 1)) % 3;
					if (CGameProxy.Instance.PvpDeck[nRightIndex] != null)
					{
						if (CGameProxy.Instance.PvpDeck[i].AttributeType == CGameProxy.Instance.PvpDeck[nRightIndex].AttributeType)
						{
							nValue += 5;
						}
						else if ((CGameProxy.Instance.PvpDeck[i].AttributeType + 4) % 5 == CGameProxy.Instance.PvpDeck[nRightIndex].AttributeType)
						{
							nValue += 10;
						}
					}
				}

				// AttributeColor is used as the format string, so it must contain a {0}
				// placeholder for the percentage.
				trnfIcon.Find("Frame/Per").GetComponent<UILabel>().text = string.Format(CGameProxy.Instance.PvpDeck[i].AttributeColor, nValue + "%");
			}
		}
	}

	void ChangePvpDeckFinishHandler(int nDeckIdx)
	{
		m_nDeckIdx = nDeckIdx;

		Transform trnfTeam = m_trnfPvp.Find("Bg/Sprite");
		trnfTeam.Find("Team/EmptyHero" + (nDeckIdx + 1)).gameObject.SetActive(false);
		Transform trnfHero = trnfTeam.Find("Team/Hero" + (nDeckIdx + 1));
		DisplayHero(trnfHero.Find("Charc"), CGameProxy.Instance.PvpDeck[nDeckIdx], false);
		trnfHero.gameObject.SetActive(true);
		UIEventTrigger trgr = trnfHero.GetComponent<UIEventTrigger>();
		// Removing before adding stops repeated deck changes from stacking up duplicate click
		// handlers on the same icon.
		EventDelegate.Remove(trgr.onClick, SelectDeckHeroHandler);
		EventDelegate.Add(trgr.onClick, SelectDeckHeroHandler);

		// 중복된 유닛 돌려놓기
		if (m_nDelHeroNo > 0)
		{
			UpdateHeroPvpApp(m_nDelHeroNo, false);
		}

		UpdateHeroPvpApp(m_nSelectedHeroNo, true);
	}

	private void UpdTeamBtlDeckFinishHandler()
	{
		// Redraws the deck, rebuilds the hero list from the proxy's full hero list, and hides the
		// slot arrows once the change is done.
		DisplayTeamDeck();
		GetTPvpHeroList(CGameProxy.Instance.HeroList);
		DisplayArrow(false);
	}

	private void DelTeamBtlDeckFinishHandler()
	{
		Transform trnfBg = m_trnfTeamBtl.Find("Bg/Sprite");
		UIToggle toggle = trnfBg.Find("TabButton2").GetComponent<UIToggle>();

		DisplayTeamDeck();

		// The hero list is rebuilt only when its tab (TabButton2) is currently selected.
		if (toggle.value == true)
		{
			GetTPvpHeroList(CGameProxy.Instance.HeroList);
		}
	}
}
