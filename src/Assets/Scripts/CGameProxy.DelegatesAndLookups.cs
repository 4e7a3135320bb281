/*
 * Supplies completion-callback delegate types, progression and lookup helpers, and
 * purchase-recovery handlers for the game's central proxy object. The lookups scan cached lists
 * such as areas, goods, inventory, items, characters and tips, return the first match, and return
 * null when nothing matches. SetAttackDungeon and the shop helpers write proxy fields (m_nAreaCd,
 * m_nDgnCd, m_nShopIdx, PreviousSceneName) before scene or battle work begins. Unconsumed store
 * purchases are drained as a queue: GetAllPurchases_Finished fills m_storeKit with receipts,
 * PurchaseAllUnconsumed consumes the one at index 0, Consume_Finished and
 * UnconsumedReceiptFinished remove it and call PurchaseAllUnconsumed again, and the CheckVersion
 * coroutine starts once the queue is empty.
 */
using UnityEngine;
using System.Collections.Generic;
using MobbloGameLib;

using LitJson;
using System;

using ExitGames.Client.Photon.Chat;	// required when using chat client

using GalbeNia;

public partial class CGameProxy : MonoBehaviour, IChatClientListener
{
	/// <summary>
	/// Each delegate below fixes the parameter list a completion handler must match; several of
	/// them end with an nAlarm value that is passed alongside the main result.
	/// </summary>
	public delegate void FinishDelegate(int nDv);
	public delegate void AddFriendFinishDelegate(int nRet, int nRel, string sIn, string sOut, int nAlarm);
	public delegate void DelFriendFinishDelegate(int nRet, int nRel);
	public delegate void ContinuePlayFinishDelegate();
	public delegate void UpdGuideFinishDelegate();
	public delegate void UpdMissionFinishDelegate();
	public delegate void GetFriendsListFinishDelegate(List<CFriendVO> list, List<string> spList);
	public delegate void GetFriendsListByNicknameFinishDelegate(List<CFriendVO> list);
	public delegate void GetRankingListFinishDelegate(int nDv, int nCd, float fMyTm, List<string> list);
	public delegate void SaveFreePlayFinishDelegate(string sSucYn, int nKeyCd, int nGold, int nMgc, int nItemCd, int nItemCnt, CHeroVO heroVO, int nAlarm);
	public delegate void SelectEquipmentFinishDelegate(int nAlarm);
	public delegate void ActiveItemFinishDelegate();
	public delegate void ExchangeHeroesFinishDelegate();
	public delegate void SaveGameFinishDelegate(string sResult, int nAreaNum, int nAlarm);
	public delegate void FriendInfoFinishDelegate(CAccountVO acntVO, CHeroVO[][] teamList, int nFrndRel, string sIn, string sOut, string[] sArrFOF, int nAlarm);
	public delegate void StartPvpFinishDelegate(CHeroVO[] arrHeroVO, bool bIdle);
	public delegate void GetPvpHeroListFinishDelegate(List<CHeroVO> list);
	public delegate void ChangePvpDeckFinishDelegate(int nDeckIdx);
	public delegate void RemovePvpDeckFinishDelegate(int nDeckIdx);
	public delegate void SavePvpResultFinishDelegate(int nAcqScr, int nAcqSPt, int nAlarm);
	public delegate void GetPvpRankingListFinishDelegate(List<CPvpRankVO> list);
	public delegate void GetPvpInfoFinishDelegate();
	public delegate void GetPvpRewardsListFinishDelegate(List<string[]> list);
	public delegate void UpdateMessageDelegate(string sCnts);
	public delegate void UpdateChatMessageDelegate(bool isNotice, string sCnts);
	public delegate void EnchantHeroFinishDelegate(int nRslt, int nHeroNo, int nAlarm, int nBns);
	public delegate void AppGuildFinishDelegate(int nRetVal, long lnGCd);
	public delegate void DelGuildAppFinishDelegate(int nRetVal, long lnGCd);
	public delegate void GetGuildAppListFinishDelegate(List<CGuildAppVO> list);
	public delegate void GetGuildAppListByAcntFinishDelegate(List<CGuildVO> list);
	public delegate void GetGuildRcmdListFinishDelegate(List<CGuildVO> list);
	public delegate void FindGuildByNameFinishDelegate(List<CGuildVO> list);
	public delegate void GetGuildMemListFinishDelegate(List<CGuildMemVO> list);
	public delegate void GetGuildInfoFinishDelegate(CGuildVO gVO, int nGrd);
	public delegate void ChangeGuildFinishDelegate(CGuildVO gVO, int nRet);
	public delegate void GuildErrorFinishDelegate(int nRetVal);
	public delegate void DismissGuildFinishDelegate(int nRet);
	public delegate void WithdrawGuildMemberFinishDelegate(int nRet);
	public delegate void EjectGuildMemberFinishDelegate(int nRet, long lnMemNo);
	public delegate void DelegateGuildMasterFinishDelegate(int nRet);
	public delegate void GetGuildInviteFinishDelegate(List<CGuildVO> list);
	public delegate void AcceptGuildInviteFinishDelegate();
	public delegate void DelGuildInviteFinishDelegate(List<CGuildVO> list);
	public delegate void AddGuildInviteFinishDelegate(bool bRslt);
	public delegate void ApproveGuildMemberFinishDelegate(List<CGuildMemVO> listMem, List<CGuildAppVO> list, int nRet);
	public delegate void RejectGuildMemberFinishDelegate(List<CGuildAppVO> list, int nRet);
	public delegate void GetGuildInviteVisitFinishDelegate(CGuildVO guildVO, List<string> list);
	public delegate void ChangeNicknameFinishDelegate(int nRet);
	public delegate void GetGuildInviteCntFinishDelegate(int nCnt);
	public delegate void MakeGuildErrorDelegate(long lnErr);
	public delegate void ChangeNoticeTopFinishDelegate(List<CGuildNotiVO> list, int nRet);
	public delegate void UpdateResourceDelegate();
	public delegate void SPointFinishDelegate(int nDv, int nCnt, string sIds, int nTot);
	public delegate void AddSPointFinishDelegate(int nDv, int nReslt, int nCnt, string sIds, int nTot, int nAlarm);
	public delegate void GetPostBoxListFinishDelegate(int nTotCnt, string sRet, List<CHeroVO> heroList);
	public delegate void GetPostBoxListReceiveFinishDelegate(int nTotCnt, string sRet, List<CHeroVO> heroList, int nAlarm);
	public delegate void UpdatePostBoxDelegate(bool bNew);
	public delegate void ReceivePostAllItemsFinishDelegate(int nTot);
	public delegate void SummonHeroFinishDelegate(List<CHeroVO> heroList, CGoodsVO gdsVO, int nAlarm);
	public delegate void BuyGoldFinishDelegate(int nGold);
	public delegate void BuyWingFinishDelegate(int nWing);
	public delegate void DungeonFinishDelegate(CAreaVO areaVO);
	public delegate void DungeonAllFinishDelegate(List<CAreaVO> areaList);
	public delegate void ComposeHeroFinishDelegate(CHeroVO heroVO, int nAlarm);
	public delegate void AddComposeHeroCompleteFinishDelegate();
	public delegate void CancelComposedHeroFinishDelegate(int nHeroNo);
	public delegate void MakeStoneFinishDelegate(string sRslt, int nItemCd, int nRsltItemCd);
	public delegate void UseActiveItemFinishDelegate(int nGold);
	public delegate void SellHeroFinishDelegate(int nGold);
	public delegate void UpgradeActiveSkillFinishDelegate();
	public delegate void GetCharacterSkillListFinishDelegate(CCharacterVO charVO);
	public delegate void GetCharacterListFinishDelegate();
	public delegate void EquipJewelFinishDelegate();
	public delegate void SellJewelFinishDelegate(string sItemNm, int nGold);
	public delegate void BuyInAppItemFinishDelegate(int nResult, string sMessage);
	public delegate void UseGoodsUpdateDelegate();
	public delegate void TutorialFinishDelegate();
	public delegate void BuyExtendFinishDelegate(int nGdsNo);
	public delegate void BuyMagicFinishDelegate(int nMagic);
	public delegate void RandomLevelUpFinishDelegate(int nRndLvl, bool bMaxLvl, int nAlarm);
	public delegate void SelectKeyRewardFinishDelegate(int nSelItemCd, int nCnt, CHeroVO heroVO);
	public delegate void GetEventsInfoFinishDelegate();
	public delegate void UpgradeGuildBdFinishDelegate(int nRetVal, CGuildVO gVO, CGuildBdVO bdVO, string[] sArr);
	public delegate void ActivateGuildBdFinishDelegate(int nRetVal, CGuildVO gVO, CGuildBdVO bdVO, string[] sArr);
	public delegate void GetGuildBdListFinishDelegate(List<CGuildBdVO> list);
	public delegate void AddGuildNoticeFinishDelegate(List<CGuildNotiVO> list, int nRet);
	public delegate void UpdGuildNoticeFinishDelegate(List<CGuildNotiVO> list, int nRet);
	public delegate void GetGuildBdActInfoFinishDelegate(string[] sArr);
	public delegate void GetGuildAttendFinishDelegate(int nTodayAttdCnt, int nAttdedCnt, int nToday, int nTotAttdedCnt, int nRwdsCnt, CGuildMemVO memVO, int nType);
	public delegate void AddGuildAttendFinishDelegate(int nTodayAttdCnt, int nAttdedCnt, int nToday, int nTotAttdedCnt, int nRwdsCnt, CGuildMemVO memVO, int nType, int nAlarm);
	public delegate void GetGuildBdRenewInfoFinishDelegate(List<CGuildBdVO> gdVO, List<string[]> sList);
	public delegate void GetGuildBdThemeInfoFinishDelegate(List<string[]> sList, List<CGuildBdThemeVO> themeVOlist, int nIdx);
	public delegate void AddGuildBdThemePossFinishDelegate(List<CGuildBdThemeVO> themeVOlist);
	public delegate void UpdGuildBdThemePossFinishDelegate(CGuildVO gdVO, CGuildBdVO bdVO, List<CGuildBdThemeVO> themeVOlist);
	public delegate void GetGameUserNotiInfoFinishDelegate(string sResult);
	public delegate void GetFreeBattleInfoFinishDelegate(int nDifly);
	public delegate void StartAchieveFinishDelegate(List<CAchieveVO> list);
	public delegate void GetAccountAchieveListFinishDelegate(List<CAchieveVO> list);
	public delegate void GetAchieveDailyListFinishDelegate();
	public delegate void GetAccountAchieveRewardsCountFinishDelegate(int nCnt);
	public delegate void ReceiveAccountAchieveRewardsFinishDelegate(List<CAchieveVO> list, int nItemCd, int nItemCnt);
	public delegate void ReceiveAchieveDailyRewardFinishDelegate(int nItemCd, int nItemCnt);
	public delegate void GetAccountMasterAchieveListFinishDelegate(List<CAchieveMstVO> list, int nAchv1, int nAchv2);
	public delegate void ReceiveMasterAchieveRewardsFinishDelegate(List<CAchieveMstVO> list, int nItemCd, int nItemCnt);
	public delegate void GetSceneInfoFinishDelegate(string sDropItems);
	public delegate void EnterFreeBattleFinishDelegate(int nDiff);
	public delegate void SaveFeverAreaFinishDelegate(int nRank, string[] sArr);
	public delegate void SaveDefenseAreaFinishDelegate(int nRank, string[] sArr, string sSucYn);
	public delegate void GetFeverFirstRankerFinishDelegate(List<string> list);
	public delegate void GetDefenseTop3RankerFinishDelegate(List<string> list);
	public delegate void GetEventDungeonRankListFinishDelegate(double fMyTm, int nApp, List<CEvtDgnRankVO> list);
	public delegate void SaveGuildBtlResultFinishDelegate(int[] nArr);
	public delegate void GetRulerInfoFinishDelegate(int nOldAreaCd, int nOldDgnCd, int nAreaCd, int nDgnCd);
	public delegate void RulerOfDungeonFinishDelegate(long lnRulerNo, string sNicname, float fTm, string sImg, int nExpr);
	public delegate void GetGuildBtlInfoFinishDelegate(List<string[]> sList, int nRank);
	public delegate void GetGuildBtlRank30FinishDelegate(List<string[]> sList);
	public delegate void GetGuildBtlAcntCntrbListFinishDelegate(List<string[]> sList);
	public delegate void GetGuildBtlRewardListFinishDelegate(List<string[]> sList);
	public delegate void StartGuildBtlFinishDelegate(CGuildVO myGuildVO, CGuildVO enemyGuildVO, CGuildBdVO guildbdVOSword, CGuildBdVO guildbdVOShield);
	public delegate void GetGuildBtlPerRewardListFinishDelegate(List<string[]> sList);
	public delegate void GetGuildBtlMemRewardListFinishDelegate(List<string[]> sList);
	public delegate void UpdGuildBtlAcntShflFinishDelegate(int nSlot);
	public delegate void UpdGuildBtlDeckFinishDelegate();
	public delegate void DelGuildBtlDeckFinishDelegate();
	public delegate void StartTeamBtlFinishDelegate(string[] sArrHero, string[] sArrEnemy);
	public delegate void AddTeamBtlInfoFinishDelegate(List<string[]> list);
	public delegate void UpdTeamBtlDeckFinishDelegate();
	public delegate void DelTeamBtlDeckFinishDelegate();
	public delegate void SaveTeamBtlFinishDelegate(int nSp, int nBp, int nSwin);
	public delegate void GetTeamBtlRank50FinishDelegate(List<CPvpRankVO> sList);
	public delegate void RenounceTeamBtlFinishDelegate();
	public delegate void GetTeamBtlRewardsListFinishDelegate(List<string[]> sList);
	public delegate void BuyCharacterFinishDelegate();
	public delegate void GetMyInfoFinishDelegate();
	public delegate void ReceiveAreaRewardsFinishDelegate();
	public delegate void SummonFriendHeroFinishDelegate(CAccountVO acntVO, int nRel, string sIn, string sOut, string[] sArr, int nAlarm);
	public delegate void SupportHeroFinishDelegate(CAccountVO acntVO, string sIn, string sOut, string[] sArr, int nAlarm);

