/*
 * Holds one player entry for friend lists and friend notices, built by one of four constructors
 * that fill different sets of fields. All four parse the last update time from yyyy-MM-dd HH:mm:ss
 * with the invariant culture. Level, LastUpdateDate and LastLogInTime are computed on each read
 * from CGameProxy.Instance's level table and current time, and compareLastLogIn sorts entries
 * using them. Skipped fields keep defaults: empty Dv and UseYn, null Heroes and UserId, false
 * IsFriend, zero for numbers.
 */
using UnityEngine;

using System;
using System.Globalization;


public class CFriendVO {
    private long m_lnAcntNo;
    private string m_sNicknm;
    private string m_sProfImg;
    private DateTime m_dtLstUpdDt;
    private int m_nPt;
    private long m_lnFrndNo;
    private string m_sDv = string.Empty;
    private string m_sUseYn = string.Empty;
    private string[] m_arrHeroes;
    private int m_nAccExpr;
    private string m_sUserId;
    private bool m_bIsFriend;
    private long m_lnGCd;
    private int m_nEmb;

    //for list
    public CFriendVO(long lnAcntNo, string sNicknm, string sProfImg, string sLstUpdDt, int nAccExpr, int nPt, long lnGcd, int nEmb) {
        m_lnAcntNo = lnAcntNo;
        m_sNicknm = sNicknm;
        m_sProfImg = sProfImg;
        m_dtLstUpdDt= DateTime.ParseExact(sLstUpdDt, "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
        // Entries built this way have no friend number and report FriendsNo as 0.
        m_lnFrndNo = 0L;
        m_nAccExpr = nAccExpr;
        m_nPt = nPt;
		m_lnGCd = lnGcd;
        m_nEmb = nEmb;
    }

    //for 〜さんはフレンドに追登録されました
    public CFriendVO(long lnAcntNo, string sNicknm, string sProfImg, string sLstUpdDt, int nAccExpr, bool bIsFrnd, long lnGcd, int nEmb)
    {
        m_lnAcntNo = lnAcntNo;
        m_sNicknm = sNicknm;
        m_sProfImg = sProfImg;
        m_dtLstUpdDt = DateTime.ParseExact(sLstUpdDt, "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
        m_lnFrndNo = 0L;
        m_nAccExpr = nAccExpr;
        m_bIsFriend = bIsFrnd;
        // Point reads -1 for entries built this way, while the other forms store the given value.
        m_nPt = -1;
		m_lnGCd = lnGcd;
        m_nEmb = nEmb;
    }

    //for list
    public CFriendVO(long lnAcntNo, string sNicknm, string sProfImg, string sLstUpdDt, int nPt, long lnFrndNo, string sDv, string sUseYn, int nAccExpr, string sHeroes) {
        m_lnAcntNo = lnAcntNo;
        m_sNicknm = sNicknm;
        m_sProfImg = sProfImg;
        m_dtLstUpdDt= DateTime.ParseExact(sLstUpdDt, "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
        m_nPt = nPt;
        m_lnFrndNo = lnFrndNo;
        m_sDv = sDv;
        m_sUseYn = sUseYn;
        // Splits the hero list on ':', so "3:7" becomes {"3","7"}. A null hero string throws
        // NullReferenceException.
        m_arrHeroes = sHeroes.Split(':');
        m_nAccExpr = nAccExpr;
    }

    public CFriendVO(long lnAcntNo, string sNicknm, string sProfImg, string sLstUpdDt, int nPt, long lnFrndNo, string sDv, string sUseYn, int nAccExpr, string sHeroes, string sUserId, long lnGcd, int nEmb) {
        m_lnAcntNo = lnAcntNo;
        m_sNicknm = sNicknm;
        m_sProfImg = sProfImg;
        m_dtLstUpdDt= DateTime.ParseExact(sLstUpdDt, "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
        m_nPt = nPt;
        m_lnFrndNo = lnFrndNo;
        m_sDv = sDv;
        m_sUseYn = sUseYn;
        // This form fills every field the list form does, plus the user id, the Gcd value and Emb.
        m_arrHeroes = sHeroes.Split(':');
        m_nAccExpr = nAccExpr;
        m_sUserId = sUserId;
		m_lnGCd = lnGcd;
        m_nEmb = nEmb;
    }

    public long AccountNo
    {
        get { return m_lnAcntNo; }
    }

    public string Nickname
    {
        get { return m_sNicknm; }
    }

    public string ProfileImage
    {
        get { return m_sProfImg; }
    }

    public long FriendsNo
    {
        get { return m_lnFrndNo; }
    }

    public int Point
    {
        get { return m_nPt; }
    }

    public string Dv
    {
        get { return m_sDv; }
    }

    public string UseYn
    {
        get { return m_sUseYn; }
    }

    public string[] Heroes
    {
        get { return m_arrHeroes; }
    }

    public int Level
    {
        // Worked out from accumulated experience on every read, so it follows any change in the
        // level table.
        get { return CGameProxy.Instance.AccountLevelManager.GetLevel(m_nAccExpr); }
    }

    public string UserId
    {
        get { return m_sUserId; }
    }

    public bool IsFriend
    {
        get { return m_bIsFriend;}
    }

    public string LastUpdateDate
    {
        get
        {
            // The span is positive for past times. Math.Abs makes a future time show the same
            // magnitude. A day or more gives days and hours, such as "2日 3時間". More than an hour
            // gives hours and minutes. More than a minute gives minutes, such as "45分", and
            // anything shorter gives seconds.
            TimeSpan ts = (CGameProxy.Instance.CurrentDateTime - m_dtLstUpdDt);
            if (Math.Abs(ts.Days) > 0)
            {
                return string.Format("{0}日", Math.Abs(ts.Days)) + " " + string.Format("{0}時間", Math.Abs(ts.Hours));
            }
            else if(Math.Abs(ts.TotalHours) > 1)
            {
                return string.Format("{0}時間", Math.Abs(ts.Hours)) + " " + string.Format("{0}分", Math.Abs(ts.Minutes));
            }
            else if(Math.Abs(ts.TotalMinutes) > 1)
            {
                return string.Format("{0}分", Math.Abs(ts.Minutes));
            }
            else 
            {
                return string.Format("{0}秒", Math.Abs(ts.Seconds));
            }
        }
    }

    public TimeSpan LastLogInTime
    {
        // Recomputed from the current time on each read, so repeated reads during one sort can
        // differ slightly.
        get { return (CGameProxy.Instance.CurrentDateTime - m_dtLstUpdDt); }    
    }

    public long Gcd
    {
        get {return m_lnGCd;}
    }

    public int Emb
    {
        get { return m_nEmb; }
    }

    /// <summary>
    /// Comparison usable with List.Sort. Friends come before non-friends, because the negated bool
    /// comparison puts true first. Next comes higher Level, then the shorter time since the last
    /// update, compared by its day, hour, minute and second parts in turn. A friend at level 10
    /// sorts ahead of a non-friend at level 30. For non-negative spans, comparing the parts in this
    /// order matches comparing the whole duration.
    /// </summary>
    public static int compareLastLogIn(CFriendVO a, CFriendVO b)
    {
        int result = -a.IsFriend.CompareTo(b.IsFriend);
        if (result != 0)
        {
            return result;
        }
        result = -a.Level.CompareTo(b.Level);
        if (result != 0)
        {
            return result;
        }
        result = a.LastLogInTime.Days.CompareTo(b.LastLogInTime.Days);
        if (result != 0)
        {
            return result;
        }
        result = a.LastLogInTime.Hours.CompareTo(b.LastLogInTime.Hours);
        if (result != 0)
        {
            return result;
        }
        result = a.LastLogInTime.Minutes.CompareTo(b.LastLogInTime.Minutes);
        if (result != 0)
        {
            return result;
        }
        return a.LastLogInTime.Seconds.CompareTo(b.LastLogInTime.Seconds);
    }
}
