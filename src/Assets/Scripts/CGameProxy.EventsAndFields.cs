/*
 * Shared game-wide state for one scene-resident component: cached account, hero, item, shop, chat,
 * guild, battle and tutorial data, plus a large set of public events that other parts of the class
 * raise when operations complete. Instance finds the component in the scene the first time it is
 * needed, and before that lookup it installs a certificate check on ServicePointManager. Most
 * state is private fields with plain get/set wrappers that do no validation or copying. OnDestroy
 * runs the teardown: it unloads the asset bundles recorded in m_verList, empties and nulls most
 * collections, and clears the cached instance so a later access searches the scene again.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using ExitGames.Client.Photon.Chat;
using LitJson;

using System.Security.Cryptography.X509Certificates;
using System.Net.Security;	// SslPolicyError

using MobbloGameLib;

using GalbeNia;

using System.Net;
using System.Xml.XPath;


public partial class CGameProxy : MonoBehaviour, IChatClientListener
{
	/// <summary>
	/// Private constructor; callers reach the component through Instance, which looks up the one
	/// already in the scene rather than building one.
	/// </summary>
	private CGameProxy()
	{
	}

	/// <summary>
	/// Cached singleton; null until Instance finds a component, and reset to null by OnDestroy so
	/// the next access looks again.
	/// </summary>
	static CGameProxy instance = null;

	/// <summary>
	/// Lazy lookup. On first access, or after OnDestroy cleared the cache, it registers the
	/// certificate callback and then calls FindObjectOfType. If the scene holds no CGameProxy, the
	/// result is null, the cache stays null and the next access repeats both steps.
	/// </summary>
	public static CGameProxy Instance
	{
		get
		{
			if(instance == null)
			{
				// add by 20130313
				System.Net.ServicePointManager.ServerCertificateValidationCallback += 
					delegate(object p1, X509Certificate p2, X509Chain p3, SslPolicyErrors p4)
						{
							// An HTTPS handshake made through ServicePointManager passes only when
							// the policy check reports no error. A name mismatch, a chain error or
							// a missing remote certificate makes the connection fail.
							return p4 == SslPolicyErrors.None;
						};

				// `as` turns a type mismatch into null instead of throwing, so callers of Instance
				// must still handle a null result.
				instance = FindObjectOfType(typeof(CGameProxy)) as CGameProxy;
			}

			return instance;
		}
	}

	/// <summary>
	/// Not created at declaration, which is why OnDestroy checks it for null before clearing it.
	/// </summary>
	private Dictionary<string, AssetBundleRef> m_dictAssetBundleRefs;

	/// <summary>
	/// Cooldown length in seconds; every entry of coolTimes and healthCoolTimes starts from this
	/// value.
	/// </summary>
	public const float COOL_TIME_CHG_CHAR = 30f;
	/// <summary>
	/// Three cooldown entries, each starting at 30 seconds. The array is static, so its values are
	/// shared by every CGameProxy and survive this component's destruction.
	/// </summary>
	public static float[] coolTimes = new float[]
	{
		COOL_TIME_CHG_CHAR,
		COOL_TIME_CHG_CHAR,
		COOL_TIME_CHG_CHAR,
	};

	/// <summary>
	/// Same three-entry, 30-second layout as coolTimes, kept as a separate static array so the two
	/// sets can change independently.
	/// </summary>
	public static float[] healthCoolTimes = new float[]
	{
		COOL_TIME_CHG_CHAR,
		COOL_TIME_CHG_CHAR,
		COOL_TIME_CHG_CHAR,
	};

	/* Player info */
	private List<string> m_verList = new List<string>();
	private List<CAreaVO> m_areaList = new List<CAreaVO>();

	private CAccountVO m_acntVO;
	private List<CMonsterVO> m_monList = new List<CMonsterVO>();
	private List<CHeroVO> m_heroList = new List<CHeroVO>();
	private List<CDropItemVO> m_dropItemList = new List<CDropItemVO>();
	private List<CItemVO> m_invenList = new List<CItemVO>();
	private List<CGoodsVO> m_gdsList = new List<CGoodsVO>();
	
	private List<CShopEventVO> m_sevtList = new List<CShopEventVO>();
	
	private List<CMessageVO> m_msgList = new List<CMessageVO>();
	private List<CActiveItemVO> m_actList = new List<CActiveItemVO>();
	private List<CGameItemVO> m_pssList = new List<CGameItemVO>();
	private List<CGameItemVO> m_fvrPssList = new List<CGameItemVO>();
	private List<CGameItemVO> m_defPssList = new List<CGameItemVO>();
	private List<CUseGoodsVO> m_useList = new List<CUseGoodsVO>();
	private List<CGameItemVO> m_pvpList = new List<CGameItemVO>();
	private List<CGameItemVO> m_freePssList = new List<CGameItemVO>();
	private List<CPostItemVO> m_postList = new List<CPostItemVO>();
	
	private List<CCharacterVO> m_charList = new List<CCharacterVO>();
	/// <summary>
	/// Start at 1 and 2. They are used as indices, so any value stored here must stay within the
	/// bounds of what they index.
	/// </summary>
	private int m_n2ndHeroIdx = 1;
	private int m_n3rdHeroIdx = 2;
	




	private List<string> m_prevList = new List<string>();
	private float m_fCurTime = -1f;


	private List<int> m_fvrDropList = new List<int>();
	private List<string> m_fvr1stList = new List<string>();
	private List<int> m_defDropList = new List<int>();
	private int m_nShopIdx = 1;

	private UILabel m_lbl;
	private int m_nDownFiles;
	private int m_nDowndFiles;
	private bool m_bDown;
	private float m_fSec;

	private float m_fAccPlayTime;
	private float m_fIncExpr = 1f;
	private string m_sAchv30Yn = "N";

	
	
	/// <summary>
	/// Public fields on a MonoBehaviour are serialized by Unity, so a value saved in the scene or
	/// prefab replaces the 0 initializer when the component loads.
	/// </summary>
	public int TempGold = 0;
	public int TempJewel = 0;

	public int TempGdKey = 0;
	public int TempSvKey = 0;
	public int TempBrKey = 0;
	


	
	private WWW m_www;

	private CLevelManager m_lvlMngr;





    private bool m_bChkWing;


    UnityEngine.AssetBundle m_bndlLoading;

    /// <summary>
    /// Fixed three-slot arrays. Every slot starts null until filled, so readers must allow for
    /// empty slots.
    /// </summary>
    private CHeroVO[] m_arrFrndHero = new CHeroVO[3];
	private CHeroVO[] m_arrExPvp = new CHeroVO[3];
	private bool m_bExPvp = true;
	private int m_nMaxWing = 5;


	#region GUILD CHAT
	private List<string> m_chatGdMsgList = new List<string>();
	#endregion

	#region WORLD CHAT
	private List<string> m_chatWdMsgList = new List<string>();
	#endregion

	#region 용병
	/// <summary>
	/// Three single slots for the team, and nine slots in each 3 by 3 grid below. Both grid indices
	/// run 0 to 2, and all entries start null.
	/// </summary>
	private CHeroVO[] m_guildteamList = new CHeroVO[3];
	private CHeroVO[,] m_guilddeckList = new CHeroVO[3, 3];
	private CHeroVO[,] m_guildEnemydeckList = new CHeroVO[3, 3];
	private CHeroVO[] m_teamDeckList = new CHeroVO[3];
	private CHeroVO[] m_teamenemyDeckList = new CHeroVO[3];
	private List<CHeroVO> m_mercList = new List<CHeroVO>();
	/// <summary>
	/// -1 lies outside any list index, so it can be told apart from a real selection in m_mercList.
	/// </summary>
	private int m_nSelectedMercenaryIndex = -1;
	#endregion

	/// <summary>
	/// Two entries, both starting at 1.
	/// </summary>
	private int[] m_nShuffle = new int[] { 1, 1 };

	#region 6시 보너스 체크
    /// <summary>
    /// Kept as a pair: an integer value and a float recorded with it. The properties below read and
    /// write each one directly, with no conversion or range check.
    /// </summary>
    private int m_nElapsedTimeFromMidnight;
    private float m_fTimeForElapsedTimeFromMidnight;

    public int elaspedTimeFromMidnight
    {
        get
        {
            return m_nElapsedTimeFromMidnight;
        }
        set
        {
            m_nElapsedTimeFromMidnight = value;
        }
    }

    public float timeForElapsedTimeFromMidnight
    {
        get
        {
            return m_fTimeForElapsedTimeFromMidnight;
        }
        set
        {
            m_fTimeForElapsedTimeFromMidnight = value;
        }
    }
	#endregion

	#region 무료가챠
	/// <summary>
	/// Four values kept together. The properties below expose each one unchanged, so any limits,
	/// such as the current count not exceeding the maximum, must be enforced by the callers.
	/// </summary>
	private int m_nMaxFreeGiftCount;
	private int m_nCurrentFreeGiftCount;
	private int m_nLastFreeGiftElapsedTime;
	private float m_fTimeForLastFreeGiftElapsedTime;

	public int maxFreeGiftCount
	{
		get
		{
			return m_nMaxFreeGiftCount;
		}

		set
		{
			m_nMaxFreeGiftCount = value;
		}
	}

	public int currentFreeGiftCount
	{
		get
		{
			return m_nCurrentFreeGiftCount;
		}

		set
		{
			m_nCurrentFreeGiftCount = value;
		}
	}

	public int lastFreeGiftElapsedTime
	{
		get
		{
			return m_nLastFreeGiftElapsedTime;
		}

		set
		{
			m_nLastFreeGiftElapsedTime = value;
		}
	}

	public float timeForLastFreeGiftElapsedTime
	{
		get
		{
			return m_fTimeForLastFreeGiftElapsedTime;
		}
		
		set
		{
			m_fTimeForLastFreeGiftElapsedTime = value;
		}
	}
	#endregion

	#region 추가 옵션
	private List<CLimitClearVO> m_lmtClrList = new List<CLimitClearVO>();
	#endregion

	private List<CAreaRewardsVO> m_arRewdsList = new List<CAreaRewardsVO>();
	private List<CTipVO> m_tipList = new List<CTipVO>();

	/// <summary>
	/// Returns the live list, not a copy, so changes made by a caller change the proxy's own data.
	/// After OnDestroy the getter returns null.
	/// </summary>
	public List<CAreaRewardsVO> AreaRewardsList
	{
		get
		{
			return m_arRewdsList;
		}
	}

	private long m_lnLogNo;

	private float m_nOldTick;
	private long m_nGCd;


	private float m_fTick;
	private List<CGameItemVO> m_tpvpList = new List<CGameItemVO>();
	private float m_fTmPer = 1f;






	private string m_sKey = string.Empty;



	private string m_sNick = string.Empty;
	private string m_sPrfImg = string.Empty;
	private LitJson.JsonData m_json;


	private List<UnityEngine.Transform> m_scnList = new List<UnityEngine.Transform>();
	private bool m_bRe;

	/// <summary>
	/// Public and serialized like the Temp fields above, so scene values override the defaults.
	/// </summary>
	public int m_nOldTime;
	public int m_nOldDay;
	
	public bool m_bFreeGift;
	public int m_nFreeGiftTime;


	public int m_nRemainingTimeToMidnight;

	private List<CAttendRewardVO> m_attdRewdList = new List<CAttendRewardVO>();

	private bool m_bLvlUp;

	private long m_lnPlayNo;

	private List<CAchieveDyVO> m_achvDyList = new List<CAchieveDyVO>();

	// HTTP 전송 Retry Count
	private int m_nRetryCnt;
