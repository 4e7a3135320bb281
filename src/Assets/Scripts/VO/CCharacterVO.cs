/*
 * Describes one playable character: fixed combat stats and asset names come from a constructor,
 * and Init() turns those names into Unity objects loaded from asset bundles supplied by
 * CGameProxy. A list of CSkillVO objects plus a selected-skill index backs most skill properties,
 * which all read the skill at that index. Callers must run Init() before the effect, sound and
 * CharacterPrefab properties return anything but null, and must set selectedSkillIndex to a valid
 * index before reading any selected-skill property. Clone() and Reset() both leave the character
 * with no skill selected.
 */
using UnityEngine;
using System.Collections.Generic;
public class CCharacterVO
{
	private int m_nNo;				// 캐릭터번호
    private string m_sNm;			// 캐릭터명
    private string m_sMdlNm;		// 캐릭터모델명
    private string m_sImgNm;		// 캐릭터이미지명
	private string m_sType;			// 캐릭터타입
	private int m_nAttrType;		// 계열: 불: 0, 물: 1, 바람: 2, 땅: 3, 무: 4
	private int m_nMaxEnch;			// 캐릭터등급
	private float m_fAtkPt;			// 공격력
	private int m_nAtkCnt;			// 공격횟수
	private float m_fAtkSpd;		// 공격속도
	private float m_fAtkRng;		// 공격범위
	private float m_fCrtPrb;		// 필살확률
	private float m_fDefPt;			// 방어력
	private float m_fAvdPrb;		// 회피확률
	private float m_fHthPt;			// 체력
	private float m_fMvSpd;			// 이동속도
	
	/// <summary>
	/// Loaded objects, null until Init() runs and left null when the matching effect name is empty.
	/// </summary>
	private Transform m_trnfAtkEff;	// 공격효과
	private Transform m_trnfPrjtlEff;	// 투사체효과
	private Transform m_trnfAtkdEff;	// 피격효과
	private Transform m_trnfCrtEff;	// 필살기효과
	
	/// <summary>
	/// Loaded clips from the sound bundle; like the effect transforms, they stay null until Init()
	/// and for empty names.
	/// </summary>
	private AudioClip m_acRunSndEff;	// 이동음
    private AudioClip m_acAtkSndEff;	// 공격음
    private AudioClip m_acAtkdSndEff;	// 피격음
    private AudioClip m_acDthVoc;		// 사망음
    private AudioClip m_acTchSndEff;	// 터치음
	
	private int m_nAtkInc;			// 레벨당 공격력 증가량 ex) 10 -> 10%, 100 -> 100%
	/// <summary>
	/// Starts equal to the maximum health in every constructor, so each new or cloned character
	/// begins at full health.
	/// </summary>
	private float m_fCurHthPt;		// 현재체력
    private Transform m_trnfCharPrf;// 캐릭터프리팹
	/// <summary>
	/// Only set through the Hero property; 0 until a caller assigns it, and Clone() does not carry
	/// it over.
	/// </summary>
	private int m_nHero;			// 용사여부
	private bool m_bOwn;
    /// <summary>
    /// Independent of the skill selection index; defaults to 0 and, like IsOwn, is not copied by
    /// Clone().
    /// </summary>
    private int m_nSelIdx;          // 선택인덱스

    /// <summary>
    /// Asset names read by Init() and passed again by Clone(); an empty string means no asset to
    /// load.
    /// </summary>
    private string m_sAtkEff;      // 공격
    private string m_sPrjtlEff;    // 투사체
    private string m_sAtkdEff;     // 피격
    private string m_sCrtEff;      // 필살기
    private string m_sRunSndEff;   // 이동음
    private string m_sAtkSndEff;   // 공격음
    private string m_sAtkdSndEff;  // 피격음
    private string m_sDthVoc;      // 사망음
    private string m_sTchSndEff;   // 터치음

	private List<CSkillVO> m_sklList = new List<CSkillVO>();	// 스킬리스트
	/// <summary>
	/// -1 means no skill selected; every property that indexes m_sklList with it throws
	/// ArgumentOutOfRangeException until it holds a value from 0 to SkillList.Count - 1.
	/// </summary>
	private int m_nSelSklIdx = -1;	// 선택된 스킬 인덱스
	
