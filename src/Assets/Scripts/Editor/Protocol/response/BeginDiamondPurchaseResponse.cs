/// <summary>
/// ダイヤ購入開始の応答: 取引番号
/// </summary>
public class BeginDiamondPurchaseResponse : BeginPurchaseResponse
{
}
