/*
 * Declares the player character's state and its startup wiring. Awake picks three heroes from the
 * game proxy singleton, instantiates the UI root and finds the stage controller. It also loads
 * effect prefabs and audio clips from named asset bundles into fields that the rest of the class
 * uses. The properties expose hero stats and targeting, and several setters have side effects:
 * changing the target respawns a selection marker and updates the summon, clearing the attack flag
 * destroys its effect, and setting IsStop starts a coroutine. Setters that touch the UI root or
 * effect prefabs rely on Awake having run first.
 */
using System.Collections.Generic;
using LitJson ;
using UnityEngine;

public partial class CPlayer : CCharacter
{
    #region Member Variables

    private const int N_SMN_TIME = 15;
    private const float STOP_GAP = 0f;

    /// <summary>
    /// Awake fills this with the Char1, Char2 and Char3 panels in that order, so indices 0 to 2
    /// match those panel names.
    /// </summary>
    private List<Transform> m_charImgList = new List<Transform>();
    private List<Transform> m_charSkillList = new List<Transform>();
    private Transform m_trnfCurHero, m_trnfRunEff, m_trnfTargetPointer;
    /// <summary>
    /// Fields ending in Prf hold prefabs loaded in Awake; m_trnfMonSel holds the instance that the
    /// TargetMonster setter spawns from m_trnfMonSelPrf.
    /// </summary>
    private Transform m_trnfRunEffPrf, m_trnfTargetPointerPrf, m_trnfMonSel, m_trnfMonSelPrf, m_trnfCharEff;
    private Transform m_trnfHpBarPrf, m_trnfCrtPrf, m_trnfOnePrf, m_trnfCrtTxtPrf, m_trnfActPrf;
    private Transform m_trnfChgEffPrf;
    private Transform m_trnfDebffEff, m_trnfWingEff1, m_trnfWingEff2, m_trnfWingBuffEff, m_trnfSevCharge,
                      m_trnfSevClick,m_trnfFvrEffPrf, m_trnfFvrEff, m_trnfMinus,m_trnfActEff;
    private Transform m_trnfAtkBtn, m_trnfSkillButton;
    private UIButton m_uiImgBtnSkill, m_uiOnButton;
    private UIToggle m_uiToggle;

    private AudioClip m_auCharChg, m_auReviv, m_auCrt, m_auLvlUp, m_auHrry, m_auHpDn,
                      m_auGetGold, m_auPrtOpen, m_auWarn, m_auActive, m_auSmmn,m_auMon;
    private List<AudioClip> m_lstAc;

    /// <summary>
    /// On this line only m_bReady starts true; the other flags start false.
    /// </summary>
    private bool m_bMove, m_bAttack, m_bDead, m_bDamage, m_bFinish, m_bReady = true;
    private bool m_bZoomIn, m_bZoomIn2, m_bZoomOut, m_bTouchZoom;
    private bool bFirst = true,m_bFever;
    private bool m_bStop,m_bNoDmg;
    private bool m_bUseSevenSkill,m_bSkill, m_bDanger;
    private bool m_bSetDir;
    private bool m_bInWarp = true;
    private Animator m_animator;

    private Transform m_trnfHpBar, m_trnfUIRoot;
    private Transform m_trnfDanger, m_trnfChg, m_trnfFever;
    private CHeroVO m_hero;
    /// <summary>
    /// Three slots, filled in Awake from the proxy before any other setup runs.
    /// </summary>
    private CHeroVO[] m_arrHero = new CHeroVO[3];
    private GameObject m_trgtMon, m_trgtSkMon, m_trgtSkMon2;
    private int m_nGold, m_nJewel;
    private CStageController m_stgCtrl;
    private Vector3 m_v3TargetPoint;
    private int m_nTFingerCnt = 0;
    private int m_nDv;

    private Transform m_trnfEff;
    private UISprite m_uiSprtCrt,m_uiSprtSev;
    private UILabel m_uiLblDropGold, m_uiLblDropJewel;
    private NavMeshAgent m_navMeshAgent;

    private AssetBundle m_bundleEffs;
    private AssetBundle m_bundleSnds;
    private AssetBundle m_bundleUIChar;
    private Transform m_trnfDmgPrf, m_trnfHealPrf, m_trnfTxtPrf, m_trnfTxt;

    private Transform m_trnfChar;
    private Transform m_trnfPosn;
    private UILabel m_lblTimer;
    private CSummon m_smmn;

    private float m_fIdleTime = 0f;
    private float m_fInRatio = 1.0f, m_fOutRaio = 0.3f;
    private float m_fMaxFOV = 50f, m_fMinFOV = 35, m_fRmtFOV = 60;

    private bool m_bStart = true;
    private List<GameObject> m_gmObjHit = new List<GameObject>();
    private List<Shader> m_gmObjHitSd = new List<Shader>();

    private Transform m_trnfBld, m_trnfFire, m_trnfStun, m_trnfIce;
    private Transform m_trnfPanic , m_trnfElcStk;
    private int m_nStunCnt, m_nIceCnt, m_nPanicCnt, m_nEShkCnt;
    private int m_nDebufAtkTm, m_nDebufDefTm, m_nDebufAtkSpdTm;
    private Transform m_trnfDebufAtk, m_trnfDebufDef, m_trnfDebufAtkSpd;

