/*
 * Runs the free-play UI: pause and resume, the result popup with its delayed reward reveal and
 * alarm, and the buttons that leave for another battle, the main scene or a retry. Start caches
 * panels, the CFreePlayer and sound clips. OpenFinishPopup fills the result panel. On success,
 * StartDisplayBoxItem reveals the reward after a delay and then opens any alarm. OpenPauseMenu
 * records the visibility of two effects and freezes time, and ContinueBattle restores both.
 */
#region using
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

#endregion

public class CFreeUIController : MonoBehaviour
{
    #region Fields
    Transform m_panelBg;
    /// <summary>
    /// m_trnfAlert sits under GameTextPanel. m_trnfAlrt is the top-level PanelAlert that Alert and
    /// AlertClose use.
    /// </summary>
    Transform m_trnfAlert;
    Transform m_trnfAlrt;
    Transform m_trnfPause;

    CFreePlayer m_player;

    bool m_bSuccess;

    AssetBundle m_bundleSnds;
    AudioClip m_auGraph;
    AudioClip m_auItem;
    AudioClip m_auLvlUp;
    AudioClip m_auRank;
    AudioClip m_auSelRewds;

    UILabel[] m_arrUiLbl;

    /// <summary>
    /// Whether each ready effect was showing when the pause menu opened, so ContinueBattle can put
    /// it back.
    /// </summary>
    bool m_bCrt;
    bool m_bSk;

    int m_nSeq = 1;

    List<Transform> m_itemList = new List<Transform>();
    #endregion

    #region NGUI Methods
    // Use this for initialization
    void Start()
    {
        m_panelBg = transform.Find("PanelBg");
        m_trnfAlert = transform.Find("GameTextPanel/PanelAlert");
        m_trnfAlrt = transform.Find("PanelAlert");
        m_trnfPause = transform.Find("GameTextPanel/Pause");

        // Expects the FreePlayer object to carry a CFreePlayer already when Start runs.
        m_player = GameObject.Find("FreePlayer").GetComponent<CFreePlayer>();

        m_bundleSnds = CGameProxy.Instance.GetAssetBundle("Sounds001.unity3d");
        m_auGraph = m_bundleSnds.Load("001_dg_graph_002", typeof(AudioClip)) as AudioClip;
        m_auItem = m_bundleSnds.Load("001_dg_itemopen_001", typeof(AudioClip)) as AudioClip;
        m_auLvlUp = m_bundleSnds.Load("001_dg_levelup_001", typeof(AudioClip)) as AudioClip;
        m_auRank = m_bundleSnds.Load("001_dg_stamp_001", typeof(AudioClip)) as AudioClip;
        m_auSelRewds = m_bundleSnds.Load("001_dg_rewardselect_001", typeof(AudioClip)) as AudioClip;
    }

    void OnDestroy()
    {
        if (CGameProxy.Instance != null)
        {
        }
    }

    #endregion

    #region Use Method



    public void Attack()
    {
        CFreePlayer p = GameObject.FindWithTag("Player").GetComponent<CFreePlayer>();
        p.Attack();
    }

    /// <summary>
    /// For a tween's finish callback, where UITweener.current is the tween that just ended. The
    /// object is hidden and the tween is rearmed, so it replays from the start when the object is
    /// shown again.
    /// </summary>
    public void ResetTweener3()
    {
        UITweener.current.gameObject.SetActive(false);
        UITweener.current.ResetToBeginning();
        UITweener.current.enabled = true;
    }

    /// <summary>
    /// Like ResetTweener3, but rearms both a TweenPosition and a TweenScale on the object.
    /// </summary>
    public void ResetTweener2()
    {
        Transform trnfTmp = UITweener.current.transform;
        trnfTmp.gameObject.SetActive(false);
        trnfTmp.GetComponent<TweenPosition>().ResetToBeginning();
        trnfTmp.GetComponent<TweenPosition>().enabled = true;

        trnfTmp.GetComponent<TweenScale>().ResetToBeginning();
        trnfTmp.GetComponent<TweenScale>().enabled = true;
    }

    /// <summary>
    /// Needs at least two TweenScale components and a TweenAlpha, indexed in component order.
    /// </summary>
    public void ResetTweener4()
    {
        Transform trnfTmp = UITweener.current.transform;
        trnfTmp.gameObject.SetActive(false);
        trnfTmp.GetComponents<TweenScale>()[0].ResetToBeginning();
        trnfTmp.GetComponents<TweenScale>()[0].enabled = true;

        trnfTmp.GetComponents<TweenScale>()[1].ResetToBeginning();
        trnfTmp.GetComponents<TweenScale>()[1].enabled = true;

        trnfTmp.GetComponent<TweenAlpha>().ResetToBeginning();
        trnfTmp.GetComponent<TweenAlpha>().enabled = true;
    }

