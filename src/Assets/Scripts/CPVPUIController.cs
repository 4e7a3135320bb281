/*
 * Runs the arena screens: the entry panel that compares both teams, the animated intro for each
 * round, the win or lose banner, the in-game HUD and the alert dialog. Start loads the effect
 * prefabs, sound clips and the character atlas bundle. When IsExPvp is set, Start also takes the
 * enemy team and label from the friend account. Otherwise DisplayPvpDeck fills them from the
 * current arena's enemy account. UpdateOrder records the player's chosen battle order from clicks,
 * and StartPvp fills any unset slots and passes the order to CPVPStage.StartRound. FinishResult
 * zooms the camera out and then hands control back through CPVPStage.GoNextState.
 */
using UnityEngine;
using System.Collections;
using System.Runtime.InteropServices;

public class CPVPUIController : MonoBehaviour 
{	
	/// <summary>
	/// Slash effect prefab that DisplaySlash creates at the round badge's position.
	/// </summary>
	private Transform m_trnfEffPrf;
	/// <summary>
	/// The seven clips below map one-to-one onto the Sounds cases handled in PlayEffectSound.
	/// </summary>
	private AudioClip m_auSlash;
	private AudioClip m_auRound;
	private AudioClip m_auCharc;
	private AudioClip m_auWin;
	private AudioClip m_auRsltWin;
	private AudioClip m_auRsltLose;
	private AudioClip m_auOdr;
	/// <summary>
	/// Win and lose effect prefabs used by DisplayResult; each instance is destroyed three seconds
	/// after it is created.
	/// </summary>
	private Transform m_trnfWinPrf;
	private Transform m_trnfLosePrf;
	/// <summary>
	/// Enemy heroes for the entry panel. The array starts as three null slots and is replaced
	/// either in Start (IsExPvp) or in DisplayPvpDeck.
	/// </summary>
	private CHeroVO[] m_arrEnemy = new CHeroVO[3];
	/// <summary>
	/// The enemy label ("Lv" + level + nickname) and profile image URL that DisplayGameUI shows on
	/// the Acnt2 block.
	/// </summary>
	private string m_sEnmyNicknm;
	private string m_sEnmyProfImg;
	/// <summary>
	/// Battle order for my three team slots: 0 means unset, and 1, 2 and 3 mean first, second and
	/// third. UpdateOrder writes it and StartPvp completes it.
	/// </summary>
	private int[] m_nArrOrdr = new int[3];
	/// <summary>
	/// Number of order clicks so far. An even count starts a new pick of the first hero, and an odd
	/// count picks the second.
	/// </summary>
	private int m_nClkCnt;
	/// <summary>
	/// Holds both the character and the skill atlases. An atlas is named by a prefix plus the first
	/// three characters of an image name, so every image name must be at least three characters
	/// long or Substring throws.
	/// </summary>
	private AssetBundle m_bundleUIChar;

	/// <summary>
	/// Loads all prefabs and clips from the shared bundles held by CGameProxy. It must run before
	/// any display method, because those methods read these fields.
	/// </summary>
	void Start() 
	{
		AssetBundle bundle = CGameProxy.Instance.GetAssetBundle("Effects001.unity3d");
		m_trnfEffPrf = bundle.Load("Pvp_round_FX_01_SET", typeof(Transform)) as Transform;
		m_trnfWinPrf = bundle.Load("Pvp_win_wing_FX", typeof(Transform)) as Transform;
		m_trnfLosePrf = bundle.Load("Pvp_lose_FX", typeof(Transform)) as Transform;
		
		AssetBundle bundleSnd = CGameProxy.Instance.GetAssetBundle("Sounds001.unity3d");
		m_auSlash = bundleSnd.Load("001_pvp_effect_001", typeof(AudioClip)) as AudioClip;
		m_auRound = bundleSnd.Load("001_pvp_round_001", typeof(AudioClip)) as AudioClip;
		m_auCharc = bundleSnd.Load("001_pvp_character_001", typeof(AudioClip)) as AudioClip;
		m_auWin = bundleSnd.Load("001_pvp_win_001", typeof(AudioClip)) as AudioClip;
		m_auRsltWin = bundleSnd.Load("001_pvp_finalwin_001", typeof(AudioClip)) as AudioClip;
		m_auRsltLose = bundleSnd.Load("001_pvp_finallose_001", typeof(AudioClip)) as AudioClip;
		m_auOdr = bundleSnd.Load("001_pvp_order_001", typeof(AudioClip)) as AudioClip;

		m_bundleUIChar = CGameProxy.Instance.GetAssetBundle("UICharacters.unity3d");

		// In IsExPvp mode the enemy data comes from the friend account. Otherwise the name and
		// image fields stay null until DisplayPvpDeck sets them.
		if(CGameProxy.Instance.IsExPvp)
		{
			m_arrEnemy = CGameProxy.Instance.FriendHeroList;
			m_sEnmyNicknm = "Lv" + CGameProxy.Instance.FriendAccount.Level + " " + CGameProxy.Instance.FriendAccount.Nickname;
			m_sEnmyProfImg = CGameProxy.Instance.FriendAccount.ProfileImage;
		}
	}
	 
	void Update() 
	{
		
	}