	/// <summary>
	/// Picks the dungeon after the last cleared one by walking m_areaList in list order and each
	/// area's DungeonList in list order. For example, if area 2 is cleared up to its third of five
	/// dungeons, the result is area 2's fourth dungeon; if that third dungeon were the area's last,
	/// the result would be the next area's first dungeon.
	/// </summary>
	public void SetAttackDungeon()
	{
		
		
		// Both codes zero means nothing has been cleared yet, so play starts at area 1, dungeon 1.
		if(m_acntVO.ClearAreaCode == 0 && m_acntVO.ClearDungeonCode == 0)
		{
			m_nAreaCd = 1;
			m_nDgnCd = 1;
		}
		else
		{
			// The final area in the list is treated as the end of progression, so the list must
			// hold at least one area.
			CAreaVO lastArea = m_areaList[m_areaList.Count-1];
			// Everything is cleared, so the last dungeon is offered again rather than indexing
			// past the end of either list.
			if(m_acntVO.ClearAreaCode == lastArea.AreaCode && m_acntVO.ClearDungeonCode == lastArea.DungeonList[lastArea.DungeonList.Count-1].DungeonCode)
			{
				m_nAreaCd = m_acntVO.ClearAreaCode;
				m_nDgnCd = m_acntVO.ClearDungeonCode;
			}
			else
			{
				CAreaVO areaVO = GetArea(m_acntVO.ClearAreaCode);
				// At this point nextDgn holds the cleared dungeon itself; it is replaced below by
				// the one that follows it.
				CDungeonVO nextDgn = GetDungeon(m_acntVO.ClearAreaCode, m_acntVO.ClearDungeonCode);
				// The cleared dungeon closes its area, so the choice rolls over to the first
				// dungeon of the next area.
				if(nextDgn.DungeonCode == areaVO.DungeonList[areaVO.DungeonList.Count-1].DungeonCode)
				{
					// The nIdx+1 step cannot be the final area, because that case was handled by
					// the branch above.
					int nIdx = GetAreaIndex(m_acntVO.ClearAreaCode);
					areaVO = m_areaList[nIdx+1];
					nextDgn = areaVO.DungeonList[0];
				}
				else
				{
					int nIdx = areaVO.GetDungeonIndex(m_acntVO.ClearDungeonCode);
					nextDgn = areaVO.DungeonList[nIdx+1];
				}
	
				// Both fields are written together, so callers always see a matching area and
				// dungeon pair.
				m_nAreaCd = areaVO.AreaCode;
				m_nDgnCd = nextDgn.DungeonCode;
	
			}
		}
		
	}

