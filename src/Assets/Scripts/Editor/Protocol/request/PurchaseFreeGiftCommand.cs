/*
 * Certified request named PurchaseFreeGift that adds no fields and pairs with
 * PurchaseFreeGiftResponse.
 */
using UnityEngine;

public class PurchaseFreeGiftCommand : CertificationRequiredCommand
{
	public PurchaseFreeGiftCommand() : base("PurchaseFreeGift") 
	{
	}

	protected override Response CreateResponse()
	{
		return new PurchaseFreeGiftResponse();
	}
}