	/// <summary>
	/// Fills the PanelPvpEnter layout from arrEnmyList and CurrentPvpArea, then shows the panel
	/// last. It also stores the enemy label and image that DisplayGameUI reads later, so it must
	/// run first when IsExPvp is off.
	/// </summary>
	public void DisplayPvpDeck(CHeroVO[] arrEnmyList)
	{
		m_arrEnemy = arrEnmyList;

		Transform trnfUIEntryPvp = transform.Find("PanelPvpEnter");
		Transform trnfBg = trnfUIEntryPvp.Find("Bg/Sprite");

		CAreaVO areaVO = CGameProxy.Instance.CurrentPvpArea;

		UILabel lbMyPvpName = trnfBg.Find("PvpTitle").GetComponent<UILabel>();
		lbMyPvpName.text = "アリーナ";

		// ENEMY INFOS

		Transform trnfEnemyTeam = trnfBg.Find("EnemyTeam");

		Transform trnfFrame = trnfEnemyTeam.Find("Profile/Fr");
		m_sEnmyProfImg = areaVO.PvpEnemyAccountVO.ProfileImage;
		m_sEnmyNicknm = "Lv" + areaVO.PvpEnemyAccountVO.Level + " " + areaVO.PvpEnemyAccountVO.Nickname;
		// An empty image value, or the literal text "null", falls back to the default Img sprite.
		// Any other value shows the Texture child, which LoadImage fills asynchronously.
		if(areaVO.PvpEnemyAccountVO.ProfileImage != string.Empty && areaVO.PvpEnemyAccountVO.ProfileImage != "null")
		{
			trnfFrame.Find("Img").gameObject.SetActive(false);
			trnfFrame.Find("Texture").gameObject.SetActive(true);
			StartCoroutine(LoadImage(trnfFrame.Find("Texture").GetComponent<UITexture>(), areaVO.PvpEnemyAccountVO.ProfileImage));
		}else{
			trnfFrame.Find("Img").gameObject.SetActive(true);
			trnfFrame.Find("Texture").gameObject.SetActive(false);
		}
		
		UILabel lbPvpName = trnfEnemyTeam.Find("NickName").GetComponent<UILabel>();
		lbPvpName.text = "Lv" + areaVO.PvpEnemyAccountVO.Level + " " + areaVO.PvpEnemyAccountVO.Nickname;
		
		UISprite uiLvl = trnfEnemyTeam.Find("RankImg").GetComponent<UISprite>();
        // The rank sprite is named from PvpLevel; for example, level 3 selects "pvpentry_lv_3".
        uiLvl.spriteName = "pvpentry_lv_" + areaVO.PvpEnemyAccountVO.PvpLevel;
		
		UILabel lbScore = trnfEnemyTeam.Find("PvpPoint").GetComponent<UILabel>();
		// The "#,##0" format groups thousands: 12345 becomes "12,345" under a comma-grouping
		// culture, followed by the points suffix.
		lbScore.text = areaVO.PvpEnemyAccountVO.Score.ToString("#,##0") + "点";
		
		// Enemy slots are named EnemyHero1, EnemyHero2 and so on, so the enemy list must not be
		// longer than the number of slots in the panel. An ImageName of "abc_01" loads the atlas
		// "UICharacterabc".
		for(int i=0; i<m_arrEnemy.Length; i++)
		{
			UISprite uiCharc = trnfEnemyTeam.Find("EnemyHero" + (i+1) + "/Charc").GetComponent<UISprite>();
			uiCharc.atlas = m_bundleUIChar.Load("UICharacter" + m_arrEnemy[i].ImageName.Substring(0,3), typeof(UIAtlas)) as UIAtlas;
			uiCharc.spriteName = m_arrEnemy[i].ImageName;					
		}

		// MY INFOS

		Transform trnfMyTeam = trnfBg.Find("MyTeam");

		trnfFrame = trnfMyTeam.Find("Profile/Fr");
		if(CGameProxy.Instance.ProfileImage != string.Empty && CGameProxy.Instance.ProfileImage != "null")
		{
			trnfFrame.Find("Img").gameObject.SetActive(false);
			trnfFrame.Find("Texture").gameObject.SetActive(true);
			StartCoroutine(LoadImage(trnfFrame.Find("Texture").GetComponent<UITexture>(), CGameProxy.Instance.ProfileImage));
		}else{
			trnfFrame.Find("Img").gameObject.SetActive(true);	
			trnfFrame.Find("Texture").gameObject.SetActive(false);	
		}
		
		lbPvpName = trnfMyTeam.Find("NickName").GetComponent<UILabel>();
		lbPvpName.text = "Lv" + CGameProxy.Instance.AccountLevelVO.Level + " " + CGameProxy.Instance.Nickname;
		
		UISprite uiMyLvl = trnfMyTeam.Find("RankImg").GetComponent<UISprite>();
        uiMyLvl.spriteName = "pvpentry_lv_" + areaVO.PvpAccountVO.PvpLevel;
		
		UILabel lbMyScore = trnfMyTeam.Find("PvpPoint").GetComponent<UILabel>();
		lbMyScore.text = areaVO.PvpAccountVO.Score.ToString("#,##0") + "点";
		
		// Each PvpDeck hero is drawn into the matching Hero(i+1) slot by DisplayHero.
		for(int i=0; i<CGameProxy.Instance.PvpDeck.Length; i++)
		{
			Transform trnfHero = trnfMyTeam.Find("Hero" + (i+1));
			DisplayHero(trnfHero.Find("Charc"), CGameProxy.Instance.PvpDeck[i]);

			// Set the relation
			int nBreakScr = 0;
			for(int j=0; j<2; j++)
			{
				// t walks the other two slots in a cycle, assuming exactly three slots: i=0 gives
				// t=1,2; i=1 gives t=2,0; i=2 gives t=0,1.
				int t = (i + (j+1)) % 3;
	
				if(CGameProxy.Instance.GuildBattleDeck[t] != null)
				{
					// A matching attribute adds 5. An attribute one step back in the 0–4 cycle,
					// computed as (a+4)%5, adds 10; for example, 0 pairs with 4 and 3 pairs with
					// 2.
					if(CGameProxy.Instance.GuildBattleDeck[i].AttributeType == CGameProxy.Instance.PvpDeck[t].AttributeType)
					{
						nBreakScr += 5;
					}else if(((CGameProxy.Instance.GuildBattleDeck[i].AttributeType + 4) % 5) == CGameProxy.Instance.PvpDeck[t].AttributeType)
					{
						nBreakScr += 10;
					}	
				}
			}
		}

		// Display
		
		trnfUIEntryPvp.gameObject.SetActive(true);
	}
	
	/// <summary>
	/// Loads the "main" scene. Confirm also attaches this method to the No button.
	/// </summary>
	public void GoAreaMap()
	{
		CGameProxy.Instance.ExeLoadLevelAsync("main");
	}
	