#region Chat
	string[] m_sArrChnlNm;
	private int m_nHisLen;
	/// <summary>
	/// Starts at 50, while m_nHisLen starts at 0 because it has no initializer.
	/// </summary>
	private int m_nHisLen2 = 50;

	private bool m_bPrivateChat;

	private int m_nChnl = 0;

	private int nPoolSec = 1;

	private CChatInput chatInput;
	private CChatInput chatInput2;
#endregion

#region Mail
	private int m_nMsgIdx;
#endregion

	private int m_nDefCd;
	private int m_nFvrCd;

	private UnityEngine.WWW m_profImg;

	/// <summary>
	/// Created at declaration, unlike m_json, which starts null and is only cleared when non-null.
	/// </summary>
	private LitJson.JsonData m_jNotiData = new LitJson.JsonData();

	private bool m_bEnOv;

	private CAreaVO m_areaTutorailVO;

	private bool m_bEvtDgn;

	private CShopEventVO m_shopEvtFVO;
	private CShopEventVO m_shopEvtEVO;
	private CShopEventVO m_shopEvtFixVO;

	private int m_nOldGold;
	private int m_nOldJewel;

	private int m_nHeroNo;
	private int m_nItemCd;

	private int m_nCurPvpArea;

	private long m_lnFreeNo;

	/// <summary>
	/// Old and current values kept in pairs, all starting at 0 until assigned.
	/// </summary>
	private int nOldMyAreaCd = 0;
	private int nOldMyDgnCd = 0;
	private int nCurMyAreaCd = 0;
	private int nCurMyDgnCd = 0;

	private bool m_bNewPost = false;


	private long m_lnSmnNo = 0;

	private long lnNow = 0;
	private long lnUntil = 0;
	
	#region Guild Battle
	private CGuildBtlAccountVO[] m_arrGuildBtlEnemyAcnt = new CGuildBtlAccountVO[3];
	private CGuildBtlAccountVO[] m_arrGuildBtlAcnt = new CGuildBtlAccountVO[3];

	#endregion




	private int m_nAlarm = 0;

	private CGuildBdVO m_bd3;
	private CGuildBdVO m_bd4;

