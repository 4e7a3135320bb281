/*
 * Keeps one hero's progress (experience, level, enchant, stones, active item, battle slot)
 * alongside the shared character data in m_charVO, and derives combat stats from both. Base
 * attack, defence and health come from m_charVO scaled by EnchantLevel. Flat stone and equipment
 * values are added, and the Total* sums of buff, passive, active, debuff, equipment and
 * five-element fractions are applied as (1 + total) multipliers. Battle state such as current
 * health, buffs, cooldowns and the skill queue lives in mutable fields that the setters adjust and
 * Reset clears. Update overwrites progress after snapshotting the previous level and experience
 * ratio.
 */
using UnityEngine;
using System.Collections.Generic;

public class CHeroVO
{
    /// <summary>
    /// Set only through AccountNo; Clone does not carry it, so a clone starts at 0.
    /// </summary>
    private long m_lnAcntNo;

    private int m_nHeroNo;
    private string m_sHeroNm;
    private int m_nAccExpr;
    private int m_nUseIdx;	// 0 -> 활성화 안됨, 0 이상 -> 해당 인덱스의 전투 슬롯
    private int m_nLvl;
    /// <summary>
    /// Divisor of CurrentExperienceRatio.
    /// </summary>
    private int m_nTotExpr;		
    /// <summary>
    /// Subtracted from m_nAccExpr to give CurrentExperience.
    /// </summary>
    private int m_nCurExpr;
    private int m_nEnch;
    private int m_nAccEnchPt;
    private int m_nMaxLvl;
    /// <summary>
    /// Level read by EnchantLevel and so by every stat formula. It starts equal to m_nLvl, the
    /// Experience setter moves it to the level for m_nAccExpr + m_nExpr, and CurrentLevel caps it
    /// at m_nMaxLvl.
    /// </summary>
    private int m_nCurLvl;
    private int m_nRSt;	
    private int m_nGSt;
    private int m_nYSt;
    private int m_nAct;
    /// <summary>
    /// Level held before the last Update; the constructor starts it at m_nLvl.
    /// </summary>
    private int m_fOldLvl;

    private CCharacterVO m_charVO;

    /// <summary>
    /// Current health, kept within [0, HealthPoint] by AddHealthPoint. It is refilled to
    /// HealthPoint by the FiveElemBuff, Multiple and EquipmentHp setters and by LevelUp, Reset and
    /// ResetHealth.
    /// </summary>
    private float m_fCurHthPt;
    /// <summary>
    /// Experience gained since the last Update or Reset; the Experience setter adds it to
    /// m_nAccExpr to find the level.
    /// </summary>
    private int m_nExpr;
    /// <summary>
    /// Set from CurrentExperienceRatio by the constructor and by Update before the new experience
    /// fields are written.
    /// </summary>
    private float m_fOldExpRatio;
    /// <summary>
    /// Only Update sets this, so it is 0 before the first Update.
    /// </summary>
    private int m_nOldAccExpr;
    private bool m_bNew;

    /// <summary>
    /// Buff fractions summed by the Total* properties, where the stat is scaled by (1 + total), so
    /// 0.5 means +50%; m_fBuffCrt instead adds straight to CriticalRatio.
    /// </summary>
    private float m_fBuffDef;
    private float m_fBuffAtk;
    private float m_fBuffAtkSpd;
    private float m_fBuffMvSpd;
    private float m_fSklMvSpd;
    private float m_fBuffCrt;
    private float m_fBuffFE;

    /// <summary>
    /// Subtracted in the Total* sums; move speed has no debuff term.
    /// </summary>
    private float m_fDebuffAtk;
    private float m_fDebuffDef;
    private float m_fDebuffAtkSpd;

    /// <summary>
    /// Passive item fractions, written only through setters and zeroed by Reset.
    /// </summary>
    private float m_fPssItmAtk;
    private float m_fPssItmDef;
    private float m_fPssItmMvSpd;

    /// <summary>
    /// Active item fractions, zeroed by ResetActive.
    /// </summary>
    private float m_fActAtk;
    private float m_fActDef;
    private float m_fActAtkSpd;
    private float m_fActCrt;

    /// <summary>
    /// Counts LevelUp calls that passed the max-level check; Update and Reset clear it.
    /// </summary>
    private int m_nLvlDiff;

    private CEquipmentVO m_eqmtAp;
    private CEquipmentVO m_eqmtDp;
    private CEquipmentVO m_eqmtHp;
    /// <summary>
    /// Guards Init so the character and skills are initialized once per instance.
    /// </summary>
    private bool m_bInit;

    private float m_fBuffGauge;
    /// <summary>
    /// Written by RemoveSevenSkill as CGameProxy.Instance.PlayTime + 30 and zeroed by Reset.
    /// </summary>
    private float m_fSevCltm;
    private bool m_bUseSevenSkill;
    /// <summary>
    /// Last factor of HealthPoint only; stays 1 unless Multiple is set, and Reset leaves it
    /// unchanged.
    /// </summary>
    private float fMult = 1f;

    /// <summary>
    /// Both start at the active item's CooldownTime. AddActiveItemCoolTime and the
    /// ActiveItemCoolTime setter change only m_fActClTm, so m_fActClDwTm keeps the full cooldown.
    /// </summary>
    private float m_fActClTm;
    private float m_fActClDwTm;

    /// <summary>
    /// Indices into SkillList in use order. ResetSkillSeqence fills it as 0..n-1, UseSkill takes an
    /// index out and RechargeSkill appends it at the end.
    /// </summary>
    List<int> m_SkillSeqList = new List<int>();

    #region Mehtods