	public CCharacterVO(int nNo, string sNm, string sMdlNm, string sImgNm, string sType, int nAttrType
        , int nMaxEnch, float fAtkPt, int nAtkCnt, float fAtkSpd, float fAtkRng, float fCrtPrb, float fDefPt
        , float fAvdPrb, float fHthPt, float fMvSpd, string sAtkEff, string sPrjtlEff, string sAtkdEff, string sCrtEff, string sRunSndEff
        , string sAtkSndEff, string sAtkdSndEff, string sDthVoc, string sTchSndEff, int nAtkInc)
	{
		m_nNo = nNo;
        m_sNm = sNm;
        m_sMdlNm = sMdlNm;
        m_sImgNm = sImgNm;
		m_sType = sType;
		m_nAttrType = nAttrType;
		m_nMaxEnch = nMaxEnch;
		m_fAtkPt = fAtkPt;
		m_nAtkCnt = nAtkCnt;
		m_fAtkSpd = fAtkSpd;
		m_fAtkRng = fAtkRng;
		m_fCrtPrb = fCrtPrb;
		m_fDefPt = fDefPt;
		m_fAvdPrb = fAvdPrb;
		m_fHthPt = fHthPt;
		m_fMvSpd = fMvSpd;

        m_nAtkInc = nAtkInc;
		
		m_sAtkEff = sAtkEff;
		m_sPrjtlEff = sPrjtlEff;
		m_sAtkdEff = sAtkdEff;
		m_sCrtEff = sCrtEff;

        m_sRunSndEff = sRunSndEff;
        m_sAtkSndEff = sAtkSndEff;
        m_sAtkdSndEff = sAtkdSndEff;
        m_sDthVoc = sDthVoc;
        m_sTchSndEff = sTchSndEff;
		
		// Starts at full health with no skill selected; Reset() restores only the skill selection
		// part.
		m_fCurHthPt = m_fHthPt;
		m_nSelSklIdx = -1;
	}
	
	// without touch sound
	public CCharacterVO(int nNo, string sNm, string sMdlNm, string sImgNm, string sType, int nAttrType
        , int nMaxEnch, float fAtkPt, int nAtkCnt, float fAtkSpd, float fAtkRng, float fCrtPrb, float fDefPt
        , float fAvdPrb, float fHthPt, float fMvSpd, string sAtkEff, string sPrjtlEff, string sAtkdEff, string sCrtEff, string sRunSndEff
        , string sAtkSndEff, string sAtkdSndEff, string sDthVoc, int nAtkInc)
		: this(nNo, sNm, sMdlNm, sImgNm, sType, nAttrType, nMaxEnch, fAtkPt, nAtkCnt, fAtkSpd, fAtkRng, fCrtPrb, fDefPt
			, fAvdPrb, fHthPt, fMvSpd, sAtkEff, sPrjtlEff, sAtkdEff, sCrtEff, sRunSndEff, sAtkSndEff, sAtkdSndEff, sDthVoc, string.Empty, nAtkInc)
	{
	}

	/// <summary>
	/// Stats-only constructor: none of the asset name strings are assigned, so they keep their
	/// default null values rather than string.Empty.
	/// </summary>
	public CCharacterVO(int nNo, string sNm, string sMdlNm, string sImgNm, string sType, int nAttrType
        , int nMaxEnch, float fAtkPt, int nAtkCnt, float fAtkSpd, float fAtkRng, float fCrtPrb, float fDefPt
        , float fAvdPrb, float fHthPt, float fMvSpd, int nAtkInc)
	{
		m_nNo = nNo;
        m_sNm = sNm;
        m_sMdlNm = sMdlNm;
        m_sImgNm = sImgNm;
		m_sType = sType;
		m_nAttrType = nAttrType;
		m_nMaxEnch = nMaxEnch;
		m_fAtkPt = fAtkPt;
		m_nAtkCnt = nAtkCnt;
		m_fAtkSpd = fAtkSpd;
		m_fAtkRng = fAtkRng;
		m_fCrtPrb = fCrtPrb;
		m_fDefPt = fDefPt;
		m_fAvdPrb = fAvdPrb;
		m_fHthPt = fHthPt;
		m_fMvSpd = fMvSpd;

        m_nAtkInc = nAtkInc;

		m_fCurHthPt = m_fHthPt;
		m_nSelSklIdx = -1;
	}
	
    public int SelIdx
    {
        get { return m_nSelIdx; }
        set { m_nSelIdx = value; }
    }

    public bool IsOwn
    {
        get { return m_bOwn; }
        set { m_bOwn = value; }
    }

    public Transform CharacterPrefab
    {
        get { return m_trnfCharPrf; }
        set { m_trnfCharPrf = value; }
    }