#region Guadild Dungeon
#endregion

	#region SOCIAL
	/// <summary>
	/// Photon Chat client. The class implements IChatClientListener, the callback interface that
	/// client reports connection and message events through.
	/// </summary>
	private ChatClient m_chatClient; 
	#endregion
	
#region SCENE
	private int m_nScn = -1;
#endregion

#region TUTORIAL
	private List<CHeroVO> m_TutoHeroList = new List<CHeroVO>();
	/// <summary>
	/// Each tutorial step counter starts at -1 and is exposed unchanged through the Tuto properties
	/// below.
	/// </summary>
	private int m_nTutoChgStep = -1;
	private int m_nTutoEnchStep = -1;
	private int m_nTutoCompStep = -1;
	private int m_nTutoEqmtStep = -1;

	private int m_nGuideDgn = -1;
#endregion

#region StoreKit
	#endregion

/// <summary>
/// Its backing field m_nRewdSel is declared after the property, which C# allows; it starts at 0.
/// </summary>
public int RewardsSelectedIndex
{
	get
	{
		return m_nRewdSel;
	}

	set
	{
		m_nRewdSel = value;
	}
}

private int m_nRewdSel;

public int GuideDungeon
{
	get
	{
		return m_nGuideDgn;
	}

	set
	{
		m_nGuideDgn = value;
	}
}

