/*
 * Runs a summoned ally that fights on its own: Start builds its model, HP bar and effect
 * instances, then starts a looping auto-skill coroutine. Each frame, Update reads the
 * NavMeshAgent's speed and the two targets, and from them sets the Animator's IsMove, IsAttack and
 * SkillIdx values. The CCharacter overrides AttackHandler, SkillAttackHandler,
 * AnimationEffectHandler and AnimationEndHandler apply hits, spawn effects and clear the selected
 * skill. Incoming hits, damage-over-time ticks and debuffs all lower HP in the shared m_heroVO and
 * end in DamageProcess, which updates the bar or marks the summon dead. The flags m_bDead,
 * m_bFinish and m_bStop decide whether it may move, attack or pick skills.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CSummon : CCharacter
{
	/// <summary>
	/// True until PlayAutoSkill's first pass, which tries one randomly chosen skill instead of
	/// walking the list in order.
	/// </summary>
	private bool m_bStart = true;

	/// <summary>
	/// Object tagged Player, looked up in Start; only its rotation is used, copied once onto this
	/// summon.
	/// </summary>
	private Transform m_trnfOwner;

	/// <summary>
	/// Model instantiated from the hero's CharacterPrefab and parented under this object; its named
	/// children pos_top, pos_middle, pos_damage, pos_bullet and pos_wing anchor every effect and
	/// floating label.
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
	/// Stats and skill state for this summon, read by Start, so it must be assigned through Hero
	/// before Start runs. HP, buffs, debuffs, cooldown and the selected skill index all live here.
	/// </summary>
	private CHeroVO m_heroVO;

	private Animator m_animator;

	private NavMeshAgent m_navMeshAgent;

	private Transform m_trnfHpBarPrf;

	private Transform m_trnfHpBar;

	/// <summary>
	/// Target for basic attacks, chased using AttackRange.
	/// </summary>
	private GameObject m_trgtMon;

	/// <summary>
	/// Target for the selected skill; while it is tagged Monster and a skill is chosen, Update
	/// chases it ahead of m_trgtMon.
	/// </summary>
	private GameObject m_trgtSkMon;

	private Vector3 m_v3TargetPoint;

	/// <summary>
	/// Hashes of the Base Layer.Attack01 and Base Layer.Run states, compared in Update to choose
	/// the animator playback speed.
	/// </summary>
	private int m_nAtkState;

	private int m_nMvState;

	/// <summary>
	/// Current basic-attack effect; destroyed whenever the attack stops, so it does not linger
	/// after the summon moves or is stunned.
	/// </summary>
	private Transform m_trnfAtkEff;

	private Transform m_trnfHealPrf;

	private Transform m_trnfDmgPrf;

	private Transform m_trnfCrtTxtPrf;

	private Transform m_trnfRunEffPrf;

	/// <summary>
	/// Run dust instance, spawned as a separate root object with no parent; LateUpdate drags it
	/// along and OnDestroy removes it.
	/// </summary>
	private Transform m_trnfRunEff;

	private Transform m_trnfTxtPrf;

	/// <summary>
	/// Holds at most one status label, because TextEffect destroys the previous one before spawning
	/// a new one.
	/// </summary>
	private Transform m_trnfTxt;

	/// <summary>
	/// True once the animator has been handed a skill index; while set, Update halts instead of
	/// chasing the normal target. AnimationEndHandler and UseAutoSkill clear it.
	/// </summary>
	private bool m_bSkill;

	/// <summary>
	/// Duration in seconds of each stat debuff, read once by the matching StartDebuff coroutine
	/// when it begins waiting.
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
	/// Remaining 0.5 s poison ticks; 0 means no ProcessPoison coroutine is running. The paired
	/// damage field holds the HP lost per tick. The blood and fire pairs below follow the same
	/// rule.
	/// </summary>
	private int m_nPosnCnt;

	private int m_nPosnDmg;

	private int m_nBldCnt;

	private int m_nBldDmg;

	private int m_nFireCnt;

	private int m_nFireDmg;

	/// <summary>
	/// Number of stun hits whose timer coroutine has not finished yet; the stun visual is removed
	/// only when this reaches 0. The ice, panic and shock counters work the same way.
	/// </summary>
	private int m_nStunCnt;

	private int m_nIceCnt;

	private int m_nPanicCnt;

	private int m_nEShkCnt;

	/// <summary>
	/// Set by any crowd-control skill hit (skill type S). While true, Run is ignored, Update holds
	/// the agent still and auto skills are skipped. It is cleared only when no stun, ice, panic or
	/// shock visual remains.
	/// </summary>
	private bool m_bStop;

	/// <summary>
	/// True during the 10 s wing state that SetWing starts; while set, AttackHandler adds nothing
	/// to the buff gauge.
	/// </summary>
	private bool m_bUseSevenSkill;

	/// <summary>
	/// The two wing effects are instantiated once in Start and hidden; SetWing and StopSevenSkill
	/// only show, hide and reparent these same instances.
	/// </summary>
	private Transform m_trnfWingEff1;

	private Transform m_trnfWingEff2;

	private Transform m_trnfWingBuffEff;

	public bool UseSevenSkill
	{
		get
		{
			return m_bUseSevenSkill;
		}
	}

	public CHeroVO Hero
	{
		get
		{
			return m_heroVO;
		}
		set
		{
			m_heroVO = value;
			// Every assignment also overwrites the hero's SkillMoveSpeed with 0.3.
			m_heroVO.SkillMoveSpeed = 0.3f;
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

	public Transform TransformCharc
	{
		get
		{
			return m_trnfChar;
		}
	}

	public void Run(Vector3 v3Pos, bool bStop)
	{
		// The request is dropped, not queued, while the summon is finished, dead or
		// crowd-controlled.
		if (!m_bFinish && !m_bDead && !m_bStop)
		{
			StartCoroutine(StartRun(v3Pos, bStop));
		}
	}

	private IEnumerator StartRun(Vector3 v3Pos, bool bStop)
	{
		// A stop order drops both targets and the attack pose before moving, so Update does not
		// resume chasing the old target.
		if (bStop)
		{
			m_trgtMon = null;
			m_trgtSkMon = null;
			m_bAttack = false;
			if (m_trnfAtkEff != null)
			{
				Object.Destroy(m_trnfAtkEff.gameObject);
			}
			m_animator.SetBool("IsAttack", m_bAttack);
		}
		// The destination is applied only after a random 0.5 to 0.8 s pause. A stoppingDistance of
		// 2 then lets the agent halt within 2 units of v3Pos.
		float fRnd = Random.Range(0.5f, 0.8f);
		yield return new WaitForSeconds(fRnd);
		m_navMeshAgent.SetDestination(v3Pos);
		m_navMeshAgent.stoppingDistance = 2f;
	}

	private void Start()
	{
		// Sound setting "N" disables this summon's AudioSource before any PlayOneShot call made
		// later in this class.
		if (CGameProxy.Instance.SOUND == "N")
		{
			audio.enabled = false;
		}
		m_trnfOwner = GameObject.FindWithTag("Player").transform;
		// The model becomes a child with zero local rotation, so it faces the same way as this
		// root, which then copies the owner's rotation.
		m_trnfChar = Object.Instantiate(m_heroVO.CharacterPrefab, base.transform.position, base.transform.rotation) as Transform;
		m_trnfChar.parent = base.transform;
		m_trnfChar.localEulerAngles = new Vector3(0f, 0f, 0f);
		m_trnfChar.gameObject.AddComponent<CAnimationEvent>();
		base.transform.rotation = m_trnfOwner.rotation;
		// Only the model's root GameObject is moved to the Summon layer; setting layer does not
		// change its children.
		m_trnfChar.gameObject.layer = LayerMask.NameToLayer("Summon");
		m_animator = m_trnfChar.GetComponent<Animator>();
		m_nAtkState = Animator.StringToHash("Base Layer.Attack01");
		m_nMvState = Animator.StringToHash("Base Layer.Run");
		m_navMeshAgent = GetComponent<NavMeshAgent>();
		m_navMeshAgent.radius = 0.2f;
		m_navMeshAgent.speed = m_heroVO.MoveSpeed;
		m_bundleEffs = CGameProxy.Instance.GetAssetBundle("Effects001.unity3d");
		m_trnfHpBarPrf = m_bundleEffs.Load("HpBarGreen", typeof(Transform)) as Transform;
		m_trnfCrtTxtPrf = m_bundleEffs.Load("TxtCritical", typeof(Transform)) as Transform;
		m_trnfRunEffPrf = m_bundleEffs.Load("rpmfx_run", typeof(Transform)) as Transform;
		m_trnfTxtPrf = m_bundleEffs.Load("DmgText", typeof(Transform)) as Transform;
		m_trnfHealPrf = m_bundleEffs.Load("DmgHeal", typeof(Transform)) as Transform;
		m_trnfDmgPrf = m_bundleEffs.Load("DmgPlayer", typeof(Transform)) as Transform;
		m_trnfWingEff1 = m_bundleEffs.Load("rpmfx_seven_wing_yellow1", typeof(Transform)) as Transform;
		m_trnfWingEff2 = m_bundleEffs.Load("rpmfx_seven_wing_yellow2", typeof(Transform)) as Transform;
		m_trnfWingBuffEff = m_bundleEffs.Load("rpmfx_buff_wing", typeof(Transform)) as Transform;
		// The prefab references loaded above are replaced by live instances that stay hidden until
		// SetWing shows one.
		m_trnfWingEff1 = Object.Instantiate(m_trnfWingEff1, Vector3.zero, Quaternion.identity) as Transform;
		m_trnfWingEff1.gameObject.SetActive(false);
		m_trnfWingEff2 = Object.Instantiate(m_trnfWingEff2, Vector3.zero, Quaternion.identity) as Transform;
		m_trnfWingEff2.gameObject.SetActive(false);
		m_bundleSnds = CGameProxy.Instance.GetAssetBundle("Sounds001.unity3d");
		// The HP bar is its own root object placed 0.5 above pos_top. LateUpdate keeps it over the
		// summon on X and Z, and FinishTimeout destroys it.
		m_trnfHpBar = Object.Instantiate(m_trnfHpBarPrf, new Vector3(base.transform.position.x, m_trnfChar.Find("pos_top").position.y + 0.5f, base.transform.position.z), Quaternion.identity) as Transform;
		UISlider slider = m_trnfHpBar.Find("Progress Bar").GetComponent<UISlider>();
		slider.value = m_heroVO.CurrentHealthRatio;
		BoxCollider boxCollider = m_trnfChar.GetComponent<BoxCollider>();
		// The collider height is forced to 3 with its centre at 1.5, so it spans 0 to 3 on the
		// model's local Y whatever the prefab had.
		boxCollider.size = new Vector3(boxCollider.size.x, 3f, boxCollider.size.z);
		boxCollider.center = new Vector3(boxCollider.center.x, 1.5f, boxCollider.center.z);
		// Started by name; it loops for as long as this component lives.
		StartCoroutine("PlayAutoSkill");
	}

	public void SetWing()
	{
		// Needs a gauge of at least 1 and MaxEnchant exactly 7; otherwise nothing changes and the
		// gauge keeps its value.
		if (m_heroVO.BuffGauge < 1f)
		{
			return;
		}
		if (m_heroVO.MaxEnchant == 7)
		{
			// The wing variant is chosen by Character.type "1" or "2". It is attached to the
			// pos_wing child, so it follows the model's animation.
			Transform trnfWingPos = FindChild(m_trnfChar, "pos_wing");
			Transform trnfWingEff = null;
			if (m_heroVO.Character.type == "1")
			{
				trnfWingEff = m_trnfWingEff1;
			}
			else if (m_heroVO.Character.type == "2")
			{
				trnfWingEff = m_trnfWingEff2;
			}
			trnfWingEff.gameObject.SetActive(true);
			trnfWingEff.position = trnfWingPos.position;
			trnfWingEff.rotation = trnfWingPos.rotation;
			trnfWingEff.parent = trnfWingPos;
			// The gauge drops to 0, and StopSevenSkill ends the state after 10 s.
			m_bUseSevenSkill = true;
			m_heroVO.UseSevenSkill();
			Object.Instantiate(m_trnfWingBuffEff, m_trnfChar.position, Quaternion.identity);
			m_heroVO.BuffGauge = 0f;
			StartCoroutine("StopSevenSkill", 10f);
		}
	}

	private IEnumerator StopSevenSkill(float nTime)
	{
		// Time is summed from deltaTime once per frame, so the 10 s count stops while
		// Time.timeScale is 0.
		float nSec = 0f;
		while (nSec < nTime)
		{
			nSec += Time.deltaTime;
			yield return null;
		}
		m_heroVO.RemoveSevenSkill();
		Transform trnfWingEff = null;
		if (m_heroVO.Character.type == "1")
		{
			trnfWingEff = m_trnfWingEff1;
			trnfWingEff.gameObject.SetActive(false);
			// The wing is hidden and handed back to the summon root, where SetWing can find it
			// again for reuse.
			if (base.transform != null)
			{
				trnfWingEff.parent = base.transform;
			}
		}
		else if (m_heroVO.Character.type == "2")
		{
			trnfWingEff = m_trnfWingEff2;
			trnfWingEff.gameObject.SetActive(false);
			if (base.transform != null)
			{
				trnfWingEff.parent = base.transform;
			}
		}
		m_bUseSevenSkill = false;
	}

	/// <summary>
	/// Returns trnfParent itself when its name matches. Otherwise it returns the first match in
	/// GetComponentsInChildren order, or null when no match is found.
	/// </summary>
	private Transform FindChild(Transform trnfParent, string sName)
	{
		if (trnfParent.name == sName)
		{
			return trnfParent;
		}
		foreach (Transform item in trnfParent.GetComponentsInChildren<Transform>())
		{
			if (item.name == sName)
			{
				return item;
			}
		}
		return null;
	}

	private void OnDestroy()
	{
		// The run effect is not a child of this object, so destroying the summon would otherwise
		// leave it in the scene.
		if (m_trnfRunEff != null)
		{
			Object.Destroy(m_trnfRunEff.gameObject);
		}
	}

	/// <summary>
	/// Per-frame AI. While active, the agent's speed decides whether the summon is travelling or
	/// has stopped. Targets are then handled in this order: skill target, normal target, in-place
	/// skill, idle. The cooldown and animator speed are updated every frame, even when the summon
	/// is dead or stopped.
	/// </summary>
	private void Update()
	{
		Vector3 position = base.transform.position;
		if (!m_bDead && !m_bFinish && !m_bStop)
		{
			// Travelling branch. The 0.1 speed threshold is the same one AnimationEffectHandler
			// uses to allow a basic attack.
			if (m_navMeshAgent.velocity.magnitude > 0.1f)
			{
				// On the first moving frame, the attack pose and damage flag are dropped and the
				// run effect is spawned, or moved to one unit ahead.
				if (!m_bMove)
				{
					m_bAttack = false;
					if (m_trnfAtkEff != null)
					{
						Object.Destroy(m_trnfAtkEff.gameObject);
					}
					m_bDamage = false;
					m_bMove = true;
					if (m_trnfRunEff == null)
					{
						m_trnfRunEff = Object.Instantiate(m_trnfRunEffPrf, position + base.transform.forward, Quaternion.identity) as Transform;
					}
					else
					{
						m_trnfRunEff.position = position + base.transform.forward;
					}
				}
				m_bMove = true;
				// The skill target wins over the normal target. Example: with SkillRange 3 and
				// ReviseRange 1, the summon keeps chasing with stoppingDistance 4 while farther
				// than 4 units, and stops once within 4. With a skill target but no skill
				// selected, nothing changes here.
				if (m_trgtSkMon != null && m_trgtSkMon.tag == "Monster")
				{
					if (m_heroVO.SelectedSkillIndex > -1)
					{
						CMonster monster = m_trgtSkMon.GetComponent<CMonster>();
						if (monster != null)
						{
							if (!(Vector3.Distance(m_trgtSkMon.transform.position, position) <= m_heroVO.SkillRange + monster.ReviseRange))
							{
								m_navMeshAgent.SetDestination(m_trgtSkMon.transform.position);
								m_navMeshAgent.stoppingDistance = m_heroVO.SkillRange + monster.ReviseRange;
								m_bAttack = false;
								if (m_trnfAtkEff != null)
								{
									Object.Destroy(m_trnfAtkEff.gameObject);
								}
								m_animator.SetBool("IsAttack", m_bAttack);
							}
							else
							{
								m_navMeshAgent.Stop(true);
								m_bMove = false;
							}
						}
						else
						{
							// An object without CMonster is treated as a CFreeMonster, under the
							// same range rule.
							CFreeMonster freeMonster = m_trgtSkMon.GetComponent<CFreeMonster>();
							if (!(Vector3.Distance(m_trgtSkMon.transform.position, position) <= m_heroVO.SkillRange + freeMonster.ReviseRange))
							{
								m_navMeshAgent.SetDestination(m_trgtSkMon.transform.position);
								m_navMeshAgent.stoppingDistance = m_heroVO.SkillRange + freeMonster.ReviseRange;
								m_bAttack = false;
								if (m_trnfAtkEff != null)
								{
									Object.Destroy(m_trnfAtkEff.gameObject);
								}
								m_animator.SetBool("IsAttack", m_bAttack);
							}
							else
							{
								m_navMeshAgent.Stop(true);
								m_bMove = false;
							}
						}
					}
				}
				else if (m_trgtMon != null && m_trgtMon.tag == "Monster")
				{
					// The normal target uses AttackRange. While a skill animation is pending
					// (m_bSkill), the summon halts rather than chasing, and it drops its attack
					// pose either way.
					CMonster monster = m_trgtMon.GetComponent<CMonster>();
					if (monster != null)
					{
						if (!(Vector3.Distance(m_trgtMon.transform.position, position) <= m_heroVO.AttackRange + monster.ReviseRange))
						{
							if (!m_bSkill)
							{
								m_navMeshAgent.SetDestination(m_trgtMon.transform.position);
								m_navMeshAgent.stoppingDistance = m_heroVO.AttackRange + monster.ReviseRange;
							}
							else
							{
								m_navMeshAgent.Stop(true);
								m_bMove = false;
							}
							m_bAttack = false;
							if (m_trnfAtkEff != null)
							{
								Object.Destroy(m_trnfAtkEff.gameObject);
							}
							m_animator.SetBool("IsAttack", m_bAttack);
						}
						else
						{
							m_navMeshAgent.Stop(true);
							m_bMove = false;
						}
					}
					else
					{
						CFreeMonster freeMonster = m_trgtMon.GetComponent<CFreeMonster>();
						if (!(Vector3.Distance(m_trgtMon.transform.position, position) <= m_heroVO.AttackRange + freeMonster.ReviseRange))
						{
							if (!m_bSkill)
							{
								m_navMeshAgent.SetDestination(m_trgtMon.transform.position);
								m_navMeshAgent.stoppingDistance = m_heroVO.AttackRange + freeMonster.ReviseRange;
							}
							else
							{
								m_navMeshAgent.Stop(true);
								m_bMove = false;
							}
							m_bAttack = false;
							if (m_trnfAtkEff != null)
							{
								Object.Destroy(m_trnfAtkEff.gameObject);
							}
							m_animator.SetBool("IsAttack", m_bAttack);
						}
						else
						{
							m_navMeshAgent.Stop(true);
							m_bMove = false;
						}
					}
				}
				m_bDamage = false;
				m_animator.SetBool("IsMove", m_bMove);
				m_animator.SetBool("IsDamage", m_bDamage);
			}
			else
			{
				// Stopped branch. The run effect is destroyed once movement ends. The field keeps
				// its reference, but Unity's == then reports it as null, so the next move spawns a
				// fresh effect.
				if (m_bMove && m_trnfRunEff != null)
				{
					Object.Destroy(m_trnfRunEff.gameObject);
				}
				if (m_trgtSkMon != null && m_trgtSkMon.tag == "Monster")
				{
					if (m_heroVO.SelectedSkillIndex > -1)
					{
						CMonster monster = m_trgtSkMon.GetComponent<CMonster>();
						if (monster != null)
						{
							// Allows 0.5 beyond the chase distance, so stopping just short still
							// counts; for example, 3 + 1 + 0.5 accepts up to 4.5 units. In range,
							// the summon faces the target and passes the skill index to the
							// animator.
							if (Vector3.Distance(m_trgtSkMon.transform.position, position) <= m_heroVO.SkillRange + monster.ReviseRange + 0.5f)
							{
								if (m_heroVO.SelectedSkillIndex > -1)
								{
									base.transform.LookAt(m_trgtSkMon.transform.position);
									m_animator.SetInteger("SkillIdx", m_heroVO.SelectedSkillIndex);
									m_bSkill = true;
								}
								m_navMeshAgent.Stop(true);
							}
						}
						else
						{
							CFreeMonster freeMonster = m_trgtSkMon.GetComponent<CFreeMonster>();
							if (Vector3.Distance(m_trgtSkMon.transform.position, position) <= m_heroVO.SkillRange + freeMonster.ReviseRange + 0.5f)
							{
								if (m_heroVO.SelectedSkillIndex > -1)
								{
									base.transform.LookAt(m_trgtSkMon.transform.position);
									m_animator.SetInteger("SkillIdx", m_heroVO.SelectedSkillIndex);
									m_bSkill = true;
								}
								m_navMeshAgent.Stop(true);
							}
						}
					}
					else
					{
						// A skill target with no skill selected is demoted to the normal target.
						m_trgtMon = m_trgtSkMon;
						m_trgtSkMon = null;
						m_bSkill = false;
					}
				}
				else if (m_trgtMon != null && m_trgtMon.tag == "Monster")
				{
					CMonster monster = m_trgtMon.GetComponent<CMonster>();
					if (monster != null)
					{
						// Same 0.5 tolerance as above. The m_bAttack guard makes the look-at and
						// animator calls run only once per attack.
						if (Vector3.Distance(m_trgtMon.transform.position, position) <= m_heroVO.AttackRange + monster.ReviseRange + 0.5f)
						{
							if (!m_bAttack)
							{
								base.transform.LookAt(m_trgtMon.transform.position);
								m_bMove = false;
								m_bAttack = true;
								m_animator.SetBool("IsAttack", m_bAttack);
								m_animator.SetBool("IsMove", m_bMove);
							}
							m_navMeshAgent.Stop(true);
						}
					}
					else
					{
						CFreeMonster freeMonster = m_trgtMon.GetComponent<CFreeMonster>();
						if (Vector3.Distance(m_trgtMon.transform.position, position) <= m_heroVO.AttackRange + freeMonster.ReviseRange + 0.5f)
						{
							if (!m_bAttack)
							{
								base.transform.LookAt(m_trgtMon.transform.position);
								m_bMove = false;
								m_bAttack = true;
								m_animator.SetBool("IsAttack", m_bAttack);
								m_animator.SetBool("IsMove", m_bMove);
							}
							m_navMeshAgent.Stop(true);
						}
					}
				}
				else if (m_heroVO.SelectedSkillIndex > -1)
				{
					// No target but a skill selected, which happens after UseAutoSkill picks a
					// buff or heal and clears both targets: the skill is cast where the summon
					// stands.
					if (!m_bSkill)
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
					// Idle: with no valid target and no skill, the attack and move flags are
					// turned off.
					if (m_trgtMon == null || m_trgtMon.tag != "Monster")
					{
						m_bAttack = false;
						if (m_trnfAtkEff != null)
						{
							Object.Destroy(m_trnfAtkEff.gameObject);
						}
						m_animator.SetBool("IsAttack", m_bAttack);
					}
					m_bMove = false;
					m_animator.SetBool("IsMove", m_bMove);
				}
			}
		}
		else
		{
			// A dead, finished or stopped summon has its agent halted again every frame.
			m_navMeshAgent.Stop(true);
		}
		// The cooldown keeps advancing even while the summon is dead or stunned.
		m_heroVO.AddSkillCoolTime(Time.deltaTime);
		AnimatorStateInfo currentAnimatorStateInfo = m_animator.GetCurrentAnimatorStateInfo(0);
		// The attack clip plays at 1 + buff; for example, TotalBuffAttackSpeed 0.25 plays it at
		// 1.25x. The run state also refreshes the agent speed from MoveSpeed, and every other
		// state plays at 1.
		if (currentAnimatorStateInfo.nameHash == m_nAtkState)
		{
			m_animator.speed = 1f + m_heroVO.TotalBuffAttackSpeed;
		}
		else if (currentAnimatorStateInfo.nameHash == m_nMvState)
		{
			m_navMeshAgent.speed = m_heroVO.MoveSpeed;
			m_animator.speed = 1f + m_heroVO.TotalBuffMoveSpeed;
		}
		else
		{
			m_animator.speed = 1f;
		}
	}

	/// <summary>
	/// Runs after movement. It keeps the HP bar, run effect and status text over the summon on X
	/// and Z. The bar and run effect keep their own height, while the text is placed 1 unit above
	/// pos_top.
	/// </summary>
	public void LateUpdate()
	{
		Vector3 position = base.transform.position;
		if (m_trnfHpBar != null)
		{
			m_trnfHpBar.transform.position = new Vector3(position.x, m_trnfHpBar.position.y, position.z);
		}
		if (m_trnfRunEff != null)
		{
			m_trnfRunEff.transform.position = new Vector3(position.x, m_trnfRunEff.position.y, position.z);
		}
		if (m_trnfTxt != null)
		{
			m_trnfTxt.position = new Vector3(position.x, m_trnfChar.Find("pos_top").position.y + 1f, position.z);
		}
	}

	/// <summary>
	/// Sets the normal target for "A" and the skill target for any other code. It then stops and
	/// faces gmObj when within fRng + ReviseRange, and otherwise chases it. The chase's
	/// stoppingDistance is fRng alone; e.g. with fRng 2 and ReviseRange 1 the agent closes to 2
	/// units, although 3 would already count as in reach.
	/// </summary>
	private void AttackMonster(string sTyp, GameObject gmObj, float fRng)
	{
		if (sTyp == "A")
		{
			TargetMonster = gmObj;
		}
		else
		{
			m_trgtSkMon = gmObj;
		}
		CMonster monster = gmObj.GetComponent<CMonster>();
		if (monster != null)
		{
			if (Vector3.Distance(gmObj.transform.position, base.transform.position) <= fRng + monster.ReviseRange)
			{
				m_navMeshAgent.Stop(true);
				base.transform.LookAt(gmObj.transform.position);
				m_bMove = false;
				m_animator.SetBool("IsMove", m_bMove);
			}
			else
			{
				m_bMove = true;
				m_animator.SetBool("IsMove", m_bMove);
				m_navMeshAgent.SetDestination(gmObj.transform.position);
				m_navMeshAgent.stoppingDistance = fRng;
			}
			return;
		}
		CFreeMonster freeMonster = gmObj.GetComponent<CFreeMonster>();
		if (Vector3.Distance(gmObj.transform.position, base.transform.position) <= fRng + freeMonster.ReviseRange)
		{
			m_navMeshAgent.Stop(true);
			base.transform.LookAt(gmObj.transform.position);
			m_bMove = false;
			m_animator.SetBool("IsMove", m_bMove);
		}
		else
		{
			m_bMove = true;
			m_animator.SetBool("IsMove", m_bMove);
			m_navMeshAgent.SetDestination(gmObj.transform.position);
			m_navMeshAgent.stoppingDistance = fRng;
		}
	}

	/// <summary>
	/// Every 0.5 to 1.5 s, while alive, not finished and not stopped, it offers skills to
	/// UseAutoSkill; the loop never exits by itself.
	/// </summary>
	private IEnumerator PlayAutoSkill()
	{
		while (true)
		{
			float fRnd = Random.Range(0.5f, 1.5f);
			yield return new WaitForSeconds(fRnd);
			if (!m_bDead && !m_bFinish && !m_bStop)
			{
				if (m_bStart)
				{
					// Integer Random.Range excludes its upper bound, so the index runs from 0 to
					// Count - 1.
					int nRnd = Random.Range(0, m_heroVO.SkillList.Count);
					m_bStart = false;
					UseAutoSkill(nRnd);
				}
				else
				{
					// Later passes try the indices in order. UseAutoSkill returns at once after
					// any earlier call left a skill selected, so the first usable index wins each
					// pass.
					for (int i = 0; i < m_heroVO.SkillList.Count; i++)
					{
						UseAutoSkill(i);
					}
				}
			}
		}
	}

	/// <summary>
	/// Tries to select skill nIdx for the AI. It does nothing while a skill is still selected, and
	/// a selection that survives is later played by Update.
	/// </summary>
	private void UseAutoSkill(int nIdx)
	{
		if (m_heroVO.SelectedSkillIndex != -1)
		{
			return;
		}
		// Clears any pending animator skill request and m_bSkill before deciding.
		m_animator.SetInteger("SkillIdx", -1);
		m_bSkill = false;
		// A heal is skipped if it would overfill HP. Example: HealthPoint 1000 and
		// skillAttackPoint 0.3 give 300, so the heal is tried only at 700 HP or less.
		if (m_heroVO.SkillList[nIdx].skillType == "H")
		{
			float fHeal = (float)m_heroVO.HealthPoint * m_heroVO.SkillList[nIdx].skillAttackPoint;
			if (m_heroVO.CurrentHealthPoint + fHeal > (float)m_heroVO.HealthPoint)
			{
				return;
			}
		}
		// The index is written before the cooldown check; every rejecting path below writes -1
		// back, so only accepted skills stay selected.
		m_heroVO.SelectedSkillIndex = nIdx;
		if (m_heroVO.SkillCoolTime >= m_heroVO.SkillCoolDownTime)
		{
			if (m_heroVO.SkillType == "B")
			{
				bool bBuff = false;
				switch (m_heroVO.Stat)
				{
				case "D":
				case "A":
				case "S":
				case "C":
					bBuff = true;
					break;
				}
				// Buffs on D, A, S or C clear both targets and stop the agent, so Update reaches
				// its cast-in-place branch. A buff on any other stat is deselected.
				if (bBuff)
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
			else if (m_heroVO.SkillType == "H")
			{
				// Heals likewise drop both targets so they are cast in place.
				m_trgtMon = null;
				m_trgtSkMon = null;
				m_navMeshAgent.Stop(true);
			}
			else if (m_heroVO.SkillType == "A" || m_heroVO.SkillType == "T" || m_heroVO.SkillType == "S" || m_heroVO.SkillType == "D")
			{
				// Damaging skill types need a current Monster target. That target becomes the
				// skill target through AttackMonster with SkillRange; without one, the skill is
				// deselected.
				GameObject gmObjTarget = null;
				if (m_trgtMon != null && m_trgtMon.tag == "Monster")
				{
					gmObjTarget = m_trgtMon;
				}
				if (gmObjTarget != null)
				{
					m_bAttack = false;
					if (m_trnfAtkEff != null)
					{
						Object.Destroy(m_trnfAtkEff.gameObject);
					}
					AttackMonster("S", gmObjTarget, m_heroVO.SkillRange);
				}
				else
				{
					m_heroVO.SelectedSkillIndex = -1;
				}
			}
		}
		else
		{
			m_heroVO.SelectedSkillIndex = -1;
		}
	}

	/// <summary>
	/// Linear scan of every Monster-tagged object for the closest one, returning null when none
	/// exists.
	/// </summary>
	private GameObject GetMinDistMonster()
	{
		GameObject[] monsters = GameObject.FindGameObjectsWithTag("Monster");
		GameObject nearest = null;
		// Monsters farther than 10,000,000 units are never chosen, and ties go to the later object
		// because the comparison is <=.
		float fMinDist = 10000000f;
		foreach (GameObject gmObjMon in monsters)
		{
			if (gmObjMon.tag == "Monster")
			{
				float fDist = Vector3.Distance(base.transform.position, gmObjMon.transform.position);
				if (fDist <= fMinDist)
				{
					nearest = gmObjMon;
					fMinDist = fDist;
				}
			}
		}
		return nearest;
	}

	/// <summary>
	/// Shows one floating status label above the model, replacing any label still shown, for 3 s.
	/// </summary>
	private void TextEffect(string sTxt)
	{
		if (m_trnfTxt != null)
		{
			Object.Destroy(m_trnfTxt.gameObject);
		}
		// The text and outline are written into the prefab before instantiating, so the prefab
		// itself keeps the last text set.
		UILabel label = m_trnfTxtPrf.Find("Label").GetComponent<UILabel>();
		label.text = sTxt;
		label.effectStyle = UILabel.Effect.Outline;
		label.effectColor = new Color(255f, 255f, 255f);
		label.effectDistance = new Vector2(2f, 2f);
		m_trnfTxt = (Object.Instantiate(m_trnfTxtPrf, m_trnfChar.Find("pos_top").position, Quaternion.identity) as Transform);
		m_trnfTxt.position = new Vector3(m_trnfChar.position.x, m_trnfChar.Find("pos_top").position.y + 1f, m_trnfChar.position.z);
		Object.Destroy(m_trnfTxt.gameObject, 3f);
	}

	/// <summary>
	/// Spawns a heal number that tweens from 0.5 to 4.5 above pos_top and is removed after 1.6 s;
	/// like TextEffect, it writes the text into the prefab first.
	/// </summary>
	private void HealEffect(float fHeal)
	{
		m_trnfHealPrf.Find("Label").GetComponent<UILabel>().text = fHeal.ToString();
		Transform trnfHeal = Object.Instantiate(m_trnfHealPrf, m_trnfChar.Find("pos_top").position, Quaternion.identity) as Transform;
		trnfHeal.position = new Vector3(m_trnfChar.position.x, m_trnfChar.Find("pos_top").position.y + 0.5f, m_trnfChar.position.z);
		TweenPosition tweenPos = trnfHeal.GetComponent<TweenPosition>();
		tweenPos.from = m_trnfChar.Find("pos_top").position + Vector3.up * 0.5f;
		tweenPos.to = m_trnfChar.Find("pos_top").position + Vector3.up * 4.5f;
		Object.Destroy(trnfHeal.gameObject, 1.6f);
	}

	private void DamageEffect(float fDmg)
	{
		// Scale is set on the shared prefab because DamageCriticalEffect sets it to 0.05, so each
		// method must restore its own size before instantiating.
		m_trnfDmgPrf.localScale = new Vector3(0.02f, 0.02f, 1f);
		UILabel label = m_trnfDmgPrf.Find("Label").GetComponent<UILabel>();
		label.text = fDmg.ToString();
		label.effectColor = Color.black;
		label.effectDistance = new Vector2(1f, 1f);
		Transform trnfDmg = Object.Instantiate(m_trnfDmgPrf, m_trnfChar.Find("pos_top").position, Quaternion.identity) as Transform;
		trnfDmg.position = new Vector3(m_trnfChar.position.x, m_trnfChar.Find("pos_top").position.y + 0.5f, m_trnfChar.position.z);
		TweenPosition tweenPos = trnfDmg.GetComponent<TweenPosition>();
		tweenPos.from = m_trnfChar.Find("pos_top").position + Vector3.up * 0.5f;
		tweenPos.to = m_trnfChar.Find("pos_top").position + Vector3.up * 4.5f;
		TweenAlpha tweenAlpha = label.transform.GetComponent<TweenAlpha>();
		tweenAlpha.duration = 1f;
		Object.Destroy(trnfDmg.gameObject, 1.6f);
	}

	/// <summary>
	/// Larger critical number at 1 above pos_top. It shrinks from 0.05 to 0.015 scale instead of
	/// rising, fades over 1.2 s and is removed after 1 s.
	/// </summary>
	private void DamageCriticalEffect(float fDmg)
	{
		m_trnfDmgPrf.localScale = new Vector3(0.05f, 0.05f, 1f);
		UILabel label = m_trnfDmgPrf.Find("Label").GetComponent<UILabel>();
		label.text = fDmg.ToString();
		label.effectColor = Color.black;
		label.effectDistance = new Vector2(1f, 1f);
		Transform trnfDmg = Object.Instantiate(m_trnfDmgPrf, m_trnfChar.Find("pos_top").position + Vector3.up, Quaternion.identity) as Transform;
		trnfDmg.position = new Vector3(m_trnfChar.position.x, m_trnfChar.Find("pos_top").position.y + 1f, m_trnfChar.position.z);
		TweenAlpha tweenAlpha = label.transform.GetComponent<TweenAlpha>();
		tweenAlpha.duration = 1.2f;
		TweenScale tweenScale = trnfDmg.GetComponent<TweenScale>();
		tweenScale.from = new Vector3(0.05f, 0.05f, 1f);
		tweenScale.to = new Vector3(0.015f, 0.015f, 1f);
		TweenPosition tweenPos = trnfDmg.GetComponent<TweenPosition>();
		tweenPos.enabled = false;
		Object.Destroy(trnfDmg.gameObject, 1f);
	}

	public void StopAttack()
	{
		m_bAttack = false;
		if (m_trnfAtkEff != null)
		{
			Object.Destroy(m_trnfAtkEff.gameObject);
		}
		m_animator.SetBool("IsAttack", m_bAttack);
	}

	/// <summary>
	/// Applies a basic hit from a Monster-tagged attacker and ignores any other tag. CMonster
	/// attackers can crit and get an attribute bonus; CFreeMonster attackers can crit but show the
	/// plain damage number.
	/// </summary>
	public void Damaged(GameObject gmObjMon)
	{
		if (!(gmObjMon.tag == "Monster"))
		{
			return;
		}
		CMonster monster = gmObjMon.GetComponent<CMonster>();
		if (monster != null)
		{
			float fAp = monster.Ap;
			bool bCritical = false;
			// The roll is uniform on 1 to 100; e.g. CriticalRatio 0.1 crits when the roll is 10 or
			// less, about 9 of 99, roughly 9.1%. A crit doubles the attack and shakes the camera.
			if (Random.Range(1f, 100f) <= monster.Monster.CriticalRatio * 100f)
			{
				fAp *= 2f;
				bCritical = true;
				Transform trnfCrtEff = Object.Instantiate(m_heroVO.CriticalEffect, base.transform.position, base.transform.rotation) as Transform;
				Object.Destroy(trnfCrtEff.gameObject, 1f);
				PlaySoundHandler(60);
				Camera.main.SendMessage("OnShakeCamera");
			}
			// Defence curve with K = 1000 + 20 × EnchantLevel. Example: Ap 500, EnchantLevel 5 (K
			// 1100) and DefencePoint 400 give 500 × 1100 / 1500 = 366.67, truncated to 366.
			int nDmg = (int)(fAp * (float)(1000 + 20 * m_heroVO.EnchantLevel) / ((float)(1000 + 20 * m_heroVO.EnchantLevel) + m_heroVO.DefencePoint));
			// If (monster attribute + 2) mod 5 equals the hero's attribute, damage gains 10%; e.g.
			// monster 1 against hero 3 turns 366 into 402.
			if ((monster.Monster.AttributeType + 2) % 5 == m_heroVO.AttributeType)
			{
				nDmg = (int)((float)nDmg * 1.1f);
			}
			if (monster.Monster.AttackedSoundEffect != null)
			{
				audio.PlayOneShot(monster.Monster.AttackedSoundEffect);
			}
			// HP is lowered before the floating number and DamageProcess, so DamageProcess sees
			// the new value.
			m_heroVO.AddHealthPoint(-nDmg);
			if (bCritical)
			{
				DamageCriticalEffect(nDmg);
			}
			else
			{
				DamageEffect(nDmg);
			}
			DamageProcess();
		}
		else
		{
			// A CFreeMonster crit doubles damage and shows the critical text prefab, but gets no
			// attribute bonus, and the plain number is still shown.
			CFreeMonster freeMonster = gmObjMon.GetComponent<CFreeMonster>();
			float fAp = freeMonster.Ap;
			if (Random.Range(1f, 100f) <= freeMonster.Monster.CriticalRatio * 100f)
			{
				fAp *= 2f;
				Transform trnfCrtEff = Object.Instantiate(m_heroVO.CriticalEffect, base.transform.position, base.transform.rotation) as Transform;
				Object.Destroy(trnfCrtEff.gameObject, 1f);
				PlaySoundHandler(60);
				Camera.main.SendMessage("OnShakeCamera");
				Transform trnfCrtTxt = Object.Instantiate(m_trnfCrtTxtPrf, m_trnfChar.Find("pos_top").position, Quaternion.identity) as Transform;
				TweenPosition tweenPos = trnfCrtTxt.GetComponent<TweenPosition>();
				tweenPos.from = m_trnfChar.Find("pos_top").position + Vector3.up * 0.4f;
				tweenPos.to = m_trnfChar.Find("pos_top").position + Vector3.up * 4f;
				Object.Destroy(trnfCrtTxt.gameObject, 1f);
			}
			int nDmg = (int)(fAp * (float)(1000 + 20 * m_heroVO.EnchantLevel) / ((float)(1000 + 20 * m_heroVO.EnchantLevel) + m_heroVO.DefencePoint));
			if (freeMonster.Monster.AttackedSoundEffect != null)
			{
				audio.PlayOneShot(freeMonster.Monster.AttackedSoundEffect);
			}
			m_heroVO.AddHealthPoint(-nDmg);
			DamageEffect(nDmg);
			DamageProcess();
		}
	}

	/// <summary>
	/// Plain hit with the same defence curve but no critical roll and no attribute bonus.
	/// </summary>
	private void Damaged2(CMonster mon)
	{
		int nDmg = (int)(mon.Ap * (float)(1000 + 20 * m_heroVO.EnchantLevel) / ((float)(1000 + 20 * m_heroVO.EnchantLevel) + m_heroVO.DefencePoint));
		m_heroVO.AddHealthPoint(-nDmg);
		DamageEffect(nDmg);
		audio.PlayOneShot(mon.Monster.AttackedSoundEffect);
		DamageProcess();
	}

	private void Damaged2(CFreeMonster mon)
	{
		int nDmg = (int)(mon.Ap * (float)(1000 + 20 * m_heroVO.EnchantLevel) / ((float)(1000 + 20 * m_heroVO.EnchantLevel) + m_heroVO.DefencePoint));
		m_heroVO.AddHealthPoint(-nDmg);
		DamageEffect(nDmg);
		audio.PlayOneShot(mon.Monster.AttackedSoundEffect);
		DamageProcess();
	}

	/// <summary>
	/// Forces the dead state without checking HP. Unlike DamageProcess, it sends nothing to the
	/// monsters.
	/// </summary>
	public void StopAndFinish()
	{
		UISlider slider = null;
		if (m_trnfHpBar != null)
		{
			slider = m_trnfHpBar.Find("Progress Bar").GetComponent<UISlider>();
		}
		if (m_trnfHpBar != null)
		{
			slider.value = 0f;
			slider.alpha = 0f;
		}
		PlaySoundHandler(4);
		m_bDead = true;
		m_animator.SetBool("IsDead", m_bDead);
		m_navMeshAgent.Stop(true);
	}

	/// <summary>
	/// Marks the summon finished, which freezes Update's AI and auto skills, and after 0.5 s turns
	/// it to face the camera.
	/// </summary>
	public void Finish()
	{
		m_bFinish = true;
		m_animator.SetBool("IsFinish", m_bFinish);
		StartCoroutine("SummonCeremony");
		m_navMeshAgent.Stop(true);
	}

	private IEnumerator SummonCeremony()
	{
		yield return new WaitForSeconds(0.5f);
		// Looks at the camera's X and Z at the summon's own height, so it turns without tilting.
		base.transform.LookAt(new Vector3(Camera.main.transform.position.x, base.transform.position.y, Camera.main.transform.position.z));
	}

	/// <summary>
	/// Called after every HP loss. It either refreshes the bar ratio or, on the first time HP is 0
	/// or less, runs the death sequence; the m_bDead guard keeps that sequence from running twice.
	/// </summary>
	private void DamageProcess()
	{
		UISlider slider = null;
		if (m_trnfHpBar != null)
		{
			slider = m_trnfHpBar.Find("Progress Bar").GetComponent<UISlider>();
		}
		if (!m_bDead)
		{
			if (m_heroVO.CurrentHealthPoint <= 0f)
			{
				// Stopping by name halts every StartSkillAttack run on this component, so no
				// further skill waves go out after death.
				StopCoroutine("StartSkillAttack");
				if (m_trnfHpBar != null)
				{
					slider.value = 0f;
					slider.alpha = 0f;
				}
				GameObject[] monsters = GameObject.FindGameObjectsWithTag("Monster");
				foreach (GameObject gmObjMon in monsters)
				{
					if (gmObjMon.tag == "Monster")
					{
						// Every Monster-tagged object is sent StopSummonAttack.
						gmObjMon.SendMessage("StopSummonAttack");
					}
				}
				PlaySoundHandler(4);
				m_bDead = true;
				m_animator.SetBool("IsDead", m_bDead);
				m_navMeshAgent.Stop(true);
			}
			else if (m_trnfHpBar != null)
			{
				slider.value = m_heroVO.CurrentHealthRatio;
			}
		}
	}

	/// <summary>
	/// Applies an enemy skill hit from a Monster-tagged attacker: the damage first, then a side
	/// effect chosen by skill type. D lowers a stat for a time, T starts damage over time, S stuns
	/// and freezes movement. Objects without CMonster go through the CFreeMonster branch, which
	/// matches except for the attribute bonus.
	/// </summary>
	public void SkillDamaged(SkillAttackObject sklAtkObj)
	{
		if (sklAtkObj.gmObject.tag == "Monster")
		{
			CMonster monster = sklAtkObj.gmObject.GetComponent<CMonster>();
			if (monster != null)
			{
				Transform trnfDmgPos = m_trnfChar.Find("pos_damage");
				// The general hit effect lasts 2 s and the skill-specific one 3 s.
				int nEffTm = 2;
				if (sklAtkObj.skillVO.skillAttackedEffectPrefab != null)
				{
					Transform trnfAtkdEff = Object.Instantiate(sklAtkObj.skillVO.skillAttackedEffectPrefab, trnfDmgPos.position, trnfDmgPos.rotation) as Transform;
					Object.Destroy(trnfAtkdEff.gameObject, 3f);
				}
				if (sklAtkObj.skillVO.skillGeneralAttackedEffectPrefab != null)
				{
					Transform trnfGenAtkdEff = Object.Instantiate(sklAtkObj.skillVO.skillGeneralAttackedEffectPrefab, trnfDmgPos.position, trnfDmgPos.rotation) as Transform;
					Object.Destroy(trnfGenAtkdEff.gameObject, nEffTm);
				}
				// AttackTotalPoint × skillAttackPoint, then the same defence curve. Example: 800 ×
				// 1.5 × 1100 / (1100 + 400) = 880.
				int nDmg = (int)((float)monster.Monster.AttackTotalPoint * sklAtkObj.skillVO.skillAttackPoint * (float)(1000 + 20 * m_heroVO.EnchantLevel) / ((float)(1000 + 20 * m_heroVO.EnchantLevel) + m_heroVO.DefencePoint));
				if ((monster.Monster.AttributeType + 2) % 5 == m_heroVO.AttributeType)
				{
					nDmg = (int)((float)nDmg * 1.1f);
				}
				m_heroVO.AddHealthPoint(-nDmg);
				DamageEffect(nDmg);
				DamageProcess();
				if (sklAtkObj.skillVO.skillType == "D")
				{
					if (sklAtkObj.skillVO.stat == "A")
					{
						// The running timer is stopped first, so a new hit restarts the full
						// duration instead of an older timer clearing the new debuff early.
						StopCoroutine("StartDebuffAttack");
						m_heroVO.DebuffAttack = sklAtkObj.skillVO.incRatio;
						m_trnfDebufAtk = (Object.Instantiate(sklAtkObj.skillVO.DebuffEffect, base.transform.position, base.transform.rotation) as Transform);
						m_trnfDebufAtk.parent = m_trnfChar;
						Object.Destroy(m_trnfDebufAtk.gameObject, sklAtkObj.skillVO.effectTime);
						TextEffect("[FF3C00]Atk Down[-]");
						m_nDebufAtkTm = sklAtkObj.skillVO.effectTime;
						StartCoroutine("StartDebuffAttack");
					}
					else if (sklAtkObj.skillVO.stat == "D")
					{
						StopCoroutine("StartDebuffDefense");
						m_heroVO.DebuffDefense = sklAtkObj.skillVO.incRatio;
						m_trnfDebufDef = (Object.Instantiate(sklAtkObj.skillVO.DebuffEffect, base.transform.position, base.transform.rotation) as Transform);
						m_trnfDebufDef.parent = m_trnfChar;
						Object.Destroy(m_trnfDebufDef.gameObject, sklAtkObj.skillVO.effectTime);
						TextEffect("[FF3C00]Def Down[-]");
						m_nDebufDefTm = sklAtkObj.skillVO.effectTime;
						StartCoroutine("StartDebuffDefense");
					}
					else if (sklAtkObj.skillVO.stat == "S")
					{
						StopCoroutine("StartDebuffAttackSpeed");
						m_heroVO.DebuffAttackSpeed = sklAtkObj.skillVO.incRatio;
						m_trnfDebufAtkSpd = (Object.Instantiate(sklAtkObj.skillVO.DebuffEffect, base.transform.position, base.transform.rotation) as Transform);
						m_trnfDebufAtkSpd.parent = m_trnfChar;
						Object.Destroy(m_trnfDebufAtkSpd.gameObject, sklAtkObj.skillVO.effectTime);
						TextEffect("[FF3C00]Atk Spd Down[-]");
						m_nDebufAtkSpdTm = sklAtkObj.skillVO.effectTime;
						StartCoroutine("StartDebuffAttackSpeed");
					}
				}
				else if (sklAtkObj.skillVO.skillType == "T")
				{
					if (sklAtkObj.skillVO.stat == "P")
					{
						int nPosnCnt = m_nPosnCnt;
						// Ticks are one per 0.5 s; e.g. effectTime 5 gives 10 ticks. Per-tick
						// damage is ceil(AttackTotalPoint × incRatio / ticks), so 800 × 0.5 / 10 =
						// 40.
						m_nPosnCnt = (int)((float)sklAtkObj.skillVO.effectTime / 0.5f);
						m_nPosnDmg = (int)Mathf.Ceil((float)monster.Monster.AttackTotalPoint * sklAtkObj.skillVO.incRatio / (float)m_nPosnCnt);
						// A coroutine is started only if none was running (old count 0). A running
						// one picks up the new count and damage, so repeated hits refresh the
						// poison rather than stack it.
						if (nPosnCnt == 0)
						{
							StartCoroutine("ProcessPoison");
						}
						// The poison visual is created once and reused while it exists.
						if (m_trnfPosn == null)
						{
							m_trnfPosn = (Object.Instantiate(sklAtkObj.skillVO.DebuffEffect, base.transform.position, base.transform.rotation) as Transform);
							m_trnfPosn.parent = m_trnfChar;
						}
						TextEffect("[FF3C00]中毒[-]");
					}
					else if (sklAtkObj.skillVO.stat == "B")
					{
						int nBldCnt = m_nBldCnt;
						m_nBldCnt = (int)((float)sklAtkObj.skillVO.effectTime / 0.5f);
						m_nBldDmg = (int)Mathf.Ceil((float)monster.Monster.AttackTotalPoint * sklAtkObj.skillVO.incRatio / (float)m_nBldCnt);
						if (nBldCnt == 0)
						{
							StartCoroutine("ProcessBlood");
						}
						if (m_trnfBld == null)
						{
							m_trnfBld = (Object.Instantiate(sklAtkObj.skillVO.DebuffEffect, base.transform.position, base.transform.rotation) as Transform);
							m_trnfBld.parent = m_trnfChar;
						}
						TextEffect("[FF3C00]出血[-]");
					}
					else if (sklAtkObj.skillVO.stat == "F")
					{
						int nFireCnt = m_nFireCnt;
						m_nFireCnt = (int)((float)sklAtkObj.skillVO.effectTime / 0.5f);
						m_nFireDmg = (int)Mathf.Ceil((float)monster.Monster.AttackTotalPoint * sklAtkObj.skillVO.incRatio / (float)m_nFireCnt);
						if (nFireCnt == 0)
						{
							StartCoroutine("ProcessFire");
						}
						if (m_trnfFire == null)
						{
							m_trnfFire = (Object.Instantiate(sklAtkObj.skillVO.DebuffEffect, base.transform.position, base.transform.rotation) as Transform);
							m_trnfFire.parent = m_trnfChar;
						}
						TextEffect("[FF3C00]火傷[-]");
					}
				}
				else if (sklAtkObj.skillVO.skillType == "S")
				{
					// Any crowd-control hit freezes AI movement until every stun-type visual has
					// been removed.
					m_bStop = true;
					Transform trnfTop = m_trnfChar.Find("pos_top");
					if (sklAtkObj.skillVO.stat == "S")
					{
						if (m_trnfStun == null)
						{
							m_trnfStun = (Object.Instantiate(sklAtkObj.skillVO.DebuffEffect, new Vector3(trnfTop.position.x, trnfTop.position.y + 0.5f, trnfTop.position.z), base.transform.rotation) as Transform);
							m_trnfStun.parent = m_trnfChar;
						}
						// Each hit starts its own timer and raises the counter; the visual stays
						// until the last pending timer ends.
						StartCoroutine("ProcessStun", sklAtkObj.skillVO.effectTime);
						m_nStunCnt++;
						TextEffect("[FF3C00]気絶[-]");
					}
					else if (sklAtkObj.skillVO.stat == "I")
					{
						if (m_trnfIce == null)
						{
							m_trnfIce = (Object.Instantiate(sklAtkObj.skillVO.DebuffEffect, base.transform.position, base.transform.rotation) as Transform);
							m_trnfIce.parent = m_trnfChar;
						}
						StartCoroutine("ProcessIce", sklAtkObj.skillVO.effectTime);
						m_nIceCnt++;
						TextEffect("[FF3C00]凍結[-]");
					}
					else if (sklAtkObj.skillVO.stat == "P")
					{
						if (m_trnfPanic == null)
						{
							m_trnfPanic = (Object.Instantiate(sklAtkObj.skillVO.DebuffEffect, base.transform.position, base.transform.rotation) as Transform);
							m_trnfPanic.parent = m_trnfChar;
						}
						StartCoroutine("ProcessPanic", sklAtkObj.skillVO.effectTime);
						m_nPanicCnt++;
						TextEffect("[FF3C00]恐怖[-]");
					}
					else if (sklAtkObj.skillVO.stat == "L")
					{
						if (m_trnfElcStk == null)
						{
							m_trnfElcStk = (Object.Instantiate(sklAtkObj.skillVO.DebuffEffect, m_trnfChar.Find("pos_middle").position, base.transform.rotation) as Transform);
							m_trnfElcStk.parent = m_trnfChar.Find("pos_middle");
						}
						StartCoroutine("ProcessEShock", sklAtkObj.skillVO.effectTime);
						m_nEShkCnt++;
						TextEffect("[FF3C00]感電[-]");
					}
					// Movement, attack and damage flags are cleared at once so the animator leaves
					// those poses.
					m_navMeshAgent.Stop(true);
					m_bMove = false;
					m_bAttack = false;
					if (m_trnfAtkEff != null)
					{
						Object.Destroy(m_trnfAtkEff.gameObject);
					}
					m_bDamage = false;
					m_animator.SetBool("IsMove", m_bMove);
					m_animator.SetBool("IsAttack", m_bAttack);
					m_animator.SetBool("IsDamage", m_bDamage);
				}
			}
			else
			{
				// Same handling as the CMonster branch but without the attribute bonus.
				CFreeMonster freeMonster = sklAtkObj.gmObject.GetComponent<CFreeMonster>();
				Transform trnfDmgPos = m_trnfChar.Find("pos_damage");
				int nEffTm = 2;
				if (sklAtkObj.skillVO.skillAttackedEffectPrefab != null)
				{
					Transform trnfAtkdEff = Object.Instantiate(sklAtkObj.skillVO.skillAttackedEffectPrefab, trnfDmgPos.position, trnfDmgPos.rotation) as Transform;
					Object.Destroy(trnfAtkdEff.gameObject, 3f);
				}
				if (sklAtkObj.skillVO.skillGeneralAttackedEffectPrefab != null)
				{
					Transform trnfGenAtkdEff = Object.Instantiate(sklAtkObj.skillVO.skillGeneralAttackedEffectPrefab, trnfDmgPos.position, trnfDmgPos.rotation) as Transform;
					Object.Destroy(trnfGenAtkdEff.gameObject, nEffTm);
				}
				int nDmg = (int)((float)freeMonster.Monster.AttackTotalPoint * sklAtkObj.skillVO.skillAttackPoint * (float)(1000 + 20 * m_heroVO.EnchantLevel) / ((float)(1000 + 20 * m_heroVO.EnchantLevel) + m_heroVO.DefencePoint));
				m_heroVO.AddHealthPoint(-nDmg);
				DamageEffect(nDmg);
				DamageProcess();
				if (sklAtkObj.skillVO.skillType == "D")
				{
					if (sklAtkObj.skillVO.stat == "A")
					{
						StopCoroutine("StartDebuffAttack");
						m_heroVO.DebuffAttack = sklAtkObj.skillVO.incRatio;
						m_trnfDebufAtk = (Object.Instantiate(sklAtkObj.skillVO.DebuffEffect, base.transform.position, base.transform.rotation) as Transform);
						m_trnfDebufAtk.parent = m_trnfChar;
						Object.Destroy(m_trnfDebufAtk.gameObject, sklAtkObj.skillVO.effectTime);
						TextEffect("[FF3C00]Atk Down[-]");
						m_nDebufAtkTm = sklAtkObj.skillVO.effectTime;
						StartCoroutine("StartDebuffAttack");
					}
					else if (sklAtkObj.skillVO.stat == "D")
					{
						StopCoroutine("StartDebuffDefense");
						m_heroVO.DebuffDefense = sklAtkObj.skillVO.incRatio;
						m_trnfDebufDef = (Object.Instantiate(sklAtkObj.skillVO.DebuffEffect, base.transform.position, base.transform.rotation) as Transform);
						m_trnfDebufDef.parent = m_trnfChar;
						Object.Destroy(m_trnfDebufDef.gameObject, sklAtkObj.skillVO.effectTime);
						TextEffect("[FF3C00]Def Down[-]");
						m_nDebufDefTm = sklAtkObj.skillVO.effectTime;
						StartCoroutine("StartDebuffDefense");
					}
					else if (sklAtkObj.skillVO.stat == "S")
					{
						StopCoroutine("StartDebuffAttackSpeed");
						m_heroVO.DebuffAttackSpeed = sklAtkObj.skillVO.incRatio;
						m_trnfDebufAtkSpd = (Object.Instantiate(sklAtkObj.skillVO.DebuffEffect, base.transform.position, base.transform.rotation) as Transform);
						m_trnfDebufAtkSpd.parent = m_trnfChar;
						Object.Destroy(m_trnfDebufAtkSpd.gameObject, sklAtkObj.skillVO.effectTime);
						TextEffect("[FF3C00]Atk Spd Down[-]");
						m_nDebufAtkSpdTm = sklAtkObj.skillVO.effectTime;
						StartCoroutine("StartDebuffAttackSpeed");
					}
				}
				else if (sklAtkObj.skillVO.skillType == "T")
				{
					if (sklAtkObj.skillVO.stat == "P")
					{
						int nPosnCnt = m_nPosnCnt;
						m_nPosnCnt = (int)((float)sklAtkObj.skillVO.effectTime / 0.5f);
						m_nPosnDmg = (int)Mathf.Ceil((float)freeMonster.Monster.AttackTotalPoint * sklAtkObj.skillVO.incRatio / (float)m_nPosnCnt);
						if (nPosnCnt == 0)
						{
							StartCoroutine("ProcessPoison");
						}
						if (m_trnfPosn == null)
						{
							m_trnfPosn = (Object.Instantiate(sklAtkObj.skillVO.DebuffEffect, base.transform.position, base.transform.rotation) as Transform);
							m_trnfPosn.parent = m_trnfChar;
						}
						TextEffect("[FF3C00]中毒[-]");
					}
					else if (sklAtkObj.skillVO.stat == "B")
					{
						int nBldCnt = m_nBldCnt;
						m_nBldCnt = (int)((float)sklAtkObj.skillVO.effectTime / 0.5f);
						m_nBldDmg = (int)Mathf.Ceil((float)freeMonster.Monster.AttackTotalPoint * sklAtkObj.skillVO.incRatio / (float)m_nBldCnt);
						if (nBldCnt == 0)
						{
							StartCoroutine("ProcessBlood");
						}
						if (m_trnfBld == null)
						{
							m_trnfBld = (Object.Instantiate(sklAtkObj.skillVO.DebuffEffect, base.transform.position, base.transform.rotation) as Transform);
							m_trnfBld.parent = m_trnfChar;
						}
						TextEffect("[FF3C00]出血[-]");
					}
					else if (sklAtkObj.skillVO.stat == "F")
					{
						int nFireCnt = m_nFireCnt;
						m_nFireCnt = (int)((float)sklAtkObj.skillVO.effectTime / 0.5f);
						m_nFireDmg = (int)Mathf.Ceil((float)freeMonster.Monster.AttackTotalPoint * sklAtkObj.skillVO.incRatio / (float)m_nFireCnt);
						if (nFireCnt == 0)
						{
							StartCoroutine("ProcessFire");
						}
						if (m_trnfFire == null)
						{
							m_trnfFire = (Object.Instantiate(sklAtkObj.skillVO.DebuffEffect, base.transform.position, base.transform.rotation) as Transform);
							m_trnfFire.parent = m_trnfChar;
						}
						TextEffect("[FF3C00]火傷[-]");
					}
				}
				else if (sklAtkObj.skillVO.skillType == "S")
				{
					m_bStop = true;
					Transform trnfTop = m_trnfChar.Find("pos_top");
					if (sklAtkObj.skillVO.stat == "S")
					{
						if (m_trnfStun == null)
						{
							m_trnfStun = (Object.Instantiate(sklAtkObj.skillVO.DebuffEffect, new Vector3(trnfTop.position.x, trnfTop.position.y + 0.5f, trnfTop.position.z), base.transform.rotation) as Transform);
							m_trnfStun.parent = m_trnfChar;
						}
						StartCoroutine("ProcessStun", sklAtkObj.skillVO.effectTime);
						m_nStunCnt++;
						TextEffect("[FF3C00]気絶[-]");
					}
					else if (sklAtkObj.skillVO.stat == "I")
					{
						if (m_trnfIce == null)
						{
							m_trnfIce = (Object.Instantiate(sklAtkObj.skillVO.DebuffEffect, base.transform.position, base.transform.rotation) as Transform);
							m_trnfIce.parent = m_trnfChar;
						}
						StartCoroutine("ProcessIce", sklAtkObj.skillVO.effectTime);
						m_nIceCnt++;
						TextEffect("[FF3C00]凍結[-]");
					}
					else if (sklAtkObj.skillVO.stat == "P")
					{
						if (m_trnfPanic == null)
						{
							m_trnfPanic = (Object.Instantiate(sklAtkObj.skillVO.DebuffEffect, base.transform.position, base.transform.rotation) as Transform);
							m_trnfPanic.parent = m_trnfChar;
						}
						StartCoroutine("ProcessPanic", sklAtkObj.skillVO.effectTime);
						m_nPanicCnt++;
						TextEffect("[FF3C00]恐怖[-]");
					}
					else if (sklAtkObj.skillVO.stat == "L")
					{
						if (m_trnfElcStk == null)
						{
							m_trnfElcStk = (Object.Instantiate(sklAtkObj.skillVO.DebuffEffect, m_trnfChar.Find("pos_middle").position, base.transform.rotation) as Transform);
							m_trnfElcStk.parent = m_trnfChar.Find("pos_middle");
						}
						StartCoroutine("ProcessEShock", sklAtkObj.skillVO.effectTime);
						m_nEShkCnt++;
						TextEffect("[FF3C00]感電[-]");
					}
					m_navMeshAgent.Stop(true);
					m_bMove = false;
					m_bAttack = false;
					if (m_trnfAtkEff != null)
					{
						Object.Destroy(m_trnfAtkEff.gameObject);
					}
					m_bDamage = false;
					m_animator.SetBool("IsMove", m_bMove);
					m_animator.SetBool("IsAttack", m_bAttack);
					m_animator.SetBool("IsDamage", m_bDamage);
				}
			}
		}
	}

	/// <summary>
	/// Deals one tick of m_nPosnDmg every 0.5 s until the count is 0. Trace with a count of 2:
	/// wait, tick (count 1), wait, tick (count 0), then the loop top sees 0 and ends. That is 2
	/// ticks over 1 s.
	/// </summary>
	private IEnumerator ProcessPoison()
	{
		while (true)
		{
			if (m_nPosnCnt == 0)
			{
				// The field is not reset, but Unity's == then reports it as null, so the next
				// poison hit creates a new visual.
				Object.DestroyImmediate(m_trnfPosn.gameObject);
				m_nPosnDmg = 0;
				break;
			}
			yield return new WaitForSeconds(0.5f);
			int nCnt;
			// Post-decrement: the tick applies only if the count before this wait was above 0.
			m_nPosnCnt = (nCnt = m_nPosnCnt) - 1;
			if (nCnt > 0)
			{
				m_heroVO.AddHealthPoint(-1 * m_nPosnDmg);
				DamageEffect(m_nPosnDmg);
				DamageProcess();
			}
		}
	}

	private IEnumerator ProcessBlood()
	{
		while (true)
		{
			if (m_nBldCnt == 0)
			{
				Object.DestroyImmediate(m_trnfBld.gameObject);
				m_nBldDmg = 0;
				break;
			}
			yield return new WaitForSeconds(0.5f);
			int nCnt;
			m_nBldCnt = (nCnt = m_nBldCnt) - 1;
			if (nCnt > 0)
			{
				m_heroVO.AddHealthPoint(-1 * m_nBldDmg);
				DamageEffect(m_nBldDmg);
				DamageProcess();
			}
		}
	}

	private IEnumerator ProcessFire()
	{
		while (true)
		{
			if (m_nFireCnt == 0)
			{
				Object.DestroyImmediate(m_trnfFire.gameObject);
				m_nFireDmg = 0;
				break;
			}
			yield return new WaitForSeconds(0.5f);
			int nCnt;
			m_nFireCnt = (nCnt = m_nFireCnt) - 1;
			if (nCnt > 0)
			{
				m_heroVO.AddHealthPoint(-1 * m_nFireDmg);
				DamageEffect(m_nFireDmg);
				DamageProcess();
			}
		}
	}

	/// <summary>
	/// Counts the crowd-control visuals still alive; 0 means m_bStop can be lifted.
	/// </summary>
	private int GetStunCount()
	{
		int nCnt = 0;
		if (m_trnfStun != null)
		{
			nCnt++;
		}
		if (m_trnfIce != null)
		{
			nCnt++;
		}
		if (m_trnfPanic != null)
		{
			nCnt++;
		}
		if (m_trnfElcStk != null)
		{
			nCnt++;
		}
		return nCnt;
	}

	/// <summary>
	/// Example: stuns of 3 s at t=0 and t=2 raise the count to 2. At t=3 it drops to 1 and the
	/// visual stays; at t=5 it reaches 0 and the visual is removed.
	/// </summary>
	private IEnumerator ProcessStun(int nSec)
	{
		m_bMove = false;
		m_animator.SetBool("IsMove", m_bMove);
		yield return new WaitForSeconds(nSec);
		m_nStunCnt--;
		if (m_nStunCnt <= 0)
		{
			if (m_trnfStun != null)
			{
				Object.Destroy(m_trnfStun.gameObject);
				m_trnfStun = null;
			}
			// Movement returns only when no ice, panic or shock visual is left either.
			if (GetStunCount() == 0)
			{
				m_bStop = false;
			}
		}
	}

	private IEnumerator ProcessIce(int nSec)
	{
		m_bMove = false;
		m_animator.SetBool("IsMove", m_bMove);
		yield return new WaitForSeconds(nSec);
		m_nIceCnt--;
		if (m_nIceCnt <= 0)
		{
			if (m_trnfIce != null)
			{
				Object.Destroy(m_trnfIce.gameObject);
				m_trnfIce = null;
			}
			if (GetStunCount() == 0)
			{
				m_bStop = false;
			}
		}
	}

	private IEnumerator ProcessPanic(int nSec)
	{
		m_bMove = false;
		m_animator.SetBool("IsMove", m_bMove);
		yield return new WaitForSeconds(nSec);
		m_nPanicCnt--;
		if (m_nPanicCnt <= 0)
		{
			if (m_trnfPanic != null)
			{
				Object.Destroy(m_trnfPanic.gameObject);
				m_trnfPanic = null;
			}
			if (GetStunCount() == 0)
			{
				m_bStop = false;
			}
		}
	}

	private IEnumerator ProcessEShock(int nSec)
	{
		m_bMove = false;
		m_animator.SetBool("IsMove", m_bMove);
		yield return new WaitForSeconds(nSec);
		m_nEShkCnt--;
		if (m_nEShkCnt <= 0)
		{
			if (m_trnfElcStk != null)
			{
				Object.DestroyImmediate(m_trnfElcStk.gameObject);
				m_trnfElcStk = null;
			}
			if (GetStunCount() == 0)
			{
				m_bStop = false;
			}
		}
	}

	/// <summary>
	/// Waits the time stored when this coroutine began, then clears the attack debuff; the two
	/// coroutines below do the same for defence and attack speed.
	/// </summary>
	private IEnumerator StartDebuffAttack()
	{
		yield return new WaitForSeconds(m_nDebufAtkTm);
		m_heroVO.DebuffAttack = 0f;
	}

	private IEnumerator StartDebuffDefense()
	{
		yield return new WaitForSeconds(m_nDebufDefTm);
		m_heroVO.DebuffDefense = 0f;
	}

	private IEnumerator StartDebuffAttackSpeed()
	{
		yield return new WaitForSeconds(m_nDebufAtkSpdTm);
		m_heroVO.DebuffAttackSpeed = 0f;
	}

	/// <summary>
	/// After a 0.01 s pause, a stopped summon drops its poses. Otherwise, if no skill is selected,
	/// it takes the pending skill target, or the nearest monster, as its normal target and moves
	/// toward or attacks it.
	/// </summary>
	private IEnumerator GoNext()
	{
		yield return new WaitForSeconds(0.01f);
		if (m_bStop)
		{
			m_bMove = false;
			m_bAttack = false;
			if (m_trnfAtkEff != null)
			{
				Object.Destroy(m_trnfAtkEff.gameObject);
			}
			m_bDamage = false;
			m_animator.SetBool("IsMove", m_bMove);
			m_animator.SetBool("IsAttack", m_bAttack);
			m_animator.SetBool("IsDamage", m_bDamage);
		}
		else
		{
			if (m_heroVO.SelectedSkillIndex != -1)
			{
				yield break;
			}
			m_heroVO.SelectedSkillIndex = -1;
			GameObject gmObj = null;
			if (m_trgtSkMon != null && m_trgtSkMon.tag == "Monster")
			{
				gmObj = m_trgtSkMon;
				m_trgtSkMon = null;
			}
			else
			{
				gmObj = GetMinDistMonster();
			}
			if (gmObj != null)
			{
				AttackMonster("A", gmObj, m_heroVO.AttackRange);
			}
		}
	}

	/// <summary>
	/// Carries out the selected skill: resets its cooldown and spends it, shakes the camera, then
	/// branches on skill type. Damaging types spawn effects and start StartSkillAttack, buffs set a
	/// timed stat boost, and heals restore HP.
	/// </summary>
	public override void SkillAttackHandler()
	{
		if (m_heroVO.SelectedSkillIndex == -1)
		{
			return;
		}
		if (m_heroVO.SelectedSkillIndex > -1)
		{
			m_heroVO.ResetSkillCoolTime(m_heroVO.SelectedSkillIndex);
			m_heroVO.UseSkill(m_heroVO.SelectedSkillIndex);
			Camera.main.SendMessage("OnShakeCamera");
			if (m_heroVO.SkillType == "A" || m_heroVO.SkillType == "T" || m_heroVO.SkillType == "S" || m_heroVO.SkillType == "D")
			{
				Vector3 v3MonPos = base.transform.position;
				Vector3 v3PlayerPos = base.transform.position;
				// Effect position 0 uses root positions and 1 uses pos_middle. When there is no
				// skill target, the monster-side position falls back to the summon itself.
				switch (m_heroVO.SkillEffect2Position)
				{
				case 0:
					if (m_heroVO.SkillEffect2Object == "P")
					{
						v3PlayerPos = base.transform.position;
					}
					else if (m_trgtSkMon == null)
					{
						v3MonPos = base.transform.position;
					}
					else
					{
						v3MonPos = m_trgtSkMon.transform.position;
					}
					break;
				case 1:
					if (m_heroVO.SkillEffect2Object == "P")
					{
						v3PlayerPos = m_trnfChar.transform.Find("pos_middle").position;
					}
					else if (m_trgtSkMon == null)
					{
						v3MonPos = m_trnfChar.transform.Find("pos_middle").position;
					}
					else
					{
						CMonster monster = m_trgtSkMon.GetComponent<CMonster>();
						if (monster != null)
						{
							v3MonPos = monster.trnfChar.Find("pos_middle").position;
						}
						else
						{
							CFreeMonster freeMonster = m_trgtSkMon.GetComponent<CFreeMonster>();
							v3MonPos = freeMonster.trnfChar.Find("pos_middle").position;
						}
					}
					break;
				}
				if (m_heroVO.SkillEffect2 != null)
				{
					Transform trnfEff2 = null;
					if (m_heroVO.SkillEffect2Object == "P")
					{
						trnfEff2 = (Object.Instantiate(m_heroVO.SkillEffect2, v3PlayerPos, base.transform.rotation) as Transform);
					}
					else if (m_heroVO.SkillEffect2Object == "M")
					{
						trnfEff2 = (Object.Instantiate(m_heroVO.SkillEffect2, v3MonPos, base.transform.rotation) as Transform);
					}
					// The secondary effect is cleared after 3 s.
					Object.Destroy(trnfEff2.gameObject, 3f);
				}
				if (m_heroVO.SkillProjectileEffect != null)
				{
					Transform trnfProjectile = Object.Instantiate(m_heroVO.SkillProjectileEffect, m_trnfChar.transform.Find("pos_bullet").position, base.transform.rotation) as Transform;
					// The projectile is pushed forward with force 50 and removed after 1 s; only
					// the visual is spawned here, and damage comes from StartSkillAttack.
					trnfProjectile.rigidbody.AddForce(base.transform.forward * 50f);
					Object.Destroy(trnfProjectile.gameObject, 1f);
				}
				StartCoroutine("StartSkillAttack", v3MonPos);
			}
			else if (m_heroVO.SkillType == "B")
			{
				Transform trnfBuffEff = null;
				// The buff amount is IncRatio, and the effect lasts EffectTime seconds; the
				// defence buff hangs on pos_middle, the others on the model root.
				switch (m_heroVO.Stat)
				{
				case "D":
					m_heroVO.BuffDefence = m_heroVO.IncRatio;
					trnfBuffEff = (Object.Instantiate(m_heroVO.SkillEffect2, m_trnfChar.Find("pos_middle").position, base.transform.rotation) as Transform);
					trnfBuffEff.parent = m_trnfChar.Find("pos_middle");
					Object.Destroy(trnfBuffEff.gameObject, m_heroVO.EffectTime);
					TextEffect("[00EA37]Def  Up![-]");
					break;
				case "A":
					m_heroVO.BuffAttack = m_heroVO.IncRatio;
					trnfBuffEff = (Object.Instantiate(m_heroVO.SkillEffect2, base.transform.position, base.transform.rotation) as Transform);
					trnfBuffEff.parent = m_trnfChar;
					Object.Destroy(trnfBuffEff.gameObject, m_heroVO.EffectTime);
					TextEffect("[00EA37]Atk Up![-]");
					break;
				case "S":
					m_heroVO.BuffAttackSpeed = m_heroVO.IncRatio;
					trnfBuffEff = (Object.Instantiate(m_heroVO.SkillEffect2, base.transform.position, base.transform.rotation) as Transform);
					trnfBuffEff.parent = m_trnfChar;
					Object.Destroy(trnfBuffEff.gameObject, m_heroVO.EffectTime);
					TextEffect("[00EA37]Atk Spd Up![-]");
					break;
				case "C":
					m_heroVO.BuffCritical = m_heroVO.IncRatio;
					trnfBuffEff = (Object.Instantiate(m_heroVO.SkillEffect2, base.transform.position, base.transform.rotation) as Transform);
					trnfBuffEff.parent = m_trnfChar;
					Object.Destroy(trnfBuffEff.gameObject, m_heroVO.EffectTime);
					TextEffect("[00EA37]Critical Up![-]");
					break;
				}
				if (trnfBuffEff != null)
				{
					// Stat and EffectTime are read now and passed in, so RemoveBuff clears the
					// same stat later.
					StartCoroutine(RemoveBuff(m_heroVO.Stat, m_heroVO.EffectTime));
				}
			}
			else if (m_heroVO.SkillType == "H" && m_heroVO.CurrentHealthPoint > 0f)
			{
				Transform trnfHealEff = Object.Instantiate(m_heroVO.SkillEffect, m_trnfChar.Find("pos_middle").position, base.transform.rotation) as Transform;
				trnfHealEff.parent = m_trnfChar.Find("pos_middle");
				// Heal = HealthPoint × Character.skillAttack; e.g. 1000 × 0.25 restores 250 and
				// shows 250.
				float fHeal = (float)m_heroVO.HealthPoint * m_heroVO.Character.skillAttack;
				m_heroVO.AddHealthPoint((float)m_heroVO.HealthPoint * m_heroVO.Character.skillAttack);
				HealEffect((int)fHeal);
				Object.Destroy(trnfHealEff.gameObject, m_heroVO.EffectTime);
				UISlider slider = m_trnfHpBar.Find("Progress Bar").GetComponent<UISlider>();
				slider.value = m_heroVO.CurrentHealthRatio;
				TextEffect("[00EA37]ヒール![-]");
			}
		}
	}

	/// <summary>
	/// Deals the area damage of the selected skill in waves: it waits SkillDelay, then sends
	/// SkillCount waves separated by SkillDuration.
	/// </summary>
	private IEnumerator StartSkillAttack(Vector3 v3)
	{
		// The skill is read once at start, because AnimationEndHandler resets SelectedSkillIndex
		// to -1 while the waves may still be running.
		CSkillVO skillVO = m_heroVO.SkillList[m_heroVO.SelectedSkillIndex];
		yield return new WaitForSeconds(skillVO.SkillDelay);
		for (int i = 0; i < skillVO.SkillCount; i++)
		{
			GameObject[] gmObjsMons = GameObject.FindGameObjectsWithTag("Monster");
			foreach (GameObject mon in gmObjsMons)
			{
				float fDist = 0f;
				// "M" centres each wave on the skill target's current position, or on the summon
				// if there is none. "P" centres it on the summon. Any other value leaves the
				// distance at 0, so every monster is hit.
				if (skillVO.skillDamageObject == "M")
				{
					if (m_trgtSkMon == null)
					{
						v3 = base.transform.position;
					}
					else
					{
						v3 = m_trgtSkMon.transform.position;
					}
					fDist = Vector3.Distance(v3, mon.transform.position);
				}
				else if (skillVO.skillDamageObject == "P")
				{
					fDist = Vector3.Distance(base.transform.position, mon.transform.position);
				}
				CMonster monster = mon.GetComponent<CMonster>();
				if (monster != null)
				{
					// The hit radius is skillDamageRange + ReviseRange + 0.5; e.g. 4 + 1 + 0.5
					// reaches 5.5 units.
					if (!(fDist <= skillVO.skillDamageRange + monster.ReviseRange + 0.5f))
					{
						continue;
					}
					bool bTarget = false;
					if (m_trgtSkMon != null && m_trgtSkMon == mon)
					{
						bTarget = true;
					}
					// The flag marks whether this monster is the chosen skill target; DamagedRange
					// is delivered by SendMessage.
					SkillDamage skillDamage = new SkillDamage(0, skillVO, bTarget, true);
					mon.SendMessage("DamagedRange", skillDamage);
				}
				else
				{
					CFreeMonster freeMon = mon.GetComponent<CFreeMonster>();
					if (fDist <= skillVO.skillDamageRange + freeMon.ReviseRange + 0.5f)
					{
						bool bTarget2 = false;
						if (m_trgtSkMon != null && m_trgtSkMon == mon)
						{
							bTarget2 = true;
						}
						SkillDamage skillDamage2 = new SkillDamage(0, skillVO, bTarget2, true);
						mon.SendMessage("DamagedRange", skillDamage2);
					}
				}
			}
			yield return new WaitForSeconds(skillVO.SkillDuration);
		}
	}

	/// <summary>
	/// After nTm seconds, resets only the buff for sDv to 0.
	/// </summary>
	private IEnumerator RemoveBuff(string sDv, int nTm)
	{
		yield return new WaitForSeconds(nTm);
		switch (sDv)
		{
		case "D":
			m_heroVO.BuffDefence = 0f;
			break;
		case "A":
			m_heroVO.BuffAttack = 0f;
			break;
		case "S":
			m_heroVO.BuffAttackSpeed = 0f;
			break;
		case "C":
			m_heroVO.BuffCritical = 0f;
			break;
		}
	}

	/// <summary>
	/// Plays the sound for code nSnd. Codes 1 and 3 play at volume 0.7 and only with an attack
	/// target or a selected skill. Codes 50 and 51 stop the camera's music first. Volume is set
	/// back to 1 after every call.
	/// </summary>
	public override void PlaySoundHandler(int nSnd)
	{
		switch (nSnd)
		{
		case 0:
			audio.PlayOneShot(m_heroVO.RunSoundEffect);
			break;
		case 1:
			audio.volume = 0.7f;
			if (m_trgtMon != null && m_trgtMon.tag == "Monster")
			{
				audio.PlayOneShot(m_heroVO.AttackSoundEffect);
			}
			break;
		case 2:
			audio.PlayOneShot(m_heroVO.AttackedSoundEffect);
			break;
		case 3:
			audio.volume = 0.7f;
			if (m_heroVO.SelectedSkillIndex > -1)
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
		{
			Camera.main.audio.Stop();
			if (audio == null)
			{
				break;
			}
			if (m_bundleSnds != null)
			{
				AudioClip audioClip = m_bundleSnds.Load("001_dg_win_001", typeof(AudioClip)) as AudioClip;
				if (audioClip != null)
				{
					audio.PlayOneShot(m_bundleSnds.Load("001_dg_win_001", typeof(AudioClip)) as AudioClip);
				}
			}
			break;
		}
		}
		audio.volume = 1f;
	}

	/// <summary>
	/// Code 1 spawns the basic-attack effect and, if the hero has a projectile, fires it. Code 2
	/// replaces the attack effect with the skill effect for 3 s.
	/// </summary>
	public override void AnimationEffectHandler(int nEff)
	{
		Transform trnfSkillEff = null;
		switch (nEff)
		{
		case 1:
			if (m_bDead)
			{
				break;
			}
			// Allowed only when almost still (speed under 0.1) or already attacking, and never
			// after Finish.
			if (m_navMeshAgent.velocity.magnitude < 0.1f || m_bAttack)
			{
				if (m_bFinish)
				{
					break;
				}
				if (m_trgtMon != null)
				{
					base.transform.LookAt(m_trgtMon.transform.position);
				}
				m_trnfAtkEff = (Object.Instantiate(m_heroVO.AttackEffect, base.transform.position, base.transform.rotation) as Transform);
				Transform child = m_trnfAtkEff.GetChild(0);
				if (child != null)
				{
					NcAttachPrefab attachPrefab = child.GetComponent<NcAttachPrefab>();
					if (attachPrefab != null)
					{
						// The first child's NcAttachPrefab speed is set to the hero's AttackSpeed.
						attachPrefab.m_fPrefabSpeed = m_heroVO.AttackSpeed;
					}
				}
				m_trnfAtkEff.parent = m_trnfChar;
				Object.Destroy(m_trnfAtkEff.gameObject, 2f);
				if (m_trgtMon != null)
				{
					if (m_heroVO.Projectile != null)
					{
						Transform trnfProjectile = Object.Instantiate(m_heroVO.Projectile, m_trnfChar.transform.Find("pos_bullet").position, base.transform.rotation) as Transform;
						CProjectile projectile = trnfProjectile.GetComponent<CProjectile>();
						projectile.Shooter = "S";
						// Shooter "S" and Summon mark the projectile as fired by this summon; it
						// is pushed forward with force 100.
						projectile.Summon = this;
						trnfProjectile.rigidbody.AddForce(base.transform.forward * 100f);
					}
				}
				else if (m_trnfAtkEff != null)
				{
					Object.Destroy(m_trnfAtkEff.gameObject);
				}
			}
			break;
		case 2:
			if (m_heroVO.SelectedSkillIndex <= -1)
			{
				break;
			}
			if (m_trnfAtkEff != null)
			{
				Object.Destroy(m_trnfAtkEff.gameObject);
			}
			if (m_heroVO.SkillEffect != null)
			{
				trnfSkillEff = (Object.Instantiate(m_heroVO.SkillEffect, base.transform.position, base.transform.rotation) as Transform);
				trnfSkillEff.parent = m_trnfChar;
				Object.Destroy(trnfSkillEff.gameObject, 3f);
			}
			break;
		}
	}

	/// <summary>
	/// Resolves one basic hit on m_trgtMon. In reach, it sends Damaged and spawns the hit effect;
	/// out of reach, it re-approaches through AttackMonster. With no Monster target, the attack is
	/// dropped.
	/// </summary>
	public override void AttackHandler()
	{
		if (m_trgtMon != null && m_trgtMon.tag == "Monster")
		{
			CMonster monster = m_trgtMon.GetComponent<CMonster>();
			if (monster != null)
			{
				// Allows 1 extra unit of reach beyond attack range plus ReviseRange.
				if (Vector3.Distance(base.transform.position, m_trgtMon.transform.position) <= m_heroVO.AttackRange + monster.ReviseRange + 1f)
				{
					float fAttrRatio = 1f;
					// The attribute rule is reversed from Damaged: (hero attribute + 2) mod 5 must
					// equal the monster's; e.g. hero 3 against monster 0 turns AttackPoint 200
					// into 220.
					if ((m_heroVO.AttributeType + 2) % 5 == monster.Monster.AttributeType)
					{
						fAttrRatio = 1.1f;
					}
					Transform trnfDmgPos = monster.trnfChar.Find("pos_damage");
					m_trgtMon.SendMessage("Damaged", new Damage(m_heroVO.AttackPoint * fAttrRatio, false));
					if (m_heroVO.AttackedEffect != null)
					{
						Transform trnfAtkdEff = Object.Instantiate(m_heroVO.AttackedEffect, trnfDmgPos.position, trnfDmgPos.rotation) as Transform;
						Object.Destroy(trnfAtkdEff.gameObject, 1f);
					}
					if (!m_bUseSevenSkill)
					{
						// Gauge gain per hit is 12 / attackCount / 250; e.g. attackCount 4 gives
						// 0.012, so 84 hits fill the gauge and trigger SetWing.
						m_heroVO.BuffGauge += (12f / m_heroVO.Character.attackCount * 1) / 250f;
						if (m_heroVO.BuffGauge >= 1f)
						{
							SetWing();
						}
					}
				}
				else
				{
					AttackMonster("A", m_trgtMon, m_heroVO.AttackRange);
				}
			}
			else
			{
				// CFreeMonster targets take plain AttackPoint and add nothing to the gauge.
				CFreeMonster freeMonster = m_trgtMon.GetComponent<CFreeMonster>();
				if (Vector3.Distance(base.transform.position, m_trgtMon.transform.position) <= m_heroVO.AttackRange + freeMonster.ReviseRange + 1f)
				{
					Transform trnfDmgPos = freeMonster.trnfChar.Find("pos_damage");
					m_trgtMon.SendMessage("Damaged", new Damage(m_heroVO.AttackPoint, false));
					if (m_heroVO.AttackedEffect != null)
					{
						Transform trnfAtkdEff = Object.Instantiate(m_heroVO.AttackedEffect, trnfDmgPos.position, trnfDmgPos.rotation) as Transform;
						Object.Destroy(trnfAtkdEff.gameObject, 1f);
					}
				}
				else
				{
					AttackMonster("A", m_trgtMon, m_heroVO.AttackRange);
				}
			}
			return;
		}
		m_bAttack = false;
		if (m_trnfAtkEff != null)
		{
			Object.Destroy(m_trnfAtkEff.gameObject);
		}
	}

	/// <summary>
	/// "dmg" clears the hurt flag. "skill" deselects the skill, clears m_bSkill, and copies
	/// TargetMonster2 from the object named Player, or from FreePlayer when Player is absent.
	/// </summary>
	public override void AnimationEndHandler(string sAni)
	{
		switch (sAni)
		{
		case "dmg":
			m_bDamage = false;
			m_animator.SetBool("IsDamage", m_bDamage);
			break;
		case "skill":
			m_heroVO.SelectedSkillIndex = -1;
			m_animator.SetInteger("SkillIdx", m_heroVO.SelectedSkillIndex);
			m_bSkill = false;
			// After each skill, the summon takes the player's current target as its normal target.
			if (GameObject.Find("Player") != null)
			{
				TargetMonster = GameObject.Find("Player").GetComponent<CPlayer>().TargetMonster2;
			}
			else
			{
				TargetMonster = GameObject.Find("FreePlayer").GetComponent<CFreePlayer>().TargetMonster2;
			}
			break;
		}
	}

	/// <summary>
	/// The HP bar is a separate root object, so it has to be destroyed here explicitly.
	/// </summary>
	public void FinishTimeout()
	{
		if (m_trnfHpBar != null)
		{
			Object.Destroy(m_trnfHpBar.gameObject);
		}
	}
}
