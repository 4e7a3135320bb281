/// <summary>
/// ダイヤ購入失敗（決済結果を送る）
/// </summary>
public class FailDiamondPurchaseCommand : FailPurchaseCommand
{
	/// <summary>
	/// Sends as command FailDiamondPurchase; FailPurchaseCommand supplies the fields and the
	/// response.
	/// </summary>
	public FailDiamondPurchaseCommand() : base("FailDiamondPurchase")
	{
	}
}
