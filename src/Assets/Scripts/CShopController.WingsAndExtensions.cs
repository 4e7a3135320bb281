/*
 * Shows the shop's confirmation dialogs and starts purchases for several kinds of goods: diamonds
 * given to a friend, wings, EXP items and upgrade boosters, wing and hero slot extensions, and
 * packages. Each Info method reads its selection from the tapped button's hierarchy names, fills a
 * shared alert panel, and binds that panel's Yes button to the matching purchase method. Diamond
 * gifts and packages send a begin command first, and its response stores the transaction number
 * and goods number in CGameProxy before BuyInAppItem runs. Diamond- or point-priced goods are
 * checked against local balances, the screen is dimmed, and CGameProxy is called; the Handler
 * methods then refresh goods, show the result, undim the screen and reset m_bEnabled. Later steps
 * read m_goodsNo and m_targetFrnd instead of taking parameters, so an Info method must run before
 * its purchase method.
 */
using UnityEngine;
using System;
using LitJson;

public partial class CShopController : MonoBehaviour {

	// Present
	public void PresentDiamondInfo() {
		// Unlike the other Info methods, this one does not set m_goodsNo; it uses the goods number
		// that is already stored there.
		CGoodsVO goodsVO = CGameProxy.Instance.GetGoods(m_goodsNo);

		// The tapped button's parent is named with colon-separated parts, and the second part is
		// the friend's index in m_friendList. For example, a parent named "x:3" selects
		// m_friendList[3]. A name with no colon makes [1] throw.
		int nIndex = int.Parse (UIButton.current.transform.parent.name.Split(':')[1]);
		CFriendVO friendVO = m_friendList[nIndex];
		// Stored so that BeginDiamondGiftPurchase and the completion alert know who receives the
		// gift.
		m_targetFrnd = friendVO;

		// Fetched before the branch, but only the two event branches read shopEventVO.
		CShopEventVO shopEventVO = GetShopEvent(m_goodsNo);
		
		Transform trnfAlert;
		// The first-purchase check comes first, so a first purchase shows the first-purchase bonus
		// even when an event exists for the goods. Event types "F" and "E" are only checked after
		// that.
		if( CGameProxy.Instance.accountVO.IsGoodsPurchased( goodsVO.GoodsNo ) == false ) {
			trnfAlert = m_trnfRoot.Find("PanelAlert4");
			trnfAlert.gameObject.SetActive(true);
			// PanelAlert4 has two reward slots. Item1 is the friend's gift and Item2 is the
			// buyer's own bonus, which here equals the full count.
			trnfAlert.Find ("Bg/Sprite/Item1/Label").GetComponent<UILabel>().text = "[FFB90F]フレンド\nプレゼント[-]";
			trnfAlert.Find ("Bg/Sprite/Item2/Label").GetComponent<UILabel>().text = "[FFB90F]自分\n初回特典[-]";
			trnfAlert.Find ("Bg/Sprite/Item1/Sprite/Label").GetComponent<UILabel>().text = "x " + goodsVO.Count;
			trnfAlert.Find ("Bg/Sprite/Item2/Sprite/Label").GetComponent<UILabel>().text = "x " + goodsVO.Count;
			UILabel uiLabel = trnfAlert.Find("Bg/Sprite/Label").GetComponent<UILabel>();
			uiLabel.text = "初回プレゼントのみボーナスダイヤが\n100%ポストに支給されます。\n\n" + string.Format("プレゼント対象\n{0}さん\nダイヤ{1}個をプレゼントしますか？", friendVO.Nickname, goodsVO.Count);
		} else if(FindShopEvent(goodsVO.GoodsNo) && GetShopEvent(goodsVO.GoodsNo).EventType == "F"
					&& CGameProxy.Instance.accountVO.IsEventPurchased( goodsVO.GoodsNo ) == false) {
			trnfAlert = m_trnfRoot.Find("PanelAlert4");
			trnfAlert.gameObject.SetActive(true);
			trnfAlert.Find ("Bg/Sprite/Item1/Label").GetComponent<UILabel>().text = "[FFB90F]フレンド\nプレゼント[-]";
			trnfAlert.Find ("Bg/Sprite/Item2/Label").GetComponent<UILabel>().text = "[FFB90F]自分\nイベントボーナス[-]";
			trnfAlert.Find ("Bg/Sprite/Item1/Sprite/Label").GetComponent<UILabel>().text = "x " + goodsVO.Count;
			// The buyer's bonus is the floor of count × percent / 100. For example, a count of 55
			// at 30 percent gives 16.5, which is shown as "x 16".
			trnfAlert.Find ("Bg/Sprite/Item2/Sprite/Label").GetComponent<UILabel>().text = "x " + Math.Floor(goodsVO.Count*shopEventVO.BonusPer/100.0f);
			UILabel uiLabel = trnfAlert.Find("Bg/Sprite/Label").GetComponent<UILabel>();
			uiLabel.text = string.Format("イベントによりボーナスダイヤが\n{0}%ポストに支給されます。\n",GetShopEvent(goodsVO.GoodsNo).BonusPer) + string.Format("プレゼント対象\n{0}さん\nダイヤ{1}個をプレゼントしますか？", friendVO.Nickname, goodsVO.Count);
		} else if(FindShopEvent(goodsVO.GoodsNo) && GetShopEvent(goodsVO.GoodsNo).EventType == "E") {
			trnfAlert = m_trnfRoot.Find("PanelAlert4");
			trnfAlert.gameObject.SetActive(true);
			trnfAlert.Find ("Bg/Sprite/Item1/Label").GetComponent<UILabel>().text = "[FFB90F]フレンド\nプレゼント[-]";
			trnfAlert.Find ("Bg/Sprite/Item2/Label").GetComponent<UILabel>().text = "[FFB90F]自分\nイベントボーナス[-]";
			trnfAlert.Find ("Bg/Sprite/Item1/Sprite/Label").GetComponent<UILabel>().text = "x " + goodsVO.Count;
			trnfAlert.Find ("Bg/Sprite/Item2/Sprite/Label").GetComponent<UILabel>().text = "x " + Math.Floor(goodsVO.Count*shopEventVO.BonusPer/100.0f);
			UILabel uiLabel = trnfAlert.Find("Bg/Sprite/Label").GetComponent<UILabel>();
			uiLabel.text = string.Format("イベントによりボーナスダイヤが\n{0}%ポストに支給されます。\n",GetShopEvent(goodsVO.GoodsNo).BonusPer) + string.Format("プレゼント対象\n{0}さん\nダイヤ{1}個をプレゼントしますか？", friendVO.Nickname, goodsVO.Count);
		} else {
			// With no bonus, the single-item PanelAlert2 is used instead of the two-slot
			// PanelAlert4.
			trnfAlert = m_trnfRoot.Find("PanelAlert2");
			trnfAlert.gameObject.SetActive(true);
			UISprite uiSprite = trnfAlert.Find("Bg/Sprite/Item").GetComponent<UISprite>();
			// The sprite name is offset from the goods number. For example, goods 1003 gives 1003
			// − 1000 + 80 = 83, so "shop_83".
			uiSprite.spriteName = "shop_" + (goodsVO.GoodsNo-1000+80);
			UILabel uiLabel = trnfAlert.Find("Bg/Sprite/Label").GetComponent<UILabel>();
			uiLabel.text = string.Format("プレゼント対象\n{0}さん\nダイヤ{1}個をプレゼントしますか？", friendVO.Nickname, goodsVO.Count);
		}
		// These fields are shared by every branch, so they are set once on whichever panel was
		// chosen.
		UILabel uiTitleLabel = trnfAlert.Find("Bg/Sprite/Title/Label").GetComponent<UILabel>();
		uiTitleLabel.text = goodsVO.GoodsName;

		UIButton uiButton = trnfAlert.Find("Bg/Sprite/ButtonYes").GetComponent<UIButton>();
		uiButton.transform.Find("price").GetComponent<UILabel>().text = goodsVO.PriceString;
		uiButton.transform.Find("Sprite").GetComponent<UISprite>().spriteName = "blank";
		// PanelAlert2 shows the price text in Label1 and hides the "price" label, which the line
		// above had just filled.
		if( trnfAlert.name == "PanelAlert2" ) {
			uiButton.transform.Find("price").gameObject.SetActive( false );
			uiButton.transform.Find("Label1").GetComponent<UILabel>().text = goodsVO.PriceString;
			uiButton.transform.Find("Label1").gameObject.SetActive( true );
		}
		// NGUI's EventDelegate.Set replaces every existing onClick delegate, so the shared Yes
		// button runs only BeginDiamondGiftPurchase for this dialog.
		EventDelegate.Set( uiButton.onClick, (EventDelegate.Callback)BeginDiamondGiftPurchase );

		// Every Info method in this class sets m_nScene to 99 after opening its dialog.
		m_nScene = 99;
	}

