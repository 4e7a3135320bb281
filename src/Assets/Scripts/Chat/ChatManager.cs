/*
 * A lazily created singleton that holds the world and guild channel objects and drives the chat
 * client in CGameProxy. Init settles valid channel numbers, copies them to CGameProxy, then
 * reloads or connects. RefreshChatWindows clears both chat windows and asks CGameProxy for the
 * message history, at most once per frame.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// チャット管理: ワールドチャンネルとギルドチャンネル
/// 接続と購読は CGameProxy のチャットクライアントが行う
/// </summary>
public class ChatManager
{
	#region Fields
	private static ChatManager		s_instance		= null;

	private WorldChatChannel		m_worldChannel	= new WorldChatChannel();
	private GuildChatChannel		m_guildChannel	= new GuildChatChannel();

	private int						m_nRefreshFrame	= -1;
	#endregion

	#region Properties
	public static ChatManager instance
	{
		get
		{
			if (s_instance == null)
			{
				s_instance = new ChatManager();
			}
			return s_instance;
		}
	}

	public WorldChatChannel worldChannel
	{
		get { return m_worldChannel; }
	}

	public GuildChatChannel guildChannel
	{
		get { return m_guildChannel; }
	}

	// チャットサーバーに接続中か
	public bool connected
	{
		get { return CGameProxy.Instance.IsChatConn; }
	}
	#endregion

	#region Methods
	/// <summary>
	/// チャンネルを決めて接続する (接続中なら購読し直す)
	/// </summary>
	public void Init(int nWorldChannelNo, long lnGuildNo)
	{
		if (!WorldChatChannel.IsValidWorldChannelNo(nWorldChannelNo))
		{
			// An out-of-range world channel becomes a random one; the int overload of Random.Range
			// excludes its upper bound, hence the +1 so that 100 can be picked.
			nWorldChannelNo = Random.Range(WorldChatChannel.MIN_CHANNEL_NO, WorldChatChannel.MAX_CHANNEL_NO + 1);
		}
		m_worldChannel.SetChannelNo(nWorldChannelNo);
		// A guild number of 0 or below is stored as 0, which GuildChatChannel.SendMessage then
		// refuses.
		m_guildChannel.SetGuildNo(GuildChatChannel.IsValidGuildNo(lnGuildNo) ? lnGuildNo : 0);

		CGameProxy.Instance.SetChannelNo(nWorldChannelNo);
		CGameProxy.Instance.GCd = m_guildChannel.guildNo;

		if (connected)
		{
			CGameProxy.Instance.Reload();
		}
		else
		{
			CGameProxy.Instance.ConnectChat();
		}
	}

	/// <summary>
	/// 両方のチャット窓を履歴から書き直す (1フレームに1回)
	/// </summary>
	public void RefreshChatWindows()
	{
		// Both channels' RefreshChatWindow come here, so a second call in the same frame returns
		// instead of clearing and refetching again.
		if (m_nRefreshFrame == Time.frameCount)
		{
			return;
		}
		m_nRefreshFrame = Time.frameCount;

		UITextList uiWorld = FindTextList(WorldChatChannel.WINDOW_PATH);
		UITextList uiGuild = FindTextList(GuildChatChannel.WINDOW_PATH);
		if (uiWorld != null)
		{
			uiWorld.Clear();
		}
		if (uiGuild != null)
		{
			uiGuild.Clear();
		}

		CGameProxy.Instance.GetChatMessage();
	}

	// チャット窓の UITextList
	public static UITextList FindTextList(string sPath)
	{
		GameObject gmObjRoot = GameObject.FindWithTag("UI Root");
		if (gmObjRoot == null)
		{
			return null;
		}

		Transform trnfInput = gmObjRoot.transform.Find(sPath);
		if (trnfInput == null)
		{
			return null;
		}

		CChatInput chatInput = trnfInput.GetComponent<CChatInput>();
		// Returns null when the UI root, the path or its CChatInput is absent, so callers must
		// check the result.
		return chatInput != null ? chatInput.textList : null;
	}
	#endregion
}
