/// <summary>
/// ゴールドガチャ購入確定（決済結果を送る）
/// </summary>
public class CompleteGoldLotteryPurchaseCommand : CompletePurchaseCommand
{
	/// <summary>
	/// Sends as command CompleteGoldLotteryPurchase with the transaction and payment fields from
	/// CompletePurchaseCommand.
	/// </summary>
	public CompleteGoldLotteryPurchaseCommand() : base("CompleteGoldLotteryPurchase")
	{
	}

	protected override Response CreateResponse()
	{
		return new CompleteGoldLotteryPurchaseResponse();
	}
}
