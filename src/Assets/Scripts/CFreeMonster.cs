/*
 * Runs one monster in a free-roaming stage. Start spawns its character model and HP bar and loads
 * effect, pickup and sound assets. Each frame, Update pushes the m_bMove, m_bAttack, m_bDead and
 * m_bDamage flags into the Animator and drives a detect, chase, attack and return-home cycle; type
 * "B" monsters also pick and aim timed skills. Hits arrive through Damaged, DamagedRange and
 * FeverDamage, which lower health in the shared CMonsterVO, flash the model and apply status
 * effects; each status effect has its own coroutine. DeadProcess runs once on death and drops
 * rewards. Monster must be assigned before Start, because Start reads it throughout.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CFreeMonster : CCharacter
{
    //-- Fields ----------------------------
    private bool m_bReady = true;
    /// <summary>
    /// Prefab for floating damage numbers. DamageEffect and DamageCriticalEffect write the label
    /// text, colour and scale onto this prefab before each Instantiate, so every clone carries the
    /// values of its own hit.
    /// </summary>
    private Transform m_trnfDmgPrf;

    private const int BOSS_MON_NOTI_DIST = 30;
    /// <summary>
    /// Seconds counted while aware of a target; only type "B" counts it. At 2 seconds a skill may
    /// be chosen, and at 3 seconds the Animator's skill index is set. Update's chase branch, the
    /// control-effect timers and RevivePlayer set it back to 0.
    /// </summary>
    private float m_fSkillTm;

    /// <summary>
    /// HP bar instance. LateUpdate keeps it on the monster's x/z, it is hidden for type "X", and
    /// DeadProcess destroys it.
    /// </summary>
    private Transform m_trnfHpBar;
    private Transform m_trnfHpBarBoss;

    /// <summary>
    /// Current chase and attack target: the player's transform or a "Summon" object. While it is
    /// null, Update neither turns, moves nor attacks.
    /// </summary>
    private Transform m_trnfTarget;

    /// <summary>
    /// Prefab for the alert marker shown when this monster notices a target or is called for help.
    /// </summary>
    private Transform m_trnfNotiPrf;

    /// <summary>
    /// Death burst prefab, spawned by the "dead" animation-end event. The next field is the ground
    /// marker shown where a type "B" skill will land.
    /// </summary>
    private Transform m_trnfDthEffPrf;
    private Transform m_trnfDngrZnPrf;

    /// <summary>
    /// Critical-hit spark prefab, used by FeverDamage. The next two fields hold the jewel effect
    /// and the small-gold pickup prefab.
    /// </summary>
    private Transform m_trnfCrPrf;
    private Transform m_trnfJwlPrf;
    private Transform m_trnfSGdPrf;

    /// <summary>
    /// Pickup prefabs loaded from Resources. GiveReward and the gold and magic coroutines spawn
    /// them according to the stage's item code.
    /// </summary>
    private Transform m_trnfLGdPrf;
    private Transform m_trnfMgPrf;
    private Transform m_trnfGdKyPrf;
    private Transform m_trnfSvKyPrf;
    private Transform m_trnfBrKyPrf;

    /// <summary>
    /// Status-text prefab and its single live instance. TextEffect destroys the previous instance
    /// before making a new one.
    /// </summary>
    private Transform m_trnfTxtPrf;
    private Transform m_trnfTxt;

    private Animator m_animator;
    /// <summary>
    /// The four Animator booleans, set in Update each frame. m_bLook means the monster is aware of
    /// its target and pursuing it.
    /// </summary>
    private bool m_bMove;
    private bool m_bAttack;
    private bool m_bDead;
    private bool m_bDamage;
    private bool m_bLook;
    /// <summary>
    /// Latest alert marker. Update moves it along with the monster until its timed destroy removes
    /// it.
    /// </summary>
    private Transform m_trnfNoti;
    /// <summary>
    /// Aim point of the skill being prepared. Vector3.zero means no aim is pending: Update only
    /// picks a new skill while it is zero, and the "skill" animation-end event clears it back.
    /// </summary>
    private Vector3 m_v3TrgtPos = Vector3.zero;

    /// <summary>
    /// Effect spawned for type "X" in Start and destroyed by the "box_dead" animation-end event.
    /// </summary>
    private Transform m_trnfTrs;
    private Transform m_trnfDropNPrf;
    private Transform m_trnfDropSPrf;
    private int m_nSklIdx;



    /// <summary>
    /// Player component, looked up again in AttackHandler, SkillAttackHandler and HelpMe, since
    /// several rules read its Hero and Hp. m_mon holds this monster's stats, health, buffs and
    /// skill cooldowns. m_trnfChar is the instantiated model child that carries the collider and
    /// the pos_* anchor points.
    /// </summary>
    private CFreePlayer m_player;
    private CMonsterVO m_mon;
    private Transform m_trnfChar;

    /// <summary>
    /// Counter that only ever increases. Taken modulo the skill count, it gives the next skill to
    /// try, so skills are tried in turn.
    /// </summary>
    private int m_nSkill;

    /// <summary>
    /// Attack effect from the latest attack animation event. Code that stops an attack destroys it
    /// early.
    /// </summary>
    private Transform m_trnfAtkEff;

    /// <summary>
    /// True from the moment a skill is aimed until its animation ends. While it is set, a type "B"
    /// monster stops turning toward the target, so the skill plays where it was aimed.
    /// </summary>
    private bool m_bMvStop;
    private Color m_colorOld;
    /// <summary>
    /// Shader to restore after the red hit flash. It is captured only when the current shader is
    /// not already the flash shader.
    /// </summary>
    private Shader m_shaderOld;
    private Texture m_textureOld;

    /// <summary>
    /// Set by control effects and by the IsStop property. While true, Update skips movement, facing
    /// and the skill timer.
    /// </summary>
    private bool m_bStop;

    private AudioClip m_auItem;
    private AudioClip m_auTrBxEmpty;
    private AudioClip m_auTrBxJwl;

    /// <summary>
    /// Local position saved in Start. It is the centre of the 30-unit leash and the point the
    /// monster walks back to.
    /// </summary>
    private Vector3 m_v3Init;
    /// <summary>
    /// True while the monster walks home after leaving its leash. It blocks the chase logic until
    /// GoInitPosFinish or a new hit clears it.
    /// </summary>
    private bool m_bBack;

    private Transform m_trnfFvr;

    private Transform m_trnfStn;

    private Transform m_trnfRoot;

    /// <summary>
    /// Animator state hashes, compared with the current state in Update to pick the playback speed.
    /// </summary>
    private int m_nAtkState;
    private int m_nMvState;

    /// <summary>
    /// Stage controller. GiveReward reads the reward tables from it.
    /// </summary>
    private CFreeStageController m_stgCtrl;

    /// <summary>
    /// Poison tick damage, remaining ticks and effect instance. Bleed and burn below follow the
    /// same pattern. A count above 0 means a tick coroutine is running.
    /// </summary>
    private int m_nPosnDmg;
    private int m_nPosnCnt;
    private Transform m_trnfPosn;

    private int m_nBldDmg;
    private int m_nBldCnt;
    private int m_nFireDmg;
    private int m_nFireCnt;

    /// <summary>
    /// Live status-effect instances. GetStunCount counts the four control ones (stun, ice, panic,
    /// shock) to decide when the monster may act again.
    /// </summary>
    private Transform m_trnfBld;
    private Transform m_trnfFire;
    private Transform m_trnfStun;
    private Transform m_trnfIce;
    private Transform m_trnfPanic;
    private Transform m_trnfElcStk;
    /// <summary>
    /// Number of overlapping applications of each control effect. Each application adds one and its
    /// timer removes one, so the effect ends only when the last timer expires.
    /// </summary>
    private int m_nStunCnt;
    private int m_nIceCnt;
    private int m_nPanicCnt;
    private int m_nEShkCnt;
    /// <summary>
    /// Durations, in seconds, of the latest debuffs. They are stored so the restore coroutines,
    /// which are started by name, can read them.
    /// </summary>
    private int m_nDebufAtkTm;
    private int m_nDebufDefTm;
    private int m_nDebufAtkSpdTm;
    private Transform m_trnfDebufAtk;
    private Transform m_trnfDebufDef;
    private Transform m_trnfDebufAtkSpd;

    //-- Properties ------------------------
    public bool IsStop
    {
        set
        {
            // Lets other code freeze or release this monster directly. It shares the flag with the
            // control effects.
            m_bStop = value;
        }
    }

    /// <summary>
    /// Half the model collider's depth multiplied by the monster's scale: with size.z 2 and Scale
    /// 1.5 it gives 1.5. Range checks add it so that larger monsters reach farther. It returns 1
    /// before Start has created the model.
    /// </summary>
    public float ReviseRange
    {
        get
        {
            if(m_trnfChar == null)
                return 1f;

            // Get Contact Size
            return m_trnfChar.GetComponent<BoxCollider>().size.z * m_mon.Scale / 2f;
        }
    }

    public Transform trnfChar
    {
        get
        {
            return m_trnfChar;
        }
    }

    public float Ap
    {
        get
        {
            return m_mon.AttackPoint;
        }
    }

    public float SkillAp
    {
        get
        {
            return m_mon.SkillAttack;
        }
    }

    public float DefensePoint
    {
        get
        {
            return m_mon.DefencePoint;
        }
    }

    public string type
    {
        get
        {
            return m_mon.Type;
        }
    }

    public CMonsterVO Monster
    {
        // Read by other code to get this monster's stats and health.
        get
        {
            return m_mon;
        }
        // The setter calls Init on the value object, so this assignment is also what prepares the
        // monster data.
        set
        {
            m_mon = value;
            m_mon.Init();
        }
    }

    public Transform TargetPlayer
    {
        get
        {
            return m_trnfTarget;
        }
    }

    public bool IsLook
    {
        get
        {
            return m_bLook;
        }
    }

    //-- Unity Event ------------------------------
    private void Start()
    {
        // GameObject.Find returns null when no object has that name, and reading .transform then
        // throws. A "FreePlayer" object must therefore exist when Start runs.
        m_trnfTarget = GameObject.Find("FreePlayer").transform;
        m_player = m_trnfTarget.GetComponent<CFreePlayer>();

        // The sound setting "N" disables this object's AudioSource, which silences every
        // PlayOneShot call below.
        if (CGameProxy.Instance.SOUND == "N")
            audio.enabled = false;

        // Instantiate Character
        m_trnfChar = Instantiate(m_mon.CharacterPrefab, transform.position, Quaternion.identity) as Transform;
        // The model becomes a child at the local origin, so moving or scaling the root moves and
        // scales the model with it.
        m_trnfChar.parent = transform;
        m_trnfChar.localPosition = new Vector3(0f, 0f, 0f);
        // Puts the model on the "Monster" layer.
        m_trnfChar.gameObject.layer = LayerMask.NameToLayer("Monster");
        // Adds a CAnimationEvent component to the model object.
        m_trnfChar.gameObject.AddComponent<CAnimationEvent>();

        // One uniform scale on the root. The root's children, including the model and its
        // collider, take this scale, which is why ReviseRange and several effects multiply by
        // Scale.
        transform.localScale = new Vector3(m_mon.Scale, m_mon.Scale, m_mon.Scale);

        m_animator = m_trnfChar.gameObject.GetComponent<Animator>();
        // Hashing the full state paths once lets Update compare them with the current state hash
        // cheaply every frame.
        m_nAtkState = Animator.StringToHash("Base Layer.Attack01");
        m_nMvState = Animator.StringToHash("Base Layer.Run");

        m_animator.SetBool("IsReady", m_bReady);

        // Load Particle Prefab
        AssetBundle assetBundle = CGameProxy.Instance.GetAssetBundle("Effects001.unity3d");
        // Effect, label and HP-bar prefabs come from the "Effects001.unity3d" bundle. Pickups come
        // from Resources below.
        m_trnfDropNPrf = assetBundle.Load("rpmfx_item_normal", typeof(Transform)) as Transform;
        m_trnfDropSPrf = assetBundle.Load("rpmfx_item_special", typeof(Transform)) as Transform;
        m_trnfCrPrf = assetBundle.Load("rpmfx_hit_critical", typeof(Transform)) as Transform;

        m_trnfTxtPrf = assetBundle.Load("DmgText", typeof(Transform)) as Transform;
        m_trnfFvr = assetBundle.Load("rpmfx_treasure_buff", typeof(Transform)) as Transform;
        m_trnfStn = assetBundle.Load("rpmfx_treasure_stun", typeof(Transform)) as Transform;

        m_trnfSGdPrf = Resources.Load("SmallGold", typeof(Transform)) as Transform;
        m_trnfLGdPrf = Resources.Load("LargeGold", typeof(Transform)) as Transform;
        m_trnfMgPrf = Resources.Load("MagicFrag", typeof(Transform)) as Transform;

        m_trnfGdKyPrf = Resources.Load("GoldKey", typeof(Transform)) as Transform;
        m_trnfSvKyPrf = Resources.Load("SilverKey", typeof(Transform)) as Transform;
        m_trnfBrKyPrf = Resources.Load("BronzeKey", typeof(Transform)) as Transform;

        // H/P Bar
        if (m_mon.Type == "X")
        {
            // Type "X" gets its bar at the root position and hides it further down. Every other
            // type places it half a unit above the model's pos_top anchor, tilted by the same
            // 49.96 degrees used for every floating label in this class.
            m_trnfHpBar = Instantiate(assetBundle.Load("HpBarRed", typeof(Transform)), transform.position, Quaternion.identity) as Transform;
        }
        else
        {
            m_trnfHpBar = Instantiate(assetBundle.Load("HpBarRed", typeof(Transform)), new Vector3(transform.position.x, m_trnfChar.Find("pos_top").position.y + 0.5f, transform.position.z), Quaternion.identity) as Transform;
            m_trnfHpBar.localEulerAngles = new Vector3(49.96f, 0f, 0f);
        }

        // The bar starts at the current health ratio, so a monster that spawns already hurt shows
        // it.
        UISlider uiSliderHp = m_trnfHpBar.Find("Progress Bar").GetComponent<UISlider>();
        uiSliderHp.value = m_mon.CurrentHealthRatio;

        m_trnfRoot = GameObject.Find("UI Root").transform;

        // The collider height is forced to 2, with its centre at 1, so it spans ground to head in
        // local units whatever the model is. Width and depth are kept, so ReviseRange still
        // reflects the model's size.
        BoxCollider col = m_trnfChar.GetComponent<BoxCollider>();
        col.size = new Vector3(col.size.x, 2f, col.size.z);
        col.center = new Vector3(col.center.x, 1f, col.center.z);

        if (m_mon.Type == "X")
        {
            // Type "X" gets a looping effect, a hidden HP bar and a trigger collider.
            m_trnfTrs = Instantiate(assetBundle.Load("rpmfx_treasure_force", typeof(Transform)), transform.position, transform.rotation) as Transform;
            m_trnfHpBar.gameObject.SetActive(false);

            m_trnfChar.GetComponent<BoxCollider>().isTrigger = true;
        }

        // More effect prefabs from the same bundle: damage label, alert marker, death burst,
        // danger zone and jewel.
        m_trnfDmgPrf = assetBundle.Load("DmgMonster", typeof(Transform)) as Transform;
        m_trnfNotiPrf = assetBundle.Load("Noti", typeof(Transform)) as Transform;
        m_trnfDthEffPrf = assetBundle.Load("rpmfx_mon_dead", typeof(Transform)) as Transform;
        m_trnfDngrZnPrf = assetBundle.Load("rpmfx_magic_coordinate", typeof(Transform)) as Transform;
        m_trnfJwlPrf = assetBundle.Load("rpmfx_treasure_jewel", typeof(Transform)) as Transform;

        // Item pickup and box-opening sounds from the "Sounds001.unity3d" bundle.
        AssetBundle assetBundle2 = CGameProxy.Instance.GetAssetBundle("Sounds001.unity3d");
        m_auItem = assetBundle2.Load("001_main_itemget_001", typeof(AudioClip)) as AudioClip;
        m_auTrBxEmpty = assetBundle2.Load("001_dg_boxopen_002", typeof(AudioClip)) as AudioClip;
        m_auTrBxJwl = assetBundle2.Load("001_dg_boxopen_003", typeof(AudioClip)) as AudioClip;

        // Save Initial Position
        m_v3Init = transform.localPosition;

        // Monsters other than type "X" face the player at spawn. If the player is already dead or
        // has finished, the target is cleared so Update leaves the monster idle.
        if (m_mon.Type != "X")
        {
            if (m_player.IsDead || m_player.IsFinish2)
                m_trnfTarget = null;
            else
                transform.LookAt(m_trnfTarget);
        }

        // The stage controller is found by name, so an object named "Stage" with that component
        // must exist.
        m_stgCtrl = GameObject.Find("Stage").GetComponent<CFreeStageController>();
    }

    private void Update()
    {
        // Update sends the flag values from the previous frame. Changes made later in this call
        // reach the Animator on the next frame.
        m_animator.SetBool("IsMove", m_bMove);
        m_animator.SetBool("IsAttack", m_bAttack);
        m_animator.SetBool("IsDead", m_bDead);
        m_animator.SetBool("IsDamage", m_bDamage);

        // Cached root position. It is refreshed after movement so the later distance checks use
        // the new spot.
        Vector3 v3 = transform.position;

        // The chase and attack cycle runs only while the monster is not walking home, not dead,
        // not type "X" and not stopped.
        if (m_bBack == false && m_bDead == false && m_mon.Type != "X" && m_bStop == false)
        {
            if (m_trnfTarget != null)
            {
                // A type "B" monster stops turning while aiming a skill, because m_bMvStop is set.
                if (m_mon.Type != "B" || m_bMvStop == false)
                    transform.LookAt(m_trnfTarget);

                // Detection ray: from half a unit above the root, along the facing (which points
                // at the target), with length AttackRange + 4. Physics.RaycastAll returns every
                // collider along the ray, so objects between the monster and a Player-tagged root
                // do not block detection. The first such hit while unaware starts the chase and
                // shows a 1.5-second alert marker.
                Ray ray = new Ray(new Vector3(v3.x, v3.y + 0.5f, v3.z), transform.forward);
                float fDis = m_mon.AttackRange + 4f;
                foreach (RaycastHit hit in Physics.RaycastAll(ray, fDis))
                {
                    if (hit.collider.transform.root.tag == "Player" && m_bLook == false)
                    {
                        m_bMove = true;
                        m_bLook = true;

                        m_trnfNoti = Instantiate(m_trnfNotiPrf, m_trnfChar.Find("pos_top").position + Vector3.up * 1.5f, Quaternion.identity) as Transform;
                        m_trnfNoti.localEulerAngles = new Vector3(49.96f, 0, 0);
                        Destroy(m_trnfNoti.gameObject, 1.5f);
                    }
                }
            }

            // Chasing moves MoveSpeed units per second straight toward the target: at speed 3 and
            // a 0.02-second frame, 0.06 units. The step includes height, which LateUpdate then
            // pins.
            if (m_bMove == true && m_trnfTarget != null)
			{
				transform.position += (m_trnfTarget.position - v3).normalized * m_mon.MoveSpeed * Time.deltaTime;
				v3 = transform.position;
			}

            // Leash: once the local position is 30 or more units from the start point, the monster
            // forgets the target and walks home through GoInitPos.
            if (m_bLook == true && m_trnfTarget != null)
            {
                float fRegion = 30f;

                if (Vector3.Distance(transform.localPosition, m_v3Init) >= fRegion)
                {
                    m_bLook = false;
                    m_bBack = true;

                    transform.LookAt(m_v3Init);
                    StartCoroutine("GoInitPos");
                }
                else
                {
                    // Attack reach. When the monster's range is shorter than the hero's, it uses a
                    // third of the hero's range plus ReviseRange. Example: monster range 1, hero
                    // range 6, ReviseRange 0.75 gives (6 + 0.75) / 3 = 2.25, and the check below
                    // adds 0.75 more, so attacks start within 3.0 units.
                    float fDis = m_mon.AttackRange;
                    if (m_mon.AttackRange < m_player.Hero.AttackRange)
                        fDis = (m_player.Hero.AttackRange + ReviseRange) * 1f / 3f;

                    if (Vector3.Distance(m_trnfTarget.position, v3) <= fDis + ReviseRange)
                    {
                        // The player's Hp decides this, even when the target is a summon. At zero
                        // the monster stops attacking and removes its attack effect. Either way it
                        // stops moving while in reach.
                        if (m_player.Hp > 0f)
                        {
                            m_bAttack = true;
                        }
                        else
                        {
                            m_bAttack = false;

                            if (m_trnfAtkEff != null)
                                Destroy(m_trnfAtkEff.gameObject);
                        }

                        m_bMove = false;
                    }
                    else
                    {
                        // Out of reach, the chase resumes only if no skill is selected and the
                        // skill timer is under 3. Resetting the timer here means a type "B"
                        // monster builds skill time only while it stays in reach.
                        if (m_fSkillTm < 3f && m_mon.SelectedSkillIndex == - 1)
                        {
                            if(m_trnfTarget != null)
                                transform.LookAt(m_trnfTarget.transform.position);
                            m_bMove = true;
                            m_bAttack = false;

                            if (m_trnfAtkEff != null)
                                Destroy(m_trnfAtkEff.gameObject);

                            m_fSkillTm = 0f;
                        }
                    }
                }
            }

            // Keeps the alert marker over the monster on x/z and leaves its height alone.
            if (m_trnfNoti != null)
            {
                m_trnfNoti.position = new Vector3(v3.x, m_trnfNoti.position.y, v3.z);
            }
        }
        // Skill selection and casting, for type "B" only. It is skipped while dead or stopped.
        if (m_bDead == false && m_mon.Type == "B" && m_bStop == false)
        {
            int nSg = -1;

            if (m_bLook == true)
                m_fSkillTm += Time.deltaTime;

            // Two seconds of engaged time while attacking allows a skill attempt.
            if (m_fSkillTm >= 2f && m_bAttack == true)
            {
                if (m_mon.SelectedSkillIndex == -1)
                {
                    // Tries skills in turn: with 3 skills and a counter of 4, index 1 is tried and
                    // the counter becomes 5. SkillList must not be empty, since its count is the
                    // divisor.
                    nSg = m_nSkill++ % m_mon.SkillList.Count;
                    if (m_v3TrgtPos == Vector3.zero)
                    {
                        // If the skill's accumulated cool time has reached its cooldown, it is
                        // selected. A skill whose damage object is "M" aims at the target's
                        // current position; any other aims at the monster itself. If the skill is
                        // not ready, the timer restarts, and the next attempt two seconds later
                        // tries the next index.
                        if (m_mon.GetSkillCoolTimeByIndex(nSg) >= m_mon.GetSkillCoolDownTimeByIndex(nSg))
                        {
                            m_mon.SelectedSkillIndex = nSg;

                            if (m_mon.SkillDamageObject == "M")
                            {
                                m_v3TrgtPos = m_trnfTarget.position;
                            }
                            else
                            {
                                m_v3TrgtPos = transform.position;
                            }


                            // Danger-zone marker sized to the skill radius plus ReviseRange. It
                            // lasts 2.2 seconds, and m_bMvStop freezes turning until the skill
                            // animation ends.
                            Transform trnfDegy = Instantiate(m_trnfDngrZnPrf, m_v3TrgtPos, Quaternion.identity) as Transform;
                            trnfDegy.localScale = new Vector3(m_mon.SkillDamageRange + ReviseRange, 1f, m_mon.SkillDamageRange + ReviseRange);
                            Destroy(trnfDegy.gameObject, 2.2f);
                            m_bMvStop = true;
                        }
                        else
                        {
                            m_fSkillTm = 0f;
                        }
                    }
                }

                // At 3 seconds the selected index goes to the Animator, which plays the skill. So
                // roughly one second passes between showing the zone and casting.
                if (m_fSkillTm >= 3f)
                {
                    m_fSkillTm = 0f;

                    if (m_mon.SelectedSkillIndex > -1)
                    {
                        m_animator.SetInteger("SkillIdx", m_mon.SelectedSkillIndex);
                    }
                }
            }

            // Cooldowns advance every frame for type "B" whenever it is neither dead nor stopped,
            // whether or not it has a target.
            m_mon.AddSkillCoolTime(Time.deltaTime);
        }

        // Animation speed revision
        AnimatorStateInfo animStateInfo = m_animator.GetCurrentAnimatorStateInfo(0);

        // Attack speed
        if (animStateInfo.nameHash == m_nAtkState)
        {
            // Attack clips play faster with attack-speed buffs: a total of 0.2 gives 1.2x speed.
            // The run clip scales with MoveSpeedRatio the same way, and every other state plays at
            // normal speed.
            m_animator.speed = 1f + m_mon.TotalBuffAttackSpeed;
        }
        // Move speed
        else if (animStateInfo.nameHash == m_nMvState)
        {
            m_animator.speed = 1f + m_mon.MoveSpeedRatio;
        }
        else
        {
            m_animator.speed = 1f;
        }
    }

    /// <summary>
    /// Walks the monster back to its start point: it turns, waits 0.1 seconds, then plays a
    /// 2-second local-space tween on the root's TweenPosition. Once the tween is enabled this
    /// coroutine has ended, so the StopCoroutine("GoInitPos") calls in the damage paths only cancel
    /// it during that first wait.
    /// </summary>
    private IEnumerator GoInitPos()
    {
        transform.LookAt(m_v3Init);

        yield return new WaitForSeconds(0.1f);

        TweenPosition tweenPos = transform.GetComponent<TweenPosition>();
        // Local space is used because m_v3Init was stored as a local position.
        tweenPos.worldSpace = false;
        tweenPos.from = transform.localPosition;
        tweenPos.to = m_v3Init;
        tweenPos.duration = 2f;
        // GoInitPosFinish is registered as the tween's finish callback and removes itself when it
        // runs.
        EventDelegate.Add(tweenPos.onFinished, GoInitPosFinish);
        tweenPos.ResetToBeginning();
        tweenPos.enabled = true;
    }

    private void GoInitPosFinish()
    {
        // TweenPosition.current is the tween that is firing, so the callback unregisters itself
        // from that tween.
        EventDelegate.Remove(TweenPosition.current.onFinished, GoInitPosFinish);
        // A hit during the walk home clears m_bBack, so only a walk that is still uninterrupted
        // resets the movement flag here.
        if (m_bBack == true)
        {
            m_bBack = false;
            m_bMove = false;
        }
        transform.LookAt(m_trnfTarget);
    }

    private void LateUpdate()
    {
        // Safety bound: a root more than 30 units off local x snaps back to the local origin.
        if (Mathf.Abs(transform.localPosition.x) > 30f)
        {
            transform.localPosition = new Vector3(0f, 0f, 0f);
        }

        Vector3 v3Tmp = transform.position;
        // Pins every monster to world height 2.8 after all movement and tweens. The HP bar and the
        // status text then follow on x/z at their own heights.
        transform.position = new Vector3(v3Tmp.x, 2.8f, v3Tmp.z);

        if (m_trnfHpBar != null)
        {
            m_trnfHpBar.transform.position = new Vector3(v3Tmp.x, m_trnfHpBar.position.y, v3Tmp.z);
        }

        if (m_trnfTxt != null)
        {
            m_trnfTxt.position = new Vector3(v3Tmp.x, m_trnfChar.Find("pos_top").position.y + 1f, v3Tmp.z);
        }
    }

    /// <summary>
    /// Depth-first search of the hierarchy under trans, the root included. It returns the first
    /// transform whose name matches exactly, or null if none does.
    /// </summary>
    private Transform GetTransformByName(Transform trans, string sNm)
    {
        Transform trnfTmp = null;

        if (trans.name == sNm)
        {
            return trans;
        }

        foreach (Transform tmp in trans)
        {
            trnfTmp = GetTransformByName(tmp, sNm);
            if (trnfTmp != null)
            {
                return trnfTmp;
            }
        }

        return null;
    }

    private void DamageEffect(float fDmg)
    {
        // Type "X" shows no numbers. For other types the small yellow label starts one unit above
        // pos_top, rises to four units above by its tween, and is destroyed after 0.8 seconds.
        if (m_mon.Type != "X")
        {
            m_trnfDmgPrf.localScale = new Vector3(0.02f, 0.02f, 1f);

            UILabel uiLabel = m_trnfDmgPrf.Find("Label").GetComponent<UILabel>();
            uiLabel.text = fDmg.ToString();

            uiLabel.color = Color.yellow;
            uiLabel.effectColor = Color.black;
            uiLabel.effectDistance = new Vector2(1f, 1f);

            Transform trnfDmg = Instantiate(m_trnfDmgPrf, m_trnfChar.Find("pos_top").position + Vector3.up, Quaternion.identity) as Transform;
            trnfDmg.position = new Vector3(m_trnfChar.position.x, m_trnfChar.Find("pos_top").position.y + 1f, m_trnfChar.position.z);
            trnfDmg.localEulerAngles = new Vector3(49.96f, 0, 0);
            TweenPosition tp = trnfDmg.GetComponent<TweenPosition>();
            tp.from = m_trnfChar.Find("pos_top").position + Vector3.up * 1f;
            tp.to = m_trnfChar.Find("pos_top").position + Vector3.up * 4f;
            TweenAlpha ta = uiLabel.transform.GetComponent<TweenAlpha>();
            ta.duration = 1f;
            Destroy(trnfDmg.gameObject, 0.8f);
        }
    }

    private void DamageCriticalEffect(float fDmg)
    {
        if (m_mon.Type != "X")
        {
            // A critical hit uses a larger golden label that shrinks from 0.05 to 0.015 scale in
            // place, with the rise tween disabled, and lasts one second.
            m_trnfDmgPrf.localScale = new Vector3(0.05f, 0.05f, 1f);

            UILabel uiLabel = m_trnfDmgPrf.Find("Label").GetComponent<UILabel>();
            uiLabel.text = fDmg.ToString();

            uiLabel.color = new Color(255f / 255f, 208f / 255f, 0f);
            uiLabel.effectColor = Color.black;
            uiLabel.effectDistance = new Vector2(1f, 1f);

            Transform trnfDmg = Instantiate(m_trnfDmgPrf, m_trnfChar.Find("pos_top").position + Vector3.up, Quaternion.identity) as Transform;
            trnfDmg.position = new Vector3(m_trnfChar.position.x, m_trnfChar.Find("pos_top").position.y + 1f, m_trnfChar.position.z);
            trnfDmg.localEulerAngles = new Vector3(49.96f, 0, 0);

            TweenAlpha ta = uiLabel.transform.GetComponent<TweenAlpha>();
            ta.duration = 1.2f;

            TweenScale ts = trnfDmg.GetComponent<TweenScale>();
            ts.from = new Vector3(0.05f, 0.05f, 1f);
            ts.to = new Vector3(0.015f, 0.015f, 1f);

            TweenPosition tp = trnfDmg.GetComponent<TweenPosition>();
            tp.enabled = false;

            Destroy(trnfDmg.gameObject, 1f);
        }
    }

    /// <summary>
    /// Ends the red hit flash 0.2 seconds later by restoring the saved shader and a white tint.
    /// Every damage path starts it right after applying the flash.
    /// </summary>
    private IEnumerator RestoreShader()
    {
        yield return new WaitForSeconds(0.2f);

        SkinnedMeshRenderer renderer = m_trnfChar.GetComponentInChildren<SkinnedMeshRenderer>();
        renderer.material.shader = m_shaderOld;
        if (renderer.material.HasProperty("_Color"))
        {
            renderer.material.SetColor("_Color", new Color(1f, 1f, 1f, 1f));
        }
    }
    /// <summary>
    /// Puts back the saved main texture after 0.2 seconds.
    /// </summary>
    private IEnumerator RestoreTexture()
    {
        yield return new WaitForSeconds(0.2f);

        SkinnedMeshRenderer renderer = m_trnfChar.GetComponentInChildren<SkinnedMeshRenderer>();
        renderer.material.mainTexture = m_textureOld;
    }

    private void FeverDamage(float fDmg)
    {
        if(m_bDead == false)
        {
            // The first hit taken at full health calls nearby monsters to help, through
            // UnderAttack.
            if (m_mon.HealthPoint == m_mon.CurrentHealthPoint)
            {
                UnderAttack(true);
            }

            // The damage is cut by defence: 1000 damage against defence 250 gives 1000 × 500 / 750
            // = 666 after truncation.
            int nDmg = (int)(fDmg * (500f / (500f + m_mon.DefencePoint)));

            m_mon.AddHealthPoint(- nDmg);

            // Hits of a million or more lower health but show no number.
            if (fDmg < 1000000f)
                DamageEffect(nDmg);

            // A hit wakes an unaware monster and cancels a pending walk home.
            if (m_bLook == false)
            {
                m_bLook = true;
                m_bMove = true;

                m_bBack = false;
                StopCoroutine("GoInitPos");
            }

            Transform trnfCrEff = Instantiate(m_trnfCrPrf, m_trnfChar.Find("pos_damage").position, m_trnfChar.Find("pos_damage").rotation) as Transform;
            Destroy(trnfCrEff.gameObject, 1f);
            UISlider uiSliderHp = m_trnfHpBar.Find("Progress Bar").GetComponent<UISlider>();

            audio.PlayOneShot(m_player.Hero.AttackedSoundEffect);

            string strShaderNm = "Self-Illumin/Diffuse";

            SkinnedMeshRenderer renderer = m_trnfChar.GetComponentInChildren<SkinnedMeshRenderer>();
            // The original shader is saved only when the model is not already flashing, so
            // overlapping hits within 0.2 seconds cannot save the flash shader as the one to
            // restore.
            if (renderer.material.shader.name != "Self-Illumin/Diffuse")
            {
                m_shaderOld = renderer.material.shader;
            }
            renderer.material.shader = Shader.Find(strShaderNm);
            if (renderer.material.HasProperty("_Color"))
            {
                renderer.material.SetColor("_Color", new Color(1f, 0f, 0f, 1f));
            }
            StartCoroutine("RestoreShader");

            if (m_mon.CurrentHealthPoint > 0)
            {
                uiSliderHp.value = m_mon.CurrentHealthRatio;

                // Rush
                float fDis = m_mon.AttackRange;
                // Keeps the monster at the hero's preferred distance: half the hero's range when
                // the monster's range is shorter, the full range otherwise. fGap is that distance
                // plus 0.3 minus the current distance. A positive gap pushes the monster backward,
                // a negative one pulls it forward. Example: hero range 4 gives 2; at distance 1,
                // fGap is 1.3 and the monster steps 1.3 back. Gaps within 0.4 are ignored.
                if (m_mon.AttackRange < m_player.Hero.AttackRange)
                    fDis = m_player.Hero.AttackRange * 1f / 2f;
                else
                    fDis = m_player.Hero.AttackRange;
                if (m_trnfTarget != null)
                {
                    float fRmDis = Vector3.Distance(m_trnfTarget.position, transform.position);
                    float fGap = fDis + 0.3f - fRmDis;
                    if (Mathf.Abs(fGap) > 0.4f && m_bStop == false)
                    {
                        transform.Translate(Vector3.back * fGap, Space.Self);
                    }
                }
            }
            else
            {
                // At zero health the player's attack stops before the death sequence runs.
                m_player.StopAttack();
                DeadProcess();
            }
        }
    }

    private void Damaged(Damage dmg)
    {
        if (m_bDead == false)
        {
            CHeroVO heroTmp = null;
            CSummon refTmp = null;
            // The attacker decides whose hero stats apply. For a summon, the object tagged
            // "Summon" is looked up, so one must exist.
            if (dmg.isPlayer)
            {
                heroTmp = m_player.Hero;

                if (m_trnfTarget == null)
                    m_trnfTarget = m_player.transform;
            }
            else
            {
                refTmp = GameObject.FindWithTag("Summon").GetComponent<CSummon>();
                heroTmp = refTmp.Hero;
            }

            // Damage counts only when this monster is the player's or the summon's current target.
            // Other hits are ignored.
            if (m_player.TargetMonster == gameObject
                || (refTmp != null && refTmp.TargetMonster == gameObject))
            {
                // The first hit at full health sends the alert to nearby monsters. A summon
                // attacker also becomes this monster's target.
                if (m_mon.HealthPoint == m_mon.CurrentHealthPoint)
                {
                    if (!dmg.isPlayer)
                    {
                        m_trnfTarget = refTmp.transform;
                        UnderAttack(false);
                    }
                    else
                    {
                        UnderAttack(true);
                    }
                }

                // The damage is scaled by a ratio of a level term to that term plus defence,
                // rounded up. It is raised to at least 1, so every accepted hit removes some
                // health.
                int nDmg = (int)Mathf.Ceil(dmg.damage * ((1000 + 20 * m_mon.Level) / (1000 + 20 * m_mon.Level + m_mon.DefencePoint)));
                if (nDmg == 0)
                    nDmg = 1;

                float fPrDef = m_mon.CurrentHealthPoint;
                m_mon.AddHealthPoint(-nDmg);

                // Hits of a million or more show no number. Otherwise criticals use the larger
                // gold label.
                if (dmg.damage < 1000000f)
                {
                    if (dmg.isCritical)
                    {
                        DamageCriticalEffect(nDmg);
                    }
                    else
                    {
                        DamageEffect(nDmg);
                    }
                }

                if (m_bLook == false)
                {
                    m_bLook = true;
                    m_bMove = true;

                    m_bBack = false;
                    StopCoroutine("GoInitPos");
                }

                UISlider uiSliderHp = m_trnfHpBar.Find("Progress Bar").GetComponent<UISlider>();

                // The hit sound comes from the attacking hero's data.
                audio.PlayOneShot(heroTmp.AttackedSoundEffect);

                string strShaderNm = "Self-Illumin/Diffuse";

                SkinnedMeshRenderer renderer = m_trnfChar.GetComponentInChildren<SkinnedMeshRenderer>();
                if (renderer.material.shader.name != "Self-Illumin/Diffuse")
                {
                    m_shaderOld = renderer.material.shader;
                }
                renderer.material.shader = Shader.Find(strShaderNm);
                if (renderer.material.HasProperty("_Color"))
                {
                    renderer.material.SetColor("_Color", new Color(1f, 0f, 0f, 1f));
                }
                StartCoroutine("RestoreShader");

                if (m_mon.CurrentHealthPoint > 0)
                {
                    uiSliderHp.value = m_mon.CurrentHealthRatio;

                    // Rush
                    float fDis = m_mon.AttackRange;
                    // Knock-back distance. When the monster's range is at most the hero's, it is a
                    // third of the hero's range plus ReviseRange; otherwise the full sum.
                    if (m_mon.AttackRange <= heroTmp.AttackRange)
                        fDis = (heroTmp.AttackRange + ReviseRange) * 1f / 3f;
                    else
                        fDis = heroTmp.AttackRange + ReviseRange;

                    if (m_trnfTarget != null)
                    {
                        float fRmDis = Vector3.Distance(m_trnfTarget.position, transform.position);
                        // Unlike FeverDamage, this only pushes the monster away, and only when the
                        // gap exceeds 0.4. The 0.2-second world-space tween goes to a local point
                        // behind the monster, divided by Scale because TransformPoint applies the
                        // root's scale: a gap of 1.2 at Scale 2 is 0.6 local units, which is 1.2
                        // world units.
                        float fGap = fDis - fRmDis;
                        if (fGap > 0.4f && m_bStop == false)
                        {
                            transform.LookAt(m_trnfTarget);
                            TweenPosition tweenPos = transform.GetComponent<TweenPosition>();
                            tweenPos.worldSpace = true;
                            tweenPos.from = transform.position;
                            tweenPos.to = transform.TransformPoint(Vector3.back * fGap / m_mon.Scale);
                            tweenPos.duration = 0.2f;
                            tweenPos.ResetToBeginning();
                            tweenPos.enabled = true;
                        }
                    }
                }
                else
                {
                    m_player.StopAttack();
                    DeadProcess();
                }
            }
        }
    }

    /// <summary>
    /// Poison tick loop. The first tick lands as soon as the coroutine starts, then one every 0.5
    /// seconds while m_nPosnCnt ticks remain. DamagedRange refreshes the count and damage without
    /// restarting the loop, so reapplying only extends it. When the count runs out, the loop
    /// destroys the effect and zeroes the damage. If a tick kills, it runs the death sequence and
    /// notifies the player.
    /// </summary>
    private IEnumerator ProcessPoison()
    {
        while(true)
        {
            if(m_bDead == false)
            {
                if(m_nPosnCnt <= 0)
                {
                    // A destroyed Unity object compares equal to null, so DamagedRange's null
                    // check on m_trnfPosn creates a new effect next time.
                    Destroy(m_trnfPosn.gameObject);
                    m_nPosnDmg = 0;
                    break;
                }

                if(m_nPosnCnt-- > 0)
                {
                    m_mon.AddHealthPoint(-1 * m_nPosnDmg);
                    DamageEffect(m_nPosnDmg);

                    UISlider uiSliderHp = m_trnfHpBar.Find("Progress Bar").GetComponent<UISlider>();

                    if (m_mon.CurrentHealthPoint > 0f)
                    {
                        uiSliderHp.value = m_mon.CurrentHealthRatio;
                    }
                    else
                    {
                        m_nPosnCnt = 0;
                        m_nPosnDmg = 0;

                        DeadProcess();
                        m_player.NotifyDead();
                        break;
                    }
                }
            }

            yield return new WaitForSeconds(0.5f);
        }
    }

    /// <summary>
    /// Bleed tick loop, the same as poison but tolerating a missing HP bar.
    /// </summary>
    private IEnumerator ProcessBlood()
    {
        while (true)
        {
            if (m_bDead == false)
            {
                if (m_nBldCnt <= 0)
                {
                    Destroy(m_trnfBld.gameObject);
                    m_nBldDmg = 0;
                    break;
                }

                if (m_nBldCnt-- > 0)
                {
                    m_mon.AddHealthPoint(-1 * m_nBldDmg);
                    DamageEffect(m_nBldDmg);

                    UISlider uiSliderHp = null;

                    if (m_trnfHpBar != null)
                    {
                        uiSliderHp = m_trnfHpBar.Find("Progress Bar").GetComponent<UISlider>();
                    }

                    if (m_mon.CurrentHealthPoint > 0f)
                    {
                        if (uiSliderHp != null)
                        {
                            uiSliderHp.value = m_mon.CurrentHealthRatio;
                        }
                    }
                    else
                    {
                        m_nBldCnt = 0;
                        m_nBldDmg = 0;

                        DeadProcess();
                        m_player.NotifyDead();
                        break;
                    }
                }
            }

            yield return new WaitForSeconds(0.5f);
        }
    }

    /// <summary>
    /// Burn tick loop, the same as bleed.
    /// </summary>
    private IEnumerator ProcessFire()
    {
        while (true)
        {
            if (m_bDead == false)
            {
                if (m_nFireCnt <= 0)
                {
                    Destroy(m_trnfFire.gameObject);
                    m_nFireDmg = 0;
                    break;
                }

                if (m_nFireCnt-- > 0)
                {
                    m_mon.AddHealthPoint(-1 * m_nFireDmg);
                    DamageEffect(m_nFireDmg);

                    UISlider uiSliderHp = null;

                    if (m_trnfHpBar != null)
                    {
                        uiSliderHp = m_trnfHpBar.Find("Progress Bar").GetComponent<UISlider>();
                    }

                    if (m_mon.CurrentHealthPoint > 0f)
                    {
                        if (uiSliderHp != null)
                        {
                            uiSliderHp.value = m_mon.CurrentHealthRatio;
                        }
                    }
                    else
                    {
                        m_nFireCnt = 0;
                        m_nFireDmg = 0;

                        DeadProcess();
                        m_player.NotifyDead();
                        break;
                    }
                }
            }

            yield return new WaitForSeconds(0.5f);
        }
    }

    /// <summary>
    /// Counts the control-effect instances still alive, from 0 to 4. Each expiry coroutine releases
    /// the monster only when this reaches 0.
    /// </summary>
    private int GetStunCount()
    {
        int c = 0;

        if (m_trnfStun != null)
            c++;
        if (m_trnfIce != null)
            c++;
        if (m_trnfPanic != null)
            c++;
        if (m_trnfElcStk != null)
            c++;

        return c;
    }

    /// <summary>
    /// Expiry timer for one stun application. Example: stuns of 3 seconds at t=0 and t=2 raise the
    /// count to 2. The first timer drops it to 1 at t=3, and the second drops it to 0 at t=5, which
    /// removes the effect. Movement, skill aiming and the skill timer are released only if no ice,
    /// panic or shock effect is left.
    /// </summary>
    private IEnumerator ProcessStun(int nSec)
    {
        yield return new WaitForSeconds(nSec);

        m_nStunCnt--;

        if (m_nStunCnt <= 0)
        {
            if (m_trnfStun != null)
            {
                Destroy(m_trnfStun.gameObject);
                m_trnfStun = null;
            }

            if(GetStunCount() == 0)
            {
                m_bStop = false;
                m_bMvStop = false;
                m_fSkillTm = 0f;
            }
        }
    }

    /// <summary>
    /// The same counting rule for ice.
    /// </summary>
    private IEnumerator ProcessIce(int nSec)
    {
        yield return new WaitForSeconds(nSec);

        m_nIceCnt--;

        if(m_nIceCnt <= 0)
        {
            if (m_trnfIce != null)
            {
                Destroy(m_trnfIce.gameObject);
                m_trnfIce = null;
            }

            if (GetStunCount() == 0)
            {
                m_bStop = false;
                m_bMvStop = false;
                m_fSkillTm = 0f;
            }
        }
    }

    /// <summary>
    /// The same counting rule for panic.
    /// </summary>
    private IEnumerator ProcessPanic(int nSec)
    {
        yield return new WaitForSeconds(nSec);

        m_nPanicCnt--;

        if(m_nPanicCnt <= 0)
        {
            if (m_trnfPanic != null)
            {
                Destroy(m_trnfPanic.gameObject);
                m_trnfPanic = null;
            }

            if (GetStunCount() == 0)
            {
                m_bStop = false;
                m_bMvStop = false;
                m_fSkillTm = 0f;
            }
        }
    }

    /// <summary>
    /// The same counting rule for electric shock.
    /// </summary>
    private IEnumerator ProcessEShock(int nSec)
    {
        yield return new WaitForSeconds(nSec);

        m_nEShkCnt--;

        if(m_nEShkCnt <= 0)
        {
            if (m_trnfElcStk != null)
            {
                Destroy(m_trnfElcStk.gameObject);
                m_trnfElcStk = null;
            }

            if (GetStunCount() == 0)
            {
                m_bStop = false;
                m_bMvStop = false;
                m_fSkillTm = 0f;
            }
        }
    }

    /// <summary>
    /// Clears the attack debuff after the stored number of seconds. DamagedRange stops any pending
    /// run before starting a new one, so the latest application's duration wins.
    /// </summary>
    private IEnumerator StartDebuffAttack()
    {
        yield return new WaitForSeconds(m_nDebufAtkTm);

        m_mon.DebuffAttack = 0f;
    }

    /// <summary>
    /// The same pattern for the defence debuff.
    /// </summary>
    private IEnumerator StartDebuffDefense()
    {
        yield return new WaitForSeconds(m_nDebufDefTm);

        m_mon.DebuffDefense = 0f;
    }

    /// <summary>
    /// The same pattern for the attack-speed debuff.
    /// </summary>
    private IEnumerator StartDebuffAttackSpeed()
    {
        yield return new WaitForSeconds(m_nDebufAtkSpdTm);

        m_mon.DebuffAttackSpeed = 0f;
    }

    /// <summary>
    /// Applies a skill hit. Unlike Damaged, it does not require this monster to be the attacker's
    /// target. It can deal direct damage, start damage over time ("T"), apply a stat debuff ("D")
    /// or apply a control effect ("S"). Any of these also wakes the monster and flashes it red.
    /// </summary>
    private void DamagedRange(SkillDamage skDmg)
    {
        if (m_bDead == false)
        {
            CHeroVO heroTmp = null;
            if (skDmg.isPlayer)
            {
                heroTmp = m_player.Hero;

                if (m_trnfTarget == null)
                    m_trnfTarget = m_player.transform;
            }
            else
            {
                heroTmp = GameObject.FindWithTag("Summon").GetComponent<CSummon>().Hero;
            }

            // The first hit at full health alerts nearby monsters. A summon attacker becomes the
            // target.
            if (m_mon.HealthPoint == m_mon.CurrentHealthPoint)
            {
                if(skDmg.isPlayer == false)
                {
                    m_trnfTarget = GameObject.FindWithTag("Summon").transform;

                    UnderAttack(false);
                }
                else
                {
                    UnderAttack(true);
                }
            }

            Transform trnfBdy = m_trnfChar.Find("pos_damage");
            float fTm = 2f;

            // The targeted-hit effect plays only on the skill's primary target. The general hit
            // effect plays on every monster hit.
            if (skDmg.isTarget == true && skDmg.skillVO.skillAttackedEffectPrefab != null)
            {
                Transform tsEff = Instantiate(skDmg.skillVO.skillAttackedEffectPrefab, trnfBdy.position, trnfBdy.rotation) as Transform;
                Destroy(tsEff.gameObject, 3f);
            }

            if(skDmg.skillVO.skillGeneralAttackedEffectPrefab != null)
            {
                Transform tsEff = Instantiate(skDmg.skillVO.skillGeneralAttackedEffectPrefab, trnfBdy.position, trnfBdy.rotation) as Transform;
                Destroy(tsEff.gameObject, fTm);
            }

            if(skDmg.skillVO.skillAttackPoint > 0f)
            {
                audio.PlayOneShot(skDmg.skillVO.skillAttackedSoundEffect);
                // Damage is the hero's total attack times the skill's multiplier times the same
                // level/defence ratio as Damaged, rounded up, with a floor of 1.
                int nDmg = (int)Mathf.Ceil(heroTmp.AttackTotalPoint * skDmg.skillVO.skillAttackPoint * ((1000 + 20 * m_mon.Level) / (1000 + 20 * m_mon.Level + m_mon.DefencePoint)));

                if (nDmg == 0)
                    nDmg = 1;

                // Attribute bonus: a hero attribute two steps ahead, modulo 5, of the monster's
                // gains 10%. A hero attribute of 4 gives (4 + 2) % 5 = 1, so a monster with
                // attribute 1 takes 15 → 16 damage (16.5 truncated).
                if ((heroTmp.AttributeType + 2) % 5 == m_mon.AttributeType)
                {
                    nDmg = (int)(nDmg * 1.1f);
                }

                m_mon.AddHealthPoint(-nDmg);

                DamageEffect(nDmg);
            }

            if(skDmg.skillVO.skillType == "T")
            {
                if(skDmg.skillVO.stat == "P")
                {
                    int nPosnCnt = m_nPosnCnt;

                    // Ticks are effectTime divided by 0.5, and each tick deals an equal share:
                    // effectTime 3, original attack 200 and ratio 0.6 give 6 ticks of 120 / 6 =
                    // 20. The tick count is the divisor, so an effectTime below 0.5 leaves it at
                    // zero.
                    m_nPosnCnt = (int)(skDmg.skillVO.effectTime / 0.5);
                    m_nPosnDmg = (int)(heroTmp.OriginAttackPoint * skDmg.skillVO.incRatio / m_nPosnCnt);

                    // A new loop starts only if none was running. A running loop simply picks up
                    // the new count and damage.
                    if(nPosnCnt == 0)
                    {
                        StartCoroutine("ProcessPoison");
                    }

                    // One visual per effect, parented to the model so it follows it and is
                    // destroyed along with it.
                    if(m_trnfPosn == null)
                    {
                        m_trnfPosn = Instantiate(skDmg.skillVO.DebuffEffect, transform.position, transform.rotation) as Transform;
                        m_trnfPosn.localScale = new Vector3(m_mon.Scale, m_mon.Scale, m_mon.Scale);
                        m_trnfPosn.parent = m_trnfChar;
                    }

                    TextEffect("[FF3C00]中毒[-]");
                }
                else if(skDmg.skillVO.stat == "B")
                {
                    int nBldCnt = m_nBldCnt;

                    // Bleed uses the same tick and refresh rules as poison.
                    m_nBldCnt = (int)(skDmg.skillVO.effectTime / 0.5);
                    m_nBldDmg = (int)(heroTmp.OriginAttackPoint * skDmg.skillVO.incRatio / m_nBldCnt);

                    if (nBldCnt == 0)
                    {
                        StartCoroutine("ProcessBlood");
                    }

                    if (m_trnfBld == null)
                    {
                        m_trnfBld = Instantiate(skDmg.skillVO.DebuffEffect, transform.position, transform.rotation) as Transform;
                        m_trnfBld.localScale = new Vector3(m_mon.Scale, m_mon.Scale, m_mon.Scale);
                        m_trnfBld.parent = m_trnfChar;
                    }

                    TextEffect("[FF3C00]出血[-]");
                }
                else if(skDmg.skillVO.stat == "F")
                {
                    int nFireCnt = m_nFireCnt;

                    // Burn uses the same tick and refresh rules as poison.
                    m_nFireCnt = (int)(skDmg.skillVO.effectTime / 0.5);
                    m_nFireDmg = (int)(heroTmp.OriginAttackPoint * skDmg.skillVO.incRatio / m_nFireCnt);

                    if (nFireCnt == 0)
                    {
                        StartCoroutine("ProcessFire");
                    }

                    if (m_trnfFire == null)
                    {
                        m_trnfFire = Instantiate(skDmg.skillVO.DebuffEffect, transform.position, transform.rotation) as Transform;
                        m_trnfFire.localScale = new Vector3(m_mon.Scale, m_mon.Scale, m_mon.Scale);
                        m_trnfFire.parent = m_trnfChar;
                    }

                    TextEffect("[FF3C00]火傷[-]");
                }
            }
            else if(skDmg.skillVO.skillType == "D")
            {
                if(skDmg.skillVO.stat == "A")
                {
                    // Cancels the pending restore, applies the new ratio, shows an effect for the
                    // duration, then schedules the restore again.
                    StopCoroutine("StartDebuffAttack");

                    m_mon.DebuffAttack = skDmg.skillVO.incRatio;
                    m_trnfDebufAtk = Instantiate(skDmg.skillVO.DebuffEffect, transform.position, transform.rotation) as Transform;
                    m_trnfDebufAtk.localScale = new Vector3(m_mon.Scale, m_mon.Scale, m_mon.Scale);
                    m_trnfDebufAtk.parent = m_trnfChar;
                    Destroy(m_trnfDebufAtk.gameObject, skDmg.skillVO.effectTime);
                    TextEffect("[FF3C00]Atk Down[-]");

                    m_nDebufAtkTm = skDmg.skillVO.effectTime;
                    StartCoroutine("StartDebuffAttack");
                }
                else if(skDmg.skillVO.stat == "D")
                {
                    StopCoroutine("StartDebuffDefense");

                    m_mon.DebuffDefense = skDmg.skillVO.incRatio;
                    m_trnfDebufDef = Instantiate(skDmg.skillVO.DebuffEffect, transform.position, transform.rotation) as Transform;
                    m_trnfDebufDef.localScale = new Vector3(m_mon.Scale, m_mon.Scale, m_mon.Scale);
                    m_trnfDebufDef.parent = m_trnfChar;
                    Destroy(m_trnfDebufDef.gameObject, skDmg.skillVO.effectTime);
                    TextEffect("[FF3C00]Def Down[-]");

                    m_nDebufDefTm = skDmg.skillVO.effectTime;
                    StartCoroutine("StartDebuffDefense");
                }
                else if(skDmg.skillVO.stat == "S")
                {
                    StopCoroutine("StartDebuffAttackSpeed");

                    m_mon.DebuffAttackSpeed = skDmg.skillVO.incRatio;
                    m_trnfDebufAtkSpd = Instantiate(skDmg.skillVO.DebuffEffect, transform.position, transform.rotation) as Transform;
                    m_trnfDebufAtkSpd.localScale = new Vector3(m_mon.Scale, m_mon.Scale, m_mon.Scale);
                    m_trnfDebufAtkSpd.parent = m_trnfChar;
                    Destroy(m_trnfDebufAtkSpd.gameObject, skDmg.skillVO.effectTime);
                    TextEffect("[FF3C00]Atk Spd Down[-]");

                    m_nDebufAtkSpdTm = skDmg.skillVO.effectTime;
                    StartCoroutine("StartDebuffAttackSpeed");
                }
            }
            else if(skDmg.skillVO.skillType == "S")
            {
                // Any control skill freezes the monster at once. Each kind spawns its visual only
                // once, starts its own expiry timer and raises its overlap count.
                m_bStop = true;
                if (skDmg.skillVO.stat == "S")
                {
                    Transform trnfPos = m_trnfChar.Find("pos_top");

                    if (m_trnfStun == null)
                    {
                        m_trnfStun = Instantiate(skDmg.skillVO.DebuffEffect, new Vector3(trnfPos.position.x, trnfPos.position.y + 0.5f, trnfPos.position.z), transform.rotation) as Transform;
                        m_trnfStun.localScale = new Vector3(m_mon.Scale, m_mon.Scale, m_mon.Scale);
                        m_trnfStun.parent = trnfPos;
                    }

                    // Started by name with an argument, so DeadProcess can stop it by name.
                    StartCoroutine("ProcessStun", skDmg.skillVO.effectTime);
                    m_nStunCnt++;
                    TextEffect("[FF3C00]気絶[-]");
                }
                else if (skDmg.skillVO.stat == "I")
                {
                    if (m_trnfIce == null)
                    {
                        m_trnfIce = Instantiate(skDmg.skillVO.DebuffEffect, transform.position, transform.rotation) as Transform;
                        m_trnfIce.localScale = new Vector3(m_mon.Scale, m_mon.Scale, m_mon.Scale);
                        m_trnfIce.parent = m_trnfChar;
                    }

                    StartCoroutine("ProcessIce", skDmg.skillVO.effectTime);
                    m_nIceCnt++;
                    TextEffect("[FF3C00]凍結[-]");
                }
                else if (skDmg.skillVO.stat == "P")
                {
                    if (m_trnfPanic == null)
                    {
                        m_trnfPanic = Instantiate(skDmg.skillVO.DebuffEffect, transform.position, transform.rotation) as Transform;
                        m_trnfPanic.localScale = new Vector3(m_mon.Scale, m_mon.Scale, m_mon.Scale);
                        m_trnfPanic.parent = m_trnfChar;
                    }

                    StartCoroutine("ProcessPanic", skDmg.skillVO.effectTime);
                    m_nPanicCnt++;
                    TextEffect("[FF3C00]恐怖[-]");
                }
                else if (skDmg.skillVO.stat == "L")
                {
                    if (m_trnfElcStk == null)
                    {
                        m_trnfElcStk = Instantiate(skDmg.skillVO.DebuffEffect, m_trnfChar.Find("pos_middle").position, transform.rotation) as Transform;
                        m_trnfElcStk.localScale = new Vector3(m_mon.Scale, m_mon.Scale, m_mon.Scale);
                        m_trnfElcStk.parent = m_trnfChar.Find("pos_middle");
                    }

                    StartCoroutine("ProcessEShock", skDmg.skillVO.effectTime);
                    m_nEShkCnt++;
                    TextEffect("[FF3C00]感電[-]");
                }

                // Halts movement and attacking and removes any attack effect, so a frozen monster
                // does not keep striking.
                m_bMove = false;
                m_bAttack = false;

                if (m_trnfAtkEff != null)
                    Destroy(m_trnfAtkEff.gameObject);

                m_bDead = false;
                m_bDamage = false;
            }

            // A hit wakes an unaware monster, but it starts moving only when not frozen.
            if (m_bLook == false)
            {
                m_bLook = true;
                if(m_bStop == false)
                    m_bMove = true;
            }

            string strShaderNm = "Self-Illumin/Diffuse";

            SkinnedMeshRenderer renderer = m_trnfChar.GetComponentInChildren<SkinnedMeshRenderer>();
            if (renderer.material.shader.name != "Self-Illumin/Diffuse")
            {
                m_shaderOld = renderer.material.shader;
            }
            renderer.material.shader = Shader.Find(strShaderNm);
            if (renderer.material.HasProperty("_Color"))
            {
                renderer.material.SetColor("_Color", new Color(1f, 0f, 0f, 1f));
            }
            StartCoroutine("RestoreShader");

            // Unlike Damaged and FeverDamage, a lethal skill hit does not call the player's
            // StopAttack here.
            UISlider uiSliderHp = m_trnfHpBar.Find("Progress Bar").GetComponent<UISlider>();
            if (m_mon.CurrentHealthPoint > 0)
            {
                uiSliderHp.value = m_mon.CurrentHealthRatio;
            }
            else
            {
                DeadProcess();
            }
        }
    }

    /// <summary>
    /// Shows one status text at a time above the monster: a new call destroys the previous text
    /// first. The label is configured on the prefab before it is instantiated, so the clone carries
    /// the text. LateUpdate keeps the text over the monster until its 3-second destroy.
    /// </summary>
    private void TextEffect(string sTxt)
    {
        if (m_trnfTxt != null)
            Destroy(m_trnfTxt.gameObject);

        UILabel uiLabel = m_trnfTxtPrf.Find("Label").GetComponent<UILabel>();
        uiLabel.text = sTxt;
        uiLabel.effectStyle = UILabel.Effect.Outline;
        uiLabel.effectColor = new Color(255f, 255f, 255f);

        uiLabel.effectDistance = new Vector2(2f, 2f);

        m_trnfTxt = Instantiate(m_trnfTxtPrf, m_trnfChar.Find("pos_top").position, Quaternion.identity) as Transform;
        m_trnfTxt.localEulerAngles = new Vector3(49.96f, 0f, 0f);
        m_trnfTxt.position = new Vector3(m_trnfChar.position.x, m_trnfChar.Find("pos_top").position.y + 1f, m_trnfChar.position.z);

        Destroy(m_trnfTxt.gameObject, 3f);
    }

    private void DeadProcess()
    {
        // The m_bDead guard makes the whole death sequence run once, even when a tick loop and a
        // direct hit both reach zero health.
        if (m_bDead == false)
        {
            // initialize status effects
            m_nPosnCnt = 0;
            m_nPosnDmg = 0;

            m_nBldCnt = 0;
            m_nBldDmg = 0;

            m_nFireCnt = 0;
            m_nFireDmg = 0;

            // StopCoroutine with a string stops only coroutines started by that name. That covers
            // every timer here, but not RemoveBuff or the reward coroutines, which started with an
            // IEnumerator or will start below.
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

            if (m_trnfPosn != null)
            {
                Destroy(m_trnfPosn.gameObject);
            }

            if (m_trnfBld != null)
            {
                Destroy(m_trnfBld.gameObject);
            }

            if (m_trnfStun != null)
            {
                Destroy(m_trnfStun.gameObject);
            }

            if (m_trnfIce != null)
            {
                Destroy(m_trnfIce.gameObject);
            }

            if (m_trnfFire != null)
            {
                Destroy(m_trnfFire.gameObject);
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
                Destroy(m_trnfDebufAtk.gameObject);

            if (m_trnfDebufDef != null)
                Destroy(m_trnfDebufDef.gameObject);

            if (m_trnfDebufAtkSpd != null)
                Destroy(m_trnfDebufAtkSpd.gameObject);

            // Type "X" is left out of the death count, the death sound and the normal reward. Its
            // reward comes from animation effect event 3 instead.
            if (m_mon.Type != "X")
                CGameProxy.Instance.MonsterDeadCount++;

            // Short death knock-back: a 0.2-second tween to two world units behind the monster,
            // divided by Scale because TransformPoint applies the root's scale.
            TweenPosition tweenPos = transform.GetComponent<TweenPosition>();
            tweenPos.worldSpace = true;
            tweenPos.from = transform.position;
            tweenPos.to = transform.TransformPoint(Vector3.back * 2f / m_mon.Scale);
            tweenPos.duration = 0.2f;
            tweenPos.ResetToBeginning();
            tweenPos.enabled = true;

            if(m_mon.Type != "X")
                PlaySoundHandler(4);

            if (m_trnfNoti != null)
            {
                Destroy(m_trnfNoti.gameObject);
            }

            if (m_trnfAtkEff != null)
                Destroy(m_trnfAtkEff.gameObject);

            // Clearing the tag removes the monster from UnderAttack's "Monster" search, and
            // AnimationEffectHandler stops spawning attack and skill effects for it.
            gameObject.tag = "Untagged";

            if (m_mon.Type != "X")
                GiveReward(m_mon.Type);

            UISlider uiSliderHp = null;

            if (m_trnfHpBar != null)
            {
                uiSliderHp = m_trnfHpBar.Find("Progress Bar").GetComponent<UISlider>();
            }

            if (uiSliderHp != null)
            {
                uiSliderHp.value = 0f;
            }

            // Disables the model collider.
            m_trnfChar.gameObject.GetComponent<BoxCollider>().enabled = false;

            Transform trnfMinMap = transform.Find("minimap_monster");

            if (trnfMinMap != null)
            {
                Destroy(trnfMinMap.gameObject);
            }

            if (m_trnfHpBar != null)
            {
                Destroy(m_trnfHpBar.gameObject);
            }

            // The flag is set last, so the Animator receives IsDead on the next Update. The parent
            // must exist, because it receives "DecreaseMonster" by SendMessage.
            m_bDead = true;
            transform.parent.SendMessage("DecreaseMonster");
        }
    }

    /// <summary>
    /// Sets the global time scale back to 1 after one second. WaitForSeconds counts scaled time.
    /// </summary>
    private IEnumerator ResetTimeScale()
    {
        yield return new WaitForSeconds(1f);

        Time.timeScale = 1f;
    }

    /// <summary>
    /// Sends "HelpMe" to every "Monster"-tagged object within 15 units. A tagged caller is at
    /// distance 0, so it gets the message too and, if still unaware, takes its target and shows the
    /// alert marker through HelpMe.
    /// </summary>
    private void UnderAttack(bool bPlayer)
    {
        GameObject[] goLs = GameObject.FindGameObjectsWithTag("Monster");

        float fRvsAtkRng = 15f;

        foreach (GameObject go in goLs)
        {
            float fDis = Vector3.Distance(transform.position, go.transform.position);
            if (fDis <= fRvsAtkRng)
            {
                go.SendMessage("HelpMe", bPlayer);
            }
        }
    }

    //-- Implementation Methods -------------------
    public void StopAttack()
    {
        // Clearing the target makes Update's chase branch skip turning, moving and attacking. The
        // Animator is updated now instead of on the next Update, so the attack pose ends at once.
        m_trnfTarget = null;
        m_bAttack = false;

        if (m_trnfAtkEff != null)
            Destroy(m_trnfAtkEff.gameObject);

        m_bMove = false;

        m_animator.SetBool("IsMove", m_bMove);
        m_animator.SetBool("IsAttack", m_bAttack);
    }

    /// <summary>
    /// A call for help wakes only a live, unaware monster that is not type "X". It targets the
    /// player or the summon, depending on who hit the caller, and shows a 3-second alert marker one
    /// unit above its head.
    /// </summary>
    public void HelpMe(bool bPlayer)
    {
        if (m_bDead == false && m_bLook == false && m_mon.Type != "X")
        {
            m_bMove = true;
            m_bLook = true;

            if(bPlayer == true)
            {
                m_trnfTarget = GameObject.Find("FreePlayer").transform;
                m_player = m_trnfTarget.GetComponent<CFreePlayer>();
            }
            else
            {
                m_trnfTarget = GameObject.FindWithTag("Summon").transform;
            }

            if (m_trnfChar != null)
            {
                m_trnfNoti = Instantiate(m_trnfNotiPrf, new Vector3(m_trnfChar.position.x, m_trnfChar.Find("pos_top").position.y + 1f, m_trnfChar.position.z), Quaternion.identity) as Transform;
                m_trnfNoti.localEulerAngles = new Vector3(49.96f, 0, 0);
                Destroy(m_trnfNoti.gameObject, 3f);
            }
        }
    }

    /// <summary>
    /// Sounds are chosen by index. The attack and skill sounds drop the volume to 0.7, and the
    /// volume returns to 1 after the switch. The attack sound plays only when the target is tagged
    /// "Player", not a summon.
    /// </summary>
    public override void PlaySoundHandler(int nSnd)
    {
        // 0 : run, 1 : attack, 2 : skill-attack, 3 : skill, 4 : death
        switch (nSnd)
        {
            case 0:
                audio.PlayOneShot(m_mon.RunSoundEffect);
                break;
            case 1:
                audio.volume = 0.7f;
                if (m_trnfTarget != null && m_trnfTarget.tag == "Player")
                {
                    audio.PlayOneShot(m_mon.AttackSoundEffect);
                }
                break;
            case 3:
                audio.volume = 0.7f;
                if (m_mon.SelectedSkillIndex > -1)
                {
                    audio.PlayOneShot(m_mon.SkillSoundEffect);
                }
                break;
            case 4:
                audio.PlayOneShot(m_mon.DeathVoice);
                break;
            case 5:
                break;
            case 6:
                break;
        }
        audio.volume = 1f;
    }

    /// <summary>
    /// Attack event callback. It uses the same reach rule as Update plus one unit of slack: a 3.0
    /// threshold in Update becomes 4.0 here, so a target that stepped back slightly mid-swing is
    /// still hit. The hit goes to the target as a "Damaged" message carrying this monster's object.
    /// </summary>
    public override void AttackHandler()
    {
        m_player = GameObject.Find("FreePlayer").GetComponent<CFreePlayer>();

        if (m_trnfTarget != null)
        {
            float fDis = m_mon.AttackRange;
            if (m_mon.AttackRange < m_player.Hero.AttackRange)
                fDis = (m_player.Hero.AttackRange + ReviseRange) * 1f / 3f;

            if (Vector3.Distance(m_trnfTarget.position, transform.position) <= fDis + ReviseRange + 1f
                && m_mon.CurrentHealthPoint > 0f)
            {
                m_trnfTarget.SendMessage("Damaged", gameObject);
            }
        }

        // Once the player has no Hp left, the monster stops attacking.
        if (m_player.Hp <= 0f)
        {
            StopAttack();
        }
    }

    public override void SkillAttackHandler()
    {
        // Skill event callback; it does nothing unless Update has selected a skill. It restarts
        // that skill's cooldown and sends "OnShakeCamera" to the main camera.
        if (m_mon.SelectedSkillIndex == -1)
            return;

        m_player = GameObject.Find("FreePlayer").GetComponent<CFreePlayer>();

        m_mon.ResetSkillCoolTime(m_mon.SelectedSkillIndex);

        Camera.main.SendMessage("OnShakeCamera");

        // A "B" skill buffs the monster's own stat named by Stat for EffectTime seconds.
        // RemoveBuff clears that stat again afterwards.
        if(m_mon.SkillType == "B")
        {
            Transform trnfEff = null;

            switch(m_mon.Stat)
            {
                case "D":
                    m_mon.BuffDefence = m_mon.IncRatio;
                    trnfEff = Instantiate(m_mon.SkillEffect2, m_trnfChar.Find("pos_middle").position, transform.rotation) as Transform;
                    trnfEff.localScale = new Vector3(m_mon.Scale, m_mon.Scale, m_mon.Scale);
                    trnfEff.parent = m_trnfChar.Find("pos_middle");
                    Destroy(trnfEff.gameObject, m_mon.EffectTime);
                    break;
                case "A":
                    m_mon.BuffAttack = m_mon.IncRatio;
                    trnfEff = Instantiate(m_mon.SkillEffect2, transform.position, transform.rotation) as Transform;
                    trnfEff.localScale = new Vector3(m_mon.Scale, m_mon.Scale, m_mon.Scale);
                    trnfEff.parent = m_trnfChar;
                    Destroy(trnfEff.gameObject, m_mon.EffectTime);
                    break;
                case "S":
                    m_mon.BuffAttackSpeed = m_mon.IncRatio;
                    trnfEff = Instantiate(m_mon.SkillEffect2, transform.position, transform.rotation) as Transform;
                    trnfEff.localScale = new Vector3(m_mon.Scale, m_mon.Scale, m_mon.Scale);
                    trnfEff.parent = m_trnfChar;
                    Destroy(trnfEff.gameObject, m_mon.EffectTime);
                    break;
                case "C":
                    m_mon.BuffCritical = m_mon.IncRatio;
                    trnfEff = Instantiate(m_mon.SkillEffect2, transform.position, transform.rotation) as Transform;
                    trnfEff.localScale = new Vector3(m_mon.Scale, m_mon.Scale, m_mon.Scale);
                    trnfEff.parent = m_trnfChar;
                    Destroy(trnfEff.gameObject, m_mon.EffectTime);
                    break;
            }

            if(trnfEff != null)
            {
                // Started with an IEnumerator, so DeadProcess's string-based StopCoroutine calls
                // do not cancel it.
                StartCoroutine(RemoveBuff(m_mon.Stat, m_mon.EffectTime));
            }
        }
        else if(m_mon.SkillType == "H")
        {
            // An "H" skill heals by max health times the skill value: 2000 × 0.1 adds 200. It then
            // refreshes the bar.
            if (m_mon.CurrentHealthPoint > 0f)
            {
                //Instantiate Effect
                Transform trnfEff = Instantiate(m_mon.SkillEffect, m_trnfChar.Find("pos_middle").position, transform.rotation) as Transform;
                trnfEff.parent = m_trnfChar.Find("pos_middle");

                m_mon.AddHealthPoint(m_mon.HealthPoint * m_mon.CharacterVO.skillAttack);
                Destroy(trnfEff.gameObject, m_mon.EffectTime);

                UISlider uiSliderHp = m_trnfHpBar.Find("Progress Bar").GetComponent<UISlider>();
                uiSliderHp.value = m_mon.CurrentHealthRatio;
            }
        }
        else if (m_mon.SkillType == "A" || m_mon.SkillType == "T" || m_mon.SkillType == "S" || m_mon.SkillType == "D")
        {
            // Offensive skill types need a target here. StartSkillAttack applies the hits,
            // measured from the aim point fixed when the skill was chosen.
            Vector3 v3 = m_trnfTarget.position;

            if (m_mon.SkillEffect2 != null)
            {
                Transform trnfWst = Instantiate(m_mon.SkillEffect2, transform.position, transform.rotation) as Transform;
                trnfWst.localScale = new Vector3(m_mon.Scale, m_mon.Scale, m_mon.Scale);
                Destroy(trnfWst.gameObject, 3f);
            }

            if(m_mon.SkillProjectileEffect != null)
            {
                Transform trnfPrjt = Instantiate(m_mon.SkillProjectileEffect, m_trnfChar.transform.Find("pos_bullet").position, transform.rotation) as Transform;
                // The projectile visual is pushed forward and removed after one second. The damage
                // comes from StartSkillAttack, not from this projectile.
                trnfPrjt.rigidbody.AddForce(transform.forward * 50f);
                Destroy(trnfPrjt.gameObject, 1f);
            }

            StartCoroutine("StartSkillAttack", v3);
        }
    }

    /// <summary>
    /// Applies the hits of an offensive skill. The skill data is read before the first wait,
    /// because the "skill" animation-end event can reset the selected index meanwhile. After
    /// SkillDelay it makes SkillCount hits, SkillDuration apart. Each hit lands if the target is
    /// within the skill radius plus ReviseRange of m_v3TrgtPos. When the target is the player, a
    /// summon in range is hit as well.
    /// </summary>
    private IEnumerator StartSkillAttack(Vector3 v3)
    {
        CSkillVO skillVO = m_mon.SkillList[m_mon.SelectedSkillIndex];

        yield return new WaitForSeconds(skillVO.SkillDelay);

        for (int i = 0; i < skillVO.SkillCount; i++)
        {
            // If the target is cleared mid-skill, for example by StopAttack, the remaining hits
            // are dropped.
            if (m_trnfTarget == null)
                yield break;

            if (Vector3.Distance(m_v3TrgtPos, m_trnfTarget.position) <= skillVO.skillDamageRange + ReviseRange
                    && m_mon.CurrentHealthPoint > 0f)
            {
                m_trnfTarget.SendMessage("SkillDamaged", new SkillAttackObject(gameObject, skillVO));
                if (m_player.Hp <= 0f)
                {
                    StopAttack();
                }
            }

            if (m_trnfTarget == m_player.transform)
            {
                GameObject gmObjSmn = GameObject.FindWithTag("Summon");
                if (gmObjSmn != null
                    && Vector3.Distance(m_v3TrgtPos, gmObjSmn.transform.position) <= m_mon.SkillDamageRange + ReviseRange
                    && m_mon.CurrentHealthPoint > 0f)
                {
                    gmObjSmn.transform.SendMessage("SkillDamaged", new SkillAttackObject(gameObject, skillVO));
                }
            }

            yield return new WaitForSeconds(skillVO.SkillDuration);
        }
    }

    /// <summary>
    /// Clears the buffed stat named by sDv once its duration ends. Stat codes other than these four
    /// change nothing.
    /// </summary>
    private IEnumerator RemoveBuff(string sDv, int nTm)
    {
        yield return new WaitForSeconds(nTm);

        switch(sDv)
        {
            case "D":
                m_mon.BuffDefence = 0f;
                break;
            case "A":
                m_mon.BuffAttack = 0f;
                break;
            case "S":
                m_mon.BuffAttackSpeed = 0f;
                break;
            case "C":
                m_mon.BuffCritical = 0f;
                break;
        }
    }

    public override  void AnimationEndHandler(string sAni)
    {
        switch (sAni)
        {
            // The hit reaction has finished, so the Animator's damage flag is cleared.
            case "dmg":
                m_bDamage = false;
                m_animator.SetBool("IsDamage", m_bDamage);
                break;
            case "skill":
                // The skill has finished. Clearing the selection, the aim point and the turning
                // freeze lets Update choose the next skill and track the target again.
                m_mon.SelectedSkillIndex = -1;
                m_animator.SetInteger("SkillIdx", m_mon.SelectedSkillIndex);
                m_v3TrgtPos = Vector3.zero;
                m_bMvStop = false;
                break;
            case "dead":
                // Death animation done: the burst effect spawns and the monster is removed 0.2
                // seconds later.
                Transform trnfDthEff = Instantiate(m_trnfDthEffPrf, transform.position, transform.rotation) as Transform;
                Destroy(trnfDthEff.gameObject, 1.5f);
                Destroy(gameObject, 0.2f);
                break;
            case "box_dead":
                // Type "X" removes its effect and itself after 1.5 seconds.
                Destroy(m_trnfTrs.gameObject);
                Destroy(gameObject, 1.5f);
                break;
        }
    }

    public override void AnimationEffectHandler(int nEff)
    {
        Transform trnfEee = null;

        switch (nEff)
        {
            case 1:
                // Dead or untagged monsters spawn no attack effect or projectile.
                if (m_bDead || tag != "Monster")
                    return;

                m_trnfAtkEff = Instantiate(m_mon.AttackEffect, transform.position, transform.rotation) as Transform;
                m_trnfAtkEff.localScale = new Vector3(m_mon.Scale, m_mon.Scale, m_mon.Scale);
                Destroy(m_trnfAtkEff.gameObject, 1.2f);

                if (m_trnfTarget != null)
                {
                    transform.LookAt(m_trnfTarget.transform.position);

                    if (m_mon.Projectile != null)
                    {
                        // Instantiate Projectile prefab
                        Transform trnfPoj = Instantiate(m_mon.Projectile, m_trnfChar.transform.Find("pos_bullet").position, transform.rotation) as Transform;

                        CProjectile proj = trnfPoj.GetComponent<CProjectile>();

                        // For type "B", the projectile's collider height is multiplied by the
                        // monster's scale.
                        if (m_mon.Type == "B")
                        {
                            BoxCollider bc = trnfPoj.GetComponent<BoxCollider>();
                            bc.size = new Vector3(bc.size.x, bc.size.y * m_mon.Scale, bc.size.z);
                        }

                        // The projectile is marked with the shooter code "M" and given this
                        // monster, then pushed along its facing.
                        proj.Shooter = "M";
                        proj.FreeMonster = transform.GetComponent<CFreeMonster>();
                        trnfPoj.rigidbody.AddForce(transform.forward * 100f);
                    }
                }
                break;
            case 2:
                // Plays the skill's own effect on the model when a skill is selected and the
                // monster is alive and tagged.
                if (m_mon.SelectedSkillIndex > -1)
                {
                    if (m_bDead || tag != "Monster")
                        return;

                    if (m_mon.SkillEffect != null)
                    {
                        trnfEee = Instantiate(m_mon.SkillEffect, transform.position, transform.rotation) as Transform;
                        trnfEee.localScale = new Vector3(m_mon.Scale, m_mon.Scale, m_mon.Scale);
                        trnfEee.parent = m_trnfChar;
                        Destroy(trnfEee.gameObject, 3f);
                    }
                }
                break;
            case 3:
                // Type "X" gets its reward from this event, since DeadProcess skips it.
                GiveReward("X");
                break;
        }
    }

    /// <summary>
    /// Spawns gold in stacks of 5. An equipment "gold" bonus multiplies the amount first: 20 with
    /// 0.15 becomes 23. 23 makes ceil(23 / 5) = 5 pieces of 5, 5, 5, 5 and 3. Each piece gets a
    /// random upward impulse, with 0.02 to 0.05 seconds between spawns.
    /// </summary>
    private IEnumerator StartGenerateGold(int nCnt)
    {
        int nTmpGold = nCnt;

        if (m_player.Hero.EquipmentHp != null)
        {
            nTmpGold = (int)(nCnt * (1f + m_player.Hero.EquipmentHp.GetValue("gold")));
        }

        int nSCnt = Mathf.CeilToInt((float)nTmpGold / 5);

        for(int i = 0;i < nSCnt;i++)
        {
            Transform trnfGold = Instantiate(m_trnfSGdPrf, new Vector3(m_trnfChar.position.x, m_trnfChar.Find("pos_top").position.y + 1f, m_trnfChar.position.z), Quaternion.identity) as Transform;
            trnfGold.name = "SmallGold";

            if(nTmpGold >= 5)
            {
                trnfGold.GetComponent<CGoldController>().Count = 5;
            }
            else
            {
                trnfGold.GetComponent<CGoldController>().Count = nTmpGold;
            }

            nTmpGold -= 5;

            float fRndX = UnityEngine.Random.Range(-1.8f, 1.8f);
            float fRndY = UnityEngine.Random.Range(3f, 9f);
            float fRndZ = UnityEngine.Random.Range(-1.8f, 1.8f);
            trnfGold.rigidbody.AddForce(fRndX, fRndY, fRndZ, ForceMode.Impulse);

            float fRndTm = UnityEngine.Random.Range(0.02f, 0.05f);
            yield return new WaitForSeconds(fRndTm);
        }
    }

    /// <summary>
    /// Spawns one fragment per unit, after the equipment "jwl" bonus, with the same random toss and
    /// spacing as gold.
    /// </summary>
    private IEnumerator StartGenerateMagic(int nCnt)
    {
        Transform trnfItemPrf = m_trnfMgPrf;
        string sTrnfNm = "MagicFrag";

        int nTmpMagic = nCnt;

        if (m_player.Hero.EquipmentHp != null)
        {
            nTmpMagic = (int)(nCnt * (1f + m_player.Hero.EquipmentHp.GetValue("jwl")));
        }

        for (int i = 0; i < nTmpMagic; i++)
        {
            Transform trnfItem = Instantiate(trnfItemPrf, new Vector3(m_trnfChar.position.x, m_trnfChar.Find("pos_top").position.y + 1f, m_trnfChar.position.z), Quaternion.identity) as Transform;
            trnfItem.name = sTrnfNm;
            trnfItem.GetComponent<CGoldController>().Count = 1;

            float fRndX = UnityEngine.Random.Range(-1.8f, 1.8f);
            float fRndY = UnityEngine.Random.Range(3f, 9f);
            float fRndZ = UnityEngine.Random.Range(-1.8f, 1.8f);
            trnfItem.rigidbody.AddForce(fRndX, fRndY, fRndZ, ForceMode.Impulse);

            float fRndTm = UnityEngine.Random.Range(0.02f, 0.05f);
            yield return new WaitForSeconds(fRndTm);
        }
    }

    /// <summary>
    /// Takes one from the stage mission count. The index it returns selects this kill's item code
    /// and amount from the stage's lists. The player receives the reward data before any pickup
    /// object appears.
    /// </summary>
    private void GiveReward(string sMonType)
    {
        int nPos = m_stgCtrl.AddMissionCount(-1);

        // A type "T" kill also adds 20 to the time-attack clock and shows the bonus text.
        if(sMonType == "T")
        {
            CGameProxy.Instance.AddTimeAttack(20);
            TextEffect("[FFF800]BONUS TIME![-]");
        }

        int nItemCo = m_stgCtrl.ItemCodeList[nPos];
        int nCnt = m_stgCtrl.ItemCountList[nPos];

        m_player.ReceiveRewards(nItemCo, nCnt, sMonType);

        // Item code 0 spawns gold and 10000 spawns magic fragments. Codes 10101, 10102 and 10103
        // pick the gold, silver or bronze key prefab. The key branch needs one of those three
        // codes, since any other leaves the prefab null when the loop instantiates it.
        if(nItemCo == 0)
        {
            StartCoroutine("StartGenerateGold", nCnt);
        }
        else if(nItemCo == 10000)
        {
            StartCoroutine("StartGenerateMagic", nCnt);
        }
        else
        {
            Transform trnfKeyPrf = null;
            string sTrnfNm = string.Empty;
            if (nItemCo == 10101)
            {
                trnfKeyPrf = m_trnfGdKyPrf;
                sTrnfNm = "GoldKey";
            }
            else if(nItemCo == 10102)
            {
                trnfKeyPrf = m_trnfSvKyPrf;
                sTrnfNm = "SilverKey";
            }
            else if(nItemCo == 10103)
            {
                trnfKeyPrf = m_trnfBrKyPrf;
                sTrnfNm = "BronzeKey";
            }

            // Keys spawn all in the same frame, one object per unit with a count of 1, and no
            // delay between them.
            for (int i = 0; i < nCnt; i++)
            {
                Transform trnfKey = Instantiate(trnfKeyPrf, new Vector3(m_trnfChar.position.x, m_trnfChar.Find("pos_top").position.y + 1f, m_trnfChar.position.z), Quaternion.identity) as Transform;
                trnfKey.name = sTrnfNm;
                trnfKey.GetComponent<CGoldController>().Count = 1;

                float fRndX = UnityEngine.Random.Range(-1.8f, 1.8f);
                float fRndY = UnityEngine.Random.Range(3f, 9f);
                float fRndZ = UnityEngine.Random.Range(-1.8f, 1.8f);
                trnfKey.rigidbody.AddForce(fRndX, fRndY, fRndZ, ForceMode.Impulse);
            }
        }
    }

    /// <summary>
    /// Targets the player again and releases the freezes and the skill timer, whatever control
    /// effects are still active.
    /// </summary>
    private void RevivePlayer()
    {
        m_trnfTarget = GameObject.Find("FreePlayer").transform;
        m_bStop = false;
        m_bMvStop = false;
        m_fSkillTm = 0f;
    }
}
