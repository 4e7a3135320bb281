/*
 * Controls one computer-run hero on the enemy side of a team PvP match. It targets the nearest
 * object tagged "Player", walks there with a NavMeshAgent, drives Animator flags for moving,
 * attacking and skills, and takes hits from CTPVPPlayer opponents. Setting Hero builds the model
 * and HP bar, StartPlayGame starts the GoNext retargeting and PlayAutoSkill loops, Update chases
 * or attacks each frame, and the CCharacter handler overrides spawn effects and deal damage.
 * m_heroVO.SelectedSkillIndex is -1 when no skill is chosen, m_bStop freezes behaviour and m_bDead
 * ends it. Every damage path finishes in DamageProcess, which handles death and reports to
 * CTeamPvpStage.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CTPVPEnemy : CCharacter
{
	/// <summary>
	/// Tag of the opponents; targeting, range checks and incoming damage in this class only accept
	/// objects carrying it.
	/// </summary>
	private const string STR_TARGET = "Player";


	private Transform			m_trnfRoot;
	/// <summary>
	/// Team-wide enemy HP bar under the UI root, found in StartPlayGame; DamageProcess sets it to
	/// the stage's total enemy HP ratio.
	/// </summary>
	private UISlider			m_slider;
		
	/// <summary>
	/// Scene marker "TPVPEnemy" plus the one-based slot number, found in Init; its rotation becomes
	/// this object's starting facing.
	/// </summary>
	private Transform 			m_trnfOwner;
	/// <summary>
	/// Instantiated character model parented under this object; Init destroys and replaces it
	/// whenever Hero is set.
	/// </summary>
	private Transform 			m_trnfChar;
	
	private AssetBundle			m_bundleEffs;
	private AssetBundle			m_bundleSnds;
	
	/// <summary>
	/// True until the first active PlayAutoSkill round, which tries one random skill instead of
	/// walking the whole list; Reset sets it back.
	/// </summary>
	private bool				m_bStart = true;
	private bool				m_bMove = false;
	private bool				m_bAttack = false;
	private bool				m_bDead = false;
	private bool				m_bDamage = false;
	private bool				m_bFinish = false;
	/// <summary>
	/// Starts true so Update only halts the agent until StartPlayGame clears it; crowd-control
	/// skills set it again and the Process coroutines release it.
	/// </summary>
	public bool 				m_bStop = true;
	
	private CHeroVO				m_heroVO;
	private Animator 			m_animator;
	private NavMeshAgent 		m_navMeshAgent;
	private Transform			m_trnfHpBarPrf;
	private Transform			m_trnfHpBar;

	/// <summary>
	/// Current normal-attack target; the skill target below takes priority over it in Update.
	/// </summary>
	public GameObject 			m_trgtMon = null; 
	public GameObject 			m_trgtSkMon = null;
	
	private Vector3				m_v3TargetPoint;
	
	/// <summary>
	/// Animator state hashes computed in Init; Update compares them with the current state to scale
	/// animation speed.
	/// </summary>
	private int					m_nAtkState;
	private int					m_nMvState;
	private Transform			m_trnfAtkEff;
	
	private Transform			m_trnfHealPrf;
	private Transform			m_trnfDmgPrf;
	private Transform			m_trnfCrtTxtPrf;
	private Transform			m_trnfRunEffPrf; 
	private Transform			m_trnfRunEff;
	private Transform			m_trnfTxtPrf;
	private Transform			m_trnfTxt;

	private bool				m_bSkill = false;

	/// <summary>
	/// Shader the model had before the red hit flash; RestoreShader puts it back.
	/// </summary>
	private Shader				m_shaderOld;
	
	/// <summary>
	/// Seconds the attack, defence and attack-speed debuffs last, read by the StartDebuff
	/// coroutines when they begin waiting.
	/// </summary>
	private int					m_nDebufAtkTm = 0;
	private int					m_nDebufDefTm = 0;
	private int					m_nDebufAtkSpdTm = 0;
	private Transform       	m_trnfDebufAtk;
	private Transform       	m_trnfDebufDef;
	private Transform       	m_trnfDebufAtkSpd;
	
	/// <summary>
	/// Status effect visuals parented to the model; GetStunCount uses the last four to decide when
	/// movement may resume.
	/// </summary>
	private Transform 			m_trnfPosn;
	private Transform 			m_trnfBld;
	private Transform 			m_trnfFire;
	private Transform 			m_trnfStun;
	private Transform 			m_trnfIce;
	private Transform 			m_trnfPanic;
	private Transform			m_trnfElcStk;
	
	/// <summary>
	/// Remaining half-second ticks and per-tick damage of poison, bleeding and burning; a count of
	/// zero means the matching coroutine is not running.
	/// </summary>
	private int					m_nPosnCnt = 0;
	private int					m_nPosnDmg = 0;
	private int					m_nBldCnt = 0;
	private int					m_nBldDmg = 0;
	private int					m_nFireCnt = 0;
	private int					m_nFireDmg = 0;
	/// <summary>
	/// Number of stun, freeze, panic and shock applications still timing out; each Process
	/// coroutine decrements its own count.
	/// </summary>
	private int					m_nStunCnt = 0;
	private int					m_nIceCnt = 0;
	private int					m_nPanicCnt = 0;
	private int					m_nEShkCnt = 0;
	
	private bool				m_bHalf;
	
	private Transform			m_trnfActPrf;
	private Transform			m_trnfActEff;
	private Transform			m_trnfChgEffPrf;
	/// <summary>
	/// Zero-based team slot parsed from the last character of the object name in Start; it places
	/// the object and names the owner marker.
	/// </summary>
	private int					m_nSlot;
	
	/// <summary>
	/// Wing effects created once in Awake and reused; characters of type "1" get the first, type
	/// "2" the second.
	/// </summary>
	private Transform			m_trnfWingEff1 = null;
	private Transform			m_trnfWingEff2 = null;
	private Transform			m_trnfWingBuffEff = null;
	/// <summary>
	/// True while the wing skill is active; exposed through UseSevenSkill.
	/// </summary>
	private bool				m_bUseSevenSkill = false;

	public CHeroVO Hero
	{
		get
		{
			return m_heroVO;
		}
		
		set
		{
			// Stops the loops started for the previous hero before the value object is swapped;
			// PlayAutoSkill only starts again through StartPlayGame.
			StopCoroutine("GoNext");
			StopCoroutine("PlayAutoSkill");
			
			m_heroVO = value;
			m_heroVO.SkillMoveSpeed = 0.3f;

			Init();
		}
	}
	
	public GameObject TargetMonster
	{
		get
		{
			return m_trgtMon;
		}
		set
		{
			m_trgtMon = value;
		}
	}
	
	public GameObject SkillTargetMonster
	{
		get
		{
			return m_trgtSkMon;
		}
		set
		{
			m_trgtSkMon = value;
		}
	}
	
	public float ReviseRange
	{
		// Fixed extra reach of 2.0; this class adds it inside its own fCut formulas, and adds the
		// opponent's ReviseRange in distance checks.
		get{ return 2.0f;}
	}
	
	public Transform TransformChar
	{
		get
		{
			return m_trnfChar;
		}
	}
	
	public Transform TransformHp
	{
		get
		{
			return m_trnfHpBar;
		}
	}

	public bool UseSevenSkill
	{
		get
		{
			return m_bUseSevenSkill;
		}
	}
	
	/// <summary>
	/// Rebuilds the visible hero for the current m_heroVO and clears damage-over-time counters. It
	/// reads m_nSlot, which Start parses from the object name, so if Hero is set before Start the
	/// slot-0 marker "TPVPEnemy1" is used. The HP bar is created once and reused on later calls,
	/// while the model is destroyed and re-instantiated every time.
	/// </summary>
	private void Init()
	{
		m_nPosnCnt = 0;
		m_nPosnDmg = 0;
		m_nBldCnt = 0;
		m_nBldDmg = 0;
		m_nFireCnt = 0;
		m_nFireDmg = 0;
		
		this.gameObject.tag = "Monster";
		
		// Slot 2 looks up "TPVPEnemy3"; the marker must exist or .transform throws.
		m_trnfOwner = GameObject.Find("TPVPEnemy" + (m_nSlot+1).ToString()).transform;
		if(m_trnfChar != null)
		{
			Destroy(m_trnfChar.gameObject);
		}
		// The old model was destroyed above so only one model hangs under this object.
		m_trnfChar = Instantiate(m_heroVO.CharacterPrefab, transform.position, transform.rotation) as Transform;
		m_trnfChar.parent = transform;
		m_trnfChar.localEulerAngles = new Vector3(0.0f, 0.0f, 0.0f);
		m_trnfChar.gameObject.AddComponent<CAnimationEvent>();
		this.transform.rotation = m_trnfOwner.rotation;
		
		m_trnfChar.gameObject.layer = LayerMask.NameToLayer("Summon");

		m_animator = m_trnfChar.GetComponent<Animator>();
		m_nAtkState = Animator.StringToHash("Base Layer.Attack01");
		m_nMvState = Animator.StringToHash("Base Layer.Run");

		m_navMeshAgent = this.GetComponent<NavMeshAgent>();
		m_navMeshAgent.radius = 0.5f;
		m_navMeshAgent.speed = m_heroVO.MoveSpeed;

		BoxCollider coli = m_trnfChar.GetComponent<BoxCollider>();
		
		// Collider becomes 3 units tall centred at 1.5, so it spans from the pivot up to 3 while
		// keeping its x and z size.
		coli.size = new Vector3(coli.size.x, 3.0f, coli.size.z);
		coli.center = new Vector3(coli.center.x, 1.5f, coli.center.z);

		// Places the object by slot: x = slot * 2, so slots 0, 1, 2 stand at 0, 2 and 4 along
		// local x, turned -180 degrees.
		transform.localPosition = new Vector3(m_nSlot * 2, 2.8f, 7.254421f);
		transform.localEulerAngles = new Vector3(0, -180, 0);

		if(m_trnfHpBar == null)
		{
			// HP bar starts half a unit above the model's "pos_top" marker; LateUpdate keeps this
			// height and follows only x and z.
			m_trnfHpBar = Instantiate(m_trnfHpBarPrf, new Vector3(transform.position.x, m_trnfChar.Find("pos_top").position.y + 0.5f, transform.position.z), Quaternion.identity) as Transform;
		}
		UISlider slider = m_trnfHpBar.Find("Progress Bar").GetComponent<UISlider>();
		// Shows current health, not full, so a hero swapped in mid-match keeps its damaged ratio.
		slider.value = m_heroVO.CurrentHealthRatio;
		slider.alpha = 1.0f;
		m_trnfHpBar.gameObject.SetActive(true);
	}
	
	public void SetWing()
	{
		// Needs a full buff gauge (at least 1) and MaxEnchant exactly 7; otherwise nothing
		// happens.
		if(m_heroVO.BuffGauge < 1)
		{
			return;
		}
		
		if(m_heroVO.MaxEnchant == 7)
		{
			Transform trnfWing = FindChild(m_trnfChar, "pos_wing");
			
			Transform trnfWingEff = null;
			if(m_heroVO.Character.type == "1")
			{
				trnfWingEff = m_trnfWingEff1;
			}
			else if(m_heroVO.Character.type == "2")
			{
				trnfWingEff = m_trnfWingEff2;
			}
			
			// The shared wing instance is moved onto the model's "pos_wing" marker and parented
			// there so it follows the animation.
			trnfWingEff.gameObject.SetActive(true);
			trnfWingEff.position = trnfWing.position;
			trnfWingEff.rotation = trnfWing.rotation;
			trnfWingEff.parent = trnfWing;
			m_bUseSevenSkill = true;
			
			m_heroVO.UseSevenSkill();
			Instantiate(m_trnfWingBuffEff, m_trnfChar.position, Quaternion.identity);
			
			// Emptying the gauge and starting the 10-second timer make this a one-shot per full
			// gauge.
			m_heroVO.BuffGauge = 0.0f;
			
			StartCoroutine("StopSevenSkill", 10.0f);
		}
	}
	
	IEnumerator StopSevenSkill(float nTime)
	{
		// Counts frame time up to nTime instead of using WaitForSeconds, then removes the hero's
		// wing bonus and hides the matching wing.
		float nSec = 0.0f;
		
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
				// The wing is reparented to this root because it sat under the model, which Init
				// destroys on a hero change; the wing instance must outlive the model.
				// DamageProcess stops this coroutine by name and does the same cleanup on death.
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

	private Transform FindChild(Transform trnfParent, string sName)
	{
		// Returns trnfParent itself on a name match, else the first descendant
		// GetComponentsInChildren reports with that name, or null. That call skips inactive
		// objects by default, so hidden markers are not found.
		if(trnfParent.name == sName)
		{
			return trnfParent;
		}
		
		Transform[] trnfs = trnfParent.GetComponentsInChildren<Transform>();
		for( int i = 0; i < trnfs.Length; i++ )
		{
			if( trnfs[i].name == sName)
			{
				return trnfs[i];
			}
		}
		
		return null;
	}
	
	void Awake()
	{
		// Loads every effect prefab this class spawns from the shared effects bundle before Start
		// or any Hero assignment, so Init and the effect methods can rely on them.
		m_bundleEffs = CGameProxy.Instance.GetAssetBundle("Effects001.unity3d");
		
		m_trnfHpBarPrf = m_bundleEffs.Load("HpBarRed", typeof(Transform)) as Transform;
		m_trnfCrtTxtPrf = m_bundleEffs.Load("TxtCritical", typeof(Transform)) as Transform;
		m_trnfRunEffPrf = m_bundleEffs.Load("rpmfx_run", typeof(Transform)) as Transform;
		m_trnfTxtPrf = m_bundleEffs.Load("DmgText", typeof(Transform)) as Transform;
		m_trnfHealPrf = m_bundleEffs.Load("DmgHeal", typeof(Transform)) as Transform;
		m_trnfDmgPrf = m_bundleEffs.Load("DmgMonster", typeof(Transform)) as Transform;
		m_trnfActPrf = m_bundleEffs.Load("rpmfx_active_cast", typeof(Transform)) as Transform;
		m_trnfChgEffPrf = m_bundleEffs.Load("Ch_change_FX_00", typeof(Transform)) as Transform;
		
		m_trnfWingEff1 = m_bundleEffs.Load("rpmfx_seven_wing_yellow1", typeof(Transform)) as Transform;
		m_trnfWingEff2 = m_bundleEffs.Load("rpmfx_seven_wing_yellow2", typeof(Transform)) as Transform;
		m_trnfWingBuffEff = m_bundleEffs.Load("rpmfx_buff_wing", typeof(Transform)) as Transform;
		// The two wing effects are instantiated and hidden once here; SetWing and StopSevenSkill
		// only toggle and move these instances.
		m_trnfWingEff1 = Instantiate(m_trnfWingEff1, Vector3.zero, Quaternion.identity) as Transform;
		m_trnfWingEff1.gameObject.SetActive(false);
		m_trnfWingEff2 = Instantiate(m_trnfWingEff2, Vector3.zero, Quaternion.identity) as Transform;
		m_trnfWingEff2.gameObject.SetActive(false);
		
		m_bundleSnds = CGameProxy.Instance.GetAssetBundle("Sounds001.unity3d");	
	}

	void Start()
	{
		// Sound option "N" turns off this object's AudioSource for the whole match.
		if(CGameProxy.Instance.SOUND == "N")
		{

			audio.enabled = false;
		}
		m_trnfRoot = GameObject.Find("UI Root").transform;
		// A name ending in "3" gives slot 2; a name without a trailing digit makes int.Parse
		// throw.
		m_nSlot = int.Parse(name.Substring(name.Length - 1)) - 1;
		
		// Registers this object with the camera follow script; DamageProcess removes it again on
		// death.
		Camera.main.GetComponent<CameraSmooth>().CharacterTransform = this.transform;
	}
	
	public void StartPlayGame()
	{
		// Begins play: starts retargeting and auto-skill loops, finds the team HP bar
		// DamageProcess updates, and clears m_bStop so Update starts steering.
		StartCoroutine("GoNext");
		StartCoroutine("PlayAutoSkill");
		
		m_slider = m_trnfRoot.Find("PanelInGame/Progress Bar 2").GetComponent<UISlider>();

		m_bStop = false;
		
		// Runs after m_bStop is cleared because UseActiveItem refuses to act while frozen.
		this.UseActiveItem();
	}

	void Update()
	{
		// Per-frame steering, skipped until Hero is assigned. While alive, unfinished and not
		// frozen it splits on agent speed: moving frames keep chasing with stopping distances,
		// still frames decide whether to cast a skill, start attacking, resume chasing or go idle.
		// Skill cooldown and animator speed are updated on every frame once the hero exists,
		// frozen or not.
		Vector3 v3MyPos = this.transform.position;
		
		if( m_heroVO != null )
		{
			
			if(!m_bDead && !m_bFinish && !m_bStop)
			{
				float fCutRange = m_heroVO.AttackRange;
				
				// Above 0.1 units per second counts as moving; below it the else branch makes
				// attack and skill decisions.
				if(m_navMeshAgent.velocity.magnitude > 0.1f)
				{
					// Runs once on the transition into movement: any attack in progress is
					// cancelled with its effect, and the run effect is spawned, or moved if it
					// already exists, one unit ahead.
					if(!m_bMove)
					{
						m_bAttack = false;
						
						if(m_trnfAtkEff != null)
						{
							Destroy(m_trnfAtkEff.gameObject);
						}
						
						m_bDamage = false;
						m_bMove = true;
						
						if(m_trnfRunEff == null)
						{
							m_trnfRunEff = Instantiate(m_trnfRunEffPrf, v3MyPos + transform.forward, Quaternion.identity) as Transform;
						}
						else
						{
							m_trnfRunEff.position = v3MyPos + transform.forward;
						}
					}
					
					m_bMove = true;
					
					// A pending skill target has priority: chase it until within SkillRange plus
					// its ReviseRange, and halt once inside.
					if(m_trgtSkMon != null && m_trgtSkMon.tag == STR_TARGET)
					{
						if(m_heroVO.SelectedSkillIndex > -1)
						{
			                CTPVPPlayer tp = m_trgtSkMon.GetComponent<CTPVPPlayer>();

							if(Vector3.Distance(m_trgtSkMon.transform.position, v3MyPos) > m_heroVO.SkillRange + tp.ReviseRange )
							{
								m_navMeshAgent.SetDestination(m_trgtSkMon.transform.position);
								m_navMeshAgent.stoppingDistance = m_heroVO.SkillRange + tp.ReviseRange;
								
								m_bAttack = false;
								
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
							// The skill was cleared while its target remains, so GoNext picks a
							// new target.
							StartCoroutine("GoNext");
						}
					}
					else if(m_trgtMon != null && m_trgtMon.tag == STR_TARGET)
					{
						CTPVPPlayer tp = m_trgtMon.GetComponent<CTPVPPlayer>();
						
						// Approach distance against the opponent's reach: if this hero's range is
						// not longer, it closes to a third of (opponent range + 2), so range 4
						// gives 2; a longer-ranged hero stays at opponent range + 2, here 6.
						if(m_heroVO.AttackRange <= tp.Hero.AttackRange)
						{
							fCutRange = (tp.Hero.AttackRange + ReviseRange) * 1 / 3;
						}
						else
						{
							fCutRange = tp.Hero.AttackRange + ReviseRange;
						}
						
						if(Vector3.Distance(m_trgtMon.transform.position, v3MyPos) > fCutRange + tp.ReviseRange )
						{
							// While a skill is playing the agent is halted instead of repathing.
							if(!m_bSkill)
							{
								m_navMeshAgent.SetDestination(m_trgtMon.transform.position);
								m_navMeshAgent.stoppingDistance = fCutRange + tp.ReviseRange;
							}
							else
							{
								m_navMeshAgent.Stop(true);
							}
							
							m_bAttack = false;
							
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
				else
				{
					if(m_bMove)
					{
						// Movement has ended, so the run effect goes away.
						if(m_trnfRunEff != null)
						{
							Destroy(m_trnfRunEff.gameObject);
						}
					}
					
					if(m_trgtSkMon != null && m_trgtSkMon.tag == STR_TARGET)
					{
						if(m_heroVO.SelectedSkillIndex > -1)
						{
                        CTPVPPlayer tp = m_trgtSkMon.GetComponent<CTPVPPlayer>();

							// The extra 1.0 beyond the chase stopping distance gives slack, so a
							// hero that stopped at the edge still counts as in range.
							if(Vector3.Distance(m_trgtSkMon.transform.position, v3MyPos) <= m_heroVO.SkillRange + tp.ReviseRange + 1.0f)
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
							// The skill selection was already cleared, so the skill target becomes
							// the normal target.
							m_trgtMon = m_trgtSkMon;
							m_trgtSkMon = null;
							
							m_bSkill = false;
						}
					}
					else if(m_trgtMon != null && m_trgtMon.tag == STR_TARGET)
					{
						CTPVPPlayer tp = m_trgtMon.GetComponent<CTPVPPlayer>();
						
						if(m_heroVO.AttackRange <= tp.Hero.AttackRange)
						{
							fCutRange = (tp.Hero.AttackRange + ReviseRange) * 1 / 3;
						}
						else
						{
							fCutRange = tp.Hero.AttackRange + ReviseRange;
						}
						
						// Attack begins within fCutRange + opponent ReviseRange + 1, while the
						// chase stops at fCutRange + ReviseRange; with fCutRange 2 and ReviseRange
						// r that is 3 + r against 2 + r.
						if(Vector3.Distance(m_trgtMon.transform.position, v3MyPos) <= fCutRange + tp.ReviseRange + 1.0f)
						{
							// Facing and animator flags are set only on the first frame of an
							// attack.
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
							
							if(m_trnfAtkEff != null)
							{
								Destroy(m_trnfAtkEff.gameObject);
							}
							
							m_animator.SetBool("IsAttack", m_bAttack);
							
							// Out of reach again: cancel the attack and chase.
							m_navMeshAgent.SetDestination(m_trgtMon.transform.position);
							m_navMeshAgent.stoppingDistance = fCutRange + tp.ReviseRange;
						}
					}
					else if(m_heroVO.SelectedSkillIndex > -1)
					{
						// A skill with no target (buffs and heals clear both targets) plays in
						// place; m_bSkill stops it from being triggered again every frame.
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
							
							if(m_trnfAtkEff != null)
							{
								Destroy(m_trnfAtkEff.gameObject);
							}
							
							m_animator.SetBool("IsAttack", m_bAttack);
						}
						
						// Idle after moving: GoNext is restarted so the hero looks for a new
						// target instead of standing still.
						if(m_bMove)
						{
	                         StartCoroutine("GoNext");
						}
						m_bMove = false;
						m_animator.SetBool("IsMove", m_bMove);
					}
				}
			}
			else
			{
				m_navMeshAgent.Stop(true);
			}
			
			// Cooldown accumulates even while frozen or dead.
			m_heroVO.AddSkillCoolTime(Time.deltaTime);
			
			AnimatorStateInfo state = m_animator.GetCurrentAnimatorStateInfo(0);
			// Attack animation speed is 1 + TotalBuffAttackSpeed, so a 0.25 buff plays it at
			// 1.25x; the run state also resyncs agent speed with MoveSpeed and scales by the move
			// buff; any other state plays at 1.0.
			if(state.nameHash == m_nAtkState)
			{
				m_animator.speed = 1.0f + m_heroVO.TotalBuffAttackSpeed;
			}
			else if(state.nameHash == m_nMvState)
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
	
	public void LateUpdate()
	{
		// Runs after movement so the HP bar, run effect and status text follow this object's x and
		// z while keeping their own height.
		Vector3 pp = transform.position;
		if(m_trnfHpBar != null)
		{
			m_trnfHpBar.transform.position = new Vector3(pp.x, m_trnfHpBar.position.y, pp.z);
			
			// Yaw is 0 when the "Main Camera" camera is enabled and -90 otherwise; the floating
			// text uses the same rule.
			if(GameObject.Find("Main Camera").GetComponent<Camera>().enabled)
			{
				m_trnfHpBar.transform.localEulerAngles = new Vector3(0.0f, 0.0f, 0.0f);
			}
			else
			{
				m_trnfHpBar.transform.localEulerAngles = new Vector3(0.0f, -90.0f, 0.0f);
			}
		}
		
		if(m_trnfRunEff != null)
		{
			m_trnfRunEff.transform.position = new Vector3(pp.x, m_trnfRunEff.position.y, pp.z);
		}
		
		if(m_trnfTxt != null)
		{
			// Text height is recomputed from "pos_top" + 1 every frame, so it tracks the model's
			// animation.
			m_trnfTxt.position = new Vector3(pp.x, m_trnfChar.Find("pos_top").position.y + 1.0f, pp.z);
			
			if(GameObject.Find("Main Camera").GetComponent<Camera>().enabled)
			{
				m_trnfTxt.transform.localEulerAngles = new Vector3(0.0f, 0.0f, 0.0f);
			}
			else
			{
				m_trnfTxt.transform.localEulerAngles = new Vector3(0.0f, -90.0f, 0.0f);
			}
		}
	}
	
	private void AttackMonster(string sTyp, GameObject gmObj, float fRng)
	{
		// "A" sets the normal target and any other value the skill target. Within fRng plus the
		// target's ReviseRange the hero stops and faces it; otherwise it paths there with stopping
		// distance fRng alone, without the ReviseRange margin.
		if(sTyp == "A")
		{
			TargetMonster = gmObj;
		}
		else
		{
			m_trgtSkMon = gmObj;
		}
		
		CTPVPPlayer cc = gmObj.GetComponent<CTPVPPlayer>();
		
		if(Vector3.Distance(gmObj.transform.position, transform.position) <= fRng + cc.ReviseRange)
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
	
	// 일정시간마다 스킬 사용
	private IEnumerator PlayAutoSkill()
	{
		// Every 0.5 to 1.5 seconds, if active, tries to select a skill. The first active round
		// picks one index with int Random.Range, which excludes the upper bound (0 to Count-1).
		// Later rounds offer every index in order; since UseAutoSkill returns once a skill stays
		// selected, the first index that passes its checks wins the round. FinishAction, death or
		// a Hero change stop this loop by name.
		while(true)
		{
			float fRnd = Random.Range(0.5f, 1.5f);
			yield return new WaitForSeconds(fRnd);
			
			if(!m_bDead && !m_bFinish && !m_bStop)
			{
				if(m_bStart)
				{
	                int nRnd = Random.Range(0, m_heroVO.SkillList.Count);
					m_bStart = false;
					this.UseAutoSkill(nRnd);
				}
				else
				{
					for( int i = 0; i < m_heroVO.SkillList.Count; i++)
					{
						this.UseAutoSkill(i);
					}
				}
			}
		}
	}
	
	// 사용할 스킬 찾기
	private void UseAutoSkill(int nIdx)
	{
		// Selects skill nIdx for Update to play, or leaves SelectedSkillIndex at -1. Nothing
		// changes while another skill is selected. The index is written before the cooldown and
		// type checks and reset to -1 on each path that rejects it.
		if(m_heroVO.SelectedSkillIndex != -1)
		{
			return;
		}
				
		// Clears the animator's skill parameter and m_bSkill so a new skill can be triggered.
		m_animator.SetInteger("SkillIdx", -1);
		m_bSkill = false;
		                
		if(m_heroVO.SkillList[nIdx].skillType == "H")
		{
			// Heals are skipped when they would overshoot max HP: max 1000 with skillAttackPoint
			// 0.3 heals 300, so at 800 current HP (1100 > 1000) it waits.
			float fDmg = m_heroVO.HealthPoint * m_heroVO.SkillList[nIdx].skillAttackPoint;
			if(m_heroVO.CurrentHealthPoint + fDmg > m_heroVO.HealthPoint)
			{
                return;
			}
		}
		
		m_heroVO.SelectedSkillIndex = nIdx;
		
		if(m_heroVO.SkillCoolTime >= m_heroVO.SkillCoolDownTime)
		{
			if(m_heroVO.SkillType == "B")
			{
				// Buffs only go ahead for stats D, A, S or C; the hero then drops both targets and
				// halts so Update plays the skill in place.
				bool bBuff = false;

					switch(m_heroVO.Stat)
					{
					case "D":
						bBuff = true;
						break;
					case "A":
						bBuff = true;
						break;
					case "S":
						bBuff = true;
						break;
					case "C":
						bBuff = true;
						break;
						
					default:
						bBuff = false;
						break;
					}
				
				if(bBuff)
				{
					m_trgtMon = null;
					m_trgtSkMon = null;
					
					m_navMeshAgent.Stop(true);
				}
				else
				{
					m_heroVO.SelectedSkillIndex = -1;
				}
			}
			else if(m_heroVO.SkillType == "H")
			{
				m_trgtMon = null;
				m_trgtSkMon = null;
				
				m_navMeshAgent.Stop(true);
			}
			else if(m_heroVO.SkillType == "A" || m_heroVO.SkillType == "T" || m_heroVO.SkillType == "S" || m_heroVO.SkillType == "D" )
			{
				// Attack-type skills reuse the normal target only when it is tagged "Monster";
				// otherwise the nearest "Player" is taken. With no opponent the selection is
				// undone and GoNext retargets.
				GameObject gmObj = null;
				if(m_trgtMon == null || m_trgtMon.tag != "Monster")
				{
					gmObj = GetMinDistMonster();
				}
				else
				{
					gmObj = m_trgtMon;
				}
				
				if(gmObj != null)
				{						
					m_bAttack = false;
					
					if(m_trnfAtkEff != null)
					{
						Destroy(m_trnfAtkEff.gameObject);
					}
										
					AttackMonster("S", gmObj, m_heroVO.SkillRange);
				}
				else
				{
					m_heroVO.SelectedSkillIndex = -1;
					StartCoroutine("GoNext");
				}
			}
		}
		else
		{
			m_heroVO.SelectedSkillIndex = -1;
		}
	}
	
	private GameObject GetMinDistMonster()
	{
		// Linear scan of "Player" objects for the one closest to this object, starting from a
		// large minimum. Because the test is <=, a later object wins a tie. Returns null when none
		// exist.
		GameObject[] gmObjs = GameObject.FindGameObjectsWithTag(STR_TARGET);
		GameObject retGm = null;
		float fDistMin = 10000000.0f;
		
		foreach(GameObject gmObj in gmObjs)
		{
			if(gmObj.tag == STR_TARGET)
			{
				float fDist = Vector3.Distance(transform.position, gmObj.transform.position);
				if(fDist <= fDistMin)
				{
					retGm = gmObj;
					fDistMin = fDist;
				}
			}
		}
		
		return retGm;
	}
	
	private void TextEffect(string sTxt)
	{
		// Shows one floating status text above the model, replacing any previous one; it lives 3
		// seconds and LateUpdate keeps it above "pos_top". sTxt uses NGUI colour tags such as
		// [FF3C00]...[-].
		if(m_trnfTxt != null)
		{
			Destroy(m_trnfTxt.gameObject);
		}
		UILabel lblTxt = m_trnfTxtPrf.Find("Label").GetComponent<UILabel>();
		// The label is written on the prefab itself before cloning, so the clone carries this text
		// and styling.
		lblTxt.text = sTxt;
		lblTxt.effectStyle = UILabel.Effect.Outline;
		lblTxt.effectColor = new Color(255, 255, 255); 
		lblTxt.effectDistance = new Vector2(2.0f, 2.0f);
		m_trnfTxt = Instantiate(m_trnfTxtPrf, m_trnfChar.Find("pos_top").position, Quaternion.identity) as Transform;
		m_trnfTxt.position = new Vector3(m_trnfChar.position.x, m_trnfChar.Find("pos_top").position.y + 1.0f, m_trnfChar.position.z);
		
		Destroy(m_trnfTxt.gameObject, 3.0f);
	}

	private void HealEffect(float fHeal)
	{
		// Floating heal number: the prefab label is set first, then cloned, turned like the HP
		// bar, and tweened from 0.5 to 4.5 units above "pos_top" before removal at 1.6 s.
		m_trnfHealPrf.Find("Label").GetComponent<UILabel>().text = fHeal.ToString();
		
		Transform trnfn = Instantiate(m_trnfHealPrf, m_trnfChar.Find("pos_top").position, Quaternion.identity) as Transform;
		if(GameObject.Find("Main Camera").GetComponent<Camera>().enabled)
		{
			trnfn.localEulerAngles = new Vector3(0.0f, 0.0f, 0.0f);
		}
		else
		{
			trnfn.localEulerAngles = new Vector3(0.0f, -90.0f, 0.0f);
		}
		trnfn.position = new Vector3(m_trnfChar.position.x, m_trnfChar.Find("pos_top").position.y + 0.5f, m_trnfChar.position.z);
		TweenPosition twnPos =  trnfn.GetComponent<TweenPosition>();
		twnPos.from = m_trnfChar.Find("pos_top").position + Vector3.up * 0.5f;
		twnPos.to = m_trnfChar.Find("pos_top").position + Vector3.up * 4.5f;
		Destroy(trnfn.gameObject, 1.6f);
	}
	

	
	private void DamageEffect(float fDmg)
	{
		// The damage prefab is shared with DamageCriticalEffect, which sets it to 0.05, so each
		// method must set its own scale before cloning.
		m_trnfDmgPrf.localScale = new Vector3(0.02f, 0.02f, 1.0f);
		
		UILabel lblDmg = m_trnfDmgPrf.Find("Label").GetComponent<UILabel>();
		lblDmg.text = fDmg.ToString();
		lblDmg.color = Color.yellow;			
		lblDmg.effectColor = Color.black;
		lblDmg.effectDistance = new Vector2(1.0f, 1.0f);
		// The yellow number rises from 1 to 4 units above "pos_top" and is destroyed after 0.8 s.
		Transform trnfn = Instantiate(m_trnfDmgPrf, m_trnfChar.Find("pos_top").position + Vector3.up, Quaternion.identity) as Transform;
		trnfn.position = new Vector3(m_trnfChar.position.x, m_trnfChar.Find("pos_top").position.y + 1.0f, m_trnfChar.position.z);
		TweenPosition twnPos =  trnfn.GetComponent<TweenPosition>();
		twnPos.from = m_trnfChar.Find("pos_top").position + Vector3.up * 1.0f;
		twnPos.to = m_trnfChar.Find("pos_top").position + Vector3.up * 4.0f;
			
		TweenAlpha twnAlpha =  lblDmg.transform.GetComponent<TweenAlpha>();
		twnAlpha.duration = 1.0f;
			
		Destroy(trnfn.gameObject, 0.8f);
	}
	
	private void DamageCriticalEffect(float fDmg)
	{
		// Critical variant: a larger gold number that stays put (position tween disabled) and
		// shrinks from 0.05 to 0.015 scale, destroyed after 1 s.
		m_trnfDmgPrf.localScale = new Vector3(0.05f, 0.05f, 1.0f);
		
		UILabel lblDmg = m_trnfDmgPrf.Find("Label").GetComponent<UILabel>();
		lblDmg.text = fDmg.ToString();
		lblDmg.color = new Color(255.0f / 255.0f, 208.0f / 255.0f, 0.0f);				
		lblDmg.effectColor = Color.black;
		lblDmg.effectDistance = new Vector2(1.0f, 1.0f);
		Transform trnfn = Instantiate(m_trnfDmgPrf, m_trnfChar.Find("pos_top").position + Vector3.up, Quaternion.identity) as Transform;
			trnfn.position = new Vector3(m_trnfChar.position.x, m_trnfChar.Find("pos_top").position.y + 1.0f, m_trnfChar.position.z);
			
			TweenAlpha twnAlpha =  lblDmg.transform.GetComponent<TweenAlpha>();
			twnAlpha.duration = 1.2f;
			
			TweenScale twnScale =  trnfn.GetComponent<TweenScale>();
			twnScale.from = new Vector3(0.05f, 0.05f, 1.0f);
			twnScale.to = new Vector3(0.015f, 0.015f, 1.0f);

			TweenPosition twnPos =  trnfn.GetComponent<TweenPosition>();
			twnPos.enabled = false; 
			
			Destroy(trnfn.gameObject, 1.0f);
	}

	public void StopAttack()
	{
		// Drops both targets and the attack animation. AnimationEndHandler uses this when a skill
		// ends without a live target. While alive and unfinished it also clears the skill choice
		// and lets GoNext pick a new target.
		m_trgtMon = null;
		m_trgtSkMon = null;
		m_bAttack = false;
		m_animator.SetBool("IsAttack", m_bAttack);
		
		if(m_trnfAtkEff != null)
		{
			Destroy(m_trnfAtkEff.gameObject);
		}
		
		if(!m_bFinish && !m_bDead)
		{
			m_heroVO.SelectedSkillIndex = -1;
			
			if(m_heroVO.SelectedSkillIndex == -1)
			{
				StartCoroutine("GoNext");
			}
		}
	}
	
	public void Damaged(GameObject gmObjMon)
	{
		// Applies one normal hit from gmObjMon, ignored unless it is tagged "Player". Order:
		// critical roll with knock-back, defence reduction, attribute bonus, HP loss, damage
		// number, attacker's buff gauge, red flash, then DamageProcess.
		if(gmObjMon.tag == STR_TARGET)
		{
			CTPVPPlayer cc = gmObjMon.GetComponent<CTPVPPlayer>();
			float fDmg = (float)cc.Hero.AttackPoint;
			
			bool bCrt = false;

			// A float in [1, 100] is compared with CriticalRatio * 100; ratio 0.2 hits when the
			// roll is at most 20, about 19 in 99.
			if(Random.Range(1.0f, 100.0f) <= (float)cc.Hero.CriticalRatio * 100.0f)
			{
				fDmg *= 2.0f;
				bCrt = true;
				
				Transform trnfCritical = Instantiate(m_heroVO.CriticalEffect, this.transform.position, this.transform.rotation) as Transform;
				Destroy(trnfCritical.gameObject, 1);
				
				PlaySoundHandler(60);
				
				Camera.main.SendMessage("OnShakeCamera");

				// Critical knock-back moves 2 units behind only if the navmesh path there is
				// complete, else tries 1 unit; if neither is reachable there is no knock-back.
				NavMeshPath path = new NavMeshPath();
				Vector3 v3 = transform.TransformPoint(Vector3.back * 2.0f);
				m_navMeshAgent.CalculatePath(v3, path);
				TweenPosition twnPosKnock =  transform.GetComponent<TweenPosition>();
				twnPosKnock.from =  transform.position;
				if(path.status == NavMeshPathStatus.PathComplete)
				{
					twnPosKnock.to = v3;
					twnPosKnock.duration = 0.3f;
					twnPosKnock.ResetToBeginning();
					twnPosKnock.enabled = true;
				}
				else
				{
					path = new NavMeshPath();
					v3 = transform.TransformPoint(Vector3.back * 1.0f);
					m_navMeshAgent.CalculatePath(v3, path);
					if(path.status == NavMeshPathStatus.PathComplete)
					{
						twnPosKnock.to = v3;
						twnPosKnock.duration = 0.3f;
						twnPosKnock.ResetToBeginning();
						twnPosKnock.enabled = true;
					}
				}
			}
			else
			{
				if( cc.Hero.AttackedEffect != null)
				{
					Transform trnfPosDmg = m_trnfChar.Find("pos_damage");
					Transform trnfDmgEff = Instantiate(cc.Hero.AttackedEffect, trnfPosDmg.position, trnfPosDmg.rotation) as Transform;
					Destroy(trnfDmgEff.gameObject, 1.0f);
				}
			
				// Int Random.Range(0, 10) yields 0 to 9, so a normal hit has a 1 in 10 chance of
				// the 2-unit knock-back, with no 1-unit fallback.
				int nRnd = Random.Range(0, 10);
				if(nRnd < 1)
				{
					NavMeshPath path = new NavMeshPath();
					Vector3 v3 = transform.TransformPoint(Vector3.back * 2.0f);
					m_navMeshAgent.CalculatePath(v3, path);
					TweenPosition twnPosKnock =  transform.GetComponent<TweenPosition>();
					twnPosKnock.from =  transform.position;
					if(path.status == NavMeshPathStatus.PathComplete)
					{
						twnPosKnock.to = v3;
						twnPosKnock.duration = 0.3f;
						twnPosKnock.ResetToBeginning();
						twnPosKnock.enabled = true;
					}
				}
			}
			
			float fDef = m_heroVO.DefencePoint;
			// Defence reduction: damage * K / (K + def), where K = 1000 + 20 * EnchantLevel.
			// Damage 100, enchant 5, defence 100: K 1100, 100 * 1100 / 1200 = 91.67, rounded up to
			// 92.
			int nFinalDmg = (int)Mathf.Ceil(fDmg * ((1000.0f + 20.0f * m_heroVO.EnchantLevel) / ((1000.0f + 20.0f * m_heroVO.EnchantLevel) + fDef)));
			
			// Attribute advantage: when (attacker attribute + 2) mod 5 equals this hero's, damage
			// grows by 10% and is truncated; attacker 4 against defender 1 turns 92 into 101.
			if((cc.Hero.AttributeType + 2) % 5 == m_heroVO.AttributeType)
			{
				nFinalDmg = (int)(nFinalDmg * 1.1f);
			}
			
			if( cc.Hero.AttackedSoundEffect != null )
			{
				audio.PlayOneShot(cc.Hero.AttackedSoundEffect);
			}
			
			m_heroVO.AddHealthPoint (-nFinalDmg);
            
			if(bCrt)
			{
                DamageCriticalEffect(nFinalDmg);
				// The attacker's gauge gains (24 / attackCount) / 50 per critical and half that
				// per normal hit, so attackCount 4 gives 0.12 and 0.06 (17 normal hits fill it).
				// No gain while the attacker's wing is active.
				if(!cc.UseSevenSkill)
				{
					cc.Hero.BuffGauge += (24f / cc.Hero.Character.attackCount) * 1 / 50.0f;
				}
			}
			else
			{
                DamageEffect(nFinalDmg);
				if(!cc.UseSevenSkill)
				{
					cc.Hero.BuffGauge += (12f / cc.Hero.Character.attackCount) * 1 / 50.0f;
				}
			}
			
			// Once the attacker's gauge reaches 1 its wing skill starts.
			if(cc.Hero.BuffGauge >= 1.0f)
			{
				cc.SetWing();
			}
			
			// Red flash: the original shader is remembered only when not already flashing, so
			// overlapping hits within 0.2 s do not store the flash shader as the original.
			string sEff = "Self-Illumin/Diffuse";
			SkinnedMeshRenderer mesh = m_trnfChar.GetComponentInChildren<SkinnedMeshRenderer>();
			if(mesh.material.shader.name != sEff)
			{
				m_shaderOld = mesh.material.shader;
			}
			
			Shader shderEff = Shader.Find(sEff);
            mesh.material.shader = shderEff;
            if(mesh.material.HasProperty("_Color") == true)
			{
				mesh.material.SetColor("_Color", new Color(1.0f, 0.0f, 0.0f, 1.0f));
			}

			StartCoroutine("RestoreShader");

			DamageProcess();
		}
	}

	private IEnumerator RestoreShader()
	{
		// After 0.2 s the flash ends: the remembered shader returns and _Color goes back to white.
		yield return new WaitForSeconds(0.2f);

		SkinnedMeshRenderer mesh = m_trnfChar.GetComponentInChildren<SkinnedMeshRenderer>();

		mesh.material.shader = m_shaderOld;
		if(mesh.material.HasProperty("_Color") == true)
		{
			mesh.material.SetColor("_Color", new Color(1.0f, 1.0f, 1.0f, 1.0f));
		}
	}
	
	private void Damaged2(CTPVPPlayer mon)
	{
		
		float fDef = m_heroVO.DefencePoint;
		int nDmg = (int)Mathf.Ceil(mon.Hero.AttackPoint * ((1000.0f + 20.0f * m_heroVO.EnchantLevel) / ((1000.0f + 20.0f * m_heroVO.EnchantLevel) + fDef)));
		
		m_heroVO.AddHealthPoint(-nDmg);
		DamageEffect(nDmg);
		audio.PlayOneShot(mon.Hero.AttackedSoundEffect);
		
		DamageProcess();
	}
	
	public void StopAndFinish()
	{
		// Ends this hero from outside: zeroes both its own and the team HP bar, plays the death
		// voice (sound code 4), sets the dead flags and halts the agent.
		UISlider slider = null;
		if(m_trnfHpBar != null)
		{
			slider = m_trnfHpBar.Find("Progress Bar").GetComponent<UISlider>();
		}
		if(m_trnfHpBar != null)
		{
			m_slider.value = slider.value = 0.0f;
			slider.alpha = 0.0f;
		}

		PlaySoundHandler(4);
		
        m_bDead = true;
        m_animator.SetBool("IsDead", m_bDead);

		m_navMeshAgent.Stop(true);
	}

	public void Reset()
	{
		// Returns the flags to their pre-match state; m_bStop goes back to true so Update stays
		// idle until StartPlayGame, and the HP bar shows the current ratio.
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
			slider.value = m_heroVO.CurrentHealthRatio;
			slider.alpha = 1.0f;
		}
	}
	
	public void Finish()
	{
	}
	
	public void FinishAction()
	{
		// End-of-match pose at x = slot - 2 (slot 0 at -2, slot 4 at 2), z 22; the hero faces the
		// camera after 0.2 s, all debuffs are cleared and auto skills stop.
		transform.localPosition = new Vector3(m_nSlot - 2, 2.8f, 22.0f);
		StartCoroutine("SummonCeremony");
		RemoveDebuff();
		m_navMeshAgent.Stop(true);
		StopCoroutine("PlayAutoSkill");
	}
	
	private IEnumerator SummonCeremony()
	{
		// The short wait comes before turning; the target keeps this object's own height, so the
		// hero only turns horizontally.
		yield return new WaitForSeconds(0.2f);
		
		transform.LookAt(new Vector3(Camera.main.transform.position.x, transform.position.y, Camera.main.transform.position.z));
	}
	
	private void RemoveDebuff()
	{
		// Cancels every status effect and zeroes its counters, so the next damage-over-time
		// application starts a new coroutine. Used on death and in FinishAction.
		m_nPosnCnt = 0;
		m_nPosnDmg = 0;
		
		m_nBldCnt = 0;
		m_nBldDmg = 0;
		
		m_nFireCnt = 0;
		m_nFireDmg = 0;
		
		// Name-based StopCoroutine works here because these coroutines are all started with the
		// string overload.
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

		// Clearing m_bStop here releases any crowd-control freeze together with the cancelled
		// timers.
		m_bStop = false;
		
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
		
		m_heroVO.DebuffAttack = 0.0f;
		m_heroVO.DebuffDefense = 0.0f;
		m_heroVO.DebuffAttackSpeed = 0.0f;
	}
	
	private void DamageProcess()
	{
		// Common step after any damage. At 0 HP or below it runs the death path once, guarded by
		// m_bDead; otherwise it refreshes the bars and may push the hero back.
		UISlider slider = null;
		if( m_trnfHpBar != null )
		{
			slider = m_trnfHpBar.Find("Progress Bar").GetComponent<UISlider>();
		}
		
		if(!m_bDead)
		{

			if( m_heroVO.CurrentHealthPoint <= 0.0f )
			{
				// Clearing the "Monster" tag set in Init makes AnimationEffectHandler ignore
				// further animation events.
				gameObject.tag = "Untagged";
				
				RemoveDebuff();

				StopCoroutine("StopSevenSkill");
				if(m_bUseSevenSkill)
				{
					m_heroVO.RemoveSevenSkill();
					m_bUseSevenSkill = false;
				}
				// Wings are hidden and parented back to this root, as in StopSevenSkill, so they
				// outlive the model.
				m_trnfWingEff1.gameObject.SetActive(false);
				m_trnfWingEff2.gameObject.SetActive(false);
				m_trnfWingEff1.parent = transform;
				m_trnfWingEff2.parent = transform;
				StopCoroutine("StartSkillAttack");
				
				if(m_trnfHpBar != null)
				{
					slider.alpha = 0.0f;
				}
				m_trnfHpBar.gameObject.SetActive(false);
				
				PlaySoundHandler(4);
				
		        m_bDead = true;
		        m_animator.SetBool("IsDead", m_bDead);

				m_navMeshAgent.Stop(true);
				
				// Each player whose normal or skill target is this object gets StopAttack so it
				// can retarget.
				GameObject[] gmObjs = GameObject.FindGameObjectsWithTag(STR_TARGET);
				for( int z = 0; z < gmObjs.Length; z++)
				{
					CTPVPPlayer cp = gmObjs[z].GetComponent<CTPVPPlayer>();
					
					if(cp.TargetMonster == this.gameObject || cp.SkillTargetMonster == this.gameObject)
					{
						gmObjs[z].SendMessage("StopAttack");
					}
				}
				
				StopCoroutine("PlayAutoSkill");
				
				Camera.main.GetComponent<CameraSmooth>().RemoveTransform(transform);
				
				CTeamPvpStage mStage = GameObject.Find("Stage").GetComponent<CTeamPvpStage>();
				// Reports the outcome with this slot to the stage.
				mStage.AddGameResult(false, m_nSlot);
			}
			else
			{
				if(m_trnfHpBar != null)
				{
					slider.value = m_heroVO.CurrentHealthRatio;
					
					CTeamPvpStage mStg = GameObject.Find("Stage").GetComponent<CTeamPvpStage>();
					// Team bar = stage's current enemy HP / maximum enemy HP.
					m_slider.value = mStg.CurrentEnemyHp / mStg.MaxEnemyHp;
				}
				
				// Spacing push against the first object found with tag "Player", which need not be
				// the attacker. fCut follows Update's rule; when the gap to fCut exceeds 0.4 and
				// the hero is not frozen, it faces that player and tweens back by the gap over 0.2
				// s. fCut 2 at distance 1.2 pushes back 0.8.
				GameObject gmObjMon = GameObject.FindWithTag(STR_TARGET);
				if(gmObjMon != null)
				{
					Transform trnfMon = gmObjMon.transform;
					CTPVPPlayer mon = trnfMon.GetComponent<CTPVPPlayer>();
					
					float fCut = m_heroVO.AttackRange;
					if(m_heroVO.AttackRange <= mon.Hero.AttackRange)
					{
						fCut = (mon.Hero.AttackRange + ReviseRange) * 1 / 3;
					}
					else
					{
						fCut = mon.Hero.AttackRange + ReviseRange;
					}
					
                    float fNeedDist = Vector3.Distance(trnfMon.position, transform.position);
					float fDist = fCut - fNeedDist;
					
					
					if(fDist > 0.4f && !m_bStop)
					{	
						transform.LookAt(trnfMon);
						
						TweenPosition twnPosKnock =  transform.GetComponent<TweenPosition>();
						twnPosKnock.from =  transform.position;
						twnPosKnock.to = transform.TransformPoint(Vector3.back * fDist / 1.0f);
						twnPosKnock.duration = 0.2f;
						twnPosKnock.ResetToBeginning();
						twnPosKnock.enabled = true;
					}
				}
			}
		}
	}
	
	public void SkillDamaged(SkillAttackObject sklAtkObj)
	{
		// Applies a skill hit from a "Player" object, then the skill's extra effect by type: D a
		// timed stat debuff, T damage over time, S crowd control. DamageProcess runs before the
		// extra effect, and the red flash comes last.
		if(sklAtkObj.gmObject.tag == STR_TARGET)
		{
			CTPVPPlayer cc = sklAtkObj.gmObject.GetComponent<CTPVPPlayer>();
			
			Transform trnfPosDmg = m_trnfChar.Find("pos_damage");
			
			int nDelay = 2;
			if(sklAtkObj.skillVO.skillAttackedEffectPrefab != null)
			{
				Transform trnfDmgEff = Instantiate(sklAtkObj.skillVO.skillAttackedEffectPrefab, trnfPosDmg.position, trnfPosDmg.rotation) as Transform;
				Destroy( trnfDmgEff.gameObject, 3.0f);
			}
			if(sklAtkObj.skillVO.skillGeneralAttackedEffectPrefab != null)
			{
				Transform trnfDmgEff = Instantiate(sklAtkObj.skillVO.skillGeneralAttackedEffectPrefab, trnfPosDmg.position, trnfPosDmg.rotation) as Transform;
				Destroy( trnfDmgEff.gameObject, nDelay);
			}
			
          	// Same defence factor as Damaged, applied to AttackTotalPoint times the skill ratio.
          	int nDmg = (int)Mathf.Ceil(cc.Hero.AttackTotalPoint * sklAtkObj.skillVO.skillAttackPoint * ((1000.0f + 20.0f * m_heroVO.EnchantLevel) / ((1000.0f + 20.0f * m_heroVO.EnchantLevel) + m_heroVO.DefencePoint)));
			
			// When the result rounds up to 0, 1 damage is dealt instead.
			if(nDmg == 0)
			{
				nDmg = 1;
			}
			
			if((cc.Hero.AttributeType + 2) % 5 == m_heroVO.AttributeType)
			{
				nDmg = (int)(nDmg * 1.1f);
			}
			
			audio.PlayOneShot(sklAtkObj.skillVO.skillAttackedSoundEffect);
			
			m_heroVO.AddHealthPoint(-nDmg);
			DamageEffect(nDmg);
			
			DamageProcess();
			
			if(sklAtkObj.skillVO.skillType == "D")
			{
				if(sklAtkObj.skillVO.stat == "A")
				{
					// The running timer is stopped first so the new effectTime replaces it instead
					// of an older timer clearing the debuff early.
					StopCoroutine("StartDebuffAttack");
					
					m_heroVO.DebuffAttack = sklAtkObj.skillVO.incRatio;
					
					m_trnfDebufAtk = Instantiate(sklAtkObj.skillVO.DebuffEffect, transform.position, transform.rotation) as Transform;
					m_trnfDebufAtk.parent = m_trnfChar;
					Destroy(m_trnfDebufAtk.gameObject, sklAtkObj.skillVO.effectTime);
					
					TextEffect("[FF3C00]" + "Atk Down" + "[-]");
					
					m_nDebufAtkTm = sklAtkObj.skillVO.effectTime;
					StartCoroutine("StartDebuffAttack");
				}
				else if(sklAtkObj.skillVO.stat == "D")
				{
					StopCoroutine("StartDebuffDefense");
					
					m_heroVO.DebuffDefense = sklAtkObj.skillVO.incRatio;
					
					m_trnfDebufDef = Instantiate(sklAtkObj.skillVO.DebuffEffect, transform.position, transform.rotation) as Transform;
					m_trnfDebufDef.parent = m_trnfChar;
					Destroy(m_trnfDebufDef.gameObject, sklAtkObj.skillVO.effectTime);
					
					TextEffect("[FF3C00]" + "Def Down" + "[-]");
					
					m_nDebufDefTm = sklAtkObj.skillVO.effectTime;
					StartCoroutine("StartDebuffDefense");
				}
				else if(sklAtkObj.skillVO.stat == "S")
				{
					StopCoroutine("StartDebuffAttackSpeed");
					
					m_heroVO.DebuffAttackSpeed = sklAtkObj.skillVO.incRatio;
					
					m_trnfDebufAtkSpd = Instantiate(sklAtkObj.skillVO.DebuffEffect, transform.position, transform.rotation) as Transform;
					m_trnfDebufAtkSpd.parent = m_trnfChar;
					Destroy(m_trnfDebufAtkSpd.gameObject, sklAtkObj.skillVO.effectTime);
					
					TextEffect("[FF3C00]" + "Atk Spd Down" + "[-]");
					
					m_nDebufAtkSpdTm = sklAtkObj.skillVO.effectTime;
					StartCoroutine("StartDebuffAttackSpeed");
				}
			}
			else if(sklAtkObj.skillVO.skillType == "T")
			{
				if(sklAtkObj.skillVO.stat == "P")
				{
					// Ticks = effectTime / 0.5 and per-tick damage = ceil(AttackTotalPoint *
					// incRatio / ticks): effectTime 3, AttackTotalPoint 200, incRatio 0.3 gives 6
					// ticks of 10. Reapplying while active only overwrites both values, refreshing
					// the duration; the coroutine starts only when the old count was 0.
					int nOld = m_nPosnCnt;
					m_nPosnCnt = (int)(sklAtkObj.skillVO.effectTime / 0.5);
					m_nPosnDmg = (int)Mathf.Ceil(cc.Hero.AttackTotalPoint * sklAtkObj.skillVO.incRatio / m_nPosnCnt);
					
					if(nOld == 0)
					{
						StartCoroutine("ProcessPoison");
					}
					
					if(m_trnfPosn == null)
					{
						m_trnfPosn = Instantiate(sklAtkObj.skillVO.DebuffEffect, transform.position, transform.rotation) as Transform;
						m_trnfPosn.parent = m_trnfChar;
					}
					
					TextEffect("[FF3C00]" + "中毒" + "[-]");
				}
				else if(sklAtkObj.skillVO.stat == "B")
				{
					int nOld = m_nBldCnt;
					m_nBldCnt = (int)(sklAtkObj.skillVO.effectTime / 0.5);
					m_nBldDmg = (int)Mathf.Ceil(cc.Hero.AttackTotalPoint * sklAtkObj.skillVO.incRatio / m_nBldCnt);
					
					if(nOld == 0)
					{
						StartCoroutine("ProcessBlood");
					}
					
					if(m_trnfBld == null)
					{
						m_trnfBld = Instantiate(sklAtkObj.skillVO.DebuffEffect, transform.position, transform.rotation) as Transform;
						m_trnfBld.parent = m_trnfChar;
					}
					
					TextEffect("[FF3C00]" + "出血" + "[-]");
				}
				else if(sklAtkObj.skillVO.stat == "F")
				{
					int nOld = m_nFireCnt;
					m_nFireCnt = (int)(sklAtkObj.skillVO.effectTime / 0.5);
					m_nFireDmg = (int)Mathf.Ceil(cc.Hero.AttackTotalPoint * sklAtkObj.skillVO.incRatio / m_nFireCnt);
					
					if(nOld == 0)
					{
						StartCoroutine("ProcessFire");
					}
					
					if(m_trnfFire == null)
					{
						m_trnfFire = Instantiate(sklAtkObj.skillVO.DebuffEffect, transform.position, transform.rotation) as Transform;
						m_trnfFire.parent = m_trnfChar;
					}
					
					TextEffect("[FF3C00]" + "火傷" + "[-]");
				}
			}
			else if(sklAtkObj.skillVO.skillType == "S")
			{
				// Crowd control freezes the hero via m_bStop; each application starts its own
				// timer and increments its counter, while the visual is created only once.
				m_bStop = true;
				
				Transform trnfPosTop = m_trnfChar.Find("pos_top");
				
				if(sklAtkObj.skillVO.stat == "S")
				{
					if(m_trnfStun == null)
					{
						m_trnfStun = Instantiate(sklAtkObj.skillVO.DebuffEffect, new Vector3(trnfPosTop.position.x, trnfPosTop.position.y + 0.5f, trnfPosTop.position.z), transform.rotation) as Transform;
						m_trnfStun.parent = m_trnfChar;
					}
					
					StartCoroutine("ProcessStun", (int)sklAtkObj.skillVO.effectTime);
					m_nStunCnt++;
					
					TextEffect("[FF3C00]" + "気絶" + "[-]");
				}
				else if(sklAtkObj.skillVO.stat == "I")
				{
					if(m_trnfIce == null)
					{
						m_trnfIce = Instantiate(sklAtkObj.skillVO.DebuffEffect, transform.position, transform.rotation) as Transform;
						m_trnfIce.parent = m_trnfChar;
					}
					
					StartCoroutine("ProcessIce", (int)sklAtkObj.skillVO.effectTime);
					m_nIceCnt++;
					
					TextEffect("[FF3C00]" + "凍結" + "[-]");
				}
				else if(sklAtkObj.skillVO.stat == "P")
				{
					if(m_trnfPanic == null)
					{
						m_trnfPanic = Instantiate(sklAtkObj.skillVO.DebuffEffect, transform.position, transform.rotation) as Transform;
						m_trnfPanic.parent = m_trnfChar;
					}
					
					StartCoroutine("ProcessPanic", (int)sklAtkObj.skillVO.effectTime);
					m_nPanicCnt++;
					
					TextEffect("[FF3C00]" + "恐怖" + "[-]");
				}
				else if(sklAtkObj.skillVO.stat == "L")
				{
					if(m_trnfElcStk == null)
					{
						m_trnfElcStk = Instantiate(sklAtkObj.skillVO.DebuffEffect, m_trnfChar.Find("pos_middle").position, transform.rotation) as Transform;
						m_trnfElcStk.parent = m_trnfChar.Find("pos_middle");
					}
					
					StartCoroutine("ProcessEShock", (int)sklAtkObj.skillVO.effectTime);
					m_nEShkCnt++;
					
					TextEffect("[FF3C00]" + "感電" + "[-]");
				}
				
				// Halts the agent and clears the animation flags so the hero stands still while
				// frozen.
				m_navMeshAgent.Stop(true);

				m_bMove = false;
				m_bAttack = false;
			
				if(m_trnfAtkEff != null)
				{
					Destroy(m_trnfAtkEff.gameObject);
				}
			
				m_bDamage = false;

				m_animator.SetBool("IsMove", m_bMove);
				m_animator.SetBool("IsAttack", m_bAttack);
				m_animator.SetBool("IsDamage", m_bDamage);
			}

			string sEff = "Self-Illumin/Diffuse";
			SkinnedMeshRenderer mesh = m_trnfChar.GetComponentInChildren<SkinnedMeshRenderer>();
			if(mesh.material.shader.name != sEff)
			{
				m_shaderOld = mesh.material.shader;
			}
			
			Shader shderEff = Shader.Find(sEff);
            mesh.material.shader = shderEff;
            if(mesh.material.HasProperty("_Color") == true)
			{
				mesh.material.SetColor("_Color", new Color(1.0f, 0.0f, 0.0f, 1.0f));
			}

			StartCoroutine("RestoreShader");
		}
	}
	
	private IEnumerator ProcessPoison()
	{
		// Every 0.5 s decrements the count and deals m_nPosnDmg while the count is 0 or more. When
		// the count is 0 at the loop top, the visual is destroyed immediately, damage is zeroed
		// and the loop ends. With 6 ticks that is 6 hits over 3 s.
		while(true)
		{
			if(m_nPosnCnt == 0)
			{
				if(m_trnfPosn != null)
				{
					DestroyImmediate(m_trnfPosn.gameObject);
				}
				
				m_nPosnDmg = 0;
				break;
			}
			
			yield return new WaitForSeconds(0.5f);
			
			--m_nPosnCnt;
			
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
		// Bleeding works like ProcessPoison with its own count, damage and visual.
		while(true)
		{
			if(m_nBldCnt == 0)
			{
				if(m_trnfBld != null)
				{
					DestroyImmediate(m_trnfBld.gameObject);
				}
				
				m_nBldDmg = 0;
				break;
			}
			
			yield return new WaitForSeconds(0.5f);
			
            --m_nBldCnt;
			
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
		// Burning works like ProcessPoison with its own count, damage and visual.
		while(true)
		{
			if(m_nFireCnt == 0)
			{
				if(m_trnfFire != null)
				{
					DestroyImmediate(m_trnfFire.gameObject);
				}
				
				m_nFireDmg = 0;
				break;
			}
			
			yield return new WaitForSeconds(0.5f);
			
			
			--m_nFireCnt;
			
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
		// Counts the crowd-control visuals still present, 0 to 4; the Process coroutines release
		// m_bStop only at 0.
		int nCnt = 0;
		
		if( m_trnfStun != null )
		{
			nCnt++;
		}
		if( m_trnfIce != null )
		{
			nCnt++;
		}
		if( m_trnfPanic != null )
		{
			nCnt++;
		}
		if( m_trnfElcStk != null )
		{
			nCnt++;
		}
		
		return nCnt;
	}
	
	private IEnumerator ProcessStun(int nSec)
	{
		// One stun application: stops the walk animation, waits nSec, then decrements the counter.
		// The visual goes only when the last stun expires, and movement resumes only when no other
		// crowd-control visual remains. Stuns of 3 s at t=0 and t=1 give count 2, 1 at t=3 (visual
		// stays) and 0 at t=4.
		m_bMove = false;
		m_animator.SetBool("IsMove", m_bMove);
		
		yield return new WaitForSeconds((float)nSec);
		
		--m_nStunCnt;
		
		if(m_nStunCnt <= 0)
		{
			if(m_trnfStun != null)
			{
				DestroyImmediate(m_trnfStun.gameObject);
				m_trnfStun = null;
			}
			
			if(GetStunCount() == 0)
			{
				m_bStop = false;
			}
		}
		
		// GoNext runs on every expiry; while still frozen it only resets the animation flags.
		StartCoroutine("GoNext");
	}
	
	private IEnumerator ProcessIce(int nSec)
	{
		// Freeze timer, same rules as ProcessStun with its own counter and visual.
		m_bMove = false;
		m_animator.SetBool("IsMove", m_bMove);
		
		yield return new WaitForSeconds((float)nSec);
		
		--m_nIceCnt;
		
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
		// Panic timer, same rules as ProcessStun with its own counter and visual.
		m_bMove = false;
		m_animator.SetBool("IsMove", m_bMove);
		
		yield return new WaitForSeconds((float)nSec);
		
		--m_nPanicCnt;
		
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
		// Shock timer, same rules as ProcessStun with its own counter and visual.
		m_bMove = false;
		m_animator.SetBool("IsMove", m_bMove);
		
		yield return new WaitForSeconds((float)nSec);
		
		--m_nEShkCnt;
		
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
		// Clears the attack debuff after m_nDebufAtkTm seconds, the value read when the wait
		// starts.
		yield return new WaitForSeconds((float)m_nDebufAtkTm);			

		m_heroVO.DebuffAttack = 0.0f;
	}
	
	private IEnumerator StartDebuffDefense()
    {
		// Clears the defence debuff after m_nDebufDefTm seconds.
		yield return new WaitForSeconds((float)m_nDebufDefTm);			

		m_heroVO.DebuffDefense = 0.0f;
	}
	
	private IEnumerator StartDebuffAttackSpeed()
    {
		// Clears the attack-speed debuff after m_nDebufAtkSpdTm seconds.
		yield return new WaitForSeconds((float)m_nDebufAtkSpdTm);				

		m_heroVO.DebuffAttackSpeed = 0.0f;
	}

	private IEnumerator GoNext()
	{
		// Retargeting step after a 0.01 s delay. When frozen it only resets the movement and
		// attack flags. With no skill selected it attacks the pending skill target if still tagged
		// "Player", else the nearest player. While a skill is selected nothing happens, leaving
		// the skill flow to Update.
		yield return new WaitForSeconds(0.01f);
		if(m_bStop)
		{
			m_bMove = false;
			m_bAttack = false;
		
			if(m_trnfAtkEff != null)
			{
				Destroy(m_trnfAtkEff.gameObject);
			}
		
			m_bDamage = false;

			m_animator.SetBool("IsMove", m_bMove);
			m_animator.SetBool("IsAttack", m_bAttack);
			m_animator.SetBool("IsDamage", m_bDamage);
		}
		else if(m_heroVO.SelectedSkillIndex == -1)
		{
			m_heroVO.SelectedSkillIndex = -1;
			
			GameObject gmObj = null;
			
			if(m_trgtSkMon != null && m_trgtSkMon.tag == STR_TARGET)
			{
				gmObj = m_trgtSkMon;
				m_trgtSkMon = null;
			}
			else
			{
				gmObj = GetMinDistMonster();
			}
			
			if(gmObj != null)
			{
				AttackMonster("A", gmObj, m_heroVO.AttackRange);
			}
			else
			{
				// No target found and no "Player" object at all.
				GameObject[] objs = GameObject.FindGameObjectsWithTag(STR_TARGET);
				if(objs.Length == 0)
				{
					Finish();
				}
			}
		}
	}
	
	public override void SkillAttackHandler()
	{
		// Executes the selected skill, doing nothing at -1: resets its cooldown, consumes it and
		// shakes the camera. Then by SkillType: attack types spawn visuals and start
		// StartSkillAttack, buffs raise a stat for EffectTime, and a heal restores HP.
		if(m_heroVO.SelectedSkillIndex == -1)
		{
			return;
		}
		
		if(m_heroVO.SelectedSkillIndex > -1)
		{
			m_heroVO.ResetSkillCoolTime(m_heroVO.SelectedSkillIndex); 
			m_heroVO.UseSkill(m_heroVO.SelectedSkillIndex);
			
			Camera.main.SendMessage("OnShakeCamera");
			
			if(m_heroVO.SkillType == "A" || m_heroVO.SkillType == "T" || m_heroVO.SkillType == "S" || m_heroVO.SkillType == "D" )
			{
				Vector3 v3TargetPos = transform.position;
				Vector3 v3EffPos = transform.position;
				
				// Position 0 means this root, 1 the "pos_middle" marker. Object "P" places the
				// effect on this hero; other values use the skill target, or this hero when there
				// is none. v3TargetPos also becomes the damage centre passed to StartSkillAttack.
				int nEff = m_heroVO.SkillEffect2Position;
				switch(nEff)
				{
				case 0:
					if(m_heroVO.SkillEffect2Object == "P")
					{
						v3EffPos = transform.position;
					}
					else
					{
						if(m_trgtSkMon == null)
						{
							v3TargetPos = transform.position;
						}
						else
						{
							v3TargetPos = m_trgtSkMon.transform.position;
						}
					}
					break;
					
				case 1:
					if(m_heroVO.SkillEffect2Object == "P")
					{
						v3EffPos = m_trnfChar.transform.Find("pos_middle").position;
					}
					else
					{
						if(m_trgtSkMon == null)
						{
							v3TargetPos = m_trnfChar.transform.Find("pos_middle").position;
						}
						else
						{
							CTPVPPlayer trgtMon = m_trgtSkMon.GetComponent<CTPVPPlayer>();
							v3TargetPos = trgtMon.TransformChar.Find("pos_middle").position;
						}
						
					}
					break;
				}
				
				if(m_heroVO.SkillEffect2 != null)
				{
					Transform trnfEffect2 = null;
					if(m_heroVO.SkillEffect2Object == "P")
					{
						trnfEffect2 = Instantiate(m_heroVO.SkillEffect2, v3EffPos, transform.rotation) as Transform;
					}
					else if(m_heroVO.SkillEffect2Object == "M")
					{
						trnfEffect2 = Instantiate(m_heroVO.SkillEffect2, v3TargetPos, transform.rotation) as Transform;
					}
					Destroy(trnfEffect2.gameObject, 3.0f);
				}
				
				if(m_heroVO.SkillProjectileEffect != null)
				{
					// Projectile from "pos_bullet" pushed with force 50 and destroyed after 1 s;
					// the area damage itself comes from StartSkillAttack.
					Transform trnfProjectile = Instantiate(m_heroVO.SkillProjectileEffect, m_trnfChar.transform.Find("pos_bullet").position, transform.rotation) as Transform;
					trnfProjectile.rigidbody.AddForce(transform.forward * 50.0f);
					Destroy(trnfProjectile.gameObject, 1.0f);
				}
				
				StartCoroutine("StartSkillAttack", v3TargetPos);
			}
			else if( m_heroVO.SkillType == "B" )
			{
				Transform trnfBuffEff = null;
				
				// Sets the matching Buff property to IncRatio and parents a visual for EffectTime.
				// A stat outside D, A, S and C leaves trnfBuffEff null, so no RemoveBuff starts.
				switch(m_heroVO.Stat)
				{
				case "D":
                    m_heroVO.BuffDefence = m_heroVO.IncRatio;
					trnfBuffEff = Instantiate(m_heroVO.SkillEffect2, m_trnfChar.Find("pos_middle").position, transform.rotation) as Transform;
					trnfBuffEff.parent = m_trnfChar.Find("pos_middle");
					Destroy(trnfBuffEff.gameObject, m_heroVO.EffectTime);
					
					TextEffect("[00EA37]" + "Def  Up!" + "[-]");
					
					break;
				case "A":
                    m_heroVO.BuffAttack = m_heroVO.IncRatio;
					trnfBuffEff = Instantiate(m_heroVO.SkillEffect2, transform.position, transform.rotation) as Transform;
					trnfBuffEff.parent = m_trnfChar;
					Destroy(trnfBuffEff.gameObject, m_heroVO.EffectTime);
					
					TextEffect("[00EA37]" + "Atk Up!" + "[-]");
					
					break;
				case "S":
                    m_heroVO.BuffAttackSpeed = m_heroVO.IncRatio;
					trnfBuffEff = Instantiate(m_heroVO.SkillEffect2, transform.position, transform.rotation) as Transform;
					trnfBuffEff.parent = m_trnfChar;
					Destroy(trnfBuffEff.gameObject, m_heroVO.EffectTime);
					
					TextEffect("[00EA37]" + "Atk Spd Up!" + "[-]");
					
					break;
				case "C":
					m_heroVO.BuffCritical = m_heroVO.IncRatio;
					trnfBuffEff = Instantiate(m_heroVO.SkillEffect2, transform.position, transform.rotation) as Transform;
					trnfBuffEff.parent = m_trnfChar;
					Destroy(trnfBuffEff.gameObject, m_heroVO.EffectTime);
					
					TextEffect("[00EA37]" + "Critical Up!" + "[-]");
					
					break;
				}
				
				if(trnfBuffEff != null)
				{
					StartCoroutine(RemoveBuff(m_heroVO.Stat, m_heroVO.EffectTime));
				}
			}
			else if( m_heroVO.SkillType == "H")
			{
				// Heals only while alive: max HP * Character.skillAttack, so 1000 * 0.2 restores
				// 200, shown as an integer, and the HP bar is refreshed at once.
				if(m_heroVO.CurrentHealthPoint > 0.0f)
				{
					Transform trnfHeal = Instantiate(m_heroVO.SkillEffect, transform.position, transform.rotation) as Transform;
					trnfHeal.parent = m_trnfChar;
					
					float fDmg = m_heroVO.HealthPoint * m_heroVO.Character.skillAttack;
					m_heroVO.AddHealthPoint(m_heroVO.HealthPoint * m_heroVO.Character.skillAttack);
					HealEffect((int)fDmg);
					
					Destroy(trnfHeal.gameObject, m_heroVO.EffectTime);
					
					UISlider slider = m_trnfHpBar.Find("Progress Bar").GetComponent<UISlider>();
					slider.value = m_heroVO.CurrentHealthRatio;
					
					TextEffect("[00EA37]" + "ヒール!" + "[-]");
				}
			}
		}
	}

    private IEnumerator StartSkillAttack( Vector3 v3 )
    {
		// The skill is captured at start because AnimationEndHandler clears SelectedSkillIndex
		// when the animation ends. After SkillDelay it runs SkillCount waves SkillDuration apart;
		// SkillCount 3 with SkillDuration 0.5 hits at the delay, +0.5 and +1.0.
		CSkillVO skillVO = m_heroVO.SkillList[m_heroVO.SelectedSkillIndex];
		
		yield return new WaitForSeconds(skillVO.SkillDelay);

		for(int i = 0; i < skillVO.SkillCount; i++ )
		{
	        GameObject[] gmObjsMons = GameObject.FindGameObjectsWithTag(STR_TARGET);
	
			foreach( GameObject mon in gmObjsMons )
	        {
				
				float fDist = 0.0f;
                // "M" re-reads the centre each wave from the current skill target, or this object
                // when there is none, overriding v3; "P" uses this object. Any other value leaves
                // fDist at 0, so every player is in range.
                if( skillVO.skillDamageObject == "M" )
				{					
					if(m_trgtSkMon == null)
					{
						v3 = transform.position;
					}
					else
					{
						v3 = m_trgtSkMon.transform.position;
					}
					
					fDist = Vector3.Distance(v3, mon.transform.position);
				}
				else if( skillVO.skillDamageObject == "P" )
				{
					 fDist = Vector3.Distance(transform.position, mon.transform.position);
				}
				
				CTPVPPlayer monster = mon.GetComponent<CTPVPPlayer>();
	            // Each "Player" within skillDamageRange + its ReviseRange + 0.5 receives
	            // SkillDamaged.
	            if( fDist <= skillVO.skillDamageRange + monster.ReviseRange + 0.5f )
	            {
	                mon.SendMessage( "SkillDamaged", new SkillAttackObject( gameObject , skillVO ) );
	            }
	        }
			
			yield return new WaitForSeconds(skillVO.SkillDuration);
		}
    }
	
	private	IEnumerator RemoveBuff(string sDv, int nTm)
	{
		// After nTm seconds zeroes the buff of stat sDv. It is started with an IEnumerator rather
		// than by name, so RemoveDebuff's name-based stops do not cancel it.
		yield return new WaitForSeconds((float)nTm);
		
		switch(sDv)
		{
		case "D":
			m_heroVO.BuffDefence = 0.0f;
			break;
		case "A":
			m_heroVO.BuffAttack = 0.0f;
			break;
		case "S":
			m_heroVO.BuffAttackSpeed = 0.0f;
			break;
		case "C":
			m_heroVO.BuffCritical = 0.0f;
			break;
		}
	}
	
	public void UseActiveItem()
	{
		// Fires only when alive, unfinished, not frozen and with the item cooldown reached. It
		// resets the cooldown, spawns a 2 s cast effect and shows text chosen by item code; codes
		// outside 1 to 9 show empty text.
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
			CActiveItemVO item = CGameProxy.Instance.GetActiveItem(m_heroVO.ActiveItemCode);
			m_heroVO.ActiveItemCoolTime = 0.0f;
			
			Transform trnfn = Instantiate(m_trnfActPrf, transform.position, transform.rotation) as Transform;
			Destroy(trnfn.gameObject, 2.0f);
			
			
			string sItemEff = string.Empty;
			switch(m_heroVO.ActiveItemCode)
			{
			case 1:
				sItemEff = "[00EA37]" + "ヒール!" + "[-]";
				break;
			case 2:
				sItemEff = "[00EA37]" + "Atk Up!" + "[-]";
				break;
			case 3:
				sItemEff = "[00EA37]" + "Def  Up!" + "[-]";
				break;
			case 4:
				sItemEff = "[00EA37]" + "Atk Spd Up!" + "[-]";
				break;
			case 5:
				sItemEff = "[00EA37]" + "Critical Up!" + "[-]";
				break;
			case 6:
				sItemEff = "[00EA37]" + "スキルCD Reset!" + "[-]";
				break;
			case 7:
				sItemEff = "[00EA37]" + "タッグCD Reset!" + "[-]";
				break;
			case 8:
				sItemEff = "[00EA37]" + "キュア!" + "[-]";
				break;
			case 9:
				sItemEff = "[00EA37]" + "無敵発動!" + "[-]";
				break;
			}
			
			TextEffect(sItemEff);
		}
	}
	
	private IEnumerator ResetActiveItem(float fSec)
	{
		yield return new WaitForSeconds(fSec);
		
		m_heroVO.ResetActive();
		if(m_trnfActEff != null)
		{
			Destroy(m_trnfActEff.gameObject);
		}
	}
		
	public override void PlaySoundHandler(int nSnd)
	{
        // Codes: 0 run, 1 attack (only with a live "Player" target), 2 hit, 3 skill (only while a
        // skill is selected), 4 death voice, 50 and 51 the lose and win clips from the sounds
        // bundle after stopping camera audio. Codes 1 and 3 lower volume to 0.7; volume is set
        // back to 1.0 at the end of every call, unknown codes included.
        switch(nSnd)
		{
		case 0:
			audio.PlayOneShot(m_heroVO.RunSoundEffect);
			break;
		case 1:
			audio.volume = 0.7f;
			if(m_trgtMon != null && m_trgtMon.tag == STR_TARGET)
			{
				audio.PlayOneShot(m_heroVO.AttackSoundEffect);
			}
			break;
		case 2:
			audio.PlayOneShot(m_heroVO.AttackedSoundEffect);
			break;
		case 3:
			audio.volume = 0.7f;
			if(m_heroVO.SelectedSkillIndex > -1)
			{
				audio.PlayOneShot(m_heroVO.SkillSoundEffect);
			}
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
                break;
			}
			
			if(m_bundleSnds == null)
			{
				break;
			}
			
			AudioClip clip = m_bundleSnds.Load("001_dg_win_001", typeof(AudioClip)) as AudioClip;
			
			if(clip == null)
			{
                break;
			}
			
			audio.PlayOneShot(m_bundleSnds.Load("001_dg_win_001", typeof(AudioClip)) as AudioClip);

			break;
		}
		
		audio.volume = 1.0f;
	}
	
	public override void AnimationEffectHandler(int nEff)
	{
		Transform trnfn = null;
		
		// Handles effect events: 1 for an attack swing, 2 for a skill cast; both are ignored once
		// dead or untagged by DamageProcess.
		switch(nEff)
		{
		case 1:
			if(m_bDead || this.transform.tag != "Monster")
			{
				return;
			}
			
			// Spawns the attack effect only when nearly stopped or already attacking, ties its
			// NcAttachPrefab speed to AttackSpeed, parents it to the model and destroys it after 2
			// s.
			if(m_navMeshAgent.velocity.magnitude < 0.1f || m_bAttack)
			{
				if(!m_bFinish)
				{
					if(m_trgtMon != null)
					{
						transform.LookAt(m_trgtMon.transform.position);
					}
	
					m_trnfAtkEff = Instantiate(m_heroVO.AttackEffect, transform.position, transform.rotation) as Transform;
					
					Transform trnfChildEff = m_trnfAtkEff.GetChild(0);
					if( trnfChildEff != null )
					{
						NcAttachPrefab ncPrf = trnfChildEff.GetComponent<NcAttachPrefab>();
						if(ncPrf != null)
						{
							ncPrf.m_fPrefabSpeed = m_heroVO.AttackSpeed;
						}
					}
					
					m_trnfAtkEff.parent = m_trnfChar;
					Destroy(m_trnfAtkEff.gameObject, 2.0f);
					
	                if( m_trgtMon != null )
					{

						if( m_heroVO.Projectile != null )
						{
							// Projectile from "pos_bullet" with its CProjectile shooter fields
							// filled in and force 100 forward.
							Transform trnfProjectile = Instantiate(m_heroVO.Projectile, m_trnfChar.transform.Find("pos_bullet").position, transform.rotation) as Transform;
							CProjectile cp = trnfProjectile.GetComponent<CProjectile>();
							cp.Shooter = "V";
							cp.PVP = 2;
							cp.ShootGameObject = this.gameObject;
							trnfProjectile.rigidbody.AddForce(transform.forward * 100.0f);
						}
					}
					else
					{
						// No target at swing time: drop the effect and retarget.
						if(m_trnfAtkEff != null)
						{
							Destroy(m_trnfAtkEff.gameObject);
						}
						
						if(!m_bDead)
						{
							StartCoroutine("GoNext");
						}
					}
				}
			}
			break;
		case 2:
			if(m_bDead || this.transform.tag != "Monster")
			{
				return;
			}
			
			if(m_heroVO.SelectedSkillIndex > -1)
			{
				if(m_trnfAtkEff != null)
				{
					Destroy(m_trnfAtkEff.gameObject);
				}
				
				if(m_heroVO.SkillEffect != null)
				{
					trnfn = Instantiate(m_heroVO.SkillEffect, transform.position, transform.rotation) as Transform;
					trnfn.parent = m_trnfChar;
					Destroy(trnfn.gameObject, 3.0f);
				}
			}
			break;
		}
	}
	
	public override void AttackHandler()
	{ 
		// Damage moment of a normal attack. If the target is still a "Player" within fCut + its
		// ReviseRange + 1, the same radius Update uses to start attacking, it is sent Damaged with
		// this object. Out of range, the hero re-chases; without a valid target the attack is
		// cancelled.
		if(m_trgtMon != null && m_trgtMon.tag == STR_TARGET)
		{
			CTPVPPlayer cp = m_trgtMon.GetComponent<CTPVPPlayer>();
			
			float fCut = m_heroVO.AttackRange;
			
			if(m_heroVO.AttackRange <= cp.Hero.AttackRange)
			{
				fCut = (cp.Hero.AttackRange + ReviseRange) * 1 / 3;
			}
			else
			{
				fCut = cp.Hero.AttackRange + ReviseRange;
			}
			
			
			if(Vector3.Distance(transform.position, m_trgtMon.transform.position) <= fCut + cp.ReviseRange + 1.0f)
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
			
			if(m_trnfAtkEff != null)
			{
				Destroy(m_trnfAtkEff.gameObject);
			}
		}
	}
	
	public override void AnimationEndHandler(string sAni)
	{
		// "skill" clears the selection and SkillIdx so the Animator leaves the skill state and
		// UseAutoSkill can choose again; it continues with GoNext only if the skill target is
		// tagged "Monster", else StopAttack. "dead" hides the HP bar when the death animation
		// ends.
		switch(sAni)
		{
		case "dmg":
			m_bDamage = false;
			m_animator.SetBool("IsDamage", m_bDamage);
			break;
		case "skill":
			m_heroVO.SelectedSkillIndex = -1;
			m_animator.SetInteger("SkillIdx", m_heroVO.SelectedSkillIndex);
			m_bSkill = false;
			if(m_trgtSkMon != null && m_trgtSkMon.tag == "Monster")
			{
				StartCoroutine("GoNext");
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
