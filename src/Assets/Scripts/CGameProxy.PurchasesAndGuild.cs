using UnityEngine; 
using System.Collections;
using System;
using System.Globalization;
using System.Collections.Generic;

using LitJson; // JSON 처리 관련


/// <summary>
/// 게임 프록시
/// </summary>
public partial class CGameProxy : MonoBehaviour, ExitGames.Client.Photon.Chat.IChatClientListener {
	
	//----------------------------------------------------------------------
	/// <summary>
	/// 업적을 완료하고 일일 보상받기 : Http->성공->실패->OnReceiveAchieveDailyReward
	/// </summary>
	private void OnReceiveAchieveDailyReward(string sRslt) {
		string[] arrRslt = sRslt.Split('\u0001');
		int nIdx = 0;

		if (arrRslt[nIdx++] == "0") //성공
		{
			int nDeltaDia = int.Parse(arrRslt[nIdx++]);
			int nDia = int.Parse(arrRslt[nIdx++]);
			int nCount = int.Parse(arrRslt[nIdx++]);
			// The list is cleared first, so it is replaced rather than appended to; a count of 0
			// leaves it empty.
			m_achvDyList.Clear();
			for(int i=0;i<nCount;i++) {
				string[] arrLine = arrRslt[nIdx++].Split('\u0002');
				m_achvDyList.Add(MakeAchieveDyVO(arrLine));
			}
			// The post box is refreshed and the new-post flag raised before the finish callback
			// runs, so that callback already sees the rebuilt list.
			UpdatePostBox(true);
			m_bNewPost = true;
			ReceiveAchieveDailyRewardFinish(nDeltaDia, nDia);
	   	}
	   	else //실패
		{
			// On failure the status code itself is passed as the delta argument, with 0 as the
			// total.
			ReceiveAchieveDailyRewardFinish(int.Parse(arrRslt[0]), 0);
	   	}
	}

	//----------------------------------------------------------------------
	// 자유 전투 입장
	public void EnterFreeBattle(int nAreaCd, int nDiff) {
		// Hero state is reset before the request is sent, whether or not the server accepts the
		// entry.
		ResetHeroes();
		CHttpDelegate.Instance.EnterFreeBattle(OnEnterFreeBattle, OnError, m_acntVO.AccountNo, nAreaCd, nDiff);
	}
	private void OnEnterFreeBattle(string sRslt) {
		string[] arrRslt = sRslt.Split('\u0001');
		int nIdx = 0;

		// The scene is chosen from the area and difficulty echoed back in the reply, not from the
		// arguments EnterFreeBattle was called with.
		if (arrRslt[nIdx++] == "0") { //성공
			int nAreaCd = int.Parse(arrRslt[nIdx++]);
			int nDiff = int.Parse(arrRslt[nIdx++]);
			StartCoroutine(StartLoadFreeBattle(nAreaCd, nDiff));
		}
		else { //실패
			
		}
	}
	/// <summary>
	/// Waits half a second, then loads a scene whose name pads each value to at least two digits
	/// with "0#". For example, area 3 and difficulty 1 give "a03_s01", and area 12 gives "a12_s01".
	/// </summary>
	private IEnumerator StartLoadFreeBattle(int nAreaCd, int nDiff) {
		yield return new WaitForSeconds(0.5f);
		Application.LoadLevelAsync("a" + nAreaCd.ToString("0#") + "_s" + nDiff.ToString("0#"));
	}

	//----------------------------------------------------------------------
	// 다이아몬드 구입
	public void BuyDiamond(int nGdsNo) {
		// SelectedGdsNo is stored before the request because BuyInAppItem and later handlers read
		// it after the reply arrives.
		SelectedGdsNo = nGdsNo;
		CGoodsVO goodsVO = GetGoods(nGdsNo);
		// The goods price string is sent with the transaction request; the reply supplies TrnNo,
		// which every later step of the chain sends back.
		CHttpDelegate.Instance.AddBuyDiaTran(OnBuyDiamond, OnError, m_acntVO.AccountNo, nGdsNo, goodsVO.PriceString);
	}
	private void OnBuyDiamond(string sRslt) {
		string[] arrRslt = sRslt.Split('\u0001');
		int nIdx = 0;

		if (arrRslt[nIdx++] == "0") { //성공
			int nReturn = int.Parse(arrRslt[nIdx++]);
			// TrnNo must be set before BuyInAppItem runs, because its guard stops while TrnNo is
			// still -1.
			TrnNo = long.Parse(arrRslt[nIdx++]);
			BuyInAppItem();
		}
		else { //실패
			
		}
	}

