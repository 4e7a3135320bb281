/// <summary>
/// ダイヤ購入開始（取引番号を受け取る）
/// </summary>
public class BeginDiamondPurchaseCommand : BeginPurchaseCommand
{
	/// <summary>
	/// Sends as command BeginDiamondPurchase with the goods number and price text from
	/// BeginPurchaseCommand.
	/// </summary>
	public BeginDiamondPurchaseCommand() : base("BeginDiamondPurchase")
	{
	}

	protected override Response CreateResponse()
	{
		return new BeginDiamondPurchaseResponse();
	}
}