	/// <summary>
	/// UITweener.current refers only to the tween that is firing its finish notification, so this
	/// handler works only when it is hooked to a tween's finish event; it snaps that tween's object
	/// back to zero rotation.
	/// </summary>
	public void FinishRotationHandler()
	{
		UITweener tween = UITweener.current;
		tween.transform.eulerAngles = new Vector3(0, 0, 0);
	}

	/// <summary>
	/// Holds the URL and version that identify a bundle, together with the loaded AssetBundle. The
	/// constructor sets only url and version, so assetBundle starts out null and bDownd starts out
	/// false.
	/// </summary>
	private class AssetBundleRef
	{
		public AssetBundle assetBundle;
		public int version;
		public string url;

		public bool bDownd;

		public AssetBundleRef(string strUrlIn, int intVersionIn)
		{
			url = strUrlIn;
			version = intVersionIn;
		}
	};






	/// <summary>
	/// Both lookups run on every call, so the loaded scene must contain an object tagged "UI Root"
	/// that has a direct child named "PanelBg".
	/// </summary>
	public void DisplayPanel(bool bShow)
	{
		GameObject goUi = GameObject.FindWithTag("UI Root");
		Transform trPanelBg = goUi.transform.Find("PanelBg");
		
		trPanelBg.gameObject.SetActive(bShow);
	
	}

