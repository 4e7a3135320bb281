/*
 * Shared request part for confirming a purchase. It adds the transaction number and the payment's
 * purchase number, result and message to the account request, and subclasses give only their
 * command name and response type.
 */
using System.Xml.Linq;

/// <summary>
/// 課金購入確定（決済結果を送る）の共通部分
/// </summary>
public abstract class CompletePurchaseCommand : CertificationRequiredCommand
{
	private long m_lnTranNo;
	private string m_sPaymentPurchaseNo;
	private string m_sPaymentResult;
	private string m_sPaymentMessage;

	protected CompletePurchaseCommand(string sName) : base(sName)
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

	public string paymentPurchaseNo
	{
		get
		{
			return m_sPaymentPurchaseNo;
		}
		set
		{
			m_sPaymentPurchaseNo = value;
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

	protected override XElement MakeRequestXml()
	{
		XElement xeReq = base.MakeRequestXml();
		xeReq.SetAttributeValue("tranNo", m_lnTranNo);
		// SetAttributeValue drops an attribute whose value is null, so string fields left unset
		// are left out of the request rather than sent empty.
		xeReq.SetAttributeValue("paymentPurchaseNo", m_sPaymentPurchaseNo);
		xeReq.SetAttributeValue("paymentResult", m_sPaymentResult);
		xeReq.SetAttributeValue("paymentMessage", m_sPaymentMessage);
		return xeReq;
	}
}
