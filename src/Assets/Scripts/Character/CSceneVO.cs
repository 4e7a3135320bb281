/*
 * Holds one scene's settings: the names of the scene and its neighbours, two warp names with
 * positions, a time-attack value, and lists of sectors and item drops. The lists start empty and
 * are returned by reference for callers to fill. GetRandomItemDrop picks a drop for a given
 * monster type from those lists.
 */
using UnityEngine;
using System.Collections.Generic;

public class CSceneVO {
	private int							m_nScnNo;
	private string						m_sNm;
	private string						m_sScnNm;
	private string						m_sPrevScnNm;
	private string						m_sNextScnNm;
	private string						m_sWarp1;
	private Vector3						m_v3Pos1;
	private string						m_sWarp2;
	private Vector3						m_v3Pos2;
	
	private int							m_nTmAtk;
	
	private List<CSectorVO> 			m_secList = new List<CSectorVO>();
	private List<CSceneItemDropVO>		m_dropList = new List<CSceneItemDropVO>();
	
	public CSceneVO(int nScnNo, string sNm, string sScnNm, string sPrevScnNm, string sNextScnNm, string sWarp1, float fPos1X, float fPos1Y, float fPos1Z, string sWarp2, float fPos2X, float fPos2Y, float fPos2Z, int nTmAtk) {
		this.m_nScnNo = nScnNo;
		this.m_sNm = sNm;
		this.m_sScnNm = sScnNm;
		this.m_sPrevScnNm = sPrevScnNm;
		this.m_sNextScnNm = sNextScnNm;
		this.m_sWarp1 = sWarp1;
		this.m_v3Pos1 = new Vector3(fPos1X, fPos1Y, fPos1Z);
		this.m_sWarp2 = sWarp2;
		this.m_v3Pos2 = new Vector3(fPos2X, fPos2Y, fPos2Z);
		this.m_nTmAtk = nTmAtk;
	}
	
	public int							SceneNo 		{ get { return this.m_nScnNo; } }
	public List<CSectorVO>				SectorList 		{ get { return this.m_secList; } }
	public List<CSceneItemDropVO>		ItemDropList	{ get { return this.m_dropList; } }
	
	public string Name { get { return this.m_sNm; } }
	
	public string PrevWarpName { get { return this.m_sWarp1; } }
	public string NextWarpName { get { return this.m_sWarp2; } }
	
	public string PrevSceneName { get { return this.m_sPrevScnNm; } }
	public string NextSceneName { get { return this.m_sNextScnNm; } }
	
	public int TimeAttack { get { return this.m_nTmAtk; } }
	
	/// <summary>
	/// InitPosition is the position paired with the first warp.
	/// </summary>
	public Vector3 InitPosition { get { return this.m_v3Pos1; } }
	
	~CSceneVO() {
		this.m_secList.Clear();
		this.m_secList = null;
		
		this.m_dropList.Clear();
		this.m_dropList = null;
	}
	
	public CSceneItemDropVO GetRandomItemDrop(string sMonType) {
		List<CSceneItemDropVO> list = this.m_dropList.FindAll( delegate (CSceneItemDropVO itemDropVO) {
			return itemDropVO.MonsterType == sMonType;
		} );
		
		// The roll runs from 1 to 10000 inclusive, and each SelectIndex acts as a cumulative
		// threshold: the first matching entry in list order whose value reaches the roll wins.
		// With thresholds 3000 and 7000, a roll of 5000 picks the second. A roll above the highest
		// threshold returns null, as does a type with no entries.
		int nCalc = Random.Range(1, 10000 + 1);
		
		for(int i = 0; i < list.Count; i++) {
			if(list[i].SelectIndex >= nCalc) {
				return list[i];
			}
		}
		
		return null;
	}
}
