/*
 * Certified request named PurchaseHeroUpgradeChanceBooster that adds the goods number to the base
 * request XML and expects a PurchaseHeroUpgradeChanceBoosterResponse.
 */
using UnityEngine;
using System.Xml.Linq;

public class PurchaseHeroUpgradeChanceBoosterCommand : CertificationRequiredCommand 
{
	private int m_nGoodsNo;
	
	public PurchaseHeroUpgradeChanceBoosterCommand() : base("PurchaseHeroUpgradeChanceBooster") 
	{
	}
	
	public int GoodsNo 
	{
		get 
		{
			return m_nGoodsNo;
		}
		set 
		{
			m_nGoodsNo = value;
		}
	}
	
	/// <summary>
	/// Creates the response.
	/// </summary>
	/// <returns>The response.</returns>
	protected override Response CreateResponse() 
	{
		return new PurchaseHeroUpgradeChanceBoosterResponse();
	}
	
	protected override XElement MakeRequestXml() 
	{
		XElement xeReq = base.MakeRequestXml();
		// GoodsNo must be set before sending, or the request goes out with goodsNo="0";
		// SetAttributeValue replaces any attribute of the same name.
		xeReq.SetAttributeValue("goodsNo", m_nGoodsNo);
		return xeReq;
	}
}
