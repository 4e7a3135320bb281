/*
 * Reports the outcome of a package payment to the server and then updates account data, the
 * use-goods list, the resource labels and a result alert. It also runs a three-message shop
 * tutorial and handles moving to other scenes or shop tabs. Each payment result is sent as a
 * command, and all UI work happens in that command's Finished handler. Each handler returns
 * without doing anything when the command's isAllOK is false. The tutorial keeps its position in
 * m_nTutoStep: OpenGuide resets it, ProcessTutorial advances it, and GoNextStep hides the panel
 * and calls ProcessTutorial again.
 */
using UnityEngine;
using System;
using System.Net;
using System.Collections;
using System.Collections.Generic;
using LitJson;

//#####################################
// ショップ
//#####################################
public partial class CShopController : MonoBehaviour
{
	// 決済-成功
	private void CompletePackagePurchase(Int64 lnTranNo, string sPaymentPurchaseNo, string sPaymentResult, string sPaymentMessage)
	{
		// The Finished handler is hooked up before Send. The request carries the account number,
		// the transaction number, and the payment side's purchase number, result and message.
		CompletePackagePurchaseCommand o = new CompletePackagePurchaseCommand();
		o.Finished += OnCompletePackagePurchaseCommand_Finished;
		o.accountNo           = CGameProxy.Instance.AccountNo;
		o.tranNo              = lnTranNo;
		o.paymentPurchaseNo   = sPaymentPurchaseNo;
		o.paymentResult       = sPaymentResult;
		o.paymentMessage      = sPaymentMessage;
		o.Send();
	}
	private void OnCompletePackagePurchaseCommand_Finished (object sender, EventArgs e)
	{
		CompletePackagePurchaseCommand o = (CompletePackagePurchaseCommand)sender;
		if (!o.isAllOK)
				return;
		
		#region [パッケージ購入完了、補償返却]
		CompletePackagePurchaseResponse res = (CompletePackagePurchaseResponse)o.response;
		bool bHeroSlotItemReplaced = res.heroSlotItemReplaced;

		string sAcntData   = res.acntData;
		string sUseGoodsList= res.useGoodsListData;
		
		string[] asAcnt = sAcntData.Split('\u0002');
		CGameProxy.Instance.UpdateAccountVO(asAcnt);
		
		if (m_goodsNo == kLvUpPack || m_goodsNo == kEnchPack)
		{
			CGameProxy.Instance.IncExpr = 1.3f;
			CGameProxy.Instance.UseGoodsList.Clear();
			string[] asUG = sUseGoodsList.Split('\u0001');
			
			for (int i = 0; i < asUG.Length; i++)
			{
				string[] asUgData = asUG[i].Split('\u0002');
				CGameProxy.Instance.UseGoodsList.Add(CGameProxy.Instance.MakeUseGoodsVO(asUgData));
			}
		}
		
		// Runs after UpdateAccountVO so the wing, gold and diamond labels read the updated account
		// values.
		UpdateResource();
		
		m_trnfRoot.Find ("PanelDim").gameObject.SetActive(false);
		
		// The alert state is set before Alert is called.
		m_nAlertState	= 1;
		// The message depends on both m_goodsNo and heroSlotItemReplaced. When the slot item was
		// replaced, only the enhancement package shows an alert, one that mentions 30 diamonds
		// sent to the post box. Any other package then shows no alert at all.
		if (!bHeroSlotItemReplaced)
		{
			if (m_goodsNo == kJuniorPack)
			{
				Alert("初心者パッケージアイテムが\nポストに送付されました。");
			}
			else if (m_goodsNo == kLvUpPack)
			{
				Alert("レベルアップパッケージアイテムが\nポストに送付されました。\n\nEXP増加効果が適用されました。");
			}
			else if (m_goodsNo == kEnchPack)
			{
				Alert("強化パッケージアイテムが\nポストに送付されました。\n\nヒーロースロットが拡張されました。\nEXP増加効果が適用されました。");
			}
		}
		else
		{
			if (m_goodsNo == kEnchPack)
			{
				Alert("強化パッケージアイテムが\nポストに送付されました。\n\nスロット最大拡張済みのため\nダイヤ30個がポストに\n送付されました。\nEXP増加効果が適用されました。");
			}
		}
		#endregion
	}
	
	private void FailPackagePurchase(Int64 lnTranNo, string sPaymentResult, string sPaymentMessage)
	{
		// Same flow as the success path, except there is no payment-side purchase number.
		FailPackagePurchaseCommand o = new FailPackagePurchaseCommand();
		o.Finished += OnFailPackagePurchaseCommand_Finished;
		o.accountNo           = CGameProxy.Instance.AccountNo;
		o.tranNo              = lnTranNo;
		o.paymentResult       = sPaymentResult;
		o.paymentMessage      = sPaymentMessage;
		o.Send();
	}
	private void OnFailPackagePurchaseCommand_Finished (object sender, EventArgs e)
	{
		FailPackagePurchaseCommand o = (FailPackagePurchaseCommand)sender;
		// If the command itself did not succeed, no failure alert is shown and the dim panel stays
		// as it is.
		if (!o.isAllOK)
				return;
		
		m_trnfRoot.Find ("PanelDim").gameObject.SetActive(false);
		m_nAlertState	= 1;
		Alert("決済に失敗しました。");	
	}
	
