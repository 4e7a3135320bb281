/*
 * Sends the shop, mailbox, ruler and character requests and applies their replies to the game
 * proxy's state. Each public method passes CHttpDelegate.Instance the account number and a private
 * On* callback. Each callback splits the reply into rows on CNetConst.GS and reads them in order
 * with a running idx, splitting a row into fields on CNetConst.US. Only a first row of "0" changes
 * anything: the callback updates shared state such as m_acntVO, m_heroList, m_invenList,
 * m_postList and the deck lists, then calls a *Finish callback and often UpdateResource. Wing bag
 * extension goes through several steps: BuyExtend, OnAddUseDiaTran, m_mobblo.UpdGameUserCash,
 * UpdGameUserCashHandler, UpdUseDiaTran and finally OnUpdUseDiaTran.
 */
using UnityEngine;
using System;
using System.Globalization;
using System.Collections.Generic;
using MobbloGameLib;


using ExitGames.Client.Photon.Chat;
using ExitGames.Client.Photon;

using LitJson;


public partial class CGameProxy : MonoBehaviour, IChatClientListener {
	
	/// <summary>
	/// Reply rows come in this order: status, goods number, two material hero numbers, account row,
	/// hero count and hero/skill rows, guild deck count and rows, team deck count and rows. The
	/// material heroes are deleted before any deck row is read, so deck lookups run against a hero
	/// list that already holds the new hero.
	/// </summary>
	void OnComposeHero(string sRslt){
		string[] result = sRslt.Split(CNetConst.GS);
		int idx = 0;
		
		if(result[idx++] == "0"){
			int nGdsNo = int.Parse(result[idx++]);
			int nHeroNo1 = int.Parse(result[idx++]);
			int nHeroNo2 = int.Parse(result[idx++]);
			
			//재료 영웅 삭제
			DeleteHero(nHeroNo1);
			DeleteHero(nHeroNo2);
			
			//계정 정보
			string[] acnt = result[idx++].Split(CNetConst.US);
			UpdateAccountVO(acnt);
			
			//영웅 리스트
			CHeroVO hero = null;			
			int size = int.Parse(result[idx++]);
			// A row with more than 40 fields starts a new hero. A shorter row is an extra skill
			// row for the hero built by the closest long row above it, so row order matters.
			for(int i = 0; i < size; i++){
				string[] items = result[idx++].Split(CNetConst.US);
				if(items.Length > 40){
					hero = MakeHeroVO(items);
					hero.IsNew = true;
					CheckNewCharacter(hero.Character.CharacterNo);
					m_heroList.Add(hero);
				
					// If field 39 of a hero row is above zero, the 25 fields at indexes 39 through
					// 63 are an embedded skill record. They are copied into their own array and
					// parsed as the hero's first skill.
					if(int.Parse(items[39]) > 0){
						string[] skill = new string[25];
						Array.Copy(items, 39, skill, 0, 25);
						hero.SkillList.Add(MakeSkillVO(skill));
					}
				}
				else{
					hero.SkillList.Add(MakeSkillVO(items));
				}
			}
			
			size = int.Parse(result[idx++]);
			for(int i = 0; i < size; i++){
				string[] deck = result[idx++].Split(CNetConst.US);
				// Each deck row holds a slot index and a hero number. The slot gets the matching
				// hero object looked up by GetHeroByHeroNo.
				m_guildteamList[int.Parse(deck[0])] = GetHeroByHeroNo(int.Parse(deck[1]));
			}
			//9배수 추가시
			if(size == 0) idx++;
			
			// When the guild deck count is zero the reply still carries one placeholder row, and
			// the idx++ above skips it so the team deck count is read from the right row.
			size = int.Parse(result[idx++]);
			for(int i = 0; i < size; i++){
				string[] deck = result[idx++].Split(CNetConst.US);
				m_teamDeckList[int.Parse(deck[0])] = GetHeroByHeroNo(int.Parse(deck[1]));
			}
						
			// hero is the last hero built in the loop, so it stays null when the hero count was
			// zero.
			ComposeHeroFinish(hero, nGdsNo);
			
			UpdateResource();
		}
		else {
		}
	}
	
	public void SellHero(int nHeroNo){
		CHttpDelegate.Instance.SellHero(new CHttpDelegate.HttpSucessDelegate(OnSellHero), new CHttpDelegate.HttpErrorDelegate(OnError), m_acntVO.AccountNo, nHeroNo);
	}

	/// <summary>
	/// Reply rows: status, deleted hero number, gold gained, account row, guild deck count and rows
	/// (a placeholder row when the count is zero), team deck count and rows. Deck slots are
	/// reassigned after the hero is deleted.
	/// </summary>
	void OnSellHero(string sRslt){
		string[] result = sRslt.Split(CNetConst.GS);
		int idx = 0;

		if(result[idx++] == "0"){
			//삭제된 영웅번호
			int nHeroNo = int.Parse(result[idx++]);
			DeleteHero(nHeroNo);
			
			//추가된 골드
			int nGold = int.Parse(result[idx++]);

			//계정 정보
			string[] acnt = result[idx++].Split(CNetConst.US);
			UpdateAccountVO(acnt);
			
			//팀덱
			int size = int.Parse(result[idx++]);
			for(int i = 0; i < size; i++){
				string[] deck = result[idx++].Split(CNetConst.US);
				m_guildteamList[int.Parse(deck[0])] = GetHeroByHeroNo(int.Parse(deck[1]));
			}
			//9배수 추가시
			if(size == 0) idx++;
			
			// Skipping the guild deck placeholder above keeps this count aligned.
			size = int.Parse(result[idx++]);
			for(int i = 0; i < size; i++){
				string[] deck = result[idx++].Split(CNetConst.US);
				m_teamDeckList[int.Parse(deck[0])] = GetHeroByHeroNo(int.Parse(deck[1]));
			}
			
			// nGold is only the amount reported for this sale, and it goes to the finish callback.
			// The account totals come from the account row.
			SellHeroFinish(nGold);
			
			UpdateResource();
		}
		else {
		}
	}
	
