/*
 * Holds the settings of one shop event as values that are read-only after construction. The only
 * exception is the applied-event count, which can be changed later. Both constructors parse the
 * start and end timestamps once, using the same fixed invariant-culture pattern.
 */
using System.Globalization;
public class CShopEventVO
{
    private int m_nEvtCd;
    private int m_nAppCnt;
    private int m_nBnsPer;
    private int m_nGdsNo;
    private string m_sMsg;
    private string m_sEvtType;
    private System.DateTime m_dtFr;
    private System.DateTime m_dtTo;
    private int m_AppEvtCnt;

    /// <summary>
    /// In this shorter form no goods number or type is stored, so GoodsNo reads 0 and EventType
    /// reads null. ParseExact throws FormatException when a date string does not match the pattern
    /// exactly, for example when it lacks zero padding or uses a different separator.
    /// </summary>
    public CShopEventVO(int nEvtCd, int nAppCnt, int nBnsPer, string sMsg, string sFrDt, string sToDt)
    {
        m_nEvtCd = nEvtCd;
        m_nAppCnt = nAppCnt;
        m_nBnsPer = nBnsPer;
        m_sMsg = sMsg;
        m_dtFr = System.DateTime.ParseExact(sFrDt, "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
        m_dtTo = System.DateTime.ParseExact(sToDt, "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// The argument order here puts the goods number before the bonus value, while the shorter
    /// constructor has no goods number, so positional calls must match this order.
    /// </summary>
    public CShopEventVO(int nEvtCd, int nAppCnt, int nGoodsNo, int nBnsPer, string sMsg, string sType, string sFrDt, string sToDt)
    {
        m_nEvtCd = nEvtCd;
        m_nAppCnt = nAppCnt;
        m_nBnsPer = nBnsPer;
        m_nGdsNo = nGoodsNo;
        m_sMsg = sMsg;
        m_sEvtType = sType;
        m_dtFr = System.DateTime.ParseExact(sFrDt, "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
        m_dtTo = System.DateTime.ParseExact(sToDt, "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
    }

    public int EventCode
    {
        get { return m_nEvtCd; }
    }

    public int AppCount
    {
        get { return m_nAppCnt; }
    }

    public int BonusPer
    {
        get { return m_nBnsPer; }
    }

    public int GoodsNo
    {
        get { return m_nGdsNo; }
    }

    public string Message
    {
        get { return m_sMsg; }
    }

    public string EventType
    {
        get { return m_sEvtType; }
    }

    /// <summary>
    /// This is the only writable member. No constructor assigns it, so it reads 0 until a caller
    /// sets it.
    /// </summary>
    public int AppEventCount
    {
        get { return m_AppEvtCnt; }
        set { m_AppEvtCnt = value; }
    }


    public System.DateTime FromDate
    {
        get { return m_dtFr; }
    }

    public System.DateTime ToDate
    {
        get { return m_dtTo; }
    }
}
