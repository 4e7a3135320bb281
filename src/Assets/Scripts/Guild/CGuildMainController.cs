/*
 * Runs the guild main screen. Start resolves UI panels, loads item prefabs and sound clips,
 * subscribes handlers to CGameProxy result events, shows the loading indicator and requests the
 * guild info. GetGuildInfoFinishHandler stores the guild data and the player's grade, rebuilds the
 * 3D castle background and buildings, fills the header labels and picks which buttons show for
 * that grade. MoveLeft and MoveRight tween the main camera between three fixed positions, showing
 * the indicator until MoveFinishHandler hides it. AppGuild and DelGuildApp send requests whose
 * handlers switch the grade between 998 and 999 and swap the two buttons, and OnDestroy removes
 * every subscription made in Start.
 */
using UnityEngine;
using System .Collections;
using System .Collections .Generic;

public partial class CGuildMainController : MonoBehaviour 
{
	#region Field		
	private int 				m_nScene,
								m_nOldScene;
	
	/// <summary>
	/// Panel transforms are looked up once in Start under "UI Root"; the m_trnf...Prf fields hold
	/// prefabs loaded from Resources, and Resources.Load gives null when a name has no asset.
	/// </summary>
	private Transform			m_trnfRoot,
								m_trnfIndc,
								m_trnfPnlGuild,
								m_trnfPnlSetSprt,
								m_trnfEmbItemPrf,
								m_trnfNotiItemPrf,
								m_trnfGuildItemPrf,
								m_trnfGMemItemPrf,
								m_trnfGAppItemPrf,
								m_trnfGBdItemPrf,
								m_trnfUpgEffPrf,
								m_trnfGShopPrf,
								m_trnfShopItemPrf,
								m_trnfPnlMemSprt,
								m_trnfPnlAttdSprt,
								m_trnfPnlBdSprt,
								m_trnfPnlInfoSprt,
								m_trnfPnlShopSprt;
	
	private AudioClip	 		m_auUpg,
								m_auAct;

	/// <summary>
	/// Set by GetGuildInfoFinishHandler; DisplayGuildCastle, RefreshGuildMainNotice, AppGuild and
	/// DelGuildApp all read it, so they need that handler to have run first.
	/// </summary>
	private CGuildVO			m_guildVO;
	/// <summary>
	/// Grade from the guild info reply: 5 or more hides the Setting button, 998 shows the
	/// cancel-application button, 999 the apply button, and below 998 the member buttons, points
	/// and notices stay in use.
	/// </summary>
	private int					m_nGrd;
	/// <summary>
	/// Buildings bundle, the source for both the background and each building prefab in
	/// DisplayGuildCastle.
	/// </summary>
	private AssetBundle			m_bdlBd;

	/// <summary>
	/// Three camera positions indexed by m_nCurPos, filled in Start.
	/// </summary>
	private	Vector3[]			m_v3PosCam;
	private bool				m_bNowNotice;

	private int					m_nIdx;
	private long				m_lnMemNo;
	private List<CGuildAppVO>	m_appList;
	private long				m_lnAppNo;
	private int					m_nBdCd;
	private Transform			m_trnfGB;
	private List<CHeroVO>		m_heroList;
	#endregion

	#region Battle Field
	private AssetBundle			m_bundleUIChar, 
								m_bundleTuto;
	/// <summary>
	/// m_nCurPos starts at 1, the middle entry of m_v3PosCam; MoveLeft and MoveRight keep it within
	/// 0 to 2.
	/// </summary>
	private int					m_nSelEmb = -1, 
								m_nSelEmb2 = -1,
								m_nSelectHeroNo, 
								m_nRemoveSlot,
								m_nCurPos = 1,
								m_nPartCnt = 5;
	private Transform			m_trnfBtlMemRewdPrf, 
								m_trnfBtlRewdPrf,
								m_trnfBtlMemPrf,
								m_trnfBtlRankPrf;
	private int					m_nTeamGP,
								m_nSelectedBdCd,
								m_nSelectedBdNo;
	private bool				m_bShop;
	
	private IReuseCellData[]	m_btlEquipHero = new IReuseCellData[3];
	
	#endregion
	
