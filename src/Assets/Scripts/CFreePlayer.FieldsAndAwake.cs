/*
 * Holds the state of a player-controlled character that derives from CCharacter: prefab and effect
 * references, audio clips, UI widgets, status flags, debuff counters and the current targets, with
 * properties that expose them. Awake fills the three-slot hero array from the game proxy. Several
 * property setters do more than store a value. IsStop starts a coroutine, TargetMonster respawns
 * the selection marker and passes the target on to the summon, and IsAttack destroys the attack
 * effect. AutoPlay writes a flag shared through CGameProxy.Instance and toggles a UI object, so
 * m_trnfUIRoot must be assigned before it is set.
 */
using UnityEngine;
using System.Collections.Generic;

public partial class CFreePlayer : CCharacter
{
	
	private const int N_SMN_TIME = 15;
	
	private const float STOP_GAP = 0f;
	
	private Transform m_trnfRunEffPrf;
	
	private Transform m_trnfTargetPointerPrf;
	
	private Transform m_trnfMonSelPrf;
	
	private Transform m_trnfHpBarPrf;
	
	private UIButton m_uiImgBtnSkill;
	[SerializeField]
	private Camera camUI;
	
	private List<Transform> m_charImgList = new List<Transform>();
	
	private List<Transform> m_charSkillList = new List<Transform>();
	
	/// <summary>
	/// Fixed at three slots; Awake fills them with the heroes at use indices 0, 1 and 2, in that
	/// order.
	/// </summary>
	private CHeroVO[] m_arrHero = new CHeroVO[3];
	
	private Transform m_trnfCurHero;
	
	private Transform m_trnfRunEff;
	
	private Transform m_trnfTargetPointer;
	
	private Transform m_trnfMonSel;
	
	private Transform m_trnfCharEff;
	
	private Transform m_trnfChgEffPrf;
	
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
	
	private AudioClip m_auDrpJwl;
	
	private AudioClip m_auDrpKey;
	
	private AudioClip m_auMon;
	
	private Transform m_trnfDmgPrf;
	
	private Transform m_trnfHealPrf;
	
	private Transform m_trnfTxtPrf;
	
	private Transform m_trnfChar;
	
	private CHeroVO m_hero;
	
	private bool m_bMove;
	
	private bool m_bAttack;
	
	private bool m_bDead;
	
	private bool m_bDamage;
	
	private bool m_bFinish;
	
	private bool m_bReady = true;
	
	private bool bFirst = true;
	
	private float m_fInRatio = 1f;
	
	private float m_fOutRaio = 0.3f;
	
	/// <summary>
	/// Default field-of-view bounds of 57 (upper) and 40 (lower).
	/// </summary>
	private float m_fMaxFOV = 57f;
	
	private float m_fMinFOV = 40f;
	
	private bool m_bStart = true;
	
	private Animator m_animator;
	
	private Transform m_trnfHpBar;
	
	private GameObject m_trgtMon;
	
	private GameObject m_trgtSkMon;
	
	private GameObject m_trgtSkMon2;
	
	private Vector3 m_v3TargetPoint;
	
	private Transform m_trnfEff;
	
	private NavMeshAgent m_navMeshAgent;
	
	private Transform m_trnfSkillButton;
	
	private List<AudioClip> m_lstAc;
	
	private Transform m_trnfUIRoot;
	
	private int m_nGold;
	
	private int m_nJewel;
	
	private int m_nGdKey;
	
	private int m_nSvKey;
	
	private int m_nBrKey;
	
	private bool m_bZoomIn;
	
	private bool m_bZoomOut;
	
	private CFreeStageController m_stgCtrl;

	private int m_nTFingerCnt;

	private bool m_bTouchZoom;
	
	private AssetBundle m_bundleEffs;
	
	private AssetBundle m_bundleSnds;
	
	private UILabel m_lblTimer;
	
	private UILabel m_lblGold;
	
	private Transform m_trnfDanger;

	private Transform m_trnfChg;			// Charging 도는 이펙트
	
	private Transform m_trnfFever;
	
	private Transform m_trnfCrtPrf;
	
	private Transform m_trnfOnePrf;
	
	private Transform m_trnfCrtTxtPrf;
	
