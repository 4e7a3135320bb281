/*
 * Drives the guild battle lobby and the shared UI of the guild main controller. It shows a hero's
 * three equipment slots, opens and closes the battle, reward and help panels, edits the guild
 * battle deck by slot through CGameProxy, and starts a battle once its checks pass. It also
 * provides the alert and yes/no confirm dialogs and a back-navigation switch keyed on m_nScene.
 * Each open or close method sets m_nScene, so the Escape key handled in Update closes whatever
 * panel is on top. The chat part opens the chat panel with a world or guild layout depending on
 * GuildCode, and connects or changes channels through ChatManager, showing PanelIndicator2 while
 * that happens.
 */
using UnityEngine;
using System.Collections;
using System;
using MobbloGameLib;

public partial class CGuildMainController : MonoBehaviour {

    /// <summary>
    /// Fills the attack (Eqmt1, EquipmentAp), defense (Eqmt2, EquipmentDp) and HP (Eqmt3,
    /// EquipmentHp) slots in the same way. An empty slot gets a placeholder sprite and name. A
    /// filled slot's sprite name is a prefix plus EquipmentCode, with "ld" added to the prefix when
    /// the item has a legend; for example, code 12 with a legend gives "apld12".
    /// </summary>
    void DisplayHeroEquipment(CHeroVO heroVO)
    {
        Transform trnfPanelHeroInfo = m_trnfGB.Find("PanelHeroInfo/Bg");

        // All four widgets are written in every branch, because the same panel is reused for each
        // hero. A label skipped here would keep the text of the previously shown hero.
        if (heroVO.EquipmentAp == null)
        {
            trnfPanelHeroInfo.Find("Eqmt1/Sprite").GetComponent<UISprite>().spriteName = "big_sword_slot";
            trnfPanelHeroInfo.Find("Eqmt1/EqmtNm").GetComponent<UILabel>().text = "装備無し";
            trnfPanelHeroInfo.Find("Eqmt1/EqmtVal").GetComponent<UILabel>().text = string.Empty;
            trnfPanelHeroInfo.Find("Eqmt1/LgdVal").GetComponent<UILabel>().text = string.Empty;
        }
        else
        {           
            trnfPanelHeroInfo.Find("Eqmt1/EqmtNm").GetComponent<UILabel>().text = heroVO.EquipmentAp.EquipmentName;
            trnfPanelHeroInfo.Find("Eqmt1/EqmtVal").GetComponent<UILabel>().text = "攻撃力+" + heroVO.EquipmentAp.EquipmentValue;
            // LegendCode 0 means the item has no legend, so the legend label is blanked and the
            // plain sprite prefix is used.
            if (heroVO.EquipmentAp.LegendCode == 0)
            {
                trnfPanelHeroInfo.Find("Eqmt1/Sprite").GetComponent<UISprite>().spriteName = "ap" + heroVO.EquipmentAp.EquipmentCode;
                trnfPanelHeroInfo.Find("Eqmt1/LgdVal").GetComponent<UILabel>().text = string.Empty;
            }
            else
            {
                trnfPanelHeroInfo.Find("Eqmt1/Sprite").GetComponent<UISprite>().spriteName = "apld" + heroVO.EquipmentAp.EquipmentCode;
                // LegendValue is shown as a percentage, so a value of 0.5 appears as "+50%" after
                // the legend name.
                trnfPanelHeroInfo.Find("Eqmt1/LgdVal").GetComponent<UILabel>().text = heroVO.EquipmentAp.LegendName + " +" + (heroVO.EquipmentAp.LegendValue * 100) + "%";
            }
        }

        // Same empty, plain or legend handling as the attack slot, using the defense sprite
        // prefixes.
        if (heroVO.EquipmentDp == null)
        {
            trnfPanelHeroInfo.Find("Eqmt2/Sprite").GetComponent<UISprite>().spriteName = "big_shield_slot";
            trnfPanelHeroInfo.Find("Eqmt2/EqmtNm").GetComponent<UILabel>().text = "装備無し";
            trnfPanelHeroInfo.Find("Eqmt2/EqmtVal").GetComponent<UILabel>().text = string.Empty;
            trnfPanelHeroInfo.Find("Eqmt2/LgdVal").GetComponent<UILabel>().text = string.Empty;
        }
        else
        {
            trnfPanelHeroInfo.Find("Eqmt2/EqmtNm").GetComponent<UILabel>().text = heroVO.EquipmentDp.EquipmentName;
            trnfPanelHeroInfo.Find("Eqmt2/EqmtVal").GetComponent<UILabel>().text = "防御力+" + heroVO.EquipmentDp.EquipmentValue;
            if (heroVO.EquipmentDp.LegendCode == 0)
            {
                trnfPanelHeroInfo.Find("Eqmt2/Sprite").GetComponent<UISprite>().spriteName = "dp" + heroVO.EquipmentDp.EquipmentCode;
                trnfPanelHeroInfo.Find("Eqmt2/LgdVal").GetComponent<UILabel>().text = string.Empty;
            }
            else
            {
                trnfPanelHeroInfo.Find("Eqmt2/Sprite").GetComponent<UISprite>().spriteName = "dpld" + heroVO.EquipmentDp.EquipmentCode;
                trnfPanelHeroInfo.Find("Eqmt2/LgdVal").GetComponent<UILabel>().text = heroVO.EquipmentDp.LegendName + " +" + (heroVO.EquipmentDp.LegendValue * 100) + "%";
            }
        }

        // Same handling again for the HP slot.
        if (heroVO.EquipmentHp == null)
        {
            trnfPanelHeroInfo.Find("Eqmt3/Sprite").GetComponent<UISprite>().spriteName = "big_armor_slot";
            trnfPanelHeroInfo.Find("Eqmt3/EqmtNm").GetComponent<UILabel>().text = "装備無し";
            trnfPanelHeroInfo.Find("Eqmt3/EqmtVal").GetComponent<UILabel>().text = string.Empty;
            trnfPanelHeroInfo.Find("Eqmt3/LgdVal").GetComponent<UILabel>().text = string.Empty;
        }
        else
        {
            trnfPanelHeroInfo.Find("Eqmt3/EqmtNm").GetComponent<UILabel>().text = heroVO.EquipmentHp.EquipmentName;
            trnfPanelHeroInfo.Find("Eqmt3/EqmtVal").GetComponent<UILabel>().text = "HP+" + heroVO.EquipmentHp.EquipmentValue;
            if (heroVO.EquipmentHp.LegendCode == 0)
            {
                trnfPanelHeroInfo.Find("Eqmt3/Sprite").GetComponent<UISprite>().spriteName = "hp" + heroVO.EquipmentHp.EquipmentCode;
                trnfPanelHeroInfo.Find("Eqmt3/LgdVal").GetComponent<UILabel>().text = string.Empty;
            }
            else
            {
                trnfPanelHeroInfo.Find("Eqmt3/Sprite").GetComponent<UISprite>().spriteName = "hpld" + heroVO.EquipmentHp.EquipmentCode;
                trnfPanelHeroInfo.Find("Eqmt3/LgdVal").GetComponent<UILabel>().text = heroVO.EquipmentHp.LegendName + " +" + (heroVO.EquipmentHp.LegendValue * 100) + "%";
            }
        }

    }
    #region - build list -
   
