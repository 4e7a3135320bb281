/*
 * Builds the shop window's goods grid and the card-flip, sound and countdown helpers it uses, all
 * on one MonoBehaviour that shares the grid, root transform and prefab fields with the other parts
 * of CShopController. SelectTabHandler reads UIToggle.current, so it runs as a toggle callback: it
 * stores the tab number in CGameProxy.Instance.ShopIndex, clears the grid and fills it with goods
 * from CGameProxy.Instance.GoodsList filtered by shopCategory. DisplayShop first copies store
 * prices into those goods through GetInAppPurchaseData and only then selects the saved tab, so the
 * cards built afterwards show the store's prices. DisplayShopList is a simpler rebuild of one
 * category, reached through RefreshGoods and GetEventsInfoFinishHandler.
 */
using UnityEngine;
using System;
using System.Text;
using System.Linq;

using GalbeNia;
using LitJson;

public partial class CShopController : MonoBehaviour {
	/// <summary>
	/// Puts the card-selection panel back to its resting state: the goods grid shows again, the
	/// Set1–Set3 buttons and the dim layer hide, and all seven card slots flip back.
	/// </summary>
	public void CloseSelectCard2() {
		m_trnfGrid.gameObject.SetActive (true);
		m_trnfCardButtonList.Find ("Set1").gameObject.SetActive (false);
		m_trnfCardButtonList.Find ("Set2").gameObject.SetActive (false);
		m_trnfCardButtonList.Find ("Set3").gameObject.SetActive (false);
		m_trnfRoot.Find ("PanelSelectCard/Dim").gameObject.SetActive (false);

		// Slot buttons are turned off so the cards can't be tapped again while they flip back.
		for(int i=0; i<7; i++) {
			m_btnCardSlot[i].enabled = false;
		}	

		// Index 3 is the fourth slot ("CardSlot:4" / "CardOpen:4"), so its position tweens stay as
		// they are while the other six are stopped; slot names are 1-based, hence i+1.
		for(int i=0; i<7; i++) {
			if (i != 3) {
				m_trnfCardSlot.Find ("CardSlot:"+(i+1)).GetComponent<TweenPosition> ().enabled = false;
				m_trnfCardSlotOpen.Find ("CardOpen:"+(i+1)).GetComponent<TweenPosition> ().enabled = false;
			}
		}	
		//カードをひっくり返す

		for(int i=0; i<7; i++) {
			// Each rotation tween becomes a single fast 0.1 s play with no delay before it is
			// reversed, so the flip back is quick rather than looping.
			m_trnfCardSlot.Find ("CardSlot:"+(i+1)).GetComponent<TweenRotation> ().style = UITweener.Style.Once;		
			m_trnfCardSlot.Find ("CardSlot:"+(i+1)).GetComponent<TweenRotation> ().duration = 0.1f;
			m_trnfCardSlot.Find ("CardSlot:"+(i+1)).GetComponent<TweenRotation> ().delay = 0.0f;
			
			m_trnfCardSlotOpen.Find ("CardOpen:"+(i+1)).GetComponent<TweenRotation> ().style = UITweener.Style.Once;		
			m_trnfCardSlotOpen.Find ("CardOpen:"+(i+1)).GetComponent<TweenRotation> ().duration = 0.1f;
			m_trnfCardSlotOpen.Find ("CardOpen:"+(i+1)).GetComponent<TweenRotation> ().delay = 0.0f;
			
			// PlayReverse runs each tween from its end pose back to its start, turning the front
			// and open faces back together.
			m_trnfCardSlot.Find ("CardSlot:"+(i+1)).GetComponent<TweenRotation> ().PlayReverse ();
			m_trnfCardSlotOpen.Find ("CardOpen:"+(i+1)).GetComponent<TweenRotation> ().PlayReverse ();
		}
		
		// A depth of -1 sends the selection panel behind the other panels.
		m_trnfRoot.Find ("PanelSelectCard").GetComponent<UIPanel>().depth = -1;
	}

