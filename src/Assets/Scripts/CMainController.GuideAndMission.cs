/*
 * Drives the main screen's modal flows: the team-battle ticket confirmation, active-skill
 * upgrades, step-by-step tutorial and guide sequences, paged help, resource and chat
 * notifications, shop and web-view jumps, and the chat window. Every panel is reached by path from
 * m_trnfRoot and toggled with SetActive. m_nScene records which modal owns the screen, and
 * m_nOldScene holds the value to restore when a tutorial or help panel closes. A tutorial sequence
 * advances one step per ProcessTutorial call, first from OpenGuide or OpenMission and then from
 * GoNextStep, with most step counters held on CGameProxy.Instance.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

using LitJson;

/// <summary>
/// MainController クラス  
/// </summary>
public partial class CMainController : MonoBehaviour
{
    /// <summary>
    /// チーム対戦使用確認の表示
    /// </summary>
    public void OpenTPvpConfirm(bool bAbleDia)
    {
        // The confirmation reuses the shared alert layout under PanelAlert/Bg/Sprite. Its
        // grandparent, PanelAlert, is what gets activated at the end.
        Transform trnfPanelTPvpCnfm = m_trnfRoot.Find("PanelAlert/Bg/Sprite");
        UILabel ul = trnfPanelTPvpCnfm.Find("Label").GetComponent<UILabel>();

        // While this dialog is open m_nScene is 19. CloseTPvpConfirm later sets it to 18 rather
        // than restoring a saved value.
        m_nScene = 19;
        // When diamonds can be used, the single Button230 is swapped for No and Yes, wired to
        // CloseTPvpConfirm and UseTPvpDia. Otherwise only the label text changes, and the alert
        // keeps whatever buttons it last had active.
        if (true == bAbleDia)
        {
            ul.text = "対戦チケットが不足しています。\n" +
                "ダイヤ1個を消費して挑戦しますか？";
            trnfPanelTPvpCnfm.Find("Button230").gameObject.SetActive(false);
            trnfPanelTPvpCnfm.Find("ButtonNo").gameObject.SetActive(true);
            UIButton uiBtn = trnfPanelTPvpCnfm.Find("ButtonNo").GetComponent<UIButton>();
            EventDelegate.Add(uiBtn.onClick, CloseTPvpConfirm);
            trnfPanelTPvpCnfm.Find("ButtonYes").gameObject.SetActive(true);
            uiBtn = trnfPanelTPvpCnfm.Find("ButtonYes").GetComponent<UIButton>();
            EventDelegate.Add(uiBtn.onClick, UseTPvpDia);
        }
        else
        {
            ul.text = "ダイヤが不足しているためチームバトルに参加できません。";
        }
        trnfPanelTPvpCnfm.parent.parent.gameObject.SetActive(true);
    }
    /// <summary>
    /// チーム対戦使用確認を閉じる
    /// </summary>
    public void CloseTPvpConfirm()
    {
        // Restores the alert to its single-button layout and hides it. It then detaches the two
        // handlers that OpenTPvpConfirm attached, so the shared No and Yes buttons stop calling
        // team-battle methods when the alert is reused.
        m_nScene = 18;
        Transform trnfPnlBg = m_trnfRoot.Find("PanelAlert/Bg/Sprite");
        trnfPnlBg.Find("Button230").gameObject.SetActive(true);
        trnfPnlBg.Find("ButtonNo").gameObject.SetActive(false);
        trnfPnlBg.Find("ButtonYes").gameObject.SetActive(false);
        trnfPnlBg.parent.parent.gameObject.SetActive(false);
        UIButton uiBtn = trnfPnlBg.Find("ButtonNo").GetComponent<UIButton>();
        EventDelegate.Remove(uiBtn.onClick, CloseTPvpConfirm);
        uiBtn = trnfPnlBg.Find("ButtonYes").GetComponent<UIButton>();
        EventDelegate.Remove(uiBtn.onClick, UseTPvpDia);
    }
    /// <summary>
    /// チーム対戦
    /// </summary>
    public void UseTPvpDia()
    {
        // Closing first detaches the dialog handlers and sets m_nScene to 18. That value is
        // overwritten with 99 straight after, for the level load.
        CloseTPvpConfirm();
        m_nScene = 99;
        m_bRemTPvpTime = false;
        m_bRemTpvpAppTime = false;
        //ダイヤ消費処理
        m_trnfIndc2.gameObject.SetActive(true);
        // The proxy's TeamBtlAppCount is decremented before the a05_pvp_01 level load starts, with
        // the indicator already shown.
        CGameProxy.Instance.TeamBtlAppCount--;
        CGameProxy.Instance.ExeLoadLevelAsync("a05_pvp_01");
    }
    /// <summary>
    /// アクティブ成長
    /// </summary>
    public void UpgActiveSkill()
    {
        // The confirm dialog is closed and indicator m_trnfIndc2 is shown before the upgrade
        // request. UpgradeActiveSkillFinishHandler hides the same indicator once it has rebuilt
        // the grid.
        CloseActiveSkillConfirm();
        m_trnfIndc2.gameObject.SetActive(true);
        CGameProxy.Instance.UpgradeActiveSkill(m_actitemVO.ItemCode, m_bActSk);
        // エフェクト表示
        Transform trnf = Instantiate(m_trnfActUpgPrf, UIButton.current.transform.parent.position, Quaternion.identity) as Transform;
        trnf.parent = m_uiBtnSel.transform.parent;
        trnf.localScale = new Vector3(640f, 640f, 640f);
        trnf.localPosition = new Vector3(116.0316f, -141.2884f, 0);
        Destroy(trnf.gameObject, 2f);
    }
    /// <summary>
    /// アクティブスキル成長完了
    /// </summary>
    private void UpgradeActiveSkillFinishHandler()
    {
        // Plays sound 3, then syncs the skill grid with CGameProxy.Instance.ActiveItemList.
        // Existing rows are reused, missing ones are instantiated and surplus ones are deleted.
        this.PlaySound(3);

        Transform trnfActGrid = m_trnfRoot.Find("PanelPlayerSkill/BgSprite/PanelView/Grid");
        UIGrid ug= trnfActGrid.GetComponent<UIGrid>();

        // childCount is read once, before the loop, so rows created by Instantiate inside the loop
        // are never treated as reusable. Indices below this count reuse existing children.
        int nActItemChdCnt = trnfActGrid.childCount;
        for (int i = 0; i < CGameProxy.Instance.ActiveItemList.Count; i++)
        {
            Transform trnfAct = null;
            if (i < nActItemChdCnt)
            {
                trnfAct = trnfActGrid.GetChild(i);
            }
            else
            {
                // A new row is parented to the grid and its scale is reset to 1 after parenting,
                // so it matches the rows already in the grid.
                trnfAct = Instantiate(m_trnfActPrf, new Vector3(0f, 0f, 0f), Quaternion.identity) as Transform;
                trnfAct.parent = trnfActGrid;
                trnfAct.localScale = new Vector3(1f, 1f, 1f);
            }
            // The "0#" format pads to two digits: index 3 becomes ActiveItem:03, and index 12
            // stays ActiveItem:12.
            trnfAct.name = "ActiveItem:" + i.ToString("0#");
            UIButton uiBtn = trnfAct.Find("UpgradeButton").GetComponent<UIButton>();
            // Removing before adding leaves exactly one UpgradeActiveSkill handler on a reused
            // row, however many times the grid is rebuilt.
            EventDelegate.Remove(uiBtn.onClick, UpgradeActiveSkill);
            EventDelegate.Add(uiBtn.onClick, UpgradeActiveSkill);
            DisplayActiveItem(trnfAct, CGameProxy.Instance.ActiveItemList[i]);
        }
        // GameObjectの個数も考慮する
        if (nActItemChdCnt > CGameProxy.Instance.ActiveItemList.Count)
        {
            // Surplus rows are removed from the end. With 5 children and 3 items, j=0 destroys
            // index 4 and j=1 destroys index 3. DestroyImmediate removes them at once, so the
            // Reposition call below lays out only the remaining rows.
            int nActItemDiffCnt = nActItemChdCnt - CGameProxy.Instance.ActiveItemList.Count;
            for (int j = 0; j < nActItemDiffCnt; j++)
            {
                Transform trnfAct = trnfActGrid.GetChild((nActItemChdCnt - (j + 1)));
                DestroyImmediate(trnfAct.gameObject);
            }
        }

        m_trnfIndc2.gameObject.SetActive(false);
        ug.Reposition();
    }
    /// <summary>
    /// アクティブスキルを閉じる
    /// </summary>
    public void CloseActiveSkill()
    {
        m_nScene = 0;

        Transform trPnlActiveSkill = m_trnfRoot.Find("PanelPlayerSkill");

        // Both tweens play in reverse to shrink and fade the panel. StartClosePanel deactivates it
        // after 0.5 seconds, so the reverse animation can run before the panel disappears.
        TweenScale ts = trPnlActiveSkill.GetComponent<TweenScale>();
        ts.PlayReverse();
        ts.enabled = true;

        TweenAlpha ta = trPnlActiveSkill.GetComponent<TweenAlpha>();
        ta.PlayReverse();
        ta.enabled = true;

        // チュートリアルを消す
        m_trnfRoot.Find("PanelTutorial").gameObject.SetActive(false);

        // The string-named StartCoroutine passes trPnlActiveSkill as the coroutine's single
        // argument.
        StartCoroutine("StartClosePanel", trPnlActiveSkill);
    }
    /// <summary>
    /// 進行ガイドを開く
    /// </summary>
    /// <param name="nDv">進行ガイド区分</param>
    private void OpenGuide(int nDv)
    {
        Transform trnfTuto = m_trnfRoot.Find("PanelTutorial");

        // Division 12 resets CGameProxy.Instance.GuideDungeon to 0, so ProcessTutorial's
        // pre-increment lands on step 1. Division 11 counts with m_nTutoStep instead, which is
        // reset just above. Every other division keeps its proxy counter and resumes from it.
        m_nDv = nDv;
        m_nTutoStep = 0;
        if (12 == nDv)
        {
            CGameProxy.Instance.GuideDungeon = 0;
        }
        this.ProcessTutorial();
        trnfTuto.gameObject.SetActive(true);

        // The scene is saved only when it is not already 99. This keeps the pre-tutorial value in
        // m_nOldScene across repeated entries, and CloseTuto later restores that value.
        if (99 != m_nScene)
        {
            m_nOldScene = m_nScene;
        }
        m_nScene = 99;
    }
    /// <summary>
    /// 進行ガイド更新
    /// </summary>
    private void UpdGuideFinishHandler()
    {
    }
    /// <summary>
    /// チュートリアルを閉じる
    /// </summary>
    public void CloseTuto()
    {
        // Hides both tutorial panels and returns m_nScene to the value saved by OpenGuide,
        // OpenMission or ProcessTutorial.
        m_trnfRoot.Find("PanelTutorial").gameObject.SetActive(false);
        m_trnfRoot.Find("PanelTutoGirl").gameObject.SetActive(false);

        m_nScene = m_nOldScene;
    }
    /// <summary>
    /// チュートリアルを開く
    /// </summary>
    public void OpenMission()
    {
        Transform trnfTuto = m_trnfRoot.Find("PanelTutorial");

        // チュートリアル区分の設定
        int nNextMission = 0;
        // With nNextMission fixed at 0, case 0 is taken. Division 5 is selected and TutoChgStep is
        // reset to 0, so the first ProcessTutorial call shows that sequence's step 1.
        switch (nNextMission)
        {
        case 0:
            m_nDv = 5; 
            CGameProxy.Instance.TutoChgStep = 0;
            break;
        default:
            break;
        }

        m_nTutoStep = 0;
        this.ProcessTutorial();
        trnfTuto.gameObject.SetActive(true);

        if (99 != m_nScene)
        {
            m_nOldScene = m_nScene;
        }
        m_nScene = 99;
    }
    /// <summary>
    /// 画像を変更する
    /// </summary>
    /// <param name="sAtlasNm">アトラス名</param>
    /// <param name="sSprtNm">画像名</param>
    private void ChangeBackgroundImage(string sAtlasNm, string sSprtNm)
    {
        // The atlas is loaded by name from m_bundleTuto on every call and cast with as. If the
        // load does not yield a UIAtlas, sprBg.atlas becomes null.
        Transform trnfTuto = m_trnfRoot.Find("PanelTutorial");
        UISprite sprBg = trnfTuto.Find("Bg").GetComponent<UISprite>();
        sprBg.atlas = m_bundleTuto.Load(sAtlasNm, typeof(UIAtlas)) as UIAtlas;
        sprBg.spriteName = sSprtNm;
    }
    /// <summary>
    /// チュートリアルのシーケンス処理
    /// </summary>
    private void ProcessTutorial()
    {
        // Each call advances exactly one step of the sequence chosen by m_nDv. GoNextStep clears
        // the previous step's UI and then calls this again. Steps past the listed cases, and
        // divisions without a case, only set m_nScene to 99.
        if (99 != m_nScene)
        {
            m_nOldScene = m_nScene;
        }
        m_nScene = 99;
        switch (m_nDv)
        {
        case 0: // エンハンス
            // Pre-increment means the stored counter names the step just shown. For division 0,
            // step 1 shows the map-move message, step 2 shows the banner and the pulsing pointer
            // at anchor offset (0.41, 0.38), and step 3 loads the team scene.
            switch (++CGameProxy.Instance.TutoEnchStep)
            {
            case 1:
                this.DisplayMessage("マップ移動ボタン【<>】をタッチしてみよう。");
                break;
            case 2:
                this.DisplayTopMessage("チーム管理ボタンをタッチしてみよう。", true);
                this.TurnOnButton(true, 0.41f, 0.38f);
                break;
            case 3:
                CGameProxy.Instance.ExeLoadLevelAsync("team");
                break;
            default:
                break;
            }
            break;
        case 1: // 覚醒
            switch (++CGameProxy.Instance.TutoCompStep)
            {
            case 1:
                CGameProxy.Instance.ExeLoadLevelAsync("team");
                break;
            default:
                break;
            }
            break;
        case 2: // 装備
            switch (++CGameProxy.Instance.TutoEqmtStep)
            {
            case 1:
                this.DisplayMessage("マップ移動ボタン【<>】をタッチしてみよう。");
                break;
            case 2:
                this.DisplayTopMessage("チーム管理ボタンをタッチしてみよう。", true);
                this.TurnOnButton(true, 0.41f, 0.38f);
                break;
            case 3:
                CGameProxy.Instance.ExeLoadLevelAsync("team");
                break;
            default:
                break;
            }
            break;
        case 5: // チームセットチェンジ
            // OpenMission resets TutoChgStep to 0, so its calls run steps 1, 2 and 3 in order.
            // Step 3 records main as PreviousSceneName before loading team.
            switch (++CGameProxy.Instance.TutoChgStep)
            {
            case 1:
                // Text in square brackets is NGUI color markup, and [-] closes the most recent
                // color.
                this.DisplayMessage("[6A3409]ここはフリフオールスターズの基本となる[E50000]ロビー[-]だよ。" +
                                    "チーム編成の為にチーム管理に移動してみよう。");
                break;
            case 2:
                this.DisplayTopMessage("チーム管理ボタンをタッチしてみよう。", true);
                this.TurnOnButton(true, 0.41f, 0.38f);
                break;
            case 3:
                CGameProxy.Instance.PreviousSceneName = "main";
                CGameProxy.Instance.ExeLoadLevelAsync("team");
                break;
            default:
                break;
            }
            break;
        case 11:
            // Step 3 also shows the dyuto_active_pop sprite through the image overload. Step 4
            // hides PanelTutorial and calls UpdGuide(0); PanelTutoGirl is already hidden at that
            // point, because GoNextStep hides it before calling here.
            switch (++m_nTutoStep)
            {
            case 1:
                this.DisplayMessage("[6A3409][E50000]バフスキル[-]は強化することでより強くなるよ。");
                break;
            case 2:
                this.DisplayMessage("[6A3409]バフスキルの[E50000]強化[-]はプレイヤーのレベルに応じて可能で、ダイヤを使えば制限なくできちゃう。");
                break;
            case 3:
                this.DisplayMessage("[6A3409]バフスキルは[E50000]ヒーロー情報[-]で任意のバフスキルに[E50000]変更[-]することもできるよ。", "dyuto_active_pop");
                break;
            case 4:
                m_trnfRoot.Find("PanelTutorial").gameObject.SetActive(false);
                CGameProxy.Instance.UpdGuide(0);
                break;
            }
            break;
        case 12: // 探索
            // Traced from OpenGuide(12): GuideDungeon goes 0 to 1 and shows the start-button
            // message. At 2 it shows the banner and the pointer at (0.37, -0.41). At 3 it opens
            // the battle popup and points at (0.225, 0.26). At 4 it calls GoDungeon.
            switch (++CGameProxy.Instance.GuideDungeon)
            {
            case 1:
                this.DisplayMessage("[6A3409]右下の[E50000]スタート[-]ボタンでさまざまな[E50000]プレイモード[-]が選べるからさっそく試してみよう！");
                break;
            case 2:
                this.DisplayTopMessage("スタートボタンをタッチしてみよう。", true);
                this.TurnOnButton(true, 0.37f, -0.41f);
                break;
            case 3:
                this.OpenBattlePopup();
                this.DisplayTopMessage("ダンジョンを選択してみよう。", true);
                this.TurnOnButton(true, 0.225f, 0.26f);
                break;
            case 4:
                this.GoDungeon();
                break;
            }
            break;
        default:
            break;
        }
    }
    /// <summary>
    /// メッセージ表示
    /// </summary>
    private IEnumerator StartDisplayMessage(float fSec, string sMsg)
    {
        // Waits fSec seconds in scaled game time before showing the message.
        yield return new WaitForSeconds(fSec);
        this.DisplayMessage(sMsg);
    }
    /// <summary>
    /// ミッション更新完了
    /// </summary>
    private void UpdMissionFinishHandler()
    {
        // 更新が成功した場合はチュートリアルを続行
        CGameProxy.Instance.Tuto = m_nDv + 2;
        // Tuto was just set to m_nDv plus 2, for example 7 for division 5, before main is
        // reloaded.
        CGameProxy.Instance.ExeLoadLevelAsync("main");
    }
    /// <summary>
    /// ボタンオンオフ
    /// </summary>
    /// <param name="bOn">ボタンを表示するか</param>
    private void TurnOnButton(bool bOn, float xOffset, float yOffset)
    {
        // relativeOffset positions the pointer relative to its anchor's container. The offset is
        // written even when hiding; GoNextStep passes (0, 0).
        Transform trnfTuto = m_trnfRoot.Find("PanelTutorial");
        Transform trnfBtn = trnfTuto.Find("Button");
        UIAnchor uiAc = trnfBtn.GetComponent<UIAnchor>();
        uiAc.relativeOffset = new Vector2(xOffset, yOffset);
        trnfBtn.gameObject.SetActive(bOn);
        if (true == bOn)
        {
            // The three tweens on Background are restarted from their beginning, so the pulse,
            // spin and fade replay each time the pointer moves to a new spot.
            TweenScale tws = trnfBtn.Find("Background").GetComponent<TweenScale>();
            tws.ResetToBeginning();
            tws.enabled = true;

            TweenRotation twr = trnfBtn.Find("Background").GetComponent<TweenRotation>();
            twr.ResetToBeginning();
            twr.enabled = true;

            TweenAlpha twa = trnfBtn.Find("Background").GetComponent<TweenAlpha>();
            twa.ResetToBeginning();
            twa.enabled = true;
        }
    }
    /// <summary>
    /// チュートリアルメッセージを表示する
    /// </summary>
    public void DisplayMessage(string sStr)
    {
        // The continue button under Text is hidden here. StartShowButton shows it again after two
        // seconds, so a step cannot be advanced through that button before the delay ends.
        Transform trnfTutoGirl = m_trnfRoot.Find("PanelTutoGirl");
        trnfTutoGirl.Find("Text/Label").GetComponent<UILabel>().text = sStr;
        trnfTutoGirl.Find("Text/Button").gameObject.SetActive(false);
        trnfTutoGirl.gameObject.SetActive(true);
        StartCoroutine("StartShowButton");
    }
    /// <summary>
    /// チュートリアルメッセージを画像付きで表示する
    /// </summary>
    public void DisplayMessage(string sStr, string sSprtNm)
    {
        // Sets and shows the Img sprite, then delegates to the text-only overload. The image stays
        // visible until GoNextStep hides it.
        Transform trnfTutoGirl = m_trnfRoot.Find("PanelTutoGirl");
        Transform trnfSpt = trnfTutoGirl.Find("Img");
        trnfSpt.GetComponent<UISprite>().spriteName = sSprtNm;
        trnfSpt.gameObject.SetActive(true);
        this.DisplayMessage(sStr);
    }
    /// <summary>
    /// ボタン表示コルーチン
    /// </summary>
    private IEnumerator StartShowButton()
    {
        yield return new WaitForSeconds(2);
        m_trnfRoot.Find("PanelTutoGirl/Text/Button").gameObject.SetActive(true);
    }
    /// <summary>
    /// 次のステップへ移行
    /// </summary>
    public void GoNextStep()
    {
        // Clears the previous step's message, image, banner and pointer before ProcessTutorial
        // builds the next step. The banner is emptied and slid back out through the reverse tween.
        Transform trnfTutoGirl = m_trnfRoot.Find("PanelTutoGirl");
        trnfTutoGirl.gameObject.SetActive(false);
        trnfTutoGirl.Find("Text/Label").GetComponent<UILabel>().text = string.Empty;
        trnfTutoGirl.Find("Img").gameObject.SetActive(false);
        this.DisplayTopMessage(string.Empty, false);
        this.TurnOnButton(false, 0, 0);
        this.ProcessTutorial();
    }
    /// <summary>
    /// トップメッセージ
    /// </summary>
    /// <param name="sStr">表示メッセージ</param>
    /// <param name="bForward">正方向</param>
    public void DisplayTopMessage(string sStr, bool bForward)
    {
        Transform trnfTuto = m_trnfRoot.Find("PanelTutorial");
        UILabel ul = trnfTuto.Find("TopText/Label").GetComponent<UILabel>();
        ul.text = sStr;
        TweenPosition tp = trnfTuto.Find("TopText").GetComponent<TweenPosition>();
        // The from and to values are reset on every call. Forward slides the label in from x 5000
        // to x 0 at height 600, and reverse slides it back out.
        tp.from = new Vector3(5000f, 600f, 0f);
        tp.to = new Vector3(0f, 600f, 0f);
        if (true == bForward)
        {
            tp.PlayForward();
        }
        else
        {
            tp.PlayReverse();
        }
        tp.enabled = true;
    }
    /// <summary>
    /// ヘルプを開く
    /// </summary>
    public void OpenHelp()
    {
        Transform trnfPanelHelp = m_trnfRoot.Find("PanelHelp");
        // The clicked button's name must contain a colon, and the second colon-separated part
        // picks the page set; for example, Help:Pvp gives Pvp. A name without a colon throws
        // IndexOutOfRangeException. An unknown tag leaves the previous page values in place.
        switch (UIButton.current.name.Split(':')[1])
        {
        case "Skill": // スキルブック
            m_nMaxPg = 1;
            m_nCurPg = 1;
            m_nHelpDv = 0;
            break;
        case "Pvp": // プレイヤー対戦
            m_nMaxPg = 1;
            m_nCurPg = 1;
            m_nHelpDv = 1;
            break;
        case "Fld": // フィールド
            m_nMaxPg = 1;
            m_nCurPg = 1;
            m_nHelpDv = 2;
            break;
        case "TPvp": // チーム対戦
            m_nMaxPg = 1;
            m_nCurPg = 1;
            m_nHelpDv = 3;
            break;
        default:
            break;
        }

        // Every listed set has one page, so both arrows are hidden. If m_nMaxPg were larger, the
        // help would start on page 1 with only the right arrow shown.
        if (m_nCurPg == m_nMaxPg)
        {
            trnfPanelHelp.Find("Bg/ButtonLeft").gameObject.SetActive(false);
            trnfPanelHelp.Find("Bg/ButtonRight").gameObject.SetActive(false);
        }
        else
        {
            trnfPanelHelp.Find("Bg/ButtonLeft").gameObject.SetActive(false);
            trnfPanelHelp.Find("Bg/ButtonRight").gameObject.SetActive(true);
        }

        this.ProcessHelp();
        // Unlike the tutorial paths, m_nOldScene is overwritten here unconditionally. CloseHelp
        // restores it.
        m_nOldScene = m_nScene;
        m_nScene = 90;
        trnfPanelHelp.gameObject.SetActive(true);
    }
    /// <summary>
    /// ヘルプ処理
    /// </summary>
    private void ProcessHelp()
    {
        Transform trnfPanelHelp = m_trnfRoot.Find("PanelHelp");
        UILabel ulShwPg = trnfPanelHelp.Find("Bg/Sprite/Label").GetComponent<UILabel>();
        // Writes the page indicator, for example 1/1. m_nHelpDv selects the set and m_nCurPg
        // selects the page. A page without a case leaves the previous image showing.
        ulShwPg.text = m_nCurPg.ToString() + "/" + m_nMaxPg.ToString();
        if (0 == m_nHelpDv)       // スキルブック
        {
            switch (m_nCurPg)
            {
            case 1:
                this.ChangeHelpBackgroundImage("UIHelp01", "h_act_bg1");
                break;
            default:
                break;
            }
        }
        else if (1 == m_nHelpDv)  // プレイヤー対戦
        {
            switch (m_nCurPg)
            {
            case 1:
                this.ChangeHelpBackgroundImage("UIHelp01", "h_pvp_bg1");
                break;
            default:
                break;
            }
        }
        else if (2 == m_nHelpDv)  // フィールド
        {
            switch (m_nCurPg)
            {
            case 1:
                this.ChangeHelpBackgroundImage("UIHelp01", "h_field_bg1");
                break;
            default:
                break;
            }
        }
        else if (3 == m_nHelpDv)  // チーム対戦
        {
            switch (m_nCurPg)
            {
            case 1:
                this.ChangeHelpBackgroundImage("UIHelp02", "h_teampvp_bg1");
                break;
            default:
                break;
            }
        }
    }
    /// <summary>
    /// ヘルプの背景画像を変更する
    /// </summary>
    /// <param name="sAtlasNm">アトラス名</param>
    /// <param name="sSprtNm">画像名</param>
    private void ChangeHelpBackgroundImage(string sAtlasNm, string sSprtNm)
    {
        Transform trnfPanelHelp = m_trnfRoot.Find("PanelHelp");
        UISprite sprScn = trnfPanelHelp.Find("Bg/Scn").GetComponent<UISprite>();
        // Uses the same by-name atlas load as ChangeBackgroundImage, applied to the Scn sprite of
        // the help panel.
        sprScn.atlas = m_bundleTuto.Load(sAtlasNm, typeof(UIAtlas)) as UIAtlas;
        sprScn.spriteName = sSprtNm;
    }
    /// <summary>
    /// ヘルプの前景テキストを変更する
    /// </summary>
    /// <param name="sAtlasNm">アトラス名</param>
    /// <param name="sSprtNm">画像名</param>
    private void ChangeHelpForegroundText(string sAtlasNm, string sSprtNm)
    {
        Transform trnfPanelHelp = m_trnfRoot.Find("PanelHelp");
        // Targets the Des sprite nested under Scn, so it draws over the help background.
        UISprite sprDes = trnfPanelHelp.Find("Bg/Scn/Des").GetComponent<UISprite>();
        sprDes.atlas = m_bundleTuto.Load(sAtlasNm, typeof(UIAtlas)) as UIAtlas;
        sprDes.spriteName = sSprtNm;
    }
    /// <summary>
    /// ヘルプを前のページに戻る
    /// </summary>
    public void GoHelpPrev()
    {
        // The page is clamped to at least 1, then both arrows are recomputed. With 3 pages, going
        // back from page 2 reaches 1, which hides the left arrow and shows the right one.
        m_nCurPg--;
        if (m_nCurPg < 1)
        {
            m_nCurPg = 1;
        }
        if (m_nCurPg == 1)
        {
            m_trnfRoot.Find("PanelHelp/Bg/ButtonLeft").gameObject.SetActive(false);
        }
        else
        {
            m_trnfRoot.Find("PanelHelp/Bg/ButtonLeft").gameObject.SetActive(true);
        }

        if (m_nCurPg < m_nMaxPg)
        {
            m_trnfRoot.Find("PanelHelp/Bg/ButtonRight").gameObject.SetActive(true);
        }
        else
        {
            m_trnfRoot.Find("PanelHelp/Bg/ButtonRight").gameObject.SetActive(false);
        }

        this.ProcessHelp();
    }
    /// <summary>
    /// ヘルプを次のページに移動
    /// </summary>
    public void GoHelpNext()
    {
        // The page is clamped to m_nMaxPg. With 3 pages, moving from page 2 to 3 shows the left
        // arrow and hides the right one.
        m_nCurPg++;
        if (m_nCurPg > m_nMaxPg)
        {
            m_nCurPg = m_nMaxPg;
        }

        if (m_nCurPg == 1)
        {
            m_trnfRoot.Find("PanelHelp/Bg/ButtonLeft").gameObject.SetActive(false);
        }
        else
        {
            m_trnfRoot.Find("PanelHelp/Bg/ButtonLeft").gameObject.SetActive(true);
        }

        if (m_nCurPg < m_nMaxPg)
        {
            m_trnfRoot.Find("PanelHelp/Bg/ButtonRight").gameObject.SetActive(true);
        }
        else
        {
            m_trnfRoot.Find("PanelHelp/Bg/ButtonRight").gameObject.SetActive(false);
        }

        this.ProcessHelp();
    }
    /// <summary>
    /// ヘルプを閉じる
    /// </summary>
    public void CloseHelp()
    {
        Transform trnfPanelHelp = m_trnfRoot.Find("PanelHelp");
        trnfPanelHelp.gameObject.SetActive(false);

        // Restores the scene that OpenHelp saved.
        m_nScene = m_nOldScene;
    } 
    /// <summary>
    /// パネルを閉じるコルーチン
    /// </summary>
    private IEnumerator StartClosePanel(Transform trnfPnl)
    {
        // Deactivation waits 0.5 seconds, so reverse tweens started just before can run while the
        // panel is still active.
        yield return new WaitForSeconds(0.5f);
        trnfPnl.gameObject.SetActive(false);
    }
    /// <summary>
    /// リソース情報更新
    /// </summary>
    public void UpdateResourceHandler()
    {
        // Wing is shown as current/max. Gold and diamond use the "###,##0" format, so 1234567
        // becomes 1,234,567 and 0 stays 0.
        m_trnfTopUI.Find("Wing/Label").GetComponent<UILabel>().text = CGameProxy.Instance.CurrentWing + "/" + CGameProxy.Instance.MaxWing;
        m_trnfTopUI.Find("Wing/Label2").GetComponent<UILabel>().text = CGameProxy.Instance.WingSec;
        m_trnfTopUI.Find("Gold/Label").GetComponent<UILabel>().text = CGameProxy.Instance.CurrentGold.ToString("###,##0");
        m_trnfTopUI.Find("Diamond/Label").GetComponent<UILabel>().text = CGameProxy.Instance.CurrentDiamond.ToString("###,##0");

        // PVP画面
        if (m_nScene == 14)
        {
            // While m_nScene is 14, the PVP tab is refreshed from the first entry of AreaAllList,
            // which must be non-empty. The count is shown out of a fixed 10.
            CPvpAccountVO pvpAccountVO = CGameProxy.Instance.AreaAllList[0].PvpAccountVO;
            Transform trnfTab = m_trnfRoot.Find("PanelPvp/Bg/Sprite/TabSprite1");
            trnfTab.Find("Sprite/LabelLarge1").GetComponent<UILabel>().text = pvpAccountVO.CurrentAppCount + " / 10";
            trnfTab.Find("Sprite/LabelLarge2").GetComponent<UILabel>().text = pvpAccountVO.RemainTime;
        }
    }
    /// <summary>
    /// お知らせ更新
    /// </summary>
    public void UpdateMessageHandler(string sCnts)
    {
        m_trnfRoot.Find("PanelMessage/Message/Label").GetComponent<UILabel>().text = sCnts;
        m_trnfRoot.Find("PanelMessage/Message").gameObject.SetActive(true);
    }
    /// <summary>
    /// チャットメッセージ更新
    /// </summary>
    public void UpdateChatMessageHandler(bool isNotice, string sChat)
    {
        // 開いているなら更新はない
        if (!m_trnfRoot.Find("PanelChat").gameObject.activeInHierarchy)
        {
            // This branch runs only while PanelChat is inactive. A notice keeps the bubble up with
            // a 30-second tween delay and sets m_bNowNotice. Once the flag is set, this method
            // stops showing ordinary chat lines, because it never clears the flag.
            if (isNotice)    // お知らせの場合
            {
                // The bubble is deactivated, its sprite color is reset to opaque white (undoing
                // any earlier alpha fade), the text and delay are set, and then it is reactivated.
                m_trnfRoot.Find("PanelChatMessage/Message").gameObject.SetActive(false);
                m_trnfRoot.Find("PanelChatMessage/Message").GetComponent<UISprite>().color = Color.white;
                m_trnfRoot.Find("PanelChatMessage/Message/Label").GetComponent<UILabel>().text = sChat;
                m_trnfRoot.Find("PanelChatMessage/Message").GetComponent<TweenAlpha>().delay = 30.0f;    // 出現時間調整
                m_trnfRoot.Find("PanelChatMessage/Message").gameObject.SetActive(true);

                m_bNowNotice = true;
            }
            else if(!isNotice && !m_bNowNotice)
            {
                // Ordinary chat lines use the same sequence, with a 3-second delay.
                m_trnfRoot.Find("PanelChatMessage/Message").gameObject.SetActive(false);
                m_trnfRoot.Find("PanelChatMessage/Message").GetComponent<UISprite>().color = Color.white;
                m_trnfRoot.Find("PanelChatMessage/Message/Label").GetComponent<UILabel>().text = sChat;
                m_trnfRoot.Find("PanelChatMessage/Message").GetComponent<TweenAlpha>().delay = 3.0f;    // 出現時間調整
                m_trnfRoot.Find("PanelChatMessage/Message").gameObject.SetActive(true);
            }
        }
    }
    /// <summary>
    /// ポストボックス更新
    /// </summary>
    private void UpdatePostBoxHandler(bool bNew)
    {
        // Toggles the Postbox New badge, then refreshes goods through UseGoodsUpdateHandler.
        m_trnfRoot.Find("PanelWindow/TopUI/Postbox/New").gameObject.SetActive(bNew);
        this.UseGoodsUpdateHandler();
    }
    /// <summary>
    /// ウィングのショップに移行する
    /// </summary>
    public void GoShopWing()
    {
        // Each shop jump passes main as the scene name to the matching proxy method.
        CGameProxy.Instance.GoShopWing("main");
    }
    /// <summary>
    /// ゴールドのショップに移行する
    /// </summary>
    public void GoShopGold()
    {
        CGameProxy.Instance.GoShopGold("main");
    }
    /// <summary>
    /// ダイヤのショップに移行する
    /// </summary>
    public void GoShopDiamond()
    {
        CGameProxy.Instance.GoShopDiamond("main");
    }
    /// <summary>
    /// Mobbloメニューを開く
    /// </summary>
    public void OpenMobbloMenu()
    {
        // Swaps the collapsed footer menu for the expanded one. Its scale and alpha tweens are
        // reset before activation, so it animates from its start state every time it opens.
        m_trFootBtnBox.Find("MobbloMenu1").gameObject.SetActive(false);

        Transform _transform = m_trFootBtnBox.Find("MobbloMenu2");
		
        TweenScale tScale = _transform.GetComponent<TweenScale>();
        tScale.ResetToBeginning();
        tScale.enabled = true;

        TweenAlpha tAlpha = _transform.GetComponent<TweenAlpha>();
        tAlpha.ResetToBeginning();
        tAlpha.enabled = true;

        _transform.gameObject.SetActive(true);

        
        UIButton btnMobblo = m_trFootBtnBox.Find("MobbloMenu2/ButtonMobblo").GetComponent<UIButton>();
        UIButton btnFacebook = m_trFootBtnBox.Find("MobbloMenu2/ButtonFacebook").GetComponent<UIButton>();
        UIButton btnFaq = m_trFootBtnBox.Find("MobbloMenu2/ButtonFaq").GetComponent<UIButton>();
        UIButton btnQnA = m_trFootBtnBox.Find("MobbloMenu2/ButtonQnA").GetComponent<UIButton>();
    }
    /// <summary>
    /// Mobbloメニューを閉じる
    /// </summary>
    public void CloseMobbleMenu()
    {
        // Closing swaps the two menus back with no animation.
        m_trFootBtnBox.Find("MobbloMenu1").gameObject.SetActive(true);
        m_trFootBtnBox.Find("MobbloMenu2").gameObject.SetActive(false);
    }

    /// <summary>
    /// ウェブビューを開く
    /// </summary>
    public void ShowWebView()
    {
        string sURL = string.Empty;
        // The URL is chosen by the clicked button's name, so this must also run from a click.
        // Params sets an object name and a method name on the proxy's web-view helper before
        // ShowWebView is called.
        switch (UIButton.current.name)
        {
            case "ButtonFacebook":
                sURL = "https://social.example/game-page";
                break;
            case "ButtonFaq":
                sURL = "https://support.example/hc/ja";
                break;
            case "ButtonQnA":
                sURL = "https://support.example/hc/ja/requests/new";
                break;
        }
        CGameProxy.Instance.Mobblo.Params("obj", "MainController");
        CGameProxy.Instance.Mobblo.Params("method", "ShowWebViewHandler");
        CGameProxy.Instance.Mobblo.ShowWebView(sURL);
    }

    /// <summary>
    /// ギルド掲示板へ
    /// </summary>
    public void OpenGuildMessage()
    {
        // Records main as the previous scene, then calls the proxy's GetMyGuildInfo.
        CGameProxy.Instance.PreviousSceneName = "main";
        CGameProxy.Instance.GetMyGuildInfo();
    }

    /// <summary>
    /// チャット開く（チャット画面を開いた時は通知非表示）
    /// </summary>
    public void OpenChat()
    {
        // Stops the chat icon's scale tween and snaps it back to scale 1. It then opens PanelChat
        // and hides the notification bubble.
        m_nScene = 11;
        var go = m_trnfRoot.Find("PanelWindow/TopUI/Chat");
        var tc = go.GetComponent<TweenScale>();
        tc.enabled = false;
        go.localScale = new Vector3(1, 1, 1);

        var manager = ChatManager.instance;
        Transform trnfPanelChat = m_trnfRoot.Find("PanelChat");
        trnfPanelChat.gameObject.SetActive(true);
        m_trnfRoot.Find("PanelChatMessage/Message").gameObject.SetActive(false);//通知非表示

        // With GuildCode 0, only the world window, the channel button and the world toggle are
        // shown. Any other code enables the guild toggle and leaves the window layout as it was.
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

        UpdateChannelNameLabel(ChatManager.instance.worldChannel.worldChannelNo);

        manager.worldChannel.RefreshChatWindow();
        manager.guildChannel.RefreshChatWindow();


        // ちゃんと接続していたらギルドチャンネル番号を再確認して接続
        // 接続していなかったら初期化して接続
        if(manager.connected)
        {
            // When connected, the guild channel is changed only if the new guild number is valid
            // and the current one is invalid or different. PanelIndicator2 is shown whenever
            // Change is called. All other cases leave the connection as it is.
            long lCurGdNo = manager.guildChannel.guildNo;
            long lNewGdNo = CGameProxy.Instance.GuildCode;
            if(!GuildChatChannel.IsValidGuildNo(lCurGdNo) && GuildChatChannel.IsValidGuildNo(lNewGdNo))
            {
                manager.guildChannel.Change(lNewGdNo);
                m_trnfRoot.Find("PanelIndicator2").gameObject.SetActive(true);
            }
            else if(GuildChatChannel.IsValidGuildNo(lCurGdNo) && GuildChatChannel.IsValidGuildNo(lNewGdNo) && (lCurGdNo != lNewGdNo))
            {
                manager.guildChannel.Change(lNewGdNo);
                m_trnfRoot.Find("PanelIndicator2").gameObject.SetActive(true);
            }            
        }
        else
        {
            // When not connected, Init receives the world channel number and GuildCode (held in
            // lPlayerID). The channel label is then refreshed again and the indicator is shown.
            int lWorldChannelNo = ChatManager.instance.worldChannel.worldChannelNo;
            long lPlayerID = CGameProxy.Instance.GuildCode;
            manager.Init(lWorldChannelNo, lPlayerID);
            UpdateChannelNameLabel( lWorldChannelNo );
            m_trnfRoot.Find("PanelIndicator2").gameObject.SetActive(true);
        }
    }

    private void UpdateChannelNameLabel(int nWorldChannelNo)
    {
        Transform trnfPanelChat = m_trnfRoot.Find("PanelChat");
        UILabel channelLabel = trnfPanelChat.Find("Chat Top/Label").GetComponent<UILabel>();
        // The label is cleared first, so the guild tab or an invalid channel number leaves it
        // empty. World channel 3 shows Ch.3.
        channelLabel.text = string.Empty;
        if(trnfPanelChat.Find("Chat Top/ChatWorld").GetComponent<UIToggle>().value)
        {
            // ワールドチャンネルだった場合はチャンネルNo
            if(WorldChatChannel.IsValidWorldChannelNo(nWorldChannelNo))
            {
                channelLabel.text = string.Format("Ch.{0}",nWorldChannelNo);
            }
        }
    }

    // サーバからギルド表示でチャット開く　　
    private void GetMyInfoFinishHandler()
    {
        Transform trnfPanelChat = m_trnfRoot.Find("PanelChat");
        // Reloads proxy state before reading GuildCode, then applies the same window layout as
        // OpenChat. It does not touch m_nScene or the chat connection.
        CGameProxy.Instance.Reload();
        m_trnfRoot.Find("PanelChatMessage/Message").gameObject.SetActive(false); //通知非表示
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
        // Resets m_nScene to 0 and hides the chat panel; the chat connection is left as it is.
        m_nScene = 0;
        m_trnfRoot.Find("PanelChat").gameObject.SetActive(false);
    }
}
