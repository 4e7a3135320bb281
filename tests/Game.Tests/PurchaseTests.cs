using System.IO;
using Xunit;

public class PurchaseTests
{
	// sends a command as the shop does and runs frames until it is answered
	private static T Send<T>(GameHost host, T command) where T : Command
	{
		bool bDone = false;
		command.Finished += (sender, e) => bDone = true;
		command.Send();
		for (int i = 0; i < 300 && !bDone; i++)
			host.Run("wait 0.1");
		Assert.True(bDone);
		return command;
	}

	[Fact]
	public void ACashPurchaseOpensATransactionThatTheBillingsAnswerCloses()
	{
		GameHost host = new GameHost(TextWriter.Null);
		host.Boot();
		try
		{
			host.Run("wait 5");
			Steps.EnterNickname(host);
			long lnAccountNo = CGameProxy.Instance.AccountNo;

			BeginDiamondPurchaseCommand begin = new BeginDiamondPurchaseCommand();
			begin.accountNo = lnAccountNo;
			begin.goodsNo = (int)CDefine.PRD.PRD_CASH_3;
			Send(host, begin);
			Assert.True(begin.isAllOK);
			long lnTranNo = ((BeginDiamondPurchaseResponse)begin.response).tranNo;

			// the billing answered cancelled: the transaction is closed once
			FailDiamondPurchaseCommand fail = new FailDiamondPurchaseCommand();
			fail.accountNo = lnAccountNo;
			fail.tranNo = lnTranNo;
			fail.paymentResult = "-2";
			Assert.True(Send(host, fail).isAllOK);
			fail = new FailDiamondPurchaseCommand();
			fail.accountNo = lnAccountNo;
			fail.tranNo = lnTranNo;
			Assert.False(Send(host, fail).isAllOK);

			// goods bought with gold or diamonds are not sold through the billing
			begin = new BeginDiamondPurchaseCommand();
			begin.accountNo = lnAccountNo;
			begin.goodsNo = 13;
			Assert.False(Send(host, begin).isAllOK);
		}
		finally
		{
			host.Stop();
		}
	}
}
