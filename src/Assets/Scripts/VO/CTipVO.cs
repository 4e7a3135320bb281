/*
 * Holds a tip's text with the level range it belongs to; only the text and the range bounds can be
 * read from outside.
 */
using UnityEngine;

public class CTipVO
{
    private int m_nSeqNo;
    private string m_sTip;
    private int m_nFrLvl;
    private int m_nToLvl;

    public CTipVO(int nSeqNo, string sTip, int nFrLvl, int nToLvl)
    {
        m_nSeqNo = nSeqNo;
        m_sTip = sTip;
        m_nFrLvl = nFrLvl;
        m_nToLvl = nToLvl;
    }

    public int FromLevel
    {
        get { return m_nFrLvl; }
    }

    public int ToLevel
    {
        get { return m_nToLvl; }
    }

    public string Tip
    {
        get { return m_sTip; }
    }
}