    private Transform m_trnfAtkEff;
    private EventDelegate m_evtDlgt;
    private Camera camUI;

    private int m_nAtkState = 0, m_nMvState = 0;
    #endregion

    #region Properties
    /// <summary>
    /// Write-only. It stores the flag, then starts a coroutine by name: GoNext when auto play is
    /// on, IsFinish otherwise, so the branch depends on the proxy's Auto value at the moment of the
    /// set. Because it starts by string name, StopCoroutine with the same name can stop it.
    /// </summary>
    public bool IsStop
    {
        set
        {
            m_bStop = value;
            if (AutoPlay)
                StartCoroutine("GoNext");
            else
                StartCoroutine("IsFinish");
        }
    }

    public bool IsFever
    {
        get { return m_bFever; }
    }

    /// <summary>
    /// Falls back to the skill target m_trgtSkMon when no normal target is set, so it returns null
    /// only when both are null.
    /// </summary>
    public GameObject TargetMonster2
    {
        get
        {

            if (m_trgtMon == null)
            {
                return m_trgtSkMon;
            }
            else
            {
                return m_trgtMon;
            }
        }
    }

    public GameObject TargetMonster
    {
        get { return m_trgtMon; }
        // The value must not be null, because its transform is read to place the marker. Any
        // previous marker is destroyed first, so this setter keeps at most one. The new marker is
        // placed 1 unit above the target: a target at y 0.5 gets its marker at y 1.5.
        set
        {
            m_trgtMon = value;
            if (m_trnfMonSel != null)
                Destroy(m_trnfMonSel.gameObject);
            m_trnfMonSel = Instantiate(m_trnfMonSelPrf,
                new Vector3(m_trgtMon.transform.position.x, m_trgtMon.transform.position.y + 1.0f, m_trgtMon.transform.position.z),
                Quaternion.identity) as Transform;
            // Keeps the summon, when there is one, aimed at the same monster.
            if (m_smmn != null)
                m_smmn.TargetMonster = m_trgtMon;
        }
    }

    public CHeroVO Hero
    {
        get { return m_hero; }
    }

    /// <summary>
    /// The flag is stored on the proxy singleton, not in this component. The setter also shows or
    /// hides the Auto_FX object, which needs m_trnfUIRoot from Awake.
    /// </summary>
    public bool AutoPlay
    {
        get { return CGameProxy.Instance.Auto; }
        set {
			CGameProxy.Instance.Auto = value;
			m_trnfUIRoot.Find("Panel/Auto/Auto_FX").gameObject.SetActive(CGameProxy.Instance.Auto);
		}
    }

    public float Hp
    {
        get { return m_hero.CurrentHealthPoint; }
    }

    public float Ap
    {
        get { return m_hero.AttackPoint; }
    }

    public bool IsMove
    {
        get { return m_bMove; }
        set { m_bMove = value; }
    }

    public bool IsAttack
    {
        get { return m_bAttack; }
        set
        {
            m_bAttack = value;
            // Clearing the flag removes the attack effect instance if one exists; setting it to
            // true leaves effects alone.
            if (!m_bAttack) {
                if (m_trnfAtkEff != null)
                    Destroy (m_trnfAtkEff.gameObject);
            }
        }
    }

    public Transform TopPosition
    {
        // Searches the character's children on every call and returns null if no child is named
        // pos_top; m_trnfChar must be assigned before use.
        get
        {
            return m_trnfChar.Find ("pos_top");
        }
    }

    public bool UseSevenSkill
    {
        get {
            return m_bUseSevenSkill;
        }
    }

    public UISprite UIspriteSevenSkill
    {
        get {
            return m_uiSprtSev;
        }
    }

    public Transform SevenSkillCharge
    {
        get {
            return m_trnfSevCharge;
        }
    }

    #endregion

    #region Monobehaviours

