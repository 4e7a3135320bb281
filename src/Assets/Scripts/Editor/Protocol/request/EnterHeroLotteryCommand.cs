/*
 * Builds the EnterHeroLottery request for an account by adding the lotteryId and slotNo
 * attributes, and expects an EnterHeroLotteryResponse. Both values are sent as 0 unless they are
 * set before Send.
 */
using System.Xml.Linq;

/// <summary>
/// ヒーロー抽選に登録（スロットを開ける）
/// </summary>
public class EnterHeroLotteryCommand : CertificationRequiredCommand
{
	private long m_lnLotteryId;
	private int m_nSlotNo;

	public EnterHeroLotteryCommand() : base("EnterHeroLottery")
	{
	}

	public long lotteryId
	{
		get
		{
			return m_lnLotteryId;
		}
		set
		{
			m_lnLotteryId = value;
		}
	}

	public int slotNo
	{
		get
		{
			return m_nSlotNo;
		}
		set
		{
			m_nSlotNo = value;
		}
	}

	protected override Response CreateResponse()
	{
		return new EnterHeroLotteryResponse();
	}

	protected override XElement MakeRequestXml()
	{
		XElement xeReq = base.MakeRequestXml();
		xeReq.SetAttributeValue("lotteryId", m_lnLotteryId);
		xeReq.SetAttributeValue("slotNo", m_nSlotNo);
		return xeReq;
	}
}