	private Transform m_trnfDebffEff;
	
	private Transform m_trnfWingEff1;
	
	private Transform m_trnfWingEff2;
	
	private Transform m_trnfWingBuffEff;
	
	private Transform m_trnfSevCharge;
	
	private Transform m_trnfSevClick;
	
	private bool m_bUseSevenSkill;
	
	private int m_nAtkState;
	
	private int m_nMvState;
	
	private bool m_bNoDmg;
	
	private Transform m_trnfAtkBtn;

	private Transform m_trnfFvrEffPrf;
	private Transform m_trnfFvrEff;

	private Transform m_trnfMinus;
	
	private UIButton m_uiOnButton;
	
	private Transform m_trnfActPrf;
	
	private bool m_bFever;
	
	private UIToggle m_uiToggle;
	
	private UISprite m_uiSprtCrt;
	
	private UILabel m_uiLblDropGold;
	
	private UILabel m_uiLblDropJewel;
	
	private UISprite m_uiSprtSev;
	
	private Transform m_trnfTxt;

	private bool m_bSkill;
	
	private CSummon m_smmn;

	private AssetBundle m_bundleUIChar;
	
	private float m_fIdleTime;	

	private int m_nDv;							// Dividing effect Count
	/// <summary>
	/// Read-only view of m_bFinish.
	/// </summary>
	public bool IsFinish2 {
		get {
			return this.m_bFinish;
		}
	}
	public bool IsDead {
		get {
			return this.m_bDead;
		}
	}

	private Transform m_trnfPosn;				// 캐릭터 발 아래에 있는 Transform

	private Transform m_trnfBld;				// 화상 이펙트를 임시로 담아놓는 Transform

	private Transform m_trnfFire;				// 스킬 사용한 캐릭터(아처) 발 아래에 화상 이펙트를 담아놓는 Transform

	private Transform m_trnfStun;				// 스턴 이펙트를 담아놓는 Transform

	private Transform m_trnfIce;				// 빙결 이펙트를 담아놓는 Transform

	private Transform m_trnfPanic;				// 흑마법 공포 이펙트를 담아놓는 Transform

	private Transform m_trnfElcStk;				// 몬스터 용기사의 스킬에 맞았을 때 나는 이펙트를 담아놓는 Transform

	private int m_nStunCnt;						// 스턴 이펙트의 남아있는 수를 기억하는 변수

	private int m_nIceCnt;						// 빙결 이펙트의 남아있는 수를 기억하는 변수

	private int m_nPanicCnt;					// 흑마법 공포 이펙트의 남아있는 수를 기억하는 변수

	private int m_nEShkCnt;						// 몬스터 용기사의 스킬에 맞았을 때 나는 이펙트의 남아있는 수를 기억하는 변수

	private int m_nDebufAtkTm;					// 공격력 품이 디버프의 남아있는 시간을 기억하는 변수

	private int m_nDebufDefTm;					// 방어력 품이 디버프의 남아있는 시간을 기억하는 변수

	private int m_nDebufAtkSpdTm;				// 공격속도 품이 디버프의 남아있는 시간을 기억하는 변수

	private Transform m_trnfDebufAtk;			// 공격력 품이 디버프를 담아놓는 Transform

	private Transform m_trnfDebufDef;			// 방어력 품이 디버프를 담아놓는 Transform

	private Transform m_trnfDebufAtkSpd;		// 공격속도 품이 디버프를 담아놓는 Transform


	private Transform m_trnfAtkEff;
	private EventDelegate m_evtDlgt;

	private bool m_bSetDir;

	private Transform m_trnfActEff;
	private Transform m_trnfActSkill;			// アクティブアイテムボタン

	private List<GameObject> m_gmObjHit = new List<GameObject>();

	private List<Shader> m_gmObjHitSd = new List<Shader>();

	private bool m_bStop = true;

	/// <summary>
	/// Write-only. Each assignment stores the flag and then starts a coroutine by its string name,
	/// chosen from the global auto flag read at that moment: "GoNext" when auto play is on,
	/// otherwise "IsFinish". Starting by name needs a coroutine method of exactly that name on this
	/// component. Assigning again starts another instance and does not stop the earlier one.
	/// </summary>
	public bool IsStop {
		set {
			this.m_bStop = value;
			if (this.AutoPlay) {
				this.StartCoroutine("GoNext");
			} else {
				this.StartCoroutine("IsFinish");
			}
		}
	}