public long ReqGuildCode
{
	get
	{
		return m_lnReqGCd;
	}

	set
	{
		m_lnReqGCd = value;
	}
}

/// <summary>
/// Starts at -1 and, like the other -1 defaults below, is returned as-is until something assigns
/// it.
/// </summary>
private long m_lnReqGCd = -1;
#region Transaction Number
public long TrnNo
{
	get
	{
		return m_TrnNo;
	}
	
	set
	{
		m_TrnNo = value;
	}
}

/// <summary>
/// Starts at -1. TrnNo sets and returns it without checks.
/// </summary>
private long m_TrnNo = -1;
#endregion

#region Received Log Number
public long ReceivedLogNo
{
	get
	{
		return m_lnReceivedLogNo;
	}

	set
	{
		m_lnReceivedLogNo = value;
	}
}

private long m_lnReceivedLogNo = -1;
#endregion

#region Selected PackageList Index
public int SelectedGdsNo
{
	get
	{
		return m_nSelectedGdsNo;
	}

	set
	{
		m_nSelectedGdsNo = value;
	}
}

/// <summary>
/// Starts at -1, outside any list index, until a selection is stored.
/// </summary>
private int m_nSelectedGdsNo = -1;
#endregion

#region Tutorial
public int TutoChgStep
{
	get
	{
		return m_nTutoChgStep;
	}

	set
	{
		m_nTutoChgStep = value;
	}
}

public int TutoEqmtStep
{
	get
	{
		return m_nTutoEqmtStep;
	}
	
	set
	{
		m_nTutoEqmtStep = value;
	}
}