	/// <summary>
	/// Runs when Yes is tapped. It closes the dialog, dims the screen, and asks the server to open
	/// a gift transaction from this account to m_targetFrnd.
	/// </summary>
	private void BeginDiamondGiftPurchase() {
		CloseAlert();
		m_trnfRoot.Find("PanelDim").gameObject.SetActive(true);

		int nGoodsNo = m_goodsNo;
		CGoodsVO goodsVO = CGameProxy.Instance.GetGoods( nGoodsNo );

		BeginDiamondGiftPurchaseCommand cmd = new BeginDiamondGiftPurchaseCommand();
		// The handler is attached before Send so that the finished event is not missed.
		cmd.Finished += new EventHandler(OnBeginDiamondGiftPurchaseCommand_Finished);
		cmd.accountNo = CGameProxy.Instance.AccountNo;
		cmd.targetAccNo = m_targetFrnd.AccountNo;
		cmd.goodsNo = goodsVO.GoodsNo;
		cmd.priceText = goodsVO.PriceString;
		cmd.Send();
	}
	
	private void OnBeginDiamondGiftPurchaseCommand_Finished(object sender, System.EventArgs e) {
		BeginDiamondGiftPurchaseCommand cmd = (BeginDiamondGiftPurchaseCommand)sender;
		// Only a command with isAllOK set continues; otherwise the method returns without starting
		// the store purchase.
		if( cmd.isAllOK == false ) return;

		BeginDiamondGiftPurchaseResponse response = (BeginDiamondGiftPurchaseResponse)cmd.response;

		// BuyInAppItem runs after these two values are set, so the transaction number and goods
		// number are stored here first.
		CGameProxy.Instance.TrnNo = response.tranNo;
		CGameProxy.Instance.SelectedGdsNo = cmd.goodsNo;

		CGameProxy.Instance.BuyInAppItem();
	}