    void Awake ()
    {
        // When the Tutorial value is Y, the heroes come from the proxy's use indices 0 to 2. Any
        // other value takes the first three entries of TutorialHeroList and sets the current,
        // second and third hero indices to 1, 0 and 2.
        if(CGameProxy.Instance.Tutorial == "Y")
        {
            m_arrHero[0] = CGameProxy.Instance.GetHeroByUseIndex(0);
            m_arrHero[1] = CGameProxy.Instance.GetHeroByUseIndex(1);
            m_arrHero[2] = CGameProxy.Instance.GetHeroByUseIndex(2);
        }
        else
        {
            m_arrHero[0] = CGameProxy.Instance.TutorialHeroList[0];
            m_arrHero[1] = CGameProxy.Instance.TutorialHeroList[1];
            m_arrHero[2] = CGameProxy.Instance.TutorialHeroList[2];
            CGameProxy.Instance.CurrentHeroIndex = 1;
            CGameProxy.Instance.SecondHeroIndex = 0;
            CGameProxy.Instance.ThirdHeroIndex = 2;
        }

        // Instantiate names the copy with a trailing (Clone), so it is renamed to UI Root to keep
        // lookups by that name working.
        m_trnfUIRoot = Instantiate(CGameProxy.Instance.GetAssetBundle("UIRoots.unity3d").Load("UI Root", typeof(Transform))
                                    , new Vector3(0.0f, 0.0f, 0.0f), Quaternion.identity) as Transform;
        m_trnfUIRoot.name = "UI Root";
        // When SOUND is N, the AudioSource on this object is disabled, so clips played through it
        // make no sound.
        if (CGameProxy.Instance.SOUND == "N")
            audio.enabled = false;
        camUI = m_trnfUIRoot.Find ("Camera").GetComponent<Camera> ();

        // The stage controller is located by the scene object name Stage.
        m_stgCtrl = GameObject.Find("Stage").GetComponent<CStageController>();

        m_bundleEffs = CGameProxy.Instance.GetAssetBundle("Effects001.unity3d");
        m_bundleSnds = CGameProxy.Instance.GetAssetBundle("Sounds001.unity3d");

        // These loads only fetch prefabs; nothing appears in the scene until a prefab is
        // instantiated.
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
        m_trnfChgEffPrf = m_bundleEffs.Load ("Ch_change_FX_00", typeof(Transform)) as Transform ;
        m_trnfWingEff1 = m_bundleEffs.Load ("rpmfx_seven_wing_yellow1", typeof(Transform)) as Transform;
        m_trnfWingEff2 = m_bundleEffs.Load ("rpmfx_seven_wing_yellow2", typeof(Transform)) as Transform;
        m_trnfWingBuffEff = m_bundleEffs.Load ("rpmfx_buff_wing", typeof(Transform)) as Transform;
        m_trnfSevCharge = m_bundleEffs.Load ("Seven_sk_fx_light", typeof(Transform)) as Transform;
        m_trnfSevClick = m_bundleEffs.Load ("Seven_sk_fx_light_expset", typeof(Transform)) as Transform;

        // Both wing fields are overwritten with scene instances of the loaded prefabs, created at
        // the origin and kept inactive. From here on they refer to live objects waiting to be
        // shown, not to prefabs.
        m_trnfWingEff1 = Instantiate (m_trnfWingEff1, Vector3.zero, Quaternion.identity) as Transform;
        m_trnfWingEff1.gameObject.SetActive (false);
        m_trnfWingEff2 = Instantiate (m_trnfWingEff2, Vector3.zero, Quaternion.identity) as Transform;
        m_trnfWingEff2.gameObject.SetActive (false);

        m_charImgList.Add(m_trnfUIRoot.Find("Panel/Char1"));
        m_charImgList.Add(m_trnfUIRoot.Find("Panel/Char2"));
        m_charImgList.Add(m_trnfUIRoot.Find("Panel/Char3"));
        m_trnfMinus = m_trnfUIRoot.Find("Panel/ActiveItem/Price");

        m_uiSprtCrt = m_trnfUIRoot.Find ("Panel/GageCrt/Gage").GetComponent<UISprite> ();
        // The critical gauge starts from the proxy's CriticalCountRatio instead of empty;
        // fillAmount expects a value from 0 to 1.
        m_uiSprtCrt.fillAmount = CGameProxy.Instance.CriticalCountRatio;

        m_auCharChg = m_bundleSnds.Load("effect_01_change", typeof(AudioClip)) as AudioClip;
        m_auReviv = m_bundleSnds.Load("001_dg_countinue_001", typeof(AudioClip)) as AudioClip;
        m_auCrt = m_bundleSnds.Load("001_dg_critical_001", typeof(AudioClip)) as AudioClip;
        m_auLvlUp = m_bundleSnds.Load("001_dg_levelup_001", typeof(AudioClip)) as AudioClip;
        m_auHrry = m_bundleSnds.Load("001_dg_hurryup_001", typeof(AudioClip)) as AudioClip;
        m_auHpDn = m_bundleSnds.Load("001_dg_hpdown_001", typeof(AudioClip)) as AudioClip;
        m_auGetGold = m_bundleSnds.Load("001_dg_goldget_003", typeof(AudioClip)) as AudioClip;
        m_auPrtOpen = m_bundleSnds.Load("001_dg_potalopen_001", typeof(AudioClip)) as AudioClip;
        m_auWarn = m_bundleSnds.Load("001_dg_warning_001", typeof(AudioClip)) as AudioClip;
        // Loads the same clip name as m_auReviv, so both fields refer to that sound.
        m_auActive = m_bundleSnds.Load("001_dg_countinue_001", typeof(AudioClip)) as AudioClip;
        m_auSmmn = m_bundleSnds.Load("001_dg_call_001", typeof(AudioClip)) as AudioClip;
        m_auMon = m_bundleSnds.Load("001_mon_beattack_001", typeof(AudioClip)) as AudioClip;

        // Only the bundle handle is kept; Awake loads nothing from it.
        m_bundleUIChar = CGameProxy.Instance.GetAssetBundle("UICharacters.unity3d");
    }

    #endregion
}
