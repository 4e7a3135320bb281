/*
 * Describes one skill: its combat numbers, the names of its visual and sound assets, and the
 * prefab and clip objects loaded from an effects bundle and a sounds bundle. Loading happens
 * either in the constructor or later through Init, and m_bInit records whether it has run so that
 * Init loads at most once per instance. Cool time is a separate mutable copy of the cooldown,
 * which callers can change through skillCoolTime and restore with Reset. Clone rebuilds a new
 * instance from the stored names, so the copy reloads its assets and starts with a full cool time.
 */
using UnityEngine;

public class CSkillVO
{
    private int m_nSklCd;
    private string m_sSklNm;
    private float m_fSklAtkPt;
    private float m_fSklRng;
    private float m_fSklDmgRng;
    /// <summary>
    /// This is the fixed cooldown, the reference value that the constructors and Reset copy into
    /// m_fClTm.
    /// </summary>
    private float m_fClDnTm;
    private string m_sSklImg;
    /// <summary>
    /// Current cool time, which starts equal to the cooldown. After construction only the
    /// skillCoolTime setter and Reset change it.
    /// </summary>
    private float m_fClTm;

    /// <summary>
    /// The prefab fields are filled from the effects bundle when loading runs. Each one stays null
    /// when its asset name is empty or loading has not run yet.
    /// </summary>
    private Transform m_trnfSklEffPrb;
    private Transform m_trnfSklAtkdEffPrb;
    private Transform m_trnfSklGrlAtkedEffPrb;
    private Transform m_trnfSklPrjtlEffPrb;
    /// <summary>
    /// The clips come from the sounds bundle under the same rule: null for an empty name or before
    /// loading.
    /// </summary>
    private AudioClip m_acSklSndEff;
    private AudioClip m_acSklAtkdSndEff;
    private string m_sDes;
    private string m_sSklTyp;
    private int m_nEffTm;
    private float m_fIncRatio;
    private string m_sStat;
    private Transform m_trnfSklEff2Prb;
    private string m_sSklEff2Obj;
    private int m_nSklEff2Pos;
    private string m_sDmgObj;

    /// <summary>
    /// This prefab is not named by any constructor argument. It is picked from a fixed table keyed
    /// by the skill type and stat strings.
    /// </summary>
    private Transform m_trnfDebffEff;

    private float m_fSklDelay;
    /// <summary>
    /// Divisor used by skillAttackPoint.
    /// </summary>
    private int m_nSklCnt;
    private float m_fSklDur;

    /// <summary>
    /// True once the asset loads have run, or are set to run in the constructor. Init checks it so
    /// loading is not repeated.
    /// </summary>
    private bool m_bInit;
    /// <summary>
    /// The asset names are kept after construction so that Init can load the objects later and
    /// Clone can pass them to a new instance.
    /// </summary>
    private string m_sSklEff;
    private string m_sSklAtkdEff;
    private string m_sSklGrlAtkedEff;
    private string m_sSklPrjtlEff;
    private string m_sSklSndEff;
    private string m_sSklAtkdSndEff;
    private string m_sSklEff2;