	public void MakeStone(int nItemCd){
		CHttpDelegate.Instance.MakeStone(new CHttpDelegate.HttpSucessDelegate(OnMakeStone), new CHttpDelegate.HttpErrorDelegate(OnError), m_acntVO.AccountNo, nItemCd);
	}
	
	/// <summary>
	/// Rows: status, item name, made item code, count, inventory count and item rows. The whole
	/// inventory is rebuilt from the reply instead of adjusting counts locally.
	/// </summary>
	void OnMakeStone(string sRslt){
		string[] result = sRslt.Split(CNetConst.GS);
		int idx = 0;
		
		if(result[idx++] == "0"){
			string sItemName = result[idx++];
			int nMadeItemCd = int.Parse(result[idx++]);
			int nCount = int.Parse(result[idx++]);

			m_invenList.Clear();
			
			int nInvenSize = int.Parse(result[idx++]);
			for(int i = 0; i < nInvenSize; i++){
				string[] items = result[idx++].Split(CNetConst.US);
				m_invenList.Add(MakeItemVO(items));
			}
			MakeStoneFinish(sItemName, nMadeItemCd, nCount);
		}
		else {
		}
	}

	public void BuyMagic(int nGdsNo){
		CHttpDelegate.Instance.BuyMagic(new CHttpDelegate.HttpSucessDelegate(OnBuyMagic), new CHttpDelegate.HttpErrorDelegate(OnError), m_acntVO.AccountNo, nGdsNo);
	}

	void OnBuyMagic(string sRslt){
		string[] result = sRslt.Split(CNetConst.GS);
		int idx = 0;

		if(result[idx++] == "0"){
			int nGdsNo = int.Parse(result[idx++]);
			int nItemCd = int.Parse(result[idx++]);
			int diaCount = int.Parse(result[idx++]);
			
			string[] acnt = result[idx++].Split(CNetConst.US);
			UpdateAccountVO(acnt);
			
			// Only goods whose Payment is "D" overwrite the diamond count and log the analytics
			// event. The server's count is set after UpdateAccountVO, so it is the value that
			// stays.
			CGoodsVO goods = GetGoods(nGdsNo);
			if(goods.Payment == "D"){
				m_acntVO.Diamond = diaCount;
				
				CSDKPlugin.TapjoyCustomEventDetail("Use diamond", "BuyItem", "Crystal", ("Cry_" + goods.Count), ("" + goods.Price));
			}
			
			int nInvenSize = int.Parse(result[idx++]);
			
			// The inventory is replaced in full. UpdateResource runs before BuyMagicFinish, so the
			// finish handler sees refreshed resources.
			m_invenList.Clear();
			
			for(int i = 0; i < nInvenSize; i++){
				string[] items = result[idx++].Split(CNetConst.US);
				m_invenList.Add(MakeItemVO(items));
			}
			UpdateResource();
			
			BuyMagicFinish(nItemCd);
		}
		else {
		}
	}

	public void BuyGold(int nGdsNo){
		CHttpDelegate.Instance.BuyGold(new CHttpDelegate.HttpSucessDelegate(OnBuyGold), new CHttpDelegate.HttpErrorDelegate(OnError), m_acntVO.AccountNo, nGdsNo);
		CGoodsVO goods = GetGoods(nGdsNo);
		// This analytics event is logged when the request is sent, not when the reply arrives, so
		// it is recorded whatever the outcome.
		CSDKPlugin.TapjoyCustomEventDetail("Use diamond", "BuyItem", "Gold", ("Gold_" + goods.Count), ("" + goods.Price));
	}
	
	/// <summary>
	/// Rows: status, gold gained, remaining diamonds, account row. The diamond value is applied
	/// after the account row so the server count wins.
	/// </summary>
	void OnBuyGold(string sRslt){
		string[] result = sRslt.Split(CNetConst.GS);
		int idx = 0;

		if(result[idx++] == "0"){
			int gold = int.Parse(result[idx++]);
			int dia = int.Parse(result[idx++]);
			
			string[] acnt = result[idx++].Split(CNetConst.US);
			UpdateAccountVO(acnt);
			
			m_acntVO.Diamond = dia;
			UpdateResource();
			
			BuyGoldFinish(gold);
		}
		else {
		}
	}
	
	/// <summary>
	/// First step of the wing bag extension. The reply gives the goods number and a transaction
	/// number that is carried through the later steps. Only goods with DivNo 4 that are the wing
	/// bag start the next step.
	/// </summary>
	void OnAddUseDiaTran(string sRslt){
		string[] result = sRslt.Split(CNetConst.GS);
		int idx = 0;

		if(result[idx++] == "0") {
			int nGdsNo = int.Parse(result[idx++]);
			long lnTransNo = long.Parse(result[idx++]);
			
			//기간 연장
			CGoodsVO goods = GetGoods(nGdsNo);
			switch(goods.DivNo){
				case 3 :
						break;
				case 4 :
						int cash = (int)goods.Price;
						if(goods.GoodsNo == CShopController.kWingBag){
							int max = 5;
							int cur = 7;
							// cur cancels out, so cnt = m_nMaxWing - max + 1 = m_nMaxWing - 4. For
							// example m_nMaxWing 5 gives cnt 1 and cash = price; m_nMaxWing 7
							// gives cnt 3 and cash = price * 3.
							int cnt = cur - (max + cur - m_nMaxWing) + 1;
							cash *= cnt;
						
							// The Params set the target object and name UpdGameUserCashHandler as
							// the method for the reply. The cash amount and transaction number are
							// then sent through UpdGameUserCash.
							m_mobblo.Params("obj", "GameController");
							m_mobblo.Params("method", "UpdGameUserCashHandler");
							m_mobblo.Params("cash", cash.ToString());
							m_mobblo.Params("no", lnTransNo.ToString());
							m_mobblo.UpdGameUserCash();
						}
						break;
			}
		}
		else {
		}
	}

