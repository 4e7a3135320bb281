/*
 * Runs a scripted tutorial as a step counter: each ProcessTutorial call raises m_nStep by one and
 * runs that step's action, such as a message, an arrow, spawned monsters, a player move or a
 * completion effect. Steps advance from world taps in Update, from the UI controller's buttons and
 * from the StartAttack coroutine. Start must run before the first step, because it resolves the UI
 * controller, the player, the prefabs and the sounds that the steps use. Step 12 freezes game
 * time, and UseSkill at step 15 restores it.
 */
using UnityEngine;
using System.Collections;

public class CTutoStageController : MonoBehaviour
{
	private int m_nStep;

	public int Step
	{
		get { return m_nStep; }
	}


	private CTutoUIController	m_uiCtrl;
	private CTutoPlayer			m_player;

	private Transform			m_trnfMonPrf;
	private Transform			m_trnfEffPrf;

	private AudioClip			m_auCmpl;

	void Start()
	{
		m_uiCtrl		= GameObject.Find( "UI Root" ).GetComponent< CTutoUIController >();
		m_player		= GameObject.FindWithTag( "Player" ).GetComponent< CTutoPlayer >();

		m_trnfMonPrf	= Resources.Load( "TutoMonster", typeof( Transform ) ) as Transform;

		m_trnfEffPrf	= CGameProxy.Instance.GetAssetBundle( "Effects001.unity3d" ).Load( "rpmfx_buff01_red", typeof( Transform ) ) as Transform;

		AssetBundle abSnd = CGameProxy.Instance.GetAssetBundle( "Sounds001.unity3d" );

		m_auCmpl	= abSnd.Load( "001_tutorial_complite_001", typeof( AudioClip ) ) as AudioClip;

		GameObject.Find( "GameController" ).audio.clip	= abSnd.Load( "001_tutorial_bg_001", typeof( AudioClip ) ) as AudioClip;	
		GameObject.Find( "GameController" ).audio.Play();
	}

	void Update()
	{
		// The hoveredObject check keeps a release over an NGUI widget from also hit-testing the
		// world.
		if( Input.GetMouseButtonUp( 0 ) && UICamera.hoveredObject == null )
		{
			Ray ray	= Camera.main.ScreenPointToRay( Input.mousePosition );
			RaycastHit hit;
			
			if( Physics.Raycast( ray, out hit, 100.0f ) )
			{
				// Colliders sit on child objects, so the tap is matched by the parent's name or
				// tag.
				if( hit.collider.transform.parent.name == "Arrow1" )
				{
					ProcessTutorial();
				}
				else if( hit.collider.transform.parent.name == "Arrow2" )
				{
					// Arrow2 only appears through DisplayPortal at step 24, so this tap leads to
					// step 25, the move to the portal.
					if( m_nStep == 24 )
					{
						ProcessTutorial();
					}
				}
				else if( hit.collider.transform.parent.tag == "Monster" )
				{
					// Step 7 spawned the first monster, and tapping it advances to step 8, which
					// attacks.
					if( m_nStep == 7 )
					{
						ProcessTutorial();
					}
				}
			}
		}
	}

	public void ProcessTutorial()
	{
		// The increment comes first, so the first call runs case 1. Counts above 26 match no case
		// and do nothing.
		++m_nStep;

		switch( m_nStep )
		{
			case 1:
				m_uiCtrl.DisplayMessage( "[6A3409]やっほー！私はアシスタントのベティだよ、よろしくね！ [E50000]フリフオールスターズ【FAS】[-]の世界へようこそ！" );
				break;

			case 2:
				m_uiCtrl.DisplayMessage( "[6A3409]これから、この世界で最も基本的な[E50000]戦い方[-]を教えてあげるね！" );
				break;

			case 3:
				m_uiCtrl.DisplayMessage( "[6A3409]まずは[E50000]移動[-]をしてみよう！目標地点をタッチすると移動することができるよ。" );
				break;

			case 4:
				m_uiCtrl.DisplayTopMessage( "矢印の地点をタッチして、移動してみよう。", true );
				// DisplayArrow reads m_nStep, so it must run after the increment.
				DisplayArrow();
				break;

			case 5:
				DisplayArrow();

				// Arrow1 was hidden on the line above, before the player walks to the marked
				// point.
				m_player.MoveTo( new Vector3( 68.12373f, 2.8f, 44.08268f ) );
				break;

			case 6:
				m_uiCtrl.DisplayMessage( "[6A3409]次は攻撃の仕方ね。攻撃したいモンスターを[E50000]タッチ[-]すると攻撃ができるよ。" );
				break;

			case 7:
				GenerateMonster( 100114, new Vector3( 71.05872f, 2.8f, 52.18506f ) );
				m_uiCtrl.DisplayTopMessage( "モンスターをタッチして攻撃してみよう。", true );
				DisplayArrow();
				break;
				
			case 8:
				DisplayArrow();

				m_player.AttackMonster();
				break;
				
			case 9:
				FinishMission();
				break;

			case 10:
				m_uiCtrl.DisplayMessage( "[6A3409]下の[E50000]攻撃（剣のマーク）ボタン[-]を使えば一番近くにいるモンスターに攻撃ができるよ。" );
				break;

			case 11:
				m_uiCtrl.DisplayTopMessage( "攻撃ボタンをタッチしてみよう。", true );
				GenerateMonsters();
				m_uiCtrl.DisplayAttack();
				break;
				
			case 12:
				// The coroutine is started by name, so StopCoroutine("StartAttack") can stop it.
				StartCoroutine( "StartAttack" );
				break;
				
			case 13:
				// An empty text with false slides the top banner back out.
				m_uiCtrl.DisplayTopMessage( string.Empty, false );
				m_uiCtrl.DisplayMessage( "[6A3409]モンスターがたくさん！こんな時はヒーローが持つ強力な[E50000]ヒーロースキル[-]を使ってみて。" );
				break;

			case 14:
				m_uiCtrl.DisplayUseSkill();
				m_uiCtrl.DisplayTopMessage( "スキルボタンをタッチしてみよう。", true );
				break;

			case 15:
				// Step 15 restores the time scale that StartAttack set to zero before the skill
				// runs.
				UseSkill();
				break;

			case 16:
				FinishMission();
				break;

			case 17:
				m_uiCtrl.DisplayMessage( "[6A3409]やったね、モンスターを倒せたよ！" );
				break;

			case 18:
				m_uiCtrl.DisplayOnButton( true );
				m_uiCtrl.DisplayMessage( "[6A3409]中央にある大きな[E50000]ボタン[-]をタッチするだけでも簡単に戦えちゃうから利用してみてね。" );
				break;

			case 19:
				m_uiCtrl.DisplayOnButton( false );
				m_uiCtrl.DisplayMessage( "[6A3409]HPが少なくなったヒーローは、[E50000]左上の他のヒーローをタッチ[-]してみて。待機しているヒーローは徐々にHPが回復するよ。" );
				break;

			case 20:
				m_uiCtrl.DisplayTopMessage( "他のヒーローをタッチしてチェンジしてみよう。", true );
				m_uiCtrl.DisplayHeroes();
				break;

			case 21:
				m_player.ChangeCharacterHandler();
				break;

			case 22:
				FinishMission();
				break;

			case 23:
				m_uiCtrl.DisplayMessage( "[6A3409]さあ、全ての準備ができたから、本番に入ってみよう！[E50000]ポータルをタッチして[-]移動してね。" );
				break;

			case 24:
				m_uiCtrl.DisplayPortal();
				m_uiCtrl.DisplayTopMessage( "ポータル地点をタッチして移動してみよう。", true );
				break;
			
			case 25:
				m_player.MoveTo( new Vector3( 79.52661f, 2.8f, 71.44942f ) );
				break;

			case 26:
				CGameProxy.Instance.GetDungeonStageList2( 0, 1 );
				break;
		}
	}

