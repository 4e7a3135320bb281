/*
 * Runs a character collection screen. It lists characters in a reusable grid, opens a detail panel
 * with a rotatable 3D model, stats and skills, and offers a diamond rebuy through a yes/no dialog.
 * Data comes from the shared CGameProxy singleton, which returns results through events. Handlers
 * subscribe before each request and unsubscribe when the result arrives. The integer m_nScene
 * records which layer is open, so the Escape key can close the topmost layer.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;

public class CIllustController : MonoBehaviour
{
	private Transform				m_trnfTopUI;
	private Transform				m_trnfRoot;
	private Transform				m_trnfGrid;
	private Transform				m_trnfItemPrf;
	private Transform				m_trnfIndc;
	
	/// <summary>
	/// Reusable grid whose cells are CollectionsCell. It receives one data item per listed
	/// character.
	/// </summary>
	private UIReuseGrid				m_grid;
	
	private int						m_nAreaIdx = 0;
	
	private int m_nSelIdx = 0;
	private	AssetBundle				m_bundle;
	private	AssetBundle				m_bundleUIChar;
	
	/// <summary>
	/// Layer state: 0 is the list, 1 is the character detail panel, 2 is the rebuy dialog, and 99
	/// means a scene change is underway. Update and PrevScene take no layer-specific action at 99.
	/// </summary>
	private int						m_nScene;
	
	private float					m_fStartPosX;
	
	private bool					m_bMoveRight = false;
	private bool					m_bMoveLeft = false;
	/// <summary>
	/// Set when a touch begins on a collider tagged "Character". It is cleared on mouse-button
	/// release, and rotation happens only while it is set.
	/// </summary>
	private bool					m_bDrag = false;
	
	/// <summary>
	/// The character shown in the detail panel, stored when its skill list arrives. ClickSkill and
	/// the rebuy methods read it, so they assume a panel has been opened.
	/// </summary>
	private CCharacterVO			m_charcVO;
	
	// Use this for initialization
	void Awake ()
	{
		m_trnfRoot = GameObject.Find("UI Root").transform;
		m_trnfIndc = m_trnfRoot.Find("PanelIndicator");
		m_trnfTopUI = m_trnfRoot.Find("PanelWindow/TopUI");
		m_trnfGrid = m_trnfRoot.Find("PanelView/Grid");
		m_grid = m_trnfGrid.GetComponent<UIReuseGrid>();
		m_grid.m_CellType = typeof(CollectionsCell);
		
		m_bundleUIChar = CGameProxy.Instance.GetAssetBundle("UICharacters.unity3d");
	}
	
	void Start()
	{
		// The handlers are subscribed first and then called once directly, so the top bar and post
		// badge show current values without waiting for the next event.
		CGameProxy.Instance.UpdateResource += UpdateResourceHandler;
		CGameProxy.Instance.UpdateMessage += UpdateMessageHandler;
		CGameProxy.Instance.UpdatePostBox += UpdatePostBoxHandler;
		CGameProxy.Instance.BuyCharacterFinish += BuyCharacterFinishHandler;
		
		UpdateResourceHandler();
		GetCharacterList();
		
		UpdatePostBoxHandler(CGameProxy.Instance.IsNewPost);
	}
	
	void OnDestroy()
	{
		// The proxy is checked for null first, so unsubscribing is skipped if the proxy is already
		// gone when this object is destroyed.
		if(CGameProxy.Instance != null) {
			CGameProxy.Instance.BuyCharacterFinish -= BuyCharacterFinishHandler;
			CGameProxy.Instance.UpdatePostBox -= UpdatePostBoxHandler;
			CGameProxy.Instance.UpdateMessage -= UpdateMessageHandler;
			CGameProxy.Instance.UpdateResource -= UpdateResourceHandler;
		}
	}
	
	// Update is called once per frame
	void Update ()
	{
		if( Input.GetKeyDown(KeyCode.Escape ) == true )
		{
			PrevScene();
		}
		
		
		// Model rotation below applies only while the detail panel is open.
		if(m_nScene != 1)	return;
		
		if(Input.touchCount > 0) {
			// The spawned model is the second child of Pos, and child 0 is left in place.
			// GetCharacterSkillListFinishHandler and CloseCharacterInfo rely on the same layout.
			Transform trnfCharc = GameObject.Find("Pos1").transform.Find("Pos").GetChild(1);
			
			if(Input.touches[0].phase == TouchPhase.Began) {
				Ray mouseRay = Camera.main.ScreenPointToRay(Input.mousePosition);
		        RaycastHit hitInfo;
		        if(Physics.Raycast(mouseRay, out hitInfo, 100)) {
		            if(hitInfo.collider.tag == "Character") {
						m_bDrag = true;
					}
				}
			} else if(Input.touches[0].phase == TouchPhase.Moved && m_bDrag) {
				if(Input.touches[0].deltaTime > 0) {
					// Rotation speed is horizontal swipe speed in pixels per second divided by
					// 100. For example, a 20 px move over 0.02 s gives 1000 / 100 = 10 degrees
					// subtracted from the model's y angle. The deltaTime > 0 check above prevents
					// division by zero.
					float fDeltaRot = Input.touches[0].deltaPosition.x / Input.touches[0].deltaTime / 100f;
					
					if(Input.touches[0].deltaPosition.x < 0) {
						trnfCharc.localEulerAngles = new Vector3(trnfCharc.localEulerAngles.x, trnfCharc.localEulerAngles.y - fDeltaRot, trnfCharc.localEulerAngles.z);
					} else {
						trnfCharc.localEulerAngles = new Vector3(trnfCharc.localEulerAngles.x, trnfCharc.localEulerAngles.y - fDeltaRot, trnfCharc.localEulerAngles.z);						
					}
				}
			}
		}
		
		if(Input.GetMouseButtonUp(0)) {
			m_bDrag = false;
		}
	}
	
	public void PrevScene()
	{
		// Escape steps back one layer: from the list it leaves the scene, from the panel it closes
		// the panel, and from the dialog it closes the dialog.
		switch(m_nScene) {
		case 0:
			GoBack();
			break;
		case 1:
			CloseCharacterInfo();
			break;
		case 2:
			CloseConfirmBuyCharc();
			break;
		}
	}
	
	public void GoBack()
	{
		m_nScene = 99;
		
		CGameProxy.Instance.ExeLoadLevelAsync(CGameProxy.Instance.PreviousSceneName);
	}
	
	private void GetCharacterList()
	{
		// An empty cached list triggers a server request. The handler is attached before the
		// request so the finish event is not missed, and it detaches itself when called. A
		// non-empty list is displayed at once.
		if(CGameProxy.Instance.CharcList.Count == 0) {
			CGameProxy.Instance.GetCharacterListFinish += GetCharacterListFinishHandler;
			CGameProxy.Instance.GetCharacterList();
		} else {
			DisplayCharacterList();
		}
	}
	private void DisplayCharacterList()
	{
		int nChildCount = m_trnfGrid.childCount;
		
		for(int i=0; i<CGameProxy.Instance.CharcList.Count; i++) {
			CCharacterVO charcVO = CGameProxy.Instance.CharcList[i];
			
			// Characters with SelIdx -1 are left out of the grid. Index still holds the position
			// in the full CharcList, not the position in the grid.
			if(charcVO.SelIdx == -1) continue;
			
			CollectionsCellData newData = new CollectionsCellData();
			newData.Index = i;
			newData.charcVO = charcVO;
			// The atlas name is "UICharacter" plus the first three characters of imageName.
			// Substring throws if imageName has fewer than three characters.
			newData.m_uiAtlas = m_bundleUIChar.Load("UICharacter" + charcVO.imageName.Substring(0, 3), typeof(UIAtlas)) as UIAtlas;
			newData.sEventClickMethod = new EventDelegate(this, "SelectCharacter");
				
			// Items are added with false, and the grid is refreshed once after the loop through
			// UpdateAllCellData.
			m_grid.AddItem(newData, false);		
		}
		
		m_grid.UpdateAllCellData();
	}
	
	private void GetCharacterListFinishHandler()
	{
		CGameProxy.Instance.GetCharacterListFinish -= GetCharacterListFinishHandler;
		
		DisplayCharacterList();
	}
	
	
	private void SelectCharacter()
	{
		m_trnfIndc.gameObject.SetActive(true);
		
		// The character number is the third colon-separated field of the clicked object's name.
		// For example, "a:b:12" gives 12. A name with fewer than three fields throws here.
		int nCharcNo = int.Parse(UIEventTrigger.current.name.Split(new char[]{':'})[2]);
		CCharacterVO charcVO = CGameProxy.Instance.GetCharcterByCharcNo(nCharcNo);
			
		// The layer is set to 1 before the skill list arrives. The loading indicator stays visible
		// until GetCharacterSkillListFinishHandler hides it.
		m_nScene = 1;
		
		CGameProxy.Instance.GetCharacterSkillListFinish += GetCharacterSkillListFinishHandler;;
		CGameProxy.Instance.GetCharacterSkillList(charcVO.CharacterNo);
	}
	
	private void GetCharacterSkillListFinishHandler(CCharacterVO charcVO)
	{
		m_charcVO = charcVO;
		
		CGameProxy.Instance.GetCharacterSkillListFinish -= GetCharacterSkillListFinishHandler;;
			
		Transform trnfPanel = m_trnfRoot.Find("PanelCharacter");

		Transform pos = GameObject.Find("Pos1").transform.Find("Pos");
		// Any model left from an earlier selection is destroyed before the new one is spawned
		// under Pos.
		if(pos.childCount > 1) {
			Destroy(pos.GetChild(1).gameObject);
		}
		
		// Exactly one of the five effects CharacterInfo_FX_00 to CharacterInfo_FX_04 is turned on,
		// the one matching attributeType. An attribute outside 0 to 4 leaves all five off.
		for(int i=0; i<5; i++) {
			if(charcVO.attributeType == i) {
				pos.parent.Find("CharacterInfo_FX_" + i.ToString("00")).gameObject.SetActive(true);
			} else {
				pos.parent.Find("CharacterInfo_FX_" + i.ToString("00")).gameObject.SetActive(false);
			}
		}
		
		Transform trnfCharc = Instantiate(charcVO.CharacterPrefab2, pos.position, pos.rotation) as Transform;
		trnfCharc.parent = pos;
		
		// The Animator's IsReady flag is set to false on the newly spawned model.
		trnfCharc.GetComponent<Animator>().SetBool("IsReady", false);
		
		BoxCollider box = trnfCharc.GetComponent<BoxCollider>();
		// The collider is widened to 3 units in x and z, keeping its height, which gives the touch
		// raycast in Update a larger target.
		box.size = new Vector3(3, box.size.y, 3);
		
		
				
		Transform trnfHeroBg = trnfPanel.Find("HeroBg");
		trnfHeroBg.Find("Nm").GetComponent<UILabel>().text = "[E59909]Lv" + charcVO.MaxLevel + "[-] " + charcVO.characterName;
		trnfHeroBg.Find("Attr").GetComponent<UISprite>().spriteName = "attr_" + charcVO.attributeType;
		
		TweenAlpha alphaTween = trnfHeroBg.GetComponent<TweenAlpha>();
		alphaTween.ResetToBeginning();
		alphaTween.enabled = true;
		
		for(int i=0; i<7; i++) {
			Transform trnfStar = trnfHeroBg.Find("S" + (i+1));
			
			if(i==0) {
				UIAnchor anchor = trnfStar.GetComponent<UIAnchor>();
				// The first star is shifted left by 0.043 for each star beyond one. For example,
				// maxEnchant 3 gives an offset of -0.086.
				anchor.relativeOffset.x = (charcVO.maxEnchant - 1) * -0.043f;
			}
			
			if(i < charcVO.maxEnchant) {
				trnfStar.gameObject.SetActive(true);
			} else {
				trnfStar.gameObject.SetActive(false);					
			}
		}
	
		// Every stat uses the multiplier 0.7 + 0.3 × (MaxLevel + maxEnchant × 2 + 0.5). For
		// example, MaxLevel 10 and maxEnchant 3 give 0.7 + 0.3 × 16.5 = 5.65, so attackPoint 100
		// shows as "565".
		trnfPanel.Find("Ap/Label").GetComponent<UILabel>().text = (charcVO.attackPoint * (0.7f + 0.3f * (charcVO.MaxLevel + (charcVO.maxEnchant * 2 + 0.5f)))).ToString("###,##0");
		trnfPanel.Find("Dp/Label").GetComponent<UILabel>().text = (charcVO.defencePoint * (0.7f + 0.3f * (charcVO.MaxLevel + (charcVO.maxEnchant * 2 + 0.5f)))).ToString("###,##0");
		// HP scales base hp by the same multiplier and by (1 + def / 1020), then by (1000 + 20L) /
		// (1000 + 20L + def × multiplier), where L = MaxLevel + maxEnchant × 2 + 0.5. With L =
		// 16.5, both 1000 + 20L terms equal 1330.
		trnfPanel.Find("Hp/Label").GetComponent<UILabel>().text = (
			charcVO.healthPoint							//	base hp
			* (0.7f + 0.3f * (charcVO.MaxLevel + (charcVO.maxEnchant * 2 + 0.5f)))
			* (1 + charcVO.defencePoint / 1020f)			// 	defence
			* (1000 + 20 * (charcVO.MaxLevel + (charcVO.maxEnchant * 2 + 0.5f)))
			/ (1000 + 20 * (charcVO.MaxLevel + (charcVO.maxEnchant * 2 + 0.5f)) + charcVO.defencePoint * (0.7f + 0.3f * (charcVO.MaxLevel + (charcVO.maxEnchant * 2 + 0.5f))))
		).ToString("###,##0");
		
		// There are three fixed skill slots. Slots beyond SkillList.Count are hidden, and the
		// first skill starts selected, with its arrow and description shown.
		for(int i=0; i<3; i++) {
			Transform trnfSkill = trnfPanel.Find("Skill" + (i+1));
			
			if(i<charcVO.SkillList.Count) {
				trnfSkill.gameObject.SetActive(true);
				trnfSkill.Find("Skill").GetComponent<UISprite>().atlas = m_bundleUIChar.Load("UISkill" + charcVO.SkillList[i].skillImage.Substring(0, 3), typeof(UIAtlas)) as UIAtlas;
				trnfSkill.Find("Skill").GetComponent<UISprite>().spriteName = charcVO.SkillList[i].skillImage;
				trnfSkill.Find("Label").GetComponent<UILabel>().text = charcVO.SkillList[i].skillName;
				
				if(i==0) {
					trnfSkill.Find("Arr").gameObject.SetActive(true);
					trnfPanel.Find("Des/Label").GetComponent<UILabel>().text = charcVO.SkillList[i].Description;
				} else {
					trnfSkill.Find("Arr").gameObject.SetActive(false);
				}
			} else {
				trnfSkill.gameObject.SetActive(false);					
			}
		}
		
		// Rebuy is offered only for an owned character with fewer than 7 stars. In that case the
		// other button moves left to make room for ButtonBuy.
		if(m_charcVO.IsOwn && m_charcVO.maxEnchant < 7) {
			trnfPanel.Find("Button230").GetComponent<UIAnchor>().relativeOffset = new Vector2(-0.22f, 0.05f);
			trnfPanel.Find("ButtonBuy/Label").GetComponent<UILabel>().text = string.Format("x{0} 再購入", m_charcVO.price);
			trnfPanel.Find("ButtonBuy").gameObject.SetActive(true);
		} else {
			trnfPanel.Find("Button230").GetComponent<UIAnchor>().relativeOffset = new Vector2(0, 0.05f);
			trnfPanel.Find("ButtonBuy").gameObject.SetActive(false);
		}
		
		trnfPanel.gameObject.SetActive(true);
		
		// The main camera is turned on only while the detail panel is shown. CloseCharacterInfo
		// turns it off again.
		Camera camCharcInfo = GameObject.Find("Main Camera").camera;
		camCharcInfo.enabled = true;
		
		m_trnfIndc.gameObject.SetActive(false);
	}
	
	public void CloseCharacterInfo()
	{
		m_trnfRoot.Find("PanelCharacter").gameObject.SetActive(false);
		
		Camera camCharcInfo = GameObject.Find("Main Camera").camera;
		camCharcInfo.enabled = false;
		
		Transform pos = GameObject.Find("Pos1").transform.Find("Pos");
		if(pos.childCount > 1) {
			Destroy(pos.GetChild(1).gameObject);
		}
		
		m_nScene = 0;
	}

	public void ClickSkill()
	{
		// The slot index comes from the clicked object's name after its first five characters,
		// minus one. For example, "Skill2" gives 1, matching the "Skill" + (i + 1) names.
		int nIdx = int.Parse(UIEventTrigger.current.name.Substring(5)) - 1;
		
		Transform trnfPanel = m_trnfRoot.Find("PanelCharacter");
		
		for(int i=0; i<m_charcVO.SkillList.Count; i++) {
			Transform trnfSkill = trnfPanel.Find("Skill" + (i+1));
			
			if(i==nIdx) {
				trnfSkill.Find("Arr").gameObject.SetActive(true);
				trnfPanel.Find("Des/Label").GetComponent<UILabel>().text = m_charcVO.SkillList[i].Description;
			} else {
				trnfSkill.Find("Arr").gameObject.SetActive(false);
			}
		}
	}
	
	private void DisplayCharacter(Transform trnfCharc, CCharacterVO charcVO)
	{
		int nDepth = trnfCharc.parent.GetComponent<UISprite>().depth;
		
		// Fills one list-style slot: a frame for the attribute, the character sprite from its
		// atlas, the star count and a dim overlay. The max-level badge shows only for owned
		// characters whose Hero value is at least MaxLevel.
		trnfCharc.parent.Find("Frame").GetComponent<UISprite>().spriteName = "team_slot_fram_" + charcVO.attributeType;
		UISprite sprite = trnfCharc.GetComponent<UISprite>();
		sprite.atlas = m_bundleUIChar.Load("UICharacter" + charcVO.imageName.Substring(0,3), typeof(UIAtlas)) as UIAtlas;
		sprite.spriteName = charcVO.imageName;
				
		trnfCharc.Find("New").gameObject.SetActive(false);
		trnfCharc.Find("Lv").GetComponent<UILabel>().gameObject.SetActive(false);
		for(int n=0; n<7; n++) {
			Transform trnfStar = trnfCharc.Find("S" + (n+1));
			
			if(n < charcVO.maxEnchant) {
				trnfStar.gameObject.SetActive(true);
				UISprite starSprite = trnfStar.GetComponent<UISprite>();
				starSprite.spriteName = "ico_star";
			} else {
				trnfStar.gameObject.SetActive(false);					
			}
		}
		
		if(charcVO.IsOwn == true) {
			trnfCharc.parent.Find("Dim").gameObject.SetActive(false);
			if(charcVO.Hero >= charcVO.MaxLevel) {
				trnfCharc.Find("LvMx").GetComponent<UISprite>().spriteName = "maxlv";
				trnfCharc.Find("LvMx").gameObject.SetActive(true);
			} else {
				trnfCharc.Find("LvMx").gameObject.SetActive(false);
			}
		} else {
			trnfCharc.parent.Find("Dim").gameObject.SetActive(true);
			trnfCharc.Find("LvMx").gameObject.SetActive(false);
		}
	}

	
	
	public void OpenConfirmBuyCharc()
	{
		// The diamond check happens before the dialog opens. If diamonds are short, an alert is
		// shown instead and the layer stays at 1.
		if(CGameProxy.Instance.Diamond < m_charcVO.price) {
			Alert("ダイヤが不足しています。");
			return;
		}
		
		OpenConfirm(string.Format("注意\n再購入はLv1、未強化の状態で\n購入が行われます。\n\nダイヤ{0}個で再購入しますか？", m_charcVO.price), 2, BuyCharacter, CloseConfirmBuyCharc);
	}
	
	public void CloseConfirmBuyCharc()
	{
		// The same callbacks passed to OpenConfirm must be passed here so the listeners added
		// there are removed.
		CloseConfirm(BuyCharacter, CloseConfirmBuyCharc);
		
		m_nScene = 1;
	}
	
	public void BuyCharacter()
	{
		// The dialog is closed first, which detaches its listeners and returns the layer to 1. The
		// loading indicator then stays up until BuyCharacterFinishHandler runs.
		CloseConfirmBuyCharc();
		
		m_trnfIndc.gameObject.SetActive(true);
		CGameProxy.Instance.BuyCharacter(m_charcVO.CharacterNo);
	}
	
	private void BuyCharacterFinishHandler()
	{
		m_trnfIndc.gameObject.SetActive(false);
		
		Alert("ヒーローを購入しました。");
	}
	
	
	
	public void Alert(string sMsg)
	{
		// Alert reuses the PanelAlert object that OpenConfirm also uses. A plain alert shows
		// whichever buttons CloseConfirm last left active.
		Transform trnfParent = m_trnfRoot.Find("PanelAlert");
		
		trnfParent.gameObject.SetActive(true);
		
		UILabel label = trnfParent.Find("Bg/Sprite/Label").GetComponent<UILabel>();
		label.text = sMsg;
	}
	
	public void CloseAlert()
	{
		Transform trnfParent = m_trnfRoot.Find("PanelAlert");
		trnfParent.gameObject.SetActive(false);
	}
	
	
	private void UpdateResourceHandler()
	{
		m_trnfTopUI.Find("Wing/Label").GetComponent<UILabel>().text = CGameProxy.Instance.CurrentWing + "/" + CGameProxy.Instance.MaxWing;
		m_trnfTopUI.Find("Wing/Label2").GetComponent<UILabel>().text = CGameProxy.Instance.WingSec;
		m_trnfTopUI.Find("Gold/Label").GetComponent<UILabel>().text = CGameProxy.Instance.CurrentGold.ToString("###,##0");
		m_trnfTopUI.Find("Diamond/Label").GetComponent<UILabel>().text = CGameProxy.Instance.CurrentDiamond.ToString("###,##0");
	}
	
	
	private void UpdateMessageHandler(string sCnts)
	{
		m_trnfRoot.Find("PanelMessage/Message/Label").GetComponent<UILabel>().text = sCnts;
		m_trnfRoot.Find("PanelMessage/Message").gameObject.SetActive(true);
	}
	
	private void UpdatePostBoxHandler(bool bNew)
	{
		m_trnfRoot.Find("PanelWindow/TopUI/Postbox/New").gameObject.SetActive(bNew);
	}
	
	public void GoHome()
	{
		m_nScene = 99;
		
		CGameProxy.Instance.ExeLoadLevelAsync("main");
	}
	
	public void GoPost()
	{
		m_nScene = 99;
		CGameProxy.Instance.PreviousSceneName = "illu";
		
		CGameProxy.Instance.ExeLoadLevelAsync("post");
	}
	
	public void GoShopWing()
	{
		m_nScene = 99;
		CGameProxy.Instance.GoShopWing("illu");
	}
	
	public void GoShopGold()
	{
		m_nScene = 99;
		CGameProxy.Instance.GoShopGold("illu");
	}
	
	public void GoShopDiamond()
	{
		m_nScene = 99;
		CGameProxy.Instance.GoShopDiamond("illu");
	}
	
	
	
	/// <summary>
	/// Turns the shared alert into a yes/no dialog. It hides Button230, shows ButtonNo and
	/// ButtonYes, attaches the callbacks to their onClick lists, opens PanelAlert two levels above
	/// the text, and sets the layer to nSceneNo.
	/// </summary>
	public void OpenConfirm(string sMsg, int nSceneNo, EventDelegate.Callback yesDelegate, EventDelegate.Callback noDelegate)
	{
		Transform trnfBg = m_trnfRoot.Find("PanelAlert/Bg/Sprite");
		
		UILabel label = trnfBg.Find("Label").GetComponent<UILabel>();
		label.text = sMsg;
				
		trnfBg.Find("Button230").gameObject.SetActive(false);
		trnfBg.Find("ButtonNo").gameObject.SetActive(true);
		UIButton btn = trnfBg.Find("ButtonNo").GetComponent<UIButton>();
		EventDelegate.Add(btn.onClick, noDelegate);		
		trnfBg.Find("ButtonYes").gameObject.SetActive(true);
		btn = trnfBg.Find("ButtonYes").GetComponent<UIButton>();
		EventDelegate.Add(btn.onClick, yesDelegate);
		
		trnfBg.parent.parent.gameObject.SetActive(true);
		
		m_nScene = nSceneNo;
	}
	
	/// <summary>
	/// Restores the plain alert layout, hides the panel and detaches both callbacks. Button
	/// components are looked up after their objects are deactivated, which still finds them.
	/// </summary>
	public void CloseConfirm(EventDelegate.Callback yesDelegate, EventDelegate.Callback noDelegate)
	{
		Transform trnfBg = m_trnfRoot.Find("PanelAlert/Bg/Sprite");
		
		trnfBg.Find("Button230").gameObject.SetActive(true);
		trnfBg.Find("ButtonNo").gameObject.SetActive(false);
		trnfBg.Find("ButtonYes").gameObject.SetActive(false);
		
		trnfBg.parent.parent.gameObject.SetActive(false);
		
		UIButton btn = trnfBg.Find("ButtonNo").GetComponent<UIButton>();
		EventDelegate.Remove(btn.onClick, noDelegate);		
		btn = trnfBg.Find("ButtonYes").GetComponent<UIButton>();
		EventDelegate.Remove(btn.onClick, yesDelegate);
	}
}
