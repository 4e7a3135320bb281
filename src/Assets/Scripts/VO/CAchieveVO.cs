/************************************************
 *	업적정보 VO클래스
 * **********************************************/
using System;

public class CAchieveVO
{
	private int m_nAchvNo;		// 업적번호
    private int m_nCurLvl;      // 현재레벨
    private int m_nCurCnt;      // 현재횟수
    private string m_sStt;      // 수령여부
	private string m_sTit;		// 제목
	private int m_nMaxLvl;		// 최대레벨
	private int m_nAchvCnt;     // 달성횟수: 599
	private string m_sCnts;		// 내용: 599개 처치
	private int m_nItemCd;		// 보상아이템 코드
	private int m_nItemCnt;     // 보상아이템 수량
    /// <summary>
    /// Cumulative target that CurrentCount measures m_nCurCnt against; m_nAchvCnt is treated as the
    /// width of the last step below it.
    /// </summary>
    private int m_nAccAchvCnt;  // 누적달성횟수: 599 (현재 표시용)
    private int m_nStLvl;       // 시작레벨

    /// <summary>
    /// Twelve positional arguments, many of them adjacent ints; the order does not match
    /// CAchieveMstVO.
    /// </summary>
    public CAchieveVO(int nAchvNo, int nCurLvl, int nCurCnt, string sStt, string sTit , int nMaxLvl, int nAchvCnt
        , string sCnts, int nItemCd, int nItemCnt, int nAccAchvCnt, int nStLvl)
	{
        m_nAchvNo = nAchvNo;
        m_nCurLvl = nCurLvl;
        m_nCurCnt = nCurCnt;
        m_sStt = sStt;
        m_sTit = sTit;
        m_nMaxLvl = nMaxLvl;
        m_nAchvCnt = nAchvCnt;
        m_sCnts = sCnts;
        m_nItemCd = nItemCd;
        m_nItemCnt = nItemCnt;
        m_nAccAchvCnt = nAccAchvCnt;
        m_nStLvl = nStLvl;
	}

    public int AchieveNo
    {
        get { return m_nAchvNo; }
    }

    public int CurrentLevel
    {
        get { return m_nCurLvl; }
    }

    public int CurrentCount
    {
        get 
        {
            // Converts the cumulative count into progress within the step: with accumulated target
            // 599, step 300 and current 450, the step starts at 299 and the result is 151; at or
            // past 599 the step size 300 is returned, and a current count below the step start
            // gives a negative value.
            if (m_nCurCnt >= m_nAccAchvCnt)
            {
                return m_nAchvCnt;
            }
            else
            {
                return m_nCurCnt - (m_nAccAchvCnt - m_nAchvCnt);
            }
        }
    }

    public string Status
    {
        get { return m_sStt; }
    }

    public string Title
    {
        get { return m_sTit; }
    }

    public int MaxLevel
    {
        get { return m_nMaxLvl; }
    }

    public int AchieveCount
    {
        get { return m_nAchvCnt; }
    }

    public string Contents
    {
        get 
        {
            // Fills a {0} placeholder with the step target m_nAchvCnt, not the cumulative
            // m_nAccAchvCnt, so the text shows the per-step goal; the contents string must be
            // non-null.
            if ( m_sCnts.IndexOf("{0}") > -1 )
            {
                return string.Format(m_sCnts, m_nAchvCnt);
            } else {
                return m_sCnts;
            }
        }
    }

    public int ItemCode
    {
        get { return m_nItemCd; }
    }

    public int ItemCount
    {
        get { return m_nItemCnt; }
    }

    public int StartLevel
    {
        get { return m_nStLvl; }
    }
}
