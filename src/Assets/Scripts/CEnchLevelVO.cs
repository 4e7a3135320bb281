/*
 * Read-only record that pairs a grade and an enchant level with their point value and accumulated
 * point total. The constructor stores all four values, and the properties return them unchanged.
 */
using UnityEngine;



public class CEnchLevelVO {
    private int m_nGrd;
    private int m_nEnch;
    private int m_nPt;
    private int m_nAccPt;

    public CEnchLevelVO(int nGrd, int nEnch, int nPt, int nAccPt) {
        m_nGrd = nGrd;
        m_nEnch = nEnch;
        m_nPt = nPt;
        m_nAccPt = nAccPt;
    }

    public int Grade
    {
        get { return m_nGrd; }
    }

    public int Enchant
    {
        get { return m_nEnch; }
    }

    public int Point
    {
        get { return m_nPt; }
    }

    public int TotalPoint
    {
        get { return m_nAccPt; }
    }
}