	/// <summary>
	/// Reads result, message, data.purchase_no, data.trans_no and data.cash from the JSON reply
	/// into the shared m_json field. It sets the diamond count to cash before the game server
	/// answers, then passes everything to UpdUseDiaTran so the server records the outcome against
	/// the transaction.
	/// </summary>
	public void UpdGameUserCashHandler(string sRslt) {
		m_json = JsonMapper.ToObject<JsonData>(sRslt);
		
		string result = m_json["result"].ToString();
		string message = m_json["message"].ToString();
		string purchase_no = m_json["data"]["purchase_no"].ToString();
		long trans_no = long.Parse(m_json["data"]["trans_no"].ToString());
		int cash = int.Parse(m_json["data"]["cash"].ToString());

		m_acntVO.Diamond = cash;

		CHttpDelegate.Instance.UpdUseDiaTran(new CHttpDelegate.HttpSucessDelegate(OnUpdUseDiaTran), new CHttpDelegate.HttpErrorDelegate(OnError), m_acntVO.AccountNo, trans_no, result, message, purchase_no);
	}

	/// <summary>
	/// Rows: status, success flag, goods number, remaining diamonds, account row. The goods effects
	/// apply only when the success flag is "1". For the wing bag, m_nMaxWing goes up by one and two
	/// m_mobblo calls follow, one raising the play point maximum by 1 and one refreshing play
	/// points.
	/// </summary>
	void OnUpdUseDiaTran(string sRslt){
		string[] result = sRslt.Split(CNetConst.GS);
		int idx = 0;

		if(result[idx++] == "0"){
			int nSucc = 0;
			string sSucc = (result[idx++]);
			int nGdsNo = int.Parse(result[idx++]);
			int nRemainDia = int.Parse(result[idx++]);
			CGoodsVO goods = GetGoods(nGdsNo);
			
			string[] acnt = result[idx++].Split(CNetConst.US);
			UpdateAccountVO(acnt);
			
			if(sSucc == "1"){
				switch(goods.DivNo){
				case 3 :
					break;
				case 4 :
					if(nGdsNo == CShopController.kWingBag){
						m_nMaxWing ++;
						
						// Each m_mobblo call is preceded by its own obj and method Params, which
						// name the handler for that call's reply.
						m_mobblo.Params("obj", "GameController");
						m_mobblo.Params("method", "UpdGameUserPlaypointMaxHandler");
						m_mobblo.Params("point", "1");
						m_mobblo.UpdGameUserPlaypointMax();
						
						m_mobblo.Params("obj", "GameController");
						m_mobblo.Params("method", "ReceiveWingHandler2");
						m_mobblo.GetGamePlayPoint();
					}
					// BuyExtendFinish runs for any DivNo 4 goods, not just the wing bag.
					BuyExtendFinish(nGdsNo);
					break;
				}
				
				// UpdateResource is skipped only for DivNo 101.
				if(goods.DivNo != 101){
					UpdateResource();
				}
			}
			else {
			}
		}
		else {
		}
	}	
	public void BuyWing(int nGdsNo){
		CGoodsVO goods = GetGoods(nGdsNo);
		CHttpDelegate.Instance.BuyWing(new CHttpDelegate.HttpSucessDelegate(OnBuyWing), new CHttpDelegate.HttpErrorDelegate(OnError), m_acntVO.AccountNo, nGdsNo);
	}
	
	/// <summary>
	/// Rows: status, goods number, a second goods number used for the lookup, diamonds, account
	/// row. GetGoods uses nGdsCat, while BuyWingFinish receives nGdsNo. Here the diamond count is
	/// set before UpdateAccountVO, the reverse of the other handlers.
	/// </summary>
	void OnBuyWing(string sRslt){
		string[] result = sRslt.Split(CNetConst.GS);
		int idx = 0;

		if(result[idx++] == "0"){
			int nGdsNo = int.Parse(result[idx++]);
			int nGdsCat = int.Parse(result[idx++]);
			CGoodsVO goods = GetGoods(nGdsCat);
			
			int nDia = int.Parse(result[idx++]);
							
			if(goods.Payment == "D"){
				m_acntVO.Diamond = nDia;
				
				CSDKPlugin.TapjoyCustomEventDetail("Use diamond", "BuyItem", "Wing", ("Wing_" + goods.Count), ("" + goods.Price));
			}
			
			string[] acnt = result[idx++].Split(CNetConst.US);
			UpdateAccountVO(acnt);
			
			// After the purchase the play points are fetched again, with ReceiveWingHandler2 named
			// to receive them.
			m_mobblo.Params("obj", "GameController");
			m_mobblo.Params("method", "ReceiveWingHandler2");
			m_mobblo.GetGamePlayPoint();
			
			BuyWingFinish(nGdsNo);
			
			UpdateResource();
		}
		else {
		}
	}