    /// <summary>
    /// Resets the lobby to its first tab, plays its opening tweens backwards, hides tabs 2–4 and
    /// the slot arrows, and closes battle select. It then hands the panel to StartClosePanel.
    /// </summary>
    public void CloseGuildBattle()
    {
        m_nScene = 0;

        Transform trnfSprite = m_trnfGB.Find("Bg/Sprite");
        // Selecting TabButton1 here means the lobby starts on its first tab the next time it
        // opens.
        trnfSprite.Find("TabButton1").GetComponent<UIToggle>().value = true;

        TweenScale tsf = m_trnfGB.GetComponent<TweenScale>();
        // Each tween is reversed and then re-enabled, so it actually runs backwards from its
        // current state.
        tsf.PlayReverse();
        tsf.enabled = true;
        TweenAlpha tal = m_trnfGB.GetComponent<TweenAlpha>();
        tal.PlayReverse();
        tal.enabled = true;

        trnfSprite.Find("TabSprite2").gameObject.SetActive(false);
        trnfSprite.Find("TabSprite3").gameObject.SetActive(false);
        trnfSprite.Find("TabSprite4").gameObject.SetActive(false);
        DisplayArrow(false);
        CloseBattleSelect();

        // The coroutine is started by its name as a string, so renaming StartClosePanel fails only
        // at runtime and not at compile time.
        StartCoroutine("StartClosePanel", m_trnfGB);
    }

    /// <summary>
    /// The panel is shown first and the reward list is then requested from the server proxy.
    /// </summary>
    public void OpenGuildReward()
    {
        m_trnfGB.Find("PanelGuildReward").gameObject.SetActive(true);
        CGameProxy.Instance.GetGuildBtlRewardList();
    }

