/*
 * Handles the server replies for entering a dungeon, visiting a friend, loading the hero roster,
 * saving a game result, and for team, enchant, summon and compose actions. Each public request
 * method calls CHttpDelegate.Instance with its own success callback and the shared OnError
 * handler. Each callback splits the reply into records on '\x01' and into columns on '\x02', and
 * acts only when the first record is "0". Records are read with one running index, so each section
 * is a count followed by that many rows. Results go into shared fields such as m_acntVO,
 * m_heroList, m_teamList, m_mercList and m_invenList. Later lookups by hero number depend on
 * OnGetHeroList having filled m_heroList first.
 */
using UnityEngine;
using System.Globalization;
using System.Collections;

using System.Collections.Generic;
using ExitGames.Client.Photon;
using ExitGames.Client.Photon.Chat;

public partial class CGameProxy : MonoBehaviour, IChatClientListener
{
    /// <summary>
    /// Reads the dungeon reply in this fixed order: status, area, dungeon, play number, refill
    /// flag, diamonds, account row, stages, obstacles, monsters, traps, stage monsters, drop items
    /// and mercenaries. It then starts loading the first stage's scene. Every section is
    /// positional, so a section added or moved on the server shifts all later reads here.
    /// </summary>
    private void OnGetDungeonStageList(string sRslt)
    {
        string[] sArr = sRslt.Split('\x01');
        int idx = 0;
        // Any other status leaves all state untouched and loads no scene.
        if (sArr[idx++] == "0")
        {
            int nAreaCd = int.Parse(sArr[idx++]);
            int nDgnCd = int.Parse(sArr[idx++]);
            // The play number is kept so that SaveGameResult can send it back when the run ends.
            m_lnPlayNo = long.Parse(sArr[idx++]);
            
			int prmRefilYn = int.Parse(sArr[idx++]);
            int prmDiamond = int.Parse(sArr[idx++]);
			// The condition reduces to three cases: refill flag 0, a non-zero reply amount, or a
			// local balance of zero. For example, refill 1 with a reply of 0 and a local 50 keeps
			// 50, while refill 0 with a reply of 0 and a local 50 sets 0.
			if (prmRefilYn == 0 || (prmRefilYn != 0 && prmDiamond != 0) || (prmRefilYn != 0 && prmDiamond == 0 && m_acntVO.Diamond == 0))
            {
                m_acntVO.Diamond = prmDiamond;
            }

            // The dungeon is used without a null check, so the area and dungeon codes must match a
            // loaded dungeon. Its stage list is cleared before refilling so that repeated entries
            // don't duplicate stages.
            CDungeonVO dungeonVO = GetDungeon(nAreaCd, nDgnCd);
            dungeonVO.StageList.Clear();

            m_nTmAtk = dungeonVO.TimeAttack;

            string[] sCols = sArr[idx++].Split('\x02');
			UpdateAccountVO(sCols);
            int n = int.Parse(sArr[idx++]);
            for (int i = 0; i < n; i++)
            {
                sCols = sArr[idx++].Split('\x02');
                dungeonVO.StageList.Add(MakeStageVO(sCols));
            }
            // An empty section still holds one placeholder record. Stepping past it keeps the next
            // count aligned.
            if (n == 0) idx++;

            n = int.Parse(sArr[idx++]);
            int nStgNo = -1;
            CStageVO stageVO = null;
            for (int i = 0; i < n; i++)
            {
                sCols = sArr[idx++].Split('\x02');
                // A two-column row names a new stage and its first obstacle. A one-column row adds
                // another obstacle to the stage from the previous row, so the first row of the
                // section must carry a stage number.
                if (sCols.Length == 2)
                {
                    nStgNo = int.Parse(sCols[0]);
                    stageVO = GetStage(nAreaCd, nDgnCd, nStgNo);
                    stageVO.ObstacleList.Add(sCols[1]);
                }
                else
                {
                    stageVO.ObstacleList.Add(sCols[0]);
                }
            }
            if (n == 0) idx++;

            n = int.Parse(sArr[idx++]);
            m_monList.Clear();
            CMonsterVO monVO = null;
            for (int i = 0; i < n; i++)
            {
                sCols = sArr[idx++].Split('\x02');
                // A row with more than 39 columns starts a new monster. Shorter rows are extra
                // skills for the monster built most recently.
                if (sCols.Length > 39)
                {
                    monVO = MakeMonsterVO(sCols);
                    m_monList.Add(monVO);

                    // When column 36 is positive, columns 36 to 60 hold the monster's first skill,
                    // so such a row needs at least 61 columns.
                    if (int.Parse(sCols[36]) > 0)
                    {
                        string[] skilCols = new string[25];
                        System.Array.Copy(sCols, 36, skilCols, 0, 25);
                        monVO.SkillList.Add(MakeSkillVO(skilCols));
                    }
                }
                else
                {
                    monVO.SkillList.Add(MakeSkillVO(sCols));
                }
            }
            if (n == 0) idx++;

            n = int.Parse(sArr[idx++]);
            nStgNo = -1;
            stageVO = null;
            CTrapVO trapVO = null;
            for (int i = 0; i < n; i++)
            {
                sCols = sArr[idx++].Split('\x02');
                // A 13-column row names a stage, then ten trap columns, a monster code and a
                // count. A 12-column row adds a trap to the current stage, with monster code and
                // count at 10 and 11. Any other width adds more monsters to the current trap as
                // code then count.
                if (sCols.Length == 13)
                {
                    nStgNo = int.Parse(sCols[0]);
                    stageVO = GetStage(nAreaCd, nDgnCd, nStgNo);
                    string[] trapCols = new string[10];
                    System.Array.Copy(sCols, 1, trapCols, 0, 10);
                    trapVO = MakeTrapVO(trapCols);
                    stageVO.TrapList.Add(trapVO);

                    // The single object returned by Clone is added count times, so with count 3
                    // all three entries refer to one monster. The count is re-parsed on each pass
                    // of the loop.
                    CMonsterVO trapMonVO = GetMonster(int.Parse(sCols[11])).Clone();
                    for (int j = 0; j < int.Parse(sCols[12]); j++)
                    {
                        trapVO.MonsterList.Add(trapMonVO);
                    }
                }
                else if (sCols.Length == 12)
                {
                    trapVO = MakeTrapVO(sCols);
                    stageVO.TrapList.Add(trapVO);

                    CMonsterVO trapMonVO = GetMonster(int.Parse(sCols[10])).Clone();
                    for (int j = 0; j < int.Parse(sCols[11]); j++)
                    {
                        trapVO.MonsterList.Add(trapMonVO);
                    }
                }
                else
                {
                    CMonsterVO trapMonVO = GetMonster(int.Parse(sCols[0])).Clone();
                    for (int j = 0; j < int.Parse(sCols[1]); j++)
                    {
                        trapVO.MonsterList.Add(trapMonVO);
                    }
                }
            }
            if (n == 0) idx++;

            n = int.Parse(sArr[idx++]);
            nStgNo = -1;
            stageVO = null;
            for (int i = 0; i < n; i++)
            {
                sCols = sArr[idx++].Split('\x02');
                // A 9-column row names a new stage, then the monster code, an unread column, then
                // position x, y, z and rotation x, y, z. The shorter form reuses the current
                // stage, with every column shifted left by one.
                if (sCols.Length == 9)
                {
                    nStgNo = int.Parse(sCols[0]);
                    stageVO = GetStage(nAreaCd, nDgnCd, nStgNo);
                    CMonsterVO stgMonVO = GetMonster(int.Parse(sCols[1])).Clone();
                    // InvariantCulture makes "1.5" parse as one and a half whatever the device's
                    // locale, which matters where a comma is the decimal separator.
                    stgMonVO.Position = new Vector3(float.Parse(sCols[3], CultureInfo.InvariantCulture), float.Parse(sCols[4], CultureInfo.InvariantCulture), float.Parse(sCols[5], CultureInfo.InvariantCulture));
                    stgMonVO.Rotation = new Vector3(float.Parse(sCols[6], CultureInfo.InvariantCulture), float.Parse(sCols[7], CultureInfo.InvariantCulture), float.Parse(sCols[8], CultureInfo.InvariantCulture));
                    stageVO.MonsterList.Add(stgMonVO);
                }
                else
                {
                    CMonsterVO stgMonVO = GetMonster(int.Parse(sCols[0])).Clone();
                    stgMonVO.Position = new Vector3(float.Parse(sCols[2], CultureInfo.InvariantCulture), float.Parse(sCols[3], CultureInfo.InvariantCulture), float.Parse(sCols[4], CultureInfo.InvariantCulture));
                    stgMonVO.Rotation = new Vector3(float.Parse(sCols[5], CultureInfo.InvariantCulture), float.Parse(sCols[6], CultureInfo.InvariantCulture), float.Parse(sCols[7], CultureInfo.InvariantCulture));
                    stageVO.MonsterList.Add(stgMonVO);
                }
            }
            if (n == 0) idx++;

            dungeonVO.DropItemList.Clear();
            n = int.Parse(sArr[idx++]);
            for (int i = 0; i < n; i++)
            {
                sCols = sArr[idx++].Split('\x02');
                dungeonVO.DropItemList.Add(MakeDropItemVO(sCols));
            }
            if (n == 0) idx++;
            
            n = int.Parse(sArr[idx++]);
            m_mercList.Clear();
            CHeroVO heroVO = null;
            for (int i = 0; i < n; i++)
            {
                sCols = sArr[idx++].Split('\x02');

                // Rows wider than 40 columns start a mercenary. Its account number is at column
                // 64. When column 39 is positive, columns 39 to 63 hold its first skill.
                if (sCols.Length > 40)
                {
                    heroVO = MakeHeroVO(sCols);
                    m_mercList.Add(heroVO);
                    heroVO.AccountNo = long.Parse(sCols[64]);

                    if (int.Parse(sCols[39]) > 0)
                    {
                        string[] skilCols = new string[25];
                        System.Array.Copy(sCols, 39, skilCols, 0, 25);
                        heroVO.SkillList.Add(MakeSkillVO(skilCols));
                    }
                }
                else
                {
                    heroVO.SkillList.Add(MakeSkillVO(sCols));
                }
            }

            if (m_mercList.Count > 1)
            {
                // Negating CompareTo sorts in descending order, so the mercenary with the highest
                // CampareExperience comes first.
                m_mercList.Sort(
                    delegate(CHeroVO x, CHeroVO y) {
                        return -1 * (x.CampareExperience.CompareTo(y.CampareExperience));
                    }
                );
            }
            else if (m_mercList.Count == 0)
            {
                // With no mercenaries, the selected index is reset to -1 so that no stale
                // selection remains.
                m_nSelectedMercenaryIndex = -1;
            }

            // The same three calls are made after a saved result in OnSaveGameResult. The two
            // parameters are set before GetGamePlayPoint is called.
            m_mobblo.Params("obj", "GameController");
            m_mobblo.Params("method", "ReceiveWingHandler2");
            m_mobblo.GetGamePlayPoint();

            // Memory is collected and unused assets unloaded before the new scene loads.
            // StageList[0] is indexed, so the reply must contain at least one stage.
            System.GC.Collect();
			Resources.UnloadUnusedAssets();
			StartCoroutine(LoadDungeon(dungeonVO.StageList[0].SceneName));
        }
    }