	// 인앱 아이템 구입
	public void BuyInAppItem() {
		// Stops silently, with no finish callback, when either the transaction number or the
		// selected goods number is -1.
		if (TrnNo == -1L || SelectedGdsNo == -1)
			return;

		string sProductId = GetProductId(SelectedGdsNo);
		// An empty product id is logged and ends the purchase with code -1.
		if (sProductId == string.Empty) {
			MobbloPurchaseProcErrorLog("BuyDiamond__sProductId", string.Empty);
			BuyInAppItemFinish(-1, "product id is null");
			return;
		}
		// Before buying, asks the store for an unconsumed purchase of this product;
		// GetUnconsumed_Finished receives the result and clears any leftover before
		// StartBuyInAppItem runs.
		m_storeKit.GetPurchase(sProductId, name, "GetUnconsumed_Finished");
	}
	/// <summary>
	/// Registers the transaction with m_mobblo as a purchase-process log;
	/// AddPurchaseProcessLog_Finished receives the developer payload and log number that the store
	/// purchase needs.
	/// </summary>
	private void StartBuyInAppItem() {
		m_mobblo.Params("obj", name);
		m_mobblo.Params("method", "AddPurchaseProcessLog_Finished");
		m_mobblo.Params("trn_no", TrnNo.ToString());
		m_mobblo.Params("osname", "android");
		m_mobblo.Invoke("AddPurchaseProcessLog");
	}
	private void AddPurchaseProcessLog_Finished(string sResponse) {
		JsonData jsonData = JsonMapper.ToObject<JsonData>(sResponse);
		string sResult = jsonData["result"].ToString();
		// Success here is the JSON result "1", unlike the "0" status used by the HTTP replies.
		if (sResult == "1") {
			string sProductId = GetProductId(m_nSelectedGdsNo);
			string sPayload = jsonData["data"]["developerPayload"].ToString();
			// ReceivedLogNo is kept for the later cancel and finish updates of the same log.
			ReceivedLogNo = Convert.ToInt64(jsonData["data"]["logNo"].ToString());
			// Opens the store purchase with the payload from the log reply; the outcome arrives in
			// Purchase_Finished.
			m_storeKit.Purchase(sProductId, sPayload, name, "Purchase_Finished");
		}
		else {
			MobbloPurchaseErrorLog("AddPurchaseProcessLog_Finished", sResponse);
			// Ends with code -2 when the process log could not be added.
			BuyInAppItemFinish(-2, "mobblo purchase log ins fail");
		}
	}
	private void Purchase_Finished(string sResponse) {
		JsonData jsonData = JsonMapper.ToObject<JsonData>(sResponse);
		string sResult = jsonData["result"].ToString();
		// On success the receipt is stored before consuming, because later handlers read it back
		// with ReceiptAt(0).
		if (sResult == "1") {
			string sProductId = jsonData["productId"].ToString();
			GalbeNia.SKReceipt receipt = new GalbeNia.SKReceipt();
			receipt.productId = sProductId;
			receipt.purchaseData = jsonData["purchaseData"].ToString();
			receipt.signature = jsonData["signature"].ToString();
			m_storeKit.AddReceipt(receipt);
			GalbeNia.SKProduct product = m_storeKit.ProductOf(receipt.productId);
			// The price is reported in whole units by integer division of the micro amount, so
			// 1,990,000 micros becomes "1" and any fraction is dropped.
			BuyItemResultForTapjoy(sProductId, product.priceCurrencyCode, (product.priceAmountMicros / 1000000L).ToString());
			// Consuming the product continues the chain in PurchaseProcess_Finished.
			m_storeKit.Consume(sProductId, name, "PurchaseProcess_Finished");
			return;
		}
		// Result "-2" marks the log as cancelled, sending both the log number and the transaction
		// number; UpdPurchaseProcessLogCancel_Finished then ends the purchase with code -5.
		if (sResult == "-2") { //사용자 취소
			m_mobblo.Params("obj", name);
			m_mobblo.Params("method", "UpdPurchaseProcessLogCancel_Finished");
			m_mobblo.Params("log_no", ReceivedLogNo.ToString());
			m_mobblo.Params("trn_no", TrnNo.ToString());
			m_mobblo.Params("osname", "android");
			m_mobblo.Invoke("UpdPurchaseProcessLogCancel");
			return;
		}
		string sErrorMsg = jsonData["errorMsg"].ToString();
		// Any other result ends with code -3 and logs the raw response.
		BuyInAppItemFinish(-3, "google store purchase fail");
		MobbloPurchaseProcErrorLog("Purchase_Finished", sResponse);
	}
	private void PurchaseProcess_Finished(string sResponse) {
		// A null response, or a result other than "1", is only logged; no finish callback fires,
		// so the purchase stops at this step.
		if (sResponse == null) {
			MobbloPurchaseProcErrorLogFromReceipt("PurchaseProcess_Finished", sResponse);
			return;
		}
		JsonData jsonData = JsonMapper.ToObject<JsonData>(sResponse);
		if (jsonData["result"].ToString() != "1") {
			MobbloPurchaseProcErrorLogFromReceipt("PurchaseProcess_Finished", sResponse);
			return;
		}
		// Sends the stored receipt's purchase data and signature, with the log and transaction
		// numbers, to mark the process log finished.
		GalbeNia.SKReceipt receipt = m_storeKit.ReceiptAt(0);
		m_mobblo.Params("obj", name);
		m_mobblo.Params("method", "UpdPurchaseProcessLogFinish_Finished");
		m_mobblo.Params("log_no", ReceivedLogNo.ToString());
		m_mobblo.Params("trn_no", TrnNo.ToString());
		m_mobblo.Params("data", receipt.purchaseData);
		m_mobblo.Params("sign", receipt.signature);
		m_mobblo.Params("osname", "android");
		m_mobblo.Invoke("UpdPurchaseProcessLogFinish");
	}
	private void UpdPurchaseProcessLogFinish_Finished(string sResponse) {
		// The log-update response is not inspected. The same receipt is submitted through
		// m_mobblo.Purchase for final processing, and the result arrives in
		// MobbloPurchase_Finished.
		GalbeNia.SKReceipt receipt = m_storeKit.ReceiptAt(0);
		m_mobblo.Params("obj", name);
		m_mobblo.Params("method", "MobbloPurchase_Finished");
		m_mobblo.Params("data", receipt.purchaseData);
		m_mobblo.Params("signature", receipt.signature);
		m_mobblo.Params("log_no", ReceivedLogNo.ToString());
		m_mobblo.Params("trn_no", TrnNo.ToString());
		m_mobblo.Params("platform", "google");
		m_mobblo.Purchase();
	}
	private void MobbloPurchase_Finished(string sResponse) {
		JsonData jsonData = JsonMapper.ToObject<JsonData>(sResponse);
		string sResult = jsonData["result"].ToString();
		string sMessage = string.Empty;
		if (sResult == "1") {
			// The stored receipt is removed only on success; after a failure it stays at index 0.
			m_storeKit.DelReceipt(0);
			sMessage = jsonData["message"].ToString();
			string sData = jsonData["data"].ToString();
			string sPurchaseYn = jsonData["extra"]["purchase_yn"].ToString();
			// When purchase_yn is "N", the receipt has already been removed, but no finish
			// callback fires.
			if (sPurchaseYn == "N")
				return;
			BuyInAppItemFinish(1, "success");
		}
		else {
			MobbloPurchaseProcErrorLogFromReceipt("MobbloPurchase_Finished", sResponse);
			// Ends with code -4 and logs the response together with the receipt details.
			BuyInAppItemFinish(-4, "mobblo purchase fail");
		}
	}
	private void UpdPurchaseProcessLogCancel_Finished(string sResponse) {
		BuyInAppItemFinish(-5, "user cancel");
	}
	/// <summary>
	/// A pending unconsumed purchase is stored and consumed first, and the chain then resumes
	/// through PurchaseConsume_Finished and AddPurchaseReceiptLog_Finished before the new purchase
	/// starts. With none pending, the new purchase starts at once. A result other than "1" is only
	/// logged, and no finish callback fires.
	/// </summary>
	private void GetUnconsumed_Finished(string sResponse) {
		JsonData jsonData = JsonMapper.ToObject<JsonData>(sResponse);
		string sResult = jsonData["result"].ToString();
		if (sResult == "1") {
			string sProductId = jsonData["productId"].ToString();
			// An empty "purchase" value means there is nothing left to consume.
			if (jsonData["purchase"].ToString() != string.Empty) { //소비되지 않은 구매가 있다
				JsonData purchase = jsonData["purchase"];
				GalbeNia.SKReceipt receipt = new GalbeNia.SKReceipt();
				receipt.productId = sProductId;
				receipt.purchaseData = purchase["purchaseData"].ToString();
				receipt.signature = purchase["signature"].ToString();
				m_storeKit.AddReceipt(receipt);
				m_storeKit.Consume(sProductId, name, "PurchaseConsume_Finished");
			}
			else {
				StartBuyInAppItem();
			}
		}
		else {
			MobbloPurchaseErrorLog("GetUnconsumed_Finished", sResponse);
		}
	}
	private void PurchaseConsume_Finished(string sResponse) {
		if (sResponse == null) {
			MobbloPurchaseProcErrorLogFromReceipt("PurchaseConsume_Finished", sResponse);
			return;
		}
		JsonData jsonData = JsonMapper.ToObject<JsonData>(sResponse);
		if (jsonData["result"].ToString() != "1") {
			MobbloPurchaseProcErrorLogFromReceipt("PurchaseConsume_Finished", sResponse);
			return;
		}
		// Logs the leftover receipt through AddPurchaseReceiptLog; the null and non-"1" checks
		// above stop the chain after logging.
		GalbeNia.SKReceipt receipt = m_storeKit.ReceiptAt(0);
		m_mobblo.Params("obj", name);
		m_mobblo.Params("method", "AddPurchaseReceiptLog_Finished");
		m_mobblo.Params("data", receipt.purchaseData);
		m_mobblo.Params("sign", receipt.signature);
		m_mobblo.Params("osname", "android");
		m_mobblo.Invoke("AddPurchaseReceiptLog");
	}
	private void AddPurchaseReceiptLog_Finished(string sResponse) {
		// The leftover receipt is removed from index 0 before the new purchase begins, whatever
		// the log response says.
		m_storeKit.DelReceipt(0);
		StartBuyInAppItem();
	}

