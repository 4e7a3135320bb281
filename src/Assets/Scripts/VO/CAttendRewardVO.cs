/*
 * Attend Reward VO class
 */

public class CAttendRewardVO
{
	private int m_nSeqNo;		// 일련번호
	private int m_nItemCd;		// 보상아이템 코드
	private int m_nCnt;			// 보상아이템 수량
	private string m_sSpcYn;	// 매 7일째 보상여부
	private string m_sItemNm;	// 보상아이템 명
	
	/// <summary>
	/// One attendance reward. SpcYn is returned as the raw flag string, not parsed.
	/// </summary>
	public CAttendRewardVO(int nSeqNo, int nItemCd, int nCnt, string sSpcYn, string sItemNm)
	{
		m_nSeqNo = nSeqNo;
		m_nItemCd = nItemCd;
		m_nCnt = nCnt;
		m_sSpcYn = sSpcYn;
		m_sItemNm = sItemNm;
	}
	
	public int SequenceNo
	{
		get {return m_nSeqNo;}
	}
	
	public int ItemCode
	{
		get {return m_nItemCd;}
	}
	
	public int Count
	{
		get {return m_nCnt;}
	}
	
	public string SpcYn
	{
		get {return m_sSpcYn;}
	}
	
	public string ItemName
	{
		get {return m_sItemNm;}
	}
}
