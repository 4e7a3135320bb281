/*
 * Per-row data for the friend-add cell: index, friend JSON and invite delegate. The static sIds is
 * one shared backquote-separated ID string that every cell reads when it draws.
 */
using System;
using UnityEngine;
using LitJson;

/// <summary>
/// 友達追加一覧のCellのデータ
/// </summary>
public class FriendAddTelmelinCellData : IReuseCellData
{
	public int		m_Index ;
	public JsonData	jFriend;
	public EventDelegate onClickInvite;
	
	public static string sIds;
	
	// 初期化
	public FriendAddTelmelinCellData ()
	{
	}
	
	public int Index
	{
		get
		{
			return	m_Index ;
		}
		set
		{
			m_Index = value ;
		}
	}
}
