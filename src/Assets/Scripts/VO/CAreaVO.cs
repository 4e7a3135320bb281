/*
 * Holds one area's code, name and reward character number, plus optional PVP account and event
 * dungeon references that callers assign after construction. The dungeon, fever area and defense
 * area lists start empty and are filled by callers through the list references the getters return;
 * GetDungeon and GetDungeonIndex search the dungeon list by code.
 */
using System.Collections.Generic;
public class CAreaVO
{
	// area kind (passed where no reward character applies)
	public enum TYPE
	{
		PVE = 0,
	}

	private int m_nAreaCd;						// 지역코드
	private string m_sAreaNm;					// 지역명
	private int m_nCharcNo;						// 보상지역캐릭터no
	private CPvpAccountVO m_pvpAcntVO;			// PVP 상대 정보(플레이어)
	private CPvpAccountVO m_pvpEnmyAcntVO;		// PVP 상대 정보(적)
	private CEvtDgnVO m_evtDgnVO;				// 이벤트던전 정보
	
	/// <summary>
	/// Created with the instance and never replaced, so a reference taken from DungeonList stays in
	/// sync with later additions.
	/// </summary>
	private List<CDungeonVO> m_dungeonList = new List<CDungeonVO>();
	private List<CFeverAreaVO> m_fvrList = new List<CFeverAreaVO>();
	private List<CDefenseAreaVO> m_defList = new List<CDefenseAreaVO>();
	
	public CAreaVO(int nAreaCd, string sAreaNm, int nCharcNo)
	{
		m_nAreaCd = nAreaCd;
		m_sAreaNm = sAreaNm;
		m_nCharcNo = nCharcNo;
	}
	
	public CEvtDgnVO EventDungeonVO
	{
		get {return m_evtDgnVO;}
		set {m_evtDgnVO = value;}
	}
	
	public CPvpAccountVO PvpEnemyAccountVO
	{
		get {return m_pvpEnmyAcntVO;}
		set {m_pvpEnmyAcntVO = value;}
	}
	
	public CPvpAccountVO PvpAccountVO
	{
		get {return m_pvpAcntVO;}
		set {m_pvpAcntVO = value;}
	}
	
	public int AreaCode
	{
		get {return m_nAreaCd;}
	}
	
	public string AreaName
	{
		get {return m_sAreaNm;}
	}
	
	public int AreaRewardsCharNo
	{
		get {return m_nCharcNo;}
	}

	public List<CDungeonVO> DungeonList
	{
		get {return m_dungeonList;}
	}

	public List<CFeverAreaVO> FeverAreaList
	{
		get {return m_fvrList;}
	}

	public List<CDefenseAreaVO> DefenseAreaList
	{
		get {return m_defList;}
	}

	public CDungeonVO GetDungeon(int nDgnCd)
	{
		// Linear scan returning the first dungeon whose code matches, or null when none does, e.g.
		// on an empty list; GetDungeonIndex uses the same scan and returns -1 instead.
		for(int i=0; i<m_dungeonList.Count; i++)
		{
			if (m_dungeonList[i].DungeonCode == nDgnCd)
			{
				return m_dungeonList[i];
			}
		}
		
		return null;
	}
	
	public int GetDungeonIndex(int nDgnCd)
	{
		for (int i = 0; i < m_dungeonList.Count; i++)
        {
            if (m_dungeonList[i].DungeonCode == nDgnCd)
			{
				return i;
			}
        }
		
		return -1;
	}
}
