/*
 * Reads the reply to a completed package purchase: after the base body handling, it parses the
 * slot-replacement flag and Base64-decodes the account and goods texts with StringUtil. The
 * separator-delimited text is left for callers to split.
 */
using System.Xml.Linq;

/// <summary>
/// パッケージ購入確定の応答
/// </summary>
public class CompletePackagePurchaseResponse : CertificationRequiredResponse
{
	private bool m_bHeroSlotItemReplaced;
	private string m_sAcntData;
	private string m_sUseGoodsListData;

	public CompletePackagePurchaseResponse()
	{
	}

	/// <summary>
	/// スロット拡張済みのためダイヤに置き換えた
	/// </summary>
	public bool heroSlotItemReplaced
	{
		get
		{
			return m_bHeroSlotItemReplaced;
		}
	}

	/// <summary>
	/// アカウント行 (\u0002区切り)
	/// </summary>
	public string acntData
	{
		get
		{
			return m_sAcntData;
		}
	}

	/// <summary>
	/// 使用中グッズ (行\u0001, 項目\u0002)
	/// </summary>
	public string useGoodsListData
	{
		get
		{
			return m_sUseGoodsListData;
		}
	}

	protected override void HandleBodyXml()
	{
		base.HandleBodyXml();

		// bool.Parse accepts only "true" or "false", in any letter case, and throws on any other
		// text.
		m_bHeroSlotItemReplaced = bool.Parse((string) m_xeBody.Attribute("heroSlotItemReplaced"));
		m_sAcntData = StringUtil.FromBase64String((string) m_xeBody.Attribute("acntData"));
		m_sUseGoodsListData = StringUtil.FromBase64String((string) m_xeBody.Attribute("useGoodsListData"));
	}
}