	//----------------------------------------------------------------------
	// 이벤트 안내
	public void GetEventsInfo() {
		CHttpDelegate.Instance.GetEventsInfo(OnGetEventsInfo, OnError, m_acntVO.AccountNo);
	}
	private void OnGetEventsInfo(string sRslt) {
		string[] arrRslt = sRslt.Split('\u0001');
		int nIdx = 0;
		
		if (arrRslt[nIdx++] == "0") { //성공
			// An empty second field means there is no shop event. m_shopEvtFixVO becomes null, and
			// the index still moves past the field.
			if (arrRslt[nIdx] == string.Empty) {
				nIdx++;
				m_shopEvtFixVO = null;
			}
			else {
				string[] arrLine = arrRslt[nIdx++].Split('\u0002');
				// Fields 0, 3 and 4 of the row are parsed as integers and fields 1 and 2 are
				// passed as strings, with an empty string as the fourth argument.
				m_shopEvtFixVO = new CShopEventVO(int.Parse(arrLine[0]), int.Parse(arrLine[3]), int.Parse(arrLine[4]), string.Empty, arrLine[1], arrLine[2]);
			}
			
			GetEventsInfoFinish();
		}
		else {	//실패
			 
		}
	}

	//----------------------------------------------------------------------
	//신분상승 작
	public void RandomLevelUp(int nHeroNo) {
		CHttpDelegate.Instance.RandomLevelUp(OnRandomLevelUp, OnError, m_acntVO.AccountNo, nHeroNo);
	}
	private void OnRandomLevelUp(string sRslt) {
		string[] arrRslt = sRslt.Split('\u0001');
		int nIdx = 0;

		if (arrRslt[nIdx++] == "0") { //성공
			int nDeltaDia = int.Parse(arrRslt[nIdx++]);
			int nDia = int.Parse(arrRslt[nIdx++]);
			// The diamond total from the server is stored on the account before the hero update
			// and the finish callback.
			m_acntVO.Diamond = nDia;
			int nReturn = int.Parse(arrRslt[nIdx++]);	//1이면 성공
			int nLkCnt = int.Parse(arrRslt[nIdx++]); 	//성공시
			int nHeroNo = int.Parse(arrRslt[nIdx++]);	//영웅 번호
			// The hero is looked up by the number in the reply, then its fields are overwritten
			// from the next row.
			CHeroVO heroVO = GetHeroByHeroNo(nHeroNo);
			string[] arrHero = arrRslt[nIdx++].Split('\u0002');
			UpdateHeroVO(heroVO, arrHero);
			//캐릭터 30제 획득 체크.
			Check30Character(heroVO.Character.CharacterNo, heroVO.Level);

			bool bFail = false;
			// An nLkCnt of 1 reaches RandomLevelUpFinish as bFail = true; any other value gives
			// false.
			if (nLkCnt == 1)
				bFail = true;
			RandomLevelUpFinish(nReturn, bFail, nDeltaDia);
			// Resources are refreshed only after the finish callback has run.
			UpdateResource();
		}
		else { //실패
			
		}
	}