	/// <summary>
	/// Hides the entry panel and completes the order before starting. Slots the player left at 0
	/// are numbered in slot order.
	/// </summary>
	public void StartPvp()
	{
		transform.Find("PanelPvpEnter").gameObject.SetActive(false);

		CPVPStage stgPVP = GameObject.Find("Stage").GetComponent<CPVPStage>();
		
		// If no slot holds 1 yet, numbering starts at 1; otherwise it starts at 2. With no clicks,
		// {0,0,0} becomes {1,2,3}. After one click on Hero2, {0,1,0} becomes {2,1,3}.
		int nOrdr = (System.Array.IndexOf(m_nArrOrdr, 1) < 0) ? 1 : 2;
		for(int i=0; i<3; i++)
		{
			if(m_nArrOrdr[i] == 0)
			{
				m_nArrOrdr[i] = nOrdr++;
			}
		}
		
		stgPVP.StartRound(m_nArrOrdr);
	}

	/// <summary>
	/// Calls Init on both heroes, then shows heroVO1 on the left panel and heroVO2 on the right. It
	/// sets the round badge sprite and then starts the intro through FinishRound.
	/// </summary>
	public void DisplayRound(CHeroVO heroVO1, CHeroVO heroVO2, int nRound)
	{
		heroVO1.Init();
		heroVO2.Init();
				
		// LEFT
		
		// ENEMY
		Transform trnfPanelL = transform.Find("PanelLeft/Sprite");
		
		UISprite uiCharc = trnfPanelL.Find("Player/Background").GetComponent<UISprite>();
		uiCharc.atlas = m_bundleUIChar.Load("UICharacter" + heroVO1.ImageName.Substring(0,3), typeof(UIAtlas)) as UIAtlas;
		uiCharc.spriteName = heroVO1.ImageName;		
		transform.Find("PanelLeft/Sprite/Label").GetComponent<UILabel>().text = heroVO1.HeroName;
		
		Transform trnfCharacPos = trnfPanelL.Find("Pos");
		// Removes the previous round's model, which is only the first child, so that a single
		// model stands at Pos. DestroyImmediate removes it at once instead of at the end of the
		// frame.
		if(trnfCharacPos.childCount != 0)
		{
			DestroyImmediate(trnfCharacPos.GetChild(0).gameObject);
		}
		Transform trnfCharact = Instantiate(heroVO1.CharacterPrefab, trnfCharacPos.position, Quaternion.identity) as Transform;
		trnfCharact.parent = trnfCharacPos;
		// The new model is parented to Pos, turned 180 degrees about Y and scaled by 200 in Pos's
		// local space.
		trnfCharact.localEulerAngles = new Vector3(0, 180, 0);
		trnfCharact.localScale = new Vector3(200, 200, 200);
		
		// RIGHT
		
		// MY
		Transform trnfPanelR = transform.Find("PanelRight/Sprite");
		
		uiCharc = trnfPanelR.Find("Player/Background").GetComponent<UISprite>();
		uiCharc.atlas = m_bundleUIChar.Load("UICharacter" + heroVO2.ImageName.Substring(0,3), typeof(UIAtlas)) as UIAtlas;
		uiCharc.spriteName = heroVO2.ImageName;
		transform.Find("PanelRight/Sprite/Label").GetComponent<UILabel>().text = heroVO2.HeroName;
		
		Transform trnfCharacPos2 = trnfPanelR.Find("Pos");
		if(trnfCharacPos2.childCount != 0)
		{
			DestroyImmediate(trnfCharacPos2.GetChild(0).gameObject);
		}
		Transform trnfCharact2 = Instantiate(heroVO2.CharacterPrefab, trnfCharacPos2.position, Quaternion.identity) as Transform;
		trnfCharact2.parent = trnfCharacPos2;
		trnfCharact2.localEulerAngles = new Vector3(0, 180, 0);
		trnfCharact2.localScale = new Vector3(200, 200, 200);

		// ROUND
		
		Transform trnfRound = transform.Find("Panel/Round");
		UISprite uiRound = trnfRound.GetComponent<UISprite>();
		// The badge sprite is named from the round number; for example, nRound 2 selects
		// "pvpround_round2".
		uiRound.spriteName = "pvpround_round" + nRound.ToString();
		
		// Start Round Tween
		
		FinishRound();
	}

	/// <summary>
	/// Starts the round intro rather than ending it. It rewinds and enables the first TweenPosition
	/// on each side panel and the PanelVs scale and alpha tweens. Each side panel needs at least
	/// two TweenPosition components, because HidePlayers uses index 1. Timeline: at 0 s the
	/// character sound plays; at 1.8 s the slash, camera shake and slash sound; at 1.9 s the second
	/// position tweens run and the Round badge is hidden; also at 1.9 s the badge is shown again
	/// with its scale tween; at 2.9 s HideRound hides it.
	/// </summary>
	public void FinishRound()
	{
		TweenPosition[] arrTwPos = transform.Find("PanelRight").GetComponents<TweenPosition>();
		// ResetToBeginning has to come before enabling, so that each tween replays from its start
		// pose every round.
		arrTwPos[0].ResetToBeginning();
		TweenPosition[] arrTwPos2 = transform.Find("PanelLeft").GetComponents<TweenPosition>();
		arrTwPos2[0].ResetToBeginning();
		TweenScale twScale = transform.Find("PanelVs").GetComponent<TweenScale>();
		twScale.ResetToBeginning();

		TweenAlpha twAlpha = transform.Find("PanelVs").GetComponent<TweenAlpha>();
		twAlpha.ResetToBeginning();

		arrTwPos[0].enabled = true;
		arrTwPos2[0].enabled = true;
		twScale.enabled = true;
		twAlpha.enabled = true;
		
		PlayEffectSound((int)Sounds.CHARACTER);
		StartCoroutine("DisplaySlash");
		StartCoroutine("HidePlayers");		
	}
	