	/// <summary>
	/// Reports a successful store payment to the server for the given transaction, passing the
	/// store's purchase number, result and message unchanged.
	/// </summary>
	private void CompleteDiamondGiftPurchase(long lnTranNo, string sPaymentPurchaseNo, string sPaymentResult, string sPaymentMessage) {

		CompleteDiamondGiftPurchaseCommand cmd = new CompleteDiamondGiftPurchaseCommand();
		cmd.Finished += new EventHandler(OnCompleteDiamondGiftPurchaseCommand_Finished);
		cmd.accountNo = CGameProxy.Instance.AccountNo;
		cmd.tranNo = lnTranNo;
		cmd.paymentPurchaseNo = sPaymentPurchaseNo;
		cmd.paymentResult = sPaymentResult;
		cmd.paymentMessage = sPaymentMessage;
		cmd.Send();
	}
	
	/// <summary>
	/// Server confirmation of a completed gift. The response gives the diamonds sent (purchaseDia)
	/// and the buyer's bonus (bonusDia).
	/// </summary>
	private void OnCompleteDiamondGiftPurchaseCommand_Finished(object sender, System.EventArgs e) {
		CompleteDiamondGiftPurchaseCommand cmd = (CompleteDiamondGiftPurchaseCommand)sender;
		if( cmd.isAllOK == false ) return;

		CompleteDiamondGiftPurchaseResponse response = (CompleteDiamondGiftPurchaseResponse)cmd.response;
		int purchaseDia = response.purchaseDia;
		int bonusDia = response.bonusDia;

		m_trnfRoot.Find("PanelDim").gameObject.SetActive(false);

		// An alert state of 1 goes with plain notices that have no follow-up page; the shortfall
		// prompts use 2 and 4.
		m_nAlertState = 1;

		// The message is chosen from the purchase flags as they were before this purchase. The
		// flag for the branch taken is recorded right after, so a later gift of the same goods
		// takes a different branch. Here the "E" check comes before "F".
		if( CGameProxy.Instance.accountVO.IsGoodsPurchased( m_goodsNo ) == false ) {
			Alert(string.Format("{0}\n\n初回特典ボーナスダイヤ{1}個が\nポストに送付されました。", string.Format("プレゼント対象:{0}さん\n\nダイヤ{1}個をプレゼントしました。", m_targetFrnd.Nickname, purchaseDia), response.bonusDia));
			CGameProxy.Instance.accountVO.AddPurchasedGoodsNo( m_goodsNo );
		} else if(FindShopEvent(m_goodsNo) && GetShopEvent(m_goodsNo).EventType == "E") {
			Alert(string.Format("{0}\n\nボーナスダイヤ{1}個が\nポストに送付されました。", string.Format("プレゼント対象:{0}さん\n\nダイヤ{1}個をプレゼントしました。", m_targetFrnd.Nickname, purchaseDia), response.bonusDia));
			// Event purchases are recorded by goods number, which the "F" condition reads to allow
			// its bonus only once.
			CGameProxy.Instance.accountVO.AddPurchasedEventNo( m_goodsNo );
		} else if(FindShopEvent(m_goodsNo) && GetShopEvent(m_goodsNo).EventType == "F"
					&& CGameProxy.Instance.accountVO.IsEventPurchased( m_goodsNo ) == false) {
			Alert(string.Format("{0}\n\nボーナスダイヤ{1}個が\nポストに送付されました。", string.Format("プレゼント対象:{0}さん\n\nダイヤ{1}個をプレゼントしました。", m_targetFrnd.Nickname, purchaseDia), response.bonusDia));
			CGameProxy.Instance.accountVO.AddPurchasedEventNo( m_goodsNo );
		} else {
			Alert(string.Format("プレゼント対象:{0}さん\n\nダイヤ{1}個をプレゼントしました。", m_targetFrnd.Nickname, purchaseDia));
			CGameProxy.Instance.accountVO.AddPurchasedGoodsNo( m_goodsNo );
		}
		GoBack();
		// & binds tighter than |, so the argument is (0xF & 0x4) | 0x2 = 0x4 | 0x2 = 0x6.
		RefreshGoods(0x0000000F & 0x00000004 | 0x00000002);
	}
	
