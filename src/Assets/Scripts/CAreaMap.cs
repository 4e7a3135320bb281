/*
 * Runs the area-map scene: it shows the world map, the dungeon buttons of the selected area and
 * the popups for dungeons, free battle, key rewards, event rankings, help, the tutorial and chat.
 * Awake fills fixed position tables and loads bundles; Start subscribes to CGameProxy events and
 * calls SetDungeonInfo, which requests ruler info. The first ruler reply tweens the world map to
 * the current area and then calls DisplayAreaInfo, which lays out the 15 dungeon buttons and wires
 * their click handlers. Most server requests show PanelIndicator2, and the matching finish handler
 * fills its panel and hides the indicator again. m_nSelAreaIdx (zero-based area) and m_nScene
 * (which overlay is open, read by PrevScene for the back key) are shared by nearly every method.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CAreaMap : MonoBehaviour
{            
    /// <summary>
    /// While false, Update counts the seconds that the "Panel/Loading" object stays active.
    /// </summary>
    bool m_bLoadingDungeon = false;
    /// <summary>
    /// Seconds the loading panel has been visible; once this passes m_fLoadingPlayLimitSec (3 s),
    /// Update pauses the GameController music on every frame.
    /// </summary>
    float m_fLoadingPlaySec = 0f;
    float m_fLoadingPlayLimitSec = 3f;    
    
    float m_nFstFingerPosX = 0;
    float m_nSelItemPosX = 0;    
    float m_nNowFingerPosX = 0;
    float m_nMoveSpeed = 40f;    
    float m_nLimitMoveDistance = 80f;
    
    Vector4 m_v4GridClipping = new Vector4();   
    
    IReuseCellData[] m_pvpEquipHero = new IReuseCellData[3];
    
    int m_nInitDungeonCd;
    int nMaxAreaCnt = 5;
	int nMaxDungeonCnt = 15;
	int nClearMaxAreaCd;
	int nClearMaxDgnCd;
        
    /// <summary>
    /// TopUI holds the Wing, Gold and Diamond labels that UpdateResourceHandler rewrites.
    /// </summary>
    private Transform m_trnfTopUI = null;
    private Transform m_trnfRoot = null;
    
    /// <summary>
    /// Treasure-box burst effect from the Effects bundle, cloned by StartOpenBox each time a box
    /// opens.
    /// </summary>
    private Transform m_trnfRsltPrf = null;
    /// <summary>
    /// Grid item prefab from Resources, cloned when a mercenary grid has fewer children than there
    /// are heroes to show.
    /// </summary>
    private Transform m_trnfItemPrf = null;
    private Transform m_trnfChrShdwPrf = null;
    
    /// <summary>
    /// Clips for PlaySound codes 1 (enter dungeon), 2 (toggle passive item) and 3 (key box opened).
    /// </summary>
    private AudioClip m_auEnterDg;
	private AudioClip m_auPss;
	private AudioClip m_auKeyRewd;
    
    /// <summary>
    /// Busy overlay: it is shown when a request is sent and hidden by the handler that receives the
    /// reply.
    /// </summary>
    private Transform m_trnfIndc2 = null;
    
    /// <summary>
    /// Dungeon number inside the selected area (1 to 15), parsed from the last two characters of
    /// the clicked button name and sent with m_nSelAreaIdx + 1.
    /// </summary>
    int m_nDgnCd = 0;
    /// <summary>
    /// Overlay state code that PrevScene reads: 0 map, 1 dungeon popup, 3 free battle, 7 team
    /// confirm, 8 key reward, 90 help, 11/12 chat. 99 matches no case, so the back key does nothing
    /// while a scene load, alert or tutorial is running.
    /// </summary>
    int m_nScene = 0;
        
    string m_selectHeroInfo;
        
    bool m_bEnter = true;
    /// <summary>
    /// While a notice is on screen this is true, and UpdateChatMessageHandler drops ordinary chat
    /// lines; ResetTweener clears it when the notice tween ends.
    /// </summary>
    bool m_bNowNotice = false;    
    
    /// <summary>
    /// Picks PanelSDgnInfo instead of PanelDgnInfo in every popup method and raises the wing and
    /// diamond requirement from 1 to 2.
    /// </summary>
    bool m_bSpecialDgn = false;
    
    /// <summary>
    /// Zero-based index into AreaAllList and into the three position tables; the area code is this
    /// value plus 1.
    /// </summary>
    int m_nSelAreaIdx = 0;
    
    /// <summary>
    /// Ranking page for the event dungeon, kept between 1 and 10 by GetRankingList.
    /// </summary>
    int m_nPage = -1;
    /// <summary>
    /// Running gold total of the checked passive items in the open popup; TogglePassiveItem
    /// compares it plus the next price against current gold.
    /// </summary>
    int m_nPssItemGold = 0;
    
    /// <summary>
    /// Single slot for the scene code saved by Alert, OpenHelp, OpenConfirm and ProcessTutorial and
    /// restored when they close, so opening two of these at once overwrites the first saved value.
    /// </summary>
    int m_nOldScene = 0;
    
    /// <summary>
    /// Account number from the last GetRulerOfDungeonHandler reply, used by GoRulerVisit.
    /// </summary>
    long m_lnRulerNo = 0L;
    
    /// <summary>
    /// Set by SetDungeonInfo so that the next ruler reply also tweens the world map and calls
    /// DisplayAreaInfo; the handler clears it after that one use.
    /// </summary>
    bool m_bRuler = false;
    
    AssetBundle m_bundleMap;
    
    /// <summary>
    /// 3D model of the first team character, parented to the dungeon button at the saved map
    /// position; DisplayAreaInfo destroys and rebuilds it.
    /// </summary>
    Transform m_trnfChar;
    Animator m_animator;
    
    /// <summary>
    /// World-map coordinates per area; the PanelWorld tween target is (-x - 360, y + 640), so area
    /// index 2 at (1101, 332) moves the map to (-1461, 972).
    /// </summary>
    Vector2[] m_v2ArrMapPos = new Vector2[6];
    /// <summary>
    /// Local position of the DungeonBg sprite for each area, applied whenever that area is shown.
    /// </summary>
    Vector2[] m_v2ArrMapBg = new Vector2[6];
    /// <summary>
    /// For each of the 6 areas, 15 UIAnchor relative offsets for buttons D01 to D15, indexed [area
    /// index][dungeon index].
    /// </summary>
    Vector2[][] m_v2ArrDgnPos = new Vector2[6][];
    
    /// <summary>
    /// Saved character position split from MapCharacterPos: area = value / 100 and dungeon = value
    /// % 100, so 305 gives area 3, dungeon 5.
    /// </summary>
    int m_nPosA = 0;
    int m_nPosD = 0;
    
    List<CHeroVO> m_heroList;
    
	int m_nSelectedHeroNo;
	/// <summary>
	/// Help pager state: OpenHelp sets the page count and the current page, and
	/// GoHelpPrev/GoHelpNext keep m_nCurPg between 1 and m_nMaxPg.
	/// </summary>
	int m_nMaxPg = 0;
	int m_nCurPg = 0;
	
	AssetBundle m_bundleTuto;
	AssetBundle m_bundleUIChar;

	/// <summary>
	/// Help set chosen by ProcessHelp: 0 PvP pages, 1 dungeon pages, 2 field pages.
	/// </summary>
	int m_nHelpDv = 0;
	
	int m_nTutoStep;
	
	/// <summary>
	/// Item code of the key used for the reward box; the key icon name uses code % 10100, so 10102
	/// gives "freein_key2".
	/// </summary>
	int m_nSelKeyItemCd = 0;
	
	/// <summary>
	/// Button that started the key request; it is disabled for the request and enabled again at the
	/// end of SelectKeyRewardFinishHandler.
	/// </summary>
	UIButton m_uiSelBtn = null;
	
	/// <summary>
	/// True while the event dungeon panel is open: Update then refreshes its remaining-time label,
	/// EnterDungeon applies the event checks and GoDungeon requests the event stage list.
	/// </summary>
	bool m_bEvtOpen = false;
	
	/// <summary>
	/// Rows of the ranking page shown last; GoVisit2 indexes it by the row number in the button's
	/// parent name.
	/// </summary>
	List<CEvtDgnRankVO> m_rankList;
	
	/// <summary>
	/// Awake runs before Start, so the cached transforms and the position tables below are ready
	/// before any ruler reply can call DisplayAreaInfo.
	/// </summary>
	void Awake()
	{		
        m_trnfRoot = transform;
		
        m_trnfTopUI = m_trnfRoot.Find("PanelWindow/TopUI");
        
        m_trnfIndc2 = m_trnfRoot.Find("PanelIndicator2");

		m_trnfItemPrf = Resources.Load("Item", typeof(Transform)) as Transform;
		m_trnfChrShdwPrf = Resources.Load("CharShadow", typeof(Transform)) as Transform;

		m_bundleMap = CGameProxy.Instance.GetAssetBundle("AreaMap.unity3d");
		m_bundleUIChar = CGameProxy.Instance.GetAssetBundle("UICharacters.unity3d");

		// A BGM setting of "N" stops the shared GameController music; otherwise it is started only
		// if not already playing, so a running track does not restart on entering this scene.
		if (CGameProxy.Instance.BGM == "N")
		{
			GameObject.Find("GameController").audio.Stop();
		}
		else
		{
			if (false == GameObject.Find("GameController").audio.isPlaying)
			{
				GameObject.Find("GameController").audio.Play();
			}
		}
		
		// Indexed by m_nSelAreaIdx; index 5 is the sixth area, whose map lives in the second
		// world-map atlas.
		m_v2ArrMapPos[0] = new Vector2(332f, 716f);
		m_v2ArrMapPos[1] = new Vector2(448f, 96f);
		m_v2ArrMapPos[2] = new Vector2(1101f, 332f);
		m_v2ArrMapPos[3] = new Vector2(1868f, 8f);
		m_v2ArrMapPos[4] = new Vector2(2179f, 783f);
		m_v2ArrMapPos[5] = new Vector2(292.5f, 711f);
		
		m_v2ArrMapBg[0] = new Vector2(0f, -100.42f);
		m_v2ArrMapBg[1] = new Vector2(10.35f, -110.85f);
		m_v2ArrMapBg[2] = new Vector2(12f, -125f);
		m_v2ArrMapBg[3] = new Vector2(21f, -117f);
		m_v2ArrMapBg[4] = new Vector2(24f, -84f);
		m_v2ArrMapBg[5] = new Vector2(-8.2f, -60.49f);

		#region "Area1"
		// Each area block lists the offsets for D01 to D15 in dungeon order; index 0 is dungeon 1.
		m_v2ArrDgnPos[0] = new Vector2[15];
		m_v2ArrDgnPos[0][0] = new Vector2(-0.082f, -0.285f);
		m_v2ArrDgnPos[0][1] = new Vector2(0.089f, -0.317f);
		m_v2ArrDgnPos[0][2] = new Vector2(0.222f, -0.261f);
		m_v2ArrDgnPos[0][3] = new Vector2(0.3585f, -0.216f);
		m_v2ArrDgnPos[0][4] = new Vector2(0.403f, -0.143f);
		m_v2ArrDgnPos[0][5] = new Vector2(0.236f, -0.098f);
		m_v2ArrDgnPos[0][6] = new Vector2(0.057f, -0.08f);
		m_v2ArrDgnPos[0][7] = new Vector2(-0.104f, -0.109f);
		m_v2ArrDgnPos[0][8] = new Vector2(-0.2626f, -0.1555f);
		m_v2ArrDgnPos[0][9] = new Vector2(-0.3585f, -0.078f);
		m_v2ArrDgnPos[0][10] = new Vector2(-0.33f, 0.012f);
		m_v2ArrDgnPos[0][11] = new Vector2(-0.133f, 0.036f);
		m_v2ArrDgnPos[0][12] = new Vector2(0.0864f, 0.032f);
		m_v2ArrDgnPos[0][13] = new Vector2(0.138f, 0.1055f);
		m_v2ArrDgnPos[0][14] = new Vector2(-0.05f, 0.157f);
		#endregion

		#region "Area2"
		m_v2ArrDgnPos[1] = new Vector2[15];
		m_v2ArrDgnPos[1][0] = new Vector2(-0.2961f, -0.261f);
		m_v2ArrDgnPos[1][1] = new Vector2(-0.097f, -0.288f);
		m_v2ArrDgnPos[1][2] = new Vector2(0.088f, -0.299f);
		m_v2ArrDgnPos[1][3] = new Vector2(0.26f, -0.2624f);
		m_v2ArrDgnPos[1][4] = new Vector2(0.3294f, -0.183f);
		m_v2ArrDgnPos[1][5] = new Vector2(0.3078f, -0.107f);
		m_v2ArrDgnPos[1][6] = new Vector2(0.14f, -0.104f);
		m_v2ArrDgnPos[1][7] = new Vector2(0.006f, -0.159f);
		m_v2ArrDgnPos[1][8] = new Vector2(-0.18f, -0.1484f);
		m_v2ArrDgnPos[1][9] = new Vector2(-0.3294f, -0.106f);
		m_v2ArrDgnPos[1][10] = new Vector2(-0.316f, -0.0196f);
		m_v2ArrDgnPos[1][11] = new Vector2(-0.165f, -0.018f);
		m_v2ArrDgnPos[1][12] = new Vector2(-0.02f, 0.0088f);
		m_v2ArrDgnPos[1][13] = new Vector2(0.048f, 0.079f);
		m_v2ArrDgnPos[1][14] = new Vector2(-0.146f, 0.12f);
		#endregion
		
		#region "Area3"
		m_v2ArrDgnPos[2] = new Vector2[15];
		m_v2ArrDgnPos[2][0] = new Vector2(0.332f, -0.175f);
		m_v2ArrDgnPos[2][1] = new Vector2(0.222f, -0.2305f);
		m_v2ArrDgnPos[2][2] = new Vector2(0.064f, -0.2305f);
		m_v2ArrDgnPos[2][3] = new Vector2(-0.083f, -0.2055f);
		m_v2ArrDgnPos[2][4] = new Vector2(-0.233f, -0.179f);
		m_v2ArrDgnPos[2][5] = new Vector2(-0.293f, -0.114f);
		m_v2ArrDgnPos[2][6] = new Vector2(-0.132f, -0.076f);
		m_v2ArrDgnPos[2][7] = new Vector2(0.017f, -0.095f);
		m_v2ArrDgnPos[2][8] = new Vector2(0.158f, -0.06f);
		m_v2ArrDgnPos[2][9] = new Vector2(0.124f, 0.03f);
		m_v2ArrDgnPos[2][10] = new Vector2(-0.03f, 0.0235f);
		m_v2ArrDgnPos[2][11] = new Vector2(-0.201f, 0.0515f);
		m_v2ArrDgnPos[2][12] = new Vector2(-0.352f, 0.107f);
		m_v2ArrDgnPos[2][13] = new Vector2(-0.187f, 0.1625f);
		m_v2ArrDgnPos[2][14] = new Vector2(-0.014f, 0.1625f);
		#endregion

		#region "Area4"
		m_v2ArrDgnPos[3] = new Vector2[15];
		m_v2ArrDgnPos[3][0] = new Vector2(-0.3832f, -0.298f);
		m_v2ArrDgnPos[3][1] = new Vector2(-0.219f, -0.27f);
		m_v2ArrDgnPos[3][2] = new Vector2(-0.049f, -0.255f);
		m_v2ArrDgnPos[3][3] = new Vector2(0.129f, -0.215f);
		m_v2ArrDgnPos[3][4] = new Vector2(0.02f, -0.141f);
		m_v2ArrDgnPos[3][5] = new Vector2(-0.169f, -0.154f);
		m_v2ArrDgnPos[3][6] = new Vector2(-0.3485f, -0.128f);
		m_v2ArrDgnPos[3][7] = new Vector2(-0.309f, -0.0195f);
		m_v2ArrDgnPos[3][8] = new Vector2(-0.117f, -0.028f);
		m_v2ArrDgnPos[3][9] = new Vector2(0.067f, -0.04f);
		m_v2ArrDgnPos[3][10] = new Vector2(0.319f, -0.094f);
		m_v2ArrDgnPos[3][11] = new Vector2(0.325f, 0.0125f);
		m_v2ArrDgnPos[3][12] = new Vector2(0.176f, 0.055f);
		m_v2ArrDgnPos[3][13] = new Vector2(0.006f, 0.082f);
		m_v2ArrDgnPos[3][14] = new Vector2(-0.158f, 0.1085f);
		#endregion

		#region "Area5"
		m_v2ArrDgnPos[4] = new Vector2[15];
		m_v2ArrDgnPos[4][0] = new Vector2(-0.398f, -0.2985f);
		m_v2ArrDgnPos[4][1] = new Vector2(-0.246f, -0.352f);
		m_v2ArrDgnPos[4][2] = new Vector2(-0.076f, -0.319f);
		m_v2ArrDgnPos[4][3] = new Vector2(0.064f, -0.255f);
		m_v2ArrDgnPos[4][4] = new Vector2(0.232f, -0.235f);
		m_v2ArrDgnPos[4][5] = new Vector2(0.369f, -0.18f);
		m_v2ArrDgnPos[4][6] = new Vector2(0.3252f, -0.07f);
		m_v2ArrDgnPos[4][7] = new Vector2(0.13f, -0.1085f);
		m_v2ArrDgnPos[4][8] = new Vector2(-0.057f, -0.1665f);
		m_v2ArrDgnPos[4][9] = new Vector2(-0.264f, -0.199f);
		m_v2ArrDgnPos[4][10] = new Vector2(-0.351f, -0.109f);
		m_v2ArrDgnPos[4][11] = new Vector2(-0.143f, -0.052f);
		m_v2ArrDgnPos[4][12] = new Vector2(0.1f, -0.018f);
		m_v2ArrDgnPos[4][13] = new Vector2(0.054f, 0.097f);
		m_v2ArrDgnPos[4][14] = new Vector2(0.139f, 0.1789f);
		#endregion
		
		#region "Area6"
		m_v2ArrDgnPos[5] = new Vector2[15];
		m_v2ArrDgnPos[5][0] = new Vector2(-0.329f, -0.352f);
		m_v2ArrDgnPos[5][1] = new Vector2(-0.41f, -0.246f);
		m_v2ArrDgnPos[5][2] = new Vector2(-0.281f, -0.156f);
		m_v2ArrDgnPos[5][3] = new Vector2(-0.151f, -0.244f);
		m_v2ArrDgnPos[5][4] = new Vector2(0.063f, -0.295f);
		m_v2ArrDgnPos[5][5] = new Vector2(0.288f, -0.313f);
		m_v2ArrDgnPos[5][6] = new Vector2(0.34f, -0.197f);
		m_v2ArrDgnPos[5][7] = new Vector2(0.2148f, -0.101f);
		m_v2ArrDgnPos[5][8] = new Vector2(0.024f, -0.157f);
		m_v2ArrDgnPos[5][9] = new Vector2(-0.146f, -0.0763f);
		m_v2ArrDgnPos[5][10] = new Vector2(-0.301f, 0.0054f);
		m_v2ArrDgnPos[5][11] = new Vector2(-0.115f, 0.0727f);
		m_v2ArrDgnPos[5][12] = new Vector2(0.033f, -0.0026f);
		m_v2ArrDgnPos[5][13] = new Vector2(0.275f, 0.005f);
		m_v2ArrDgnPos[5][14] = new Vector2(0.157f, 0.109f);
		#endregion
	}
	
    void Start ()
	{
		// Starts with the first world-map atlas and switches to the second when the current area
		// code is above 5, matching what OpenNewArea and CloseNewArea do while paging.
		UISprite spMap = m_trnfRoot.Find("PanelWorld/Sprite").GetComponent<UISprite>();
		spMap.atlas = m_bundleMap.Load("UIWorldMap", typeof(UIAtlas)) as UIAtlas;
		spMap.spriteName = "worldmap";		

		// DungeonBg stays hidden until DisplayAreaInfo fades it in for the selected area.
		m_trnfRoot.Find("PanelWindow/DungeonBg").gameObject.SetActive(false);
		
		if (CGameProxy.Instance.CurrentAreaCode > 5)
		{
			spMap.atlas = m_bundleMap.Load("UIWorldMap02", typeof(UIAtlas)) as UIAtlas;
			spMap.spriteName = "worldmap_s2";
		}

		// Effect
		AssetBundle assetBund_Effect = CGameProxy.Instance.GetAssetBundle("Effects001.unity3d");
		// Loaded once here and cloned for each opened key box in StartOpenBox.
		m_trnfRsltPrf = assetBund_Effect.Load("free_treasure_box_FX", typeof(Transform)) as Transform;
				
		// Sounds
		AssetBundle assetBund_Sound = CGameProxy.Instance.GetAssetBundle("Sounds001.unity3d");
        m_auEnterDg = assetBund_Sound.Load("001_main_enterdg_001", typeof(AudioClip)) as AudioClip;
        m_auPss = assetBund_Sound.Load("001_main_passive_001", typeof(AudioClip)) as AudioClip;
        m_auKeyRewd = assetBund_Sound.Load("001_main_keyopenbox_001", typeof(AudioClip)) as AudioClip;
        
        m_bundleTuto = CGameProxy.Instance.GetAssetBundle("Tuto001.unity3d");
        
		// Register Event
		CGameProxy.Instance.UpdateResource += new CGameProxy.UpdateResourceDelegate(UpdateResourceHandler);
		CGameProxy.Instance.UpdateMessage += new CGameProxy.UpdateMessageDelegate(UpdateMessageHandler);
		CGameProxy.Instance.UpdateChatMessage += new CGameProxy.UpdateChatMessageDelegate(UpdateChatMessageHandler);
		CGameProxy.Instance.UpdatePostBox += new CGameProxy.UpdatePostBoxDelegate(UpdatePostBoxHandler);
		
		CGameProxy.Instance.UpdGuideFinish += new CGameProxy.UpdGuideFinishDelegate(UpdGuideFinishHandler);

		CGameProxy.Instance.GetMyInfoFinish += new CGameProxy.GetMyInfoFinishDelegate(GetMyInfoFinishHandler);
		CGameProxy.Instance.GetRulerInfoFinish += new CGameProxy.GetRulerInfoFinishDelegate(GetRulerInfoFinishHandler);
		
		CGameProxy.Instance.SelectKeyRewardFinish += new CGameProxy.SelectKeyRewardFinishDelegate(SelectKeyRewardFinishHandler);		
		CGameProxy.Instance.ReceiveAreaRewardsFinish += new CGameProxy.ReceiveAreaRewardsFinishDelegate(ReceiveAreaRewardsFinishHandler);
		CGameProxy.Instance.GetEventDungeonRankListFinish += new CGameProxy.GetEventDungeonRankListFinishDelegate(GetEventDungeonRankListFinishHandler);
		CGameProxy.Instance.GetFreeBattleInfoFinish += new CGameProxy.GetFreeBattleInfoFinishDelegate(GetFreeBattleInfoFinishHandler);
				
        // Fills the resource labels at once instead of waiting for the first resource event.
        UpdateResourceHandler();

        m_nPosA = CGameProxy.Instance.MapCharacterPos / 100;
        m_nPosD = CGameProxy.Instance.MapCharacterPos % 100;

        // Goes through SetDungeonInfo to GetRulerInfo; the area view is built only when the reply
        // reaches GetRulerInfoFinishHandler.
        GameProxyCall();
        
        // Guide step 4 means the dungeon tutorial is next; ProcessTutorial pre-increments the
        // step, so the first message shown belongs to step 5.
        if (CGameProxy.Instance.GuideDungeon == 4)
        {
        	OpenGuide();
		}
		
		// Shows or hides the postbox "New" badge from the flag the proxy already holds.
		UpdatePostBoxHandler(CGameProxy.Instance.IsNewPost);
	}
	
	void OnDestroy()
	{
		// The proxy may already be gone when the scene is torn down, so removals are skipped then.
		// Removing a freshly made delegate works because C# delegates compare equal when target
		// and method match.
		if (CGameProxy.Instance != null)
		{		
			CGameProxy.Instance.GetFreeBattleInfoFinish -= new CGameProxy.GetFreeBattleInfoFinishDelegate(GetFreeBattleInfoFinishHandler);
			CGameProxy.Instance.GetEventDungeonRankListFinish -= new CGameProxy.GetEventDungeonRankListFinishDelegate(GetEventDungeonRankListFinishHandler);
			CGameProxy.Instance.ReceiveAreaRewardsFinish -= new CGameProxy.ReceiveAreaRewardsFinishDelegate(ReceiveAreaRewardsFinishHandler);
			CGameProxy.Instance.SelectKeyRewardFinish -= new CGameProxy.SelectKeyRewardFinishDelegate(SelectKeyRewardFinishHandler);
		
			CGameProxy.Instance.GetRulerInfoFinish -= new CGameProxy.GetRulerInfoFinishDelegate(GetRulerInfoFinishHandler);
					
			CGameProxy.Instance.UpdGuideFinish -= new CGameProxy.UpdGuideFinishDelegate(UpdGuideFinishHandler);
			
			CGameProxy.Instance.GetMyInfoFinish -= new CGameProxy.GetMyInfoFinishDelegate(GetMyInfoFinishHandler);
		
			CGameProxy.Instance.UpdatePostBox -= new CGameProxy.UpdatePostBoxDelegate(UpdatePostBoxHandler);		
			CGameProxy.Instance.UpdateMessage -= new CGameProxy.UpdateMessageDelegate(UpdateMessageHandler);
			CGameProxy.Instance.UpdateChatMessage -= new CGameProxy.UpdateChatMessageDelegate(UpdateChatMessageHandler);
			CGameProxy.Instance.UpdateResource -= new CGameProxy.UpdateResourceDelegate(UpdateResourceHandler);
		}
	}
	
	/// <summary>
	/// Linear search by area code; it returns null when the player has no reward record for that
	/// area, which DisplayAreaInfo treats as not yet earned.
	/// </summary>
	public CAreaRewardsVO GetAreaRewards(int nAreaCd)
	{
		for (int i = 0; i < CGameProxy.Instance.AreaRewardsList.Count; i++)
		{
			if (CGameProxy.Instance.AreaRewardsList[i].AreaCode == nAreaCd)
			{
				return CGameProxy.Instance.AreaRewardsList[i];
			}
		}
		
		return null;
	}
	
	/// <summary>
	/// Rebuilds the whole area view for m_nSelAreaIdx: header, event banner, rewards badge, arrows,
	/// background and all dungeon buttons. It is the finish callback of the world-map tween and
	/// also runs after area rewards are received.
	/// </summary>
	public void DisplayAreaInfo()
	{
		CAreaVO areaVO = CGameProxy.Instance.AreaAllList[m_nSelAreaIdx];

		Transform trnfAreaName = m_trnfRoot.Find("Header/AreaName");
		trnfAreaName.Find("Label").GetComponent<UILabel>().text = string.Format("{0}.{1}", areaVO.AreaCode, areaVO.AreaName);
		
		// The event banner is placed per area code 1 to 5; for any other code it keeps the offset
		// it already had.
		if (null != areaVO.EventDungeonVO && areaVO.EventDungeonVO.IsValid)
		{
			Transform trnfEvt = m_trnfRoot.Find("PanelWindow/Event");
			UIAnchor uiAnchor = trnfEvt.GetComponent<UIAnchor>();
			switch (areaVO.AreaCode)
			{
				case 1: uiAnchor.relativeOffset = new Vector2(-0.28f, 0.1f); break;
				case 2: uiAnchor.relativeOffset = new Vector2(0.26f, -0.1f); break;
				case 3: uiAnchor.relativeOffset = new Vector2(-0.30f, -0.4f); break;
				case 4: uiAnchor.relativeOffset = new Vector2(0.2f, 0.08f); break;
				case 5: uiAnchor.relativeOffset = new Vector2(-0.22f, 0.04f); break;
			}
			
			trnfEvt.Find("Nm/Label").GetComponent<UILabel>().text = areaVO.EventDungeonVO.EventName;
			TweenAlpha twAlpha = trnfEvt.GetComponent<TweenAlpha>();
			twAlpha.ResetToBeginning();
			twAlpha.enabled = true;
			trnfEvt.gameObject.SetActive(true);
		}
		
		Transform trnfRewards = m_trnfRoot.Find("Header/Rewards");
		CAreaRewardsVO areaRewardVO = GetAreaRewards(areaVO.AreaCode);
		// The reward badge stays up until the reward is received: Label when there is no record
		// yet, Sprite when a record exists with ReceiveYn "N", and hidden once it is "Y".
		if (null == areaRewardVO || "N" == areaRewardVO.ReceiveYn)
		{
			CCharacterVO charVO = CGameProxy.Instance.GetCharcterByCharcNo(areaVO.AreaRewardsCharNo);		
			DisplayCharacter(trnfRewards.Find("Hero/Charc"), charVO);
			
			if (null == areaRewardVO)
			{
				trnfRewards.Find("Label").gameObject.SetActive(true);
				trnfRewards.Find("Sprite").gameObject.SetActive(false);
			}
			else
			{
				trnfRewards.Find("Label").gameObject.SetActive(false);
				trnfRewards.Find("Sprite").gameObject.SetActive(true);
			}
			
			trnfRewards.gameObject.SetActive(true);
		}
		else
		{
			trnfRewards.gameObject.SetActive(false);
		}
				
		// The left arrow is hidden on area 1 and the right arrow on area 6, the first and last of
		// the map.
		if (areaVO.AreaCode == 1)
		{
			m_trnfRoot.Find("PanelWindow/ButtonLeft").gameObject.SetActive(false);
		}
		else
		{
			m_trnfRoot.Find("PanelWindow/ButtonLeft").gameObject.SetActive(true);
		}

		if (areaVO.AreaCode == 6)
		{
			m_trnfRoot.Find("PanelWindow/ButtonRight").gameObject.SetActive(false);
		}
		else
		{
			m_trnfRoot.Find("PanelWindow/ButtonRight").gameObject.SetActive(true);
		}
        
		UISprite uiSpriteBg = m_trnfRoot.Find("PanelWindow/DungeonBg").GetComponent<UISprite>();
		UISprite sprite = uiSpriteBg;
		// Area atlas and sprite names use a two-digit number from "0#": index 0 gives "UIMap01"
		// and "Area01", index 5 gives "UIMap06".
		sprite.atlas = m_bundleMap.Load("UIMap" + (m_nSelAreaIdx + 1).ToString("0#"), typeof(UIAtlas)) as UIAtlas;
		
		uiSpriteBg.spriteName = "Area" + (m_nSelAreaIdx + 1).ToString("0#");

		uiSpriteBg.transform.localPosition = new Vector3(m_v2ArrMapBg[m_nSelAreaIdx].x, m_v2ArrMapBg[m_nSelAreaIdx].y, 0f);
        
        // DestroyImmediate removes the old model at once, so the loop below can create a new one
        // under a different button without the old one still attached.
        if (m_trnfChar != null)
        {
        	DestroyImmediate(m_trnfChar.gameObject);
		}
		
		// Buttons are named D01, D02 and so on; indices 4, 9 and 14 (D05, D10, D15) also have an
		// S-variant. In area 6 the S object is shown instead of D, and trnfDgn is switched to it
		// for the rest of the pass.
		for (int i = 0; i < areaVO.DungeonList.Count; i++)
		{
			// 던전
			Transform trnfDgn = uiSpriteBg.transform.Find("D" + (i + 1).ToString("0#"));
			trnfDgn.gameObject.SetActive(true);
			
			switch (i)
			{
				case 4:
				case 9:
				case 14:
					Transform trnfSDgn = uiSpriteBg.transform.Find("S" + (i + 1).ToString("0#"));
					if (m_nSelAreaIdx < 5)
					{
						trnfSDgn.gameObject.SetActive(false);
						trnfDgn.gameObject.SetActive(true);
					}
					else
					{
						trnfSDgn.gameObject.SetActive(true);
						trnfDgn.gameObject.SetActive(false);
						
						trnfDgn = trnfSDgn; 
					}
				break;
			}
			
			// Both handlers are removed before any is added because this method runs many times on
			// the same buttons, and otherwise each pass would stack another call per click.
			UIEventTrigger eventTrigger = trnfDgn.GetComponent<UIEventTrigger>();
			EventDelegate.Remove(eventTrigger.onClick, SelectDungeonHandler);
			EventDelegate.Remove(eventTrigger.onClick, SelectSDungeonHandler);

			UIAnchor uiAnchor = trnfDgn.GetComponent<UIAnchor>();
			uiAnchor.relativeOffset = new Vector2(m_v2ArrDgnPos[m_nSelAreaIdx][i].x, m_v2ArrDgnPos[m_nSelAreaIdx][i].y);

			// Dungeons are coded area * 100 + dungeon, the same form as CurrentAreaNum, so area 2
			// dungeon 7 is 207. Any code up to CurrentAreaNum counts as cleared: plain sprite, no
			// new marker, clickable.
			int nDungeonCd = areaVO.AreaCode * 100 + areaVO.DungeonList[i].DungeonCode;
			if (CGameProxy.Instance.CurrentAreaNum >= nDungeonCd) 
			{
				trnfDgn.GetComponent<UISprite>().spriteName = "blank";
				trnfDgn.Find("NewImg").gameObject.SetActive(false);
				trnfDgn.Find("Sprite").gameObject.SetActive(false);
				
				if (m_nSelAreaIdx < 5)
				{
					EventDelegate.Add(eventTrigger.onClick, SelectDungeonHandler);
				}
				else
				{
					EventDelegate.Add(eventTrigger.onClick, SelectDungeonHandler);

					// Only in area 6, the boss slots open the special-dungeon popup instead of the
					// normal one.
					switch (i)
					{
						case 4:
						case 9:
						case 14:
							EventDelegate.Remove(eventTrigger.onClick, SelectDungeonHandler);
							EventDelegate.Add(eventTrigger.onClick, SelectSDungeonHandler);
						break;
					}
				}
			}
			else
			{
				// The first dungeon of an area opens either with no progress at all in area 1, or
				// when the previous area's last dungeon is cleared: for index 2 that needs
				// CurrentAreaNum == 215.
				if (i == 0)
				{
					if (CGameProxy.Instance.CurrentAreaNum == 0 && m_nSelAreaIdx == 0)
					{
						trnfDgn.GetComponent<UISprite>().spriteName = "blank";
						trnfDgn.Find("NewImg").gameObject.SetActive(true);
						EventDelegate.Add(eventTrigger.onClick, SelectDungeonHandler);						
					}
					else if (m_nSelAreaIdx > 0 && CGameProxy.Instance.CurrentAreaNum == (m_nSelAreaIdx * 100) + 15)
					{
						trnfDgn.GetComponent<UISprite>().spriteName = "blank";
						trnfDgn.Find("NewImg").gameObject.SetActive(true);
						
						EventDelegate.Add(eventTrigger.onClick, SelectDungeonHandler);						
					}
					else
					{
						trnfDgn.GetComponent<UISprite>().spriteName = "button_lock";
						trnfDgn.Find("NewImg").gameObject.SetActive(false);
						trnfDgn.Find("Sprite").gameObject.SetActive(false);
						
						if (m_nSelAreaIdx == 5)
						{
							switch (i)
							{
								case 4:
								case 9:
								case 14:
									trnfDgn.GetComponent<UISprite>().spriteName = "bossdu_close";
								break;
							}
						}
					}
				}
				else if (nDungeonCd == CGameProxy.Instance.CurrentAreaNum + 1)
				{
					trnfDgn.GetComponent<UISprite>().spriteName = "blank";
					trnfDgn.Find("NewImg").gameObject.SetActive(true);
					
					if (m_nSelAreaIdx < 5)
					{
						EventDelegate.Add(eventTrigger.onClick, SelectDungeonHandler);						
					}
					else
					{
						EventDelegate.Add(eventTrigger.onClick, SelectDungeonHandler);						

						switch (i)
						{
							case 4:
							case 9:
							case 14:
								EventDelegate.Remove(eventTrigger.onClick, SelectDungeonHandler);
								EventDelegate.Add(eventTrigger.onClick, SelectSDungeonHandler);
							break;
						}
					}
				}
				else
				{
					// Locked dungeons get the lock sprite; area 6 boss slots use their own closed
					// sprite.
					trnfDgn.GetComponent<UISprite>().spriteName = "button_lock";
					trnfDgn.Find("NewImg").gameObject.SetActive(false);
					trnfDgn.Find("Sprite").gameObject.SetActive(false);
					
					if (m_nSelAreaIdx == 5)
					{
						switch (i)
						{
							case 4:
							case 9:
							case 14:
								trnfDgn.GetComponent<UISprite>().spriteName = "bossdu_close";
							break;
						}
					}
				}
			}

			// The model is placed only on an open (blank) button that matches the saved position
			// and only when team slot 0 is set. It is scaled up for the UI, turned 180 degrees,
			// pushed to z -100 and left hidden until FinishDungeonBgAlpha shows it.
			if (m_nPosA == (m_nSelAreaIdx + 1) &&
				"blank" == trnfDgn.GetComponent<UISprite>().spriteName &&
				m_nPosD == areaVO.DungeonList[i].DungeonCode &&
				null != CGameProxy.Instance.TeamList[0])
			{

				m_trnfChar = Instantiate(CGameProxy.Instance.TeamList[0].CharacterPrefab, new Vector3(0f, 0f, 0f), Quaternion.identity) as Transform;
		        m_trnfChar.gameObject.SetActive(false);
				m_trnfChar.parent = trnfDgn;
		    	m_trnfChar.localScale = new Vector3(70f, 70f, 70f);
		    	m_trnfChar.localEulerAngles = new Vector3(0f, 180f, 0f);
		    	m_trnfChar.localPosition = new Vector3(0f, 0f, -100f);
				
				m_trnfChar.gameObject.AddComponent<CAnimationEvent>();
			}
		}

		uiSpriteBg.transform.gameObject.SetActive(true);
		TweenAlpha twBgAlpha = uiSpriteBg.transform.GetComponent<TweenAlpha>();
		
		// Fades the background in over 0.5 s from transparent; ResetToBeginning rewinds it so the
		// fade replays on every call.
		twBgAlpha.duration = 0.5f;
		twBgAlpha.from = 0f;
		twBgAlpha.to = 1f;
		twBgAlpha.ResetToBeginning();
		twBgAlpha.enabled = true;
		
		m_trnfIndc2.gameObject.SetActive(false);
		
		// A pending max-level flag shows the reward popup once and is set back to "N" so it does
		// not repeat on the next rebuild.
		if (CGameProxy.Instance.Achieve30Yn == "Y")
		{
			OpenAreaRewards(2);
			CGameProxy.Instance.Achieve30Yn = "N";
		}
	}
	
	/// <summary>
	/// Shows the model placed by DisplayAreaInfo, starts its walk animation and turns it toward the
	/// next dungeon button. The dungeon number comes from the parent name ("D07" gives 7, "S05"
	/// gives 5).
	/// </summary>
	public void FinishDungeonBgAlpha()
	{
		if (null != m_trnfChar)
		{
			m_trnfChar.gameObject.SetActive(true);

			Animator animator = m_trnfChar.GetComponent<Animator>();
			animator.SetBool("IsMove", true);
			
			Transform trnfDgn = m_trnfChar.parent;
			int nDgnCd = int.Parse(trnfDgn.name.Substring(trnfDgn.name.Length - 2));
			
			if (nDgnCd < 15)
			{
				Transform trnfBg = m_trnfRoot.Find("PanelWindow/DungeonBg");
				Transform trnfDgn2 = trnfBg.Find("D" + (nDgnCd + 1).ToString("0#"));
				
				// Yaw = 90 - atan2(dy, dx) in degrees: a next button straight to the right (dx 10,
				// dy 0) gives 90, straight up (dx 0, dy 10) gives 0. Dungeon 15 has no next button
				// and keeps the 180 set at creation.
				float xPos = trnfDgn2.localPosition.x - trnfDgn.localPosition.x;
				float yPos = trnfDgn2.localPosition.y - trnfDgn.localPosition.y;
				
				m_trnfChar.localEulerAngles = new Vector3(0f, 90f - Mathf.Atan2(yPos, xPos) * Mathf.Rad2Deg, 0f);
			}
		}
	}
	
	/// <summary>
	/// Ignores buttons showing the lock-slot sprite, requires all three team slots, then opens the
	/// normal popup for the dungeon parsed from the button name ("D12" gives 12).
	/// </summary>
	void SelectDungeonHandler()
	{
		if (UIEventTrigger.current.GetComponent<UISprite>().spriteName == "DungeonLockSlot")
		{
			return;
		}
		
		for (int i = 0; i < 3; i++)
		{
			if (CGameProxy.Instance.TeamList[i] == null)
			{
				// With an empty team slot the team confirm dialog opens instead, and no request is
				// sent.
				ConfirmTeam();
				return;
			}
		}

		m_trnfIndc2.gameObject.SetActive(true);
		
		m_nDgnCd = int.Parse(UIEventTrigger.current.name.Substring(UIEventTrigger.current.name.Length - 2));
		OpenDungeonPopup(false);
	}
	
	/// <summary>
	/// Same as SelectDungeonHandler but opens PanelSDgnInfo; DisplayAreaInfo wires it only to the
	/// area 6 boss slots.
	/// </summary>
	void SelectSDungeonHandler()
	{
		if (UIEventTrigger.current.GetComponent<UISprite>().spriteName == "DungeonLockSlot")
		{
			return;
		}
		
		for (int i = 0; i < 3; i++)
		{
			if (CGameProxy.Instance.TeamList[i] == null)
			{
				ConfirmTeam();
				return;
			}
		}

		m_trnfIndc2.gameObject.SetActive(true);
		
		m_nDgnCd = int.Parse(UIEventTrigger.current.name.Substring(UIEventTrigger.current.name.Length - 2));
		OpenDungeonPopup(true);
	}
		
	/// <summary>
	/// Tutorial shortcut that opens the popup for dungeon 1 of the selected area without a button
	/// click.
	/// </summary>
	public void SelectDungeonInGuide()
	{
		m_nDgnCd = 1;
		OpenDungeonPopup(false);
	}
	
	/// <summary>
	/// OpenNewArea and CloseNewArea swap the world map between the first and second atlases when
	/// paging between area indices 4 and 5.
	/// </summary>
	public void OpenNewArea()
	{
		UISprite spMap = m_trnfRoot.Find("PanelWorld/Sprite").GetComponent<UISprite>();
		spMap.atlas = m_bundleMap.Load("UIWorldMap02", typeof(UIAtlas)) as UIAtlas;
		spMap.spriteName = "worldmap_s2";
	}
	
	public void CloseNewArea()
	{
		UISprite spMap = m_trnfRoot.Find("PanelWorld/Sprite").GetComponent<UISprite>();
		spMap.atlas = m_bundleMap.Load("UIWorldMap", typeof(UIAtlas)) as UIAtlas;
		spMap.spriteName = "worldmap";
	}
	
	public void OpenAreaPopup()
	{
		transform.Find("PanelAcq").gameObject.SetActive(true);
	}
	
	public void CloseAreaPopup()
	{
		transform.Find("PanelAcq").gameObject.SetActive(false);
	}

	/// <summary>
	/// At index 5 the area popup opens and nothing moves. At index 4 the second map is loaded
	/// before moving to index 5. The index wraps to 0 past the end of AreaAllList.
	/// </summary>
	public void GoNextArea()
	{
		m_bSpecialDgn = false;
		
		if (m_nSelAreaIdx == 4)
		{
			OpenNewArea();
		}
		else if (m_nSelAreaIdx == 5)
		{
			OpenAreaPopup();
			return;
		}
		
		m_nSelAreaIdx++;
		if (m_nSelAreaIdx >= CGameProxy.Instance.AreaAllList.Count)
		{
			m_nSelAreaIdx = 0;
		}
		
		m_trnfRoot.Find("PanelWindow/DungeonBg").gameObject.SetActive(false);
		m_trnfRoot.Find("PanelWindow/Event").gameObject.SetActive(false);
		m_trnfRoot.Find("Header/Rewards").gameObject.SetActive(false);

		m_trnfIndc2.gameObject.SetActive(true);
		
		// The tween goes from wherever the map is now to the area's target; no finish callback is
		// set here, and the one GetRulerInfoFinishHandler registered on this TweenPosition stays
		// on it.
		TweenPosition twPos= m_trnfRoot.Find("PanelWorld").GetComponent<TweenPosition>();
		twPos.duration = 0.5f;
		twPos.from = new Vector3(twPos.transform.localPosition.x, twPos.transform.localPosition.y, twPos.transform.localPosition.z);
		twPos.to = new Vector3(m_v2ArrMapPos[m_nSelAreaIdx].x * -1f - 360f, m_v2ArrMapPos[m_nSelAreaIdx].y + 640f, 0f);
		twPos.ResetToBeginning();
		twPos.enabled = true;
	}
		
	/// <summary>
	/// Leaving index 5 restores the first map atlas; stepping below 0 wraps to the last area. The
	/// arrows are set here directly because DisplayAreaInfo runs only after the tween.
	/// </summary>
	public void GoPrevArea()
	{
		m_bSpecialDgn = false;
		
		if (m_nSelAreaIdx == 5)
		{
			CloseNewArea();
		}
		
		m_nSelAreaIdx--;
		if (m_nSelAreaIdx < 0)
		{
			m_nSelAreaIdx = CGameProxy.Instance.AreaAllList.Count - 1;
		}

		m_trnfIndc2.gameObject.SetActive(true);

		m_trnfRoot.Find("PanelWindow/ButtonRight/New").gameObject.SetActive(false);

		if (m_nSelAreaIdx == 0)
		{
			m_trnfRoot.Find("PanelWindow/ButtonLeft").gameObject.SetActive(false);
		}
		else
		{
			m_trnfRoot.Find("PanelWindow/ButtonLeft").gameObject.SetActive(true);
		}

		if (m_nSelAreaIdx == 5)
		{
			m_trnfRoot.Find("PanelWindow/ButtonRight").gameObject.SetActive(false);
		}
		else
		{
			m_trnfRoot.Find("PanelWindow/ButtonRight").gameObject.SetActive(true);
		}

		m_trnfRoot.Find("PanelWindow/DungeonBg").gameObject.SetActive(false);
		m_trnfRoot.Find("PanelWindow/Event").gameObject.SetActive(false);
		m_trnfRoot.Find("Header/Rewards").gameObject.SetActive(false);
		
		TweenPosition twPos= m_trnfRoot.Find("PanelWorld").GetComponent<TweenPosition>();
		twPos.duration = 0.5f;
		twPos.from = new Vector3(twPos.transform.localPosition.x, twPos.transform.localPosition.y, twPos.transform.localPosition.z);
		twPos.to = new Vector3(m_v2ArrMapPos[m_nSelAreaIdx].x * -1f - 360f, m_v2ArrMapPos[m_nSelAreaIdx].y + 640f, 0f);
		twPos.ResetToBeginning();
		twPos.enabled = true;
	}
	
	void GetRulerInfo()
	{
		CGameProxy.Instance.GetRulerInfo();
	}

	/// <summary>
	/// The four codes are the previous and current ruler positions as area and dungeon. The old
	/// dungeon's "Sprite" marker is hidden, and the new one is shown only if it lies in the area on
	/// screen.
	/// </summary>
	void GetRulerInfoFinishHandler(int nOldAreaCd, int nOldDgnCd, int nAreaCd, int nDgnCd)
	{
		// CurrentAreaCode 0 leaves SetDungeonInfo with index -1, which is raised to 0 here before
		// any table lookup.
		if (m_nSelAreaIdx < 0)
		{
			m_nSelAreaIdx = 0;
		}
		
		UISprite spMap = m_trnfRoot.Find("PanelWindow/DungeonBg").GetComponent<UISprite>();

		spMap.transform.localPosition = new Vector3(m_v2ArrMapBg[m_nSelAreaIdx].x, m_v2ArrMapBg[m_nSelAreaIdx].y, 0f);
		
		if (nOldAreaCd > 0)
		{
			Transform trnfDgn = spMap.transform.Find("D" + nOldDgnCd.ToString("0#"));
			trnfDgn.Find("Sprite").gameObject.SetActive(false);
		}

		if (nAreaCd > 0 && m_nSelAreaIdx == (nAreaCd - 1))
		{
			Transform trnfDgn = spMap.transform.Find("D" + nDgnCd.ToString("0#"));
			trnfDgn.Find("Sprite").gameObject.SetActive(true);
		}
		
		// Only the reply that follows SetDungeonInfo moves the map and builds the area view;
		// replies after CloseDungeonPopup just refresh the ruler markers.
		if (m_bRuler)
		{
			TweenPosition twPos= m_trnfRoot.Find("PanelWorld").GetComponent<TweenPosition>();
			twPos.duration = 0.5f;
			twPos.from = new Vector3(twPos.transform.localPosition.x, twPos.transform.localPosition.y, twPos.transform.localPosition.z);
			twPos.to = new Vector3(m_v2ArrMapPos[m_nSelAreaIdx].x * -1f - 360f, m_v2ArrMapPos[m_nSelAreaIdx].y + 640f, 0f);
			twPos.SetOnFinished(DisplayAreaInfo);
			twPos.ResetToBeginning();
			twPos.enabled = true;
			
			m_bRuler = false;
		}		
	}
	
	void Update()
	{
		// Unity reports the device back button as Escape, so the back key goes through PrevScene.
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			PrevScene();
		}

		if (!m_bLoadingDungeon)
		{
			if (m_trnfRoot.Find ("Panel/Loading").gameObject.activeSelf)
			{
				m_fLoadingPlaySec += Time.deltaTime;
			}
		}
		
		if (m_fLoadingPlaySec > m_fLoadingPlayLimitSec)
		{
			GameObject.Find("GameController").audio.Pause();
		}
		
		// While the event panel is open, the remaining time is rewritten every frame; an empty
		// string from GetRemainTime switches the label to the fixed end-of-time message.
		if (m_bEvtOpen)
		{
			CAreaVO areaVO = CGameProxy.Instance.AreaAllList[m_nSelAreaIdx];
			string sRemain = areaVO.EventDungeonVO.GetRemainTime(CGameProxy.Instance.CurrentDateTime);
		
			m_trnfRoot.Find("PanelEvtDgnInfo/Bg/Sprite/EvtType/Remain/Label").GetComponent<UILabel>().text = sRemain;
			if (sRemain == string.Empty)
			{
				m_trnfRoot.Find("PanelEvtDgnInfo/Bg/Sprite/EvtType/Remain/Label").GetComponent<UILabel>().text = "挑戦可能時間終了";
			}
		}
	}

	void GameProxyCall()
	{
		SetDungeonInfo(CGameProxy.Instance.AreaAllList);
	}
	
	/// <summary>
	/// Reuses PanelAlert as a yes/no dialog: the single OK button is hidden, No calls
	/// CloseConfirmTeam and Yes calls GoTeam. Scene 7 lets the back key close it.
	/// trnfPnl.parent.parent is PanelAlert itself.
	/// </summary>
	public void ConfirmTeam()
	{
		Transform trnfPnl = m_trnfRoot.Find("PanelAlert/Bg/Sprite");

		UILabel uiLabel = trnfPnl.Find("Label").GetComponent<UILabel>();
		uiLabel.text = "チームが編成されていません。\n\nチーム管理に移動しますか？";
		
		trnfPnl.Find("Button230").gameObject.SetActive(false);

		trnfPnl.Find("ButtonNo").gameObject.SetActive(true);
		UIButton uiButtonNo = trnfPnl.Find("ButtonNo").GetComponent<UIButton>();
		EventDelegate.Add(uiButtonNo.onClick, CloseConfirmTeam);

		trnfPnl.Find("ButtonYes").gameObject.SetActive(true);
		uiButtonNo = trnfPnl.Find("ButtonYes").GetComponent<UIButton>();				
		EventDelegate.Add(uiButtonNo.onClick, GoTeam);

		trnfPnl.parent.parent.gameObject.SetActive(true);
		m_nScene = 7;
	}
	
	/// <summary>
	/// Undoes ConfirmTeam and removes the same two delegates, so opening the dialog again does not
	/// stack extra handlers.
	/// </summary>
	public void CloseConfirmTeam()
	{
		Transform trnfPnl = m_trnfRoot.Find("PanelAlert/Bg/Sprite");

		trnfPnl.Find("Button230").gameObject.SetActive(true);

		trnfPnl.Find("ButtonNo").gameObject.SetActive(false);		
		trnfPnl.Find("ButtonYes").gameObject.SetActive(false);		
		trnfPnl.parent.parent.gameObject.SetActive(false);
		
		UIButton uiButtonNo = trnfPnl.Find("ButtonNo").GetComponent<UIButton>();
		EventDelegate.Remove(uiButtonNo.onClick, CloseConfirmTeam);

		uiButtonNo = trnfPnl.Find("ButtonYes").GetComponent<UIButton>();
		EventDelegate.Remove(uiButtonNo.onClick, GoTeam);		
		
		m_nScene = 0;
	}
	
	/// <summary>
	/// The special flag is stored first because GetRulerOfDungeonHandler, TogglePassiveItem and
	/// CloseDungeonPopup use it to pick the panel. The ruler request is sent before the panel is
	/// filled, and its handler finishes the popup and plays the open tweens.
	/// </summary>
	public void OpenDungeonPopup(bool bSpecialDungeon)
	{
		m_bSpecialDgn = bSpecialDungeon;
		
		for (int i = 0; i < 3; i++)
		{
			if (CGameProxy.Instance.TeamList[i] == null)
			{
				ConfirmTeam();
				return;
			}
		}

		// Scene 99 (tutorial or alert) is left as it is so the back key stays blocked.
		if (m_nScene != 99)
		{
			m_nScene = 1;
		}
		
		Transform trnfPnl;

		// The handler removes itself on arrival, pairing one subscription with one reply.
		CGameProxy.Instance.RulerOfDungeonFinish += new CGameProxy.RulerOfDungeonFinishDelegate(GetRulerOfDungeonHandler);
		CGameProxy.Instance.GetRulerOfDungeon(m_nSelAreaIdx + 1, m_nDgnCd);
		
		CAreaVO areaVO = CGameProxy.Instance.GetArea(m_nSelAreaIdx + 1);
        CDungeonVO dungeonVO = areaVO.GetDungeon(m_nDgnCd);
		// An unknown dungeon leaves the panel unfilled, though the ruler request above has already
		// gone out.
		if (null == dungeonVO)
		{
			return;
		}
		
		// DungeonPanel
		if (bSpecialDungeon)
		{
			trnfPnl = m_trnfRoot.Find("PanelSDgnInfo");
		}
		else
		{
			trnfPnl = m_trnfRoot.Find("PanelDgnInfo");
		}
		Transform trnfBg = trnfPnl.Find("Bg/Sprite");
		
		trnfBg.Find("DgnName").GetComponent<UILabel>().text = dungeonVO.DungeonName;
		trnfBg.Find("ItemDes").GetComponent<UILabel>().text = "ブーストアイテムを選択してください。";

		string sBossMon = dungeonVO.GetBossMonster();
		// The boss entry is colon-separated; field 0 is the image name, field 2 is parsed as an
		// int and field 3 is the attribute used for the frame sprite.
		string[] sArrBoss = sBossMon.Split(new char[] {':'});
		
		Transform trnfBoss = trnfBg.Find("Boss/Charc");
		DisplayMonster(trnfBoss, sArrBoss[0], int.Parse(sArrBoss[2]), sArrBoss[3]);
		
        // 몬스터 표시
        Transform trnfPan = trnfBg.Find("Panel");
        Transform trnfGrid = trnfPan.Find("Grid");
        UIGrid uiGrid = trnfGrid.GetComponent<UIGrid>();
        UIPanel uiPnl = trnfPan.GetComponent<UIPanel>();

		// Scrolls the monster panel back to its start so a previous dungeon's scroll offset does
		// not carry over.
		trnfPan.transform.localPosition = new Vector3(-39f, 157f, 0f);
		uiPnl.clipOffset = new Vector2(0f, 0f);
		
        List<string> monList = dungeonVO.GetMonsterList();
        
        // All ten slots are hidden first so that slots left over from a dungeon with more monsters
        // do not stay on screen.
        for (int i = 0; i < 10; i++)
        {
			Transform trnfMon = trnfGrid.Find("M" + (i + 1).ToString("0#"));
			trnfMon.gameObject.SetActive(false);
		}
		
		// Repeated monsters are skipped by comparing field 0 with every earlier entry, and nMonIdx
		// moves only for shown ones, so slots stay packed: A, B, A, C fills M01 A, M02 B, M03 C.
		// Entries past the tenth are not shown.
		int nMonIdx = 0;
		for (int i = 0; i < 10; i++)
		{
			Transform trnfMon = trnfGrid.Find("M" + (nMonIdx + 1).ToString("0#"));
			
			if (i < monList.Count)
			{
				string[] arrMon = monList[i].Split(new char[] {':'});

				bool bContinue = false;
				for (int j = 0; j < i; j++)
				{
					string[] arrOldMon = monList[j].Split(new char[] {':'});
					
					if (arrOldMon[0] == arrMon[0])
					{
						bContinue = true;
						break;
					}
				}
				
				if (bContinue)
				{
					continue;
				}
				
				trnfMon.gameObject.SetActive(true);

				Transform trnfChar = trnfMon.Find("Charc");
				
				DisplayMonster(trnfChar, arrMon[0], int.Parse(arrMon[2]), arrMon[3]);
				
				nMonIdx++;
			}
		}
		
		// The time limit in seconds is shown as mm:ss, so 125 gives "02:05".
		trnfBg.Find("TimeAttack/TmAtk").GetComponent<UILabel>().text = (dungeonVO.TimeAttack / 60).ToString("0#") + ":" + (dungeonVO.TimeAttack % 60).ToString("0#");

		// If the passive items still checked from last time cost more than the gold now held, all
		// five are unchecked rather than removing some of them.
		int nAddTotal = 0;
		for (int i = 0; i < 5; i++)
		{ 
			if (CGameProxy.Instance.PassiveItemList[i].IsUse)
			{
				nAddTotal += CGameProxy.Instance.PassiveItemList[i].Price;
			}
		}
		
		if (CGameProxy.Instance.CurrentGold < nAddTotal)
		{
			for (int i = 0; i < 5; i++)
			{ 
				CGameProxy.Instance.PassiveItemList[i].IsUse = false;
			}
		}
		
		// 패시브 아이템 표시
		m_nPssItemGold = 0;
		for (int i = 0; i < 5; i++)
		{
			Transform trnfPss = trnfBg.Find("PassiveItem" + (i + 1));

			// With the "###,###" format a price of 0 prints as an empty string and 1500 prints as
			// "1,500".
			trnfPss.Find("Sprite/Label").GetComponent<UILabel>().text = (CGameProxy.Instance.PassiveItemList[i].Price).ToString("###,###");
			
			if (CGameProxy.Instance.PassiveItemList[i].IsUse)
			{
				trnfPss.Find("Check").gameObject.SetActive(true);
				m_nPssItemGold += CGameProxy.Instance.PassiveItemList[i].Price;
			}
			else
			{
				trnfPss.Find("Check").gameObject.SetActive(false);
			}
		}
		
		// Item 4 adds time; its Value in seconds is shown as (+mm:ss), so 60 gives "(+01:00)".
		if (CGameProxy.Instance.PassiveItemList[4].IsUse)
		{
			trnfBg.Find("TimeAttack/ItemTm").GetComponent<UILabel>().text = "(+" + ((int)(CGameProxy.Instance.PassiveItemList[4].Value / 60f)).ToString("0#") + ":" + (CGameProxy.Instance.PassiveItemList[4].Value % 60f).ToString("0#") + ")";
		}
		else
		{
			trnfBg.Find("TimeAttack/ItemTm").GetComponent<UILabel>().text = "(00:00)";		
		}

		// 패시브 가격 총합
		trnfBg.Find("ItemPrice/Price").GetComponent<UILabel>().text = m_nPssItemGold.ToString("#,##0");
	}

	/// <summary>
	/// Toggles one passive item in the open popup and keeps m_nPssItemGold and the price label in
	/// step with the checks.
	/// </summary>
	public void TogglePassiveItem()
	{        
		Transform trnfPnl = m_trnfRoot.Find("PanelDgnInfo");
		if (m_bSpecialDgn)
		{
			trnfPnl = m_trnfRoot.Find("PanelSDgnInfo");
		}
		Transform trnfBg = trnfPnl.Find("Bg/Sprite");
		
		// The item index comes from the last character of the trigger name: "PassiveItem3" gives
		// index 2.
		int nItemIdx = int.Parse(UIEventTrigger.current.name.Substring(UIEventTrigger.current.name.Length - 1)) - 1;
		
		PlaySound(2);
		
		Transform trnfPss = trnfBg.Find("PassiveItem" + (nItemIdx + 1));
		
		if (CGameProxy.Instance.PassiveItemList[nItemIdx].IsUse)
		{
			CGameProxy.Instance.PassiveItemList[nItemIdx].IsUse = false;
			trnfPss.Find("Check").gameObject.SetActive(false);
			m_nPssItemGold -= CGameProxy.Instance.PassiveItemList[nItemIdx].Price;
			trnfBg.Find("ItemPrice/Price").GetComponent<UILabel>().text = m_nPssItemGold.ToString("#,##0");

			if (nItemIdx == 4)
			{
				trnfBg.Find("TimeAttack/ItemTm").GetComponent<UILabel>().text = "(00:00)";
			}
		}
		else
		{
			// Checking an item needs gold for the current total plus its price; with 1,000 gold
			// and 800 checked, a 300 item is refused with an alert.
			if (CGameProxy.Instance.CurrentGold < (m_nPssItemGold + CGameProxy.Instance.PassiveItemList[nItemIdx].Price))
			{
				Alert("ゴールドが不足しています。");
				return;
			}
				
			CGameProxy.Instance.PassiveItemList[nItemIdx].IsUse = true;
			trnfPss.Find("Check").gameObject.SetActive(true);
			m_nPssItemGold += CGameProxy.Instance.PassiveItemList[nItemIdx].Price;
			trnfBg.Find("ItemPrice/Price").GetComponent<UILabel>().text = m_nPssItemGold.ToString("#,##0");

			if (nItemIdx == 4)
			{
				// This label is fixed at one minute rather than read from the item's Value as
				// OpenDungeonPopup does.
				trnfBg.Find("TimeAttack/ItemTm").GetComponent<UILabel>().text = "(+01:00)";
			}
		}
		
		trnfBg.Find("ItemDes").GetComponent<UILabel>().text = CGameProxy.Instance.PassiveItemList[nItemIdx].Description;
	}
	
	/// <summary>
	/// Shows PanelAlert with only the OK button. It saves the scene code and sets 99, so the back
	/// key is ignored until CloseAlert restores the saved code.
	/// </summary>
	public void Alert(string sMsg)
	{
		Transform trnfPnl = m_trnfRoot.Find("PanelAlert");
		trnfPnl.gameObject.SetActive(true);
		
		Transform trnfPnlAlert = trnfPnl.Find("Bg/Sprite");
		trnfPnlAlert.Find("Button230").gameObject.SetActive(true);
		trnfPnlAlert.Find("ButtonNo").gameObject.SetActive(false);
		trnfPnlAlert.Find("ButtonYes").gameObject.SetActive(false);
		
		UILabel uiLabel = trnfPnl.Find("Bg/Sprite/Label").GetComponent<UILabel>();
		uiLabel.text = sMsg;
		
		m_nOldScene = m_nScene;
		m_nScene = 99;
	}
	
	public void CloseAlert()
	{
		Transform trnfPnl = m_trnfRoot.Find("PanelAlert");
		trnfPnl.gameObject.SetActive(false);
		
		m_nScene = m_nOldScene;
		
		if (m_trnfChar != null)
		{
			// Puts the map model back at z -100 in front of its button.
			m_trnfChar.localPosition = new Vector3(0f, 0f, -100f);
		}
	}

    /// <summary>
    /// The atlas name comes from the first three characters of the image name: "UICharacter" plus
    /// that prefix. The frame sprite is chosen by the attribute suffix.
    /// </summary>
    private void DisplayMonster(Transform tranfBoss, string sMonNm, int nEnchMax, string sAttr)
    {
        UISprite spBoss = tranfBoss.GetComponent<UISprite>();
        spBoss.atlas = m_bundleUIChar.Load("UICharacter" + sMonNm.Substring(0, 3), typeof(UIAtlas)) as UIAtlas;
        spBoss.spriteName = sMonNm;

        tranfBoss.parent.Find("Frame").GetComponent<UISprite>().spriteName = "team_slot_fram2_" + sAttr;
    }

	/// <summary>
	/// Finishes the dungeon popup: ruler row, mercenary list, then the open tweens. It unsubscribes
	/// first so a later reply for another popup does not land here too.
	/// </summary>
	public void GetRulerOfDungeonHandler(long lnRulerNo, string sNickname, float dTm, string sImg, int nExpr)
	{
		CGameProxy.Instance.RulerOfDungeonFinish -= new CGameProxy.RulerOfDungeonFinishDelegate(GetRulerOfDungeonHandler);
		m_lnRulerNo = lnRulerNo;

		Transform trnfPnl = m_trnfRoot.Find("PanelDgnInfo/Bg/Sprite");
		if (m_bSpecialDgn)
		{
			trnfPnl = m_trnfRoot.Find("PanelSDgnInfo/Bg/Sprite");
		}		
		Transform trnfRod = trnfPnl.Find("ROD");
		
		if (lnRulerNo > 0)
		{
			trnfRod.Find("Nickname").GetComponent<UILabel>().text = string.Format("Lv{0} ", CGameProxy.Instance.AccountLevelManager.GetLevel(nExpr)) + sNickname;
			// Time shown as mm:ss plus hundredths: 125.37 gives "02", "05" and "37" from the "N2"
			// text "0.37", shown as "02:05 37".
			trnfRod.Find("PlayTime").GetComponent<UILabel>().text = ((int)(dTm / 60)).ToString("0#") + ":" + ((int)dTm % 60).ToString("0#") + " " + (dTm - (int)dTm).ToString("N2").Split('.')[1];
			
			// The visit button is hidden when the ruler is the player.
			if (lnRulerNo == CGameProxy.Instance.AccountNo)
			{
				trnfRod.Find("Button").gameObject.SetActive(false);
			}
			else
			{
				trnfRod.Find("Button").gameObject.SetActive(true);
			}
		}
		else
		{
			trnfRod.Find("Nickname").GetComponent<UILabel>().text = "現在マスターはいません。";
			trnfRod.Find("PlayTime").GetComponent<UILabel>().text = "00:00 00";
			trnfRod.Find("Button").gameObject.SetActive(false);
		}
		
		// An empty image string shows the default image; otherwise the texture is loaded in the
		// background by LoadImage.
		if (sImg == string.Empty)
		{
			trnfRod.Find("Texture").gameObject.SetActive(false);
			trnfRod.Find("Image").gameObject.SetActive(true);
		}
		else
		{
			trnfRod.Find("Texture").gameObject.SetActive(true);
			trnfRod.Find("Image").gameObject.SetActive(false);
			
			UITexture uiTexture = trnfRod.Find("Texture").GetComponent<UITexture>();
			StartCoroutine(LoadImage(uiTexture, sImg));
		}
		
		Transform trnfPnlGrid = trnfPnl.Find("PanelMerc/Grid");
		UIGrid uiGrid = trnfPnlGrid.GetComponent<UIGrid>();
		
		// Mercenary 0 is preselected and drawn in SelHero, so the grid below starts at index 1;
		// with no mercenaries the index is -1 and NoHero is shown.
		if (CGameProxy.Instance.MercenaryList.Count > 0)
		{
			CGameProxy.Instance.SelectedMercenaryIndex = 0;
		
			Transform trnfSelHero = trnfPnl.Find("SelHero");
			trnfSelHero.gameObject.SetActive(true);
			DisplayHero(trnfSelHero.Find("Charc"), CGameProxy.Instance.MercenaryList[0], false);
			
			trnfPnl.Find("SelHero").gameObject.SetActive(true);
			trnfPnl.Find("NoHero").gameObject.SetActive(false);
		}
		else
		{
			CGameProxy.Instance.SelectedMercenaryIndex = -1;

			trnfPnl.Find("SelHero").gameObject.SetActive(false);
			
			trnfPnl.Find("NoHero").gameObject.SetActive(true);
		}

		int nGridChildCnt = trnfPnlGrid.childCount;
		int nGridCnt = 0;
		// Existing grid children are reused in order and the prefab is cloned only beyond them.
		// Names like "M:03" carry the list index that SelectMercenary parses back.
		for (int i = 1; i < CGameProxy.Instance.MercenaryList.Count; i++)
		{
			Transform trnfHero = null;
			if (nGridCnt < nGridChildCnt)
			{
				trnfHero = trnfPnlGrid.GetChild(nGridCnt++);
			}
			else
			{
		        trnfHero = Instantiate(m_trnfItemPrf, trnfPnlGrid.position, Quaternion.identity) as Transform;
				trnfHero.parent = trnfPnlGrid;
				trnfHero.localScale = new Vector3(0.66f, 0.66f, 0.66f);
			}
		
			trnfHero.name = "M:" + i.ToString("0#");
							
			Transform trnfChar = trnfHero.Find("Charc");
			DisplayHero(trnfChar, CGameProxy.Instance.MercenaryList[i], false);
		
			UIEventTrigger eventTrigger = trnfHero.GetComponent<UIEventTrigger>();
			EventDelegate.Remove(eventTrigger.onClick, SelectMercenary);
			EventDelegate.Add(eventTrigger.onClick, SelectMercenary);
		}
		
		// Spare children are destroyed from the end: with 4 children and 3 mercenaries, 2 are used
		// and k = 4 - 2 = 2 removes children 3 and 2. An empty list gives Max(-1, 0) = 0, so all 4
		// go.
		if (nGridChildCnt > (CGameProxy.Instance.MercenaryList.Count - 1))
		{
			for (int j = 0, k = nGridChildCnt - Mathf.Max(CGameProxy.Instance.MercenaryList.Count - 1, 0); j < k; j++)
			{
				Transform trnfHero = trnfPnlGrid.GetChild(nGridChildCnt - (j + 1));
				DestroyImmediate(trnfHero.gameObject);
			}
		}

		uiGrid.Reposition();
		
		Transform trnfPanel = m_trnfRoot.Find("PanelDgnInfo");
		if (m_bSpecialDgn)
		{
			trnfPanel = m_trnfRoot.Find("PanelSDgnInfo");
		}		

		// The panel is activated after its tweens are started forward, and the busy overlay from
		// the dungeon click is hidden here.
		TweenScale twScale = trnfPanel.GetComponent<TweenScale>();
		twScale.PlayForward();
		twScale.enabled = true;

		TweenAlpha twAlpha = trnfPanel.GetComponent<TweenAlpha>();
		twAlpha.PlayForward();
		twAlpha.enabled = true;
		
		trnfPanel.gameObject.SetActive(true);
		m_trnfIndc2.gameObject.SetActive(false);
	}

	/// <summary>
	/// Reads the list index after the colon of the clicked item name ("M:02" gives 2) and redraws
	/// the grid around it.
	/// </summary>
	public void SelectMercenary()
	{
		int nSelMerIdx = int.Parse(UIEventTrigger.current.name.Split(':')[1]);
		CGameProxy.Instance.SelectedMercenaryIndex = nSelMerIdx;

		UpdateMercenary();
	}
	
	/// <summary>
	/// Redraws the grid with every mercenary except the selected one, in list order, reusing
	/// children without creating any. It relies on the grid already holding Count - 1 children from
	/// GetRulerOfDungeonHandler. The SelHero slot is drawn from CGameProxy.SummonHeroVO.
	/// </summary>
	private void UpdateMercenary()
	{
		Transform trnfPnl = m_trnfRoot.Find("PanelDgnInfo/Bg/Sprite");
		if (m_bSpecialDgn)
		{
			trnfPnl = m_trnfRoot.Find("PanelSDgnInfo/Bg/Sprite");
		}		
		
		Transform trnfPanMerc = trnfPnl.Find("PanelMerc/Grid");
		UIGrid uiGrid = trnfPanMerc.GetComponent<UIGrid>();
		
		int nGridChildCnt = trnfPanMerc.childCount;
		int nGridCnt = 0;
		for (int i = 0; i < CGameProxy.Instance.MercenaryList.Count; i++)
		{
			if (i == CGameProxy.Instance.SelectedMercenaryIndex)
			{
				continue;
			}
			
			Transform trnfHero = null;
			trnfHero = trnfPanMerc.GetChild(nGridCnt++);
		
			trnfHero.name = "M:" + i.ToString("0#");
							
			Transform trnfChar = trnfHero.Find("Charc");
			DisplayHero(trnfChar, CGameProxy.Instance.MercenaryList[i], false);
		}
		
		Transform trnfSelHero = trnfPnl.Find("SelHero");
		trnfSelHero.gameObject.SetActive(true);
		DisplayHero(trnfSelHero.Find("Charc"), CGameProxy.Instance.SummonHeroVO, false);
	}

	private IEnumerator LoadImage(UITexture uiTexure, string sUrl)
	{
		// The cache file name is the part of the URL after the last '/', stored in the temporary
		// cache folder.
		string[] sArrImg = sUrl.Split('/');
        WWW bmp = new WWW("file://" + Application.temporaryCachePath + @"/" + sArrImg[sArrImg.Length - 1]);
        
        yield return bmp;

		// When the cached copy fails to load it is downloaded from the URL; a failed download ends
		// the coroutine and leaves the texture as it was.
		if( bmp.error != null )
		{
             bmp = new WWW(sUrl);
             
             yield return bmp;
             
             if (bmp.error != null)
             {
                 yield break;
             }
             
             // A successful download is written to the cache so the next request for the same name
             // is read from disk.
             System.IO.File.WriteAllBytes(Application.temporaryCachePath + @"/" + sArrImg[sArrImg.Length - 1], bmp.bytes);
		}
		
		uiTexure.mainTexture = bmp.texture;
    }
		
	/// <summary>
	/// Sends a fresh ruler request so the markers on the map are updated; m_bRuler is false by now,
	/// so the reply does not move the map again. The panel is turned off 0.5 s after its reverse
	/// tweens start.
	/// </summary>
	public void CloseDungeonPopup()
	{
		GetRulerInfo();
		m_nPssItemGold = 0;
		
		m_nScene = 0;
		
		Transform trnfPnl = m_trnfRoot.Find("PanelDgnInfo");
		if (m_bSpecialDgn)
		{
			trnfPnl = m_trnfRoot.Find("PanelSDgnInfo");
		}		

		TweenScale twScale = trnfPnl.GetComponent<TweenScale>();
		twScale.PlayReverse();
		twScale.enabled = true;
		
		TweenAlpha twAlpha = trnfPnl.GetComponent<TweenAlpha>();
		twAlpha.PlayReverse();
		twAlpha.enabled = true;
				
		StartCoroutine("StartClosePanel", trnfPnl);
	}
	
    IEnumerator StartClosePanel(Transform trnfPnl)
    {
    	yield return new WaitForSeconds(0.5f);
		trnfPnl.gameObject.SetActive(false);
    }		

	/// <summary>
	/// Removes the same GoDungeon/CloseWingConfirm pair that EnterDungeon added through
	/// OpenConfirm, so EventDelegate.Remove finds and removes it.
	/// </summary>
	public void CloseWingConfirm()
	{
		CloseConfirm(GoDungeon, CloseWingConfirm);
	}

	/// <summary>
	/// Pairs with the GoPost confirm opened by EnterDungeon when no wings have been received.
	/// </summary>
	public void CloseWingConfirm2()
	{
		CloseConfirm(GoPost, CloseWingConfirm2);
	}
	
	/// <summary>
	/// Checks everything needed before entry, then plays the wing effect and starts StartGoDungeon.
	/// Any failed check shows an alert or confirm and returns without entering.
	/// </summary>
	public void EnterDungeon()
	{
		if (m_bEvtOpen)
		{
			bool bPass = false;
			
			CAreaVO areaVO = CGameProxy.Instance.AreaAllList[m_nSelAreaIdx];
			
			// Event entry needs at least 1800 seconds (30 minutes) of event time left.
			if (areaVO.EventDungeonVO.GetTotalSeconds(CGameProxy.Instance.CurrentDateTime) < 1800)
			{
				Alert("挑戦可能時間が終了しています。");
				return;
			}
			
			if (CGameProxy.Instance.ClearAreaCode < areaVO.AreaCode && CGameProxy.Instance.ClearDungeonCode < 15)
			{
				Alert("前のエリアをクリアすると\n挑戦できます。");
				return;
			}
			
			// Type "C" events need the event's character somewhere in the team.
			if (areaVO.EventDungeonVO.EventType == "C")
			{
				for (int i = 0; i < CGameProxy.Instance.TeamList.Length; i++)
				{
					if (CGameProxy.Instance.TeamList[i].Character.CharacterNo == areaVO.EventDungeonVO.CharacterNo)
					{
						bPass = true;
						break;
					}
				}


				if (!bPass)
				{
					Alert("挑戦条件を確認してください。");
					return;
				}
			}			
		}
		
		if (!m_bSpecialDgn)
		{
			// A normal dungeon needs at least 1 wing and a special one at least 2. Without them
			// the confirm offers diamonds when IsReceivedWings is set, or the post screen
			// otherwise, with scene code 99.
			if (CGameProxy.Instance.CurrentWing <= 0)
			{
				if (CGameProxy.Instance.accountVO.IsReceivedWings)
				{
					OpenConfirm("ウィングが不足しているため\nダンジョンに挑戦できません。\n\nダイヤ1個を消費して挑戦しますか？", 99, GoDungeon, CloseWingConfirm);
				}
				else
				{
					OpenConfirm("ウィングが不足しているため\nダンジョンに挑戦できません。\n\nポストに移動しますか？", 99, GoPost, CloseWingConfirm2);
				}
				
				return;
			}			
		}
		else if (m_bSpecialDgn)
		{
			if (CGameProxy.Instance.CurrentWing <= 1)
			{
				if (CGameProxy.Instance.accountVO.IsReceivedWings)
				{
					OpenConfirm("ウィングが不足しているため\n挑戦することができません。\n\nダイヤ2個を消費して\n挑戦しますか？", 99, GoDungeon, CloseWingConfirm);
				}
				else
				{
					OpenConfirm("ウィングが不足しているため\nダンジョンに挑戦できません。\n\nポストに移動しますか？", 99, GoPost, CloseWingConfirm2);
				}
				
				return;
			}						
		}
		
		Transform trnfEff = m_trnfRoot.Find("PanelDgnInfo/Bg/Sprite/ButtonYes/WingEff");
		if (m_bSpecialDgn)
		{
			trnfEff = m_trnfRoot.Find("PanelSDgnInfo/Bg/Sprite/ButtonYes/WingEff");			
		}

		// The event panel's effect overrides the dungeon popup's, since an event entry may also
		// have m_bSpecialDgn set.
		if (m_bEvtOpen)
		{
			trnfEff = m_trnfRoot.Find("PanelEvtDgnInfo/Bg/Sprite/Button/WingEff");			
		}

		m_trnfIndc2.gameObject.SetActive(true);
		
		if (m_bSpecialDgn)
		{
			// Special dungeons show a cost of "-2" on the wing effect label.
			trnfEff.Find("Label").GetComponent<UILabel>().text = "-2";
		}

		TweenScale twScale = trnfEff.GetComponent<TweenScale>();
		twScale.ResetToBeginning();
		twScale.enabled = true;
		
		TweenAlpha twAlpha = trnfEff.GetComponent<TweenAlpha>();
		twAlpha.ResetToBeginning();
		twAlpha.enabled = true;

		trnfEff.gameObject.SetActive(true);
		
		StartCoroutine("StartGoDungeon");
	}
	
    /// <summary>
    /// Waits 0.5 s so the wing effect can play, hides the panel that was entering, then calls
    /// GoDungeon.
    /// </summary>
    IEnumerator StartGoDungeon()
    {
    	yield return new WaitForSeconds(0.5f);
    	
    	if (m_bEvtOpen)
    	{
			m_trnfRoot.Find("PanelEvtDgnInfo").gameObject.SetActive(false);
		}
		else if (m_bSpecialDgn)
    	{
			m_trnfRoot.Find("PanelSDgnInfo").gameObject.SetActive(false);
		}
		else
		{
			m_trnfRoot.Find("PanelDgnInfo").gameObject.SetActive(false);
		}
		
		GoDungeon();
    }
	
	/// <summary>
	/// Selects the area and dungeon from the proxy's current codes; negative codes fall back to
	/// area index 0 and dungeon 1. It then flags and requests ruler info so the reply builds the
	/// view.
	/// </summary>
	public void SetDungeonInfo(List<CAreaVO> areaList)
	{
		m_nSelAreaIdx = CGameProxy.Instance.CurrentAreaCode - 1;
		m_nDgnCd = CGameProxy.Instance.CurrentDungeonCode;
		
		if (CGameProxy.Instance.CurrentAreaCode < 0)
		{
			m_nSelAreaIdx = 0;
		}
		
		if (CGameProxy.Instance.CurrentDungeonCode < 0)
		{
			m_nDgnCd = 1;
		}

		m_bRuler = true;
		GetRulerInfo ();
	}
	
	void DungeonClose()
	{
	}
	
	void SpringPanel_Effect(Vector3 m_vMovePosition, float m_nMoveSpeed)
	{
	}
	
	/// <summary>
	/// Back-key handling per m_nScene; codes with no case, such as 99, 11 and 12, do nothing.
	/// </summary>
	public void PrevScene()
	{
		switch (m_nScene)
		{
			// Scene 99 is set before the async load so that a second back press during loading
			// does nothing.
			case 0:		m_nScene = 99; CGameProxy.Instance.ExeLoadLevelAsync("main"); break;
			case 1:		CloseDungeonPopup(); break;
			case 3:		CloseFreeBattle(); break;
			case 7:		CloseConfirmTeam(); break;
			case 8:		CloseKeyReward(); break;
            case 90:	CloseHelp(); break;
		}
	}
	
	/// <summary>
	/// The return scene is saved as "areamap" before loading, and scene 99 blocks the back key
	/// while the load runs.
	/// </summary>
	public void GoTeam()
	{
		m_nScene = 99;
		CGameProxy.Instance.PreviousSceneName = "areamap";
		CGameProxy.Instance.ExeLoadLevelAsync("team");
	}

	public void GoShop()
	{
		m_nScene = 99;
		CGameProxy.Instance.PreviousSceneName = "areamap";
		CGameProxy.Instance.ExeLoadLevelAsync("shop");
	}

	public void GoPost()
	{
		m_nScene = 99;
		CGameProxy.Instance.PreviousSceneName = "areamap";
		CGameProxy.Instance.ExeLoadLevelAsync("post");
	}
	
	/// <summary>
	/// Shows PanelConfirm with the given message.
	/// </summary>
	void Confirm(string sMsg)
	{
		Transform uiConfirm = m_trnfRoot.Find("PanelConfirm");
		if (uiConfirm != null)
		{
			uiConfirm.gameObject.SetActive(true);
		}
		
		UILabel uiLabel = uiConfirm.Find("Bg/Sprite/Label").GetComponent<UILabel>();
		uiLabel.text = sMsg;
	}
	
	/// <summary>
	/// Reached from StartGoDungeon or from the Yes button of the wing confirm. Entry is refused
	/// only when both wings and diamonds are below the cost (1 normal, 2 special).
	/// </summary>
	public void GoDungeon()
	{
		if (!m_bSpecialDgn)
		{
			if (CGameProxy.Instance.CurrentWing <= 0 && CGameProxy.Instance.Diamond <= 0)
			{
				Alert("ダイヤが不足しているため\n挑戦できません。");
				return;
			}			
		}
		else if (m_bSpecialDgn)
		{
			if (CGameProxy.Instance.CurrentWing <= 1 && CGameProxy.Instance.Diamond <= 1)
			{
				Alert("ダイヤが不足しているため\n挑戦できません。");
				return;
			}						
		}
		
		// Tears down the wing confirm and restores the saved scene code; scene 99 is set
		// afterwards so the restore cannot undo it.
		CloseWingConfirm();
		PlaySound(1);
		
		m_nScene = 99;
		
		CAreaVO areaVO = CGameProxy.Instance.AreaAllList[m_nSelAreaIdx];
		m_trnfIndc2.gameObject.SetActive(true);

		// Events request their stage list by event; other dungeons use the area code and dungeon
		// number, and the scene change follows that reply.
		if (m_bEvtOpen)
		{
			CGameProxy.Instance.GetDungeonStageListByEvent(areaVO.EventDungeonVO);
		}
		else
		{
			CGameProxy.Instance.GetDungeonStageList(m_nSelAreaIdx + 1, m_nDgnCd, true);
		}
	}
	
	/// <summary>
	/// Plays a one-shot clip only when the sound setting is "Y"; codes other than 1, 2 and 3 play
	/// nothing.
	/// </summary>
	private void PlaySound(int nSnd)
	{
		if (CGameProxy.Instance.SOUND == "Y")
		{
	        switch (nSnd)
	        {
	            case 1: audio.PlayOneShot(m_auEnterDg); break;
	            case 2: audio.PlayOneShot(m_auPss); break;
	            case 3: audio.PlayOneShot(m_auKeyRewd); break;
	        }
	    }
	}
	
	/// <summary>
	/// Hides PanelConfirm and clears the passive gold total.
	/// </summary>
	public void CloseConfirm()
	{
		m_trnfRoot.Find("PanelConfirm").gameObject.SetActive(false);
		m_nPssItemGold = 0;
	}
	
    public void GoRulerVisit()
    {
        m_nScene = 99;
        CGameProxy.Instance.VisitedUserId = m_lnRulerNo.ToString();
        CGameProxy.Instance.PreviousSceneName = "areamap";
        CGameProxy.Instance.ExeLoadLevelAsync("visit");
    }
	
	/// <summary>
	/// Used as a tween finish callback: it hides the tweened object, rewinds the tween for next
	/// time and ends the notice, so ordinary chat lines show again.
	/// </summary>
	public void ResetTweener()
	{
		UITweener.current.gameObject.SetActive(false);
		UITweener.current.ResetToBeginning();
		UITweener.current.enabled = true;
		m_bNowNotice = false;
	}
	
	void UpdatePvpHeroList()
	{
	}

    public void GoVisit()
    {
        m_nScene = 99;
        // The visited account is the third colon-separated field of the button's parent name:
        // "A:B:123" gives "123".
        CGameProxy.Instance.VisitedUserId = UIButton.current.transform.parent.name.Split(new char[] {':'})[2];
        CGameProxy.Instance.PreviousSceneName = "areamap";
        CGameProxy.Instance.ExeLoadLevelAsync("visit");
    }
    
    public void GoVisit2()
    {
        m_nScene = 99;
        // The second field of the parent name is the row index into m_rankList: "EvtRankItem:03"
        // gives row 3.
        int nRnk = int.Parse(UIButton.current.transform.parent.name.Split(new char[] {':'})[1]);
        CGameProxy.Instance.VisitedUserId = m_rankList[nRnk].AccountNo.ToString();
        CGameProxy.Instance.PreviousSceneName = "areamap";
        CGameProxy.Instance.ExeLoadLevelAsync("visit");
    }

    /// <summary>
    /// Linear search by hero number; returns -1 when no hero matches.
    /// </summary>
    private int GetHeroIndex(int nHeroNo)
    {
        for (int i = 0; i < m_heroList.Count; i++)
        {
            if (m_heroList[i].HeroNo == nHeroNo)
            {
                return i;
            }
        }
        
        return -1;
    }

    /// <summary>
    /// Draws a character card from a CCharacterVO: the frame comes from the attribute, the portrait
    /// sits one depth above the parent, and stars S1 to S7 sit just above the frame. maxEnchant
    /// decides how many stars are visible.
    /// </summary>
    public void DisplayCharacter(Transform trnfCharc, CCharacterVO charVO)
    {
        int nBaseDepth = trnfCharc.parent.GetComponent<UISprite>().depth;

        trnfCharc.parent.Find("Frame").GetComponent<UISprite>().spriteName = "team_slot_fram_" + charVO.attributeType;

        UISprite uiSpCharc = trnfCharc.transform.GetComponent<UISprite>();
        uiSpCharc.atlas = CGameProxy.Instance.GetAssetBundle("UICharacters.unity3d").Load("UICharacter" + charVO.imageName.Substring(0, 3), typeof(UIAtlas)) as UIAtlas;
        uiSpCharc.spriteName = charVO.imageName;
        uiSpCharc.depth = nBaseDepth + 1;

        int nMinEnchDepth = trnfCharc.parent.Find("Frame").GetComponent<UISprite>().depth;
        for (int j = 0; j < 7; j++)
        {
            Transform trnfEnch = trnfCharc.Find("S" + (j + 1));
            trnfEnch.GetComponent<UISprite>().depth = nMinEnchDepth + (j + 1);

            if (j < charVO.maxEnchant)
            {
                trnfEnch.gameObject.SetActive(true);
            }
            else
            {
                trnfEnch.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Draws a hero card with depths relative to the parent: portrait +1, level +2, PvP tag +3,
    /// frame +19 and stars +20 to +26, so stars draw over the frame. With bStt set, heroes in any
    /// PvP deck get the tag.
    /// </summary>
    public void DisplayHero(Transform trnfCharc, CHeroVO heroVO, bool bStt)
    {
        int nBaseDepth = trnfCharc.parent.GetComponent<UISprite>().depth;
        
        trnfCharc.parent.Find("Frame").GetComponent<UISprite>().spriteName = "team_slot_fram_" + heroVO.AttributeType;
        
        UISprite uiSpCharc = trnfCharc.GetComponent<UISprite>();
        uiSpCharc.atlas = m_bundleUIChar.Load("UICharacter" + heroVO.ImageName.Substring(0, 3), typeof(UIAtlas)) as UIAtlas;
        uiSpCharc.spriteName = heroVO.ImageName;
        uiSpCharc.depth = nBaseDepth + 1;
        
        trnfCharc.Find("New").gameObject.SetActive((heroVO.IsNew));
        
        trnfCharc.Find("Lv").gameObject.SetActive(true);
        UILabel uiLb = trnfCharc.Find("Lv").GetComponent<UILabel>();
        uiLb.text = "Lv" + heroVO.Level;
        uiLb.depth = nBaseDepth + 2;
        
        Transform trnfNum1 = trnfCharc.Find("Num1");
        trnfNum1.gameObject.SetActive(false);
        
        if (bStt)
        {
	        if (IsPvpDeck(heroVO.HeroNo))
	        {
	        	trnfNum1.gameObject.SetActive(true);
	        	trnfNum1.GetComponent<UISprite>().spriteName = "team_pvp";
	        	trnfNum1.GetComponent<UISprite>().depth = nBaseDepth + 3;
			}
		}
        
        // Stars up to MaxEnchant are shown, filled below Enchant: MaxEnchant 5 and Enchant 3 gives
        // 3 filled, 2 empty and 2 hidden.
        for (int i = 0; i < 7; i++)
        {
            Transform trnfEnch = trnfCharc.Find("S" + (i + 1));
            
            if (i < heroVO.MaxEnchant)
            {
                trnfEnch.gameObject.SetActive(true);
                
                UISprite uiSprite = trnfEnch.GetComponent<UISprite>();
                uiSprite.depth = nBaseDepth + (20 + i);

                if (i < heroVO.Enchant)
                {
                    uiSprite.spriteName = "ico_star";
                }
                else
                {
                    uiSprite.spriteName = "ico_star_bg";
                }
            }
            else
            {
                trnfEnch.gameObject.SetActive(false);
            }
        }

        trnfCharc.parent.Find("Frame").GetComponent<UISprite>().depth = nBaseDepth + 19;
    }
    
    /// <summary>
    /// Searches every slot of every PvP deck, skipping empty ones, and stops both loops at the
    /// first match.
    /// </summary>
    public bool IsPvpDeck(int nHeroNo)
    {
        bool bPvp = false;
        
        for (int i = 0; i < CGameProxy.Instance.PvpDeckList.Length; i++)
        {
	        for (int j = 0; j < CGameProxy.Instance.PvpDeckList[i].Length; j++)
	        {
	        	if (CGameProxy.Instance.PvpDeckList[i][j]  != null && CGameProxy.Instance.PvpDeckList[i][j].HeroNo == nHeroNo)
	        	{
					bPvp = true;
					break;
				}
			}
			
			if (bPvp)
			{
				break;
			}
		}
        
        return bPvp;
	}
	
	/// <summary>
	/// The help type comes from the second colon-separated field of the button name; only "Dgn"
	/// sets values (one page, dungeon set). Otherwise the pager keeps its last values. The scene is
	/// saved and set to 90 so back closes help.
	/// </summary>
	public void OpenHelp()
	{
		Transform trnfPnl = m_trnfRoot.Find("PanelHelp");

		switch (UIButton.current.name.Split(new char[] {':'})[1])
		{
            case "Dgn":	m_nMaxPg = 1; m_nCurPg = 1; m_nHelpDv = 1; break;
		}

		if (m_nCurPg == m_nMaxPg)
		{
			trnfPnl.Find("Bg/ButtonLeft").gameObject.SetActive(false);
			trnfPnl.Find("Bg/ButtonRight").gameObject.SetActive(false);
		}
		else
		{
			trnfPnl.Find("Bg/ButtonLeft").gameObject.SetActive(false);
			trnfPnl.Find("Bg/ButtonRight").gameObject.SetActive(true);
		}
		
		ProcessHelp();
		
		m_nOldScene = m_nScene;
		m_nScene = 90;
		
		trnfPnl.gameObject.SetActive(true);
	}
	
	/// <summary>
	/// Writes "current/max" and loads the page images for the selected help set; the dungeon set
	/// has a background but no text sprite.
	/// </summary>
	private void ProcessHelp()
	{
		Transform trnfPnl = m_trnfRoot.Find("PanelHelp");

		trnfPnl.Find("Bg/Sprite/Label").GetComponent<UILabel>().text = m_nCurPg + "/" + m_nMaxPg;

		if (m_nHelpDv == 0)
		{
			switch (m_nCurPg)
			{
				case 1:
					ChangeHelpBackgroundImage("UIHelpPvp", "h_pvp_bg1");
					break;
			}
			
			ChangeHelpForegroundText("UIHelpPvp", "h_pvp_txt" + m_nCurPg);
		}
		else if (m_nHelpDv == 1)
		{
			switch (m_nCurPg)
			{
				case 1:
					ChangeHelpBackgroundImage("UIHelp02", "h_dgn_bg1");
					break;
			}
		}
		else if (m_nHelpDv == 2)
		{
			switch (m_nCurPg)
			{
				case 1:
					ChangeHelpBackgroundImage("UIHelpField", "h_field_bg1");
					break;
			}
			
			ChangeHelpForegroundText("UIHelpField", "h_field_txt" + m_nCurPg);
		}
	}
	
	private void ChangeHelpBackgroundImage(string sAtlasNm, string sSprtNm)
	{
		Transform trnfPnl = m_trnfRoot.Find("PanelHelp");

		UISprite uiSprite = trnfPnl.Find("Bg/Scn").GetComponent<UISprite>();
		uiSprite.atlas = m_bundleTuto.Load(sAtlasNm, typeof(UIAtlas)) as UIAtlas;
		uiSprite.spriteName = sSprtNm;
	}

	private void ChangeHelpForegroundText(string sAtlasNm, string sSprtNm)
	{
		Transform trnfPnl = m_trnfRoot.Find("PanelHelp");

		UISprite uiSprite = trnfPnl.Find("Bg/Scn/Des").GetComponent<UISprite>();
		uiSprite.atlas = m_bundleTuto.Load(sAtlasNm, typeof(UIAtlas)) as UIAtlas;
		uiSprite.spriteName = sSprtNm;
	}
	
	/// <summary>
	/// Steps back one page, not below 1, and shows each arrow only when a page exists in that
	/// direction.
	/// </summary>
	public void GoHelpPrev()
	{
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
		
		ProcessHelp();
	}
	
	/// <summary>
	/// Steps forward one page, not past m_nMaxPg, with the same arrow rules as GoHelpPrev.
	/// </summary>
	public void GoHelpNext()
	{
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

		ProcessHelp();
	}
	
	public void CloseHelp()
	{
		Transform trnfPnl = m_trnfRoot.Find("PanelHelp");
		trnfPnl.gameObject.SetActive(false);

		// Restores the scene code OpenHelp saved.
		m_nScene = m_nOldScene;
	}
	
	private void OpenGuide()
	{
		Transform trnfTuto = m_trnfRoot.Find("PanelTutorial");
		trnfTuto.gameObject.SetActive(true);

		ProcessTutorial();
	}

	void UpdGuideFinishHandler()
	{
	}
	
	#region "Tutorial"
	/// <summary>
	/// Each call pre-increments the proxy's GuideDungeon and runs that step: 5 and 6 show messages,
	/// 7 points at the first dungeon, 8 opens its popup and points at the enter button, 9 enters.
	/// GoNextStep calls it again after each message. Scene 99 keeps the back key blocked during the
	/// guide.
	/// </summary>
	private void ProcessTutorial()
	{
		m_nOldScene = m_nScene;
		m_nScene = 99;
		
		switch (++CGameProxy.Instance.GuideDungeon)
		{
			case 5:
				DisplayMessage("[6A3409]FASでは複数のエリアと複数の[E50000]ダンジョン[-]で構成されているよ。");
				break;

			case 6:
				DisplayMessage("[6A3409]それじゃあ最初のダンジョンに挑戦してみよっか？");				
				break;
				
			case 7:
				DisplayTopMessage("最初のダンジョンを選択してください。", true);

				// The pointer is placed below dungeon 1's offset for area 1.
				TurnOnButton(true, -0.082f, -0.36f);
				
				break;

			case 8:
				TurnOnButton(false, -0.082f, -0.36f);
						
				SelectDungeonInGuide();

				DisplayTopMessage("挑戦するボタンをタッチしてみよう。", true);

				// The guide progress is reported to the server when the popup opens; the pointer
				// appears 0.5 s later so the popup can open first.
				CGameProxy.Instance.UpdGuide(2);
				StartCoroutine(TurnOnButton2(true, 0.18f, -0.39f, 0.5f));
				break;
			
			case 9:
				EnterDungeon();
				m_trnfRoot.Find("PanelTutorial").gameObject.SetActive(false);
				break;				
		}
	}
	
	private IEnumerator StartDisplayMessage(float fSec, string sMsg)
	{
		yield return new WaitForSeconds(fSec);

		DisplayMessage(sMsg);
	}	
	
	/// <summary>
	/// The tutorial's next button appears 2 s after the message, giving time to read it.
	/// </summary>
	private IEnumerator StartShowButton()
	{
		yield return new WaitForSeconds(2f);
		
		m_trnfRoot.Find("PanelTutoGirl/Text/Button").gameObject.SetActive(true);
	}	
	
	/// <summary>
	/// Slides the top banner in from x = 5000 to 0 at height 600, or back out when bForward is
	/// false.
	/// </summary>
	public void DisplayTopMessage(string sStr, bool bForward)
	{
		Transform uiPnl = m_trnfRoot.Find("PanelTutorial");

		UILabel uiLabel = uiPnl.Find("TopText/Label").GetComponent<UILabel>();
		uiLabel.text = sStr;

		TweenPosition twPos = uiPnl.Find("TopText").GetComponent<TweenPosition>();
		twPos.from = new Vector3(5000f, 600f, 0f);
		twPos.to = new Vector3(0f, 600f, 0f);
		
		if (bForward)
		{
			twPos.PlayForward();
		}
		else
		{
			twPos.PlayReverse();
		}
	
		twPos.enabled = true;
	}
	
	/// <summary>
	/// Shows the tutorial message with its next button hidden; StartShowButton brings the button
	/// back.
	/// </summary>
	public void DisplayMessage(string sStr)
	{
		Transform uiPnl = m_trnfRoot.Find("PanelTutoGirl");
		
		UILabel uiLabel = uiPnl.Find("Text/Label").GetComponent<UILabel>();
		uiLabel.text = sStr;
		
		uiPnl.Find("Text/Button").gameObject.SetActive(false);
		uiPnl.gameObject.SetActive(true);
		
		StartCoroutine("StartShowButton");
	}
	
    /// <summary>
    /// Same as TurnOnButton but after a delay, so the pointer can target a panel that is still
    /// opening.
    /// </summary>
    IEnumerator TurnOnButton2(bool bOn, float xOffset, float yOffset, float fSec)
    {
    	yield return new WaitForSeconds(fSec);
    	
        Transform trnfPnl = m_trnfRoot.Find("PanelTutorial");
        
        Transform trnfBtn = trnfPnl.Find("Button");
        trnfBtn.GetComponent<UIAnchor>().relativeOffset = new Vector2(xOffset, yOffset);
        trnfBtn.gameObject.SetActive(bOn);

        if (bOn)
        {
	        TweenScale twScale = trnfBtn.Find("Background").GetComponent<TweenScale>();
	        twScale.ResetToBeginning();
	        twScale.enabled = true;

	        TweenRotation twRotat = trnfBtn.Find("Background").GetComponent<TweenRotation>();
	        twRotat.ResetToBeginning();
	        twRotat.enabled = true;
	
	        TweenAlpha twAlpha = trnfBtn.Find("Background").GetComponent<TweenAlpha>();
	        twAlpha.ResetToBeginning();
	        twAlpha.enabled = true;
	    }
    }
    
    /// <summary>
    /// Moves the tutorial pointer to the given anchor offset and, when turning it on, restarts its
    /// scale, rotation and fade tweens.
    /// </summary>
    private void TurnOnButton(bool bOn, float xOffset, float yOffset)
	{
        Transform trnfPnl = m_trnfRoot.Find("PanelTutorial");
        
        Transform trnfBtn = trnfPnl.Find("Button");
        trnfBtn.GetComponent<UIAnchor>().relativeOffset = new Vector2(xOffset, yOffset);
        trnfBtn.gameObject.SetActive(bOn);

        if (bOn)
        {
	        TweenScale twScale = trnfBtn.Find("Background").GetComponent<TweenScale>();
	        twScale.ResetToBeginning();
	        twScale.enabled = true;

	        TweenRotation twRotat = trnfBtn.Find("Background").GetComponent<TweenRotation>();
	        twRotat.ResetToBeginning();
	        twRotat.enabled = true;
	
	        TweenAlpha twAlpha = trnfBtn.Find("Background").GetComponent<TweenAlpha>();
	        twAlpha.ResetToBeginning();
	        twAlpha.enabled = true;
	    }
	}
    
    /// <summary>
    /// Hides and clears the message panel before running the next tutorial step.
    /// </summary>
    public void GoNextStep()
    {
    	Transform uiPnl = m_trnfRoot.Find("PanelTutoGirl");
		uiPnl.gameObject.SetActive(false);

		UILabel uiLabel = uiPnl.Find("Text/Label").GetComponent<UILabel>();
		uiLabel.text = string.Empty;

    	ProcessTutorial();
    }
	#endregion
	
	#region "Free Battle"
	/// <summary>
	/// Needs every team slot filled, then sets scene 3 and requests free-battle info for the
	/// selected area; GetFreeBattleInfoFinishHandler opens the panel.
	/// </summary>
	public void OpenFreeBattle()
	{
		bool bEmp = false;
        for (int i = 0; i < CGameProxy.Instance.TeamList.Length; i++)
        {
        	if (CGameProxy.Instance.TeamList[i]  == null)
        	{
				bEmp = true;
				break;
			}
        }

		if (bEmp)
		{
			ConfirmTeam();
			return;
		}

		m_nScene = 3;

		m_trnfIndc2.gameObject.SetActive(true);
		CGameProxy.Instance.GetFreeBattleInfo(m_nSelAreaIdx + 1);
	}

	private void GetFreeBattleInfoFinishHandler(int nDiflty)
	{
		Transform trnfPnl = m_trnfRoot.Find("PanelField");
		
		// 미션
		Transform trnfBg = trnfPnl.Find("Bg/MainSprite");
		
		// 위치
		Transform trnfSub1 = trnfBg.Find("SubBG1");
		trnfSub1.Find("LocationSprite/LocationLabel").GetComponent<UILabel>().text = CGameProxy.Instance.SceneVO.Name;
		// Difficulty icon from SceneNo % 3, with 0 mapped to 3: scene 6 gives icon 3, scene 7
		// gives icon 1.
		int nDfclt = CGameProxy.Instance.SceneVO.SceneNo % 3;
		if (nDfclt == 0)
		{
			nDfclt = 3; 
		}
		trnfSub1.Find("LocationSprite/LevelIconSprite").GetComponent<UISprite>().spriteName = "free_difficulty_" + nDfclt;

		// As in the dungeon popup, passive selections that cost more than current gold are all
		// cleared.
		int nAddTotal = 0;
		for (int i = 0; i < CGameProxy.Instance.FreePassiveItemList.Count; i++)
		{ 
			if (CGameProxy.Instance.FreePassiveItemList[i].IsUse)
			{
				nAddTotal += CGameProxy.Instance.FreePassiveItemList[i].Price;
			}
		}
		
		if (CGameProxy.Instance.CurrentGold < nAddTotal)
		{
			for (int i = 0; i < CGameProxy.Instance.FreePassiveItemList.Count; i++)
			{ 
				CGameProxy.Instance.FreePassiveItemList[i].IsUse = false;
			}
		}
		
		// 패시브 아이템
		Transform trnfPss = trnfSub1.Find("PassiveItemSprite");
		
        // 패시브 아이템 표시
		m_nPssItemGold = 0;
        for (int i = 0; i < CGameProxy.Instance.FreePassiveItemList.Count; i++)
        {
            Transform trnfItemSprite = trnfPss.Find("Passive" + (i + 1));

            trnfItemSprite.Find("GoldSprite/Label").GetComponent<UILabel>().text = (CGameProxy.Instance.FreePassiveItemList[i].Price).ToString("###,###");
            
            if (CGameProxy.Instance.FreePassiveItemList[i].IsUse)
            {
                trnfItemSprite.Find("Check").gameObject.SetActive(true);
                m_nPssItemGold += CGameProxy.Instance.FreePassiveItemList[i].Price;
            }
            else
            {
                trnfItemSprite.Find("Check").gameObject.SetActive(false);
            }
        }

        // 팀
        Transform trnfSub2 = trnfBg.Find("SubBG2");
        Transform trnfPnlGrid = trnfSub2.Find("PanelMerc/Grid");
		UIGrid uiGrid = trnfPnlGrid.GetComponent<UIGrid>();
		
		int nGridChildCnt = trnfPnlGrid.childCount;
		// Unlike the dungeon popup, every mercenary including index 0 goes into this grid; extra
		// children are cloned from the prefab and spare ones are destroyed from the end.
		for (int i = 0; i < CGameProxy.Instance.MercenaryList.Count; i++)
		{
			Transform trnfHero = null;
			if (i < nGridChildCnt)
			{
				trnfHero = trnfPnlGrid.GetChild(i);
			}
			else
			{
		        trnfHero = Instantiate(m_trnfItemPrf, trnfPnlGrid.position, Quaternion.identity) as Transform;
				trnfHero.parent = trnfPnlGrid;
				trnfHero.localScale = new Vector3(0.66f, 0.66f, 0.66f);
			}
		
			trnfHero.name = "M:" + i.ToString("0#");
							
			Transform trnfChar = trnfHero.Find("Charc");
			DisplayHero(trnfChar, CGameProxy.Instance.MercenaryList[i]);
		}

		if (nGridChildCnt > CGameProxy.Instance.MercenaryList.Count)
		{
			for (int i = 0, j = nGridChildCnt - CGameProxy.Instance.MercenaryList.Count; i < j; i++)
			{
				Transform trnfHero = trnfPnlGrid.GetChild(nGridChildCnt - (i + 1));
				DestroyImmediate(trnfHero.gameObject);
			}
		}

		uiGrid.Reposition();
        
		if (CGameProxy.Instance.MercenaryList.Count > 0)
		{
			CGameProxy.Instance.SelectedMercenaryIndex = 0;
			trnfSub2.Find("NoHero").gameObject.SetActive(false);
		}
		else
		{
			trnfSub2.Find("NoHero").gameObject.SetActive(true);
		}
		
		// 입장권
		Transform trnfSub3 = trnfBg.Find("SubBG3");
        // Key counts are read from items 10101, 10102 and 10103; a missing item counts as 0.
        int nKeyCnt1 = 0;
        CItemVO keyVO1 = CGameProxy.Instance.GetItemVO(10101);
        if (keyVO1 != null)
        {
			nKeyCnt1 = keyVO1.Count;
		}
		trnfSub3.Find("Key/GoldSprite/CntLabel").GetComponent<UILabel>().text = nKeyCnt1.ToString("#,##0");

        int nKeyCnt2 = 0;
        CItemVO keyVO2 = CGameProxy.Instance.GetItemVO(10102);
        if (keyVO2 != null)
        {
			nKeyCnt2 = keyVO2.Count;
		}
		trnfSub3.Find("Key/SilverSprite/CntLabel").GetComponent<UILabel>().text = nKeyCnt2.ToString("#,##0");

        int nKeyCnt3 = 0;
        CItemVO keyVO3 = CGameProxy.Instance.GetItemVO(10103);
        if (keyVO3 != null)
        {
			nKeyCnt3 = keyVO3.Count;
		}
		trnfSub3.Find("Key/BronzeSprite/CntLabel").GetComponent<UILabel>().text = nKeyCnt3.ToString("#,##0");
		
		// 입장하기
		Transform trnfShBtn = trnfBg.Find("Button/OkButton/Sprite");
		trnfShBtn.GetComponent<UISprite>().spriteName = "free_ticket" + (m_nSelAreaIdx + 1);
		int nTic = 0;
        // The ticket item code is 10200 plus the area code, so area 2 reads item 10202; its count
        // is shown out of 10.
        CItemVO ticVO = CGameProxy.Instance.GetItemVO(10200 + (m_nSelAreaIdx + 1));
        if (ticVO != null)
        {
			nTic = ticVO.Count;
		}
		trnfShBtn.Find("Label").GetComponent<UILabel>().text = (nTic) + "/10";
		
		// 난이도
		Transform trnfSub4 = trnfBg.Find("SubBG4");
		
		// The panel is activated before the difficulty toggle is set and the open tweens play.
		trnfPnl.gameObject.SetActive(true);

		trnfSub4.Find("Toggle" + nDiflty).GetComponent<UIToggle>().value = true;

		TweenScale twScale = trnfPnl.GetComponent<TweenScale>();
		twScale.PlayForward();
		twScale.enabled = true;

		TweenAlpha twAlpha = trnfPnl.GetComponent<TweenAlpha>(); 
		twAlpha.PlayForward();
		twAlpha.enabled = true;
		
		m_trnfIndc2.gameObject.SetActive(false);
    }

	/// <summary>
	/// Sets scene 0, reverses the open tweens and turns the panel off 0.5 s later through
	/// StartClosePanel.
	/// </summary>
	public void CloseFreeBattle()
	{
		m_nScene = 0;
		
		Transform trnfPnl = m_trnfRoot.Find("PanelField");

		TweenScale twScale = trnfPnl.GetComponent<TweenScale>();
		twScale.PlayReverse();
		twScale.enabled = true;
		
		TweenAlpha twAlpha = trnfPnl.GetComponent<TweenAlpha>();
		twAlpha.PlayReverse();
		twAlpha.enabled = true;
				
		StartCoroutine("StartClosePanel", trnfPnl);
	}

    /// <summary>
    /// Same layout as the three-argument DisplayHero without the PvP tag.
    /// </summary>
    public void DisplayHero(Transform trnfCharc, CHeroVO heroVO)
    {
        int nBaseDepth = trnfCharc.parent.GetComponent<UISprite>().depth;
        
        trnfCharc.parent.Find("Frame").GetComponent<UISprite>().spriteName = "team_slot_fram_" + heroVO.AttributeType;
        
        UISprite uiSpCharc = trnfCharc.GetComponent<UISprite>();
        uiSpCharc.atlas = m_bundleUIChar.Load("UICharacter" + heroVO.ImageName.Substring(0, 3), typeof(UIAtlas)) as UIAtlas;
        uiSpCharc.spriteName = heroVO.ImageName;
        uiSpCharc.depth = nBaseDepth + 1;
        
        trnfCharc.Find("New").gameObject.SetActive((heroVO.IsNew));
        
        trnfCharc.Find("Lv").gameObject.SetActive(true);
        UILabel uiLb = trnfCharc.Find("Lv").GetComponent<UILabel>();
        uiLb.text = "Lv" + heroVO.Level;
        uiLb.depth = nBaseDepth + 2;
        
        Transform trnfNum1 = trnfCharc.Find("Num1");
        trnfNum1.gameObject.SetActive(false);
        
        for (int i = 0; i < 7; i++)
        {
            Transform trnfEnch = trnfCharc.Find("S" + (i + 1));
            
            if (i < heroVO.MaxEnchant)
            {
                trnfEnch.gameObject.SetActive(true);
                
                UISprite uiSprite = trnfEnch.GetComponent<UISprite>();
                uiSprite.depth = nBaseDepth + (20 + i);

                if (i < heroVO.Enchant)
                {
                    uiSprite.spriteName = "ico_star";
                }
                else
                {
                    uiSprite.spriteName = "ico_star_bg";
                }
            }
            else
            {
                trnfEnch.gameObject.SetActive(false);
            }
        }

        trnfCharc.parent.Find("Frame").GetComponent<UISprite>().depth = nBaseDepth + 19;
    }
  #endregion    
    
    #region "Key Reward"    
	/// <summary>
	/// Reads the key item code from the second field of the button name and disables the button.
	/// With no keys it alerts and returns; otherwise it sets scene 8, hides the box buttons and
	/// sends the request.
	/// </summary>
	public void SelectKeyReward()
	{
		m_nSelKeyItemCd = int.Parse(UIButton.current.name.Split(new char[] {':'})[1]);
		
		m_uiSelBtn = UIButton.current;
		m_uiSelBtn.isEnabled = false;

		CItemVO itemVO = CGameProxy.Instance.GetItemVO(m_nSelKeyItemCd);
		if (null == itemVO || 0 == itemVO.Count)
		{
			Alert ("トレジャーキーが不足しています。");
			return;
		}
		
		m_nScene = 8;
		m_trnfRoot.Find("PanelBoxReward/Bg/ReButton").gameObject.SetActive(false);
		m_trnfRoot.Find("PanelBoxReward/Bg/CloseButton").gameObject.SetActive(false);
		CGameProxy.Instance.SelectKeyReward(m_nSelKeyItemCd);
	}	

	/// <summary>
	/// Opens another box with the key chosen last; the button stays as SelectKeyReward left it.
	/// </summary>
	public void ReSelectKeyReward()
	{
		CItemVO itemVO = CGameProxy.Instance.GetItemVO(m_nSelKeyItemCd);
		if (null == itemVO || 0 == itemVO.Count)
		{
			Alert ("トレジャーキーが不足しています。");
			return;
		}

		m_trnfRoot.Find("PanelBoxReward/Bg/ReButton").gameObject.SetActive(false);
		m_trnfRoot.Find("PanelBoxReward/Bg/CloseButton").gameObject.SetActive(false);
		CGameProxy.Instance.SelectKeyReward(m_nSelKeyItemCd);
	}	
	
	/// <summary>
	/// A reply arriving when the reward scene is no longer 8 is dropped.
	/// </summary>
	void SelectKeyRewardFinishHandler(int nSelItemCd, int nItemCnt, CHeroVO heroVO)
	{
		if (m_nScene != 8)
		{
			return;
		}
		
		Transform trnfPnl = m_trnfRoot.Find("PanelBoxReward");
		Transform trnfBg = trnfPnl.Find("Bg");

		Transform trnfItem = trnfBg.Find("Item1");
		// The item starts at 0.1 scale so its tween in StartOpenBox can pop it out.
		trnfItem.localScale = new Vector3(0.1f, 0.1f, 0f);
		trnfItem.localPosition = new Vector3(0f, 64f, 0f);
		
		Transform trnfChar = trnfItem.Find("Hero");		
		Transform trnfImg = trnfItem.Find("Img");
		
		if (heroVO != null)
		{
			trnfImg.gameObject.SetActive(false);
			trnfChar.gameObject.SetActive(true);
			
			UISprite spCharc = trnfChar.Find("Charc").transform.GetComponent<UISprite>();
            spCharc.atlas = Resources.Load("UICharacter" + heroVO.Character.imageName.Substring(0, 3), typeof(UIAtlas)) as UIAtlas;
            spCharc.spriteName = heroVO.Character.imageName;				

            Transform trnfEnch;
            for (int i = 0; i < 7; i++)
            {
                trnfEnch = trnfChar.Find("Charc/S" + (i + 1));
                if (i < heroVO.Character.maxEnchant)
                {
                    trnfEnch.gameObject.SetActive(true);
                    trnfEnch.GetComponent<UISprite>().spriteName = "ico_star_bg";                                           
                }
                else
                {
                    trnfEnch.gameObject.SetActive(false);
                }
            }			
		}
		else
		{
			trnfImg.gameObject.SetActive(true);
			trnfChar.gameObject.SetActive(false);
			
			UISprite spItem = trnfImg.GetComponent<UISprite>();
			UILabel lbItem = trnfImg.Find("Label").GetComponent<UILabel>();
			// Code 0 is gold, 10000 a jewel named from its item record and 20001 diamonds; other
			// codes leave the sprite and label as before.
			switch (nSelItemCd)
			{
				case 0:
					spItem.spriteName = "gold";					
					lbItem.text = "ゴールド " + nItemCnt;
					break;
				
				case 10000:
					CItemVO jewelVO = CGameProxy.Instance.GetItemVO(nSelItemCd);
					spItem.spriteName = "jewel";
					lbItem.text = jewelVO.ItemName + " " + nItemCnt;
					break;
					
				case 20001:
					spItem.spriteName = "diamond";
					lbItem.text = "ダイヤ " + nItemCnt;
					break;
			}
		}

		CItemVO keyVO = CGameProxy.Instance.GetItemVO(m_nSelKeyItemCd);
		UISprite uiKeyIcon = trnfBg.Find("KeyBg/KeyIcon").GetComponent<UISprite>();
		// Key icons are numbered by code % 10100 (10101 gives 1), and the new count is also
		// written into the matching label of the free-battle panel.
		uiKeyIcon.spriteName = "freein_key" + (m_nSelKeyItemCd % 10100).ToString();
		trnfBg.Find("KeyBg/Cnt").GetComponent<UILabel>().text = keyVO.Count.ToString("#,##0");
		trnfBg.Find("KeyBg/Text").GetComponent<UILabel>().text = string.Format("{0}", keyVO.ItemName);

		trnfBg.Find("BoxSprite").gameObject.SetActive(true);
		trnfBg.Find("BoxOpen").gameObject.SetActive(false);
		
		trnfPnl.gameObject.SetActive(true);
		
		StartCoroutine("StartOpenBox");

		Transform trnfPan = m_trnfRoot.Find("PanelField/Bg/MainSprite/SubBG3");
		
		switch (m_nSelKeyItemCd)
		{
			case 10101:
				trnfPan.Find("Key/GoldSprite/CntLabel").GetComponent<UILabel>().text = keyVO.Count.ToString("#,##0");
				break;
				
			case 10102:
				trnfPan.Find("Key/SilverSprite/CntLabel").GetComponent<UILabel>().text = keyVO.Count.ToString("#,##0");
				break;

			case 10103:
				trnfPan.Find("Key/BronzeSprite/CntLabel").GetComponent<UILabel>().text = keyVO.Count.ToString("#,##0");
				break;
		}
		
		m_uiSelBtn.isEnabled = true;
	}

    /// <summary>
    /// Waits 1 s with the closed box showing. If the reward scene is still open, it swaps to the
    /// open box, spawns the effect (destroyed after 2 s), plays the item tweens and sound, and
    /// waits 0.8 s. It then shows the retry and close buttons in either case.
    /// </summary>
    IEnumerator StartOpenBox()
    {
    	Transform trnfPnl = m_trnfRoot.Find("PanelBoxReward");
    	
    	Transform trnfBg = trnfPnl.Find("Bg");
    	Transform trnfItem = trnfBg.Find("Item1");
		trnfItem.localPosition = new Vector3(0f, 64f, 0f);
    	
    	yield return new WaitForSeconds(1f);
    	
    	if (m_nScene == 8)
    	{
			trnfBg.Find("BoxSprite").gameObject.SetActive(false);
			trnfBg.Find("BoxOpen").gameObject.SetActive(true);
			
			Transform trnfEff = Instantiate(m_trnfRsltPrf, trnfBg.position, Quaternion.identity) as Transform;
			trnfEff.parent = trnfBg;
			trnfEff.localScale = new Vector3(360f, 360f, 360f);
			trnfEff.localPosition = new Vector3(0f, 40f, 0f);
			
			Destroy(trnfEff.gameObject, 2f);
			
	        TweenScale twScale = trnfItem.GetComponent<TweenScale>();
	        twScale.ResetToBeginning();
	        twScale.enabled = true;

	        TweenPosition twPos = trnfItem.GetComponent<TweenPosition>();
	        twPos.ResetToBeginning();
	        twPos.enabled = true;
	        
	        PlaySound(3);
	        
	        yield return new WaitForSeconds(0.8f);
        }
        
        trnfBg.Find("ReButton").gameObject.SetActive(true);
        trnfBg.Find("CloseButton").gameObject.SetActive(true);
    }
    
	/// <summary>
	/// Closes only after the close button has appeared, so the box cannot be closed mid-animation;
	/// the scene returns to 3 (free battle).
	/// </summary>
	public void CloseKeyReward()
	{
		if (m_trnfRoot.Find("PanelBoxReward/Bg/CloseButton").gameObject.activeSelf)
		{
			m_nScene = 3;
			m_trnfRoot.Find("PanelBoxReward").gameObject.SetActive(false);
		}
	}
	#endregion

	#region "Area Rewards"
	/// <summary>
	/// Sends the claim for the selected area's rewards; ReceiveAreaRewardsFinishHandler shows the
	/// result.
	/// </summary>
	public void ReceiveAreaRewards()
	{
		CAreaVO areaVO = CGameProxy.Instance.AreaAllList[m_nSelAreaIdx];
		
		m_trnfIndc2.gameObject.SetActive(false);
		
		CGameProxy.Instance.ReceiveAreaRewards(areaVO.AreaCode);
	}
	
	/// <summary>
	/// Shows the reward popup, rebuilds the area view so the reward badge disappears
	/// (DisplayAreaInfo also hides the busy overlay) and refreshes the postbox badge.
	/// </summary>
	private void ReceiveAreaRewardsFinishHandler()
	{
		m_trnfIndc2.gameObject.SetActive(true);
		
		OpenAreaRewards(1);
		
		DisplayAreaInfo();
		
		UpdatePostBoxHandler(CGameProxy.Instance.IsNewPost);
	}
	
	/// <summary>
	/// nDv 1 shows the area's reward character with the area-clear text; nDv 2 shows the image with
	/// the max-level text.
	/// </summary>
	public void OpenAreaRewards(int nDv)
	{
		Transform trnfPnl = m_trnfRoot.Find("PanelAcq2/Bg");		
		m_trnfRoot.Find("PanelAcq2").gameObject.SetActive(true);
		
		if (nDv == 1)
		{
			CAreaVO areaVO = CGameProxy.Instance.AreaAllList[m_nSelAreaIdx];			
			
			Transform trnfHero = trnfPnl.Find("Sprite/Hero");
			trnfHero.gameObject.SetActive(true);
			trnfPnl.Find("Sprite/Img").gameObject.SetActive(false);

			CCharacterVO charVO = CGameProxy.Instance.GetCharcterByCharcNo(areaVO.AreaRewardsCharNo);		
			DisplayCharacter(trnfHero.Find("Charc"), charVO);
	
			trnfPnl.Find("Tit/Label").GetComponent<UILabel>().text = "エリアクリア報酬";
			trnfPnl.Find("Sprite/Label").GetComponent<UILabel>().text = "エリアクリア報酬が\nポストに送付されました。";			
		}
		else if (nDv == 2)
		{
			trnfPnl.Find("Sprite/Hero").gameObject.SetActive(false);
			trnfPnl.Find("Sprite/Img").gameObject.SetActive(true);
			trnfPnl.Find("Tit/Label").GetComponent<UILabel>().text = "最大レベル達成報酬";
			trnfPnl.Find("Sprite/Label").GetComponent<UILabel>().text = "最大レベル達成報酬が\nポストに送付されました。";
		}
	}
	
	public void CloseAreaRewards()
	{
		m_trnfRoot.Find("PanelAcq2").gameObject.SetActive(false);
		
	}
	#endregion
	
	public void GoRandomVisit()
	{
        // An empty visited id is passed to the visit scene.
        CGameProxy.Instance.VisitedUserId = string.Empty;
        CGameProxy.Instance.PreviousSceneName = "areamap";
        CGameProxy.Instance.ExeLoadLevelAsync("visit");
    }
    
	#region "Event Dungeon"
	/// <summary>
	/// Needs a full team. Opens the event panel at ranking page 1 and sets m_bEvtOpen so Update
	/// starts refreshing the time; type "C" events also show the required character.
	/// </summary>
	public void OpenEventDungeon()
	{
		for (int i = 0; i < 3; i++)
		{
			if (CGameProxy.Instance.TeamList[i] == null)
			{
				ConfirmTeam();
				return;
			}
		}

		m_nPage = 1;
		m_bEvtOpen = true;
		
		CAreaVO areaVO = CGameProxy.Instance.AreaAllList[m_nSelAreaIdx];
		
		Transform trnfEvtDgn = m_trnfRoot.Find("PanelEvtDgnInfo/Bg/Sprite");
		
		trnfEvtDgn.Find("Title/Label").GetComponent<UILabel>().text = areaVO.EventDungeonVO.EventName;
		
		Transform trnfEvtType = trnfEvtDgn.Find("EvtType");
		if (areaVO.EventDungeonVO.EventType == "C")
		{
			Transform trnfItem1 = trnfEvtType.Find("Item1");
			trnfEvtType.Find("Item2").gameObject.SetActive(false);
			
			CCharacterVO charcVO = CGameProxy.Instance.GetCharcterByCharcNo(areaVO.EventDungeonVO.CharacterNo);
			
			DisplayCharacter(trnfItem1.Find("Charc"), charcVO);
			trnfItem1.Find("Hero").GetComponent<UILabel>().text = string.Format("必要なヒーロー:[FFE035]{0}[-]", charcVO.characterName); 
			trnfItem1.gameObject.SetActive(true);
		}
		else
		{
			trnfEvtType.Find("Item1").gameObject.SetActive(false);
			trnfEvtType.Find("Item2").gameObject.SetActive(true);
		}

		m_trnfRoot.Find("PanelEvtDgnInfo").gameObject.SetActive(true);
		
		m_trnfIndc2.gameObject.SetActive(true);
		CGameProxy.Instance.GetEventDungeonInfo(areaVO.EventDungeonVO.EventCode, m_nPage);
	}
	
	/// <summary>
	/// The clicked button's name picks the direction; the page stays within 1 to 10 before the page
	/// is requested.
	/// </summary>
	public void GetRankingList()
	{
		if (UIButton.current.name == "ButtonPrev")
		{
			m_nPage--;
			if (m_nPage < 1)
			{
				m_nPage = 1;
			}
		}
		else
		{
			m_nPage++;
			if (m_nPage > 10)
			{
				m_nPage = 10;
			}
		}
			
		CAreaVO areaVO = CGameProxy.Instance.AreaAllList[m_nSelAreaIdx];
			
		m_trnfIndc2.gameObject.SetActive(true);
		CGameProxy.Instance.GetEventDungeonInfo(areaVO.EventDungeonVO.EventCode, m_nPage);
	}
	
	void GetEventDungeonRankListFinishHandler(double fMyTm, int nApp, List<CEvtDgnRankVO> list)
	{
		m_trnfIndc2.gameObject.SetActive(false);
		
		m_rankList = list;
		
		CAreaVO areaVO = CGameProxy.Instance.AreaAllList[m_nSelAreaIdx];
		
		Transform trnfPnl = m_trnfRoot.Find("PanelEvtDgnInfo/Bg/Sprite");
		
		// Type "A" events with nApp 0 hide the enter button and move Close to the centre;
		// otherwise both buttons are shown side by side.
		if (areaVO.EventDungeonVO.EventType == "A" && nApp == 0)
        {
			trnfPnl.Find("Button").gameObject.SetActive(false);
			trnfPnl.Find("ButtonClose").GetComponent<UIAnchor>().relativeOffset = new Vector2(0f, 0.06f);			
		}
		else
		{
			trnfPnl.Find("Button").gameObject.SetActive(true);
			trnfPnl.Find("ButtonClose").GetComponent<UIAnchor>().relativeOffset = new Vector2(-0.18f, 0.06f);
			trnfPnl.Find("Button").GetComponent<UIAnchor>().relativeOffset = new Vector2(0.18f, 0.06f);
		}
		
		if (fMyTm == 0)
		{
			trnfPnl.Find("MyRec/My/Label").GetComponent<UILabel>().text = "記録なし";
		}
		else
		{
			// Own record as mm:ss plus two digits from the invariant text of the fraction: 125.5
			// gives "02:05 50", since "5" is padded to "50".
			int nMy1 = ((int)fMyTm / 60);
			int nMy2 = ((int)fMyTm % 60);
			double fMy3 = (fMyTm - (int)fMyTm);			

			string sMy3 = "00";
			if (fMy3 > 0)
			{
				sMy3 = fMyTm.ToString(System.Globalization.CultureInfo.InvariantCulture).Split('.')[1].PadRight(2, '0').Substring(0, 2);
			}
			
			trnfPnl.Find("MyRec/My/Label").GetComponent<UILabel>().text = nMy1.ToString("00") + ":" + nMy2.ToString("00") + " " + sMy3;
		}

		Transform trnfRank = trnfPnl.Find("Rank");
		// Next is hidden on a short page (fewer than 10 rows) or on page 10; Prev is hidden on
		// page 1.
		if (list.Count < 10 || m_nPage == 10)
		{
			trnfPnl.Find("Rank/ButtonNext").gameObject.SetActive(false);
		}
		else
		{
			trnfPnl.Find("Rank/ButtonNext").gameObject.SetActive(true);
		}

		if (m_nPage == 1)
		{
			trnfPnl.Find("Rank/ButtonPrev").gameObject.SetActive(false);
		}
		else
		{
			trnfPnl.Find("Rank/ButtonPrev").gameObject.SetActive(true);
		}
		
		if (list.Count == 0)
		{
			trnfRank.Find("NoRank").gameObject.SetActive(true);
		}
		else
		{
			trnfRank.Find("NoRank").gameObject.SetActive(false);
		}
		
		Transform trnfPanel = trnfRank.Find("Panel");
		trnfPanel.GetComponent<UIPanel>().clipOffset = new Vector2(0f, 0f);
		trnfPanel.transform.localPosition = new Vector3(trnfPanel.transform.localPosition.x, 351f, trnfPanel.transform.localPosition.z);
		
		for (int i = 0; i < 10; i++)
		{
			Transform trnfRnk = trnfRank.Find("Panel/Grid/EvtRankItem:" + (i).ToString("00"));
			if (i < list.Count)
			{
				CEvtDgnRankVO vo = list[i];
				// Rank numbers continue across pages: page 3, row 0 shows 21.
				trnfRnk.Find("Rank").GetComponent<UILabel>().text = (((m_nPage - 1) * 10) + (i + 1)).ToString();
				trnfRnk.Find("Nm/Label").GetComponent<UILabel>().text = string.Format("Lv{0} ", vo.Level) + " " + vo.Nickname;
				
				string sImg = vo.ProfileImage; 
				Transform trnfFr = trnfRnk.Find("Fr");
				
				// A profile image of "" or the text "null" shows the default image.
				if( sImg == string.Empty || sImg == "null" )
				{	
					trnfFr.Find ("Img").gameObject.SetActive( true );
					trnfFr.Find ("Texture").gameObject.SetActive( false );
				}
				else
				{
					trnfFr.Find ("Img").gameObject.SetActive( false );
					trnfFr.Find ("Texture").gameObject.SetActive( true );
					
					StartCoroutine(LoadImage(trnfFr.Find ("Texture").GetComponent<UITexture>(), sImg));		
				}
				
				int nVal1 = (int)(vo.PlayTime / 60);
				int nVal2 = ((int)vo.PlayTime % 60);
				double fVal3 = (vo.PlayTime - (int)vo.PlayTime);			

				string sVal3 = "00";
				if (fVal3 > 0)
				{
					sVal3 = vo.PlayTime.ToString(System.Globalization.CultureInfo.InvariantCulture).Split('.')[1].PadRight(2, '0').Substring(0, 2);
				}
				
				trnfRnk.Find("PlayTime/Label").GetComponent<UILabel>().text = nVal1.ToString("00") + ":" + nVal2.ToString("00") + " " + sVal3;
				
				if (CGameProxy.Instance.AccountNo == vo.AccountNo)
				{
					trnfRnk.Find("Button").gameObject.SetActive(false);
				}
				else
				{
					trnfRnk.Find("Button").gameObject.SetActive(true);
				}
				
				trnfRnk.gameObject.SetActive(true);
			}
			else
			{
				trnfRnk.gameObject.SetActive(false);
			}
		}
	}
	
	/// <summary>
	/// Clears the event flag so Update stops refreshing the time, then hides the panel and all ten
	/// rank rows so the next open starts empty.
	/// </summary>
	public void CloseEventDungeon()
	{
		m_bEvtOpen = false;
		
		m_trnfRoot.Find("PanelEvtDgnInfo").gameObject.SetActive(false);
		
		Transform trnfRank = m_trnfRoot.Find("PanelEvtDgnInfo/Bg/Sprite/Rank");
		
		for (int i = 0; i < 10; i++)
		{
			Transform trnfRnk = trnfRank.Find("Panel/Grid/EvtRankItem:" + (i).ToString("00"));
			trnfRnk.gameObject.SetActive(false);			
		}
	}
	#endregion
		
	/// <summary>
	/// Refreshes the wing count "current/max", the wing timer and the gold and diamond totals.
	/// </summary>
	public void UpdateResourceHandler()
	{
		m_trnfTopUI.Find("Wing/Label").GetComponent<UILabel>().text = CGameProxy.Instance.CurrentWing + "/" + CGameProxy.Instance.MaxWing;
		
		m_trnfTopUI.Find("Wing/Label2").GetComponent<UILabel>().text = CGameProxy.Instance.WingSec;

		m_trnfTopUI.Find("Gold/Label").GetComponent<UILabel>().text = CGameProxy.Instance.CurrentGold.ToString("###,##0");
		m_trnfTopUI.Find("Diamond/Label").GetComponent<UILabel>().text = CGameProxy.Instance.CurrentDiamond.ToString("###,##0");
	}

	public void UpdateMessageHandler(string sCnts)
	{
        m_trnfRoot.Find("PanelMessage/Message/Label").GetComponent<UILabel>().text = sCnts;
        m_trnfRoot.Find("PanelMessage/Message").gameObject.SetActive(true);
	}
	
	/// <summary>
	/// Chat lines are shown in the ticker only while the chat panel is hidden. Notices stay 30 s
	/// before fading and block other lines until ResetTweener; ordinary lines fade after 3 s.
	/// Turning the object off and on restarts its tween.
	/// </summary>
	public void UpdateChatMessageHandler(bool isNotice, string sChat)
	{
		if (!m_trnfRoot.Find("PanelChat").gameObject.activeInHierarchy)
		{
			if ((isNotice))
			{
				m_trnfRoot.Find( "PanelChatMessage/Message" ).gameObject.SetActive( false );
				m_trnfRoot.Find( "PanelChatMessage/Message" ).GetComponent<UISprite>().color = Color.white;
				m_trnfRoot.Find( "PanelChatMessage/Message/Label" ).GetComponent<UILabel>().text = sChat;
				m_trnfRoot.Find( "PanelChatMessage/Message" ).GetComponent<TweenAlpha>().delay = 30.0f;
				m_trnfRoot.Find( "PanelChatMessage/Message" ).gameObject.SetActive( true );
				m_bNowNotice = true;
				
			}
			else 
			{
				if (!m_bNowNotice)
				{
					m_trnfRoot.Find( "PanelChatMessage/Message" ).gameObject.SetActive( false );
					m_trnfRoot.Find( "PanelChatMessage/Message" ).GetComponent<UISprite>().color = Color.white;
					m_trnfRoot.Find( "PanelChatMessage/Message/Label" ).GetComponent<UILabel>().text = sChat;
					m_trnfRoot.Find( "PanelChatMessage/Message" ).GetComponent<TweenAlpha>().delay = 3.0f;
					m_trnfRoot.Find( "PanelChatMessage/Message" ).gameObject.SetActive( true );
				}
			}
		}
	}
	
	void UpdatePostBoxHandler(bool bNew)
    {
        m_trnfRoot.Find( "PanelWindow/TopUI/Postbox/New" ).gameObject.SetActive( bNew );
    }
	
	public void GoHome()
	{
		m_nScene = 99;
		
		CGameProxy.Instance.ExeLoadLevelAsync("main");
	}
	
	public void GoShopWing()
	{
		CGameProxy.Instance.GoShopWing("areamap");
	}
	
	public void GoShopGold()
	{
		CGameProxy.Instance.GoShopGold("areamap");
	}
	
	public void GoShopDiamond()
	{
		CGameProxy.Instance.GoShopDiamond("areamap");		
	}

	/// <summary>
	/// Turns PanelAlert into a yes/no dialog and saves the scene code. The same two delegates must
	/// be passed to CloseConfirm later, or they stay on the buttons and stack on the next open.
	/// </summary>
	public void OpenConfirm(string sMsg, int nSceneNo, EventDelegate.Callback yesDelegate, EventDelegate.Callback noDelegate)
	{
		m_nOldScene = m_nScene;
		m_nScene = nSceneNo;
		
		Transform trnfPnl = m_trnfRoot.Find("PanelAlert/Bg/Sprite");

		UILabel uiLabel = trnfPnl.Find("Label").GetComponent<UILabel>();
		uiLabel.text = sMsg;
		
		trnfPnl.Find("Button230").gameObject.SetActive(false);

		trnfPnl.Find("ButtonNo").gameObject.SetActive(true);
		UIButton uiButtonNo = trnfPnl.Find("ButtonNo").GetComponent<UIButton>();
		EventDelegate.Add(uiButtonNo.onClick, noDelegate);

		trnfPnl.Find("ButtonYes").gameObject.SetActive(true);
		uiButtonNo = trnfPnl.Find("ButtonYes").GetComponent<UIButton>();				
		EventDelegate.Add(uiButtonNo.onClick, yesDelegate);

		trnfPnl.parent.parent.gameObject.SetActive(true);
	}
	
	/// <summary>
	/// Finds the alert through the object tagged "UI Root", removes the given delegates and
	/// restores the saved scene code.
	/// </summary>
	public void CloseConfirm(EventDelegate.Callback yesDelegate, EventDelegate.Callback noDelegate)
	{
		Transform trnfPnl = GameObject.FindWithTag("UI Root").transform.Find("PanelAlert/Bg/Sprite");

		trnfPnl.Find("Button230").gameObject.SetActive(true);

		trnfPnl.Find("ButtonNo").gameObject.SetActive(false);		
		trnfPnl.Find("ButtonYes").gameObject.SetActive(false);		
		trnfPnl.parent.parent.gameObject.SetActive(false);
		
		UIButton uiButtonNo = trnfPnl.Find("ButtonNo").GetComponent<UIButton>();
		EventDelegate.Remove(uiButtonNo.onClick, noDelegate);

		uiButtonNo = trnfPnl.Find("ButtonYes").GetComponent<UIButton>();
		EventDelegate.Remove(uiButtonNo.onClick, yesDelegate);		
		
		m_nScene = m_nOldScene;
	}
	
	/// <summary>
	/// Opens chat at scene 11 and stops the chat icon's scale tween at scale 1. Players with no
	/// guild get the world window only.
	/// </summary>
	public void OpenChat()
	{
		m_nScene = 11;
		Transform trnfTemp = m_trnfRoot.Find("PanelWindow/TopUI/Chat");
		TweenScale twScale = trnfTemp.GetComponent<TweenScale>();
		twScale.enabled = false;
		trnfTemp.localScale = new Vector3( 1, 1, 1 );
		
		ChatManager chatManager = ChatManager.instance;
		
		Transform trnfPanel = m_trnfRoot.Find("PanelChat");
		trnfPanel.gameObject.SetActive(true);
		m_trnfRoot.Find( "PanelChatMessage/Message" ).gameObject.SetActive( false );
		
		if (CGameProxy.Instance.GuildCode == 0)
		{
			trnfPanel.Find("Chat Window1").gameObject.SetActive(true);
			trnfPanel.Find("Chat Window2").gameObject.SetActive(false);

			trnfPanel.Find("ButtonChnl").gameObject.SetActive(true);
			
			trnfPanel.Find("Chat Top/ChatGuild").gameObject.SetActive(false);
			trnfPanel.Find("Chat Top/ChatWorld").GetComponent<UIToggle>().value = true;
		}
		else
		{
			trnfPanel.Find("Chat Top/ChatGuild").gameObject.SetActive(true);
		}
		
		UpdateChannelNameLabel(ChatManager.instance.worldChannel.worldChannelNo);

		chatManager.worldChannel.RefreshChatWindow();
		chatManager.guildChannel.RefreshChatWindow();

		// When connected, joining a guild or changing guild switches the guild channel, shows the
		// busy overlay and returns. When not connected, the manager is started with the current
		// world channel and guild.
		if (chatManager.connected)
		{
			long nOldGuildNo = chatManager.guildChannel.guildNo;
			long nNowGuildNo = CGameProxy.Instance.GuildCode;			

			if (!GuildChatChannel.IsValidGuildNo (nOldGuildNo) && GuildChatChannel.IsValidGuildNo (nNowGuildNo))
			{
				chatManager.guildChannel.Change(nNowGuildNo);
				m_trnfRoot.Find("PanelIndicator2").gameObject.SetActive(true);

				return;
			}
			else if (GuildChatChannel.IsValidGuildNo (nOldGuildNo) && GuildChatChannel.IsValidGuildNo (nNowGuildNo) && nOldGuildNo != nNowGuildNo)
			{
				chatManager.guildChannel.Change(nNowGuildNo);
				m_trnfRoot.Find("PanelIndicator2").gameObject.SetActive(true);

				return;
			}
		}
		else
		{
			int nWorldChannelNo = ChatManager.instance.worldChannel.worldChannelNo;
			long nGuildNo = CGameProxy.Instance.GuildCode;
			chatManager.Init(nWorldChannelNo, nGuildNo);
	
			UpdateChannelNameLabel(nWorldChannelNo);
			
			m_trnfRoot.Find("PanelIndicator2").gameObject.SetActive(true);
		}
	}
	
	/// <summary>
	/// The label shows "Ch.N" only when the world tab is on and the number is valid; otherwise it
	/// is left empty.
	/// </summary>
	private void UpdateChannelNameLabel(int nWorldChannelNo)
	{
		Transform trnfPanel = m_trnfRoot.Find("PanelChat");
		UILabel uiLabel = trnfPanel.Find("Chat Top/Label").GetComponent<UILabel>();
		uiLabel.text = string.Empty;
		
		if (trnfPanel.Find("Chat Top/ChatWorld").GetComponent<UIToggle>().value && WorldChatChannel.IsValidWorldChannelNo(nWorldChannelNo))
		{
			uiLabel.text = string.Format("Ch.{0}", nWorldChannelNo);
		}
	}

	/// <summary>
	/// Reloads proxy data, then lays out the chat panel the same way OpenChat does for the current
	/// guild code.
	/// </summary>
	private void GetMyInfoFinishHandler()
	{
		Transform trnfPanel = m_trnfRoot.Find("PanelChat");
		
		CGameProxy.Instance.Reload();			

		m_trnfRoot.Find( "PanelChatMessage/Message" ).gameObject.SetActive( false );
		trnfPanel.gameObject.SetActive(true);
		
		if (CGameProxy.Instance.GuildCode == 0)
		{
			trnfPanel.Find("Chat Window1").gameObject.SetActive(true);
			trnfPanel.Find("Chat Window2").gameObject.SetActive(false);

			trnfPanel.Find("ButtonChnl").gameObject.SetActive(true);
			
			trnfPanel.Find("Chat Top/ChatGuild").gameObject.SetActive(false);
			trnfPanel.Find("Chat Top/ChatWorld").GetComponent<UIToggle>().value = true;
		}
		else
		{
			trnfPanel.Find("Chat Top/ChatGuild").gameObject.SetActive(true);
		}		
	}
	
	public void CloseChat()
	{
		m_nScene = 0;
		
		m_trnfRoot.Find("PanelChat").gameObject.SetActive(false);
	}

	/// <summary>
	/// The world tab shows window 1, the channel button and the channel number; the other tab shows
	/// window 2 with an empty label.
	/// </summary>
	public void SelectChatTabHandler()
	{
        Transform trnfPnl = m_trnfRoot.Find("PanelChat");
        
		if (UIButton.current.name == "ChatWorld")
		{
			trnfPnl.Find("Chat Window1").gameObject.SetActive(true);
			trnfPnl.Find("Chat Window2").gameObject.SetActive(false);

			trnfPnl.Find("ButtonChnl").gameObject.SetActive(true);
			trnfPnl.Find("Chat Top/Label").GetComponent<UILabel>().text = string.Format("Ch.{0}", ChatManager.instance.worldChannel.worldChannelNo);
		}
		else
		{
			trnfPnl.Find("Chat Window1").gameObject.SetActive(false);
			trnfPnl.Find("Chat Window2").gameObject.SetActive(true);

			trnfPnl.Find("ButtonChnl").gameObject.SetActive(false);
			trnfPnl.Find("Chat Top/Label").GetComponent<UILabel>().text = string.Empty;
		}
	}

	/// <summary>
	/// Scene 12 is the channel picker; CloseChannel returns to 11, chat open.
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
	/// Empty input, an invalid number or the current channel just closes the picker. Otherwise the
	/// label is updated and the channel is changed, or the manager is started on that channel when
	/// not connected.
	/// </summary>
	public void ChangeChannel()
	{
        UIInput uiInput = m_trnfRoot.Find("PanelChat/PanelChannel/Bg/Sprite/Input").GetComponent<UIInput>();
        if (uiInput.value.Trim() == string.Empty)
        {
	        CloseChannel();
	        return;
		}

        int nChnlNo = int.Parse(uiInput.value);
        if (!WorldChatChannel.IsValidWorldChannelNo(nChnlNo))
        {
	        CloseChannel();
	        return;
		}
		
		WorldChatChannel channelWorld = ChatManager.instance.worldChannel;
		if (nChnlNo == channelWorld.worldChannelNo)
		{
			CloseChannel();
	        return;			
		}
	       
		m_trnfRoot.Find("PanelIndicator2").gameObject.SetActive(true);
	 
		UpdateChannelNameLabel(nChnlNo);
		 
		if (ChatManager.instance.connected)
		{
    		channelWorld.Change(nChnlNo);
		}
		else
		{
			ChatManager.instance.Init(nChnlNo, ChatManager.instance.guildChannel.guildNo);
		}
		 
		CloseChannel();
	}
}
