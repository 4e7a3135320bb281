/*
 * Runs the player's per-frame play loop. A tap or click picks either a floor point to walk to
 * through the nav mesh agent or a monster to attack, and the agent's speed then decides whether
 * the animator plays the move, attack or skill state. Update also ends the round when play time
 * passes the time limit, feeds picked-up gold and jewels into the shared totals, eases the
 * camera's field of view and scales animation speed by buffs. SetWing starts the wing skill, and
 * StopSevenSkill drains its gauge and then counts down a cooldown; m_bUseSevenSkill blocks a
 * second start until both phases end. FixedUpdate fades scenery that blocks the camera and
 * restores it later, keeping two index-aligned lists; much shared state lives on the CGameProxy
 * singleton.
 */
using System.Collections;
using UnityEngine;

public partial class CFreePlayer : CCharacter
{
    /// <summary>
    /// 翼スキル
    /// </summary>
    private void SetWing()
    {
        // Passes only when the gauge is full or the hero already has SevenSkillUse set, so a
        // partly charged gauge alone does nothing.
        if (m_hero.BuffGauge < 1f && m_hero.SevenSkillUse == false)
        {
            return;
        }

        // m_bUseSevenSkill is set below and cleared only when StopSevenSkill ends, so this blocks
        // a second start while the drain or cooldown is still running.
        if (m_bUseSevenSkill)
        {
            return;
        }

        // The charge indicator is hidden once the buff fires, so this check keeps rejecting calls
        // until it is shown again.
        if (!m_trnfSevCharge.gameObject.activeSelf)
        {
            return;
        }

        // With an empty gauge the wing effect is skipped, but control still reaches the
        // StartCoroutine call at the end, whose drain loop then exits at once.
        if (m_hero.BuffGauge != 0f)
        {
            // FindChild searches the whole character hierarchy for the mount point, so the effect
            // can follow an animated bone once it is parented there.
            Transform trnfWing = FindChild(m_trnfChar, "pos_wing");
            Transform trnfWingEff = null;

            // The character type selects which of the two prebuilt wing effects is shown.
            if (m_hero.Character.type == "1")
            {
                trnfWingEff = m_trnfWingEff1;
            }
            else if (m_hero.Character.type == "2")
            {
                trnfWingEff = m_trnfWingEff2;
            }
            trnfWingEff.gameObject.SetActive(true);
            trnfWingEff.position = trnfWing.position;
            trnfWingEff.rotation = trnfWing.rotation;
            // Position and rotation are copied before parenting so the effect sits exactly on the
            // mount point; StopSevenSkill parents it back to this object.
            trnfWingEff.parent = trnfWing;
            m_bUseSevenSkill = true;

            // The buff itself applies only when MaxEnchant is exactly 7 and the gauge is full; in
            // other cases only the wing visual and the drain run.
            if (m_hero.MaxEnchant == 7 && m_hero.BuffGauge >= 1f)
            {
                m_hero.UseSevenSkill();

                Instantiate(m_trnfWingBuffEff, m_trnfChar.position, Quaternion.identity);
                // The click effect is spawned under the skill button's parent so it moves with
                // that part of the UI.
                Transform trnfEff = Instantiate(m_trnfSevClick, m_uiSprtSev.transform.parent.position, Quaternion.identity) as Transform;
                trnfEff.parent = m_uiSprtSev.transform.parent;
                trnfEff.localScale = new Vector3(100, 100, 100);
                Renderer[] arrRenderer = trnfEff.GetComponentsInChildren<Renderer>();
                for (int i = 0; i < arrRenderer.Length; i++)
                {
                    // Reading .material gives each renderer its own material instance, so the
                    // queue change does not alter the shared asset.
                    arrRenderer[i].material.renderQueue = 3500;
                }
                m_trnfSevCharge.gameObject.SetActive(false);
            }
        }

        // The coroutine is started by name, so StopCoroutine("StopSevenSkill") can cancel it; 10f
        // is the drain time in seconds.
        StartCoroutine("StopSevenSkill", 10f);
    }