	// リスト入替
	public void ResetTweener()
	{
		// Works on UITweener.current, the tweener whose callback is running. It hides that
		// tweener's object and rewinds it to the start so it can play again.
		UITweener.current.gameObject.SetActive (false);
		UITweener.current.ResetToBeginning();
		UITweener.current.enabled = true;
	}
	
	private void OpenGuide()
	{
		// Set to 0 because ProcessTutorial increments before its switch, so step 1 is the first
		// one shown.
		m_nTutoStep = 0;
		ProcessTutorial();
	}
	
	private void	UpdGuideFinishHandler()
	{
	}
	
	private void  ProcessTutorial()
	{
		// Steps 1 to 3 each show one message with a sprite. Step 4 calls UpdGuide(1) and shows
		// nothing. Any step after 4 does nothing.
		m_nTutoStep++;
		switch (m_nTutoStep)
		{
		case 1:
			DisplayMessage("[6A3409]ショップでは、ダイヤで[E50000]プレミアムガチャ[-]やソーシャルポイント(SP)でノーマルガチャができるよ。", "dyuto_shop_pop1");
			break;
		case 2:
			DisplayMessage("[6A3409]また、[E50000]ウィングスロット[-]や[E50000]ヒーロースロット拡張[-]、[E50000]EXP増加ポーション[-]など、便利アイテムも盛りだくさん。", "dyuto_shop_pop2");
			break;
		case 3:
			DisplayMessage("[6A3409]そして、[E50000]ウィング[-]や[E50000]ゴールド[-]、[E50000]クリスタル[-]、[E50000]ダイヤ[-]もあるからぜひ使ってみてね。", "dyuto_shop_pop3");
			break;
		case 4:
			CGameProxy.Instance.UpdGuide(1);
			break;
		}
	}
	
	private IEnumerator StartDisplayMessage(float fSec, string sMsg)
	{
		yield return new WaitForSeconds(fSec);
		DisplayMessage(sMsg);
	}
	
	private IEnumerator StartShowButton()
	{
		// Keeps the continue button hidden for 2 seconds after each message is shown.
		yield return new WaitForSeconds(2.0f);
		m_trnfRoot.Find ("PanelTutoGirl/Text/Button").gameObject.SetActive(true);
	}
	
	private IEnumerator LoadImage(UITexture uiTexure, string sUrl)
	{
		// The cache file name is the last '/' segment of the URL, so a URL ending in /img/a.png is
		// stored as a.png under temporaryCachePath. The cached copy is read first. If that read
		// reports an error, the file is downloaded to the same path and read again.
		string[] sArrImg = sUrl.Split('/');
		WWW bmp = new WWW("file://" + Application.temporaryCachePath + "/" + sArrImg[sArrImg.Length - 1]);
		yield return bmp;
		if (bmp.error != null) 
		{
			WebClient client = new WebClient();
			client.DownloadFile(sUrl, Application.temporaryCachePath + "/" + sArrImg[sArrImg.Length - 1]);
			bmp = new WWW("file://" + Application.temporaryCachePath + "/" + sArrImg[sArrImg.Length - 1]);
			yield return bmp;
		}
		uiTexure.mainTexture	= bmp.texture;
		
	}
		
	public void DisplayMessage(string sStr)
	{
		Transform trnfTuto = m_trnfRoot.Find ("PanelTutoGirl");
		trnfTuto.Find ("Text/Label").GetComponent<UILabel>().text = sStr;
		// The button is hidden again for every new message. Each call starts another
		// StartShowButton coroutine, which reveals the button after 2 seconds.
		trnfTuto.Find ("Text/Button").gameObject.SetActive(false);
		trnfTuto.gameObject.SetActive(true);
		StartCoroutine("StartShowButton");
	}
	
	public void DisplayMessage(string sStr, string sSprtNm)
	{
		Transform trnfTuto = m_trnfRoot.Find ("PanelTutoGirl");
		
		// Sets and shows the sprite, then uses the one-argument overload to fill the text and
		// schedule the button.
		Transform trnfImg = trnfTuto.Find("Img");
		trnfImg.GetComponent<UISprite>().spriteName = sSprtNm;
		trnfImg.gameObject.SetActive(true);
		
		DisplayMessage(sStr);
	}
	
	public void GoNextStep()
	{
		Transform trnfTuto = m_trnfRoot.Find ("PanelTutoGirl");
		trnfTuto.gameObject.SetActive(false);
		// The label is cleared after the panel is hidden, and then the next step runs.
		trnfTuto.Find ("Text/Label").GetComponent<UILabel>().text = string.Empty;
		
		ProcessTutorial();
	}
	
