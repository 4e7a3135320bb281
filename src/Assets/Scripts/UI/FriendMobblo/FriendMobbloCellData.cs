/*
 * Holds one game-friend row for the reusable list: the friend's JSON object and the visit and SP
 * delegates. The static sIds is shared by every row.
 */
using System;
using UnityEngine;
using LitJson;

/// <summary>
/// ゲームフレンド(Mobblo)一覧のCellのデータ
/// </summary>
public class FriendMobbloCellData : IReuseCellData
{
	public int		m_Index ;
	public JsonData		jFriend ;
	public EventDelegate	onClickVst ;			// 訪問ボタン
	public EventDelegate	onClickBtn ;			// SP送付ボタン

	public static string	sIds = string.Empty ;	// 今日SPを送った muid (` 区切り)

	// 初期化
	public FriendMobbloCellData ()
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
