/*
 * Sets up a free-play stage. It creates the UI root and asks the game proxy for scene info. When
 * that arrives, it parses the mission item list, adds the player component, places a sector for
 * each scene sector and starts the area music. It keeps the mission counter that the player's UI
 * reads. It also passes the end-of-play save result to the UI controller's finish popup.
 */
using UnityEngine;
using System;

public class CFreeStageController : MonoBehaviour
{
    private Transform m_trnfSecPrf;

    private Transform m_trnfRoot;
    private CFreePlayer m_player;
    private CFreeUIController m_uiCtrl;

    private string m_sStt = string.Empty;

    private int[] m_arrItemCd;
    private int[] m_arrItemCnt;
    private int m_nMissCnt;

    #region Property
    public int MissionCount
    {
        get { return m_nMissCnt; }
    }

    public int MissionTotalCount
    {
        get { return m_arrItemCd.Length; }
    }

    public int[] ItemCodeList
    {
        get { return m_arrItemCd; }
    }

    public int[] ItemCountList
    {
        get { return m_arrItemCnt; }
    }
    #endregion

    void Awake()
    {
        m_trnfRoot = Instantiate(CGameProxy.Instance.GetAssetBundle("UIRoots.unity3d").Load("UI Root Free", typeof(Transform)), new Vector3(0, 0, 0), Quaternion.identity) as Transform;
        m_trnfRoot.name = "UI Root";
    }

	// Use this for initialization
	void Start () {
        m_trnfSecPrf = Resources.Load("Sector", typeof(Transform)) as Transform;
        // Handlers are attached before GetSceneInfo runs so the finish event is not missed.
        // OnDestroy detaches both.
        CGameProxy.Instance.GetSceneInfoFinish += GetSceneInfoFinishHandler;
        CGameProxy.Instance.SaveFreePlayFinish += SaveFreePlayFinishHandler;
        CGameProxy.Instance.GetSceneInfo();
	}

    void OnDestroy()
    {
        if (CGameProxy.Instance != null)
        {
            CGameProxy.Instance.SaveFreePlayFinish -= SaveFreePlayFinishHandler;
            CGameProxy.Instance.GetSceneInfoFinish -= GetSceneInfoFinishHandler;
        }
    }
	
	// Update is called once per frame
	void Update () {
	
	}

    public int AddMissionCount(int nCnt)
    {
        // Returns the total minus the count before the change. The stage completes only when the
        // count lands exactly on zero. Example: total 3, count 1, nCnt -1 returns 2, sets the
        // count to 0 and runs CompleteMission. Requires GetSceneInfoFinishHandler to have set
        // m_player and the arrays.
        int nTmpCnt = MissionTotalCount - m_nMissCnt;

        m_nMissCnt += nCnt;

        if (m_nMissCnt == 0)
        {
            m_player.CompleteMission();
        }

        m_player.DisplayMissionCount();

        return nTmpCnt;
    }

    /// <summary>
    /// Expects tokens such as "101:2`205:1", giving codes {101, 205}, counts {2, 1} and a starting
    /// count of 2. A token without ':' or a non-number throws.
    /// </summary>
    private void GetSceneInfoFinishHandler(string sDropItems)
    {
        string[] arrTokens = sDropItems.Split('`');
        m_arrItemCd = new int[arrTokens.Length];
        m_arrItemCnt = new int[arrTokens.Length];
        m_nMissCnt = arrTokens.Length;
        for (int i = 0; i < arrTokens.Length; i++)
        {
            string[] arrTokens2 = arrTokens[i].Split(':');
            m_arrItemCd[i] = int.Parse(arrTokens2[0]);
            m_arrItemCnt[i] = int.Parse(arrTokens2[1]);
        }

        CSceneVO sceneVO = CGameProxy.Instance.SceneVO;

        m_player = GameObject.Find("FreePlayer").AddComponent<CFreePlayer>();

        for (int i = 0; i < sceneVO.SectorList.Count; i++)
        {
            CSectorVO sectorVO = sceneVO.SectorList[i];
            Transform trnfTmp = Instantiate(m_trnfSecPrf, sectorVO.CenterPosition, Quaternion.identity) as Transform;
            trnfTmp.name = "Sector:" + i.ToString("00");
            trnfTmp.GetComponent<CSectorController>().SectorVO = sectorVO;
        }

        m_uiCtrl = m_trnfRoot.GetComponent<CFreeUIController>();

        AssetBundle bundleSnds = CGameProxy.Instance.GetAssetBundle("Sounds001.unity3d");
        // Tracks go in groups of three scenes: scenes 1–3 use suffix 1, and 4–6 use suffix 2.
        GameObject.Find("GameController").audio.clip = bundleSnds.Load("001_dg_generalroom_00" + (((sceneVO.SceneNo - 1) / 3) + 1), typeof(AudioClip)) as AudioClip;
        if (CGameProxy.Instance.BGM == "Y")
        {
            GameObject.Find("GameController").audio.Play();
        }
    }

    /// <summary>
    /// The result comes back through SaveFreePlayFinishHandler, which opens the finish popup.
    /// </summary>
    public void PlayerDead()
    {
        CGameProxy.Instance.SaveFreePlay("N");
    }

    public void PlayerFinish()
    {
        CGameProxy.Instance.SaveFreePlay("Y");
    }

    private void SaveFreePlayFinishHandler(string sSucYn, int nKeyCd, int nGold, int nMgc, int nItemCd, int nItemCnt, CHeroVO heroVO, int nAlarm)
    {
        m_uiCtrl.OpenFinishPopup(sSucYn, nKeyCd, nGold, nMgc, nItemCd, nItemCnt, heroVO, nAlarm);
    }

    public void GoNext(string sStt)
    {

    }
}