    /// <summary>
    /// This constructor always loads the assets immediately and marks the instance as initialized.
    /// It behaves like the longer constructor called with bInit true.
    /// </summary>
    public CSkillVO(int nSklCd, string sSklNm, float fSklAtkPt,
        float fSklRng, float fSklDmgRng, float fClDnTm, string sSklImg,
        string sSklEff, string sSklAtkdEff, string sSklGrlAtkedEff, string sSklPrjtlEff,
        string sSklSndEff, string sSklAtkdSndEff, string sDes, string sSklTyp, int nEffTm, float fIncRatio,
        string sStat, string sSklEff2, string sSklEff2Obj,
        int nSklEff2Pos, string sDmgObj, float fSklDelay, int nSklCnt, float fSklDur)
    {
        m_nSklCd = nSklCd;
        m_sSklNm = sSklNm;
        m_fSklAtkPt = fSklAtkPt;
        m_fSklRng = fSklRng;
        m_fSklDmgRng = fSklDmgRng;
        m_fClDnTm = fClDnTm;
        // Cool time starts full, equal to the cooldown.
        m_fClTm = fClDnTm;
        m_sSklImg = sSklImg;
        m_sDes = sDes;
        m_sSklTyp = sSklTyp;
        m_nEffTm = nEffTm;
        m_fIncRatio = fIncRatio;
        m_sStat = sStat;
        m_sSklEff2Obj = sSklEff2Obj;
        m_nSklEff2Pos = nSklEff2Pos;
        m_sDmgObj = sDmgObj;

        m_sSklEff = sSklEff;
        m_sSklAtkdEff = sSklAtkdEff;
        m_sSklGrlAtkedEff = sSklGrlAtkedEff;
        m_sSklPrjtlEff = sSklPrjtlEff;
        m_sSklAtkdSndEff = sSklAtkdSndEff;
        m_sSklSndEff = sSklSndEff;
        m_sSklEff2 = sSklEff2;

        m_fSklDelay = fSklDelay;
        m_nSklCnt = nSklCnt;
        m_fSklDur = fSklDur;

        m_bInit = true;

        // Every effect prefab comes from this one bundle. Each load is skipped when its name is
        // empty, leaving that field null. The as cast yields null when the loaded asset is not a
        // Transform.
        AssetBundle a = CGameProxy.Instance.GetAssetBundle("Effects001.unity3d");
        if (sSklEff != string.Empty) { m_trnfSklEffPrb = a.Load(sSklEff, typeof(Transform)) as Transform; }
        if (sSklAtkdEff != string.Empty) { m_trnfSklAtkdEffPrb = a.Load(sSklAtkdEff, typeof(Transform)) as Transform; }
        if (sSklGrlAtkedEff != string.Empty) { m_trnfSklGrlAtkedEffPrb = a.Load(sSklGrlAtkedEff, typeof(Transform)) as Transform; }
        if (sSklPrjtlEff != string.Empty) { m_trnfSklPrjtlEffPrb = a.Load(sSklPrjtlEff, typeof(Transform)) as Transform; }
        if (sSklEff2 != string.Empty) { m_trnfSklEff2Prb = a.Load(sSklEff2, typeof(Transform)) as Transform; }
        // The debuff prefab depends on both strings. For example, type T with stat P loads
        // rpmfx_debuff_poison, but type S with stat P loads rpmfx_debuff_fear. The comparisons are
        // case-sensitive, and any pair not listed leaves m_trnfDebffEff null.
        if (m_sSklTyp == "T")
        {
            if (m_sStat == "P")
                m_trnfDebffEff = a.Load("rpmfx_debuff_poison", typeof(Transform)) as Transform;
            else if (m_sStat == "B")
                m_trnfDebffEff = a.Load("rpmfx_debuff_blood", typeof(Transform)) as Transform;
            else if (m_sStat == "F")
                m_trnfDebffEff = a.Load("rpmfx_debuff_fire", typeof(Transform)) as Transform;
        }
        else if (m_sSklTyp == "D")
        {
            if (m_sStat == "A")
                m_trnfDebffEff = a.Load("rpmfx_debuff_attack_down", typeof(Transform)) as Transform;
            else if (m_sStat == "D")
                m_trnfDebffEff = a.Load("rpmfx_debuff_shield", typeof(Transform)) as Transform;
            else if (m_sStat == "S")
                m_trnfDebffEff = a.Load("rpmfx_debuff_attack_slow", typeof(Transform)) as Transform;
        }
        else if (m_sSklTyp == "S")
        {
            if (m_sStat == "S")
            {
                m_trnfDebffEff = a.Load("rpmfx_debuff_stun", typeof(Transform)) as Transform;
            }
            else if (m_sStat == "I")
            {
                m_trnfDebffEff = a.Load("rpmfx_debuff_ice", typeof(Transform)) as Transform;
            }
            else if (m_sStat == "P")
            {
                m_trnfDebffEff = a.Load("rpmfx_debuff_fear", typeof(Transform)) as Transform;
            }
            else if (m_sStat == "L")
            {
                m_trnfDebffEff = a.Load("rpmfx_debuff_lightning2", typeof(Transform)) as Transform;
            }
        }

        // The same variable is reused for the sound bundle, so all effect loads finish before any
        // clip loads. A clip is loaded only when its name is non-empty.
        a = CGameProxy.Instance.GetAssetBundle("Sounds001.unity3d");
        if (sSklSndEff != string.Empty) { m_acSklSndEff = a.Load(sSklSndEff, typeof(AudioClip)) as AudioClip; }
        if (sSklAtkdSndEff != string.Empty) { m_acSklAtkdSndEff = a.Load(sSklAtkdSndEff, typeof(AudioClip)) as AudioClip; }
    }

