/*
 * Holds a trap's placement (position, rotation and scale vectors) and the monsters attached to it.
 * Reset calls Reset on each monster in that list.
 */
using System.Collections.Generic;
using UnityEngine;

public class CTrapVO
{
    private int m_nTrpNo;
    private Vector3 m_v3Pos;
    private Vector3 m_v3Rot;
    private Vector3 m_v3Scl;
    private List<CMonsterVO> m_monList;

    public CTrapVO(int nTrpNo, Vector3 v3Pos, Vector3 v3Rot, Vector3 v3Scl)
    {
        m_nTrpNo = nTrpNo;
        m_v3Pos = v3Pos;
        m_v3Rot = v3Rot;
        m_v3Scl = v3Scl;
        // Starts empty; callers add monsters through MonsterList, which returns this same list.
        m_monList = new List<CMonsterVO>();
    }

    public List<CMonsterVO> MonsterList
    {
        get { return m_monList; }
    }

    public Vector3 Position
    {
        get { return m_v3Pos; }
    }

    public Vector3 Rotation
    {
        get { return m_v3Rot; }
    }

    public Vector3 Scale
    {
        get { return m_v3Scl; }
    }

    public void Reset()
    {
        for (int i = 0; i < m_monList.Count; i++)
        {
            m_monList[i].Reset();
        }
    }
}
