/*
 * Runs the player character's play loop during a stage. Each frame, Update turns a single tap into
 * a navmesh move or a monster target. It walks the player toward that target and starts the attack
 * or skill animation once in range. It also enforces the time limit, feeds pending gold and jewel
 * drops into running totals and eases the camera field of view. LateUpdate then pins the HP bar,
 * run effect and text to the moved player, and FixedUpdate fades scenery standing between player
 * and camera and restores it afterwards. AttackMonster, Attack, StopAttack and Update share the
 * target fields and the selection marker, and the GoNext coroutine, started by name, moves auto
 * play on.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public partial class CPlayer : CCharacter
{		
	public void Summon()
	{
        // No summon happens once the player is stopped, finished or dead.
        if (m_bStop || m_bFinish || m_bDead)
        {
            return;
        }

		// A summon is created only while the summon hero has health left, no summon is currently
		// alive and SummonTime is at most 15. At zero health the reference is dropped instead.
		if (CGameProxy.Instance.SummonHeroVO.CurrentHealthPoint > 0)
        {
			if (m_smmn == null && CGameProxy.Instance.SummonTime <= 15)
			{
				// Spawns the summon one unit to the side of and one unit behind the player on x
				// and z, at a fixed height of 2.8.
				Transform prfSummonChar = Instantiate(Resources.Load("Summon", typeof(Transform)), new Vector3(transform.position.x + 1, 2.8f, transform.position.z - 1), Quaternion.identity) as Transform; 
				m_smmn = prfSummonChar.GetComponent<CSummon>();
				m_smmn.name = "Summon";
				// The shared summon hero data is reinitialised before it is handed to the new
				// summon, so each summon starts from Init's state.
				CGameProxy.Instance.SummonHeroVO.Init();
				m_smmn.Hero = CGameProxy.Instance.SummonHeroVO;
				
				Transform effect = Instantiate(m_bundleEffs.Load("rpmfx_change_smoke", typeof(Transform)), prfSummonChar.position, prfSummonChar.rotation) as Transform;
				// The smoke effect is destroyed after one second, and the Default/Summon layer
				// collision is switched off so the summon does not push against the player or the
				// scenery.
				Destroy(effect.gameObject, 1);
				PlaySoundHandler(62);
				Physics.IgnoreLayerCollision(LayerMask.NameToLayer("Default"), LayerMask.NameToLayer("Summon"), true);
			}
		}
        else
        {
			m_smmn = null;
		}
		
		// The mercenary flag is set and the summon button disabled on the first call that passes
		// the guard, even when no summon could be created because of health or SummonTime.
		if (!CGameProxy.Instance.IsUseMercenary)
        {
			CGameProxy.Instance.IsUseMercenary = true;
			m_trnfUIRoot.Find("Panel/SummonButton").GetComponent<UIButton>().enabled = false;
		}
    }
	
    private IEnumerator StartPlayGame()
    {
		// With Tutorial set to "Y", shows the battle start text after half a second and replays
		// the tween on the first character portrait from its start. Otherwise it waits one second
		// and hands over to the UI controller's tutorial step.
		if (CGameProxy.Instance.Tutorial == "Y")
		{
			yield return new WaitForSeconds(0.5f);
			m_trnfUIRoot.Find("GameTextPanel/BattleStart").gameObject.SetActive(true);
            TweenScale twScale = m_charImgList[0].Find("Frame/Per").GetComponent<TweenScale>();
            twScale.ResetToBeginning();
            twScale.enabled = true;
		}
        else
        {
			yield return new WaitForSeconds(1f);
			CUIController uiCtrl = m_trnfUIRoot.GetComponent<CUIController>();
			uiCtrl.DisplayTutorialStep();
		}
    }
	
	private IEnumerator StartGame()
	{
        // The one-second delay lets the stage settle before play starts. IsStart is set here only
        // for the first stage, index 0.
        yield return new WaitForSeconds(1f);
        if (CGameProxy.Instance.CurrentStageIndex == 0)
        {
            CGameProxy.Instance.IsStart = true;
        }

        // GoNext is started by its string name, so it can also be stopped by that name.
        StartCoroutine("GoNext");
        m_bInWarp = false;
	}

	public void StartTutorialPlay()
	{
		UILabel label = m_trnfUIRoot.Find("GameTextPanel/BattleStart/Label").GetComponent<UILabel>();
		// Enlarges the battle start label and sets its text before the panel is activated.
		label.fontSize = 70;
		label.text = "全ての敵を倒せ！";
		m_trnfUIRoot.Find("GameTextPanel/BattleStart").gameObject.SetActive(true);
	}
	
	public void StartPlayGameHandler()
    {
        // Clears the stop and warp flags and marks the game started. Auto play is resumed only
        // when AutoPlay is on, and the toggle is re-enabled in both cases.
        m_bStop = false;
        CGameProxy.Instance.IsStart = true;
        m_bInWarp = false;
		if (AutoPlay){
        	StartCoroutine("GoNext");
		}
        m_uiToggle.enabled = true;
    }
	
	/* -------------------------------------------------------------------------------
		破棄
	---------------------------------------------------------------------------------*/
	void OnDestroy()
    {
		// The null check skips the counter reset when no proxy instance exists.
		if (CGameProxy.Instance != null)
        {
            // Zeroes the poison, bleed and fire damage-over-time counters on the proxy so they do
            // not carry into the next scene.
            CGameProxy.Instance.PoisonCount = 0;
            CGameProxy.Instance.PoisonDamage = 0;
            CGameProxy.Instance.BloodCount = 0;
            CGameProxy.Instance.BloodDamage = 0;
            CGameProxy.Instance.FireCount = 0;
            CGameProxy.Instance.FireDamage = 0;
        }

        // Both transparency lists are emptied and released together, because FixedUpdate keeps
        // them index-aligned.
        m_gmObjHit.Clear();
        m_gmObjHit = null;
        m_gmObjHitSd.Clear();
        m_gmObjHitSd = null;
	}
	
	private IEnumerator PlayAutoSkill()
	{
		// Runs for the lifetime of the coroutine and tries a skill after a random pause of 0.5 to
		// 1 second.
		while(true)
        {
			float fRnd = UnityEngine.Random.Range(0.5f, 1f);
			yield return new WaitForSeconds(fRnd);

			// Skills are used only in auto play, outside fever and while the player is active, not
			// dead and not finished.
			if (AutoPlay && m_bFever == false && m_bStop == false && m_bDead == false && m_bFinish == false && m_bStop == false)
			{
				// (最初に)（一つだけ)、(スキルをやる)
				if(m_bStart)
				{
					// On the first pass, one random skill index is chosen; the integer Range
					// excludes its upper bound, so it falls in 0 to Count-1. m_bStart is cleared
					// so every later pass tries all skills in list order.
					int nRnd = UnityEngine.Random.Range(0, m_hero.SkillList.Count);
                    m_bStart = false;
					UseAutoSkill(nRnd);
				}
				// (全部)（連続で)、(スキルをやる)
				else
				{
					for(int i = 0; i < m_hero.SkillList.Count; i++)
					{
						UseAutoSkill(i);
					}
				}
			}
        }		
	}
	
	private void Update()
    {
		Vector3 v3pos = transform.position;

		// Two or more touches, or a drop in finger count while already zooming, puts the input
		// into pinch-zoom mode and records the current finger count.
		if (Input.touchCount > 1 || (m_bTouchZoom && m_nTFingerCnt > Input.touchCount))
		{
			m_nTFingerCnt = Input.touchCount;
			m_bTouchZoom = true;
		}
		
		// Once every finger has lifted after a pinch, zoom mode ends and the camera starts easing
		// back out.
		if (m_bTouchZoom && Input.touchCount == 0)
		{
			m_bTouchZoom = false;
			m_bZoomOut = true;
		}
	
		/* -------------------------------------------------------------------------------
			主人公の移動			
		---------------------------------------------------------------------------------*/
        if (!m_bDead && !m_bFinish && !m_bStop)
        {
			// マウスのクリック
            if (Input.touchCount == 1 && m_bTouchZoom == false && UICamera.hoveredObject == null)
            {
				// A tap on a UI collider tagged "Button", found by a ray through the UI camera,
				// blocks the world raycast so the tap does not also move the player.
				bool bGUI = false;
				Ray ray2D = camUI.ScreenPointToRay(Input.mousePosition);
                RaycastHit hit2D;
                if (Physics.Raycast(ray2D, out hit2D, 100) == true && hit2D.collider.tag == "Button")
                {
					bGUI = true;
				}
			
                Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
                RaycastHit hit;
                if (bGUI == false && Physics.Raycast(ray, out hit, 100) == true)
                {
                    // The target point keeps the player's own height and takes only x and z from
                    // the hit.
                    m_v3TargetPoint = new Vector3(hit.point.x, v3pos.y, hit.point.z);

                    // 移動する時に、アイテムを使用できる
                    if (hit.collider.tag == "Floor" || hit.collider.tag == "Warp" || hit.collider.tag == "Trap" || hit.collider.tag == "Trans")
                    {
						// 壁のところにクリック
						if (hit.collider.tag == "Trans")
						{
							// A "Trans" hit is seen through: every collider along the ray is
							// checked. A monster that is not already the target is attacked at
							// once, and the return skips the rest of this frame's Update. A Warp
							// hit ends the scan. A Floor hit updates the point and lets the scan
							// go on, so a later floor hit overwrites an earlier one.
							foreach(RaycastHit multiHit in Physics.RaycastAll(ray, 100))
							{
								if (multiHit.collider.transform.root.tag == "Monster")
								{
	                                if (m_trgtMon != multiHit.collider.transform.root.gameObject)
	                                {
	                                    if (!AutoPlay)
	                                    {
	                                        SetAttackButton(false);
	                                    }
	                                    AttackMonster("A", multiHit.collider.transform.root.gameObject, m_hero.AttackRange);
										return;
									}
								}
								// ワープのところにクリック
								else if (multiHit.collider.tag == "Warp")
								{
									m_v3TargetPoint = new Vector3(multiHit.point.x, v3pos.y, multiHit.point.z);
									if (!AutoPlay)
									{
										SetAttackButton(true);
									}
									break;
								}
								// 地面のところにクリック
								else if (multiHit.collider.tag == "Floor")
								{
									m_v3TargetPoint = new Vector3(multiHit.point.x, v3pos.y, multiHit.point.z);
									if (!AutoPlay)
									{
										SetAttackButton(true);
									}
								}
							}
						}
						else 
						{
	                        if (!AutoPlay)
	                        {
	                            SetAttackButton(true);
	                        }
						}

                        // Moving to a point cancels any normal or skill target, attack, damage and
                        // skill state. The skill index -1 is pushed to the animator so no skill
                        // animation is selected.
                        m_trgtMon = null;
                        m_trgtSkMon = null;
                        IsAttack = false;
                        m_bDamage = false;
                        m_hero.SelectedSkillIndex = -1;
                        m_animator.SetInteger("SkillIdx", m_hero.SelectedSkillIndex);
                        m_bSkill = false;

                        if (m_trnfAtkEff != null)
                        {
                            Destroy(m_trnfAtkEff.gameObject);
						}
						if (m_trnfMonSel != null)
						{
							Destroy(m_trnfMonSel.gameObject);
						}

                        // The path is checked first. Only a complete path becomes the destination,
                        // with a 0.5 stopping distance, and the summon follows. For an invalid or
                        // partial path the pointer is removed and the agent keeps whatever
                        // destination it had.
                        NavMeshPath path = new NavMeshPath();
                        m_navMeshAgent.CalculatePath(m_v3TargetPoint, path);

                        if (path.status == NavMeshPathStatus.PathComplete)
                        {
                            m_navMeshAgent.SetDestination(m_v3TargetPoint);
                            m_navMeshAgent.stoppingDistance = 0.5f;
							if (m_smmn != null){
								m_smmn.Run(m_navMeshAgent.destination, true);
							}

                            // A single pointer instance is reused, created on the first move and
                            // repositioned afterwards.
                            if (m_trnfTargetPointer == null)
							{
                        		m_trnfTargetPointer = Instantiate(m_trnfTargetPointerPrf, m_v3TargetPoint, Quaternion.identity) as Transform;
							}
							else
                            {
								m_trnfTargetPointer.position = m_v3TargetPoint;
							}
                        }
                        else if (path.status == NavMeshPathStatus.PathInvalid)
                        {
                            if(m_trnfTargetPointer != null)
                            {
                                 Destroy(m_trnfTargetPointer.gameObject);
                            }
                        }
                        else if (path.status == NavMeshPathStatus.PathPartial)
                        {
                            if (m_trnfTargetPointer != null)
                            {
                                Destroy(m_trnfTargetPointer.gameObject);
                            }
                        }
                    }
                    // モンスターをクリック (無い事もある)
                    else if (hit.collider.transform.root.tag == "Monster" && m_trgtMon != hit.collider.transform.root.gameObject)
                    {
                        AttackMonster("A", hit.collider.transform.root.gameObject, m_hero.AttackRange);
						if (m_smmn != null){
							m_smmn.Run(m_navMeshAgent.destination, false);
						}
                    }
                }
            }
			
	        // A speed above 0.1 counts as moving. The animator flags are written only on the frame
	        // movement starts, then again every moving frame below.
	        if (m_navMeshAgent.velocity.magnitude > 0.1f)
	        {
                // アニメーション設定
                if (IsMove == false)
                {
                    IsAttack = false;
                    m_bDamage = false;
                    IsMove = true;
                    m_animator.SetBool("IsMove", IsMove);
                    m_animator.SetBool("IsDamage", m_bDamage);
                }

                if (m_trnfRunEff == null)
                {
					m_trnfRunEff = Instantiate(m_trnfRunEffPrf, v3pos + transform.forward, Quaternion.identity) as Transform;
				}

                // 移動中にモンスターをクリック後
                if (m_trgtSkMon != null && m_trgtSkMon.tag == "Monster")
                {
                    if (m_hero.SelectedSkillIndex > -1)
                    {
                        CMonster enemy = m_trgtSkMon.GetComponent<CMonster>();
                        if (Vector3.Distance(m_trgtSkMon.transform.position, v3pos) > (m_hero.SkillRange + enemy.ReviseRange))
                        {
                            m_navMeshAgent.SetDestination(m_trgtSkMon.transform.position);
                            m_navMeshAgent.stoppingDistance = m_hero.SkillRange + enemy.ReviseRange;
							if (m_smmn != null){
								m_smmn.Run(m_navMeshAgent.destination, false);
							}
                        }
                        else
                        {
                            m_navMeshAgent.Stop(true);
                        }
                    }
                }
                else if (m_trgtMon != null && m_trgtMon.tag == "Monster")
                {
                    // Same chase-and-halt rule for a normal target, using AttackRange plus
                    // ReviseRange. For example, AttackRange 2 and ReviseRange 1 stop the agent 3
                    // units away.
                    CMonster monster = m_trgtMon.GetComponent<CMonster>();
                    if (Vector3.Distance(m_trgtMon.transform.position, v3pos) > (m_hero.AttackRange + monster.ReviseRange))
                    {
                        m_navMeshAgent.SetDestination(m_trgtMon.transform.position);
                        m_navMeshAgent.stoppingDistance = m_hero.AttackRange + monster.ReviseRange;
						if (m_smmn != null){
							m_smmn.Run(m_navMeshAgent.destination, false);
						}
                    }
                    else
                    {
                        m_navMeshAgent.Stop(true);
                    }
                }
				
                IsAttack = false;
                m_bDamage = false;
                IsMove = true;
                m_animator.SetBool("IsMove", IsMove);
                m_animator.SetBool("IsAttack", IsAttack);
                m_animator.SetBool("IsDamage", m_bDamage);
            }
			else
            {
                // アニメーション設定
                if (IsMove == true && m_trnfRunEff != null)
                {
                    // The run effect and target pointer are removed only on the first idle frame,
                    // while IsMove is still true from the moving phase.
                    Destroy(m_trnfRunEff.gameObject);
                }
				
				if(IsMove == true && m_trnfTargetPointer != null)
                {
                    Destroy(m_trnfTargetPointer.gameObject);
                }
			
                if (m_trgtSkMon != null && m_trgtSkMon.tag == "Monster")
                {
					// 目的値に攻撃
                    if (m_hero.SelectedSkillIndex > -1)
                    {
                        CMonster enemy = m_trgtSkMon.GetComponent<CMonster>();
                        // Uses 0.5 of slack over the chase distance, so a player halted just
                        // outside the skill range still fires. With SkillRange 2 and ReviseRange 1
                        // the skill starts at 3.5 units or less.
                        if (Vector3.Distance(m_trgtSkMon.transform.position, v3pos) <= m_hero.SkillRange + enemy.ReviseRange + 0.5f && m_hero.SelectedSkillIndex > -1)
                        {
                            transform.LookAt(m_trgtSkMon.transform.position);
                            m_animator.SetInteger("SkillIdx", m_hero.SelectedSkillIndex);
                            m_bSkill = true;
							// Zoom-in is requested only for monsters whose type is not "X" and
							// only when AttackRange is below 5.
							if (enemy.type != "X" && m_hero.AttackRange < 5)
							{
								m_bZoomIn = true;
								m_bZoomOut = false;
							}
                        }
                    }
                }
                else if (m_trgtMon != null && m_trgtMon.tag == "Monster")
                {
					// 目的値に攻撃
                    CMonster monster = m_trgtMon.GetComponent<CMonster>();
                    // The attack starts once, on the frame IsAttack is still false. AttackRange
                    // below 5 zooms in; a larger range sets m_bZoomIn2, which widens the view
                    // instead.
                    if (Vector3.Distance(m_trgtMon.transform.position, v3pos) <= m_hero.AttackRange + monster.ReviseRange + 0.5f && IsAttack == false)
                    {
						transform.LookAt(m_trgtMon.transform.position);
                        IsMove = false;
                        IsAttack = true;

                        // アニメーション設定
                        m_animator.SetBool("IsAttack", IsAttack);
                        m_animator.SetBool("IsMove", IsMove);

                        if (monster.type != "X")
                        {
							if (m_hero.AttackRange < 5)
							{
								m_bZoomIn = true;
								m_bZoomOut = false;
							}
							else
							{
								m_bZoomIn2 = true;
								m_bZoomOut = false;
							}
						}
                    }
                }
                // skillを持たないモンスター(貝)を目的地にクリックした時にスキル攻撃：サボテン
                else if(m_hero.SelectedSkillIndex > -1)
                {
                    if (!m_bSkill)
                    {
                        IsMove = false;
                        m_animator.SetBool("IsMove", IsMove);
                        m_animator.SetInteger("SkillIdx", m_hero.SelectedSkillIndex);
                        m_bSkill = true;
                    }
                }
                else
                {
                    // オートプレイ時
					if (AutoPlay)
					{
	                    // 動きをやったら次の段階に
	                    if (IsMove)
	                    {
							// In auto play, a stop after moving starts GoNext to choose the next
							// goal.
							StartCoroutine("GoNext");
	                    }
	                    // ワープ画面のところにくる
	                    else
	                    {
	                        // The selection marker is destroyed here and serves as a one-time
	                        // trigger, so GoNext is not restarted on every idle frame.
	                        if (m_trnfMonSel != null)
	                        {
	                            Destroy(m_trnfMonSel.gameObject);
								StartCoroutine("GoNext");
	                        }
	                    }
					}

					IsMove = false;
					m_animator.SetBool("IsMove", IsMove);
				}
			}
		}

		if (m_bDead==false && m_bFinish == false)
        {
	        // When play time passes the limit, the hero is killed by a very large health
	        // deduction, buffs, debuffs and warnings are cleared and the game is marked not
	        // started. Setting m_bDead keeps this block from running again.
	        if (CGameProxy.Instance.PlayTime > CGameProxy.Instance.TimeAttack)
			{
				m_trnfUIRoot.Find("GameTextPanel/Hurryup/Label").GetComponent<UILabel>().text = CGameProxy.Instance.PlayRemainTime;
				m_hero.AddHealthPoint(-100000000);
				RemoveDebuff();
                RemoveFever();
				m_trnfDanger.gameObject.SetActive(false);
				m_bDanger = false;
				m_trnfUIRoot.Find("GameTextPanel/Hurryup").gameObject.SetActive(false);
				m_trnfFever.gameObject.SetActive(false);
				PlaySoundHandler(4);
				m_navMeshAgent.Stop(true);
				m_bDead = true;
				// Debuffs are also cleared from every object currently tagged "Monster".
				GameObject[] goMons = GameObject.FindGameObjectsWithTag("Monster");
				for(int i = 0; i < goMons.Length; i++){
					goMons[i].GetComponent<CMonster>().RemoveDebuff();
				}
				m_navMeshAgent.Stop(true);
				m_animator.SetBool("IsDead", m_bDead);
                if (m_trnfTargetPointer != null)
                {
                    Destroy(m_trnfTargetPointer.gameObject);
                }
                CGameProxy.Instance.IsStart = false;
                // Starts DisplayMessage by name with argument 1.
                StartCoroutine("DisplayMessage", 1);
			}
			else if ((int)(CGameProxy.Instance.TimeAttack - CGameProxy.Instance.PlayTime) == 10)
			{
				DisplayHurryup();
			}
			else if (CGameProxy.Instance.TimeAttack - CGameProxy.Instance.PlayTime < 10)
			{
				// Under ten seconds, the hurry-up panel switches from its sprite to the countdown
				// label, which is refreshed every frame.
				if (m_trnfUIRoot.Find("GameTextPanel/Hurryup").gameObject.activeSelf == false)
				{
					m_trnfUIRoot.Find("GameTextPanel/Hurryup").gameObject.SetActive(true);
				}
	
				m_trnfUIRoot.Find("GameTextPanel/Hurryup/Sprite").gameObject.SetActive(false);
				m_trnfUIRoot.Find("GameTextPanel/Hurryup/Label").gameObject.SetActive(true);
				m_trnfUIRoot.Find("GameTextPanel/Hurryup/Label").GetComponent<UILabel>().text = CGameProxy.Instance.PlayRemainTime;
			}
		}

		if (m_trgtSkMon != null && m_trgtSkMon.tag == "Monster")
        {
			if (m_trnfMonSel != null)
			{
				// Keeps the selection marker one unit above the tracked monster as it moves. The
				// skill target takes priority over the normal target.
				m_trnfMonSel.transform.position = new Vector3(m_trgtSkMon.transform.position.x, 
			                                              m_trgtSkMon.transform.position.y + 1, 
			                                              m_trgtSkMon.transform.position.z);
			}

			if (m_hero.SelectedSkillIndex > -1)
			{
                CMonster enemy = m_trgtSkMon.GetComponent<CMonster>();
				// The player turns to face the skill target only while it is within the exact
				// skill range, without the 0.5 slack.
				if (Vector3.Distance(m_trgtSkMon.transform.position, v3pos) <= m_hero.SkillRange + enemy.ReviseRange)
                {
					transform.LookAt(m_trgtSkMon.transform.position);
				}
			}
		}
		else if (m_trgtMon != null && m_trgtMon.tag == "Monster")
        {
			if (m_trnfMonSel != null)
			{
				m_trnfMonSel.transform.position = new Vector3(m_trgtMon.transform.position.x, 
		                                              m_trgtMon.transform.position.y + 1, 
		                                              m_trgtMon.transform.position.z);
			}
		}

		// スキル
		CheckSkillButton();
		// These per-frame checks update buttons, items and summon time from the current state.
		CheckChangeCharacterButtons();
		CheckActiveItem();
		CheckSummonTime();

		// ドロッフしたゴールドの消えるまでのアニメーション
		if (m_nGold > 0)
		{
			if (m_nGold > 10)
			{
				m_nGold -= 10;
				CGameProxy.Instance.TempGold += 10;
			}
			else
			{
				m_nGold -= 1;
				CGameProxy.Instance.TempGold += 1;
			}
			// The "###,##0" format adds thousands separators and always shows at least one digit.
			m_uiLblDropGold.text = CGameProxy.Instance.TempGold.ToString("###,##0");
		}

		// ドロッフしたジュエルの消えるまでのアニメーション
		if (m_nJewel > 0)
		{
			// Jewels use the same 10-then-1 drain as gold.
			if (m_nJewel > 10)
			{
				m_nJewel -= 10;
				CGameProxy.Instance.TempJewel += 10;
			}
			else
			{
				m_nJewel -= 1;
				CGameProxy.Instance.TempJewel += 1;
			}
			m_uiLblDropJewel.text = CGameProxy.Instance.TempJewel.ToString("###,##0");
		}

		// Zoom-in narrows the field of view by m_fInRatio per frame, clamps at m_fMinFOV and then
		// clears its flag. The step is per frame, so the speed depends on frame rate.
		if (m_bZoomIn)
        {
            if (Camera.main.fieldOfView > m_fMinFOV)
            {
                Camera.main.fieldOfView -= m_fInRatio;
                if (Camera.main.fieldOfView < m_fMinFOV)
                {
                    Camera.main.fieldOfView = m_fMinFOV;
                    m_bZoomIn = false;
                }
            }
            else
            {
                m_bZoomIn = false;
            }
        }

        // Zoom-out widens toward m_fMaxFOV by m_fOutRaio per frame. If the view is already wider
        // than m_fMaxFOV, it narrows back by 0.05 per frame until it reaches it.
        if (m_bZoomOut)
        {
            if (Camera.main.fieldOfView < m_fMaxFOV)
            {
				Camera.main.fieldOfView += m_fOutRaio;
				if (Camera.main.fieldOfView > m_fMaxFOV)
				{
					Camera.main.fieldOfView = m_fMaxFOV;
					m_bZoomOut = false;
				}
            }
			else if (Camera.main.fieldOfView > m_fMaxFOV)
			{
				Camera.main.fieldOfView -= 0.05f;
				if (Camera.main.fieldOfView < m_fMaxFOV)
				{
					Camera.main.fieldOfView = m_fMaxFOV;
					m_bZoomOut = false;
				}
			}
        }

        // m_bZoomIn2 widens the view toward m_fRmtFOV using the m_fInRatio step, clamps there and
        // clears itself.
        if (m_bZoomIn2)
        {
            if (Camera.main.fieldOfView < m_fRmtFOV)
            {
				Camera.main.fieldOfView += m_fInRatio;
				if (Camera.main.fieldOfView > m_fRmtFOV)
				{
					Camera.main.fieldOfView = m_fRmtFOV;
					m_bZoomIn2 = false;
				}
            }
			else
			{
				m_bZoomIn2 = false;
			}
		}

		// 時間
		m_lblTimer.text = CGameProxy.Instance.PlayTimeString;

        // 奴隷が戦う時に、奴隷の速度も一緒に上がっていく
        AnimatorStateInfo state = m_animator.GetCurrentAnimatorStateInfo(0);
        // State hashes pick the playback speed. Attack plays at 1 plus the attack-speed buff, so a
        // 0.25 buff gives 1.25. Move plays at 1 plus the move-speed buff, and the agent speed is
        // refreshed from MoveSpeed only in that state. Any other state plays at 1.
        if (state.nameHash == m_nAtkState)
        {
			m_animator.speed = 1.0f + m_hero.TotalBuffAttackSpeed;
		}
        else if (state.nameHash == m_nMvState)
        {
			m_navMeshAgent.speed = m_hero.MoveSpeed;
			m_animator.speed = 1.0f + m_hero.TotalBuffMoveSpeed;
		}
		// 死亡か、じっとしてる
		else
		{
			m_animator.speed = 1.0f;
        }
    }
	
	void LateUpdate()
	{
		// Runs after Update has moved the player and the agent, so the attached objects follow
		// this frame's x and z while keeping their own heights.
		Vector3 v3pos = transform.position;
		
		if (m_trnfHpBar != null)
        {
			m_trnfHpBar.transform.position = new Vector3(v3pos.x, 
			                                             m_trnfHpBar.position.y, 
			                                             v3pos.z);
		}

		if (m_trnfRunEff != null)
        {
			m_trnfRunEff.transform.position = new Vector3(v3pos.x, 
			                                              m_trnfRunEff.position.y, 
			                                              v3pos.z);
		}
		
		if (m_trnfTxt != null)
		{
            // The text floats one unit above the character's pos_top child.
            m_trnfTxt.position = new Vector3(v3pos.x, 
                                             m_trnfChar.Find("pos_top").position.y + 1, 
                                             v3pos.z);
		}
	}
		
	private void FixedUpdate()
	{
        Vector3 v3pos = transform.position;

        // The ray starts one unit in front of the player and points at the camera, finding up to
        // 100 units of scenery that hide the player. Colliders tagged Character or Player are left
        // alone.
        Ray cameraRay = new Ray(v3pos + transform.forward, Camera.main.transform.position - v3pos);

        RaycastHit[] objHits = Physics.RaycastAll(cameraRay, 100);

        for (int i = 0; i < objHits.Length; i++)
        {
           if (objHits[i].collider.tag != "Character" && objHits[i].collider.tag != "Player")
			{
				// レイキャストで重なって撮られた場所が既にm_gmObjHitの中にある場合は
				bool bHit = false;
                // Objects already faded are skipped, so their stored shader is not overwritten by
                // the faded one.
                for(int j = 0; j < m_gmObjHit.Count; j++)
                {
					if (objHits[i].collider.gameObject == m_gmObjHit[j])
						bHit = true;
				}

				// 重なって撮られた場所がm_gmObjHitの中にない場合は
				if (bHit == false)
				{
					// シェーダ
					string sSdPath = "Transparent/Diffuse";
				
					// 行ったレイキャストのオブジェキトとMeshRenterlを手に入れる
                    MeshRenderer mesh = objHits[i].collider.gameObject.GetComponent<MeshRenderer>();
                
					// MeshRenterがヌルではない場合は
					if(mesh != null)
					{
						// Maretialの大きさから繰り返し
						for(int j = 0; j < mesh.materials.Length; j++)
						{
							// その前のシェーダを保管
							if (j == 0) m_gmObjHitSd.Add(mesh.materials[0].shader);

							// 指定したシェーダをMaretialで得る
							mesh.materials[j].shader = Shader.Find(sSdPath);

							// シェーダの基本描きこみ順序を定める
							mesh.materials[j].renderQueue = 2500;

							// _Colorプロパティであれば
							if(mesh.materials[j].HasProperty("_Color"))
							{
								// 現在の色を返してくる
								Color color = mesh.materials[j].GetColor("_Color");
								// 0.3アルファの色をセットする
								mesh.materials[j].SetColor("_Color", new Color(color.r, color.g, color.b, 0.3f));
							}
						}

						// m_gmObjHitの中に既にないオブジェキトは入れる（上段)
						m_gmObjHit.Add(objHits[i].collider.gameObject);
					}
				}
			}
		}

		// m_gmObjHitカウントから遡る
        for (int i = m_gmObjHit.Count; 0 < i; i--)
        {
			// 初めはヒットが失敗したと仮定する
			bool bHit = false;
            // Walks the faded list backwards so RemoveAt does not shift the entries still to be
            // visited. An entry is restored only when this step's ray no longer hits it.
            for (int j = 0; j < objHits.Length; j++)
            {
                if (m_gmObjHit[i - 1] == objHits[j].collider.gameObject)
                {
					// レイキャックの当たりためにヒットが成功
					bHit = true;
					break;
				}
			}	
			
			// レイキャストのヒットが失敗したのであれば
			if(bHit == false)
			{
				// 以前レイキャストのMeshRendererを手に入れる
                MeshRenderer mesh = m_gmObjHit[i - 1].GetComponent<MeshRenderer>();
                // Every material gets the stored shader of the first material. Alpha goes back to
                // 1 only when that shader's name is Transparent/Cutout/Diffuse.
                for (int j = 0; j < mesh.materials.Length; j++)
                {
					// シェーダを復旧する
					mesh.materials[j].shader = m_gmObjHitSd[i - 1];
					
					// アルファを元に戻す
                    if (m_gmObjHitSd[i - 1].name == "Transparent/Cutout/Diffuse" && mesh.materials[j].HasProperty("_Color"))
                    {
						Color color = mesh.materials[j].GetColor ("_Color");
						mesh.materials[j].SetColor ("_Color", new Color (color.r, color.g, color.b, 1f));
					}
				}
				// Both lists lose the same index, which keeps them aligned.
				m_gmObjHit.RemoveAt(i - 1);
				m_gmObjHitSd.RemoveAt(i - 1);
			}			
		}
	}
		
	private void AttackMonster(string sTyp, GameObject gmObj, float fRng)
    {
        // Type "A" sets the normal target. Any other value sets the skill target and passes it on
        // to the summon.
        if (sTyp == "A")
        {
            TargetMonster = gmObj;
        }
        else
        {
            m_trgtSkMon = gmObj;
			if (m_smmn != null){
				m_smmn.TargetMonster = m_trgtSkMon;
			}
        }
		
		// A single selection marker is reused, placed one unit above the chosen monster.
		if (m_trnfMonSel == null)
		{
			m_trnfMonSel = Instantiate(m_trnfMonSelPrf, new Vector3(gmObj.transform.position.x, 
			                                                    gmObj.transform.position.y + 1, 
			                                                    gmObj.transform.position.z), Quaternion.identity) as Transform;
		}
		else
		{
			m_trnfMonSel.position = new Vector3(gmObj.transform.position.x, 
			                                                    gmObj.transform.position.y + 1, 
			                                                    gmObj.transform.position.z);
		}
		
        CMonster monster = gmObj.GetComponent<CMonster>();

        // キャラクターとモンスターの距離が攻撃できる距離より遠い場合
        if (Vector3.Distance(gmObj.transform.position, transform.position) > (fRng + monster.ReviseRange))
        {
			IsMove = true;
			m_animator.SetBool("IsMove", IsMove);
            m_navMeshAgent.SetDestination(gmObj.transform.position);
            m_navMeshAgent.stoppingDistance = fRng;
			if (m_smmn != null){
				m_smmn.Run(m_navMeshAgent.destination, false);
			}
        }
        // キャラクターとモンスターの距離が攻撃できる距離より近い場合
        else
        {
            // In reach, the player halts and turns to the monster, and the animator's IsMove is
            // set from m_bMove, which is cleared here.
            m_navMeshAgent.Stop(true);
            transform.LookAt(gmObj.transform.position);

            // 奴隷の動きの時に、動きのハンドラから(入る)
            m_bMove = false;
            m_animator.SetBool("IsMove", m_bMove);
        }
    }
            
    public void StopAttack()
    {
        // 何でも奴隷 が(止まったら)ターゲットになるオブジェクトは壊れる
        m_trgtMon = null;
        m_trgtSkMon = null;

        if (m_trnfMonSel != null)
        {
            Destroy(m_trnfMonSel.gameObject);
		}
		if (m_trnfAtkEff != null)
		{
			Destroy(m_trnfAtkEff.gameObject);
		}		
		
        // 終わっていなくて死んでいない場合
        if (!m_bFinish && !m_bDead)
        {
            // 持っているスキルがなくて状態作動の場合
            if (m_hero.SelectedSkillIndex == -1 && AutoPlay == true)
            {
				// 次の目標値を探す
				StartCoroutine("GoNext");
            }
            // 攻撃するか、停めるかに終わるかを調べる
            else
            {
                IsAttack = false;
                m_animator.SetBool("IsAttack", IsAttack);
                StartCoroutine("IsFinish");
            }
        }
    }

    public void Attack()
    {
        // Does nothing while stopped. Otherwise it hides the attack button and targets the monster
        // returned by GetMinDistMonster.
        if(m_bStop)
        {
            return;
        }

        SetAttackButton(false);
        GameObject target = GetMinDistMonster();
        if (target != null)
        {
            AttackMonster("A", target, (m_hero.AttackRange));
        }
        else
        {
            // モンスター達を全部殺して、次に段階やステージに行くに
            string strWarp = m_stgCtrl.ToWarp;
            // With no monster left, the player heads for the child of "Stage" named by ToWarp. An
            // empty name falls back to "NoWarp".
            if (strWarp == string.Empty)
            {
                strWarp = "NoWarp";
            }
            Transform trnfEndPoint = GameObject.Find("Stage").transform.Find(strWarp);
            if (m_trnfTargetPointer != null)
            {
                Destroy(m_trnfTargetPointer.gameObject);
            }

            if (!m_bDead)
            {
                // 目的値にmove
                m_navMeshAgent.SetDestination(new Vector3(trnfEndPoint.position.x, transform.position.y, trnfEndPoint.position.z));
                m_navMeshAgent.stoppingDistance = 0.5f;
                if (m_smmn != null)
                {
                    m_smmn.Run(m_navMeshAgent.destination, true);
                }
                m_bZoomIn = false;
                m_bZoomOut = true;
            }
        }
    }

	public void DiaplayReceiveItemEffect(string sParams){
		// Expects colon-separated fields with the gold amount as the second field. int.Parse
		// throws on non-numeric text, and fewer than two fields throw on the index.
		string[] sParam = sParams.Split(':');

		int nGold = int.Parse(sParam[1]);
		// The amount is only queued in m_nGold; Update then drains it into TempGold a little each
		// frame.
		m_nGold += nGold;

		TweenScale twScale = m_uiLblDropGold.transform.parent.Find("Sprite").GetComponent<TweenScale>();
		// Restarts the scale tween on the drop label's sibling "Sprite" from its beginning.
		twScale.ResetToBeginning ();
		            
        twScale.enabled = true;
	}
}