	//----------------------------------------------------------------------
	//길트]
	//추천 길드 목록
	public void GetGuildRcmdList() {
		CHttpDelegate.Instance.GetGuildRcmdList(OnGetGuildRcmdList, OnError, m_acntVO.AccountNo);
	}
	private void OnGetGuildRcmdList(string sRslt) {
		string[] arrRslt = sRslt.Split('\u0001');
		int nIdx = 0;
		
		if (arrRslt[nIdx++] == "0") { //성공
			List<CGuildVO> guildList = new List<CGuildVO>();
			// The count field is followed by that many rows, each built by MakeGuildVO; a count of
			// 0 passes on an empty list.
			int nSize = int.Parse(arrRslt[nIdx++]);
			for (int i = 0; i < nSize; ++i) {
				string[] arrLine = arrRslt[nIdx++].Split('\u0002');
				guildList.Add(MakeGuildVO(arrLine));
			}

			GetGuildRcmdListFinish(guildList);
		}
		else { //실패
			 
		}
	}
	//계정의 길드 신청 목록
	public void GetGuildAppListByAcnt() {
		CHttpDelegate.Instance.GetGuildAppListByAcnt(OnGetGuildAppListByAcnt, OnError, m_acntVO.AccountNo);
	}
	private void OnGetGuildAppListByAcnt(string sRslt) {
		string[] arrRslt = sRslt.Split('\u0001');
		int nIdx = 0;
		
		if (arrRslt[nIdx++] == "0") { //성공
			List<CGuildVO> guildList = new List<CGuildVO>();
			// Uses the same count-then-rows layout as the recommended-guild reply.
			int nSize = int.Parse(arrRslt[nIdx++]);
			for (int i = 0; i < nSize; ++i) {
				string[] arrLine = arrRslt[nIdx++].Split('\u0002');
				guildList.Add(MakeGuildVO(arrLine));
			}

			GetGuildAppListByAcntFinish(guildList);
		}
		else { //실패
			 
		}
	}
	//길드이름으로 검색
	public void FindGuildByName(string sGNm) {
		CHttpDelegate.Instance.FindGuildByName(OnFindGuildByName, OnError, m_acntVO.AccountNo, sGNm);
	}
	private void OnFindGuildByName(string sRslt) {
		string[] arrRslt = sRslt.Split('\u0001');
		int nIdx = 0;
		
		if (arrRslt[nIdx++] == "0") { //성공
			List<CGuildVO> guildList = new List<CGuildVO>();
			// Uses the same count-then-rows layout; each row becomes a CGuildVO.
			int nSize = int.Parse(arrRslt[nIdx++]);
			for (int i = 0; i < nSize; ++i) {
				string[] arrLine = arrRslt[nIdx++].Split('\u0002');
				guildList.Add(MakeGuildVO(arrLine));
			}

			FindGuildByNameFinish(guildList);
		}
		else { //실패
			 
		}
	}