    public void Summon()
    {
        CFreePlayer p = GameObject.Find("FreePlayer").GetComponent<CFreePlayer>();
        p.Summon();
    }

    public void Pause()
    {

    }

    /// <summary>
    /// Resumes time and plays the result panel's top and bottom slides in reverse.
    /// </summary>
    public void Continue()
    {
        Time.timeScale = 1;
        Transform trnfTmp = transform.Find("PanelFResult");
        Transform trnfTopBg = trnfTmp.Find("TopBg");
        Transform trnfBottomBg = trnfTmp.Find("BottomBg");

        TweenPosition tp1 = trnfTopBg.GetComponent<TweenPosition>();
        tp1.PlayReverse();
        tp1.enabled = true;

        TweenPosition tp2 = trnfBottomBg.GetComponent<TweenPosition>();
        tp2.PlayReverse();
        tp2.enabled = true;
    }

    public void QuitGame()
    {

    }

    /// <summary>
    /// nKeyCd picks the box sprite. On success, the bonus row shows and the reward is prepared but
    /// hidden (Item and Lock both off) until StartDisplayBoxItem reveals it. On failure, the lock
    /// shows instead. Gold, the count of item 10000 against MaxMagicCount, play time and the count
    /// of item 10200 out of 10 are written in both cases.
    /// </summary>
    public void OpenFinishPopup(string sSucYn, int nKeyCd, int nGold, int nMgc, int nItemCd, int nItemCnt, CHeroVO heroVO, int nAlarm)
    {
        Transform trnfTmp = transform.Find("GameTextPanel/PanelSuccess");
        Transform trnfRslBox = trnfTmp.Find("ResultBox");

        Transform trnfItem1 = trnfTmp.Find("Item1");
        trnfItem1.GetComponent<UISprite>().spriteName = "field_box_" + nKeyCd;

        if (sSucYn == "Y")
        {
            trnfRslBox.Find("SucBns").gameObject.SetActive(true);


            trnfItem1.Find("Item").gameObject.SetActive(false);
            trnfItem1.Find("Lock").gameObject.SetActive(false);


            Transform trnfHero = trnfItem1.Find("Item/Hero");
            Transform trnfImg = trnfItem1.Find("Item/Img");


            // A hero reward shows a portrait. The frame comes from the attribute type, and the
            // atlas from the first three characters of the image name. The portrait is drawn one
            // depth above the hero sprite.
            if (heroVO != null)
            {
                trnfImg.gameObject.SetActive(false);
                trnfHero.gameObject.SetActive(true);

                int nDepth = trnfHero.GetComponent<UISprite>().depth;

                Transform trnfFrame = trnfHero.Find("Frame");
                trnfFrame.GetComponent<UISprite>().spriteName = "team_slot_fram_" + heroVO.AttributeType;
                
                Transform trnfCharc = trnfHero.Find("Charc").transform;
                UISprite uiSpr = trnfCharc.GetComponent<UISprite>();
                uiSpr.atlas = CGameProxy.Instance.GetAssetBundle("UICharacters.unity3d").Load("UICharacter" + heroVO.Character.imageName.Substring(0, 3),typeof(UIAtlas)) as UIAtlas;
                uiSpr.spriteName = heroVO.Character.imageName;
                uiSpr.depth = nDepth + 1;
                // The first maxEnchant of seven star slots are shown. With maxEnchant 4, S1–S4
                // show and S5–S7 hide. The stars' depths start 100 above the hero sprite, so they
                // draw over the portrait.
                for (int i = 0; i < 7; i++)
                {
                    Transform t = trnfHero.Find("Charc/S" + (i + 1));
                    if (i < heroVO.Character.maxEnchant)
                    {
                        t.gameObject.SetActive(true);
                        t.GetComponent<UISprite>().spriteName = "ico_star_bg";
                        t.GetComponent<UISprite>().depth = nDepth + 100 + i;
                    }
                    else
                    {
                        t.gameObject.SetActive(false);
                    }
                }
            }
            else
            {
                trnfImg.gameObject.SetActive(true);
                trnfHero.gameObject.SetActive(false);
                UISprite uiSpr = trnfImg.GetComponent<UISprite>();
                UILabel uiLbl = trnfImg.Find("Label").GetComponent<UILabel>();

                // Only codes 0 and 10000 set the sprite and label. Other codes leave them as they
                // are.
                switch (nItemCd)
                {
                    case 0:
                        uiSpr.spriteName = "gold";
                        uiLbl.text = "ゴールド " + nItemCnt;
                        break;
                    case 10000:
                        CItemVO itemVO = CGameProxy.Instance.GetItemVO(nItemCd);
                        uiSpr.spriteName = "jewel";
                        uiLbl.text = itemVO.ItemName + " " + nItemCnt;
                        break;
                }
            }
        }
        else
        {
            trnfRslBox.Find("SucBns").gameObject.SetActive(false);


            trnfItem1.Find("Item").gameObject.SetActive(false);
            trnfItem1.Find("Lock").gameObject.SetActive(true);
        }

        trnfRslBox.Find("Gold").GetComponent<UILabel>().text = nGold.ToString("#,##0");

        CItemVO cmTickVO = null;
        int nCurCnt = 0;
        cmTickVO = CGameProxy.Instance.GetItemVO(10000);
        if (cmTickVO != null)
        {
            nCurCnt = cmTickVO.Count;
        }

        int nMaxCount = CGameProxy.Instance.AccountLevelVO.MaxMagicCount;
        // Once the count reaches the maximum, NGUI color markup shows the text in red. nMgc 3,
        // count 50 and max 50 give "[FF0000]+3 (50/50)[-]".
        if (nCurCnt >= nMaxCount)
        {
            trnfRslBox.Find("Jewel").GetComponent<UILabel>().text = "[FF0000]+" + nMgc.ToString("###,##0") + " (" + nCurCnt.ToString("#,##0") + "/" + nMaxCount.ToString("###,##0") + ")[-]";
        }
        else
        {
            trnfRslBox.Find("Jewel").GetComponent<UILabel>().text = "+" + nMgc.ToString("###,##0") + " (" + nCurCnt.ToString("#,##0") + "/" + nMaxCount.ToString("###,##0") + ")";
        }
        trnfRslBox.Find("Time").GetComponent<UILabel>().text = CGameProxy.Instance.PlayTimeString;

        int nTmpSceneNum = (CGameProxy.Instance.SceneVO.SceneNo - 1) / 3 + 1;

        int nTickCnt = 0;
        cmTickVO = CGameProxy.Instance.GetItemVO(10200);
        if (cmTickVO != null)
        {
            nTickCnt = cmTickVO.Count;
        }

        Transform trnfBtnBattle = trnfTmp.Find("ButtonBattle/Sprite");
        trnfBtnBattle.Find("Label").GetComponent<UILabel>().text =   nTickCnt + "/10";

        m_panelBg.gameObject.SetActive(true);
        trnfTmp.gameObject.SetActive(true);
        // On success the reward shows first and any alarm follows it. On failure a positive nAlarm
        // opens the alarm at once.
        if (sSucYn == "Y")
        {
            StartCoroutine(StartDisplayBoxItem(nItemCd, nAlarm));
        }
        else if (nAlarm > 0)
        {
            OpenAlarm();
        }
    }