    /// <summary>
    /// Assignment order matters: m_charVO, m_nCurLvl and m_nEnch must be set before HealthPoint is
    /// read, and m_charVO before ResetSkillSeqence reads SkillList. Equipment is still null here,
    /// so starting health excludes it until EquipmentHp is assigned, and that setter refills
    /// health.
    /// </summary>
    public CHeroVO(int nHeroNo, string sHeroNm, int nAccExpr, int nUseIdx, int nLvl, int nTotExpr, int nCurExpr,
        int nEnch, int nAccEnchPt, int nLvlMax, int nGSt, int nYSt, int nAct, CCharacterVO charVO)
    {
        this.m_nHeroNo = nHeroNo;
        this.m_sHeroNm = sHeroNm;
        this.m_nAccExpr = nAccExpr;
        this.m_nUseIdx = nUseIdx;
        this.m_nCurLvl = this.m_nLvl = nLvl;
        this.m_nTotExpr = nTotExpr;
        this.m_nCurExpr = nCurExpr;
        this.m_nEnch = nEnch;
        this.m_nAccEnchPt = nAccEnchPt;
        this.m_nRSt = 0;
        this.m_nGSt = nGSt;
        this.m_nYSt = nYSt;
        this.m_nAct = nAct;
        this.m_charVO = charVO;
        this.m_fOldExpRatio = this.CurrentExperienceRatio;
        this.m_fOldLvl = this.m_nLvl;
        this.m_nMaxLvl = nLvlMax;
        this.m_fCurHthPt = this.HealthPoint;
        // Reads CGameProxy.Instance, so that object must exist before any hero is built.
        this.m_fActClTm = this.m_fActClDwTm = CGameProxy.Instance.GetActiveItem(m_nAct).CooldownTime;
        ResetSkillSeqence();
    }

    #endregion

    /// <summary>
    /// Enters TotalBuffAttack, TotalBuffDefence and the health ratio in HealthPoint. Because
    /// HealthPoint changes, the setter refills current health to the new maximum.
    /// </summary>
    public float FiveElemBuff
    {
        get { return m_fBuffFE; }
        set
        {
            m_fBuffFE = value;
            m_fCurHthPt = HealthPoint;
        }
    }

    public int AttributeType
    {
        get { return m_charVO.attributeType; }
    }

    public string AttributeColor
    {
        // Builds a format string with one {0} slot wrapped in the character's color tag, e.g.
        // color ff0000 gives "[ff0000]{0}[-]".
        get { return "[" + m_charVO.attributeColor + "]{0}[-]"; }
    }

    public long AccountNo
    {
        get { return m_lnAcntNo; }
        set { m_lnAcntNo = value; }
    }
    /// <summary>
    /// Write-only; scales HealthPoint and refills current health to the scaled value.
    /// </summary>
    public float Multiple
    {
        set { fMult = value; m_fCurHthPt = HealthPoint; }
    }
    // current equipments
    public CEquipmentVO EquipmentAp
    {
        get { return m_eqmtAp; }
        set { m_eqmtAp = value; }
    }

    public CEquipmentVO EquipmentDp
    {
        get { return m_eqmtDp; }
        set { m_eqmtDp = value; }
    }

    /// <summary>
    /// The setter refills current health because the equipment's "hp" ratio and EquipmentValue both
    /// enter HealthPoint.
    /// </summary>
    public CEquipmentVO EquipmentHp
    {
        get { return m_eqmtHp; }
        set { m_eqmtHp = value; m_fCurHthPt = HealthPoint; }
    }

    // skill sequence
    public List<int> SkillSeqList
    {
        get { return m_SkillSeqList; }
    }

    // debuffs
    public int LevelDiff
    {
        get { return m_nLvlDiff; }
        set { m_nLvlDiff = value; }
    }

    public float DebuffAttack
    {
        get { return m_fDebuffAtk; }
        set { m_fDebuffAtk = value; }
    }

    public float DebuffDefense
    {
        get { return m_fDebuffDef; }
        set { m_fDebuffDef = value; }
    }

    public float DebuffAttackSpeed
    {
        get { return m_fDebuffAtkSpd; }
        set { m_fDebuffAtkSpd = value; }
    }

    /// <summary>
    /// Fraction fed to DefencePoint as (1 + total). E.g. buff 0.2, passive 0.1, debuff 0.15 and no
    /// equipment or five-element buff give 0.15, so defence is multiplied by 1.15.
    /// </summary>
    public float TotalBuffDefence
    {
        get
        {
            if (m_eqmtDp != null)
                return m_fBuffDef + m_fPssItmDef + m_fActDef - m_fDebuffDef + m_eqmtDp.GetValue("def") + m_fBuffFE;
            else
                return m_fBuffDef + m_fPssItmDef + m_fActDef - m_fDebuffDef + m_fBuffFE;


        }
    }

    /// <summary>
    /// Same terms as TotalBuffDefence, using the equipment's "atk" value. Only AttackPoint applies
    /// it, not AttackTotalPoint or SkillAttack.
    /// </summary>
    public float TotalBuffAttack
    {
        get
        {
            if (m_eqmtAp != null)
                return m_fBuffAtk + m_fPssItmAtk + m_fActAtk - m_fDebuffAtk + m_eqmtAp.GetValue("atk") + m_fBuffFE;
            else
                return m_fBuffAtk + m_fPssItmAtk + m_fActAtk - m_fDebuffAtk + m_fBuffFE;


        }
    }

    /// <summary>
    /// Unlike attack and defence, this sum has no passive or five-element term.
    /// </summary>
    public float TotalBuffAttackSpeed
    {
        get
        {
			if(m_eqmtAp != null)
			{
				return m_fBuffAtkSpd + m_fActAtkSpd - m_fDebuffAtkSpd + m_eqmtAp.GetValue("atkspd");
			}
			else
			{
				return m_fBuffAtkSpd + m_fActAtkSpd - m_fDebuffAtkSpd;
			}
        }
    }