    /// <summary>
    /// Works in two phases: it drains the gauge, then shows the cooldown until the hero's CoolTime
    /// passes. The sprite fill is the source and BuffGauge mirrors it. Example: with a fill of 1
    /// and nTime 10, each frame subtracts deltaTime/10, about 0.00167 at 60 fps, so the gauge
    /// empties after about 10 seconds. Either loop also ends early if SevenSkillUse is cleared
    /// elsewhere.
    /// </summary>
    private IEnumerator StopSevenSkill(float nTime)
    {
        while (m_hero.BuffGauge > 0f && m_hero.SevenSkillUse)
        {
            m_uiSprtSev.fillAmount -= 1f / nTime * Time.deltaTime;
            m_hero.BuffGauge = m_uiSprtSev.fillAmount;

            yield return null;
        }

        // RemoveSevenSkill is called only for a nonzero duration.
        if (nTime != 0f)
        {
            m_hero.RemoveSevenSkill();
        }

        // The last frame's subtraction can overshoot below zero, so the gauge is clamped back to
        // zero.
        if (m_hero.BuffGauge < 0f)
        {
            m_hero.BuffGauge = 0f;
        }

        // Undoes the attach done in SetWing: the effect is hidden and parented back to this object
        // so it stops following the wing point.
        Transform trnfWingEff = null;
        if (m_hero.Character.type == "1")
        {
            trnfWingEff = m_trnfWingEff1;
            trnfWingEff.gameObject.SetActive(false);
            trnfWingEff.parent = transform;
        }
        else if (m_hero.Character.type == "2")
        {
            trnfWingEff = m_trnfWingEff2;
            trnfWingEff.gameObject.SetActive(false);
            trnfWingEff.parent = transform;
        }

        // The dim overlay and countdown label are found by child name under the button's parent,
        // so renaming those objects breaks this lookup.
        UISprite uiSprtDim = m_uiSprtSev.transform.parent.Find("BackgroundOff").GetComponent<UISprite>();
        UILabel uilbCnt = m_uiSprtSev.transform.parent.Find("Label").GetComponent<UILabel>();
        // CoolTime is an absolute play-time deadline. Example: CoolTime 50 and PlayTime 35.4 leave
        // 14.6 seconds, giving a dim fill of 14.6/30 ≈ 0.49 and the label "15" from (int)14.6 + 1;
        // a remainder of 30 seconds or more fills the overlay completely.
        while (m_hero.CoolTime > CGameProxy.Instance.PlayTime && m_hero.SevenSkillUse)
        {
            float fTime = CGameProxy.Instance.PlayTime;
            float fClTime = m_hero.CoolTime - fTime;
            uiSprtDim.fillAmount = fClTime / 30f;
            uilbCnt.text = ((int)fClTime + 1).ToString();
            yield return null;
        }

        // Clearing both flags lets the checks at the top of SetWing pass again.
        m_hero.SevenSkillUse = false;
        m_bUseSevenSkill = false;
    }

    /// <summary>
    /// Checks the parent first and then every descendant in hierarchy order, returning the first
    /// name match or null. GetComponentsInChildren skips inactive children by default, so a
    /// disabled mount point is not found.
    /// </summary>
    private Transform FindChild(Transform trnfParent, string sName)
    {
        if (trnfParent.name == sName)
        {
            return trnfParent;
        }

        Transform[] arrTrnfChild = trnfParent.GetComponentsInChildren<Transform>();
        for (int i = 0; i < arrTrnfChild.Length; i++)
        {
            if (arrTrnfChild[i].name == sName)
            {
                return arrTrnfChild[i];
            }
        }

        return null;
    }

