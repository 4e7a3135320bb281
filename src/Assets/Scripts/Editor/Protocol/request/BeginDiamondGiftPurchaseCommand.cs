/*
 * Starts a diamond gift purchase. On top of the account, goods number and price text added by the
 * base classes, it sends the receiving account as targetAccNo and expects a
 * BeginDiamondGiftPurchaseResponse.
 */
using System.Xml.Linq;

/// <summary>
/// ダイヤプレゼント購入開始（取引番号を受け取る）
/// </summary>
public class BeginDiamondGiftPurchaseCommand : BeginPurchaseCommand
{
	private long m_lnTargetAccNo;

	public long targetAccNo
	{
		get
		{
			return m_lnTargetAccNo;
		}
		set
		{
			m_lnTargetAccNo = value;
		}
	}

	public BeginDiamondGiftPurchaseCommand() : base("BeginDiamondGiftPurchase")
	{
	}

	protected override Response CreateResponse()
	{
		return new BeginDiamondGiftPurchaseResponse();
	}

	protected override XElement MakeRequestXml()
	{
		XElement xeReq = base.MakeRequestXml();
		xeReq.SetAttributeValue("targetAccNo", m_lnTargetAccNo);
		return xeReq;
	}
}
