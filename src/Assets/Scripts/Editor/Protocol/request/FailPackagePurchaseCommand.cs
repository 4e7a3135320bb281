/// <summary>
/// パッケージ購入失敗（決済結果を送る）
/// </summary>
public class FailPackagePurchaseCommand : FailPurchaseCommand
{
	/// <summary>
	/// Sends as command FailPackagePurchase; FailPurchaseCommand supplies the fields and the
	/// response.
	/// </summary>
	public FailPackagePurchaseCommand() : base("FailPackagePurchase")
	{
	}
}