	#region Method		
	void Start ()
	{

		// GetAssetBundle is given bundle file names; the building and tutorial bundles are held in
		// fields for later loads.
		m_bdlBd = CGameProxy .Instance .GetAssetBundle ("Buildings.unity3d");
		m_bundleTuto = CGameProxy.Instance.GetAssetBundle("Tuto001.unity3d");
		
		// Assumes a "UI Root" object exists in the scene, otherwise .transform throws; every panel
		// below is found relative to it.
		m_trnfRoot		= GameObject .Find ("UI Root").transform;
		m_trnfIndc		= m_trnfRoot .Find ("PanelIndicator");
		m_trnfPnlGuild	= m_trnfRoot .Find ("PanelGuild");
		m_trnfPnlSetSprt= m_trnfRoot .Find ("PanelSetting/Bg/Sprite");
		m_trnfPnlMemSprt= m_trnfRoot .Find ("PanelMember/Sprite");
		m_trnfPnlAttdSprt= m_trnfRoot .Find ("PanelAttend/Sprite");
		m_trnfPnlBdSprt	= m_trnfRoot .Find ("PanelBuilding/Sprite");
		m_trnfPnlInfoSprt= m_trnfRoot .Find ("PanelBdInfo/Sprite");
		m_trnfPnlShopSprt= m_trnfRoot .Find ("PanelShopInfo/Sprite");
				
		m_trnfEmbItemPrf	= (Resources .Load ("EmblemItem",	typeof (Transform)) as Transform);
		m_trnfNotiItemPrf	= (Resources .Load ("NoticeItem",	typeof (Transform)) as Transform);
		m_trnfGuildItemPrf	= (Resources .Load ("GuildItem2",	typeof (Transform)) as Transform);
		m_trnfGMemItemPrf	= (Resources .Load ("GMemItem",		typeof (Transform)) as Transform);
		m_trnfGAppItemPrf	= (Resources .Load ("GAppItem",		typeof (Transform)) as Transform);
		m_trnfGBdItemPrf	= (Resources .Load ("GBdItem",		typeof (Transform)) as Transform);
		m_trnfUpgEffPrf		= (Resources .Load ("GdUpgFX",		typeof (Transform)) as Transform);
		m_trnfGShopPrf		= (Resources .Load ("GBdShopItem",	typeof (Transform)) as Transform);
		m_trnfShopItemPrf	= (Resources .Load ("GuildShopItem",typeof (Transform)) as Transform);

		// The sound bundle is only needed here, so it stays local once both clips are taken out.
		AssetBundle soundBundle = CGameProxy .Instance .GetAssetBundle ("Sounds001.unity3d");
		
		// Clip 1 and clip 2 of PlaySound come from these two loads.
		m_auUpg			= soundBundle .Load ("001_main_activeupgrade_001", typeof (AudioClip)) as AudioClip;
		m_auAct			= soundBundle .Load ("001_main_buy_001", typeof (AudioClip)) as AudioClip;
		
		m_bundleUIChar		= CGameProxy .Instance .GetAssetBundle ("UICharacters.unity3d");

		m_trnfBtlMemRewdPrf	= (Resources .Load ("GuildMemRewardItem",	typeof (Transform)) as Transform);
		m_trnfBtlRewdPrf	= (Resources .Load ("GuildRewardItem",		typeof (Transform)) as Transform);
		m_trnfBtlMemPrf		= (Resources .Load ("GuildBattleMemItem",	typeof (Transform)) as Transform);
		m_trnfBtlRankPrf	= (Resources .Load ("GuildBattleRankItem",	typeof (Transform)) as Transform);

		// BGM "N" stops the GameController music; otherwise it is started only when not already
		// playing, so music carried into this scene doesn't restart from the top.
		if (CGameProxy .Instance .BGM == "N")
		{
			GameObject .Find ("GameController").audio .Stop ();
		}
		else
		{
			if (!GameObject .Find ("GameController").audio .isPlaying)
				GameObject .Find ("GameController").audio .Play ();
		}

		// Evenly spaced stops: each step from index 0 to 2 moves x by -108.04 and z by about
		// +19.05 at a fixed height of 192.14.
		m_v3PosCam = new Vector3 [3];
		m_v3PosCam [0] = new Vector3 (153.95f, 192.14f, 303.01f);
		m_v3PosCam [1] = new Vector3 (45.91f, 192.14f, 322.07f);
		m_v3PosCam [2] = new Vector3 (-62.13f, 192.14f, 341.12f);

		// Each handler added here has a matching removal in OnDestroy; a new subscription needs
		// both so the proxy holds no handler of a destroyed controller.
		CGameProxy .Instance .UpdateMessage 		+= new CGameProxy .UpdateMessageDelegate (UpdateMessageHandler);
		CGameProxy .Instance .UpdateChatMessage 	+= new CGameProxy .UpdateChatMessageDelegate (UpdateChatMessageHandler);

		CGameProxy .Instance .GetGuildInfoFinish 	+= new CGameProxy .GetGuildInfoFinishDelegate (GetGuildInfoFinishHandler);
		CGameProxy .Instance .AppGuildFinish 		+= new CGameProxy .AppGuildFinishDelegate (AppGuildFinishHandler);
		CGameProxy .Instance .DelGuildAppFinish 	+= new CGameProxy .DelGuildAppFinishDelegate (DelGuildAppFinishHandler);

		CGameProxy .Instance .ChangeGuildFinish 	+= new CGameProxy .ChangeGuildFinishDelegate (ChangeGuildFinishHandler);
		CGameProxy .Instance .ChangeNoticeTopFinish	+= new CGameProxy .ChangeNoticeTopFinishDelegate (ChangeNoticeTopFinishHandler);
		CGameProxy .Instance .AddGuildNoticeFinish	+= new CGameProxy .AddGuildNoticeFinishDelegate (AddGuildNoticeFinishHandler);
		CGameProxy .Instance .UpdGuildNoticeFinish	+= new CGameProxy .UpdGuildNoticeFinishDelegate (UpdGuildNoticeFinishHandler);
		CGameProxy .Instance .DismissGuildFinish 	+= new CGameProxy .DismissGuildFinishDelegate (DismissGuildFinishHandler);

		CGameProxy .Instance .GetGuildRcmdListFinish+= new CGameProxy .GetGuildRcmdListFinishDelegate (GetGuildRcmdListFinishHandler);
		CGameProxy .Instance .FindGuildByNameFinish	+= new CGameProxy .FindGuildByNameFinishDelegate (FindGuildByNameFinishHandler);
		 
		CGameProxy .Instance .GetGuildMemListFinish	+= new CGameProxy .GetGuildMemListFinishDelegate (GetGuildMemListFinishHandler);

		CGameProxy .Instance .EjectGuildMemberFinish+= new CGameProxy .EjectGuildMemberFinishDelegate (EjectGuildMemberFinishHandler);
		CGameProxy .Instance .DelegateGuildMasterFinish += new CGameProxy .DelegateGuildMasterFinishDelegate (DelegateGuildMasterFinishHandler);
		CGameProxy .Instance .WithdrawGuildMemberFinish += new CGameProxy .WithdrawGuildMemberFinishDelegate (WithdrawGuildMemberFinishHandler);
		CGameProxy .Instance .GetGuildAppListFinish 	+= new CGameProxy .GetGuildAppListFinishDelegate (GetGuildAppListFinishHandler);
		CGameProxy .Instance .ApproveGuildMemberFinish 	+= new CGameProxy .ApproveGuildMemberFinishDelegate (ApproveGuildMemberFinishHandler);
		CGameProxy .Instance .RejectGuildMemberFinish 	+= new CGameProxy .RejectGuildMemberFinishDelegate (RejectGuildMemberFinishHandler);

		CGameProxy .Instance .GetGuildAttendFinish 	+= new CGameProxy .GetGuildAttendFinishDelegate (GetGuildAttendFinishHandler);
		
		CGameProxy .Instance .GuildErrorFinish 	+= new CGameProxy .GuildErrorFinishDelegate (GuildErrorFinishHandler);

		CGameProxy .Instance .GetGuildBdListFinish 		+= new CGameProxy .GetGuildBdListFinishDelegate (GetGuildBdListFinishHandler);
		CGameProxy .Instance .UpgradeGuildBdFinish 		+= new CGameProxy .UpgradeGuildBdFinishDelegate (UpgradeGuildBdFinishHandler);
		CGameProxy .Instance .GetGuildBdActInfoFinish	+= new CGameProxy .GetGuildBdActInfoFinishDelegate (GetGuildBdActInfoFinishHandler); 
		CGameProxy .Instance .ActivateGuildBdFinish		+= new CGameProxy .ActivateGuildBdFinishDelegate (ActivateGuildBdFinishHandler); 

		CGameProxy .Instance .AddGuildAttendFinish 			+= new CGameProxy .AddGuildAttendFinishDelegate (AddGuildAttendFinishHandler);
		CGameProxy .Instance .GetPvpHeroListFinish 			+= new CGameProxy .GetPvpHeroListFinishDelegate (GetPvpHeroListFinishHandler);
		CGameProxy .Instance .GetGuildBtlInfoFinish 		+= new CGameProxy .GetGuildBtlInfoFinishDelegate (GetGuildBtlInfoFinishHandler);
		CGameProxy .Instance .UpdGuildBtlDeckFinish 		+= new CGameProxy .UpdGuildBtlDeckFinishDelegate (UpdGuildBtlDeckFinishHandler);
		CGameProxy .Instance .DelGuildBtlDeckFinish 		+= new CGameProxy .DelGuildBtlDeckFinishDelegate (DelGuildBtlDeckFinishHandler);

		CGameProxy .Instance .GetGuildBtlMemRewardListFinish+= new CGameProxy .GetGuildBtlMemRewardListFinishDelegate (GetGuildBtlMemRewardsListFinishHandler);
		CGameProxy .Instance .GetGuildBtlRewardListFinish 	+= new CGameProxy .GetGuildBtlRewardListFinishDelegate (GetGuildBtlRewardsListFinishHandler);
		CGameProxy .Instance .GetGuildBtlPerRewardListFinish += new CGameProxy .GetGuildBtlPerRewardListFinishDelegate (GetGuildBtlPerRewardsListFinishHandler);
		CGameProxy .Instance .GetGuildBtlAcntCntrbListFinish += new CGameProxy .GetGuildBtlAcntCntrbListFinishDelegate (GetGuildBtlAcntCntrbListFinishHandler);

		CGameProxy .Instance .GetGuildBtlRank30Finish	+= new CGameProxy .GetGuildBtlRank30FinishDelegate (GetGuildBtlRank30FinishHandler);

		CGameProxy .Instance .GetGuildBdThemeInfoFinish	+= new CGameProxy .GetGuildBdThemeInfoFinishDelegate (GetGuildBdThemeInfoHandler);
		CGameProxy .Instance .AddGuildBdThemePossFinish	+= new CGameProxy .AddGuildBdThemePossFinishDelegate (AddGuildBdThemePossFinishHandler);
		CGameProxy .Instance .UpdGuildBdThemePossFinish	+= new CGameProxy .UpdGuildBdThemePossFinishDelegate (UpdGuildBdThemePossFinishHandler);

		CGameProxy .Instance .GetGuildBdRenewInfoFinish	+= new CGameProxy .GetGuildBdRenewInfoFinishDelegate (GetGuildBdRenewInfoFinishHandler);
		
		// The indicator stays up until GetGuildInfoFinishHandler hides it after the reply is
		// drawn.
		m_trnfIndc .gameObject .SetActive (true);
		CGameProxy .Instance .GetGuildInfo ();
	}
	
