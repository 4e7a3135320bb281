/*
 * Requests friend, PvP, free-battle, mission, achievement, option, equipment and reward data from
 * the server through CHttpDelegate, and applies each reply to the proxy's shared state. Most
 * public request methods pass a private callback, OnError and the account number. Each callback
 * splits the reply into fields and each row into columns, then reads fields in a fixed order with
 * a running index. On a success code it fills lists or value objects and raises a Finish event.
 * PvP requests store the area index in m_nCurPvpArea, which later callbacks, CurrentPvpArea,
 * StartPvp and SavePvpResult reuse, so an area request must come before those calls. Replies
 * without the success code raise no event, except the 1000 case in OnStartPvp.
 */
using UnityEngine;
using LitJson;
using System;
using System.Globalization;
using System.Collections.Generic;

public partial class CGameProxy : MonoBehaviour, ExitGames.Client.Photon.Chat.IChatClientListener {
    public void GetGameFriendList() {
        CHttpDelegate.Instance.GetGameFriendsList(OnGetGameFriendsList, OnError, m_acntVO.AccountNo);
    }
    /// <summary>
    /// Reply layout: success code, server time, friend count, that many friend rows, then one field
    /// of backquote-separated summon entries. Fields are read by position, so the count must match
    /// the number of rows sent or the summon field is read from the wrong place.
    /// </summary>
    void OnGetGameFriendsList(string sRslt) {
        string[] arrRslt = sRslt.Split('\x01');
        int idx = 0;
        if (arrRslt[idx++] == "0") {
            // Server time is stored along with the local tick count taken right after it, and
            // m_fCurTime is zeroed. OnGetPvpInfo and OnStartPvp reset the same three fields in the
            // same order.
            m_dtCur = DateTime.ParseExact(arrRslt[idx++], "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
            m_fCurTime = 0;
            m_lnStTicks = DateTime.Now.Ticks;

            int nCnt = int.Parse(arrRslt[idx++]);
            List<CFriendVO> list = new List<CFriendVO>();
            for (int i = 0; i < nCnt; i++) {
                string[] arrRow = arrRslt[idx++].Split('\x02');
                list.Add(MakeFriendVO(arrRow));
            }

            List<string> listSummon = new List<string>();
            // String.Split returns at least one element, so an empty summon field gives a list
            // holding one empty string rather than an empty list.
            string[] arrSummon = arrRslt[idx++].Split('`');
            for (int i = 0; i < arrSummon.Length; i++) {
                listSummon.Add(arrSummon[i]);
            }

            // This event is null-checked, so with no listener the parsed lists are simply dropped.
            if (GetFriendsListFinish != null) {
                GetFriendsListFinish.Invoke(list, listSummon);
            }
        }
    }
    /// <summary>
    /// Shares OnGetGameFriendsListByNickname with the nickname search, so both searches report
    /// through GetFriendsListByNicknameFinish with the same reply layout.
    /// </summary>
    public void GetGameFriendsListBySummon() {
        CHttpDelegate.Instance.GetGameFriendsListBySummon(OnGetGameFriendsListByNickname, OnError, m_acntVO.AccountNo);
    }
    public void GetGameFriendsListByNickname(string sNicknm) {
        CHttpDelegate.Instance.GetGameFriendsListByNickname(OnGetGameFriendsListByNickname, OnError, m_acntVO.AccountNo, sNicknm);
    }
    /// <summary>
    /// Reply layout: success code, count, then that many friend rows; no server time is read here.
    /// GetFriendsListByNicknameFinish is called without a null check, so a listener must be
    /// attached before either search starts.
    /// </summary>
    void OnGetGameFriendsListByNickname(string sRslt) {
        string[] arrRslt = sRslt.Split('\x01');

        int idx = 0;
        if (arrRslt[idx++] == "0") {
            int nCnt = int.Parse(arrRslt[idx++]);
            List<CFriendVO> list = new List<CFriendVO>();
            for (int i = 0; i < nCnt; i++) {
                string[] arrRow = arrRslt[idx++].Split('\x02');
                list.Add(MakeFriendVO(arrRow));
            }
            GetFriendsListByNicknameFinish(list);
        }
    }



    //Pvp 관련 화면진행
    //-----------------------------------------------------
    public void GetPvpInfo(int nAreaCd) {
        // Area codes start at 1, while m_nCurPvpArea is an index into m_areaList and m_deckList
        // that starts at 0: area 1 gives index 0. It is set before the request because the
        // callbacks read it.
        m_nCurPvpArea = nAreaCd - 1;
        CHttpDelegate.Instance.GetPvpInfo(OnGetPvpInfo, OnError, m_acntVO.AccountNo, nAreaCd);
    }
    /// <summary>
    /// Reply layout: success code, area code, server time, total ranked players, then the player's
    /// PvP account row. The area is looked up from the code in the reply, not from m_nCurPvpArea.
    /// </summary>
    void OnGetPvpInfo(string sRslt) {
        string[] arrRslt = sRslt.Split('\x01');

        int idx = 0;
        if (arrRslt[idx++] == "0") {
            int nAreaCd = int.Parse(arrRslt[idx++]);
            CAreaVO currentArea = GetArea(nAreaCd);
            m_dtCur = DateTime.ParseExact(arrRslt[idx++], "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
            m_fCurTime = 0;
            m_lnStTicks = DateTime.Now.Ticks;
            int nTotalCnt = int.Parse(arrRslt[idx++]);
            string[] arrRow = arrRslt[idx++].Split('\x02');
            currentArea.PvpAccountVO = MakePvpAccountVO(arrRow);
            // Per is the rank as a percentage of all players and is set only when both numbers are
            // positive: rank 25 of 200 gives 25 * 100 / 200 = 12.5. The float literal keeps the
            // division from truncating. Otherwise Per keeps whatever MakePvpAccountVO gave it.
            if (currentArea.PvpAccountVO.Ranking > 0 && nTotalCnt > 0) {
                currentArea.PvpAccountVO.Per = currentArea.PvpAccountVO.Ranking * 100f / nTotalCnt;
            }

            // Each filled slot among the first three PvpDeck entries is replaced with a new clone
            // of the matching hero from the hero list. The deck then shows current stats but stays
            // separate from the list entries.
            for (int i = 0; i < 3; i++) {
                if (PvpDeck[i] != null) {
                    PvpDeck[i] = GetHeroByHeroNo(PvpDeck[i].HeroNo).Clone();
                }
            }

            // Invoked without a null check, so a listener must be attached.
            GetPvpInfoFinish.Invoke();
        }
    }
    /// <summary>
    /// Keeps heroes whose MaxEnchant is at most the area code plus 2: area 3 allows MaxEnchant up
    /// to 5. The list holds the same hero objects as m_heroList, not clones.
    /// </summary>
    public List<CHeroVO> GetPvpHeroListByAreaCd(int nAreaCd) {
        List<CHeroVO> list = new List<CHeroVO>();
        int nMaxEn = (int)nAreaCd + 2;
        for (int i = 0; i < m_heroList.Count; i++) {
            if (m_heroList[i].MaxEnchant <= nMaxEn) {
                list.Add(m_heroList[i]);
            }
        }
        return list;
    }
    public void GetPvpHeroList(int nAreaCd) {
        List<CHeroVO> list = new List<CHeroVO>();
        // The cap is fixed at 7. The result goes to GetPvpHeroListFinish instead of being
        // returned, and no server call is made.
        int nMaxEn = 7;
        for (int i = 0; i < m_heroList.Count; i++) {
            if (m_heroList[i].MaxEnchant <= nMaxEn) {
                list.Add(m_heroList[i]);
            }
        }
        GetPvpHeroListFinish.Invoke(list);
    }

    public void GetPvpRankingList(int nAreaCd) {
        m_nCurPvpArea = nAreaCd - 1;
        CHttpDelegate.Instance.GetPvpRankingList(OnGetPvpRankingList, OnError, m_acntVO.AccountNo, nAreaCd);
    }
    /// <summary>
    /// Reply layout: success code, count, then rank rows built by MakePvpRankVO in server order.
    /// </summary>
    void OnGetPvpRankingList(string sRslt) {
        string[] arrRslt = sRslt.Split('\x01');

        int idx = 0;
        List<CPvpRankVO> pvpRankList = new List<CPvpRankVO>();
        if (arrRslt[idx++] == "0") {
            int nCnt = int.Parse(arrRslt[idx++]);
            for (int i = 0; i < nCnt; i++) {
                string[] row = arrRslt[idx++].Split('\x02');
                pvpRankList.Add(MakePvpRankVO(row));
            }
            GetPvpRankingListFinish.Invoke(pvpRankList);
        }
    }
    public void GetPvpRewardsList(int nAreaCd) {
        m_nCurPvpArea = nAreaCd - 1;
        CHttpDelegate.Instance.GetPvpRewardsList(OnGetPvpRewardsList, OnError, m_acntVO.AccountNo, nAreaCd);
    }
    /// <summary>
    /// Reward rows are passed on as raw column arrays; the GetPvpRewardsListFinish handler decides
    /// what the columns mean.
    /// </summary>
    void OnGetPvpRewardsList(string sRslt) {
        string[] results = sRslt.Split('\x01');
        int idx = 0;
        List<string[]> list = new List<string[]>();
        if (results[idx++] == "0") {
            int cnt = int.Parse(results[idx++]);
            for (int i = 0; i < cnt; i++) {
                string[] row = results[idx++].Split('\x02');
                list.Add(row);
            }
            GetPvpRewardsListFinish.Invoke(list);
        }
    }

    /// <summary>
    /// Finds the slot that holds nHeroNo in the area's deck, skipping empty slots. If the hero is
    /// not in the deck, no request is sent and no event fires. The server receives the slot index,
    /// not the hero number.
    /// </summary>
    public void RemovePvpDeck(int nAreaCd, int nHeroNo) {
        m_nCurPvpArea = nAreaCd - 1;
        int nDeckIdx = -1;
        for (int i = 0; i < m_deckList[m_nCurPvpArea].Length; i++) {
            if (m_deckList[m_nCurPvpArea][i] != null && m_deckList[m_nCurPvpArea][i].HeroNo == nHeroNo) {
                nDeckIdx = i;
                break;
            }
        }
        if (nDeckIdx == -1) {
            return;
        }
        CHttpDelegate.Instance.RemovePvpDeck(OnRemovePvpDeck, OnError, m_acntVO.AccountNo, nAreaCd, nDeckIdx);
    }
    /// <summary>
    /// The slot to clear comes from the reply. It is applied to the area in m_nCurPvpArea when the
    /// reply arrives, so the area must not change while the request is pending.
    /// </summary>
    void OnRemovePvpDeck(string sRslt) {
        string[] results = sRslt.Split('\x01');
        int idx = 0;
        List<string[]> list = new List<string[]>();
        if (results[idx++] == "0") {
            int nDeckIdx = int.Parse(results[idx++]);
            m_deckList[m_nCurPvpArea][nDeckIdx] = null;
            RemovePvpDeckFinish.Invoke(nDeckIdx);
        }
    }
    /// <summary>
    /// nIdx is the deck slot and nHeroNo the hero to place there. The local deck changes only when
    /// the reply confirms.
    /// </summary>
    public void ChangePvpDeck(int nAreaCd, int nIdx, int nHeroNo) {
        m_nCurPvpArea = nAreaCd - 1;
        CHttpDelegate.Instance.ChangePvpDeck(OnChangePvpDeck, OnError, m_acntVO.AccountNo, nAreaCd, nIdx, nHeroNo);
    }
    void OnChangePvpDeck(string sRslt) {
        string[] results = sRslt.Split('\x01');
        int idx = 0;
        List<string[]> list = new List<string[]>();
        if (results[idx++] == "0") {
            int nDeckIdx = int.Parse(results[idx++]);
            int nHeroNo = int.Parse(results[idx++]);
            // The slot gets a clone of the hero from the hero list, so later changes to the list
            // entry don't reach the deck copy.
            m_deckList[m_nCurPvpArea][nDeckIdx] = GetHeroByHeroNo(nHeroNo).Clone();
            ChangePvpDeckFinish.Invoke(nDeckIdx);
        }
    }

    /// <summary>
    /// Returns the area chosen by the most recent area request, through the index it stored.
    /// </summary>
    public CAreaVO CurrentPvpArea { get { return m_areaList[m_nCurPvpArea]; } }
    /// <summary>
    /// Joins the item codes of every PvP item flagged IsUse with colons: codes 101 and 205 give
    /// "101:205", and with none in use the string stays empty. The area is sent as m_nCurPvpArea +
    /// 1, which turns the index back into an area code.
    /// </summary>
    public void StartPvp(int nUseDia) {
        string sItmYn = string.Empty;
        for (int i = 0; i < m_pvpList.Count; i++) {
            if (m_pvpList[i].IsUse) {
                if (sItmYn == string.Empty) {
                    sItmYn = m_pvpList[i].ItemCode.ToString();
                } else {
                    sItmYn = sItmYn + ":" + m_pvpList[i].ItemCode;
                }
            }
        }
        CHttpDelegate.Instance.StartPvp(OnStartPvp, OnError, m_acntVO.AccountNo, m_nCurPvpArea + 1, sItmYn, nUseDia);
    }
    /// <summary>
    /// Reply layout on success: code, diamond flag, diamond total, server time, area code and enemy
    /// number. When the enemy number is not 0 these follow: the account row, the player's PvP row,
    /// the enemy's PvP row, a hero-row count and the hero rows.
    /// </summary>
    void OnStartPvp(string sRslt) {
        string[] results = sRslt.Split('\x01');
        int idx = 0;
        //1000 : 다이아 모자람
        List<string[]> list = new List<string[]>();
        if (results[idx++] == "0") {
            int nUseDia = int.Parse(results[idx++]);
            int nTotDia = int.Parse(results[idx++]);
            int nSubDia = 0;
            // The local diamond count is replaced by the server total only when the flag is 1. The
            // drop is kept for the analytics event: 500 before and 470 returned gives nSubDia 30.
            if (nUseDia == 1) {
                nSubDia = m_acntVO.Diamond - nTotDia;
                m_acntVO.Diamond = nTotDia;
            }
            m_dtCur = DateTime.ParseExact(results[idx++], "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
            m_fCurTime = 0;
            m_lnStTicks = DateTime.Now.Ticks;

            int nAreaCd = int.Parse(results[idx++]);
            CAreaVO currentArea = GetArea(nAreaCd);
            long nEnemyNo = long.Parse(results[idx++]);

            CHeroVO[] victims = new CHeroVO[3];
            // An enemy number of 0 fires StartPvpFinish(null, false), and no further fields are
            // read.
            if (nEnemyNo == 0) {
                StartPvpFinish.Invoke(null, false);
            } else {
                string[] arrRow = results[idx++].Split('\x02');
                UpdateAccountVO(arrRow);
                string[] rowEnemyResource = results[idx++].Split('\x02');
                currentArea.PvpAccountVO = MakePvpAccountVO(rowEnemyResource);
                string[] rowEnemy = results[idx++].Split('\x02');
                currentArea.PvpEnemyAccountVO = MakePvpAccountVO(rowEnemy);

                int nHeroCnt = int.Parse(results[idx++]);
                int nTmpHeroNo = -1;
                int nvic = -1;
                // Each row holds one hero plus one skill. Column 39 is the hero number, column 40
                // the victim slot (0 to 2, the size of victims), and columns 41 to 65 the skill. A
                // new hero is built only when the hero number or slot differs from the previous
                // row, so consecutive rows for the same hero add skills to it. Rows (12, slot 0),
                // (12, slot 0), (30, slot 1) build two heroes, the first with two skills.
                for (int i = 0; i < nHeroCnt; i++) {
                    string[] row = results[idx++].Split('\x02');
                    string[] rowSkill = new string[25];
                    System.Array.Copy(row, 41, rowSkill, 0, 25);
                    if (nTmpHeroNo != int.Parse(row[39]) || nvic != int.Parse(row[40])) {
                        nTmpHeroNo = int.Parse(row[39]);
                        nvic = int.Parse(row[40]);
                        victims[nvic] = MakeHeroVO(row);
                    }
                    victims[nvic].SkillList.Add(MakeSkillVO(rowSkill));
                    // Init runs after every added skill, so each hero is set up again once per row
                    // with the skills gathered so far.
                    victims[nvic].Init();
                }
                StartPvpFinish.Invoke(victims, false);
            }
            // The diamond event is sent after StartPvpFinish, whether or not an enemy was found,
            // and only when the diamond count actually fell.
            if (nSubDia > 0) {
                CSDKPlugin.TapjoyCustomEventDetail("Use diamond", "Payment", "ArenaTicket", "1", nSubDia.ToString());
            }
        } else if (results[0] == "1000") {
            StartPvpFinish.Invoke(null, true);
        } else {
        }
    }

    /// <summary>
    /// If the firing time falls at 22:00 or later, or before 10:00, the delay passed on becomes 0.
    /// Called at 21:30 with 3600 seconds, the target is 22:30, so 0 is sent. Nothing is sent when
    /// the "NotiState" preference is "N". An unset preference reads as an empty string, so the
    /// notification is still sent.
    /// </summary>
    public void SendMobbloLocalNotification(int nNotiId, string sName, string sMessage, int nSec) {
        DateTime dt = DateTime.Now.AddSeconds(nSec);
        if (dt.Hour >= 22 || dt.Hour < 10) {
            nSec = 0;
        }
        if (PlayerPrefs.GetString("NotiState") != "N")
            CSDKPlugin.SendMobbloLocalNotification(nNotiId, sName, sMessage, nSec);
    }

    private void GetGameUserNotiInfoHandler(string sResult) {

        GetGameUserNotiInfoFinish.Invoke(sResult);
    }
    /// <summary>
    /// sRslt is a colon-separated list of integers, and the result counts as a win ("Y") when their
    /// sum is positive: "1:0:1" sums to 2 and sends "Y", while "0:0:0" sends "N". Every part must
    /// parse as an integer, or the call throws before any request is made. The enemy account comes
    /// from CurrentPvpArea, so OnStartPvp must have filled PvpEnemyAccountVO first.
    /// </summary>
    public void SavePvpResult(string sRslt, string sEnmyHeroes, string sMyHeroes) {
        string[] result = sRslt.Split(':');
        int nSum = 0;
        for (int i = 0; i < result.Length; i++) {
            nSum += int.Parse(result[i]);
        }

        string sItmYn = string.Empty;
        for (int i = 0; i < m_pvpList.Count; i++) {
            if (m_pvpList[i].IsUse) {
                if (sItmYn == string.Empty) {
                    sItmYn = m_pvpList[i].ItemCode.ToString();
                } else {
                    sItmYn = sItmYn + ":" + m_pvpList[i].ItemCode.ToString();
                }
            }
        }

        string nVicYn = "N";
        if (nSum > 0) {
            nVicYn = "Y";
        }
        CHttpDelegate.Instance.SavePvpResult(OnSavePvpResult, OnError, m_acntVO.AccountNo, m_nCurPvpArea + 1, nVicYn, CurrentPvpArea.PvpEnemyAccountVO.AccountNo, sEnmyHeroes, sMyHeroes, sRslt, sItmYn);
    }
    /// <summary>
    /// Reply layout: success code, previous rank, rank change, percent, the player's PvP row and
    /// the account row. Both rows are stored before SavePvpResultFinish fires, so listeners see the
    /// new values. The placement event is sent after the finish event.
    /// </summary>
    void OnSavePvpResult(string sRslt) {
        string[] results = sRslt.Split('\x01');
        int idx = 0;
        if (results[idx++] == "0") {
            int prevRank = int.Parse(results[idx++]);
            int rankInc = int.Parse(results[idx++]);
            int per = int.Parse(results[idx++]);
            string[] rowPvpAccount = results[idx++].Split('\x02');
            CurrentPvpArea.PvpAccountVO = MakePvpAccountVO(rowPvpAccount);
            string[] rowAccount = results[idx++].Split('\x02');
            UpdateAccountVO(rowAccount);

            SavePvpResultFinish.Invoke(rankInc, per, prevRank);

            CSDKPlugin.TapjoyPlacement("Arena Clear");
        }
        else {
        }
    }

    public void SupportHero(long lnFrndNo) {
        CHttpDelegate.Instance.SupportHero(OnSupportHero, OnError, m_acntVO.AccountNo, lnFrndNo);
    }
    /// <summary>
    /// Reply layout: success code, a number passed on as nRe, account row, the hired account row, a
    /// count followed by that many raw friend fields, then two more raw strings. Only the account
    /// row is stored; everything else goes to SupportHeroFinish.
    /// </summary>
    void OnSupportHero(string sRslt) {
        string[] arrRslt = sRslt.Split((char)0x01);
        int idx = 0;
        if (arrRslt[idx++] == "0") {
            int nRe = int.Parse(arrRslt[idx++]);

            string[] arrAcntRow = arrRslt[idx++].Split('\x02');
            UpdateAccountVO(arrAcntRow);

            string[] arrFriend = arrRslt[idx++].Split('\x02');
            CAccountVO hire = MakeAccountVO(arrFriend);

            int nCnt = int.Parse(arrRslt[idx++]);
            string[] fr = new string[nCnt];
            for (int i = 0; i < nCnt; i++) {
                fr[i] = arrRslt[idx++];
            }

            string sMerHeroes = arrRslt[idx++];
            string sMngMerYn = arrRslt[idx++];

            SupportHeroFinish.Invoke(hire, sMerHeroes, sMngMerYn, fr, nRe);
        }
    }
    public void SummonFriendHero(long lnFrndNo, int nTeamIdx) {
        CHttpDelegate.Instance.SummonFriendHero(OnSummonFriendHero, OnError, m_acntVO.AccountNo, lnFrndNo, nTeamIdx);
    }
    /// <summary>
    /// Same layout as OnSupportHero, with one extra integer after the hired account row that is
    /// passed on as nHireupdtm.
    /// </summary>
    void OnSummonFriendHero(string sRslt) {
        string[] arrRslt = sRslt.Split((char)0x01);
        int idx = 0;
        if (arrRslt[idx++] == "0") {
            int nRe = int.Parse(arrRslt[idx++]);

            string[] arrAcntRow = arrRslt[idx++].Split('\x02');
            UpdateAccountVO(arrAcntRow);

            string[] arrFriend = arrRslt[idx++].Split('\x02');
            CAccountVO hire = MakeAccountVO(arrFriend);

            int nHireupdtm = int.Parse(arrRslt[idx++]);
            int nCnt = int.Parse(arrRslt[idx++]);
            string[] fr = new string[nCnt];
            for (int i = 0; i < nCnt; i++) {
                fr[i] = arrRslt[idx++];
            }

            string sMerHeroes = arrRslt[idx++];
            string sMngMerYn = arrRslt[idx++];

            SummonFriendHeroFinish.Invoke(hire, nHireupdtm, sMerHeroes, sMngMerYn, fr, nRe);
        }
    }

    /// <summary>
    /// Item codes are gathered only when m_nStgIdx is 0, which also clears m_bUseMercenary. The
    /// prices of all selected free passes are summed first. If gold can't cover the total, every
    /// pass is deselected and none is sent: prices 100 and 200 with 250 gold total 300, so both are
    /// cleared. Otherwise the selected codes are joined with colons, as in StartPvp.
    /// </summary>
    public void GetSceneInfo() {
        string sItmYn = string.Empty;
        if (m_nStgIdx == 0) {
            m_bUseMercenary = false;
            int nTotPs = 0;
            for (int i = 0; i < m_freePssList.Count; i++) {
                if (m_freePssList[i].IsUse) {
                    nTotPs += m_freePssList[i].Price;
                }
            }
            if (m_acntVO.Gold < nTotPs) {
                for (int i = 0; i < m_freePssList.Count; i++) {
                    m_freePssList[i].IsUse = false;
                }
            } else {
                for (int i = 0; i < m_freePssList.Count; i++) {
                    if (m_freePssList[i].IsUse) {
                        if (sItmYn == string.Empty) {
                            sItmYn = m_freePssList[i].ItemCode.ToString();
                        } else {
                            sItmYn = sItmYn + ":" + m_freePssList[i].ItemCode.ToString();
                        }
                    }
                }
            }
        }
        CHttpDelegate.Instance.GetSceneInfo(OnGetSceneInfo, OnError, m_acntVO.AccountNo, m_sceneVO.SceneNo, sItmYn);
    }
    /// <summary>
    /// Reply layout: success code, free number, stage name, a count, account row, scene row, sector
    /// count and sector rows, then a monster-row count and the monster rows. m_sceneVO is replaced
    /// as a whole, so sectors and monsters from the previous scene are dropped.
    /// </summary>
    void OnGetSceneInfo(string sRslt) {
        string[] arrRslt = sRslt.Split((char)0x01);
        int idx = 0;
        if (arrRslt[idx++] == "0") {
            m_lnFreeNo = long.Parse(arrRslt[idx++]);
            string sStageName = arrRslt[idx++];

            int nFreeProgCnt = int.Parse(arrRslt[idx++]);
            string[] arrAcntRow = arrRslt[idx++].Split('\x02');
            UpdateAccountVO(arrAcntRow);
            CItemVO freeItm = GetItemVO(10200);
            // Item 10200's local count drops by one on each successful reply.
            freeItm.AddCount(-1);
            string[] arrSceneRow = arrRslt[idx++].Split('\x02');
            m_sceneVO = MakeSceneVO(arrSceneRow);
            m_nTmAtk = m_sceneVO.TimeAttack;

            int nCnt = int.Parse(arrRslt[idx++]);
            for (int i = 0; i < nCnt; i++) {
                arrSceneRow = arrRslt[idx++].Split('\x02');
                m_sceneVO.SectorList.Add(MakeSectorVO(arrSceneRow));
            }
            nCnt = int.Parse(arrRslt[idx++]);
            CMonsterVO monVO = null;
            // Rows with more than 39 columns are monsters. Column 62 is the sector number counted
            // from 1, and column 61 the SelectIndex. Columns 36 to 60 hold a skill that is added
            // only when column 36 is positive. Shorter rows are extra skills for the monster built
            // last, so the first row must be a monster row because monVO starts as null. A sector
            // number of 2 puts the monster in SectorList[1].
            for (int i = 0; i < nCnt; i++) {
                string[] arrRow = arrRslt[idx++].Split('\x02');
                if (arrRow.Length > 39) {
                    int nSectorIdx = int.Parse(arrRow[62]);
                    monVO = MakeMonsterVO(arrRow);
                    m_sceneVO.SectorList[nSectorIdx - 1].MonsterList.Add(monVO);
                    if (int.Parse(arrRow[36]) > 0) {
                        string[] row = new string[25];
                        System.Array.Copy(arrRow, 36, row, 0, 25);
                        monVO.SkillList.Add(MakeSkillVO2(row));
                    }

                    monVO.SelectIndex = int.Parse(arrRow[61]);
                } else {
                    monVO.SkillList.Add(MakeSkillVO2(arrRow));
                }
            }
            GetSceneInfoFinish.Invoke(sStageName);
        }
    }

    public void ContiueFreeBattle(bool bRetry) {
        if (bRetry) {
            ResetHeroes();
        }
    }
    /// <summary>
    /// Parses the same scene, inventory and mercenary layout as OnGetFreeBattleInfo, without the
    /// leading result number, then loads the stage scene named from SceneNo.
    /// </summary>
    void OnContiueFreeBattle(string sRslt) {
        string[] arrRslt = sRslt.Split((char)0x01);
        int idx = 0;
        if (arrRslt[idx++] == "0") {
            string[] rowScene = arrRslt[idx++].Split('\x02');
            m_sceneVO = MakeSceneVO(rowScene);
            m_invenList.Clear();
            int cnt = int.Parse(arrRslt[idx++]); //재료 아이템
            for (int i = 0; i < cnt; i++) {
                string[] row = arrRslt[idx++].Split('\x02');
                m_invenList.Add(MakeItemVO(row));
            }
            if (cnt == 0) {
                idx++;  //x01
            }

            cnt = int.Parse(arrRslt[idx++]);
            CHeroVO heroVo = null;
            m_mercList.Clear();
            for (int i = 0; i < cnt; i++) {
                string[] row = arrRslt[idx++].Split('\x02');
                if (row.Length > 40) {
                    heroVo = MakeHeroVO(row);
                    m_mercList.Add(heroVo);
                    heroVo.AccountNo = long.Parse(row[64]);
                    if (int.Parse(row[39]) > 0) {
                        string[] row2 = new string[25];
                        System.Array.Copy(row, 39, row2, 0, 25);
                        heroVo.SkillList.Add(MakeSkillVO(row2));
                    }
                } else {
                    heroVo.SkillList.Add(MakeSkillVO(row));
                }
            }
            if (m_mercList.Count > 1) {
                m_mercList.Sort(delegate (CHeroVO x, CHeroVO y) {
                    return -1 * x.CampareExperience.CompareTo(y.CampareExperience);
                });
            } else if (m_mercList.Count == 0) {
                m_nSelectedMercenaryIndex = -1;
            }
            // The scene name is "a" plus the group of three scenes and "_s" plus the position
            // inside it, both as two digits. SceneNo 7 gives group (6 / 3 + 1) = 3 and position 7
            // % 3 = 1, so "a03_s01". SceneNo 9 has remainder 0, which maps to 3, giving "a03_s03".
            ExeLoadLevelAsync("a" + ((Instance.SceneNo - 1) / 3 + 1).ToString("0#") + "_s" +
                             (Instance.SceneNo % 3 == 0 ? 3 : Instance.SceneNo % 3).ToString("0#"));
        }
    }
    /// <summary>
    /// ResetHeroes runs before the request goes out, so local hero state is reset even if the
    /// request then fails.
    /// </summary>
    public void GetFreeBattleInfo(int nAreaCd) {
        ResetHeroes();
        CHttpDelegate.Instance.GetFreeBattleInfo(OnGetFreeBattleInfo, OnError, m_acntVO.AccountNo, m_acntVO.SceneNo, nAreaCd);
    }
    /// <summary>
    /// Reply layout: success code, result number, scene row, item count and item rows, then
    /// mercenary count and mercenary rows. The inventory and mercenary lists are cleared and
    /// rebuilt from the reply.
    /// </summary>
    void OnGetFreeBattleInfo(string sRslt) {

        string[] arrRslt = sRslt.Split((char)0x01);
        int idx = 0;
        if (arrRslt[idx++] == "0") {

            int nResult = int.Parse(arrRslt[idx++]);
            string[] rowScene = arrRslt[idx++].Split('\x02');

            m_sceneVO = MakeSceneVO(rowScene);
            m_invenList.Clear();
            int cnt = int.Parse(arrRslt[idx++]);
            for (int i = 0; i < cnt; i++) {
                string[] row = arrRslt[idx++].Split('\x02');
                m_invenList.Add(MakeItemVO(row));
            }
            // An empty item section still takes one field, so the index skips it. With cnt 0, the
            // mercenary count is read two fields after the item count.
            if (cnt == 0) {
                idx++;  //x01
            }

            cnt = int.Parse(arrRslt[idx++]);
            CHeroVO heroVo = null;
            m_mercList.Clear();
            // Rows with more than 40 columns are mercenary heroes. The owner account is in column
            // 64, and columns 39 to 63 hold a skill that is added when column 39 is positive.
            // Shorter rows are extra skills for the hero built last, so the first row must be a
            // hero row.
            for (int i = 0; i < cnt; i++) {
                string[] row = arrRslt[idx++].Split('\x02');
                if (row.Length > 40) {
                    heroVo = MakeHeroVO(row);
                    m_mercList.Add(heroVo);
                    heroVo.AccountNo = long.Parse(row[64]);
                    if (int.Parse(row[39]) > 0) {
                        string[] row2 = new string[25];
                        System.Array.Copy(row, 39, row2, 0, 25);
                        heroVo.SkillList.Add(MakeSkillVO(row2));
                    }
                } else {
                    heroVo.SkillList.Add(MakeSkillVO(row));
                }
            }
            // The list is sorted by CampareExperience from highest to lowest by negating the
            // comparison. With no mercenaries the selected index becomes -1; with exactly one, the
            // index is left as it was.
            if (m_mercList.Count > 1) {
                m_mercList.Sort(delegate (CHeroVO x, CHeroVO y) {
                    return -1 * x.CampareExperience.CompareTo(y.CampareExperience);
                });
            } else if (m_mercList.Count == 0) {
                m_nSelectedMercenaryIndex = -1;
            }
            GetFreeBattleInfoFinish.Invoke(nResult);
        }
    }

    /// <summary>
    /// The boss key code is chosen by priority. m_nGdKey2 is checked first, then m_nSvKey2, then
    /// m_nBrKey2, and only the first positive one picks the code. If none is positive, 0 is sent.
    /// All other values are sent from proxy fields as they stand.
    /// </summary>
    public void SaveFreePlay(string sSucYn) {

        int nBossKey = 0;
        if (m_nGdKey2 > 0) {
            nBossKey = 10101;
        } else if (m_nSvKey2 > 0) {
            nBossKey = 10102;
        } else if (m_nBrKey2 > 0) {
            nBossKey = 10103;
        }

        CHttpDelegate.Instance.SaveFreePlay(OnSaveFreePlay, OnError, m_acntVO.AccountNo, m_lnFreeNo, m_sceneVO.SceneNo, m_nGold2, m_nJewel2, nBossKey,
                                                                    m_sUseMers, m_sMerHeroes, m_fPlayTime, m_nMonCnt, sSucYn);
    }
    /// <summary>
    /// Reply layout: success code, a number passed on as nPre, clear flag, five gained amounts,
    /// account row, item count and item rows, then an optional hero section. Unlike the free-battle
    /// info reply, no field is skipped after an empty item list.
    /// </summary>
    void OnSaveFreePlay(string sRslt) {
        string[] arrRslt = sRslt.Split((char)0x01);

        int idx = 0;
        if (arrRslt[idx++] == "0") {
            int nPre = int.Parse(arrRslt[idx++]);
            string sClearYN = arrRslt[idx++];
            int nGetGd = int.Parse(arrRslt[idx++]);
            int nGetJw = int.Parse(arrRslt[idx++]);
            int nGetGK = int.Parse(arrRslt[idx++]);
            int nGetSK = int.Parse(arrRslt[idx++]);
            int nGetBK = int.Parse(arrRslt[idx++]);

            string[] arrAcntRow = arrRslt[idx++].Split('\x02');
            UpdateAccountVO(arrAcntRow);

            m_invenList.Clear();
            int cnt = int.Parse(arrRslt[idx++]);
            for (int i = 0; i < cnt; i++) {
                string[] row = arrRslt[idx++].Split('\x02');
                m_invenList.Add(MakeItemVO(row));
            }

            CHeroVO heroVo = null;
            // The hero section is read only when a non-empty field remains after the items. Each
            // new hero is marked IsNew, passed to CheckNewCharacter and appended to m_heroList.
            // heroVo ends as the last hero built, or null when none came back, and that one hero
            // is what SaveFreePlayFinish receives.
            if (idx < arrRslt.Length && arrRslt[idx].Length > 0) {
                cnt = int.Parse(arrRslt[idx++]);
                for (int i = 0; i < cnt; i++) {
                    string[] row = arrRslt[idx++].Split('\x02');
                    if (row.Length > 40) {
                        heroVo = MakeHeroVO(row);
                        heroVo.IsNew = true;
                        CheckNewCharacter(heroVo.Character.CharacterNo);
                        m_heroList.Add(heroVo);
                        if (int.Parse(row[39]) > 0) {
                            string[] row2 = new string[25];
                            System.Array.Copy(row, 39, row2, 0, 25);
                            heroVo.SkillList.Add(MakeSkillVO(row2));
                        }
                        heroVo.Init();
                    } else {
                        heroVo.SkillList.Add(MakeSkillVO(row));
                    }
                }
            }

            SaveFreePlayFinish.Invoke(sClearYN, nGetGd, nGetJw, nGetGK, nGetSK, nGetBK, heroVo, nPre);
        }
    }

    public void SelectKeyReward(int nItemCd) {
        CHttpDelegate.Instance.SelectKeyReward(OnSelectKeyReward, OnError, m_acntVO.AccountNo, nItemCd);
    }
    /// <summary>
    /// The layout matches the tail of OnSaveFreePlay, but the hero section is read only when nPre
    /// equals the returned item number; otherwise heroVo stays null.
    /// </summary>
    void OnSelectKeyReward(string sRslt) {
        string[] arrRslt = sRslt.Split((char)0x01);
        int idx = 0;
        if (arrRslt[idx++] == "0") {
            int nPre = int.Parse(arrRslt[idx++]);
            int nGetItm = int.Parse(arrRslt[idx++]);
            int nStorage = int.Parse(arrRslt[idx++]);
            string[] arrAcntRow = arrRslt[idx++].Split('\x02');
            UpdateAccountVO(arrAcntRow);

            m_invenList.Clear();
            int cnt = int.Parse(arrRslt[idx++]);
            for (int i = 0; i < cnt; i++) {
                string[] row = arrRslt[idx++].Split('\x02');
                m_invenList.Add(MakeItemVO(row));
            }

            CHeroVO heroVo = null;
            if (nPre == nGetItm) {
                cnt = int.Parse(arrRslt[idx++]);
                for (int i = 0; i < cnt; i++) {
                    string[] row = arrRslt[idx++].Split('\x02');
                    if (row.Length > 40) {
                        heroVo = MakeHeroVO(row);
                        heroVo.IsNew = true;
                        CheckNewCharacter(heroVo.Character.CharacterNo);
                        m_heroList.Add(heroVo);
                        if (int.Parse(row[39]) > 0) {
                            string[] row2 = new string[25];
                            System.Array.Copy(row, 39, row2, 0, 25);
                            heroVo.SkillList.Add(MakeSkillVO(row2));
                        }
                        heroVo.Init();
                    } else {
                        heroVo.SkillList.Add(MakeSkillVO(row));
                    }
                }
            }
            SelectKeyRewardFinish.Invoke(nGetItm, nStorage, heroVo);
        }
    }

    public void UpgradeActiveSkill(int nItemCd, bool bUseDia) {
        CHttpDelegate.Instance.UpgradeActiveSkill(OnUpgradeActiveSkill, OnError, m_acntVO.AccountNo, nItemCd);
    }
    /// <summary>
    /// Reply layout: success code, diamond flag, diamond total, action index, account row, count
    /// and active-item rows. The active list is rebuilt from scratch. When the flag equals
    /// DIA_FLAG.USE, the local diamonds take the server total and the drop is logged under a group
    /// chosen by the action index. An index outside the four cases leaves the group empty, and no
    /// event is sent.
    /// </summary>
    void OnUpgradeActiveSkill(string sRslt) {
        string[] arrRslt = sRslt.Split((char)0x01);
        int idx = 0;
        if (arrRslt[idx++] == "0") {
            int flag = int.Parse(arrRslt[idx++]);
            int dia = int.Parse(arrRslt[idx++]);
            int subDia = 0;
            if (flag == (int)ConstantValue.DIA_FLAG.USE) {
                subDia = m_acntVO.Diamond - dia;
                m_acntVO.Diamond = dia;
            }
            int nActionIdx = int.Parse(arrRslt[idx++]);
            string[] arrAcntRow = arrRslt[idx++].Split('\x02');
            UpdateAccountVO(arrAcntRow);

            int nCnt = int.Parse(arrRslt[idx++]);
            m_actList.Clear();
            for (int i = 0; i < nCnt; i++) {
                string[] arrActiveRow = arrRslt[idx++].Split('\x02');
                m_actList.Add(MakeActiveItemVO(arrActiveRow));
            }
            UpdateResource.Invoke(); //1
            UpgradeActiveSkillFinish.Invoke(); //2
            if (subDia > 0) {
                string sEventGroup = string.Empty;
                switch (nActionIdx) {
                    case (int)CActiveItemVO.ACTION_IDX.ATK:
                        sEventGroup = "Effect_atk";
                        break;
                    case (int)CActiveItemVO.ACTION_IDX.DEF:
                        sEventGroup = "Effect_def";
                        break;
                    case (int)CActiveItemVO.ACTION_IDX.SPEED:
                        sEventGroup = "Effect_aspd";
                        break;
                    case (int)CActiveItemVO.ACTION_IDX.CRITICAL:
                        sEventGroup = "Effect_cri";
                        break;
                }

                if (sEventGroup != string.Empty) {
                    CSDKPlugin.TapjoyCustomEventDetail("Use diamond", "ActiveSkill", "SkillLevelUp", sEventGroup, subDia.ToString());
                }

            }
        }
    }

    public void UpdMission(int nIdx) {
        CHttpDelegate.Instance.UpdMission(OnUpdMission, OnError, m_acntVO.AccountNo, nIdx);
    }
    /// <summary>
    /// Mission and guide updates each only refresh the account row and fire their finish event.
    /// </summary>
    void OnUpdMission(string sRslt) {
        string[] arrRslt = sRslt.Split((char)0x01);
        int idx = 0;
        if (arrRslt[idx++] == "0") {
            string[] arrAcntRow = arrRslt[idx++].Split('\x02');
            UpdateAccountVO(arrAcntRow);
            UpdMissionFinish.Invoke();
        }
    }

    public void UpdGuide(int nIdx) {
        CHttpDelegate.Instance.UpdGuide(OnUpdGuide, OnError, m_acntVO.AccountNo, nIdx);
    }
    void OnUpdGuide(string sRslt) {
        string[] arrRslt = sRslt.Split((char)0x01);
        int idx = 0;
        if (arrRslt[idx++] == "0") {
            string[] arrAcntRow = arrRslt[idx++].Split('\x02');
            UpdateAccountVO(arrAcntRow);
            UpdGuideFinish.Invoke();
        }
    }

    public void GetAchieveDailyList() {
        CHttpDelegate.Instance.GetAchieveDailyList(OnGetAchieveDailyList, OnError, m_acntVO.AccountNo);
    }
    /// <summary>
    /// The daily achievement list is cleared and refilled in server order before the finish event
    /// fires.
    /// </summary>
    void OnGetAchieveDailyList(string sRslt) {
        string[] arrRslt = sRslt.Split((char)0x01);
        int idx = 0;
        if (arrRslt[idx++] == "0") {
            int nCnt = int.Parse(arrRslt[idx++]);

            m_achvDyList.Clear();
            for (int i = 0; i < nCnt; i++) {
                string[] arrActiveRow = arrRslt[idx++].Split('\x02');
                m_achvDyList.Add(MakeAchieveDyVO(arrActiveRow));
            }
            GetAchieveDailyListFinish.Invoke();
        }
    }

    /// <summary>
    /// Sends m_sKey along with the achievement number, as ReceiveAchieveRewards does.
    /// </summary>
    public void ReceiveAchieveDailyReward(int nAchvNo) {
        CHttpDelegate.Instance.ReceiveAchieveDailyReward(OnReceiveAchieveDailyReward, OnError, m_acntVO.AccountNo, nAchvNo, m_sKey);
    }

    #region Friends (add / delete, SP)
    // rows: ret, result (1 ok, -1 already, -2 full), relation, in, out, alarm
    public void AddFriend(long lnFrndNo) {
        CHttpDelegate.Instance.AddFriend(OnAddFriend, OnError, m_acntVO.AccountNo, lnFrndNo);
    }
    /// <summary>
    /// The five values go to AddFriendFinish unchanged; no local friend list is touched here.
    /// </summary>
    void OnAddFriend(string sRslt) {
        string[] arrRslt = sRslt.Split((char)CHttpDelegate.SPLIT_TOP);
        int idx = 0;
        if (arrRslt[idx++] == CHttpDelegate.RET_OK) {
            int nRet = int.Parse(arrRslt[idx++]);
            int nRel = int.Parse(arrRslt[idx++]);
            string sIn = arrRslt[idx++];
            string sOut = arrRslt[idx++];
            int nAlarm = int.Parse(arrRslt[idx++]);
            if (AddFriendFinish != null) AddFriendFinish(nRet, nRel, sIn, sOut, nAlarm);
        }
    }

    // rows: ret, result (1 ok), relation
    public void DelFriend(long lnFrndNo) {
        CHttpDelegate.Instance.DelFriend(OnDelFriend, OnError, m_acntVO.AccountNo, lnFrndNo);
    }
    void OnDelFriend(string sRslt) {
        string[] arrRslt = sRslt.Split((char)CHttpDelegate.SPLIT_TOP);
        int idx = 0;
        if (arrRslt[idx++] == CHttpDelegate.RET_OK) {
            int nRet = int.Parse(arrRslt[idx++]);
            int nRel = int.Parse(arrRslt[idx++]);
            if (DelFriendFinish != null) DelFriendFinish(nRet, nRel);
        }
    }

    // rows: ret, dv, count sent today, ids sent to (backquote joined), total
    public void GetSPointTodayCount(int nDv) {
        CHttpDelegate.Instance.GetSPointTodayCount(OnGetSPointTodayCount, OnError, m_acntVO.AccountNo, nDv);
    }
    /// <summary>
    /// sIds is passed on still joined; the SPointFinish handler does any splitting.
    /// </summary>
    void OnGetSPointTodayCount(string sRslt) {
        string[] arrRslt = sRslt.Split((char)CHttpDelegate.SPLIT_TOP);
        int idx = 0;
        if (arrRslt[idx++] == CHttpDelegate.RET_OK) {
            int nDv = int.Parse(arrRslt[idx++]);
            int nCnt = int.Parse(arrRslt[idx++]);
            string sIds = arrRslt[idx++];
            int nTot = int.Parse(arrRslt[idx++]);
            if (SPointFinish != null) SPointFinish(nDv, nCnt, sIds, nTot);
        }
    }

    // rows: ret, dv, result (0 sent, -1 no account, -2 none left, -5 receiver full), count, ids, total, alarm
    public void AddSPoint(string sRUsrId, int nDv) {
        CHttpDelegate.Instance.AddSPoint(OnAddSPoint, OnError, m_acntVO.AccountNo, sRUsrId, nDv);
    }
    /// <summary>
    /// As with the count query, nothing is stored on the proxy; every value goes to
    /// AddSPointFinish.
    /// </summary>
    void OnAddSPoint(string sRslt) {
        string[] arrRslt = sRslt.Split((char)CHttpDelegate.SPLIT_TOP);
        int idx = 0;
        if (arrRslt[idx++] == CHttpDelegate.RET_OK) {
            int nDv = int.Parse(arrRslt[idx++]);
            int nReslt = int.Parse(arrRslt[idx++]);
            int nCnt = int.Parse(arrRslt[idx++]);
            string sIds = arrRslt[idx++];
            int nTot = int.Parse(arrRslt[idx++]);
            int nAlarm = int.Parse(arrRslt[idx++]);
            if (AddSPointFinish != null) AddSPointFinish(nDv, nReslt, nCnt, sIds, nTot, nAlarm);
        }
    }
    #endregion

    #region Achievements
    // rows: ret, count, achievement rows
    public void GetAccountAchieveList() {
        CHttpDelegate.Instance.GetAccountAchieveList(OnGetAccountAchieveList, OnError, m_acntVO.AccountNo);
    }
    /// <summary>
    /// A new list is built on each call and not kept on the proxy, so only the event handler holds
    /// the result.
    /// </summary>
    void OnGetAccountAchieveList(string sRslt) {
        string[] arrRslt = sRslt.Split((char)CHttpDelegate.SPLIT_TOP);
        int idx = 0;
        if (arrRslt[idx++] == CHttpDelegate.RET_OK) {
            int nCnt = int.Parse(arrRslt[idx++]);
            List<CAchieveVO> list = new List<CAchieveVO>();
            for (int i = 0; i < nCnt; i++) {
                list.Add(MakeAchieveVO(arrRslt[idx++].Split((char)CHttpDelegate.SPLIT_SECOND)));
            }
            if (GetAccountAchieveListFinish != null) GetAccountAchieveListFinish(list);
        }
    }

    // rows: ret, rewards ready to receive
    public void GetAccountAchieveRewardsCount() {
        CHttpDelegate.Instance.GetAccountAchieveRewardsCount(OnGetAccountAchieveRewardsCount, OnError, m_acntVO.AccountNo);
    }
    void OnGetAccountAchieveRewardsCount(string sRslt) {
        string[] arrRslt = sRslt.Split((char)CHttpDelegate.SPLIT_TOP);
        int idx = 0;
        if (arrRslt[idx++] == CHttpDelegate.RET_OK) {
            int nCnt = int.Parse(arrRslt[idx++]);
            if (GetAccountAchieveRewardsCountFinish != null) GetAccountAchieveRewardsCountFinish(nCnt);
        }
    }

    // rows: ret, reward item code, reward item count, count, achievement rows (the reward goes to the post)
    public void ReceiveAchieveRewards(int nAchvNo) {
        CHttpDelegate.Instance.ReceiveAchieveRewards(OnReceiveAchieveRewards, OnError, m_acntVO.AccountNo, nAchvNo, m_sKey);
    }
    /// <summary>
    /// The post box is marked as having news, and UpdatePostBox(true) fires before
    /// ReceiveAccountAchieveRewardsFinish, so post indicators are already updated when the finish
    /// handler runs.
    /// </summary>
    void OnReceiveAchieveRewards(string sRslt) {
        string[] arrRslt = sRslt.Split((char)CHttpDelegate.SPLIT_TOP);
        int idx = 0;
        if (arrRslt[idx++] == CHttpDelegate.RET_OK) {
            int nItemCd = int.Parse(arrRslt[idx++]);
            int nItemCnt = int.Parse(arrRslt[idx++]);
            int nCnt = int.Parse(arrRslt[idx++]);
            List<CAchieveVO> list = new List<CAchieveVO>();
            for (int i = 0; i < nCnt; i++) {
                list.Add(MakeAchieveVO(arrRslt[idx++].Split((char)CHttpDelegate.SPLIT_SECOND)));
            }
            m_bNewPost = true;
            if (UpdatePostBox != null) UpdatePostBox(true);
            if (ReceiveAccountAchieveRewardsFinish != null) ReceiveAccountAchieveRewardsFinish(list, nItemCd, nItemCnt);
        }
    }
    #endregion

    #region Tutorial, options
    // rows: ret, account row
    public void UpdTutorial() {
        CHttpDelegate.Instance.UpdTutorial(OnUpdTutorial, OnError, m_acntVO.AccountNo);
    }
    void OnUpdTutorial(string sRslt) {
        string[] arrRslt = sRslt.Split((char)CHttpDelegate.SPLIT_TOP);
        int idx = 0;
        if (arrRslt[idx++] == CHttpDelegate.RET_OK) {
            UpdateAccountVO(arrRslt[idx++].Split((char)CHttpDelegate.SPLIT_SECOND));
            if (TutorialFinish != null) TutorialFinish();
        }
    }

    // rows: ret, Y/N stored
    public void ChangeBGM(string sYn) {
        CHttpDelegate.Instance.ChangeBGM(OnChangeBGM, OnError, m_acntVO.AccountNo, sYn);
    }
    /// <summary>
    /// Stores the value returned by the server, not the requested sYn, so the local setting follows
    /// what the server kept.
    /// </summary>
    void OnChangeBGM(string sRslt) {
        string[] arrRslt = sRslt.Split((char)CHttpDelegate.SPLIT_TOP);
        int idx = 0;
        if (arrRslt[idx++] == CHttpDelegate.RET_OK) {
            m_acntVO.BGM = arrRslt[idx++];
        }
    }

    public void ChangeSND(string sYn) {
        CHttpDelegate.Instance.ChangeSND(OnChangeSND, OnError, m_acntVO.AccountNo, sYn);
    }
    /// <summary>
    /// Works like OnChangeBGM, for the sound setting.
    /// </summary>
    void OnChangeSND(string sRslt) {
        string[] arrRslt = sRslt.Split((char)CHttpDelegate.SPLIT_TOP);
        int idx = 0;
        if (arrRslt[idx++] == CHttpDelegate.RET_OK) {
            m_acntVO.SOUND = arrRslt[idx++];
        }
    }
    #endregion

    #region Equipment
    // rows: ret, alarm, account row, hero row, count, inventory rows, count, the hero's equipment rows
    public void SelectEquipment(int nHeroNo, string sPrtct) {
        // m_nHeroNo is stored before the request because OnSelectEquipment reads it to find the
        // hero to update. The reply therefore updates whichever hero the most recent call set.
        m_nHeroNo = nHeroNo;
        CHttpDelegate.Instance.SelectEquipment(OnSelectEquipment, OnError, m_acntVO.AccountNo, nHeroNo, sPrtct);
    }
    /// <summary>
    /// Uses a different endpoint but the same callback and reply layout as SelectEquipment.
    /// </summary>
    public void SelectEquipment2(int nHeroNo, string sPrtct) {
        m_nHeroNo = nHeroNo;
        CHttpDelegate.Instance.SelectEquipment2(OnSelectEquipment, OnError, m_acntVO.AccountNo, nHeroNo, sPrtct);
    }
    void OnSelectEquipment(string sRslt) {
        string[] arrRslt = sRslt.Split((char)CHttpDelegate.SPLIT_TOP);
        int idx = 0;
        if (arrRslt[idx++] == CHttpDelegate.RET_OK) {
            int nAlarm = int.Parse(arrRslt[idx++]);
            UpdateAccountVO(arrRslt[idx++].Split((char)CHttpDelegate.SPLIT_SECOND));

            string[] arrHeroRow = arrRslt[idx++].Split((char)CHttpDelegate.SPLIT_SECOND);
            CHeroVO heroVO = GetHeroByHeroNo(m_nHeroNo);
            if (heroVO != null) {
                UpdateHeroVO(heroVO, arrHeroRow);
            }

            int nCnt = int.Parse(arrRslt[idx++]);
            // m_invenList is replaced with a new list rather than cleared, so code that still
            // holds the old list keeps the old items.
            m_invenList = new List<CItemVO>();
            for (int i = 0; i < nCnt; i++) {
                m_invenList.Add(MakeItemVO(arrRslt[idx++].Split((char)CHttpDelegate.SPLIT_SECOND)));
            }
            // the hero's equipment made: count, rows as GetHeroList's
            nCnt = idx < arrRslt.Length ? int.Parse(arrRslt[idx++]) : 0;
            // Category 1 goes to EquipmentAp, 2 to EquipmentDp and any other code to EquipmentHp;
            // a later row of the same category overwrites an earlier one. When the hero was not
            // found, the loop ends at once and the equipment rows are left unread.
            for (int i = 0; i < nCnt && heroVO != null; i++) {
                CEquipmentVO eqmtVO = MakeEquipmentVO(arrRslt[idx++].Split((char)CHttpDelegate.SPLIT_SECOND));
                if (eqmtVO.CategoryCode == 1) heroVO.EquipmentAp = eqmtVO;
                else if (eqmtVO.CategoryCode == 2) heroVO.EquipmentDp = eqmtVO;
                else heroVO.EquipmentHp = eqmtVO;
            }
            if (UpdateResource != null) UpdateResource();
            if (SelectEquipmentFinish != null) SelectEquipmentFinish(nAlarm);
        }
    }
    #endregion

    #region Dungeon rewards
    // the reward box chosen after a cleared dungeon
    public void ReceiveRewardsItem() {
        // Sends m_lnPlayNo, m_nAreaCd, m_nDgnCd and m_nRewdSel as they stand, so they must already
        // be set for the finished dungeon.
        CHttpDelegate.Instance.ReceiveRewardsItem(OnReceiveRewardsItem, OnError, m_acntVO.AccountNo, m_lnPlayNo, m_nAreaCd, m_nDgnCd, m_nRewdSel);
    }

    // one more reward for 10 diamonds
    public void ReceiveAnotherRewardsItem() {
        // Calls the ReceiveRewardsItem signature that takes an item code, a count and a cost,
        // using m_drpAnthItem. Both reward calls share OnReceiveRewardsItem.
        CHttpDelegate.Instance.ReceiveRewardsItem(OnReceiveRewardsItem, OnError, m_acntVO.AccountNo, m_drpAnthItem.ItemCode, m_drpAnthItem.ItemCount, 10);
    }

    // rows: ret, over (1: slot full, sent to the post), account row, count, inventory rows
    void OnReceiveRewardsItem(string sRslt) {
        // m_bEnOv is true only when the first value is 1. The account row and inventory are
        // replaced and UpdateResource fires, but no finish event is raised here.
        string[] arrRslt = sRslt.Split((char)CHttpDelegate.SPLIT_TOP);
        int idx = 0;
        if (arrRslt[idx++] == CHttpDelegate.RET_OK) {
            m_bEnOv = (int.Parse(arrRslt[idx++]) == 1);
            UpdateAccountVO(arrRslt[idx++].Split((char)CHttpDelegate.SPLIT_SECOND));

            int nCnt = int.Parse(arrRslt[idx++]);
            m_invenList = new List<CItemVO>();
            for (int i = 0; i < nCnt; i++) {
                m_invenList.Add(MakeItemVO(arrRslt[idx++].Split((char)CHttpDelegate.SPLIT_SECOND)));
            }
            if (UpdateResource != null) UpdateResource();
        }
    }
    #endregion
}
