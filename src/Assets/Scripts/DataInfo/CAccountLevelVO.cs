/// <summary>
/// Player (account) level row: the level's experience plus the limits and the reward of that level.
/// Row: level, exp, accumulated exp, max magic, max use, max rent, max receive, reward item code, reward item count
/// </summary>
public class CAccountLevelVO : CLevelVO
{
	#region Variables
	private int m_nMaxMgcCnt;
	private int m_nMaxUseCnt;
	private int m_nMaxRentCnt;
	private int m_nMaxRcvCnt;
	private int m_nItemCd;
	private int m_nItemCnt;
	#endregion

	public CAccountLevelVO(int nLvl, int nExpr, int nAccExpr, int nMaxMgcCnt, int nMaxUseCnt, int nMaxRentCnt, int nMaxRcvCnt, int nItemCd, int nItemCnt)
		: base(nLvl, nExpr, nAccExpr)
	{
		this.m_nMaxMgcCnt = nMaxMgcCnt;
		this.m_nMaxUseCnt = nMaxUseCnt;
		this.m_nMaxRentCnt = nMaxRentCnt;
		this.m_nMaxRcvCnt = nMaxRcvCnt;
		this.m_nItemCd = nItemCd;
		this.m_nItemCnt = nItemCnt;
	}

	#region Properties
	// magic stones held at most at this level
	public int MaxMagicCount
	{
		get { return this.m_nMaxMgcCnt; }
	}

	// mercenary uses per day at this level
	public int MaxUseCount
	{
		get { return this.m_nMaxUseCnt; }
	}

	// mercenary rentals per day
	public int MaxRentCount
	{
		get { return this.m_nMaxRentCnt; }
	}

	// mercenary rewards received per day
	public int MaxRcvCount
	{
		get { return this.m_nMaxRcvCnt; }
	}

	// level-up reward
	public int ItemCode
	{
		get { return this.m_nItemCd; }
	}

	public int ItemCount
	{
		get { return this.m_nItemCnt; }
	}
	#endregion
}