    /// <summary>
    /// Does nothing once the player is stopped, finished or dead. A new ally spawns only when the
    /// summon hero has health and none exists yet; with zero health the reference is dropped.
    /// </summary>
    public void Summon()
    {
        if (m_bStop || m_bFinish || m_bDead)
        {
            return;
        }

        if (CGameProxy.Instance.SummonHeroVO.CurrentHealthPoint > 0)
        {
            if (m_smmn == null)
            {
                // The ally appears one unit right of the player and one unit toward negative z, at
                // a fixed height of 2.8.
                Transform trnfSmmn = Instantiate(Resources.Load("Summon", typeof(Transform)), new Vector3(transform.position.x + 1f, 2.8f, transform.position.z - 1f), Quaternion.identity) as Transform;
                m_smmn = trnfSmmn.GetComponent<CSummon>();
                trnfSmmn.name = "Summon";
                CGameProxy.Instance.SummonHeroVO.Init();
                m_smmn.Hero = CGameProxy.Instance.SummonHeroVO;

                // Builds colon-joined records of used mercenaries, plain for the first and
                // appended after that, so account and hero lists stay aligned; for example "12"
                // becomes "12:34".
                if (CGameProxy.Instance.UseMercenaryList == string.Empty)
                {
                    // MercenaryList needs at least one entry here; index 0 is consumed and removed
                    // below, so each summon takes the next mercenary in the list.
                    CGameProxy.Instance.UseMercenaryList = CGameProxy.Instance.MercenaryList[0].AccountNo.ToString();
                    CGameProxy.Instance.UseMercenaryHeroList = CGameProxy.Instance.MercenaryList[0].HeroNo.ToString();
                }
                else
                {
                    CGameProxy.Instance.UseMercenaryList = CGameProxy.Instance.UseMercenaryList + ":" + CGameProxy.Instance.MercenaryList[0].AccountNo.ToString();
                    CGameProxy.Instance.UseMercenaryHeroList = CGameProxy.Instance.UseMercenaryHeroList + ":" + CGameProxy.Instance.MercenaryList[0].HeroNo.ToString();
                }

                CGameProxy.Instance.MercenaryList.RemoveAt(0);

                Transform trnfSmoke = Instantiate(m_bundleEffs.Load("rpmfx_change_smoke", typeof(Transform)), trnfSmmn.position, trnfSmmn.rotation) as Transform;
                // The smoke effect destroys itself after one second.
                Destroy(trnfSmoke.gameObject, 1f);

                // 味方召喚
                // SE
                PlaySoundHandler(62);

                // IgnoreLayerCollision changes the physics settings for the whole scene, not just
                // this ally, and lasts until something turns it off.
                Physics.IgnoreLayerCollision(LayerMask.NameToLayer("Default"), LayerMask.NameToLayer("Summon"), true);
            }
        }
        else
        {
            m_smmn = null;
        }

        // Runs whether or not an ally spawned; after the first call the summon button stays
        // disabled while IsUseMercenary remains true.
        if (CGameProxy.Instance.IsUseMercenary == false)
        {
            CGameProxy.Instance.IsUseMercenary = true;
            Transform trnfBtn = m_trnfUIRoot.Find("Panel/SummonButton");
            trnfBtn.GetComponent<UIButton>().enabled = false;
            trnfBtn.GetComponent<UIButton>().SetState(UIButtonColor.State.Disabled, true);
        }
    }

    /// <summary>
    /// Waits 0.1 s, shows the battle start banner, waits 2 s, then enables the toggle and clears
    /// m_bStop. Update's input and movement block is gated on m_bStop, so nothing responds before
    /// this finishes; auto play then starts GoNext.
    /// </summary>
    IEnumerator StartPlayGame()
    {
        yield return new WaitForSeconds(0.1f);

        m_trnfUIRoot.Find("GameTextPanel/BattleStart").gameObject.SetActive(true);

        yield return new WaitForSeconds(2f);

        m_uiToggle.enabled = true;

        m_bStop = false;

        CGameProxy.Instance.IsStart = true;

        if (AutoPlay == true)
        {
            StartCoroutine("GoNext");
        }
    }

    /// <summary>
    /// Skips the banner and the toggle, always starts GoNext after one second and leaves m_bStop
    /// unchanged.
    /// </summary>
    IEnumerator StartGame()
    {
        yield return new WaitForSeconds(1f);

        CGameProxy.Instance.IsStart = true;
        StartCoroutine("GoNext");
    }

    /// <summary>
    /// Reuses the battle start banner with a larger font and tutorial text; it only shows the
    /// banner and starts nothing.
    /// </summary>
    public void StartTutorialPlay()
    {
        UILabel uiLbl = m_trnfUIRoot.Find("GameTextPanel/BattleStart/Label").GetComponent<UILabel>();
        uiLbl.fontSize = 50;
        uiLbl.text = "全ての敵を倒せ！";
        m_trnfUIRoot.Find("GameTextPanel/BattleStart").gameObject.SetActive(true);
    }

    public void StartPlayGameHandler()
    {
        StartCoroutine("StartPlayGame");
    }

    /// <summary>
    /// The proxy outlives this object, so its poison, bleed and fire counters are reset here before
    /// the fade lists are emptied.
    /// </summary>
    void OnDestroy()
    {
        if (CGameProxy.Instance != null)
        {
            CGameProxy.Instance.PoisonCount = 0;
            CGameProxy.Instance.PoisonDamage = 0;
            CGameProxy.Instance.BloodCount = 0;
            CGameProxy.Instance.BloodDamage = 0;
            CGameProxy.Instance.FireCount = 0;
            CGameProxy.Instance.FireDamage = 0;
        }

        m_gmObjHit.Clear();
        m_gmObjHit = null;
        m_gmObjHitSd.Clear();
        m_gmObjHitSd = null;
    }

