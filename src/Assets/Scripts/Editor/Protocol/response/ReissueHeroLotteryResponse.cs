/*
 * Response that reads the account dia value and the reissued lottery ID, then parses each
 * heroLotteryTarget child into an array. Unlike HeroLotteryInfoResponse, it reads no entries.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml.Linq;

public class ReissueHeroLotteryResponse : CertificationRequiredResponse 
{
	private int m_nAccountDia;
	private long m_lnLotteryId;
	private XHeroLotteryTarget [] m_targets;
	
	public ReissueHeroLotteryResponse() 
	{
	}
	
	public int accountDia 
	{
		get 
		{
			return m_nAccountDia;
		}
	}

	public long lotteryId 
	{
		get 
		{
			return m_lnLotteryId;
		}
	}

	public XHeroLotteryTarget [] targets 
	{
		get 
		{
			return m_targets;
		}
	}
	
	/// <summary>
	/// Handles the body xml.
	/// </summary>
	protected override void HandleBodyXml() 
	{
		base.HandleBodyXml ();

		// Both numbers are parsed before the targets, so a bad target element still leaves these
		// two updated.
		m_nAccountDia = int.Parse ((string) m_xeBody.Attribute ("acntDia")) ;
		m_lnLotteryId = long.Parse ((string) m_xeBody.Attribute ("lotteryId")) ;
		
		List<XHeroLotteryTarget> lntTarget_list = new List<XHeroLotteryTarget>() ;
		foreach(XElement eTarget in m_xeBody.Elements("heroLotteryTarget")) 
		{
			XHeroLotteryTarget target_ = new XHeroLotteryTarget() ;
			target_.Parse (eTarget) ;
			lntTarget_list.Add (target_) ;
		}
		// Empty array, not null, when the body has no targets.
		m_targets = lntTarget_list.ToArray() ;
	}
}
