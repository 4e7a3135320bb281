/*
 * Drives the main lobby screen. On start it either hands off to the dungeon tutorial or does the
 * full setup: it loads camera points, assets, sounds and the nine team characters, fills the
 * account header, wires up the PvP and team-battle grids, and subscribes handlers to CGameProxy
 * events. The server requests fired at the end of Start report back through those handlers, and
 * OnDestroy removes every handler that Start added. The attendance popup saves and restores
 * m_nScene around itself. The timed-goods tooltip starts coroutines that rewrite a remaining-time
 * label once per second while the shared m_bTimer flag stays true, or until the monthly pass runs
 * out.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using LitJson;

public partial class CMainController : MonoBehaviour
{
	private Transform m_trnfSel;
	/// <summary>
	/// Nine spawn points, three per team: index i belongs to team i/3, slot i%3.
	/// </summary>
	private Transform[] m_arrPos;
	/// <summary>
	/// Character instances that line up with m_arrPos; a slot stays null when the team list has no
	/// hero there.
	/// </summary>
	private Transform[] m_arrTrnf;	
	/// <summary>
	/// Camera targets indexed by team number 0 to 2; Start tweens the camera to the one for
	/// CGameProxy.Instance.ActiveTeam.
	/// </summary>
	private Vector3[] m_v3PosCam;	
	/// <summary>
	/// Current screen id; OpenAttendPopup sets it to 16 and keeps the prior value in m_nOldScene
	/// for CloseAttend to restore.
	/// </summary>
	private int m_nScene = 0;
	private Animator m_ani;	
	//	카메라가 오른쪽으로 (캐릭터가 왼쪽에 등장)
	private bool m_bMoveRight = false;
	//	카메라가 왼쪽으로 (캐릭터가 오른쪽에 등장)
	private bool m_bMoveLeft = false;
	//	전투팀의 중앙 위치
	private int m_nBaseIdx = 0;
	private float m_fSpeed = 5f;
	private Boolean m_bTouch;		
	//	전투팀으로 이동할 때 시작 x position
	private float m_fStartPosX;
	private Boolean m_bMenuOpen = false;
	private Boolean m_bF1 = true;
	private Boolean m_bF2 = true;
	private Boolean m_bF3 = true;

	private string sCharacterAtlasNo;	
	private Transform m_trFootBtnBox;
	private Transform m_trnfTopUI;	
	private Transform m_trnfRoot;
	//	전투팀 구분
	private int m_nTeamIdx = 0;	
	private Transform m_trnfItemPrf;	
	private Transform m_trnfRsltPrf;
	private Transform m_trnfActPrf;
	private Transform m_trnfActUpgPrf;
	private AudioClip m_auKeyRewd;
	private AudioClip m_auPss;
	private AudioClip m_auActUpg;
	private AudioClip m_auAttd;	
	private AssetBundle m_bundleTuto;
	/// <summary>
	/// Shared run flag for the remaining-time coroutines. DisplayUseGoodsTooltip clears it before
	/// starting a new countdown. A countdown sets it true after its first second and keeps looping
	/// only while it stays true.
	/// </summary>
	private bool m_bTimer = false;
	private bool m_bTimer2 = false;

	private bool m_bNowNotice;

	private Transform m_trnfIndc2;
	private Transform m_trnfPvpRewdPrf;
	private Transform m_trnfPvpRankPrf;

	private Transform m_trnfPvp;
	private Transform m_trnfPvpGrid;
	private UIReuseGrid m_pvpGrid;
	private IReuseCellData[] m_pvpEquipHero = new IReuseCellData[3];
	private int m_nDeckIdx;
	private bool m_bRemTime;
	private UILabel m_lblRemTime;

	private AssetBundle m_bundleUIChar;

	private string m_selectHeroInfo;

	private Transform m_trnfTeamBtl;
	private Transform m_trnfTeamBtlGrid;
	private Transform m_trnfIndc3;
	private UILabel m_lblRemTPvpTime;
	private bool m_bRemTPvpTime;
	private bool m_bRemTpvpAppTime;


	private UIReuseGrid m_teamBtlGrid;

	private string m_sTPvpTime;

	private UILabel m_lbRemTpvp;

	private int m_nOldSceneNo;
	private int m_nPssItemGold;
	private int m_nSelKeyItemCd;
	private UIButton m_uiBtnSel;
	private CActiveItemVO m_actitemVO;
	private bool m_bActSk;
	private int m_nTutoStep = 0;
	private int m_nDv;
	private int m_nMaxPg;
	private int m_nCurPg;
	private int m_nHelpDv;
	private int m_nOldScene;

	private int m_nPvpPssItemGold;
	private int m_nTPvpPssItemGold;
	//	전투팀의 영웅 리스트
	private List<CHeroVO> m_heroList;
	//	선택된 영웅번호
	private int m_nSelectedHeroNo;
	//	펫 장착해제 화면에서 선택된 영웅번호
	private int m_nDelHeroNo;

	void Awake()
	{
	}

	// Use this for initialization
	void Start ()
	{
		// With the tutorial flag at "N" only the dungeon tutorial is requested and none of the
		// setup below runs, so the fields keep their defaults and no CGameProxy handler is added.
		if(CGameProxy.Instance.Tutorial=="N")
		{
			CGameProxy.Instance.GetDungeonTutorial();
		}
		else
		{
			//	로그를 보여줌
			NGUIDebug.Log(string.Empty);
			CGameProxy.Instance.StartCheckWing();
			
			//	배경음
			if(CGameProxy.Instance.BGM == "N")
			{
				// The GameController AudioSource carries the background music. It is stopped when
				// BGM is "N"; otherwise it is started only if not already playing, so a track in
				// progress is not restarted.
				GameObject.Find("GameController").audio.Stop();
			}
			else
			{
				if(GameObject.Find("GameController").audio.isPlaying == false)
					GameObject.Find("GameController").audio.Play();
			}
		
			m_bundleTuto = CGameProxy.Instance.GetAssetBundle("Tuto001.unity3d");

			//	캐릭터 팀별 이동 카메라 좌표
			m_v3PosCam = new Vector3[3];
			//	0(1팀)
			m_v3PosCam[0] = new Vector3(1.70f, 5.349524f, 12.1f);	
			//	1(2팀)
			m_v3PosCam[1] = new Vector3(-5.016995f, 5.349524f, 7.375626f);	
			//	2(3팀)
			m_v3PosCam[2] = new Vector3(-13.1f, 5.349524f, 12.1f);
			
			//	UI Load
			m_bundleUIChar = CGameProxy.Instance.GetAssetBundle("UICharacters.unity3d");
			
			m_arrPos = new Transform[9];
			//	캐릭터를 불러옴
			m_arrTrnf = new Transform[9];
			
			//	포지션만 불러옴
			m_arrPos[0] = GameObject.Find("Pos01").transform;
			m_arrPos[1] = GameObject.Find("Pos02").transform;
			m_arrPos[2] = GameObject.Find("Pos03").transform;
			m_arrPos[3] = GameObject.Find("Pos11").transform;
			m_arrPos[4] = GameObject.Find("Pos12").transform;
			m_arrPos[5] = GameObject.Find("Pos13").transform;
			m_arrPos[6] = GameObject.Find("Pos21").transform;
			m_arrPos[7] = GameObject.Find("Pos22").transform;
			m_arrPos[8] = GameObject.Find("Pos23").transform;
			
			m_trnfRoot = transform;		
			//	아이템 아이콘 로딩
			m_trnfItemPrf = Resources.Load("Item",typeof(Transform)) as Transform;			
			m_trnfActPrf = Resources.Load("ActiveItem",typeof(Transform)) as Transform;
			
			AssetBundle tmpBundle = CGameProxy.Instance.GetAssetBundle("Effects001.unity3d");
			//	아이템 리절트 이펙트 로딩
			m_trnfRsltPrf = tmpBundle.Load("free_treasure_box_FX",typeof(Transform)) as Transform;
			m_trnfActUpgPrf = tmpBundle.Load("PlayerSkillFX",typeof(Transform)) as Transform;
			
			tmpBundle = CGameProxy.Instance.GetAssetBundle("Sounds001.unity3d");
			
			m_auKeyRewd = tmpBundle.Load("001_main_keyopenbox_001",typeof(AudioClip)) as AudioClip;
			m_auPss = tmpBundle.Load("001_main_passive_001",typeof(AudioClip)) as AudioClip;
			m_auActUpg = tmpBundle.Load("001_main_activeupgrade_001",typeof(AudioClip)) as AudioClip;
			m_auAttd = tmpBundle.Load("001_dg_stamp_002",typeof(AudioClip)) as AudioClip;

			AssetBundle lMonsterBundle = CGameProxy.Instance.GetAssetBundle("Characters001.unity3d");

			// Slot i maps to team i/3 and position i%3, so i=5 reads TeamAllList[1][2] and spawns
			// at m_arrPos[5], the Pos13 point; empty slots are skipped.
			for(int i=0;i<9;i++)
			{
				if(CGameProxy.Instance.TeamAllList[i/3][i%3] != null)
				{
					CGameProxy.Instance.TeamAllList[i/3][i%3].Init();
					//	fix pos
					m_arrTrnf[i] = Instantiate(CGameProxy.Instance.TeamAllList[i/3][i%3].CharacterPrefab, 
						                           m_arrPos[i].position, 
						                           m_arrPos[i].rotation)	as Transform;
					// Replaces the spawn point's rotation, so each spawned character is turned 180
					// degrees about Y.
					m_arrTrnf[i].eulerAngles = new Vector3(0,180,0);
					
					// The shadow is placed 0.02 above the character's position, laid flat with 90
					// degrees on X, and parented so it moves with the character.
					Transform Shadow = 	Instantiate(Resources.Load("CharShadow",typeof(Transform)), 
						new Vector3(m_arrTrnf[i].position.x,m_arrTrnf[i].position.y+0.02f,m_arrTrnf[i].position.z),
						m_arrTrnf[i].rotation) as Transform;
					Shadow.eulerAngles = new Vector3(90,0,0);
					Shadow.localScale = new Vector3(1.1f,1.1f,1.1f);
					Shadow.parent = m_arrTrnf[i];
				}
			}

			//	Default camera load
			TweenPosition tmpCam = Camera.main.transform.GetComponent<TweenPosition>();
			// ActiveTeam indexes m_v3PosCam directly, so it must be 0, 1 or 2.
			tmpCam.to = m_v3PosCam[CGameProxy.Instance.ActiveTeam];
			tmpCam.enabled = true;
			//	Active team
			m_nTeamIdx = CGameProxy.Instance.ActiveTeam;		
			
			m_trFootBtnBox = m_trnfRoot.Find("PanelWindow/Menu").transform;	
			// GoBattle starts disabled and is enabled only when area 1 has at least one dungeon.
			m_trFootBtnBox.Find("GoBattle").GetComponent<UIButton>().isEnabled = false;
			CAreaVO _area = CGameProxy.Instance.GetArea(1);
			if(_area.DungeonList.Count > 0)
				m_trFootBtnBox.Find("GoBattle").GetComponent<UIButton>().isEnabled = true;
			
			m_trnfTopUI = m_trnfRoot.Find("PanelWindow/TopUI");
			Transform tmpAct = m_trnfRoot.Find("PanelWindow/Account");
			tmpAct.Find("Lvl").GetComponent<UILabel>().text = string.Format("Lv{0} ",CGameProxy.Instance.AccountLevelManager.GetLevel(CGameProxy.Instance.AccExperience));
			tmpAct.Find("Nickname").GetComponent<UILabel>().text = CGameProxy.Instance.Nickname;
			tmpAct.Find("Progress Bar").GetComponent<UISlider>().value = CGameProxy.Instance.AccountLevelManager.GetExprRatio(CGameProxy.Instance.AccExperience);
			// Shows the slider value as a percentage with one or two decimals, e.g. 0.4567 gives
			// "45.67%" and 0.5 gives "50.0%".
			tmpAct.Find("Progress Bar/Label").GetComponent<UILabel>().text = (tmpAct.Find("Progress Bar").GetComponent<UISlider>().value *100).ToString("0.0#")+"%";

			//	튜토리얼
			if(CGameProxy.Instance.Guides[0] == "N")
			{
				tmpAct.Find("ButtonAct/First").gameObject.SetActive(true);
			}
			else if(CGameProxy.Instance.IsLevelUp)
			{
				tmpAct.Find("ButtonAct/First").gameObject.SetActive(true);
			}
			else
			{
				tmpAct.Find("ButtonAct/First").gameObject.SetActive(false);
			}
			
			// A profile image string that is neither empty nor the literal "null" is loaded into
			// the texture by the LoadImage coroutine; otherwise the default sprite is shown
			// instead.
			if(CGameProxy.Instance.ProfileImage != string.Empty && CGameProxy.Instance.ProfileImage != "null")
			{
				tmpAct.Find("Image").gameObject.SetActive(false);
				tmpAct.Find("Texture").gameObject.SetActive(true);
				StartCoroutine(LoadImage(tmpAct.Find("Texture").GetComponent<UITexture>(),CGameProxy.Instance.ProfileImage));
				
			}	else
			{
				tmpAct.Find("Image").gameObject.SetActive(true);
				tmpAct.Find("Texture").gameObject.SetActive(false);
			}
			m_trnfPvp = m_trnfRoot.Find("PanelPvp");
			m_trnfPvpGrid = m_trnfPvp.Find("Bg/Sprite/TabSprite2/Panel/Grid");
			m_trnfIndc2 = m_trnfRoot.Find("PanelIndicator2");
			m_lblRemTime = m_trnfPvp.Find("Bg/Sprite/TabSprite1/Label").GetComponent<UILabel>();
			m_pvpGrid = m_trnfPvpGrid.GetComponent<UIReuseGrid>();
			// The PvP grid, like the team-battle grid below, builds its rows as PvPCell.
			m_pvpGrid.m_CellType = typeof(PvPCell);
			
			m_trnfPvpRewdPrf = Resources.Load("PvpRewardItem",typeof(Transform)) as Transform;
			m_trnfPvpRankPrf = Resources.Load("PvpRankItem",typeof(Transform)) as Transform;
			
			m_trnfTeamBtl = m_trnfRoot.Find("PanelTeamPvp");
			m_trnfTeamBtlGrid = m_trnfTeamBtl.Find("Bg/Sprite/TabSprite2/Panel/Grid");
			m_teamBtlGrid = m_trnfTeamBtlGrid.GetComponent<UIReuseGrid>();
			m_teamBtlGrid.m_CellType = typeof(PvPCell);

			// CGameProxy.Instance holds these delegates, so each one added in this block is
			// removed again in OnDestroy.
			CGameProxy.Instance.UpdateResource += new CGameProxy.UpdateResourceDelegate(UpdateResourceHandler);
			CGameProxy.Instance.UpdateMessage += new CGameProxy.UpdateMessageDelegate(UpdateMessageHandler);
			CGameProxy.Instance.UpdateChatMessage += new CGameProxy.UpdateChatMessageDelegate (UpdateChatMessageHandler);
			CGameProxy.Instance.UpdatePostBox += new CGameProxy.UpdatePostBoxDelegate(UpdatePostBoxHandler);
			
			CGameProxy.Instance.GetAccountAchieveRewardsCountFinish += new CGameProxy.GetAccountAchieveRewardsCountFinishDelegate(GetAccountAchieveRewardsCountFinishHandler);	
			CGameProxy.Instance.UseGoodsUpdate += new CGameProxy.UseGoodsUpdateDelegate(UseGoodsUpdateHandler);
			CGameProxy.Instance.UpgradeActiveSkillFinish += new CGameProxy.UpgradeActiveSkillFinishDelegate(UpgradeActiveSkillFinishHandler);
			CGameProxy.Instance.SelectKeyRewardFinish += new CGameProxy.SelectKeyRewardFinishDelegate(SelectKeyRewardFinishHandler);
			CGameProxy.Instance.UpdMissionFinish += new CGameProxy.UpdMissionFinishDelegate(UpdMissionFinishHandler);
			CGameProxy.Instance.UpdGuideFinish += new CGameProxy.UpdGuideFinishDelegate(UpdGuideFinishHandler);
			
			
			CGameProxy.Instance.GetMyInfoFinish += new CGameProxy.GetMyInfoFinishDelegate(GetMyInfoFinishHandler);
			CGameProxy.Instance.GetPvpInfoFinish += new CGameProxy.GetPvpInfoFinishDelegate(GetPvpInfoFinishHandler);
			CGameProxy.Instance.GetPvpHeroListFinish += new CGameProxy.GetPvpHeroListFinishDelegate(GetPvpHeroListFinishHandler);
			CGameProxy.Instance.GetPvpRewardsListFinish += new CGameProxy.GetPvpRewardsListFinishDelegate(GetPvpRewardsListFinishHandler);
			CGameProxy.Instance.GetPvpRankingListFinish += new CGameProxy.GetPvpRankingListFinishDelegate(GetPvpRankingListFinishHandler);
			CGameProxy.Instance.RemovePvpDeckFinish += new CGameProxy.RemovePvpDeckFinishDelegate(RemovePvpDeckFinishHandler);
			CGameProxy.Instance.ChangePvpDeckFinish += new CGameProxy.ChangePvpDeckFinishDelegate(ChangePvpDeckFinishHandler);
			CGameProxy.Instance.GetFreeBattleInfoFinish += new CGameProxy.GetFreeBattleInfoFinishDelegate(GetFreeBattleInfoFinishHandler);
			CGameProxy.Instance.GetGameUserNotiInfoFinish += new CGameProxy.GetGameUserNotiInfoFinishDelegate(GetGameUserNotiInfoHandler);
			CGameProxy.Instance.GetGuildInviteCntFinish += new CGameProxy.GetGuildInviteCntFinishDelegate(GetGuildInviteCntFinishHandler);
			CGameProxy.Instance.AddTeamBtlInfoFinish += new CGameProxy.AddTeamBtlInfoFinishDelegate(AddTeamBtlInfoFinish);
			CGameProxy.Instance.UpdTeamBtlDeckFinish += new CGameProxy.UpdTeamBtlDeckFinishDelegate(UpdTeamBtlDeckFinishHandler);
			CGameProxy.Instance.DelTeamBtlDeckFinish += new CGameProxy.DelTeamBtlDeckFinishDelegate(DelTeamBtlDeckFinishHandler);
			CGameProxy.Instance.GetTeamBtlRank50Finish += new CGameProxy.GetTeamBtlRank50FinishDelegate(GetTeamBtlRank50FinishHandler);
			CGameProxy.Instance.GetTeamBtlRewardsListFinish += new CGameProxy.GetTeamBtlRewardsListFinishDelegate(GetTeamBtlRewardsListFinishHandler);
			
			// Called once directly so the resource display is filled before any UpdateResource
			// event arrives.
			UpdateResourceHandler();

			// Results of these requests reach the screen through the handlers registered above,
			// e.g. the guild invite count through GetGuildInviteCntFinishHandler.
			CGameProxy.Instance.GetNewPost();
			CGameProxy.Instance.GetAccountAchieveRewardsCount();
			CGameProxy.Instance.GetGuildInviteCnt();
			CGameProxy.Instance.PreviousList.Clear();
			m_trnfRoot.Find("PanelWindow/NoDeck").gameObject.SetActive(false);

			// An open mission ("N" in Missions[0]) takes priority; guide 12 opens only when there
			// is none and guide 2 is still "N".
			if (CGameProxy.Instance.Missions [0] == "N") 
			{
					OpenMission ();
			} else 
			{
					if (CGameProxy.Instance.Guides [2] == "N") 
							OpenGuide (12);
			}

			// IsAttendOpen is set only after the popup is built, because OpenAttendPopup animates
			// today's stamp only while the flag is still false; later Start runs skip the popup
			// while it stays true.
			if(!CGameProxy.Instance.IsAttendOpen)
			{
				OpenAttendPopup();
				CGameProxy.Instance.IsAttendOpen = true;
			}

			ChangeTeamTweenFinish ();
			UIButton btn = m_trFootBtnBox.Find ("MobbloMenu1").GetComponent<UIButton> ();
		}
	}
	
	//	현재 내위치에 길드가입초대 개수 표시
	private void GetGuildInviteCntFinishHandler(int nCnt)
	{
		// A nonzero count shows the badge with the number; a zero count leaves the badge as it is,
		// so this handler never hides it.
		Transform tmp = m_trnfTopUI.Find("Guild");
		if(nCnt != 0)
		{

			tmp.Find("Noti").gameObject.SetActive(true);
			tmp.Find("Noti/Label").GetComponent<UILabel>().text = nCnt.ToString();
		}
	}
	
	//	출석체크 오픈(눌렸을 때 출석체크 됨)
	public void OpenAttendPopup()
	{
		// The previous screen id is kept so CloseAttend can return to it.
		m_nOldScene = m_nScene;
		m_nScene = 16;
		//	각 Index에 모두 추가해 준다.
		
		Transform trnf = m_trnfRoot.Find("PanelAttend");
		Transform bg = trnf.Find("Bg");
		
		// Reward i fills the slot named AttendReward plus i+1 as two digits, e.g. i=0 uses
		// AttendReward01 and i=11 uses AttendReward12, so the list must not be longer than the
		// slots under Bg.
		for(int i=0;i<CGameProxy.Instance.AttendRewardList.Count;i++)
		{
			CAttendRewardVO vo = CGameProxy.Instance.AttendRewardList[i];
			//	0. Background
			Transform loc = bg.Find("AttendReward"+(i+1).ToString("0#"));
			// Special rewards get the alternate background sprite and the hero effect; other slots
			// keep the sprite they already have.
			if(vo.SpcYn == "Y")
			{
				loc.GetComponent<UISprite>().spriteName = "Att_bg_2";
				loc.Find("attend_hero_fx").gameObject.SetActive(true);	
			}
			loc.Find("SeqNo").GetComponent<UILabel>().text = vo.SequenceNo.ToString();
			//	2. sprite
			//	item
			//    3. label : count
			string val = string.Empty;         
			//	gold
			if(vo.ItemCode == 0)
				val = "money";
			//	crystal
			else if(vo.ItemCode == 10000)
				val = "magic";
			//	diamond
			else if(vo.ItemCode == 20001)
				val = "diamond";
			//	wing
			else if(vo.ItemCode == 20002)
				val = "wing";
			//	ap
			else if(vo.ItemCode == 30001)
				val = "Att_point";
			//	enchant
			else if(vo.ItemCode == 10301)
				val ="Att_ench";
			//	card
			else if(vo.ItemCode>40000 && vo.ItemCode<50000){
				// Card codes from 40001 to 49999 split at 40101: 40101 and below use the gold hero
				// sprite, higher codes the normal hero sprite.
				if(vo.ItemCode <= 40101)
					val ="Att_goldhero";
				else
					val ="Att_nomalhero";
			}

			// An item code matching no branch sets an empty sprite name. Below, positive counts
			// show as "x" with thousands separators, e.g. 1500 gives "x1,500", and zero or
			// negative counts as a star with the absolute value, e.g. -3 gives "★3".
			loc.Find("Sprite").GetComponent<UISprite>().spriteName = val;
			//	count
			if(vo.Count > 0)
				loc.Find("Label").GetComponent<UILabel>().text = "x"+vo.Count.ToString("#,###");
			else
				loc.Find("Label").GetComponent<UILabel>().text = "★"+Mathf.Abs(vo.Count).ToString();
			// Every day up to AttendCount gets its stamp cover, but only the day equal to
			// AttendCount animates, and only while IsAttendOpen is false. For example, AttendCount
			// 3 covers days 1 to 3 and animates day 3.
			if(CGameProxy.Instance.AttendCount>=vo.SequenceNo)
			{
				if(CGameProxy.Instance.AttendCount == vo.SequenceNo)
				{
					if(CGameProxy.Instance.IsAttendOpen == false)
					{
						// The scale tween is rewound and re-enabled so it plays from the start,
						// and PlaySoundHandler runs when it finishes.
						TweenScale scale = loc.Find("Cover/Sprite").GetComponent<TweenScale>();
						scale.ResetToBeginning();
						EventDelegate.Add(scale.onFinished,PlaySoundHandler);
						scale.enabled = true;
					}
				}
				loc.Find("Cover").gameObject.SetActive(true);
			}
		}
		
		// The panel is activated only after every slot has been filled.
		trnf.gameObject.SetActive(true);
	}

	/// <summary>
	/// Finish callback of the attendance stamp tween; passes sound index 4 to PlaySound.
	/// </summary>
	private void PlaySoundHandler()
	{
		PlaySound(4);
	}
	
	void OnDestroy()
	{
		// Guarded against a proxy that is already gone. Removing a handler that Start never added,
		// as on the tutorial path, leaves the event unchanged.
		if(CGameProxy.Instance!=null)
		{
			CGameProxy.Instance.GetFreeBattleInfoFinish			-= GetFreeBattleInfoFinishHandler;
			CGameProxy.Instance.GetPvpHeroListFinish			-= GetPvpHeroListFinishHandler;
			CGameProxy.Instance.GetPvpRewardsListFinish			-= GetPvpRewardsListFinishHandler;
			CGameProxy.Instance.GetPvpRankingListFinish			-= GetPvpRankingListFinishHandler;
			CGameProxy.Instance.RemovePvpDeckFinish				-= RemovePvpDeckFinishHandler;
			CGameProxy.Instance.ChangePvpDeckFinish				-= ChangePvpDeckFinishHandler;
			CGameProxy.Instance.GetPvpInfoFinish				-= GetPvpInfoFinishHandler;
			
			CGameProxy.Instance.GetMyInfoFinish					-= GetMyInfoFinishHandler;
			
			CGameProxy.Instance.UpdGuideFinish					-= UpdGuideFinishHandler;
			CGameProxy.Instance.UpdMissionFinish				-= UpdMissionFinishHandler;
			
			CGameProxy.Instance.UpgradeActiveSkillFinish		-= UpgradeActiveSkillFinishHandler;
			CGameProxy.Instance.SelectKeyRewardFinish			-= SelectKeyRewardFinishHandler;
			
			CGameProxy.Instance.GetAccountAchieveRewardsCountFinish -= GetAccountAchieveRewardsCountFinishHandler;
			
			CGameProxy.Instance.UpdatePostBox					-= UpdatePostBoxHandler;
			
			CGameProxy.Instance.UpdateMessage					-= UpdateMessageHandler;
			CGameProxy.Instance.UpdateChatMessage				-= UpdateChatMessageHandler;
			CGameProxy.Instance.UpdateResource 					-= UpdateResourceHandler;
			CGameProxy.Instance.UseGoodsUpdate					-= UseGoodsUpdateHandler;
			CGameProxy.Instance.GetGameUserNotiInfoFinish		-= GetGameUserNotiInfoHandler;	
			CGameProxy.Instance.GetGuildInviteCntFinish			-= GetGuildInviteCntFinishHandler;
			CGameProxy.Instance.AddTeamBtlInfoFinish			-= AddTeamBtlInfoFinish;
			
			CGameProxy.Instance.UpdTeamBtlDeckFinish			-= UpdTeamBtlDeckFinishHandler;
			CGameProxy.Instance.DelTeamBtlDeckFinish			-= DelTeamBtlDeckFinishHandler;
			CGameProxy.Instance.GetTeamBtlRank50Finish 			-= GetTeamBtlRank50FinishHandler;
			CGameProxy.Instance.GetTeamBtlRewardsListFinish  	-= GetTeamBtlRewardsListFinishHandler;
		}		
	}
	
	//	출석체크 팝업 닫기
	public void CloseAttend()
	{
		// Restores the screen id saved by OpenAttendPopup.
		m_nScene = m_nOldScene;
		m_trnfRoot.Find("PanelAttend").gameObject.SetActive(false);
	}
	
	public void DisplayUseGoodsTooltip()
	{
		UIEventTrigger __current = UIEventTrigger.current;
		// The goods number is the trigger name after its first three characters, e.g. "Use60"
		// gives 60; a tail that is not an integer makes int.Parse throw.
		int index = int.Parse(__current.name.Substring(3));
		// Icons whose sprite name contains "_off" are inactive and show no tooltip.
		if(__current.GetComponent<UISprite>().spriteName.IndexOf("_off") == -1)
		{
			Transform tip = __current.transform.parent.Find("UseDes");
			
			// Goods 35 is looked up in UseGoodsList by GoodsNo, and the first match wins.
			int itemid = 35;	//itemid == UseGoodsNo
			if(index == itemid)
			{
				CUseGoodsVO _vo = null;
				for(int i=0;i<CGameProxy.Instance.UseGoodsList.Count;i++)
				{
					if(CGameProxy.Instance.UseGoodsList[i].GoodsNo == index)
					{
						_vo = CGameProxy.Instance.UseGoodsList[i];
						break;
					}
				}
				//	정보 없을 떄
				if(_vo == null)
				{
					// With no matching entry the tooltip is closed instead of shown.
					CloseTooltip();
				}
				else
				{
					tip.Find("Nm").GetComponent<UILabel>().text = _vo.GoodsName;
					TimeSpan tm = _vo.EndDate - CGameProxy.Instance.CurrentDateTime;
					// Clearing m_bTimer before the new countdown starts makes a countdown already
					// running skip its update and leave its loop when it next sees the flag false.
					m_bTimer = false;
					UILabel lbl = tip.Find("Tm").GetComponent<UILabel>();
					// [FF8A00] and [-] are NGUI color tags around the remaining time.
					lbl.text = string.Format("(残り時間 [FF8A00]{0}[-])",GetTimeFormat(tm));
					StartCoroutine(StartUseGoodsRemainTime(_vo,lbl));
					tip.gameObject.SetActive(true);
				}
				m_bTimer2 = false;
			}
			else if(index == 60)
			{
				// Goods 60 counts down to FixMonth.ToDate; its countdown also turns the icon off
				// once the time is up.
				CGoodsVO _vo = CGameProxy.Instance.GetGoods(60);
				tip.Find("Nm").GetComponent<UILabel>().text = _vo.GoodsName;
				TimeSpan tm = CGameProxy.Instance.FixMonth.ToDate - CGameProxy.Instance.CurrentDateTime;
				UILabel lbl = tip.Find("Tm").GetComponent<UILabel>();
				lbl.text = string.Format("(残り時間 [FF8A00]{0}[-])",GetTimeFormat(tm));
				m_bTimer = false;
				StartCoroutine(StartUseGoodsRemainTime(lbl));
				tip.gameObject.SetActive(true);
			}
			else if(index == 3 || index ==4)
			{
				// Indexes 3 and 4 show guild building 3 or 4, counting down to its ExprDate.
				CGuildBdVO _vo = null;
				if(index ==3)
					_vo = CGameProxy.Instance.Building3;
				else
					_vo= CGameProxy.Instance.Building4;
				
				tip.Find("Nm").GetComponent<UILabel>().text = _vo.BuildingFunc;
				TimeSpan tm = _vo.ExprDate - CGameProxy.Instance.CurrentDateTime;
				m_bTimer = false;
				UILabel lbl = tip.Find("Tm").GetComponent<UILabel>();
				lbl.text = string.Format("(残り時間 [FF8A00]{0}[-])",GetTimeFormat(tm));
				StartCoroutine(StartUseGoodsRemainTime(lbl,_vo));
				tip.gameObject.SetActive(true);
			}
		}
	}
	
	/// <summary>
	/// Writes the label at once, waits one second, raises m_bTimer, then rewrites the label each
	/// second. The flag is checked again after each wait so a countdown cleared during the wait
	/// does not overwrite a newer tooltip. This overload has no zero check and runs until the flag
	/// is cleared.
	/// </summary>
	private IEnumerator StartUseGoodsRemainTime(CUseGoodsVO gdsVO,UILabel uiLbl)
	{
		TimeSpan tm = gdsVO.EndDate - CGameProxy.Instance.CurrentDateTime;
		uiLbl.text = string.Format("(残り時間 [FF8A00]{0}[-])",GetTimeFormat(tm));
		yield return new WaitForSeconds(1.0f);
		m_bTimer = true;
		while(1 != 0)
		{
			if(m_bTimer)
			{
				yield return new WaitForSeconds(1.0f);
				if(m_bTimer)
				{
					tm = gdsVO.EndDate - CGameProxy.Instance.CurrentDateTime;
					uiLbl.text = string.Format("(残り時間 [FF8A00]{0}[-])",GetTimeFormat(tm));
				}
			}
			else
			{
				break;
			}
		}
	}
	
	/// <summary>
	/// Counts down to the monthly pass end date. When the formatted time is "00:00:00", at start or
	/// in the loop, the Use60 icon switches to its off sprite, FixMonth is set to null and the
	/// tooltip closes, ending the coroutine.
	/// </summary>
	private IEnumerator StartUseGoodsRemainTime(UILabel uiLbl)
	{
		TimeSpan tm = CGameProxy.Instance.FixMonth.ToDate - CGameProxy.Instance.CurrentDateTime;
		string sTm = GetTimeFormat(tm);
		if(sTm != "00:00:00")
		{
			uiLbl.text = string.Format("(残り時間 [FF8A00]{0}[-])",sTm);
		}
		else
		{
			m_trnfRoot.Find("PanelWindow/Account/Use60").GetComponent<UISprite>().spriteName = "use_60_off";
			CGameProxy.Instance.FixMonth = null;
			CloseTooltip();
			yield break;
		}
		
		yield return new WaitForSeconds(1.0f);
		m_bTimer = true;
		while(1 != 0)
		{
			if(m_bTimer)
			{
				yield return new WaitForSeconds(1.0f);
				if(m_bTimer)
				{
					// FixMonth is read again each second, so it has to stay non-null while the
					// flag is true.
					tm = CGameProxy.Instance.FixMonth.ToDate - CGameProxy.Instance.CurrentDateTime;
					sTm = GetTimeFormat(tm);
					if(sTm != "00:00:00")
					{
						uiLbl.text = string.Format("(残り時間 [FF8A00]{0}[-])",sTm);
					}
					else
					{
						m_trnfRoot.Find("PanelWindow/Account/Use60").GetComponent<UISprite>().spriteName = "use_60_off";
						CGameProxy.Instance.FixMonth = null;
						CloseTooltip();
						yield break;
					}
				}
			}
			else
			{
				break;
			}
		}
	}
}
