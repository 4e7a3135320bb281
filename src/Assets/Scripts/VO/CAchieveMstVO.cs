/************************************************
 *	업적 Master 완료 업적 VO클래스
 * **********************************************/

public class CAchieveMstVO
{
	/// <summary>
	/// All values are fixed at construction; the class exposes getters only.
	/// </summary>
	private int m_nAchvNo;		// 업적번호
    private int m_nCurLvl;      // 현재레벨
    private int m_nCurCnt;      // 현재횟수
    private string m_sStt;      // 수령여부
	private string m_sTit;		// 제목
	private int m_nItemCd;		// 보상아이템 코드
	private int m_nItemCnt;     // 보상아이템 수량
	private string m_sCnts;		// 내용: 599개 처치
    private int m_nType;        // 타입
    private int m_nCnd;			// 조건
	private int m_nAchvCnt;     // 달성횟수: 599
	
    /// <summary>
    /// Argument order differs from CAchieveVO and CAchieveDyVO, and neighbouring parameters such as
    /// item code and item count are plain ints, so swapped positional arguments compile without
    /// error.
    /// </summary>
    public CAchieveMstVO(int nAchvNo, int nCurLvl, int nCurCnt, string sStt, string sTit, int nItemCd
        , int nItemCnt, string sCnts, int nType, int nCnd, int nAchvCnt)
	{
        m_nAchvNo = nAchvNo;
        m_nCurLvl = nCurLvl;
        m_nCurCnt = nCurCnt;
        m_sStt = sStt;
        m_sTit = sTit;
        m_nItemCd = nItemCd;
        m_nItemCnt = nItemCnt;
        m_sCnts = sCnts;
        m_nType = nType;
        m_nCnd = nCnd;
        m_nAchvCnt = nAchvCnt;
	}

    public int AchieveNo
    {
        get { return m_nAchvNo; }
    }

    public int CurrentLevel
    {
        get { return m_nCurLvl; }
    }

    /// <summary>
    /// Returns the stored count as is, with no capping against AchieveCount as the other
    /// achievement VOs do.
    /// </summary>
    public int CurrentCount
    {
        get { return m_nCurCnt; }
    }

    public string Status
    {
        get { return m_sStt; }
    }

    public string Title
    {
        get { return m_sTit; }
    }

    public int ItemCode
    {
        get { return m_nItemCd; }
    }

    public int ItemCount
    {
        get { return m_nItemCnt; }
    }

    public int AchieveCount
    {
        get { return m_nAchvCnt; }
    }

    /// <summary>
    /// Returns the raw contents text; unlike CAchieveVO and CAchieveDyVO, a {0} placeholder is not
    /// replaced with the target count here.
    /// </summary>
    public string Contents
    {
        get { return m_sCnts; }
    }
}
