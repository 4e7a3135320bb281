/*
 * Response that reads the lottery ID from the body, then parses each heroLotteryTarget and
 * heroLotteryEntry child with its own Parse method into arrays. The fields update in order (ID,
 * targets, entries), so a failure part way leaves the earlier ones updated.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Xml.Linq;

public class HeroLotteryInfoResponse : CertificationRequiredResponse 
{
	private long m_lnLotteryId;
	private XHeroLotteryTarget [] m_targets;
	private XHeroLotteryEntry [] m_entries;

	public HeroLotteryInfoResponse() 
	{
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

	public XHeroLotteryEntry [] entries 
	{
		get 
		{
			return m_entries;
		}
	}

	/// <summary>
	/// Handles the body xml.
	/// </summary>
	protected override void HandleBodyXml() 
	{
		base.HandleBodyXml();

		// A missing lotteryId attribute throws before any target is read.
		m_lnLotteryId = long.Parse ((string) m_xeBody.Attribute ("lotteryId")) ;

		List<XHeroLotteryTarget> target_list_ = new List<XHeroLotteryTarget>() ;
		foreach(XElement eTarget in m_xeBody.Elements("heroLotteryTarget")) 
		{
			XHeroLotteryTarget target_ = new XHeroLotteryTarget() ;
			target_.Parse (eTarget) ;

			target_list_.Add (target_) ;
		}

		// ToArray gives an empty array, not null, when no such elements exist; the arrays are null
		// only before parsing.
		m_targets = target_list_.ToArray() ;

		List<XHeroLotteryEntry> entry_list_ = new List<XHeroLotteryEntry>() ;
		foreach(XElement eEntry in m_xeBody.Elements("heroLotteryEntry"))
		{
			XHeroLotteryEntry entry_ = new XHeroLotteryEntry() ;
			entry_.Parse (eEntry) ;

			entry_list_.Add (entry_) ;
		}

		m_entries = entry_list_.ToArray () ;
	}
}