    public float BuffAttackSpeed
    {
        get { return m_fBuffAtkSpd; }
        set { m_fBuffAtkSpd = value; }
    }

    /// <summary>
    /// Has no debuff term and includes the yellow stone fraction. E.g. buff 0.1 with yellow stone 2
    /// (0.06) gives 0.16, so MoveSpeed is 1.16 times the base.
    /// </summary>
    public float TotalBuffMoveSpeed
    {
        get
        {
            if(m_eqmtDp != null)
				return m_fBuffMvSpd + m_fSklMvSpd + BuffYellowStone + m_fPssItmMvSpd + m_eqmtDp.GetValue("mvspd");
			else
				return m_fBuffMvSpd + m_fSklMvSpd + BuffYellowStone + m_fPssItmMvSpd;
        }
    }

    // active items
    public float ActiveAttack { set { m_fActAtk = value; } }

    public float ActiveDefence { set { m_fActDef = value; } }

    public float ActiveAttackSpeed { set { m_fActAtkSpd = value; } }

    public float ActiveCritical { set { m_fActCrt = value; } }

    // passive items
    public float PassiveAttack { set { m_fPssItmAtk = value; } }

    public float PassiveDefence { set { m_fPssItmDef = value; } }

    public float PassiveMoveSpeed { set { m_fPssItmMvSpd = value; } }

    // stones

    //공격력 고정 수치
    public float BuffRedStone
    {
        get
        {
            // Only the last decimal digit selects the tier: 1 → 42, 2 → 79, 3 → 135, any other
            // digit → 0; e.g. 23 gives 135. The value is added flat to OriginAttackPoint.
            switch (m_nRSt % 10)
            {
                case 1:
                    return 42f;

                case 2:
                    return 79f;

                case 3:
                    return 135f;

                default:
                    return 0;
            }
        }
    }

    public float BuffGreenStone
    {
        get
        {
            // Same digit tiers as BuffRedStone, added flat to OriginDefencePoint; e.g. 31 gives
            // 42.
            switch (m_nGSt % 10)
            {
                case 1:
                    return 42f;

                case 2:
                    return 79f;

                case 3:
                    return 135f;

                default:
                    return 0;
            }
        }
    }

    public float BuffYellowStone
    {
        // Last decimal digit times 0.03, e.g. 12 → 0.06 and 9 → 0.27. A negative count stays
        // negative because C# % keeps the dividend's sign.
        get { return (m_nYSt % 10) * 0.03f; }
    }

    public int SellPrice
    {
        // Doubles per MaxEnchant step: 3 → 100 * 2^2 = 400. MaxEnchant 0 gives 2^-1 = 0.5, which
        // the int cast turns into 0.
        get { return 100 * (int)Mathf.Pow(2,MaxEnchant -1);}
    }

    public float BuffMoveSpeed
    {
        set { m_fBuffMvSpd = value; }
    }

    public float SkillMoveSpeed
    {
        set { m_fSklMvSpd = value; }
    }

    public bool IsNew
    {
        get { return m_bNew; }
        set { m_bNew = value; }
    }

    public int OldAccExperience
    {
        get { return m_nOldAccExpr; }
    }

    public int MaxLevel
    {
        get { return m_nMaxLvl; }
    }

    public int EnchantPoint
    {
        get { return m_nAccEnchPt; }
    }

    public int ActiveItemCode
    {
        get { return m_nAct; }
    }

    public CCharacterVO Character
    {
        get { return m_charVO; }
    }

    public int HeroNo
    {
        get { return this.m_nHeroNo; }
    }

    public string HeroName
    {
        get { return this.m_charVO.characterName; }
    }

    public string ModelName
    {
        get { return this.m_charVO.modelName; }
    }

    public int CurrentLevel
    {
        get
        {
            // The getter writes the cap back into m_nCurLvl. The stat formulas read the field
            // directly, so they see the cap only after this has been read.
            if (this.m_nCurLvl > this.m_nMaxLvl)
            {
                this.m_nCurLvl = this.m_nMaxLvl;
            }
            return this.m_nCurLvl;
        }
    }

    public int Experience
    {
        get
        {
            return this.m_nExpr;
        }
        // Recomputes m_nCurLvl from the accumulated total, e.g. m_nAccExpr 1500 plus 300 looks up
        // the level for 1800. m_nLvl and m_nAccExpr stay unchanged until Update.
        set
        {
            this.m_nExpr = value;
            this.m_nCurLvl = CGameProxy.Instance.GetLevel(this.m_nAccExpr + this.m_nExpr);
        }
    }

    public int LevelTotalExperience
    {
        get { return this.m_nTotExpr; }
    }

    public int TotalExperience
    {
        get { return this.m_nAccExpr; }
    }

    // for comparing the power
    public double CampareExperience
    {
        // Weights the terms by falling factors 100, 10, 1, 0.001 and 0.00001. E.g. experience 50,
        // max enchant 3 and enchant 2 give 5000 + 30 + 3, plus the character and hero numbers as
        // fractional tie-breakers.
        get
        {
            return (((double)(this.m_nAccExpr) * 100.0f) + (double)(this.m_charVO.maxEnchant * 10) +
                    (double)(this.m_nEnch + 1) + ((double)this.m_charVO.CharacterNo * 0.001) + ((double)this.m_nHeroNo * 0.00001));
        }
    }

    public double CampareGrade
    {
        get
        {
            // Factors 1000, 10 and 1 rank max enchant, enchant and m_nLvl, with the same
            // fractional tie-breakers. E.g. max enchant 3, enchant 2 and level 15 give 3000 + 30 +
            // 15.
            return (((double)this.m_charVO.maxEnchant * 1000.0f) + ((double)this.m_nEnch + 1f) * 10.0f +
                (double)this.m_nLvl + ((double)this.m_charVO.CharacterNo * 0.001) + ((double)this.m_nHeroNo * 0.00001));
        }
    }