    public void CloseGuildReward()
    {
        m_trnfGB.Find("PanelGuildReward").gameObject.SetActive(false);
    }


    public void OpenGuildMemReward()
    {
        m_trnfGB.Find("PanelGuildMemReward").gameObject.SetActive(true);
        CGameProxy.Instance.GetGuildBtlMemRewardList();
    }

    public void CloseGuildMemReward()
    {
        m_trnfGB.Find("PanelGuildMemReward").gameObject.SetActive(false);
    }

    /// <summary>
    /// The three arrows mark the team slots while the player is choosing where to place a hero.
    /// </summary>
    void DisplayArrow(bool bTrue)
    {
        m_trnfGB.Find("Bg/Sprite/Team/Arrow1").gameObject.SetActive(bTrue);
        m_trnfGB.Find("Bg/Sprite/Team/Arrow2").gameObject.SetActive(bTrue);
        m_trnfGB.Find("Bg/Sprite/Team/Arrow3").gameObject.SetActive(bTrue);
    }

    public void SelectDeckHeroHandler()
    {
        // The slot index comes from the last character of the clicked trigger's name minus one, so
        // "Slot2" gives index 1. Because only one character is read, only slots 1–9 can be
        // addressed.
        int nSlotNo = int.Parse(UIEventTrigger.current.name.Substring(UIEventTrigger.current.name.Length - 1)) - 1;
        OpenHeroInfo(CGameProxy.Instance.GuildBattleDeck[nSlotNo]);
    }

    /// <summary>
    /// First step of placing a hero: the info panel closes and the arrows invite a slot click,
    /// which AppGuildBtlHero then handles.
    /// </summary>
    public void AppHero()
    {
        CloseHeroInfo();
        DisplayArrow(true);
    }

    public void AppGuildBtlHero()
    {
        int nSlotNo = int.Parse(UIEventTrigger.current.name.Substring(UIEventTrigger.current.name.Length - 1)) - 1;

        DisplayArrow(false);
        // Sends the zero-based slot together with m_nSelectHeroNo, the hero chosen before the
        // arrows were shown.
        CGameProxy.Instance.UpdGuildBtlDeck(m_guildVO.GuildCode, nSlotNo, m_nSelectHeroNo);
    }

    public void RemoveGuildBtlHero()
    {
        int nSlotNo = int.Parse(UIEventTrigger.current.name.Substring(UIEventTrigger.current.name.Length - 1)) - 1;
        // The slot is remembered because the delete is confirmed later from the hero info panel,
        // and DelGuildBtlHero needs to know which slot to clear.
        m_nRemoveSlot = nSlotNo;
        OpenHeroInfo(CGameProxy.Instance.GuildBattleDeck[nSlotNo]);
    }

    public void DelGuildBtlHero()
    {
        CloseHeroInfo();
        CGameProxy.Instance.DelGuildBtlDeck(m_nRemoveSlot);
    }

    /// <summary>
    /// All three checks lead to the same alert and return. A battle scene loads only when deck
    /// slots 0–2 are filled, the time is outside the Sunday cut-off, and m_nPartCnt is positive.
    /// </summary>
    public void GoBattle()
    {
        for (int i = 0; i < 3; i++)
        {
            if (CGameProxy.Instance.GuildBattleDeck[i] == null)
            {
                Alert("挑戦条件があわないため\n挑戦することができません。\n\nギルドバトルロビー右上のヘルプで\n挑戦条件を確認してください。");
                return;
            }
        }

        // The cut-off uses the proxy's current time. Sunday 23:45 is blocked; Sunday 23:30 is
        // allowed because 30 is not greater than 30; Saturday 23:45 is allowed.
        if (CGameProxy.Instance.CurrentDateTime.ToString("HH") == "23")
        {
            if (CGameProxy.Instance.CurrentDateTime.DayOfWeek == System.DayOfWeek.Sunday)
            {
                if (CGameProxy.Instance.CurrentDateTime.Minute > 30)
                {
                    Alert("挑戦条件があわないため\n挑戦することができません。\n\nギルドバトルロビー右上のヘルプで\n挑戦条件を確認してください。");
                    return;
                }
            }
        }

       
        // A count of zero or less blocks the battle.
        if (m_nPartCnt <= 0)
        {
            Alert("挑戦条件があわないため\n挑戦することができません。\n\nギルドバトルロビー右上のヘルプで\n挑戦条件を確認してください。");
            return;
        }

        CGameProxy.Instance.ExeLoadLevelAsync("Gd_pvp_01");
    }

