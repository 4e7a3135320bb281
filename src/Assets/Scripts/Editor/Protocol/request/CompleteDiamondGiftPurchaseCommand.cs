/// <summary>
/// ダイヤプレゼント購入確定（決済結果を送る）
/// </summary>
public class CompleteDiamondGiftPurchaseCommand : CompletePurchaseCommand
{
	/// <summary>
	/// Sends as command CompleteDiamondGiftPurchase with the transaction and payment fields from
	/// CompletePurchaseCommand.
	/// </summary>
	public CompleteDiamondGiftPurchaseCommand() : base("CompleteDiamondGiftPurchase")
	{
	}

	protected override Response CreateResponse()
	{
		return new CompleteDiamondGiftPurchaseResponse();
	}
}
