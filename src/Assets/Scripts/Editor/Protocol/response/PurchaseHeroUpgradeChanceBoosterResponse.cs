/*
 * Response that reads the account dia value and a Base64 inventory string, then decodes the string
 * to text.
 */
using System;
using UnityEngine;

public class PurchaseHeroUpgradeChanceBoosterResponse : CertificationRequiredResponse 
{
	private int m_nAccountDia;
	private string m_sInventoryData ;
	
	public PurchaseHeroUpgradeChanceBoosterResponse() 
	{
	}
	
	public int accountDia 
	{
		get 
		{
			return m_nAccountDia;
		}
	}

	/// <summary>
	/// アイテムを取得
	/// </summary>
	public string inventoryData 
	{
		get 
		{
			return m_sInventoryData;
		}
	}

	protected override void HandleBodyXml() 
	{
		base.HandleBodyXml();
		m_nAccountDia = int.Parse((string) m_xeBody.Attribute("acntDia"));
		// The Base64 value is decoded as UTF-8. A missing attribute yields null without an
		// exception, while malformed Base64 throws FormatException.
		m_sInventoryData = StringUtil.FromBase64String((string) m_xeBody.Attribute("inventoryData")) ;
	}
}
