/*
 * Sets up the active hero for a stage and rebuilds the battle UI around it. It reads and writes
 * shared game state held by CGameProxy.Instance. The method runs in a fixed order. On the first
 * stage only, it derives five-element buffs. It then picks and initialises m_hero, spawns its
 * model under this object, and binds the UI buttons to their handlers. Next it restores active
 * item, skill, seven-skill and buff timers from their saved elapsed times, and pushes passive item
 * values into all three heroes. Finally it moves the player to the stage spawn point and starts
 * the opening coroutines. Later steps need m_hero, m_trnfChar and m_charSkillList from earlier
 * ones, so the order matters.
 */
using UnityEngine;

public partial class CPlayer : CCharacter
{
	/// <summary>
	/// 현재 플레이어 캐릭터를 초기화한다.
	/// </summary>
	/// <param name="stgVO">Stage Game 객체 값</param>
	private void Init(CStageVO stgVO)
    {
        // 일시정지 버튼으로 타임 '0'이 됐을 경우 '1'로 변경해준다.
        if(Time.timeScale < 1) Time.timeScale = 1;

        // 공격버튼...
        m_uiOnButton = m_trnfUIRoot.Find("Panel/SkillFrame/One").GetComponent<UIButton>();
		EventDelegate.Add(m_trnfUIRoot.Find("Panel/SkillFrame/One").GetComponent<UIEventTrigger>().onClick, OneButtonClickHandler);
		
		// 첫 스테이지에서만 오행 버프 효과를 계산한다.
		if (CGameProxy.Instance.CurrentStageIndex == 0)
		{
			// Each of the three heroes gets a bonus from the other two party members. A null
			// neighbour adds nothing.
			for (int i = 0; i < 3; i++)
			{
				int buff = 0;
				
				for (int j = 0; j < 2; j++)
				{
					// For i = 2, j = 0 gives next = 0 and j = 1 gives next = 1. Each hero is
					// therefore compared with both of the others exactly once.
					int next = (i + (j + 1)) % 3;
					
					if (m_arrHero[next] != null)
					{
						if (m_arrHero[i].AttributeType == m_arrHero[next].AttributeType)
						{
							buff += 5; 
						}
						else if (((m_arrHero[i].AttributeType + 4) % 5) == m_arrHero[next].AttributeType)
						{
							// This adds 10 when the neighbour's attribute is one step below this
							// hero's in a cycle of five. For example, attribute 0 pairs with 4,
							// and attribute 3 pairs with 2.
							buff += 10; 
						}
					}
				}
				
				// The integer sum becomes a fraction. For example, one same-attribute neighbour
				// (5) plus one cycle neighbour (10) gives 15, stored as 0.15. The maximum is 20,
				// stored as 0.2.
				m_arrHero[i].FiveElemBuff = buff / 100f;
			}
		}
		
		// '히드라' 패시브 아이템을 장착했을 때 스킬 자동 실행
		// 이벤트 던전에서는 적용되지 않는다.
		if(!CGameProxy.Instance.IsEventDungeon && CGameProxy.Instance.PassiveItemList[0].IsUse) AutoPlay = true;
		
		// 현재 캐릭터 인덱스를 가져온다.
		m_hero = m_arrHero[CGameProxy.Instance.CurrentHeroIndex];
		
		// 캐릭터의 초기화 값을 설정한다.
		m_hero.Init();
		
		//3사람분 캐릭터 프리팹 사용. 
		m_trnfChar = Instantiate(m_hero.CharacterPrefab, transform.position, Quaternion.identity) as Transform;
		// Parenting the model to the player transform makes it move with the NavMeshAgent and
		// CharacterController on this object.
		m_trnfChar.parent = transform;
		m_trnfChar.Rotate(new Vector3(0,0,0));	//캐릭터 정면 돌리기.
		
		m_trnfChar.gameObject.AddComponent<CAnimationEvent>();
						
		// The effect anchor is the same transform as the model itself.
		m_trnfCharEff = m_trnfChar;

		m_animator = m_trnfChar.GetComponent<Animator>();
		
        // These are hashes of the full state paths. They are kept so the animator's current state
        // can be compared later without string lookups.
        m_nAtkState = Animator.StringToHash("Base Layer.Attack01");
        m_nMvState = Animator.StringToHash("Base Layer.Run");
		
		BoxCollider box = m_trnfChar.GetComponent<BoxCollider>();
		
		// Only the height and vertical centre are overridden. Width and depth stay as in the
		// prefab.
		box.size = new Vector3(box.size.x, 5f, box.size.z);
		box.center = new Vector3(box.center.x, 1.5f, box.center.z);
		
		// 캐릭터 HP 바 표시
		m_trnfHpBar = Instantiate(m_trnfHpBarPrf, new Vector3(transform.position.x, m_trnfChar.Find("pos_top").position.y + 0.5F, transform.position.z), Quaternion.identity) as Transform;
		
		UISlider uiSlider = m_trnfHpBar.Find("Progress Bar").GetComponent<UISlider>();
		
		// The slider takes a 0–1 ratio, so a hero at 300 of 1000 HP shows 0.3.
		uiSlider.value = m_hero.CurrentHealthRatio;
		
		// 스킬 버튼에 스킬 Transform을 등록하고 보이도록 설정한다.
		m_hero.SelectedSkillIndex = -1;
		// The list is rebuilt from scratch. Entry i always matches skill index i, which the setup
		// loop further down relies on.
		m_charSkillList.Clear(); //같은 캐릭터 변경했을 때 오류 사항
		for(int n = 0; n < 3; n++)
		{			
			Transform trnfSkillButton = m_trnfUIRoot.Find("Panel/SkillButton" + (n + 1));
			
			// A hero with two skills shows SkillButton1 and SkillButton2 and hides SkillButton3.
			if(n < m_hero.SkillList.Count)
			{
				m_charSkillList.Add(trnfSkillButton);
				trnfSkillButton.gameObject.SetActive(true);
			}
			else
			{
				trnfSkillButton.gameObject.SetActive(false);
			}
		}
		
		// 공격 버튼 이미지를 바꿔준다.
		UISprite uiSprtAttack = m_trnfUIRoot.Find("Panel/Attack/Background").GetComponent<UISprite>();
		// The atlas is loaded by name from the UI character bundle, and then a sprite from it is
		// selected.
		uiSprtAttack.atlas = m_bundleUIChar.Load("UISkill001", typeof(UIAtlas)) as UIAtlas;
		uiSprtAttack.spriteName = "001_attack";
		
		// 액티브 아이템 버튼 이미지를 바꿔준다.
		Transform trnfActItem = m_trnfUIRoot.Find("Panel/ActiveItem");
		UIButton uiActiveButton = trnfActItem.GetComponent<UIButton>();
		
		// All five button states use one sprite name. Code 3 formats as "act03" and code 12 as
		// "act12".
		ChangeActiveItemSprites(
				uiActiveButton, 
				"act" + m_hero.ActiveItemCode.ToString("0#"),
				"act" + m_hero.ActiveItemCode.ToString("0#"),
				"act" + m_hero.ActiveItemCode.ToString("0#"),
				"act" + m_hero.ActiveItemCode.ToString("0#"),
				"act" + m_hero.ActiveItemCode.ToString("0#"));
		
		// Clicking the active item button calls UseActiveItem.
		EventDelegate.Add(trnfActItem.GetComponent<UIButton>().onClick, UseActiveItem);
		
        // 액티브 스킬 쿨타임 재설정...
        if (m_hero.ActiveItemCoolTime < m_hero.ActiveItemCooldownTime)
        {
            UIButton uiButton = trnfActItem.GetComponent<UIButton>();
            UISprite uiSprt = trnfActItem.Find("BackgroundOff").GetComponent<UISprite>();
            UILabel uiLbl = trnfActItem.Find("Label").GetComponent<UILabel>();
            // ActiveItemCoolTime is elapsed time, so the label shows whole seconds left. With a
            // cooldown of 60 and 12.4 elapsed, it shows 48.
            uiLbl.text = (m_hero.ActiveItemCooldownTime - Mathf.Floor(m_hero.ActiveItemCoolTime)).ToString();
            // The dark overlay shrinks as time passes. With 12.4 of 60 elapsed, the fill is about
            // 0.79.
            uiSprt.fillAmount = 1.0f - (m_hero.ActiveItemCoolTime / m_hero.ActiveItemCooldownTime);
            uiButton.isEnabled = false;

            // 액티브 스킬 타입에 따른 버프 효과 시간 재설정..
            CActiveItemVO itemVO = CGameProxy.Instance.GetActiveItem(m_hero.ActiveItemCode);

            // The item's effect is still running if elapsed time is below SkillTime. With
            // SkillTime 10 and 4 elapsed, the visual and stat are restored and ResetActiveItem
            // runs after the remaining 6 seconds.
            if (itemVO.SkillTime > 0 && m_hero.ActiveItemCoolTime < itemVO.SkillTime)
            {
                // Only the codes A, D, P, C and M restore anything. Any other code leaves the buff
                // unapplied.
                switch (itemVO.Effect)
                {
                    case "A":
                        m_trnfActEff = Instantiate(itemVO.ActiveEffect, transform.position, transform.rotation) as Transform;
                        m_trnfActEff.parent = m_trnfChar;
                        m_hero.ActiveAttack = itemVO.Value;
                        // Starting the coroutine by name allows it to be stopped by name with
                        // StopCoroutine.
                        StartCoroutine("ResetActiveItem", itemVO.SkillTime - m_hero.ActiveItemCoolTime);
                        break;

                    case "D":
                        // The defence effect is anchored on the pos_middle child rather than the
                        // model root.
                        m_trnfActEff = Instantiate(itemVO.ActiveEffect, m_trnfChar.Find("pos_middle").position, transform.rotation) as Transform;
                        m_trnfActEff.parent = m_trnfChar.Find("pos_middle");
                        m_hero.ActiveDefence = itemVO.Value;
                        StartCoroutine("ResetActiveItem", itemVO.SkillTime - m_hero.ActiveItemCoolTime);
                        break;

                    case "P":
                        m_trnfActEff = Instantiate(itemVO.ActiveEffect, transform.position, transform.rotation) as Transform;
                        m_trnfActEff.parent = m_trnfChar;
                        m_hero.ActiveAttackSpeed = itemVO.Value;
                        StartCoroutine("ResetActiveItem", itemVO.SkillTime - m_hero.ActiveItemCoolTime);
                        break;
						
					case "C":
                        m_trnfActEff = Instantiate(itemVO.ActiveEffect, transform.position, transform.rotation) as Transform;
                        m_trnfActEff.parent = m_trnfChar;
                        m_hero.ActiveCritical = itemVO.Value;
                        StartCoroutine("ResetActiveItem", itemVO.SkillTime - m_hero.ActiveItemCoolTime);
                        break;

                    case "M":
                        // This code sets no stat value. It only raises the no-damage flag until
                        // ResetActiveItem runs.
                        m_bNoDmg = true;
                        m_trnfActEff = Instantiate(itemVO.ActiveEffect, transform.position, transform.rotation) as Transform;
                        m_trnfActEff.parent = m_trnfChar;
                        StartCoroutine("ResetActiveItem", itemVO.SkillTime - m_hero.ActiveItemCoolTime);
                        break;
                }
            }
        }
		
		// 7단계 스킬을 가져온다.
		Transform trnfSevSkill = m_trnfUIRoot.Find("Panel/SevenSkill");
		
		// Clicking the seven-skill button calls SetWing.
		EventDelegate.Add(trnfSevSkill.GetComponent<UIButton>().onClick, SetWing);
		
		m_uiSprtSev = trnfSevSkill.Find("BackgroundBg").GetComponent<UISprite>();
		// Filled mode makes fillAmount act as a gauge for BuffGauge.
		m_uiSprtSev.type = UISprite.Type.Filled;
		m_uiSprtSev.fillAmount = m_hero.BuffGauge;
		
		// 7단계 전용 버튼에서 ParticleRenderer를 추가한다.
		m_trnfSevCharge = Instantiate(m_trnfSevCharge, trnfSevSkill.position, Quaternion.identity) as Transform;
		m_trnfSevCharge.parent = trnfSevSkill;
		// The scale is 100 on each axis, relative to the UI button it is now parented to.
		m_trnfSevCharge.localScale = new Vector3(100.0f, 100.0f, 100.0f);
		m_trnfSevCharge.gameObject.SetActive(false);
		// Queue 3500 is above Unity's default transparent queue (3000), so these particles render
		// after materials in lower queues.
		m_trnfSevCharge.GetComponent<ParticleRenderer>().material.renderQueue = 3500;
		
		// The charge particles appear only once the gauge is full.
		if (m_hero.BuffGauge >= 1.0f)
		{
			m_trnfSevCharge.gameObject.SetActive(true);
		}
		
		// 7단계 스킬을 사용하지 않았으면 버튼을 허용하지 않는다.
		if (m_hero.MaxEnchant != 7)
		{
			// The button exists only when MaxEnchant is exactly 7.
			trnfSevSkill.gameObject.SetActive(false);
		}
		else if (m_hero.SevenSkillUse && m_hero.CoolTime < CGameProxy.Instance.PlayTime)
		{
			//7단계 스킬 진행중. 재접속 시 날개이펙트도 다시 실행.
			Transform trnfWingPos = FindChild(m_trnfChar, "pos_wing");
			
			Transform trnfSevenSkill = null;
			
			// Character type "1" uses the first wing effect and type "2" uses the second.
			if (m_hero.Character.type == "1")
			{
				trnfSevenSkill = m_trnfWingEff1;
			}
			else if (m_hero.Character.type == "2")
			{
				trnfSevenSkill = m_trnfWingEff2;
			}
			
			audio.PlayOneShot(m_bundleSnds.Load("001_skill_attack_002", typeof(AudioClip)) as AudioClip);
			trnfSevenSkill.gameObject.SetActive(true);
			trnfSevenSkill.position = trnfWingPos.position;
			trnfSevenSkill.rotation = trnfWingPos.rotation;
			// Parenting to pos_wing keeps the wings attached while the model animates.
			trnfSevenSkill.parent = trnfWingPos;
			
			m_bUseSevenSkill = true;
			
			// The wings are shown again, and StopSevenSkill ends the skill 10 seconds after this
			// restart.
			StartCoroutine("StopSevenSkill", 10.0f);
		}
		else if (m_hero.SevenSkillUse && m_hero.CoolTime > CGameProxy.Instance.PlayTime)
		{
			// When CoolTime is ahead of PlayTime, the skill is stopped at once with no wing
			// effect. When the two are equal, neither branch runs.
			StartCoroutine("StopSevenSkill", 0);
			m_bUseSevenSkill = true;
		}
		
		// 튜토리얼일 경우 7단계 스킬을 가린다.
		if (CGameProxy.Instance.Tutorial == "N")
		{
			// This runs after the MaxEnchant checks, so it hides the button even for a hero at
			// enchant 7.
			trnfSevSkill.gameObject.SetActive(false);
		}
		
		// 스킬의 코스트와 스틸사용에 따른 빈 칸 문제를 해결한다.
		m_hero.SkillSeqList.Clear();
		
		// Each shown skill is handled in one of two ways. A skill still cooling down gets a locked
		// button and may have its buff effect restored. A skill that is ready may be queued in
		// SkillSeqList.
		for (int i = 0; i < m_charSkillList.Count; i++)
		{
			// 스킬 아이콘 설정
			UIButton uiButton = m_charSkillList[i].gameObject.GetComponent<UIButton>();
			
			ChangeUIImageButtonSprites(uiButton, 
					    m_hero.GetSkillImageByIndex(i),
		                m_hero.GetSkillImageByIndex(i),
		                m_hero.GetSkillImageByIndex(i),
		                m_hero.GetSkillImageByIndex(i),
		                m_hero.GetSkillImageByIndex(i));
			
			UIButton uiSkill = m_charSkillList[i].GetComponent<UIButton>();
			// All skill buttons share one handler.
			EventDelegate.Add(uiSkill.onClick, UseSkillHandler);
			
				// 쿨 타임이 지나지 않았을 경우
				if(m_hero.GetSkillCoolTimeByIndex(i) < m_hero.GetSkillCoolDownTimeByIndex(i))
				{
					// 스킬 버튼 효과 설정
					UILabel uiLabel = m_charSkillList[i].Find("Label").GetComponent<UILabel>();
					// The same remaining-seconds formula is used as for the active item. A
					// cooldown of 8 with 3.6 elapsed shows 5.
					uiLabel.text = (m_hero.GetSkillCoolDownTimeByIndex(i) - Mathf.Floor(m_hero.GetSkillCoolTimeByIndex(i))).ToString();
					
					UISprite uiSprt = m_charSkillList[i].Find("BackgroundOff").GetComponent<UISprite>();
					uiSprt.fillAmount = 1.0f - (m_hero.GetSkillCoolTimeByIndex(i) / m_hero.GetSkillCoolDownTimeByIndex(i));
					
					// 스킬 버튼 잠금
					uiButton.isEnabled = false;
					
					// 버프기 지속시간
					if(m_hero.GetSkillTypeByIndex(i) == "B")
					{
						Transform trnfSkillEffect = null;
						
						// Stat codes D, A, S and C each map to one buff field. Any other code
						// restores no effect.
						switch (m_hero.GetStatByIndex(i))
						{
							case "D":
								if (m_hero.BuffDefence > 0.0f)
								{
									// The effect is recreated only while its time has not run out.
									// Otherwise the stored buff value is cleared so it no longer
									// applies.
									if (m_hero.GetSkillCoolTimeByIndex(i) < m_hero.GetEffectTimeByIndex(i))
									{
										trnfSkillEffect = Instantiate(m_hero.GetSkillEffectByIndex(i), m_trnfChar.Find("pos_middle").position, transform.rotation) as Transform;
										trnfSkillEffect.parent = m_trnfChar.Find("pos_middle");
										// The effect is destroyed after the remaining time. With
										// an effect time of 15 and 9 elapsed, that is 6 seconds.
										Destroy(trnfSkillEffect.gameObject, m_hero.GetEffectTimeByIndex(i) - m_hero.GetSkillCoolTimeByIndex(i));
									}
									else
									{
										m_hero.BuffDefence = 0.0f;
									}
								}
								else
								{
									m_hero.BuffDefence = 0.0f;
								}
								break;
							
							case "A":
								if (m_hero.BuffAttack > 0.0f)
								{
									if (m_hero.GetSkillCoolTimeByIndex(i) < m_hero.GetEffectTimeByIndex(i))
									{
										trnfSkillEffect = Instantiate(m_hero.GetSkillEffectByIndex(i), transform.position, transform.rotation) as Transform;
										trnfSkillEffect.parent = m_trnfChar;
										Destroy(trnfSkillEffect.gameObject, m_hero.GetEffectTimeByIndex(i) - m_hero.GetSkillCoolTimeByIndex(i));
									}
									else
									{
										m_hero.BuffAttack = 0.0f;
									}
								}
								else
								{
									m_hero.BuffAttack = 0.0f;
								}
								break;
								
							case "S":
								if (m_hero.BuffAttackSpeed > 0.0f)
								{
									if (m_hero.GetSkillCoolTimeByIndex(i) < m_hero.GetEffectTimeByIndex(i))
									{
										trnfSkillEffect = Instantiate(m_hero.GetSkillEffectByIndex(i), transform.position, transform.rotation) as Transform;
										trnfSkillEffect.parent = m_trnfChar;
										Destroy(trnfSkillEffect.gameObject, m_hero.GetEffectTimeByIndex(i) - m_hero.GetSkillCoolTimeByIndex(i));
									}
									else
									{
										m_hero.BuffAttackSpeed = 0.0f;
									}
								}
								else
								{
									m_hero.BuffAttackSpeed = 0.0f;
								}
								break;
							
							case "C":
								if (m_hero.BuffCritical > 0.0f)
								{
									if (m_hero.GetSkillCoolTimeByIndex(i) < m_hero.GetEffectTimeByIndex(i))
									{
										trnfSkillEffect = Instantiate(m_hero.GetSkillEffectByIndex(i), transform.position, transform.rotation) as Transform;
										trnfSkillEffect.parent = m_trnfChar;
										Destroy(trnfSkillEffect.gameObject, m_hero.GetEffectTimeByIndex(i) - m_hero.GetSkillCoolTimeByIndex(i));
									}
									else
									{
										m_hero.BuffCritical = 0.0f;
									}
								}
								else
								{
									m_hero.BuffCritical = 0.0f;
								}
								break;
						}
						
						// 버프 스킬이 적용 중일 때 남아있는 시간이 지나면 버프를 해제한다.
						if (trnfSkillEffect != null)
						{
							// The remaining time is truncated to whole seconds, so 5.7 becomes 5.
							// This coroutine is started from an enumerator, not by name.
							StartCoroutine(
								RemoveBuff(m_hero.GetStatByIndex(i), (int)(m_hero.GetEffectTimeByIndex(i) - m_hero.GetSkillCoolTimeByIndex(i)))
							);
						}
					}
				}
				else
				{
					// 힐 스킬은 회복량이 최대 체력을 넘지 않을 때만 순서에 넣는다.
					if(m_hero.SkillList[i].skillType == "H")
					{
						// The heal amount is a fraction of max HP. With max 1000 and factor 0.2,
						// the heal is 200. At 850 current HP the total would be 1050, so the skill
						// is skipped. At 800 it is exactly 1000, so the skill is added.
						float healPoint = m_hero.HealthPoint * m_hero.SkillList[i].skillAttackPoint;
						
						if((m_hero.CurrentHealthPoint + healPoint) <= m_hero.HealthPoint)
						{
							m_hero.SkillSeqList.Add(i);
						}
					}
					else
					{
						// Every ready non-heal skill is queued.
						m_hero.SkillSeqList.Add(i);
					}
				}
		}
		
		// 오토 스킬버튼 토글 셋팅.
		m_uiToggle = m_trnfUIRoot.Find("Panel/Auto").GetComponent<UIToggle>();
		
		// Toggle changes call SetAutoHandler.
		EventDelegate.Add(m_uiToggle.onChange, SetAutoHandler);
		
		//트토리얼이라면 오토 고정...
		if(CGameProxy.Instance.Tutorial == "N")
		{
			// When Tutorial is "N", auto play is forced on and the toggle is locked.
			AutoPlay = true;
			m_uiToggle.value = AutoPlay;
			m_uiToggle.enabled = false;
		}
		else
		{
			// The toggle also stays disabled here. It is re-enabled further down only when the
			// stage index is not 0.
			m_uiToggle.value = AutoPlay;
			//오토 사용 불가능....
			m_uiToggle.enabled = false;
		}
		
		if (AutoPlay)
		{
			// The Auto_FX child is switched on only when AutoPlay is true.
			m_trnfUIRoot.Find("Panel/Auto/Auto_FX").gameObject.SetActive(true);
		}
		
		// 미니맵 카메라를 컨트롤 한다.
		GameObject.FindWithTag("Minimap").camera.enabled = !AutoPlay;
		
		// 현재 캐릭터의 초기 배경 이미지를 설정한다.
		UISprite uiSprtChar = m_charImgList[0].Find("Background").GetComponent<UISprite>();
		// The atlas name uses the first three characters of ImageName, so ImageName must have at
		// least three characters. For example, "123xyz" loads "UICharacter123".
		uiSprtChar.atlas = m_bundleUIChar.Load("UICharacter" + m_hero.ImageName.Substring(0, 3), typeof(UIAtlas)) as UIAtlas;
		uiSprtChar.spriteName = m_hero.ImageName;
		
		// 현재 캐럭터의 초기 이름을 설정한다.
		m_charImgList[0].name = "Char1:" + m_hero.HeroNo;
		
		// 현재 캐럭터의 초기 레벨을 설정한다.
		m_charImgList[0].Find("Lvl").GetComponent<UILabel>().text = "Lv" + m_hero.CurrentLevel;
		
		// 현재 캐럭터의 오행 속성을 설정한다.
		m_charImgList[0].Find("Frame/Attr").GetComponent<UISprite>().spriteName = "attr_" + m_hero.AttributeType;
		// AttributeColor acts as the format string, and {0} receives the buff as a percent. A buff
		// of 0.15 gives "15%".
		m_charImgList[0].Find("Frame/Per").GetComponent<UILabel>().text = 
			string.Format(m_arrHero[0].AttributeColor, m_arrHero[0].FiveElemBuff *100 +"%");
		
		// 현재 캐럭터의 초기 체력바를 설정한다.
		UISlider uiSlider2 = m_charImgList[0].Find("Progress Bar").GetComponent<UISlider>();
		// The first portrait's health bar uses m_hero's ratio, the same value as the floating HP
		// bar.
		uiSlider2.value = m_hero.CurrentHealthRatio;
		
		// 2번째 캐릭터 이미지, 버튼 활성화
		//ImgList[0]는 이미 사용할 값이 있으니까 1번째를 쓸 것
		UIButton uiButton2 = m_charImgList[1].GetComponent<UIButton>();
		
		// Slot 1 shows the hero at SecondHeroIndex. Its object name "Char2:" + HeroNo carries the
		// hero number.
		ChangeUIImageButtonSprites(uiButton2, 
		                m_arrHero[CGameProxy.Instance.SecondHeroIndex].ImageName,
		                m_arrHero[CGameProxy.Instance.SecondHeroIndex].ImageName,
		                m_arrHero[CGameProxy.Instance.SecondHeroIndex].ImageName,
		                m_arrHero[CGameProxy.Instance.SecondHeroIndex].ImageName,
		                m_arrHero[CGameProxy.Instance.SecondHeroIndex].ImageName);
		
		// 2번째 캐럭터의 초기 이름을 설정한다.
		m_charImgList[1].name = "Char2:" + m_arrHero[CGameProxy.Instance.SecondHeroIndex].HeroNo;
		
		// 2번째 캐릭터의 오행 속성을 설정한다.
		m_charImgList[1].Find("Frame/Attr").GetComponent<UISprite>().spriteName = "attr_" + m_arrHero[CGameProxy.Instance.SecondHeroIndex].AttributeType;
		
		uiSlider2 = m_charImgList[1].Find("Progress Bar").GetComponent<UISlider>();
		// The slot's bar shows that hero's current health ratio.
		uiSlider2.value = m_arrHero[CGameProxy.Instance.SecondHeroIndex].CurrentHealthRatio;
		
		//30초가 지나지 않았으면 클릭을 막는다. 이 때에도 사망 등의 이벤트는 발생한다.
		if(CGameProxy.coolTimes[1] < 30.0f) uiButton2.isEnabled = false;
		
		// The second and third portraits share ChangeCharacterHandler.
		EventDelegate.Add(uiButton2.onClick, ChangeCharacterHandler);
		
		// 3번째 캐릭터 이미지, 버튼 활성화
		UIButton uiButton3 = m_charImgList[2].GetComponent<UIButton>();
		
		ChangeUIImageButtonSprites(uiButton3, 
		                m_arrHero[CGameProxy.Instance.ThirdHeroIndex].ImageName,
		                m_arrHero[CGameProxy.Instance.ThirdHeroIndex].ImageName,
		                m_arrHero[CGameProxy.Instance.ThirdHeroIndex].ImageName,
		                m_arrHero[CGameProxy.Instance.ThirdHeroIndex].ImageName,
		                m_arrHero[CGameProxy.Instance.ThirdHeroIndex].ImageName);
		
		// 3번째 캐릭터의 초기 이름을 설정한다.
		m_charImgList[2].name = "Char3:" + m_arrHero[CGameProxy.Instance.ThirdHeroIndex].HeroNo;
		
		// 3번째 캐릭터의 오행 속성을 설정한다.
		m_charImgList[2].Find("Frame/Attr").GetComponent<UISprite>().spriteName = "attr_" + m_arrHero[CGameProxy.Instance.ThirdHeroIndex].AttributeType;
		
		uiSlider2 = m_charImgList[2].Find("Progress Bar").GetComponent<UISlider>();
		// The slot's bar shows that hero's current health ratio.
		uiSlider2.value = m_arrHero[CGameProxy.Instance.ThirdHeroIndex].CurrentHealthRatio;
		
		//30초가 지나지 않았으면 클릭을 막는다. 이 때에도 사망 등의 이벤트는 발생한다.
		if(CGameProxy.coolTimes[2] < 30.0f) uiButton3.isEnabled = false;
		
		EventDelegate.Add(uiButton3.onClick, ChangeCharacterHandler);
		
		// The agent's radius is fixed at 0.2, and its speed follows the active hero.
		m_navMeshAgent = GetComponent<NavMeshAgent>();
		m_navMeshAgent.radius = 0.2f;
		m_navMeshAgent.speed = m_hero.MoveSpeed;
		
		// The label shows the current and maximum wing counts, such as "3/5".
		m_trnfUIRoot.Find("Panel/Wing/Label").GetComponent<UILabel>().text = CGameProxy.Instance.CurrentWing + "/" + CGameProxy.Instance.MaxWing;
		
		// Only a Tutorial value of "Y" shows the real area label. Any other value shows the fixed
		// "0 - 1".
		if(CGameProxy.Instance.Tutorial == "Y")
		{
			if (CGameProxy.Instance.IsEventDungeon)
			{
				// Event dungeons show a fixed event label instead of area and dungeon codes.
				m_trnfUIRoot.Find("Panel/Area/Label").GetComponent<UILabel>().text = "イベント";
			}
			else
			{
				m_trnfUIRoot.Find("Panel/Area/Label").GetComponent<UILabel>().text =
			    CGameProxy.Instance.CurrentAreaCode +
			    " - " +
			    CGameProxy.Instance.CurrentDungeonCode;
			}
		}
		else
		{
			m_trnfUIRoot.Find("Panel/Area/Label").GetComponent<UILabel>().text = "0 - 1";
		}
		
		m_lblTimer = m_trnfUIRoot.Find("Panel/Timer/Label").GetComponent<UILabel>();
		
		// These panel transforms are cached for later use. The low-health check at the end relies
		// on m_trnfDanger and m_trnfChg.
		m_trnfDanger = m_trnfUIRoot.Find("Panel/Danger");
		m_trnfChg = m_trnfUIRoot.Find("Panel/Change");
		m_trnfFever = m_trnfUIRoot.Find("Panel/Fever");
		m_trnfAtkBtn = m_trnfUIRoot.Find("Panel/Attack");
		
		// The value is -1 here, because SelectedSkillIndex was reset earlier in this method.
		m_animator.SetInteger("SkillIdx", m_hero.SelectedSkillIndex);
		
		// USE 아이템 이미지 교체(갯수만큼 있다는 가정하에)
		for(int i=0; i<CGameProxy.Instance.UseGoodsList.Count; i++)
		{
			CUseGoodsVO goodsVO = CGameProxy.Instance.UseGoodsList[i];
			// The panel name and sprite name both come from GoodsNo. Goods with no matching panel
			// are skipped.
			Transform trnfUseItem = m_trnfUIRoot.Find("Panel/USE" + goodsVO.GoodsNo);
			
			if(trnfUseItem != null)
			{
				trnfUseItem.GetComponent<UISprite>().spriteName = "use" + goodsVO.GoodsNo;
			}
		}
		
		// PASSIVE 아이템 이미지 교체.
		if (!CGameProxy.Instance.IsEventDungeon)
		{
			// There are five passive slots. Slots 1 to 3 copy their value into all three heroes,
			// or zero it when unused. Slots 0 and 4 only change the sprite.
			for(int i=0; i<5; i++)
			{
				Transform trnfPassive = m_trnfUIRoot.Find("Panel/PI" + (i + 1));
				
				if (CGameProxy.Instance.PassiveItemList[i].IsUse)
				{
					trnfPassive.GetComponent<UISprite>().spriteName = "pi_" + (i + 1);
					
					switch (i)
					{
						case 1:
							m_arrHero[0].PassiveAttack = CGameProxy.Instance.PassiveItemList[1].Value;
							m_arrHero[1].PassiveAttack = CGameProxy.Instance.PassiveItemList[1].Value;
							m_arrHero[2].PassiveAttack = CGameProxy.Instance.PassiveItemList[1].Value;
							break;

						case 2:
							m_arrHero[0].PassiveDefence = CGameProxy.Instance.PassiveItemList[2].Value;
							m_arrHero[1].PassiveDefence = CGameProxy.Instance.PassiveItemList[2].Value;
							m_arrHero[2].PassiveDefence = CGameProxy.Instance.PassiveItemList[2].Value;
							break;
							
						case 3:
							m_arrHero[0].PassiveMoveSpeed = CGameProxy.Instance.PassiveItemList[3].Value;
							m_arrHero[1].PassiveMoveSpeed = CGameProxy.Instance.PassiveItemList[3].Value;
							m_arrHero[2].PassiveMoveSpeed = CGameProxy.Instance.PassiveItemList[3].Value;
							break;
					}
				}
				else
				{
					trnfPassive.GetComponent<UISprite>().spriteName = "pi_" + (i + 1) + "_off";
					
					switch (i)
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
		}
		
		// 건물 아이템 이미지 교체.
		if(CGameProxy.Instance.Building3 != null)
		{
			// A building shows as active only when it exists and has a non-empty ExpiredDate.
			if(CGameProxy.Instance.Building3.ExpiredDate != string.Empty)
			{
				m_trnfUIRoot.Find("Panel/Bd3").GetComponent<UISprite>().spriteName = "bd3";
			}
			else
			{
				m_trnfUIRoot.Find("Panel/Bd3").GetComponent<UISprite>().spriteName = "bd3_off";
			}
		}
		else
		{
			m_trnfUIRoot.Find("Panel/Bd3").GetComponent<UISprite>().spriteName = "bd3_off";
		}
		
		if(CGameProxy.Instance.Building4 != null)
		{
			if(CGameProxy.Instance.Building4.ExpiredDate != string.Empty)
			{
				m_trnfUIRoot.Find("Panel/Bd4").GetComponent<UISprite>().spriteName = "bd4";
			}
			else
			{
				m_trnfUIRoot.Find("Panel/Bd4").GetComponent<UISprite>().spriteName = "bd4_off";
			}
		}
		else
		{
			m_trnfUIRoot.Find("Panel/Bd4").GetComponent<UISprite>().spriteName = "bd4_off";
		}
		
		if(AutoPlay)
		{
			// The attack button is enabled exactly when auto play is off.
			SetAttackButton(false);
		}
		else
		{
			SetAttackButton(true);
		}
		
		if(CGameProxy.Instance.PoisonCount > 0)
		{
			//독에 대한 이펙트 추가.
			// 포이즌 일 때 이펙트 재 시작되는 문제 방지
			m_trnfPosn = Instantiate(m_bundleEffs.Load("rpmfx_debuff_poison", typeof(Transform)), transform.position, transform.rotation) as Transform;
			m_trnfPosn.parent = m_trnfChar;
			
			StartCoroutine("ProcessPoison");
		}
		
		if(CGameProxy.Instance.BloodCount > 0)
		{
			// The blood effect is attached and processed the same way as poison.
			m_trnfBld = Instantiate(m_bundleEffs.Load("rpmfx_debuff_blood", typeof(Transform)), transform.position, transform.rotation) as Transform;
			m_trnfBld.parent = m_trnfChar;

			StartCoroutine("ProcessBlood");
		}
		
		// 이번 스테이지에서 획득한 골드, 쥬얼 초기화(던전에 드랍되는 것을 체크하기 위해서)
		CGameProxy.Instance.TempGold = CGameProxy.Instance.Gold;
		CGameProxy.Instance.TempJewel = CGameProxy.Instance.Jewel;
		
		m_uiLblDropGold = m_trnfUIRoot.transform.Find("Panel/DropGold/Label").GetComponent<UILabel>();
		// The "#,##0" format shows 1234567 as "1,234,567" and 0 as "0".
		m_uiLblDropGold.text = CGameProxy.Instance.TempGold.ToString("#,##0");
		
		m_uiLblDropJewel = m_trnfUIRoot.transform.Find("Panel/DropJewel/Label").GetComponent<UILabel>();
		m_uiLblDropJewel.text = CGameProxy.Instance.TempJewel.ToString("#,##0");
		
		// 플레이어의 스폰 위치를 설정한다.
		CharacterController cc = GetComponent<CharacterController>();
		// Both movers are disabled while transform.position is written, so neither one holds or
		// corrects toward the old position. Re-enabling them makes both start from the spawn
		// point.
		cc.enabled = false;
		m_navMeshAgent.enabled = false;
		
		transform.position = stgVO.InitPlayerPosition;
		
		cc.enabled = true;
		m_navMeshAgent.enabled = true;
		
		// 리셋되는 시점에 따라 자동 스킬을 한번 발동해준다.
		if (!CGameProxy.Instance.IsEventDungeon && CGameProxy.Instance.PassiveItemList[0].IsUse)
		{
			// The condition matches the one that set AutoPlay earlier, so the auto skill fires
			// once on entry.
			StartCoroutine("PlayAutoSkill");
		}
        
        DisplayOneButton();

		// 소환수를 셋업합니다.
		Transform trnfSummon = m_trnfUIRoot.Find("Panel/SummonButton");
		
		if (CGameProxy.Instance.IsEventDungeon)
		{
			// 이벤트 던전 시 소환수 소환 불가능
			trnfSummon.GetComponent<UIButton>().isEnabled = false;
			
			// PASSIVE 아이템 이미지 끄기
			m_trnfUIRoot.Find("Panel/PI1").gameObject.SetActive(false);
			// Event dungeons hide the passive, building and USE35 icons that were configured
			// above.
			m_trnfUIRoot.Find("Panel/PI2").gameObject.SetActive(false);
			m_trnfUIRoot.Find("Panel/PI3").gameObject.SetActive(false);
			m_trnfUIRoot.Find("Panel/PI4").gameObject.SetActive(false);
			m_trnfUIRoot.Find("Panel/PI5").gameObject.SetActive(false);
			
			// 건물 아이템 이미지 끄기
			m_trnfUIRoot.Find("Panel/Bd3").gameObject.SetActive(false);
			m_trnfUIRoot.Find("Panel/Bd4").gameObject.SetActive(false);
			
			// USE35(EtherBomb) 이미지 끄기
			m_trnfUIRoot.Find("Panel/USE35").gameObject.SetActive(false);
		}
		else if (CGameProxy.Instance.SelectedMercenaryIndex == -1)
		{
			// 선택된 몬스터가 없을 경우
			trnfSummon.GetComponent<UIButton>().enabled = false;
			// The button is disabled both as a component and in its visual state.
			trnfSummon.GetComponent<UIButton>().SetState(UIButtonColor.State.Disabled, true);
		}
		else if (CGameProxy.Instance.IsUseMercenary)
		{
			// 시전 중인 몬스터가 있을 경우
			if (CGameProxy.Instance.SummonTime >= 15.0f)
			{
				trnfSummon.GetComponent<UIButton>().enabled = false;
				trnfSummon.GetComponent<UIButton>().SetState(UIButtonColor.State.Disabled, true);
			}
			else
			{
				trnfSummon.GetComponent<UIButton>().enabled = false;
				trnfSummon.GetComponent<UIButton>().SetState(UIButtonColor.State.Disabled, true);
			}
		}
		else
		{
			// The button is usable only outside event dungeons, with a mercenary selected and none
			// currently in use.
			trnfSummon.GetComponent<UIButton>().enabled = true;
			trnfSummon.GetComponent<UIButton>().SetState(UIButtonColor.State.Normal, true);
		}
		
		// 처음 시작할 때와 다시 시작할 때를 구분한다.
		if (CGameProxy.Instance.CurrentStageIndex == 0)
		{
			// On the first stage, the player is held with m_bStop while StartPlayGame runs.
			m_bStop = true;
			StartCoroutine("StartPlayGame");
		}
		else
		{
			// 현재 모험 던전일 경우 오토 버튼을 활성화 시킨다.
			m_uiToggle.enabled = true;
			// On later stages, play starts at once only under auto play.
			if(AutoPlay) StartCoroutine("StartGame");
		}
		
		// The warning applies below 30% health, for example 250 of 1000 HP. It shows only when
		// auto play is off. The m_bDanger flag stops StartDanger from being started twice.
		if(!AutoPlay && m_hero.CurrentHealthRatio < 0.3f)
		{
			m_trnfDanger.gameObject.SetActive(true);
			
			if(!m_bDanger) StartCoroutine("StartDanger");
			// 교체가능한 캐릭터가 없을 때는 교체 이미지를 활성화하지 않음.
			if(GetNextCharacter() > -1)
			{
				// A result of -1 from GetNextCharacter means no hero is available to switch to.
				m_trnfChg.gameObject.SetActive(true);
				DisplayChangeOneButton(true);
			}
			
			PlaySoundHandler(54);
		}
		
		// 카메라 보이도록...
		SetDirection(true);
    }
}
