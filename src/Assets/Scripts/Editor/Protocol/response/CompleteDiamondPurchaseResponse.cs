/*
 * Reads the reply to a completed diamond purchase: after the base body handling, purchaseDia,
 * bonusType and bonusDia are parsed as integers in that order and exposed read-only.
 */
using System.Xml.Linq;

/// <summary>
/// ダイヤ購入確定の応答
/// </summary>
public class CompleteDiamondPurchaseResponse : CertificationRequiredResponse
{
	private int m_nPurchaseDia;
	private int m_nBonusType;
	private int m_nBonusDia;

	public CompleteDiamondPurchaseResponse()
	{
	}

	/// <summary>
	/// 購入したダイヤ
	/// </summary>
	public int purchaseDia
	{
		get
		{
			return m_nPurchaseDia;
		}
	}

	/// <summary>
	/// ボーナス種類 (0:なし 1:新規 2:初回 3,4:イベント)
	/// </summary>
	public int bonusType
	{
		get
		{
			return m_nBonusType;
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
		// bonusType is stored as the raw number, and nothing checks it against the values listed
		// on the property.
		m_nBonusType = int.Parse((string) m_xeBody.Attribute("bonusType"));
		m_nBonusDia = int.Parse((string) m_xeBody.Attribute("bonusDia"));
	}
}