	//나의 길드 정보
	public void GetMyGuildInfo() {
		CHttpDelegate.Instance.GetMyGuildInfo(OnGetMyGuildInfo, OnError, m_acntVO.AccountNo);
	}
	private void OnGetMyGuildInfo(string sRslt) {
		string[] arrRslt = sRslt.Split('\u0001');
		int nIdx = 0;
		
		if (arrRslt[nIdx++] == "0") { //성공
				
			// An empty field after the status means the account has no guild, so "guild" loads
			// instead of "guildMain".
			if (arrRslt[nIdx] == string.Empty) {//길드 신청이 없다.
				ExeLoadLevelAsync("guild");
				return;
			}

			string[] arrLine = arrRslt[nIdx++].Split('\u0002');

			// Field 0 of the row is the guild code. Both m_lnReqGCd and m_lnGCd take it, and
			// GetGuildInfo later sends m_lnReqGCd.
			m_lnReqGCd = long.Parse(arrLine[0]);
			m_lnGCd = m_lnReqGCd;
			PreviousSceneName = "main";					
			ExeLoadLevelAsync("guildMain");
		}
		else { //실패
			 
		}
	}

	//길드 신청
	public void AppGuild(long lnGCd) {
		CHttpDelegate.Instance.AppGuild(OnAppGuild, OnError, m_acntVO.AccountNo, lnGCd);
	}
	private void OnAppGuild(string sRslt) {
		string[] arrRslt = sRslt.Split('\u0001');
		int nIdx = 0;
		
		if (arrRslt[nIdx++] == "0") { //성공
			// The return code and group number are passed on unchanged.
			int nReturn = int.Parse(arrRslt[nIdx++]);
			long lnGrpNo = long.Parse(arrRslt[nIdx++]);
			AppGuildFinish(nReturn, lnGrpNo);
		}
		else { //실패
			 
		}
	}

	//길드 신청 취소
	public void DelGuildApp(long lnGCd) {
		CHttpDelegate.Instance.DelGuildApp(OnDelGuildApp, OnError, m_acntVO.AccountNo, lnGCd);
	}
	private void OnDelGuildApp(string sRslt) {
		string[] arrRslt = sRslt.Split('\u0001');
		int nIdx = 0;
		
		if (arrRslt[nIdx++] == "0") { //성공
			int nReturn = int.Parse(arrRslt[nIdx++]);
			long lnGrpNo = long.Parse(arrRslt[nIdx++]);
			DelGuildAppFinish(nReturn, lnGrpNo);
		}
		else { //실패
			 
		} 
	}
	
	//길드 정보
	public void GetGuildInfo() {
		// Requests the guild held in m_lnReqGCd, which OnGetMyGuildInfo, OnMakeGuild or
		// OnDelegateGuildMaster sets.
		CHttpDelegate.Instance.GetGuildInfo(OnGetGuildInfo, OnError, m_acntVO.AccountNo, m_lnReqGCd);
	}
	private void OnGetGuildInfo(string sRslt) {
		string[] arrRslt = sRslt.Split('\u0001');
		int nIdx = 0;
		
		if (arrRslt[nIdx++] == "0") { //성공
			// The layout is one guild row, a board count and rows, a notice count and rows, then
			// the attendance fields. One nIdx runs through all of them, so a change in any section
			// shifts the sections after it.
			string[] arrLine = arrRslt[nIdx++].Split('\u0002');
			CGuildVO guildVO = MakeGuildVO(arrLine);
			
			//길드 게시글
			int nSize = int.Parse(arrRslt[nIdx++]);
			for (int i = 0; i < nSize; ++i) {
				arrLine = arrRslt[nIdx++].Split('\u0002');
				CGuildBdVO guildBdVO = MakeGuildBdVO(arrLine);
				guildVO.BdList.Add(MakeGuildBdVO(arrLine));
			}

			//길트 공지
			nSize = int.Parse(arrRslt[nIdx++]);
			for (int i = 0; i < nSize; ++i) {
				arrLine = arrRslt[nIdx++].Split('\u0002');
				guildVO.NotiList.Add(MakeGuildNotiVO(arrLine));
			}
			// When the notice count is 0, one extra field is stepped over before the attendance
			// fields.
			if (nSize == 0)
				nIdx++;
			
			//길드 출석
			int nCheckType = 999;
			if (arrRslt[nIdx] != string.Empty){
				arrLine = arrRslt[nIdx++].Split('\u0002');
				nCheckType = int.Parse(arrLine[1]);
			}
			else {
				nIdx++;
				// After an empty attendance field, the index moves to the next field, which is
				// read without advancing further.
				if (arrRslt[nIdx] == "1")
					nCheckType = 998;
			}
			
			GetGuildInfoFinish(guildVO, nCheckType);							
		}
		else { //실패
			
		}
	}
	
