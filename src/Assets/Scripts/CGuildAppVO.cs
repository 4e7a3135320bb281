/*
 * Holds one guild application: the applicant's account, level, nickname, photo and last update
 * time. The time is parsed from yyyy-MM-dd HH:mm:ss with the invariant culture and throws
 * FormatException on any other form. LastVisitDate turns the distance from
 * CGameProxy.Instance.CurrentDateTime into a day, hour, minute or second label on every read.
 */
using UnityEngine;
using System;
using System.Globalization;



public class CGuildAppVO {
    private long m_lnGCd;
    private long m_lnAcntNo;
    private int m_nLvl;
    private string m_sNicknm;
    private DateTime m_dtLstUpd;
    private string m_sPhoto;

    public CGuildAppVO(long lnGCd, long lnAcntNo, int nLvl, string sNicknm, string sLstUpdDt, string sPhoto) {
        m_lnGCd = lnGCd;
        m_lnAcntNo = lnAcntNo;
        m_nLvl = nLvl;
        m_sNicknm = sNicknm;
        m_dtLstUpd = DateTime.ParseExact(sLstUpdDt, "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
        m_sPhoto = sPhoto;
    }

    public long AccountNo
    {
        get { return m_lnAcntNo; }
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

    public string LastVisitDate
    {
        get
        {
            // Uses absolute values, so a future time gives the same label as a past one. 25 hours
            // gives "1日 1時間", 3 h 5 m gives "3時間 5分", and 30 seconds gives "30秒".
            TimeSpan ts = (CGameProxy.Instance.CurrentDateTime - m_dtLstUpd);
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
}
