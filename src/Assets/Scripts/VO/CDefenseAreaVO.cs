using System.Collections.Generic;

/// <summary>
/// 방어모드 지역정보 VO
/// </summary>
public class CDefenseAreaVO
{
	/// <summary>
	/// Defense-mode stage. Scalars are fixed at construction, and both monster lists are filled by
	/// callers through the getters.
	/// </summary>
	private int m_nDefCd;			// 방어코드
	private string m_sScnNm;		// 조선정보: 씬명	
	private int m_nPrice;			// 조선정보: 가격
	private int m_nPoHp;			// 조선정보: 포탈HP
	private int m_nCrHp;			// 조선정보: 보물상자HP
	private int m_nPoCnt;			// 조선정보: 포탈수
	private int m_nAreaCd;			// 조선정보: 지역코드
	private int m_nItemDrop;		// 조선정보: 아이템(장비)드랍률	
	
	/// <summary>
	/// Both lists start empty and are never null. General and boss monsters are kept apart so each
	/// list can be read alone.
	/// </summary>
	private List<CMonsterVO> m_monList = new List<CMonsterVO>();	// 조선정보: 일반몹정보
	private List<CMonsterVO> m_monList2 = new List<CMonsterVO>();	// 조선정보: 보스몹정보
	
	/// <summary>
	/// 생성자
	/// </summary>
	/// <param name='nDefCd'>방어코드</param>
	/// <param name='sScnNm'>조선정보: 씬명</param>
	/// <param name='nPrice'>조선정보: 가격</param>
	/// <param name='nPoHp'>조선정보: 포탈HP</param>
	/// <param name='nCrHp'>조선정보: 보물상자HP</param>
	/// <param name='nPoCnt'>조선정보: 포탈수</param>
	/// <param name='nAreaCd'>조선정보: 지역코드</param>
	/// <param name='nItemDrop'>조선정보: 아이템드랍률</param>
	public CDefenseAreaVO(int nDefCd, string sScnNm, int nPrice, int nPoHp, int nCrHp, int nPoCnt, int nAreaCd, int nItemDrop)
	{
		// Price, HP values and counts are all ints passed by position, so swapped arguments
		// compile without warning.
		m_nDefCd = nDefCd;
		m_sScnNm = sScnNm;
		m_nPrice = nPrice;
		m_nPoHp = nPoHp;
		m_nCrHp = nCrHp;
		m_nPoCnt = nPoCnt;
		m_nAreaCd = nAreaCd;
		m_nItemDrop = nItemDrop;
	}
	
	/// <summary>
	/// 일반몹 리스트
	/// </summary>
	/// <returns>The general monster list.</returns>
	public List<CMonsterVO> GeneralMonsterList
	{
		get {return m_monList;}
	}
	
	/// <summary>
	/// 보스몹 리스트
	/// </summary>
	/// <returns>The boss monster list.</returns>
	public List<CMonsterVO> BossMonsterList
	{
		get {return m_monList2;}
	}
	
	/// <summary>
	/// 디펜스코드
	/// </summary>
	/// <returns>The defense code.</returns>
	public int DefenseCode
	{
		get {return m_nDefCd;}
	}
	/// <summary>
	/// 씬명
	/// </summary>
	/// <returns>The scene name.</returns>
	public string SceneName
	{
		get {return m_sScnNm;}
	}
	
	/// <summary>
	/// 가격
	/// </summary>
	/// <returns>The price.</returns>
	public int Price
	{
		get {return m_nPrice;}
	}
	
	/// <summary>
	/// 포탈 hp
	/// </summary>
	/// <returns>The portal health point.</returns>
	public int PortalHealthPoint
	{
		get {return m_nPoHp;}
	}
	
	/// <summary>
	/// 크리스탈 hp
	/// </summary>
	/// <returns>The crystal health point.</returns>
	public int CrystalHealthPoint
	{
		get {return m_nCrHp;}
	}
	
	/// <summary>
	/// 포탈 수
	/// </summary>
	/// <returns>The portal count.</returns>
	public int PortalCount
	{
		get {return m_nPoCnt;}
	}
	
	/// <summary>
	/// 지역코드
	/// </summary>
	/// <returns>The area code.</returns>
	public int AreaCode
	{
		get {return m_nAreaCd;}
	}
	
	/// <summary>
	/// 장비아이템 드랍 퍼센트
	/// </summary>
	/// <returns>The item drop per.</returns>
	public int ItemDropPer
	{
		// Whole-number percent as stored. No range check is made here.
		get {return m_nItemDrop;}
	}
}
