/*
 * Runs the three-versus-three team PvP scene: it sets up three player and three enemy actors, asks
 * CGameProxy for both decks, and shows the result. Scene setup happens in Start, which subscribes
 * to three CGameProxy events and requests the battle. StartTeamBtlFinishHandler then stores both
 * decks and applies element and passive buffs. StartRound triggers a timed chain of coroutines:
 * StartDisplayRound, StartNextPlay, StartPlayGame and StartCameraMove, which reset the actors,
 * give them fresh hero copies, start play and tween the camera. AddGameResult counts deaths until
 * one side loses all three, SaveTeamBtl reports the outcome, and SaveTeamBtlFinishHandler plays
 * the finish.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using LitJson;

public class CTeamPvpStage : MonoBehaviour {

    // < Public >
    public CHeroVO[] HeroList {
        get { return m_arrHero; }
    }

    public CHeroVO[] EnemyList {
        get { return m_arrEnemy; }
    }

    public int CurrentIndex {
        get { return m_nCurIdx; }
    }
    
    public bool Win {
        get { return m_bWin; }
    }
    
    /// <summary>
    /// Sums HealthPoint over all three slots of m_arrHero, so every slot must be filled before this
    /// is read.
    /// </summary>
    public float MaxHp {
        get {
            float fHp = 0f;
            for (int i = 0; i < MAX_GM_CNT; i++) {
                fHp = fHp + m_arrHero[i].HealthPoint;
            }
            return fHp;
        }
    }
    
    /// <summary>
    /// Reads the same objects that StartNextPlay hands to the player actors, so the sum follows the
    /// copies used in the current round.
    /// </summary>
    public float CurrentHp {
        get {
            float fHp = 0f;
            for (int i = 0; i < MAX_GM_CNT; i++) {
                fHp = fHp + m_arrHero[i].CurrentHealthPoint;
            }
            return fHp;
        }
    }
    
    public float MaxEnemyHp {
        get {
            float fHp = 0f;
            for (int i = 0; i < MAX_GM_CNT; i++) {
                fHp = fHp + m_arrEnemy[i].HealthPoint;
            }
            return fHp;
        }
    }
    
    public float CurrentEnemyHp {
        get {
            float fHp = 0f;
            for (int i = 0; i < MAX_GM_CNT; i++) {
                fHp = fHp + m_arrEnemy[i].CurrentHealthPoint;
            }
            return fHp;
        }
    }

    public bool FinishCam {
        get { return m_bFinishCam; }
    }


    // < Private >
    private const int MAX_GM_CNT = 3;

    /// <summary>
    /// UI root found in Awake; every UI lookup in this class goes through it by child path.
    /// </summary>
    private Transform m_trnfRoot;
    private Transform[] m_trnfPlayer = new Transform[MAX_GM_CNT];
    private Transform[] m_trnfEnemy = new Transform[MAX_GM_CNT];

    private CHeroVO[] m_arrHero = new CHeroVO[MAX_GM_CNT];
    private CHeroVO[] m_arrEnemy = new CHeroVO[MAX_GM_CNT];

    /// <summary>
    /// A true entry marks that slot's hero as dead; SaveTeamBtl turns it into "N" in the report.
    /// </summary>
    private bool[] m_bHeroArrRslt = new bool[MAX_GM_CNT];
    private bool[] m_bEnemyArrRslt = new bool[MAX_GM_CNT];

    private bool m_bStart;
    private int m_nCnt;
    private int m_nCurIdx;

    /// <summary>
    /// Enemy deaths count toward m_nWinCnt and own deaths toward m_nLoseCnt; reaching MAX_GM_CNT
    /// ends the match.
    /// </summary>
    private int m_nWinCnt = 0;
    private int m_nLoseCnt = 0;

    private AssetBundle m_bundleUIChar;

    private string[] m_sArrEnemy;

    private bool m_bWin;

    private bool m_bFinishCam;

    private void Awake() {
        m_trnfRoot = GameObject.Find("UI Root TeamPvp").transform;
        m_trnfRoot.name = "UI Root";
    }


    private void Start() {
        //음악 효과
        AssetBundle bundle = CGameProxy.Instance.GetAssetBundle("Sounds001.unity3d");
        Camera.main.audio.clip = bundle.Load("001_pvp_room_001", typeof(AudioClip)) as AudioClip;
        if (CGameProxy.Instance.BGM == "Y") {
            Camera.main.audio.Play();
        }

        // 오브젝트 초기화
        GameObject.Find("TPVPPlayer").transform.position += new Vector3(-4f, 0, 0);
        // The original is first shifted 4 units left, then two clones are placed 4 and 8 units
        // right of it, giving x offsets of -4, 0 and +4 from the scene position, named 1 to 3.
        m_trnfPlayer[0] = GameObject.Find("TPVPPlayer").transform;
        m_trnfPlayer[0].name = "TPVPPlayer1";
        GameObject.Find("TPVPEnemy").transform.position += new Vector3(-4f, 0, 0);
        m_trnfEnemy[0] = GameObject.Find("TPVPEnemy").transform;
        m_trnfEnemy[0].name = "TPVPEnemy1";

        for (int nC = 0; nC < MAX_GM_CNT - 1; nC++) {
            m_trnfPlayer[nC + 1] = Instantiate(m_trnfPlayer[0], m_trnfPlayer[0].position + new Vector3((nC + 1) * 4, 0f, 0f), m_trnfPlayer[0].rotation) as Transform;
            m_trnfPlayer[nC + 1].name = "TPVPPlayer" + (nC + 2).ToString();

            m_trnfEnemy[nC + 1] = Instantiate(m_trnfEnemy[0], m_trnfEnemy[0].position + new Vector3((nC + 1) * 4, 0f, 0f), m_trnfEnemy[0].rotation) as Transform;
            m_trnfEnemy[nC + 1].name = "TPVPEnemy" + (nC + 2).ToString();
        }

        // These subscriptions are undone in OnDestroy; the requests below report back through
        // them.
        CGameProxy.Instance.StartTeamBtlFinish += StartTeamBtlFinishHandler;
        CGameProxy.Instance.SaveTeamBtlFinish += SaveTeamBtlFinishHandler;
        CGameProxy.Instance.RenounceTeamBtlFinish += RenounceTeamBtlFinishHandler;

        m_bundleUIChar = CGameProxy.Instance.GetAssetBundle("UICharacters.unity3d");
        // The reply arrives in StartTeamBtlFinishHandler, which fills m_arrHero and m_arrEnemy.
        CGameProxy.Instance.StartTeamBtl(false);
    }

    public void GoPvpUseDia() {
        CTPVPUIController ctrl = m_trnfRoot.GetComponent<CTPVPUIController>();
        if (CGameProxy.Instance.CurrentDiamond < 1) {
            ctrl.Alert("ダイヤが不足しています。");
        }
        else {
            CGameProxy.Instance.StartPvp(1);
        }
    }

    void OnDestroy() {
        // The proxy may already be gone when the scene is torn down, so unsubscribing is skipped
        // then.
        if (CGameProxy.Instance != null) {
            CGameProxy.Instance.StartTeamBtlFinish -= StartTeamBtlFinishHandler;
            CGameProxy.Instance.SaveTeamBtlFinish -= SaveTeamBtlFinishHandler;
            CGameProxy.Instance.RenounceTeamBtlFinish -= RenounceTeamBtlFinishHandler;
        }
    }

    /// <summary>
    /// Decks come from the proxy, not from the string arguments, which are only kept or passed to
    /// the UI.
    /// </summary>
    private void StartTeamBtlFinishHandler(string[] sArrHero, string[] sArrEnemy) {
        CTPVPUIController ctrl = m_trnfRoot.GetComponent<CTPVPUIController>();

        //내팀정보 갱신
        m_arrHero = CGameProxy.Instance.TPVPDeckList;

        //적팀정보 갱신
        m_arrEnemy = CGameProxy.Instance.TPVPEnemyDeckList;
        m_sArrEnemy = sArrEnemy;

        //5원소강화버프
        for (int nC = 0; nC < MAX_GM_CNT; nC++) {
            // Each slot nC compares itself with the other two slots, (nC+1)%3 and (nC+2)%3. It
            // earns 5 for a matching attribute and 10 for a neighbour whose attribute equals
            // (own+4)%5. Example: attributes 2, 2, 1 give slot 0 5 + 10 = 15, so FiveElemBuff is
            // 0.15.
            int nHeroElem = 0;
            int nEnemyElem = 0;

            for (int nO = 0; nO < MAX_GM_CNT - 1; nO++) {
                int nIdx = (nC + (nO + 1)) % MAX_GM_CNT;

                // 아군
                if (m_arrHero[nIdx] != null) {
                    if (m_arrHero[nC].AttributeType == m_arrHero[nIdx].AttributeType) {
                        nHeroElem += 5;
                    }
                    else if ((m_arrHero[nC].AttributeType + 4) % 5 == m_arrHero[nIdx].AttributeType) {
                        nHeroElem += 10;
                    }
                }

                //적군
                if (m_arrEnemy[nIdx] != null) {
                    if (m_arrEnemy[nC].AttributeType == m_arrEnemy[nIdx].AttributeType) {
                        nEnemyElem += 5;
                    }
                    else if ((m_arrEnemy[nC].AttributeType + 4) % 5 == m_arrEnemy[nIdx].AttributeType) {
                        nEnemyElem += 10;
                    }
                }
            }

            m_arrHero[nC].FiveElemBuff = nHeroElem / 100f;
            m_arrEnemy[nC].FiveElemBuff = nEnemyElem / 100f;
        }

        //패시브
        for (int nC = 0; nC < CGameProxy.Instance.PvpPassiveItemList.Count; nC++) {
            CGameItemVO itemVO = CGameProxy.Instance.PvpPassiveItemList[nC];
            // Only items with IsUse set apply, and only to the player's heroes. Values are
            // assigned, not added, so a later item with the same effect replaces an earlier one.
            if (itemVO.IsUse == true) {
                switch (itemVO.Effect) {
                case "A":
                    m_arrHero[0].PassiveAttack = itemVO.Value;
                    m_arrHero[1].PassiveAttack = itemVO.Value;
                    m_arrHero[2].PassiveAttack = itemVO.Value;
                    break;
                case "D":
                    m_arrHero[0].PassiveDefence = itemVO.Value;
                    m_arrHero[1].PassiveDefence = itemVO.Value;
                    m_arrHero[2].PassiveDefence = itemVO.Value;
                    break;
                }
            }
        }

        ctrl.DisplayPvpDeck(sArrHero, sArrEnemy);
    }

    /// <summary>
    /// Reorders the caller's array in place so that value k ends at index k-1. Example: [3,1,2]
    /// becomes [1,3,2] when nC is 0, then [1,2,3] when nC is 1. The last slot needs no pass because
    /// the first two are already fixed.
    /// </summary>
    public void StartRound(int[] nArr) {
        for (int nC = 0; nC < MAX_GM_CNT - 1; nC++) {
            for (int nO = nC; nO < MAX_GM_CNT; nO++) {
                if (nArr[nO] - 1 == nC) {
                    int nTemp = nArr[nO];
                    nArr[nO] = nArr[nC];
                    nArr[nC] = nTemp;
                }
            }
        }

        // Started by name, so the chain of coroutines can be addressed by these string names.
        StartCoroutine("StartDisplayRound");
    }

    private IEnumerator StartDisplayRound() {
        yield return new WaitForSeconds(0.2f);

        CTPVPUIController ctrl = m_trnfRoot.GetComponent<CTPVPUIController>();
        ctrl.DisplayRound();

        StartCoroutine("StartNextPlay");
    }

    /// <summary>
    /// bPlayer false means an enemy in nSlot died, which counts toward the win. Each side's total
    /// is checked against MAX_GM_CNT, so both bars are hidden and the result is shown only on the
    /// third death of one side.
    /// </summary>
    public void AddGameResult(bool bPlayer, int nSlot) {
        CTPVPUIController ctrl = m_trnfRoot.GetComponent<CTPVPUIController>();
        ctrl.DisplayDeadSign(bPlayer, nSlot);

        if (bPlayer == false) {
            m_bEnemyArrRslt[nSlot] = true;

            m_nWinCnt++;
            if (m_nWinCnt == MAX_GM_CNT) {
                m_trnfRoot.Find("PanelInGame/Progress Bar 1").gameObject.SetActive(false);
                m_trnfRoot.Find("PanelInGame/Progress Bar 2").gameObject.SetActive(false);
                ctrl.DisplayResult(true);
            }
        }
        else {
            m_bHeroArrRslt[nSlot] = true;

            m_nLoseCnt++;
            if (m_nLoseCnt == MAX_GM_CNT) {
                m_trnfRoot.Find("PanelInGame/Progress Bar 1").gameObject.SetActive(false);
                m_trnfRoot.Find("PanelInGame/Progress Bar 2").gameObject.SetActive(false);
                ctrl.DisplayResult(false);
            }
        }

        // The main camera is re-enabled after every death, not only at the end.
        GameObject.Find("Main Camera").GetComponent<Camera>().enabled = true;
    }

    /// <summary>
    /// Builds one entry per slot as account:slot:heroNo:flag, joined by "#" with no trailing
    /// separator. The flag is Y for a survivor and N for a dead hero. Example with account 10:
    /// "10:0:5:Y#10:1:7:N#10:2:9:Y". The reply comes back through SaveTeamBtlFinishHandler, which
    /// reads the m_bWin stored here.
    /// </summary>
    public void SaveTeamBtl(bool bWin) {
        m_bWin = bWin;

        string strHero = string.Empty;
        string strEnemy = string.Empty;

        for (int i = 0; i < MAX_GM_CNT; i++) {
            string strRslt = "Y";
            if (m_bHeroArrRslt[i])
                strRslt = "N";

            if (i == MAX_GM_CNT - 1) {
                strHero = strHero + CGameProxy.Instance.AccountNo.ToString() + ":" + i.ToString() + ":" + m_arrHero[i].HeroNo.ToString() + ":" + strRslt;
            }
            else {
                strHero = strHero + CGameProxy.Instance.AccountNo.ToString() + ":" + i.ToString() + ":" + m_arrHero[i].HeroNo.ToString() + ":" + strRslt + "#";
            }


            strRslt = "Y";
            if (m_bEnemyArrRslt[i])
                strRslt = "N";

            if (i == MAX_GM_CNT - 1) {
                strEnemy = strEnemy + CGameProxy.Instance.TeamBtlEnemyAcntNo.ToString() + ":" + i.ToString() + ":" + m_arrEnemy[i].HeroNo.ToString() + ":" + strRslt;
            }
            else {
                strEnemy = strEnemy + CGameProxy.Instance.TeamBtlEnemyAcntNo.ToString() + ":" + i.ToString() + ":" + m_arrEnemy[i].HeroNo.ToString() + ":" + strRslt + "#";
            }
        }
        if (bWin) {
            CGameProxy.Instance.SaveTeamBtl(strHero, strEnemy, "Y");
        }
        else {
            CGameProxy.Instance.SaveTeamBtl(strHero, strEnemy, "N");
        }
    }

    /// <summary>
    /// Runs after the save reply. Players play their finish action, while enemies are dropped from
    /// CameraSmooth tracking before being hidden, and FinishCam then reports true.
    /// </summary>
    private void SaveTeamBtlFinishHandler(int nSp, int nBp, int nSWin) {
        CTPVPUIController ctrl = m_trnfRoot.GetComponent<CTPVPUIController>();
        ctrl.DisplayFinalResult(nSp, nBp, nSWin, m_bWin);

        for (int nC = 0; nC < MAX_GM_CNT; nC++) {
            m_trnfPlayer[nC].GetComponent<CTPVPPlayer>().FinishAction(m_bWin);

            Camera.main.GetComponent<CameraSmooth>().RemoveTransform(m_trnfEnemy[nC]);
            m_trnfEnemy[nC].gameObject.SetActive(false);
        }

        m_bFinishCam = true;
    }

    /// <summary>
    /// Timing: 2 seconds after the round display, actors are reset, then each gets a Clone of its
    /// hero with Init applied and Multiple set to 6. The clone replaces the array entry, so the
    /// stage and the actor share one object. After another second, play and the game UI start.
    /// </summary>
    private IEnumerator StartNextPlay() {
        yield return new WaitForSeconds(2f);

        for (int nC = 0; nC < MAX_GM_CNT; nC++) {
            m_trnfPlayer[nC].GetComponent<CTPVPPlayer>().Reset();
            m_trnfEnemy[nC].GetComponent<CTPVPEnemy>().Reset();
        }
        for (int nC = 0; nC < MAX_GM_CNT; nC++) {
            CHeroVO heroVO = m_arrHero[nC].Clone();
            heroVO.Init();
            m_trnfPlayer[nC].GetComponent<CTPVPPlayer>().Hero = heroVO;
            m_trnfPlayer[nC].GetComponent<CTPVPPlayer>().Hero.Multiple = 6.0f;
            m_arrHero[nC] = heroVO;
        }
        for (int nC = 0; nC < MAX_GM_CNT; nC++) {
            CHeroVO heroVO = m_arrEnemy[nC].Clone();
            heroVO.Init();
            m_trnfEnemy[nC].GetComponent<CTPVPEnemy>().Hero = heroVO;
            m_trnfEnemy[nC].GetComponent<CTPVPEnemy>().Hero.Multiple = 6.0f;
            m_arrEnemy[nC] = heroVO;
        }

        yield return new WaitForSeconds(1);

        StartCoroutine("StartPlayGame");

        CTPVPUIController ctrl = m_trnfRoot.GetComponent<CTPVPUIController>();
        ctrl.DisplayGameUI();
    }

    /// <summary>
    /// After 0.5 seconds every actor starts, then the field of view zooms from 75 to 20 over 0.6
    /// seconds.
    /// </summary>
    private IEnumerator StartPlayGame() {
        yield return new WaitForSeconds(0.5f);

        for (int nC = 0; nC < MAX_GM_CNT; nC++) {
            m_trnfPlayer[nC].GetComponent<CTPVPPlayer>().StartPlayGame();
            m_trnfEnemy[nC].GetComponent<CTPVPEnemy>().StartPlayGame();
        }

        m_bStart = true;
        m_nCnt = 0;
		
        // 카메라 무빙
		TweenFOV twFOV = Camera.main.transform.GetComponent<TweenFOV>();
		twFOV.from = 75f;
		twFOV.to = 20f;
		twFOV.duration = 0.6f;
		twFOV.ResetToBeginning();
		twFOV.enabled = true;
		
		StartCoroutine("StartCameraMove");
    }
	
    /// <summary>
    /// Waits out the 0.6-second zoom-in before easing out to 45 over 0.3 seconds; the durations
    /// must stay matched.
    /// </summary>
    private IEnumerator StartCameraMove() {
        yield return new WaitForSeconds(0.6f);
		
		TweenFOV twFOV = Camera.main.transform.GetComponent<TweenFOV>();
		twFOV.from = 20f;
		twFOV.to = 45f;
		twFOV.duration = 0.3f;
		twFOV.ResetToBeginning();
		twFOV.enabled = true;
	}

    /// <summary>
    /// Fills one slot from a hero. The frame sprite is chosen by attribute, and the atlas name uses
    /// the first three characters of ImageName, so ImageName must have at least three. Depths are
    /// offsets from the parent sprite: character +1, level +2, frame +19 and stars +20 to +26.
    /// </summary>
    public void DisplayHero(Transform trnfCharc, CHeroVO heroVO) {
        int nDepth = trnfCharc.parent.GetComponent<UISprite>().depth;

        int nIdx = heroVO.AttributeType;

        trnfCharc.parent.Find("Frame").GetComponent<UISprite>().spriteName = "team_slot_fram_" + nIdx;

        UISprite spChar = trnfCharc.GetComponent<UISprite>();
        spChar.atlas = m_bundleUIChar.Load("UICharacter" + heroVO.ImageName.Substring(0, 3), typeof(UIAtlas)) as UIAtlas;
        spChar.spriteName = heroVO.ImageName;
        spChar.depth = nDepth + 1;

        trnfCharc.Find("New").gameObject.SetActive(heroVO.IsNew);

        trnfCharc.Find("Lv").gameObject.SetActive(true);
        UILabel lbLv = trnfCharc.Find("Lv").GetComponent<UILabel>();
        lbLv.text = "Lv" + heroVO.Level;
        lbLv.depth = nDepth + 2;

        // Stars S1 to S7 are shown up to MaxEnchant and filled up to Enchant. Example: MaxEnchant
        // 5 with Enchant 3 gives three filled stars, two empty ones and hides S6 and S7.
        for (int i = 0; i < 7; i++) {
            Transform trnfStar = trnfCharc.Find("S" + (i + 1));
            if (i < heroVO.MaxEnchant) {
                trnfStar.gameObject.SetActive(true);
                UISprite spStar = trnfStar.GetComponent<UISprite>();
                spStar.depth = nDepth + (20 + i);

                if (i < heroVO.Enchant) {
                    spStar.spriteName = "ico_star";
                }
                else {
                    spStar.spriteName = "ico_star_bg";
                }
            }
            else {
                trnfStar.gameObject.SetActive(false);
            }
        }

        trnfCharc.parent.Find("Frame").GetComponent<UISprite>().depth = nDepth + 19;
    }


    public void StartBattle() {
        // With no free attempts left, only the confirm dialog opens and no scene load happens. It
        // offers the diamond option when the diamond count is nonzero.
        if (CGameProxy.Instance.TeamBtlAppCount <= 0) { // 무료 횟수 없음
            if (CGameProxy.Instance.CurrentDiamond != 0) { // 다이아 있을 때
                OpenTPvpConfirm(true);
            }
			else { // 다이아 없음
				OpenTPvpConfirm(false);
			}
            return;
        }

        // 도전 가능 횟수 차감
        CGameProxy.Instance.TeamBtlAppCount--;

        CGameProxy.Instance.ExeLoadLevelAsync("a05_pvp_01");
    }

    public void RenounceTeamBtl() {
        CGameProxy.Instance.RenounceTeamBtl();
    }

    /// <summary>
    /// Reply to RenounceTeamBtl; returns to the main scene.
    /// </summary>
    public void RenounceTeamBtlFinishHandler() {
        CGameProxy.Instance.ExeLoadLevelAsync("main");
    }

    public void OpenAlarm() {
        UIButton btnClose = m_trnfRoot.Find("PanelAlarm/Sprite/ButtonClose").GetComponent<UIButton>();
        // Removing before adding keeps a single CloseAlarm handler however often the alarm is
        // opened.
        EventDelegate.Remove(btnClose.onClick, CloseAlarm);
        EventDelegate.Add(btnClose.onClick, CloseAlarm);

        m_trnfRoot.Find("PanelAlarm").gameObject.SetActive(true);
    }

    public void CloseAlarm() {
        m_trnfRoot.Find("PanelAlarm").gameObject.SetActive(false);
    }

    /// <summary>
    /// In the diamond case the single button is hidden and Yes and No are shown with handlers
    /// added. CloseTPvpConfirm removes them again, so each open must be paired with a close. In the
    /// other case only the text changes. The panel shown is PanelAlert, two levels above the
    /// sprite.
    /// </summary>
    public void OpenTPvpConfirm(bool bAbleDia) {
        Transform trnfSp = m_trnfRoot.Find("PanelAlert/Bg/Sprite");

        UILabel lbStr = trnfSp.Find("Label").GetComponent<UILabel>();
        
        if(bAbleDia) {
            lbStr.text = "対戦チケットが不足しています。\nダイヤ1個を消費して挑戦しますか？";

            trnfSp.Find("Button230").gameObject.SetActive(false);

            trnfSp.Find("ButtonNo").gameObject.SetActive(true);
            UIButton btn = trnfSp.Find("ButtonNo").GetComponent<UIButton>();
            EventDelegate.Add(btn.onClick, CloseTPvpConfirm);

            trnfSp.Find("ButtonYes").gameObject.SetActive(true);
            btn = trnfSp.Find("ButtonYes").GetComponent<UIButton>();
            EventDelegate.Add(btn.onClick, UseTPvpDia);
        } else {
            lbStr.text = "ダイヤが不足しているためチームバトルに参加できません。";
        }
        
        trnfSp.parent.parent.gameObject.SetActive(true);
    }

    
    /// <summary>
    /// Restores the single-button layout and removes both handlers. It works after the panel is
    /// hidden because Transform.Find also reaches inactive children.
    /// </summary>
    public void CloseTPvpConfirm() {

        Transform trnfSp = m_trnfRoot.Find("PanelAlert/Bg/Sprite");

        trnfSp.Find("Button230").gameObject.SetActive(true);

        trnfSp.Find("ButtonNo").gameObject.SetActive(false);
        trnfSp.Find("ButtonYes").gameObject.SetActive(false);

        trnfSp.parent.parent.gameObject.SetActive(false);

        UIButton btn = trnfSp.Find("ButtonNo").GetComponent<UIButton>();
        EventDelegate.Remove(btn.onClick, CloseTPvpConfirm);

        btn = trnfSp.Find("ButtonYes").GetComponent<UIButton>();
        EventDelegate.Remove(btn.onClick, UseTPvpDia);
    }

    
    /// <summary>
    /// Closes the dialog first so its handlers are removed, then decrements the attempt count just
    /// as StartBattle does, even though the count was zero or less when this path was offered.
    /// </summary>
    public void UseTPvpDia() {
        CloseTPvpConfirm();

        // 도전 가능 횟수 차감
        CGameProxy.Instance.TeamBtlAppCount--;

        CGameProxy.Instance.ExeLoadLevelAsync("a05_pvp_01");
    }
}
