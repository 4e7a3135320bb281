/*
 * Base class whose empty virtual handlers let subclasses react to sound, animation, effect and
 * attack callbacks.
 */
using UnityEngine;

public class CCharacter : MonoBehaviour 
{
	public virtual void PlaySoundHandler(int nSnd)
	{
	}

	public virtual void AnimationEndHandler(string sAni)
	{
	}

	public virtual void SkillAttackHandler()
	{
	}
	
	public virtual void AnimationEffectHandler(int nEff)
	{
	}

	public virtual void AttackHandler()
	{
	}
}
