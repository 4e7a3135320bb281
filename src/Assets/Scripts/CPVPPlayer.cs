/*
 * Runs the player-side fighter in a PVP match. It builds the character model, HP bar and effects,
 * then each frame steers a NavMeshAgent toward an object tagged "Monster" and switches animator
 * flags between moving, attacking and casting skills, while advancing the skill and active-item
 * cooldowns shown in the UI. GoNext picks a target and hands it to AttackMonster; animation
 * callbacks deal the hits and restart GoNext, and PlayAutoSkill selects skills at random
 * intervals. Hits taken enter through Damaged and SkillDamaged, which scale damage by defence,
 * apply knockback, damage over time or stuns, and pass through DamageProcess for death handling.
 * Hero must be set before StartPlayGame, and m_bStop, m_bDead and m_bFinish gate nearly all
 * behaviour.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CPVPPlayer : CCharacter {

    /// <summary>
    /// Stays true until PlayAutoSkill makes its first pick, which uses a random skill index. Reset
    /// sets it back to true, so each new round opens with a random skill.
    /// </summary>
    private bool m_bStart = true;
    /// <summary>
    /// Starts true, so Update stays idle until StartPlayGame clears it. Stun-type skill hits set it
    /// again, and the Process* coroutines clear it once no control effect remains. RemoveDebuff
    /// also clears it, which is why Reset sets it again after calling RemoveDebuff.
    /// </summary>
    private bool m_bStop = true;

    /// <summary>
    /// Tag every targeting and hit check compares against. An opponent counts as a valid target
    /// only while its object carries this tag.
    /// </summary>
    const string STR_TARGET = "Monster";

    /// <summary>
    /// The scene object named "PVPPlayer"; Init copies its rotation onto this object.
    /// </summary>
    private Transform m_trnfOwner;
    /// <summary>
    /// The instantiated model. Effects attach to its named anchors "pos_top", "pos_damage",
    /// "pos_middle", "pos_bullet" and "pos_wing", which are looked up by name whenever they are
    /// needed.
    /// </summary>
    private Transform m_trnfChar;
    private AssetBundle m_bundleEffs;
    private AssetBundle m_bundleSnds;
    /// <summary>
    /// These flags mirror the animator bools IsMove, IsAttack, IsDead, IsDamage and IsFinish. They
    /// are written together with the animator so both stay in step.
    /// </summary>
    private bool m_bMove;
    private bool m_bAttack;
    private bool m_bDead;
    private bool m_bDamage;
    private bool m_bFinish;
    private CHeroVO m_heroVO;
    private Animator m_animator;
    private NavMeshAgent m_navMeshAgent;
    private Transform m_trnfTargetPointerPrf;
    private Transform m_trnfTargetPointer;
    private Transform m_trnfHpBarPrf;
    private Transform m_trnfHpBar;
    /// <summary>
    /// Normal attack target. m_trgtSkMon below is the target of a pending skill, and Update checks
    /// that one first, so a skill target overrides the normal one.
    /// </summary>
    private GameObject m_trgtMon;
    private GameObject m_trgtSkMon;
    private Vector3 m_v3TargetPoint;
    /// <summary>
    /// Name hashes of the attack and run states. Update compares them with the current state to
    /// pick the animator speed.
    /// </summary>
    private int m_nAtkState;
    private int m_nMvState;
    private Transform m_trnfAtkEff;
    private Transform m_trnfHealPrf;
    private Transform m_trnfDmgPrf;
    private Transform m_trnfCrtTxtPrf;
    private Transform m_trnfRunEffPrf;
    private Transform m_trnfRunEff;
    private Transform m_trnfTxtPrf;
    private Transform m_trnfTxt;
    /// <summary>
    /// Set once SkillIdx has been written to the animator for a cast. Cleared by UseAutoSkill and
    /// by the "skill" animation end. While it is set, Update stops the agent instead of chasing the
    /// normal target.
    /// </summary>
    private bool m_bSkill;
    /// <summary>
    /// Debuff lengths in seconds, saved when the debuff lands and read by the StartDebuff*
    /// coroutines.
    /// </summary>
    private int m_nDebufAtkTm;
    private int m_nDebufDefTm;
    private int m_nDebufAtkSpdTm;
    private Transform m_trnfDebufAtk;
    private Transform m_trnfDebufDef;
    private Transform m_trnfDebufAtkSpd;
    private Transform m_trnfPosn;
    private Transform m_trnfBld;
    private Transform m_trnfFire;
    private Transform m_trnfStun;
    private Transform m_trnfIce;
    private Transform m_trnfPanic;
    private Transform m_trnfElcStk;
    /// <summary>
    /// Remaining 0.5-second ticks and damage per tick for poison, bleed and fire. SkillDamaged sets
    /// them, and the Process* loops count them down.
    /// </summary>
    private int m_nPosnCnt;
    private int m_nPosnDmg;
    private int m_nBldCnt;
    private int m_nBldDmg;
    private int m_nFireCnt;
    private int m_nFireDmg;
    /// <summary>
    /// Number of overlapping applications still running for each control effect. The visual is
    /// removed only when the count for its kind reaches zero.
    /// </summary>
    private int m_nStunCnt;
    private int m_nIceCnt;
    private int m_nPanicCnt;
    private int m_nEShkCnt;
    /// <summary>
    /// Set the first time health falls to half or below, so TakeBreak runs only once.
    /// </summary>
    private bool m_bHalf;
    private Transform m_trnfActPrf;
    /// <summary>
    /// True for the 10-second window that SetWing opens and StopSevenSkill or death closes. It is
    /// exposed through UseSevenSkill, and in this file the same flag on the enemy stops gauge
    /// charging.
    /// </summary>
    private bool m_bUseSevenSkill;
    private Transform m_trnfWingEff1;
    private Transform m_trnfWingEff2;
    private Transform m_trnfWingBuffEff;
    private Transform m_trnfActEff;

    public CHeroVO Hero {
        get {
            return m_heroVO;
        }
        // The running loops are stopped before the hero is swapped, so they cannot act on the new
        // hero in the middle of a frame. The new hero gets a fixed skill move speed of 0.3, and
        // Init then rebuilds the model. StartPlayGame must run again to restart the loops.
        set {
            StopCoroutine("GoNext");
            StopCoroutine("PlayAutoSkill");
            m_heroVO = value;
            m_heroVO.SkillMoveSpeed = 0.3f;   
            Init();
        }
    }

    private Transform m_trnfRoot;
    private UISlider m_slider;

    public GameObject TargetMonster {
        get {
            return m_trgtMon;
        }
        set {
            m_trgtMon = value;
        }
    }

    /// <summary>
    /// Fixed padding of 2 given to other code. In this file the enemy's ReviseRange is added to
    /// attack and skill ranges in the same way.
    /// </summary>
    public float ReviseRange {
        get {
            return 2f;
        }
    }

    public Transform TransformChar {
        get { 
          return m_trnfChar;
        }
    }

    public bool UseSevenSkill {
        get {
            return m_bUseSevenSkill;
        }
    }

    /// <summary>
    /// Rebuilds the fighter for the current hero. It zeroes the damage-over-time counters (the stun
    /// counts are left alone) and tags the object "Player", which AnimationEffectHandler requires.
    /// It then swaps in a fresh model, caches the animator state hashes and the agent, and creates
    /// or refreshes the HP bar. It needs the wing instances that Awake creates.
    /// </summary>
    private void Init() {
        m_nPosnCnt = 0;
        m_nPosnDmg = 0;
        m_nBldCnt = 0;
        m_nBldDmg = 0;
        m_nFireCnt = 0;
        m_nFireDmg = 0;
        gameObject.tag = "Player";

        // Requires a scene object named "PVPPlayer"; Find returns null if it is missing and the
        // .transform access then throws.
        m_trnfOwner = GameObject.Find ("PVPPlayer").transform;

        // Initialize wing effects.
        m_trnfWingEff1.gameObject.SetActive (false);
        // The wings are parked under this object, hidden, before the old model is destroyed below.
        // A wing still attached to the old model's "pos_wing" anchor would otherwise be destroyed
        // along with it.
        m_trnfWingEff1.transform.parent = transform;
        m_trnfWingEff2.gameObject.SetActive (false);
        m_trnfWingEff2.transform.parent = transform;

        // Destroy pre-instantiated character object.
        if (m_trnfChar != null) {
            Destroy(m_trnfChar.gameObject);
        }
        // Each call instantiates a new model from the hero's prefab, aligned with this object, and
        // the old model has already been destroyed above.
        m_trnfChar = Instantiate (m_heroVO.CharacterPrefab, transform.position, transform.rotation) as Transform;
        m_trnfChar.parent = transform;
        m_trnfChar.localEulerAngles = new Vector3(0f, 0f, 0f);
        // Add AnimationEvent object.
        m_trnfChar.gameObject.AddComponent<CAnimationEvent>();

        transform.rotation = m_trnfOwner.rotation;
        // The model is moved onto the "Summon" layer, and its animator is fetched from the model
        // instance, not from this object.
        m_trnfChar.gameObject.layer = LayerMask.NameToLayer("Summon");
        m_animator = m_trnfChar.GetComponent< Animator > ();
        // These hashes use full "Layer.State" paths, because Update compares them with nameHash
        // from GetCurrentAnimatorStateInfo(0).
        m_nAtkState = Animator.StringToHash("Base Layer.Attack01");
        m_nMvState = Animator.StringToHash("Base Layer.Run");
        m_navMeshAgent = GetComponent< NavMeshAgent > ();
        // The agent lives on this object, not on the model, so the model moves with it. The speed
        // is refreshed from MoveSpeed again in Update while the run state plays.
        m_navMeshAgent.radius = 0.5f;
        m_navMeshAgent.speed = m_heroVO.MoveSpeed;

        // Resize the box collider.
         BoxCollider bcldr = m_trnfChar.GetComponent<BoxCollider>();
        // The box is forced to height 3 with its centre at 1.5, so it spans from the model's base
        // up to 3 units; the x and z sizes come from the prefab.
        bcldr.size = new Vector3(bcldr.size.x, 3f, bcldr.size.z);
        bcldr.center = new Vector3(bcldr.center.x, 3f/2, bcldr.center.z);

        // Fixed local spawn offset and facing, applied after the owner's rotation has been copied.
        transform.localPosition = new Vector3(0, 2.8f, -8.268269f);
        transform.localEulerAngles = new Vector3(0, 0f, 0);

        // Initialize HP bar.
        if (m_trnfHpBar == null) {
            m_trnfHpBar = Instantiate(m_trnfHpBarPrf, new Vector3(transform.position.x, m_trnfChar.Find("pos_top").position.y + 0.5f, transform.position.z), Quaternion.identity) as Transform;
        }

        // The bar shows the hero's current health ratio, so a hero that is already damaged starts
        // with a partly empty bar.
        UISlider slder = m_trnfHpBar.Find("Progress Bar").GetComponent<UISlider>();
        slder.value = m_heroVO.CurrentHealthRatio;
        slder.alpha = 1f;
        m_trnfHpBar.gameObject.SetActive(true);
    }

    /// <summary>
    /// Turns the buff gauge into the seven-skill state. It returns while the gauge is below 1, and
    /// does nothing while MaxEnchant is not exactly 7, so a full gauge stays full in that case.
    /// Otherwise it mounts the wing for Character.type "1" or "2" on "pos_wing", applies the seven
    /// skill on the VO, spawns a one-off buff effect, empties the gauge and schedules the end after
    /// 10 seconds.
    /// </summary>
    public void SetWing() {
        if (m_heroVO.BuffGauge < 1f) {
            return;
        }
        if (m_heroVO.MaxEnchant == 7) {
            Transform t = FindChild(m_trnfChar, "pos_wing");
            Transform tWing = null;
            if(m_heroVO.Character.type == "1") {
                tWing = m_trnfWingEff1;
            }
            else if(m_heroVO.Character.type == "2") {
                tWing = m_trnfWingEff2;
            }
            tWing.gameObject.SetActive(true);
            tWing.position = t.position;
            tWing.rotation = t.rotation;
            // Parenting the wing to the anchor makes it follow the model's animation until
            // StopSevenSkill parks it again.
            tWing.parent = t;
            m_bUseSevenSkill = true;
            m_heroVO.UseSevenSkill();
            Instantiate(m_trnfWingBuffEff, m_trnfChar.position, Quaternion.identity);
            m_heroVO.BuffGauge = 0;
            StartCoroutine("StopSevenSkill", 10f);
        }
    }

    /// <summary>
    /// Waits nTime seconds by adding Time.deltaTime each frame, then removes the seven-skill
    /// bonuses, hides the wing for the hero's type and moves it back under this object.
    /// DamageProcess stops this coroutine by name on death and removes the skill itself.
    /// </summary>
    private IEnumerator StopSevenSkill(float nTime) {
        float nSec = 0f;
        while(nSec < nTime) {
            nSec += Time.deltaTime;
            yield return null;
        }
        m_heroVO.RemoveSevenSkill();
        Transform trnfWingEff = null;
        if(m_heroVO.Character.type == "1") {
            trnfWingEff = m_trnfWingEff1;
            trnfWingEff.gameObject.SetActive(false);
            if(transform != null) {
                trnfWingEff.parent = transform;
            }
        }
        else if(m_heroVO.Character.type == "2") {
            trnfWingEff = m_trnfWingEff2;
            trnfWingEff.gameObject.SetActive(false);
            if(transform != null) {
                trnfWingEff.parent = transform;
            }
        }
        m_bUseSevenSkill = false;
    }

    /// <summary>
    /// Depth search that checks the parent first, then every Transform that GetComponentsInChildren
    /// returns, in hierarchy order. Inactive children are not included. It returns the first name
    /// match, or null.
    /// </summary>
    private Transform FindChild(Transform trnfParent, string sName) {
        if(trnfParent.name == sName) {
            return trnfParent;
        }
        Transform[] trnfs = trnfParent.GetComponentsInChildren<Transform>();
        for(int i=0; i<trnfs.Length; i++) {
            if(trnfs[i].name == sName) {
                return trnfs[i];
            }
        }
        return null;
    }

    /// <summary>
    /// Loads every effect prefab from the "Effects001.unity3d" bundle held by CGameProxy. The two
    /// wing fields are then replaced by inactive scene instances, so after Awake they hold objects
    /// rather than prefabs. The sound bundle is kept for the win and lose clips in
    /// PlaySoundHandler.
    /// </summary>
    private void Awake() {
        m_bundleEffs = CGameProxy.Instance.GetAssetBundle ("Effects001.unity3d");
        m_trnfHpBarPrf = m_bundleEffs.Load("HpBarGreen", typeof(Transform)) as Transform;
        m_trnfCrtTxtPrf = m_bundleEffs.Load ("TxtCritical", typeof(Transform)) as Transform;
        m_trnfRunEffPrf = m_bundleEffs.Load ("rpmfx_run", typeof(Transform)) as Transform;
        m_trnfTxtPrf = m_bundleEffs.Load ("DmgText", typeof(Transform)) as Transform;
        m_trnfHealPrf = m_bundleEffs.Load ("DmgHeal", typeof(Transform)) as Transform;
        m_trnfDmgPrf = m_bundleEffs.Load ("DmgPlayer", typeof(Transform)) as Transform;
        m_trnfTargetPointerPrf = m_bundleEffs.Load ("rpmfx_crystal_point", typeof(Transform)) as Transform;
        m_trnfActPrf = m_bundleEffs.Load ("rpmfx_active_cast", typeof(Transform)) as Transform;
        m_trnfWingEff1 = m_bundleEffs.Load ("rpmfx_seven_wing_yellow1", typeof(Transform)) as Transform;
        m_trnfWingEff2 = m_bundleEffs.Load ("rpmfx_seven_wing_yellow2", typeof(Transform)) as Transform;
        m_trnfWingBuffEff = m_bundleEffs.Load ("rpmfx_buff_wing", typeof(Transform)) as Transform;

        // Instantiate.
        m_trnfWingEff1 = Instantiate(m_trnfWingEff1, Vector3.zero, Quaternion.identity) as Transform;
        m_trnfWingEff1.gameObject.SetActive (false);
        m_trnfWingEff2 = Instantiate(m_trnfWingEff2, Vector3.zero, Quaternion.identity) as Transform;
        m_trnfWingEff2.gameObject.SetActive (false);

        m_bundleSnds = CGameProxy.Instance.GetAssetBundle ("Sounds001.unity3d");
    }

    private void Start() {
        // A SOUND setting of "N" turns this object's AudioSource off. The calls to
        // audio.PlayOneShot elsewhere still run but play nothing.
        if (CGameProxy.Instance.SOUND == "N") {
            audio.enabled = false;
        }

        // Cached UI root. UseActiveItem, CheckActiveItem, Update and StartPlayGame all look up
        // their widgets below it.
        m_trnfRoot = GameObject.Find("UI Root").transform;
    }

    /// <summary>
    /// Starts a round. It launches the targeting and auto-skill loops and caches the in-game
    /// progress bar that DamageProcess, Reset and StopAndFinish write to. m_bStop is cleared before
    /// UseActiveItem because that method returns early while the fighter is stopped.
    /// </summary>
    public void StartPlayGame() {
        StartCoroutine("GoNext");
        StartCoroutine("PlayAutoSkill");
        m_slider = m_trnfRoot.Find("PanelInGame/Progress Bar 1").GetComponent<UISlider>();
        m_bStop = false;

        UseActiveItem();
    }

    /// <summary>
    /// Runs only once a hero is set. While the fighter is active, agent speed above 0.1 counts as
    /// moving and anything lower counts as standing; in both cases the skill target is handled
    /// before the normal target. Cooldowns, the UI skill fill, animator speed and the active item
    /// then advance every frame, even while stopped or dead.
    /// </summary>
    private void Update() {
        Vector3 v3 = transform.position;
        if (m_heroVO != null) {
            if (!m_bDead && !m_bFinish && !m_bStop) {
                // Move.
                if (m_navMeshAgent.velocity.magnitude > 0.1f) {
                    // Initialize animation values. 
                    if (!m_bMove) {
                        m_bAttack = false;
                        if (m_trnfAtkEff != null) {
                            Destroy(m_trnfAtkEff.gameObject);
                        }
                        m_bDamage = false;
                        m_bMove = true;

                        if (m_trnfRunEff == null) {
                            m_trnfRunEff = Instantiate(m_trnfRunEffPrf, v3 + transform.forward, Quaternion.identity) as Transform;
                        }
                        // Reset the position of running effect.
                        else {
                            m_trnfRunEff.position = v3 + transform.forward;
                        }
                    }
                    m_bMove = true;

                    // Chases the skill target until it is within SkillRange plus the enemy's
                    // ReviseRange, which also becomes the stopping distance. For example, a range
                    // of 3 and padding of 2 means the agent stops 5 units away. Once inside that
                    // distance the agent is halted.
                    if (m_trgtSkMon != null && m_trgtSkMon.tag == STR_TARGET) {
                        if (m_heroVO.SelectedSkillIndex > -1) {
                            CPVPEnemy scptMon = m_trgtSkMon.GetComponent<CPVPEnemy>();
                            if (Vector3.Distance(m_trgtSkMon.transform.position, v3) > m_heroVO.SkillRange + scptMon.ReviseRange) {
                                m_navMeshAgent.SetDestination(m_trgtSkMon.transform.position);
                                m_navMeshAgent.stoppingDistance = m_heroVO.SkillRange + scptMon.ReviseRange;
                                m_bAttack = false;
                                if (m_trnfAtkEff != null) {
                                    Destroy(m_trnfAtkEff.gameObject);
                                }
                                m_animator.SetBool("IsAttack", m_bAttack);
                            }
                            else {
                                m_navMeshAgent.Stop(true);
                            }
                        }
                    }
                    // Attack monster.
                    else if (m_trgtMon != null && m_trgtMon.tag == STR_TARGET) {
                        CPVPEnemy scptMon = m_trgtMon.GetComponent<CPVPEnemy>();
                        if (Vector3.Distance(m_trgtMon.transform.position, v3) > m_heroVO.AttackRange + scptMon.ReviseRange) {
                            if (!m_bSkill) {
                                m_navMeshAgent.SetDestination(m_trgtMon.transform.position);
                                m_navMeshAgent.stoppingDistance = m_heroVO.AttackRange + scptMon.ReviseRange;
                            }
                            else {
                                m_navMeshAgent.Stop(true);
                            }
                            m_bAttack = false;
                            if (m_trnfAtkEff != null) {
                                Destroy(m_trnfAtkEff.gameObject);
                            }
                            m_animator.SetBool("IsAttack", m_bAttack);
                        }
                        else {
                            m_navMeshAgent.Stop(true);
                        }
                    }
                    m_bDamage = false;

                    m_animator.SetBool("IsMove", m_bMove);
                    m_animator.SetBool("IsDamage", m_bDamage);
                }

                // Attack.
                else {
                    // m_bMove is still true on the first standing frame, so the run effect and
                    // target pointer are cleaned up exactly at the move-to-stand change.
                    if (m_bMove) {
                        if (m_trnfRunEff != null) {
                            Destroy(m_trnfRunEff.gameObject);
                        }

                        // Destroy target effect.
                        if (m_trnfTargetPointer != null) {
                            Destroy(m_trnfTargetPointer.gameObject);
                        }
                    }

                    // Attack monster.
                    if (m_trgtSkMon != null && m_trgtSkMon.tag == STR_TARGET) {
                        if (m_heroVO.SelectedSkillIndex > -1) {
                            CPVPEnemy scptMon = m_trgtSkMon.GetComponent<CPVPEnemy>();
                            if (Vector3.Distance(m_trgtSkMon.transform.position, v3) <= m_heroVO.SkillRange + scptMon.ReviseRange + 0.5f) {
                                if (m_heroVO.SelectedSkillIndex > -1) {
                                    transform.LookAt(m_trgtSkMon.transform.position);
                                    m_animator.SetInteger("SkillIdx", m_heroVO.SelectedSkillIndex);
                                    m_bSkill = true;
                                }
                                m_navMeshAgent.Stop(true);
                            }
                        }
                        else {
                            // The skill index was cleared while a skill target remained, so that
                            // target becomes the normal attack target.
                            m_trgtMon = m_trgtSkMon;
                            m_trgtSkMon = null;
                            m_bSkill = false;
                        }
                    }
                    else if (m_trgtMon != null && m_trgtMon.tag == STR_TARGET) {
                        CPVPEnemy scptMon = m_trgtMon.GetComponent<CPVPEnemy>();
                        if (Vector3.Distance(m_trgtMon.transform.position, v3) <= m_heroVO.AttackRange + scptMon.ReviseRange + 0.5f) {
                            // m_bAttack keeps the turn-and-start step to once per approach; later
                            // frames in range only keep the agent stopped.
                            if (!m_bAttack) {
                                transform.LookAt(m_trgtMon.transform.position);
                                m_bMove = false;
                                m_bAttack = true;
                                m_animator.SetBool("IsAttack", m_bAttack);
                                m_animator.SetBool("IsMove", m_bMove);
                            }
                            m_navMeshAgent.Stop(true);
                        }
                        else {
                            // The target left attack reach while the fighter was standing, so the
                            // attack is cancelled and the chase resumes with the same stopping
                            // rule as in the moving branch.
                            m_bAttack = false;

                            // Destroy attack effect.
                            if (m_trnfAtkEff != null) {
                                Destroy(m_trnfAtkEff.gameObject);
                            }

                            m_animator.SetBool("IsAttack", m_bAttack);
                            m_navMeshAgent.SetDestination(m_trgtMon.transform.position);
                            m_navMeshAgent.stoppingDistance = m_heroVO.AttackRange + scptMon.ReviseRange;
                        }
                    }
                    // Ready for skill attack.
                    else if (m_heroVO.SelectedSkillIndex > -1) {
                        if (!m_bSkill) {
                            m_bMove = false;
                            m_animator.SetBool("IsMove", m_bMove);
                            m_animator.SetInteger("SkillIdx", m_heroVO.SelectedSkillIndex);
                            m_bSkill = true;
                            m_navMeshAgent.Stop(true);
                        }
                    }
                    else {
                        // No target and no skill. The attack is dropped if the target is gone or
                        // no longer tagged, and arriving from a move restarts GoNext to pick what
                        // comes next.
                        if (m_trgtMon == null || m_trgtMon.tag != STR_TARGET) {
                            m_bAttack = false;

                            // Destroy attack effect.
                            if (m_trnfAtkEff != null) {
                                Destroy(m_trnfAtkEff.gameObject);
                            }

                            m_animator.SetBool("IsAttack", m_bAttack);
                        }
                        // Start routine processor.
                        if (m_bMove) {
                            StartCoroutine("GoNext");
                        }
                        m_bMove = false;
                        m_animator.SetBool("IsMove", m_bMove);
                    }
                }
            }
            else {
                // While stopped, dead or finished, the agent is halted every frame, so any path
                // set elsewhere does not move the fighter.
                m_navMeshAgent.Stop(true);
            }

            // Add skill cool time.
            m_heroVO.AddSkillCoolTime(Time.deltaTime);
            CPVPUIController scpt = m_trnfRoot.GetComponent<CPVPUIController>();
            for (int i = 0; i < m_heroVO.SkillList.Count; i++) {
                // The UI fill is 0 when the skill is ready; otherwise it is the remaining
                // fraction. For example, a cool time of 2 against a cooldown of 8 gives 1 - 0.25 =
                // 0.75.
                if (m_heroVO.GetSkillCoolTimeByIndex(i) >= m_heroVO.GetSkillCoolDownTimeByIndex(i)) {
                    scpt.SetPlayerSkillState(i, 0f, true);
                }
                else {
                    scpt.SetPlayerSkillState(i, 1 - (m_heroVO.GetSkillCoolTimeByIndex(i) / m_heroVO.GetSkillCoolDownTimeByIndex(i)), true);
                }
            }


            // The attack state plays at 1 plus the attack-speed buff, for example 1.3 times with a
            // buff of 0.3. The run state also re-reads MoveSpeed into the agent. Every other state
            // plays at normal speed.
            AnimatorStateInfo state = m_animator.GetCurrentAnimatorStateInfo(0);
            if (state.nameHash == m_nAtkState) {
                m_animator.speed = 1f + m_heroVO.TotalBuffAttackSpeed;
            }
            else if (state.nameHash == m_nMvState) {
                m_navMeshAgent.speed = m_heroVO.MoveSpeed;
                m_animator.speed = 1f + m_heroVO.TotalBuffMoveSpeed;
            }
            else {
                m_animator.speed = 1f;
            }
            // Ticks the active-item cooldown, which may fire the item automatically.
            CheckActiveItem();

        }
    }

    /// <summary>
    /// Keeps the HP bar, run effect and floating text over the fighter. Only x and z follow the
    /// body; the bar keeps the height it was created at, and the text stays 1 above "pos_top".
    /// </summary>
    public void LateUpdate() {
        Vector3 v3 = transform.position;

        // Set position of HP bar.
        if (m_trnfHpBar != null) {
            m_trnfHpBar.transform.position = new Vector3(v3.x, m_trnfHpBar.position.y, v3.z);
            // The facing switches between 0 and -90 degrees around Y depending on whether the
            // object named "Main Camera" has its Camera enabled. The same rule is used for the
            // text below and in HealEffect.
            if (GameObject.Find("Main Camera").GetComponent<Camera>().enabled) {
                m_trnfHpBar.transform.localEulerAngles = new Vector3(0f, 0f, 0f);
            }
            else {
                m_trnfHpBar.transform.localEulerAngles = new Vector3(0f, -90f, 0f);
            }
        }

        // Set position of running effect.
        if (m_trnfRunEff != null) {
            m_trnfRunEff.transform.position = new Vector3(v3.x, m_trnfRunEff.position.y, v3.z);
        }

        // Set position of text.
        if (m_trnfTxt != null) {
            m_trnfTxt.position = new Vector3(v3.x, m_trnfChar.Find("pos_top").position.y + 1, v3.z);
            if (GameObject.Find("Main Camera").GetComponent<Camera>().enabled) {
                m_trnfTxt.transform.localEulerAngles = new Vector3(0f, 0f, 0f);
            }
            else {
                m_trnfTxt.transform.localEulerAngles = new Vector3(0f, -90f, 0f);
            }
        }
    }

    /// <summary>
    /// Sets the normal target when sTyp is "A" and the skill target for any other value. Within
    /// fRng plus the enemy's ReviseRange, it stops and faces the target. Otherwise it chases with a
    /// stopping distance of fRng alone, which is closer than the in-range test: with a range of 3
    /// and padding of 2, the agent stops at 3 although 5 would count.
    /// </summary>
    private void AttackMonster(string sTyp, GameObject gmObj, float fRng) {
        if (sTyp == "A") {
            TargetMonster = gmObj;
        }
        else {
            m_trgtSkMon = gmObj;
        }
        CPVPEnemy scptMon = gmObj.GetComponent<CPVPEnemy>();
        if (Vector3.Distance(gmObj.transform.position, transform.position) <= fRng + scptMon.ReviseRange) {
            m_navMeshAgent.Stop(true);
            transform.LookAt(gmObj.transform.position);

            m_bMove = false;
            m_animator.SetBool("IsMove", m_bMove);
        }
        else {
            m_navMeshAgent.SetDestination(gmObj.transform.position);
            m_navMeshAgent.stoppingDistance = fRng;
        }
    }

    /// <summary>
    /// Every 0.5 to 1.5 seconds it tries to select a skill; it skips the attempt while stopped,
    /// dead or finished, but keeps looping. Only Finish, DamageProcess on death and the Hero setter
    /// stop it.
    /// </summary>
    IEnumerator PlayAutoSkill() {
        while (true) {
            float fRnd = Random.Range(0.5f, 1.5f);
            yield return new WaitForSeconds(fRnd);

            if (m_bDead || m_bFinish || m_bStop) {
                continue;
            }

            if (m_bStart) {
                // when you start really random skill
                int nRnd = Random.Range(0, m_heroVO.SkillList.Count);
                m_bStart = false;
                UseAutoSkill(nRnd);
            }
            else {
                // UseAutoSkill returns at once while a skill is selected, so the lowest index that
                // passes its checks wins this tick.
                for (int i = 0; i < m_heroVO.SkillList.Count; i++) {
                    UseAutoSkill(i);
                }
            }
        }
    }

    /// <summary>
    /// Tries to select skill nIdx. Nothing happens while another skill is selected. A heal is
    /// skipped when it would overflow: with HealthPoint 1000 and skillAttackPoint 0.3, the heal of
    /// 300 is skipped whenever current health is above 700. Every rejected branch puts the index
    /// back to -1.
    /// </summary>
    private void UseAutoSkill(int nIdx) {
        if (m_heroVO.SelectedSkillIndex != -1) {
            return;
        }
        
        m_animator.SetInteger("SkillIdx", -1);
        m_bSkill = false;
        if (m_heroVO.SkillList[nIdx].skillType == "H") {
            float fHeal = m_heroVO.HealthPoint * m_heroVO.SkillList[nIdx].skillAttackPoint;
            if (m_heroVO.CurrentHealthPoint + fHeal > m_heroVO.HealthPoint) {
                return;
            }
        }

        // Choose new skill.
        m_heroVO.SelectedSkillIndex = nIdx;

        // The index is set before these checks, which read SkillCoolTime, SkillCoolDownTime,
        // SkillType and Stat from the VO.
        if (m_heroVO.SkillCoolTime >= m_heroVO.SkillCoolDownTime) {
            // Buff skill.
            if (m_heroVO.SkillType == "B") {

                // Only buffs on defence, attack, speed or critical ("D", "A", "S", "C") are cast.
                // Clearing both targets and stopping sends Update into its in-place cast branch.
                bool bAttack = false;
                switch (m_heroVO.Stat) {
                    case "D":
                    case "A":
                    case "S":
                    case "C":
                        bAttack = true;
                        break;
                }

                if (bAttack) {
                    m_trgtMon = null;
                    m_trgtSkMon = null;
                    m_navMeshAgent.Stop(true);
                }
                else {
                    m_heroVO.SelectedSkillIndex = -1;
                }
            }
            // Heal skill.
            else if (m_heroVO.SkillType == "H") {
                m_trgtMon = null;
                m_trgtSkMon = null;
                m_navMeshAgent.Stop(true);
            }
            // Attack skill.
            else if (m_heroVO.SkillType == "A" || m_heroVO.SkillType == "T" || m_heroVO.SkillType == "S" || m_heroVO.SkillType == "D") {
                GameObject gmObj = null;
                if (m_trgtMon == null || m_trgtMon.tag != STR_TARGET) {
                    gmObj = GetMinDistMonster();
                }
                else {
                    gmObj = m_trgtMon;
                }
                // Attack with closest monster.
                if (gmObj != null) {
                    m_bAttack = false;

                    // Destroy attack effect.
                    if (m_trnfAtkEff != null) {
                        Destroy(m_trnfAtkEff.gameObject);
                    }

                    AttackMonster("S", gmObj, m_heroVO.SkillRange);
                }
                // Lost track of monsters.
                else {
                    // No opponent is left. The selection is dropped, and GoNext will end the round
                    // through Finish if it finds none either.
                    m_heroVO.SelectedSkillIndex = -1;
                    StartCoroutine("GoNext");
                }
            }
        }
        else {
            m_heroVO.SelectedSkillIndex = -1;
        }
    }

    /// <summary>
    /// Linear scan over every object tagged "Monster", starting from a distance of 10000000.
    /// Because the comparison is &lt;=, the later object in the array wins a tie. It returns null
    /// when none exist.
    /// </summary>
    private GameObject GetMinDistMonster() {
        GameObject[] gmObjMons = GameObject.FindGameObjectsWithTag(STR_TARGET);
        GameObject gmObjTarget = null;
        float fDist = 10000000;
        foreach (GameObject gmObjMon in gmObjMons) {
            if (gmObjMon.tag == STR_TARGET) {
                float d = Vector3.Distance(transform.position, gmObjMon.transform.position);
                if (d <= fDist) {
                    gmObjTarget = gmObjMon;
                    fDist = d;
                }
            }
        }
        return gmObjTarget;
    }

    /// <summary>
    /// Keeps one floating status text at a time. The label on the prefab is edited before the
    /// prefab is instantiated, so the copy inherits the text and outline, and those settings stay
    /// on the prefab for the next call. The text uses NGUI colour tags such as [FF3C00]...[-]. The
    /// copy is destroyed after 3 seconds, and LateUpdate keeps it above the body meanwhile.
    /// </summary>
    private void TextEffect(string sTxt) {
        if (m_trnfTxt != null) {
            Destroy(m_trnfTxt.gameObject);
        }

        UILabel lbl = m_trnfTxtPrf.Find("Label").GetComponent<UILabel>();
        lbl.text = sTxt;
        lbl.effectStyle = UILabel.Effect.Outline;
        lbl.effectColor = new Color(255, 255, 255);
        lbl.effectDistance = new Vector2(2,2);

        m_trnfTxt = Instantiate(m_trnfTxtPrf, m_trnfChar.Find("pos_top").position, Quaternion.identity) as Transform;
        m_trnfTxt.position = new Vector3(m_trnfChar.position.x, m_trnfChar.Find("pos_top").position.y + 1, m_trnfChar.position.z);
        Destroy(m_trnfTxt.gameObject, 3f);
    }

    /// <summary>
    /// Shows the healed amount on a copy of the heal prefab. The copy faces the same way as the HP
    /// bar, rises from 0.5 to 4.5 above "pos_top" through its TweenPosition, and is destroyed after
    /// 1.6 seconds.
    /// </summary>
    private void HealEffect(float fHeal) {
        m_trnfHealPrf.Find("Label").GetComponent<UILabel>().text = fHeal.ToString();

        Transform trnfDmg = Instantiate(m_trnfHealPrf, m_trnfChar.Find("pos_top").position, Quaternion.identity) as Transform;
        if (GameObject.Find("Main Camera").GetComponent<Camera>().enabled) {
            trnfDmg.localEulerAngles = new Vector3(0f, 0f, 0f);
        }
        else {
            trnfDmg.localEulerAngles = new Vector3(0f, -90f, 0f);
        }
        trnfDmg.position = new Vector3(m_trnfChar.position.x, m_trnfChar.Find("pos_top").position.y + 0.5f, m_trnfChar.position.z);
        
        TweenPosition tPos = trnfDmg.GetComponent<TweenPosition>();
        tPos.from = m_trnfChar.Find("pos_top").position + Vector3.up * 0.5f;
        tPos.to = m_trnfChar.Find("pos_top").position + Vector3.up * 4.5f;
        
        Destroy(trnfDmg.gameObject, 1.6f);
    }

    /// <summary>
    /// Normal damage number. The prefab scale is set back to 0.02 because DamageCriticalEffect sets
    /// the same prefab to 0.05. The number rises 0.5 to 4.5 above "pos_top", fades over 1 second
    /// and is destroyed after 1.6 seconds.
    /// </summary>
    private void DamageEffect(float fDmg) {
        // Initialize scale.
        m_trnfDmgPrf.localScale = new Vector3(0.02f, 0.02f, 1.0f);
        UILabel lbl = m_trnfDmgPrf.Find("Label").GetComponent<UILabel>();
        lbl.text = fDmg.ToString();
        lbl.effectColor = Color.black;
        lbl.effectDistance = new Vector2(1, 1);
        
        Transform trnfDmg = Instantiate(m_trnfDmgPrf, m_trnfChar.Find("pos_top").position, Quaternion.identity) as Transform;
        trnfDmg.position = new Vector3(m_trnfChar.position.x, m_trnfChar.Find("pos_top").position.y + 0.5f, m_trnfChar.position.z);
        
        TweenPosition tPos = trnfDmg.GetComponent<TweenPosition>();
        tPos.from = m_trnfChar.Find("pos_top").position + Vector3.up * 0.5f;
        tPos.to = m_trnfChar.Find("pos_top").position + Vector3.up * 4.5f;

        TweenAlpha tAlpa = lbl.transform.GetComponent<TweenAlpha>();
        tAlpa.duration = 1.0f;

        Destroy(trnfDmg.gameObject, 1.6f);
    }

    /// <summary>
    /// Critical damage number on the same prefab, 1 unit above "pos_top". It shrinks from 0.05 to
    /// 0.015 instead of rising (the position tween is disabled), fades over 1.2 seconds and is
    /// destroyed after 1 second.
    /// </summary>
    private void DamageCriticalEffect(float fDmg) {
        // Initialize scale.
        m_trnfDmgPrf.localScale = new Vector3(0.05f, 0.05f, 1.0f);

        UILabel lbl = m_trnfDmgPrf.Find("Label").GetComponent<UILabel>();
        lbl.text = fDmg.ToString();
        lbl.effectColor = Color.black;
        lbl.effectDistance = new Vector2(1, 1);
        
        Transform trnfDmg = Instantiate(m_trnfDmgPrf, m_trnfChar.Find("pos_top").position + Vector3.up, Quaternion.identity) as Transform;
        trnfDmg.position = new Vector3(m_trnfChar.position.x, m_trnfChar.Find("pos_top").position.y + 1, m_trnfChar.position.z);
        
        TweenAlpha tAlpha = lbl.transform.GetComponent<TweenAlpha>();
        tAlpha.duration = 1.2f;

        TweenScale tScl = trnfDmg.GetComponent<TweenScale>();
        tScl.from = new Vector3(0.05f, 0.05f, 1.0f);
        tScl.to = new Vector3(0.015f, 0.015f, 1.0f);

        TweenPosition tPos = trnfDmg.GetComponent<TweenPosition>();
        tPos.enabled = false;
        
        Destroy(trnfDmg.gameObject, 1f);
    }

    /// <summary>
    /// Drops both targets and the attack. The next target is picked through GoNext only when the
    /// fighter is alive, not finished and has no skill selected, so a pending skill cast is not
    /// replaced.
    /// </summary>
    public void StopAttack() {
        m_trgtMon = null;
        m_trgtSkMon = null;
        m_bAttack = false;
        m_animator.SetBool("IsAttack", m_bAttack);

        // Destroy attack effect.
        if (m_trnfAtkEff != null) {
            Destroy(m_trnfAtkEff.gameObject);
        }

        if (!m_bFinish && !m_bDead && m_heroVO.SelectedSkillIndex == -1) {
            StartCoroutine("GoNext");
        }
    }

    /// <summary>
    /// Applies a normal hit from an object tagged "Monster". A roll in 1 to 100 at or below
    /// CriticalRatio × 100 (a ratio of 0.2 gives a threshold of 20) doubles the damage and adds a
    /// shake and knockback. The result is scaled by defence and attribute, subtracted from health,
    /// and shown as a number. The attacker's buff gauge is charged, and DamageProcess then handles
    /// death or the bar update.
    /// </summary>
    public void Damaged(GameObject gmObjMon) {

        if (gmObjMon.tag == STR_TARGET) {
            CPVPEnemy scpt = gmObjMon.GetComponent<CPVPEnemy>();

            // Get damage value.
            float fDmg = scpt.Hero.AttackPoint;
            bool bCrt = false;
            if (Random.Range(1f, 100f) <= scpt.Hero.CriticalRatio * 100f) {
                // Damage = AttackPoint x 200%
                fDmg *= 2.0f;
                bCrt = true;
                Transform trnfCrt = Instantiate(m_heroVO.CriticalEffect, transform.position, transform.rotation) as Transform;
                Destroy(trnfCrt.gameObject, 1f);

                PlaySoundHandler((int)EProcessType.CRITICAL);

                Camera.main.SendMessage("OnShakeCamera");
                // The knockback tries 8 units straight back, then 5. It is applied only when the
                // NavMesh path there is complete, so the fighter is never pushed off the mesh.
                // TweenPosition slides it over 0.3 seconds, not the agent.
                NavMeshPath oNavMeshPath = new NavMeshPath();
                Vector3 v3Target = transform.TransformPoint(Vector3.back * 8.0f);
                m_navMeshAgent.CalculatePath (v3Target, oNavMeshPath);

                TweenPosition tPos = transform.GetComponent<TweenPosition>();
                tPos.from = transform.position;

                if (oNavMeshPath.status == NavMeshPathStatus.PathComplete) {
                    tPos.to = v3Target;
                    tPos.duration = 0.3f;
                    tPos.ResetToBeginning();
                    tPos.enabled = true;
                } 
                else {
                    oNavMeshPath = new NavMeshPath();
                    v3Target = transform.TransformPoint(Vector3.back * 5.0f);
                    m_navMeshAgent.CalculatePath(v3Target, oNavMeshPath);
                    if(oNavMeshPath.status == NavMeshPathStatus.PathComplete) {
                        tPos.to = v3Target;
                        tPos.duration = 0.3f;
                        tPos.ResetToBeginning();
                        tPos.enabled = true;
                    }
                }
            }
            else {
                if (scpt.Hero.AttackedEffect != null) {
                    Transform trnfPos = m_trnfChar.Find("pos_damage");
                    Transform trnfHtEff = Instantiate(scpt.Hero.AttackedEffect, trnfPos.position, trnfPos.rotation) as Transform;
                    Destroy(trnfHtEff.gameObject, 1f);
                }

                // 10%
                if (Random.Range(0, 10) < 1) {
                    NavMeshPath oNavMeshPath = new NavMeshPath();
                    Vector3 v3Target = transform.TransformPoint(Vector3.back * 2.0f);
                    m_navMeshAgent.CalculatePath (v3Target, oNavMeshPath);

                    TweenPosition tPos = transform.GetComponent<TweenPosition>();
                    tPos.from = transform.position;

                    if (oNavMeshPath.status == NavMeshPathStatus.PathComplete) {
                        tPos.to = v3Target;
                        tPos.duration = 0.3f;
                        tPos.ResetToBeginning();
                        tPos.enabled = true;
                    }
                }
            }
            // Defence scaling: for example, damage 200, EnchantLevel 5 and DefencePoint 100 give
            // 200 × 1100 / 1200 = 183.3, which rounds up to 184.
            int nDmg = (int)Mathf.Ceil(fDmg * ((1000f + 20f * m_heroVO.EnchantLevel) / (1000f + 20f * m_heroVO.EnchantLevel + m_heroVO.DefencePoint)));
            // Attribute bonus: an attacker attribute of 4 gives (4 + 2) % 5 = 1, so a defender
            // with attribute 1 takes 10% more; 184 becomes 202 after truncation.
            if (((scpt.Hero.AttributeType + 2) % 5) == m_heroVO.AttributeType) {
                nDmg = (int)(nDmg * 1.1f);
            }
            if (scpt.Hero.AttackedSoundEffect != null) {
                audio.PlayOneShot(scpt.Hero.AttackedSoundEffect);
            }
            m_heroVO.AddHealthPoint(-(nDmg));

            // The attacker's gauge charges unless its seven skill is active. With attackCount 4, a
            // normal hit adds 12 / 4 / 25 = 0.12 and a critical adds 0.24. Reaching 1 lets the
            // attacker's SetWing run.
            if (bCrt) {
                DamageCriticalEffect(nDmg);
                if (!scpt.UseSevenSkill) {
                    scpt.Hero.BuffGauge += (24f / scpt.Hero.Character.attackCount) * 1 / 25f;
                }
            }
            else {
                DamageEffect(nDmg);
                if (!scpt.UseSevenSkill) {
                    scpt.Hero.BuffGauge += (12f / scpt.Hero.Character.attackCount) * 1 / 25f;
                }
            }
            if(scpt.Hero.BuffGauge >= 1f) {
                scpt.SetWing();
            }
            DamageProcess();
        }
    }

    /// <summary>
    /// Reduced hit path: the attacker's AttackPoint is scaled by the same defence formula, with no
    /// critical, knockback, attribute bonus or gauge charge. It still ends in DamageProcess.
    /// </summary>
    private void Damaged2(CPVPEnemy mon) {
        int nDmg = (int)Mathf.Ceil(mon.Hero.AttackPoint * ((1000f + 20f * m_heroVO.EnchantLevel) / (1000f + 20f * m_heroVO.EnchantLevel + m_heroVO.DefencePoint)));
        m_heroVO.AddHealthPoint(-(nDmg));
        DamageEffect(nDmg);
        audio.PlayOneShot(mon.Hero.AttackedSoundEffect);
        DamageProcess();
    }

    /// <summary>
    /// Forces the dead state from outside. It empties both bars, plays the death voice, sets IsDead
    /// and halts the agent. Unlike the death branch of DamageProcess, it does not retag the object,
    /// stop coroutines or start the result check.
    /// </summary>
    public void StopAndFinish() {
        UISlider slder = null;
        if (m_trnfHpBar != null) {
            slder = m_trnfHpBar.Find("Progress Bar").GetComponent<UISlider>();
        }

        if (m_trnfHpBar != null) {
            slder.value = 0f;
            slder.alpha = 0f;
            m_slider.value = 0f;
        }

        PlaySoundHandler((int)EProcessType.DEAD);
        m_bDead = true;
        m_animator.SetBool("IsDead", m_bDead);

        m_navMeshAgent.Stop(true);
    }

    /// <summary>
    /// Prepares the fighter for another round. RemoveDebuff runs first because it clears m_bStop,
    /// which is then set back to true so Update idles until StartPlayGame. The local bar is
    /// refilled from the current health ratio, and the in-game slider is set to full.
    /// </summary>
    public void Reset() {
        RemoveDebuff();

        m_trgtMon = null;
        m_trgtSkMon = null;
        m_bDead = false;
        m_bMove = false;
        m_bAttack = false;
        m_bDamage = false;
        m_bFinish = false;
        m_bStop = true;
        m_bStart = true;
        m_bSkill = false;

        if (m_trnfHpBar != null) {
            UISlider slder = m_trnfHpBar.Find("Progress Bar").GetComponent<UISlider>();
            slder.value = m_heroVO.CurrentHealthRatio;
            slder.alpha = 1f;
            m_slider.value = 1f;
        }
    }

    /// <summary>
    /// Ends the round for this fighter. GoNext calls it when no opponent is left. It plays the
    /// finish animation, turns toward the camera shortly after, clears debuffs, halts the agent and
    /// stops auto skills. Update stays idle because m_bFinish is checked there.
    /// </summary>
    public void Finish() {
        m_bFinish = true;
        m_animator.SetBool("IsFinish", m_bFinish);
        StartCoroutine("SummonCeremony");

        // Remove debuffs.
        RemoveDebuff();
        m_navMeshAgent.Stop(true);
        // StopCoroutine
        StopCoroutine("PlayAutoSkill");
    }

    private IEnumerator SummonCeremony() {
        yield return new WaitForSeconds(0.2f);
        // Keeps its own height in the look target, so the fighter turns only around Y to face the
        // camera.
        transform.LookAt(new Vector3(Camera.main.transform.position.x, transform.position.y, Camera.main.transform.position.z));
    }

    /// <summary>
    /// Clears every debuff. The string-started coroutines are stopped by name, the damage-over-time
    /// and control counters and debuff durations are zeroed, m_bStop is released, effect objects
    /// are destroyed and the VO debuff values are set to 0. RemoveBuff and the active-item timers
    /// are not touched.
    /// </summary>
    public void RemoveDebuff() {
        // Debuff processor counts.
        m_nPosnCnt = 0;
        m_nPosnDmg = 0;
        m_nBldCnt = 0;
        m_nBldDmg = 0;
        m_nFireCnt = 0;
        m_nFireDmg = 0;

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

        m_bStop = false;

        if (m_trnfPosn != null) {
            Destroy(m_trnfPosn.gameObject);
        }
        if (m_trnfBld != null) {
            Destroy(m_trnfBld.gameObject);
        }
        if (m_trnfFire != null) {
            Destroy(m_trnfFire.gameObject);
        }
        // Debuff 
        if (m_trnfStun != null) {
            Destroy(m_trnfStun.gameObject);
        }
        if (m_trnfIce != null) {
            Destroy(m_trnfIce.gameObject);
        }
        if (m_trnfPanic != null) {
            Destroy(m_trnfPanic.gameObject);
        }
        if (m_trnfElcStk != null) {
            Destroy(m_trnfElcStk.gameObject);
        }

        if (m_trnfDebufAtk != null) {
            Destroy(m_trnfDebufAtk.gameObject);
        }
        if (m_trnfDebufDef != null) {
            Destroy(m_trnfDebufDef.gameObject);
        }
        if (m_trnfDebufAtkSpd != null) {
            Destroy(m_trnfDebufAtkSpd.gameObject);
        }

        if (m_heroVO != null) {
            m_heroVO.DebuffAttack = 0;
            m_heroVO.DebuffDefense = 0;
            m_heroVO.DebuffAttackSpeed = 0;
        }
    }

    /// <summary>
    /// Runs after every health loss. On the first drop to 0 or below, it untags the object (so tag
    /// checks such as the one in AnimationEffectHandler fail) and shuts down debuffs, the seven
    /// skill, skill waves, auto skills and movement. It also tells the first Monster-tagged object
    /// found to StopAttack and schedules the result check. Otherwise it syncs both bars with the
    /// health ratio.
    /// </summary>
    private void DamageProcess() {
        UISlider slder = null;
        if (m_trnfHpBar != null) {
            slder = m_trnfHpBar.Find("Progress Bar").GetComponent<UISlider>();
        }

        if (!m_bDead) {
            // Dead
            if (m_heroVO.CurrentHealthPoint <= 0f) {
                gameObject.tag = "Untagged";

                RemoveDebuff();
                StopCoroutine("StopSevenSkill");
                if (m_bUseSevenSkill) {
                    m_heroVO.RemoveSevenSkill();
                    m_bUseSevenSkill = false;
                }
                StopCoroutine("StartSkillAttack");
                // Set to zero.
                if (m_trnfHpBar != null) {
                    slder.value = 0f;
                    slder.alpha = 0f;
                    m_slider.value = 0f;
                }
                PlaySoundHandler((int)EProcessType.DEAD);

                m_bDead = true;
                m_animator.SetBool("IsDead", m_bDead);
                // FindWithTag returns a single object, so only one opponent receives the
                // StopAttack message.
                GameObject gmObjMon = GameObject.FindWithTag(STR_TARGET);
                if (gmObjMon != null) {
                    gmObjMon.SendMessage("StopAttack");
                }
                
                m_navMeshAgent.Stop(true);

                if (m_trnfRunEff != null) {
                    Destroy(m_trnfRunEff.gameObject);
                }
                StopCoroutine("PlayAutoSkill");

                StartCoroutine("StartJudge");
            }
            else {
                // Update HP bar.
                if (m_trnfHpBar != null) {
                    m_slider.value = slder.value = m_heroVO.CurrentHealthRatio;
                }
                // Fires once per fighter, the first time health is at or below half.
                if (!m_bHalf && m_heroVO.CurrentHealthRatio <= 0.5f) {
                    m_bHalf = true;
                    TakeBreak();
                }
            }
        }
    }

    private void TakeBreak() {
    }

    /// <summary>
    /// Waits 0.5 seconds, then records a loss for this side only if the object named "PVPEnemy"
    /// still has health. If both sides are down, nothing is recorded here.
    /// </summary>
    private IEnumerator StartJudge() {
        yield return new WaitForSeconds (0.5f);
        CPVPEnemy enemy = GameObject.Find ("PVPEnemy").GetComponent<CPVPEnemy> ();
        if (enemy.Hero.CurrentHealthPoint > 0f) {
            CPVPStage stage = GameObject.Find("Stage").GetComponent<CPVPStage>();
            stage.AddGameResult(false);
        }
    }

    /// <summary>
    /// Applies a skill hit sent as a SkillAttackObject from a Monster-tagged attacker. It spawns
    /// the hit effects at "pos_damage" and scales damage by defence with a minimum of 1 and the
    /// same attribute bonus. Then, by skill type, it applies a stat debuff ("D"), damage over time
    /// ("T") or a control effect ("S").
    /// </summary>
    public void SkillDamaged(SkillAttackObject sklAtkObj) {
        if (sklAtkObj.gmObject.tag == STR_TARGET) {
            CPVPEnemy scpt = sklAtkObj.gmObject.GetComponent<CPVPEnemy>();
            Transform trnfPos = m_trnfChar.Find("pos_damage");
            int nSkEffSec = 2;
            if (sklAtkObj.skillVO.skillAttackedEffectPrefab != null) {
                Transform trnfSklAtkEff = Instantiate(sklAtkObj.skillVO.skillAttackedEffectPrefab, trnfPos.position, trnfPos.rotation) as Transform;
                Destroy(trnfSklAtkEff.gameObject, 3f);
            }
            if (sklAtkObj.skillVO.skillGeneralAttackedEffectPrefab != null) {
                Transform trnfSklAtkGenEff = Instantiate(sklAtkObj.skillVO.skillGeneralAttackedEffectPrefab, trnfPos.position, trnfPos.rotation) as Transform;
                Destroy(trnfSklAtkGenEff.gameObject, nSkEffSec);
            }

            // For example, AttackTotalPoint 500 × skillAttackPoint 1.5 = 750; with enchant 0 and
            // defence 250, 750 × 1000 / 1250 = 600.
            int nDmg = (int)Mathf.Ceil(scpt.Hero.AttackTotalPoint * sklAtkObj.skillVO.skillAttackPoint * ((1000f + 20f * m_heroVO.EnchantLevel) / (1000f + 20f * m_heroVO.EnchantLevel + m_heroVO.DefencePoint)));
            if(nDmg == 0) {
                nDmg = 1;
            }
            if (((scpt.Hero.AttributeType + 2) % 5) == m_heroVO.AttributeType) {
                nDmg = (int)(nDmg * 1.1f);
            }
            audio.PlayOneShot(sklAtkObj.skillVO.skillAttackedSoundEffect);
            m_heroVO.AddHealthPoint(-(nDmg));
            DamageEffect(nDmg);
            DamageProcess();

            if (sklAtkObj.skillVO.skillType == "D") {
                if (sklAtkObj.skillVO.stat == "A") {
                    // Stopping the running timer first makes each new debuff count its full
                    // effectTime from now, not from the earlier hit.
                    StopCoroutine("StartDebuffAttack");
                    m_heroVO.DebuffAttack = sklAtkObj.skillVO.incRatio;
                    m_trnfDebufAtk = Instantiate(sklAtkObj.skillVO.DebuffEffect, transform.position, transform.rotation) as Transform;
                    m_trnfDebufAtk.parent = m_trnfChar;
                    Destroy(m_trnfDebufAtk.gameObject, sklAtkObj.skillVO.effectTime);
                    this.TextEffect("[FF3C00]Atk Down[-]");
                    m_nDebufAtkTm = sklAtkObj.skillVO.effectTime;
                    StartCoroutine("StartDebuffAttack");
                }
                else if (sklAtkObj.skillVO.stat == "D") {
                    StopCoroutine("StartDebuffDefense");
                    m_heroVO.DebuffDefense = sklAtkObj.skillVO.incRatio;
                    m_trnfDebufDef = Instantiate(sklAtkObj.skillVO.DebuffEffect, transform.position, transform.rotation) as Transform;
                    m_trnfDebufDef.parent = m_trnfChar;
                    Destroy(m_trnfDebufDef.gameObject, sklAtkObj.skillVO.effectTime);
                    this.TextEffect("[FF3C00]Def Down[-]");
                    m_nDebufDefTm = sklAtkObj.skillVO.effectTime;
                    StartCoroutine("StartDebuffDefense");
                }
                else if (sklAtkObj.skillVO.stat == "S") {
                    StopCoroutine("StartDebuffAttackSpeed");
                    m_heroVO.DebuffAttackSpeed = sklAtkObj.skillVO.incRatio;
                    m_trnfDebufAtkSpd = Instantiate(sklAtkObj.skillVO.DebuffEffect, transform.position, transform.rotation) as Transform;
                    m_trnfDebufAtkSpd.parent = m_trnfChar;
                    Destroy(m_trnfDebufAtkSpd.gameObject, sklAtkObj.skillVO.effectTime);
                    this.TextEffect("[FF3C00]Atk Spd Down[-]");
                    m_nDebufAtkSpdTm = sklAtkObj.skillVO.effectTime;
                    StartCoroutine("StartDebuffAttackSpeed");
                }
            }
            else if (sklAtkObj.skillVO.skillType == "T") {
                if (sklAtkObj.skillVO.stat == "P") {
                    int nPrvCnt = m_nPosnCnt;
                    // Ticks are effectTime / 0.5. For example, 3 seconds gives 6 ticks, and
                    // AttackTotalPoint 400 × incRatio 0.3 = 120 spreads to 20 per tick. A repeat
                    // hit resets the count and the damage per tick, and the loop is started only
                    // when none was running (the previous count was 0), so one loop exists per
                    // kind.
                    m_nPosnCnt = (int)(sklAtkObj.skillVO.effectTime / 0.5f);
                    m_nPosnDmg = (int)Mathf.Ceil(scpt.Hero.AttackTotalPoint * sklAtkObj.skillVO.incRatio / m_nPosnCnt);
                    if (nPrvCnt == 0) {
                        StartCoroutine("ProcessPoison");
                    }
                    if (m_trnfPosn == null) {
                        m_trnfPosn = Instantiate(sklAtkObj.skillVO.DebuffEffect, transform.position, transform.rotation) as Transform;
                        m_trnfPosn.parent = m_trnfChar;
                    }
                    TextEffect("[FF3C00]中毒[-]");
                }
                else if (sklAtkObj.skillVO.stat == "B") {
                    int nPrvCnt = m_nBldCnt;
                    m_nBldCnt = (int)(sklAtkObj.skillVO.effectTime / 0.5f);
                    m_nBldDmg = (int)Mathf.Ceil(scpt.Hero.AttackTotalPoint * sklAtkObj.skillVO.incRatio / m_nBldCnt);
                    if (nPrvCnt == 0) {
                        StartCoroutine("ProcessBlood");
                    }
                    if (m_trnfBld == null) {
                        m_trnfBld = Instantiate(sklAtkObj.skillVO.DebuffEffect, transform.position, transform.rotation) as Transform;
                        m_trnfBld.parent = m_trnfChar;
                    }
                    TextEffect("[FF3C00]出血[-]");
                }
                else if (sklAtkObj.skillVO.stat == "F") {
                    int nPrvCnt = m_nFireCnt;
                    m_nFireCnt = (int)(sklAtkObj.skillVO.effectTime / 0.5f);
                    m_nFireDmg = (int)Mathf.Ceil(scpt.Hero.AttackTotalPoint * sklAtkObj.skillVO.incRatio / m_nFireCnt);
                    if (nPrvCnt == 0) {
                        StartCoroutine("ProcessFire");
                    }
                    if (m_trnfFire == null) {
                        m_trnfFire = Instantiate(sklAtkObj.skillVO.DebuffEffect, transform.position, transform.rotation) as Transform;
                        m_trnfFire.parent = m_trnfChar;
                    }
                    TextEffect("[FF3C00]火傷[-]");
                }
            }
            else if (sklAtkObj.skillVO.skillType == "S") {
                // Any control skill halts Update's movement and attack logic until every control
                // effect has expired.
                m_bStop = true;
                Transform trnfPosBodyTop = m_trnfChar.Find("pos_top");
                if (sklAtkObj.skillVO.stat == "S") {
                    if (m_trnfStun == null) {
                        m_trnfStun = Instantiate(sklAtkObj.skillVO.DebuffEffect, new Vector3(trnfPosBodyTop.position.x, trnfPosBodyTop.position.y + 0.5f, trnfPosBodyTop.position.z), transform.rotation) as Transform;
                        m_trnfStun.parent = m_trnfChar;
                    }
                    // Each application runs its own timer and adds one to the count. The visual is
                    // created once and shared, and it is removed when the count for its kind drops
                    // back to zero.
                    StartCoroutine("ProcessStun", sklAtkObj.skillVO.effectTime);
                    ++m_nStunCnt;
                    TextEffect("[FF3C00]気絶[-]");
                }
                else if (sklAtkObj.skillVO.stat == "I") {
                    if (m_trnfIce == null) {
                        m_trnfIce = Instantiate(sklAtkObj.skillVO.DebuffEffect, transform.position, transform.rotation) as Transform;
                        m_trnfIce.parent = m_trnfChar;
                    }
                    StartCoroutine("ProcessIce", sklAtkObj.skillVO.effectTime);
                    ++m_nIceCnt;
                    TextEffect("[FF3C00]凍結[-]");
                }
                else if (sklAtkObj.skillVO.stat == "P") {
                    if (m_trnfPanic == null) {
                        m_trnfPanic = Instantiate(sklAtkObj.skillVO.DebuffEffect, transform.position, transform.rotation) as Transform;
                        m_trnfPanic.parent = m_trnfChar;
                    }
                    StartCoroutine("ProcessPanic", sklAtkObj.skillVO.effectTime);
                    ++m_nPanicCnt;
                    TextEffect("[FF3C00]恐怖[-]");
                }
                else if (sklAtkObj.skillVO.stat == "L") {
                    if (m_trnfElcStk == null) {
                        m_trnfElcStk = Instantiate(sklAtkObj.skillVO.DebuffEffect, m_trnfChar.Find("pos_middle").position, transform.rotation) as Transform;
                        m_trnfElcStk.parent = m_trnfChar.Find("pos_middle");
                    }
                    StartCoroutine("ProcessEShock", sklAtkObj.skillVO.effectTime);
                    ++m_nEShkCnt;
                    TextEffect("[FF3C00]感電[-]");
                }

                // Movement and attack are cut off immediately, so the current swing or chase does
                // not finish under the control effect.
                m_navMeshAgent.Stop(true);

                m_bMove = false;
                m_bAttack = false;

                // Destroy attack effect.
                if (m_trnfAtkEff != null) {
                    Destroy(m_trnfAtkEff.gameObject);
                }

                m_bDamage = false;
                m_animator.SetBool("IsMove", m_bMove);
                m_animator.SetBool("IsAttack", m_bAttack);
                m_animator.SetBool("IsDamage", m_bDamage);
            }
        }
    }

    /// <summary>
    /// Deals the per-tick damage every 0.5 seconds until the count reaches 0, then removes the
    /// effect immediately and zeroes the damage. The count is checked again after the wait, so a
    /// count zeroed during the wait deals no further damage. ProcessBlood and ProcessFire below
    /// follow the same pattern.
    /// </summary>
    IEnumerator ProcessPoison() {
        while (true) {
            if (m_nPosnCnt == 0) {
                if (m_trnfPosn != null) {
                    DestroyImmediate(m_trnfPosn.gameObject);
                }
                m_nPosnDmg = 0;
                break;
            }
            else {
                yield return new WaitForSeconds(0.5f);
                if (m_nPosnCnt-- > 0) {
                    m_heroVO.AddHealthPoint(-(1 * m_nPosnDmg));
                    DamageEffect(m_nPosnDmg);
                    DamageProcess();
                }
            }
        }
    }

    IEnumerator ProcessBlood() {
        while (true) {
            if (m_nBldCnt == 0) {
                if (m_trnfBld != null) {
                    DestroyImmediate(m_trnfBld.gameObject);
                }
                m_nBldDmg = 0;
                break;
            }
            else {
                yield return new WaitForSeconds(0.5f);
                if (m_nBldCnt-- > 0) {
                    m_heroVO.AddHealthPoint(-(1 * m_nBldDmg));
                    DamageEffect(m_nBldDmg);
                    DamageProcess();
                }
            }
        }
    }

    IEnumerator ProcessFire() {
        while (true) {
            if (m_nFireCnt == 0) {
                if (m_trnfFire != null) {
                    DestroyImmediate(m_trnfFire.gameObject);
                }
                m_nFireDmg = 0;
                break;
            }
            else {
                yield return new WaitForSeconds(0.5f);
                if (m_nFireCnt-- > 0) {
                    m_heroVO.AddHealthPoint(-(1 * m_nFireDmg));
                    DamageEffect(m_nFireDmg);
                    DamageProcess();
                }
            }
        }
    }

    /// <summary>
    /// Counts how many control effect visuals are still present. Movement resumes only when this is
    /// 0.
    /// </summary>
    private int GetStunCount() {
        int nCnt = 0;
        if(m_trnfStun != null) {
            nCnt++;
        }
        if(m_trnfIce != null) {
            nCnt++;
        }
        if(m_trnfPanic != null) {
            nCnt++;
        }
        if(m_trnfElcStk != null) {
            nCnt++;
        }
        return nCnt;
    }
    /// <summary>
    /// Example with two stuns of 3 seconds landing at t0 and t1: at t0 + 3 the count goes from 2 to
    /// 1 and the effect stays; at t1 + 3 it reaches 0 and the effect is removed. GoNext is
    /// restarted at every expiry, and while still stopped it only resets the animator flags.
    /// </summary>
    IEnumerator ProcessStun(int nSec) {
        m_bMove = false;
        m_animator.SetBool("IsMove", m_bMove);
        yield return new WaitForSeconds(nSec);
        --m_nStunCnt;
        if (m_nStunCnt <= 0) {
            if (m_trnfStun != null) {
                DestroyImmediate(m_trnfStun.gameObject);
                m_trnfStun = null;
            }
            if(GetStunCount() == 0) {
                m_bStop = false;
            }
        }
        StartCoroutine("GoNext");
    }

    /// <summary>
    /// Same timer rule as ProcessStun for the ice effect.
    /// </summary>
    IEnumerator ProcessIce(int nSec) {
        m_bMove = false;
        m_animator.SetBool("IsMove", m_bMove);
        yield return new WaitForSeconds(nSec);
        --m_nIceCnt;
        if (m_nIceCnt <= 0) {
            if (m_trnfIce != null) {
                DestroyImmediate(m_trnfIce.gameObject);
                m_trnfIce = null;
            }
            if(GetStunCount() == 0) {
                m_bStop = false;
            }
        }
        StartCoroutine("GoNext");
    }

    /// <summary>
    /// Same timer rule as ProcessStun for the panic effect.
    /// </summary>
    IEnumerator ProcessPanic(int nSec) {
        m_bMove = false;
        m_animator.SetBool("IsMove", m_bMove);
        yield return new WaitForSeconds(nSec);
        --m_nPanicCnt;
        if (m_nPanicCnt <= 0) {
            if (m_trnfPanic != null) {
                DestroyImmediate(m_trnfPanic.gameObject);
                m_trnfPanic = null;
            }
            if(GetStunCount() == 0) {
                m_bStop = false;
            }
        }
        StartCoroutine("GoNext");
    }

    /// <summary>
    /// Same timer rule as ProcessStun for the electric-shock effect.
    /// </summary>
    IEnumerator ProcessEShock(int nSec) {
        m_bMove = false;
        m_animator.SetBool("IsMove", m_bMove);
        yield return new WaitForSeconds(nSec);
        --m_nEShkCnt;
        if (m_nEShkCnt <= 0) {
            if (m_trnfElcStk != null) {
                DestroyImmediate(m_trnfElcStk.gameObject);
                m_trnfElcStk = null;
            }
            if(GetStunCount() == 0) {
                m_bStop = false;
            }
        }
        StartCoroutine("GoNext");
    }

    /// <summary>
    /// Clears the attack debuff once the saved duration has passed. Starting a new timer stops the
    /// old one, so only the latest duration counts.
    /// </summary>
    IEnumerator StartDebuffAttack() {
        yield return new WaitForSeconds(m_nDebufAtkTm);
        m_heroVO.DebuffAttack = 0;
    }

    IEnumerator StartDebuffDefense() {
        yield return new WaitForSeconds(m_nDebufDefTm);
        m_heroVO.DebuffDefense = 0;
    }

    IEnumerator StartDebuffAttackSpeed() {
        yield return new WaitForSeconds(m_nDebufAtkSpdTm);
        m_heroVO.DebuffAttackSpeed = 0;
    }

    /// <summary>
    /// Picks the next action after a short 0.01-second delay. While stopped, it only resets the
    /// animator flags. With no skill selected, it attacks the live skill target first, otherwise
    /// the nearest opponent, using AttackRange. When no opponent exists, the round ends through
    /// Finish.
    /// </summary>
    IEnumerator GoNext() {

        yield return new WaitForSeconds (0.01f);
        if (m_bStop) {
            m_bMove = false;
            m_bAttack = false;
            if (m_trnfAtkEff != null) {
                Destroy(m_trnfAtkEff.gameObject);
            }
            m_bDamage = false;
            m_animator.SetBool("IsMove", m_bMove);
            m_animator.SetBool("IsAttack", m_bAttack);
            m_animator.SetBool("IsDamage", m_bDamage);
        }
        else if (m_heroVO.SelectedSkillIndex == -1) {
            m_heroVO.SelectedSkillIndex = -1;

            GameObject gmObj = null;
            if(m_trgtSkMon != null && m_trgtSkMon.tag == STR_TARGET) {
                gmObj = m_trgtSkMon;
                m_trgtSkMon = null;
            }
            else {
                gmObj = GetMinDistMonster();
            }
            if (gmObj != null) {
                AttackMonster("A", gmObj, m_heroVO.AttackRange);
            }
            else {
                Finish();
            }
        }
    }

    /// <summary>
    /// Resolves the selected skill at its cast point. It resets that skill's cooldown, applies it
    /// on the VO and shakes the camera. Attack types place their effect and start the damage waves,
    /// buffs apply their stat for EffectTime, and heals restore health and update both bars.
    /// </summary>
    public override void SkillAttackHandler() {
        if (m_heroVO.SelectedSkillIndex == -1) {
            return;
        }
        // Skill attack.
        if (m_heroVO.SelectedSkillIndex > -1) {

            // Reset skill cool time.
            m_heroVO.ResetSkillCoolTime(m_heroVO.SelectedSkillIndex);

            // Use skill.
            m_heroVO.UseSkill(m_heroVO.SelectedSkillIndex);

            Camera.main.SendMessage("OnShakeCamera");

            // Attack skill.
            if (m_heroVO.SkillType == "A" || m_heroVO.SkillType == "T" || m_heroVO.SkillType == "S" || m_heroVO.SkillType == "D") {

                Vector3 v3SklDmgDstn = transform.position;
                Vector3 v3SklEffPos = transform.position;

                // Position 0 uses root positions and position 1 uses "pos_middle" anchors. For
                // SkillEffect2Object "P" only the effect position follows the player; for any
                // other object the damage centre moves to the skill target, or to the player when
                // there is no target.
                switch (m_heroVO.SkillEffect2Position) {
                    case 0:
                        if (m_heroVO.SkillEffect2Object == "P") {
                            v3SklEffPos = transform.position;
                        }
                        else {
                            if (m_trgtSkMon == null) {
                                v3SklDmgDstn = transform.position;
                            }
                            else {
                                v3SklDmgDstn = m_trgtSkMon.transform.position;
                            }
                        }
                        break;
                    case 1:
                        if (m_heroVO.SkillEffect2Object == "P") {
                            v3SklEffPos = m_trnfChar.transform.Find("pos_middle").position;
                        }
                        else {
                            if (m_trgtSkMon == null) {
                                v3SklDmgDstn = m_trnfChar.transform.Find("pos_middle").position;
                            }
                            else {
                                CPVPEnemy scpt = m_trgtSkMon.GetComponent<CPVPEnemy>();
                                v3SklDmgDstn = scpt.TransformChar.Find("pos_middle").position;
                            }
                        }
                        break;
                }

                if (m_heroVO.SkillEffect2 != null) {
                    Transform trnfSkEff2 = null;
                    if (m_heroVO.SkillEffect2Object == "P") {
                        trnfSkEff2 = Instantiate(m_heroVO.SkillEffect2, v3SklEffPos, transform.rotation) as Transform;
                    }
                    else if (m_heroVO.SkillEffect2Object == "M") {
                        trnfSkEff2 = Instantiate(m_heroVO.SkillEffect2, v3SklDmgDstn, transform.rotation) as Transform;
                    }
                    // A SkillEffect2Object other than "P" or "M" leaves trnfSkEff2 null, so this
                    // line depends on the VO using one of those two values.
                    Destroy(trnfSkEff2.gameObject, 3f);
                }

                if (m_heroVO.SkillProjectileEffect != null) {
                    Transform trnfSkProjEff = Instantiate(m_heroVO.SkillProjectileEffect, m_trnfChar.transform.Find("pos_bullet").position, transform.rotation) as Transform;
                    trnfSkProjEff.rigidbody.AddForce(transform.forward * 50f);
                    Destroy(trnfSkProjEff.gameObject, 1f);
                }
                // The damage waves run in their own coroutine, so the skill's delay and duration
                // do not block this handler.
                StartCoroutine("StartSkillAttack", v3SklDmgDstn);
            }
            else if (m_heroVO.SkillType == "B") {
                Transform trnfSkEff2 = null;
                switch (m_heroVO.Stat) {
                    case "D":
                        m_heroVO.BuffDefence = m_heroVO.IncRatio;
                        trnfSkEff2 = Instantiate(m_heroVO.SkillEffect2, m_trnfChar.Find("pos_middle").position, transform.rotation) as Transform;
                        trnfSkEff2.parent = m_trnfChar.Find("pos_middle");
                        Destroy(trnfSkEff2.gameObject, m_heroVO.EffectTime);
                        TextEffect("[00EA37]Def  Up![-]");
                        break;
                    case "A":
                        m_heroVO.BuffAttack = m_heroVO.IncRatio;
                        trnfSkEff2 = Instantiate(m_heroVO.SkillEffect2, transform.position, transform.rotation) as Transform;
                        trnfSkEff2.parent = m_trnfChar;
                        Destroy(trnfSkEff2.gameObject, m_heroVO.EffectTime);
                        TextEffect("[00EA37]Atk Up![-]");
                        break;
                    case "S":
                        m_heroVO.BuffAttackSpeed = m_heroVO.IncRatio;
                        trnfSkEff2 = Instantiate(m_heroVO.SkillEffect2, transform.position, transform.rotation) as Transform;
                        trnfSkEff2.parent = m_trnfChar;
                        Destroy(trnfSkEff2.gameObject, m_heroVO.EffectTime);
                        TextEffect("[00EA37]Atk Spd Up![-]");
                        break;
                    case "C":
                        m_heroVO.BuffCritical = m_heroVO.IncRatio;
                        trnfSkEff2 = Instantiate(m_heroVO.SkillEffect2, transform.position, transform.rotation) as Transform;
                        trnfSkEff2.parent = m_trnfChar;
                        Destroy(trnfSkEff2.gameObject, m_heroVO.EffectTime);
                        TextEffect("[00EA37]Critical Up![-]");
                        break;
                }
                if (trnfSkEff2 != null) {
                    // Started with an IEnumerator rather than a name, so StopCoroutine calls that
                    // take a string cannot end it. The buff always expires after EffectTime.
                    StartCoroutine(RemoveBuff(m_heroVO.Stat, m_heroVO.EffectTime));
                }
            }
            else if (m_heroVO.SkillType == "H") {
                if (m_heroVO.CurrentHealthPoint > 0) {
                    Transform objEffect = Instantiate(m_heroVO.SkillEffect, transform.position, transform.rotation) as Transform;
                    objEffect.parent = m_trnfChar;
                    // The heal is HealthPoint × Character.skillAttack. The shown number is
                    // truncated to an integer, while the full value is added to health.
                    float fHeal = m_heroVO.HealthPoint * m_heroVO.Character.skillAttack;
                    m_heroVO.AddHealthPoint(m_heroVO.HealthPoint * m_heroVO.Character.skillAttack);
                    this.HealEffect((int)fHeal);
                    Destroy(objEffect.gameObject, m_heroVO.EffectTime);
                    UISlider slder = m_trnfHpBar.Find("Progress Bar").GetComponent<UISlider>();
                    m_slider.value = slder.value = m_heroVO.CurrentHealthRatio;
                    TextEffect("[00EA37]ヒール![-]");
                }
            }
        }
    }

    /// <summary>
    /// The skill VO is read before the first yield, so later changes to SelectedSkillIndex (such as
    /// the "skill" animation end setting it to -1) do not affect the waves. After SkillDelay it
    /// runs SkillCount waves, SkillDuration apart, and each wave scans every Monster-tagged object.
    /// </summary>
    private IEnumerator StartSkillAttack(Vector3 v3) {
        CSkillVO sklVO = m_heroVO.SkillList[m_heroVO.SelectedSkillIndex];
        yield return new WaitForSeconds(sklVO.SkillDelay);
        for (int i = 0; i < sklVO.SkillCount; ++i) {
            // Find monsters.
            GameObject[] gmObjsMons = GameObject.FindGameObjectsWithTag(STR_TARGET);
            foreach (GameObject gmObjMon in gmObjsMons) {
                float fDist = 0f;
                // With "M", the centre is re-read each wave from the current skill target, or from
                // the player when there is none. With "P", it is the player. Any other value
                // leaves the distance at 0, which hits every opponent.
                if (sklVO.skillDamageObject == "M") {
                    if (m_trgtSkMon == null) {
                        v3 = transform.position;
                    }
                    else {
                        v3 = m_trgtSkMon.transform.position;
                    }
                    fDist = Vector3.Distance(v3, gmObjMon.transform.position);
                }
                else if (sklVO.skillDamageObject == "P") {
                    fDist = Vector3.Distance(transform.position, gmObjMon.transform.position);
                }
                CPVPEnemy scptMon = gmObjMon.GetComponent<CPVPEnemy>();

                // Range check: skillDamageRange + ReviseRange + 0.5. Every opponent inside it
                // receives SkillDamaged through SendMessage.
                if (fDist <= sklVO.skillDamageRange + scptMon.ReviseRange + 0.5f) {
                    gmObjMon.SendMessage("SkillDamaged", new SkillAttackObject(this.gameObject, sklVO));
                }
            }

            yield return new WaitForSeconds(sklVO.SkillDuration);
        }
    }

    /// <summary>
    /// After nTm seconds, zeroes the buff named by sDv. An unknown value changes nothing.
    /// </summary>
    IEnumerator RemoveBuff(string sDv, int nTm) {
        yield return new WaitForSeconds(nTm);
        switch (sDv) {
            case "D":
                m_heroVO.BuffDefence = 0;
                break;
            case "A":
                m_heroVO.BuffAttack = 0;
                break;
            case "S":
                m_heroVO.BuffAttackSpeed = 0;
                break;
            case "C":
                m_heroVO.BuffCritical = 0;
                break;
        }
    }

    /// <summary>
    /// Fires the hero's active item when allowed. It returns when dead, finished, stopped, or while
    /// the button is disabled. When the cooldown is complete, it disables the button
    /// (CheckActiveItem re-enables it), restarts the cooldown, plays the cast effect, applies the
    /// item and shows a status text chosen by item code; an unknown code shows an empty text.
    /// </summary>
    public void UseActiveItem() {
        if (m_bDead || m_bFinish) {
            return;
        }
        Transform trnfAct = m_trnfRoot.Find("PanelInGame/ActiveItem1");
        UIButton btn = trnfAct.GetComponent<UIButton>();
        if (!btn.isEnabled) {
            return;
        }
        if (m_bStop) {
            return;
        }

        if (m_heroVO.ActiveItemCoolTime >= m_heroVO.ActiveItemCooldownTime) {
            CActiveItemVO actVO = CGameProxy.Instance.GetActiveItem(m_heroVO.ActiveItemCode);
            btn.isEnabled = false;
            m_heroVO.ActiveItemCoolTime = 0f;

            Transform trnfActPrf = Instantiate(m_trnfActPrf, transform.position, transform.rotation) as Transform;
            Destroy(trnfActPrf.gameObject, 2f);

            UseActiveItemFinishHandler(actVO.Price);
            string sTxt = string.Empty;
            switch (m_heroVO.ActiveItemCode) {
                case 1: //Recovery
                    sTxt = "[00EA37]ヒール![-]";
                    break;
                case 2: //AttackUp
                    sTxt = "[00EA37]Atk Up![-]";
                    break;
                case 3: //DefenceUp
                    sTxt = "[00EA37]Def  Up![-]";
                    break;
                case 4: //AttackSpeedUp
                    sTxt = "[00EA37]Atk Spd Up![-]";
                    break;
                case 5: //CriticalUp
                    sTxt = "[00EA37]Critical Up![-]";
                    break;
                case 6: //SkillCooltimeReset
                    sTxt = "[00EA37]スキルCD Reset![-]";
                    break;
                case 7: //TagCooltimeReset
                    sTxt = "[00EA37]タッグCD Reset![-]";
                    break;
                case 8: //Cure
                    sTxt = "[00EA37]キュア![-]";
                    break;
                case 9: //Invincibility
                    sTxt = "[00EA37]無敵発動![-]";
                    break;
            }
            TextEffect(sTxt);
        }
    }

    /// <summary>
    /// Applies the item's effect. Both targets are cleared and the agent halted first. The attack,
    /// defence, attack-speed and critical effects ("A", "D", "P", "C") attach an aura and set the
    /// stat until ResetActiveItem runs after SkillTime; other effects only show their text. GoNext
    /// then retargets, because the targets were cleared.
    /// </summary>
    private void UseActiveItemFinishHandler(int nGold) {
        CActiveItemVO actVO = CGameProxy.Instance.GetActiveItem(m_heroVO.ActiveItemCode);
        m_trgtMon = null;
        m_trgtSkMon = null;
        m_navMeshAgent.Stop(true);
        PlaySoundHandler((int)EProcessType.ACTIVEITEM);
        switch (actVO.Effect) {
            case "A":
                m_trnfActEff = Instantiate(actVO.ActiveEffect, transform.position, transform.rotation) as Transform;
                m_trnfActEff.parent = m_trnfChar;
                m_heroVO.ActiveAttack = actVO.Value;
                StartCoroutine("ResetActiveItem", actVO.SkillTime);
                break;
            case "D":
                m_trnfActEff = Instantiate(actVO.ActiveEffect, m_trnfChar.Find("pos_middle").position, transform.rotation) as Transform;
                m_trnfActEff.parent = m_trnfChar.Find("pos_middle");
                m_heroVO.ActiveDefence = actVO.Value;
                StartCoroutine("ResetActiveItem", actVO.SkillTime);
                break;
            case "P":
                m_trnfActEff = Instantiate(actVO.ActiveEffect, transform.position, transform.rotation) as Transform;
                m_trnfActEff.parent = m_trnfChar;
                m_heroVO.ActiveAttackSpeed = actVO.Value;
                StartCoroutine("ResetActiveItem", actVO.SkillTime);
                break;
            case "C":
                m_trnfActEff = Instantiate(actVO.ActiveEffect, transform.position, transform.rotation) as Transform;
                m_trnfActEff.parent = m_trnfChar;
                m_heroVO.ActiveCritical = actVO.Value;
                StartCoroutine("ResetActiveItem", actVO.SkillTime);
                break;
        }
        StartCoroutine("GoNext");
    }

    /// <summary>
    /// After the item's duration, it calls ResetActive on the VO and destroys the aura currently
    /// held in m_trnfActEff.
    /// </summary>
    IEnumerator ResetActiveItem(float fSec) {
        yield return new WaitForSeconds (fSec);
        m_heroVO.ResetActive ();
        if (m_trnfActEff != null) {
            Destroy(m_trnfActEff.gameObject);
        }
    }

    /// <summary>
    /// Ticks the item cooldown every frame. While the button is disabled, it shows the remaining
    /// whole seconds and the fill. For example, cooldown 30 and cool time 12.4 show "18" and a fill
    /// of 1 - 12.4 / 30 ≈ 0.59. On completion it re-enables the button and fires the item at once.
    /// </summary>
    private void CheckActiveItem() {
        m_heroVO.AddActiveItemCoolTime(Time.deltaTime);
        Transform trnfAct = m_trnfRoot.Find("PanelInGame/ActiveItem1");
        UIButton btn = trnfAct.GetComponent<UIButton>();
        if (!btn.isEnabled) {
            UISprite spr = trnfAct.Find("BackgroundOff").GetComponent<UISprite>();
            UILabel lbl = trnfAct.Find("Label").GetComponent<UILabel>();
            if (m_heroVO.ActiveItemCoolTime >= m_heroVO.ActiveItemCooldownTime) {
                btn.isEnabled = true;
                lbl.text = string.Empty;
                spr.fillAmount = 0;

                // If UseActiveItem declines here (for example while m_bStop is set), the button
                // stays enabled and this method does not retrigger it, because it only acts while
                // the button is disabled.
                UseActiveItem();
            }
            else {
                lbl.text = (m_heroVO.ActiveItemCooldownTime - Mathf.Floor(m_heroVO.ActiveItemCoolTime)).ToString();
                spr.fillAmount = 1f - (m_heroVO.ActiveItemCoolTime / m_heroVO.ActiveItemCooldownTime);
            }
        }
    }

    /// <summary>
    /// Plays the sound for a process type. Attack and skill sounds play at 0.7 volume, and only
    /// when a valid target or selected skill exists. Codes 50 and 51 stop the camera's music and
    /// play the lose or win clip from the sound bundle, and the win path checks for a missing
    /// source, bundle or clip first. The volume is set back to 1 after every call.
    /// </summary>
    public override void PlaySoundHandler(int nSnd) {
        switch (nSnd) {
            case (int)EProcessType.RUN:
                audio.PlayOneShot(m_heroVO.RunSoundEffect);
                break;
            case (int)EProcessType.ATTACK:
                audio.volume = 0.7f;
                if (m_trgtMon != null && m_trgtMon.tag == STR_TARGET) {
                    audio.PlayOneShot(m_heroVO.AttackSoundEffect);
                }
                break;
            case (int)EProcessType.DAMAGE:
                audio.PlayOneShot(m_heroVO.AttackedSoundEffect);
                break;
            case (int)EProcessType.SKILL:
                audio.volume = 0.7f;
                if (m_heroVO.SelectedSkillIndex > -1) {
                    audio.PlayOneShot(m_heroVO.SkillSoundEffect);
                }
                break;
            case (int)EProcessType.DEAD:
                audio.PlayOneShot(m_heroVO.DeathVoice);
                break;
            // lose
            case 50:
                Camera.main.audio.Stop ();
                audio.PlayOneShot((m_bundleSnds.Load("001_dg_lose_001", typeof(AudioClip))) as AudioClip);
                break;
            // win
            case 51:
                Camera.main.audio.Stop ();
                if (audio == null) {
                    break;
                }
                if (m_bundleSnds == null) {
                    break;
                }
                AudioClip audo = (m_bundleSnds.Load("001_dg_win_001", typeof(AudioClip))) as AudioClip;
                if (audo == null) {
                    break;
                }
                audio.PlayOneShot((m_bundleSnds.Load("001_dg_win_001", typeof(AudioClip))) as AudioClip);
                break;
        }
        audio.volume = 1f;
    }

    /// <summary>
    /// Handles the model's animation events. ATTACK is ignored when dead or no longer tagged
    /// "Player", and skipped while moving without attacking or once finished. Otherwise it spawns
    /// the attack effect and, when a target and projectile exist, fires the projectile; with no
    /// target it restarts GoNext. SKILL spawns the cast effect for the selected skill.
    /// </summary>
    public override void AnimationEffectHandler(int nEff) {
        Transform trnfSkEff2 = null;
        switch (nEff) {
            case (int)EEffectType.ATTACK:
                if (m_bDead || transform.tag != "Player") {
                    return;
                }
                // Skill attack.
                if ((!(m_navMeshAgent.velocity.magnitude < 0.1f) && !m_bAttack) || m_bFinish) {
                    break;
                }
                if (!m_bFinish) {
                    // Create attack effect.
                    if (m_trgtMon != null) {
                        transform.LookAt(m_trgtMon.transform.position);
                    }
                    m_trnfAtkEff = Instantiate(m_heroVO.AttackEffect, transform.position, transform.rotation) as Transform;
					// The first child's NcAttachPrefab speed is set to the hero's AttackSpeed, so
					// the effect's timing follows the attack speed.
					Transform trnfSub = m_trnfAtkEff.GetChild(0);
					if(trnfSub != null)
					{
						NcAttachPrefab scpt = trnfSub.GetComponent<NcAttachPrefab>();
						if(scpt != null)
						{
							scpt.m_fPrefabSpeed = m_heroVO.AttackSpeed;
						}
					}
                    m_trnfAtkEff.parent = m_trnfChar;
                    Destroy(m_trnfAtkEff.gameObject, 2f);

                    // Instantiate bullet.
                    if (m_trgtMon != null) {
                        if (m_heroVO.Projectile != null) {
                            // The projectile starts at "pos_bullet", is marked with shooter "V",
                            // the PVP game type and this object as its source, and is pushed
                            // forward with a force of 100.
                            Transform trnfProj = Instantiate(m_heroVO.Projectile, m_trnfChar.transform.Find("pos_bullet").position, transform.rotation) as Transform;
                            CProjectile scp = trnfProj.GetComponent<CProjectile>();
                            scp.Shooter = "V";
                            scp.PVP = (int)EGameType.PVP;
                            scp.ShootGameObject = this.gameObject;
                            trnfProj.rigidbody.AddForce(transform.forward * 100f);
                        }
                    }
                    else {
                        // Destroy attack effect.
                        if (m_trnfAtkEff != null) {
                            Destroy(m_trnfAtkEff.gameObject);
                        }
                        if (!m_bDead) {
                            StartCoroutine("GoNext");
                        }
                    }
                }
                break;

            case (int)EEffectType.SKILL:
                if (m_bDead || transform.tag != "Player") {
                    return;
                }
                // Skill attack.
                if (m_heroVO.SelectedSkillIndex > -1) {

                    // Destroy attack effect.
                    if (m_trnfAtkEff != null) {
                        Destroy(m_trnfAtkEff.gameObject);
                    }

                    // Effect
                    if (m_heroVO.SkillEffect != null) {
                        trnfSkEff2 = Instantiate(m_heroVO.SkillEffect, transform.position, transform.rotation) as Transform;
                        trnfSkEff2.parent = m_trnfChar;
                        Destroy(trnfSkEff2.gameObject, 3f);
                    }
                }
                break;
        }
    }

    /// <summary>
    /// Deals the hit at the animation's impact point. The reach is AttackRange + ReviseRange + 1,
    /// wider than the 0.5 margin used to start an attack, so a target that drifted a little still
    /// takes the hit. An opponent beyond that is chased again, and a missing or untagged target
    /// ends the attack.
    /// </summary>
    public override void AttackHandler() {
        // Attack monster.
        if (m_trgtMon != null && m_trgtMon.tag == STR_TARGET) {
            CPVPEnemy scpt = m_trgtMon.GetComponent<CPVPEnemy>();
            if (Vector3.Distance(transform.position, m_trgtMon.transform.position) <= m_heroVO.AttackRange + scpt.ReviseRange + 1f) {
                m_trgtMon.SendMessage("Damaged", gameObject);
            }
            else {
                AttackMonster("A", m_trgtMon, m_heroVO.AttackRange);
            }
        }
        // Lost track of monster.
        else {
            m_bAttack = false;

            // Destroy attack effect.
            if (m_trnfAtkEff != null) {
                Destroy(m_trnfAtkEff.gameObject);
            }
        }
    }

    /// <summary>
    /// Handles the end of an animation clip. "dmg" clears the damage state. "skill" clears the
    /// selection on both the VO and the animator, then keeps fighting a live skill target through
    /// GoNext (which makes it the normal target) or drops everything through StopAttack. "dead"
    /// hides the HP bar.
    /// </summary>
    public override void AnimationEndHandler(string sAni) {
        switch (sAni) {
            // Damage
            case "dmg":
                m_bDamage = false;
                m_animator.SetBool("IsDamage", m_bDamage);
                break;
            // skill
            case "skill":
                m_heroVO.SelectedSkillIndex = -1;
                m_animator.SetInteger("SkillIdx", m_heroVO.SelectedSkillIndex);
                m_bSkill = false;

                if(m_trgtSkMon != null && m_trgtSkMon.tag == STR_TARGET) {
                    StartCoroutine("GoNext");
                }
                else {
                    m_trgtSkMon = null;
                    StopAttack();
                }
                break;
            // Dead
            case "dead":
                m_trnfHpBar.gameObject.SetActive(false);
                break;
        }
    }
}
