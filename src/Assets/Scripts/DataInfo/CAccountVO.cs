/*
 * Holds one player account decoded from the server's account row, and works out level, level
 * limits and cleared area and dungeon from the stored values. The constructor sets the fields that
 * only it owns (map position, profile image and both purchase lists) and then calls Update. Later
 * calls to Update can refresh the account from a new row without touching those fields. Columns
 * that hold lists arrive as ':'-joined strings: ParseFlags turns mission and guide flags into
 * arrays padded with "N", and ParseNoList turns purchase numbers into int lists. Level lookups go
 * through CGameProxy.Instance.AccountLevelManager and fall back to defaults when it is missing.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Player account (own or a friend's), built from the server's account row (fields split on \u0002):
///  0 accountNo, 1 userId, 2 accExpr, 3 gold, 4 diamond, 5 summonPoint, 6 maxSlot, 7 maxTeam, 8 postNo,
///  9 mercUseCnt, 10 nickname, 11 currentAreaNum (area*100+dungeon cleared), 12 mapCharPos, 13 profileImage,
///  14 missions (Y/N joined by ':'), 15 guides (Y/N by ':'), 16 purchased goods nos (by ':'), 17 mercRentCnt,
///  18 purchased event goods nos (by ':'), 19 mercRcvCnt, 20 activeTeam, 21 tutorial (Y/N), 22 sceneNo,
///  23 seconds since registration, 24 wings received (Y/N), 25 new dungeon (0/1), 26..28 last position x,y,z,
///  29 bgm (Y/N), 30 sound (Y/N), 31 reserved, 32 option flags
/// </summary>
public class CAccountVO
{
	#region Constants
	private const char SPLIT_LIST = ':';
	/// <summary>
	/// Flag arrays shorter than this are padded to this length, so entries 0 to 9 always exist.
	/// </summary>
	private const int MIN_FLAGS = 10;
	#endregion

	#region Variables
	private long m_lnAcntNo;
	private string m_sUsrId;
	private int m_nAccExpr;
	private int m_nGold;
	private int m_nDiamond;
	private int m_nSmnPt;
	private int m_nMaxSlot;
	private int m_nMaxTeam;
	private int m_nPostNo;
	private int m_nMercUseCnt;
	private string m_sNick;
	private int m_nCurAreaNum;
	private int m_nMapCharPos;
	private string m_sPrfImg;
	private string[] m_sArrMissions;
	private string[] m_sArrGuides;
	/// <summary>
	/// Both purchase lists start empty; the constructor replaces them, and after that only the Add
	/// methods change them.
	/// </summary>
	private List<int> m_purGdsList = new List<int>();
	private int m_nMercRentCnt;
	private List<int> m_purEvtList = new List<int>();
	private int m_nMercRcvCnt;
	private int m_nActTeam;
	private string m_sTuto;
	private int m_nScnNo;
	private int m_nRegElapsed;
	/// <summary>
	/// Time.realtimeSinceStartup at the moment m_nRegElapsed was set. The seconds since
	/// registration at a later moment equal m_nRegElapsed plus the difference between the two clock
	/// readings.
	/// </summary>
	private float m_fTimeForRegElapsed;
	private bool m_bRcvWings;
	private bool m_bNewDgn;
	private Vector3 m_vLastPos;
	private string m_sBGM;
	private string m_sSND;
	#endregion

	public CAccountVO(long lnAcntNo, string sUsrId, int nAccExpr, int nGold, int nDiamond, int nSmnPt, int nMaxSlot, int nMaxTeam, int nPostNo, int nMercUseCnt
					, string sNick, int nCurAreaNum, int nMapCharPos, string sPrfImg, string sMissions, string sGuides, string sPurGds, int nMercRentCnt, string sPurEvts
					, int nMercRcvCnt, int nActTeam, string sTuto, int nScnNo, int nRegElapsed, string sRcvWings, int nNewDgn
					, float fPosX, float fPosY, float fPosZ, string sBGM, string sSND, string sOpt)
	{
		this.m_nMapCharPos = nMapCharPos;
		this.m_sPrfImg = sPrfImg;
		// Duplicates in the incoming string are kept here; only the Add methods skip numbers that
		// are already listed.
		this.m_purGdsList = ParseNoList(sPurGds);
		this.m_purEvtList = ParseNoList(sPurEvts);

		Update(lnAcntNo, sUsrId, nAccExpr, nGold, nDiamond, nSmnPt, nMaxSlot, nMaxTeam, nPostNo, nMercUseCnt
			, sNick, nCurAreaNum, sMissions, sGuides, nMercRentCnt, nMercRcvCnt, nActTeam, sTuto, nScnNo, nRegElapsed, sRcvWings, nNewDgn
			, fPosX, fPosY, fPosZ, sBGM, sSND, sOpt);
	}

	#region Methods
	/// <summary>
	/// Refresh from a new account row (map position, profile image and purchases stay)
	/// </summary>
	public void Update(long lnAcntNo, string sUsrId, int nAccExpr, int nGold, int nDiamond, int nSmnPt, int nMaxSlot, int nMaxTeam, int nPostNo, int nMercUseCnt
					, string sNick, int nCurAreaNum, string sMissions, string sGuides, int nMercRentCnt, int nMercRcvCnt, int nActTeam, string sTuto, int nScnNo
					, int nRegElapsed, string sRcvWings, int nNewDgn, float fPosX, float fPosY, float fPosZ, string sBGM, string sSND, string sOpt)
	{
		this.m_lnAcntNo = lnAcntNo;
		this.m_sUsrId = sUsrId;
		this.m_nAccExpr = nAccExpr;
		this.m_nGold = nGold;
		this.m_nDiamond = nDiamond;
		this.m_nSmnPt = nSmnPt;
		this.m_nMaxSlot = nMaxSlot;
		this.m_nMaxTeam = nMaxTeam;
		this.m_nPostNo = nPostNo;
		this.m_nMercUseCnt = nMercUseCnt;
		this.m_sNick = sNick;
		this.m_nCurAreaNum = nCurAreaNum;
		this.m_sArrMissions = ParseFlags(sMissions);
		this.m_sArrGuides = ParseFlags(sGuides);
		this.m_nMercRentCnt = nMercRentCnt;
		this.m_nMercRcvCnt = nMercRcvCnt;
		this.m_nActTeam = nActTeam;
		this.m_sTuto = sTuto;
		this.m_nScnNo = nScnNo;
		this.m_nRegElapsed = nRegElapsed;
		this.m_fTimeForRegElapsed = Time.realtimeSinceStartup;
		// Only the exact string "Y" counts as received; null, "N" or "y" give false.
		this.m_bRcvWings = (sRcvWings == "Y");
		// Any positive value marks a new dungeon; 0 and negative values do not.
		this.m_bNewDgn = (nNewDgn > 0);
		this.m_vLastPos = new Vector3(fPosX, fPosY, fPosZ);
		this.m_sBGM = sBGM;
		this.m_sSND = sSND;
	}

	public bool IsGoodsPurchased(int nGdsNo)
	{
		return this.m_purGdsList.Contains(nGdsNo);
	}

	public void AddPurchasedGoodsNo(int nGdsNo)
	{
		// A number that is already in the list is ignored, so repeated adds leave a single entry.
		if (!this.m_purGdsList.Contains(nGdsNo)) this.m_purGdsList.Add(nGdsNo);
	}

	public bool IsEventPurchased(int nGdsNo)
	{
		return this.m_purEvtList.Contains(nGdsNo);
	}

	public void AddPurchasedEventNo(int nGdsNo)
	{
		if (!this.m_purEvtList.Contains(nGdsNo)) this.m_purEvtList.Add(nGdsNo);
	}

	// "Y:N:..." -> flags, at least MIN_FLAGS long ("N" for the missing ones)
	private static string[] ParseFlags(string sFlags)
	{
		// Null or empty input gives an empty array, which the padding below turns into ten "N"
		// entries.
		string[] sArr = string.IsNullOrEmpty(sFlags) ? new string[0] : sFlags.Split(SPLIT_LIST);
		// Arrays of ten or more entries are returned just as split, empty entries included.
		if (sArr.Length >= MIN_FLAGS) return sArr;

		string[] sArrFull = new string[MIN_FLAGS];
		for (int i = 0; i < MIN_FLAGS; i++)
		{
			// Example: "Y::Y" gives Y, N, Y followed by seven N, because an empty slot also
			// becomes "N".
			sArrFull[i] = (i < sArr.Length && sArr[i] != string.Empty) ? sArr[i] : "N";
		}
		return sArrFull;
	}

	// "1:5:12" -> numbers
	private static List<int> ParseNoList(string sNos)
	{
		List<int> list = new List<int>();
		if (string.IsNullOrEmpty(sNos)) return list;

		foreach (string sNo in sNos.Split(SPLIT_LIST))
		{
			int nNo;
			// Entries that are not integers are skipped, so "1:x:12" gives [1, 12].
			if (int.TryParse(sNo, out nNo)) list.Add(nNo);
		}
		return list;
	}
	#endregion

	#region Properties
	public long AccountNo
	{
		get { return this.m_lnAcntNo; }
	}

	public string UserId
	{
		get { return this.m_sUsrId; }
	}

	public string Nickname
	{
		get { return this.m_sNick; }
		set { this.m_sNick = value; }
	}

	public string ProfileImage
	{
		get { return this.m_sPrfImg; }
		set { this.m_sPrfImg = value; }
	}

	public int AccExperience
	{
		get { return this.m_nAccExpr; }
	}

	// player level from the account level table
	public int Level
	{
		get
		{
			CLevelManager lvlMngr = (CGameProxy.Instance == null) ? null : CGameProxy.Instance.AccountLevelManager;
			// Without the proxy or its manager the level reads as 1. With a manager, experience
			// below every row's TotalExperience also gives 1.
			return (lvlMngr == null) ? 1 : lvlMngr.GetLevel(this.m_nAccExpr);
		}
	}

	// limits of the current level
	public CAccountLevelVO AccountLevelVO
	{
		get
		{
			CLevelManager lvlMngr = (CGameProxy.Instance == null) ? null : CGameProxy.Instance.AccountLevelManager;
			// Null when the manager is missing, when the level has no row, or when the row is a
			// plain CLevelVO rather than a CAccountLevelVO.
			return (lvlMngr == null) ? null : lvlMngr.GetLevelVO(lvlMngr.GetLevel(this.m_nAccExpr)) as CAccountLevelVO;
		}
	}

	public int Gold
	{
		get { return this.m_nGold; }
		set { this.m_nGold = value; }
	}

	public int Diamond
	{
		get { return this.m_nDiamond; }
		set { this.m_nDiamond = value; }
	}

	public int SummonPoint
	{
		get { return this.m_nSmnPt; }
	}

	public int MaxSlot
	{
		get { return this.m_nMaxSlot; }
	}

	public int MaxTeam
	{
		get { return this.m_nMaxTeam; }
	}

	public int ActiveTeam
	{
		get { return this.m_nActTeam; }
		set { this.m_nActTeam = value; }
	}

	public int PostNo
	{
		get { return this.m_nPostNo; }
		set { this.m_nPostNo = value; }
	}

	// area*100 + dungeon of the last cleared dungeon (0: none)
	public int CurrentAreaNum
	{
		get { return this.m_nCurAreaNum; }
	}

	public int ClearAreaCode
	{
		// Integer division: 305 gives area 3 here and dungeon 5 below, and 0 gives 0 for both.
		get { return this.m_nCurAreaNum / 100; }
	}

	public int ClearDungeonCode
	{
		get { return this.m_nCurAreaNum % 100; }
	}

	// area*100 + dungeon where the character stands on the map
	public int MapCharacterPos
	{
		get { return this.m_nMapCharPos; }
		set { this.m_nMapCharPos = value; }
	}

	public bool IsNewDungeon
	{
		get { return this.m_bNewDgn; }
	}

	public string[] Missions
	{
		// Returns the stored array itself, so when a caller writes to its elements this account's
		// flags change until the next Update.
		get { return this.m_sArrMissions; }
	}

	public string[] Guides
	{
		get { return this.m_sArrGuides; }
	}

	public string Tutorial
	{
		get { return this.m_sTuto; }
		set { this.m_sTuto = value; }
	}

	public int SceneNo
	{
		get { return this.m_nScnNo; }
	}

	public Vector3 LastPosition
	{
		get { return this.m_vLastPos; }
	}

	public int MercUseCount
	{
		get { return this.m_nMercUseCnt; }
	}

	public int MercRentCount
	{
		get { return this.m_nMercRentCnt; }
	}

	public int MercRcvCount
	{
		get { return this.m_nMercRcvCnt; }
	}

	public bool IsReceivedWings
	{
		get { return this.m_bRcvWings; }
	}

	public string BGM
	{
		get { return this.m_sBGM; }
		set { this.m_sBGM = value; }
	}

	public string SOUND
	{
		get { return this.m_sSND; }
		set { this.m_sSND = value; }
	}

	// seconds since registration, as of timeForRegElapsedTime
	public int regElapsedTime
	{
		get { return this.m_nRegElapsed; }
	}

	public float timeForRegElapsedTime
	{
		get { return this.m_fTimeForRegElapsed; }
	}
	#endregion
}
