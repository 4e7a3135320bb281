/*
 * Models one monster in play, layering level scaling, per-monster ratios, buffs, debuffs and
 * random variation over a CCharacterVO that supplies base stats, assets and skills. Stat
 * properties are recomputed on every read, and the attack ones draw a new random factor each time.
 * Current health is the only running value and is kept between 0 and HealthPoint. A monster built
 * with bInit false defers CCharacterVO.Init and its skills' Init until Init is called. Reset
 * restores health, buffs, debuffs and skill selection.
 */
using UnityEngine;
using System.Collections.Generic;

public class CMonsterVO {
	private int			m_nMonCd;
	private int			m_nExpr;
	private int			m_nLvl;
	private string		m_sMonTyp;
	private float		m_fScale;
	private int			m_nMinGd;
	private int			m_nMaxGd;
	/// <summary>
	/// Both constructors replace the 0.5 default with a value chosen from the monster type.
	/// </summary>
	private float		m_fMvSpdRatio = 0.5f;
	
	private Vector3		m_v3Pos;
	private Vector3		m_v3Rot;
	private CCharacterVO m_charVO;
	
	private float		m_fCurHthPt;
	
	private float		m_fAtkRatio;
	private float		m_fDefRatio;
	private float		m_fHthRatio;
	
	private float		m_fBuffDef;
	private float		m_fBuffAtk;
	private float		m_fBuffAtkSpd;
	private float		m_fBuffCrt;
	
	private float		m_fDebuffAtk;
	private float		m_fDebuffDef;
	private float		m_fDebuffAtkSpd;
	
	private int			m_nSelIdx;
	
	private bool		m_bInit;
	
	public CMonsterVO(int nMonCd, int nExpr, int nLvl, string sMonTyp, float fScale, int nMinGd, int nMaxGd, float fAtkRatio, float fDefRatio, float fHthRatio, CCharacterVO charVO) {
		this.m_nMonCd = nMonCd;
		this.m_nExpr = nExpr;
		this.m_nLvl = nLvl;
		this.m_sMonTyp = sMonTyp;
		this.m_fScale = fScale;
		this.m_nMinGd = nMinGd;
		this.m_nMaxGd = nMaxGd;
		
		this.m_fAtkRatio = fAtkRatio;
		this.m_fDefRatio = fDefRatio;
		this.m_fHthRatio = fHthRatio;
		
		this.m_charVO = charVO;
		// This constructor always initializes the character data; only the second constructor can
		// defer it.
		this.m_bInit = true;
		
		this.m_charVO.Init();
		
		this.m_fCurHthPt = HealthPoint;
		
		// Type B gets a random 0.5 to 0.6, type D a fixed 0.6, and every other type 0.8 to 1.2, so
		// two monsters of the same type can move at different speeds.
		if(this.m_sMonTyp == "B") {
			this.m_fMvSpdRatio = Random.Range(0.5f, 0.6f);
		}else if(this.m_sMonTyp == "D") {
			this.m_fMvSpdRatio = 0.6f;
		}else {
			this.m_fMvSpdRatio = Random.Range(0.8f, 1.2f);
		}
	}
	
	public CMonsterVO(int nMonCd, int nExpr, int nLvl, string sMonTyp, float fScale, int nMinGd, int nMaxGd, float fAtkRatio, float fDefRatio, float fHthRatio, CCharacterVO charVO, bool bInit) {
		this.m_nMonCd = nMonCd;
		this.m_nExpr = nExpr;
		this.m_nLvl = nLvl;
		this.m_sMonTyp = sMonTyp;
		this.m_fScale = fScale;
		this.m_nMinGd = nMinGd;
		this.m_nMaxGd = nMaxGd;
		
		this.m_fAtkRatio = fAtkRatio;
		this.m_fDefRatio = fDefRatio;
		this.m_fHthRatio = fHthRatio;
		
		this.m_charVO = charVO;
		this.m_bInit = bInit;
		
		if(this.m_bInit) {
			this.m_charVO.Init();
		}
		
		this.m_fCurHthPt = HealthPoint;
		
		if(this.m_sMonTyp == "B") {
			this.m_fMvSpdRatio = Random.Range(0.5f, 0.6f);
		}else if(this.m_sMonTyp == "D") {
			this.m_fMvSpdRatio = 0.6f;
		}else {
			this.m_fMvSpdRatio = Random.Range(0.8f, 1.2f);
		}
	}
	
