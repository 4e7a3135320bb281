/*
 * Holds a snapshot of a player's PvP account and derives values from it on every read.
 * CurrentAppCount refills a point counter over time from a base value and a timestamp, capped at
 * MAX_APP. RemainTimeSec and RemainTime build on that count and on the same elapsed time, both
 * measured against CGameProxy's current time.
 */
using UnityEngine;
using System;
using System.Globalization;

public class CPvpAccountVO {

	private const int			MAX_APP = 10;
	private int					m_nAreaCd;
	private int					m_nPvpNo;
	private int					m_nScr;
	
	private int					m_nWin;
	private int					m_nLose;
	private int					m_nSWin;
	private int					m_nRanking;
	private int					m_nAppBase;
	private DateTime			m_dtApp;
	private int					m_nAppMin;
	private float				m_fPer;
	
	private string				m_sNicknm;
	private string				m_sProfImg;
	private long				m_lnAcntNo;
	
	private int					m_nRnkScr;
	
	private int					m_nAccExpr;
	
	public CPvpAccountVO(int nAreaCd, int nPvpNo, int nScr, 
							int nWin, int nLose, int nSWin, int nRanking, 
							int nAppBase, string sAppDt, int nAppMin, 
							string sNicknm, string sProfImg, long lnAcntNo, int nRnkScr, int nAccExpr) {
		this.m_nAreaCd = nAreaCd;
		this.m_nPvpNo = nPvpNo;
		this.m_nScr = nScr;
		
		this.m_nWin = nWin;
		this.m_nLose = nLose;
		this.m_nSWin = nSWin;
		this.m_nRanking = nRanking;
		
		this.m_nAppBase = nAppBase;
		this.m_dtApp = DateTime.ParseExact(sAppDt, "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
		this.m_nAppMin = nAppMin;
		
		this.m_sNicknm = sNicknm;
		this.m_sProfImg = sProfImg;
		this.m_lnAcntNo = lnAcntNo;
		
		this.m_nRnkScr = nRnkScr;
		
		this.m_nAccExpr = nAccExpr;
	}
	
	public int Level { get { return CGameProxy.Instance.AccountLevelManager.GetLevel(m_nAccExpr); } }
	public int RankScore { get { return m_nRnkScr; } }
	public long AccountNo { get { return m_lnAcntNo; } }
	public string Nickname { get { return m_sNicknm; } }
	public string ProfileImage { get { return m_sProfImg; } }
	public int AreaCode { get { return m_nAreaCd; } }
	public int PvpNo { get { return m_nPvpNo; } }
	public int Score { get { return m_nScr; } }
	public int Win { get { return m_nWin; } }
	public int Total { get { return m_nWin + m_nLose; } }
	public int ConsWin { get { return m_nSWin; } }
	public int Ranking { get { return m_nRanking; } }
	public float Per { get { return m_fPer; } set { m_fPer = value; } }
	/// <summary>
	/// Score bands of 200 starting at 1500 map to levels 3 to 9. The level 2 boundary is strict, so
	/// 1300 gives 1, 1301 gives 2 and 2000 gives 5.
	/// </summary>
	public int PvpLevel { 
		get {
			if(m_nScr >= 2700)
				return 9;
			if(m_nScr >= 2500)
				return 8;
			if(m_nScr >= 2300)
				return 7;
			if(m_nScr >= 2100)
				return 6;
			if(m_nScr >= 1900)
				return 5;
			if(m_nScr >= 1700)
				return 4;
			if(m_nScr >= 1500)
				return 3;
			if(m_nScr > 1300)
				return 2;
			
			return 1;
		}
	}
	
	public int CurrentAppCount { 
		get { 
			// A base already at or above the cap is returned unchanged, so it can exceed MAX_APP.
			if(this.m_nAppBase >= MAX_APP) return this.m_nAppBase;
			TimeSpan ts = CGameProxy.Instance.CurrentDateTime - this.m_dtApp;
			
			// One point is added for each full m_nAppMin minutes since m_dtApp. For example, base
			// 3, a 30-minute period and 95 minutes elapsed gives 3 + 5700/1800, truncated to 3,
			// for a total of 6.
			int nAppCount = this.m_nAppBase + (int)(ts.TotalSeconds * (1.0f / (this.m_nAppMin * 60.0f)));
			if(nAppCount > MAX_APP)
				nAppCount = MAX_APP;
			
			return nAppCount;
		} 
	}
	
	public int RemainTimeSec {
		get {
			int nAppCount = this.CurrentAppCount;
			
			if(nAppCount >= MAX_APP)
				return 0;
			
			TimeSpan ts = CGameProxy.Instance.CurrentDateTime - this.m_dtApp;

			// The time to the next point is the period minus the elapsed part of the current
			// period, and each further point up to the cap adds a full period. With count 6, a
			// 1800 s period and 5700 s elapsed: 1800 - 300 = 1500, then 3 × 1800 + 1500 = 6900 s
			// until the count reaches MAX_APP.
			int nTotalSec = this.m_nAppMin * 60 - ((int)(ts.TotalSeconds) % (this.m_nAppMin * 60));			
			nTotalSec = (MAX_APP - nAppCount - 1) * (this.m_nAppMin * 60) + nTotalSec;
						
			return nTotalSec;
		}
	}
	
	public string RemainTime { 
		get {
			int nAppCount = this.CurrentAppCount;
			
			if(nAppCount >= MAX_APP)
				return "-- : --";
			
			TimeSpan ts = CGameProxy.Instance.CurrentDateTime - this.m_dtApp;
			
			// Unlike RemainTimeSec, this shows only the time to the next point, padded to two
			// digits by the 0# format; 1500 seconds prints 25 : 00.
			int nTotalSec = this.m_nAppMin * 60 - ((int)(ts.TotalSeconds) % (this.m_nAppMin * 60)); 
			
			int nMin = (int)(nTotalSec / 60.0f);
			int nSec = (nTotalSec) % 60;
			
			return (nMin).ToString("0#") + " : " + (nSec).ToString("0#");
		}
	}
}
