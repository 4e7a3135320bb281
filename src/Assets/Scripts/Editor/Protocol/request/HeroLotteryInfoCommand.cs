using UnityEngine;

/// <summary>
/// Request "HeroLotteryInfo"; its reply is parsed by HeroLotteryInfoResponse.
/// </summary>
public class HeroLotteryInfoCommand : CertificationRequiredCommand 
{
	public HeroLotteryInfoCommand() : base("HeroLotteryInfo") 
	{
	}

	/// <summary>
	/// Creates the response.
	/// </summary>
	/// <returns>The response.</returns>
	protected override Response CreateResponse() 
	{
		return new HeroLotteryInfoResponse();
	}
}