    /// <summary>
    /// Loads the model from the bundle on every read instead of using the prefab cached by Init();
    /// the bundle name uses the first three characters of the model name, e.g. "abc01" gives
    /// "Charactersabc.unity3d", so the name needs at least three characters.
    /// </summary>
    public Transform CharacterPrefab2
    {
        get 
        { 
            AssetBundle ab = CGameProxy.Instance.GetAssetBundle("Characters" + m_sMdlNm.Substring(0, 3) + ".unity3d");
            return ab.Load(m_sMdlNm, typeof(Transform)) as Transform;
        }
    }

	public int Hero
	{
		get {return m_nHero;}
		set {m_nHero = value;}
	}
	
	public int CharacterNo
	{
		get {return m_nNo;}
	}

	// 3-digit character code used in prefab names ("Character_Stand" + attribute + code)
	public string code
	{
		get {return m_nNo.ToString("000");}
	}

    public string characterName
    {
        get { return m_sNm; }
    }

    public string modelName
    {
        get { return m_sMdlNm; }
    }

    public string imageName
    {
        get { return m_sImgNm; }
    }

    public string type
    {
        get { return m_sType; }
    }

    public int attributeType
    {
        get { return m_nAttrType; }
    }
	
	public string attributeColor
	{
		get
		{
			// Maps attributes 0 to 3 to fixed hex colour strings; attribute 4 and any other value
			// fall through to the last colour.
			switch (m_nAttrType)
			{
				case 0: return "6BD64B";
				case 1: return "F8826F";
				case 2: return "E7A856";
				case 3: return "D0D0D0";
			}
			
			return "81E3E0";
		}
	}

    public int price
    {
        get
        {
            // Goods code is 10600 plus the grade, e.g. grade 3 looks up 10603; when no goods entry
            // exists the price falls back to 10000.
            CGoodsVO goodsVO = CGameProxy.Instance.GetGoods(10600 + m_nMaxEnch);
            
            if (goodsVO != null)
            {
                return (int)goodsVO.Price;
            }
            
            return 10000;
        }
    }
	
	public int maxEnchant
	{
		get {return m_nMaxEnch;}
	}

    public float attackPoint
    {
        get { return m_fAtkPt; }
    }

    public float attackSpeed
    {
        get { return m_fAtkSpd; }
    }

    public float criticalRatio
    {
        get { return m_fCrtPrb; }
    }

    public int attackCount
    {
        get { return m_nAtkCnt; }
    }

    public float defencePoint
    {
        get { return m_fDefPt; }
    }

    public float avoidRatio
    {
        get { return m_fAvdPrb; }
    }

    public float healthPoint
    {
        get { return m_fHthPt; }
    }

    public float attackRange
    {
        get { return m_fAtkRng; }
    }

    public float moveSpeed
    {
        get { return m_fMvSpd; }
    }

    public Transform attackEffect
    {
        get { return m_trnfAtkEff; }
    }

    public Transform projectile
    {
        get { return m_trnfPrjtlEff; }
    }
	
	public Transform attackedEffect
    {
        get { return m_trnfAtkdEff; }
    }
	
	public Transform criticalEffect
    {
        get { return m_trnfCrtEff; }
    }

    public AudioClip runSoundEffect
    {
        get { return m_acRunSndEff; }
    }

    public AudioClip attackSoundEffect
    {
        get { return m_acAtkSndEff; }
    }

    public AudioClip attackedSoundEffect
    {
        get { return m_acAtkdSndEff; }
    }

    public AudioClip deathVoice
    {
        get { return m_acDthVoc; }
    }

    public AudioClip touchSoundEffect
    {
        get { return m_acTchSndEff; }
    }
	
	public int selectedSkillIndex
	{
		get {return m_nSelSklIdx;}
		set {m_nSelSklIdx = value;}
	}
	
	public List<CSkillVO> SkillList
	{
		get {return m_sklList;}
	}
	
	public float skillDamageRange
	{
		// This and the following skill properties read the currently selected skill, so they share
		// the precondition on m_nSelSklIdx; the skillCoolTime setter also writes into that skill
		// object.
		get {return m_sklList[m_nSelSklIdx].skillDamageRange;}
	}
	
	public float skillCoolDownTime
	{
		get {return m_sklList[m_nSelSklIdx].skillCoolDownTime;}
	}
	
	public float skillCoolTime
	{
		get {return m_sklList[m_nSelSklIdx].skillCoolTime;}
		set {m_sklList[m_nSelSklIdx].skillCoolTime = value;}
	}
	
	public float SkillDelay
	{
		get {return m_sklList[m_nSelSklIdx].SkillDelay;}
	}
	