	public void BuyExpr(int nGdsNo){
		CHttpDelegate.Instance.BuyExpr(new CHttpDelegate.HttpSucessDelegate(OnBuyExpr), new CHttpDelegate.HttpErrorDelegate(OnError), m_acntVO.AccountNo, nGdsNo);
	}
	
	/// <summary>
	/// Rows: status, goods number, diamonds, account row, use-goods count and rows. The use-goods
	/// list is replaced in full.
	/// </summary>
	void OnBuyExpr(string sRslt){
		string[] result = sRslt.Split(CNetConst.GS);
		int idx = 0;

		if(result[idx++] == "0") {
			int nGdsNo = int.Parse(result[idx++]);
			int nDia = int.Parse(result[idx++]);
			
			// Goods numbers 33 to 37 set m_fIncExpr to 1.3. Any other number leaves it unchanged.
			if(nGdsNo == 33 || nGdsNo == 34 || nGdsNo == 35 || nGdsNo == 36 || nGdsNo == 37){
				m_fIncExpr = 1.3f;
			}
			
			string[] acnt = result[idx++].Split(CNetConst.US);
			UpdateAccountVO(acnt);
			
			m_acntVO.Diamond = nDia;
			
			int cnt = int.Parse(result[idx++]);
			m_useList.Clear();
			for(int i = 0; i < cnt; i++){
				string[] ues = result[idx++].Split(CNetConst.US);
				m_useList.Add(MakeUseGoodsVO(ues));
			}
			
			BuyExtendFinish(nGdsNo);
			
			UpdateResource();
			
			CGoodsVO goods = GetGoods(nGdsNo);
			CSDKPlugin.TapjoyCustomEventDetail("Use diamond", "Payment", "ExpUp", ("Exp_" + goods.Count + "h"), ("" + goods.Price));
		}
		else {
		}
	}

	/// <summary>
	/// Named as the reply target for UpdGameUserPlaypointMax in OnUpdUseDiaTran. The reply is
	/// ignored.
	/// </summary>
	void UpdGameUserPlaypointMaxHandler(string sRslt) {
	}
	
	/// <summary>
	/// The wing bag goes through the diamond transaction steps and sends the current m_nMaxWing.
	/// The hero bag uses the direct BuyExtend request. Any other goods sends nothing.
	/// </summary>
	public void BuyExtend(int nGdsNo){
		CGoodsVO goods = GetGoods(nGdsNo);
		if(goods.GoodsNo == CShopController.kWingBag){
			CHttpDelegate.Instance.AddUseDiaTran(new CHttpDelegate.HttpSucessDelegate(OnAddUseDiaTran), new CHttpDelegate.HttpErrorDelegate(OnError), m_acntVO.AccountNo, nGdsNo, m_nMaxWing);
		}
		else if(goods.GoodsNo == CShopController.kHeroBag){
			CHttpDelegate.Instance.BuyExtend(new CHttpDelegate.HttpSucessDelegate(OnBuyExtend), new CHttpDelegate.HttpErrorDelegate(OnError), m_acntVO.AccountNo, nGdsNo);
		}
	}
	
	/// <summary>
	/// Rows: status, goods number, diamonds, account row. The diamond count is applied after the
	/// account row.
	/// </summary>
	void OnBuyExtend(string sRslt){
		string[] result = sRslt.Split(CNetConst.GS);
		int idx = 0;

		if(result[idx++] == "0") {
			int nGdsNo = int.Parse(result[idx++]);
			int nDia = int.Parse(result[idx++]);
			
			string[] acnt = result[idx++].Split(CNetConst.US);
			UpdateAccountVO(acnt);
			
			m_acntVO.Diamond = nDia;
			
			BuyExtendFinish(nGdsNo);
			
			UpdateResource();
		}
		else {
		}
	}
	
	public void EquipJewel(int nHeroNo, int nItemCd){
		CHttpDelegate.Instance.EquipJewel(new CHttpDelegate.HttpSucessDelegate(OnEquipJewel), new CHttpDelegate.HttpErrorDelegate(OnError), m_acntVO.AccountNo, nHeroNo, nItemCd);
	}
	
	/// <summary>
	/// The equipped item's local count is lowered by one instead of reloading the inventory. The
	/// hero row's first field is the hero number, used to find and update that hero in place.
	/// </summary>
	void OnEquipJewel(string sRslt){
		string[] result = sRslt.Split(CNetConst.GS);
		int idx = 0;

		if(result[idx++] == "0"){
			int nItemCd = int.Parse(result[idx++]);
			CItemVO itemVO = GetItemVO(nItemCd);
			
			itemVO.AddCount(-1);
			
			string[] items = result[idx++].Split(CNetConst.US);
			int nHeroNo = int.Parse(items[0]);
			CHeroVO heroVO = GetHeroByHeroNo(nHeroNo);
			UpdateHeroVO(heroVO, items);
			
			EquipJewelFinish();
		}
		else {
		}
	}
	
	public void SellJewel(int nItemCd){
		CHttpDelegate.Instance.SellJewel(new CHttpDelegate.HttpSucessDelegate(OnSellJewel), new CHttpDelegate.HttpErrorDelegate(OnError), m_acntVO.AccountNo, nItemCd);
	}

