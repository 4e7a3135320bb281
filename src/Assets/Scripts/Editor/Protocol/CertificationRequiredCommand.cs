/*
 * Base for commands that act for an account. It adds an accountNo attribute to the request element
 * built by Command, so the value should be set before Send or 0 is sent.
 */
using System.Xml.Linq;

/// <summary>
/// アカウント認証が必要なコマンド
/// </summary>
public abstract class CertificationRequiredCommand : Command
{
	private long m_lnAccountNo;

	protected CertificationRequiredCommand(string sName) : base(sName)
	{
	}

	public long accountNo
	{
		get { return m_lnAccountNo; }
		set { m_lnAccountNo = value; }
	}

	protected override XElement MakeRequestXml()
	{
		XElement xeReq = base.MakeRequestXml();
		xeReq.SetAttributeValue("accountNo", m_lnAccountNo);
		return xeReq;
	}
}