    /// <summary>
    /// The help atlas is loaded from m_bundleTuto on every call, before the panel is shown.
    /// </summary>
    public void OpenHelp()
    {
        Transform trnfPanelPopup = m_trnfRoot.Find("PanelHelp");

        UISprite uisprBg = trnfPanelPopup.Find("Bg/Scn").GetComponent<UISprite>();
        uisprBg.atlas = m_bundleTuto.Load("UIHelp02", typeof(UIAtlas)) as UIAtlas;
        uisprBg.spriteName = "h_guildpvp_bg1";
        trnfPanelPopup.gameObject.SetActive(true);
    }

    public void ClosePopup()
    {
        m_trnfRoot.Find("PanelHelp").gameObject.SetActive(false);
    }

    /// <summary>
    /// Scans every deck slot and skips empty ones. It returns true on the first match of nHeroNo
    /// and false for an empty deck.
    /// </summary>
    public bool IsGuildBtlDeck(int nHeroNo)
    {
        bool isGuildBtlDeck = false;
        for (int i = 0; i < CGameProxy.Instance.GuildBattleDeck.Length; i++)
        {
            if (CGameProxy.Instance.GuildBattleDeck[i] != null && CGameProxy.Instance.GuildBattleDeck[i].HeroNo == nHeroNo)
            {
                isGuildBtlDeck = true;
                break;
            }
        }

        return isGuildBtlDeck;
    }

    /// <summary>
    /// Same scan as IsGuildBtlDeck, run over the team PVP deck list instead.
    /// </summary>
    public bool IsTeamBtlDeck(int nHeroNo)
    {
        bool isTeamBtlDeck = false;
        for (int i = 0; i < CGameProxy.Instance.TPVPDeckList.Length; i++)
        {
            if (CGameProxy.Instance.TPVPDeckList[i] != null && CGameProxy.Instance.TPVPDeckList[i].HeroNo == nHeroNo)
            {
                isTeamBtlDeck = true;
                break;
            }
        }

        return isTeamBtlDeck;
    }

    #endregion

    #region - Global Function -

    /// <summary>
    /// Reuses the alert panel as a yes/no dialog. The current scene is saved and nSceneNo is
    /// installed, so Escape goes to the matching close handler. The callbacks are added to the
    /// buttons' onClick lists, so CloseConfirm must be given the same two delegates to detach them.
    /// Otherwise they would still fire on a later Yes or No click.
    /// </summary>
    public void OpenConfirm(string sMsg, int nSceneNo, EventDelegate.Callback yesDelegate, EventDelegate.Callback noDelegate)
    {
        m_nOldScene = m_nScene;
        m_nScene = nSceneNo;

        Transform trnfPanelAlert = m_trnfRoot.Find("PanelAlert/Bg/Sprite");
        UILabel uiLabel = trnfPanelAlert.Find("Label").GetComponent<UILabel>();
        uiLabel.text = sMsg;

        // Button230 is the single button the panel shows in alert mode. It is hidden here and
        // restored in CloseConfirm.
        trnfPanelAlert.Find("Button230").gameObject.SetActive(false);

        trnfPanelAlert.Find("ButtonNo").gameObject.SetActive(true);
        UIButton uibtnNo = trnfPanelAlert.Find("ButtonNo").GetComponent<UIButton>();
        EventDelegate.Add(uibtnNo.onClick, noDelegate);

        trnfPanelAlert.Find("ButtonYes").gameObject.SetActive(true);
        UIButton uibtnYes = trnfPanelAlert.Find("ButtonYes").GetComponent<UIButton>();
        EventDelegate.Add(uibtnYes.onClick, yesDelegate);

        trnfPanelAlert.parent.parent.gameObject.SetActive(true);
    }

    public void CloseConfirm(EventDelegate.Callback yesDelegate, EventDelegate.Callback noDelegate)
    {
        // Puts back the single-button layout, because Alert uses the same panel and does not touch
        // the Yes/No buttons.
        Transform trnfPanelAlert = GameObject.Find("UI Root").transform.Find("PanelAlert/Bg/Sprite");

        trnfPanelAlert.Find("Button230").gameObject.SetActive(true);

        trnfPanelAlert.Find("ButtonNo").gameObject.SetActive(false);
        trnfPanelAlert.Find("ButtonYes").gameObject.SetActive(false);

        trnfPanelAlert.parent.parent.gameObject.SetActive(false);

        UIButton uibtnNo = trnfPanelAlert.Find("ButtonNo").GetComponent<UIButton>();
        EventDelegate.Remove(uibtnNo.onClick, noDelegate);

        UIButton uibtnYes = trnfPanelAlert.Find("ButtonYes").GetComponent<UIButton>();
        EventDelegate.Remove(uibtnYes.onClick, yesDelegate);

        // Returns to the scene that was saved when the confirm opened.
        m_nScene = m_nOldScene;
    }