	public CHeroVO[] GetTeamList(int nTeamNo)
	{
		// Returns the stored array itself rather than a copy, so changes the caller makes to its
		// entries change the team held here.
		return m_teamList[nTeamNo];
	}

	/// <summary>
	/// Replaces m_dropItemList with a single reward drawn from the current dungeon. In random mode,
	/// the previous first entry is kept in m_drpAnthItem before it is overwritten, so the list must
	/// not be empty when bRand is true.
	/// </summary>
	public void SetRewardsItem(bool bRand)
	{
		CDungeonVO dgnVO = GetCurrentDungeon();
		
		CDropItemVO dropVO = null;
		if(bRand)	
		{
			m_drpAnthItem = m_dropItemList[0];
			dropVO = dgnVO.SelectRandomItem();
		}
		else
		{
			dropVO = dgnVO.SelectSetItem();
		}
		// Clearing before adding ensures the list holds exactly one entry, the newly chosen drop,
		// after every call.
		m_dropItemList.Clear();
		m_dropItemList.Add(dropVO);

	}
	
	/// <summary>
	/// Writes the same m_drpAnthItem field that SetRewardsItem fills in random mode, so the value
	/// left there comes from whichever of the two methods ran last.
	/// </summary>
	public CDropItemVO GetShowRewardsItem()
	{
		CDungeonVO dgnVO = GetCurrentDungeon();
		m_drpAnthItem = dgnVO.SelectShowItem();
		
		return m_drpAnthItem;
	
	}

	/// <summary>
	/// This lookup and the item lookups below are linear scans that return the first entry with a
	/// matching code, or null if there is none, so callers must check for null.
	/// </summary>
	public CGoodsVO GetGoods(int nGdsNo)
	{
		foreach(CGoodsVO gdsVO in m_gdsList)
		{
			if(gdsVO.GoodsNo == nGdsNo) return gdsVO;
		}
		return null;

	}