	/// <summary>
	/// Shows or hides the arrow for the current step. Steps 4 and 5 toggle Arrow1, steps 7 and 8
	/// toggle Arrow3, and any other step does nothing.
	/// </summary>
	private void DisplayArrow()
	{
		if( m_nStep == 4 )
		{
			GameObject.Find( "Stage" ).transform.Find( "Arrow1" ).gameObject.SetActive( true );
		}
		else if( m_nStep == 5 )
		{
			GameObject.Find( "Stage" ).transform.Find( "Arrow1" ).gameObject.SetActive( false );
		}
		else if( m_nStep == 7 )
		{
			GameObject.Find( "Stage" ).transform.Find( "Arrow3" ).gameObject.SetActive( true );
		}
		else if( m_nStep == 8 )
		{
			GameObject.Find( "Stage" ).transform.Find( "Arrow3" ).gameObject.SetActive( false );
		}
	}

	/// <summary>
	/// Shows the completion animation and plays the completion sound once through the main camera's
	/// AudioSource.
	/// </summary>
	public void FinishMission()
	{
		m_uiCtrl.FinishMission();

		Camera.main.audio.PlayOneShot( m_auCmpl );
	}

	/// <summary>
	/// Spawns one monster from the code's data at v3: it places a buff effect that is destroyed
	/// after 3 seconds and hands the positioned record to the new CTutoMonster.
	/// </summary>
	private void GenerateMonster( int nMonCd, Vector3 v3 )
	{
		CMonsterVO mon	= CGameProxy.Instance.GetMonster( nMonCd ).Clone();
		mon.Position	= v3;
		
		Transform trnfEff	= Instantiate( m_trnfEffPrf, mon.Position, Quaternion.identity ) as Transform;
		Destroy( trnfEff.gameObject, 3f );
		
		Transform trnfMon	= Instantiate( m_trnfMonPrf, mon.Position, Quaternion.identity ) as Transform;
		CTutoMonster tutoMon	= trnfMon.GetComponent< CTutoMonster >();
		tutoMon.Monster			= mon;
	}

	// 튜토리얼용 몬스터 생성
	private void GenerateMonsters()
	{
		GenerateMonster( 100115, new Vector3( 77.1033f, 2.8f, 65.84565f ) );
		GenerateMonster( 100116, new Vector3( 75.84139f, 2.8f, 70.44402f ) );
		GenerateMonster( 100116, new Vector3( 79.10152f, 2.8f, 69.81888f ) );
		GenerateMonster( 100116, new Vector3( 81.43213f, 2.8f, 67.3773f ) );
	}

	/// <summary>
	/// WaitForSeconds uses scaled time, so the 3-second wait runs before the freeze. The freeze
	/// then holds until UseSkill sets timeScale back to 1. The ProcessTutorial call moves to step
	/// 13.
	/// </summary>
	private IEnumerator StartAttack()
	{
		m_player.AttackMonster();

		yield return new WaitForSeconds( 3f );

		Time.timeScale	= 0;

		ProcessTutorial();
	}

	public void UseSkill()
	{
		Time.timeScale	= 1;

		m_player.UseSkillHandler();
	}
}