	/// <summary>
	/// After 1.9 s, plays the second TweenPosition on both side panels and hides the Round badge.
	/// </summary>
	IEnumerator HidePlayers()
	{
		yield return new WaitForSeconds(1.9f);
		
		TweenPosition[] arrTwPos = transform.Find("PanelRight").GetComponents<TweenPosition>();
		TweenPosition[] arrTwPos2 = transform.Find("PanelLeft").GetComponents<TweenPosition>();
		arrTwPos[1].ResetToBeginning();
		arrTwPos2[1].ResetToBeginning();
		arrTwPos[1].enabled = true;
		arrTwPos2[1].enabled = true;
		
		transform.Find("Panel/Round").gameObject.SetActive(false);	
	}
	
	/// <summary>
	/// After 1.8 s, creates the slash effect, shakes the camera and plays the slash sound. After
	/// another 0.1 s it shows and scales in the Round badge, then schedules HideRound.
	/// </summary>
	IEnumerator DisplaySlash()
	{
		yield return new WaitForSeconds(1.8f);

		// Slash Effect
		
		Transform trnfPrnt = transform.Find("Panel/Round");
		Transform trnf = Instantiate(m_trnfEffPrf, trnfPrnt.position, Quaternion.identity) as Transform;
		trnf.parent = transform.Find("Panel");
		// The effect is parented to Panel, scaled by 700 and turned 90 degrees about Z. It is
		// destroyed 0.5 s after it is created.
		trnf.localScale = new Vector3(700, 700, 700);
		trnf.localEulerAngles = new Vector3(0, 0, 90);

		Destroy(trnf.gameObject, 0.5f);
		
		// Shake Camera
		
		Camera.main.SendMessage("OnShakeCamera");
		
		// Sound
		
		PlayEffectSound((int)Sounds.SLASH);
		
		// The badge appears 0.1 s after the slash, which is 1.9 s after FinishRound started.
		yield return new WaitForSeconds(0.1f);

		// Round		
		Transform trnfRnd = transform.Find("Panel/Round");
		
		trnfRnd.gameObject.SetActive(true);
		TweenScale twScale = trnfRnd.GetComponent<TweenScale>();
		twScale.ResetToBeginning();
		twScale.enabled = true;
		
		PlayEffectSound((int)Sounds.ROUND);
		
		StartCoroutine("HideRound");
	}

	/// <summary>
	/// Hides the Round badge one second after DisplaySlash showed it.
	/// </summary>
	IEnumerator HideRound()
	{		
		yield return new WaitForSeconds(1.0f);
		
		transform.Find("Panel/Round").gameObject.SetActive(false);
	}
	
	/// <summary>
	/// Scales the Panel/Result sprite from 0.2 to 1.5 over 0.5 s and sets it to the win or lose
	/// sprite. It also creates the matching effect at the Round badge's position. Only the win path
	/// plays a sound.
	/// </summary>
	public void DisplayResult(bool bWin)
	{
		TweenScale twScale = transform.Find("Panel/Result").GetComponent<TweenScale>();
		twScale.from = new Vector3(0.2f, 0.2f, 0.2f);
		twScale.to = new Vector3(1.5f, 1.5f, 1.5f);
		twScale.duration = 0.5f;		
		twScale.ResetToBeginning();
		twScale.enabled = true;		
		
		Transform trnfRound = transform.Find("Panel/Round");
		
		if(bWin)
		{
			twScale.transform.GetComponent<UISprite>().spriteName = "pvpround_win";
	
			PlayEffectSound((int)Sounds.WIN);
			Transform trnf = Instantiate(m_trnfWinPrf, trnfRound.position, Quaternion.identity) as Transform;
			trnf.parent = transform.Find("Panel");
			trnf.localScale = new Vector3(640, 640, 640);
			Destroy(trnf.gameObject, 3);
		}else{
			twScale.transform.GetComponent<UISprite>().spriteName = "pvpround_lose";
	
			Transform trnf = Instantiate(m_trnfLosePrf, trnfRound.position, Quaternion.identity) as Transform;
			trnf.parent = transform.Find("Panel");
			trnf.localScale = new Vector3(640, 640, 640);
			Destroy(trnf.gameObject, 3);		
		}

		twScale.transform.gameObject.SetActive(true);
	}
	
	public void PlayResultPlayerSound()
	{
		PlayEffectSound((int)Sounds.ROUND);
	}
	
	public void PlayResultSound()
	{
		PlayEffectSound((int)Sounds.ROUND);
	}
	
	public void FinishResult()
	{
		StartCoroutine("StartNextState");
	}
	
	/// <summary>
	/// Tweens the main camera's field of view from 45 to 75 over one second. Two seconds after the
	/// start it hides the HUD and the result banner, then calls the stage.
	/// </summary>
	IEnumerator StartNextState()
	{
		// Camera Zoom Out Effect
		
		TweenFOV twFOV = Camera.main.transform.GetComponent<TweenFOV>();
		twFOV.from = 45;
		twFOV.to = 75;
		twFOV.duration = 1F;
		twFOV.ResetToBeginning();
		twFOV.enabled = true;
		
		yield return new WaitForSeconds(2.0f);

		transform.Find("PanelInGame").gameObject.SetActive(false);
		transform.Find("Panel/Result").gameObject.SetActive(false);
		CPVPStage stg = GameObject.Find("Stage").GetComponent<CPVPStage>();

		// PVP 끝내고 스테이지 자리를 넘어가므로 CPVPStage로 가서 다시 Initialize 해야 다시 보드가 그려짐
		stg.GoNextState();
	}

	/// <summary>
	/// In IsExPvp mode, stores the friend's account number as VisitedUserId before loading "visit".
	/// In any other case it returns to the area map.
	/// </summary>
	public void GoFriend()
	{
		if(CGameProxy.Instance.IsExPvp)
		{
			CGameProxy.Instance.VisitedUserId = CGameProxy.Instance.FriendAccount.AccountNo.ToString();
			CGameProxy.Instance.ExeLoadLevelAsync("visit");
	    }else{
	 		GoAreaMap();
		}
	}
	
	/// <summary>
	/// Clears IsExPvp before reloading the PvP scene, so that the next Start leaves the enemy data
	/// to DisplayPvpDeck.
	/// </summary>
	public void GoPVP()
	{
		CGameProxy.Instance.IsExPvp = false;
		CGameProxy.Instance.ExeLoadLevelAsync("a05_pvp");
	}
	
