// Stand-in for the Unity engine: WWW, real HTTP requests (and file:// reads) answered in the background.
using System;
using System.Collections;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWW : IDisposable
	{
		private static readonly HttpClient s_client = new HttpClient();
		private volatile bool m_bDone;
		private byte[] m_bytes;
		private string m_sError;
		private string m_sCacheFile;

		public WWW(string sUrl)
		{
			Start(sUrl, null, null);
		}

		public WWW(string sUrl, byte[] postData, Hashtable headers)
		{
			Start(sUrl, postData, headers);
		}


		private void Start(string sUrl, byte[] postData, Hashtable headers)
		{
			url = sUrl;
			if (sUrl.StartsWith("file://"))
			{
				string sPath = sUrl.Substring(7);
				if (File.Exists(sPath))
				{
					m_bytes = File.ReadAllBytes(sPath);
					if (m_sCacheFile != null)
						File.WriteAllBytes(m_sCacheFile, m_bytes);
				}
				else
					m_sError = "Couldn't open file " + sPath;
				m_bDone = true;
				return;
			}
			HttpRequestMessage req = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, sUrl);
			if (postData != null)
				req.Content = new ByteArrayContent(postData);
			if (headers != null)
				foreach (DictionaryEntry h in headers)
				{
					string sKey = h.Key.ToString(), sValue = h.Value == null ? "" : h.Value.ToString();
					if (!req.Headers.TryAddWithoutValidation(sKey, sValue) && req.Content != null)
						req.Content.Headers.TryAddWithoutValidation(sKey, sValue);
				}
			Task.Run(async () =>
			{
				try
				{
					HttpResponseMessage res = await s_client.SendAsync(req);
					m_bytes = await res.Content.ReadAsByteArrayAsync();
					if (!res.IsSuccessStatusCode)
						m_sError = (int)res.StatusCode + " " + res.ReasonPhrase;
					else if (m_sCacheFile != null)
						File.WriteAllBytes(m_sCacheFile, m_bytes);
				}
				catch (Exception e)
				{
					m_sError = e.Message;
				}
				m_bDone = true;
			});
		}

		public string url { get; private set; }
		public bool isDone { get { return m_bDone; } }

		internal void Wait()
		{
			System.Threading.SpinWait.SpinUntil(() => m_bDone, 30000);
		}
		public float progress { get { return m_bDone ? 1f : 0f; } }
		public string error { get { return m_bDone ? m_sError : null; } }
		public byte[] bytes { get { return m_bDone ? m_bytes : null; } }
		public string text { get { return m_bDone && m_bytes != null ? System.Text.Encoding.UTF8.GetString(m_bytes) : ""; } }

		/// Downloaded asset bundles hold only blank placeholder art.
		public AssetBundle assetBundle
		{
			get { return m_bDone && m_sError == null ? new AssetBundle(url) : null; }
		}

		/// A downloaded image; nothing is drawn, so it is blank.
		public Texture2D texture
		{
			get
			{
				Texture2D t = new Texture2D();
				t.name = url;
				return t;
			}
		}

		/// Reads the cached copy of that version, else downloads it and keeps it in the cache.
		public static WWW LoadFromCacheOrDownload(string sUrl, int nVersion)
		{
			string sFile = Caching.Entry(sUrl, nVersion);
			if (File.Exists(sFile))
			{
				WWW cached = new WWW("file://" + sFile);
				cached.url = sUrl;
				return cached;
			}
			return new WWW(sUrl, sFile);
		}

		private WWW(string sUrl, string sCacheFile)
		{
			m_sCacheFile = sCacheFile;
			Start(sUrl, null, null);
		}

		public void Dispose()
		{
		}
	}

	public class WWWForm
	{
		private Hashtable m_headers = new Hashtable();

		public Hashtable headers { get { return m_headers; } }
	}

	public class AssetBundle : Object
	{
		internal AssetBundle(string sName)
		{
			name = sName;
		}

		public Object Load(string sName, Type type)
		{
			return Assets.Blank(sName, type);
		}

		public void Unload(bool bAll)
		{
		}
	}
}