	/// <summary>
	/// Reports a failed store payment for the transaction to the server. The user is told only
	/// after the server replies.
	/// </summary>
	private void FailDiamondGiftPurchase(long lnTranNo, string sPaymentResult, string sPaymentMessage) {
		
		FailDiamondGiftPurchaseCommand cmd = new FailDiamondGiftPurchaseCommand();
		cmd.Finished += new EventHandler(OnFailDiamondGiftPurchaseCommand_Finished);
		cmd.accountNo = CGameProxy.Instance.AccountNo;
		cmd.tranNo = lnTranNo;
		cmd.paymentResult = sPaymentResult;
		cmd.paymentMessage = sPaymentMessage;
		cmd.Send();
	}
	
	private void OnFailDiamondGiftPurchaseCommand_Finished(object sender, System.EventArgs e) {
		FailDiamondGiftPurchaseCommand cmd = (FailDiamondGiftPurchaseCommand)sender;
		if( cmd.isAllOK == false ) return;
		

		m_trnfRoot.Find("PanelDim").gameObject.SetActive(false);

		m_nAlertState = 1;
		// Shown only when the failure report itself succeeded.
		Alert("決済に失敗しました。");
	}
	
	// Buying Wings
	public void BuyWingInfo() {
		// Wing goods buttons sit two levels under an object whose name has at least three
		// colon-separated parts; the third part is the goods number.
		int nGoodsNo = int.Parse (UIButton.current.transform.parent.parent.name.Split(':')[2]);
		m_goodsNo = nGoodsNo;
		CGoodsVO goodsVO = CGameProxy.Instance.GetGoods(nGoodsNo);

		Transform trnfAlert = m_trnfRoot.Find("PanelAlert2");
		trnfAlert.gameObject.SetActive(true);

		UISprite uiSprite = trnfAlert.Find("Bg/Sprite/Item").GetComponent<UISprite>();
		uiSprite.spriteName = "shop_" + goodsVO.GoodsNo;
		
		UILabel uiTitleLabel = trnfAlert.Find("Bg/Sprite/Title/Label").GetComponent<UILabel>();
		uiTitleLabel.text = goodsVO.GoodsName;

		UILabel uiLabel = trnfAlert.Find("Bg/Sprite/Label").GetComponent<UILabel>();
		uiLabel.text = goodsVO.Description;

		UIButton uiButton = trnfAlert.Find("Bg/Sprite/ButtonYes").GetComponent<UIButton>();
		// Payment "D" means diamonds and "S" means summon points, as BuyWing's balance checks
		// show. Any other value leaves the button's icon and price as they were.
		if(goodsVO.Payment == "D") {
			uiButton.transform.Find("Sprite").GetComponent<UISprite>().spriteName = "diamond_3";
			uiButton.transform.Find("price").GetComponent<UILabel>().text = "x" + goodsVO.Price;
			uiButton.transform.Find("price").GetComponent<UIAnchor>().relativeOffset.x = 1.2f;
			uiButton.transform.Find("price").GetComponent<UIAnchor>().enabled = true;
		} else if(goodsVO.Payment == "S") {
			uiButton.transform.Find("Sprite").GetComponent<UISprite>().spriteName = "ico_s_pt";
			uiButton.transform.Find("price").GetComponent<UILabel>().text = "x" + goodsVO.Price;
			uiButton.transform.Find("price").GetComponent<UIAnchor>().relativeOffset.x = 1.2f;
			uiButton.transform.Find("price").GetComponent<UIAnchor>().enabled = true;
		}
		EventDelegate.Set(uiButton.onClick, (EventDelegate.Callback)BuyWing);
		
		m_nScene = 99;
	}
	
	/// <summary>
	/// m_bEnabled blocks a second tap while a purchase is in progress. This method clears it, and
	/// only BuyWingHandler or BuyExtendHandler set it back to true.
	/// </summary>
	public void BuyWing() {
		if (m_bEnabled) {
			m_bEnabled = false;
		} else {
			return;
		}
		Transform trnfAlert = m_trnfRoot.Find("PanelAlert2");
		trnfAlert.gameObject.SetActive(false);
		
		int nGoodsNo = m_goodsNo;
		CGoodsVO goodsVO = CGameProxy.Instance.GetGoods( nGoodsNo );
		
		// The balance is checked on the client before CGameProxy.BuyWing is called. A shortfall
		// ends the method with an alert offering the diamond or friend page.
		if (goodsVO.Payment == "D") {
			if (CGameProxy.Instance.Diamond < goodsVO.Price) {
				m_nAlertState = 2;
				Alert( "ダイヤが不足しているため\nウィングを購入できません。\n\nダイヤ購入ページに移動しますか？" );
				return;
			}
		} else if (goodsVO.Payment == "S") {
			if (CGameProxy.Instance.SummonPoint < goodsVO.Price) {
				m_nAlertState = 4;
				Alert( "ポイントが不足しているため\nウィングを購入できません。\n\nフレンドページに移動しますか？" );
				return;
			}
		} else {
			// Goods with any other payment type do nothing here.
			return;
		}
		m_trnfRoot.Find("PanelDim").gameObject.SetActive(true);
		CGameProxy.Instance.BuyWing(nGoodsNo);
	}
	
