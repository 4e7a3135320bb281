/*
 * Relays animation events from a model object to the character component on its parent. Start
 * picks that component by the first three letters of the parent's name, trying a second type when
 * the first is absent. Each On method then passes the call to the matching handler, and events
 * arriving before Start, or with no component found, are dropped.
 */
using UnityEngine;

public class CAnimationEvent : MonoBehaviour {

	/// <summary>
	/// Every type assigned here must derive from CCharacter; it stays null when the parent lacks
	/// the looked-up component.
	/// </summary>
	CCharacter m_charc;

	public CAnimationEvent()
	{
	}

	// Use this for initialization
	void Start()
	{
		// The parent must exist and its name must have at least three characters, or Substring
		// throws; a parent named "PlayerRoot" yields "Pla".
		if( transform.parent.gameObject.name.Substring( 0, 3 ) == "Pla" ) 
		{
			m_charc = transform.parent.gameObject.GetComponent<CPlayer>();
			if(m_charc == null)
			{
				m_charc = transform.parent.gameObject.GetComponent<CTutoPlayer>();
			}
		}
		else if( transform.parent.gameObject.name.Substring( 0, 3 ) == "Mon" ) 
		{
			m_charc = transform.parent.gameObject.GetComponent<CMonster>();
		}
		else if( transform.parent.gameObject.name.Substring( 0, 3 ) == "PVP" ) 
		{
			m_charc = transform.parent.gameObject.GetComponent<CPVPPlayer>();
			if(m_charc == null)
			{
				m_charc = transform.parent.gameObject.GetComponent<CPVPEnemy>();
			}
		}
		else if( transform.parent.gameObject.name.Substring( 0, 3 ) == "Fre" )
		{
			m_charc = transform.parent.gameObject.GetComponent<CFreePlayer>();
			if(m_charc == null)
			{
				m_charc = transform.parent.gameObject.GetComponent<CFreeMonster>();
			}
		}
		else if( transform.parent.gameObject.name.Substring( 0, 3 ) == "Tut" )
		{
			m_charc = transform.parent.gameObject.GetComponent<CTutoMonster>();
		}
		else if( transform.parent.gameObject.name.Substring( 0, 3 ) == "Gui" )
		{
			m_charc = transform.parent.gameObject.GetComponent<CGuildBtlPlayer>();
			if(m_charc == null)
			{
				m_charc = transform.parent.gameObject.GetComponent<CGuildBtlEnemy>();
			}
		}
		else if( transform.parent.gameObject.name.Substring( 0, 3 ) == "TPV" )
		{
			m_charc = transform.parent.gameObject.GetComponent<CTPVPPlayer>();
			if(m_charc == null)
			{
				m_charc = transform.parent.gameObject.GetComponent<CTPVPEnemy>();
			}
		}
		else 
		{
			// Any unlisted prefix falls through to CSummon.
			m_charc = transform.parent.gameObject.GetComponent<CSummon>();
		}
	}

    public void OnPlaySound(int nSnd)
    {
		if( m_charc != null )
		{
			m_charc.PlaySoundHandler( nSnd );
		}
    }

    public void OnAnimationEnd(string sAni)
    {
		if( m_charc != null )
		{
			m_charc.AnimationEndHandler( sAni );
		}
    }

	public void OnSkillAttack()
	{
		if( m_charc != null )
		{
			m_charc.SkillAttackHandler();
		}
	}

	/// <summary>
	/// The effect number is passed through unchanged.
	/// </summary>
	public void OnAnimationEffect(int nEff)
	{
		if( m_charc != null )
		{
			m_charc.AnimationEffectHandler(nEff);
		}
	}

	public void OnAttack()
	{
		if( m_charc != null )
		{
			m_charc.AttackHandler();
		}
	}
	
}
