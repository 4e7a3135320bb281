/*
 * Holds one PvP ranking entry: identity, score, rank and ranking score, with Level looked up from
 * account experience through CGameProxy. Two tier properties map a score to levels 1 to 9 using
 * the same bands, one from the current score and one from the ranking score.
 */
using UnityEngine;

public class CPvpRankVO {

	private int					m_nAreaCd;
	private int					m_nPvpNo;
	private long				m_lnAcntNo;
	private int					m_nScr;
	
	private int					m_nRanking;
	
	private string				m_sNicknm;
	private string				m_sProfImg;
	
	private int					m_nRnkScr;
	
	private int					m_nAccExpr;
	
	public CPvpRankVO(int nAreaCd, int nPvpNo, long lnAcntNo, int nScr, int nRanking, string sNicknm, string sProfImg, int nRnkScr, int nAccExpr) {
		this.m_nAreaCd = nAreaCd;
		this.m_nPvpNo = nPvpNo;
		this.m_lnAcntNo = lnAcntNo;
		this.m_nScr = nScr;
		this.m_nRanking = nRanking;
		
		this.m_sNicknm = sNicknm;
		this.m_sProfImg = sProfImg;
		
		this.m_nRnkScr = nRnkScr;
		
		this.m_nAccExpr = nAccExpr;
	}
	
	public int RankScore { get { return m_nRnkScr; } }
	public long AccountNo { get { return m_lnAcntNo; } }
	public int Score { get { return m_nScr; } }
	public int Ranking { get { return m_nRanking; } }
	public string Nickname { get { return m_sNicknm; } }
	public string ProfileImage { get { return m_sProfImg; } }
	
	public int Level { get { return CGameProxy.Instance.AccountLevelManager.GetLevel(m_nAccExpr); } }
	
	/// <summary>
	/// A score of 2700 or more is level 9, and each 200 lower drops one level, down to 1500 for
	/// level 3. Any score above 1300 is level 2.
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
	
	/// <summary>
	/// Uses the same thresholds as PvpLevel but applies them to m_nRnkScr; for example, a ranking
	/// score of 1500 gives 3 and 1300 gives 1.
	/// </summary>
	public int PvpRankLevel { 
		get {
			if(m_nRnkScr >= 2700)
				return 9;
			if(m_nRnkScr >= 2500)
				return 8;
			if(m_nRnkScr >= 2300)
				return 7;
			if(m_nRnkScr >= 2100)
				return 6;
			if(m_nRnkScr >= 1900)
				return 5;
			if(m_nRnkScr >= 1700)
				return 4;
			if(m_nRnkScr >= 1500)
				return 3;
			if(m_nRnkScr > 1300)
				return 2;
			
			return 1;
		}
	}
}
