/*
 * Plain data holders for a guild, its members, notices, buildings and battle accounts, filled from
 * values that arrive as numbers and date strings. Every date string must match "yyyy-MM-dd
 * HH:mm:ss" and is parsed with the invariant culture, so a malformed string throws FormatException
 * from the constructor or update. Relative-time properties read
 * CGameProxy.Instance.CurrentDateTime on every access, so they change over time and are never
 * cached. CGuildVO owns the member, notice and building lists and finds entries by account number
 * or building code. Each Update method overwrites fields only when the incoming key matches the
 * stored one, and otherwise does nothing.
 */
using System.Collections.Generic;
using System;
using System.Globalization;
using UnityEngine;

/// <summary>
/// One guild building's level, costs, effect text and expiry time, plus a building number and a
/// position. Building codes 3 and 4 also have a notification sent when the object is built or
/// updated.
/// </summary>
public class CGuildBdVO
{
    private int m_nBdCd;
    private int m_nLvl;
    private int m_nReqPt;
    private int m_nReqLvl;
    private int m_nAttr;
    private int m_nActDia;
    private int m_nActPt;
    private string m_sBdNm;
    private string m_sFunc;
    private int m_nMaxLvl;
    private string m_sDescrpt;
    /// <summary>
    /// Parsed once here. ExprYear, ExpiredDate and the notification step all derive from it.
    /// </summary>
    private DateTime m_dtExpr;
    private int m_nNxtAttr;
    private int m_nBdNo;
    private Vector3 m_v3;


