using UnityEngine;
using System.Xml.Linq;

/// <summary>
/// Xヒーロー抽選登録情報
/// </summary>
public class XHeroLotteryEntry {
	/// <summary>
	/// Element and attribute names used by Parse. The responses iterate using the literal
	/// "heroLotteryEntry", so change both together.
	/// </summary>
	public const string kElementName = "heroLotteryEntry" ;		// 要素名

	public const string kXA_slotNo = "slotNo" ;					// スロット番号
	public const string kXA_prizeTargetId = "prizeTargetId" ;	// 当選ターゲットID
	public const string kXA_prizeHeroNo = "prizeHeroNo" ;		// 交換ヒーローNO
	
	private int			m_nSlotNo ;								// スロット番号
	private long		m_lnPrizeTargetId ;						// 当選ターゲットID
	private int			m_nPrizeHeroNo ;						// 交換ヒーローNO
	
	public int slotNo
	{
		get
		{
			return m_nSlotNo ;
		}
		set
		{
			m_nSlotNo = value ;
		}
	}
	
	/// <summary>
	/// Gets or sets the prize target id.
	/// </summary>
	/// <value>
	/// 当選ターゲットID
	/// </value>
	public long prizeTargetId
	{
		get
		{
			return m_lnPrizeTargetId ;
		}
		set
		{
			m_lnPrizeTargetId = value ;
		}
	}
	
	/// <summary>
	/// Gets or sets the prize hero no.
	/// </summary>
	/// <value>
	/// 交換ヒーローNO
	/// </value>
	public int prizeHeroNo
	{
		get
		{
			return m_nPrizeHeroNo ;
		}
		set
		{
			m_nPrizeHeroNo = value ;
		}
	}
	
	/// <summary>
	/// Parse the specified xeElmt.
	/// </summary>
	/// <param name="xeElmt">Xe elmt.</param>
	public void Parse(XElement xeElmt) 
	{
		// A null element throws. A missing or non-numeric attribute also throws, and any fields
		// assigned before that failure keep their new values.
		if(null == xeElmt)
		{
			throw new System.ArgumentNullException() ;
		}
		
		m_nSlotNo = int.Parse ((string) xeElmt.Attribute (kXA_slotNo)) ;
		m_lnPrizeTargetId = long.Parse ((string) xeElmt.Attribute (kXA_prizeTargetId)) ;
		m_nPrizeHeroNo = int.Parse ((string) xeElmt.Attribute (kXA_prizeHeroNo)) ;
	}
}