	/// <summary>
	/// Yields one frame at a time until m_fSec reaches 3. It then clears the drop items left from
	/// the last run and starts LoadLevelAsync. m_fSec is not changed here, so the wait ends only
	/// once another part of the class raises it.
	/// </summary>
	private IEnumerator LoadDungeon(string sScene)
	{
		while(m_fSec < 3f)
			yield return null;

		m_dropItemList.Clear();
		// Starting the coroutine by name lets it be stopped with StopCoroutine("LoadLevelAsync").
		StartCoroutine("LoadLevelAsync", sScene);
	}

    /// <summary>
    /// Shares OnGetFriendInfoByUserId with the lookup by user id, so both replies must use the same
    /// layout.
    /// </summary>
    public void GetRandomFriendInfo()
    {
        CHttpDelegate.Instance.GetRandomFriendInfo(
            new CHttpDelegate.HttpSucessDelegate(OnGetFriendInfoByUserId),
            new CHttpDelegate.HttpErrorDelegate(OnError),
            m_acntVO.AccountNo
            );
    }

    /// <summary>
    /// m_sVstUsrId must be set before this is called, because it selects the friend to fetch.
    /// </summary>
    public void GetFriendInfoByUserId()
    {
        CHttpDelegate.Instance.GetFriendInfoByUserId(
            new CHttpDelegate.HttpSucessDelegate(OnGetFriendInfoByUserId),
            new CHttpDelegate.HttpErrorDelegate(OnError),
            m_acntVO.AccountNo,
            m_sVstUsrId
            );
    }

