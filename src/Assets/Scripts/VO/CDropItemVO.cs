/// <summary>
/// Holds one dropped item's code, count, select index, rare value and name; only the count can
/// change after construction.
/// </summary>
public class CDropItemVO
{
	private int m_nItemCd;		// 아이템코드	__ 102: 소울파편, 103: 불가사리, 104: 나비넥타이, 105: 시계/젬, 106: 타조알
	private int m_nCnt;			// 아이템수량
	private int m_nSelIdx;		// 선택인덱스
	private int m_nRare;
	private string m_sItemNm;	// 아이템명

	public CDropItemVO(int nItemCd, int nCnt, int nSelIdx, int nRare, string sItemNm)
	{
		m_nItemCd = nItemCd;
		m_nCnt = nCnt;
		m_nSelIdx = nSelIdx;
		m_nRare = nRare;
		m_sItemNm = sItemNm;
	}
	
	public int ItemCode
	{
		get {return m_nItemCd;}
	}
	
	public int ItemCount
	{
		get {return m_nCnt;}
	}
	
	public int SelectIndex
	{
		get {return m_nSelIdx;}
	}
	
	public int Rare
	{
		get {return m_nRare;}
	}
	
	public string ItemName
	{
		get {return m_sItemNm;}
	}

    public void AddItemCount(int nCnt)
    {
        // Adds nCnt to the count with no bound check, e.g. 3 then AddItemCount(2) gives 5; a
        // negative nCnt lowers it.
        m_nCnt += nCnt;
    }
}