	public int SkillCount
	{
		get {return m_sklList[m_nSelSklIdx].SkillCount;}
	}
	
	public float SkillDuration
	{
		get {return m_sklList[m_nSelSklIdx].SkillDuration;}
	}
	
	public float skillRange
	{
		get {return m_sklList[m_nSelSklIdx].skillRange;}
	}
	
	public float skillAttack
	{
		get {return m_sklList[m_nSelSklIdx].skillAttackPoint;}
	}

    public string skillType
    {
        get { return m_sklList[m_nSelSklIdx].skillType; }
    }

    public Transform DebuffEffect
    {
        get { return m_sklList[m_nSelSklIdx].DebuffEffect; }
    }

    public string stat
    {
        get { return m_sklList[m_nSelSklIdx].stat; }
    }

    public int effectTime
    {
        get { return m_sklList[m_nSelSklIdx].effectTime; }
    }

    public float incRatio
    {
        get { return m_sklList[m_nSelSklIdx].incRatio; }
    }

    public string skillDamageObject
    {
        get { return m_sklList[m_nSelSklIdx].skillDamageObject; }
    }
	
	public Transform skillEffect
	{
		get {return m_sklList[m_nSelSklIdx].skillEffectPrefab;}
	}
	
	public Transform skillAttackedEffect
	{
		get {return m_sklList[m_nSelSklIdx].skillAttackedEffectPrefab;}
	}

    public Transform skillGeneralAttackedEffect
    {
        get { return m_sklList[m_nSelSklIdx].skillGeneralAttackedEffectPrefab; }
    }

    public Transform skillProjectileEffect
    {
        get { return m_sklList[m_nSelSklIdx].skillProjectileEffectPrefab; }
    }

    public AudioClip skillSoundEffect
    {
        get { return m_sklList[m_nSelSklIdx].skillSoundEffect; }
    }

    public AudioClip skillAttackedSoundEffect
    {
        get { return m_sklList[m_nSelSklIdx].skillAttackedSoundEffect; }
    }

    public string skillEffect2Object
    {
        get { return m_sklList[m_nSelSklIdx].skillEffect2Object; }
    }

    public int skillEffect2Position
    {
        get { return m_sklList[m_nSelSklIdx].skillEffect2Position; }
    }

    public Transform skillEffect2Prefab
    {
        get { return m_sklList[m_nSelSklIdx].skillEffect2Prefab; }
    }
	
	public float AttackIncRatio
    {
        // Float division turns the percentage into a ratio, e.g. 25 gives 0.25; integer division
        // would give 0.
        get { return m_nAtkInc / 100f; }
    }

    public int MaxLevel
    {
        get
        {
			// Grades 1 to 3 share a level cap of 20, each later grade adds 5 up to 40 at grade 7,
			// and any other grade returns 0.
			switch (m_nMaxEnch)
			{
				case 1:
				case 2:
				case 3: return 20;
				case 4: return 25;
				case 5: return 30;
				case 6: return 35;
                case 7: return 40;
			}
			
			return 0;
        }
    }

    public CCharacterVO Clone()
    {
        // The copy is rebuilt from stats and asset names only, so loaded assets, Hero, IsOwn and
        // SelIdx are not carried over and Init() must run again on it.
        CCharacterVO charVO = new CCharacterVO(m_nNo, m_sNm, m_sMdlNm, m_sImgNm, m_sType, m_nAttrType
            , m_nMaxEnch, m_fAtkPt, m_nAtkCnt, m_fAtkSpd, m_fAtkRng, m_fCrtPrb, m_fDefPt, m_fAvdPrb, m_fHthPt
            , m_fMvSpd, m_sAtkEff, m_sPrjtlEff, m_sAtkdEff, m_sCrtEff, m_sRunSndEff, m_sAtkSndEff
            , m_sAtkdSndEff, m_sDthVoc, m_sTchSndEff, m_nAtkInc);

        // Skills are added in list order via each skill's Clone(), keeping indexes aligned so a
        // skill index means the same skill on both objects.
        for (int i = 0; i < m_sklList.Count; i++)
        {
            charVO.SkillList.Add(m_sklList[i].Clone());
        }

        return charVO;
    }

