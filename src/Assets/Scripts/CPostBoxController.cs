/*
 * Drives the post box screen, where the player claims rewards mailed to them, split across four
 * tabs by item code: codes 20002, 30001 and 10000 each get their own tab, and every other code
 * goes to the fourth. Start subscribes to CGameProxy events and asks it for the post list. The
 * proxy answers through GetPostBoxListFinishHandler, which rebuilds the grid for the selected tab
 * from the proxy's PostItemList. Claiming one post (ReceiveItem) or a whole tab (ReceiveAllItems)
 * is also a request whose handler removes or rebuilds cells, then shows either the acquired-item
 * popup or the animated hero result. m_nSelTabIdx and m_receiveNo carry state from each request to
 * its handler.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CPostBoxController : MonoBehaviour {
	private const int N_PG_MX = 6;
	
	// Cashed Objects
	private Transform			m_trnfTopUI;
	private Transform			m_trnfRoot;
	private Transform			m_trnfGrid;
	/// <summary>
	/// Busy overlay, shown while a receive request is pending and hidden by that request's finish
	/// handler.
	/// </summary>
	private Transform			m_trnfIndc;
	private Transform			m_trnfItemPrf;
	private Transform			m_trnfRslt;
	private Transform			m_trnfSmmnPrf;
	/// <summary>
	/// One reusable grid per tab: grid1 for code 20002, grid2 for 30001, grid3 for 10000, grid4 for
	/// all other codes.
	/// </summary>
	private UIReuseGrid			m_grid1;
	private UIReuseGrid			m_grid2;
	private UIReuseGrid			m_grid3;
	private UIReuseGrid			m_grid4;
	/// <summary>
	/// 0 while the screen is interactive; the navigation methods set it to 99 so a later Escape
	/// press does not start a second scene load.
	/// </summary>
	private int					m_nScene;
	private AudioClip			m_auSmmnStart;
	private AudioClip			m_auSmmnResult;
	
	/// <summary>
	/// Index 0 to 3 of the tab on show; it starts at 0, so the first list fetched fills the first
	/// tab.
	/// </summary>
	private int					m_nSelTabIdx;
	
	/// <summary>
	/// Position in the current grid of the post being claimed, taken from the cell's name in
	/// ReceiveItem and used by ReceiveItemHandler to find the cell to remove; set to -1 for
	/// receive-all.
	/// </summary>
	private int					m_receiveNo = -1;
	/// <summary>
	/// Button that started a single claim, disabled during the request and re-enabled only when the
	/// server reports an error.
	/// </summary>
	private UIButton			m_uiBtnRcv;
	
	// Use this for initialization
	void Awake () {
		// Every later lookup is a path under "UI Root", so the scene must contain an object with
		// that exact name.
		m_trnfRoot = GameObject.Find("UI Root").transform;
		m_trnfTopUI = m_trnfRoot.Find("PopupWindow/TopUI");
		
		m_trnfGrid = m_trnfRoot.Find("PanelView/Grid1");
		m_trnfIndc = m_trnfRoot.Find("PanelIndicator");
		
		m_grid1 = m_trnfGrid.GetComponent<UIReuseGrid>();
		// All four grids build PostBoxCell cells from the PostBoxCellData items added in the
		// handlers.
		m_grid1.m_CellType = typeof(PostBoxCell);
		
		m_grid2 = m_trnfRoot.Find("PanelView/Grid2").GetComponent<UIReuseGrid>();
		m_grid2.m_CellType = typeof(PostBoxCell);
		
		m_grid3 = m_trnfRoot.Find("PanelView/Grid3").GetComponent<UIReuseGrid>();
		m_grid3.m_CellType = typeof(PostBoxCell);
		
		m_grid4 = m_trnfRoot.Find("PanelView/Grid4").GetComponent<UIReuseGrid>();
		m_grid4.m_CellType = typeof(PostBoxCell);
		
		m_trnfItemPrf = Resources.Load("PostItem", typeof(Transform)) as Transform;
		
		m_trnfRslt = m_trnfRoot.Find("PanelSelectResult");
	}
	
	// Use this for initialization
	void Start () {
		// Assets come from bundles held by CGameProxy, so these loads sit in Start rather than
		// Awake, after the cached UI references exist.
		AssetBundle bundle = CGameProxy.Instance.GetAssetBundle ("Effects001.unity3d");
		m_trnfSmmnPrf = (bundle.Load("enchant_FX", typeof(Transform))) as Transform;
		
		bundle = CGameProxy.Instance.GetAssetBundle ("Sounds001.unity3d");
		m_auSmmnStart = (bundle.Load("001_main_progress_001", typeof(AudioClip))) as AudioClip;
		m_auSmmnResult = (bundle.Load("001_main_summon_001", typeof(AudioClip))) as AudioClip;
		
		// Each handler subscribed here is removed in OnDestroy; subscribing again without removing
		// would run handlers on a destroyed screen.
		CGameProxy.Instance.UpdateResource += UpdateResourceHandler;
		CGameProxy.Instance.UpdateMessage += UpdateMessageHandler;
		CGameProxy.Instance.UpdatePostBox += UpdatePostBoxHandler;
		CGameProxy.Instance.GetPostBoxListFinish += GetPostBoxListFinishHandler;
		CGameProxy.Instance.GetPostBoxListReceiveFinish += ReceiveItemHandler;
		CGameProxy.Instance.ReceivePostAllItemsFinish += ReceivePostAllItemsFinishHandler;
		
		// Fills the top bar at once, then requests the post list; the grid is built only when
		// GetPostBoxListFinish fires.
		UpdateResourceHandler();
		GetPostBoxList();
		CGameProxy.Instance.GetNewPost();
	}
	
	void OnDestroy() {
		// The proxy may already be gone when the scene tears down, so unsubscribing is skipped in
		// that case.
		if(CGameProxy.Instance != null) {
			CGameProxy.Instance.ReceivePostAllItemsFinish -= ReceivePostAllItemsFinishHandler;
			CGameProxy.Instance.GetPostBoxListReceiveFinish -= ReceiveItemHandler;
			CGameProxy.Instance.GetPostBoxListFinish -= GetPostBoxListFinishHandler;
			CGameProxy.Instance.UpdatePostBox -= UpdatePostBoxHandler;
			CGameProxy.Instance.UpdateMessage -= UpdateMessageHandler;
			CGameProxy.Instance.UpdateResource -= UpdateResourceHandler;
		}
	}
	
	// Update is called once per frame
	void Update () {
		if(Input.GetKeyDown(KeyCode.Escape)) {
			PrevScene();
		}
	}

	public void PrevScene() {
		// Only state 0 acts, so Escape is ignored once a scene change has set m_nScene to 99.
		switch(m_nScene) {
		case 0:
			GoBack();
			break;
		}
	}
	
	/// <summary>
	/// Reuses one alert panel: it turns the panel on and replaces its label text, so a second alert
	/// overwrites the first.
	/// </summary>
	public void Alert(string sMsg) {
		Transform trnfAlert = m_trnfRoot.Find("PanelAlert");
		trnfAlert.gameObject.SetActive(true);
		UILabel label = trnfAlert.Find("Bg/Sprite/Label").GetComponent<UILabel>();
		label.text = sMsg;
	}
	
	public void CloseAlert() {
		Transform trnfAlert = m_trnfRoot.Find("PanelAlert");
		trnfAlert.gameObject.SetActive(false);
	}
	
	// Select Tab
	public void SelectTabHandler() {
		// Tab buttons encode their number after the first three characters of their name: a button
		// named Tab3 gives Substring(3) = "3", and 3 - 1 = index 2.
		SelectTab(int.Parse(UIButton.current.name.Substring(3)) - 1);
	}
	
	private void SelectTab(int nSelIdx) {
		// Shows only the selected grid, then refetches the list so the handler can rebuild that
		// grid from fresh data.
		m_nSelTabIdx = nSelIdx;
		switch(m_nSelTabIdx) {
		case 0:
			m_grid1.transform.gameObject.SetActive(true);
			m_grid2.transform.gameObject.SetActive(false);
			m_grid3.transform.gameObject.SetActive(false);
			m_grid4.transform.gameObject.SetActive(false);
			break;
		case 1:
			m_grid1.transform.gameObject.SetActive(false);
			m_grid2.transform.gameObject.SetActive(true);
			m_grid3.transform.gameObject.SetActive(false);
			m_grid4.transform.gameObject.SetActive(false);
			break;
		case 2:
			m_grid1.transform.gameObject.SetActive(false);
			m_grid2.transform.gameObject.SetActive(false);
			m_grid3.transform.gameObject.SetActive(true);
			m_grid4.transform.gameObject.SetActive(false);
			break;
		case 3:
			m_grid1.transform.gameObject.SetActive(false);
			m_grid2.transform.gameObject.SetActive(false);
			m_grid3.transform.gameObject.SetActive(false);
			m_grid4.transform.gameObject.SetActive(true);
			break;
		}
		
		GetPostBoxList();
	}
	
	// Get Post List
	private void GetPostBoxList() {
		CGameProxy.Instance.GetPostBoxList();
	}
	
	/// <summary>
	/// Rebuilds only the selected tab's grid, but scans the whole post list so the New badge on all
	/// four tabs stays current. Tabs 1 and 2 also show a quantity panel with their own icon, and
	/// tab 3 hides the claim-all button because ReceiveAllItems does not support it.
	/// </summary>
	private void GetPostBoxListFinishHandler(int nTot, string sRet, List<CHeroVO> heroList) {
		Transform trnfGet = m_trnfRoot.Find("Panel/ButtonAll");
		Transform trnfQnty = trnfGet.parent.Find("Qnty");
		
		if(m_nSelTabIdx == 0) {
			// A grid must be initialised before it is cleared or filled; ClearItem runs only when
			// the grid already has children.
			if(!m_grid1.IsInit()) {
				m_grid1.InitData(null);
			}
			if(m_grid1.transform.childCount != 0) {
				m_grid1.ClearItem(false);
			}
			trnfGet.gameObject.SetActive(true);
			trnfQnty.gameObject.SetActive(false);
		}
		else if(m_nSelTabIdx == 1) {
			if(!m_grid2.IsInit()) {
				m_grid2.InitData(null);
			}
			if(m_grid2.transform.childCount != 0) {
				m_grid2.ClearItem(false);
			}
			trnfGet.gameObject.SetActive(true);
			
			trnfQnty.gameObject.SetActive(true);
			trnfQnty.Find("Sprite").GetComponent<UISprite>().spriteName = "point";
		}
		else if(m_nSelTabIdx == 2) {
			if(!m_grid3.IsInit()) {
				m_grid3.InitData(null);
			}
			if(m_grid3.transform.childCount != 0) {
				m_grid3.ClearItem(false);
			}
			trnfGet.gameObject.SetActive(true);
			
			trnfQnty.gameObject.SetActive(true);
			trnfQnty.Find("Sprite").GetComponent<UISprite>().spriteName = "magic";
		}
		else {
			if(!m_grid4.IsInit()) {
				m_grid4.InitData(null);
			}
			if(m_grid4.transform.childCount != 0) {
				m_grid4.ClearItem(false);
			}
			trnfGet.gameObject.SetActive(false);
			trnfQnty.gameObject.SetActive(false);
		}
		
		// Counts cells added to this tab; each cell's Index is this running count, not its
		// position in PostItemList. For example, codes [20002, 10000, 20002] on tab 0 give cells 0
		// and 1 and turn on the Tab1 and Tab3 badges.
		int nIdx = 0;
		
		bool bNew1 = false;
		bool bNew2 = false;
		bool bNew3 = false;
		bool bNew4 = false;
		for(int i = 0; i < CGameProxy.Instance.PostItemList.Count; i++) {
			if(!bNew1 && CGameProxy.Instance.PostItemList[i].ItemCode == 20002) {	// Wing
				bNew1 = true;
			}
			if(!bNew2 && CGameProxy.Instance.PostItemList[i].ItemCode == 30001) {	// Social Point
				bNew2 = true;
			}
			if(!bNew3 && CGameProxy.Instance.PostItemList[i].ItemCode == 10000) {	// Crystal
				bNew3 = true;
			}
			// The fourth tab takes any code that is not one of the three fixed codes, so its
			// condition must mirror the three checks above.
			if(!bNew4 && CGameProxy.Instance.PostItemList[i].ItemCode != 20002 && CGameProxy.Instance.PostItemList[i].ItemCode != 30001 && CGameProxy.Instance.PostItemList[i].ItemCode != 10000) {	// Hero
				bNew4 = true;
			}
			
			if(m_nSelTabIdx == 0 && CGameProxy.Instance.PostItemList[i].ItemCode == 20002) {
				PostBoxCellData item = new PostBoxCellData();
				item.Index = nIdx;
				item.postItemVO = CGameProxy.Instance.PostItemList[i];
				item.onClickReceive = new EventDelegate(this, "ReceiveItem");
				
				nIdx++;
				
				m_grid1.AddItem(item, false);
			}
			else if(m_nSelTabIdx == 1 && CGameProxy.Instance.PostItemList[i].ItemCode == 30001) {
				PostBoxCellData item = new PostBoxCellData();
				item.Index = nIdx;
				item.postItemVO = CGameProxy.Instance.PostItemList[i];
				item.onClickReceive = new EventDelegate(this, "ReceiveItem");
				
				nIdx++;
				
				m_grid2.AddItem(item, false);
			}
			else if(m_nSelTabIdx == 2 && CGameProxy.Instance.PostItemList[i].ItemCode == 10000) {
				PostBoxCellData item = new PostBoxCellData();
				item.Index = nIdx;
				item.postItemVO = CGameProxy.Instance.PostItemList[i];
				item.onClickReceive = new EventDelegate(this, "ReceiveItem");
				
				nIdx++;
				
				m_grid3.AddItem(item, false);
			}
			else if(m_nSelTabIdx == 3 && CGameProxy.Instance.PostItemList[i].ItemCode != 20002 && CGameProxy.Instance.PostItemList[i].ItemCode != 30001 && CGameProxy.Instance.PostItemList[i].ItemCode != 10000) {
				PostBoxCellData item = new PostBoxCellData();
				item.Index = nIdx;
				item.postItemVO = CGameProxy.Instance.PostItemList[i];
				item.onClickReceive = new EventDelegate(this, "ReceiveItem");
				
				nIdx++;
				
				m_grid4.AddItem(item, false);
			}
		}
		
		// With no matching posts, the empty-box notice appears instead of an empty grid.
		if(nIdx == 0) {
			m_trnfRoot.Find("Panel/NoPost").gameObject.SetActive(true);
		}
		else {
			m_trnfRoot.Find("Panel/NoPost").gameObject.SetActive(false);
		}
		
		if(m_nSelTabIdx == 0) {
			// Cells are refreshed once, after every item has been added.
			m_grid1.UpdateAllCellData();
		}
		else if(m_nSelTabIdx == 1) {
			m_grid2.UpdateAllCellData();
			// "#,##0" adds thousands separators, so 1234 shows as "1,234/500".
			trnfQnty.Find("Label").GetComponent<UILabel>().text = CGameProxy.Instance.SummonPoint.ToString("#,##0") + "/500";
		}
		else if(m_nSelTabIdx == 2) {
			m_grid3.UpdateAllCellData();
			
			int nCrystal = 0;
			CItemVO itemVO = CGameProxy.Instance.GetItemVO(10000);
			if(itemVO != null) {
				nCrystal = itemVO.Count;
			}
			// Shows the crystal item count against the account level's limit; a missing item
			// record counts as 0.
			trnfQnty.Find("Label").GetComponent<UILabel>().text = nCrystal.ToString("#,##0") + "/" + CGameProxy.Instance.AccountLevelVO.MaxMagicCount.ToString("#,##0");
		}
		else {
			m_grid4.UpdateAllCellData();
		}
		
		Transform trnfInbox = m_trnfRoot.Find("Panel");
		trnfInbox.Find("Tab1/New").gameObject.SetActive(bNew1);
		trnfInbox.Find("Tab2/New").gameObject.SetActive(bNew2);
		trnfInbox.Find("Tab3/New").gameObject.SetActive(bNew3);
		trnfInbox.Find("Tab4/New").gameObject.SetActive(bNew4);
	}
	
	public void ReceiveItem() {
		// The clicked button's parent name holds colon-separated fields. Field 0 is the cell
		// position, kept for the handler, and field 2 is the post number sent to the server; for
		// example "003:x:1234" gives m_receiveNo 3 and post 1234.
		string[] fromData = UIButton.current.transform.parent.name.Split(new char[] {':'});
		
		m_receiveNo = int.Parse(fromData[0]);
		int nPostNo = int.Parse(fromData[2]);
		
		m_uiBtnRcv = UIButton.current;
		// Disabling the button stops a second claim of the same post while the request is pending.
		m_uiBtnRcv.isEnabled = false;
		
		m_trnfIndc.gameObject.SetActive(true);
		
		CGameProxy.Instance.ReceiveItems(nPostNo.ToString()); // 사용번호
	}
	
	/// <summary>
	/// Handles a single claim. A non-empty sRet is first checked for four error patterns, and each
	/// shows an alert and returns with the cell left in place. If none match, the same sRet is
	/// parsed later as "code:count:name" for the acquisition popup.
	/// </summary>
	private void ReceiveItemHandler(int nTot, string sRet, List<CHeroVO> heroList, int nAlarm) {
		m_trnfIndc.gameObject.SetActive(false);
		
		if(sRet != string.Empty) {
			m_uiBtnRcv.isEnabled = true;
			if(sRet.IndexOf("30001:-14") > -1) {
				Alert("ポイントがいっぱいです。");
				return;
			}
			else if(sRet.IndexOf(":-11") > -1) {
				Alert("ヒーロースロットがいっぱいです。");
				return;
			}
			else if(sRet.IndexOf("10000:-15") > -1) {
				Alert("スロットがいっぱいです。");
				return;
			}
			else if(sRet.IndexOf(":-16") > -1) {
				Alert("チケットスロットがいっぱいです。");
				return;
			}
		}
		
		// Badges are recomputed from the proxy's current PostItemList after the claim.
		bool bNew1 = false;
		bool bNew2 = false;
		bool bNew3 = false;
		bool bNew4 = false;
		for(int i = 0; i < CGameProxy.Instance.PostItemList.Count; i++) {
			if(!bNew1 && CGameProxy.Instance.PostItemList[i].ItemCode == 20002) {	// Wing
				bNew1 = true;
			}
			if(!bNew2 && CGameProxy.Instance.PostItemList[i].ItemCode == 30001) {	// Social Point
				bNew2 = true;
			}
			if(!bNew3 && CGameProxy.Instance.PostItemList[i].ItemCode == 10000) {	// Crystal
				bNew3 = true;
			}
			if(!bNew4 && CGameProxy.Instance.PostItemList[i].ItemCode != 20002 && CGameProxy.Instance.PostItemList[i].ItemCode != 30001 && CGameProxy.Instance.PostItemList[i].ItemCode != 10000) {	// Hero
				bNew4 = true;
			}
		}
		
		Transform trnfInbox = m_trnfRoot.Find("Panel");
		trnfInbox.Find("Tab1/New").gameObject.SetActive(bNew1);
		trnfInbox.Find("Tab2/New").gameObject.SetActive(bNew2);
		trnfInbox.Find("Tab3/New").gameObject.SetActive(bNew3);
		trnfInbox.Find("Tab4/New").gameObject.SetActive(bNew4);
		
		Transform trnfQnty = m_trnfRoot.Find("Panel/Qnty");
		
		// Only the claimed cell is removed; the notice for an empty box shows when no posts of the
		// selected tab's kind remain in the list.
		if(m_nSelTabIdx == 0) {
			IReuseCellData ireCell = m_grid1.GetCellData(m_receiveNo);
			m_grid1.RemoveItem(ireCell);
			
			if(bNew1) {
				m_trnfRoot.Find("Panel/NoPost").gameObject.SetActive(false);
			}
			else {
				m_trnfRoot.Find("Panel/NoPost").gameObject.SetActive(true);
			}
		}
		else if(m_nSelTabIdx == 1) {
			IReuseCellData ireCell = m_grid2.GetCellData(m_receiveNo);
			m_grid2.RemoveItem(ireCell);
			
			if(bNew2) {
				m_trnfRoot.Find("Panel/NoPost").gameObject.SetActive(false);
			}
			else {
				m_trnfRoot.Find("Panel/NoPost").gameObject.SetActive(true);
			}
			trnfQnty.Find("Label").GetComponent<UILabel>().text = CGameProxy.Instance.SummonPoint.ToString("#,##0") + "/500";
		}
		else if(m_nSelTabIdx == 2) {
			IReuseCellData ireCell = m_grid3.GetCellData(m_receiveNo);
			m_grid3.RemoveItem(ireCell);
			
			if(bNew3) {
				m_trnfRoot.Find("Panel/NoPost").gameObject.SetActive(false);
			}
			else {
				m_trnfRoot.Find("Panel/NoPost").gameObject.SetActive(true);
			}
			
			int nCrystal = 0;
			CItemVO itemVO = CGameProxy.Instance.GetItemVO(10000);
			if(itemVO != null) {
				nCrystal = itemVO.Count;
			}
			trnfQnty.Find("Label").GetComponent<UILabel>().text = nCrystal.ToString("#,##0") + "/" + CGameProxy.Instance.AccountLevelVO.MaxMagicCount.ToString("#,##0");
		}
		else if(m_nSelTabIdx == 3) {
			IReuseCellData ireCell = m_grid4.GetCellData(m_receiveNo);
			m_grid4.RemoveItem(ireCell);
			
			if(bNew4) {
				m_trnfRoot.Find("Panel/NoPost").gameObject.SetActive(false);
			}
			else {
				m_trnfRoot.Find("Panel/NoPost").gameObject.SetActive(true);
			}
		}
		
		// A claim that returned heroes plays the hero result sequence; otherwise sRet is split, so
		// "10000:5:Name" opens the popup with code 10000 and count 5.
		if(heroList != null && heroList.Count > 0) {
			DisplaySummonHero(heroList);
		}
		else {
			string[] fromData = sRet.Split(new char[] {':'});
			OpenAcqItem(int.Parse(fromData[0]), int.Parse(fromData[1]), fromData[2]);
		}
		
		// Refreshes the New mark on the top bar's post box icon from the proxy's flag.
		UpdatePostBoxHandler(CGameProxy.Instance.IsNewPost);
		
		if(nAlarm > 0) {
			OpenAlarm();
		}
	}
	
	public void OpenAlarm() {
		UIButton uiBtn = m_trnfRoot.Find("PanelAlarm/Sprite/ButtonClose").GetComponent<UIButton>();
		// Removing before adding leaves exactly one CloseAlarm entry, however often the alarm is
		// opened.
		EventDelegate.Remove(uiBtn.onClick, CloseAlarm);
		EventDelegate.Add(uiBtn.onClick, CloseAlarm);
		
		m_trnfRoot.Find("PanelAlarm").gameObject.SetActive(true);
	}
	
	public void CloseAlarm() {
		m_trnfRoot.Find("PanelAlarm").gameObject.SetActive(false);
	}
	
	/// <summary>
	/// Codes with a fixed icon show a sprite. Codes 1 to 999 are looked up as hero character
	/// numbers and drawn as a framed portrait with stars. A code matching neither leaves the Img
	/// and Hero objects as the previous popup left them, and still sets the label and count.
	/// </summary>
	public void OpenAcqItem(int nItemCd, int nItemCnt, string sItemNm) {
		Transform trnfOpenItem = m_trnfRoot.Find("PanelAcq/Bg");
		m_trnfRoot.Find("PanelAcq").gameObject.SetActive(true);
		
		if(nItemCd == 20001) {
			trnfOpenItem.Find("Sprite/Img").gameObject.SetActive(true);
			trnfOpenItem.Find("Sprite/Hero").gameObject.SetActive(false);
			trnfOpenItem.Find("Sprite/Img").GetComponent<UISprite>().spriteName = "shop_81";
		}
		else if(nItemCd == 20002) {
			trnfOpenItem.Find("Sprite/Img").gameObject.SetActive(true);
			trnfOpenItem.Find("Sprite/Hero").gameObject.SetActive(false);
			trnfOpenItem.Find("Sprite/Img").GetComponent<UISprite>().spriteName = "shop_25";
		}
		else if(nItemCd == 0) {
			trnfOpenItem.Find("Sprite/Img").gameObject.SetActive(true);
			trnfOpenItem.Find("Sprite/Hero").gameObject.SetActive(false);
			trnfOpenItem.Find("Sprite/Img").GetComponent<UISprite>().spriteName = "shop_11";
		}
		else if(nItemCd == 10000) {
			trnfOpenItem.Find("Sprite/Img").gameObject.SetActive(true);
			trnfOpenItem.Find("Sprite/Hero").gameObject.SetActive(false);
			trnfOpenItem.Find("Sprite/Img").GetComponent<UISprite>().spriteName = "shop_41";
		}
		else if(nItemCd == 30001) {
			trnfOpenItem.Find("Sprite/Img").gameObject.SetActive(true);
			trnfOpenItem.Find("Sprite/Hero").gameObject.SetActive(false);
			trnfOpenItem.Find("Sprite/Img").GetComponent<UISprite>().spriteName = "smn";
		}
		else if(nItemCd == 10200) {
			trnfOpenItem.Find("Sprite/Img").gameObject.SetActive(true);
			trnfOpenItem.Find("Sprite/Hero").gameObject.SetActive(false);
			trnfOpenItem.Find("Sprite/Img").GetComponent<UISprite>().spriteName = "shop_ticket_0";
		}
		else if(nItemCd == 10301) {
			trnfOpenItem.Find("Sprite/Img").gameObject.SetActive(true);
			trnfOpenItem.Find("Sprite/Hero").gameObject.SetActive(false);
			trnfOpenItem.Find("Sprite/Img").GetComponent<UISprite>().spriteName = "shop_30";
		}
		else if(nItemCd > 0 && nItemCd < 1000) {
			Transform trnfHero = trnfOpenItem.Find("Sprite/Hero");
			trnfOpenItem.Find("Sprite/Img").gameObject.SetActive(false);
			trnfHero.gameObject.SetActive(true);
			
			CHeroVO heroVO = CGameProxy.Instance.GetHeroByCharcNo(nItemCd);
			int nDepthH = trnfHero.GetComponent<UISprite>().depth;
			
			trnfHero.Find("Frame").GetComponent<UISprite>().spriteName = "team_slot_fram_" + heroVO.AttributeType;
			
			UISprite uiSprChar = trnfHero.Find("Charc").transform.GetComponent<UISprite>();
			// The atlas name uses the first three characters of ImageName, so ImageName "012abc"
			// loads atlas "UICharacter012".
			uiSprChar.atlas = CGameProxy.Instance.GetAssetBundle("UICharacters.unity3d").Load("UICharacter" + heroVO.ImageName.Substring(0, 3), typeof(UIAtlas)) as UIAtlas;
			uiSprChar.spriteName = heroVO.ImageName;
			// The portrait is drawn one depth above the hero background, and star i sits at frame
			// depth + i + 1, so stars draw over the frame.
			uiSprChar.depth = nDepthH + 1;
			
			int nFrameDep = trnfHero.Find("Frame").GetComponent<UISprite>().depth;
			for(int i = 0; i < 7; i++) {
				Transform trnfStar = trnfHero.Find("Charc/S" + (i + 1));
				trnfStar.GetComponent<UISprite>().depth = nFrameDep + (i + 1);
				// Shows stars S1 to S7 up to MaxEnchant: a MaxEnchant of 4 shows S1 to S4 and
				// hides S5 to S7.
				if(i < heroVO.MaxEnchant) {
					trnfStar.gameObject.SetActive(true);
				}
				else {
					trnfStar.gameObject.SetActive(false);
				}
			}
		}
		
		trnfOpenItem.Find("Sprite/Label").GetComponent<UILabel>().text = string.Format("{0} 獲得", sItemNm);
		trnfOpenItem.Find("Sprite/Cnt").GetComponent<UILabel>().text = nItemCnt.ToString();
	}
	
	public void CloseOpenAcqItem() {
		m_trnfRoot.Find("PanelAcq").gameObject.SetActive(false);
	}
	
	/// <summary>
	/// Once a second, writes each post's remaining time into cells named by list index, formatted
	/// "00#" (5 becomes "005:PostItem"), under the first grid. The first expired post triggers a
	/// reload and ends that pass.
	/// </summary>
	private IEnumerator UpdateRemainTime() {
		while(true) {
			yield return new WaitForSeconds(1.0f);
			
			for(int i = 0; i < CGameProxy.Instance.PostItemList.Count; i++) {
				CPostItemVO postItemVO = CGameProxy.Instance.PostItemList[i];
				Transform trnfPost = m_trnfGrid.Find(i.ToString("00#") + ":PostItem");
				
				string sTerm = postItemVO.GetRemainTime(CGameProxy.Instance.CurrentDateTime);
				if(sTerm == string.Empty) {
					trnfPost.Find("Exp").GetComponent<UILabel>().text = "期間満了";
					StartCoroutine("ReloadPostBox");
					break;
				}
				else {
					trnfPost.Find("Exp").GetComponent<UILabel>().text = sTerm;
				}
			}
		}
	}
	
	private IEnumerator ReloadPostBox() {
		// Stopping by name halts the loop started by that string name before the list is fetched
		// again, one second later.
		StopCoroutine("UpdateRemainTime");
		
		yield return new WaitForSeconds(1f);
		
		GetPostBoxList();
	}
	
	public void GoBack() {
		m_nScene = 99;
		// The 99 state blocks Escape while the previous scene loads asynchronously.
		CGameProxy.Instance.ExeLoadLevelAsync(CGameProxy.Instance.PreviousSceneName);
	}
	
	public void ReceiveAllItems() {
		// Only the three fixed-code tabs can be claimed in bulk; tab 3 and any other index do
		// nothing.
		if(m_nSelTabIdx < 0 || m_nSelTabIdx > 2) {
			return;
		}
		
		int nItemCd = 0;
		switch(m_nSelTabIdx) {
		case 0:
			nItemCd = 20002;
			break;
		case 1:
			nItemCd = 30001;
			break;
		case 2:
			nItemCd = 10000;
			break;
		}
		
		bool bEmpty = true;
		// Checks locally for at least one post of the tab's code, so an empty tab shows an alert
		// instead of sending a request.
		for(int i = 0; i < CGameProxy.Instance.PostItemList.Count; i++) {
			if(CGameProxy.Instance.PostItemList[i].ItemCode == nItemCd) {
				bEmpty = false;
				break;
			}
		}
		
		if(bEmpty) {
			Alert("ポストが空です。");
			return;
		}
		
		// -1 marks that no single cell is being claimed.
		m_receiveNo = -1;
		m_trnfIndc.gameObject.SetActive(true);
		// The server request takes the tab index; the result arrives in
		// ReceivePostAllItemsFinishHandler, which reads m_nSelTabIdx again, so the tab must not
		// change meanwhile.
		CGameProxy.Instance.ReceivePostAllItems(m_nSelTabIdx);
	}
	
	/// <summary>
	/// Handles a bulk claim. The tab index selects the item code, the display name, the alert shown
	/// when nothing was received, the grid and the quantity refresh. The grid is then cleared and
	/// rebuilt from whatever remains in PostItemList. nTot is the total received: above 0 it opens
	/// the acquisition popup with that count, otherwise it shows the tab's alert, which is empty
	/// for tab 0.
	/// </summary>
	private void ReceivePostAllItemsFinishHandler(int nTot) {
		int nItemCd = 0;
		string sItemNm = string.Empty;
		string sMsg = string.Empty;
		UIReuseGrid uiGrid = null;
		
		int nIdx = 0;
		
		Transform trnfQnty = m_trnfRoot.Find("Panel/Qnty");
		
		switch(m_nSelTabIdx) {
		case 0:
			nItemCd = 20002;
			sItemNm = "ウィング";
			sMsg = string.Empty;
			uiGrid = m_grid1;
			break;
		case 1:
			nItemCd = 30001;
			sItemNm = "ソーシャルポイント";
			sMsg = "ポイントがいっぱいです。";
			uiGrid = m_grid2;
			trnfQnty.Find("Label").GetComponent<UILabel>().text = CGameProxy.Instance.SummonPoint.ToString("#,##0") + "/500";
			break;
		case 2:
			nItemCd = 10000;
			sItemNm = "クリスタル";
			sMsg = "スロットがいっぱいです。";
			uiGrid = m_grid3;
			
			int nCrystal = 0;
			CItemVO itemVO = CGameProxy.Instance.GetItemVO(10000);
			if(itemVO != null) {
				nCrystal = itemVO.Count;
			}
			trnfQnty.Find("Label").GetComponent<UILabel>().text = nCrystal.ToString("#,##0") + "/" + CGameProxy.Instance.AccountLevelVO.MaxMagicCount.ToString("#,##0");
			break;
		}
		
		if(!uiGrid.IsInit()) {
			uiGrid.InitData(null);
		}
		
		uiGrid.ClearItem(true);
		
		bool bNew1 = false;
		bool bNew2 = false;
		bool bNew3 = false;
		
		for(int i = 0; i < CGameProxy.Instance.PostItemList.Count; i++) {
			if(m_nSelTabIdx == 0 && CGameProxy.Instance.PostItemList[i].ItemCode == 20002) { // Wing.
				
				PostBoxCellData item = new PostBoxCellData();
				item.Index = nIdx;
				item.postItemVO = CGameProxy.Instance.PostItemList[i];
				item.onClickReceive = new EventDelegate(this, "ReceiveItem");
				
				nIdx++;
				uiGrid.AddItem(item, false);
				bNew1 = true;
			}
			else if(m_nSelTabIdx == 1 && CGameProxy.Instance.PostItemList[i].ItemCode == 30001) {	// Social Point
				
				PostBoxCellData item = new PostBoxCellData();
				item.Index = nIdx;
				item.postItemVO = CGameProxy.Instance.PostItemList[i];
				item.onClickReceive = new EventDelegate(this, "ReceiveItem");
				
				nIdx++;
				uiGrid.AddItem(item, false);
				bNew2 = true;
			}
			else if(m_nSelTabIdx == 2 && CGameProxy.Instance.PostItemList[i].ItemCode == 10000) { // Crystal
				
				PostBoxCellData item = new PostBoxCellData();
				item.Index = nIdx;
				item.postItemVO = CGameProxy.Instance.PostItemList[i];
				item.onClickReceive = new EventDelegate(this, "ReceiveItem");
				
				nIdx++;
				uiGrid.AddItem(item, false);
				bNew3 = true;
			}
		}
		
		if(nIdx == 0) {
			m_trnfRoot.Find("Panel/NoPost").gameObject.SetActive(true);
		}
		else {
			m_trnfRoot.Find("Panel/NoPost").gameObject.SetActive(false);
		}
		
		// Only the selected tab's badge is updated here, because only that tab's posts were
		// scanned.
		Transform trnfInbox = m_trnfRoot.Find("Panel");
		if(m_nSelTabIdx == 0) {
			trnfInbox.Find("Tab1/New").gameObject.SetActive(bNew1);
		}
		else if(m_nSelTabIdx == 1) {
			trnfInbox.Find("Tab2/New").gameObject.SetActive(bNew2);
		}
		else if(m_nSelTabIdx == 2) {
			trnfInbox.Find("Tab3/New").gameObject.SetActive(bNew3);
		}
		
		uiGrid.UpdateAllCellData();
		
		// The overlay is hidden after the grid is rebuilt and before any popup appears.
		m_trnfIndc.gameObject.SetActive(false);
		
		if(nTot > 0) {
			OpenAcqItem(nItemCd, nTot, sItemNm);
		}
		else {
			Alert(sMsg);
		}
		
		UpdatePostBoxHandler(CGameProxy.Instance.IsNewPost);
	}
	
	// Display Summon Hero Result.
	public void DisplaySummonHero(List<CHeroVO> heroList) {
		m_trnfRslt.gameObject.SetActive(true);
		// Started by string name, with the hero list as its single argument.
		StartCoroutine("DisplaySummonHeroResult", heroList);
	}
	
	/// <summary>
	/// Waits one second, then shows each hero in turn: a fresh summon effect, a 0.2 s pause, the
	/// result sound, the hero's model in the character camera, its name and stars, then 1.5 s
	/// before the next. The close control becomes clickable only after the last hero.
	/// </summary>
	private IEnumerator DisplaySummonHeroResult(List<CHeroVO> heroList) {
		yield return new WaitForSeconds(1f);
		
		Transform trnfBg = m_trnfRslt.Find("Bg");
		Transform trnfReslt = trnfBg.Find("Result");
		
		for(int i = 0; i < heroList.Count; i++) {
			// 이펙트 초기화.
			Transform trnfEff = trnfBg.Find("effect");
			if(trnfEff != null) {
				// Only one effect object named "effect" exists under the background, so each hero
				// restarts the effect instead of stacking copies.
				Destroy(trnfEff.gameObject);
			}
			
			Transform trnf = Instantiate(m_trnfSmmnPrf, new Vector3(0f, 0f, 0f), Quaternion.identity) as Transform;
			trnf.name = "effect";
			trnf.parent = trnfBg;
			trnf.localScale = new Vector3(640f, 640f, 1f);
			trnf.localPosition = new Vector3(0f, -400f, 0f);
			
			yield return new WaitForSeconds(0.2f);
			CHeroVO heroVO = heroList[i];
			
			PlaySound(2);
				
			// 카메라 활성화.
			Camera cmr = GameObject.Find("Charc Camera").camera;
			cmr.enabled = true;
			
			// 카메라 뷰 캐릭터 제거.
			Transform trnfParent = GameObject.Find("Charc Camera").transform.Find("Charc");
			if(trnfParent.childCount > 0) {
				// DestroyImmediate removes the previous model at once, so the new model becomes
				// the only child and CloseSummonResult's GetChild(0) finds it.
				DestroyImmediate(trnfParent.GetChild(0).gameObject);
			}
			
			// 캐릭터 뷰 설정.
			Transform trnfCharc = Instantiate(heroVO.CharacterPrefab, trnfParent.position, trnfParent.rotation) as Transform;
			trnfCharc.parent = trnfParent;
			trnfCharc.GetComponent<Animator>().SetBool("IsReady", true);
			
			// 영웅 정보 설정.
			Transform trnfHero = m_trnfRslt.Find("Bg/Result/HeroBg");
			trnfHero.gameObject.SetActive(true);
			trnfHero.Find("Nm").GetComponent<UILabel>().text = "[f7a60a]Lv1[-] " + heroVO.HeroName;
			
			for(int j = 0; j < 7; j++) {
				Transform trnfStar = trnfHero.Find("S" + (j+1));
				if(j == 0) {
					UIAnchor anchor = trnfStar.GetComponent<UIAnchor>();
					// Moves the first star left by 0.06 for each star beyond one: a MaxEnchant of
					// 5 gives an offset of -0.24.
					anchor.relativeOffset.x = (heroVO.MaxEnchant - 1) * -0.06f;
				}
				
				if(j < heroVO.MaxEnchant) {
					trnfStar.gameObject.SetActive(true);
				}
				else {
					trnfStar.gameObject.SetActive(false);
				}
			}
			
			yield return new WaitForSeconds(1.5f);
		}
		
		// Enabling the collider and Sprite1 only now keeps the result open until every hero has
		// been shown.
		trnfReslt.Find("SpriteClose").GetComponent<BoxCollider>().enabled = true;
		trnfReslt.Find("Sprite1").gameObject.SetActive(true);
	}
	
	// Close Summon Result
	public void CloseSummonResult() {
		// Undoes what DisplaySummonHeroResult set up: it removes the effect and the hero model,
		// turns off the camera, result panel and hero info, and disables the close controls again
		// for the next summon. It then returns the screen to state 0.
		Transform trnfBg = m_trnfRslt.Find("Bg");
		Transform trnfReslt = trnfBg.Find("Result");
		
		Transform trnfEff = trnfBg.Find("effect");
		if(trnfEff != null) {
			Destroy(trnfEff.gameObject);
		}
		
		// 카메라 비활성화.
		Camera cmr = GameObject.Find("Charc Camera").camera;
		cmr.enabled = false;
		
		// 뽑기 결과 비활성화.
		m_trnfRslt.gameObject.SetActive(false);
		
		// 영웅 비활성화.
		Transform trnfHero = trnfReslt.Find("HeroBg");
		trnfHero.gameObject.SetActive(false);
		
		// 닫기 버튼 비활성화.
		trnfReslt.Find("SpriteClose").GetComponent<BoxCollider>().enabled = false;
		trnfReslt.Find("Sprite1").gameObject.SetActive(false);
		
		// 영웅 캐릭터 제거.
		Transform trnfParent = GameObject.Find("Charc Camera").transform.Find("Charc");
		// Assumes a model was placed under the camera's Charc object by the result sequence.
		Destroy(trnfParent.GetChild(0).gameObject);
		
		m_nScene = 0;
	}
	
	public void PlaySound(int nSnd) {
		// 1 plays the summon start clip and 2 the result clip; any other value plays nothing.
		switch(nSnd) {
		case 1:
			audio.PlayOneShot(m_auSmmnStart);
			break;
		case 2:
			audio.PlayOneShot(m_auSmmnResult);
			break;
		}
	}
	
	//------------------------------------------------------------
	// Event Handler.
	//------------------------------------------------------------
	private void UpdateResourceHandler() {
		// Wing shows as current/max; gold and diamonds use "###,##0", so 1234567 shows as
		// "1,234,567".
		m_trnfTopUI.Find("Wing/Label").GetComponent<UILabel>().text = CGameProxy.Instance.CurrentWing + "/" + CGameProxy.Instance.MaxWing;
		m_trnfTopUI.Find("Wing/Label2").GetComponent<UILabel>().text = CGameProxy.Instance.WingSec;
		m_trnfTopUI.Find("Gold/Label").GetComponent<UILabel>().text = CGameProxy.Instance.CurrentGold.ToString("###,##0");
		m_trnfTopUI.Find("Diamond/Label").GetComponent<UILabel>().text = CGameProxy.Instance.CurrentDiamond.ToString("###,##0");
	}
	
	public void UpdateMessageHandler(string sCnts) {
		// Sets the text before activating, so the message never appears with stale content.
		m_trnfRoot.Find("PanelMessage/Message/Label").GetComponent<UILabel>().text = sCnts;
		m_trnfRoot.Find("PanelMessage/Message").gameObject.SetActive(true);
	}
	
	private void UpdatePostBoxHandler(bool bNew) {
		m_trnfRoot.Find("PopupWindow/TopUI/Postbox/New").gameObject.SetActive(bNew);
	}
	
	public void GoPost () {
		// Each navigation method sets state 99 before leaving, for the same reason as GoBack; the
		// shop calls pass "post" as the scene name.
		m_nScene = 99;
		CGameProxy.Instance.ExeLoadLevelAsync("post");
	}
	
	public void GoHome() {
		m_nScene = 99;
		CGameProxy.Instance.ExeLoadLevelAsync("main");
	}
	
	public void GoShopWing() {
		m_nScene = 99;
		CGameProxy.Instance.GoShopWing("post");
	}
	
	public void GoShopGold() {
		m_nScene = 99;
		CGameProxy.Instance.GoShopGold("post");
	}
	
	public void GoShopDiamond() {
		m_nScene = 99;
		CGameProxy.Instance.GoShopDiamond("post");
	}
	
}
