/*
 * Runs a tutorial enemy. Start builds the model from the assigned CMonsterVO, so Monster must be
 * set before Start. Each frame, Update turns toward the player and chases once the player has come
 * within 8 units or the monster has been hit, and keeps chasing after that. Update then pushes
 * four state flags to the animator. Damage messages lower HP through ApplyDamage, and animation
 * events call AttackHandler, PlaySoundHandler and AnimationEndHandler to hit the player, play
 * clips and remove the monster after its death animation.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// チュートリアル用モンスター: 攻撃されるとプレイヤーに反撃し、HPが0で倒れる
/// </summary>
public class CTutoMonster : CCharacter
{
	#region Fields
	const float			NOTI_DIST		= 8f;			// プレイヤーに気づく距離
	const float			MOVE_SPEED		= 3f;

	private CMonsterVO	m_mon;
	private Transform	m_trnfChar;
	private Transform	m_trnfTarget;
	private Transform	m_trnfDmgPrf;
	private Transform	m_trnfDthEffPrf;
	private Animator	m_animator;
	private bool		m_bMove;
	/// <summary>
	/// m_bAttack returns to false only on death, so the chase continues beyond NOTI_DIST.
	/// </summary>
	private bool		m_bAttack;
	private bool		m_bDamage;
	private bool		m_bDead;
	#endregion

	#region Properties
	public CMonsterVO Monster
	{
		get { return m_mon; }
		set { m_mon = value; }
	}

	public Transform trnfChar
	{
		get { return m_trnfChar; }
	}

	// 当たり判定の半径
	public float ReviseRange
	{
		get
		{
			if (m_trnfChar == null)
			{
				return 0f;
			}
			// Half the collider depth times the scale: a size.z of 2 at scale 1.5 gives 1.5.
			// Before Start it returns 0.
			return m_trnfChar.GetComponent<BoxCollider>().size.z * m_mon.Scale / 2f;
		}
	}

	public float Ap
	{
		get { return m_mon.AttackPoint; }
	}
	#endregion

	#region Unity
	void Start()
	{
		GameObject gmObjPlayer = GameObject.FindWithTag("Player");
		if (gmObjPlayer != null)
		{
			m_trnfTarget = gmObjPlayer.transform;
		}

		if (CGameProxy.Instance.SOUND == "N")
		{
			audio.enabled = false;
		}

		m_trnfChar = Instantiate(m_mon.CharacterPrefab, transform.position, Quaternion.identity) as Transform;
		m_trnfChar.parent = transform;
		// Puts the spawned model on the Monster layer and adds CAnimationEvent to it.
		m_trnfChar.gameObject.layer = LayerMask.NameToLayer("Monster");
		m_trnfChar.gameObject.AddComponent<CAnimationEvent>();

		transform.eulerAngles = m_mon.Rotation;
		// Scale is set on this root, so the child model inherits it.
		transform.localScale = new Vector3(m_mon.Scale, m_mon.Scale, m_mon.Scale);

		m_animator = m_trnfChar.gameObject.GetComponent<Animator>();

		AssetBundle bdEffect = CGameProxy.Instance.GetAssetBundle("Effects001.unity3d");
		m_trnfDmgPrf = bdEffect.Load("DmgMonster", typeof(Transform)) as Transform;
		// Either prefab may be missing; the damage and death code checks for null before using it.
		m_trnfDthEffPrf = bdEffect.Load("rpmfx_mon_dead", typeof(Transform)) as Transform;
	}

	void Update()
	{
		// Does nothing until a player is found and Monster is set.
		if (m_trnfTarget == null || m_mon == null)
		{
			return;
		}

		float fDist = Vector3.Distance(transform.position, m_trnfTarget.position);
		// Dead monsters stop turning and moving, but their flags are still pushed to the animator.
		if (!m_bDead && (m_bAttack || fDist <= NOTI_DIST))
		{
			transform.LookAt(new Vector3(m_trnfTarget.position.x, transform.position.y, m_trnfTarget.position.z));

			// With an AttackRange of 2 and a ReviseRange of 1.5, the monster moves while farther
			// than 3.5 units, at 3 units per second.
			if (fDist > m_mon.AttackRange + ReviseRange)
			{
				m_bMove = true;
				m_bAttack = true;
				transform.position = Vector3.MoveTowards(transform.position, m_trnfTarget.position, MOVE_SPEED * Time.deltaTime);
			}
			else
			{
				m_bMove = false;
				m_bAttack = true;
			}
		}

		m_animator.SetBool("IsMove", m_bMove);
		// The attack animation plays only while the monster stands still.
		m_animator.SetBool("IsAttack", m_bAttack && !m_bMove);
		m_animator.SetBool("IsDamage", m_bDamage);
		m_animator.SetBool("IsDead", m_bDead);
	}
	#endregion

	#region Damage
	// 通常攻撃を受ける
	void Damaged(Damage dmg)
	{
		if (m_bDead)
		{
			return;
		}

		// Level and defence scale the hit. At level 10 with defence 200, a 50-point hit gives 50 ×
		// 1200/1400 ≈ 42.86, which rounds up to 43. Every hit deals at least 1.
		int nDmg = (int)Mathf.Ceil(dmg.damage * ((1000f + 20 * m_mon.Level) / (1000f + 20 * m_mon.Level + m_mon.DefencePoint)));
		ApplyDamage(Mathf.Max(nDmg, 1));
	}

	// スキル攻撃を受ける
	void DamagedRange(SkillDamage skDmg)
	{
		if (m_bDead)
		{
			return;
		}

		CTutoPlayer player = m_trnfTarget.GetComponent<CTutoPlayer>();
		// Skill damage is the tutorial player's total hero attack times the skill's multiplier,
		// reduced by the same defence formula. This needs a CTutoPlayer on the target.
		float fDmg = player.Hero.AttackTotalPoint * skDmg.skillVO.skillAttackPoint;
		int nDmg = (int)Mathf.Ceil(fDmg * ((1000f + 20 * m_mon.Level) / (1000f + 20 * m_mon.Level + m_mon.DefencePoint)));
		ApplyDamage(Mathf.Max(nDmg, 1));
	}

	private void ApplyDamage(int nDmg)
	{
		// Being hit sets m_bAttack, so the monster chases even from beyond NOTI_DIST.
		m_bAttack = true;
		m_bDamage = true;
		m_mon.AddHealthPoint(-nDmg);

		if (m_trnfDmgPrf != null)
		{
			Transform trnfDmg = Instantiate(m_trnfDmgPrf, m_trnfChar.Find("pos_top").position, Quaternion.identity) as Transform;
			trnfDmg.GetComponent<UILabel>().text = nDmg.ToString();
			// The floating damage number is removed after 1 second.
			Destroy(trnfDmg.gameObject, 1f);
		}

		if (m_mon.CurrentHealthPoint <= 0)
		{
			m_bDead = true;
			m_bMove = false;
			m_bAttack = false;
			// Once HP reaches 0 or below, the monster drops its tag and tells the player to stop
			// attacking and that it has died.
			gameObject.tag = "Untagged";
			PlaySoundHandler(CHARACTER_VOICE.DEAD);
			m_trnfTarget.SendMessage("StopAttack");
			m_trnfTarget.SendMessage("NotifyDead");
		}
	}
	#endregion

	#region Animation events
	public override void AttackHandler()
	{
		if (m_bDead || m_trnfTarget == null)
		{
			return;
		}

		// Allows 1 unit more than the distance where the chase stops: with a threshold of 3.5, a
		// player up to 4.5 units away is still hit.
		if (Vector3.Distance(m_trnfTarget.position, transform.position) <= m_mon.AttackRange + ReviseRange + 1f)
		{
			m_trnfTarget.SendMessage("Damaged", gameObject);
		}
	}

	public override void PlaySoundHandler(int nSnd)
	{
		switch (nSnd)
		{
			case CHARACTER_VOICE.RUN:
				audio.PlayOneShot(m_mon.RunSoundEffect);
				break;
			case CHARACTER_VOICE.ATTACK:
				audio.PlayOneShot(m_mon.AttackSoundEffect);
				break;
			case CHARACTER_VOICE.DEAD:
				audio.PlayOneShot(m_mon.DeathVoice);
				break;
		}
	}

	public override void AnimationEndHandler(string sAni)
	{
		switch (sAni)
		{
			case "dmg":
				m_bDamage = false;
				break;
			case "dead":
				// When the death animation ends, it spawns an effect that lasts 1.5 seconds and
				// destroys the monster 0.2 seconds later. Other animation names are ignored.
				if (m_trnfDthEffPrf != null)
				{
					Transform trnfDthEff = Instantiate(m_trnfDthEffPrf, transform.position, transform.rotation) as Transform;
					Destroy(trnfDthEff.gameObject, 1.5f);
				}
				Destroy(gameObject, 0.2f);
				break;
		}
	}
	#endregion
}
