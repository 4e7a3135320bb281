// The stand-in of the game server: an HttpListener on a loopback port that answers the client's
// requests (key exchange, login, the encrypted <request cmd=".."/> commands and the plain XML
// Command/Response protocol) from in-memory state per account.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace AllStars.Server
{
	public partial class GameServer
	{
		public const string HEADER = "Authoriation-Flyff";
		public const string HELLO = "Nice to meet  you!!!";

		private HttpListener m_listener;
		private Thread m_thread;
		private readonly Cipher m_aes = new Cipher();
		private readonly Cipher m_aesHd = Cipher.Header();

		public string Url { get; private set; }

		/// The Mobblo platform's play points (the wings), that the platform keeps per user: adds n to the
		/// user's (spends them when negative); false when they are too few. Unset (a server on its own): no
		/// platform is reached and nothing is refused.
		public Func<string, int, bool> PlayPoints;

		private bool AddWings(Account acnt, int nWings)
		{
			return PlayPoints == null || PlayPoints(acnt.UserId, nWings);
		}

		/// Starts listening on a free loopback port; answers the base URL (ending in '/').
		public string Start()
		{
			TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			int nPort = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();

			Url = "http://127.0.0.1:" + nPort + "/";
			m_listener = new HttpListener();
			m_listener.Prefixes.Add(Url);
			m_listener.Start();
			m_thread = new Thread(Loop);
			m_thread.IsBackground = true;
			m_thread.Name = "GameServer";
			m_thread.Start();
			return Url;
		}

		public void Stop()
		{
			if (m_listener == null)
				return;
			try
			{
				m_listener.Stop();
				m_listener.Close();
			}
			catch (Exception)
			{
			}
			m_listener = null;
		}

		private void Loop()
		{
			HttpListener listener = m_listener;
			while (listener != null && listener.IsListening)
			{
				HttpListenerContext ctx;
				try
				{
					ctx = listener.GetContext();
				}
				catch (Exception)
				{
					return;
				}
				try
				{
					Serve(ctx);
				}
				catch (Exception e)
				{
					Console.Error.WriteLine("GameServer: " + e);
					try
					{
						ctx.Response.StatusCode = 500;
						ctx.Response.Close();
					}
					catch (Exception)
					{
					}
				}
			}
		}

		private void Serve(HttpListenerContext ctx)
		{
			string sBody;
			using (StreamReader reader = new StreamReader(ctx.Request.InputStream, Encoding.UTF8))
			{
				sBody = reader.ReadToEnd();
			}
			string sPath = ctx.Request.Url.AbsolutePath;
			string sAnswer = ctx.Request.HttpMethod == "GET" ? Bundle(sPath) : Answer(sBody, ctx.Request.Headers[HEADER]);
			byte[] arr = Encoding.UTF8.GetBytes(sAnswer);
			ctx.Response.ContentType = "text/plain; charset=utf-8";
			ctx.Response.ContentLength64 = arr.Length;
			ctx.Response.OutputStream.Write(arr, 0, arr.Length);
			ctx.Response.Close();
		}

		// GET: an asset bundle placeholder under bundle/ (the engine stand-in gives blank art), else empty (the ping)
		private string Bundle(string sPath)
		{
			return sPath.StartsWith("/bundle/") ? "AssetBundle " + sPath.Substring(8) : "";
		}

		/// The answer to one request body (with its header, or null): the protocol without HTTP.
		public string Answer(string sBody, string sHeader)
		{
			if (sBody == null || sBody.Trim().Length == 0)
				return "";
			if (sBody == HELLO)
				return NewSessionKey();
			if (sBody.TrimStart().StartsWith("<"))
				return AnswerXml(sBody);
			string sHd = sHeader == null ? "" : m_aesHd.Decrypt(sHeader);
			if (sHd.StartsWith("__KEYCHAGNE__"))
				return m_aes.Encrypt(InitGame(sBody.Trim(), sHd.Split('`')));
			return m_aes.Encrypt(Command(m_aes.Decrypt(sBody), sHd));
		}
	}
}
