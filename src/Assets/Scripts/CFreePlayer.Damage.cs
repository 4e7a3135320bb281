/*
 * Applies incoming damage to the player's current hero, from plain monster hits and from monster
 * skills, and runs the timed status effects those skills cause. Damaged2 and SkillDamaged both
 * reduce the raw attack by the hero's defence, subtract the result, show it, and then call
 * DamageProcess, which handles death, low-health warnings and automatic swaps. Skills can also
 * lower a stat for a while, start damage-over-time ticks whose counters live on the shared
 * CGameProxy singleton, or immobilize the hero. Immobilizing effects are tracked by per-kind
 * counters and effect objects, and control comes back only when none remain. RemoveDebuff clears
 * all of this state when the hero dies.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public partial class CFreePlayer : CCharacter
{
	private void Damaged2(CFreeMonster mon)
	{
		// The no-damage flag skips the hit entirely, including its sound and health-bar update.
		if (m_bNoDmg)
		{
			return;
		}
		
		// Defence scales damage by (1000 + 20·enchant) / (1000 + 20·enchant + defence), rounded
		// up. For example, Ap 100, enchant 5 and defence 100 give 100 · 1100 / 1200 ≈ 91.7, so the
		// hero takes 92.
		int nDmg = (int)Mathf.Ceil(mon.Ap * ((1000f + 20f * m_hero.EnchantLevel) / (1000f + 20f * m_hero.EnchantLevel + m_hero.DefencePoint)));
		m_hero.AddHealthPoint(-nDmg);
		
		DamageEffect(nDmg);
		
		// With a sound set on the monster, type "B" plays that monster's own clip and every other
		// type plays the shared handler sound instead.
		if (mon.Monster.AttackedSoundEffect != null)
		{
			if (mon.Monster.Type == "B")
			{
				audio.PlayOneShot(mon.Monster.AttackedSoundEffect);
			}
			else
			{
				PlaySoundHandler(99);
			}
		}
		
		DamageProcess();
	}

	/// <summary>
	/// Damage-over-time loop, one tick every 0.5 s. SkillDamaged refreshes the count and per-tick
	/// damage on CGameProxy while this runs, which extends the poison without starting a second
	/// loop. The loop ends when the count reaches zero.
	/// </summary>
	private IEnumerator ProcessPoison()
	{
		while (true)
		{
			// The zero check comes before the wait, so after the last tick brings the count to 0
			// the loop exits at once. It also exits at once if RemoveDebuff zeroed the count.
			if (CGameProxy.Instance.PoisonCount == 0)
			{
				DestroyImmediate(m_trnfPosn.gameObject);
				CGameProxy.Instance.PoisonDamage = 0;
				break;
			}
			
			yield return new WaitForSeconds(0.5f);

			// The post-decrement applies damage only when the count was still positive. With a
			// count of 6, there are six ticks over 3 s before the count reaches 0.
			if (CGameProxy.Instance.PoisonCount-- > 0)
			{
				m_hero.AddHealthPoint(-1 * CGameProxy.Instance.PoisonDamage);
				
				DamageEffect(CGameProxy.Instance.PoisonDamage);
				
				DamageProcess();
			}
		}
	}

	/// <summary>
	/// Works the same way as ProcessPoison, using the blood count, blood damage and blood effect
	/// object.
	/// </summary>
	private IEnumerator ProcessBlood()
	{
		while (true)
		{
			if (CGameProxy.Instance.BloodCount == 0)
			{
				DestroyImmediate(m_trnfBld.gameObject);
				CGameProxy.Instance.BloodDamage = 0;
				break;
			}
			
			yield return new WaitForSeconds(0.5f);
			
			if (CGameProxy.Instance.BloodCount-- > 0)
			{
				m_hero.AddHealthPoint(-1 * CGameProxy.Instance.BloodDamage);
				
				DamageEffect(CGameProxy.Instance.BloodDamage);
				
				DamageProcess();
			}
		}
	}

	/// <summary>
	/// Works the same way as ProcessPoison, using the fire count, fire damage and fire effect
	/// object.
	/// </summary>
	private IEnumerator ProcessFire()
	{
		while (true)
		{
			if (CGameProxy.Instance.FireCount == 0)
			{
				DestroyImmediate(m_trnfFire.gameObject);
				CGameProxy.Instance.FireDamage = 0;
				break;
			}
			
			yield return new WaitForSeconds(0.5f);
			
			if (CGameProxy.Instance.FireCount-- > 0)
			{
				m_hero.AddHealthPoint(-1 * CGameProxy.Instance.FireDamage);
				
				DamageEffect(CGameProxy.Instance.FireDamage);
				
				DamageProcess();
			}
		}
	}

	/// <summary>
	/// Counts how many immobilizing effect objects still exist. The expiry coroutines re-enable
	/// movement and the toggle only when this is 0, so a stun ending while ice is still active
	/// keeps the hero stopped.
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
	/// SkillDamaged starts one of these per stun hit and increments m_nStunCnt. Each one decrements
	/// the counter when its own duration ends. The effect object is removed only when the last
	/// overlapping stun ends.
	/// </summary>
	private IEnumerator ProcessStun(int nSec)
	{
		m_bMove = false;
		m_animator.SetBool("IsMove", m_bMove);
		
		m_uiToggle.enabled = false;

		// The argument is the skill's effect time, in whole seconds.
		yield return new WaitForSeconds(nSec);
		
		m_nStunCnt--;

		if (m_nStunCnt <= 0)
		{
			if (m_trnfStun != null)
			{
				Destroy(m_trnfStun.gameObject);
				m_trnfStun = null;
			}
			
			if (GetStunCount() == 0)
			{
				m_bStop = false;
				m_uiToggle.enabled = true;
			}
		}

		// The follow-up coroutine runs after every expiry, even when other effects still hold the
		// hero.
		if (AutoPlay)
		{
			StartCoroutine("GoNext");
		}
		else
		{
			StartCoroutine("IsFinish");
		}
	}

	/// <summary>
	/// Same pattern as ProcessStun, using the ice counter and ice effect object.
	/// </summary>
	private IEnumerator ProcessIce(int nSec)
	{
		m_bMove = false;
		m_animator.SetBool("IsMove", m_bMove);
		
		m_uiToggle.enabled = false;
		
		yield return new WaitForSeconds(nSec);
		
		m_nIceCnt--;
		
		if (m_nIceCnt <= 0)
		{
			if (m_trnfIce != null)
			{
				Destroy(m_trnfIce.gameObject);
				m_trnfIce = null;
			}
			
			if (GetStunCount() == 0)
			{
				m_bStop = false;
				m_uiToggle.enabled = true;
			}
		}

		if (AutoPlay)
		{
			StartCoroutine("GoNext");
		}
		else
		{
			StartCoroutine("IsFinish");
		}
	}
	
	/// <summary>
	/// Same pattern as ProcessStun, using the panic counter and panic effect object.
	/// </summary>
	private IEnumerator ProcessPanic(int nSec)
	{
		m_bMove = false;
		m_animator.SetBool("IsMove", m_bMove);
		
		m_uiToggle.enabled = false;
		
		yield return new WaitForSeconds(nSec);
		
		m_nPanicCnt--;
		
		if (m_nPanicCnt <= 0)
		{
			if (m_trnfPanic != null)
			{
				Destroy(m_trnfPanic.gameObject);
				m_trnfPanic = null;
			}
			
			if (GetStunCount() == 0)
			{
				m_bStop = false;
				m_uiToggle.enabled = true;
			}
		}

		if (AutoPlay)
		{
			StartCoroutine("GoNext");
		}
		else
		{
			StartCoroutine("IsFinish");
		}
	}
	
	/// <summary>
	/// Same pattern as ProcessStun, using the electric-shock counter and effect object. This one
	/// removes its object with DestroyImmediate.
	/// </summary>
	private IEnumerator ProcessEShock(int nSec)
	{
		m_bMove = false;
		m_animator.SetBool("IsMove", m_bMove);
		
		m_uiToggle.enabled = false;
		
		yield return new WaitForSeconds(nSec);
		
		m_nEShkCnt--;
		
		if (m_nEShkCnt <= 0)
		{
			if (m_trnfElcStk != null)
			{
				DestroyImmediate(m_trnfElcStk.gameObject);
				m_trnfElcStk = null;
			}
			
			if (GetStunCount() == 0)
			{
				m_bStop = false;
				m_uiToggle.enabled = true;
			}
		}

		if (AutoPlay)
		{
			StartCoroutine("GoNext");
		}
		else
		{
			StartCoroutine("IsFinish");
		}
	}

	/// <summary>
	/// Shared follow-up for every damage source. When health is at or below 0, it runs the death
	/// sequence once, guarded by m_bDead and m_bFinish. Otherwise it updates the hit animation, the
	/// health bar and the low-health handling.
	/// </summary>
	private void DamageProcess()
	{
		UISlider uiHp = null;
		// The slider stays null when there is no health bar. Every later use of it checks the same
		// field first.
		if (m_trnfHpBar != null)
		{
			uiHp = m_trnfHpBar.Find("Progress Bar").GetComponent<UISlider>();
		}

		if (!m_bDead && !m_bFinish)
		{
			if (m_hero.CurrentHealthPoint <= 0.0f)
			{
				// Clearing debuffs first stops the damage-over-time coroutines, so they cannot
				// keep calling this method after death.
				RemoveDebuff();
				
				RemoveFever();
				
				StopCoroutine("StartSkillAttack");
				
				m_trnfDanger.gameObject.SetActive(false);
				
				m_trnfUIRoot.Find("GameTextPanel/Hurryup").gameObject.SetActive(false);
				
				m_trnfFever.gameObject.SetActive(false);
				
				if (m_trnfHpBar != null)
				{
					uiHp.value = 0f;
					uiHp.alpha = 0f;
				}
				
				m_navMeshAgent.Stop(true);
				
				PlaySoundHandler(4);
				
				m_bDead = true;
				m_animator.SetBool("IsDead", m_bDead);

				if (m_smmn != null)
				{
					m_smmn.StopAndFinish();
				}
				
				if (m_trnfTargetPointer != null)
				{
					Destroy(m_trnfTargetPointer.gameObject);
				}
				
				// Marking the game as not started stops shared game logic that checks this flag.
				// The message coroutine then receives argument 1.
				CGameProxy.Instance.IsStart = false;
				
				StartCoroutine("DisplayMessage", 1);
			}
			else
			{
				// The hit animation plays only in manual play while the hero is not attacking. The
				// damage flag is set only when the hero is also idle and has no skill selected.
				if (!AutoPlay && !IsAttack)
				{
					if (!IsMove && m_hero.SelectedSkillIndex == -1)
					{
						m_bDamage = true;
					}
					
					m_animator.SetBool("IsDamage", m_bDamage);
				}
				
				if (m_trnfHpBar != null)
				{
					uiHp.value = m_hero.CurrentHealthRatio;
				}

				if (AutoPlay)
				{
					// Below 30% health, auto play swaps to the first teammate that
					// GetNextCharacter reports as ready. If it returns -1, the hero stays.
					if (m_hero.CurrentHealthRatio < 0.3f)
					{
						int nNextCharacter = GetNextCharacter();
						if (nNextCharacter > -1)
						{
							ChangeCharacter(nNextCharacter);
						}
					}
				}
				else
				{
					// Checking that the danger marker is inactive means the warning, the change
					// button and the sound trigger once per low-health period, not on every hit.
					if (m_hero.CurrentHealthRatio < 0.3f && !m_trnfDanger.gameObject.activeSelf)
					{
						m_trnfDanger.gameObject.SetActive(true);
						
						if (GetNextCharacter() > -1)
						{
							m_trnfChg.gameObject.SetActive(true);
							
							DisplayChangeOneButton(true);
						}

						PlaySoundHandler(54);
					}
				}
			}
		}
	}

	/// <summary>
	/// After the debuff's effect time, this clears the attack penalty. SkillDamaged stops the
	/// coroutine by name before restarting it, so a new hit restarts the timer.
	/// </summary>
	private IEnumerator StartDebuffAttack()
	{
		yield return new WaitForSeconds(m_nDebufAtkTm);
		m_hero.DebuffAttack = 0f;
	}

	private IEnumerator StartDebuffDefense()
	{
		yield return new WaitForSeconds(m_nDebufDefTm);
		m_hero.DebuffDefense = 0f;
	}

	private IEnumerator StartDebuffAttackSpeed()
	{
		yield return new WaitForSeconds(m_nDebufAtkSpdTm);
		m_hero.DebuffAttackSpeed = 0f;
	}

	/// <summary>
	/// Only hits whose source object is tagged "Monster" are processed. Damage uses the monster's
	/// total attack times the skill multiplier, with the same defence scaling as Damaged2. The
	/// skill type then picks the follow-up: "D" lowers a stat, "T" starts damage over time, and "S"
	/// immobilizes the hero.
	/// </summary>
	public void SkillDamaged(SkillAttackObject sklAtkObj)
	{
		if (m_bNoDmg)
		{
			return;
		}
		
		if (sklAtkObj.gmObject.tag == "Monster")
		{
			CFreeMonster mon = sklAtkObj.gmObject.GetComponent<CFreeMonster>();

			Transform trnfTgtPoint = m_trnfChar.Find("pos_damage");
			int nEffTime = 2;

			if (sklAtkObj.skillVO.skillAttackedEffectPrefab != null)
			{
				Transform trnfInstance = Instantiate(sklAtkObj.skillVO.skillAttackedEffectPrefab, trnfTgtPoint.position, trnfTgtPoint.rotation) as Transform;
				// The attacked-effect instance lives one second longer than the general-effect
				// instance.
				Destroy(trnfInstance.gameObject, nEffTime+1);
			}
			
			if (sklAtkObj.skillVO.skillGeneralAttackedEffectPrefab != null)
			{
				Transform trnfInstance = Instantiate(sklAtkObj.skillVO.skillGeneralAttackedEffectPrefab, trnfTgtPoint.position, trnfTgtPoint.rotation) as Transform;
				Destroy(trnfInstance.gameObject, nEffTime);
			}
			
			audio.PlayOneShot(sklAtkObj.skillVO.skillAttackedSoundEffect);

			int nDmg = (int)Mathf.Ceil(mon.Monster.AttackTotalPoint * sklAtkObj.skillVO.skillAttackPoint * ((1000f + 20f * m_hero.EnchantLevel) / (1000f + 20f * m_hero.EnchantLevel + m_hero.DefencePoint)));
			// Attribute advantage: the monster's attribute plus 2, taken mod 5, must equal the
			// hero's attribute. For example, a monster with attribute 3 hits a hero with attribute
			// 0 for 10% more, truncated.
			if ((mon.Monster.AttributeType + 2) % 5 == m_hero.AttributeType)
			{
				nDmg = (int)(nDmg * 1.1f);
			}
			m_hero.AddHealthPoint(-nDmg);
			
			DamageEffect(nDmg);
			
			DamageProcess();
			
			if (sklAtkObj.skillVO.skillType == "D")
			{
				if (sklAtkObj.skillVO.stat == "A")
				{
					// Stopping the running timer first stops it from clearing the new debuff at
					// the old expiry time.
					StopCoroutine("StartDebuffAttack");
						
					m_hero.DebuffAttack = sklAtkObj.skillVO.incRatio;
					
					m_trnfDebufAtk = Instantiate(sklAtkObj.skillVO.DebuffEffect, transform.position, transform.rotation) as Transform;
					m_trnfDebufAtk.parent = m_trnfChar;
					// The visual effect removes itself after the effect time, so it does not
					// depend on the coroutine.
					Destroy(m_trnfDebufAtk.gameObject, sklAtkObj.skillVO.effectTime);
					
					TextEffect("[FF3C00]" + "Atk Down" + "[-]");
					
					m_nDebufAtkTm = sklAtkObj.skillVO.effectTime;
					StartCoroutine("StartDebuffAttack");
				}
				else if (sklAtkObj.skillVO.stat == "D")
				{
					StopCoroutine("StartDebuffDefense");
					
					m_hero.DebuffDefense = sklAtkObj.skillVO.incRatio;
					
					m_trnfDebufDef = Instantiate(sklAtkObj.skillVO.DebuffEffect, transform.position, transform.rotation) as Transform;
					m_trnfDebufDef.parent = m_trnfChar;
					Destroy(m_trnfDebufDef.gameObject, sklAtkObj.skillVO.effectTime);
					
					TextEffect("[FF3C00]" + "Def Down" + "[-]");
					
					m_nDebufDefTm = sklAtkObj.skillVO.effectTime;
					StartCoroutine("StartDebuffDefense");
				}
				else if (sklAtkObj.skillVO.stat == "S")
				{
					StopCoroutine("StartDebuffAttackSpeed");

					m_hero.DebuffAttackSpeed = sklAtkObj.skillVO.incRatio;
					
					m_trnfDebufAtkSpd = Instantiate(sklAtkObj.skillVO.DebuffEffect, transform.position, transform.rotation) as Transform;
					m_trnfDebufAtkSpd.parent = m_trnfChar;
					Destroy(m_trnfDebufAtkSpd.gameObject, sklAtkObj.skillVO.effectTime);
					
					TextEffect("[FF3C00]" + "Atk Spd Down" + "[-]");
					
					m_nDebufAtkSpdTm = sklAtkObj.skillVO.effectTime;
					StartCoroutine("StartDebuffAttackSpeed");
				}
			}
			else if (sklAtkObj.skillVO.skillType == "T")
			{
				if (sklAtkObj.skillVO.stat == "P")
				{
					// The old count is saved before being overwritten. A new loop starts only if
					// none was running, meaning the count was 0; otherwise the running loop picks
					// up the new values.
					int nPoisonCount = CGameProxy.Instance.PoisonCount;
					// One tick per 0.5 s. For example, an effect time of 3 gives a count of 6.
					CGameProxy.Instance.PoisonCount = (int)(sklAtkObj.skillVO.effectTime / 0.5);
					
					// The total damage over time (attack × ratio) is spread evenly across the
					// ticks and rounded up. For example, attack 200 and ratio 0.3 over 6 ticks
					// give 10 per tick.
					CGameProxy.Instance.PoisonDamage = (int)Mathf.Ceil(mon.Monster.AttackTotalPoint * sklAtkObj.skillVO.incRatio / CGameProxy.Instance.PoisonCount);
					
					if (nPoisonCount == 0)
					{
						StartCoroutine("ProcessPoison");
					}
					
					// The effect object is created only once. ProcessPoison removes it when the
					// count runs out.
					if (m_trnfPosn == null)
					{
						m_trnfPosn = Instantiate(sklAtkObj.skillVO.DebuffEffect, transform.position, transform.rotation) as Transform;
						m_trnfPosn.parent = m_trnfChar;
					}
					
					TextEffect("[FF3C00]" + "中毒" + "[-]");
				}
				else if (sklAtkObj.skillVO.stat == "B")
				{
					int nBloodCount = CGameProxy.Instance.BloodCount;
					CGameProxy.Instance.BloodCount = (int)(sklAtkObj.skillVO.effectTime / 0.5);
					
					CGameProxy.Instance.BloodDamage = (int)Mathf.Ceil(mon.Monster.AttackTotalPoint * sklAtkObj.skillVO.incRatio / CGameProxy.Instance.BloodCount);
					
					if (nBloodCount == 0)
					{
						StartCoroutine("ProcessBlood");
					}
					
					if (m_trnfBld == null)
					{
						m_trnfBld = Instantiate(sklAtkObj.skillVO.DebuffEffect, transform.position, transform.rotation) as Transform;
						m_trnfBld.parent = m_trnfChar;
					}
					
					TextEffect("[FF3C00]" + "出血" + "[-]");
				}
				else if (sklAtkObj.skillVO.stat == "F")
				{
					int nFireCount = CGameProxy.Instance.FireCount;
					CGameProxy.Instance.FireCount = (int)(sklAtkObj.skillVO.effectTime / 0.5);
					
					CGameProxy.Instance.FireDamage = (int)Mathf.Ceil(mon.Monster.AttackTotalPoint * sklAtkObj.skillVO.incRatio / CGameProxy.Instance.FireCount);
					
					if (nFireCount == 0)
					{
						StartCoroutine("ProcessFire");
					}
					
					if (m_trnfFire == null)
					{
						m_trnfFire = Instantiate(sklAtkObj.skillVO.DebuffEffect, transform.position, transform.rotation) as Transform;
						m_trnfFire.parent = m_trnfChar;
					}
					
					TextEffect("[FF3C00]" + "火傷" + "[-]");
				}
			}
			else if (sklAtkObj.skillVO.skillType == "S")
			{
				// The stop flag is set here. It is cleared only by RemoveDebuff or by an expiry
				// coroutine that finds no immobilizing effect left.
				m_bStop = true;
				
				Transform trnfTgtPoint2 = m_trnfChar.Find("pos_top");
				
				if (sklAtkObj.skillVO.stat == "S")
				{
					if (m_trnfStun == null)
					{
						m_trnfStun = Instantiate(sklAtkObj.skillVO.DebuffEffect, new Vector3(trnfTgtPoint2.position.x, trnfTgtPoint2.position.y + 0.5f, trnfTgtPoint2.position.z), transform.rotation) as Transform;
						m_trnfStun.parent = m_trnfChar;
					}
					
					// The coroutine runs until its first wait before the counter is incremented.
					// Its decrement happens only after the full duration, so the order does not
					// affect the count.
					StartCoroutine("ProcessStun", sklAtkObj.skillVO.effectTime);
					m_nStunCnt++;
					
					TextEffect("[FF3C00]" + "気絶" + "[-]");
				}
				else if (sklAtkObj.skillVO.stat == "I")
				{
					if (m_trnfIce == null)
					{
						m_trnfIce = Instantiate(sklAtkObj.skillVO.DebuffEffect, transform.position, transform.rotation) as Transform;
						m_trnfIce.parent = m_trnfChar;
					}
					
					StartCoroutine("ProcessIce", sklAtkObj.skillVO.effectTime);
					m_nIceCnt++;
					
					TextEffect("[FF3C00]" + "凍結" + "[-]");
				}
				else if (sklAtkObj.skillVO.stat == "P")
				{
					if (m_trnfPanic == null)
					{
						m_trnfPanic = Instantiate(sklAtkObj.skillVO.DebuffEffect, transform.position, transform.rotation) as Transform;
						m_trnfPanic.parent = m_trnfChar;
					}
					
					StartCoroutine("ProcessPanic", sklAtkObj.skillVO.effectTime);
					m_nPanicCnt++;
					
					TextEffect("[FF3C00]" + "恐怖" + "[-]");
				}
				else if (sklAtkObj.skillVO.stat == "L")
				{
					if (m_trnfElcStk == null)
					{
						// The shock effect is placed at and parented to the "pos_middle" anchor,
						// not the character root.
						m_trnfElcStk = Instantiate(sklAtkObj.skillVO.DebuffEffect, m_trnfChar.Find("pos_middle").position, transform.rotation) as Transform;
						m_trnfElcStk.parent = m_trnfChar.Find("pos_middle");
					}
					
					StartCoroutine("ProcessEShock", sklAtkObj.skillVO.effectTime);
					m_nEShkCnt++;
					
					TextEffect("[FF3C00]" + "感電" + "[-]");
				}
				
				// Halting the nav agent and clearing the move, attack and damage flags puts the
				// animator into its idle state while the hero is held.
				m_navMeshAgent.Stop(true);
				
				m_bMove = false;
				IsAttack = false;
				m_bDamage = false;
				
				m_animator.SetBool("IsMove", IsMove);
				m_animator.SetBool("IsAttack", IsAttack);
				m_animator.SetBool("IsDamage", m_bDamage);
			}
		}
	}

	/// <summary>
	/// Sets all four button state sprites and the visible background to the normal sprite, then
	/// resets the sibling "BackgroundOff" fill to 0.
	/// </summary>
	private void ChangeActiveItemSprites(UIButton uiImgBtn, string sNormal, string sHover, string sPressed, string sDisabled, string sBack)
	{
		uiImgBtn.normalSprite = sNormal;
		uiImgBtn.hoverSprite = sHover;
		uiImgBtn.pressedSprite = sPressed;
		uiImgBtn.disabledSprite = sDisabled;

		UISprite uiSprite = uiImgBtn.transform.Find("Background").GetComponent(typeof(UISprite)) as UISprite;
		uiSprite.spriteName = sNormal;
		
		Transform trnfBk = uiImgBtn.transform.parent.Find("BackgroundOff");
		if (trnfBk != null)
		{
			UISprite uiSpBk = trnfBk.GetComponent(typeof(UISprite)) as UISprite;
			uiSpBk.fillAmount = 0f;
		}
	}
	
	/// <summary>
	/// Loads the atlas from the asset bundle using the first three characters of the normal sprite
	/// name. For example, "abc01" loads "UICharacterabc" or "UISkillabc". A name shorter than three
	/// characters makes Substring throw.
	/// </summary>
	private void ChangeUIImageButtonSprites(UIButton uiImgBtn, string sNormal, string sHover, string sPressed, string sDisabled, string sBack)
	{
		UISprite uiSprite = uiImgBtn.transform.Find("Background").GetComponent(typeof(UISprite)) as UISprite;

		// Buttons with a "BackgroundBg" child get only the character atlas and sprite. Their
		// button state sprites are left as they are.
		if (uiImgBtn.transform.Find("BackgroundBg") != null)
		{
			uiSprite.atlas = m_bundleUIChar.Load("UICharacter" + sNormal.Substring(0, 3), typeof(UIAtlas)) as UIAtlas;
		}
		else
		{
			uiImgBtn.normalSprite = sNormal;
			uiImgBtn.hoverSprite = sHover;
			uiImgBtn.pressedSprite = sPressed;
			uiImgBtn.disabledSprite = sDisabled;
			uiSprite.atlas = m_bundleUIChar.Load("UISkill" + sNormal.Substring(0, 3), typeof(UIAtlas)) as UIAtlas;
		}
		
		uiSprite.spriteName = sNormal;

		// Resetting the sibling "Cover" fill to 0 clears any fill-based overlay on the button.
		Transform trnfCv = uiImgBtn.transform.parent.Find("Cover");
		if (trnfCv != null)
		{
			UISprite uiSpCv = trnfCv.GetComponent(typeof(UISprite)) as UISprite;
			uiSpCv.fillAmount = 0f;
		}
	}

	/// <summary>
	/// Checks the list entries at positions 1 and 2, in that order. The hero number is the part of
	/// each entry's name after the first colon. A hero qualifies with at least 30% health and a
	/// cool time of at least 30 in the matching slot. Returns -1 if neither qualifies.
	/// </summary>
	private int GetNextCharacter()
	{
		int nIdx = GetCharacterIndexByHeroNo(int.Parse(m_charImgList[1].name.Split(':')[1]));
		if (m_arrHero[nIdx].CurrentHealthRatio >= 0.3f && CGameProxy.coolTimes[1] >= 30f)
		{
			return nIdx;
		}
		
		nIdx = GetCharacterIndexByHeroNo(int.Parse(m_charImgList[2].name.Split(':')[1]));
		if (m_arrHero[nIdx].CurrentHealthRatio >= 0.3f && CGameProxy.coolTimes[2] >= 30f)
		{
			return nIdx;
		}
		
		return -1;
	}

	/// <summary>
	/// Zeroes the damage-over-time counters, stops every status coroutine by name, and resets the
	/// immobilize counters and timers. It gives back control, destroys every effect object and
	/// clears the hero's debuff values.
	/// </summary>
	private void RemoveDebuff()
	{
		CGameProxy.Instance.PoisonCount = 0;
		CGameProxy.Instance.PoisonDamage = 0;

		CGameProxy.Instance.BloodCount = 0;
		CGameProxy.Instance.BloodDamage = 0;

		CGameProxy.Instance.FireCount = 0;
		CGameProxy.Instance.FireDamage = 0;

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
		
		m_uiToggle.enabled = true;
		m_bStop = false;
		
		if (m_trnfPosn != null)
		{
			Destroy(m_trnfPosn.gameObject);
		}
		
		if (m_trnfBld != null)
		{
			Destroy(m_trnfBld.gameObject);
		}
		
		if (m_trnfFire != null)
		{
			Destroy(m_trnfFire.gameObject);
		}
		
		if (m_trnfStun != null)
		{
			Destroy(m_trnfStun.gameObject);
		}
		
		if (m_trnfIce != null)
		{
			Destroy(m_trnfIce.gameObject);
		}
		
		if (m_trnfPanic != null)
		{
			Destroy(m_trnfPanic.gameObject);
		}
		
		if (m_trnfElcStk != null)
		{
			Destroy(m_trnfElcStk.gameObject);
		}
		
		if (m_trnfDebufAtk != null)
		{
			Destroy(m_trnfDebufAtk.gameObject);
		}
		
		if (m_trnfDebufDef != null)
		{
			Destroy(m_trnfDebufDef.gameObject);
		}
		
		if (m_trnfDebufAtkSpd != null)
		{
			Destroy(m_trnfDebufAtkSpd.gameObject);
		}
		
		m_hero.DebuffAttack = 0f;
		m_hero.DebuffDefense = 0f;
		m_hero.DebuffAttackSpeed = 0f;
	}

	/// <summary>
	/// Zeroes the four buff values on the given hero, which is not necessarily the current one.
	/// </summary>
	private void ResetBuff(CHeroVO heroVO)
	{
		heroVO.BuffDefence = 0f;
		heroVO.BuffAttack = 0f;
		heroVO.BuffMoveSpeed = 0f;
		heroVO.BuffCritical = 0f;
	}
}
