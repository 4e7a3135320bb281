/// <summary>
/// Holds an item's code, name and count. The count changes only through AddCount, which adds its
/// argument with no clamping, so a negative value lowers it.
/// </summary>
public class CItemVO
{
	#region Variables
	private int m_nItemCd;
	private string m_sItemNm;
    private int m_nCnt;
	#endregion

	public CItemVO(int nItemCd, string sItemNm, int nCnt)
	{
		this.m_nItemCd = nItemCd;
		this.m_sItemNm = sItemNm;
		this.m_nCnt = nCnt;
	}

	#region Properties
	public int ItemCode
	{
		get { return this.m_nItemCd; }
	}

	public string ItemName
	{
		get { return this.m_sItemNm; }
	}

	public int Count
	{
		get { return this.m_nCnt; }
	}

	#endregion

    public void AddCount(int nCnt)
    {
        m_nCnt += nCnt;
    }
}
