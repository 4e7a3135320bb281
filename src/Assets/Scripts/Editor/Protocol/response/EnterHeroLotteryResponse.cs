/*
 * Reads the reply to a hero lottery entry: after the base body handling, it parses the remaining
 * diamonds and the alarm flag, Base64-decodes heroData, and builds an XHeroLotteryEntry from a
 * child element.
 */
using System.Xml.Linq;

/// <summary>
/// ヒーロー抽選登録の応答: 登録したスロット、引き当てたヒーロー、残りダイヤ
/// </summary>
public class EnterHeroLotteryResponse : CertificationRequiredResponse
{
	private int m_nAccountDia;
	private XHeroLotteryEntry m_entry;
	private string m_sHeroData;
	private bool m_bAlarm;

	public EnterHeroLotteryResponse()
	{
	}

	/// <summary>
	/// 処理結果コード (0:正常)
	/// </summary>
	public new int result
	{
		get
		{
			int nResult;
			// Hides the base result string. Text that is not an integer, such as "ok", becomes -1,
			// while "0" gives 0.
			return int.TryParse(base.result, out nResult) ? nResult : -1;
		}
	}

	public int accountDia
	{
		get
		{
			return m_nAccountDia;
		}
	}

	/// <summary>
	/// 登録したスロット
	/// </summary>
	public XHeroLotteryEntry entry
	{
		get
		{
			return m_entry;
		}
	}

	/// <summary>
	/// 引き当てたヒーロー (行\u0001, 項目\u0002)
	/// </summary>
	public string heroData
	{
		get
		{
			return m_sHeroData;
		}
	}

	/// <summary>
	/// ポストに送付した
	/// </summary>
	public bool alarm
	{
		get
		{
			return m_bAlarm;
		}
	}

	protected override void HandleBodyXml()
	{
		base.HandleBodyXml();

		m_nAccountDia = int.Parse((string) m_xeBody.Attribute("acntDia"));
		m_sHeroData = StringUtil.FromBase64String((string) m_xeBody.Attribute("heroData"));
		m_bAlarm = bool.Parse((string) m_xeBody.Attribute("alarm"));

		m_entry = new XHeroLotteryEntry();
		// The slot is read from a child element named by XHeroLotteryEntry.kElementName, not from
		// attributes on the body.
		m_entry.Parse(m_xeBody.Element(XHeroLotteryEntry.kElementName));
	}
}