	/// <summary>
	/// Formats the time left until dtSun as "残り" plus at most two units, dropping a zero second
	/// unit: 1 day 3 h 20 m gives "残り1日3時間", 2 days 0 h gives "残り2日", 2 h 15 m gives "残り2時間15分", 1
	/// h 0 m gives "残り1時間".
	/// </summary>
	public string GetRemainTime(DateTime dtCur, DateTime dtSun) {
		double[] um = new double[4];//数组类型	
		TimeSpan dtBetween = dtSun - dtCur;
		
		StringBuilder strbBuild = new StringBuilder();
		// A dtSun earlier than dtCur gives an empty string; exactly zero still counts as time
		// left.
		if (dtBetween.TotalSeconds >= 0) {
			if (dtBetween.Days >= 1) {
				strbBuild.Append(string.Format("{0}日", dtBetween.Days));
			}
			if (strbBuild.Length == 0) {
				if (dtBetween.Hours >= 1) {
					strbBuild.Append(string.Format("{0}時間", dtBetween.Hours));
				}
			}
			else {
				// Once days are present the result returns here, so minutes are never shown next
				// to days.
				if (dtBetween.Hours > 0) {
					strbBuild.Append(string.Format("{0}時間", dtBetween.Hours));					
				}
				return string.Format("残り{0}", strbBuild.ToString());
			}
			
			// The buffer is still empty only when there are no days and no hours, so only minutes
			// can be shown.
			if (strbBuild.Length == 0) {
				if (dtBetween.Minutes >= 1) {
					strbBuild.Append(string.Format("{0}分", dtBetween.Minutes));
					return string.Format("残り{0}", strbBuild.ToString());
				}
				else {
					// Covers 0 to 59 seconds left, including exactly zero.
					strbBuild.Append("1分未満 ");
					return string.Format("残り{0}", strbBuild.ToString());
				}
			}
			else {
				if (dtBetween.Minutes > 0) {
					strbBuild.Append(string.Format("{0}分", dtBetween.Minutes));					
				}
				return string.Format("残り{0}", strbBuild.ToString());
			}
		
		}
		return string.Empty;
	}