    /// <summary>
    /// Uses the URL's last '/' segment as the cache file name, so a URL ending in "/img/a.png" is
    /// cached as "a.png". The file is first read from temporaryCachePath. If that fails, it is
    /// downloaded there and read again.
    /// </summary>
    IEnumerator LoadImage(UITexture uiTexure, string sUrl)
    {
        string[] sArrImg = sUrl.Split(new char[] { '/' });

        WWW bmp = new WWW("file://" + Application.temporaryCachePath + "/" + sArrImg[sArrImg.Length - 1]);

        yield return bmp;

        if (bmp.error != null)
        {
            System.Net.WebClient webClient = new System.Net.WebClient();
            // DownloadFile runs synchronously, so the frame waits until the download finishes.
            webClient.DownloadFile(sUrl, Application.temporaryCachePath + "/" + sArrImg[sArrImg.Length - 1]);

            bmp = new WWW("file://" + Application.temporaryCachePath + "/" + sArrImg[sArrImg.Length - 1]);
            yield return bmp;
        }
        uiTexure.mainTexture = bmp.texture;
    }

    /// <summary>
    /// Escape triggers PrevScene. A mouse release is raycast into the 3D scene to open building
    /// info.
    /// </summary>
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            PrevScene();
        }

        // Raycasting only when no NGUI widget is hovered stops a click on the UI from also
        // selecting a building behind it.
        if (UICamera.hoveredObject == null)
        {
            if (Input.GetMouseButtonUp(0))
            {
                Ray _ray = Camera.main.ScreenPointToRay(Input.mousePosition);
                RaycastHit hit = new RaycastHit();
                if (Physics.Raycast(_ray, out hit, 300f))
                {
                    if (hit.collider.name.Substring(0, 3) == "Gd_")
                    {
                        // Collider names are expected in the form "Gd_<code>_…", so "Gd_5_x" opens
                        // building code 5. The second underscore token must be an integer.
                        int nBdCd = int.Parse(hit.collider.name.Split(new char[] { '_' })[1]);

                        OpenBuildingInfoByBdCd(nBdCd);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Maps m_nScene to the matching close action. Scenes 11 and 12 each stand for two panels, so
    /// the one that is actually active is checked. Values such as 99 (set by Alert and GoBack)
    /// match no case, so Escape does nothing then.
    /// </summary>
    public void PrevScene()
    {
        switch (m_nScene)
        {
            case 0: GoBack(); break;
            case 1: CloseSetting(); break;
            case 2: CloseEmblemPopup(); break;
            case 3: CloseWriteNoticePopup(); break;
            case 4: CloseModifyNoticePopup(); break;
            case 5: CloseDismissGuildConfirm(); break;
            case 6: CloseEjectGuildMemberConfirm(); break;
            case 7: CloseDelegateGuildMasterConfirm(); break;
            case 8: CloseWithdrawGuildMemberConfirm(); break;
            case 9: CloseApproveGuildMemberConfirm(); break;
            case 10: CloseRejectGuildMemberConfirm(); break;
            case 11:
                if (m_trnfRoot.Find("PanelChat").gameObject.activeSelf) CloseChat();
                else CloseAttendPopup();
                break;
            case 12:
                if (m_trnfRoot.Find("PanelChat/PanelChannel").gameObject.activeInHierarchy) CloseChannel();
                else CloseGuildBdList();
                break;
            case 13: CloseGuildNotice(); break;
            case 14: CloseBuildingInfo(); break;
            case 15: CloseGuildBattle(); break;
            case 16: CloseBattleSelect(); break;
            case 17: CloseShopPopup(); break;
            case 18: CloseHousingPopup(); break;
        }
    }

    /// <summary>
    /// Scene 99 disables Escape during the transition. For m_nGrd below 10 the previous scene is
    /// loaded; otherwise the player's guild info is requested.
    /// </summary>
    public void GoBack()
    {
        m_nScene = 99;

        if (m_nGrd < 10)
        {
            CGameProxy.Instance.ExeLoadLevelAsync(CGameProxy.Instance.PreviousSceneName);
        }
        else
        {
            string sChannelSceneName = CGameProxy.Instance.PreviousSceneName;

            CGameProxy.Instance.GetMyGuildInfo();
        }
    }

    /// <summary>
    /// Shows the text in the general message panel.
    /// </summary>
    void UpdateMessageHandler(string sCnts)
    {
        m_trnfRoot.Find("PanelMessage/Message/Label").GetComponent<UILabel>().text = sCnts;
        m_trnfRoot.Find("PanelMessage/Message").gameObject.SetActive(true);
    }

    /// <summary>
    /// Messages appear as a toast only while the chat panel is hidden. A notice stays 30 s before
    /// fading and sets m_bNowNotice, which holds back ordinary chat toasts (3 s) until ResetTweener
    /// clears it.
    /// </summary>
    public void UpdateChatMessageHandler(bool isNotice, string sChat)
    {
        Transform trnfPanelChat = m_trnfRoot.Find("PanelChat");
        if (!trnfPanelChat.gameObject.activeInHierarchy)
        {
            if (isNotice)
            {
                // The message is switched off before it is refilled, and the colour is reset to
                // white to restore full opacity after a previous fade.
                m_trnfRoot.Find("PanelChatMessage/Message").gameObject.SetActive(false);
                m_trnfRoot.Find("PanelChatMessage/Message").GetComponent<UISprite>().color = Color.white;
                m_trnfRoot.Find("PanelChatMessage/Message/Label").GetComponent<UILabel>().text = sChat;
                m_trnfRoot.Find("PanelChatMessage/Message").GetComponent<TweenAlpha>().delay = 30f;
                m_trnfRoot.Find("PanelChatMessage/Message").gameObject.SetActive(true);
                m_bNowNotice = true;
            }
            else if (!isNotice && !m_bNowNotice)
            {
                m_trnfRoot.Find("PanelChatMessage/Message").gameObject.SetActive(false);
                m_trnfRoot.Find("PanelChatMessage/Message").GetComponent<UISprite>().color = Color.white;
                m_trnfRoot.Find("PanelChatMessage/Message/Label").GetComponent<UILabel>().text = sChat;
                m_trnfRoot.Find("PanelChatMessage/Message").GetComponent<TweenAlpha>().delay = 3f;
                m_trnfRoot.Find("PanelChatMessage/Message").gameObject.SetActive(true);
            }
            
        }
    } 

    /// <summary>
    /// Reads UITweener.current, so it is meant to run as a tween's finish callback. It hides and
    /// rewinds that tween so its next activation plays again from the start. It also ends the
    /// notice lock.
    /// </summary>
    public void ResetTweener()
    {
        UITweener.current.gameObject.SetActive(false);
        UITweener.current.ResetToBeginning();
        UITweener.current.enabled = true;

        m_bNowNotice = false;
    }

    /// <summary>
    /// Saves the scene and sets 99, so Escape is ignored until CloseAlert restores the saved scene.
    /// </summary>
    public void Alert(string sMsg)
    {
        Transform trnfPanelAlert = m_trnfRoot.Find("PanelAlert");
        trnfPanelAlert.gameObject.SetActive(true);
        UILabel uiLabel = trnfPanelAlert.Find("Bg/Sprite/Label").GetComponent<UILabel>();
        uiLabel.text = sMsg;
        m_nOldScene = m_nScene;
        m_nScene = 99;
    }

    public void CloseAlert()
    {
        Transform trnfPanelAlert = m_trnfRoot.Find("PanelAlert");
        trnfPanelAlert.gameObject.SetActive(false);
        m_nScene = m_nOldScene;
    }

    #endregion

    #region - Chat -
    /// <summary>
    /// Sets scene 11 and stops the chat button's scale tween at full size. It then lays out the
    /// panel: without a guild (GuildCode 0) only the world window, channel button and world tab are
    /// shown; otherwise the guild window and tab are selected.
    /// </summary>
    public void OpenChat()
    {
        m_nScene = 11;

        Transform trnfPanelChat = m_trnfRoot.Find("PanelGuild/Chat");
        TweenScale tsf = trnfPanelChat.GetComponent<TweenScale>();
        tsf.enabled = false;
        trnfPanelChat.localScale = new Vector3(1f, 1f, 1f);

        ChatManager chatManager = ChatManager.instance;

        Transform trnfPanelChannel = m_trnfRoot.Find("PanelChat");
        trnfPanelChannel.gameObject.SetActive(true);

        m_trnfRoot.Find("PanelChatMessage/Message").gameObject.SetActive(false);

        if (CGameProxy.Instance.GuildCode == 0)
        {
            trnfPanelChannel.Find("Chat Window1").gameObject.SetActive(true);
            trnfPanelChannel.Find("Chat Window2").gameObject.SetActive(false);

            trnfPanelChannel.Find("ButtonChnl").gameObject.SetActive(true);
            
            trnfPanelChannel.Find("Chat Top/ChatGuild").gameObject.SetActive(false);

            trnfPanelChannel.Find("Chat Top/ChatWorld").GetComponent<UIToggle>().value = true;
        }
        else
        {
            trnfPanelChannel.Find("Chat Top/ChatGuild").gameObject.SetActive(true);

            trnfPanelChannel.Find("Chat Window1").gameObject.SetActive(false);
            trnfPanelChannel.Find("Chat Window2").gameObject.SetActive(true);
            
            trnfPanelChannel.Find("ButtonChnl").gameObject.SetActive(false);

            trnfPanelChannel.Find("Chat Top/ChatWorld").GetComponent<UIToggle>().value = false;

            trnfPanelChannel.Find("Chat Top/ChatGuild").GetComponent<UIToggle>().value = true;
        }

        // The label is set from the current world channel before the connection logic, which may
        // change it.
        UpdateChannelNameLabel(ChatManager.instance.worldChannel.worldChannelNo);

        chatManager.worldChannel.RefreshChatWindow();
        chatManager.guildChannel.RefreshChatWindow();
        // When connected, the guild channel is switched only if the real guild number is valid and
        // differs from the chat's, including when the chat's number is invalid. When disconnected,
        // ChatManager is initialised with the current world channel and guild. Either way
        // PanelIndicator2 is shown while the switch happens.
        if (chatManager.connected)
        {
            long currentChatGuildNo = chatManager.guildChannel.guildNo;
            long realGuildNo = CGameProxy.Instance.GuildCode;

            if (!GuildChatChannel.IsValidGuildNo(currentChatGuildNo)
                && GuildChatChannel.IsValidGuildNo(realGuildNo))
            {
                chatManager.guildChannel.Change(realGuildNo);

                m_trnfRoot.Find("PanelIndicator2").gameObject.SetActive(true);
            }
            else if (GuildChatChannel.IsValidGuildNo(currentChatGuildNo)
                && GuildChatChannel.IsValidGuildNo(realGuildNo)
                && currentChatGuildNo != realGuildNo)
            {
                chatManager.guildChannel.Change(realGuildNo);
                
                m_trnfRoot.Find("PanelIndicator2").gameObject.SetActive(true);
            }
        }
        else
        {
            int worldChannelNo = ChatManager.instance.worldChannel.worldChannelNo;
            long guildNo = CGameProxy.Instance.GuildCode;
            chatManager.Init(worldChannelNo, guildNo);

            UpdateChannelNameLabel(worldChannelNo);

            m_trnfRoot.Find("PanelIndicator2").gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Shows "Ch.N" only while the world tab is on and N is a valid world channel; otherwise the
    /// label stays empty.
    /// </summary>
    void UpdateChannelNameLabel(int nWorldChannelNo)
    {
        Transform trnfPanelChannel = m_trnfRoot.Find("PanelChat");
        UILabel uiLabel = trnfPanelChannel.Find("Chat Top/Label").GetComponent<UILabel>();
        uiLabel.text = string.Empty;
        if (trnfPanelChannel.Find("Chat Top/ChatWorld").GetComponent<UIToggle>().value
            && WorldChatChannel.IsValidWorldChannelNo(nWorldChannelNo))
        {
            uiLabel.text = string.Format("Ch.{0}", nWorldChannelNo);
        }
    }

    /// <summary>
    /// Reloads the proxy and re-shows chat. Players without a guild get the world-only layout,
    /// while guild members only get the guild tab unhidden and their current window is kept.
    /// </summary>
    void GetMyInfoFinishHandler()
    {
        Transform trnfPanelChat = m_trnfRoot.Find("PanelChat");
        CGameProxy.Instance.Reload();

        m_trnfRoot.Find("PanelChatMessage/Message").gameObject.SetActive(false);

        trnfPanelChat.gameObject.SetActive(true);
        if (CGameProxy.Instance.GuildCode == 0)
        {
            trnfPanelChat.Find("Chat Window1").gameObject.SetActive(true);
            trnfPanelChat.Find("Chat Window2").gameObject.SetActive(false);

            trnfPanelChat.Find("ButtonChnl").gameObject.SetActive(true);

            trnfPanelChat.Find("Chat Top/ChatGuild").gameObject.SetActive(false);

            trnfPanelChat.Find("Chat Top/ChatWorld").GetComponent<UIToggle>().value = true;
        }
        else
        {
            trnfPanelChat.Find("Chat Top/ChatGuild").gameObject.SetActive(true);
        }
    }

    public void CloseChat()
    {
        m_nScene = 0;
        m_trnfRoot.Find("PanelChat").gameObject.SetActive(false);
    }

    /// <summary>
    /// Any button other than "ChatWorld" is treated as the guild tab. The world label here is
    /// written without the validity check used in UpdateChannelNameLabel.
    /// </summary>
    public void SelectChatTabHandler()
    {
        Transform trnfPanelChannel = m_trnfRoot.Find("PanelChat");
        if (UIButton.current.name == "ChatWorld")
        {
            trnfPanelChannel.Find("Chat Window1").gameObject.SetActive(true);
            trnfPanelChannel.Find("Chat Window2").gameObject.SetActive(false);
            
            trnfPanelChannel.Find("ButtonChnl").gameObject.SetActive(true);

            trnfPanelChannel.Find("Chat Top/Label").GetComponent<UILabel>().text = string.Format("Ch.{0}", ChatManager.instance.worldChannel.worldChannelNo);
        }
        else
        {
            trnfPanelChannel.Find("Chat Window1").gameObject.SetActive(false);
            trnfPanelChannel.Find("Chat Window2").gameObject.SetActive(true);
            
            trnfPanelChannel.Find("ButtonChnl").gameObject.SetActive(false);

            trnfPanelChannel.Find("Chat Top/Label").GetComponent<UILabel>().text = string.Empty;
        }
    }

    /// <summary>
    /// Scene 12 makes Escape close this channel panel first, and CloseChannel returns to scene 11.
    /// </summary>
    public void OpenChannel()
    {
        m_nScene = 12;
        m_trnfRoot.Find("PanelChat/PanelChannel").gameObject.SetActive(true);
    }

    public void CloseChannel()
    {
        m_nScene = 11;
        m_trnfRoot.Find("PanelChat/PanelChannel").gameObject.SetActive(false);
    }

    /// <summary>
    /// A blank entry, an invalid number or the current channel closes the panel without any change.
    /// For example, if the player is on channel 3, entering "3" just closes it, while a valid "7"
    /// shows the indicator, sets "Ch.7" and moves to channel 7.
    /// </summary>
    public void ChangeChannel()
    {
        UIInput inputChannel = m_trnfRoot.Find("PanelChat/PanelChannel/Bg/Sprite/Input").GetComponent<UIInput>();
        if (inputChannel.value.Trim() == string.Empty)
        {
            CloseChannel();
            return;
        }

        int nTargetWorldChannelNo = int.Parse(inputChannel.value);
        
        if (!WorldChatChannel.IsValidWorldChannelNo(nTargetWorldChannelNo))
        {
            CloseChannel();
            return;
        }

        WorldChatChannel worldChannil = ChatManager.instance.worldChannel;
        if (nTargetWorldChannelNo == worldChannil.worldChannelNo)
        {
            CloseChannel();
            return;
        }

        
            m_trnfRoot.Find("PanelIndicator2").gameObject.SetActive(true);

            UpdateChannelNameLabel(nTargetWorldChannelNo);

            if (ChatManager.instance.connected)
            {
                worldChannil.Change(nTargetWorldChannelNo);
            }
            else
            {
                // When disconnected, the new world channel is applied through Init, keeping the
                // current guild channel number.
                ChatManager.instance.Init(nTargetWorldChannelNo, ChatManager.instance.guildChannel.guildNo);
            }

            CloseChannel();
        
    }

    /// <summary>
    /// Removing CloseAlarm before adding it keeps exactly one copy on the button, however many
    /// times the alarm is opened.
    /// </summary>
    public void OpenAlarm()
    {
        UIButton uibtnClose = m_trnfRoot.Find("PanelAlarm/Sprite/ButtonClose").GetComponent<UIButton>();
        EventDelegate.Remove(uibtnClose.onClick, CloseAlarm);
        EventDelegate.Add(uibtnClose.onClick, CloseAlarm);

        m_trnfRoot.Find("PanelAlarm").gameObject.SetActive(true);
        
    }

    public void CloseAlarm()
    {
        m_trnfRoot.Find("PanelAlarm").gameObject.SetActive(false);
       
    }
    #endregion
}
