/*
 * Holds the world chat channel number, valid from 1 to 100, which is sent on subscription index 0
 * of CGameProxy. Change ignores out-of-range numbers, SendMessage masks banned words before
 * sending, and AddMessage writes local notices into the world chat window.
 */
using UnityEngine;

/// <summary>
/// ワールドチャット (チャンネル 1～100, CGameProxy の購読チャンネル 0番)
/// </summary>
public class WorldChatChannel
{
	#region Constants
	public const int		MIN_CHANNEL_NO	= 1;
	public const int		MAX_CHANNEL_NO	= 100;
	public const int		CHANNEL_INDEX	= 0;
	public const string		WINDOW_PATH		= "PanelChat/Chat Window1/Chat Input";
	#endregion

	#region Fields
	private int				m_nWorldChannelNo	= 0;
	#endregion

	#region Properties
	public int worldChannelNo
	{
		get { return m_nWorldChannelNo; }
	}
	#endregion

	#region Methods
	public static bool IsValidWorldChannelNo(int nChannelNo)
	{
		return nChannelNo >= MIN_CHANNEL_NO && nChannelNo <= MAX_CHANNEL_NO;
	}

	public void SetChannelNo(int nChannelNo)
	{
		m_nWorldChannelNo = nChannelNo;
	}

	/// <summary>
	/// チャンネル変更: 購読を解除し、解除後に新しいチャンネルを購読する
	/// </summary>
	public void Change(int nChannelNo)
	{
		// Out-of-range numbers leave both the stored number and the subscription unchanged.
		if (!IsValidWorldChannelNo(nChannelNo))
		{
			return;
		}
		m_nWorldChannelNo = nChannelNo;
		CGameProxy.Instance.ChangeChannel(nChannelNo);
	}

	/// <summary>
	/// 発言 (禁止語は伏せ字)
	/// </summary>
	public void SendMessage(string sText)
	{
		if (string.IsNullOrEmpty(sText) || !ChatManager.instance.connected)
		{
			return;
		}
		CGameProxy.Instance.SendChatMessage(CHANNEL_INDEX, ChatTextFilter.instance.Filter(sText));
	}

	/// <summary>
	/// お知らせなどをチャット窓に出す
	/// </summary>
	public void AddMessage(string sMsg)
	{
		UITextList uiTextList = ChatManager.FindTextList(WINDOW_PATH);
		if (uiTextList != null)
		{
			// NGUI colour markup draws the notice in that colour, with [-] ending the colour;
			// nothing is added if the window is not found.
			uiTextList.Add("[FFC435]" + sMsg + "[-]");
		}
	}

	public void RefreshChatWindow()
	{
		ChatManager.instance.RefreshChatWindows();
	}
	#endregion
}