    /// <summary>
    /// With bInit true this matches the shorter constructor. With bInit false it stores only the
    /// values and names, and every prefab, clip and debuff field stays null until Init runs.
    /// </summary>
    public CSkillVO(int nSklCd, string sSklNm, float fSklAtkPt,
                    float fSklRng, float fSklDmgRng, float fClDnTm, string sSklImg,
                    string sSklEff, string sSklAtkdEff, string sSklGrlAtkedEff, string sSklPrjtlEff,
                    string sSklSndEff, string sSklAtkdSndEff, string sDes, string sSklTyp, int nEffTm, float fIncRatio,
                    string sStat, string sSklEff2, string sSklEff2Obj,
                    int nSklEff2Pos, string sDmgObj, float fSklDelay, int nSklCnt, float fSklDur, bool bInit)
    {
        m_nSklCd = nSklCd;
        m_sSklNm = sSklNm;
        m_fSklAtkPt = fSklAtkPt;
        m_fSklRng = fSklRng;
        m_fSklDmgRng = fSklDmgRng;
        m_fClDnTm = fClDnTm;
        m_fClTm = fClDnTm;
        m_sSklImg = sSklImg;
        m_sDes = sDes;
        m_sSklTyp = sSklTyp;
        m_nEffTm = nEffTm;
        m_fIncRatio = fIncRatio;
        m_sStat = sStat;
        m_sSklEff2Obj = sSklEff2Obj;
        m_nSklEff2Pos = nSklEff2Pos;
        m_sDmgObj = sDmgObj;

        m_sSklEff = sSklEff;
        m_sSklAtkdEff = sSklAtkdEff;
        m_sSklGrlAtkedEff = sSklGrlAtkedEff;
        m_sSklPrjtlEff = sSklPrjtlEff;
        m_sSklAtkdSndEff = sSklAtkdSndEff;
        m_sSklSndEff = sSklSndEff;
        m_sSklEff2 = sSklEff2;

        m_fSklDelay = fSklDelay;
        m_nSklCnt = nSklCnt;
        m_fSklDur = fSklDur;

        // The flag is stored as passed, so Init can tell whether loading still has to happen.
        m_bInit = bInit;

        // This load block repeats the one in the shorter constructor and the one in Init, so a
        // change to the asset table or bundle names has to be made in all three places.
        if (bInit)
        {
            AssetBundle a = CGameProxy.Instance.GetAssetBundle("Effects001.unity3d");
            if (sSklEff != string.Empty) { m_trnfSklEffPrb = a.Load(sSklEff, typeof(Transform)) as Transform; }
            if (sSklAtkdEff != string.Empty) { m_trnfSklAtkdEffPrb = a.Load(sSklAtkdEff, typeof(Transform)) as Transform; }
            if (sSklGrlAtkedEff != string.Empty) { m_trnfSklGrlAtkedEffPrb = a.Load(sSklGrlAtkedEff, typeof(Transform)) as Transform; }
            if (sSklPrjtlEff != string.Empty) { m_trnfSklPrjtlEffPrb = a.Load(sSklPrjtlEff, typeof(Transform)) as Transform; }
            if (sSklEff2 != string.Empty) { m_trnfSklEff2Prb = a.Load(sSklEff2, typeof(Transform)) as Transform; }
            if (m_sSklTyp == "T")
            {
                if (m_sStat == "P")
                    m_trnfDebffEff = a.Load("rpmfx_debuff_poison", typeof(Transform)) as Transform;
                else if (m_sStat == "B")
                    m_trnfDebffEff = a.Load("rpmfx_debuff_blood", typeof(Transform)) as Transform;
                else if (m_sStat == "F")
                    m_trnfDebffEff = a.Load("rpmfx_debuff_fire", typeof(Transform)) as Transform;
            }
            else if (m_sSklTyp == "D")
            {
                if (m_sStat == "A")
                    m_trnfDebffEff = a.Load("rpmfx_debuff_attack_down", typeof(Transform)) as Transform;
                else if (m_sStat == "D")
                    m_trnfDebffEff = a.Load("rpmfx_debuff_shield", typeof(Transform)) as Transform;
                else if (m_sStat == "S")
                    m_trnfDebffEff = a.Load("rpmfx_debuff_attack_slow", typeof(Transform)) as Transform;
            }
            else if (m_sSklTyp == "S")
            {
                if (m_sStat == "S")
                {
                    m_trnfDebffEff = a.Load("rpmfx_debuff_stun", typeof(Transform)) as Transform;
                }
                else if (m_sStat == "I")
                {
                    m_trnfDebffEff = a.Load("rpmfx_debuff_ice", typeof(Transform)) as Transform;
                }
                else if (m_sStat == "P")
                {
                    m_trnfDebffEff = a.Load("rpmfx_debuff_fear", typeof(Transform)) as Transform;
                }
                else if (m_sStat == "L")
                {
                    m_trnfDebffEff = a.Load("rpmfx_debuff_lightning2", typeof(Transform)) as Transform;
                }
            }

            a = CGameProxy.Instance.GetAssetBundle("Sounds001.unity3d");
            if (sSklSndEff != string.Empty) { m_acSklSndEff = a.Load(sSklSndEff, typeof(AudioClip)) as AudioClip; }
            if (sSklAtkdSndEff != string.Empty) { m_acSklAtkdSndEff = a.Load(sSklAtkdSndEff, typeof(AudioClip)) as AudioClip; }
        }
    }