	public CItemVO GetItemVO(int nItemCd)
	{
		foreach(CItemVO itemVO in m_invenList)
		{
			if(itemVO.ItemCode == nItemCd) return itemVO;
		}
		return null;
	}

	public CActiveItemVO GetActiveItem(int ItemCd)
	{
		foreach(CActiveItemVO aiVO in m_actList)
		{
			if(aiVO.ItemCode == ItemCd) return aiVO;
		}
		return null;
	}
	
	public CGameItemVO GetPassiveItem(int ItemCd)
	{
		foreach(CGameItemVO giVO in m_pssList)
		{
			if(giVO.ItemCode == ItemCd) return giVO;
		}
		return null;
	}

	public CGameItemVO GetFeverPassiveItem(int ItemCd)
	{
		foreach(CGameItemVO giVO in m_fvrPssList)
		{
			if(giVO.ItemCode == ItemCd) return giVO;
		}
		return null;
	}
	public CGameItemVO GetDefensePassiveItem(int ItemCd)
	{
		foreach(CGameItemVO giVO in m_defPssList)
		{
			if(giVO.ItemCode == ItemCd) return giVO;
		}
		return null;
	}


	/// <summary>
	/// Each shop helper sets m_nShopIdx and PreviousSceneName before it starts loading the "shop"
	/// scene. The coroutine is started by its string name, which lets it be stopped by that same
	/// name.
	/// </summary>
	public void GoShopWing(string sScene)
	{
		m_nShopIdx = 4;
		
		PreviousSceneName = sScene;
		StartCoroutine("LoadLevelAsync", "shop");
	}
	
	public void GoShopGold(string sScene)
	{
		m_nShopIdx = 5;
		
		PreviousSceneName = sScene;
		StartCoroutine("LoadLevelAsync", "shop");
	
	}

	public void GoShopDiamond(string sScene)
	{
		m_nShopIdx = 9;
		PreviousSceneName = sScene;
		StartCoroutine("LoadLevelAsync", "shop");
	}

	public void GoShopExtend(string sScene)
	{
		m_nShopIdx = 3;
		PreviousSceneName = sScene;
		StartCoroutine("LoadLevelAsync", "shop");
	
	}

	public void GoShopSummon(string sScene)
	{
		m_nShopIdx = 2;
		
		PreviousSceneName = sScene;
		StartCoroutine("LoadLevelAsync", "shop");
	
	}



	/// <summary>
	/// Chooses the loading-screen picture and tip text. Accounts with Tutorial equal to "N" always
	/// get tip_000. Accounts at level 6 or below always get a random text tip with tip_001. Above
	/// level 6, the text tips and 13 picture-only slots are all equally likely.
	/// </summary>
	public void SetLoadingSprite(UISprite uiSprt)
	{
		// nSprntNo selects the Loading atlas, and nSprtNo selects the sprite within that atlas's
		// range.
		int nSprntNo = 0;
		int nSprtNo = 0;
		const int NOTIP_COUNT = 13;
		
		if(m_acntVO.Tutorial == "N")
		{
			uiSprt.atlas = m_bndlLoading.Load("Loading000", typeof(UIAtlas)) as UIAtlas;
			uiSprt.spriteName = "tip_000";
		}
		else
		{
			// The tip label is cleared first, so a tip shown on an earlier loading screen does not
			// stay visible over a picture-only result.
			UILabel lbTip = uiSprt.transform.Find("Tip").GetComponent<UILabel>() as UILabel;	
			lbTip.text = string.Empty;
			
			int nCount = 0;
			
			
			List<CTipVO> tipList = GetTipList();
			nCount += tipList.Count;

			if(m_acntVO.AccountLevelVO.Level <= 6)
			{
				int nIdx = UnityEngine.Random.Range(0, nCount);
				
				lbTip.text = tipList[nIdx].Tip;
				
				uiSprt.atlas = m_bndlLoading.Load("Loading000", typeof(UIAtlas)) as UIAtlas;
				uiSprt.spriteName = "tip_001";
			}
			else
			{
				// The roll covers tipList.Count + 13 outcomes. With 7 tips, a roll from 0 to 6
				// shows text and a roll from 7 to 19 shows a picture.
				nCount += NOTIP_COUNT;
				int nRndNo = UnityEngine.Random.Range(0, nCount);
				if(nRndNo < tipList.Count)
				{
					lbTip.text = tipList[nRndNo].Tip;
					
					uiSprt.atlas = m_bndlLoading.Load("Loading000", typeof(UIAtlas)) as UIAtlas;
					uiSprt.spriteName = "tip_001";
				}
				else
				{
					// Picture slots 0 to 3 map to atlas 0, sprites 2 to 5; slots 4 to 9 map to
					// atlas 1, sprites 0 to 5; slots 10 to 12 map to atlas 2, sprites 0 to 2.
					int nIdx = nRndNo-tipList.Count;
					if(nIdx < 4)	
					{
						nSprntNo = 0;
						nSprtNo = nIdx+2;
					}	
					else if(nIdx < 10)	
					{
						nSprntNo = 1;
						nSprtNo = nIdx-4;
					}
					else	
					{
						nSprntNo = 2;
						nSprtNo = nIdx-10;
					}
					
					// The "00#" format pads to three digits. With 7 tips and a roll of 15, nIdx is
					// 8, which loads "Loading001" with sprite "tip_014" (1*10 + 4).
					uiSprt.atlas = m_bndlLoading.Load("Loading"+nSprntNo.ToString("00#"), typeof(UIAtlas)) as UIAtlas;
					uiSprt.spriteName = "tip_" + (nSprntNo*10 + nSprtNo).ToString("00#");
				}
			}
		}
	}

