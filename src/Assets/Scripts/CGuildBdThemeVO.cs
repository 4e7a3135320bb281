/*
 * Read-only record of a guild building theme purchase: the guild code, the building code and
 * number, and the buyer's account number and nickname. The constructor stores all five values, and
 * the properties return them unchanged.
 */
using UnityEngine;



public class CGuildBdThemeVO {
    private long m_lnGCd;
    private int m_nBdCd;
    private int m_nBdNo;
    private long m_lnBuyerAcnt;
    private string m_sNicknm;

    public CGuildBdThemeVO(long lnGCd, int BdCd, int BdNo, long lnBuyerAcnt, string sNicknm) {
        m_lnGCd = lnGCd;
        m_nBdCd = BdCd;
        m_nBdNo = BdNo;
        m_lnBuyerAcnt = lnBuyerAcnt;
        m_sNicknm = sNicknm;
    }

    public long GuildCode
    {
        get { return m_lnGCd; }
    }

    public int BuildingdCode
    {
        get { return m_nBdCd; }
    }

    public int BuildingdNumber
    {
        get { return m_nBdNo; }    
    }

    public long BuyerAccount
    { 
        get { return m_lnBuyerAcnt; }    
    }

    public string Nickname
    { 
        get {return m_sNicknm;}    
    }
}