	#region MoveControl
	void OnDestroy ()
	{
		// When the proxy instance is already gone nothing is removed.
		if (CGameProxy.Instance != null)
		{
			// Removal with a new delegate instance works because delegate equality compares target
			// and method, not the instance.
			CGameProxy .Instance .AddGuildAttendFinish 			-= new CGameProxy .AddGuildAttendFinishDelegate (AddGuildAttendFinishHandler);
			CGameProxy .Instance .ActivateGuildBdFinish			-= new CGameProxy .ActivateGuildBdFinishDelegate (ActivateGuildBdFinishHandler); 
			CGameProxy .Instance .GetGuildBdActInfoFinish 		-= new CGameProxy .GetGuildBdActInfoFinishDelegate (GetGuildBdActInfoFinishHandler); 
			CGameProxy .Instance .UpgradeGuildBdFinish 			-= new CGameProxy .UpgradeGuildBdFinishDelegate (UpgradeGuildBdFinishHandler);
			CGameProxy .Instance .GetGuildBdListFinish 			-= new CGameProxy .GetGuildBdListFinishDelegate (GetGuildBdListFinishHandler);

			CGameProxy .Instance .GuildErrorFinish 				-= new CGameProxy .GuildErrorFinishDelegate (GuildErrorFinishHandler);

			CGameProxy .Instance .GetGuildAttendFinish 			-= new CGameProxy .GetGuildAttendFinishDelegate (GetGuildAttendFinishHandler);
			CGameProxy .Instance .RejectGuildMemberFinish 		-= new CGameProxy.RejectGuildMemberFinishDelegate(RejectGuildMemberFinishHandler);
			CGameProxy .Instance .ApproveGuildMemberFinish 		-= new CGameProxy.ApproveGuildMemberFinishDelegate(ApproveGuildMemberFinishHandler);
			CGameProxy .Instance .GetGuildAppListFinish 		-= new CGameProxy.GetGuildAppListFinishDelegate(GetGuildAppListFinishHandler);
			CGameProxy .Instance .WithdrawGuildMemberFinish 	-= new CGameProxy.WithdrawGuildMemberFinishDelegate(WithdrawGuildMemberFinishHandler);
			CGameProxy .Instance .DelegateGuildMasterFinish 	-= new CGameProxy.DelegateGuildMasterFinishDelegate(DelegateGuildMasterFinishHandler);
			CGameProxy .Instance .EjectGuildMemberFinish		-= new CGameProxy.EjectGuildMemberFinishDelegate(EjectGuildMemberFinishHandler);

			CGameProxy .Instance .GetGuildMemListFinish			-= new CGameProxy .GetGuildMemListFinishDelegate (GetGuildMemListFinishHandler);

			CGameProxy .Instance .FindGuildByNameFinish			-= new CGameProxy .FindGuildByNameFinishDelegate (FindGuildByNameFinishHandler);
			CGameProxy .Instance .GetGuildRcmdListFinish		-= new CGameProxy .GetGuildRcmdListFinishDelegate (GetGuildRcmdListFinishHandler);

			CGameProxy .Instance .DismissGuildFinish 			-= new CGameProxy .DismissGuildFinishDelegate (DismissGuildFinishHandler);

			CGameProxy .Instance .UpdGuildNoticeFinish			-= new CGameProxy .UpdGuildNoticeFinishDelegate (UpdGuildNoticeFinishHandler);
			CGameProxy .Instance .AddGuildNoticeFinish			-= new CGameProxy .AddGuildNoticeFinishDelegate (AddGuildNoticeFinishHandler);
			CGameProxy .Instance .ChangeNoticeTopFinish			-= new CGameProxy .ChangeNoticeTopFinishDelegate (ChangeNoticeTopFinishHandler);
			CGameProxy .Instance .ChangeGuildFinish 			-= new CGameProxy .ChangeGuildFinishDelegate (ChangeGuildFinishHandler);

			CGameProxy .Instance .AppGuildFinish 				-= new CGameProxy .AppGuildFinishDelegate (AppGuildFinishHandler);

			CGameProxy .Instance .DelGuildAppFinish 			-= new CGameProxy .DelGuildAppFinishDelegate (DelGuildAppFinishHandler);

			CGameProxy .Instance .GetGuildInfoFinish			-= new CGameProxy .GetGuildInfoFinishDelegate (GetGuildInfoFinishHandler);
			CGameProxy .Instance .UpdateMessage 				-= new CGameProxy .UpdateMessageDelegate (UpdateMessageHandler);
			CGameProxy .Instance .UpdateChatMessage 			-= new CGameProxy .UpdateChatMessageDelegate (UpdateChatMessageHandler);

			CGameProxy .Instance .GetPvpHeroListFinish 			-= new CGameProxy .GetPvpHeroListFinishDelegate (GetPvpHeroListFinishHandler);
			CGameProxy .Instance .GetGuildBtlInfoFinish 		-= new CGameProxy .GetGuildBtlInfoFinishDelegate (GetGuildBtlInfoFinishHandler);
			CGameProxy .Instance .UpdGuildBtlDeckFinish 		-= new CGameProxy .UpdGuildBtlDeckFinishDelegate (UpdGuildBtlDeckFinishHandler);
			CGameProxy .Instance .DelGuildBtlDeckFinish 		-= new CGameProxy .DelGuildBtlDeckFinishDelegate (DelGuildBtlDeckFinishHandler);

			CGameProxy .Instance .GetGuildBtlMemRewardListFinish-= new CGameProxy .GetGuildBtlMemRewardListFinishDelegate (GetGuildBtlMemRewardsListFinishHandler);
			CGameProxy .Instance .GetGuildBtlRewardListFinish 	-= new CGameProxy .GetGuildBtlRewardListFinishDelegate (GetGuildBtlRewardsListFinishHandler);
			CGameProxy .Instance .GetGuildBtlPerRewardListFinish-= new CGameProxy .GetGuildBtlPerRewardListFinishDelegate (GetGuildBtlPerRewardsListFinishHandler);
			CGameProxy .Instance .GetGuildBtlAcntCntrbListFinish-= new CGameProxy .GetGuildBtlAcntCntrbListFinishDelegate (GetGuildBtlAcntCntrbListFinishHandler);

			CGameProxy .Instance .GetGuildBtlRank30Finish		-= new CGameProxy .GetGuildBtlRank30FinishDelegate (GetGuildBtlRank30FinishHandler);

			CGameProxy .Instance .GetGuildBdThemeInfoFinish		-= new CGameProxy .GetGuildBdThemeInfoFinishDelegate (GetGuildBdThemeInfoHandler);
			CGameProxy .Instance .AddGuildBdThemePossFinish		-= new CGameProxy .AddGuildBdThemePossFinishDelegate (AddGuildBdThemePossFinishHandler);
			CGameProxy .Instance .UpdGuildBdThemePossFinish		-= new CGameProxy .UpdGuildBdThemePossFinishDelegate (UpdGuildBdThemePossFinishHandler);

			CGameProxy .Instance .GetGuildBdRenewInfoFinish		-= new CGameProxy .GetGuildBdRenewInfoFinishDelegate (GetGuildBdRenewInfoFinishHandler);
		}
	}