	public int AttributeType { get { return this.m_charVO.attributeType; } }
	public int SelectIndex { get { return this.m_nSelIdx; } set { this.m_nSelIdx = value; } }
	public float BuffCritical { get { return this.m_fBuffCrt; } set { this.m_fBuffCrt = value; } }
	public float DebuffAttack { get { return this.m_fDebuffAtk; } set { this.m_fDebuffAtk = value; } }
	public float DebuffDefense { get { return this.m_fDebuffDef; } set { this.m_fDebuffDef = value; } }
	public float DebuffAttackSpeed { get { return this.m_fDebuffAtkSpd; } set { this.m_fDebuffAtkSpd = value; } }
	public float CriticalRatio { get { return m_charVO.criticalRatio + this.m_fBuffCrt; } }
	public float MoveSpeedRatio { get { return this.m_fMvSpdRatio; } }
	public string ModelName { get { return m_charVO.modelName; } }
	public int MaxEnchant { get { return this.m_charVO.maxEnchant; } }
	
	public float BuffAttackSpeed { set { this.m_fBuffAtkSpd = value; } }
	
	public int Level { get { return m_nLvl; } }
	
	public float BuffAttack { get { return this.m_fBuffAtk; } set { this.m_fBuffAtk = value; } }
	/// <summary>
	/// Each total subtracts the debuff from the buff. For example, buff 0.2 and debuff 0.3 give
	/// -0.1, which becomes a 10% cut where the total is applied as 1 + total.
	/// </summary>
	public float TotalBuffAttack { get { return this.m_fBuffAtk - this.m_fDebuffAtk;} }
	public float TotalBuffDefence { get { return this.m_fBuffDef - this.m_fDebuffDef; } }
	public float TotalBuffAttackSpeed { get { return this.m_fBuffAtkSpd - this.m_fDebuffAtkSpd; } }
	
	public float Scale { get { return this.m_fScale; } }
	
	public CCharacterVO CharacterVO 	{ get { return this.m_charVO; } }
	public int CharacterNo { get { return this.m_charVO.CharacterNo; } }
	public int Experience 		{ get { return this.m_nExpr; } }
	/// <summary>
	/// Each read draws a new value from the inclusive range, since Unity's integer Random.Range
	/// excludes the maximum.
	/// </summary>
	public int DropGold			{ get { return Random.Range(this.m_nMinGd, this.m_nMaxGd + 1); } }
	public void AddSkillCoolTime(float fTm) { this.m_charVO.AddSkillCoolTime(fTm); }
	
	public int MonsterCode 		{ get { return this.m_nMonCd; } }
	public Vector3 Position 	{ get { return this.m_v3Pos; } set { this.m_v3Pos = value; } }
	public Vector3 Rotation 	{ get { return this.m_v3Rot; } set { this.m_v3Rot = value; } }
	
	public Transform CharacterPrefab 	{ get { return this.m_charVO.CharacterPrefab; } }
	
	public Transform DebuffEffect		{ get { return this.m_charVO.DebuffEffect; } }
	
	public List<CSkillVO> SkillList 	{ get { return this.m_charVO.SkillList;	} }

	public float SkillDamageRange { get { return this.m_charVO.skillDamageRange; } }
		
	public float AttackIncRatio {
		get {
			// A fresh random value is drawn on every read, scaled by the character's
			// AttackIncRatio and divided by 3.
			double tmp = NormalDistributionConfidenceCalculator.NormInv(NormalDistributionConfidenceCalculator.GetRandom());
			return (float)(this.m_charVO.AttackIncRatio * tmp / 3);
		}
	}
	
