using System.Xml.Linq;

/// <summary>
/// ダイヤプレゼント購入開始の応答: 取引番号
/// </summary>
public class BeginDiamondGiftPurchaseResponse : CertificationRequiredResponse
{
	private long m_lnTranNo;

	public BeginDiamondGiftPurchaseResponse()
	{
	}

	/// <summary>
	/// 取引番号
	/// </summary>
	public long tranNo
	{
		get
		{
			return m_lnTranNo;
		}
	}

	protected override void HandleBodyXml()
	{
		base.HandleBodyXml();

		m_lnTranNo = long.Parse((string) m_xeBody.Attribute("tranNo"));
	}
}
