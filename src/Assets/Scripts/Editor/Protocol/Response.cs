/*
 * Parses the server's XML reply by reading the result attribute and the body element, and calls
 * HandleBodyXml only when result is "0". A missing result attribute reads as null, so isOK is
 * false. Subclasses override HandleBodyXml to read the body.
 */
using System;
using System.Xml.Linq;

/// <summary>
/// サーバー応答（XML）の基底クラス
/// &lt;response result="0" message=""&gt;&lt;body .../&gt;&lt;/response&gt;
/// </summary>
public abstract class Response
{
	public const string kResult_OK = "0";

	protected XElement m_xeBody;
	private string m_sResult;

	public bool isOK
	{
		get { return kResult_OK == m_sResult; }
	}

	public string result
	{
		get { return m_sResult; }
	}

	public void Parse(string sXml)
	{
		XElement xeResponse = XElement.Parse(sXml);
		m_sResult = (string) xeResponse.Attribute("result");
		m_xeBody = xeResponse.Element("body");
		if (isOK)
		{
			HandleBodyXml();
		}
	}

	protected virtual void HandleBodyXml()
	{
		if (null == m_xeBody)
		{
			throw new InvalidDataException("body");
		}
	}
}