    /// <summary>
    /// Builds a visited player's profile: the idol wings value, an account row, six teams of three
    /// hero slots, a string list and two flag strings. These are all handed to FriendInfoFinish.
    /// Any other status opens the no-account alert.
    /// </summary>
    private void OnGetFriendInfoByUserId(string sRslt)
    {
        string[] sArr = sRslt.Split('\x01');
        int idx = 0;
        if (sArr[idx++] == "0")
        {
            int idolWings = int.Parse(sArr[idx++]);
            string[] sCols = sArr[idx++].Split('\x02');
            CAccountVO account = MakeAccountVO(sCols);

            int nHeroCnt = int.Parse(sArr[idx++]);
            // The grid is fixed at six teams of three, so the team at column 39 must be 0 to 5 and
            // the position at column 40 must be 0 to 2. Any other value throws.
            CHeroVO[][] teamList = new CHeroVO[6][];
            teamList[0] = new CHeroVO[3];
            teamList[1] = new CHeroVO[3];
            teamList[2] = new CHeroVO[3];
            teamList[3] = new CHeroVO[3];
            teamList[4] = new CHeroVO[3];
            teamList[5] = new CHeroVO[3];

            int n = int.Parse(sArr[idx++]);
            int nTeamNo = -1;
            int nHeroPosNo = -1;
            for (int i = 0; i < n; i++)
            {
                sCols = sArr[idx++].Split('\x02');
                string[] sklCols = new string[25];
                // Every row carries one skill in columns 41 to 65, so each row needs at least 66
                // columns.
                System.Array.Copy(sCols, 41, sklCols, 0, 25);

                // Consecutive rows with the same team and position add skills to one hero, and a
                // change in either value creates a new hero. For example, rows (0,0), (0,0), (1,2)
                // give one hero with two skills and one with one.
                if (nTeamNo != int.Parse(sCols[39]) || nHeroPosNo != int.Parse(sCols[40]))
                {
                    nTeamNo = int.Parse(sCols[39]);
                    nHeroPosNo = int.Parse(sCols[40]);
                    teamList[nTeamNo][nHeroPosNo] = MakeHeroVO(sCols);
                }

                teamList[nTeamNo][nHeroPosNo].SkillList.Add(MakeSkillVO(sklCols));
                // Init runs after each skill row, so a hero with two skill rows is initialised
                // twice, the last time with all its skills.
                teamList[nTeamNo][nHeroPosNo].Init();
            }
            if (n == 0) idx++;

            n = int.Parse(sArr[idx++]);
            string[] bwList = new string[n];
            for (int i = 0; i < n; i++)
            {
                bwList[i] = sArr[idx++];
            }

            // An empty list still has a placeholder record, which is skipped so that the two flags
            // are read from the right records.
            if (n == 0) idx++;

            string strChAch30Yn = sArr[idx++];
            string strAch30Yn = sArr[idx++];
            FriendInfoFinish(account, teamList, nHeroCnt, strChAch30Yn, strAch30Yn, bwList, idolWings);
			Resources.UnloadUnusedAssets();
        }
        else
        {
            OpenNoFriend();
        }
    }

    /// <summary>
    /// Finds the alert panel under the object tagged "UI Root", sets its message and wires the OK
    /// button to GoBack. It then shows the panel.
    /// </summary>
    public void OpenNoFriend()
    {
        GameObject root = GameObject.FindWithTag("UI Root");
        Transform tfrm = root.transform.Find("PanelAlert/Bg/Sprite");

        UILabel lblMsg = tfrm.Find("Label").GetComponent<UILabel>();
        lblMsg.text = "ゲームアカウントが存在しません。";

        UIButton btnOK = tfrm.Find("Button230").GetComponent<UIButton>();
        EventDelegate.Add(btnOK.onClick, Instance.GoBack);

        GameObject.FindWithTag("UI Root").transform.Find("PanelAlert").gameObject.SetActive(true);
    }

    public void GoBack()
    {
        // Returns to the scene recorded in Instance.PreviousSceneName.
        ExeLoadLevelAsync(Instance.PreviousSceneName);
    }

