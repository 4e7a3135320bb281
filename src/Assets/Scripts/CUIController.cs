/*
 * Runs the dungeon scene's HUD and popups. Start caches child panels, sound clips and asset
 * bundles. Pause, replay, next, previous and continue handlers then stop or restore
 * Time.timeScale, check wings and diamonds, show yes/no prompts on the shared PanelAlert and hand
 * the chosen move to CGameProxy. After a run, the reward popup's close handlers call
 * DisplayPlayResult. It fills the success or failure panel from the result array and starts
 * AnimateExperience, which ends in DisplayGameResult chaining rank, level-up, reward, alarm and
 * guide popups. Fields such as m_nGoPlay, m_sRsltArr and m_nSeqIdx are written by one handler and
 * read by a later one, so that order matters.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using LitJson;
using MobbloGameLib;

/// <summary>
/// ゲームUI
/// </summary>
public class CUIController : MonoBehaviour
{
	private int m_nSeq = 1;
	
	// パネル
	private Transform m_panelBg;
	
	// パネル
	private Transform m_trnfPnl;
	
	// ポーず
	private Transform m_trnfPause;
	
	// Success
	private Transform m_trnfSuceess;
	
	// Failure
	private Transform m_trnfFailure;
	
	// Alert
	private Transform m_trnfAlert;
	
	// ボス
	private Transform m_trnfBoss;
	
	// ハリー
	private Transform m_trnfHrry;
	
	// Alrt
	private Transform m_trnfAlrt;
	
	// 튜토리얼 패널
	private Transform m_trnfTuto;
	
	// 報酬スプライト
	private Transform m_trnfRwdSprt;
	
	// プレイヤー
	private CPlayer m_player;
	
	// インストールプレファブ
	private Transform m_trnfInstPrf;
	
	// Event Result
	private Transform m_trnfEvtRslt;
	
	// ドロップアイテム
	private List<Transform> m_itemList = new List<Transform>();
	
	// 成功かどうか
	private bool m_bSuccess;
	
	// アセットバンドル（効果音）
	private AssetBundle m_bundleSnds;
	
	// グラフ上昇
	private AudioClip m_auGraph;
	
	// アイテム
	private AudioClip m_auItem;
	
	// レベル上昇
	private AudioClip m_auLvlUp;
	
	// ランク表示
	private AudioClip m_auRank;
	
	// 報酬獲得
	private AudioClip m_auSelRewds;
	
	// 報酬はずれ
	private AudioClip m_auSelRewdsFail;
	
	// プレイヤーレベルアップ
	private AudioClip m_auAcntLvlUp;
	
	// 装備生成
	private AudioClip m_auEqmt;

	// アセットバンドル（キャラクター）
	private AssetBundle m_bundleUIChar;
	
	// Labelアレイ
	private UILabel[] m_arrUiLbl;
	
	/// <summary>
	/// Per-hero experience gained this run, parsed from the "a:b:c" field sArr[6] in
	/// DisplayPlayResult and read by AnimateExperience; index i matches TeamList[i] and the
	/// Result(i+1) slot.
	/// </summary>
	private int[] m_nArrExpr = new int[3];
	/// <summary>
	/// Copy of result field sArr[7]. When it is "Y", DisplayGameResult shows the Ruler sprite and
	/// CloseLevelUpPanel opens the ROD reward panel.
	/// </summary>
	private string m_sROD = string.Empty;
	
	/// <summary>
	/// Step counter for the tutorial panel. DisplayTutorialStep increments it before its switch, so
	/// starting from 0 the first call shows step 1. DisplayTutorialDeath parks it at 100 and
	/// OpenMission resets it to 0.
	/// </summary>
	private int m_nTotuStep;
	
	/// <summary>
	/// Degrees added to a card's Y rotation each 0.02 s tick in the flip coroutines. Starting from
	/// 0, the third tick reaches 90 (front face swapped in) and the sixth reaches 180 (flip done).
	/// </summary>
	private float m_fSpeed = 30f;
	
	/// <summary>
	/// Whether the critical-ready effect was active when the pause menu opened; OpenPauseMenu hides
	/// the effect and Continue restores it from this flag.
	/// </summary>
	private bool m_bCrt;
	/// <summary>
	/// Same as m_bCrt for the skill light effect, so a resumed game shows the effects exactly as
	/// they were before the pause.
	/// </summary>
	private bool m_bSk;
	
	/// <summary>
	/// Set before the wing check so that a move passing through a confirm prompt still reaches the
	/// right branch of PlayDungeon's switch.
	/// </summary>
	private int m_nGoPlay; // 0:一回へ戻る 1:次のへ行く 2:前に行く
	
	/// <summary>
	/// Blocks a second ContinuePlay request while one is pending; ContinuePlay clears it and
	/// ContinuePlayFinishHandler sets it back to true.
	/// </summary>
	private bool m_bConBtn = true;
	
	/// <summary>
	/// Also selects which CGameProxy step counter ProcessTutorial advances.
	/// </summary>
	private int m_nDv; // 1: 強化引導 2:合成引導, 3:装備生成引導
	
	/// <summary>
	/// Result field sArr[17]. The code treats it as the account experience gained this run: the
	/// starting value is AccExperience minus this, and AnimateExperience adds it back in 40 equal
	/// steps.
	/// </summary>
	private int m_nPreAccExpr;
	
	/// <summary>
	/// Whole result array kept from DisplayPlayResult so DisplayGameResult and CloseAlert can read
	/// fields 0, 1, 10 and 16 later.
	/// </summary>
	private string[] m_sRsltArr;
	
	/// <summary>
	/// Page counter for the PanelAcq level-up sequence. StartLevelUpDisplay resets it to 0, and
	/// each OpenAcntLevelUp call increments it: pages 1 to 3 fill the panel, and the fourth call
	/// closes it.
	/// </summary>
	private int m_nSeqIdx;
	
	/// <summary>
	/// Index of the card currently flipping in RotationDropItem; it moves on only once a card's
	/// rotation reaches 180 degrees.
	/// </summary>
	private int m_nDrpIdx;
	
	/// <summary>
	/// Result array saved by OpenRewardPopup, so that CloseRewardsItemPopup or ReceiveAnotherItem
	/// can later call DisplayPlayResult with the same arguments.
	/// </summary>
	private string[] m_sArr;
	
	/// <summary>
	/// Area number saved with m_sArr for the same delayed DisplayPlayResult call.
	/// </summary>
	private int m_nAreaNum;
	
	/// <summary>
	/// True when the hero count had reached MaxSlot as the reward popup opened; DisplayPlayResult
	/// uses it to show the hero-slot-full message for hero rewards.
	/// </summary>
	private bool m_bFull;
	
	/// <summary>
	/// Alarm count from the result; any value above 0 opens PanelAlarm at the end of whichever
	/// result popup chain runs.
	/// </summary>
	private int m_nAlarm;
	
	/// <summary>
	/// Chooses the reward child, Item1 or Item2, on which RotationRewardsItem shows the result
	/// effect. SelectSet sets 2 and SelectRandom sets 1.
	/// </summary>
	private int m_nSelRewd = 1;
	
	// Start is called on the frame when a script is enabled just before
	// any of the Update methods are called the first time.
	void Start ()
	{
		//パネル
		m_trnfPnl = transform.Find("Panel");
		
		//パネル
		m_panelBg = transform.Find("PanelBg");
		
		// 튜토리얼 패널
		m_trnfTuto = transform.Find("PanelTutorial");
		
		//Pause
		m_trnfPause = transform.Find("GameTextPanel/Pause");
		
		//Success
		m_trnfSuceess = transform.Find("GameTextPanel/PanelSuccess");
		
		//Failure
		m_trnfFailure = transform.Find("GameTextPanel/PanelFailure");
		
		//Alert
		m_trnfAlert = transform.Find("GameTextPanel/PanelAlert");
		
		//ボス
		m_trnfBoss = transform.Find("Panel/Boss");
		
		//ハリー
		m_trnfHrry = transform.Find("GameTextPanel/Hurryup");
		
		// Event Result
		m_trnfEvtRslt = transform.Find("GameTextPanel/PanelEvent");
		
		//Alrt
		m_trnfAlrt = transform.Find("PanelAlert");
		
		// 購入報酬キャラクターイメージ
		m_trnfRwdSprt = transform.Find("GameTextPanel/PanelRewards/Sprite");
		
		// プレイヤー
		m_player = GameObject.Find("Player").GetComponent<CPlayer>();

		//アセットバンドル（効果音）
		m_bundleSnds = CGameProxy.Instance.GetAssetBundle("Sounds001.unity3d");
		
		// グラフ上昇
		m_auGraph = (AudioClip)m_bundleSnds.Load("001_dg_graph_002", typeof(AudioClip));
		
		// アイテム
		m_auItem = (AudioClip)m_bundleSnds.Load("001_dg_itemopen_001", typeof(AudioClip));
		
		// レベル上昇
		m_auLvlUp = (AudioClip)m_bundleSnds.Load("001_dg_levelup_001", typeof(AudioClip));
		
		// ランク表示
		m_auRank = (AudioClip)m_bundleSnds.Load("001_dg_stamp_001", typeof(AudioClip));
		
		// 報酬獲得
		m_auSelRewds = (AudioClip)m_bundleSnds.Load("001_dg_rewardselect_001", typeof(AudioClip));
		
		// プレイヤーレベルアップ
		m_auAcntLvlUp = (AudioClip)m_bundleSnds.Load("001_dg_playerlevelup_001", typeof(AudioClip));
		
		//.装備生成
		m_auEqmt = (AudioClip)m_bundleSnds.Load("001_main_itemproduction_001", typeof(AudioClip));
		
		// .報酬獲得
		m_auSelRewdsFail = (AudioClip)m_bundleSnds.Load("001_dg_rewardbomb_001", typeof(AudioClip));

		//インストールプレファブ
		AssetBundle bundleEffEft = CGameProxy.Instance.GetAssetBundle("Effects001.unity3d");
		// The effect prefab is read from the Effects001 bundle as a Transform; the bundle variable
		// itself is not kept.
		m_trnfInstPrf = (Transform)bundleEffEft.Load("ItemInstall_fx", typeof(Transform));
	
		// With the tutorial flag "N", the pause menu's Exit button and most HUD controls are
		// hidden. Each child path must exist, because Find yields null and the following
		// .gameObject access would throw.
		if(CGameProxy.Instance.Tutorial == "N")
		{
			//포즈 창
			((m_trnfPause.Find("Exit")).gameObject).SetActive(false);
			
			// タイマ
	        ((m_trnfPnl.Find("Timer")).gameObject).SetActive(false);
			
			// ウィング
	        ((m_trnfPnl.Find("Wing")).gameObject).SetActive(false);
			
			// エリア
	        ((m_trnfPnl.Find("Area")).gameObject).SetActive(false);
			
			// ゴールド
	        ((m_trnfPnl.Find("Gold")).gameObject).SetActive(false);
			
			// ポーズボタン
	        ((m_trnfPnl.Find("Pause")).gameObject).SetActive(false);
			
			// ゴールド
	        ((m_trnfPnl.Find("DropGold")).gameObject).SetActive(false);
			
			// クリスタル
	        ((m_trnfPnl.Find("DropJewel")).gameObject).SetActive(false);
			
			// ポーション１
	        ((m_trnfPnl.Find("PI1")).gameObject).SetActive(false);
			
			// ポーション２
	        ((m_trnfPnl.Find("PI2")).gameObject).SetActive(false);
			
			// ポーション３
	        ((m_trnfPnl.Find("PI3")).gameObject).SetActive(false);
			
			// ポーション４
	        ((m_trnfPnl.Find("PI4")).gameObject).SetActive(false);
			
			// ポーション５
	        ((m_trnfPnl.Find("PI5")).gameObject).SetActive(false);
			
			// USE３５
	        ((m_trnfPnl.Find("USE35")).gameObject).SetActive(false);
			
			// ボード３
	        ((m_trnfPnl.Find("Bd3")).gameObject).SetActive(false);
			
			// ボード４
	        ((m_trnfPnl.Find("Bd4")).gameObject).SetActive(false);
			
			// 召喚ボタン
	        ((m_trnfPnl.Find("SummonButton")).gameObject).SetActive(false);
			
			// アクティブアイテム
	        ((m_trnfPnl.Find("ActiveItem")).gameObject).SetActive(false);
		}

		//アセットバンドル（UIキャラクター画像）
		m_bundleUIChar = CGameProxy.Instance.GetAssetBundle("UICharacters.unity3d");
	}
	
	//Update is called once per frame
	void Update ()
	{
	}
	
	/// <summary>
	/// DisplayTutorialDeath
	/// </summary>
	public void DisplayTutorialDeath()
	{
		// 背景
		(m_panelBg.gameObject).SetActive(true);

		((m_trnfTuto.Find("Sprite/Label")).GetComponent<UILabel>()).text = "しっかり！もう一度試してみよう！";
		
		// tutorial
		(m_trnfTuto.gameObject).SetActive(true);
		
		// Freezing time-scaled time also holds back WaitForSeconds coroutines until another
		// handler sets the scale back.
		Time.timeScale = 0f;
		
		// Parks the step counter so that the next DisplayTutorialStep reaches 101, which no case
		// handles, and GoNextStep only hides the panel.
		m_nTotuStep = 100;
	}
	
	////////////////////////////////////////////////튜토리얼 진행
	public void UpdTutorial()
	{
		// Subscribes before sending the request, so the finish event raised for this request
		// reaches TutorialFinishHandler.
		CGameProxy.Instance.TutorialFinish += new CGameProxy.TutorialFinishDelegate(TutorialFinishHandler);
		// The proxy raises TutorialFinish when done, which advances the tutorial one step.
		CGameProxy.Instance.UpdTutorial();
	}
	
	private void TutorialFinishHandler()
	{
		// Unsubscribes so each UpdTutorial call yields one step. A fresh delegate instance still
		// removes the earlier one, because delegate equality compares target and method.
		CGameProxy.Instance.TutorialFinish -= new CGameProxy.TutorialFinishDelegate(TutorialFinishHandler);
		DisplayTutorialStep();
	}
	
	/// <summary>
	/// DisplayTutorialStep
	/// </summary>
	public void DisplayTutorialStep()
	{
		// Pre-increment: a counter of 2 becomes 3 and runs the branch that starts automatic play.
		m_nTotuStep += 1;
		switch(m_nTotuStep)
		{
		case 1:
			DisplayMessage("[6A3409]これからが本番だよ！今回は[E50000]AUTOモード[-]で進んでみよう。");
			break;
		case 2:
			// 튜토리얼 패널
			DisplayMessage("[6A3409]AUTOは[E50000]移動[-]と[E50000]通常攻撃[-]を自動的にしてくれるよ。でも[E50000]ヒーロースキル[-]は[E50000]オートにならない[-]から気をつけてね。");
			break;
		case 3:
			// Step 3 opens no message panel, only the sliding top banner, and starts tutorial play
			// on the player.
			DisplayTopMessage("全てのモンスターを倒してみよう。",true);
			CPlayer player = GameObject.Find("Player").GetComponent<CPlayer>();
			player.StartTutorialPlay();
			break;
		case 4:
			// 튜토리얼 패널
			DisplayTopMessage(string.Empty,false);
			DisplayMessage("[6A3409]おつかれさま。これが基本的な戦い方だよ。");
			break;
		case 5:
			//ロビーに移動
			DisplayMessage("[6A3409]チュートリアルはこれでおしまい。次にロビーの説明をするからロビーに移動するね。");
			break;
		}
	}
	
	//Message
	public void DisplayMessage(string sStr)
	{
		(m_trnfTuto.Find("Text/Label")).GetComponent<UILabel>().text = sStr;
		(m_trnfTuto.Find("Text/Button")).gameObject.SetActive(false);
		
		// tutorial
		m_trnfTuto.gameObject.SetActive(true);
		// Started by name, so a StopCoroutine with the same string could cancel it. Until it
		// fires, the message button stays hidden.
		StartCoroutine("StartShowButton");
	}
	
	private IEnumerator StartShowButton()
	{
		// Scaled time: while Time.timeScale is 0 this wait does not finish and the button stays
		// hidden.
		yield return new WaitForSeconds(2.0f);
		(m_trnfTuto.Find("Text/Button")).gameObject.SetActive(true);
	}

	/// <summary>
	/// GoNextStep
	/// </summary>
	public void GoNextStep()
	{
		// 튜토리얼 패널
		m_trnfTuto.gameObject.SetActive(false);
		
		// Only step 5 leaves the scene; every other step hides the panel and shows the next
		// message.
		if(m_nTotuStep == 5)
		{
			//チュートリアル状態を終了
			CGameProxy.Instance.ClearTutorial();
			//ロビー
			CGameProxy.Instance.Tuto = 1;
        	// Tutorial state is cleared and Tuto set to 1 before the async load of the "main"
        	// scene starts.
        	CGameProxy.Instance.ExeLoadLevelAsync("main");
		}
		else
		{
			DisplayTutorialStep();
		}
	}
	
	//TOP Message
	public void DisplayTopMessage(string sStr,bool bForward)
	{
		(m_trnfPnl.Find("TopText/Label")).GetComponent<UILabel>().text = sStr;

		// The top banner slides between x = 5000 and x = 0 at height 600; from and to are
		// reassigned on each call, before playback.
		TweenPosition tr = (m_trnfPnl.Find("TopText")).GetComponent<TweenPosition>();
		tr.from = new Vector3(5000,600,0);
		tr.to = new Vector3(0,600,0);
		
		// Forward slides the banner into view; reverse slides it back out, which is how an empty
		// message hides it.
		if(bForward)
		{
			tr.PlayForward();
		}
		else
		{
			tr.PlayReverse();
		}
				
		// Enabling the tweener makes sure it runs even if a previous play had finished and
		// disabled it.
		tr.enabled = true;
	}

	//スタートゲームボタンハンドラー
	public void StartPlayGameHandler()
	{
		// UITweener.current is the tweener whose finish callback is running, so this handler only
		// works as a tween's on-finish callback; that tween's object is hidden afterwards.
		m_player.StartPlayGameHandler();
		((UITweener.current.gameObject)).SetActive(false);
	}
	
	/// <summary>
	/// ポーズメニューを開く
	/// </summary>
	public void OpenPauseMenu()
	{
		// Pausing is refused while the player is warping.
		if(m_player.IsInWarp)
		{
			return;
		}
		
		// 背景
		(m_panelBg.gameObject).SetActive(true);
		
		// ポーズメニュー
		(m_trnfPause.gameObject).SetActive(true);
		
		// Both effect states are captured before being hidden, so Continue can put back exactly
		// what was showing.
		m_bCrt = (transform.Find("Panel/GageCrt/GameCrt_FX_ready").gameObject).activeSelf;
		m_bSk = (transform.Find("Panel/SkillFrame/One/main_sk_fx_light").gameObject).activeSelf;
		
		// Hidden while paused; the effect objects sit outside the pause panel.
		if(m_bCrt)
		{
			(transform.Find("Panel/GageCrt/GameCrt_FX_ready").gameObject).SetActive(false);
		}
		
		// Same treatment for the skill frame's light effect.
		if(m_bSk)
		{
			(transform.Find("Panel/SkillFrame/One/main_sk_fx_light").gameObject).SetActive(false);
		}

		//BGM音を停止
		(GameObject.Find("GameController").audio).Pause();

		//ゲームストップ
		Time.timeScale = 0;
	}
	
	/// <summary>
	/// Continue
	/// </summary>
	public void Continue()
	{
		// 背景
		(m_panelBg.gameObject).SetActive(false);
		(m_trnfPause.gameObject).SetActive(false);
		(transform.Find("Panel/GageCrt/GameCrt_FX_ready").gameObject).SetActive(m_bCrt);
		(transform.Find("Panel/SkillFrame/One/main_sk_fx_light").gameObject).SetActive(m_bSk);

		//裏BGMの再生
		if(CGameProxy.Instance.BGM == "Y")
		{
			(GameObject.Find("GameController").audio).Play();
		}
		
		// Resumes time-scaled updates and coroutines that OpenPauseMenu froze.
		Time.timeScale = 1;
	}
	
	/// <summary>
	/// Exit
	/// </summary>
	public void Exit()
	{
		// ゲームストップ
		Time.timeScale = 1;
  		
		// エリアマップ
		GameObject.Find("GameController").audio.clip = (AudioClip)m_bundleSnds.Load("001_main_bgm_003", typeof(AudioClip));
		// Time.timeScale was set back to 1 first, because the pause menu left it at 0 and the
		// value is global across scene loads. The area-map music clip is assigned before the load.
		CGameProxy.Instance.ExeLoadLevelAsync("areamap");
	}
	
	/// <summary>
	/// エリアマップへ戻る
	/// </summary>
	public void ConformHandler()
	{
		// Hides and rewinds the Ruler tween on the success panel before leaving.
		ResetTweener();
		(m_trnfBoss.gameObject).SetActive(false);
		
		// Hero state is reset in the proxy before the area map loads.
		CGameProxy.Instance.ResetHeroes();
		
		// エリアマップ
		GameObject.Find("GameController").audio.clip = (AudioClip)m_bundleSnds.Load("001_main_bgm_003", typeof(AudioClip));
		CGameProxy.Instance.ExeLoadLevelAsync("areamap");
	}
	
	/// <summary>
	/// もう一度ハンドラー
	/// </summary>
	public void ReplayHandler()
	{
		// Marks this as a replay, so PlayDungeon calls Replay even when the move goes through a
		// confirm prompt first.
		m_nGoPlay = 0;
		// In area 6, dungeons 5, 10 and 15 are shown as costing 2 wings (the "-2" label below), so
		// they need more than 1 wing. Every other dungeon needs more than 0. Example: 1 wing on
		// dungeon 10 opens a prompt.
		if(CGameProxy.Instance.CurrentAreaCode == 6)
		{
			int nCurDun = CGameProxy.Instance.CurrentDungeonCode;
			if(nCurDun == 5 || nCurDun == 10 || nCurDun == 15)
			{
				if(CGameProxy.Instance.CurrentWing <= 1)
				{
					// IsReceivedWings picks the prompt. If true, yes spends diamonds; if false,
					// yes goes to the post scene via GoPost.
					if(CGameProxy.Instance.accountVO.IsReceivedWings)
					{
						// Yes runs GoDungeon, which rechecks wings against the one-wing rule
						// before playing; no runs CloseGoDungeonConfirm.
						OpenConfirm("ウィングが不足しているため\n挑戦することができません。\n\nダイヤ2個を消費して\n挑戦しますか？",99,GoDungeon,CloseGoDungeonConfirm);
					}
					else
					{
						OpenConfirm("ウィングが不足しているため\nダンジョンに挑戦できません。\n\nポストに移動しますか？",99,GoPost,CloseGoDungeonConfirm2);
					}
					// Any prompt ends the handler here; the move continues only through the
					// prompt's yes handler.
					return;
				}
			}
			else
			{
				if(CGameProxy.Instance.CurrentWing <= 0)
				{
					if(CGameProxy.Instance.accountVO.IsReceivedWings)
					{
						// One-wing dungeons go straight to PlayDungeon on yes.
						OpenConfirm("ウィングが不足しているため\nダンジョンに挑戦できません。\n\nダイヤ1個を消費して挑戦しますか？",99,PlayDungeon,CloseGoDungeonConfirm);
					}
					else
					{
						OpenConfirm("ウィングが不足しているため\nダンジョンに挑戦できません。\n\nポストに移動しますか？",99,GoPost,CloseGoDungeonConfirm2);
					}
					return;
				}
			}
		}
		else
		{
			if(CGameProxy.Instance.CurrentWing <= 0)
			{
				if(CGameProxy.Instance.accountVO.IsReceivedWings)
				{
					OpenConfirm("ウィングが不足しているため\nダンジョンに挑戦できません。\n\nダイヤ1個を消費して挑戦しますか？",99,PlayDungeon,CloseGoDungeonConfirm);
				}
				else
				{
					OpenConfirm("ウィングが不足しているため\nダンジョンに挑戦できません。\n\nポストに移動しますか？",99,GoPost,CloseGoDungeonConfirm2);
				}
				return;
			}
		}
		
		// Rewinds the Ruler before the result panel is hidden by PlayDungeon.
		ResetTweener();
		(transform.Find("PanelIndicator").gameObject).SetActive(true);
		
		Transform trnfTime;
		// Replay exists on both result panels; the wing effect is taken from whichever one is
		// visible.
		if((m_trnfSuceess.gameObject).activeSelf)
		{
			trnfTime = m_trnfSuceess.Find("ButtonReplay/WingEff");
		}
		else
		{
			trnfTime = m_trnfFailure.Find("ButtonReplay/WingEff");
		}
		// Two-wing dungeons swap in the boss wing sprite and a "-2" label on the effect.
		if(CGameProxy.Instance.CurrentAreaCode == 6)
		{
			int nCurDun = CGameProxy.Instance.CurrentDungeonCode;
			if(nCurDun == 5 || nCurDun == 10 || nCurDun == 15)
			{
				(trnfTime.GetComponent<UISprite>()).spriteName = "bossdu_wing";
				(trnfTime.Find("Label").GetComponent<UILabel>()).text="-2";
			}
		}

		// Both tweens are rewound and enabled before the object is activated, so the wing effect
		// plays from its start.
		TweenScale tr = trnfTime.GetComponent<TweenScale>();
		tr.ResetToBeginning();
		tr.enabled = true;
		
		TweenAlpha talpha = trnfTime.GetComponent<TweenAlpha>();
		talpha.ResetToBeginning();
		talpha.enabled = true;

		trnfTime.gameObject.SetActive(true);
		
		// The 0.5 s delay lets the wing effect show before PlayDungeon hides the panels.
		StartCoroutine("StartPlayDungeon");
	}
	
	/// <summary>
	/// Go Next Stage
	/// </summary>
	public void GoNextDungeon()
	{
		// Refuses Next on the last available dungeon with an alert and leaves m_nGoPlay unchanged.
		if(CGameProxy.Instance.IsEndDungeon())
		{
			Alert("現在の最終ダンジョンのため\n次のダンジョンへは行けません。");
			return;
		}
		
		// Marks the move as next dungeon for PlayDungeon's switch.
		m_nGoPlay = 1;
		if(CGameProxy.Instance.CurrentAreaCode == 6)
		{
			int nCurDun = CGameProxy.Instance.CurrentDungeonCode;
			// The check is on the dungeon being entered. From 4, 9 or 14 the next one is 5, 10 or
			// 15, the two-wing dungeons.
			if(nCurDun == 4 || nCurDun == 9 || nCurDun == 14)
			{
				if(CGameProxy.Instance.CurrentWing <= 1)
				{
					if(CGameProxy.Instance.accountVO.IsReceivedWings)
					{
						OpenConfirm("ウィングが不足しているため\n挑戦することができません。\n\nダイヤ2個を消費して\n挑戦しますか？",99,GoDungeon,CloseGoDungeonConfirm);
					}
					else
					{
						OpenConfirm("ウィングが不足しているため\nダンジョンに挑戦できません。\n\nポストに移動しますか？",99,GoPost,CloseGoDungeonConfirm2);
					}
					return;
				}
			}
			else
			{
				if(CGameProxy.Instance.CurrentWing <= 0)
				{
					if(CGameProxy.Instance.accountVO.IsReceivedWings)
					{
						OpenConfirm("ウィングが不足しているため\nダンジョンに挑戦できません。\n\nダイヤ1個を消費して挑戦しますか？",99,PlayDungeon,CloseGoDungeonConfirm);
					}
					else
					{
						OpenConfirm("ウィングが不足しているため\nダンジョンに挑戦できません。\n\nポストに移動しますか？",99,GoPost,CloseGoDungeonConfirm2);
					}
					return;
				}
			}
		}
		else
		{
			if(CGameProxy.Instance.CurrentWing <= 0)
			{
				if(CGameProxy.Instance.accountVO.IsReceivedWings)
				{
					OpenConfirm("ウィングが不足しているため\nダンジョンに挑戦できません。\n\nダイヤ1個を消費して挑戦しますか？",99,PlayDungeon,CloseGoDungeonConfirm);
				}
				else
				{
					OpenConfirm("ウィングが不足しているため\nダンジョンに挑戦できません。\n\nポストに移動しますか？",99,GoPost,CloseGoDungeonConfirm2);
				}
				return;
			}
		}
		
		ResetTweener();
		(transform.Find("PanelIndicator").gameObject).SetActive(true);
		// Next exists only on the success panel, so its wing effect is used directly.
		Transform trnfTime = m_trnfSuceess.Find("ButtonNext/WingEff");
		if(CGameProxy.Instance.CurrentAreaCode == 6)
		{
			int nCurDun = CGameProxy.Instance.CurrentDungeonCode;
			if(nCurDun == 4 || nCurDun == 9 || nCurDun == 14)
			{
				(trnfTime.GetComponent<UISprite>()).spriteName = "bossdu_wing";
				(trnfTime.Find("Label").GetComponent<UILabel>()).text="-2";
			}
		}

		TweenScale tr = trnfTime.GetComponent<TweenScale>();
		tr.ResetToBeginning();
		tr.enabled = true;
		
		TweenAlpha talpha = trnfTime.GetComponent<TweenAlpha>();
		talpha.ResetToBeginning();
		talpha.enabled = true;

		trnfTime.gameObject.SetActive(true);
		
		StartCoroutine("StartPlayDungeon");
	}
	
	/// <summary>
	/// Go Previous Dungeon
	/// </summary>
	public void GoPervDungeon()
	{
		// Area 1, dungeon 1 has no previous dungeon, so the move is refused.
		if(CGameProxy.Instance.CurrentAreaCode == 1 && CGameProxy.Instance.CurrentDungeonCode == 1)
		{
			Alert("現在の最初のダンジョンのため\n前のダンジョンへは行けません。");
			return;
		}
		
		// Marks the move as previous dungeon for PlayDungeon's switch.
		m_nGoPlay = 2;
		
		if(CGameProxy.Instance.CurrentAreaCode == 6)
		{
			int nCurDun = CGameProxy.Instance.CurrentDungeonCode;
			// Going back from 6, 11 or 16 enters 5, 10 or 15, so the two-wing rule applies.
			if(nCurDun == 6 || nCurDun == 11 || nCurDun == 16)
			{
				if(CGameProxy.Instance.CurrentWing <= 1)
				{
					if(CGameProxy.Instance.accountVO.IsReceivedWings)
					{
						OpenConfirm("ウィングが不足しているため\n挑戦することができません。\n\nダイヤ2個を消費して\n挑戦しますか？",99,GoDungeon,CloseGoDungeonConfirm);
					}
					else
					{
						OpenConfirm("ウィングが不足しているため\nダンジョンに挑戦できません。\n\nポストに移動しますか？",99,GoPost,CloseGoDungeonConfirm2);
					}
					return;
				}
			}
			else
			{
				if(CGameProxy.Instance.CurrentWing <= 0)
				{
					if(CGameProxy.Instance.accountVO.IsReceivedWings)
					{
						OpenConfirm("ウィングが不足しているため\nダンジョンに挑戦できません。\n\nダイヤ1個を消費して挑戦しますか？",99,PlayDungeon,CloseGoDungeonConfirm);
					}
					else
					{
						OpenConfirm("ウィングが不足しているため\nダンジョンに挑戦できません。\n\nポストに移動しますか？",99,GoPost,CloseGoDungeonConfirm2);
					}
					return;
				}
			}
		}
		else
		{
			if(CGameProxy.Instance.CurrentWing <= 0)
			{
				if(CGameProxy.Instance.accountVO.IsReceivedWings)
				{
					OpenConfirm("ウィングが不足しているため\nダンジョンに挑戦できません。\n\nダイヤ1個を消費して挑戦しますか？",99,PlayDungeon,CloseGoDungeonConfirm);
				}
				else
				{
					OpenConfirm("ウィングが不足しているため\nダンジョンに挑戦できません。\n\nポストに移動しますか？",99,GoPost,CloseGoDungeonConfirm2);
				}
				return;
			}
		}

		(transform.Find("PanelIndicator").gameObject).SetActive(true);
		// Previous exists only on the failure panel.
		Transform trnfTime = m_trnfFailure.Find("ButtonPrev/WingEff");
		if(CGameProxy.Instance.CurrentAreaCode == 6)
		{
			int nCurDun = CGameProxy.Instance.CurrentDungeonCode;
			if(nCurDun == 6 || nCurDun == 11 || nCurDun == 16)
			{
				(trnfTime.GetComponent<UISprite>()).spriteName = "bossdu_wing";
				(trnfTime.Find("Label").GetComponent<UILabel>()).text="-2";
			}
		}
		
		TweenScale tr = trnfTime.GetComponent<TweenScale>();
		tr.ResetToBeginning();
		tr.enabled = true;
		
		TweenAlpha talpha = trnfTime.GetComponent<TweenAlpha>();
		talpha.ResetToBeginning();
		talpha.enabled = true;
		
		trnfTime.gameObject.SetActive(true);
		
		StartCoroutine("StartPlayDungeon");
	}
		
	/// <summary>
	/// StartPlayDungeon
	/// </summary>
	private IEnumerator StartPlayDungeon()
	{
		// Half a second of scaled time before the move; the caller's wing effect plays meanwhile.
		yield return new WaitForSeconds(0.5f);
		PlayDungeon();
	}
	
	
	/// <summary>
	/// Close Go Dungeon Confirm
	/// </summary>
	public void CloseGoDungeonConfirm()
	{
		// Serves as the no handler for prompts whose yes is PlayDungeon or GoDungeon. It detaches
		// PlayDungeon and itself, then GoDungeon, so either yes handler is cleared.
		CloseConfirm(PlayDungeon,CloseGoDungeonConfirm);
		EventDelegate.Remove((transform.Find("PanelAlert/Bg/Sprite/ButtonYes")).GetComponent<UIButton>().onClick,GoDungeon);
	}
	
	public void CloseGoDungeonConfirm2()
	{
		// Counterpart for the post prompt, whose yes handler is GoPost.
		CloseConfirm(GoPost,CloseGoDungeonConfirm2);
	}
	
	public void GoPost()
	{
		// Records "areamap" as the previous scene before loading "post".
		CGameProxy.Instance.PreviousSceneName = "areamap";
		CGameProxy.Instance.ExeLoadLevelAsync("post");
	}
	
	public void GoDungeon()
	{
		// Reached from the two-wing prompt. With 1 wing left it passes to PlayDungeon; with 0 it
		// opens the one-diamond or post prompt instead.
		if(CGameProxy.Instance.CurrentWing <= 0)
		{
			if(CGameProxy.Instance.accountVO.IsReceivedWings)
			{
				OpenConfirm("ウィングが不足しているため\nダンジョンに挑戦できません。\n\nダイヤ1個を消費して挑戦しますか？",99,PlayDungeon,CloseGoDungeonConfirm);
			}
			else
			{
				OpenConfirm("ウィングが不足しているため\nダンジョンに挑戦できません。\n\nポストに移動しますか？",99,GoPost,CloseGoDungeonConfirm2);
			}
			return;
		}
		
		PlayDungeon();
	}
	
	/// <summary>
	/// PlayDungeon
	/// </summary>
	private void PlayDungeon()
	{
		// Blocks only when there are no wings and no diamonds. Example: 0 wings and 1 diamond
		// proceeds.
		if(CGameProxy.Instance.CurrentWing <= 0 && CGameProxy.Instance.Diamond <= 0)
		{
			Alert("ダイヤが不足しているため\n挑戦できません。");
			return;
		}
		
		// Closes the confirm panel and detaches its handlers before the result panels are hidden.
		CloseGoDungeonConfirm();
		
		ResetTweener();
		(m_trnfBoss.gameObject).SetActive(false);
		(m_trnfHrry.gameObject).SetActive(false);
		(m_panelBg.gameObject).SetActive(false);
		(m_trnfFailure.gameObject).SetActive(false);
		(m_trnfSuceess.gameObject).SetActive(false);
		(m_trnfEvtRslt.gameObject).SetActive(false);

		// 0 replays, 1 goes to the next dungeon and 2 to the previous one. Any other value hides
		// the panels and starts nothing.
		switch(m_nGoPlay)
		{
		case 0:
			Replay();
			break;
		case 1:
			PlayNextDungeon();
			break;
		case 2:
			PlayPrevDungeon();
			break;
		}
	}
	
	/// <summary>
	/// 同一ダンジョンのクリア
	/// </summary>
	private void Replay()
	{
		CGameProxy.Instance.Replay();
	}
	
	/// <summary>
	/// 次のダンジョンのクリア
	/// </summary>
	private void PlayNextDungeon()
	{
		CGameProxy.Instance.PlayNextDungeon();
	}
	
	/// <summary>
	/// 前のダンジョンのクリア
	/// </summary>
	private void PlayPrevDungeon()
	{
		CGameProxy.Instance.PlayPrevDungeon();
	}
	
	/// <summary>
	/// Open Confirm
	/// </summary>
	public void OpenConfirm(string sMsg)
	{
		// This overload uses PanelConfirm, a separate object from the PanelAlert used by the
		// four-argument OpenConfirm.
		Transform trnfConfirm = transform.Find("PanelConfirm");
		(trnfConfirm.gameObject).SetActive(true);
		
		UILabel msg = ((trnfConfirm.Find("Bg/Sprite/Label")).GetComponent<UILabel>());
		msg.text = sMsg;
	}
	
	/// <summary>
	/// Close Confirm
	/// </summary>
	public void CloseConfirm()
	{
		(transform.Find("PanelConfirm")).gameObject.SetActive(false);
	}
			
	/// <summary>
	/// ヒーローの装備を表示
	/// </summary>
	private void DisplayHeroEquipment(Transform trnfResult)
	{
		// Fills the Item1 block of the given result panel with the current hero's three equipment
		// slots. Each slot shows a placeholder when empty, a plain sprite when LegendCode is 0,
		// and otherwise the legend sprite plus a percentage.
		CPlayer player = GameObject.Find("Player").GetComponent<CPlayer>();

		//アイテム
		Transform trnfItem = trnfResult.Find("Item1");
		
		// ap
		if(player.Hero.EquipmentAp == null)
		{
			((trnfItem.Find("Eqmt1/Sprite")).GetComponent<UISprite>()).spriteName = "big_sword_slot";
			((trnfItem.Find("Eqmt1/EqmtNm")).GetComponent<UILabel>()).text = "装備無し";
			((trnfItem.Find("Eqmt1/EqmtVal")).GetComponent<UILabel>()).text = string.Empty;
			((trnfItem.Find("Eqmt1/LgdVal")).GetComponent<UILabel>()).text = string.Empty;
		}
		else
		{
			((trnfItem.Find("Eqmt1/EqmtNm")).gameObject).SetActive(true);
			((trnfItem.Find("Eqmt1/EqmtVal")).gameObject).SetActive(true);
			((trnfItem.Find("Eqmt1/LgdVal")).gameObject).SetActive(true);
			((trnfItem.Find("Eqmt1/EqmtNm")).GetComponent<UILabel>()).text = player.Hero.EquipmentAp.EquipmentName;
			((trnfItem.Find("Eqmt1/EqmtVal")).GetComponent<UILabel>()).text = string.Format("攻撃力+{0}",player.Hero.EquipmentAp.EquipmentValue);
			// Sprite names are a prefix plus EquipmentCode; a legend item uses the "apld" prefix.
			// A LegendValue of 0.25 is shown as "+25%".
			if(player.Hero.EquipmentAp.LegendCode == 0)
			{
				((trnfItem.Find("Eqmt1/Sprite")).GetComponent<UISprite>()).spriteName = "ap" + player.Hero.EquipmentAp.EquipmentCode;
				((trnfItem.Find("Eqmt1/LgdVal")).GetComponent<UILabel>()).text = string.Empty;
			}
			else
			{
				((trnfItem.Find("Eqmt1/Sprite")).GetComponent<UISprite>()).spriteName = "apld" + player.Hero.EquipmentAp.EquipmentCode;
				((trnfItem.Find("Eqmt1/LgdVal")).GetComponent<UILabel>()).text = player.Hero.EquipmentAp.LegendName + " +" + (100*player.Hero.EquipmentAp.LegendValue) + "%";
			}
		}
		
		// dp
		if(player.Hero.EquipmentDp == null)
		{
			((trnfItem.Find("Eqmt2/Sprite")).GetComponent<UISprite>()).spriteName = "big_shield_slot";
			((trnfItem.Find("Eqmt2/EqmtNm")).GetComponent<UILabel>()).text = "装備無し";
			((trnfItem.Find("Eqmt2/EqmtVal")).GetComponent<UILabel>()).text = string.Empty;
			((trnfItem.Find("Eqmt2/LgdVal")).GetComponent<UILabel>()).text = string.Empty;
		}
		else
		{
			((trnfItem.Find("Eqmt2/EqmtNm")).gameObject).SetActive(true);
			((trnfItem.Find("Eqmt2/EqmtVal")).gameObject).SetActive(true);
			((trnfItem.Find("Eqmt2/LgdVal")).gameObject).SetActive(true);
			((trnfItem.Find("Eqmt2/EqmtNm")).GetComponent<UILabel>()).text = player.Hero.EquipmentDp.EquipmentName;
			((trnfItem.Find("Eqmt2/EqmtVal")).GetComponent<UILabel>()).text = string.Format("防御力+{0}",player.Hero.EquipmentDp.EquipmentValue);
			// Same layout for the defence slot, with the "dp" and "dpld" prefixes.
			if(player.Hero.EquipmentDp.LegendCode == 0)
			{
				((trnfItem.Find("Eqmt2/Sprite")).GetComponent<UISprite>()).spriteName = "dp" + player.Hero.EquipmentDp.EquipmentCode;
				((trnfItem.Find("Eqmt2/LgdVal")).GetComponent<UILabel>()).text = string.Empty;
			}
			else
			{
				((trnfItem.Find("Eqmt2/Sprite")).GetComponent<UISprite>()).spriteName = "dpld" + player.Hero.EquipmentDp.EquipmentCode;
				((trnfItem.Find("Eqmt2/LgdVal")).GetComponent<UILabel>()).text = player.Hero.EquipmentDp.LegendName + " +" + (100*player.Hero.EquipmentDp.LegendValue) + "%";
			}
		}
		
		// Hp
		if(player.Hero.EquipmentHp == null)
		{
			((trnfItem.Find("Eqmt3/Sprite")).GetComponent<UISprite>()).spriteName = "big_armor_slot";
			((trnfItem.Find("Eqmt3/EqmtNm")).GetComponent<UILabel>()).text = "装備無し";
			((trnfItem.Find("Eqmt3/EqmtVal")).GetComponent<UILabel>()).text = string.Empty;
			((trnfItem.Find("Eqmt3/LgdVal")).GetComponent<UILabel>()).text = string.Empty;
		}
		else
		{
			((trnfItem.Find("Eqmt3/EqmtNm")).gameObject).SetActive(true);
			((trnfItem.Find("Eqmt3/EqmtVal")).gameObject).SetActive(true);
			((trnfItem.Find("Eqmt3/LgdVal")).gameObject).SetActive(true);
			((trnfItem.Find("Eqmt3/EqmtNm")).GetComponent<UILabel>()).text = player.Hero.EquipmentHp.EquipmentName;
			((trnfItem.Find("Eqmt3/EqmtVal")).GetComponent<UILabel>()).text = string.Format("HP+{0}",player.Hero.EquipmentHp.EquipmentValue);
			// Same layout for the HP slot, with the "hp" and "hpld" prefixes.
			if(player.Hero.EquipmentHp.LegendCode == 0)
			{
				((trnfItem.Find("Eqmt3/Sprite")).GetComponent<UISprite>()).spriteName = "hp" + player.Hero.EquipmentHp.EquipmentCode;
				((trnfItem.Find("Eqmt3/LgdVal")).GetComponent<UILabel>()).text = string.Empty;
			}
			else
			{
				((trnfItem.Find("Eqmt3/Sprite")).GetComponent<UISprite>()).spriteName = "hpld" + player.Hero.EquipmentHp.EquipmentCode;
				((trnfItem.Find("Eqmt3/LgdVal")).GetComponent<UILabel>()).text = player.Hero.EquipmentHp.LegendName + " +" + (100*player.Hero.EquipmentHp.LegendValue) + "%";
			}
		}
		
		// Crystal count is item 10000's Count, or 0 when the item is absent. The button below
		// shows the cost 5*n*(n-1)/2 + 20 for n = MaxEnchant: n = 3 gives 35 and n = 1 gives 20.
		int nExistCnt = 0;
		
		CItemVO item = CGameProxy.Instance.GetItemVO(10000);
		if(item != null)
		{
			nExistCnt = item.Count;
		}
		
		(trnfItem.Find("Jwl/Label").GetComponent<UILabel>()).text = nExistCnt + "/" + CGameProxy.Instance.AccountLevelVO.MaxMagicCount;
		
		// ボタン
		int nNeedJwl = 5 * player.Hero.MaxEnchant * (player.Hero.MaxEnchant - 1) / 2 + 20;
		(trnfItem.Find("ButtonSelect/Label").GetComponent<UILabel>()).text = string.Format("x{0}  生成",nNeedJwl);
	}
	
	/// <summary>
	/// RODの報酬
	/// </summary>
	public void OpenRODRewards()
	{
		// Reuses the shared PanelAcq popup for the ROD reward with a fixed count of 10.
		Transform trnfAcq = transform.Find("PanelAcq/Bg");
		(transform.Find("PanelAcq").gameObject).SetActive(true);
		
		(trnfAcq.Find("Tit/Label").GetComponent<UILabel>()).text = "ダンジョンマスター";

		(trnfAcq.Find("Sprite/Img").GetComponent<UISprite>()).spriteName = "shop_25";
		((trnfAcq.Find("Sprite/Cnt")).GetComponent<UILabel>()).text = 10.ToString();
		((trnfAcq.Find("Sprite/Label")).GetComponent<UILabel>()).text = "ダンジョンマスター報酬が\nポストに送付されました。";
		
		// The panel's button normally runs OpenAcntLevelUp; it is switched to CloseRODRewards
		// while this popup is up.
		UIButton uiBtn = (trnfAcq.Find("Button")).GetComponent<UIButton>();
		EventDelegate.Remove(uiBtn.onClick,OpenAcntLevelUp);
		EventDelegate.Add(uiBtn.onClick,CloseRODRewards);
	}
	
	/// <summary>
	/// RODの報酬
	/// </summary>
	public void CloseRODRewards()
	{
		(transform.Find("PanelAcq").gameObject).SetActive(false);

		// The button is looked up again so the coroutine can restore its handler.
		Transform trnfAcq = transform.Find("PanelAcq/Bg");
		UIButton uiBtn = (trnfAcq.Find("Button")).GetComponent<UIButton>();
		
		// A pending alarm opens once the ROD popup closes.
		if(m_nAlarm > 0)
		{
			OpenAlarm();
		}
		
		// The handler swap back to OpenAcntLevelUp runs 0.2 s later, not during this click.
		StartCoroutine("StartChangeHandler",uiBtn);	
	}
	
	/// <summary>
	/// Waits in scaled time, then restores the PanelAcq button to its level-up handler.
	/// </summary>
	private IEnumerator StartChangeHandler(UIButton uiBtn)
	{
		yield return new WaitForSeconds(0.2f);
		EventDelegate.Remove(uiBtn.onClick,CloseRODRewards);
		EventDelegate.Add(uiBtn.onClick,OpenAcntLevelUp);	
	}
	
	/// <summary>
	/// 引導
	/// </summary>
	public void OpenMission(int nIdx)
	{
		// Stores which guide runs and resets the panel counter along with that guide's proxy step
		// counter.
		m_nDv = nIdx;
		m_nTotuStep = 0;
		Transform trnfTuto = transform.Find("GameTextPanel/PanelTutorial");
		
		switch(m_nDv)
		{
		case 1:
			CGameProxy.Instance.TutoEnchStep = 0;
			break;
		case 2:
			CGameProxy.Instance.TutoCompStep = 0;
			break;
		case 3:
			CGameProxy.Instance.TutoEqmtStep = 0;
			break;
		}
		// ProcessTutorial pre-increments the counter just reset to 0, so the guide opens on its
		// first message.
		ProcessTutorial();
		// The PanelTutorial object is activated after the first step has been prepared.
		trnfTuto.gameObject.SetActive(true);
	}
	
	/// <summary>
	/// //ガールチュートリアルメッセージ
	/// </summary>
	public void DisplayMessage2(string sStr)
	{
		// Works like DisplayMessage but on PanelTutoGirl, with its own delayed-button coroutine.
		Transform trnfTuto = transform.Find("GameTextPanel/PanelTutoGirl");
		(trnfTuto.Find("Text/Label")).GetComponent<UILabel>().text = sStr;
		(trnfTuto.Find("Text/Button")).gameObject.SetActive(false);
		
		// 진행 메시지
		trnfTuto.gameObject.SetActive(true);
		// Its button stays hidden for 2 s of scaled time.
		StartCoroutine("StartShowButton2");
	}
	
	/// <summary>
	/// Uses a full path rather than a cached field, because this panel is looked up on demand.
	/// </summary>
	private IEnumerator StartShowButton2()
	{
		yield return new WaitForSeconds(2.0f);
		(transform.Find("GameTextPanel/PanelTutoGirl/Text/Button")).gameObject.SetActive(true);
	}
	
	/// <summary>
	/// ガールチュートリアルメッセージ
	/// </summary>
	public void GoNextStep2()
	{
		// Clears the guide panel, its image, the top banner and the pointer button before moving
		// to the next guide step.
		Transform trnfTuto = transform.Find("GameTextPanel/PanelTutoGirl");
		
		// 진행 메시지
		trnfTuto.gameObject.SetActive(false);
		(trnfTuto.Find("Text/Label")).GetComponent<UILabel>().text = string.Empty;
		(trnfTuto.Find("Img")).gameObject.SetActive(false);
		
		// トップメッセージ
		DisplayTopMessage2(string.Empty,false);
		
		// ボタン
		TurnOnButton(false, 0, 0);
		
		// チュートリアル
		ProcessTutorial();
	}
	
	/// <summary>
	/// 탑 메시지
	/// </summary>
	public void DisplayTopMessage2(string sStr,bool bForward)
	{
		// Same slide as DisplayTopMessage but on the TopText of GameTextPanel/PanelTutorial.
		Transform trnfTuto = transform.Find("GameTextPanel/PanelTutorial");
		(trnfTuto.Find("TopText/Label")).GetComponent<UILabel>().text = sStr;

		TweenPosition tr = (trnfTuto.Find("TopText")).GetComponent<TweenPosition>();
		tr.from = new Vector3(5000,600,0);
		tr.to = new Vector3(0,600,0);
		
		if(bForward)
		{
			tr.PlayForward();
		}
		else
		{
			tr.PlayReverse();
		}
				
		tr.enabled = true;
	}
	
	/// <summary>
	/// ボタンを ON OFF
	/// </summary>
	private void TurnOnButton(bool bOn,float xOffset,float yOffset)
	{
		// The anchor offset is set even when turning the button off, so the next show starts from
		// these coordinates.
		Transform trnfTutoBtn = transform.Find("GameTextPanel/PanelTutorial/Button");
		trnfTutoBtn.GetComponent<UIAnchor>().relativeOffset = new Vector2(xOffset,yOffset);
		
		(trnfTutoBtn.gameObject).SetActive(bOn);
		
		// The scale, rotation and alpha tweens on Background are rewound and enabled so each
		// showing replays the pointer animation.
		if(bOn)
		{
			TweenScale tr = (trnfTutoBtn.Find("Background").gameObject).GetComponent<TweenScale>();
			tr.ResetToBeginning();
			tr.enabled = true;
			
			TweenRotation tr2 = (trnfTutoBtn.Find("Background").gameObject).GetComponent<TweenRotation>();
			tr2.ResetToBeginning();
			tr2.enabled = true;
			
			TweenAlpha tr3 = (trnfTutoBtn.Find("Background").gameObject).GetComponent<TweenAlpha>();
			tr3.ResetToBeginning();
			tr3.enabled = true;
		}
	}
	
	/// <summary>
	/// 튜토리얼 진행
	/// </summary>
	private void ProcessTutorial()
	{
		// Advances the guide picked by m_nDv. Enhance and hero-merge use two steps (a message,
		// then loading "team"), and equipment uses three. Past the last case nothing happens.
		switch(m_nDv)
		{
		case 1:
			// Pre-increment on the proxy's counter. After OpenMission's reset the first call gets
			// 1, and GoNextStep2 brings the next value.
			switch(++CGameProxy.Instance.TutoEnchStep)
			{
			case 1:
				DisplayMessage2("[6A3409]基本中の基本！[E50000]強化[-]について教えてあげるね！強化メニューに移動してみよう。");
				break;
			case 2:
				CGameProxy.Instance.ExeLoadLevelAsync("team");
				break;
			}
			break;
		case 2:
			switch(++CGameProxy.Instance.TutoCompStep)
			{
			case 1:
				DisplayMessage2("[6A3409]いよいよ[E50000]ヒーロー合成[-]について学ぶ時が来たね！合成メニューに移動してみよう。");
				break;
			case 2:
				CGameProxy.Instance.ExeLoadLevelAsync("team");
				break;
			}
			break;
		case 3:
			// Equipment guide: step 1 and step 2 are messages, step 3 loads "team".
			switch(++CGameProxy.Instance.TutoEqmtStep)
			{
			case 1:
				DisplayMessage2("[6A3409]基本的な戦い方を学んだところで[E50000]装備生成[-]について教えてあげるね。");
				break;
			case 2:
				DisplayMessage2("[6A3409]装備生成には[E50000]クリスタル[-]が必要だよ。さっそく装備[E50000]生成[-]に移動してみよう。");
				break;
			case 3:
				CGameProxy.Instance.ExeLoadLevelAsync("team");
				break;
			}
			break;
		}
	}

	/// <summary>
	/// Event Result
	/// </summary>
	public void OpenEventResult(string[] sArr)
	{
		// Panel の表示
		(m_panelBg.gameObject).SetActive(true);
		
		// Event results use a separate panel. Field 4 "Y" chooses ResultBox (success) over
		// ResultBox2; on success, field 3 is gold, field 8 crystals and field 2 time.
		UILabel msg = (m_trnfEvtRslt.Find("Sprite/Msg/Label")).GetComponent<UILabel>();
		
		// 成功の場合
		if(sArr[4] == "Y")
		{
	        ((m_trnfEvtRslt.Find("ResultBox")).gameObject).SetActive(true);
	        ((m_trnfEvtRslt.Find("ResultBox2")).gameObject).SetActive(false);

			msg.text = "イベントダンジョンではEXP獲得はありません。";
			
			((m_trnfEvtRslt.Find("ResultBox/Gold")).GetComponent<UILabel>()).text = "+" + Int32.Parse(sArr[3]).ToString("###,##0");
			
			// 最大クリスタルの確認
			int nMaxCnt = CGameProxy.Instance.AccountLevelVO.MaxMagicCount;
			// Crystals held are item 10000's Count, or 0 when absent.
			int nExistCnt = 0;
			CItemVO item = CGameProxy.Instance.GetItemVO(10000);
			if(item != null)
			{
				nExistCnt = item.Count;
			}
			// At or above the cap, the text is wrapped in red colour markup. "###,##0" groups
			// thousands: 1234 shows as "1,234" and 0 as "0".
			if(nExistCnt >= nMaxCnt)
			{
				((m_trnfEvtRslt.Find("ResultBox/Jewel")).GetComponent<UILabel>()).text = "[FF0000]+" + Int32.Parse(sArr[8]).ToString("###,##0") + " ("+ nExistCnt.ToString("#,##0") +"/"+ nMaxCnt.ToString("###,##0") + ")[-]";
			}
			else
			{
				((m_trnfEvtRslt.Find("ResultBox/Jewel")).GetComponent<UILabel>()).text = "+" + Int32.Parse(sArr[8]).ToString("###,##0") + " ("+ nExistCnt.ToString("#,##0") +"/"+ nMaxCnt.ToString("###,##0") + ")";
			}
			
			((m_trnfEvtRslt.Find("ResultBox/Time")).GetComponent<UILabel>()).text = (Int32.Parse(sArr[2].Split(new char[]{'.'})[0])/60).ToString("0#") + ":" + (Int32.Parse(sArr[2].Split(new char[]{'.'})[0])%60).ToString("0#");
		}
		else
		{
	        ((m_trnfEvtRslt.Find("ResultBox")).gameObject).SetActive(false);
	        ((m_trnfEvtRslt.Find("ResultBox2")).gameObject).SetActive(true);

			msg.text = "イベントダンジョンではEXP獲得はありません。";
		}
		
		(m_trnfEvtRslt.gameObject).SetActive(true);
	}
	
	/// <summary>
	/// プレイ結果を表示
	/// </summary>
	public void DisplayPlayResult(string[] sArr, int nAreaNum, int nAlarm)
	{
		// Stores the alarm count for the popups that follow the result.
		m_nAlarm = nAlarm;
		
		m_sRsltArr = sArr;
		
		// Restores normal time so the WaitForSeconds coroutines started below can run.
		if(Time.timeScale != 1)
		{
			Time.timeScale = 1;
		}
		
		// The card list is emptied at the start of each result.
		m_itemList.Clear();
		Transform trnfResult = null;
		
		// Panel の表示
		(m_panelBg.gameObject).SetActive(true);
		
		// 所持数
		int nExistCnt = 0;
		
		CItemVO item = CGameProxy.Instance.GetItemVO(10000);
		if(item != null)
		{
			nExistCnt = item.Count;
		}
		
		// Kept for DisplayGameResult and CloseLevelUpPanel.
		m_sROD = sArr[7];
		
		// Boss / Normal / Success / Failureメッセージの表示
		if(sArr[4] == "Y")
		{
			// The success panel's buttons stay disabled until DisplayGameResult enables them after
			// the animation.
			m_bSuccess = true;
			trnfResult = m_trnfSuceess;
			
			// ボタンが使えないに
			(m_trnfSuceess.Find("ButtonGomap").GetComponent<UIButton>()).isEnabled = false;
			(m_trnfSuceess.Find("ButtonReplay").GetComponent<UIButton>()).isEnabled = false;
			(m_trnfSuceess.Find("ButtonNext").GetComponent<UIButton>()).isEnabled = false;

			// ダンジョンの結果
	        (trnfResult.Find("Item0").gameObject).SetActive(true);
		}
		else
		{
			// Failure path: it disables the failure buttons, shows the panel and starts the
			// continue prompt with the area code from field 0, then returns before any experience
			// parsing. CloseAlert enables the buttons again.
			m_bSuccess = false;
			trnfResult = m_trnfFailure;

			// ボタンが使えないに
			(trnfResult.Find("ButtonGomap").GetComponent<UIButton>()).isEnabled = false;
			(trnfResult.Find("ButtonReplay").GetComponent<UIButton>()).isEnabled = false;
			(trnfResult.Find("ButtonPrev").GetComponent<UIButton>()).isEnabled = false;

			//スプライト
			(trnfResult.Find("Sprite")).gameObject.SetActive(true);
				
			// trnfResult
			trnfResult.gameObject.SetActive(true);

			// 失敗の場合続けるがある
			StartCoroutine(DisplayConintinue(Int32.Parse(sArr[0])));

			/////////////////////////////////戻る
			
			return;
		}
		
        // trnfResult
        trnfResult.gameObject.SetActive(true);
		
		// Field 6 must hold three colon-separated integers. "120:80:0" gives 120, 80 and 0 for the
		// three team heroes; fewer parts throw.
		string[] sArrExpr = sArr[6].Split(new char[]{':'});
		m_nArrExpr[0] = Int32.Parse(sArrExpr[0]);
		m_nArrExpr[1] = Int32.Parse(sArrExpr[1]);
		m_nArrExpr[2] = Int32.Parse(sArrExpr[2]);
		
		// Read as the run's account experience gain, used below and in AnimateExperience.
		m_nPreAccExpr = Int32.Parse(sArr[17]);
		
		CDungeonVO curDungeon = CGameProxy.Instance.GetCurrentDungeon();
		
		// ボスの場合
		if(m_bSuccess)
		{
			(trnfResult.Find("Msg").GetComponent<UILabel>()).text = string.Empty;
			
			//アイテム
			Transform trnfItem = trnfResult.Find("Item0");
			// RewardsSelectedIndex was set by SelectSet or SelectRandom. An entry with code 0 and
			// count 0 is the miss case handled next.
			DisplaySetItem(trnfItem,curDungeon.DropItemList[CGameProxy.Instance.RewardsSelectedIndex]);
			
			// リワードか HeroScroll外れた場合
			if(curDungeon.DropItemList[CGameProxy.Instance.RewardsSelectedIndex].ItemCode == 0 
				 && curDungeon.DropItemList[CGameProxy.Instance.RewardsSelectedIndex].ItemCount == 0)
			{
				((trnfItem.Find("result_fail_FX_03")).gameObject).SetActive(true);
				((trnfItem.Find("Sprite1")).gameObject).SetActive(false);
				((trnfItem.Find("Sprite2")).gameObject).SetActive(false);
			}
			
			// ヒーローの場合満席のメッセージ
			if(curDungeon.DropItemList[CGameProxy.Instance.RewardsSelectedIndex].ItemCode > 0 
				 && curDungeon.DropItemList[CGameProxy.Instance.RewardsSelectedIndex].ItemCode < 10000)
			{
				// Codes 1 to 9999 are heroes. m_bFull came from OpenRewardPopup's slot check.
				if(m_bFull)
				{
					(trnfResult.Find("Msg").GetComponent<UILabel>()).text = "ヒーロースロットがいっぱいのため\nポストに送付されました。";
				}
			}
			else if(curDungeon.DropItemList[CGameProxy.Instance.RewardsSelectedIndex].ItemCode >= 10200 
				&& curDungeon.DropItemList[CGameProxy.Instance.RewardsSelectedIndex].ItemCode <= 10205)
			{
				// Codes 10200 to 10205 are tickets. IsOver is cleared after use, so the
				// ticket-full message appears once.
				if(CGameProxy.Instance.IsOver)
				{
					(trnfResult.Find("Msg").GetComponent<UILabel>()).text = "チケットスロットがいっぱいのため\nポストに送付されました。";
					CGameProxy.Instance.IsOver = false;
				}
			}
			
			// CloseRewardsItemPopup clears this before calling here, so of the two popup exits
			// only ReceiveAnotherItem can leave it set.
			if(CGameProxy.Instance.OtherRewardsitem != null)
			{
				//アンカー
				UIAnchor anchor = (trnfItem.GetComponent<UIAnchor>());
				// Shifts the first reward left so the second reward, Item1, fits beside it.
				anchor.relativeOffset.x = -0.2f;
			
				Transform trnfItem1 = trnfResult.Find("Item1");
				trnfItem1.gameObject.SetActive(true);
				DisplaySetItem(trnfItem1,CGameProxy.Instance.OtherRewardsitem);

				if(CGameProxy.Instance.OtherRewardsitem.ItemCode > 0 
					 && CGameProxy.Instance.OtherRewardsitem.ItemCode < 10000)
				{
					if(m_bFull)
					{
						(trnfResult.Find("Msg").GetComponent<UILabel>()).text = "ヒーロースロットがいっぱいのため\nポストに送付されました。";
					}
				}
			}			
			
			Transform trnfGdBonus = trnfResult.Find("ResultBox/GdGold");
			// Field 11 is the guild gold bonus. It is shown only when above 0, with the raw field
			// text.
			if(Int32.Parse(sArr[11]) > 0)
			{
				trnfGdBonus.gameObject.SetActive(true);
				(trnfGdBonus.Find("Label").GetComponent<UILabel>()).text = string.Format("ギルドボーナス\n+{0}",sArr[11]);
			}
			else
			{
				trnfGdBonus.gameObject.SetActive(false);
			}
		}

		// ゴールド
		int nMaxCnt = CGameProxy.Instance.AccountLevelVO.MaxMagicCount;
		(trnfResult.Find("ResultBox/Gold")).GetComponent<UILabel>().text = "+" + Int32.Parse(sArr[3]).ToString("###,##0");
		// Same red-at-cap crystal display as the event result, using the count read at the top.
		if(nExistCnt >= nMaxCnt)
		{
			(trnfResult.Find("ResultBox/Jewel")).GetComponent<UILabel>().text = "[FF0000]+" + Int32.Parse(sArr[8]).ToString("###,##0") + " ("+ nExistCnt.ToString("#,##0") +"/"+ nMaxCnt.ToString("###,##0") + ")[-]";
		}
		else
		{
			(trnfResult.Find("ResultBox/Jewel")).GetComponent<UILabel>().text = "+" + Int32.Parse(sArr[8]).ToString("###,##0") + " ("+ nExistCnt.ToString("#,##0") +"/"+ nMaxCnt.ToString("###,##0") + ")";
		}

		// タイム
		((trnfResult.Find("ResultBox/Time")).GetComponent<UILabel>()).text = (Int32.Parse(sArr[2].Split(new char[]{'.'})[0])/60).ToString("0#") + ":" + (Int32.Parse(sArr[2].Split(new char[]{'.'})[0])%60).ToString("0#");
		
		// プレイ結果
		int nResultCnt = 3;
		// Three result slots are filled from TeamList[0..2], so the team list must hold at least
		// three heroes.
		for(int i = 0; i < nResultCnt; i++)
		{
			Transform trnfRslt = trnfResult.Find("Result" + (i + 1));
			
			// キャラクター
			Transform trnfCharc = trnfRslt.Find("Hero/Charc");
			((trnfCharc.parent.Find("Frame")).GetComponent<UISprite>()).spriteName = "team_slot_fram_" + CGameProxy.Instance.TeamList[i].AttributeType;
			UISprite uiAtlas = (trnfCharc).GetComponent<UISprite>();
			// The atlas name is "UICharacter" plus the first three characters of ImageName, so the
			// name needs at least three characters.
			uiAtlas.atlas = (UIAtlas)m_bundleUIChar.Load("UICharacter" + CGameProxy.Instance.TeamList[i].ImageName.Substring(0,3), typeof(UIAtlas));
			uiAtlas.spriteName = CGameProxy.Instance.TeamList[i].ImageName;
			// 星表示
			for(int j = 0; j < 7; j++)
			{
				Transform trnfStar = trnfCharc.Find("S" + (j+1));
				
				// Stars S1 to S7: indices below MaxEnchant are shown, and those below Enchant are
				// filled. MaxEnchant 5 with Enchant 3 gives three filled stars, two empty ones and
				// S6–S7 hidden.
				if(j < CGameProxy.Instance.TeamList[i].MaxEnchant)
				{
					trnfStar.gameObject.SetActive(true);
					if(j < CGameProxy.Instance.TeamList[i].Enchant)
					{
						(trnfStar.GetComponent<UISprite>()).spriteName = "ico_star";
					}
					else
					{
						(trnfStar.GetComponent<UISprite>()).spriteName = "ico_star_bg";
					}
				}
				else
				{
					trnfStar.gameObject.SetActive(false);
				}
				
			}
			
			// Level order
			int nLevel = CGameProxy.Instance.GetLevel(CGameProxy.Instance.TeamList[i].OldAccExperience);
			// The level starts from the experience before the run; AnimateExperience counts it up
			// afterwards.
			UILabel lblLvl = ((trnfRslt.Find("Level")).GetComponent<UILabel>());
			lblLvl.text = "Lv" + nLevel;
			
			// Name
			UILabel lblName = ((trnfRslt.Find("Name")).GetComponent<UILabel>());
			lblName.text = CGameProxy.Instance.TeamList[i].HeroName;
			
			// A hero already at MaxLevel shows "Max" and no bar.
			if(CGameProxy.Instance.TeamList[i].Level == CGameProxy.Instance.TeamList[i].MaxLevel)
			{
				//ExeBar
				Transform trnfExprBar = trnfRslt.Find("ExprBar");
				(trnfExprBar.Find("Foreground")).gameObject.SetActive(false);
				(trnfExprBar.Find("Label").GetComponent<UILabel>()).text = "Max";
			}
			else
			{
				// ExeBar
				float fTmpExpr = CGameProxy.Instance.GetLevelRatio(CGameProxy.Instance.TeamList[i].OldAccExperience);
				// "##0.##" shows at most two decimals: a ratio of 0.4567 reads "45.67%" and 0.5
				// reads "50%".
				Transform trnfExprBar = trnfRslt.Find("ExprBar");
				(trnfExprBar.GetComponent<UISlider>()).value = fTmpExpr;
				(trnfExprBar.Find("Label").GetComponent<UILabel>()).text = (fTmpExpr*100).ToString("##0.##") + "%";
			}
			
			// AcqExpr
			UILabel lblExpr = ((trnfRslt.Find("AcqExpr")).GetComponent<UILabel>());
			// Initial gained amount; AnimateExperience replaces it while counting.
			lblExpr.text = Int32.Parse(sArrExpr[i]).ToString("###,##0");
			
			// MaxEnchant
			if(CGameProxy.Instance.TeamList[i].MaxEnchant < 7)
			{
				// The Comp marker needs MaxEnchant below 7, the hero at MaxLevel and Enchant equal
				// to MaxEnchant.
				if(CGameProxy.Instance.TeamList[i].Level >= CGameProxy.Instance.TeamList[i].MaxLevel)
				{
					if(CGameProxy.Instance.TeamList[i].Enchant == CGameProxy.Instance.TeamList[i].MaxEnchant)
					{
						(trnfRslt.Find("Comp")).gameObject.SetActive(true);
					}
				}
			}
			
			// GdBonus
			Transform trnfGdBonus = trnfRslt.Find("GdExpr");
			// Field 12 is one guild experience bonus, shown identically on all three slots when
			// above 0.
			if(Int32.Parse(sArr[12]) > 0)
			{
				(trnfGdBonus.Find("Label").GetComponent<UILabel>()).text = string.Format("ギルドボーナス\n+{0}",sArr[12]);
				trnfGdBonus.gameObject.SetActive(true);
			}
			else
			{
				trnfGdBonus.gameObject.SetActive(false);
			}
		}
		
		// アカウントレベル
		Transform trnfRsltAcnt = trnfResult.Find("Account");
		
		// Account experience before the run: the current total minus the gain in m_nPreAccExpr.
		int nAccntLvlExp = CGameProxy.Instance.AccExperience - m_nPreAccExpr;
		
		((trnfRsltAcnt.Find("Nm")).GetComponent<UILabel>()).text = string.Format("[FFC435]Lv{0}[-] {1}",CGameProxy.Instance.AccountLevelManager.GetLevel(nAccntLvlExp),CGameProxy.Instance.Nickname);
		((trnfRsltAcnt.Find("Progress Bar")).GetComponent<UISlider>()).value = CGameProxy.Instance.AccountLevelManager.GetExprRatio(nAccntLvlExp);
		((trnfRsltAcnt.Find("Label")).GetComponent<UILabel>()).text = (CGameProxy.Instance.AccountLevelManager.GetExprRatio(nAccntLvlExp)*100).ToString("0.0#") + "%";

		// The animation ends by calling DisplayGameResult.
		StartCoroutine(AnimateExperience(trnfResult));
	}

	public void OpenAcntLevelUp()
	{
		// Level-up data comes from the account level the proxy now holds.
		CAccountLevelVO accntLvlVO = CGameProxy.Instance.AccountLevelVO;
		// Each click advances one page; StartLevelUpDisplay resets the counter to 0 before the
		// first call.
		m_nSeqIdx++;
		
		Transform trnfAcq = transform.Find("PanelAcq/Bg");
		(transform.Find("PanelAcq").gameObject).SetActive(true);
		
		// Page 1 changes the panel only when ItemCode is 20001; otherwise the panel opens with its
		// current contents.
		if(m_nSeqIdx == 1)
		{
			if(accntLvlVO.ItemCode == 20001)
			{
				(trnfAcq.Find("Tit/Label").GetComponent<UILabel>()).text = "レベルアップ報酬";

				(trnfAcq.Find("Sprite/Img").GetComponent<UISprite>()).spriteName = "shop_81";
				(trnfAcq.Find("Sprite/Cnt").GetComponent<UILabel>()).text = accntLvlVO.ItemCount.ToString();
				(trnfAcq.Find("Sprite/Label").GetComponent<UILabel>()).text = "プレイヤーレベルアップ報酬が\nポストに送付されました。";
			}
		}
		else if(m_nSeqIdx == 2)
		{
			(trnfAcq.Find("Tit/Label").GetComponent<UILabel>()).text = "レベルアップ報酬";

			(trnfAcq.Find("Sprite/Img").GetComponent<UISprite>()).spriteName = "shop_25";
			(trnfAcq.Find("Sprite/Cnt").GetComponent<UILabel>()).text = "5";
			(trnfAcq.Find("Sprite/Label").GetComponent<UILabel>()).text = "プレイヤーレベルアップ報酬が\nポストに送付されました。";
		}
		else if(m_nSeqIdx == 3)
		{
			(trnfAcq.Find("Tit/Label").GetComponent<UILabel>()).text = "ステータス増加";
			
			// Levels divisible by 5 show the use-count cap, the rest the crystal cap. Level 10
			// shows the ticket page and level 11 the crystal page.
			if(accntLvlVO.Level % 5 == 0)
			{
				(trnfAcq.Find("Sprite/Img").GetComponent<UISprite>()).spriteName = "lvup_ticket";
				(trnfAcq.Find("Sprite/Cnt").GetComponent<UILabel>()).text = string.Format("{0}(Max)",accntLvlVO.MaxUseCount);
				(trnfAcq.Find("Sprite/Label").GetComponent<UILabel>()).text = "傭兵利用券上限増加";
			}
			else
			{
				(trnfAcq.Find("Sprite/Img").GetComponent<UISprite>()).spriteName = "shop_41";
				(trnfAcq.Find("Sprite/Cnt").GetComponent<UILabel>()).text = string.Format("{0}(Max)",accntLvlVO.MaxMagicCount);
				(trnfAcq.Find("Sprite/Label").GetComponent<UILabel>()).text = "クリスタルスロット上限増加";
			}
		}
		else
		{
			// The fourth call closes the popup and continues the chain through CloseLevelUpPanel.
			CloseAcntLevelUp();
		}
	}
	
	/// <summary>
	/// Hides PanelAcq, then hands over to CloseLevelUpPanel for the ROD reward or alarm.
	/// </summary>
	private void CloseAcntLevelUp()
	{
		(transform.Find("PanelAcq").gameObject).SetActive(false);
		
		CloseLevelUpPanel();
	}
	
	//ヒーロー情報での移動
	public void GoHeroInfo()
	{
		// The hero index comes from the last character of the trigger's parent name: "Result2"
		// gives 1. Only single-digit names work, and this must run from a UIEventTrigger.
		int nHeroIndex = Int32.Parse(UIEventTrigger.current.transform.parent.name.Substring(UIEventTrigger.current.transform.parent.name.Length-1)) - 1;
		// Switches the controller's clip to the menu music, which plays only when the BGM setting
		// is "Y".
		GameObject.Find("GameController").audio.clip = (AudioClip)CGameProxy.Instance.GetAssetBundle("Sounds001.unity3d").Load("001_main_bgm_003", typeof(AudioClip));
		//裏BGMの再生
		if(CGameProxy.Instance.BGM == "Y")
		{
			(GameObject.Find("GameController").audio).Play();
		}
		// The team scene is told which hero to show and that "areamap" is the scene to return to.
		CGameProxy.Instance.DirHeroIndex = nHeroIndex;
		CGameProxy.Instance.PreviousSceneName = "areamap";
		CGameProxy.Instance.ExeLoadLevelAsync("team");
	}
	
	// Rotation Drop Item
	private IEnumerator RotationDropItem(Transform trnfResult)
	{
		// After a 1 s pause, flips the cards in m_itemList one after another, in DropItemList
		// order. nSpace counts free slots down per hero card; at or above 0 no extra marker
		// appears.
		yield return new WaitForSeconds(1.0f);

		m_nDrpIdx = 0;
		// Loops over DropItemList.Count but indexes m_itemList, so both must hold at least that
		// many entries.
		int nCnt = CGameProxy.Instance.DropItemList.Count;
		int nSpace = CGameProxy.Instance.SlotCount;
		
		while(true)
		{
			if(m_nDrpIdx >= nCnt)
			{
				break;
			}
			
			Transform trnf = m_itemList[m_nDrpIdx];
			
			// Each 0.02 s tick turns the card m_fSpeed degrees.
			trnf.eulerAngles = new Vector3(0, trnf.eulerAngles.y + m_fSpeed, 0);
			// At 180 the card and its Hero and Img children are set back to 0 degrees, so the face
			// reads unmirrored.
			if(trnf.eulerAngles.y >= 180)
			{
				trnf.eulerAngles = new Vector3(0, 0, 0);
				trnf.Find("Hero").eulerAngles = new Vector3(0, 0, 0);
				trnf.Find("Img").eulerAngles = new Vector3(0, 0, 0);
				
				m_player.PlayEffectSound(m_auItem);
				
				//ヒーローを獲得する場合
				if(m_itemList[m_nDrpIdx].Find("Hero").gameObject.activeSelf && nSpace < 0)
				{
					m_itemList[m_nDrpIdx].Find("Sprite").gameObject.SetActive(true);
				}
				
				// 次のアイテム
				m_nDrpIdx++;
			}
			else if(trnf.eulerAngles.y >= 90)
			{
				// Past 90 degrees the back is edge-on, so the face is swapped in there. The
				// spriteName check makes the swap happen once per card.
				UISprite uiBg = trnf.GetComponent<UISprite>();
				if(uiBg.spriteName == "card_back")
				{
					uiBg.spriteName = "card_front";
										
					//ヒーローを獲得する場合
					CDropItemVO dropItemVO = CGameProxy.Instance.DropItemList[m_nDrpIdx];
					// Hero codes (1 to 9999) show the Hero child and use up a slot; everything
					// else shows Img.
					if(dropItemVO.ItemCode > 0 && dropItemVO.ItemCode < 10000 )
					{
						(trnf.Find("Hero")).gameObject.SetActive(true);
						nSpace--;
					}
					else
					{
						(trnf.Find("Img")).gameObject.SetActive(true);
					}
				}
			}
			
			yield return new WaitForSeconds(0.02f);
		}
	}
	
	/// <summary>
	/// Animate Experience
	/// </summary>
	private IEnumerator AnimateExperience(Transform trnfResult)
	{
		// Counts experience up over nCnt = 40 ticks of 0.05 s each, about 2 s. Then it sets the
		// final values, plays level-up effects and calls DisplayGameResult.
		int nIdx = 0;
		int nCnt = 40;
		float fAcntAccExpr = 0;
		
		// Account experience before the run, the same value DisplayPlayResult showed.
		int m_nOldAcntExpr = CGameProxy.Instance.AccExperience - m_nPreAccExpr;			

		float[] fArr = new float[3];
		
		Transform trnfAcnt = trnfResult.Find("Account");
		
		// When all three gains are 0 the count-up and final pass are skipped.
		if(m_nArrExpr[0]+m_nArrExpr[1]+m_nArrExpr[2] > 0)
		{
			while(nIdx < nCnt)
			{
				for(int i = 0; i < 3; i++)
				{
					Transform trnfRslt = trnfResult.Find("Result" + (i + 1));
					// Heroes already at max level before the run show a gain of 0 and get no
					// animation.
					if(CGameProxy.Instance.GetLevel(CGameProxy.Instance.TeamList[i].OldAccExperience) != CGameProxy.Instance.TeamList[i].MaxLevel)
					{
						Transform trnfCharc = trnfRslt.Find("Hero/Charc");
						
						// 経験値上昇アニメーション
						float fDiff = (m_nArrExpr[i]*1.0f)/nCnt;
						fArr[i] += fDiff;
						int nOldLvl = CGameProxy.Instance.GetLevel(CGameProxy.Instance.TeamList[i].OldAccExperience + (int)fArr[i]);
						UILabel lblLvl = ((trnfRslt.Find("Level")).GetComponent<UILabel>());
						lblLvl.text = "Lv" + nOldLvl;
						if(nOldLvl >= CGameProxy.Instance.TeamList[i].MaxLevel)
						{
							// ExeBar
							Transform trnfExprBar = trnfRslt.Find("ExprBar");
							(trnfExprBar.Find("Foreground")).gameObject.SetActive(false);
							(trnfExprBar.Find("Label").GetComponent<UILabel>()).text = "Max";
						}
						else
						{
							// ExeBar
							float fExprRatio = CGameProxy.Instance.GetLevelRatio(CGameProxy.Instance.TeamList[i].OldAccExperience + (int)fArr[i]);
							Transform trnfExprBar = trnfRslt.Find("ExprBar");
							(trnfExprBar.GetComponent<UISlider>()).value = fExprRatio;
							(trnfExprBar.Find("Label").GetComponent<UILabel>()).text = (fExprRatio*100).ToString("##0.##") + "%";
							
							// AcqExpr
							UILabel lblExpr = ((trnfRslt.Find("AcqExpr")).GetComponent<UILabel>());
							// The label shows the running total, rounded by the format.
							lblExpr.text = fArr[i].ToString("###,##0");
						}
					}
					else
					{
						// AcqExpr
						UILabel lblExpr = ((trnfRslt.Find("AcqExpr")).GetComponent<UILabel>());
						lblExpr.text = "0";
					}
				}
				
				// A tick sound plays on every step, even when every hero is at max.
				m_player.PlayEffectSound(m_auGraph);
				
				yield return new WaitForSeconds(0.05f);
				nIdx++;
			
				//プレイヤーレベル
				if(CGameProxy.Instance.AccountLevelManager.GetLevel(m_nOldAcntExpr) != 100)
				{
					// Same 40-step spread for the account: fAcntAccExpr reaches m_nPreAccExpr at
					// the last tick, bringing the display to the current total.
					float fDiff = (m_nPreAccExpr*1.0f)/nCnt;
					fAcntAccExpr += fDiff;
					int nUpdAcntExpr = m_nOldAcntExpr + (int)fAcntAccExpr;
					int nOldAcntLvl = CGameProxy.Instance.AccountLevelManager.GetLevel(nUpdAcntExpr);
					((trnfAcnt.Find("Nm")).GetComponent<UILabel>()).text = string.Format("[FFC435]Lv{0}[-] {1}",nOldAcntLvl,CGameProxy.Instance.Nickname);
					if(nOldAcntLvl >= 100)
					{
						((trnfAcnt.Find("Progress Bar")).GetComponent<UISlider>()).value = 0;
						((trnfAcnt.Find("Progress Bar")).GetComponent<UISlider>()).alpha = 0f;
						((trnfAcnt.Find("Label")).GetComponent<UILabel>()).text = "Max";
					}
					else
					{
						((trnfAcnt.Find("Nm")).GetComponent<UILabel>()).text = string.Format("[FFC435]Lv{0}[-] {1}",nOldAcntLvl,CGameProxy.Instance.Nickname);
						((trnfAcnt.Find("Progress Bar")).GetComponent<UISlider>()).value = CGameProxy.Instance.AccountLevelManager.GetExprRatio(nUpdAcntExpr);
						((trnfAcnt.Find("Label")).GetComponent<UILabel>()).text = (CGameProxy.Instance.AccountLevelManager.GetExprRatio(nUpdAcntExpr)*100).ToString("0.0#") + "%";
					}
				}
				else
				{
					((trnfAcnt.Find("Progress Bar")).GetComponent<UISlider>()).value = 0;
					((trnfAcnt.Find("Progress Bar")).GetComponent<UISlider>()).alpha = 0f;
					((trnfAcnt.Find("Label")).GetComponent<UILabel>()).text = "Max";
				}
			}
			
			// プレイヤーレベル
			if(CGameProxy.Instance.AccountLevelVO.Level < 100)
			{
				((trnfAcnt.Find("Nm")).GetComponent<UILabel>()).text = string.Format("[FFC435]Lv{0}[-] {1}",CGameProxy.Instance.AccountLevelVO.Level,CGameProxy.Instance.Nickname);
				((trnfAcnt.Find("Progress Bar")).GetComponent<UISlider>()).value = CGameProxy.Instance.AccountLevelManager.GetExprRatio(CGameProxy.Instance.AccExperience);
				((trnfAcnt.Find("Label")).GetComponent<UILabel>()).text = (CGameProxy.Instance.AccountLevelManager.GetExprRatio(CGameProxy.Instance.AccExperience)*100).ToString("0.0#") + "%";
			}

			// After the count-up, each hero not at max snaps to TotalExperience, dropping
			// truncation leftovers. LvlUp shows when the level from TotalExperience is above the
			// level from OldAccExperience.
			for(int i = 0; i < 3; i++)
			{
				Transform trnfRslt = trnfResult.Find("Result" + (i + 1));

				if(CGameProxy.Instance.GetLevel(CGameProxy.Instance.TeamList[i].OldAccExperience) != CGameProxy.Instance.TeamList[i].MaxLevel)
				{
					Transform trnfCharc = trnfRslt.Find("Hero/Charc");
					
					// Level
					int nOldLvl = CGameProxy.Instance.GetLevel(CGameProxy.Instance.TeamList[i].TotalExperience);
					UILabel lblLvl = ((trnfRslt.Find("Level")).GetComponent<UILabel>());
					lblLvl.text = "Lv" + nOldLvl;
					
					if(nOldLvl >= CGameProxy.Instance.TeamList[i].MaxLevel)
					{
						// ExeBar
						Transform trnfExprBar = trnfRslt.Find("ExprBar");
						(trnfExprBar.Find("Foreground")).gameObject.SetActive(false);
						(trnfExprBar.Find("Label").GetComponent<UILabel>()).text = "Max";
					}
					else
					{
						// ExeBar
						float fExprRatio = CGameProxy.Instance.GetLevelRatio(CGameProxy.Instance.TeamList[i].TotalExperience);
						Transform trnfExprBar = trnfRslt.Find("ExprBar");
						(trnfExprBar.GetComponent<UISlider>()).value = fExprRatio;
						(trnfExprBar.Find("Label").GetComponent<UILabel>()).text = (fExprRatio*100).ToString("##0.##") + "%";
						
						// AcqExpr
						UILabel lblExpr = ((trnfRslt.Find("AcqExpr")).GetComponent<UILabel>());
						lblExpr.text = (m_nArrExpr[i]).ToString("###,##0");
					}
					
					// LvlUp
					if(CGameProxy.Instance.GetLevel(CGameProxy.Instance.TeamList[i].TotalExperience) > CGameProxy.Instance.GetLevel(CGameProxy.Instance.TeamList[i].OldAccExperience))
					{
						(trnfRslt.Find("LvlUp")).gameObject.SetActive(true);
						// One level-up sound per hero that went up.
						m_player.PlayEffectSound(m_auLvlUp);
					}
					else
					{
						(trnfRslt.Find("LvlUp")).gameObject.SetActive(false);
					}
				}
				else
				{
					// AcqExpr
					UILabel lblExpr = ((trnfRslt.Find("AcqExpr")).GetComponent<UILabel>());
					lblExpr.text = "0";
				}
			}
		}
		
		// クリア
		if(m_bSuccess && CGameProxy.Instance.Tutorial == "Y")
		{
        	// The SDK plugin placement fires on a cleared dungeon only when the tutorial flag is
        	// "Y".
        	CSDKPlugin.TapjoyPlacement("Dungeon Clear");
		}
		
		// A short pause, then the rank and popup chain starts.
		yield return new WaitForSeconds(0.05f);
		DisplayGameResult();
	}
	
	/// <summary>
	/// Display Game Result
	/// </summary>
	private void DisplayGameResult()
	{
		// ROD "Y" shows the Ruler with the rank sound. Without a level-up (field 10 not "Y") the
		// ROD reward opens now; otherwise CloseLevelUpPanel opens it after the level-up pages.
		if(m_sROD == "Y")
		{
			(m_trnfSuceess.Find("Ruler")).gameObject.SetActive(true);
			m_player.PlayEffectSound(m_auRank);
			
			if(m_sRsltArr[10] != "Y")
			{
				OpenRODRewards();
			}
		}
		
		// The level-up sequence takes over when field 10 is "Y"; the alarm opens here only without
		// it.
		if(m_sRsltArr[10] == "Y")
		{
			StartCoroutine("StartLevelUpDisplay");
		}
		else if(m_nAlarm > 0)
		{
			OpenAlarm();
		}
		
		// With field 16 "1" in area 1, the guides are tied to dungeons: 7 opens guide 1, 15 opens
		// guide 2 and 13 opens guide 3, each only while its Missions flag is "N".
		if(m_sRsltArr[16] == "1")
		{
			if(m_sRsltArr[0] == "1" && m_sRsltArr[1] == "13" && CGameProxy.Instance.Missions[3] == "N")
			{
				OpenMission(3);
			}
			if(m_sRsltArr[0] == "1" && m_sRsltArr[1] == "7" && CGameProxy.Instance.Missions[1] == "N")
			{
				OpenMission(1);
			}
			if(m_sRsltArr[0] == "1" && m_sRsltArr[1] == "15" && CGameProxy.Instance.Missions[2] == "N")
			{
				OpenMission(2);
			}
		}
		
		// ボタンが使えるに
		(m_trnfSuceess.Find("ButtonGomap").GetComponent<UIButton>()).isEnabled = true;
		(m_trnfSuceess.Find("ButtonReplay").GetComponent<UIButton>()).isEnabled = true;
		(m_trnfSuceess.Find("ButtonNext").GetComponent<UIButton>()).isEnabled = true;
	}
	
	/// <summary>
	/// Removing before adding keeps CloseAlarm attached once, however many times the alarm opens.
	/// </summary>
	public void OpenAlarm()
	{
		UIButton uiBtn = (transform.Find("PanelAlarm/Sprite/ButtonClose")).GetComponent<UIButton>();
		EventDelegate.Remove(uiBtn.onClick,CloseAlarm);
		EventDelegate.Add(uiBtn.onClick,CloseAlarm);		
		(transform.Find("PanelAlarm")).gameObject.SetActive(true);
	}

	/// <summary>
	/// レベルアップを表示
	/// </summary>
	private IEnumerator StartLevelUpDisplay()
	{
    	// Shows the level-up panel with the account's new level and a sound, then after 2 s starts
    	// the reward pages.
    	Transform trnfPnlLvlUp = transform.Find("GameTextPanel/PanelLevelUp");
    	Transform trnfLvlUpBg = trnfPnlLvlUp.Find("Bg");

    	CAccountLevelVO acntLvlVO = CGameProxy.Instance.AccountLevelVO;
    	(((trnfLvlUpBg.Find("LvlBg/Lvl")).GetComponent<UILabel>())).text = string.Format("Lv{0} ",acntLvlVO.Level);

        (trnfPnlLvlUp.gameObject).SetActive(true);
		
		m_player.PlayEffectSound(m_auAcntLvlUp);

		yield return new WaitForSeconds(2f);
		
		// Resets the page counter so OpenAcntLevelUp starts on page 1.
		m_nSeqIdx = 0;
		OpenAcntLevelUp();
	}

	/// <summary>
	/// 続けるを表示
	/// </summary>
	private IEnumerator DisplayConintinue(int nAreaCd)
	{
		// One second after the failure panel appears, the alarm (if any) opens and then the
		// continue prompt.
		yield return new WaitForSeconds(1.0f);
			
		if(m_nAlarm > 0)
		{
			OpenAlarm();
		}
			
		OpenAlert(nAreaCd);
	}

	/// <summary>
	/// ドロップアイテムを表示
	/// </summary>
	private void DisplayDropItem(Transform trnfItem, CDropItemVO dropItemVO)
	{
		// Turns the card face-down and hides both faces first; the contents set here are revealed
		// by a flip coroutine at 90 degrees.
		ChangeDropItemBackground(trnfItem,true);

		if(dropItemVO.ItemCode > 0 && dropItemVO.ItemCode < 10000)
		{
			//ヒーロー

			Transform trnfHero = trnfItem.Find("Hero");
			
			// Hero cards take frame, atlas and empty stars from the character data, using the same
			// atlas naming as the result slots.
			CCharacterVO heroVO = CGameProxy.Instance.GetCharacter(dropItemVO.ItemCode);

			((trnfHero.Find("Frame")).GetComponent<UISprite>()).spriteName = "team_slot_fram_" + heroVO.attributeType;

			//アトラス
			UISprite uiAtlas = (((trnfHero.Find("Charc")).transform).GetComponent<UISprite>());
			uiAtlas.atlas = (UIAtlas)m_bundleUIChar.Load("UICharacter" + heroVO.imageName.Substring(0,3), typeof(UIAtlas));
			uiAtlas.spriteName = heroVO.imageName;
			
			//スターを表示
			for(int i = 0; i < 7; i++)
			{
				Transform trnfStar = trnfHero.Find("Charc/S" + (i+1));
				if(i < heroVO.maxEnchant)
				{
					trnfStar.gameObject.SetActive(true);
					(trnfStar.GetComponent<UISprite>()).spriteName = "ico_star_bg";
				}
				else
				{
					trnfStar.gameObject.SetActive(false);
				}
			}
		}
		else if(dropItemVO.ItemCode == 10000)
		{
			//ジュエル
			Transform trnfItemA = trnfItem.Find("Img");
			
			UISprite uiSpr = (trnfItemA.GetComponent<UISprite>());
			UILabel uiLbl = (trnfItemA.Find("Label").GetComponent<UILabel>());

			uiSpr.spriteName = "jewel";
			uiLbl.text = dropItemVO.ItemName + " " + dropItemVO.ItemCount;
		}
		else if(dropItemVO.ItemCode >= 10200 && dropItemVO.ItemCode <= 10205)
		{
			//チケット
			Transform trnfItemA = trnfItem.Find("Img");
			
			UISprite uiSpr = (trnfItemA.GetComponent<UISprite>());
			UILabel uiLbl = (trnfItemA.Find("Label").GetComponent<UILabel>());

			// Ticket sprites end in the code's last digit: 10203 uses "result_ticket3".
			uiSpr.spriteName = "result_ticket" + dropItemVO.ItemCode%10;
			uiLbl.text = dropItemVO.ItemName;
		}
		else
		{
			//その他のアイテム
			Transform trnfItemA = trnfItem.Find("Img");
			
			UISprite uiSpr = (trnfItemA.GetComponent<UISprite>());
			UILabel uiLbl = (trnfItemA.Find("Label").GetComponent<UILabel>());
			// Code 0 is gold when the count is above 0 and the miss sprite when it is 0. 20001 and
			// 20002 have their own sprites, and other codes leave Img unchanged.
			switch(dropItemVO.ItemCode)
			{
			case 0:
				if(dropItemVO.ItemCount > 0)
				{
					uiSpr.spriteName = "gold";
					uiLbl.text = dropItemVO.ItemName + " " + dropItemVO.ItemCount;
				}
				else
				{
					uiSpr.spriteName = "result_fail";
					uiLbl.text = string.Empty;
				}
				break;
			case 20001:
				uiSpr.spriteName = "diamond";
				uiLbl.text = dropItemVO.ItemName + " " + dropItemVO.ItemCount;
				break;
			case 20002:
				uiSpr.spriteName = "wing";
				uiLbl.text = dropItemVO.ItemName + " " + dropItemVO.ItemCount;
				break;
			}
		}
	}

	/// <summary>
	/// ドロップアイテムを表示
	/// </summary>
	private void DisplaySetItem(Transform trnfItem, CDropItemVO dropItemVO)
	{
		// Unlike DisplayDropItem, there is no face-down step: the matching child is shown right
		// away. The fallback switch handles only code 0.
		Transform trnfHero = trnfItem.Find("Hero");
		Transform trnfItemA = trnfItem.Find("Img");
		
		if(dropItemVO.ItemCode > 0 && dropItemVO.ItemCode < 10000)
		{
			//ヒーロー
			trnfItemA.gameObject.SetActive(false);
			trnfHero.gameObject.SetActive(true);
			
			CCharacterVO heroVO = CGameProxy.Instance.GetCharacter(dropItemVO.ItemCode);

			((trnfHero.Find("Frame")).GetComponent<UISprite>()).spriteName = "team_slot_fram_" + heroVO.attributeType;
			
			//アトラス
			UISprite uiAtlas = (((trnfHero.Find("Charc")).transform).GetComponent<UISprite>());
			uiAtlas.atlas = (UIAtlas)m_bundleUIChar.Load("UICharacter" + heroVO.imageName.Substring(0,3), typeof(UIAtlas));
			uiAtlas.spriteName = heroVO.imageName;
			
			//スターを表示
			for(int i = 0; i < 7; i++)
			{
				Transform trnfStar = trnfHero.Find("Charc/S" + (i+1));
				if(i < heroVO.maxEnchant)
				{
					trnfStar.gameObject.SetActive(true);
					(trnfStar.GetComponent<UISprite>()).spriteName = "ico_star_bg";
				}
				else
				{
					trnfStar.gameObject.SetActive(false);
				}
			}
		}
		else if (dropItemVO.ItemCode == 10000)
		{
			//ジュエル
			trnfItemA.gameObject.SetActive(true);
			trnfHero.gameObject.SetActive(false);
			UISprite uiSpr = (trnfItemA.GetComponent<UISprite>());
			UILabel uiLbl = (trnfItemA.Find("Label").GetComponent<UILabel>());

			uiSpr.spriteName = "jewel";
			uiLbl.text = dropItemVO.ItemName + " " + dropItemVO.ItemCount;
		}
		else if(dropItemVO.ItemCode >= 10200 && dropItemVO.ItemCode <= 10205)
		{
			//チケット
			trnfItemA.gameObject.SetActive(true);
			trnfHero.gameObject.SetActive(false);
			UISprite uiSpr = (trnfItemA.GetComponent<UISprite>());
			UILabel uiLbl = (trnfItemA.Find("Label").GetComponent<UILabel>());

			uiSpr.spriteName = "result_ticket" + dropItemVO.ItemCode%10;
			uiLbl.text = dropItemVO.ItemName;
		}
		else
		{
			//その他のアイテム
			trnfItemA.gameObject.SetActive(true);
			trnfHero.gameObject.SetActive(false);
			UISprite uiSpr = (trnfItemA.GetComponent<UISprite>());
			UILabel uiLbl = (trnfItemA.Find("Label").GetComponent<UILabel>());
			switch(dropItemVO.ItemCode)
			{
			case 0:
				if(dropItemVO.ItemCount > 0)
				{
					uiSpr.spriteName = "gold";
					uiLbl.text = dropItemVO.ItemName + " " + dropItemVO.ItemCount;
				}
				else
				{
					uiSpr.spriteName = "result_fail";
					uiLbl.text = string.Empty;
				}
				break;
			}
		}
	}

	/// <summary>
	/// Change Drop Item Background
	/// </summary>
	private void ChangeDropItemBackground(Transform trnfItem, bool bBack)
	{
		// True resets the card to its back and hides both faces; false shows the front only.
		UISprite uiBg = trnfItem.GetComponent<UISprite>();
		if(bBack)
		{
			uiBg.spriteName = "card_back";
			(trnfItem.Find("Img")).gameObject.SetActive(false);
			(trnfItem.Find("Hero")).gameObject.SetActive(false);
		}
		else
		{
			uiBg.spriteName = "card_front";
		}
	}
	
	/// <summary>
	/// Area code from the failed result, stored by OpenAlert so ContinuePlay charges the price that
	/// was shown.
	/// </summary>
	private int m_nAreaCd;
	
	/// <summary>
	/// 続けるがある
	/// </summary>
	private void OpenAlert(int nAreaCd)
	{
		m_nAreaCd = nAreaCd;
		
		// The diamond price is written on the continue button before the prompt opens.
		int nDiaCost = GetConintuePlayDiaAcount(nAreaCd);
		(m_trnfAlert.Find("Bg/Sprite/ButtonContinue/Label").GetComponent<UILabel>()).text = "x" + nDiaCost.ToString();
		(m_trnfAlert).gameObject.SetActive(true);
	}
	
	/// <summary>
	/// Continue price by area: 3, 4, 5, 7, 10, and 12 for area 6, or 15 on its dungeons 5, 10 and
	/// 15. Unknown area codes return 0.
	/// </summary>
	private int GetConintuePlayDiaAcount(int nAreaCd)
	{
		int nResult = 0;
		switch(nAreaCd)
		{
			case 1:
				nResult = 3;
			break;
			case 2:
				nResult = 4;
			break;
			case 3:
				nResult = 5;
			break;
			case 4:
				nResult = 7;
			break;
			case 5:
				nResult = 10;
			break;
			case 6:
				nResult = 12;
				if(CGameProxy.Instance.CurrentDungeonCode == 5 || CGameProxy.Instance.CurrentDungeonCode == 10 || CGameProxy.Instance.CurrentDungeonCode == 15)
				{
					nResult = 15;
				}
			break;
		}
		return nResult;
	}

	public void CloseAlert2()
	{
		(transform.Find("PanelAcq").gameObject).SetActive(false);
	}
	
	/// <summary>
	/// 続けるがある
	/// </summary>
	public void CloseAlert()
	{
		(m_trnfFailure.Find("Sprite")).gameObject.SetActive(false);
		(m_trnfAlert).gameObject.SetActive(false);

		// Giving up on continuing hides the prompt and shows PanelAcq with the wings returned.
		// That is 1, or 2 with another sprite on area 6 dungeons 5, 10 and 15.
		Transform trnfAcq = transform.Find("PanelAcq/Bg");
		(transform.Find("PanelAcq").gameObject).SetActive(true);
		
		(trnfAcq.Find("Tit/Label").GetComponent<UILabel>()).text = "返却ウィング";

		(trnfAcq.Find("Sprite/Img").GetComponent<UISprite>()).spriteName = "shop_25";
		((trnfAcq.Find("Sprite/Cnt")).GetComponent<UILabel>()).text = 1.ToString();
		((trnfAcq.Find("Sprite/Label")).GetComponent<UILabel>()).text = "クリアを諦めると\nウィングが返却されます。";
		
		if(CGameProxy.Instance.CurrentAreaCode == 6)
		{
			int nCurDun = CGameProxy.Instance.CurrentDungeonCode;
			if(nCurDun == 5 || nCurDun == 10 || nCurDun == 15)
			{
				(trnfAcq.Find("Sprite/Img").GetComponent<UISprite>()).spriteName = "shop_21";
				((trnfAcq.Find("Sprite/Cnt")).GetComponent<UILabel>()).text = 2.ToString();
			}
		}
		
		// The popup button is switched from the level-up handler to CloseAlert2, which only hides
		// the panel.
		UIButton uiBtn = (trnfAcq.Find("Button")).GetComponent<UIButton>();
		EventDelegate.Remove(uiBtn.onClick,OpenAcntLevelUp);
		EventDelegate.Add(uiBtn.onClick,CloseAlert2);
			
		// ボタンが使えるに
		(m_trnfFailure.Find("ButtonGomap").GetComponent<UIButton>()).isEnabled = true;
		(m_trnfFailure.Find("ButtonReplay").GetComponent<UIButton>()).isEnabled = true;
		(m_trnfFailure.Find("ButtonPrev").GetComponent<UIButton>()).isEnabled = true;

        // The failure panel's buttons are enabled here, after the prompt is answered, and the SDK
        // placement for a failure fires.
        CSDKPlugin.TapjoyPlacement("Dungeon Fail");
		
		// Same guide triggers as DisplayGameResult, read from the stored result array.
		if(m_sRsltArr[16] == "1")
		{
			if(m_sRsltArr[0] == "1" && m_sRsltArr[1] == "13" && CGameProxy.Instance.Missions[3] == "N")
			{
				OpenMission(3);
			}
			if(m_sRsltArr[0] == "1" && m_sRsltArr[1] == "7" && CGameProxy.Instance.Missions[1] == "N")
			{
				OpenMission(1);
			}
			if(m_sRsltArr[0] == "1" && m_sRsltArr[1] == "15" && CGameProxy.Instance.Missions[2] == "N")
			{
				OpenMission(2);
			}
		}
	}
	
	//ダイヤを使い続けるプレイ
	public void ContinuePlay()
	{
		// Uses the price for the area stored by OpenAlert; too few diamonds raises an alert before
		// the guard is touched.
		int nDiaCost = GetConintuePlayDiaAcount(m_nAreaCd);
		if(CGameProxy.Instance.Diamond < nDiaCost)
		{
			Alert("ダイヤが不足しています。");
			return;
		}
		
		// The first press clears the flag; further presses return until the finish handler sets it
		// again.
		if(m_bConBtn)
		{
			m_bConBtn = false;
		}
		else
		{
			return;
		}
		
		// Subscribes before requesting, so the finish event reaches ContinuePlayFinishHandler.
		CGameProxy.Instance.ContinuePlayFinish += new CGameProxy.ContinuePlayFinishDelegate(ContinuePlayFinishHandler);
		CGameProxy.Instance.ContinuePlayDia();
	}
	
	private void ContinuePlayFinishHandler()
	{
		// Unsubscribes, hides the prompt, failure panel and background, revives the player, then
		// accepts continue presses again.
		CGameProxy.Instance.ContinuePlayFinish -= new CGameProxy.ContinuePlayFinishDelegate(ContinuePlayFinishHandler);
		
		((m_trnfAlert).gameObject).SetActive(false);
		(m_trnfFailure.gameObject).SetActive(false);
		(m_panelBg.gameObject).SetActive(false);

        CPlayer player = GameObject.Find("Player").GetComponent<CPlayer>();
        player.Revive();
		
		m_bConBtn = true;
	}
	
	public void Attack()
	{
        CPlayer player = GameObject.Find("Player").GetComponent<CPlayer>();
        player.Attack();
	}
	
	/// <summary>
	/// Hides the finishing tween's object and rewinds it. The tween plays again from the start once
	/// something reactivates the object.
	/// </summary>
	public void ResetTweener3()
	{
		(UITweener.current.gameObject).SetActive(false);

		UITweener.current.ResetToBeginning();
		UITweener.current.enabled = true;
	}
	
	public void ResetTweener()
	{		
		// Hides the success panel's Ruler and rewinds its tween, so the next DisplayGameResult
		// replays it.
		UITweener tr = (m_trnfSuceess.Find("Ruler")).GetComponent<UITweener>();
		(tr.gameObject).SetActive(false);

		tr.ResetToBeginning();
		tr.enabled = true;
	}
	
	public void ResetTweener2()
	{
		// Rewinds the position and scale tweens on the object whose tween just finished, and hides
		// it.
		Transform trnfEffect = UITweener.current.transform;
		(trnfEffect.gameObject).SetActive(false);
		
		TweenPosition tr = trnfEffect.GetComponent<TweenPosition>();
		tr.ResetToBeginning();
		tr.enabled = true;
		
		TweenScale tr2 = trnfEffect.GetComponent<TweenScale>();
		tr2.ResetToBeginning();
		tr2.enabled = true;
	}
	
	public void ResetTweener4()
	{		
		Transform trnfEffect = UITweener.current.transform;
		(trnfEffect.gameObject).SetActive(false);
		
		// Needs two TweenScale components on the object; [0] and [1] follow component order.
		TweenScale tr = trnfEffect.GetComponents<TweenScale>()[0];
		tr.ResetToBeginning();
		tr.enabled = true;
		
		TweenScale tr2 = trnfEffect.GetComponents<TweenScale>()[1];
		tr2.ResetToBeginning();
		tr2.enabled = true;
		
		TweenAlpha tr3 = trnfEffect.GetComponent<TweenAlpha>();
		tr3.ResetToBeginning();
		tr3.enabled = true;
	}

	/// <summary>
	/// 閉じる
	/// </summary>
	public void ClosePanelClear()
	{
		(transform.Find("GameTextPanel/PanelClear")).gameObject.SetActive(false);
	}
	
	/// <summary>
	/// Alert
	/// </summary>
	private void Alert(string sMsg)
	{
		(m_trnfAlrt.gameObject).SetActive(true);
		
		// Alert and the four-argument OpenConfirm share this panel and its label, so an alert
		// shown over a prompt replaces the prompt's text.
		UILabel msg = ((m_trnfAlrt.Find("Bg/Sprite/Label")).GetComponent<UILabel>());
		msg.text = sMsg;
	}
	
	/// <summary>
	/// Alert Close
	/// </summary>
	public void AlertClose()
	{
		(m_trnfAlrt.gameObject).SetActive(false);
	}
	
	/// <summary>
	/// キャラクター　交代ボタンを押した時
	/// </summary>
	public void ChangeCharacters()
	{
		//プレイヤー
		CPlayer player = GameObject.Find("Player").GetComponent<CPlayer>();
		// A result above -1 hides the Change button.
		int nResult = player.ChangeCharactersButton();
		if(nResult > -1)
		{
			((transform.Find("Panel/Change")).gameObject).SetActive(false);
		}
	}

	public void FinishResultMessage()
	{
		CPlayer player = GameObject.Find("Player").GetComponent<CPlayer>();
		player.FinishResultMessage();
	}
	
	public void OpenRewardPopup(string[] sArr, int nAreaNum, int nAlarm)
	{
		m_nAlarm = nAlarm;
		
		// Defaults the selection to 0 until the player picks or the countdown runs out.
		CGameProxy.Instance.RewardsSelectedIndex = 0;
		
		m_sArr = sArr;
		m_nAreaNum = nAreaNum;
		
		// 満席
		if(CGameProxy.Instance.MaxSlot <= CGameProxy.Instance.HeroList.Count)
		{
			// Records whether the hero list had filled MaxSlot; DisplayPlayResult uses it later.
			m_bFull = true;
		}
		else
		{
			m_bFull = false;
		}
			
		CDungeonVO curDungeon = CGameProxy.Instance.GetCurrentDungeon();
		
		// Panel の表示
		(m_panelBg.gameObject).SetActive(true);
		// Item2 shows the reward item from the proxy right away; Item1 is the card that flips
		// after a choice.
		Transform trnfItem = m_trnfRwdSprt.Find("Item2");
		DisplaySetItem(trnfItem,CGameProxy.Instance.GetShowRewardsItem());
		
        (m_trnfRwdSprt.parent.gameObject).SetActive(true);

		// Started by name, so SelectSet and SelectRandom can stop it with
		// StopCoroutine("StartCountDown").
		StartCoroutine("StartCountDown");
	}
	
	private IEnumerator StartCountDown()
	{
		UILabel uiLbl = (m_trnfRwdSprt.Find("Time").GetComponent<UILabel>());
		// The label reads 9 after one second down to 0 after ten, then clears and picks SelectSet
		// automatically.
		int nCnt = 9;
		for(int i = 0; i < 10; i++)
		{
			yield return new WaitForSeconds(1.0f);
			uiLbl.text = (nCnt-i).ToString();
		}
		
		uiLbl.text = string.Empty;
		
		SelectSet();
	}
	
	public void SelectSet()
	{
		// Records index 0 for DisplayPlayResult and flips Item1 showing DropItemList[2].
		CGameProxy.Instance.RewardsSelectedIndex = 0;
		
		// Stops the countdown; StopCoroutine by string works because it was started by string.
		StopCoroutine("StartCountDown");
		
		m_nSelRewd = 2;
		
		Transform trnfItem = m_trnfRwdSprt.Find("Item1");
		Transform trnfItem2 = m_trnfRwdSprt.Find("Item2");
		(trnfItem.GetComponent<BoxCollider>()).enabled = false;
		(trnfItem2.GetComponent<BoxCollider>()).enabled = false;
		
		CDungeonVO curDungeon = CGameProxy.Instance.GetCurrentDungeon();
		CDropItemVO dropItemVO = curDungeon.DropItemList[2];
		DisplayDropItem(trnfItem,dropItemVO);
		// bSel false: a miss entry gets the reward effect rather than the fail effect.
		StartCoroutine(this.RotationRewardsItem(trnfItem,dropItemVO,false));
	}
	
	public void SelectRandom()
	{
		// Records index 1 and flips Item1 showing DropItemList[1]; bSel true lets a miss show the
		// fail effect.
		CGameProxy.Instance.RewardsSelectedIndex = 1;
		
		StopCoroutine("StartCountDown");

		m_nSelRewd = 1;
		
		Transform trnfItem = m_trnfRwdSprt.Find("Item1");
		Transform trnfItem2 = m_trnfRwdSprt.Find("Item2");
		(trnfItem.GetComponent<BoxCollider>()).enabled = false;
		(trnfItem2.GetComponent<BoxCollider>()).enabled = false;
		
		CDungeonVO curDungeon = CGameProxy.Instance.GetCurrentDungeon();
		CDropItemVO dropItemVO = curDungeon.DropItemList[1];
		DisplayDropItem(trnfItem,dropItemVO);
		StartCoroutine(this.RotationRewardsItem(trnfItem,dropItemVO,true));
	}
	
	/// <summary>
	/// Same flip as RotationDropItem but for one card. After 180 degrees it starts the OK-button
	/// delay and chooses the effect on Item plus m_nSelRewd.
	/// </summary>
	private IEnumerator RotationRewardsItem(Transform trnf, CDropItemVO dropItemVO,bool bSel)
	{
		while(true)
		{
			trnf.eulerAngles = new Vector3(0, trnf.eulerAngles.y + m_fSpeed, 0);
			// At 180 the card and its children are set back to 0 degrees so the face is not
			// mirrored.
			if(trnf.eulerAngles.y >= 180)
			{
				trnf.eulerAngles = new Vector3(0, 0, 0);
				trnf.Find("Hero").eulerAngles = new Vector3(0, 0, 0);
				trnf.Find("Img").eulerAngles = new Vector3(0, 0, 0);
				
				m_player.PlayEffectSound(m_auItem);
				
				break;
			}
			else if(trnf.eulerAngles.y >= 90)
			{
				UISprite uiBg = trnf.GetComponent<UISprite>();
				// The face is swapped in once, as the rotation passes 90 degrees.
				if(uiBg.spriteName == "card_back")
				{
					uiBg.spriteName = "card_front";
										
					//ヒーローを獲得する場合
					if(dropItemVO.ItemCode > 0 && dropItemVO.ItemCode < 10000 )
					{
						(trnf.Find("Hero")).gameObject.SetActive(true);
					}
					else
					{
						(trnf.Find("Img")).gameObject.SetActive(true);
					}
				}
			}
			
			yield return new WaitForSeconds(0.02f);
		}
		
		// Started before the effect is chosen; the reward is claimed after the 1 s wait whatever
		// the outcome.
		StartCoroutine("AfterSelectRewardItem");
		
		Transform trnfItem = m_trnfRwdSprt.Find("Item" + m_nSelRewd);
		//アイテム
		if(dropItemVO.ItemCode == 0 && dropItemVO.ItemCount == 0)
		{
			if(bSel)
			{
				m_player.PlayEffectSound(m_auSelRewdsFail);
				((trnfItem.Find("result_fail_FX_00")).gameObject).SetActive(true);
				(m_trnfRwdSprt.Find("Des").GetComponent<UILabel>()).text = "残念、はずれ(>_<)";
			}
			else
			{
				m_player.PlayEffectSound(m_auSelRewds);
				((trnfItem.Find("result_reward_FX")).gameObject).SetActive(true);
				(m_trnfRwdSprt.Find("Des").GetComponent<UILabel>()).text = "報酬を獲得しました。";
			}
		}
		else
		{
			m_player.PlayEffectSound(m_auSelRewds);
			((trnfItem.Find("result_reward_FX")).gameObject).SetActive(true);
			(m_trnfRwdSprt.Find("Des").GetComponent<UILabel>()).text = "報酬を獲得しました。";
		}
	}
	
	private IEnumerator AfterSelectRewardItem()
	{
		// After 1 s the reward is claimed through the proxy, the timer is hidden and the OK button
		// shown.
		yield return new WaitForSeconds(1.0f);
		
		CGameProxy.Instance.ReceiveRewardsItem();
		
		(m_trnfRwdSprt.Find("Time").gameObject).SetActive(false);
		(m_trnfRwdSprt.Find("ButtonOK").gameObject).SetActive(true);
	}
	
	/// <summary>
	/// 報酬ポップアップを閉じる
	/// </summary>
	public void CloseRewardsItemPopup()
	{
		// Clears the second reward before drawing the result, so the result shows one item.
		CGameProxy.Instance.OtherRewardsitem = null;
		
		(m_trnfRwdSprt.parent.gameObject).SetActive(false);
		
		// Draws the result with the arguments OpenRewardPopup stored, then refreshes the HUD gold
		// label.
		DisplayPlayResult(m_sArr, m_nAreaNum, m_nAlarm);
		
		UILabel uiLblGold2 = (transform.Find("Panel/Gold/Label").GetComponent<UILabel>());
		uiLblGold2.text = CGameProxy.Instance.CurrentGold.ToString("###,##0");
	}
	
	public void ReceiveAnotherItem()
	{
		// A second reward needs at least 10 diamonds.
		if(CGameProxy.Instance.Diamond < 10)
		{
			Alert("ダイヤが不足しています。");
			return;
		}
	
		// The proxy claims the second reward; the result is then drawn with the stored arguments.
		CGameProxy.Instance.ReceiveAnotherRewardsItem();
		
		(m_trnfRwdSprt.parent.gameObject).SetActive(false);
		
		DisplayPlayResult(m_sArr, m_nAreaNum, m_nAlarm);
		
		UILabel uiLblGold2 = (transform.Find("Panel/Gold/Label").GetComponent<UILabel>());
		uiLblGold2.text = CGameProxy.Instance.CurrentGold.ToString("###,##0");
	}
	
	public void OnPress(bool val)
	{
	}
	
	public void Summon()
	{
        CPlayer player = GameObject.Find("Player").GetComponent<CPlayer>();
        player.Summon();
	}
	
	public void GoOpenEnchant()
	{
		//プレイヤー
		CPlayer player = GameObject.Find("Player").GetComponent<CPlayer>();
		
		// Index of the active hero in TeamList: 0 if the first matches, 1 if the second, and 2
		// otherwise, including when none match.
		int nHeroIndex = 0;
		if(CGameProxy.Instance.TeamList[0].HeroNo != player.Hero.HeroNo)
		{
			if(CGameProxy.Instance.TeamList[1].HeroNo == player.Hero.HeroNo)
			{
				nHeroIndex = 1;
			}
			else
			{
				nHeroIndex = 2;
			}
		}
		
		// Switches to the menu music before leaving; it plays only with BGM "Y".
		GameObject.Find("GameController").audio.clip = (AudioClip)CGameProxy.Instance.GetAssetBundle("Sounds001.unity3d").Load("001_main_bgm_003", typeof(AudioClip));		
		//裏BGMの再生
		if(CGameProxy.Instance.BGM == "Y")
		{
			(GameObject.Find("GameController").audio).Play();
		}
		
		// TeamPopupNo 1 opens the team scene on enhancement, with "main" as the scene to return
		// to.
		CGameProxy.Instance.TeamPopupNo = 1;
		CGameProxy.Instance.DirHeroIndex = nHeroIndex;
		CGameProxy.Instance.PreviousSceneName = "main";
		CGameProxy.Instance.ExeLoadLevelAsync("team");
	}
	
	public void GoOpenEquipment()
	{
		//プレイヤー
		CPlayer player = GameObject.Find("Player").GetComponent<CPlayer>();
		
		int nHeroIndex = 0;
		if(CGameProxy.Instance.TeamList[0].HeroNo != player.Hero.HeroNo)
		{
			if(CGameProxy.Instance.TeamList[1].HeroNo == player.Hero.HeroNo)
			{
				nHeroIndex = 1;
			}
			else
			{
				nHeroIndex = 2;
			}
		}
		
		GameObject.Find("GameController").audio.clip = (AudioClip)CGameProxy.Instance.GetAssetBundle("Sounds001.unity3d").Load("001_main_bgm_003", typeof(AudioClip));		
		//裏BGMの再生
		if(CGameProxy.Instance.BGM == "Y")
		{
			(GameObject.Find("GameController").audio).Play();
		}
		
		// Same as GoOpenEnchant, but TeamPopupNo 2 opens equipment.
		CGameProxy.Instance.TeamPopupNo = 2;
		CGameProxy.Instance.DirHeroIndex = nHeroIndex;
		CGameProxy.Instance.PreviousSceneName = "main";
		CGameProxy.Instance.ExeLoadLevelAsync("team");
	}
	
	public void CloseLevelUpPanel()
	{
    	// Closing the level-up panel continues the chain: ROD rewards first (their close opens the
    	// alarm), otherwise the alarm directly.
    	Transform trnfPnlLvlUp = transform.Find("GameTextPanel/PanelLevelUp");
    	(trnfPnlLvlUp.gameObject).SetActive(false);
		
		if(m_sROD == "Y")
		{
			OpenRODRewards();
		}
		else if(m_nAlarm > 0)
		{
			OpenAlarm();
		}
	}
	
	/// <summary>
	/// Open Confirm
	/// </summary>
	public void OpenConfirm(string sMsg,int nSceneNo,EventDelegate.Callback yesDelegate,EventDelegate.Callback noDelegate)
	{
		// Adds the handlers to the yes and no buttons without removing older ones, so the matching
		// CloseConfirm must be given the same pair to detach them. nSceneNo is not read.
		Transform trnfBtn = transform.Find("PanelAlert/Bg/Sprite");
		UILabel uiLbl = (trnfBtn.Find("Label").GetComponent<UILabel>());
		uiLbl.text = sMsg;

		(trnfBtn.Find("Button230")).gameObject.SetActive(false);

		(trnfBtn.Find("ButtonNo")).gameObject.SetActive(true);
		UIButton uiBtn = (trnfBtn.Find("ButtonNo")).GetComponent<UIButton>();
		EventDelegate.Add(uiBtn.onClick,noDelegate);
		
		(trnfBtn.Find("ButtonYes")).gameObject.SetActive(true);
		uiBtn = (trnfBtn.Find("ButtonYes")).GetComponent<UIButton>();
		EventDelegate.Add(uiBtn.onClick,yesDelegate);
		
		// The panel root is two levels above Bg/Sprite, the same PanelAlert object that Alert
		// uses.
		trnfBtn.parent.parent.gameObject.SetActive(true);
	}
	
	/// <summary>
	/// Close Confirm
	/// </summary>
	public void CloseConfirm(EventDelegate.Callback yesDelegate,EventDelegate.Callback noDelegate)
	{
		// Restores the single button, hides yes/no and the panel, then detaches the delegates
		// passed in.
		Transform trnfBtn = transform.Find("PanelAlert/Bg/Sprite");
		(trnfBtn.Find("Button230")).gameObject.SetActive(true);
		(trnfBtn.Find("ButtonNo")).gameObject.SetActive(false);
		(trnfBtn.Find("ButtonYes")).gameObject.SetActive(false);
		
		trnfBtn.parent.parent.gameObject.SetActive(false);
		
		UIButton uiBtn = (trnfBtn.Find("ButtonNo")).GetComponent<UIButton>();
		EventDelegate.Remove(uiBtn.onClick,noDelegate);

		uiBtn = (trnfBtn.Find("ButtonYes")).GetComponent<UIButton>();
		EventDelegate.Remove(uiBtn.onClick,yesDelegate);
	}
	
	/// <summary>
	/// Hides the alarm panel; the handler stays attached, and OpenAlarm removes it before adding it
	/// again.
	/// </summary>
	public void CloseAlarm()
	{
		(transform.Find("PanelAlarm")).gameObject.SetActive(false);
	}
}
