/*
 * Holds the guild number for guild chat, which uses subscription index 1 in CGameProxy. Change
 * stores the number (0 when invalid) in CGameProxy.GCd and reloads the subscriptions. SendMessage
 * filters text and sends it only while in a guild and connected.
 */
using UnityEngine;

/// <summary>
/// ギルドチャット (CGameProxy の購読チャンネル 1番, ギルド加入時のみ)
/// </summary>
public class GuildChatChannel
{
	#region Constants
	public const int		CHANNEL_INDEX	= 1;
	public const string		WINDOW_PATH		= "PanelChat/Chat Window2/Chat Input";
	#endregion

	#region Fields
	private long			m_lnGuildNo		= 0;
	#endregion

	#region Properties
	public long guildNo
	{
		get { return m_lnGuildNo; }
	}
	#endregion

	#region Methods
	public static bool IsValidGuildNo(long lnGuildNo)
	{
		return lnGuildNo > 0;
	}

	public void SetGuildNo(long lnGuildNo)
	{
		m_lnGuildNo = lnGuildNo;
	}

	/// <summary>
	/// ギルド変更: チャンネルを作り直して購読し直す
	/// </summary>
	public void Change(long lnGuildNo)
	{
		m_lnGuildNo = IsValidGuildNo(lnGuildNo) ? lnGuildNo : 0;
		CGameProxy.Instance.GCd = m_lnGuildNo;
		CGameProxy.Instance.Reload();
	}

	public void SendMessage(string sText)
	{
		// Empty text, no guild (a number of 0 or below) or no connection drops the message without
		// notice.
		if (string.IsNullOrEmpty(sText) || !IsValidGuildNo(m_lnGuildNo) || !ChatManager.instance.connected)
		{
			return;
		}
		CGameProxy.Instance.SendChatMessage(CHANNEL_INDEX, ChatTextFilter.instance.Filter(sText));
	}

	public void RefreshChatWindow()
	{
		ChatManager.instance.RefreshChatWindows();
	}
	#endregion
}
