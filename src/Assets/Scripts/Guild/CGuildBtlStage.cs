/*
 * Runs one guild battle scene, in which three player slots face three enemy slots and each slot
 * holds a column of three heroes. Start subscribes to proxy events and requests the battle;
 * StartGuildBtlFinishHandler then fills both 3x3 decks, requests the guild's building list and
 * shows the decks. StartGame resets the six fighters, gives each the first hero of its slot and
 * starts them. GetNextHero advances a slot's position as its heroes fall. GuildBtlFinish runs
 * once, saves which heroes remain, shows the result and triggers the end animation that sets
 * FinishCam.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using LitJson;

public class CGuildBtlStage : MonoBehaviour
{
    private CGuildVO m_guildVO;
    private CGuildVO m_enemyguildVO;
    private Transform m_trnfRoot;
    private bool m_bStart;
    private int m_nCnt;
    private int m_nCurIdx;
    private AssetBundle m_bundleUIChar;
    private float m_fMaxHp;
    private float m_fMaxEnemyHp;
    private bool m_bFinish;
    private bool m_bFinishCam;
    private bool m_bWin;
    private Transform[] m_trnfPlayer = new Transform[3];
    private Transform[] m_trnfEnemy = new Transform[3];
    /// <summary>
    /// Indexed [slot, position]; position 0 fights first and positions 1 and 2 follow through
    /// GetNextHero.
    /// </summary>
    private CHeroVO[,] m_arrHero = new CHeroVO[3,3];
    private CHeroVO[,] m_arrEnemy = new CHeroVO[3, 3];
    /// <summary>
    /// Current position per enemy slot, from 0 to 2; GetNextHero sets it to 10 once the slot's
    /// third hero is gone.
    /// </summary>
    private int[] m_nArrEnemyIdx = new int[3];
    /// <summary>
    /// Current position per player slot, kept the same way as m_nArrEnemyIdx.
    /// </summary>
    private int[] m_nArrHeroIdx = new int[3];

    /// <summary>
    /// Sums HealthPoint over all nine deck entries, so every entry must be set or the loop throws
    /// on a null hero.
    /// </summary>
    public float MaxHp
    {
        get
        {
            float fResult = 0f;

            for (int i = 0; i < 3; i++)
            {
                for (int j = 0; j < 3; j++)
                {
                    fResult += m_arrHero[i, j].HealthPoint;
                }
            }
            
            return fResult;
        }
    }

    /// <summary>
    /// Sums CurrentHealthPoint over the nine entries of the stored player deck, not over the heroes
    /// held by the fighter components.
    /// </summary>
    public float CurrentHp
    {
        get
        {
            float fResult = 0f;

            for (int i = 0; i < 3; i++)
            {
                for (int j = 0; j < 3; j++)
                {
                    fResult += m_arrHero[i, j].CurrentHealthPoint;
                }
            }

            return fResult;
        }
    }

    public float MaxEnemyHp
    {
        get
        {
            float fResult = 0f;

            for (int i = 0; i < 3; i++)
            {
                for (int j = 0; j < 3; j++)
                {
                    fResult += m_arrEnemy[i,j].HealthPoint;
                }
            }

            return fResult;
        }
    }

    public float CurrentEnemyHp
    {
        get
        {
            float fResult = 0f;

            for (int i = 0; i < 3; i++)
            {
                for (int j = 0; j < 3; j++)
                {
                    fResult += m_arrEnemy[i,j].CurrentHealthPoint;
                }
            }

            return fResult;
        }
    }

    public CHeroVO[,] HeroList { get { return m_arrHero; } set { m_arrHero = value; } }

    public CHeroVO[,] EnemyList { get { return m_arrEnemy; } }

    public int CurrentIndex { get { return m_nCurIdx; } }

    public bool FinishGame { get { return m_bFinish; } }

    public bool FinishCam { get { return m_bFinishCam; } }

    public bool Win { get { return m_bWin; } }

    /// <summary>
    /// The root object is renamed right after it is found, so a later search for "UI Root GB" will
    /// not find it.
    /// </summary>
    void Awake()
    {
        m_trnfRoot = GameObject.Find("UI Root GB").transform;
        m_trnfRoot.name = "UI Root";
    }
	
	// Use this for initialization
	void Start () 
    {
        AssetBundle bundle = CGameProxy.Instance.GetAssetBundle("Sounds001.unity3d");
        Camera.main.audio.clip = bundle.Load("001_pvp_room_001", typeof(AudioClip)) as AudioClip;
        if (CGameProxy.Instance.BGM == "Y") 
        {
            Camera.main.audio.Play();
            GameObject.Find("GameController").audio.Stop();
        }
        for (int i = 0; i < 3; i++)
        {
            m_trnfPlayer[i] = GameObject.Find("GuildBtlPlayer" +(i+1)).transform;
            m_trnfEnemy[i] = GameObject.Find("GuildBtlEnemy" + (i+1)).transform;
        }

        // These handlers are attached before StartGuildBtl is called, so that its result is
        // handled when it arrives.
        CGameProxy.Instance.StartGuildBtlFinish += new CGameProxy.StartGuildBtlFinishDelegate(StartGuildBtlFinishHandler);
        CGameProxy.Instance.GetGuildBdListFinish += new CGameProxy.GetGuildBdListFinishDelegate(GetGuildBdListFinishHandler);
        CGameProxy.Instance.SaveGuildBtlResultFinish += new CGameProxy.SaveGuildBtlResultFinishDelegate(SaveGuildBtlResultFinish);
        CGameProxy.Instance.StartGuildBtl(CGameProxy.Instance.GCd);

        m_bundleUIChar = CGameProxy.Instance.GetAssetBundle("UICharacters.unity3d");
    }

    void OnDestroy()
    {
        if (CGameProxy.Instance != null)
        {
            // Removing a new delegate built from the same target and method detaches the handler
            // added in Start, because delegates compare equal by target and method.
            CGameProxy.Instance.StartGuildBtlFinish -= new CGameProxy.StartGuildBtlFinishDelegate(StartGuildBtlFinishHandler);
            CGameProxy.Instance.GetGuildBdListFinish -= new CGameProxy.GetGuildBdListFinishDelegate(GetGuildBdListFinishHandler);
            CGameProxy.Instance.SaveGuildBtlResultFinish -= new CGameProxy.SaveGuildBtlResultFinishDelegate(SaveGuildBtlResultFinish);
        }
    }

    /// <summary>
    /// Appends the building list requested in StartGuildBtlFinishHandler; it relies on m_guildVO
    /// having been set there first.
    /// </summary>
    private void GetGuildBdListFinishHandler(List<CGuildBdVO> sList)
    {
        for (int i = 0; i < sList.Count; i++)
        {
            m_guildVO.BdList.Add(sList[i]);
        }
    }

    private void StartGuildBtlFinishHandler(CGuildVO guildVO, CGuildVO enemyGuildVO, CGuildBdVO swordbuildVO, CGuildBdVO shieldbuildVO)
    {
        CGuildBtlUIController controller = m_trnfRoot.GetComponent<CGuildBtlUIController>();

        controller.GuildVO = guildVO;
        // m_guildVO has to be stored before GetGuildBdList is called, because the building list
        // handler adds to its BdList.
        m_guildVO = guildVO;
        CGameProxy.Instance.GetGuildBdList(guildVO.GuildCode);
        for (int i = 0; i < 3; i++)
        {
            for (int j = 0; j < 3; j++)
            {
                m_arrHero[i, j] = CGameProxy.Instance.GuildBattleDeckList[i, j];
                m_arrEnemy[i, j] = CGameProxy.Instance.GuildBattleEnemyDeckList[i, j];
            }
        }
        
        // The enemy's sword and shield buildings come with the battle start data and are added
        // straight to its BdList, while the player's buildings come later from GetGuildBdList.
        enemyGuildVO.BdList.Add(swordbuildVO);
        enemyGuildVO.BdList.Add(shieldbuildVO);
        m_enemyguildVO = enemyGuildVO;
        controller.EnemyGuildVO = enemyGuildVO;
        controller.DisplayGuildBtlDeck();
    }

    /// <summary>
    /// Advances the given slot to its next hero and tells the UI about the new position. The index
    /// is increased inside the indexer, so the hero read is the one at the new position. For
    /// example, a position of 0 becomes 1, and m_arrHero[slot, 1] is returned.
    /// </summary>
    public CHeroVO GetNextHero(int nSlot, bool bPlayer)
    {
        if (bPlayer)
        {
            CGuildBtlUIController controller = m_trnfRoot.GetComponent<CGuildBtlUIController>();
            // At the last position the UI gets position 3, the slot is marked with 10 and null is
            // returned, meaning the slot has no heroes left.
            if (m_nArrHeroIdx[nSlot] == 2)
            {
                controller.SetNextDeck(bPlayer, nSlot, m_nArrHeroIdx[nSlot] += 1);
                m_nArrHeroIdx[nSlot] = 10;
                return null;
            }
            CHeroVO heroVO = m_arrHero[nSlot, m_nArrHeroIdx[nSlot] += 1];
            controller.SetNextDeck(bPlayer, nSlot, m_nArrHeroIdx[nSlot]);
            return heroVO;
        }
        else
        {
            CGuildBtlUIController controller = m_trnfRoot.GetComponent<CGuildBtlUIController>();
            if (m_nArrEnemyIdx[nSlot] == 2)
            {
                controller.SetNextDeck(bPlayer, nSlot, m_nArrEnemyIdx[nSlot] += 1);
                m_nArrEnemyIdx[nSlot] = 10;
                return null;
            }
            CHeroVO heroVO = m_arrEnemy[nSlot, m_nArrEnemyIdx[nSlot] += 1];
            controller.SetNextDeck(bPlayer, nSlot, m_nArrEnemyIdx[nSlot]);
            return heroVO;
        }
    }
    /// <summary>
    /// m_bFinish makes repeated calls do nothing, so the result is saved and shown once.
    /// </summary>
    public void GuildBtlFinish(bool bWin)
    {
        if(m_bFinish) return;
        m_bFinish = true;
        List<string> sListPlayer = new List<string>();
        List<string> sListEnemy = new List<string>();
        for (int i = 0; i < 3; i++)
        {
            for (int j = 0; j < 3; j++)
            {
                // Lists each hero in slot order (slot 0 positions 0 to 2, then slot 1 and so on)
                // as "Y" when it is at or after the slot's current position. For example, a
                // position of 1 gives N, Y, Y. An exhausted slot has the marker 10, so all three
                // of its heroes are "N".
                if (m_nArrHeroIdx[i] <= j)
                {
                    sListPlayer.Add("Y");
                }
                else
                {
                    sListPlayer.Add("N");
                }
                
                if(m_nArrEnemyIdx[i] <= j)
                {
                    sListEnemy.Add("Y");
                }
                else
                {
                    sListEnemy.Add("N");
                }
            }
        }

        // The win flag goes to the server as "Y" or "N".
        if (bWin)
        {
            CGameProxy.Instance.SaveGuildBtlResult(m_guildVO.GuildCode, m_enemyguildVO.GuildCode, sListPlayer, sListEnemy, "Y");
        }
        else
        {
            CGameProxy.Instance.SaveGuildBtlResult(m_guildVO.GuildCode, m_enemyguildVO.GuildCode, sListPlayer, sListEnemy, "N");
        }
        CGuildBtlUIController controller = m_trnfRoot.GetComponent<CGuildBtlUIController>();
        controller.DisplayResult(bWin);
        // Started by name, so the coroutine can also be stopped with the string "Finish".
        StartCoroutine("Finish", bWin);
    }

    /// <summary>
    /// Handles the save response. It reads four values in order: the first goes to the SWin label
    /// with a suffix character appended, and the next three go to the GP, SP and BP labels.
    /// </summary>
    private void SaveGuildBtlResultFinish(int[] nArr)
    {
        Transform trnfRank = m_trnfRoot.Find("PanelResult/ResultInfo");
        trnfRank.Find("SWin").GetComponent<UILabel>().text = string.Format("{0}回", nArr[0]);
        trnfRank.Find("GP").GetComponent<UILabel>().text = nArr[1].ToString();
        trnfRank.Find("SP").GetComponent<UILabel>().text = nArr[2].ToString();
        trnfRank.Find("BP").GetComponent<UILabel>().text = nArr[3].ToString();
    }

    /// <summary>
    /// Waits one second after the result is shown, then shows all three player fighters, hides the
    /// enemies and their HP bars, and plays the finish action. FinishCam becomes true only after
    /// all of this is done.
    /// </summary>
    IEnumerator Finish(bool bWin)
    {
        yield return new WaitForSeconds(1f);
        if (bWin)
        {
            m_bWin = true;
            for (int i = 0; i < 3; i++)
            {
                m_trnfPlayer[i].gameObject.SetActive(true);
                m_trnfEnemy[i].gameObject.SetActive(false);
                m_trnfEnemy[i].GetComponent<CGuildBtlEnemy>().TransformHp.gameObject.SetActive(false);

                m_trnfPlayer[i].GetComponent<CGuildBtlPlayer>().FinishAction(true);
            }
        }
        else
        {
            for (int i = 0; i < 3; i++)
            {
                m_trnfPlayer[i].gameObject.SetActive(true);
                // Only on a loss are the enemy transforms also taken off the camera's follow list
                // before they are hidden.
                Camera.main.GetComponent<CameraSmooth>().RemoveTransform(m_trnfEnemy[i]);
                m_trnfEnemy[i].gameObject.SetActive(false);
                m_trnfEnemy[i].GetComponent<CGuildBtlEnemy>().TransformHp.gameObject.SetActive(false);

                m_trnfPlayer[i].GetComponent<CGuildBtlPlayer>().FinishAction(false);
            }
        }
        m_bFinishCam = true;
    }

    private void SavePvpResultFinishHandler(int nAcqScr, int nAcqSPt, int nAlarm)
    {
        DisplayFinalResult(nAcqScr, nAcqSPt, nAlarm);
    }

    private void DisplayFinalResult(int nAcqScr, int nAcqSPt, int nAlarm)
    {
    }

    /// <summary>
    /// Replaces the hero at the slot's current position. A null hero is ignored.
    /// </summary>
    public void AddHero(bool bPlayer, int nSlot, CHeroVO heroVO)
    {
        if (heroVO == null) return;

        if (bPlayer)
        {
            m_arrHero[nSlot,m_nArrHeroIdx[nSlot]] = heroVO;
        }
        else
        {
            m_arrEnemy[nSlot,m_nArrEnemyIdx[nSlot]] = heroVO;
        }
    }

    public void StartGame()
    {
        StartCoroutine("StartPlayGame");
    }

    /// <summary>
    /// Runs the opening: it waits one second, loads each fighter, waits two more seconds and then
    /// starts all six fighters together.
    /// </summary>
    IEnumerator StartPlayGame()
    {
        yield return new WaitForSeconds(1f);

        for (int i = 0; i < 3; i++)
        {
            m_trnfPlayer[i].GetComponent<CGuildBtlPlayer>().Reset();
            m_trnfEnemy[i].GetComponent<CGuildBtlEnemy>().Reset();
            
            // Each fighter gets the result of Clone() on the first deck entry of its slot, after
            // Init is called on it.
            CHeroVO heroVO = m_arrHero[i, 0].Clone();
            heroVO.Init();
            m_trnfPlayer[i].GetComponent<CGuildBtlPlayer>().Hero = heroVO;
            // Both sides get the same Multiple value of 6.
            m_trnfPlayer[i].GetComponent<CGuildBtlPlayer>().Hero.Multiple = 6f;
            heroVO = m_arrEnemy[i, 0].Clone();
            heroVO.Init();
            m_trnfEnemy[i].GetComponent<CGuildBtlEnemy>().Hero = heroVO;
            m_trnfEnemy[i].GetComponent<CGuildBtlEnemy>().Hero.Multiple = 6f;
        }

        yield return new WaitForSeconds(2f);

        for (int i = 0; i < 3; i++)
        {
            m_trnfPlayer[i].GetComponent<CGuildBtlPlayer>().StartPlayGame();
            m_trnfEnemy[i].GetComponent<CGuildBtlEnemy>().StartPlayGame();
        }

        m_bStart = true;
        m_nCnt = 0;

        // Zooms the field of view in from 75 to 20 over 0.6 seconds. StartCameraMove waits the
        // same 0.6 seconds before it zooms back out.
        TweenFOV twFOV = Camera.main.transform.GetComponent<TweenFOV>();
        twFOV.from = 75f;
        twFOV.to = 20f;
        twFOV.duration = 0.6f;
        twFOV.ResetToBeginning();
        twFOV.enabled = true;

        StartCoroutine("StartCameraMove");
    }

    IEnumerator StartCameraMove()
    {
        yield return new WaitForSeconds(0.6f);
        TweenFOV twFOV = Camera.main.transform.GetComponent<TweenFOV>();
        // Eases the field of view from 20 out to 45 over 0.3 seconds, starting after the first
        // zoom ends.
        twFOV.from = 20f;
        twFOV.to = 45f;
        twFOV.duration = 0.3f;
        twFOV.ResetToBeginning();
        twFOV.enabled = true;
    }

    /// <summary>
    /// Draws a hero portrait with sprite depths taken from the parent sprite's depth: the portrait
    /// is one above it, the level label two above, the frame 19 above and the stars 20 to 26 above.
    /// This keeps the frame over the portrait and under the stars.
    /// </summary>
    public void DisplayHero(Transform trnfCharc, CHeroVO heroVO)
    {
        int nDepth = trnfCharc.parent.GetComponent<UISprite>().depth;
        trnfCharc.parent.Find("Frame").GetComponent<UISprite>().spriteName = "team_slot_fram_" + heroVO.AttributeType;
        UISprite sprCharc = trnfCharc.GetComponent<UISprite>();
        // The atlas name comes from the first three characters of ImageName, which must therefore
        // be at least three characters long.
        sprCharc.atlas = m_bundleUIChar.Load("UICharacter" + heroVO.ImageName.Substring(0, 3), typeof(UIAtlas)) as UIAtlas;
        sprCharc.spriteName = heroVO.ImageName;
        sprCharc.depth = nDepth + 1;

        trnfCharc.Find("New").gameObject.SetActive(heroVO.IsNew);
        trnfCharc.Find("Lv").gameObject.SetActive(true);
        UILabel lbLv = trnfCharc.Find("Lv").GetComponent<UILabel>();
        lbLv.text = "Lv" + heroVO.Level;
        lbLv.depth = nDepth + 2;

        // Seven star slots, S1 to S7. Slots below MaxEnchant are shown and filled up to Enchant.
        // For example, MaxEnchant 5 and Enchant 3 give three filled stars, two empty stars and two
        // hidden slots.
        for (int i = 0; i < 7; i++)
        {
            Transform trnfS = trnfCharc.Find("S" + (i + 1));
            
            if (i < heroVO.MaxEnchant)
            {
                trnfS.gameObject.SetActive(true);
                UISprite sprS = trnfS.GetComponent<UISprite>();
                sprS.depth = nDepth + (20 + i);
                if (i < heroVO.Enchant)
                {
                    sprS.spriteName = "ico_star";
                }
                else
                {
                    sprS.spriteName = "ico_star_bg";
                }
            }
            else
            {
                trnfS.gameObject.SetActive(false);
            }
        }

        trnfCharc.parent.Find("Frame").GetComponent<UISprite>().depth = nDepth + 19;
    }

    public void OpenAlarm()
    {
        UIButton button = m_trnfRoot.Find("PanelAlarm/Sprite/ButtonClose").GetComponent<UIButton>();
        // The handler is removed before it is added, so opening the alarm again does not register
        // CloseAlarm twice.
        EventDelegate.Remove(button.onClick, CloseAlarm);
        EventDelegate.Add(button.onClick, CloseAlarm);

        m_trnfRoot.Find("PanelAlarm").gameObject.SetActive(true);
    }

    public void CloseAlarm()
    {
        m_trnfRoot.Find("PanelAlarm").gameObject.SetActive(false);
    }
}
