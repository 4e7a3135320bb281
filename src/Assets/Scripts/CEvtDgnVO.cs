/*
 * Describes one time-limited event dungeon and reports how long it has left. The constructor
 * parses start and end strings in the exact form yyyy-MM-dd HH:mm:ss with the invariant culture
 * and throws FormatException on any other form. IsValid compares the end time with
 * CGameProxy.Instance.CurrentDateTime. GetTotalSeconds and GetRemainTime instead take the current
 * time from the caller.
 */
using UnityEngine;

using System;
using System.Globalization;

public class CEvtDgnVO {
    private int m_nEvtCd;
    private string m_sEvtNm;
    private DateTime m_dtFr;
    private DateTime m_dtTo;
    private int m_AreaCd;
    private int m_DgnCd;
    private string m_sEvtTyp;
    private int m_nCharcNo;

    public CEvtDgnVO(int nEvtCd, string sEvtNm, string sFrDt, string sToDt, int nAreaCd, int nDgnCd, string sEvtTyp, int nCharcNo) {
        m_nEvtCd = nEvtCd;
        m_sEvtNm = sEvtNm;
        m_dtFr = DateTime.ParseExact(sFrDt, "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
        m_dtTo = DateTime.ParseExact(sToDt, "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
        m_AreaCd = nAreaCd;
        m_DgnCd = nDgnCd;
        m_sEvtTyp = sEvtTyp;
        m_nCharcNo = nCharcNo;
    }

    public int EventCode
    {
        get { return m_nEvtCd; }
    }

    public string EventName {
        get { return m_sEvtNm; }
    }

    public int AreaCode {
        get {return m_AreaCd;}
    }

    public int DungeonCode {
        get { return m_DgnCd;}
    }

    public string EventType {
        get {return m_sEvtTyp;}
    }

    public int CharacterNo {
        get { return m_nCharcNo; }
    }

    public bool IsValid
    {
        get
        {
            // Strictly later only, so an end time equal to the current time still counts as valid.
            if (m_dtTo.Ticks < CGameProxy.Instance.CurrentDateTime.Ticks) { //time over;
                return false;
            }

            return true;
        }
    }

    public double GetTotalSeconds(DateTime dtCur) {
        // Turns negative once dtCur is past the end time.
        return (m_dtTo - dtCur).TotalSeconds;
    }

    public string GetRemainTime(DateTime dtCur) {
        double[] arrTim = new double[4];

        // Counts down to 30 minutes before the end, so the method returns an empty string in the
        // last 30 minutes even while IsValid is still true.
        TimeSpan ts = m_dtTo.AddMinutes(-30) - dtCur;
        System.Text.StringBuilder sbdTmp = new System.Text.StringBuilder();
        if (ts.TotalSeconds >= 0) {
            // When a day or more remains, the label shows days and any hours but no minutes. For
            // example, 1 day 2 h 15 m gives "1日2時間", and 1 day 0 h gives "1日".
            if (ts.Days >= 1) {
                sbdTmp.Append(string.Format("{0}日", ts.Days));
            }

            if (sbdTmp.Length == 0) {
                if (ts.Hours >= 1) {
                    sbdTmp.Append(string.Format("{0}時間", ts.Hours));
                }
            }
            else {
                if (ts.Hours > 0) {
                    sbdTmp.Append(string.Format("{0}時間", ts.Hours));
                }
                return string.Format("ダンジョン終了まで残り{0} ", sbdTmp.ToString());
            }

            // Reached only when less than a day remains. 2 h 15 m gives "2時間15分", 0 h 7 m gives
            // "7分", and 40 seconds gives "1分未満". Every non-empty result ends with a space.
            if (sbdTmp.Length == 0) {
                if (ts.Minutes >= 1) {
                    sbdTmp.Append(string.Format("{0}分", ts.Minutes));
                    return string.Format("ダンジョン終了まで残り{0} ", sbdTmp.ToString());
                }
                else {
                    sbdTmp.Append("1分未満 ");
                    return string.Format("ダンジョン終了まで残り{0} ", sbdTmp.ToString());
                }
            }
            else {
                if(ts.Minutes > 0) {
                    sbdTmp.Append(string.Format("{0}分", ts.Minutes));
                }
                return string.Format("ダンジョン終了まで残り{0} ", sbdTmp.ToString());
            }
        }
        
        return string.Empty;
    }

}