    public void GetHeroList()
    {
		// The label set here is updated with a percentage by OnGetHeroListHandler while heroes
		// load.
		m_lbl.text = "ヒーロー情報を読み込み中…";	//원본 히어로 정보 읽어오기 중
        CHttpDelegate.Instance.GetHeroList(
            new CHttpDelegate.HttpSucessDelegate(OnGetHeroList),
            new CHttpDelegate.HttpErrorDelegate(OnError),
            m_acntVO.AccountNo
            );
    }

    private void OnGetHeroList(string sRslt)
    {
        string[] sArr = sRslt.Split('\x01');
        int idx = 0;
        if (sArr[idx++] == "0")
        {
            //attandance
            if (int.Parse(sArr[idx++]) > 0)
            {
                // The attendance panel counts as open only when this value is zero or negative.
                m_bAttdOpen = false;
            }
            else
            {
                m_bAttdOpen = true;
            }
            m_nAttdCnt = int.Parse(sArr[idx++]);

            //reward
            string[] sCols = null;
            int cStage = int.Parse(sArr[idx++]);
            m_attdRewdList.Clear();
            // These rows replace the attendance rewards kept from any earlier load.
            for (int i = 0; i < cStage; i++)
            {
                sCols = sArr[idx++].Split('\x02');
                m_attdRewdList.Add(MakeAttendRewardVO(sCols));
            }

            // An empty reward list still takes one placeholder record.
            if (cStage == 0) idx++;

            //actlist
            cStage = int.Parse(sArr[idx++]);
            m_actList.Clear();
            for (int i = 0; i < cStage; i++)
            {
                sCols = sArr[idx++].Split('\x02');
                m_actList.Add(MakeActiveItemVO(sCols));
            }

            //pssList
            cStage = int.Parse(sArr[idx++]);
            m_pssList.Clear();
            for (int i = 0; i < cStage; i++)
            {
                sCols = sArr[idx++].Split('\x02');
                m_pssList.Add(MakeGameItemVO(sCols));
            }

            // Hero rows are parsed in a coroutine so the progress bar can redraw between heroes.
            // The array and current index are passed on so parsing resumes at the hero count.
            StartCoroutine(OnGetHeroListHandler(sArr, idx));
        }
    }

    /// <summary>
    /// Reads heroes, team slots, equipment, deck slots, one m_lnGCd value and guild battle slots,
    /// in that order. It yields one frame after each hero. At the end it calls GetDungeonAllList,
    /// which continues the loading chain.
    /// </summary>
    private IEnumerator OnGetHeroListHandler(string[] sArrRow, int nIdx)
    {
        string[] sArrCols = null;

        int nCnt = int.Parse(sArrRow[nIdx++]);

        int nHeroCnt = 0;
        int nTotCnt = 0;

        // A first pass over a separate index counts only the hero rows, so the percentage has a
        // total. nIdx itself is left at the hero rows.
        int nStartIdx = nIdx;

        for (int i = 0; i < nCnt; i++)
        {
            sArrCols = sArrRow[nStartIdx++].Split('\x02');

            if (sArrCols.Length > 40)
            {
                nTotCnt += 1;
            }
        }

        m_heroList.Clear();
        CHeroVO heroVO = null;

        UISlider uiSlider = m_trnfPanel.Find("Progress Bar").GetComponent<UISlider>();
        uiSlider.transform.gameObject.SetActive(true);

        for (int i = 0; i < nCnt; i++)
        {
            sArrCols = sArrRow[nIdx++].Split('\x02');

            if (sArrCols.Length > 40)
            {
                heroVO = MakeHeroVO(sArrCols);
                yield return null;

                nHeroCnt += 1;
                // Both counts come from the same hero rows, so nTotCnt is never below nHeroCnt
                // here. For example, the 3rd of 8 heroes gives 37 percent after truncating 37.5,
                // and a slider value of 0.375.
                int nPer = (int)(nHeroCnt * 100f / nTotCnt);

                uiSlider.value = nHeroCnt * 1f / nTotCnt;
                m_lbl.text = string.Format("ヒーロー情報を読み込み中…({0}%)", nPer);

                m_heroList.Add(heroVO);

                // When column 39 is positive, columns 39 to 63 hold the hero's first skill.
                // Shorter rows that follow add skills to this hero.
                if (int.Parse(sArrCols[39]) > 0)
                {
                    string[] sArrSkl = new string[25];
                    System.Array.Copy(sArrCols, 39, sArrSkl, 0, 25);
                    heroVO.SkillList.Add(MakeSkillVO2(sArrSkl));
                }
            }
            else
            {
                heroVO.SkillList.Add(MakeSkillVO2(sArrCols));
            }
        }

        uiSlider.transform.gameObject.SetActive(false);

        // Each row is team, position, hero number. Slots are not cleared first, so a hero number
        // of 0 leaves whatever the slot already held.
        nCnt = int.Parse(sArrRow[nIdx++]);
        for (int i = 0; i < nCnt; i++)
        {
            sArrCols = sArrRow[nIdx++].Split('\x02');
            int nHeroNo = int.Parse(sArrCols[2]);
            if (nHeroNo > 0)
            {
                m_teamList[int.Parse(sArrCols[0])][int.Parse(sArrCols[1])] = GetHeroByHeroNo(nHeroNo);
            }
        }
        if (nCnt == 0) nIdx++;

        nCnt = int.Parse(sArrRow[nIdx++]);

        CHeroVO hVO = null;

        for (int i = 0; i < nCnt; i++)
        {
            sArrCols = sArrRow[nIdx++].Split('\x02');

            // Equipment rows for one hero come together, so the hero is looked up again only when
            // the hero number changes.
            if (i == 0)
            {
                hVO = GetHeroByHeroNo(int.Parse(sArrCols[0]));
            }
            else
            {
                if (hVO.HeroNo != int.Parse(sArrCols[0]))
                {
                    hVO = GetHeroByHeroNo(int.Parse(sArrCols[0]));
                }
            }

            CEquipmentVO EqmtVO = MakeEquipmentVO(sArrCols);

            // Category 1 sets attack equipment, 2 sets defence and 3 sets health. Health also
            // calls ResetHealth so the hero's health follows the new item. Any other category is
            // ignored.
            switch (EqmtVO.CategoryCode)
            {
                case 1:
                    hVO.EquipmentAp = EqmtVO;
                    break;
                case 2:
                    hVO.EquipmentDp = EqmtVO;
                    break;
                case 3:
                    hVO.EquipmentHp = EqmtVO;
                    hVO.ResetHealth();
                    break;
            }
        }
        if (nCnt == 0) nIdx++;

        nCnt = int.Parse(sArrRow[nIdx++]);
        for (int i = 0; i < nCnt; i++)
        {
            sArrCols = sArrRow[nIdx++].Split('\x02');
            CHeroVO deckHeroVO = GetHeroByHeroNo(int.Parse(sArrCols[2]));
            if (deckHeroVO != null)
            {
                // The deck number in column 0 counts from 1, hence the minus one. Unknown hero
                // numbers are skipped, and known heroes are stored through Clone.
                m_deckList[int.Parse(sArrCols[0])-1][int.Parse(sArrCols[1])] = deckHeroVO.Clone();
            }
        }
        if (nCnt == 0) nIdx++;

		m_lnGCd = long.Parse(sArrRow[nIdx++]);

        nCnt = int.Parse(sArrRow[nIdx++]);
        for (int i = 0; i < nCnt; i++)
        {
            sArrCols = sArrRow[nIdx++].Split('\x02');
            // Each row is slot, hero number. Unknown heroes leave the slot unchanged.
            CHeroVO guildBtlHeroVO = GetHeroByHeroNo(int.Parse(sArrCols[1]));
            if (guildBtlHeroVO != null)
            {
                m_guildteamList[int.Parse(sArrCols[0])] = guildBtlHeroVO;
            }
        }

        GetDungeonAllList();
    }

