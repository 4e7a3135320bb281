/*
 * Drives the team PvP screens: the entry panel showing both decks, the player's choice of battle
 * order, the round intro, the in-game status bars, the per-round and final results, the alert
 * dialogs and the scene changes. Start loads effect prefabs, sound clips and the character-atlas
 * bundle, so it has to run before any display method. DisplayPvpDeck stores both decks and both
 * players' info arrays in fields, and DisplayRound, DisplayGameUI and DisplayFinalResult read them
 * back later, so it must be called first. The order picked through UpdateOrder is kept in
 * m_nArrOrdr until StartPvp passes it to the CTeamPvpStage found on the object named Stage.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CTPVPUIController : MonoBehaviour {

    private Transform m_trnfEffPrf;
    private AudioClip m_auSlash;
    private AudioClip m_auRound;
    private AudioClip m_auCharc;
    private AudioClip m_auWin;
    private AudioClip m_auRsltWin;
    private AudioClip m_auRsltLose;
    private AudioClip m_auOdr;
    private Transform m_trnfWinPrf;
    private Transform m_trnfLosePrf;
    private string m_sEnmyNicknm;
    private string m_sEnmyProfImg;

    /// <summary>
    /// Both three-slot arrays start out holding nulls and are replaced with the proxy's deck arrays
    /// in DisplayPvpDeck; DisplayRound calls Init on every element, so it depends on that
    /// replacement having happened.
    /// </summary>
    private CHeroVO[] m_arrEnemy = new CHeroVO[3];
    private CHeroVO[] m_arrHero = new CHeroVO[3];
    /// <summary>
    /// Battle order per player hero slot, where 0 means not yet chosen and 1 to 3 is the position;
    /// UpdateOrder writes it and StartPvp fills any remaining zeros before the stage reads it.
    /// </summary>
    private int[] m_nArrOrdr = new int[3];
    /// <summary>
    /// Counts accepted order clicks; its parity decides whether the next click in UpdateOrder picks
    /// the first hero (even) or the second (odd).
    /// </summary>
    private int m_nClkCnt;
    private AssetBundle m_bundleUIChar;
    /// <summary>
    /// Player info arrays in the layout used throughout: index 0 is the PvP point total as a
    /// numeric string, 1 the nickname, 2 the profile image URL, and 3 the level.
    /// </summary>
    private string[] m_sArrHero;
    private string[] m_sArrEnemy;
    /// <summary>
    /// Kept as strings and parsed again in DisplayGameUI, so they must hold integers or int.Parse
    /// throws there.
    /// </summary>
    private string m_sTPvpPoint;
    private string m_sTPvpEnemyPoint;

	void Start () {

        // 効果素材初期化
        AssetBundle bundleEff = CGameProxy.Instance.GetAssetBundle("Effects001.unity3d");
        m_trnfEffPrf = bundleEff.Load("Pvp_round_FX_01_SET", typeof(Transform)) as Transform;
        m_trnfWinPrf = bundleEff.Load("Pvp_win_wing_FX", typeof(Transform)) as Transform;
        m_trnfLosePrf = bundleEff.Load("Pvp_lose_FX", typeof(Transform)) as Transform;

        // 効果音初期化
        AssetBundle bundleSnd = CGameProxy.Instance.GetAssetBundle("Sounds001.unity3d");
        m_auSlash = bundleSnd.Load("001_pvp_effect_001", typeof(AudioClip)) as AudioClip;
        m_auRound = bundleSnd.Load("001_pvp_round_001", typeof(AudioClip)) as AudioClip;
        m_auCharc = bundleSnd.Load("001_pvp_character_001", typeof(AudioClip)) as AudioClip;
        m_auWin = bundleSnd.Load("001_pvp_win_001", typeof(AudioClip)) as AudioClip;
        m_auRsltWin = bundleSnd.Load("001_pvp_finalwin_001", typeof(AudioClip)) as AudioClip;
        m_auRsltLose = bundleSnd.Load("001_pvp_finallose_001", typeof(AudioClip)) as AudioClip;
        m_auOdr = bundleSnd.Load("001_pvp_order_001", typeof(AudioClip)) as AudioClip;

        // The bundle is kept in a field because every portrait atlas is loaded from it later, on
        // demand, by name.
        m_bundleUIChar = CGameProxy.Instance.GetAssetBundle("UICharacters.unity3d");
	}
	
	// Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// Fills the entry panel from the proxy's current decks and from the two info arrays, and
    /// caches all of them for the later round, in-game and result screens.
    /// </summary>
    public void DisplayPvpDeck(string[] sArrHero, string[] sArrEnemy)
    {
        m_arrEnemy = CGameProxy.Instance.TPVPEnemyDeckList;
        m_arrHero = CGameProxy.Instance.TPVPDeckList;
        m_sArrHero = sArrHero;
        m_sArrEnemy = sArrEnemy;

        Transform trnfEnter = this.transform.Find("PanelPvpEnter");
        Transform trnfInfo = trnfEnter.Find("Bg/Sprite");

        // 現エリア取得
        CAreaVO areaVO = CGameProxy.Instance.CurrentPvpArea;

        Transform trnfEnemy = trnfInfo.Find("EnemyTeam");
        Transform trnfProfile = trnfEnemy.Find("Profile/Fr");

        // The nickname and image are cached now because DisplayGameUI shows the enemy without
        // getting the info array again.
        m_sEnmyProfImg = sArrEnemy[2];
        m_sEnmyNicknm = string.Format("Lv{0} ", sArrEnemy[3]) + sArrEnemy[1];

        // The profile texture is only fetched when the URL is neither empty nor the literal text
        // "null"; otherwise the default Img child is shown. The same check repeats for every
        // profile picture in this class.
        if (sArrEnemy[2] != string.Empty && sArrEnemy[2] != "null")
        {
            trnfProfile.Find("Img").gameObject.SetActive(false);
            trnfProfile.Find("Texture").gameObject.SetActive(true);
            StartCoroutine(LoadImage(trnfProfile.Find("Texture").GetComponent<UITexture>(), sArrEnemy[2]));
        }
        else
        {
            trnfProfile.Find("Img").gameObject.SetActive(true);
            trnfProfile.Find("Texture").gameObject.SetActive(false);
        }

        trnfEnemy.Find("NickName").GetComponent<UILabel>().text = string.Format("Lv{0} ", sArrEnemy[3]) + sArrEnemy[1];
        // For example, a point string of "1800" gives rank 4 and the sprite "pvpentry_lv_4", and
        // its label reads "1,800" followed by the points suffix.
        trnfEnemy.Find("RankImg").GetComponent<UISprite>().spriteName = "pvpentry_lv_" + GetTPvpLevel(int.Parse(sArrEnemy[0]));
        m_sTPvpEnemyPoint = sArrEnemy[0];
        trnfEnemy.Find("PvpPoint").GetComponent<UILabel>().text = string.Format("{0}点", int.Parse(sArrEnemy[0]).ToString("#,##0"));

        for (int i = 0; i < m_arrEnemy.Length; i++)
        {
            UISprite sprtCharc = trnfEnemy.Find("EnemyHero" + (i + 1) + "/Charc").GetComponent<UISprite>();
            // Each atlas is named "UICharacter" plus the first three characters of the hero's
            // image name, so every ImageName must be at least three characters long or Substring
            // throws.
            sprtCharc.atlas = m_bundleUIChar.Load("UICharacter" + m_arrEnemy[i].ImageName.Substring(0, 3), typeof(UIAtlas)) as UIAtlas;
            sprtCharc.spriteName = m_arrEnemy[i].ImageName;
        }

        Transform trnfMine = trnfInfo.Find("MyTeam");
        trnfProfile = trnfMine.Find("Profile/Fr");

        // 画像が有る場合、画像表示、ない場合、デフォルトの操縦者表示
        if (CGameProxy.Instance.ProfileImage != string.Empty && CGameProxy.Instance.ProfileImage != "null")
        {
            trnfProfile.Find("Img").gameObject.SetActive(false);
            trnfProfile.Find("Texture").gameObject.SetActive(true);
            StartCoroutine(LoadImage(trnfProfile.Find("Texture").GetComponent<UITexture>(), CGameProxy.Instance.ProfileImage));
        }
        else
        {
            trnfProfile.Find("Img").gameObject.SetActive(true);
            trnfProfile.Find("Texture").gameObject.SetActive(false);
        }

        // プロフィール表示
        trnfMine.Find("NickName").GetComponent<UILabel>().text = string.Format("Lv{0} ", CGameProxy.Instance.AccountLevelVO.Level) + CGameProxy.Instance.Nickname; 
        trnfMine.Find("RankImg").GetComponent<UISprite>().spriteName = "pvpentry_lv_" + GetTPvpLevel(int.Parse(sArrHero[0]));
        m_sTPvpPoint = sArrHero[0];
        trnfMine.Find("PvpPoint").GetComponent<UILabel>().text = string.Format("{0}点", int.Parse(sArrHero[0]).ToString("#,##0"));

        // ヒーローデッキ表示
        for ( int i = 0; i < CGameProxy.Instance.TPVPDeckList.Length; i++ ) 
        {
            Transform trnfHero = trnfMine.Find("Hero" + ( i + 1 ));
            DisplayHero(trnfHero.Find("Charc"), CGameProxy.Instance.TPVPDeckList[i]);

            // 相性による補正値計算
            int nPer = 0;
            // Compares hero i with the other two slots by stepping round the three-slot deck: for
            // i = 0 it checks slots 1 and 2, for i = 2 it checks 0 and 1.
            for (int j = 0; j < 2; j++) 
            {
                int l = ((i + (j + 1)) % 3);

                if (CGameProxy.Instance.TPVPDeckList[l] != null)
                {
                    // 同じ属性
                    if (CGameProxy.Instance.TPVPDeckList[i].AttributeType == CGameProxy.Instance.TPVPDeckList[l].AttributeType ) 
                    {
                        // Each teammate with the same attribute adds 5 percent, and each teammate
                        // whose attribute is the one before this hero's on a cycle of five adds
                        // 10, so the value ranges from 0 to 20.
                        nPer += 5;
                    }
                    else if ((CGameProxy.Instance.TPVPDeckList[i].AttributeType + 4) % 5 == CGameProxy.Instance.TPVPDeckList[l].AttributeType )
                    {
                        nPer += 10;
                    }
                }
            }
            // The hero's AttributeColor is used as the format string, with the percentage put in
            // its {0} placeholder.
            trnfHero.Find("Frame/Per").GetComponent<UILabel>().text = string.Format(CGameProxy.Instance.TPVPDeckList[i].AttributeColor, ( nPer + "%"));
        }

        // The panel is only turned on after every label and sprite is set, so it never appears
        // half-filled.
        trnfEnter.gameObject.SetActive(true);
    }

    public void GoAreaMap()
    {
        CGameProxy.Instance.ExeLoadLevelAsync("main");
    }

    /// <summary>
    /// Hides the entry panel, gives every unchosen slot the next free position starting at 2, and
    /// hands the order to the stage.
    /// </summary>
    public void StartPvp()
    {
        this.transform.Find("PanelPvpEnter").gameObject.SetActive(false);

        CTeamPvpStage stage = GameObject.Find("Stage").GetComponent<CTeamPvpStage>();

        int nOrdr = 2;

        // Example: if only the second hero was picked first, the array goes from {0,1,0} to
        // {2,1,3}. After a full UpdateOrder pass no zeros remain and this loop changes nothing.
        for( int i = 0; i < 3; i++) 
        {
            if (m_nArrOrdr[i] == 0)
            {
                m_nArrOrdr[i] = nOrdr++;
            }
        }


        stage.StartRound(m_nArrOrdr);
	}

    // ラウンド開始表示
    public void DisplayRound()
    {
        // ヒーロー初期化
        for (int i = 0; i < 3; i++)
        {
            // Resets both sides' heroes before any model is shown, so each round starts from the
            // state Init sets.
            m_arrHero[i].Init();
            m_arrEnemy[i].Init();
        }

        Transform left = this.transform.Find("PanelLeft/Sprite");

        // Slot i on the left holds the model of player hero i. The label and profile lines inside
        // the loop set the same values each time round.
        for ( int i = 0; i < 3;i++)
        {
            left.Find("Label").GetComponent<UILabel>().text = string.Format("Lv{0} ", m_sArrHero[3]) + m_sArrHero[1];

            Transform trnfPlayer = left.Find("Player");
            if (m_sArrHero[2] != string.Empty && m_sArrHero[2] != "null")
            {
                trnfPlayer.Find("Image").gameObject.SetActive(false);
                trnfPlayer.Find("Texture").gameObject.SetActive(true);
                StartCoroutine(LoadImage(trnfPlayer.Find("Texture").GetComponent<UITexture>(), m_sArrHero[2]));
            }
            else
            {
                trnfPlayer.Find("Image").gameObject.SetActive(true);
                trnfPlayer.Find("Texture").gameObject.SetActive(false);
            }

            Transform trnfPos = left.Find("Pos" + i);
            // Any model from an earlier round is destroyed at once rather than at frame end, so
            // each Pos slot holds only the new model and the next round's GetChild(0) still finds
            // the right object.
            if (trnfPos.childCount != 0)
            {
                DestroyImmediate(trnfPos.GetChild(0).gameObject);
            }
            Transform trnfChild = Instantiate(m_arrHero[i].CharacterPrefab, trnfPos.position, Quaternion.identity) as Transform;
            trnfChild.parent = trnfPos;
            // The models are parented under UI transforms, so they are turned 180 degrees about Y
            // and scaled by 200 to appear at UI size.
            trnfChild.localEulerAngles = new Vector3(0f, 180f, 0f);
            trnfChild.localScale = new Vector3(200f, 200f, 200f);
 
        }

        Transform right = this.transform.Find("PanelRight/Sprite");
        for (int i = 0; i < 3; i++)
        {
            right.Find("Label").GetComponent<UILabel>().text = string.Format("Lv{0} ", m_sArrEnemy[3]) + m_sArrEnemy[1];

            Transform trnfPlayer = right.Find("Player");
            if (m_sArrEnemy[2] != string.Empty && m_sArrEnemy[2] != "null")
            {
                trnfPlayer.Find("Image").gameObject.SetActive(false);
                trnfPlayer.Find("Texture").gameObject.SetActive(true);
                StartCoroutine(LoadImage(trnfPlayer.Find("Texture").GetComponent<UITexture>(), m_sArrEnemy[2]));
            }
            else
            {
                trnfPlayer.Find("Image").gameObject.SetActive(true);
                trnfPlayer.Find("Texture").gameObject.SetActive(false);
            }

            Transform trnfPos = right.Find("Pos" + i);
            if (trnfPos.childCount != 0)
            {
                DestroyImmediate(trnfPos.GetChild(0).gameObject);
            }
            Transform trnfChild = Instantiate(m_arrEnemy[i].CharacterPrefab, trnfPos.position, Quaternion.identity) as Transform;
            trnfChild.parent = trnfPos;
            trnfChild.localEulerAngles = new Vector3(0f, 180f, 0f);
            trnfChild.localScale = new Vector3(200f, 200f, 200f);
        }

        // The intro animation starts right after both sides are built, so the panels slide in
        // already filled.
        FinishRound();


    }

    /// <summary>
    /// Restarts the slide-in of both side panels and the VS scale and fade. The first TweenPosition
    /// on each panel is the entrance; HidePlayers uses the second one for the exit.
    /// </summary>
    public void FinishRound()
    {
        TweenPosition[] trnfPosRight = this.transform.Find("PanelRight").GetComponents<TweenPosition>();
        trnfPosRight[0].ResetToBeginning();
        TweenPosition[] trnfPosLeft = this.transform.Find("PanelLeft").GetComponents<TweenPosition>();
        trnfPosLeft[0].ResetToBeginning();

        TweenScale trnfScaleVs = this.transform.Find("PanelVs").GetComponent<TweenScale>();
        trnfScaleVs.ResetToBeginning();
        TweenAlpha trnfAlpVs = this.transform.Find("PanelVs").GetComponent<TweenAlpha>();
        trnfAlpVs.ResetToBeginning();

        // ResetToBeginning only rewinds a tween, so enabling each one is what makes it play again.
        trnfPosRight[0].enabled = true;
        trnfPosLeft[0].enabled = true;
        trnfScaleVs.enabled = true;
        trnfAlpVs.enabled = true;

        PlayEffectSound(3);

        // Started by name, so it could be stopped by the same string; with no argument it runs the
        // full intro-to-round-banner sequence.
        StartCoroutine("HidePlayers");
    }

    /// <summary>
    /// Waits 1.9 seconds for the intro, plays the second tween on each side panel, then shows the
    /// round banner for 1.6 seconds before hiding it.
    /// </summary>
    private IEnumerator HidePlayers()
    {
        yield return new WaitForSeconds(1.9f);
        TweenPosition[] trnfPosRight = this.transform.Find("PanelRight").GetComponents<TweenPosition>();
        trnfPosRight[1].ResetToBeginning();
        TweenPosition[] trnfPosLeft = this.transform.Find("PanelLeft").GetComponents<TweenPosition>();
        trnfPosLeft[1].ResetToBeginning();

        trnfPosRight[1].enabled = true;
        trnfPosLeft[1].enabled = true;

        Transform trnfRound = this.transform.Find("Panel/Round");
        trnfRound.gameObject.SetActive(true);

        yield return new WaitForSeconds(1.6f);
        trnfRound.gameObject.SetActive(false);
    }

    /// <summary>
    /// 死亡時演出
    /// </summary>
    /// <param name="bPlayer"></param>
    /// <param name="nSlot"></param>
    public void DisplayDeadSign(bool bPlayer, int nSlot)
    {
        Transform trnfFildie = this.transform.Find("PanelInGame");

        if (bPlayer)
        {
            // Slots are zero-based here while the UI children are named from 1, so slot 0 maps to
            // P1 or E1.
            trnfFildie.Find("P" + (nSlot + 1) + "/GmRslt").gameObject.SetActive(true);
        }
        else
        {
            trnfFildie.Find("E" + (nSlot + 1) + "/GmRslt").gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Shows the round win or lose banner with a grow-in tween, spawns the matching effect, and
    /// after two seconds EndRound hides the panel and tells the stage to save the result.
    /// </summary>
    public void DisplayResult(bool bWin)
    {
        this.transform.Find("Panel").gameObject.SetActive(true);

        TweenScale trnfScale = this.transform.Find("Panel/Result").GetComponent<TweenScale>();
        // The result sprite grows from 0.2 to 1.5 times its size over half a second.
        trnfScale.from = new Vector3(0.2f, 0.2f, 0.2f);
        trnfScale.to = new Vector3(1.5f, 1.5f, 1.5f);
        trnfScale.duration = 0.5f;
        trnfScale.ResetToBeginning();
        trnfScale.enabled = true;

        Transform trnfParent = this.transform.Find("Panel/Result");

        // 勝敗表示イメージを切り替える
        if (bWin)
        {
            trnfScale.transform.GetComponent<UISprite>().spriteName = "pvpround_win";

            // Only a win plays a sound; the lose branch shows its effect silently.
            PlayEffectSound(4);

            Transform trnfChild = Instantiate(m_trnfWinPrf, trnfParent.position, Quaternion.identity) as Transform;
            trnfChild.parent = trnfParent;
            trnfChild.localScale = new Vector3(420f, 420f, 420f);
            // The effect removes itself after three seconds, one second after EndRound has already
            // hidden its parent panel.
            Destroy(trnfChild.gameObject, 3f);
        }
        else
        {
            trnfScale.transform.GetComponent<UISprite>().spriteName = "pvpround_lose";

            Transform trnfChild = Instantiate(m_trnfLosePrf, trnfParent.position, Quaternion.identity) as Transform;
            trnfChild.parent = trnfParent;
            trnfChild.localScale = new Vector3(420f, 420f, 420f);
            Destroy(trnfChild.gameObject, 3f);
        }


        trnfParent.gameObject.SetActive(true);
        trnfScale.transform.gameObject.SetActive(true);

        // Started by name with one argument, which is how StartCoroutine passes bWin into
        // EndRound.
        StartCoroutine("EndRound", bWin);
    }

    /// <summary>
    /// 結果画面表示
    /// </summary>
    public void DisplayFinalResult(int nSp, int nBp, int nSWin, bool bWin )
    {
        // Fills the final result screen with the three given numbers, both players' names and
        // pictures, and the win or lose styling, then shows it.
        Transform trnfRslt = this.transform.Find("PanelResult");

        Transform trnfInfo = trnfRslt.Find("ResultInfo");
        trnfInfo.Find("SP").GetComponent<UILabel>().text = nSp.ToString();
        trnfInfo.Find("BP").GetComponent<UILabel>().text = nBp.ToString();
        trnfInfo.Find("SWin").GetComponent<UILabel>().text = nSWin.ToString();

        Transform trnfLogo = trnfRslt.Find("MyTeamLogo");

        if (CGameProxy.Instance.ProfileImage != string.Empty && CGameProxy.Instance.ProfileImage != "null")
        {
            trnfLogo.Find("Image").gameObject.SetActive(false);
            trnfLogo.Find("Texture").gameObject.SetActive(true);
            StartCoroutine(LoadImage(trnfLogo.Find("Texture").GetComponent<UITexture>(), CGameProxy.Instance.ProfileImage));
        }
        else
        {
            trnfLogo.Find("Image").gameObject.SetActive(true);
            trnfLogo.Find("Texture").gameObject.SetActive(false);
        }

        // This label reads the level from accountVO, while the entry and in-game panels read
        // AccountLevelVO.
        trnfLogo.Find("Nickname").GetComponent<UILabel>().text = string.Format("Lv{0} ", CGameProxy.Instance.accountVO.Level) + CGameProxy.Instance.Nickname;

        trnfLogo = trnfRslt.Find("EnemyTeamLogo");

        if (m_sArrEnemy[2] != string.Empty && m_sArrEnemy[2] != "null")
        {
            trnfLogo.Find("Image").gameObject.SetActive(false);
            trnfLogo.Find("Texture").gameObject.SetActive(true);
            StartCoroutine(LoadImage(trnfLogo.Find("Texture").GetComponent<UITexture>(), m_sArrEnemy[2]));
        }
        else
        {
            trnfLogo.Find("Image").gameObject.SetActive(true);
            trnfLogo.Find("Texture").gameObject.SetActive(false);
        }

        trnfLogo.Find("Nickname").GetComponent<UILabel>().text = string.Format("Lv{0} ", m_sArrEnemy[3]) + m_sArrEnemy[1];

        if (bWin)
        {
            trnfRslt.Find("ResultBg").GetComponent<UISprite>().spriteName = "pvpresults_win_effect";

            PlayEffectSound(6);
            // The bracketed hex codes are NGUI label color tags, and [-] ends the color.
            trnfRslt.Find("ResultBg/Label").GetComponent<UILabel>().text = "[FF9E10]Win!![-]";

        }
        else
        {
            trnfRslt.Find("ResultBg").GetComponent<UISprite>().spriteName = "pvpresults_lose_effect";

            PlayEffectSound(7);
            trnfRslt.Find("ResultBg/Label").GetComponent<UILabel>().text = "[DA0707]Lose[-]";
        }
        trnfRslt.gameObject.SetActive(true);
    }

    /// <summary>
    /// ターン終了演出
    /// </summary>
    /// <param name="bWin"></param>
    /// <returns></returns>
    private IEnumerator EndRound(bool bWin)
    {
        yield return new WaitForSeconds(2f);

        // Hiding the result panel before SaveTeamBtl means the banner is gone whatever the stage
        // does next.
        this.transform.Find("Panel").gameObject.SetActive(false);

        CTeamPvpStage stg = GameObject.Find("Stage").GetComponent<CTeamPvpStage>();
        stg.SaveTeamBtl(bWin);
    }

    /// <summary>
    /// Both result-sound methods play clip 2, the round clip.
    /// </summary>
    public void PlayResultPlayerSound()
    {
        PlayEffectSound(2);
    }

    public void PlayResultSound()
    {
        PlayEffectSound(2);
    }

    /// <summary>
    /// 友達のミニチームに移動
    /// </summary>
    public void GoFriend()
    {
        // In the friend-challenge mode it stores the friend's account number and loads the visit
        // scene; otherwise it returns to the area map.
        if ( CGameProxy.Instance.IsExPvp ) 
        {
            CGameProxy.Instance.VisitedUserId = CGameProxy.Instance.FriendAccount.AccountNo.ToString();
            CGameProxy.Instance.ExeLoadLevelAsync("visit");

        }
        else 
        {
            GoAreaMap();
        }

    }

    public void GoPVP()
    {
        CGameProxy.Instance.ExeLoadLevelAsync("a05_pvp_01");
    }

    /// <summary>
    /// Caches remote images under the temporary cache path, using the last URL segment as the file
    /// name, and always hands the texture over from the cached file.
    /// </summary>
    IEnumerator LoadImage(UITexture uiTexure, string sUrl)
    {
        string[] sArrImg = sUrl.Split('/');
        // Example: a URL ending in "/img/p123.png" is looked for as "p123.png" in the cache
        // folder. Two URLs with the same last segment share one cache file.
        WWW bmp = new WWW("file://" + Application.temporaryCachePath + "/" + sArrImg[sArrImg.Length - 1]);
        yield return bmp;
        
        // ローカルファイルがない場合、ネットから取得する。
        if ( bmp.error != null ) 
        {
            WWW wwwBmp = new WWW(sUrl);
            yield return wwwBmp;
            if ( wwwBmp.error != null )
            {
                // If the download fails, the coroutine ends and the texture keeps whatever it
                // showed before.
                yield break;
            }
            System.IO.File.WriteAllBytes(Application.temporaryCachePath + "/" + sArrImg[sArrImg.Length - 1], wwwBmp.bytes); //端末の保存領域に格納

            bmp = new WWW("file://" + Application.temporaryCachePath + "/" + sArrImg[sArrImg.Length - 1]);
            yield return bmp;
        }

        uiTexure.mainTexture = bmp.texture;
    }

    /// <summary>
    /// ゲームUI表示
    /// </summary>
    public void DisplayGameUI()
    {

        Transform trnfInGame = this.transform.Find("PanelInGame/Acnt1");

        // The points label and rank sprite come from m_sTPvpPoint, so this throws if
        // DisplayPvpDeck has not stored it yet.
        trnfInGame.Find("Nickname").GetComponent<UILabel>().text = string.Format("Lv{0} ", CGameProxy.Instance.AccountLevelVO.Level) + CGameProxy.Instance.Nickname;
        trnfInGame.Find("Lvl").GetComponent<UISprite>().spriteName = "pvpentry_lv_" + GetTPvpLevel(int.Parse(m_sTPvpPoint));
        trnfInGame.Find("Lvl").gameObject.SetActive(true);
        trnfInGame.Find("Label").GetComponent<UILabel>().text = string.Format("{0}点", int.Parse(m_sTPvpPoint).ToString("#,##0"));
        trnfInGame.Find("Label").gameObject.SetActive(true);

        if (CGameProxy.Instance.ProfileImage != string.Empty && CGameProxy.Instance.ProfileImage != "null")
        {
            trnfInGame.Find("Image").gameObject.SetActive(false);
            trnfInGame.Find("Texture").gameObject.SetActive(true);
            StartCoroutine(LoadImage(trnfInGame.Find("Texture").GetComponent<UITexture>(), CGameProxy.Instance.ProfileImage));
        }
        else
        {
            trnfInGame.Find("Image").gameObject.SetActive(true);
            trnfInGame.Find("Texture").gameObject.SetActive(false);
        }

        trnfInGame = this.transform.Find("PanelInGame/Acnt2");

        trnfInGame.Find("Nickname").GetComponent<UILabel>().text = m_sEnmyNicknm;
        trnfInGame.Find("Lvl").GetComponent<UISprite>().spriteName = "pvpentry_lv_" + GetTPvpLevel(int.Parse(m_sTPvpEnemyPoint));
        trnfInGame.Find("Lvl").gameObject.SetActive(true);
        trnfInGame.Find("Label").GetComponent<UILabel>().text = string.Format("{0}点", int.Parse(m_sTPvpEnemyPoint).ToString("#,##0"));
        trnfInGame.Find("Label").gameObject.SetActive(true);

        if (m_sEnmyProfImg != string.Empty && m_sEnmyProfImg != "null")
        {
            trnfInGame.Find("Image").gameObject.SetActive(false);
            trnfInGame.Find("Texture").gameObject.SetActive(true);
            StartCoroutine(LoadImage(trnfInGame.Find("Texture").GetComponent<UITexture>(), m_sEnmyProfImg));
        }
        else
        {
            trnfInGame.Find("Image").gameObject.SetActive(true);
            trnfInGame.Find("Texture").gameObject.SetActive(false);
        }



        CTeamPvpStage stgTmp = GameObject.Find("Stage").GetComponent<CTeamPvpStage>();

        Transform trnfPlayer = this.transform.Find("PanelInGame");

        trnfPlayer.Find("Progress Bar 1").GetComponent<UISlider>().value = 1;

        // The hero portraits come from the stage's HeroList and EnemyList, not from the deck
        // arrays stored here, so they match whatever the stage is holding at this point.
        for (int i = 0; i < stgTmp.HeroList.Length; i++)
        {
            Transform trnfP = trnfPlayer.Find("P" + (i + 1));
            trnfP.Find("Charc").GetComponent<UISprite>().atlas = m_bundleUIChar.Load("UICharacter" + stgTmp.HeroList[i].ImageName.Substring(0, 3), typeof(UIAtlas)) as UIAtlas;
            trnfP.Find("Charc").GetComponent<UISprite>().spriteName = stgTmp.HeroList[i].ImageName; 
        }

        trnfPlayer.Find("Progress Bar 2").GetComponent<UISlider>().value = 1;
        for (int i = 0; i < stgTmp.EnemyList.Length; i++)
        {
            Transform trnfE = trnfPlayer.Find("E" + (i + 1));
            trnfE.Find("Charc").GetComponent<UISprite>().atlas = m_bundleUIChar.Load("UICharacter" + stgTmp.EnemyList[i].ImageName.Substring(0, 3), typeof(UIAtlas)) as UIAtlas;
            trnfE.Find("Charc").GetComponent<UISprite>().spriteName = stgTmp.EnemyList[i].ImageName;
        }
        this.transform.Find("PanelInGame").gameObject.SetActive(true);


    }

    /// <summary>
    /// アクティブスキル使用
    /// </summary>
    public void UseActiveItem()
    {
        // The action goes to whichever object carries the Player tag; with none present the call
        // does nothing.
        GameObject trnfPlayer = GameObject.FindWithTag("Player"); 

        if (trnfPlayer != null)
        {
            CTPVPPlayer cctpplyr = trnfPlayer.GetComponent<CTPVPPlayer>();
            cctpplyr.UseActiveItem();
        }
    }

    /// <summary>
    /// 効果音
    /// １：エフェクト斬撃
    /// ２：エフェクトラウンド開始
    /// ３：キャラクター表示
    /// ４：勝敗
    /// ６：勝利
    /// ７：敗北
    /// ８：順番設定
    /// </summary>
    public void PlayEffectSound(int nSnd)
    {
        if (CGameProxy.Instance.SOUND == "N")
        {
            return;
        }
        switch (nSnd)
        {
            // Each clip plays once on the main camera's AudioSource, so the camera must have one.
            case 1: Camera.main.audio.PlayOneShot(m_auSlash);
                break;
            case 2: Camera.main.audio.PlayOneShot(m_auRound);
                break;
            case 3: Camera.main.audio.PlayOneShot(m_auCharc);
                break;
            case 4: Camera.main.audio.PlayOneShot(m_auWin);
                break;
            case 6: Camera.main.audio.PlayOneShot(m_auRsltWin);
                break;
            case 7: Camera.main.audio.PlayOneShot(m_auRsltLose);
                break;
            case 8: Camera.main.audio.PlayOneShot(m_auOdr);
                break;
            default: break;
        }
    }

    /// <summary>
    /// ヒーロー表示
    /// </summary>
    public void DisplayHero(Transform trnfCharc, CHeroVO heroVO)
    {
        // Depths are relative to the parent sprite: portrait +1, level label +2, frame +19 and
        // stars +20 and up, so the stars sit above the frame.
        int nDepth = trnfCharc.parent.GetComponent<UISprite>().depth;

        // アトラス
        UISprite uisCharc = trnfCharc.GetComponent<UISprite>();
        uisCharc.atlas = m_bundleUIChar.Load("UICharacter" + heroVO.ImageName.Substring(0, 3), typeof(UIAtlas)) as UIAtlas;
        // 屬性枠
        trnfCharc.parent.Find("Frame").GetComponent<UISprite>().spriteName = "team_slot_fram_" + heroVO.AttributeType;

        uisCharc.spriteName = heroVO.ImageName;         // イメージ
        uisCharc.depth = nDepth + 1;

        trnfCharc.Find("New").gameObject.SetActive(heroVO.IsNew);    // NEW
        trnfCharc.Find("Lv").gameObject.SetActive(true);      // Lv

        UILabel lblLevel = trnfCharc.Find("Lv").GetComponent<UILabel>();
        lblLevel.text = "Lv" + heroVO.Level;   // Lv. 
        lblLevel.depth = nDepth + 2;

        // 表示可能数
        for (int i = 0; i < 7; i++)
        {
            Transform trnfStar = trnfCharc.Find("S" + (i + 1));

            // 表示可能であれば
            if (i < heroVO.MaxEnchant)
            {
                trnfStar.gameObject.SetActive(true);
                UISprite uisStar = trnfStar.GetComponent<UISprite>();
                uisStar.depth = nDepth + 20 + i; 
                // 獲得数分
                if (i < heroVO.Enchant)
                {
                    uisStar.spriteName = "ico_star";
                }
                // 非獲得
                else
                {
                    uisStar.spriteName = "ico_star_bg";
                }
            }
            
            // 表示できないスター
            else
            {
                trnfStar.gameObject.SetActive(false);
            }
        }

        trnfCharc.parent.Find("Frame").GetComponent<UISprite>().depth = nDepth + 19;

    }

    /// <summary>
    /// ランダム結果表示なし
    /// </summary>
    public void DisplayNoEnemy()
    {
        Alert("マッチング可能な相手がいません。\n暫くしてから挑戦してください。");
    }

    /// <summary>
    /// PVPメンテナンス中
    /// </summary>
    public void DisplayIdle()
    {
        Alert("現在メンテナンスのため\nアリーナに挑戦できません。");
    }

    /// <summary>
    /// アラート表示
    /// </summary>
    public void Alert(string sMsg)
    {
        Transform trnfWin = this.transform.Find("PanelAlert");
        trnfWin.gameObject.SetActive(true);

        UILabel lblMsg = trnfWin.Find("Bg/Sprite/Label").GetComponent<UILabel>();
        lblMsg.text = sMsg;
    }

    public void CloseAlert()
    {
        Transform trnfWin = this.transform.Find("PanelAlert");
        trnfWin.gameObject.SetActive(false);
    }

    /// <summary>
    /// アラート表示
    /// </summary>
    public void Confirm(string sMsg)
    {
        Transform trnfWin = this.transform.Find("PanelAlert/Bg/Sprite");

        // メッセージ表示
        UILabel lbl = trnfWin.Find("Label").GetComponent<UILabel>();
        lbl.text = sMsg;

        // ダイアログ
        trnfWin.Find("Button230").gameObject.SetActive(false);

        trnfWin.Find("ButtonNo").gameObject.SetActive(true);
        UIButton btn = trnfWin.Find("ButtonNo").GetComponent<UIButton>();
        // EventDelegate.Add adds to the button's click list, so every call to Confirm puts another
        // handler on each button.
        EventDelegate.Add(btn.onClick, GoAreaMap);      // エリア遷移

        trnfWin.Find("ButtonYes").gameObject.SetActive(true);
        btn = trnfWin.Find("ButtonYes").GetComponent<UIButton>();
        EventDelegate.Add(btn.onClick, GoPvpUseDia);    // ダイアログ

        // 表示
        this.transform.Find("PanelAlert").gameObject.SetActive(true);
    }

    /// <summary>
    /// Closes the dialog and puts back the single-button layout before the stage continues, so
    /// later alerts show the normal button.
    /// </summary>
    public void GoPvpUseDia()
    {
        this.transform.Find("PanelAlert").gameObject.SetActive(false);
       
        Transform trnfWin = this.transform.Find("PanelAlert/Bg/Sprite");

        trnfWin.Find("Button230").gameObject.SetActive(true);
        trnfWin.Find("ButtonNo").gameObject.SetActive(false);
        trnfWin.Find("ButtonYes").gameObject.SetActive(false);

        CTeamPvpStage stg = GameObject.Find("Stage").GetComponent<CTeamPvpStage>();
        stg.GoPvpUseDia();
    }

    /// <summary>
    /// 順番選択
    /// </summary>
    public void UpdateOrder()
    {
        // The hero slot comes from the last character of the clicked object's name minus 1, so
        // "Hero2" gives slot 1; the name must end in a digit from 1 to 3.
        int nHero = int.Parse(UIEventTrigger.current.name.Substring(UIEventTrigger.current.name.Length - 1)) - 1;

        Transform trnfOrdr = this.transform.Find("PanelPvpEnter");
        Transform trnfSprt = trnfOrdr.Find("Bg/Sprite");

        Transform trnfMine = trnfSprt.Find("MyTeam");

        PlayEffectSound(8);

        // On an even click the clicked hero becomes first and the other two are cleared to 0 with
        // their arrows shown again.
        if (m_nClkCnt % 2 == 0)
        {
            // 全てクリアして１を建てる。
            for (int i = 0; i < 3; i++)
            {
                Transform trnfHero = trnfMine.Find("Hero" + (i + 1));
                Transform trnfNm = trnfHero.Find("Num");

                if (nHero == i)
                {
					trnfNm.gameObject.SetActive(true);
                    UISprite uisNum = trnfNm.GetComponent<UISprite>();
                    uisNum.spriteName = "pvpinfor_number_1";
                    m_nArrOrdr[i] = 1;
                    trnfHero.Find("Arrow").gameObject.SetActive(false);
                }
                else
                {
                    trnfNm.gameObject.SetActive(false);
                    m_nArrOrdr[i] = 0;
                    trnfHero.Find("Arrow").gameObject.SetActive(true);
                }
            }
        }
        else
        {
            // ２以上は入れないようにし、２のみ
            if (m_nArrOrdr[nHero] == 1)
            {
                return;
            }

            Transform trnfHero = trnfMine.Find("Hero" + (nHero + 1));
            Transform trnfNm = trnfHero.Find("Num");
			trnfNm.gameObject.SetActive(true);
            
			UISprite uisNum = trnfNm.GetComponent<UISprite>();
            uisNum.spriteName = "pvpinfor_number_2";
            trnfHero.Find("Arrow").gameObject.SetActive(false);
            m_nArrOrdr[nHero] = 2;

            // The one slot still at 0 becomes third. Example: first click Hero3 gives {0,0,1},
            // then Hero1 gives {2,0,1}, and this loop makes it {2,3,1}.
            for (int i = 0; i < 3; i++) 
            {
                if (m_nArrOrdr[i] == 0)
                {
                    trnfHero = trnfMine.Find("Hero" + (i + 1));
                    trnfNm = trnfHero.Find("Num");
					trnfNm.gameObject.SetActive(true);

                    uisNum = trnfNm.GetComponent<UISprite>();
                    uisNum.spriteName = "pvpinfor_number_3";
                    trnfHero.Find("Arrow").gameObject.SetActive(false);
                    m_nArrOrdr[i] = 3;
                }
            }

        }

        // Counting only accepted clicks lets a fourth click start a new first pick, and so on.
        m_nClkCnt++;
    }



    /// <summary>
    /// Maps a PvP point total to a rank from 1 to 9 in steps of 200. For example, 2700 or more
    /// gives 9, 1800 gives 4, 1301 gives 2, and 1300 or less gives 1.
    /// </summary>
    private int GetTPvpLevel(int nScr)
    {
        if (nScr >= 2700)
        {
            return 9;
        }
        else if (nScr >= 2500)
        {
            return 8;
        }
        else if (nScr >= 2300)
        {
            return 7;
        }
        else if (nScr >= 2100)
        {
            return 6;
        }
        else if (nScr >= 1900)
        {
            return 5;
        }
        else if (nScr >= 1700)
        {
            return 4;
        }
        else if (nScr >= 1500)
        {
            return 3;
        }
        else if (nScr > 1300)
        {
            return 2;
        }
        else
        {
            return 1;
        }
    }

}
