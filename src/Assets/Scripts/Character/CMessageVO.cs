/*
 * Holds one message record as a registration number, a dv code, contents text and a RollYn string,
 * all set once in the constructor and exposed read-only.
 */
using UnityEngine;

public class CMessageVO {
	private long	m_lnRegNo;
	private int		m_nDv;
	private string	m_sCnts;
	private string	m_sRollYn;
	
	public CMessageVO(long lnRegNo, int nDv, string sCnts, string sRollYn) {
		this.m_lnRegNo = lnRegNo;
		this.m_nDv = nDv;
		this.m_sCnts = sCnts;
		this.m_sRollYn = sRollYn;
	}
	
	public long RegNo { get { return this.m_lnRegNo; } }
	public int dv { get { return this.m_nDv; } }
	public string Contents { get { return this.m_sCnts; } }
	public string RollYn { get { return this.m_sRollYn; } }
}