	/// <summary>
	/// 1 plays the summon-start clip, 2 the summon-result clip and 3 the purchase clip; any other
	/// number plays nothing.
	/// </summary>
	public void PlaySound(int nSnd) {
		switch(nSnd) {
		case 1:
			GetComponent<AudioSource>().PlayOneShot (m_auSmmnStart);
			break;
		case 2:
			GetComponent<AudioSource>().PlayOneShot (m_auSmmnResult);
			break;
		case 3:
			GetComponent<AudioSource>().PlayOneShot (m_auBuy);
			break;
		}
	}
	
	
	/// <summary>
	/// Tabの選択イベント
	/// </summary>
	public void SelectTabHandler() {			
		// The tab's toggle also reports being switched off, and only the newly selected tab
		// rebuilds the grid.
		if (UIToggle.current.value) {			
			// The tab number is the last character of the toggle's name, e.g. "Tab5" gives 5, so
			// only single-digit tabs work; a name ending in a non-digit makes int.Parse throw.
			int nIndex = int.Parse(UIToggle.current.name.Substring(UIToggle.current.name.Length - 1)); 
			CGameProxy.Instance.ShopIndex = nIndex;
			
			Transform trnfCristalIcon = m_trnfRoot.Find("PanelWindow/Background/cristal");
			// Only tab 5 shows the crystal counter, as the count of item 10000 over the account
			// level's maximum, e.g. 12345 and 20000 give "12,345/20,000"; with no such item the
			// count is 0.
			if (nIndex == 5) {		
				trnfCristalIcon.gameObject.SetActive(true);
				
				int magicCount = 0;
				CItemVO itemVO = CGameProxy.Instance.GetItemVO(10000);
				if (itemVO != null) {
					magicCount = itemVO.Count;
				}			
				trnfCristalIcon.Find("Label").GetComponent<UILabel>().text = magicCount.ToString("#,##0") + "/" + CGameProxy.Instance.AccountLevelVO.MaxMagicCount.ToString("#,##0");
			}
			else {
				trnfCristalIcon.gameObject.SetActive(false);
			}

			// Tab 9 leaves the gold icon, summon-point label and RegTime marker as they already
			// are.
			if (nIndex != 9){
				Transform trnfGold 		= m_trnfRoot.Find("PanelWindow/Background/Sprite");
				trnfGold.gameObject.SetActive(true);
				Transform trnfSPoint 	= m_trnfRoot.Find("PanelWindow/SPoint/Label");
				trnfSPoint.gameObject.SetActive(true);
				Transform trnfRegTime 	= m_trnfRoot.Find("PanelWindow/Background/RegTime");
				trnfRegTime.gameObject.SetActive(false);
			}


			// The grid is emptied first so cards from the previous tab don't stay behind.
			ClearGrid();
			
			// Only tab 1 keeps m_bRemTime as it was; every other tab clears it.
			if (nIndex != 1) {
				m_bRemTime = false;
			}
			
			UIGrid uGrid	= m_trnfGrid.GetComponent<UIGrid>();
			// Tab 1 uses one wide column of long cards, each cell 710 wide.
			if (CGameProxy.Instance.ShopIndex == 1) {	//  ゴールド
				uGrid.maxPerLine = 1;
				uGrid.cellWidth 	= 710;
				uGrid.cellHeight 	= 379;		
				for(int i=0; i<CGameProxy.Instance.GoodsList.Count; i++) {
					CGoodsVO gdsVO	= CGameProxy.Instance.GoodsList[i];
					if (gdsVO.shopCategory == 1) {
						Transform trnfShopItem	= Instantiate(m_trnfLongGdsPrf, new Vector3(0, 0, 0f), Quaternion.identity) as Transform;
						// Names follow "ShopItem:" + 1-based list position padded to five digits +
						// ":" + GoodsNo, e.g. position 3 with GoodsNo 82 gives
						// "ShopItem:00004:82".
						trnfShopItem.name		= "ShopItem:" + (i+1).ToString("00000") + ":" + gdsVO.GoodsNo;
								
						//  Dia Text Setting
						//表示文字変更
						if (gdsVO.GoodsNo == kMonthlyDia) {
							trnfShopItem.Find("SpriteBg/Label").GetComponent<UILabel>().text = "得られるダイヤ総数950個！\n[b][FFB90F]超お得[-][/b]なダイヤパッケージ";
						}
						else if (gdsVO.GoodsNo == kFreeGift) {	//  フリーパック
							trnfShopItem.Find("SpriteBg/Label").GetComponent<UILabel>().text = "[b][FFB90F]1日5回ランダムゲット！\n[/b]一体何がでるかな？";
						}
						else if (gdsVO.GoodsNo == kJuniorPack) {	//  イニシャルパック
							trnfShopItem.Find("SpriteBg/Label").GetComponent<UILabel>().text = "初心者に便利なアイテムが\nつまったお得なパッケージ";
						}
						else if (gdsVO.GoodsNo == kLvUpPack) {	//  育成パック
							trnfShopItem.Find("SpriteBg/Label").GetComponent<UILabel>().text = "育成に便利なアイテムが\nつまったお得なパッケージ";
						}
						else if (gdsVO.GoodsNo == kEnchPack) {	//  強化パック
							trnfShopItem.Find("SpriteBg/Label").GetComponent<UILabel>().text = "ヒーロー強化に便利なアイテムが\nつまったお得なパッケージ";
						}
								
						// The scale is reset to 1 after parenting, so the card isn't left at a
						// scale carried over from the grid's hierarchy.
						uGrid.AddChild(trnfShopItem);
						trnfShopItem.localScale	= new Vector3(1, 1, 1);
						
						DisplayGoods(trnfShopItem, gdsVO);
					}
				}	
			}
			else {
				// The other tabs use two columns at half the width, 355 each.
				uGrid.maxPerLine 	= 2;
				uGrid.cellWidth 	= 355;
				uGrid.cellHeight 	= 379;
				
				//  Gold Summon
				if (CGameProxy.Instance.ShopIndex == 5) {
					for(int i=0; i<CGameProxy.Instance.GoodsList.Count; i++) {
						CGoodsVO gdsVO	= CGameProxy.Instance.GoodsList[i];
						
						//  Gold Summon
						if (gdsVO.GoodsNo == kGoldSummon) {
							Transform trnfShopItem	= Instantiate(m_trnfLongGdsPrf, new Vector3(0, 0, 0f), Quaternion.identity) as Transform;
							trnfShopItem.name		= "ShopItem:" + "00000" + ":" + gdsVO.GoodsNo; 
									
							trnfShopItem.Find("SpriteBg").GetComponent<UISprite>().spriteName = "shop_" + gdsVO.GoodsNo + "_banner";
									
							uGrid.AddChild(trnfShopItem);
							trnfShopItem.localScale	= new Vector3(1, 1, 1);
							
							DisplayGoods(trnfShopItem, gdsVO);
							
							//  Blank
							trnfShopItem			= Instantiate(m_trnfGdsPrf, new Vector3(0, 0, 0f), Quaternion.identity) as Transform;
							trnfShopItem.name		= "ShopItem:" + "Blank";
							
							uGrid.AddChild(trnfShopItem);
							trnfShopItem.localScale	= new Vector3(1, 1, 1);
							
							break;
						}
					}	
				}
				
				//  随時召喚
				if (nIndex == 2) {
					Transform trnfShopItem	= Instantiate(m_trnfLongGdsPrf, new Vector3(0, 0, 0f), Quaternion.identity) as Transform;
					trnfShopItem.name		= "ShopItem:" + "00000" + ":00";
					
					uGrid.AddChild(trnfShopItem);
					trnfShopItem.localScale	= new Vector3(1, 1, 1);
					
					//  Banner
					UILabel uLabel 			= trnfShopItem.Find("Label").GetComponent<UILabel>();
					uLabel.text				= "セブンガチャ";
					
					//  Title
					Transform trnfSpriteBg	= trnfShopItem.Find("SpriteBg");
					Transform trnfBtn		= trnfSpriteBg.Find("Button230");
					
					Transform trnfSprite	= trnfBtn.Find("Sprite");
					UILabel trnfDiaLabel	= trnfBtn.Find("Dia").GetComponent<UILabel>();
					trnfDiaLabel.gameObject.SetActive(false);
					
					trnfShopItem.Find("SpriteBg").GetComponent<UISprite>().spriteName = "shop_randomcard_banner";
					
					//  Change Label
					UIButton btnValues		= trnfBtn.GetComponent<UIButton>();
					Transform trnfEvent 	= trnfSpriteBg.Find("Event");
					Transform trnfMsg		= trnfSpriteBg.Find("Msg");
				
					trnfSprite.GetComponent<UISprite>().spriteName = "blank";
					trnfBtn.Find("Label1").gameObject.SetActive(true);
					trnfBtn.Find("Label1").GetComponent<UILabel>().text = "購入";
				
					//  残り時間Msg
					trnfMsg.gameObject.SetActive(true);
					trnfMsg.Find("Label").GetComponent<UILabel>().text = string.Format("デッキ自動初期化まで残り[DA70D6]{0}[-]", "11:59:22");
					
					EventDelegate.Add(btnValues.onClick,HeroLotteryInfo);
							
					//  Blank
					trnfShopItem			= Instantiate(m_trnfGdsPrf, new Vector3(0, 0, 0f), Quaternion.identity) as Transform;
					trnfShopItem.name		= "ShopItem:" + "Blank";
					
					uGrid.AddChild(trnfShopItem);
					trnfShopItem.localScale	= new Vector3(1, 1, 1);
				}
				
				for(int i=0; i<CGameProxy.Instance.GoodsList.Count; i++) {
					CGoodsVO gdsVO	= CGameProxy.Instance.GoodsList[i];
					// A good is kept when its category matches the tab; tab 9 also takes category
					// 6 goods.
					if (gdsVO.shopCategory != nIndex) {
						if (nIndex != 9) {
							continue;
						}
						else {
							if (gdsVO.shopCategory != 6) {								
								continue;
							}
						}
					}
					
					//  Gold Summon
					if (gdsVO.GoodsNo != kGoldSummon) {
						Transform trnfShopItem	= Instantiate(m_trnfGdsPrf, new Vector3(0, 0, 0f), Quaternion.identity) as Transform;
						trnfShopItem.name		= "ShopItem:" + (i+1).ToString("00000") + ":" + gdsVO.GoodsNo;
							
						uGrid.AddChild(trnfShopItem);
						trnfShopItem.localScale	= new Vector3(1, 1, 1);
						
						DisplayGoods(trnfShopItem, gdsVO);
					}
				}	

				//  Gold Summon
				if (nIndex == 5 || nIndex == 2) {
					uGrid.transform.Find("ShopItem:Blank").gameObject.SetActive(false);
				}
			}
		}
	}
	