	/// <summary>
	/// Called with the number of wings bought. It refreshes goods with flag 0x4 and undims the
	/// screen that BuyWing dimmed.
	/// </summary>
	public void BuyWingHandler(int nWing) {
		PlaySound(CSoundController.Sfx.GEM);
		RefreshGoods(0x00000004);
		m_nAlertState = 1;
		Alert(string.Format("ウィング{0}個を購入しました。", nWing));
		m_trnfRoot.Find("PanelDim").gameObject.SetActive(false);
		
		m_bEnabled = true;
	}
	
	// Buying Expr
	public void BuyExprInfo() {
		// Uses the same button naming as BuyWingInfo: the goods number is the third colon part of
		// the grandparent's name.
		int nGoodsNo = int.Parse (UIButton.current.transform.parent.parent.name.Split(':')[2]);
		m_goodsNo = nGoodsNo;
		CGoodsVO goodsVO = CGameProxy.Instance.GetGoods(nGoodsNo);
		
		Transform trnfAlert = m_trnfRoot.Find("PanelAlert2");
		trnfAlert.gameObject.SetActive(true);
		
		UISprite uiSprite = trnfAlert.Find("Bg/Sprite/Item").GetComponent<UISprite>();
		uiSprite.spriteName = "shop_" + goodsVO.GoodsNo;
		
		UILabel uiTitleLabel = trnfAlert.Find("Bg/Sprite/Title/Label").GetComponent<UILabel>();
		uiTitleLabel.text = goodsVO.GoodsName;
		
		UILabel uiLabel = trnfAlert.Find("Bg/Sprite/Label").GetComponent<UILabel>();
		uiLabel.text = goodsVO.Description;
		
		UIButton uiButton = trnfAlert.Find("Bg/Sprite/ButtonYes").GetComponent<UIButton>();
		uiButton.transform.Find("Sprite").GetComponent<UISprite>().spriteName = "diamond_3";
		uiButton.transform.Find("price").GetComponent<UILabel>().text = "x" + goodsVO.Price;
		uiButton.transform.Find("price").GetComponent<UIAnchor>().relativeOffset.x = 1.2f;
		uiButton.transform.Find("price").GetComponent<UIAnchor>().enabled = true;
		EventDelegate.Set(uiButton.onClick, (EventDelegate.Callback)BuyExpr);
		// The two upgrade booster goods take the same dialog. Because Set replaces the earlier
		// BuyExpr binding, Yes runs BuyUpgradeBooster for them.
		if( nGoodsNo == kUpgradeBooster || nGoodsNo == kUpgradeBooster2 ) {
			EventDelegate.Set(uiButton.onClick, (EventDelegate.Callback)BuyUpgradeBooster);
		}
		
		m_nScene = 99;
	}
	
	public void BuyExpr() {
		if (m_bEnabled) {
			m_bEnabled = false;
		} else {
			return;
		}
		Transform trnfAlert = m_trnfRoot.Find("PanelAlert2");
		trnfAlert.gameObject.SetActive(false);
		
		int nGoodsNo = m_goodsNo;
		CGoodsVO goodsVO = CGameProxy.Instance.GetGoods( nGoodsNo );
		
		// EXP goods are always priced in diamonds here; no payment type is checked.
		if (CGameProxy.Instance.Diamond < goodsVO.Price) {
			m_nAlertState = 2;
			Alert( "ダイヤが不足しているため\n購入できません。\n\nダイヤ購入ページに移動しますか？" );
			return;
		}
		m_trnfRoot.Find("PanelDim").gameObject.SetActive(true);
		CGameProxy.Instance.BuyExpr(nGoodsNo);
	}
	
	/// <summary>
	/// Has no m_bEnabled guard. It closes the dialog through CloseAlert and buys the booster with a
	/// server command instead of a CGameProxy call.
	/// </summary>
	public void BuyUpgradeBooster() {
		CloseAlert();
		if (CGameProxy.Instance.Diamond < CGameProxy.Instance.GetGoods(m_goodsNo).Price) {
			m_nAlertState = 2;
			Alert( "ダイヤが不足しているため\n購入できません。\n\nダイヤ購入ページに移動しますか？" );
			return;
		}
		m_trnfRoot.Find("PanelDim").gameObject.SetActive(true);
		
		PurchaseHeroUpgradeChanceBoosterCommand cmd = new PurchaseHeroUpgradeChanceBoosterCommand();
		cmd.accountNo = CGameProxy.Instance.accountVO.AccountNo;
		cmd.Finished += new EventHandler(OnPurchaseHeroUpgradeChanceBoosterCommand_Finished);
		cmd.GoodsNo = m_goodsNo;
		cmd.Send();
	}
	
