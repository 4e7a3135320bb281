using System;
using UnityEngine;

/// <summary>
/// 友達招待(Mobblo)一覧のCellのデータ
/// </summary>
public class FriendAddMobbloCellData : IReuseCellData
{
	public int		m_Index ;

	public static string	sIds = string.Empty ;	// 招待を送った muid (` 区切り)

	// 初期化
	public FriendAddMobbloCellData ()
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
