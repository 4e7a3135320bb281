using System.Collections.Generic;

/// <summary>
/// Level table: the level reached by an accumulated experience.
/// Holds CLevelVO rows (heroes) or CAccountLevelVO rows (player), sorted by level.
/// </summary>
public class CLevelManager
{
	#region Variables
	private List<CLevelVO> m_lvlList = new List<CLevelVO>();
	#endregion

	#region Properties
	public List<CLevelVO> LevelList
	{
		get { return this.m_lvlList; }
	}
	#endregion

	#region Methods
	/// <summary>
	/// Highest level of the table
	/// </summary>
	public int GetMaxLevel()
	{
		int nMax = 1;
		foreach (CLevelVO lvlVO in this.m_lvlList)
		{
			if (lvlVO.Level > nMax) nMax = lvlVO.Level;
		}
		return nMax;
	}

	/// <summary>
	/// Level reached with the accumulated experience (a level starts at its TotalExperience)
	/// </summary>
	public int GetLevel(int nAccExpr)
	{
		CLevelVO lvlVO = GetLevelVOByExpr(nAccExpr);
		return (lvlVO == null) ? 1 : lvlVO.Level;
	}

	/// <summary>
	/// Progress (0..1) inside the current level; 1 at the highest level
	/// </summary>
	public float GetExprRatio(int nAccExpr)
	{
		CLevelVO curVO = GetLevelVOByExpr(nAccExpr);
		if (curVO == null) return 0f;

		CLevelVO nextVO = GetLevelVO(curVO.Level + 1);
		if (nextVO == null) return 1f;

		int nSpan = nextVO.TotalExperience - curVO.TotalExperience;
		if (nSpan <= 0) return 1f;

		float fRatio = (float)(nAccExpr - curVO.TotalExperience) / nSpan;
		return (fRatio < 0f) ? 0f : ((fRatio > 1f) ? 1f : fRatio);
	}

	/// <summary>
	/// Row of the level (null if the table has none)
	/// </summary>
	public CLevelVO GetLevelVO(int nLvl)
	{
		foreach (CLevelVO lvlVO in this.m_lvlList)
		{
			if (lvlVO.Level == nLvl) return lvlVO;
		}
		return null;
	}

	private CLevelVO GetLevelVOByExpr(int nAccExpr)
	{
		CLevelVO found = null;
		foreach (CLevelVO lvlVO in this.m_lvlList)
		{
			if (lvlVO.TotalExperience <= nAccExpr && (found == null || lvlVO.Level > found.Level))
			{
				found = lvlVO;
			}
		}
		return found;
	}
	#endregion
}
