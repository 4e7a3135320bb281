/*
 * Read-only ranking entry for an event dungeon: one account's play time with the nickname, profile
 * image and level shown beside it. The constructor stores the five values, and the properties
 * return them unchanged.
 */
using UnityEngine;



public class CEvtDgnRankVO {
    private long m_lnAcntNo;
    private double m_dPlayTm;
    private string m_sNicknm;
    private string m_sProfImg;
    private int m_nLvl;

    public CEvtDgnRankVO(long lnAcntNo, double dPlayTm, string sNicknm, string sProfImg, int nLvl)
    {
        m_lnAcntNo = lnAcntNo;
        m_dPlayTm = dPlayTm;
        m_sNicknm = sNicknm;
        m_sProfImg = sProfImg;
        m_nLvl = nLvl;
    }

    public long AccountNo
    {
        get { return m_lnAcntNo; }
    }

    public double PlayTime
    {
        get { return m_dPlayTm; }
    }

    public string Nickname
    {
        get { return m_sNicknm; }
    }

    public string ProfileImage
    {
        get { return m_sProfImg; }
    }

    public int Level
    {
        get { return m_nLvl; }
    }
}