	public void OnPurchaseHeroUpgradeChanceBoosterCommand_Finished(object sender, EventArgs e) {
		PurchaseHeroUpgradeChanceBoosterCommand cmd = (PurchaseHeroUpgradeChanceBoosterCommand)sender;
		if (!cmd.isAllOK) {
			return;
		}
		
		PurchaseHeroUpgradeChanceBoosterResponse response = (PurchaseHeroUpgradeChanceBoosterResponse)cmd.response;
		// The server's diamond balance replaces the local one rather than subtracting the price on
		// the client.
		CGameProxy.Instance.accountVO.Diamond = response.accountDia;
		
		CGameProxy.Instance.InvenList.Clear();
		string[] itemArray = response.inventoryData.Split('\u0001');
		for (int i = 0; i < itemArray.Length; i++) {
			string[] record = itemArray[i].Split('\u0002');
			CGameProxy.Instance.InvenList.Add(CGameProxy.Instance.MakeItemVO(record));
		}
		
		// Called after both the diamond balance and the inventory are replaced.
		UpdateResource();
		
		m_nAlertState = 1;
		Alert( string.Format("{0}を購入しました。", CGameProxy.Instance.GetGoods(m_goodsNo).GoodsName) );
		m_trnfRoot.Find("PanelDim").gameObject.SetActive(false);
	}
	
	// Buying SlotExt
	public void BuyExtendInfo() {
		int nGoodsNo = int.Parse (UIButton.current.transform.parent.parent.name.Split(':')[2]);
		m_goodsNo = nGoodsNo;
		CGoodsVO goodsVO = CGameProxy.Instance.GetGoods(nGoodsNo);
		
		Transform trnfAlert = m_trnfRoot.Find("PanelAlert2");
		trnfAlert.gameObject.SetActive(true);
		
		UISprite uiSprite = trnfAlert.Find("Bg/Sprite/Item").GetComponent<UISprite>();
		uiSprite.spriteName = "shop_" + goodsVO.GoodsNo;
		
		UILabel uiTitleLabel = trnfAlert.Find("Bg/Sprite/Title/Label").GetComponent<UILabel>();
		uiTitleLabel.text = goodsVO.GoodsName;
		
		UILabel uiLabel = trnfAlert.Find("Bg/Sprite/Label").GetComponent<UILabel>();
		uiLabel.text = goodsVO.Description;
		
		UIButton uiButton = trnfAlert.Find("Bg/Sprite/ButtonYes").GetComponent<UIButton>();
		uiButton.transform.Find("Sprite").GetComponent<UISprite>().spriteName = "diamond_3";
		uiButton.transform.Find("price").GetComponent<UILabel>().text = "x" + goodsVO.Price;
		uiButton.transform.Find("price").GetComponent<UIAnchor>().relativeOffset.x = 1.2f;
		uiButton.transform.Find("price").GetComponent<UIAnchor>().enabled = true;

		// The extension count is derived from the current capacity. For wings, 7 − (12 − MaxWing)
		// + 1 = MaxWing − 4. For example, MaxWing 11 gives 7, which is still allowed, and MaxWing
		// 12 gives 8, which exceeds the limit of 7 and shows the "cannot extend further" notice.
		if (goodsVO.GoodsNo == kWingBag) {
			const int WING_BASIC_SIZE = 5;
			const int WING_BAG_43_PURCHASE = 7;
			int nCurExtCnt = WING_BAG_43_PURCHASE - ((WING_BASIC_SIZE + WING_BAG_43_PURCHASE) - CGameProxy.Instance.MaxWing) + 1;
			if( WING_BAG_43_PURCHASE < nCurExtCnt ) {
				CloseAlert();
				m_nAlertState = 1;
				Alert("これ以上拡張できません。");
				return;
			}
		} else if (goodsVO.GoodsNo == kHeroBag) {
			const int HERO_BASIC_SIZE = 10;
			const int HERO_BAG_43_PURCHASE = 15;
			// Hero capacity is divided by 4 with integer division, so the count is MaxSlot/4 − 9.
			// For example, MaxSlot 96 gives 15, which is allowed, and MaxSlot 100 gives 16, which
			// is blocked.
			int nCurExtCnt = HERO_BAG_43_PURCHASE - (( HERO_BASIC_SIZE + HERO_BAG_43_PURCHASE ) - CGameProxy.Instance.MaxSlot/4) + 1;
			if( HERO_BAG_43_PURCHASE < nCurExtCnt ) {
				CloseAlert();
				m_nAlertState = 1;
				Alert("これ以上拡張できません。");
				return;
			}
		}
		// Reached only when the limit check passed or the goods is neither bag, so a blocked
		// extension leaves Yes bound to whatever it was before.
		EventDelegate.Set(uiButton.onClick, (EventDelegate.Callback)BuyExtend);

		m_nScene = 99;
	}