    public int CurrentExperience
    {
        get
        {
            // E.g. m_nAccExpr 1500 and m_nCurExpr 1200 give 300; with m_nTotExpr 500 the ratio
            // below is 0.6.
            return (this.m_nAccExpr - this.m_nCurExpr);
        }
    }

    /// <summary>
    /// Float division, so m_nTotExpr 0 yields infinity or NaN instead of an exception.
    /// </summary>
    public float CurrentExperienceRatio
    {
        get
        {
            // 현재 경험치 / 다음 레벨까지 필요한 경험치 
            return ((this.m_nAccExpr - this.m_nCurExpr) * 1.0f) / (this.m_nTotExpr * 1.0f);
        }
    }

    public float OldExperienceRatio
    {
        get { return this.m_fOldExpRatio; }
    }

    public int MaxEnchant
    {
        get { return this.m_charVO.maxEnchant; }
    }

    public int Enchant
    {
        get { return this.m_nEnch; }
        set { this.m_nEnch = value; }
    }

    public int Level
    {
        get { return this.m_nLvl; }
    }

    public int OldLevel
    {
        get { return this.m_fOldLvl; }
    }

    public float BuffDefence
    {
        get { return this.m_fBuffDef; }
        set
        {
            this.m_fBuffDef = value;
        }
    }

    public float BuffAttack
    {
        get { return this.m_fBuffAtk; }
        set
        {
            this.m_fBuffAtk = value;
        }
    }

    public float BuffCritical
    {
        get { return this.m_fBuffCrt; }
        set
        {
            this.m_fBuffCrt = value;
        }
    }

    public Transform CharacterPrefab
    {
        get { return this.m_charVO.CharacterPrefab; }
        set { this.m_charVO.CharacterPrefab = value; }
    }

    public List<CSkillVO> SkillList
    {
        get { return this.m_charVO.SkillList; }
    }

    /// <summary>
    /// Same formula as OriginAttackPoint, with GetPrevEnchantLevel in place of EnchantLevel.
    /// </summary>
    public float GetPrevOriginAttackPoint()
    {
        float fRtn = (this.m_charVO.attackPoint * (0.7f + ((0.3f) * GetPrevEnchantLevel()))) + this.BuffRedStone + (m_eqmtAp != null ? m_eqmtAp.EquipmentValue : 0);
        return fRtn;
    }

    public float OriginAttackPoint
    {
        get
        {
            // E.g. attackPoint 100 at EnchantLevel 10 gives 100 * (0.7 + 3) = 370. The red stone
            // value and the equipment's flat EquipmentValue are then added.
            float fRtn = (this.m_charVO.attackPoint * (0.7f + ((0.3f) * this.EnchantLevel))) + this.BuffRedStone + (m_eqmtAp != null ? m_eqmtAp.EquipmentValue : 0);
            return fRtn;
        }
    }

    public float InfoOriginAttackPointInc
    {
        get
        {
            // Returns what the equipment's "atk" ratio adds on top of this base, e.g. 370 * 0.1 =
            // 37; 0 with no attack equipment.
            float fRtn = (this.m_charVO.attackPoint * (0.7f + ((0.3f) * this.EnchantLevel))) + this.BuffRedStone + (m_eqmtAp != null ? m_eqmtAp.EquipmentValue : 0);
            
            if (m_eqmtAp != null)
                return fRtn * m_eqmtAp.GetValue("atk");
            
            return 0;
        }
    }

    public float AttackIncRatio
    {
        get
        {
            // Each read draws a new random value, so two reads differ; a caller needing one roll
            // must read it once.
            double dRdnAtcIncPt = NormalDistributionConfidenceCalculator.NormInv(NormalDistributionConfidenceCalculator.GetRandom());
            return (float)(this.m_charVO.AttackIncRatio * dRdnAtcIncPt / 3.0d);
        }
    }

    public float AttackTotalPoint
    {
        get
        {
            // Unlike AttackPoint, there is no division by attackCount and no TotalBuffAttack
            // factor.
            float fAtcPoint = this.OriginAttackPoint;
            return fAtcPoint * (1.0f + this.AttackIncRatio);
        }
    }

    public float AttackPoint
    {
        get
        {
            // Per-hit damage: the origin value is split across attackCount hits, scaled by (1 +
            // TotalBuffAttack) and then by one random roll.
            float fAtcPoint = this.OriginAttackPoint / this.m_charVO.attackCount;
            fAtcPoint *= (1.0f + TotalBuffAttack);
            return fAtcPoint * (1.0f + this.AttackIncRatio);
        }
    }

    /// <summary>
    /// Enchant level one step below EnchantLevel. E.g. level 10 with enchant 2 gives 10 + 2 + 0.5 =
    /// 12.5 and enchant 1 gives 10.5, but enchant 0 returns 0, not the level.
    /// </summary>
    private float GetPrevEnchantLevel()
    {
        if (this.m_nEnch == 0)
            return 0;

        return ((float)this.m_nCurLvl + ((2 * (this.m_nEnch - 1)) + 0.5f));
    }

    public float EnchantLevel
    {
        get
        {
            // Each enchant adds 2 levels, plus a flat 0.5 once any enchant exists. E.g. level 10
            // with enchant 2 gives 14.5; with enchant 0 it gives just 10.
            if (this.m_nEnch == 0)
                return (float)this.m_nCurLvl;

            return ((float)this.m_nCurLvl + ((2 * this.m_nEnch) + 0.5f));
        }
    }