	/// <summary>
	/// Steps the camera one stop toward index 0; at index 0 it returns without doing anything.
	/// </summary>
	public void MoveLeft ()
	{
		if (m_nCurPos > 0)
			m_nCurPos--;
		else
			return;					
		
		// The indicator shown here stays up until MoveFinishHandler is called.
		m_trnfIndc .gameObject .SetActive (true);
		
		// Index 0 is the end stop, so the left button hides there; example: 1 -> 0 hides
		// ButtonLeft and tweens from m_v3PosCam[1] to m_v3PosCam[0].
		if (m_nCurPos == 0)
		{
			m_trnfRoot .Find ("PanelGuild/ButtonLeft") .gameObject .SetActive (false);
		}
		else
		{
			// After a decrement the index is at most 1, so this branch only runs at 1 (coming from
			// 2) and always re-shows ButtonRight.
			m_trnfRoot .Find ("PanelGuild/ButtonLeft") .gameObject .SetActive (true);
			if (m_nCurPos == 1)
				m_trnfRoot .Find ("PanelGuild/ButtonRight") .gameObject .SetActive (true);
		}
		
		// Needs a TweenPosition on the main camera; from is the stop just left, to is the new one.
		TweenPosition	tweenPos = Camera .main .transform .GetComponent <TweenPosition>();
		tweenPos .from = m_v3PosCam [m_nCurPos + 1];
		tweenPos .to = m_v3PosCam [m_nCurPos];
		// ResetToBeginning before enabling restarts the tween from its start even if a previous
		// move was mid-way.
		tweenPos .ResetToBeginning ();
		tweenPos .enabled = true;
	}

