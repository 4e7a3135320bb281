/*
 * Holds one limit-clear record: a number, three title strings and an image name, all fixed at
 * construction. Only IsNew can change afterwards; it starts false and callers set it.
 */
using UnityEngine;

public class CLimitClearVO {
	private int		m_nLmtNo;
	private string	m_sTit1;
	private string	m_sTit2;
	private string	m_sTit3;
	private string	m_sImg;
	
	private bool	m_bNew;
	
	public CLimitClearVO(int nLmtNo, string sTit1, string sTit2, string sTit3, string sImg) {
		this.m_nLmtNo = nLmtNo;
		this.m_sTit1 = sTit1;
		this.m_sTit2 = sTit2;
		this.m_sTit3 = sTit3;
		this.m_sImg = sImg;
	}
	
	public int LimitNo { get { return this.m_nLmtNo; } }
	public string Title1 { get { return this.m_sTit1; } }
	public string Title2 { get { return this.m_sTit2; } }
	public string Title3 { get { return this.m_sTit3; } }
	public string ImageName { get { return this.m_sImg; } }
	
	public bool IsNew { get { return this.m_bNew; } set { this.m_bNew = value; } }
}
