/*
 * Sets up the player for a free-mode stage when the scene starts. It loads effect prefabs and
 * sound clips from asset bundles, works out each of the three heroes' attribute bonus, spawns the
 * current hero's model under this object, and binds every HUD control to that hero's saved state.
 * Cooldowns, buffs, active-item effects and poison or blood debuffs held in the hero objects and
 * CGameProxy are resumed by restarting their effects and coroutines for the time they have left.
 * The order matters: m_hero must be chosen before the model and UI are built, and m_trnfChar must
 * exist before any effect is parented to it.
 */
using System;
using LitJson;
using UnityEngine;


public partial class CFreePlayer : CCharacter
{
	void Start()
	{
		// A SOUND setting of "N" turns off this object's AudioSource, so the clips loaded below
		// can still be assigned but produce no sound through it.
		if(CGameProxy.Instance.SOUND == "N")
		{
			((AudioSource)audio).enabled = false;
		}
		
		// Every later UI lookup is a path relative to this root, so it must be found before
		// anything else.
		m_trnfUIRoot = GameObject.Find("UI Root").transform;
		camUI = m_trnfUIRoot.Find("Camera").GetComponent<Camera>();
		
		m_stgCtrl = GameObject.Find("Stage").GetComponent<CFreeStageController>(); 

		// Both bundles are fetched from CGameProxy and must already be loaded; the Load calls
		// below would fail on a null bundle.
		m_bundleEffs 			= CGameProxy.Instance.GetAssetBundle("Effects001.unity3d"); 
		m_bundleSnds 			= CGameProxy.Instance.GetAssetBundle("Sounds001.unity3d"); 
		
		// These are prefabs, not scene objects; other methods instantiate them when an effect or
		// damage text is needed.
		m_trnfRunEffPrf 		= m_bundleEffs.Load("rpmfx_run"					, typeof(Transform)) as Transform;
		m_trnfTargetPointerPrf 	= m_bundleEffs.Load("rpmfx_crystal_point"		, typeof(Transform)) as Transform;
		m_trnfMonSelPrf 		= m_bundleEffs.Load("rpmfx_target_mob"			, typeof(Transform)) as Transform;
		m_trnfHpBarPrf 			= m_bundleEffs.Load("HpBarGreen"				, typeof(Transform)) as Transform;
		m_trnfDmgPrf  			= m_bundleEffs.Load("DmgPlayer"					, typeof(Transform)) as Transform;
		m_trnfTxtPrf  			= m_bundleEffs.Load("DmgText"					, typeof(Transform)) as Transform;
		m_trnfDebffEff  		= m_bundleEffs.Load("rpmfx_debuff_stun"			, typeof(Transform)) as Transform;
		m_trnfFvrEffPrf			= m_bundleEffs.Load("rpmfx_buff_treasure01"		, typeof(Transform)) as Transform;
		m_trnfActPrf			= m_bundleEffs.Load("rpmfx_active_cast"			, typeof(Transform)) as Transform;
		m_trnfHealPrf  			= m_bundleEffs.Load("DmgHeal"					, typeof(Transform)) as Transform;
		m_trnfCrtPrf  			= m_bundleEffs.Load("GameCrt_FX_fire"			, typeof(Transform)) as Transform;
		m_trnfOnePrf  			= m_bundleEffs.Load("main_sk_fx_fire"			, typeof(Transform)) as Transform;
		m_trnfCrtTxtPrf 		= m_bundleEffs.Load("TxtCritical"				, typeof(Transform)) as Transform;
		m_trnfChgEffPrf			= m_bundleEffs.Load("Ch_change_FX_00"			, typeof(Transform)) as Transform;
		m_trnfWingEff1			= m_bundleEffs.Load("rpmfx_seven_wing_yellow1"			, typeof(Transform)) as Transform;
		m_trnfWingEff2			= m_bundleEffs.Load("rpmfx_seven_wing_yellow2"			, typeof(Transform)) as Transform;
		m_trnfWingBuffEff		= m_bundleEffs.Load("rpmfx_buff_wing"			, typeof(Transform)) as Transform;
		m_trnfSevCharge 		= m_bundleEffs.Load("Seven_sk_fx_light"			, typeof(Transform)) as Transform;
		m_trnfSevClick 			= m_bundleEffs.Load("Seven_sk_fx_light_expset"	, typeof(Transform)) as Transform;

		// The two wing effects are the exception: each field is overwritten with a single hidden
		// instance, so later code can switch it on and off instead of spawning it again.
		m_trnfWingEff1 = Instantiate(m_trnfWingEff1,Vector3.zero,Quaternion.identity) as Transform;
		m_trnfWingEff1.gameObject.SetActive(false);
		m_trnfWingEff2 = Instantiate(m_trnfWingEff2,Vector3.zero,Quaternion.identity) as Transform;
		m_trnfWingEff2.gameObject.SetActive(false);

		// Slot 0 is the portrait of the active hero; slots 1 and 2 become the switch buttons for
		// SecondHeroIndex and ThirdHeroIndex further down.
		m_charImgList.Add(m_trnfUIRoot.Find("Panel/Char1"));
		m_charImgList.Add(m_trnfUIRoot.Find("Panel/Char2"));
		m_charImgList.Add(m_trnfUIRoot.Find("Panel/Char3"));
		
		m_trnfMinus = m_trnfUIRoot.Find("Panel/ActiveItem/Price");
		
		m_uiSprtCrt 			= m_trnfUIRoot.Find("Panel/GageCrt/Gage").GetComponent<UISprite>();
		// The critical gauge fill comes from CGameProxy, so its progress carries over from one
		// scene to the next.
		m_uiSprtCrt.fillAmount  = CGameProxy.Instance.CriticalCountRatio;
		
		m_auCharChg		= m_bundleSnds.Load("effect_01_change" 					, typeof(AudioClip)) as AudioClip;		// 캐릭터 바뀔 때
		m_auReviv		= m_bundleSnds.Load("001_dg_countinue_001" 				, typeof(AudioClip)) as AudioClip;		// 캐릭터 부활할 때
		m_auCrt			= m_bundleSnds.Load("001_dg_critical_001"				, typeof(AudioClip)) as AudioClip;		// 크리티컬 공격할 때
		m_auLvlUp		= m_bundleSnds.Load("001_dg_levelup_001"				, typeof(AudioClip)) as AudioClip;		// 캐릭터 레벨 업할 때
		m_auHrry		= m_bundleSnds.Load("001_dg_hurryup_001"				, typeof(AudioClip)) as AudioClip;		// 필드몹 클리어, 보스 나오기 5초 전 남음
		m_auHpDn		= m_bundleSnds.Load("001_dg_hpdown_001"					, typeof(AudioClip)) as AudioClip;		// 체력 30% 이하일 때 또는 몬스터 어택버프 사용될 때
		m_auGetGold		= m_bundleSnds.Load("001_dg_goldget_003"				, typeof(AudioClip)) as AudioClip;		// 게임 중에 개인 재화 획득(골드 주머니 먹을 때)
		m_auPrtOpen		= m_bundleSnds.Load("001_dg_potalopen_001"				, typeof(AudioClip)) as AudioClip;		// 보스 포탈 등장할 때
		m_auWarn		= m_bundleSnds.Load("001_dg_warning_001"				, typeof(AudioClip)) as AudioClip;		// 보스 나오기 5초 전 ~ 까지 남음
		// This loads the same clip as m_auReviv, so using an active item sounds the same as a
		// revive.
		m_auActive		= m_bundleSnds.Load("001_dg_countinue_001"				, typeof(AudioClip)) as AudioClip;		// 액티브 아이템 사용할 때(HP 회복, 공격력, 방어력, 이속, 의지력 증감)
		m_auSmmn		= m_bundleSnds.Load("001_dg_call_001"					, typeof(AudioClip)) as AudioClip;		// 용병 소환할 때
		m_auDrpJwl		= m_bundleSnds.Load("001_dg_jeweldrop_001"				, typeof(AudioClip)) as AudioClip;		// 보스 처치 후 보석 획득할 때
		m_auDrpKey		= m_bundleSnds.Load("001_dg_keydrop_001"				, typeof(AudioClip)) as AudioClip;		// 보스 처치 후 시크릿 피스 드랍할 때
		m_auMon			= m_bundleSnds.Load("001_mon_beattack_001"				, typeof(AudioClip)) as AudioClip;		// 캐릭터가 맞았을 때
		
		m_uiOnButton			= m_trnfUIRoot.Find("Panel/SkillFrame/One").GetComponent<UIButton>();
		// The handler is added to the UIEventTrigger's onClick, while m_uiOnButton keeps the
		// UIButton of the same object.
		EventDelegate.Add(m_trnfUIRoot.Find("Panel/SkillFrame/One").GetComponent<UIEventTrigger>().onClick,OneButtonClickHandler);
		
		m_bundleUIChar = CGameProxy.Instance.GetAssetBundle("UICharacters.unity3d"); 
		
		// Computes each hero's attribute bonus from the two other slots: +5 points for each slot
		// with the same attribute, +10 for each slot whose attribute equals (own + 4) % 5. For
		// example, attributes 2, 2, 1 give hero 0 a bonus of 5 + 10 = 15.
		for(int i = 0 ; i < 3 ; i++ )
		{
			int j = 0;
			
			for(int k = 0 ; k < 2 ; k++ )
			{
				// With k = 0 and k = 1 this visits the other two slots and wraps around: i = 2
				// checks slots 0 and 1.
				int findIdxer = (i + (k+1)) % 3; 
				if(m_arrHero[findIdxer] != null)
				{
					// Only the other slot is null-checked; m_arrHero[i] is read directly, so all
					// three slots need a hero here.
					if(m_arrHero[i].AttributeType == m_arrHero[findIdxer].AttributeType)
					{
						j+=5;
					}
					else if(((m_arrHero[i].AttributeType + 4) % 5) == m_arrHero[findIdxer].AttributeType)
					{
						j+=10;
					}
				}	
			}
			
			// Dividing by 100f turns points into a fraction, so 15 becomes 0.15; the portrait
			// label multiplies it back by 100 to show a percent.
			m_arrHero[i].FiveElemBuff = j /100f;
		}
		
		// CurrentHeroIndex picks the hero that plays now, and Init runs before any of its values
		// are read below.
		m_hero = m_arrHero[CGameProxy.Instance.CurrentHeroIndex];
		m_hero.Init();
		
		// The model is parented to this object, so it follows the NavMeshAgent and
		// CharacterController that move this transform.
		m_trnfChar = Instantiate(
			m_hero.CharacterPrefab, 
			this.transform.position,
			Quaternion.identity
		) as Transform;
		
		m_trnfChar.parent = this.transform; 
		m_trnfChar.Rotate(new Vector3(0,0,0));
		m_trnfChar.gameObject.AddComponent<CAnimationEvent>();
		// The effect anchor and the model are the same transform.
		m_trnfCharEff = m_trnfChar;
		
		m_animator = (m_trnfChar.GetComponent<Animator>());		
		
		// The state path hashes are computed once here so the Animator's current state can be
		// compared against them cheaply later.
		m_nAtkState = Animator.StringToHash("Base Layer.Attack01");
		m_nMvState = Animator.StringToHash("Base Layer.Run");
		
		BoxCollider col = m_trnfChar.GetComponent<BoxCollider>();
		// A height of 3 with its centre at 1.5 makes the hit box reach from local y 0 up to y 3,
		// whatever height the prefab had.
		col.size = new Vector3(col.size.x, 3.0f, col.size.z);
		col.center = new Vector3(col.center.x, 1.5f, col.center.z);
        
		// The HP bar is placed 0.5 units above the model's "pos_top" child at this object's x and
		// z. It is not parented, so it does not move with the player on its own.
		m_trnfHpBar = Instantiate(
			m_trnfHpBarPrf, 
			new Vector3(
				this.transform.position.x, 
				m_trnfChar.Find("pos_top").position.y + 0.5f,
				this.transform.position.z ),
			Quaternion.identity
		) as Transform;
		
		m_trnfHpBar.localEulerAngles	= new Vector3(49.96f,0f,0f);
		UISlider uiSprtHpBar 			= m_trnfHpBar.Find("Progress Bar").GetComponent<UISlider>();
		uiSprtHpBar.value				= m_hero.CurrentHealthRatio;
		
		// A value of -1 means no skill is selected; the same value is passed to the Animator's
		// SkillIdx further down.
		m_hero.SelectedSkillIndex = -1;
		m_charSkillList.Clear();
		
		// There are three button slots, and only the first SkillList.Count of them are shown and
		// added. This keeps an m_charSkillList index equal to the hero's skill index.
		for(int i = 0 ; i < 3 ; i++)
		{
			Transform _Trans = m_trnfUIRoot.Find("Panel/SkillButton" + (i + 1));
			
			if(i < m_hero.SkillList.Count)
			{
				m_charSkillList.Add(_Trans);
				_Trans.gameObject.SetActive(true);
			}
			else
			{
				_Trans.gameObject.SetActive(false);
			}
		}
		
		UISprite uiSprtAtk = m_trnfUIRoot.Find("Panel/Attack/Background").GetComponent<UISprite>();
		uiSprtAtk.atlas = m_bundleUIChar.Load("UISkill001", typeof(UIAtlas)) as UIAtlas;
		uiSprtAtk.spriteName = "001_attack";
		
		m_trnfActSkill = m_trnfUIRoot.Find("Panel/ActiveItem");
		
		// The "0#" format pads the code to two digits, so code 5 becomes "act05" and 12 becomes
		// "act12"; all five button states use the same sprite.
		ChangeActiveItemSprites(
			m_trnfActSkill.GetComponent<UIButton>(), 
			"act"+m_hero.ActiveItemCode.ToString("0#")
			,"act"+m_hero.ActiveItemCode.ToString("0#")
			,"act"+m_hero.ActiveItemCode.ToString("0#")
			,"act"+m_hero.ActiveItemCode.ToString("0#")
			,"act"+m_hero.ActiveItemCode.ToString("0#")
		);

		EventDelegate.Add(m_trnfActSkill.GetComponent<UIButton>().onClick,UseActiveItem);
		
		// Cool time counts up to the cooldown. With a cooldown of 30 and 12.4 elapsed, the label
		// shows 30 - 12 = 18 and the dark overlay fills 1 - 12.4/30 ≈ 0.59, while the button stays
		// disabled.
		if(m_hero.ActiveItemCoolTime < m_hero.ActiveItemCooldownTime)
		{
			UIButton uibtnAct 				= m_trnfActSkill.GetComponent<UIButton>();
			UISprite uiSprtActBgOff			= m_trnfActSkill.Find("BackgroundOff").GetComponent<UISprite>();
			UILabel uiLblActTimer			= m_trnfActSkill.Find("Label").GetComponent<UILabel>();
			uiLblActTimer.text 				= (m_hero.ActiveItemCooldownTime - (Mathf.Floor(m_hero.ActiveItemCoolTime))).ToString();
			uiSprtActBgOff.fillAmount 		= 1 -(m_hero.ActiveItemCoolTime / m_hero.ActiveItemCooldownTime);
			uibtnAct.isEnabled 				= false;

			CActiveItemVO _Tmpvo = CGameProxy.Instance.GetActiveItem(m_hero.ActiveItemCode);
			
			// The item's effect is brought back only if it was still running. With SkillTime 10
			// and 4 seconds elapsed, each case restores it and schedules ResetActiveItem in 6
			// seconds.
			if(_Tmpvo.SkillTime > 0 && m_hero.ActiveItemCoolTime < _Tmpvo.SkillTime)
			{
				switch(_Tmpvo.Effect)
				{
					case "A":
						m_trnfActEff 	= Instantiate(
							_Tmpvo.ActiveEffect, 
							this.transform.position,
							this.transform.rotation
						) as Transform;
						m_trnfActEff.parent = m_trnfChar;
						m_hero.ActiveAttack  	= _Tmpvo.Value;
						
						// Starting the coroutine by name is the form Unity needs for a later
						// StopCoroutine with the same string.
						StartCoroutine("ResetActiveItem",_Tmpvo.SkillTime - m_hero.ActiveItemCoolTime);
						break;
					case "D":
						m_trnfActEff 	= Instantiate(
							_Tmpvo.ActiveEffect, 
							m_trnfChar.Find("pos_middle").position,
							this.transform.rotation
						) as Transform;
						// The defence effect sits on the model's "pos_middle" child, while the
						// other cases attach to the model root.
						m_trnfActEff.parent = m_trnfChar.Find("pos_middle");
						m_hero.ActiveDefence = _Tmpvo.Value;
						
						StartCoroutine("ResetActiveItem",_Tmpvo.SkillTime - m_hero.ActiveItemCoolTime);
						break;
					case "P":
						m_trnfActEff 	= Instantiate(
							_Tmpvo.ActiveEffect, 
							this.transform.position,
							this.transform.rotation
						) as Transform;
						m_trnfActEff.parent = m_trnfChar;
						m_hero.ActiveAttackSpeed = _Tmpvo.Value;
						
						StartCoroutine("ResetActiveItem",_Tmpvo.SkillTime - m_hero.ActiveItemCoolTime);
						break;	
					case "C":
						m_trnfActEff 	= Instantiate(
							_Tmpvo.ActiveEffect, 
							this.transform.position,
							this.transform.rotation
						) as Transform;
						m_trnfActEff.parent = m_trnfChar;
						m_hero.ActiveCritical = _Tmpvo.Value;
						
						StartCoroutine("ResetActiveItem",_Tmpvo.SkillTime - m_hero.ActiveItemCoolTime);
						break;
					case "M":
						// The "M" item writes no hero stat; it sets m_bNoDmg on this player
						// instead.
						m_bNoDmg 		= true;
						m_trnfActEff 	= Instantiate(
							_Tmpvo.ActiveEffect, 
							this.transform.position,
							this.transform.rotation
						) as Transform;
						m_trnfActEff.parent = m_trnfChar;
						
						StartCoroutine("ResetActiveItem",_Tmpvo.SkillTime - m_hero.ActiveItemCoolTime);
						break;
				}
			}
		}
		
		Transform transBtnSeven = m_trnfUIRoot.Find("Panel/SevenSkill");
		EventDelegate.Add(transBtnSeven.GetComponent<UIButton>().onClick,SetWing);
		
		m_uiSprtSev 			= transBtnSeven.Find("BackgroundBg").GetComponent<UISprite>();
		// The Seven button's background is a filled sprite drawn inverted, with a fill equal to
		// BuffGauge.
		m_uiSprtSev.type 		= UISprite.Type.Filled;
		m_uiSprtSev.fillAmount 	= m_hero.BuffGauge;
		m_uiSprtSev.invert 		= true;
		
		// The charge effect is instantiated under the button, replacing the prefab reference in
		// the field. A render queue of 3500 puts it after Unity's default transparent queue of
		// 3000, so it draws over ordinary transparent materials.
		m_trnfSevCharge= Instantiate(m_trnfSevCharge,transBtnSeven.position,Quaternion.identity) as Transform;
		m_trnfSevCharge.parent 	= transBtnSeven;
		m_trnfSevCharge.localScale = new Vector3(100f,100f,100f);
		m_trnfSevCharge.gameObject.SetActive(false);
		m_trnfSevCharge.GetComponent<ParticleRenderer>().material.renderQueue = 3500;
		
		// The charge effect appears only when the gauge is full (BuffGauge of at least 1).
		if(m_hero.BuffGauge >= 1)
		{
			m_trnfSevCharge.gameObject.SetActive(true);
		}

		// The button exists only for heroes whose MaxEnchant is exactly 7. If the wing was already
		// in use, SetWing is applied again right away, which relies on the wing instances created
		// earlier.
		if(m_hero.MaxEnchant != 7)
		{
			transBtnSeven.gameObject.SetActive(false);
		}
		else if(m_hero.SevenSkillUse)
		{
			SetWing();
		}
		
		// SkillSeqList is rebuilt from scratch. A skill index is added only if the skill is not
		// cooling down, and a heal skill is added only if healing would not push HP past its
		// maximum.
		m_hero.SkillSeqList.Clear();
		for(int i = 0 ; i < m_charSkillList.Count ; i++)
		{
			UIButton uibtnSkill = m_charSkillList[i].gameObject.GetComponent<UIButton>();

			ChangeUIImageButtonSprites(uibtnSkill,
			                           m_hero.GetSkillImageByIndex(i),
			                           m_hero.GetSkillImageByIndex(i),
			                           m_hero.GetSkillImageByIndex(i),
			                           m_hero.GetSkillImageByIndex(i),
			                           m_hero.GetSkillImageByIndex(i));
			
			UIButton btnSkill = m_charSkillList[i].GetComponent<UIButton>();
			EventDelegate.Add(btnSkill.onClick,UseSkillHandler);
			// Skill cooldowns are resumed the same way as the active item: the label shows the
			// whole seconds left, the overlay fills by the fraction remaining, and the button is
			// disabled.
			if(m_hero.GetSkillCoolTimeByIndex(i) < m_hero.GetSkillCoolDownTimeByIndex(i))
			{
				UILabel uiLblSkillTimer			 = m_charSkillList[i].Find("Label").GetComponent<UILabel>();
				uiLblSkillTimer.text 			 = (m_hero.GetSkillCoolDownTimeByIndex(i) - (Mathf.Floor(m_hero.GetSkillCoolTimeByIndex(i)))).ToString();
				UISprite uiSprtSkillBgOff		 = m_charSkillList[i].Find("BackgroundOff").GetComponent<UISprite>();
				uiSprtSkillBgOff.fillAmount		 = 1 - (m_hero.GetSkillCoolTimeByIndex(i) / m_hero.GetSkillCoolDownTimeByIndex(i));
				uibtnSkill.isEnabled = false;
				
				// For a buff skill ("B"), the stat code D, A, S or C chooses which hero buff field
				// is checked. A buff whose effect time has already passed is set to 0, so it does
				// not stay active after a scene change.
				if(m_hero.GetSkillTypeByIndex(i) == "B")
				{
					Transform trnfEff = null;
					switch(m_hero.GetStatByIndex(i))
					{
					case "D":
						if(m_hero.BuffDefence > 0)  // 중복되지 않도록.
						{
							if(m_hero.GetSkillCoolTimeByIndex(i) < m_hero.GetEffectTimeByIndex(i)  )
							{
								trnfEff = Instantiate(
									m_hero.GetSkillEffectByIndex(i), 
									m_trnfChar.Find("pos_middle").position,
									this.transform.rotation
								) as Transform;
								trnfEff.parent = m_trnfChar.Find("pos_middle");
								// The respawned effect is destroyed after only the time the buff
								// had left, not after its full duration.
								Destroy(trnfEff.gameObject, m_hero.GetEffectTimeByIndex(i) - m_hero.GetSkillCoolTimeByIndex(i));
							}
							else
							{
								m_hero.BuffDefence = 0;
							}
						}
						else
						{
							m_hero.BuffDefence = 0;
						}
						break;
					case "A":
						if(m_hero.BuffAttack > 0)  // 중복되지 않도록.
						{
							if(m_hero.GetSkillCoolTimeByIndex(i) < m_hero.GetEffectTimeByIndex(i) )
							{
								trnfEff = Instantiate(
									m_hero.GetSkillEffectByIndex(i), 
									this.transform.position,
									this.transform.rotation
								) as Transform;
								trnfEff.parent = m_trnfChar;
								Destroy(trnfEff.gameObject, m_hero.GetEffectTimeByIndex(i) - m_hero.GetSkillCoolTimeByIndex(i));
							}
							else
							{
								m_hero.BuffAttack = 0;
							}
						}
						else
						{
							m_hero.BuffAttack = 0;
						}
						break;
					case "S":
						if(m_hero.BuffAttackSpeed > 0)  // 중복되지 않도록.
						{
							if(m_hero.GetSkillCoolTimeByIndex(i) < m_hero.GetEffectTimeByIndex(i)  )
							{
								trnfEff = Instantiate(
									m_hero.GetSkillEffectByIndex(i), 
									this.transform.position,
									this.transform.rotation
								) as Transform;
								trnfEff.parent = m_trnfChar;
								Destroy(trnfEff.gameObject, m_hero.GetEffectTimeByIndex(i) - m_hero.GetSkillCoolTimeByIndex(i));
							}
							else
							{
								m_hero.BuffAttackSpeed = 0;
							}
						}
						else
						{
							m_hero.BuffAttackSpeed = 0;
						}
						break;	
					case "C":
						if(m_hero.BuffCritical > 0)  // 중복되지 않도록.
						{
							if(m_hero.GetSkillCoolTimeByIndex(i) < m_hero.GetEffectTimeByIndex(i))
							{
								trnfEff = Instantiate(
									m_hero.GetSkillEffectByIndex(i), 
									this.transform.position,
									this.transform.rotation
								) as Transform;
								trnfEff.parent = m_trnfChar;
								Destroy(trnfEff.gameObject, m_hero.GetEffectTimeByIndex(i) - m_hero.GetSkillCoolTimeByIndex(i));
							}
							else
							{
								m_hero.BuffCritical = 0;
							}
						}
						else
						{
							m_hero.BuffCritical = 0;
						}
						break;
					}
					
					if(trnfEff != null)
					{
						// The remaining time is cast to int, so 7.8 seconds becomes 7. RemoveBuff
						// is scheduled only when an effect was actually respawned.
						StartCoroutine(RemoveBuff(m_hero.GetStatByIndex(i), (int)(m_hero.GetEffectTimeByIndex(i) - m_hero.GetSkillCoolTimeByIndex(i)) )  );
					}
				}
			}
			else if(m_hero.SkillList[i].skillType == "H") // HP 회복
			{
				// The heal amount is maximum HP times skillAttackPoint. With HealthPoint 1000 and
				// 0.3 it is 300, so at 800 current HP the total of 1100 is too high and the skill
				// is left out.
				float newHp = m_hero.HealthPoint * m_hero.SkillList[i].skillAttackPoint;
				
				if((m_hero.CurrentHealthPoint + newHp) <= m_hero.HealthPoint)  // 스킬을 이용했을 때에 초과 치유 돼서는 안된다.. 
				{
					m_hero.SkillSeqList.Add(i);
				}
			}
			else
			{
				m_hero.SkillSeqList.Add(i);
			}
		}
		
		m_uiToggle = m_trnfUIRoot.Find("Panel/Auto").GetComponent<UIToggle>();
		EventDelegate.Add(m_uiToggle.onChange,SetAutoHandler);
		// The toggle shows AutoPlay as it stands before the passive items below can set it.
		m_uiToggle.value = AutoPlay;
		m_uiToggle.enabled = false;
		
		if(AutoPlay) m_trnfUIRoot.Find("Panel/Auto/Auto_FX").gameObject.SetActive(true);
		
		//캐릭터 프레임 이미지 바인딩
		UISprite _uiImg = m_charImgList[0].Find("Background").GetComponent<UISprite>();
		// The atlas name uses the first three characters of ImageName, so an ImageName of "102_a"
		// loads "UICharacter102". A name shorter than three characters makes Substring throw.
		_uiImg.atlas = m_bundleUIChar.Load("UICharacter"+m_hero.ImageName.Substring(0,3), typeof(UIAtlas)) as UIAtlas;
		_uiImg.spriteName = m_hero.ImageName;
		// Renaming the portrait puts the slot number and HeroNo into the object's name.
		m_charImgList[0].name="Char1:"+m_hero.HeroNo;
		
		UILabel _uiLbl = m_charImgList[0].Find("Lvl").GetComponent<UILabel>();
		_uiLbl.text = "Lv"+m_hero.CurrentLevel;
	
		_uiImg = m_charImgList[0].Find("Frame/Attr").GetComponent<UISprite>();
		_uiImg.spriteName = "attr_"+m_hero.AttributeType;
		
		_uiLbl = m_charImgList[0].Find("Frame/Per").GetComponent<UILabel>();
		// AttributeColor is used as the format string, and {0} becomes the bonus as a percent
		// (0.15 gives "15%"). The value is read from slot 0 of m_arrHero.
		_uiLbl.text = String.Format( m_arrHero[0].AttributeColor, (m_arrHero[0].FiveElemBuff*100)+"%"  );
		
		UISlider uiSprtChar1HpBar 			= m_charImgList[0].Find("Progress Bar").GetComponent<UISlider>();
		uiSprtChar1HpBar.value				= m_hero.CurrentHealthRatio;
		
		UIButton uiChar2Btn = m_charImgList[1].GetComponent<UIButton>();
		ChangeUIImageButtonSprites(uiChar2Btn,
		                       	   m_arrHero[CGameProxy.Instance.SecondHeroIndex].ImageName,
			                       m_arrHero[CGameProxy.Instance.SecondHeroIndex].ImageName,
			                       m_arrHero[CGameProxy.Instance.SecondHeroIndex].ImageName,
			                       m_arrHero[CGameProxy.Instance.SecondHeroIndex].ImageName,
			                       m_arrHero[CGameProxy.Instance.SecondHeroIndex].ImageName);
		
		m_charImgList[1].name="Char2:" + m_arrHero[CGameProxy.Instance.SecondHeroIndex].HeroNo;
		
		UISlider uiSprtChar2HpBar 			= m_charImgList[1].Find("Progress Bar").GetComponent<UISlider>();
		uiSprtChar2HpBar.value				= m_arrHero[CGameProxy.Instance.SecondHeroIndex].CurrentHealthRatio;
		
		_uiImg = m_charImgList[1].Find("Frame/Attr").GetComponent<UISprite>();
		_uiImg.spriteName = "attr_"+m_arrHero[CGameProxy.Instance.SecondHeroIndex].AttributeType;
		
		// Each switch button stays disabled until its slot's entry in CGameProxy.coolTimes reaches
		// 30.
		if(CGameProxy.coolTimes[1] < 30f)
		{
			uiChar2Btn.isEnabled = false;
		}
		
		UIButton btnChar2 = m_charImgList[1].GetComponent<UIButton>();
		EventDelegate.Add(btnChar2.onClick,ChangeCharacterHandler);
		
		UIButton uiChar3Btn = m_charImgList[2].GetComponent<UIButton>();
		ChangeUIImageButtonSprites(uiChar3Btn,
		                       m_arrHero[CGameProxy.Instance.ThirdHeroIndex].ImageName,
			                       m_arrHero[CGameProxy.Instance.ThirdHeroIndex].ImageName,
			                       m_arrHero[CGameProxy.Instance.ThirdHeroIndex].ImageName,
			                       m_arrHero[CGameProxy.Instance.ThirdHeroIndex].ImageName,
			                       m_arrHero[CGameProxy.Instance.ThirdHeroIndex].ImageName);
		
		m_charImgList[2].name="Char3:" + m_arrHero[CGameProxy.Instance.ThirdHeroIndex].HeroNo;
		
		UISlider uiSprtChar3HpBar 			= m_charImgList[2].Find("Progress Bar").GetComponent<UISlider>();
		uiSprtChar3HpBar.value				= m_arrHero[CGameProxy.Instance.ThirdHeroIndex].CurrentHealthRatio;
		
		_uiImg = m_charImgList[2].Find("Frame/Attr").GetComponent<UISprite>();
		_uiImg.spriteName = "attr_"+m_arrHero[CGameProxy.Instance.ThirdHeroIndex].AttributeType;
		
		if(CGameProxy.coolTimes[2] < 30f)
		{
			uiChar3Btn.isEnabled = false;
		}
		
		UIButton btnChar3 = m_charImgList[2].GetComponent<UIButton>();
		EventDelegate.Add(btnChar3.onClick,ChangeCharacterHandler);
		
		m_navMeshAgent 			= GetComponent<NavMeshAgent>();
		m_navMeshAgent.radius 	= 0.2f;
		m_navMeshAgent.speed 	= m_hero.MoveSpeed;
		
		// Unity's CharacterController and NavMeshAgent keep their own notion of position, so both
		// are disabled before the teleport. They are re-enabled afterwards so they pick up the new
		// spot.
		CharacterController control = this.transform.GetComponent<CharacterController>();
		control.enabled = false;
		m_navMeshAgent.enabled	= false;
		
		this.transform.position = CGameProxy.Instance.SceneVO.InitPosition;
		control.enabled 		= true;
		m_navMeshAgent.enabled 	= true;
		
		// 첫 스테이지 일 때 골드 판매 체크를 위해 획득 전(초기) 골드 저장해 놔야하는 변수
		if(CGameProxy.Instance.CurrentStageIndex == 0)
		{
			CGameProxy.Instance.InitGold = CGameProxy.Instance.CurrentGold;
		}
		
		// SceneNo % 3 is mapped onto 1 to 3: scene 4 shows "field_mission_1", 5 shows "_2", and 6
		// gives 0, which is shown as "_3".
		m_trnfUIRoot.Find("Panel/Mission/Sprite").GetComponent<UISprite>().spriteName = "field_mission_"+ (CGameProxy.Instance.SceneVO.SceneNo % 3 == 0? 3:CGameProxy.Instance.SceneVO.SceneNo % 3);
		m_lblTimer = m_trnfUIRoot.Find("Panel/Timer/Label").GetComponent<UILabel>();
		m_trnfDanger = m_trnfUIRoot.Find("Panel/Danger");
		m_trnfChg = m_trnfUIRoot.Find("Panel/Change");
		m_trnfFever = m_trnfUIRoot.Find("Panel/Fever");
		m_trnfAtkBtn = m_trnfUIRoot.Find("Panel/Attack");

		m_animator.SetInteger("SkillIdx", m_hero.SelectedSkillIndex);

		for(int i = 0 ; i < CGameProxy.Instance.UseGoodsList.Count ; i ++)
		{
			CUseGoodsVO useGoodsVO = CGameProxy.Instance.UseGoodsList[i] as CUseGoodsVO;
			Transform useGoods= m_trnfUIRoot.Find("Panel/USE"+useGoodsVO.GoodsNo);
			
			// A goods entry without a matching "Panel/USE" object is skipped instead of failing.
			if(useGoods != null)
				useGoods.GetComponent<UISprite>().spriteName = "use"+useGoodsVO.GoodsNo;
		}
		
		
		// Four passive item slots are read, so FreePassiveItemList must hold at least four
		// entries. Slot 0 turns on AutoPlay, and slots 1 to 3 apply attack, defence and move speed
		// to all three heroes. An unused slot zeroes its stat, but an unused slot 0 leaves
		// AutoPlay as it was.
		for(int i = 0 ; i < 4 ; i++)
		{
			Transform _Trans = m_trnfUIRoot.Find("Panel/PI"+(i + 1));
			
			if(CGameProxy.Instance.FreePassiveItemList[i].IsUse)
			{
				_Trans.GetComponent<UISprite>().spriteName = "pi_"+(i + 1);
				
				switch(i)
				{
					case 0:
						AutoPlay = true;
						break;
					case 1:
						m_arrHero[0].PassiveAttack = CGameProxy.Instance.FreePassiveItemList[1].Value;
						m_arrHero[1].PassiveAttack = CGameProxy.Instance.FreePassiveItemList[1].Value;
						m_arrHero[2].PassiveAttack = CGameProxy.Instance.FreePassiveItemList[1].Value;
						
						break;
					case 2:
						m_arrHero[0].PassiveDefence = CGameProxy.Instance.FreePassiveItemList[2].Value;
						m_arrHero[1].PassiveDefence = CGameProxy.Instance.FreePassiveItemList[2].Value;
						m_arrHero[2].PassiveDefence = CGameProxy.Instance.FreePassiveItemList[2].Value;
						
						break;
					case 3:
						m_arrHero[0].PassiveMoveSpeed = CGameProxy.Instance.FreePassiveItemList[3].Value;
						m_arrHero[1].PassiveMoveSpeed = CGameProxy.Instance.FreePassiveItemList[3].Value;
						m_arrHero[2].PassiveMoveSpeed = CGameProxy.Instance.FreePassiveItemList[3].Value;
						
						break;
				}
			}
			else
			{
				_Trans.GetComponent<UISprite>().spriteName = "pi_"+(i + 1)+"_off";
				
				switch(i)
				{
					case 1:
						m_arrHero[0].PassiveAttack = 0;
						m_arrHero[1].PassiveAttack = 0;
						m_arrHero[2].PassiveAttack = 0;
						
						break;
					case 2:
						m_arrHero[0].PassiveDefence = 0;
						m_arrHero[1].PassiveDefence = 0;
						m_arrHero[2].PassiveDefence = 0;
						
						break;
					case 3:
						m_arrHero[0].PassiveMoveSpeed = 0;
						m_arrHero[1].PassiveMoveSpeed = 0;
						m_arrHero[2].PassiveMoveSpeed = 0;
						
						break;
				}
			}
		}
		
		// The manual attack button is shown only when play is not automatic, and this check
		// includes the effect of passive slot 0.
		if(AutoPlay)
		{
			SetAttackButton(false);
		}
		else
		{
			SetAttackButton(true);
		}
		
		if(CGameProxy.Instance.PoisonCount > 0)
		{
			// A pending poison or blood count gets its effect on the model and the coroutine that
			// handles it, so the debuff carries on in this scene.
			m_trnfPosn = Instantiate(m_bundleEffs.Load("rpmfx_debuff_poison",typeof(Transform)),this.transform.position, this.transform.rotation) as Transform;
			m_trnfPosn.parent = m_trnfChar;
			StartCoroutine("ProcessPoison");	
		}	
		
		if(CGameProxy.Instance.BloodCount > 0)
		{
			m_trnfBld = Instantiate(m_bundleEffs.Load("rpmfx_debuff_blood",typeof(Transform)),this.transform.position, this.transform.rotation) as Transform;
			m_trnfBld.parent = m_trnfChar;
			StartCoroutine("ProcessBlood");		
		}
		
		// The currencies are copied into the Temp fields, which the drop labels display. The
		// "#,##0" format shows 12345 as "12,345".
		CGameProxy.Instance.TempGold = CGameProxy.Instance.Gold;
		CGameProxy.Instance.TempJewel = CGameProxy.Instance.Jewel;
		CGameProxy.Instance.TempGdKey = CGameProxy.Instance.GoldKey;
		CGameProxy.Instance.TempSvKey = CGameProxy.Instance.SilverKey;
		CGameProxy.Instance.TempBrKey = CGameProxy.Instance.BronzeKey;
		
		m_uiLblDropGold = m_trnfUIRoot.Find("Panel/DropGold/Label").GetComponent<UILabel>(); 
		m_uiLblDropGold.text = CGameProxy.Instance.TempGold.ToString("#,##0");
		
		m_uiLblDropJewel= m_trnfUIRoot.Find("Panel/DropJewel/Label").GetComponent<UILabel>(); 
		m_uiLblDropJewel.text = CGameProxy.Instance.TempJewel.ToString("#,##0");
		
		// The direction is set only if it has not been set already.
		if(!m_bSetDir) SetDirection(false);
		
		// PlayAutoSkill runs only while passive slot 0 is in use.
		if(CGameProxy.Instance.FreePassiveItemList[0].IsUse) StartCoroutine("PlayAutoSkill");
		
		DisplayOneButton();
		
		Transform summonButton = m_trnfUIRoot.Find("Panel/SummonButton");
		// Summoning is enabled only when there are mercenaries and none is in use; when
		// IsUseMercenary is true, the button is disabled whatever SummonTime holds.
		if(CGameProxy.Instance.MercenaryList.Count == 0)
		{
			summonButton.GetComponent<UIButton>().enabled = false;
			summonButton.GetComponent<UIButton>().SetState(UIButtonColor.State.Disabled, true);
		}
		else
		{
			if(CGameProxy.Instance.IsUseMercenary)
			{
				if(CGameProxy.Instance.SummonTime >= 15f)
				{
					summonButton.GetComponent<UIButton>().enabled = false;
					summonButton.GetComponent<UIButton>().SetState(UIButtonColor.State.Disabled, true);
				}
				else
				{
					summonButton.GetComponent<UIButton>().enabled = false;
					summonButton.GetComponent<UIButton>().SetState(UIButtonColor.State.Disabled, true);
				}
			}
			else
			{
				summonButton.GetComponent<UIButton>().enabled = true;
				summonButton.GetComponent<UIButton>().SetState(UIButtonColor.State.Normal, true);
			}
		}
		
		StartPlayGameHandler();
		
		// 체력이 30% 이하일 때 빨간색 번쩍임
		if(!AutoPlay && m_hero.CurrentHealthRatio < 0.3f)
		{
			// The danger overlay is shown only during manual play, and the change prompt appears
			// only when GetNextCharacter reports another usable hero, that is, a result above -1.
			m_trnfDanger.gameObject.SetActive(true);

			if(GetNextCharacter() > -1)
			{
				m_trnfChg.gameObject.SetActive(true);
				DisplayChangeOneButton(true);
			}
			PlaySoundHandler(54);
		}

		// The mission display is updated last, after every other part of the HUD has been set up.
		DisplayMission();
	}
}
