/*
 * Runs the player's side of a stage: it grants gold, jewels and experience, decides what comes
 * next after each attack, and updates cooldown buttons every frame. It also spawns floating
 * damage, heal and text labels and runs the result and save sequence. IsFinish and GoNext share
 * one decision path: a stored skill target or the nearest monster; if no Monster-tagged object is
 * left, the stage warp, and if there is no warp, the goal or the boss round. GetGoal starts
 * PlayerCeremony, which calls DisplayMessage; FinishResultMessage then starts SaveGameStart, whose
 * SaveGameFinished subscription leads to SaveGameFinishedHandler. The Check methods add
 * Time.deltaTime to counters, so they must be called once per frame.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using LitJson;
using UnityEngine;

public partial class CPlayer : CCharacter {
    /// <summary>
    /// Adds gold to the shared proxy total and experience to the first three TeamList entries, and
    /// levels up any entry that has outgrown its recorded level. Only a zero-experience reward,
    /// which is a gold drop, also updates the local gold count and plays the pickup effect.
    /// </summary>
    public void ReceiveRewards(int nGold, int nExpr) {
        int nG = nGold;
        int nE = nExpr;
        // Event dungeons give no experience but still give gold; the later nExpr check reads the
        // original argument, so it is unaffected.
        if (CGameProxy.Instance.IsEventDungeon) {
            nE = 0;
        }

        CGameProxy.Instance.Gold += nG;
        // TeamList must hold at least three entries; each of the three slots receives nE,
        // whichever branch runs.
        for (int i = 0; i < 3; i++) {
            if (CGameProxy.Instance.TeamList[i].HeroNo == m_hero.HeroNo) {
                CGameProxy.Instance.TeamList[i].Experience += nE;
            } else {
                CGameProxy.Instance.TeamList[i].Experience += nE;
            }

            // Example: Level 4, LevelDiff 0 and CurrentLevel 5 gives 5 > 4, so LevelUp runs; the
            // test runs once per slot per call, so LevelUp is called at most once per hero here.
            if (CGameProxy.Instance.TeamList[i].CurrentLevel > (CGameProxy.Instance.TeamList[i].Level + CGameProxy.Instance.TeamList[i].LevelDiff)) {
                CGameProxy.Instance.TeamList[i].LevelUp();

                // The popup waits half a second inside its own coroutine, so this loop does not
                // block.
                StartCoroutine(DisplayLevelUp(CGameProxy.Instance.TeamList[i]));
            }
        }


        // A reward that carries experience adds gold only to the shared total; m_nGold and the pop
        // animation change only for plain gold drops.
        if (nExpr == 0) {
            m_nGold += nG;

            // Rewinding before enabling replays the scale pop on every pickup, even if the
            // previous pop is still running.
            TweenScale tsc = m_uiLblDropGold.transform.parent.Find("Sprite").GetComponent<TweenScale>();
            tsc.ResetToBeginning();
            tsc.enabled = true;

            // TextEffect destroys any floating text still on screen before showing this one.
            TextEffect("[FFA200]ゴールドGet![-]");
        }
    }

    /// <summary>
    /// Jewel pickup: the count goes into both the local run counter and the shared total, then the
    /// same pop and text effect as a gold drop plays.
    /// </summary>
    public void ReceiveRewardsJewel(int nCnt) {
        int nJ = nCnt;
        m_nJewel += nJ;

        CGameProxy.Instance.Jewel += nJ;

        TweenScale tsc = m_uiLblDropJewel.transform.parent.Find("Sprite").GetComponent<TweenScale>();
        tsc.ResetToBeginning();
        tsc.enabled = true;

        TextEffect("[FFA200]クリスタルGet![-]");
    }

    /// <summary>
    /// Finds which of the three portrait slots shows the hero by parsing the text after the first
    /// ':' in the slot's object name, so a name such as "Char:12" matches hero 12. It returns -1
    /// when no slot matches, and a name without ':' or without a number after it throws.
    /// </summary>
    private int GetCharImgIndex(int nHeroNo) {
        for (int i = 0; i < 3; i++) {
            if (int.Parse(m_charImgList[i].name.Split(':')[1]) == nHeroNo) {
                return i;
            }
        }
        
        return -1;
    }

    /// <summary>
    /// Half a second after a level-up, refreshes the hero's portrait health bar and shows its LvlUp
    /// marker. It then clears the danger and change-character indicators and plays a sound. An
    /// index of -1 from GetCharImgIndex would make the list indexer throw.
    /// </summary>
    private IEnumerator DisplayLevelUp(CHeroVO heroVO) {
        int nImgIdx = GetCharImgIndex(heroVO.HeroNo);

        yield return new WaitForSeconds(0.5f);

        UISlider uiSlider = m_charImgList[nImgIdx].Find("Progress Bar").GetComponent<UISlider>();
        uiSlider.value = heroVO.CurrentHealthRatio;

        m_charImgList[nImgIdx].Find("LvlUp").gameObject.SetActive(true);
        // Only slot 0 also drives the main HP bar and the level label; m_trnfHpBar may be missing,
        // so it is null-checked.
        if (nImgIdx == 0) {
            UISlider uiSliderHp = null;

            if (m_trnfHpBar != null) {
                uiSliderHp = m_trnfHpBar.Find("Progress Bar").GetComponent<UISlider>();
                uiSliderHp.value = heroVO.CurrentHealthRatio;
            }

            m_charImgList[0].Find("Lvl").GetComponent<UILabel>().text = "Lv" + heroVO.CurrentLevel;
        }

        // The danger marker and m_bDanger are reset together so the flag and the UI stay in step.
        m_trnfDanger.gameObject.SetActive(false);
        m_bDanger = false;

        m_trnfChg.gameObject.SetActive(false);
        DisplayChangeOneButton(false);

        PlaySoundHandler((int)ConstDef.SOUNDS.BUTTON_11);
    }

    /// <summary>
    /// Plays sound nSnd after fSec seconds; callers start it as a coroutine so they are not
    /// delayed.
    /// </summary>
    private IEnumerator PlayAudioClip(int nSnd, float fSec) {
        yield return new WaitForSeconds(fSec);

        PlaySoundHandler(nSnd);
    }

    /// <summary>
    /// After-attack check, run 0.05 s after it is started. When m_bStop is set it only clears the
    /// move, attack and damage flags and syncs the animator. When no skill is selected (index -1)
    /// it zooms out and finds a target, then either re-enables the attack button or advances the
    /// stage.
    /// </summary>
    private IEnumerator IsFinish() {
        yield return new WaitForSeconds(0.05f);

        if (m_bStop) {
            m_bMove = false;
            IsAttack = false;
            m_bDamage = false;

            m_animator.SetBool("IsMove", IsMove);
            m_animator.SetBool("IsAttack", IsAttack);
            m_animator.SetBool("IsDamage", m_bDamage);
        } else if (m_hero.SelectedSkillIndex == -1) {
            m_bZoomIn = false;
            m_bZoomOut = true;

            GameObject gmObj = null;
            // A stored skill target is used once and then cleared, so later checks fall back to
            // the nearest monster; the tag test rejects targets that are no longer tagged Monster.
            if (m_trgtSkMon != null && m_trgtSkMon.tag == "Monster") {
                gmObj = m_trgtSkMon;

                m_trgtSkMon = null;
            } else {
                gmObj = GetMinDistMonster();        // 가장 가까운 몬스터
            }
            // The stage advances only when GetMonsterCount is zero, and that count includes type
            // "D" monsters that GetMinDistMonster skips, so one of those still blocks progress.
            if (gmObj == null || gmObj.tag != "Monster") {       
                int nCnt = GetMonsterCount();            // 몬스터가 없을 때
                if (nCnt == 0) {
                    string sWarpNm = m_stgCtrl.ToWarp;

                    // An empty ToWarp is replaced by the child name "NoWarp", so the lookup under
                    // Stage still has a name to search for.
                    if (sWarpNm == string.Empty) {
                        sWarpNm = "NoWarp";
                    }

                    // Needs a scene object named "Stage"; Transform.Find searches only its
                    // children by name or path.
                    Transform trnfWarp = GameObject.Find("Stage").transform.Find(sWarpNm);   // 워프 찾기
                    if (trnfWarp != null) {

                        // The clear sound plays only on the first activation, because the warp
                        // stays active and later passes see activeSelf as true.
                        if (!trnfWarp.gameObject.activeSelf) {
                            StartCoroutine(PlayAudioClip((int)ConstDef.SOUNDS.BOSS_CLEAR, 0f));
                        }
                        trnfWarp.gameObject.SetActive(true);

                        if (!m_trnfAtkBtn.GetComponent<UIButton>().isEnabled) {
                            SetAttackButton(true);
                        }
                    } else if (!m_bFinish) {                                        // 워프가 없는 경우
                        // In the boss round the goal is reached only after IsBossDead; until then
                        // this pass does nothing.
                        if (m_stgCtrl.IsBoss) {
                            if (m_stgCtrl.IsBossDead) {                             // 보스 스테이지
                                GetGoal();

                                if (m_trnfAtkBtn.GetComponent<UIButton>().isEnabled) {
                                    SetAttackButton(false);
                                }
                            }
                        } else {
                            // The boss round waits until no Trap-tagged object is active; starting
                            // it by name lets StopCoroutine with the same string stop it.
                            GameObject gmObjTrap = GameObject.FindWithTag("Trap");    // Trap
                            if (gmObjTrap == null) {
                                StartCoroutine("ReadyBossRound");
                            }
                        }
                    }
                }
            } else {
                if (!m_trnfAtkBtn.GetComponent<UIButton>().isEnabled) {
                    SetAttackButton(true);
                }
            }
        }
    }

    /// <summary>
    /// Switches the stage to boss mode: it halts the player and the navigation agent and resets the
    /// animator flags. After half a second it asks the stage controller to show the boss. Setting
    /// m_bStop sends later IsFinish and GoNext passes into their stop branch.
    /// </summary>
    private IEnumerator ReadyBossRound() {
        if (!m_stgCtrl.IsBoss) {
            m_bStop = true;
            m_navMeshAgent.Stop(true);

            // IsBoss is set before the wait, so a second start during the 0.5 s delay exits at the
            // check above.
            m_stgCtrl.IsBoss = true;

            m_bMove = false;
            IsAttack = false;
            m_bDamage = false;

            m_animator.SetBool("IsMove", IsMove);
            m_animator.SetBool("IsAttack", IsAttack);
            m_animator.SetBool("IsDamage", m_bDamage);

            yield return new WaitForSeconds(0.5f);
            m_stgCtrl.DisplayBossMonster();
        }
    }

    /// <summary>
    /// Animation flags are reset on every call, but the finish sequence runs only once, guarded by
    /// m_bFinish. That sequence removes debuffs, sets the animator's IsFinish, shows the final gold
    /// with thousands separators (1234567 becomes "1,234,567") and starts the ceremony.
    /// </summary>
    public void GetGoal() {
        m_bMove = false;
        IsAttack = false;
        m_bDamage = false;

        m_animator.SetBool("IsMove", IsMove);
        m_animator.SetBool("IsAttack", IsAttack);
        m_animator.SetBool("IsDamage", m_bDamage);

        if (!m_bFinish) {
            m_bFinish = true;

            RemoveDebuff();

            m_animator.SetBool("IsFinish", m_bFinish);

            m_uiLblDropGold.text = CGameProxy.Instance.Gold.ToString("#,##0");

            CGameProxy.Instance.IsStart = false;     // Queue 처리 오류 방지

            StartCoroutine("PlayerCeremony");
        }
    }

    /// <summary>
    /// Movement counterpart of IsFinish, run 0.01 s after it is started. It returns to idle when
    /// the player is stopped or dead. Otherwise it attacks the stored skill target or the nearest
    /// monster, or, on an empty field, walks the player and summon to the warp. With no warp it
    /// finishes the stage or starts the boss round.
    /// </summary>
    private IEnumerator GoNext() {
        yield return new WaitForSeconds(0.01f);

        if (m_bStop || m_bDead) {
            m_bMove = false;
            IsAttack = false;
            m_bDamage = false;

            m_animator.SetBool("IsMove", IsMove);
            m_animator.SetBool("IsAttack", IsAttack);
            m_animator.SetBool("IsDamage", m_bDamage);
        } else if (m_hero.SelectedSkillIndex == -1) {
            GameObject gmObj = null;
            if (m_trgtSkMon != null && m_trgtSkMon.tag == "Monster") {
                gmObj = m_trgtSkMon;

                m_trgtSkMon = null;
            } else {
                gmObj = GetMinDistMonster();        // 가장 가까운 몬스터
            }

            if (gmObj != null) {
                // Auto-targeting runs only when no manual target pointer exists; a target farther
                // than 10 units also zooms the camera out.
                if (m_trnfTargetPointer == null) {
                    AttackMonster("A", gmObj, m_hero.AttackRange);
                    if (Vector3.Distance(gmObj.transform.position, transform.position) > 10.0f) {
                        m_bZoomIn = false;
                        m_bZoomOut = true;
                    }
                }
            } else {
                int nCnt = GetMonsterCount();            // 몬스터가 없을 때
                if (nCnt == 0) {
                    string sWarpNm = m_stgCtrl.ToWarp;

                    if (sWarpNm == string.Empty) {
                        sWarpNm = "NoWarp";
                    }

                    Transform trnfWarp = GameObject.Find("Stage").transform.Find(sWarpNm);   // 워프 찾기
                    if (trnfWarp != null) {

                        if (!trnfWarp.gameObject.activeSelf) {
                            StartCoroutine(PlayAudioClip((int)ConstDef.SOUNDS.BOSS_CLEAR, 0f));
                        }
                        trnfWarp.gameObject.SetActive(true);

                        // The destination takes the warp's x and z but keeps the player's own
                        // height, with a 0.5 stopping distance.
                        if (m_trnfTargetPointer == null && !m_bDead) {
                            m_navMeshAgent.SetDestination(new Vector3(trnfWarp.position.x, transform.position.y, trnfWarp.position.z));
                            m_navMeshAgent.stoppingDistance = 0.5f;

                            // The summon, if any, runs to the same destination so it follows the
                            // player to the warp.
                            if (m_smmn != null) {
                                m_smmn.Run(m_navMeshAgent.destination, true);
                            }           

                            m_bZoomIn = false;
                            m_bZoomOut = true;
                        }
                    } else if (!m_bFinish) {                                        // 워프가 없는 경우
                        if (m_stgCtrl.IsBoss) {
                            if (m_stgCtrl.IsBossDead) {                             // 보스 스테이지
                                GetGoal();
                            }
                        } else {
                            GameObject gmObjTrap = GameObject.FindWithTag("Trap");    // Trap
                            if (gmObjTrap == null) {
                                StartCoroutine("ReadyBossRound");
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Per-frame summon timer. Once SummonTime reaches N_SMN_TIME it puts a smoke effect on the
    /// "Summon" object, ends and destroys the summon, clears m_smmn and disables the summon button.
    /// Before that it shows the remaining whole seconds: with N_SMN_TIME 30 and SummonTime 12.4 the
    /// label reads 30 - 12 = "18".
    /// </summary>
    private void CheckSummonTime() {
        if (m_smmn != null) {
            if (CGameProxy.Instance.SummonTime >= N_SMN_TIME) {
                GameObject gmObjSmn = GameObject.Find("Summon");
                if (gmObjSmn != null) {
                    Transform trnfSmokeEff = Instantiate(m_bundleEffs.Load("rpmfx_change_smoke", typeof(Transform)), gmObjSmn.transform.position, gmObjSmn.transform.rotation) as Transform;
                    // The smoke instance removes itself after one second.
                    Destroy(trnfSmokeEff.gameObject, 1.0f);             

                    gmObjSmn.GetComponent<CSummon>().FinishTimeout();
                    Destroy(GameObject.Find("Summon").gameObject);

                    // A null m_smmn stops this check and skips the summon calls in GoNext and
                    // PlayerCeremony.
                    m_smmn = null;

                    Transform trnfSummButton = m_trnfUIRoot.Find("Panel/SummonButton");
                    trnfSummButton.GetComponent<UIButton>().enabled = false;
                    trnfSummButton.GetComponent<UIButton>().SetState(UIButtonColor.State.Disabled, true);
                    trnfSummButton.Find("BackgroundOff").GetComponent<UISprite>().fillAmount = 0.0f;
                    trnfSummButton.Find("Label").GetComponent<UILabel>().text = string.Empty;
                }
            } else {
                Transform trnfSummButton = m_trnfUIRoot.Find("Panel/SummonButton");
                trnfSummButton.Find("BackgroundOff").GetComponent<UISprite>().fillAmount = CGameProxy.Instance.SummonTime / N_SMN_TIME;
                trnfSummButton.Find("Label").GetComponent<UILabel>().text = (N_SMN_TIME - (int)CGameProxy.Instance.SummonTime).ToString();
            }
        }
    }

    /// <summary>
    /// Advances every hero's active-item cooldown, but the button reflects only m_hero. While the
    /// button is disabled it either re-enables it or shows the remaining time. Example: cooldown 20
    /// and cool time 5.7 show "15" (20 - floor 5.7) and a cover fill of 1 - 5.7 / 20 = 0.715,
    /// shrinking to 0.
    /// </summary>
    private void CheckActiveItem() {
        for (int i = 0; i < m_arrHero.Length; i++) {
            m_arrHero[i].AddActiveItemCoolTime(Time.deltaTime);
        }

        Transform trnfActItemButton = m_trnfUIRoot.Find("Panel/ActiveItem");
        UIButton uiBtn = trnfActItemButton.GetComponent<UIButton>();

        if (!uiBtn.isEnabled) {
            UISprite uiSpt = trnfActItemButton.Find("BackgroundOff").GetComponent<UISprite>();
            UILabel uiLblNm = trnfActItemButton.Find("Label").GetComponent<UILabel>();
            if (m_hero.ActiveItemCoolTime >= m_hero.ActiveItemCooldownTime) {
                uiBtn.isEnabled = true;

                uiLblNm.text = string.Empty;
                uiSpt.fillAmount = 0.0f;
            } else {
                uiLblNm.text = (m_hero.ActiveItemCooldownTime - Mathf.Floor(m_hero.ActiveItemCoolTime)).ToString();
                uiSpt.fillAmount = 1.0f - (m_hero.ActiveItemCoolTime / m_hero.ActiveItemCooldownTime);
            }
        }
    }

    /// <summary>
    /// Skill buttons work like the active item: button i shows skill slot i of the current
    /// character. A heal skill (type "H") is recharged only if healing would not exceed maximum HP.
    /// Example: max 1000, skillAttackPoint 0.3 and current 750 gives 750 + 300 = 1050 &gt; 1000, so
    /// no recharge; at 700 the total is 1000 ≤ 1000, so it recharges.
    /// </summary>
    private void CheckSkillButton() {
        for (int i = 0; i < m_arrHero.Length; i++) {
            m_arrHero[i].AddSkillCoolTime(Time.deltaTime);
        }

        // Cooldowns advance for every hero, while the UI uses only the current index;
        // m_charSkillList must not be longer than that hero's skill lists.
        int nCurIdx = GetCurrentCharacterIndex();
        for (int i = 0; i < m_charSkillList.Count; i++) {
            UIButton uiBtn = m_charSkillList[i].gameObject.GetComponent<UIButton>();
            UISprite uiSpt = m_charSkillList[i].Find("BackgroundOff").GetComponent<UISprite>();
            UILabel uiLblNm = m_charSkillList[i].Find("Label").GetComponent<UILabel>();

            if (!uiBtn.isEnabled) {      // 쿨타임
                if (m_arrHero[nCurIdx].GetSkillCoolTimeByIndex(i) >= m_arrHero[nCurIdx].GetSkillCoolDownTimeByIndex(i)) {
                    // Skill Full CharHP Check
                    if (m_arrHero[nCurIdx].SkillList[i].skillType == "H") {
                        float fHealTotal = m_arrHero[nCurIdx].HealthPoint * m_arrHero[nCurIdx].SkillList[i].skillAttackPoint;
                        if (m_arrHero[nCurIdx].CurrentHealthPoint + fHealTotal <= m_arrHero[nCurIdx].HealthPoint) {
                            m_arrHero[nCurIdx].RechargeSkill(i);
                            DisplayOneButton();
                        }
                    } else {
                        m_arrHero[nCurIdx].RechargeSkill(i);
                        DisplayOneButton();
                    }

                    // The button is enabled even when a heal skill was held back; the enabled
                    // branch below retries the recharge on later frames.
                    uiBtn.isEnabled = true;
                    uiLblNm.text = string.Empty;
                    uiSpt.fillAmount = 0.0f;
                } else {
                    uiLblNm.text = (m_arrHero[nCurIdx].GetSkillCoolDownTimeByIndex(i) - Mathf.Floor(m_arrHero[nCurIdx].GetSkillCoolTimeByIndex(i))).ToString();
                    uiSpt.fillAmount = 1.0f - (m_arrHero[nCurIdx].GetSkillCoolTimeByIndex(i) / m_arrHero[nCurIdx].GetSkillCoolDownTimeByIndex(i));
                }
            } else {                    // Skill Full CharHP Check
                // Once the button is enabled, a finished heal skill that was held back at full
                // health is recharged when the heal fits under maximum HP; other skill types need
                // nothing here.
                if (m_arrHero[nCurIdx].GetSkillCoolTimeByIndex(i) >= m_arrHero[nCurIdx].GetSkillCoolDownTimeByIndex(i)) {
                    if (m_arrHero[nCurIdx].SkillList[i].skillType == "H") {
                        float fHealTotal = m_arrHero[nCurIdx].HealthPoint * m_arrHero[nCurIdx].SkillList[i].skillAttackPoint;
                        if (m_arrHero[nCurIdx].CurrentHealthPoint + fHealTotal <= m_arrHero[nCurIdx].HealthPoint) {
                            m_arrHero[nCurIdx].RechargeSkill(i);
                            DisplayOneButton();
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// For each portrait slot this advances the change and health cooldowns and finds the slot's
    /// hero from the number in its name. A disabled slot comes back after 30 s; in auto-play, if
    /// the active hero is below 30% health, it switches to the next character. While the health
    /// cooldown is under 30 s, the slot's hero heals 1% of maximum HP per second: max 2000 over a
    /// 0.02 s frame gives 2000 × 0.0002 = 0.4 HP.
    /// </summary>
    private void CheckChangeCharacterButtons() {
        // coolTimes, healthCoolTimes and m_charImgList share one index, so the latter two need at
        // least coolTimes.Length entries; the arrays are static on CGameProxy.
        for (int i = 0; i < CGameProxy.coolTimes.Length; i++) {
            CGameProxy.coolTimes[i] += Time.deltaTime;                                  // ChangeCooltime
            CGameProxy.healthCoolTimes[i] += Time.deltaTime;                            // HealthCooltime

            UIButton uiBtn = m_charImgList[i].GetComponent<UIButton>();
            UILabel uiLbl = m_charImgList[i].Find("Label").GetComponent<UILabel>();
            UISprite uiSpt = m_charImgList[i].Find("Cover").GetComponent<UISprite>();

            int nIdx = GetCharacterIndexByHeroNo(int.Parse(m_charImgList[i].name.Split(':')[1]));

            if (!uiBtn.isEnabled) {
                if (CGameProxy.coolTimes[i] >= 30.0f) {
                    uiBtn.isEnabled = true;

                    uiLbl.text = string.Empty;
                    uiSpt.fillAmount = 0.0f;

                    if (AutoPlay) {
                        if (m_hero.CurrentHealthRatio < 0.3f) {
                            int nNext = GetNextCharacter();
                            if (nNext > -1) {
                                ChangeCharacter(nNext);
                            }
                        }
                    }
                }

                // Healing and the countdown label run only while the slot's button is disabled and
                // its health cooldown is below 30 s.
                if (CGameProxy.healthCoolTimes[i] < 30.0f) {
                    uiLbl.text = (30.0f - Mathf.Floor(CGameProxy.healthCoolTimes[i])).ToString();
                    m_arrHero[nIdx].AddHealthPoint(m_arrHero[nIdx].HealthPoint * (Time.deltaTime / 100.0f));
                    uiSpt.fillAmount = 1.0f - (CGameProxy.healthCoolTimes[i] / 30.0f);
                }
            }

            UISlider uiSld = m_charImgList[i].Find("Progress Bar").GetComponent<UISlider>();
            uiSld.value = m_arrHero[nIdx].CurrentHealthRatio;

            // A zero ratio hides the bar completely instead of showing an empty track.
            if (uiSld.value == 0.0f) {
                uiSld.alpha = 0.0f;
            } else {
                uiSld.alpha = 1.0f;
            }
        }
    }
    
    /// <summary>
    /// Returns the closest Monster-tagged object that is not of type "D", or null. Because the
    /// comparison is &lt;=, ties go to the later object in the array. The starting distance of
    /// 10,000,000 acts as infinity, and each Monster-tagged object needs a CMonster component.
    /// </summary>
    private GameObject GetMinDistMonster() {
        GameObject[] arrGmObj = GameObject.FindGameObjectsWithTag("Monster");

        GameObject gmObj = null;
        float fDist = 10000000.0f;      // Max

        foreach (GameObject go in arrGmObj) {
            if (go.tag == "Monster") {
                if (go.GetComponent<CMonster>().Monster.Type == "D") {
                    continue;
                }

                float fTmp = Vector3.Distance(transform.position, go.transform.position);
                if (fTmp <= (fDist)) {
                    gmObj = go;

                    fDist = fTmp;
                }
            }
        }

        return gmObj;
    }

    /// <summary>
    /// Counts every active Monster-tagged object, including type "D" monsters.
    /// </summary>
    private int GetMonsterCount() {
        GameObject[] arrGmObj = GameObject.FindGameObjectsWithTag("Monster");

        return arrGmObj.Length;
    }

    /// <summary>
    /// Depth-first search of trans and all its descendants for an exact name match, testing each
    /// node before its children in child order; it returns null when nothing matches.
    /// </summary>
    private Transform GetTransformByName(Transform trans, string sNm) {
        Transform trnf = null;
        if (trans.name == sNm) {
            return trans;
        }

        foreach (Transform ob in trans) {
            trnf = GetTransformByName(ob, sNm);
            if (trnf != null) {
                return trnf;
            }
        }

        return null;
    }

    /// <summary>
    /// After one second, turns the player toward the camera on the horizontal plane (it keeps its
    /// own y, so there is no tilt). It ends the summon and starts DisplayMessage with 2, the clear
    /// path.
    /// </summary>
    private IEnumerator PlayerCeremony() {
        yield return new WaitForSeconds(1.0f);

        transform.Rotate(new Vector3(0, 180.0f, 0));
        transform.LookAt(new Vector3(Camera.main.transform.position.x, transform.position.y, Camera.main.transform.position.z));

        if (m_smmn != null) {
            m_smmn.Finish();
        }
        StartCoroutine("DisplayMessage", 2);
    }

    /// <summary>
    /// Floating damage number: the shared prefab is configured first (scale, text, outline), so the
    /// instance copies those settings. The copy starts 0.5 above pos_top, tweens up to 4.5 above
    /// it, and is destroyed after 1.6 s.
    /// </summary>
    private void DamageEffect(float fDmg) {
        // Scale is rewritten on every call because DamageCriticalEffect writes a larger scale into
        // the same prefab.
        m_trnfDmgPrf.localScale = new Vector3(0.02f, 0.02f, 1.0f);
        UILabel uiLblDmg = m_trnfDmgPrf.Find("Label").GetComponent<UILabel>();
        uiLblDmg.text = fDmg.ToString();
        uiLblDmg.effectColor = Color.black;
        uiLblDmg.effectDistance = new Vector2(1.0f, 1.0f);

        Transform trnfDmg = Instantiate(m_trnfDmgPrf, m_trnfChar.Find("pos_top").position, Quaternion.identity) as Transform;         
        trnfDmg.position = new Vector3(m_trnfChar.position.x, m_trnfChar.Find("pos_top").position.y + 0.5f, m_trnfChar.position.z);

        TweenPosition tp = trnfDmg.GetComponent<TweenPosition>();
        tp.from = m_trnfChar.Find("pos_top").position + Vector3.up * 0.5f;
        tp.to = m_trnfChar.Find("pos_top").position + Vector3.up * 4.5f;

        TweenAlpha ta = uiLblDmg.transform.GetComponent<TweenAlpha>();
        ta.duration = 1.0f;

        Destroy(trnfDmg.gameObject, 1.6f);
    }

    /// <summary>
    /// Critical version: a bigger label spawned 1.0 above pos_top that shrinks from 0.05 to 0.015
    /// with the rising tween turned off; it is destroyed after 1 s.
    /// </summary>
    private void DamageCriticalEffect(float fDmg) {
        m_trnfDmgPrf.localScale = new Vector3(0.05f, 0.05f, 1.0f);
        UILabel uiLblDmg = m_trnfDmgPrf.Find("Label").GetComponent<UILabel>();
        uiLblDmg.text = fDmg.ToString();
        uiLblDmg.effectColor = Color.black;
        uiLblDmg.effectDistance = new Vector2(1.0f, 1.0f);

        Transform trnfDmg = Instantiate(m_trnfDmgPrf, m_trnfChar.Find("pos_top").position + Vector3.up, Quaternion.identity) as Transform;        
        trnfDmg.position = new Vector3(m_trnfChar.position.x, m_trnfChar.Find("pos_top").position.y + 1.0f, m_trnfChar.position.z);

        TweenAlpha ta = uiLblDmg.transform.GetComponent<TweenAlpha>();
        ta.duration = 1.2f;

        TweenScale tsc = trnfDmg.GetComponent<TweenScale>();
        tsc.from = new Vector3(0.05f, 0.05f, 1.0f);
        tsc.to = new Vector3(0.015f, 0.015f, 1.0f);

        TweenPosition tp = trnfDmg.GetComponent<TweenPosition>();
        tp.enabled = false;

        Destroy(trnfDmg.gameObject, 1.0f);
    }

    /// <summary>
    /// Heal number: the text is written into the prefab before instantiating, and the copy rises
    /// like a damage number and is removed after 1.6 s.
    /// </summary>
    private void HealEffect(float fHeal) {
        m_trnfHealPrf.Find("Label").GetComponent<UILabel>().text = fHeal.ToString();

        Transform trnfHeal = Instantiate(m_trnfHealPrf, m_trnfChar.Find("pos_top").position, Quaternion.identity) as Transform;        
        trnfHeal.position = new Vector3(m_trnfChar.position.x, m_trnfChar.Find("pos_top").position.y + 0.5f, m_trnfChar.position.z);

        TweenPosition tp = trnfHeal.GetComponent<TweenPosition>();
        tp.from = m_trnfChar.Find("pos_top").position + Vector3.up * 0.5f;
        tp.to = m_trnfChar.Find("pos_top").position + Vector3.up * 4.5f;

        Destroy(trnfHeal.gameObject, 1.6f);
    }

    /// <summary>
    /// Only one floating text exists at a time; after its 3 s destroy timer, m_trnfTxt tests equal
    /// to null under Unity's object comparison, so the next call skips the Destroy.
    /// </summary>
    private void TextEffect(string sTxt) {
        if (m_trnfTxt != null) {
            Destroy(m_trnfTxt.gameObject);
        }
        
        UILabel uiLblTxt = m_trnfTxtPrf.Find("Label").GetComponent<UILabel>();
        uiLblTxt.text = sTxt;
        uiLblTxt. effectStyle = UILabel.Effect.Outline;
        uiLblTxt.effectColor = new Color(255, 255, 255);
        uiLblTxt.effectDistance = new Vector2(2, 2);
        
        m_trnfTxt = Instantiate(m_trnfTxtPrf, m_trnfChar.Find("pos_top").position, Quaternion.identity) as Transform;
        m_trnfTxt.position = new Vector3(m_trnfChar.position.x, m_trnfChar.Find("pos_top").position.y + 1.0f, m_trnfChar.position.z);

        Destroy(m_trnfTxt.gameObject, 3.0f);
    }

    /// <summary>
    /// Result presentation: it resets the camera, zooms in to FOV 20, stores nDv in m_nDv for
    /// SaveGameStart and hides the charge and skill effects. nDv 1 takes the death branch and any
    /// other value the clear branch. Which screen appears depends on whether Tutorial equals "Y".
    /// </summary>
    private IEnumerator DisplayMessage(int nDv) {
        Camera.main.GetComponent<CameraSmooth>().Org = true;

        m_fMinFOV = 20.0f;
        m_fInRatio = 0.2f;

        m_bZoomIn = true;
        m_bZoomOut = false;

        m_nDv = nDv;

        m_trnfSevCharge.gameObject.SetActive(false);
        m_uiSprtCrt.transform.parent.Find("GameCrt_FX_ready").gameObject.SetActive(false);
        m_uiOnButton.transform.Find("main_sk_fx_light").gameObject.SetActive(false);
        
        if (nDv == 1) {         // Death
            yield return new WaitForSeconds(1.3f);

            // With Tutorial "Y" a death shows the Result panel; any other value hands off to
            // CUIController.DisplayTutorialDeath.
            if (CGameProxy.Instance.Tutorial == "Y") {
                CMonster[] arrMon = GameObject.FindObjectsOfType<CMonster>();
                UILabel uiLbl = m_trnfUIRoot.Find("GameTextPanel/Result/Label").GetComponent<UILabel>();
                // A death still counts as a win when exactly one CMonster remains, it is of type
                // "B", and its health is at or below zero.
                if (arrMon.Length == 1 && arrMon[0].Monster.Type == "B") {
                    if (arrMon[0].Monster.CurrentHealthPoint <= 0) {
                        uiLbl.text = "Win!";
                        uiLbl.effectColor = new Color(0, 0, 0);
                        uiLbl.color = new Color(1.0f, 0.7058824f, 0.07450981f);

                        PlaySoundHandler((int)ConstDef.SOUNDS.WIN_01);

                        // Rewriting m_nDv makes SaveGameStart record IsWin as true.
                        m_nDv = 2;
                    } else {
                        uiLbl.text = "Lose";
                        uiLbl.effectColor = new Color(0.12941177f, 0.13333334f, 0.13333334f);
                        uiLbl.color = new Color(0.84313726f, 0.83137256f, 0.83137256f);

                        PlaySoundHandler((int)ConstDef.SOUNDS.LOSE_01);

                        // On a loss the navigation agent is halted so the player stays in place
                        // under the panel.
                        m_navMeshAgent.Stop(true);
                    }
                } else {
                    uiLbl.text = "Lose";
                    uiLbl.effectColor = new Color(0.12941177f, 0.13333334f, 0.13333334f);
                    uiLbl.color = new Color(0.84313726f, 0.83137256f, 0.83137256f);

                    PlaySoundHandler((int)ConstDef.SOUNDS.LOSE_01);

                    m_navMeshAgent.Stop(true);
                }
                m_trnfUIRoot.Find("GameTextPanel/Result").gameObject.SetActive(true);
            } else {
                CUIController uiCtrl = m_trnfUIRoot.GetComponent<CUIController>();
                uiCtrl.DisplayTutorialDeath();
            }
        } else {                        // Clear
            // With Tutorial "Y" a clear shows Win after one second; other values play the sound
            // first and then call UpdTutorial.
            if (CGameProxy.Instance.Tutorial == "Y") {
                yield return new WaitForSeconds(1.0f);

                UILabel uiLbl = m_trnfUIRoot.Find("GameTextPanel/Result/Label").GetComponent<UILabel>();
                uiLbl.text = "Win!";
                uiLbl.effectColor = new Color(0, 0, 0);
                uiLbl.color = new Color(1.0f, 0.7058824f, 0.07450981f);

                m_trnfUIRoot.Find("GameTextPanel/Result").gameObject.SetActive(true);

                // A clear reached after the player died shows Win without the win sound.
                if (!m_bDead) {
                    PlaySoundHandler((int)ConstDef.SOUNDS.WIN_01);
                }
            } else {
                PlaySoundHandler((int)ConstDef.SOUNDS.WIN_01);

                yield return new WaitForSeconds(1.0f);

                CUIController uiCtrl = m_trnfUIRoot.GetComponent<CUIController>();
                uiCtrl.UpdTutorial();
            }
        }
    }

    /// <summary>
    /// Called once the result message is done; starting the save by name lets
    /// StopCoroutine("SaveGameStart") stop it.
    /// </summary>
    public void FinishResultMessage() {
        StartCoroutine("SaveGameStart");
    }

    private IEnumerator SaveGameStart() {
        yield return new WaitForSeconds(0.01f);

        m_trnfSevCharge.gameObject.SetActive(false);

        // The handler is attached before IsWin is written, so it is in place when the save
        // completes; each call adds one subscription and each handler run removes one.
        CGameProxy.Instance.SaveGameFinished += SaveGameFinishedHandler;
        if (m_nDv == 1) {
            CGameProxy.Instance.IsWin = false;
        } else {
            CGameProxy.Instance.IsWin = true;
        }
    }
    /// <summary>
    /// Handles the save result: it detaches itself first, so a later save does not call it again,
    /// then splits the result on backticks. Event dungeons pass all fields to OpenEventResult.
    /// Otherwise field 4 equal to "Y" opens the reward popup, and anything else opens the play
    /// result. Outside event dungeons the result needs at least five fields, or the index throws.
    /// </summary>
    public void SaveGameFinishedHandler(string sResult, int nAreaNum, int nAlarm) {
        CGameProxy.Instance.SaveGameFinished -= SaveGameFinishedHandler;
        
        string[] sArrRes = sResult.Split('`');
        
        CUIController uiCtrl = m_trnfUIRoot.GetComponent<CUIController>();
        if (CGameProxy.Instance.IsEventDungeon) {
            uiCtrl.OpenEventResult(sArrRes);
        } else {
            if (sArrRes[4] == "Y") {       // Clear
                // Each TweenPosition on the Result object hides that object and rewinds, so the
                // panel is reset before the popup opens.
                TweenPosition[] arrTweenPosition = m_trnfUIRoot.Find("GameTextPanel/Result").GetComponents<TweenPosition>();
                for (int i = 0; i < arrTweenPosition.Length; i++) {
                    arrTweenPosition[i].gameObject.SetActive(false);

                    arrTweenPosition[i].ResetToBeginning();
                    arrTweenPosition[i].enabled = true;
                }
                uiCtrl.OpenRewardPopup(sArrRes, nAreaNum, nAlarm);
            } else {
                TweenPosition[] arrTweenPosition = m_trnfUIRoot.Find("GameTextPanel/Result").GetComponents<TweenPosition>();
                for (int i = 0; i < arrTweenPosition.Length; i++) {
                    arrTweenPosition[i].gameObject.SetActive(false);

                    arrTweenPosition[i].ResetToBeginning();
                    arrTweenPosition[i].enabled = true;
                }
                uiCtrl.DisplayPlayResult(sArrRes, nAreaNum, nAlarm);
            }
        }
    }
}
