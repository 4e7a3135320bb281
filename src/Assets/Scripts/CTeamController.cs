/*
 * Runs a hero team screen built on NGUI. Awake caches UI transforms and two reusable grids that
 * use TeamCell. Start loads sounds and effects from asset bundles, subscribes to CGameProxy finish
 * events, fills the hero grid, and then opens either a hero popup requested from another screen or
 * one of four scripted tutorials. Tutorial progress is kept in CGameProxy step counters, and m_nDv
 * chooses which counter ProcessTutorial advances; the popup's continue button calls GoNextStep to
 * run the next step. While a tutorial is open, m_nScene is 99 and the previous value waits in
 * m_nOldScene. OnDestroy removes the event handlers that Start added.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public partial class CTeamController : MonoBehaviour 
{
	private int m_nMaxEnchTarget = 3;
	/// <summary>
	/// Current screen state; 99 marks an open tutorial, and OpenTutorial and ProcessTutorial save
	/// the earlier value in m_nOldScene before setting it.
	/// </summary>
	private int m_nScene = 0;
	private bool m_bFirst = true;
	
	private Transform m_trnfRoot;
	private Transform m_trnfTopUI;

	// Grid
	private Transform m_trnfGrid;
	/// <summary>
	/// Main hero grid; Awake sets its cell type to TeamCell and SetHeroList fills it with one cell
	/// per entry of HeroList.
	/// </summary>
	private UIReuseGrid m_grid;
	
	private Transform m_trnfWindow;
	private Transform m_trnfPopup;
	/// <summary>
	/// The three scene objects named Pos1, Pos2 and Pos3, found in Start.
	/// </summary>
	private Transform[] m_arrPos;
	private Transform[] m_arrTrnf;
	/// <summary>
	/// HeroNo of the hero whose popup is opened; Start and several tutorial steps set it just
	/// before calling OpenHeroPopup.
	/// </summary>
	private int m_nSelHeroNo = -1;
	/// <summary>
	/// HeroList.Count captured by SetHeroList when the grid was last rebuilt.
	/// </summary>
	private int m_prevHeroCount = 0;
	private int m_nRegNo = -1;
	
	// Enchant panel
	private bool m_bFirst2 = true;
	
	private Transform m_trnEnchPanelView;
	private Transform m_trnfEnchPrf;
	private Transform m_trnfEnchFailPrf;
	
	private Transform m_trnfEnchGrid;
	private UIReuseGrid m_enchGrid;

	private UILabel m_uiLblSucPer;
	private UILabel m_uiLblBnsPer;

	/// <summary>
	/// Cells moved out of the enchant grid; tutorial enchant step 9 moves the first grid cell here.
	/// </summary>
	private List<IReuseCellData> m_enchCellDataList;

	// Composit result
	private Transform m_trnfCompRslt;
	
	// Composit panel
	private int m_nSelCompHeroNo = -1;
	/// <summary>
	/// Tutorial compose step 5 sets the first selection from the first HeroList entry.
	/// </summary>
	private int m_nSelCompHeroNo2 = -1;
	private string m_sSelCompNm;
	private bool m_isMouseDown = false;
	
	private int m_nTeamMaxLine = 6;

	private Transform m_trnfSel;
	private Animator m_ani;
	
	private int m_nFirst3 = 0;
	private int m_nEnchGold;
	private int m_nCompGold;
	private int m_nCompRsltHeroNo;
	private int m_nCancPrc;
	private bool m_bBtnPress = false;
	
	private CHeroVO m_heroVO;
	
	private AudioClip m_auStart;
	private AudioClip m_auSmmnResult;
	private AudioClip m_auEnchTrue;
	private AudioClip m_auEnchFalse;
	private AudioClip m_auSell;
	private AudioClip m_auJwlStart;
	private AudioClip m_auJwlSuccess;
	private AudioClip m_auJwlFailure;
	private AudioClip m_auEquip;
	private AudioClip m_auLock;
	private AudioClip m_auEqmt;
	
	private UISprite m_uiSprtEnchStar;
	
	private float m_fSec;

	private int[] nArrExceptHeroNo = null;
	
	// Item enchant gage
	private Transform m_trnfShwPrf;
	private Transform m_trnfInstPrf;
	private Transform m_trnfItemPrf;

	private bool m_bDrag = false;
	private int m_nTeamRow = 0;
	
	private AssetBundle m_bundleTuto;
	private AssetBundle m_bundleUIChar;

	private Transform m_trnfIndc;
	private int m_nSelEnchItem;
	private string m_sSelEnchNm;
	private int m_nSelEnchHeroNo;
	
	/// <summary>
	/// Scene value to restore in CloseTutorial; only written when m_nScene is not already 99, so a
	/// nested tutorial call keeps the real earlier value.
	/// </summary>
	private int m_nOldScene;
	private bool m_bRecvyCam = false;
	
	// activation item
	private int m_nSelStoneCd;
	private int m_nRsltStoneCd;
	private int m_nSelActItem;
	private int m_nMaxPg;
	private int m_nCurPg;
	private int m_nHelpDv;
	private bool m_bClick = false;
	private bool m_bActFirst = true;
	
	private UIButton m_uiBtnAct;
	private int[] m_nArrPrtct = new int[3];
	
	/// <summary>
	/// Selects the tutorial branch in ProcessTutorial: 0 follows TutoEnchStep, 1 TutoCompStep, 2
	/// TutoEqmtStep, 5 TutoChgStep; -1 runs none.
	/// </summary>
	private int m_nDv = -1;

	private string m_sRslt = String.Empty;

	private void Awake() 
	{
		// Every later UI lookup is a path relative to this root, so Awake must run before any
		// other method here.
		m_trnfRoot = GameObject.Find("UI Root").transform;
		
		m_trnfTopUI = m_trnfRoot.Find("PanelTopUI/TopUI");
		
		m_bundleTuto = CGameProxy.Instance.GetAssetBundle("Tuto001.unity3d");
		m_bundleUIChar = CGameProxy.Instance.GetAssetBundle("UICharacters.unity3d");
		
		m_trnfItemPrf = (Resources.Load("Item", typeof(Transform)) as Transform );

		m_trnfGrid = m_trnfRoot.Find("PanelView/Grid");
		m_grid = m_trnfGrid.GetComponent<UIReuseGrid>();
		// The grid creates TeamCell instances for the TeamCellData that SetHeroList adds.
		m_grid.m_CellType = typeof(TeamCell);
		
		m_trnfCompRslt = m_trnfRoot.Find("PanelCompResult");
		
		m_trnfPopup = m_trnfRoot.Find("PanelBg/Popup");
		m_trnfWindow = m_trnfRoot.Find("PanelWindow");
		
		m_uiLblSucPer = m_trnfRoot.Find("PanelEnch/PanelBg/HeroBg/Ench/SucPer").GetComponent<UILabel>();
		m_uiLblBnsPer = m_trnfRoot.Find("PanelEnch/PanelBg/HeroBg/Ench/Bonus").GetComponent<UILabel>();

		m_trnEnchPanelView = m_trnfRoot.Find("PanelEnch/PanelView");
		m_trnfEnchGrid = m_trnfRoot.Find("PanelEnch/PanelView/Grid");
		m_enchGrid = m_trnfEnchGrid.GetComponent<UIReuseGrid>();
		m_enchGrid.m_CellType = typeof(TeamCell);
		// Created here so the list exists before tutorial enchant step 9 adds to it.
		m_enchCellDataList = new List<IReuseCellData>();
		
		m_trnfIndc = m_trnfRoot.Find("PanelIndicator");
	}
	
	private void Start() 
	{
		// A SOUND value of "N" disables this object's AudioSource, so clips played through it stay
		// silent.
		if(CGameProxy.Instance.SOUND == "N")
			audio.enabled = false;
		
		m_arrPos = new Transform[3];
		m_arrPos[0] = GameObject.Find("Pos1").transform;
		m_arrPos[1] = GameObject.Find("Pos2").transform;
		m_arrPos[2] = GameObject.Find("Pos3").transform;
		
		m_trnfShwPrf = (Resources.Load("CharShadow", typeof(Transform)) as Transform );
		
		// ActiveTeam is zero-based and the toggle names are one-based; for example, ActiveTeam 0
		// turns on the toggle "Team1".
		m_trnfWindow.Find("Team" + (CGameProxy.Instance.ActiveTeam + 1)).GetComponent<UIToggle>().value = true;

		// One slot for each of the three positions in m_arrPos.
		m_arrTrnf = new Transform[3]; 
		
		RefreshTeamInfo();
		
		// Shows owned heroes against MaxSlot; for example, 12 heroes and 50 slots give 12/50.
		m_trnfWindow.Find("Count/Label").GetComponent<UILabel>().text = string.Format("ヒーロー {0}/{1}", CGameProxy.Instance.HeroList.Count, CGameProxy.Instance.MaxSlot);
		
		m_bFirst2 = false;
		
		
		
		AssetBundle s1 = CGameProxy.Instance.GetAssetBundle("Sounds001.unity3d");
		m_auStart				= (s1.Load("001_main_progress_001", typeof(AudioClip)) as AudioClip);
		m_auSmmnResult			= (s1.Load("001_main_summon_001", typeof(AudioClip)) as AudioClip);		
		m_auEnchTrue			= (s1.Load("001_main_buildupsuccess_001", typeof(AudioClip)) as AudioClip);
		m_auEnchFalse			= (s1.Load("001_main_buildupfail_001", typeof(AudioClip)) as AudioClip);	
		m_auSell				= (s1.Load("001_main_sell_001", typeof(AudioClip)) as AudioClip);		
		m_auLock				= (s1.Load("001_main_itemlock_001", typeof(AudioClip)) as AudioClip);		
		m_auEqmt				= (s1.Load("001_main_itemproduction_001", typeof(AudioClip)) as AudioClip);
		m_auJwlStart			= (s1.Load("001_main_gemmixing_001", typeof(AudioClip)) as AudioClip);
		m_auJwlSuccess			= (s1.Load("001_main_gemmixsucess_001", typeof(AudioClip)) as AudioClip);
		m_auJwlFailure			= (s1.Load("001_main_gemmixfail_001", typeof(AudioClip)) as AudioClip);
		m_auEquip				= (s1.Load("001_main_gemequip_001", typeof(AudioClip)) as AudioClip);		
		
		AssetBundle ass			= CGameProxy.Instance.GetAssetBundle("Effects001.unity3d");
		m_trnfEnchPrf			= (ass.Load("enchant_FX", typeof(Transform)) as Transform );
		m_trnfEnchFailPrf		= (ass.Load("enchant_fail_FX", typeof(Transform)) as Transform );		
		m_trnfInstPrf			= (ass.Load("ItemInstall_fx", typeof(Transform)) as Transform);
	
		// Each subscription made here is removed in OnDestroy.
		CGameProxy.Instance.EnchantHeroFinish 				+= this.EnchantHeroHandler;
		CGameProxy.Instance.ComposeHeroFinish 				+= this.ComposeHeroHandler;
		
		CGameProxy.Instance.UpdateResource 					+= this.UpdateResourceHandler;
		CGameProxy.Instance.UpdateMessage 					+= this.UpdateMessageHandler;
		CGameProxy.Instance.UpdatePostBox 					+= this.UpdatePostBoxHandler;
		
		CGameProxy.Instance.SelectEquipmentFinish 			+= this.SelectEquipmentFinishHandler;
		CGameProxy.Instance.ActiveItemFinish 				+= this.ActiveItemFinishHandler;
		
		CGameProxy.Instance.RandomLevelUpFinish 			+= this.RandomLevelUpFinishHandler;
		CGameProxy.Instance.CancelComposedHeroFinish 		+= this.CancelComposedHeroFinishHandler;
		CGameProxy.Instance.AddComposeHeroCompleteFinish	+= this.AddComposeHeroCompleteFinishHandler;
	
		// Called once directly so resources show their current values before any UpdateResource
		// event arrives.
		UpdateResourceHandler();
		SetHeroList();
		
		// The initial sort follows whatever state the experience toggle already has.
		if(m_trnfRoot.Find("PanelWindow/ToggleExpr").GetComponent<UIToggle>().value)
			SortByExperience(m_grid);
		else
			SortByGrade(m_grid);
			
		
		#region receive event of go to equip save slot from save page
		// DirHeroIndex is an index into TeamList set by another screen. It is reset to -1 at once
		// so the request is handled only once.
		if (CGameProxy.Instance.DirHeroIndex > -1) 
		{
			CHeroVO heroVo = CGameProxy.Instance.TeamList[CGameProxy.Instance.DirHeroIndex];
			CGameProxy.Instance.DirHeroIndex = -1;
			
			m_nSelHeroNo = heroVo.HeroNo;
			
			OpenHeroPopup(true);
			
			// TeamPopupNo 1 opens the enchant panel, but only if Enchant is still below
			// MaxEnchant; 2 opens equipment. It is reset afterwards.
			if (CGameProxy.Instance.TeamPopupNo == 1) {
				if (heroVo.MaxEnchant > heroVo.Enchant) this.OpenEnchantHero(false);
			}else if (CGameProxy.Instance.TeamPopupNo == 2) {
				this.OpenHeroEquipment(false);
			}
			
			CGameProxy.Instance.TeamPopupNo = -1;
		}
		#endregion
		
		
		// Only the first tutorial whose step counter matches is started.
		if(CGameProxy.Instance.TutoEnchStep == 2)
		{
			
			m_nDv = 0;
			
			OpenTutorial();
			
		}
		else if(CGameProxy.Instance.TutoCompStep == 2)
		{
			
			// The compose tutorial inserts two placeholder heroes, with HeroNo -1 and -2, at the
			// front of HeroList. The main grid was already built by SetHeroList and holds no cells
			// for them.
			CCharacterVO npcChar = new CCharacterVO(9, string.Empty, "001_sheep01", "001_sheep01", 
				"C", 2, 2, 0.0f, 0, 0.0f, 
				0.0f, 0.0f, 0.0f, 0.0f, 0.0f, 
				0.0f, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty,
				string.Empty, string.Empty, string.Empty, string.Empty, 0);
				
			CHeroVO npcHero = new CHeroVO(-1, string.Empty, 869750, 99, 20, 
				0, 0, 2, 0, 20,
				0, 0, 2, npcChar);
				
			CGameProxy.Instance.HeroList.Insert(0, npcHero);

			npcChar = new CCharacterVO(87, string.Empty, "001_dreamflame01", "001_dreamflame01", 
				"C", 0, 2, 0.0f, 0, 0.0f, 
				0.0f, 0.0f, 0.0f, 0.0f, 0.0f, 
				0.0f, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty,
				string.Empty, string.Empty, string.Empty, string.Empty, 0);
				
			npcHero = new CHeroVO(-2, string.Empty, 869750, 99, 20, 
				0, 0, 2, 0, 20,
				0, 0, 2, npcChar);
				
			CGameProxy.Instance.HeroList.Insert(1, npcHero);
			
			// The second placeholder (-2) becomes the selected hero, and the compose panel opens
			// on it.
			this.m_nSelHeroNo = npcHero.HeroNo;
			this.OpenHeroPopup(true);
			this.OpenComposeHero(true);
			
			m_nDv = 1;
			
			OpenTutorial();
		}else if(CGameProxy.Instance.TutoEqmtStep == 3)
		{
			m_nDv = 2;
			
			OpenTutorial();
		}else if(CGameProxy.Instance.TutoChgStep == 3)
		{
			m_nDv = 5;
			
			OpenTutorial();
		}
		
		// Applies the current new-post flag once at start.
		UpdatePostBoxHandler(CGameProxy.Instance.IsNewPost);
		
	}
	
	private void OpenTutorial()
	{
		Transform tutorial = m_trnfRoot.Find("PanelTutorial");
		
		// ProcessTutorial runs the current step before the panel is shown, and it also sets
		// m_nScene to 99 itself.
		ProcessTutorial();
		
		tutorial.gameObject.SetActive(true);
		
		// Without this guard, a second call would overwrite the saved scene with 99, and
		// CloseTutorial could never leave the tutorial state.
		if(99 != m_nScene)
			m_nOldScene = m_nScene;
		
		m_nScene = 99;
	}
	
	private void CloseTutorial()
	{
		Transform tutorial = m_trnfRoot.Find("PanelTutorial");
		
		tutorial.gameObject.SetActive(false);
		
		m_nScene = m_nOldScene;
	}
	
	/// <summary>
	/// Each call performs the current step of the tutorial chosen by m_nDv and then increments that
	/// step counter, so the next GoNextStep runs the next case. A step with no matching case only
	/// increments. Final steps set Tuto, set the counter to -1 and return before the increment.
	/// </summary>
	public void ProcessTutorial()
	{
		if(m_nDv == 0)
		{
			switch(CGameProxy.Instance.TutoEnchStep)
			{
				case 2:
					DisplayTopMessage("強化するヒーローをタッチしてみよう。", true);
					TurnOnButton(true, -0.37f, -0.115f);
					break;
				case 3:
					
					// Enchant step 3 selects the first listed hero.
					this.m_nSelHeroNo = CGameProxy.Instance.HeroList[0].HeroNo;
						
					// If that hero is already at its limit, its Enchant is lowered by one, which
					// meets the same MaxEnchant > Enchant condition Start checks before opening
					// the enchant panel.
					if(CGameProxy.Instance.HeroList[0].MaxEnchant == CGameProxy.Instance.HeroList[0].Enchant)
						CGameProxy.Instance.HeroList[0].Enchant -= 1;
						
					OpenHeroPopup(false);
					
					DisplayTopMessage("強化ボタンをタッチしてみよう。", true);
					TurnOnButton(true, 0.374f, 0.28f);
						
					break;
				case 4:
				
					// A placeholder material hero (HeroNo -1) is put at HeroList index 0 before
					// the enchant panel opens, so the panel can list it.
					CCharacterVO npcChar = new CCharacterVO(100, string.Empty, "002_cocupine01", "001_cocupine01", 
						"C", 2, 2, 0.0f, 0, 0.0f, 
						0.0f, 0.0f, 0.0f, 0.0f, 0.0f, 
						0.0f, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty,
						string.Empty, string.Empty, string.Empty, string.Empty, 0);
				
					CHeroVO npcHero = new CHeroVO(-1, string.Empty, 869750, 99, 20, 
						0, 0, 0, 0, 20,
						0, 0, 2, npcChar);
						
					CGameProxy.Instance.HeroList.Insert(0, npcHero);
						
					OpenEnchantHero(true);
				
					DisplayMessage("[6A3409]強化は[E50000]他のヒーローを素材[-]として使用し強化を行うヒーローをより強くする方法だよ！");
					
					break;
				case 5:
				
					DisplayMessage("[6A3409]ヒーローのランクに応じて[E50000]強化可能回数[-]が決まっているよ。");
					
					break;
				case 6:
					
					DisplayMessage("[6A3409]失敗ばかりした時は[E50000]強化成功率UP[-]をぜひ使ってみてね。");
					
					break;
				case 7:
					
					DisplayMessage("[6A3409]用意した素材ヒーローを選択してみて。");
					
					break;
				case 8:
					
					DisplayTopMessage("素材として使用するヒーローをタッチしてみよう。", true);
					TurnOnButton(true, -0.365f, -0.225f);
					
					break;
				case 9:
				{
					// The first enchant cell moves into the material list. The placeholder from
					// step 4 is then dropped from index 0 of HeroList, after its cell data has
					// been taken.
					IReuseCellData data = m_enchGrid.GetCellData(0);
					
					this.m_enchCellDataList.Add(data);
					this.m_enchGrid.RemoveItem(data, true);
					
					CGameProxy.Instance.HeroList.RemoveAt(0);
					
					UpdateEnchant(false);
				
					DisplayMessage("[6A3409]強化は[E50000]ランクが高いヒーロー[-]ほど[E50000]強化成功率[-]が上がるよ。");
					
				}
					break;
				case 10:
				
					DisplayMessage("[6A3409]強化にはゴールドが必要だけど、チュートリアル進行中は[E50000]無料！[-]");
					
					break;
				case 11:
					
					DisplayTopMessage("強化ボタンをタッチしてみよう。", true);
					TurnOnButton(true, 0.0f, -0.05f);
				
					break;
				case 12:
					{
					
					// The enchant runs at once, and the explanation follows 2.5 seconds later.
					EnchantHero2();
					
					StartCoroutine(StartDisplayMessage("[6A3409]強化に成功すると、星の色が画面のように[E50000]黄色[-]に変わるよ。", 2.5f));
					
					}
				
					break;
				case 13:
					
					DisplayMessage("[6A3409]ダンジョンに行き詰った時は強化でヒーローを強くしてみてね！");
					
					break;
				
				case 14:
					
					// The enchant tutorial ends in this scene: it closes the panel and returns, so
					// the -1 counter is not incremented.
					CGameProxy.Instance.Tuto = 2;
						
					CGameProxy.Instance.TutoEnchStep = -1;
					
					CloseTutorial();
					
					return;
			}
			
			CGameProxy.Instance.TutoEnchStep++;
			
		}else if(m_nDv == 1)
		{
			switch(CGameProxy.Instance.TutoCompStep)
			{
				case 2:
				
					DisplayMessage("[6A3409]合成は[E50000]最大レベル[-]と[E50000]最大強化[-]されたヒーローを上位ランクにすることができるよ。");
						
					break;
				case 3:
				
					DisplayMessage("[6A3409]合成は[E50000]同ランク[-]ヒーローが[E50000]2体[-]必要だよ！");
						
					break;
					
				case 4:
					
					DisplayTopMessage("合成するヒーローを選択してみよう。", true);
					TurnOnButton(true, -0.37f, -0.18f);
					
					break;
					
				case 5:
				{
					
					Transform panelView = m_trnfRoot.Find("PanelComp/PanelView/Grid");
					UIGrid panelGrid = panelView.GetComponent<UIGrid>();
						
					Transform compHeroBg = m_trnfRoot.Find("PanelComp/PanelBg/HeroBg/CompHeroBg");
						
					// The first HeroList entry is the placeholder with HeroNo -1 that Start
					// inserted; it becomes the compose material.
					CHeroVO heroVO = CGameProxy.Instance.HeroList[0];
						
					this.m_nSelCompHeroNo = heroVO.HeroNo;
						
					// Its cell in the compose list is named "000:Item:-1". DestroyImmediate
					// removes it within this frame, so Reposition closes the gap. A deferred
					// Destroy would still leave the child in place during Reposition.
					Transform panelHero = GetChildByName(panelView, "000:Item:-1");
					if(panelHero != null) 
					{
						GameObject.DestroyImmediate(panelHero.gameObject);
					}
						
					panelGrid.Reposition();
						
					// A fresh Item instance shows the chosen material in the compose slot;
					// clicking it calls OnCompMatDelClickHandler.
					Transform delHero = Instantiate(m_trnfItemPrf, new Vector3(0, 0, 0), Quaternion.identity) as Transform;
					delHero.parent = compHeroBg;
					delHero.localScale = new Vector3(1, 1, 1);

					UISprite uiSprite = delHero.GetComponent<UISprite>();
					uiSprite.depth = 22;
					uiSprite.SetAnchor(compHeroBg.gameObject, 0, 0, 0, 0);
					uiSprite.MakePixelPerfect();
						
					DisplayHero(uiSprite.transform.Find("Charc"), heroVO);
						
					EventDelegate.Add(delHero.GetComponent<UIEventTrigger>().onClick, OnCompMatDelClickHandler);
						
				}
					
					// Compose cost is zeroed for the tutorial run.
					m_nCompGold = 0;
				
					DisplayMessage("[6A3409]合成は[E50000]100%成功＆無料[-]。さぁ、合成ボタンをタッチしてみて。");
					
					break;
				case 6:
					
					DisplayTopMessage("合成ボタンをタッチしてみよう。", true);
					TurnOnButton(true, 0.0f, -0.05f);
					
					break;
				case 7:
				{
					
					// The compose runs, and the message appears 2.5 seconds later.
					ComposeHero2();
					
					StartCoroutine(StartDisplayMessage("[6A3409]おめでとう！合成で新しいヒーローが召喚されたよ！", 2.5f));
				}
					
					break;
				case 8:
				
					DisplayMessage("[6A3409]合成で最高ランクのヒーローを目指してがんばってみてね！");
					
					break;
				case 9:
					
					// The compose tutorial ends by loading the "main" scene instead of closing the
					// panel; the return skips the increment.
					CGameProxy.Instance.Tuto = 3;
						
					CGameProxy.Instance.TutoCompStep = -1;
					
					CGameProxy.Instance.ExeLoadLevelAsync("main");
					
					return;
			}
			
			CGameProxy.Instance.TutoCompStep++;
		}else if(m_nDv == 2)
		{
			switch(CGameProxy.Instance.TutoEqmtStep)
			{
				case 3:
				
					DisplayTopMessage("装備生成するヒーローをタッチしてみよう。", true);
					TurnOnButton(true, -0.37f, -0.115f);
					
					break;
				case 4:
					
					this.m_nSelHeroNo = CGameProxy.Instance.HeroList[0].HeroNo;
					
					OpenHeroPopup(false);
					
					DisplayTopMessage("装備生成ボタンをタッチしてみよう。", true);
					TurnOnButton(true, -0.17f, -0.35f);
					
					break;
				case 5:
					
					OpenHeroEquipment(true);
				
					DisplayMessage("[6A3409]装備生成はヒーローを強くする方法の一つだよ。");
				
					break;
				
				case 6:
					
					DisplayMessage("[6A3409]チュートリアルでは[E50000]クリスタル[-]消費無しだからさっそく試してみよう。");
					
					break;
					
				case 7:
				
					DisplayTopMessage("生成ボタンをタッチしてみよう。", true);
					TurnOnButton(true, 0.17f, -0.28f);
				
					break;
				case 8:
					
					// The first equipment generation; its message follows after 1.7 seconds.
					SelectEquipment2();
						
					StartCoroutine(StartDisplayMessage("[6A3409]装備生成は[E50000]武器、盾、鎧[-]の生成/装備が同時に行わて更に一定確率で[E50000]オプション装備[-]ができるよ。", 1.7f));
					
					break;
				case 9:
					
					DisplayMessage("[6A3409]生成は全ての装備を上書きしちゃうから気に入った装備は[E50000]ロック[-]機能を利用してね。");
				
					break;
				case 10:
					
					DisplayMessage("[6A3409]じゃあ、さっそく[E50000]ロック[-]機能を試してみよっか？");
				
					break;
				
					
				case 11:
				
					DisplayTopMessage("ロックボタンをタッチしてみよう。", true);
					TurnOnButton(true, -0.29f, 0.15f);
				
					break;
				case 12:
				
					// Lock index 1 is applied before the second generation in step 13, which then
					// shows the locked slot kept.
					SelectEqmtLock(1);
					
					DisplayTopMessage("生成ボタンをタッチしてみよう。", true);
					TurnOnButton(true, 0.17f, -0.28f);

					break;
				case 13:
					
					SelectEquipment2();
						
					StartCoroutine(StartDisplayMessage("[6A3409][E50000]ロック[-]した装備の保護ができたよ。", 1.7f));
					
					break;
				
				
				
				case 14:
				
					DisplayMessage("[6A3409]上位グレードの[E50000]装備生成[-]にチャレンジして、ヒーローを強くしてみてね！");
				
					break;
				case 15:
					
					// Like the compose tutorial, this one finishes by loading "main".
					CGameProxy.Instance.Tuto = 4;
						
					CGameProxy.Instance.TutoEqmtStep = -1;
					
					CGameProxy.Instance.ExeLoadLevelAsync("main");
					
					return;
			}
			
			
			CGameProxy.Instance.TutoEqmtStep++;
			
		}else if(m_nDv == 5)
		{
			switch(CGameProxy.Instance.TutoChgStep)
			{
				case 3:
				
					DisplayMessage("[6A3409]新しいヒーローを用意したから、このヒーローを[E50000]入れ替え[-]してみて。");
						
					break;
					
				
				
				case 4:
					
					DisplayTopMessage("チームに編成するヒーローを選択してみよう。", true);
					TurnOnButton(true, -0.37f, -0.116f);
					
					break;
				case 5:
				
					this.m_nSelHeroNo = CGameProxy.Instance.HeroList[0].HeroNo;
					
					OpenHeroPopup(false);
					
					DisplayTopMessage("編成ボタンをタッチしてみよう。", true);
					TurnOnButton(true, 0.0f, -0.44f);
					
					break;
				case 6:
					
					DisplaySelectButton();
				
					DisplayTopMessage("入れ替えをするヒーローを選択してみよう。", true);
					TurnOnButton(true, 0.31f, 0.11f);
					
					break;
				case 7:
					
					// Exchanges the selected hero with team slot 2, the slot highlighted in step
					// 6.
					ExchangeHeroesByRegNo(2);
				
					DisplayMessage("[6A3409]こうやってヒーローを編成して、チームを戦略的に編成していこう。");
				
					break;
				case 8:
					
					DisplayMessage("[6A3409]チーム編成をしたからロビーに戻ろう！");
				
					break;
				case 9:
				
					DisplayTopMessage("戻るボタンをタッチしてロビーに戻ろう。", true);
					TurnOnButton(true, -0.43f, 0.4f);
					
					break;
				case 10:
					
					// This branch has no terminal case that resets TutoChgStep; after GoBack, the
					// counter still increments.
					GoBack();
				
					break;
			}
			
			CGameProxy.Instance.TutoChgStep++;
			
		}
		
		// Marks the tutorial state again after every step that does not return early.
		if(99 != m_nScene)
			m_nOldScene = m_nScene;
		m_nScene = 99;
	}

	private IEnumerator StartDisplayMessage(string sMsg, float fSec)
	{
		// Delays the girl's message; for example, 2.5 seconds after an enchant starts.
		yield return new WaitForSeconds(fSec);
		
		DisplayMessage(sMsg);
	}

	public void DisplayTopMessage(string sStr, bool bForward)
	{
		Transform tutorial = m_trnfRoot.Find("PanelTutorial");
		
		tutorial.Find("TopText/Label").GetComponent<UILabel>().text = sStr;
		
		TweenPosition tp = tutorial.Find("TopText").GetComponent<TweenPosition>();
    	// The top text slides along y 600 from x 5000 to x 0. Playing forward slides it in;
    	// playing in reverse slides it back out, which GoNextStep uses with empty text.
    	tp.from = new Vector3(5000.0f, 600.0f, 0);
		tp.to = new Vector3(0.0f, 600.0f, 0);
		
		if(bForward)
			tp.PlayForward();
		else
			tp.PlayReverse();
		
		tp.enabled = true;
	}
	
	private void TurnOnButton(bool bOn, float xOffset, float yOffset)
	{
		Transform tutorial = m_trnfRoot.Find("PanelTutorial");
		Transform btn = tutorial.Find("Button");
		
		// Offsets are relative to the anchor. For example, (-0.37, -0.115) places the highlight
		// left of centre and slightly below it.
		btn.GetComponent<UIAnchor>().relativeOffset = new Vector2(xOffset, yOffset);
		
		btn.gameObject.SetActive(bOn);
		
		if(bOn)
		{
			// All three tweens restart from the beginning each time, so the highlight animation
			// replays for every step; turning the button off only hides it.
			TweenScale scale = btn.Find("Background").GetComponent<TweenScale>();
			scale.ResetToBeginning();
			scale.enabled = true;
			
			TweenRotation rotation = btn.Find("Background").GetComponent<TweenRotation>();
			rotation.ResetToBeginning();
			rotation.enabled = true;
			
			TweenAlpha alpha = btn.Find("Background").GetComponent<TweenAlpha>();
			alpha.ResetToBeginning();
			alpha.enabled = true;
		}
	}

	public void DisplayMessage(string sStr)
	{
		Transform girl = m_trnfRoot.Find("PanelTutoGirl");
		
		girl.Find("Text/Label").GetComponent<UILabel>().text = sStr;
		// The continue button is hidden until StartShowButton shows it two seconds later, so a
		// step cannot be skipped right away.
		girl.Find("Text/Button").gameObject.SetActive(false);
		
		girl.gameObject.SetActive(true);
		
		// The coroutine is started by name, so it runs the StartShowButton method below.
		StartCoroutine("StartShowButton");
	}
	
	private IEnumerator StartShowButton()
	{
		yield return new WaitForSeconds(2);
	
		m_trnfRoot.Find("PanelTutoGirl/Text/Button").gameObject.SetActive(true);
	}
	
	/// <summary>
	/// Clears the girl popup, slides the top text out and hides the highlight before advancing, so
	/// leftover prompts never overlap the next step.
	/// </summary>
	public void GoNextStep()
	{
		Transform girl = m_trnfRoot.Find("PanelTutoGirl");

		girl.gameObject.SetActive(false);
		
		girl.Find("Text/Label").GetComponent<UILabel>().text = string.Empty;
		girl.Find("Img").gameObject.SetActive(false);
		
		
		DisplayTopMessage(string.Empty, false);
		TurnOnButton(false, 0.0f, 0.0f);
		
		ProcessTutorial();
	}
	
	private void SetHeroList() 
	{
		m_prevHeroCount = CGameProxy.Instance.HeroList.Count;
		
		// Clears old cells first so a rebuild does not append duplicates.
		if(m_trnfGrid.childCount != 0)
			m_grid.ClearItem(false);
		
		for(int i=0; i<m_prevHeroCount; i++)
		{
			CHeroVO heroVO = CGameProxy.Instance.HeroList[i];
			
			TeamCellData cellData = new TeamCellData();
			cellData.Index = i;
			cellData.heroVO = heroVO;
			// Each cell calls OnClickHandler on this controller by name when clicked.
			cellData.sEventClickMethod = new EventDelegate(this, "OnClickHandler");
			
			// Passing false here and calling UpdateAllCellData once afterwards refreshes the cells
			// in one pass.
			m_grid.AddItem(cellData, false);
		}
		
		m_grid.UpdateAllCellData();
		
		// The shop button shows only for small lists; 8 heroes show it, 9 hide it.
		if(m_prevHeroCount <= 8)
			m_trnfWindow.Find("ButtonGoShop").gameObject.SetActive(true);
		else
			m_trnfWindow.Find("ButtonGoShop").gameObject.SetActive(false);

	}
	#region Inherit
	
	private void OnDestroy() 
	{
		// Unsubscribing is skipped when no proxy instance exists.
		if (CGameProxy.Instance != null) 
		{
			CGameProxy.Instance.CancelComposedHeroFinish -= this.CancelComposedHeroFinishHandler;
			CGameProxy.Instance.RandomLevelUpFinish -= this.RandomLevelUpFinishHandler;
			CGameProxy.Instance.ActiveItemFinish -= this.ActiveItemFinishHandler;
			
			CGameProxy.Instance.SelectEquipmentFinish -= this.SelectEquipmentFinishHandler;
			
			CGameProxy.Instance.EnchantHeroFinish 	-= this.EnchantHeroHandler;
			CGameProxy.Instance.ComposeHeroFinish 	-= this.ComposeHeroHandler;
			
			CGameProxy.Instance.UpdatePostBox 			-= this.UpdatePostBoxHandler;
			CGameProxy.Instance.UpdateMessage 			-= this.UpdateMessageHandler;
			CGameProxy.Instance.UpdateResource 			-= this.UpdateResourceHandler;
			
			CGameProxy.Instance.AddComposeHeroCompleteFinish	-= this.AddComposeHeroCompleteFinishHandler;
		}
	}
	#endregion
}