	public void Init()
	{
        // Effects and sounds come from fixed bundle names; GetAssetBundle must return a loaded
        // bundle for the Load calls below to work.
        AssetBundle ab = CGameProxy.Instance.GetAssetBundle("Effects001.unity3d");

		// An empty name skips loading and leaves that field as it was; a Load that finds nothing,
		// or finds an object of another type, leaves null through the as cast.
		if (m_sAtkEff != string.Empty)
		{
			m_trnfAtkEff = ab.Load(m_sAtkEff, typeof(Transform)) as Transform;
		}
		
		if (m_sPrjtlEff != string.Empty)
		{
			m_trnfPrjtlEff = ab.Load(m_sPrjtlEff, typeof(Transform)) as Transform;
		}
		
		if (m_sAtkdEff != string.Empty)
		{
			m_trnfAtkdEff = ab.Load(m_sAtkdEff, typeof(Transform)) as Transform;
		}
		
		if (m_sCrtEff != string.Empty)
		{
			m_trnfCrtEff = ab.Load(m_sCrtEff, typeof(Transform)) as Transform;
		}

        ab = CGameProxy.Instance.GetAssetBundle("Sounds001.unity3d");

        if (m_sRunSndEff != string.Empty)
        {
            m_acRunSndEff = ab.Load(m_sRunSndEff, typeof(AudioClip)) as AudioClip;
        }

        if (m_sAtkSndEff != string.Empty)
        {
            m_acAtkSndEff = ab.Load(m_sAtkSndEff, typeof(AudioClip)) as AudioClip;
        }

        if (m_sAtkdSndEff != string.Empty)
        {
            m_acAtkdSndEff = ab.Load(m_sAtkdSndEff, typeof(AudioClip)) as AudioClip;
        }

        if (m_sDthVoc != string.Empty)
        {
            m_acDthVoc = ab.Load(m_sDthVoc, typeof(AudioClip)) as AudioClip;
        }

        if (m_sTchSndEff != string.Empty)
        {
            m_acTchSndEff = ab.Load(m_sTchSndEff, typeof(AudioClip)) as AudioClip;
        }

        // The character prefab bundle name is built the same way as in CharacterPrefab2, from the
        // first three characters of the model name.
        ab = CGameProxy.Instance.GetAssetBundle("Characters" + m_sMdlNm.Substring(0, 3) + ".unity3d");
        m_trnfCharPrf = ab.Load(m_sMdlNm, typeof(Transform)) as Transform;
	}

    /// <summary>
    /// Clears the skill selection and calls Reset() on each skill; health, loaded assets and other
    /// fields are left unchanged.
    /// </summary>
    public void Reset()
    {
        m_nSelSklIdx = -1;

        for (int i = 0; i < m_sklList.Count; i++)
        {
            m_sklList[i].Reset();
        }
    }
	
	/// <summary>
	/// The index-based getters below read any skill directly by position, independent of
	/// selectedSkillIndex, and need 0 &lt;= nIdx &lt; SkillList.Count.
	/// </summary>
	public string GetSkillImageByIndex(int nIdx)
	{
		return m_sklList[nIdx].skillImage;
	}
	
	public void ResetSkillCoolTime(int nIdx)
	{
		m_sklList[nIdx].skillCoolTime = 0f;
	}
	
	/// <summary>
	/// Adds the same time to every skill's cool time, selected or not, e.g. 0.5 added to values 1.0
	/// and 2.0 gives 1.5 and 2.5.
	/// </summary>
	public void AddSkillCoolTime(float fTm)
	{
		for (int i=0; i<m_sklList.Count;i++)
		{
			m_sklList[i].skillCoolTime += fTm;
		}
	}

	/// <summary>
	/// Appends to the end, so the new skill's index equals the previous SkillList.Count.
	/// </summary>
	public void AddSkillVO(CSkillVO skillVO)
	{
		m_sklList.Add(skillVO);
	}
	
	public float GetSkillCoolTimeByIndex(int nIdx)
	{
		return m_sklList[nIdx].skillCoolTime;
	}
	
	public float GetSkillCoolDownTimeByIndex(int nIdx)
	{
		return m_sklList[nIdx].skillCoolDownTime;
	}
	
	public string GetStatByIndex(int nIdx)
	{
		return m_sklList[nIdx].stat;
	}
	
	public int GetEffectTimeByIndex(int nIdx)
	{
		return m_sklList[nIdx].effectTime;
	}
	
	/// <summary>
	/// Returns skillEffect2Prefab of the given skill, not skillEffectPrefab.
	/// </summary>
	public Transform GetSkillEffectByIndex(int nIdx)
	{
		return m_sklList[nIdx].skillEffect2Prefab;
	}
	
	public string GetSkillTypeByIndex(int nIdx)
	{
		return m_sklList[nIdx].skillType;
	}
}