    public float GetPrevOriginDefencePoint()
    {
        float fRtn = (this.m_charVO.defencePoint * (0.7f + ((0.3f) * GetPrevEnchantLevel()))) + this.BuffGreenStone + (m_eqmtDp != null ? m_eqmtDp.EquipmentValue : 0);
        return fRtn;
    }

    public float OriginDefencePoint
    {
        get
        {
            float fRtn = (this.m_charVO.defencePoint * (0.7f + ((0.3f) * this.EnchantLevel))) + this.BuffGreenStone + (m_eqmtDp != null ? m_eqmtDp.EquipmentValue : 0);
            return fRtn;
        }
    }

    public float InfoOriginDefencePointInc
    {
        get
        {
            float fRtn = (this.m_charVO.defencePoint * (0.7f + ((0.3f) * this.EnchantLevel))) + this.BuffGreenStone + (m_eqmtDp != null ? m_eqmtDp.EquipmentValue : 0);

            if (m_eqmtDp != null)
                return fRtn * m_eqmtDp.GetValue("def");

            return 0;
        }
    }

    public float DefencePoint
    {
        get
        {
            // The flat terms of OriginDefencePoint are multiplied too, so stone and equipment
            // values are also scaled by the buffs.
            float fDfcPoint = OriginDefencePoint * (1.0f + TotalBuffDefence);
            return fDfcPoint;
        }
    }

    public float HealthPoint
    {
        get
        {
			// Health grows with EnchantLevel and is adjusted by defence. E.g. healthPoint 1000,
			// defencePoint 100, EnchantLevel 10: 1000 * 3.7 = 3700, times 1 + 100/1020 ≈ 4062.7,
			// times 1200 / (1200 + 370) ≈ 3105.
			float fHlpntPoint = (this.m_charVO.healthPoint * (0.7f + (0.3f * this.EnchantLevel))) * (1.0f + (this.m_charVO.defencePoint / 1020.0f)) * (1000 + (20f * EnchantLevel)) / ((1000) + (20f * EnchantLevel) + (this.m_charVO.defencePoint * (0.7f + (0.3f * this.EnchantLevel))));

            if (m_eqmtHp != null)
                fHlpntPoint *= (1.0f + m_eqmtHp.GetValue("hp") + m_fBuffFE);
            else
                fHlpntPoint *= (1.0f + m_fBuffFE);

            // The equipment's flat value comes after the ratio, so the "hp" ratio and five-element
            // buff do not scale it, while fMult scales everything.
            fHlpntPoint += (m_eqmtHp != null ? m_eqmtHp.EquipmentValue : 0);
            return fHlpntPoint * fMult;
        }
    }

    public float GetPrevInfoHealthPoint()
    {
		// Like InfoHealthPoint at the previous enchant level, with no equipment ratio,
		// five-element buff or fMult.
		float fHlpntPoint = (this.m_charVO.healthPoint * (0.7f + (0.3f * GetPrevEnchantLevel()))) * (1.0f + (this.m_charVO.defencePoint / 1020.0f)) * (1000 + (20f * GetPrevEnchantLevel())) / ((1000) + (20f * GetPrevEnchantLevel()) + (this.m_charVO.defencePoint * (0.7f + (0.3f * GetPrevEnchantLevel()))));

        fHlpntPoint += (m_eqmtHp != null ? m_eqmtHp.EquipmentValue : 0);
        return fHlpntPoint;
    }

    public float InfoHealthPoint
    {
        get
        {
			// HealthPoint without the equipment ratio, the five-element buff and fMult, keeping
			// only the equipment's flat value.
			float fHlpntPoint = (this.m_charVO.healthPoint * (0.7f + (0.3f * EnchantLevel))) * (1.0f + (this.m_charVO.defencePoint / 1020.0f)) * (1000 + (20f * EnchantLevel)) / ((1000) + (20f * EnchantLevel) + (this.m_charVO.defencePoint * (0.7f + (0.3f * EnchantLevel))));

            fHlpntPoint += (m_eqmtHp != null ? m_eqmtHp.EquipmentValue : 0);
            return fHlpntPoint;
        }
    }

    public float InfoHealthPointInc
    {
        get
        {
            if (m_eqmtHp != null)
            {
				// Uses the base formula only, so the result is what the "hp" ratio adds, before
				// the flat equipment value, five-element buff and fMult.
				float fHlpntPoint = (this.m_charVO.healthPoint * (0.7f + (0.3f * EnchantLevel))) * (1.0f + (this.m_charVO.defencePoint / 1020.0f)) * (1000 + (20f * EnchantLevel)) / ((1000) + (20f * EnchantLevel) + (this.m_charVO.defencePoint * (0.7f + (0.3f * EnchantLevel))));

                return fHlpntPoint * m_eqmtHp.GetValue("hp");
            }

            return 0;
        }
    }

    public float AttackRange
    {
        get { return this.m_charVO.attackRange; }
    }

    public float CurrentHealthPoint
    {
        get { return this.m_fCurHthPt; }
    }

    public float CurrentHealthRatio
    {
        get
        {
            // Non-positive health returns 0 without dividing.
            if (this.m_fCurHthPt <= 0)
            {
                return 0;
            }
            return (this.m_fCurHthPt / this.HealthPoint);
        }
    }

    public float MoveSpeed
    {
        get { return this.m_charVO.moveSpeed * (1f + this.TotalBuffMoveSpeed); }
    }

    public int UseIndex
    {
        get { return this.m_nUseIdx; }
    }

    public int SelectedSkillIndex
    {
        get { return this.m_charVO.selectedSkillIndex; }
        set { this.m_charVO.selectedSkillIndex = value; }
    }

    public string ImageName
    {
        get { return this.m_charVO.imageName; }
    }

    public float SkillRange
    {
        get { return this.m_charVO.skillRange; }
    }

