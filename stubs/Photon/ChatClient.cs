// Stand-in for Photon Chat: ChatClient, connected to an in-process relay instead of the Photon servers.
// Each request queues its answers; the client's listener gets them on its next Service().
using System;
using System.Collections.Generic;

namespace ExitGames.Client.Photon.Chat
{
	public class ChatClient
	{
		private const int kHistoryMax = 100;

		#region Relay (shared by every client of the process)

		private static readonly object s_lock = new object();
		private static readonly Dictionary<string, List<ChatClient>> s_subscribers = new Dictionary<string, List<ChatClient>>();
		private static readonly Dictionary<string, List<KeyValuePair<string, object>>> s_history = new Dictionary<string, List<KeyValuePair<string, object>>>();

		#endregion

		private IChatClientListener m_listener;
		private List<Action> m_pending = new List<Action>();
		private ChatState m_state = ChatState.Uninitialized;
		private string m_sUserId;

		public ChatClient(IChatClientListener listener)
		{
			m_listener = listener;
		}

		public ChatState State { get { return m_state; } }

		private void Queue(Action a)
		{
			lock (s_lock)
			{
				m_pending.Add(a);
			}
		}

		private void ChangeState(ChatState state)
		{
			m_state = state;
			m_listener.OnChatStateChange(state);
		}

		public bool Connect(string sAppId, string sAppVersion, string sUserId, object authValues)
		{
			if (string.IsNullOrEmpty(sAppId) || m_state == ChatState.ConnectingToFrontEnd || m_state == ChatState.ConnectedToFrontEnd)
				return false;
			m_sUserId = sUserId;
			// The client goes straight to ConnectingToFrontEnd here, whereas Photon's ChatClient
			// first connects to and authenticates on a name server, passing through further
			// states, before it connects to the front end.
			m_state = ChatState.ConnectingToFrontEnd;
			Queue(() =>
			{
				ChangeState(ChatState.ConnectedToFrontEnd);
				m_listener.OnConnected();
			});
			return true;
		}

		/// Delivers what the relay holds for this client: state changes, subscriptions, messages.
		public void Service()
		{
			List<Action> pending;
			lock (s_lock)
			{
				pending = m_pending;
				m_pending = new List<Action>();
			}
			foreach (Action a in pending)
				a();
		}

		public bool Subscribe(string[] channels, int nMessagesFromHistory)
		{
			if (m_state != ChatState.ConnectedToFrontEnd || channels == null || channels.Length == 0)
				return false;
			bool[] results = new bool[channels.Length];
			lock (s_lock)
			{
				for (int i = 0; i < channels.Length; i++)
				{
					List<ChatClient> subs;
					if (!s_subscribers.TryGetValue(channels[i], out subs))
						s_subscribers[channels[i]] = subs = new List<ChatClient>();
					if (!subs.Contains(this))
						subs.Add(this);
					results[i] = true;
				}
				m_pending.Add(() => m_listener.OnSubscribed(channels, results));
				foreach (string sChannel in channels)
				{
					List<KeyValuePair<string, object>> history;
					if (!s_history.TryGetValue(sChannel, out history) || history.Count == 0 || nMessagesFromHistory == 0)
						continue;
					int nCount = nMessagesFromHistory < 0 ? history.Count : Math.Min(nMessagesFromHistory, history.Count);
					List<KeyValuePair<string, object>> last = history.GetRange(history.Count - nCount, nCount);
					string sName = sChannel;
					m_pending.Add(() => m_listener.OnGetMessages(sName, last.ConvertAll(kv => kv.Key).ToArray(), last.ConvertAll(kv => kv.Value).ToArray()));
				}
			}
			return true;
		}

		public bool Unsubscribe(string[] channels)
		{
			if (m_state != ChatState.ConnectedToFrontEnd || channels == null || channels.Length == 0)
				return false;
			lock (s_lock)
			{
				foreach (string sChannel in channels)
				{
					List<ChatClient> subs;
					if (s_subscribers.TryGetValue(sChannel, out subs))
						subs.Remove(this);
				}
				m_pending.Add(() => m_listener.OnUnsubscribed(channels));
			}
			return true;
		}

		/// Sends the message to every client subscribed to the channel (the sender too), kept in the channel's history.
		public bool PublishMessage(string sChannel, object message)
		{
			if (m_state != ChatState.ConnectedToFrontEnd || string.IsNullOrEmpty(sChannel))
				return false;
			string sSender = m_sUserId;
			lock (s_lock)
			{
				List<KeyValuePair<string, object>> history;
				if (!s_history.TryGetValue(sChannel, out history))
					s_history[sChannel] = history = new List<KeyValuePair<string, object>>();
				history.Add(new KeyValuePair<string, object>(sSender, message));
				if (history.Count > kHistoryMax)
					history.RemoveAt(0);
				List<ChatClient> subs;
				if (s_subscribers.TryGetValue(sChannel, out subs))
				{
					foreach (ChatClient c in subs)
					{
						ChatClient target = c;
						target.m_pending.Add(() => target.m_listener.OnGetMessages(sChannel, new string[] { sSender }, new object[] { message }));
					}
				}
			}
			return true;
		}

		public void Disconnect()
		{
			lock (s_lock)
			{
				foreach (List<ChatClient> subs in s_subscribers.Values)
					subs.Remove(this);
				m_pending.Clear();
			}
			if (m_state == ChatState.Disconnected || m_state == ChatState.Uninitialized)
				return;
			m_state = ChatState.Disconnected;
			Queue(() =>
			{
				m_listener.OnChatStateChange(ChatState.Disconnected);
				m_listener.OnDisconnected();
			});
		}
	}
}
