/*
 * Drives the player's hero in the tutorial stage. It spawns the active hero's model under this
 * object, moves it with a NavMeshAgent, picks and chases monster targets, and turns animation
 * events into damage, effects and sounds. Three heroes from the tutorial list form one party:
 * Start builds the portrait and skill buttons, and ChangeCharacter swaps in another hero with its
 * model and buttons, while benched heroes heal during a 30-second window. Each frame, Update first
 * settles movement against the current skill or attack target, then refreshes the skill and
 * portrait cooldowns. Several steps call back into the stage controller once its tutorial Step
 * reaches a set value.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using MobbloGameLib;

/// <summary>
/// Player character for the tutorial stage, derived from CCharacter, whose attack, effect, sound,
/// animation-end and skill callbacks it overrides. It needs a NavMeshAgent and an AudioSource on
/// the same object, plus scene objects named "UI Root" and "Stage", and "GameController" for the
/// win and lose sounds.
/// </summary>
public class CTutoPlayer : CCharacter
{
    private const float STOP_GAP = 0.0f;

    /// <summary>
    /// Root of the NGUI hierarchy, found in Awake; every panel, button, portrait and label below is
    /// looked up by path from here.
    /// </summary>
    private Transform m_trnfUIRoot;

    /// <summary>
    /// Instance of the active hero's model, parented to this object and replaced whenever the hero
    /// changes. Its child markers "pos_top", "pos_middle", "pos_bullet" and "pos_damage" anchor
    /// bars, text, projectiles and effects.
    /// </summary>
    private Transform m_trnfChar;

    /// <summary>
    /// World-space HP bar created once in Start and kept across hero changes; later code only moves
    /// it and sets its slider value.
    /// </summary>
    private Transform m_trnfHpBar;

    /// <summary>
    /// Prefabs loaded in Start from the effects bundle; every use instantiates a fresh copy.
    /// </summary>
    private Transform m_trnfHpBarPrf;
    private Transform m_trnfRunEffPrf;
    private Transform m_trnfTargetPointerPrf;
    private Transform m_trnfMonSelPrf;
    private Transform m_trnfDmgPrf;
    private Transform m_trnfTxtPrf;
    private Transform m_trnfDebffEff;
    private Transform m_trnfFvrEffPrf;
    private Transform m_trnfActPrf;
    private Transform m_trnfHealPrf;
    private Transform m_trnfCrtPrf;
    private Transform m_trnfOnePrf;
    private Transform m_trnfCrtTxtPrf;

    /// <summary>
    /// Clips loaded in Start from the sounds bundle and played by PlaySoundHandler codes 52 to 62.
    /// </summary>
    private AudioClip m_auCharChg;
    private AudioClip m_auReviv;
    private AudioClip m_auCrt;
    private AudioClip m_auLvlUp;
    private AudioClip m_auHrry;
    private AudioClip m_auHpDn;
    private AudioClip m_auGetGold;
	private AudioClip m_auPrtOpen;
    private AudioClip m_auWarn;
    private AudioClip m_auActive;
    private AudioClip m_auSmmn;

    /// <summary>
    /// Live instances rather than prefabs: the run trail, the move-destination marker, the
    /// selection marker above the target, the floating buff or heal text, and the current attack
    /// effect. Each is checked for null before it is reused or destroyed.
    /// </summary>
    private Transform m_trnfRunEff;
    private Transform m_trnfTargetPointer;
    private Transform m_trnfMonSel;
    private Transform m_trnfTxt;
    private Transform m_trnfAtkEff;
    private Transform m_trnfDanger;
    private Transform m_trnfAtkBtn;

    /// <summary>
    /// Normal attack target. Anywhere it is read, a target whose tag is no longer "Monster" counts
    /// as no target.
    /// </summary>
    private GameObject m_trgtMon;
    /// <summary>
    /// Copy of the skill target taken when the skill fires, so StartSkillAttack keeps its damage
    /// center even after m_trgtSkMon has been cleared.
    /// </summary>
    private GameObject m_trgtSkMon2;
    /// <summary>
    /// Target chosen for an aimed skill by UseSkillHandler; while set and tagged "Monster", Update
    /// steers toward it ahead of m_trgtMon.
    /// </summary>
    private GameObject m_trgtSkMon;

    private Vector3 m_v3TargetPoint;

    /// <summary>
    /// The three party heroes in tutorial-list order; CurrentHeroIndex, SecondHeroIndex and
    /// ThirdHeroIndex index into this array.
    /// </summary>
    CHeroVO[] m_arrHero = new CHeroVO[3];
    /// <summary>
    /// Active hero. It is always one of the entries of m_arrHero, which GetCurrentCharacterIndex
    /// relies on when it compares references.
    /// </summary>
    private CHeroVO m_hero;

    private bool m_bReady = true;

    private bool m_bMove;
    public bool IsMove
    {
        get { return m_bMove; }
        set { m_bMove = value; }
    }
    private bool m_bAttack;
    public bool IsAttack
    {
        get { return m_bAttack; }
        // Clearing the flag also removes a still-playing attack effect, so it does not linger once
        // the attack stops.
        set
        {
            m_bAttack = value;

            if (!m_bAttack && m_trnfAtkEff != null)
            {
                Destroy(m_trnfAtkEff.gameObject);
            }
        }
    }
    private bool m_bDead;
    private bool m_bDamage;
    private bool m_bFinish;
    /// <summary>
    /// Set when Update requests a skill animation and cleared by AnimationEndHandler("skill"), so
    /// the in-place cast path requests it only once.
    /// </summary>
    private bool m_bSkill;
    private bool m_bStop;

	//Animator component
	private Animator m_animator;

    private AssetBundle m_bundleEffs;
    private AssetBundle m_bundleSnds;

    /// <summary>
    /// Tutorial driver on the "Stage" object. ProcessTutorial is called from StartTutorial, at
    /// steps 8, 15 and 21, and on entering a Warp trigger; FinishMission is called at step 5.
    /// </summary>
    private CTutoStageController m_stgCtrl;

    private NavMeshAgent m_navMeshAgent;

    /// <summary>
    /// Large combined button; DisplayOneButton shows the next queued skill on it, or the attack
    /// sprite when nothing is queued.
    /// </summary>
    private UIButton m_uiOnButton;

    private AssetBundle m_bundleUIChar;

    /// <summary>
    /// Portrait slots: index 0 is the active hero, 1 and 2 are the benched ones. Each slot's name
    /// is "CharN:HeroNo", and the part after ':' is parsed back to find which hero the slot shows.
    /// </summary>
    private List<Transform> m_charImgList = new List<Transform>();
    /// <summary>
    /// Skill buttons shown for the active hero in skill-list order, so index i lines up with
    /// SkillList[i] and with the hero's cooldown getters.
    /// </summary>
    private List<Transform> m_charSkillList = new List<Transform>();

    public CHeroVO Hero
    {
        get { return m_hero; }
    }
    public float Hp
    {
        get { return m_hero.CurrentHealthPoint; }
    }
    public float Ap
    {
        get { return m_hero.AttackPoint; }
    }
    public GameObject TargetMonster
    {
        get { return m_trgtMon; }
        // The value must not be null, since the setter reads its position. Each set destroys the
        // old selection marker and creates a new one one unit above the target.
        set
        {
            m_trgtMon = value;

            if (m_trnfMonSel != null)
            {
                Destroy(m_trnfMonSel.gameObject);
            }

            m_trnfMonSel = Instantiate(m_trnfMonSelPrf, new Vector3(m_trgtMon.transform.position.x, m_trgtMon.transform.position.y + 1.0f, m_trgtMon.transform.position.z), Quaternion.identity) as Transform;
        }
    }

	/// <summary>
	/// Copies exactly three heroes from the tutorial list; Start needs all three entries filled
	/// before it runs.
	/// </summary>
	void Awake()
	{
        m_arrHero[0] = CGameProxy.Instance.TutorialHeroList[0];
        m_arrHero[1] = CGameProxy.Instance.TutorialHeroList[1];
        m_arrHero[2] = CGameProxy.Instance.TutorialHeroList[2];

        m_trnfUIRoot = GameObject.Find("UI Root").transform;
	}

	// Use this for initialization
	void Start () 
    {
		// A SOUND setting of "N" disables this object's AudioSource, which silences every clip
		// PlaySoundHandler plays through it.
		if(CGameProxy.Instance.SOUND == "N")
		{
			audio.enabled = false;
		}

        // Load assets for effects
        m_bundleEffs = CGameProxy.Instance.GetAssetBundle("Effects001.unity3d");

        m_trnfRunEffPrf = m_bundleEffs.Load("rpmfx_run", typeof(Transform)) as Transform;
        m_trnfTargetPointerPrf = m_bundleEffs.Load("rpmfx_crystal_point", typeof(Transform)) as Transform;
        m_trnfMonSelPrf = m_bundleEffs.Load("rpmfx_target_mob", typeof(Transform)) as Transform;

        m_trnfHpBarPrf = m_bundleEffs.Load("HpBarGreen", typeof(Transform)) as Transform;
        m_trnfDmgPrf = m_bundleEffs.Load("DmgPlayer", typeof(Transform)) as Transform;
        m_trnfTxtPrf = m_bundleEffs.Load("DmgText", typeof(Transform)) as Transform;
        m_trnfDebffEff = m_bundleEffs.Load("rpmfx_debuff_stun", typeof(Transform)) as Transform;
        m_trnfFvrEffPrf = m_bundleEffs.Load("rpmfx_buff_treasure01", typeof(Transform)) as Transform;

        m_trnfActPrf = m_bundleEffs.Load("rpmfx_active_cast", typeof(Transform)) as Transform;
        m_trnfHealPrf = m_bundleEffs.Load("DmgHeal", typeof(Transform)) as Transform;
        m_trnfCrtPrf = m_bundleEffs.Load("GameCrt_FX_fire", typeof(Transform)) as Transform;
        m_trnfOnePrf = m_bundleEffs.Load("main_sk_fx_fire", typeof(Transform)) as Transform;
        m_trnfCrtTxtPrf = m_bundleEffs.Load("TxtCritical", typeof(Transform)) as Transform;

        // Load sound asset
        m_bundleSnds = CGameProxy.Instance.GetAssetBundle("Sounds001.unity3d");
        m_auCharChg = m_bundleSnds.Load("effect_01_change", typeof(AudioClip)) as AudioClip;
        m_auReviv = m_bundleSnds.Load("001_dg_countinue_001", typeof(AudioClip)) as AudioClip;
        m_auCrt = m_bundleSnds.Load("001_dg_critical_001", typeof(AudioClip)) as AudioClip;
        m_auLvlUp = m_bundleSnds.Load("001_dg_levelup_001", typeof(AudioClip)) as AudioClip;
        m_auHrry = m_bundleSnds.Load("001_dg_hurryup_001", typeof(AudioClip)) as AudioClip;
        m_auHpDn = m_bundleSnds.Load("001_dg_hpdown_001", typeof(AudioClip)) as AudioClip;
        m_auGetGold = m_bundleSnds.Load("001_dg_goldget_003", typeof(AudioClip)) as AudioClip;
		m_auPrtOpen = m_bundleSnds.Load ("001_dg_potalopen_001", typeof(AudioClip)) as AudioClip;
        m_auWarn = m_bundleSnds.Load("001_dg_warning_001", typeof(AudioClip)) as AudioClip;
        m_auActive = m_bundleSnds.Load("001_dg_countinue_001", typeof(AudioClip)) as AudioClip;
        m_auSmmn = m_bundleSnds.Load("001_dg_call_001", typeof(AudioClip)) as AudioClip;

        m_bundleUIChar = CGameProxy.Instance.GetAssetBundle("UICharacters.unity3d");

        m_stgCtrl = GameObject.Find("Stage").GetComponent<CTutoStageController>();

        // SetCharacter
        m_charImgList.Add(m_trnfUIRoot.Find("Panel/Char1"));
        m_charImgList.Add(m_trnfUIRoot.Find("Panel/Char2"));
        m_charImgList.Add(m_trnfUIRoot.Find("Panel/Char3"));

        // The active hero is chosen by CurrentHeroIndex and initialised before its model, bars and
        // buttons are built from it.
        m_hero = m_arrHero[CGameProxy.Instance.CurrentHeroIndex];
        m_hero.Init();

        m_trnfChar = Instantiate(m_hero.CharacterPrefab, transform.position, Quaternion.identity) as Transform;
        m_trnfChar.parent = transform;
        m_trnfChar.Rotate(new Vector3(0.0f, 0.0f, 0.0f));

        // Each new model gets a CAnimationEvent component; ChangeCharacter repeats this for every
        // replacement model.
        m_trnfChar.gameObject.AddComponent<CAnimationEvent>();

		m_animator = m_trnfChar.GetComponent<Animator>();

        // The model's box collider is forced to 3 units tall with its center at 1.5, so it spans
        // from y 0 to y 3 whatever the prefab's own size.
        BoxCollider charCol = m_trnfChar.GetComponent<BoxCollider>();
        charCol.size = new Vector3(charCol.size.x, 3.0f, charCol.size.z);
        charCol.center = new Vector3(charCol.center.x, 1.5f, charCol.center.z);

        // The bar sits 0.5 above the model's "pos_top" marker; LateUpdate then moves only its x
        // and z.
        m_trnfHpBar = Instantiate(m_trnfHpBarPrf, new Vector3(transform.position.x, m_trnfChar.Find("pos_top").position.y + 0.5f, transform.position.z), Quaternion.identity) as Transform;

        UISlider uiHp = m_trnfHpBar.Find("Progress Bar").GetComponent<UISlider>();
        uiHp.value = m_hero.CurrentHealthRatio;

        // -1 means no skill selected; UseSkillHandler, Update, the animation handlers and IsFinish
        // all test against it.
        m_hero.SelectedSkillIndex = -1;

        // SkillSeqList holds, in order, the indexes of skills ready to use; DisplayOneButton shows
        // its first entry.
        m_charSkillList.Clear();
        m_hero.SkillSeqList.Clear();

        // Five-element party bonus. Each hero compares its attribute with the other two heroes,
        // (i+1)%3 and (i+2)%3: a matching attribute adds 5 and an attribute equal to (own + 4) % 5
        // adds 10. With attributes 2, 2, 1, hero 0 gets 5 from hero 1 and 10 from hero 2 (since
        // (2+4)%5 = 1), so j = 15 and FiveElemBuff = 0.15. Hero 2 (attribute 1) looks for 0, finds
        // none and gets 0.
        for (int i = 0; i < 3; i++)
        {
            int j = 0;

            for (int k = 0; k < 2; k++)
            {
                int nIdx = (i + (k + 1)) % 3;

                if (m_arrHero[nIdx] != null)
                {
                    if (m_arrHero[i].AttributeType == m_arrHero[nIdx].AttributeType)
                    {
                        j += 5;
                    }
                    else
                    {
                        if ((m_arrHero[i].AttributeType + 4) % 5 == m_arrHero[nIdx].AttributeType)
                        {
                            j += 10;
                        }
                    }
                }
            }

            m_arrHero[i].FiveElemBuff = j / 100f;
        }

        // Up to three skill buttons; any beyond the hero's skill count are hidden. A heal skill
        // ("H") is queued only if its full amount fits under max HP: max 1000 and a ratio of 0.2
        // give 200, so at 850 HP (1050 > 1000) it is not queued.
        for (int i = 0; i < 3; i++)
        {
            Transform trnfCharacter = m_trnfUIRoot.Find("Panel/SkillButton" + (i + 1));

		    if (i < m_hero.SkillList.Count)
            {
                m_charSkillList.Add(trnfCharacter);

                trnfCharacter.gameObject.SetActive(true);

                UIButton uiButton = m_charSkillList[i].gameObject.GetComponent<UIButton>();

                ChangeUIImageButtonSprites(uiButton, m_hero.GetSkillImageByIndex(i), m_hero.GetSkillImageByIndex(i), m_hero.GetSkillImageByIndex(i), m_hero.GetSkillImageByIndex(i), m_hero.GetSkillImageByIndex(i));

                if (m_hero.SkillList[i].skillType == "H")
                {
                    float m_fHealAmount = m_hero.HealthPoint * m_hero.SkillList[i].skillAttackPoint;
                    if (m_hero.CurrentHealthPoint + m_fHealAmount <= m_hero.HealthPoint)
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
                trnfCharacter.gameObject.SetActive(false);
            }
        }

        // The "SevenSkill" panel is hidden when present; when the path is absent this step is
        // skipped.
        if (m_trnfUIRoot.Find("Panel/SevenSkill") != null)
        {
            m_trnfUIRoot.Find("Panel/SevenSkill").gameObject.SetActive(false);
        }

        // Attack button
        UISprite uiButtonSprite = m_trnfUIRoot.Find("Panel/Attack/Background").GetComponent<UISprite>();
        uiButtonSprite.atlas = m_bundleUIChar.Load("UISkill001", typeof(UIAtlas)) as UIAtlas;
        uiButtonSprite.spriteName = "001_attack";

        UISprite uiCharSprite = m_charImgList[0].Find("Background").GetComponent<UISprite>();
        // The atlas name is "UICharacter" plus the first three characters of the image name, so
        // ImageName needs at least three characters.
        uiCharSprite.atlas = m_bundleUIChar.Load("UICharacter" + m_hero.ImageName.Substring(0, 3), typeof(UIAtlas)) as UIAtlas;
        uiCharSprite.spriteName = m_hero.ImageName;

        m_charImgList[0].name = "Char1:" + m_hero.HeroNo;
        m_charImgList[0].Find("Lvl").GetComponent<UILabel>().text = "Lv" + m_hero.CurrentLevel;
        m_charImgList[0].Find("Frame/Attr").GetComponent<UISprite>().spriteName = "attr_" + m_hero.AttributeType;
        // AttributeColor serves as the format string, with the buff percentage as its argument;
        // the values here are read from array index 0.
        m_charImgList[0].Find("Frame/Per").GetComponent<UILabel>().text = string.Format(m_arrHero[0].AttributeColor, (m_arrHero[0].FiveElemBuff * 100f) + "%");

        UISlider uiCharHp = m_charImgList[0].Find("Progress Bar").GetComponent<UISlider>();
        uiCharHp.value = m_hero.CurrentHealthRatio;

        UIButton uiCharButton = m_charImgList[1].GetComponent<UIButton>();

        // Slots 1 and 2 show the heroes at SecondHeroIndex and ThirdHeroIndex. Their names carry
        // the hero number that CheckChangeCharacterButtons and ChangeCharacter parse back.
        ChangeUIImageButtonSprites(uiCharButton, m_arrHero[CGameProxy.Instance.SecondHeroIndex].ImageName,
            m_arrHero[CGameProxy.Instance.SecondHeroIndex].ImageName, m_arrHero[CGameProxy.Instance.SecondHeroIndex].ImageName,
            m_arrHero[CGameProxy.Instance.SecondHeroIndex].ImageName, m_arrHero[CGameProxy.Instance.SecondHeroIndex].ImageName);
        m_charImgList[1].name = "Char2:" + m_arrHero[CGameProxy.Instance.SecondHeroIndex].HeroNo;
        m_charImgList[1].Find("Frame/Attr").GetComponent<UISprite>().spriteName = "attr_" + m_arrHero[CGameProxy.Instance.SecondHeroIndex].AttributeType;
        uiCharHp = m_charImgList[1].Find("Progress Bar").GetComponent<UISlider>();
        uiCharHp.value = m_arrHero[CGameProxy.Instance.SecondHeroIndex].CurrentHealthRatio;

        uiCharButton = m_charImgList[2].GetComponent<UIButton>();

        ChangeUIImageButtonSprites(uiCharButton, m_arrHero[CGameProxy.Instance.ThirdHeroIndex].ImageName,
            m_arrHero[CGameProxy.Instance.ThirdHeroIndex].ImageName, m_arrHero[CGameProxy.Instance.ThirdHeroIndex].ImageName,
            m_arrHero[CGameProxy.Instance.ThirdHeroIndex].ImageName, m_arrHero[CGameProxy.Instance.ThirdHeroIndex].ImageName);
        m_charImgList[2].name = "Char3:" + m_arrHero[CGameProxy.Instance.ThirdHeroIndex].HeroNo;
        m_charImgList[2].Find("Frame/Attr").GetComponent<UISprite>().spriteName = "attr_" + m_arrHero[CGameProxy.Instance.ThirdHeroIndex].AttributeType;
        uiCharHp = m_charImgList[2].Find("Progress Bar").GetComponent<UISlider>();
        uiCharHp.value = m_arrHero[CGameProxy.Instance.ThirdHeroIndex].CurrentHealthRatio;

        m_navMeshAgent = GetComponent<NavMeshAgent>();
        m_navMeshAgent.radius = 0.2f;
        m_navMeshAgent.speed = m_hero.MoveSpeed;

        m_uiOnButton = m_trnfUIRoot.Find("Panel/SkillFrame/One").GetComponent<UIButton>();

        m_trnfAtkBtn = m_trnfUIRoot.Find("Panel/Attack");

        // Puts the first queued skill, or the attack sprite, on the combined button before the
        // tutorial begins.
        DisplayOneButton();

        StartCoroutine("StartTutorial");
    }

    /// <summary>
    /// Waits one second after setup before the stage controller's first tutorial step.
    /// </summary>
    private IEnumerator StartTutorial()
    {
        yield return new WaitForSeconds(1.0f);

        m_stgCtrl.ProcessTutorial();
    }
	
	// Update is called once per frame
	void Update ()
    {
        // Movement is judged from the agent's actual velocity, not from a move request: above 0.1
        // counts as moving. While moving, the agent is re-aimed at the skill target first, else at
        // the attack target, and halted once inside range plus the monster's ReviseRange. Once
        // stopped, the same targets start the skill or the attack.
        Vector3 v3Pos = transform.position;

        if (m_navMeshAgent.velocity.magnitude > 0.1f)
        {
            // On the first moving frame, attack and flinch states are cancelled so the run
            // animation takes over.
            if (!IsMove)
            {
                IsAttack = false;
                m_bDamage = false;

                IsMove = true;
                m_animator.SetBool("IsMove", IsMove);
                m_animator.SetBool("IsDamage", m_bDamage);
            }

            if (m_trnfRunEff == null)
            {
                // The run trail spawns one unit ahead of the player; LateUpdate drags it along
                // afterwards.
                m_trnfRunEff = Instantiate(m_trnfRunEffPrf, (v3Pos + this.transform.forward), Quaternion.identity) as Transform;
            }

            if (m_trgtSkMon != null && m_trgtSkMon.tag == "Monster")
            {
                if (m_hero.SelectedSkillIndex > -1)
                {
                    CTutoMonster ctmon = m_trgtSkMon.GetComponent<CTutoMonster>();

                    // Stopping distance is skill range plus ReviseRange: a range of 3 and a
                    // ReviseRange of 0.5 stop the agent 3.5 units from the monster.
                    if (Vector3.Distance(m_trgtSkMon.transform.position, v3Pos) > (m_hero.SkillRange + ctmon.ReviseRange))
                    {
                        m_navMeshAgent.SetDestination(m_trgtSkMon.transform.position);
                        m_navMeshAgent.stoppingDistance = m_hero.SkillRange + ctmon.ReviseRange;
                    }
                    else
                    {
                        m_navMeshAgent.Stop(true);
                    }
                }
            }
            else if (m_trgtMon != null && m_trgtMon.tag == "Monster")
            {
                CTutoMonster ctmon = m_trgtMon.GetComponent<CTutoMonster>();

                // 이동 중
                if (Vector3.Distance(m_trgtMon.transform.position, v3Pos) > (m_hero.AttackRange + ctmon.ReviseRange))
                {
                    m_navMeshAgent.SetDestination(m_trgtMon.transform.position);
                    m_navMeshAgent.stoppingDistance = m_hero.AttackRange + ctmon.ReviseRange;
                }
                else // 이동 후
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
            // IsMove still true here marks the first frame after stopping: the run trail and
            // destination marker are removed, and at tutorial step 5 stopping completes the
            // mission.
            if (IsMove)
            {
                if (m_trnfRunEff != null)
                {
                    Destroy(m_trnfRunEff.gameObject);
                }

                if (m_trnfTargetPointer != null)
                {
                    Destroy(m_trnfTargetPointer.gameObject);
                }

                if (m_stgCtrl.Step == 5)
                {
                    m_stgCtrl.FinishMission();
                }
            }

            if (m_trgtSkMon != null && m_trgtSkMon.tag == "Monster")
            {
                if (m_hero.SelectedSkillIndex > -1)
                {
                    CTutoMonster ctmon = m_trgtSkMon.GetComponent<CTutoMonster>();
                    // Starting a skill allows 0.5 more than the chase distance, so an agent that
                    // stopped slightly short still casts.
                    if (Vector3.Distance(m_trgtSkMon.transform.position, v3Pos) <= (m_hero.SkillRange + ctmon.ReviseRange + 0.5f) && m_hero.SelectedSkillIndex > -1)
                    {
                        transform.LookAt(m_trgtSkMon.transform.position);
                        m_animator.SetInteger("SkillIdx", m_hero.SelectedSkillIndex);
                        m_bSkill = true;
                    }
                }
            }
            else if (m_trgtMon != null && m_trgtMon.tag == "Monster")
            {
                CTutoMonster ctmon = m_trgtMon.GetComponent<CTutoMonster>();

                // The !IsAttack check starts the attack animation only once; AttackHandler then
                // drives each hit through animation events.
                if (Vector3.Distance(m_trgtMon.transform.position, v3Pos) <= (m_hero.AttackRange + ctmon.ReviseRange + 0.5f) && !IsAttack)
                {
                    transform.LookAt(m_trgtMon.transform.position);

                    IsMove = false;
                    IsAttack = true;
                    m_animator.SetBool("IsAttack", IsAttack);
                    m_animator.SetBool("IsMove", IsMove);
                }
            }
            else
            {
                // With no target, a selected skill is cast in place; buff and heal skills reach
                // this branch because UseSkillHandler cleared both targets. m_bSkill stops the
                // animation being requested again every frame.
                if (m_hero.SelectedSkillIndex > -1)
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
                    IsMove = false;
                    m_animator.SetBool("IsMove", IsMove);
                }
            }
        }

        // The selection marker follows whichever target is in use, one unit above it. With a skill
        // selected, the player also keeps facing a skill target that is in range.
        if (m_trgtSkMon != null && m_trgtSkMon.tag == "Monster")
        {
            if (m_trnfMonSel != null)
            {
                m_trnfMonSel.transform.position = new Vector3(m_trgtSkMon.transform.position.x, m_trgtSkMon.transform.position.y + 1.0f, m_trgtSkMon.transform.position.z);
            }

            if (m_hero.SelectedSkillIndex > -1)
            {
                CTutoMonster ctmon = m_trgtSkMon.GetComponent<CTutoMonster>();

                if (Vector3.Distance(m_trgtSkMon.transform.position, v3Pos) <= (m_hero.SkillRange + ctmon.ReviseRange))
                {
                    transform.LookAt(m_trgtSkMon.transform.position);
                }
            }
        }
        else if (m_trgtMon != null && m_trgtMon.tag == "Monster")
        {
            if (m_trnfMonSel != null)
            {
                m_trnfMonSel.transform.position = new Vector3(m_trgtMon.transform.position.x, m_trgtMon.transform.position.y + 1.0f, m_trgtMon.transform.position.z);
            }
        }

        // Cooldown and portrait bookkeeping runs every frame, whether or not the player is moving.
        CheckSkillButton();
        CheckChangeCharacterButtons();
    }

    /// <summary>
    /// Advances every party hero's skill timers by the frame time, benched heroes included, then
    /// refreshes the buttons of the active hero only.
    /// </summary>
    private void CheckSkillButton()
    {
        for (int i = 0; i < m_arrHero.Length; i++)
        {
            m_arrHero[i].AddSkillCoolTime(Time.deltaTime);
        }

        int nIdx = GetCurrentCharacterIndex();

        for (int i = 0; i < m_charSkillList.Count; i++)
        {
            UIButton uiButton = m_charSkillList[i].gameObject.GetComponent<UIButton>();
            UISprite uiCover = m_charSkillList[i].Find("BackgroundOff").GetComponent<UISprite>();
            UILabel uiLabel = m_charSkillList[i].Find("Label").GetComponent<UILabel>();

            // A disabled button is re-enabled once its cool time reaches its cool-down time. For a
            // heal skill the recharge is recorded only when the heal fits under max HP, yet the
            // button is enabled either way.
            if (!uiButton.isEnabled)
            {

                if (m_arrHero[nIdx].GetSkillCoolTimeByIndex(i) >= m_arrHero[nIdx].GetSkillCoolDownTimeByIndex(i))
                {
                    if (m_arrHero[nIdx].SkillList[i].skillType == "H")
                    {
                        float m_fHealAmount = m_arrHero[nIdx].HealthPoint * m_arrHero[nIdx].SkillList[i].skillAttackPoint;

                        if (m_arrHero[nIdx].CurrentHealthPoint + m_fHealAmount <= m_arrHero[nIdx].HealthPoint)
                        {
                            m_arrHero[nIdx].RechargeSkill(i);

                            DisplayOneButton();
                        }
                    }
                    else
                    {
                        m_arrHero[nIdx].RechargeSkill(i);

                        DisplayOneButton();
                    }

                    uiButton.isEnabled = true;
                    uiLabel.text = string.Empty;
                    uiCover.fillAmount = 0.0f;
                }
                else
                {
                    // Countdown label and cover: a cool-down of 10 and a cool time of 3.7 show "7"
                    // (10 minus floor 3.7) and a cover fill of 1 - 0.37 = 0.63.
                    uiLabel.text = (m_arrHero[nIdx].GetSkillCoolDownTimeByIndex(i) - Mathf.Floor(m_arrHero[nIdx].GetSkillCoolTimeByIndex(i))).ToString();
                    uiCover.fillAmount = 1.0f - (m_arrHero[nIdx].GetSkillCoolTimeByIndex(i) / m_arrHero[nIdx].GetSkillCoolDownTimeByIndex(i));
                }
            }
            else
            {
                // An already enabled heal button records its recharge as soon as HP has dropped
                // far enough for the heal to fit.
                if (m_arrHero[nIdx].GetSkillCoolTimeByIndex(i) >= m_arrHero[nIdx].GetSkillCoolDownTimeByIndex(i))
                {
                    if (m_arrHero[nIdx].SkillList[i].skillType == "H")
                    {
                        float m_fHealAmount = m_arrHero[nIdx].HealthPoint * m_arrHero[nIdx].SkillList[i].skillAttackPoint;

                        if (m_arrHero[nIdx].CurrentHealthPoint + m_fHealAmount <= m_arrHero[nIdx].HealthPoint)
                        {
                            m_arrHero[nIdx].RechargeSkill(i);

                            DisplayOneButton();
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Each portrait slot has its own pair of timers in CGameProxy, indexed by slot rather than by
    /// hero. The hero shown in a slot is recovered from the slot name, so the "CharN:HeroNo" format
    /// must hold.
    /// </summary>
    private void CheckChangeCharacterButtons()
    {
        for (int i = 0; i < CGameProxy.coolTimes.Length; i++)
        {
            CGameProxy.coolTimes[i] += Time.deltaTime;
            CGameProxy.healthCoolTimes[i] += Time.deltaTime;

            UIButton uiButton = m_charImgList[i].GetComponent<UIButton>();
            UILabel uiLabel = m_charImgList[i].Find("Label").GetComponent<UILabel>();
            UISprite uiCover = m_charImgList[i].Find("Cover").GetComponent<UISprite>();

            int idx = GetCharacterIndexByHeroNo(int.Parse(m_charImgList[i].name.Split(':')[1]));

            // A disabled, freshly benched slot becomes usable once its cool time reaches 30
            // seconds. While its health timer is under 30, the benched hero regains 1% of max HP
            // per second: max 1000 over a 0.02 s frame gains 0.2. After 12.4 s the label reads 18
            // and the cover is 1 - 12.4/30, about 0.59.
            if (!uiButton.isEnabled)
            {
                if (CGameProxy.coolTimes[i] >= 30f)
                {
                    uiButton.isEnabled = true;
                    uiLabel.text = string.Empty;
                    uiCover.fillAmount = 0.0f;
                }

                if (CGameProxy.healthCoolTimes[i] < 30f)
                {
                    uiLabel.text = (30f - Mathf.Floor(CGameProxy.healthCoolTimes[i])).ToString();
                    m_arrHero[idx].AddHealthPoint(m_arrHero[idx].HealthPoint * (Time.deltaTime / 100f));
                    uiCover.fillAmount = 1.0f - (CGameProxy.healthCoolTimes[i] / 30f);
                }
            }

            UISlider uiHp = m_charImgList[i].Find("Progress Bar").GetComponent<UISlider>();
            uiHp.value = m_arrHero[idx].CurrentHealthRatio;
            // An HP bar at exactly zero is hidden by setting its alpha to 0.
            if (uiHp.value == 0)
            {
                uiHp.alpha = 0;
            }
            else
            {
                uiHp.alpha = 1;
            }
        }
    }

    /// <summary>
    /// Linear search by hero number; returns -1 when no party hero has that number.
    /// </summary>
    public int GetCharacterIndexByHeroNo(int nHeroNo)
    {
        for (int i = 0; i < m_arrHero.Length; i++)
        {
            if (m_arrHero[i] != null && m_arrHero[i].HeroNo == nHeroNo)
            {
                return i;
            }
        }

        return -1;
    }

    /// <summary>
    /// Matches by reference against m_hero; returns -1 only if m_hero is not in the array.
    /// </summary>
    private int GetCurrentCharacterIndex()
    {
        for (int i = 0; i < m_arrHero.Length; i++)
        {
            if (m_arrHero[i] != null && m_arrHero[i] == m_hero)
            {
                return i;
            }
        }

        return -1;
    }

    /// <summary>
    /// UI entry point. It always asks for the hero in array slot 1, and ChangeCharacter ignores the
    /// request while that hero is already active.
    /// </summary>
    public void ChangeCharacterHandler()
    {
        ChangeCharacter(1);
    }

    /// <summary>
    /// Refused while dead or finished, and while the main camera's CameraSmooth reports Focus.
    /// </summary>
    private void ChangeCharacter(int nIdx)
    {
        if (!m_bDead && !m_bFinish)
        {
            if (Camera.main.GetComponent<CameraSmooth>().Focus)
            {
                return;
            }

            int nOldIdx = GetCurrentCharacterIndex();

            if (nIdx == nOldIdx)
            {
                return;
            }

            // The outgoing hero's active state is reset before it is benched.
            m_hero.ResetActive();

            // The incoming hero's portrait slot is found from the hero number in its name: slot 1
            // if it matches, otherwise slot 2. That slot then receives the outgoing hero's image,
            // name and attribute.
            int nBtnIdx = 1;

            UIButton uiButton = m_charImgList[1].GetComponent<UIButton>();

            if (m_charImgList[1].name.Split(':')[1] != m_arrHero[nIdx].HeroNo.ToString())
            {
                uiButton = m_charImgList[2].GetComponent<UIButton>();
                nBtnIdx = 2;
            }

            ChangeUIImageButtonSprites(uiButton, m_arrHero[nOldIdx].ImageName, m_arrHero[nOldIdx].ImageName,
                m_arrHero[nOldIdx].ImageName, m_arrHero[nOldIdx].ImageName, m_arrHero[nOldIdx].ImageName);
			m_charImgList[nBtnIdx].name = "Char" + (nBtnIdx + 1) + ":" + m_arrHero[nOldIdx].HeroNo;

            m_charImgList[nBtnIdx].Find("LvlUp").gameObject.SetActive(false);

            m_charImgList[nBtnIdx].Find("Frame/Attr").GetComponent<UISprite>().spriteName = "attr_" + m_arrHero[nOldIdx].AttributeType;


            // Benching zeroes that slot's timers, which starts the 30-second lock and heal window
            // handled in CheckChangeCharacterButtons.
            CGameProxy.coolTimes[nBtnIdx] = 0f;
            CGameProxy.healthCoolTimes[nBtnIdx] = 0f;

            uiButton.isEnabled = false;

            m_hero = m_arrHero[nIdx];
            m_hero.SelectedSkillIndex = -1;
            m_animator.SetInteger("SkillIdx", m_hero.SelectedSkillIndex);

            // Skill buttons are rebuilt for the new hero. Shown buttons are wired to
            // UseSkillHandler and hidden ones unwired; a button still cooling down is disabled,
            // and ready ones are queued by the same max-HP rule for heal skills as in Start.
            m_charSkillList.Clear();
            m_hero.SkillSeqList.Clear();

            for (int i = 0; i < 3; i++)
            {
                Transform trnfCharacter = m_trnfUIRoot.Find("Panel/SkillButton" + (i + 1));
                UIButton uiChrButton = trnfCharacter.GetComponent<UIButton>();

                if (i < m_hero.SkillList.Count)
                {
                    m_charSkillList.Add(trnfCharacter);

                    trnfCharacter.gameObject.SetActive(true);

                    EventDelegate.Add(uiChrButton.onClick, UseSkillHandler);

                    if (m_hero.GetSkillCoolTimeByIndex(i) < m_hero.GetSkillCoolDownTimeByIndex(i))
                    {
                        uiChrButton.isEnabled = false;
                    }
                    else if (m_hero.SkillList[i].skillType == "H")
                    {
                        float m_fHealAmount = m_hero.HealthPoint * m_hero.SkillList[i].skillAttackPoint;

                        if (m_hero.CurrentHealthPoint + m_fHealAmount <= m_hero.HealthPoint)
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
                    trnfCharacter.gameObject.SetActive(false);

                    EventDelegate.Remove(uiChrButton.onClick, UseSkillHandler);
                }
            }

            for (int i = 0; i < m_charSkillList.Count; i++)
            {
                UIButton uiButton2 = m_charSkillList[i].gameObject.GetComponent<UIButton>();

                ChangeUIImageButtonSprites(uiButton2, m_hero.GetSkillImageByIndex(i), m_hero.GetSkillImageByIndex(i), m_hero.GetSkillImageByIndex(i), m_hero.GetSkillImageByIndex(i), m_hero.GetSkillImageByIndex(i));
            }

            UISlider uiHp = m_trnfHpBar.Find("Progress Bar").GetComponent<UISlider>();
            uiHp.value = m_hero.CurrentHealthRatio;

            // The old model is removed, and a one-second smoke effect and the change sound (code
            // 61) play at the swap; the new model takes this object's current rotation.
            Destroy(m_trnfChar.gameObject);

            Transform trnfChrPrf = Instantiate(m_bundleEffs.Load("rpmfx_change_smoke", typeof(Transform))
                , transform.position, transform.rotation) as Transform;
            Destroy(trnfChrPrf.gameObject, 1f);

            PlaySoundHandler(61);

            m_trnfChar = Instantiate(m_hero.CharacterPrefab, transform.position, transform.rotation) as Transform;
            m_trnfChar.parent = transform;

            m_trnfChar.gameObject.AddComponent<CAnimationEvent>();

            m_animator = m_trnfChar.GetComponent<Animator>();

            // Only the bar's height is reset, because the new model's "pos_top" may sit at a
            // different height.
            m_trnfHpBar.position = new Vector3(transform.position.x, m_trnfChar.Find("pos_top").position.y + 0.5f, transform.position.z);

            BoxCollider charCol = m_trnfChar.GetComponent<BoxCollider>();
            charCol.size = new Vector3(charCol.size.x, 3.0f, charCol.size.z);
            charCol.center = new Vector3(charCol.center.x, 1.5f, charCol.center.z);

            UISprite uiCharSprite = m_charImgList[0].Find("Background").GetComponent<UISprite>();
            uiCharSprite.atlas = m_bundleUIChar.Load("UICharacter" + m_arrHero[nIdx].ImageName.Substring(0, 3), typeof(UIAtlas)) as UIAtlas;
            uiCharSprite.spriteName = m_arrHero[nIdx].ImageName;

            m_charImgList[0].name = "Char1:" + m_arrHero[nIdx].HeroNo;
            m_charImgList[0].Find("Lvl").GetComponent<UILabel>().text = "Lv" + m_hero.CurrentLevel;
            m_charImgList[nBtnIdx].Find("LvlUp").gameObject.SetActive(false);
            m_charImgList[0].Find("Frame/Attr").GetComponent<UISprite>().spriteName = "attr_" + m_hero.AttributeType;

            // Same five-element rule as in Start, recomputed for the new active hero in whole
            // points (for example 15) and only displayed; no hero's FiveElemBuff changes.
            int nBuffTempResult = 0;

            for (int i = 0; i < 2; i++)
            {
                int nOtherIdx = (nIdx + (i + 1)) % 3;

                if (m_arrHero[nOtherIdx] != null)
                {
                    if (m_hero.AttributeType == m_arrHero[nOtherIdx].AttributeType)
                    {
                        nBuffTempResult += 5;
                    }
                    else
                    {
                        if ((m_hero.AttributeType + 4) % 5 == m_arrHero[nOtherIdx].AttributeType)
                        {
                            nBuffTempResult += 10;
                        }
                    }
                }
            }

            m_charImgList[0].Find("Frame/Per").GetComponent<UILabel>().text = string.Format(m_arrHero[nIdx].AttributeColor, (nBuffTempResult + "%"));

            // The new Animator starts from its defaults, so the current move, attack, dead, damage
            // and finish flags are applied to it again.
            m_animator.SetBool("IsMove", IsMove);
            m_animator.SetBool("IsAttack", IsAttack);
            m_animator.SetBool("IsDead", m_bDead);
            m_animator.SetBool("IsDamage", m_bDamage);
            m_animator.SetBool("IsFinish", m_bFinish);

            // Re-enables the attack button, which a pending skill may have disabled, and refreshes
            // the combined button.
            SetAttackButton(true);

            // At tutorial step 21 a successful change advances the tutorial.
            if (m_stgCtrl.Step == 21)
            {
                m_stgCtrl.ProcessTutorial();
            }
        }
    }

    /// <summary>
    /// Sets all four button state sprites and the background icon to the given names without
    /// changing the atlas, then clears a sibling "BackgroundOff" cover if one exists.
    /// </summary>
    private void ChangeActiveItemSprites(UIButton uiImgBtn, string sNormal, string sHover, string sPressed, string sDisabled, string sBack)
    {
        uiImgBtn.normalSprite = sNormal;
        uiImgBtn.hoverSprite = sHover;
        uiImgBtn.pressedSprite = sPressed;
        uiImgBtn.disabledSprite = sDisabled;

        UISprite uiBackIcon = uiImgBtn.transform.Find("Background").GetComponent<UISprite>();
        uiBackIcon.spriteName = sNormal;

        Transform trnfCover = uiImgBtn.transform.parent.Find("BackgroundOff");

        if (trnfCover != null)
        {
            UISprite spchgCover = trnfCover.GetComponent<UISprite>();
            spchgCover.fillAmount = 0.0f;
        }
    }

    /// <summary>
    /// Runs after Update and navigation, so the bar and run trail follow the frame's final x and z
    /// while keeping their own height. The floating text is placed again 1 unit above "pos_top".
    /// </summary>
    void LateUpdate()
    {
        Vector3 v3Pos = transform.position;
        if (m_trnfHpBar != null)
        {
            m_trnfHpBar.transform.position = new Vector3(v3Pos.x, m_trnfHpBar.position.y, v3Pos.z);
        }
        if (m_trnfRunEff != null)
        {
            m_trnfRunEff.transform.position = new Vector3(v3Pos.x, m_trnfRunEff.position.y, v3Pos.z);
        }
        if (m_trnfTxt != null)
        {
            m_trnfTxt.position = new Vector3(v3Pos.x, m_trnfChar.Find("pos_top").position.y + 1.0f, v3Pos.z);
        }
    }

    /// <summary>
    /// Always selects skill index 0. The call is ignored while m_bStop is set or while another
    /// skill is still selected, and the selection is undone at once when the hero's cool time has
    /// not reached its cool-down time.
    /// </summary>
    public void UseSkillHandler()
    {
        if (m_bStop)
        {
            return;
        }

        if (m_hero.SelectedSkillIndex != -1)
        {
            return;
        }

        m_hero.SelectedSkillIndex = 0;
        
        if (m_hero.SkillCoolTime >= m_hero.SkillCoolDownTime)
        {
            // A buff skill goes ahead only for stats D, A, S or C: targets are dropped and the
            // agent halted so that Update casts it in place. Any other stat cancels the selection.
            // The attack button is disabled in both cases.
            if (m_hero.SkillType == "B")
            {
                bool isBuf = false;
                switch (m_hero.Stat)
                {
                    case "D":
                    case "A":
                    case "S":
                    case "C":
                        isBuf = true;
                        break;
                }

                if (isBuf)
                {
                    m_trgtMon = null;
                    m_trgtSkMon = null;
                    m_navMeshAgent.Stop(true);
                }
                else
                {
                    m_hero.SelectedSkillIndex = -1;
                }

                SetAttackButton(false);
            }
            else if (m_hero.SkillType == "H")
            {
                // Heal skills likewise drop both targets and halt, so Update casts them in place.
                m_trgtMon = null;
                m_trgtSkMon = null;
                m_navMeshAgent.Stop(true);

                SetAttackButton(false);
            }
            else if (m_hero.SkillType == "A" || m_hero.SkillType == "T" 
                || m_hero.SkillType == "S" || m_hero.SkillType == "D")
            {
                // Aimed types keep a live current target or else take the nearest monster.
                // AttackMonster with "S" stores it as the skill target and walks into skill range;
                // with no monster at all, the selection is undone.
                if (m_trnfTargetPointer != null)
                {
                    Destroy(m_trnfTargetPointer.gameObject);
                }

                GameObject trgtMon = null;

                if (m_trgtMon == null || m_trgtMon.tag != "Monster")
                {
                    trgtMon = GetMinDistMonster();
                }
                else
                {
                    trgtMon = m_trgtMon;
                }

                if (trgtMon != null)
                {
                    IsAttack = false;

                    AttackMonster("S", trgtMon, m_hero.SkillRange);

                    SetAttackButton(false);
                }
                else
                {
                    m_hero.SelectedSkillIndex = -1;
                }
            }
        }
        else
        {
            m_hero.SelectedSkillIndex = -1;
        }
    }

    /// <summary>
    /// Drops both targets along with the selection marker and attack effect; at tutorial step 8
    /// this advances the tutorial.
    /// </summary>
    public void StopAttack()
    {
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

        if (m_stgCtrl.Step == 8)
        {
            m_stgCtrl.ProcessTutorial();
        }
    }

    /// <summary>
    /// The combined button's dim state depends on this button, so it is refreshed right after the
    /// change.
    /// </summary>
    private void SetAttackButton(bool bEnabled)
    {
        m_trnfAtkBtn.GetComponent<UIButton>().isEnabled = bEnabled;

        DisplayOneButton();
    }

    /// <summary>
    /// A "BackgroundBg" child marks a portrait button: only its icon atlas changes, to
    /// "UICharacter" plus the first three characters of sNormal. Any other button is a skill
    /// button: all four state sprites are set and the atlas is "UISkill" plus those characters, so
    /// "001_attack" loads "UISkill001". A sibling "Cover" sprite, if present, is cleared.
    /// </summary>
    private void ChangeUIImageButtonSprites(UIButton uiImgBtn, string sNormal, string sHover, string sPressed, string sDisabled, string sBack)
    {
        UISprite uiBackIcon = uiImgBtn.transform.Find("Background").GetComponent<UISprite>();
        
        if(uiImgBtn.transform.Find("BackgroundBg") != null)
        {
            uiBackIcon.atlas = m_bundleUIChar.Load("UICharacter" + sNormal.Substring(0, 3), typeof(UIAtlas)) as UIAtlas;
        }
        else
        {
            uiImgBtn.normalSprite = sNormal;
            uiImgBtn.hoverSprite = sHover;
            uiImgBtn.pressedSprite = sPressed;
            uiImgBtn.disabledSprite = sDisabled;

            uiBackIcon.atlas = m_bundleUIChar.Load("UISkill" + sNormal.Substring(0, 3), typeof(UIAtlas)) as UIAtlas;
        }

		uiBackIcon.spriteName = sNormal;

        Transform trnfCover = uiImgBtn.transform.parent.Find("Cover");

        if (trnfCover != null)
        {
            UISprite spchgCover = trnfCover.GetComponent<UISprite>();
            spchgCover.fillAmount = 0.0f;
        }
    }

    /// <summary>
    /// The agent stops within 0.5 units of the point, and the destination marker is reused rather
    /// than duplicated; Update removes it once the agent stops.
    /// </summary>
    public void MoveTo(Vector3 v3)
    {
        m_v3TargetPoint = v3;
        m_navMeshAgent.SetDestination(v3);
        m_navMeshAgent.stoppingDistance = 0.5f;

        if (m_trnfTargetPointer == null)
        {
            m_trnfTargetPointer = Instantiate(m_trnfTargetPointerPrf, m_v3TargetPoint, Quaternion.identity) as Transform;
        }
        else
        {
            m_trnfTargetPointer.position = m_v3TargetPoint;
        }
    }

    public void NotifyDead()
    {
        GameObject[] gmObjs = GameObject.FindGameObjectsWithTag("Monster");
    }

    /// <summary>
    /// Public auto-attack entry: picks the nearest monster and attacks it, and does nothing when no
    /// monster exists.
    /// </summary>
    public void AttackMonster()
    {
        GameObject gmObj = GetMinDistMonster();

        if (gmObj != null)
        {
            m_trgtMon = gmObj;

            AttackMonster("A", gmObj, m_hero.AttackRange);
        }
    }

    /// <summary>
    /// Returns null when no monster exists. The search starts from 10000000, and the &lt;=
    /// comparison lets a later monster at the same distance win a tie.
    /// </summary>
    private GameObject GetMinDistMonster()
    {
        GameObject[] gmObjsMons = GameObject.FindGameObjectsWithTag("Monster");

        GameObject trgtMon = null;

        float fMinDist = 10000000f;

        foreach (GameObject mon in gmObjsMons)
        {
            if (mon.tag == "Monster")
            {
                float fDist = Vector3.Distance(transform.position, mon.transform.position);

                if (fDist <= fMinDist)
                {
                    trgtMon = mon;
                    fMinDist = fDist;
                }
            }
        }

        return trgtMon;
    }

    /// <summary>
    /// "A" goes through TargetMonster, which makes a new marker; any other type sets the skill
    /// target. Out of reach, the player walks with stopping distance fRng, which Update widens by
    /// ReviseRange during the chase; in reach, it halts and faces the monster.
    /// </summary>
    private void AttackMonster(string sTyp, GameObject gmObj, float fRng)
    {
        if (sTyp == "A")
        {
            TargetMonster = gmObj;
        }
        else
        {
            m_trgtSkMon = gmObj;
        }

        if (m_trnfMonSel == null)
        {
            m_trnfMonSel = Instantiate(m_trnfMonSelPrf, new Vector3(gmObj.transform.position.x, gmObj.transform.position.y + 1.0f, gmObj.transform.position.z), Quaternion.identity) as Transform;
        }
        else
        {
            m_trnfMonSel.position = new Vector3(gmObj.transform.position.x, gmObj.transform.position.y + 1.0f, gmObj.transform.position.z);
        }

        CTutoMonster ctmon = gmObj.GetComponent<CTutoMonster>();

        // 이동 전
        if (Vector3.Distance(gmObj.transform.position, transform.position) > (fRng + ctmon.ReviseRange))
        {
            IsMove = true;
            m_animator.SetBool("IsMove", IsMove);

            m_navMeshAgent.SetDestination(gmObj.transform.position);
            m_navMeshAgent.stoppingDistance = fRng;
        }
        else // 이동 후
        {
            m_navMeshAgent.Stop(true);

            transform.LookAt(gmObj.transform.position);

            m_bMove = false;
            m_animator.SetBool("IsMove", m_bMove);
        }
    }

    //Attack Monster with animation events
    public override void AttackHandler()
    {
            // Called for each hit of the attack animation. With no live target, the attack
            // animation is switched off instead.
            if (m_trgtMon != null && m_trgtMon.tag == "Monster")
            {

                CTutoMonster ctmon = m_trgtMon.GetComponent<CTutoMonster>();

                // Hits land within AttackRange plus ReviseRange plus 1, looser than the 0.5 margin
                // Update uses to start the attack, so a monster that drifts slightly away is still
                // hit; beyond that the player walks back in.
                if (Vector3.Distance(transform.position, m_trgtMon.transform.position) <= (m_hero.AttackRange + ctmon.ReviseRange + 1.0f))
                {
                    bool bCrt = false;
                    // Critical roll: a CriticalRatio of 0.25 crits on rolls up to 25 out of 1 to
                    // 100. A crit sends twice AttackPoint, plays sound 60, shakes the camera and
                    // floats critical text from 0.4 to 4 units above the monster's "pos_top".
                    if (Random.Range(1.0f, 100.0f) <= (m_hero.CriticalRatio) * 100)
                    {
                        bCrt = true;
                    }
                    else
                    {
                        bCrt = false;
                    }



                    Transform trnfEff;
                    Transform trnfAtkPos = ctmon.trnfChar.Find("pos_damage");
                    if (bCrt)
                    {
                        m_trgtMon.SendMessage("Damaged", new Damage(m_hero.AttackPoint * 2, true));

                        trnfEff = Instantiate(m_hero.CriticalEffect, trnfAtkPos.position, trnfAtkPos.rotation) as Transform;
                        Destroy(trnfEff.gameObject, 1f);
                        
                        PlaySoundHandler(60);

                        Camera.main.SendMessage("OnShakeCamera");

                        if (m_trgtMon != null)
                        {
                            Transform trnfTxt = Instantiate(m_trnfCrtTxtPrf, ctmon.trnfChar.Find("pos_top").position, Quaternion.identity) as Transform;
                            TweenPosition spTip = trnfTxt.GetComponent<TweenPosition>();
                            spTip.from = ctmon.trnfChar.Find("pos_top").position + (Vector3.up * 0.4f);
                            spTip.to = ctmon.trnfChar.Find("pos_top").position + (Vector3.up * 4f);
                            Destroy(trnfTxt.gameObject, 1.0f);
                        }
                    }
                    else
                    {
                        m_trgtMon.SendMessage("Damaged", new Damage(m_hero.AttackPoint, true));

                        if (m_hero.AttackedEffect != null)
                        {
                            trnfEff = Instantiate(m_hero.AttackedEffect, trnfAtkPos.position, trnfAtkPos.rotation) as Transform;
                            Destroy(trnfEff.gameObject, 1f);
                        }
                    }
                }
                else
                {
                    AttackMonster("A", m_trgtMon, m_hero.AttackRange);
                }
            }
            else
            {
                IsAttack = false;
                m_animator.SetBool("IsAttack", IsAttack);
            }
    }

    //AnimationEffectHandler with animation events
    public override void AnimationEffectHandler(int nEff)
    {
        // Event 1 is the attack swing and event 2 the skill cast.
        Transform trnfEff = null;

        switch (nEff)
        {
            case 1:
                // Acts only while standing still or attacking, and never after finish. The speed
                // of the child NcAttachPrefab follows AttackSpeed, and the effect is parented to
                // the model and removed after 2 s.
                if (m_navMeshAgent.velocity.magnitude < 0.1f || IsAttack)
                {
                    if (!m_bFinish)
                    {
                        if (m_trgtMon != null)
                        {
                            transform.LookAt(m_trgtMon.transform.position);
                        }

                        m_trnfAtkEff = Instantiate(m_hero.AttackEffect, transform.position, transform.rotation) as Transform;

                        Transform trnfPrefabChild = m_trnfAtkEff.GetChild(0);

                        if (trnfPrefabChild != null)
                        {
                            NcAttachPrefab prefabAttachPrefab = trnfPrefabChild.GetComponent<NcAttachPrefab>();

                            if (prefabAttachPrefab != null)
                            {
                                prefabAttachPrefab.m_fPrefabSpeed = m_hero.AttackSpeed;
                            }
                        }

                        m_trnfAtkEff.parent = m_trnfChar;

                        Destroy(m_trnfAtkEff.gameObject, 2f);

                        if (m_trgtMon != null)
                        {
                            // Projectile heroes fire from "pos_bullet" with a force of 100 along
                            // the facing, with the shooter marked "P".
                            if (m_hero.Projectile != null)
                            {
                                Transform trnfProjectile = Instantiate(m_hero.Projectile, m_trnfChar.transform.Find("pos_bullet").position, transform.rotation) as Transform;

                                CProjectile projectile = trnfProjectile.GetComponent<CProjectile>();
                                projectile.Shooter = "P";

                                trnfProjectile.rigidbody.AddForce(transform.forward * 100f);
                            }
                        }
                        else
                        {
                            // A swing with no target removes the effect, ends the attack, and
                            // starts IsFinish to look for the next monster.
                            if (m_trnfAtkEff != null)
                            {
                                Destroy(m_trnfAtkEff.gameObject);
                            }

                            if (!m_bDead)
                            {
                                IsAttack = false;
                                m_animator.SetBool("IsAttack", IsAttack);

                                StartCoroutine("IsFinish");
                            }
                        }
                    }
                }
                break;
            case 2:
                // When the skill is cast, any attack effect is replaced by the hero's SkillEffect
                // for 3 s.
                if (m_hero.SelectedSkillIndex > -1)
                {
                    if (m_trnfAtkEff != null)
                    {
                        Destroy(m_trnfAtkEff.gameObject);
                    }

                    if (m_hero.SkillEffect != null)
                    {
                        trnfEff = Instantiate(m_hero.SkillEffect, transform.position, transform.rotation) as Transform;
                        trnfEff.parent = m_trnfChar;
                        Destroy(trnfEff.gameObject, 3f);
                    }
                }
                break;
        }
    }

    /// <summary>
    /// Codes 0 to 4 play the active hero's own sounds; codes 50 to 62 play shared stage clips.
    /// Codes 1 and 3 lower the volume to 0.7 and play only with a live target or a selected skill.
    /// Codes 50 and 51 stop the "GameController" audio first. The volume is set back to 1.0 after
    /// every call, whatever the code.
    /// </summary>
    public override void PlaySoundHandler(int nSnd)
    {
        switch (nSnd)
        {
            case 0:
                audio.PlayOneShot(m_hero.RunSoundEffect);
                break;
            case 1:
                audio.volume = 0.7f;

                if (m_trgtMon != null && m_trgtMon.tag == "Monster")
                {
                    audio.PlayOneShot(m_hero.AttackSoundEffect);
                }
                break;
            case 2:
                audio.PlayOneShot(m_hero.AttackedSoundEffect);
                break;
            case 3:
                audio.volume = 0.7f;

                if (m_hero.SelectedSkillIndex > -1)
                {
                    audio.PlayOneShot(m_hero.SkillSoundEffect);
                }
                break;
            case 4:
                audio.PlayOneShot(m_hero.DeathVoice);
                break;
            case 50:
                GameObject.Find("GameController").audio.Stop();
                audio.PlayOneShot(m_bundleSnds.Load("001_dg_lose_001", typeof(AudioClip)) as AudioClip);
                break;
            case 51:
                GameObject.Find("GameController").audio.Stop();
                if (audio == null)
                    break;
                if (m_bundleSnds == null)
                    break;
                AudioClip auWin = m_bundleSnds.Load("001_dg_win_001", typeof(AudioClip)) as AudioClip;
                if (auWin == null)
                    break;
                audio.PlayOneShot(m_bundleSnds.Load("001_dg_win_001", typeof(AudioClip)) as AudioClip);
                break;
            case 52:
                audio.PlayOneShot(m_auLvlUp);
                break;
            case 53:
                audio.PlayOneShot(m_auHrry);
                break;
            case 54:
                audio.PlayOneShot(m_auHpDn);
                break;
            case 55:
                audio.PlayOneShot(m_auGetGold);
                break;
            case 56:
                audio.PlayOneShot(m_auPrtOpen);
                break;
            case 57:
                audio.PlayOneShot(m_auWarn);
                break;
            case 58:
                audio.PlayOneShot(m_auActive);
                break;
            case 59:
                audio.PlayOneShot(m_auReviv);
                break;
            case 60:
                audio.PlayOneShot(m_auCrt);
                break;
            case 61:
                audio.PlayOneShot(m_auCharChg);
                break;
            case 62:
                audio.PlayOneShot(m_auSmmn);
                break;
        }

        audio.volume = 1.0f;
    }

    /// <summary>
    /// "dmg" ends the flinch. "skill" clears the selection: if the skill target is still alive,
    /// IsFinish resumes normal attacks on it, otherwise targets and markers are dropped. At
    /// tutorial step 15 each finished skill advances the tutorial.
    /// </summary>
    public override void AnimationEndHandler(string sAni)
    {
        switch (sAni)
        {
            case "dmg":
                m_bDamage = false;
                m_animator.SetBool("IsDamage", m_bDamage);
                break;
            case "skill":
                m_hero.SelectedSkillIndex = -1;
                m_animator.SetInteger("SkillIdx", m_hero.SelectedSkillIndex);
                m_bSkill = false;
                if (m_trgtSkMon != null && m_trgtSkMon.tag == "Monster")
                {
                    StartCoroutine("IsFinish");
                }
                else
                {
                    m_trgtSkMon = null;
                    StopAttack();
                }

                if (m_stgCtrl.Step == 15)
                {
                    m_stgCtrl.ProcessTutorial();
                }
                break;
        }
    }

    /// <summary>
    /// Waits 0.05 s first. While m_bStop is set, all action flags are reset. Otherwise, with no
    /// skill selected, it targets the skill target if that is still alive, clearing it as it does,
    /// or else the nearest monster, and attacks only if that monster is within 10 units.
    /// </summary>
    IEnumerator IsFinish()
    {
        yield return new WaitForSeconds(0.05f);

        if (m_bStop)
        {
            m_bMove = false;
            IsAttack = false;
            m_bDamage = false;

            m_animator.SetBool("IsMove", IsMove);
            m_animator.SetBool("IsAttack", IsAttack);
            m_animator.SetBool("IsDamage", m_bDamage);
        }
        else if (m_hero.SelectedSkillIndex == -1)
        {
            GameObject gmObj = null;

            if (m_trgtSkMon != null && m_trgtSkMon.tag == "Monster")
            {
                gmObj = m_trgtSkMon;
                m_trgtSkMon = null;
            }
            else
            {
                gmObj = GetMinDistMonster();
            }

            if (gmObj != null && gmObj.tag == "Monster")
            {
                if (Vector3.Distance(gmObj.transform.position, transform.position) < 10f)
                { 
                    AttackMonster("A", gmObj, m_hero.AttackRange); 
                }
            }
        }
    }

    /// <summary>
    /// Runs when the skill animation reaches its hit; does nothing unless a skill is selected.
    /// </summary>
    public override void SkillAttackHandler()
    {
        if (m_hero.SelectedSkillIndex == -1)
        {
            return;
        }

        if (m_hero.SelectedSkillIndex > -1)
        {
            // The cooldown restarts and UseSkill runs before anything else, then the combined
            // button refreshes and a burst effect, scaled 620 in its local space, plays on it for
            // 2 s. The skill's own button is disabled with a full cover, and the camera shakes.
            m_hero.ResetSkillCoolTime(m_hero.SelectedSkillIndex);
            m_hero.UseSkill(m_hero.SelectedSkillIndex);

            DisplayOneButton();

            Transform trnfTmpEff = Instantiate(m_trnfOnePrf, new Vector3(0f, 0f, 0f), Quaternion.identity) as Transform;
            trnfTmpEff.parent = m_uiOnButton.transform;
            trnfTmpEff.localScale = new Vector3(620f, 620f, 1f);
            trnfTmpEff.localPosition = new Vector3(-1.771f, 20.3f, 0f);
            Destroy(trnfTmpEff.gameObject, 2f);

            UIButton uiButton = m_charSkillList[m_hero.SelectedSkillIndex].gameObject.GetComponent<UIButton>();
            uiButton.isEnabled = false;

            UISprite uiCover = m_charSkillList[m_hero.SelectedSkillIndex].Find("BackgroundOff").GetComponent<UISprite>();
            uiCover.fillAmount = 1.0f;

            Camera.main.SendMessage("OnShakeSkillCamera");

            Transform trnfEff = null;

            // Damage skills: SkillEffect2Position 0 uses root positions and 1 the "pos_middle"
            // markers. SkillEffect2Object "P" puts the second effect on the player (v3Track), and
            // "M" on the skill target (v3Target), or on the player when there is none. Both start
            // at this object's position.
            if (m_hero.SkillType == "A" || m_hero.SkillType == "T" 
                || m_hero.SkillType == "S" || m_hero.SkillType == "D")
            {
                Vector3 v3Target = transform.position;
                Vector3 v3Track = transform.position;

                int nPos = m_hero.SkillEffect2Position;

                switch (nPos)
                {
                    case 0:
                        if (m_hero.SkillEffect2Object == "P")
                        {
                            v3Track = transform.position;
                        }
                        else
                        {
                            if (m_trgtSkMon == null)
                            {
                                v3Target = transform.position;
                            }
                            else
                            {
                                v3Target = m_trgtSkMon.transform.position;
                            }
                        }
                        break;
                    case 1:
                        if (m_hero.SkillEffect2Object == "P")
                        {
                            v3Track = m_trnfChar.transform.Find("pos_middle").position;
                        }
                        else
                        {
                            if (m_trgtSkMon == null)
                            {
                                v3Target = m_trnfChar.transform.Find("pos_middle").position;
                            }
                            else
                            {
                                CTutoMonster ctmon = m_trgtSkMon.GetComponent<CTutoMonster>();
                                v3Target = ctmon.trnfChar.Find("pos_middle").position;
                            }
                        }
                        break;
                }

                if (m_hero.SkillEffect2 != null)
                {
                    Transform trnfSkEff2 = null;

                    if (m_hero.SkillEffect2Object == "P")
                    {
                        trnfSkEff2 = Instantiate(m_hero.SkillEffect2, v3Track, transform.rotation) as Transform;
                    }
                    else if (m_hero.SkillEffect2Object == "M")
                    {
                        trnfSkEff2 = Instantiate(m_hero.SkillEffect2, v3Target, transform.rotation) as Transform;
                    }

                    Destroy(trnfSkEff2.gameObject, 3f);
                }

                // A visual projectile with a force of 50, removed after 1 s; the damage itself
                // comes from StartSkillAttack.
                if (m_hero.SkillProjectileEffect != null)
                {
                    Transform trnfProjectile = Instantiate(m_hero.SkillProjectileEffect, m_trnfChar.transform.Find("pos_bullet").position, transform.rotation) as Transform;
                    trnfProjectile.rigidbody.AddForce(transform.forward * 50f);
                    Destroy(trnfProjectile.gameObject, 1f);
                }

                // The target is copied before StartSkillAttack starts, so clearing m_trgtSkMon
                // later does not move the damage center; v3Target is passed in as the starting
                // center.
                m_trgtSkMon2 = m_trgtSkMon;
                StartCoroutine("StartSkillAttack", v3Target);
            }
            else if (m_hero.SkillType == "B")
            {
                // Buff skills: stats D, A, S and C set the matching buff to IncRatio, show the
                // effect for EffectTime and float a label, and RemoveBuff zeroes the buff after
                // EffectTime. Any other stat creates no effect and starts no timer.
                Transform trnfSkEff2 = null;

                switch (m_hero.Stat)
                {
                    case "D":
                        m_hero.BuffDefence = m_hero.IncRatio;
                        trnfSkEff2 = Instantiate(m_hero.SkillEffect2, m_trnfChar.Find("pos_middle").position, transform.rotation) as Transform;
                        trnfSkEff2.parent = m_trnfChar.Find("pos_middle");
                        Destroy(trnfSkEff2.gameObject, m_hero.EffectTime);
                        TextEffect("[00EA37]Def  Up![-]");
                        break;
                    case "A":
                        m_hero.BuffAttack = m_hero.IncRatio;
                        trnfSkEff2 = Instantiate(m_hero.SkillEffect2, transform.position, transform.rotation) as Transform;
                        trnfSkEff2.parent = m_trnfChar;
                        Destroy(trnfSkEff2.gameObject, m_hero.EffectTime);
                        TextEffect("[00EA37]Atk Up![-]");
                        break;
                    case "S":
                        m_hero.BuffAttackSpeed = m_hero.IncRatio;
                        trnfSkEff2 = Instantiate(m_hero.SkillEffect2, transform.position, transform.rotation) as Transform;
                        trnfSkEff2.parent = m_trnfChar;
                        Destroy(trnfSkEff2.gameObject, m_hero.EffectTime);
                        TextEffect("[00EA37]Atk Spd Up![-]");
                        break;
                    case "C":
                        m_hero.BuffCritical = m_hero.IncRatio;
                        trnfSkEff2 = Instantiate(m_hero.SkillEffect2, transform.position, transform.rotation) as Transform;
                        trnfSkEff2.parent = m_trnfChar;
                        Destroy(trnfSkEff2.gameObject, m_hero.EffectTime);
                        TextEffect("[00EA37]Critical Up![-]");
                        break;
                }

                if (trnfSkEff2 != null)
                {
                    StartCoroutine(RemoveBuff(m_hero.Stat, m_hero.EffectTime));
                }
            }
            else if (m_hero.SkillType == "H")
            {
                // Heal: adds HealthPoint times Character.skillAttack, so max 1000 with 0.2 heals
                // 200 and floats "200". At or above 30% HP, the danger marker is hidden and the
                // combined button leaves its change sprite.
                if (m_hero.CurrentHealthPoint > 0f)
                {
                    trnfEff = Instantiate(m_hero.SkillEffect, transform.position, transform.rotation) as Transform;
                    trnfEff.parent = m_trnfChar;

                    float fHealPoint = m_hero.HealthPoint * m_hero.Character.skillAttack;

                    m_hero.AddHealthPoint(m_hero.HealthPoint * m_hero.Character.skillAttack);

                    HealEffect((int)fHealPoint);

                    Destroy(trnfEff.gameObject, m_hero.EffectTime);

                    UISlider uiHp = m_trnfHpBar.Find("Progress Bar").GetComponent<UISlider>();
                    uiHp.value = m_hero.CurrentHealthRatio;

                    if (m_hero.CurrentHealthRatio >= 0.3f)
                    {
                        if (m_trnfDanger != null)
                        {
                            m_trnfDanger.gameObject.SetActive(false);
                        }

                        DisplayChangeOneButton(false);
                    }

                    TextEffect("[00EA37]ヒール![-]");
                }
            }
        }
    }
    
    /// <summary>
    /// Keeps the hero that cast the buff, so the buff is removed from that hero even if the player
    /// switches heroes during the nTm seconds.
    /// </summary>
    private IEnumerator RemoveBuff(string sDv, int nTm)
    {
        CHeroVO hero = m_hero;

        yield return new WaitForSeconds(nTm);

        switch (sDv)
        {
            case "D":
                hero.BuffDefence = 0f;
                break;
            case "A":
                hero.BuffAttack = 0f;
                break;
            case "S":
                hero.BuffAttackSpeed = 0f;
                break;
            case "C":
                hero.BuffCritical = 0f;
                break;
        }
    }

    /// <summary>
    /// Only one floating label exists at a time. The text and outline are written into the prefab
    /// before it is instantiated, so the copy carries them. The label appears 1 unit above
    /// "pos_top", lasts 3 s and is tracked by LateUpdate.
    /// </summary>
    private void TextEffect(string sTxt)
    {
        if (m_trnfTxt != null)
        {
            Destroy(m_trnfTxt.gameObject);
        }

        UILabel uiLabel = m_trnfTxtPrf.Find("Label").GetComponent<UILabel>();
        uiLabel.text = sTxt;
        uiLabel.effectStyle = UILabel.Effect.Outline;
        uiLabel.effectColor = new Color(255, 255, 255);
        uiLabel.effectDistance = new Vector2(2f, 2f);

        m_trnfTxt = Instantiate(m_trnfTxtPrf, m_trnfChar.Find("pos_top").position, Quaternion.identity) as Transform;
        m_trnfTxt.position = new Vector3(m_trnfChar.position.x, m_trnfChar.Find("pos_top").position.y + 1.0f, m_trnfChar.position.z);
        Destroy(m_trnfTxt.gameObject, 3f);
    }

    /// <summary>
    /// The selected skill is read before the first yield, which StartCoroutine runs at once, so the
    /// later reset of SelectedSkillIndex does not affect it. After SkillDelay it deals SkillCount
    /// ticks spaced SkillDuration apart, then IsFinish resumes auto-attacks. It is started by name,
    /// so DamageProcess can stop it on death.
    /// </summary>
    private IEnumerator StartSkillAttack(Vector3 v3)
    {
        CSkillVO skillVO = m_hero.SkillList[m_hero.SelectedSkillIndex];

        yield return new WaitForSeconds(skillVO.SkillDelay);

        for (int i = 0; i < skillVO.SkillCount; i++)
        {
            GameObject[] gmObjsMons = GameObject.FindGameObjectsWithTag("Monster");

            foreach (GameObject mon in gmObjsMons)
            {
                float fDist = 0f;

                // Damage center: "M" uses the saved target's current position, or the player's
                // once the target is gone, and "P" uses the player's. Any other value leaves fDist
                // at 0, so every monster passes the range test.
                if (skillVO.skillDamageObject == "M")
                {
                    if (m_trgtSkMon2 == null)
                    {
                        v3 = transform.position;
                    }
                    else
                    {
                        v3 = m_trgtSkMon2.transform.position;
                    }

                    fDist = Vector3.Distance(v3, mon.transform.position);
                }
                else if (skillVO.skillDamageObject == "P")
                {
                    fDist = Vector3.Distance(transform.position, mon.transform.position);
                }

                CTutoMonster monster = mon.GetComponent<CTutoMonster>();

                // Monsters within damage range plus ReviseRange plus 0.5 receive "DamagedRange",
                // and the flag is true for the saved skill target.
                if (fDist <= (skillVO.skillDamageRange + monster.ReviseRange + 0.5f))
                {
                    bool bTarget = false;

                    if (m_trgtSkMon2 != null && m_trgtSkMon2 == mon)
                    {
                        bTarget = true;
                    }

                    mon.SendMessage("DamagedRange", new SkillDamage(0, skillVO, bTarget, true));
                }
            }

            yield return new WaitForSeconds(skillVO.SkillDuration);
        }

        StartCoroutine("IsFinish");
    }

    /// <summary>
    /// Applies one hit from the given object if it is tagged "Monster". The damage is the monster's
    /// Ap, doubled on a critical roll, which also shows the player's critical effect, plays sound
    /// 60, shakes the camera and floats text.
    /// </summary>
    private void Damaged(GameObject gmObjMon)
    {
        if (gmObjMon.tag == "Monster")
        {
            CTutoMonster ctmon = gmObjMon.GetComponent<CTutoMonster>();

            float fDmg = ctmon.Ap;

            if (Random.Range(1.0f, 100.0f) <= ctmon.Monster.CriticalRatio * 100f)
            {
                fDmg *= 2f;

                Transform trnfEff = Instantiate(m_hero.CriticalEffect, transform.position, transform.rotation) as Transform;
                Destroy(trnfEff.gameObject, 1f);

                PlaySoundHandler(60);

                Camera.main.SendMessage("OnShakeCamera");

                Transform trnfTxt = Instantiate(m_trnfCrtTxtPrf, m_trnfChar.Find("pos_top").position, Quaternion.identity) as Transform;
                TweenPosition spTip = trnfTxt.GetComponent<TweenPosition>();
                spTip.from = m_trnfChar.Find("pos_top").position + (Vector3.up * 0.4f);
                spTip.to = m_trnfChar.Find("pos_top").position + (Vector3.up * 4f);
                Destroy(trnfTxt.gameObject, 1.0f);
            }

            // Defense reduction: ceil(damage × (1000 + 20E) / (1000 + 20E + DefencePoint)). With
            // Ap 100, EnchantLevel 5 and defense 100 this is 100 × 1100 / 1200 = 91.67, rounded up
            // to 92; a critical hit gives 184.
            int nDmg = (int)Mathf.Ceil(fDmg * ((1000f + 20f * m_hero.EnchantLevel) / (1000f + 20f * m_hero.EnchantLevel + m_hero.DefencePoint)));

            if (ctmon.Monster.AttackedSoundEffect != null)
            {
                audio.PlayOneShot(ctmon.Monster.AttackedSoundEffect);
            }

            // A hit here cannot leave HP below 30% of max: with max 1000, 350 HP minus 92 is 258,
            // which is then topped up by 42 to 300.
            float fMinHp = m_hero.HealthPoint * 0.3f;

            m_hero.AddHealthPoint(-nDmg);

            if (m_hero.CurrentHealthPoint < fMinHp)
            {
                m_hero.AddHealthPoint(fMinHp - m_hero.CurrentHealthPoint);
            }

            DamageEffect(nDmg);
            DamageProcess();
        }
    }

    /// <summary>
    /// Death is handled once. At 0 HP or below, the skill coroutine stops, the hurry-up text and HP
    /// bar are hidden, the death voice plays, the pointer is removed, IsStart is cleared, and
    /// DisplayMessage starts with 1. Otherwise the flinch animation plays only when the player is
    /// idle with no skill selected.
    /// </summary>
    private void DamageProcess()
    {
        UISlider uiHp = null;

        if (m_trnfHpBar != null)
        {
            uiHp = m_trnfHpBar.Find("Progress Bar").GetComponent<UISlider>();
        }

        if (!m_bDead)
        {
            if (m_hero.CurrentHealthPoint <= 0f)
            {
                StopCoroutine("StartSkillAttack");

                m_trnfUIRoot.Find("GameTextPanel/Hurryup").gameObject.SetActive(false);

                if (m_trnfHpBar != null)
                {
                    uiHp.value = 0f;
                    uiHp.alpha = 0f;
                }

                PlaySoundHandler(4);

                m_bDead = true;
                m_animator.SetBool("IsDead", m_bDead);

                if (m_trnfTargetPointer != null)
                {
                    Destroy(m_trnfTargetPointer.gameObject);
                }

                CGameProxy.Instance.IsStart = false;

                StartCoroutine("DisplayMessage", 1);
            }
            else
            {
                if (!IsAttack)
                {
                    if (!IsMove && m_hero.SelectedSkillIndex == -1)
                    {
                        m_bDamage = true;
                    }

                    m_animator.SetBool("IsDamage", m_bDamage);
                }

                if (m_trnfHpBar != null)
                {
                    uiHp.value = m_hero.CurrentHealthRatio;
                }
            }
        }
    }

    /// <summary>
    /// Same label approach as TextEffect: the value is written into the prefab before it is
    /// instantiated. The number floats from 0.5 to 4.5 units above "pos_top" and is removed after
    /// 1.6 s.
    /// </summary>
    private void DamageEffect(float fDmg)
    {
        m_trnfDmgPrf.Find("Label").GetComponent<UILabel>().text = fDmg.ToString();

        Transform trnfDmg = Instantiate(m_trnfDmgPrf, m_trnfChar.Find("pos_top").position, Quaternion.identity) as Transform;
        trnfDmg.position = new Vector3(m_trnfChar.position.x, m_trnfChar.Find("pos_top").position.y + 0.5f, m_trnfChar.position.z);
        TweenPosition spTip = trnfDmg.GetComponent<TweenPosition>();
        spTip.from = m_trnfChar.Find("pos_top").position + (Vector3.up * 0.5f);
        spTip.to = m_trnfChar.Find("pos_top").position + (Vector3.up * 4.5f);
        Destroy(trnfDmg.gameObject, 1.6f);
    }

    /// <summary>
    /// Heal counterpart using the heal number prefab; SkillAttackHandler passes the healed amount
    /// truncated to an integer.
    /// </summary>
    private void HealEffect(float fHeal)
    {
        m_trnfHealPrf.Find("Label").GetComponent<UILabel>().text = fHeal.ToString();

        Transform trnfDmg = Instantiate(m_trnfHealPrf, m_trnfChar.Find("pos_top").position, Quaternion.identity) as Transform;
        trnfDmg.position = new Vector3(m_trnfChar.position.x, m_trnfChar.Find("pos_top").position.y + 0.5f, m_trnfChar.position.z);
        TweenPosition spTip = trnfDmg.GetComponent<TweenPosition>();
        spTip.from = m_trnfChar.Find("pos_top").position + (Vector3.up * 0.5f);
        spTip.to = m_trnfChar.Find("pos_top").position + (Vector3.up * 4.5f);
        Destroy(trnfDmg.gameObject, 1.6f);
    }

    /// <summary>
    /// Skipped after finish or death and while the change sprite "001_change" is showing. With
    /// nothing queued, it shows "001_attack" or "001_attack_dim" to match whether the attack button
    /// is enabled; otherwise it shows the first queued skill's image, with the atlas named after
    /// its first three characters.
    /// </summary>
    private void DisplayOneButton()
    {
        if (!m_bFinish && !m_bDead && m_uiOnButton.normalSprite != "001_change")
        {
            if (m_hero.SkillSeqList.Count == 0)
            {
                if (m_trnfAtkBtn.GetComponent<UIButton>().isEnabled)
                {
                    m_uiOnButton.transform.Find("Background").GetComponent<UISprite>().atlas = m_bundleUIChar.Load("UISkill001", typeof(UIAtlas)) as UIAtlas;
					m_uiOnButton.normalSprite = "001_attack";
					m_uiOnButton.pressedSprite = "001_attack";
					m_uiOnButton.hoverSprite = "001_attack";
					m_uiOnButton.disabledSprite = "001_attack";

					m_uiOnButton.transform.Find("Background").GetComponent<UISprite>().spriteName = "001_attack";
                }
                else
                {
                    m_uiOnButton.transform.Find("Background").GetComponent<UISprite>().atlas = m_bundleUIChar.Load("UISkill001", typeof(UIAtlas)) as UIAtlas;
					m_uiOnButton.normalSprite = "001_attack_dim";
					m_uiOnButton.pressedSprite = "001_attack_dim";
					m_uiOnButton.hoverSprite = "001_attack_dim";
					m_uiOnButton.disabledSprite = "001_attack_dim";

					m_uiOnButton.transform.Find("Background").GetComponent<UISprite>().spriteName = "001_attack_dim";
                }
            }
            else
            {
                m_uiOnButton.transform.Find("Background").GetComponent<UISprite>().atlas = m_bundleUIChar.Load("UISkill" + m_hero.SkillList[m_hero.SkillSeqList[0]].skillImage.Substring(0, 3), typeof(UIAtlas)) as UIAtlas;
				m_uiOnButton.normalSprite = m_hero.SkillList[m_hero.SkillSeqList[0]].skillImage;
				m_uiOnButton.pressedSprite = m_hero.SkillList[m_hero.SkillSeqList[0]].skillImage;
				m_uiOnButton.hoverSprite = m_hero.SkillList[m_hero.SkillSeqList[0]].skillImage;
				m_uiOnButton.disabledSprite = m_hero.SkillList[m_hero.SkillSeqList[0]].skillImage;

				m_uiOnButton.transform.Find("Background").GetComponent<UISprite>().spriteName = m_hero.SkillList[m_hero.SkillSeqList[0]].skillImage;
                m_uiOnButton.isEnabled = true;
            }
        }
    }

    /// <summary>
    /// true switches the button to "001_change". false acts only while that sprite is showing: it
    /// blanks normalSprite so DisplayOneButton's guard lets it redraw.
    /// </summary>
    private void DisplayChangeOneButton(bool bShow)
    {
        if (!m_bFinish && !m_bDead)
        {
            if (bShow)
            {
                m_uiOnButton.transform.Find("Background").GetComponent<UISprite>().atlas = m_bundleUIChar.Load("UISkill001", typeof(UIAtlas)) as UIAtlas;
				m_uiOnButton.normalSprite = "001_change";
				m_uiOnButton.pressedSprite = "001_change";
				m_uiOnButton.hoverSprite = "001_change";
				m_uiOnButton.disabledSprite = "001_change";
            }
            else if (m_uiOnButton.normalSprite == "001_change")
            {
                m_uiOnButton.normalSprite = string.Empty; //force refresh
                DisplayOneButton();
            }
        }
    }

    /// <summary>
    /// Entering a trigger tagged "Warp" advances the tutorial.
    /// </summary>
    void OnTriggerEnter(Collider other)
    {
        if (other.collider.tag == "Warp")
        {
            m_stgCtrl.ProcessTutorial();
        }
    }
}