	public float AttackTotalPoint { 
		get {
			// Level scaling is 0.7 + 0.3 × level, so level 1 gives 1.0 and level 5 gives 2.2.
			float tmp = this.m_charVO.attackPoint * (0.7f + 0.3f * this.m_nLvl) * this.m_fAtkRatio; 
			return tmp * (1 + AttackIncRatio);
		} 
	}
	
	public float AttackPoint { 
		get {
			// The total is split across attackCount hits, then the attack buff total and another
			// (1 + AttackIncRatio) factor are applied. That factor comes from a separate draw from
			// the one inside AttackTotalPoint.
			float atkPt = AttackTotalPoint / this.m_charVO.attackCount;
			
			atkPt *= (1 + TotalBuffAttack);
			
			return atkPt * (1 + AttackIncRatio);
			
		}
    }
	
	public float DefencePoint { 
		get {
			// Uses the same level scaling as attack, multiplied by the defence ratio and by 1 +
			// TotalBuffDefence.
			float tmp = this.m_charVO.defencePoint * (0.7f + 0.3f * this.m_nLvl) * this.m_fDefRatio; 
			tmp *= (1 + TotalBuffDefence);
			
			return tmp;
		} 
	}
	
	public float HealthPoint { 
		get {
			float tmp = this.m_charVO.healthPoint * (0.7f + 0.3f * this.m_nLvl) ;
			// Defence raises health by (1 + def/1020) and lowers it by (1000 + 20L)/(1000 + 20L +
			// scaled def). At level 1 both factors reduce to 1020-based terms and cancel, so
			// health is simply healthPoint × ratio. At level 2 with defence 100, the factor is
			// 1.098 × 1040/1170 ≈ 0.976.
			tmp = tmp * (1 + this.m_charVO.defencePoint / 1020.0f) * (1000 + 20 * this.m_nLvl) / (1000 + 20 * this.m_nLvl + this.m_charVO.defencePoint * (0.7f + 0.3f * this.m_nLvl));
			
			return tmp * this.m_fHthRatio; 
		} 
	}
	
	public float AttackRange 	{ get { return this.m_charVO.attackRange; } }
	
	public float CurrentHealthPoint { get { return this.m_fCurHthPt; } }
	
	public float CurrentHealthRatio { 
		get { 
			// HealthPoint has no buff term, so buffs do not change this ratio; health at or below
			// 0 reports 0.
			if(this.m_fCurHthPt <= 0) return 0.0f;
			
			return (this.m_fCurHthPt / this.HealthPoint); 
		} 
	}
	
	public float MoveSpeed { get { return this.m_charVO.moveSpeed * this.m_fMvSpdRatio; } }	
	public float SkillAttack 	{ get { return this.m_charVO.skillAttack * AttackTotalPoint;  } }	
	public string Type 			{ get { return this.m_sMonTyp; } }
	public int SelectedSkillIndex { get { return this.m_charVO.selectedSkillIndex; } set { this.m_charVO.selectedSkillIndex = value; } }	
	public float SkillRange 	{ get { return this.m_charVO.skillRange; } }	
	public string SkillType 	{ get { return this.m_charVO.skillType; } }	
	public string Stat 			{ get { return this.m_charVO.stat; } }	
	public float BuffDefence 	{ get { return this.m_fBuffDef; } set { this.m_fBuffDef = value; } }
	
	public int EffectTime 		{ get { return this.m_charVO.effectTime; } }
	