	/// <summary>
	/// Mirror of MoveLeft toward index 2; example: 1 -&gt; 2 hides ButtonRight and tweens from
	/// m_v3PosCam[1] to m_v3PosCam[2].
	/// </summary>
	public void MoveRight ()
	{
		if (m_nCurPos < 2)
			m_nCurPos++;
		else
			return;			
		
		m_trnfIndc .gameObject .SetActive (true);
		
		if (m_nCurPos == 2)
		{
			m_trnfRoot .Find ("PanelGuild/ButtonRight") .gameObject .SetActive (false);
		}
		else
		{
			// After an increment this branch only runs at 1 (coming from 0), where ButtonLeft
			// comes back.
			m_trnfRoot .Find ("PanelGuild/ButtonRight") .gameObject .SetActive (true);
			if (m_nCurPos == 1)
				m_trnfRoot .Find ("PanelGuild/ButtonLeft") .gameObject .SetActive (true);
		}
		
		TweenPosition	tweenPos = Camera .main .transform .GetComponent <TweenPosition>();
		tweenPos .from = m_v3PosCam [m_nCurPos - 1];
		tweenPos .to = m_v3PosCam [m_nCurPos];
		tweenPos .ResetToBeginning ();
		tweenPos .enabled = true;
	}

	/// <summary>
	/// Ends the block set by MoveLeft or MoveRight.
	/// </summary>
	public void MoveFinishHandler ()
	{
		m_trnfIndc .gameObject .SetActive (false);
	}
	#endregion

