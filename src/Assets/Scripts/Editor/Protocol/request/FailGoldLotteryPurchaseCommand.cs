/// <summary>
/// ゴールドガチャ購入失敗（決済結果を送る）
/// </summary>
public class FailGoldLotteryPurchaseCommand : FailPurchaseCommand
{
	/// <summary>
	/// Sends as command FailGoldLotteryPurchase; FailPurchaseCommand supplies the fields and the
	/// response.
	/// </summary>
	public FailGoldLotteryPurchaseCommand() : base("FailGoldLotteryPurchase")
	{
	}
}