public int TutoEnchStep
{
	get
	{
		return m_nTutoEnchStep;
	}
	
	set
	{
		m_nTutoEnchStep = value;
	}
}

public int TutoCompStep
{
	get
	{
		return m_nTutoCompStep;
	}
	
	set
	{
		m_nTutoCompStep = value;
	}
}

public long SummonNumber
{
	get
	{
		return m_lnSmnNo;
	}
	
	set
	{
		m_lnSmnNo = value;
	}
}


/// <summary>
/// Read-write from outside, while ShopEventF and ShopEventE below are read-only, so those two can
/// only be assigned from inside the class.
/// </summary>
public CShopEventVO FixMonth
{
	get
	{
		return m_shopEvtFixVO;
	}
	
	set
	{
		m_shopEvtFixVO = value;
	}
}

public CShopEventVO ShopEventF
{
	get
	{
		return m_shopEvtFVO;
	}
}

public CShopEventVO ShopEventE
{
	get
	{
		return m_shopEvtEVO;
	}
}

public bool IsLevelUp
{
	get
	{
		return m_bLvlUp;
	}
	
	set
	{
		m_bLvlUp = value;
	}
}
#endregion

public CGuildBdVO Building3
{
	get
	{
		return m_bd3;
	}
	
	set
	{
		m_bd3 = value;
	}
}

public CGuildBdVO Building4
{
	get
	{
		return m_bd4;
	}
	
	set
	{
		m_bd4 = value;
	}
}

/// <summary>
/// Unity calls this when the component is destroyed, including when its scene unloads. Bundles are
/// unloaded first because the loop reads m_verList, which is cleared and nulled further down. The
/// steps then release the data, and instance is reset last.
/// </summary>
private void OnDestroy()
{
	// unload asset bundles
	for (int i = 0; i < m_verList.Count; i++)
	{
		string[] arrVer = m_verList[i].Split(new char[] { '\u0002' });
		
		Unload(CDefine.AST_BDL_URL + arrVer[0], int.Parse(arrVer[2]), true);
	}
	
	// Guarded because the dictionary may never have been created.
	if (m_dictAssetBundleRefs != null)
	{
		m_dictAssetBundleRefs.Clear();
		m_dictAssetBundleRefs = null;
	}
	
	// release data
	m_verList.Clear(); m_verList = null;
	
	// Each list is emptied and its field nulled. Any later call that touches these fields on this
	// object throws NullReferenceException instead of seeing an empty list.
	m_areaList.Clear(); m_areaList = null;
	
	m_monList.Clear(); m_monList = null;
	
	m_heroList.Clear(); m_heroList = null;

	m_acntVO = null;

	// Nulled without Clear, unlike the lists around it.
	m_teamList = null;
	
	m_dropItemList.Clear(); m_dropItemList = null;
	
	m_invenList.Clear(); m_invenList = null;
	
	m_gdsList.Clear(); m_gdsList = null;

	m_msgList.Clear(); m_msgList = null;
	
	m_actList.Clear(); m_actList = null;
	
	m_pssList.Clear(); m_pssList = null;

	m_charList.Clear(); m_charList = null;
	
	m_postList.Clear(); m_postList = null;
	
	m_prevList.Clear(); m_prevList = null;
	
	m_fvrDropList.Clear(); m_fvrDropList = null;

	m_fvr1stList.Clear(); m_fvr1stList = null;

	// json data free
	if (m_json != null)
	{
		// Guarded because m_json has no initializer and may still be null.
		m_json.Clear();
		m_json = null;
	}

	// noGmFrnds
	if (m_noGmFrnds != null)
	{
		m_noGmFrnds.Clear();
		m_noGmFrnds = null;
	}
	
	// gmFrnds
	if (m_gmFrnds != null)
	{
		m_gmFrnds.Clear();
		m_gmFrnds = null;
	}
	
	// The list fields from here on are cleared without a null check, so teardown relies on each
	// still holding the list it was initialized with.
	m_defPssList.Clear(); m_defPssList = null;
	
	m_defDropList.Clear(); m_defDropList = null;
	
	m_lmtClrList.Clear(); m_lmtClrList = null;
	
	m_pvpList.Clear(); m_pvpList = null;
	
	m_freePssList.Clear(); m_freePssList = null;
	
	m_mercList.Clear(); m_mercList = null;
	
	m_attdRewdList.Clear(); m_attdRewdList = null;
	
	// Manager references are dropped, not cleaned up; their own teardown is not triggered from
	// here.
	m_lvlMngr = null;
	
	m_acntLvlMngr = null;
	
	#region WORLD CHAT
	m_chatWdMsgList.Clear(); m_chatWdMsgList = null;
	#endregion
	
	#region GUILD CHAT
	m_chatGdMsgList.Clear(); m_chatGdMsgList = null;
	#endregion

	m_arRewdsList.Clear(); m_arRewdsList = null;

	m_tipList.Clear(); m_tipList = null;

	m_tpvpList.Clear(); m_tpvpList = null;

	// Done last so the next Instance access searches the scene again and registers the certificate
	// callback again.
	instance = null;
}

