/*
 * Drives one player-side hero in a guild battle: it spawns the hero's model and HP bar, steers a
 * NavMeshAgent toward monsters, fires skills on a random timer, and takes hits and status effects
 * from monsters. When a hero dies it swaps in the stage's next hero on the same root. Update is
 * the per-frame state machine: it reads m_bStop, m_bDead, m_bFinish and the two targets, with
 * m_trgtSkMon ahead of m_trgtMon, and sets the Animator flags. Animation-event handlers then apply
 * hits and clear that state, and GoNext is the shared retarget step that many paths restart. Hero
 * must be assigned, which runs Init, before StartPlayGame clears m_bStop and starts the GoNext and
 * PlayAutoSkill coroutines.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Overrides CCharacter's handler hooks (SkillAttackHandler, PlaySoundHandler,
/// AnimationEffectHandler, AttackHandler, AnimationEndHandler). These react to hit frames and to
/// named animation ends such as "dmg", "skill" and "dead". Init adds a CAnimationEvent component to
/// every model it spawns.
/// </summary>
public class CGuildBtlPlayer : CCharacter {
    /// <summary>
    /// Tag that marks a live monster. A held target whose tag no longer equals this counts as no
    /// target, the same way this player untags itself on death.
    /// </summary>
    const string STR_TARGET = "Monster";
    /// <summary>
    /// UI root found in Start. StartPlayGame looks up the in-game progress bar under it, and Update
    /// fetches the UI controller from it.
    /// </summary>
    private Transform m_trnfRoot = null; // 루트
    /// <summary>
    /// Stage-wide HP slider cached by StartPlayGame, so StartPlayGame must have run before
    /// DamageProcess handles a non-lethal hit or StopAndFinish runs. It receives the stage's
    /// CurrentHp / MaxHp, zero on StopAndFinish, and this hero's own ratio after a heal.
    /// </summary>
    private UISlider m_slider = null; // 몬스터HP바

    // Root 객체
    private Transform m_trnfOwner = null; // 소유자
    // Character 객체
    private Transform m_trnfChar = null; // 캐릭터
    // 이펙트 번들
    private AssetBundle m_bundleEffs = null;
    /// <summary>
    /// Sound bundle that PlaySoundHandler loads the win and lose clips from.
    /// </summary>
    private AssetBundle m_bundleSnds = null;

    // 상태 관련==================================================
    // 캐릭터 상태를 체크하기 위한 Animator 파라미터들
    private bool m_bMove = false; // 움직임
    /// <summary>
    /// Mirrors the Animator's IsAttack. In most places it is cleared, the lingering attack effect
    /// m_trnfAtkEff is destroyed with it.
    /// </summary>
    private bool m_bAttack = false; // 공격
    /// <summary>
    /// Set by DamageProcess at 0 HP and by StopAndFinish. It blocks Update's AI, the auto-skill
    /// loop and the attack and skill animation events.
    /// </summary>
    private bool m_bDead = false; // 사망
    private bool m_bDamage = false; // 공격 반응
    /// <summary>
    /// Set only by a win in FinishAction, and it keeps Update's AI idle afterwards.
    /// </summary>
    private bool m_bFinish = false; // 게임 끝나고..
    /// <summary>
    /// While true, the next auto-skill pass tries one random skill instead of walking the whole
    /// list. Reset sets it back.
    /// </summary>
    private bool m_bStart  = true; // 게임 시작..(자동스킬)
    /// <summary>
    /// Starts true, so the hero stands still until StartPlayGame. Stun-type skills set it again,
    /// and the Process* coroutines clear it once GetStunCount reaches zero. While it is true,
    /// Update just holds the agent and GoNext freezes the animation flags.
    /// </summary>
    public bool m_bStop = true;    // 전투 중지 및 정지

    // 캐릭터 정보
    private CHeroVO m_heroVO = null; // 캐릭터의 데이터를 액세스하기 위한 객체
    /// <summary>
    /// Null until the first assignment, and Update does nothing while it is null.
    /// </summary>
    public CHeroVO Hero {
        get {
            return m_heroVO;
        }
        // Registers the hero with the stage for this slot, stops the previous hero's retarget and
        // auto-skill loops, then rebuilds the model in Init. m_nSlot is parsed in Start, so an
        // assignment before Start registers and places the hero as slot 0.
        set {
            // 처음 캐릭터 설정일 때
            CGuildBtlStage sc = GameObject.Find("Stage").GetComponent<CGuildBtlStage>();
            sc.AddHero(true, m_nSlot, value);

            StopCoroutine("GoNext");
            StopCoroutine("PlayAutoSkill");
            // 초기화
            m_heroVO = value;
            m_heroVO.SkillMoveSpeed = 0.3f;

            // 캐릭터 초기화 (캐릭터프리팹/HP바/이동관련)
            Init();
        }
    }
    // 애니메이터 프리팹
    private Animator m_animator = null;
    // NavMesh 프리팹( 다음부터 가능..^^; )
    private NavMeshAgent m_navMeshAgent = null;
    // 이펙트 프리팹
    private Transform m_trnfTargetPointerPrf = null;
    // 이펙트 프리팹 인스턴스
    private Transform m_trnfTargetPointer = null;
    // HP바 프리팹
    private Transform m_trnfHpBarPrf = null;
    // HP바 인스턴스
    private Transform m_trnfHpBar = null;
    // 타겟 몬스터
    public GameObject m_trgtMon = null; // 일반 공격용
    /// <summary>
    /// Skill target, checked before m_trgtMon in Update and GoNext. While a skill is selected the
    /// hero walks to SkillRange of it. When the selection is dropped, Update hands this monster
    /// over to m_trgtMon.
    /// </summary>
    public GameObject m_trgtSkMon = null; // 스킬공격용
    private Vector3 m_v3TargetPoint = Vector3.zero;
    // 현재상태
    private int m_nAtkState;
    /// <summary>
    /// Hashes of the attack and run state paths. Update compares them with the current nameHash to
    /// choose the Animator speed.
    /// </summary>
    private int m_nMvState;
    // 공격 프리팹 인스턴스
    private Transform m_trnfAtkEff = null;
    // 회복 프리팹
    private Transform m_trnfHealPrf = null;
    // 공격프리팹
    private Transform m_trnfDmgPrf = null;
    // 크리티컬프리팹
    private Transform m_trnfCrtTxtPrf = null;
    // 달릴때 먼지?
    private Transform m_trnfRunEffPrf = null;
    /// <summary>
    /// Single dust instance, created when movement starts and carried along by LateUpdate. It is
    /// destroyed when the agent stops or the hero dies.
    /// </summary>
    private Transform m_trnfRunEff = null;
    // 텍스트 프리팹
    private Transform m_trnfTxtPrf = null;
    /// <summary>
    /// Current floating status text. TextEffect destroys the previous one so at most one shows, and
    /// LateUpdate keeps it one unit above pos_top.
    /// </summary>
    private Transform m_trnfTxt = null;

    // 스킬
    public int SkillIndex;
    /// <summary>
    /// True once Update has handed the selected skill to the Animator's SkillIdx, so the cast is
    /// not restarted every frame. While it is true, a moving hero out of attack range halts instead
    /// of chasing m_trgtMon. UseAutoSkill and the "skill" animation end clear it.
    /// </summary>
    private bool m_bSkill = false;

    // 이팩트
    private Transform m_trnfDebufAtk = null;
    /// <summary>
    /// Effect instances of the A, D and S stat debuffs from SkillDamaged. Each is destroyed after
    /// the skill's effectTime or by RemoveDebuff.
    /// </summary>
    private Transform m_trnfDebufDef = null;
    private Transform m_trnfDebufAtkSpd = null;

    /// <summary>
    /// Effect instances for the P, B and F stats of type T skills. Each is created on the first hit
    /// of its kind and removed by the matching Process coroutine when its ticks run out.
    /// </summary>
    private Transform m_trnfPosn = null;
    private Transform m_trnfBld = null;
    private Transform m_trnfFire = null;
    /// <summary>
    /// The four stun-kind instances (m_trnfStun, m_trnfIce, m_trnfPanic, m_trnfElcStk) also act as
    /// state. GetStunCount counts the non-null ones to decide when m_bStop may clear.
    /// </summary>
    private Transform m_trnfStun = null;
    private Transform m_trnfIce = null;
    private Transform m_trnfPanic = null;
    private Transform m_trnfElcStk = null; // 感電
    /// <summary>
    /// Remaining half-second ticks and per-tick damage of each damage-over-time kind. A new hit
    /// overwrites both. A count of 0 tells SkillDamaged the tick loop is not running yet.
    /// </summary>
    private int m_nPosnCnt = 0; // 독 틱 횟수
    private int m_nPosnDmg = 0;
    private int m_nBldCnt = 0; // 출혈 틱 횟수
    private int m_nBldDmg = 0;
    private int m_nFireCnt = 0; // 화상 틱 횟수
    private int m_nFireDmg = 0;

    /// <summary>
    /// Pending Process coroutines per stun kind. Each coroutine decrements its counter when its
    /// time ends, and only the last one removes the effect.
    /// </summary>
    private int m_nStunCnt = 0; // 스턴
    private int m_nIceCnt = 0; // 빙결
    private int m_nPanicCnt = 0; // 공포
    private int m_nEShkCnt = 0; // 폭격
    /// <summary>
    /// Debuff durations in seconds, read by the StartDebuff* coroutines at the moment they start.
    /// </summary>
    private int m_nDebufAtkTm = 0;
    private int m_nDebufDefTm = 0;
    private int m_nDebufAtkSpdTm = 0;

    // 점령전관련
    private bool m_bHalf = false;

    // Root 객체
    private int m_nSlot = 0; // 슬롯넘버

    // 스킬
    private Transform m_trnfActPrf = null;
    /// <summary>
    /// Effect of the active item currently applied. ResetActiveItem destroys it when the item's
    /// time ends.
    /// </summary>
    private Transform m_trnfActEff = null;

    // TAG
    private Transform m_trnfChgEffPrf = null;

    // 7sd
    private bool m_bUseSevenSkill = false;
    /// <summary>
    /// Wing effect instances created once in Awake and reused across heroes. SetWing attaches one
    /// to the model. StopSevenSkill and DamageProcess hide it again and move it back under this
    /// root, so destroying the model in Init does not take it along.
    /// </summary>
    private Transform m_trnfWingEff1 = null;
    private Transform m_trnfWingEff2 = null;
    private Transform m_trnfWingBuffEff = null;
    /// <summary>
    /// Fixed extra reach of 2 units that this player exposes. Ranges inside this class are measured
    /// with the enemy's ReviseRange instead.
    /// </summary>
    public float ReviseRange {
        get {
            return 2f;
        }
    }

    /// <summary>
    /// Public view of m_trgtMon. DamageProcess compares monsters' own TargetMonster with this
    /// object.
    /// </summary>
    public GameObject TargetMonster {
        get {
            return m_trgtMon;
        }
        set {
            m_trgtMon = value;
        }
    }

    /// <summary>
    /// Character model; it holds the pos_* anchors used for effects, bars and projectiles.
    /// </summary>
    public Transform TransformChar {
        get {
            return m_trnfChar;
        }
    }
    /// <summary>
    /// True while the wing skill started by SetWing is active.
    /// </summary>
    public bool UseSevenSkill {
        get {
            return m_bUseSevenSkill;
        }
    }

    // 캐릭터 초기화 (캐릭터프리팹/HP바/이동관련)
    private void Init () {
        // 초기화
        m_nPosnCnt = 0; // 독 틱 횟수
        // Init zeroes the damage-over-time counters but not their coroutines. DamageProcess runs
        // RemoveDebuff before assigning a new hero, which also stops the coroutines.
        m_nPosnDmg = 0;
        m_nBldCnt = 0; // 출혈 틱 횟수
        m_nBldDmg = 0;
        m_nFireCnt = 0; // 화상 틱 횟수
        m_nFireDmg = 0;

        // 캐릭터 초기화
        gameObject.tag = "Player";

        // The owner is found by its one-based name, e.g. slot 1 looks up GuildBtlPlayer2. Reading
        // .transform on a missing object throws.
        m_trnfOwner = GameObject.Find("GuildBtlPlayer" + (m_nSlot+1).ToString()).transform;
        // Destroying the old model lets a hero swap reuse this root. Anything parented under the
        // old model, such as status effects, is destroyed with it.
        if (m_trnfChar != null) {
            Destroy(m_trnfChar.gameObject);
        }
        // The new model is parented to this root and zeroed in local rotation so it faces the
        // root's forward. The root then takes the owner's rotation.
        m_trnfChar =  Instantiate(m_heroVO.CharacterPrefab, transform.position, transform.rotation) as Transform;
        m_trnfChar.parent = transform;
        m_trnfChar.localEulerAngles = new Vector3(0, 0, 0);
        m_trnfChar.gameObject.AddComponent<CAnimationEvent>();
        transform.rotation = m_trnfOwner.rotation;

        // 오브젝트 레이어 지정 (tag) - OnTrgEnter..
        m_trnfChar.gameObject.layer = LayerMask.NameToLayer("Summon");


        // 애니메이터 프리팹
        m_animator = m_trnfChar.GetComponent<Animator>();
        // Update's speed scaling only applies if the hero's controller names its states exactly
        // Base Layer.Attack01 and Base Layer.Run.
        m_nAtkState = Animator.StringToHash("Base Layer.Attack01"); // 공격
        m_nMvState = Animator.StringToHash("Base Layer.Run"); // 달리기

        // NavMesh 프리팹( 다음부터 가능..^^; )
        m_navMeshAgent = GetComponent<NavMeshAgent>();
        m_navMeshAgent.radius = 0.5f;
        // Agent speed starts at MoveSpeed, and Update refreshes it from MoveSpeed while the run
        // state plays.
        m_navMeshAgent.speed = m_heroVO.MoveSpeed;
        BoxCollider box = m_trnfChar.GetComponent<BoxCollider>();
        // Stretches the collider to 3 units high with its center at 1.5, so it spans from the
        // model origin up to 3 units. The prefab's width and depth are kept.
        box.size = new Vector3(box.size.x, 3.0f, box.size.z);
        box.center = new Vector3(box.center.x, 1.5f, box.center.z);

        // Puts the hero on its slot's lane, 2 units per slot: slot 2 sits at x 4, at a fixed
        // height and depth. After a swap, DamageProcess restores the fallen hero's position over
        // this.
        transform.localPosition = new Vector3(m_nSlot * 2, 2.8f, -8.268269f);
        transform.localEulerAngles = new Vector3(0, 0, 0);

        // HP
        if (m_trnfHpBar == null) {
            // The HP bar is created once per root and reused by later heroes. It starts half a
            // unit above the first model's pos_top. LateUpdate only moves it in x and z, so later
            // heroes keep that height.
            m_trnfHpBar = Instantiate(m_trnfHpBarPrf, new Vector3(transform.position.x, m_trnfChar.Find("pos_top").position.y + 0.5f, transform.position.z), Quaternion.identity) as Transform;
        }
        UISlider uiSlider = m_trnfHpBar.Find("Progress Bar").GetComponent<UISlider>();
        // Shows the incoming hero's current ratio, so a hero that enters already hurt starts with
        // a partial bar.
        uiSlider.value = m_heroVO.CurrentHealthRatio;
        uiSlider.alpha = 1;
        m_trnfHpBar.gameObject.SetActive(true);
    }

    // 7자 스킬 설정
    public void SetWing () {
        // The wing skill needs a buff gauge of at least 1 and MaxEnchant exactly 7. Otherwise
        // nothing changes and the gauge keeps its value.
        if (m_heroVO.BuffGauge < 1) {
            return;
        }

        if (m_heroVO.MaxEnchant == 7) {
            Transform trnfPosWing = FindChild(m_trnfChar, "pos_wing");
            Transform trnfWingEff = null;
            // Character type "1" takes the first wing instance and "2" the second.
            if (m_heroVO.Character.type == "1") { // 로드
                trnfWingEff = m_trnfWingEff1;
            } else if (m_heroVO.Character.type == "2") { // 아크
                trnfWingEff = m_trnfWingEff2;
            }
            trnfWingEff.gameObject.SetActive(true);
            trnfWingEff.position = trnfPosWing.position;
            trnfWingEff.rotation = trnfPosWing.rotation;
            // Parenting to pos_wing makes the wing follow the model's animation until
            // StopSevenSkill moves it back.
            trnfWingEff.parent = trnfPosWing;

            m_bUseSevenSkill = true;
            m_heroVO.UseSevenSkill();
            Instantiate(m_trnfWingBuffEff, m_trnfChar.position, Quaternion.identity);
            // The gauge is emptied on activation. The timer is started by name so DamageProcess
            // can cancel it with StopCoroutine on death.
            m_heroVO.BuffGauge = 0f;

            StartCoroutine("StopSevenSkill", 10f);
        }
    }

    /// <summary>
    /// Sums scaled frame time instead of using WaitForSeconds, and ends on the first frame where
    /// the total reaches nTime. Ten seconds at 60 frames per second is about 600 frames.
    /// </summary>
    private IEnumerator StopSevenSkill (float nTime) {
        float nSec = 0;
        while (nSec < nTime) {
            nSec += Time.deltaTime;
            yield return null;
        }

        // RemoveSevenSkill undoes the hero-data side that UseSevenSkill started. The wing is then
        // hidden and returned under this root, so a later model rebuild does not destroy it.
        m_heroVO.RemoveSevenSkill();
        Transform trnfWingEff = null;
        if (m_heroVO.Character.type == "1") { // 로드
            trnfWingEff = m_trnfWingEff1;
            trnfWingEff.gameObject.SetActive(false);
            if (transform != null) {
                trnfWingEff.parent = transform;
            }
        } else if (m_heroVO.Character.type == "2") { // 아크
            trnfWingEff = m_trnfWingEff2;
            trnfWingEff.gameObject.SetActive(false);
            if (transform != null) {
                trnfWingEff.parent = transform;
            }
        }
        m_bUseSevenSkill = false;
    }

    /// <summary>
    /// Returns trnfParent itself when its name matches. Otherwise it returns the first match from
    /// GetComponentsInChildren, which lists the parent first, then active descendants in hierarchy
    /// order. Returns null when nothing matches.
    /// </summary>
    private Transform FindChild (Transform trnfParent, string sName) {
        if (trnfParent.name == sName) {
            return trnfParent;
        }

        Transform[] trnfAll = trnfParent.GetComponentsInChildren<Transform>();
        for (int i = 0; i < trnfAll.Length; i++) {
            if (trnfAll[i].name == sName) {
                return trnfAll[i];
            }
        }
        return null;
    }

    /// <summary>
    /// Loads the shared effect prefabs once per root, so every hero this root later hosts uses
    /// them. Only the two wing effects are instantiated up front.
    /// </summary>
    private void Awake () {
        // 오브젝트 생성할 프리팹 가져옴
        m_bundleEffs = CGameProxy.Instance.GetAssetBundle("Effects001.unity3d");
        // HP바
        m_trnfHpBarPrf = m_bundleEffs.Load("HpBarGreen", typeof(Transform)) as Transform;

        // 텍스트(장비설정/회피) 프리팹
        m_trnfTxtPrf = m_bundleEffs.Load("DmgText", typeof(Transform)) as Transform;
        // 회복
        m_trnfHealPrf = m_bundleEffs.Load("DmgHeal", typeof(Transform)) as Transform;
        // 공격
        m_trnfDmgPrf = m_bundleEffs.Load("DmgPlayer", typeof(Transform)) as Transform;
        // 크리티컬
        m_trnfCrtTxtPrf = m_bundleEffs.Load("TxtCritical", typeof(Transform)) as Transform;
        // 먼지 이펙트 가져옴
        m_trnfRunEffPrf = m_bundleEffs.Load("rpmfx_run", typeof(Transform)) as Transform;
        // 타겟 프리팹 넣어둠
        m_trnfTargetPointerPrf = m_bundleEffs.Load("rpmfx_crystal_point", typeof(Transform)) as Transform;
        // 스킬 사용 이펙트
        m_trnfActPrf = m_bundleEffs.Load("rpmfx_active_cast", typeof(Transform)) as Transform;

        m_trnfChgEffPrf = m_bundleEffs.Load("Ch_change_FX_00", typeof(Transform)) as Transform;

        // 7자 스킬
        m_trnfWingEff1 = m_bundleEffs.Load("rpmfx_seven_wing_yellow1", typeof(Transform)) as Transform;
        m_trnfWingEff2 = m_bundleEffs.Load("rpmfx_seven_wing_yellow2", typeof(Transform)) as Transform;
        m_trnfWingBuffEff = m_bundleEffs.Load("rpmfx_buff_wing", typeof(Transform)) as Transform;
        // The wing fields are reassigned from prefab to instance. After Awake they hold hidden
        // scene objects that SetWing moves around, not prefabs.
        m_trnfWingEff1 = Instantiate(m_trnfWingEff1, Vector3.zero, Quaternion.identity) as Transform;
        m_trnfWingEff1.gameObject.SetActive(false);
        m_trnfWingEff2 = Instantiate(m_trnfWingEff2, Vector3.zero, Quaternion.identity) as Transform;
        m_trnfWingEff2.gameObject.SetActive(false);

        // 사운드 파일
        m_bundleSnds = CGameProxy.Instance.GetAssetBundle("Sounds001.unity3d");
    }
    /// <summary>
    /// Runs after Awake and before the first Update.
    /// </summary>
    private void Start () {
        // A SOUND value of "N" disables the AudioSource, so the PlayOneShot calls in this class
        // stay silent.
        if (CGameProxy.Instance.SOUND == "N") {
            audio.enabled = false;
        }
        m_trnfRoot = GameObject.Find("UI Root").transform;
        // Slot is the last character of the object name minus one, e.g. GuildBtlPlayer3 gives slot
        // 2. A name ending in a non-digit makes int.Parse throw, and the scheme holds a single
        // digit only.
        m_nSlot = int.Parse(name.Substring(name.Length - 1)) - 1;

        // 캐릭터의 이동에 따라 배경의 위치를 다르게 보이도록 하는 효과를 나타내기 위한 카메라 설정
        Camera.main.GetComponent<CameraSmooth>().CharacterTransform = transform;

    }

    /// <summary>
    /// m_bStop is cleared before the coroutines start so GoNext picks a target instead of freezing
    /// the animation. It must also be clear before UseActiveItem, which returns early while m_bStop
    /// is set. DamageProcess calls this again for a replacement hero.
    /// </summary>
    public void StartPlayGame () {
        m_bStop = false;
        //자동몹 설정

        StartCoroutine("GoNext");
        // Started by name so the Hero setter, DamageProcess and FinishAction can stop it by name.
        StartCoroutine("PlayAutoSkill");

        // InGame UI
        m_slider = m_trnfRoot.Find("PanelInGame/Progress Bar 1").GetComponent<UISlider>();

        UseActiveItem();
    }

    /// <summary>
    /// The state machine splits on whether the agent moves faster than 0.1. In both halves the
    /// skill target is handled before the normal target.
    /// </summary>
    private void Update () {
        Vector3 v3Pos = transform.position;

        // Nothing runs until a hero is assigned. SkillIndex is refreshed every frame so it can be
        // read from outside.
        if (m_heroVO != null) {
            SkillIndex = m_heroVO.SelectedSkillIndex; // 스킬인덱스 갱신ㅋ
            if (m_bDead == false && m_bFinish == false && m_bStop == false) {

                if (m_navMeshAgent.velocity.magnitude > 0.1f) { // Move
                    // On the first moving frame the attack and hit states are dropped. A dust
                    // effect is spawned one unit ahead of the hero, or the existing one is moved
                    // there.
                    if (m_bMove == false) { // if StartMoving
                        m_bAttack = false;
                        if (m_trnfAtkEff != null) {
                            Destroy(m_trnfAtkEff.gameObject);
                        }
                        m_bDamage = false;
                        m_bMove = true;
                        // 달릴때 먼지
                        if (m_trnfRunEff == null) {
                            m_trnfRunEff = Instantiate(m_trnfRunEffPrf, v3Pos + transform.forward, Quaternion.identity) as Transform;

                        } else {
                            m_trnfRunEff.position = v3Pos + transform.forward;
                        }
                    }

                    m_bMove = true;
                    // While moving with a selected skill, the agent chases until within SkillRange
                    // plus the monster's ReviseRange. Inside that range it stops, and the next
                    // frame falls into the stopped branch, which starts the cast. With no skill
                    // selected, GoNext is restarted to retarget.
                    if (m_trgtSkMon != null && m_trgtSkMon.tag == STR_TARGET) {
                        if (m_heroVO.SelectedSkillIndex > -1) {
                            // 근접은 positionY/2..(몬스터 크기에 따라..)
                            CGuildBtlEnemy cEnemy = m_trgtSkMon.GetComponent<CGuildBtlEnemy>();
                            if (Vector3.Distance(m_trgtSkMon.transform.position, v3Pos) > m_heroVO.SkillRange + cEnemy.ReviseRange) {
                                m_navMeshAgent.SetDestination(m_trgtSkMon.transform.position);
                                m_navMeshAgent.stoppingDistance = m_heroVO.SkillRange + cEnemy.ReviseRange;
                                m_bAttack = false;
                                if (m_trnfAtkEff != null) {
                                    Destroy(m_trnfAtkEff.gameObject);
                                }
                                m_animator.SetBool("IsAttack", m_bAttack);
                            } else {
                                m_navMeshAgent.Stop(true);
                            }

                        } else {
                            // StopAttack 일때
                            StartCoroutine("GoNext");
                        }

                    } else if (m_trgtMon != null && m_trgtMon.tag == STR_TARGET) {
                        // Normal target out of range: the agent keeps chasing unless a cast is in
                        // progress, in which case it halts. In range: it stops so the stopped
                        // branch can start the attack.
                        CGuildBtlEnemy cEnemy = m_trgtMon.GetComponent<CGuildBtlEnemy>();

                        // Check to see when we have got to Range distance
                        if (Vector3.Distance(m_trgtMon.transform.position, v3Pos) > m_heroVO.AttackRange + cEnemy.ReviseRange) {
                            if (!m_bSkill) {
                                m_navMeshAgent.SetDestination(m_trgtMon.transform.position);
                                m_navMeshAgent.stoppingDistance = m_heroVO.AttackRange + cEnemy.ReviseRange;
                            } else {
                                m_navMeshAgent.Stop(true);
                            }
                            m_bAttack = false;
                            if (m_trnfAtkEff != null) {
                                Destroy(m_trnfAtkEff.gameObject);
                            }
                            m_animator.SetBool("IsAttack", m_bAttack);

                        } else {
                            m_navMeshAgent.Stop(true);
                        }
                    }

                    // Moving clears the hit state every frame, so IsDamage does not linger while
                    // running.
                    m_bDamage = false;
                    m_animator.SetBool("IsMove", m_bMove);
                    m_animator.SetBool("IsDamage", m_bDamage);

                } else { // Stop
                    // 달릴때 먼지
                    if (m_bMove) {
                        // On the first still frame after moving, the dust and target marker are
                        // removed. m_bMove is left set here; the attack, free-cast and idle paths
                        // below clear it.
                        if (m_trnfRunEff != null) {
                            Destroy(m_trnfRunEff.gameObject);
                        }
                        if (m_trnfTargetPointer != null) {
                            Destroy(m_trnfTargetPointer.gameObject);
                        }
                    }

                    // Stopped with a skill target: within SkillRange + ReviseRange + 0.5, the hero
                    // faces it and hands the skill index to the Animator. The extra 0.5 lets a
                    // hero that stopped at the stopping distance count as in range. With
                    // SkillRange 3 and ReviseRange 2, the agent stops at 5 and anything up to 5.5
                    // is accepted.
                    if (m_trgtSkMon != null && m_trgtSkMon.tag == STR_TARGET) {
                        if (m_heroVO.SelectedSkillIndex > -1) {
                            CGuildBtlEnemy cEnemy = m_trgtSkMon.GetComponent<CGuildBtlEnemy>();
                            if (Vector3.Distance(m_trgtSkMon.transform.position, v3Pos)
                                <= (m_heroVO.SkillRange + cEnemy.ReviseRange + 0.5f)) {
                                if (m_heroVO.SelectedSkillIndex > -1) {
                                    transform.LookAt(new Vector3(m_trgtSkMon.transform.position.x, m_trgtSkMon.transform.position.y, m_trgtSkMon.transform.position.z));
                                    m_animator.SetInteger("SkillIdx", m_heroVO.SelectedSkillIndex);
                                    m_bSkill = true;

                                }
                                m_navMeshAgent.Stop(true);

                            }

                        } else {
                            // 일단 지워........
                            m_trgtMon = m_trgtSkMon;
                            // A skill target is held but no skill is selected, so it is demoted to
                            // the normal target and the hero keeps fighting the same monster.
                            m_trgtSkMon = null;
                            m_bSkill = false;
                        }

                    } else if (m_trgtMon != null && m_trgtMon.tag == STR_TARGET) {
                        // Get Target position
                        CGuildBtlEnemy cEnemy = m_trgtMon.GetComponent<CGuildBtlEnemy>();
                        // Normal target within AttackRange + ReviseRange + 0.5: face it and start
                        // the attack. m_bAttack makes LookAt and the Animator flags run only on
                        // the first frame in range.
                        if (Vector3.Distance(m_trgtMon.transform.position, v3Pos) <= m_heroVO.AttackRange + cEnemy.ReviseRange + 0.5f) {
                            // 공격 가능한 거리와 같으면 공격
                            // Check to see whether or not we're already attacking
                            if (m_bAttack == false) {
                                // 캐릭터가 타겟몬스터를 바라보게
                                transform.LookAt(new Vector3(m_trgtMon.transform.position.x, m_trgtMon.transform.position.y, m_trgtMon.transform.position.z));
                                // 만약 대상이 몬스터일때... 캐릭터가 몬스터를 바라보게..
                                m_bMove = false;
                                // 공격
                                m_bAttack = true;
                                m_animator.SetBool("IsAttack", m_bAttack);
                                m_animator.SetBool("IsMove", m_bMove);
                            }
                            m_navMeshAgent.Stop(true);

                        } else { // Move
                            // 큰 몬스터를 타겟할때는 정지거리(range...)
                            m_bAttack = false;
                            if (m_trnfAtkEff != null) {
                                Destroy(m_trnfAtkEff.gameObject);
                            }
                            m_animator.SetBool("IsAttack", m_bAttack);

                            // Out of range while stopped: the attack is cancelled and the agent is
                            // sent toward the monster, which puts the next frame into the moving
                            // branch.
                            m_navMeshAgent.SetDestination(m_trgtMon.transform.position);
                            m_navMeshAgent.stoppingDistance = m_heroVO.AttackRange + cEnemy.ReviseRange;
                        }

                    } else if (m_heroVO.SelectedSkillIndex > -1) {
                        // 스킬사용 체크..stop
                        if (!m_bSkill) {
                            // A skill is selected without any target, as buff and heal skills
                            // leave it after UseAutoSkill. The hero casts in place, and m_bSkill
                            // prevents a restart on later frames.
                            m_bMove = false;
                            m_animator.SetBool("IsMove", m_bMove);
                            m_animator.SetInteger("SkillIdx", m_heroVO.SelectedSkillIndex);
                            m_bSkill = true;
                            m_navMeshAgent.Stop(true);
                            
                        }

                    } else {
                        // Maybe don't need to move the agent anymore
                        // Stop Attack
                        if (m_trgtMon == null || m_trgtMon.tag != STR_TARGET) {
                            // No usable target: a stale or missing target restarts GoNext, and so
                            // does the first still frame after moving.
                            m_bAttack = false;
                            if (m_trnfAtkEff != null) {
                                Destroy(m_trnfAtkEff.gameObject);
                            }
                            m_animator.SetBool("IsAttack", m_bAttack);
                            StartCoroutine("GoNext");

                        }

                        if (m_bMove) {
                            StartCoroutine("GoNext");
                        }
                        m_bMove = false;
                        m_animator.SetBool("IsMove", m_bMove);
                    }
                }
            } else {
                // Dead, finished or stopped: the agent is held every frame, but the cooldown below
                // keeps counting.
                m_navMeshAgent.Stop(true);
            }

            // 쿨타임 계산
            m_heroVO.AddSkillCoolTime(Time.deltaTime);

            // HpBar
            CGuildBtlUIController sc = m_trnfRoot.GetComponent<CGuildBtlUIController>();

            // Animator speed follows buffs only in the two hashed states. Attacking runs at 1 +
            // TotalBuffAttackSpeed (a buff of 0.25 gives 1.25 times), running at 1 +
            // TotalBuffMoveSpeed, and every other state at 1.
            AnimatorStateInfo asInfo = m_animator.GetCurrentAnimatorStateInfo(0);
            if (asInfo.nameHash == m_nAtkState) {
                m_animator.speed = 1f + m_heroVO.TotalBuffAttackSpeed;
            } else if (asInfo.nameHash == m_nMvState) {
                m_navMeshAgent.speed = m_heroVO.MoveSpeed;
                m_animator.speed = 1f + m_heroVO.TotalBuffMoveSpeed;
            } else {
                m_animator.speed = 1f;
            }
        }
    }

    /// <summary>
    /// Runs after Update, so the HP bar, dust and text follow this frame's position. Each keeps its
    /// own height and takes only x and z from the root.
    /// </summary>
    public void LateUpdate () {
        Vector3 v3Pos = transform.position;
        if (m_trnfHpBar != null) {
            m_trnfHpBar.transform.position = new Vector3(v3Pos.x, m_trnfHpBar.position.y, v3Pos.z);
            // The object named Main Camera is looked up every frame. While its Camera is disabled,
            // the bar is turned -90 degrees about y.
            if (GameObject.Find("Main Camera").GetComponent<Camera>().enabled == true) {
                m_trnfHpBar.transform.localEulerAngles = new Vector3(0f, 0f, 0f);
            } else {
                m_trnfHpBar.transform.localEulerAngles = new Vector3(0f, -90f, 0f);
            }
        }
        // 달릴때 먼지
        if (m_trnfRunEff != null) {
            m_trnfRunEff.transform.position = new Vector3(v3Pos.x, m_trnfRunEff.position.y, v3Pos.z);
        }
        // 텍스트(장비설정/회피) 프리팹
        if (m_trnfTxt != null) {
            m_trnfTxt.position = new Vector3(v3Pos.x, m_trnfChar.Find("pos_top").position.y + 1f, v3Pos.z);
            if (GameObject.Find("Main Camera").GetComponent<Camera>().enabled == true) {
                m_trnfTxt.transform.localEulerAngles = new Vector3(0f, 0f, 0f);
            } else {
                m_trnfTxt.transform.localEulerAngles = new Vector3(0f, -90f, 0f);
            }
        }
    }

    /// <summary>
    /// sTyp "A" sets the normal target; anything else sets the skill target. Inside fRng +
    /// ReviseRange the agent stops and faces the monster. Otherwise it paths there with
    /// stoppingDistance fRng without ReviseRange, which Update's moving branch can replace with
    /// range + ReviseRange.
    /// </summary>
    private void AttackMonster (string sTyp, GameObject gmObj, float fRng) {
        if (sTyp == "A") {
            TargetMonster = gmObj;
        } else {
            m_trgtSkMon = gmObj;
        }
        CGuildBtlEnemy cEnemy = gmObj.GetComponent<CGuildBtlEnemy>();
        if (Vector3.Distance(gmObj.transform.position, transform.position) <= fRng + cEnemy.ReviseRange) {
            m_navMeshAgent.Stop(true);
            transform.LookAt(gmObj.transform.position);
            m_bMove = false;
            m_animator.SetBool("IsMove", m_bMove);

        } else {
            m_navMeshAgent.SetDestination(gmObj.transform.position);
            m_navMeshAgent.stoppingDistance = fRng;
        }
    }

    /// <summary>
    /// Loops until stopped by name, and skips passes while the hero is dead, finished or stopped.
    /// </summary>
    private IEnumerator PlayAutoSkill () {
        while (true) {
            // Random wait of 0.5 to 1.5 seconds between passes.
            float fRnd = Random.Range(0.5f, 1.5f);
            yield return new WaitForSeconds(fRnd);

            if (m_bDead == false && m_bFinish == false && m_bStop == false) {
                if (m_bStart) {
                    // First pass after a start or Reset: int bounds exclude the upper one, so with
                    // three skills the index is 0, 1 or 2.
                    int nRnd = Random.Range(0, m_heroVO.SkillList.Count);
                    m_bStart = false;
                    UseAutoSkill(nRnd);

                } else {
                    // Later passes offer the skills in list order. Once one is selected,
                    // UseAutoSkill returns at once for the rest.
                    for (int n = 0; n < m_heroVO.SkillList.Count; n++) {
                        UseAutoSkill(n);
                    }
                }
            }
        }
    }

    private void UseAutoSkill (int nIdx) {
        // One cast at a time: nothing is tried while a skill is already selected.
        if (m_heroVO.SelectedSkillIndex != -1) {
            return;
        }
        // Clears any leftover cast in the Animator before trying a new one.
        m_animator.SetInteger("SkillIdx", -1);
        m_bSkill = false;
        // A heal skill waits if it would overflow max HP. HealthPoint 1000 and skillAttackPoint
        // 0.3 give 300, so a hero at 800 waits (1100 > 1000) and one at 700 proceeds.
        if (m_heroVO.SkillList[nIdx].skillType == "H") {
            float fHp = m_heroVO.HealthPoint * m_heroVO.SkillList[nIdx].skillAttackPoint;
            if ((m_heroVO.CurrentHealthPoint + fHp) > m_heroVO.HealthPoint) {
                return;
            }
        }

        // The checks below read SkillCoolTime, SkillType and Stat from the hero data with this
        // index already set. The cooldown, buff-stat and no-monster failures put it back to -1.
        m_heroVO.SelectedSkillIndex = nIdx;
        if (m_heroVO.SkillCoolTime >= m_heroVO.SkillCoolDownTime) {
            // 스킬  종류 체크
            if (m_heroVO.SkillType == "B") { // 버프 스킬
                // Buff skills with stat D, A, S or C go ahead: both targets are cleared and the
                // agent stopped, so Update's targetless branch casts in place. Other stats drop
                // the selection.
                bool bChange = false;
                switch (m_heroVO.Stat) {
                    // 방어력 증가
                    case "D":
                        bChange = true;
                        break;
                    // 물리 단일 공격
                    case "A":
                        bChange = true;
                        break;
                    // 공격속도 증가
                    case "S":
                        bChange = true;
                        break;
                    // 크리티컬 확률 증가(35%)
                    case "C":
                        bChange = true;
                        break;
                    default:

                        break;
                }
                if (bChange) {
                    m_trgtMon = null;
                    m_trgtSkMon = null;
                    m_navMeshAgent.Stop(true);

                } else {
                    m_heroVO.SelectedSkillIndex = -1;
                }

            } else if (m_heroVO.SkillType == "H") { // 힐 스킬
                // Heals go the same way as buffs: no target, cast in place.
                m_trgtMon = null;
                m_trgtSkMon = null;
                m_navMeshAgent.Stop(true);
            } else if (m_heroVO.SkillType == "A" // 물리 공격
                       || m_heroVO.SkillType == "T" // 지속 데미지
                       || m_heroVO.SkillType == "S" // 상태 이상
                       || m_heroVO.SkillType == "D") {
                // Offensive types aim at the normal target while it is still tagged, otherwise at
                // the nearest monster, and walk into SkillRange as the skill target. With no
                // monster, the selection is dropped and GoNext runs, which can end the battle.
                GameObject gmObj = null;
                if (m_trgtMon == null || m_trgtMon.tag != STR_TARGET) {
                    gmObj = GetMinDistMonster();
                } else {
                    gmObj = m_trgtMon;
                }
                if (gmObj != null) {
                    m_bAttack = false;
                    if (m_trnfAtkEff != null) {
                        Destroy(m_trnfAtkEff.gameObject);
                    }
                    AttackMonster("S", gmObj, m_heroVO.SkillRange);

                } else {
                    m_heroVO.SelectedSkillIndex = -1;
                    StartCoroutine("GoNext");
                }
            }
        } else {
            m_heroVO.SelectedSkillIndex = -1;
        }
    }

    /// <summary>
    /// Linear scan over tagged monsters. The &lt;= test lets a tie go to the later one in the
    /// array, and monsters beyond 10000000 units are never picked. Returns null when no monster is
    /// tagged.
    /// </summary>
    private GameObject GetMinDistMonster () {
        GameObject[] gmObjs = GameObject.FindGameObjectsWithTag(STR_TARGET);
        GameObject gmObj = null;
        float fMinDist = 10000000;
        foreach (GameObject item in gmObjs) {
            if (item.tag == STR_TARGET) {
                float fDist = Vector3.Distance(transform.position, item.transform.position);
                if (fDist <= fMinDist) {
                    gmObj = item;
                    fMinDist = fDist;
                }
            }
        }
        return gmObj;
    }

    // 텍스트 이펙트
    private void TextEffect (string sTxt) {
        // 기존 거 삭제
        if (m_trnfTxt != null) {
            // Only one status text exists at a time; a new message replaces the previous one.
            Destroy(m_trnfTxt.gameObject);
        }

        // Text and outline are written into the prefab's own label before instantiating, so the
        // clone copies them. The prefab keeps the last text until the next call.
        UILabel uiLabel = m_trnfTxtPrf.Find("Label").GetComponent<UILabel>();
        uiLabel.text = sTxt;
        uiLabel.effectStyle = UILabel.Effect.Outline;
        uiLabel.effectColor = new Color(255, 255, 255);
        uiLabel.effectDistance = new Vector2(2, 2);

        // 생성
        m_trnfTxt = Instantiate(m_trnfTxtPrf, m_trnfChar.Find("pos_top").position, Quaternion.identity) as Transform;
        // Placed one unit above pos_top and destroyed after 3 seconds. LateUpdate moves it with
        // the hero in the meantime.
        m_trnfTxt.position = new Vector3(m_trnfChar.position.x, m_trnfChar.Find("pos_top").position.y + 1f, m_trnfChar.position.z);

        // 일정시간 후 오브젝트 삭제
        Destroy(m_trnfTxt.gameObject, 3f);
    }

    // 회복 이펙트
    private void HealEffect (float fHeal) {
        // The amount is written into the prefab's label, then cloned. SkillAttackHandler passes
        // the heal truncated to int, so 200.7 shows as 200.
        UILabel uiLabel = m_trnfHealPrf.Find("Label").GetComponent<UILabel>();
        uiLabel.text = fHeal.ToString();

        // 생성
        Transform trnfDmgPrf = Instantiate(m_trnfHealPrf, m_trnfChar.Find("pos_top").position, Quaternion.identity) as Transform;
        if (GameObject.Find("Main Camera").GetComponent<Camera>().enabled == true) {
            trnfDmgPrf.localEulerAngles = new Vector3(0f, 0f, 0f);
        } else {
            trnfDmgPrf.localEulerAngles = new Vector3(0f, -90f, 0f);
        }
        trnfDmgPrf.position = new Vector3(m_trnfChar.position.x, m_trnfChar.Find("pos_top").position.y + 0.5f, m_trnfChar.position.z);

        // The number rises from 0.5 to 4.5 units above pos_top, and the clone is destroyed 1.6
        // seconds later.
        TweenPosition twPos = trnfDmgPrf.GetComponent<TweenPosition>();
        twPos.from = m_trnfChar.Find("pos_top").position + Vector3.up * 0.5f;
        twPos.to = m_trnfChar.Find("pos_top").position + Vector3.up * 4.5f;

        Destroy(trnfDmgPrf.gameObject, 1.6f);
    }

    // 공격 이펙트
    private void DamageEffect (float fDmg) {
        // The prefab scale is set on every call because DamageCriticalEffect enlarges the same
        // prefab to 0.05. Without this reset, normal numbers after a critical would spawn large.
        m_trnfDmgPrf.localScale = new Vector3(0.02f, 0.02f, 1f);
        UILabel uiLabel = m_trnfDmgPrf.Find("Label").GetComponent<UILabel>();
        uiLabel.text = fDmg.ToString();
        uiLabel.effectColor = Color.black;
        uiLabel.effectDistance = new Vector2(1, 1);

        // 생성
        Transform trnfDmgPrf = Instantiate(m_trnfDmgPrf, m_trnfChar.Find("pos_top").position, Quaternion.identity) as Transform;
        trnfDmgPrf.position = new Vector3(m_trnfChar.position.x, m_trnfChar.Find("pos_top").position.y + 0.5f, m_trnfChar.position.z);

        TweenPosition twPos = trnfDmgPrf.GetComponent<TweenPosition>();
        twPos.from = m_trnfChar.Find("pos_top").position + Vector3.up * 0.5f;
        twPos.to = m_trnfChar.Find("pos_top").position + Vector3.up * 4.5f;
        // The label fades over 1 second while the number rises, and the clone is destroyed after
        // 1.6 seconds.
        TweenAlpha twAlp = uiLabel.transform.GetComponent<TweenAlpha>();
        twAlp.duration = 1f;

        Destroy(trnfDmgPrf.gameObject, 1.6f);
    }

    // 크리티컬 이펙트
    private void DamageCriticalEffect (float fDmg) {
        // Critical numbers start at 0.05 scale, one unit above pos_top, and shrink to 0.015. The
        // position tween is disabled, so they stay in place. They are destroyed after 1 second,
        // before the 1.2-second fade completes.
        m_trnfDmgPrf.localScale = new Vector3(0.05f, 0.05f, 1f);
        UILabel uiLabel = m_trnfDmgPrf.Find("Label").GetComponent<UILabel>();
        uiLabel.text = fDmg.ToString();
        uiLabel.effectColor = Color.black;
        uiLabel.effectDistance = new Vector2(1, 1);

        // 생성
        Transform trnfDmgPrf = Instantiate(m_trnfDmgPrf, m_trnfChar.Find("pos_top").position + Vector3.up, Quaternion.identity) as Transform;
        trnfDmgPrf.position = new Vector3(m_trnfChar.position.x, m_trnfChar.Find("pos_top").position.y + 1f, m_trnfChar.position.z);

        TweenAlpha twAlp = uiLabel.transform.GetComponent<TweenAlpha>();
        twAlp.duration = 1.2f;
        TweenScale twScl = trnfDmgPrf.GetComponent<TweenScale>();
        twScl.from = new Vector3(0.05f, 0.05f, 1f);
        twScl.to = new Vector3(0.015f, 0.015f, 1f);
        TweenPosition twPos = trnfDmgPrf.GetComponent<TweenPosition>();
        twPos.enabled = false;
        Destroy(trnfDmgPrf.gameObject, 1.0f);
    }

    // 공격 정지
    public void StopAttack () {
        // Drops both targets and the attack state. Retargeting is skipped when finished, dead or
        // mid-cast; a cast ends through AnimationEndHandler, which retargets on its own.
        m_trgtMon = null;
        m_trgtSkMon = null;

        m_bAttack = false;
        m_animator.SetBool("IsAttack", m_bAttack);
        if (m_trnfAtkEff != null) {
            Destroy(m_trnfAtkEff.gameObject);
        }
        if (!m_bFinish && !m_bDead && m_heroVO.SelectedSkillIndex == -1) {
            StartCoroutine("GoNext");
        }
    }

    // 몬스트의 공격에 의한 데미지 계산 후 사망 처리 체크
    public void Damaged (GameObject gmObjMon) {
        // 피격 이펙트 brood..
        if (gmObjMon.tag == STR_TARGET) {
            // if !dead
            CGuildBtlEnemy cEnemy = gmObjMon.GetComponent<CGuildBtlEnemy>();

            // 공격력 (leftAtkPt~rightAtkPt)
            float fLeft = cEnemy.Hero.AttackPoint;
            // Hits from objects not tagged as monsters are ignored. A critical doubles the enemy's
            // AttackPoint before defence applies. Random.Range(1f, 100f) at or below CriticalRatio
            // * 100 crits, so a ratio of 0.25 crits on a roll of 25 or less.
            bool bCrtl = false;
            // 크리티컬일때
            if (Random.Range(1f, 100f) <= (cEnemy.Hero.CriticalRatio * 100)) {
                fLeft = fLeft * 2;
                bCrtl = true;

                // 크리티컬 이펙트
                Transform trnfEff = Instantiate(m_heroVO.CriticalEffect, transform.position, transform.rotation) as Transform;
                Destroy(trnfEff.gameObject, 1f);

                // 사운드 - 크리티컬
                PlaySoundHandler(60);

                // 흔들기
                Camera.main.SendMessage("OnShakeCamera");

                // 뒤로 밀리는 효과 추가
                NavMeshPath path = new NavMeshPath();
                // Critical knock-back tries 2 units straight behind the hero, then 1 unit. The
                // root is tweened there over 0.3 seconds only if the NavMesh path to that point is
                // complete, so the push stays on the mesh.
                Vector3 v3Bac = transform.TransformPoint(Vector3.back * 2);
                m_navMeshAgent.CalculatePath(v3Bac, path);

                TweenPosition twPos = transform.GetComponent<TweenPosition>();
                twPos.from = transform.position;
                if (path.status == NavMeshPathStatus.PathComplete) {
                    twPos.to = v3Bac;
                    twPos.duration = 0.3f;
                    twPos.ResetToBeginning();
                    twPos.enabled = true;

                } else {
                    path = new NavMeshPath();
                    v3Bac = transform.TransformPoint(Vector3.back * 1);
                    m_navMeshAgent.CalculatePath(v3Bac, path);
                    if (path.status == NavMeshPathStatus.PathComplete) {
                        twPos.to = v3Bac;
                        twPos.duration = 0.3f;
                        twPos.ResetToBeginning();
                        twPos.enabled = true;
                        
                        
                    }
                }

            } else {
                // 피격 이펙트
                if (cEnemy.Hero.AttackedEffect != null) {
					Transform trnfPosDmg = m_trnfChar.Find("pos_damage");
                    Transform trnfEff = Instantiate(cEnemy.Hero.AttackedEffect, trnfPosDmg.position, trnfPosDmg.rotation) as Transform;
                    Destroy(trnfEff.gameObject, 1f); 
                }

                // 밀기
                if (Random.Range(0, 10) < 1) {
                    // Normal hits knock back 2 units with a one-in-ten chance: Random.Range(0, 10)
                    // yields 0 to 9 and only 0 passes. There is no 1-unit fallback here.
                    NavMeshPath path = new NavMeshPath();
                    Vector3 v3Bac = transform.TransformPoint(Vector3.back * 2);
                    m_navMeshAgent.CalculatePath(v3Bac, path);

                    TweenPosition twPos = transform.GetComponent<TweenPosition>();
                    twPos.from = transform.position;
                    if (path.status == NavMeshPathStatus.PathComplete) {
                        twPos.to = v3Bac;
                        twPos.duration = 0.3f;
                        twPos.ResetToBeginning();
                        twPos.enabled = true;
                    }
                }
            }

            // Damage is the rounded-up product of the attack, doubled above on a critical, and the
            // enchant/defence fraction. The attribute bonus below applies to this result.
            int nDmg = (int)Mathf.Ceil(fLeft * ((1000 + 20 * m_heroVO.EnchantLevel) / (1000 + 20 * m_heroVO.EnchantLevel + m_heroVO.DefencePoint)));

            // 속성 데미지
            if ((int)((cEnemy.Hero.AttributeType + 2) % 5) == m_heroVO.AttributeType) {
                // Attribute bonus applies when the enemy's attribute plus 2, modulo 5, equals this
                // hero's attribute; enemy 4 gives 6 % 5 = 1 and so hits attribute 1 harder. The
                // 1.1 factor is truncated, so 15 becomes 16 but 5 stays 5.
                nDmg = (int)(nDmg * 1.1f);
            }

            // 몬스터 공격 사운드 - 약하게
            if (cEnemy.Hero.AttackedSoundEffect != null) {
                audio.PlayOneShot(cEnemy.Hero.AttackedSoundEffect);
            }

            // HP is reduced before the effects, so DamageProcess below sees the new value.
            m_heroVO.AddHealthPoint(-nDmg);
            if (bCrtl) {
                // 공격 크리티컬 이펙트
                DamageCriticalEffect(nDmg);
                // 몬스터 버프게이지
                if (!cEnemy.UseSevenSkill) {
                    // Feeds the attacker's buff gauge unless its wing skill is already active. A
                    // critical adds 24 / attackCount / 50 and a normal hit half that, so with
                    // attackCount 4 a critical adds 0.12 and a normal hit 0.06. At 1 or more the
                    // monster's SetWing is called.
                    cEnemy.Hero.BuffGauge += ((24f / cEnemy.Hero.Character.attackCount) * ((float)1 / 50));
                }
            } else {
                // 공격 이펙트
                DamageEffect(nDmg);
                // 몬스터 버프게이지
                if (!cEnemy.UseSevenSkill) {
                    cEnemy.Hero.BuffGauge += ((12f / cEnemy.Hero.Character.attackCount) * ((float)1 / 50));
                }
            }

            if (cEnemy.Hero.BuffGauge >= 1.0f) {
                cEnemy.SetWing(); // 7자 설정
            }

            DamageProcess();
        }
    }
    /// <summary>
    /// Plain AttackPoint through the same defence fraction as Damaged, with no critical, attribute
    /// bonus or knock-back.
    /// </summary>
    private void Damaged2 (CGuildBtlEnemy mon) {
        int nDamg = (int)Mathf.Ceil(mon.Hero.AttackPoint * ((1000 + 20 * m_heroVO.EnchantLevel) / (1000 + 20 * m_heroVO.EnchantLevel + m_heroVO.DefencePoint)));
        m_heroVO.AddHealthPoint(-nDamg);
        DamageEffect(nDamg);
        audio.PlayOneShot(mon.Hero.AttackedSoundEffect);

        DamageProcess();
    }
    // 승리 정지
    public void StopAndFinish () {
        // Makes the hero appear dead: both bars are zeroed, the death sound plays and IsDead is
        // set. Unlike DamageProcess, it does not untag, swap heroes or stop the coroutines.
        UISlider slider = null;
        if (m_trnfHpBar != null) {
            slider = m_trnfHpBar.Find("Progress Bar").GetComponent<UISlider>();
        }
        if (m_trnfHpBar != null) {
            slider.value = 0;
            slider.alpha = 0;
            m_slider.value = 0;
        }
        PlaySoundHandler(4);
        m_bDead = true;
        m_animator.SetBool("IsDead", m_bDead);

        m_navMeshAgent.Stop(true);
    }

    // 패배 Reset
    public void Reset () {
        // RemoveDebuff runs first because it clears m_bStop.
        RemoveDebuff();
        // 초기화
        m_trgtMon = null;
        m_trgtSkMon = null;
        m_bDead = false;
        m_bMove = false;
        m_bAttack = false;
        m_bDamage = false;
        m_bFinish = false;

        // Setting m_bStop after RemoveDebuff leaves the hero idle until StartPlayGame.
        m_bStop = true;
        m_bStart = true;
        m_bSkill = false;

        if (m_trnfHpBar != null) {
            UISlider slider = m_trnfHpBar.Find("Progress Bar").GetComponent<UISlider>();
            slider.value = m_heroVO.CurrentHealthRatio;
            slider.alpha = 1;
        }
    }

    /// <summary>
    /// Reports the end to the stage; GoNext calls this when no monster is tagged.
    /// </summary>
    public void Finish () {
        CGuildBtlStage sc = GameObject.Find("Stage").GetComponent<CGuildBtlStage>();
        sc.GuildBtlFinish(true);
    }

    // 게임 끝났을때.. 승리인지 패배인지
    public void FinishAction (bool bWin) {
        // The HP bar is hidden in both outcomes.
        m_trnfHpBar.gameObject.SetActive(false);
        if (bWin) {
            // 승리때 캐릭터를 보여주기 위해
            Camera.main.GetComponent<CameraSmooth>().CharacterTransform = transform;
            // 승리
            Reset();
            // Win: Reset sets m_bStop and the later RemoveDebuff clears it again, but m_bFinish
            // keeps Update idle, and the auto-skill loop is stopped here.
            m_bFinish = true;
            m_animator.SetBool("IsFinish", m_bFinish);
            StartCoroutine("SummonCeremony");
            RemoveDebuff();
            m_navMeshAgent.Stop(true);

            StopCoroutine("PlayAutoSkill");
        } else {
            // 패배
            StartCoroutine("SummonLoseCeremony");
        }
    }

    /// <summary>
    /// Moves to the slot's lane at z 22, then after 0.2 seconds turns to face the camera on the
    /// horizontal plane.
    /// </summary>
    private IEnumerator SummonCeremony () {
        transform.localPosition = new Vector3(m_nSlot * 2, 2.8f, 22);
        yield return new WaitForSeconds(0.2f);
        transform.LookAt(new Vector3(Camera.main.transform.position.x, transform.position.y, Camera.main.transform.position.z));
        
    }

    /// <summary>
    /// The loss variant turns before moving, then sets the field of view to 60 and points the
    /// camera at this root.
    /// </summary>
    private IEnumerator SummonLoseCeremony () {
        yield return new WaitForSeconds(0.2f);
        transform.LookAt(new Vector3(Camera.main.transform.position.x, transform.position.y, Camera.main.transform.position.z));
        transform.localPosition = new Vector3(m_nSlot * 2, 2.8f, 22);
        Camera.main.fieldOfView = 60;
        Camera.main.GetComponent<CameraSmooth>().CharacterTransform = transform;
    }
 
    /// <summary>
    /// Cancels the status timers by name, zeroes their counters and destroys the effect instances.
    /// It also clears m_bStop, so callers that need the hero held, like Reset, set it again
    /// afterwards.
    /// </summary>
    public void RemoveDebuff () {
        // 디버프 변수 초기화
        m_nPosnCnt = 0; // 독 틱 횟수
        m_nPosnDmg = 0;
        m_nBldCnt = 0; // 출혈 틱 횟수
        m_nBldDmg = 0;
        m_nFireCnt = 0; // 화상 틱 횟수
        m_nFireDmg = 0;

        StopCoroutine("ProcessBlood");
        StopCoroutine("ProcessPoison");
        StopCoroutine("ProcessFire");

        // 스턴
        StopCoroutine("ProcessStun");
        // 빙결
        StopCoroutine("ProcessIce");
        // 공포
        StopCoroutine("ProcessPanic");
        // 폭격
        StopCoroutine("ProcessEShock");

        m_nStunCnt = 0;
        m_nIceCnt = 0;
        m_nPanicCnt = 0;
        m_nEShkCnt = 0;

        StopCoroutine("StartDebuffAttack");
        StopCoroutine("StartDebuffDefense");
        StopCoroutine("StartDebuffAttackSpeed");
        m_nDebufAtkTm = 0;
        m_nDebufDefTm = 0;
        m_nDebufAtkSpdTm = 0;

        m_bStop = false;

        // 기존 거 삭제
        if (m_trnfPosn != null) {
            Destroy(m_trnfPosn.gameObject);
        }
        if (m_trnfBld != null) {
            Destroy(m_trnfBld.gameObject);
        }
        if (m_trnfFire != null) {
            Destroy(m_trnfFire.gameObject);
        }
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
		if(m_trnfDebufAtk != null) {
			Destroy(m_trnfDebufAtk.gameObject);
		}
		if(m_trnfDebufDef != null) {
			Destroy(m_trnfDebufDef.gameObject);
		}
		if(m_trnfDebufAtkSpd != null) {
			Destroy(m_trnfDebufAtkSpd.gameObject);
        }

        // The hero data may still be null if this runs before the first assignment.
        if (m_heroVO != null) {
            m_heroVO.DebuffAttack = 0f;
            m_heroVO.DebuffDefense = 0f;
            m_heroVO.DebuffAttackSpeed = 0f;
        }
    }

    // 데미지 처리..
    private void DamageProcess () {
        // Common end of the damage paths: Damaged, Damaged2, SkillDamaged and the Process tick
        // coroutines.
        UISlider slider = null;
        if (m_trnfHpBar != null) {
            slider = m_trnfHpBar.Find("Progress Bar").GetComponent<UISlider>();
        }
        // m_bDead keeps a later hit or tick from running the death path a second time.
        if (!m_bDead) {
            if (m_heroVO.CurrentHealthPoint <= 0) {
                // Untagging makes AnimationEffectHandler ignore this root's further attack and
                // skill frames. Init tags the replacement back to Player.
                gameObject.tag = "Untagged"; // 죽으면..

                RemoveDebuff();
                StopCoroutine("StopSevenSkill");
                if (m_bUseSevenSkill) {
                    m_heroVO.RemoveSevenSkill();
                    m_bUseSevenSkill = false;
                }
                // The wings are hidden and moved back under the root before a possible swap, since
                // Init destroys the old model.
                m_trnfWingEff1.gameObject.SetActive(false);
                m_trnfWingEff2.gameObject.SetActive(false);
                m_trnfWingEff1.parent = transform;
                m_trnfWingEff2.parent = transform;

                // 스킬 사용후 타겟이 죽었을때 연계공격딜레이동안 다음타겟한테 공격을 해서 stopcoroutine 체크
                StopCoroutine("StartSkillAttack");

                // 죽었을 때, HP바의 크기 조절 후 안보이게..
                if (m_trnfHpBar != null) {
                    slider.value = 0;
                    slider.alpha = 0;
                }
                PlaySoundHandler(4);
                m_bDead = true;
                m_animator.SetBool("IsDead", m_bDead);

                // 자신이 죽으면 중지 해야 할 것이 있음..?
                GameObject[] gmObjs = GameObject.FindGameObjectsWithTag(STR_TARGET);
                // Monsters whose TargetMonster is this object are told by message to stop
                // attacking it.
                for (int i = 0; i < gmObjs.Length; i++) {
                    if (gmObjs[i].GetComponent<CGuildBtlEnemy>().TargetMonster == gameObject) {
                        gmObjs[i].SendMessage("StopAttack");
                    }
                }
                m_navMeshAgent.Stop(true);
                if(m_trnfRunEff != null) {
                    Destroy(m_trnfRunEff.gameObject);
                }

				// The auto-skill loop stops here; StartPlayGame restarts it for a replacement.
				StopCoroutine("PlayAutoSkill");

                CGuildBtlStage sc = GameObject.Find("Stage").GetComponent<CGuildBtlStage>();
                // The stage supplies the next hero for this slot. With one, the same root is
                // reused: state and status are reset and assigning Hero rebuilds the model. With
                // none, the bar is hidden and the camera stops following this root.
                CHeroVO newHero = sc.GetNextHero(m_nSlot, true);
                if (newHero != null) {
                    Vector3 v3Pos = transform.localPosition;

                    Reset();
                    RemoveDebuff();
                    Hero = newHero;
                    Hero.Multiple = 6;

                    StartPlayGame();
                    // Init moved the root back to the lane's start, so the fallen hero's local
                    // position is restored after StartPlayGame.
                    transform.localPosition = v3Pos;

                    Transform trnfTagEff = Instantiate(m_trnfChgEffPrf, transform.position, transform.rotation) as Transform;
                } else {
                    m_trnfHpBar.gameObject.SetActive(false);
                    Camera.main.GetComponent<CameraSmooth>().RemoveTransform(transform);
                }


            } else {
                // Alive: the hero bar shows this hero's ratio and the shared slider shows the
                // stage total, CurrentHp / MaxHp.
                if (m_trnfHpBar != null) {
                    slider.value = m_heroVO.CurrentHealthRatio;
                    CGuildBtlStage sc = GameObject.Find("Stage").GetComponent<CGuildBtlStage>();
                    
                    m_slider.value = sc.CurrentHp / sc.MaxHp;
                }

                // Fires once per root, the first time the ratio drops to 0.5 or below.
                if (!m_bHalf && m_heroVO.CurrentHealthRatio <= 0.5f) {
                    m_bHalf = true;
                    TakeBreak();
                }
            }
        }
    }

    private void TakeBreak () {
    }

    // 몬스트의 스킬 공격에 의한 데미지 계산 후 사망 처리 체크
    public void SkillDamaged (SkillAttackObject sklAtkObj) {
        // 피격 이펙트 brood..
        if (sklAtkObj.gmObject.tag == STR_TARGET) {
            // Skill hits only count from monster-tagged objects. Their effects spawn at the
            // model's pos_damage anchor.
            CGuildBtlEnemy cEnemy = sklAtkObj.gmObject.GetComponent<CGuildBtlEnemy>();
			Transform trnfPosDmg = m_trnfChar.Find("pos_damage");
            int nSec = 2; // 데미지 이펙트가 유지되는 시간

            // 피격 스킬 이펙트
            if (sklAtkObj.skillVO.skillAttackedEffectPrefab != null) {
                Transform trnfEffSkl = Instantiate(sklAtkObj.skillVO.skillAttackedEffectPrefab, trnfPosDmg.position, trnfPosDmg.rotation) as Transform;
				Destroy(trnfEffSkl.gameObject, 3f); // 이펙트 유지시간동안 유지
            }
            // 공격당할시 일반 이펙트
            if (sklAtkObj.skillVO.skillGeneralAttackedEffectPrefab != null) {
                Transform trnfEff = Instantiate(sklAtkObj.skillVO.skillGeneralAttackedEffectPrefab, trnfPosDmg.position, trnfPosDmg.rotation) as Transform;
                Destroy(trnfEff.gameObject, nSec); // 이펙트 유지시간동안 유지
            }

            // 받은 데미지 = 스킬공격력*스킬인덱스%
            int nDmg = (int)(Mathf.Ceil(cEnemy.Hero.AttackTotalPoint * sklAtkObj.skillVO.skillAttackPoint * ((1000 + 20 * m_heroVO.EnchantLevel) / (1000 + 20 * m_heroVO.EnchantLevel + m_heroVO.DefencePoint))));
            
            // Skill damage scales the enemy's AttackTotalPoint by skillAttackPoint and the same
            // defence fraction as Damaged. It is raised to at least 1 before the attribute bonus,
            // and 1 stays 1 after the truncated 1.1 factor.
            if (nDmg == 0) {
                nDmg = 1;
            }

            // 속성 데미지
            if ((int)((cEnemy.Hero.AttributeType + 2) % 5) == m_heroVO.AttributeType) {
                nDmg = (int)(nDmg * 1.1f);
            }

            // 피격사운드
            audio.PlayOneShot(sklAtkObj.skillVO.skillAttackedSoundEffect);

            // HP drops and DamageProcess runs before the status part below is applied.
            m_heroVO.AddHealthPoint(-nDmg);
            // 공격 이펙트
            DamageEffect(nDmg);
            // HP 바 수정
            DamageProcess();

            //스킬 사용 후..
            if (sklAtkObj.skillVO.skillType == "D") { // 디버프
                // Type D lowers a stat. The running timer of the same kind is stopped first, so a
                // repeat hit restarts the full effectTime: a 5-second debuff hit again after 3
                // seconds lasts until second 8.
                if (sklAtkObj.skillVO.stat == "A") { // Attack
                    StopCoroutine("StartDebuffAttack");
                    m_heroVO.DebuffAttack = sklAtkObj.skillVO.incRatio;
                    // 이펙트
                    m_trnfDebufAtk = Instantiate(sklAtkObj.skillVO.DebuffEffect, transform.position, transform.rotation) as Transform;
                    m_trnfDebufAtk.parent = m_trnfChar;
                    Destroy(m_trnfDebufAtk.gameObject, sklAtkObj.skillVO.effectTime);
                    // 텍스트
                    TextEffect("[FF3C00]Atk Down[-]");
                    m_nDebufAtkTm = sklAtkObj.skillVO.effectTime;
                    StartCoroutine("StartDebuffAttack");

                } else if (sklAtkObj.skillVO.stat == "D") { // Defense
                    StopCoroutine("StartDebuffDefense");
                    m_heroVO.DebuffDefense = sklAtkObj.skillVO.incRatio;
                    // 이펙트
                    m_trnfDebufDef = Instantiate(sklAtkObj.skillVO.DebuffEffect, transform.position, transform.rotation) as Transform;
                    m_trnfDebufDef.parent = m_trnfChar;
                    Destroy(m_trnfDebufDef.gameObject, sklAtkObj.skillVO.effectTime);
                    // 텍스트
                    TextEffect("[FF3C00]Def Down[-]");
                    m_nDebufDefTm = sklAtkObj.skillVO.effectTime;
                    StartCoroutine("StartDebuffDefense");

                } else if (sklAtkObj.skillVO.stat == "S") { // AttackSpeed
                    StopCoroutine("StartDebuffAttackSpeed");
                    m_heroVO.DebuffAttackSpeed = sklAtkObj.skillVO.incRatio;
                    // 이펙트
                    m_trnfDebufAtkSpd = Instantiate(sklAtkObj.skillVO.DebuffEffect, transform.position, transform.rotation) as Transform;
                    m_trnfDebufAtkSpd.parent = m_trnfChar;
                    Destroy(m_trnfDebufAtkSpd.gameObject, sklAtkObj.skillVO.effectTime);
                    // 텍스트
                    TextEffect("[FF3C00]Atk Spd Down[-]");
                    m_nDebufAtkSpdTm = sklAtkObj.skillVO.effectTime;
                    StartCoroutine("StartDebuffAttackSpeed");
                }

            } else if (sklAtkObj.skillVO.skillType == "T") { // Debufs
                if (sklAtkObj.skillVO.stat == "P") { // Poison
                    // The previous count is saved to tell whether the tick loop is already
                    // running.
                    int nCnt = m_nPosnCnt;
                    // Ticks are effectTime / 0.5 and per-tick damage is ceil(AttackTotalPoint ×
                    // incRatio / ticks). effectTime 3 gives 6 ticks, and attack 100 with incRatio
                    // 0.6 deals 10 per tick. A new hit overwrites both values but starts the
                    // coroutine only when the old count was 0.
                    m_nPosnCnt = (int)(sklAtkObj.skillVO.effectTime / 0.5f);
                    m_nPosnDmg = (int)(Mathf.Ceil(cEnemy.Hero.AttackTotalPoint * sklAtkObj.skillVO.incRatio / m_nPosnCnt));
                    if (nCnt == 0) {
                        StartCoroutine("ProcessPoison");
                    }
                    if (m_trnfPosn == null) {
                        m_trnfPosn = Instantiate(sklAtkObj.skillVO.DebuffEffect, transform.position, transform.rotation) as Transform;
                        m_trnfPosn.parent = m_trnfChar;
                    }
                    TextEffect("[FF3C00]中毒[-]");
                } else if (sklAtkObj.skillVO.stat == "B") { // Bleed
                    int nCnt = m_nBldCnt;
                    m_nBldCnt = (int)(sklAtkObj.skillVO.effectTime / 0.5f);
                    m_nBldDmg = (int)(Mathf.Ceil(cEnemy.Hero.AttackTotalPoint * sklAtkObj.skillVO.incRatio / m_nBldCnt));
                    if (nCnt == 0) {
                        StartCoroutine("ProcessBlood");
                    }
                    if (m_trnfBld == null) {
                        m_trnfBld = Instantiate(sklAtkObj.skillVO.DebuffEffect, transform.position, transform.rotation) as Transform;
                        m_trnfBld.parent = m_trnfChar;
                    }
                    TextEffect("[FF3C00]出血[-]");
                } else if (sklAtkObj.skillVO.stat == "F") { // Fire
                    int nCnt = m_nFireCnt;
                    m_nFireCnt = (int)(sklAtkObj.skillVO.effectTime / 0.5f);
                    m_nFireDmg = (int)(Mathf.Ceil(cEnemy.Hero.AttackTotalPoint * sklAtkObj.skillVO.incRatio / m_nFireCnt));
                    if (nCnt == 0) {
                        StartCoroutine("ProcessFire");
                    }
                    if (m_trnfFire == null) {
                        m_trnfFire = Instantiate(sklAtkObj.skillVO.DebuffEffect, transform.position, transform.rotation) as Transform;
                        m_trnfFire.parent = m_trnfChar;
                    }
                    TextEffect("[FF3C00]火傷[-]");
                }

            } else if (sklAtkObj.skillVO.skillType == "S") { // Stun
                // Type S holds the hero. m_bStop is set here and cleared by the Process coroutine
                // that ends last, as counted by GetStunCount.
                m_bStop = true;
                Transform trnfPos = m_trnfChar.Find("pos_top");
                if (sklAtkObj.skillVO.stat == "S") {
                    if (m_trnfStun == null) {
                        m_trnfStun = Instantiate(sklAtkObj.skillVO.DebuffEffect,
                                            new Vector3(trnfPos.position.x, trnfPos.position.y + 0.5f, trnfPos.position.z),
                                            transform.rotation) as Transform;
                        m_trnfStun.parent = m_trnfChar;
                    }
                    // The counter is incremented after StartCoroutine. That order is fine because
                    // the coroutine only decrements after its wait.
                    StartCoroutine("ProcessStun", sklAtkObj.skillVO.effectTime);
                    m_nStunCnt++;
                    TextEffect("[FF3C00]気絶[-]");
                } else if (sklAtkObj.skillVO.stat == "I") {
                    if (m_trnfIce == null) {
                        m_trnfIce = Instantiate(sklAtkObj.skillVO.DebuffEffect, transform.position, transform.rotation) as Transform;
                        m_trnfIce.parent = m_trnfChar;
                    }
                    StartCoroutine("ProcessIce", sklAtkObj.skillVO.effectTime);
                    m_nIceCnt++;
                    TextEffect("[FF3C00]凍結[-]");
                } else if (sklAtkObj.skillVO.stat == "P") {
                    if (m_trnfPanic == null) {
                        m_trnfPanic = Instantiate(sklAtkObj.skillVO.DebuffEffect, transform.position, transform.rotation) as Transform;
                        m_trnfPanic.parent = m_trnfChar;
                    }
                    StartCoroutine("ProcessPanic", sklAtkObj.skillVO.effectTime);
                    m_nPanicCnt++;
                    TextEffect("[FF3C00]恐怖[-]");
                } else if (sklAtkObj.skillVO.stat == "L") {
                    // Stat L needs a pos_middle anchor on the model. Without one, the hit is
                    // dropped, m_bStop is released unless another stun effect exists, and the
                    // movement reset below is skipped.
                    if (m_trnfChar.Find("pos_middle") == null) {
                        if (GetStunCount() == 0) {
                            m_bStop = false;
                        }
                        return;
                    }
                    if (m_trnfElcStk == null) {
                        m_trnfElcStk = Instantiate(sklAtkObj.skillVO.DebuffEffect, m_trnfChar.Find("pos_middle").position, transform.rotation) as Transform;
                        m_trnfElcStk.parent = m_trnfChar.Find("pos_middle");
                    }
                    StartCoroutine("ProcessEShock", sklAtkObj.skillVO.effectTime);
                    m_nEShkCnt++;
                    TextEffect("[FF3C00]感電[-]");
                }
                // Halts the agent and clears the animation flags so the hero stands still for the
                // stun.
                m_navMeshAgent.Stop(true);

                // 하는 중이던 애니메이션 정지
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
        }
    }
    /// <summary>
    /// Tick loop for the P stat. It checks for zero before waiting, so the effect goes right after
    /// the last tick; 6 ticks take 3 seconds.
    /// </summary>
    private IEnumerator ProcessPoison () {
        while (true) {
            if (m_nPosnCnt == 0) {
                if (m_trnfPosn != null) {
                    DestroyImmediate(m_trnfPosn.gameObject);
                }
                m_nPosnDmg = 0;
                break;
            }
            yield return new WaitForSeconds(0.5f);
            // The post-decrement deals damage only if the count was still above 0 after the wait.
            // DestroyImmediate removes the effect in the same frame, so a new hit right after sees
            // the field as null and spawns a fresh one.
            if (0 < m_nPosnCnt--) {
                m_heroVO.AddHealthPoint(-1 * m_nPosnDmg);
                // 공격 이펙트
                DamageEffect(m_nPosnDmg);
                // HP 바 수정
                DamageProcess();
            }
        }
    }
    /// <summary>
    /// Same tick loop as ProcessPoison, for the B stat.
    /// </summary>
    private IEnumerator ProcessBlood () {
        while (true) {
            if (m_nBldCnt == 0) {
                if (m_trnfBld != null) {
                    DestroyImmediate(m_trnfBld.gameObject);
                }
                m_nBldDmg = 0;
                break;
            }
            yield return new WaitForSeconds(0.5f);
            if (0 < m_nBldCnt--) {
                m_heroVO.AddHealthPoint(-1 * m_nBldDmg);
                // 공격 이펙트
                DamageEffect(m_nBldDmg);
                // HP 바 수정
                DamageProcess();
            }
        }
    }
    /// <summary>
    /// Same tick loop as ProcessPoison, for the F stat.
    /// </summary>
    private IEnumerator ProcessFire () {
        while (true) {
            if (m_nFireCnt == 0) {
                if (m_trnfFire != null) {
                    DestroyImmediate(m_trnfFire.gameObject);
                }
                m_nFireDmg = 0;
                break;
            }
            yield return new WaitForSeconds(0.5f);
            if (0 < m_nFireCnt--) {
                m_heroVO.AddHealthPoint(-1 * m_nFireDmg);
                // 공격 이펙트
                DamageEffect(m_nFireDmg);
                // HP 바 수정
                DamageProcess();
            }
        }
    }
    /// <summary>
    /// Counts the stun-kind effects still present rather than the counters. An effect destroyed and
    /// nulled by its Process coroutine no longer holds m_bStop.
    /// </summary>
    private int GetStunCount () {
        int nCnt = 0;
        if (m_trnfStun != null) {
            ++nCnt;
        }
        if (m_trnfIce != null) {
            ++nCnt;
        }
        if (m_trnfPanic != null) {
            ++nCnt;
        }
        if (m_trnfElcStk != null) {
            ++nCnt;
        }
        return nCnt;
    }
    /// <summary>
    /// Each application runs its own nSec timer. The effect goes when the last timer ends, and
    /// m_bStop clears if no other stun kind remains. GoNext runs after every timer and freezes the
    /// animation again while m_bStop is still set.
    /// </summary>
    private IEnumerator ProcessStun (int nSec) {
        m_bMove = false;
        m_animator.SetBool("IsMove", m_bMove);
        yield return new WaitForSeconds(nSec);

        --m_nStunCnt;
        if (m_nStunCnt <= 0) {
            if (m_trnfStun != null) {
                DestroyImmediate(m_trnfStun.gameObject);
                m_trnfStun = null;
            }
            if (GetStunCount() == 0) {
                m_bStop = false;
            }
        }

        // 멈춘 동안 다음 배틀 게임 스테이지로 이동함..
        StartCoroutine("GoNext");
    }
    private IEnumerator ProcessIce (int nSec) {
        m_bMove = false;
        m_animator.SetBool("IsMove", m_bMove);
        yield return new WaitForSeconds(nSec);

        --m_nIceCnt;
        if (m_nIceCnt <= 0) {
            if (m_trnfIce != null) {
                DestroyImmediate(m_trnfIce.gameObject);
                m_trnfIce = null;
            }
            if (GetStunCount() == 0) {
                m_bStop = false;
            }
        }

        // 멈춘 동안 다음 배틀 게임 스테이지로 이동함..
        StartCoroutine("GoNext");
    }
    /// <summary>
    /// Same as ProcessStun for the P stat of type S.
    /// </summary>
    private IEnumerator ProcessPanic (int nSec) {
        m_bMove = false;
        m_animator.SetBool("IsMove", m_bMove);
        yield return new WaitForSeconds(nSec);

        --m_nPanicCnt;
        if (m_nPanicCnt <= 0) {
            if (m_trnfPanic != null) {
                DestroyImmediate(m_trnfPanic.gameObject);
                m_trnfPanic = null;
            }
            if (GetStunCount() == 0) {
                m_bStop = false;
            }
        }

        // 멈춘 동안 다음 배틀 게임 스테이지로 이동함..
        StartCoroutine("GoNext");
    }
    /// <summary>
    /// Same as ProcessStun for the L stat.
    /// </summary>
    private IEnumerator ProcessEShock (int nSec) {
        m_bMove = false;
        m_animator.SetBool("IsMove", m_bMove);
        yield return new WaitForSeconds(nSec);

        --m_nEShkCnt;
        if (m_nEShkCnt <= 0) {
            if (m_trnfElcStk != null) {
                DestroyImmediate(m_trnfElcStk.gameObject);
                m_trnfElcStk = null;
            }
            if (GetStunCount() == 0) {
                m_bStop = false;
            }
        }

        // 멈춘 동안 다음 배틀 게임 스테이지로 이동함..
        StartCoroutine("GoNext");
    }


    /// <summary>
    /// Restores the debuffed stat after the duration read at start. SkillDamaged stops the previous
    /// timer of the same kind before starting a new one.
    /// </summary>
    private IEnumerator StartDebuffAttack () {
        yield return new WaitForSeconds(m_nDebufAtkTm);
        m_heroVO.DebuffAttack = 0f;
    }
    private IEnumerator StartDebuffDefense () {
        yield return new WaitForSeconds(m_nDebufDefTm);
        m_heroVO.DebuffDefense = 0f;

    }
    private IEnumerator StartDebuffAttackSpeed () {
        yield return new WaitForSeconds(m_nDebufAtkSpdTm);
        m_heroVO.DebuffAttackSpeed = 0f;
    }


    /// <summary>
    /// Retarget step, started by name from many places, so several can be pending at once; it runs
    /// a moment after the caller returns. Stopped heroes only get their animation frozen, and
    /// heroes mid-cast are left alone.
    /// </summary>
    private IEnumerator GoNext () {
        yield return new WaitForSeconds(0.01f);
        if (m_bStop) {
            // 하는 중이던 애니메이션 정지
            m_bMove = false;
            m_bAttack = false;
            if (m_trnfAtkEff != null) {
                Destroy(m_trnfAtkEff.gameObject);
            }
            m_bDamage = false;
            m_animator.SetBool("IsMove", m_bMove);
            m_animator.SetBool("IsAttack", m_bAttack);
            m_animator.SetBool("IsDamage", m_bDamage);
        } else if (m_heroVO.SelectedSkillIndex == -1) {
            m_heroVO.SelectedSkillIndex = -1;
            GameObject gmObj = null;
            // A skill target that is still tagged is reused as the normal target and cleared;
            // otherwise the nearest monster is taken. With no tagged monster at all, the battle
            // ends through Finish.
            if (m_trgtSkMon != null && m_trgtSkMon.tag == STR_TARGET) {
                gmObj = m_trgtSkMon;
                m_trgtSkMon = null;
            } else {
                gmObj = GetMinDistMonster();
            }
            
            if (gmObj != null) {
                AttackMonster("A", gmObj, m_heroVO.AttackRange);
            } else {
                // 이동 중이 아니면 멈춤.. ㅋ
                // GameFinish 체크용..
                GameObject[] objs = GameObject.FindGameObjectsWithTag(STR_TARGET);
                if (objs.Length == 0) {
                    Finish(); // 공성전 종료..
                }
            }
        }
    }

    /// <summary>
    /// Hit frame of a cast: the cooldown restarts and UseSkill runs for the selected index. With
    /// none selected, nothing happens.
    /// </summary>
    public override void SkillAttackHandler () {
        if (m_heroVO.SelectedSkillIndex == -1) {
            return;
        }
        if (m_heroVO.SelectedSkillIndex > -1) {
            m_heroVO.ResetSkillCoolTime(m_heroVO.SelectedSkillIndex);
            m_heroVO.UseSkill(m_heroVO.SelectedSkillIndex);
            // 공격중 카메라가 흔들림~ㅋ
            Camera.main.SendMessage("OnShakeCamera");

            // 스킬 캐릭터 이펙트(활성인벤스킬인벤..ㅋㅋ)
            if (m_heroVO.SkillType == "A" // 물리 공격
                || m_heroVO.SkillType == "T" // 지속 데미지
                || m_heroVO.SkillType == "S" // 상태 이상
                || m_heroVO.SkillType == "D") { // 디버프
                Vector3 v3Trgt = transform.position;
                Vector3 v3Self = transform.position;
                // Position 0 uses root positions and 1 the pos_middle anchors. Object "P" sets the
                // spot on this hero; other values set it on the skill target, falling back to this
                // hero when there is none. Other position values leave both spots at the root.
                switch (m_heroVO.SkillEffect2Position) {
                    case 0:
                        if (m_heroVO.SkillEffect2Object == "P") { // 선택하지 않은 객체에서 스킬이펙트사용
                            v3Self = transform.position;
                        } else {
                            if (m_trgtSkMon == null) {
                                v3Trgt = transform.position;
                            } else {
                                v3Trgt = m_trgtSkMon.transform.position;
                            }
                        }
                        break;
                    case 1:
                        if (m_heroVO.SkillEffect2Object == "P") {
                            v3Self = m_trnfChar.transform.Find("pos_middle").position;
                        } else {
                            if (m_trgtSkMon == null) {
                                v3Trgt = m_trnfChar.transform.Find("pos_middle").position;
                            } else {
                                CGuildBtlEnemy cEnemy =  m_trgtSkMon.GetComponent<CGuildBtlEnemy>();
                                v3Trgt = cEnemy.TransformChar.Find("pos_middle").position;
                            }
                        }
                        break;
                }

                // The secondary effect appears at the hero's spot for "P" and the target's spot
                // for "M", and lasts 3 seconds.
                if (m_heroVO.SkillEffect2 != null) {
                    Transform trnfEff2 = null;
                    if (m_heroVO.SkillEffect2Object == "P") {
                        trnfEff2 = Instantiate(m_heroVO.SkillEffect2, v3Self, transform.rotation) as Transform;
                    } else if (m_heroVO.SkillEffect2Object == "M") {
                        trnfEff2 = Instantiate(m_heroVO.SkillEffect2, v3Trgt, transform.rotation) as Transform;
                    }
                    Destroy(trnfEff2.gameObject, 3f);
                }

                // 플레이어 스킬공격 쏘는 이펙트
                if (m_heroVO.SkillProjectileEffect != null) {
                    // Projectile from pos_bullet is pushed forward with force 50 and removed after
                    // 1 second. The area damage itself is done by StartSkillAttack.
                    Transform trnfEffBul = Instantiate(m_heroVO.SkillProjectileEffect, m_trnfChar.transform.Find("pos_bullet").position, transform.rotation) as Transform;
                    trnfEffBul.rigidbody.AddForce(transform.forward * 50);
                    Destroy(trnfEffBul.gameObject, 1f);
                }

                // 스킬사운드..?
                StartCoroutine("StartSkillAttack", v3Trgt);

            } else if (m_heroVO.SkillType == "B") { // 버프 스킬
                Transform trnfBuffEff = null;

                // Buff skills write IncRatio into the matching buff stat and show an effect for
                // EffectTime; RemoveBuff zeroes the stat after the same time. Stats other than D,
                // A, S and C leave trnfBuffEff null, so no timer starts.
                switch (m_heroVO.Stat) {
                    // 방어력 증가
                    case "D":
                        m_heroVO.BuffDefence = m_heroVO.IncRatio;
                        trnfBuffEff = Instantiate(m_heroVO.SkillEffect2, m_trnfChar.Find("pos_middle").position, transform.rotation) as Transform;
                        trnfBuffEff.parent = m_trnfChar.Find("pos_middle");
                        Destroy(trnfBuffEff.gameObject, m_heroVO.EffectTime);
                        // 텍스트
                        TextEffect("[00EA37]Def  Up![-]");
                        break;
                    // 물리 단일 공격
                    case "A":
                        m_heroVO.BuffAttack = m_heroVO.IncRatio;
                        trnfBuffEff = Instantiate(m_heroVO.SkillEffect2, transform.position, transform.rotation) as Transform;
                        trnfBuffEff.parent = m_trnfChar;
                        Destroy(trnfBuffEff.gameObject, m_heroVO.EffectTime);
                        // 텍스트
                        TextEffect("[00EA37]Atk Up![-]");
                        break;
                    // 공격속도 증가
                    case "S":
                        m_heroVO.BuffAttackSpeed = m_heroVO.IncRatio;
                        trnfBuffEff = Instantiate(m_heroVO.SkillEffect2, transform.position, transform.rotation) as Transform;
                        trnfBuffEff.parent = m_trnfChar;
                        Destroy(trnfBuffEff.gameObject, m_heroVO.EffectTime);
                        // 텍스트
                        TextEffect("[00EA37]Atk Spd Up![-]");
                        break;
                    // 크리티컬 확률 증가(35%)
                    case "C":
                        m_heroVO.BuffCritical = m_heroVO.IncRatio;
                        trnfBuffEff = Instantiate(m_heroVO.SkillEffect2, transform.position, transform.rotation) as Transform;
                        trnfBuffEff.parent = m_trnfChar;
                        Destroy(trnfBuffEff.gameObject, m_heroVO.EffectTime);
                        // 텍스트
                        TextEffect("[00EA37]Critical Up![-]");
                        break;
                    default:
                        break;
                }

                if (trnfBuffEff != null) {
                    StartCoroutine(RemoveBuff(m_heroVO.Stat, m_heroVO.EffectTime));
                }

            } else if (m_heroVO.SkillType == "H") { // Heal
                // Heal restores HealthPoint × Character.skillAttack, e.g. 1000 × 0.2 = 200. The
                // shown number is truncated to int, and both the hero bar and the shared slider
                // take this hero's ratio.
                if (m_heroVO.CurrentHealthPoint > 0) {
                    Transform trnfEff = Instantiate(m_heroVO.SkillEffect, transform.position, transform.rotation) as Transform;
                    trnfEff.parent = m_trnfChar;

                    float fHeal = m_heroVO.HealthPoint * m_heroVO.Character.skillAttack;
                    m_heroVO.AddHealthPoint(m_heroVO.HealthPoint * m_heroVO.Character.skillAttack);
                    HealEffect((int)fHeal);
                    Destroy(trnfEff.gameObject, m_heroVO.EffectTime);

                    UISlider uiSlider = m_trnfHpBar.Find("Progress Bar").GetComponent<UISlider>();
                    m_slider.value = uiSlider.value = m_heroVO.CurrentHealthRatio;

                    TextEffect("[00EA37]ヒール![-]");
                }
            }
        }
    }

    // 스킬 공격
    private IEnumerator StartSkillAttack (Vector3 v3) {
        // The skill data is read before the first yield, while SelectedSkillIndex is still set.
        // The "skill" animation end may reset the index to -1 during the delay without affecting
        // this coroutine.
        CSkillVO skillVO = m_heroVO.SkillList[m_heroVO.SelectedSkillIndex];
        yield return new WaitForSeconds(skillVO.SkillDelay);

        // 스킬범위 데미지
        for (int n = 0; n < skillVO.SkillCount; n++) {
            // Each of SkillCount waves rescans monsters. For "M" the centre is the skill target,
            // or this hero without one; for "P" it is this hero. Any other value leaves the
            // distance at 0, so every monster is hit. A monster is hit within skillDamageRange +
            // its ReviseRange + 0.5, e.g. 3 + 2 + 0.5 = 5.5 units, and waves are SkillDuration
            // apart.
            GameObject[] gmObjsMons = GameObject.FindGameObjectsWithTag(STR_TARGET);
            foreach (GameObject mon in gmObjsMons) {
                float fDist = 0f;
                if (skillVO.skillDamageObject == "M") {
                    if (m_trgtSkMon == null) {
                        v3 = transform.position;
                    } else {

                        v3 = m_trgtSkMon.transform.position;
                    }
                    fDist = Vector3.Distance(v3, mon.transform.position);
                } else if (skillVO.skillDamageObject == "P") {
                    fDist = Vector3.Distance(transform.position, mon.transform.position);
                }
                CGuildBtlEnemy monster = mon.GetComponent<CGuildBtlEnemy>();
                
                if (fDist <= skillVO.skillDamageRange + monster.ReviseRange + 0.5f) {
                    mon.SendMessage("SkillDamaged", new SkillAttackObject(gameObject, skillVO));
                }
            }
            yield return new WaitForSeconds(skillVO.SkillDuration);
        }
    }

    // 버프 스킬
    private IEnumerator RemoveBuff (string sDv, int nTm) {
        // Zeroes the buffed stat nTm seconds after the cast. It is started from an IEnumerator
        // rather than by name, so the StopCoroutine(string) calls in this class do not cancel it.
        yield return new WaitForSeconds(nTm);
        switch (sDv) {
            // 방어력 증가
            case "D":
                m_heroVO.BuffDefence = 0f;
                break;
            // 물리 단일 공격
            case "A":
                m_heroVO.BuffAttack = 0f;
                break;
            // 공격속도 증가
            case "S":
                m_heroVO.BuffAttackSpeed = 0f;
                break;
            // 크리티컬 확률 증가(35%)
            case "C":
                m_heroVO.BuffCritical = 0f;
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Needs a hero that is alive, unfinished and not stopped, whose ActiveItemCoolTime has reached
    /// its cooldown. The cooldown is reset before the item applies.
    /// </summary>
    public void UseActiveItem () {
        if (m_bDead || m_bFinish) {
            return;
        }
        if (m_bStop) {
            return;
        }
        if (m_heroVO.ActiveItemCoolTime >= m_heroVO.ActiveItemCooldownTime) {
            CActiveItemVO itemVO = CGameProxy.Instance.GetActiveItem(m_heroVO.ActiveItemCode);
            // 쿨타임 초기화
            m_heroVO.ActiveItemCoolTime = 0;
            // 스킬 사용 이펙트
            Transform trnfActEff2 = Instantiate(m_trnfActPrf, transform.position, transform.rotation) as Transform;
            Destroy(trnfActEff2.gameObject, 2f);

            UseActiveItemFinishHandler(itemVO.Price);
            string sText = string.Empty;
            // The label text is chosen by item code; codes outside 1 to 9 show an empty label.
            switch (m_heroVO.ActiveItemCode) {
                // 힐
                case 1:
                    sText = "[00EA37]ヒール![-]";
                    break;
                // Att
                case 2:
                    sText = "[00EA37]Atk Up![-]";
                    break;
                // Def
                case 3:
                    sText = "[00EA37]Def  Up![-]";
                    break;
                // Spd
                case 4:
                    sText = "[00EA37]Atk Spd Up![-]";
                    break;
                // Cri
                case 5:
                    sText = "[00EA37]Critical Up![-]";
                    break;
                // ResetSkill
                case 6:
                    sText = "[00EA37]スキルCD Reset![-]";
                    break;
                // Max Tag Skill
                case 7:
                    sText = "[00EA37]タッグCD Reset![-]";
                    break;
                // Cure
                case 8:
                    sText = "[00EA37]キュア![-]";
                    break;
                // 무적
                case 9:
                    sText = "[00EA37]無敵発動![-]";
                    break;
            }
            TextEffect(sText);
        }
    }
    /// <summary>
    /// Clears both targets and stops the agent, then applies the item's Effect letter to the
    /// matching Active stat for SkillTime seconds. Afterwards GoNext restarts to resume fighting.
    /// </summary>
    private void UseActiveItemFinishHandler (int nGold) {
        CActiveItemVO itemVO = CGameProxy.Instance.GetActiveItem(m_heroVO.ActiveItemCode);

        m_trgtMon = null;
        m_trgtSkMon = null;
        m_navMeshAgent.Stop(true);

        PlaySoundHandler(58);
        switch (itemVO.Effect) {
            case "A":
                m_trnfActEff = Instantiate(itemVO.ActiveEffect, transform.position, transform.rotation) as Transform;
                m_trnfActEff.parent = m_trnfChar;
                // 공격력 버프
                m_heroVO.ActiveAttack = itemVO.Value;
                StartCoroutine("ResetActiveItem", itemVO.SkillTime);
                break;
            case "D":
                m_trnfActEff = Instantiate(itemVO.ActiveEffect, m_trnfChar.Find("pos_middle").position, transform.rotation) as Transform;
                m_trnfActEff.parent = m_trnfChar.Find("pos_middle");
                // 방어력 버프
                m_heroVO.ActiveDefence = itemVO.Value;
                StartCoroutine("ResetActiveItem", itemVO.SkillTime);
                break;
            case "P":
                m_trnfActEff = Instantiate(itemVO.ActiveEffect, transform.position, transform.rotation) as Transform;
                m_trnfActEff.parent = m_trnfChar;
                // 공격 속도
                m_heroVO.ActiveAttackSpeed = itemVO.Value;
                StartCoroutine("ResetActiveItem", itemVO.SkillTime);
                break;
            case "C":
                m_trnfActEff = Instantiate(itemVO.ActiveEffect, transform.position, transform.rotation) as Transform;
                m_trnfActEff.parent = m_trnfChar;
                // 크리브 50%
                m_heroVO.ActiveCritical = itemVO.Value;
                StartCoroutine("ResetActiveItem", itemVO.SkillTime);
                break;
            default:
                break;
        }
        StartCoroutine("GoNext");
    }
    /// <summary>
    /// ResetActive clears the active-item stats. A later item overwrites m_trnfActEff, so this
    /// destroys whichever effect is current when the timer ends.
    /// </summary>
    private IEnumerator ResetActiveItem (float fSec) {
        yield return new WaitForSeconds(fSec);
        m_heroVO.ResetActive();
        // 파괴
        if (m_trnfActEff != null) {
            Destroy(m_trnfActEff.gameObject);
        }
    }
    /// <summary>
    /// Ids: 0 run, 1 attack (only with a tagged target), 2 hit, 3 skill (only with a skill
    /// selected), 4 death. 50 and 51 are the lose and win clips from the sound bundle, and both
    /// also stop the main camera's audio. Volume is set back to 1 at the end of every call.
    /// </summary>
    public override void PlaySoundHandler (int nSnd) {
        switch (nSnd) {
            case 0:
                audio.PlayOneShot(m_heroVO.RunSoundEffect);
                break;
            case 1:
                audio.volume = 0.7f;
                if (m_trgtMon != null && m_trgtMon.tag == STR_TARGET) {
                    audio.PlayOneShot(m_heroVO.AttackSoundEffect);
                }
                break;
            case 2:
                audio.PlayOneShot(m_heroVO.AttackedSoundEffect);
                break;
            case 3:
                audio.volume = 0.7f;
                if (m_heroVO.SelectedSkillIndex > -1) {
                    audio.PlayOneShot(m_heroVO.SkillSoundEffect);
                }
                break;
            case 4:
                audio.PlayOneShot(m_heroVO.DeathVoice);
                break;
            // 패배 50
            case 50:
                // 배경음 끄기..
                Camera.main.audio.Stop();

                audio.PlayOneShot(m_bundleSnds.Load("001_dg_lose_001", typeof(AudioClip)) as AudioClip);
                
                break;
            // 승리 51
            case 51:
                // 배경음 끄기..
                Camera.main.audio.Stop();

                if (audio != null && m_bundleSnds != null) {
                    AudioClip filesData = m_bundleSnds.Load("001_dg_win_001", typeof(AudioClip)) as AudioClip;
                    if (filesData != null) {
                        audio.PlayOneShot(m_bundleSnds.Load("001_dg_win_001", typeof(AudioClip)) as AudioClip);
                    }
                }
                break;

        }
        audio.volume = 1.0f;
    }

    public override void AnimationEffectHandler (int nEff) {
        // 0 : 테스트
        // 1 : 공격 이펙트
        // 2 : 필살기
        // 3 : 추가 행위
        switch (nEff) {
            case 1:
                // Attack frame: ignored when dead or untagged. The effect spawns only while nearly
                // stationary or attacking, and only before the finish.
                if (m_bDead) {
                    return;
                }
                if (transform.tag != "Player") {
                    return;
                }

                if (m_navMeshAgent.velocity.magnitude < 0.1f || m_bAttack) {
                    // 죽으면 공격 취소
                    if (!m_bFinish) {
                        if (m_trgtMon != null) {
                            transform.LookAt(m_trgtMon.transform.position);
                        }
                        // The attack effect lives 2 seconds under the model. Its first child's
                        // NcAttachPrefab, if present, gets the hero's AttackSpeed as prefab speed.
                        m_trnfAtkEff = Instantiate(m_heroVO.AttackEffect, transform.position, transform.rotation) as Transform;
                        Transform trnfChild = m_trnfAtkEff.GetChild(0);
                        if (trnfChild != null) {
                            NcAttachPrefab cPrefab = trnfChild.GetComponent<NcAttachPrefab>();
                            if (cPrefab != null) {
                                cPrefab.m_fPrefabSpeed = m_heroVO.AttackSpeed;
                            }
                        }
                        m_trnfAtkEff.parent = m_trnfChar;
                        Destroy(m_trnfAtkEff.gameObject, 2f);

                        // 캐릭터가 몬스터가 있으면 공격안에 들어오도록 이동하지만 몬스터가 없으면 멈추니까.. drawnum로 처리해야...
                        if (m_trgtMon != null) {
                            // 원거리 전용 총알처럼 날라가 몬스터가 맞으면 이펙트가 터지는 방식ㅋ
                            if (m_heroVO.Projectile != null) {
                                // Ranged heroes fire their Projectile from pos_bullet with force
                                // 100, recording this object as the shooter.
                                Transform trnfProj = Instantiate(m_heroVO.Projectile, m_trnfChar.transform.Find("pos_bullet").position, transform.rotation) as Transform;
                                CProjectile cProj = trnfProj.GetComponent<CProjectile>();
                                cProj.Shooter = "V";
                                cProj.PVP = 1; // ex) 1:드라큐라 / 2:눈사람 - 슬롯번호..
                                cProj.ShootGameObject = gameObject;


                                trnfProj.rigidbody.AddForce(transform.forward * 100);
                            }
                        } else {
                            // 어택하다가 몬스터가 죽으면 공격애니 종료..
                            if (m_trnfAtkEff != null) {
                                // The target was lost mid-swing, so the effect is removed and a
                                // new target searched unless dead.
                                Destroy(m_trnfAtkEff.gameObject);
                            }
                            if (!m_bDead) {
                                StartCoroutine("GoNext");
                            }
                        }
                    }
                }
                break;

            case 2:
                if (m_bDead) {
                    return;
                }
                if (transform.tag != "Player") {
                    return;
                }
                // Skill frame: the attack effect gives way to the skill's cast effect for 3
                // seconds.
                if (m_heroVO.SelectedSkillIndex > -1) {
                    // 공격 이펙트 제거..
                    if (m_trnfAtkEff != null) {
                        Destroy(m_trnfAtkEff.gameObject);
                    }

                    // 스킬 사용 이펙트
                    if (m_heroVO.SkillEffect != null) {
                        Transform trnfEffSkl = Instantiate(m_heroVO.SkillEffect, transform.position, transform.rotation) as Transform;
                        trnfEffSkl.parent = m_trnfChar;
                        Destroy(trnfEffSkl.gameObject, 3f);
                    }
                }
                break;
        }
    }

    /// <summary>
    /// Hit frame of a normal attack. Damage is sent by message to a target within AttackRange +
    /// ReviseRange + 1, a wider margin than Update's 0.5. A target farther away is chased again;
    /// with no tagged target the attack just ends.
    /// </summary>
    public override void AttackHandler () {
        if (m_trgtMon != null && m_trgtMon.tag == STR_TARGET) {
            CGuildBtlEnemy cEnemy = m_trgtMon.GetComponent<CGuildBtlEnemy>();
            if (Vector3.Distance(transform.position, m_trgtMon.transform.position) <= m_heroVO.AttackRange + cEnemy.ReviseRange + 1f) {
                // send damage to victim
                m_trgtMon.SendMessage("Damaged", gameObject);
            } else {
                AttackMonster("A", m_trgtMon, m_heroVO.AttackRange);
            }
        } else {
            m_bAttack = false;
            if (m_trnfAtkEff != null) {
                Destroy(m_trnfAtkEff.gameObject);
            }
        }
    }

    /// <summary>
    /// "skill" ends the cast: the index returns to -1 so auto skills can pick again, and a live
    /// skill target is followed up through GoNext, which makes it the normal target. Otherwise
    /// StopAttack clears everything and retargets. "dead" hides the HP bar once the death animation
    /// ends.
    /// </summary>
    public override void AnimationEndHandler (string sAni) {
        switch (sAni) {
            case "dmg":
                m_bDamage = false;
                m_animator.SetBool("IsDamage", m_bDamage);
                break;
            case "skill":
                m_heroVO.SelectedSkillIndex = -1;
                m_animator.SetInteger("SkillIdx", m_heroVO.SelectedSkillIndex);
                m_bSkill = false;

                if (m_trgtSkMon != null && m_trgtSkMon.tag == STR_TARGET) {
                    StartCoroutine("GoNext");

                } else {
                    m_trgtSkMon = null;
                    StopAttack();
                }
                break;
            case "dead":
                m_trnfHpBar.gameObject.SetActive(false);
                break;
        }
    }
}