	/// <summary>
	/// Reports an "Enter Shop" placement through CSDKPlugin, refreshes store prices, then selects
	/// the tab saved in ShopIndex so its toggle callbacks build the grid.
	/// </summary>
	public void DisplayShop() {
		CSDKPlugin.TapjoyPlacement("Enter Shop");
		
		GetInAppPurchaseData();			//  In-app Purchaseの情報取得
		
		m_trnfRoot.Find("PanelWindow/Tab" + CGameProxy.Instance.ShopIndex).GetComponent<UIToggle>().value = true;
	}
	
	/// <summary>
	/// In-app Purchaseの情報取得
	/// </summary>
	private void GetInAppPurchaseData() {
		// Entries are separated by '|' and fields by ':' in the order product id, title, price,
		// price.
		string strData = "com.telmelin.allstars.jp.cash.monthpass:Monthpass (Flyff Allstars):¥600:¥600";
		strData += "|com.telmelin.allstars.jp.cash.650:650 Dia (Flyff Allstars):¥6,000:¥6,000";
		strData += "|com.telmelin.allstars.jp.cash.55:55 Dia (Flyff Allstars):¥600:¥600";
		strData += "|com.telmelin.allstars.jp.cash.115:115 Dia (Flyff Allstars):¥1,200:¥1,200";
		strData += "|com.telmelin.allstars.jp.cash.30:30 Dia (Flyff Allstars):¥360:¥360";
		strData += "|com.telmelin.allstars.jp.cash.240:240 Dia (Flyff Allstars):¥2,400:¥2,400";
		strData += "|com.telmelin.allstars.jp.goldgacha:Gold Gacha(Flyff Allstars):¥600:¥600";
		strData += "|com.telmelin.allstars.jp.randombox:Random Box(Flyff Allstars):¥1,200:¥1,200";
		strData += "|com.telmelin.allstars.jp.beginner:Beginner(Flyff Allstars):¥2,400:¥2,400";
		strData += "|com.telmelin.allstars.jp.levelup:Level Up(Flyff Allstars):¥6,000:¥6,000";
		strData += "|com.telmelin.allstars.jp.enhance:Enhance(Flyff Allstars):¥8,400:¥8,400";
		strData += "|com.telmelin.allstars.jp.gift.30:30 Gift(Flyff Allstars):¥360:¥360";		
		strData += "|com.telmelin.allstars.jp.gift.55:55 Gift(Flyff Allstars):¥600:¥600";
		strData += "|com.telmelin.allstars.jp.gift.115:115 Gift(Flyff Allstars):¥1,200:¥1,200";
		strData += "|com.telmelin.allstars.jp.gift.240:240 Gift(Flyff Allstars):¥2,400:¥2,400";
		strData += "|com.telmelin.allstars.jp.gift.650:650 Gift(Flyff Allstars):¥6,000:¥6,000";
			
		StoreKit stkStoreKit = CGameProxy.Instance.StoreKit;
		// With no products from the StoreKit the method returns at once, and no PriceString is
		// changed.
		if (stkStoreKit.productCount == 0) {
			return;
		}
		strData = string.Empty;
		// The product list is rebuilt in the same field order from the StoreKit, with the price
		// written twice so field 3 holds it.
		foreach(SKProduct product in stkStoreKit.EnumerateProducts()) {
			if (strData != string.Empty) {
				strData += "|";
			}
			strData += product.productId + ":" + product.title + ":" + product.price + ":" + product.price;			
		}
		
		string[]	strDt 	= strData.Split('|');
		for(int i=0; i<CGameProxy.Instance.GoodsList.Count; i++) {
			CGoodsVO gdsVO	= CGameProxy.Instance.GoodsList[i];
			//  ゴールドはバイパス
			if (gdsVO.Payment != "C") {
				continue;
			}
			
			// Every store entry is checked against every good, and a good numbered outside the
			// switch keeps its current PriceString.
			for(int j=0; j<strDt.Length; j++) {
				string[] strItem = strDt[j].Split(':');
					
				// Each known GoodsNo is tied to one product id, and on a match field 3 (the price)
				// becomes the displayed PriceString.
				switch(gdsVO.GoodsNo) {
				case 81:	if (strItem[0] == "com.telmelin.allstars.jp.cash.30")	gdsVO.PriceString = strItem[3]; break;		//  Cash 30
				case 82:	if (strItem[0] == "com.telmelin.allstars.jp.cash.55")	gdsVO.PriceString = strItem[3]; break;		//  Cash 55
				case 83:	if (strItem[0] == "com.telmelin.allstars.jp.cash.115")	gdsVO.PriceString = strItem[3]; break;		//  Cash 115
				case 84:	if (strItem[0] == "com.telmelin.allstars.jp.cash.240")	gdsVO.PriceString = strItem[3]; break;		//  Cash 240
				case 85:	if (strItem[0] == "com.telmelin.allstars.jp.cash.650")	gdsVO.PriceString = strItem[3]; break;		//  Cash 650
				case 60:	if (strItem[0] == "com.telmelin.allstars.jp.cash.monthpass")	gdsVO.PriceString = strItem[3]; break;		//  Monthpass
				
				case 1001:	if (strItem[0] == "com.telmelin.allstars.jp.gift.30") gdsVO.PriceString = strItem[3]; break;	//  Gift 30
				case 1002:	if (strItem[0] == "com.telmelin.allstars.jp.gift.55") gdsVO.PriceString = strItem[3]; break;	//  Gift 55
				case 1003:	if (strItem[0] == "com.telmelin.allstars.jp.gift.115") gdsVO.PriceString = strItem[3]; break;	//  Gift 115
				case 1004:	if (strItem[0] == "com.telmelin.allstars.jp.gift.240") gdsVO.PriceString = strItem[3]; break;	//  Gift 240
				case 1005:	if (strItem[0] == "com.telmelin.allstars.jp.gift.650") gdsVO.PriceString = strItem[3]; break;	//  Gift 650
				
				case 1101:	if (strItem[0] == "com.telmelin.allstars.jp.goldgacha") gdsVO.PriceString = strItem[3]; break;		//  Gold Gacha
				case 11001:	if (strItem[0] == "com.telmelin.allstars.jp.randombox") gdsVO.PriceString = strItem[3]; break;	//  Random Box
				case 11101:	if (strItem[0] == "com.telmelin.allstars.jp.beginner") gdsVO.PriceString = strItem[3]; break;		//  Beginner
				case 11102:	if (strItem[0] == "com.telmelin.allstars.jp.levelup") gdsVO.PriceString = strItem[3]; break;		//  Level Up
				case 11103:	if (strItem[0] == "com.telmelin.allstars.jp.enhance") gdsVO.PriceString = strItem[3]; break;		//  Enhance
				}
			}
		}
	}
	
