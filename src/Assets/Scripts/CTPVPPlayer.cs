/*
 * Runs one player-side hero in a team PvP match: it builds the hero model and HP bar, walks it
 * with a NavMeshAgent toward opponents tagged "Monster", and drives the Animator through attack,
 * skill, stun and death states. Update acts as a per-frame state machine over two targets, a
 * normal attack target and a skill target, while coroutines handle retargeting (GoNext), periodic
 * auto-skill picks, damage-over-time ticks, crowd-control timers and buff expiry. Animation
 * callbacks from the base class (AttackHandler, SkillAttackHandler, AnimationEffectHandler,
 * AnimationEndHandler) deliver the actual hits and close out skills. Incoming hits arrive through
 * Damaged and SkillDamaged, which apply a defence formula, spawn floating numbers and end in
 * DamageProcess for death and UI updates. The Hero setter must run before StartPlayGame, because
 * both rely on the hero data and the spawned model.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Overrides five CCharacter handlers (SkillAttackHandler, PlaySoundHandler,
/// AnimationEffectHandler, AttackHandler, AnimationEndHandler), which are called from outside this
/// class; everything else is driven by Unity callbacks and coroutines started by name, so
/// StopCoroutine calls by name can cancel them.
/// </summary>
public class CTPVPPlayer : CCharacter
{
	/// <summary>
	/// Tag that marks a live opponent. Every targeting and hit check compares against it, so an
	/// opponent whose tag changes stops being chased, hit or found.
	/// </summary>
	private const string STR_TARGET = "Monster";

	//	PRIVATE VARIABLE.....
	private Transform m_trnfRoot;
	private UISlider m_slider;

	private Transform m_trnfOwner;
	private Transform m_trnfChar;
	private AssetBundle m_bundleEffs;
	private AssetBundle m_bundleSnds;

	/// <summary>
	/// True until the first auto-skill tick, which then picks a random skill instead of scanning
	/// skills in order; Reset sets it back to true.
	/// </summary>
	private bool m_bStart = true;
	/// <summary>
	/// These flags mirror the Animator booleans IsMove, IsAttack, IsDead, IsDamage and IsFinish,
	/// and every change to them is followed by the matching SetBool call.
	/// </summary>
	private bool m_bMove;
	private bool m_bAttack;
	private bool m_bDead;
	private bool m_bDamage;
	private bool m_bFinish;
	/// <summary>
	/// Starts true, so Update only halts the agent until StartPlayGame clears it. Crowd-control
	/// hits set it again, and while it is set GoNext only resets the movement and attack flags.
	/// </summary>
	public bool m_bStop = true;

	/// <summary>
	/// Holds all stats, the selected skill index, cooldowns and buffs; it is assigned through the
	/// Hero property, which also rebuilds the model.
	/// </summary>
	private CHeroVO m_heroVO;

	private Animator m_animator;
	private NavMeshAgent m_navMeshAgent;
	
	private Transform m_trnfTargetPointerPrf;
	private Transform m_trnfTargetPointer;

	private Transform m_trnfHpBarPrf;
	private Transform m_trnfHpBar;

	//	PUBLIC VARIABLE.....
	public GameObject m_trgtMon;
	/// <summary>
	/// Skill target. Update checks it before m_trgtMon, and once no skill is selected it is moved
	/// into m_trgtMon or handed to GoNext.
	/// </summary>
	public GameObject m_trgtSkMon;

	private Vector3 m_v3TargetPoint;

	/// <summary>
	/// Hashes of the base-layer attack and run states, compared each frame in Update to pick the
	/// animation playback speed.
	/// </summary>
	private int m_nAtkState;
	private int m_nMvState;

	//	EFFECT VARIABLE.....
	//	ATTACK
	private Transform m_trnfAtkEff;
	// HEAL
	private Transform m_trnfHealPrf;

	private Transform m_trnfDmgPrf;
	private Transform m_trnfCrtTxtPrf;

	private Transform m_trnfRunEffPrf;
	private Transform m_trnfRunEff;

	private Transform m_trnfTxtPrf;
	private Transform m_trnfTxt;

	/// <summary>
	/// Set once SkillIdx has been handed to the Animator. It keeps Update from re-sending the
	/// skill, and while it is set a normal-target chase stops the agent instead of walking.
	/// </summary>
	private bool m_bSkill;

	/// <summary>
	/// Durations in seconds for the three stat debuffs; each StartDebuff coroutine reads its value
	/// once, when it starts.
	/// </summary>
	private int m_nDebufAtkTm;
	private int m_nDebufDefTm;
	private int m_nDebufAtkSpdTm;

	private Transform m_trnfDebufAtk;
	private Transform m_trnfDebufDef;
	private Transform m_trnfDebufAtkSpd;

	/// <summary>
	/// Live status-effect objects. The stun, ice, panic and electric-shock ones are counted by
	/// GetStunCount to decide when movement may resume.
	/// </summary>
	private Transform m_trnfPosn;
	private Transform m_trnfBld;
	private Transform m_trnfFire;
	private Transform m_trnfStun;
	private Transform m_trnfIce;
	private Transform m_trnfPanic;
	private Transform m_trnfElcStk;

	/// <summary>
	/// Remaining 0.5 s ticks and damage per tick for poison, bleed and burn. A nonzero count means
	/// the matching Process coroutine is already running.
	/// </summary>
	private int m_nPosnCnt;
	private int m_nPosnDmg;
	private int m_nBldCnt;
	private int m_nBldDmg;
	private int m_nFireCnt;
	private int m_nFireDmg;

	/// <summary>
	/// Stack counts for crowd control: each application adds one, and each finished Process
	/// coroutine removes one.
	/// </summary>
	private int m_nStunCnt;
	private int m_nIceCnt;
	private int m_nPanicCnt;
	private int m_nEShkCnt;

	/// <summary>
	/// Set the first time health falls to half or below, so TakeBreak runs only once.
	/// </summary>
	private bool m_bHalf;

	private Transform m_trnfActPrf;
	/// <summary>
	/// Zero-based slot parsed from the object's name in Start. It selects the owner object, the
	/// spawn x position and the slot reported to the stage on death.
	/// </summary>
	private int m_nSlot;

	private Transform m_trnfChgEffPrf;

	public int SkillIndex;
	/// <summary>
	/// True while the wing buff from SetWing is active. It is exposed through UseSevenSkill and
	/// cleared by StopSevenSkill or on death.
	/// </summary>
	private bool m_bUseSevenSkill;
	private Transform m_trnfWingEff1;
	private Transform m_trnfWingEff2;
	private Transform m_trnfWingBuffEff;
	private Transform m_trnfActEff;

	//	PROPERTY.....
	public CHeroVO Hero
	{
		get { return m_heroVO; }
		set 
		{
			// Both loops are stopped by name before the hero is swapped, so they never run against
			// the old model. StartPlayGame has to be called again to restart them.
			StopCoroutine("GoNext");
			StopCoroutine("PlayAutoSkill");

			m_heroVO = value; 
			// Every hero assigned here gets the same fixed skill move speed, overwriting whatever
			// value it carried.
			m_heroVO.SkillMoveSpeed = 0.3f;

			Init();		
		}
	}

	public GameObject TargetMonster
	{
		get { return m_trgtMon; }
		set { m_trgtMon = value; }
	}

	public GameObject SkillTargetMonster
	{
		get { return m_trgtSkMon; }
		set { m_trgtSkMon = value; }
	}

	//for fixing attack position
	public float ReviseRange
	{
		// Fixed extra reach of 2.0. It plays the same role as the enemy ReviseRange that this
		// class adds to every one of its own range checks.
		get { return 2.0f; }
    }

	public Transform TransformChar
	{
		get { return m_trnfChar; }
	}

	public bool UseSevenSkill
	{
		get { return m_bUseSevenSkill; }
	}

	/// <summary>
	/// Clears damage-over-time state, replaces the character model under this transform, wires the
	/// Animator and agent, places the hero at its slot and shows the HP bar at the hero's current
	/// health ratio.
	/// </summary>
	void Init()
	{
		m_nPosnCnt = 0;
		m_nPosnDmg = 0;
		m_nBldCnt = 0;
		m_nBldDmg = 0;
		m_nFireCnt = 0;
		m_nFireDmg = 0;

		gameObject.tag = "Player";
	
		// Relies on m_nSlot, which Start sets; slot 1 looks up "TPVPPlayer2". Its rotation is
		// copied to this transform after the model is spawned.
		m_trnfOwner = GameObject.Find("TPVPPlayer" + (m_nSlot + 1).ToString()).transform;
		
		// Destroying the previous model means that assigning a new hero replaces the old one
		// instead of stacking two models.
		if( m_trnfChar != null )
		{
			Destroy( m_trnfChar.gameObject );
		}
		
		m_trnfChar = Instantiate( m_heroVO.CharacterPrefab, transform.position, transform.rotation ) as Transform;
		m_trnfChar.parent = transform;
		m_trnfChar.localEulerAngles = new Vector3( 0, 0, 0 );
		m_trnfChar.gameObject.AddComponent<CAnimationEvent>();
		transform.rotation = m_trnfOwner.rotation;
		// The model goes on the "Summon" layer, while this root object gets the "Player" tag set
		// above.
		m_trnfChar.gameObject.layer = LayerMask.NameToLayer( "Summon" );

		m_animator = m_trnfChar.GetComponent<Animator>();	
		m_nAtkState = Animator.StringToHash( "Base Layer.Attack01" );
		m_nMvState = Animator.StringToHash( "Base Layer.Run" );	
		
		m_navMeshAgent = GetComponent<NavMeshAgent>();
		m_navMeshAgent.radius = 0.5f;
		m_navMeshAgent.speed = m_heroVO.MoveSpeed;
		
		BoxCollider boxColl = m_trnfChar.GetComponent<BoxCollider>();
		// Forces the collider to a height of 3 centred at 1.5, so it spans from the model origin
		// (y 0) up to y 3 whatever the prefab had.
		boxColl.size = new Vector3( boxColl.size.x, 3, boxColl.size.z );
		boxColl.center = new Vector3( boxColl.center.x, 1.5f, boxColl.center.z );

		//Spawn position setting
		transform.localPosition = new Vector3((m_nSlot * 2), 2.8f, -8.268269f);
		transform.localEulerAngles = new Vector3(0, 0, 0);

		// The HP bar is created only once and reused when the hero changes. Its height comes from
		// pos_top + 0.5 at creation, and LateUpdate keeps that y while following x and z.
		if( m_trnfHpBar == null )
		{
			m_trnfHpBar = GameObject.Instantiate( m_trnfHpBarPrf, new Vector3( transform.position.x, (m_trnfChar.Find( "pos_top" ).position.y + 0.5f), transform.position.z ), Quaternion.identity ) as Transform;
		}
		
		UISlider uiSld = m_trnfHpBar.Find( "Progress Bar" ).GetComponent<UISlider>();
		uiSld.value = m_heroVO.CurrentHealthRatio;
		uiSld.alpha = 1f;
		
		m_trnfHpBar.gameObject.SetActive( true );
	}

	/// <summary>
	/// Activates the wing buff once the gauge is full. Enemies' Damaged calls it on this object,
	/// and Damaged here calls it on enemies.
	/// </summary>
	public void SetWing()
	{
		if (m_heroVO.BuffGauge < 1.0f)
		{
			return;
		}

		// Only heroes with MaxEnchant 7 get wings. Otherwise the full gauge is left untouched and
		// the method does nothing.
		if (m_heroVO.MaxEnchant == 7)
        {
			Transform trnfPosnWing = FindChild(m_trnfChar, "pos_wing");
			Transform trnfWingEff = null;
			if (m_heroVO.Character.type == "1")
			{
				trnfWingEff = m_trnfWingEff1;
				
			}
			else if (m_heroVO.Character.type == "2")
			{
				trnfWingEff = m_trnfWingEff2;
			}

			// The pooled wing instance from Awake is reparented under pos_wing so it moves with
			// the model; StopSevenSkill and DamageProcess move it back under this root.
			trnfWingEff.gameObject.SetActive(true);
			trnfWingEff.position = trnfPosnWing.position;
			trnfWingEff.rotation = trnfPosnWing.rotation;
			trnfWingEff.parent = trnfPosnWing;

			m_bUseSevenSkill = true;
            m_heroVO.UseSevenSkill();
			Instantiate( m_trnfWingBuffEff, m_trnfChar.position, Quaternion.identity );

			// The gauge is emptied at activation, and Damaged's gauge gain is skipped while
			// UseSevenSkill is true.
			m_heroVO.BuffGauge = 0f;

            // Started by name so DamageProcess can cancel it with StopCoroutine("StopSevenSkill").
            StartCoroutine("StopSevenSkill", 10.0f);
        }
    }

    /// <summary>
    /// Sums Time.deltaTime frame by frame until the total reaches nTime. With 10.0 the buff ends on
    /// the first frame after about 10 s of scaled time.
    /// </summary>
    IEnumerator StopSevenSkill(float nTime)
    {
		float nSec = 0.0f;
        while (nSec < nTime)
        {
			nSec += Time.deltaTime;
            yield return null;
        }

        // Hero stats are restored before the wing visual is hidden and moved back under the root.
        m_heroVO.RemoveSevenSkill();
		
		Transform trnfWingEff = null;
		if (m_heroVO.Character.type == "1")
		{
			trnfWingEff = m_trnfWingEff1;
			trnfWingEff.gameObject.SetActive(false);
			// The wing is reparented to the root so it is not destroyed along with the model when
			// Init replaces it.
			if (transform != null)
			{
				trnfWingEff.parent = transform;	
			}
		}
		else if (m_heroVO.Character.type == "2")
		{
			trnfWingEff = m_trnfWingEff2;
			trnfWingEff.gameObject.SetActive(false);

			if (transform != null)
			{
				trnfWingEff.parent = transform;
			}
		}
		
		m_bUseSevenSkill = false;
    }

	

	/// <summary>
	/// Returns trnfParent itself if its name matches, otherwise the first descendant found by
	/// GetComponentsInChildren with that name, and null if none matches.
	/// </summary>
	Transform FindChild(Transform trnfParent, string sName)
	{
		if (trnfParent.name == sName)
		{
			return trnfParent;
		}

		// GetComponentsInChildren also returns the parent, and without an argument it skips
		// inactive objects, so inactive children are never found.
		Transform[] trnfParams = trnfParent.GetComponentsInChildren<Transform>();
		for( int i = 0; i < trnfParams.Length; i++ )
		{
			if( trnfParams[ i ].name == sName )
			{
				return trnfParams[ i ];
			}
		}
		
		return null;
	}

	/// <summary>
	/// Loads every effect prefab from the shared effects bundle before any other method runs, since
	/// Init, the damage text methods and the HP bar all read these fields.
	/// </summary>
	void Awake()
	{
		m_bundleEffs = CGameProxy.Instance.GetAssetBundle( "Effects001.unity3d" );
		m_trnfHpBarPrf = m_bundleEffs.Load( "HpBarGreen", typeof( Transform ) ) as Transform;
		m_trnfCrtTxtPrf = m_bundleEffs.Load( "TxtCritical", typeof( Transform ) ) as Transform;
		m_trnfRunEffPrf = m_bundleEffs.Load( "rpmfx_run", typeof( Transform ) ) as Transform;
		m_trnfTxtPrf = m_bundleEffs.Load( "DmgText", typeof( Transform ) ) as Transform;
		m_trnfHealPrf = m_bundleEffs.Load( "DmgHeal", typeof( Transform ) ) as Transform;
		m_trnfDmgPrf = m_bundleEffs.Load( "DmgPlayer", typeof( Transform ) ) as Transform;
		m_trnfTargetPointerPrf = m_bundleEffs.Load( "rpmfx_crystal_point", typeof( Transform ) ) as Transform;
		m_trnfActPrf = m_bundleEffs.Load( "rpmfx_active_cast", typeof( Transform ) ) as Transform;
		m_trnfChgEffPrf = m_bundleEffs.Load( "Ch_change_FX_00", typeof( Transform ) ) as Transform;
		m_trnfWingEff1 = m_bundleEffs.Load( "rpmfx_seven_wing_yellow1", typeof( Transform ) ) as Transform;
		m_trnfWingEff2 = m_bundleEffs.Load( "rpmfx_seven_wing_yellow2", typeof( Transform ) ) as Transform;
		m_trnfWingBuffEff = m_bundleEffs.Load( "rpmfx_buff_wing", typeof( Transform ) ) as Transform;

		// The two wing prefabs are replaced by hidden scene instances, so SetWing only moves and
		// shows them instead of instantiating a new one each time.
		m_trnfWingEff1 = Instantiate(m_trnfWingEff1, Vector3.zero, Quaternion.identity) as Transform;
		m_trnfWingEff1.gameObject.SetActive(false);
		m_trnfWingEff2 = Instantiate(m_trnfWingEff2, Vector3.zero, Quaternion.identity) as Transform;
		m_trnfWingEff2.gameObject.SetActive(false);

		// Kept for the win and lose clips in PlaySoundHandler.
		m_bundleSnds = CGameProxy.Instance.GetAssetBundle( "Sounds001.unity3d" );
	}

	// Use this for initialization
	void Start()
	{
		// A SOUND setting of "N" disables the AudioSource; PlayOneShot calls elsewhere still run
		// against the disabled source.
		if( CGameProxy.Instance.SOUND == "N" )
		{
			audio.enabled = false;
		}

		m_trnfRoot = GameObject.Find( "UI Root" ).transform;
		// Only the last character of the name is read, so a name ending in "3" gives slot 2, and
		// names must end in a digit from 1 to 9.
		m_nSlot = int.Parse( name.Substring( name.Length - 1 ) ) - 1;
		// The main camera starts following this hero; SummonLoseCeremony and FinishAction point it
		// back here, and DamageProcess removes this transform on death.
		Camera.main.GetComponent<CameraSmooth>().CharacterTransform = transform;
	}

	/// <summary>
	/// m_bStop is cleared first so UseActiveItem's stop check passes. m_slider is found here, and
	/// DamageProcess, StopAndFinish and the heal branch of SkillAttackHandler write to it
	/// afterwards.
	/// </summary>
	public void StartPlayGame()
	{		
		m_bStop = false;
		StartCoroutine( "GoNext" );
		StartCoroutine( "PlayAutoSkill" );
		m_slider = m_trnfRoot.Find( "PanelInGame/Progress Bar 1" ).GetComponent<UISlider>();

		UseActiveItem();
	}

	// Update is called once per frame
	void Update()
	{
		// Each frame, while the hero is alive, playing and not stopped, it chooses between
		// chasing, attacking, casting and retargeting; skill cooldown and animation speed are
		// updated whenever a hero is set.
		Vector3 mypos = transform.position;

		if( m_heroVO != null )
		{
			// Public copy of the selected skill index so other objects can read it without the
			// hero data.
			SkillIndex = m_heroVO.SelectedSkillIndex;

			if( !m_bDead && !m_bFinish && !m_bStop )
			{
				// Agent speed above 0.1 counts as moving; below it, the hero is treated as arrived
				// or idle.
				if( m_navMeshAgent.velocity.magnitude > 0.1f )
				{
					// On the first moving frame any ongoing attack is cancelled and the run effect
					// is spawned or moved one unit ahead; LateUpdate then keeps it under the hero.
					if( m_bMove == false )
					{
						m_bAttack = false;
						if( m_trnfAtkEff != null )
						{
							Destroy( m_trnfAtkEff.gameObject );
						}
						m_bDamage = false;
					
						m_bMove = true;	

						if( m_trnfRunEff == null )
						{
							m_trnfRunEff = GameObject.Instantiate( m_trnfRunEffPrf, mypos + transform.forward, Quaternion.identity ) as Transform;
						}
						else
						{
							m_trnfRunEff.position = mypos + transform.forward;	
						}

					}
					
					m_bMove = true;

					// The skill target takes priority over the normal target. It is chased with a
					// stopping distance of SkillRange plus the enemy's ReviseRange.
					if( m_trgtSkMon != null && m_trgtSkMon.tag == STR_TARGET )
					{
						if( m_heroVO.SelectedSkillIndex > -1 )
						{
							CTPVPEnemy enmy = m_trgtSkMon.GetComponent<CTPVPEnemy>();
							if (Vector3.Distance(m_trgtSkMon.transform.position, mypos) >
								m_heroVO.SkillRange + enmy.ReviseRange)
							{
								m_navMeshAgent.SetDestination(m_trgtSkMon.transform.position);
								m_navMeshAgent.stoppingDistance = m_heroVO.SkillRange + enmy.ReviseRange;

								m_bAttack = false;
								
								if (m_trnfAtkEff != null)
								{
									Destroy(m_trnfAtkEff.gameObject);
								}
								
								m_animator.SetBool("IsAttack", m_bAttack);
							}						
							else
							{
								// Already within skill range, so the agent stops, and the
								// stationary branch casts on a later frame.
								m_navMeshAgent.Stop(true);
							}
						}
						else
						{
							// A skill target remains but no skill is selected, so retargeting is
							// left to GoNext.
							StartCoroutine( "GoNext" );
						}			
					}					
					else if( m_trgtMon != null && m_trgtMon.tag == STR_TARGET )
					{
						// Same chase for the normal target, using AttackRange instead of
						// SkillRange.
						CTPVPEnemy enmy = m_trgtMon.GetComponent<CTPVPEnemy>();
						
						if( Vector3.Distance( m_trgtMon.transform.position, mypos ) > m_heroVO.AttackRange + enmy.ReviseRange)
						{
							// While a skill is being handed to the Animator the hero holds still
							// instead of walking to the normal target.
							if( m_bSkill == false )
							{
								m_navMeshAgent.SetDestination( m_trgtMon.transform.position );
								m_navMeshAgent.stoppingDistance = m_heroVO.AttackRange + enmy.ReviseRange;
							}
							else
							{
								m_navMeshAgent.Stop( true );
							}

							m_bAttack = false;
						
							if( m_trnfAtkEff != null )
							{
								Destroy( m_trnfAtkEff.gameObject );
							}

							m_animator.SetBool( "IsAttack", m_bAttack );
						}
						else
						{
							m_navMeshAgent.Stop( true );
						}
					}
					
					

					// Movement always clears the hit-reaction flag, so a hit animation does not
					// play while running.
					m_bDamage = false;

					m_animator.SetBool( "IsMove", m_bMove );
					m_animator.SetBool( "IsDamage", m_bDamage );
				}
				else
				{
					// Stopping after a move removes the run effect and the target pointer.
					if( m_bMove == true )
					{
						if( m_trnfRunEff != null )
						{
							Destroy( m_trnfRunEff.gameObject );
						}

						if( m_trnfTargetPointer != null )
						{
							Destroy( m_trnfTargetPointer.gameObject );	
						}
					}

					// Stationary with a skill target: a cast starts only within SkillRange +
					// ReviseRange + 0.5. The extra 0.5 lets the agent, which stops exactly at
					// range, still qualify.
					if( m_trgtSkMon != null && m_trgtSkMon.tag == STR_TARGET )
					{
						if (m_heroVO.SelectedSkillIndex > -1)
						{
							CTPVPEnemy enmy = m_trgtSkMon.GetComponent<CTPVPEnemy>();
							if (Vector3.Distance(m_trgtSkMon.transform.position, mypos) <=
								m_heroVO.SkillRange + enmy.ReviseRange + 0.5f)
							{
								if (m_heroVO.SelectedSkillIndex > -1)
								{
									transform.LookAt(m_trgtSkMon.transform.position);
									m_animator.SetInteger("SkillIdx", m_heroVO.SelectedSkillIndex);
									m_bSkill = true;
								}

								m_navMeshAgent.Stop(true);
							}
						}
						else
						{
							// The skill ended or was dropped, so the skill target becomes the
							// normal attack target instead of being lost.
							m_trgtMon = m_trgtSkMon;
							m_trgtSkMon = null;
							m_bSkill = false;
						}
					}					
					else if( m_trgtMon != null && m_trgtMon.tag == STR_TARGET )
					{
						// With AttackRange 3 and ReviseRange 2, attacking starts at a distance of
						// 5.5 or less; otherwise the hero chases again with stopping distance 5.
						CTPVPEnemy enmy = m_trgtMon.GetComponent<CTPVPEnemy>();
				
						if( Vector3.Distance( m_trgtMon.transform.position, mypos ) <= m_heroVO.AttackRange + enmy.ReviseRange + 0.5f )
						{
							// IsAttack is raised only on the transition, so the hero turns to face
							// the target once and then keeps the animation running.
							if( m_bAttack == false )
							{
								transform.LookAt( m_trgtMon.transform.position );
							
								m_bMove = false;
								m_bAttack = true;

								m_animator.SetBool( "IsAttack", m_bAttack );
								m_animator.SetBool( "IsMove", m_bMove );					
							}

							m_navMeshAgent.Stop( true );
						}
						else
						{
							//Move To Target
							m_bAttack = false;
							
							if( m_trnfAtkEff != null )
							{
								Destroy( m_trnfAtkEff.gameObject );
							}

							m_animator.SetBool( "IsAttack", m_bAttack );
							
							m_navMeshAgent.SetDestination( m_trgtMon.transform.position );
							m_navMeshAgent.stoppingDistance = m_heroVO.AttackRange + enmy.ReviseRange;
						}
					}
					else if( m_heroVO.SelectedSkillIndex > -1 )
					{
						// A selected skill with no target is a self-cast (buff or heal, prepared
						// by UseAutoSkill); SkillIdx is sent once, guarded by m_bSkill.
						if( m_bSkill == false )
						{
							m_bMove = false;
							m_animator.SetBool( "IsMove", m_bMove );
							m_animator.SetInteger( "SkillIdx", m_heroVO.SelectedSkillIndex );
							m_bSkill = true;

							m_navMeshAgent.Stop( true );
						}
					}
					else
					{		
						// No valid target: the attack is cancelled and GoNext looks for the
						// nearest opponent. A second GoNext is started when the hero had just
						// stopped moving.
						if( m_trgtMon == null || m_trgtMon.tag != STR_TARGET )
						{
							m_bAttack = false;
					
							if( m_trnfAtkEff != null )
							{
								Destroy( m_trnfAtkEff.gameObject );
							}

							m_animator.SetBool( "IsAttack", m_bAttack );	

							StartCoroutine( "GoNext" );
						}
	
						if( m_bMove == true )
						{
							//	only once.!
							StartCoroutine( "GoNext" );
						}	

						m_bMove = false;

						m_animator.SetBool( "IsMove", m_bMove );			
					}
				}
			}
			else
			{
				// A dead, finished or stopped hero has its agent halted every frame, so crowd
				// control and end-of-match states cannot be walked out of.
				m_navMeshAgent.Stop( true );
			}	

			// Skill cooldown accumulates every frame whenever a hero is set, including while
			// stunned or stopped.
			m_heroVO.AddSkillCoolTime( Time.deltaTime );

			// Attack plays at 1 + TotalBuffAttackSpeed (0.2 gives 1.2x) and run at 1 +
			// TotalBuffMoveSpeed; every other state plays at 1x. Agent speed is also refreshed
			// while running.
			AnimatorStateInfo stateInfo = m_animator.GetCurrentAnimatorStateInfo( 0 );	
			if( stateInfo.nameHash == m_nAtkState )
			{
		    	m_animator.speed = 1.0f + m_heroVO.TotalBuffAttackSpeed;
			}
			else if( stateInfo.nameHash == m_nMvState )
			{
				m_navMeshAgent.speed = m_heroVO.MoveSpeed;
				m_animator.speed = 1.0f + m_heroVO.TotalBuffMoveSpeed;
			}
			else
			{
				m_animator.speed = 1.0f;
			}
		}
	}

	/// <summary>
	/// Runs after movement so the HP bar, run effect and floating text follow the hero's final
	/// position for this frame.
	/// </summary>
	public void LateUpdate()
	{		
		Vector3 mypos = transform.position;
		
		if( m_trnfHpBar != null )
		{
			// Only x and z follow the hero; the bar keeps the height set when it was created.
			m_trnfHpBar.transform.position = new Vector3( mypos.x, m_trnfHpBar.position.y, mypos.z );
			// When the object named "Main Camera" is enabled the bar has no yaw; otherwise it is
			// turned -90 degrees. The floating text and heal numbers use the same rule.
			if( GameObject.Find( "Main Camera" ).GetComponent<Camera>().enabled)
			{
				m_trnfHpBar.transform.localEulerAngles = new Vector3(0, 0, 0);
			}
			else
			{
				m_trnfHpBar.transform.localEulerAngles = new Vector3(0, -90, 0);
			}
		}

		if( m_trnfRunEff != null )
		{
			m_trnfRunEff.transform.position = new Vector3( mypos.x, m_trnfRunEff.position.y, mypos.z );	
		}

		if( m_trnfTxt != null )
		{
			// Floating text is placed 1 unit above pos_top every frame, so it rises and falls with
			// the model.
			m_trnfTxt.position = new Vector3( mypos.x, ( m_trnfChar.Find( "pos_top" ).position.y + 1.0f ), mypos.z );	
			if( GameObject.Find( "Main Camera" ).GetComponent<Camera>().enabled )
			{
				m_trnfTxt.transform.localEulerAngles = new Vector3( 0, 0, 0 );
			}
			else
			{
				m_trnfTxt.transform.localEulerAngles = new Vector3( 0, -90, 0 );
			}
		}
	}
	
	/// <summary>
	/// Sets the normal target for "A" and the skill target for any other type. If the target is
	/// already within fRng plus its ReviseRange the hero stops and faces it; otherwise it walks
	/// there.
	/// </summary>
	void AttackMonster( string sTyp, GameObject gmObj, float fRng )
	{
		if( sTyp == "A" )
		{
			TargetMonster = gmObj;
		}
		else
		{
			m_trgtSkMon = gmObj;
		}
		
		CTPVPEnemy enmy = gmObj.GetComponent<CTPVPEnemy>();
		if( Vector3.Distance( gmObj.transform.position, transform.position ) <= fRng + enmy.ReviseRange )
		{
			m_navMeshAgent.Stop( true );		
			transform.LookAt( gmObj.transform.position );

			m_bMove = false;
			m_animator.SetBool( "IsMove", m_bMove );	
		}
		else
		{
			m_navMeshAgent.SetDestination( gmObj.transform.position );
			// The stopping distance here is fRng alone, without ReviseRange, so the walk ends
			// closer than the in-range test used above and in Update.
			m_navMeshAgent.stoppingDistance = fRng;
		}
	}

	//Random timer to do action
	IEnumerator PlayAutoSkill()
	{
		// Loops for the object's lifetime, waking every 0.5 to 1.5 s, and only acts while alive,
		// not finished and not stopped.
		while(true)
		{
			float fRnd = UnityEngine.Random.Range( 0.5f, 1.5f );
			yield return new WaitForSeconds( fRnd );	
			
			if( !m_bDead && !m_bFinish && !m_bStop )
			{
				if (m_bStart)
				{
					// The first tick tries one random skill; with 3 skills, nRnd is 0, 1 or 2.
					int nRnd = UnityEngine.Random.Range(0, m_heroVO.SkillList.Count);
					m_bStart = false;
					UseAutoSkill(nRnd);
				}
				else
				{
					// Later ticks try each skill in order. Because UseAutoSkill returns once a
					// skill is selected, the first skill that passes its checks wins the tick.
					for (int i = 0; i < m_heroVO.SkillList.Count; i++)
					{
						UseAutoSkill(i);
					}
				}				
			}
		}
	}

	/// <summary>
	/// Selects skill nIdx when no skill is pending, its cooldown is met and its type has something
	/// to act on. Otherwise the selection is undone so a later index or tick can try again.
	/// </summary>
	private void UseAutoSkill(int nIdx)
	{
		if( m_heroVO.SelectedSkillIndex != -1 )
		{
			return;
		}

		// The Animator skill index and m_bSkill are cleared before the new choice, so Update sends
		// SkillIdx again for it.
		m_animator.SetInteger( "SkillIdx", -1 );
		m_bSkill = false;

		if( m_heroVO.SkillList[ nIdx ].skillType == "H" )
		{
			// Heals are skipped when they would overfill. With HealthPoint 1000 and
			// skillAttackPoint 0.3 the heal is 300: at 800 current health it is skipped (1100 >
			// 1000), at 700 it goes ahead.
			float fHeal = m_heroVO.HealthPoint * m_heroVO.SkillList[ nIdx ].skillAttackPoint;
			if( m_heroVO.CurrentHealthPoint + fHeal > m_heroVO.HealthPoint )
			{
				return;
			}
		}

		// The index is stored before SkillCoolTime, SkillType and Stat are read below.
		m_heroVO.SelectedSkillIndex = nIdx;

		if( m_heroVO.SkillCoolTime >= m_heroVO.SkillCoolDownTime )
		{
			if( m_heroVO.SkillType == "B" )
			{
				// Buffs are accepted only for stats D, A, S and C, the ones SkillAttackHandler and
				// RemoveBuff handle.
				bool bFind = false;
				switch (m_heroVO.Stat)
				{
					case "D":
					case "A":
					case "S":
					case "C":
						bFind = true;
						break;
				}
				if( bFind )
				{
					// Clearing both targets and stopping sends Update into its self-cast branch on
					// the next stationary frame.
					m_trgtMon = null;
					m_trgtSkMon = null;
					m_navMeshAgent.Stop( true );
				}
				else
				{
					m_heroVO.SelectedSkillIndex = -1;
				}
			}
			else if( m_heroVO.SkillType  == "H" )
			{			
				m_trgtMon = null;
				m_trgtSkMon = null;
				m_navMeshAgent.Stop( true );
			}
			else if( m_heroVO.SkillType == "A" || m_heroVO.SkillType == "T" || m_heroVO.SkillType == "S" || m_heroVO.SkillType == "D" )
			{
				GameObject gmObjMon = null;
				// Offensive skills reuse a valid normal target, or else take the nearest opponent.
				if( m_trgtMon == null || m_trgtMon.tag != STR_TARGET )
				{
					gmObjMon = GetMinDistMonster();				
				}
				else
				{
					gmObjMon = m_trgtMon;
				}

				if( gmObjMon != null )
				{
					m_bAttack = false;
					
					if( m_trnfAtkEff != null )
					{
						Destroy( m_trnfAtkEff.gameObject );
					}

					// Passed as type "S", so the target becomes the skill target and Update walks
					// to SkillRange.
					AttackMonster( "S", gmObjMon, m_heroVO.SkillRange );
				}
				else
				{
					// No opponent in the scene, so the skill is dropped and GoNext decides what to
					// do next.
					m_heroVO.SelectedSkillIndex = -1;
					StartCoroutine( "GoNext" );
				}
			}
		}
		else
		{
			m_heroVO.SelectedSkillIndex = -1;
		}
	}

	/// <summary>
	/// Scans every object tagged as an opponent and returns the closest one. Ties go to the later
	/// object because of &lt;=, and null is returned when none exists or none is within the initial
	/// fDisTrgt.
	/// </summary>
	GameObject GetMinDistMonster()
	{		
		GameObject[] gmObjsMons = GameObject.FindGameObjectsWithTag( STR_TARGET );
		GameObject gmObjTrgt = null;
		float fDisTrgt = 0x00989680;
		
		foreach( GameObject gmObj in gmObjsMons )
		{
			if( gmObj.tag == STR_TARGET )
			{
				float fDis = Vector3.Distance( transform.position, gmObj.transform.position );
				if( fDis <= fDisTrgt )
				{
					gmObjTrgt = gmObj;
					fDisTrgt = fDis;
				}
			}
		}

		return gmObjTrgt;
	}

	/// <summary>
	/// Shows a single floating text above the hero, replacing any text still visible. The instance
	/// is destroyed after 3 s.
	/// </summary>
	void TextEffect( string sTxt )
	{
		if( m_trnfTxt != null )
		{
			Destroy( m_trnfTxt.gameObject );
		}
		
		// The label is written on the prefab before cloning, so the new instance copies this text
		// and styling.
		UILabel uiLb = m_trnfTxtPrf.Find( "Label" ).GetComponent<UILabel>();
		uiLb.text = sTxt;
		uiLb.effectStyle = UILabel.Effect.Outline;
		uiLb.effectColor = new Color( 255, 255, 255 );
		uiLb.effectDistance = new Vector2( 2, 2 );
		
		m_trnfTxt = Instantiate( m_trnfTxtPrf, m_trnfChar.Find( "pos_top" ).position, Quaternion.identity ) as Transform;
		m_trnfTxt.position = new Vector3( m_trnfChar.position.x, ( m_trnfChar.Find( "pos_top" ).position.y + 1.0f ), m_trnfChar.position.z );
		Destroy( m_trnfTxt.gameObject, 3.0f );
	}

	/// <summary>
	/// Spawns a floating heal number at the camera-dependent yaw that rises from 0.5 to 4.5 above
	/// pos_top and is destroyed after 1.6 s.
	/// </summary>
	void HealEffect( float fHeal )
	{
		UILabel uiLb = m_trnfHealPrf.Find( "Label" ).GetComponent<UILabel>();
		uiLb.text = fHeal.ToString();
		
		Transform trnfHeal = Instantiate( m_trnfHealPrf, m_trnfChar.Find( "pos_top" ).position, Quaternion.identity ) as Transform;
		if( GameObject.Find( "Main Camera" ).GetComponent<Camera>().enabled )
		{
			trnfHeal.localEulerAngles = new Vector3( 0, 0, 0 );
		}
		else
		{
			trnfHeal.localEulerAngles = new Vector3( 0, -90, 0 );
		}
		trnfHeal.position = new Vector3( m_trnfChar.position.x, ( m_trnfChar.Find( "pos_top" ).position.y + 0.5f ), m_trnfChar.position.z );

		TweenPosition tweenPos = trnfHeal.GetComponent<TweenPosition>();
		tweenPos.from = m_trnfChar.Find( "pos_top" ).position + ( Vector3.up * 0.5f );
		tweenPos.to = m_trnfChar.Find( "pos_top" ).position + ( Vector3.up * 4.5f );
		
		Destroy( trnfHeal.gameObject, 1.6f );
	}

	/// <summary>
	/// Spawns a normal damage number that rises from 0.5 to 4.5 above pos_top, fades over 1 s and
	/// is destroyed after 1.6 s.
	/// </summary>
	void DamageEffect( float fDmg )
	{
		// The scale is reset on every call because DamageCriticalEffect sets the same prefab to
		// 0.05; without this a normal hit after a critical would show large.
		m_trnfDmgPrf.localScale  = new Vector3( 0.02f, 0.02f, 1.0f ); 
		UILabel uiLb = m_trnfDmgPrf.Find( "Label" ).GetComponent<UILabel>();
		uiLb.text = fDmg.ToString();
		uiLb.effectColor = Color.black;
		uiLb.effectDistance = new Vector2( 1, 1 );
		
		Transform trnfDmg = Instantiate( m_trnfDmgPrf, m_trnfChar.Find( "pos_top" ).position, Quaternion.identity ) as Transform;
		trnfDmg.position = new Vector3( m_trnfChar.position.x, ( m_trnfChar.Find( "pos_top" ).position.y + 0.5f ), m_trnfChar.position.z );

		TweenPosition tweenPos = trnfDmg.GetComponent<TweenPosition>();
		tweenPos.from = m_trnfChar.Find( "pos_top" ).position + ( Vector3.up * 0.5f );
		tweenPos.to = m_trnfChar.Find( "pos_top" ).position + ( Vector3.up * 4.5f );

		TweenAlpha tweenA = uiLb.transform.GetComponent<TweenAlpha>();
		tweenA.duration = 1.0f;
		
		Destroy( trnfDmg.gameObject, 1.6f );
	}

	/// <summary>
	/// Critical numbers start at scale 0.05, shrink to 0.015, fade over 1.2 s and stay in place 1
	/// unit above pos_top; the instance is destroyed after 1 s.
	/// </summary>
	void DamageCriticalEffect( float fDmg )
	{		
		m_trnfDmgPrf.localScale  = new Vector3( 0.05f, 0.05f, 1.0f ); 
		UILabel uiLb = m_trnfDmgPrf.Find( "Label" ).GetComponent<UILabel>();
		uiLb.text = fDmg.ToString();
		uiLb.effectColor = Color.black;
		uiLb.effectDistance = new Vector2( 1, 1 );
		
		Transform trnfDmg = Instantiate( m_trnfDmgPrf, ( m_trnfChar.Find( "pos_top" ).position + Vector3.up ), Quaternion.identity ) as Transform;
		trnfDmg.position = new Vector3( m_trnfChar.position.x, ( m_trnfChar.Find( "pos_top" ).position.y + 1.0f ), m_trnfChar.position.z );

		TweenAlpha tweenA = uiLb.transform.GetComponent<TweenAlpha>();
		tweenA.duration = 1.2f;
		
		TweenScale tweenSc = trnfDmg.GetComponent<TweenScale>();
		tweenSc.from = new Vector3( 0.05f, 0.05f, 1.0f );
		tweenSc.to = new Vector3( 0.015f, 0.015f, 1.0f );
		
		TweenPosition tweenPos = trnfDmg.GetComponent<TweenPosition>();
		tweenPos.enabled = false;
		
		Destroy( trnfDmg.gameObject, 1.0f );
	}

	/// <summary>
	/// Drops both targets and cancels the attack. While alive and not finished it also clears the
	/// skill and lets GoNext pick a new target; DamageProcess on an opponent can trigger it through
	/// SendMessage.
	/// </summary>
	public void StopAttack()
	{
		m_trgtMon = null;
		m_trgtSkMon = null;
		
		m_bAttack = false;

		if( m_trnfAtkEff != null )
		{
			Destroy( m_trnfAtkEff.gameObject );
		}
        m_animator.SetBool("IsAttack", m_bAttack);

        if (!m_bFinish && !m_bDead)
		{
			m_heroVO.SelectedSkillIndex = -1;

			if( m_heroVO.SelectedSkillIndex == -1 )
			{
				StartCoroutine( "GoNext" );
			}
		}
	}

	/// <summary>
	/// Applies one basic attack from gmObjMon, which only counts if it still carries the opponent
	/// tag: critical roll, knockback, defence scaling, attribute bonus, floating number, enemy
	/// gauge gain, then DamageProcess.
	/// </summary>
	public void Damaged( GameObject gmObjMon )
	{
		if( gmObjMon.tag == STR_TARGET )
		{
			CTPVPEnemy enemy = gmObjMon.GetComponent<CTPVPEnemy>();
			float fDmg = enemy.Hero.AttackPoint;
			
			bool bCritical = false;
			// Random.Range(1, 100) <= CriticalRatio * 100; a ratio of 0.25 gives a critical on
			// rolls from 1 to 25, and a ratio of 0 never does.
			if( UnityEngine.Random.Range( 1.0f, 100.0f ) <= enemy.Hero.CriticalRatio * 100 )
			{
				// A critical doubles the raw damage before defence is applied.
				fDmg *= 2.0f;
				bCritical = true;
				
				Transform trnfCritical = Instantiate( m_heroVO.CriticalEffect, transform.position, transform.rotation ) as Transform;
				Destroy( trnfCritical.gameObject, 1.0f );
				
				PlaySoundHandler( 60 ); //有効打なら

				Camera.main.SendMessage("OnShakeCamera");

				// Knockback tweens the hero 2 units backwards over 0.3 s, but only if the agent
				// finds a complete path there; otherwise 1 unit is tried.
				NavMeshPath navPath = new NavMeshPath();
				Vector3 v3Goto = transform.TransformPoint( Vector3.back * 2.0f );
				m_navMeshAgent.CalculatePath( v3Goto, navPath );					
				
				TweenPosition tweenPos = transform.GetComponent<TweenPosition>();
				tweenPos.from = transform.position;
				
				if (navPath.status == NavMeshPathStatus.PathComplete)
				{					
					tweenPos.to = v3Goto;
					tweenPos.duration = 0.3f;
					tweenPos.ResetToBeginning();
					tweenPos.enabled = true;
				}
				else
				{
					navPath = new NavMeshPath();
					v3Goto = transform.TransformPoint(Vector3.back * 1.0f);
					m_navMeshAgent.CalculatePath(v3Goto, navPath); 
					
					if (navPath.status == NavMeshPathStatus.PathComplete)
					{	
						tweenPos.to = v3Goto;
						tweenPos.duration = 0.3f;
						tweenPos.ResetToBeginning();
						tweenPos.enabled = true;
					}
				} 
			}
			else
			{
				if(  enemy.Hero.AttackedEffect != null )
				{
					Transform trnfDmg = m_trnfChar.Find( "pos_damage" );
					Transform trnfH2O = Instantiate( enemy.Hero.AttackedEffect, trnfDmg.position, trnfDmg.rotation ) as Transform;
					Destroy( trnfH2O.gameObject, 1.0f );
				}
				
				// Random.Range(0, 10) with ints returns 0 to 9, so a normal hit knocks back about
				// one time in ten, with no 1-unit fallback.
				if( UnityEngine.Random.Range( 0, 10 ) < 1 )
				{
					NavMeshPath navPath = new NavMeshPath();
					Vector3 v3Goto = transform.TransformPoint( Vector3.back * 2.0f );
					m_navMeshAgent.CalculatePath( v3Goto, navPath );

					TweenPosition tweenPos = transform.GetComponent<TweenPosition>();
					tweenPos.from = transform.position;
					
					if (navPath.status == NavMeshPathStatus.PathComplete)
					{
						tweenPos.to = v3Goto;
						tweenPos.duration = 0.3f;
						tweenPos.ResetToBeginning();
						tweenPos.enabled = true;
					}
				}
			}
			
			// Defence scaling: with AttackPoint 100, EnchantLevel 5 and DefencePoint 100 the
			// factor is 1100/1200, giving 91.67, which rounds up to 92.
			int nDmg = ( int )Mathf.Ceil(fDmg * ((1000.0f + (20.0f * m_heroVO.EnchantLevel)) / (1000.0f + (20.0f * m_heroVO.EnchantLevel) + m_heroVO.DefencePoint)));
			// Attribute advantage: attribute 3 attacking attribute 0 ((3+2)%5 = 0) gets +10%,
			// truncated, so 92 becomes 101.
			if( ( enemy.Hero.AttributeType + 2 ) % 5 == m_heroVO.AttributeType )
			{
				nDmg = ( int )( nDmg * 1.1f );
			}
			
			if( enemy.Hero.AttackedSoundEffect != null )
			{
				audio.PlayOneShot( enemy.Hero.AttackedSoundEffect );
			}
			
			m_heroVO.AddHealthPoint( -nDmg );
			if( bCritical == true )
			{
				DamageCriticalEffect( nDmg );
                if (enemy.UseSevenSkill == false)
                {
                    // The attacker's gauge grows by (24 / attackCount) / 50 on a critical:
                    // attackCount 4 gives 0.12. Normal hits use 12, giving 0.06.
                    enemy.Hero.BuffGauge += (24f / enemy.Hero.Character.attackCount) * 1 / 50f;
                }
            }
            else
            {
				DamageEffect(nDmg);
                if (enemy.UseSevenSkill == false)
                {
                    enemy.Hero.BuffGauge += (12f / enemy.Hero.Character.attackCount) * 1 / 50f;
                }
            }
			
            // At a full gauge the attacker's SetWing runs; it does nothing unless that hero has
            // MaxEnchant 7.
            if (enemy.Hero.BuffGauge >= 1.0f)
            {
                enemy.SetWing();
            }

            DamageProcess();
		}
	}

	/// <summary>
	/// Lighter hit path: defence scaling only, with no critical, attribute bonus, knockback or
	/// gauge, then the same DamageProcess.
	/// </summary>
	void Damaged2( CTPVPEnemy mon )
	{
		int Dmg = ( int )Mathf.Ceil(mon.Hero.AttackPoint * ((1000.0f + (20.0f * m_heroVO.EnchantLevel)) / (1000.0f + (20.0f * m_heroVO.EnchantLevel) + m_heroVO.DefencePoint)));
		m_heroVO.AddHealthPoint( -Dmg );
		DamageEffect( Dmg );
		
		audio.PlayOneShot( mon.Hero.AttackedSoundEffect );
		
		DamageProcess();
	}
	
	/// <summary>
	/// Forces the death state from outside without changing health: the HP bar and team slider are
	/// zeroed, the death sound plays and the agent stops.
	/// </summary>
	public void StopAndFinish()
	{
		UISlider uiSlid = null;
		if( m_trnfHpBar != null )
		{
			uiSlid  = m_trnfHpBar.Find( "Progress Bar" ).GetComponent<UISlider>();
		}

		if( m_trnfHpBar != null )
		{
			uiSlid.value = 0;
			uiSlid.alpha = 0;
			// m_slider is only assigned in StartPlayGame.
			m_slider.value = 0;
		}
		
		PlaySoundHandler( 4 ); //死
		m_bDead = true;
		m_animator.SetBool( "IsDead", m_bDead );
		m_navMeshAgent.Stop( true );	
	}

	/// <summary>
	/// Clears debuffs, targets and state flags and refreshes the HP bar, leaving the hero stopped
	/// until StartPlayGame.
	/// </summary>
	public void Reset()
	{
		RemoveDebuff();
		
		m_trgtMon = null;
		m_trgtSkMon = null;
		
		m_bDead = false;
		m_bMove = false;
		m_bAttack = false;
		m_bDamage = false;
		m_bFinish = false;
		// Set after RemoveDebuff, which clears m_bStop itself, so the hero ends up stopped.
		m_bStop = true;
		m_bStart = true;
		m_bSkill = false;

		if( m_trnfHpBar != null )
		{
			UISlider uiSlid = m_trnfHpBar.Find( "Progress Bar" ).GetComponent<UISlider>();
			uiSlid.value = m_heroVO.CurrentHealthRatio;
			uiSlid.alpha = 1f;
		}
		
	}

	/// <summary>
	/// GoNext calls this when no opponent objects remain.
	/// </summary>
	public void Finish()
	{
	}

	/// <summary>
	/// On a win the hero is reset, marked finished, moved for the ceremony and its auto-skill loop
	/// stopped; on a loss only the lose ceremony runs. The HP bar is hidden either way.
	/// </summary>
	public void FinishAction( bool bWin )
	{
		m_trnfHpBar.gameObject.SetActive( false );
		if( bWin )
		{
			Camera.main.GetComponent<CameraSmooth>().CharacterTransform = transform;
			
			Reset();
			
			m_bFinish = true;
			m_animator.SetBool( "IsFinish", m_bFinish );

			StartCoroutine( "SummonCeremony" );

			// RemoveDebuff clears m_bStop again here, but m_bFinish, set just above, still keeps
			// Update from moving the hero.
			RemoveDebuff();
			m_navMeshAgent.Stop( true );
			StopCoroutine( "PlayAutoSkill" );
		}
		else
		{
			StartCoroutine( "SummonLoseCeremony" );	
		}
	}

	/// <summary>
	/// Moves the hero to z 20 in its slot lane, then after 0.2 s turns it to face the camera on the
	/// horizontal plane.
	/// </summary>
	IEnumerator SummonCeremony()
	{
		transform.localPosition = new Vector3( ( m_nSlot * 2 ), 2.8f, 20.0f );
		yield return new WaitForSeconds( 0.2f );
		transform.LookAt( new Vector3( Camera.main.transform.position.x, transform.position.y, Camera.main.transform.position.z ) );
	}

	/// <summary>
	/// Same placement in the opposite order, then the camera field of view is set to 60 and the
	/// camera follows this hero.
	/// </summary>
	IEnumerator SummonLoseCeremony()
	{
		yield return new WaitForSeconds( 0.2f );
		transform.LookAt( new Vector3( Camera.main.transform.position.x, transform.position.y, Camera.main.transform.position.z ) );
		transform.localPosition = new Vector3( ( m_nSlot * 2 ), 2.8f, 20.0f );

		Camera.main.fieldOfView = 60;
		Camera.main.GetComponent<CameraSmooth>().CharacterTransform = transform;
	}
	
	/// <summary>
	/// Ends every debuff and status effect: counters zeroed, tick and timer coroutines stopped,
	/// effect objects destroyed, hero debuff stats reset, and the hero unstopped.
	/// </summary>
	public void RemoveDebuff()
	{
		m_nPosnCnt = 0;
		m_nPosnDmg = 0;
		m_nBldCnt = 0;
		m_nBldDmg = 0;
		m_nFireCnt = 0;
		m_nFireDmg = 0;
		// StopCoroutine by name only stops coroutines started with the string overload, which is
		// how all of these are started.
		StopCoroutine( "ProcessBlood" );
		StopCoroutine( "ProcessPoison" );
		StopCoroutine( "ProcessFire" );
		StopCoroutine( "ProcessStun" );
		StopCoroutine( "ProcessIce" );
		StopCoroutine( "ProcessPanic" );
		StopCoroutine( "ProcessEShock" );
		
		StopCoroutine( "StartDebuffAttack" );
		StopCoroutine( "StartDebuffDefense" );
		StopCoroutine( "StartDebuffAttackSpeed" );

		m_nStunCnt = 0;
		m_nIceCnt = 0;
		m_nPanicCnt = 0;
		m_nEShkCnt = 0;

		m_nDebufAtkTm = 0;
		m_nDebufDefTm = 0;
		m_nDebufAtkSpdTm = 0;
		
		// Clearing m_bStop lets movement resume, so callers that want the hero held, such as
		// Reset, set it again afterwards.
		m_bStop = false;
		
		if( m_trnfPosn != null )
		{
			Destroy( m_trnfPosn.gameObject );
		}
		
		if( m_trnfBld != null )
		{
			Destroy( m_trnfBld.gameObject );
		}

		if( m_trnfFire != null )
		{
			Destroy( m_trnfFire.gameObject );
		}

		if( m_trnfStun != null )
		{
			Destroy( m_trnfStun.gameObject );
		}

		if( m_trnfIce != null )
		{
			Destroy( m_trnfIce.gameObject );
		}
		
		if( m_trnfPanic != null )
		{
			Destroy( m_trnfPanic.gameObject );
		}

		if( m_trnfElcStk != null )
		{
			Destroy( m_trnfElcStk.gameObject );
		}

		if( m_trnfDebufAtk != null )
		{
			Destroy( m_trnfDebufAtk.gameObject );
		}
		
		if( m_trnfDebufDef != null )
		{
			Destroy( m_trnfDebufDef.gameObject );
		}
		
		if( m_trnfDebufAtkSpd != null )
		{
			Destroy( m_trnfDebufAtkSpd.gameObject );
		}

		if( m_heroVO != null )
		{
			m_heroVO.DebuffAttack = 0;
			m_heroVO.DebuffDefense = 0;
			m_heroVO.DebuffAttackSpeed = 0;
		}
	}
	
	/// <summary>
	/// Reacts to the latest health change: it handles death once, guarded by m_bDead, and otherwise
	/// refreshes the HP bar and team slider.
	/// </summary>
	void DamageProcess()
	{
		UISlider uiSlid = null;
		if( m_trnfHpBar != null )
		{
			uiSlid  = m_trnfHpBar.Find( "Progress Bar" ).GetComponent<UISlider>();
		}
		
		if( !m_bDead )
		{
			// Death is checked after damage was applied, so health at exactly 0 counts as dead.
			if( m_heroVO.CurrentHealthPoint <= 0 )
			{
				// Untagging means tag checks for "Player", including the one in
				// AnimationEffectHandler, stop matching this hero.
				gameObject.tag = "Untagged";
				
				RemoveDebuff();
                // The wing timer is stopped first, so a death during the buff restores stats here
                // and StopSevenSkill does not run later.
                StopCoroutine("StopSevenSkill");
				if (m_bUseSevenSkill)
				{
					m_heroVO.RemoveSevenSkill();
					m_bUseSevenSkill = false;
				}

                m_trnfWingEff1.gameObject.SetActive(false);
				m_trnfWingEff2.gameObject.SetActive(false);
				m_trnfWingEff1.parent = transform;
				m_trnfWingEff2.parent = transform;

                StopCoroutine( "StartSkillAttack" );

				if( m_trnfHpBar != null )
				{
					uiSlid.value = 0;
					uiSlid.alpha = 0;
				}

				PlaySoundHandler( 4 ); //死
				
				m_bDead = true;
				
				m_animator.SetBool( "IsDead", m_bDead );
				
				// Opponents targeting this hero with either target get StopAttack, so they pick
				// someone else.
				GameObject[] gmObjs = GameObject.FindGameObjectsWithTag( STR_TARGET );
				for( int i = 0; i < gmObjs.Length; i++ )
				{
					CTPVPEnemy enemy = gmObjs[ i ].GetComponent<CTPVPEnemy>();
					if( enemy.TargetMonster == gameObject || enemy.SkillTargetMonster == gameObject )
					{
						gmObjs[ i ].SendMessage( "StopAttack" );
					}
				}
				
				m_navMeshAgent.Stop( true );
			
				if( m_trnfRunEff != null )
				{
					Destroy( m_trnfRunEff.gameObject );
				}
				
				StopCoroutine( "PlayAutoSkill" );
				
				// Reports the result for this hero's slot to the stage object named "Stage".
				CTeamPvpStage tpvpStage = GameObject.Find( "Stage" ).GetComponent<CTeamPvpStage>();
				tpvpStage.AddGameResult( true, m_nSlot );
				
				Camera.main.GetComponent<CameraSmooth>().RemoveTransform( transform );
			}
			else
			{
				if( m_trnfHpBar != null )
				{
					uiSlid.value = m_heroVO.CurrentHealthRatio;
					CTeamPvpStage tpvpStage = GameObject.Find( "Stage" ).GetComponent<CTeamPvpStage>();
					// The team slider shows the stage's CurrentHp / MaxHp, while the bar above the
					// hero shows this hero's own ratio.
					m_slider.value = tpvpStage.CurrentHp / tpvpStage.MaxHp;
				}

				if( !m_bHalf && m_heroVO.CurrentHealthRatio <= 0.5f )
				{
					m_bHalf = true;
					TakeBreak();
				}
			}
		}
	}

	void TakeBreak()
	{
	}

	/// <summary>
	/// Applies a skill hit from sklAtkObj's owner if it still carries the opponent tag: effects,
	/// scaled damage, then the skill's extra effect (stat debuff for "D", damage over time for "T",
	/// crowd control for "S").
	/// </summary>
	public void SkillDamaged( SkillAttackObject sklAtkObj )
	{
		
		if( sklAtkObj.gmObject.tag == STR_TARGET )
		{
			CTPVPEnemy enemy = sklAtkObj.gmObject.GetComponent<CTPVPEnemy>();
			
			Transform trnfDmg = m_trnfChar.Find( "pos_damage" );
			
			int nTm = 2;
			if( sklAtkObj.skillVO.skillAttackedEffectPrefab != null )
			{
				Transform trnfDam = Instantiate( sklAtkObj.skillVO.skillAttackedEffectPrefab, trnfDmg.position, trnfDmg.rotation ) as Transform;
				Destroy( trnfDam.gameObject, 3.0f );
			}
			
			if( sklAtkObj.skillVO.skillGeneralAttackedEffectPrefab != null )
			{
				Transform trnfGenAttackedEff = Instantiate( sklAtkObj.skillVO.skillGeneralAttackedEffectPrefab, trnfDmg.position, trnfDmg.rotation ) as Transform;
				Destroy( trnfGenAttackedEff.gameObject, nTm );
			}
			
			// Skill damage scales the enemy's AttackTotalPoint by skillAttackPoint: 200 × 0.5 ×
			// 1100/1200 = 91.67, which rounds up to 92.
			int nDmg = ( int )Mathf.Ceil( enemy.Hero.AttackTotalPoint * sklAtkObj.skillVO.skillAttackPoint * ((1000.0f + (20.0f * m_heroVO.EnchantLevel)) / (1000.0f + (20.0f * m_heroVO.EnchantLevel) + m_heroVO.DefencePoint)));

			// Every skill hit deals at least 1 damage before the attribute bonus.
			if( nDmg == 0 )
			{
				nDmg = 1;
			}
			
			if( ( enemy.Hero.AttributeType + 2 ) % 5 == m_heroVO.AttributeType )
			{
				nDmg = ( int )( nDmg * 1.1f );
			}
			
			audio.PlayOneShot( sklAtkObj.skillVO.skillAttackedSoundEffect );
			
			m_heroVO.AddHealthPoint( -nDmg );
			DamageEffect( nDmg );
			
			// DamageProcess runs before the debuffs below are applied.
			DamageProcess();
			
			if( sklAtkObj.skillVO.skillType == "D" )
			{				
				//Debuff
				if( sklAtkObj.skillVO.stat == "A" )
				{
					// Reapplying a stat debuff restarts its timer, so the newest effectTime counts
					// from now.
					StopCoroutine( "StartDebuffAttack" );
			
					m_heroVO.DebuffAttack = sklAtkObj.skillVO.incRatio;
			
					// Each application spawns a new visual that destroys itself after effectTime;
					// the field keeps only the latest one.
					m_trnfDebufAtk = Instantiate( sklAtkObj.skillVO.DebuffEffect, transform.position, transform.rotation ) as Transform;
					m_trnfDebufAtk.parent = m_trnfChar;
					
					Destroy( m_trnfDebufAtk.gameObject, sklAtkObj.skillVO.effectTime );
				
					TextEffect( "[FF3C00]Atk Down[-]" );
			
					m_nDebufAtkTm = sklAtkObj.skillVO.effectTime;
					StartCoroutine( "StartDebuffAttack" );
				}
				else if( sklAtkObj.skillVO.stat == "D" )
				{
					StopCoroutine( "StartDebuffDefense" );
			
					m_heroVO.DebuffDefense = sklAtkObj.skillVO.incRatio;
				
					m_trnfDebufDef = Instantiate( sklAtkObj.skillVO.DebuffEffect, transform.position, transform.rotation ) as Transform;
					m_trnfDebufDef.parent = m_trnfChar;
					
					Destroy( m_trnfDebufDef.gameObject, sklAtkObj.skillVO.effectTime );
				
					TextEffect( "[FF3C00]Def Down[-]" );
			
					m_nDebufDefTm = sklAtkObj.skillVO.effectTime;
					StartCoroutine( "StartDebuffDefense" );
				}
				else if( sklAtkObj.skillVO.stat == "S" )
				{
					StopCoroutine( "StartDebuffAttackSpeed" );
					
					m_heroVO.DebuffAttackSpeed = sklAtkObj.skillVO.incRatio;
				
					m_trnfDebufAtkSpd = Instantiate( sklAtkObj.skillVO.DebuffEffect, transform.position, transform.rotation ) as Transform;
					m_trnfDebufAtkSpd.parent = m_trnfChar;
					
					Destroy( m_trnfDebufAtkSpd.gameObject, sklAtkObj.skillVO.effectTime );
				
					TextEffect( "[FF3C00]Atk Spd Down[-]" );
					
					m_nDebufAtkSpdTm = sklAtkObj.skillVO.effectTime;
					StartCoroutine( "StartDebuffAttackSpeed" );
				}
			}
			else if( sklAtkObj.skillVO.skillType == "T" )
			{
				if( sklAtkObj.skillVO.stat == "P" )
				{
					int nOrgCnt = m_nPosnCnt;
					
					// effectTime is split into 0.5 s ticks. With effectTime 3 there are 6 ticks,
					// and with AttackTotalPoint 200 and incRatio 0.3 each tick deals ceil(60 / 6)
					// = 10.
					m_nPosnCnt = ( int )( sklAtkObj.skillVO.effectTime / 0.5f );
					m_nPosnDmg = ( int )Mathf.Ceil( ( enemy.Hero.AttackTotalPoint * sklAtkObj.skillVO.incRatio ) / m_nPosnCnt );
					
					// The tick coroutine starts only when none is running; otherwise the running
					// loop picks up the new count and damage, refreshing the effect.
					if( nOrgCnt == 0 )
					{
						StartCoroutine( "ProcessPoison" );
					}
					
					// One visual per damage-over-time type, kept until its tick loop ends.
					if( m_trnfPosn == null )
					{
						m_trnfPosn = Instantiate( sklAtkObj.skillVO.DebuffEffect, transform.position, transform.rotation ) as Transform;
						m_trnfPosn.parent = m_trnfChar;
					}
				
					TextEffect( "[FF3C00]中毒[-]" );
				}
				else if( sklAtkObj.skillVO.stat == "B" )
				{
					int nOrgCnt = m_nBldCnt;
					
					m_nBldCnt = ( int )( sklAtkObj.skillVO.effectTime / 0.5f );
					m_nBldDmg = ( int )Mathf.Ceil( ( enemy.Hero.AttackTotalPoint * sklAtkObj.skillVO.incRatio ) / m_nBldCnt );
					
					if( nOrgCnt == 0 )
					{
						StartCoroutine( "ProcessBlood" );
					}
					
					if( m_trnfBld == null )
					{
						m_trnfBld = Instantiate( sklAtkObj.skillVO.DebuffEffect, transform.position, transform.rotation ) as Transform;
						m_trnfBld.parent = m_trnfChar;
					}
				
					TextEffect( "[FF3C00]出血[-]" );
				}
				else if( sklAtkObj.skillVO.stat == "F" )
				{
					int nOrgCnt = m_nFireCnt;
					
					m_nFireCnt = ( int )( sklAtkObj.skillVO.effectTime / 0.5f );
					m_nFireDmg = ( int )Mathf.Ceil( ( enemy.Hero.AttackTotalPoint * sklAtkObj.skillVO.incRatio ) / m_nFireCnt );
					
					if( nOrgCnt == 0 )
					{
						StartCoroutine( "ProcessFire" );
					}
					
					if( m_trnfFire == null )
					{
						m_trnfFire = Instantiate( sklAtkObj.skillVO.DebuffEffect, transform.position, transform.rotation ) as Transform;
						m_trnfFire.parent = m_trnfChar;
					}
					TextEffect( "[FF3C00]火傷[-]" );
				}
			}
			else if( sklAtkObj.skillVO.skillType == "S" )
			{
				// Crowd control stops the hero. The earlier m_bStop is saved so the electric-shock
				// early return can put it back.
				bool bPrevStop = m_bStop;
				m_bStop = true;
				Transform trnfTop = m_trnfChar.Find( "pos_top" );
				
				if( sklAtkObj.skillVO.stat == "S" )
				{
					if( m_trnfStun == null )
					{
						// The stun visual sits 0.5 above pos_top; the other crowd-control visuals
						// sit at the root or at pos_middle.
						m_trnfStun = Instantiate( sklAtkObj.skillVO.DebuffEffect, new Vector3( trnfTop.position.x, trnfTop.position.y + 0.5f, trnfTop.position.z ), transform.rotation ) as Transform;
						m_trnfStun.parent = m_trnfChar;
					}
					
					// Every application starts its own timer and adds to the stack count, so
					// overlapping stuns end only when the last timer finishes.
					StartCoroutine( "ProcessStun", sklAtkObj.skillVO.effectTime );
					++m_nStunCnt;
				
					TextEffect( "[FF3C00]気絶[-]" );
				}
				else if( sklAtkObj.skillVO.stat == "I" )
				{
					if( m_trnfIce == null )
					{
						m_trnfIce = Instantiate( sklAtkObj.skillVO.DebuffEffect, transform.position, transform.rotation ) as Transform;
						m_trnfIce.parent = m_trnfChar;	
					}
					StartCoroutine( "ProcessIce", sklAtkObj.skillVO.effectTime );
					++m_nIceCnt;
				
					TextEffect( "[FF3C00]凍結[-]" );
				}
				else if( sklAtkObj.skillVO.stat == "P" )
				{
					if( m_trnfPanic == null )
					{
						m_trnfPanic = Instantiate( sklAtkObj.skillVO.DebuffEffect, transform.position, transform.rotation ) as Transform;
						m_trnfPanic.parent = m_trnfChar;
					}
					
					StartCoroutine( "ProcessPanic", sklAtkObj.skillVO.effectTime );
					++m_nPanicCnt;
				
					TextEffect( "[FF3C00]恐怖[-]" );
				}
				else if( sklAtkObj.skillVO.stat == "L" )
				{
					// Models without pos_middle cannot show the shock; the hit is ignored and the
					// previous stop state is restored.
					if( m_trnfChar.Find( "pos_middle" ) == null )
					{
						m_bStop = bPrevStop;
						return;
					}
					
					if( m_trnfElcStk == null )
					{
						m_trnfElcStk = Instantiate( sklAtkObj.skillVO.DebuffEffect, m_trnfChar.Find( "pos_middle" ).position, transform.rotation ) as Transform;
						m_trnfElcStk.parent = m_trnfChar.Find( "pos_middle" );
					}
					StartCoroutine( "ProcessEShock", sklAtkObj.skillVO.effectTime );
					++m_nEShkCnt;
				
					TextEffect( "[FF3C00]感電[-]" );
				}

				// Cancels any move or attack in progress and clears the Animator flags so the hero
				// freezes in place.
				m_navMeshAgent.Stop( true );
				
				m_bMove = false;
				m_bAttack = false;

				if( m_trnfAtkEff != null )
				{
					Destroy( m_trnfAtkEff.gameObject );
				}

				m_bDamage = false;

				m_animator.SetBool( "IsMove", m_bMove );
				m_animator.SetBool( "IsAttack", m_bAttack );
				m_animator.SetBool( "IsDamage", m_bDamage );
			}
		}
	}

	/// <summary>
	/// Ticks every 0.5 s until m_nPosnCnt reaches 0, dealing m_nPosnDmg per tick; when the count
	/// hits 0 it removes the visual and exits. ProcessBlood and ProcessFire work the same way with
	/// their own fields.
	/// </summary>
	IEnumerator ProcessPoison()
	{
		while( true )
		{
			if( m_nPosnCnt == 0 )
			{
				if( m_trnfPosn != null )
				{
					DestroyImmediate( m_trnfPosn.gameObject );
				}
				m_nPosnDmg = 0;
				break;
			}
			
			yield return new WaitForSeconds( 0.5f );
			--m_nPosnCnt;
			
			// RemoveDebuff can zero the count during the wait, which makes it -1 here, so no
			// damage is dealt for that tick.
			if( m_nPosnCnt >= 0 )
			{
				m_heroVO.AddHealthPoint( -1 * m_nPosnDmg );
				DamageEffect( m_nPosnDmg );
				DamageProcess();
			}
		}
	}

	IEnumerator ProcessBlood()
	{
		while( true )
		{
			if( m_nBldCnt == 0 )
			{
				if( m_trnfBld != null )
				{
					DestroyImmediate( m_trnfBld.gameObject );
				}
				m_nBldDmg = 0;
				break;
			}
			
			yield return new WaitForSeconds( 0.5f );
			--m_nBldCnt;
			
			if( m_nBldCnt >= 0 )
			{
				m_heroVO.AddHealthPoint( -1 * m_nBldDmg );
				DamageEffect( m_nBldDmg );
				DamageProcess();
			}
		}
	}

	IEnumerator ProcessFire()
	{
		while( true )
		{
			if( m_nFireCnt == 0 )
			{
				if( m_trnfFire != null )
				{
					DestroyImmediate( m_trnfFire.gameObject );
				}
				m_nFireDmg = 0;
				break;
			}
			
			yield return new WaitForSeconds( 0.5f );
			--m_nFireCnt;
			
			if( m_nFireCnt >= 0 )
			{
				m_heroVO.AddHealthPoint( -1 * m_nFireDmg );
				DamageEffect( m_nFireDmg );
				DamageProcess();
			}
		}
	}

	/// <summary>
	/// Counts the crowd-control visuals still alive; movement resumes only when this is 0.
	/// </summary>
	int GetStunCount()
	{
		int i = 0;
		if( m_trnfStun != null ) { i++; }
		if( m_trnfIce != null ) { i++; }
		if( m_trnfPanic != null ) { i++; }
		if( m_trnfElcStk != null ) { i++; }
		
		return i;
	}
	
	/// <summary>
	/// Holds the hero for nSec seconds. The visual is removed only when the last stacked stun
	/// expires, and m_bStop clears only if no other crowd-control visual remains; ice, panic and
	/// shock follow the same pattern.
	/// </summary>
	IEnumerator ProcessStun( int nSec )
	{
		m_bMove = false;
		m_animator.SetBool( "IsMove", m_bMove );

		yield return new WaitForSeconds( nSec );
		
		m_nStunCnt--;
		if( m_nStunCnt <= 0 )
		{
			if( m_trnfStun != null )
			{
				DestroyImmediate( m_trnfStun.gameObject );
				m_trnfStun = null;
			}

			if( GetStunCount() == 0 )
			{
				m_bStop = false;
			}
		}
		// GoNext runs after every expiry; it does nothing beyond resetting flags while m_bStop is
		// still set.
		StartCoroutine( "GoNext" );
	}

	IEnumerator ProcessIce( int nSec )
	{	
		m_bMove = false;
		m_animator.SetBool( "IsMove", m_bMove );

		yield return new WaitForSeconds( nSec );
		
		m_nIceCnt--;
		if( m_nIceCnt <= 0 )
		{
			if( m_trnfIce != null )
			{
				DestroyImmediate( m_trnfIce.gameObject );
				m_trnfIce = null;
			}

			if( GetStunCount() == 0 )
			{
				m_bStop = false;
			}
		}
		StartCoroutine( "GoNext" );
	}

	IEnumerator ProcessPanic( int nSec )
	{
		m_bMove = false;
		m_animator.SetBool( "IsMove", m_bMove );

		yield return new WaitForSeconds( nSec );
		
		m_nPanicCnt--;
		if( m_nPanicCnt <= 0 )
		{
			if( m_trnfPanic != null )
			{
				DestroyImmediate( m_trnfPanic.gameObject );
				m_trnfPanic = null;
			}

			if( GetStunCount() == 0 )
			{
				m_bStop = false;
			}
		}
		StartCoroutine( "GoNext" );
	}

	IEnumerator ProcessEShock( int nSec )
	{		
		m_bMove = false;
		m_animator.SetBool( "IsMove", m_bMove );

		yield return new WaitForSeconds( nSec );
		
		m_nEShkCnt--;
		if( m_nEShkCnt <= 0 )
		{
			if( m_trnfElcStk != null )
			{
				DestroyImmediate( m_trnfElcStk.gameObject );
				m_trnfElcStk = null;
			}

			if( GetStunCount() == 0 )
			{
				m_bStop = false;
			}
		}
		StartCoroutine( "GoNext" );
	}

	/// <summary>
	/// Clears the attack debuff after the duration read when it starts; SkillDamaged restarts it on
	/// reapplication.
	/// </summary>
	IEnumerator StartDebuffAttack()
	{
		yield return new WaitForSeconds( m_nDebufAtkTm );
		m_heroVO.DebuffAttack = 0;
	}
	
	IEnumerator StartDebuffDefense()
	{
		yield return new WaitForSeconds( m_nDebufDefTm );
		m_heroVO.DebuffDefense = 0;
	}
	
	IEnumerator StartDebuffAttackSpeed()
	{
		yield return new WaitForSeconds( m_nDebufAtkSpdTm );
		m_heroVO.DebuffAttackSpeed = 0;
	}

	/// <summary>
	/// Retargets after 0.01 s. A stopped hero only clears its move and attack state; otherwise,
	/// with no skill pending, it attacks the skill target if valid, or else the nearest opponent.
	/// </summary>
	IEnumerator GoNext()
	{
		yield return new WaitForSeconds( 0.01f );
		if (m_bStop)
		{
			m_bMove = false;
			m_bAttack = false;

			if (m_trnfAtkEff != null)
			{
				Destroy(m_trnfAtkEff.gameObject);
			}

			m_bDamage = false;

			m_animator.SetBool("IsMove", m_bMove);
			m_animator.SetBool("IsAttack", m_bAttack);
			m_animator.SetBool("IsDamage", m_bDamage);
		}
		else if( m_heroVO.SelectedSkillIndex == -1 )
		{
			m_heroVO.SelectedSkillIndex = -1;
			
			GameObject gmObj = null;
			// The skill target is consumed into a normal attack, so after a skill the hero keeps
			// hitting the same opponent.
			if( m_trgtSkMon != null && m_trgtSkMon.tag == STR_TARGET )
			{
				gmObj = m_trgtSkMon;
				m_trgtSkMon = null;
			}
			else
			{
				gmObj = GetMinDistMonster();				
			}

			if( gmObj != null )
			{
				AttackMonster( "A", gmObj, m_heroVO.AttackRange );	
			}
			else
			{
				// No opponent found and none tagged in the scene, so Finish is called.
				GameObject[] objs = GameObject.FindGameObjectsWithTag( STR_TARGET );
				if( objs.Length == 0 )
				{
					Finish();
				}
			}
		}
	}

	/// <summary>
	/// Fires the selected skill from the animation: resets its cooldown, shakes the camera, then
	/// runs the offensive, buff or heal branch by SkillType. Nothing happens when no skill is
	/// selected.
	/// </summary>
	public override void SkillAttackHandler()
	{
		if( m_heroVO.SelectedSkillIndex == -1 )
		{
			return;
		}
		
		if( m_heroVO.SelectedSkillIndex > -1 )
		{
			m_heroVO.ResetSkillCoolTime( m_heroVO.SelectedSkillIndex );
			m_heroVO.UseSkill( m_heroVO.SelectedSkillIndex );				

			Camera.main.SendMessage("OnShakeCamera");
			
			if( m_heroVO.SkillType == "A" || m_heroVO.SkillType == "T" || m_heroVO.SkillType == "S" || m_heroVO.SkillType == "D" )
			{
				Vector3 v3Effect = transform.position;
				Vector3 v3Rot = transform.position;
				
				// SkillEffect2Position 0 uses root positions and 1 uses the pos_middle point.
				// SkillEffect2Object "P" places the effect on the caster (v3Rot); other values
				// place it on the skill target, or on the caster when there is none.
				switch( m_heroVO.SkillEffect2Position )
				{
				case 0: // Position
					if( m_heroVO.SkillEffect2Object == "P" )
					{
						v3Rot = transform.position;
					}
					else if( m_trgtSkMon == null )
					{
						v3Effect = transform.position;
					}
					else
					{
						v3Effect = m_trgtSkMon.transform.position;
					}
					break;
					
				case 1:
					if( m_heroVO.SkillEffect2Object == "P" )
					{
						v3Rot = m_trnfChar.transform.Find( "pos_middle" ).position;
					}
					else if( m_trgtSkMon == null )
					{
						v3Effect = m_trnfChar.transform.Find( "pos_middle" ).position;
					}
					else
					{
						CTPVPEnemy enemy = m_trgtSkMon.GetComponent<CTPVPEnemy>();
						v3Effect = enemy.TransformChar.Find( "pos_middle" ).position;
					}
					break;
				}

				if( m_heroVO.SkillEffect2 != null )
				{
					Transform trnfSkllEff2 = null;

					if( m_heroVO.SkillEffect2Object == "P" )
					{
						trnfSkllEff2 = Instantiate( m_heroVO.SkillEffect2, v3Rot, transform.rotation ) as Transform;
					}
					else if( m_heroVO.SkillEffect2Object == "M" )
					{
						trnfSkllEff2 = Instantiate(m_heroVO.SkillEffect2, v3Effect, transform.rotation) as Transform;
					}

					Destroy( trnfSkllEff2.gameObject, 3.0f );
				}
				
				// The projectile effect is cosmetic here: it is pushed forward and destroyed after
				// 1 s, while the damage comes from StartSkillAttack.
				if( m_heroVO.SkillProjectileEffect != null )
				{
					Transform trnfSklProj = ( Transform )Instantiate( m_heroVO.SkillProjectileEffect, m_trnfChar.transform.Find( "pos_bullet" ).position, transform.rotation );
					
					trnfSklProj.rigidbody.AddForce( transform.forward * 50f );
					Destroy( trnfSklProj.gameObject, 1);
				}

				// v3Effect is passed as the starting centre, but StartSkillAttack recomputes the
				// centre for "M" skills in every round.
				StartCoroutine( "StartSkillAttack", v3Effect );
			}
			else if( m_heroVO.SkillType == "B" )
			{
				Transform trnfBuffEff = null;

				// Each buff stat sets one hero buff to IncRatio, attaches a visual for EffectTime
				// and shows a floating label.
				switch( m_heroVO.Stat )
				{
					case "D" : //Defence
						m_heroVO.BuffDefence = m_heroVO.IncRatio;
						trnfBuffEff = Instantiate( m_heroVO.SkillEffect2, m_trnfChar.Find( "pos_middle" ).position, transform.rotation ) as Transform;
						trnfBuffEff.parent = m_trnfChar.Find( "pos_middle" );

						Destroy( trnfBuffEff.gameObject, m_heroVO.EffectTime );

						TextEffect( "[00EA37]Def  Up![-]" );

						break;
						
					case "A" : // Attack
						m_heroVO.BuffAttack = m_heroVO.IncRatio;
						trnfBuffEff = Instantiate( m_heroVO.SkillEffect2, transform.position, transform.rotation ) as Transform;
						trnfBuffEff.parent = m_trnfChar;

						Destroy( trnfBuffEff.gameObject, m_heroVO.EffectTime );
				
						TextEffect( "[00EA37]Atk Up![-]" );
						break;
						
					case "S" : // Attack Speed
						m_heroVO.BuffAttackSpeed = m_heroVO.IncRatio;
						trnfBuffEff = Instantiate( m_heroVO.SkillEffect2, transform.position, transform.rotation ) as Transform;
						trnfBuffEff.parent = m_trnfChar;

						Destroy( trnfBuffEff.gameObject, m_heroVO.EffectTime );
				
						TextEffect( "[00EA37]Atk Spd Up![-]" );
						break;
					
				case "C" : // Critical
						m_heroVO.BuffCritical = m_heroVO.IncRatio;
						trnfBuffEff = Instantiate( m_heroVO.SkillEffect2, transform.position, transform.rotation ) as Transform;
						trnfBuffEff.parent = m_trnfChar;
					
						Destroy( trnfBuffEff.gameObject, m_heroVO.EffectTime );
				
						TextEffect( "[00EA37]Critical Up![-]" );
						break;							
				}

				// Only a recognised stat spawns a visual, so only those schedule RemoveBuff.
				if( trnfBuffEff != null )
				{
					StartCoroutine( RemoveBuff( m_heroVO.Stat, m_heroVO.EffectTime ) );
				}
			}
			else if( m_heroVO.SkillType == "H" )
			{
				// Heals add HealthPoint × Character.skillAttack; HealthPoint 1000 with 0.2 adds
				// 200, shown as an integer.
				if( m_heroVO.CurrentHealthPoint > 0 )
				{
					Transform trnfHeal = Instantiate( m_heroVO.SkillEffect, transform.position, transform.rotation ) as Transform;
					trnfHeal.parent = m_trnfChar;
					
					float fTotalAdd = m_heroVO.HealthPoint * m_heroVO.Character.skillAttack;
					
					m_heroVO.AddHealthPoint( m_heroVO.HealthPoint * m_heroVO.Character.skillAttack );
					HealEffect( ( int )fTotalAdd );
					Destroy( trnfHeal.gameObject, m_heroVO.EffectTime );
					
					UISlider uiSlid = m_trnfHpBar.Find( "Progress Bar" ).GetComponent<UISlider>();
					// Both the hero's bar and the team slider are set to the hero's own health
					// ratio.
					m_slider.value = uiSlid.value = m_heroVO.CurrentHealthRatio;
					
					TextEffect( "[00EA37]ヒール![-]" );

					//HP Heal.
				}
			}
		}
	}

	IEnumerator StartSkillAttack( Vector3 v3 )
	{
		// The skill is read before the first wait, because AnimationEndHandler resets
		// SelectedSkillIndex to -1 before later rounds run.
		CSkillVO skillVO = m_heroVO.SkillList[ m_heroVO.SelectedSkillIndex ];
		
		yield return new WaitForSeconds( skillVO.SkillDelay );
		for( int i = 0; i < skillVO.SkillCount; i++ )
		{
			GameObject[] gmObjsMons = GameObject.FindGameObjectsWithTag( STR_TARGET );	
			foreach( GameObject mon in gmObjsMons )
			{
				float fDist = 0;
				// For "M" the centre follows the current skill target, or the caster when there is
				// none; for "P" it is always the caster. Any other value leaves fDist at 0, which
				// passes the range test.
				if( skillVO.skillDamageObject == "M" )
				{			
					if( m_trgtSkMon == null )
					{
						v3 = transform.position;
					}
					else
					{
						v3 = m_trgtSkMon.transform.position;	
					}
					
					fDist = Vector3.Distance( v3, mon.transform.position );
				}
				else if( skillVO.skillDamageObject == "P" )
				{
					fDist = Vector3.Distance( transform.position, mon.transform.position );
				}
			
				CTPVPEnemy monster = mon.GetComponent<CTPVPEnemy>();
				// Hits every opponent within skillDamageRange + ReviseRange + 0.5 of the centre:
				// with range 3 and ReviseRange 2, up to 5.5 units away.
				if( fDist <= ( skillVO.skillDamageRange + monster.ReviseRange + 0.5f ) )
				{
					mon.SendMessage( "SkillDamaged", new SkillAttackObject( gameObject, skillVO ) );
				}
			}
			
			// With SkillCount 3 there are three damage rounds, SkillDuration apart, after the
			// initial SkillDelay.
			yield return new WaitForSeconds( skillVO.SkillDuration );
		}		
	}

	/// <summary>
	/// After nTm seconds it zeroes only the buff for stat sDv, leaving the other buffs untouched.
	/// </summary>
	IEnumerator RemoveBuff( string sDv, int nTm )
	{		
		yield return new WaitForSeconds( nTm );
		switch( sDv )
		{
		case "D":
			m_heroVO.BuffDefence = 0;
			break;
		case "A":
			m_heroVO.BuffAttack = 0;
			break;
		case "S":
			m_heroVO.BuffAttackSpeed = 0;
			break;
		case "C":
			m_heroVO.BuffCritical = 0;
			break;
		}
	}

	/// <summary>
	/// Uses the equipped active item once its cooldown is met, but never while dead, finished or
	/// stopped. StartPlayGame calls it right after clearing m_bStop.
	/// </summary>
	public void UseActiveItem()
	{
		if (m_bDead || m_bFinish)
		{
			return;
		}

		if (m_bStop)
        {
			return;
        }

		// The cooldown is reset before the effect is applied, so a second call in the same frame
		// does nothing.
		if( m_heroVO.ActiveItemCoolTime >= m_heroVO.ActiveItemCooldownTime )
		{
			CActiveItemVO activeItemVO = CGameProxy.Instance.GetActiveItem( m_heroVO.ActiveItemCode );
			m_heroVO.ActiveItemCoolTime = 0;
			
			Transform trnfActive = Instantiate( m_trnfActPrf, transform.position, transform.rotation ) as Transform;
			Destroy( trnfActive.gameObject, 2.0f );	
			UseActiveItemFinishHandler( activeItemVO.Price );
			
			string sTxt = string.Empty;
			// The label depends on ActiveItemCode 1 to 9; any other code shows an empty text.
			switch (m_heroVO.ActiveItemCode)
			{
				case 1: sTxt = "[00EA37]ヒール![-]"; break;
				case 2: sTxt = "[00EA37]Atk Up![-]"; break;
				case 3: sTxt = "[00EA37]Def  Up![-]"; break;
				case 4: sTxt = "[00EA37]Atk Spd Up![-]"; break;
				case 5: sTxt = "[00EA37]Critical Up![-]"; break;
				case 6: sTxt = "[00EA37]スキルCD Reset![-]"; break;
				case 7: sTxt = "[00EA37]タッグCD Reset![-]"; break;
				case 8: sTxt = "[00EA37]キュア![-]"; break;
				case 9: sTxt = "[00EA37]無敵発動![-]"; break;
			}
			
			TextEffect( sTxt );
		}
	}

	/// <summary>
	/// Drops targets and stops the agent, then applies the item's stat effect for effects "A", "D",
	/// "P" and "C" for SkillTime seconds. Other effects only play the sound. GoNext then picks a
	/// new target.
	/// </summary>
	void UseActiveItemFinishHandler( int nGold )
	{
		CActiveItemVO activeItemVO = CGameProxy.Instance.GetActiveItem( m_heroVO.ActiveItemCode );
		
		m_trgtMon = null;
		m_trgtSkMon = null;
		m_navMeshAgent.Stop( true );
		PlaySoundHandler( 58 ); //アイテム
		switch( activeItemVO.Effect )
		{
		case "A" :
			m_trnfActEff = Instantiate( activeItemVO.ActiveEffect, transform.position, transform.rotation ) as Transform;
			m_trnfActEff.parent = m_trnfChar;
			m_heroVO.ActiveAttack = activeItemVO.Value;
			StartCoroutine( "ResetActiveItem", activeItemVO.SkillTime );
			break;
			
		case "D" :
			m_trnfActEff = Instantiate( activeItemVO.ActiveEffect, m_trnfChar.Find( "pos_middle" ).position, transform.rotation ) as Transform;
			m_trnfActEff.parent = m_trnfChar.Find( "pos_middle" );
			m_heroVO.ActiveDefence = activeItemVO.Value;
			StartCoroutine( "ResetActiveItem", activeItemVO.SkillTime );
			break;
			
		case "P" :
			m_trnfActEff = Instantiate( activeItemVO.ActiveEffect, transform.position, transform.rotation ) as Transform;
			m_trnfActEff.parent = m_trnfChar;
			m_heroVO.ActiveAttackSpeed = activeItemVO.Value;
			StartCoroutine( "ResetActiveItem", activeItemVO.SkillTime );
			break;

		case "C" :
			m_trnfActEff = Instantiate( activeItemVO.ActiveEffect, transform.position, transform.rotation ) as Transform;
			m_trnfActEff.parent = m_trnfChar;
			m_heroVO.ActiveCritical = activeItemVO.Value;
			StartCoroutine( "ResetActiveItem", activeItemVO.SkillTime );
			break;
		}
		
		// GoNext waits 0.01 s before retargeting, so both targets stay null for that moment.
		StartCoroutine( "GoNext" );
	}

	/// <summary>
	/// Resets all active-item stats through ResetActive. Only the latest effect visual is held in
	/// m_trnfActEff, so only that one is destroyed here.
	/// </summary>
	IEnumerator ResetActiveItem( float fSec )
	{
		yield return new WaitForSeconds( fSec );
		m_heroVO.ResetActive();
		if (m_trnfActEff != null)
		{
			Destroy(m_trnfActEff.gameObject);
		}
	}

	/// <summary>
	/// Plays a clip chosen by code. Codes not listed play nothing, and every code ends by restoring
	/// the volume to 1.
	/// </summary>
	public override void PlaySoundHandler( int nSnd )
	{
		switch( nSnd )
		{
		case 0://移動
			audio.PlayOneShot( m_heroVO.RunSoundEffect );
			break;
			
		case 1://通常攻撃
			// The attack and skill sounds play at 0.7 volume, and only while the hero still has a
			// valid target or a selected skill.
			audio.volume = 0.7f;
			
			if( m_trgtMon != null && m_trgtMon.tag == STR_TARGET )
			{
				audio.PlayOneShot( m_heroVO.AttackSoundEffect );
			}
			break;
			
		case 2://通常被打撃
			audio.PlayOneShot( m_heroVO.AttackedSoundEffect );
			break;
			
		case 3://スキル使用
			audio.volume = 0.7f;
			
			if( m_heroVO.SelectedSkillIndex > -1 )
			{
				audio.PlayOneShot( m_heroVO.SkillSoundEffect );
			}
			break;
			
		case 4://死
			audio.PlayOneShot( m_heroVO.DeathVoice );
			break;
			
		case 50://試合に負ける
			Camera.main.audio.Stop();
			audio.PlayOneShot( m_bundleSnds.Load( "001_dg_lose_001", typeof( AudioClip ) ) as AudioClip );
			break;
			
		case 51://試合に勝つ
			Camera.main.audio.Stop();
			
			if( audio != null && m_bundleSnds != null )
			{
				AudioClip auClp = m_bundleSnds.Load( "001_dg_win_001", typeof( AudioClip ) ) as AudioClip;
				if( auClp != null )
				{
					audio.PlayOneShot( m_bundleSnds.Load( "001_dg_win_001", typeof( AudioClip ) ) as AudioClip );
				}
			}
			break;
		}
		audio.volume = 1;
	}
	
	/// <summary>
	/// Animation-event effects. Event 1 spawns the basic-attack visual and projectile, or retargets
	/// when the target is gone; event 2 spawns the skill visual. Dead or untagged heroes ignore
	/// both.
	/// </summary>
	public override void AnimationEffectHandler( int nEff )
	{
		Transform trnfSkillEff = null;
			
		switch( nEff )
		{
		case 1: //Attack
			if( m_bDead || transform.tag != "Player" )
			{
				return;
			}
			
			// Attack visuals spawn only while nearly stationary or already attacking, so an attack
			// event that lands mid-run shows nothing.
			if( m_navMeshAgent.velocity.magnitude < 0.1f || m_bAttack )
			{
				if( m_bFinish == false )
				{
					if( m_trgtMon != null )
					{
						transform.LookAt( m_trgtMon.transform.position );
					}

					m_trnfAtkEff = ( Transform )Instantiate( m_heroVO.AttackEffect, transform.position, transform.rotation );
					Transform trnfAttackEffChild = m_trnfAtkEff.GetChild( 0 );
					if( trnfAttackEffChild != null )
					{
						NcAttachPrefab attachPrefab = trnfAttackEffChild.GetComponent<NcAttachPrefab>();
						if( attachPrefab != null )
						{
							// The first child's NcAttachPrefab speed is tied to the hero's attack
							// speed.
							attachPrefab.m_fPrefabSpeed = m_heroVO.AttackSpeed;
						}
					}
					
					m_trnfAtkEff.parent = m_trnfChar;
					Destroy( m_trnfAtkEff.gameObject, 2.0f );

					// The projectile carries this object as its shooter. The hit itself goes
					// through AttackHandler, so this is the visual side of the attack.
					if (m_trgtMon != null) {
						if( m_heroVO.Projectile != null )
						{
							Transform trnfPrj = ( Transform )Instantiate( m_heroVO.Projectile, m_trnfChar.transform.Find( "pos_bullet" ).position, transform.rotation );
						
							CProjectile proj = trnfPrj.GetComponent<CProjectile>();
							proj.Shooter = "V";
							proj.PVP = 1;
							proj.ShootGameObject = gameObject;
							
							trnfPrj.rigidbody.AddForce( transform.forward * 100f );
						}
					}
					else
					{
						if (m_trnfAtkEff != null)
						{
							Destroy(m_trnfAtkEff.gameObject);
						}

						// The target vanished during the swing, so the attack visual is removed
						// and GoNext finds a new target.
						if (m_bDead == false)
						{
							StartCoroutine("GoNext");
						}
					}
				}
			}
			
			break;
			
		case 2: //Special Attack
			if( m_bDead || transform.tag != "Player" )
			{
				return;
			}
			
			// The skill visual replaces any basic-attack visual and lasts 3 s.
			if( m_heroVO.SelectedSkillIndex > -1 )
			{
				if( m_trnfAtkEff != null )
				{
					Destroy( m_trnfAtkEff.gameObject );
				}
			
				if( m_heroVO.SkillEffect != null )
				{
					trnfSkillEff = Instantiate( m_heroVO.SkillEffect, transform.position, transform.rotation ) as Transform;
					trnfSkillEff.parent = m_trnfChar;
				
					Destroy( trnfSkillEff.gameObject, 3.0f );
				}
			}
			
			break;	
		}
	}

	/// <summary>
	/// Delivers a basic hit when the target is within AttackRange + ReviseRange + 1.0, one unit
	/// more lenient than Update's start check. Otherwise the hero chases again; without a valid
	/// target the attack is cancelled.
	/// </summary>
	public override void AttackHandler()
	{
		if( m_trgtMon != null && m_trgtMon.tag == STR_TARGET )
		{		
			CTPVPEnemy enemy = m_trgtMon.GetComponent<CTPVPEnemy>();
			if( Vector3.Distance( transform.position, m_trgtMon.transform.position ) <= ( m_heroVO.AttackRange + enemy.ReviseRange + 1.0f ) )
			{
				// The opponent's Damaged receives this GameObject and computes the damage from
				// this hero's stats.
				m_trgtMon.SendMessage( "Damaged", gameObject );		
			}
			else
			{
				AttackMonster( "A", m_trgtMon, m_heroVO.AttackRange );
			}
		}
		else
		{
			m_bAttack = false;

			if( m_trnfAtkEff != null )
			{
				Destroy( m_trnfAtkEff.gameObject );
			}
		}
	}

	/// <summary>
	/// Closes out animations. "dmg" clears the hit reaction; "skill" clears the selection and
	/// continues on the skill target, or stops attacking when that target is gone; "dead" hides the
	/// HP bar.
	/// </summary>
	public override void AnimationEndHandler( string sAni )
	{
		switch( sAni )
		{
		case "dmg" : 
			m_bDamage = false;
			m_animator.SetBool( "IsDamage", m_bDamage );
			break;
			
		case "skill" : 
			m_heroVO.SelectedSkillIndex = -1;
			m_animator.SetInteger( "SkillIdx", m_heroVO.SelectedSkillIndex );
			m_bSkill = false;

			// A still-valid skill target is turned into the normal target by GoNext; otherwise
			// StopAttack clears everything and retargets.
			if( m_trgtSkMon != null && m_trgtSkMon.tag == STR_TARGET )
			{
				StartCoroutine( "GoNext" );
			}
			else
			{
				m_trgtSkMon = null;
				StopAttack();
			}
			break;

        case "dead":
            m_trnfHpBar.gameObject.SetActive(false);
            break;
        }
	}
}
