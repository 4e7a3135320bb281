using UnityEngine;

/// <summary>
/// Request "ReissueHeroLottery"; its reply is parsed by ReissueHeroLotteryResponse.
/// </summary>
public class ReissueHeroLotteryCommand : CertificationRequiredCommand 
{
	public ReissueHeroLotteryCommand() : base("ReissueHeroLottery") 
	{
	}

	/// <summary>
	/// Creates the response.
	/// </summary>
	/// <returns>The response.</returns>
	protected override Response CreateResponse() 
	{
		return new ReissueHeroLotteryResponse();
	}
}