    public CGuildBdVO(int nBdCd, int nLvl, int nReqPt, int nReqLvl, int nAttr, int nActDia,
        int nActPt, string sBdNm, string sFunc, int nMaxLvl, string sDescrpt, string sExprDt, int nNxtAttr,
        int nBdNo, Vector3 v3)
    {
        m_nBdCd = nBdCd;
        m_nLvl = nLvl;
        m_nReqPt = nReqPt;
        m_nReqLvl = nReqLvl;
        m_nAttr = nAttr;
        m_nActDia = nActDia;
        m_nActPt = nActPt;
        m_sBdNm = sBdNm;
        m_sFunc = sFunc;
        m_nMaxLvl = nMaxLvl;
        m_sDescrpt = sDescrpt;
        // Throws FormatException if sExprDt does not match the pattern exactly, for example when
        // the seconds are missing.
        m_dtExpr = DateTime.ParseExact(sExprDt, "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
        m_nNxtAttr = nNxtAttr;
        m_nBdNo = nBdNo;
        m_v3 = v3;

        // Compares against the proxy's clock, not DateTime.Now, so the result depends on whatever
        // that proxy reports.
        TimeSpan diff = m_dtExpr - CGameProxy.Instance.CurrentDateTime;
        // The call is made only when more than a full day (86400 seconds) is left. The last
        // argument is the seconds until one day before expiry: an expiry three days away (259200
        // s) passes 172800.
        if (diff.TotalSeconds > 86400)
        {
            // Only codes 3 and 4 trigger a call, with 2001 and 2002 as the first argument. Any
            // other code, or an expiry a day or less away, sends nothing.
            if (m_nBdCd == 3)
            {
                CGameProxy.Instance.SendMobbloLocalNotification(
                    2001,
                    m_sBdNm,
                    string.Format("施設効果残りわずか！({0})", m_sBdNm),
                    (int)diff.TotalSeconds - 86400
                    );
            }
            else if (m_nBdCd == 4)
            {
                CGameProxy.Instance.SendMobbloLocalNotification(
                    2002,
                    m_sBdNm,
                    string.Format("施設効果残りわずか！({0})", m_sBdNm),
                    (int)diff.TotalSeconds - 86400
                    );
            }
        }
    }

    public int Building { get { return m_nBdNo; } }
    public Vector3 Pos { get { return m_v3; } }
    public int BuildingCode { get { return m_nBdCd; } }
    public int Level
    {
        get { return m_nLvl; }
    }

    public int ReqPoint
    {
        get { return m_nReqPt; }
    }

    public int ReqLevel
    {
        get { return m_nReqLvl; }
    }

    public int Attr
    {
        get { return m_nAttr; }
    }

    public int ActDia
    {
        get { return m_nActDia; }
    }

    public int ActPoint
    {
        get { return m_nActPt; }
    }

    public string BuildingName
    {
        get { return m_sBdNm; }
    }

    public int MaxLevel
    {
        get { return m_nMaxLvl; }
    }

    /// <summary>
    /// Substitutes the current attribute value into the {0} slot of the stored format. With "{0}%
    /// up" and an attribute of 10 the result is "10% up". A format string with a slot above {0}
    /// throws FormatException.
    /// </summary>
    public string BuildingFunc
    {
        get { return string.Format(m_sFunc, m_nAttr); }
    }

    /// <summary>
    /// The raw format string. Update copies this property rather than BuildingFunc so the template
    /// is kept unformatted.
    /// </summary>
    public string Func
    {
        get { return m_sFunc; }
    }

    public string Description
    {
        get { return m_sDescrpt; }
    }

    /// <summary>
    /// GetActBdCount in CGuildVO uses this year to decide which buildings count as active.
    /// </summary>
    public int ExprYear
    {
        get { return m_dtExpr.Year; }
    }

    public DateTime ExprDate
    {
        get { return m_dtExpr; }
    }

    public int NextAttr
    {
        get { return m_nNxtAttr; }
    }

    /// <summary>
    /// Time left until expiry, using the largest fitting units with the day/hour/minute/second
    /// suffixes. 1 day 5 h 30 m gives "1日 5時間", and 45 m 10 s gives "45分". Once one second or less
    /// remains, or the expiry has passed, it returns an empty string.
    /// </summary>
    public string ExpiredDate
    {
        get
        {
            TimeSpan diff = m_dtExpr - CGameProxy.Instance.CurrentDateTime;
            // Days truncates toward zero, so a span under 24 hours falls through to the hour
            // branch. A negative span fails every test and reaches the empty return.
            if (diff.Days > 0)
            {
                return string.Format("{0}日", Math.Abs(diff.Days)) + " " + string.Format("{0}時間", Math.Abs(diff.Hours));
            }
            else if (diff.TotalHours > 1)
            {
                return string.Format("{0}時間", Math.Abs(diff.Hours)) + " " + string.Format("{0}分", Math.Abs(diff.Minutes));
            }
            else if (diff.TotalMinutes > 1)
            {
                return string.Format("{0}分", Math.Abs(diff.Minutes));
            }
            else if (diff.TotalSeconds > 1)
            {
                return  string.Format("{0}秒", Math.Abs(diff.Seconds));
            }

            return string.Empty;
        }
    }

    /// <summary>
    /// Copies every field from bdVO except the building code, but only when both codes match. It
    /// then repeats the constructor's notification step using the new expiry date.
    /// </summary>
    public void Update(CGuildBdVO bdVO)
    {
        if (m_nBdCd == bdVO.BuildingCode)
        {
            m_nLvl = bdVO.Level;
            m_nReqPt = bdVO.ReqPoint;
            m_nReqLvl = bdVO.ReqLevel;
            m_nAttr = bdVO.Attr;
            m_nActDia = bdVO.ActDia;
            m_nActPt = bdVO.ActPoint;
            m_sBdNm = bdVO.BuildingName;
            m_sFunc = bdVO.Func;
            m_nMaxLvl = bdVO.MaxLevel;
            m_sDescrpt = bdVO.Description;
            m_dtExpr = bdVO.ExprDate;
            m_nNxtAttr = bdVO.NextAttr;
            m_nBdNo = bdVO.Building;
            m_v3 = bdVO.Pos;

            // Repeated here so that a changed expiry date sends the call again with the new
            // remaining time.
            TimeSpan diff = m_dtExpr - CGameProxy.Instance.CurrentDateTime;
            if (diff.TotalSeconds > 86400)
            {
            
                if (m_nBdCd == 3)
                {
                    CGameProxy.Instance.SendMobbloLocalNotification(
                        2001,
                        m_sBdNm,
                        string.Format("施設効果残りわずか！({0})", m_sBdNm),
                        (int)diff.TotalSeconds - 86400
                        );
                }
                else if (m_nBdCd == 4)
                {
                    CGameProxy.Instance.SendMobbloLocalNotification(
                        2002,
                        m_sBdNm,
                        string.Format("施設効果残りわずか！({0})", m_sBdNm),
                        (int)diff.TotalSeconds - 86400
                        );
                }
            }
        }
    }
}

/// <summary>
/// Immutable record of one battle participant, identified by a registration number and an account
/// number.
/// </summary>
public class CGuildBtlAccountVO
{
    private string m_sNicknm;
    private string m_sProfImg;
    private long m_lnAcntNo;
    private int m_nLv;
    private int m_nRegNo;

