/// <summary>
/// パッケージ購入確定（決済結果を送る）
/// </summary>
public class CompletePackagePurchaseCommand : CompletePurchaseCommand
{
	/// <summary>
	/// Sends as command CompletePackagePurchase with the transaction and payment fields from
	/// CompletePurchaseCommand.
	/// </summary>
	public CompletePackagePurchaseCommand() : base("CompletePackagePurchase")
	{
	}

	protected override Response CreateResponse()
	{
		return new CompletePackagePurchaseResponse();
	}
}