	/// <summary>
	/// These three wrappers pass the request straight to m_lvlMngr and add no logic of their own.
	/// </summary>
	public int GetMaxLevel()
	{
		return m_lvlMngr.GetMaxLevel();
	}
	public int GetLevel(int nAccExpr)
	{
		return m_lvlMngr.GetLevel(nAccExpr);
	}
	public float GetLevelRatio(int nAccExpr)
	{
		return m_lvlMngr.GetExprRatio(nAccExpr);
	}
	/// <summary>
	/// Searches each area's fever list in area order and returns the first matching code, or null
	/// if none matches; the work grows with the total number of fever entries across all areas.
	/// </summary>
	public CFeverAreaVO GetFeverArea(int nFvrCd)
	{   
		for(int i=0; i<m_areaList.Count; i++)
		{   
			CAreaVO areaVO = m_areaList[i];
			for(int j=0; j<areaVO.FeverAreaList.Count; j++)
			{
				CFeverAreaVO fvrVO = areaVO.FeverAreaList[j];
				if(fvrVO.FeverCode == nFvrCd)
				{
					return fvrVO;
				}
			}
		}   
		return null;
	}
	/// <summary>
	/// This has the same nested scan as GetFeverArea, run over each area's DefenseAreaList.
	/// </summary>
	public CDefenseAreaVO GetDefenseArea(int nDefCd)
	{   
		for(int i=0; i<m_areaList.Count; i++)
		{   
			CAreaVO areaVO = m_areaList[i];
			for(int j=0; j<areaVO.DefenseAreaList.Count; j++)
			{
				CDefenseAreaVO defVO = areaVO.DefenseAreaList[j];
				if(defVO.DefenseCode == nDefCd)
				{
					return defVO;
				}
			}
		}  
		return null;
	}

	public CLimitClearVO GetLimitClear(int nLmtNo)
	{
		for(int i=0; i<m_lmtClrList.Count; i++)
		{
			CLimitClearVO lmtVO = m_lmtClrList[i];
			if(lmtVO.LimitNo == nLmtNo) return lmtVO;
		}
		return null;
	}

	/// <summary>
	/// Marks the first character with a matching number as owned. An unknown number changes nothing
	/// and reports nothing.
	/// </summary>
	public void CheckNewCharacter(int CharcNo)
	{
		for(int i=0; i<m_charList.Count; i++)
		{
			if(m_charList[i].CharacterNo == CharcNo)
			{
				m_charList[i].IsOwn = true;
				return;
			}
		}
	}

	/// <summary>
	/// Stores nLvl in the Hero field of the first character with a matching number; an unmatched
	/// number is ignored.
	/// </summary>
	private void Check30Character(int CharcNo, int nLvl)
	{
		for(int i=0; i<m_charList.Count; i++)
		{
			if(m_charList[i].CharacterNo == CharcNo)
			{
				m_charList[i].Hero = nLvl;
				return;
			}
		}
	}

	public void Alert(string sMsg)
	{ 
		Alert(sMsg, false);
	}
	/// <summary>
	/// Shows the alert panel with sMsg. Quit is removed from Button230's onClick before it is
	/// optionally added again. Without that removal, a later plain alert would still quit, and
	/// repeated quit alerts would stack several Quit handlers.
	/// </summary>
	public void Alert(string sMsg, bool bQuit)
	{   
		GameObject goUi = GameObject.FindWithTag("UI Root");
		Transform trAlert = goUi.transform.Find("PanelAlert");
		trAlert.gameObject.SetActive(true);
	
		UILabel lbl = trAlert.Find("Bg/Sprite/Label").GetComponent<UILabel>();
		lbl.text = sMsg;

		UIButton btn230 = lbl.transform.parent.Find("Button230").GetComponent<UIButton>();
		EventDelegate.Remove(btn230.onClick, Quit);
		if(bQuit)
		{
			EventDelegate.Add(btn230.onClick, Quit);
		}
	}
	public void Quit()
	{   
		Application.Quit();
	}

	/// <summary>
	/// Adds nSec to m_nTmAtk with no clamping, so a negative value lowers the total.
	/// </summary>
	public void AddTimeAttack(int nSec)
	{
		m_nTmAtk += nSec;
	}

	public CCharacterVO GetCharcterByCharcNo(int nCharcNo)
	{
		for(int i=0; i<m_charList.Count; i++)
		{
			if(m_charList[i].CharacterNo == nCharcNo)
			{
				return m_charList[i];
			}
		}
		return null;
	}

