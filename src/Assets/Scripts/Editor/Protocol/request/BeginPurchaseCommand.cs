/*
 * Shared request part for starting a purchase. It adds goodsNo and priceText attributes after the
 * accountNo from CertificationRequiredCommand, and each subclass supplies only its command name
 * and response type.
 */
using System.Xml.Linq;

/// <summary>
/// 課金購入開始（取引番号を受け取る）の共通部分
/// </summary>
public abstract class BeginPurchaseCommand : CertificationRequiredCommand
{
	private int m_nGoodsNo;
	private string m_sPriceText;

	protected BeginPurchaseCommand(string sName) : base(sName)
	{
	}

	public int goodsNo
	{
		get
		{
			return m_nGoodsNo;
		}
		set
		{
			m_nGoodsNo = value;
		}
	}

	public string priceText
	{
		get
		{
			return m_sPriceText;
		}
		set
		{
			m_sPriceText = value;
		}
	}

	protected override XElement MakeRequestXml()
	{
		XElement xeReq = base.MakeRequestXml();
		xeReq.SetAttributeValue("goodsNo", m_nGoodsNo);
		xeReq.SetAttributeValue("priceText", m_sPriceText);
		return xeReq;
	}
}
