/*
 * Drives a guild battle scene through its screens: an entry panel with both guilds' three members
 * and their 3-by-3 hero decks, a round intro, the in-game board, and a win or lose result. Start
 * loads the effect prefabs, sound clips and character atlas bundle, and subscribes to the proxy's
 * shuffle-finished event, which OnDestroy removes. DisplayGuildBtlDeck fills m_arrHero and
 * m_arrEnemy from the proxy, and every later drawing step reads these grids. DisplayRound's
 * coroutine then starts the stage and calls DisplayGameUI; SetNextDeck and DisplayResult update
 * the board after that. DisplayHero draws every hero card on every panel.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using LitJson;
using System.Net;

public class CGuildBtlUIController : MonoBehaviour {
    Transform	m_trnfEffPrf;
    AudioClip	m_auSlash;
    AudioClip	m_auRound;
    AudioClip	m_auCharc;
    AudioClip	m_auWin;
    AudioClip	m_auLose;
    AudioClip	m_auRsltWin;
    AudioClip	m_auRsltLose;
    AudioClip	m_auOdr;
    Transform	m_trnfWinPrf;
    Transform	m_trnfLosePrf;
    Transform	m_trnfInstPrf;
    string		m_sEnmyNicknm;
    string		m_sEnmyProfImg;
    int			m_nClkCnt = 0;
    AssetBundle	m_bundleUIChar;
    CGuildVO	m_guildVO;
    CGuildVO	m_enemyGuildVO;
    Transform	m_trnfShuffleEff;
    /// <summary>
    /// Hero grids are indexed [member slot, hero position], each from 0 to 2. DisplayGuildBtlDeck
    /// replaces these empty arrays with the proxy's deck lists, and the drawing methods then
    /// dereference every cell.
    /// </summary>
    CHeroVO[,]	m_arrEnemy = new CHeroVO[3, 3];
    CHeroVO[,]	m_arrHero = new CHeroVO[3, 3];
    int[]		m_nArrOrdr = new int[3];
    UISlider	m_sliderPlayer;
    UISlider	m_sliderEnemy;

    public CGuildVO GuildVO {
        get {
            return m_guildVO;
        }
        set {
            m_guildVO = value;
        }
    }
    public CGuildVO EnemyGuildVO {
        get {
            return m_enemyGuildVO;
        }
        set {
            m_enemyGuildVO = value;
        }
    }

    /// <summary>
    /// Loads each prefab and clip by name with the cast-by-as pattern, so a missing asset leaves
    /// its field null rather than throwing here.
    /// </summary>
    void Start () {
        AssetBundle Effects001_Bundle = CGameProxy.Instance.GetAssetBundle("Effects001.unity3d");
        m_trnfEffPrf = Effects001_Bundle.Load("Pvp_round_FX_01_SET", typeof(Transform)) as Transform;
        m_trnfWinPrf = Effects001_Bundle.Load("Pvp_win_wing_FX", typeof(Transform)) as Transform;
        m_trnfLosePrf = Effects001_Bundle.Load("Pvp_lose_FX", typeof(Transform)) as Transform;
        m_trnfInstPrf = Effects001_Bundle.Load("ItemInstall_fx", typeof(Transform)) as Transform;
        AssetBundle Sounds001_Bundle = CGameProxy.Instance.GetAssetBundle("Sounds001.unity3d");
        m_auSlash = Sounds001_Bundle.Load("001_pvp_effect_001", typeof(AudioClip)) as AudioClip;
        m_auRound = Sounds001_Bundle.Load("001_pvp_round_001", typeof(AudioClip)) as AudioClip;
        m_auCharc = Sounds001_Bundle.Load("001_pvp_character_001", typeof(AudioClip)) as AudioClip;
        m_auWin = Sounds001_Bundle.Load("001_pvp_win_001", typeof(AudioClip)) as AudioClip;
        m_auLose = Sounds001_Bundle.Load("001_pvp_lose_001", typeof(AudioClip)) as AudioClip;
        m_auRsltWin = Sounds001_Bundle.Load("001_pvp_finalwin_001", typeof(AudioClip)) as AudioClip;
        m_auRsltLose = Sounds001_Bundle.Load("001_pvp_finallose_001", typeof(AudioClip)) as AudioClip;
        m_auOdr = Sounds001_Bundle.Load("001_pvp_order_001", typeof(AudioClip)) as AudioClip;
        m_bundleUIChar = CGameProxy.Instance.GetAssetBundle("UICharacters.unity3d");

        // The handler redraws one member's row once a shuffle request sent by ShuffleBtn
        // completes.
        CGameProxy.Instance.UpdGuildBtlAcntShflFinish += UpdGuildBtlAcntShflFinish;
        m_sliderPlayer = transform.Find("PanelInGame/Progress Bar 1").GetComponent<UISlider>();
        m_sliderEnemy = transform.Find("PanelInGame/Progress Bar 2").GetComponent<UISlider>();

        // The indicator panel stays visible until DisplayGuildBtlDeck has filled the entry panel
        // and hides it as its last step.
        transform.Find("PanelIndicator").gameObject.SetActive(true);
        transform.Find("PanelGBEnter").gameObject.SetActive(true);
    }
    /// <summary>
    /// The event is removed only when the proxy instance still exists.
    /// </summary>
    void OnDestroy() {
        if (CGameProxy.Instance != null) {
            CGameProxy.Instance.UpdGuildBtlAcntShflFinish -= UpdGuildBtlAcntShflFinish;
        }
    }
    /// <summary>
    /// Fills the entry panel, first for the enemy guild and then for the player's guild, from the
    /// proxy's member lists and deck grids. It expects three members per side and nine non-null
    /// heroes per grid.
    /// </summary>
    public void DisplayGuildBtlDeck() {
        m_arrEnemy = CGameProxy.Instance.GuildBattleEnemyDeckList;
        Transform trnfPanel = transform.Find("PanelGBEnter");
        Transform trnfSprite = trnfPanel.Find("Bg/Sprite");
        Transform trnfEnemy = trnfSprite.Find("EnemyTeam");
        Transform trnfIndicator = transform.Find("PanelIndicator");

        trnfEnemy.Find("Title").GetComponent<UILabel>().text = m_enemyGuildVO.GuildName;
        trnfEnemy.Find("Title/Sprite").GetComponent<UISprite>().spriteName = ("emb_" + m_enemyGuildVO.Emblem);
        for (int p = 0; p < 3; p++) {
            Transform trnfProf = trnfEnemy.Find("Profile" + (p+1));
            // A profile URL that is empty or the literal text "null" shows the built-in Img
            // placeholder. Any other URL hides the placeholder and loads the texture
            // asynchronously through LoadImage.
            if (CGameProxy.Instance.GuildBtlEnemyList[p].ProfImg != string.Empty && CGameProxy.Instance.GuildBtlEnemyList[p].ProfImg != "null") {
                trnfProf.Find("Fr/Img").gameObject.SetActive(false);
                trnfProf.Find("Fr/Texture").gameObject.SetActive(true);
                StartCoroutine(LoadImage(trnfProf.Find("Fr/Texture").GetComponent<UITexture>(), CGameProxy.Instance.GuildBtlEnemyList[p].ProfImg));
            } else {
                trnfProf.Find("Fr/Img").gameObject.SetActive(true);
                trnfProf.Find("Fr/Texture").gameObject.SetActive(false);
            }
            trnfProf.Find("Sprite/Nickname").GetComponent<UILabel>().text = String.Format("Lv{0} ", CGameProxy.Instance.GuildBtlEnemyList[p].Lv) + CGameProxy.Instance.GuildBtlEnemyList[p].Nickname;
            for (int h = 0; h < 3; h++) {
                Transform trnfHero = trnfEnemy.Find("Hero" + (p + 1) + (h + 1));
                // DisplayHero loads atlases from m_bundleUIChar, so the bundle is fetched again
                // here if the field is null.
                if (m_bundleUIChar == null) {
                    m_bundleUIChar = CGameProxy.Instance.GetAssetBundle("UICharacters.unity3d");
                }
                DisplayHero(trnfHero.Find("Charc"), m_arrEnemy[p, h]);
                // Affinity bonus: the hero is compared with the two other heroes in its row, at
                // positions (h+1)%3 and (h+2)%3. A neighbour of the same attribute adds 5, and a
                // neighbour one type below adds 10, so the total is 0 to 20. For example,
                // attributes 2, 1 and 2 give the first hero 10 + 5 = 15.
                int nPer = 0;
                for (int i = 0; i < 2; i++) {
                    int j = (h + (i + 1)) % 3;
                    // A null neighbour adds nothing.
                    if (m_arrEnemy[p, j] != null) {
                        if (m_arrEnemy[p, h].AttributeType == m_arrEnemy[p, j].AttributeType) {
                            nPer += 5;
                        }
                        else if (((m_arrEnemy[p, h].AttributeType + 4) % 5) == m_arrEnemy[p, j].AttributeType) {
                            nPer += 10;
                        }
                    }
                }
                // AttributeColor is used as the format string, with the percentage text as its {0}
                // argument.
                trnfHero.Find("Frame/Per").GetComponent<UILabel>().text = String.Format(m_arrEnemy[p, h].AttributeColor, nPer + "%");
                UIEventTrigger uivtHero = trnfHero.GetComponent<UIEventTrigger>();
            }
        }

        // Same layout, profile handling and affinity calculation as the enemy block, applied to
        // the player's guild.
        m_arrHero = CGameProxy.Instance.GuildBattleDeckList;
        Transform trnfMyTeam = trnfSprite.Find("MyTeam");
        trnfMyTeam.Find("Title").GetComponent<UILabel>().text = m_guildVO.GuildName;
        trnfMyTeam.Find("Title/Sprite").GetComponent<UISprite>().spriteName = ("emb_" + m_guildVO.Emblem);
        for (int p = 0; p < 3; p++) {
            Transform trnfProf = trnfMyTeam.Find("Profile" + (p + 1));
            if (CGameProxy.Instance.GuildBtlList[p].ProfImg != string.Empty && CGameProxy.Instance.GuildBtlList[p].ProfImg != "null") {
                trnfProf.Find("Fr/Img").gameObject.SetActive(false);
                trnfProf.Find("Fr/Texture").gameObject.SetActive(true);
                StartCoroutine(LoadImage(trnfProf.Find("Fr/Texture").GetComponent<UITexture>(), CGameProxy.Instance.GuildBtlList[p].ProfImg));
            } else {
                trnfProf.Find("Fr/Img").gameObject.SetActive(true);
                trnfProf.Find("Fr/Texture").gameObject.SetActive(false);
            }
            trnfProf.Find("Sprite/Nickname").GetComponent<UILabel>().text = String.Format("Lv{0} ", CGameProxy.Instance.GuildBtlList[p].Lv) + CGameProxy.Instance.GuildBtlList[p].Nickname;
            for (int x = 0; x < 3; x++) {
                Transform trnfHero = trnfMyTeam.Find("Hero" + (p + 1) + (x + 1));
                if (m_bundleUIChar == null) {
                    m_bundleUIChar = CGameProxy.Instance.GetAssetBundle("UICharacters.unity3d");
                }
                DisplayHero(trnfHero.Find("Charc"), m_arrHero[p, x]);
                int nPer = 0;
                for (int i = 0; i < 2; i++) {
                    int j = (x + (i + 1)) % 3;
                    if (m_arrHero[p, j] != null) {
                        if (m_arrHero[p, x].AttributeType == m_arrHero[p, j].AttributeType) {
                            nPer += 5;
                        }
                        else if (((m_arrHero[p, x].AttributeType + 4) % 5) == m_arrHero[p, j].AttributeType) {
                            nPer += 10;
                        }
                    }
                }
                trnfHero.Find("Frame/Per").GetComponent<UILabel>().text = String.Format(m_arrHero[p, x].AttributeColor, nPer + "%");
            }
        }

        // Hiding the indicator last keeps it over the panel while the panel is filled.
        trnfIndicator.gameObject.SetActive(false);
    }

	public void GoGuildMain() {
        CGameProxy.Instance.ExeLoadLevelAsync("guildMain");
    }

    /// <summary>
    /// Sends the renunciation for the player's guild, then requests the guildMain scene right away
    /// without waiting on any result.
    /// </summary>
    public void Surrenger() {
        CGameProxy.Instance.UpdGuildBtlRenun(m_guildVO.GuildCode);
        CGameProxy.Instance.ExeLoadLevelAsync("guildMain");
    }

    /// <summary>
    /// Swaps the entry panel for the round panel, showing both guilds' emblems and names and the
    /// three members of each side with the same profile-image fallback. It then starts the intro
    /// coroutine.
    /// </summary>
    public void DisplayRound() {
        transform.Find("PanelGBEnter").gameObject.SetActive(false);
        Transform trnfPanel = transform.Find("PanelRound");
        Transform trnfEnemyLogo = trnfPanel.Find("EnemyTeam/Profile/Sprite");
        Transform trnfMyteamLogo = trnfPanel.Find("MyTeam/Profile/Sprite");
        trnfEnemyLogo.GetComponent<UISprite>().spriteName = ("emb_" + m_enemyGuildVO.Emblem);
        trnfPanel.Find("EnemyTeam/GuildNm").GetComponent<UILabel>().text = m_enemyGuildVO.GuildName;
        trnfMyteamLogo.GetComponent<UISprite>().spriteName = ("emb_" + m_guildVO.Emblem);
        trnfPanel.Find("MyTeam/GuildNm").GetComponent<UILabel>().text = m_guildVO.GuildName;

        for (int i = 0; i < 3; i++) {
            Transform trnfProf = trnfPanel.Find("EnemyTeam/frame" + (i + 1));
            if (CGameProxy.Instance.GuildBtlEnemyList[i].ProfImg != string.Empty && CGameProxy.Instance.GuildBtlEnemyList[i].ProfImg != "null") {
                trnfProf.Find("Img").gameObject.SetActive(false);
                trnfProf.Find("Sprite").gameObject.SetActive(true);
                StartCoroutine(LoadImage(trnfProf.Find("Sprite").GetComponent<UITexture>(), CGameProxy.Instance.GuildBtlEnemyList[i].ProfImg));
            } else {
                trnfProf.Find("Img").gameObject.SetActive(true);
                trnfProf.Find("Sprite").gameObject.SetActive(false);
            }
            trnfProf.Find("Label").GetComponent<UILabel>().text = String.Format("Lv{0} ", CGameProxy.Instance.GuildBtlEnemyList[i].Lv) + CGameProxy.Instance.GuildBtlEnemyList[i].Nickname;
        }
        for (int i = 0; i < 3; i++) {
            Transform trnfProf = trnfPanel.Find("MyTeam/frame" + (i + 1));
            if (CGameProxy.Instance.GuildBtlList[i].ProfImg != string.Empty && CGameProxy.Instance.GuildBtlList[i].ProfImg != "null") {
                trnfProf.Find("Img").gameObject.SetActive(false);
                trnfProf.Find("Sprite").gameObject.SetActive(true);
                StartCoroutine(LoadImage(trnfProf.Find("Sprite").GetComponent<UITexture>(), CGameProxy.Instance.GuildBtlList[i].ProfImg));
            } else {
                trnfProf.Find("Img").gameObject.SetActive(true);
                trnfProf.Find("Sprite").gameObject.SetActive(false);
            }
            trnfProf.Find("Label").GetComponent<UILabel>().text = String.Format("Lv{0} ", CGameProxy.Instance.GuildBtlList[i].Lv) + CGameProxy.Instance.GuildBtlList[i].Nickname;
        }

        trnfPanel.gameObject.SetActive(true);

        // Started by name, so it can also be stopped by name.
        StartCoroutine("FinishRound");
    }
    /// <summary>
    /// Starts the stage and builds the in-game UI before the intro timeline begins. The timeline
    /// shows the round panel for 2 s, then the Round banner, plays the slash clip after 0.6 s, and
    /// after another 0.5 s hides the banner and shows PanelInGame: 3.1 s in all.
    /// </summary>
    public IEnumerator FinishRound() {
        // Requires a scene object named Stage that carries CGuildBtlStage.
        CGuildBtlStage stg = GameObject.Find("Stage").GetComponent<CGuildBtlStage>();
        stg.StartGame();
        DisplayGameUI();

        yield return new WaitForSeconds(2.0f);

        transform.Find("Panel").gameObject.SetActive(true);
        transform.Find("Panel/Round").gameObject.SetActive(true);
        transform.Find("PanelRound").gameObject.SetActive(false);
        yield return new WaitForSeconds(0.6f);
        PlayEffectSound(1);
        yield return new WaitForSeconds(0.5f);
        transform.Find("Panel/Round").gameObject.SetActive(false);
        transform.Find("PanelInGame").gameObject.SetActive(true);
    }
    /// <summary>
    /// Hides the in-game board and hands the outcome to the result coroutine, started by name with
    /// bWin as its argument.
    /// </summary>
    public void DisplayResult(bool bWin) {
        transform.Find("PanelInGame").gameObject.SetActive(false);
        StartCoroutine("DisplayFinishResult", bWin);
    }
    /// <summary>
    /// Timeline: waits 1.5 s, shows the win or lose effect with its clip and the Result sprite on
    /// Panel, waits another 1.5 s, then replaces Panel with PanelResult, which shows the final clip
    /// and both guilds.
    /// </summary>
    IEnumerator DisplayFinishResult(bool bWin) {
        Transform trnfResult = transform.Find("PanelResult");
        Transform trnfPrnt = transform.Find("Panel");
        yield return new WaitForSeconds(1.5f);
        if (bWin) {
            Transform trnf;
            trnf = Instantiate(m_trnfWinPrf, trnfPrnt.position, Quaternion.identity) as Transform;
            trnf.parent = trnfPrnt;
            // The effect is parented under Panel, scaled to 640 in local units, and destroyed
            // after 1.5 s, the same length as the wait that follows.
            trnf.localScale = new Vector3(640, 640, 640);
            Destroy(trnf.gameObject, 1.5f);

            PlayEffectSound(4);
            Transform trnfResultPanle = trnfPrnt.Find("Result");
            trnfResultPanle.GetComponent<UISprite>().spriteName = "pvpround_win";
            trnfResultPanle.gameObject.SetActive(true);
        } else {
            Transform trnf;
            trnf = Instantiate(m_trnfLosePrf, trnfPrnt.position, Quaternion.identity) as Transform;
            trnf.parent = trnfPrnt;
            trnf.localScale = new Vector3(640, 640, 640);
            Destroy(trnf.gameObject, 1.5f);

            PlayEffectSound(5);
            Transform trnfResultPanle = trnfPrnt.Find("Result");
            trnfResultPanle.GetComponent<UISprite>().spriteName = "pvpround_lose";
            trnfResultPanle.gameObject.SetActive(true);
        }
        yield return new WaitForSeconds(1.5f);
        trnfPrnt.gameObject.SetActive(false);
        trnfResult.gameObject.SetActive(true);

        if (bWin) {
            trnfResult.Find("ResultBg").GetComponent<UISprite>().spriteName = "pvpresults_win_effect";
            PlayEffectSound(6);
            // The bracketed hex codes are NGUI colour markup, and [-] ends the colour.
            trnfResult.Find("ResultBg/Label").GetComponent<UILabel>().text = "[FF9E10]Win!![-]";
        } else {
            trnfResult.Find("ResultBg").GetComponent<UISprite>().spriteName = "pvpresults_lose_effect";
            PlayEffectSound(7);
            trnfResult.Find("ResultBg/Label").GetComponent<UILabel>().text = "[DA0707]Lose[-]";
        }
        trnfResult.Find("MyTeamLogo").GetComponent<UISprite>().spriteName = ("emb_" + m_guildVO.Emblem);
        trnfResult.Find("MyTeamLogo/Label").GetComponent<UILabel>().text = m_guildVO.GuildName;
        trnfResult.Find("EnemyTeamLogo").GetComponent<UISprite>().spriteName = ("emb_" + m_enemyGuildVO.Emblem);
        trnfResult.Find("EnemyTeamLogo/Label").GetComponent<UILabel>().text = m_enemyGuildVO.GuildName;
    }

    /// <summary>
    /// Plays the round clip, case 2 of PlayEffectSound.
    /// </summary>
    public void PlayResultPlayerSound() {
        PlayEffectSound(2);
    }

    public void PlayResultSound() {
        PlayEffectSound(2);
    }

    /// <summary>
    /// Dims the hero card just used in a member's row and brings the next card forward. Card names
    /// use 1-based digits, so "P" + (nSlot+1) + nIdx is the card at hero index nIdx-1. For example,
    /// nSlot 0 and nIdx 1 dims P11 and draws m_arrHero[0,1] on P12.
    /// </summary>
    public void SetNextDeck(bool bPlayer, int nSlot, int nIdx) {
        if (bPlayer) {
            transform.Find("PanelInGame/P" + (nSlot + 1) + nIdx + "/Dim").gameObject.SetActive(true);
            // nIdx 3 means the row's third card has been dimmed, and no fourth card exists to
            // advance to.
            if (nIdx == 3) {
                return;
            }
            Transform trnfSelect = transform.Find("PanelInGame/P" + (nSlot + 1) + (nIdx + 1));
            if (trnfSelect == null) {
                return;
            }
            // Raises depth by nIdx*200 (200 for the second card, 400 for the third) so later cards
            // draw over earlier ones. The amount is added to the existing depth, so repeated calls
            // keep raising it. This runs before DisplayHero, which bases its layer depths on this
            // sprite's depth.
            trnfSelect.GetComponent<UISprite>().depth += (nIdx * 2) * 100;
            DisplayHero(trnfSelect.Find("Charc"), m_arrHero[nSlot, nIdx]);
            trnfSelect.Find("Dim").gameObject.SetActive(false);
            trnfSelect.Find("Dim").GetComponent<UISprite>().depth += (nIdx * 2) * 100;
            Transform trnfNicknm = trnfSelect.Find("Sprite");
            trnfNicknm.GetComponent<UISprite>().depth += (nIdx * 2) * 100;
            trnfNicknm.Find("Label").GetComponent<UILabel>().depth += (nIdx * 2) * 100;
        } else {
            // Enemy mirror of the branch above, using E-prefixed cards and m_arrEnemy.
            transform.Find("PanelInGame/E" + (nSlot + 1) + nIdx + "/Dim").gameObject.SetActive(true);
            if (nIdx == 3) {
                return;
            }
            Transform trnfSelect = transform.Find("PanelInGame/E" + (nSlot + 1) + (nIdx + 1));
            if (trnfSelect == null) {
                return;
            }
            trnfSelect.GetComponent<UISprite>().depth += (nIdx * 2) * 100;
            DisplayHero(trnfSelect.Find("Charc"), m_arrEnemy[nSlot, nIdx]);
            trnfSelect.Find("Dim").gameObject.SetActive(false);
            trnfSelect.Find("Dim").GetComponent<UISprite>().depth += (nIdx * 2) * 100;
            Transform trnfNicknm = trnfSelect.Find("Sprite");
            trnfNicknm.GetComponent<UISprite>().depth += (nIdx * 2) * 100;
            trnfNicknm.Find("Label").GetComponent<UILabel>().depth += (nIdx * 2) * 100;
        }
    }

    /// <summary>
    /// The cache file is named after the URL's last path segment; for example, "a/b/face.png"
    /// becomes face.png in the temporary cache folder. The file is tried first, and on error the
    /// URL is fetched and its bytes are written to that file so the next load reads the cache.
    /// </summary>
    IEnumerator LoadImage(UITexture uiTexure, string sUrl) {
        string[] sArrImg = sUrl.Split('/');
        WWW bmp = new WWW("file://" + Application.temporaryCachePath + "/" + sArrImg[sArrImg.Length - 1]);
        yield return bmp;
        if (bmp.error != null) {
            bmp = new WWW(sUrl);
            yield return bmp;
            if (bmp.error != null) {
                // If the download also fails, the texture is left as it was.
                yield break;
            }
            System.IO.File.WriteAllBytes(Application.temporaryCachePath + "/" + sArrImg[sArrImg.Length - 1], bmp.bytes);
        }
        uiTexure.mainTexture = bmp.texture;
    }
    /// <summary>
    /// Applies guild building bonuses to every hero, then fills the in-game board: guild names,
    /// emblems and bonus levels, plus all eighteen hero cards with their affinity percentages.
    /// </summary>
    public void DisplayGameUI() {
        // Removes the dim from card P21, the first hero of the second member.
        transform.Find("PanelInGame/P21/Dim").gameObject.SetActive(false);
        for (int s = 0; s < 3; s++) {
            // Building info 6 supplies passive attack and info 7 passive defence. Each side's nine
            // heroes take their own guild's values.
            m_arrHero[s, 0].PassiveAttack = m_guildVO.GetGuildBdInfo(6).Attr; // ATK
            m_arrHero[s, 1].PassiveAttack = m_guildVO.GetGuildBdInfo(6).Attr;
            m_arrHero[s, 2].PassiveAttack = m_guildVO.GetGuildBdInfo(6).Attr;
            m_arrEnemy[s, 0].PassiveAttack = m_enemyGuildVO.GetGuildBdInfo(6).Attr; // ATK
            m_arrEnemy[s, 1].PassiveAttack = m_enemyGuildVO.GetGuildBdInfo(6).Attr;
            m_arrEnemy[s, 2].PassiveAttack = m_enemyGuildVO.GetGuildBdInfo(6).Attr;
            m_arrHero[s, 0].PassiveDefence = m_guildVO.GetGuildBdInfo(7).Attr; // DEF
            m_arrHero[s, 1].PassiveDefence = m_guildVO.GetGuildBdInfo(7).Attr;
            m_arrHero[s, 2].PassiveDefence = m_guildVO.GetGuildBdInfo(7).Attr;
            m_arrEnemy[s, 0].PassiveDefence = m_enemyGuildVO.GetGuildBdInfo(7).Attr; // DEF
            m_arrEnemy[s, 1].PassiveDefence = m_enemyGuildVO.GetGuildBdInfo(7).Attr;
            m_arrEnemy[s, 2].PassiveDefence = m_enemyGuildVO.GetGuildBdInfo(7).Attr;
        }
        Transform trnfGuild = transform.Find("PanelInGame");
        Transform trnfStatus = trnfGuild.Find("Guild1");
        trnfStatus.Find("Nickname").GetComponent<UILabel>().text = m_guildVO.GuildName;
        trnfStatus.Find("Image").GetComponent<UISprite>().spriteName = ("emb_" + m_guildVO.Emblem);
        trnfStatus.Find("Label1").GetComponent<UILabel>().text = String.Format("Lv{0} ", m_guildVO.GetGuildBdInfo(6).Level); // ATK
        trnfStatus.Find("Label2").GetComponent<UILabel>().text = String.Format("Lv{0} ", m_guildVO.GetGuildBdInfo(7).Level); // DEF
        trnfStatus = transform.Find("PanelInGame/Guild2");
        trnfStatus.Find("Nickname").GetComponent<UILabel>().text = m_enemyGuildVO.GuildName;
        trnfStatus.Find("Image").GetComponent<UISprite>().spriteName = ("emb_" + m_enemyGuildVO.Emblem);
        trnfStatus.Find("Label1").GetComponent<UILabel>().text = String.Format("Lv{0} ", m_enemyGuildVO.GetGuildBdInfo(6).Level); // ATK
        trnfStatus.Find("Label2").GetComponent<UILabel>().text = String.Format("Lv{0} ", m_enemyGuildVO.GetGuildBdInfo(7).Level); // DEF

        // For each member row, draws the player card P(s+1)(k+1) and the enemy card E(s+1)(k+1),
        // with the same affinity rule as the entry panel.
        for (int s = 0; s < 3; s++) {
            for (int k = 0; k < 3; k++) {
                Transform trnfPlayer = trnfGuild.Find("P" + (s + 1) + (k + 1));
                DisplayHero(trnfPlayer.Find("Charc"), m_arrHero[s, k]);
                int nPer = 0;
                for (int i = 0; i < 2; i++) {
                    int j = (k + (i + 1)) % 3;
                    if (m_arrHero[s, j] != null) {
                        if (m_arrHero[s, k].AttributeType == m_arrHero[s, j].AttributeType) {
                            nPer += 5;
                        }
                        else if (((m_arrHero[s, k].AttributeType + 4) % 5) == m_arrHero[s, j].AttributeType) {
                            nPer += 10;
                        }
                    }
                }
                trnfPlayer.Find("Frame/Per").GetComponent<UILabel>().text = String.Format(m_arrHero[s, k].AttributeColor, nPer + "%");
                Transform trnfEnemy = trnfGuild.Find("E" + (s + 1) + (k + 1));
                DisplayHero(trnfEnemy.Find("Charc"), m_arrEnemy[s, k]);
                nPer = 0;
                for (int i = 0; i < 2; i++) {
                    int j = (k + (i + 1)) % 3;
                    if (m_arrEnemy[s, j] != null) {
                        if (m_arrEnemy[s, k].AttributeType == m_arrEnemy[s, j].AttributeType) {
                            nPer += 5;
                        }
                        else if (((m_arrEnemy[s, k].AttributeType + 4) % 5) == m_arrEnemy[s, j].AttributeType) {
                            nPer += 10;
                        }
                    }
                }
                trnfEnemy.Find("Frame/Per").GetComponent<UILabel>().text = String.Format(m_arrEnemy[s, k].AttributeColor, nPer + "%");
            }
        }
    }

    /// <summary>
    /// Sets all four button state sprites and shows the normal one on the Background child at once.
    /// If the parent has a BackgroundOff sibling, its fill is reset to zero.
    /// </summary>
    void ChangeActiveItemSprites(UIButton uiImgBtn, string sNormal, string sHover, string sPressed, string sDisabled, string sBack) {
        uiImgBtn.normalSprite = sNormal;
        uiImgBtn.hoverSprite = sHover;
        uiImgBtn.pressedSprite = sPressed;
        uiImgBtn.disabledSprite = sDisabled;
        UISprite sprite = uiImgBtn.transform.Find("Background").GetComponent<UISprite>();
        sprite.spriteName = sNormal;
        Transform bgOff = uiImgBtn.transform.parent.Find("BackgroundOff");
        if (bgOff != null) {
            UISprite uiBack = bgOff.GetComponent<UISprite>();
            uiBack.fillAmount = 0.0f;
        }
    }

    /// <summary>
    /// Sends a shuffle request for one member slot. The reply arrives through
    /// UpdGuildBtlAcntShflFinish, which Start subscribed to the proxy.
    /// </summary>
    public void ShuffleBtn() {
        Transform trnfPrnt = UIButton.current.transform.parent;
        // The slot is the last character of the button name: "ShuffleButton2" gives 2, and a
        // non-digit makes int.Parse throw a FormatException.
        int nSlot = int.Parse(UIButton.current.name.Substring(UIButton.current.name.Length - 1));
        CGameProxy.Instance.UpdGuildBtlAcntShfl(m_guildVO.GuildCode, nSlot);
    }
    /// <summary>
    /// Handles the shuffle reply for nSlot. The button name uses nSlot as given and the count is
    /// read from Shuffle1[nSlot-1]. The deck row is indexed by nSlot directly, and the Hero and
    /// Profile transforms by nSlot+1.
    /// </summary>
    void UpdGuildBtlAcntShflFinish(int nSlot) {
        Transform trnfPanel = transform.Find("PanelGBEnter");
        Transform trnfMyTeam = trnfPanel.Find("Bg/Sprite/MyTeam");
        trnfMyTeam.Find("ShuffleButton" + nSlot + "/Label").GetComponent<UILabel>().text = CGameProxy.Instance.Shuffle1[(nSlot-1)].ToString();
        trnfMyTeam.Find("ShuffleButton" + nSlot).GetComponent<UIButton>().isEnabled = false;

        CGuildBtlStage stage = GameObject.Find("Stage").GetComponent<CGuildBtlStage>();
        // OK is disabled while the row changes. Stopping before starting means each shuffle
        // restarts a single 2.3 s lock instead of stacking timers.
        trnfPanel.Find("Bg/Sprite/OkButton").GetComponent<UIButton>().isEnabled = false;
        StopCoroutine("ReactiveBtn");
        StartCoroutine("ReactiveBtn");
        for (int i = 0; i < 3; i++) {
            // Each hero is cloned twice from the proxy deck, with Init and Multiple 6.0 applied:
            // one copy for the UI grid and one for the stage's HeroList. The two therefore end up
            // as separate objects.
            CHeroVO clone = CGameProxy.Instance.GuildBattleDeckList[nSlot, i].Clone();
            clone.Init();
            clone.Multiple = 6.0f;
            m_arrHero[nSlot, i] = clone;
            clone = m_arrHero[nSlot, i].Clone();
            clone.Init();
            clone.Multiple = 6.0f;
            stage.HeroList[nSlot, i] = clone;

            Transform trnfHero = trnfMyTeam.Find("Hero" + (nSlot + 1) + (i + 1));
            Transform trnfTmp;
            // An install effect is placed on each hero card at scale 120 and removed after 3 s.
            trnfTmp = Instantiate(m_trnfInstPrf, trnfHero.position, Quaternion.identity) as Transform;
            trnfTmp.parent = trnfHero;
            trnfTmp.localScale = new Vector3(120, 120, 120);
            Destroy(trnfTmp.gameObject, 3.0f);
            if (m_bundleUIChar == null) {
                m_bundleUIChar = CGameProxy.Instance.GetAssetBundle("UICharacters.unity3d");
            }
            DisplayHero(trnfHero.Find("Charc"), m_arrHero[nSlot, i]);
            // Same two-neighbour affinity rule as in DisplayGuildBtlDeck, run on the refreshed
            // row.
            int nPer = 0;
            for (int j = 0; j < 2; j++) {
                int k = (i + (j + 1)) % 3;
                if (m_arrHero[nSlot, k] != null) {
                    if (m_arrHero[nSlot, i].AttributeType == m_arrHero[nSlot, k].AttributeType) {
                        nPer += 5;
                    }
                    else if (((m_arrHero[nSlot, i].AttributeType + 4) % 5) == m_arrHero[nSlot, k].AttributeType) {
                        nPer += 10;
                    }
                }
            }
            trnfHero.Find("Frame/Per").GetComponent<UILabel>().text = String.Format(m_arrHero[nSlot, i].AttributeColor, nPer + "%");
        }
        Transform trnfProf = trnfMyTeam.Find("Profile" + (nSlot + 1));
        Transform trnfProfTmp;
        // The member's profile is redrawn with the same empty-or-"null" fallback, and a larger
        // install effect (scale 150) is placed over it.
        if (CGameProxy.Instance.GuildBtlList[nSlot].ProfImg != string.Empty && CGameProxy.Instance.GuildBtlList[nSlot].ProfImg != "null") {
            trnfProf.Find("Fr/Img").gameObject.SetActive(false);
            trnfProf.Find("Fr/Texture").gameObject.SetActive(true);
            StartCoroutine(LoadImage(trnfProf.Find("Fr/Texture").GetComponent<UITexture>(), CGameProxy.Instance.GuildBtlList[nSlot].ProfImg));
        } else {
            trnfProf.Find("Fr/Img").gameObject.SetActive(true);
            trnfProf.Find("Fr/Texture").gameObject.SetActive(false);
        }
        trnfProfTmp = Instantiate(m_trnfInstPrf, trnfProf.position, Quaternion.identity) as Transform;
        trnfProfTmp.parent = trnfProf;
        trnfProfTmp.localScale = new Vector3(150, 150, 150);
        Destroy(trnfProfTmp.gameObject, 3.0f);
        trnfProf.Find("Sprite/Nickname").GetComponent<UILabel>().text = String.Format("Lv{0} ", CGameProxy.Instance.GuildBtlList[nSlot].Lv) + CGameProxy.Instance.GuildBtlList[nSlot].Nickname;
    }
    /// <summary>
    /// Re-enables OK 2.3 s after the latest shuffle reply.
    /// </summary>
    IEnumerator ReactiveBtn() {
        yield return new WaitForSeconds(2.3f);
        transform.Find("PanelGBEnter/Bg/Sprite/OkButton").GetComponent<UIButton>().isEnabled = true;
    }
    public void GoGuildBtl() {
        CGameProxy.Instance.ExeLoadLevelAsync("Gd_pvp_01");
    }

    /// <summary>
    /// Plays one of eight clips through the main camera's AudioSource. A SOUND setting of "N"
    /// silences all of them.
    /// </summary>
    public void PlayEffectSound(int nSnd) {
        if (CGameProxy.Instance.SOUND == "N") {
            return;
        }
        // Case numbers: 1 slash, 2 round, 3 character, 4 win, 5 lose, 6 final win, 7 final lose, 8
        // order. Any other number plays nothing.
        switch (nSnd) {
            case 1:
                Camera.main.audio.PlayOneShot(m_auSlash);
				break;
            case 2:
                Camera.main.audio.PlayOneShot(m_auRound);
				break;
            case 3:
                Camera.main.audio.PlayOneShot(m_auCharc);
				break;
            case 4:
                Camera.main.audio.PlayOneShot(m_auWin);
				break;
            case 5:
                Camera.main.audio.PlayOneShot(m_auLose);
				break;
            case 6:
                Camera.main.audio.PlayOneShot(m_auRsltWin);
				break;
            case 7:
                Camera.main.audio.PlayOneShot(m_auRsltLose);
				break;
            case 8:
                Camera.main.audio.PlayOneShot(m_auOdr);
				break;
        }
    }

    /// <summary>
    /// Draws one hero card under a parent sprite and stacks its layers relative to the parent's
    /// depth d: portrait at d+1, level at d+2, frame at d+19, and stars at d+20 to d+26. The frame
    /// therefore covers the portrait and level but not the stars. m_bundleUIChar must be loaded
    /// first.
    /// </summary>
    public void DisplayHero(Transform trnfCharc, CHeroVO heroVO) {
        int depth = trnfCharc.parent.GetComponent<UISprite>().depth;
        trnfCharc.parent.Find("Frame").GetComponent<UISprite>().spriteName = ("team_slot_fram_" + heroVO.AttributeType);
        UISprite uiSprite = trnfCharc.GetComponent<UISprite>();
        // The atlas name comes from the first three characters of ImageName, so a name shorter
        // than three characters makes Substring throw.
        uiSprite.atlas = m_bundleUIChar.Load("UICharacter" + heroVO.ImageName.Substring(0, 3), typeof(UIAtlas)) as UIAtlas;
        uiSprite.spriteName = heroVO.ImageName;
        uiSprite.depth = depth + 1;
        trnfCharc.Find("New").gameObject.SetActive(heroVO.IsNew);
        trnfCharc.Find("Lv").gameObject.SetActive(true);
        UILabel uiLv = trnfCharc.Find("Lv").GetComponent<UILabel>();
        uiLv.text = "Lv" + heroVO.Level;
        uiLv.depth = depth + 2;
        // Seven star slots: stars below MaxEnchant are shown, and those below Enchant are filled.
        // For example, MaxEnchant 5 and Enchant 3 gives S1–S3 filled, S4–S5 as empty backgrounds,
        // and S6–S7 hidden.
        for (int j = 0; j < 7; j++) {
            Transform trnfStar = trnfCharc.Find("S" + (j + 1));
            if (j < heroVO.MaxEnchant) {
                trnfStar.gameObject.SetActive(true);
                UISprite uiStar = trnfStar.GetComponent<UISprite>();
                uiStar.depth = depth + (20 + j);
                if (j < heroVO.Enchant) {
                    uiStar.spriteName = "ico_star";
                } else {
                    uiStar.spriteName = "ico_star_bg";
                }
            } else {
                trnfStar.gameObject.SetActive(false);
            }
        }
        trnfCharc.parent.Find("Frame").GetComponent<UISprite>().depth = depth + 19;
    }
    /// <summary>
    /// Shows a fixed alert message through Alert.
    /// </summary>
    public void DisplayNoEnemy() {
        Alert("マッチング可能な相手がいません。\n暫くしてから挑戦してください。");
    }

    public void DisplayIdle() {
        Alert("現在メンテナンスのため\nアリーナに挑戦できません。");
    }

    /// <summary>
    /// Shows PanelAlert with the given text. The panel's buttons are left as they are.
    /// </summary>
    public void Alert(string sMsg) {
        Transform trnfPanel = transform.Find("PanelAlert");
        trnfPanel.gameObject.SetActive(true);
        UILabel uiLbl = trnfPanel.Find("Bg/Sprite/Label").GetComponent<UILabel>();
        uiLbl.text = sMsg;
    }
    /// <summary>
    /// Only hides the panel, so the buttons toggled by Confirm stay as Confirm set them.
    /// </summary>
    public void CloseAlert() {
        Transform trnfPanel = transform.Find("PanelAlert");
        trnfPanel.gameObject.SetActive(false);
    }
    /// <summary>
    /// Reuses the alert panel as a confirmation: it sets the text, hides Button230, shows ButtonNo,
    /// and then shows the panel.
    /// </summary>
    public void Confirm(string sMsg) {
        Transform trnfPanel = transform.Find("PanelAlert/Bg/Sprite");
        UILabel uiLbl = trnfPanel.Find("Label").GetComponent<UILabel>();
        uiLbl.text = sMsg;
        trnfPanel.Find("Button230").gameObject.SetActive(false);
        trnfPanel.Find("ButtonNo").gameObject.SetActive(true);
        UIButton uiBtn = trnfPanel.Find("ButtonNo").GetComponent<UIButton>();
        transform.Find("PanelAlert").gameObject.SetActive(true);
    }
}