/// <summary>
/// Completion notifications, each declared with its own delegate type. A C# event is null until a
/// handler subscribes, so raising one without a subscriber needs a null check. Subscribers that
/// live longer than this component keep their handlers attached unless they unsubscribe.
/// </summary>
public event DungeonFinishDelegate DungeonFinish;
public event DungeonAllFinishDelegate DungeonAllFinished;
public event SaveGameFinishDelegate SaveGameFinished;
public event ExchangeHeroesFinishDelegate ExchangeHeroesFinish;
public event EnchantHeroFinishDelegate EnchantHeroFinish;
public event SummonHeroFinishDelegate SummonHeroFinish;
public event ComposeHeroFinishDelegate ComposeHeroFinish;
public event UpdateResourceDelegate UpdateResource;
public event SellHeroFinishDelegate SellHeroFinish;
public event MakeStoneFinishDelegate MakeStoneFinish;
public event BuyGoldFinishDelegate BuyGoldFinish;
public event BuyInAppItemFinishDelegate BuyInAppItemFinish;
public event BuyMagicFinishDelegate BuyMagicFinish;
public event BuyWingFinishDelegate BuyWingFinish;
public event BuyExtendFinishDelegate BuyExtendFinish;
public event EquipJewelFinishDelegate EquipJewelFinish;
public event SellJewelFinishDelegate SellJewelFinish;
public event RulerOfDungeonFinishDelegate RulerOfDungeonFinish;
public event UpdateMessageDelegate UpdateMessage;
public event UpdateChatMessageDelegate UpdateChatMessage;
public event ActiveItemFinishDelegate ActiveItemFinish;
public event UseActiveItemFinishDelegate UseActiveItemFinish;
public event GetRulerInfoFinishDelegate GetRulerInfoFinish;
public event UpdatePostBoxDelegate UpdatePostBox;
public event GetPostBoxListFinishDelegate GetPostBoxListFinish;
public event GetPostBoxListReceiveFinishDelegate GetPostBoxListReceiveFinish;
public event GetCharacterListFinishDelegate GetCharacterListFinish;
public event GetCharacterSkillListFinishDelegate GetCharacterSkillListFinish;
public event ContinuePlayFinishDelegate ContinuePlayFinish;
public event ChangeNicknameFinishDelegate ChangeNicknameFinish;
public event SaveFeverAreaFinishDelegate SaveFeverAreaFinish;
public event GetFeverFirstRankerFinishDelegate GetFeverFirstRankerFinish;
public event SPointFinishDelegate SPointFinish;
public event AddSPointFinishDelegate AddSPointFinish;
public event GetAccountAchieveListFinishDelegate GetAccountAchieveListFinish;
public event GetAccountAchieveRewardsCountFinishDelegate GetAccountAchieveRewardsCountFinish;
public event ReceiveAccountAchieveRewardsFinishDelegate ReceiveAccountAchieveRewardsFinish;
public event StartAchieveFinishDelegate StartAchieveFinish;
public event GetDefenseTop3RankerFinishDelegate GetDefenseTop3RankerFinish;
public event SaveDefenseAreaFinishDelegate SaveDefenseAreaFinish;
public event GetRankingListFinishDelegate GetRankingListFinish;
/// <summary>
/// A general-purpose completion event, kept separate from the operation-specific ones above and
/// below it.
/// </summary>
public event FinishDelegate Finish;
public event TutorialFinishDelegate TutorialFinish;
public event UseGoodsUpdateDelegate UseGoodsUpdate;
public event FriendInfoFinishDelegate FriendInfoFinish;
public event SelectEquipmentFinishDelegate SelectEquipmentFinish;
public event AddFriendFinishDelegate AddFriendFinish;
public event DelFriendFinishDelegate DelFriendFinish;
public event GetFriendsListFinishDelegate GetFriendsListFinish;
public event GetFriendsListByNicknameFinishDelegate GetFriendsListByNicknameFinish;
public event GetPvpInfoFinishDelegate GetPvpInfoFinish;
public event GetPvpHeroListFinishDelegate GetPvpHeroListFinish;
public event GetPvpRewardsListFinishDelegate GetPvpRewardsListFinish;
public event GetPvpRankingListFinishDelegate GetPvpRankingListFinish;
public event RemovePvpDeckFinishDelegate RemovePvpDeckFinish;
public event ChangePvpDeckFinishDelegate ChangePvpDeckFinish;
public event StartPvpFinishDelegate StartPvpFinish;
public event SavePvpResultFinishDelegate SavePvpResultFinish;
public event SupportHeroFinishDelegate SupportHeroFinish;
public event SummonFriendHeroFinishDelegate SummonFriendHeroFinish;
public event GetSceneInfoFinishDelegate GetSceneInfoFinish;
public event GetFreeBattleInfoFinishDelegate GetFreeBattleInfoFinish;
public event SaveFreePlayFinishDelegate SaveFreePlayFinish;
public event SelectKeyRewardFinishDelegate SelectKeyRewardFinish;
public event UpgradeActiveSkillFinishDelegate UpgradeActiveSkillFinish;
public event UpdMissionFinishDelegate UpdMissionFinish;
public event UpdGuideFinishDelegate UpdGuideFinish;
public event GetAchieveDailyListFinishDelegate GetAchieveDailyListFinish;
public event ReceiveAchieveDailyRewardFinishDelegate ReceiveAchieveDailyRewardFinish;
public event EnterFreeBattleFinishDelegate EnterFreeBattleFinish;
public event GetEventsInfoFinishDelegate GetEventsInfoFinish;
public event RandomLevelUpFinishDelegate RandomLevelUpFinish;