    /// <summary>
    /// Sends the finished run: the active team's hero numbers and experiences joined with ':', for
    /// example "12:15:20" and "340:120:0". It also sends the total play time, gold, win flag,
    /// jewels, monster count, mercenary origin, play number and event code.
    /// </summary>
    public void SaveGameResult()
    {
        string sHeroNos = string.Empty;
        string sExps = string.Empty;

        // All three slots of the active team must hold heroes, because each slot is read without a
        // null check.
        for (int i = 0; i < 3; i++)
        {
            if (i == 0)
            {
                sHeroNos = m_teamList[m_acntVO.ActiveTeam][i].HeroNo.ToString();
                sExps = m_teamList[m_acntVO.ActiveTeam][i].Experience.ToString();
            }
            else
            {
                sHeroNos = sHeroNos + ":" + m_teamList[m_acntVO.ActiveTeam][i].HeroNo.ToString();
                sExps = sExps + ":" + m_teamList[m_acntVO.ActiveTeam][i].Experience.ToString();
            }
        }

		long lOrgNo = -1;
        int nOrgHeroNo = -1;
        // The mercenary's account and hero numbers are sent only when one was used and the list is
        // not empty. Otherwise both stay -1.
        if (m_bUseMercenary && m_mercList.Count > 0)
        {
            lOrgNo = SummonHeroVO.AccountNo;
            nOrgHeroNo = SummonHeroVO.HeroNo;
        }

        if (!m_bWin)
        {
            //보상품 무효
            m_nOldGold = m_nGold;
            m_nOldJewel = m_nJewel;
            m_nGold = 0;
            m_nJewel = 0;
            sExps = "0:0:0";
        }
        else
        {
            // Only wins in area 1 at dungeon codes 3, 5, 10 and 15 send a tracking event through
            // CSDKPlugin.
            if(m_nAreaCd == 1)
            {
                switch(m_nDgnCd)
                {
                    case 3:
                        CSDKPlugin.TrackEvent("3", string.Empty);
                        CSDKPlugin.Eeaf("CPA", "3", string.Empty);						
                    break;
                    case 5:
                        CSDKPlugin.TrackEvent("4", string.Empty);
                        CSDKPlugin.Eeaf("CPA", "4", string.Empty);
                    break;
                    case 10:
                        CSDKPlugin.TrackEvent("5", string.Empty);
                        CSDKPlugin.Eeaf("CPA", "5", string.Empty);
                    break;
                    case 15:
                        CSDKPlugin.TrackEvent("6", string.Empty);
                        CSDKPlugin.Eeaf("CPA", "6", string.Empty);
                    break;
                }
            }
        }

        int nEvtCd = 0;
        // The event code is sent only for event dungeons and stays 0 otherwise.
        if (m_bEvtDgn)
        {
            CAreaVO areaVO = GetArea(m_nAreaCd);
            nEvtCd = areaVO.EventDungeonVO.EventCode;
        }

        CHttpDelegate.Instance.SaveGameResult(
            new CHttpDelegate.HttpSucessDelegate(OnSaveGameResult),
            new CHttpDelegate.HttpErrorDelegate(OnError),
            m_acntVO.AccountNo,
            m_nAreaCd,
            m_nDgnCd,
            m_fPlayTime + m_fAccPlayTime,
            m_nGold,
            m_bWin ? "Y" : "N",
            sHeroNos,
            sExps,
            m_nJewel,
            m_nMonCnt,
            lOrgNo,
            nOrgHeroNo,
            m_lnPlayNo,
            nEvtCd
            );
    }