    /// <summary>
    /// シュバりを発動させる
    /// </summary>
    IEnumerator PlayAutoSkill()
    {
        // Loops for the life of the coroutine, waking every 0.5 to 1 seconds at random. On the
        // first eligible pass m_bStart picks a single random skill index from 0 to Count-1, since
        // the int Range excludes its upper bound. Later passes try every index in order, and
        // UseAutoSkill decides whether each one fires.
        while (true)
        {
            float fRnd = UnityEngine.Random.Range(0.5f, 1f);
            yield return new WaitForSeconds(fRnd);

            if (AutoPlay && m_bFever == false && m_bStop == false && m_bDead == false && m_bFinish == false && m_bStop == false)
            {
                if (m_bStart)
                {
                    int nRnd = UnityEngine.Random.Range(0, m_hero.SkillList.Count);
                    m_bStart = false;
                    UseAutoSkill(nRnd);
                }
                else
                {
                    for (int i = 0; i < m_hero.SkillList.Count; i++)
                    {
                        UseAutoSkill(i);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Runs in a fixed order: pinch detection, tap handling, move or attack state from the agent's
    /// speed, time limit, selection marker, button checks, currency feed, zoom, timer UI and
    /// animation speed.
    /// </summary>
    void Update()
    {
        Vector3 v3MyPos = transform.position;

        // Two or more touches, or lifting a finger during a pinch, enter zoom mode and record the
        // finger count; taps are ignored until every finger is lifted, which then triggers a zoom
        // out.
        if (Input.touchCount > 1 || (m_bTouchZoom == true && m_nTFingerCnt > Input.touchCount))
        {
            m_nTFingerCnt = Input.touchCount;
            m_bTouchZoom = true;
        }

        if (m_bTouchZoom == true && Input.touchCount == 0)
        {
            m_bTouchZoom = false;
            m_bZoomOut = true;
        }

        if (m_bDead == false && m_bFinish == false && m_bStop == false)
        {
            // A single touch not over a UI widget is first cast through the UI camera; a hit on a
            // collider tagged Button suppresses the world ray.
            if (Input.touchCount == 1 && m_bTouchZoom == false && UICamera.hoveredObject == null)
            {
                bool bBtn = false;
                Ray rayBtn = camUI.ScreenPointToRay(Input.mousePosition);
                RaycastHit hit;

                if (Physics.Raycast(rayBtn, out hit, 100f))
                {
                    if (hit.collider.tag == "Button")
                    {
                        bBtn = true;
                    }
                }

                Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
                
                if (bBtn == false)
                {
                    if (Physics.Raycast(ray, out hit, 100f))
                    {
                        // The target keeps the player's own height, so the agent gets only a
                        // horizontal goal.
                        m_v3TargetPoint = new Vector3(hit.point.x, v3MyPos.y, hit.point.z);

                        if (hit.collider.tag == "Floor" || hit.collider.tag == "Warp" || hit.collider.tag == "Trap" || hit.collider.tag == "Trans")
                        {
                            // For a Trans hit, the ray is cast again through everything. The first
                            // monster in the hit array that is not the current target is attacked
                            // and Update returns early; floor hits move the target point. If
                            // neither is found, control falls through to walking.
                            if (hit.collider.tag == "Trans")
                            {
                                RaycastHit[] arrHit = Physics.RaycastAll(ray, 100f);

                                for (int i = 0; i < arrHit.Length; i++)
                                {
                                    if (arrHit[i].collider.transform.parent != null && arrHit[i].collider.transform.parent.tag == "Monster")
                                    {
                                        if (m_trgtMon != arrHit[i].collider.transform.parent.gameObject)
                                        {
                                            if (!AutoPlay)
                                            {
                                                SetAttackButton(false);
                                            }
                                            // Returning here skips the rest of this frame's
                                            // Update, including the timer, the currency feed and
                                            // the zoom.
                                            AttackMonster("A", arrHit[i].collider.transform.parent.gameObject, m_hero.AttackRange);
                                            return;
                                        }
                                    }
                                    else if (arrHit[i].collider.tag == "Floor")
                                    {
                                        m_v3TargetPoint = new Vector3(arrHit[i].point.x, v3MyPos.y, arrHit[i].point.z);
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
                            // Walking cancels any attack or skill: targets are cleared, the skill
                            // index is reset to -1 in the animator, and the attack effect and
                            // selection marker are destroyed.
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

                            // The path is checked first, so only a complete path moves the agent;
                            // a partial or invalid path leaves the old destination and only
                            // removes the pointer.
                            NavMeshPath path = new NavMeshPath();
                            m_navMeshAgent.CalculatePath(m_v3TargetPoint, path);

                            if (path.status == NavMeshPathStatus.PathComplete)
                            {
                                m_navMeshAgent.SetDestination(m_v3TargetPoint);
                                m_navMeshAgent.stoppingDistance = 0.5f;

                                if (m_smmn != null)
                                {
                                    // The ally is sent to the same destination with true here and
                                    // false when chasing monsters.
                                    m_smmn.Run(m_navMeshAgent.destination, true);
                                }

                                // A single pointer instance is kept and moved instead of spawning
                                // a new one.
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
                                if (m_trnfTargetPointer != null)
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
                        else if (hit.collider.transform.parent != null && hit.collider.transform.parent.tag == "Monster")
                        {
                            // Tapping the current target again does nothing; only a different
                            // monster starts a new attack.
                            if (m_trgtMon != hit.collider.transform.parent.gameObject)
                            {
                                AttackMonster("A", hit.collider.transform.parent.gameObject, m_hero.AttackRange);

                                if (m_smmn != null)
                                {
                                    m_smmn.Run(m_navMeshAgent.destination, false);
                                }
                            }
                        }
                    }
                }
            }

            // A speed above 0.1 counts as moving. While chasing, the agent keeps heading for the
            // target until it is within range plus ReviseRange, then stops. Example: SkillRange 3
            // and ReviseRange 1 make it stop 4 units away.
            if (m_navMeshAgent.velocity.magnitude > 0.1f)
            {
                // Switches to the move state only on the first moving frame.
                if (IsMove == false)
                {
                    IsAttack = false;
                    m_bDamage = false;
                    IsMove = true;
                    m_animator.SetBool("IsMove", IsMove);
                    m_animator.SetBool("IsDamage", m_bDamage);
                }

                // The run effect is created once, kept under the player by LateUpdate and
                // destroyed when the player stops.
                if (m_trnfRunEff == null)
                {
                    m_trnfRunEff = Instantiate(m_trnfRunEffPrf, v3MyPos + transform.forward, Quaternion.identity) as Transform;
                }

                if (m_trgtSkMon != null && m_trgtSkMon.tag == "Monster")
                {
                    if (m_hero.SelectedSkillIndex > -1)
                    {
                        CFreeMonster mon = m_trgtSkMon.GetComponent<CFreeMonster>();

                        // 攻撃できる距離
                        if (Vector3.Distance(m_trgtSkMon.transform.position, v3MyPos) > m_hero.SkillRange + mon.ReviseRange)
                        {
                            m_navMeshAgent.SetDestination(m_trgtSkMon.transform.position);
                            m_navMeshAgent.stoppingDistance = m_hero.SkillRange + mon.ReviseRange;

                            if (m_smmn != null)
                            {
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
                    CFreeMonster mon = m_trgtMon.GetComponent<CFreeMonster>();

                    if (Vector3.Distance(m_trgtMon.transform.position, v3MyPos) > m_hero.AttackRange + mon.ReviseRange)
                    {
                        m_navMeshAgent.SetDestination(m_trgtMon.transform.position);
                        m_navMeshAgent.stoppingDistance = m_hero.AttackRange + mon.ReviseRange;

                        if (m_smmn != null)
                        {
                            m_smmn.Run(m_navMeshAgent.destination, false);
                        }
                    }
                    else
                    {
                        m_navMeshAgent.Stop(true);
                    }
                }

                // Every moving frame forces the move animation and clears the attack and damage
                // flags.
                IsAttack = false;
                m_bDamage = false;
                IsMove = true;
                m_animator.SetBool("IsMove", IsMove);
                m_animator.SetBool("IsAttack", IsAttack);
                m_animator.SetBool("IsDamage", m_bDamage);
            }
            else
            {
                // On the first still frame, while IsMove is still true, the run effect and pointer
                // are removed.
                if (IsMove == true)
                {
                    if (m_trnfRunEff != null)
                    {
                        Destroy(m_trnfRunEff.gameObject);
                    }
                    if (m_trnfTargetPointer != null)
                    {
                        Destroy(m_trnfTargetPointer.gameObject);
                    }
                }

                if (m_trgtSkMon != null && m_trgtSkMon.tag == "Monster")
                {
                    if (m_hero.SelectedSkillIndex > -1)
                    {
                        CFreeMonster mon = m_trgtSkMon.GetComponent<CFreeMonster>();

                        // Adds 0.5 of slack so an agent that stops slightly short still counts as
                        // in range; with range 3 and ReviseRange 1, any distance up to 4.5 starts
                        // the skill.
                        if (Vector3.Distance(m_trgtSkMon.transform.position, v3MyPos) <= m_hero.SkillRange + mon.ReviseRange + 0.5f)
                        {
                            if (m_hero.SelectedSkillIndex > -1)
                            {
                                transform.LookAt(m_trgtSkMon.transform.position);
                                // アニメーション開始
                                m_animator.SetInteger("SkillIdx",  m_hero.SelectedSkillIndex);
                                m_bSkill = true;

                                // The close-up zoom happens only when the monster's type is not
                                // "X" and the hero's attack range is below 5; it also cancels a
                                // pending zoom out.
                                if (mon.type != "X" && m_hero.AttackRange < 5f)
                                {
                                    m_bZoomIn = true;
                                    m_bZoomOut = false;
                                }
                            }
                        }
                    }
                }
                else if (m_trgtMon != null && m_trgtMon.tag == "Monster")
                {
                    CFreeMonster mon = m_trgtMon.GetComponent<CFreeMonster>();
                    // !IsAttack makes the attack start once; moving or a new tap clears it.
                    if (Vector3.Distance(m_trgtMon.transform.position, v3MyPos) <= m_hero.AttackRange + mon.ReviseRange + 0.5f && !IsAttack)
                    {
                        transform.LookAt(m_trgtMon.transform.position);
                        IsMove = false;
                        IsAttack = true;

                        // アニメーション開始
                        m_animator.SetBool("IsAttack", IsAttack);
                        m_animator.SetBool("IsMove", IsMove);

                        if (mon.type != "X" && m_hero.AttackRange < 5f)
                        {
                            m_bZoomIn = true;
                            m_bZoomOut = false;
                        }
                    }
                }
                else if (m_hero.SelectedSkillIndex > -1)
                {
                    // A skill chosen without a target plays in place once, guarded by m_bSkill.
                    if (!m_bSkill)
                    {
                        IsMove = false;
                        // アニメーション開始
                        m_animator.SetBool("IsMove", IsMove);
                        m_animator.SetInteger("SkillIdx", m_hero.SelectedSkillIndex);
                        m_bSkill = true;
                    }
                }
                else
                {
                    // When idle in auto play, GoNext starts on the frame the player stops or when
                    // a leftover selection marker is destroyed; IsMove is cleared below so the
                    // first case does not repeat every frame.
                    if (AutoPlay)
                    {
                        if (IsMove)
                        {
                            StartCoroutine("GoNext");
                        }
                        else
                        {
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

        if (m_bDead == false && m_bFinish == false)
        {
            // 制限時間が終わった
            if (CGameProxy.Instance.PlayTime > CGameProxy.Instance.TimeAttack)
            {
                // Because m_bFinish is set here, the round ends only once, and the flag also shuts
                // off this block and the input handling.
                m_trnfUIRoot.Find("GameTextPanel/Hurryup/Label").GetComponent<UILabel>().text = CGameProxy.Instance.PlayRemainTime;

                // デバフ削除
                RemoveDebuff();
                RemoveFever();
                m_trnfDanger.gameObject.SetActive(false);
                m_trnfUIRoot.Find("GameTextPanel/Hurryup").gameObject.SetActive(false);
                m_trnfFever.gameObject.SetActive(false);

                // プレイヤーのナビメッシュを止める
                m_navMeshAgent.Stop(true);

                m_bFinish = true;


                IsMove = false;
                IsAttack = false;
                m_animator.SetBool("IsMove", IsMove);
                m_animator.SetBool("IsAttack", IsAttack);
                m_animator.SetBool("IsFinish", m_bFinish);

                m_trgtMon = null;
                m_trgtSkMon = null;

                if (m_trnfTargetPointer != null)
                {
                    Destroy(m_trnfTargetPointer.gameObject);
                }

                CGameProxy.Instance.IsStart = false;

                // DisplayMessage is started by name with the argument 2.
                StartCoroutine("DisplayMessage", 2);
            }
            else if ((int)(CGameProxy.Instance.TimeAttack - CGameProxy.Instance.PlayTime) == N_SMN_TIME)
            {
                // The remaining time is truncated to whole seconds, so this matches for a full
                // second of frames and DisplayHurryup runs on each of them; with N_SMN_TIME at 30,
                // any value from 30.0 up to 30.99 matches.
                DisplayHurryup();
            }
        }

        // The selection marker floats one unit above the target each frame, and the skill target
        // takes priority; within skill range the player keeps facing it.
        if (m_trgtSkMon != null && m_trgtSkMon.tag == "Monster")
        {
            if (m_trnfMonSel != null)
            {
                m_trnfMonSel.transform.position = new Vector3(m_trgtSkMon.transform.position.x, m_trgtSkMon.transform.position.y + 1f, m_trgtSkMon.transform.position.z);
            }
            if (m_hero.SelectedSkillIndex > -1)
            {
                CFreeMonster mon = m_trgtSkMon.GetComponent<CFreeMonster>();
    
                if (Vector3.Distance(m_trgtSkMon.transform.position, v3MyPos) <= m_hero.SkillRange + mon.ReviseRange)
                {
                    transform.LookAt(m_trgtSkMon.transform.position);
                }
            }
        }
        else if (m_trgtMon != null && m_trgtMon.tag == "Monster")
        {
            if (m_trnfMonSel != null)
            {
                m_trnfMonSel.transform.position = new Vector3(m_trgtMon.transform.position.x, m_trgtMon.transform.position.y + 1f, m_trgtMon.transform.position.z);
            }
        }

        CheckSkillButton();
        CheckChangeCharacterButtons();
        CheckActiveItem();
        CheckSummonTime();

        // Moves pending gold into TempGold at 10 per frame while more than 10 is left, then 1 per
        // frame. Example: 25 goes to 15, then 5, then down to 0 in five steps, seven frames in
        // all.
        if (m_nGold > 0)
        {
            if (m_nGold > 10)
            {
                m_nGold -= 10;
                CGameProxy.Instance.TempGold += 10;
            }
            else
            {
                m_nGold--;
                CGameProxy.Instance.TempGold++;
            }
            // "###,##0" always prints at least one digit and groups thousands, so 12345 shows as
            // "12,345" with the current culture's separator.
            m_uiLblDropGold.text = CGameProxy.Instance.TempGold.ToString("###,##0");
        }

        if (m_nJewel > 0)
        {
            if (m_nJewel > 10)
            {
                m_nJewel -= 10;
                CGameProxy.Instance.TempJewel += 10;
            }
            else
            {
                m_nJewel--;
                CGameProxy.Instance.TempJewel++;
            }
            m_uiLblDropJewel.text = CGameProxy.Instance.TempJewel.ToString("###,##0");
        }

        // The zoom steps a fixed amount each frame, so it depends on frame rate; it clamps at the
        // limit and clears its flag there.
        if (m_bZoomIn == true)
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

        if (m_bZoomOut == true)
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
            else
            {
                m_bZoomOut = false;
            }
        }

        // Under 15 seconds left, the timer text is wrapped in the label's [FF0000]...[-] color
        // tags.
        if (CGameProxy.Instance.TimeAttack - CGameProxy.Instance.PlayTime < 15f)
        {
            m_lblTimer.text = "[FF0000]" + CGameProxy.Instance.PlayRemainTime + "[-]";
        }
        else
        {
            m_lblTimer.text = CGameProxy.Instance.PlayRemainTime;
        }

        m_lblTimer.transform.parent.GetComponent<UISlider>().value = CGameProxy.Instance.TimeProgress;

        // In the attack state, animation speed is scaled by the attack-speed buff; in the move
        // state, the move-speed buff scales it and the agent speed is synced to MoveSpeed each
        // frame. For example, a buff of 0.2 gives 1.2. Other states run at 1.
        AnimatorStateInfo currState = m_animator.GetCurrentAnimatorStateInfo(0);
        if (currState.nameHash == m_nAtkState)
        {
            m_animator.speed = 1f +  m_hero.TotalBuffAttackSpeed;
        }
        else if (currState.nameHash == m_nMvState)
        {
            m_navMeshAgent.speed = m_hero.MoveSpeed;
            m_animator.speed = 1f +  m_hero.TotalBuffMoveSpeed;
        }
        else
        {
            m_animator.speed = 1f;
        }
    }

    /// <summary>
    /// Runs after this frame's movement, so the HP bar and run effect follow the player's final x
    /// and z while keeping their own height.
    /// </summary>
    void LateUpdate()
    {
        Vector3 v3MyPos = transform.position;

        if (m_trnfHpBar != null)
        {
            m_trnfHpBar.transform.position = new Vector3(v3MyPos.x, m_trnfHpBar.position.y, v3MyPos.z);
        }
        if (m_trnfRunEff != null)
        {
            m_trnfRunEff.transform.position = new Vector3(v3MyPos.x, m_trnfRunEff.position.y, v3MyPos.z);
        }
        if (m_trnfTxt != null)
        {
            // The floating text sits one unit above the character's pos_top child.
            m_trnfTxt.position = new Vector3(v3MyPos.x, m_trnfChar.Find("pos_top").position.y + 1f, v3MyPos.z);
        }
    }

    /// <summary>
    /// Casts a ray from one unit ahead of the player toward the camera and makes each blocking
    /// object with a MeshRenderer 30% transparent. Its original shader is saved in m_gmObjHitSd at
    /// the same index as the object in m_gmObjHit; both lists are added to and removed from
    /// together, so they stay aligned.
    /// </summary>
    void FixedUpdate()
    {
        Vector3 v3MyPos = transform.position;
        Ray ray = new Ray(v3MyPos + transform.forward, Camera.main.transform.position - v3MyPos); 
        RaycastHit[] hits; 
        hits = Physics.RaycastAll(ray, 100.0f);

        for (int i = 0; i < hits.Length; i++)
        {
            // Colliders tagged Character are never faded, and already faded objects are skipped so
            // their original shader is not overwritten with the transparent one.
            if (hits[i].collider.tag != "Character")
            {
                bool bExist = false;
                for (int j = 0; j < m_gmObjHit.Count; j++)
                {
                    if (hits[i].collider.gameObject == m_gmObjHit[j])
                    {
                        bExist = true;
                        break;
                    }
                }
                if (!bExist)
                {
                    // An object without a MeshRenderer is never added, so the restore loop below
                    // only sees objects that have one.
                    string sSpName = "Transparent/Diffuse";
                    MeshRenderer mshRndr = hits[i].collider.gameObject.GetComponent<MeshRenderer>();
                    if (mshRndr != null)
                    {
                        // マテリアルの透明度を変える場合
                        m_gmObjHitSd.Add(mshRndr.material.shader);
                        mshRndr.material.shader = Shader.Find(sSpName);
                        mshRndr.materials[0].renderQueue = 2500;        // マテリアル順を変えるが透明度を残したまま
                        if (mshRndr.material.HasProperty("_Color"))
                        {
                            Color col = mshRndr.material.GetColor("_Color");
                            mshRndr.material.SetColor("_Color", new Color(col.r, col.g, col.b, 0.3f));
                        }

                        m_gmObjHit.Add(hits[i].collider.gameObject);
                    }
                }
            }
        }

        // Iterates backward so RemoveAt does not skip the next element; an object the ray no
        // longer hits gets its saved shader back.
        for (int i = m_gmObjHit.Count - 1; i >= 0; i--)
        {
            bool bFind = false;
            for (int j = 0; j < hits.Length; j++)
            {
                if (m_gmObjHit[i] == hits[j].collider.gameObject)
                {
                    bFind = true;
                    break;
                }
            }
            if (!bFind)
            {
                MeshRenderer mshRndr = m_gmObjHit[i].GetComponent<MeshRenderer>();
                mshRndr.material.shader = m_gmObjHitSd[i];
                // Alpha is set back to 1 only when the saved shader is Transparent/Cutout/Diffuse.
                if (m_gmObjHitSd[i].name == "Transparent/Cutout/Diffuse")
                {
                    if (mshRndr.material.HasProperty("_Color"))
                    {
                        Color col = mshRndr.material.GetColor("_Color");
                        mshRndr.material.SetColor("_Color", new Color(col.r, col.g, col.b, 1f));
                    }
                }
                m_gmObjHit.RemoveAt(i);
                m_gmObjHitSd.RemoveAt(i);
            }
        }
    }
}
