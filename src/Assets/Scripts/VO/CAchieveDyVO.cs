/************************************************
 *	업적 일일 미션용 VO클래스
 * **********************************************/
using System;

public class CAchieveDyVO
{
    /// <summary>
    /// Fields are set once by the constructor and read through getters only; no setter exists, so a
    /// new instance is needed to change progress or receive status.
    /// </summary>
    private int m_nAchvNo;		// 업적번호
	private string m_sTit;		// 제목
	private string m_sCnts;		// 내용: 599개 처치
	private int m_nAchvCnt;     // 달성횟수: 599
    private int m_nItemCd;      // 보상아이템 코드
    private int m_nItemCnt;     // 보상아이템 수량
    private int m_nCurCnt;      // 현재횟수
    private string m_sStt;      // 수령여부

    public CAchieveDyVO(int nAchvNo, string sTit, string sCnts, int nAchvCnt, int nItemCd, int nItemCnt, int nCurCnt
        , string sStt)
	{
        m_nAchvNo = nAchvNo;
        m_nCurCnt = nCurCnt;
        m_sStt = sStt;
        m_sTit = sTit;
        m_nAchvCnt = nAchvCnt;
        m_sCnts = sCnts;
        m_nItemCd = nItemCd;
        m_nItemCnt = nItemCnt;
	}

    public int AchieveNo
    {
        get { return m_nAchvNo; }
    }

    public string Title
    {
        get { return m_sTit; }
    }

    public string Contents
    {
        get
        {
            // When the contents text holds a {0} placeholder it is filled with the target count,
            // e.g. "{0} kills" with target 599 becomes "599 kills"; a higher placeholder such as
            // {1} would make string.Format throw FormatException, since only one argument is
            // passed.
            if (m_sCnts.IndexOf("{0}") > -1)
            {
                return string.Format(m_sCnts, m_nAchvCnt);
            }
            else
            {
                return m_sCnts;
            }
        }
    }

    public int AchieveCount
    {
        get { return m_nAchvCnt; }
    }

    public int ItemCode
    {
        get { return m_nItemCd; }
    }

    public int ItemCount
    {
        get { return m_nItemCnt; }
    }

    public int CurrentCount
    {
        get 
        {
            // Progress is capped at the target for display: current 650 with target 599 gives 599,
            // while current 120 gives 120; achievement number 1 skips the cap and returns its raw
            // count.
            if (m_nCurCnt >= m_nAchvCnt)
            {
                // 접속만 조건에서 최대 달성개수를 넘어가는 현상 확인. 서버는 정상인데 클라에서 문제 발생.
                if (m_nAchvNo == 1)
                {
                    return m_nCurCnt;
                } else {
                    return m_nAchvCnt;
                }
            }
            else
            {
                return m_nCurCnt;
            }
        }
    }

    public string Status
    {
        get { return m_sStt; }
    }
}