	//길드 생성
	public void MakeGuild(string sGNm, int nEmb, string sIntro) {
		CHttpDelegate.Instance.MakeGuild(OnMakeGuild, OnError, m_acntVO.AccountNo, sGNm, nEmb, sIntro);
	}
	private void OnMakeGuild(string sRslt) {
		string[] arrRslt = sRslt.Split('\u0001');
		int nIdx = 0;
		
		if (arrRslt[nIdx++] == "0") { //성공
			long lnGCd = long.Parse(arrRslt[nIdx++]);
			// A positive code is the new guild: it becomes both the requested and the current
			// guild, and "guildMain" loads. Zero or negative codes go to MakeGuildError.
			if (lnGCd > 0L) {
				m_lnReqGCd = lnGCd;
				m_lnGCd = m_lnReqGCd;
				PreviousSceneName = "main";
				ExeLoadLevelAsync("guildMain");
			}
			else
				MakeGuildError(lnGCd);
		}
		else { //실패
			
		}
	}
	
	//길드 수정
	public void ChangeGuild(long lnGCd, string sGNm, int nEmb, string sIntro) {
		CHttpDelegate.Instance.ChangeGuild(OnChangeGuild, OnError, m_acntVO.AccountNo, lnGCd, sGNm, nEmb, sIntro);
	}
	private void OnChangeGuild(string sRslt) {
		string[] arrRslt = sRslt.Split('\u0001');
		int nIdx = 0;
		
		if (arrRslt[nIdx++] == "0") { //성공
			int nReturn = int.Parse(arrRslt[nIdx++]);
			string[] arrLine = arrRslt[nIdx++].Split('\u0002');
			// The guild is rebuilt from the returned row, not from the arguments that were sent.
			CGuildVO guildVO = MakeGuildVO(arrLine);

			ChangeGuildFinish(guildVO, nReturn);
		}
		else { //실패
			
		}		
	}

	//공지 상단 고정
	public void ChangeNoticeTop(long lnGCd, int nRegNo) {
		CHttpDelegate.Instance.ChangeNoticeTop(OnChangeNoticeTop, OnError, m_acntVO.AccountNo, lnGCd, nRegNo);
	}
	public void DeleteNotice(long lnGCd, int nRegNo) {
		// Deleting a notice reuses OnChangeNoticeTop, so its reply is read with the same
		// return-code, count and rows layout and reaches ChangeNoticeTopFinish.
		CHttpDelegate.Instance.DeleteNotice(OnChangeNoticeTop, OnError, m_acntVO.AccountNo, lnGCd, nRegNo);
	}

	private void OnChangeNoticeTop(string sRslt) {
		string[] arrRslt = sRslt.Split('\u0001');
		int nIdx = 0;
		
		if (arrRslt[nIdx++] == "0") { //성공			
			
			// Reads the return code, then a count and that many notice rows built by
			// MakeGuildNotiVO.
			int nReturn = int.Parse(arrRslt[nIdx++]);
			int nCnt = int.Parse(arrRslt[nIdx++]);
			
			List<CGuildNotiVO> notiList = new List<CGuildNotiVO>();
			for (int i=0;i<nCnt;i++) {
				string[] arrLine = arrRslt[nIdx++].Split('\u0002');
				notiList.Add(MakeGuildNotiVO(arrLine));
			}
			
			ChangeNoticeTopFinish(notiList, nReturn);
		}
		else { //실패
			
		}		
	}

	//공지 추가
	public void AddGuildNotice(long lnGCd, string sCnts) {
		CHttpDelegate.Instance.AddGuildNotice(OnAddGuildNotice, OnError, m_acntVO.AccountNo, lnGCd, sCnts);
	}
	private void OnAddGuildNotice(string sRslt) {
		string[] arrRslt = sRslt.Split('\u0001');
		int nIdx = 0;
		
		if (arrRslt[nIdx++] == "0") { //성공			
			
			// Uses the same return-code, count and notice-rows layout as OnChangeNoticeTop.
			int nReturn = int.Parse(arrRslt[nIdx++]);
			int nCnt = int.Parse(arrRslt[nIdx++]);
			
			List<CGuildNotiVO> notiList = new List<CGuildNotiVO>();
			for (int i=0;i<nCnt;i++) {
				string[] arrLine = arrRslt[nIdx++].Split('\u0002');
				notiList.Add(MakeGuildNotiVO(arrLine));
			}
			
			AddGuildNoticeFinish(notiList, nReturn);
		}
		else { //실패
			
		}		
	}	

	//공지 수정
	public void UpdGuildNotice(long lnGCd, int nRegNo, string sCnts) {
		CHttpDelegate.Instance.UpdGuildNotice(OnUpdGuildNotice, OnError, m_acntVO.AccountNo, lnGCd, nRegNo, sCnts);
	}
	private void OnUpdGuildNotice(string sRslt) {
		string[] arrRslt = sRslt.Split('\u0001');
		int nIdx = 0;
		
		if (arrRslt[nIdx++] == "0") { //성공			
			
			int nReturn = int.Parse(arrRslt[nIdx++]);
			int nCnt = int.Parse(arrRslt[nIdx++]);
			
			List<CGuildNotiVO> notiList = new List<CGuildNotiVO>();
			for (int i=0;i<nCnt;i++) {
				string[] arrLine = arrRslt[nIdx++].Split('\u0002');
				notiList.Add(MakeGuildNotiVO(arrLine));
			}
			
			UpdGuildNoticeFinish(notiList, nReturn);
		}
		else { //실패
			
		}		
	}		

