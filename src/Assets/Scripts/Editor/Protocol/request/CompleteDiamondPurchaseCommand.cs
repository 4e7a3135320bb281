/// <summary>
/// ダイヤ購入確定（決済結果を送る）
/// </summary>
public class CompleteDiamondPurchaseCommand : CompletePurchaseCommand
{
	/// <summary>
	/// Sends as command CompleteDiamondPurchase with the transaction and payment fields from
	/// CompletePurchaseCommand.
	/// </summary>
	public CompleteDiamondPurchaseCommand() : base("CompleteDiamondPurchase")
	{
	}

	protected override Response CreateResponse()
	{
		return new CompleteDiamondPurchaseResponse();
	}
}
