/*
 * Describes one spawn sector in a scene: its centre, radius, regen count and regen time range,
 * plus the monsters that can appear there. GetRandomMonster rolls 1 to 10000 against each
 * monster's cumulative SelectIndex and takes the first match in list order, returning null if none
 * reaches the roll.
 */
using UnityEngine;
using System.Collections.Generic;

public class CSectorVO {
	private int							m_nScnNo;
	private int							m_nSecNo;
	
	private Vector3						m_v3Center;
	private float						m_fRds;
	
	private List<CMonsterVO>			m_monList = new List<CMonsterVO>();
	
	private int							m_nRegenCnt;
	
	private int							m_nRegenMin;
	private int							m_nRegenMax;
	private int							m_nRegenTime;
	
	public CSectorVO(int nScnNo, int nSecNo, float fPosX, float fPosY, float fPosZ, float fRds, int nRegenCnt, int nRegenMin, int nRegenMax) {
		this.m_nScnNo = nScnNo;
		this.m_nSecNo = nSecNo;
		this.m_v3Center = new Vector3(fPosX, fPosY, fPosZ);
		this.m_fRds = fRds;
		this.m_nRegenCnt = nRegenCnt;
		
		this.m_nRegenMin = nRegenMin;
		this.m_nRegenMax = nRegenMax;
		// RegenTime is drawn once here, inclusive of both ends; GetRandomRegenTime draws a fresh
		// value on each call.
		this.m_nRegenTime = Random.Range(nRegenMin, nRegenMax + 1);
	}
	
	public List<CMonsterVO> MonsterList 	{ get { return this.m_monList; } }
	public Vector3 CenterPosition 			{ get { return this.m_v3Center; } }
	public float Radius 					{ get { return this.m_fRds; } }
	public int SectorNo						{ get { return this.m_nSecNo; } }
	public int RegenCount					{ get { return this.m_nRegenCnt; } }
	public int RegenTime 					{ get { return this.m_nRegenTime; } }
	
	public CMonsterVO GetRandomMonster() {
		int nCalc = Random.Range(1, 10000 + 1);	
		for(int i = 0; i < this.m_monList.Count; i++) {
			if(this.m_monList[i].SelectIndex >= nCalc) {				
				// The copy is made with bInit false, so its character data is set up only when
				// CMonsterVO.Init is called on it.
				return this.m_monList[i].Clone(false);
			}

		}
		
		return null;
	}
	
	public int GetRandomRegenTime() {
		return Random.Range(this.m_nRegenMin, this.m_nRegenMax + 1);
	}
}