	public void BuyExtend() {
		if (m_bEnabled) {
			m_bEnabled = false;
		} else {
			return;
		}
		Transform trnfAlert = m_trnfRoot.Find("PanelAlert2");
		trnfAlert.gameObject.SetActive(false);

		int nGoodsNo = m_goodsNo;
		CGoodsVO goodsVO = CGameProxy.Instance.GetGoods( nGoodsNo );

		// diamond keeps its value of 0 only on the path that returns early, so the balance check
		// below always uses a bag's price.
		int diamond = 0;
		if (goodsVO.GoodsNo == kWingBag) {
			const int WING_BASIC_SIZE = 5;
			const int WING_BAG_43_PURCHASE = 7;
			int nCurExtCnt = WING_BAG_43_PURCHASE - ((WING_BASIC_SIZE + WING_BAG_43_PURCHASE) - CGameProxy.Instance.MaxWing) + 1;
			if( WING_BAG_43_PURCHASE < nCurExtCnt ) {
				m_nAlertState = 1;
				Alert("これ以上拡張できません。");
				return;
			}
			diamond = (int)goodsVO.Price;
			// The analytics event is sent only when the balance covers the price, and before the
			// shortfall check below. The wing event name includes the extension count, so a count
			// of 7 gives "Expand_W7".
			if(CGameProxy.Instance.Diamond>=diamond) {
				CSDKPlugin.TapjoyCustomEventDetail("Use diamond", "Payment", "Expand", "Expand_W"+nCurExtCnt, diamond.ToString());
			}
		} else if (goodsVO.GoodsNo == kHeroBag) {
			const int HERO_BASIC_SIZE = 10;
			const int HERO_BAG_43_PURCHASE = 15;
			int nCurExtCnt = HERO_BAG_43_PURCHASE - (( HERO_BASIC_SIZE + HERO_BAG_43_PURCHASE ) - CGameProxy.Instance.MaxSlot/4) + 1;
			if( HERO_BAG_43_PURCHASE < nCurExtCnt ) {
				m_nAlertState = 1;
				Alert("これ以上拡張できません。");
				return;
			}
			diamond = (int)goodsVO.Price;
			if(CGameProxy.Instance.Diamond>=diamond) {
				CSDKPlugin.TapjoyCustomEventDetail("Use diamond", "Payment", "Expand", "Expand_H", diamond.ToString());
			}
		} else {
			return;
		}
		if (CGameProxy.Instance.Diamond < diamond) {
			m_nAlertState = 2;
			Alert( "ダイヤが不足しているため\n拡張できません。\n\nダイヤ購入ページに移動しますか？" );
			return;
		}
		m_trnfRoot.Find("PanelDim").gameObject.SetActive(true);
		// CGameProxy.BuyExtend does the purchase; BuyExtendHandler is expected to undim and
		// re-enable afterwards.
		CGameProxy.Instance.BuyExtend(nGoodsNo);
	}

	/// <summary>
	/// Called with the goods number that was extended. It refreshes goods with flag 0x3, and any
	/// goods number other than the two bags gets the EXP message.
	/// </summary>
	public void BuyExtendHandler(int nGdsNo) {
		PlaySound(CSoundController.Sfx.GEM);
		RefreshGoods(0x00000003);
		if (nGdsNo == kWingBag) {
			m_nAlertState = 1;
			Alert( "ウィングスロットを拡張しました。" );
		} else if (nGdsNo == kHeroBag) {
			m_nAlertState = 1;
			Alert( "ヒーロースロットを拡張しました。" );
		} else {
			m_nAlertState = 1;
			Alert( "EXP増加効果が適用されました。" );
		}
		m_trnfRoot.Find("PanelDim").gameObject.SetActive(false);

		m_bEnabled = true;
	}

	
	// Package
	public void BuyPackageItemLargeInfo() {
		// Goods number taken the same way as the other Info methods, from the third colon part of
		// the grandparent's name.
		int nGoodsNo = int.Parse ( UIButton.current.transform.parent.parent.name.Split(':')[2] );
		m_goodsNo = nGoodsNo;

		CGoodsVO goodsVO = CGameProxy.Instance.GetGoods(nGoodsNo);
		
		Transform trnfAlert = m_trnfRoot.Find("PanelAlert5");
		trnfAlert.gameObject.SetActive(true);

		UILabel uiTitleLabel = trnfAlert.Find("Bg/Sprite/Title/Label").GetComponent<UILabel>();
		uiTitleLabel.text = goodsVO.GoodsName;

		Transform trnfItems = trnfAlert.Find( "Bg/Sprite/item" );

		UILabel descLabel = trnfAlert.Find("Bg/Sprite/Label").GetComponent<UILabel>();

		// Only kLvUpPack and kEnchPack fill the five item labels and the description. For any
		// other goods number, the panel keeps whatever text it last showed.
		if( nGoodsNo == kLvUpPack ) {
			// Only the third item's icon changes between the two packs; the other icons come from
			// the panel as laid out.
			trnfItems.Find("ShopItem3/SpriteBg/Sprite").GetComponent<UISprite>().spriteName = "shop_24";

			trnfItems.Find("ShopItem1/SpriteBg/Label").GetComponent<UILabel>().text = "★6ヒーローガチャ券1個";
			trnfItems.Find("ShopItem2/SpriteBg/Label").GetComponent<UILabel>().text = "プレミアムガチャ券5個";
			trnfItems.Find("ShopItem3/SpriteBg/Label").GetComponent<UILabel>().text = "ウィング300個";
			trnfItems.Find("ShopItem4/SpriteBg/Label").GetComponent<UILabel>().text = "獲得EXP30%増加(5日)1個";
			trnfItems.Find("ShopItem5/SpriteBg/Label").GetComponent<UILabel>().text = "100,000ゴールド";

			descLabel.text = "アイテムはポストに送付されます。\n獲得EXP30%増加は即時適用されます。";
		} else if( nGoodsNo == kEnchPack ) {
			trnfItems.Find("ShopItem3/SpriteBg/Sprite").GetComponent<UISprite>().spriteName = "shop_32";

			trnfItems.Find("ShopItem1/SpriteBg/Label").GetComponent<UILabel>().text = "★6ヒーローガチャ券2個";
			trnfItems.Find("ShopItem2/SpriteBg/Label").GetComponent<UILabel>().text = "プレミアムガチャ券10個";
			trnfItems.Find("ShopItem3/SpriteBg/Label").GetComponent<UILabel>().text = "ヒーロースロット拡張(4枠)";
			trnfItems.Find("ShopItem4/SpriteBg/Label").GetComponent<UILabel>().text = "獲得EXP30%増加(5日)1個";
			trnfItems.Find("ShopItem5/SpriteBg/Label").GetComponent<UILabel>().text = "300,000ゴールド";

			descLabel.text = "アイテムはポストに送付されます。\nスロット拡張、EXP増加は即時適用されます\n(最大拡張済みの場合はダイヤ30個支給)";
		}

		UIButton uiButton = trnfAlert.Find("Bg/Sprite/ButtonYes").GetComponent<UIButton>();
		uiButton.transform.Find("price").GetComponent<UILabel>().text = goodsVO.PriceString;
		// Both package dialogs use the same begin flow as diamond gifts, but without a target
		// friend.
		EventDelegate.Set( uiButton.onClick, (EventDelegate.Callback)BeginPackagePurchase );
		
		m_nScene = 99;
	}
	