	//길드 해산
	public void DismissGuild(long lnGCd) {
		CHttpDelegate.Instance.DismissGuild(OnDismissGuild, OnError, m_acntVO.AccountNo, lnGCd);
	}
	private void OnDismissGuild(string sRslt) {
		string[] arrRslt = sRslt.Split('\u0001');
		int nIdx = 0;
		
		if (arrRslt[nIdx++] == "0") { //성공
			int nReturn = int.Parse(arrRslt[nIdx++]);
			// Return code 1 loads "main"; any other code goes to DismissGuildFinish.
			if (nReturn == 1) {
				ExeLoadLevelAsync("main");
			}
			else {
				DismissGuildFinish(nReturn);	
			}			
		}
		else { //실패
			
		}		
	}

	//길드 멤버 리스트
	public void GetGuildMemList(long lnGCd) {
		CHttpDelegate.Instance.GetGuildMemList(OnGetGuildMemList, OnError, m_acntVO.AccountNo, lnGCd);
	}
	private void OnGetGuildMemList(string sRslt) {
		string[] arrRslt = sRslt.Split('\u0001');
		int nIdx = 0;
		
		if (arrRslt[nIdx++] == "0") { //성공			
			
			// A count is followed by member rows, each built by MakeGuildMemVO.
			int nCnt = int.Parse(arrRslt[nIdx++]);
			List<CGuildMemVO> memList = new List<CGuildMemVO>();
			for (int i=0;i<nCnt;i++) {
				string[] arrLine = arrRslt[nIdx++].Split('\u0002');
				memList.Add(MakeGuildMemVO(arrLine));
			}

			GetGuildMemListFinish(memList);
		}
		else { //실패
			
		}		
	}

	//길드 신청 리스트
	public void GetGuildAppList(long lnGCd) {
		CHttpDelegate.Instance.GetGuildAppList(OnGetGuildAppList, OnError, m_acntVO.AccountNo, lnGCd);
	}
	private void OnGetGuildAppList(string sRslt) {
		string[] arrRslt = sRslt.Split('\u0001');
		int nIdx = 0;
		
		if (arrRslt[nIdx++] == "0") { //성공			
			
			// A count is followed by application rows, each built by MakeGuildAppVO.
			int nCnt = int.Parse(arrRslt[nIdx++]);
			List<CGuildAppVO> appList = new List<CGuildAppVO>();
			for (int i=0;i<nCnt;i++) {
				string[] arrLine = arrRslt[nIdx++].Split('\u0002');
				appList.Add(MakeGuildAppVO(arrLine));
			}

			GetGuildAppListFinish(appList);
		}
		else { //실패
			
		}		
	}

	//길드 멤버 추방
	public void EjectGuildMember(long lnGCd, long lnMemNo) {
		CHttpDelegate.Instance.EjectGuildMember(OnEjectGuildMember, OnError, m_acntVO.AccountNo, lnGCd, lnMemNo);
	}
	private void OnEjectGuildMember(string sRslt) {
		string[] arrRslt = sRslt.Split('\u0001');
		int nIdx = 0;
		
		if (arrRslt[nIdx++] == "0") { //성공			
			
			int nReturn = int.Parse(arrRslt[nIdx++]);
			// The second field is read as a long and passed on with the return code.
			long lnCurCnt = long.Parse(arrRslt[nIdx++]);
			EjectGuildMemberFinish(nReturn, lnCurCnt);
		}
		else { //실패
			
		}		
	}

	//길드 문주 위임
	public void DelegateGuildMaster(long lnGCd, long lnMemNo) {
		CHttpDelegate.Instance.DelegateGuildMaster(OnDelegateGuildMaster, OnError, m_acntVO.AccountNo, lnGCd, lnMemNo);
	}
	private void OnDelegateGuildMaster(string sRslt) {
		string[] arrRslt = sRslt.Split('\u0001');
		int nIdx = 0;
		
		if (arrRslt[nIdx++] == "0") { //성공			
			
			int nReturn = int.Parse(arrRslt[nIdx++]);
			long lnGrpNoNew = long.Parse(arrRslt[nIdx++]);
			// Return code 1 stores the new group number in m_lnReqGCd and reloads "guildMain",
			// leaving m_lnGCd as it was. Other codes go to DelegateGuildMasterFinish.
			if (nReturn == 1) {
				m_lnReqGCd = lnGrpNoNew;
				ExeLoadLevelAsync("guildMain");
			}
			else {
				DelegateGuildMasterFinish(nReturn);
			}
		}
		else { //실패
			
		}		
	}
	
	//길드 멤버 탈퇴
	public void WithdrawGuildMember(long lnGCd) {
		CHttpDelegate.Instance.WithdrawGuildMember(OnWithdrawGuildMember, OnError, m_acntVO.AccountNo, lnGCd);
	}
	private void OnWithdrawGuildMember(string sRslt) {
		string[] arrRslt = sRslt.Split('\u0001');
		int nIdx = 0;
		
		if (arrRslt[nIdx++] == "0") { //성공			
			
			int nReturn = int.Parse(arrRslt[nIdx++]);

			// Return code 1 loads "main"; any other code goes to WithdrawGuildMemberFinish.
			if (nReturn == 1) {
				ExeLoadLevelAsync("main");
			}
			else {
				WithdrawGuildMemberFinish(nReturn);
			}
		}
		else { //실패
			
		}		
	}	
	
