/*
 * Drives a trap. Assigning Monster instantiates its character prefab under this object, adds an
 * AudioSource, and starts one of three looping coroutines chosen by the last character of the
 * model name. Each coroutine waits HealthPoint seconds first. It then loops, switching the
 * prefab's BoxCollider together with a moving or swapped visual effect, using DefencePoint as one
 * wait and a fixed two-second pause as the other. Stat exposes a one-letter code for the chosen
 * pattern.
 */
using UnityEngine;
using System.Collections;

public class CAttackTrap : MonoBehaviour 
{
	private CMonsterVO	m_mon;
	private CPlayer		m_player;
	private	bool		m_bStart;

	private AudioClip	m_auAtt;
	private string		m_sSkillStat;
	private int			m_nCnt;

	private Transform	m_trnfChar;
	private Transform	m_trnfAttEff;
	private BoxCollider	m_colBox;
	private AudioSource m_auSource;

	// Use this for initialization
	void Start () 
	{
		m_player = GameObject.Find("Player").GetComponent<CPlayer>();
	}

	IEnumerator StartAttack()
	{
		Vector3 v3Low = m_trnfAttEff.localPosition - new Vector3(0f, 35f, 0f);
		Vector3 v3High = m_trnfAttEff.localPosition;

		bool bUp = false;

		TweenPosition twPos = m_trnfAttEff.GetComponent<TweenPosition>();

		// The first strike waits m_mon.HealthPoint seconds, so that value acts as a start delay
		// here.
		yield return new WaitForSeconds(m_mon.HealthPoint);

		while(true)
		{
			m_colBox.enabled = bUp;
			m_auSource.PlayOneShot(m_mon.AttackSoundEffect);
	
			twPos.from		= v3High;
			twPos.to		= v3Low;
			twPos.duration	= 0.1f;
			// Resetting before enabling restarts the tween from the new from value rather than
			// from where it last stopped.
			twPos.ResetToBeginning();
			twPos.enabled	= true;

			yield return new WaitForSeconds(twPos.duration);

			bUp = !bUp;

			yield return new WaitForSeconds(m_mon.DefencePoint);

			twPos.from		= v3Low;
			twPos.to		= v3High;
			twPos.duration	= 0.1f;
			twPos.ResetToBeginning();
			twPos.enabled	= true;

			yield return new WaitForSeconds(twPos.duration);

			m_colBox.enabled = bUp;
			bUp = !bUp;

			yield return new WaitForSeconds(2f);
		}
	}

	IEnumerator StartAttackSphere()
	{
		// Same cycle and collider timing as StartAttack, but the effect drops only 1.5 units.
		Vector3 v3Low = m_trnfAttEff.localPosition - new Vector3(0f, 1.5f, 0f);
		Vector3 v3High = m_trnfAttEff.localPosition;
		
		bool bUp = false;
		
		TweenPosition twPos = m_trnfAttEff.GetComponent<TweenPosition>();

		yield return new WaitForSeconds(m_mon.HealthPoint);
		
		while(true)
		{
			m_colBox.enabled = bUp;
			m_auSource.PlayOneShot(m_mon.AttackSoundEffect);
			
			twPos.from		= v3High;
			twPos.to		= v3Low;
			twPos.duration	= 0.1f;
			twPos.ResetToBeginning();
			twPos.enabled	= true;
			
			yield return new WaitForSeconds(twPos.duration);
			
			bUp = !bUp;
			
			yield return new WaitForSeconds(m_mon.DefencePoint);
			
			twPos.from		= v3Low;
			twPos.to		= v3High;
			twPos.duration	= 0.1f;
			twPos.ResetToBeginning();
			twPos.enabled	= true;
			
			yield return new WaitForSeconds(twPos.duration);
			
			m_colBox.enabled = bUp;
			bUp = !bUp;
			
			yield return new WaitForSeconds(2f);
		}
	}

	IEnumerator StartAttackFire()
	{
		Transform trnfIdle = m_trnfAttEff.Find("Idle");
		Transform trnfActive = m_trnfAttEff.Find("Active");

		bool bAttack = false;
		
		yield return new WaitForSeconds(m_mon.HealthPoint);
		
		while(true)
		{
			// Trace: bAttack starts false, so the first pass shows Idle, disables the collider and
			// waits DefencePoint. The next pass plays the sound, shows Active, enables the
			// collider and holds for two seconds.
			if(bAttack)
			{
				m_auSource.PlayOneShot(m_mon.AttackSoundEffect);
			}

			m_colBox.enabled = bAttack;
			trnfIdle.gameObject.SetActive(!bAttack);
			trnfActive.gameObject.SetActive(bAttack);

			if(!bAttack)
			{
				yield return new WaitForSeconds(m_mon.DefencePoint);
			}
			else
			{
				yield return new WaitForSeconds(2f);
			}

			bAttack = !bAttack;
		}
	}
	
	/// <summary>
	/// Letter for the pattern chosen in the Monster setter: B, P or F; null until Monster is
	/// assigned.
	/// </summary>
	public string Stat
	{
		get{return m_sSkillStat;}
	}

	public CMonsterVO Monster
	{
		get
		{
			return m_mon;
		}
		set
		{
			m_mon = value;

			m_trnfChar = Instantiate(m_mon.CharacterPrefab, transform.position, transform.rotation) as Transform;
			// Parenting the copy to this trap makes it follow the trap and be destroyed with it.
			m_trnfChar.parent = transform;

			m_colBox = m_trnfChar.GetComponent<BoxCollider>();
			m_auSource = gameObject.AddComponent<AudioSource>();

			// ModelName must be non-empty, since Substring(Length - 1) reads its last character.
			// "1" selects the sphere pattern, "2" the drop pattern, and anything else the fire
			// pattern.
			if(m_mon.ModelName.Substring(m_mon.ModelName.Length - 1) == "1")
			{
				m_trnfAttEff = m_trnfChar.Find("Sp_obs_grille_01");
				// Coroutines are started by name string, so renaming these methods requires
				// changing the strings too.
				StartCoroutine("StartAttackSphere");
				m_sSkillStat = "B";
			}
			else if(m_mon.ModelName.Substring(m_mon.ModelName.Length - 1) == "2")
			{
				m_trnfAttEff = m_trnfChar.Find("Sp_obs_grille_02").GetChild(0);
				StartCoroutine("StartAttack");
				m_sSkillStat = "P";
			}
			else
			{
				m_trnfAttEff = m_trnfChar.Find("Sp_wallskeleton/active_FX");
				StartCoroutine("StartAttackFire");
				m_sSkillStat = "F";
			}
		}
	}
}