	IEnumerator LoadImage( UITexture uiTexure, string sUrl)
	{
		string[] sArrImg = sUrl.Split('/');
		string sPath = sArrImg[sArrImg.Length-1];
		
		WWW bmp = new WWW( "file://" + Application.temporaryCachePath + "/" + sPath);
	    yield return bmp;

		if(bmp.error != null)
		{
			System.Net.WebClient webClient = new System.Net.WebClient();
		    webClient.DownloadFile(sUrl, (Application.temporaryCachePath + "/" + sPath));
			bmp = new WWW("file://" + Application.temporaryCachePath + "/" + sPath);
			yield return bmp;
		}
			
			uiTexure.mainTexture = bmp.texture;
		    // assign texture
	}	
	
	/// <summary>
	/// Fills the in-game HUD for the hero pair at stgPVP.CurrentIndex: both account blocks, HP
	/// bars, active items, skill slots and roster columns. It shows PanelInGame last.
	/// </summary>
	public void DisplayGameUI()
	{
		// PLAYER
		
		Transform trnfAcnt1 = transform.Find("PanelInGame/Acnt1");

		trnfAcnt1.Find("Nickname").GetComponent<UILabel>().text = "Lv" + CGameProxy.Instance.AccountLevelVO.Level + " " + CGameProxy.Instance.Nickname;

		if(CGameProxy.Instance.ProfileImage != string.Empty && CGameProxy.Instance.ProfileImage != "null")
		{
			trnfAcnt1.Find("Image").gameObject.SetActive(false);
			trnfAcnt1.Find("Texture").gameObject.SetActive(true);
			StartCoroutine(LoadImage(trnfAcnt1.Find("Texture").GetComponent<UITexture>(), CGameProxy.Instance.ProfileImage));	
		}else{
			trnfAcnt1.Find("Image").gameObject.SetActive(true);	
			trnfAcnt1.Find("Texture").gameObject.SetActive(false);	
		}

		// When IsExPvp is set, this block never activates the Lvl and Label objects.
		if(!CGameProxy.Instance.IsExPvp)		
		{
			// EXPOST PVP가 아닌 경우만 자기 레이팅을 보여줌
			Transform trnfLvl = trnfAcnt1.Find("Lvl");
			UISprite uiLvl = trnfLvl.GetComponent<UISprite>();
			uiLvl.spriteName = "pvpentry_lv_" + CGameProxy.Instance.CurrentPvpArea.PvpAccountVO.PvpLevel;			
			
			Transform trnfScore = trnfAcnt1.Find("Label");
			UILabel lbScore = trnfScore.GetComponent<UILabel>();
			lbScore.text = CGameProxy.Instance.CurrentPvpArea.PvpAccountVO.Score.ToString("#,##0");	// 현재 점수 표기방식
			
			trnfLvl.gameObject.SetActive(true);
			trnfScore.gameObject.SetActive(true);
		}

		
		// ENEMY
		Transform trnfAcnt2 = transform.Find("PanelInGame/Acnt2");
		
		trnfAcnt2.Find("Nickname").GetComponent<UILabel>().text = m_sEnmyNicknm;		

		if(m_sEnmyProfImg != string.Empty && m_sEnmyProfImg != "null")
		{
			trnfAcnt2.Find("Image").gameObject.SetActive(false);
			trnfAcnt2.Find("Texture").gameObject.SetActive(true);	
			StartCoroutine(LoadImage(trnfAcnt2.Find("Texture").GetComponent<UITexture>(), m_sEnmyProfImg));	
	    }else{
			trnfAcnt2.Find("Image").gameObject.SetActive(true);	
			trnfAcnt2.Find("Texture").gameObject.SetActive(false);	
	    }

		if(!CGameProxy.Instance.IsExPvp)
		{			
			// EXPOST PVP가 아닐 경우만 상대 레이팅을 보여줌
			Transform trnfLvl = trnfAcnt2.Find("Lvl");
			UISprite uiLvl = trnfLvl.GetComponent<UISprite>();
			uiLvl.spriteName = "pvpentry_lv_" + CGameProxy.Instance.CurrentPvpArea.PvpEnemyAccountVO.PvpLevel;
	
			Transform trnfScore = trnfAcnt2.Find("Label");
			UILabel lbScore = trnfScore.GetComponent<UILabel>();
			lbScore.text = CGameProxy.Instance.CurrentPvpArea.PvpEnemyAccountVO.Score.ToString("#,##0");	// 현재 점수 표기방식
			
			trnfLvl.gameObject.SetActive(true);
			trnfScore.gameObject.SetActive(true);
		}
		
		// INGAME
		
		CPVPStage stgPVP = GameObject.Find("Stage").GetComponent<CPVPStage>();
		
		Transform trnfInGame = transform.Find("PanelInGame");
		
		// PLAYER SIDE
		
		// PLAYER - CHARC
		UISlider ppbHP = trnfInGame.Find("Progress Bar 1").GetComponent<UISlider>();	
		// The HP bar is reset to full for the new pair.
		ppbHP.value = 1;
	
		Transform trnfActiv = trnfInGame.Find("ActiveItem1");
		// All four button states use one sprite: "act" plus the item code with at least two
		// digits, so 7 gives "act07" and 12 gives "act12".
		ChangeActiveItemSprites(trnfActiv.GetComponent<UIButton>(), "act" + stgPVP.HeroList[stgPVP.CurrentIndex].ActiveItemCode.ToString("0#"), 
		                     "act" + stgPVP.HeroList[stgPVP.CurrentIndex].ActiveItemCode.ToString("0#"), 
							 "act" + stgPVP.HeroList[stgPVP.CurrentIndex].ActiveItemCode.ToString("0#"), 
							 "act" + stgPVP.HeroList[stgPVP.CurrentIndex].ActiveItemCode.ToString("0#"), 
							 "act" + stgPVP.HeroList[stgPVP.CurrentIndex].ActiveItemCode.ToString("0#"));
		
		UIButton btnActiv = trnfActiv.GetComponent<UIButton>();
		UISprite uiActive = trnfActiv.Find("BackgroundOff").GetComponent<UISprite>();
		UILabel lbActive = trnfActiv.Find("Label").GetComponent<UILabel>();
		// Re-enables the active item and clears its label and cooldown cover, so nothing carries
		// over from the previous pair.
		btnActiv.isEnabled = true;
		lbActive.text = string.Empty;
		uiActive.fillAmount = 0;
		
		// There are three passive skill slots, PS1 to PS3. Slots beyond the hero's SkillList count
		// are hidden, and a shown slot's Cover fill is reset to 0. Skill atlases are named
		// "UISkill" plus the first three characters of the image name.
		for(int i=0; i<3; i++)
		{
			Transform trnfSkill = trnfInGame.Find("PS" + (i+1));

			if(i < stgPVP.HeroList[stgPVP.CurrentIndex].SkillList.Count)
			{
				UISprite uiSkill = trnfSkill.Find("Sprite").GetComponent<UISprite>();
				uiSkill.atlas = m_bundleUIChar.Load("UISkill" + stgPVP.HeroList[stgPVP.CurrentIndex].SkillList[i].skillImage.Substring(0,3), typeof(UIAtlas)) as UIAtlas;

				uiSkill.spriteName = stgPVP.HeroList[stgPVP.CurrentIndex].SkillList[i].skillImage;
	
				UISprite uiCover = trnfSkill.Find("Cover").GetComponent<UISprite>();
				uiCover.fillAmount = 0;
				
				trnfSkill.gameObject.SetActive(true);
			}else{
				trnfSkill.gameObject.SetActive(false);
			}
		}
		
		// Roster column P1 to Pn. A ResultList value of 0 hides the marker, 1 shows win, and any
		// other value shows lose.
		for(int i=0; i<stgPVP.HeroList.Length; i++)
		{
			Transform trnfRslt = trnfInGame.Find("P" + (i+1));
			UISprite uiCharc = trnfRslt.Find("Charc").GetComponent<UISprite>();
			uiCharc.atlas = m_bundleUIChar.Load("UICharacter" + stgPVP.HeroList[i].ImageName.Substring(0,3), typeof(UIAtlas)) as UIAtlas;
			uiCharc.spriteName = stgPVP.HeroList[i].ImageName;
		
			int nRslt = stgPVP.ResultList[i];
			if(nRslt == 0)
			{
				trnfRslt.Find("GmRslt").gameObject.SetActive(false);	
			}else{
				trnfRslt.Find("GmRslt").gameObject.SetActive(true);
				if(nRslt == 1)
				{
					trnfRslt.Find("GmRslt").GetComponent<UISprite>().spriteName = "pvpingame_win";
				}else{
					trnfRslt.Find("GmRslt").GetComponent<UISprite>().spriteName = "pvpingame_lose";
				}	
			}			
		}

		// ENEMY SIDE
		
		// ENEMY - CHARC
		Transform trnfRgtCharc =trnfInGame.Find("Progress Bar 2");
		trnfRgtCharc.GetComponent<UISlider>().value = 1;
		
		Transform trnfRgtActiv = trnfInGame.Find("ActiveItem2");
		ChangeActiveItemSprites(trnfRgtActiv.GetComponent<UIButton>(), "act" + stgPVP.EnemyList[stgPVP.CurrentIndex].ActiveItemCode.ToString("0#"), 
		                     "act" + stgPVP.EnemyList[stgPVP.CurrentIndex].ActiveItemCode.ToString("0#"), 
							 "act" + stgPVP.EnemyList[stgPVP.CurrentIndex].ActiveItemCode.ToString("0#"), 
							 "act" + stgPVP.EnemyList[stgPVP.CurrentIndex].ActiveItemCode.ToString("0#"), 
							 "act" + stgPVP.EnemyList[stgPVP.CurrentIndex].ActiveItemCode.ToString("0#"));
		
		UIButton btnRgtActiv = trnfRgtActiv.GetComponent<UIButton>();
		UISprite uiRgtActive = trnfRgtActiv.Find("BackgroundOff").GetComponent<UISprite>();
		UILabel lbRgtActive = trnfRgtActiv.Find("Label").GetComponent<UILabel>();
		btnRgtActiv.isEnabled = true;
		lbRgtActive.text = string.Empty;
		uiRgtActive.fillAmount = 0;
		
		for(int i=0; i<3; i++)
		{
			Transform trnfRightSkill = trnfInGame.Find("ES" + (i+1));

			if(i < stgPVP.EnemyList[stgPVP.CurrentIndex].SkillList.Count)
			{
				UISprite uiSkill = trnfRightSkill.Find("Sprite").GetComponent<UISprite>();
				uiSkill.atlas = m_bundleUIChar.Load("UISkill" + stgPVP.EnemyList[stgPVP.CurrentIndex].SkillList[i].skillImage.Substring(0,3), typeof(UIAtlas)) as UIAtlas;
				uiSkill.spriteName = stgPVP.EnemyList[stgPVP.CurrentIndex].SkillList[i].skillImage;
	
				UISprite uiCover = trnfRightSkill.Find("Cover").GetComponent<UISprite>();
				uiCover.fillAmount = 0;
				
				trnfRightSkill.gameObject.SetActive(true);
			}else{
				trnfRightSkill.gameObject.SetActive(false);
			}
		}
		
		for(int i=0; i<stgPVP.EnemyList.Length; i++)
		{
			Transform trnfRslt = trnfInGame.Find("E" + (i+1));
			UISprite uiCharc = trnfRslt.Find("Charc").GetComponent<UISprite>();
			uiCharc.atlas = m_bundleUIChar.Load("UICharacter" + stgPVP.EnemyList[i].ImageName.Substring(0,3), typeof(UIAtlas)) as UIAtlas;
			uiCharc.spriteName = stgPVP.EnemyList[i].ImageName;
			
			// The same ResultList entry is read from the enemy side, so 1 shows lose here and any
			// other non-zero value shows win.
			int nRslt = stgPVP.ResultList[i];
			if(nRslt == 0)
			{
				trnfRslt.Find("GmRslt").gameObject.SetActive(false);	
			}else{
				trnfRslt.Find("GmRslt").gameObject.SetActive(true);
				
				if(nRslt == 1)
				{
					trnfRslt.Find("GmRslt").GetComponent<UISprite>().spriteName = "pvpingame_lose";	
				}else{
					trnfRslt.Find("GmRslt").GetComponent<UISprite>().spriteName = "pvpingame_win";		
				}	
			}	
		}
		
		transform.Find("PanelInGame").gameObject.SetActive(true);
	}
	
