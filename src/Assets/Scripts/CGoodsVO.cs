/*
 * Holds one shop product with its payment type, price, count, sale value and shop placement. The
 * constructor builds PriceString from the float price. Writing Price afterwards does not update
 * PriceString, so the two must be set together to stay in step. EventType and Message are not set
 * by the constructor and stay null until assigned.
 */
using UnityEngine;



public class CGoodsVO {
    private int m_nDv;
    private int m_nGdsNo;
    private string m_sGdsNm;
    private string m_sPaymnt;
    private float m_fPrc;
    private int m_nCnt;
    private string m_sDescrpt;
    private int m_nSale;
    private string m_sPrc;
    private int m_nShopCategory;
    private int m_nShopSortNo;

    private string m_sEvtType;
    private string m_sMsg;

    public CGoodsVO(int nDv, int nGdsNo, string sGdsNm, string sPaymnt, float fPrc, int nCnt, string sDescrpt, int nSale, int nShopCategory, int nShopSortNo) {
        m_nDv = nDv;
        m_nGdsNo = nGdsNo;
        m_sGdsNm = sGdsNm;
        m_sPaymnt = sPaymnt;
        m_fPrc = fPrc;
        // Uses float ToString in the current culture without fixed decimals, so 0.99 gives "$0.99"
        // and 1 gives "$1". A culture with a comma decimal separator gives "$0,99".
        m_sPrc = "$"+m_fPrc.ToString();
        m_nCnt = nCnt;
        m_sDescrpt = sDescrpt;
        m_nSale = nSale;
        m_nShopCategory = nShopCategory;
        m_nShopSortNo = nShopSortNo;
    }

    public string EventType
    {
        get { return m_sEvtType; }
        set { m_sEvtType = value; }
    }

    public string Message
    {
        get { return m_sMsg; }
        set { m_sMsg = value; }
    }

    public int DivNo
    {
        get { return m_nDv; }
    }

    public int GoodsNo
    {
        get { return m_nGdsNo; }
    }

    public float Price
    {
        get { return m_fPrc; }
        set { m_fPrc = value; }
    }

    public string PriceString
    {
        get { return m_sPrc; }
        set { m_sPrc = value; }
    }

    public int Count
    {
        get { return m_nCnt; }
    }

    public int Sale
    {
        get { return m_nSale; }
    }

    public string GoodsName
    {
        get { return m_sGdsNm; }
    }

    public string Payment
    {
        get { return m_sPaymnt; }
    }

    public string Description
    {
        get { return m_sDescrpt; }
    }

    /// <summary>
    /// Category and sort number stay writable after construction, so shop ordering can be changed
    /// in place.
    /// </summary>
    public int shopCategory
    {
        get { return m_nShopCategory; }
        set { m_nShopCategory = value; }
    }

    public int shopSortNo
    {
        get { return m_nShopSortNo; }
        set { m_nShopSortNo = value; }
    }
}
