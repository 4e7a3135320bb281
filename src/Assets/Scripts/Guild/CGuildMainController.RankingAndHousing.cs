/*
 * Runs the guild battle ranking list, the guild building-theme shop and a hero detail popup.
 * Server results arrive in the handler methods as string-array lists or value objects. Each
 * handler reuses existing grid children by index, instantiates a prefab for each extra row,
 * destroys surplus trailing children and calls UIGrid.Reposition. Rows store their keys in
 * colon-separated GameObject names, which the click handlers parse back with Split(':'). Shared
 * state includes m_nScene, the pending theme choice m_nSelectedBdCd/m_nSelectedBdNo and the
 * loading indicator m_trnfIndc, which request methods show and handlers hide.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using LitJson;

public partial class CGuildMainController : MonoBehaviour {

	/// <summary>
	/// list[0][0] holds the guild's own rank, where "-1" shows as "--". list[1] must exist because
	/// its first field picks the mode: guild rows start at index 1, and member rows start at index
	/// 2.
	/// </summary>
	private void GetGuildBtlRank30FinishHandler(List<string[]> list)
	{
		Transform trnfContent = m_trnfGB.Find("Bg/Sprite/TabSprite3");
		Transform trnfPanel = trnfContent.Find("Panel/Grid");
		UIGrid uiGrid = trnfPanel.GetComponent<UIGrid>();
		// Read once before any instantiation, so the trimming below compares against the rows that
		// existed before this refresh.
		int childCount = trnfPanel.childCount;

		// 순위정보
		Transform trnfRank = trnfContent.Find ("GuildBattleRank");
		trnfRank.Find ("Nm").GetComponent<UILabel> ().text = m_guildVO.GuildName;
		trnfRank.Find ("Score").GetComponent<UILabel> ().text = string.Format ("{0}点", m_nTeamGP.ToString ()); 
		if( list[0][0] == "-1" ) 	trnfRank.Find ("Rank").GetComponent<UILabel> ().text = string.Format ("{0}位", "--");
		else	trnfRank.Find ("Rank").GetComponent<UILabel> ().text = string.Format ("{0}位", list [0] [0]);  
		trnfRank.Find ("Profile/Img").GetComponent<UISprite> ().spriteName = "emb_" + m_guildVO.Emblem; 

		if( list[1][0] != string.Empty ) // 길드 순위
		{
			for (int i = 1; i < list.Count; i++) 
			{
				string[] str = list [i];

				Transform trnfPrf = null;
				// Row i fills child i-1. With 3 existing children and list.Count 6, rows 1-3 reuse
				// children 0-2, and rows 4-5 get new prefab instances.
				if (i-1 < childCount) 
				{
					trnfPrf = trnfPanel.GetChild (i - 1);
				} else 
				{
					trnfPrf = (Instantiate (m_trnfBtlRankPrf, trnfPanel.position, Quaternion.identity) as Transform);
					// Parenting can change the instance's scale, so it is reset to 1 to match the
					// grid.
					trnfPrf.parent = trnfPanel;                                              
					trnfPrf.localScale = new Vector3 (1f, 1f, 1f);
				}

				// "0000#" pads the index to five digits (1 -> "00001"), so the names compare in
				// list order. The text after the second colon is str[1].
				trnfPrf.name = i.ToString ("0000#") + ":GuildBtlRankItem:" + str [1];


				trnfPrf.Find ("Rank").GetComponent<UILabel> ().text = string.Format ("{0}位", i.ToString ()); 
				trnfPrf.Find ("Profile/Img").GetComponent<UISprite> ().spriteName = "emb_" + str [4];
				trnfPrf.Find ("Nm").GetComponent<UILabel> ().text = str [2];
				trnfPrf.Find ("Score").GetComponent<UILabel> ().text = string.Format ("{0}点", str [7]);
								
				trnfPrf.Find ("Button").gameObject.SetActive (true);
				UIButton btn = trnfPrf.Find ("Button").GetComponent<UIButton> ();
				// Removing before adding keeps a reused row from collecting a second VisitGuild
				// delegate on every refresh.
				EventDelegate.Remove (btn.onClick, VisitGuild);
				EventDelegate.Add (btn.onClick, VisitGuild);
			}

			// 마이너스 수가 발생 할 때 마지막에 생성된 객체를 지운다.
			if (childCount > list.Count) 
			{
				// Trailing children are removed from the last one backwards, so each GetChild
				// index is still valid. DestroyImmediate lets Reposition see the removal in this
				// same frame.
				int nDelNum = childCount - list.Count;
				for (int i = 0; i < nDelNum; i++) 
				{
					Transform trnfMinus = trnfPanel.GetChild (childCount - (i + 1));
					DestroyImmediate (trnfMinus.gameObject); // 즉시 해제
				}
			}
			// Lays the children out again after they were filled and trimmed.
			uiGrid.Reposition ();
		}
		else // 개인 순위
		{
			// gp 비우기
			trnfRank.Find ("Score").GetComponent<UILabel> ().text = "--"; 

			// In member mode, list index i fills child i-2 and is shown as rank i-1. For example,
			// index 2 becomes child 0 labelled "1位".
			for (int i = 2; i < list.Count; i++) 
			{
				
				string[] str = list [i];

				Transform trnfPrf = null;
				if (i - 2 < childCount) 
				{
					trnfPrf = trnfPanel.GetChild (i - 2);
				} else 
				{
					trnfPrf = (Instantiate (m_trnfBtlMemPrf, trnfPanel.position, Quaternion.identity) as Transform);
					trnfPrf.parent = trnfPanel;                                              
					trnfPrf.localScale = new Vector3 (1f, 1f, 1f);
				}

				trnfPrf.name = i.ToString ("0000#") + ":GuildBtlRankItem:" +str [1];


				// 이미지(지정이미지가 없을 경우 기본 이미지가 있음)
				string imageUrl = str[4];
				// An empty URL or the literal "null" keeps the default image. Any other URL hides
				// the framed default image and loads the texture asynchronously through the
				// LoadImage coroutine.
				if (imageUrl == string.Empty || imageUrl == "null") {
					trnfPrf.Find ("Profile/Img").gameObject.SetActive (true);
				} else {
					trnfPrf.Find ("Profile/Fr/Img").gameObject.SetActive (false);
					trnfPrf.Find ("Profile/Fr/Texture").gameObject.SetActive (true);
					StartCoroutine(LoadImage(trnfPrf.Find ("Profile/Fr/Texture").GetComponent<UITexture>(), imageUrl));
				}
					
				// 유저명
				trnfPrf.Find ("Nm").GetComponent<UILabel> ().text = str [2];

				// An empty first field means the row has no account number, so both score and rank
				// show "--".
				if (str [0] == string.Empty) 
					trnfPrf.Find ("Score").GetComponent<UILabel> ().text = "--";
				else 
					trnfPrf.Find ("Score").GetComponent<UILabel> ().text = string.Format ("{0}点", str [4]) + " / " + string.Format ("{0}回", str [4]); 
				
				if(str[0] == string.Empty) 
					trnfPrf.Find ("Rank").GetComponent<UILabel> ().text = "--";
				else
					trnfPrf.Find ("Rank").GetComponent<UILabel> ().text = string.Format ("{0}位", (i-1).ToString ()); 

				// The && short-circuit keeps an empty field from reaching long.Parse. The current
				// account's own row hides the visit button. Other rows hide the "My" marker and
				// get a single VisitGuild delegate.
				if (str [0] != string.Empty && long.Parse (str [0]) == CGameProxy.Instance.AccountNo) {
					trnfPrf.Find ("Button").gameObject.SetActive (false);		
				} else {
					trnfPrf.Find ("My").gameObject.SetActive (false);
					trnfPrf.Find ("Button").gameObject.SetActive (true);
					UIButton btn = trnfPrf.Find ("Button").GetComponent<UIButton> ();
					EventDelegate.Remove (btn.onClick, VisitGuild);
					EventDelegate.Add (btn.onClick, VisitGuild);
				}
			}

			// 마이너스 수가 발생 할 때 마지막에 생성된 객체를 지운다.
			if (childCount > list.Count - 2) 
			{
				// Member rows need list.Count-2 children. With childCount 8 and list.Count 7, five
				// rows are filled and the last 3 children are destroyed.
				int nDelNum = childCount - (list.Count - 2);
				for (int i = 0; i < nDelNum; i++) 
				{
					Transform trnfMinus = trnfPanel.GetChild (childCount - (i + 1));
					DestroyImmediate (trnfMinus.gameObject); // 즉시 해제
				}
			}
			uiGrid.Reposition ();
		}

		// Hides the loading indicator now that the list is drawn.
		m_trnfIndc.gameObject.SetActive(false);
	}

	// 멤버 영웅정보 팝업창
	public void SelectHeroHandler()
	{
		// The third colon-separated field of the clicked trigger's name is the hero number.
		// int.Parse throws if that field is missing or not numeric.
		string strGuId = (UIEventTrigger.current).name;
		int pHeroNo = int.Parse(strGuId.Split(':')[2]);
		
		m_nSelectHeroNo = pHeroNo;

		for (int i = 0; i < m_heroList.Count; i++) {
			if (m_heroList[i].HeroNo == pHeroNo) {
				// Clears the hero's new flag and its badge before the popup opens. The loop stops
				// at the first matching hero.
				m_heroList[i].IsNew = false;
				(UIEventTrigger.current).transform.Find("Charc/New").gameObject.SetActive(false);
				
				OpenHeroInfo(m_heroList[i]);
				break;
			}
		}
	}

	/// <summary>
	/// Saves the current scene so CloseHeroInfo can restore it, then switches to scene 15 while the
	/// popup is open.
	/// </summary>
	public void OpenHeroInfo( CHeroVO heroVO )
	{
		m_nOldScene = m_nScene;
		m_nScene = 15;
		
		int heroNo = heroVO.HeroNo;
		
		Transform trnfBg = m_trnfGB.Find("PanelHeroInfo/Bg");
		
		DisplayHero(trnfBg.Find("Item/Charc"), heroVO, true );
		trnfBg.Find("Nm").GetComponent<UILabel>().text = heroVO.HeroName;
		trnfBg.Find("Lvl").GetComponent<UILabel>().text = "[E59909]Lv" + heroVO.Level + "[-]";
		UISlider uiSld = trnfBg.Find("Progress Bar").GetComponent<UISlider>();
		// At max level the bar's foreground is hidden and the label reads "Max". Otherwise a ratio
		// of 0 makes the bar transparent, and the label shows the ratio times 100 with up to two
		// decimals (0.4567 -> "45.67%").
		if (heroVO.Level >= heroVO.MaxLevel) {
			uiSld.transform.Find("Foreground").gameObject.SetActive(false);
			uiSld.transform.Find("Label").GetComponent<UILabel>().text = "Max";
		} else {
			uiSld.transform.Find("Foreground").gameObject.SetActive(true);
			if (heroVO.CurrentExperienceRatio > 0) {
				uiSld.alpha = 1f;
				uiSld.value = heroVO.CurrentExperienceRatio;
			} else {
				uiSld.alpha = 0f;
				uiSld.value = heroVO.CurrentExperienceRatio;
			}
			uiSld.transform.Find("Label").GetComponent<UILabel>().text = (heroVO.CurrentExperienceRatio * 100f).ToString("0.##") + "%";
		}
		
		
		// Each stat shows the base value (total minus equipment), followed by an NGUI colour tag
		// holding equipment plus bonus. With HP 1200, equipment 200 and bonus 50, the label reads
		// "1,000[E59909](+250)[-]". A missing equipment object counts as 0.
		int nEquipmentHp = (heroVO.EquipmentHp != null) ? heroVO.EquipmentHp.EquipmentValue : 0;
		trnfBg.Find("Hp/Label").GetComponent<UILabel>().text = (heroVO.InfoHealthPoint - nEquipmentHp).ToString("###,##0") +
			"[E59909](+" + (int)(nEquipmentHp + heroVO.InfoHealthPointInc) + ")[-]";
		
		int nEquipmentAp = (heroVO.EquipmentAp != null) ? heroVO.EquipmentAp.EquipmentValue : 0;
		trnfBg.Find("Ap/Label").GetComponent<UILabel>().text = (heroVO.OriginAttackPoint - nEquipmentAp).ToString("###,##0") +
			"[E59909](+" + (int)(nEquipmentAp + heroVO.InfoOriginAttackPointInc) +")[-]";
		
		int nEquipmentDp = (heroVO.EquipmentDp != null) ? heroVO.EquipmentDp.EquipmentValue : 0;
		trnfBg.Find("Dp/Label").GetComponent<UILabel>().text = (heroVO.OriginDefencePoint - nEquipmentDp).ToString("###,##0") +
			"[E59909](+" + (int)(nEquipmentDp + heroVO.InfoOriginDefencePointInc) + ")[-]";

		DisplayHeroEquipment( heroVO );

		bool bFind = false;
		// Null deck slots are skipped. A hero found in the guild battle deck shows ButtonExit, and
		// any other hero shows ButtonApp.
		for (int i = 0; i < CGameProxy.Instance.GuildBattleDeck.Length; i++) {
			if (CGameProxy.Instance.GuildBattleDeck[i]!=null && CGameProxy.Instance.GuildBattleDeck[i].HeroNo == heroVO.HeroNo) {
				bFind = true;
				break;
			}
		}
		if (bFind ) {
			trnfBg.Find("ButtonApp").gameObject.SetActive(false);
			trnfBg.Find("ButtonExit").gameObject.SetActive(true);
		} else {
			trnfBg.Find("ButtonApp").gameObject.SetActive(true);
			trnfBg.Find("ButtonExit").gameObject.SetActive(false);
		}

		m_trnfGB.Find("PanelHeroInfo").gameObject.SetActive(true);
	}


	public void OpenHousingPopup()
	{
		m_nScene = 18;
		
		// The clicked button's parent is named "BD:ii:code" by GetGuildBdRenewInfoFinishHandler,
		// so the third field is the building code sent with the request.
		int nGuDbName = int.Parse(((UIButton.current).transform.parent).name.Split(':')[2]);
		
		Transform trnfTabScreen = m_trnfPnlShopSprt.parent.Find("PanelShop");
		TweenScale tweenScale = trnfTabScreen.GetComponent< TweenScale >();
		tweenScale.PlayForward();
		// The tween is enabled after PlayForward so it actually runs. The indicator stays on until
		// the theme data has been rendered.
		tweenScale.enabled = true;
		TweenAlpha tweenAlpha = trnfTabScreen.GetComponent< TweenAlpha >();
		tweenAlpha.PlayForward();
		tweenAlpha.enabled = true;
		trnfTabScreen.gameObject.SetActive(true);
		m_trnfIndc.gameObject.SetActive(true);

		// When m_nGrd is nonzero, the panel's ButtonApp is disabled.
		if( m_nGrd != 0 )
		{
			trnfTabScreen.Find("Sprite/ButtonApp").GetComponent<UIButton>().isEnabled = false;
		}

		CGameProxy.Instance.GetGuildBdThemeInfo (nGuDbName);
	}

	public void CloseHousingPopup()
	{
		m_nScene = 17;

		Transform trnfPanelShop = m_trnfPnlShopSprt.parent.Find("PanelShop");
		TweenScale tweenScale = trnfPanelShop.GetComponent< TweenScale >();
		tweenScale.PlayReverse();
		tweenScale.enabled = true;
		TweenAlpha tweenAlpha = trnfPanelShop.GetComponent< TweenAlpha >();
		tweenAlpha.PlayReverse();
		tweenAlpha.enabled = true;

		Transform trnfGridContent = m_trnfPnlShopSprt.parent.Find("PanelShop/Sprite/Bg/Scroll View/Grid");
		// Clearing the pending choice turns UpdGuildBdThemePoss into a no-op until a new theme is
		// picked.
		m_nSelectedBdCd = 0;
		m_nSelectedBdNo = 0; 
		for(int i=0; i<trnfGridContent.childCount; i++ )
		{
			// Destroy is deferred to the end of the frame, so childCount stays constant during
			// this loop and every index remains valid.
			Destroy( trnfGridContent.GetChild(i).gameObject );
		}

		// 상점창 닫기전에 비품구입의 확인이 필요하다.
		if( m_trnfPnlShopSprt.Find("TabButton2").GetComponent<UIToggle>().value )
			CGameProxy.Instance.GetGuildBdRenewInfo();

		// The coroutine is started by name with the panel as its argument, which lets the
		// name-based StopCoroutine address it.
		StartCoroutine("StartClosePanel", trnfPanelShop);
	}

	// 가장 처음 창 CLOSE
	public void CloseShopPopup()
	{
		// Resets the shop flag and scene, and switches the toggle back to the first tab so the
		// next opening starts there. It then plays the closing tweens, restores the first tab
		// panel and redraws the castle.
		m_bShop = false;
		m_nScene = 0;
		m_trnfPnlShopSprt.Find("TabButton1").GetComponent<UIToggle>().value = true;

		Transform trnfSub = m_trnfRoot.Find("PanelShopInfo");
		TweenScale tweenScale = trnfSub.GetComponent< TweenScale >();
		tweenScale.PlayReverse();
		tweenScale.enabled = true;
		TweenAlpha tweenAlpha = trnfSub.GetComponent< TweenAlpha >();
		tweenAlpha.PlayReverse();
		tweenAlpha.enabled = true;

		StartCoroutine("StartClosePanel", trnfSub);
		m_trnfPnlShopSprt.Find("TapPanel2").gameObject.SetActive(false);
		m_trnfPnlShopSprt.Find("TapPanel1").gameObject.SetActive(true);

		DisplayGuildCastle ();
	}
	
	public void SelectShopTabHandler()
	{
		// The tab index is the last character of the button name minus one, so "TabButton2" gives
		// 1. That case also requests fresh building data.
		int nIdx = int.Parse( (UIButton.current).name.Substring( (UIButton.current).name.Length-1 ) ) - 1;
		switch( nIdx ) 
		{
		case 0:
			m_trnfPnlShopSprt.Find("TapPanel2").gameObject.SetActive(false);
			m_trnfPnlShopSprt.Find("TapPanel1").gameObject.SetActive(true);
			break;
		case 1:
			m_trnfPnlShopSprt.Find("TapPanel1").gameObject.SetActive(false);
			m_trnfPnlShopSprt.Find("TapPanel2").gameObject.SetActive(true);
			CGameProxy.Instance.GetGuildBdRenewInfo();
			break;
		}
	}


	/// <summary>
	/// sList runs parallel to gdVO and needs at least as many entries. The OpenHousingPopup
	/// listener is attached only when a row is created, so reused rows keep a single listener.
	/// </summary>
	public void GetGuildBdRenewInfoFinishHandler(List<CGuildBdVO> gdVO, List<string[]> sList)
	{
		m_guildVO.BdList = gdVO;

		Transform trnfContent = m_trnfPnlShopSprt.Find("TapPanel2/Bg/Scroll View/Grid");
		UIGrid uigridContent = trnfContent.GetComponent< UIGrid >();
		int childCount = trnfContent.childCount;

		for (int i = 0; i < m_guildVO.BdList.Count; i++) 
		{
			Transform trnfItem = null;
			if (i < childCount) 
			{
				trnfItem = trnfContent.GetChild (i);
			} else 
			{
				trnfItem = (Instantiate (m_trnfGShopPrf, trnfContent.position, Quaternion.identity) as Transform);
				trnfItem.parent = trnfContent;                                              
				trnfItem.localScale = new Vector3 (1f, 1f, 1f);
				EventDelegate.Add( trnfItem.Find ("ButtonEquip").GetComponent<UIButton> ().onClick, OpenHousingPopup ); 
			}

			// For example, i=3 and code 12 give "BD:03:12", which OpenHousingPopup later splits.
			trnfItem.name = "BD:" + i.ToString("0#") + ":" + m_guildVO.BdList[i].BuildingCode;
			DisplayGuildBuildingShop( trnfItem, m_guildVO.BdList[i], sList[i]  );
		}

		// 마이너스 수가 발생 할 때 마지막에 생성된 객체를 지운다.
		if (childCount > gdVO.Count) 
		{
			int nDelNum = childCount - gdVO.Count;
			for (int i = 0; i < nDelNum; i++) 
			{
				Transform trnfMinus = trnfContent.GetChild (childCount - (i + 1));
				DestroyImmediate (trnfMinus.gameObject); // 즉시 해제
			}
		}

		uigridContent.Reposition();
		m_trnfIndc.gameObject.SetActive(false);
	}


	/// <summary>
	/// Row fields: [0] and [1] match a theme's BuildingdCode and BuildingdNumber, [2] is the
	/// caption, [3] the required HQ level and [4] the diamond price. The first nIdx entries of
	/// themeVOlist mark themes already bought. Later entries mark themes drawn with the checked
	/// style.
	/// </summary>
	private void GetGuildBdThemeInfoHandler( List<string[]> sList, List<CGuildBdThemeVO> themeVOlist, int nIdx )
	{
		m_trnfPnlShopSprt.parent.Find("PanelShop/Sprite/Bg/Top/Sprite/Label").GetComponent<UILabel>().text = CGameProxy.Instance.CurrentDiamond.ToString("#,##0");

		Transform trnfContent = m_trnfPnlShopSprt.parent.Find("PanelShop/Sprite/Bg/Scroll View/Grid");
		CGuildBdVO pBdVO = m_guildVO.GetGuildBdInfo (5); // 테마 구입 가능 여부는 길드 본부 Level로 판단.
		UIGrid uigridContent = trnfContent.GetComponent< UIGrid >();
		int childCount = trnfContent.childCount;

		// The level taken from the first row's building picks the sprite variant for every item.
		int nLv = m_guildVO.GetGuildBdInfo( int.Parse(sList[0][0]) ).Level;

		for (int i = 0; i < sList.Count; i++) 
		{
			Transform trnfItem = null;
			if (i < childCount) 
			{
				trnfItem = trnfContent.GetChild (i);
			} else 
			{
				trnfItem = (Instantiate (m_trnfShopItemPrf, trnfContent.position, Quaternion.identity) as Transform);
				trnfItem.parent = trnfContent;                                              
				trnfItem.localScale = new Vector3 (1f, 1f, 1f);
				
				// Content is written only for newly created rows. CloseHousingPopup destroys every
				// row, so each opening starts from an empty grid.
				trnfItem.Find("Label").GetComponent<UILabel> ().text = sList [i] [2]; 
				
				Transform spriteBg = trnfItem.Find("SpriteBg");
				UISprite uiPicture = spriteBg.Find("Sprite").GetComponent< UISprite >();
				int nBdCd = int.Parse( sList [i] [1] );
				// Code 7 loads atlas "UIGuildBd07", while code 0 uses "UIGuildBd". Field [0] 3
				// with level 2 then gives sprite "07_bd_3_2".
				string strFileName = "UIGuildBd" + nBdCd.ToString("0#");
				if( nBdCd == 0 ) strFileName = "UIGuildBd";

				uiPicture.atlas = m_bdlBd.Load(strFileName, typeof(UIAtlas)) as UIAtlas;
				uiPicture.spriteName = string.Format("{0}_bd_{1}_{2}", nBdCd.ToString("00"), int.Parse(sList [i] [0]), nLv );
				
				spriteBg.Find("Button230").gameObject.SetActive(true);
				spriteBg.Find("GuildBg").gameObject.SetActive(false);

				trnfItem.GetComponent< UISprite >().spriteName = "bg";
				spriteBg.GetComponent< UISprite >().spriteName = "bg_2";
				spriteBg.Find("GuildBg").GetComponent< UISprite >().spriteName = "bg_2";
				trnfItem.Find("Sprite").GetComponent< UISprite >().spriteName = "bg_3";
				trnfItem.Find("Check").gameObject.SetActive(false);
				
				// 길드본부 Lv이 모자라는 경우 버튼 비활성
				if( pBdVO.Level >= int.Parse( sList [i] [3] ) ){
					EventDelegate.Add(spriteBg.Find("Button230").GetComponent<UIButton>().onClick, AddGuildBdThemePoss);
					spriteBg.Find("Button230/Dia").GetComponent<UILabel>().text = "x" + sList [i] [4]; 
				}
				else{
					Transform trnfBtn = spriteBg.Find("Button230");
					trnfBtn.Find("Sprite").gameObject.SetActive(false);
					trnfBtn.Find("Dia").gameObject.SetActive(false);
					trnfBtn.Find("Lock").gameObject.SetActive(true);
					trnfBtn.Find("LockLabel").gameObject.SetActive(true);
					trnfBtn.Find("LockLabel").GetComponent<UILabel>().text = "Level " + sList [i] [3]; 
					trnfBtn.GetComponent<UIButton>().isEnabled = false;
				}

				for (int j=0; j<nIdx; j++)
				{
					if (int.Parse( sList [i] [0] ) == themeVOlist [j].BuildingdCode && int.Parse( sList [i] [1] ) == themeVOlist [j].BuildingdNumber)
					{
						spriteBg.Find("GuildBg/Buyername").GetComponent< UILabel >().text = themeVOlist [j].Nickname;
						
						// Number 0 is the default theme, so the buyer fields are replaced by the
						// default-theme label.
						if( int.Parse( sList [i] [1] ) == 0 ){
							spriteBg.Find("GuildBg/Buyername").gameObject.SetActive(false);
							spriteBg.Find("GuildBg/Buyer").gameObject.SetActive(false);
							spriteBg.Find("GuildBg/BasicLabel").gameObject.SetActive(true);
							spriteBg.Find("GuildBg/BasicLabel").GetComponent< UILabel >().text ="デフォルトのテーマです。"; 
						}

						// A theme already bought hides the buy button, shows the owner panel and
						// becomes selectable through SelectBdTheme.
						spriteBg.Find("Button230").gameObject.SetActive(false);
						spriteBg.Find("GuildBg").gameObject.SetActive(true);
						
						EventDelegate.Add(trnfItem.GetComponent< UIEventTrigger >().onClick, SelectBdTheme);

						for (int k=nIdx; k<themeVOlist.Count; k++)
						{
							if (int.Parse( sList [i] [0] ) == themeVOlist [k].BuildingdCode && int.Parse( sList [i] [1] ) == themeVOlist [k].BuildingdNumber)
							{
								trnfItem.GetComponent< UISprite >().spriteName = "bg_hero_2";
								spriteBg.GetComponent< UISprite >().spriteName = "bg_2_1";
								spriteBg.Find("GuildBg").GetComponent< UISprite >().spriteName = "bg_2_1";
								trnfItem.Find("Sprite").GetComponent< UISprite >().spriteName = "bg_3_1";
								trnfItem.Find("Check").gameObject.SetActive(true);
							}		
						}
					}
				}
			}

			// Every row is named "BD:code:number". The purchase, selection and apply paths look
			// rows up by exactly this name.
			trnfItem.name = "BD:" + sList [i] [0] + ":" + sList [i] [1];
			
		}
		
		// 마이너스 수가 발생 할 때 마지막에 생성된 객체를 지운다.
		if (childCount > sList.Count) 
		{
			int nDelNum = childCount - sList.Count;
			for (int i = 0; i < nDelNum; i++) 
			{
				Transform trnfMinus = trnfContent.GetChild (childCount - (i + 1));
				DestroyImmediate (trnfMinus.gameObject); // 즉시 해제
			}
		}
		
		uigridContent.Reposition ();
		
		
		m_trnfIndc.gameObject.SetActive(false);
	}


	// 건물 테마 구입하자
	public void AddGuildBdThemePoss()
	{
		// The button's parent is SpriteBg, and that parent's parent is the item, so the item's
		// name supplies the code and number.
		int BdCd = int.Parse( ((UIButton.current).transform.parent.parent).name.Split(':')[1] );
		int BdNo = int.Parse( ((UIButton.current).transform.parent.parent).name.Split(':')[2] );

		Transform trnfBtn = (UIButton.current).transform.parent;
		// The price is read from the label minus its leading "x", so "x300" gives 300.
		int Dollar = int.Parse ( trnfBtn.Find ("Button230/Dia").GetComponent<UILabel> ().text.Substring (1) );  

		// When the diamonds are short, only the alert is shown and no request is sent.
		if (CGameProxy.Instance.CurrentDiamond < Dollar)
		{
			Alert("ダイヤが不足しています。");
			return;	
		}

		m_trnfIndc.gameObject.SetActive(true);
		CGameProxy.Instance.AddGuildBdThemePoss(BdCd, BdNo);
	}

	private void AddGuildBdThemePossFinishHandler( List<CGuildBdThemeVO> themeVOlist )
	{
		Transform trnfContent = m_trnfPnlShopSprt.parent.Find("PanelShop/Sprite/Bg/Scroll View/Grid");

		m_trnfPnlShopSprt.parent.Find("PanelShop/Sprite/Bg/Top/Sprite/Label").GetComponent<UILabel>().text = CGameProxy.Instance.CurrentDiamond.ToString("#,##0");

		for (int i=0; i<themeVOlist.Count; i++)
		{
			// Rows are located by the "BD:code:number" name set in GetGuildBdThemeInfoHandler.
			// Find returns null when no row has that name.
			Transform trnfItem = trnfContent.Find ("BD:" + themeVOlist [i].BuildingdCode + ":" + themeVOlist [i].BuildingdNumber );
			Transform spriteBg = trnfItem.Find("SpriteBg");
			
			spriteBg.Find("GuildBg/Buyername").GetComponent< UILabel >().text = themeVOlist [i].Nickname;
			
			spriteBg.Find("Button230").gameObject.SetActive(false);
			spriteBg.Find("GuildBg").gameObject.SetActive(true);
			
			EventDelegate.Add(trnfItem.GetComponent< UIEventTrigger >().onClick, SelectBdTheme);
		}

		m_trnfIndc.gameObject.SetActive(false);
		Alert("テーマの購入に成功しました。");
	}

	
	// 건물 테마 선택
	public void SelectBdTheme() 
	{
		// Selection only happens when m_nGrd is 0. It records the choice and restyles the rows;
		// UpdGuildBdThemePoss is what sends it.
		if (m_nGrd != 0) return;
		
		m_nSelectedBdCd = int.Parse( ((UIEventTrigger.current).name.Split(':')[1])     );
		m_nSelectedBdNo = int.Parse(((UIEventTrigger.current).name.Split(':')[2])     );
		
		Transform trnfContent = m_trnfPnlShopSprt.parent.Find("PanelShop/Sprite/Bg/Scroll View/Grid");
		
		// Every row is reset to the normal style first, so only the chosen row ends up
		// highlighted.
		for (int i=0; i<trnfContent.childCount; i++) 
		{
			Transform	trnfItem = trnfContent.GetChild(i);
			Transform	spriteBg = trnfItem.Find("SpriteBg");
			
			trnfItem.GetComponent< UISprite >().spriteName = "bg";
			spriteBg.GetComponent< UISprite >().spriteName = "bg_2";
			spriteBg.Find("GuildBg").GetComponent< UISprite >().spriteName = "bg_2";
			trnfItem.Find("Sprite").GetComponent< UISprite >().spriteName = "bg_3";
			trnfItem.Find("Check").gameObject.SetActive(false);
		}
		
		Transform trnfSlctedItemTab = trnfContent.Find ("BD:" + m_nSelectedBdCd + ":" + m_nSelectedBdNo );
		Transform spriteBgTab = trnfSlctedItemTab.Find("SpriteBg");
		trnfSlctedItemTab.GetComponent< UISprite >().spriteName = "bg_hero_2";
		spriteBgTab.GetComponent< UISprite >().spriteName = "bg_2_1";
		spriteBgTab.Find("GuildBg").GetComponent< UISprite >().spriteName = "bg_2_1";
		trnfSlctedItemTab.Find("Sprite").GetComponent< UISprite >().spriteName = "bg_3_1";
		trnfSlctedItemTab.Find("Check").gameObject.SetActive(true);
	}


	// 건물 테마 장착
	public void UpdGuildBdThemePoss()
	{
		// The pair 0/0 means nothing is selected, which is the state after closing the popup or
		// applying a theme.
		if (m_nSelectedBdCd == 0 && m_nSelectedBdNo == 0) return;
		
		m_trnfIndc.gameObject.SetActive(true);
		CGameProxy.Instance.UpdGuildBdThemePoss(m_nSelectedBdCd, m_nSelectedBdNo);
	}

	private void UpdGuildBdThemePossFinishHandler( CGuildVO gdVO, CGuildBdVO bdVO, List<CGuildBdThemeVO> themeVOlist )
	{
		// Clears the pending choice, merges the returned guild and building data into m_guildVO,
		// resets all highlights, and then checks the rows whose code and number match the
		// building's code and Building value.
		m_nSelectedBdCd = 0;
		m_nSelectedBdNo = 0;

		Transform trnfContent = m_trnfPnlShopSprt.parent.Find("PanelShop/Sprite/Bg/Scroll View/Grid");
		
		// 데이터반영
		m_guildVO.Update (gdVO);
		CGuildBdVO pBdVO = m_guildVO.GetGuildBdInfo (bdVO.BuildingCode);
		pBdVO.Update (bdVO);
		
		// 버튼 하이라이트
		for (int i=0; i<trnfContent.childCount; i++) {
			Transform	trnfItem = null;
			trnfItem = trnfContent.GetChild(i);
			Transform	spriteBg = trnfItem.Find("SpriteBg");
			
			trnfItem.GetComponent< UISprite >().spriteName = "bg";
			spriteBg.GetComponent< UISprite >().spriteName = "bg_2";
			spriteBg.Find("GuildBg").GetComponent< UISprite >().spriteName = "bg_2";
			trnfItem.Find("Sprite").GetComponent< UISprite >().spriteName = "bg_3";
			trnfItem.Find("Check").gameObject.SetActive(false);
		}
		
		for (int i=0; i<themeVOlist.Count; i++) {
			if (bdVO.BuildingCode == themeVOlist [i].BuildingdCode && bdVO.Building == themeVOlist [i].BuildingdNumber)
			{
				Transform	trnfItem = trnfContent.Find ("BD:" + themeVOlist [i].BuildingdCode + ":" + themeVOlist [i].BuildingdNumber );
				
				Transform	spriteBg = trnfItem.Find("SpriteBg");
				trnfItem.GetComponent< UISprite >().spriteName = "bg_hero_2";
				spriteBg.GetComponent< UISprite >().spriteName = "bg_2_1";
				spriteBg.Find("GuildBg").GetComponent< UISprite >().spriteName = "bg_2_1";
				trnfItem.Find("Sprite").GetComponent< UISprite >().spriteName = "bg_3_1";
				trnfItem.Find("Check").gameObject.SetActive(true);
			}
		}
		
		Alert("テーマが適用されました。");
		
		m_trnfIndc.gameObject.SetActive(false);
	}

	// 영웅 표시
	public void DisplayHero(Transform trnfCharc, CHeroVO heroVO, bool bStt) {
		// Frame
		int nDepth = trnfCharc.parent.GetComponent< UISprite >().depth;
		// All depths are relative to the parent sprite. With a parent depth of 10, the portrait is
		// 11, the level 12, the deck badge 13, the frame 29 and the stars 30-36, so the stars draw
		// above the frame.
		trnfCharc.parent.Find("Frame").GetComponent<UISprite>().spriteName = "team_slot_fram_" + heroVO.AttributeType;
		
		// Image
		UISprite uiSpriteCharc = trnfCharc.GetComponent<UISprite>();
		// The atlas is chosen by the first three characters of ImageName, which must therefore be
		// at least three long.
		uiSpriteCharc.atlas = m_bundleUIChar.Load("UICharacter" + heroVO.ImageName.Substring(0, 3), typeof(UIAtlas)) as UIAtlas;
		uiSpriteCharc.spriteName = heroVO.ImageName;
		uiSpriteCharc.depth = nDepth + 1;
		
		// New 표시
		trnfCharc.Find("New").gameObject.SetActive( heroVO.IsNew );
		
		// 레벨
		trnfCharc.Find("Lv").gameObject.SetActive(true);
		UILabel uiLabelGrade = trnfCharc.Find("Lv").GetComponent<UILabel>();
		uiLabelGrade.text = "Lv" + heroVO.Level;
		uiLabelGrade.depth = nDepth + 2;
		
		// ギル戦・チーム戦
		Transform trnfUnit = trnfCharc.Find("Num1");
		trnfUnit.gameObject.SetActive(false);
		trnfCharc.Find("Num1").gameObject.SetActive(false);
		// bStt decides whether the deck badge may appear at all. When it is set, the badge shows
		// if the hero is in the guild battle deck or the team battle deck.
		if( bStt )
		{
			if( IsGuildBtlDeck(heroVO.HeroNo) || IsTeamBtlDeck(heroVO.HeroNo) )
			{
				trnfUnit.gameObject.SetActive(true);
				trnfUnit.GetComponent<UISprite>().spriteName = "team_adventure";
				trnfUnit.GetComponent<UISprite>().depth = nDepth + 3;
			}
		}
		
		// 강화 별
		for (int i=0; i< 7; i++){
			// There are seven star slots, S1 to S7. With MaxEnchant 5 and Enchant 3, S1-S3 are
			// filled, S4-S5 show the empty star, and S6-S7 are hidden.
			Transform trnfStar = trnfCharc.Find("S" + (i+1));
			
			if (i < heroVO.MaxEnchant) {
				trnfStar.gameObject.SetActive(true);
				
				UISprite uispStar = trnfStar.GetComponent<UISprite>();
				uispStar.depth = nDepth + 20 + i;
				if (i < heroVO.Enchant) {
					uispStar.spriteName = "ico_star";
				} else {
					uispStar.spriteName = "ico_star_bg";
				}
			} else {
				trnfStar.gameObject.SetActive(false);
			}
		}
		trnfCharc.parent.Find("Frame").GetComponent<UISprite>().depth = nDepth + 19;
		
	}

	// 닫기
	public void CloseHeroInfo()
	{
		// Restores the scene that OpenHeroInfo saved before it switched to 15.
		m_nScene = m_nOldScene;
		
		m_trnfGB.Find("PanelHeroInfo").gameObject.SetActive(false);
	}
}
