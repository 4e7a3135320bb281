using System.Xml.Linq;

/// <summary>
/// ダイヤ購入開始（取引番号を受け取る）
/// </summary>
public class BeginDiamondPurchaseCommand : CertificationRequiredCommand
{
	private int m_nGoodsNo;
	private string m_sPriceText;

	public BeginDiamondPurchaseCommand() : base("BeginDiamondPurchase")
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

	protected override Response CreateResponse()
	{
		return new BeginDiamondPurchaseResponse();
	}

	protected override XElement MakeRequestXml()
	{
		XElement xeReq = base.MakeRequestXml();
		xeReq.SetAttributeValue("goodsNo", m_nGoodsNo);
		xeReq.SetAttributeValue("priceText", m_sPriceText);
		return xeReq;
	}
}
