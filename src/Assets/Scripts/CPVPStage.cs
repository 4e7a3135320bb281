/*
 * Runs a best-of-three hero duel scene. It builds the UI root, gets both decks (from the shared
 * game proxy for ExPvp, or by asking the proxy to start a match), then plays the rounds one hero
 * pair at a time. The proxy answers through two events, attached in Start and detached in
 * OnDestroy: StartPvpFinish delivers the enemy deck for display, and SavePvpResultFinish delivers
 * the score figures for the final screen. Between rounds the UI calls StartRound to order the
 * player's heroes, then AddGameResult and GoNextState to record each round and either advance or
 * finish. Round state lives in fields that nothing here resets, so one instance serves one match.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CPVPStage : MonoBehaviour {
    private const int MAX_GM_CNT = 3;

    private Transform m_trnfRoot;
    private Transform m_trnfPlayer;
    private Transform m_trnfEnemy;
    /// <summary>
    /// Each slot holds the hero for the round of the same index; both arrays are replaced as a
    /// whole in Start or StartPvpFinishHandler.
    /// </summary>
    private CHeroVO[] m_arrHero = new CHeroVO[3];
    private CHeroVO[] m_arrEnemy = new CHeroVO[3];
    private bool m_bStart;
    /// <summary>
    /// Per-round outcome: 1 for a win, -1 for a loss, 0 for a round not played. SavePvpResult joins
    /// these values and GoNextState sums them.
    /// </summary>
    private int[] m_nArrRslt = new int[3];
    private int m_nCnt;
    /// <summary>
    /// Zero-based round index, advanced only by GoNextState; DisplayRound receives it plus one as
    /// the round number.
    /// </summary>
    private int m_nCurIdx;
    private int m_nWinCnt;
    private int m_nLoseCnt;
    /// <summary>
    /// Set at the end of Start and used by DisplayHero to load character atlases.
    /// </summary>
    private AssetBundle m_bundleUIChar;

    public CHeroVO[] HeroList { get { return m_arrHero; } }
    public CHeroVO[] EnemyList { get { return m_arrEnemy; } }
    public int[] ResultList { get { return m_nArrRslt; } }
    public int CurrentIndex { get { return m_nCurIdx; } }

    void Awake() {
        // The instance is renamed "UI Root" because several methods later reach the controller
        // through GameObject.Find("UI Root").
        m_trnfRoot = Instantiate(CGameProxy.Instance.GetAssetBundle("UIRoots.unity3d").Load("UI Root Pvp", typeof(Transform)), new Vector3(0, 0, 0), Quaternion.identity) as Transform;
        m_trnfRoot.name = "UI Root";
    }

    void Start() {
        AssetBundle _abSound = CGameProxy.Instance.GetAssetBundle("Sounds001.unity3d");
        Camera.main.audio.clip = _abSound.Load("001_pvp_room_001", typeof(AudioClip)) as AudioClip;
        // The clip is always assigned, but it plays only when the BGM setting is "Y".
        if (CGameProxy.Instance.BGM == "Y") Camera.main.audio.Play();

        m_trnfPlayer = GameObject.Find("PVPPlayer").transform;
        m_trnfEnemy = GameObject.Find("PVPEnemy").transform;

        // The handlers are attached before StartPvp is requested below, so they are in place for
        // its reply.
        CGameProxy.Instance.StartPvpFinish += StartPvpFinishHandler;
        CGameProxy.Instance.SavePvpResultFinish += SavePvpResultFinishHandler;

        // ExPvp skips the proxy request and starts round display at once with the ExPvp deck and
        // friend list. With no remaining count a confirm dialog is shown instead. Otherwise the
        // match is requested with argument 0.
        if (CGameProxy.Instance.IsExPvp == true) {
            //+++ ExPvp 전체 진행.
            m_arrHero = CGameProxy.Instance.ExPvpDeck;
            m_arrEnemy = CGameProxy.Instance.FriendHeroList;
            StartCoroutine("StartDisplayRound");
        } else if (CGameProxy.Instance.CurrentPvpArea.PvpAccountVO.CurrentAppCount == 0) {
            CPVPUIController _ctrlPvP = m_trnfRoot.GetComponent<CPVPUIController>();
            _ctrlPvP.Confirm("チケットが不足しています。\nダイヤ1個を使用して挑戦しますか？");
        } else {
            CGameProxy.Instance.StartPvp(0);
        }

        m_bundleUIChar = CGameProxy.Instance.GetAssetBundle("UICharacters.unity3d");
    }

    /// <summary>
    /// Requests the match with argument 1 only when at least one diamond is held; otherwise it
    /// shows an alert and sends no request.
    /// </summary>
    public void GoPvpUseDia() {
        CPVPUIController _ctrlPvP = m_trnfRoot.GetComponent<CPVPUIController>();
        if (CGameProxy.Instance.CurrentDiamond < 1) {
            _ctrlPvP.Alert("ダイヤが不足しています。");
        } else {
            CGameProxy.Instance.StartPvp(1);
        }
    }

    void OnDestroy() {
        // Detaching only when the proxy still exists; a handler left attached would call into this
        // destroyed stage.
        if (CGameProxy.Instance != null) {
            CGameProxy.Instance.SavePvpResultFinish -= SavePvpResultFinishHandler;
            CGameProxy.Instance.StartPvpFinish -= StartPvpFinishHandler;
        }
    }

    /// <summary>
    /// An idle reply and a null enemy list each show their own screen and stop here, leaving the
    /// decks untouched.
    /// </summary>
    void StartPvpFinishHandler(CHeroVO[] enmyHeroList, bool bIdel) {
        CPVPUIController _ctrlPvP = m_trnfRoot.GetComponent<CPVPUIController>();

        if (bIdel == true) {
            _ctrlPvP.DisplayIdle();
            return;
        }

        if (enmyHeroList == null) {
            _ctrlPvP.DisplayNoEnemy();
            return;
        }

        m_arrHero = CGameProxy.Instance.PvpDeck;
        m_arrEnemy = enmyHeroList;


        // Each slot is compared with the other two slots, (i+1)%3 and (i+2)%3. A neighbour with
        // the same attribute adds 5. A neighbour whose attribute equals (own+4)%5, one below
        // modulo 5, adds 10. Example: attributes 2, 2, 1 give slot 0 5+10 = 15, stored as 0.15.
        // Only the neighbour is null-checked; the slot itself is dereferenced.
        for (int nLoop = 0; nLoop < 3; nLoop++) {
            int nAttBonus = 0;
            int nEffBonus = 0;
            for (int nInner = 0; nInner < 2; nInner++) {
                int nNext = (nLoop + (nInner + 1)) % 3;

                if (m_arrHero[nNext] != null) {
                    if (m_arrHero[nLoop].AttributeType == m_arrHero[nNext].AttributeType) {
                        nAttBonus = nAttBonus + 5;
                    } else if ((m_arrHero[nLoop].AttributeType + 4) % 5 == m_arrHero[nNext].AttributeType) {
                        nAttBonus = nAttBonus + 10;
                    }
                }

                if (m_arrEnemy[nNext] != null) {
                    if (m_arrEnemy[nLoop].AttributeType == m_arrEnemy[nNext].AttributeType) {
                        nEffBonus = nEffBonus + 5;
                    } else if ((m_arrEnemy[nLoop].AttributeType + 4) % 5 == m_arrEnemy[nNext].AttributeType) {
                        nEffBonus = nEffBonus + 10;
                    }
                }
            }
            m_arrHero[nLoop].FiveElemBuff = nAttBonus / 100f;
            m_arrEnemy[nLoop].FiveElemBuff = nEffBonus / 100f;
        }

        // Only items with IsUse set apply. "A" sets attack and "D" sets defence on all three
        // player heroes. A later item with the same effect overwrites an earlier one, and any
        // other effect code is ignored.
        for (int nLoop = 0; nLoop < CGameProxy.Instance.PvpPassiveItemList.Count; nLoop++) {
            CGameItemVO itemVO = CGameProxy.Instance.PvpPassiveItemList[nLoop];
            if (itemVO.IsUse == true) {
                switch (itemVO.Effect) {
                    case "A": {
                            // All 공격력 
                            m_arrHero[0].PassiveAttack = itemVO.Value;
                            m_arrHero[1].PassiveAttack = itemVO.Value;
                            m_arrHero[2].PassiveAttack = itemVO.Value;
                        }
                        break;
                    case "D": {
                            // All 방어력.
                            m_arrHero[0].PassiveDefence = itemVO.Value;
                            m_arrHero[1].PassiveDefence = itemVO.Value;
                            m_arrHero[2].PassiveDefence = itemVO.Value;
                        }
                        break;
                }
            }
        }
        _ctrlPvP.DisplayPvpDeck(enmyHeroList);
    }


    /// <summary>
    /// Exchanges two player slots; the enemy order is never changed.
    /// </summary>
    private void SwapHero(int nIdx1, int nIdx2) {
        CHeroVO _heroVO = m_arrHero[nIdx1];
        m_arrHero[nIdx1] = m_arrHero[nIdx2];
        m_arrHero[nIdx2] = _heroVO;
    }

    /// <summary>
    /// Selection sort on 1-based slot choices: pass k finds the value k+1 at or after position k
    /// and swaps it, and the matching hero, into position k. Example: [3,1,2] swaps slots 0 and 1
    /// to give [1,3,2], then swaps slots 1 and 2 to give [1,2,3]. The hero marked 1 now leads. nArr
    /// is changed in place, and values outside 1..3 leave their slots unmoved.
    /// </summary>
    public void StartRound(int[] nArr) {
        for (int nIdx = 0; nIdx < 2; nIdx++) {
            for (int nLoop = nIdx; nLoop < 3; nLoop++) {
                if (nArr[nLoop] - 1 == nIdx) {
                    int nOrg = nArr[nLoop];
                    nArr[nLoop] = nArr[nIdx];
                    nArr[nIdx] = nOrg;
                    SwapHero(nIdx, nLoop);
                }
            }
        }
        StartCoroutine("StartDisplayRound");
    }

    /// <summary>
    /// Waits 0.2 seconds, shows the current pair with a 1-based round number, then chains into
    /// StartNextPlay.
    /// </summary>
    IEnumerator StartDisplayRound() {
        yield return new WaitForSeconds(0.2f);
        CPVPUIController _ctrlPvP = m_trnfRoot.GetComponent<CPVPUIController>();
        _ctrlPvP.DisplayRound(m_arrHero[m_nCurIdx], m_arrEnemy[m_nCurIdx], m_nCurIdx + 1);
        StartCoroutine("StartNextPlay");
    }

    /// <summary>
    /// Records the outcome in the current round's slot; this path has no draw, so every call adds
    /// to exactly one counter.
    /// </summary>
    public void AddGameResult(bool bWin) {
        CPVPUIController _ctrlPvP = GameObject.Find("UI Root").GetComponent<CPVPUIController>();
        if (bWin == true) {
            m_nArrRslt[m_nCurIdx] = 1;
            m_nWinCnt++;
            _ctrlPvP.DisplayResult(true);
        } else {
            m_nArrRslt[m_nCurIdx] = -1;
            m_nLoseCnt++;
            _ctrlPvP.DisplayResult(false);
        }

        //-- 카메라 초기화
        GameObject.Find("Main Camera").GetComponent<Camera>().enabled = true;
    }

    /// <summary>
    /// Colon-joined strings in slot order. For example, winning the first two rounds sends "1:1:0"
    /// as the result.
    /// </summary>
    private void SavePvpResult() {

        string strRslt = m_nArrRslt[0] + ":" + m_nArrRslt[1] + ":" + m_nArrRslt[2];
        string strEnmHero = m_arrEnemy[0].HeroNo + ":" + m_arrEnemy[1].HeroNo + ":" + m_arrEnemy[2].HeroNo;
        string strMyHero = m_arrHero[0].HeroNo + ":" + m_arrHero[1].HeroNo + ":" + m_arrHero[2].HeroNo;

        CGameProxy.Instance.SavePvpResult(strRslt, strEnmHero, strMyHero);
    }

    void SavePvpResultFinishHandler(int nAcqScr, int nAcqSPt, int nAlarm) {
        DisplayFinalResult(nAcqScr, nAcqSPt, nAlarm);
    }

    /// <summary>
    /// Overall Win needs strictly more wins than losses; any other count shows Lose.
    /// </summary>
    void DisplayFinalResult(int nAcqScr, int nAcqSPt, int nAlarm) {
        CPVPUIController _ctrlPvP = GameObject.Find("UI Root").GetComponent<CPVPUIController>();
        Transform trnfResult = m_trnfRoot.Find("PanelResult");

        if (m_nWinCnt > m_nLoseCnt) {
            trnfResult.Find("ResultBg").GetComponent<UISprite>().spriteName = "pvpresults_win_effect";
            trnfResult.Find("ResultBg/Label").GetComponent<UILabel>().text = "[FF9E10]Win!![-]";
            _ctrlPvP.PlayEffectSound(6);
        } else {
            trnfResult.Find("ResultBg").GetComponent<UISprite>().spriteName = "pvpresults_lose_effect";
            trnfResult.Find("ResultBg/Label").GetComponent<UILabel>().text = "[DA0707]Lose[-]";
            _ctrlPvP.PlayEffectSound(7);
        }

        // Fills panels Round1 to Round3. The loser's side of a played round is dimmed, and an
        // unplayed round gets empty labels.
        for (int nLoop = 0; nLoop < 3; nLoop++) {
            Transform trnfResultInfo = trnfResult.Find("Round" + (nLoop + 1));

            DisplayHero(trnfResultInfo.Find("Hero/Charc"), m_arrHero[nLoop]);
            DisplayHero(trnfResultInfo.Find("EHero/Charc"), m_arrEnemy[nLoop]);

            if (m_nArrRslt[nLoop] == 1) {
                trnfResultInfo.Find("Label1").GetComponent<UILabel>().text = "[FFD250]Win[-]";
                trnfResultInfo.Find("Label2").GetComponent<UILabel>().text = "[FF0000]Lose[-]";
                trnfResultInfo.Find("EHero/Dim").gameObject.SetActive(true);
            } else if (m_nArrRslt[nLoop] == -1) {
                trnfResultInfo.Find("Label1").GetComponent<UILabel>().text = "[FF0000]Lose[-]";
                trnfResultInfo.Find("Label2").GetComponent<UILabel>().text = "[FFD250]Win[-]";
                trnfResultInfo.Find("Hero/Dim").gameObject.SetActive(true);
            } else {
                trnfResultInfo.Find("Label1").GetComponent<UILabel>().text = string.Empty;
                trnfResultInfo.Find("Label2").GetComponent<UILabel>().text = string.Empty;
            }

            //속성 보정 %
            int nAttBonus = 0;
            int nEffBonus = 0;
            for (int nInner = 0; nInner < 2; nInner++) {
                int nNext = (nLoop + (nInner + 1)) % 3;

                if (m_arrHero[nNext] != null) {
                    if (m_arrHero[nLoop].AttributeType == m_arrHero[nNext].AttributeType) {
                        nAttBonus = nAttBonus + 5;
                    } else if ((m_arrHero[nLoop].AttributeType + 4) % 5 == m_arrHero[nNext].AttributeType) {
                        nAttBonus = nAttBonus + 10;
                    }
                }

                if (m_arrEnemy[nNext] != null) {
                    if (m_arrEnemy[nLoop].AttributeType == m_arrEnemy[nNext].AttributeType) {
                        nEffBonus = nEffBonus + 5;
                    } else if ((m_arrEnemy[nLoop].AttributeType + 4) % 5 == m_arrEnemy[nNext].AttributeType) {
                        nEffBonus = nEffBonus + 10;
                    }
                }
            }

            trnfResultInfo.Find("Hero/Frame/Per").GetComponent<UILabel>().text = string.Format(m_arrHero[nLoop].AttributeColor, nAttBonus + "%");
            trnfResultInfo.Find("EHero/Frame/Per").GetComponent<UILabel>().text = string.Format(m_arrEnemy[nLoop].AttributeColor, nEffBonus + "%");
        }

        Transform trnfResultCont = trnfResult.Find("ResultInfo");

        // ExPvp hides the score block and shows only Button230; a normal match fills score, streak
        // and summon points out of 500, and shows the other two buttons.
        if (CGameProxy.Instance.IsExPvp == true) {
            trnfResultCont.gameObject.SetActive(false);
            trnfResult.Find("Button230").gameObject.SetActive(true);
            trnfResult.Find("ButtonOk").gameObject.SetActive(false);
            trnfResult.Find("ButtonCon").gameObject.SetActive(false);
        } else {
            trnfResultCont.Find("AcqScr").GetComponent<UILabel>().text = nAcqScr.ToString();
            trnfResultCont.Find("Scr").GetComponent<UILabel>().text = CGameProxy.Instance.CurrentPvpArea.PvpAccountVO.Score.ToString("#,##0");
            if (CGameProxy.Instance.CurrentPvpArea.PvpAccountVO.ConsWin == 0) {
                trnfResultCont.Find("SWin").GetComponent<UILabel>().text = "0連勝";
            } else {
                trnfResultCont.Find("SWin").GetComponent<UILabel>().text = string.Format("{0}連勝", CGameProxy.Instance.CurrentPvpArea.PvpAccountVO.ConsWin.ToString());
            }
            trnfResultCont.Find("SPt").GetComponent<UILabel>().text = CGameProxy.Instance.SummonPoint.ToString("#,##0") + "/" + 500;

            string _str = string.Empty;
            // A positive gain is shown with a leading "+".
            if (nAcqSPt > 0) _str = "+";
            else if (nAcqSPt < 0) _str = "-";
            trnfResultCont.Find("AcqSPt/Label").GetComponent<UILabel>().text = _str + nAcqSPt.ToString();

            trnfResult.Find("Button230").gameObject.SetActive(false);
            trnfResult.Find("ButtonOk").gameObject.SetActive(true);
            trnfResult.Find("ButtonCon").gameObject.SetActive(true);

            trnfResultCont.gameObject.SetActive(true);
        }

        trnfResult.gameObject.SetActive(true);

        // The alarm panel opens only for a positive count; ExPvp passes the proxy's AlarmCount
        // here.
        if (nAlarm > 0) {
            OpenAlarm();
        }
    }

    /// <summary>
    /// The match ends after three rounds or as soon as either side has two results, so winning
    /// rounds 1 and 2 ends it with [1,1,0]. ExPvp shows the final screen at once and reports "Y"
    /// when the results sum above zero, for example [1,-1,1]. A normal match saves and waits for
    /// SavePvpResultFinish to show the screen. Otherwise the next round is displayed.
    /// </summary>
    public void GoNextState() {
        if ((m_nWinCnt + m_nLoseCnt == 3) || m_nWinCnt == 2 || m_nLoseCnt == 2) {
            if (CGameProxy.Instance.IsExPvp == true) {
                DisplayFinalResult(0, 0, CGameProxy.Instance.AlarmCount);
                CGameProxy.Instance.SendFriendBattle(((m_nArrRslt[0] + m_nArrRslt[1] + m_nArrRslt[2]) > 0 ? "Y" : "N"));
            } else SavePvpResult();
        } else {
            m_nCurIdx++;
            StartCoroutine("StartDisplayRound");
        }
    }

    /// <summary>
    /// Resets both fighters, then gives each one the Init()-ed Clone() of the round's hero rather
    /// than the deck entry itself, with Multiple set to 2 on both sides. After 2 seconds it starts
    /// play and shows the game UI.
    /// </summary>
    IEnumerator StartNextPlay() {
        // 데이터 세팅
        m_trnfPlayer.GetComponent<CPVPPlayer>().Reset();
        m_trnfEnemy.GetComponent<CPVPEnemy>().Reset();

        CHeroVO _heroVO = m_arrHero[m_nCurIdx].Clone();
        _heroVO.Init();
        m_trnfPlayer.GetComponent<CPVPPlayer>().Hero = _heroVO;
        m_trnfPlayer.GetComponent<CPVPPlayer>().Hero.Multiple = 2f;

        _heroVO = m_arrEnemy[m_nCurIdx].Clone();
        _heroVO.Init();
        m_trnfEnemy.GetComponent<CPVPEnemy>().Hero = _heroVO;
        m_trnfEnemy.GetComponent<CPVPEnemy>().Hero.Multiple = 2f;

        yield return new WaitForSeconds(2f);

        StartCoroutine("StartPlayGame");
        CPVPUIController _ctrlPvP = GameObject.Find("UI Root").GetComponent<CPVPUIController>();
        _ctrlPvP.DisplayGameUI();
    }


    /// <summary>
    /// One second after setup, both fighters start together. The camera zooms its field of view
    /// from 75 to 20 over 0.6 seconds; ResetToBeginning makes the reused tween start again from its
    /// new from value.
    /// </summary>
    IEnumerator StartPlayGame() {
        yield return new WaitForSeconds(1f);
        m_trnfPlayer.GetComponent<CPVPPlayer>().StartPlayGame();
        m_trnfEnemy.GetComponent<CPVPEnemy>().StartPlayGame();
        m_bStart = true;
        m_nCnt = 0;


        //-- 카메라 줌효과.
        TweenFOV twFOV = Camera.main.transform.GetComponent<TweenFOV>();
        twFOV.from = 75f;
        twFOV.to = 20f;
        twFOV.duration = 0.6f;
        twFOV.ResetToBeginning();
        twFOV.enabled = true;

        StartCoroutine("StartCameraMove");
    }

    IEnumerator StartCameraMove() {
        // The 0.6-second wait matches the zoom-in duration, so the ease-out from 20 to 45 starts
        // when the first tween ends.
        yield return new WaitForSeconds(0.6f);

        TweenFOV twFOV = Camera.main.transform.GetComponent<TweenFOV>();
        twFOV.from = 20f;
        twFOV.to = 45f;
        twFOV.duration = 0.3f;
        twFOV.ResetToBeginning();
        twFOV.enabled = true;
    }

    void Update() {
    }

    /// <summary>
    /// Depths are offsets from the parent sprite's depth: character +1, level +2, frame +19, stars
    /// +20 to +26. This keeps the stars above the frame and the frame above the character. The
    /// atlas is chosen by the first three characters of ImageName, so the name needs at least
    /// three.
    /// </summary>
    public void DisplayHero(Transform trnfCharc, CHeroVO heroVO) {
        int nDepth = trnfCharc.parent.GetComponent<UISprite>().depth;

        trnfCharc.parent.Find("Frame").GetComponent<UISprite>().spriteName = "team_slot_fram_" + heroVO.AttributeType;
        UISprite spCharc = trnfCharc.GetComponent<UISprite>();
        spCharc.atlas = m_bundleUIChar.Load("UICharacter" + heroVO.ImageName.Substring(0, 3), typeof(UIAtlas)) as UIAtlas;
        spCharc.spriteName = heroVO.ImageName;
        spCharc.depth = nDepth + 1;

        trnfCharc.Find("New").gameObject.SetActive(heroVO.IsNew);

        trnfCharc.Find("Lv").gameObject.SetActive(true);
        UILabel lbLevel = trnfCharc.Find("Lv").GetComponent<UILabel>();
        lbLevel.text = "Lv" + heroVO.Level;
        lbLevel.depth = nDepth + 2;

        Transform trnfStar;
        UISprite spStar;

        // Seven star slots: those below MaxEnchant are shown, and of those, those below Enchant
        // are filled. Example: MaxEnchant 5 and Enchant 3 give S1–S3 filled, S4–S5 as backgrounds,
        // and S6–S7 hidden.
        for (int nLoop = 0; nLoop < 7; nLoop++) {
            trnfStar = trnfCharc.Find("S" + (nLoop + 1));

            if (nLoop < heroVO.MaxEnchant) {
                trnfStar.gameObject.SetActive(true);
                spStar = trnfStar.GetComponent<UISprite>();

                spStar.depth = nDepth + 20 + nLoop;
                if (nLoop < heroVO.Enchant) {
                    spStar.spriteName = "ico_star";
                } else {
                    spStar.spriteName = "ico_star_bg";
                }
            } else {
                trnfStar.gameObject.SetActive(false);
            }
        }

        trnfCharc.parent.Find("Frame").GetComponent<UISprite>().depth = nDepth + 19;
    }

    public void OpenAlarm() {
        UIButton btn = m_trnfRoot.Find("PanelAlarm/Sprite/ButtonClose").GetComponent<UIButton>();
        // Removing before adding keeps CloseAlarm registered once, however often the panel is
        // opened.
        EventDelegate.Remove(btn.onClick, CloseAlarm);
        EventDelegate.Add(btn.onClick, CloseAlarm);

        m_trnfRoot.Find("PanelAlarm").gameObject.SetActive(true);
    }

    public void CloseAlarm() {
        m_trnfRoot.Find("PanelAlarm").gameObject.SetActive(false);
    }

}
