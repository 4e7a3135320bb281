/*
 * Runs the guild settings screen and related popups: editing the guild's emblem and intro,
 * managing the notice list, confirming dismissal, browsing recommended or searched guilds, and
 * opening the member panel. Each action method validates input, shows the busy indicator
 * m_trnfIndc, and calls a CGameProxy.Instance request. A matching FinishHandler takes the result
 * code and list, updates m_guildVO, refreshes the UI and hides the indicator again. m_nScene
 * records which popup is open, m_nSelEmb and m_nSelEmb2 hold the committed and pending emblem, and
 * m_nIdx holds the notice a menu was opened for. List positions and guild codes are written into
 * item transform names and parsed back by the click handlers.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

//=====================
// 메인컨트롤러
//=====================
public partial class CGuildMainController : MonoBehaviour
{
    //---------------------------------------------------------
    // 설정창열기
    //---------------------------------------------------------
    public void OpenSetting()
    {
        // The settings panel opens only when m_nGrd is 0; any other value leaves the screen
        // unchanged.
        if (m_nGrd != 0)
            return;

        // Hides the emblem picker and notice tab first, so reopening always starts on the
        // guild-info view even if the panel was closed mid-popup.
        m_trnfPnlSetSprt.Find("EmblemPopup").gameObject.SetActive(false);
        m_trnfPnlSetSprt.Find("Notice").gameObject.SetActive(false);

        Transform trnPopup = m_trnfPnlSetSprt.Find("UpdGuild");

        // Fills the edit form from the current m_guildVO, so edits left unsaved in an earlier
        // session are discarded.
        trnPopup.Find("InputGNm/Label").GetComponent<UILabel>().text = m_guildVO.GuildName;
        trnPopup.Find("EmbBg/Emb").GetComponent<UISprite>().spriteName = "emb_" + m_guildVO.Emblem;
        trnPopup.Find("InputIntro").GetComponent<UIInput>().value = m_guildVO.Intro;
        trnPopup.gameObject.SetActive(true);
        
        m_trnfRoot.Find("PanelSetting").gameObject.SetActive(true);
        m_trnfPnlSetSprt.Find("Tab1").GetComponent<UIToggle>().value = true;

        // Seeds the committed emblem from the guild and clears the pending pick (-1 means nothing
        // tapped yet), as SelectEmblemHandler and SelectEmblem expect.
        m_nSelEmb = m_guildVO.Emblem;
        m_nSelEmb2 = -1;
        m_nScene = 1;

        // The tween targets are two levels above m_trnfPnlSetSprt. CloseSetting reverses the same
        // transform and StartClosePanel later deactivates it.
        @TweenScale twScl = m_trnfPnlSetSprt.parent.parent.GetComponent<TweenScale>();
        twScl.PlayForward();
        twScl.enabled = true;

        TweenAlpha twAlp = m_trnfPnlSetSprt.parent.parent.GetComponent<TweenAlpha>();
        twAlp.PlayForward();
        twAlp.enabled = true;

        // Rebuilds the notice list now so the Notice tab is current whenever the user switches to
        // it.
        RefreshNotice();
    }

    //---------------------------------------------------------
    // 설정창닫기
    //---------------------------------------------------------
    public void CloseSetting()
    {
        // Plays the open tweens backwards. The panel stays active until StartClosePanel runs, so
        // the fade-out can be seen.
        @TweenScale twScl = m_trnfPnlSetSprt.parent.parent.GetComponent<TweenScale>();
        twScl.PlayReverse();
        twScl.enabled = true;

        TweenAlpha twAlp = m_trnfPnlSetSprt.parent.parent.GetComponent<TweenAlpha>();
        twAlp.PlayReverse();
        twAlp.enabled = true;

        m_nScene = 0;

        // Started by method name, so the string form of StartCoroutine passes the panel transform
        // as its single argument.
        StartCoroutine("StartClosePanel", m_trnfPnlSetSprt.parent.parent);
    }

    //---------------------------------------------------------
    // 창 닫기 코루틴
    //---------------------------------------------------------
    private IEnumerator StartClosePanel(Transform trnfPnl)
    {
        // Waits half a second for the reverse tweens to finish before the panel is hidden.
        yield return (new WaitForSeconds(0.5f));

        // Only the TweenScale is disabled here; then the whole panel object is deactivated.
        @TweenScale twScale = trnfPnl.GetComponent<TweenScale>();
        twScale.enabled = false;
        trnfPnl.gameObject.SetActive(false);
    }

    //---------------------------------------------------------
    // 엠블렘선택 팝업 열기
    //---------------------------------------------------------
    public void OpenEmblemPopup()
    {
        m_trnfPnlSetSprt.Find("UpdGuild").gameObject.SetActive(false);
        m_trnfPnlSetSprt.Find("EmblemPopup").gameObject.SetActive(true);

        // Scene code 2 marks the emblem picker as open. Any pending pick from an earlier visit is
        // dropped.
        m_nScene = 2;
        m_nSelEmb2 = -1;

        // The tabs are hidden while the picker covers the panel; CloseEmblemPopup shows them
        // again.
        m_trnfPnlSetSprt.Find("Tab1").gameObject.SetActive(false);
        m_trnfPnlSetSprt.Find("Tab2").gameObject.SetActive(false);

        Transform trnGrd = m_trnfPnlSetSprt.Find("EmblemPopup/Scroll View/Grid");
        UIGrid grd = trnGrd.GetComponent<UIGrid>();
        // An empty grid means the picker has never been opened, so the 40 items are built once;
        // later opens only move the check mark.
        int nChildCnt = trnGrd.childCount;

        // 없는경우
        if (nChildCnt == 0)
        {
            for (int i = 0; i < 40; i++)
            {
                Transform transItem = Instantiate(m_trnfEmbItemPrf, trnGrd.position, Quaternion.identity) as Transform;
                transItem.parent = trnGrd;
                transItem.localScale = new Vector3(1f, 1f, 1f);
                // Item names are zero-padded by "0#": emblem 7 becomes "EMB:07" and 40 becomes
                // "EMB:40". SelectEmblemHandler parses the part after ':' back to the number, and
                // the lookups below use the same format.
                transItem.name = "EMB:" + (i + 1).ToString("0#");

                // DisplayEmblem attaches the click handler. Because it runs only when an item is
                // created, each item gets exactly one handler.
                DisplayEmblem(transItem, (i + 1));

                // Marks only the currently committed emblem, so the picker opens showing the
                // guild's present choice.
                if (m_nSelEmb == (i + 1))
                    trnGrd.Find("EMB:" + ((i + 1).ToString("0#")) + "/Check").gameObject.SetActive(true);
                else
                    trnGrd.Find("EMB:" + ((i + 1).ToString("0#")) + "/Check").gameObject.SetActive(false);
            }
        }
        // 있는경우
        else
        {
            for (int i = 0; i < 40; i++)
            {
                // The reused items keep their old check marks, so every one is reset against
                // m_nSelEmb here.
                if (m_nSelEmb == (i + 1))
                    trnGrd.Find("EMB:" + ((i + 1).ToString("0#")) + "/Check").gameObject.SetActive(true);
                else
                    trnGrd.Find("EMB:" + ((i + 1).ToString("0#")) + "/Check").gameObject.SetActive(false);
            }
        }

        // Lays the grid out again after items were added or changed.
        grd.Reposition();
    }

    //---------------------------------------------------------
    // 엠블렘표시
    //---------------------------------------------------------
    private void DisplayEmblem(Transform trnf, int nEmb)
    {
        // Sprite names are not padded: emblem 7 uses "emb_7", while its transform is "EMB:07".
        trnf.Find("Emblem").GetComponent<UISprite>().spriteName = "emb_" + nEmb;

        UIEventTrigger eventTrigger = trnf.GetComponent<UIEventTrigger>();
        // Adds the handler without removing one first. This is fine only because OpenEmblemPopup
        // calls this once per created item.
        EventDelegate.Add(eventTrigger.onClick, SelectEmblemHandler);
    }

    //---------------------------------------------------------
    // 엠블렘선택 팝업 닫기
    //---------------------------------------------------------
    public void CloseEmblemPopup()
    {
        m_trnfPnlSetSprt.Find("UpdGuild").gameObject.SetActive(true);
        m_trnfPnlSetSprt.Find("EmblemPopup").gameObject.SetActive(false);

        // Leaving the picker by any route drops the pending pick and returns to scene code 1, the
        // guild-info form.
        m_nSelEmb2 = -1;
        m_nScene = 1;

        m_trnfPnlSetSprt.Find("Tab1").gameObject.SetActive(true);
        m_trnfPnlSetSprt.Find("Tab2").gameObject.SetActive(true);
    }

    //---------------------------------------------------------
    // 엠블렘선택 핸들러
    //---------------------------------------------------------
    private void SelectEmblemHandler()
    {
        Transform trnGrd = m_trnfPnlSetSprt.Find("EmblemPopup/Scroll View/Grid");

        // Clears the previous check mark. It prefers the pending pick if one exists, otherwise the
        // committed emblem. Tapping 12 then 5 unchecks "EMB:12", not the guild's saved emblem.
        if (m_nSelEmb2 > -1)
            trnGrd.Find("EMB:" + m_nSelEmb2.ToString("0#")).Find("Check").gameObject.SetActive(false);
        else if (m_nSelEmb > -1)
            trnGrd.Find("EMB:" + m_nSelEmb.ToString("0#")).Find("Check").gameObject.SetActive(false);

        UIEventTrigger.current.transform.Find("Check").gameObject.SetActive(true);

        // Stores the tapped item's number as the pending pick, for example "EMB:05" gives 5. The
        // guild is not changed until SelectEmblem and ChangeGuild.
        m_nSelEmb2 = int.Parse(UIEventTrigger.current.name.Split(':')[1]);
    }

    //---------------------------------------------------------
    // 엠블렘선택
    //---------------------------------------------------------
    public void SelectEmblem()
    {
        // Commits the pending pick. If nothing was tapped since the picker opened, m_nSelEmb2 is
        // still -1, so m_nSelEmb becomes -1 and ChangeGuild will refuse until an emblem is chosen.
        m_nSelEmb = m_nSelEmb2;

        Transform trnPopup = m_trnfPnlSetSprt.Find("UpdGuild");
        // Only the preview on the edit form changes here; the guild data stays as it is until
        // ChangeGuildFinishHandler.
        trnPopup.Find("EmbBg/Emb").GetComponent<UISprite>().spriteName = "emb_" + m_nSelEmb;

        CloseEmblemPopup();
    }

    //---------------------------------------------------------
    // 설정탭변경 핸들러
    //---------------------------------------------------------
    public void SelectSettingTabHandler()
    {
        // Takes the last character of the button's name as the tab number, for example "Tab2"
        // gives 2. Any value other than 1 shows the notice tab.
        int nSelTab = int.Parse(UIButton.current.name.Substring(UIButton.current.name.Length - 1));

        if(nSelTab == 1)
        {
            m_trnfPnlSetSprt.Find("Notice").gameObject.SetActive(false);
            m_trnfPnlSetSprt.Find("UpdGuild").gameObject.SetActive(true);
        }
        else
        {
            m_trnfPnlSetSprt.Find("Notice").gameObject.SetActive(true);
            m_trnfPnlSetSprt.Find("UpdGuild").gameObject.SetActive(false);
        }
    }

    //---------------------------------------------------------
    // 길드변경
    //---------------------------------------------------------
    public void ChangeGuild()
    {
        Transform trnPopup = m_trnfPnlSetSprt.Find("UpdGuild");

        // Values below 1 cover both the -1 left by an empty pick and 0.
        if (m_nSelEmb < 1)
        {
            Alert("エンブレムを選択してください。");
            return;
        }

        string strIntro = trnPopup.Find("InputIntro").GetComponent<UIInput>().value;
        // The intro must be 2 to 30 characters inclusive, counting untrimmed input. A 1-character
        // or 31-character intro stops here with an alert and no request.
        if (strIntro.Length < 2 || strIntro.Length > 30)
        {
            Alert("紹介は2～30文字で設定できます");
            return;
        }

        // The indicator stays on until ChangeGuildFinishHandler hides it.
        m_trnfIndc.gameObject.SetActive(true);

        // Sends the current guild name unchanged; this form edits only the emblem and intro.
        CGameProxy.Instance.ChangeGuild(m_guildVO.GuildCode, m_guildVO.GuildName, m_nSelEmb, strIntro);
    }

    //---------------------------------------------------------
    // 길드변경완료
    //---------------------------------------------------------
    private void ChangeGuildFinishHandler(CGuildVO gVO, int nRetVal)
    {
        // The local guild data takes the returned values before the code is checked, so it is
        // overwritten even when the result is a failure.
        m_guildVO.Update(gVO.GuildCode, gVO.GuildName, gVO.Level, gVO.Emblem, gVO.Intro, gVO.Point, gVO.MemberCount, gVO.MaxMemberCount, gVO.Background);

        switch (nRetVal)
        {
            // Result 1 is the only case that refreshes the main guild panel and settings form and
            // closes the panel.
            case 1:
                Transform trnBg = m_trnfPnlGuild.Find("GuildInfo/Bg");
                trnBg.Find("GuildName/Label").GetComponent<UILabel>().text = string.Format("Lv{0} ", m_guildVO.Level) + m_guildVO.GuildName;

                m_trnfPnlGuild.Find("GuildInfo/Emblem").GetComponent<UISprite>().spriteName = "emb_" + m_guildVO.Emblem;

                // The main panel's notice label shows the intro only while there are no notices.
                // Otherwise it keeps the notice text set elsewhere.
                if (m_guildVO.NotiList.Count == 0)
                    m_trnfPnlGuild.Find("Notice/Label").GetComponent<UILabel>().text = m_guildVO.Intro;

                Transform trnPopup = m_trnfPnlSetSprt.Find("UpdGuild");

                trnPopup.Find("InputGNm/Label").GetComponent<UILabel>().text = m_guildVO.GuildName;
                trnPopup.Find("EmbBg/Emb").GetComponent<UISprite>().spriteName = "emb_" + m_guildVO.Emblem;
                trnPopup.Find("InputIntro").GetComponent<UIInput>().value = m_guildVO.Intro;
                // A successful save clears any duplicate message left over from an earlier -4
                // result.
                m_trnfPnlSetSprt.Find("UpdGuild/DupMsg").gameObject.SetActive(false);

                CloseSetting();
                break;

            case -3:
            case -2:
                Alert("ギルド情報変更権限がありません。");
                break;

            case -4:
                // Result -4 shows the inline DupMsg on the form instead of an alert, and the panel
                // stays open for another try.
                m_trnfPnlSetSprt.Find("UpdGuild/DupMsg").gameObject.SetActive(true);
                break;

            case -6:
                Alert("ギルド紹介に禁止語句があります。");
                break;

            default:
                Alert("エラーが発生しました。\n暫くしてからお試しください。");
                break;
        }

        // Runs after every result, so the busy indicator never stays on once a response arrives.
        m_trnfIndc.gameObject.SetActive(false);
    }

    //---------------------------------------------------------
    // 공지설정핸들러
    //---------------------------------------------------------
    private void NoticeSettingHandler()
    {
        // The button's parent was named "NOTICE:03" style by RefreshNotice, so this gives the list
        // index (3). ChangeNoticeTop, DeleteNotice, OpenModifyNoticePopup and UpdGuildNotice all
        // use this index into m_guildVO.NotiList.
        m_nIdx = int.Parse(UIButton.current.transform.parent.name.Split(':')[1]);
        OpenNoticeSettintPopup(Input.mousePosition);
    }

    //---------------------------------------------------------
    // 공지설정팝업 열기
    //---------------------------------------------------------
    private void OpenNoticeSettintPopup(Vector3 v3MousePos)
    {
        Transform trnPopup = m_trnfPnlSetSprt.Find("Notice/Panel");
        trnPopup.gameObject.SetActive(true);

        Camera cam = m_trnfRoot.Find("Camera").GetComponent<Camera>();
        // Converts the tap point, moved 20 pixels left, from screen space to world space with the
        // settings camera, so the menu opens beside the tapped button.
        Vector3 v3NowPos = cam.ScreenToWorldPoint(new Vector3(v3MousePos.x - 20f, v3MousePos.y, v3MousePos.z));
 
        trnPopup.Find("BtnBg").transform.position = v3NowPos;
    }

    //---------------------------------------------------------
    // 공지설정팝업 닫기
    //---------------------------------------------------------
    public void CloseNoticeSettingPopup()
    {
        m_trnfPnlSetSprt.Find("Notice/Panel").gameObject.SetActive(false);
    }

    //---------------------------------------------------------
    // 공지톱으로올리기
    //---------------------------------------------------------
    public void ChangeNoticeTop()
    {
        // The indicator stays on until ChangeNoticeTopFinishHandler hides it.
        m_trnfIndc.gameObject.SetActive(true);

        CloseNoticeSettingPopup();
        // Uses m_nIdx from the last NoticeSettingHandler call to pick the notice's RegNo.
        CGameProxy.Instance.ChangeNoticeTop(m_guildVO.GuildCode, m_guildVO.NotiList[m_nIdx].RegNo);
    }

    //---------------------------------------------------------
    // 공지톱으로올리기완료
    //---------------------------------------------------------
    private void ChangeNoticeTopFinishHandler(List<CGuildNotiVO> notiList, int nRetVal)
    {
        switch (nRetVal)
        {
            case 1:
                // The returned list replaces the local one, and both notice views are rebuilt from
                // it.
                m_guildVO.NotiList = notiList;
                RefreshNotice();
                RefreshGuildMainNotice();
                break;
            case -3:
            case -2:
            case -1:
                Alert("ギルド情報変更権限がありません。");
                break;

            default:
                Alert("エラーが発生しました。\n暫くしてからお試しください。");
                break;
        }

        m_trnfIndc.gameObject.SetActive(false);
    }

    //---------------------------------------------------------
    // 공지새로고침
    //---------------------------------------------------------
    private void RefreshNotice()
    {
        // Reconciles the grid with NotiList: existing children are reused in order, missing ones
        // are created, and extra ones are destroyed.
        Transform trnGrd = m_trnfPnlSetSprt.Find("Notice/Scroll View/Grid");
        UIGrid grd = trnGrd.GetComponent<UIGrid>();

        // An empty notice list shows the NoItem placeholder instead of rows.
        if (m_guildVO.NotiList.Count == 0)
            m_trnfPnlSetSprt.Find("Notice/NoItem").gameObject.SetActive(true);
        else
            m_trnfPnlSetSprt.Find("Notice/NoItem").gameObject.SetActive(false);

        int nCnt = trnGrd.childCount;
        for(int i = 0; i< m_guildVO.NotiList.Count; i++)
        {
            Transform trnItem = null;

            // 있는경우
            if (i < nCnt)
                trnItem = trnGrd.GetChild(i);
            // 없는경우생성
            else
            {
                trnItem = Instantiate(m_trnfNotiItemPrf, trnGrd.position, Quaternion.identity) as Transform;
                trnItem.parent = trnGrd;
                trnItem.localScale = new Vector3(1f, 1f, 1f);
            }

            // Every row is renamed from its current list index, so after a reorder or delete the
            // parsed m_nIdx still matches NotiList.
            trnItem.name = "NOTICE:" + i.ToString("0#");
            trnItem.Find("Cnts").GetComponent<UILabel>().text = m_guildVO.NotiList[i].Contents;
            // RegDate is placed before a fixed suffix, so it is shown as a relative time rather
            // than a calendar date.
            trnItem.Find("RegDt").GetComponent<UILabel>().text = string.Format("{0}前", m_guildVO.NotiList[i].RegDate);

            UIButton btnSetting = trnItem.Find("Button").GetComponent<UIButton>();
            // Removing before adding keeps one handler on a reused row. Without the Remove, each
            // refresh would add another call.
            EventDelegate.Remove(btnSetting.onClick, NoticeSettingHandler);
            EventDelegate.Add(btnSetting.onClick, NoticeSettingHandler);
        } 

        // 기존것을 삭제해야하는경우
        if (nCnt > m_guildVO.NotiList.Count)
        {
            int nDel = nCnt - m_guildVO.NotiList.Count;
            for (int i = 0; i < nDel; i++)
            {
                // Deletes from the end. With 5 children and 2 notices, children 4, 3 and 2 are
                // removed, and rows 0 and 1 stay.
                Transform trnDel = trnGrd.GetChild(nCnt - (i + 1));
                // Immediate destruction takes the rows out of the hierarchy at once, so the
                // Reposition below lays out only the remaining rows. A deferred Destroy would
                // leave them in place until the end of the frame.
                DestroyImmediate(trnDel.gameObject);
            }
        }

        grd.Reposition();
    }

    //---------------------------------------------------------
    // 告知修正ポップアップを開ける
    //---------------------------------------------------------
    public void OpenModifyNoticePopup()
    {
        // Scene code 4 marks the edit-notice popup as open.
        m_nScene = 4;

        CloseNoticeSettingPopup();

        m_trnfPnlSetSprt.Find("Tab1").gameObject.SetActive(false);
        m_trnfPnlSetSprt.Find("Tab2").gameObject.SetActive(false);
        m_trnfPnlSetSprt.Find("Notice").gameObject.SetActive(false);

        Transform trnPnl = m_trnfPnlSetSprt.Find("NoticeModifyPopup");
        // Prefills the editor with the text of the notice chosen by m_nIdx.
        trnPnl.Find("Input").GetComponent<UIInput>().value = m_guildVO.NotiList[m_nIdx].Contents;
        trnPnl.gameObject.SetActive(true);
    }

    //---------------------------------------------------------
    // 告知登録ポップアップを閉じる
    //---------------------------------------------------------
    public void CloseWriteNoticePopup()
    {
        // Both close methods return to scene code 1 and show the tabs and notice list again.
        m_nScene = 1;

        m_trnfPnlSetSprt.Find("Tab1").gameObject.SetActive(true);
        m_trnfPnlSetSprt.Find("Tab2").gameObject.SetActive(true);

        m_trnfPnlSetSprt.Find("NoticeWritePopup").gameObject.SetActive(false);
        m_trnfPnlSetSprt.Find("Notice").gameObject.SetActive(true);
    }

    //---------------------------------------------------------
    // 告知修正ポップアップを閉じる
    //---------------------------------------------------------
    public void CloseModifyNoticePopup()
    {
        m_nScene = 1;

        m_trnfPnlSetSprt.Find("Tab1").gameObject.SetActive(true);
        m_trnfPnlSetSprt.Find("Tab2").gameObject.SetActive(true);

        m_trnfPnlSetSprt.Find("NoticeModifyPopup").gameObject.SetActive(false);
        m_trnfPnlSetSprt.Find("Notice").gameObject.SetActive(true);
    }

    //---------------------------------------------------------
    // 告知削除
    //---------------------------------------------------------
    public void DeleteNotice()
    {
        m_trnfIndc.gameObject.SetActive(true);

        CloseNoticeSettingPopup();
        // Deletes the notice at m_nIdx. The handler for this result is not in this file.
        CGameProxy.Instance.DeleteNotice(m_guildVO.GuildCode, m_guildVO.NotiList[m_nIdx].RegNo);
    }

    //---------------------------------------------------------
    // 告知登録포팝업 열기
    //---------------------------------------------------------
    public void OpenWriteNoticePopup()
    {
        // Allows at most 4 notices on the client. The request code 4 in
        // AddGuildNoticeFinishHandler gives the same alert.
        if(m_guildVO.NotiList.Count >= 4)
        {
            Alert("これ以上登録できません。");
            return;
        }

        m_nScene = 3;

        m_trnfPnlSetSprt.Find("Tab1").gameObject.SetActive(false);
        m_trnfPnlSetSprt.Find("Tab2").gameObject.SetActive(false);
        m_trnfPnlSetSprt.Find("Notice").gameObject.SetActive(false);

        Transform trnPnl = m_trnfPnlSetSprt.Find("NoticeWritePopup");
        // The write popup always opens empty.
        trnPnl.Find("Input").GetComponent<UIInput>().value = string.Empty;
        trnPnl.gameObject.SetActive(true);
    }

    //---------------------------------------------------------
    // 길드告知登録
    //---------------------------------------------------------
    public void AddGuildNotice()
    {
        Transform trnPnl = m_trnfPnlSetSprt.Find("NoticeWritePopup");
        string strTxt = trnPnl.Find("Input").GetComponent<UIInput>().value;
        // The same 2 to 30 character rule as the intro, on untrimmed text.
        if(strTxt.Length < 2 || strTxt.Length > 30)
        {
            Alert("告知は2～30文字で設定できます");
            return;
        }

        m_trnfIndc.gameObject.SetActive(true);

        CGameProxy.Instance.AddGuildNotice(m_guildVO.GuildCode, strTxt);
    }

    //---------------------------------------------------------
    // 告知登録完료
    //---------------------------------------------------------
    private void AddGuildNoticeFinishHandler(List<CGuildNotiVO> notiList, int nRetVal)
    {
        switch (nRetVal)
        {
            case 1:
                // On success the returned list replaces the local one. The popup is closed before
                // the rebuild, so the notice tab is visible when the rows are redrawn.
                m_guildVO.NotiList = notiList;

                CloseWriteNoticePopup();
                RefreshNotice();
                RefreshGuildMainNotice();
                break;

            case -3:
            case -2:
            case -1:
                Alert("ギルド情報変更権限がありません。");
                break;

            // Result 4 is the request's own "no more notices" answer, in addition to the
            // client-side check in OpenWriteNoticePopup.
            case 4:
                Alert("これ以上登録できません。");
                break;

            case -6:
                Alert("告知に禁止語句があります。");
                break;

            default:
                Alert("エラーが発生しました。\n暫くしてからお試しください。");
                break;
        }

        m_trnfIndc.gameObject.SetActive(false);
    }

    //---------------------------------------------------------
    // 길드告知수정
    //---------------------------------------------------------
    public void UpdGuildNotice()
    {
        Transform trnPnl = m_trnfPnlSetSprt.Find("NoticeModifyPopup");
        string strTxt = trnPnl.Find("Input").GetComponent<UIInput>().value;
        if (strTxt.Length < 2 || strTxt.Length > 30)
        {
            Alert("告知は2～30文字で設定できます");
            return;
        }

        m_trnfIndc.gameObject.SetActive(true);

        // Edits the notice at m_nIdx, using its RegNo. The text has already passed the 2 to 30
        // character check.
        CGameProxy.Instance.UpdGuildNotice(m_guildVO.GuildCode, m_guildVO.NotiList[m_nIdx].RegNo, strTxt);
    }

    //---------------------------------------------------------
    // 告知登録修正完료
    //---------------------------------------------------------
    private void UpdGuildNoticeFinishHandler(List<CGuildNotiVO> notiList, int nRetVal)
    {
        switch (nRetVal)
        {
            case 1:
                // Same success path as adding: replace the list, close the popup, rebuild both
                // notice views.
                m_guildVO.NotiList = notiList;

                CloseModifyNoticePopup();
                RefreshNotice();
                RefreshGuildMainNotice();
                break;

            case -3:
            case -2:
            case -1:
                Alert("ギルド情報変更権限がありません。");
                break;

            case -6:
                Alert("告知に禁止語句があります。");
                break;

            default:
                Alert("エラーが発生しました。\n暫くしてからお試しください。");
                break;
        }

        m_trnfIndc.gameObject.SetActive(false);
    }

    //---------------------------------------------------------
    // 解散確認ポップアップを開ける
    //---------------------------------------------------------
    public void OpenDismissGuildConfirm()
    {
        // Scene code 5 marks the dismissal confirmation as open.
        m_nScene = 5;

        // Reuses the shared alert panel. The single Button230 is swapped for a No/Yes pair.
        Transform trnPnl = m_trnfRoot.Find("PanelAlert/Bg/Sprite");

        UILabel lbText = trnPnl.Find("Label").GetComponent<UILabel>();
        lbText.text = "ギルドを解体しますか？\n解体すると復旧できません。";
        trnPnl.Find("Button230").gameObject.SetActive(false);
        trnPnl.Find("ButtonNo").gameObject.SetActive(true);
        UIButton btnNo = trnPnl.Find("ButtonNo").GetComponent<UIButton>();
        // Both buttons get handlers here, and CloseDismissGuildConfirm removes them. The shared
        // alert's Yes button therefore stops calling DismissGuild once the confirmation closes.
        EventDelegate.Add(btnNo.onClick, CloseDismissGuildConfirm);

        trnPnl.Find("ButtonYes").gameObject.SetActive(true);
        // btnNo is reused to hold the Yes button.
        btnNo = trnPnl.Find("ButtonYes").GetComponent<UIButton>();
        EventDelegate.Add(btnNo.onClick, DismissGuild);

        trnPnl.parent.parent.gameObject.SetActive(true);
    }

    //---------------------------------------------------------
    // 解散確認ポップアップを閉じる
    //---------------------------------------------------------
    public void CloseDismissGuildConfirm()
    {
        // Finds the alert panel through a scene lookup of "UI Root" by name rather than through
        // m_trnfRoot.
        Transform trnPnl = GameObject.Find("UI Root").transform.Find("PanelAlert/Bg/Sprite");

        // Puts the shared alert back to its single-button layout before hiding it.
        trnPnl.Find("Button230").gameObject.SetActive(true);
        trnPnl.Find("ButtonNo").gameObject.SetActive(false);
        trnPnl.Find("ButtonYes").gameObject.SetActive(false);
        trnPnl.parent.parent.gameObject.SetActive(false);

        UIButton btnNo = trnPnl.Find("ButtonNo").GetComponent<UIButton>();
        EventDelegate.Remove(btnNo.onClick, CloseDismissGuildConfirm);

        btnNo = trnPnl.Find("ButtonYes").GetComponent<UIButton>();
        EventDelegate.Remove(btnNo.onClick, DismissGuild);

        m_nScene = 1;
    }

    //---------------------------------------------------------
    // 길드解散
    //---------------------------------------------------------
    private void DismissGuild()
    {
        m_trnfIndc.gameObject.SetActive(true);

        // Closes the confirmation, which also unbinds its handlers and resets the scene to 1,
        // before sending the request.
        CloseDismissGuildConfirm();
        CGameProxy.Instance.DismissGuild(m_guildVO.GuildCode);
    }

    //---------------------------------------------------------
    // 길드解散완료
    //---------------------------------------------------------
    private void DismissGuildFinishHandler(int nRetVal)
    {
        // Codes -1 to -3 and -4 have their own alerts. Any other code goes to the generic error
        // alert.
        switch (nRetVal)
        {
            case -3:
            case -2:
            case -1:
                Alert("ギルド解体権限がありません。");
                break;

            case -4:
                Alert("メンバーが残っているため\nギルドを解体できません。");
                break;

            default:
                Alert("エラーが発生しました。\n暫くしてからお試しください。");
                break;
        }

        m_trnfIndc.gameObject.SetActive(false);
    }

    //---------------------------------------------------------
    // ギルド訪問핸들
    //---------------------------------------------------------
    public void VisitGuild()
    {
        // The button's parent is named "G:03:12345" style, so index [2] gives the guild code 12345
        // as a long.
        long lGuildCode = long.Parse(UIButton.current.transform.parent.name.Split(':')[2]);
        
        // The previous scene name and requested guild code are set on the proxy before the async
        // load of "guildMain" starts.
        CGameProxy.Instance.PreviousSceneName = "main";
        CGameProxy.Instance.ReqGuildCode = lGuildCode;
        CGameProxy.Instance.ExeLoadLevelAsync("guildMain");
    }

    //---------------------------------------------------------
    // ギルド推薦を開ける
    //---------------------------------------------------------
    public void OpenRcmdGuild()
    {
        // Scene code 6 is also used by OpenGuildMembers.
        m_nScene = 6;

        // The indicator stays on until DisplayGuildRcmdList hides it.
        m_trnfIndc.gameObject.SetActive(true);

        Transform trnPnl = m_trnfRoot.Find("PanelRcmdGuild");
        trnPnl.gameObject.SetActive(true);

        @TweenScale twScl = trnPnl.GetComponent<TweenScale>();
        twScl.PlayForward();
        twScl.enabled = true;

        TweenAlpha twAlp = trnPnl.GetComponent<TweenAlpha>();
        twAlp.PlayForward();
        twAlp.enabled = true;

        CGameProxy.Instance.GetGuildRcmdList();
    }

    //---------------------------------------------------------
    // ギルド推薦리스트取得完료
    //---------------------------------------------------------
    private void GetGuildRcmdListFinishHandler(List<CGuildVO> list)
    {
        DisplayGuildRcmdList(list);
    }

    //---------------------------------------------------------
    // ギルド推薦リスト表示
    //---------------------------------------------------------
    private void DisplayGuildRcmdList(List<CGuildVO> list)
    {
        // Reconciles the shared guild grid with the list the same way RefreshNotice does: reuse,
        // create missing items, destroy extras from the end.
        Transform trnGrd = m_trnfRoot.Find("PanelRcmdGuild/Sprite/Scroll View/Grid");
        UIGrid grd = trnGrd.GetComponent<UIGrid>();

        int nChildCnt = trnGrd.childCount;
        for (int i = 0; i < list.Count; i++)
        {
            Transform trnItem = null;

            // 있는경우
            if (i < nChildCnt)
                trnItem = trnGrd.GetChild(i);
            // 없는경우생성
            else
            {
                trnItem = Instantiate(m_trnfGuildItemPrf, trnGrd.position, Quaternion.identity) as Transform;
                trnItem.parent = trnGrd;
                trnItem.localScale = new Vector3(1f, 1f, 1f);
            }

            // Each item is named with its index and guild code, for example "G:00:12345".
            // VisitGuild reads the code back from it.
            trnItem.name = "G:" + i.ToString("0#") + ":" + list[i].GuildCode;
            DisplayGuild(trnItem, list[i]);
        }

        // 기존것을 삭제해야하는경우
        if (nChildCnt > list.Count)
        {
            int nDel = nChildCnt - list.Count;
            for (int i = 0; i < nDel; i++)
            {
                Transform trnDel = trnGrd.GetChild(nChildCnt - (i + 1));
                DestroyImmediate(trnDel.gameObject);
            }
        }

        grd.Reposition();

        // Hidden only after the grid is rebuilt, so the empty message is chosen from the final
        // list count.
        m_trnfIndc.gameObject.SetActive(false);

        Transform trnMsg = m_trnfRoot.Find("PanelRcmdGuild/Msg");
        // An empty list leaves no rows and shows the "no guilds" message instead.
        if (list.Count == 0)
        {
            trnMsg.Find("Label").GetComponent<UILabel>().text = "ギルドはありません。";
            trnMsg.gameObject.SetActive(true);
        }
        else
            trnMsg.gameObject.SetActive(false);

    }

    //---------------------------------------------------------
    // 길드표시
    //---------------------------------------------------------
    private void DisplayGuild(Transform trnf, CGuildVO gVO)
    {
        trnf.Find("EmbBg/Emb").GetComponent<UISprite>().spriteName = "emb_" + gVO.Emblem;
        trnf.Find("GuildNm").GetComponent<UILabel>().text = string.Format("Lv{0} ", gVO.Level) + gVO.GuildName;
        // GuildMemberFormat is shown as it stands; it is already formatted for display.
        trnf.Find("MemCnt").GetComponent<UILabel>().text = gVO.GuildMemberFormat;

        UIButton btnVisit = trnf.Find("ButtonVisit").GetComponent<UIButton>();
        // Remove-then-Add keeps one VisitGuild handler when DisplayGuild is called again on a
        // reused row.
        EventDelegate.Remove(btnVisit.onClick, VisitGuild);
        EventDelegate.Add(btnVisit.onClick, VisitGuild);
    }

    //---------------------------------------------------------
    // ギルド検索
    //---------------------------------------------------------
    public void FindGuild()
    {
        UIInput inp = m_trnfRoot.Find("PanelRcmdGuild/Sprite/Bg/FindBg/Input").GetComponent<UIInput>();

        // A blank or whitespace-only query reloads the recommended list instead of searching.
        if (inp.value.Trim() == string.Empty)
        {
            m_trnfIndc.gameObject.SetActive(true);

            CGameProxy.Instance.GetGuildRcmdList();
        }
        else
        {
            // The trimmed query must be at least 2 characters. The untrimmed value is what gets
            // sent, so " ab " passes and is sent with its spaces.
            if (inp.value.Trim().Length < 2)
            {
                Alert("検索は2文字からできます。");
                return;
            }

            // This path does not turn the indicator on, but DisplayGuildFindList still hides it.
            CGameProxy.Instance.FindGuildByName(inp.value);
        }
    }

    //---------------------------------------------------------
    // ギルド検索完료
    //---------------------------------------------------------
    private void FindGuildByNameFinishHandler(List<CGuildVO> list)
    {
        DisplayGuildFindList(list);
    }

    //---------------------------------------------------------
    // ギルド検색リスト表示
    //---------------------------------------------------------
    private void DisplayGuildFindList(List<CGuildVO> list)
    {
        // Uses the same grid and the same reconcile steps as DisplayGuildRcmdList; only the
        // empty-result message differs.
        Transform trnGrd = m_trnfRoot.Find("PanelRcmdGuild/Sprite/Scroll View/Grid");
        UIGrid grd = trnGrd.GetComponent<UIGrid>();

        int nChildCnt = trnGrd.childCount;
        for (int i = 0; i < list.Count; i++)
        {
            Transform trnItem = null;

            // 있는경우
            if (i < nChildCnt)
                trnItem = trnGrd.GetChild(i);
            // 없는경우생성
            else
            {
                trnItem = Instantiate(m_trnfGuildItemPrf, trnGrd.position, Quaternion.identity) as Transform;
                trnItem.parent = trnGrd;
                trnItem.localScale = new Vector3(1f, 1f, 1f);
            }

            trnItem.name = "G:" + i.ToString("0#") + ":" + list[i].GuildCode;
            DisplayGuild(trnItem, list[i]);
        }

        // 기존것을 삭제해야하는경우
        if (nChildCnt > list.Count)
        {
            int nDel = nChildCnt - list.Count;
            for (int i = 0; i < nDel; i++)
            {
                Transform trnDel = trnGrd.GetChild(nChildCnt - (i + 1));
                DestroyImmediate(trnDel.gameObject);
            }
        }

        grd.Reposition();

        m_trnfIndc.gameObject.SetActive(false);

        Transform trnMsg = m_trnfRoot.Find("PanelRcmdGuild/Msg");
        if (list.Count == 0)
        {
            trnMsg.Find("Label").GetComponent<UILabel>().text = "検索結果はありません";
            trnMsg.gameObject.SetActive(true);
        }
        else
            trnMsg.gameObject.SetActive(false);
    }

    //---------------------------------------------------------
    // ギルド推薁닫기
    //---------------------------------------------------------
    public void CloseRcmdGuild()
    {
        // Resets the scene to 0 right away, while the reverse tweens play and StartClosePanel
        // later deactivates the panel.
        m_nScene = 0;

        Transform trnPnl = m_trnfRoot.Find("PanelRcmdGuild");

        @TweenScale twScl = trnPnl.GetComponent<TweenScale>();
        twScl.PlayReverse();
        twScl.enabled = true;

        TweenAlpha twAlp = trnPnl.GetComponent<TweenAlpha>();
        twAlp.PlayReverse();
        twAlp.enabled = true;

        StartCoroutine("StartClosePanel", trnPnl);
    }

    //---------------------------------------------------------
    // ギルドメンバー開ける
    //---------------------------------------------------------
    public void OpenGuildMembers()
    {
        m_trnfIndc.gameObject.SetActive(true);
        m_trnfRoot.Find("PanelMember").gameObject.SetActive(true);
        // Always opens the member panel on its first tab.
        m_trnfPnlMemSprt.Find("Tab1").GetComponent<UIToggle>().value = true;
        
        // Requests the member list. The indicator stays on until that result is handled.
        CGameProxy.Instance.GetGuildMemList(m_guildVO.GuildCode);

        // The member panel tweens its direct parent, while the settings panel tweens two levels
        // up.
        @TweenScale twScl = m_trnfPnlMemSprt.parent.GetComponent<TweenScale>();
        twScl.PlayForward();
        twScl.enabled = true;

        TweenAlpha twAlp = m_trnfPnlMemSprt.parent.GetComponent<TweenAlpha>();
        twAlp.PlayForward();
        twAlp.enabled = true;

        // Scene code 6 is shared with the recommended-guild panel.
        m_nScene = 6;
    }
}