    public CGuildBtlAccountVO(int nRegNo, long lnAcntNo, string sNickName, string sProfImg, int nLv)
    {
        m_sNicknm = sNickName;
        m_sProfImg = sProfImg;
        m_lnAcntNo = lnAcntNo;
        m_nLv = nLv;
        m_nRegNo = nRegNo;
    }

    public string Nickname
    {
        get { return m_sNicknm; }
    }

    public string ProfImg
    {
        get { return m_sProfImg; }
    }

    public long AccountNo
    {
        get { return m_lnAcntNo; }
    }

    public int Lv
    {
        get { return m_nLv; }
    }

    public int RegNo
    {
        get { return m_nRegNo; }
    }
}

/// <summary>
/// One guild member's record. The daily point and attendance values are valid only on the date
/// stored with them.
/// </summary>
public class CGuildMemVO
{
    private long m_lnAcntNo;
    private int m_nGrd;
    private long m_lnGCd;
    private int m_nPt;
    /// <summary>
    /// Compared as text with today's date in "yyyy-MM-dd" form, so it must use exactly that format
    /// to ever match.
    /// </summary>
    private string m_sPtDt;
    private string m_sAttdYn;
    private string m_sAttdDt;
    private int m_nLvl;
    private string m_sNicknm;
    private DateTime m_dtLstUpd;
    private string m_sPhoto;

