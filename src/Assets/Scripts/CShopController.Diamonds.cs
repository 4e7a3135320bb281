/*
 * Shows the shop's diamond-related dialogs and drives their server and payment round-trips. Each
 * info method reads a goods number from the tapped row's name, stores it in m_goodsNo, fills
 * PanelAlert2 or PanelAlert3 and points the Yes button at the next step. A diamond purchase goes
 * BeginDiamondPurchase, then the begin command's handler, which saves the transaction and goods
 * numbers on CGameProxy and calls BuyInAppItem; BuyInAppItemFinishHandler then routes the payment
 * result by goods number to a complete or fail command and clears the shared transaction state.
 * Free gifts run FreeGiftInfo, BeginPurchaseFreeGift, its finish handler and FreeGiftResult, and a
 * friend grid is built for diamond presents.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public partial class CShopController : MonoBehaviour
{
    //[O] ダイヤショップボタンタッチ
    public void BuyDiamondInfo()
    {
        // The goods number is the third ':'-separated field of the tapped button's grandparent
        // name, so a row named "Goods:0003:81" gives 81; a name with fewer than three fields or a
        // non-numeric third field throws here.
        int nGdsNo = int.Parse(UIButton.current.transform.parent.parent.name.Split(':')[2]);
        
        // Kept in a field because BeginDiamondPurchase runs later from the Yes button, takes no
        // argument and reads the goods back from m_goodsNo.
        this.m_goodsNo = nGdsNo;
        
        CGoodsVO gdsVO = CGameProxy.Instance.GetGoods(nGdsNo);
		Transform trnfAlert1 = m_trnfRoot.Find("PanelAlert2");
		trnfAlert1.gameObject.SetActive (true);

        UISprite uisSprt = trnfAlert1.Find("Bg/Sprite/Item").GetComponent<UISprite>();
        // The icon sprite is named after the goods number, so goods 81 shows "shop_81".
        uisSprt.spriteName = "shop_" + gdsVO.GoodsNo;
        
        UILabel uilTitle = trnfAlert1.Find("Bg/Sprite/Title/Label").GetComponent<UILabel>();
        uilTitle.text = gdsVO.GoodsName;
        
		UILabel uilMsg = trnfAlert1.Find("Bg/Sprite/Label").GetComponent<UILabel>();
        uilMsg.text = gdsVO.Description; 

		UIButton btnYes = trnfAlert1.Find("Bg/Sprite/ButtonYes").GetComponent<UIButton>();
		// PanelAlert2's Yes button shows its text in Label1 with a blank sprite and the "price"
		// child hidden; FreeGiftInfo drives the same button with this layout but different text.
		btnYes.transform.Find("Sprite").GetComponent<UISprite> ().spriteName = "blank";
		btnYes.transform.Find ("price").gameObject.SetActive (false);
		btnYes.transform.Find ("Label1").GetComponent<UILabel> ().text = gdsVO.PriceString;
		btnYes.transform.Find ("Label1").gameObject.SetActive (true);

        // Set replaces whatever onClick handlers the shared Yes button had, so a handler left by
        // FreeGiftInfo on the same button does not also fire.
        EventDelegate.Set(btnYes.onClick, BeginDiamondPurchase);
        m_nScene = 99;
    }
    
    //[O] 購入お知らせ画面（イベント）
    public void BuyEventDiamondInfo()
    {
        int nGdsNo = int.Parse(UIButton.current.transform.parent.parent.name.Split(':')[2]);
        
        this.m_goodsNo = nGdsNo;
        
        CGoodsVO gdsVO = CGameProxy.Instance.GetGoods(nGdsNo);

		Transform trnfAlert1 = m_trnfRoot.Find("PanelAlert3");
		trnfAlert1.gameObject.SetActive (true);

        UILabel uilTitle = trnfAlert1.Find("Bg/Sprite/Title/Label").GetComponent<UILabel>();
        uilTitle.text = gdsVO.GoodsName;

        // Both branches show the bought diamonds in Item1 and a floored bonus in Item2; new users
        // get half the count, so Count 15 gives 7.5, shown as "x 7".
        if(m_bIsNewUser)
        {
			trnfAlert1.Find ("Bg/Sprite/Item1/Label").GetComponent<UILabel> ().text = "[FFB90F]購入アイテム[-]";
			trnfAlert1.Find ("Bg/Sprite/Item2/Label").GetComponent<UILabel> ().text = "[FFB90F]新規特典[-]";

			trnfAlert1.Find ("Bg/Sprite/Item1/Sprite").GetComponent<UISprite> ().spriteName = "diamond";
			trnfAlert1.Find ("Bg/Sprite/Item2/Sprite").GetComponent<UISprite> ().spriteName = "diamond";

			trnfAlert1.Find ("Bg/Sprite/Item1/Sprite/Label").GetComponent<UILabel> ().text = "x " + gdsVO.Count;
            trnfAlert1.Find("Bg/Sprite/Item2/Sprite/Label").GetComponent<UILabel>().text = "x " + Math.Floor((float)gdsVO.Count * 0.5f);
        }
        else
        {
            trnfAlert1.Find("Bg/Sprite/Item1/Label").GetComponent<UILabel>().text = "[FFB90F]購入アイテム[-]";
            trnfAlert1.Find("Bg/Sprite/Item2/Label").GetComponent<UILabel>().text = "[FFB90F]初回購入特典[-]";

            trnfAlert1.Find("Bg/Sprite/Item1/Sprite").GetComponent<UISprite>().spriteName = "diamond";
            trnfAlert1.Find("Bg/Sprite/Item2/Sprite").GetComponent<UISprite>().spriteName = "diamond";

            trnfAlert1.Find("Bg/Sprite/Item1/Sprite/Label").GetComponent<UILabel>().text = "x " + gdsVO.Count;
            // Otherwise the bonus uses m_fFirstPurchaseRate, so Count 100 with a rate of 0.3 shows
            // "x 30".
            trnfAlert1.Find("Bg/Sprite/Item2/Sprite/Label").GetComponent<UILabel>().text = "x " + Math.Floor((float)gdsVO.Count * m_fFirstPurchaseRate);
        }

        UILabel uilMsg = trnfAlert1.Find("Bg/Sprite/Label").GetComponent<UILabel>();
        uilMsg.text = "購入したダイヤはすぐに付与され\n特典はポストに送付されます。\n\n購入しますか？";
         
        UIButton btnYes = trnfAlert1.Find ("Bg/Sprite/ButtonYes").GetComponent<UIButton> ();
		// PanelAlert3's Yes button puts the price in the "Price" child and hides "price" and
		// "Sprite"; the two differently cased children are toggled separately.
		btnYes.transform.Find ("Price").gameObject.SetActive (true);
		btnYes.transform.Find ("price").gameObject.SetActive (false);
		btnYes.transform.Find ("Sprite").gameObject.SetActive (false);
		btnYes.transform.Find ("Price").GetComponent<UILabel> ().text = gdsVO.PriceString;

        
        EventDelegate.Set(btnYes.onClick, BeginDiamondPurchase);
        m_nScene = 99;
    }

    //[O] 購入お知らせ画面（30日）
    public void BuyPeriodDiamondInfo()
    {
        int nGdsNo = int.Parse(UIButton.current.transform.parent.parent.name.Split(':')[2]);
        
        this.m_goodsNo = nGdsNo;
        
        CGoodsVO gdsVO = CGameProxy.Instance.GetGoods(nGdsNo);

		Transform trnfAlert1 = m_trnfRoot.Find("PanelAlert3");
        trnfAlert1.gameObject.SetActive(true);

        UILabel uilTitle = trnfAlert1.Find("Bg/Sprite/Title/Label").GetComponent<UILabel>();
        uilTitle.text = gdsVO.GoodsName;

        // The event record is looked up by the goods number stored just above, so that assignment
        // must come first.
        CShopEventVO shopEventVO = this.GetShopEvent(this.m_goodsNo);

        // Both branches compute the same bonus, floor(Count * BonusPer / 100); only the Item2
        // heading depends on EventType "F". Count 120 with BonusPer 25 shows "x 30".
        if(shopEventVO.EventType == "F")
        {
            trnfAlert1.Find ("Bg/Sprite/Item1/Label").GetComponent<UILabel> ().text = "[FFB90F]購入アイテム[-]";
            trnfAlert1.Find ("Bg/Sprite/Item2/Label").GetComponent<UILabel> ().text = "[FFB90F]期間限定購入ボーナス[-]";
            
            trnfAlert1.Find ("Bg/Sprite/Item1/Sprite").GetComponent<UISprite> ().spriteName = "diamond";
            trnfAlert1.Find ("Bg/Sprite/Item2/Sprite").GetComponent<UISprite> ().spriteName = "diamond";
            trnfAlert1.Find ("Bg/Sprite/Item1/Sprite/Label").GetComponent<UILabel> ().text = "x " + gdsVO.Count;
            trnfAlert1.Find("Bg/Sprite/Item2/Sprite/Label").GetComponent<UILabel>().text = "x " + Math.Floor((float)gdsVO.Count * (float)shopEventVO.BonusPer / 100f);
        }
        else
        {
            trnfAlert1.Find("Bg/Sprite/Item1/Label").GetComponent<UILabel>().text = "[FFB90F]購入アイテム[-]";
            trnfAlert1.Find("Bg/Sprite/Item2/Label").GetComponent<UILabel>().text = "[FFB90F]イベント購入ボーナス[-]";
            
            trnfAlert1.Find("Bg/Sprite/Item1/Sprite").GetComponent<UISprite>().spriteName = "diamond";
            trnfAlert1.Find("Bg/Sprite/Item2/Sprite").GetComponent<UISprite>().spriteName = "diamond";
            trnfAlert1.Find("Bg/Sprite/Item1/Sprite/Label").GetComponent<UILabel>().text = "x " + gdsVO.Count;
            trnfAlert1.Find("Bg/Sprite/Item2/Sprite/Label").GetComponent<UILabel>().text = "x " + Math.Floor((float)gdsVO.Count * (float)shopEventVO.BonusPer / 100f);
        }

        UILabel uilMsg = trnfAlert1.Find("Bg/Sprite/Label").GetComponent<UILabel>();
        uilMsg.text = "購入したダイヤはすぐに付与され\n特典はポストに送付されます。\n\n購入しますか？";
         
        UIButton btnYes = trnfAlert1.Find ("Bg/Sprite/ButtonYes").GetComponent<UIButton> ();
		btnYes.transform.Find ("Price").gameObject.SetActive (true);
		btnYes.transform.Find ("price").gameObject.SetActive (false);
		btnYes.transform.Find ("Sprite").gameObject.SetActive (false);
		btnYes.transform.Find ("Price").GetComponent<UILabel> ().text = gdsVO.PriceString;

        
        EventDelegate.Set(btnYes.onClick, BeginDiamondPurchase);
        m_nScene = 99;
    }

	//[O] 無料ギフトお知らせ
	public void FreeGiftInfo()
	{
        int nGdsNo = int.Parse(UIButton.current.transform.parent.parent.name.Split(':')[2]);
        
        this.m_goodsNo = nGdsNo;
        
        CGoodsVO gdsVO = CGameProxy.Instance.GetGoods(nGdsNo);

        Transform trnfAlert1 = m_trnfRoot.Find("PanelAlert2");
        trnfAlert1.gameObject.SetActive(true);
        
        UISprite uisSprt = trnfAlert1.Find("Bg/Sprite/Item").GetComponent<UISprite>();
        uisSprt.spriteName = "shop_" + gdsVO.GoodsNo;
        
        UILabel uilTitle = trnfAlert1.Find("Bg/Sprite/Title/Label").GetComponent<UILabel>();
        uilTitle.text = gdsVO.GoodsName;
        
        UILabel uilMsg = trnfAlert1.Find("Bg/Sprite/Label").GetComponent<UILabel>();

        // Only an exact match with the daily maximum counts as used up; then only the single
        // Button230 is shown and the remaining count reads 0.
        if (CGameProxy.Instance.currentFreeGiftCount == CGameProxy.Instance.maxFreeGiftCount) {
            trnfAlert1.Find("Bg/Sprite/ButtonYes").gameObject.SetActive(false);
            trnfAlert1.Find("Bg/Sprite/ButtonNo").gameObject.SetActive(false);
            trnfAlert1.Find("Bg/Sprite/Button230").gameObject.SetActive(true);
            uilMsg.text = string.Format("[FFB90F]今日の受け取り可能数 {0}/{1}[-]", CGameProxy.Instance.maxFreeGiftCount - CGameProxy.Instance.currentFreeGiftCount, CGameProxy.Instance.maxFreeGiftCount) + "\n今日はこれ以上受け取れません。";
        }
        else if (CGameProxy.Instance.m_bFreeGift){
            trnfAlert1.Find("Bg/Sprite/ButtonYes").gameObject.SetActive(true);
            trnfAlert1.Find("Bg/Sprite/ButtonNo").gameObject.SetActive(true);
            trnfAlert1.Find("Bg/Sprite/Button230").gameObject.SetActive(false);
        	UIButton btnYes = trnfAlert1.Find ("Bg/Sprite/ButtonYes").GetComponent<UIButton> ();
            btnYes.transform.Find("Sprite").GetComponent<UISprite> ().spriteName = "blank";
            btnYes.transform.Find ("price").gameObject.SetActive (false);
            btnYes.transform.Find ("Label1").GetComponent<UILabel> ().text = "受け取る";
            btnYes.transform.Find ("Label1").gameObject.SetActive (true);
           
            EventDelegate.Set(btnYes.onClick, BeginPurchaseFreeGift);
            uilMsg.text = string.Format("[FFB90F]今日の受け取り可能数 {0}/{1}[-]", CGameProxy.Instance.maxFreeGiftCount - CGameProxy.Instance.currentFreeGiftCount, CGameProxy.Instance.maxFreeGiftCount) + "\nランダムゲットをしますか？\n報酬はポストに送付されます。";
        } else {
            // Not at the limit but not yet claimable: the same single-button layout with a "not
            // yet" message.
            trnfAlert1.Find("Bg/Sprite/ButtonYes").gameObject.SetActive(false);
            trnfAlert1.Find("Bg/Sprite/ButtonNo").gameObject.SetActive(false);
            trnfAlert1.Find("Bg/Sprite/Button230").gameObject.SetActive(true);
            uilMsg.text = string.Format("[FFB90F]今日の受け取り可能数 {0}/{1}[-]", CGameProxy.Instance.maxFreeGiftCount - CGameProxy.Instance.currentFreeGiftCount, CGameProxy.Instance.maxFreeGiftCount) + "\nまだ受け取ることができません。";
        }
		  
        m_nScene = 99;
	}
	/// <summary>
	/// Closes the dialog, dims the screen and asks the server to roll a free gift for the account;
	/// the reply is handled in OnBeginPurchaseFreeGift_Finished.
	/// </summary>
	public void BeginPurchaseFreeGift()
	{
		this.CloseAlert ();

        m_trnfRoot.Find("PanelDim").gameObject.SetActive(true);

        PurchaseFreeGiftCommand command = new PurchaseFreeGiftCommand();
        command.Finished += new System.EventHandler(OnBeginPurchaseFreeGift_Finished);
        command.accountNo = CGameProxy.Instance.accountVO.AccountNo;
        command.Send();
	}
	public void OnBeginPurchaseFreeGift_Finished(System.Object sender, System.EventArgs e)
	{
        PurchaseFreeGiftCommand command = (PurchaseFreeGiftCommand)sender;

        // A failed command returns before any free-gift state is changed.
        if (!command.isAllOK)
        {
            return;
        }

        PurchaseFreeGiftResponse res = (PurchaseFreeGiftResponse)command.response;

        // The rolled gift's type, count and character number are kept in fields so FreeGiftResult
        // can show them after this handler.
        CGameProxy.Instance.currentFreeGiftCount = res.currentCount;
		m_nFreeGiftType = res.giftType;
		m_nFreeGiftCount = res.giftCount;
        m_nFreeGiftCharNo = res.charNo;
        // The wait timer restarts: elapsed time is zeroed and the start point is taken from
        // realtimeSinceStartup, truncated to whole seconds.
        CGameProxy.Instance.lastFreeGiftElapsedTime = 0;
        CGameProxy.Instance.timeForLastFreeGiftElapsedTime = (int)Time.realtimeSinceStartup;
        // Clearing this flag makes the next FreeGiftInfo take the "not yet" branch until it is set
        // again.
        CGameProxy.Instance.m_bFreeGift = false;

        // The reminder is scheduled only if the wait ends before midnight and the daily maximum is
        // not yet reached; the two times are compared directly, so they must share a unit.
        if (CGameProxy.Instance.m_nRemainingTimeToMidnight > m_nFreeGiftRemainTime && CGameProxy.Instance.currentFreeGiftCount != CGameProxy.Instance.maxFreeGiftCount)
        {
            CGameProxy.Instance.SendMobbloLocalNotification(4002, "フリフオールスターズ", "ランダムゲット受け取りチャンス！", m_nFreeGiftRemainTime);
        }
        
		// Must run after the fields above are set, since it reads m_nFreeGiftType and
		// m_nFreeGiftCount.
		this.FreeGiftResult ();

        m_trnfRoot.Find("PanelDim").gameObject.SetActive(false);
	}

	/// <summary>
	/// Reuses PanelAlert2 with only Button230 visible to report the rolled gift; icon and message
	/// are chosen by gift type.
	/// </summary>
	public void FreeGiftResult()
	{
        Transform trnfAlert1 = m_trnfRoot.Find("PanelAlert2");
        trnfAlert1.gameObject.SetActive(true);

		trnfAlert1.Find("Bg/Sprite/Button230").gameObject.SetActive(true);
        trnfAlert1.Find("Bg/Sprite/ButtonNo").gameObject.SetActive(false);
        trnfAlert1.Find("Bg/Sprite/ButtonYes").gameObject.SetActive(false);
        trnfAlert1.Find("Bg/Sprite/Sprite/Sprite").gameObject.SetActive(true);

        UILabel uilMsg = trnfAlert1.Find("Bg/Sprite/Label").GetComponent<UILabel>();

		// Types 1 to 6 each set an icon and message, and type 1 shows no count; for any other type
		// the icon and message keep their previous contents. Type 4 with count 500 reads
		// "500ゴールド".
		switch (m_nFreeGiftType) {
            case 1:
                trnfAlert1.Find ("Bg/Sprite/Item").GetComponent<UISprite>().spriteName = "shop_1";
				uilMsg.text = "[FFB90F]ヒーロー[-]獲得\n報酬がポストに送付されました。";
				break;
			case 2:
				trnfAlert1.Find ("Bg/Sprite/Item").GetComponent<UISprite>().spriteName = "shop_25";
				uilMsg.text = string.Format ("[FFB90F]{0}{1} [-]獲得\n報酬がポストに送付されました。", "ウィング", m_nFreeGiftCount);
				break;
			case 3:
				trnfAlert1.Find ("Bg/Sprite/Item").GetComponent<UISprite>().spriteName = "shop_41";
                uilMsg.text = string.Format("[FFB90F]{0}{1} [-]獲得\n報酬がポストに送付されました。", "クリスタル", m_nFreeGiftCount);
				break;
			case 4:
				trnfAlert1.Find ("Bg/Sprite/Item").GetComponent<UISprite>().spriteName = "shop_11";
                uilMsg.text = string.Format("[FFB90F]{0}ゴールド[-]獲得\n報酬がポストに送付されました。", m_nFreeGiftCount);
				break;
			case 5:
				trnfAlert1.Find ("Bg/Sprite/Item").GetComponent<UISprite>().spriteName = "shop_81";
				uilMsg.text = string.Format ("[FFB90F]{0}{1} [-]獲得\n報酬がポストに送付されました。", "ダイヤ", m_nFreeGiftCount);
				break;
			case 6:
				trnfAlert1.Find ("Bg/Sprite/Item").GetComponent<UISprite>().spriteName = "smn";
				uilMsg.text = string.Format ("[FFB90F]{0}{1} [-]獲得\n報酬がポストに送付されました。", "ソーシャルポイント", m_nFreeGiftCount);
				break;
        }

        m_nScene = 99;
	}

    //[O] ダイヤ購入
    public void BuyDiamond()
    {
        // m_bEnabled guards against repeated purchases: the first call clears it and later calls
        // return at once until BuyInAppItemFinishHandler sets it back to true.
        if (this.m_bEnabled == true)
        {
            this.m_bEnabled = false;
        }
        else
        {
            return;
        }

		// Both confirmation panels are hidden, since the purchase may start from either one.
		Transform trnfAlert = m_trnfRoot.Find("PanelAlert2");
		trnfAlert.gameObject.SetActive (false);
        
		trnfAlert = m_trnfRoot.Find("PanelAlert3");
		trnfAlert.gameObject.SetActive (false);

        m_trnfRoot.Find("PanelDim").gameObject.SetActive(true);
		
        CGameProxy.Instance.BuyDiamond(m_goodsNo);
    }
    private void OnUpdBuyDiaTran(string sRslt)
    {
        string[] arrRslt = sRslt.Split('\u0001');
        int nIdx = 0;
        // Each read post-increments nIdx, so the fields must be read in exactly this order.
        if(arrRslt[nIdx++] == "0")
        {
            string sRegDiaTranStat    = arrRslt[nIdx++];     // 登録成否フラグ
            int nAddUsrDiamondCnt     = int.Parse(arrRslt[nIdx++]);     // 購入ダイヤ数
            int nBonusUsrDiamondCnt   = int.Parse(arrRslt[nIdx++]);     // 購入ボーナスダイヤ数
            // Only flag "1" counts as registered; then the alert shows, a reminder 4001 is
            // scheduled m_nEventRemainTime * 30 ahead and event info is requested again.
            if(sRegDiaTranStat == "1")
            {
                this.m_nAlertState = 1;
                Alert("ダイヤパッケージを購入しました。\n[FFB90F]ダイヤ50個[-]が\nポストに送付されました。");
                CGameProxy.Instance.SendMobbloLocalNotification(4001, "フリフオールスターズ", "ダイヤパッケージの期限終了", this.m_nEventRemainTime * 30);
                CGameProxy.Instance.GetEventsInfo();
            }
            else
            {
                this.m_nAlertState = 1;
                Alert("決済に失敗しました。");
            }
        }
        else
        {
            this.m_nAlertState = 1;
            Alert("決済に失敗しました。");
        }
        
        // The dim is removed on every path through this handler.
        m_trnfRoot.Find("PanelDim").gameObject.SetActive(false);
    }
    /// <summary>
    /// Takes the payment result and message and routes them by the goods number saved when the
    /// purchase began. Goods 60 goes to UpdUseDiaTran whatever the result; the other groups treat
    /// nResult 1 as success and anything else as failure.
    /// </summary>
    public void BuyInAppItemFinishHandler(int nResult, string sMessage)
    {
        PlaySound(3);
        
        // Groups: 81-85 diamonds, 1001-1005 diamond gifts, 1101 gold lottery, 11101-11103
        // packages; 11001 and unlisted numbers do nothing.
        switch (CGameProxy.Instance.SelectedGdsNo)
        {
            case 60:
                CHttpDelegate.Instance.UpdUseDiaTran(
                    new CHttpDelegate.HttpSucessDelegate(this.OnUpdBuyDiaTran), new CHttpDelegate.HttpErrorDelegate(CGameProxy.Instance.OnError),
                    CGameProxy.Instance.accountVO.AccountNo, CGameProxy.Instance.TrnNo, nResult.ToString(), sMessage, CGameProxy.Instance.ReceivedLogNo.ToString());
                break;
            case 81:
            case 82:
            case 83:
            case 84:
            case 85:
                if (nResult == 1)
                {
                    CompleteDiamondPurchase(CGameProxy.Instance.TrnNo, CGameProxy.Instance.ReceivedLogNo.ToString(), nResult.ToString(), sMessage);
                }
                else
                {
                    FailDiamondPurchase(CGameProxy.Instance.TrnNo, nResult.ToString(), sMessage);
                }
                break;

            case 1001:
            case 1002:
            case 1003:
            case 1004:
            case 1005:

                if (nResult == 1)
                {
                    CompleteDiamondGiftPurchase(CGameProxy.Instance.TrnNo, CGameProxy.Instance.ReceivedLogNo.ToString(), nResult.ToString(), sMessage);

                }
                else
                {
                    FailDiamondGiftPurchase(CGameProxy.Instance.TrnNo, nResult.ToString(), sMessage);

                }

                break;
            case 1101:	
				if (nResult == 1)
				{
					CompleteGoldLotteryPurchase (CGameProxy.Instance.TrnNo, CGameProxy.Instance.ReceivedLogNo.ToString (), nResult.ToString (), sMessage);
					
				}
				else
				{
					FailGoldLotteryPurchase (CGameProxy.Instance.TrnNo, nResult.ToString (), sMessage);
					
				}
				
				break;
            case 11001:
				break;
			case 11101:
            case 11102:
            case 11103:
                if (nResult == 1)
                {
                    CompletePackagePurchase(CGameProxy.Instance.TrnNo, CGameProxy.Instance.ReceivedLogNo.ToString(), nResult.ToString(), sMessage);
                    
                }
                else
                {
                    FailPackagePurchase(CGameProxy.Instance.TrnNo, nResult.ToString(), sMessage);
                    
                }
                
                break;

            default:
                break;
        }

        // These are cleared only after dispatch; each branch has already received TrnNo and
        // ReceivedLogNo as arguments, with the log number converted to a string before the call,
        // so the reset does not reach them.
        CGameProxy.Instance.TrnNo = -1L;
        CGameProxy.Instance.ReceivedLogNo = -1L;

		// Runs on every branch, including the empty ones, so BuyDiamond can be used again.
		this.m_bEnabled = true;
    }
    
    //[O] ダイヤ購入開始
    private void BeginDiamondPurchase()
    {
		this.CloseAlert ();

        m_trnfRoot.Find("PanelDim").gameObject.SetActive(true);
		
        int nGdsNo = this.m_goodsNo;
        CGoodsVO gdsVO = CGameProxy.Instance.GetGoods(nGdsNo);
        
        BeginDiamondPurchaseCommand command = new BeginDiamondPurchaseCommand();
        command.Finished += new System.EventHandler(this.OnBeginDiamondPurchaseCommand_Finished);
         
        command.accountNo = CGameProxy.Instance.AccountNo;
        command.goodsNo = gdsVO.GoodsNo;
        command.priceText = gdsVO.PriceString;
        command.Send();
    }

    //[O] ダイヤ購入開始リクエスト結果
    private void OnBeginDiamondPurchaseCommand_Finished(System.Object sender, System.EventArgs e)
    {
        BeginDiamondPurchaseCommand command = (BeginDiamondPurchaseCommand)sender;
        // On failure nothing is stored and the store purchase never starts.
        if (!command.isAllOK)
        {
            return;
        }

        BeginDiamondPurchaseResponse res = (BeginDiamondPurchaseResponse)command.response;
        // The transaction number and goods number must be on the proxy before BuyInAppItem,
        // because BuyInAppItemFinishHandler reads both to route and report the payment.
        CGameProxy.Instance.TrnNo = res.tranNo;
        CGameProxy.Instance.SelectedGdsNo = command.goodsNo;
        
        CGameProxy.Instance.BuyInAppItem();
    }

    //[O] ダイヤ購入確定
    private void CompleteDiamondPurchase(long lnTranNo, string sPaymentPurchaseNo, string sPaymentResult, string sPaymentMessage)
    {
        // Reports a successful payment to the server with the transaction number, store purchase
        // number, result code and message; the alert is shown in
        // OnCompleteDiamondPurchaseCommand_Finished.
        CompleteDiamondPurchaseCommand command = new CompleteDiamondPurchaseCommand();
        command.Finished += new System.EventHandler(this.OnCompleteDiamondPurchaseCommand_Finished);

        command.accountNo = CGameProxy.Instance.AccountNo;
        command.tranNo = lnTranNo;
        command.paymentPurchaseNo = sPaymentPurchaseNo;
        command.paymentResult = sPaymentResult;
        command.paymentMessage = sPaymentMessage;
        command.Send();
    }

    //[O] ダイヤ購入確定リクエスト結果
    private void OnCompleteDiamondPurchaseCommand_Finished(System.Object sender, System.EventArgs e)
    {
        CompleteDiamondPurchaseCommand command = (CompleteDiamondPurchaseCommand)sender;
        if (!command.isAllOK)
        {
            return;
        }
        
        CompleteDiamondPurchaseResponse res = (CompleteDiamondPurchaseResponse)command.response;
        int nPurchaseDia = res.purchaseDia;
        int nBonusType = res.bonusType;
        int nBonusDia = res.bonusDia;

        // The dim is cleared only when the completion reply succeeds.
        m_trnfRoot.Find("PanelDim").gameObject.SetActive(false); 

        this.m_nAlertState = 1;
        // Bonus types 0-2 record the goods as purchased and types 3 and 4 record an event
        // purchase; types 1-4 also report the bonus diamonds sent to the post. Any other type
        // shows no alert and records nothing.
        if (nBonusType == 0)
        {
            Alert(string.Format("ダイヤ{0}個を購入しました。", nPurchaseDia));

            CGameProxy.Instance.accountVO.AddPurchasedGoodsNo(m_goodsNo);
        }
        else if (nBonusType == 1)
        {
            Alert(string.Format("ダイヤ{0}個を購入しました。\n新規特典ボーナスダイヤ{1}個が\nポストに送付されました。", nPurchaseDia, nBonusDia));

            CGameProxy.Instance.accountVO.AddPurchasedGoodsNo(m_goodsNo);
        }
        else if (nBonusType == 2)
        {
            Alert(string.Format("ダイヤ{0}個を購入しました。\n初回購入ボーナスダイヤ{1}個が\nポストに送付されました。", nPurchaseDia, nBonusDia));

            CGameProxy.Instance.accountVO.AddPurchasedGoodsNo(m_goodsNo);
        }
        else if (nBonusType == 3)
        {
            Alert(string.Format("ダイヤ{0}個を購入しました。\n\nイベント購入ボーナスダイヤ{1}個を\nポストに送付しました。", nPurchaseDia, nBonusDia));
			CGameProxy.Instance.accountVO.AddPurchasedEventNo(m_goodsNo);
        }
        else if (nBonusType == 4)
        {
            Alert(string.Format("ダイヤ{0}個を購入しました。\n\nイベント購入ボーナスダイヤ{1}個を\nポストに送付しました。", nPurchaseDia, nBonusDia));
            CGameProxy.Instance.accountVO.AddPurchasedEventNo(m_goodsNo);
        }

        RefreshGoods(6);

		// Only the purchased diamonds are added to the local balance; bonusDia is only shown in
		// the message.
		CGameProxy.Instance.accountVO.Diamond += nPurchaseDia;
        UpdateResource();
    }

    //[O] ダイヤ購入失敗
    private void FailDiamondPurchase(long lnTranNo, string sPaymentResult, string sPaymentMessage)
    {
        // Reports the failed payment with its transaction number, result code and message; the
        // failure alert waits for the server reply.
        FailDiamondPurchaseCommand command = new FailDiamondPurchaseCommand();
        command.Finished += new System.EventHandler(this.OnFailDiamondPurchaseCommand_Finished);
        command.accountNo = CGameProxy.Instance.AccountNo;
        command.tranNo = lnTranNo;
        command.paymentResult = sPaymentResult;
        command.paymentMessage = sPaymentMessage;
        command.Send();
    }

    //[O] ダイヤ購入失敗リクエスト結果
    private void OnFailDiamondPurchaseCommand_Finished(System.Object sender, System.EventArgs e)
    {
        FailDiamondPurchaseCommand command = (FailDiamondPurchaseCommand)sender;
        if (!command.isAllOK)
        {
            return;
        }

        // The dim is cleared and the failure alert shown only after the server accepts the report.
        m_trnfRoot.Find("PanelDim").gameObject.SetActive(false);
        this.m_nAlertState = 1;
        Alert("決済に失敗しました。");
    }

    //[O] プレゼントされるアイテムの確認
    private void PresentDiamondCaution()
    {
        // Reads the goods number from the tapped row the same way as the buy dialogs, then shows a
        // confirmation under alert state 9.
        int nGdsNo = int.Parse(UIButton.current.transform.parent.parent.name.Split(':')[2]);

        this.m_goodsNo = nGdsNo;

        this.m_nAlertState = 9;
        Alert("このアイテムはフレンドにダイヤを\nプレゼントするアイテムです。\n\nフレンドにプレゼントするために\nこのアイテムを購入しますか？");
    }

    //[O] フレンドリスト画面表示
    public void PresentDiamondList()
    {
        // Switches from the shop view to the present list panels and asks for the friend list; the
        // grid rows are built separately in GetFriendsListFinishHandler.
        CloseAlert();
        GetGameFriendsList();

        m_trnfRoot.Find("PanelView").gameObject.SetActive(false);

        Transform trnfScreen = m_trnfRoot.Find("PanelPresentListView");
        trnfScreen.gameObject.SetActive(true);
        
        Transform trnfFriendList = m_trnfRoot.Find("PanelPresentList");
        trnfFriendList.gameObject.SetActive(true);

        UILabel uilTitle = m_trnfRoot.Find("PanelWindow/Title").GetComponent<UILabel>();
        uilTitle.text = "プレゼント";
    }

    //[O] フレンドリストコマンドリクエスト
    private void GetGameFriendsList()
    {
        CGameProxy.Instance.GetGameFriendList();

    }

    //[O] フレンドリストデータ取得
    private void GetFriendsListFinishHandler(List<CFriendVO> list, List<string> spList)
    {
        // m_friendList ends up pointing to the same list object as the argument, so the sort below
        // reorders m_friendList as well.
        m_friendList = new List<CFriendVO>();
        m_friendList = list;
        
        // With no friends, the "no list" sprite is shown and alert state 7 offers the friend page;
        // this returns before the grid is touched, so earlier rows stay in place.
        if(list.Count == 0)
        {
            m_trnfRoot.Find("PanelPresentListView/Background/Sprite").gameObject.SetActive(true);
            m_trnfRoot.Find("PanelPresentListView/Background/Sprite/Label").GetComponent<UILabel>().text = "リストがありません。";

            this.m_nAlertState = 7;
            Alert("リストに登録されている\nフレンドはいません。\n\nフレンドページに移動しますか？");
            return;
        }

        m_trnfRoot.Find("PanelPresentListView/Background/Sprite").gameObject.SetActive(false);

        Transform trnfGrid = m_trnfRoot.Find("PanelPresentList/Grid");
        UIGrid uiGrid = trnfGrid.GetComponent<UIGrid>();
        int nCount = trnfGrid.childCount;

        // Sorted before filling so that row i always shows list[i].
        list.Sort(CFriendVO.compareLastLogIn);

        for(int i = 0; i < list.Count; i++)
        {
            Transform trnfItem;

            // Existing rows are reused; only missing rows are created from m_trnfFrndItemPrf, with
            // scale reset to 1. The label and click handler are added once at creation, so reused
            // rows are not given the handler twice.
            if (i < nCount)
            {
                trnfItem = trnfGrid.GetChild(i);
            }
            else
            {
                trnfItem = Instantiate(m_trnfFrndItemPrf, new Vector3(0, 0, 0), Quaternion.identity) as Transform;
                uiGrid.AddChild(trnfItem);
                trnfItem.localScale = new Vector3(1, 1, 1);

                trnfItem.Find("ButtonPst/Label").GetComponent<UILabel>().text = "プレゼント";
                
                EventDelegate.Add(trnfItem.Find("ButtonPst").GetComponent<UIButton>().onClick,this.PresentDiamondInfo);
            }
            // Rows are renamed by index every time, so index 5 gives "FriendItem:0005" and 12
            // gives "FriendItem:0012".
            trnfItem.name = "FriendItem:" + i.ToString("000#");
            DisplayGameFriendInfo(trnfItem, list[i]);
        }

        // Extra rows are destroyed from the end; with 5 rows and 3 friends, children 4 and 3 go.
        // DestroyImmediate removes them before Reposition lays out the grid.
        if (nCount > list.Count)
        {
            for (int i = 0; i < (nCount - list.Count); i++)
            {
                Transform trnfItem = trnfGrid.GetChild(nCount - (i + 1));

                UnityEngine.Object.DestroyImmediate(trnfItem.gameObject);
            }
        }
        uiGrid.Reposition();
    }

    //[O] フレンドリストのアイテム表示
    private void DisplayGameFriendInfo(Transform trnfItem, CFriendVO frndVO)
    {
        // The name line reads "Lv" plus the level, then the nickname, so level 12 gives "Lv12 "
        // followed by the name.
        trnfItem.Find("Nicknm").GetComponent<UILabel>().text = string.Format("Lv{0} ", frndVO.Level) + frndVO.Nickname;
        trnfItem.Find("Label").GetComponent<UILabel>().text = string.Format("最終ログイン{0}前", frndVO.LastUpdateDate);

        string sImage = frndVO.ProfileImage;
        // An empty image string or the literal text "null" shows the placeholder Img; any other
        // value hides it and loads the texture through the LoadImage coroutine.
        if (sImage == string.Empty || sImage == "null")
        {
            trnfItem.Find("Img").gameObject.SetActive(true);
            trnfItem.Find("Texture").gameObject.SetActive(false);
        }
        else
        {
            trnfItem.Find("Img").gameObject.SetActive(false);
            trnfItem.Find("Texture").gameObject.SetActive(true);
            StartCoroutine(LoadImage(trnfItem.Find("Texture").GetComponent<UITexture>(),sImage));
        }
        // The heart frame sprite is named after the friend's point value, so Point 3 shows
        // "ico_heart_3".
        trnfItem.Find("Frame/Sprite").GetComponent<UISprite>().spriteName = "ico_heart_" + frndVO.Point;
    }
}
