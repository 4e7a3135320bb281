/*
 * Per-row data for CollectionsCell: list index, character, icon atlas and click delegate, all
 * public fields; Index wraps m_Index.
 */
using System;
using UnityEngine;

public class CollectionsCellData : IReuseCellData 
{
	public int		m_Index ;
	public CCharacterVO		charcVO;
	public UIAtlas m_uiAtlas;
	public EventDelegate sEventClickMethod;
	
	// 初期化
	public CollectionsCellData ()
	{
	}
	
	public int Index 
	{
		get 
		{
			return m_Index;
		}
		set 
		{
			m_Index = value;
		}
	}
}
