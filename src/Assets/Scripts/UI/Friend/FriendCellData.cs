/*
 * Holds one friend row for the reusable list: the friend record, today's SP state, and the
 * delegates FriendCell wires to its buttons and long-press trigger.
 */
using System;
using UnityEngine;

/// <summary>
/// フレンド一覧のCellのデータ
/// </summary>
public class FriendCellData : IReuseCellData
{
	public int		m_Index ;
	public CFriendVO		friendVO ;
	public int			SpState ;				// 1:今日SP送付済み
	public EventDelegate	sEventClickVst ;		// 訪問ボタン
	public EventDelegate	sEventClickAdd ;		// 追加ボタン
	public EventDelegate	sEventClickSp ;			// SP送付ボタン
	public EventDelegate	OnPressHandler ;		// 長押し開始 (削除)
	public EventDelegate	OnReleaseHandler ;		// 長押し終了

	// 初期化
	public FriendCellData ()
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
