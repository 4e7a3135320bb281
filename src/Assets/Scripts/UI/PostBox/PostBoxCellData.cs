/*
 * Holds one post box cell's data for a reusable scroll view: its index, the post item shown and
 * the receive button's callback.
 */
using System;
using UnityEngine;

/// <summary>
/// ポストのCellのデータ
/// </summary>
public class PostBoxCellData : IReuseCellData
{
	public int		m_Index ;
	public CPostItemVO	postItemVO ;
	public EventDelegate	onClickReceive ;		// 「受け取る」ボタン

	// 初期化
	public PostBoxCellData ()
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
