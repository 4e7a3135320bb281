/*
 * Builds and drives the shop's item rows and the hero-summon flow on NGUI widgets. DisplayGoods
 * fills one row from a goods record, then wires its buy button to a handler that depends on shop
 * category, goods number and purchase state. For summons, SummonHeroInfo opens a confirmation
 * dialog and records the chosen goods number in m_goodsNo, which SummonHero reads after the player
 * confirms. SummonHeroHandler receives the result, stores the goods record in m_gdsVO and starts
 * the result display; SummonHero2 repeats a summon from that stored record. Both summon entry
 * points share the one-shot m_bEnabled flag, so a call only proceeds while the flag is true, and
 * the call clears it.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using System.Xml.Linq;
using MobbloGameLib;

public partial class CShopController : MonoBehaviour
{
	void DisplayGoods(Transform trnfGds, CGoodsVO gdsVO)
	{
		UILabel uiLabel;
		UILabel uiPrice, uiLabel1;

		uiLabel = trnfGds.Find("Label").GetComponent<UILabel>();
		uiLabel.text = gdsVO.GoodsName;
		Transform spriteBg = trnfGds.Find("SpriteBg");
		Transform paymentButton = spriteBg.Find("Button230");
		Transform icn = paymentButton.Find("Sprite");
		uiPrice = paymentButton.Find("Dia").GetComponent<UILabel>();
		uiLabel1 = paymentButton.Find("Label1").GetComponent<UILabel>();
		Transform stateLabel = spriteBg.Find("Event");
		Transform msg = spriteBg.Find("Msg");

		// Payment code picks the currency icon and the "x" price text. "C" goods hide the numeric
		// price and show PriceString in Label1 instead. Codes other than D, G, C and S leave the
		// row's icon and price as they are.
		switch (gdsVO.Payment)
		{
			case "D" :
				icn.GetComponent<UISprite>().spriteName = "diamond_3";
				uiPrice.text = "x" + gdsVO.Price;
				break;
				
			case "G" :
				icn.GetComponent<UISprite>().spriteName = "big_money";
				uiPrice.text = "x" + gdsVO.Price;
				break;
				
			case "C" :
				icn.GetComponent<UISprite>().spriteName = "blank";
				uiPrice.gameObject.SetActive(false);
				uiLabel1.gameObject.SetActive(true);
				uiLabel1.text = gdsVO.PriceString;
				break;

			case "S" :
				// The name label and name of an "S" goods row are kept in fields so that
				// SummonHero2 can restore the label text later.
				m_uiLabel = uiLabel;
				m_sGdsNm = gdsVO.GoodsName;
				icn.GetComponent<UISprite>().spriteName = "ico_s_pt";
				uiPrice.text = "x" + gdsVO.Price;
				uiLabel.text = gdsVO.GoodsName;
				break;
		}
		UILabel buyLabel = paymentButton.Find("Label").GetComponent<UILabel>();
		
		UISprite uiSprite = spriteBg.Find("Sprite").GetComponent<UISprite>();
		
		// The row image is chosen by goods number, e.g. goods 5 uses sprite "shop_5", and is
		// resized to its native pixel size.
		uiSprite.spriteName = "shop_" + gdsVO.GoodsNo;
		uiSprite.MakePixelPerfect();
		UIButton btnBuy = paymentButton.GetComponent<UIButton>();
		// EventDelegate.Set replaces every onClick handler on the button, while Add appends one,
		// so the branches that use Add leave any handler already on the button in place.
		switch (gdsVO.shopCategory)
		{
			case (int)CGameProxy.SHOP_TYPE.kBanner:
				uiSprite.gameObject.SetActive(false);
				uiSprite.parent.GetComponent<UISprite>().spriteName = "shop_" + gdsVO.GoodsNo + "_banner";
				if (gdsVO.GoodsNo == kMonthlyDia)
				{
					// A non-null FixMonth hides the buy button and shows the FixMonth panel; the
					// background transform and the m_bRemTime flag are stored in fields for use
					// elsewhere in the class.
					if (CGameProxy.Instance.FixMonth != null)
					{
						m_bRemTime = true;
						m_trnfSprtBg = spriteBg;
						btnBuy.transform.gameObject.SetActive(false);
						msg.gameObject.SetActive(true);
						spriteBg.Find("FixMonth").gameObject.SetActive(true);
					}
					else
					{
						m_bRemTime = false;
						btnBuy.transform.gameObject.SetActive(true);
						msg.gameObject.SetActive(false);
						spriteBg.Find("FixMonth").gameObject.SetActive(false);
						buyLabel.text = "購入";
						// Removing before adding keeps a repeated DisplayGoods call from putting
						// BuyDailyDiamondInfo on the button twice.
						EventDelegate.Remove(btnBuy.onClick, BuyDailyDiamondInfo);
						EventDelegate.Add(btnBuy.onClick, BuyDailyDiamondInfo);
					}
				}
				if (gdsVO.GoodsNo == kFreeGift)
				{
					UILabel buyLabel1 = paymentButton.Find("Label1").GetComponent<UILabel>();
					icn.GetComponent<UISprite>().spriteName = "blank";
					uiPrice.gameObject.SetActive(false);
					buyLabel1.gameObject.SetActive(true);
					buyLabel1.text = "受け取る";
					paymentButton.Find("Label").gameObject.SetActive(false);
					stateLabel.gameObject.SetActive(true);
					stateLabel.GetComponent<UISprite>().spriteName = "shop_free";
					stateLabel.Find("Label").GetComponent<UILabel>().text = "無料";
					msg.gameObject.SetActive(true);
					m_trnfFreeGiftMsg = msg;
					m_trnfGetFreeIcon = spriteBg.Find("GetFree").transform;
					// The label shows remaining over maximum free gifts, e.g. max 5 and current 2
					// give "3/5".
					if (CGameProxy.Instance.m_bFreeGift)
					{
						msg.Find("Label").GetComponent<UILabel>().text = string.Format("[DA70D6]ランダムゲット {0}/{1}[-]", CGameProxy.Instance.maxFreeGiftCount - CGameProxy.Instance.currentFreeGiftCount, CGameProxy.Instance.maxFreeGiftCount);
						spriteBg.Find("GetFree").gameObject.SetActive(true);
					}
					else
					{
						msg.Find("Label").GetComponent<UILabel>().text = string.Format("[DA70D6]{0}後に受け取り可能[-]", "11:11:11");
						spriteBg.Find("GetFree").gameObject.SetActive(false);
					}
					EventDelegate.Set(btnBuy.onClick, FreeGiftInfo);
				}
				// Goods with DivNo 110 get a hidden buy button and a "Coming Soon!" label in the
				// FixMonth panel.
				if (gdsVO.DivNo == 110)
				{
					m_trnfSprtBg = spriteBg;
					btnBuy.transform.gameObject.SetActive(false);
					spriteBg.Find("FixMonth").gameObject.SetActive(true);
					spriteBg.Find("FixMonth/Label").GetComponent<UILabel>().text = "Coming Soon!";
				}
				if (gdsVO.GoodsNo == kJuniorPack)
				{
					buyLabel.text = "購入";
					EventDelegate.Set(btnBuy.onClick, BuyPackageItemSmallInfo);
				}
				else if (gdsVO.GoodsNo == kLvUpPack || gdsVO.GoodsNo == kEnchPack)
				{
					buyLabel.text = "購入";
					EventDelegate.Set(btnBuy.onClick, BuyPackageItemLargeInfo);
				}
				break;

			case (int)CGameProxy.SHOP_TYPE.kSummon:
				uiSprite.gameObject.GetComponent<UIAnchor>().relativeOffset = new Vector2(0, 0.06f);
				UILabel pickRank = msg.Find("Label").GetComponent<UILabel>();
				if (gdsVO.Payment == "D")
				{
					pickRank.text = "[FFB90F]★4~★7ランク[-]";
				}
				else
				{
					pickRank.text = "[FFB90F]★1~★5ランク[-]";
				}
				// Goods number 2 overrides the rank text chosen by payment just above.
				if (gdsVO.GoodsNo == 2)
				{
					pickRank.text = "[FFB90F]★5ヒーロー確定召喚![-]";
				}
				msg.gameObject.SetActive(true);
				buyLabel.text = "購入";
				EventDelegate.Add(btnBuy.onClick, SummonHeroInfo);
				break;

			case (int)CGameProxy.SHOP_TYPE.kExtend:
				if (gdsVO.GoodsNo == kWingBag)
				{
					buyLabel.text = "購入";
					EventDelegate.Add(btnBuy.onClick, BuyExtendInfo);
					int baseValue = 5;	// base人数
					int plusValue = 7;	// 追加可能人数
					// This reduces to MaxWing - baseValue + 1, so the check is true once MaxWing
					// reaches baseValue + plusValue. With MaxWing 12, chkValue is 8 > 7 and the
					// row shows as maxed; with MaxWing 11 it is 7 and stays buyable.
					int chkValue = plusValue - (baseValue + plusValue - CGameProxy.Instance.MaxWing) + 1;
					if (plusValue < chkValue)
					{
						buyLabel.gameObject.SetActive(false);
						paymentButton.transform.Find("Sprite").GetComponent<UISprite>().spriteName = "blank";
						uiPrice.gameObject.SetActive(false);

						uiLabel1.gameObject.SetActive(true);
						uiLabel1.text = "拡張不可";

						uiLabel.text = gdsVO.GoodsName + " (Max)";
					}
					else
					{
						int nMaxWing = (int)gdsVO.Price;
						uiPrice.text = "x" + nMaxWing;

					}
				}
				else if (gdsVO.GoodsNo == kHeroBag)
				{
					buyLabel.text = "購入";
					EventDelegate.Add(btnBuy.onClick, BuyExtendInfo);
					int baseValue = 10;	// base人数
					int plusValue = 15;	// 追加可能人数
					// MaxSlot is divided by 4 with integer division, so chkValue is MaxSlot/4 - 9.
					// MaxSlot 100 gives 25 - 9 = 16 > 15 and the row is maxed; MaxSlot 96 gives 15
					// and stays buyable.
					int chkValue = plusValue - (baseValue + plusValue - CGameProxy.Instance.MaxSlot / 4) + 1;
					if (plusValue < chkValue)
					{
						buyLabel.gameObject.SetActive(false);
						paymentButton.transform.Find("Sprite").GetComponent<UISprite>().spriteName = "blank";
						uiPrice.gameObject.SetActive(false);

						uiLabel1.gameObject.SetActive(true);
						uiLabel1.text = "拡張不可";

						uiLabel.text = gdsVO.GoodsName + " (Max)";
					}
					else
					{
						int nMaxSlot = (int)gdsVO.Price;
						uiPrice.text = "x" + nMaxSlot;
					}
				}
				else
				{
					buyLabel.text = "購入";
					EventDelegate.Add(btnBuy.onClick, BuyExprInfo);
				}
				break;

			case (int)CGameProxy.SHOP_TYPE.kBuyWing:
				buyLabel.text = "購入";
				EventDelegate.Add(btnBuy.onClick, BuyWingInfo);
				break;

			case (int)CGameProxy.SHOP_TYPE.kGold:
				// Goods numbers below kMagic1 are handled as gold goods with BuyGoldInfo; kMagic1
				// and above get BuyMagicInfo.
				if (gdsVO.GoodsNo < (int)CGameProxy.GOODS_NO.kMagic1)
				{
					buyLabel.text = "購入";
					EventDelegate.Add(btnBuy.onClick, BuyGoldInfo);
					if (gdsVO.GoodsNo == (int)CGameProxy.GOODS_NO.kGld5)
					{
						stateLabel.gameObject.SetActive(true);
						stateLabel.GetComponent<UISprite>().spriteName = "shop_event_E";
						stateLabel.Find("Label").GetComponent<UILabel>().text = string.Format("{0}%\nお得", 20);
					}
				}
				else
				{
					buyLabel.text = "購入";
					EventDelegate.Add(btnBuy.onClick, BuyMagicInfo);
				}
				if (gdsVO.GoodsNo == kGoldSummon)
				{
					msg.gameObject.SetActive(true);
					msg.Find("Label").GetComponent<UILabel>().text = "[FFB90F]50,000～150,000ゴールド[-]の範囲からランダムで獲得";
					// Add appends BuyGoldInfo to the handler registered by the branch above.
					EventDelegate.Add(btnBuy.onClick, BuyGoldInfo);
				}
				break;

			case (int)CGameProxy.SHOP_TYPE.kDia:
				buyLabel.text = "購入";
                // The event record is fetched once here. Each branch below reads EventType only
                // after FindShopEvent succeeds, because && stops at the first false operand.
                CShopEventVO shopEvt = GetShopEvent(gdsVO.GoodsNo);
                if (gdsVO.DivNo == 10)	// プレゼントガチャの時
				{
                    // Present goods use a shifted sprite number, e.g. GoodsNo 1001 gives
                    // "shop_81".
                    uiSprite.spriteName = "shop_" + (gdsVO.GoodsNo - 1000 + 80);
					spriteBg.Find("Present").gameObject.SetActive(true);
					if (!CGameProxy.Instance.accountVO.IsGoodsPurchased(gdsVO.GoodsNo))
					{
						stateLabel.gameObject.SetActive(true);
						stateLabel.GetComponent<UISprite>().spriteName = "shop_event_F";
						stateLabel.Find("Label").GetComponent<UILabel>().text = "初回\n特典\n+100%";
						msg.gameObject.SetActive(true);
						msg.Find("Label").GetComponent<UILabel>().text = string.Format("[FFB90F]初回プレゼント特典ダイヤ+{0}個[-]", gdsVO.Count);
					}
					else if (FindShopEvent(gdsVO.GoodsNo) && shopEvt.EventType == "F" && !CGameProxy.Instance.accountVO.IsEventPurchased(gdsVO.GoodsNo))
					{
						stateLabel.gameObject.SetActive(true);
						stateLabel.GetComponent<UISprite>().spriteName = "shop_event_F";
						stateLabel.Find("Label").GetComponent<UILabel>().text = shopEvt.Message;
						msg.gameObject.SetActive(true);
						// The bonus is floored, e.g. Count 300 with BonusPer 15 gives floor(45.0)
						// = 45, and Count 7 with BonusPer 15 gives floor(1.05) = 1.
						msg.Find("Label").GetComponent<UILabel>().text = string.Format("[FFB90F]イベント購入ボーナス+ダイヤ {0}個[-]", System.Math.Floor(gdsVO.Count * shopEvt.BonusPer / 100.0f));
					}
					else if (FindShopEvent(gdsVO.GoodsNo) && shopEvt.EventType == "E")
					{
						stateLabel.gameObject.SetActive(true);
						stateLabel.GetComponent<UISprite>().spriteName = "shop_event_E";
						stateLabel.Find("Label").GetComponent<UILabel>().text = shopEvt.Message;
						msg.gameObject.SetActive(true);
						msg.Find("Label").GetComponent<UILabel>().text = string.Format("[FFB90F]イベント購入ボーナス+ダイヤ {0}個[-]", System.Math.Floor(gdsVO.Count * shopEvt.BonusPer / 100.0f));
					}
					else
					{
						stateLabel.gameObject.SetActive(false);
						msg.gameObject.SetActive(false);
					}
					EventDelegate.Set(btnBuy.onClick, PresentDiamondCaution);
				}
				else if (gdsVO.DivNo == 9 && m_bIsNewUser && !CGameProxy.Instance.accountVO.IsGoodsPurchased(gdsVO.GoodsNo))	// 新規ユーザーの時
				{
					stateLabel.gameObject.SetActive(true);
					stateLabel.GetComponent<UISprite>().spriteName = "shop_event_E";
					stateLabel.Find("Label").GetComponent<UILabel>().text = "新規\n特典\n+50%";
					msg.gameObject.SetActive(true);
					// The new-user bonus is half the count, floored, e.g. Count 45 shows 22.
					msg.Find("Label").GetComponent<UILabel>().text = string.Format("[FFB90F]新規特典ダイヤ+{0}個[-]", System.Math.Floor(gdsVO.Count * 0.5f));
					EventDelegate.Set(btnBuy.onClick, BuyEventDiamondInfo);
				}
				else if (gdsVO.DivNo == 9 && !m_bIsNewUser && !CGameProxy.Instance.accountVO.IsGoodsPurchased(gdsVO.GoodsNo))	// 既存ユーザーの時
				{
					stateLabel.gameObject.SetActive(true);
					stateLabel.GetComponent<UISprite>().spriteName = "shop_event_F";
					stateLabel.Find("Label").GetComponent<UILabel>().text = "初回\n購入\n+30%";
					msg.gameObject.SetActive(true);
					// The first-purchase bonus uses the m_fFirstPurchaseRate field, e.g. Count 100
					// with a rate of 0.3 shows 30.
					msg.Find("Label").GetComponent<UILabel>().text = string.Format("[FFB90F]初回購入特典ダイヤ+{0}個[-]", System.Math.Floor(gdsVO.Count * m_fFirstPurchaseRate));
					EventDelegate.Set(btnBuy.onClick, BuyEventDiamondInfo);
				}
				else if (gdsVO.DivNo == 9 && 
						FindShopEvent(gdsVO.GoodsNo) &&
                        shopEvt.EventType == "F" &&
						!CGameProxy.Instance.accountVO.IsEventPurchased(gdsVO.GoodsNo))
				{
					stateLabel.gameObject.SetActive(true);
					stateLabel.GetComponent<UISprite>().spriteName = "shop_event_F";
                    stateLabel.Find("Label").GetComponent<UILabel>().text = shopEvt.Message;
					msg.gameObject.SetActive(true);
                    msg.Find("Label").GetComponent<UILabel>().text = string.Format("[FFB90F]期間限定購入ボーナス+ダイヤ {0}個[-]", System.Math.Floor(gdsVO.Count * shopEvt.BonusPer / 100.0f));
					EventDelegate.Set(btnBuy.onClick, BuyPeriodDiamondInfo);
				}
				else if (gdsVO.DivNo == 9 && 
						FindShopEvent(gdsVO.GoodsNo) &&
                        shopEvt.EventType == "E")
				{
					stateLabel.gameObject.SetActive(true);
					stateLabel.GetComponent<UISprite>().spriteName = "shop_event_E";
                    stateLabel.Find("Label").GetComponent<UILabel>().text = shopEvt.Message;
					msg.gameObject.SetActive(true);
                    msg.Find("Label").GetComponent<UILabel>().text = string.Format("[FFB90F]イベント購入ボーナス+ダイヤ {0}個[-]", System.Math.Floor(gdsVO.Count * shopEvt.BonusPer / 100.0f));
					EventDelegate.Set(btnBuy.onClick, BuyPeriodDiamondInfo);
				}
				else
				{
					stateLabel.gameObject.SetActive(false);
					msg.gameObject.SetActive(false);
					EventDelegate.Add(btnBuy.onClick, BuyDiamondInfo);
				}
				break;
		}
	}

	public void ClearGrid()
	{
		// The count is read once before the loop. DestroyImmediate removes the child at once and
		// the rest shift down, so index 0 is always the next child to remove.
		int count = m_trnfGrid.childCount;
		for(int i = 0; i < count; i++)
		{
			DestroyImmediate(m_trnfGrid.GetChild(0).gameObject);
		}
		m_trnfGrid.GetComponent<UIGrid>().Reposition();
		m_trnfGrid.parent.GetComponent<UIPanel>().Refresh();
		m_trnfGrid.parent.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
		m_trnfGrid.parent.GetComponent<UIPanel>().clipOffset = new Vector2(0.0f, -340.0f);	// スクロールの位置補正
	}

	public void GoBack()
	{
		// While the present list view is open, Back closes it and returns to the main shop view.
		// Otherwise Back leaves the shop for the previous scene.
		if (m_trnfRoot.Find("PanelPresentListView").gameObject.activeInHierarchy)
		{
			m_trnfRoot.Find("PanelPresentList").gameObject.SetActive(false);
			m_trnfRoot.Find("PanelPresentListView").gameObject.SetActive(false);
			m_trnfRoot.Find("PanelView").gameObject.SetActive(true);
			UILabel title = m_trnfRoot.Find("PanelWindow/Title").GetComponent<UILabel>();
			title.text = "ショップ";
		}
		else
		{
			m_bIsBack = true;
			m_nScene = 99;
			CGameProxy.Instance.ExeLoadLevelAsync(CGameProxy.Instance.PreviousSceneName);
			CGameProxy.Instance.ShopIndex = 1;
		}
	}

	public void SummonHeroInfo()
	{
		Transform trnfBuy;
		// The goods number is the third ':'-separated field of the button's grandparent name, e.g.
		// "row:x:2" gives "2". int.Parse throws if that field is not numeric, and a name with
		// fewer than three fields throws on the index.
		string goodsNo = UIButton.current.transform.parent.parent.name.Split(':')[2];	// アイテム番号で表示を切り変える
		m_goodsNo = int.Parse(goodsNo);
		CGoodsVO gdsVO = CGameProxy.Instance.GetGoods(m_goodsNo);
		
		// Goods 2 uses its own dialog, PanelAlert3, with two reward lines; every other goods uses
		// PanelAlert2 with a single item image.
		if (m_goodsNo == 2)	// 確定召喚の場合
		{
			trnfBuy = m_trnfRoot.Find("PanelAlert3");
			trnfBuy.gameObject.SetActive(true);
			trnfBuy.Find("Bg/Sprite/Item1/Label").GetComponent<UILabel>().text = "[FFB90F]★4~★7ランク[-]";
			trnfBuy.Find("Bg/Sprite/Item2/Label").GetComponent<UILabel>().text = "[FFB90F]★5ランク[-]";
			trnfBuy.Find("Bg/Sprite/Item1/Sprite").GetComponent<UISprite>().spriteName = "Att_goldhero";
			trnfBuy.Find("Bg/Sprite/Item2/Sprite").GetComponent<UISprite>().spriteName = "Att_goldhero";
			trnfBuy.Find("Bg/Sprite/Item1/Sprite/Label").GetComponent<UILabel>().text = "x 10";
			trnfBuy.Find("Bg/Sprite/Item2/Sprite/Label").GetComponent<UILabel>().text = "x 1";
		}
		else
		{
			trnfBuy = m_trnfRoot.Find("PanelAlert2");
			trnfBuy.gameObject.SetActive(true);
			UISprite uiSprite = trnfBuy.Find("Bg/Sprite/Item").GetComponent<UISprite>();
			uiSprite.spriteName = "shop_" + gdsVO.GoodsNo;

			if (gdsVO.GoodsNo == 2)	// 現時点では確定召喚のみ
			{
				uiSprite.gameObject.GetComponent<UIAnchor>().relativeOffset.x = 0.08f;
				uiSprite.gameObject.GetComponent<UIAnchor>().enabled = true;
			}
			else
			{
				uiSprite.gameObject.GetComponent<UIAnchor>().relativeOffset.x = 0.0f;
				uiSprite.gameObject.GetComponent<UIAnchor>().enabled = true;
			}
		}

		UILabel uiLabel = trnfBuy.Find("Bg/Sprite/Title/Label").GetComponent<UILabel>();
		uiLabel.text = gdsVO.GoodsName;

		UILabel description = trnfBuy.Find("Bg/Sprite/Label").GetComponent<UILabel>();
		description.text = gdsVO.Description;

		UIButton btnYes = trnfBuy.Find("Bg/Sprite/ButtonYes").GetComponent<UIButton>();

		// For goods 2 the lowercase "price" label and the icon are shown and "Price" is hidden, so
		// the switch below writes into the visible label.
		if (m_goodsNo == 2)
		{
			btnYes.transform.Find("Price").gameObject.SetActive(false);
			btnYes.transform.Find("price").gameObject.SetActive(true);
			btnYes.transform.Find("Sprite").gameObject.SetActive(true);
		}

		// Payment codes other than D and S leave the confirm button's icon and price untouched.
		switch (gdsVO.Payment)
		{
			case "D" :
				btnYes.transform.Find("Sprite").GetComponent<UISprite>().spriteName = "diamond_3";
				btnYes.transform.Find("price").GetComponent<UILabel>().text = "x" + gdsVO.Price;
                btnYes.transform.Find("price").GetComponent<UIAnchor>().relativeOffset.x = 1.2f;
                btnYes.transform.Find("price").GetComponent<UIAnchor>().enabled = true;
				break;

			case "S" :
				btnYes.transform.Find("Sprite").GetComponent<UISprite>().spriteName = "ico_s_pt";
				btnYes.transform.Find("price").GetComponent<UILabel>().text = "x" + gdsVO.Price;
                btnYes.transform.Find("price").GetComponent<UIAnchor>().relativeOffset.x = 1.2f;
                btnYes.transform.Find("price").GetComponent<UIAnchor>().enabled = true;
				break;
		}
		
		// Set replaces any earlier confirm handler, so pressing Yes runs SummonHero alone.
		EventDelegate.Set(btnYes.onClick, SummonHero);
		m_nScene = 99;
	}

	public void SummonHero()
	{
		// The flag is cleared on entry, so a second tap returns at once until the flag is set true
		// again. The early returns below do not set it back.
		if (m_bEnabled)
		{
			m_bEnabled = false;
		}
		else
		{
			return;
		}

		Transform trnfBuy = m_trnfRoot.Find("PanelAlert2");
		trnfBuy.gameObject.SetActive(false);
		if (m_goodsNo == 2)
		{
			m_trnfRoot.Find("PanelAlert3").gameObject.SetActive(false);
		}

        // Resets the item image offset that SummonHeroInfo may have changed, so the next dialog
        // opens from the same position.
        trnfBuy.Find("Bg/Sprite/Item").GetComponent<UIAnchor>().relativeOffset.x = 0.0f;
        trnfBuy.Find("Bg/Sprite/Item").GetComponent<UIAnchor>().enabled = true;

		int goodsNo = m_goodsNo;
		CGoodsVO gdsVO = CGameProxy.Instance.GetGoods(goodsNo);

		// Checks run in order: a full hero list (MaxSlot <= HeroList.Count) comes before too few
		// points. m_nAlertState records which check failed for the alert that follows, using 3, 4
		// and 2 here. Payments other than S and D return with no message.
		if (gdsVO.Payment == "S")
		{
			if (CGameProxy.Instance.MaxSlot <= CGameProxy.Instance.HeroList.Count)
			{
				m_nAlertState = 3;
				Alert("スロットがいっぱいのため\nこれ以上購入できません。\n\n拡張購入ページに移動しますか？");
				return;
			}
			else if (CGameProxy.Instance.SummonPoint < gdsVO.Price)
			{
				m_nAlertState = 4;
				Alert("ポイントが不足しているため\n購入できません。\n\nフレンドページに移動しますか？");
				return;
			}

		}
		else if (gdsVO.Payment == "D")
		{
			if (CGameProxy.Instance.Diamond < gdsVO.Price)
			{
				m_nAlertState = 2;
				Alert("ダイヤが不足しているため\n購入できません。\n\nダイヤ購入ページに移動しますか？");
				return;
			}
		}
		else
		{
			return;
		}

		// Runs only after every check passes: resets SummonNumber, shows the result panel and
		// sends the summon request for the recorded goods number.
		CGameProxy.Instance.SummonNumber = 0;
		m_trnfRslt.gameObject.SetActive(true);
		CGameProxy.Instance.SummonHero(goodsNo);

		m_nScene = 99;
	}

	public void SummonHero2()
	{
		if (m_bEnabled)
		{
			m_bEnabled = false;
		}
		else
		{
			return;
		}

		// Only diamond goods can be summoned again from here. Point goods and any other payment
		// code return after the flag has been cleared.
		if (m_gdsVO.Payment == "S")
		{
			return;
		}

		if (m_gdsVO.Payment == "D")
		{
			// The diamond check uses 90% of the price, e.g. Price 300 requires at least 270
			// diamonds. When the check fails, the result panel is closed before the alert opens.
			if (CGameProxy.Instance.Diamond < m_gdsVO.Price * 0.9f)
			{
				CloseSummonResult();
				m_nAlertState = 2;
				Alert("ダイヤが不足しているため\n購入できません。\n\nダイヤ購入ページに移動しますか？");
				return;
			}
		}
		else
		{
			return;
		}

		Transform trnfBg = m_trnfRslt.Find("Bg");
		Transform trnfResult = trnfBg.Find("Result");
		Transform trnfEff = trnfBg.Find("effect");

		// The effect child from the previous result is destroyed so that effects do not pile up
		// across repeated summons.
		if (trnfEff != null)	// 前回のエフェクトを削除する
		{
			Destroy(trnfEff.gameObject);
		}

		Camera cmr = GameObject.Find("Charc Camera").camera;
		cmr.enabled = false;

		// Restores the name label stored by DisplayGoods for "S" goods.
		m_uiLabel.text = m_sGdsNm;
		Transform trnfRecall = trnfResult.Find("HeroBg");
		trnfRecall.gameObject.SetActive(false);
		trnfResult.Find("SpriteClose").GetComponent<BoxCollider>().enabled = false;
		trnfResult.Find("Sprite1").gameObject.SetActive(false);

		// キャラクターをシーンから削除する
		Transform trnfCharc = GameObject.Find("Charc Camera").transform.Find("Charc");
		// Assumes the Charc node has at least one child, the hero model from the previous result;
		// GetChild(0) throws if it has none.
		Destroy(trnfCharc.GetChild(0).gameObject);

		m_trnfRslt.gameObject.SetActive(true);
		CGameProxy.Instance.SummonHero(m_gdsVO.GoodsNo);

		m_nScene = 99;
	}

	void SummonHeroHandler(List<CHeroVO> heroList, CGoodsVO gdsVO, int nAlarm)
	{
		// The goods record is kept so that SummonHero2 can repeat the same summon.
		m_gdsVO = gdsVO;
		StartCoroutine(DisplaySummonHeroResult(heroList, nAlarm));

        UILabel uiLabel = m_trnfRoot.Find("PanelWindow/SPoint/Label").GetComponent<UILabel>();
		
		// Shows the current summon points over a fixed 500, e.g. "120/500".
		uiLabel.text = CGameProxy.Instance.SummonPoint + "/" + 500;
	}
}