	/// <summary>
	/// Sets the button's four state sprites and its Background child to the given names. If the
	/// button's parent has a BackgroundOff child, its fill is reset as well; if not, that step is
	/// skipped.
	/// </summary>
	private void ChangeActiveItemSprites(UIButton uiImgBtn, string sNormal, string sHover, string sPressed, string sDisabled, string sBack)
	{
		uiImgBtn.normalSprite = sNormal;
		uiImgBtn.hoverSprite = sHover;
		uiImgBtn.pressedSprite = sPressed;
		uiImgBtn.disabledSprite = sDisabled;
		
		UISprite uiSprite = uiImgBtn.transform.Find("Background").GetComponent<UISprite>();
		uiSprite.spriteName = sNormal;
		
		Transform trnfCvr = uiImgBtn.transform.parent.Find("BackgroundOff");
		
		if(trnfCvr != null)
		{
			UISprite uiCvr =  trnfCvr.GetComponent<UISprite>();
			uiCvr.fillAmount = 0;
		}
	}
	
	/// <summary>
	/// Passes the click to the CPVPPlayer on the object tagged "Player". It does nothing when no
	/// such object exists.
	/// </summary>
	public void UseActiveItem()
	{
		GameObject goPlayer = GameObject.FindWithTag("Player");
		
		if(goPlayer != null)
		{
			CPVPPlayer script = goPlayer.GetComponent<CPVPPlayer>();
			script.UseActiveItem();			
		}
		
	}
	