	public bool IsFever {
		get {
			return this.m_bFever;
		}
	}

	/// <summary>
	/// Prefers the normal target and falls back to the skill target only when m_trgtMon is null.
	/// Unity's overloaded == also treats a destroyed object as null, so a destroyed normal target
	/// yields m_trgtSkMon.
	/// </summary>
	public GameObject TargetMonster2 {
		get {
			if (this.m_trgtMon == null) {
				return this.m_trgtSkMon;
			}
			return this.m_trgtMon;
		}
	}

	public GameObject TargetMonster {
		get {
			return this.m_trgtMon;
		}
		// The old selection marker is destroyed before a new one is spawned, so at most one marker
		// is held here. The value must not be null, because its transform is read right after it
		// is stored.
		set {
			this.m_trgtMon = value;
			if (this.m_trnfMonSel != null) {
				Destroy(this.m_trnfMonSel.gameObject);
			}
			Vector3 pos = this.m_trgtMon.transform.position;
			// Spawned one unit above the target with no rotation and no parent, so it stays where
			// it spawned rather than following the target. Example: a target at (3, 0, 5) gets its
			// marker at (3, 1, 5).
			this.m_trnfMonSel = Instantiate(this.m_trnfMonSelPrf, new Vector3(pos.x, pos.y + 1f, pos.z), Quaternion.identity) as Transform;
			// Keeps the summon's target in step with the player's whenever a summon exists.
			if (this.m_smmn != null) {
				this.m_smmn.TargetMonster = this.m_trgtMon;
			}
		}
	}

	public CHeroVO Hero {
		get {
			return this.m_hero;
		}
	}

	/// <summary>
	/// Backed by CGameProxy.Instance.Auto rather than a field here, so the value is shared with
	/// anything else that reads the proxy.
	/// </summary>
	public bool AutoPlay {
		get {
			return CGameProxy.Instance.Auto;
		}
		set {
			CGameProxy.Instance.Auto = value;
			// Find returns null when "Panel/Auto/Auto_FX" does not exist under the UI root, and
			// the SetActive call would then throw.
			this.m_trnfUIRoot.Find("Panel/Auto/Auto_FX").gameObject.SetActive(CGameProxy.Instance.Auto);
		}
	}

	/// <summary>
	/// Hp and Ap read straight from m_hero, so they need a hero assigned first.
	/// </summary>
	public float Hp {
		get {
			return this.m_hero.CurrentHealthPoint;
		}
	}

	public float Ap {
		get {
			return this.m_hero.AttackPoint;
		}
	}

	public bool IsMove {
		get {
			return this.m_bMove;
		}
		set {
			this.m_bMove = value;
		}
	}

	public bool IsAttack {
		get {
			return this.m_bAttack;
		}
		set {
			this.m_bAttack = value;
			// Only clearing the flag removes the attack effect; setting it to true leaves any
			// existing effect in place.
			if (!this.m_bAttack && this.m_trnfAtkEff != null) {
				Destroy(this.m_trnfAtkEff.gameObject);
			}
		}
	}

	public Transform TopPosition {
		get {
			// Searches for the "pos_top" child on every access and returns null if the model has
			// no such child.
			return this.m_trnfChar.Find("pos_top");
		}
	}

	public UISprite UIspriteSevenSkill {
		get {
			return this.m_uiSprtSev;
		}
	}

	public bool UseSevenSkill {
		get {
			return this.m_bUseSevenSkill;
		}
	}

	public Transform SevenSkillCharge {
		get {
			return this.m_trnfSevCharge;
		}
	}
	
	// Use this for initialization
	private void Awake ()
	{
		// Awake runs before any Start, so the hero slots are filled before other start-up code on
		// this object reads them.
		m_arrHero[0] = CGameProxy.Instance.GetHeroByUseIndex(0);	
		m_arrHero[1] = CGameProxy.Instance.GetHeroByUseIndex(1);
		m_arrHero[2] = CGameProxy.Instance.GetHeroByUseIndex(2);
	}

}