	/// <summary>
	/// Plays on this object's AudioSource: 1 plays the upgrade clip, 2 the buy clip, any other
	/// value nothing; SOUND "N" mutes all of them.
	/// </summary>
	private void PlaySound (int nSnd)
	{
		if (CGameProxy .Instance .SOUND == "N")
			return;
		
		switch (nSnd)
		{
		case	1: 	audio .PlayOneShot (m_auUpg);		break;
		case	2: 	audio .PlayOneShot (m_auAct);		break;
		}
	}

	#region GetGuildInfo
	/// <summary>
	/// Reply to the GetGuildInfo request made in Start; the VO is stored before DisplayGuildCastle
	/// because that method reads m_guildVO.
	/// </summary>
	private void GetGuildInfoFinishHandler (CGuildVO gVO, int nGrd)
	{
		m_guildVO	= gVO;
		m_nGrd		= nGrd;

		DisplayGuildCastle ();

		Transform	trnfButton	= m_trnfPnlGuild .Find ("Button");
		Transform	trnfInfo	= m_trnfPnlGuild .Find ("GuildInfo/Bg");

		// Example: Level 3 and name "Alpha" give "Lv3 Alpha".
		trnfInfo .Find ("GuildName/Label") .GetComponent <UILabel>().text = "Lv" + m_guildVO .Level + " " + m_guildVO .GuildName;

		trnfInfo .Find ("Member/Sprite/Label") .GetComponent <UILabel>().text = m_guildVO .GuildMemberFormat;
		m_trnfPnlGuild .Find ("GuildInfo/Emblem") .GetComponent <UISprite>().spriteName = "emb_" + m_guildVO .Emblem;

		// This handler only turns buttons off (apart from ButtonApp/ButtonDel); none are turned
		// back on here.
		if (nGrd >= 5)
			trnfButton .Find ("Setting") .gameObject .SetActive (false);

		// 998 and 999 are the outsider grades: member buttons and the point display are hidden,
		// and the guild intro takes the notice slot.
		if (nGrd >= 998)
		{
			trnfButton .Find ("Rcmd")			.gameObject .SetActive (false);
			trnfButton .Find ("Attend")			.gameObject .SetActive (false);
			trnfButton .Find ("Cityhall")		.gameObject .SetActive (false);
			trnfButton .Find ("Battle")			.gameObject .SetActive (false);
			// 999 offers the application button, 998 the cancel button, the same pairing the
			// App/Del handlers set.
			if (nGrd == 999)
				trnfButton .Find ("ButtonApp")	.gameObject .SetActive (true);
			else
				trnfButton .Find ("ButtonDel")	.gameObject .SetActive (true);
			
			m_trnfPnlGuild .Find ("Notice/Label")	.GetComponent <UILabel>().text = m_guildVO .Intro;
			
			trnfInfo .Find ("Point")		.gameObject .SetActive (false);
		}
		else
		{		
			// "#,##0" groups thousands, e.g. 12345 shows as "12,345".
			trnfInfo .Find ("Point/Sprite/Label")	.GetComponent <UILabel>().text = m_guildVO .Point .ToString ("#,##0");
			
			RefreshGuildMainNotice ();
		}

		// Indicator hidden only after the panel is filled, then the guild panel shows.
		m_trnfIndc .gameObject .SetActive (false);
		m_trnfPnlGuild .gameObject .SetActive (true);
	}

