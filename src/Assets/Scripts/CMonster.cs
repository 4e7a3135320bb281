/*
 * Runs one monster in a dungeon stage. Start reads the CMonsterVO, so Monster must be assigned
 * before Start runs; Start then spawns the model, the HP bars, the effect prefabs and the sounds.
 * Each frame Update spots the player with a raycast, chases, attacks, walks back home or runs the
 * boss skill timer. Hits arrive through Damaged, DamagedRange and FeverDamage, which share the HP,
 * red-flash and push-back steps and end in DeadProcess at zero HP. Status effects run as named
 * coroutines with counters, and DeadProcess and RemoveDebuff stop and clear them together.
 * Animation callbacks deal damage, spawn effects and reset skill state, while the type codes "B",
 * "D" and "X" switch behaviour.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CMonster : CCharacter {

	/// <summary>
	/// Used as the raycast length for "B" and "D" monsters in place of the attack-range formula
	/// that every other type uses.
	/// </summary>
	const int BOSS_MON_NOTI_DIST	= 30;			// 보스몬스터가 대기상태일 때 Interection 거리
	
	#region Components
	Transform m_trnfDmgPrf;							// 대미지 프리팹
	/// <summary>
	/// Seconds counted while the monster is aware of its target. Update tries to pick a skill at 2
	/// seconds and hands it to the animator at 3, and the chase, cooldown and stun-release paths
	/// set it back to 0.
	/// </summary>
	float m_fSkillTm;								// 보스 스킬 대기 시간
	Transform m_trnfHpBar;							// Hp Bar
	Transform m_trnfHpBarBoss;						// Hp Bar Boss
	Transform m_trnfTarget;							// 적
	Transform m_trnfNotiPrf;						// 면담 이펙트
	Transform m_trnfDthEffPrf;						// 죽는 모습 이펙트
	Transform m_trnfDngrZnPrf;						// 위협 범위 표시 이펙트
	Transform m_trnfCrPrf;							// 크리티컬 이펙트
	Transform m_trnfJwlPrf;							// 보석 이펙트
	Transform m_trnfSGdPrf;							// 금덩어리
	Transform m_trnfLGdPrf;							// 금덩어리
	Transform m_trnfTxtPrf;							// 텍스트 이펙트(기절, 빙결 등)
	Transform m_trnfTxt;							// 텍스트 이펙트
	Animator m_animator;
	bool m_bMove;
	bool m_bAttack;
	bool m_bDead;
	bool m_bDamage;
	bool m_bLook;		// 시야
	/// <summary>
	/// Written to the animator's IsReady parameter once, in Start.
	/// </summary>
	bool m_bReady = true;	// 준비 동작

	Transform m_trnfNoti;							// 대화
	Transform m_trnfTrs;							// 보물 상자
	Transform m_trnfDropNPrf;						// 드랍 일반 프리팹
	Transform m_trnfDropSPrf;						// 드랍 Special 프리팹
	int m_nSklIdx;
	CPlayer m_player;								// player의 데이터

	/// <summary>
	/// Setting this true stops Update from sensing, moving and timing boss skills. Start sets it
	/// true for "B" and "D" monsters, so one of the paths that clear m_bStop must run before they
	/// act.
	/// </summary>
	public bool IsStop {
		set {
			m_bStop = value;
		}
	}

	/// <summary>
	/// Half the model collider's depth in world units. For example, size.z 2 at Scale 1.5 gives 2 *
	/// 1.5 / 2 = 1.5. It is added to the attack, knockback and skill ranges, so a bigger monster
	/// gets a longer reach. It reads m_trnfChar, so it only works after Start.
	/// </summary>
	public float ReviseRange {
		get {
			return m_trnfChar.GetComponent<BoxCollider>().size.z * m_mon.Scale / 2f;
		}
	}

	public Transform trnfChar {
		get {
			return m_trnfChar;
		}
	}

	public float Ap {
		get {
			return m_mon.AttackPoint;
		}
	}

	public float SkillAp {
		get {
			return m_mon.SkillAttack;
		}
	}

	public float DefensePoint {
		get {
			return m_mon.DefencePoint;
		}
	}

	public string type {
		get {
			return m_mon.Type;
		}
	}

	CMonsterVO m_mon;
	/// <summary>
	/// Start reads this value right away, so it must be set before the component's first frame.
	/// </summary>
	public CMonsterVO Monster {
		get {
			return m_mon;
		}
		set {
			m_mon = value;
		}
	}

	#endregion	// Components

	Transform m_trnfChar;
	/// <summary>
	/// Goes up on every skill-selection try. Taking it modulo the skill count cycles through the
	/// skills in order.
	/// </summary>
	int m_nSkill;								// 보스가 사용할 스킬의 인덱스
	Transform m_trnfAtkEff;						// 공격 준비 이펙트
	/// <summary>
	/// Set when the boss commits to a skill, so it stops turning toward the target. Cleared by the
	/// "skill" animation end, by the stun timers and by RevivePlayer.
	/// </summary>
	bool m_bMvStop;								// 움직임을 잠시 멈출 것인가
	public Transform TargetPlayer {
		get {
			return m_trnfTarget;
		}
	}
	public bool IsLook {
		get {
			return m_bLook;
		}
	}
	Color m_colorOld;							// shader color
	Shader m_shaderOld;							// shader type
	Texture m_textureOld;						// texture
	bool m_bStop;								// 멈출 것인가?
	AudioClip m_auItem;							// 아이템 획득 시 사운드 이펙트
	AudioClip m_auTrBxEmpty;					// 빈 보물 상자 사운드 이펙트
	AudioClip m_auTrBxJwl;						// 보석 들어있는 보물 상자 사운드 이펙트
	/// <summary>
	/// Recorded at the end of Start. GoInitPos tweens back to this point, and Update measures the
	/// 30-unit leash from it.
	/// </summary>
	Vector3 m_v3Init;							// 위치 초기값
	bool m_bBack;								// 원래 위치로 돌아가는 중

	Transform m_trnfFvr;
	Transform m_trnfStn;

	Transform m_trnfRoot;
	CStageController m_stgCtrl;

	/// <summary>
	/// Hashes of the full state paths. Update compares them with the current state to choose the
	/// animator speed.
	/// </summary>
	int m_nAtkState;							// 공격 애니메이션 상태
	int m_nMvState;								// 이동 애니메이션 상태

	int m_nPosnDmg;								// 중독 대미지
	int m_nPosnCnt;								// 중독 횟수
	Transform m_trnfPosn;						// 중독 이펙트
	int m_nBldDmg;								// 출혈 대미지
	int m_nBldCnt;								// 출혈 횟수
	int m_nFireDmg;								// 화염 대미지
	int m_nFireCnt;								// 화염 횟수
	Transform m_trnfBld;						// 출혈 이펙트
	Transform m_trnfFire;						// 화염 이펙트
	Transform m_trnfStun;						// 기절 이펙트
	Transform m_trnfIce;						// 빙결 이펙트
	Transform m_trnfPanic;						// 공포 이펙트
	Transform m_trnfElcStk;						// 감전 이펙트
	/// <summary>
	/// Each counter holds how many timers of that kind are still running. A timer removes the
	/// effect visual only when it brings its counter to 0.
	/// </summary>
	int m_nStunCnt;
	int m_nIceCnt;
	int m_nPanicCnt;
	int m_nEShkCnt;
	/// <summary>
	/// Durations in seconds. DamagedRange stores them and the StartDebuff coroutines read them when
	/// they start.
	/// </summary>
	int m_nDebufAtkTm;
	int m_nDebufDefTm;
	int m_nDebufAtkSpdTm;
	Transform m_trnfDebufAtk;
	Transform m_trnfDebufDef;
	Transform m_trnfDebufAtkSpd;
	/// <summary>
	/// Vector3.zero here means that no skill target is pending. The boss only tries to pick a new
	/// skill while it holds that value.
	/// </summary>
	Vector3 m_v3TrgtPos = Vector3.zero;			// 보스 스킬 대상 위치

	/// <summary>
	/// Looks up objects by name ("Player", "UI Root", "Stage"), so they must exist in the scene
	/// when the monster spawns.
	/// </summary>
	void Start() {
		m_trnfTarget = GameObject.Find("Player").transform;
		m_player = GameObject.Find("Player").GetComponent<CPlayer>();

		/* Check Sound */
		if(CGameProxy.Instance.SOUND == "N") {
			this.audio.enabled	= false;
		}

		/* 캐릭터 */
		m_trnfChar					= Instantiate(m_mon.CharacterPrefab, this.transform.position, Quaternion.identity) as Transform;
		// The model is parented before the rotation and scale below are set, so those settings
		// carry over to the model and to its collider size used by ReviseRange.
		m_trnfChar.parent			= this.transform;
		m_trnfChar.gameObject.layer	= LayerMask.NameToLayer("Monster");
		m_trnfChar.gameObject.AddComponent<CAnimationEvent>();

		/* 레벨별로 몬스터의 비율을 조정 */
		this.transform.eulerAngles	= m_mon.Rotation;
		// Uniform scale from the data. The debuff, buff and attack effects later spawned on this
		// monster take the same Scale.
		this.transform.localScale	= new Vector3(m_mon.Scale, m_mon.Scale, m_mon.Scale);

		m_animator					= m_trnfChar.gameObject.GetComponent<Animator>();
		// Hashed once here, so Update does not hash the state names every frame.
		m_nAtkState					= Animator.StringToHash("Base Layer.Attack01");
		m_nMvState					= Animator.StringToHash("Base Layer.Run");

		m_animator.SetBool("IsReady", m_bReady);

		AssetBundle bdEffect	= CGameProxy.Instance.GetAssetBundle("Effects001.unity3d");
		m_trnfDropNPrf			= bdEffect.Load("rpmfx_item_normal", typeof(Transform)) as Transform;
		m_trnfDropSPrf			= bdEffect.Load("rpmfx_item_special", typeof(Transform)) as Transform;
		m_trnfCrPrf				= bdEffect.Load("rpmfx_hit_critical3", typeof(Transform)) as Transform;
		m_trnfTxtPrf			= bdEffect.Load("DmgText", typeof(Transform)) as Transform;
		m_trnfFvr				= bdEffect.Load("rpmfx_treasure_buff", typeof(Transform)) as Transform;
		m_trnfStn				= bdEffect.Load("rpmfx_treasure_stun", typeof(Transform)) as Transform;
		m_trnfSGdPrf			= Resources.Load("SmallGold", typeof(Transform)) as Transform;
		m_trnfLGdPrf			= Resources.Load("LargeGold", typeof(Transform)) as Transform;

		/* Monster HP Bar */
		if(m_mon.Type == "X") {
			// The "X" bar sits at the object's pivot. Every other bar is placed 0.5 above the
			// model's pos_top. All bars start hidden, and Damaged and DamagedRange show them on
			// the first hit. LateUpdate then follows only x and z.
			m_trnfHpBar			= Instantiate(bdEffect.Load("HpBarRed", typeof(Transform)), this.transform.position, Quaternion.identity) as Transform;
		} else {
			m_trnfHpBar			= Instantiate(bdEffect.Load("HpBarRed", typeof(Transform)), new Vector3(this.transform.position.x, m_trnfChar.Find("pos_top").position.y + 0.5f, this.transform.position.z), Quaternion.identity) as Transform;
		}
		UISlider uiHpSlider		= m_trnfHpBar.Find("Progress Bar").GetComponent<UISlider>();
		uiHpSlider.value		= m_mon.CurrentHealthRatio;
		m_trnfHpBar.gameObject.SetActive(false);

		m_trnfRoot				= GameObject.Find("UI Root").transform;
		// Bosses also drive the shared Panel/Boss slider under the UI root. Every other type has
		// its model collider set to height 2 with its centre at y 1, and the depth stays
		// unchanged.
		if(m_mon.Type == "B") {
			m_trnfHpBarBoss		= m_trnfRoot.transform.Find("Panel/Boss");
			UISlider uiHpBoss	= m_trnfHpBarBoss.GetComponent<UISlider>();
			uiHpBoss.value		= m_mon.CurrentHealthRatio;
		} else {
			BoxCollider col		= m_trnfChar.GetComponent<BoxCollider>();
			col.size			= new Vector3(col.size.x, 2f, col.size.z);
			col.center			= new Vector3(col.center.x, 1f, col.center.z);
		}

		/* 몬스터 보물상자 */
		if(m_mon.Type == "X") {
			// An "X" object gets a treasure effect and a trigger collider. Update skips all AI for
			// this type.
			m_trnfTrs			= Instantiate(bdEffect.Load("rpmfx_treasure_force", typeof(Transform)), this.transform.position, this.transform.rotation) as Transform;
			m_trnfHpBar.gameObject.SetActive(false);
			m_trnfChar.GetComponent<BoxCollider>().isTrigger	= true;
		}

		/* 대미지 이펙트 */
		m_trnfDmgPrf			= bdEffect.Load("DmgMonster", typeof(Transform)) as Transform;

		/* 대화 프리팹 */
		m_trnfNotiPrf			= bdEffect.Load("Noti", typeof(Transform)) as Transform;

		/* 죽는 모습 프리팹 */
		m_trnfDthEffPrf			= bdEffect.Load("rpmfx_mon_dead", typeof(Transform)) as Transform;

		/* 위험 지역 프리팹 */
		m_trnfDngrZnPrf			= bdEffect.Load("rpmfx_magic_coordinate", typeof(Transform)) as Transform;

		/* 보석주머니 프리팹 */
		m_trnfJwlPrf			= bdEffect.Load("rpmfx_treasure_jewel", typeof(Transform)) as Transform;


		/* 사운드 */
		AssetBundle bdSound		= CGameProxy.Instance.GetAssetBundle("Sounds001.unity3d");
		m_auItem				= bdSound.Load("001_main_itemget_001", typeof(AudioClip)) as AudioClip;
		m_auTrBxEmpty			= bdSound.Load("001_dg_boxopen_002", typeof(AudioClip)) as AudioClip;
		m_auTrBxJwl				= bdSound.Load("001_dg_boxopen_003", typeof(AudioClip)) as AudioClip;

		m_stgCtrl				= GameObject.Find("Stage").GetComponent<CStageController>();

		m_v3Init				= this.transform.position;
		// "X" objects never turn to face the player.
		if(m_mon.Type != "X") {
			this.transform.LookAt(m_trnfTarget);
		}

		// "B" and "D" monsters start stopped. A boss also points the stage camera at its model.
		if(m_mon.Type == "B" || m_mon.Type == "D") {
			m_bStop				= true;

			// 보스라면...
			if(m_mon.Type == "B") {
				m_stgCtrl.SetCamera(m_trnfChar);
			}
		}
	}

	/// <summary>
	/// The flags from the previous frame and from the event handlers are pushed to the animator
	/// first, so the animator sees them this frame.
	/// </summary>
	void Update() {
		m_animator.SetBool("IsMove", m_bMove);
		m_animator.SetBool("IsAttack", m_bAttack);
		m_animator.SetBool("IsDead", m_bDead);
		m_animator.SetBool("IsDamage", m_bDamage);

		Vector3 v3Pos		= this.transform.position;

		// 플레이어가 피버타임이면 (보스 몬스터, 호위 대상 제외)
		if(m_player.IsFever && m_mon.Type != "B" && m_mon.Type != "D" && Vector3.Distance(this.transform.position, m_trnfTarget.position) <= 11f) {
			FeverDamage(1000000f);
		}

		// 돌아가는 중일 때는 공격과 이동을 금지한다.
		if(!m_bBack && !m_bDead && m_mon.Type != "X" && !m_bStop) {
			// Scan the range of recognition
			if(m_trnfTarget != null) {
				// While m_bMvStop is set, a boss keeps its facing, so it does not turn during a
				// skill.
				if(m_mon.Type != "B" || !m_bMvStop) {
					this.transform.LookAt(m_trnfTarget);
				}

				// The ray starts 0.5 above the pivot and runs along forward, which was just turned
				// toward the target. It returns every collider on that line, so a hit on anything
				// whose root is tagged "Player" counts.
				Ray rayEnemy	= new Ray(new Vector3(v3Pos.x, v3Pos.y + 0.5f, v3Pos.z), this.transform.forward);
				// Example: AttackRange 2 in area code 3 gives 2 + 4 + 3 = 9 units.
				float fAtknRnge	= m_mon.AttackRange + 4f + CGameProxy.Instance.CurrentAreaCode;
				if(m_mon.Type == "B" || m_mon.Type == "D") {
					fAtknRnge	= BOSS_MON_NOTI_DIST;
				}

				RaycastHit[] hits;
				hits			= Physics.RaycastAll(rayEnemy, fAtknRnge);
				for(int i = 0; i < hits.Length; i++) {
					RaycastHit hit	= hits[i];
					// This only acts on the first sighting, because it sets m_bLook. A "B" or "D"
					// monster then calls AttackPlayer. Its own HelpMe does nothing because m_bLook
					// is already true.
					if(hit.collider.transform.root.tag=="Player" && !m_bLook) {
						m_bMove		= true;
						m_bLook		= true;
						if(m_mon.Type == "B") {
							if(!m_trnfHpBarBoss.gameObject.activeSelf) {
								m_trnfHpBarBoss.gameObject.SetActive(true);
								m_player.RemoveFever();
							}
							AttackPlayer();
						} else if(m_mon.Type == "D") {
							m_player.RemoveFever();
							AttackPlayer();
						}
						// A short alert effect over the head. The block near the end of the AI
						// section keeps it over the monster in x and z.
						m_trnfNoti		= Instantiate(m_trnfNotiPrf, m_trnfChar.Find("pos_top").position + Vector3.up * 1.5f, Quaternion.identity) as Transform;
						Destroy(m_trnfNoti.gameObject, 1.5f);
					}
				}
			}

			// move
			if(m_bMove) {
				// Straight-line chase at MoveSpeed units per second. A boss moves 1.5 times
				// faster; for example, MoveSpeed 4 gives 6 units per second.
				if(m_trnfTarget != null) {
					if(m_mon.Type == "B") {
						this.transform.position	+= (m_trnfTarget.position - v3Pos).normalized * m_mon.MoveSpeed * Time.deltaTime * 1.5f;
					} else {
						this.transform.position	+= (m_trnfTarget.position - v3Pos).normalized * m_mon.MoveSpeed * Time.deltaTime;
					}
				}

				v3Pos		= this.transform.position;
			}
			
			/* 원래 자리로.... */
			if(m_bLook && m_trnfTarget != null) {
				float dis		= 30f;

				if(m_mon.Type == "B") {
					dis	= 30f;
				}

				// Leash for every type but "B" and "D": at 30 units or more from m_v3Init the
				// monster gives up. m_bBack then blocks this whole AI block until GoInitPosFinish
				// clears it.
				if(Vector3.Distance(this.transform.position, m_v3Init) >= dis && m_mon.Type != "B" && m_mon.Type != "D") {
					m_bLook		= false;
					m_bBack		= true;

					this.transform.LookAt(m_v3Init);
					// Started by name, so the damage handlers can cancel it with
					// StopCoroutine("GoInitPos").
					StartCoroutine("GoInitPos");
				} else {
					// When the player outranges the monster, the reach becomes a third of the
					// player's range plus ReviseRange. Example: monster range 2, hero range 6,
					// ReviseRange 1 gives (6 + 1) / 3 = 2.33, and the distance check uses 2.33 + 1
					// = 3.33.
					float atkRnge	= m_mon.AttackRange;
					if(m_mon.AttackRange < m_player.Hero.AttackRange) {
						atkRnge		= (m_player.Hero.AttackRange + ReviseRange) * 1f / 3f;
					}
					if(Vector3.Distance(m_trnfTarget.position, v3Pos) <= atkRnge + ReviseRange) {
						// Attacks begin only after CGameProxy reports that the game has started. A
						// dead player cancels the attack and removes the windup effect.
						if(m_player.Hp > 0) {
							if(CGameProxy.Instance.IsStart) {
								m_bAttack	= true;
							}
						} else {
							m_bAttack	= false;
							if(m_trnfAtkEff != null) {
								Destroy(m_trnfAtkEff.gameObject);
							}
						}
						m_bMove		= false;
					} else {
						// The chase resumes only when no skill is selected and the timer is under
						// 3. Setting the timer to 0 here means a chasing boss starts its 2 s / 3 s
						// skill cycle over.
						if(m_fSkillTm < 3f && m_mon.SelectedSkillIndex == -1) {
							if(m_trnfTarget != null) {
								this.transform.LookAt(m_trnfTarget.transform.position);
							}
							m_bMove			= true;
							m_bAttack		= false;
							if(m_trnfAtkEff != null) {
								Destroy(m_trnfAtkEff.gameObject);
							}

							m_fSkillTm		= 0;
						}
					}
				}
			}

			/* NPC 대화 전환 */
			if(m_trnfNoti != null) {
				m_trnfNoti.position		= new Vector3(v3Pos.x, m_trnfNoti.position.y, v3Pos.z);
			}
		}

		/* 보스 스킬 시간 체크 */
		if(!m_bDead && m_mon.Type == "B" && !m_bStop) {
			// Boss skill cycle: the timer grows only while aware. At 2 seconds while attacking,
			// the boss tries one skill. If that skill is still cooling down, the timer goes back
			// to 0 and the next try comes after another 2 seconds. A chosen skill goes to the
			// animator at 3 seconds.
			int nIdx	= -1;
			if(m_bLook) {
				m_fSkillTm				+= Time.deltaTime;
			}
			if(m_fSkillTm >= 2f && m_bAttack) {
				if(m_mon.SelectedSkillIndex == -1) {
					// Example with 3 skills: successive tries use index 0, 1, 2, 0.
					nIdx				= m_nSkill++ % m_mon.SkillList.Count;

					if(m_v3TrgtPos == Vector3.zero) {
						// The skill is ready once its cool time has built up to its cooldown.
						// SkillAttackHandler resets the cool time when the skill fires.
						if(m_mon.GetSkillCoolTimeByIndex(nIdx) >= m_mon.GetSkillCoolDownTimeByIndex(nIdx)) {
							m_mon.SelectedSkillIndex	= nIdx;
							if(m_mon.SkillDamageObject == "M") {
								// With "M", the current player position is used as the target.
								// Otherwise the area is centred on the boss itself.
								m_v3TrgtPos				= m_trnfTarget.position;
							} else {
								m_v3TrgtPos				= this.transform.position;
							}

							/* 보스 스킬 범위 표시 */
							Transform trnfDngrZn		= Instantiate(m_trnfDngrZnPrf, m_v3TrgtPos, Quaternion.identity) as Transform;
							// The warning area is scaled on x and z by SkillDamageRange +
							// ReviseRange, the same radius StartSkillAttack checks, and it is
							// removed after 2.2 seconds.
							trnfDngrZn.localScale		= new Vector3(m_mon.SkillDamageRange + ReviseRange, 1f, m_mon.SkillDamageRange + ReviseRange);
							Destroy(trnfDngrZn.gameObject, 2.2f);

							/* 스킬사용시 움직임 잠시 정지 */
							m_bMvStop					= true;
						} else {
							m_fSkillTm					= 0;
						}
					}
				}

				if(m_fSkillTm >= 3f) {
					m_fSkillTm							= 0;

					if(m_mon.SelectedSkillIndex > -1) {
						// SkillIdx drives the animator's skill state. The "skill" animation end
						// sets it back to -1.
						m_animator.SetInteger("SkillIdx", m_mon.SelectedSkillIndex);
					}
				}
			}

			// Cool times build up on every frame the boss is alive and not stopped, whether or not
			// it is aware of a target.
			m_mon.AddSkillCoolTime(Time.deltaTime);
		}

		/* Animation speed */
		AnimatorStateInfo stAnimInfo	= m_animator.GetCurrentAnimatorStateInfo(0);
		// An attack buff of 0.2 gives an animator speed of 1.2 in the attack state. In the run
		// state the speed is 0.5 + MoveSpeedRatio, and in any other state it is 1.
		if(stAnimInfo.nameHash == m_nAtkState) {
			m_animator.speed	= 1f + m_mon.TotalBuffAttackSpeed;
		} else if(stAnimInfo.nameHash == m_nMvState) {
			m_animator.speed	= 0.5f + m_mon.MoveSpeedRatio;
		} else {
			m_animator.speed	= 1f;
		}
	}

	// 몬스터에게 방어자가 있으면 살펴보고 대상을 바꾸도록 한다.
	void AttackPlayer() {
		// Sends HelpMe(true) to every Monster-tagged object whose type is "D" or "B". The cast
		// assumes each tagged object carries a CMonster. Monsters that are already aware ignore
		// the message.
		GameObject[] gmObjMon	= GameObject.FindGameObjectsWithTag("Monster");
		for(int i = 0; i < gmObjMon.Length; i++) {
			GameObject gmObj	= gmObjMon[i];
			CMonster monsterScp	= (CMonster)gmObj.GetComponent<CMonster>();
			if(monsterScp.type == "D" || monsterScp.type == "B") {
				gmObj.SendMessage("HelpMe", true);
			}
		}
	}

	// 몬스터에게 방어자가 죽으면 즉시 죽도록 한다.
	void DeadAll() {
		// Sends DeadGuard with 100000 to each live "D" monster. Through FeverDamage this becomes
		// 100000 * 500 / (500 + defence); for example, defence 100 gives 83333. The value is under
		// 1000000, so the label shows.
		GameObject[] gmObjMon	= GameObject.FindGameObjectsWithTag("Monster");
		for(int i = 0; i < gmObjMon.Length; i++) {
			GameObject gmObj	= gmObjMon[i];
			CMonster monsterScp	= (CMonster)gmObj.GetComponent<CMonster>();
			if(monsterScp.type == "D") {
				gmObj.SendMessage("DeadGuard", 100000);
			}
		}
	}

	/// <summary>
	/// Waits 0.1 s after facing home, then reuses the object's TweenPosition for a 2-second move
	/// back to m_v3Init.
	/// </summary>
	IEnumerator GoInitPos() {
		this.transform.LookAt(m_v3Init);
		yield return new WaitForSeconds(0.1f);

		/* Tweening */
		TweenPosition twPos			= this.transform.GetComponent<TweenPosition>();
		twPos.from					= this.transform.position;
		twPos.to					= m_v3Init;
		twPos.duration				= 2.0f;
		// The callback is added on each return. GoInitPosFinish removes it again.
		EventDelegate.Add(twPos.onFinished, GoInitPosFinish);
		twPos.ResetToBeginning();
		twPos.enabled				= true;
	}

	void GoInitPosFinish() {
		// Removing itself keeps later uses of the same tween, such as knockback and the death
		// push, from running this handler.
		EventDelegate.Remove(UITweener.current.onFinished, GoInitPosFinish);
		if(m_bBack) {
			m_bBack	= false;
			m_bMove	= false;
		}
		this.transform.LookAt(m_trnfTarget);
	}

	// y축 좌표를 2.8로 유지 & 체력바 계속 연동
	void LateUpdate() {
		Vector3 v3Pos		= this.transform.position;
		// Any height outside 2.8 to 2.88 snaps back to 2.8, so the knockback and chase moves stay
		// on one plane.
		if(v3Pos.y < 2.8 || v3Pos.y > 2.88) {
			this.transform.position		= new Vector3(v3Pos.x, 2.8f, v3Pos.z);
		}

		if(m_trnfHpBar != null) {
			m_trnfHpBar.transform.position	= new Vector3(v3Pos.x, m_trnfHpBar.position.y, v3Pos.z);
		}
		
		if(m_trnfTxt != null) {
			m_trnfTxt.position	= new Vector3(v3Pos.x, m_trnfChar.Find("pos_top").position.y + 1f, v3Pos.z);
		}
	}

	/* 자식 Object 찾기 */
	Transform GetTransformByName(Transform trans, string sNm) {
		Transform trnf = null;
		if(trans.name == sNm) {
			return trans;
		}
		foreach(Transform child in trans) {
			trnf = GetTransformByName(child, sNm);
			if(trnf != null) {
				return trnf;
			}
		}
		return null;
	}

	// Monster가 공격을 당했을 때 데미지를 보여주는 이펙트 processDamageEffect
	void DamageEffect(float fDmg) {
		if(m_mon.Type != "X") {
			m_trnfDmgPrf.localScale				= new Vector3(0.02f, 0.02f, 1f);	// 스케일 조정
			UILabel uiTxtDmg					= (UILabel)m_trnfDmgPrf.Find("Label").GetComponent<UILabel>();
			uiTxtDmg.text						= fDmg.ToString();
			uiTxtDmg.color						= Color.yellow;
			uiTxtDmg.effectColor				= Color.black;
			uiTxtDmg.effectDistance				= new Vector2(1f, 1f);
			
			// The clone floats from 1 to 4 units above pos_top and is destroyed after 0.8 s.
			Transform trnfDmg					= Instantiate(m_trnfDmgPrf, m_trnfChar.Find("pos_top").position + Vector3.up, Quaternion.identity) as Transform;
			trnfDmg.position					= new Vector3(m_trnfChar.position.x, m_trnfChar.Find("pos_top").position.y + 1f, m_trnfChar.position.z);
			TweenPosition twPos					= trnfDmg.GetComponent<TweenPosition>();
			twPos.from							= m_trnfChar.Find("pos_top").position + Vector3.up * 1f;
			twPos.to							= m_trnfChar.Find("pos_top").position + Vector3.up * 4f;

			TweenAlpha twAlpha					= uiTxtDmg.transform.GetComponent<TweenAlpha>();
			twAlpha.duration					= 1f;

			Destroy(trnfDmg.gameObject, 0.8f);
		}
	}

	// Monster가 Critical 공격을 당했을 때 데미지를 보여주는 이펙트 processDamageEffect
	void DamageCriticalEffect(float fDmg) {
		if(m_mon.Type != "X") {
			m_trnfDmgPrf.localScale				= new Vector3(0.05f, 0.05f, 1f);	// 스케일 조정
			UILabel uiTxtDmg					= (UILabel)m_trnfDmgPrf.Find("Label").GetComponent<UILabel>();
			uiTxtDmg.text						= fDmg.ToString();
			uiTxtDmg.color						= new Color(1, 0.8156863f, 0, 1);
			uiTxtDmg.effectColor				= Color.black;
			uiTxtDmg.effectDistance				= new Vector2(1f, 1f);

			Transform trnfDmg					= Instantiate(m_trnfDmgPrf, m_trnfChar.Find("pos_top").position + Vector3.up, Quaternion.identity) as Transform;
			trnfDmg.position					= new Vector3(m_trnfChar.position.x, m_trnfChar.Find("pos_top").position.y + 1f, m_trnfChar.position.z);
			TweenAlpha twAlpha					= uiTxtDmg.transform.GetComponent<TweenAlpha>();
			twAlpha.duration					= 1.2f;

			TweenScale twScale					= trnfDmg.GetComponent<TweenScale>();
			twScale.from						= new Vector3(0.05f, 0.05f, 1f);
			twScale.to							= new Vector3(0.015f, 0.015f, 1f);

			TweenPosition twPos					= trnfDmg.GetComponent<TweenPosition>();
			twPos.enabled						= false;

			Destroy(trnfDmg.gameObject, 1f);
		}
	}

	/// <summary>
	/// Ends the red flash after 0.2 s by putting back the saved shader and resetting _Color to
	/// white.
	/// </summary>
	IEnumerator RestoreShader() {
		yield return new WaitForSeconds(0.2f);
		SkinnedMeshRenderer renderer			= ((SkinnedMeshRenderer)m_trnfChar.GetComponentInChildren<SkinnedMeshRenderer>());

		renderer.material.shader				= m_shaderOld;
		if(renderer.material.HasProperty("_Color")) {
			renderer.material.SetColor("_Color", new Color(1f, 1f, 1f, 1f));
		}
	}

	IEnumerator RestoreTexture() {
		yield return new WaitForSeconds(0.2f);
		SkinnedMeshRenderer renderer			= ((SkinnedMeshRenderer)m_trnfChar.GetComponentInChildren<SkinnedMeshRenderer>());

		renderer.material.mainTexture			= m_textureOld;
	}

	// 호위 대상의 체력이 일정 수준 이하로 떨어지면 즉시 특정 수치의 데미지를 입도록 한다.
	void DeadGuard(float fDmg) {
		// Runs as a named coroutine, so the damage lands 0.02 s later rather than inside the
		// DeadAll loop.
		StartCoroutine("StartDeadGuard", fDmg);
	}

	// 대미지가 여러 번 처리되지 않도록 할까한다.
	IEnumerator StartDeadGuard(float fDmg) {
		yield return new WaitForSeconds(0.02f);

		FeverDamage(fDmg);
	}

	// 피버 타임 시 사용되는 Damaged
	void FeverDamage(float fDmg) {
		if(!m_bDead) {
			/* 최초 공격인가?? */
			if(m_mon.HealthPoint == m_mon.CurrentHealthPoint) {
				UnderAttack(true);
			}

			// Example: 1000 damage against defence 100 gives 1000 * 500 / 600 = 833 HP lost.
			int nHpDmg			= (int)(fDmg * (500f / (500f + m_mon.DefencePoint)));
			float fOld			= m_mon.CurrentHealthPoint;

			m_mon.AddHealthPoint(-nHpDmg);

			/* Damage Label */
			if(fDmg < 1000000f) {
				DamageEffect((int)fOld);
			}

			// The first hit on an unaware monster wakes it and cancels any walk home.
			if(!m_bLook) {
				m_bLook		= true;
				m_bMove		= true;
				m_bBack		= false;
				StopCoroutine("GoInitPos");

				/* 보스몬스터 */
				if(m_mon.Type == "B" && !m_trnfHpBarBoss.gameObject.activeSelf) {
					m_trnfHpBarBoss.gameObject.SetActive(true);
					m_player.RemoveFever();
				}
			}

			Transform trnfCrEft		= Instantiate(m_trnfCrPrf, m_trnfChar.Find("pos_damage").position, m_trnfChar.Find("pos_damage").rotation) as Transform;
			Destroy(trnfCrEft.gameObject, 1);

			UISlider uiSlider	= m_trnfHpBar.Find("Progress Bar").GetComponent<UISlider>();

			this.audio.PlayOneShot(m_player.Hero.AttackedSoundEffect);
			
			// The shader is only saved when it is not already the flash shader. Without this,
			// overlapping hits would save the flash shader as the original.
			string sNewShaderType			= "Self-Illumin/Diffuse";
			SkinnedMeshRenderer renderer	= ((SkinnedMeshRenderer)m_trnfChar.GetComponentInChildren<SkinnedMeshRenderer>());
			if(renderer.material.shader.name != sNewShaderType) {
				m_shaderOld					= renderer.material.shader;
			}
			
			renderer.material.shader		= Shader.Find(sNewShaderType);
			if(renderer.material.HasProperty("_Color")) {
				renderer.material.SetColor("_Color", new Color(1f, 0f, 0f, 1f));
			}
			StartCoroutine("RestoreShader");

			// Attacked Animation and Hp Bar
			if(m_mon.CurrentHealthPoint > 0) {
				uiSlider.value = m_mon.CurrentHealthRatio;
				if(m_mon.Type == "B") {
					m_trnfHpBarBoss.GetComponent<UISlider>().value	= uiSlider.value;
				}
				
				// Example: hero range 6 and monster range 2 give a target distance of 3. At
				// distance 2, fGap = 3 + 0.3 - 2 = 1.3, so the monster steps 1.3 back in local
				// space. A negative gap moves it forward. Gaps of 0.4 or less are ignored.
				float atkRnge	= m_mon.AttackRange;
				if(m_mon.AttackRange < m_player.Hero.AttackRange) {
					atkRnge				= m_player.Hero.AttackRange * 1f / 2f;
				} else {
					atkRnge				= m_player.Hero.AttackRange;
				}

				if(m_trnfTarget != null) {
					float dist	= Vector3.Distance(m_trnfTarget.position, this.transform.position);
					float fGap	= atkRnge + 0.3f - dist;
					if(Mathf.Abs(fGap) > 0.4f && !m_bStop) {
						this.transform.Translate(Vector3.back * fGap, Space.Self);
					}
				}
			} else {
				// At zero HP the player stops attacking before DeadProcess runs.
				m_player.StopAttack();
				// dead
				DeadProcess();
			}
		}
	}

	// Monster Damage function by skill damage
	// @param dmg: 대미지 데이터
	void Damaged(Damage dmg) {
		if(!m_bDead) {
			CHeroVO tmpHero		= null;
			CSummon smScp		= null;
			if(dmg.isPlayer) {
				tmpHero			= m_player.Hero;
				// 호위 몹이 아닐 때만 타겟을 플레이어로 잡는다.
				if(m_trnfTarget == null) {
					m_trnfTarget	= m_player.transform;
				}
			} else {
				// The summon is found by tag, so one must exist whenever a hit is not from the
				// player.
				smScp			= GameObject.FindWithTag("Summon").GetComponent<CSummon>();
				tmpHero			= smScp.Hero;
			}

			if(m_player.TargetMonster == gameObject || (smScp != null && smScp.TargetMonster == gameObject)) {
				/* 최초 공격인가?? */
				if(m_mon.HealthPoint == m_mon.CurrentHealthPoint) {
					if(!dmg.isPlayer) {
						m_trnfTarget	= smScp.transform;
						UnderAttack(false);
					} else {
						UnderAttack(true);
					}
				}

				// Example: 150 damage at Level 10 against defence 200 gives ceil(150 * 1200 /
				// 1400) = ceil(128.57) = 129. A result of 0 is raised to 1.
				int nHpDmg			= (int)(Mathf.Ceil(dmg.damage * ((1000f + 20 * m_mon.Level) / (1000 + 20 * m_mon.Level + m_mon.DefencePoint))));
				if(nHpDmg == 0) {
					nHpDmg			= 1;
				}
				float fOld			= m_mon.CurrentHealthPoint;

				m_mon.AddHealthPoint(-nHpDmg);

				if(!m_trnfHpBar.gameObject.activeSelf) {
					m_trnfHpBar.gameObject.SetActive(true);
				}

				/* Damage Label */
				if(dmg.damage < 1000000f) {
					// Damage of 1000000 or more shows no label. Below that, critical hits get the
					// larger shrinking label.
					if(dmg.isCritical) {
						DamageCriticalEffect(nHpDmg);
					} else {
						DamageEffect(nHpDmg);
					}
				}
				
				if(!m_bLook) {
					m_bLook		= true;
					m_bMove		= true;
					m_bBack		= false;
					StopCoroutine("GoInitPos");

					/* 보스몬스터 */
					if(m_mon.Type == "B" && !m_trnfHpBarBoss.gameObject.activeSelf) {
						m_trnfHpBarBoss.gameObject.SetActive(true);

						m_player.RemoveFever();
					}
				}

				UISlider uiSlider	= m_trnfHpBar.Find("Progress Bar").GetComponent<UISlider>();

				this.audio.PlayOneShot(tmpHero.AttackedSoundEffect);
				
				string sNewShaderType			= "Self-Illumin/Diffuse";
				SkinnedMeshRenderer renderer	= ((SkinnedMeshRenderer)m_trnfChar.GetComponentInChildren<SkinnedMeshRenderer>());
				if(renderer.material.shader.name != sNewShaderType) {
					m_shaderOld					= renderer.material.shader;
				}
				
				renderer.material.shader		= Shader.Find(sNewShaderType);
				if(renderer.material.HasProperty("_Color")) {
					renderer.material.SetColor("_Color", new Color(1f, 0f, 0f, 1f));
				}
				StartCoroutine("RestoreShader");

				// Attacked Animation and Hp Bar
				if(m_mon.CurrentHealthPoint > 0) {
					uiSlider.value = m_mon.CurrentHealthRatio;
					if(m_mon.Type == "B") {
						m_trnfHpBarBoss.GetComponent<UISlider>().value	= uiSlider.value;
					}
					
					// Knockback: when the hero outranges the monster, the target distance is (hero
					// range + ReviseRange) / 3. Otherwise it is the hero range + ReviseRange.
					// Example: hero range 6, ReviseRange 1.5, monster range 2 give 2.5, and at
					// distance 1.5 the gap is 1.
					float atkRnge	= m_mon.AttackRange;
					if(m_mon.AttackRange <= tmpHero.AttackRange) {
						atkRnge				= (tmpHero.AttackRange + ReviseRange) * 1f / 3f;
					} else {
						atkRnge				= tmpHero.AttackRange + ReviseRange;
					}

					if(m_trnfTarget != null) {
						float dist	= Vector3.Distance(m_trnfTarget.position, this.transform.position);
						float fGap	= atkRnge - dist;
						
						// Only positive gaps above 0.4 push the monster, so unlike FeverDamage
						// this never pulls it forward. TransformPoint applies the object's scale,
						// so the offset is divided by Scale. For example, a gap of 1 at Scale 1.5
						// becomes a local offset of 0.667, which is 1 world unit.
						if(fGap > 0.4f && !m_bStop) {
							this.transform.LookAt(m_trnfTarget);

							TweenPosition twPos		= this.transform.GetComponent<TweenPosition>();
							twPos.from				= this.transform.position;
							twPos.to				= this.transform.TransformPoint(Vector3.back * fGap / m_mon.Scale);
							twPos.duration				= 0.2f;

							twPos.ResetToBeginning();
							twPos.enabled			= true;
						}
					}
				} else {
					m_player.StopAttack();
					// dead
					DeadProcess();
				}
			}
		}
	}

	// 중독 데미지 처리
	IEnumerator ProcessPoison() {
		while(true) {
			if(!m_bDead) {
				if(m_nPosnCnt <= 0) {
					Destroy(m_trnfPosn.gameObject);
					m_nPosnDmg	= 0;
					break;
				}
				
				// The count is decremented after the check, so a count of 6 gives 6 ticks over 3
				// s, and the seventh pass exits. A killing tick runs DeadProcess and then notifies
				// the player.
				if(m_nPosnCnt-- > 0) {
					m_mon.AddHealthPoint(-1 * m_nPosnDmg);
					DamageEffect(m_nPosnDmg);
		
					UISlider uiSliderHp	= m_trnfHpBar.Find("Progress Bar").GetComponent<UISlider>();
					if(m_mon.CurrentHealthPoint > 0) {
						uiSliderHp.value		= m_mon.CurrentHealthRatio;
						if(m_mon.Type == "B") {
							m_trnfHpBarBoss.GetComponent<UISlider>().value	= uiSliderHp.value;
						}
					} else {
						m_nPosnCnt				= 0;
						m_nPosnDmg				= 0;
						DeadProcess();
						m_player.NotifyDead();
						break;
					}
				}
			}

			yield return new WaitForSeconds(0.5f);
		}
	}

	// 출혈 데미지 처리
	IEnumerator ProcessBlood() {
		while(true) {
			if(!m_bDead) {
				if(m_nBldCnt <= 0) {
					Destroy(m_trnfBld.gameObject);
					m_nBldDmg	= 0;
					break;
				}
				if(m_nBldCnt-- > 0) {
					m_mon.AddHealthPoint(-1 * m_nBldDmg);
					DamageEffect(m_nBldDmg);
		
					UISlider uiSliderHp	= null;
					if(m_trnfHpBar != null) {
						uiSliderHp		= m_trnfHpBar.Find("Progress Bar").GetComponent<UISlider>();
					}
					if(m_mon.CurrentHealthPoint > 0) {
						if(uiSliderHp != null) {
							uiSliderHp.value	= m_mon.CurrentHealthRatio;
						}
						if(m_mon.Type == "B") {
							m_trnfHpBarBoss.GetComponent<UISlider>().value	= uiSliderHp.value;
						}
					} else {
						m_nBldCnt				= 0;
						m_nBldDmg				= 0;
						DeadProcess();
						m_player.NotifyDead();
						break;
					}
				}
			}

			yield return new WaitForSeconds(0.5f);
		}
	}

	// 화염 데미지 처리
	IEnumerator ProcessFire() {
		while(true) {
			if(!m_bDead) {
				if(m_nFireCnt <= 0) {
					Destroy(m_trnfFire.gameObject);
					m_nFireDmg	= 0;
					break;
				}
				if(m_nFireCnt-- > 0) {
					m_mon.AddHealthPoint(-1 * m_nFireDmg);
					DamageEffect(m_nFireDmg);
		
					UISlider uiSliderHp	= null;
					if(m_trnfHpBar != null) {
						uiSliderHp		= m_trnfHpBar.Find("Progress Bar").GetComponent<UISlider>();
					}
					if(m_mon.CurrentHealthPoint > 0) {
						if(uiSliderHp != null) {
							uiSliderHp.value	= m_mon.CurrentHealthRatio;
						}
					} else {
						m_nFireCnt				= 0;
						m_nFireDmg				= 0;
						DeadProcess();
						m_player.NotifyDead();
						break;
					}
				}
			}

			yield return new WaitForSeconds(0.5f);
		}
	}

	/// <summary>
	/// Counts which of the four freeze effects (stun, ice, panic, shock) still has a live visual,
	/// from 0 to 4. The timers below only release the monster when this is 0.
	/// </summary>
	int GetStunCount() {
		int nCnt	= 0;

		if(m_trnfStun != null) {
			nCnt++;
		}

		if(m_trnfIce != null) {
			nCnt++;
		}

		if(m_trnfPanic != null) {
			nCnt++;
		}

		if(m_trnfElcStk != null) {
			nCnt++;
		}

		return nCnt;
	}

	// 기절 처리
	IEnumerator ProcessStun(int nSec) {
		yield return new WaitForSeconds(nSec);

		m_nStunCnt--;
		if(m_nStunCnt <= 0) {
			if(m_trnfStun != null) {
				Destroy(m_trnfStun.gameObject);
				m_trnfStun	= null;
			}
			if(GetStunCount() == 0) {
				m_bStop				= false;
				m_bMvStop			= false;
				m_fSkillTm			= 0;
			}
		}
	}

	// 빙결 처리
	IEnumerator ProcessIce(int nSec) {
		yield return new WaitForSeconds(nSec);

		m_nIceCnt--;
		if(m_nIceCnt <= 0) {
			if(m_trnfIce != null) {
				Destroy(m_trnfIce.gameObject);
				m_trnfIce	= null;
			}
			if(GetStunCount() == 0) {
				m_bStop				= false;
				m_bMvStop			= false;
				m_fSkillTm			= 0;
			}
		}
	}

	// 공포 처리
	IEnumerator ProcessPanic(int nSec) {
		yield return new WaitForSeconds(nSec);

		m_nPanicCnt--;
		if(m_nPanicCnt <= 0) {
			if(m_trnfPanic != null) {
				Destroy(m_trnfPanic.gameObject);
				m_trnfPanic	= null;
			}
			if(GetStunCount() == 0) {
				m_bStop				= false;
				m_bMvStop			= false;
				m_fSkillTm			= 0;
			}
		}
	}

	// 감전 처리
	IEnumerator ProcessEShock(int nSec) {
		yield return new WaitForSeconds(nSec);

		m_nEShkCnt--;
		if(m_nEShkCnt <= 0) {
			if(m_trnfElcStk != null) {
				Destroy(m_trnfElcStk.gameObject);
				m_trnfElcStk	= null;
			}
			if(GetStunCount() == 0) {
				m_bStop				= false;
				m_bMvStop			= false;
				m_fSkillTm			= 0;
			}
		}
	}

	/// <summary>
	/// Resets every status at once. It also zeroes the shared CGameProxy poison, blood and fire
	/// values, stops every coroutine started under these names and clears m_bStop. This also
	/// releases a "B" or "D" monster that is still stopped from Start.
	/// </summary>
	public void RemoveDebuff() {		
		CGameProxy.Instance.PoisonCount		= 0;
		CGameProxy.Instance.PoisonDamage	= 0;
		CGameProxy.Instance.BloodCount		= 0;
		CGameProxy.Instance.BloodDamage		= 0;
		CGameProxy.Instance.FireCount			= 0;
		CGameProxy.Instance.FireDamage		= 0;
	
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

		m_nStunCnt					= 0;
		m_nIceCnt					= 0;
		m_nPanicCnt					= 0;
		m_nEShkCnt					= 0;
		m_nDebufAtkTm				= 0;
		m_nDebufDefTm				= 0;
		m_nDebufAtkSpdTm			= 0;
		m_nPosnCnt					= 0;
		m_nPosnDmg					= 0;
		m_nBldCnt					= 0;
		m_nBldDmg					= 0;
		m_nFireCnt					= 0;
		m_nFireDmg					= 0;
		m_bStop						= false;

		if(m_trnfPosn != null) {
			Destroy(m_trnfPosn.gameObject);
		}

		if(m_trnfBld != null) {
			Destroy(m_trnfBld.gameObject);
		}

		if(m_trnfFire != null) {
			Destroy(m_trnfFire.gameObject);
		}

		if(m_trnfStun != null) {
			Destroy(m_trnfStun.gameObject);
		}

		if(m_trnfIce != null) {
			Destroy(m_trnfIce.gameObject);
		}

		if(m_trnfPanic != null) {
			Destroy(m_trnfPanic.gameObject);
		}

		if(m_trnfElcStk != null) {
			Destroy(m_trnfElcStk.gameObject);
		}

		if(m_trnfDebufAtk != null) {
			Destroy(m_trnfDebufAtk.gameObject);
		}

		if(m_trnfDebufDef != null) {
			Destroy(m_trnfDebufDef.gameObject);
		}

		if(m_trnfDebufAtkSpd != null) {
			Destroy(m_trnfDebufAtkSpd.gameObject);
		}
		
		m_mon.DebuffAttack			= 0;
		m_mon.DebuffDefense			= 0;
		m_mon.DebuffAttackSpeed		= 0;
	}

	// 공격 Debuff
	IEnumerator StartDebuffAttack() {
		// The wait length is read when the coroutine starts. A reapplication stops the old timer
		// first, so only the newest duration clears the debuff.
		yield return new WaitForSeconds(m_nDebufAtkTm);

		m_mon.DebuffAttack	= 0;
	}

	// 방어 Debuff
	IEnumerator StartDebuffDefense() {
		yield return new WaitForSeconds(m_nDebufDefTm);
		
		m_mon.DebuffDefense	= 0;
	}

	// 공격 속도 Debuff
	IEnumerator StartDebuffAttackSpeed() {
		yield return new WaitForSeconds(m_nDebufAtkSpdTm);
		
		m_mon.DebuffAttackSpeed	= 0;
	}

	// Monster Damage function by skill range damage
	// @param skDmg: 대미지 데이터 
	void DamagedRange(SkillDamage skDmg) {
		if(!m_bDead) {
			CHeroVO tmpHero		= null;
			if(skDmg.isPlayer) {
				tmpHero			= m_player.Hero;
				// 호위 몹이 아닐 때만 타겟을 플레이어로 잡는다.
				if(m_trnfTarget == null) {
					m_trnfTarget	= m_player.transform;
				}
			} else {
				tmpHero			= GameObject.FindWithTag("Summon").GetComponent<CSummon>().Hero;
			}

			/* 최초 공격인가?? */
			if(m_mon.HealthPoint == m_mon.CurrentHealthPoint) {
				if(!skDmg.isPlayer) {
					m_trnfTarget	= GameObject.FindWithTag("Summon").transform;
					UnderAttack(false);
				} else {
					UnderAttack(true);
				}
			}

			Transform trnfDmgPos	= m_trnfChar.Find("pos_damage");

			// The target-only effect lasts 3 s, and the general hit effect lasts fDestroyTm.
			float fDestroyTm		= 2f;		// 대미지 이펙트 발생 후 Destroy까지의 시간

			/* 대상 피해 이펙트 */
			if(skDmg.isTarget) {
				if(skDmg.skillVO.skillAttackedEffectPrefab != null) {
					Transform trnfSkillEffectAttk	= Instantiate(skDmg.skillVO.skillAttackedEffectPrefab, trnfDmgPos.position, trnfDmgPos.rotation) as Transform;
					Destroy(trnfSkillEffectAttk.gameObject, 3f);
				}				
			}

			/* 일반적인 피해 이펙트 */
			if(skDmg.skillVO.skillGeneralAttackedEffectPrefab != null) {
				Transform trnfSkillGEffectAttk	= Instantiate(skDmg.skillVO.skillGeneralAttackedEffectPrefab, trnfDmgPos.position, trnfDmgPos.rotation) as Transform;
				Destroy(trnfSkillGEffectAttk.gameObject, fDestroyTm);
			}

			/* Damage Process */
			if(skDmg.skillVO.skillAttackPoint > 0) {
				this.audio.PlayOneShot(skDmg.skillVO.skillAttackedSoundEffect);

				/* Hp */
				int nHpDmg			= (int)(Mathf.Ceil(tmpHero.AttackTotalPoint * skDmg.skillVO.skillAttackPoint * ((1000f + 20 * m_mon.Level) / (1000 + 20 * m_mon.Level + m_mon.DefencePoint))));
				if(nHpDmg == 0) {
					nHpDmg			= 1;
				}

				// A 10% bonus, truncated, applies when the monster's attribute equals (hero
				// attribute + 2) mod 5. For example, hero attribute 3 matches monster attribute 0,
				// and 258 becomes 283.
				if((tmpHero.AttributeType + 2) % 5 == m_mon.AttributeType) {
					nHpDmg			= (int)(nHpDmg * 1.1f);
				}

				m_mon.AddHealthPoint(-nHpDmg);
				
				/* Damage Label */
				DamageEffect(nHpDmg);
				
				if(!m_trnfHpBar.gameObject.activeSelf) {
					m_trnfHpBar.gameObject.SetActive(true);
				}
			}

			/* T(Debuff) Type 스킬 사용 */
			if(skDmg.skillVO.skillType == "T") {
				if(skDmg.skillVO.stat == "P") {				// 중독
					int nOld			= m_nPosnCnt;
					// Ticks are 0.5 s apart. Example: effectTime 3 gives 6 ticks, and base attack
					// 120 with incRatio 0.5 gives 120 * 0.5 / 6 = 10 per tick.
					m_nPosnCnt			= (int)(skDmg.skillVO.effectTime / 0.5f);
					m_nPosnDmg			= (int)(tmpHero.OriginAttackPoint * skDmg.skillVO.incRatio / m_nPosnCnt);
					// A loop starts only when none is running. Otherwise the running loop picks up
					// the new count and damage, which refreshes the duration.
					if(nOld == 0) {
						StartCoroutine("ProcessPoison");
					}

					// One visual per damage-over-time kind. It stays on the model until the loop,
					// DeadProcess or RemoveDebuff removes it.
					if(m_trnfPosn == null) {
						m_trnfPosn		= Instantiate(skDmg.skillVO.DebuffEffect, this.transform.position, this.transform.rotation) as Transform;
						m_trnfPosn.localScale	= new Vector3(m_mon.Scale, m_mon.Scale, m_mon.Scale);
						m_trnfPosn.parent	= m_trnfChar;
					}
					TextEffect("[FF3C00]中毒[-]");
				} else if(skDmg.skillVO.stat == "B") {		// 출혈
					int nOld			= m_nBldCnt;
					m_nBldCnt			= (int)(skDmg.skillVO.effectTime / 0.5f);
					m_nBldDmg			= (int)(tmpHero.OriginAttackPoint * skDmg.skillVO.incRatio / m_nBldCnt);
					if(nOld == 0) {
						StartCoroutine("ProcessBlood");
					}

					if(m_trnfBld == null) {
						m_trnfBld		= Instantiate(skDmg.skillVO.DebuffEffect, this.transform.position, this.transform.rotation) as Transform;
						m_trnfBld.localScale	= new Vector3(m_mon.Scale, m_mon.Scale, m_mon.Scale);
						m_trnfBld.parent	= m_trnfChar;
					}
					TextEffect("[FF3C00]出血[-]");
				} else if(skDmg.skillVO.stat == "F") {		// 화염
					int nOld			= m_nFireCnt;
					m_nFireCnt			= (int)(skDmg.skillVO.effectTime / 0.5f);
					m_nFireDmg			= (int)(tmpHero.OriginAttackPoint * skDmg.skillVO.incRatio / m_nFireCnt);
					if(nOld == 0) {
						StartCoroutine("ProcessFire");
					}

					if(m_trnfFire == null) {
						m_trnfFire		= Instantiate(skDmg.skillVO.DebuffEffect, this.transform.position, this.transform.rotation) as Transform;
						m_trnfFire.localScale	= new Vector3(m_mon.Scale, m_mon.Scale, m_mon.Scale);
						m_trnfFire.parent	= m_trnfChar;
					}
					TextEffect("[FF3C00]火傷[-]");
				}
			}

			/* D(Debuff) Type 스킬 사용 */
			if(skDmg.skillVO.skillType == "D") {
				if(skDmg.skillVO.stat == "A") {				// 공격력 Debuff
					// Stopping the old timer first means an earlier, shorter debuff cannot clear
					// this new value early. Each application spawns its own visual, which is
					// destroyed after effectTime.
					StopCoroutine("StartDebuffAttack");
		
					m_mon.DebuffAttack				= skDmg.skillVO.incRatio;
					m_trnfDebufAtk					= Instantiate(skDmg.skillVO.DebuffEffect, this.transform.position, this.transform.rotation) as Transform;
					m_trnfDebufAtk.localScale		= new Vector3(m_mon.Scale, m_mon.Scale, m_mon.Scale);
					m_trnfDebufAtk.parent			= m_trnfChar;
					Destroy(m_trnfDebufAtk.gameObject, skDmg.skillVO.effectTime);
					TextEffect("[FF3C00]Atk Down[-]");

					m_nDebufAtkTm					= skDmg.skillVO.effectTime;
					StartCoroutine("StartDebuffAttack");
				} else if(skDmg.skillVO.stat == "D") {		// 방어력 Debuff
					StopCoroutine("StartDebuffDefense");

					m_mon.DebuffDefense				= skDmg.skillVO.incRatio;
					m_trnfDebufDef					= Instantiate(skDmg.skillVO.DebuffEffect, this.transform.position, this.transform.rotation) as Transform;
					m_trnfDebufDef.localScale		= new Vector3(m_mon.Scale, m_mon.Scale, m_mon.Scale);
					m_trnfDebufDef.parent			= m_trnfChar;
					Destroy(m_trnfDebufDef.gameObject, skDmg.skillVO.effectTime);
					TextEffect("[FF3C00]Def Down[-]");

					m_nDebufDefTm					= skDmg.skillVO.effectTime;
					StartCoroutine("StartDebuffDefense");
				} else if(skDmg.skillVO.stat == "S") {		// 공격속도 Debuff
					StopCoroutine("StartDebuffAttackSpeed");

					m_mon.DebuffAttackSpeed		= skDmg.skillVO.incRatio;
					m_trnfDebufAtkSpd			= Instantiate(skDmg.skillVO.DebuffEffect, this.transform.position, this.transform.rotation) as Transform;
					m_trnfDebufAtkSpd.localScale	= new Vector3(m_mon.Scale, m_mon.Scale, m_mon.Scale);
					m_trnfDebufAtkSpd.parent		= m_trnfChar;
					Destroy(m_trnfDebufAtkSpd.gameObject, skDmg.skillVO.effectTime);
					TextEffect("[FF3C00]Atk Spd Down[-]");

					m_nDebufAtkSpdTm				= skDmg.skillVO.effectTime;
					StartCoroutine("StartDebuffAttackSpeed");
				}
			}

			/* S(Stun) Type 스킬 사용 */
			if(skDmg.skillVO.skillType == "S") {
				// Every freeze type stops the AI. The visual is created only once, but each
				// application adds its own timer and count.
				m_bStop				= true;

				if(skDmg.skillVO.stat == "S") {				// 기절
					Transform trnfPos	= m_trnfChar.Find("pos_top");

					if(m_trnfStun == null) {
						m_trnfStun				= Instantiate(skDmg.skillVO.DebuffEffect, new Vector3(trnfPos.position.x, trnfPos.position.y + 0.5f, trnfPos.position.z), this.transform.rotation) as Transform;
						m_trnfStun.localScale	= new Vector3(m_mon.Scale, m_mon.Scale, m_mon.Scale);
						m_trnfStun.parent		= trnfPos;
					}
					// StartCoroutine runs only up to the first wait before returning, and the
					// decrement comes after that wait, so incrementing the count afterwards is
					// still in time.
					StartCoroutine("ProcessStun", skDmg.skillVO.effectTime);
					m_nStunCnt++;
					TextEffect("[FF3C00]気絶[-]");
				} else if(skDmg.skillVO.stat == "I") {		// 빙결
					if(m_trnfIce == null) {
						m_trnfIce				= Instantiate(skDmg.skillVO.DebuffEffect, this.transform.position, this.transform.rotation) as Transform;
						m_trnfIce.localScale	= new Vector3(m_mon.Scale, m_mon.Scale, m_mon.Scale);
						m_trnfIce.parent		= m_trnfChar;
					}
					StartCoroutine("ProcessIce", skDmg.skillVO.effectTime);
					m_nIceCnt++;
					TextEffect("[FF3C00]凍結[-]");
				} else if(skDmg.skillVO.stat == "P") {		// 공포
					if(m_trnfPanic == null) {
						m_trnfPanic				= Instantiate(skDmg.skillVO.DebuffEffect, this.transform.position, this.transform.rotation) as Transform;
						m_trnfPanic.localScale	= new Vector3(m_mon.Scale, m_mon.Scale, m_mon.Scale);
						m_trnfPanic.parent		= m_trnfChar;
					}
					StartCoroutine("ProcessPanic", skDmg.skillVO.effectTime);
					m_nPanicCnt++;
					TextEffect("[FF3C00]恐怖[-]");
				} else if(skDmg.skillVO.stat == "L") {		// 감전
					if(m_trnfElcStk == null) {
						m_trnfElcStk			= Instantiate(skDmg.skillVO.DebuffEffect, m_trnfChar.Find("pos_middle").position, this.transform.rotation) as Transform;
						m_trnfElcStk.localScale	= new Vector3(m_mon.Scale, m_mon.Scale, m_mon.Scale);
						m_trnfElcStk.parent		= m_trnfChar.Find("pos_middle");
					}
					StartCoroutine("ProcessEShock", skDmg.skillVO.effectTime);
					m_nEShkCnt++;
					TextEffect("[FF3C00]感電[-]");
				}

				// The current chase and attack are dropped along with any windup effect, so the
				// monster stands frozen.
				m_bMove		= false;
				m_bAttack	= false;
				if(m_trnfAtkEff != null) {
					Destroy(m_trnfAtkEff.gameObject);
				}

				m_bDead		= false;
				m_bDamage	= false;

			}

			// Wakes an unaware monster, but it only starts moving if no freeze was applied.
			if(!m_bLook) {
				m_bLook						= true;
				if(!m_bStop) {
					m_bMove					= true;
				}

				/* 보스몬스터 */
				if(m_mon.Type == "B" && !m_trnfHpBar.gameObject.activeSelf) {
					m_trnfHpBar.gameObject.SetActive(true);
				}
			}
			
			string sNewShaderType			= "Self-Illumin/Diffuse";
			SkinnedMeshRenderer renderer	= ((SkinnedMeshRenderer)m_trnfChar.GetComponentInChildren<SkinnedMeshRenderer>());
			if(renderer.material.shader.name != sNewShaderType) {
				m_shaderOld					= renderer.material.shader;
			}
			
			renderer.material.shader		= Shader.Find(sNewShaderType);
			if(renderer.material.HasProperty("_Color")) {
				renderer.material.SetColor("_Color", new Color(1f, 0f, 0f, 1f));
			}
			StartCoroutine("RestoreShader");

			// Attacked Animation and Hp Bar
			UISlider uiSlider	= m_trnfHpBar.Find("Progress Bar").GetComponent<UISlider>();
			// Death here goes straight to DeadProcess. Unlike the tick loops, it sends no
			// StopAttack or NotifyDead.
			if(m_mon.CurrentHealthPoint > 0) {
				uiSlider.value = m_mon.CurrentHealthRatio;
				if(m_mon.Type == "B") {
					m_trnfHpBarBoss.GetComponent<UISlider>().value	= uiSlider.value;
				}
			} else {
				DeadProcess();
			}
		}
	}

	/// <summary>
	/// Only one status text is kept at a time: the previous one is destroyed first. LateUpdate
	/// keeps the new text above the head until it is destroyed after 3 s. As in DamageEffect, the
	/// label is set on the prefab before cloning.
	/// </summary>
	void TextEffect(string sTxt) {
		if(m_trnfTxt != null) {
			Destroy(m_trnfTxt.gameObject);
		}
		UILabel uiTxt				= m_trnfTxtPrf.Find("Label").GetComponent<UILabel>();
		uiTxt.text					= sTxt;
		uiTxt.effectStyle			= UILabel.Effect.Outline;
		uiTxt.effectColor			= new Color(255, 255, 255);
		uiTxt.effectDistance		= new Vector2(2, 2);

		m_trnfTxt					= Instantiate(m_trnfTxtPrf, m_trnfChar.Find("pos_top").position, Quaternion.identity) as Transform;
		m_trnfTxt.position			= new Vector3(m_trnfChar.position.x, m_trnfChar.Find("pos_top").position.y + 1f, m_trnfChar.position.z);
		Destroy(m_trnfTxt.gameObject, 3f);
	}

	/// <summary>
	/// Guarded by m_bDead, which is set at the end, so a second call does nothing. The handler
	/// clears all status loops and visuals, pushes the body back, pays rewards and removes the
	/// collider, the minimap marker and the HP bar.
	/// </summary>
	void DeadProcess() {
		if(!m_bDead) {
			m_nPosnCnt			= 0;
			m_nPosnDmg			= 0;
			m_nBldCnt			= 0;
			m_nBldDmg			= 0;
			m_nFireCnt			= 0;
			m_nFireDmg			= 0;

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

			if(m_trnfPosn != null) {
				Destroy(m_trnfPosn.gameObject);
			}

			if(m_trnfBld != null) {
				Destroy(m_trnfBld.gameObject);
			}

			if(m_trnfStun != null) {
				Destroy(m_trnfStun.gameObject);
			}

			if(m_trnfIce != null) {
				Destroy(m_trnfIce.gameObject);
			}

			if(m_trnfFire != null) {
				Destroy(m_trnfFire.gameObject);
			}

			if(m_trnfPanic != null) {
				Destroy(m_trnfPanic.gameObject);
			}

			if(m_trnfElcStk != null) {
				Destroy(m_trnfElcStk.gameObject);
			}

			if(m_trnfDebufAtk != null) {
				Destroy(m_trnfDebufAtk.gameObject);
			}

			if(m_trnfDebufDef != null) {
				Destroy(m_trnfDebufDef.gameObject);
			}

			if(m_trnfDebufAtkSpd != null) {
				Destroy(m_trnfDebufAtkSpd.gameObject);
			}

			// Pushes the body 2 world units back over 0.2 s, with the offset divided by Scale for
			// TransformPoint, and counts the kill in CGameProxy. "X" objects skip both.
			if(m_mon.Type != "X") {
				/* Tweening */
				TweenPosition twPos			= this.transform.GetComponent<TweenPosition>();

				twPos.from					= this.transform.position;
				twPos.to					= this.transform.TransformPoint(Vector3.back * 2f / m_mon.Scale);
				twPos.duration				= 0.2f;

				twPos.ResetToBeginning();
				twPos.enabled				= true;

				CGameProxy.Instance.MonsterDeadCount++;
			}

			if(m_mon.Type != "X") {
				PlaySoundHandler(4);
			}

			if(m_trnfNoti != null) {
				Destroy(m_trnfNoti.gameObject);
			}

			if(m_trnfAtkEff != null) {
				Destroy(m_trnfAtkEff.gameObject);
			}

			// Untagging takes the corpse out of every Monster-tag sweep (UnderAttack,
			// AttackPlayer, DeadAll) and makes AnimationEffectHandler skip its attack effects.
			gameObject.tag		= "Untagged";

			/* 골드 드랍! */
			if(m_mon.Type != "X") {
				// Gold and experience are credited at once. The coins spawned next carry the same
				// gold, scaled by the gear bonus.
				int nGold		= m_mon.DropGold;
				m_player.ReceiveRewards(nGold, m_mon.Experience);

				StartCoroutine("StartGenerateGold", nGold);
			}

			/* Hp 바 0으로 초기화! */
			UISlider uiSlider	= null;
			if(m_trnfHpBar != null) {
				uiSlider	= m_trnfHpBar.Find("Progress Bar").GetComponent<UISlider>();
			}
			if(uiSlider != null) {
				uiSlider.value		= 0;
			}

			/* Boss 체력 바 처리! */
			if(m_mon.Type == "B") {
				// A boss death flags the stage and pauses the controller music. It shows an empty
				// boss bar, slows time, kills the "D" monsters, reports the goal to the player and
				// schedules the time restore.
				m_stgCtrl.IsBossDead	= true;

				/* 사운드도 정지! */
				GameObject.Find("GameController").audio.Pause();

				m_trnfHpBarBoss.GetComponent<UISlider>().value	= uiSlider.value;
				m_trnfHpBarBoss.Find("Foreground").gameObject.SetActive(false);

				// At 0.2 the game runs at one fifth speed. The 0.5 s wait in ResetTimeScale counts
				// scaled time, so it lasts about 2.5 real seconds.
				Time.timeScale		= 0.2f;
				
				DeadAll();
				m_player.GetGoal();

				StartCoroutine("ResetTimeScale");
			}

			// With the collider off, further hits and raycasts miss the corpse.
			m_trnfChar.gameObject.GetComponent<BoxCollider>().enabled		= false;
			Transform trnfMMMon	= transform.Find("minimap_monster");
			if(trnfMMMon != null) {
				Destroy(trnfMMMon.gameObject);
			}

			if(m_trnfHpBar != null) {
				Destroy(m_trnfHpBar.gameObject);
			}
			m_bDead				= true;
		}
	}

	/// <summary>
	/// Splits the gold into coins of 5 plus a remainder, with the gold bonus from equipment applied
	/// first. Example: 23 gold gives ceil(23 / 5) = 5 coins holding 5, 5, 5, 5 and 3.
	/// </summary>
	IEnumerator StartGenerateGold(int nCnt) {
		int nTmpGold			= nCnt;
		if(m_player.Hero.EquipmentHp != null) {
			nTmpGold 			= (int)(nCnt * (1 + m_player.Hero.EquipmentHp.GetValue("gold")));
		}
		int nSCnt				= Mathf.CeilToInt(nTmpGold / 5f);

		for(int i = 0; i < nSCnt; i++) {
			Transform trnfGold	= Instantiate(m_trnfSGdPrf, new Vector3(m_trnfChar.position.x, m_trnfChar.Find("pos_top").position.y + 1f, m_trnfChar.position.z), Quaternion.identity) as Transform;
			trnfGold.name		= "SmallGold";
			if(nTmpGold >= 5) {
				trnfGold.GetComponent<CGoldController>().Count	= 5;
			} else {
				trnfGold.GetComponent<CGoldController>().Count	= nTmpGold;
			}
			nTmpGold			-= 5;

			// Each coin gets a random upward impulse and waits 0.02 to 0.05 s, so the coins burst
			// out one after another.
			float fRndX			= Random.Range(-1.8f, 1.8f);
			float fRndY			= Random.Range(3f, 9f);
			float fRndZ			= Random.Range(-1.8f, 1.8f);
			trnfGold.rigidbody.AddForce(fRndX, fRndY, fRndZ, ForceMode.Impulse);

			float fRndTm		= Random.Range(0.02f, 0.05f);
			yield return new WaitForSeconds(fRndTm);
		}
	}

	// 보스몬스터가 죽으면 CCharacterDungeon에서 별도의 코루틴으로 처리하여야 하는데, 
	// 보스가 죽으면서 같기 처리하면 코루틴이 종료되어버리므로 하나의 오브젝트에서 진행하도록 한다.
	IEnumerator ResetTimeScale() {
		yield return new WaitForSeconds(0.5f);
		
		// Restores normal speed. The music resumes only when the BGM setting is "Y".
		Time.timeScale		= 1f;

		/* 사운드도 재생! */
		if(CGameProxy.Instance.BGM == "Y") {
			GameObject.Find("GameController").audio.Play();
		}
	}

	// 몬스터가 공격을 당하면 반경 내 몬스터들을 찾아 도우러 온다.
	// @param bPlayer: 플레이어의 도움인가 아니면 호위몹의 도움인가
	void UnderAttack(bool bPlayer) {
		// Alerts every Monster-tagged object within 15 units, this monster included. Each one's
		// HelpMe decides whether to react.
		GameObject[] gmObjMon	= GameObject.FindGameObjectsWithTag("Monster");
		float fDist				= 15f;

		for(int i = 0; i < gmObjMon.Length; i++) {
			GameObject gmObj	= gmObjMon[i];

			float dist			= Vector3.Distance(transform.position, gmObj.transform.position);
			if(dist <= fDist) {
				gmObj.SendMessage("HelpMe", bPlayer);
			}
		}
	}

	// 플레이어가 몬스터를 공격하지 못하도록 한다.
	public void StopAttack() {
		// Clearing the target halts sensing, chasing and attack checks in Update. The animator
		// flags are pushed at once rather than on the next Update.
		m_trnfTarget			= null;
		m_bAttack				= false;
		if(m_trnfAtkEff != null) {
			Destroy(m_trnfAtkEff.gameObject);
		}
		m_bMove					= false;
		m_animator.SetBool("IsMove", m_bMove);
		m_animator.SetBool("IsAttack", m_bAttack);
	}

	// 몬스터가 호위몹을 공격하지 못하도록 한다.
	public void StopSummonAttack() {
		// Acts only when the current target exists and is not the player, meaning it is the
		// summon. The monster is then pointed back at the player and its attack is reset.
		if(m_trnfTarget != null && m_trnfTarget != m_player.transform) {
			m_trnfTarget		= m_player.transform;
			m_bAttack			= false;
			if(m_trnfAtkEff != null) {
				Destroy(m_trnfAtkEff.gameObject);
			}
			m_bMove				= false;
			m_animator.SetBool("IsMove", m_bMove);
			m_animator.SetBool("IsAttack", m_bAttack);
		}
	}

	// 몬스터가 Danger나 Guard로 부터 호출을 당했을 때 처리
	public void HelpMe(bool bPlayer) {
		// Only unaware monsters that are not "X" respond. They start chasing the player or the
		// summon, and a boss also shows its bar and ends the player's fever.
		if(!m_bLook && m_mon.Type != "X") {
			m_bMove					= true;
			m_bLook					= true;

			if(bPlayer) {
				m_trnfTarget		= m_player.transform;
			} else {
				m_trnfTarget 		= GameObject.FindWithTag("Summon").transform;
			}

			if(m_mon.Type == "B" && !m_trnfHpBarBoss.gameObject.activeSelf) {
				m_trnfHpBarBoss.gameObject.SetActive(true);
				
				m_player.RemoveFever();
			}

			m_trnfNoti			= Instantiate(m_trnfNotiPrf, new Vector3(m_trnfChar.position.x, m_trnfChar.Find("pos_top").position.y + 1f, m_trnfChar.position.z), Quaternion.identity) as Transform;
			Destroy(m_trnfNoti.gameObject, 3);
		}
	}

	/* 다양한 Sound Effects */
	public override void PlaySoundHandler(int nSnd) {
		// Cases 5 and 6 play nothing. The volume goes back to 1 after every call. Attack sounds
		// play only when the target is tagged "Player".
		switch(nSnd) {
			case 0:		// 이동 시 Stone 등 이동 소리
				this.audio.PlayOneShot(m_mon.RunSoundEffect);
				break;
			case 1:		// 공격 시 명령 소리
				this.audio.volume	= 0.7f;
				if(m_trnfTarget != null && m_trnfTarget.tag=="Player") {
					this.audio.PlayOneShot(m_mon.AttackSoundEffect);
				}
				break;
			case 3:		// 스킬 공격 시 명령 소리
				this.audio.volume	= 0.7f;
				if(m_mon.SelectedSkillIndex > -1) {
					this.audio.PlayOneShot(m_mon.SkillSoundEffect);
				}
				break;
			case 4:		// 죽을 때 명령 소리
				this.audio.PlayOneShot(m_mon.DeathVoice);
				break;
			case 5:
				break;
			case 6:
				break;
		}
		this.audio.volume	= 1f;
	}

	/* 공격 */
	public override void AttackHandler() {
		// Called when a normal attack lands. The hit needs the target within the same reach Update
		// uses plus 1 extra unit, and this monster must still have HP. Damage is sent as a
		// "Damaged" message that carries this GameObject.
		m_player		= GameObject.Find("Player").GetComponent<CPlayer>();

		if(m_trnfTarget != null) {
			float atkRnge	= m_mon.AttackRange;
			if(m_mon.AttackRange < m_player.Hero.AttackRange) {
				atkRnge				= (m_player.Hero.AttackRange + ReviseRange) * 1f / 3f;
			}
			if(Vector3.Distance(m_trnfTarget.position, this.transform.position) <= atkRnge + ReviseRange + 1f && m_mon.CurrentHealthPoint > 0) {
				m_trnfTarget.SendMessage("Damaged", this.gameObject);
			}
		}

		if(m_player.Hp <= 0) {
			StopAttack();
		}
	}

	/* 스킬 공격 */
	public override void SkillAttackHandler() {
		// Does nothing unless Update has selected a skill. The selected skill's cool time is reset
		// before its effect is applied.
		if(m_mon.SelectedSkillIndex == -1) {
			return;
		}

		m_player		= GameObject.Find("Player").GetComponent<CPlayer>();

		m_mon.ResetSkillCoolTime(m_mon.SelectedSkillIndex);

			Camera.main.SendMessage("OnShakeCamera");

		// Skill Type : B
		if(m_mon.SkillType == "B") {
			Transform trnfBSkill	= null;
			// Stat : 
			switch(m_mon.Stat) {
				case "D":		// defence
					m_mon.BuffDefence	= m_mon.IncRatio;
					trnfBSkill			= Instantiate(m_mon.SkillEffect2, m_trnfChar.Find("pos_middle").position, this.transform.rotation) as Transform;
					trnfBSkill.localScale	= new Vector3(m_mon.Scale, m_mon.Scale, m_mon.Scale);
					trnfBSkill.parent	= m_trnfChar.Find("pos_middle");
					Destroy(trnfBSkill.gameObject, m_mon.EffectTime);
					break;
				case "A":		// attack
					m_mon.BuffAttack	= m_mon.IncRatio;
					trnfBSkill			= Instantiate(m_mon.SkillEffect2, this.transform.position, this.transform.rotation) as Transform;
					trnfBSkill.localScale	= new Vector3(m_mon.Scale, m_mon.Scale, m_mon.Scale);
					trnfBSkill.parent	= m_trnfChar;
					Destroy(trnfBSkill.gameObject, m_mon.EffectTime);
					break;
				case "S":		// attack speed
					m_mon.BuffAttackSpeed	= m_mon.IncRatio;
					trnfBSkill			= Instantiate(m_mon.SkillEffect2, this.transform.position, this.transform.rotation) as Transform;
					trnfBSkill.localScale	= new Vector3(m_mon.Scale, m_mon.Scale, m_mon.Scale);
					trnfBSkill.parent	= m_trnfChar;
					Destroy(trnfBSkill.gameObject, m_mon.EffectTime);
					break;
				case "C":		// critical ratio
					m_mon.BuffCritical	= m_mon.IncRatio;
					trnfBSkill			= Instantiate(m_mon.SkillEffect2, this.transform.position, this.transform.rotation) as Transform;
					trnfBSkill.localScale	= new Vector3(m_mon.Scale, m_mon.Scale, m_mon.Scale);
					trnfBSkill.parent	= m_trnfChar;
					Destroy(trnfBSkill.gameObject, m_mon.EffectTime);
					break;
			}

			if(trnfBSkill != null) {
				// Each buff is cleared by RemoveBuff after EffectTime seconds.
				StartCoroutine(RemoveBuff(m_mon.Stat, m_mon.EffectTime));
			}
		// Skill Type : H
		} else if(m_mon.SkillType == "H") {
			if(m_mon.CurrentHealthPoint > 0) {
				Transform trnfHSkill	= Instantiate(m_mon.SkillEffect, m_trnfChar.Find("pos_middle").position, this.transform.rotation) as Transform;
				trnfHSkill.parent		= m_trnfChar.Find("pos_middle");
				// Heals a fraction of max HP. For example, max 5000 with skillAttack 0.1 restores
				// 500, and both bars are refreshed.
				m_mon.AddHealthPoint(m_mon.HealthPoint * m_mon.CharacterVO.skillAttack);
				Destroy(trnfHSkill.gameObject, m_mon.EffectTime);

				UISlider uiSliderHp	= m_trnfHpBar.Find("Progress Bar").GetComponent<UISlider>();
				uiSliderHp.value		= m_mon.CurrentHealthRatio;
				if(m_mon.Type == "B") {
					m_trnfHpBarBoss		= m_trnfRoot.Find("Panel/Boss");
					UISlider uiHpBoss	= m_trnfHpBarBoss.GetComponent<UISlider>();
					uiHpBoss.value		= m_mon.CurrentHealthRatio;
				}
			}
		// Skill Type : A
		} else if(m_mon.SkillType == "A" || m_mon.SkillType == "T" || m_mon.SkillType == "S" || m_mon.SkillType == "D") {
			// m_trnfTarget에게만 대미지를 주던 것에서 보스몬스터는 즉 그 위치에 있는 타격 대상에게 대미지를 주는 형태로 처리!
			Vector3 v3Pos			= m_trnfTarget.position;

			if(m_mon.SkillEffect2 != null) {
				Transform trnfSkill	= Instantiate(m_mon.SkillEffect2, this.transform.position, this.transform.rotation) as Transform;
				trnfSkill.localScale= new Vector3(m_mon.Scale, m_mon.Scale, m_mon.Scale);
				Destroy(trnfSkill.gameObject, 3f);
			}

			if(m_mon.SkillProjectileEffect != null) {
				Transform trnfBullet		= Instantiate(m_mon.SkillProjectileEffect, m_trnfChar.transform.Find("pos_bullet").position, this.transform.rotation) as Transform;
				trnfBullet.rigidbody.AddForce(this.transform.forward * 50f);
				Destroy(trnfBullet.gameObject, 1);
			}

			StartCoroutine("StartSkillAttack", v3Pos);
		}
	}

	/// <summary>
	/// After SkillDelay, the skill hits SkillCount times, SkillDuration apart. Each hit reaches the
	/// target only if it is within skillDamageRange + ReviseRange of the skill centre. With "M" the
	/// centre stays at the captured spot, so the target can step out. Otherwise the centre follows
	/// the monster. The pending position is cleared at the end.
	/// </summary>
	IEnumerator StartSkillAttack(Vector3 v3) {
		CSkillVO skillVO	= m_mon.SkillList[m_mon.SelectedSkillIndex];

		yield return new WaitForSeconds(skillVO.SkillDelay);

		for(int i = 0; i < skillVO.SkillCount; i++) {
			if(skillVO.skillDamageObject == "M") {
				m_v3TrgtPos	= v3;
			} else {
				m_v3TrgtPos	= this.transform.position;
			}
			if(Vector3.Distance(m_v3TrgtPos, m_trnfTarget.position) <= skillVO.skillDamageRange + ReviseRange && m_mon.CurrentHealthPoint > 0) {
				m_trnfTarget.SendMessage("SkillDamaged", new SkillAttackObject(gameObject, skillVO));
				if(m_player.Hp <= 0) {
					StopAttack();
					break;
				}
			}

			/* Summon에게도 광역 대미지 질 */
			if(m_trnfTarget == m_player.transform) {
				// When the player is the target, a summon within range of the same centre is also
				// hit.
				GameObject gmObjSmn		= GameObject.FindWithTag("Summon");
				if(gmObjSmn != null) {
					if(Vector3.Distance(m_v3TrgtPos, gmObjSmn.transform.position) <= m_mon.SkillDamageRange + ReviseRange && m_mon.CurrentHealthPoint > 0) {
						gmObjSmn.transform.SendMessage("SkillDamaged", new SkillAttackObject(gameObject, skillVO));
					}
				}
			}
			yield return new WaitForSeconds(skillVO.SkillDuration);
		}
		m_v3TrgtPos				= Vector3.zero;
	}

	/// <summary>
	/// Zeroes the buff after nTm seconds. Every buff stat shown here goes back to 0 rather than to
	/// an earlier value.
	/// </summary>
	IEnumerator RemoveBuff(string sDv, int nTm) {
		yield return new WaitForSeconds(nTm);

		switch(sDv) {
			case "D":		// defence
				m_mon.BuffDefence	= 0;
				break;
			case "A":		// attack
				m_mon.BuffAttack	= 0;
				break;
			case "S":		// attack speed
				m_mon.BuffAttackSpeed	= 0;
				break;
			case "C":		// critical ratio
				m_mon.BuffCritical	= 0;
				break;
		}
	}

	/* 각 Animation 종료 후 처리할 내용 */
	public override void AnimationEndHandler(string sAni) {
		switch(sAni) {
			/* Damage 애니메이션이 끝나면 Damage Bool Flag를 초기화한다. */
			case "dmg":
				m_bDamage	= false;
				m_animator.SetBool("IsDamage", m_bDamage);
				break;
			case "skill":
				// Ends the skill: the skill index and pending target are cleared, so Update can
				// pick the next skill, and the boss may turn and move again.
				m_mon.SelectedSkillIndex	= -1;
				m_animator.SetInteger("SkillIdx", m_mon.SelectedSkillIndex);
				m_v3TrgtPos					= Vector3.zero;

				/* 스킬 이펙트 재생이 끝나면 움직일 수 있다. */
				m_bMvStop					= false;
				break;
			/* Dead 애니메이션이 끝나면 Dead 프리팹을 발생시키고 자신은 삭제한다.*/
			case "dead":
				// A boss object stays alive after its death animation, while every other monster
				// is destroyed 0.2 s later.
				Transform trnfDthEff	= Instantiate(m_trnfDthEffPrf, transform.position, transform.rotation) as Transform;
				Destroy(trnfDthEff.gameObject, 1.5f);

				if(m_mon.Type != "B") {
					Destroy(this.gameObject, 0.2f);
				}
				break;
			// The treasure effect is removed at once and the object 1.5 s later.
			case "box_dead":
				Destroy(m_trnfTrs.gameObject);
				Destroy(this.gameObject, 1.5f);
				break;
		}
	}

	/* Animation 중간중간에 필요한 이펙트 연동 */
	public override void AnimationEffectHandler(int nEff) {
		Transform trnfAtkEff	= null;
		switch(nEff) {
			case 1:					// 몬스터 공격 준비 이펙트
				// Dead or untagged monsters spawn no attack effects.
				if(m_bDead || transform.tag != "Monster") {
					return;
				}
				m_trnfAtkEff		= Instantiate(m_mon.AttackEffect, this.transform.position, this.transform.rotation) as Transform;
				m_trnfAtkEff.localScale	= new Vector3(m_mon.Scale, m_mon.Scale, m_mon.Scale);
				Destroy(m_trnfAtkEff.gameObject, 1.2f);				// Animation 재생 시간

				/* 플레이어를 공격할 경우 발사체 생성 */
				if(m_trnfTarget != null) {
					this.transform.LookAt(m_trnfTarget.transform.position);

					/* Bullet */
					if(m_mon.Projectile != null) {
						Transform trnfPjtc			= Instantiate(m_mon.Projectile, m_trnfChar.transform.Find("pos_bullet").position, this.transform.rotation) as Transform;
						CProjectile prjcScp			= trnfPjtc.GetComponent<CProjectile>();

						/* 보스라면 Bullet의 Scale을 조정해야 한다. (Bullet의 Col 위치는 컨트롤 불가능함) */
						if(m_mon.Type == "B") {
							// For bosses the projectile's collider height is multiplied by Scale.
							BoxCollider bc			= trnfPjtc.GetComponent<BoxCollider>();
							bc.size					= new Vector3(bc.size.x, bc.size.y * m_mon.Scale, bc.size.z);
						}

						prjcScp.Shooter				= "M";
						prjcScp.Monster				= transform.GetComponent<CMonster>();
						trnfPjtc.rigidbody.AddForce(this.transform.forward * 100);
					}
				}
				break;
			case 2:
				if(m_mon.SelectedSkillIndex > -1) {					// 몬스터 공격 준비 이펙트
					if(m_bDead || transform.tag != "Monster") {
						return;
					}

					if(m_mon.SkillEffect != null) {
						trnfAtkEff		= Instantiate(m_mon.SkillEffect, this.transform.position, this.transform.rotation) as Transform;
						trnfAtkEff.localScale	= new Vector3(m_mon.Scale, m_mon.Scale, m_mon.Scale);
						trnfAtkEff.parent	= m_trnfChar;
						Destroy(trnfAtkEff.gameObject, 3f);
					}
				}
				break;
			case 3:
				CDungeonVO dungeonVO	= null;
				if(CGameProxy.Instance.Tutorial == "Y") {
					dungeonVO			= CGameProxy.Instance.GetCurrentDungeon();
				} else {
					dungeonVO			= CGameProxy.Instance.TutorialArea.DungeonList[0];
				}

				// Random.Range with ints excludes the upper bound, so the roll is 1 to 100.
				// Example: BoxPerList starting 10, 30 gives stun on 1–10, fever on 11–30 (or a
				// reward if fever is already on) and a normal reward on 31–100.
				int nCntResult			= Random.Range(1, 101);
				if(nCntResult <= dungeonVO.BoxPerList[0]) {				// 기절
					if(m_player.IsFever) {
						m_player.RemoveFever();
					}
					PlaySoundHandler(5);
					m_player.AttackStun();

					trnfAtkEff		= Instantiate(m_trnfStn, this.transform.position, this.transform.rotation) as Transform;
					Destroy(trnfAtkEff.gameObject, 2f);
				} else if(nCntResult <= dungeonVO.BoxPerList[1]) {		// Fever
					if(m_player.IsFever) {
						GiveReward(dungeonVO);
					} else {
						PlaySoundHandler(5);
						m_player.Fever();

						trnfAtkEff		= Instantiate(m_trnfFvr, this.transform.position, this.transform.rotation) as Transform;
						Destroy(trnfAtkEff.gameObject, 2f);
					}
				} else {												// 정상 상자
					GiveReward(dungeonVO);
				}
				break;
		}
	}

	void GiveReward(CDungeonVO dgnVO) {
		// Example: BoxPerList 10, 30, 80, 100 gives SCnt 50 and LCnt 20, so the roll runs 1 to 70.
		// Rolls 50 to 70 pay jewels and rolls 1 to 49 pay gold.
		int SCnt				= dgnVO.BoxPerList[2] - dgnVO.BoxPerList[1];
		int LCnt				= dgnVO.BoxPerList[3] - dgnVO.BoxPerList[2];

		int nLGRslt				= Random.Range(1, SCnt + LCnt + 1);
		Transform nTrnfRslt		= null;
			
		// Jewel
		if(SCnt <= nLGRslt) {
			int nRwdRslt		= m_mon.JewelPieceCount;
			m_player.ReceiveRewardsJewel(nRwdRslt);
			nTrnfRslt			= Instantiate(m_trnfJwlPrf, this.transform.position, this.transform.rotation) as Transform;
			
			// Sound Effect
			PlaySoundHandler(6);
		} else {			// Gold
			int nRwdRslt		= m_mon.DropGold;
			m_player.ReceiveRewards(nRwdRslt, 0);
			nTrnfRslt			= Instantiate(m_mon.Projectile, this.transform.position, this.transform.rotation) as Transform;
			
			// Sound Effect
			PlaySoundHandler(4);
		}
		Destroy(nTrnfRslt.gameObject, 2f);
	}
	
	void RevivePlayer() {
		// Points the monster back at the player and clears both stop flags and the skill timer, so
		// the AI runs again from the start of its cycle.
		m_trnfTarget			= GameObject.Find("Player").transform;

		m_bStop					= false;
		m_bMvStop				= false;
		m_fSkillTm				= 0;
	}
}
