/*
 * Reads the reply to a completed diamond gift: after the base body handling, the purchaseDia and
 * bonusDia attributes are parsed as integers and exposed read-only. If either attribute is
 * missing, int.Parse throws.
 */
using System.Xml.Linq;

/// <summary>
/// ダイヤプレゼント購入確定の応答
/// </summary>
public class CompleteDiamondGiftPurchaseResponse : CertificationRequiredResponse
{
	private int m_nPurchaseDia;
	private int m_nBonusDia;

	public CompleteDiamondGiftPurchaseResponse()
	{
	}

	/// <summary>
	/// プレゼントしたダイヤ
	/// </summary>
	public int purchaseDia
	{
		get
		{
			return m_nPurchaseDia;
		}
	}

	/// <summary>
	/// ポストに送ったボーナスダイヤ
	/// </summary>
	public int bonusDia
	{
		get
		{
			return m_nBonusDia;
		}
	}

	protected override void HandleBodyXml()
	{
		base.HandleBodyXml();

		m_nPurchaseDia = int.Parse((string) m_xeBody.Attribute("purchaseDia"));
		m_nBonusDia = int.Parse((string) m_xeBody.Attribute("bonusDia"));
	}
}