    /// <summary>
    /// This reads false only for an instance built with bInit false that has not yet been passed
    /// through Init.
    /// </summary>
    public bool IsInit
    {
        get
        {
            return m_bInit;
        }
    }

    public float SkillDelay
    {
        get
        {
            return m_fSklDelay;
        }
    }

    public int SkillCount
    {
        get
        {
            return m_nSklCnt;
        }
    }

    public float SkillDuration
    {
        get
        {
            return m_fSklDur;
        }
    }

    public string Description
    {
        get
        {
            return m_sDes;
        }
    }

    public string skillType
    {
        get
        {
            return m_sSklTyp;
        }
    }

    public string stat
    {
        get
        {
            return m_sStat;
        }
    }

    public int effectTime
    {
        get
        {
            return m_nEffTm;
        }
    }

    public float incRatio
    {
        get
        {
            return m_fIncRatio;
        }
    }

    public string skillName
    {
        get
        {
            return m_sSklNm;
        }
    }

    /// <summary>
    /// Returns the stored attack value split by SkillCount.
    /// </summary>
    public float skillAttackPoint
    {
        get
        {
            // The division is done in float, so 120 with a count of 3 gives 40. A count of 0 gives
            // an infinite value, or NaN when the attack value is also 0, rather than an exception.
            return m_fSklAtkPt/m_nSklCnt;
        }
    }

    public float skillRange
    {
        get
        {
            return m_fSklRng;
        }
    }

    public float skillDamageRange
    {
        get
        {
            return m_fSklDmgRng;
        }
    }

    public float skillCoolDownTime
    {
        get
        {
            return m_fClDnTm;
        }
    }

    public string skillImage
    {
        get
        {
            return m_sSklImg;
        }
    }

    /// <summary>
    /// This is the only writable property here, and the setter applies no range check. Reset puts
    /// the value back to the full cooldown.
    /// </summary>
    public float skillCoolTime
    {
        get
        {
            return m_fClTm;
        }

        set
        {
            m_fClTm = value;
        }
    }

    public string skillDamageObject
    {
        get
        {
            return m_sDmgObj;
        }
    }

    public string skillEffect2Object
    {
        get
        {
            return m_sSklEff2Obj;
        }
    }

    public int skillEffect2Position
    {
        get
        {
            return m_nSklEff2Pos;
        }
    }

    public Transform skillEffect2Prefab
    {
        get
        {
            return m_trnfSklEff2Prb;
        }
    }

    public Transform skillEffectPrefab
    {
        get
        {
            return m_trnfSklEffPrb;
        }
    }

    public Transform skillAttackedEffectPrefab
    {
        get
        {
            return m_trnfSklAtkdEffPrb;
        }
    }

    public Transform skillGeneralAttackedEffectPrefab
    {
        get
        {
            return m_trnfSklGrlAtkedEffPrb;
        }
    }

    public Transform skillProjectileEffectPrefab
    {
        get
        {
            return m_trnfSklPrjtlEffPrb;
        }
    }

    public AudioClip skillSoundEffect
    {
        get
        {
            return m_acSklSndEff;
        }
    }

    public AudioClip skillAttackedSoundEffect
    {
        get
        {
            return m_acSklAtkdSndEff;
        }
    }

    /// <summary>
    /// Null when loading has not run or when the type and stat pair has no entry in the table.
    /// </summary>
    public Transform DebuffEffect
    {
        get
        {
            return m_trnfDebffEff;
        }
    }