	/// <summary>
	/// Rows: status, item code, gold gained, account row. The local item count is lowered by one,
	/// and the item's name and the gold go to the finish callback.
	/// </summary>
	void OnSellJewel(string sRslt){
		string[] result = sRslt.Split(CNetConst.GS);
		int idx = 0;

		if(result[idx++] == "0"){
			int nItemCd = int.Parse(result[idx++]);
			CItemVO itemVO = GetItemVO(nItemCd);
			itemVO.AddCount(-1);
			
			int nGold = int.Parse(result[idx++]);
			
			string[] acnt = result[idx++].Split(CNetConst.US);
			UpdateAccountVO(acnt);
			
			SellJewelFinish(itemVO.ItemName, nGold);
			
			UpdateResource();
		}
		else {
		}
	}
	
	public void GetRulerOfDungeon(int nAreaCd, int nDgnCd){
		CHttpDelegate.Instance.GetRulerOfDungeon(new CHttpDelegate.HttpSucessDelegate(OnGetRulerOfDungeon), new CHttpDelegate.HttpErrorDelegate(OnError), m_acntVO.AccountNo, nAreaCd, nDgnCd);
	}
	
	/// <summary>
	/// Rows: status, area code, dungeon number, ruler row, mercenary count and hero rows. The
	/// mercenary list is cleared and the selection reset to -1 before it is rebuilt.
	/// </summary>
	void OnGetRulerOfDungeon(string sRslt){
		string[] result = sRslt.Split(CNetConst.GS);
		int idx = 0;

		if(result[idx++] == "0"){
			int nAreaCode = int.Parse(result[idx++]);
			int nDgnNo = int.Parse(result[idx++]);
			
			string[] ru = result[idx++].Split(CNetConst.US);
			
			int cnt = int.Parse(result[idx++]);
			
			m_mercList.Clear();
			m_nSelectedMercenaryIndex = -1;
			
			CHeroVO hero = null;
			for(int i = 0; i < cnt; i++){
				string[] items = result[idx++].Split(CNetConst.US);
				if(items.Length > 40){
					hero = MakeHeroVO(items);
					m_mercList.Add(hero);
					// Mercenary rows follow the hero layout, with the owner's account number at
					// field 64, right after the embedded skill fields 39 to 63.
					hero.AccountNo = long.Parse(items[64]);
				
					if(int.Parse(items[39]) > 0){
						string[] skill = new string[25];
						Array.Copy(items, 39, skill, 0, 25);
						hero.SkillList.Add(MakeSkillVO(skill));
					}
				}
				else{
					hero.SkillList.Add(MakeSkillVO(items));
				}
			}
			
			// Multiplying CompareTo by -1 sorts mercenaries from highest to lowest
			// CampareExperience.
			m_mercList.Sort(delegate(CHeroVO x, CHeroVO y){
                return -1 * x.CampareExperience.CompareTo(y.CampareExperience);
            });
			
			// The third ruler field is parsed with InvariantCulture, so a value like "1.5" reads
			// the same whatever the device locale.
			RulerOfDungeonFinish(long.Parse(ru[0]), ru[1], float.Parse(ru[2], CultureInfo.InvariantCulture), ru[3], int.Parse(ru[4]));
		
		}
		else {
		}
	}

	public void GetMessageList(){
		CHttpDelegate.Instance.GetMessageList(new CHttpDelegate.HttpSucessDelegate(OnGetMessageList), new CHttpDelegate.HttpErrorDelegate(OnError), m_acntVO.AccountNo);
	}
	
