/// <summary>
/// ダイヤプレゼント購入失敗（決済結果を送る）
/// </summary>
public class FailDiamondGiftPurchaseCommand : FailPurchaseCommand
{
	/// <summary>
	/// Sends as command FailDiamondGiftPurchase; FailPurchaseCommand supplies the fields and the
	/// response.
	/// </summary>
	public FailDiamondGiftPurchaseCommand() : base("FailDiamondGiftPurchase")
	{
	}
}