	/// <summary>
	/// nIdx is zero-based: 0 selects PS1/Cover when bPlayer is true and ES1/Cover when it is false.
	/// fVal sets the UISprite fillAmount, which ranges from 0 to 1.
	/// </summary>
	public void SetPlayerSkillState(int nIdx, float fVal, bool bPlayer)
	{
		Transform trnfCvr;

		if(bPlayer)
		{
			trnfCvr = transform.Find("PanelInGame/PS" + (nIdx+1) + "/Cover");
		}else{
			trnfCvr = transform.Find("PanelInGame/ES" + (nIdx+1) + "/Cover");
		}
		
		trnfCvr.GetComponent<UISprite>().fillAmount = fVal;
	}
	
	/// <summary>
	/// Does nothing when the SOUND setting is "N". Otherwise it plays the matching clip once on the
	/// main camera's AudioSource; values that match no case are ignored.
	/// </summary>
	public void PlayEffectSound(int nSnd)
	{		
		if(CGameProxy.Instance.SOUND == "N") return;

		switch(nSnd)
		{
			case (int)Sounds.SLASH:
				Camera.main.audio.PlayOneShot(m_auSlash);
				break;
			case (int)Sounds.ROUND:
				Camera.main.audio.PlayOneShot(m_auRound);
				break;
			case (int)Sounds.CHARACTER:
				Camera.main.audio.PlayOneShot(m_auCharc);
				break;
			case (int)Sounds.WIN:
				Camera.main.audio.PlayOneShot(m_auWin);
				break;
			case (int)Sounds.RESULT_WIN:
				Camera.main.audio.PlayOneShot(m_auRsltWin);
				break;
			case (int)Sounds.RESULT_LOSE:
				Camera.main.audio.PlayOneShot(m_auRsltLose);
				break;
			case (int)Sounds.ORDER:
				Camera.main.audio.PlayOneShot(m_auOdr);
				break;
		}		
	}

	/// <summary>
	/// Draws a hero card with every layer's depth offset from the parent sprite's depth. With a
	/// parent depth of 10, the portrait gets 11, the level label 12, the frame 29 and the stars 30
	/// to 36. The frame sprite is chosen by AttributeType.
	/// </summary>
	public void DisplayHero(Transform trnfCharc, CHeroVO heroVO)
	{	
		int nDepth = trnfCharc.parent.GetComponent<UISprite>().depth;

		UISprite uiChrc = trnfCharc.GetComponent<UISprite>();
		uiChrc.atlas = m_bundleUIChar.Load("UICharacter" + heroVO.ImageName.Substring(0,3), typeof(UIAtlas)) as UIAtlas;
		trnfCharc.parent.Find("Frame").GetComponent<UISprite>().spriteName = "team_slot_fram_" + heroVO.AttributeType; 

		uiChrc.spriteName = heroVO.ImageName;
		uiChrc.depth = nDepth + 1;
		
		// NEW
		trnfCharc.Find("New").gameObject.SetActive(heroVO.IsNew);
		
		// LEVEL
		trnfCharc.Find("Lv").gameObject.SetActive(true);
		UILabel lbLvl = trnfCharc.Find("Lv").GetComponent<UILabel>();
		
		lbLvl.text = "Lv" + heroVO.Level;
		lbLvl.depth = nDepth + 2;

		// Seven star slots, S1 to S7. Slots up to MaxEnchant are shown and slots up to Enchant are
		// filled. With MaxEnchant 5 and Enchant 3, S1–S3 are filled, S4–S5 show the background
		// star, and S6–S7 are hidden.
		for(int i=0; i<7; i++)
		{
			Transform trnfStar = trnfCharc.Find("S" + (i+1));
			
			if(i < heroVO.MaxEnchant)
			{
				trnfStar.gameObject.SetActive(true);
				UISprite uiStar = trnfStar.GetComponent<UISprite>();
				uiStar.depth = nDepth + (20 + i);
				
				if(i < heroVO.Enchant)
				{
					uiStar.spriteName = "ico_star";	
				}else{
					uiStar.spriteName = "ico_star_bg";
				}
			}else{
				trnfStar.gameObject.SetActive(false);
			}
		}
		
		trnfCharc.parent.Find("Frame").GetComponent<UISprite>().depth = nDepth + 19;
	}