	/// <summary>
	/// Rebuilds the scene from m_guildVO: replaces the "Bg" child of Stage and each building
	/// object, then shows only the current level model of each building.
	/// </summary>
	private void DisplayGuildCastle ()
	{
		Transform trnfBd = GameObject .Find ("Stage").transform .Find ("Bg");
		// DestroyImmediate removes the old object at once, so the later lookups and the new object
		// named "Bg" never meet the old one in the same frame.
		if (trnfBd != null)
			DestroyImmediate (trnfBd .gameObject);

		//배경 로드
		Transform trnfBg = m_bdlBd .Load (string .Format ("{0}_Bg", m_guildVO .Background .ToString ("0#")), typeof (Transform))as Transform;
		// Asset name from Background padded to two digits, e.g. 3 -> "03_Bg", 12 -> "12_Bg"; the
		// copy is placed at Stage's position.
		Transform trnfCstl = Instantiate (trnfBg, GameObject .Find ("Stage").transform .position, Quaternion.identity)as Transform; 
		trnfCstl .name = "Bg";
		// Rotation and scale are reset after parenting so they are local to Stage.
		trnfCstl .parent = GameObject .Find ("Stage") .transform;
		trnfCstl .localEulerAngles = new Vector3 (0f, 0f, 0f);
		trnfCstl .localScale = new Vector3 (1f, 1f, 1f);
		//배경 로드

		for (int i = 0; i < m_guildVO .BdList .Count; i++)
		{
			CGuildBdVO	bVO = m_guildVO .BdList [i];

			// Building code 8 gets no scene object here.
			if (bVO .BuildingCode == 8)
				continue;

			// A leftover "Gd_<code>" from an earlier call is removed first so each code has one
			// object.
			if (GameObject .Find ("Gd_" + bVO .BuildingCode) != null)
			{
				Transform	trnfBld = GameObject .Find ("Gd_" + bVO .BuildingCode).transform;
				DestroyImmediate (trnfBld .gameObject);
			}
			
			// Example: Building 2, code 5 loads "02_Gd_5", placed at bVO.Pos with the prefab's own
			// rotation and renamed "Gd_5".
			Transform trnfGBd	= m_bdlBd .Load (string .Format ("{0}_Gd_{1}", bVO .Building .ToString ("0#"), bVO .BuildingCode), typeof (Transform))as Transform;
			Transform trnfGd	= Instantiate (trnfGBd, bVO .Pos, trnfGBd .rotation)as Transform; 
			trnfGd .name = "Gd_" + bVO .BuildingCode;

			// Each prefab holds one child per level, "Gd_5_1" up to "Gd_5_<MaxLevel>"; every one
			// of them must exist, as Find results are used without a null check.
			for (int j = 0; j < bVO .MaxLevel; j++)
			{
				Transform	trnfLv = trnfGd .Find ("Gd_" + bVO .BuildingCode + "_" + (j + 1));
				
				// Only the child whose number equals Level stays active; e.g. Level 2 of MaxLevel
				// 4 leaves just "_2" on.
				if (j + 1 == bVO .Level)
				{
					trnfLv .gameObject .SetActive (true);
					
					// For codes 3 and 4, active_FX shows only when ExpiredDate is not empty; other
					// codes always show it when the child has one.
					if (bVO .BuildingCode == 3 || bVO .BuildingCode == 4)
					{
						if (bVO .ExpiredDate == string .Empty)
						{
							if (trnfLv .Find ("active_FX") != null)
								trnfLv .Find ("active_FX") .gameObject .SetActive (false);
						}
						else
						{
							if (trnfLv .Find ("active_FX") != null)
								trnfLv .Find ("active_FX") .gameObject .SetActive (true);
						}
					}
					else
					{
						if (trnfLv .Find ("active_FX") != null)
							trnfLv .Find ("active_FX") .gameObject .SetActive (true);
					}
				}
				else
				{
					trnfLv .gameObject .SetActive (false);
				}
			}			
		}
	}

