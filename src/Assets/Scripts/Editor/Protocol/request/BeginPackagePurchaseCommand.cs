/// <summary>
/// パッケージ購入開始（取引番号を受け取る）
/// </summary>
public class BeginPackagePurchaseCommand : BeginPurchaseCommand
{
	/// <summary>
	/// Sends as command BeginPackagePurchase with the account, goods number and price text from the
	/// base classes.
	/// </summary>
	public BeginPackagePurchaseCommand() : base("BeginPackagePurchase")
	{
	}

	protected override Response CreateResponse()
	{
		return new BeginPackagePurchaseResponse();
	}
}