	public void BuyPackageItemSmallInfo() {
		int nGoodsNo = int.Parse ( UIButton.current.transform.parent.parent.name.Split(':')[2] );
		m_goodsNo = nGoodsNo;
		
		CGoodsVO goodsVO = CGameProxy.Instance.GetGoods(nGoodsNo);
		
		// The small package uses its own four-item PanelAlert6, whose contents and description do
		// not depend on the goods number.
		Transform trnfAlert = m_trnfRoot.Find("PanelAlert6");
		trnfAlert.gameObject.SetActive(true);
		
		UILabel uiTitleLabel = trnfAlert.Find("Bg/Sprite/Title/Label").GetComponent<UILabel>();
		uiTitleLabel.text = goodsVO.GoodsName;
		
		Transform trnfItems = trnfAlert.Find( "Bg/Sprite/item" );
		
		trnfItems.Find("ShopItem1/SpriteBg/Label").GetComponent<UILabel>().text = "★5ヒーローガチャ券1個";
		trnfItems.Find("ShopItem2/SpriteBg/Label").GetComponent<UILabel>().text = "プレミアムガチャ券3個";
		trnfItems.Find("ShopItem3/SpriteBg/Label").GetComponent<UILabel>().text = "クリスタル1,000個";
		trnfItems.Find("ShopItem4/SpriteBg/Label").GetComponent<UILabel>().text = "100,000ゴールド";
		
		UILabel descLabel = trnfAlert.Find("Bg/Sprite/Label").GetComponent<UILabel>();
		descLabel.text = "アイテムはポストに送付されます。";
		
		UIButton uiButton = trnfAlert.Find("Bg/Sprite/ButtonYes").GetComponent<UIButton>();
		uiButton.transform.Find("price").GetComponent<UILabel>().text = goodsVO.PriceString;
		EventDelegate.Set( uiButton.onClick, (EventDelegate.Callback)BeginPackagePurchase );
		
		m_nScene = 99;
	}

	/// <summary>
	/// Closes the dialog, dims the screen, and asks the server to open a package transaction for
	/// m_goodsNo at the displayed price text.
	/// </summary>
	private void BeginPackagePurchase() {
		CloseAlert();
		m_trnfRoot.Find("PanelDim").gameObject.SetActive(true);

		int nGoodsNo = m_goodsNo;
		CGoodsVO goodsVO = CGameProxy.Instance.GetGoods( nGoodsNo );
		
		BeginPackagePurchaseCommand cmd = new BeginPackagePurchaseCommand();
		cmd.Finished += new EventHandler(OnBeginPackagePurchaseCommand_Finished);
		cmd.accountNo = CGameProxy.Instance.AccountNo;
		cmd.goodsNo = goodsVO.GoodsNo;
		cmd.priceText = goodsVO.PriceString;
		cmd.Send();
	}
	
	private void OnBeginPackagePurchaseCommand_Finished(object sender, System.EventArgs e) {
		BeginPackagePurchaseCommand cmd = (BeginPackagePurchaseCommand)sender;
		// A failed begin command stops here, and no store purchase is started.
		if( cmd.isAllOK == false ) return;

		BeginPackagePurchaseResponse response = (BeginPackagePurchaseResponse)cmd.response;
		// Same handoff as the diamond gift: the transaction number and goods number must be in
		// CGameProxy before BuyInAppItem reads them.
		CGameProxy.Instance.TrnNo = response.tranNo;
		CGameProxy.Instance.SelectedGdsNo = cmd.goodsNo;

		CGameProxy.Instance.BuyInAppItem();
	}
}
