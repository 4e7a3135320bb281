/*
 * Read-only record of one piece of hero equipment: its category, code, base value, grade and name,
 * plus a single legend bonus. GetValue maps a stat key to that bonus and returns LegendValue only
 * when the key matches the stored legend code. One equipment therefore contributes to at most one
 * of the nine keys and gives zero for the others.
 */
using UnityEngine;



public class CEquipmentVO {
    private int m_nHeroNo;
    private int m_nCatCd;
    private int m_nEqmtCd;
    private int m_nLgdCd;
    private int m_nEqmtVal;
    private float m_fLgdVal;
    private string m_sEqmtNm;
    private int m_nGrd;
    private string m_sLgdNm;

    public CEquipmentVO(int nHeroNo, int nCatCd, int nEqmtCd, int nLgdCd, int nEqmtVal, float fLgdVal, string sEqmtNm, int nGrd, string sLgdNm) {
        m_nHeroNo = nHeroNo;
        m_nCatCd = nCatCd;
        m_nEqmtCd = nEqmtCd;
        m_nLgdCd = nLgdCd;
        m_nEqmtVal = nEqmtVal;
        m_fLgdVal = fLgdVal;
        m_sEqmtNm = sEqmtNm;
        m_nGrd = nGrd;
        m_sLgdNm = sLgdNm;
    }

    public int CategoryCode
    {
        get { return m_nCatCd; }
    }

    public int EquipmentCode
    {
        get { return m_nEqmtCd; }
    }

    public int LegendCode
    {
        get { return m_nLgdCd; }
    }

    public int EquipmentValue
    {
        get { return m_nEqmtVal; }
    }

    public float LegendValue
    {
        get { return m_fLgdVal; }
    }

    public string EquipmentName
    {
        get { return m_sEqmtNm; }
    }

    public int EquipmentGrade
    {
        get { return m_nGrd; }
    }

    public string LegendName
    {
        get { return m_sLgdNm; }
    }

    /// <summary>
    /// Pairs keys with legend codes: crt 1, atkspd 2, atk 3, expr 4, def 5, mvspd 6, hp 7, gold 8,
    /// jwl 9. With LegendCode 3 and LegendValue 0.15, GetValue("atk") returns 0.15 and
    /// GetValue("crt") returns 0. Keys are matched by exact case. An unknown key or null falls to
    /// the default and returns 0.
    /// </summary>
    public float GetValue(string sTyp)
    {
        switch (sTyp)
        {
            case "crt":
                if (m_nLgdCd == 1) {
                    return m_fLgdVal;
                }
                else
                {
                    return 0F;
                }
            case "atkspd":
                if (m_nLgdCd == 2) {
                    return m_fLgdVal;
                }
                else
                {
                    return 0F;
                }
            case "atk":
                if (m_nLgdCd == 3) {
                    return m_fLgdVal;
                }
                else {
                    return 0F;
                }
            case "expr":
                if (m_nLgdCd == 4) {
                    return m_fLgdVal;
                }
                else
                {
                    return 0F;
                }
            case "def":
                if (m_nLgdCd == 5) {
                    return m_fLgdVal;
                }
                else {
                    return 0F;
                }
            case "mvspd":
                if (m_nLgdCd == 6) {
                    return m_fLgdVal;
                }
                else {
                    return 0F;
                }
            case "hp":
                if (m_nLgdCd == 7) {
                    return m_fLgdVal;
                }
                else {
                    return 0F;
                }
            case "gold":
                if (m_nLgdCd == 8) {
                    return m_fLgdVal;
                }
                else {
                    return 0F;
                }
            case "jwl":
                if (m_nLgdCd == 9) {
                    return m_fLgdVal;
                }
                else {
                    return 0F;
                }
            default:
                return 0F;
        }
    }
}