    /// <summary>
    /// Applies the saved result: the exp and gold ratios, a removed mercenary, the account row,
    /// hero updates, new heroes, inventory and area rewards. It then calls SaveGameFinished, checks
    /// max-level heroes, refreshes the play points and may set the level-up flag. Any other status
    /// raises an alert.
    /// </summary>
    private void OnSaveGameResult(string sRslt)
    {
		string[] sArr = sRslt.Split('\x01');
        int idx = 0;
        if (sArr[idx++] == "0")
        {
            int nRatioExp = int.Parse(sArr[idx++]);
            int nRatioGold = int.Parse(sArr[idx++]);
            long lnDelAcntNo = long.Parse(sArr[idx++]);
            // Only the first mercenary whose account matches is removed. A value of 0 or less
            // removes none.
            if (lnDelAcntNo > 0)
            {
                for (int i = 0; i < m_mercList.Count; i++)
                {
                    if (m_mercList[i].AccountNo == lnDelAcntNo)
                    {
                        m_mercList.RemoveAt(i);
                        break;
                    }
                }
            }

            string sLastPlay = sArr[idx++];
            string sFstClearYn = sArr[idx++];
            string[] sCols = sArr[idx++].Split('\x02');
            UpdateAccountVO(sCols);

            int n = int.Parse(sArr[idx++]);
            for (int i = 0; i < n; i++)
            {
                sCols = sArr[idx++].Split('\x02');

                // Column 0 is the hero number, and the rest of the row updates that hero in place.
                CHeroVO hVO = GetHeroByHeroNo(int.Parse(sCols[0]));
                UpdateHeroVO(hVO, sCols);
            }

            // Free slots are maximum slots minus heroes held at this point. For example, 50 slots
            // with 42 heroes gives 8.
            m_nSlotCnt = m_acntVO.MaxSlot - m_heroList.Count;

            CHeroVO heroVO = null;
            n = int.Parse(sArr[idx++]);
            for (int i = 0; i < n; i++)
            {
                sCols = sArr[idx++].Split('\x02');
                if (sCols.Length > 40)
                {
                    // A new hero from the reply is flagged IsNew, registered with
                    // CheckNewCharacter and appended. Its first skill sits in columns 39 to 63
                    // when column 39 is positive.
                    heroVO = MakeHeroVO(sCols);
                    heroVO.IsNew = true;
                    CheckNewCharacter(heroVO.Character.CharacterNo);
                    m_heroList.Add(heroVO);

                    if (int.Parse(sCols[39]) > 0)
                    {
                        string[] sArrSkl = new string[25];
                        System.Array.Copy(sCols, 39, sArrSkl, 0, 25);
                        heroVO.SkillList.Add(MakeSkillVO(sArrSkl));
                    }
                }
                else
                {
                    heroVO.SkillList.Add(MakeSkillVO(sCols));
                }
            }
            if (n == 0) idx++;


            // The inventory is replaced entirely by the reply's item rows.
            m_invenList.Clear();
            n = int.Parse(sArr[idx++]);
            for (int i = 0; i < n; i++)
            {
                sCols = sArr[idx++].Split('\x02');
                m_invenList.Add(MakeItemVO(sCols));
            }
            if (n == 0) idx++;

            m_arRewdsList.Clear();
            n = int.Parse(sArr[idx++]);
            for (int i = 0; i < n; i++)
            {
                sCols = sArr[idx++].Split('\x02');
                m_arRewdsList.Add(MakeAreaRewardsVO(sCols));
            }

            // On a first clear the dungeon's best time is updated with the whole seconds of this
            // run, so 83.7 becomes 83.
            if (sFstClearYn == "Y")
            {
                CDungeonVO dngVO = GetDungeon(m_nAreaCd, m_nDgnCd);
                dngVO.UpdateMinTime((int)m_fPlayTime);
            }
            int nCurAreaNum = 0;
            // The current area number is passed only when IsNewDungeon is set, and 0 otherwise.
            if (IsNewDungeon)
            {
                nCurAreaNum = CurrentAreaNum;
            }

            SaveGameFinished(sLastPlay, nCurAreaNum, nRatioExp);

            // sLastPlay is split on backticks. Field 9 drives the max-level check and the flag
            // below, and field 10 the level-up flag, so it must have at least 11 fields.
            string[] lastPlayCols = sLastPlay.Split('`');
            if (lastPlayCols[9] == "Y")
            {
                for (int i = 0; i < 3; i++)
                {
                    CHeroVO heroLVO = m_teamList[m_acntVO.ActiveTeam][i];
                    // Only active-team heroes at or above their maximum level are passed to
                    // Check30Character.
                    if (heroLVO.Level >= heroLVO.MaxLevel)
                    {
                        Check30Character(heroLVO.Character.CharacterNo, heroLVO.Level);
                    }
                }
            }

            // The flag latches: once it holds anything other than "N", later results no longer
            // change it.
            if (m_sAchv30Yn == "N")
            {
                m_sAchv30Yn = lastPlayCols[9];
            }

            m_mobblo.Params("obj", "GameController");
            m_mobblo.Params("method", "ReceiveWingHandler2");
            m_mobblo.GetGamePlayPoint();

            if (lastPlayCols[10] == "Y")
            {//나의 레벌Up
                m_bLvlUp = true;
            }
        }
        else
        {
            Alert("OnSaveGameResult :: Error :: " + sArr[0] + ":" + sArr[1]);
        }
    }

    public void ExchangeHeroes(int nHeroNo1, int nRegNo, int nTuto)
    {
        CHttpDelegate.Instance.ExchangeHeroes(
            new CHttpDelegate.HttpSucessDelegate(OnExchangeHeroes),
            new CHttpDelegate.HttpErrorDelegate(OnError),
            m_acntVO.AccountNo,
            nHeroNo1,
            nRegNo,
            nTuto
            );
    }