	/// <summary>
	/// Builds a new list on each call, holding tips whose inclusive FromLevel..ToLevel range
	/// contains the account level; a tip with range 3..6 is included at levels 3, 4, 5 and 6.
	/// </summary>
	public List<CTipVO> GetTipList()
	{
		int nLvl = m_acntVO.AccountLevelVO.Level;

		List<CTipVO> list = new List<CTipVO>();
		for(int i=0; i<m_tipList.Count; i++)
		{
			CTipVO tipVO = m_tipList[i];
			
			if(tipVO.FromLevel <= nLvl && tipVO.ToLevel >= nLvl)
			{
				list.Add(tipVO);
			}
		}
		return list;
	}

	
	/// <summary>
	/// Parses the store's list of unconsumed purchases, queues one SKReceipt per entry in
	/// m_storeKit, and then starts the consume chain. When the array is absent or empty, it goes
	/// straight to CheckVersion. A null response is logged as an error.
	/// </summary>
	private void GetAllPurchases_Finished(string sResponse)
	{
		if (sResponse == null) 
		{
			MobbloPurchaseErrorLog("GetAllPurchases_Finished", sResponse);
			return;
		}
		
		JsonData jsonResponse = JsonMapper.ToObject<JsonData>(sResponse);
		JsonData jsonArrPurchases = jsonResponse["purchases"];
		
		if (jsonArrPurchases.IsArray && jsonArrPurchases.Count > 0) 
		{
			for(int i=0; i<jsonArrPurchases.Count; i++)
			{
				// purchaseData is itself a JSON string, so it is parsed a second time to read
				// productId, while the receipt keeps the raw text exactly as it was received.
				JsonData jsonPurchase = JsonMapper.ToObject<JsonData>(jsonArrPurchases[i]["purchaseData"].ToString());
				SKReceipt receipt = new SKReceipt();
				
				receipt.productId = jsonPurchase["productId"].ToString();
				receipt.purchaseData = jsonArrPurchases[i]["purchaseData"].ToString();
				receipt.signature = jsonArrPurchases[i]["signature"].ToString();
			
				m_storeKit.AddReceipt(receipt);						
			}

			PurchaseAllUnconsumed();
			
			
		}
		else
		{
			StartCoroutine("CheckVersion");
		}
		
	}
	/// <summary>
	/// Processes only the receipt at index 0. Every completion path below deletes index 0 and calls
	/// this method again, so the receipts are handled one at a time until receiptCount reaches zero
	/// and CheckVersion starts.
	/// </summary>
	private void PurchaseAllUnconsumed()
	{
		if (m_storeKit.receiptCount == 0) 
		{
			StartCoroutine("CheckVersion");
			return;
		}

		SKReceipt receipt = m_storeKit.ReceiptAt(0);
		// This object's name and the handler's method name are passed so the consume result is
		// delivered to Consume_Finished.
		m_storeKit.Consume(receipt.productId, name, "Consume_Finished");
	}
	/// <summary>
	/// A null response or a result other than "1" is logged, and the head receipt is dropped so one
	/// failure does not block the rest of the queue. On success, the receipt is reported through
	/// m_mobblo, and UnconsumedReceiptFinished continues the chain.
	/// </summary>
	private void Consume_Finished(string sResponse)
	{
		if (sResponse == null) 
		{
			
			MobbloPurchaseErrorLog("Consume_Finished", sResponse);
			
			m_storeKit.DelReceipt(0);
			PurchaseAllUnconsumed();

			return;
		}
	
		JsonData jsonResponse = JsonMapper.ToObject<JsonData>(sResponse);
		if(jsonResponse["result"].ToString() != "1")
		{
			
			MobbloPurchaseErrorLog("Consume_Finished", sResponse);
			
			m_storeKit.DelReceipt(0);
			PurchaseAllUnconsumed();
			return;
		}

		// The head receipt is still at index 0 here; it is removed only when the receipt log
		// replies.
		SKReceipt receipt = m_storeKit.ReceiptAt(0);
		m_mobblo.Params("obj", name);
		m_mobblo.Params("method","UnconsumedReceiptFinished");
		m_mobblo.Params("data", receipt.purchaseData);
		m_mobblo.Params("sign", receipt.signature);
		m_mobblo.Params("osname", "android");
		m_mobblo.Invoke("AddPurchaseReceiptLog");
			
	}
	/// <summary>
	/// The response content is not inspected; any reply removes the head receipt and moves the
	/// queue forward.
	/// </summary>
	private void UnconsumedReceiptFinished(string sResponse)
	{
		m_storeKit.DelReceipt(0);
		PurchaseAllUnconsumed();
	}
		
