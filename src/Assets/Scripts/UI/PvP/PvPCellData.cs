/*
 * Holds one PvP hero-choice cell's data for a reusable scroll view: its index, the hero shown and
 * the callback for clicking it.
 */
using System;
using UnityEngine;

/// <summary>
/// PvP(出撃ヒーロー選択)のCellのデータ
/// </summary>
public class PvPCellData : IReuseCellData
{
	public int		m_Index ;
	public CHeroVO		heroVO ;
	public EventDelegate	onClickHero ;		// ヒーローをクリック

	// 初期化
	public PvPCellData ()
	{
	}

	public int Index
	{
		get
		{
			return m_Index ;
		}
		set
		{
			m_Index = value ;
		}
	}
}
