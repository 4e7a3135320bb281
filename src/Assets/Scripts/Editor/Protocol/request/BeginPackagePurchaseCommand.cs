using System.Xml.Linq;

/// <summary>
/// パッケージ購入開始（取引番号を受け取る）
/// </summary>
public class BeginPackagePurchaseCommand : CertificationRequiredCommand
{
	private int m_nGoodsNo;
	private string m_sPriceText;

	public BeginPackagePurchaseCommand() : base("BeginPackagePurchase")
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
		return new BeginPackagePurchaseResponse();
	}

	protected override XElement MakeRequestXml()
	{
		XElement xeReq = base.MakeRequestXml();
		xeReq.SetAttributeValue("goodsNo", m_nGoodsNo);
		xeReq.SetAttributeValue("priceText", m_sPriceText);
		return xeReq;
	}
}