	/// <summary>
	/// Reads developerPayload from the head receipt and reports an error only when the payload
	/// splits on backticks into exactly three parts. For "a`b`c", lnLogNo is "a", lnTrnNo is "b",
	/// and the third part is unused.
	/// </summary>
	void MobbloPurchaseProcErrorLogFromReceipt(string sError, string sResponse)
	{
		string sDevPayLoad = string.Empty;
		
		JsonData jsonData = JsonMapper.ToObject<JsonData>(m_storeKit.ReceiptAt(0).purchaseData);
		if(jsonData["developerPayload"] != null)
		{
			sDevPayLoad = jsonData["developerPayload"].ToString();
			if(sDevPayLoad.Split('`').Length == 3)
			{
			
				string[] arrPayload = sDevPayLoad.Split('`');
			
			
				m_mobblo.Params("obj", name);
				m_mobblo.Params("method", string.Empty);
			
				m_mobblo.Params("lnLogNo", arrPayload[0]);
				m_mobblo.Params("lnTrnNo", arrPayload[1]);
			
			
				m_mobblo.Params("data", sError+"__"+sResponse);
			
				m_mobblo.Invoke("AddPurchaseProcessErrorLog");
			}
		}
	}

	/// <summary>
	/// This variant takes the log and transaction numbers from ReceivedLogNo and TrnNo instead of
	/// from a receipt payload.
	/// </summary>
	void MobbloPurchaseProcErrorLog(string sError, string sResponse)
	{
		
		m_mobblo.Params("obj", name);
		m_mobblo.Params("method", string.Empty);
		
		m_mobblo.Params("lnLogNo", ReceivedLogNo.ToString());
		m_mobblo.Params("lnTrnNo", TrnNo.ToString());

		
		m_mobblo.Params("data", sError+"__"+sResponse);
	
		m_mobblo.Invoke("AddPurchaseProcessErrorLog");
	}
	/// <summary>
	/// This variant sends no log or transaction numbers. A null sResponse concatenates as empty
	/// text, so a null consume reply is sent as "Consume_Finished__".
	/// </summary>
	void MobbloPurchaseErrorLog(string sError, string sResponse)
	{
		
		m_mobblo.Params("obj", name);
		m_mobblo.Params("method", string.Empty);
		
		m_mobblo.Params("data", sError+"__"+sResponse);
		
		m_mobblo.Params("osname", "android");
		m_mobblo.Invoke("AddPurchaseProcessErrorLog");
	}

	/// <summary>
	/// Maps a store product id to a short item id for TapjoyPurchase, then reports the price
	/// through TrackEvent and Eeaf. An unmatched id leaves sItemId at its initial value and is
	/// still reported.
	/// </summary>
	public void BuyItemResultForTapjoy(string sProductId, string sCurrencyCode, string sPrice)
	{
		string sItemId = string.Empty;
		switch(sProductId)
		{
		// Only the cash products also record a detailed custom event, whose last argument repeats
		// the amount taken from the product id.
		case "com.mobblo.allstars.jp.cash.30":
			sItemId = "cash.30";
			CSDKPlugin.TapjoyCustomEventDetail("Get diamond", "Buy", "Diamond", "Dia_30", "30");
			break;
		case "com.mobblo.allstars.jp.cash.55":
			sItemId = "cash.55";
			CSDKPlugin.TapjoyCustomEventDetail("Get diamond", "Buy", "Diamond", "Dia_55", "55");
			break;
		case "com.mobblo.allstars.jp.cash.115":
			sItemId = "cash.115";
			CSDKPlugin.TapjoyCustomEventDetail("Get diamond", "Buy", "Diamond", "Dia_115", "115");
			break;
		case "com.mobblo.allstars.jp.cash.240":
			sItemId = "cash.240";
			CSDKPlugin.TapjoyCustomEventDetail("Get diamond", "Buy", "Diamond", "Dia_240", "240");
			break;
		case "com.mobblo.allstars.jp.cash.650":
			sItemId = "cash.650";
			CSDKPlugin.TapjoyCustomEventDetail("Get diamond", "Buy", "Diamond", "Dia_650", "650");
			break;
		// The month-pass product maps to an item id that is not taken from its suffix.
		case "com.mobblo.allstars.jp.cash.monthpass":
			sItemId = "diamondpackage";
			break;
		case "com.mobblo.allstars.jp.gift.30":
			sItemId = "gift.30";
			break;
		case "com.mobblo.allstars.jp.gift.55":
			sItemId = "gift.55";
			break;
		case "com.mobblo.allstars.jp.gift.115":
			sItemId = "gift.115";
			break;
		case "com.mobblo.allstars.jp.gift.240":
			sItemId = "gift.240";
			break;
		case "com.mobblo.allstars.jp.gift.650":
			sItemId = "gift.650";
			break;
		case "com.mobblo.allstars.jp.goldgacha":
			sItemId = "goldgacha";
			break;
		case "com.mobblo.allstars.jp.randombox":
			sItemId = "randombox";
			break;
		case "com.mobblo.allstars.jp.beginner":
			sItemId = "beginner";
			break;
		case "com.mobblo.allstars.jp.levelup":
			sItemId = "levelup";
			break;
		case "com.mobblo.allstars.jp.enhance":
			sItemId = "enhance";
			break;
		}

		CSDKPlugin.TapjoyPurchase(sItemId, sCurrencyCode, sPrice);
		CSDKPlugin.TrackEvent("7", sPrice);
		CSDKPlugin.Eeaf("CPA", "7", sPrice);
	}
}
