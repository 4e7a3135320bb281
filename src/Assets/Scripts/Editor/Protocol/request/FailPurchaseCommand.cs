/*
 * Shared request part for reporting a failed purchase. It sends the transaction number with the
 * payment result and message but no payment purchase number. Subclasses that do not override
 * CreateResponse all get FailPurchaseResponse and give only their command name.
 */
using System.Xml.Linq;

/// <summary>
/// 課金購入失敗（決済結果を送る）の共通部分
/// </summary>
public abstract class FailPurchaseCommand : CertificationRequiredCommand
{
	private long m_lnTranNo;
	private string m_sPaymentResult;
	private string m_sPaymentMessage;

	protected FailPurchaseCommand(string sName) : base(sName)
	{
	}

	public long tranNo
	{
		get
		{
			return m_lnTranNo;
		}
		set
		{
			m_lnTranNo = value;
		}
	}

	public string paymentResult
	{
		get
		{
			return m_sPaymentResult;
		}
		set
		{
			m_sPaymentResult = value;
		}
	}

	public string paymentMessage
	{
		get
		{
			return m_sPaymentMessage;
		}
		set
		{
			m_sPaymentMessage = value;
		}
	}

	protected override Response CreateResponse()
	{
		return new FailPurchaseResponse();
	}

	protected override XElement MakeRequestXml()
	{
		XElement xeReq = base.MakeRequestXml();
		xeReq.SetAttributeValue("tranNo", m_lnTranNo);
		// Null strings are left out as attributes by SetAttributeValue instead of being sent
		// empty.
		xeReq.SetAttributeValue("paymentResult", m_sPaymentResult);
		xeReq.SetAttributeValue("paymentMessage", m_sPaymentMessage);
		return xeReq;
	}
}