	private void BuyFinishedResult(string productIdentifier) {
	}
	/// <summary>
	/// Rebuilds the grid for category nDv through DisplayShopList.
	/// </summary>
	private void RefreshGoods(int nDv) {
		DisplayShopList(nDv);
	}
	
	//大枠部分の表示
    public void DisplayShopList(int nDv) {
		ClearGrid();
		UIGrid uGrid	= m_trnfGrid.GetComponent<UIGrid>();
		
		if (nDv == 1) {	//  Gold
			uGrid.maxPerLine = 1;
			uGrid.cellWidth 	= 710;
			uGrid.cellHeight 	= 379;
		}
		else {
			uGrid.maxPerLine	= 2;
			uGrid.cellWidth 	= 355;
			uGrid.cellHeight 	= 379;
		}

		UILabel 	uLabel 		= m_trnfRoot.Find("PanelWindow/SPoint/Label").GetComponent<UILabel>();
		// Shows the summon points over a fixed 500, e.g. 120 gives "120/500".
		uLabel.text 			= CGameProxy.Instance.SummonPoint + "/" + 500;

		if (nDv != 1) {
			m_bRemTime = false;
		}

		for(int i=0; i<CGameProxy.Instance.GoodsList.Count; i++) {
			CGoodsVO gdsVO	= CGameProxy.Instance.GoodsList[i];
			if (gdsVO.shopCategory != nDv) {
				if (nDv != 9) {
					continue;
				}
				else {
					if (gdsVO.shopCategory != 6) {
						continue;
					}						
				}
			}
			
			if (nDv == 1) {
				Transform trnfShopItem = Instantiate(m_trnfLongGdsPrf, new Vector3(0, 0, 0f), Quaternion.identity) as Transform;
				trnfShopItem.name		= "ShopItem:" + (i+1).ToString("00000") + ":" + gdsVO.GoodsNo;
							
				//  Dia Text Setting
				//表示文字変更
				if (gdsVO.GoodsNo == kMonthlyDia) {
					trnfShopItem.Find("SpriteBg/Label").GetComponent<UILabel>().text = "得られるダイヤ総数950個！\n[b][FFB90F]超お得[-][/b]なダイヤパッケージ";
				}
				else if (gdsVO.GoodsNo == kFreeGift) {	//  フリーパック
					trnfShopItem.Find("SpriteBg/Label").GetComponent<UILabel>().text = "[b][FFB90F]1日5回ランダムゲット！\n[/b]一体何がでるかな？";
				}
				else if (gdsVO.GoodsNo == kJuniorPack) {	//  イニシャルパック
					trnfShopItem.Find("SpriteBg/Label").GetComponent<UILabel>().text = "初心者に便利なアイテムが\nつまったお得なパッケージ";
				}
				else if (gdsVO.GoodsNo == kLvUpPack) {	//  育成パック
					trnfShopItem.Find("SpriteBg/Label").GetComponent<UILabel>().text = "育成に便利なアイテムが\nつまったお得なパッケージ";
				}
				else if (gdsVO.GoodsNo == kEnchPack) {	//  強化パック
					trnfShopItem.Find("SpriteBg/Label").GetComponent<UILabel>().text = "ヒーロー強化に便利なアイテムが\nつまったお得なパッケージ";
				}
					
				uGrid.AddChild(trnfShopItem);
				trnfShopItem.localScale	= new Vector3(1, 1, 1);
				
				DisplayGoods(trnfShopItem, gdsVO);
			}
			else {
				Transform trnfShopItem = Instantiate(m_trnfGdsPrf, new Vector3(0, 0, 0f), Quaternion.identity) as Transform;
				// Unlike the other naming, this one uses the 0-based list position, e.g. position
				// 3 gives "ShopItem:00003:<GoodsNo>".
				trnfShopItem.name		= "ShopItem:" + i.ToString("00000") + ":" + gdsVO.GoodsNo;
							
				uGrid.AddChild(trnfShopItem);
				trnfShopItem.localScale	= new Vector3(1, 1, 1);
					
				DisplayGoods(trnfShopItem, gdsVO);
			}
		}
    }
	
	/// <summary>
	/// Redraws the category 1 goods once the events info has arrived.
	/// </summary>
	void GetEventsInfoFinishHandler() {
		RefreshGoods(1);	
	}
}