    private void OnExchangeHeroes(string sRslt)
    {
        string[] sArr = sRslt.Split('\x01');
        int idx = 0;
        if (sArr[idx++] == "0")
        {
            string[] sCols = sArr[idx++].Split('\x02');
            UpdateAccountVO(sCols);

            int n = int.Parse(sArr[idx++]);
            // Teams are cleared before refilling. A row with hero number 0 leaves its slot as
            // ClearTeam left it.
            ClearTeam();
            for (int i = 0; i < n; i++)
            {
                sCols = sArr[idx++].Split('\x02');

                int nHeroNo = int.Parse(sCols[2]);
                if (nHeroNo > 0)
                {
                    m_teamList[int.Parse(sCols[0])][int.Parse(sCols[1])] = GetHeroByHeroNo(nHeroNo);
                    // Init runs on each hero placed into a team slot.
                    m_teamList[int.Parse(sCols[0])][int.Parse(sCols[1])].Init();
                }
            }

            ExchangeHeroesFinish();
        }
    }

    public void UpdActiveTeam(int nActTeam)
    {
        // The local active team changes before the request is sent, so it holds the new value even
        // if the server call fails.
        m_acntVO.ActiveTeam = nActTeam;

        CHttpDelegate.Instance.UpdActiveTeam(
            new CHttpDelegate.HttpSucessDelegate(OnUpdActiveTeam),
            new CHttpDelegate.HttpErrorDelegate(OnError),
            m_acntVO.AccountNo,
            nActTeam
            );
    }

    private void OnUpdActiveTeam(string sRslt)
    {
        string[] sArr = sRslt.Split('\x01');
        int idx = 0;
        if (sArr[idx++] == "0")
        {
            string[] sCols = sArr[idx++].Split('\x02');
            UpdateAccountVO(sCols);
        }
    }

    public void EnchantHero2(int nHeroNo)
    {
        CHttpDelegate.Instance.EnchantHero2(
            new CHttpDelegate.HttpSucessDelegate(OnEnchantHero2),
            new CHttpDelegate.HttpErrorDelegate(OnError),
            m_acntVO.AccountNo,
            nHeroNo
            );
    }

    private void OnEnchantHero2(string sRslt)
    {
        string[] sArr = sRslt.Split('\x01');
        int idx = 0;
        if (sArr[idx++] == "0")
        {
            int nRsltCode = int.Parse(sArr[idx++]);
            int nHeroNo = int.Parse(sArr[idx++]);
            // The hero is fetched before the account and hero rows are applied. UpdateHeroVO then
            // changes it in place.
            CHeroVO hVO = GetHeroByHeroNo(nHeroNo);

            string[] sCols = sArr[idx++].Split('\x02');
            UpdateAccountVO(sCols);

            sCols = sArr[idx++].Split('\x02');
            UpdateHeroVO(hVO, sCols);

            // Here the result code is passed first and the hero number second, with 0 for both
            // remaining arguments.
            EnchantHeroFinish(nRsltCode, nHeroNo, 0, 0);
            UpdateResource();
        }
    }

    public void EnchantHero(int nHeroNo, string sMat, int nEnchItem)
    {
        CHttpDelegate.Instance.EnchantHero(
            new CHttpDelegate.HttpSucessDelegate(OnEnchantHero),
            new CHttpDelegate.HttpErrorDelegate(OnError),
            m_acntVO.AccountNo,
            nHeroNo,
            sMat,
            nEnchItem
            );
    }

    private void OnEnchantHero(string sRslt)
    {
        string[] sArr = sRslt.Split('\x01');
        int idx = 0;
        if (sArr[idx++] == "0")
        {
            int nRsltCode = int.Parse(sArr[idx++]);
            int nHeroNo1 = int.Parse(sArr[idx++]);
            int nHeroNo2 = int.Parse(sArr[idx++]);

            // The target hero is fetched before the ':'-separated material heroes are deleted.
            CHeroVO hVO = GetHeroByHeroNo(nHeroNo2);

            string[] heroNos = sArr[idx++].Split(':');
            for (int i = 0; i < heroNos.Length; i++)
            {
                DeleteHero(int.Parse(heroNos[i]));
            }

            string[] sCols = sArr[idx++].Split('\x02');
            UpdateAccountVO(sCols);

            int nPoint1 = hVO.EnchantPoint;

            sCols = sArr[idx++].Split('\x02');
            UpdateHeroVO(hVO, sCols);

            int nPoint2 = hVO.EnchantPoint;
            // The gain is the enchant points after minus before. For example, 120 rising to 165
            // gives 45.
            int nEnchantExp = nPoint2 - nPoint1;

            int n = int.Parse(sArr[idx++]);
            m_invenList.Clear();
            for (int i = 0; i < n; i++)
            {
                sCols = sArr[idx++].Split('\x02');
                m_invenList.Add(MakeItemVO(sCols));
            }
            if (n == 0) idx++;

            string[] sHeroCols;
            n = int.Parse(sArr[idx++]);
            for (int i = 0; i < n; i++)
            {
                sHeroCols = sArr[idx++].Split('\x02');
                // Guild team slots are re-pointed from slot and hero number pairs, and the deck
                // slots below are handled the same way.
                m_guildteamList[int.Parse(sHeroCols[0])] = GetHeroByHeroNo(int.Parse(sHeroCols[1]));
            }
            if (n == 0) idx++;

            n = int.Parse(sArr[idx++]);
            for (int i = 0; i < n; i++)
            {
                sHeroCols = sArr[idx++].Split('\x02');
                m_teamDeckList[int.Parse(sHeroCols[0])] = GetHeroByHeroNo(int.Parse(sHeroCols[1]));
            }

            EnchantHeroFinish(nHeroNo1, nHeroNo2, nRsltCode, nEnchantExp);
            UpdateResource();
        }
    }