    public float ActiveItemCoolTime
    {
        get { return m_fActClTm; }
        set { m_fActClTm = value; }
    }

    public float ActiveItemCooldownTime
    {
        get { return m_fActClDwTm; }
    }

    public float SkillCoolDownTime
    {
        get { return this.m_charVO.skillCoolDownTime; }
    }

    public float SkillCoolTime
    {
        get { return this.m_charVO.skillCoolTime; }
    }

    public float AttackSpeed
    {
        get { return this.m_charVO.attackSpeed * (1f + this.TotalBuffAttackSpeed); }
    }

    public float SkillDamageRange
    {
        get { return this.m_charVO.skillDamageRange; }
    }

    public float SkillAttack
    {
        get
        {
            return this.m_charVO.skillAttack * this.AttackTotalPoint;
        }
    }

    public float CriticalRatio
    {
        get 
        {
            // Plain sum of fractions, plus the equipment's "crt" value when attack equipment is
            // set.
            if (this.m_eqmtAp != null)
                return m_charVO.criticalRatio + m_fActCrt + m_fBuffCrt + m_eqmtAp.GetValue("crt");

            return this.m_charVO.criticalRatio + m_fActCrt + m_fBuffCrt; 
        }
    }

    public string SkillType
    {
        get { return this.m_charVO.skillType; }
    }

    public Transform DebuffEffect
    {
        get { return this.m_charVO.DebuffEffect; }
    }

    public string Stat
    {
        get { return this.m_charVO.stat; }
    }

    public int EffectTime
    {
        get { return this.m_charVO.effectTime; }
    }

    public float IncRatio
    {
        get { return this.m_charVO.incRatio; }
    }

    public Transform AttackEffect
    {
        get { return this.m_charVO.attackEffect; }
    }

    public Transform Projectile
    {
        get { return this.m_charVO.projectile; }
    }

    public Transform SkillEffect
    {
        get { return this.m_charVO.skillEffect; }
    }

    public Transform SkillProjectileEffect
    {
        get { return this.m_charVO.skillProjectileEffect; }
    }

    public Transform CriticalEffect
    {
        get { return this.m_charVO.criticalEffect; }
    }

    public Transform AttackedEffect
    {
        get { return this.m_charVO.attackedEffect; }
    }

    public Transform SkillGeneralAttackedEffect
    {
        get { return this.m_charVO.skillGeneralAttackedEffect; }
    }

    public Transform SkillAttackedEffect
    {
        get { return this.m_charVO.skillAttackedEffect; }
    }

    public AudioClip RunSoundEffect
    {
        get { return this.m_charVO.runSoundEffect; }
    }

    public AudioClip AttackSoundEffect
    {
        get { return this.m_charVO.attackSoundEffect; }
    }

    public AudioClip DeathVoice
    {
        get { return this.m_charVO.deathVoice; }
    }

    public AudioClip TouchSoundEffect
    {
        get { return this.m_charVO.touchSoundEffect; }
    }

    public AudioClip AttackedSoundEffect
    {
        get { return this.m_charVO.attackedSoundEffect; }
    }

    public AudioClip SkillSoundEffect
    {
        get { return this.m_charVO.skillSoundEffect; }
    }

    public string SkillEffect2Object
    {
        get { return this.m_charVO.skillEffect2Object; }
    }

    public int SkillEffect2Position
    {
        get { return this.m_charVO.skillEffect2Position; }
    }

    public Transform SkillEffect2
    {
        get { return this.m_charVO.skillEffect2Prefab; }
    }

    public string SkillDamageObject
    {
        get { return this.m_charVO.skillDamageObject; }
    }

    public AudioClip SkillAttackedSoundEffect
    {
        get { return this.m_charVO.skillAttackedSoundEffect; }
    }

    public int RedStone
    {
        get
        {
            return m_nRSt;
        }
    }

    public int GreenStone
    {
        get
        {
            return m_nGSt;
        }
    }

    public int YellowStone
    {
        get
        {
            return m_nYSt;
        }
    }

    public int BaseEnchPoint
    {
        get
        {
            // Any MaxEnchant outside 1..7 falls through to 0.
            switch (MaxEnchant)
            {
                case 1:
                    return 100;
                case 2:
                    return 200;
                case 3:
                    return 600;
                case 4:
                    return 1800;
                case 5:
                    return 3600;
                case 6:
                    return 5400;
                case 7:
                    return 10000;
            }
            return 0;
        }
    }

    public float BuffGauge
    {
        get { return this.m_fBuffGauge; }
        set { this.m_fBuffGauge = value; }
    }

    public bool SevenSkillUse
    {
        get { return this.m_bUseSevenSkill; }
        set { this.m_bUseSevenSkill = value; }
    }

    public float CoolTime
    {
        get { return m_fSevCltm; }
        set { this.m_fSevCltm = value; }
    }


    #region Mehtods
    public CHeroVO Clone()
    {
        // The clone's level is m_nCurLvl, not m_nLvl, its m_charVO comes from m_charVO.Clone(),
        // and equipment references are shared. Buffs, m_nExpr, AccountNo and IsNew are not carried
        // over, and assigning EquipmentHp in the initializer refills the clone's health.
        return new CHeroVO(this.m_nHeroNo, this.m_sHeroNm, this.m_nAccExpr, this.m_nUseIdx, this.m_nCurLvl,
            this.m_nTotExpr, this.m_nCurExpr, this.m_nEnch, this.m_nAccEnchPt, this.m_nMaxLvl, this.m_nGSt, this.m_nYSt, 
            m_nAct, this.m_charVO.Clone()) { EquipmentAp = this.m_eqmtAp, EquipmentDp = this.m_eqmtDp, EquipmentHp = this.m_eqmtHp };
    }

