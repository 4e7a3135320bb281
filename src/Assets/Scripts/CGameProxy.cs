/*
 * Keeps game-wide state in one MonoBehaviour that survives scene loads. The state covers
 * currencies, teams and decks, dungeon progress, time-attack timers, shop and item lists, and
 * login data. Most members are get/set properties over private fields or over the account object
 * m_acntVO. Startup is a chain of asynchronous callbacks. Awake allocates arrays and loads config,
 * Start initializes the SDK, and each SDK or store request names its callback method as a string.
 * Control then runs through environment setup, Start1, the store checks, product loading,
 * StartInitialize, StartLogin and GetGameUserInfoHandler. Because each callback is named by a
 * string, renaming one of these methods means changing the matching string too.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using LitJson;
using System.Security.Cryptography;
using MobbloGameLib;
using GalbeNia;
using System;
using ExitGames.Client.Photon.Chat;

//============================================================================================================//
// 게임 Singleton Class
//============================================================================================================//
public partial class CGameProxy : UnityEngine.MonoBehaviour, IChatClientListener
{
	#region 미션목록
	// ==================================================================== //
	// 미션목록
	// ==================================================================== //
	private int m_nAttdCnt = 0;
	/// <summary>
	/// Starts true, unlike the other flags in this class, which start false.
	/// </summary>
	private bool m_bAttdOpen = true;

	/// <summary>
	/// Returns the stored list itself, not a copy, so any caller that adds or removes entries
	/// changes the shared state seen by every other reader. The same holds for the other list and
	/// array properties here.
	/// </summary>
	public List<CAchieveDyVO> AchievDailyList
	{
		get {return m_achvDyList;}
	}

	public int AttendCount
	{
		get {return m_nAttdCnt;}
		set {m_nAttdCnt = value;}
	}

	public bool IsAttendOpen
	{
		get {return m_bAttdOpen;}
		set {m_bAttdOpen = value;}
	}
	
	public List<CAttendRewardVO> AttendRewardList
	{
		get {return m_attdRewdList;}
	}
	#endregion
	
	#region Scene
	// ==================================================================== //
	// Scene
	// ==================================================================== //
	private int m_nTuto = 0;

	public List<Transform> SceneList
	{
		get {return m_scnList;}
	}
	
	public int Scene
	{
		get {return m_nScn;}
		set {m_nScn = value;}
	}
	
	public int Tuto
	{
		get {return m_nTuto;}
		set {m_nTuto = value;}
	}
	#endregion
	
	#region 재화
	// ==================================================================== //
	// 재화
	// ==================================================================== //
	private int m_nInitGold = 0;
	/// <summary>
	/// These "Term" amounts are separate fields from m_nGold, m_nJewel and the key fields further
	/// down. Setting TermGold never changes Gold, and setting Gold never changes TermGold.
	/// </summary>
	private int m_nGold2 = 0;
	private int m_nJewel2 = 0;
	private int m_nGdKey2 = 0;
	private int m_nSvKey2 = 0;
	private int m_nBrKey2 = 0;
	
	public int InitGold
	{
		get {return m_nInitGold;}
		set {m_nInitGold = value;}
	}
	
	public int TermGold
	{
		get {return m_nGold2;}
		set {m_nGold2 = value;}
	}
	
	public int TermJewel
	{
		get {return m_nJewel2;}
		set {m_nJewel2 = value;}
	}
	
	public int TermGoldKey
	{
		get {return m_nGdKey2;}
		set {m_nGdKey2 = value;}
	}
	
	public int TermSilverKey
	{
		get {return m_nSvKey2;}
		set {m_nSvKey2 = value;}
	}
	
	public int TermBronzeKey
	{
		get {return m_nBrKey2;}
		set {m_nBrKey2 = value;}
	}
	#endregion
	
	// ==================================================================== //
	#region 튜토리얼 (Set From GameBuilder.cs)
	// ==================================================================== //
	public string[] Missions
	{
		// Reads through m_acntVO with no null check, so this and the other m_acntVO-backed
		// properties need the account object assigned first. SOUND is the only accessor here that
		// falls back when it is null.
		get {return m_acntVO.Missions;}
	}

	public string[] Guides
	{
		get {return m_acntVO.Guides;}
	}
	
	public int SceneNo
	{
		get {return m_acntVO.SceneNo;}
	}

	public Vector3 LastPosition
	{
		get {return m_acntVO.LastPosition;}
	}
	#endregion

	// ==================================================================== //
	#region 작전정보 (Set From StageSelectionUI.cs)

	private CSceneVO m_sceneVO;
	
	public CSceneVO SceneVO
	{
		get
		{
			return m_sceneVO;
		}
	}
	
	#endregion
	
	#region 소환시간 (Set From BuddySelectionUI.cs)
	// ==================================================================== //
	// 소환시간 (Set From BuddySelectionUI.cs)
	// ==================================================================== //
	private float m_fSmnTime = -1;

	public float SummonTime
	{
		get {return m_fSmnTime;}
		set {m_fSmnTime = value;}
	}
	#endregion

	// ==================================================================== //
	#region 레벨관리
	private CLevelManager m_acntLvlMngr;
	
	public CLevelManager AccountLevelManager
	{
		get {return m_acntLvlMngr;}
	}
	#endregion

	// ==================================================================== //
	#region 용병관리
	// ==================================================================== //
	private string m_sUseMers = string.Empty;
	private string m_sMerHeroes = string.Empty;
	private bool m_bUseMercenary = false;
	
	public List<CHeroVO> MercenaryList
	{
		get {return m_mercList;}
	}

	public string UseMercenaryList
	{
		get {return m_sUseMers;}
		set {m_sUseMers = value;}
	}
	
	public string UseMercenaryHeroList
	{
		get {return m_sMerHeroes;}
		set {m_sMerHeroes = value;}
	}

	public int SelectedMercenaryIndex
	{
		get {return m_nSelectedMercenaryIndex;}
		set {m_nSelectedMercenaryIndex = value;}
	}

	public bool IsUseMercenary
	{
		get {return m_bUseMercenary;}
		set {m_bUseMercenary = value;}
	}

	/// <summary>
	/// Indexes m_mercList with SelectedMercenaryIndex. The list must be non-null and the index must
	/// be inside it, or the read throws.
	/// </summary>
	public CHeroVO SummonHeroVO
	{
		get {return m_mercList[m_nSelectedMercenaryIndex];}
	}
	#endregion

	// ==================================================================== //
	#region Ex-PVP
	// ==================================================================== //

	public bool IsExPvp
	{
		get {return m_bExPvp;}
		set {m_bExPvp = value;}
	}
	
	public CHeroVO[] ExPvpDeck
	{
		get {return m_arrExPvp;}
		set {m_arrExPvp = value;}
	}
	#endregion

	// ==================================================================== //
	#region PVP
	// ==================================================================== //
	private CHeroVO[][] m_deckList = new CHeroVO[5][];

	public List<CGameItemVO> PvpPassiveItemList
	{
		get {return m_pvpList;}
	}
	
	public CHeroVO[] PvpDeck
	{
		get {return m_deckList[m_nCurPvpArea];}
		// Replaces the whole array for the current area. To change a single hero, write into the
		// array returned by the getter instead.
		set {m_deckList[m_nCurPvpArea] = value;}
	}
	
	public CHeroVO[][] PvpDeckList
	{
		get {return m_deckList;}
	}
	#endregion


	// ==================================================================== //
	#region 길드전
	// ==================================================================== //



	public CHeroVO[] GuildBattleDeck
	{
		get {return m_guildteamList;}
		set {m_guildteamList = value;}
	}

	public CHeroVO[,] GuildBattleDeckList
	{
		get {return m_guilddeckList;}
	}

	public CHeroVO[,] GuildBattleEnemyDeckList
	{
		get {return m_guildEnemydeckList;}
	}

	public CGuildBtlAccountVO[] GuildBtlList
	{
		get {return m_arrGuildBtlAcnt;}
	}
	
	public CGuildBtlAccountVO[] GuildBtlEnemyList
	{
		get {return m_arrGuildBtlEnemyAcnt;}
	}
		
	#endregion
	// ==================================================================== //
	#region [Admin] Temporary
	// ==================================================================== //
	private long m_lnGCd = 0;

	public int[] Shuffle1
	{
		get {return m_nShuffle;}
	}
	
	public long GCd
	{
		get {return m_lnGCd;}
		set {m_lnGCd = value;}
	}
	#endregion

	// ==================================================================== //
	#region 친구정보
	// ==================================================================== //
	private CAccountVO m_acntFrndVO = null;
	
	public CAccountVO FriendAccount
	{
		get {return m_acntFrndVO;}
		set {m_acntFrndVO = value;}
	}

	public CHeroVO[] FriendHeroList
	{
		get {return m_arrFrndHero;}
		set {m_arrFrndHero = value;}
	}
	#endregion

	// ==================================================================== //
	#region m_acntvo
	public CAccountLevelVO AccountLevelVO
	{
		get {return m_acntVO.AccountLevelVO;}
	}
	
	public int MercUseCount
	{
		get {return m_acntVO.MercUseCount;}
	}
	
	public int MapCharacterPos
	{
		get {return m_acntVO.MapCharacterPos;}
	}
	
	public int AccExperience
	{
		get {return m_acntVO.AccExperience;}
	}
	#endregion

	// ==================================================================== //
	#region 신규 던전 정보
	// ==================================================================== //
	private bool m_bNewDgn = false;
	
	public bool IsNewClearDungeon
	{
		get {return m_bNewDgn;}
	}
	#endregion
	
	// ==================================================================== //
	#region 핫타임 정보 (강화캠페인 - gmac)
	// ==================================================================== //
	private int m_nDirHeroIdx = -1;
	private int m_nTeamPop = -1;
	
	public int DirHeroIndex
	{
		get {return m_nDirHeroIdx;}
		set {m_nDirHeroIdx = value;}
	}
	
	public int TeamPopupNo
	{
		get {return m_nTeamPop;}
		set {m_nTeamPop = value;}
	}
	#endregion
	
	// ==================================================================== //
	#region 작전 성공 시 드랍 아이템 (아레나처치팝업 - apnk)
	// ==================================================================== //
	private string m_sVstUsrId = "";
	private CDropItemVO m_drpAnthItem;

	public string VisitedUserId
	{
		get {return m_sVstUsrId;}
		set {m_sVstUsrId = value;}
	}
	
	public CDropItemVO OtherRewardsitem
	{
		get {return m_drpAnthItem;}
		set {m_drpAnthItem = value;}
	}
	#endregion
	
	// ==================================================================== //
	#region 사용제한 아이템 리스트
	// ==================================================================== //
	
	public List<CUseGoodsVO> UseGoodsList
	{
		get {return m_useList;}
		set {m_useList = value;}
	}
	#endregion
	
	// ==================================================================== //
	#region 편대정보
	// ==================================================================== //
	private int m_nCrtCnt = 0;
	/// <summary>
	/// Six teams, each given three slots in Awake. TeamList picks one with m_acntVO.ActiveTeam, so
	/// ActiveTeam must stay in 0..5.
	/// </summary>
	private CHeroVO[][] m_teamList = new CHeroVO[6][];
	
	public string Achieve30Yn
	{
		get {return m_sAchv30Yn;}
		set {m_sAchv30Yn = value;}
	}

	public float IncExpr
	{
		get {return m_fIncExpr;}
		set {m_fIncExpr = value;}
	}
	
	public float CriticalCountRatio
	{
		// Maps the count onto the 50 cap. For example, 25 gives 0.5 and 50 gives 1.0. The setter
		// only clamps the upper end, so a negative count gives a negative ratio.
		get {return m_nCrtCnt/50.0f;}
	}
	
	public int CriticalCount
	{
		get {return m_nCrtCnt;}
		set
		{
			m_nCrtCnt = value;
			// Only values above 50 are clamped. Zero and negative values are stored as given.
			if (m_nCrtCnt > 50) m_nCrtCnt = 50;// max 50
		}
	}
	
	public CHeroVO[][] TeamAllList
	{
		get {return m_teamList;}
	}
	#endregion
	
	// ==================================================================== //
	#region 친구
	// ==================================================================== //
	private int m_nMonCnt = 0;
	
	public int MonsterDeadCount
	{
		get {return m_nMonCnt;}
		set {m_nMonCnt = value;}
	}
	#endregion

	// ==================================================================== //
	#region Worldmap
	// ==================================================================== //
	private LitJson.JsonData m_noGmFrnds;
	private LitJson.JsonData m_gmFrnds;
	
	public LitJson.JsonData NoGameFriendsList
	{
		get {return m_noGmFrnds;}
	}

	public LitJson.JsonData GameFriendsList
	{
		get {return m_gmFrnds;}
	}
	#endregion
	
	// ==================================================================== //
	#region 피버모드
	// ==================================================================== //

	public List<string> FeverRanker
	{
		get {return m_fvr1stList;}
	}
	
	public List<int> FeverDropItem
	{
		get {return m_fvrDropList;}
	}
	
	public List<int> DefenseDropItem
	{
		get {return m_defDropList;}
	}
	#endregion

	// ==================================================================== //
	#region 모비로 / 스토어키트
	// ==================================================================== //
	private Game m_mobblo = null;
	/// <summary>
	/// Stays null until InitializeCheckHandler runs, so the StoreKit property returns null before
	/// then.
	/// </summary>
	private StoreKit m_storeKit = null;
	
	/// <summary>
	/// Filled in StartLogin from the part of the SDK login string before the comma.
	/// </summary>
	private string m_sUsrId;

	public Game Mobblo
	{
		get {return m_mobblo;}
	}

	public StoreKit StoreKit
	{
		get {return m_storeKit;}
	}
	
	public int ShopIndex
	{
		get {return m_nShopIdx;}
		set {m_nShopIdx = value;}
	}
	#endregion

	// ==================================================================== //
	#region 타임어택 생성도 컨트롤
	// ==================================================================== //
	DateTime m_dtCur;
	/// <summary>
	/// m_dtCur and m_lnStTicks are the baseline for CurrentDateTime: a reference date and the
	/// machine tick count taken at that moment.
	/// </summary>
	long m_lnStTicks = 0;
	
	public DateTime CurrentDateTime
	{
		get
		{
			// Ticks are 100-nanosecond units, so dividing by 10,000,000 gives seconds. m_fCurTime
			// is subtracted here and added back on the next line, so the result is m_dtCur plus
			// the real seconds elapsed since m_lnStTicks. For example, with 30 s elapsed and
			// m_fCurTime = 12, tempIncrease is 18 and AddSeconds receives 30. The tick difference
			// is narrowed to float, so precision drops over long spans.
			float tempIncrease = (System.DateTime.Now.Ticks - m_lnStTicks)/10000000.0f - m_fCurTime;
			return m_dtCur.AddSeconds(m_fCurTime + tempIncrease);
		}
	}
	#endregion

	// ==================================================================== //
	#region 용병
	
	private int m_nWing = 0;
	private int m_nSlotCnt = 0;
	private float m_nWingSec = 0f;
	
	public List<CCharacterVO> CharcList
	{
		get {return m_charList;}
	}

	public List<CItemVO> InvenList
	{
		get {return m_invenList;}
		set {m_invenList = value;}
	}

	public int CurrentWing
	{
		get {return m_nWing;}
	}
	
	public int MaxWing
	{
		get {return m_nMaxWing;}
	}
	
	public string WingSec
	{
		get
		{
			// A value of zero or below shows "Max " with a trailing space. Otherwise the value
			// becomes mm:ss. For 125.7, minutes are (int)(2.095) = 2 and seconds are 125 % 60 = 5,
			// giving "02:05". The cast happens before the %, and "0#" pads to two digits but
			// allows three or more, so 6000 s shows "100:00".
			if (m_nWingSec <= 0) return "Max ";
			else return ((int)(m_nWingSec/60)).ToString("0#") + ":" + ((int)m_nWingSec%60).ToString("0#");
		}
	}
	
	public int SlotCount
	{
		get {return m_nSlotCnt;}
	}
	#endregion

	// ==================================================================== //
	#region 지형효과
	// ==================================================================== //
	private int m_nFireCnt = 0;
	private int m_nFireDmg = 0;
	private int m_nPosnCnt = 0;
	private int m_nPosnDmg = 0;
	private int m_nBldCnt = 0;
	private int m_nBldDmg = 0;

	public int FireCount
	{
		get {return m_nFireCnt;}
		set {m_nFireCnt = value;}
	}
	
	public int FireDamage
	{
		get {return m_nFireDmg;}
		set {m_nFireDmg = value;}
	}
	
	public int PoisonCount
	{
		get {return m_nPosnCnt;}
		set {m_nPosnCnt = value;}
	}
	
	public int PoisonDamage
	{
		get {return m_nPosnDmg;}
		set {m_nPosnDmg = value;}
	}
	
	public int BloodCount
	{
		get {return m_nBldCnt;}
		set {m_nBldCnt = value;}
	}
	
	public int BloodDamage
	{
		get {return m_nBldDmg;}
		set {m_nBldDmg = value;}
	}
	#endregion

	// ==================================================================== //
	#region 뒤로가기 버튼
	// ==================================================================== //
	
	public List<string> PreviousList
	{
		get {return m_prevList;}
	}
	
	public string PreviousSceneName
	{
		get
		{
			// Acts as a stack. Each read of this getter pops the newest name, so reading it twice
			// returns two different entries, and an empty stack returns string.Empty. The setter
			// pushes a name onto the stack.
			string name;
			
			if(m_prevList.Count > 0) {
				name = m_prevList[m_prevList.Count - 1];
				m_prevList.RemoveAt(m_prevList.Count - 1);
			}
			else {
				name = string.Empty;
			}

			return name;
		}
		
		set
		{
			m_prevList.Add(value);
		}
	}
	#endregion

	// ==================================================================== //
	#region 재화
	private int m_nGold = 0;
	private int m_nJewel = 0;
	private int m_nGdKey = 0;
	private int m_nSvKey = 0;
	private int m_nBrKey = 0;
	
	public int Gold
	{
		get {return m_nGold;}
		set {m_nGold = value;}
	}

	public int Jewel
	{
		get {return m_nJewel;}
		set {m_nJewel = value;}
	}

	public int GoldKey
	{
		get {return m_nGdKey;}
		set {m_nGdKey = value;}
	}
	
	public int SilverKey
	{
		get {return m_nSvKey;}
		set {m_nSvKey = value;}
	}
	
	public int BronzeKey
	{
		get {return m_nBrKey;}
		set {m_nBrKey = value;}
	}
	#endregion

	#region More
	// ==================================================================== //
	private bool m_bWin = false;
	
	public bool IsWin
	{
		get {return m_bWin;}

		set
		{
			m_bWin = value;
			// Runs on every assignment, even when the value is unchanged. m_bWin is stored first,
			// so the new flag is already in place when SaveGameResult runs.
			SaveGameResult();
		}
	}
	
	public int PostNo
	{
		get{return m_acntVO.PostNo;}
		set{m_acntVO.PostNo = value;}
	}
	
	public int CurrentAreaNum
	{
		get {return m_acntVO.CurrentAreaNum;}
	}

	public bool IsNewDungeon
	{
		get {return m_acntVO.IsNewDungeon;}
	}
	
	public string BGM
	{
		get {return m_acntVO.BGM;}
	}

	public string SOUND
	{
		// Falls back to "Y" when no account object is loaded yet.
		get {return (m_acntVO == null) ? "Y" : m_acntVO.SOUND;}
	}
	
	public string Tutorial
	{
		get {return m_acntVO.Tutorial;}
	}

	// a reward went to the post because its slot was full
	public bool IsOver
	{
		get {return m_bEnOv;}
		set {m_bEnOv = value;}
	}

	public AssetBundle BundleChar
	{
		// Calls GetAssetBundle with a fixed bundle name on every read. This property keeps no copy
		// of its own.
		get {return GetAssetBundle("Characters001.unity3d");}
	}
	#endregion

	// ==================================================================== //
	#region 게임 진행 상태
	// ==================================================================== //
	private bool m_bStart = false;
	
	public bool IsStart
	{
		get	{return m_bStart;}
		set	{m_bStart = value;}
	}
	#endregion

	// ==================================================================== //
	#region 병사
	// ==================================================================== //
	
	public List<CHeroVO> HeroList
	{
		get	{return m_heroList;}
	}

	public CHeroVO[] TeamList
	{
		get {return m_teamList[m_acntVO.ActiveTeam];}
	}
	#endregion

	// ==================================================================== //
	#region [Dungeon] 컨트롤
	// ==================================================================== //
	private int m_nStgIdx = 0;
	private int m_nCurHeroIdx = 0;
	private bool m_bAuto = false;

	public int CurrentStageIndex
	{
		get {return m_nStgIdx;}
		set {m_nStgIdx = value;}
	}
	
	public int CurrentHeroIndex
	{
		get {return m_nCurHeroIdx;}
		set {m_nCurHeroIdx = value;}
	}

	public int SecondHeroIndex
	{
		get {return m_n2ndHeroIdx;}
		set {m_n2ndHeroIdx = value;}
	}
	
	public int ThirdHeroIndex
	{
		get {return m_n3rdHeroIdx;}
		set {m_n3rdHeroIdx = value;}
	}
	
	public bool Auto
	{
		get {return m_bAuto;}
		set {m_bAuto = value;}
	}
	#endregion

	// ==================================================================== //
	#region [Dungeon] 정보
	// ==================================================================== //
	public string NextStage
	{
		// Looks up the selected dungeon's stage list at CurrentStageIndex. The index must be
		// inside StageList, or the read throws.
		get {return GetSelectedDungeon().StageList[CurrentStageIndex].SceneName;}
	}

	// 현재 진행중인 지역코드
	private int m_nAreaCd = -1;
	/// <summary>
	/// Stays -1 until a dungeon is entered, and Awake resets it to -1. CurrentDungeonCode works the
	/// same way.
	/// </summary>
	public int CurrentAreaCode
	{
		get {return m_nAreaCd;}
	}

	// 현재 진행중인 던전코드
	private int m_nDgnCd = -1;
	public int CurrentDungeonCode
	{
		get {return m_nDgnCd;}
	}

	public List<CAreaVO> AreaAllList
	{
		get {return m_areaList;}
	}
	
	public List<CDropItemVO> DropItemList
	{
		get {return m_dropItemList;}
	}

	public int ClearAreaCode
	{
		get{return m_acntVO.ClearAreaCode;}
	}

	public int ClearDungeonCode
	{
		get{return m_acntVO.ClearDungeonCode;}
	}
	#endregion

	// ==================================================================== //
	#region 고블린상점
	// ==================================================================== //
	
	// shop tabs (CGoodsVO.shopCategory)
	public enum SHOP_TYPE
	{
		/// <summary>
		/// Each tab value is taken from a CShopController constant, so casting between this enum
		/// and the controller's tab ints always agrees, even if those constants change.
		/// </summary>
		kBanner = CShopController.kSpecialTab,
		kSummon = CShopController.kHeroSummonTab,
		kExtend = CShopController.kFunctionalTab,
		kBuyWing = CShopController.kWingTab,
		kGold = CShopController.kGoldCristalTab,
		kDia = CShopController.kDiaTab,
	}

	// goods numbers of the gold tab: gold 11..15, then magic stones
	public enum GOODS_NO
	{
		/// <summary>
		/// An offset of 4 from the first gold item makes this the fifth gold goods number.
		/// </summary>
		kGld5 = CShopController.kGoldItem + 4,
		kMagic1 = CShopController.kCristalItem,
	}

	public List<CGoodsVO> GoodsList
	{
		get {return m_gdsList;}
	}

	public List<CShopEventVO> ShopEventList
	{
		get {return m_sevtList;}
	}
	#endregion

	#region 액티브 아이템
	// ==================================================================== //
	// 액티브 아이템
	// ==================================================================== //
	
	public List<CActiveItemVO> ActiveItemList
	{
		get {return m_actList;}
	}
	#endregion

	#region 패시브 아이템
	// ==================================================================== //
	// 패시브 아이템
	// ==================================================================== //
	
	// index in PassiveItemList
	public enum PassiveItem
	{
		AUTO = 0,
		ATTACK = 1,
		DEFENCE = 2,
		MOVE_SPEED = 3,
		TIME_EXTEND = 4,	// +60 seconds of time attack
	}

	public List<CGameItemVO> PassiveItemList
	{
		get {return m_pssList;}
	}
	
	public List<CGameItemVO> FreePassiveItemList
	{
		get {return m_freePssList;}
	}

	public List<CGameItemVO> FeverPassiveItemList
	{
		get {return m_fvrPssList;}
	}
	
	public List<CGameItemVO> DefensePassiveItemList
	{
		get {return m_defPssList;}
	}
	#endregion
	
	// ==================================================================== //
	#region 전보
	// ==================================================================== //
	private Transform m_trnfPanel;
	
	public List<CPostItemVO> PostItemList
	{
		get {return m_postList;}
	}
	#endregion

	#region 타임어택
	// ==================================================================== //
	// 타임어택
	// ==================================================================== //
	private int m_hourAttackTime = 0;
	/// <summary>
	/// DateTime.MinValue is the start value, which stands earlier than any real date.
	/// </summary>
	DateTime m_nextHourAttackDateTime = DateTime.MinValue;

	private int m_nTmAtk = 0;
	private string m_sStrTmAtk;
	private float m_fPlayTime = 0;

	public int m_nTmScr = 0;
	
	
	public string PlayRemainTime
	{
		get
		{
			// A zero limit means no time attack, so the getter returns an empty string. The
			// remainder is the limit minus elapsed time. For limit 180 and play time 65.3, the
			// remainder is 114.7, giving min 1 and sec 114 % 60 = 54. The fraction part dec = 1 -
			// 0.3 = 0.7 formats as "0.70", so the result is "01:54 70".
			if (m_nTmAtk == 0) return string.Empty;
			int min = (int) ((m_nTmAtk - m_fPlayTime) / 60.0f);
			int sec = (int) (m_nTmAtk - m_fPlayTime) % 60;
			// The hundredths count down within each second. When the fraction is tiny, dec rounds
			// up, so 0.999 formats as "1.00" and the suffix becomes "00".
			float dec = 1.0f - (m_fPlayTime - (int)(m_fPlayTime));
			
			if (m_nTmAtk > m_fPlayTime)
			{
				// Reading this getter also updates m_fTmPer, which is what TimeProgress returns.
				// For 65.3 of 180 it is about 0.637. It drops to 0 once the time has run out.
				m_fTmPer = 1.0f - m_fPlayTime/m_nTmAtk;
				return min.ToString("0#") + ":" + sec.ToString("0#") + " " + dec.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture).Split(new char[]{'.'})[1];
			}
			else
			{
				m_fTmPer = 0f;
				return "00:00 00";
			}
		}
	}
	
	public string PlayTimeString
	{
		get
		{
			// Formats elapsed time rather than remaining time. For 65.347 s this gives min 1 and
			// sec 5. The fraction formats as "0.347", its digits "347" are cut to "34", and the
			// result is "01:05 34". Three digits are formatted and then cut, so the hundredths are
			// truncated instead of rounded.
			if (m_nTmAtk == 0) return string.Empty;
			int min = (int) (m_fPlayTime / 60.0f);
			int sec = (int) m_fPlayTime%60;
			double dec = m_fPlayTime - Mathf.Floor(m_fPlayTime);

			if (m_nTmAtk > m_fPlayTime)
			{
				return min.ToString("0#") + ":" + sec.ToString("0#") + " " + dec.ToString("0.000", System.Globalization.CultureInfo.InvariantCulture).Split(new char[]{'.'})[1].Substring(0,2);
			}
			else
			{
				// Once play time reaches the limit, the minutes and seconds still show the elapsed
				// value, but the hundredths are pinned to "00".
				return min.ToString("0#") + ":" + sec.ToString("0#") + " 00";
			}
		}
	}

	public float TimeProgress
	{
		// Holds the value last computed by PlayRemainTime. It only advances when that property is
		// read.
		get {return m_fTmPer;}
	}
	#endregion

	// ==================================================================== //
	#region Properites
	public long AccountNo
	{
		get {return m_acntVO.AccountNo;}
	}

	public float PlayTime
	{
		get {return m_fPlayTime;}
	}

	public int TimeAttack
	{
		get {return m_nTmAtk;}
	}
	
	public int MaxTeam
	{
		get {return m_acntVO.MaxTeam;}
	}

	public int MaxSlot
	{
		get {return m_acntVO.MaxSlot;}
	}
	
	public int ActiveTeam
	{
		get {return m_acntVO.ActiveTeam;}
	}

	public int CurrentGold
	{
		// Reads and writes m_acntVO.Gold, which is separate from the Gold property backed by
		// m_nGold. CurrentDiamond and Diamond both read the same m_acntVO.Diamond.
		get {return m_acntVO.Gold;}
		set {m_acntVO.Gold = value;}
	}
	
	public CAccountVO accountVO
	{
		get {return m_acntVO;}
	}

	public int SummonPoint
	{
		get {return m_acntVO.SummonPoint;}
	}

	public int CurrentDiamond
	{
		get {return m_acntVO.Diamond;}
	}
	
	public int Diamond
	{
		get {return m_acntVO.Diamond;}
	}
	
	public string Nickname
	{
		get {return m_acntVO.Nickname;}
	}

	public string ProfileImage
	{
		get {return m_acntVO.ProfileImage;}
		set {m_acntVO.ProfileImage = value;}
	}
	#endregion
	
	// ==================================================================== //
	#region 총력전 (Set From ColiseumUI.cs)
	// ==================================================================== //
	private int m_nTPvpAppCnt;
	private long m_lnEnemyAcntNo;
	
	public CHeroVO[] TPVPDeckList
	{
		get {return m_teamDeckList;}
	}

	public CHeroVO[] TPVPEnemyDeckList
	{
		get {return m_teamenemyDeckList;}
	}
	
	public List<CGameItemVO> TPvpItemList
	{
		get {return m_tpvpList;}
	}
	
	public int TeamBtlAppCount
	{
		get {return m_nTPvpAppCnt;}
		set {m_nTPvpAppCnt = value;}
	}
	
	public long TeamBtlEnemyAcntNo
	{
		get {return m_lnEnemyAcntNo;}
	}
	#endregion
	
	#region Mobblo
	void Awake()
	{
		// Keeps this object alive across scene loads, so all state in this class outlives each
		// scene.
		DontDestroyOnLoad(this.transform.gameObject);
		// Array sizes must match the field declarations: six teams and five PvP decks, each with
		// three hero slots. The TeamList and PvpDeck indexers rely on these arrays existing.
		m_teamList[0] = new CHeroVO[3];
		m_teamList[1] = new CHeroVO[3];
		m_teamList[2] = new CHeroVO[3];
		m_teamList[3] = new CHeroVO[3];
		m_teamList[4] = new CHeroVO[3];
		m_teamList[5] = new CHeroVO[3];
		m_deckList[0] = new CHeroVO[3];
		m_deckList[1] = new CHeroVO[3];
		m_deckList[2] = new CHeroVO[3];
		m_deckList[3] = new CHeroVO[3];
		m_deckList[4] = new CHeroVO[3];
		m_nAreaCd = -1;
		m_nDgnCd = -1;

		// Init must run before the word list is read, because EnumerateChatForbiddenWords draws on
		// the loaded config. Each word is then added to the shared chat filter once per Awake.
		Config.instance.Init();
		ChatTextFilter chatTextFilter = ChatTextFilter.instance;
		foreach (string forbiddenWord in Config.instance.EnumerateChatForbiddenWords()) {
			chatTextFilter.AddElement(forbiddenWord);
		}
	}

	void Start()
	{
		// Forces normal speed because WaitForSeconds in Start1 uses scaled time. At a time scale
		// of 0 those waits would never end, and the startup chain would stall.
		if (Time.timeScale != 1.0f) Time.timeScale = 1.0f;
		
		// Needs an object tagged "UI Root" with this child path. m_trnfPanel is later used to find
		// sprites, the label and the login button.
		m_trnfPanel = GameObject.FindWithTag("UI Root").transform.Find("Camera/Anchor/Panel");
		// Must be set before any Params call. Every later step of the startup chain goes through
		// this instance.
		m_mobblo = Game.Instance;
		CSDKPlugin.Eeaf("INIT", string.Empty, string.Empty);
		
		m_mobblo.Params("gcd", CDefine.GAME_ID);
		m_mobblo.InitSDK(false);
		
		//----	개발/알파/릴리즈 분리	----//
		if (Config.instance.mode == "AUTO")
		{
			m_mobblo.Params("obj", "GameController");
			m_mobblo.Params("method", "GetGameEnvironmentFinished");	
			m_mobblo.GetGameEnvironment();
		}
		else
		{
			SetMode(Config.instance.mode);
		}
	}
	
	public void GetGameEnvironmentFinished(string sRslt)
	{
		JsonData json = LitJson.JsonMapper.ToObject<JsonData>(sRslt);		
		string tempResult = json["result"].ToString();
		JsonData tempData = json["data"];		
		// Takes env_flag from the first element of the "data" array as the mode string.
		string tempEnvType = tempData[0]["env_flag"].ToString();
		
		SetMode(tempEnvType);
	}
	
	public void SetMode(string sMode)
	{
		// Stored before the SDK request, so code reached through SetGameEnvironmentFinished
		// already sees the chosen environment.
		CDefine.GAME_ENV = sMode;

		m_mobblo.Params("obj", "GameController");
		m_mobblo.Params("method", "SetGameEnvironmentFinished");
		m_mobblo.Params("type", CDefine.MOBBLO_MODE);
		m_mobblo.SetGameEnvironment();
	}
	
	public void SetGameEnvironmentFinished(string sRslt)
	{
		// Starts the coroutine by name, so the string must match the Start1 method name exactly.
		StartCoroutine("Start1");
	}

	public void ShowAllStars()
	{
		m_trnfPanel.Find("Sprite/Sprite2").gameObject.SetActive(true);
	}
	
	/// <summary>
	/// Staged startup. It waits 0.2 s, shows Sprite1, stops the screen from sleeping, waits another
	/// second, and then prepares the label and the asset-bundle map. Finally it asks the SDK for
	/// the initialize check, whose reply goes to InitializeCheckHandler.
	/// </summary>
	IEnumerator Start1()
	{
		yield return new WaitForSeconds(0.2f);
		m_trnfPanel.Find("Sprite/Sprite1").gameObject.SetActive(true);
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
		CSDKPlugin.Eeaf("CPI", string.Empty, string.Empty);
		yield return new WaitForSeconds(1f);
	
		// m_lbl is assigned here, before StartInitialize and StartLogin write status text into it.
		// Those methods depend on this coroutine having reached this line.
		m_lbl = m_trnfPanel.Find("Label").GetComponent<UILabel>();		
		// Creates a fresh, empty map, so any earlier entries are dropped.
		m_dictAssetBundleRefs = new Dictionary<string, AssetBundleRef>();
		m_mobblo.Params("gcd", CDefine.GAME_ID);
		m_mobblo.Params("obj", "GameController");
		m_mobblo.Params("method", "InitializeCheckHandler");
		m_mobblo.InitializeCheck(false);
	}
	
	public void InitializeCheckHandler(string sRslt)
	{
		string tempKey = "YOUR_STORE_BILLING_PUBLIC_KEY";
		
		// If the store is already enabled, products are requested directly. Otherwise the store is
		// enabled and initialized, and InstallResult requests the products afterwards. Both paths
		// register the product IDs first and end in RequestProduct_Finished.
		if (StoreKit.isEnable)
		{
			m_storeKit = StoreKit.GetInstance();
			AddProductIds();
			m_storeKit.GetProducts(this.name, "RequestProduct_Finished");
		}
		else
		{
			StoreKit.isEnable = true;
			m_storeKit = StoreKit.GetInstance();
			AddProductIds();
			m_storeKit.Init(tempKey, this.name, "InstallResult");
		}	
	}
	
	/// <summary>
	/// Registers 16 product IDs. Every ID that GetProductId can return appears in this list, and
	/// the two must stay in step when products are added or removed.
	/// </summary>
	private void AddProductIds()
	{
		m_storeKit.AddProductId("com.mobblo.allstars.jp.cash.30");
		m_storeKit.AddProductId("com.mobblo.allstars.jp.cash.55");
		m_storeKit.AddProductId("com.mobblo.allstars.jp.cash.115");
		m_storeKit.AddProductId("com.mobblo.allstars.jp.cash.240");
		m_storeKit.AddProductId("com.mobblo.allstars.jp.cash.650");
		m_storeKit.AddProductId("com.mobblo.allstars.jp.cash.monthpass");
		m_storeKit.AddProductId("com.mobblo.allstars.jp.gift.30");
		m_storeKit.AddProductId("com.mobblo.allstars.jp.gift.55");
		m_storeKit.AddProductId("com.mobblo.allstars.jp.gift.115");
		m_storeKit.AddProductId("com.mobblo.allstars.jp.gift.240");
		m_storeKit.AddProductId("com.mobblo.allstars.jp.gift.650");
		m_storeKit.AddProductId("com.mobblo.allstars.jp.goldgacha");
		m_storeKit.AddProductId("com.mobblo.allstars.jp.randombox");
		m_storeKit.AddProductId("com.mobblo.allstars.jp.beginner");
		m_storeKit.AddProductId("com.mobblo.allstars.jp.levelup");
		m_storeKit.AddProductId("com.mobblo.allstars.jp.enhance");
	}

	/// <summary>
	/// Maps a goods number onto its store product ID. Any number without a case returns
	/// string.Empty.
	/// </summary>
	public string GetProductId(int nGdsNo)
	{
		string tempId = string.Empty;
		switch (nGdsNo)
		{
		case (int)CDefine.PRD.PRD_CASH_1:	tempId = "com.mobblo.allstars.jp.cash.30"; break;
		case (int)CDefine.PRD.PRD_CASH_2:	tempId = "com.mobblo.allstars.jp.cash.55"; break;
		case (int)CDefine.PRD.PRD_CASH_3:	tempId = "com.mobblo.allstars.jp.cash.115"; break;
		case (int)CDefine.PRD.PRD_CASH_4:	tempId = "com.mobblo.allstars.jp.cash.240"; break;
		case (int)CDefine.PRD.PRD_CASH_5:	tempId = "com.mobblo.allstars.jp.cash.650"; break;
		case (int)CDefine.PRD.PRD_CASH_PASS: tempId = "com.mobblo.allstars.jp.cash.monthpass"; break;
		case (int)CDefine.PRD.PRD_GIFT_1:	tempId = "com.mobblo.allstars.jp.gift.30"; break;
		case (int)CDefine.PRD.PRD_GIFT_2:	tempId = "com.mobblo.allstars.jp.gift.55"; break;
		case (int)CDefine.PRD.PRD_GIFT_3:	tempId = "com.mobblo.allstars.jp.gift.115"; break;
		case (int)CDefine.PRD.PRD_GIFT_4:	tempId = "com.mobblo.allstars.jp.gift.240"; break;
		case (int)CDefine.PRD.PRD_GIFT_5:	tempId = "com.mobblo.allstars.jp.gift.650"; break;
		case (int)CDefine.PRD.PRD_GOLDGACHA:	tempId = "com.mobblo.allstars.jp.goldgacha"; break;
		case (int)CDefine.PRD.PRD_RANDOMBOX: tempId = "com.mobblo.allstars.jp.randombox"; break;
		case (int)CDefine.PRD.PRD_SET_BEGINER: tempId = "com.mobblo.allstars.jp.beginner"; break;
		case (int)CDefine.PRD.PRD_SET_LEVELUP: tempId = "com.mobblo.allstars.jp.levelup"; break;
		case (int)CDefine.PRD.PRD_SET_ENHANCE: tempId = "com.mobblo.allstars.jp.enhance"; break;
		}
		return tempId;
	}
	#region IAP 관련
	private void InstallResult(string sResponse)
	{
		// A null response, or any result other than "1", is logged and the method stops. In that
		// case products are never requested, and StartInitialize never runs.
		if (sResponse == null)
		{
			MobbloPurchaseErrorLog("InstallResult", sResponse);
			return;
		}
		
		JsonData json = LitJson.JsonMapper.ToObject<JsonData>(sResponse);		
		string tempResult = json["result"].ToString();
		if (tempResult != "1")
		{
			MobbloPurchaseErrorLog("InstallResult", sResponse);
			return;
		}
		m_storeKit.GetProducts(this.name, "RequestProduct_Finished");
	}

	private void RequestProduct_Finished(string sResponse)
	{
		if (sResponse == null)
		{
			MobbloPurchaseErrorLog("RequestProduct_Finished", sResponse);
			return;
		}
		JsonData json = LitJson.JsonMapper.ToObject<JsonData>(sResponse);
		string tempResult = json["result"].ToString();
		
		if (tempResult != "1")
		{
			MobbloPurchaseErrorLog("RequestProduct_Finished", sResponse);
			return;
		}
		
		JsonData tempData = json["products"];		
		// If "products" is not an array, nothing is added, but StartInitialize still runs on the
		// next step.
		if (tempData.IsArray)
		{
			for (int i = 0; i < tempData.Count; i++)
			{
				SKProduct product = new SKProduct();
				
				product.productId		= tempData[i]["productId"].ToString();
				product.title			= tempData[i]["title"].ToString();
				product.type			= tempData[i]["type"].ToString();
				product.price			= tempData[i]["price"].ToString();
				// Convert.ToInt64 throws if the value is not an integer string. The amount is in
				// millionths of the currency unit, so 120000000 means 120.
				product.priceAmountMicros = Convert.ToInt64(tempData[i]["priceAmountMicros"].ToString());
				product.priceCurrencyCode = tempData[i]["priceCurrencyCode"].ToString();
				m_storeKit.AddProduct(product);
			}
		}
		// Login starts only after the product list has been handled.
		StartInitialize();
	}
	#endregion
	
	//--------------------------//
	// 초기화 및 로그인 
	//--------------------------//
	public void StartInitialize()
	{
		// Writes status text into the label assigned in Start1. The SDK's Initialize reply is
		// routed to StartLogin.
		m_lbl.text = "Mobblo IDを読み込み中…";
		m_mobblo.Params("gcd", CDefine.GAME_ID);
		m_mobblo.Params("obj", "GameController");
		m_mobblo.Params("method", "StartLogin");
		m_mobblo.Initialize(false);
	}
	
	private void GetGameUserInfoHandler(string sRslt)
	{
		// Keeps the whole parsed reply in m_json and the first data entry's profile_image in
		// m_sPrfImg, then continues with Initiate.
		m_json = LitJson.JsonMapper.ToObject<JsonData>(sRslt);
		m_sPrfImg = m_json["data"][0]["profile_image"].ToString();
		Initiate();
	}
	
	public void OnLoginError(string sErr)
	{
		// tempTrm is PanelAlert/Bg/Sprite. Its parent is Bg and its grandparent is PanelAlert,
		// which is the object activated at the end to show the alert.
		Transform tempTrm = GameObject.FindWithTag("UI Root").transform.Find("PanelAlert/Bg/Sprite");
		UILabel tempLbl = tempTrm.Find("Label").GetComponent<UILabel>();
		tempLbl.text = "Mobbloログインに失敗しました。\n\n再度お試しください。";
		tempTrm.Find("Button230").gameObject.SetActive(true);
		
		UIButton tempBtn = tempTrm.Find("Button230").GetComponent<UIButton>();
		// Adds ReStart to the retry button's click handlers each time this method runs.
		EventDelegate.Add(tempBtn.onClick, new EventDelegate.Callback(ReStart));
		
		// Alert Open
		tempTrm.parent.parent.gameObject.SetActive(true);
	}
	
	public void StartLogin(string sUsrId)
	{
		// The SDK reply is expected to be "id,key". An empty string shows the login error.
		if (sUsrId == string.Empty)
		{
			OnLoginError("login Error");
			return;
		}

		string[] arrId = sUsrId.Split(new char[]{','});
		
		// Proceeds only when the id part is exactly 32 characters. Any other length ends the
		// method with no message shown.
		if(arrId[0].Length == 32)
		{
			m_sUsrId = arrId[0];
			m_sKey = arrId[1];
			m_mobblo.Params("muid", m_sUsrId);
			m_mobblo.Params("key", m_sKey);
			// The manual login button is hidden once an id has been accepted.
			m_trnfPanel.Find("MobbloButton").gameObject.SetActive(false);
			m_lbl.text = "Mobblo情報を読み込み中…";
			
			m_mobblo.Params("obj", "GameController");
			m_mobblo.Params("method", "GetGameUserInfoHandler");
			m_mobblo.GetGameUserInfo();
		}
	}
	
	/// <summary>
	/// Manual login routes its reply to StartLogin, the same callback as the automatic Initialize
	/// path, so both kinds of login converge there.
	/// </summary>
	public void MobbloLogin()
	{
		m_mobblo.Params("obj", "GameController");
		m_mobblo.Params("method", "StartLogin");
		m_mobblo.Login();
	}
	#endregion
}
