/*
 * Spawns a fixed set of monsters the first time an object tagged Player enters this trigger. Each
 * CMonsterVO gives a spawn position and is passed to the CMonster on a new copy of the Monster
 * prefab.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// トラップ: プレイヤーが入るとモンスターを出す (1回だけ)
/// </summary>
public class CGenerateMonster : MonoBehaviour
{
	#region Fields
	private List<CMonsterVO>	m_monList		= new List<CMonsterVO>();
	private bool				m_bGenerated	= false;
	#endregion

	#region Properties
	public List<CMonsterVO> MonsterList
	{
		get { return m_monList; }
		set { m_monList = value; }
	}
	#endregion

	#region Unity
	void OnTriggerEnter(Collider other)
	{
		if (m_bGenerated || other.tag != "Player")
		{
			return;
		}
		// This is set before spawning, so every later enter returns at the top and the list spawns
		// only once.
		m_bGenerated = true;

		Transform trnfMonPrf = Resources.Load("Monster", typeof(Transform)) as Transform;
		for (int i = 0; i < m_monList.Count; i++)
		{
			CMonsterVO vo = m_monList[i];

			Transform trnfMon = Instantiate(trnfMonPrf, vo.Position, Quaternion.identity) as Transform;
			CMonster monster = trnfMon.GetComponent<CMonster>();
			monster.Monster = vo;
		}
	}
	#endregion
}