	/// <summary>
	/// With no notices the guild intro is shown; otherwise the first notice is shown and a badge
	/// counts the others.
	/// </summary>
	private void RefreshGuildMainNotice ()
	{
		// The badge sprite is left as it is in this branch.
		if (m_guildVO .NotiList .Count == 0)
		{
			m_trnfPnlGuild .Find ("Notice/Label")	.GetComponent <UILabel>().text = m_guildVO .Intro;
		}
		else
		{
			UILabel	uiNotice		= m_trnfPnlGuild .Find ("Notice/Label").GetComponent <UILabel>();
			uiNotice .multiLine		= true;
			uiNotice .text			= m_guildVO .NotiList [0].Contents;

			Transform	trnfNotiSpr	= m_trnfPnlGuild .Find ("Notice/Sprite");
			if (m_guildVO .NotiList .Count > 1)
			{
				trnfNotiSpr .gameObject .SetActive (true);
				// Example: 4 notices show the first one and a badge of "3"; with one notice the
				// badge hides.
				trnfNotiSpr .Find ("Label") .GetComponent <UILabel> ().text = (m_guildVO .NotiList .Count - 1) .ToString ();
			}
			else
			{
				trnfNotiSpr .gameObject .SetActive (false);
			}
		}
	}
	#endregion

	#region AppGuild_DelGuildApp

	/// <summary>
	/// Sends an application for the shown guild; the indicator stays until AppGuildFinishHandler
	/// runs.
	/// </summary>
	public void AppGuild ()
	{
		m_trnfIndc .gameObject .SetActive (true);
		CGameProxy .Instance .AppGuild (m_guildVO .GuildCode);
	}

	/// <summary>
	/// Cancels the application; DelGuildAppFinishHandler hides the indicator.
	/// </summary>
	public void DelGuildApp ()
	{
		m_trnfIndc .gameObject .SetActive (true);
		CGameProxy .Instance .DelGuildApp (m_guildVO .GuildCode);
	}

	/// <summary>
	/// 1 means accepted: the grade becomes 998 and the cancel button replaces the apply button, the
	/// same layout GetGuildInfoFinishHandler gives grade 998.
	/// </summary>
	private void AppGuildFinishHandler (int nRetVal, long lnGCd)
	{
		switch (nRetVal)
		{
		case	1	:	
						m_nGrd = 998;
						
						Transform	trnfBt	= m_trnfPnlGuild .Find ("Button");
						trnfBt .Find ("ButtonApp")	.gameObject .SetActive (false);
						trnfBt .Find ("ButtonDel")	.gameObject .SetActive (true);
		
						Alert ("ギルド加入申請をしました。");
						break;
		// Failure codes only show a message: -4 already applied here, -6 too many open
		// applications, -5 guild's applicant limit reached, -1 and -2 guild state changed, -3
		// already in a guild, anything else a generic retry message.
		case	-4	:	Alert ("既に加入申請したギルドです。");			break;
		case	-6	:	Alert ("同時申請可能数を超えています。");		break;
		case	-5	:	Alert ("ギルド申請者が上限に達しているため\n" + "これ以上申請ができません。");
						break;
		case	-2	:
		case	-1	:
						Alert ("ギルド状況が変更されたため\n申請できませんでした。");
						break;
		case	-3	:	Alert ("既にギルドに加入しています。");		break;
		default		:	Alert ("エラーが発生しました。\n" + "暫くしてからお試しください。");
						break;
		}
		
		// Runs after every case, so the indicator from AppGuild always clears.
		m_trnfIndc .gameObject .SetActive (false);
	}
	
	/// <summary>
	/// 1 means the application was withdrawn: the grade goes back to 999 and the apply button
	/// returns.
	/// </summary>
	private void DelGuildAppFinishHandler (int nRetVal, long lnGCd)
	{
		switch (nRetVal)
		{
		case	1	:	m_nGrd = 999;
						
						Transform	trnfBt	= m_trnfPnlGuild .Find ("Button");
						trnfBt .Find ("ButtonApp")	.gameObject .SetActive (true);
						trnfBt .Find ("ButtonDel")	.gameObject .SetActive (false);
		
						Alert ("申請を解除しました。");				break;
		// -2 reports that the guild no longer exists; other codes give the generic retry message.
		case	-2	:	Alert ("ギルドが存在しません。");				break;
		default		:	Alert ("エラーが発生しました。\n" + "暫くしてからお試しください。");
						break;
		}
		
		// Clears the indicator from DelGuildApp on every path.
		m_trnfIndc .gameObject .SetActive (false);
	}
	#endregion
	
	#endregion
}
