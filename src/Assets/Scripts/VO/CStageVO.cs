/*
 * Holds one stage's fixed settings (stage code, scene name, warp names and player start position)
 * plus lists of obstacles, traps and monsters. The lists are exposed by reference, so callers fill
 * and edit them in place. Reset calls Reset on every monster, then on every trap.
 */
using System.Collections.Generic;
using UnityEngine;

public class CStageVO
{
    private int m_nStgCd;
    private int m_nOrdr;
    private string m_sScnNm;
    private string m_sFrWrp;
    private string m_sToWrp;
    private Vector3 m_v3CharInitPos;

    private List<string> m_obstList;
    private List<CTrapVO> m_trpList;
    private List<CMonsterVO> m_monList;

    public CStageVO(int nStgCd, int nOrdr, string sScnNm, string sFrWrp, string sToWrp, Vector3 v3Pos)
    {
        m_nStgCd = nStgCd;
        m_nOrdr = nOrdr;
        m_sScnNm = sScnNm;
        m_sFrWrp = sFrWrp;
        m_sToWrp = sToWrp;
        m_v3CharInitPos = v3Pos;

        // Created here so the list getters never return null, even for a stage with no content.
        m_obstList = new List<string>();
        m_trpList = new List<CTrapVO>();
        m_monList = new List<CMonsterVO>();
    }

    public int StageCode
    {
        get { return m_nStgCd; }
    }

    public string SceneName
    {
        get { return m_sScnNm; }
    }

    public List<string> ObstacleList
    {
        get { return m_obstList; }
    }

    public List<CTrapVO> TrapList
    {
        get { return m_trpList; }
    }

    public List<CMonsterVO> MonsterList
    {
        get { return m_monList; }
    }

    public string FromWarp
    {
        get { return m_sFrWrp; }
    }

    public string ToWarp
    {
        get { return m_sToWrp; }
    }

    public Vector3 InitPlayerPosition
    {
        get { return m_v3CharInitPos; }
    }

    public void Reset()
    {
        for (int i = 0; i < m_monList.Count; i++)
        {
            m_monList[i].Reset();
        }

        // Each trap's Reset also resets the monsters in its own list, so monsters held by traps
        // are reset through this loop.
        for (int i = 0; i < m_trpList.Count; i++)
        {
            m_trpList[i].Reset();
        }
    }
}