	public void UpdateResource()
	{
		// Wing shows current/max, for example 3/10. Gold and diamond use ###,##0, so 1234567 shows
		// as 1,234,567 and 0 shows as 0.
		m_trnfTopUI.Find ("Wing/Label").GetComponent<UILabel>().text = CGameProxy.Instance.CurrentWing + "/" + CGameProxy.Instance.MaxWing;
		m_trnfTopUI.Find ("Wing/Label2").GetComponent<UILabel>().text = CGameProxy.Instance.WingSec;

		m_trnfTopUI.Find ("Gold/Label").GetComponent<UILabel>().text = CGameProxy.Instance.CurrentGold.ToString("###,##0");
		m_trnfTopUI.Find ("Diamond/Label").GetComponent<UILabel>().text = CGameProxy.Instance.CurrentDiamond.ToString("###,##0");
	}
	
	public void UpdateMessageHandler(string sCnts)
	{
		Transform trnfPnlMsg = m_trnfRoot.Find ("PanelMessage");
		UILabel uiLbl = trnfPnlMsg.Find ("Message/Label").GetComponent<UILabel>();
		
		uiLbl.text = sCnts;
		trnfPnlMsg.Find ("Message").gameObject.SetActive(true);
	}
	
	private void UpdatePostBoxHandler(bool bNew)
	{
		m_trnfRoot.Find ("PanelWindow/TopUI/Postbox/New").gameObject.SetActive(bNew);
	}
	
	public void GoHome()
	{
		// Before the async load, the scene state is set to 99 and the back flag is raised.
		// ShopIndex is reset to 1 when going home.
		m_nScene = 99;
		m_bIsBack = true;
		CGameProxy.Instance.ShopIndex = 1;
		CGameProxy.Instance.ExeLoadLevelAsync("main");
	}
	
	
	public void GoFriend()
	{
		m_nScene = 99;
		m_bIsBack = true;
		// Records "shop" as the previous scene before loading the friend scene.
		CGameProxy.Instance.PreviousSceneName = "shop";
		CGameProxy.Instance.ExeLoadLevelAsync("friend");

	}
	
	public void GoPost()
	{
		m_nScene = 99;
		m_bIsBack = true;
		CGameProxy.Instance.PreviousSceneName = "shop";
		CGameProxy.Instance.ExeLoadLevelAsync("post");
	}
	
	private void GoFromFriendList()
	{
		// Detects the present-list mode by the window title text. Only in that mode does it show
		// PanelView, hide both present panels and set the title back to the shop title.
		if (m_trnfRoot.Find("PanelWindow/Title").GetComponent<UILabel>().text == "プレゼント")
		{
			m_trnfRoot.Find("PanelView").gameObject.SetActive(true);
			
			Transform trnfPnlPrsntLstVw = m_trnfRoot.Find("PanelPresentListView");
			trnfPnlPrsntLstVw.gameObject.SetActive(false);
			
			Transform trnfPnlPrsntLst = m_trnfRoot.Find("PanelPresentList");
			trnfPnlPrsntLst.gameObject.SetActive(false);
			
			UILabel uiLbl = m_trnfRoot.Find("PanelWindow/Title").GetComponent<UILabel>();
			uiLbl.text = "ショップ";	
			
		}
		
	}
	
	public void GoShopWing()
	{
		// Each GoShop method closes any alert, sets ShopIndex (4 here) and calls DisplayShop. The
		// wing, gold and diamond variants also leave the present list first.
		CloseAlert();
			
		
		CGameProxy.Instance.ShopIndex = 4;
		GoFromFriendList();
		DisplayShop();
	}
	
	public void GoShopGold()
	{
		CloseAlert();
			
		
		CGameProxy.Instance.ShopIndex = 5;
		GoFromFriendList();
			
		DisplayShop();
	}
	
	
	public void GoShopDiamond()
	{
		CloseAlert();
		
		CGameProxy.Instance.ShopIndex = 9;
		GoFromFriendList();
		DisplayShop();
	}
	
	
	public void GoShopDiamondFromHeroLot()
	{
		CloseAlert();
		// Closes the card selection instead of leaving the present list.
		CloseSelectCard();

		CGameProxy.Instance.ShopIndex = 9;
		DisplayShop();
	}

	
	public void GoShopExtend()
	{
		CloseAlert();

		CGameProxy.Instance.ShopIndex = 3;
		DisplayShop();
	}
	
	private bool FindShopEvent(int nGoodsNo)
	{
		// Linear search by goods number that stops at the first match, so with duplicate entries
		// only the first one counts.
		for (int i = 0; i < CGameProxy.Instance.ShopEventList.Count; i++)
		{
			if (CGameProxy.Instance.ShopEventList[i].GoodsNo == nGoodsNo)	
				return true;
		}
		return false;
	}
	
	private CShopEventVO GetShopEvent(int nGoodsNo)
	{
		// Same search as FindShopEvent, but returns the matching event, or null when none matches.
		for (int i = 0; i < CGameProxy.Instance.ShopEventList.Count; i++)
		{
			if (CGameProxy.Instance.ShopEventList[i].GoodsNo == nGoodsNo)	
				return CGameProxy.Instance.ShopEventList[i];
		}
		return null;
	}
}
