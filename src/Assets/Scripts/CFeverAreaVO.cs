/*
 * Holds the setup for one fever area: the scene to load, its price, the player start position,
 * area code and item drop value. Monster and trap lists start empty and are returned by reference,
 * so other code fills them. FeverCode reads m_nFvrCd, which is a public field and can also be
 * written directly.
 */
using UnityEngine;

using System.Collections.Generic;


public class CFeverAreaVO {
    public int m_nFvrCd;
    private string m_sScnNm;
    private int m_nPrice;
    private Vector3 m_v3CharInitPos;
    private List<CMonsterVO> m_monList = new List<CMonsterVO>();
    private List<CTrapVO> m_trapList = new List<CTrapVO>();
    private int m_nAreaCd;
    private int m_nItemDrop;

    public CFeverAreaVO(int nFvrCd, string sScnNm, int nPrice, Vector3 v3InitPos, int nAreaCd, int nItemDrop)
    {
        m_nFvrCd = nFvrCd;
        m_sScnNm = sScnNm;
        m_nPrice = nPrice;
        m_v3CharInitPos = v3InitPos;
        m_nAreaCd = nAreaCd;
        m_nItemDrop = nItemDrop;
    }

    public Vector3 InitPlayerPosition
    {
        get { return m_v3CharInitPos; }
    }

    public int AreaCode {
        get { return m_nAreaCd; }
    }

    public int Price
    {
        get { return m_nPrice; }
    }

    public string SceneName
    {
        get { return m_sScnNm; }
    }

    public int FeverCode
    {
        get { return m_nFvrCd; }
    }

    public List<CMonsterVO> MonsterList
    {
        get { return m_monList; }
    }

    public List<CTrapVO> TrapList
    {
        get { return m_trapList; }
    }

    public int ItemDropPer
    {
        get { return m_nItemDrop; }
    }
}
