/*
 * Holds one reward entry from a log: sequence number, item code, count and weight, all fixed at
 * construction. SelectedNo is the only mutable field; it starts at 0 and callers set it.
 */
using UnityEngine;

public class CRewardVO {
	private long						m_lnLogNo;
	private int							m_nSeqNo;
	private int							m_nItemCd;
	private int							m_nCnt;
	private int							m_nWght;
	private int							m_nSel;
	
	public CRewardVO(long lnLogNo, int nSeqNo, int nItemCd, int nCnt, int nWght) {
		this.m_lnLogNo = lnLogNo;
		this.m_nSeqNo = nSeqNo;
		this.m_nItemCd = nItemCd;
		this.m_nCnt = nCnt;
		this.m_nWght = nWght;
		this.m_nSel = 0;
	}
	
	public long LogNo { get { return this.m_lnLogNo; } }
	public int SequenceNo { get { return this.m_nSeqNo; } }
	public int ItemCode { get { return this.m_nItemCd; } }
	public int Count { get { return this.m_nCnt; } }
	public int SelectedNo { get { return this.m_nSel; } set { this.m_nSel = value; } }
	public int Weight { get { return this.m_nWght; } }
}
