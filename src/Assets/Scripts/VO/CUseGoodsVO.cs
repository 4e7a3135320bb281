/*
 * Stores one used goods item's number, end time and name. The end time is parsed once using a
 * fixed invariant-culture pattern.
 */
using System;
using System.Globalization;


public class CUseGoodsVO
{
    private int m_nGdsNo;
    private DateTime m_dtEnd;
    private int m_nSec;
    private string m_sGdsNm;

    public CUseGoodsVO(int nGdsNo, string sEndDt, int nSec, string sGdsNm)
    {
        m_nGdsNo = nGdsNo;
        m_dtEnd = DateTime.ParseExact(sEndDt, "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
        m_nSec = nSec;
        m_sGdsNm = sGdsNm;
    }

    public int GoodsNo
    {
        get { return m_nGdsNo; }
    }

    public DateTime EndDate
    {
        get { return m_dtEnd; }
    }

    public string GoodsName
    {
        get {
            // Cuts the name at the first '(': "Potion(3)" gives "Potion", while "Potion (3)" keeps
            // the trailing space.
            if (m_sGdsNm.IndexOf('(') > -1)
                return m_sGdsNm.Split('(')[0];
            else
                return m_sGdsNm;
        }
    }
}