	public void DisplayNoEnemy()
	{
		Alert("マッチング可能な相手がいません。\n暫くしてから挑戦してください。");
	}

	public void DisplayIdle()
	{
		Alert("現在メンテナンスのため\nアリーナに挑戦できません。");
	}

	/// <summary>
	/// Shows PanelAlert with the given text and leaves the button layout as it is. CloseAlert hides
	/// it again.
	/// </summary>
	public void Alert(string sMsg)
	{
		Transform trnfPanelAlert = transform.Find("PanelAlert");

		trnfPanelAlert.gameObject.SetActive(true);

		UILabel lbMsg = trnfPanelAlert.Find("Bg/Sprite/Label").GetComponent<UILabel>();
		lbMsg.text = sMsg;
	}
	
	public void CloseAlert()
	{
		Transform trnfPanelAlert = transform.Find("PanelAlert");
		trnfPanelAlert.gameObject.SetActive(false);
	}
	
	/// <summary>
	/// Switches the alert panel to a two-button layout: No goes to the area map and Yes goes to
	/// GoPvpUseDia. Each call adds another onClick handler through EventDelegate.Add.
	/// </summary>
	public void Confirm(string sMsg)
	{
		Transform trnfPanelAlert = transform.Find("PanelAlert/Bg/Sprite");
		
		UILabel lbMsg = trnfPanelAlert.Find("Label").GetComponent<UILabel>();
		lbMsg.text = sMsg;
		
		trnfPanelAlert.Find("Button230").gameObject.SetActive(false);
		
		trnfPanelAlert.Find("ButtonNo").gameObject.SetActive(true);

		UIButton btnTmp = trnfPanelAlert.Find("ButtonNo").GetComponent<UIButton>();	
		EventDelegate.Add(btnTmp.onClick, GoAreaMap);
		
		trnfPanelAlert.Find("ButtonYes").gameObject.SetActive(true);
		
		btnTmp = trnfPanelAlert.Find("ButtonYes").GetComponent<UIButton>();	
		EventDelegate.Add(btnTmp.onClick, GoPvpUseDia);
		
		
		transform.Find("PanelAlert").gameObject.SetActive(true);				
	}
	
	/// <summary>
	/// Hides the alert and restores its single-button layout, so that a later Alert shows the
	/// normal button, then lets the stage carry on.
	/// </summary>
	public void GoPvpUseDia()
	{
		// Close Alert Panel
		transform.Find("PanelAlert").gameObject.SetActive(false);
		Transform trnfPanelAlert = transform.Find("PanelAlert/Bg/Sprite");
		trnfPanelAlert.Find("Button230").gameObject.SetActive(true);
		trnfPanelAlert.Find("ButtonNo").gameObject.SetActive(false);
		trnfPanelAlert.Find("ButtonYes").gameObject.SetActive(false);
		
		CPVPStage stg = GameObject.Find("Stage").GetComponent<CPVPStage>();
		stg.GoPvpUseDia();
	}

	public void UpdateOrder()
	{
		// The slot index comes from the last character of the clicked object's name, minus one; a
		// name ending in "2" gives index 1. This only works for one-digit suffixes.
		int nIdx = int.Parse(UIEventTrigger.current.name.Substring(UIEventTrigger.current.name.Length-1))-1;
		
		Transform trnfPvpEnter = transform.Find("PanelPvpEnter");
		Transform trnfBg = trnfPvpEnter.Find("Bg/Sprite");
		Transform trnfMyTeam = trnfBg.Find("MyTeam");
		
		PlayEffectSound((int)Sounds.ORDER);
		
		// On an even click count the clicked slot becomes first. Every other slot is reset to 0
		// and gets its arrow back, which starts the pick over.
		if((m_nClkCnt % 2) == 0)
		{
			for(int i=0; i<3; i++)
			{
				Transform trnfPrnt = trnfMyTeam.Find("Hero" + (i+1));
				Transform trnfNum = trnfPrnt.Find("Num");
				if(nIdx == i)
				{
					trnfNum.gameObject.SetActive(true);
					UISprite uiFst = trnfNum.GetComponent<UISprite>();
					uiFst.spriteName = "pvpinfor_number_1";
					m_nArrOrdr[i] = 1;
					trnfPrnt.Find("Arrow").gameObject.SetActive(false);
				}else{
					trnfNum.gameObject.SetActive(false);
					m_nArrOrdr[i] = 0;	
					trnfPrnt.Find("Arrow").gameObject.SetActive(true);
				}
			}
		}else{
			// Clicking the slot that is already first returns before m_nClkCnt is incremented, so
			// the next click still picks the second hero.
			if(m_nArrOrdr[nIdx] == 1) return;
			
			Transform trnfPrnt = trnfMyTeam.Find("Hero" + (nIdx+1));
			Transform trnfNum = trnfPrnt.Find("Num");
			
			trnfNum.gameObject.SetActive(true);
			UISprite uiSnd = trnfNum.GetComponent<UISprite>();
			uiSnd.spriteName = "pvpinfor_number_2";
			trnfPrnt.Find("Arrow").gameObject.SetActive(false);
			m_nArrOrdr[nIdx] = 2;
			
			// Once the second pick is made, the only slot still at 0 becomes third. Clicking Hero3
			// and then Hero1 gives {0,0,1}, then {2,3,1}. A third click starts over.
			for(int i=0; i<3; i++)
			{
				if(m_nArrOrdr[i] == 0)
				{
					trnfPrnt = trnfMyTeam.Find("Hero" + (i+1));
					trnfNum = trnfPrnt.Find("Num");
			
					trnfNum.gameObject.SetActive(true);
					UISprite uiTrd = trnfNum.GetComponent<UISprite>();
					uiTrd.spriteName = "pvpinfor_number_3";
					trnfPrnt.Find("Arrow").gameObject.SetActive(false);
					m_nArrOrdr[i] = 3;
				}
			}
		}
		
		m_nClkCnt++;
	}
}