    public void SummonHero(int nGdsNo)
    {
        // m_lnSmnNo is replaced by each reply, so every summon sends the number returned by the
        // previous one.
        CHttpDelegate.Instance.SummonHero(
            new CHttpDelegate.HttpSucessDelegate(OnSummonHero),
            new CHttpDelegate.HttpErrorDelegate(OnError),
            m_acntVO.AccountNo,
            nGdsNo,
            m_lnSmnNo
            );
    }

    private void OnSummonHero(string sRslt)
    {
        string[] sArr = sRslt.Split('\x01');
        int idx = 0;
        if (sArr[idx++] == "0")
        {
            int nRsltCode = int.Parse(sArr[idx++]);
            m_lnSmnNo = long.Parse(sArr[idx++]);
            int nGdsNo = int.Parse(sArr[idx++]);
            int nUsedDiamond = int.Parse(sArr[idx++]);
            int prevDiamond = 0;

            string[] sCols = sArr[idx++].Split('\x02');
            UpdateAccountVO(sCols);

            CGoodsVO goodsVO = GetGoods(nGdsNo);
            // For goods paid with "D", prevDiamond becomes the account's diamond value minus the
            // reply's value, and the account value is then set to the reply's value. For example,
            // 500 and 470 give 30 and leave 470.
            if (goodsVO.Payment == "D")
            {
                prevDiamond = m_acntVO.Diamond - nUsedDiamond;
                m_acntVO.Diamond = nUsedDiamond;
            }

            CHeroVO heroVO = null;
            List<CHeroVO> heroList = new List<CHeroVO>();
            // New heroes go to both m_heroList and a local list for SummonHeroFinish. Init runs
            // after the first skill, so skill rows that follow are added after Init.
            for (int n = int.Parse(sArr[idx++]), i = 0; i < n; i++)
            {
                sCols = sArr[idx++].Split('\x02');

                if (sCols.Length > 40)
                {
                    heroVO = MakeHeroVO(sCols);
                    heroVO.IsNew = true;
                    CheckNewCharacter(heroVO.Character.CharacterNo);
                    m_heroList.Add(heroVO);
                    heroList.Add(heroVO);

                    if (int.Parse(sCols[39]) > 0)
                    {
                        string[] sArrSkl = new string[25];
                        System.Array.Copy(sCols, 39, sArrSkl, 0, 25);
                        heroVO.SkillList.Add(MakeSkillVO(sArrSkl));
                    }
	                
                    heroVO.Init();
                }
                else
                {
                    heroVO.SkillList.Add(MakeSkillVO(sCols));
                }
            }

            SummonHeroFinish(heroList, goodsVO, nRsltCode);
            UpdateResource();

            // An event is reported only when prevDiamond is positive. The values 30 and 300 use
            // the plain goods label, and any other value adds "_con".
            if (prevDiamond > 0)
            {
                if (prevDiamond == 30 || prevDiamond == 300)
                {
                    CSDKPlugin.TapjoyCustomEventDetail("Use diamond", "Payment", "SummonHero", "Gacha_" + goodsVO.Count.ToString(), prevDiamond.ToString());
                }
                else
                {
                    CSDKPlugin.TapjoyCustomEventDetail("Use diamond", "Payment", "SummonHero", "Gacha_" + goodsVO.Count.ToString() + "_con", prevDiamond.ToString());
                }
            }
        }
    }

    public void ComposeHero2(int nHeroNo1, int nHeroNo2)
    {
        CHttpDelegate.Instance.ComposeHero2(
            new CHttpDelegate.HttpSucessDelegate(OnComposeHero2),
            new CHttpDelegate.HttpErrorDelegate(OnError),
            m_acntVO.AccountNo,
            2,
            1
            );
    }

    private void OnComposeHero2(string sRslt)
    {
        string[] sArr = sRslt.Split('\x01');
        int idx = 0;
        if (sArr[idx++] == "0")
        {
            int nRsltCode = int.Parse(sArr[idx++]);
            int nLuckRate = int.Parse(sArr[idx++]);
            // The first two entries of m_heroList are removed, so it must hold at least two
            // heroes.
            m_heroList.RemoveAt(0);
            m_heroList.RemoveAt(0);

            string[] sCols = sArr[idx++].Split('\x02');
            UpdateAccountVO(sCols);

            CHeroVO heroVO = null;

            for (int n = int.Parse(sArr[idx++]), i = 0; i < n; i++)
            {
                sCols = sArr[idx++].Split('\x02');

                if (sCols.Length > 40)
                {
                    heroVO = MakeHeroVO(sCols);
                    heroVO.IsNew = true;
					CheckNewCharacter(heroVO.Character.CharacterNo);
                    m_heroList.Add(heroVO);

                    if (int.Parse(sCols[39]) > 0)
                    {
                        string[] sArrSkl = new string[25];
                        System.Array.Copy(sCols, 39, sArrSkl, 0, 25);
                        heroVO.SkillList.Add(MakeSkillVO(sArrSkl));
                    }
                }
                else
                {
                    heroVO.SkillList.Add(MakeSkillVO(sCols));
                }
            }

            // heroVO is the last hero built from the reply, or null when the reply has no hero
            // rows.
            ComposeHeroFinish(heroVO, 0);
            UpdateResource();
        }
    }

    public void ComposeHero(int nHeroNo1, int nHeroNo2)
    {
        CHttpDelegate.Instance.ComposeHero(
            new CHttpDelegate.HttpSucessDelegate(OnComposeHero),
            new CHttpDelegate.HttpErrorDelegate(OnError),
            m_acntVO.AccountNo,
            nHeroNo1,
            nHeroNo2
            );
    }
}
