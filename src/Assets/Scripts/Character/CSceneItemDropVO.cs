/*
 * Describes one item drop for a monster type, with a count range and a SelectIndex threshold that
 * CSceneVO.GetRandomItemDrop compares against a roll.
 */
using UnityEngine;

public class CSceneItemDropVO {
	private string		m_sMonType;
	private int			m_nItemCd;
	private int			m_nCntMin;
	private int			m_nCntMax;
	private int			m_nSelIdx;
	
	public CSceneItemDropVO(string sMonType, int nItemCd, int nCntMin, int nCntMax, int nSelIdx) {
		this.m_sMonType = sMonType;
		this.m_nItemCd = nItemCd;
		this.m_nCntMin = nCntMin;
		this.m_nCntMax = nCntMax;
		this.m_nSelIdx = nSelIdx;
	}
	
	public string MonsterType 	{ get { return this.m_sMonType; } }
	public int ItemCode 		{ get { return this.m_nItemCd; } }
	public int MinCount 		{ get { return this.m_nCntMin; } }
	public int MaxCount 		{ get { return this.m_nCntMax; } }
	public int SelectIndex 		{ get { return this.m_nSelIdx; } }
	
	public int GetRandomCount() {
		// Unity's integer Random.Range excludes its maximum, so the +1 makes the count inclusive;
		// a min of 2 and max of 4 yields 2, 3 or 4.
		return Random.Range(this.m_nCntMin, this.m_nCntMax + 1);
	}
}
