/*
 * Looks up enchant levels in a flat list where grade g occupies g + 1 consecutive entries starting
 * at index g(g+1)/2 - 1. Each entry holds a cumulative TotalPoint threshold.
 */
using System.Collections.Generic;
using UnityEngine;

public class CEnchLevelManager	
{
	private List<CEnchLevelVO>					m_enchLvlList				= new List<CEnchLevelVO> ();
	public List<CEnchLevelVO> EnchantLevelList
	{
		get{return m_enchLvlList;}
	}
	
	public int GetEnchant(int nGrd, int AccPt)
	{
		if (AccPt == 0) {
			return 0;
		}
		
		// Example: grade 2 starts at index 2 and scans 2 to 4. With TotalPoint 10, 30, 0 and AccPt
		// 15, the second entry is the first above 15, so its Enchant is returned.
		int nSIdx = (nGrd * (nGrd + 1) / 2) - 1;
		for (int i = nSIdx; i < nSIdx + nGrd + 1; i++) {
			if (m_enchLvlList [i].Grade == nGrd) {
				if (m_enchLvlList [i].TotalPoint == 0) {
					return m_enchLvlList [i].Enchant;
				}
				if (m_enchLvlList [i].TotalPoint > AccPt) {
					return m_enchLvlList [i].Enchant;
				}
			}
		}
		
		return 0;
	}
	
	public int GetLevelTotalPoint(int nGrd, int nEnch)
	{
		if (nGrd == nEnch) {
			return -1;
		}
		
		int nIdx = (nGrd * (nGrd + 1) / 2) - 1 + nEnch;
		
		if (nEnch == 0) {
			return m_enchLvlList [nIdx].TotalPoint;
		}
		// With the same grade 2 data, nEnch 1 gives 30 - 10 = 20 points for that step.
		return m_enchLvlList [nIdx].TotalPoint - m_enchLvlList [nIdx - 1].TotalPoint;
	}
	
	public int GetPrevLevelAccPoint(int nGrd, int nEnch)
	{
		if (nGrd == nEnch) {
			return -1;
		}
		
		if (nEnch == 0) {
			return 0;
		}
		
		int nIdx = (nGrd * (nGrd + 1) / 2) - 1 + nEnch;
		// With the same data, nEnch 1 returns 10, the cumulative total reached before that level.
		return m_enchLvlList [nIdx - 1].TotalPoint;
	}
}