// Guild
public event GetGuildRcmdListFinishDelegate GetGuildRcmdListFinish;
/// <summary>
/// Guild events follow the same pattern as the ones above; each is declared with its own delegate
/// type, so handler signatures differ per event.
/// </summary>
public event GetGuildAppListByAcntFinishDelegate GetGuildAppListByAcntFinish;
public event FindGuildByNameFinishDelegate FindGuildByNameFinish;
public event AppGuildFinishDelegate AppGuildFinish;
public event DelGuildAppFinishDelegate DelGuildAppFinish;
public event GetGuildInfoFinishDelegate GetGuildInfoFinish;
public event MakeGuildErrorDelegate MakeGuildError;
public event ChangeGuildFinishDelegate ChangeGuildFinish;
public event ChangeNoticeTopFinishDelegate ChangeNoticeTopFinish;
public event AddGuildNoticeFinishDelegate AddGuildNoticeFinish;
public event UpdGuildNoticeFinishDelegate UpdGuildNoticeFinish;
public event DismissGuildFinishDelegate DismissGuildFinish;
public event GetGuildMemListFinishDelegate GetGuildMemListFinish;
public event GetGuildAppListFinishDelegate GetGuildAppListFinish;
public event EjectGuildMemberFinishDelegate EjectGuildMemberFinish;
public event DelegateGuildMasterFinishDelegate DelegateGuildMasterFinish;
public event WithdrawGuildMemberFinishDelegate WithdrawGuildMemberFinish;
public event ApproveGuildMemberFinishDelegate ApproveGuildMemberFinish;
public event RejectGuildMemberFinishDelegate RejectGuildMemberFinish;
public event GetGuildAttendFinishDelegate GetGuildAttendFinish;
public event AddGuildAttendFinishDelegate AddGuildAttendFinish;
public event GuildErrorFinishDelegate GuildErrorFinish;
public event GetGuildBdListFinishDelegate GetGuildBdListFinish;
public event UpgradeGuildBdFinishDelegate UpgradeGuildBdFinish;
public event GetGuildBdActInfoFinishDelegate GetGuildBdActInfoFinish;
public event ActivateGuildBdFinishDelegate ActivateGuildBdFinish;

