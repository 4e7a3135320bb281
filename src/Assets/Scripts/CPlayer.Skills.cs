/*
 * Runs the player's battle actions: it clears debuffs and buffs, swaps the active hero among three
 * party slots, drives the seven-enchant wing buff and its cooldown, starts skills from the skill
 * buttons or the single one-button input, and reacts to animation events. ChangeCharacter resets
 * the outgoing hero and then rebuilds the skill buttons and SkillSeqList for the incoming one. It
 * also respawns the model and restarts StopSevenSkill. SelectedSkillIndex is shared state: -1
 * means no skill is pending. UseSkillHandler and UseAutoSkill set it, and the "skill" animation
 * end puts it back to -1. Coroutines are started and stopped by string name, because StopCoroutine
 * with a string only stops coroutines that were started with that same string.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public partial class CPlayer : CCharacter 
{
	#region Function
	// 해로운 상태 회복
	private void RemoveDebuff()
	{
		// 디버프 버프 주기 변수
		CGameProxy.Instance.PoisonCount = 0;
		// Counts and damages live on the shared CGameProxy singleton, so clearing them affects
		// every reader of those values, not just this object.
		CGameProxy.Instance.PoisonDamage = 0;
		CGameProxy.Instance.BloodCount = 0;
		CGameProxy.Instance.BloodDamage = 0;
		CGameProxy.Instance.FireCount = 0;
		CGameProxy.Instance.FireDamage = 0;
		
		// 지속 효과 OFF
		StopCoroutine("ProcessBlood");
		// Stopping by name only works for coroutines launched through StartCoroutine with the same
		// string.
		StopCoroutine("ProcessPoison");
		StopCoroutine("ProcessFire");
		StopCoroutine("ProcessStun");
		StopCoroutine("ProcessIce");
		StopCoroutine("ProcessPanic");
		StopCoroutine("ProcessEShock");
		StopCoroutine("StartDebuffAttack");
		StopCoroutine("StartDebuffDefense");
		StopCoroutine("StartDebuffAttackSpeed");
		
		// 디버프 관련 변수 초기화
		m_nStunCnt = 0;
		// Debuff counters and timers are zeroed so that a later debuff starts fresh.
		m_nIceCnt = 0;
		m_nPanicCnt = 0;
		m_nEShkCnt = 0;
		m_nDebufAtkTm = 0;
		m_nDebufDefTm = 0;
		m_nDebufAtkSpdTm = 0;
		
		// UI 초기화
		m_uiToggle.enabled = true;
		// Clearing m_bStop lifts the action lock that UseAutoSkill and UseSkillHandler check
		// before doing anything.
		m_bStop = false;
		// Destroyed Unity objects compare equal to null afterwards, so these guards stay valid on
		// later calls even though the fields are not cleared.
		if(m_trnfPosn != null) Destroy(m_trnfPosn.gameObject);
		if(m_trnfBld != null) Destroy(m_trnfBld.gameObject);
		if(m_trnfFire != null) Destroy(m_trnfFire.gameObject);
		if(m_trnfStun != null) Destroy(m_trnfStun.gameObject);
		if(m_trnfIce != null) Destroy(m_trnfIce.gameObject);
		if(m_trnfPanic != null) Destroy(m_trnfPanic.gameObject);
		if(m_trnfElcStk != null) Destroy(m_trnfElcStk.gameObject);
		if(m_trnfDebufAtk != null) Destroy(m_trnfDebufAtk.gameObject);
		if(m_trnfDebufDef != null) Destroy(m_trnfDebufDef.gameObject);
		if(m_trnfDebufAtkSpd != null) Destroy(m_trnfDebufAtkSpd.gameObject);
		
		m_hero.DebuffAttack = 0f;
		m_hero.DebuffDefense = 0f;
		m_hero.DebuffAttackSpeed = 0f;
	}
	
	/// <summary>
	/// Clears the four buff modifiers on the given hero. ChangeCharacter calls it on the outgoing
	/// hero before m_hero is reassigned, so buffs do not carry over to that hero's next turn.
	/// </summary>
	private void ResetBuff(CHeroVO heroVO)
	{
		heroVO.BuffDefence = 0f;
		heroVO.BuffAttack = 0f;
		heroVO.BuffMoveSpeed = 0f;
		heroVO.BuffCritical = 0f;
	}
	
	/// <summary>
	/// Makes slot nIdx of m_arrHero the active hero. Nothing happens while the player is dead or
	/// finished, while the camera is focused, or when nIdx is already active.
	/// </summary>
	private void ChangeCharacter(int nIdx)
	{
		if(!m_bDead&&!m_bFinish)
		{
			if(UnityEngine.Camera.main.GetComponent<CameraSmooth>().Focus)
				return;
			
			int nCurIdx = GetCurrentCharacterIndex();
			if(nIdx==nCurIdx)
				return;
			
			m_bDanger = false;
			
			// These resets run on the outgoing hero, because m_hero is only reassigned further
			// down.
			ResetBuff(m_hero);
			RemoveDebuff();
			
			RemoveFever();
			
			m_hero.ResetActive();
			
			m_bNoDmg = false;
			
			// Side portraits 1 and 2 are named "CharN:HeroNo". The slot that currently shows the
			// incoming hero is reused for the outgoing one. For example, with A active, B in slot
			// 1 and C in slot 2, switching to C fails the slot 1 name check, so slot 2 receives
			// A's image and the name "Char3:A".
			int nImgIdx = 1;
			UIButton coolTime = m_charImgList[1].GetComponent<UIButton>();
			if(m_charImgList[1].name.Split(':')[1]!=m_arrHero[nIdx].HeroNo.ToString())
			{
				coolTime = m_charImgList[2].GetComponent<UIButton>();
				nImgIdx = 2;
			}
			
			ChangeUIImageButtonSprites(coolTime, m_arrHero[nCurIdx].ImageName, m_arrHero[nCurIdx].ImageName, 
				m_arrHero[nCurIdx].ImageName, m_arrHero[nCurIdx].ImageName, m_arrHero[nCurIdx].ImageName);
			m_charImgList[nImgIdx].name = "Char"+(nImgIdx+1)+":"+m_arrHero[nCurIdx].HeroNo;
			m_charImgList[nImgIdx].Find("LvlUp").gameObject.SetActive(false);
			m_charImgList[nImgIdx].Find("Frame/Attr").GetComponent<UISprite>().spriteName = "attr_"+m_arrHero[nCurIdx].AttributeType;
			// The reused portrait starts with zeroed cooldowns and a disabled button.
			CGameProxy.coolTimes[nImgIdx] = 0f;
			CGameProxy.healthCoolTimes[nImgIdx] = 0f;
			coolTime.isEnabled = false;
			
			// From here on, m_hero is the incoming hero.
			m_hero = m_arrHero[nIdx];
			m_hero.SelectedSkillIndex = -1;
			m_animator.SetInteger("SkillIdx", m_hero.SelectedSkillIndex);
			m_charSkillList.Clear();
			m_hero.SkillSeqList.Clear();
			// There are always three skill buttons: those beyond the hero's skill count are hidden
			// and unhooked. SkillSeqList only receives ready skills, and a heal ("H") skill only
			// when the heal cannot overshoot max HP. For example, with HealthPoint 1000,
			// skillAttackPoint 0.3 and current HP 750, 750 + 300 = 1050 > 1000, so the skill is
			// left out.
			for(int i=0;i<3;i++)
			{
				Transform trnfSkillBtn = m_trnfUIRoot.Find("Panel/SkillButton"+(i+1));
				UIButton battleSkill = trnfSkillBtn.GetComponent<UIButton>();
				if(i<m_hero.SkillList.Count)
				{
					m_charSkillList.Add(trnfSkillBtn);
					trnfSkillBtn.gameObject.SetActive(true);
					EventDelegate.Add(battleSkill.onClick, UseSkillHandler);
					
					if(m_hero.GetSkillCoolTimeByIndex(i) < m_hero.GetSkillCoolDownTimeByIndex(i))
					{
						battleSkill.isEnabled = false;
					}
					else if(m_hero.SkillList[i].skillType=="H")
					{
						float rangePoint = m_hero.HealthPoint*m_hero.SkillList[i].skillAttackPoint;
						if(m_hero.CurrentHealthPoint+rangePoint<=m_hero.HealthPoint)
						{
							m_hero.SkillSeqList.Add(i);
						}
					}
					else
					{
						m_hero.SkillSeqList.Add(i);
					}
				}
				else
				{
					trnfSkillBtn.gameObject.SetActive(false);
					EventDelegate.Remove(battleSkill.onClick, UseSkillHandler);
				}
			}
			for(int i=0;i<m_charSkillList.Count;i++)
			{
				UIButton battleSkill = m_charSkillList[i].gameObject.GetComponent<UIButton>();
				ChangeUIImageButtonSprites(battleSkill, m_hero.GetSkillImageByIndex(i), 
					m_hero.GetSkillImageByIndex(i), m_hero.GetSkillImageByIndex(i), m_hero.GetSkillImageByIndex(i), m_hero.GetSkillImageByIndex(i));
			}
			
			Transform trnfActiveBtn = m_trnfUIRoot.Find("Panel/ActiveItem");
			// The "0#" format pads to two digits, so item code 3 becomes "act03".
			ChangeActiveItemSprites(trnfActiveBtn.GetComponent<UIButton>(), "act"+m_hero.ActiveItemCode.ToString("0#"), 
					"act"+m_hero.ActiveItemCode.ToString("0#"), "act"+m_hero.ActiveItemCode.ToString("0#"), "act"+m_hero.ActiveItemCode.ToString("0#"), "act"+m_hero.ActiveItemCode.ToString("0#"));
			
			UISlider HPBar = m_trnfHpBar.Find("Progress Bar").GetComponent<UISlider>();
			HPBar.value = m_hero.CurrentHealthRatio;
			
			// SetWing may parent the wing effects under the old model's pos_wing, so they are
			// moved to the player root before that model is destroyed; otherwise they would be
			// destroyed with it.
			m_trnfWingEff1.parent = transform;
			m_trnfWingEff2.parent = transform;
			
			m_trnfWingEff1.gameObject.SetActive(false);
			m_trnfWingEff2.gameObject.SetActive(false);
			
			Destroy(m_trnfChar.gameObject);
			Transform trnfSkillChg = Instantiate(m_trnfChgEffPrf, transform.position, transform.rotation) as Transform;
			trnfSkillChg.parent = transform;
			Destroy(trnfSkillChg.gameObject, 1.2f);
			
			PlaySoundHandler(61);
			
			// The new model brings its own Animator, which is why the animator flags are replayed
			// onto it further down.
			m_trnfChar = Instantiate(m_hero.CharacterPrefab, transform.position, transform.rotation) as Transform;
			m_trnfChar.parent = transform;
			m_trnfChar.gameObject.AddComponent<CAnimationEvent>();
			m_animator = m_trnfChar.GetComponent<Animator>();
			m_trnfCharEff = m_trnfChar;
			// The HP bar sits 0.5 units above the new model's pos_top marker.
			m_trnfHpBar.position = new Vector3(transform.position.x, 
			m_trnfChar.Find("pos_top").position.y+0.5f, transform.position.z);
			BoxCollider collider = m_trnfChar.GetComponent<BoxCollider>();
			// The collider is forced to height 3 centered at 1.5, so it spans from the ground to 3
			// units whatever the model's own collider was.
			collider.size = new Vector3(collider.size.x, 3.0f, collider.size.z);
			collider.center = new Vector3(collider.center.x, 1.5f, collider.center.z);
			
			UISprite charIcon = m_charImgList[0].Find("Background").GetComponent<UISprite>();
			// The atlas name takes the first three characters of ImageName, so every ImageName
			// must have at least three characters.
			charIcon.atlas = m_bundleUIChar.Load("UICharacter"+m_arrHero[nIdx].ImageName.Substring(0,3), typeof(UIAtlas)) as UIAtlas;
			charIcon.spriteName = m_arrHero[nIdx].ImageName;
			m_charImgList[0].name = "Char1:"+m_arrHero[nIdx].HeroNo;
			m_charImgList[0].Find("Lvl").GetComponent<UILabel>().text = "Lv"+m_hero.CurrentLevel;
			m_charImgList[nImgIdx].Find("LvlUp").gameObject.SetActive(false);
			m_charImgList[0].Find("Frame/Attr").GetComponent<UISprite>().spriteName = "attr_"+m_hero.AttributeType;
			
			// 속성 상성 테이블
			int nPer = 0;
			// Computes an attribute synergy bonus from the other two slots, (nIdx+1)%3 and
			// (nIdx+2)%3. A partner with the same attribute adds 5, and a partner whose attribute
			// equals (own+4)%5 adds 10. For example, nIdx 1 with attribute 2 checks slots 2 and 0;
			// a partner with attribute 2 gives 5 and one with attribute 1 gives 10, for 15%. Empty
			// slots are skipped.
			for(int i = 0; i < 2; i++)
			{
				int nId = (nIdx + (i+1)) % 3;
				if(m_arrHero[nId] == null)
					continue;
				if(m_hero.AttributeType == m_arrHero[nId].AttributeType)
				{
					nPer += 5;
				}
				else if((m_hero.AttributeType + 4) % 5 == m_arrHero[nId].AttributeType)
				{
					nPer += 10;
				}
			}
			// AttributeColor is used as a format string that wraps the percentage.
			m_charImgList[0].Find("Frame/Per").GetComponent<UILabel>().text = string.Format(m_arrHero[nIdx].AttributeColor, (nPer+"%"));
					
			TweenScale per = m_charImgList[0].Find("Frame/Per").GetComponent<TweenScale>();
			// Rewinding before enabling replays the scale pop on every switch.
			per.ResetToBeginning();
			per.enabled = true;
			
			m_animator.SetBool("IsMove", IsMove);
			m_animator.SetBool("IsAttack", IsAttack);
			m_animator.SetBool("IsDead", m_bDead);
			m_animator.SetBool("IsDamage", m_bDamage);
			m_animator.SetBool("IsFinish", m_bFinish);
			
			Transform trnfSevenSkill = m_trnfUIRoot.Find("Panel/SevenSkill");
			// The seven-skill button only appears for heroes whose MaxEnchant is 7, and tutorial
			// mode "N" hides it in any case.
			if(m_hero.MaxEnchant != 7)
			{
				trnfSevenSkill.gameObject.SetActive(false);
			}
			else
			{
				trnfSevenSkill.gameObject.SetActive(true);
				m_uiSprtSev.fillAmount = m_hero.BuffGauge;
			}
			
			if(CGameProxy.Instance.Tutorial == "N")
			{
				trnfSevenSkill.gameObject.SetActive(false);
			}
			
			StopCoroutine("StopSevenSkill");
			// A duration of 0 skips RemoveSevenSkill and otherwise just runs the wing cleanup and
			// cooldown display for the new hero.
			StartCoroutine("StopSevenSkill", 0);
			
			m_uiSprtSev.transform.parent.Find("BackgroundOff").GetComponent<UISprite>().fillAmount = 0f;
			m_uiSprtSev.transform.parent.Find("Label").GetComponent<UILabel>().text = string.Empty;
			// The local flag mirrors the hero's, so SetWing's already-active guard follows the
			// incoming hero.
			m_bUseSevenSkill = m_hero.SevenSkillUse;
			
			m_trnfSevCharge.gameObject.SetActive(false);
			// The charge effect is only shown when the gauge is full.
			if(m_hero.BuffGauge>=1f)
			{
				m_trnfSevCharge.gameObject.SetActive(true);
			}
			
			if(m_trnfDanger.gameObject.activeSelf)
			{
				m_trnfDanger.gameObject.SetActive(false);
				m_bDanger = false;
			}
			if(m_trnfChg.gameObject.activeSelf)
			{
				m_trnfChg.gameObject.SetActive(false);
				// The one-button is switched back from its change sprite along with the hidden
				// change prompt.
				DisplayChangeOneButton(false);
			}
			if(m_trnfFever.gameObject.activeSelf)
			{
				m_trnfFever.gameObject.SetActive(false);
			}
			SetAttackButton(true);
			// Auto play resumes its action loop; manual play goes through IsFinish instead.
			if(AutoPlay)
			{
				StartCoroutine("GoNext");
			}
			else 
			{
				StartCoroutine("IsFinish");
			}
		}
	}
	
	/// <summary>
	/// Activates the wing buff. It leaves early when the gauge is below 1 and either SevenSkillUse
	/// is off or the charge effect is hidden, and also when the wing is already active. A non-zero
	/// gauge attaches the wing effect for character type "1" or "2" to pos_wing and drains the
	/// gauge over 10 s; only a full gauge at MaxEnchant 7 also calls UseSevenSkill. A zero gauge
	/// just runs the cleanup path.
	/// </summary>
	private void SetWing()
	{
		if(m_hero.BuffGauge < 1f)
		{
			if(!m_hero.SevenSkillUse)
			{
				return;
			}
			else if (!m_trnfSevCharge.gameObject.activeSelf)
			{
				return;
			}
		}
		
		if(m_bUseSevenSkill)
		{
			return;
		}
		
		if(m_hero.BuffGauge!= 0)
		{
			// pos_wing is searched through the whole model hierarchy, not only its direct
			// children.
			Transform trnfPosWing = FindChild(m_trnfChar, "pos_wing");
			Transform trnfWingEff = null;
			if(m_hero.Character.type == "1")
				trnfWingEff = m_trnfWingEff1;
			else if(m_hero.Character.type == "2")
				trnfWingEff = m_trnfWingEff2;
			
			audio.PlayOneShot(m_bundleSnds.Load("001_skill_attack_002", typeof(AudioClip)) as AudioClip);
			
			trnfWingEff.gameObject.SetActive(true);
			trnfWingEff.position= trnfPosWing.position;
			trnfWingEff.rotation= trnfPosWing.rotation;
			trnfWingEff.parent = trnfPosWing;
			
			// Set before the drain starts, so a second call returns early instead of stacking
			// coroutines.
			m_bUseSevenSkill = true;
			
			if(m_hero.MaxEnchant == 7 && m_hero.BuffGauge >= 1f)
			{
				m_hero.UseSevenSkill();
				Transform trnfWingBuff = Instantiate(m_trnfWingBuffEff, m_trnfChar.position, Quaternion.identity) as Transform;
				trnfWingBuff.parent = transform;
				Transform trnfSevClick = Instantiate(m_trnfSevClick, m_uiSprtSev.transform.parent.position, Quaternion.identity) as Transform;
				trnfSevClick.parent = m_uiSprtSev.transform.parent;
				// renderQueue 3500 is later than Unity's default Transparent queue (3000), so
				// these renderers draw after ordinary transparent geometry.
				trnfSevClick.localScale = new Vector3(100f, 100f, 100f);
				Renderer[] renderers = trnfSevClick.GetComponentsInChildren<Renderer>();
				for(int i=0;i<renderers.Length;i++)
				{
					renderers[i].material.renderQueue = 3500;
				}
				m_trnfSevCharge.gameObject.SetActive(false);
			}
			// 10 is the drain duration in seconds for StopSevenSkill.
			StartCoroutine("StopSevenSkill", 10f);
		}
		else
		{
			StartCoroutine("StopSevenSkill", 0);
		}
	}
	
	/// <summary>
	/// The first loop drains the gauge linearly over nTime seconds while SevenSkillUse holds; with
	/// nTime 10 the fill drops by 0.1 per second, so a full gauge empties in about 10 s. The wing
	/// is then hidden and moved back under the player. The second loop shows the remaining cooldown
	/// until hero.CoolTime is reached.
	/// </summary>
	private IEnumerator StopSevenSkill(float nTime)
	{
		while(m_hero.BuffGauge > 0f && m_hero.SevenSkillUse)
		{
			m_uiSprtSev.fillAmount -= 1f/nTime*Time.deltaTime;
			// BuffGauge is copied from the sprite's fill, so the sprite drives the value during
			// the drain.
			m_hero.BuffGauge = m_uiSprtSev.fillAmount;
			yield return null;
		}
		
		if(nTime!=0)
			m_hero.RemoveSevenSkill();
		// The last frame's subtraction can go below zero, so the gauge is clamped.
		if(m_hero.BuffGauge<0)
			m_hero.BuffGauge = 0;
		
		Transform trnfWingEff = null;
		
		if(m_hero.Character.type == "1") {
			trnfWingEff = m_trnfWingEff1;
			trnfWingEff.gameObject.SetActive(false);
			trnfWingEff.parent = this.transform;
		}
		else if(m_hero.Character.type == "2") {
			trnfWingEff = m_trnfWingEff2;
			trnfWingEff.gameObject.SetActive(false);
			trnfWingEff.parent = this.transform;
		}
		
		UISprite uiSprtDim = m_uiSprtSev.transform.parent.Find("BackgroundOff").GetComponent<UISprite>();
		UILabel uilbCnt = m_uiSprtSev.transform.parent.Find("Label").GetComponent<UILabel>();
		// The dim fill assumes a 30-second span: with 12.4 s left it shows 12.4/30 ≈ 0.41 and the
		// label reads "13", because the value is truncated and then 1 is added.
		while(m_hero.CoolTime>CGameProxy.Instance.PlayTime && m_hero.SevenSkillUse)
		{
			float fTime = CGameProxy.Instance.PlayTime;
			float fClTime = m_hero.CoolTime-fTime;
			
			uiSprtDim.fillAmount = fClTime/30f;
			uilbCnt.text = ((int)fClTime+1).ToString();
			
			yield return null;
		}
		uilbCnt.text = string.Empty;
		// Clearing both flags removes SetWing's already-active guard for the next activation.
		m_hero.SevenSkillUse = false;
		m_bUseSevenSkill = false;
	}
	
	/// <summary>
	/// Returns the first transform named sName in the order GetComponentsInChildren gives, or null
	/// if there is none. Without the includeInactive flag, inactive children are skipped; the
	/// parent is included in that list anyway, and the first check is a shortcut.
	/// </summary>
	private Transform FindChild(Transform trnfParent, string sName)
	{
		if(trnfParent.name == sName)
			return trnfParent;
		
		Transform[] trnfChild = trnfParent.GetComponentsInChildren<Transform>();
		for(int i=0;i<trnfChild.Length;i++)
		{
			if(trnfChild[i].name == sName)
				return trnfChild[i];
		}
		return null;
	}
	
	/// <summary>
	/// Looks up the stage child named by ToWarp, using "NoWarp" when it is empty. If that child is
	/// active, it is hidden, movement stops and the GoNext loop resumes; an inactive or missing
	/// child changes nothing. A "Stage" object must exist in the scene.
	/// </summary>
	public void NotifyGeneratedMonster()
	{
		string sWarp = m_stgCtrl.ToWarp;
		if(sWarp==string.Empty)
			sWarp = "NoWarp";
		Transform trnfWarpMon = GameObject.Find("Stage").transform.Find(sWarp);
		if(trnfWarpMon!=null)
		{
			if(trnfWarpMon.gameObject.activeSelf)
			{
				trnfWarpMon.gameObject.SetActive(false);
				m_navMeshAgent.Stop(true);
				IsMove = false;
				StartCoroutine("GoNext");
			}
		}
	}
	
	/// <summary>
	/// Fires skill nIdx through the one-button path (OneButtonClickHandler passes SkillSeqList[0]).
	/// While an action lock is on, it only cancels the movement, attack and damage animation flags.
	/// It also returns when the button is disabled, a skill is already pending, or a heal would
	/// overshoot max HP.
	/// </summary>
	private void UseAutoSkill(int nIdx)
	{
		if(m_bStop) 
		{
			// 행동불가 시 공격 애니메이션 취소
			m_bMove = false;
			IsAttack = false;
			m_bDamage = false;
			
			m_animator.SetBool("IsMove", IsMove);
			m_animator.SetBool("IsAttack", IsAttack);
			m_animator.SetBool("IsDamage", m_bDamage);
			return;
		}
		
		if(!m_charSkillList[nIdx].GetComponent<UIButton>().isEnabled) return;
		
		if(m_hero.SelectedSkillIndex != -1) return; 
		
		m_animator.SetInteger("SkillIdx", -1);
		if(m_hero.SkillList[nIdx].skillType=="H")
		{
			float fHealthPoint = m_hero.HealthPoint*m_hero.SkillList[nIdx].skillAttackPoint;
			if(m_hero.CurrentHealthPoint+fHealthPoint > m_hero.HealthPoint)
			{
				return;
			}
		}
		
		// The index is set before the cooldown check and reset to -1 on every rejecting branch
		// below.
		m_hero.SelectedSkillIndex = nIdx;
		if(m_hero.SkillCoolTime>=m_hero.SkillCoolDownTime) {
			// "B" skills only proceed for Stat D, A, S or C. Those, and every "H" skill, drop the
			// current targets and stop the agent in place.
			if(m_hero.SkillType =="B") {
				bool bAutoTg = false;
				switch(m_hero.Stat) 
				{
					case "D":
					case "A":
					case "S":
					case "C":
						bAutoTg = true;
						break;
				}
				if(bAutoTg) {
					m_trgtMon = null;
					m_trgtSkMon = null;
					m_navMeshAgent.Stop(true);
				}
				else {
					m_hero.SelectedSkillIndex = -1;
				}
			}
			else if(m_hero.SkillType =="H") {
				m_trgtMon = null;
				m_trgtSkMon = null;
				m_navMeshAgent.Stop(true);
			}
			else if(m_hero.SkillType =="A" || m_hero.SkillType =="T" || m_hero.SkillType =="S" || m_hero.SkillType =="D") {
				if(m_trnfTargetPointer != null) Destroy(m_trnfTargetPointer.gameObject);
				GameObject goMon = null;
				// The current target is kept while it is still tagged Monster; otherwise the
				// nearest monster is used.
				if(m_trgtMon==null||m_trgtMon.tag!="Monster") {
					goMon = GetMinDistMonster();
				}
				else {
					goMon = m_trgtMon;
				}
				if(goMon!=null) {
					IsAttack = false;
					AttackMonster("S", goMon, m_hero.SkillRange);
				}
				else {
					m_hero.SelectedSkillIndex = -1;
					// With no monster and no auto play, GoNext is started so the player keeps
					// acting.
					if(!AutoPlay)StartCoroutine("GoNext");
				}
			}
		}
		else {
			m_hero.SelectedSkillIndex = -1;
		}
	}
	
	/// <summary>
	/// The click handler for the three skill buttons. Unlike UseAutoSkill, it is also blocked
	/// during fever, has no heal-overshoot check, and disables the attack button in manual play.
	/// </summary>
	public void UseSkillHandler()
	{
		if(m_bStop||m_bFever)
		{
			return;
		}
		
		if(!UIButton.current.isEnabled)
			return;
		
		if(m_hero.SelectedSkillIndex != -1) return; 
		
		// The index comes from the button name minus 1: "SkillButton2" gives 1. Any other name
		// makes int.Parse throw.
		m_hero.SelectedSkillIndex = int.Parse(UIButton.current.name.Replace("SkillButton", string.Empty))-1;
		if(m_hero.SkillCoolTime>=m_hero.SkillCoolDownTime) {
			if(m_hero.SkillType =="B") {
				bool bAutoTg = false;
				switch(m_hero.Stat) { 
					case "D":
					case "A":
					case "S":
					case "C":
						bAutoTg = true;
						break;
				}
				if(bAutoTg) {
					m_trgtMon = null;
					m_trgtSkMon = null;
					m_navMeshAgent.Stop(true);
				}
				else {
					m_hero.SelectedSkillIndex = -1;
				}
				if(!AutoPlay)SetAttackButton(false);
			}
			else if(m_hero.SkillType =="H") {
				m_trgtMon = null;
				m_trgtSkMon = null;
				m_navMeshAgent.Stop(true);
				if(!AutoPlay)SetAttackButton(false);
			}
			else if(m_hero.SkillType =="A" || m_hero.SkillType =="T" || m_hero.SkillType =="S" || m_hero.SkillType =="D") {
				if(m_trnfTargetPointer != null) Destroy(m_trnfTargetPointer.gameObject);
				GameObject goMon = null;
				if(m_trgtMon==null||m_trgtMon.tag!="Monster") {
					goMon = GetMinDistMonster();
				}
				else {
					goMon = m_trgtMon;
				}
				if(goMon!=null) {
					IsAttack = false;
					AttackMonster("S", goMon, m_hero.SkillRange);
					if(!AutoPlay) 
					{
						SetAttackButton(false);
					}
				}
				else {
					m_hero.SelectedSkillIndex = -1;
				}
			}
		}
		else {
			m_hero.SelectedSkillIndex = -1;
		}
	}
	
	/// <summary>
	/// Tweens the main camera over 1 s from where it is now to its initial offset above the
	/// player's x and z.
	/// </summary>
	private void SetCameraHandler()
	{
		CameraSmooth cameraSmooth = UnityEngine.Camera.main.GetComponent<CameraSmooth>();
		TweenPosition cameraTween = UnityEngine.Camera.main.transform.GetComponent<TweenPosition>();
		// The previous delegate is removed before a new one is made, so only one
		// ResetCameraHandler is registered on the tween.
		cameraTween.RemoveOnFinished(m_evtDlgt);
		m_evtDlgt = new EventDelegate(ResetCameraHandler);
		cameraTween.AddOnFinished(m_evtDlgt);
		cameraTween.duration = 1f;
		cameraTween.from = UnityEngine.Camera.main.transform.position;
		cameraTween.to = cameraSmooth.iniPos+new Vector3(transform.position.x, 0f, transform.position.z);
		cameraTween.ResetToBeginning();
		cameraTween.enabled = true;
	}
	
	/// <summary>
	/// Unregisters itself and clears Focus, which ChangeCharacter checks before it allows a swap.
	/// </summary>
	private void ResetCameraHandler()
	{
		TweenPosition cameraTween = UnityEngine.Camera.main.transform.GetComponent<TweenPosition>();
		cameraTween.RemoveOnFinished(m_evtDlgt);
		UnityEngine.Camera.main.GetComponent<CameraSmooth>().Focus = false;
	}
	
	/// <summary>
	/// Effect 1 is a normal attack hit and only plays when the player is nearly still (speed under
	/// 0.1) or attacking. Effect 2 spawns the selected skill's effect for 3 s and removes any
	/// attack effect that is still alive. Both ignore dead players and objects not tagged Player.
	/// </summary>
	public override void AnimationEffectHandler(int nEff)
	{
		Transform trnfEffect = null;
		switch(nEff)
		{
		case 1:
			if(m_bDead||tag!="Player")
				return;
			if(m_navMeshAgent.velocity.magnitude < 0.1f || IsAttack)
			{
				if(!m_bFinish)
				{
					if(m_trgtMon != null)
					{
						transform.LookAt(m_trgtMon.transform.position);
					}
					
					m_trnfAtkEff = Instantiate(m_hero.AttackEffect, transform.position, transform.rotation) as Transform;
					Transform trnfHitEff = m_trnfAtkEff.GetChild(0);
					if(trnfHitEff != null)
					{
						NcAttachPrefab hitPrefab = trnfHitEff.GetComponent<NcAttachPrefab>();
						if(hitPrefab != null)
						{
							// The attack effect's first child is treated as the hit effect, and
							// its attached prefab speed follows the hero's AttackSpeed.
							hitPrefab.m_fPrefabSpeed = m_hero.AttackSpeed;
						}
					}
					m_trnfAtkEff.parent = m_trnfCharEff;
					Destroy(m_trnfAtkEff.gameObject, 2.0f);
					if(m_trgtMon != null)
					{
						if(m_hero.Projectile != null)
						{
							Transform trnfProjectile = Instantiate(m_hero.Projectile, m_trnfChar.transform.Find("pos_bullet").position, transform.rotation) as Transform;
							CProjectile clsProjectile = trnfProjectile.GetComponent<CProjectile>();
							clsProjectile.Shooter = "P";
							// Projectiles are marked as player shots and pushed along the facing
							// direction with a force of 100.
							trnfProjectile.rigidbody.AddForce(transform.forward*100.0f);
						}
					}
					else
					{
						// Without a target the swing is wasted: the effect is removed and the
						// player resumes or waits.
						if(m_trnfAtkEff != null)
						{
							Destroy(m_trnfAtkEff.gameObject);
						}
						if(!m_bDead)
						{
							if(AutoPlay)
							{
								StartCoroutine("GoNext");
							}
							else
							{
								IsAttack = false;
								m_animator.SetBool("IsAttack", IsAttack);
								StartCoroutine("IsFinish");
							}
						}
					}
				}
			}
			break;
		case 2:
			if(m_bDead||tag!="Player")
				return;
			if(m_hero.SelectedSkillIndex > -1)
			{
				if(m_trnfAtkEff != null)
				{
					Destroy(m_trnfAtkEff.gameObject);
				}
				if(m_hero.SkillEffect != null)
				{
					trnfEffect = Instantiate(m_hero.SkillEffect, transform.position, transform.rotation) as Transform;
					trnfEffect.parent = m_trnfCharEff;
					Destroy(trnfEffect.gameObject, 3.0f);
				}
			}
			break;
		}
	}
	
	/// <summary>
	/// "dmg" clears the damage state. "skill" puts SelectedSkillIndex back to -1 so that a new
	/// skill can be accepted, then continues the fight if the skill target is still tagged Monster
	/// and stops attacking otherwise.
	/// </summary>
	public override void AnimationEndHandler(string sAni)
	{
		switch(sAni)
		{
		case "atk":
			break;
		case "dmg":
			m_bDamage = false;
			m_animator.SetBool("IsDamage", m_bDamage);
			break;
		case "skill":
			if(AutoPlay)
			{
				if(!m_bFinish)
				{
					IsMove = true;
					m_animator.SetBool("IsMove", IsMove);
				}
			}
			
			m_hero.SelectedSkillIndex = -1;
			m_animator.SetInteger("SkillIdx", m_hero.SelectedSkillIndex);
			m_bSkill = false;
			if(m_trgtSkMon != null && m_trgtSkMon.tag=="Monster")
			{
				if(AutoPlay)
				{
					StartCoroutine("GoNext");
				}
				else
				{
					StartCoroutine("IsFinish");
				}
			}
			else
			{
				m_trgtSkMon = null;
				StopAttack();
			}
			break;
		}
	}
	
	/// <summary>
	/// Each press raises CriticalCount and the critical gauge, and the ready effect shows only at a
	/// full gauge; this happens before the dim check, so dim presses count too. The button's sprite
	/// then decides the action: dim does nothing, "001_change" swaps characters, a ready skill is
	/// used, or a plain attack is made in manual play.
	/// </summary>
	public void OneButtonClickHandler()
	{
		if(!m_bFinish&&!m_bDead)
		{
			CGameProxy.Instance.CriticalCount++;
			m_uiSprtCrt.fillAmount = CGameProxy.Instance.CriticalCountRatio;
			if(m_uiSprtCrt.fillAmount == 1f)
			{
				if(!m_uiSprtCrt.transform.parent.Find("GameCrt_FX_ready").gameObject.activeSelf)
					m_uiSprtCrt.transform.parent.Find("GameCrt_FX_ready").gameObject.SetActive(true);
			}
			else
				m_uiSprtCrt.transform.parent.Find("GameCrt_FX_ready").gameObject.SetActive(false);
			
			UIButton uiOnBtn = UIEventTrigger.current.GetComponent<UIButton>();
			if(uiOnBtn.normalSprite == "001_attack_dim")
				return;
			
			if(uiOnBtn.normalSprite == "001_change")
			{
				ChangeCharactersButton();
			}
			else if(m_hero.SkillSeqList.Count==0)
			{
				if(!AutoPlay)
				{
					if(m_trnfAtkBtn.GetComponent<UIButton>().isEnabled)
					{
						Attack();
					}
				}
			}
			else
			{
				UseAutoSkill(m_hero.SkillSeqList[0]);
			}
		}
	}
	
	/// <summary>
	/// With true, the one-button shows the change sprite from the UISkill001 atlas. With false, it
	/// is only restored through DisplayOneButton when it currently shows that change sprite. Both
	/// do nothing once the player is finished or dead.
	/// </summary>
	private void DisplayChangeOneButton(bool bShow)
	{
		if(!m_bFinish&&!m_bDead)
		{
			if(bShow)
			{
				m_uiOnButton.transform.Find("Background").GetComponent<UISprite>().atlas = m_bundleUIChar.Load("UISkill001", typeof(UIAtlas)) as UIAtlas;
				m_uiOnButton.normalSprite = "001_change";
				m_uiOnButton.pressedSprite = "001_change";
				m_uiOnButton.hoverSprite = "001_change";
				m_uiOnButton.disabledSprite = "001_change";
			}
			else
			{
				if(m_uiOnButton.normalSprite == "001_change")
				{
					m_uiOnButton.normalSprite = string.Empty;
					DisplayOneButton();
				}
			}
		}
	}
	#endregion
}
