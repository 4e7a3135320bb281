/*
 * Response that exposes the purchase count and the gift's type, count and character number, each
 * parsed as an int attribute of the body.
 */
using System;
using UnityEngine;

public class PurchaseFreeGiftResponse : CertificationRequiredResponse
{
	private int m_nCurrentCount;

	private int m_nGiftType;
	private int m_nGiftCount;
	private int m_nCharNo;

	public PurchaseFreeGiftResponse()
	{
	}
	
	public int currentCount
	{
		get {
			return m_nCurrentCount;
		}
	}
	
	public int giftType
	{
		get {
			return m_nGiftType;
		}
	}
	
	public int giftCount
	{
		get {
			return m_nGiftCount;
		}
	}

	public int charNo
	{
		get {
			return m_nCharNo;
		}
	}

	protected override void HandleBodyXml() 
	{
		base.HandleBodyXml ();
		
		m_nCurrentCount = int.Parse ((string) m_xeBody.Attribute ("purchaseCount"));

		m_nGiftType = int.Parse ((string) m_xeBody.Attribute ("type"));
		m_nGiftCount = int.Parse ((string) m_xeBody.Attribute ("count"));
		// The attribute read here is charcNo. Any of these four attributes missing or non-numeric
		// throws and leaves the fields after it unchanged.
		m_nCharNo = int.Parse ((string)m_xeBody.Attribute ("charcNo"));
	}
}
