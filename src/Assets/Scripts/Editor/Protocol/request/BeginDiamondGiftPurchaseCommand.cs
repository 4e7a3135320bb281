using System.Xml.Linq;

/// <summary>
/// ダイヤプレゼント購入開始（取引番号を受け取る）
/// </summary>
public class BeginDiamondGiftPurchaseCommand : CertificationRequiredCommand
{
	private long m_lnTargetAccNo;
	private int m_nGoodsNo;
	private string m_sPriceText;

	public BeginDiamondGiftPurchaseCommand() : base("BeginDiamondGiftPurchase")
	{
	}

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
		return new BeginDiamondGiftPurchaseResponse();
	}

	protected override XElement MakeRequestXml()
	{
		XElement xeReq = base.MakeRequestXml();
		xeReq.SetAttributeValue("targetAccNo", m_lnTargetAccNo);
		xeReq.SetAttributeValue("goodsNo", m_nGoodsNo);
		xeReq.SetAttributeValue("priceText", m_sPriceText);
		return xeReq;
	}
}
