/*
 * Reads the reply to a completed gold lottery purchase: after the base body handling, the prize
 * and acntGold attributes are parsed as integers.
 */
using System.Xml.Linq;

/// <summary>
/// ゴールドガチャ購入確定の応答
/// </summary>
public class CompleteGoldLotteryPurchaseResponse : CertificationRequiredResponse
{
	private int m_nPrize;
	private int m_nAccountGold;

	public CompleteGoldLotteryPurchaseResponse()
	{
	}

	/// <summary>
	/// 当たったゴールド
	/// </summary>
	public int prize
	{
		get
		{
			return m_nPrize;
		}
	}

	/// <summary>
	/// 購入後の所持ゴールド
	/// </summary>
	public int accountGold
	{
		get
		{
			return m_nAccountGold;
		}
	}

	protected override void HandleBodyXml()
	{
		base.HandleBodyXml();

		m_nPrize = int.Parse((string) m_xeBody.Attribute("prize"));
		// The attribute is named acntGold even though the property is accountGold.
		m_nAccountGold = int.Parse((string) m_xeBody.Attribute("acntGold"));
	}
}