	/// <summary>
	/// The first data row is the server time in "yyyy-MM-dd HH:mm:ss". m_fCurTime is reset and the
	/// local tick count stored with it.
	/// </summary>
	void OnGetMessageList(string sRslt){
		string[] result = sRslt.Split(CNetConst.GS);
		int idx = 0;

		if(result[idx++] == "0") {
			m_dtCur = DateTime.ParseExact(result[idx++], "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
			m_fCurTime = 0;
			m_lnStTicks = DateTime.Now.Ticks;
			
			int nCount = int.Parse(result[idx++]);
			
			// The message list is rebuilt, then the ProcessMessage coroutine is started by name
			// from index 0.
			m_msgList.Clear();
			
			for(int i = 0; i < nCount; i++){
				string[] msgs = result[idx++].Split(CNetConst.US);
				m_msgList.Add(MakeMessageVO(msgs));
			}
			
			//메시지 출력
			m_nMsgIdx = 0;
			StartCoroutine("ProcessMessage");
		}
		else {
		}
	}

	/// <summary>
	/// The hero and item numbers are kept in m_nHeroNo and m_nItemCd before the request is sent.
	/// </summary>
	public void SetActiveItem(int nHeroNo, int nItemCd, int nEnchMax){
		m_nHeroNo = nHeroNo;
		m_nItemCd = nItemCd;
		
		CHttpDelegate.Instance.SetActiveItem(new CHttpDelegate.HttpSucessDelegate(OnSetActiveItem), new CHttpDelegate.HttpErrorDelegate(OnError), m_acntVO.AccountNo, nHeroNo, nItemCd);
	}
	
	/// <summary>
	/// Rows: status, current diamonds, used diamonds, account row, hero row. The hero is found by
	/// the row's first field and updated in place.
	/// </summary>
	void OnSetActiveItem(string sRslt){
		string[] result = sRslt.Split(CNetConst.GS);
		int idx = 0;

		if(result[idx++] == "0") {
			int nCurDia = int.Parse(result[idx++]);
			int nUsedDia = int.Parse(result[idx++]);
			
			string[] acnt = result[idx++].Split(CNetConst.US);
			UpdateAccountVO(acnt);
									
			string[] items = result[idx++].Split(CNetConst.US);
			int nHeroNo = int.Parse(items[0]);
			CHeroVO heroVO = GetHeroByHeroNo(nHeroNo);
			UpdateHeroVO(heroVO, items);
			
			
			m_acntVO.Diamond = nCurDia;
			
			UpdateResource();
			
			ActiveItemFinish();

			// The logged price is worked out locally as a triangular number of MaxEnchant. For
			// example MaxEnchant 4 gives 4 * 5 / 2 = 10.
			int price = ((heroVO.MaxEnchant * (heroVO.MaxEnchant + 1)) / 2);
			CSDKPlugin.TapjoyCustomEventDetail("Use diamond", "ActiveSkill", "ChangeSkill", ("Star_" + heroVO.MaxEnchant), ("" + price));
		}
		else {
		}
	}
	
	public void UseActiveItem(int nHeroNo, int nItemCd){
		CHttpDelegate.Instance.UseActiveItem(new CHttpDelegate.HttpSucessDelegate(OnUseActiveItem), new CHttpDelegate.HttpErrorDelegate(OnError), m_acntVO.AccountNo, nHeroNo, nItemCd);
	}
	
	/// <summary>
	/// Only the status row is read, and a success passes 0 to UseActiveItemFinish.
	/// </summary>
	void OnUseActiveItem(string sRslt){
		string[] result = sRslt.Split(CNetConst.GS);
		int idx = 0;

		if(result[idx++] == "0") {
			UseActiveItemFinish(0);
		}
		else {
		}
	}
	
	public void GetRulerInfo(){
		CHttpDelegate.Instance.GetRulerInfo(new CHttpDelegate.HttpSucessDelegate(OnGetRulerInfo), new CHttpDelegate.HttpErrorDelegate(OnError), m_acntVO.AccountNo);
	}
	
	/// <summary>
	/// Rows: status, post count, event dungeon count and rows, current area code, current dungeon
	/// code. The post count sets both the mailbox display and m_bNewPost.
	/// </summary>
	void OnGetRulerInfo(string sRslt){
		string[] result = sRslt.Split(CNetConst.GS);
		int idx = 0;

		if(result[idx++] == "0") {
			int nCount = int.Parse(result[idx++]);
			
			if(nCount > 0) {
				UpdatePostBox(true);
				m_bNewPost = true;
			}
			else {
				UpdatePostBox(false);
				m_bNewPost = false;
			}
			
			int cnt = int.Parse(result[idx++]);
			for(int i = 0; i < cnt; i++){
				string[] evt = result[idx++].Split(CNetConst.US);
				// Each event dungeon row is attached to the area matching its AreaCode.
				CEvtDgnVO evtDgnVO = MakeEvtDgnVO(evt);
				
				CAreaVO areaVO = GetArea(evtDgnVO.AreaCode);
				areaVO.EventDungeonVO = evtDgnVO;
			}
			//Activity 제외
			if(cnt == 0) idx++;
			
			// The previous area and dungeon are saved before the new ones are read, so the finish
			// callback gets both pairs. A zero event count is followed by a placeholder row, which
			// the idx++ above skips.
			nOldMyAreaCd = nCurMyAreaCd;
			nOldMyDgnCd = nCurMyDgnCd;
			
			nCurMyAreaCd = int.Parse(result[idx++]);
			nCurMyDgnCd = int.Parse(result[idx++]);
			
			GetRulerInfoFinish(nOldMyAreaCd, nOldMyDgnCd, nCurMyAreaCd, nCurMyDgnCd);
		}
		else {
		}
	}

	public void GetNewPost() {
		// No request is sent when the scene name starts with "a0" or is visit, guildMain or
		// Gd_pvp_01.
		if(Application.loadedLevelName.Substring(0, 2) != "a0"
				&& Application.loadedLevelName != "visit"
				&& Application.loadedLevelName != "guildMain" 
				&& Application.loadedLevelName != "Gd_pvp_01"
				) {
			CHttpDelegate.Instance.GetNewPost(new CHttpDelegate.HttpSucessDelegate(OnGetNewPost), new CHttpDelegate.HttpErrorDelegate(OnError), m_acntVO.AccountNo);
		}
	}

	public Boolean IsNewPost{
		get{ return m_bNewPost; }
		set{ m_bNewPost = value; }
	}

	public long GuildCode{
		get{ return m_lnGCd; }
	}
	
	void OnGetNewPost(string sRslt) {
		// The scene is checked again when the reply arrives, so a reply reaching one of the
		// excluded scenes is dropped.
		if(Application.loadedLevelName.Substring(0, 2) != "a0"
				&& Application.loadedLevelName != "visit"
				&& Application.loadedLevelName != "guildMain" 
				&& Application.loadedLevelName != "Gd_pvp_01"
			) {
			string[] result = sRslt.Split(CNetConst.GS);
			int idx = 0;
			
			if(result[idx++] == "0") {
				int nCount = int.Parse(result[idx++]);
				
				// Rows: status, post count, two guild board rows. An empty board row is skipped
				// and clears its field. An empty first row also sets the guild code to 0.
				// Otherwise the guild code is the first field of the first board row.
				if(result[idx] == string.Empty){
					idx ++;
				
					m_bd3 = null;
					m_lnGCd = 0;
				}
				else{
					string[] items = result[idx++].Split(CNetConst.US);
					m_bd3 = MakeGuildBdVO(items);
					m_lnGCd = long.Parse(items[0]);
				}
				if(result[idx] == string.Empty){
					idx ++;
					
					m_bd4 = null;
				}
				else{
					string[] items = result[idx++].Split(CNetConst.US);
					m_bd4 = MakeGuildBdVO(items);
				}
				
				if(nCount > 0) {
					UpdatePostBox(true);
					m_bNewPost = true;
				}
				else {
					UpdatePostBox(false);
					m_bNewPost = false;
				}
			}
			else {
			}
		}
	}

	public void GetPostBoxList(){
		CHttpDelegate.Instance.GetPostBoxList(new CHttpDelegate.HttpSucessDelegate(OnGetPostBoxList), new CHttpDelegate.HttpErrorDelegate(OnError), m_acntVO.AccountNo);
	}
	
	/// <summary>
	/// Rows: status, state value, post count and rows, then the server time. A zero count is
	/// followed by a placeholder row before the time, which the idx++ below skips.
	/// </summary>
	void OnGetPostBoxList(string sRslt){
		string[] result = sRslt.Split(CNetConst.GS);
		int idx = 0;

		if(result[idx++] == "0") {
			int nStat = int.Parse(result[idx++]);
		
			int nCount = int.Parse(result[idx++]);
			
			m_postList.Clear();
			
			for(int i = 0; i < nCount; i++){
				string[] posts = result[idx++].Split(CNetConst.US);
				m_postList.Add(MakePostItemVO(posts));
			}
			
			if(nCount == 0) {
				m_bNewPost = false;
				idx ++; //9배수에 추가되면 안됨
			}
			else
				m_bNewPost = true;

			m_dtCur = DateTime.ParseExact(result[idx++], "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
			m_fCurTime = 0;
			m_lnStTicks = DateTime.Now.Ticks;
			
			GetPostBoxListFinish(nStat, String.Empty, null);
		}
		else {
		}
	}

	public void ReceiveItems(string sItems){
		// Sends the item list string along with m_sKey.
		CHttpDelegate.Instance.ReceiveItems(new CHttpDelegate.HttpSucessDelegate(OnReceiveItems), new CHttpDelegate.HttpErrorDelegate(OnError), m_acntVO.AccountNo, sItems, m_sKey);
	}
	
	/// <summary>
	/// Rows: status, state value, account row, diamonds, hero count and rows, inventory count and
	/// rows, inbox count, post count and rows, server time, and a received-items string.
	/// </summary>
	void OnReceiveItems(string sRslt){
		string[] result = sRslt.Split(CNetConst.GS);
		int idx = 0;

		if(result[idx++] == "0"){
			int nStat = int.Parse(result[idx++]);
			
			string[] acnt = result[idx++].Split(CNetConst.US);
			UpdateAccountVO(acnt);

			//9이 없을 경우 원상 복귀
			int nCuDia = int.Parse(result[idx++]);
			// The diamond count is applied only when the reported value is above zero.
			if(nCuDia > 0){
				m_acntVO.Diamond = nCuDia;
			}
						
			CHeroVO hero = null;
			List<CHeroVO> heroList = new List<CHeroVO>();
			int size = int.Parse(result[idx++]);
			for(int i = 0; i < size; i++){
				string[] items = result[idx++].Split(CNetConst.US);
				if(items.Length > 40){
					hero = MakeHeroVO(items);
					hero.IsNew = true;
					CheckNewCharacter(hero.Character.CharacterNo);
					m_heroList.Add(hero);
					heroList.Add(hero);
					
					if(int.Parse(items[39]) > 0){
						string[] skill = new string[25];
						Array.Copy(items, 39, skill, 0, 25);
						hero.SkillList.Add(MakeSkillVO(skill));
					}
					// Heroes made here are also gathered in heroList. Init runs after the embedded
					// skill is added, so skills from later short rows are added after Init.
					hero.Init();
				}
				else{
					hero.SkillList.Add(MakeSkillVO(items));
				}
			}
			//복구 방어팀 포함 3개가 없으면...
			if(size == 0) idx++;
			
			m_invenList.Clear();
			size = int.Parse(result[idx++]);
			for(int i = 0; i < size; i++){
				string[] items = result[idx++].Split(CNetConst.US);
				m_invenList.Add(MakeItemVO(items));
			}
			//장비 없을 경우
			if(size == 0) idx ++;
			
			int nInboxCnt = int.Parse(result[idx++]);

			size = int.Parse(result[idx++]);
			
			m_postList.Clear();
			
			for(int i = 0; i < size; i++){
				string[] posts = result[idx++].Split(CNetConst.US);
				m_postList.Add(MakePostItemVO(posts));
			}
			
			if(size == 0) {
				m_bNewPost = false;
				idx ++; //9배수에 추가되면 안됨
			}
			else
				m_bNewPost = true;

			m_dtCur = DateTime.ParseExact(result[idx++], "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
			m_fCurTime = 0;
			m_lnStTicks = DateTime.Now.Ticks;
			
			string sSucc = result[idx++];

			// The received-items string holds entries "code:count" separated by '`'. For
			// "20002:3`40001:1", the first entry refreshes play points and the second sets bWing,
			// because 40001 > 40000 and 1 < 50000.
			string[] suc = sSucc.Split('`');
			Boolean bWing = false;
			for(int i = 0; i < suc.Length; i ++){
				string[] item = suc[i].Split(':');
				int itemCd = int.Parse(item[0]);
				int nCnt = int.Parse(item[1]);
				
				if(itemCd == 20002 && nCnt > 0){
					m_mobblo.Params("obj", "GameController");
					m_mobblo.Params("method", "ReceiveWingHandler2");
					m_mobblo.GetGamePlayPoint();
					
				}
				else if(itemCd > 40000 && nCnt < 50000){
					bWing = true;
				}
			}
			// The list of new heroes is passed to the finish callback only when bWing was set, and
			// null otherwise.
			if(bWing){
				GetPostBoxListReceiveFinish(nInboxCnt, sSucc, heroList, nStat);
			}
			else{
				GetPostBoxListReceiveFinish(nInboxCnt, sSucc, null, nStat);
			}
			UpdateResource();
		}
		else {
		}
	}
	
	public void Ping(){
		CHttpDelegate.Instance.Ping(new CHttpDelegate.HttpSucessDelegate(OnPing), new CHttpDelegate.HttpErrorDelegate(OnError), m_acntVO.AccountNo);
	}
	
	/// <summary>
	/// A ping reply has the same layout as the character list and is parsed by that handler.
	/// </summary>
	void OnPing(string sRslt){
		OnGetCharacterList(sRslt);
	}
	
	public void GetCharacterList(){
		CHttpDelegate.Instance.GetCharacterList(new CHttpDelegate.HttpSucessDelegate(OnGetCharacterList), new CHttpDelegate.HttpErrorDelegate(OnError), m_acntVO.AccountNo);
	}
	
	/// <summary>
	/// The character list is rebuilt from the reply. Fields 26, 27 and 28 of each row set IsOwn
	/// (non-zero means true), Hero and SelIdx.
	/// </summary>
	void OnGetCharacterList(string sRslt){
		string[] result = sRslt.Split(CNetConst.GS);
		int idx = 0;

		if(result[idx++] == "0"){
			int nCharCount = int.Parse(result[idx++]);
			
			m_charList.Clear();
			
			CCharacterVO charVO = null;
			
			for(int i = 0; i < nCharCount; i++){
				string[] items = result[idx++].Split(CNetConst.US);
				charVO = MakeCharacterVO2(items);
				charVO.IsOwn = int.Parse(items[26]) == 0 ? false : true;
				charVO.Hero = int.Parse(items[27]);
				charVO.SelIdx = int.Parse(items[28]);
				m_charList.Add(charVO);
			}
			GetCharacterListFinish();
		}
		else {
		}
	}
	
	public void GetCharacterSkillList(int nCharcNo){
		CHttpDelegate.Instance.GetCharacterSkillList(new CHttpDelegate.HttpSucessDelegate(OnGetCharacterSkillList), new CHttpDelegate.HttpErrorDelegate(OnError), m_acntVO.AccountNo, nCharcNo);
	}
	
	void OnGetCharacterSkillList(string sRslt){
		string[] result = sRslt.Split(CNetConst.GS);
		int idx = 0;

		if(result[idx++] == "0"){
			int nCharcNo = int.Parse(result[idx++]);
			CCharacterVO charcVO = null;
			for (int i = 0; i < m_charList.Count; i++) {
				if(m_charList[i].CharacterNo == nCharcNo){
					charcVO = m_charList[i];
					break;
				}
			}
			// If the character is not in m_charList, the handler returns without calling the
			// finish callback.
			if(charcVO == null) return;
			
			
			int nCount = int.Parse(result[idx++]);
			charcVO.SkillList.Clear();
			for(int i = 0; i < nCount; i++){
				string[] skill = result[idx++].Split(CNetConst.US);
				charcVO.SkillList.Add(MakeSkillVO(skill));
			}
			
			GetCharacterSkillListFinish(charcVO);
		}
		else {
		}
	}

	public void ContinuePlayDia(){
		CHttpDelegate.Instance.ContinuePlay(new CHttpDelegate.HttpSucessDelegate(OnContinuePlayDia), new CHttpDelegate.HttpErrorDelegate(OnError), m_acntVO.AccountNo);
	}
	
	/// <summary>
	/// Rows: status, play number, current diamonds, account row.
	/// </summary>
	void OnContinuePlayDia(string sRslt){
		string[] result = sRslt.Split(CNetConst.GS);
		int idx = 0;

		if(result[idx++] == "0"){
			m_lnPlayNo = long.Parse(result[idx++]);
			
			int nCurDia = int.Parse(result[idx++]);
			// The diamonds spent are the local count minus the server's new count. For example 10
			// before and 7 after gives 3, and only a positive amount logs the analytics event.
			int nDia = m_acntVO.Diamond - nCurDia;
			
			string[] acnt = result[idx++].Split(CNetConst.US);
			UpdateAccountVO(acnt);
			
			m_acntVO.Diamond = nCurDia;

			m_mobblo.Params("obj", "GameController");
			m_mobblo.Params("method", "ReceiveWingHandler2");
			m_mobblo.GetGamePlayPoint();
			
			// Gold and jewels are set back to the values saved in m_nOldGold and m_nOldJewel.
			m_nGold = m_nOldGold;
			m_nJewel = m_nOldJewel;

			ContinuePlayFinish();

			if(nDia > 0){
				CSDKPlugin.TapjoyCustomEventDetail("Use diamond", "Payment", "Continue", "Continue", "3");
			}
		}
		else {
		}
	}

	public void ChangeNickname(string sNicknm) {
		CHttpDelegate.Instance.ChangeNickname(new CHttpDelegate.HttpSucessDelegate(OnChangeNickname), new CHttpDelegate.HttpErrorDelegate(OnError), m_acntVO.AccountNo, sNicknm);
	}

	// rows: ret (0 ok, -5555 bad name), account row
	void OnChangeNickname(string sRslt){
		string[] result = sRslt.Split(CNetConst.GS);
		int idx = 0;
		int nRet = int.Parse(result[idx++]);

		if(nRet == 0){
			string[] acnt = result[idx++].Split(CNetConst.US);
			UpdateAccountVO(acnt);
		}
		// Unlike the other handlers, this one reports every return code to the finish callback,
		// failures included, whenever a handler is attached.
		if(ChangeNicknameFinish != null) ChangeNicknameFinish(nRet);
	}
}