    public void OpenAlarm()
    {
        // Removing before adding keeps CloseAlarm registered once, however often the alarm opens.
        UIButton uiBtn = transform.Find("PanelAlarm/Sprite/ButtonClose").GetComponent<UIButton>();
        EventDelegate.Remove(uiBtn.onClick, CloseAlarm);
        EventDelegate.Add(uiBtn.onClick, CloseAlarm);
        transform.Find("PanelAlarm").gameObject.SetActive(true);
    }

    public void CloseAlarm()
    {
        transform.Find("PanelAlarm").gameObject.SetActive(false);
    }

    /// <summary>
    /// After 1.5 s the reward appears. Codes of 10101 and above show the Hero child, and lower
    /// codes show Img. The box sprite becomes "blank", and any alarm follows one second later.
    /// </summary>
    IEnumerator StartDisplayBoxItem(int nItemCd, int nAlarm)
    {
        yield return new WaitForSeconds(1.5f);

        Transform trnfItem1 = transform.Find("GameTextPanel/PanelSuccess/Item1/Item");
        trnfItem1.parent.Find("free_box").gameObject.SetActive(true);
        if (nItemCd >= 10101)
        {
            trnfItem1.Find("Hero").gameObject.SetActive(true);
        }
        else
        {
            trnfItem1.Find("Img").gameObject.SetActive(true);
        }

        trnfItem1.parent.GetComponent<UISprite>().spriteName = "blank";
        trnfItem1.gameObject.SetActive(true);

        if (nAlarm > 0)
        {
            yield return new WaitForSeconds(1.0f);
            OpenAlarm();
        }
    }

