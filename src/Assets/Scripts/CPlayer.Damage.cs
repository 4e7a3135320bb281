/*
 * Applies incoming hits to the active hero and drives what follows: death, low-health warnings,
 * damage-over-time ticks, timed stat debuffs and movement-locking effects. Damaged, Damaged2 and
 * SkillDamaged each turn a monster's attack into a damage value using the hero's defence and
 * enchant level, subtract it from health, then call DamageProcess, which chooses between death
 * handling and hurt or danger feedback. Poison, bleed and burn keep their tick count and per-tick
 * damage on CGameProxy.Instance, so the one running coroutine for each kind reads values that a
 * later hit may overwrite. Stun, ice, panic and shock each pair a counter with an effect
 * transform, and m_bStop is cleared only when GetStunCount finds all four transforms gone.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public partial class CPlayer : CCharacter {

	/// <summary>
	/// Handles a normal melee hit, doing nothing when m_bNoDmg is set or the object is not tagged
	/// "Monster". A CriticalRatio of 0.15 gives a threshold of 15, so rolls from 1 to 15 double the
	/// attack and spawn a critical effect that is destroyed after one second.
	/// </summary>
	private void Damaged(GameObject	gmObjMon) {
		if (m_bNoDmg) return;
		
		if (gmObjMon.tag == "Monster") {
			
			CMonster	mon = gmObjMon.GetComponent<CMonster>();
			
			float	fMonAP	= mon.Ap;
			
			bool bCritical = false;
			if (Random.Range(1F, 100F) <= mon.Monster.CriticalRatio*100) {
				fMonAP	*= 2;
				bCritical = true;
				
				Transform critEffect;
				critEffect = Instantiate(m_hero.CriticalEffect, transform.position, transform.rotation) as Transform;
				Destroy(critEffect.gameObject, 1F);	
				
				PlaySoundHandler(60);
			}
			
			
			// With K = 1000 + 20 * EnchantLevel, damage is ceil(AP * K / (K + DefencePoint)). For
			// example, AP 100, enchant 5 (K 1100) and defence 100 give 100 * 1100 / 1200 = 91.67,
			// which rounds up to 92. Zero defence passes the full AP through.
			int	nAPoint	= (int)Mathf.Ceil(fMonAP * ((1000F + (20 * m_hero.EnchantLevel)) / (1000F + (20 * m_hero.EnchantLevel) + m_hero.DefencePoint)));
			// When the monster's attribute plus 2, mod 5, equals the hero's attribute, damage
			// rises by 10% and is truncated, so 92 becomes 101.
			if((mon.Monster.AttributeType + 2) % 5 == m_hero.AttributeType) {
				nAPoint = (int)(nAPoint * 1.1F);
			}
			
			// Monsters of Type "B" play their own clip, others use handler sound 99, and nothing
			// plays when the clip is null.
			if(mon.Monster.AttackedSoundEffect != null) {
				if(mon.Monster.Type == "B") {
					audio.PlayOneShot(mon.Monster.AttackedSoundEffect);
				} else {
					PlaySoundHandler(99);
				}
			}
			
			m_hero.AddHealthPoint(-nAPoint);
			
			// 튜토리얼용 - start
			if(CGameProxy.Instance.Tutorial == "N") {
				// When Tutorial is "N", health is raised back to 20% of HealthPoint after the hit.
				// With a maximum of 500 the floor is 100, so a hero left at 60 gets 40 back. Even
				// a negative result is lifted to the floor, so these hits cannot reach the death
				// check with health at or below zero in that mode.
				float fHpH	= m_hero.HealthPoint * 0.2F;
				if(m_hero.CurrentHealthPoint < fHpH) {
					m_hero.AddHealthPoint(fHpH-m_hero.CurrentHealthPoint);
				}
			}
			// 튜토리얼용 - end
			
			// Critical Damage Effect
			if(bCritical) {
				DamageCriticalEffect(nAPoint);		
			} else {
				DamageEffect(nAPoint);		
			}
			// Runs after the health change and the damage effect, so it sees the updated health.
			DamageProcess();
		}
	}
	
	
	/// <summary>
	/// Variant that takes the monster directly. It has no tag check, no critical roll and no
	/// attribute bonus, and plays the hit sound after the damage effect, but uses the same defence
	/// formula and health floor.
	/// </summary>
	private void Damaged2(CMonster mon) {
		if (m_bNoDmg) return;
			
			int	nAPoint	= (int)Mathf.Ceil(mon.Ap * ((1000F + (20 * m_hero.EnchantLevel)) / (1000F + (20 * m_hero.EnchantLevel) + m_hero.DefencePoint)));
			
			m_hero.AddHealthPoint(-nAPoint);
			
			// 튜토리얼용 - start
			if(CGameProxy.Instance.Tutorial == "N") {
				float fHpH	= m_hero.HealthPoint * 0.2F;
				if(m_hero.CurrentHealthPoint < fHpH) {
					m_hero.AddHealthPoint(fHpH-m_hero.CurrentHealthPoint);
				}
			}
			// 튜토리얼용 - end
			
			DamageEffect(nAPoint);
			
			if(mon.Monster.AttackedSoundEffect != null) {
				
				if(mon.Monster.Type == "B") {
					audio.PlayOneShot(mon.Monster.AttackedSoundEffect);
				} else {
					PlaySoundHandler(99);
				}
				
			}
			
			DamageProcess();
			
	}
		
	/// <summary>
	/// Ticks every 0.5 seconds. SkillDamaged starts it only when the count was zero before the hit,
	/// so a later poison hit resets the count and damage, and this loop picks them up on its next
	/// tick. An effectTime of 3 gives a count of 6, which means six ticks over three seconds.
	/// </summary>
	private IEnumerator ProcessPoison() {
		while(true) {
			if(CGameProxy.Instance.PoisonCount == 0) {
				// Unity's overloaded null check treats this destroyed transform as null, so the
				// next poison hit in SkillDamaged spawns a fresh effect.
				DestroyImmediate(m_trnfPosn.gameObject);		
				CGameProxy.Instance.PoisonDamage = 0;
				break;
			}
			yield return new WaitForSeconds(0.5F);
			// The post-decrement tests the old value, so a count of 1 still deals its final tick
			// and leaves 0 for the check at the top of the loop.
			if(CGameProxy.Instance.PoisonCount-- > 0) {
				// 중독된 수치만큼 캐릭터 에너지 감소
		    	m_hero.AddHealthPoint(-1 * CGameProxy.Instance.PoisonDamage);
				DamageEffect(CGameProxy.Instance.PoisonDamage);
				DamageProcess();
			}
		}
	}
	
	/// <summary>
	/// Same loop as ProcessPoison, driven by BloodCount and BloodDamage and removing m_trnfBld when
	/// done.
	/// </summary>
	private IEnumerator ProcessBlood() {
		while(true) {
			if(CGameProxy.Instance.BloodCount == 0) {
				DestroyImmediate(m_trnfBld.gameObject);		
				CGameProxy.Instance.BloodDamage = 0;
				break;
			}
			yield return new WaitForSeconds(0.5F);
			if(CGameProxy.Instance.BloodCount-- > 0) {
				// 출혈된 수치만큼 캐릭터 에너지 감소
		    	m_hero.AddHealthPoint(-1 * CGameProxy.Instance.BloodDamage);
				DamageEffect(CGameProxy.Instance.BloodDamage);
				DamageProcess();
			}
		}
	}
	
	/// <summary>
	/// Same loop as ProcessPoison, driven by FireCount and FireDamage and removing m_trnfFire when
	/// done.
	/// </summary>
	private IEnumerator ProcessFire() {
		while(true) {
			if(CGameProxy.Instance.FireCount == 0) {
				DestroyImmediate(m_trnfFire.gameObject);		
				CGameProxy.Instance.FireDamage = 0;
				break;
			}
			yield return new WaitForSeconds(0.5F);
			if(CGameProxy.Instance.FireCount-- > 0) {
				// 화상된 수치만큼 캐릭터 에너지 감소
		    	m_hero.AddHealthPoint(-1 * CGameProxy.Instance.FireDamage);
				DamageEffect(CGameProxy.Instance.FireDamage);
				DamageProcess();
			}
		}
	}
	
	/// <summary>
	/// Counts which of the four movement-lock effects still have a live transform, from 0 to 4. The
	/// Process coroutines re-enable control only when this reaches 0.
	/// </summary>
	private int GetStunCount() {
		int nRetCnt = 0;
		if(m_trnfStun != null) 	{ nRetCnt++; }
		if(m_trnfIce != null) 	{ nRetCnt++; }
		if(m_trnfPanic != null) { nRetCnt++; }
		if(m_trnfElcStk != null) { nRetCnt++; }		
		return nRetCnt;
	}
	
	/// <summary>
	/// Each stun hit starts its own instance, and every instance decrements m_nStunCnt after
	/// waiting, so the effect is removed only when the last overlapping stun expires. With 3-second
	/// stuns at t=0 and t=2 the count goes to 2, then drops to 1 at t=3 with nothing removed, and
	/// reaches 0 at t=5, which removes the effect.
	/// </summary>
	private IEnumerator ProcessStun(int nSec) {
		m_bMove	   		= false;	// 움직이지 못함.
		m_animator.SetBool("IsMove", m_bMove);

		m_uiToggle.enabled = false;
		yield return new WaitForSeconds(nSec);	// 특수기술 효과시간동안 대기
		if(--m_nStunCnt <= 0) {
			if(m_trnfStun != null) {
				Destroy(m_trnfStun.gameObject);
				m_trnfStun = null;
			}
			if(GetStunCount() == 0) {
				m_bStop = false;	
				m_uiToggle.enabled = true;
			}
		}
		// Runs at the end of every instance, even when other locks are still active.
		if(AutoPlay) {
			StartCoroutine("GoNext");			// 다음 몬스터 공격 시작
		} else {
			StartCoroutine("IsFinish");	// 목표물 획득하였는지 확인
		}
	}
	
	/// <summary>
	/// Same counting scheme as ProcessStun, using m_nIceCnt and m_trnfIce.
	/// </summary>
	private IEnumerator ProcessIce(int nSec) {
		m_bMove	   		= false;
		m_animator.SetBool("IsMove", m_bMove);

		m_uiToggle.enabled = false;
		
		yield return new WaitForSeconds(nSec);	
		if(--m_nIceCnt <= 0) {
			if(m_trnfIce != null) {
				Destroy(m_trnfIce.gameObject);
				m_trnfIce = null;
			}
			if(GetStunCount() == 0) {
				m_bStop = false;	
				m_uiToggle.enabled = true;
			}
		}
		if(AutoPlay) {
			StartCoroutine("GoNext");			// 다음 몬스터 공격 시작
		} else {
			StartCoroutine("IsFinish");	// 목표물 획득하였는지 확인
		}
	}
	
	/// <summary>
	/// Same counting scheme as ProcessStun, using m_nPanicCnt and m_trnfPanic.
	/// </summary>
	private IEnumerator ProcessPanic(int nSec) {
		m_bMove	   		= false;
		m_animator.SetBool("IsMove", m_bMove);

		m_uiToggle.enabled = false;
		yield return new WaitForSeconds(nSec);	
		if(--m_nPanicCnt <= 0) {
			if(m_trnfPanic != null) {
				Destroy(m_trnfPanic.gameObject);
				m_trnfPanic = null;
			}
			if(GetStunCount() == 0) {
				m_bStop = false;	
				m_uiToggle.enabled = true;
			}
		}
		if(AutoPlay) {
			StartCoroutine("GoNext");			// 다음 몬스터 공격 시작
		} else {
			StartCoroutine("IsFinish");	// 목표물 획득하였는지 확인
		}
	}
	
	/// <summary>
	/// Same counting scheme as ProcessStun, using m_nEShkCnt and m_trnfElcStk. Its effect is
	/// removed with DestroyImmediate.
	/// </summary>
	private IEnumerator ProcessEShock(int nSec) {
		m_bMove	   		= false;
		m_animator.SetBool("IsMove", m_bMove);
		
		m_uiToggle.enabled = false;
		yield return new WaitForSeconds(nSec);	
		
		if(--m_nEShkCnt <= 0) {
			if(m_trnfElcStk != null) {
				DestroyImmediate(m_trnfElcStk.gameObject);
				m_trnfElcStk = null;
			}
			if(GetStunCount() == 0) {
				m_bStop = false;	
				m_uiToggle.enabled = true;
			}
		}
		if(AutoPlay) {
			StartCoroutine("GoNext");			// 다음 몬스터 공격 시작
		} else {
			StartCoroutine("IsFinish");	// 목표물 획득하였는지 확인
		}
	}
	
	/// <summary>
	/// The shared step after every health change. The m_bDead guard makes the death branch run
	/// once, even if more hits or damage-over-time ticks arrive afterwards.
	/// </summary>
	private void DamageProcess() {
		
		// 체력바 사용중이면
		UISlider slider = null;
		if(m_trnfHpBar != null) {
			slider = m_trnfHpBar.Find("Progress Bar").GetComponent<UISlider>();
		}
		
		// 죽지 않았으면
		if (!m_bDead) {

			// 죽었는지 
			if (m_hero.CurrentHealthPoint <= 0) {
				
				RemoveDebuff();
				RemoveFever();
				StopCoroutine("StartSkillAttack");
				m_trnfDanger.gameObject.SetActive(false);
				
				// Clearing m_bDanger ends the StartDanger loop at its next check.
				m_bDanger = false;	
				m_trnfUIRoot.Find("GameTextPanel/Hurryup").gameObject.SetActive(false);
				m_trnfFever.gameObject.SetActive(false);
				
				// 체력바
				if(m_trnfHpBar != null) {
					slider.value = 0;
					slider.alpha = 0F;
				}
					
				m_navMeshAgent.Stop(true);
				PlaySoundHandler(4);
					
				m_bDead = true;
				m_navMeshAgent.Stop(true);
				m_animator.SetBool("IsDead", m_bDead);
				
				if(m_smmn != null) {
					m_smmn.StopAndFinish();
				}
				if(m_trnfTargetPointer != null) {
					Destroy(m_trnfTargetPointer.gameObject);
				}
					
				// 게임종료
				CGameProxy.Instance.IsStart = false;
				StartCoroutine("DisplayMessage", 1);
				
			}
			// 데미지
			else {
				// 체력바
				if(!AutoPlay && !IsAttack) {
					// The damage animation is driven only in manual play while not attacking.
					// m_bDamage is set only when the hero is also not moving and no skill is
					// selected, but the animator receives its current value in both cases.
					if(!IsMove && m_hero.SelectedSkillIndex == -1)
						m_bDamage		= true;
					m_animator.SetBool("IsDamage", m_bDamage);
				}
				if(m_trnfHpBar != null) {
					slider.value = m_hero.CurrentHealthRatio;
				}
						
				if(AutoPlay) {
							
					// In autoplay, dropping below 30% health, for example to a ratio of 0.29,
					// swaps automatically to the next eligible character if there is one.
					if(m_hero.CurrentHealthRatio < 0.3F) {
						int nIdx = GetNextCharacter();
						if(nIdx > -1) {
							ChangeCharacter(nIdx);	
						}
					}
							
				} else {
						
					// The activeSelf check means the warning, its sound and the change button
					// appear only once on entering danger, until something else hides
					// m_trnfDanger.
					if(m_hero.CurrentHealthRatio < 0.3F && !m_trnfDanger.gameObject.activeSelf) {
						m_trnfDanger.gameObject.SetActive(true);
						if(!m_bDanger) {
							StartCoroutine("StartDanger");
						}
								
						if(GetNextCharacter() > -1) {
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
	/// Flashes the character red. Each skinned renderer gets the self-illuminated shader with a red
	/// _Color for 0.3 seconds, then its saved shader is restored and _Color is set to white. This
	/// repeats until m_bDanger is false. The renderers are fetched again on each pass.
	/// </summary>
	private IEnumerator StartDanger() {
		
		m_bDanger = true;
		
		int nCnt = 0;
		
		while(true) {
			
			if(m_bDanger) {
				// The first pass skips this wait so the flash starts at once. Later passes add a
				// 0.3-second gap between flashes.
				if(nCnt++ > 0) {
					yield return new WaitForSeconds(0.3F);
				}
				
				string sShaderName = "Self-Illumin/Diffuse";
		
				SkinnedMeshRenderer[] renderers = new SkinnedMeshRenderer[] {};
										renderers = m_trnfChar.GetComponentsInChildren<SkinnedMeshRenderer>();
			
				Shader[] shaderArrOld = new Shader[renderers.Length];
		
				for (int i = 0; i < renderers.Length; i++) {
						// Keep an old shaders in array and replace current shaders of child objects
						shaderArrOld[i] = renderers[i].material.shader;
						renderers[i].material.shader = Shader.Find(sShaderName);
						if (renderers[i].material.HasProperty("_Color")) {
							renderers[i].material.SetColor("_Color", new Color(255.0F/255.0F,0/255.0F,0/255.0F,255.0F/255.0F));
						}
				}
				
				yield return new WaitForSeconds(0.3F);
				
				for (int i = 0; i < renderers.Length; i++) {
					// A renderer can be destroyed during the wait, so it is checked before its
					// shader is restored.
					if(renderers[i] != null) {
						renderers[i].material.shader = shaderArrOld[i];
						if (renderers[i].material.HasProperty("_Color")) {
							renderers[i].material.SetColor("_Color",new Color(255.0F/255.0F,255.0F/255.0F,255.0F/255.0F,255.0F/255.0F));
						}
					}
				}
			} else {
				break;
			}
		} //while end
	}
	
	
	/// <summary>
	/// SkillDamaged stops this coroutine by name before restarting it, so a new debuff restarts the
	/// full timer instead of an older timer clearing it early.
	/// </summary>
	private IEnumerator StartDebuffAttack() {
		yield return new WaitForSeconds(m_nDebufAtkTm);
		
		m_hero.DebuffAttack = 0F;
	}
	
	private IEnumerator StartDebuffDefense() {
		yield return new WaitForSeconds(m_nDebufDefTm);
		
		m_hero.DebuffDefense = 0F;
	}
	
	private IEnumerator StartDebuffAttackSpeed() {
		yield return new WaitForSeconds(m_nDebufAtkSpdTm);
		
		m_hero.DebuffAttackSpeed = 0F;
	}
	
	/// <summary>
	/// Handles a monster skill hit. Damage is ceil(AttackTotalPoint * skillAttackPoint * K / (K +
	/// DefencePoint)); for example, 200 * 1.5 with K 1000 and defence 250 gives 300 * 0.8 = 240.
	/// After damage, skillType "D" applies timed stat debuffs, "T" applies damage over time and "S"
	/// applies movement locks.
	/// </summary>
	public void SkillDamaged(SkillAttackObject sklAtkObj) {
		if (m_bNoDmg) return;
				
		if(sklAtkObj.gmObject.tag == "Monster") {
			CMonster mon = sklAtkObj.gmObject.GetComponent<CMonster>();
			Transform trnfPosn	= m_trnfChar.Find("pos_damage");
			
			int nSkillEffectTm = 2;
			
			if(sklAtkObj.skillVO.skillAttackedEffectPrefab != null) {
				Transform skillEffect = Instantiate(sklAtkObj.skillVO.skillAttackedEffectPrefab, 
													trnfPosn.position, trnfPosn.rotation) as Transform;
				Destroy(skillEffect.gameObject, 3F);
			}
			
			if(sklAtkObj.skillVO.skillGeneralAttackedEffectPrefab != null) {
				Transform skillEffect = Instantiate(sklAtkObj.skillVO.skillGeneralAttackedEffectPrefab, 
													trnfPosn.position, trnfPosn.rotation) as Transform;
				Destroy(skillEffect.gameObject, nSkillEffectTm);
			}
			
			audio.PlayOneShot(sklAtkObj.skillVO.skillAttackedSoundEffect);
			int	nAPoint	= (int)Mathf.Ceil(mon.Monster.AttackTotalPoint * sklAtkObj.skillVO.skillAttackPoint * 
										  ((1000F + (20 * m_hero.EnchantLevel)) / (1000F + (20 * m_hero.EnchantLevel) + m_hero.DefencePoint)));
			
			// The minimum of 1 is applied before the attribute bonus, and 1 * 1.1 truncates back
			// to 1.
			if(nAPoint == 0) {
				nAPoint = 1;
			}
			
			if((mon.Monster.AttributeType + 2) % 5 == m_hero.AttributeType) {
				nAPoint = (int)(nAPoint * 1.1F);
			}
			
			m_hero.AddHealthPoint(-nAPoint);
			// 튜토리얼용 - start
			if(CGameProxy.Instance.Tutorial == "N") {
				float fHpH	= m_hero.HealthPoint * 0.2F;
				if(m_hero.CurrentHealthPoint < fHpH) {
					m_hero.AddHealthPoint(fHpH-m_hero.CurrentHealthPoint);
				}
			}
			// 튜토리얼용 - end
			DamageEffect(nAPoint);
			
			
			// DamageProcess runs before the status effect is applied, so a killing skill still
			// goes on to apply its debuff.
			DamageProcess();
		
			if(sklAtkObj.skillVO.skillType == "D") {
				if(sklAtkObj.skillVO.stat == "A") {
					StopCoroutine("StartDebuffAttack");
					
					// The effect object and the clearing coroutine share effectTime, so both end
					// together.
					m_hero.DebuffAttack = sklAtkObj.skillVO.incRatio;
					m_trnfDebufAtk = Instantiate(sklAtkObj.skillVO.DebuffEffect, transform.position, transform.rotation) as Transform;
					m_trnfDebufAtk.parent = m_trnfChar;
					Destroy(m_trnfDebufAtk.gameObject, sklAtkObj.skillVO.effectTime);
					TextEffect("[FF3C00]Atk Down[-]");
					m_nDebufAtkTm = sklAtkObj.skillVO.effectTime;
					StartCoroutine("StartDebuffAttack");
				} else if(sklAtkObj.skillVO.stat == "D") {
					StopCoroutine("StartDebuffDefense");
					
					m_hero.DebuffDefense = sklAtkObj.skillVO.incRatio;
					m_trnfDebufDef = Instantiate(sklAtkObj.skillVO.DebuffEffect, transform.position, transform.rotation) as Transform;
					m_trnfDebufDef.parent = m_trnfChar;
					Destroy(m_trnfDebufDef.gameObject, sklAtkObj.skillVO.effectTime);
					TextEffect("[FF3C00]Def Down[-]");
					m_nDebufDefTm = sklAtkObj.skillVO.effectTime;
					StartCoroutine("StartDebuffDefense");
				} else if(sklAtkObj.skillVO.stat == "S") {
					StopCoroutine("StartDebuffAttackSpeed");
					
					m_hero.DebuffAttackSpeed = sklAtkObj.skillVO.incRatio;
					m_trnfDebufAtkSpd = Instantiate(sklAtkObj.skillVO.DebuffEffect, transform.position, transform.rotation) as Transform;
					m_trnfDebufAtkSpd.parent = m_trnfChar;
					Destroy(m_trnfDebufAtkSpd.gameObject, sklAtkObj.skillVO.effectTime);
					TextEffect("[FF3C00]Atk Spd Down[-]");
					m_nDebufAtkSpdTm = sklAtkObj.skillVO.effectTime;
					StartCoroutine("StartDebuffAttackSpeed");
				}
			} else if(sklAtkObj.skillVO.skillType == "T") {
				if(sklAtkObj.skillVO.stat == "P") {
					int nPoison = CGameProxy.Instance.PoisonCount;
					// The count is effectTime / 0.5, truncated, and each tick deals
					// ceil(AttackTotalPoint * incRatio / count). For example, 200 * 0.3 over 3
					// seconds gives 6 ticks of 10. A new hit replaces a running poison's count and
					// damage rather than adding to them.
					CGameProxy.Instance.PoisonCount = (int)(sklAtkObj.skillVO.effectTime / 0.5);
					
					CGameProxy.Instance.PoisonDamage = (int)Mathf.Ceil(mon.Monster.AttackTotalPoint * sklAtkObj.skillVO.incRatio / 
							  						CGameProxy.Instance.PoisonCount);
					
					// A running loop already reads the new values, so a second coroutine is
					// started only when no poison was active.
					if(nPoison == 0) 
						StartCoroutine("ProcessPoison");
					
					// Only one poison effect is kept, however many hits land.
					if(m_trnfPosn == null) {
						m_trnfPosn = Instantiate(sklAtkObj.skillVO.DebuffEffect, transform.position, transform.rotation) as Transform;
						m_trnfPosn.parent = m_trnfChar;
					}
					TextEffect("[FF3C00]中毒[-]");
				} else if(sklAtkObj.skillVO.stat == "B") {
					int nBlood = CGameProxy.Instance.BloodCount;
					CGameProxy.Instance.BloodCount = (int)(sklAtkObj.skillVO.effectTime / 0.5);
					
					CGameProxy.Instance.BloodDamage = (int)Mathf.Ceil(mon.Monster.AttackTotalPoint * sklAtkObj.skillVO.incRatio / 
							   						CGameProxy.Instance.BloodCount);
					
					if(nBlood == 0)	
						StartCoroutine("ProcessBlood");
					
					if(m_trnfBld == null) {
						m_trnfBld = Instantiate(sklAtkObj.skillVO.DebuffEffect, transform.position, transform.rotation) as Transform;
						m_trnfBld.parent = m_trnfChar;
					}	
					TextEffect("[FF3C00]出血[-]");
				} else if(sklAtkObj.skillVO.stat == "F") {
					int nFire = CGameProxy.Instance.FireCount;
					CGameProxy.Instance.FireCount = (int)(sklAtkObj.skillVO.effectTime / 0.5);
					
					CGameProxy.Instance.FireDamage = (int)Mathf.Ceil(mon.Monster.AttackTotalPoint * sklAtkObj.skillVO.incRatio / 
							 						CGameProxy.Instance.FireCount);
					
					if(nFire == 0) 
						StartCoroutine("ProcessFire");
					
					if(m_trnfFire == null) {
						m_trnfFire = Instantiate(sklAtkObj.skillVO.DebuffEffect, transform.position, transform.rotation) as Transform;
						m_trnfFire.parent = m_trnfChar;
					}
					TextEffect("[FF3C00]火傷[-]");
				}

			} else if(sklAtkObj.skillVO.skillType == "S") {
					
				m_bStop	   		= true;	// 특수기술 사용
					
				Transform trnftop	= m_trnfChar.Find ("pos_top");
				
				if(sklAtkObj.skillVO.stat == "S") {
					if(m_trnfStun == null) {
						m_trnfStun = Instantiate(sklAtkObj.skillVO.DebuffEffect, 
												 new Vector3(trnftop.position.x, trnftop.position.y + 0.5F, trnftop.position.z), 
												 transform.rotation) as Transform;
						m_trnfStun.parent = m_trnfChar;
					}
					// The count is incremented after the coroutine starts, but the coroutine's
					// decrement comes after its yield, so the increment is always in place first.
					StartCoroutine("ProcessStun", sklAtkObj.skillVO.effectTime);
					m_nStunCnt++;
					TextEffect("[FF3C00]気絶[-]");
				}
				else if(sklAtkObj.skillVO.stat == "I") {		// 빙결
					if(m_trnfIce == null) {
						m_trnfIce = Instantiate(sklAtkObj.skillVO.DebuffEffect, transform.position, transform.rotation) as Transform;
						m_trnfIce.parent = m_trnfChar;
					}
					StartCoroutine("ProcessIce", sklAtkObj.skillVO.effectTime);
					m_nIceCnt++;
					TextEffect("[FF3C00]凍結[-]");
				} else if(sklAtkObj.skillVO.stat == "P") {		// 공포
					if(m_trnfPanic == null) {
						m_trnfPanic = Instantiate(sklAtkObj.skillVO.DebuffEffect, transform.position, transform.rotation) as Transform;
						m_trnfPanic.parent = m_trnfChar;
					}
					StartCoroutine("ProcessPanic", sklAtkObj.skillVO.effectTime);
					m_nPanicCnt++;
					TextEffect("[FF3C00]恐怖[-]");
				} else if(sklAtkObj.skillVO.stat == "L") {		// 감전
					// The shock effect is positioned at and parented to "pos_middle" rather than
					// the character root.
					if(m_trnfElcStk == null) {
						m_trnfElcStk = Instantiate(sklAtkObj.skillVO.DebuffEffect, 
												   m_trnfChar.Find ("pos_middle").position, 
												   transform.rotation) as Transform;
						m_trnfElcStk.parent = m_trnfChar.Find ("pos_middle");
					}
					StartCoroutine("ProcessEShock", sklAtkObj.skillVO.effectTime);
					m_nEShkCnt++;
					TextEffect("[FF3C00]感電[-]");
				}
				
				// Every movement lock stops the agent and clears the move, attack and damage flags
				// and their animator parameters.
				m_navMeshAgent.Stop(true);	// 에이젠트 정지
					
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
	/// Sets the button's four state sprites and shows the normal one on its "Background" child. If
	/// a sibling "BackgroundOff" exists, its fill is reset to 0.
	/// </summary>
	private void ChangeActiveItemSprites(UIButton uiImgBtn, string sNormal, string sHover, string sPressed, string sDisabled, string sBack) {
		uiImgBtn.normalSprite = sNormal;
		uiImgBtn.hoverSprite = sHover;
		uiImgBtn.pressedSprite = sPressed;
		uiImgBtn.disabledSprite = sDisabled;
		
		UISprite uiSprite = uiImgBtn.transform.Find("Background").GetComponent<UISprite>();
		uiSprite.spriteName = sNormal;
				
		Transform trnfCoverOff = uiImgBtn.transform.parent.Find("BackgroundOff");
		if(trnfCoverOff != null) {
			UISprite uiSpriteOff = trnfCoverOff.GetComponent<UISprite>();
			uiSpriteOff.fillAmount = 0F;	
		}
	}
	
	/// <summary>
	/// The atlas is chosen from the first three characters of sNormal, so sNormal must have at
	/// least three characters. A button with a "BackgroundBg" child loads a "UICharacter" atlas and
	/// keeps its state sprites. Others load a "UISkill" atlas and get all four sprite names.
	/// </summary>
	private void ChangeUIImageButtonSprites(UIButton uiImgBtn, string sNormal, string sHover, string sPressed, string sDisabled, string sBack) {
		
		UISprite uiSprite = uiImgBtn.transform.Find("Background").GetComponent<UISprite>();
		if(uiImgBtn.transform.Find("BackgroundBg") != null) {
			uiSprite.atlas = m_bundleUIChar.Load("UICharacter"+sNormal.Substring(0, 3), typeof(UIAtlas)) as UIAtlas;
		} else {
			uiImgBtn.normalSprite = sNormal;
			uiImgBtn.hoverSprite = sHover;
			uiImgBtn.pressedSprite = sPressed;
			uiImgBtn.disabledSprite = sDisabled;
			
			uiSprite.atlas = m_bundleUIChar.Load("UISkill"+sNormal.Substring(0, 3), typeof(UIAtlas)) as UIAtlas;
		}
		uiSprite.spriteName = sNormal;
				
		// The fill of a sibling "Cover" is reset to 0 when it exists.
		Transform trnfCoverOff = uiImgBtn.transform.parent.Find("Cover");
		if(trnfCoverOff != null) {
			UISprite uiSpriteOff = trnfCoverOff.GetComponent<UISprite>();
			uiSpriteOff.fillAmount = 0F;	
		}
	}
	
	/// <summary>
	/// Checks portrait slots 1 and then 2. Each transform name must hold a hero number after a ':',
	/// so "x:12" yields 12, which is mapped to an index in m_arrHero. The method returns the first
	/// slot whose hero is at 30% health or more and whose cool time in CGameProxy.coolTimes is at
	/// least 30, otherwise -1.
	/// </summary>
	private int GetNextCharacter() {
		
		int nIdx = GetCharacterIndexByHeroNo(int.Parse(((Transform)m_charImgList[1]).name.Split(':')[1]));
		
		if(m_arrHero[nIdx].CurrentHealthRatio >= 0.3F && CGameProxy.coolTimes[1] >= 30F) {
			return nIdx;
		} else {
			nIdx = GetCharacterIndexByHeroNo(int.Parse(((Transform)m_charImgList[2]).name.Split(':')[1]));
			if(m_arrHero[nIdx].CurrentHealthRatio >= 0.3F && CGameProxy.coolTimes[2] >= 30F) {
				return nIdx;	
			}
		}
		
		return -1;
	}
}
