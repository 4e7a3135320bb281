/*
 * Runs the scene for visiting another player's home. It asks CGameProxy for the visited account,
 * places that account's nine heroes (three teams of three) on fixed scene anchors, and fills the
 * NGUI window with account, friend, guild, mercenary-counter and visitor-list data. The flow is
 * event-driven: Start subscribes handlers to CGameProxy events and sends the first request, and
 * each *Finish handler redraws the parts of the window it receives data for. Shared state is the
 * visited account, its team array, the shown team index (which also picks one of three camera
 * positions) and a visitor list paged five at a time. m_nScene is a mode flag (0 normal, 90 help
 * open, 99 leaving) that GoBack reads for the Escape key.
 */
using UnityEngine;
using System;
using System.Globalization;
using System.Net;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class CVisitController : MonoBehaviour {
	/// <summary>
	/// Camera targets, one per team index 0..2; the team-change methods tween the main camera
	/// between these.
	/// </summary>
	private Vector3[] m_v3PosCam;
	/// <summary>
	/// Nine hero anchors in team-major order: index i is team i/3, slot i%3, so Pos01..Pos03 belong
	/// to team 0 and Pos21..Pos23 to team 2.
	/// </summary>
	private Transform[] m_arrPos;
	/// <summary>
	/// Hero models instantiated by FriendInfoFinishHandler, indexed like m_arrPos and parented
	/// under the matching anchor.
	/// </summary>
	private Transform[] m_arrTrnf;
	private Transform m_trnfTopUI;
	private Transform m_trnfRoot;
	/// <summary>
	/// Team currently shown, 0..2; it starts at the account's ActiveTeam and wraps around in
	/// ChangeTeamLeft/ChangeTeamRight.
	/// </summary>
	private int m_nTeamIdx;
	private Transform m_trnfPanelFade;
	private Transform m_trnfWindow;
	
	/// <summary>
	/// Mode saved by OpenHelp so that CloseHelp can restore it.
	/// </summary>
	private int m_nOldScene;
	/// <summary>
	/// 0 by default, 90 while help is open, 99 once a scene change has started; GoBack acts only on
	/// 0 and 90.
	/// </summary>
	private int m_nScene;
	
	/// <summary>
	/// Visited account's heroes as [team][slot]; null before the first reply and again after
	/// GoRandom.
	/// </summary>
	private CHeroVO[][] m_teamList;
	/// <summary>
	/// Besides holding the visited account, a null value tells FriendInfoFinishHandler that this is
	/// the first display.
	/// </summary>
	private CAccountVO m_acntVO;
	/// <summary>
	/// Visitor records; each splits on a backtick into account number, profile image URL, a value
	/// passed to GetLevel, a "yyyy-MM-dd HH:mm:ss" timestamp and the heart-icon suffix.
	/// </summary>
	private string[] m_sArrFOF;
	
	private Transform m_trnfSmnPrf;
	private AudioClip m_acSmn;
	
	private AssetBundle m_bundleTuto;
	private AssetBundle m_bundleUIChar;
	
	/// <summary>
	/// Help pager state set by OpenHelp; m_nHelpDv selects which help set ProcessHelp draws.
	/// </summary>
	private int m_nMaxPg;
	private int m_nCurPg;
	private int m_nHelpDv;
		
	/// <summary>
	/// A BGM setting of "N" stops the GameController music. Otherwise Play is called only when
	/// nothing is playing, so a track that is already running is not restarted from the start.
	/// </summary>
	void Awake() {
		if (CGameProxy.Instance.BGM == "N") {
			GameObject.Find("GameController").audio.Stop();
		} else if (!GameObject.Find("GameController").audio.isPlaying) {
			GameObject.Find("GameController").audio.Play();
		}
	}

	/// <summary>
	/// 1-based page of the visitor list; every data handler resets it to 1.
	/// </summary>
	private int m_nPage = 1;
	
	/// <summary>
	/// Caches scene objects and bundle assets, then subscribes to the proxy events before issuing
	/// the first request, so the reply cannot arrive before its handler is attached.
	/// </summary>
	void Start () {
		m_v3PosCam = new Vector3[3];
		m_v3PosCam[0] = new Vector3(-0.1f, 4.409987f, 13.59213f);
		m_v3PosCam[1] = new Vector3(-6.76f, 4.409987f, 10.59213f);
		m_v3PosCam[2] = new Vector3(-14.95f, 4.409987f, 13.59213f);
		m_arrPos = new Transform[9];
		m_arrTrnf = new Transform[9];
		
		m_arrPos[0] = GameObject.Find("Pos01").transform;
		m_arrPos[1] = GameObject.Find("Pos02").transform;
		m_arrPos[2] = GameObject.Find("Pos03").transform;
		m_arrPos[3] = GameObject.Find("Pos11").transform;
		m_arrPos[4] = GameObject.Find("Pos12").transform;
		m_arrPos[5] = GameObject.Find("Pos13").transform;
		m_arrPos[6] = GameObject.Find("Pos21").transform;
		m_arrPos[7] = GameObject.Find("Pos22").transform;
		m_arrPos[8] = GameObject.Find("Pos23").transform;
		
		m_trnfRoot = GameObject.Find("UI Root").transform;
		m_trnfWindow = m_trnfRoot.Find("PanelWindow");
		m_trnfPanelFade = m_trnfRoot.Find("PanelFade");
		
		// The summon effect prefab and its sound are loaded once here and reused by UpdateButtons
		// and PlaySound.
		AssetBundle bndlEfc001 = CGameProxy.Instance.GetAssetBundle("Effects001.unity3d");
		m_trnfSmnPrf = bndlEfc001.Load("friend_call_FX", typeof(Transform)) as Transform;
		
		AssetBundle bndlSnd001 = CGameProxy.Instance.GetAssetBundle("Sounds001.unity3d");
		m_acSmn = bndlSnd001.Load("001_main_friendcall_001", typeof(AudioClip)) as AudioClip;
		
		m_bundleTuto = CGameProxy.Instance.GetAssetBundle("Tuto001.unity3d");
		m_bundleUIChar = CGameProxy.Instance.GetAssetBundle("UICharacters.unity3d");
		
		// Every event subscribed here is removed again in OnDestroy; the add/delete-friend events
		// are instead subscribed for each request.
		CGameProxy.Instance.UpdateMessage += new CGameProxy.UpdateMessageDelegate(UpdateMessageHandler);
		CGameProxy.Instance.FriendInfoFinish += new CGameProxy.FriendInfoFinishDelegate(FriendInfoFinishHandler);
		CGameProxy.Instance.SupportHeroFinish += new CGameProxy.SupportHeroFinishDelegate(SupportHeroFinishHandler);
		CGameProxy.Instance.SummonFriendHeroFinish += new CGameProxy.SummonFriendHeroFinishDelegate(SummonFriendHeroFinishHandler);
		
		CGameProxy.Instance.GetGuildInviteVisitFinish += GetGuildInviteVisitFinishHandler;
		CGameProxy.Instance.AddGuildInviteFinish += AddGuildInviteFinishHandler;
		
		GetFriendHeroList();
	}
	
	void OnDestroy() {
		// Unsubscribing is skipped when no proxy instance exists. Removing a freshly created
		// delegate works because delegate equality compares the target and the method.
		if (CGameProxy.Instance != null) {
			CGameProxy.Instance.SummonFriendHeroFinish -= new CGameProxy.SummonFriendHeroFinishDelegate(SummonFriendHeroFinishHandler);
			CGameProxy.Instance.SupportHeroFinish -= new CGameProxy.SupportHeroFinishDelegate(SupportHeroFinishHandler);
			CGameProxy.Instance.FriendInfoFinish -= new CGameProxy.FriendInfoFinishDelegate(FriendInfoFinishHandler);
			CGameProxy.Instance.UpdateMessage -= new CGameProxy.UpdateMessageDelegate(UpdateMessageHandler);
			
			CGameProxy.Instance.GetGuildInviteVisitFinish -= GetGuildInviteVisitFinishHandler;
			CGameProxy.Instance.AddGuildInviteFinish -= AddGuildInviteFinishHandler;
		}
	}
	
	/// <summary>
	/// Only sends the request; the data comes back through FriendInfoFinish to
	/// FriendInfoFinishHandler.
	/// </summary>
	void GetFriendHeroList() {
		CGameProxy.Instance.GetFriendInfoByUserId();
	}
	
	/// <summary>
	/// Reply to SupportHero. It stores the account and visitor list, resets the page, updates the
	/// remaining-use label, and redraws the menu with the relation fixed at 1 and type "S", which
	/// plays the summon effect on the ItemSupport slot.
	/// </summary>
	void SupportHeroFinishHandler(CAccountVO acntVO, string sIn, string sOut, string[] sArrFOF, int nAlarm) {

		m_acntVO = acntVO;
		m_sArrFOF = sArrFOF;
		m_nPage = 1;
		
		// 利用可能残り回数
		UILabel lblUsrCnt = m_trnfWindow.Find("Menu/UseCnt/Cnt").GetComponent<UILabel>();
		// Remaining use count. For example, MaxUseCount 5 and MercUseCount 2 gives "3個".
		lblUsrCnt.text = string.Format("{0}個", CGameProxy.Instance.AccountLevelVO.MaxUseCount - CGameProxy.Instance.MercUseCount);
		
		UpdateButtons(1, sIn, sOut, "S");
		
		UpdateFOF();
		
		if (nAlarm > 0) {
			OpenAlarm();
		}
	}

	/// <summary>
	/// Reply to SummonFriendHero. It works like SupportHeroFinishHandler but also refreshes the
	/// rent counter and uses the relation the server returned; type "M" puts the effect on
	/// ItemSummon.
	/// </summary>
	void SummonFriendHeroFinishHandler (CAccountVO acntVO, int nRel, string sIn, string sOut, string[] sArrFOF, int nAlarm) {
		
		m_acntVO = acntVO;
		m_sArrFOF = sArrFOF;
		m_nPage = 1;

		// 利用可能残り回数
		UILabel lblUsrCnt = m_trnfWindow.Find("Menu/UseCnt/Cnt").GetComponent<UILabel>();
		lblUsrCnt.text = string.Format("{0}個", CGameProxy.Instance.AccountLevelVO.MaxUseCount - CGameProxy.Instance.MercUseCount);
		
		// 残り登録回数
		UILabel lblRentCnt = m_trnfWindow.Find("Rent/Label").GetComponent<UILabel>();
		// Shows remaining over maximum. For example, MaxRentCount 3 and MercRentCount 1 gives "2 /
		// 3".
		lblRentCnt.text = (acntVO.AccountLevelVO.MaxRentCount - acntVO.MercRentCount) + " / " + acntVO.AccountLevelVO.MaxRentCount;
		
		UpdateButtons(nRel, sIn, sOut, "M");
		
		UpdateFOF();
		
		if (nAlarm > 0) {
			OpenAlarm();
		}
	}
	
	/// <summary>
	/// Main refresh for a visited account. It rebuilds the 3D heroes, the account header, the
	/// counters and the friend buttons, sets up the camera on first display, then redraws the team
	/// panel, menu and visitor list, and finally asks for guild data.
	/// </summary>
	void FriendInfoFinishHandler (CAccountVO acntVO, CHeroVO[][] teamHero, int nFrndRel, string sIn, string sOut, string[] sArrFOF, int nAlarm) {
	
		m_sArrFOF = sArrFOF;
		m_nPage = 1;
		
		AssetBundle bndl = CGameProxy.Instance.GetAssetBundle("Characters001.unity3d");
		// Walks all nine slots. For example, i=5 reads teamHero[1][2] and uses the anchor Pos13.
		// Null slots leave their anchor untouched.
		for (int i = 0 ; i < (3*3) ; i++) {
			if (teamHero[i/3][i%3] != null) {
				// The previous model is removed so each anchor keeps one hero; GetChild(0) assumes
				// the model is the only child.
				if (m_arrPos[i].childCount > 0) {
					Destroy(m_arrPos[i].GetChild(0).gameObject);
				}
				m_arrTrnf[i] = Instantiate(teamHero[i/3][i%3].CharacterPrefab, m_arrPos[i].position, m_arrPos[i].rotation) as Transform;
				// Every hero is turned to a yaw of 180 degrees, whatever the anchor's rotation is.
				m_arrTrnf[i].eulerAngles = new Vector3(0, 180, 0);
				m_arrTrnf[i].parent = m_arrPos[i];
				
				// The shadow is raised 0.02 above the hero's feet, laid flat with a 90° X rotation
				// and parented to the model, so it moves and is destroyed together with it.
				Transform trnfShd = Instantiate(Resources.Load("CharShadow", typeof(Transform)), new Vector3(m_arrTrnf[i].position.x, m_arrTrnf[i].position.y+0.02f, m_arrTrnf[i].position.z), m_arrTrnf[i].rotation) as Transform;
				trnfShd.eulerAngles = new Vector3(90, 0, 0);
				trnfShd.localScale = new Vector3(1.1f, 1.1f, 1.1f);
				trnfShd.parent = m_arrTrnf[i];
			}
		}
		
		Transform trnfAccount = m_trnfWindow.Find("Account");
		
		// Account Info
		trnfAccount.Find("Nickname").GetComponent<UILabel>().text = string.Format("Lv{0} ", acntVO.Level) + acntVO.Nickname;
		
		// 残り登録回数
		UILabel lblRentCnt = m_trnfWindow.Find("Rent/Label").GetComponent<UILabel>();
		lblRentCnt.text = (acntVO.AccountLevelVO.MaxRentCount - acntVO.MercRentCount) + " / " + acntVO.AccountLevelVO.MaxRentCount;
		
		// 利用可能残り回数
		UILabel lblUsrCnt = m_trnfWindow.Find("Menu/UseCnt/Cnt").GetComponent<UILabel>();
		lblUsrCnt.text = string.Format("{0}個", CGameProxy.Instance.AccountLevelVO.MaxUseCount - CGameProxy.Instance.MercUseCount);
		
		//texture_account
		if (acntVO.ProfileImage != string.Empty && acntVO.ProfileImage != "null") {
			trnfAccount.Find("Image").gameObject.SetActive(false);
			trnfAccount.Find("Texture").gameObject.SetActive(true);
			StartCoroutine(LoadImage(trnfAccount.Find("Texture").GetComponent<UITexture>(), acntVO.ProfileImage));
		} else {
			trnfAccount.Find("Image").gameObject.SetActive(true);
			trnfAccount.Find("Texture").gameObject.SetActive(false);
		}
		
		// team
		m_nTeamIdx = acntVO.ActiveTeam;
		
		// 画面表示１回目は、切替ボタンを呼出さないようにここで切り替え位置を設定しておく。
		if (m_acntVO == null) {
			TweenPosition ctwPos = Camera.main.transform.GetComponent<TweenPosition>();
			ctwPos.to = m_v3PosCam[m_nTeamIdx];
			ctwPos.enabled = true;
		}
		
		m_teamList = teamHero;
		m_acntVO = acntVO;
		
		// The fade sprite's alpha tween is rewound and replayed on every refresh.
		TweenAlpha ctwAlp = m_trnfPanelFade.Find("Sprite").GetComponent<TweenAlpha>();
		ctwAlp.ResetToBeginning();
		ctwAlp.enabled = true;

		// Friend
		if (nFrndRel > 1) {
			m_trnfWindow.Find("Account/AddFriend").gameObject.SetActive(true);
			m_trnfWindow.Find("Account/DelFriend").gameObject.SetActive(false);
		} else {
			m_trnfWindow.Find("Account/AddFriend").gameObject.SetActive(false);
			m_trnfWindow.Find("Account/DelFriend").gameObject.SetActive(true);
		}
		m_trnfWindow.Find("Account/Mark").GetComponent<UISprite>().spriteName = "ico_heart_" + nFrndRel;
		
		// Needs m_teamList and m_nTeamIdx, which are both assigned above.
		ChangeTeamTweenFinish();

		// An empty type means no effect and no sound play.
		UpdateButtons(nFrndRel, sIn, sOut, string.Empty);
		
		UpdateFOF();
		
		if (nAlarm > 0) {
			OpenAlarm();
		}
		
		// Sent last so it uses the account stored above; the reply arrives in
		// GetGuildInviteVisitFinishHandler.
		CGameProxy.Instance.GetGuildInviteVisit (m_acntVO.AccountNo);
	}
	
	/// <summary>
	/// A guild shows its badge and hides the invite button. Without a guild, the list must hold at
	/// least five numeric-string entries. The button stays visible only if [0] is "0", [1] &lt; [2]
	/// and [4] &lt; 10, and it is disabled when [3] is "1". For example, {"0","3","5","1","2"}
	/// shows the button, but disabled.
	/// </summary>
	void GetGuildInviteVisitFinishHandler(CGuildVO guildVO, List<string> list) {
		if (guildVO != null) {
			// ギルドに所属しているのでボタンを隠す
			m_trnfWindow.Find("Account/Button").gameObject.SetActive (false);
			Transform trnfGld = m_trnfWindow.Find("Account/Sprite");
			
			trnfGld.gameObject.SetActive (true);
			trnfGld.Find("Emb").GetComponent<UISprite>().spriteName = "emb_" + guildVO.Emblem.ToString();
			trnfGld.Find("Label").GetComponent<UILabel>().text = string.Format("Lv{0} ",guildVO.Level)+ " " + guildVO.GuildName;
		} else {
			m_trnfWindow.Find("Account/Sprite").gameObject.SetActive (false);
			m_trnfWindow.Find("Account/Button").gameObject.SetActive (true);
			// The button is re-enabled first, because an earlier successful invite
			// (AddGuildInviteFinishHandler) leaves it disabled.
			m_trnfWindow.Find("Account/Button").GetComponent<UIButton>().isEnabled = true;
			if (list[0] == "0" && int.Parse(list[1]) < int.Parse(list[2]) && int.Parse(list[4]) < 10) {
				// ギルド会でなくて待機者枠が10未満であった場合ギルド招待ができる。
				if(list[3] == "1"){
					// 招待済みであったときはボタンを無効にする
					m_trnfWindow.Find("Account/Button").GetComponent<UIButton>().isEnabled = false;
				}
			} else {
				// ボタンを隠す
				m_trnfWindow.Find("Account/Button").gameObject.SetActive (false);
			}
		}
	}
	
	
	/// <summary>
	/// Removing before adding keeps CloseAlarm attached once, however often the alarm is opened.
	/// </summary>
	public void OpenAlarm() {
		UIButton ctlBtn = m_trnfRoot.Find("PanelAlarm/Sprite/ButtonClose").GetComponent<UIButton>();
		EventDelegate.Remove(ctlBtn.onClick, CloseAlarm);
		EventDelegate.Add(ctlBtn.onClick, CloseAlarm);
		
		m_trnfRoot.Find("PanelAlarm").gameObject.SetActive(true);
	}
	
	public void CloseAlarm() {
		m_trnfRoot.Find("PanelAlarm").gameObject.SetActive(false);
	}

	/// <summary>
	/// Clamped at page 1.
	/// </summary>
	public void GoLeft() {
		m_nPage--;
		if (m_nPage == 0) { 
			m_nPage = 1;
		}
		UpdateFOF();
	}
	
	public void GoRight() {
		// Last page is (Length-1)/5+1. For 12 entries that is 11/5+1 = 3; for 0 entries integer
		// division gives 0+1 = 1. m_sArrFOF must be non-null here.
		int nLastPageNo = (m_sArrFOF.Length-1) / 5 + 1;
		m_nPage++;
		if (m_nPage > nLastPageNo) {
			m_nPage = nLastPageNo;
		}
		UpdateFOF();
	}
	
	/// <summary>
	/// Fills the five slots Frnd0..Frnd4 with the current page's records; page 2, for example,
	/// shows entries 5..9. Slots past the end are hidden. An empty or null list shows NoFrnd
	/// instead, and the title always shows the total count.
	/// </summary>
	void UpdateFOF() {
		
		Transform trnfFriends = m_trnfWindow.Find("Friends");
		
		if (m_sArrFOF != null && m_sArrFOF.Length > 0) {
			trnfFriends.Find("NoFrnd").gameObject.SetActive(false);
			
			int nStPos = (m_nPage-1) * 5;
			for (int i = nStPos ; i < (nStPos+5) ; i++) {
				if (i < m_sArrFOF.Length) {
					// Each record needs at least five backtick-separated fields, or the indexing
					// below throws.
					string[] sArrInfo = m_sArrFOF[i].Split('`');
					Transform friend = trnfFriends.Find("Frnd" + (i-nStPos));
					
					// profile image
					string imageUrl = sArrInfo[1];
					if (imageUrl == string.Empty || imageUrl == "null") {
						friend.Find("Image").gameObject.SetActive(true);
						friend.Find("Texture").gameObject.SetActive(false);
					} else {
						friend.Find("Image").gameObject.SetActive(false);
						friend.Find("Texture").gameObject.SetActive(true);
						StartCoroutine(LoadImage(friend.Find("Texture").GetComponent<UITexture>(), imageUrl));
					}

					friend.Find("Level").GetComponent<UILabel>().text = string.Format("Lv{0} ", CGameProxy.Instance.AccountLevelManager.GetLevel(int.Parse(sArrInfo[2]))); 
					// The timestamp must match the pattern exactly, parsed with the invariant
					// culture; any other form throws FormatException.
					friend.Find("Time").GetComponent<UILabel>().text = GetLastUpdateDate(DateTime.ParseExact(sArrInfo[3], "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture)); 
					
					// The visitor's own entry gets the "my_home" mark instead of a heart.
					if (long.Parse(sArrInfo[0]) == CGameProxy.Instance.AccountNo) {
						friend.Find("Mark").GetComponent<UISprite>().spriteName = "my_home";
					} else {
						friend.Find("Mark").GetComponent<UISprite>().spriteName = "ico_heart_" + sArrInfo[4];
					}
					friend.gameObject.SetActive(true);
					
				} else {
					trnfFriends.Find("Frnd" + (i-nStPos)).gameObject.SetActive(false);
				}
			}
		} else {
			trnfFriends.Find("NoFrnd").gameObject.SetActive(true);
			for (int i = 0 ; i < 5 ; i++) {
				trnfFriends.Find("Frnd" + (i)).gameObject.SetActive(false);
			}
		}
		
		trnfFriends.Find("Title/Label").GetComponent<UILabel>().text = string.Format("傭兵利用者:{0}人", m_sArrFOF != null ? m_sArrFOF.Length : 0);
	}
	
	/// <summary>
	/// The slot index comes from the last character of the triggering object's name. A name ending
	/// in 3 on page 2 selects entry (2-1)*5+3 = 8.
	/// </summary>
	public void GoVisit() {
		int nIdx = int.Parse(UIEventTrigger.current.name.Substring(UIEventTrigger.current.name.Length-1));
		long nUserId = long.Parse(m_sArrFOF[(m_nPage-1)*5+nIdx].Split('`')[0]);
		
		// 自分の場合は除外
		if (nUserId == CGameProxy.Instance.AccountNo) {
			return ;
		}
		
		// Mode 99 makes GoBack ignore Escape while the load is running. The "visit" scene is
		// reloaded and reads the new user id from the proxy.
		m_nScene = 99;
		CGameProxy.Instance.VisitedUserId = nUserId.ToString();
        CGameProxy.Instance.ExeLoadLevelAsync("visit");
	}
	
	/// <summary>
	/// sIn and sOut are colon-separated hero records, each needing at least 11 fields when not
	/// empty: [3] mark, [4] used flag, [5] enchant, [6] level, [8] image name, [9] max enchant,
	/// [10] attribute. Relation 0 enables only Summon and shows only sIn. Relation 1 enables both
	/// buttons and shows both records. Any other value disables both.
	/// </summary>
	private void UpdateButtons(int nRel, string sIn, string sOut, string sType) {
		string[] sArrIn = sIn.Split(':');
		string[] sArrOut = sOut.Split(':');
			
		Transform trnfMenu = m_trnfWindow.Find("Menu");
		
		// Both items are hidden and both buttons shown first, so each call starts from the same
		// state whatever was drawn before.
		trnfMenu.Find("ItemSupport").gameObject.SetActive(false);
		trnfMenu.Find("ItemSummon").gameObject.SetActive(false);
		
		trnfMenu.Find("Support").gameObject.SetActive(true);
		trnfMenu.Find("Summon").gameObject.SetActive(true);
		
		if (nRel == 0) {
			trnfMenu.Find("Support").GetComponent<UIButton>().isEnabled = false;
			trnfMenu.Find("Support/Support_FX").gameObject.SetActive(false);
			trnfMenu.Find("Summon").GetComponent<UIButton>().isEnabled = true;
			trnfMenu.Find("Summon/Summon_FX").gameObject.SetActive(true);
			
			if (sIn != string.Empty) {
				trnfMenu.Find("Summon").gameObject.SetActive(false);
				DisplayHero(trnfMenu.Find("ItemSummon/Charc"), int.Parse(sArrIn[6]), int.Parse(sArrIn[5]), int.Parse(sArrIn[9]), sArrIn[8], sArrIn[3], sArrIn[4], "IN", sArrIn[10]);
				trnfMenu.Find("ItemSummon").gameObject.SetActive(true);
				
				if (sType == "M") {
					// A short-lived effect placed at local (80,-40,0) on the item and destroyed
					// after 0.5 seconds.
					Transform trnfTmp = Instantiate(m_trnfSmnPrf, trnfMenu.Find("ItemSummon").position, Quaternion.identity) as Transform;
					trnfTmp.parent = trnfMenu.Find("ItemSummon");
					trnfTmp.localPosition = new Vector3(80, -40, 0);
					Destroy(trnfTmp.gameObject, 0.5f);
					PlaySound(1);
				}
			}
			
		} else if (nRel == 1) {
			trnfMenu.Find("Support").GetComponent<UIButton>().isEnabled = true;
			trnfMenu.Find("Support/Support_FX").gameObject.SetActive(true);
			trnfMenu.Find("Summon").GetComponent<UIButton>().isEnabled = true;
			trnfMenu.Find("Summon/Summon_FX").gameObject.SetActive(true);
						
			if (sIn != string.Empty) {
				trnfMenu.Find("Summon").gameObject.SetActive(false);
				DisplayHero(trnfMenu.Find("ItemSummon/Charc"), int.Parse(sArrIn[6]), int.Parse(sArrIn[5]), int.Parse(sArrIn[9]), sArrIn[8], sArrIn[3], sArrIn[4], "IN", sArrIn[10]);
				trnfMenu.Find("ItemSummon").gameObject.SetActive(true);
				
				if (sType == "M") {
					Transform trnfTmp = Instantiate(m_trnfSmnPrf, trnfMenu.Find("ItemSummon").position, Quaternion.identity) as Transform;
					trnfTmp.parent = trnfMenu.Find("ItemSummon");
					trnfTmp.localPosition = new Vector3(80, -40, 0);
					Destroy(trnfTmp.gameObject, 0.5f);
					PlaySound(1);
				}
			}
			if (sOut != string.Empty) {
				trnfMenu.Find("Support").gameObject.SetActive(false);
				DisplayHero(trnfMenu.Find("ItemSupport/Charc"), int.Parse(sArrOut[6]), int.Parse(sArrOut[5]), int.Parse(sArrOut[9]), sArrOut[8], sArrOut[3], sArrOut[4], "OUT", sArrOut[10]);
				trnfMenu.Find("ItemSupport").gameObject.SetActive(true);
				
				if (sType == "S") {
					Transform trnfTmp = Instantiate(m_trnfSmnPrf, trnfMenu.Find("ItemSupport").position, Quaternion.identity) as Transform;
					trnfTmp.parent = trnfMenu.Find("ItemSupport");
					trnfTmp.localPosition = new Vector3(80, -40, 0);
					Destroy(trnfTmp.gameObject, 0.5f);
					PlaySound(1);
				}
				
			}
		} else {
			trnfMenu.Find("Support").GetComponent<UIButton>().isEnabled = false;
			trnfMenu.Find("Support/Support_FX").gameObject.SetActive(false);
			trnfMenu.Find("Summon").GetComponent<UIButton>().isEnabled = false;
			trnfMenu.Find("Summon/Summon_FX").gameObject.SetActive(false);
		}
	}
	
	/// <summary>
	/// A SOUND setting of "N" mutes everything; 1 is the only effect id handled.
	/// </summary>
	private void PlaySound(int nEff) {
		
		if (CGameProxy.Instance.SOUND == "N") {
			return;
		}
		
		switch (nEff) {
		case 1:
			audio.PlayOneShot(m_acSmn);
			break;
		}
	}
	
	/// <summary>
	/// Draws one hero card under trnfCharc's parent. Layers are stacked relative to the parent
	/// sprite's depth: character +1, level +2, frame +19, mark +20, stars +20..+26, dim +50. With a
	/// parent depth of 10, the character is at 11 and the dim overlay at 60.
	/// </summary>
	public void DisplayHero(Transform trnfCharc, int nLvl, int nEnch, int nMaxEnch, string sImgNm, string sMark, string sUseYn, string sType, string sAttr) {
		int nDepth = trnfCharc.parent.GetComponent<UISprite>().depth;
		
		trnfCharc.parent.Find("Frame/Attr").GetComponent<UISprite>().spriteName = "attr_" + sAttr;
		
		// character
		UISprite sprtCharc = trnfCharc.GetComponent<UISprite>();
		// The atlas is picked by the first three characters of the image name, so "abc123" loads
		// "UICharacterabc"; names shorter than three characters throw.
		sprtCharc.atlas = m_bundleUIChar.Load("UICharacter" + sImgNm.Substring(0, 3), typeof(UIAtlas)) as UIAtlas;
		sprtCharc.spriteName = sImgNm;
		
		sprtCharc.depth = nDepth+1;
		
		// Level
		trnfCharc.Find("Lv").gameObject.SetActive(true);
		UILabel lblLvl = trnfCharc.Find("Lv").GetComponent<UILabel>();
		lblLvl.text = "Lv" + nLvl;
		lblLvl.depth = nDepth+2;
		
		// Star
		for (int i = 0 ; i < 7 ; i++) {
			Transform trnf = trnfCharc.Find("S" + (i+1));
			if (i < nMaxEnch) {
				trnf.gameObject.SetActive(true);
				
				UISprite sprtSt = trnf.GetComponent<UISprite>();
				sprtSt.depth = nDepth+(20+i);
				if (i < nEnch) {
					sprtSt.spriteName = "ico_star";
				} else {
					sprtSt.spriteName = "ico_star_bg";
				}
			} else {
				trnf.gameObject.SetActive(false);
			}
		}
		
		trnfCharc.parent.Find("Frame").GetComponent<UISprite>().depth = nDepth+19;
		// Mark
		if (sType == "IN") {
			trnfCharc.parent.Find("Mark").GetComponent<UISprite>().spriteName = "ico_hero_" + sMark.ToLower(); 
		} else {
			trnfCharc.parent.Find("Mark").GetComponent<UISprite>().spriteName = "ico_hero_out_" + sMark.ToLower(); 
		}
		trnfCharc.parent.Find("Mark").GetComponent<UISprite>().depth = nDepth+20; 
		
		// Dim
		trnfCharc.parent.Find("Dim").GetComponent<UISprite>().depth = nDepth+50;
		// "Y" covers the card with the dim overlay.
		if (sUseYn == "Y") {
			trnfCharc.parent.Find("Dim").gameObject.SetActive(true);
		} else {
			trnfCharc.parent.Find("Dim").gameObject.SetActive(false);
		}
	}
	
	/// <summary>
	/// Checks run in order: the visitor has at least one hero anywhere in TeamAllList's 3×3 grid,
	/// has use tickets left, and the visited account has not reached its receive limit. Only then
	/// is the request sent; its reply comes through SupportHeroFinish.
	/// </summary>
	public void SupportHero() {
		
		// チーム編成が出来ているか
		bool isMakeTeam = false;
		for (int i = 0 ; i < 3 ; i++) {
			for (int j = 0 ; j < 3 ; j++) {
				if (CGameProxy.Instance.TeamAllList[i][j] != null) {
					isMakeTeam = true;
					break;
				}
			}
			if (isMakeTeam) { break; }
		}
		if (!isMakeTeam) {
			Alert("チームが編成されていないため\n傭兵支援ができません。");
			return ;
		}		
		
		// 利用券が足りているか
		if (CGameProxy.Instance.AccountLevelVO.MaxUseCount == CGameProxy.Instance.MercUseCount) {
			Alert("傭兵利用券が不足しているため\n傭兵支援ができません。");
			return ;
		}
		
		// 使用制限回数に達しているかをチェック
		if (m_acntVO.AccountLevelVO.MaxRcvCount == m_acntVO.MercRcvCount) {
			Alert("使用制限に達しているため\n傭兵支援ができません。");
			return ;
		}
		
		CGameProxy.Instance.SupportHero(m_acntVO.AccountNo);
	}
	
	/// <summary>
	/// The pressed button is disabled at once against repeated taps and re-enabled on each failed
	/// check; on success it stays disabled until the reply redraws the menu. The team check here
	/// looks at the visited account's shown team.
	/// </summary>
	public void SummonFriendHero() {
		
		UIButton.current.isEnabled = false;
		
		// チーム編成が出来ているか
		bool isMakeTeam = false;
		for (int i = 0 ; i < 3 ;i++) {
			if (m_teamList[m_nTeamIdx][i] != null) {
				isMakeTeam = true;
				break;
			}
			if (isMakeTeam) { break; }
		}
		if (!isMakeTeam) {
			Alert("チームが編成されていないため\n傭兵登録ができません。");
			UIButton.current.isEnabled = true;
			return ;
		}
		
		// 利用券が足りているか
		if (CGameProxy.Instance.AccountLevelVO.MaxUseCount == CGameProxy.Instance.MercUseCount) {
			Alert("傭兵利用券が不足しているため\n傭兵登録ができません。");
			UIButton.current.isEnabled = true;
			return ;
		}
		
		// 使用制限回数に達しているかをチェック
		if (m_acntVO.AccountLevelVO.MaxRentCount == m_acntVO.MercRentCount) {
			Alert("使用制限に達しているため\n傭兵登録ができません。");
			UIButton.current.isEnabled = true;
			return ;
		}
		
		// Sends the index of the team currently on screen.
		CGameProxy.Instance.SummonFriendHero(m_acntVO.AccountNo, m_nTeamIdx);
	}

	/// <summary>
	/// The handler is subscribed only for this request and removes itself when the reply arrives.
	/// </summary>
	public void AddFriend() {
		CGameProxy.Instance.AddFriendFinish += new CGameProxy.AddFriendFinishDelegate(AddFriendFinishHandler);
		CGameProxy.Instance.AddFriend(m_acntVO.AccountNo);
	}
	
	/// <summary>
	/// 1 is success; -1 and -2 show their own messages, and other failure codes only restore the
	/// button state.
	/// </summary>
	void AddFriendFinishHandler(int nRet, int nRel, string sIn, string sOut, int nAlarm) {
		
		CGameProxy.Instance.AddFriendFinish -= new CGameProxy.AddFriendFinishDelegate(AddFriendFinishHandler);
		
		if (nRet == 1) {
			m_trnfWindow.Find("Account/AddFriend").gameObject.SetActive(false);
			m_trnfWindow.Find("Account/DelFriend").gameObject.SetActive(true);
			m_trnfWindow.Find("Account/Mark").GetComponent<UISprite>().spriteName = "ico_heart_" + nRel;
			
			UpdateButtons(nRel, sIn, sOut, string.Empty);
		
			Alert("フレンドリストに追加しました。");
		} else {
			m_trnfWindow.Find("Account/AddFriend").gameObject.SetActive(true);
			m_trnfWindow.Find("Account/DelFriend").gameObject.SetActive(false);
			
			if (nRet == -1) {
				Alert("既に追加されています。");
			} else if (nRet == -2) {
				Alert("これ以上追加できません。");
			}
		}
		
		if (nAlarm > 0) {
			OpenAlarm();
		}
	}

	/// <summary>
	/// Subscribed per request, like AddFriend.
	/// </summary>
	public void DelFriend() {
		CGameProxy.Instance.DelFriendFinish += new CGameProxy.DelFriendFinishDelegate(DelFriendFinishHandler);
		CGameProxy.Instance.DelFriend(m_acntVO.AccountNo);
	}
	
	/// <summary>
	/// On success the menu is redrawn with empty records, so no hero items are shown.
	/// </summary>
	void DelFriendFinishHandler(int nRet, int nRel) {
		
		CGameProxy.Instance.DelFriendFinish -= new CGameProxy.DelFriendFinishDelegate(DelFriendFinishHandler);
		
		if (nRet == 1) {
			m_trnfWindow.Find("Account/AddFriend").gameObject.SetActive(true);
			m_trnfWindow.Find("Account/DelFriend").gameObject.SetActive(false);
			m_trnfWindow.Find("Account/Mark").GetComponent<UISprite>().spriteName = "ico_heart_" + nRel;
			
			UpdateButtons(nRel, string.Empty, string.Empty, string.Empty);
			
			Alert("リストから削除しました。");
		} else {
			m_trnfWindow.Find("Account/AddFriend").gameObject.SetActive(false);
			m_trnfWindow.Find("Account/DelFriend").gameObject.SetActive(true);
		}

	}
	
	/// <summary>
	/// Hides the fade sprite and rewinds its tween, so the next activation plays it from the start.
	/// </summary>
	public void ResetTweener() {
		UITweener ctwAlp = m_trnfPanelFade.Find("Sprite").GetComponent<UITweener>();
		ctwAlp.gameObject.SetActive(false);
		ctwAlp.ResetToBeginning();
	}

	/// <summary>
	/// Hides the team panel and overlays, tweens the camera from the current team's position to the
	/// next one (index 2 wraps to 0), then redraws at once rather than waiting for the tween.
	/// </summary>
	public void ChangeTeamRight() {
		
		// Refresh
		for (int i = 0 ; i < 3 ; i++) {
			m_trnfWindow.Find("Charc" + (i+1)).gameObject.SetActive(false);
		}
		
		TweenAlpha ctwA1 = m_trnfWindow.Find("Attr").GetComponent<TweenAlpha>();
		ctwA1.enabled = false;
		m_trnfWindow.Find("Attr").gameObject.SetActive(false);
		TweenAlpha ctwA2 = m_trnfWindow.Find("Per").GetComponent<TweenAlpha>();
		ctwA2.enabled = false;
		m_trnfWindow.Find("Per").gameObject.SetActive(false);

		TweenPosition ctwPos = Camera.main.transform.GetComponent<TweenPosition>();
		ctwPos.from = m_v3PosCam[m_nTeamIdx];
		m_nTeamIdx ++;
		if (m_nTeamIdx > 2) {
			m_nTeamIdx = 0;
		}
		ctwPos.to = m_v3PosCam[m_nTeamIdx];
		
		ctwPos.ResetToBeginning();
		ctwPos.enabled = true;
		
		ChangeTeamTweenFinish();
	}
	
	/// <summary>
	/// Mirror of ChangeTeamRight; index 0 wraps to 2.
	/// </summary>
	public void ChangeTeamLeft() {
		
		// Refresh
		for (int i = 0 ; i < 3 ; i++) {
			m_trnfWindow.Find("Charc" + (i+1)).gameObject.SetActive(false);
		}
		
		TweenAlpha ctwA1 = m_trnfWindow.Find("Attr").GetComponent<TweenAlpha>();
		ctwA1.enabled = false;
		m_trnfWindow.Find("Attr").gameObject.SetActive(false);
		TweenAlpha ctwA2 = m_trnfWindow.Find("Per").GetComponent<TweenAlpha>();
		ctwA2.enabled = false;
		m_trnfWindow.Find("Per").gameObject.SetActive(false);

		TweenPosition ctwPos = Camera.main.transform.GetComponent<TweenPosition>();
		ctwPos.from = m_v3PosCam[m_nTeamIdx];
		m_nTeamIdx --;
		if (m_nTeamIdx < 0) {
			m_nTeamIdx = 2;
		}
		ctwPos.to = m_v3PosCam[m_nTeamIdx];
		
		ctwPos.ResetToBeginning();
		ctwPos.enabled = true;
		
		ChangeTeamTweenFinish();
	}
	
	/// <summary>
	/// Valid only once m_teamList has been stored, and for nTeamNo 0..2.
	/// </summary>
	public CHeroVO[] GetTeamList(int nTeamNo) {
		return m_teamList[nTeamNo];
	}
	
	/// <summary>
	/// Redraws the panel for m_nTeamIdx. The tab whose number matches the index gets "deck_on".
	/// Each filled slot shows its level, name, stars, attribute and a bonus percentage, and empty
	/// slots hide their widgets.
	/// </summary>
	public void ChangeTeamTweenFinish() {
		
		CHeroVO[] heroArr = GetTeamList(m_nTeamIdx);
		
		for (int i = 0 ; i < 3 ; i++) {
			Transform trnfCharc = m_trnfWindow.Find("Charc" + (i+1));
			
			Transform trnfTeam = m_trnfWindow.Find("Team" + (i+1));
			if (m_nTeamIdx == i) {
				((UISprite)trnfTeam.GetComponent<UISprite>()).spriteName = "deck_on";
			} else {
				((UISprite)trnfTeam.GetComponent<UISprite>()).spriteName = "deck_off";
			}
			
			if (heroArr[i] != null) {
				trnfCharc.gameObject.SetActive(true);
				
				trnfCharc.gameObject.SetActive(true);
				TweenAlpha ctwA = trnfCharc.GetComponent<TweenAlpha>();
				ctwA.ResetToBeginning();
				ctwA.enabled = true;
				trnfCharc.Find("Lvl").GetComponent<UILabel>().text = "Lv" + heroArr[i].Level;
				trnfCharc.Find("Nm").GetComponent<UILabel>().text = heroArr[i].HeroName;
				
				for (int j = 0 ; j < 7 ; j++) {
					Transform trnf = trnfCharc.Find("S" + (j+1));
					if (j == 0) {
						UIAnchor uiAch = trnf.GetComponent<UIAnchor>();
						// Shifts the star row left by 0.28 for each star beyond the first, keeping
						// it centred; MaxEnchant 5 gives -1.12.
						uiAch.relativeOffset.x = (heroArr[i].MaxEnchant -1)* -0.28f;
					}
					if (j < heroArr[i].MaxEnchant) {
						trnf.gameObject.SetActive(true);
						UISprite sprt = trnf.GetComponent<UISprite>();
						if (j < heroArr[i].Enchant) {
							sprt.spriteName = "ico_star";
						} else {
							sprt.spriteName = "ico_star_bg";
						}
					} else {
						trnf.gameObject.SetActive(false);
					}
				}
				m_trnfWindow.Find("Attr/Attr" + (i+1)).GetComponent<UISprite>().spriteName = "attr_" + heroArr[i].AttributeType;
				m_trnfWindow.Find("Attr/Attr" + (i+1)).gameObject.SetActive(true);
				
				// Checks the other two slots, (i+1)%3 and (i+2)%3. A partner with the same
				// attribute adds 5, and one whose attribute equals (own+4)%5 adds 10. For
				// attribute 2 with partners 2 and 1, the result is 5+10 = 15%.
				int nPer = 0;
				for (int j = 0 ; j < 2 ; j++) {
					int nNxtIdx = (i+(j+1))%3;
					if (heroArr[nNxtIdx] != null) {
						if (heroArr[i].AttributeType == heroArr[nNxtIdx].AttributeType) {
							nPer += 5;	
						} else if ((heroArr[i].AttributeType+4)%5 == heroArr[nNxtIdx].AttributeType){
							nPer += 10;
						}
					}
				}
				
				// AttributeColor is used as a format string, with "15%" (for example) filling its
				// {0}.
				m_trnfWindow.Find("Per/Per" + (i+1)).GetComponent<UILabel>().text = string.Format(heroArr[i].AttributeColor, nPer + "%");
				m_trnfWindow.Find("Per/Per" + (i+1)).gameObject.SetActive(true);
			} else {
				trnfCharc.gameObject.SetActive(false);
				m_trnfWindow.Find("Per/Per" + (i+1)).gameObject.SetActive(false);
				m_trnfWindow.Find("Attr/Attr" + (i+1)).gameObject.SetActive(false);
			}
		}
		
		// Effect
		m_trnfWindow.Find("Attr").gameObject.SetActive(true);
		TweenAlpha ctwA1 = m_trnfWindow.Find("Attr").GetComponent<TweenAlpha>();
		ctwA1.duration = 2f;
		ctwA1.value = 1.0f;
		ctwA1.ResetToBeginning();
		ctwA1.PlayForward();
		ctwA1.enabled = true;
		
		m_trnfWindow.Find("Per").gameObject.SetActive(true);
		TweenAlpha ctwA2 = m_trnfWindow.Find("Per").GetComponent<TweenAlpha>();
		ctwA2.duration = 2f;
		ctwA2.value = 0.0f;
		ctwA2.ResetToBeginning();
		ctwA2.PlayForward();
		ctwA2.enabled = true;
	}

	/// <summary>
	/// Clears the account and team data so the next FriendInfoFinishHandler treats its reply as a
	/// first display. DestroyImmediate empties the anchors right away, whereas Destroy would only
	/// remove the models at the end of the frame.
	/// </summary>
	public void GoRandom() {
		m_trnfPanelFade.Find("Sprite").gameObject.SetActive(true);
		
		m_teamList = null;
		m_acntVO = null;
		
		for (int i = 0 ; i < m_arrPos.Length ; i++) {
			if (m_arrPos[i].childCount > 0) {
				DestroyImmediate(m_arrPos[i].GetChild(0).gameObject);
			}
		}
		CGameProxy.Instance.GetRandomFriendInfo();
	}
	
	/// <summary>
	/// Escape, which is also the Android back key, goes to GoBack.
	/// </summary>
	void Update () {
		
		// Back key
        if (Input.GetKeyDown(KeyCode.Escape)) {
			GoBack();
		}
	}
	
	/// <summary>
	/// Requires all three slots of the visited account's shown team and all three of the visitor's
	/// TeamList. It then pauses the music, hands both sides to the proxy, and loads the PvP scene
	/// before notifying BattleWithFriend.
	/// </summary>
	public void GoPVP() {
		for (int i = 0 ; i < 3 ; i++) {
			if (m_teamList[m_nTeamIdx][i] == null) {
				Alert("チームが編成されていないため\n模擬戦ができません。");
				return ;
			}
		}
		
		for (int i = 0 ; i < 3 ; i++) {
			if (CGameProxy.Instance.TeamList[i] == null) {
				Alert("チームが編成されていないため\n模擬戦ができません。");
				return ;
			}
		}
		
		GameObject.Find("GameController").audio.Pause();
		
        m_nScene = 99;
		CGameProxy.Instance.FriendAccount = m_acntVO;
		CGameProxy.Instance.FriendHeroList = m_teamList[m_nTeamIdx];
		CGameProxy.Instance.IsExPvp = true;
		CGameProxy.Instance.ExPvpDeck = CGameProxy.Instance.TeamList;
        CGameProxy.Instance.ExeLoadLevelAsync("a01_pvp");
	
		CGameProxy.Instance.BattleWithFriend();
	}
	
	/// <summary>
	/// The result comes back through AddGuildInviteFinish.
	/// </summary>
	public void InviteGuild() {
		CGameProxy.Instance.AddGuildInvite(m_acntVO.AccountNo);
	}
	
	/// <summary>
	/// A successful invite disables the button so it cannot be sent again from this screen.
	/// </summary>
	void AddGuildInviteFinishHandler(bool bRslt){
		if (bRslt) {
			Alert("ギルド招待に成功しました。");
			m_trnfWindow.Find("Account/Button").GetComponent<UIButton>().isEnabled = false;
		} else {
			Alert("ギルド招待に失敗しました。");
		}
	}
	
	/// <summary>
	/// Mode 0 returns to the previous scene and marks 99 so a second press is ignored; mode 90
	/// closes help; any other mode does nothing.
	/// </summary>
	public void GoBack() {
		switch (m_nScene) {
            case 0:
				m_nScene = 99;
				CGameProxy.Instance.ExeLoadLevelAsync(CGameProxy.Instance.PreviousSceneName);
				break;
            case 90:
				CloseHelp();
                break;
            default:
                break;
        }

	}
	
	/// <summary>
	/// Caches images in temporaryCachePath under the last URL segment, so ".../img/a.png" is stored
	/// as "a.png". It tries the cached file first; on error it downloads with WebClient and loads
	/// the file again. Different URLs with the same file name share one cache entry.
	/// </summary>
	private IEnumerator LoadImage(UITexture uiTexure, string sUrl) {
		string[] sArrImg = sUrl.Split('/');
		
		WWW bmp = new WWW("file://" + Application.temporaryCachePath + "/" + sArrImg[sArrImg.Length-1]);
		yield return bmp;
		if (bmp.error != null) {
			// Download
			WebClient client = new WebClient();
			client.DownloadFile(sUrl, Application.temporaryCachePath + "/" + sArrImg[sArrImg.Length-1]);
			bmp = new WWW("file://" + Application.temporaryCachePath + "/" + sArrImg[sArrImg.Length-1]);
			yield return bmp;
		}
		uiTexure.mainTexture = bmp.texture;
	}
	
	/// <summary>
	/// Shows incoming message text in the message panel.
	/// </summary>
	private void UpdateMessageHandler(string sCnts) {
		m_trnfRoot.Find("PanelMessage/Message/Label").GetComponent<UILabel>().text = sCnts;
		m_trnfRoot.Find("PanelMessage/Message").gameObject.SetActive(true);
	}
	
	/// <summary>
	/// The button name must contain ':'; the part after it selects the help set, and "Vst" is the
	/// only one, with a single page. Arrows are hidden when the current page is the last. Saves the
	/// mode and enters 90 so that Escape closes help.
	/// </summary>
	public void OpenHelp() {
		Transform trnfHelp = m_trnfRoot.Find("PanelHelp");
		
		string sBtnNm = UIButton.current.name.Split(':')[1];
		
		switch (sBtnNm) {
		case "Vst":	
			m_nMaxPg = 1;
			m_nCurPg = 1;
			m_nHelpDv = 0;
			break;
			
		}
		
		if (m_nCurPg == m_nMaxPg) {
			trnfHelp.Find("Bg/ButtonLeft").gameObject.SetActive(false);
			trnfHelp.Find("Bg/ButtonRight").gameObject.SetActive(false);
		} else {
			trnfHelp.Find("Bg/ButtonLeft").gameObject.SetActive(false);
			trnfHelp.Find("Bg/ButtonRight").gameObject.SetActive(true);
		}
		
		ProcessHelp();
		
		// Show Hide

		m_nOldScene = m_nScene;
		m_nScene = 90;

		trnfHelp.gameObject.SetActive(true);
	}
	
	/// <summary>
	/// Writes the "current/max" page label, then loads the background for the current set and page.
	/// </summary>
	private void ProcessHelp() {
		Transform trnfHelp = m_trnfRoot.Find("PanelHelp");
		trnfHelp.Find("Bg/Sprite/Label").GetComponent<UILabel>().text = m_nCurPg + "/" + m_nMaxPg;
		
		if (m_nHelpDv == 0) {
			switch (m_nCurPg) {
			case 1:
				ChangeHelpBackgroundImage("UIHelp02", "h_frnd_bg1");
				break;
			}
		}
	}
	
	/// <summary>
	/// Loads the atlas from the tutorial bundle and sets the background sprite.
	/// </summary>
	private void ChangeHelpBackgroundImage(string sAtlasNm, string sSprtNm) {
		Transform trnfHelp = m_trnfRoot.Find("PanelHelp");
		UISprite sprt = trnfHelp.Find("Bg/Scn").GetComponent<UISprite>();
		
		sprt.atlas = m_bundleTuto.Load(sAtlasNm, typeof(UIAtlas)) as UIAtlas;
		sprt.spriteName = sSprtNm;
	}
	
	/// <summary>
	/// Same as the background case, but for the description overlay on top of the scene image.
	/// </summary>
	private void ChangeHelpForegroundText(string sAtlasNm, string sSprtNm) {
		Transform trnfHelp = m_trnfRoot.Find("PanelHelp");
		UISprite sprt = trnfHelp.Find("Bg/Scn/Des").GetComponent<UISprite>();
		
		sprt.atlas = m_bundleTuto.Load(sAtlasNm, typeof(UIAtlas)) as UIAtlas;
		sprt.spriteName = sSprtNm;
	}
	
	/// <summary>
	/// Clamps at page 1, hides the left arrow on page 1 and shows the right arrow while pages
	/// remain.
	/// </summary>
	public void GoHelpPrev() {
		m_nCurPg--;
		
		if (m_nCurPg < 1) {
			m_nCurPg = 1;
		}
		
		if (m_nCurPg == 1) {
			m_trnfRoot.Find("PanelHelp/Bg/ButtonLeft").gameObject.SetActive(false);
		} else {
			m_trnfRoot.Find("PanelHelp/Bg/ButtonLeft").gameObject.SetActive(true);
		}
		
		if (m_nCurPg < m_nMaxPg) {
			m_trnfRoot.Find("PanelHelp/Bg/ButtonRight").gameObject.SetActive(true);
		} else {
			m_trnfRoot.Find("PanelHelp/Bg/ButtonRight").gameObject.SetActive(false);
		}
		
		ProcessHelp();
	}
	
	/// <summary>
	/// Clamps at m_nMaxPg and updates the arrows the same way as GoHelpPrev.
	/// </summary>
	public void GoHelpNext() {
		m_nCurPg++;
		
		if (m_nCurPg > m_nMaxPg) {
			m_nCurPg = m_nMaxPg;
		}
		
		if (m_nCurPg == 1) {
			m_trnfRoot.Find("PanelHelp/Bg/ButtonLeft").gameObject.SetActive(false);
		} else {
			m_trnfRoot.Find("PanelHelp/Bg/ButtonLeft").gameObject.SetActive(true);
		}
		
		if (m_nCurPg < m_nMaxPg) {
			m_trnfRoot.Find("PanelHelp/Bg/ButtonRight").gameObject.SetActive(true);
		} else {
			m_trnfRoot.Find("PanelHelp/Bg/ButtonRight").gameObject.SetActive(false);
		}
		
		ProcessHelp();
	}	
	
	/// <summary>
	/// Restores the mode saved by OpenHelp.
	/// </summary>
	public void CloseHelp() {
		Transform trnfHelp = m_trnfRoot.Find("PanelHelp");
		trnfHelp.gameObject.SetActive(false);
		
		m_nScene = m_nOldScene;
	}
	
	/// <summary>
	/// Mode 99 blocks GoBack during the load.
	/// </summary>
	public void GoHome() {
		m_nScene = 99;
		CGameProxy.Instance.ExeLoadLevelAsync("main");
	}
	
	/// <summary>
	/// Records "visit" as the previous scene before loading the post scene.
	/// </summary>
	public void GoPost() {
		m_nScene = 99;
		CGameProxy.Instance.PreviousSceneName = "visit";
		CGameProxy.Instance.ExeLoadLevelAsync("post");
	}
	
	/// <summary>
	/// Marks the scene as leaving and passes "visit" to the proxy's shop call.
	/// </summary>
	public void GoShopWing() {
		m_nScene = 99;
		CGameProxy.Instance.GoShopWing("visit");
	}
	
	public void GoShopGold() {
		m_nScene = 99;
		CGameProxy.Instance.GoShopGold("visit");
	}
	
	public void GoShopDiamond() {
		m_nScene = 99;
		CGameProxy.Instance.GoShopDiamond("visit");
	}
	
	/// <summary>
	/// A single shared alert panel; a new message replaces the current text.
	/// </summary>
	public void Alert(string sMsg) {
		Transform trnfAlert = m_trnfRoot.Find("PanelAlert");
		trnfAlert.gameObject.SetActive(true);
		UILabel lblTxt = trnfAlert.Find("Bg/Sprite/Label").GetComponent<UILabel>();
		lblTxt.text = sMsg;
	}
	
	public void CloseAlert() {
		Transform trnfAlert = m_trnfRoot.Find("PanelAlert");
		trnfAlert.gameObject.SetActive(false);
	}
	
	/// <summary>
	/// Takes the time since dtLstUpdDt against the proxy's clock, using absolute values so future
	/// timestamps also read as positive. A gap of at least a day shows days and hours (1 day 5 h 30
	/// m gives "1日 5時間"), over an hour shows hours and minutes, over a minute shows minutes, and
	/// anything else shows seconds.
	/// </summary>
	public string GetLastUpdateDate(DateTime dtLstUpdDt) {
		TimeSpan ts = CGameProxy.Instance.CurrentDateTime - dtLstUpdDt;
		if (Math.Abs(ts.Days) > 0) {
			return string.Format("{0}日", Math.Abs(ts.Days)) + " " + string.Format("{0}時間", Math.Abs(ts.Hours));
		} else if (Math.Abs(ts.TotalHours) > 1) {
			return string.Format("{0}時間", Math.Abs(ts.Hours)) + " " + string.Format("{0}分", Math.Abs(ts.Minutes));
		} else if (Math.Abs(ts.TotalMinutes) > 1) {
			return string.Format("{0}分", Math.Abs(ts.Minutes));
		} else {
			return string.Format("{0}秒", Math.Abs(ts.Seconds));
		}	
	}
}