    public CGuildMemVO(long lnAcntNo, int nGrd, long lnGCd, int nPt, string sPtDt, string sAttdYn, string sAttdDt, int nLvl, string sNicknm, string sLstUpdDt, string sPhoto)
    {
        m_lnAcntNo = lnAcntNo;
        m_nGrd = nGrd;
        m_lnGCd = lnGCd;
        m_nPt = nPt;
        m_sPtDt = sPtDt;
        m_sAttdYn = sAttdYn;
        m_sAttdDt = sAttdDt;
        m_nLvl = nLvl;
        m_sNicknm = sNicknm;
        m_dtLstUpd = DateTime.ParseExact(sLstUpdDt, "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
        m_sPhoto = sPhoto;
    }

    public long AccountNo
    {
        get { return m_lnAcntNo; }
    }

    public int Grade
    {
        get { return m_nGrd; }
    }

    /// <summary>
    /// Returns the stored points only if their date equals today's date on the proxy clock.
    /// Otherwise it returns 0, so the points read as reset after midnight without any update.
    /// </summary>
    public int Point
    {
        get
        {
            DateTime dt = CGameProxy.Instance.CurrentDateTime;
            if (dt.ToString("yyyy-MM-dd") == m_sPtDt)
            {
                return m_nPt;
            }
            else
            {
                return 0;
            }
        }
    }

    /// <summary>
    /// Same date rule as Point. A stale attendance flag reads as "N" whatever value is stored.
    /// </summary>
    public string Attend
    {
        get
        {
            DateTime dt = CGameProxy.Instance.CurrentDateTime;
            if (dt.ToString("yyyy-MM-dd") == m_sAttdDt)
            {
                return m_sAttdYn;
            }
            else
            {
                return "N";
            }
        }
    }

    public int Level
    {
        get { return m_nLvl; }
    }

    public string Nickname
    {
        get { return m_sNicknm; }
    }

    public string Photo
    {
        get { return m_sPhoto; }
    }

    /// <summary>
    /// Time since the last update, as an absolute value so a clock ahead of or behind the stored
    /// time gives the same text. Unlike the building's ExpiredDate, the final branch always returns
    /// a seconds string, even "0秒".
    /// </summary>
    public string LastVisitDate
    {
        get
        {
            TimeSpan diff = CGameProxy.Instance.CurrentDateTime - m_dtLstUpd;
            if (Math.Abs(diff.Days) > 0) {
                return string.Format("{0}日", Math.Abs(diff.Days)) + " " + string.Format("{0}時間", Math.Abs(diff.Hours));
            }
            else if (Math.Abs(diff.TotalHours) > 1)
            {
                return string.Format("{0}時間", Math.Abs(diff.Hours)) + " " + string.Format("{0}分", Math.Abs(diff.Minutes));
            }
            else if (Math.Abs(diff.TotalMinutes) > 1)
            {
                return  string.Format("{0}分", Math.Abs(diff.Minutes));
            }
            else
            {
                return string.Format("{0}秒", Math.Abs(diff.Seconds));
            }
        }
    }

    /// <summary>
    /// Time until the next midnight on the proxy clock. The date is taken one day ahead and
    /// truncated to 00:00:00. At 22:15:00 the gap is 1 h 45 m, so the result is "1時間 45分".
    /// </summary>
    public string NextDate
    {
        get
        {
            DateTime dt = CGameProxy.Instance.CurrentDateTime.AddDays(1);
            DateTime dt2 = new DateTime(dt.Year, dt.Month, dt.Day, 0, 0, 0);
            TimeSpan diff =  dt2 - CGameProxy.Instance.CurrentDateTime;
            // The gap is at most 24 hours, so this branch is taken only at exactly midnight and
            // yields "1日 0時間".
            if (Math.Abs(diff.Days) > 0)
            {
                return string.Format("{0}日", Math.Abs(diff.Days)) + " " + string.Format("{0}時間", Math.Abs(diff.Hours));
            }
            else if (Math.Abs(diff.TotalHours) > 1)
            {
                return string.Format("{0}時間", Math.Abs(diff.Hours)) + " " + string.Format("{0}分", Math.Abs(diff.Minutes));
            }
            else if (Math.Abs(diff.TotalMinutes) > 1)
            {
                return string.Format("{0}分", Math.Abs(diff.Minutes));
            }
            else
            {
                return string.Format("{0}秒", Math.Abs(diff.Seconds));
            }
        }
    }

    /// <summary>
    /// Overwrites everything except the account number, and only when that number matches. The
    /// last-update string is parsed again and throws on a bad format, leaving the earlier fields
    /// already changed.
    /// </summary>
    private void Update(long lnAcntNo, int nGrd, long lnGCd, int nPt, string sPtDt, string sAttdYn, string sAttdDt, int nLvl, string sNicknm, string sLstUpdDt, string sPhoto)
    {
        if (m_lnAcntNo == lnAcntNo)
        {
            m_nGrd = nGrd;
            m_lnGCd = lnGCd;
            m_nPt = nPt;
            m_sPtDt = sPtDt;
            m_sAttdYn = sAttdYn;
            m_sAttdDt = sAttdDt;
            m_nLvl = nLvl;
            m_sNicknm = sNicknm;
            m_dtLstUpd = DateTime.ParseExact(sLstUpdDt, "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
            m_sPhoto = sPhoto;
        }
    }

    /// <summary>
    /// Expects at least 11 columns in constructor order. Columns 0, 1, 2, 3 and 7 must parse as
    /// numbers. Fewer columns throw IndexOutOfRangeException, and a non-numeric column throws
    /// FormatException before anything is assigned.
    /// </summary>
    public void Update (string[] sArrCols)
    {
        Update(
           long.Parse(sArrCols[0]),
           int.Parse(sArrCols[1]),
           long.Parse(sArrCols[2]),
           int.Parse(sArrCols[3]),
           sArrCols[4],
           sArrCols[5],
           sArrCols[6],
           int.Parse(sArrCols[7]),
           sArrCols[8],
           sArrCols[9],
           sArrCols[10]
           );
    }
}

/// <summary>
/// One guild notice. Its text and registration time are fixed at construction.
/// </summary>
public class CGuildNotiVO
{
    private int m_nRegNo;
    private string m_sCnts;
    private DateTime m_dtReg;

    public CGuildNotiVO(int nRegNo, string sCnts, string sRegDt)
    {
        m_nRegNo = nRegNo;
        m_sCnts = sCnts;
        m_dtReg = DateTime.ParseExact(sRegDt, "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
    }

    public int RegNo
    {
        get { return m_nRegNo; }
    }

    /// <summary>
    /// Turns each two-character backslash-n sequence into a real newline. The stored text is left
    /// unchanged, so the replacement runs on every read.
    /// </summary>
    public string Contents
    {
        get { return m_sCnts.Replace("\\n", "\n"); }
    }

    /// <summary>
    /// Time elapsed since registration, formatted with the same absolute-value rules as the
    /// member's LastVisitDate.
    /// </summary>
    public string RegDate
    {
        get
        {
            TimeSpan diff = CGameProxy.Instance.CurrentDateTime - m_dtReg;
            if (Math.Abs(diff.Days) > 0)
            {
                return string.Format("{0}日", Math.Abs(diff.Days)) + " " + string.Format("{0}時間", Math.Abs(diff.Hours));
            }
            else if (Math.Abs(diff.TotalHours) > 1)
            {
                return string.Format("{0}時間", Math.Abs(diff.Hours)) + " " + string.Format("{0}分", Math.Abs(diff.Minutes));
            }
            else if (Math.Abs(diff.TotalMinutes) > 1)
            {
                return string.Format("{0}分", Math.Abs(diff.Minutes));
            }
            else
            {
                return string.Format("{0}秒", Math.Abs(diff.Seconds));
            }
        }
    }
}



/// <summary>
/// Aggregate guild state. The lists are replaced wholesale through their setters or edited through
/// the lookup and delete methods.
/// </summary>
public class CGuildVO
{
    private int m_nGCd;
    private string m_sGNm;
    private int m_nLvl;
    private int m_nEmb;
    private string m_sIntro;
    private int m_nPt;
    /// <summary>
    /// Kept in step with the member list only by the MemberList setter and DeleteGuildMember. Both
    /// Update overloads overwrite it from the incoming value instead.
    /// </summary>
    private int m_nMemCnt;
    private int m_nMaxMemCnt;
    private int m_nBgNo;
    private List<CGuildNotiVO> m_notiList = new List<CGuildNotiVO>();
    private List<CGuildMemVO> m_memList = new List<CGuildMemVO>();
    private List<CGuildBdVO> m_bdList = new List<CGuildBdVO>();

    public CGuildVO(int nGCd, string sGNm, int nLvl, int nEmb, string sIntro, int nPt, int nMemCnt, int nMaxMemCnt, int nBgNo)
    {
        m_nGCd = nGCd;
        m_sGNm = sGNm;
        m_nLvl = nLvl;
        m_nEmb = nEmb;
        m_sIntro = sIntro;
        m_nPt = nPt;
        m_nMemCnt = nMemCnt;
        m_nMaxMemCnt = nMaxMemCnt;
        m_nBgNo = nBgNo;
    }

    public int Background 
    {
        get { return m_nBgNo; }
    }

    public List<CGuildMemVO> MemberList
    {
        get { return m_memList; }
        // Resets the count to the new list's size. Assigning null throws NullReferenceException on
        // Count after the field has already been replaced.
        set { m_memList = value; m_nMemCnt = m_memList.Count; }
    }

    public List<CGuildNotiVO> NotiList
    {
        get { return m_notiList; }
        set { m_notiList = value; }
    }

    public List<CGuildBdVO> BdList
    {
        get { return m_bdList; }
        set { m_bdList = value; }
    }

    public int GuildCode
    {
        get { return m_nGCd; }
    }

    public string GuildName
    {
        get { return m_sGNm; }
    }

    public int Level
    {
        get { return m_nLvl; }
    }

    public int Emblem
    {
        get { return m_nEmb; }
    }

    public string Intro
    {
        get { return m_sIntro; }
    }

    public int Point
    {
        get { return m_nPt; }
    }

    public int MemberCount
    {
        get { return m_nMemCnt; }
    }

    public int MaxMemberCount
    {
        get { return m_nMaxMemCnt; }
    }

    /// <summary>
    /// Current over maximum, for example 12 members of 30 gives "12/30".
    /// </summary>
    public string GuildMemberFormat
    {
        get { return m_nMemCnt + "/" + m_nMaxMemCnt; }
    }

    /// <summary>
    /// Applies only when the guild code matches. The member, notice and building lists are left
    /// untouched.
    /// </summary>
    public void Update(int nGCd, string sGNm, int nLvl, int nEmb, string sIntro, int nPt, int nMemCnt, int nMaxMemCnt, int nBgNo)
    {
        if (m_nGCd == nGCd)
        {
            m_sGNm = sGNm;
            m_nLvl = nLvl;
            m_nEmb = nEmb;
            m_sIntro = sIntro;
            m_nPt = nPt;
            m_nMemCnt = nMemCnt;
            m_nMaxMemCnt = nMaxMemCnt;
            m_nBgNo = nBgNo;
        }
    }

    /// <summary>
    /// Same rule as the field overload, reading from another guild object. MemberCount is copied as
    /// a number, so it can disagree with this object's own list.
    /// </summary>
    public void Update(CGuildVO gVO)
    {
        if (m_nGCd == gVO.GuildCode)
        {
            m_sGNm = gVO.GuildName;
            m_nLvl = gVO.Level;
            m_nEmb = gVO.Emblem;
            m_sIntro = gVO.Intro;
            m_nPt = gVO.Point;
            m_nMemCnt = gVO.MemberCount;
            m_nMaxMemCnt = gVO.MaxMemberCount;
            m_nBgNo = gVO.Background;
        }
    }

    /// <summary>
    /// Linear search that returns the first member with this account number, or null when there is
    /// none.
    /// </summary>
    public CGuildMemVO GetGuildMemberInfo(long lnAcntNo)
    {
        for (int i=0; i<m_memList.Count; i++)
        {
            if (m_memList[i].AccountNo == lnAcntNo)
            {
                return m_memList[i];
            }
        }

        return null;
    }

    /// <summary>
    /// Removes only the first match and then resyncs the count. An unknown account number leaves
    /// the list and the count unchanged.
    /// </summary>
    public void DeleteGuildMember(long lnAcntNo)
    {
        for (int i = 0; i < m_memList.Count; i++)
        {
            if (m_memList[i].AccountNo == lnAcntNo)
            {
                m_memList.RemoveAt(i);
                m_nMemCnt = m_memList.Count;

                return;
            }
        }
    }

    /// <summary>
    /// Returns the first building with this code, or null. Duplicate codes would hide every later
    /// entry.
    /// </summary>
    public CGuildBdVO GetGuildBdInfo(int nBdCd)
    {
        for (int i = 0; i < m_bdList.Count; i++)
        {
            if (m_bdList[i].BuildingCode == nBdCd)
            {
                return m_bdList[i];
            }
        }

        return null;
    }

    /// <summary>
    /// Counts buildings whose expiry year is after 2000. With expiries in 1900, 2031 and 2032 the
    /// result is 2.
    /// </summary>
    public int GetActBdCount()
    {
        int nActCnt = 0;

        for (int i = 0; i < m_bdList.Count; i++)
        {
            if (m_bdList[i].ExprYear > 2000)
            {
                nActCnt += 1;
            }
        }

        return nActCnt;
    }
}