    /// <summary>
    /// When there are none of item 10200, the alert shows instead of entering a battle. Otherwise
    /// the scene number splits into a group and a position, three scenes per group: scene 5 enters
    /// group 2, position 2.
    /// </summary>
    public void GoBattle()
    {
        int nTmpSceneNum = (CGameProxy.Instance.SceneVO.SceneNo - 1) / 3 + 1;
        int nTickCnt = 0;
        CItemVO cmTickVO = CGameProxy.Instance.GetItemVO(10200);
        if (cmTickVO != null)
        {
            nTickCnt = cmTickVO.Count;
        }

        if (nTickCnt == 0)
        {
            Alert("チケットが不足しています。");
        }
        else
        {
            Transform trnfLoad = transform.Find("Panel/Loading");
            UISprite uiSprLoad = trnfLoad.GetComponent<UISprite>();
            CGameProxy.Instance.SetLoadingSprite(uiSprLoad);
            trnfLoad.gameObject.SetActive(true);
            
            m_panelBg.gameObject.SetActive(false);
            transform.Find("GameTextPanel/PanelSuccess").gameObject.SetActive(false);
            CGameProxy.Instance.EnterFreeBattle(nTmpSceneNum, (CGameProxy.Instance.SceneVO.SceneNo - 1) % 3 + 1);
        }
    }

    public void GoMapArea()
    {
        // Resets heroes before loading the main scene. GoMain and Exit load it without this reset,
        // and Exit also restores the time scale.
        CGameProxy.Instance.ResetHeroes();

        GameObject.Find("GameController").audio.clip = m_bundleSnds.Load("001_main_bgm_003", typeof(AudioClip)) as AudioClip;
        CGameProxy.Instance.ExeLoadLevelAsync("main");
    }

    public void Retry()
    {
        CGameProxy.Instance.ContiueFreeBattle(true);

    }

    public void GoMain()
    {
        GameObject.Find("GameController").audio.clip = m_bundleSnds.Load("001_main_bgm_003", typeof(AudioClip)) as AudioClip;
        CGameProxy.Instance.ExeLoadLevelAsync("main");
    }

    public void OpenPauseMenu()
    {
        m_panelBg.gameObject.SetActive(true);
        m_trnfPause.gameObject.SetActive(true);

        // Visibility is saved before hiding, so ContinueBattle restores exactly what was showing.
        m_bCrt = transform.Find("Panel/GageCrt/GameCrt_FX_ready").gameObject.activeSelf;
        m_bSk = transform.Find("Panel/SkillFrame/One/main_sk_fx_light").gameObject.activeSelf;
        if (m_bCrt)
        {
            transform.Find("Panel/GageCrt/GameCrt_FX_ready").gameObject.SetActive(false);
        }

        if (m_bSk)
        {
            transform.Find("Panel/SkillFrame/One/main_sk_fx_light").gameObject.SetActive(false);
        }

        GameObject.Find("GameController").audio.Pause();
        // A time scale of 0 freezes scaled time, such as WaitForSeconds, until ContinueBattle,
        // Continue or Exit sets it back to 1.
        Time.timeScale = 0;
    }

    public void ContinueBattle()
    {
        m_panelBg.gameObject.SetActive(false);
        m_trnfPause.gameObject.SetActive(false);

        transform.Find("Panel/GageCrt/GameCrt_FX_ready").gameObject.SetActive(m_bCrt);
        transform.Find("Panel/SkillFrame/One/main_sk_fx_light").gameObject.SetActive(m_bSk);

        // Music resumes only when the BGM setting is "Y".
        if (CGameProxy.Instance.BGM == "Y")
        {
            GameObject.Find("GameController").audio.Play();
        }
        Time.timeScale = 1;
    }

    public void Exit()
    {
        Time.timeScale = 1;
        GameObject.Find("GameController").audio.clip = m_bundleSnds.Load("001_main_bgm_003", typeof(AudioClip)) as AudioClip;
        CGameProxy.Instance.ExeLoadLevelAsync("main");
    }

    /// <summary>
    /// Shows the message in the top-level alert panel until AlertClose hides it.
    /// </summary>
    private void Alert(string sMsg)
    {
        m_trnfAlrt.gameObject.SetActive(true);
        UILabel lbl = m_trnfAlrt.Find("Bg/Sprite/Label").GetComponent<UILabel>();
        lbl.text = sMsg;
    }

    public void AlertClose()
    {
        m_trnfAlrt.gameObject.SetActive(false);
    }


    #endregion
}
