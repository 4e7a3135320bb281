/*
 * Drives one opposing unit in a guild battle. It owns a hero model placed in a numbered slot,
 * walks it with a NavMeshAgent toward objects tagged "Player", plays attack and skill animations,
 * and takes damage sent to it by messages. Start reads the slot from the object name. The Hero
 * setter registers the hero with the stage and rebuilds the model through Init, and StartPlayGame
 * launches the GoNext targeting coroutine and the PlayAutoSkill loop. Each frame Update turns
 * target distance into move, attack or skill animator flags, while animation events call back into
 * AttackHandler, SkillAttackHandler, AnimationEffectHandler and AnimationEndHandler. Damaged and
 * SkillDamaged reduce health and apply status effects, and DamageProcess either pushes the unit
 * back or, at zero health, swaps in the stage's next hero or retires the unit.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CGuildBtlEnemy : CCharacter 
{
	#region Constants
	/// <summary>
	/// Tag of opposing units; every target search, range check and damage guard compares against
	/// it, while Init tags this unit itself "Monster".
	/// </summary>
	private const string STR_TARGET					= "Player";
	#endregion
	
	#region Variables
	private Transform m_trnfRoot;
	
	/// <summary>
	/// Shared team health bar found in StartPlayGame; DamageProcess writes the stage's
	/// current-to-max enemy health ratio into it, separately from this unit's own bar.
	/// </summary>
	private UISlider m_slider;
	
	/// <summary>
	/// Scene object named after the slot; Init uses it only for its rotation.
	/// </summary>
	private Transform m_trnfOwner;
	/// <summary>
	/// Instantiated character model, a child of this object; Init replaces it on each hero change,
	/// and its anchors pos_top, pos_damage, pos_middle and pos_bullet place effects.
	/// </summary>
	private Transform m_trnfChar;
	
	private AssetBundle m_bundleEffs;
	private AssetBundle m_bundleSnds;
	
	private bool m_bMove;
	private bool m_bAttack;
	private bool m_bDead;
	private bool m_bDamage;
	private bool m_bFinish;
	/// <summary>
	/// When true, the next active PlayAutoSkill pass tries one random skill instead of all of them;
	/// that pass clears it and Reset sets it again.
	/// </summary>
	private bool m_bStart = true;
	/// <summary>
	/// Blocks movement and attacks while true. It starts true, StartPlayGame and RemoveDebuff clear
	/// it, and Reset and immobilizing skill hits set it again.
	/// </summary>
	public  bool m_bStop = true;
	private CHeroVO m_heroVO;
	private Animator m_animator;
	private NavMeshAgent m_navMeshAgent;
	private Transform m_trnfHpBarPrf;
	private Transform m_trnfHpBar;
	/// <summary>
	/// Normal attack target; m_trgtSkMon below holds the skill target, which Update checks first.
	/// </summary>
	public GameObject m_trgtMon;
	public GameObject m_trgtSkMon;
	private Vector3 m_v3TargetPoint;
	/// <summary>
	/// Animator state hashes that Update compares to decide which buff scales the animation speed.
	/// </summary>
	private int m_nAtkState;
	private int m_nMvState;
	private Transform m_trnfAtkEff;
	private Transform m_trnfHealPrf;
	private Transform m_trnfDmgPrf;
	private Transform m_trnfCrtTxtPrf;
	private Transform m_trnfRunEffPrf;
	private Transform m_trnfRunEff;
	private Transform m_trnfTxtPrf;
	private Transform m_trnfTxt;
	/// <summary>
	/// True once a skill animation has been requested through SkillIdx; cleared when the skill ends
	/// or a new auto skill is tried.
	/// </summary>
	private bool m_bSkill;
	/// <summary>
	/// Shader in use before the red hit flash, put back by RestoreShader.
	/// </summary>
	private Shader m_shaderOld;
	/// <summary>
	/// Durations in seconds of the three stat debuffs, read by the StartDebuff coroutines.
	/// </summary>
	private int m_nDebufAtkTm;
	private int m_nDebufDefTm;
	private int m_nDebufAtkSpdTm;
	private Transform m_trnfDebufAtk;
	private Transform m_trnfDebufDef;
	private Transform m_trnfDebufAtkSpd;
	private Transform m_trnfPosn;
	private Transform m_trnfBld;
	private Transform m_trnfFire;
	private Transform m_trnfStun;
	private Transform m_trnfIce;
	private Transform m_trnfPanic;
	private Transform m_trnfElcStk;
	/// <summary>
	/// Remaining half-second ticks and per-tick damage for poison, bleed and burn; a nonzero count
	/// means the matching Process coroutine is still looping.
	/// </summary>
	private int m_nPosnCnt;
	private int m_nPosnDmg;
	private int m_nBldCnt;
	private int m_nBldDmg;
	private int m_nFireCnt;
	private int m_nFireDmg;
	/// <summary>
	/// Number of running timers per immobilizing status; the status effect object is removed only
	/// when its count falls back to zero.
	/// </summary>
	private int m_nStunCnt;
	private int m_nIceCnt;
	private int m_nPanicCnt;
	private int m_nEShkCnt;
	private bool m_bHalf;
	private Transform m_trnfActPrf;
	private Transform m_trnfChgEffPrf;
	/// <summary>
	/// Zero-based slot parsed in Start from the last character of the object name; it picks the
	/// owner object and the x position.
	/// </summary>
	private int m_nSlot;
	/// <summary>
	/// True while the ten-second wing buff started by SetWing lasts; the attacking side reads it
	/// through UseSevenSkill before adding to its gauge.
	/// </summary>
	private bool m_bUseSevenSkill;
	private Transform m_trnfWingEff1;
	private Transform m_trnfWingEff2;
	private Transform m_trnfWingBuffEff;
	private Transform m_trnfActEff;
	#endregion
	
	#region Accessor
	public CHeroVO Hero
	{
		get{ return m_heroVO; }
		// Assigning a hero registers it with the stage for this slot, stops the targeting and
		// auto-skill coroutines (they were started by name, so stopping by name works) and
		// rebuilds the model. StartPlayGame must be called afterwards to resume combat, as
		// DamageProcess does.
		set
		{
			CGuildBtlStage btlStage = GameObject.Find("Stage").GetComponent<CGuildBtlStage>();
			btlStage.AddHero(false, m_nSlot, value);
			StopCoroutine("GoNext");
			StopCoroutine("PlayAutoSkill");
			m_heroVO = value;
			m_heroVO.SkillMoveSpeed = 0.3f;
			Init();
		}
	}
	
	public GameObject TargetMonster
	{
		get{ return m_trgtMon; }
		set{ m_trgtMon = value; }
	}
	
	/// <summary>
	/// Extra distance added to range checks made against this unit, and to the engagement ranges
	/// computed from an opponent's attack range.
	/// </summary>
	public float ReviseRange
	{
		get{ return 2f; }
	}
	
	public Transform TransformChar
	{
		get{ return m_trnfChar; }
	}
	
	public Transform TransformHp
	{
		get{ return m_trnfHpBar; }
	}
	
	public bool UseSevenSkill
	{
		get{ return m_bUseSevenSkill; }
	}
	
	#endregion
	
	#region Methods
	/// <summary>
	/// Rebuilds the visible unit for the current hero; m_heroVO and m_nSlot must already be set and
	/// the health bar prefab loaded by Awake. It clears damage-over-time counters but leaves the
	/// other status effects alone.
	/// </summary>
	private void Init()
	{
		m_nPosnCnt		= 0;
		m_nPosnDmg		= 0;
		m_nBldCnt		= 0;
		m_nBldDmg		= 0;
		m_nFireCnt		= 0;
		m_nFireDmg		= 0;

		gameObject.tag = "Monster";
		// Slot 2 looks up GuildBtlEnemy3, the same number Start read from this object's name.
		m_trnfOwner = GameObject.Find("GuildBtlEnemy"+(m_nSlot+1).ToString()).transform;
		
		// Removes the previous hero's model so a replacement hero does not stack a second model
		// under this object.
		if(m_trnfChar != null)
			Destroy(m_trnfChar.gameObject);
		
		m_trnfChar = Instantiate(m_heroVO.CharacterPrefab, transform.position, transform.rotation) as Transform;
		m_trnfChar.parent = transform;
		m_trnfChar.localEulerAngles = new Vector3(0f, 0f, 0f);
		m_trnfChar.gameObject.AddComponent<CAnimationEvent>();
		transform.rotation = m_trnfOwner.rotation;
		m_trnfChar.gameObject.layer = LayerMask.NameToLayer("Summon");
		
		m_animator 				= m_trnfChar.GetComponent<Animator>();
		m_nAtkState				= Animator.StringToHash("Base Layer.Attack01");
		m_nMvState				= Animator.StringToHash("Base Layer.Run");
		m_navMeshAgent 			= GetComponent<NavMeshAgent>();
		m_navMeshAgent.radius 	= 0.5f;
		m_navMeshAgent.speed	= m_heroVO.MoveSpeed;
		
		BoxCollider trigger 	= m_trnfChar.GetComponent<BoxCollider>();
		// Forces the box collider to 3 units tall with its centre at 1.5, so it spans from the
		// feet to 3 units up whatever the prefab's size.
		trigger.size 			= new Vector3(trigger.size.x, 3f, trigger.size.z);
		trigger.center 			= new Vector3(trigger.center.x, 1.5f, trigger.center.z);
		
		// Places slots 2 units apart along x (slot 0 at 0, slot 2 at 4) and turns the unit 180
		// degrees.
		transform.localPosition = new Vector3(
		                                      (float)m_nSlot*2, 2.8f, 7.254421f);
		transform.localEulerAngles = new Vector3(0f, -180f, 0f);
		
		// The health bar is made once and reused for later heroes; it spawns 0.5 above the first
		// model's pos_top, and LateUpdate keeps that height.
		if(m_trnfHpBar == null){
			m_trnfHpBar = Instantiate(m_trnfHpBarPrf,
				new Vector3(transform.position.x,
				            m_trnfChar.Find("pos_top").position.y + 0.5f,
				            transform.position.z),
			                          Quaternion.identity) as Transform;
		}
		
		// Shows the new hero's current health, which may be below full.
		UISlider slider = m_trnfHpBar.Find("Progress Bar").GetComponent<UISlider>();
		slider.value 	= m_heroVO.CurrentHealthRatio;
		slider.alpha 	= 1f;
		m_trnfHpBar.gameObject.SetActive(true);
	}
	
	/// <summary>
	/// Starts the ten-second wing buff when the gauge is full; only heroes with MaxEnchant 7 get
	/// it, and character type "1" or "2" picks which pre-made wing object is attached at pos_wing.
	/// The opposing side calls it after its hits fill this unit's gauge.
	/// </summary>
	public void SetWing()
	{
		if(m_heroVO.BuffGauge < 1f)
			return;
		
		if(m_heroVO.MaxEnchant == 7)
		{
			Transform trnfPos = FindChild(m_trnfChar, "pos_wing");
			Transform trnfWingEff = null;
			if(m_heroVO.Character.type == "1")
			{
				trnfWingEff = m_trnfWingEff1;
			}
			else if(m_heroVO.Character.type == "2")
			{
				trnfWingEff = m_trnfWingEff2;
			}
			
			trnfWingEff.gameObject.SetActive(true);
			trnfWingEff.position = trnfPos.position;
			trnfWingEff.rotation = trnfPos.rotation;
			trnfWingEff.parent = trnfPos;
			m_bUseSevenSkill = true;
			m_heroVO.UseSevenSkill();
			Instantiate(m_trnfWingBuffEff, m_trnfChar.position, Quaternion.identity);
			// Empties the gauge so the buff cannot fire again until it refills.
			m_heroVO.BuffGauge = 0f;
			// Started by name so DamageProcess can stop it when the unit dies.
			StartCoroutine("StopSevenSkill", 10f);
		}
	}
		
	/// <summary>
	/// Adds up frame time to nTime seconds, then removes the buff and returns the wing object,
	/// hidden, to this unit's transform so it outlives the model being destroyed.
	/// </summary>
	private IEnumerator StopSevenSkill(float nTime)
	{
		float nSec = 0f;
		while(nSec < nTime)
		{
			nSec += Time.deltaTime;
			yield return null;
		}
		
		m_heroVO.RemoveSevenSkill();
		
		Transform trnfWingEff = null;
		if(m_heroVO.Character.type == "1")
		{
			trnfWingEff = m_trnfWingEff1;
			trnfWingEff.gameObject.SetActive(false);
			if(transform != null)
			{
				trnfWingEff.parent = transform;
			}
		}
		else if(m_heroVO.Character.type == "2")
		{
			trnfWingEff = m_trnfWingEff2;
			trnfWingEff.gameObject.SetActive(false);
			if(transform != null)
			{
				trnfWingEff.parent = transform;
			}
		}
		
		m_bUseSevenSkill = false;
	}
	
	// trnfParent : Find 할 Transform
	// sName	  : 찾을 이름
	private Transform FindChild(Transform trnfParent, string sName)
	{
		if(trnfParent.name == sName)
		{
			return trnfParent;
		}
		
		Transform[] trnfs = trnfParent.GetComponentsInChildren<Transform>();
		for(int i=0;i < trnfs.Length;i++)
		{
			if(trnfs[i].name == sName)
			{
				return trnfs[i];
			}
		}
		return null;
	}
	#endregion
	
	#region Event
	/// <summary>
	/// Loads every effect prefab this unit uses from the shared effects bundle before Start, so
	/// Init and the effect helpers can instantiate them later.
	/// </summary>
	private void Awake ()
	{
		// PreFab에 대한 Load는 AssetBundle로 In-Game 시 해야함.
		m_bundleEffs 					= CGameProxy.Instance.GetAssetBundle("Effects001.unity3d");
		
		m_trnfHpBarPrf 					= m_bundleEffs.Load("HpBarRed", typeof(Transform)) as Transform;
		m_trnfCrtTxtPrf					= m_bundleEffs.Load("TxtCritical", typeof(Transform)) as Transform;
		m_trnfRunEffPrf					= m_bundleEffs.Load("rpmfx_run", typeof(Transform)) as Transform;
		m_trnfTxtPrf					= m_bundleEffs.Load("DmgText", typeof(Transform)) as Transform;
		m_trnfHealPrf					= m_bundleEffs.Load("DmgHeal", typeof(Transform)) as Transform;
		m_trnfDmgPrf					= m_bundleEffs.Load("DmgMonster", typeof(Transform)) as Transform;
		m_trnfActPrf					= m_bundleEffs.Load("rpmfx_active_cast", typeof(Transform)) as Transform;
		m_trnfChgEffPrf					= m_bundleEffs.Load("Ch_change_FX_00", typeof(Transform)) as Transform;
		
		m_trnfWingEff1					= m_bundleEffs.Load("rpmfx_seven_wing_yellow1", typeof(Transform)) as Transform;
		m_trnfWingEff2					= m_bundleEffs.Load("rpmfx_seven_wing_yellow2", typeof(Transform)) as Transform;
		m_trnfWingBuffEff				= m_bundleEffs.Load("rpmfx_buff_wing", typeof(Transform)) as Transform;

		// The two wing objects are made once here, hidden, and are then reparented and toggled by
		// SetWing, StopSevenSkill and DamageProcess instead of being created per use.
		m_trnfWingEff1					= Instantiate(m_trnfWingEff1, Vector3.zero, Quaternion.identity) as Transform;
		m_trnfWingEff1.gameObject.SetActive(false);
		m_trnfWingEff2					= Instantiate(m_trnfWingEff2, Vector3.zero, Quaternion.identity) as Transform;
		m_trnfWingEff2.gameObject.SetActive(false);
		
		m_bundleSnds 					= CGameProxy.Instance.GetAssetBundle("Sounds001.unity3d");
	}
	
	private void Start () 
	{
		// Mutes this unit when the game's sound setting is "N".
		if(CGameProxy.Instance.SOUND == "N")
		{
			audio.enabled = false;
		}
		
		m_trnfRoot = GameObject.Find("UI Root").transform;
		// Takes the last character of the name as a 1-based digit, so a name ending in 3 gives
		// slot 2; a name not ending in a digit makes int.Parse throw.
		m_nSlot = int.Parse(name.Substring(name.Length-1))-1;
		// Registers this unit with the main camera's follow script; DamageProcess removes it when
		// the slot's last hero dies.
		Camera.main.GetComponent<CameraSmooth>().CharacterTransform = transform;
	}
	
	/// <summary>
	/// Begins combat for the current hero. It needs m_trnfRoot from Start, and clears m_bStop
	/// before UseActiveItem so the item check is not blocked.
	/// </summary>
	public void StartPlayGame()
	{
		StartCoroutine("GoNext");
		StartCoroutine("PlayAutoSkill");
		m_slider		= m_trnfRoot.Find("PanelInGame/Progress Bar 2").GetComponent<UISlider>();
		m_bStop = false;
		UseActiveItem();
	}
	
	/// <summary>
	/// Per-frame state machine. While alive, not finished and not stopped it branches on agent
	/// speed: when moving it updates chase destinations, when standing it decides whether to
	/// attack, cast or look for a new target. A valid skill target is checked before the normal
	/// target in both branches. Cooldown and animation speed are updated every frame while a hero
	/// is set, even when stopped.
	/// </summary>
	private void Update()
	{
		Vector3 prsPosn   		= transform.position;
		
		if(m_heroVO != null)
		{
			// 사망, 게임진행 종료 일 때는 동작 X
			if(!m_bDead && !m_bFinish && !m_bStop)
			{
				// Default range, replaced below by a value derived from the opponent whenever a
				// normal target exists.
				float fAtkRng 		= m_heroVO.AttackRange;
				// 이동중 일 때..
				if(m_navMeshAgent.velocity.magnitude > 0.1f)
				{
					// 아직 이동 상태가 아닐 때..
					if(!m_bMove)
					{
						// First frame of movement: drops any running attack and places the run
						// effect one unit ahead.
						m_bAttack = false;
						// 공격 Effect가 있으면 제거
						if(m_trnfAtkEff != null)
						{
							Destroy(m_trnfAtkEff.gameObject);
						}
						m_bDamage = false;
						m_bMove = true;
						
						if(m_trnfRunEff == null)
						{
							// RunEffect 있으면 RunEffect 생성
							m_trnfRunEff = (Transform)Instantiate(m_trnfRunEffPrf, 
							                                      prsPosn + transform.forward, 
							                                      Quaternion.identity);				
						}
						else
						{
							m_trnfRunEff.position = prsPosn + transform.forward;
						}
					}
					m_bMove = true;
					
					// Chasing for a skill: when the target is farther than skill range plus its
					// ReviseRange the agent walks there and stops at that distance; inside it the
					// agent halts so the standing branch can cast. With no skill selected,
					// targeting restarts.
					if(m_trgtSkMon != null && m_trgtSkMon.tag == STR_TARGET)
					{
						if(m_heroVO.SelectedSkillIndex > -1)
						{
							float fRng 		= m_heroVO.SkillRange;
							CGuildBtlPlayer mon	= m_trgtSkMon.GetComponent<CGuildBtlPlayer>();
							if(Vector3.Distance(m_trgtSkMon.transform.position, prsPosn)
								> (fRng + mon.ReviseRange))
							{
								m_navMeshAgent.SetDestination(m_trgtSkMon.transform.position);
								m_navMeshAgent.stoppingDistance = fRng + mon.ReviseRange;
								m_bAttack = false;
								
								// 공격 Effect가 있으면 제거
								if(m_trnfAtkEff != null)
								{
									Destroy(m_trnfAtkEff.gameObject);
								}
								
								m_animator.SetBool("IsAttack", m_bAttack);
							}
							else
							{
								m_navMeshAgent.Stop(true);
							}
						}
						else
						{
							StartCoroutine("GoNext");
						}
					}
					else if(m_trgtMon != null && m_trgtMon.tag == STR_TARGET)
					{
						CGuildBtlPlayer mon	= m_trgtMon.GetComponent<CGuildBtlPlayer>();
						// The engagement range comes from the opponent, not this hero: when this
						// hero's range is not greater, it is a third of opponent range plus 2, so
						// opponent range 4 gives 2; otherwise it is opponent range plus 2, so
						// range 3 gives 5.
						if(m_heroVO.AttackRange <= mon.Hero.AttackRange)
					{
							fAtkRng = (mon.Hero.AttackRange + ReviseRange) * 1f/3f;
					}
					else
					{
							fAtkRng = mon.Hero.AttackRange + ReviseRange;
					}
						if(Vector3.Distance(m_trgtMon.transform.position, prsPosn)
							> (fAtkRng + mon.ReviseRange))
						{
							// While a skill is in progress the agent is held still instead of
							// chasing.
							if(!m_bSkill)
							{
								m_navMeshAgent.SetDestination(m_trgtMon.transform.position);
								m_navMeshAgent.stoppingDistance = fAtkRng + mon.ReviseRange;
							}
							else
							{
								m_navMeshAgent.Stop(true);
							}
							m_bAttack = false;
							
							// 공격 Effect가 있으면 제거
							if(m_trnfAtkEff != null)
							{
								Destroy(m_trnfAtkEff.gameObject);
							}
							
							m_animator.SetBool("IsAttack", m_bAttack);				
						}
						else
						{
							m_navMeshAgent.Stop(true);
						}
					}
					
					m_bDamage = false;
					m_animator.SetBool("IsMove", m_bMove);					
					m_animator.SetBool("IsDamage", m_bDamage);
				}
				// 멈춘 상태 일 때..
				else
				{
					// Run Effect 제거
					if(m_bMove && m_trnfRunEff != null)
					{
						Destroy(m_trnfRunEff.gameObject);
					}
					
					if(m_trgtSkMon != null && m_trgtSkMon.tag == STR_TARGET)
					{
						if(m_heroVO.SelectedSkillIndex > -1)
						{
							float fRng 		= m_heroVO.SkillRange;
							CGuildBtlPlayer mon	= m_trgtSkMon.GetComponent<CGuildBtlPlayer>();
							// The casting check allows one unit more than the chase stopping
							// distance, so an agent that stops right at range still casts.
							if(Vector3.Distance(m_trgtSkMon.transform.position, prsPosn) 
								<= (fRng + mon.ReviseRange + 1f))
							{
								if(m_heroVO.SelectedSkillIndex > -1)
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
							// With no skill selected any more, the skill target becomes the normal
							// attack target.
							m_trgtMon = m_trgtSkMon;
							m_trgtSkMon = null;
							m_bSkill = false;
						}
					}
					else if(m_trgtMon != null && m_trgtMon.tag == STR_TARGET)
					{
						CGuildBtlPlayer mon	= m_trgtMon.GetComponent<CGuildBtlPlayer>();
						if(m_heroVO.AttackRange <= mon.Hero.AttackRange)
						{
							fAtkRng = (mon.Hero.AttackRange + ReviseRange) * 1f/3f;
						}
						else
						{
							fAtkRng = mon.Hero.AttackRange + ReviseRange;
						}
						// Target이 설정 되있고 공격범위 + 1.0f 보다 작을 때..
						if(Vector3.Distance(m_trgtMon.transform.position, prsPosn)
							<= (fAtkRng + mon.ReviseRange + 1f))
						{
							// Attack flags are set only on the first frame in range, so the attack
							// animation is not restarted every frame.
							if(!m_bAttack)
							{
								transform.LookAt(m_trgtMon.transform.position);
								m_bMove = false;
								m_bAttack = true;
								m_animator.SetBool("IsAttack", m_bAttack);				
								m_animator.SetBool("IsMove", m_bMove);
							}
							
							m_navMeshAgent.Stop(true);
						}
						else
						{
							m_bAttack = false;
							// 공격 Effect가 있으면 제거
							if(m_trnfAtkEff != null)
							{
								Destroy(m_trnfAtkEff.gameObject);
							}
							m_animator.SetBool("IsAttack", m_bAttack);

							m_navMeshAgent.SetDestination(m_trgtMon.transform.position);
							m_navMeshAgent.stoppingDistance = fAtkRng + mon.ReviseRange;
						}
					}
					// 공격 대상이 없을 때..
					else
					{
						// 스킬 사용 중이 아니면 => 이동, 공격 중지
						if(m_heroVO.SelectedSkillIndex > -1)
						{
							// A selected skill with no target is cast in place, once.
							if(!m_bSkill)
							{
								m_bMove = false;
								m_animator.SetBool("IsMove", m_bMove);
								m_animator.SetInteger("SkillIdx", m_heroVO.SelectedSkillIndex);
								m_bSkill = true;
								
								m_navMeshAgent.Stop(true);
							}
						}
						else
						{
							if(m_trgtMon == null || m_trgtMon.tag != STR_TARGET)
							{
								m_bAttack = false;
								// 공격 Effect가 있으면 제거
								if(m_trnfAtkEff != null)
								{
									Destroy(m_trnfAtkEff.gameObject);
								}
								m_animator.SetBool("IsAttack", m_bAttack);
							}
							// Only a unit that was moving restarts targeting, so an idle unit does
							// not start GoNext every frame.
							if(m_bMove)
							{
								StartCoroutine("GoNext");
							}
							m_bMove = false;
							m_animator.SetBool("IsMove", m_bMove);
						}
					}
				}
			}
			else
			{
				// Dead, finished or stopped units are held in place.
				m_navMeshAgent.Stop(true);
			}
			// Cooldown keeps building in every state, stunned included.
			m_heroVO.AddSkillCoolTime(Time.deltaTime);
			
			CGuildBtlUIController uiCtrl 	= m_trnfRoot.GetComponent<CGuildBtlUIController>();
			AnimatorStateInfo stateInfo 	= m_animator.GetCurrentAnimatorStateInfo(0);
			// Attack animation speed grows with the attack speed buff, so TotalBuffAttackSpeed 0.2
			// plays at 1.2; the run state also puts MoveSpeed back on the agent in case it
			// changed.
			if(stateInfo.nameHash == m_nAtkState)
			{
				m_animator.speed	= 1f + m_heroVO.TotalBuffAttackSpeed;
			}
			else if(stateInfo.nameHash == m_nMvState)
			{
				m_navMeshAgent.speed 	= m_heroVO.MoveSpeed;
				m_animator.speed		= 1f + m_heroVO.TotalBuffMoveSpeed;
			}
			else
			{
				m_animator.speed	= 1f;
			}
		}
	}
		
	/// <summary>
	/// Keeps the health bar, run effect and floating text over the unit after movement, copying
	/// only x and z for the bar and run effect so their spawn heights stay. The bar and text face
	/// forward when the Main Camera is enabled and are turned -90 degrees otherwise.
	/// </summary>
	public void LateUpdate()
	{
		Vector3 v3Pos  		= transform.position;
		
		if(m_trnfHpBar != null)
		{
			m_trnfHpBar.transform.position = new Vector3(
				v3Pos.x,
				m_trnfHpBar.position.y,
				v3Pos.z
				);
			
			if(GameObject.Find("Main Camera").GetComponent<Camera>().enabled)
			{
				m_trnfHpBar.transform.localEulerAngles = new Vector3(0f, 0f, 0f);
			}
			else
			{
				m_trnfHpBar.transform.localEulerAngles = new Vector3(0f, -90f, 0f);
			}
		}
		
		if(m_trnfRunEff != null)
		{
			m_trnfRunEff.transform.position = new Vector3(
				v3Pos.x,
				m_trnfRunEff.position.y,
				v3Pos.z
				);
		}
		
		if(m_trnfTxt != null)
		{
			// The floating text follows pos_top each frame, one unit above it.
			m_trnfTxt.position = new Vector3(
					v3Pos.x,
					m_trnfChar.Find("pos_top").position.y + 1f,
				v3Pos.z
				);
			
			if(GameObject.Find("Main Camera").GetComponent<Camera>().enabled)
			{
				m_trnfTxt.transform.localEulerAngles = new Vector3(0f, 0f, 0f);
			}
			else
			{
				m_trnfTxt.transform.localEulerAngles = new Vector3(0f, -90f, 0f);
			}
		}
	}

	/// <summary>
	/// gmObj : 공격, 이동 대상
	/// fRng  : 공격 범위
	/// </summary>
	private void AttackMonster(string sTyp, GameObject gmObj, float fRng)
	{
		if(sTyp == "A")
		{
			TargetMonster = gmObj;
		}else{
			m_trgtSkMon = gmObj;
		}
		CGuildBtlPlayer mon = gmObj.GetComponent<CGuildBtlPlayer>();
		if(Vector3.Distance(gmObj.transform.position, transform.position)
			<= (fRng + mon.ReviseRange))
		{
			m_navMeshAgent.Stop(true);
			transform.LookAt(gmObj.transform.position);
			m_bMove = false;
			m_animator.SetBool("IsMove", m_bMove);
		}
		else
		{
			m_navMeshAgent.SetDestination(gmObj.transform.position);
			m_navMeshAgent.stoppingDistance = fRng;
		}
	}
	
	/// <summary>
	/// Loops for the unit's life, waking every 0.5 to 1.5 seconds. The first active pass tries one
	/// random skill; later passes offer each skill in list order, and UseAutoSkill ignores the
	/// others once one is selected.
	/// </summary>
	private IEnumerator PlayAutoSkill()
	{
		while(true)
		{
			float fRnd 	= Random.Range(0.5f, 1.5f);
			yield return new WaitForSeconds(fRnd);
			
			if(!m_bDead && !m_bFinish && !m_bStop)
			{
				if(m_bStart)
				{
					// The int overload of Random.Range excludes its upper bound, so the index
					// stays below SkillList.Count.
					int nRnd = Random.Range(0, m_heroVO.SkillList.Count);
					m_bStart = false;
					UseAutoSkill(nRnd);
				}
				else
				{
					for(int i=0;i < m_heroVO.SkillList.Count;i++)
					{
						UseAutoSkill(i);
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Tries to select skill nIdx. It returns at once if a skill is already selected, and sets
	/// SelectedSkillIndex before the cooldown check, putting it back to -1 when the cooldown has
	/// not passed or the skill cannot be used now. Selecting does not cast: Update and the animator
	/// take it up through SkillIdx.
	/// </summary>
	private void UseAutoSkill(int nIdx)
	{
		if(m_heroVO.SelectedSkillIndex != -1)
		{
			return;
		}
		m_animator.SetInteger("SkillIdx", -1);
		m_bSkill = false;
		
		// Heal skills are skipped unless the whole heal fits: with 1000 maximum health and ratio
		// 0.3 the heal is 300, so it is chosen only at 700 health or less.
		if(m_heroVO.SkillList[nIdx].skillType == "H")
		{
			float fAtk 	= m_heroVO.HealthPoint * m_heroVO.SkillList[nIdx].skillAttackPoint;
			if(m_heroVO.CurrentHealthPoint + fAtk > m_heroVO.HealthPoint)
			{
				return;
			}
		}
		m_heroVO.SelectedSkillIndex = nIdx;
		
		// 스킬 쿨타임이 경과 됐을 때..
		if(m_heroVO.SkillCoolTime >= m_heroVO.SkillCoolDownTime)
		{
			// 버프 스킬인 경우..
			if(m_heroVO.SkillType == "B")
			{
				// Buffs to defence, attack, attack speed or critical clear both targets and stop
				// the agent so the cast happens in place; a buff to any other stat drops the
				// selection.
				bool bStop = false;
				switch(m_heroVO.Stat)
				{
				case "D":	case "A":	case "S":	case "C":	bStop 	= true;		break;
				}
				if(bStop)
				{
					m_trgtMon 		= null;
					m_trgtSkMon 	= null;
					m_navMeshAgent.Stop(true);
				}
				else
				{
					m_heroVO.SelectedSkillIndex = -1;
				}
			}
			// 회복 스킬인 경우..
			else if(m_heroVO.SkillType == "H")
			{
				m_trgtMon 		= null;
				m_trgtSkMon 	= null;
				m_navMeshAgent.Stop(true);
			}
			// 일반, 공격, 감소, 스턴 스킬 일 때..
			else if(m_heroVO.SkillType == "A" || m_heroVO.SkillType == "T" 
				|| m_heroVO.SkillType == "S" || m_heroVO.SkillType == "D")
			{
				// Offensive skills aim at the current target while it still carries the "Monster"
				// tag, otherwise at the nearest opponent; with no opponent the selection is
				// dropped and targeting restarts.
				GameObject trgtMon 	= null;
				// 공격 대상이 없을 때에는 제일 가까운 몬스터 선택
				if(m_trgtMon == null || m_trgtMon.tag != "Monster")
				{
					trgtMon 		= GetMinDistMonster();
				}else{
					trgtMon 		= m_trgtMon;
				}
				
				// 공격 대상이 있을 때 또는 찾은 몬스터가 있을 때만 스킬 사용 가능
				if(trgtMon != null)
				{
					m_bAttack = false;
					// 공격 Effect가 있으면 제거
					if(m_trnfAtkEff != null)
					{
						Destroy(m_trnfAtkEff.gameObject);
					}
					AttackMonster("S", trgtMon, m_heroVO.SkillRange);
				}
				else
				{
					m_heroVO.SelectedSkillIndex = -1;
					// 이동 또는 공격 Coroutine 정지 후 재시작
					StartCoroutine("GoNext");
				}
			}
		}
		else
		{
			m_heroVO.SelectedSkillIndex = -1;
		}
	}
	
	/// <summary>
	/// Linear scan of all opponents by distance from this unit; because the test is &lt;=, a later
	/// object wins a tie. Returns null when no opponent exists.
	/// </summary>
	private GameObject GetMinDistMonster()
	{
		GameObject[] gmObjsMons = GameObject.FindGameObjectsWithTag(STR_TARGET);
		GameObject gmObjMon 		= null;
		float fDist 			= 10000000f;
		foreach(GameObject gmObj in gmObjsMons)
		{
			if(gmObj.tag == STR_TARGET)
			{
				float fTmpDist	= Vector3.Distance(transform.position, gmObj.transform.position);
				if(fTmpDist <= fDist)
				{
					gmObjMon 	= gmObj;
					fDist 		= fTmpDist;
				}
			}
		}
		return gmObjMon;
	}
	
	/// <summary>
	/// Shows one floating label over the unit for 3 seconds, replacing any earlier one. The text
	/// goes into the prefab's label before instantiating, so the copy inherits it and the prefab
	/// keeps the last text.
	/// </summary>
	private void TextEffect(string sTxt)
	{
		if(m_trnfTxt != null)
		{
			Destroy(m_trnfTxt.gameObject);
		}
		
		UILabel txtLabel 				= m_trnfTxtPrf.Find("Label").GetComponent<UILabel>();
		txtLabel.text 					= sTxt;
		txtLabel.effectStyle 			= UILabel.Effect.Outline;
		txtLabel.effectColor 			= new Color(255f, 255f, 255f);
		txtLabel.effectDistance 		= new Vector2(2f, 2f);
		
		m_trnfTxt 						= Instantiate(m_trnfTxtPrf,
		                                             m_trnfChar.Find("pos_top").position,
		                                             Quaternion.identity) as Transform;
		m_trnfTxt.position 				= new Vector3(
			m_trnfChar.position.x,
			m_trnfChar.Find("pos_top").position.y + 1f,
			m_trnfChar.position.z
			);
		Destroy(m_trnfTxt.gameObject, 3f);
	}
	
	// 회복 표시 Effect
	private void HealEffect(float fHeal)
	{
		UILabel txtLabel				= m_trnfHealPrf.Find("Label").GetComponent<UILabel>();
		txtLabel.text 					= fHeal.ToString();
		Transform trnfTmpHealPrf 		= Instantiate(m_trnfHealPrf,
		                                              m_trnfChar.Find("pos_top").position,
		                                              Quaternion.identity) as Transform;
		if(GameObject.Find("Main Camera").GetComponent<Camera>().enabled)
		{
			trnfTmpHealPrf.transform.localEulerAngles = new Vector3(0f, 0f, 0f);
		}
		else
		{
			trnfTmpHealPrf.transform.localEulerAngles = new Vector3(0f, -90f, 0f);
		}
		
		trnfTmpHealPrf.position 		= new Vector3(
			m_trnfChar.position.x,
			m_trnfChar.Find("pos_top").position.y + 0.5f,
			m_trnfChar.position.z
			);
		// 대미지 Effect 이동 설정
		TweenPosition tWPos 			= trnfTmpHealPrf.GetComponent<TweenPosition>();
		tWPos.from						= m_trnfChar.Find("pos_top").position + Vector3.up * 0.5f;
		tWPos.to 						= m_trnfChar.Find("pos_top").position + Vector3.up* 4.5f;
		Destroy(trnfTmpHealPrf.gameObject, 1.6f);
	}
	
	// 대미지 표시 Effect
	private void DamageEffect(float fDmg)
	{
		m_trnfDmgPrf.localScale = new Vector3(0.02f, 0.02f, 1f);
		UILabel txtLabel 							= m_trnfDmgPrf.Find("Label").GetComponent<UILabel>();
		txtLabel.text 								= fDmg.ToString();
		txtLabel.color 								= Color.yellow;
		txtLabel.effectColor 						= Color.black;
		txtLabel.effectDistance 					= new Vector2(1f, 1f); 
		Transform trnfTmpDmgPrf 					= Instantiate(m_trnfDmgPrf,
		                                                      m_trnfChar.Find("pos_top").position 
		                                                      + Vector3.up, 
		                                                      Quaternion.identity) as Transform;
		trnfTmpDmgPrf.position 						= new Vector3(
			m_trnfChar.position.x,
			m_trnfChar.Find("pos_top").position.y + 1f,
			m_trnfChar.position.z
			);
		TweenPosition tWPos 						= trnfTmpDmgPrf.GetComponent<TweenPosition>();
		tWPos.from									= m_trnfChar.Find("pos_top").position + Vector3.up * 1f;
		tWPos.to 									= m_trnfChar.Find("pos_top").position + Vector3.up* 4f;
		TweenAlpha tWAlpha 							= txtLabel.transform.GetComponent<TweenAlpha>();
		tWAlpha.duration							= 1f;
		Destroy(trnfTmpDmgPrf.gameObject, 0.8f);
	}

	// 치명타 대미지 표시 Effect
	private void DamageCriticalEffect(float fDmg)
	{
		m_trnfDmgPrf.localScale = new Vector3(0.05f, 0.05f, 1f);
		
		UILabel txtLabel 							= m_trnfDmgPrf.Find("Label").GetComponent<UILabel>();
		txtLabel.text 								= fDmg.ToString();
		txtLabel.color 								= new Color(255f/255f, 208f/255f, 0f/255f);
		txtLabel.effectColor 						= Color.black;
		txtLabel.effectDistance 					= new Vector2(1f, 1f); 
		Transform trnfTmpDmgPrf 					= Instantiate(m_trnfDmgPrf,
		                                                      m_trnfChar.Find("pos_top").position + Vector3.up, Quaternion.identity) as Transform;
		trnfTmpDmgPrf.position 						= new Vector3(
			m_trnfChar.position.x,
			m_trnfChar.Find("pos_top").position.y + 1f,
			m_trnfChar.position.z
			);
		TweenAlpha tWAlpha 							= txtLabel.transform.GetComponent<TweenAlpha>();
		tWAlpha.duration							= 1.2f;
		TweenScale tWScl 							= trnfTmpDmgPrf.GetComponent<TweenScale>();
		tWScl.from 									= new Vector3(0.05f, 0.05f, 1f);
		tWScl.to									= new Vector3(0.015f, 0.015f, 1f);
		TweenPosition tWPos 						= trnfTmpDmgPrf.GetComponent<TweenPosition>();
		tWPos.enabled								= false;
		Destroy(trnfTmpDmgPrf.gameObject, 1f);
	}
	
	/// <summary>
	/// Clears both targets and the attack animation, and restarts targeting only when the unit is
	/// alive, not finished and not mid-skill. Opponents send it by name, and the end of a skill
	/// calls it.
	/// </summary>
	public void StopAttack()
	{
		m_trgtMon 	= null;
		m_trgtSkMon = null;
		m_bAttack = false;
		m_animator.SetBool("IsAttack", m_bAttack);
		
		// 공격 Effect가 있으면 제거
		if(m_trnfAtkEff != null)
		{
			Destroy(m_trnfAtkEff.gameObject);
		}
		
		if(!m_bFinish && !m_bDead && m_heroVO.SelectedSkillIndex == -1)
		{
			StartCoroutine("GoNext");
		}
	}
	
	// 대미지를 받았을 경우..
	public void Damaged(GameObject gmObjMon)
	{
		// 몬스터에게 공격 받았을 때만..
		if(gmObjMon.tag == STR_TARGET)
		{
			CGuildBtlPlayer mon 		= gmObjMon.GetComponent<CGuildBtlPlayer>();
			
			float fAtk 					= mon.Hero.AttackPoint;
			
			// 치명타 확률에 따라 치명타 발생
			bool bCri 					= false;
			// A float roll from 1 to 100 is compared with the critical ratio as a percentage, so
			// ratio 0.2 crits on rolls up to 20.
			if(Random.Range((float)1, (float)100) <= mon.Hero.CriticalRatio * 100)
			{
				fAtk 					*= 2;
				bCri 					= true;
				
				Transform cri 			= Instantiate(m_heroVO.CriticalEffect, transform.position,
				                                              transform.rotation) as Transform;
				Destroy(cri.gameObject, 1f);
				PlaySoundHandler(60);
				Camera.main.SendMessage("OnShakeCamera");
				
				// Critical knockback: tries to slide 2 units back and, if the navmesh path there
				// is not complete, 1 unit, over 0.3 seconds; if neither point can be reached the
				// unit stays put.
				NavMeshPath navPath 		= new NavMeshPath();
				Vector3 v3Bk 				= transform.TransformPoint(Vector3.back * 2f);
				m_navMeshAgent.CalculatePath(v3Bk, navPath);
				TweenPosition tweenPos 		= transform.GetComponent<TweenPosition>();
				tweenPos.from 				= transform.position;
				if(navPath.status == NavMeshPathStatus.PathComplete)
				{
					tweenPos.to = v3Bk;
					tweenPos.duration = 0.3f;
					tweenPos.ResetToBeginning();
					tweenPos.enabled 	= true;
				}
				else
				{
					navPath 				= new NavMeshPath();
					v3Bk 					= transform.TransformPoint(Vector3.back * 1f);
					m_navMeshAgent.CalculatePath(v3Bk, navPath);
					if(navPath.status == NavMeshPathStatus.PathComplete)
					{
						tweenPos.to = v3Bk;
						tweenPos.duration = 0.3f;
						tweenPos.ResetToBeginning();
						tweenPos.enabled 	= true;
					}
				}
			}
			else
			{
				if(mon.Hero.AttackedEffect != null)
				{
					Transform trnfPosEff 	= m_trnfChar.Find("pos_damage");
					Transform eff 			= Instantiate(mon.Hero.AttackedEffect, 
					                                            trnfPosEff.position, 
					                                            trnfPosEff.rotation) as Transform;
					Destroy(eff.gameObject, 1f);
				}
				
				// Normal hits knock back only when the integer roll from 0 to 9 is 0, a 1 in 10
				// chance, and only the 2-unit distance is tried.
				if(Random.Range(0, 10) < 1)
				{
					NavMeshPath navPath 		= new NavMeshPath();
					Vector3 v3Bk 				= transform.TransformPoint(Vector3.back * 2f);
					m_navMeshAgent.CalculatePath(v3Bk, navPath);
					TweenPosition tweenPos 		= transform.GetComponent<TweenPosition>();
					tweenPos.from 				= transform.position;
					if(navPath.status == NavMeshPathStatus.PathComplete)
					{
						tweenPos.to = v3Bk;
						tweenPos.duration = 0.3f;
						tweenPos.ResetToBeginning();
						tweenPos.enabled 	= true;
					}
				}
			}
			
			// Defence cut: AttackPoint 100, EnchantLevel 5 and DefencePoint 100 give 100 × 1100 /
			// 1200 = 91.67, rounded up to 92.
			int nDmg = (int)Mathf.Ceil(fAtk * (((1000f + 20f* m_heroVO.EnchantLevel))/
				(1000f + 20f * m_heroVO.EnchantLevel + m_heroVO.DefencePoint)));
			
			// Attribute advantage holds when the attacker's type plus 2, modulo 5, equals this
			// hero's type, so type 4 beats type 1; the bonus truncates, turning 92 into 101.
			if((mon.Hero.AttributeType + 2) % 5 == m_heroVO.AttributeType)
			{
				nDmg = (int)(nDmg * 1.1f);	
			}
			
			if(mon.Hero.AttackedSoundEffect != null)
			{
				audio.PlayOneShot(mon.Hero.AttackedSoundEffect);
			}
			m_heroVO.AddHealthPoint(-nDmg);
			
			if(bCri)
			{
				DamageCriticalEffect(nDmg);
				if(!mon.UseSevenSkill)
				{
					// Gauge gain per hit is 24 / attackCount × 0.02 on a critical and half that
					// otherwise: with attackCount 4 that is 0.12 or 0.06, so about 9 critical or
					// 17 normal hits fill it to 1.
					mon.Hero.BuffGauge += 24f/mon.Hero.Character.attackCount
					                        *  1/50f;
				}
			}
			else
			{
				DamageEffect(nDmg);
				if(!mon.UseSevenSkill)
				{
					mon.Hero.BuffGauge += 12f/mon.Hero.Character.attackCount
					                        *  1/50f;
				}
			}
			
			// A full gauge makes the attacker start its wing buff, which also empties its gauge.
			if(mon.Hero.BuffGauge >= 1)
			{
				mon.SetWing();
			}
			
			// Hit flash: the current shader is saved only when the model is not already flashing,
			// so overlapping hits still get the first shader back; the model turns red and
			// RestoreShader reverts it after 0.2 seconds.
			string sStr			= "Self-Illumin/Diffuse";
			SkinnedMeshRenderer ren = m_trnfChar.GetComponentInChildren<SkinnedMeshRenderer>();
			if(ren.material.shader.name != "Self-Illumin/Diffuse")
			{
				m_shaderOld = ren.material.shader;
			}			
			ren.material.shader = Shader.Find(sStr);
			if(ren.material.HasProperty("_Color"))
			{
				ren.material.SetColor("_Color", new Color(1f, 0f, 0f, 1f));
			}
			
			StartCoroutine("RestoreShader");
			
			DamageProcess();
		}
	}

	/// <summary>
	/// Puts back the saved shader and a white tint 0.2 seconds after a hit.
	/// </summary>
	private IEnumerator RestoreShader()
	{
		yield return new WaitForSeconds(0.2f);
		SkinnedMeshRenderer ren = m_trnfChar.GetComponentInChildren<SkinnedMeshRenderer>();
		ren.material.shader = m_shaderOld;
		
		if(ren.material.HasProperty("_Color"))
		{
			ren.material.SetColor("_Color", new Color(1f, 1f, 1f, 1f));
		}
	}
	
	/// <summary>
	/// Reduced form of Damaged: defence-cut AttackPoint only, with no critical, knockback,
	/// attribute bonus or gauge gain.
	/// </summary>
	private void Damaged2(CGuildBtlPlayer mon)
	{
		int nDmg = (int)Mathf.Ceil(mon.Hero.AttackPoint * (((1000f + 20f* m_heroVO.EnchantLevel))/
			(1000f + 20f * m_heroVO.EnchantLevel + m_heroVO.DefencePoint)));
		m_heroVO.AddHealthPoint(-nDmg);
		DamageEffect(nDmg);
		audio.PlayOneShot(mon.Hero.AttackedSoundEffect);
		
		DamageProcess();
	}

	/// <summary>
	/// Marks the unit dead without a replacement: empties both its own and the team health bar,
	/// plays the death voice and starts the death animation.
	/// </summary>
	public void StopAndFinish()
	{
		UISlider slider = null;
		if(m_trnfHpBar != null)
		{
			slider	= m_trnfHpBar.Find("Progress Bar").GetComponent<UISlider>();
		}
		if(m_trnfHpBar != null)
		{
			m_slider.value 	= slider.value = 0f;
			slider.alpha	= 0f;
		}
		
		PlaySoundHandler(4);
		m_bDead 						= true;
		m_animator.SetBool("IsDead", m_bDead);
		m_navMeshAgent.Stop(true);
	}
	
	/// <summary>
	/// Puts combat flags back to their pre-start state, including m_bStop and m_bStart, so the next
	/// auto-skill pass is random again, and refills the bar from the hero's current health. Status
	/// effects are left to RemoveDebuff.
	/// </summary>
	public void Reset()
	{
		m_trgtMon 						= null;
		m_trgtSkMon						= null;
		m_bDead 						= false;
		m_bMove 						= false;
		m_bAttack 						= false;
		m_bDamage 						= false;
		m_bFinish 						= false;
		m_bStop 						= true;
		m_bStart 						= true;
		m_bSkill 						= false;
		if(m_trnfHpBar != null)
		{
			UISlider slider				= m_trnfHpBar.Find("Progress Bar").GetComponent<UISlider>();
			slider.value 				= m_heroVO.CurrentHealthRatio;
			slider.alpha 				= 1f;
		}
	}
	
	/// <summary>
	/// Calls the stage's GuildBtlFinish with false; GoNext calls this when no opponent is left.
	/// </summary>
	public void Finish()
	{
		CGuildBtlStage btlStage = GameObject.Find("Stage").GetComponent<CGuildBtlStage>();
		btlStage.GuildBtlFinish(false);
	}
	
	/// <summary>
	/// End-of-battle pose: moves the unit to x = slot − 2 at z 22, clears status effects, stops
	/// moving and auto skills, and turns it toward the camera 0.2 seconds later through
	/// SummonCeremony.
	/// </summary>
	public void FinishAction()
	{
		transform.localPosition = new Vector3(
			(float)(m_nSlot-2), 2.8f, 22f);
		StartCoroutine("SummonCeremony");
		RemoveDebuff();
		m_navMeshAgent.Stop(true);
		StopCoroutine("PlayAutoSkill");
	}
	
	/// <summary>
	/// After 0.2 seconds turns the unit toward the camera, using the unit's own height so it
	/// rotates only around the vertical axis.
	/// </summary>
	private IEnumerator SummonCeremony()
	{
		yield return new WaitForSeconds(0.2f);
		transform.LookAt(new Vector3(Camera.main.transform.position.x, 
		                             transform.position.y, 
		                             Camera.main.transform.position.z));
	}

	/// <summary>
	/// Cancels every damage-over-time, immobilizing and stat debuff: zeroes counters, stops their
	/// coroutines by name, destroys their effect objects and clears the hero's debuff values. It
	/// also clears m_bStop, so it frees a stunned unit.
	/// </summary>
	private void RemoveDebuff()
	{
		m_nPosnCnt		= 0;
		m_nPosnDmg		= 0;
		m_nBldCnt		= 0;
		m_nBldDmg		= 0;
		m_nFireCnt		= 0;
		m_nFireDmg		= 0;
		
		StopCoroutine("ProcessBlood");
		StopCoroutine("ProcessPoison");
		StopCoroutine("ProcessFire");
		StopCoroutine("ProcessStun");
		StopCoroutine("ProcessIce");
		StopCoroutine("ProcessPanic");
		StopCoroutine("ProcessEShock");
		
		StopCoroutine("StartDebuffAttack");
		StopCoroutine("StartDebuffDefense");
		StopCoroutine("StartDebuffAttackSpeed");
		
		m_nStunCnt		= 0;
		m_nIceCnt		= 0;
		m_nPanicCnt		= 0;
		m_nEShkCnt		= 0;
		m_nDebufAtkTm 	= 0;	
		m_nDebufDefTm	= 0;
		m_nDebufAtkSpdTm= 0;
		m_bStop 		= false;
		
		if(m_trnfPosn != null)
		{
			Destroy(m_trnfPosn.gameObject);
		}
		if(m_trnfBld != null)
		{
			Destroy(m_trnfBld.gameObject);
		}
		if(m_trnfFire != null)
		{
			Destroy(m_trnfFire.gameObject);
		}
		if(m_trnfStun != null)
		{
			Destroy(m_trnfStun.gameObject);
		}
		if(m_trnfIce != null)
		{
			Destroy(m_trnfIce.gameObject);
		}
		if(m_trnfPanic != null)
		{
			Destroy(m_trnfPanic.gameObject);
		}
		if(m_trnfElcStk != null)
		{
			Destroy(m_trnfElcStk.gameObject);
		}
		if(m_trnfDebufAtk != null)
		{
			Destroy(m_trnfDebufAtk.gameObject);
		}
		if(m_trnfDebufDef != null)
		{
			Destroy(m_trnfDebufDef.gameObject);
		}
		if(m_trnfDebufAtkSpd != null)
		{
			Destroy(m_trnfDebufAtkSpd.gameObject);
		}
		
		m_heroVO.DebuffAttack 			= 0f;
		m_heroVO.DebuffDefense			= 0f;
		m_heroVO.DebuffAttackSpeed		= 0f;
	}

	/// <summary>
	/// Runs after every health change. At zero health or below it handles death; otherwise it
	/// refreshes the bars and may push the unit back from an opponent that is too close. Once
	/// m_bDead is set it does nothing further.
	/// </summary>
	private void DamageProcess()
	{
		UISlider slider = null;
		if(m_trnfHpBar != null)
		{
			slider	= m_trnfHpBar.Find("Progress Bar").GetComponent<UISlider>();
		}
		if(!m_bDead)
		{
			// Hp가 0 이하일 때..
			if(m_heroVO.CurrentHealthPoint <= 0)
			{
				RemoveDebuff(); // 디버프 자동 제거
				// Death cancels the wing buff timer and removes the buff at once, hiding both
				// wings under this transform so the next model does not carry them.
				StopCoroutine("StopSevenSkill");
				if(m_bUseSevenSkill)
				{
					m_heroVO.RemoveSevenSkill();
					m_bUseSevenSkill = false;
				}
				m_trnfWingEff1.gameObject.SetActive(false);
				m_trnfWingEff2.gameObject.SetActive(false);
				m_trnfWingEff1.parent = transform;
				m_trnfWingEff2.parent = transform;
				StopCoroutine("StartSkillAttack");
				if(m_trnfHpBar != null)
				{
					slider.alpha = 0f;
				}
				m_trnfHpBar.gameObject.SetActive(false);
				
				PlaySoundHandler(4);	// 사망 Sound
				m_bDead							= true;
				m_animator.SetBool("IsDead", m_bDead);
				m_navMeshAgent.Stop(true);
				
				// Opponents whose target is this unit are told to StopAttack so they pick a new
				// one.
				GameObject[] gmObjsMons 		= GameObject.FindGameObjectsWithTag(STR_TARGET);
				for(int i=0;i < gmObjsMons.Length;i++)
				{
					if(gmObjsMons[i].GetComponent<CGuildBtlPlayer>().TargetMonster == gameObject)
					{
						gmObjsMons[i].SendMessage("StopAttack");
					}
				}
				StopCoroutine("PlayAutoSkill");
				
				CGuildBtlStage btlStage = GameObject.Find("Stage").GetComponent<CGuildBtlStage>();
				// Asks the stage for the next hero for this slot; a null result leaves the unit
				// retired.
				CHeroVO heroVO = btlStage.GetNextHero(m_nSlot, false);
				// 다음 몬스터가 있을 경우..
				if(heroVO != null)
				{
					// The position is saved because the Hero setter runs Init, which moves the
					// unit back to its slot's start point; putting it back makes the replacement
					// appear where the previous hero fell. Reset and RemoveDebuff run first so the
					// new hero starts with no leftover state.
					Vector3 v3Tmp = transform.localPosition;
					Reset();
					RemoveDebuff();
					Hero = heroVO;	// 강제로 이부분에 넣어야 Stage에 m_bDead가 Reset되서 있음
					Hero.Multiple = 6f;
					StartPlayGame();
					transform.localPosition = v3Tmp;
					// 교체 시 Effect Play
					Transform changeEff = Instantiate(m_trnfChgEffPrf, transform.position, transform.rotation) as Transform;
				}
				// 아닐 경우..
				else
				{
					// Untagging takes the unit out of every tag search; its bar is hidden and the
					// camera stops following it.
					gameObject.tag = "Untagged";
					m_trnfHpBar.gameObject.SetActive(false);
					Camera.main.GetComponent<CameraSmooth>().RemoveTransform(transform);
				}
			}
			// Hp가 0보다 클 때..
			else
			{
				// Hp가 있으면..
				if(m_trnfHpBar != null)
				{
					slider.value 	= m_heroVO.CurrentHealthRatio;
					
					CGuildBtlStage btlStage = GameObject.Find("Stage").GetComponent<CGuildBtlStage>();
					// The team bar shows the stage's total enemy health as a ratio.
					m_slider.value	= btlStage.CurrentEnemyHp/btlStage.MaxEnemyHp;
				}
				
				// 지형이 바뀔 경우 대비해 이동시키는 Code
				GameObject gmObjMon = GameObject.FindWithTag(STR_TARGET);
				if(gmObjMon != null)
				{
					// Uses the first object found with the opponent tag, which need not be the
					// current target.
					Transform trnfMon = gmObjMon.transform;
					CGuildBtlPlayer mon = trnfMon.GetComponent<CGuildBtlPlayer>();
					float fRng 		= m_heroVO.AttackRange;
					if(m_heroVO.AttackRange <= mon.Hero.AttackRange)
					{
						fRng = (mon.Hero.AttackRange + ReviseRange) * 1f/3f;
					}
					else
					{
						fRng = mon.Hero.AttackRange + ReviseRange;
					}
					
					float fDist = Vector3.Distance(trnfMon.position, transform.position);
					// Pushes back only when more than 0.4 inside the preferred range: range 3 at
					// distance 2 gives 1, so the unit faces the opponent and tweens 1 unit
					// backward over 0.2 seconds.
					float fMv 	= fRng - fDist;
					// 가까울 경우에만 뒤로 움직임
					if(fMv > 0.4f && !m_bStop)
					{
						transform.LookAt(trnfMon);
						TweenPosition tweenPos = transform.GetComponent<TweenPosition>();
						tweenPos.from = transform.position;
						tweenPos.to = transform.TransformPoint(Vector3.back*fMv/1f);
						tweenPos.duration = 0.2f;
						tweenPos.ResetToBeginning();
						tweenPos.enabled 	= true;
					}
				}
			}
		}
	}
	
	// 대미지를 받았을 경우..
	public void SkillDamaged(SkillAttackObject sklAtkObj)
	{
		// 몬스터에게 공격 받았을 때만..
		if(sklAtkObj.gmObject.tag == STR_TARGET)
		{
			CGuildBtlPlayer mon 		= sklAtkObj.gmObject.GetComponent<CGuildBtlPlayer>();
			
			Transform trnfPosEff 		= m_trnfChar.Find("pos_damage");
			// 피격 Effect 발동
			if(sklAtkObj.skillVO.skillAttackedEffectPrefab != null)
			{
				Transform eff = Instantiate(sklAtkObj.skillVO.skillAttackedEffectPrefab,
				                            trnfPosEff.position,
				                            trnfPosEff.rotation) as Transform;
				Destroy(eff.gameObject, 3f);
			}
			
			// 피격 시 Text 표시 - Normal Effect
			int nTime 					= 2;
			if(sklAtkObj.skillVO.skillGeneralAttackedEffectPrefab != null)
			{
				Transform eff = Instantiate(sklAtkObj.skillVO.skillGeneralAttackedEffectPrefab,
				                            trnfPosEff.position,
				                            trnfPosEff.rotation) as Transform;
				Destroy(eff.gameObject, nTime);
			}
			int nDmg = (int)Mathf.Ceil(mon.Hero.AttackTotalPoint * sklAtkObj.skillVO.skillAttackPoint
                                        * ((1000f + 20f* m_heroVO.EnchantLevel))
					/ (1000f + 20f * m_heroVO.EnchantLevel + m_heroVO.DefencePoint));
			
			// Ceil already turns any positive product into at least 1, so this lifts only a result
			// of exactly zero.
			if(nDmg == 0)
				nDmg = 1;
			
			if((mon.Hero.AttributeType + 2) % 5 == m_heroVO.AttributeType)
			{
				nDmg = (int)(nDmg * 1.1f);	
			}
			
			audio.PlayOneShot(sklAtkObj.skillVO.skillAttackedSoundEffect);
			m_heroVO.AddHealthPoint(-nDmg);
			DamageEffect(nDmg);
			
			// 대미지 처리
			DamageProcess();
			
			if(sklAtkObj.skillVO.skillType == "D")
			{
				if(sklAtkObj.skillVO.stat == "A")
				{
					// Stat debuffs replace rather than stack: the old timer is stopped, the new
					// ratio and duration overwrite the old, and a new effect object is made.
					StopCoroutine("StartDebuffAttack");
					m_heroVO.DebuffAttack			= sklAtkObj.skillVO.incRatio;
					m_trnfDebufAtk 					= Instantiate(sklAtkObj.skillVO.DebuffEffect, 
					                                             transform.position, 
					                                             transform.rotation) as Transform;
					m_trnfDebufAtk.parent			= m_trnfChar;
					Destroy(m_trnfDebufAtk.gameObject, sklAtkObj.skillVO.effectTime);
					TextEffect("[FF3C00]Atk Down[-]");
					
					m_nDebufAtkTm					= sklAtkObj.skillVO.effectTime;
					StartCoroutine("StartDebuffAttack");
				}
				else if(sklAtkObj.skillVO.stat == "D")
				{
					StopCoroutine("StartDebuffDefense");
					m_heroVO.DebuffDefense			= sklAtkObj.skillVO.incRatio;
					m_trnfDebufDef 					= Instantiate(sklAtkObj.skillVO.DebuffEffect,
					                                              transform.position, 
					                                              transform.rotation) as Transform;
					m_trnfDebufDef.parent			= m_trnfChar;
					Destroy(m_trnfDebufDef.gameObject, sklAtkObj.skillVO.effectTime);
					TextEffect("[FF3C00]Def Down[-]");
					
					m_nDebufDefTm					= sklAtkObj.skillVO.effectTime;
					StartCoroutine("StartDebuffDefense");
				}
				else if(sklAtkObj.skillVO.stat == "S")
				{
					StopCoroutine("StartDebuffAttackSpeed");
					m_heroVO.DebuffAttackSpeed		= sklAtkObj.skillVO.incRatio;
					m_trnfDebufAtkSpd 				= Instantiate(sklAtkObj.skillVO.DebuffEffect,
					                                              transform.position, 
					                                              transform.rotation) as Transform;
					m_trnfDebufAtkSpd.parent		= m_trnfChar;
					Destroy(m_trnfDebufAtkSpd.gameObject, sklAtkObj.skillVO.effectTime);
					TextEffect("[FF3C00]Atk Spd Down[-]");
					
					m_nDebufAtkSpdTm				= sklAtkObj.skillVO.effectTime;
					StartCoroutine("StartDebuffAttackSpeed");
				}
			}
			else if(sklAtkObj.skillVO.skillType == "T")
			{
				// Poison
				if(sklAtkObj.skillVO.stat == "P")
				{
					// Damage over time: effectTime 3 gives 6 half-second ticks, and the total
					// AttackTotalPoint × incRatio, such as 200 × 0.3 = 60, is split into ceil(60 /
					// 6) = 10 per tick. A repeat hit only refreshes count and per-tick damage; the
					// coroutine starts only when none was running, and the effect object is
					// reused.
					int nPCnt	= m_nPosnCnt;
					m_nPosnCnt 	= (int)(sklAtkObj.skillVO.effectTime/0.5);
					m_nPosnDmg	= (int)Mathf.Ceil(mon.Hero.AttackTotalPoint * sklAtkObj.skillVO.incRatio/m_nPosnCnt);
					
					if(nPCnt == 0)
					{
						StartCoroutine("ProcessPoison");
					}
					if(m_trnfPosn == null)
					{
						m_trnfPosn = Instantiate(sklAtkObj.skillVO.DebuffEffect, 
						                              transform.position, 
						                              transform.rotation) as Transform;
						m_trnfPosn.parent = m_trnfChar;
					}
					TextEffect("[FF3C00]中毒[-]");
				}
				// Blood
				else if(sklAtkObj.skillVO.stat == "B")
				{
					// Bleed follows the same refresh rules as poison.
					int nBCnt	= m_nBldCnt;
					m_nBldCnt 	= (int)(sklAtkObj.skillVO.effectTime/0.5);
					m_nBldDmg 	= (int)Mathf.Ceil(mon.Hero.AttackTotalPoint * sklAtkObj.skillVO.incRatio/m_nBldCnt);
					
					if(nBCnt == 0)
					{
						StartCoroutine("ProcessBlood");
					}
					if(m_trnfBld == null)
					{
						m_trnfBld = Instantiate(sklAtkObj.skillVO.DebuffEffect, 
						                             transform.position, 
						                             transform.rotation) as Transform;
						m_trnfBld.parent = m_trnfChar;
					}
					TextEffect("[FF3C00]出血[-]");
				}
				// Fire
				else if(sklAtkObj.skillVO.stat == "F")
				{
					// Burn follows the same refresh rules as poison.
					int nFCnt	= m_nFireCnt;
					m_nFireCnt 	= (int)(sklAtkObj.skillVO.effectTime/0.5);
					m_nFireDmg 	= (int)Mathf.Ceil(mon.Hero.AttackTotalPoint * sklAtkObj.skillVO.incRatio/m_nFireCnt);
					
					if(nFCnt == 0)
					{
						StartCoroutine("ProcessFire");
					}
					if(m_trnfFire == null)
					{
						m_trnfFire = Instantiate(sklAtkObj.skillVO.DebuffEffect, 
						                              transform.position, 
						                              transform.rotation) as Transform;
						m_trnfFire.parent = m_trnfChar;
					}
					TextEffect("[FF3C00]火傷[-]");
				}
			}
			else if(sklAtkObj.skillVO.skillType == "S")
			{
				// Immobilizing hits stop the unit at once; the matching Process coroutine clears
				// m_bStop after effectTime when no such effect remains.
				m_bStop 					= true;
				Transform trnfPos 			= m_trnfChar.Find("pos_top");
				// Stun
				if(sklAtkObj.skillVO.stat == "S")
				{
					if(m_trnfStun == null)
					{
						m_trnfStun = Instantiate(sklAtkObj.skillVO.DebuffEffect, 
						                              new Vector3(trnfPos.position.x,
						                                          trnfPos.position.y + 0.5f,
						                                          trnfPos.position.z), 
						                              transform.rotation) as Transform;
						m_trnfStun.parent = m_trnfChar;
					}
					// Each hit starts its own timer and raises the count, so overlapping stuns
					// hold until the last timer ends.
					StartCoroutine("ProcessStun", sklAtkObj.skillVO.effectTime);
					m_nStunCnt++;
					TextEffect("[FF3C00]気絶[-]");
				}
				// Freezing
				else if(sklAtkObj.skillVO.stat == "I")
				{
					if(m_trnfIce == null)
					{
						m_trnfIce = Instantiate(sklAtkObj.skillVO.DebuffEffect, 
						                             transform.position, 
						                             transform.rotation) as Transform;
						m_trnfIce.parent = m_trnfChar;
					}
					StartCoroutine("ProcessIce", sklAtkObj.skillVO.effectTime);
					m_nIceCnt++;
					TextEffect("[FF3C00]凍結[-]");
				}
				// Panic
				else if(sklAtkObj.skillVO.stat == "P")
				{
					if(m_trnfPanic == null)
					{
						m_trnfPanic = Instantiate(sklAtkObj.skillVO.DebuffEffect, 
						                               transform.position, 
						                               transform.rotation) as Transform;
						m_trnfPanic.parent = m_trnfChar;
					}
					StartCoroutine("ProcessPanic", sklAtkObj.skillVO.effectTime);
					m_nPanicCnt++;
					TextEffect("[FF3C00]恐怖[-]");
				}
				// E-Shock
				else if(sklAtkObj.skillVO.stat == "L")
				{
					if(m_trnfElcStk == null)
					{
						m_trnfElcStk = Instantiate(sklAtkObj.skillVO.DebuffEffect, 
						                                m_trnfChar.Find("pos_middle").position, 
						                                transform.rotation) as Transform;
						m_trnfElcStk.parent = m_trnfChar.Find("pos_middle");
					}
					StartCoroutine("ProcessEShock", sklAtkObj.skillVO.effectTime);
					m_nEShkCnt++;
					TextEffect("[FF3C00]感電[-]");
				}
				m_navMeshAgent.Stop(true);
				m_bMove							= false;
				m_bAttack 						= false;
				// 공격 Effect가 있으면 제거
				if(m_trnfAtkEff != null)
				{
					Destroy(m_trnfAtkEff.gameObject);
				}
				m_bDamage						= false;
				m_animator.SetBool("IsMove", m_bMove);
				m_animator.SetBool("IsAttack", m_bAttack);
				m_animator.SetBool("IsDamage", m_bDamage);
			}
			
			// Same red hit flash as in Damaged.
			string sStr			= "Self-Illumin/Diffuse";
			SkinnedMeshRenderer ren = m_trnfChar.GetComponentInChildren<SkinnedMeshRenderer>();
			if(ren.material.shader.name != "Self-Illumin/Diffuse")
			{
				m_shaderOld = ren.material.shader;
			}			
			ren.material.shader = Shader.Find(sStr);
			if(ren.material.HasProperty("_Color"))
			{
				ren.material.SetColor("_Color", new Color(1f, 0f, 0f, 1f));
			}
			
			StartCoroutine("RestoreShader");
		}
	}
	
	/// <summary>
	/// Ticks every 0.5 seconds while m_nPosnCnt is positive, applying m_nPosnDmg and running
	/// DamageProcess each tick; at zero it destroys the effect and ends. A refresh from
	/// SkillDamaged changes the count while this loop runs, without restarting it.
	/// </summary>
	private IEnumerator ProcessPoison()
	{
		while(true)
		{
			if(m_nPosnCnt == 0)
			{
				if(m_trnfPosn != null)
				{
					DestroyImmediate(m_trnfPosn.gameObject);
				}
				m_nPosnDmg 	= 0;
				break;
			}
			
			yield return new WaitForSeconds(0.5f);
			// Post-decrement: the tick applies while the count was still positive, so a count of 6
			// yields 6 ticks.
			if(m_nPosnCnt-- > 0)
			{
				m_heroVO.AddHealthPoint(-m_nPosnDmg*1);
				DamageEffect(m_nPosnDmg);
				
				// 대미지 처리
				DamageProcess();
			}
		}
	}
	/// <summary>
	/// Bleed ticks, the same loop as ProcessPoison.
	/// </summary>
	private IEnumerator ProcessBlood()
	{
		while(true)
		{
			if(m_nBldCnt == 0)
			{
				if(m_trnfBld != null)
				{
					DestroyImmediate(m_trnfBld.gameObject);
				}
				m_nBldDmg 	= 0;
				break;
			}
			
			yield return new WaitForSeconds(0.5f);
			if(m_nBldCnt-- > 0)
			{
				m_heroVO.AddHealthPoint(-m_nBldDmg*1);
				DamageEffect(m_nBldDmg);
				
				// 대미지 처리
				DamageProcess();
			}
		}
	}
	
	/// <summary>
	/// Burn ticks, the same loop as ProcessPoison.
	/// </summary>
	private IEnumerator ProcessFire()
	{
		while(true)
		{
			if(m_nFireCnt == 0)
			{
				if(m_trnfFire != null)
				{
					DestroyImmediate(m_trnfFire.gameObject);
				}
				m_nFireDmg 	= 0;
				break;
			}
			
			yield return new WaitForSeconds(0.5f);
			if(m_nFireCnt-- > 0)
			{
				m_heroVO.AddHealthPoint(-m_nFireDmg*1);
				DamageEffect(m_nFireDmg);
				
				// 대미지 처리
				DamageProcess();
			}
		}
	}
	
	/// <summary>
	/// Counts immobilizing effect objects still present, which decides whether the unit may move
	/// again.
	/// </summary>
	private int GetStunCount()
	{
		int nStCnt 	= 0;
		if(m_trnfStun != null)
		{
			nStCnt++;
		}
		if(m_trnfIce != null)
		{
			nStCnt++;
		}
		if(m_trnfPanic != null)
		{
			nStCnt++;
		}
		if(m_trnfElcStk != null)
		{
			nStCnt++;
		}
		return nStCnt;
	}
	
	/// <summary>
	/// One stun timer: holds the unit still for nSec seconds, then lowers the count; the last timer
	/// removes the effect, and movement resumes only if no other immobilizing effect remains.
	/// Targeting restarts after every timer.
	/// </summary>
	private IEnumerator ProcessStun(int nSec)
	{
		m_bMove			= false;
		m_animator.SetBool("IsMove", m_bMove);
		yield return new WaitForSeconds(nSec);
		
		if(--m_nStunCnt <= 0)
		{
			if(m_trnfStun != null)
			{
				DestroyImmediate(m_trnfStun.gameObject);
				m_trnfStun	= null;
			}
			
			if(GetStunCount() == 0)
			{
				m_bStop 	= false;
			}
		}
		StartCoroutine("GoNext");
	}
	
	/// <summary>
	/// Freeze timer, same rules as ProcessStun.
	/// </summary>
	private IEnumerator ProcessIce(int nSec)
	{
		m_bMove			= false;
		m_animator.SetBool("IsMove", m_bMove);
		yield return new WaitForSeconds(nSec);
		
		if(--m_nIceCnt <= 0)
		{
			if(m_trnfIce != null)
			{
				DestroyImmediate(m_trnfIce.gameObject);
				m_trnfIce	= null;
			}
			
			if(GetStunCount() == 0)
			{
				m_bStop 	= false;
			}
		}
		StartCoroutine("GoNext");
	}
	
	/// <summary>
	/// Panic timer, same rules as ProcessStun.
	/// </summary>
	private IEnumerator ProcessPanic(int nSec)
	{
		m_bMove			= false;
		m_animator.SetBool("IsMove", m_bMove);
		yield return new WaitForSeconds(nSec);
		
		if(--m_nPanicCnt <= 0)
		{
			if(m_trnfPanic != null)
			{
				DestroyImmediate(m_trnfPanic.gameObject);
				m_trnfPanic	= null;
			}
			
			if(GetStunCount() == 0)
			{
				m_bStop 	= false;
			}
		}
		StartCoroutine("GoNext");
	}
	
	/// <summary>
	/// Shock timer, same rules as ProcessStun; its effect sits at pos_middle.
	/// </summary>
	private IEnumerator ProcessEShock(int nSec)
	{
		m_bMove			= false;
		m_animator.SetBool("IsMove", m_bMove);
		yield return new WaitForSeconds(nSec);
		
		if(--m_nEShkCnt <= 0)
		{
			if(m_trnfElcStk != null)
			{
				DestroyImmediate(m_trnfElcStk.gameObject);
				m_trnfElcStk	= null;
			}
			
			if(GetStunCount() == 0)
			{
				m_bStop 	= false;
			}
		}
		StartCoroutine("GoNext");
	}
	
	/// <summary>
	/// Clears the attack debuff after the duration saved when it was applied; SkillDamaged stops
	/// and restarts this on each new hit.
	/// </summary>
	private IEnumerator StartDebuffAttack()
	{
		yield return new WaitForSeconds(m_nDebufAtkTm);
		m_heroVO.DebuffAttack 				= 0f;
	}
	
	/// <summary>
	/// Clears the defence debuff after its saved duration.
	/// </summary>
	private IEnumerator StartDebuffDefense()
	{
		yield return new WaitForSeconds(m_nDebufDefTm);
		m_heroVO.DebuffDefense 				= 0f;
	}
	
	/// <summary>
	/// Clears the attack speed debuff after its saved duration.
	/// </summary>
	private IEnumerator StartDebuffAttackSpeed()
	{
		yield return new WaitForSeconds(m_nDebufAtkSpdTm);
		m_heroVO.DebuffAttackSpeed 			= 0f;
	}
	
	/// <summary>
	/// Picks the next action after a 0.01-second wait. A stopped unit drops move and attack state.
	/// With no skill selected it prefers a still-valid skill target, otherwise the nearest
	/// opponent, and hands it to AttackMonster; with no opponent at all the stage is told the
	/// battle is over. A selected skill leaves the work to Update.
	/// </summary>
	private IEnumerator GoNext()
	{
		yield return new WaitForSeconds(0.01f);
		
		if(m_bStop)
		{
			m_bMove							= false;
			m_bAttack 						= false;
			// 공격 Effect가 있으면 제거
			if(m_trnfAtkEff != null)
			{
				Destroy(m_trnfAtkEff.gameObject);
			}
			m_bDamage						= false;
			m_animator.SetBool("IsMove", m_bMove);
			m_animator.SetBool("IsAttack", m_bAttack);
			m_animator.SetBool("IsDamage", m_bDamage);
		}
		else if(m_heroVO.SelectedSkillIndex == -1)
		{
			m_heroVO.SelectedSkillIndex = -1;
			GameObject gmObj 	= null;
			if(m_trgtSkMon != null && m_trgtSkMon.tag == STR_TARGET)
			{
				gmObj = m_trgtSkMon;
				m_trgtSkMon = null;
			}else{
				gmObj 	= GetMinDistMonster();
			}
			if(gmObj != null)
			{
				AttackMonster("A", gmObj, m_heroVO.AttackRange);
			}
			else
			{
				GameObject[] objs = GameObject.FindGameObjectsWithTag(STR_TARGET);
				if(objs.Length == 0)
				{
					Finish();
				}
			}
		}
	}
	
	// 스킬 사용 Texture 출력
	public override void SkillAttackHandler()
	{
		if(m_heroVO.SelectedSkillIndex == -1)
		{
			return;
		}
		
		if(m_heroVO.SelectedSkillIndex > -1)
		{
			// 스킬 쿨다운 초기화
			m_heroVO.ResetSkillCoolTime(m_heroVO.SelectedSkillIndex);
			// 에너지바 초기화
			m_heroVO.UseSkill(m_heroVO.SelectedSkillIndex);
			
			Camera.main.SendMessage("OnShakeCamera");
			
			// Attack, Stun, Decrease 스킬
			if(m_heroVO.SkillType == "A" || m_heroVO.SkillType == "T" 
				|| m_heroVO.SkillType == "S" || m_heroVO.SkillType == "D")
			{
				// v3Pos is the spawn point for effects on this unit and v3Pos0 for effects on the
				// target; SkillEffect2Position 0 uses root positions and 1 the pos_middle anchors.
				// Without a skill target, target effects fall back to this unit.
				Vector3 v3Pos0 				= transform.position;
				Vector3 v3Pos 				= transform.position;
				int nEff2Pos 				= m_heroVO.SkillEffect2Position;
				switch(nEff2Pos)
				{
				case 0:
					if(m_heroVO.SkillEffect2Object == "P")
					{
						v3Pos				= transform.position;
					}
					else
					{
					if(m_trgtSkMon == null)
					{
						v3Pos0 				= transform.position;
					}
					else
						v3Pos0 				= m_trgtSkMon.transform.position;
					}
					break;
				case 1:
					if(m_heroVO.SkillEffect2Object == "P")
					{
						v3Pos				= m_trnfChar.transform.Find("pos_middle").position;
					}
					else
					{
					if(m_trgtSkMon == null)
					{
						v3Pos0				= m_trnfChar.transform.Find("pos_middle").position;
					}
					else
					{
								CGuildBtlPlayer mon 		= m_trgtSkMon.GetComponent<CGuildBtlPlayer>();
						v3Pos0			= mon.TransformChar.Find("pos_middle").position;
					}
					}
					break;
				}
				
				// 스킬이펙트 생성
				if(m_heroVO.SkillEffect2 != null)
				{
					Transform skl 			= null;
					if(m_heroVO.SkillEffect2Object == "P")
					{
						skl					= Instantiate(m_heroVO.SkillEffect2, 
						                                  v3Pos, 
						                                  transform.rotation) as Transform;
					}
					else if(m_heroVO.SkillEffect2Object == "M")
					{
						skl					= Instantiate(m_heroVO.SkillEffect2, 
						                                  v3Pos0, 
						                                  transform.rotation) as Transform;
					}
						Destroy(skl.gameObject, 3f);
				}
				
				// Projectile Create
				if(m_heroVO.SkillProjectileEffect != null)
				{
					Transform trnfProl 		= Instantiate(m_heroVO.SkillProjectileEffect, 
					                                    m_trnfChar.transform.Find("pos_bullet").position, 
					                                    transform.rotation) as Transform;
					trnfProl.rigidbody.AddForce(transform.forward*50f);
					Destroy(trnfProl.gameObject, 1f);
				}
				
				// Damage comes later from StartSkillAttack, centred on v3Pos0.
				StartCoroutine("StartSkillAttack", v3Pos0);
			}
			// 버프 스킬..
			else if(m_heroVO.SkillType == "B")
			{
				// Buffs set the matching stat from IncRatio and attach an effect for EffectTime
				// seconds, and RemoveBuff clears the stat after the same time.
				Transform skl				= null;
				string sStat				= m_heroVO.Stat;
				switch(sStat)
				{
				case "D":
					m_heroVO.BuffDefence	= m_heroVO.IncRatio;
					skl						= Instantiate(m_heroVO.SkillEffect2,
					                              m_trnfChar.Find("pos_middle").position,
										  		  transform.rotation) as Transform;
					skl.parent				= m_trnfChar.Find("pos_middle");
					Destroy(skl.gameObject, m_heroVO.EffectTime);
					TextEffect("[00EA37]Def  Up![-]");
					break;
				case "A":
					m_heroVO.BuffAttack		= m_heroVO.IncRatio;
					skl						= Instantiate(m_heroVO.SkillEffect2,
					                              transform.position,
										  		  transform.rotation) as Transform;
					skl.parent				= m_trnfChar;
					Destroy(skl.gameObject, m_heroVO.EffectTime);
					TextEffect("[00EA37]Atk Up![-]");
					break;
				case "S":
					m_heroVO.BuffAttackSpeed= m_heroVO.IncRatio;
					skl						= Instantiate(m_heroVO.SkillEffect2,
					                              transform.position,
										  		  transform.rotation) as Transform;
					skl.parent				= m_trnfChar;
					Destroy(skl.gameObject, m_heroVO.EffectTime);
					TextEffect("[00EA37]Atk Spd Up![-]");
					break;
				case "C":
					m_heroVO.BuffCritical	= m_heroVO.IncRatio;
					skl						= Instantiate(m_heroVO.SkillEffect2,
					                              transform.position,
										  		  transform.rotation) as Transform;
					skl.parent				= m_trnfChar;
					Destroy(skl.gameObject, m_heroVO.EffectTime);
					TextEffect("[00EA37]Critical Up![-]");
					break;
				}
				if(skl != null)
				{
					StartCoroutine(RemoveBuff(m_heroVO.Stat, m_heroVO.EffectTime));
				}
			}
			// 회복 스킬..
			else if(m_heroVO.SkillType == "H" && m_heroVO.CurrentHealthPoint > 0f)
			{
				// Heal adds HealthPoint × the character's skillAttack, such as 1000 × 0.3 = 300,
				// shows it truncated to an integer and refreshes the unit's bar; a hero at zero
				// health is not healed.
				Transform skl				;
				skl							= Instantiate(m_heroVO.SkillEffect,
				                              				transform.position,
												  			transform.rotation) as Transform;
				skl.parent					= m_trnfChar;
				float fHeal     			= m_heroVO.HealthPoint * (m_heroVO.Character).skillAttack;
				m_heroVO.AddHealthPoint(m_heroVO.HealthPoint * m_heroVO.Character.skillAttack);
				HealEffect((int)fHeal);
				Destroy(skl.gameObject, m_heroVO.EffectTime);
				
				UISlider slider				= m_trnfHpBar.Find("Progress Bar").GetComponent<UISlider>();
				slider.value 				= m_heroVO.CurrentHealthRatio;
				TextEffect("[00EA37]ヒール![-]");
			}
		}
	}
	#endregion
	
	#region Utilities
	/// <summary>
	/// Carries out an offensive skill: after SkillDelay it strikes SkillCount times, SkillDuration
	/// apart. Each wave measures every opponent's distance from the skill target, or from this unit
	/// when there is none, for damage object "M", or from this unit for "P", and sends SkillDamaged
	/// to those within skillDamageRange + 2 + 0.5, so range 3 hits within 5.5.
	/// </summary>
	private IEnumerator StartSkillAttack(Vector3 v3)
	{
		CSkillVO skillVO 					= m_heroVO.SkillList[m_heroVO.SelectedSkillIndex];
		// 스킬 선 딜레이
		yield return new WaitForSeconds(skillVO.SkillDelay);
		
		for(int i=0;i < skillVO.SkillCount;i++)
		{
			GameObject[] gmObjsMons 			= GameObject.FindGameObjectsWithTag(STR_TARGET);
			foreach(GameObject mon in gmObjsMons)
			{
				// Any other damage object leaves the distance at 0, so every opponent is hit.
				float fDist 					= 0;
				if(skillVO.skillDamageObject == "M")
				{
					if(m_trgtSkMon == null)
					{
						v3					= transform.position;
					}
					else
						v3 				= m_trgtSkMon.transform.position;

					fDist 						= Vector3.Distance(v3, mon.transform.position);
				}
				else if(skillVO.skillDamageObject == "P")
				{
					fDist 						= Vector3.Distance(transform.position, mon.transform.position);
				}
				CGuildBtlPlayer monster				= mon.GetComponent<CGuildBtlPlayer>();
				if(fDist <= (skillVO.skillDamageRange + monster.ReviseRange + 0.5f))
				{
					mon.SendMessage("SkillDamaged", new SkillAttackObject(gameObject, skillVO));
				}
			}
			
			//매직 원 소환 지연 시간
			yield return new WaitForSeconds(skillVO.SkillDuration);
		}
	}
	
	/// <summary>
	/// Zeroes the buffed stat sDv after nTm seconds.
	/// </summary>
	private IEnumerator RemoveBuff(string sDv, int nTm)
	{
		yield return new WaitForSeconds(nTm);
		
		switch(sDv)
		{
		case "D":
			m_heroVO.BuffDefence 	= 0f;
			break;
		case "A":
			m_heroVO.BuffAttack 	= 0f;
			break;
		case "S":
			m_heroVO.BuffAttackSpeed= 0f;
			break;
		case "C":
			m_heroVO.BuffCritical 	= 0f;
			break;
		}
	}
		
	/// <summary>
	/// Fires the hero's active item once its cooldown has passed. This method resets the cooldown
	/// and shows a cast effect for 2 seconds plus a label chosen by item code 1 to 9; any other
	/// code shows an empty label. Dead, finished or stopped units skip it.
	/// </summary>
	public void UseActiveItem()
	{
		if(m_bDead || m_bFinish)
		{
			return;
		}
		
		if(m_bStop)
		{
			return;
		}
		
		if(m_heroVO.ActiveItemCoolTime >= m_heroVO.ActiveItemCooldownTime)
		{
			CActiveItemVO activeItemVO 	= CGameProxy.Instance.GetActiveItem(m_heroVO.ActiveItemCode);
			m_heroVO.ActiveItemCoolTime = 0f;
			Transform crts 				= Instantiate(m_trnfActPrf, 
			                                        transform.position, 
			                                        transform.rotation) as Transform;
			Destroy(crts.gameObject, 2f);
			string sActTxt				= string.Empty;
			switch(m_heroVO.ActiveItemCode)
			{
				case 1:	// 체력 회복
					sActTxt 			= "[00EA37]ヒール![-]";
					break;
				case 2:	// 공격력 보강
					sActTxt 			= "[00EA37]Atk Up![-]";
					break;
				case 3:	// 방어력 보강
					sActTxt 			= "[00EA37]Def  Up![-]";
					break;
				case 4:	// 공격속도 보강
					sActTxt 			= "[00EA37]Atk Spd Up![-]";
					break;
				case 5:	// 치명타율 보강
					sActTxt 			= "[00EA37]Critical Up![-]";
					break;
				case 6:	// 스킬쿨타임 Reset
					sActTxt 			= "[00EA37]スキルCD Reset![-]";
					break;
				case 7:	// 태그스킬쿨타임  Reset
					sActTxt 			= "[00EA37]タッグCD Reset![-]";
					break;
				case 8:	// 상태이상 회복
					sActTxt 			= "[00EA37]キュア![-]";
					break;
				case 9:	// 무적
					sActTxt 			= "[00EA37]無敵発動![-]";
					break;
			}
			TextEffect(sActTxt);
		}
	}
	
	/// <summary>
	/// After fSec seconds calls ResetActive on the hero and removes the active effect object when
	/// one exists.
	/// </summary>
	private IEnumerator ResetActiveItem(float fSec)
	{
		yield return new WaitForSeconds(fSec);
		m_heroVO.ResetActive();
		if(m_trnfActEff != null)
		{
			Destroy(m_trnfActEff.gameObject);
		}
	}
	#endregion

	#region AbstractMethods
	// Sound Play
	public override void PlaySoundHandler(int nSnd)
	{
		switch(nSnd)
		{
		case 0:	// 이동
			audio.PlayOneShot(m_heroVO.RunSoundEffect);
			break;
		case 1:	// 공격
			audio.volume = 0.7f;
			// The attack sound plays only with a live opponent target.
			if(m_trgtMon != null && m_trgtMon.tag == STR_TARGET)
			{
				audio.PlayOneShot(m_heroVO.AttackSoundEffect);
			}
			break;
		case 2:	// 피격
			audio.PlayOneShot(m_heroVO.AttackedSoundEffect);
			break;
		case 3:	// 스킬
			audio.volume = 0.7f;
			if(m_heroVO.SelectedSkillIndex > -1)
			{
				audio.PlayOneShot(m_heroVO.SkillSoundEffect);
			}
			break;
		case 4:	// 사망
			audio.PlayOneShot(m_heroVO.DeathVoice);
			break;
		case 50:	// 게임 졌을 경우..
			Camera.main.audio.Stop();
			audio.PlayOneShot(m_bundleSnds.Load("001_dg_lose_001",
			                                    typeof(AudioClip)) as AudioClip);
			break;
		case 51:	// 게임 승리
			Camera.main.audio.Stop();
			if(audio == null)
			{
			}
			else if(m_bundleSnds != null)
			{
				AudioClip ac = m_bundleSnds.Load("001_dg_win_001", typeof(AudioClip)) as AudioClip;
				if(ac != null)
					audio.PlayOneShot(m_bundleSnds.Load("001_dg_win_001", 
				                                        typeof(AudioClip)) as AudioClip);
			}
			
			break;
		}
		audio.volume = 1f;
	}
	
	// Animation Event 대응
	public override void AnimationEffectHandler(int nEff)
	{
		Transform skl	= null;
		switch(nEff)
		{
		case 1:	// 기본 공격 Effect
			if(m_bDead || transform.tag != "Monster")
			{
				return;
			}
			
			// The attack effect plays only when standing or already attacking, and not after the
			// battle ends.
			if(m_navMeshAgent.velocity.magnitude < 0.1f || m_bAttack)
			{
				// 게임 종료 일때는 효과 발동 X..
				if(!m_bFinish)
				{
					if(m_trgtMon != null)
					{
						transform.LookAt(m_trgtMon.transform.position);
					}
					m_trnfAtkEff = Instantiate(m_heroVO.AttackEffect, transform.position,
					                                      transform.rotation) as Transform;
					
					// Copies the hero's AttackSpeed into the first child's NcAttachPrefab speed
					// when that component is present.
					Transform child = m_trnfAtkEff.GetChild(0);
					if(child != null)
					{
						NcAttachPrefab attachPrefab = child.GetComponent<NcAttachPrefab>();
						if(attachPrefab != null)
						{
							attachPrefab.m_fPrefabSpeed = m_heroVO.AttackSpeed;
						}
					}
					
					m_trnfAtkEff.parent = m_trnfChar;
					Destroy(m_trnfAtkEff.gameObject, 2f);
					
					// 공격 대상이 있을 경우만..
					if(m_trgtMon != null)
					{
						if(m_heroVO.Projectile != null)
						{
							Transform trnfProl 	= Instantiate(m_heroVO.Projectile, 
							                                      m_trnfChar.transform.Find("pos_bullet").position, 
							                                      transform.rotation) as Transform;
							// The projectile is marked as fired by this side with Shooter "V" and
							// PVP 2, then pushed forward with force 100.
							CProjectile projectile	= trnfProl.GetComponent<CProjectile>();
							projectile.Shooter 		= "V";	// GuildBattle Monster타입
							projectile.PVP			= 2;
							projectile.ShootGameObject 	= gameObject;
							trnfProl.rigidbody.AddForce(transform.forward*100f);
						}
					}
					// 아닐 경우는 한번 공격 했음으로 제거..
					else
					{
						// 공격 Effect가 있으면 제거
						if(m_trnfAtkEff != null)
						{
							Destroy(m_trnfAtkEff.gameObject);
						}
						
						// 이동또는 공격 코루틴을 재시작..
						if(!m_bDead)
						{
							StartCoroutine("GoNext");
						}
					}
				}
			}
			break;
		case 2:	// 스킬 Effect
			if(m_bDead || transform.tag != "Monster")
			{
				return;
			}
			
			// 스킬을 사용중 일 때만..
			if(m_heroVO.SelectedSkillIndex > -1)
			{
				// 공격 Effect가 있으면 제거
				if(m_trnfAtkEff != null)
				{
					Destroy(m_trnfAtkEff.gameObject);
				}
				
				if(m_heroVO.SkillEffect != null)
				{
					skl 			= Instantiate(m_heroVO.SkillEffect, 
					                              transform.position, 
					                              transform.rotation) as Transform;
					skl.parent 		= m_trnfChar;
					Destroy(skl.gameObject, 3f);
				}
			}
			break;
		}
	}
	
	// 공격 처리
	public override void AttackHandler()
	{
		if(m_trgtMon != null && m_trgtMon.tag == STR_TARGET)
		{
			// 몬스터 공격
			CGuildBtlPlayer mon 	= m_trgtMon.GetComponent<CGuildBtlPlayer>();
			float fRng 		= m_heroVO.AttackRange;
			if(m_heroVO.AttackRange <= mon.Hero.AttackRange)
			{
				fRng = (mon.Hero.AttackRange + ReviseRange) * 1f/3f;
			}
			else
			{
				fRng = mon.Hero.AttackRange + ReviseRange;
			}
			if(Vector3.Distance(transform.position, m_trgtMon.transform.position) 
				<= (fRng + mon.ReviseRange + 1f))
			{
				m_trgtMon.SendMessage("Damaged", this.gameObject);
			}
			else
			{
				AttackMonster("A", m_trgtMon, m_heroVO.AttackRange);
			}
		}
		else
		{
			m_bAttack = false;
			// 공격 Effect가 있으면 제거
			if(m_trnfAtkEff != null)
			{
				Destroy(m_trnfAtkEff.gameObject);
			}
		}
	}
	
	// 애니메이션 완료 이벤트..
	public override void AnimationEndHandler(string sAni)
	{
		switch(sAni)
		{
		case "dmg":	// Damage
			// 대미지 Animation으로 바꿔치기..
			m_bDamage 						= false;
			m_animator.SetBool("IsDamage", m_bDamage);
			break;
		case "skill":	// Skill
			// 스킬 인덱스를 원복..
			m_heroVO.SelectedSkillIndex 	= -1;
			m_animator.SetInteger("SkillIdx", m_heroVO.SelectedSkillIndex);
			m_bSkill 						= false;
			
			// The skill target is kept for retargeting only if it carries the "Monster" tag;
			// otherwise it is cleared and StopAttack restarts targeting when allowed.
			if(m_trgtSkMon != null && m_trgtSkMon.tag == "Monster")
			{
				StartCoroutine("GoNext");
			}
			else
			{
				m_trgtSkMon 			= null;
				StopAttack();
			}
			break;
		case "dead":	// UI 제거
			m_trnfHpBar.gameObject.SetActive(false);
			break;
		}
	}
	#endregion
}
