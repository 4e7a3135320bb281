// Stand-in for the Unity engine: WWW, real HTTP requests (and file:// reads) answered in the background.
using System;
using System.Collections;
using System.Collections.Generic;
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

		public WWW(string sUrl) : this(sUrl, null, (Dictionary<string, string>)null)
		{
		}

		public WWW(string sUrl, byte[] postData, Hashtable headers) : this(sUrl, postData, ToDictionary(headers))
		{
		}

		public WWW(string sUrl, byte[] postData, Dictionary<string, string> headers)
		{
			url = sUrl;
			if (sUrl.StartsWith("file://"))
			{
				string sPath = sUrl.Substring(7);
				if (File.Exists(sPath))
					m_bytes = File.ReadAllBytes(sPath);
				else
					m_sError = "Couldn't open file " + sPath;
				m_bDone = true;
				return;
			}
			HttpRequestMessage req = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, sUrl);
			if (postData != null)
				req.Content = new ByteArrayContent(postData);
			if (headers != null)
				foreach (KeyValuePair<string, string> h in headers)
					if (!req.Headers.TryAddWithoutValidation(h.Key, h.Value) && req.Content != null)
						req.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
			Task.Run(async () =>
			{
				try
				{
					HttpResponseMessage res = await s_client.SendAsync(req);
					m_bytes = await res.Content.ReadAsByteArrayAsync();
					if (!res.IsSuccessStatusCode)
						m_sError = (int)res.StatusCode + " " + res.ReasonPhrase;
				}
				catch (Exception e)
				{
					m_sError = e.Message;
				}
				m_bDone = true;
			});
		}

		private static Dictionary<string, string> ToDictionary(Hashtable headers)
		{
			if (headers == null)
				return null;
			Dictionary<string, string> d = new Dictionary<string, string>();
			foreach (DictionaryEntry e in headers)
				d[e.Key.ToString()] = e.Value == null ? "" : e.Value.ToString();
			return d;
		}

		public string url { get; private set; }
		public bool isDone { get { return m_bDone; } }
		public float progress { get { return m_bDone ? 1f : 0f; } }
		public string error { get { return m_bDone ? m_sError : null; } }
		public byte[] bytes { get { return m_bDone ? m_bytes : null; } }
		public string text { get { return m_bDone && m_bytes != null ? System.Text.Encoding.UTF8.GetString(m_bytes) : ""; } }

		/// Downloaded asset bundles hold only blank placeholder art.
		public AssetBundle assetBundle
		{
			get { return m_bDone && m_sError == null ? new AssetBundle(url) : null; }
		}

		public static WWW LoadFromCacheOrDownload(string sUrl, int nVersion)
		{
			return new WWW(sUrl);
		}

		public void Dispose()
		{
		}
	}

	public class WWWForm
	{
		private Dictionary<string, string> m_headers = new Dictionary<string, string>();

		public Dictionary<string, string> headers { get { return m_headers; } }
	}

	public class AssetBundle : Object
	{
		internal AssetBundle(string sName)
		{
			name = sName;
		}

		public Object Load(string sName)
		{
			return Assets.Blank(sName, typeof(GameObject));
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
