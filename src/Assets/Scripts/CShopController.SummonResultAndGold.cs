/*
 * Runs the shop's result screens, alert pop-ups and purchase flows for summoned heroes, magic
 * crystals, gold and the daily diamond pack. Each "Info" method reads a goods number from the
 * clicked button's grandparent name, stores it in m_goodsNo, fills a shared alert panel and wires
 * its Yes button. The matching buy method then checks the balance, shows PanelDim and asks
 * CGameProxy to buy; a handler hides the dim and reports the result. m_nScene is set to 99 while a
 * pop-up is open, which blocks ProcessBack until a close method resets it to 0. m_bEnabled blocks
 * repeat purchases until a handler or close method sets it back to true. The gold lottery instead
 * chains a begin command, an in-app purchase, and then a complete or fail command.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using LitJson;

public partial class CShopController : MonoBehaviour
{
	/// <summary>
	/// Coroutine that stages each hero in turn and only then shows the buttons and sets m_bEnabled.
	/// Timing is 1s up front plus 1.7s per hero (0.2s effect, 1.5s display), so three heroes take 1
	/// + 3 × 1.7 = 6.1s. When nAlarm is 1 it also opens PanelAlarm and sets m_nScene to 99.
	/// </summary>
	IEnumerator DisplaySummonHeroResult(List<CHeroVO> heroList, int nAlarm)
	{
		// wait
		yield return new WaitForSeconds(1.0f);
		
		Transform trnfBg    = m_trnfRslt.Find("Bg");
		Transform trnfReslt = trnfBg.Find("Result");

		for(int i=0; i<heroList.Count; i++)
		{
			// Finds the effect left by the previous hero, so each hero gets a fresh effect and
			// only one is kept under Bg.
			Transform trnfEff = trnfBg.Find("effect");
			if(trnfEff != null)
			{
				Destroy(trnfEff.gameObject);
			}

			// staging
			Transform trnf = Instantiate( m_trnfSmmnPrf, new Vector3(0f, 0f, 0f), Quaternion.identity ) as Transform;
			trnf.name = "effect";
			trnf.parent = trnfBg;
			// Values are in the parent's local units, since the effect has just been parented to
			// Bg.
			trnf.localScale    = new Vector3(640f, 640f, 1f);
			trnf.localPosition = new Vector3(0f, -400f, 0f);

			// wait
			yield return new WaitForSeconds(0.2f);

			// get hero
			CHeroVO heroVO = (CHeroVO)heroList[i];

			// sound
			PlaySound(2);

			Camera cmr = GameObject.Find("Charc Camera").camera;
			cmr.enabled = true;
			
			// characters
			Transform trnfParent = GameObject.Find("Charc Camera").transform.Find("Charc");
			// DestroyImmediate rather than Destroy removes the old model this frame. Afterwards
			// the new model is the only child, which CloseSummonResult depends on when it destroys
			// GetChild(0).
			if(trnfParent.childCount > 0) DestroyImmediate(trnfParent.GetChild(0).gameObject);
			Transform trnfCharc = Instantiate( heroVO.CharacterPrefab, trnfParent.position, trnfParent.rotation ) as Transform;
			trnfCharc.parent = trnfParent;
			
			// success
			trnfCharc.GetComponent<Animator>().SetBool("IsReady", true);
			
			Transform trnfHero = m_trnfRslt.Find("Bg/Result/HeroBg");
			trnfHero.gameObject.SetActive(true);
			// The bracketed hex and [-] are NGUI colour tags around the level prefix.
			trnfHero.Find("Nm").GetComponent<UILabel>().text = "[f7a60a]Lv1[-] " + heroVO.HeroName;
			trnfHero.Find("Attr").GetComponent<UISprite>().spriteName = "attr_" + heroVO.AttributeType;
			// Seven star slots, S1 to S7; the first MaxEnchant slots are shown and the rest
			// hidden. S1's anchor moves left by 0.073 per star beyond the first. For example,
			// MaxEnchant 5 gives an offset of -0.292 with S1 to S5 visible. Values above 7 show
			// all seven stars.
			for(int j=0; j<7; j++)
			{
				Transform trnfStar = trnfHero.Find("S" + (j+1));
				if(j == 0)
				{
					UIAnchor anchor = trnfStar.GetComponent<UIAnchor>();
					anchor.relativeOffset.x = (heroVO.MaxEnchant - 1) * -0.073f;
				}
				if(j < heroVO.MaxEnchant)
				{
					trnfStar.gameObject.SetActive(true);
				}
				else
				{
					trnfStar.gameObject.SetActive(false);
				}
			}
			
			// wait
			yield return new WaitForSeconds(1.5f);
		}
		
		Transform trnfCloseBtn = trnfReslt.Find("Sprite1/CloseButton");
		Transform trnfSaleBtn  = trnfReslt.Find("Sprite1/SaleButton");
		
		// A diamond purchase moves Close to the left and shows the Sale button. Its label is the
		// price times 0.9 as a float, so 300 shows "x270" and 55 shows "x49.5".
		if(m_gdsVO.Payment == "D")
		{
			trnfCloseBtn.gameObject.SetActive(true);
			trnfCloseBtn.GetComponent<UIAnchor>().relativeOffset = new Vector2(-0.74f , -0.2f);
			trnfSaleBtn.Find("Dia").GetComponent<UILabel>().text  = "x" + (m_gdsVO.Price * 0.9f);
			
			trnfSaleBtn.gameObject.SetActive(true);
		}
		else
		{
			trnfCloseBtn.gameObject.SetActive(true);
			trnfCloseBtn.GetComponent<UIAnchor>().relativeOffset = new Vector2(0f , -0.2f);
			trnfSaleBtn.gameObject.SetActive(false);
		}

		// The close collider and Sprite1 are enabled only after every hero has been staged, so the
		// result cannot be dismissed mid-sequence.
		trnfReslt.Find("SpriteClose").GetComponent<BoxCollider>().enabled = true;
		trnfReslt.Find("Sprite1").gameObject.SetActive(true);
		
		if(nAlarm==1)
		{
			Transform trnfAlarm = m_trnfRoot.Find("PanelAlarm");
			trnfAlarm.gameObject.SetActive(true);
			
			m_nScene = 99;
		}

		m_bEnabled = true;
	}
	
	/// <summary>
	/// Undoes DisplaySummonHeroResult: removes the effect, turns off the character camera, restores
	/// the goods label from m_sGdsNm and hides the result parts. It expects a model to be present
	/// under Charc, because it destroys GetChild(0) without checking. It then resets m_nScene to 0
	/// and the proxy's SummonNumber to 0, and calls the SDK placement.
	/// </summary>
	public void CloseSummonResult()
	{
		Transform trnfBg    = m_trnfRslt.Find("Bg");
		Transform trnfReslt = trnfBg.Find("Result");

		Transform trnfEff = trnfBg.Find("effect");
		if(trnfEff != null)
		{
			Destroy(trnfEff.gameObject);
		}
		
		Camera cmr = GameObject.Find("Charc Camera").camera;
		cmr.enabled = false;
		
		m_uiLabel.text = m_sGdsNm;
		
		m_trnfRslt.gameObject.SetActive(false);
		
		Transform trnfHero = trnfReslt.Find("HeroBg");
		trnfHero.gameObject.SetActive(false);
		
		trnfReslt.Find("SpriteClose").GetComponent<BoxCollider>().enabled = false;
		trnfReslt.Find("Sprite1").gameObject.SetActive(false);
		
		Transform trnfParent = GameObject.Find("Charc Camera").transform.Find("Charc");
		Destroy(trnfParent.GetChild(0).gameObject);

		m_nScene = 0;

		CGameProxy.Instance.SummonNumber = 0;
		
		// ☆☆☆☆☆☆ Tapjoy ☆☆☆☆☆☆
		CSDKPlugin.TapjoyPlacement("After Summon");
	}
	
	/// <summary>
	/// Set m_nAlertState before calling; it chooses the buttons and handlers. State 1 shows one
	/// button that closes, and state 5 shows one button that goes home. State 6 shows Yes/No, with
	/// No going through CloseAlert2. States 2, 3, 4/7 and 8 route Yes to the diamond shop, extend,
	/// friend and lottery-reissue handlers, and No to CloseAlert. EventDelegate.Set replaces any
	/// earlier handler rather than adding one.
	/// </summary>
	public void Alert( string sMsg )
	{
		Transform trnf = m_trnfRoot.Find("PanelAlert");
		trnf.gameObject.SetActive(true);
		
		UIButton uiBtnY = trnf.Find("Bg/Sprite/ButtonYes").GetComponent<UIButton>();

		// 枠数不足
		if(m_nAlertState == 1)
		{
			trnf.Find("Bg/Sprite/Button230").gameObject.SetActive(true);
			trnf.Find("Bg/Sprite/ButtonNo").gameObject.SetActive(false);
			trnf.Find("Bg/Sprite/ButtonYes").gameObject.SetActive(false);
			EventDelegate.Set(trnf.Find("Bg/Sprite/Button230").GetComponent<UIButton>().onClick, CloseAlert);
		}
		else if(m_nAlertState == 5)
		{
			trnf.Find("Bg/Sprite/Button230").gameObject.SetActive(true);
			trnf.Find("Bg/Sprite/ButtonNo").gameObject.SetActive(false);
			trnf.Find("Bg/Sprite/ButtonYes").gameObject.SetActive(false);
			EventDelegate.Set(trnf.Find("Bg/Sprite/Button230").GetComponent<UIButton>().onClick, GoHome);
		}
		else if(m_nAlertState == 6)
		{
			trnf.Find("Bg/Sprite/Button230").gameObject.SetActive(false);
			trnf.Find("Bg/Sprite/ButtonNo").gameObject.SetActive(true);
			trnf.Find("Bg/Sprite/ButtonYes").gameObject.SetActive(true);

			EventDelegate.Set(uiBtnY.onClick, GoShopDiamondFromHeroLot);
			EventDelegate.Set(trnf.Find("Bg/Sprite/ButtonNo").GetComponent<UIButton>().onClick, CloseAlert2);
		}
		// ダイヤプレゼント
		else if(m_nAlertState == 9)
		{
			// Only state 9 shows the Title. CloseAlert and CloseAlert2 hide it again.
			trnf.Find("Bg/Sprite/Title").gameObject.SetActive(true);
			trnf.Find("Bg/Sprite/Title").GetComponent<UILabel>().text = "注意!";
			trnf.Find("Bg/Sprite/Button230").gameObject.SetActive(false);
			trnf.Find("Bg/Sprite/ButtonNo").gameObject.SetActive(true);
			trnf.Find("Bg/Sprite/ButtonYes").gameObject.SetActive(true);

			EventDelegate.Set(uiBtnY.onClick, PresentDiamondList);
			EventDelegate.Set(trnf.Find("Bg/Sprite/Button230").GetComponent<UIButton>().onClick, CloseAlert);
		}
		// D・C・S不足
		else
		{
			trnf.Find("Bg/Sprite/Button230").gameObject.SetActive(false);
			trnf.Find("Bg/Sprite/ButtonNo").gameObject.SetActive(true);
			trnf.Find("Bg/Sprite/ButtonYes").gameObject.SetActive(true);

			if(m_nAlertState == 2)
			{
				EventDelegate.Set(uiBtnY.onClick, GoShopDiamond);
			}
			else if(m_nAlertState == 3)
			{
				EventDelegate.Set(uiBtnY.onClick, GoShopExtend);
			}
			else if(m_nAlertState == 4 || m_nAlertState == 7)
			{
				EventDelegate.Set(uiBtnY.onClick, GoFriend);
			}
			else if(m_nAlertState == 8)
			{
				EventDelegate.Set(uiBtnY.onClick, ReissueHeroLottery);
			}
			EventDelegate.Set(trnf.Find("Bg/Sprite/ButtonNo").GetComponent<UIButton>().onClick, CloseAlert);
		}
		
		UILabel uiLabel = trnf.Find("Bg/Sprite/Label").GetComponent<UILabel>();
		uiLabel.text = sMsg;
		
		// Marks a pop-up as open, so ProcessBack does nothing until a close method sets m_nScene
		// back to 0.
		m_nScene = 99;
	}
	
	/// <summary>
	/// Shows the lottery outcome in PanelAlert2 with a single button and the gold item sprite.
	/// State 1 or 2 shows a coloured banner on the item. State 0 leaves the banner hidden, as
	/// CloseAlert last set it.
	/// </summary>
	public void GoldSummonResult( int state, string sMsg )
	{
		Transform trnf = m_trnfRoot.Find("PanelAlert2");
		trnf.gameObject.SetActive(true);

		trnf.Find("Bg/Sprite/Button230").gameObject.SetActive(true);
		trnf.Find("Bg/Sprite/ButtonNo").gameObject.SetActive(false);
		trnf.Find("Bg/Sprite/ButtonYes").gameObject.SetActive(false);
		trnf.Find("Bg/Sprite/Sprite/Sprite").gameObject.SetActive(true);

		trnf.Find("Bg/Sprite/Item").GetComponent<UISprite>().spriteName = "shop_15";

		UILabel uiLabel = trnf.Find("Bg/Sprite/Label").GetComponent<UILabel>();
		uiLabel.text = sMsg;

		if(state == 1)
		{
			trnf.Find("Bg/Sprite/Item/Label").gameObject.SetActive(true);
			trnf.Find("Bg/Sprite/Item/Label").GetComponent<UILabel>().text = "[D278F0]当たり![-]";
		}
		else if(state == 2)
		{
			trnf.Find("Bg/Sprite/Item/Label").gameObject.SetActive(true);
			trnf.Find("Bg/Sprite/Item/Label").GetComponent<UILabel>().text = "[FF331E]大当たり!![-]";
		}
		
		m_nScene = 99;
	}
	
	/// <summary>
	/// Hides every alert panel and restores PanelAlert2 to the layout the Info methods expect. That
	/// layout has Yes/No visible, the single button hidden, the price shown, Label1 hidden and the
	/// item anchor offset at 0. It also sets m_bEnabled to true and m_nScene to 0, which ends any
	/// purchase lock.
	/// </summary>
	public void CloseAlert()
	{
		Transform trnf = m_trnfRoot.Find("PanelAlert");
		trnf.Find("Bg/Sprite/Title").gameObject.SetActive(false);
		trnf.gameObject.SetActive(false);

		trnf = m_trnfRoot.Find("PanelAlert2");
		trnf.Find("Bg/Sprite/Item").GetComponent<UIAnchor>().relativeOffset.x = 0;
		trnf.Find("Bg/Sprite/Item").GetComponent<UIAnchor>().enabled = true;
		trnf.Find("Bg/Sprite/Sprite/Sprite").gameObject.SetActive(false);
		trnf.Find("Bg/Sprite/Button230").gameObject.SetActive(false);
		trnf.Find("Bg/Sprite/ButtonNo").gameObject.SetActive(true);
		trnf.Find("Bg/Sprite/ButtonYes").gameObject.SetActive(true);
		trnf.Find("Bg/Sprite/ButtonYes").transform.Find("price").gameObject.SetActive(true);
		trnf.Find("Bg/Sprite/ButtonYes").transform.Find("Label1").gameObject.SetActive(false);
		trnf.Find("Bg/Sprite/Item/Label").gameObject.SetActive(false);
		trnf.gameObject.SetActive(false);
		
		trnf = m_trnfRoot.Find("PanelAlert3");
		trnf.gameObject.SetActive(false);
		
		trnf = m_trnfRoot.Find("PanelAlert4");
		trnf.gameObject.SetActive(false);
		
		trnf = m_trnfRoot.Find("PanelAlert5");
		trnf.gameObject.SetActive(false);
		
		trnf = m_trnfRoot.Find("PanelAlert6");
		trnf.gameObject.SetActive(false);
		
		trnf = m_trnfRoot.Find("PanelAlarm");
		trnf.gameObject.SetActive(false);

		m_bEnabled = true;
		m_nScene = 0;
	}
	
	/// <summary>
	/// Does the same as CloseAlert, but first closes the hero card selection. It does not reset
	/// PanelAlert2's price, Label1 or item banner.
	/// </summary>
	public void CloseAlert2()
	{
		// ヒーロー抽選の場合
		CloseSelectCard();
		
		Transform trnf = m_trnfRoot.Find("PanelAlert");
		trnf.Find("Bg/Sprite/Title").gameObject.SetActive(false);
		trnf.gameObject.SetActive(false);

		trnf = m_trnfRoot.Find("PanelAlert2");
		trnf.Find("Bg/Sprite/Item").GetComponent<UIAnchor>().relativeOffset.x = 0;
		trnf.Find("Bg/Sprite/Item").GetComponent<UIAnchor>().enabled = true;
		trnf.Find("Bg/Sprite/Sprite/Sprite").gameObject.SetActive(false);
		trnf.Find("Bg/Sprite/Button230").gameObject.SetActive(false);
		trnf.Find("Bg/Sprite/ButtonNo").gameObject.SetActive(true);
		trnf.Find("Bg/Sprite/ButtonYes").gameObject.SetActive(true);
		trnf.gameObject.SetActive(false);
		
		trnf = m_trnfRoot.Find("PanelAlert3");
		trnf.gameObject.SetActive(false);
		
		trnf = m_trnfRoot.Find("PanelAlert4");
		trnf.gameObject.SetActive(false);
		
		trnf = m_trnfRoot.Find("PanelAlert5");
		trnf.gameObject.SetActive(false);
		
		trnf = m_trnfRoot.Find("PanelAlert6");
		trnf.gameObject.SetActive(false);
		
		trnf = m_trnfRoot.Find("PanelAlarm");
		trnf.gameObject.SetActive(false);

		m_bEnabled = true;
		m_nScene = 0;
	}

	/// <summary>
	/// The back action only works on the base screen; any open pop-up (m_nScene 99) blocks it.
	/// </summary>
	void ProcessBack()
	{
		if(m_nScene == 0)
		{
			GoBack();
		}
	}

	// ヒーローのマジックを購入
	public void BuyMagicInfo()
	{
		// The goods number is the third colon-separated field of the button's grandparent name;
		// for example, "Goods:2:1205" gives 1205. A name with fewer than three fields or a
		// non-numeric third field makes this throw. The number is kept in m_goodsNo because
		// BuyMagic is a parameterless click handler.
		int nGdsNo  = int.Parse(UIButton.current.transform.parent.parent.name.Split(':')[2]);
		m_goodsNo = nGdsNo;
		CGoodsVO gdsVO = CGameProxy.Instance.GetGoods(nGdsNo);
		
		Transform trnf = m_trnfRoot.Find("PanelAlert2");
		trnf.gameObject.SetActive(true);

		UISprite uiSpr = trnf.Find("Bg/Sprite/Item").GetComponent<UISprite>();
		uiSpr.spriteName = "shop_" + gdsVO.GoodsNo;
		
		UILabel uiLabel = trnf.Find("Bg/Sprite/Title/Label").GetComponent<UILabel>();
		uiLabel.text = gdsVO.GoodsName;

		UILabel uiLabelExp = trnf.Find("Bg/Sprite/Label").GetComponent<UILabel>();
		uiLabelExp.text = gdsVO.Description;

		UIButton uiBtn = trnf.Find("Bg/Sprite/ButtonYes").GetComponent<UIButton>();

		// Only diamond and summon-point payments restyle the Yes button. Any other payment keeps
		// whatever icon and price text were set last.
		switch(gdsVO.Payment)
		{
		case "D":
			uiBtn.transform.Find("Sprite").GetComponent<UISprite>().spriteName = "diamond_3";
			uiBtn.transform.Find("price").GetComponent<UILabel>().text = "x" + gdsVO.Price;
			uiBtn.transform.Find("price").GetComponent<UIAnchor>().relativeOffset.x = 1.2f;
			uiBtn.transform.Find("price").GetComponent<UIAnchor>().enabled = true;
			break;

		case "S":
			uiBtn.transform.Find("Sprite").GetComponent<UISprite>().spriteName = "ico_s_pt";
			uiBtn.transform.Find("price").GetComponent<UILabel>().text = "x" + gdsVO.Price;
			uiBtn.transform.Find("price").GetComponent<UIAnchor>().relativeOffset.x = 1.2f;
			uiBtn.transform.Find("price").GetComponent<UIAnchor>().enabled = true;
			break;
		}
		
		EventDelegate.Set(uiBtn.onClick, BuyMagic);
		
		m_nScene = 99;
	}
	
	// Magic be purchased
	public void BuyMagic()
	{
		// 複数購入対策
		if(! m_bEnabled) return;
		// Stays false until BuyMagicFinishHandler runs or a close handler (such as CloseAlert from
		// the shortage alerts) sets it back to true.
		m_bEnabled = false;
		
		Transform trnf = m_trnfRoot.Find("PanelAlert2");
		trnf.gameObject.SetActive(false);

		int nGdsNo  = m_goodsNo;
		CGoodsVO gdsVO = CGameProxy.Instance.GetGoods(nGdsNo);
		
		// Diamond purchases only check the balance. Point purchases also check capacity: the goods
		// count plus the crystals already held in item 10000 must not exceed MaxMagicCount. For
		// example, 40 held + 20 bought against a cap of 50 gives the slot-full alert.
		if(gdsVO.Payment == "D")
		{
			// ダイヤ不足
			if(CGameProxy.Instance.Diamond < gdsVO.Price)
			{
				m_nAlertState = 2;
				Alert("ダイヤが不足しているため\nクリスタルを購入できません。\n\nダイヤ購入ページに移動しますか？");
				return;
			}
		}
		else if(gdsVO.Payment == "S")
		{
			// ポイント
			if(CGameProxy.Instance.SummonPoint < gdsVO.Price)
			{
				m_nAlertState = 4;
				Alert("ポイントが不足しているため\nクリスタルを購入できません。\n\nフレンドページに移動しますか？");
				return;
			}
			// 枠数MAX
			CItemVO itmVO = CGameProxy.Instance.GetItemVO(10000);
			if(gdsVO.Count + itmVO.Count > CGameProxy.Instance.AccountLevelVO.MaxMagicCount)
			{
				m_nAlertState = 1;
				Alert("スロットがいっぱいです。");
				return;
			}
		}
		
		// The dim overlay stays up until BuyMagicFinishHandler hides it.
		trnf = m_trnfRoot.Find("PanelDim");
		trnf.gameObject.SetActive(true);
		
		// Magic Buy
		CGameProxy.Instance.BuyMagic(nGdsNo);
	}

	/// <summary>
	/// Refreshes the point label against a fixed 500, and the crystal count against the account
	/// cap, using thousands separators (for example "1,234/2,000"). The "#,###" format turns a
	/// count of 0 into an empty string in the purchase message.
	/// </summary>
	private void BuyMagicFinishHandler(int nMagic)
	{
		// sound
		PlaySound(3);

		UILabel uiLabel = m_trnfRoot.Find("PanelWindow/SPoint/Label").GetComponent<UILabel>();
		uiLabel.text = CGameProxy.Instance.SummonPoint + "/" + 500;
		
		Transform trnfBg    = m_trnfRoot.Find("PanelWindow/Background");
		Transform trnfMagic = trnfBg.Find("cristal");
		trnfMagic.Find("Label").GetComponent<UILabel>().text = CGameProxy.Instance.GetItemVO(10000).Count.ToString("#,##0") + "/" + CGameProxy.Instance.AccountLevelVO.MaxMagicCount.ToString("#,##0");
		
		m_nAlertState = 1;
		Alert( string.Format("クリスタル{0}個を購入しました。", nMagic.ToString("#,###") ) );

		Transform trnfDim = m_trnfRoot.Find("PanelDim");
		trnfDim.gameObject.SetActive(false);

		// 複数購入対策
		m_bEnabled = true;
	}

	// ゴールドパック紹介(10万)
	public void BuyGoldInfo()
	{
		// Reads the goods number the same way as BuyMagicInfo.
		int nGdsNo  = int.Parse(UIButton.current.transform.parent.parent.name.Split(':')[2]);
		m_goodsNo = nGdsNo;
		CGoodsVO gdsVO = CGameProxy.Instance.GetGoods(nGdsNo);
		
		Transform trnf = m_trnfRoot.Find("PanelAlert2");
		trnf.gameObject.SetActive(true);

		UISprite uiSpr = trnf.Find("Bg/Sprite/Item").GetComponent<UISprite>();
		uiSpr.spriteName = "shop_" + gdsVO.GoodsNo;
				
		UILabel uiLabel = trnf.Find("Bg/Sprite/Title/Label").GetComponent<UILabel>();
		uiLabel.text = gdsVO.GoodsName;
		
		UILabel uiLabelExp = trnf.Find("Bg/Sprite/Label").GetComponent<UILabel>();
		uiLabelExp.text = gdsVO.Description;
		
		UIButton uiBtn = trnf.Find("Bg/Sprite/ButtonYes").GetComponent<UIButton>();

		
		// A cash ("C") price hides the icon and numeric price and shows PriceString in Label1
		// instead. CloseAlert restores this layout.
		switch(gdsVO.Payment)
		{
		case "D":
			uiBtn.transform.Find("Sprite").GetComponent<UISprite>().spriteName = "diamond_3";
			uiBtn.transform.Find("price").GetComponent<UILabel>().text = "x" + gdsVO.Price;
			uiBtn.transform.Find("price").GetComponent<UIAnchor>().relativeOffset.x = 1.2f;
			uiBtn.transform.Find("price").GetComponent<UIAnchor>().enabled = true;
			break;
			
		case "C":
			uiBtn.transform.Find("Sprite").GetComponent<UISprite>().spriteName = "blank";
			uiBtn.transform.Find("price").gameObject.SetActive(false);
			uiBtn.transform.Find("Label1").GetComponent<UILabel>().text = gdsVO.PriceString;
			uiBtn.transform.Find("Label1").gameObject.SetActive(true);
			break;
		}

		EventDelegate.Set(uiBtn.onClick, BuyGold);

		// For the gold lottery goods, the description is replaced and the Yes handler set just
		// above is swapped for BeginGoldLotteryPurchase. Set replaces the handler, so only the
		// lottery flow runs.
		if(gdsVO.GoodsNo == kGoldSummon)
		{
			uiLabelExp.text = "下記の範囲からランダムで\nゴールドを獲得できます。\n[FFB90F]50,000～150,000ゴールド獲得[-]";
			EventDelegate.Set(uiBtn.onClick, BeginGoldLotteryPurchase);
		}

		m_nScene = 99;
	}
	
	// Gold be purchased
	public void BuyGold()
	{
		// 複数購入対策
		if(! m_bEnabled) return;
		// Same repeat-purchase lock as BuyMagic. This path compares only Diamond against the
		// price.
		m_bEnabled = false;
		
		Transform trnf = m_trnfRoot.Find("PanelAlert2");
		trnf.gameObject.SetActive(false);

		int nGdsNo  = m_goodsNo;
		CGoodsVO gdsVO = CGameProxy.Instance.GetGoods(nGdsNo);
		
		// ダイヤ不足
		if(CGameProxy.Instance.Diamond < gdsVO.Price)
		{
			m_nAlertState = 2;
			Alert("ダイヤが不足しているため\nゴールドを購入できません。\n\nダイヤ購入ページに移動しますか？");
			return;
		}
		
		trnf = m_trnfRoot.Find("PanelDim");
		trnf.gameObject.SetActive(true);
		
		// Gold Buy
		CGameProxy.Instance.BuyGold(nGdsNo);
	}
	
	/// <summary>
	/// Mirrors BuyMagicFinishHandler for gold: sound, a state-1 alert, the dim hidden, and the lock
	/// released. A value of 0 formats as an empty number.
	/// </summary>
	public void BuyGoldHandler(int nGold)
	{
		// sound
		PlaySound(3);

		m_nAlertState = 1;
		Alert( string.Format("{0}ゴールドを購入しました。", nGold.ToString("#,###") ) );
		
		Transform trnf = m_trnfRoot.Find("PanelDim");
		trnf.gameObject.SetActive(false);
		
		// 複数購入対策
		m_bEnabled = true;
	}

	/// <summary>
	/// CloseAlert runs first, which also resets m_bEnabled and m_nScene. The dim then covers the
	/// screen while the begin command is sent with the account, goods and price text.
	/// </summary>
	void BeginGoldLotteryPurchase()
	{
		CloseAlert();

		Transform trnf = m_trnfRoot.Find("PanelDim");
		trnf.gameObject.SetActive(true);

		CGoodsVO goodsVO = CGameProxy.Instance.GetGoods(kGoldSummon);
		
		var command = new BeginGoldLotteryPurchaseCommand();
		command.Finished += OnBeginGoldLotteryPurchaseCommand_Finished;
		command.accountNo = CGameProxy.Instance.AccountNo;
		command.goodsNo = goodsVO.GoodsNo;
		command.priceText = goodsVO.PriceString;
		command.Send();
	}
	
	void OnBeginGoldLotteryPurchaseCommand_Finished(object sender, EventArgs e)
	{
		var command = (BeginGoldLotteryPurchaseCommand)sender;

		if (!command.isAllOK)
		{
			return;
		}
		
		// Stores the server's transaction number and the goods number in the proxy before the
		// in-app purchase starts. CompleteGoldLotteryPurchase and FailGoldLotteryPurchase send a
		// transaction number back with the payment outcome.
		var response = (BeginGoldLotteryPurchaseResponse)command.response;

		CGameProxy.Instance.TrnNo        = response.tranNo;
		CGameProxy.Instance.SelectedGdsNo = command.goodsNo;

		CGameProxy.Instance.BuyInAppItem();
	}

	void CompleteGoldLotteryPurchase(long lnTranNo, string sPaymentPurchaseNo, string sPaymentResult, string sPaymentMessage)
	{
		var command = new CompleteGoldLotteryPurchaseCommand();
		command.Finished += OnCompleteGoldLotteryPurchaseCommand_Finished;
		command.accountNo = CGameProxy.Instance.AccountNo;
		command.tranNo = lnTranNo;
		command.paymentPurchaseNo = sPaymentPurchaseNo;
		command.paymentResult = sPaymentResult;
		command.paymentMessage = sPaymentMessage;
		command.Send();
	}

	void OnCompleteGoldLotteryPurchaseCommand_Finished(object sender, EventArgs e)
	{
		var command = (CompleteGoldLotteryPurchaseCommand)sender;
		
		if (!command.isAllOK)
		{
			return;
		}
		
		var response = (CompleteGoldLotteryPurchaseResponse)command.response;

		// The prize is what the server drew, and accountGold is the server's new total, which
		// replaces the local value below.
		int nGold = response.prize;
		int nCurrentGold = response.accountGold;
		
		Transform trnf = m_trnfRoot.Find("PanelDim");
		trnf.gameObject.SetActive(false);

		// 確　認
		int state = 0;
		// The second test overrides the first. A prize of 50,000 gives state 0, 120,000 gives 1
		// and exactly 150,000 gives 2. The "###,###" format shows 150000 as "150,000".
		if(nGold >= 100000) state = 1;
		if(nGold == 150000) state = 2;
		GoldSummonResult( state, string.Format("[FFB90F]{0}ゴールド[-]を獲得しました。", nGold.ToString("###,###")) );
		
		// The server total is written into accountVO first, and then the top bar is redrawn from
		// CurrentGold.
		CGameProxy.Instance.accountVO.Gold = nCurrentGold;
		Transform trnfGold = m_trnfTopUI.Find("Gold").Find("Label");
		trnfGold.GetComponent<UILabel>().text = CGameProxy.Instance.CurrentGold.ToString("###,##0");
	}

	/// <summary>
	/// Reports a failed payment to the server. When the command succeeds, the dim is hidden and a
	/// single-button failure alert is shown.
	/// </summary>
	void FailGoldLotteryPurchase(long lnTranNo, string sPaymentResult, string sPaymentMessage)
	{
		var command = new FailGoldLotteryPurchaseCommand();
		command.Finished += OnFailGoldLotteryPurchaseCommand_Finished;
		command.accountNo = CGameProxy.Instance.AccountNo;
		command.tranNo = lnTranNo;
		command.paymentResult = sPaymentResult;
		command.paymentMessage = sPaymentMessage;
		command.Send();
	}

	void OnFailGoldLotteryPurchaseCommand_Finished(object sender, EventArgs e)
	{
		var command = (FailGoldLotteryPurchaseCommand)sender;
		
		if (!command.isAllOK)
		{
			return;
		}
		
		Transform trnf = m_trnfRoot.Find("PanelDim");
		trnf.gameObject.SetActive(false);
		
		m_nAlertState = 1;
		Alert("決済に失敗しました。");
	}
	
	// ダイヤパック紹介
	public void BuyDailyDiamondInfo()
	{
		// Reads the goods number the same way as the other Info methods.
		int nGdsNo  = int.Parse(UIButton.current.transform.parent.parent.name.Split(':')[2]);
		m_goodsNo = nGdsNo;
		CGoodsVO gdsVO = CGameProxy.Instance.GetGoods(nGdsNo);
		
		// Uses PanelAlert3. Item1 always shows a fixed 50 diamonds, and Item2 shows the goods
		// count.
		Transform trnf = m_trnfRoot.Find("PanelAlert3");
		trnf.gameObject.SetActive(true);
		
		UILabel uiLabel = trnf.Find("Bg/Sprite/Title/Label").GetComponent<UILabel>();
		uiLabel.text = gdsVO.GoodsName;
		trnf.Find("Bg/Sprite/Item1/Label").GetComponent<UILabel>().text = "[FFB90F]購入時送付[-]";
		trnf.Find("Bg/Sprite/Item2/Label").GetComponent<UILabel>().text = "[FFB90F]ダイヤパッケージ[-]";

		trnf.Find("Bg/Sprite/Item1/Sprite").GetComponent<UISprite>().spriteName = "diamond";
		trnf.Find("Bg/Sprite/Item2/Sprite").GetComponent<UISprite>().spriteName = "diamond";
		trnf.Find("Bg/Sprite/Item1/Sprite/Label").GetComponent<UILabel>().text = "x 50";
		trnf.Find("Bg/Sprite/Item2/Sprite/Label").GetComponent<UILabel>().text = "x " + gdsVO.Count;

		UILabel uiLabelExp = trnf.Find("Bg/Sprite/Label").GetComponent<UILabel>();
		uiLabelExp.text = "ダイヤパッケージは30日間1日1回\n初回ログイン時にダイヤ30個が\nポストに送付されます。\n\n購入しますか？";

		UIButton btnY = trnf.Find("Bg/Sprite/ButtonYes").GetComponent<UIButton>();
		// This panel's Yes button shows PriceString in its capitalised "Price" label and hides the
		// lower-case "price" label and the icon.
		btnY.transform.Find("Price").gameObject.SetActive(true);
		btnY.transform.Find("price").gameObject.SetActive(false);
		btnY.transform.Find("Sprite").gameObject.SetActive(false);
		btnY.transform.Find("Price").GetComponent<UILabel>().text = gdsVO.PriceString;

		EventDelegate.Set(btnY.onClick, BuyDiamond);

		m_nScene = 99;
	}
}