// 클랜 테마 처리
public event GetGuildBdThemeInfoFinishDelegate GetGuildBdThemeInfoFinish;
public event AddGuildBdThemePossFinishDelegate AddGuildBdThemePossFinish;
public event UpdGuildBdThemePossFinishDelegate UpdGuildBdThemePossFinish;

// 클랜 테마 갱신 영역
public event GetGuildBdRenewInfoFinishDelegate GetGuildBdRenewInfoFinish;

// (After 2014.09.19)
public event GetMyInfoFinishDelegate GetMyInfoFinish;
public event ReceivePostAllItemsFinishDelegate ReceivePostAllItemsFinish;
public event BuyCharacterFinishDelegate BuyCharacterFinish;
public event ReceiveAreaRewardsFinishDelegate ReceiveAreaRewardsFinish;
public event GetAccountMasterAchieveListFinishDelegate GetAccountMasterAchieveListFinish;
public event ReceiveMasterAchieveRewardsFinishDelegate ReceiveMasterAchieveRewardsFinish;
public event GetEventDungeonRankListFinishDelegate GetEventDungeonRankListFinish;
public event GetGameUserNotiInfoFinishDelegate GetGameUserNotiInfoFinish;
public event CancelComposedHeroFinishDelegate CancelComposedHeroFinish;
public event AddComposeHeroCompleteFinishDelegate AddComposeHeroCompleteFinish;

// Guild Battle
public event GetGuildBtlInfoFinishDelegate GetGuildBtlInfoFinish;
public event UpdGuildBtlDeckFinishDelegate UpdGuildBtlDeckFinish;
public event DelGuildBtlDeckFinishDelegate DelGuildBtlDeckFinish;
public event GetGuildBtlMemRewardListFinishDelegate GetGuildBtlMemRewardListFinish;
public event GetGuildBtlRewardListFinishDelegate GetGuildBtlRewardListFinish;
public event GetGuildBtlPerRewardListFinishDelegate GetGuildBtlPerRewardListFinish;
public event GetGuildBtlAcntCntrbListFinishDelegate GetGuildBtlAcntCntrbListFinish;
public event GetGuildBtlRank30FinishDelegate GetGuildBtlRank30Finish;
public event StartGuildBtlFinishDelegate StartGuildBtlFinish;
public event UpdGuildBtlAcntShflFinishDelegate UpdGuildBtlAcntShflFinish;
public event SaveGuildBtlResultFinishDelegate SaveGuildBtlResultFinish;

// Guild Invite
public event GetGuildInviteCntFinishDelegate GetGuildInviteCntFinish;
public event GetGuildInviteVisitFinishDelegate GetGuildInviteVisitFinish;
public event AddGuildInviteFinishDelegate AddGuildInviteFinish;
public event AcceptGuildInviteFinishDelegate AcceptGuildInviteFinish;
public event DelGuildInviteFinishDelegate DelGuildInviteFinish;
public event GetGuildInviteFinishDelegate GetGuildInviteFinish;

// Team Battle
public event AddTeamBtlInfoFinishDelegate AddTeamBtlInfoFinish;
/// <summary>
/// Team battle events. Their handlers are independent of the guild battle events above, even where
/// the operations have similar names.
/// </summary>
public event UpdTeamBtlDeckFinishDelegate UpdTeamBtlDeckFinish;
public event DelTeamBtlDeckFinishDelegate DelTeamBtlDeckFinish;
public event GetTeamBtlRank50FinishDelegate GetTeamBtlRank50Finish;
public event GetTeamBtlRewardsListFinishDelegate GetTeamBtlRewardsListFinish;
public event StartTeamBtlFinishDelegate StartTeamBtlFinish;
public event SaveTeamBtlFinishDelegate SaveTeamBtlFinish;
public event RenounceTeamBtlFinishDelegate RenounceTeamBtlFinish;
}