    /// <summary>
    /// The copy is built with the constructor that always loads, so it reloads its assets from the
    /// bundles even if this instance was never initialized. Its cool time restarts at the full
    /// cooldown instead of copying the current value.
    /// </summary>
    public CSkillVO Clone()
    {
        return new CSkillVO(m_nSklCd, m_sSklNm, m_fSklAtkPt, m_fSklRng, m_fSklDmgRng, m_fClDnTm, m_sSklImg,
            m_sSklEff, m_sSklAtkdEff, m_sSklGrlAtkedEff, m_sSklPrjtlEff, m_sSklSndEff, m_sSklAtkdSndEff,
            m_sDes, m_sSklTyp, m_nEffTm, m_fIncRatio,
            m_sStat, m_sSklEff2, m_sSklEff2Obj, m_nSklEff2Pos, m_sDmgObj, 
            m_fSklDelay, m_nSklCnt, m_fSklDur);
    }

    /// <summary>
    /// Performs the deferred load for instances built with bInit false. It does nothing when
    /// loading already ran, so calling it more than once repeats no loads.
    /// </summary>
    public void Init()
    {
        if (!m_bInit)
        {
            AssetBundle a = CGameProxy.Instance.GetAssetBundle("Effects001.unity3d");
            if (m_sSklEff != string.Empty) { m_trnfSklEffPrb = a.Load(m_sSklEff, typeof(Transform)) as Transform; }
            if (m_sSklAtkdEff != string.Empty) { m_trnfSklAtkdEffPrb = a.Load(m_sSklAtkdEff, typeof(Transform)) as Transform; }
            if (m_sSklGrlAtkedEff != string.Empty) { m_trnfSklGrlAtkedEffPrb = a.Load(m_sSklGrlAtkedEff, typeof(Transform)) as Transform; }
            if (m_sSklPrjtlEff != string.Empty) { m_trnfSklPrjtlEffPrb = a.Load(m_sSklPrjtlEff, typeof(Transform)) as Transform; }
            if (m_sSklEff2 != string.Empty) { m_trnfSklEff2Prb = a.Load(m_sSklEff2, typeof(Transform)) as Transform; }
            if (m_sSklTyp == "T")
            {
                if (m_sStat == "P")
                    m_trnfDebffEff = a.Load("rpmfx_debuff_poison", typeof(Transform)) as Transform;
                else if (m_sStat == "B")
                    m_trnfDebffEff = a.Load("rpmfx_debuff_blood", typeof(Transform)) as Transform;
                else if (m_sStat == "F")
                    m_trnfDebffEff = a.Load("rpmfx_debuff_fire", typeof(Transform)) as Transform;
            }
            else if (m_sSklTyp == "D")
            {
                if (m_sStat == "A")
                    m_trnfDebffEff = a.Load("rpmfx_debuff_attack_down", typeof(Transform)) as Transform;
                else if (m_sStat == "D")
                    m_trnfDebffEff = a.Load("rpmfx_debuff_shield", typeof(Transform)) as Transform;
                else if (m_sStat == "S")
                    m_trnfDebffEff = a.Load("rpmfx_debuff_attack_slow", typeof(Transform)) as Transform;
            }
            else if (m_sSklTyp == "S")
            {
                if (m_sStat == "S")
                {
                    m_trnfDebffEff = a.Load("rpmfx_debuff_stun", typeof(Transform)) as Transform;
                }
                else if (m_sStat == "I")
                {
                    m_trnfDebffEff = a.Load("rpmfx_debuff_ice", typeof(Transform)) as Transform;
                }
                else if (m_sStat == "P")
                {
                    m_trnfDebffEff = a.Load("rpmfx_debuff_fear", typeof(Transform)) as Transform;
                }
                else if (m_sStat == "L")
                {
                    m_trnfDebffEff = a.Load("rpmfx_debuff_lightning2", typeof(Transform)) as Transform;
                }
            }

            a = CGameProxy.Instance.GetAssetBundle("Sounds001.unity3d");
            if (m_sSklSndEff != string.Empty) { m_acSklSndEff = a.Load(m_sSklSndEff, typeof(AudioClip)) as AudioClip; }
            if (m_sSklAtkdSndEff != string.Empty) { m_acSklAtkdSndEff = a.Load(m_sSklAtkdSndEff, typeof(AudioClip)) as AudioClip; }

            // The flag is set only after every load has returned. If a load throws, the flag stays
            // false and a later call starts the loads again.
            m_bInit = true;
        }
    }

    /// <summary>
    /// Refills the cool time to the full cooldown, so a cooldown of 5 with a current cool time of
    /// 1.2 goes back to 5. No other field changes.
    /// </summary>
    public void Reset()
    {
        m_fClTm = m_fClDnTm;
    }
}
