/*
 * Drives the team screen: it rebuilds the three slots of the active party, draws hero cells in the
 * grid, moves between the three teams, and runs the hero enchant panel from opening to closing.
 * RefreshTeamInfo puts a character model in each party slot and computes an attribute bonus from
 * the other two members. The enchant flow opens with OpenEnchantHero and lists the allowed
 * material heroes. ConfirmEnchHeroMat checks a clicked material and may ask for confirmation, and
 * OnEnchMatClickHandler moves the cell from m_enchGrid into m_enchCellDataList. CloseEnchant hands
 * every chosen cell back to the grid. The methods share the m_nScene state code, which they set to
 * 1, 2, 13 or 99, and m_heroVO, which is the hero being enchanted.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using LitJson;

public partial class CTeamController : MonoBehaviour
{
    /// <summary>
    /// Rebuilds slots 0 to 2 from CGameProxy.Instance.TeamList. A filled slot gets a new model, its
    /// labels and stars, an attribute icon and a bonus percentage. An empty slot is cleared and its
    /// icon and percentage are hidden.
    /// </summary>
    private void RefreshTeamInfo()
    {
        for (int i = 0; i < 3; i++)
        {
            // The previous model is destroyed at once, so it never sits beside the new one under
            // the same anchor.
            if (m_arrTrnf[i] != null)
                DestroyImmediate(m_arrTrnf[i].gameObject);

            if (CGameProxy.Instance.TeamList[i] != null)
            {
                // The model is created at the anchor's position. It is then parented to the anchor
                // and turned 180 degrees about Y in local space.
                m_arrTrnf[i] = (Instantiate(CGameProxy.Instance.TeamList[i].CharacterPrefab, m_arrPos[i].position, m_arrPos[i].rotation) as Transform);
                // The object name has the form ModelName:HeroNo.
                m_arrTrnf[i].name = CGameProxy.Instance.TeamList[i].ModelName + ":" + CGameProxy.Instance.TeamList[i].HeroNo;
                m_arrTrnf[i].parent = m_arrPos[i];
                m_arrTrnf[i].localEulerAngles = new Vector3(0, 180f, 0);

                DisplayTeamMember(i, CGameProxy.Instance.TeamList[i].Level, CGameProxy.Instance.TeamList[i].HeroName, CGameProxy.Instance.TeamList[i].Enchant, CGameProxy.Instance.TeamList[i].MaxEnchant);

                //属性
                m_trnfWindow.Find("Attr/Attr" + (i + 1)).GetComponent<UISprite>().spriteName = "attr_" + CGameProxy.Instance.TeamList[i].AttributeType;
                m_trnfWindow.Find("Attr/Attr" + (i + 1)).gameObject.SetActive(true);
                // The bonus looks only at the other two slots. A member with the same attribute
                // adds 5, and a member whose attribute equals (own + 4) % 5 adds 10. For example,
                // slot 0 has attribute 2, slot 1 has 2 and slot 2 has 1: (2+4)%5 = 1, so the total
                // is 5 + 10 = 15.
                int per = 0;
                for (int j = 0; j < 2; j++)
                {
                    // For i = 2 the loop visits (2+1)%3 = 0 and then (2+2)%3 = 1, so both other
                    // slots are always covered.
                    int no = (i + (j + 1)) % 3;
                    if (CGameProxy.Instance.TeamList[no] != null)
                    {
                        if (CGameProxy.Instance.TeamList[i].AttributeType == CGameProxy.Instance.TeamList[no].AttributeType)
                        {
                            per += 5;
                        }
                        else if ((CGameProxy.Instance.TeamList[i].AttributeType + 4) % 5 == CGameProxy.Instance.TeamList[no].AttributeType)
                        {
                            per += 10;
                        }
                    }
                }
                // AttributeColor is used as the format string, and its {0} receives text such as
                // "15%".
                m_trnfWindow.Find("Per/Per" + (i + 1)).GetComponent<UILabel>().text = string.Format(CGameProxy.Instance.TeamList[i].AttributeColor, per + "%");
                m_trnfWindow.Find("Per/Per" + (i + 1)).gameObject.SetActive(true);
            }
            else
            {
                // A level of 0 tells DisplayTeamMember to blank the name and level labels.
                DisplayTeamMember(i, 0, string.Empty, 0, 0);

                
                m_trnfWindow.Find("Per/Per" + (i + 1)).gameObject.SetActive(false);
                m_trnfWindow.Find("Attr/Attr" + (i + 1)).gameObject.SetActive(false);
            }
        }

        //属性
        m_trnfWindow.Find("Attr").gameObject.SetActive(true);
        // After the loop, both the Attr group and the Per group are shown again, and their alpha
        // tweens restart over two seconds. The value is set before ResetToBeginning and
        // PlayForward.
        TweenAlpha attr = m_trnfWindow.Find("Attr").GetComponent<TweenAlpha>();
        attr.duration = 2f;
        attr.value = 1f;
        attr.ResetToBeginning();
        attr.PlayForward();
        attr.enabled = true;

        m_trnfWindow.Find("Per").gameObject.SetActive(true);
        TweenAlpha per1 = m_trnfWindow.Find("Per").GetComponent<TweenAlpha>();
        per1.duration = 2f;
        per1.value = 0f;
        per1.ResetToBeginning();
        per1.PlayForward();
        per1.enabled = true;
    }

    /// <summary>
    /// The grid is re-sorted by experience or by grade, depending on the ToggleExpr toggle. The
    /// hero list is rebuilt only when the hero count differs from m_prevHeroCount. The count label
    /// always shows the current count against MaxSlot.
    /// </summary>
    private void UpdateTeam()
    {
        RefreshTeamInfo();

        if (m_trnfRoot.Find("PanelWindow/ToggleExpr").GetComponent<UIToggle>().value)
        {
            SortByExperience(m_grid);
        }
        else
        {
            SortByGrade(m_grid);
        }

		if(m_prevHeroCount!=CGameProxy.Instance.HeroList.Count)
		{
			SetHeroList();
		}
		
        m_trnfWindow.Find("Count/Label").GetComponent<UILabel>().text = string.Format("ヒーロー {0}/{1}", CGameProxy.Instance.HeroList.Count, CGameProxy.Instance.MaxSlot);
    }
	
	// ヒーロー表示
    public void DisplayHero(Transform trnfCharc, CHeroVO heroVO)
    {
        // Every layer is placed relative to the parent sprite's depth: picture +1, level +2, badge
        // +3, frame +19 and stars +20 and up. This keeps the stars drawn above the frame.
        int depth = trnfCharc.parent.GetComponent<UISprite>().depth;

        trnfCharc.parent.Find("Frame").GetComponent<UISprite>().spriteName = "team_slot_fram_" + heroVO.AttributeType;

        UISprite pic = trnfCharc.GetComponent<UISprite>();
        // The atlas is chosen by the first three characters of ImageName, so ImageName needs at
        // least three characters or Substring throws.
        pic.atlas = (m_bundleUIChar.Load("UICharacter" + heroVO.ImageName.Substring(0, 3), typeof(UIAtlas)) as UIAtlas);
        pic.spriteName = heroVO.ImageName;
        pic.depth = depth + 1;

        trnfCharc.Find("New").gameObject.SetActive(heroVO.IsNew);

        //レベル
        trnfCharc.Find("Lv").gameObject.SetActive(true);
        UILabel lvl = trnfCharc.Find("Lv").GetComponent<UILabel>();
        lvl.text = "Lv" + heroVO.Level;
        lvl.depth = depth + 2;

        //表示順が狂うから子供なのにデフォりやがれください・・・
        Transform num1 = trnfCharc.Find("Num1");
        Transform num2 = trnfCharc.Find("Num2");
        // Both number markers start hidden, and only Num1 is brought back, as the badge.
        num1.gameObject.SetActive(false);
        num2.gameObject.SetActive(false);
        bool bIsParty = false;
        // This checks every one of the three teams, not only the active one.
        for (int j = 0; j < 3; j++)
        {
            if (IsParty(j, heroVO.HeroNo))
            {
                bIsParty = true;
                break;
            }
        }
        // The badge appears when the hero is in any team, in any PvP deck, in the guild battle
        // deck or in the team battle deck.
        if (bIsParty || IsPvpDeck(heroVO.HeroNo) || IsGuildBtlDeck(heroVO.HeroNo) || IsTeamBtlDeck(heroVO.HeroNo))
        {
            num1.gameObject.SetActive(true);
            num1.GetComponent<UISprite>().spriteName = "team_adventure";
            num1.GetComponent<UISprite>().depth = depth + 3;
        }
        //星
        for (int j = 0; j < 7; j++)
        {
            // Stars S1 to S7: up to MaxEnchant are shown, and those below Enchant are filled. With
            // MaxEnchant 5 and Enchant 3, S1 to S3 are full, S4 and S5 are empty, and S6 and S7
            // are hidden.
            Transform star = trnfCharc.Find("S" + (j + 1));
            if (j < heroVO.MaxEnchant)
            {
                star.gameObject.SetActive(true);

                UISprite spr = star.GetComponent<UISprite>();
                spr.depth = depth + 20 + j;
                if (j < heroVO.Enchant)
                {
                    spr.spriteName = "ico_star";
                }
                else
                {
                    spr.spriteName = "ico_star_bg";
                }
            }
            else
            {
                star.gameObject.SetActive(false);
            }
        }

        // The frame is set at depth+19 last, so it stays under the stars at depth+20 and up.
        trnfCharc.parent.Find("Frame").GetComponent<UISprite>().depth = depth + 19;
    }

    /// <summary>
    /// Fills one party slot panel. It hides the button and all seven stars, then shifts the anchor
    /// of the first star by (nMaxEnch - 1) * -0.29. For nMaxEnch 5 that gives -1.16, and an empty
    /// slot with 0 gives +0.29.
    /// </summary>
    private void DisplayTeamMember(int nIdx, int nLvl, string sHeroNm, int nEnch, int nMaxEnch)
    {
        Transform chra = m_trnfWindow.Find("Charc" + (nIdx + 1));
        chra.Find("Button").gameObject.SetActive(false);
        for (int i = 0; i < 7; i++)
        {
            Transform star = chra.Find("S" + (i + 1));
            star.gameObject.SetActive(false);

            if (i == 0)
            {
                UIAnchor ancr = star.GetComponent<UIAnchor>();
                ancr.relativeOffset.x = (nMaxEnch - 1) * -0.29f;
            }
        }
        // A level of 0 or less is treated as an empty slot, so no fade tween runs and no stars are
        // shown.
        if (nLvl > 0)
        {
            TweenAlpha tw = chra.GetComponent<TweenAlpha>();
            tw.ResetToBeginning();
            tw.enabled = true;

            //詳細
            chra.Find("Lvl").GetComponent<UILabel>().text = "Lv" + nLvl;
            chra.Find("Nm").GetComponent<UILabel>().text = sHeroNm;

            //星表示
            for (int j = 0; j < nMaxEnch; j++)
            {
                Transform star = chra.Find("S" + (j + 1));
                star.gameObject.SetActive(true);

                UISprite spr = star.GetComponent<UISprite>();
                if (j < nEnch)
                {
                    spr.spriteName = "ico_star";
                }
                else
                {
                    spr.spriteName = "ico_star_bg";
                }
            }
        }
        else
        {
            chra.Find("Lvl").GetComponent<UILabel>().text = string.Empty;
            chra.Find("Nm").GetComponent<UILabel>().text = string.Empty;
        }
    }

    public bool IsParty(int nTeamNo, int nHeroNo)
    {
        // GetTeamList must return at least three entries, because indexes 0 to 2 are read. Null
        // entries are skipped.
        CHeroVO[] hero = CGameProxy.Instance.GetTeamList(nTeamNo);
        for (int i = 0; i < 3; i++)
        {
            if (hero[i] != null && hero[i].HeroNo == nHeroNo)
            {
                //同じヒーローが存在する
                return true;
            }
        }
        return false;
    }

    public bool IsPvpDeck(int nHeroNo)
    {
        bool bRet = false;
        // Scans every PvP deck. The break leaves the inner loop, and the bRet check leaves the
        // outer loop on the first match.
        for (int i = 0; i < CGameProxy.Instance.PvpDeckList.Length; i++)
        {
            for (int j = 0; j < CGameProxy.Instance.PvpDeckList[i].Length; j++)
            {
                if (CGameProxy.Instance.PvpDeckList[i][j] != null)
                {
                    if (CGameProxy.Instance.PvpDeckList[i][j].HeroNo == nHeroNo)
                    {
                        bRet = true;
                        break;
                    }
                }
            }
            if (bRet) break;
        }

        return bRet;
    }
    public bool IsGuildBtlDeck(int nHeroNo)
    {
        bool bRet = false;
        // Linear scan of the guild battle deck that skips null slots and stops at the first match.
        for (int i = 0; i < CGameProxy.Instance.GuildBattleDeck.Length; i++)
        {
            if (CGameProxy.Instance.GuildBattleDeck[i] != null)
            {
                if (CGameProxy.Instance.GuildBattleDeck[i].HeroNo == nHeroNo)
                {
                    bRet = true;
                    break;
                }
            }
        }

        return bRet;
    }
    public bool IsTeamBtlDeck(int nHeroNo)
    {
        bool bRet = false;
        // Linear scan of TPVPDeckList that skips null slots and stops at the first match.
        for (int i = 0; i < CGameProxy.Instance.TPVPDeckList.Length; i++)
        {
            if (CGameProxy.Instance.TPVPDeckList[i] != null)
            {
                if (CGameProxy.Instance.TPVPDeckList[i].HeroNo == nHeroNo)
                {
                    bRet = true;
                    break;
                }
            }
        }

        return bRet;
    }

    //次のチームへ
    public void ChangeTeamRight()
    {
        int activeTeam = CGameProxy.Instance.ActiveTeam;
        activeTeam++;
        // Teams wrap from 2 back to 0.
        if (activeTeam > 2)
        {
            activeTeam = 0;
        }
        CGameProxy.Instance.UpdActiveTeam(activeTeam);

        // Attr and Per are hidden and their tweens stopped before RefreshAll runs for the new
        // team.
        TweenAlpha attr = m_trnfWindow.Find("Attr").GetComponent<TweenAlpha>();
        attr.enabled = false;
        m_trnfWindow.Find("Attr").gameObject.SetActive(false);

        TweenAlpha per1 = m_trnfWindow.Find("Per").GetComponent<TweenAlpha>();
        per1.enabled = false;
        m_trnfWindow.Find("Per").gameObject.SetActive(false);

        RefreshAll();
    }

    //前のチームへ
    public void ChangeTeamLeft()
    {
        int activeTeam = CGameProxy.Instance.ActiveTeam;
        activeTeam--;
        // Teams wrap from 0 back to 2.
        if (activeTeam < 0)
        {
            activeTeam = 2;
        }
        CGameProxy.Instance.UpdActiveTeam(activeTeam);

        TweenAlpha attr = m_trnfWindow.Find("Attr").GetComponent<TweenAlpha>();
        attr.enabled = false;
        m_trnfWindow.Find("Attr").gameObject.SetActive(false);

        TweenAlpha per1 = m_trnfWindow.Find("Per").GetComponent<TweenAlpha>();
        per1.enabled = false;
        m_trnfWindow.Find("Per").gameObject.SetActive(false);

        RefreshAll();
    }

    public void GoBack()
    {
        // m_nScene is set to 99 before the asynchronous load of PreviousSceneName starts.
        m_nScene = 99;
        CGameProxy.Instance.ExeLoadLevelAsync(CGameProxy.Instance.PreviousSceneName);
    }
    // ヒーロー強化
    public void OpenEnchant()
    {
        OpenEnchantHero(false);
    }

    /// <summary>
    /// The character camera is turned off first, so it stays off on the tutorial and already-maxed
    /// paths too. CloseEnchant turns it back on.
    /// </summary>
    public void OpenEnchantHero(bool bTuto)
    {
        GameObject.Find("Charc Camera").camera.enabled = false;

        //チュートリアルフラグ
        if (!bTuto && CGameProxy.Instance.Missions[1] == "N")
        {
            // While Missions[1] is "N" and the call is not the tutorial itself, the tutorial opens
            // from its introduction step instead of the panel.
            m_nDv = 0;
            CGameProxy.Instance.TutoEnchStep = CTutorialStatic.TutoEnchStep.INTRODUCE_TUTORIAL;
            OpenTutorial();
            return;
        }

        if (m_heroVO.MaxEnchant == m_heroVO.Enchant)
        {
            // This path sets m_bRecvyCam and shows an alert. The camera stays disabled and no
            // panel opens.
            m_bRecvyCam = true;
            Alert("最大強化済みです。");
            return;
        }
        //要素消し
        m_nScene = 2;
        // m_nScene 2 marks the enchant panel as open, and the gold cost starts again from 0.
        m_nEnchGold = 0;
        Transform trnf = m_trnfRoot.Find("PanelEnch");
        trnf.gameObject.SetActive(true);

        Transform mat = trnf.Find("PanelBg/HeroBg/EnchItem");
        // The material slot goes back to its Empty look, and the selected item index is reset.
        mat.Find("Empty").gameObject.SetActive(true);
        mat.Find("SelItem").gameObject.SetActive(false);
        m_nSelEnchItem = 0;

        //不透明に
        trnf.Find("PanelBg/HeroBg/EnchHero").GetComponent<UISprite>().depth = 10;
        //強化対象
        Transform charTrn = trnf.Find("PanelBg/HeroBg/EnchHero/Charc");
        charTrn.parent.Find("Frame").GetComponent<UISprite>().spriteName = "team_slot_fram_" + m_heroVO.AttributeType;

        UISprite pic = charTrn.GetComponent<UISprite>();
        pic.atlas = (m_bundleUIChar.Load("UICharacter" + m_heroVO.ImageName.Substring(0, 3), typeof(UIAtlas)) as UIAtlas);
        pic.spriteName = m_heroVO.ImageName;
        //レベル
        charTrn.Find("Lv").GetComponent<UILabel>().text = "Lv" + m_heroVO.Level;
        //星
        for (int i = 0; i < 7; i++)
        {
            Transform star = charTrn.Find("S" + (i + 1));
            if (i < m_heroVO.MaxEnchant)
            {
                star.gameObject.SetActive(true);

                UISprite spr = star.GetComponent<UISprite>();
                if (i < m_heroVO.Enchant)
                {
                    spr.spriteName = "ico_star";
                }
                else
                {
                    spr.spriteName = "ico_star_bg";
                }
            }
            else
            {
                star.gameObject.SetActive(false);
            }
        }

        trnf.Find("ToggleExpr").GetComponent<UIToggle>().value = true;
        //強化素材一覧
        if (m_trnfEnchGrid.childCount != 0)
            m_enchGrid.ClearItem(false);

        // Fills nArrExceptHeroNo. Heroes whose numbers are in it are left out of the material
        // list. Index i is the hero's position in HeroList.
        SetArrayExceptHeroNo(m_trnEnchPanelView);
        for (int i = 0; i < CGameProxy.Instance.HeroList.Count; i++)
        {
            CHeroVO hThis = CGameProxy.Instance.HeroList[i];
            if (Array.IndexOf(nArrExceptHeroNo, hThis.HeroNo) > -1)
            {
                continue;
            }
            TeamCellData d = new TeamCellData();
            d.Index = i;
            d.heroVO = hThis;
            // Clicking a cell calls ConfirmEnchHeroMat by name.
            d.sEventClickMethod = new EventDelegate(this, "ConfirmEnchHeroMat");
            m_enchGrid.AddItem(d, false);
        }
        m_enchGrid.UpdateAllCellData();

        //星設定
        Transform hero = m_trnfRoot.Find("PanelEnch/PanelBg/HeroBg");
        Transform ench = hero.Find("Ench");
        // This row lights stars up to and including Enchant, one more than the hero has, to
        // preview the next star. With MaxEnchant 5 and Enchant 2, S1 to S3 are lit, and S3 is kept
        // in m_uiSprtEnchStar.
        for (int i = 0; i < 7; i++)
        {
            Transform star = ench.Find("S" + (i + 1));
            if (i < m_heroVO.MaxEnchant)
            {
                star.gameObject.SetActive(true);

                UISprite spr = star.GetComponent<UISprite>();
                if (i == m_heroVO.Enchant)
                {
                    m_uiSprtEnchStar = spr;
                }

                if (i <= m_heroVO.Enchant)
                {
                    spr.spriteName = "ico_star";
                }
                else
                {
                    spr.spriteName = "ico_star_bg";
                }
            }
            else
            {
                star.gameObject.SetActive(false);
            }
        }
        //成功率
        m_uiLblSucPer.text = "0%";
        m_uiLblBnsPer.text = string.Format("(ボーナス+{0}%)", m_heroVO.EnchantPoint);
    }

    //ヒーロー素材クリック
    public void ConfirmEnchHeroMat()
    {
        // The clicked object's name is split on ':'. Field 2 is the hero number, and field 0 is
        // later used as the grid cell index, so the name needs at least three fields.
        m_sSelEnchNm = UIEventTrigger.current.name;
        m_nSelEnchHeroNo = int.Parse(m_sSelEnchNm.Split(':')[2]);
        CHeroVO hero = CGameProxy.Instance.GetHeroByHeroNo(m_nSelEnchHeroNo);
        if (CGameProxy.Instance.HeroList.Count <= 3)
        {
            Alert("素材ヒーローを除いた3体以上が\n残っている必要があります。");
            return;
        }
        // At least three heroes must remain after removing the chosen materials and this one. With
        // 5 heroes and 1 already chosen, 5 - 2 = 3 is allowed. With 4 heroes, 4 - 2 = 2 is
        // refused.
        if (CGameProxy.Instance.HeroList.Count - (m_enchCellDataList.Count + 1) < 3)
        {
            Alert("素材ヒーローを除いた3体以上が\n残っている必要があります。");
            return;
        }

        bool bIsParty = false;
        for (int i = 0; i < 3; i++)
        {
            if (IsParty(i, hero.HeroNo))
            {
                bIsParty = true;
                break;
            }
        }
        if (IsPvpDeck(hero.HeroNo) || IsGuildBtlDeck(hero.HeroNo) || IsTeamBtlDeck(hero.HeroNo))
        {
            bIsParty = true;
        }

        // A hero in any team or deck needs confirmation. The shared alert switches from its single
        // button to No/Yes, and m_nScene becomes 13.
        if (bIsParty)
        {
            Transform trnfRoot = GameObject.Find("UI Root").transform;
            Transform trnAlert = trnfRoot.Find("PanelAlert/Bg/Sprite");

            UILabel lbl = trnAlert.Find("Label").GetComponent<UILabel>();
            lbl.text = "編成中のヒーローです。\n\n素材として使用しますか？";

            //ボタン設定
            trnAlert.Find("Button230").gameObject.SetActive(false);
            trnAlert.Find("ButtonNo").gameObject.SetActive(true);
            UIButton btn = trnAlert.Find("ButtonNo").GetComponent<UIButton>();
            EventDelegate.Add(btn.onClick, new EventDelegate.Callback(CloseConfirmEnchHeroMat));
            trnAlert.Find("ButtonYes").gameObject.SetActive(true);
            btn = trnAlert.Find("ButtonYes").GetComponent<UIButton>();
            EventDelegate.Add(btn.onClick, new EventDelegate.Callback(OnEnchMatClickHandler));

            trnAlert.parent.parent.gameObject.SetActive(true);
            m_nScene = 13;
        }
        else
        {
            OnEnchMatClickHandler();
        }

    }

    /// <summary>
    /// Undoes the alert setup from ConfirmEnchHeroMat: the single button comes back, No/Yes are
    /// hidden, both callbacks are removed and m_nScene returns to 2. OnEnchMatClickHandler calls it
    /// first as well, so the Yes path cleans up the same way.
    /// </summary>
    public void CloseConfirmEnchHeroMat()
    {
        Transform trnfRoot = GameObject.Find("UI Root").transform;
        Transform trnAlert = trnfRoot.Find("PanelAlert/Bg/Sprite");

        //ボタン設定
        trnAlert.Find("Button230").gameObject.SetActive(true);
        trnAlert.Find("ButtonNo").gameObject.SetActive(false);
        trnAlert.Find("ButtonYes").gameObject.SetActive(false);
        trnAlert.parent.parent.gameObject.SetActive(false);
        UIButton btn = trnAlert.Find("ButtonNo").GetComponent<UIButton>();
        EventDelegate.Remove(btn.onClick, new EventDelegate.Callback(CloseConfirmEnchHeroMat));
        btn = trnAlert.Find("ButtonYes").GetComponent<UIButton>();
        EventDelegate.Remove(btn.onClick, new EventDelegate.Callback(OnEnchMatClickHandler));

        m_nScene = 2;
    }

    //ヒーローの強化素材をクリックで解除
    private void OnEnchDelMatClickHandler()
    {
        // The clicked object's name is an index into m_enchCellDataList. An index past the end is
        // ignored. Otherwise the cell goes back to the grid and leaves the list.
        int nIdx = int.Parse(UIEventTrigger.current.name);

        if (m_enchCellDataList.Count < nIdx + 1)
            return;

        m_enchGrid.AddItem(m_enchCellDataList[nIdx], true);
        m_enchCellDataList.RemoveAt(nIdx);

        UpdateEnchant(false);
    }

    private void OnEnchMatClickHandler()
    {
        CloseConfirmEnchHeroMat();

        // Reads the name that ConfirmEnchHeroMat stored, so it must run after that method.
        string[] arrSelEnch = m_sSelEnchNm.Split(':');
        int nMat = int.Parse(arrSelEnch[2]);

        IReuseCellData data = m_enchGrid.GetCellData(int.Parse(arrSelEnch[0]));
        // Only one material is kept: a cell that is already chosen is handed back to the grid
        // before the new one takes its place.
        if (m_enchCellDataList.Count == 1)
        {
            m_enchGrid.AddItem(m_enchCellDataList[0], true);
            m_enchCellDataList.RemoveAt(0);
        }
        m_enchCellDataList.Add(data);
        // The cell is added to the chosen list before it is taken out of the grid, so it is held
        // in at least one of them at every step.
        m_enchGrid.RemoveItem(data,true);

        //ヒーロー選んだ
        UpdateEnchant(false);
    }

    // ヒーロー強化を閉じる
    public void CloseEnchant()
    {
        // Refreshes nArrExceptHeroNo, hides the panel and turns the camera back on. Every chosen
        // material is returned to the grid before the list is cleared.
        SetArrayExceptHeroNo(m_trnEnchPanelView);

        Transform trnf = m_trnfRoot.Find("PanelEnch");
        trnf.gameObject.SetActive(false);
        GameObject.Find("Charc Camera").camera.enabled = true;

		foreach(TeamCellData data in m_enchCellDataList)
		{
			m_enchGrid.AddItem(data,false);
		}
		m_enchCellDataList.Clear();
		
        // This loop runs only for i = 0, so it clears the first child of H1 alone.
        for (int i = 0; i < 1; i++) 
        {
            Transform parT = trnf.Find("PanelBg/HeroBg/H" + (i + 1));
            if (parT.childCount > 0) Destroy(parT.GetChild(0).gameObject);
        }

        // Refreshes the popup for the enchanted hero, drops the preview star and sets m_nScene
        // back to 1.
        UpdateHero();
        m_uiSprtEnchStar = null;

        m_nScene = 1;
    }
    //ヒーロー情報更新
    private void UpdateHero()
    {
        // Redraws the hero popup from m_heroVO. The name uses the colour tag [E59909]...[-] around
        // the level, and the skill icon and stars are set the same way as in the grid.
        GameObject.Find("Charc Camera").transform.Find("Effect").gameObject.SetActive(true);

        Transform trnf = m_trnfPopup.parent.Find("Bg/Hero");

        trnf.Find("Nm").GetComponent<UILabel>().text = " [E59909]Lv" + m_heroVO.Level + "[-] " + m_heroVO.HeroName;

        //アクティブスキルアイコン
        UISprite spr = m_trnfPopup.parent.Find("Bg/Frame/Active/Sprite").GetComponent<UISprite>();
        spr.spriteName = "active" + m_heroVO.ActiveItemCode;
        for (int i = 0; i < 7; i++)
        {
            Transform trn = trnf.Find("S" + (i + 1));
            if (i < m_heroVO.MaxEnchant)
            {
                trn.gameObject.SetActive(true);

                UISprite spr_ = trn.GetComponent<UISprite>();
                if (i < m_heroVO.Enchant)
                {
                    spr_.spriteName = "ico_star";
                }
                else
                {
                    spr_.spriteName = "ico_star_bg";
                }
            }
            else
            {
                trn.gameObject.SetActive(false);
            }
        }
        //装備初期化
        m_trnfPopup.parent.Find("Bg/Frame/Eqmt1/Tooltip").gameObject.SetActive(false);
        m_trnfPopup.parent.Find("Bg/Frame/Eqmt2/Tooltip").gameObject.SetActive(false);
        m_trnfPopup.parent.Find("Bg/Frame/Eqmt3/Tooltip").gameObject.SetActive(false);

        // A null piece of equipment shows its empty slot sprite. Normal gear uses the ap, dp or hp
        // prefix followed by EquipmentCode, and other legend codes add "ld" to that prefix.
        if (m_heroVO.EquipmentAp == null)
        {
            m_trnfPopup.parent.Find("Bg/Frame/Eqmt1/Sprite").GetComponent<UISprite>().spriteName = "sword_slot";
        }
        else
        {
            if (m_heroVO.EquipmentAp.LegendCode == CLegendChkStatic.LEGEN_EQUIPMENT_CODE_NOMAL)
            {
                m_trnfPopup.parent.Find("Bg/Frame/Eqmt1/Sprite").GetComponent<UISprite>().spriteName = "ap" + m_heroVO.EquipmentAp.EquipmentCode;
            }
            else
            {
                m_trnfPopup.parent.Find("Bg/Frame/Eqmt1/Sprite").GetComponent<UISprite>().spriteName = "apld" + m_heroVO.EquipmentAp.EquipmentCode;
            }
        }
        if (m_heroVO.EquipmentDp == null)
        {
            m_trnfPopup.parent.Find("Bg/Frame/Eqmt2/Sprite").GetComponent<UISprite>().spriteName = "shield_slot";
        }
        else
        {
            if (m_heroVO.EquipmentDp.LegendCode == CLegendChkStatic.LEGEN_EQUIPMENT_CODE_NOMAL)
            {
                m_trnfPopup.parent.Find("Bg/Frame/Eqmt2/Sprite").GetComponent<UISprite>().spriteName = "dp" + m_heroVO.EquipmentDp.EquipmentCode;
            }
            else
            {
                m_trnfPopup.parent.Find("Bg/Frame/Eqmt2/Sprite").GetComponent<UISprite>().spriteName = "dpld" + m_heroVO.EquipmentDp.EquipmentCode;
            }
        }
        if (m_heroVO.EquipmentHp == null)
        {
            m_trnfPopup.parent.Find("Bg/Frame/Eqmt3/Sprite").GetComponent<UISprite>().spriteName = "armor_slot";
        }
        else
        {
            if (m_heroVO.EquipmentHp.LegendCode == CLegendChkStatic.LEGEN_EQUIPMENT_CODE_NOMAL)
            {
                m_trnfPopup.parent.Find("Bg/Frame/Eqmt3/Sprite").GetComponent<UISprite>().spriteName = "hp" + m_heroVO.EquipmentHp.EquipmentCode;
            }
            else
            {
                m_trnfPopup.parent.Find("Bg/Frame/Eqmt3/Sprite").GetComponent<UISprite>().spriteName = "hpld" + m_heroVO.EquipmentHp.EquipmentCode;
            }
        }

        UIButton btnEnch = m_trnfRoot.Find("PanelBg/Bg/ButtonEnch").GetComponent<UIButton>();
        UISprite sprEnch = btnEnch.transform.Find("Background").GetComponent<UISprite>();
        UILabel lbEnch = btnEnch.transform.Find("Label").GetComponent<UILabel>();
        // The enchant button is at full alpha while stars can still be gained, and dimmed to 0.498
        // once Enchant reaches MaxEnchant.
        if (m_heroVO.MaxEnchant > m_heroVO.Enchant)
        {
            lbEnch.color = sprEnch.color = btnEnch.defaultColor = new Color(1, 1, 1, 1);
        }
        else
        {
            lbEnch.color = sprEnch.color = btnEnch.defaultColor = new Color(1, 1, 1, 0.498f);
        }

        UIButton btnComp = m_trnfRoot.Find("PanelBg/Bg/ButtonComp").GetComponent<UIButton>();
        UISprite sprComp = btnComp.transform.Find("Background").GetComponent<UISprite>();
        UILabel lbComp = btnComp.transform.Find("Label").GetComponent<UILabel>();
        // The Comp button is bright only when the hero is fully enchanted, at or above MaxLevel,
        // and still below MAX_HERO_ENCH. For example, MaxEnchant 5, Enchant 5 and Level equal to
        // MaxLevel light it, provided MAX_HERO_ENCH is above 5.
        if (m_heroVO.MaxEnchant == m_heroVO.Enchant && m_heroVO.Level >= m_heroVO.MaxLevel && m_heroVO.MaxEnchant < CGameConstBasic.MAX_HERO_ENCH)
        {
            lbComp.color = sprComp.color = btnComp.defaultColor = new Color(1, 1, 1, 1);
        }
        else
        {
            lbComp.color = sprComp.color = btnComp.defaultColor = new Color(1, 1, 1, 0.498f);
        }
    }

}