    public void Update(int nHeroNo, string sHeroNm, int nAccExpr, int nUseIdx, int nLvl, int nTotExpr, int nCurExpr,
        int nEnch, int nAccEnchPt, int nLvlMax, int nGSt, int nYSt, int nAct)
    {
        // Ignores data for a different hero number. Only progress fields change; buffs, equipment,
        // current health and m_charVO are kept.
        if (this.m_nHeroNo == nHeroNo)
        {
            // These snapshots must come before the overwrites below, or OldExperienceRatio,
            // OldLevel and OldAccExperience would equal the new values.
            this.m_fOldExpRatio = this.CurrentExperienceRatio;
            this.m_fOldLvl = this.m_nLvl;
            this.m_nOldAccExpr = this.m_nAccExpr;
            this.m_sHeroNm = sHeroNm;
            this.m_nAccExpr = nAccExpr;
            this.m_nUseIdx = nUseIdx;
            this.m_nCurLvl = this.m_nLvl = nLvl;
            this.m_nTotExpr = nTotExpr;
            this.m_nCurExpr = nCurExpr;
            this.m_nEnch = nEnch;
            this.m_nAccEnchPt = nAccEnchPt;
            // m_nExpr and m_nLvlDiff restart from 0 with the new totals.
            this.m_nExpr = 0;
            this.m_nLvlDiff = 0;
            this.m_nMaxLvl = nLvlMax;
            this.m_nRSt = 0;
            this.m_nGSt = nGSt;
            this.m_nYSt = nYSt;
            this.m_nAct = nAct;
        }
    }

    public void Init()
    {
        // Runs once per instance; skills already initialized are skipped through their IsInit
        // flag.
        if (!m_bInit)
        {
            m_charVO.Init();
            m_bInit = true;
            for (int i = 0; i < SkillList.Count; i++)
            {
                CSkillVO skillVO = SkillList[i];

                if (!skillVO.IsInit)
                    skillVO.Init();
            }
        }
    }

    public void AddActiveItemCoolTime(float fTm)
    {
        m_fActClTm += fTm;
    }

    public void AddHealthPoint(float fPoint)
    {
        // Clamped to [0, HealthPoint]. E.g. with max 1000, current 950 plus 100 gives 1000, and
        // current 30 minus 50 gives 0.
        m_fCurHthPt += fPoint;
        if (m_fCurHthPt > HealthPoint)
            m_fCurHthPt = HealthPoint;
        else if (m_fCurHthPt < 0)
            m_fCurHthPt = 0;
    }

    public string GetSkillImageByIndex(int nIdx)
    {
        return this.m_charVO.GetSkillImageByIndex(nIdx);
    }

    public void ResetSkillCoolTime(int nIdx)
    {
        this.m_charVO.ResetSkillCoolTime(nIdx);
    }

    public void AddSkillCoolTime(float fTm)
    {
        m_charVO.AddSkillCoolTime(fTm);
    }

    public void AddSkillVO(CSkillVO skillVO)
    {
        m_charVO.AddSkillVO(skillVO);
    }

    public float GetSkillCoolTimeByIndex(int nIdx)
    {
        return this.m_charVO.GetSkillCoolTimeByIndex(nIdx);
    }

    public float GetSkillCoolDownTimeByIndex(int nIdx)
    {
        return this.m_charVO.GetSkillCoolDownTimeByIndex(nIdx);
    }

    public string GetStatByIndex(int nIdx)
    {
        return this.m_charVO.GetStatByIndex(nIdx);
    }

    public int GetEffectTimeByIndex(int nIdx)
    {
        return this.m_charVO.GetEffectTimeByIndex(nIdx);
    }

    public Transform GetSkillEffectByIndex(int nIdx)
    {
        return this.m_charVO.GetSkillEffectByIndex(nIdx);
    }

    public string GetSkillTypeByIndex(int nIdx)
    {
        return this.m_charVO.GetSkillTypeByIndex(nIdx);
    }

    public int RandomLevelUpDiaCount
    {
        get
        {
            // Cost tiers step at levels 10, 20, 30 and 40; e.g. level 25 gives 50, and any level
            // from 40 up gives 300.
            if (m_nLvl < 10)
                return 5;
            else if (m_nLvl < 20)
                return 10;
            else if (m_nLvl < 30)
                return 50;
            else if (m_nLvl < 40)
                return 150;
            else
                return 300;
        }
    }
    #endregion

    public void Reset()
    {
        // Clears battle state only; m_fBuffFE, fMult, equipment and progress fields are kept.
        // Health is refilled before the buffs are zeroed, which is fine because HealthPoint reads
        // none of them.
        m_charVO.Reset();
        m_nExpr = 0;
        m_nLvlDiff = 0;

        m_fCurHthPt = HealthPoint;
        // Reads CGameProxy.Instance again to restore the active item's full cooldown.
        m_fActClTm = m_fActClDwTm = CGameProxy.Instance.GetActiveItem(m_nAct).CooldownTime;
        m_fBuffDef = 0;
        m_fBuffAtk = 0;
        m_fBuffAtkSpd = 0;
        m_fBuffMvSpd = 0;
        m_fSklMvSpd = 0;
        m_fBuffCrt = 0;

        m_fDebuffAtk = 0;
        m_fDebuffAtkSpd = 0;
        m_fDebuffDef = 0;

        m_fPssItmAtk = 0;
        m_fPssItmDef = 0;
        m_fPssItmMvSpd = 0;

        m_fBuffGauge = 0;
        m_fSevCltm = 0;
        m_bUseSevenSkill = false;

        ResetActive();
        ResetSkillSeqence();
    }

    public void LevelUp()
    {
        // Only m_nLvlDiff grows. m_nLvl and m_nCurLvl stay as they are, so this call alone does
        // not change HealthPoint or the refilled health.
        if (m_nLvl < m_nMaxLvl)
        {
            m_nLvlDiff++;
            m_fCurHthPt = HealthPoint;
        }
    }