	public float IncRatio 		{ get { return m_charVO.incRatio; } }
	public string SkillDamageObject { get { return m_charVO.skillDamageObject; } }
	public Transform SkillEffect2 { get { return m_charVO.skillEffect2Prefab; } }
	public Transform SkillProjectileEffect { get { return m_charVO.skillProjectileEffect; } }
	public Transform AttackEffect { get { return m_charVO.attackEffect; } }
	public Transform SkillEffect  { get { return m_charVO.skillEffect; } }
	public Transform Projectile 	{ get { return m_charVO.projectile; } }
	public AudioClip AttackSoundEffect { get { return m_charVO.attackSoundEffect; } }
	public AudioClip DeathVoice { get { return m_charVO.deathVoice; } }
	public AudioClip SkillSoundEffect { get { return m_charVO.skillSoundEffect; } }
	public AudioClip RunSoundEffect { get { return m_charVO.runSoundEffect; } }
	public AudioClip AttackedSoundEffect { get { return m_charVO.attackedSoundEffect; } }
	public Transform SkillGeneralAttackedEffect { get { return this.m_charVO.skillGeneralAttackedEffect; } }
	public Transform SkillAttackedEffect { get { return this.m_charVO.skillAttackedEffect; } }
	public Transform AttackedEffect { get { return this.m_charVO.attackedEffect; } }
	
	public int JewelPieceCount {
		get {
			// Truncates a fresh DropGold draw divided by 15. A gold range of 30 to 44 always gives
			// 2, and 45 to 59 gives 3.
			return (int)(this.DropGold / 15.0f);
		}
	}
	
	public void AddHealthPoint(float fPoint) {
		// Pass a negative amount for damage; the result is clamped to 0 and to the current
		// HealthPoint.
		this.m_fCurHthPt += fPoint;
		
		if(this.m_fCurHthPt > this.HealthPoint) {
			this.m_fCurHthPt = this.HealthPoint;
		}else if(this.m_fCurHthPt < 0) {
			this.m_fCurHthPt = 0.0f;
		}
	}
	
	public CMonsterVO Clone() {
		// The copy gets the same m_charVO and is rebuilt from the construction values. Current
		// health, buffs, debuffs, position, rotation and SelectIndex are not carried over, and the
		// speed ratio is drawn again.
		return new CMonsterVO(this.m_nMonCd, this.m_nExpr, this.m_nLvl, this.m_sMonTyp, this.m_fScale, this.m_nMinGd, this.m_nMaxGd, this.m_fAtkRatio, this.m_fDefRatio, this.m_fHthRatio, this.m_charVO);
	}
	
	public CMonsterVO Clone(bool bInit) {
		return new CMonsterVO(this.m_nMonCd, this.m_nExpr, this.m_nLvl, this.m_sMonTyp, this.m_fScale, this.m_nMinGd, this.m_nMaxGd, this.m_fAtkRatio, this.m_fDefRatio, this.m_fHthRatio, this.m_charVO, bInit);
	}
	
	public void Reset() {
		// The character reset runs first, so HealthPoint is read from the reset data.
		this.m_charVO.Reset();
		this.m_fCurHthPt = this.HealthPoint;
		this.m_charVO.selectedSkillIndex = -1;
		
		this.m_fBuffDef = 0.0f;
		this.m_fBuffAtk = 0.0f;
		this.m_fBuffAtkSpd = 0.0f;
		this.m_fBuffCrt = 0.0f;
		
		this.m_fDebuffAtk = 0.0f;
		this.m_fDebuffAtkSpd = 0.0f;
		this.m_fDebuffDef = 0.0f;
	}
	
	public float GetSkillCoolTimeByIndex(int nIdx) { return this.m_charVO.GetSkillCoolTimeByIndex(nIdx); }
	public float GetSkillCoolDownTimeByIndex(int nIdx) { return this.m_charVO.GetSkillCoolDownTimeByIndex(nIdx); }
	public void ResetSkillCoolTime(int nIdx) { this.m_charVO.ResetSkillCoolTime(nIdx); }
	
	public void Init() {
		// The m_bInit guard makes repeat calls do nothing, and skills already marked IsInit are
		// skipped.
		if(!this.m_bInit) {
			this.m_charVO.Init();
			this.m_bInit = true;
			
			for(int i = 0; i < this.SkillList.Count; i++) {
				CSkillVO skillVO = this.SkillList[i];
				if(!skillVO.IsInit) {
					skillVO.Init();
				}
			}
		}
	}
}
