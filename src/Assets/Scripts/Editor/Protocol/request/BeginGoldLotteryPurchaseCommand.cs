/// <summary>
/// ゴールドガチャ購入開始（取引番号を受け取る）
/// </summary>
public class BeginGoldLotteryPurchaseCommand : BeginPurchaseCommand
{
	/// <summary>
	/// Sends as command BeginGoldLotteryPurchase with the account, goods number and price text from
	/// the base classes.
	/// </summary>
	public BeginGoldLotteryPurchaseCommand() : base("BeginGoldLotteryPurchase")
	{
	}

	protected override Response CreateResponse()
	{
		return new BeginGoldLotteryPurchaseResponse();
	}
}
