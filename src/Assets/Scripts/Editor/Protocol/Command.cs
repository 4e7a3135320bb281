/*
 * Sends a command to the server as a one-line XML request posted to CDefine.CMD_URL, then parses
 * the reply into the Response that the subclass creates. Send starts the Execute coroutine on a
 * shared hidden MonoBehaviour, which is created on first use and kept across scene loads. The call
 * therefore returns at once, and completion is signalled only through Finished. Transport errors
 * and parse exceptions both end up in m_sError, which isOK and isAllOK check.
 */
using System;
using System.Collections;
using System.Text;
using System.Xml.Linq;
using UnityEngine;

/// <summary>
/// サーバーへのコマンド（XML要求）の基底クラス
/// </summary>
public abstract class Command
{
	private string m_sName;
	private Response m_response;
	private string m_sError;

	public event EventHandler Finished;

	protected Command(string sName)
	{
		m_sName = sName;
	}

	public Response response
	{
		get { return m_response; }
	}

	/// <summary>
	/// 通信が正常（応答を受け取った）
	/// </summary>
	public bool isOK
	{
		get { return (null == m_sError) && (null != m_response); }
	}

	/// <summary>
	/// 通信も処理結果も正常
	/// </summary>
	public bool isAllOK
	{
		get { return (null == m_sError) && (null != m_response) && m_response.isOK; }
	}

	protected abstract Response CreateResponse();

	protected virtual XElement MakeRequestXml()
	{
		return new XElement("request", new XAttribute("cmd", m_sName));
	}

	/// <summary>
	/// 要求を送信し、応答を受けたらFinishedを呼ぶ
	/// </summary>
	public void Send()
	{
		if (null == s_sender)
		{
			s_sender = Util.CreateComponent<Sender>(typeof(Command).Name);
			UnityEngine.Object.DontDestroyOnLoad(s_sender.gameObject);
		}
		s_sender.StartCoroutine(Execute());
	}

	private IEnumerator Execute()
	{
		WWW www = new WWW(CDefine.CMD_URL, Encoding.UTF8.GetBytes(MakeRequestXml().ToString(SaveOptions.DisableFormatting)), (Hashtable)null);
		yield return www;

		m_sError = www.error;
		if (null == m_sError)
		{
			try
			{
				m_response = CreateResponse();
				m_response.Parse(www.text);
			}
			catch (Exception ex)
			{
				m_sError = Util.ToString(ex, true);
			}
		}

		// Finished is raised after a failure as well, so handlers must check isOK or isAllOK.
		if (null != Finished)
		{
			Finished(this, EventArgs.Empty);
		}
	}

	private static Sender s_sender;

	private class Sender : MonoBehaviour
	{
	}
}