    public void ResetSkillSeqence()
    {
        // Rebuilds the queue as 0..n-1 from SkillList, which comes from m_charVO.
        m_SkillSeqList.Clear();
        for (int i = 0; i < SkillList.Count; i++)
        {
            m_SkillSeqList.Add(i);
        }
    }

    public void RechargeSkill(int nTh)
    {
        // Appends only when absent, so this path never adds an index twice, and a recharged skill
        // goes to the back.
        for (int i = 0; i < m_SkillSeqList.Count; i++)
        {
            if (m_SkillSeqList[i] == nTh)
                return;
        }
        m_SkillSeqList.Add(nTh);
    }

    public void UseSkill(int nTh)
    {
        // Removes the matching entry; an index not in the list changes nothing.
        for (int i = 0; i < m_SkillSeqList.Count; i++)
        {
            if (m_SkillSeqList[i] == nTh)
                m_SkillSeqList.RemoveAt(i);
        }
    }

    public void ResetActive()
    {
        this.m_fActAtk = 0;
        this.m_fActDef = 0;
        this.m_fActAtkSpd = 0;
        this.m_fActCrt = 0;
    }

    public float GetPsvPer(int nGrade)
    {
        // Adds 5% per grade below MaxEnchant; e.g. MaxEnchant 5 gives 1.1 for grade 3 and 0.95 for
        // grade 6.
        return 1 + ((MaxEnchant - nGrade) * 0.05f);
    }

    public int GetEnchPoint(int nGrade)
    {
        // E.g. MaxEnchant 3 (base 600) at level 30 or more gives 660. Adding 0.3 * 100 accumulated
        // points makes 690, and times GetPsvPer 1.1 for grade 1 that is 759 after truncation.
        return (int)((BaseEnchPoint * (m_nLvl >= 30 ? 1.1f : 1f) + m_nAccEnchPt * 0.3f) * GetPsvPer(nGrade));
    }

    public int GetEnchGold()
    {
        // E.g. MaxEnchant 3 at enchant 2 costs 1000 + 3 * (500 + 200) = 3100.
        return 1000 + (MaxEnchant * ((250 * m_nEnch) + 200));
    }

    public float GetAttackByEnchant(int nEnch)
    {
        // Uses m_nLvl, not m_nCurLvl. E.g. attackPoint 100, level 11, max enchant 3, enchant 2:
        // (100 * 2 + 3 * 0.03 * 100) * 1.06 = 221.54.
        return ((m_charVO.attackPoint * (1 + (m_nLvl - 1) * 0.1f) + (m_charVO.maxEnchant * 0.03f * Mathf.Pow(m_nLvl - 1, 2)))) * (1 + (0.03f * nEnch));
    }

    public float GetDefenceByEnchant(int nEnch)
    {
        return ((m_charVO.defencePoint * (1 + (m_nLvl - 1) * 0.1f) + (m_charVO.maxEnchant * 0.03f * Mathf.Pow(m_nLvl - 1, 2)))) * (1 + (0.03f * nEnch));
    }

    public float GetHealthByEnchant(int nEnch)
    {
        // Same curve as the attack and defence versions, with healthPoint and a 0.1 quadratic
        // factor instead of 0.03.
        return ((m_charVO.healthPoint * (1 + (m_nLvl - 1) * 0.1f) + (m_charVO.maxEnchant * 0.1f * Mathf.Pow(m_nLvl - 1, 2)))) * (1 + (0.03f * nEnch));
    }

    public float GetEnchPer(int nMaxEnch)
    {
        // Falls off with how far nMaxEnch is below this hero's max enchant. E.g. 2 against 5 is a
        // gap of -3, giving 0.1; gaps below -5 give 0.002.
        int nGap = nMaxEnch - m_charVO.maxEnchant;

        if (nGap >= 0)
            return 1f;
        else if (nGap == -1)
            return 0.5f;
        else if (nGap == -2)
            return 0.25f;
        else if (nGap == -3)
            return 0.1f;
        else if (nGap == -4)
            return 0.03f;
        else if (nGap == -5)
            return 0.01f;
        else
            return 0.002f;
    }

    public int GetEnchBonus(int nMaxEnch)
    {
        // Same gap as GetEnchPer; gaps of -4 or lower give 0.
        int nGap = nMaxEnch - m_charVO.maxEnchant;

        if (nGap >= 0)
            return 20;
        else if (nGap == -1)
            return 10;
        else if (nGap == -2)
            return 5;
        else if (nGap == -3)
            return 2;

        return 0;
    }

    public void ResetHealth()
    {
        m_fCurHthPt = HealthPoint;
    }

    public void UseSevenSkill()
    {
        // Stacks fixed buffs and heals 10% of HealthPoint, capped by AddHealthPoint. These buffs
        // do not enter HealthPoint, so the maximum stays the same.
        m_fBuffAtk += 0.5f;
        m_fBuffDef += 0.5f;
        m_fBuffAtkSpd += 0.3f;
        m_fBuffMvSpd += 0.3f;
        SevenSkillUse = true;
        AddHealthPoint(HealthPoint * 0.1f);
    }

    public void RemoveSevenSkill()
    {
        // Subtracts the buffs only when the flag is set, then writes PlayTime + 30 into CoolTime.
        if (m_bUseSevenSkill)
        {
            m_fBuffAtk -= 0.5f;
            m_fBuffDef -= 0.5f;
            m_fBuffAtkSpd -= 0.3f;
            m_fBuffMvSpd -= 0.3f;
            m_fSevCltm = CGameProxy.Instance.PlayTime + 30f;
        }
    }
}