	//길트 멤버 승인
	public void ApproveGuildMember(long lnGCd, long lnAppNo) {
		CHttpDelegate.Instance.ApproveGuildMember(OnApproveGuildMember, OnError, m_acntVO.AccountNo, lnGCd, lnAppNo);
	}
	private void OnApproveGuildMember(string sRslt) {
		string[] arrRslt = sRslt.Split('\u0001');
		int nIdx = 0;
		
		if (arrRslt[nIdx++] == "0") { //성공						
			// Two lists follow the return code in order, members and then applications, each with
			// its own count; a wrong first count shifts the second list.
			int nReturn = int.Parse(arrRslt[nIdx++]);
			List<CGuildMemVO> memList = new List<CGuildMemVO>();
			int nCnt = int.Parse(arrRslt[nIdx++]);
			for (int i=0;i<nCnt;i++) {
				string[] arrLine = arrRslt[nIdx++].Split('\u0002');
				memList.Add(MakeGuildMemVO(arrLine));
			}
			
			List<CGuildAppVO> appList = new List<CGuildAppVO>();
			nCnt = int.Parse(arrRslt[nIdx++]);
			for (int i=0;i<nCnt;i++) {
				string[] arrLine = arrRslt[nIdx++].Split('\u0002');
				appList.Add(MakeGuildAppVO(arrLine));
			}
			
			ApproveGuildMemberFinish(memList, appList, nReturn);
		}
		else { //실패
			
		}		
	}

	//길트 멤버 거절
	public void RejectGuildMember(long lnGCd, long lnAppNo) {
		CHttpDelegate.Instance.RejectGuildMember(OnRejectGuildMember, OnError, m_acntVO.AccountNo, lnGCd, lnAppNo);
	}
	private void OnRejectGuildMember(string sRslt) {
		string[] arrRslt = sRslt.Split('\u0001');
		int nIdx = 0;
		
		if (arrRslt[nIdx++] == "0") { //성공						
			// Only the application list follows the return code.
			int nReturn = int.Parse(arrRslt[nIdx++]);
			List<CGuildAppVO> appList = new List<CGuildAppVO>();
			int nCnt = int.Parse(arrRslt[nIdx++]);
			for (int i=0;i<nCnt;i++) {
				string[] arrLine = arrRslt[nIdx++].Split('\u0002');
				appList.Add(MakeGuildAppVO(arrLine));
			}
			
			RejectGuildMemberFinish(appList, nReturn);
		}
		else { //실패
			
		}		
	}
	
	//길드 출첵 리스트
	public void GetGuildAttend(long lnGCd) {
		CHttpDelegate.Instance.GetGuildAttend(OnGetGuildAttend, OnError, m_acntVO.AccountNo, lnGCd);
	}
	private void OnGetGuildAttend(string sRslt) {
		string[] arrRslt = sRslt.Split('\u0001');
		int nIdx = 0;
		
		if (arrRslt[nIdx++] == "0") { //성공						
			string sCheckType = arrRslt[nIdx++];

			// An empty check type triggers a fresh GetMyGuildInfo, which loads either "guild" or
			// "guildMain".
			if (sCheckType == string.Empty) { //길드 정보가 없으면 나의 길드 정보를 다시 얻는다
				GetMyGuildInfo();
				return;
			}

			int nCheckType = int.Parse(sCheckType);
			//클라이언트 시간 갱신
			m_dtCur = DateTime.ParseExact(arrRslt[nIdx++], "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
			m_fCurTime = 0.0f;
			m_lnStTicks = DateTime.Now.Ticks; 

			
			// A round number and four result values follow in fixed order, then one member row.
			int nRoundNo = int.Parse(arrRslt[nIdx++]);
			int nRslt1 = int.Parse(arrRslt[nIdx++]); //개인보상
			int nRslt2 = int.Parse(arrRslt[nIdx++]); //다이아
			int nRslt3 = int.Parse(arrRslt[nIdx++]); //길트 점수
			int nRslt4 = int.Parse(arrRslt[nIdx++]); //출첵 횟수
			string[] arrLine = arrRslt[nIdx++].Split('\u0002');
			CGuildMemVO guildMemVO = MakeGuildMemVO(arrLine); 
			
			GetGuildAttendFinish(nRoundNo, nRslt1, nRslt2, nRslt3, nRslt4, guildMemVO, nCheckType);					
		}
		else { //실패
			// Unlike the other guild handlers here, failure is reported by passing the status code
			// to GuildErrorFinish.
			GuildErrorFinish(int.Parse(arrRslt[0]));
		}		
	}

	//길드 출첵
	public void AddGuildAttd(long lnGCd) {
		CHttpDelegate.Instance.AddGuildAttd(OnAddGuildAttend, OnError, m_acntVO.AccountNo, lnGCd);
	}
	
	
}
