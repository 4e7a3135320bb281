/*
 * Shared base of the begin-purchase replies: after the base body handling, it reads the tranNo
 * attribute as a long for every subclass.
 */
using System.Xml.Linq;

/// <summary>
/// 課金購入開始の応答: 取引番号（共通部分）
/// </summary>
public abstract class BeginPurchaseResponse : CertificationRequiredResponse
{
	private long m_lnTranNo;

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
