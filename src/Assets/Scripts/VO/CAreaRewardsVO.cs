/*
 * Area reward VO class
 */

public class CAreaRewardsVO
{
	private int m_nAreaCd;			// 지역코드
	private string m_sRcvYn;		// 수령여부
	
	public CAreaRewardsVO(int nAreaCd, string sRcvYn)
	{
		m_nAreaCd = nAreaCd;
		m_sRcvYn = sRcvYn;
	}
	
	public int AreaCode
	{
		get {return m_nAreaCd;}
	}
	
	/// <summary>
	/// Returns the receive flag string as passed in; no check or conversion to bool happens here.
	/// </summary>
	public string ReceiveYn
	{
		get {return m_sRcvYn;}
	}
}
