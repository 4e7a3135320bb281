using UnityEngine;
using System.Xml.Linq;

/// <summary>
/// Xヒーロー抽選ターゲット情報
/// </summary>
public class XHeroLotteryTarget {
	/// <summary>
	/// The responses look up this element by the literal "heroLotteryTarget", not by this constant,
	/// so keep them in step.
	/// </summary>
	public const string kElementName = "heroLotteryTarget" ;	// 要素名
	
	public const string kXA_targetId = "targetId" ;				// 抽選ターゲットID
	public const string kXA_charcNo = "charcNo" ;				// ヒーローNO
	
	private long		m_lnTargetId ;							// 抽選ターゲットID
	private int			m_nCharcNo ;							// ヒーローNO
	
	/// <summary>
	/// Gets or sets the target id.
	/// </summary>
	/// <value>
	/// 抽選ターゲットID
	/// </value>
	public long targetId
	{
		get
		{
			return m_lnTargetId ;
		}
		set
		{
			m_lnTargetId = value ;
		}
	}
	
	/// <summary>
	/// Gets or sets the charc no.
	/// </summary>
	/// <value>
	/// ヒーローNO
	/// </value>
	public int charcNo
	{
		get
		{
			return m_nCharcNo ;
		}
		set
		{
			m_nCharcNo = value ;
		}
	}
	
	/// <summary>
	/// Parse the specified xeElmt.
	/// </summary>
	/// <param name="xeElmt">Xe elmt.</param>
	public void Parse(XElement xeElmt) 
	{
		// A null element throws. If charcNo fails to parse, targetId has already been overwritten.
		if(null == xeElmt)
		{
			throw new System.ArgumentNullException() ;
		}
		
		m_lnTargetId = long.Parse ((string) xeElmt.Attribute (kXA_targetId)) ;
		m_nCharcNo = int.Parse ((string) xeElmt.Attribute (kXA_charcNo)) ;
	}
}
