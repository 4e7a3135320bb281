/// <summary>
/// 購入失敗（Fail*PurchaseCommand）の応答: 結果のみ、bodyは不要
/// </summary>
public class FailPurchaseResponse : CertificationRequiredResponse
{
	public FailPurchaseResponse()
	{
	}

	/// <summary>
	/// This override does not call the base, so nothing is read from the body.
	/// </summary>
	protected override void HandleBodyXml()
	{
	}
}
