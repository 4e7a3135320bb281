/*
 * Drives a computer-controlled opponent in a player-versus-player match. It spawns the hero model,
 * walks a NavMeshAgent toward objects tagged "Player", and sets Animator flags for moving,
 * attacking, skills, damage and death. Damage arrives through Damaged and SkillDamaged, which are
 * invoked by message from the opposing CPVPPlayer, and DamageProcess then updates the HP bars,
 * handles death and reports the result to the stage. The Hero setter runs Init to build the model
 * and HP bar, and StartPlayGame launches the GoNext targeting routine and the PlayAutoSkill
 * casting loop. Update reconciles movement with the current target every frame, and the overridden
 * handlers react to animation events on the model. The flags m_bStop, m_bDead and m_bFinish gate
 * almost all behaviour, and most timed effects run as coroutines started by name so that other
 * methods can stop them by the same name.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;


/// <summary>
/// The hero VO's SelectedSkillIndex is the skill handshake: -1 means no skill is pending,
/// UseAutoSkill sets it, Update turns it into the "SkillIdx" animator parameter, SkillAttackHandler
/// applies the skill, and the "skill" end event resets it to -1. GoNext and StopAttack pick a new
/// normal target only while it is -1.
/// </summary>
public class CPVPEnemy : CCharacter
{
	/// <summary>
	/// Stays true until the first auto-skill pass. That pass casts one randomly chosen skill, and
	/// later passes try the skills in list order. Reset sets it back to true for the next round.
	/// </summary>
	private bool m_bStart = true;	
	/// <summary>
	/// Starts true, so Update holds the agent still and UseActiveItem refuses until StartPlayGame
	/// clears it. Crowd-control skills set it again; it is released when no crowd-control effect
	/// object remains, or by RemoveDebuff.
	/// </summary>
	private bool m_bStop = true;
	
	/// <summary>
	/// Tag of the opposing side. This object tags itself "Monster" in Init and switches to
	/// "Untagged" on death, so opposing searches by tag stop finding it.
	/// </summary>
	private const string STR_TARGET = "Player";
	
	/// <summary>
	/// Found in Start. StartPlayGame, Update and the active-item code look up UI children under it,
	/// so Start must have run before any of them.
	/// </summary>
	private Transform m_trnfRoot = null;
	/// <summary>
	/// On-screen HP bar in the in-game panel, assigned in StartPlayGame. DamageProcess, Reset,
	/// StopAndFinish and the heal skill write it alongside the floating bar, so they depend on
	/// StartPlayGame having run.
	/// </summary>
	private UISlider m_slider = null;
	
	// game object
	private Transform m_trnfOwner = null;
	/// <summary>
	/// Instantiated hero model, a child of this object and rebuilt on every Hero assignment. Its
	/// "pos_top", "pos_middle", "pos_damage", "pos_bullet" and "pos_wing" children anchor effects
	/// and labels.
	/// </summary>
	private Transform m_trnfChar = null;
	private AssetBundle m_bundleEffs = null;
	private AssetBundle m_bundleSnds = null;
	
	// state
	private bool m_bMove = false;
	/// <summary>
	/// These flags mirror the Animator booleans IsMove, IsAttack, IsDead and IsDamage, plus
	/// IsFinish set in Finish. Code changes the field and then pushes it with SetBool.
	/// </summary>
	private bool m_bAttack = false;
	private bool m_bDead = false;
	private bool m_bDamage = false;
	private bool m_bFinish = false;
	
	private CHeroVO m_heroVO = null;
	private Animator m_animator = null;
	private NavMeshAgent m_navMeshAgent = null;
	
	private Transform m_trnfHpBarPrf = null;
	/// <summary>
	/// Floating HP bar, created once in Init and reused across later hero assignments. LateUpdate
	/// keeps it over the character.
	/// </summary>
	private Transform m_trnfHpBar = null;
	
	/// <summary>
	/// Normal-attack target. The Update, AttackHandler and PlaySoundHandler paths treat it as live
	/// only while it is non-null and tagged with STR_TARGET.
	/// </summary>
	public GameObject TargetMonster{
		get{
			return m_trgtMon;
		}set{
			m_trgtMon = value;
		}
	}
	
	private GameObject m_trgtMon = null;
	/// <summary>
	/// Skill target. When set and tagged STR_TARGET, Update gives it priority over m_trgtMon, and
	/// GoNext consumes it before searching for the nearest opponent.
	/// </summary>
	private GameObject m_trgtSkMon = null;
	
	private Vector3 m_v3TargetPoint = new Vector3(0, 0, 0);
	
	/// <summary>
	/// Hashes of the attack and run states. Update compares them with the current state on layer 0
	/// to choose the animation playback speed.
	/// </summary>
	private int m_nAtkState = 0;
	private int m_nMvState = 0;
	/// <summary>
	/// Current attack effect instance. Every path that cancels an attack destroys it, so only the
	/// latest swing's effect survives.
	/// </summary>
	private Transform m_trnfAtkEff = null;
	private Transform m_trnfHealPrf = null;
	private Transform m_trnfDmgPrf = null;
	private Transform m_trnfCrtTxtPrf = null;
	private Transform m_trnfRunEffPrf = null;
	/// <summary>
	/// Dust effect spawned when running starts. LateUpdate moves it with the character's x and z,
	/// and it is destroyed on stopping and on death.
	/// </summary>
	private Transform m_trnfRunEff = null;
	
	private Transform m_trnfTxtPrf = null;
	/// <summary>
	/// At most one floating status text exists at a time, because TextEffect destroys the previous
	/// one before spawning a new one.
	/// </summary>
	private Transform m_trnfTxt = null;
	
	/// <summary>
	/// True once a skill animation has been requested through "SkillIdx". It keeps Update from
	/// triggering the skill again and stops re-pathing toward the normal target while the skill
	/// plays.
	/// </summary>
	private bool m_bSkill = false;
	
	/// <summary>
	/// Shader to restore after a hit flash. It is captured only when the current shader is not
	/// already the flash shader, so a second hit inside the 0.2 s window does not save the flash
	/// shader as the original.
	/// </summary>
	private Shader m_shaderOld = null;
	
	/// <summary>
	/// Debuff durations in seconds, read by the StartDebuff coroutines when they begin waiting.
	/// </summary>
	private int m_nDebufAtkTm = 0;
	private int m_nDebufDefTm = 0;
	private int m_nDebufAtkSpdTm = 0;
	
	private Transform m_trnfDebufAtk = null;
	private Transform m_trnfDebufDef = null;
	private Transform m_trnfDebufAtkSpd = null;
	
	/// <summary>
	/// Status effect instances. A non-null crowd-control instance counts as an active effect in
	/// GetStunCount, and a non-null damage-over-time instance stops SkillDamaged from spawning a
	/// second copy.
	/// </summary>
	private Transform m_trnfPosn = null;
	private Transform m_trnfBld = null;
	private Transform m_trnfFire = null;
	private Transform m_trnfStun = null;
	private Transform m_trnfIce = null;
	private Transform m_trnfPanic = null;
	private Transform m_trnfElcStk = null;
	
	/// <summary>
	/// Remaining half-second ticks and damage per tick for poison, bleed and burn. Each Process
	/// coroutine decrements its count every 0.5 s.
	/// </summary>
	private int m_nPosnCnt = 0;
	private int m_nPosnDmg = 0;
	private int m_nBldCnt = 0;
	private int m_nBldDmg = 0;
	private int m_nFireCnt = 0;
	private int m_nFireDmg = 0;
	/// <summary>
	/// Number of overlapping applications of each crowd-control type. An effect object is removed
	/// only when its counter falls to zero.
	/// </summary>
	private int m_nStunCnt = 0;
	private int m_nIceCnt = 0;
	private int m_nPanicCnt = 0;
	private int m_nEShkCnt = 0;
	
	private bool m_bHalf = false;
	private Transform m_trnfActPrf = null;
	
	// seven skill
	private bool m_bUseSevenSkill = false;
	/// <summary>
	/// Wing effect instances created once in Awake. They are parented to the model's "pos_wing"
	/// while the enchant-seven skill is active and moved back under this object otherwise.
	/// </summary>
	private Transform m_trnfWingEff1 = null;
	private Transform m_trnfWingEff2 = null;
	private Transform m_trnfWingBuffEff = null;
	private Transform m_trnfActEff = null;
	
	/// <summary>
	/// Assigning a hero stops both driving loops before swapping the VO and rebuilding through
	/// Init, so StartPlayGame must be called again to restart them. Init uses the wing instances
	/// made in Awake.
	/// </summary>
	public CHeroVO Hero{
		get {
			return m_heroVO;
		}set {
			StopCoroutine("GoNext");
			StopCoroutine("PlayAutoSkill");
			
			m_heroVO = value;
			m_heroVO.SkillMoveSpeed = 0.3f;
			Init();
		}
	}
	
	/// <summary>
	/// Resets the damage-over-time state, rebuilds the character model, configures the agent and
	/// collider, places this object, and prepares the HP bar.
	/// </summary>
	private void Init()
	{
		m_nPosnCnt = 0;
		m_nPosnDmg = 0;
		m_nBldCnt = 0;
		m_nBldDmg = 0;
		m_nFireCnt = 0;
		m_nFireDmg = 0;
		
		// Opponents, AnimationEffectHandler and AnimationEndHandler check for this tag.
		// DamageProcess clears it on death.
		gameObject.tag = "Monster";
		
		// owning
		m_trnfOwner = GameObject.Find("PVPEnemy").transform;
		
		// wing
		m_trnfWingEff1.gameObject.SetActive(false);
		m_trnfWingEff1.transform.parent = transform;
		m_trnfWingEff2.gameObject.SetActive(false);
		m_trnfWingEff2.transform.parent = transform;
		
		// character
		if(m_trnfChar != null) Destroy(m_trnfChar.gameObject);
		m_trnfChar = Instantiate(m_heroVO.CharacterPrefab, transform.position, transform.rotation) as Transform;
		m_trnfChar.parent = transform;
		m_trnfChar.localEulerAngles = new Vector3(0, 0, 0);
		
		m_trnfChar.gameObject.AddComponent<CAnimationEvent>();
		
		// The owner's rotation is copied here, then overwritten by the local angles set a few
		// lines below.
		transform.rotation = m_trnfOwner.rotation;
		
		m_trnfChar.gameObject.layer = LayerMask.NameToLayer("Summon");
		m_animator = m_trnfChar.GetComponent<Animator>();
		
		m_nAtkState = Animator.StringToHash("Base Layer.Attack01");
		m_nMvState = Animator.StringToHash("Base Layer.Run");
		
		m_navMeshAgent = GetComponent<NavMeshAgent>();
		m_navMeshAgent.radius = 0.5f;
		m_navMeshAgent.speed = m_heroVO.MoveSpeed;
		
		// Stretches the model's box collider to height 3 centred at y 1.5, so it spans 0 to 3 in
		// local units. The prefab must carry a BoxCollider.
		BoxCollider box = m_trnfChar.GetComponent<BoxCollider>();
		box.size = new Vector3(box.size.x, 3, box.size.z);
		box.center = new Vector3(box.center.x, 1.5f, box.center.z);
		
		transform.localPosition = new Vector3(0, 2.8f, 7.254421f);
		transform.localEulerAngles = new Vector3(0, -180, 0);
		
		// hp bar
		if(m_trnfHpBar == null) m_trnfHpBar = Instantiate(	m_trnfHpBarPrf, 
																new Vector3(transform.position.x,
																				m_trnfChar.Find("pos_top").position.y + 0.5f,
																				transform.position.z),
																Quaternion.identity) as Transform;
		
		UISlider slider = m_trnfHpBar.Find("Progress Bar").GetComponent<UISlider>();
		slider.value = m_heroVO.CurrentHealthRatio;
		
		// Alpha and active state are restored because StopAndFinish and death hide the bar.
		slider.alpha = 1;
		m_trnfHpBar.gameObject.SetActive(true);
	}
	
	// =================== Wing =================
	
	public void SetWing()
	{
		// Requires a full buff gauge (at least 1) and a MaxEnchant of 7. The wing effect is chosen
		// by character type "1" or "2" and attached at "pos_wing". The method then applies the
		// VO's seven-skill state, spawns the buff burst, empties the gauge and schedules the
		// revert after 10 s.
		if(m_heroVO.BuffGauge < 1)
			return;
		
		if(m_heroVO.MaxEnchant == 7)
		{
			Transform trnfWing = FindChild(m_trnfChar, "pos_wing");
			Transform trnfEff = null;
			if(m_heroVO.Character.type == "1")
			{
				trnfEff = m_trnfWingEff1;
			}else if(m_heroVO.Character.type == "2")
			{
				trnfEff = m_trnfWingEff2;
			}
			trnfEff.gameObject.SetActive(true);
			trnfEff.position = trnfWing.position;
			trnfEff.rotation = trnfWing.rotation;
			trnfEff.parent = trnfWing;
			
			m_bUseSevenSkill = true;
			m_heroVO.UseSevenSkill();
			Instantiate(m_trnfWingBuffEff, m_trnfChar.position, Quaternion.identity);
			
			m_heroVO.BuffGauge = 0;
			// Started by name so that DamageProcess can cancel it with
			// StopCoroutine("StopSevenSkill") on death.
			StartCoroutine("StopSevenSkill", 10.0f);
		}
	}
	
	/// <summary>
	/// Counts frame time until nTime seconds have passed, then reverts the VO and moves the active
	/// wing effect back under this object, hidden.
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
				trnfWingEff.parent = transform;
		}else if(m_heroVO.Character.type == "2")
		{
			trnfWingEff = m_trnfWingEff2;
			trnfWingEff.gameObject.SetActive(false);
			if(transform != null)
				trnfWingEff.parent = transform;
		}
		m_bUseSevenSkill = false;
	}
	
	/// <summary>
	/// Public flag for the opposing side. Damaged reads the same flag on CPVPPlayer to decide
	/// whether the attacker gains buff gauge.
	/// </summary>
	public bool UseSevenSkill
	{
		get{
			return m_bUseSevenSkill;
		}
	}
	
	// ==========================================
	
	private Transform FindChild(Transform trnfParent, string sName)
	{
		// Checks the parent itself first, then searches its descendants. GetComponentsInChildren
		// without includeInactive skips inactive children. Returns the first name match, or null
		// when there is none.
		if(trnfParent.name == sName) return trnfParent;
		
		Transform[] trnfs = trnfParent.GetComponentsInChildren<Transform>();
    	for(int i = 0; i < trnfs.Length; i++)
		{
			if(trnfs[i].name == sName) return trnfs[i];
		}
		return null;
	}
	
	private void Awake()
	{
		// Loads every shared prefab once from the effects bundle provided by CGameProxy. Init
		// depends on the two wing instances created here.
		m_bundleEffs = CGameProxy.Instance.GetAssetBundle("Effects001.unity3d");
		
		m_trnfHpBarPrf = m_bundleEffs.Load("HpBarRed", typeof(Transform)) as Transform;
		m_trnfCrtTxtPrf = m_bundleEffs.Load("TxtCritical", typeof(Transform)) as Transform;
		m_trnfRunEffPrf = m_bundleEffs.Load("rpmfx_run", typeof(Transform)) as Transform;
		m_trnfTxtPrf = m_bundleEffs.Load("DmgText", typeof(Transform)) as Transform;
		m_trnfHealPrf = m_bundleEffs.Load("DmgHeal", typeof(Transform)) as Transform;
		m_trnfDmgPrf = m_bundleEffs.Load("DmgMonster", typeof(Transform)) as Transform;
		
		m_trnfActPrf = m_bundleEffs.Load("rpmfx_active_cast", typeof(Transform)) as Transform;
		
		// wing
		m_trnfWingEff1 = m_bundleEffs.Load("rpmfx_seven_wing_yellow1", typeof(Transform)) as Transform;
		m_trnfWingEff2 = m_bundleEffs.Load("rpmfx_seven_wing_yellow2", typeof(Transform)) as Transform;
		
		m_trnfWingBuffEff = m_bundleEffs.Load("rpmfx_buff_wing", typeof(Transform)) as Transform;
		
		m_trnfWingEff1 = Instantiate(m_trnfWingEff1, Vector3.zero, Quaternion.identity) as Transform;
		m_trnfWingEff1.gameObject.SetActive(false);
		m_trnfWingEff2 = Instantiate(m_trnfWingEff2, Vector3.zero, Quaternion.identity) as Transform;
		m_trnfWingEff2.gameObject.SetActive(false);
		
		m_bundleSnds = CGameProxy.Instance.GetAssetBundle("Sounds001.unity3d");
	}
	
	private void Start () 
	{
		// Disables this object's AudioSource when the game's sound setting is "N".
		if(CGameProxy.Instance.SOUND == "N"){ audio.enabled = false;}
		m_trnfRoot = GameObject.Find ("UI Root").transform;
	}
	
	/// <summary>
	/// Starts the two loops by name so that the Hero setter, Finish and DamageProcess can stop them
	/// by the same names.
	/// </summary>
	public void StartPlayGame()
	{
		StartCoroutine("GoNext");
		StartCoroutine("PlayAutoSkill");
		
		m_slider = m_trnfRoot.Find("PanelInGame/Progress Bar 2").GetComponent<UISlider>();
		
		// Must be cleared before UseActiveItem, which returns immediately while m_bStop is set.
		m_bStop = false;
		
		UseActiveItem();
	}
	
	/// <summary>
	/// Fixed padding of 2 added to ranges as body size. Distance checks add the opponent's own
	/// ReviseRange as well.
	/// </summary>
	public float ReviseRange{
		get{
			return 2;
		}
	}
	
	public Transform TransformChar{
		get{
			return m_trnfChar;
		}
	}
	
	private void Update()
	{
		// Every frame either halts the agent (dead, finished or stopped) or branches on whether
		// the agent is moving. It then advances skill cooldowns, refreshes the skill buttons,
		// scales animation speed and ticks the active item.
		Vector3 v3Pos = transform.position;
	
		// Nothing runs until a hero has been assigned.
		if(m_heroVO == null) return;
		
		if(m_bDead || m_bFinish || m_bStop)
		{
			m_navMeshAgent.Stop(true);
		}else
		{
			// Overwritten below whenever a target exists; see the range rule at the attack-target
			// branch.
			float fAttRange = m_heroVO.AttackRange;
			// Speeds above 0.1 count as running; slower than that counts as stopped.
			if(m_navMeshAgent.velocity.magnitude > 0.1f) // run
			{
				// On the transition into running, any attack in progress is cancelled and the run
				// effect is spawned, or moved, one unit ahead.
				if(! m_bMove)
				{
					m_bAttack = false;
					if(m_trnfAtkEff != null) Destroy(m_trnfAtkEff.gameObject);
					
					m_bDamage = false;
					m_bMove = true;
					
					if(m_trnfRunEff == null)
					{
						m_trnfRunEff = Instantiate(m_trnfRunEffPrf, v3Pos + transform.forward, Quaternion.identity) as Transform;
					}else
					{
						m_trnfRunEff.position = v3Pos + transform.forward;
					}
				}
				m_bMove = true;
				
				if(m_trgtSkMon != null && m_trgtSkMon.tag == STR_TARGET)
				{
					if(m_heroVO.SelectedSkillIndex > -1)
					{
						CPVPPlayer mon = m_trgtSkMon.GetComponent<CPVPPlayer>();
						// Keeps chasing while the skill target is beyond SkillRange plus its
						// ReviseRange. The stopping distance is set to that same sum.
						if(Vector3.Distance(m_trgtSkMon.transform.position, v3Pos) > m_heroVO.SkillRange + mon.ReviseRange)
						{
							m_navMeshAgent.SetDestination(m_trgtSkMon.transform.position);
							m_navMeshAgent.stoppingDistance = m_heroVO.SkillRange + mon.ReviseRange;
							
							m_bAttack = false;
							if(m_trnfAtkEff != null) Destroy(m_trnfAtkEff.gameObject);
							m_animator.SetBool("IsAttack", m_bAttack);
						}else
						{
							m_navMeshAgent.Stop(true);
						}
					}
				}else if(m_trgtMon != null && m_trgtMon.tag == STR_TARGET)
				{
					CPVPPlayer mon = m_trgtMon.GetComponent<CPVPPlayer>();
					
					// Preferred attack distance depends only on the opponent. If our range is not
					// longer, the distance is a third of (their range + 2): with their range at 7,
					// (7+2)/3 = 3. Otherwise it is their range + 2: ours 10 and theirs 4 gives 6.
					// Their ReviseRange is then added.
					if(m_heroVO.AttackRange <= mon.Hero.AttackRange)
					{
						fAttRange = (mon.Hero.AttackRange + ReviseRange) / 3 * 1;
					}else
					{
						fAttRange = mon.Hero.AttackRange + ReviseRange;
					}
					
					if(Vector3.Distance(m_trgtMon.transform.position, v3Pos) > fAttRange + mon.ReviseRange)
					{
						// While a skill animation is pending the agent is held instead of
						// re-pathing, but the attack is still cancelled.
						if(! m_bSkill)
						{
							m_navMeshAgent.SetDestination(m_trgtMon.transform.position);
							m_navMeshAgent.stoppingDistance = fAttRange + mon.ReviseRange;
						}else
						{
							m_navMeshAgent.Stop(true);
						}
						
						m_bAttack = false;
						if(m_trnfAtkEff != null) Destroy(m_trnfAtkEff.gameObject);
						m_animator.SetBool("IsAttack", m_bAttack);
					}else
					{
						m_navMeshAgent.Stop(true);
					}
				}
				
				m_bDamage = false;
				m_animator.SetBool("IsMove", m_bMove);
				m_animator.SetBool("IsDamage", m_bDamage);
			}else // stop
			{
				// Stopping removes the run effect created when running started.
				if(m_bMove && m_trnfRunEff != null)
					Destroy(m_trnfRunEff.gameObject);
				
				if(m_trgtSkMon != null && m_trgtSkMon.tag == STR_TARGET)
				{
					if(m_heroVO.SelectedSkillIndex > -1)
					{
						CPVPPlayer mon = m_trgtSkMon.GetComponent<CPVPPlayer>();
						// The extra 1.0 of slack over the chase threshold lets an agent that halts
						// slightly short of its stopping distance still count as in range.
						if(Vector3.Distance(m_trgtSkMon.transform.position, v3Pos) <= m_heroVO.SkillRange + mon.ReviseRange + 1.0f)
						{
							if(m_heroVO.SelectedSkillIndex > -1)
							{
								transform.LookAt(m_trgtSkMon.transform.position);
								
								m_animator.SetInteger("SkillIdx", m_heroVO.SelectedSkillIndex);
								
								m_bSkill = true;
								
							}
							m_navMeshAgent.Stop(true);
						}
					}else
					{
						m_trgtMon = m_trgtSkMon;
						m_trgtSkMon = null;
						
						m_bSkill = false;
					}
				}else if(m_trgtMon != null && m_trgtMon.tag == STR_TARGET)
				{
					CPVPPlayer mon = m_trgtMon.GetComponent<CPVPPlayer>();
					if(m_heroVO.AttackRange <= mon.Hero.AttackRange)
					{
						fAttRange = (mon.Hero.AttackRange + ReviseRange) / 3 * 1;
					}else
					{
						fAttRange = mon.Hero.AttackRange + ReviseRange;
					}
					
					if(Vector3.Distance(m_trgtMon.transform.position, v3Pos) <= fAttRange + mon.ReviseRange + 1.0f)
					{
						// The first in-range frame faces the target and raises IsAttack. Later
						// frames only keep the agent halted while the attack animation loops.
						if(! m_bAttack)
						{
							transform.LookAt(m_trgtMon.transform.position);
							
							m_bMove = false;
							m_bAttack = true;
							
							m_animator.SetBool("IsAttack", m_bAttack);
							m_animator.SetBool("IsMove", m_bMove);
						}
						m_navMeshAgent.Stop(true);
					}else
					{
						m_bAttack = false;
						if(m_trnfAtkEff != null) Destroy(m_trnfAtkEff.gameObject);
						m_animator.SetBool("IsAttack", m_bAttack);
						m_navMeshAgent.SetDestination(m_trgtMon.transform.position);
						m_navMeshAgent.stoppingDistance = fAttRange + mon.ReviseRange;
					}
				}else if(m_heroVO.SelectedSkillIndex > -1)
				{
					if(! m_bSkill)
					{
						// skill animation
						m_bMove = false;
						m_animator.SetBool("IsMove", m_bMove);
						m_animator.SetInteger("SkillIdx", m_heroVO.SelectedSkillIndex);
						
						m_bSkill = true;
						
						m_navMeshAgent.Stop(true);
					}
				}else
				{
					// Idle with no target. Only the frame that ends a run starts GoNext, because
					// m_bMove is cleared right after, so the search is not repeated every frame.
					if(m_trgtMon == null || m_trgtMon.tag != STR_TARGET)
					{
						m_bAttack = false;
						if(m_trnfAtkEff != null) Destroy(m_trnfAtkEff.gameObject);
						m_animator.SetBool("IsAttack", m_bAttack);
					}
					
					if(m_bMove)
					{
						StartCoroutine("GoNext");
					}
					
					m_bMove = false;
					m_animator.SetBool("IsMove", m_bMove);
				}
			}
		}
		
		// Cooldowns advance even while halted. Each button receives the remaining fraction: with a
		// 10 s cooldown and 4 s elapsed, 1 - 4/10 = 0.6. A finished cooldown sends 0.
		m_heroVO.AddSkillCoolTime(Time.deltaTime);
		
		CPVPUIController sc = m_trnfRoot.GetComponent<CPVPUIController>();
		for(int i = 0; i < m_heroVO.SkillList.Count; i++)
		{
			if(m_heroVO.GetSkillCoolTimeByIndex(i) >= m_heroVO.GetSkillCoolDownTimeByIndex(i))
			{
				sc.SetPlayerSkillState(i, 0, false);
			}else
			{
				sc.SetPlayerSkillState(i, 1 - m_heroVO.GetSkillCoolTimeByIndex(i) / m_heroVO.GetSkillCoolDownTimeByIndex(i), false);
			}
		}
		
		// Attack animation plays at 1 + TotalBuffAttackSpeed (0.2 gives 1.2x). The run state also
		// refreshes the agent's speed from MoveSpeed. Every other state plays at normal speed.
		AnimatorStateInfo stateInfo = m_animator.GetCurrentAnimatorStateInfo(0);
		if(stateInfo.nameHash == m_nAtkState)
		{
			m_animator.speed = 1 + m_heroVO.TotalBuffAttackSpeed;
		}else if(stateInfo.nameHash == m_nMvState)
		{
			m_navMeshAgent.speed = m_heroVO.MoveSpeed;
			m_animator.speed = 1 + m_heroVO.TotalBuffMoveSpeed;
		}else
		{
			m_animator.speed = 1;
		}
		
		CheckActiveItem();
	}
	
	public void LateUpdate()
	{
		// Runs after movement so the floating bar, run effect and status text follow this frame's
		// x and z. The bar and text face yaw 0 while "Main Camera" is enabled and yaw -90
		// otherwise.
		Vector3 v3pos = transform.position;
		if(m_trnfHpBar != null)
		{
			m_trnfHpBar.transform.position = new Vector3(v3pos.x, m_trnfHpBar.position.y, v3pos.z);
			if(GameObject.Find("Main Camera").GetComponent<Camera>().enabled)
			{
				m_trnfHpBar.transform.localEulerAngles = new Vector3(0, 0, 0);
			}else
			{
				m_trnfHpBar.transform.localEulerAngles = new Vector3(0, -90, 0);
			}
		}
		
		if(m_trnfRunEff != null)
		{
			m_trnfRunEff.transform.position = new Vector3(v3pos.x, m_trnfRunEff.position.y, v3pos.z);
		}
		
		if(m_trnfTxt != null)
		{
			// The status text tracks 1 unit above the model's "pos_top".
			m_trnfTxt.position = new Vector3(v3pos.x, m_trnfChar.Find("pos_top").position.y + 1.0f, v3pos.z);
			
			if(GameObject.Find("Main Camera").GetComponent<Camera>().enabled)
			{
				m_trnfTxt.transform.localEulerAngles = new Vector3(0, 0, 0);
			}else
			{
				m_trnfTxt.transform.localEulerAngles = new Vector3(0, -90, 0);
			}
		}
	}
	
	private void AttackMonster(string sTyp, GameObject gmObj, float fRng)
	{
		// "A" sets the normal target, and any other type sets the skill target.
		if(sTyp == "A")
			TargetMonster = gmObj;
		else
			m_trgtSkMon = gmObj;
		
		CPVPPlayer mon = gmObj.GetComponent<CPVPPlayer>();
		
		// In range (fRng plus the target's ReviseRange), the agent halts and faces the target;
		// Update raises the attack or skill flags. Out of range, it paths with a stopping distance
		// of fRng alone.
		if(Vector3.Distance(gmObj.transform.position, transform.position) <= fRng + mon.ReviseRange)
		{
			m_navMeshAgent.Stop(true);
			
			transform.LookAt(gmObj.transform.position);
			
			m_bMove = false;
			m_animator.SetBool("IsMove", m_bMove);
		}else
		{
			m_navMeshAgent.SetDestination(gmObj.transform.position);
			m_navMeshAgent.stoppingDistance = fRng;
		}
	}
	
	// ************ auto skill ************ 
	private IEnumerator PlayAutoSkill()
	{
		// Every 0.5 to 1.5 s (random), unless the opponent is dead, finished or stopped, tries to
		// select a skill. UseAutoSkill returns early once a skill is selected, so in the
		// list-order pass the first usable skill wins. Random.Range with integers excludes the
		// upper bound, so the first pass picks an index from 0 to Count-1.
		while(true)
		{
			float fRnd = Random.Range(0.5f, 1.5f);
			yield return new WaitForSeconds(fRnd);
			
			if(m_bDead || m_bFinish || m_bStop)
			{
			}else
			{
				if(m_bStart)
				{
					int nRnd = Random.Range(0, m_heroVO.SkillList.Count);
					m_bStart = false;
					UseAutoSkill(nRnd);
				}else
				{
					for(int i = 0; i < m_heroVO.SkillList.Count; i++)
					{
						UseAutoSkill(i);
					}
				}
			}
		}
	}
	
	private void UseAutoSkill(int nIdx)
	{
		// Does nothing while another skill is still pending.
		if(m_heroVO.SelectedSkillIndex != -1) return;
		
		// Clears any stale skill animation request before deciding again.
		m_animator.SetInteger("SkillIdx", -1);
		m_bSkill = false;
		
		// A heal skill is skipped if it would overflow maximum HP. For example, max 1000 with
		// skillAttackPoint 0.3 gives 300; at a current 800, 800 + 300 = 1100 > 1000, so nothing is
		// selected.
		if(m_heroVO.SkillList[nIdx].skillType == "H")
		{
			float fPnt = m_heroVO.HealthPoint * m_heroVO.SkillList[nIdx].skillAttackPoint;
			if(m_heroVO.CurrentHealthPoint + fPnt > m_heroVO.HealthPoint)
			{
				return;
			}
		}
		
		// The index is set before the checks below, which read the VO's cooldown, type and stat;
		// every rejected path resets it to -1.
		m_heroVO.SelectedSkillIndex = nIdx;
		
		if(m_heroVO.SkillCoolTime >= m_heroVO.SkillCoolDownTime)
		{
			// Buff skills are accepted only for stats D, A, S and C. Accepting clears both targets
			// and halts, so Update's no-target branch plays the skill in place.
			if(m_heroVO.SkillType == "B")
			{
				bool bUse = false;
				switch(m_heroVO.Stat)
				{
				case "D":
				case "A":
				case "S":
				case "C":
					bUse = true;
					break;
				}
				
				if(bUse)
				{
					m_trgtMon = null;
					m_trgtSkMon = null;
					m_navMeshAgent.Stop(true);
				}else
				{
					m_heroVO.SelectedSkillIndex = -1;
				} 
			}else if(m_heroVO.SkillType == "H")
			{
				m_trgtMon = null;
				m_trgtSkMon = null;
				m_navMeshAgent.Stop(true);
			}else if(m_heroVO.SkillType == "A" || m_heroVO.SkillType == "T" || 
					m_heroVO.SkillType == "S" || m_heroVO.SkillType == "D")
			{
				GameObject gmObj = null;
				// Attack-type skills reuse m_trgtMon only when it is tagged "Monster"; otherwise
				// they take the nearest object tagged STR_TARGET.
				if(m_trgtMon == null || m_trgtMon.tag != "Monster")
				{
					gmObj = GetMinDistMonster();
				}else
				{
					gmObj = m_trgtMon;
				}
				
				if(gmObj != null)
				{
					m_bAttack = false;
					if(m_trnfAtkEff != null) Destroy(m_trnfAtkEff.gameObject);
					AttackMonster("S", gmObj, m_heroVO.SkillRange);
				}else
				{
					// No opponent was found: the skill is dropped and GoNext runs, which calls
					// Finish if there is still nobody.
					m_heroVO.SelectedSkillIndex = -1;
					
					StartCoroutine("GoNext");
				}
			}
		}else
		{
			m_heroVO.SelectedSkillIndex = -1;
		}
	}
	
	private GameObject GetMinDistMonster()
	{
		// Linear scan from a large sentinel distance. Because of the <= comparison, a tie goes to
		// the later object. Returns null when no object carries the tag.
		GameObject[] gmObjs = GameObject.FindGameObjectsWithTag(STR_TARGET);
		GameObject gmObj = null;
		float fDist = 10000000f;
		
		foreach(GameObject mon in gmObjs)
		{
			if(mon.tag == STR_TARGET)
			{
				float fCalcDist = Vector3.Distance(transform.position, mon.transform.position);
				if(fCalcDist <= fDist)
				{
					gmObj = mon;
					fDist = fCalcDist;
				}
			}	
		}
		return gmObj;
	}
	
	// ========================= text effect =======================
	
	private void TextEffect(string sTxt)
	{
		// The label text and outline are written into the shared prefab before instantiating, so
		// the clone carries them. The clone is destroyed after 3 s.
		if(m_trnfTxt != null) Destroy(m_trnfTxt.gameObject);
		UILabel lbl = m_trnfTxtPrf.Find("Label").GetComponent<UILabel>();
		lbl.text = sTxt;
		lbl.effectStyle = UILabel.Effect.Outline;
		lbl.effectColor = new Color(255f, 255f, 255f);
		lbl.effectDistance = new Vector2(2f, 2f);
		
		m_trnfTxt = Instantiate(m_trnfTxtPrf, m_trnfChar.Find("pos_top").position, Quaternion.identity) as Transform;
		m_trnfTxt.position = new Vector3(m_trnfChar.position.x, m_trnfChar.Find("pos_top").position.y + 1.0f, m_trnfChar.position.z);
		
		Destroy(m_trnfTxt.gameObject, 3.0f);
	}
	
	private void HealEffect(float fHeal)
	{
		// Writes the amount into the shared prefab, then spawns a copy that rises from 0.5 to 4.5
		// units above "pos_top" and is removed after 1.6 s. Its facing follows the same camera
		// rule as LateUpdate.
		m_trnfHealPrf.Find("Label").GetComponent<UILabel>().text = fHeal.ToString();
		Transform trnfDmg = Instantiate(m_trnfHealPrf, m_trnfChar.Find("pos_top").position, Quaternion.identity) as Transform;
		
		if(GameObject.Find("Main Camera").GetComponent<Camera>().enabled)
		{
			trnfDmg.localEulerAngles = new Vector3(0, 0, 0);
		}else
		{
			trnfDmg.localEulerAngles = new Vector3(0, -90, 0);
		}
		
		trnfDmg.position = new Vector3(m_trnfChar.position.x, m_trnfChar.Find("pos_top").position.y + 0.5f, m_trnfChar.position.z);
		TweenPosition tp = trnfDmg.GetComponent<TweenPosition>();
		tp.from = m_trnfChar.Find("pos_top").position + Vector3.up * 0.5f;
		tp.to = m_trnfChar.Find("pos_top").position + Vector3.up * 4.5f;
		
		Destroy(trnfDmg.gameObject, 1.6f);
	}
	
	private void DamageEffect(float fDmg)
	{
		// Scale is reset on the shared prefab on every call because DamageCriticalEffect enlarges
		// it to 0.05. The number rises from 1 to 4 units above "pos_top" and disappears after 0.8
		// s.
		m_trnfDmgPrf.localScale = new Vector3(0.02f, 0.02f, 1);
		UILabel lbl = m_trnfDmgPrf.Find("Label").GetComponent<UILabel>();
		lbl.text = fDmg.ToString();
		lbl.color = Color.yellow;
		lbl.effectColor = Color.black;
		lbl.effectDistance = new Vector2(1.0f, 1.0f);
		
		Transform trnfDmg = Instantiate(m_trnfDmgPrf, m_trnfChar.Find("pos_top").position + Vector3.up, Quaternion.identity) as Transform;
		
		trnfDmg.position = new Vector3(m_trnfChar.position.x, m_trnfChar.Find("pos_top").position.y + 1.0f, m_trnfChar.position.z);
		TweenPosition tp = trnfDmg.GetComponent<TweenPosition>();
		tp.from = m_trnfChar.Find("pos_top").position + Vector3.up * 1.0f;
		tp.to = m_trnfChar.Find("pos_top").position + Vector3.up * 4.0f;
		
		TweenAlpha ta = m_trnfDmgPrf.Find("Label").transform.GetComponent<TweenAlpha>();
		ta.duration = 1.0f;
		
		Destroy(trnfDmg.gameObject, 0.8f);
	}
	
	private void DamageCriticalEffect(float fDmg)
	{
		// Critical numbers start larger and gold and shrink from 0.05 to 0.015. Their position
		// tween is disabled so they stay in place, and they are removed after 1.0 s.
		m_trnfDmgPrf.localScale = new Vector3(0.05f, 0.05f, 1);
		UILabel lbl = m_trnfDmgPrf.Find("Label").GetComponent<UILabel>();
		lbl.text = fDmg.ToString();
		lbl.color = new Color(1f, 0.8156863f, 0f);
		lbl.effectColor = Color.black;
		lbl.effectDistance = new Vector2(1.0f, 1.0f);
		
		Transform trnfDmg = Instantiate(m_trnfDmgPrf, m_trnfChar.Find("pos_top").position + Vector3.up, Quaternion.identity) as Transform;
		
		trnfDmg.position = new Vector3(m_trnfChar.position.x, m_trnfChar.Find("pos_top").position.y + 1.0f, m_trnfChar.position.z);
		
		TweenAlpha ta = m_trnfDmgPrf.Find("Label").transform.GetComponent<TweenAlpha>();
		ta.duration = 1.2f;
		
		TweenScale ts = trnfDmg.GetComponent<TweenScale>();
		ts.from = new Vector3(0.05f, 0.05f, 1);
		ts.to = new Vector3(0.015f, 0.015f, 1);
		
		TweenPosition tp = trnfDmg.GetComponent<TweenPosition>();
		tp.enabled = false;
		
		Destroy(trnfDmg.gameObject, 1.0f);
	}
	
	///////////////
	
	public void StopAttack()
	{
		// Drops both targets and cancels the attack. It re-targets through GoNext only if not
		// finished, not dead and no skill is pending.
		m_trgtMon = null;
		m_trgtSkMon = null;
		
		m_bAttack = false;
		m_animator.SetBool("IsAttack", m_bAttack);
		
		if(m_trnfAtkEff != null) Destroy(m_trnfAtkEff.gameObject);
		
		if(! m_bFinish && ! m_bDead && m_heroVO.SelectedSkillIndex == -1)
			StartCoroutine("GoNext");
	}
	
	/// <summary>
	/// Normal hit from an opponent object, ignored unless it is tagged STR_TARGET. A roll of
	/// Random.Range(1, 100) at or below CriticalRatio*100 is critical and doubles the attack point.
	/// With a ratio of 0.25, rolls up to 25 qualify, about 24% of the range.
	/// </summary>
	public void Damaged(GameObject gmObjMon)
	{
		if(gmObjMon.tag == STR_TARGET)
		{
			CPVPPlayer mon = gmObjMon.GetComponent<CPVPPlayer>();
			
			float fPnt = mon.Hero.AttackPoint;
			
			bool bCritical = false;
			if(Random.Range(1.0f, 100.0f) <= mon.Hero.CriticalRatio * 100)
			{
				fPnt *= 2;
				
				bCritical = true;
				
				// critical effect
				Transform trnfCriEff = Instantiate(m_heroVO.CriticalEffect, transform.position, transform.rotation) as Transform;
				Destroy(trnfCriEff.gameObject, 1.0f);
				
				PlaySoundHandler(60);
				
				Camera.main.SendMessage("OnShakeCamera");
				
				// Critical knockback: the path 2 units behind is checked on the NavMesh, and the
				// root is tweened there over 0.3 s. If that path is incomplete, 1 unit is tried
				// instead. The root must carry a TweenPosition.
				NavMeshPath path = new NavMeshPath();
				Vector3 vMoveBck = transform.TransformPoint(- Vector3.forward * 2);
				m_navMeshAgent.CalculatePath(vMoveBck, path);

				TweenPosition oL = transform.GetComponent<TweenPosition>();
				oL.from = transform.position;
				if(path.status == NavMeshPathStatus.PathComplete)
				{
					oL.to = vMoveBck;
					oL.duration = 0.3f;
					
					oL.ResetToBeginning();
					oL.enabled = true;
				}else
				{
					path = new NavMeshPath();
					vMoveBck = transform.TransformPoint(- Vector3.forward * 1);
					
					m_navMeshAgent.CalculatePath(vMoveBck, path);
					if(path.status == NavMeshPathStatus.PathComplete)
					{
						oL.to = vMoveBck;
						oL.duration = 0.3f;
						
						oL.ResetToBeginning();
						oL.enabled = true;
					}
				}
			}else
			{
				// attacked effect
				if(mon.Hero.AttackedEffect != null)
				{
					Transform trnfDmgPos = m_trnfChar.Find("pos_damage");
					Transform trnfEff = Instantiate(mon.Hero.AttackedEffect, trnfDmgPos.position, trnfDmgPos.rotation) as Transform;
					Destroy(trnfEff.gameObject, 1.0f);
				}
				
				// Integer Random.Range(0, 10) < 1 gives a 1-in-10 knockback of 2 units on normal
				// hits, without the 1-unit fallback.
				if(Random.Range(0, 10) < 1)
				{
					NavMeshPath path = new NavMeshPath();
					Vector3 vMoveBck = transform.TransformPoint(- Vector3.forward * 2);
					m_navMeshAgent.CalculatePath(vMoveBck, path);

					TweenPosition oL = transform.GetComponent<TweenPosition>();
					oL.from = transform.position;
					if(path.status == NavMeshPathStatus.PathComplete)
					{
						oL.to = vMoveBck;
						oL.duration = 0.3f;
						
						oL.ResetToBeginning();
						oL.enabled = true;
					}
				}
			}
			
			// Defence reduction is ceil(P × (1000+20E)/(1000+20E+Def)). With P 200, enchant E 5
			// and Def 100: 200 × 1100/1200 = 183.3, which rounds up to 184.
			int nDmg = (int)Mathf.Ceil(fPnt * ((1000f + 20f * m_heroVO.EnchantLevel) / (1000f + 20f * m_heroVO.EnchantLevel + m_heroVO.DefencePoint)));
			
			// Attribute advantage applies when (attacker attribute + 2) mod 5 equals ours:
			// attacker 4 gives 6 mod 5 = 1. It adds 10%, truncated, so 184 becomes 202.
			if((mon.Hero.AttributeType + 2) % 5 == m_heroVO.AttributeType)
			{
				nDmg = (int)(nDmg * 1.1f);
			}
			
			if(mon.Hero.AttackedSoundEffect != null)
			{
				audio.PlayOneShot(mon.Hero.AttackedSoundEffect);
			}
			
			m_heroVO.AddHealthPoint(-nDmg);
			// The attacker gains buff gauge unless its seven skill is active: 24/attackCount/25 on
			// a critical, 12/attackCount/25 otherwise. With attackCount 4 that is 0.24 or 0.12.
			// Reaching 1 triggers the attacker's SetWing.
			if(bCritical)
			{
				DamageCriticalEffect(nDmg);
				
				if(! mon.UseSevenSkill)
				{
					mon.Hero.BuffGauge += 24f / mon.Hero.Character.attackCount * 1 / 25f;
				}
			}else
			{
				DamageEffect(nDmg);
				
				if(! mon.UseSevenSkill)
				{
					mon.Hero.BuffGauge += 12f / mon.Hero.Character.attackCount * 1 / 25f;
				}
			}
			
			if(mon.Hero.BuffGauge >= 1.0f)
			{
				mon.SetWing();
			}
			
			// Hit flash: the model switches to a self-illuminated red shader, and RestoreShader
			// reverts it after 0.2 s.
			string sName = "Self-Illumin/Diffuse";
		    SkinnedMeshRenderer renderer = m_trnfChar.GetComponentInChildren<SkinnedMeshRenderer>();
		    if (renderer.material.shader.name !=  sName)
		    {
		        m_shaderOld = renderer.material.shader;
		    }
		    renderer.material.shader = Shader.Find( sName );
		    if (renderer.material.HasProperty("_Color"))
			{
		        renderer.material.SetColor("_Color", new Color(1, 0, 0, 1));
			}
		    StartCoroutine("RestoreShader");
			
			// Runs after HP is reduced so that death and bar updates see the new value.
			DamageProcess();
		}
	}
	
	private IEnumerator RestoreShader()
	{
		// Puts back the shader saved at the hit and resets the tint to white.
		yield return new WaitForSeconds(0.2f);
		SkinnedMeshRenderer renderer = m_trnfChar.GetComponentInChildren<SkinnedMeshRenderer>();
    	renderer.material.shader = m_shaderOld;
		
		if (renderer.material.HasProperty("_Color"))
		{
	        renderer.material.SetColor("_Color", new Color(1, 1, 1, 1));
		}
	}
	
	private void Damaged2(CPVPPlayer mon)
	{
			// Reduced hit path with the same defence formula, but no critical, attribute bonus or
			// knockback.
			int nDmg = (int)Mathf.Ceil(mon.Hero.AttackPoint * ((1000f + 20f * m_heroVO.EnchantLevel) / (1000f + 20f * m_heroVO.EnchantLevel + m_heroVO.DefencePoint)));
			
			m_heroVO.AddHealthPoint(-nDmg);
			
			DamageEffect(nDmg);
			
			audio.PlayOneShot(mon.Hero.AttackedSoundEffect);
			
			DamageProcess();
	}
	
	//--------------------------------- Game process
	
	public void StopAndFinish()
	{
		// Forces the death presentation: both bars are emptied and the floating one faded, the
		// death voice plays, IsDead is raised and the agent halts. Unlike the death branch of
		// DamageProcess, it does not untag this object or report a result.
		UISlider slider = null;
		if(m_trnfHpBar != null)
		{
			slider = m_trnfHpBar.Find("Progress Bar").GetComponent<UISlider>();
		}
		
		if(m_trnfHpBar != null)
		{
			m_slider.value = slider.value = 0;
			
			slider.alpha = 0;
		}
		
		PlaySoundHandler(4);
		
		m_bDead = true;

		m_animator.SetBool("IsDead", m_bDead);
			
		m_navMeshAgent.Stop(true);
	}
	
	public void Reset()
	{
		// Prepares a new round. m_bStop stays true, so the character idles until StartPlayGame,
		// and both bars are refilled from the current health ratio.
		m_trgtMon = null;
		m_trgtSkMon = null;
		m_bDead = false;
		m_bMove = false;
		m_bAttack = false;
		m_bDamage = false;
		m_bFinish = false;
		m_bStop = true;
		
		m_bStart = true;
		m_bSkill = false;
		
		if(m_trnfHpBar != null)
		{
			UISlider slider = m_trnfHpBar.Find("Progress Bar").GetComponent<UISlider>();
			m_slider.value = slider.value = m_heroVO.CurrentHealthRatio;
			
			slider.alpha = 1;
		}
	}
	
	public void Finish()
	{
		// Ends play for this character: plays the finish animation, turns toward the camera,
		// clears every debuff and stops the auto-skill loop. Because RemoveDebuff clears m_bStop,
		// m_bFinish is the flag that keeps Update holding the agent.
		m_bFinish = true;
		
		m_animator.SetBool("IsFinish", m_bFinish);
		StartCoroutine("SummonCeremony");
		
		RemoveDebuff();
		
		m_navMeshAgent.Stop(true);
		
		StopCoroutine("PlayAutoSkill");
	}
	
	private IEnumerator SummonCeremony()
	{
		// After a 0.2 s delay, faces the main camera horizontally, keeping this object's height.
		yield return new WaitForSeconds(0.2f);
		transform.LookAt(new Vector3(Camera.main.transform.position.x,
											transform.position.y,
											Camera.main.transform.position.z));
	}
	
	private void RemoveDebuff()
	{
		// Clears every status and debuff: zeroes the counters, stops the status and debuff
		// coroutines by their names, destroys the effect objects and zeroes the VO debuffs. It
		// also releases m_bStop.
		m_nPosnCnt = 0;
		m_nPosnDmg = 0;
		m_nBldCnt = 0;
		m_nBldDmg = 0;
		m_nFireCnt = 0;
		m_nFireDmg = 0;
		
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
		
		m_nStunCnt = 0;
		m_nIceCnt = 0;
		m_nPanicCnt = 0;
		m_nEShkCnt = 0;
		
		m_nDebufAtkTm = 0;
		m_nDebufDefTm = 0;
		m_nDebufAtkSpdTm = 0;
		
		m_bStop = false;
		
		if(m_trnfPosn != null)
			Destroy(m_trnfPosn.gameObject);
		if(m_trnfBld != null)
			Destroy(m_trnfBld.gameObject);
		if(m_trnfFire != null)
			Destroy(m_trnfFire.gameObject);
		if(m_trnfStun != null)
			Destroy(m_trnfStun.gameObject);
		if(m_trnfIce != null)
			Destroy(m_trnfIce.gameObject);
		if(m_trnfPanic != null)
			Destroy(m_trnfPanic.gameObject);
		if(m_trnfElcStk != null)
			Destroy(m_trnfElcStk.gameObject);
		
		if(m_trnfDebufAtk != null)
			Destroy(m_trnfDebufAtk.gameObject);
		if(m_trnfDebufDef != null)
			Destroy(m_trnfDebufDef.gameObject);
		if(m_trnfDebufAtkSpd != null)
			Destroy(m_trnfDebufAtkSpd.gameObject);
		
		m_heroVO.DebuffAttack = 0;
		m_heroVO.DebuffDefense = 0;
		m_heroVO.DebuffAttackSpeed = 0;
	}
	
	private void DamageProcess()
	{
		// Runs after every HP change. The m_bDead guard makes the death branch run only once, even
		// when damage-over-time ticks keep arriving.
		UISlider slider = null;
		if(m_trnfHpBar != null)
		{
			slider = m_trnfHpBar.Find("Progress Bar").GetComponent<UISlider>();
		}
		
		// hp process
		if(! m_bDead)
		{
			if(m_heroVO.CurrentHealthPoint <= 0)
			{
				// Untagging first removes this object from opposing searches by tag. The branch
				// then cancels statuses, the seven skill, pending skill waves and the auto-skill
				// loop.
				gameObject.tag = "Untagged";
				
				RemoveDebuff();
				StopCoroutine("StopSevenSkill");
				if(m_bUseSevenSkill)
				{
					m_heroVO.RemoveSevenSkill();
					m_bUseSevenSkill = false;
				}
				StopCoroutine("StartSkillAttack");
				
				if(m_trnfHpBar != null)
				{
					slider.value = m_slider.value = 0;
					slider.alpha = 0;
				}
				m_trnfHpBar.gameObject.SetActive(false);
				
				PlaySoundHandler(4);
				
				m_bDead = true;
				
				m_animator.SetBool("IsDead", m_bDead);
				
				// Notifies the first object tagged STR_TARGET through StopAttack, then reports the
				// result to the "Stage" object with AddGameResult(true).
				GameObject.FindWithTag(STR_TARGET).SendMessage("StopAttack");
				
				m_navMeshAgent.Stop(true);
				
				if(m_trnfRunEff != null)
					Destroy(m_trnfRunEff.gameObject);
				
				StopCoroutine("PlayAutoSkill");
				
				CPVPStage stg = GameObject.Find("Stage").GetComponent<CPVPStage>();
				stg.AddGameResult(true);
			}else
			{
				if(m_trnfHpBar != null)
				{
					m_slider.value = slider.value = m_heroVO.CurrentHealthRatio;
				}
				
				GameObject gmObj = GameObject.FindWithTag(STR_TARGET);
				
				if(gmObj != null)
				{
					Transform trnfTarget = gmObj.transform;
					
					CPVPPlayer mon = trnfTarget.GetComponent<CPVPPlayer>();
					float fAttackRange = m_heroVO.AttackRange;
					// Same preferred-range rule as Update. If the opponent is more than 0.4 inside
					// that range, this object steps back by the gap over 0.2 s. For example,
					// opponent range 7 and ours 5 give 3; at a distance of 1.5 the gap is 1.5, so
					// it steps back 1.5 units.
					if(m_heroVO.AttackRange <= mon.Hero.AttackRange)
					{
						fAttackRange = (mon.Hero.AttackRange + ReviseRange) / 3 * 1;
					}else
					{
						fAttackRange = mon.Hero.AttackRange + ReviseRange;
					}
					
					float fDist = Vector3.Distance(trnfTarget.position, transform.position);
					float fWtgDist = fAttackRange - fDist;
					if(fWtgDist > 0.4f)
					{
						if(! m_bStop)
						{
							transform.LookAt(trnfTarget);
							
			TweenPosition tp = transform.GetComponent<TweenPosition>();
			tp.from = transform.position;
			tp.to = transform.TransformPoint( - Vector3.forward * fWtgDist / 1);
			tp.duration = 0.2f;
			
			tp.ResetToBeginning();
	        tp.enabled = true;
						}
					}
				}
			}
		}
	}
	
	public void SkillDamaged(SkillAttackObject sklAtkObj)
	{
		// Skill hit carrying the caster object and the skill VO, ignored unless the caster is
		// tagged STR_TARGET. Damage is ceil(AttackTotalPoint × skillAttackPoint × defence factor),
		// at least 1, then the attribute bonus. For example, 300 × 1.5 × 1100/1200 = 412.5, which
		// becomes 413.
		if(sklAtkObj.gmObject.tag == STR_TARGET)
		{
			CPVPPlayer mon = sklAtkObj.gmObject.GetComponent<CPVPPlayer>();
			
			Transform trnfDmgPos = m_trnfChar.Find("pos_damage");
			
			int nTmDel = 2;
			if(sklAtkObj.skillVO.skillAttackedEffectPrefab != null)
			{
				Transform trnfAttEff = Instantiate(sklAtkObj.skillVO.skillAttackedEffectPrefab, trnfDmgPos.position, trnfDmgPos.rotation) as Transform;
				Destroy(trnfAttEff.gameObject, 3.0f);
			}
			
			if(sklAtkObj.skillVO.skillGeneralAttackedEffectPrefab != null)
			{
				Transform trnfAttEff = Instantiate(sklAtkObj.skillVO.skillGeneralAttackedEffectPrefab, trnfDmgPos.position, trnfDmgPos.rotation) as Transform;
				Destroy(trnfAttEff.gameObject, (float)nTmDel);
			}
			
			int nDmg = (int)Mathf.Ceil( mon.Hero.AttackTotalPoint * sklAtkObj.skillVO.skillAttackPoint * ((1000.0f + 20f * m_heroVO.EnchantLevel) / (1000f + 20f * m_heroVO.EnchantLevel + m_heroVO.DefencePoint)));
			if(nDmg == 0) nDmg = 1;
			
			if((mon.Hero.AttributeType + 2) % 5 == m_heroVO.AttributeType)
			{
				nDmg = (int)(nDmg * 1.1f);
			}
			
			audio.PlayOneShot(sklAtkObj.skillVO.skillAttackedSoundEffect);
			m_heroVO.AddHealthPoint(-nDmg);
			
			DamageEffect(nDmg);
			
			DamageProcess();
			
			// debuff process
			if(sklAtkObj.skillVO.skillType == "D")
			{
				// stat - A:attack, D:defence, S:Speed
				if(sklAtkObj.skillVO.stat == "A")
				{
					// Stopping the old timer first makes a reapplication count from now. The
					// previous effect instance is left to its own timed Destroy.
					StopCoroutine("StartDebuffAttack");
					
					m_heroVO.DebuffAttack = sklAtkObj.skillVO.incRatio;
					m_trnfDebufAtk = Instantiate(sklAtkObj.skillVO.DebuffEffect, transform.position, transform.rotation) as Transform;
					m_trnfDebufAtk.parent = m_trnfChar;
					Destroy(m_trnfDebufAtk.gameObject, (float)sklAtkObj.skillVO.effectTime);
					TextEffect("[FF3C00]Atk Down[-]");
					
					m_nDebufAtkTm = sklAtkObj.skillVO.effectTime;
					StartCoroutine("StartDebuffAttack");
				}else if(sklAtkObj.skillVO.stat == "D")
				{
					StopCoroutine("StartDebuffDefense");
					
					m_heroVO.DebuffDefense = sklAtkObj.skillVO.incRatio;
					m_trnfDebufDef = Instantiate(sklAtkObj.skillVO.DebuffEffect, transform.position, transform.rotation) as Transform;
					m_trnfDebufDef.parent = m_trnfChar;
					Destroy(m_trnfDebufDef.gameObject, (float)sklAtkObj.skillVO.effectTime);
					TextEffect("[FF3C00]Def Down[-]");
					
					m_nDebufDefTm = sklAtkObj.skillVO.effectTime;
					StartCoroutine("StartDebuffDefense");
					
				}else if(sklAtkObj.skillVO.stat == "S")
				{
					StopCoroutine("StartDebuffAttackSpeed");
					
					m_heroVO.DebuffAttackSpeed = sklAtkObj.skillVO.incRatio;
					m_trnfDebufAtkSpd = Instantiate(sklAtkObj.skillVO.DebuffEffect, transform.position, transform.rotation) as Transform;
					m_trnfDebufAtkSpd.parent = m_trnfChar;
					Destroy(m_trnfDebufAtkSpd.gameObject, (float)sklAtkObj.skillVO.effectTime);
					TextEffect("[FF3C00]Atk Spd Down[-]");
					
					m_nDebufAtkSpdTm = sklAtkObj.skillVO.effectTime;
					StartCoroutine("StartDebuffAttackSpeed");
				}
			}// stat - P:poison, B:blood, F:fire
			else if(sklAtkObj.skillVO.skillType == "T")
			{
				// poison
				if(sklAtkObj.skillVO.stat == "P")
				{
					// Ticks are effectTime/0.5, so 3 s gives 6. Per-tick damage is
					// ceil(AttackTotalPoint × incRatio / ticks): 300 × 0.6 / 6 = 30. Reapplying
					// refreshes the count and damage, and a new loop starts only when none was
					// running (previous count 0).
					int nBak = m_nPosnCnt; 
					m_nPosnCnt = (int)(sklAtkObj.skillVO.effectTime / 0.5f);
					m_nPosnDmg = (int)Mathf.Ceil(mon.Hero.AttackTotalPoint * sklAtkObj.skillVO.incRatio / m_nPosnCnt);
					
					if(nBak == 0)
					{
						StartCoroutine("ProcessPoison");
					}
					
					if(m_trnfPosn == null)
					{
						m_trnfPosn = Instantiate(sklAtkObj.skillVO.DebuffEffect, transform.position, transform.rotation) as Transform;
						m_trnfPosn.parent = m_trnfChar;
					}
					
					TextEffect("[FF3C00]中毒[-]");
				}
				// blood
				else if(sklAtkObj.skillVO.stat == "B")
				{
					int nBak = m_nBldCnt; 
					m_nBldCnt = (int)(sklAtkObj.skillVO.effectTime / 0.5f);
					m_nBldDmg = (int)Mathf.Ceil(mon.Hero.AttackTotalPoint * sklAtkObj.skillVO.incRatio / m_nBldCnt);
					
					if(nBak == 0)
					{
						StartCoroutine("ProcessBlood");
					}
					
					if(m_trnfBld == null)
					{
						m_trnfBld = Instantiate(sklAtkObj.skillVO.DebuffEffect, transform.position, transform.rotation) as Transform;
						m_trnfBld.parent = m_trnfChar;
					}
					
					TextEffect("[FF3C00]出血[-]");
				}
				// fire
				else if(sklAtkObj.skillVO.stat == "F")
				{
					int nBak = m_nFireCnt; 
					m_nFireCnt = (int)(sklAtkObj.skillVO.effectTime / 0.5f);
					m_nFireDmg = (int)Mathf.Ceil(mon.Hero.AttackTotalPoint * sklAtkObj.skillVO.incRatio / m_nFireCnt);
					
					if(nBak == 0)
					{
						StartCoroutine("ProcessFire");
					}
					
					if(m_trnfFire == null)
					{
						m_trnfFire = Instantiate(sklAtkObj.skillVO.DebuffEffect, transform.position, transform.rotation) as Transform;
						m_trnfFire.parent = m_trnfChar;
					}
					
					TextEffect("[FF3C00]火傷[-]");
				}
			}// stat - S:Stun, I:Ice, P:Panic, L:Electric Shock
			else if(sklAtkObj.skillVO.skillType == "S")
			{
				// Crowd control halts Update through m_bStop. Each application spawns the effect
				// object if absent, starts its own timer coroutine and increments the type's
				// counter, so timers and counters stay paired.
				m_bStop = true;
				
				Transform trnfPos = m_trnfChar.Find("pos_top");
				
				if(sklAtkObj.skillVO.stat == "S")
				{
					if(m_trnfStun == null)
					{
						m_trnfStun = Instantiate(	sklAtkObj.skillVO.DebuffEffect, 
																new Vector3(trnfPos.position.x, trnfPos.position.y + 0.5f, trnfPos.position.z), 
																transform.rotation) as Transform;
						m_trnfStun.parent = m_trnfChar;
					}
					StartCoroutine("ProcessStun", sklAtkObj.skillVO.effectTime);
					
					m_nStunCnt++;
					
					TextEffect("[FF3C00]気絶[-]");
				}else if(sklAtkObj.skillVO.stat == "I")
				{
					if(m_trnfIce == null)
					{
						m_trnfIce = Instantiate(sklAtkObj.skillVO.DebuffEffect, transform.position, transform.rotation) as Transform;
						m_trnfIce.parent = m_trnfChar;
					}
					StartCoroutine("ProcessIce", sklAtkObj.skillVO.effectTime);
					
					m_nIceCnt++;
					
					TextEffect("[FF3C00]凍結[-]");
				}else if(sklAtkObj.skillVO.stat == "P")
				{
					if(m_trnfPanic == null)
					{
						m_trnfPanic = Instantiate(sklAtkObj.skillVO.DebuffEffect, transform.position, transform.rotation) as Transform;
						m_trnfPanic.parent = m_trnfChar;
					}
					StartCoroutine("ProcessPanic", sklAtkObj.skillVO.effectTime);
					
					m_nPanicCnt++;
					
					TextEffect("[FF3C00]恐怖[-]");
				}else if(sklAtkObj.skillVO.stat == "L")
				{
					if(m_trnfElcStk == null)
					{
						m_trnfElcStk = Instantiate(sklAtkObj.skillVO.DebuffEffect, m_trnfChar.Find("pos_middle").position, transform.rotation) as Transform;
						m_trnfElcStk.parent = m_trnfChar.Find("pos_middle");
					}
					StartCoroutine("ProcessEShock", sklAtkObj.skillVO.effectTime);
					
					m_nEShkCnt++;
					
					TextEffect("[FF3C00]感電[-]");
				}
				
				// Movement, attack and damage animations stop at once rather than waiting for the
				// next Update.
				m_navMeshAgent.Stop(true);
				
				m_bMove = false;
				m_bAttack = false;
				if(m_trnfAtkEff != null) Destroy(m_trnfAtkEff.gameObject);
				m_bDamage = false;
				
				// normal animation play
				m_animator.SetBool("IsMove", m_bMove);
				m_animator.SetBool("IsAttack", m_bAttack);
				m_animator.SetBool("IsDamage", m_bDamage);
			}
			
			
			// Same red hit flash as Damaged.
			string sName = "Self-Illumin/Diffuse";
		    SkinnedMeshRenderer renderer = m_trnfChar.GetComponentInChildren<SkinnedMeshRenderer>();
		    if (renderer.material.shader.name !=  sName)
		    {
		        m_shaderOld = renderer.material.shader;
		    }
		    renderer.material.shader = Shader.Find( sName );
		    if (renderer.material.HasProperty("_Color"))
			{
		        renderer.material.SetColor("_Color", new Color(1, 0, 0, 1));
			}
		    StartCoroutine("RestoreShader");
		}
	}
	
	private IEnumerator ProcessPoison()
	{
		// Exits once the count reaches 0, removing the effect object and the damage. Otherwise it
		// waits 0.5 s, decrements and applies one tick. With 6 ticks, damage lands at 0.5, 1.0,
		// and so on up to 3.0 s. Each tick runs DamageProcess, so poison can kill.
		while(true)
		{
			if(m_nPosnCnt == 0)
			{
				if(m_trnfPosn != null)
					DestroyImmediate(m_trnfPosn.gameObject);
				m_nPosnDmg = 0;
				break;
			}
			
			yield return new WaitForSeconds(0.5f);
			
			m_nPosnCnt--;
			if(m_nPosnCnt >= 0)
			{
				m_heroVO.AddHealthPoint(-1 * m_nPosnDmg);
				DamageEffect(m_nPosnDmg);
				
				DamageProcess();
			}
		}
	}
	
	private IEnumerator ProcessBlood()
	{
		// Same tick loop as ProcessPoison, for bleed.
		while(true)
		{
			if(m_nBldCnt == 0)
			{
				if(m_trnfBld != null)
					DestroyImmediate(m_trnfBld.gameObject);
				m_nBldDmg = 0;
				break;
			}
			
			yield return new WaitForSeconds(0.5f);
			
			m_nBldCnt--;
			if(m_nBldCnt >= 0)
			{
				m_heroVO.AddHealthPoint(-1 * m_nBldDmg);
				DamageEffect(m_nBldDmg);
				
				DamageProcess();
			}
		}
	}
	
	private IEnumerator ProcessFire()
	{
		// Same tick loop as ProcessPoison, for burn.
		while(true)
		{
			if(m_nFireCnt == 0)
			{
				if(m_trnfFire != null)
					DestroyImmediate(m_trnfFire.gameObject);
				m_nFireDmg = 0;
				break;
			}
			
			yield return new WaitForSeconds(0.5f);
			
			m_nFireCnt--;
			if(m_nFireCnt >= 0)
			{
				m_heroVO.AddHealthPoint(-1 * m_nFireDmg);
				DamageEffect(m_nFireDmg);
				
				DamageProcess();
			}
		}
	}
	
	private int GetStunCount()
	{
		// Counts the crowd-control effect objects still alive. m_bStop is released only when this
		// returns 0.
		int nCount = 0;
		if(m_trnfStun != null)
		{
			nCount++;
		}
		
		if(m_trnfIce != null)
		{
			nCount++;
		}
		
		if(m_trnfPanic != null)
		{
			nCount++;
		}
		
		if(m_trnfElcStk != null)
		{
			nCount++;
		}
		
		return nCount;
	}
	
	private IEnumerator ProcessStun(int nSec)
	{
		// One instance runs per stun application. Two stuns of 3 s at t=0 and t=1 raise the
		// counter to 2; it drops to 1 at t=3, and the effect is removed at t=4 when it reaches 0.
		// GoNext runs after each expiry and only resets animation flags while still stopped.
		m_bMove = false;
		m_animator.SetBool("IsMove", m_bMove);
		
		yield return new WaitForSeconds(nSec);
		
		m_nStunCnt--;
		if(m_nStunCnt <= 0)
		{
			if(m_trnfStun != null)
			{
				DestroyImmediate( m_trnfStun.gameObject);
				m_trnfStun = null;
			}
			
			if(GetStunCount() == 0)
			{
				m_bStop = false;
			}
		}
		
		StartCoroutine("GoNext");
	}
	
	private IEnumerator ProcessIce(int nSec)
	{
		// Same per-application counting as ProcessStun, for ice.
		m_bMove = false;
		m_animator.SetBool("IsMove", m_bMove);
		
		yield return new WaitForSeconds(nSec);
		
		m_nIceCnt--;
		if(m_nIceCnt <= 0)
		{
			if(m_trnfIce != null)
			{
				DestroyImmediate(m_trnfIce.gameObject);
				m_trnfIce = null;
			}
			
			if(GetStunCount() == 0)
			{
				m_bStop = false;
			}
		}
		
		StartCoroutine("GoNext");
	}
	
	private IEnumerator ProcessPanic(int nSec)
	{
		// Same per-application counting as ProcessStun, for panic.
		m_bMove = false;
		m_animator.SetBool("IsMove", m_bMove);
		
		yield return new WaitForSeconds(nSec);
		
		m_nPanicCnt--;
		if(m_nPanicCnt <= 0)
		{
			if(m_trnfPanic != null)
			{
				DestroyImmediate(m_trnfPanic.gameObject);
				m_trnfPanic = null;
			}
			
			if(GetStunCount() == 0)
			{
				m_bStop = false;
			}
		}
		
		StartCoroutine("GoNext");
	}
	
	private IEnumerator ProcessEShock(int nSec)
	{
		// Same per-application counting as ProcessStun, for electric shock.
		m_bMove = false;
		m_animator.SetBool("IsMove", m_bMove);
		
		yield return new WaitForSeconds(nSec);
		
		m_nEShkCnt--;
		if(m_nEShkCnt <= 0)
		{
			if(m_trnfElcStk != null)
			{
				DestroyImmediate(m_trnfElcStk.gameObject);
				m_trnfElcStk = null;
			}

			if(GetStunCount() == 0)
			{
				m_bStop = false;
			}
		}
		
		StartCoroutine("GoNext");
	}
	
	private IEnumerator StartDebuffAttack()
	{
		// Waits for the duration stored when the debuff was applied, then clears the attack
		// debuff.
		yield return new WaitForSeconds(m_nDebufAtkTm);
		m_heroVO.DebuffAttack = 0;
	}
	private IEnumerator StartDebuffDefense()
	{
		yield return new WaitForSeconds(m_nDebufDefTm);
		m_heroVO.DebuffDefense = 0;
	}
	private IEnumerator StartDebuffAttackSpeed()
	{
		yield return new WaitForSeconds(m_nDebufAtkSpdTm);
		m_heroVO.DebuffAttackSpeed = 0;
	}
	
	// ============================ //
	
	// main process - decide to attack to a monster
	private IEnumerator GoNext()
	{
		// After a short delay: if stopped, resets the animation flags; otherwise, with no skill
		// pending, attacks the live skill target (consuming it) or the nearest opponent. Finding
		// no opponent ends play through Finish.
		yield return new WaitForSeconds(0.01f);
		
		if(m_bStop)
		{
			m_bMove = false;
			m_bAttack = false;
			if(m_trnfAtkEff != null) Destroy(m_trnfAtkEff.gameObject);
			m_bDamage = false;
			
			m_animator.SetBool("IsMove", m_bMove);
			m_animator.SetBool("IsAttack", m_bAttack);
			m_animator.SetBool("IsDamage", m_bDamage);
		}else
		{
			if(m_heroVO.SelectedSkillIndex == -1)
			{
				GameObject gmObj = null;
				
				if(m_trgtSkMon != null && m_trgtSkMon.tag == STR_TARGET)
				{
					gmObj = m_trgtSkMon;
					
					m_trgtSkMon = null;
				}else
				{
					gmObj = GetMinDistMonster();
				}
				if(gmObj != null)
				{
					AttackMonster("A", gmObj, m_heroVO.AttackRange);
				}else
				{
					Finish();
				}
			}
		}
	}
	
	public override void SkillAttackHandler()
	{
		// Applies the selected skill at its animation moment: resets its cooldown, marks it used
		// and shakes the camera. Attack-type skills place effects by SkillEffect2Position (0 at
		// ground level, 1 at "pos_middle") and SkillEffect2Object ("P" at self, otherwise at the
		// skill target), then start the damage waves.
		if(m_heroVO.SelectedSkillIndex == -1)
			return;
		
		if(m_heroVO.SelectedSkillIndex > -1)
		{
			m_heroVO.ResetSkillCoolTime(m_heroVO.SelectedSkillIndex);
			m_heroVO.UseSkill(m_heroVO.SelectedSkillIndex);
			
			Camera.main.SendMessage("OnShakeCamera");
			
			if(m_heroVO.SkillType == "A" || m_heroVO.SkillType == "T" || 
					m_heroVO.SkillType == "S" || m_heroVO.SkillType == "D")
			{
				Vector3 vPos = transform.position;
				Vector3 vPos2 = transform.position;
				
				int nEff2Pos = m_heroVO.SkillEffect2Position;
				switch(nEff2Pos)
				{
				case 0:
				if(m_heroVO.SkillEffect2Object == "P")
				{
					vPos2 = transform.position;
				}else
				{
						if(m_trgtSkMon == null)
							vPos = transform.position;
						else
					vPos = m_trgtSkMon.transform.position;
				}
					break;
				case 1:
				if(m_heroVO.SkillEffect2Object == "P")
				{
					vPos2 = m_trnfChar.transform.Find("pos_middle").position;
				}else
				{
						if(m_trgtSkMon == null)
							vPos = m_trnfChar.transform.Find("pos_middle").position;
						else
					{
						CPVPPlayer mon = m_trgtSkMon.GetComponent<CPVPPlayer>();
						vPos = mon.TransformChar.Find("pos_middle").position;
					}
				}
					break;
				}
				
				if(m_heroVO.SkillEffect2 != null)
				{
					Transform trnfSkEff2 = null;
					
					if(m_heroVO.SkillEffect2Object == "P")
					{
						trnfSkEff2 = Instantiate(m_heroVO.SkillEffect2, vPos2, transform.rotation) as Transform;
					}else if(m_heroVO.SkillEffect2Object == "M")
					{
						trnfSkEff2 = Instantiate(m_heroVO.SkillEffect2, vPos, transform.rotation) as Transform;
					}
					
					Destroy(trnfSkEff2.gameObject, 3.0f); 
				}
				
				if(m_heroVO.SkillProjectileEffect != null)
				{
					Transform trnfEff = Instantiate(m_heroVO.SkillProjectileEffect, m_trnfChar.transform.Find("pos_bullet").position, 
														transform.rotation) as Transform;
					trnfEff.rigidbody.AddForce(transform.forward * 50);
					Destroy(trnfEff.gameObject, 1.0f);
				}
				
				// The first position, the target side or self when there is no skill target, is
				// handed to the damage waves.
				StartCoroutine("StartSkillAttack", vPos);
			}else if(m_heroVO.SkillType == "B")
			{
				Transform trnfEff = null;
				
				// Buff skills set the matching VO buff to IncRatio, show an effect for EffectTime
				// seconds and schedule RemoveBuff to zero the buff afterwards.
				switch(m_heroVO.Stat)
				{
				case "D":
				{
					m_heroVO.BuffDefence = m_heroVO.IncRatio;
					
					trnfEff = Instantiate(m_heroVO.SkillEffect2, 
													m_trnfChar.Find("pos_middle").position, 
													transform.rotation) as Transform;
					trnfEff.parent = m_trnfChar.Find("pos_middle");
					Destroy(trnfEff.gameObject, m_heroVO.EffectTime); 
					
					TextEffect("[00EA37]Def  Up![-]");					
				}
					break;
				case "A":
				{
					m_heroVO.BuffAttack = m_heroVO.IncRatio;
					
					trnfEff = Instantiate(m_heroVO.SkillEffect2, 
													transform.position, 
													transform.rotation) as Transform;
					trnfEff.parent = m_trnfChar;
					Destroy(trnfEff.gameObject, m_heroVO.EffectTime); 
					
					TextEffect("[00EA37]Atk Up![-]");
				}
					break;
				case "S":
				{
					m_heroVO.BuffAttackSpeed = m_heroVO.IncRatio;
					
					trnfEff = Instantiate(m_heroVO.SkillEffect2, 
													transform.position, 
													transform.rotation) as Transform;
					trnfEff.parent = m_trnfChar;
					Destroy(trnfEff.gameObject, m_heroVO.EffectTime); 
					
					TextEffect("[00EA37]Atk Spd Up![-]");
				}
					break;
				case "C":
				{
					m_heroVO.BuffCritical = m_heroVO.IncRatio;
					
					trnfEff = Instantiate(m_heroVO.SkillEffect2, 
													transform.position, 
													transform.rotation) as Transform;
					trnfEff.parent = m_trnfChar;
					Destroy(trnfEff.gameObject, m_heroVO.EffectTime); 
					
					TextEffect("[00EA37]Critical Up![-]");
				}
					break;
				}
				
				if(trnfEff != null)
				{
					StartCoroutine(RemoveBuff(m_heroVO.Stat, m_heroVO.EffectTime));
				}
			}else if(m_heroVO.SkillType == "H")
			{
				if(m_heroVO.CurrentHealthPoint > 0)
				{
					Transform trnfEff = Instantiate(m_heroVO.SkillEffect, 
													transform.position, 
													transform.rotation) as Transform;
					trnfEff.parent = m_trnfChar;
					
					// Heals HealthPoint × Character.skillAttack: 1000 × 0.2 = 200, shown as an
					// integer. This is skipped if HP has already reached 0.
					float fHeal = m_heroVO.HealthPoint * m_heroVO.Character.skillAttack;
					m_heroVO.AddHealthPoint(m_heroVO.HealthPoint * m_heroVO.Character.skillAttack);
					
					HealEffect((int)fHeal);
					
					Destroy(trnfEff.gameObject, m_heroVO.EffectTime);
					
					UISlider slider = m_trnfHpBar.Find("Progress Bar").GetComponent<UISlider>();
					m_slider.value = slider.value = m_heroVO.CurrentHealthRatio;
					
					TextEffect("[00EA37]ヒール![-]");
				}
			}
		}
	}
	
	private IEnumerator StartSkillAttack(Vector3 v3)
	{
		// The skill is read before the delay because the "skill" end event can reset
		// SelectedSkillIndex to -1 in the meantime.
		CSkillVO skillVO = m_heroVO.SkillList[m_heroVO.SelectedSkillIndex];
		
		yield return new WaitForSeconds(skillVO.SkillDelay);
		
		// Runs SkillCount waves, SkillDuration apart. Each wave hits every STR_TARGET object
		// within skillDamageRange + its ReviseRange + 0.5 (range 3 reaches 5.5). "M" measures from
		// the current skill target, or from self when there is none; "P" measures from self.
		for(int i = 0; i < skillVO.SkillCount; i++)
		{
			GameObject[] gmObjsMons = GameObject.FindGameObjectsWithTag(STR_TARGET);
			
			foreach(GameObject mon in gmObjsMons)
			{
				float fDist = 0;
				if(skillVO.skillDamageObject == "M")
				{
					if(m_trgtSkMon == null)
						v3 = transform.position;
					else
						v3 = m_trgtSkMon.transform.position;
					
					fDist = Vector3.Distance(v3, mon.transform.position);
				}else if(skillVO.skillDamageObject == "P")
				{
					fDist = Vector3.Distance(transform.position, mon.transform.position);
				}
				
				CPVPPlayer monster = mon.GetComponent<CPVPPlayer>();
				
				if(fDist <= skillVO.skillDamageRange + monster.ReviseRange + 0.5f)
				{
					mon.SendMessage("SkillDamaged", new SkillAttackObject(gameObject, skillVO));
				}
			}
			
			yield return new WaitForSeconds(skillVO.SkillDuration);
		}
	}
	
	private IEnumerator RemoveBuff(string sDv, int nTm)
	{
		// After nTm seconds, zeroes only the buff matching sDv.
		yield return new WaitForSeconds((float)nTm);
		
		switch(sDv)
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
	
	// ========================== active item
	public void UseActiveItem()
	{
		// Acts only while alive, not finished, not stopped, with the shared "ActiveItem2" button
		// enabled and the item's cooldown full. CheckActiveItem calls this again as soon as the
		// cooldown refills, so the item fires automatically whenever it is ready.
		if(m_bDead || m_bFinish) return;
		// check cool time
		Transform trnfBtn = m_trnfRoot.Find("PanelInGame/ActiveItem2");
		UIButton btn = trnfBtn.GetComponent<UIButton>();
		if(! btn.isEnabled) return;
		
		if(m_bStop) return;
		
		if(m_heroVO.ActiveItemCoolTime >= m_heroVO.ActiveItemCooldownTime)
		{
			CActiveItemVO itmVO = CGameProxy.Instance.GetActiveItem( m_heroVO.ActiveItemCode);
			
			// The button is disabled and the cooldown reset before the item applies.
			// CheckActiveItem re-enables the button once the cooldown refills.
			btn.isEnabled = false;
			m_heroVO.ActiveItemCoolTime = 0;
			
			// effect - cast
			Transform trnfEff = Instantiate(m_trnfActPrf, transform.position, transform.rotation) as Transform;
			Destroy(trnfEff.gameObject, 2.0f);
			
			// use process
			UseActiveItemFinishHandler(itmVO.Price);
			
			// Floating text is chosen by item code 1 to 9; any other code shows an empty label.
			string sTxt = string.Empty;
			switch(m_heroVO.ActiveItemCode)
			{
			case 1:
				sTxt = "[00EA37]ヒール![-]";
				break;
			case 2:
				sTxt = "[00EA37]Atk Up![-]";
				break;
			case 3:
				sTxt = "[00EA37]Def  Up![-]";
				break;
			case 4:
				sTxt = "[00EA37]Atk Spd Up![-]";
				break;
			case 5:
				sTxt = "[00EA37]Critical Up![-]";
				break;
			case 6:
				sTxt = "[00EA37]スキルCD Reset![-]";
				break;
			case 7:
				sTxt = "[00EA37]タッグCD Reset![-]";
				break;
			case 8:
				sTxt = "[00EA37]キュア![-]";
				break;
			case 9:
				sTxt = "[00EA37]無敵発動![-]";
				break;
			}
			TextEffect(sTxt);
		}
	}
	
	private void UseActiveItemFinishHandler(int nGold)
	{
		// Drops targets and halts, then applies the item's effect. A, D, P and C set the VO's
		// attack, defence, attack-speed or critical bonus to Value for SkillTime seconds; other
		// effect codes apply nothing here. GoNext then re-acquires a target.
		CActiveItemVO itmVO = CGameProxy.Instance.GetActiveItem( m_heroVO.ActiveItemCode);
		
		m_trgtMon = null;
		m_trgtSkMon = null;
		m_navMeshAgent.Stop(true);
		
		PlaySoundHandler(58);
		
		switch(itmVO.Effect)
		{
		case "A":
			// m_trnfActEff holds only the latest item effect, which ResetActiveItem destroys.
			m_trnfActEff = Instantiate(itmVO.ActiveEffect, transform.position, transform.rotation) as Transform;
			m_trnfActEff.parent = m_trnfChar;
			
			m_heroVO.ActiveAttack = itmVO.Value;
			
			StartCoroutine("ResetActiveItem", itmVO.SkillTime);
			break;
		case "D":
			m_trnfActEff = Instantiate(itmVO.ActiveEffect, m_trnfChar.Find("pos_middle").position, transform.rotation) as Transform;
			m_trnfActEff.parent = m_trnfChar.Find("pos_middle");
			
			m_heroVO.ActiveDefence = itmVO.Value;
			
			StartCoroutine("ResetActiveItem", itmVO.SkillTime);
			break;
		case "P":
			m_trnfActEff = Instantiate(itmVO.ActiveEffect, transform.position, transform.rotation) as Transform;
			m_trnfActEff.parent = m_trnfChar;
			
			m_heroVO.ActiveAttackSpeed = itmVO.Value;
			
			StartCoroutine("ResetActiveItem", itmVO.SkillTime);
			break;
		case "C":
			m_trnfActEff = Instantiate(itmVO.ActiveEffect, transform.position, transform.rotation) as Transform;
			m_trnfActEff.parent = m_trnfChar;
			
			m_heroVO.ActiveCritical = itmVO.Value;
			
			StartCoroutine("ResetActiveItem", itmVO.SkillTime);
			break;
		}
		
		StartCoroutine("GoNext");
	}
	
	private IEnumerator ResetActiveItem(float fSec)
	{
		// Clears the active-item bonuses on the VO, then removes the item effect.
		yield return new WaitForSeconds(fSec);
		
		m_heroVO.ResetActive();
		
		if(m_trnfActEff != null) Destroy(m_trnfActEff.gameObject);
	}
	
	private void CheckActiveItem()
	{
		// Cooldown advances every frame. While the button is disabled, it shows the whole seconds
		// left and a clock fill. With a 30 s cooldown and 12.4 s elapsed, the label reads 30 - 12
		// = 18 and the fill is 1 - 12.4/30 ≈ 0.59.
		m_heroVO.AddActiveItemCoolTime(Time.deltaTime);
		
		Transform trnfBtn = m_trnfRoot.Find("PanelInGame/ActiveItem2");
		UIButton btn = trnfBtn.GetComponent<UIButton>();
		
		if(! btn.isEnabled)
		{
			UISprite offBG = trnfBtn.Find("BackgroundOff").GetComponent<UISprite>();
			UILabel lbl = trnfBtn.Find("Label").GetComponent<UILabel>();
			
			if(m_heroVO.ActiveItemCoolTime >= m_heroVO.ActiveItemCooldownTime)
			{
				btn.isEnabled = true;
				
				lbl.text = string.Empty;
				offBG.fillAmount = 0;

				UseActiveItem();
				
			}else
			{
				// time
				lbl.text = (m_heroVO.ActiveItemCooldownTime - Mathf.Floor(m_heroVO.ActiveItemCoolTime)).ToString();
				// clock
				offBG.fillAmount = 1 - m_heroVO.ActiveItemCoolTime / m_heroVO.ActiveItemCooldownTime;
			}
		}
	}
	
// ----------------------------
	public override void PlaySoundHandler(int nSnd)
	{
		// Sound ids: 0 run, 1 attack (only with a live target), 2 hit, 3 skill (only while one is
		// selected), 4 death voice, 50 and 51 the lose and win clips from the sound bundle. Other
		// ids, such as 58 and 60 used above, play nothing here. Volume returns to 1 after every
		// call.
		switch(nSnd)
		{
		case 0:
			audio.PlayOneShot(m_heroVO.RunSoundEffect);
			break;
		case 1:
			audio.volume = 0.7f;
			if(m_trgtMon != null && m_trgtMon.tag == STR_TARGET)
				audio.PlayOneShot(m_heroVO.AttackSoundEffect);
			break;
		case 2:
			audio.PlayOneShot(m_heroVO.AttackedSoundEffect);
			break;
		case 3:
			audio.volume = 0.7f;
			if(m_heroVO.SelectedSkillIndex > -1)
				audio.PlayOneShot(m_heroVO.SkillSoundEffect);
		break;
		case 4:
			audio.PlayOneShot(m_heroVO.DeathVoice);
			break;
		case 50:
			Camera.main.audio.Stop();
			audio.PlayOneShot(m_bundleSnds.Load("001_dg_lose_001", typeof(AudioClip)) as AudioClip);
			break;
		case 51:
			Camera.main.audio.Stop();
			if(audio == null)
			{
				
			}else
			{
				if(m_bundleSnds == null)
				{
					
				}else
				{
					AudioClip audioClip = m_bundleSnds.Load("001_dg_win_001", typeof(AudioClip)) as AudioClip;
					
					if(audioClip == null)
					{
						
					}else
					{
						audio.PlayOneShot(m_bundleSnds.Load("001_dg_win_001", typeof(AudioClip)) as AudioClip);
					}
				}
			}
			break;
		}
		
		audio.volume = 1;
	}
	
	public override void AnimationEffectHandler(int nEff)
	{
		// Event 1 is the attack frame: while alive and tagged "Monster", and stationary or
		// attacking, it faces the target and spawns the attack effect. It also fires the hero's
		// projectile with this object as the shooter. Without a target it removes the effect and
		// re-targets through GoNext.
		Transform trnfSkEff = null;
		
    	switch(nEff)
    	{
		case 1:
			if(m_bDead || transform.tag != "Monster") return;
			
			if(m_navMeshAgent.velocity.magnitude < 0.1f || m_bAttack)
	    	{
				if(! m_bFinish)
				{
					if(m_trgtMon != null)
					{
						transform.LookAt(m_trgtMon.transform.position);
					}
					
					m_trnfAtkEff = Instantiate(m_heroVO.AttackEffect, transform.position, transform.rotation) as Transform;
					Transform trnfEffChild = m_trnfAtkEff.GetChild(0);
					if(trnfEffChild != null)
					{
						NcAttachPrefab attach = trnfEffChild.GetComponent<NcAttachPrefab>();
						if(attach != null)
						{
							// The effect's attached-prefab speed follows the hero's AttackSpeed.
							attach.m_fPrefabSpeed = m_heroVO.AttackSpeed;
						}
					}
					m_trnfAtkEff.parent = m_trnfChar;
					Destroy(m_trnfAtkEff.gameObject, 2.0f); 
					
					if(m_trgtMon != null)
					{
						if(m_heroVO.Projectile != null)
						{
							Transform trnfPrj = Instantiate(m_heroVO.Projectile, m_trnfChar.transform.Find("pos_bullet").position, 
															transform.rotation) as Transform;
							CProjectile prj = trnfPrj.GetComponent<CProjectile>();
							prj.Shooter = "V";
							prj.PVP = 2;
							prj.ShootGameObject = gameObject;
							trnfPrj.rigidbody.AddForce(transform.forward * 100);
						}
					}else
					{
						if(m_trnfAtkEff != null) Destroy(m_trnfAtkEff.gameObject);
						
						if(! m_bDead)
							StartCoroutine("GoNext");
					}
				}
	    	}
			break;
		case 2:
			if(m_bDead || transform.tag != "Monster") return;
			
			// Event 2 is the skill effect frame; it runs only while a skill is selected and
			// replaces any attack effect.
			if(m_heroVO.SelectedSkillIndex > -1)
			{
				if(m_trnfAtkEff != null) Destroy(m_trnfAtkEff.gameObject);
				
				if(m_heroVO.SkillEffect != null)
				{
					trnfSkEff = Instantiate(m_heroVO.SkillEffect, transform.position, transform.rotation) as Transform;
					trnfSkEff.parent = m_trnfChar;
					Destroy(trnfSkEff.gameObject, 3.0f); 
				}
			}
			break;
    	}
	}
	
	public override void AttackHandler()
	{
		// Hit frame of a normal attack. It uses the same preferred-range rule plus 1.0 of slack as
		// Update; in range it sends Damaged to the target with this object, and otherwise chases
		// again.
		if(m_trgtMon != null && m_trgtMon.tag == STR_TARGET)
		{
		    CPVPPlayer mon = m_trgtMon.GetComponent<CPVPPlayer>();
		 
			float fAttRange = m_heroVO.AttackRange;
			if(m_heroVO.AttackRange <= mon.Hero.AttackRange)
			{
				fAttRange = (mon.Hero.AttackRange + ReviseRange) / 3 * 1;
			}else
			{
				fAttRange = mon.Hero.AttackRange + ReviseRange;
			}
			
			if(Vector3.Distance(transform.position, m_trgtMon.transform.position) <= fAttRange + mon.ReviseRange + 1.0f)
		    {
		        m_trgtMon.SendMessage("Damaged", gameObject);
		    }else
		    {
				AttackMonster("A", m_trgtMon, m_heroVO.AttackRange);
		    }
		}else
		{
			m_bAttack = false;
	        if(m_trnfAtkEff != null) Destroy(m_trnfAtkEff.gameObject);
		}
	}
	
	public override void AnimationEndHandler(string sAni)
	{
		switch(sAni)
		{
		// "dmg" ends the hit reaction. "skill" deselects the skill and either re-targets, if the
		// skill target is still tagged "Monster", or clears it and calls StopAttack, which now
		// re-targets because the index is -1. "dead" hides the floating bar.
		case "dmg":
			m_bDamage = false;
			
			// normal animation play
			m_animator.SetBool("IsDamage", m_bDamage);
			break;
			
		case "skill":
			m_heroVO.SelectedSkillIndex = -1;
			m_animator.SetInteger("SkillIdx", m_heroVO.SelectedSkillIndex);
			m_bSkill = false;
			
			if(m_trgtSkMon != null && m_trgtSkMon.tag == "Monster")
			{
				StartCoroutine("GoNext");
			}else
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
