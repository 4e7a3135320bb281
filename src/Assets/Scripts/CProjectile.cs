/*
 * Resolves what happens when a fired projectile enters a trigger collider: it picks a branch from
 * the shooter code set through Shooter and from the tags of what it hit, sends a Damaged or
 * Damaged2 message to the hit object, spawns a hit effect, and then destroys itself or keeps
 * flying. Whoever spawns the projectile must set Shooter and the matching source first (Monster or
 * FreeMonster for "M", Summon for "S", ShootGameObject and PVP for "V"), because the trigger
 * handler reads only these fields. The "P" branch instead looks up the Player-tagged object at hit
 * time. Player and summon hits roll a critical that doubles damage, and outside SevenSkill use
 * they add to the hero's BuffGauge, which the CPlayer, CFreePlayer or CSummon instance also feeds
 * to its UI. Start loads a critical text prefab from an asset bundle held by CGameProxy, and only
 * summon criticals use it.
 */
using System;
using UnityEngine;

public class CProjectile : MonoBehaviour {

    private CPlayer m_player = null;
    /// <summary>
    /// Source for "S" shots; the summon branch runs only when this is set, so an "S" projectile
    /// with no summon damages nothing and is still destroyed on a monster.
    /// </summary>
    private CSummon m_summon = null;

    /// <summary>
    /// Critical text prefab loaded in Start; it is instantiated only for summon criticals, above
    /// the hit object's pos_top child.
    /// </summary>
    Transform m_trnfCrEffPrf = null;

    /// <summary>
    /// Attacker for "M" shots; it is checked before m_freeMonster, so when both are set only this
    /// one is used.
    /// </summary>
    private CMonster m_monster = null;
    private CFreeMonster m_freeMonster = null;
    private CFreePlayer m_freePlayer = null;

    // 총알 발사
    private string m_sShoot = string.Empty;
    /// <summary>
    /// Write-only shooter code compared in OnTriggerEnter against "P", "V", "S" and "M"; any other
    /// code damages nothing and is destroyed by whatever it hits.
    /// </summary>
    public string Shooter
    {
        set { m_sShoot = value; }
    }

    public CMonster Monster
    {
        set { m_monster = value; }
    }

    public CFreeMonster FreeMonster
    {
        set { m_freeMonster = value; }
    }

    // For PVP
    public CSummon Summon
    {
        set { m_summon = value; }
    }

    /// <summary>
    /// PVP mode for "V" shots: 1 lets it hit colliders under a Monster-tagged parent, 2 lets it hit
    /// Player-rooted Character colliders. It is reset to 0 once the message is sent, and with any
    /// other value a "V" shot sends nothing.
    /// </summary>
    private int m_nPvp = 0;


    void Start()
    {        
        // Looks the bundle up by name through CGameProxy each time a projectile starts, then loads
        // the TxtCritical Transform from it.
        AssetBundle bundle_eft = CGameProxy.Instance.GetAssetBundle("Effects001.unity3d");
        m_trnfCrEffPrf = bundle_eft.Load("TxtCritical", typeof(Transform)) as Transform;

    }
    /// <summary>
    /// Payload passed as the argument of the PVP Damaged messages in place of a Damage value.
    /// </summary>
    private GameObject m_gmObj = null;
    public GameObject ShootGameObject
    {
        set { m_gmObj = value; }
    }

    public int PVP
    {
        set { m_nPvp = value; }
    }

    /// <summary>
    /// Unity calls this when another collider enters this trigger. Cases are tested in order: a
    /// collider whose parent is tagged Monster, then a Character collider under a Player root, then
    /// one under a Summon root; anything else destroys the projectile after one second.
    /// </summary>
    void OnTriggerEnter(Collider other)
    {
        // The parent null check comes first because a root-level collider has no parent, and
        // reading its tag would throw.
        if(other.transform.parent != null && 
           other.transform.parent.tag == "Monster")
        {
            if(m_sShoot == "P" && transform.tag == "Projectile")
            {
                // Looked up on every hit; a Player object without a CPlayer component takes the
                // CFreePlayer path below.
                m_player = GameObject.FindWithTag("Player").GetComponent<CPlayer>();

                if (m_player != null)
                {
                    // Retargets the shooter to the monster just hit, which is the collider's
                    // parent object.
                    if (m_player.TargetMonster != other.transform.parent.gameObject)
                    {
                        m_player.TargetMonster = other.transform.parent.gameObject;
                    }

                    //================================================
                    // m_player 의 CriticalRatio 에 대하여 
                    // 0.05f(5%) 만큼의 확률로 또는 연속 Critical Count 가 1 이면 Critical 
                    bool bCritical = false;

                    // Float Random.Range includes both ends, so the roll lies in 1..100; with
                    // CriticalRatio 0.05 the threshold is 5, and a roll of 5 or less is critical.
                    if (UnityEngine.Random.Range(1f, 100f) <= m_player.Hero.CriticalRatio * 100f)
                    {
                        bCritical = true;
                    }
                    else
                    {
                        bCritical = false;

                        //====================================================
                        // 연타 Critical 여부
                        if (CGameProxy.Instance.CriticalCountRatio == 1f)
                        {
                            bCritical = true;

                            // The count is reset before CriticalCountRatio is read below, so the
                            // gauge shows the ratio after the reset.
                            CGameProxy.Instance.CriticalCount = 0;

                            // Critical Gage 초기화
                            UISprite uispriteGageCrt = GameObject.Find("UI Root")
                                                                .transform.Find("Panel/GageCrt/Gage")
                                                                .GetComponent<UISprite>();

                            uispriteGageCrt.fillAmount = CGameProxy.Instance.CriticalCountRatio;
                        }

                    }
                    //================================================


                    Transform trnfEff = null;
                    // pos_damage is looked up on the collider's own object, not its parent, and
                    // the effect below is placed at it, so the collider needs such a child.
                    Transform trnfPosDamage = other.gameObject.transform.Find("pos_damage");

                    if (bCritical)
                    {
                        // Critical damage is twice Ap, so Ap 30 sends 60. For CPlayer the message
                        // goes to the collider's root, while the CFreePlayer and summon paths send
                        // it to the direct parent.
                        other.transform.root.SendMessage("Damaged", new Damage(m_player.Ap * 2f, true, bCritical));

                        // Critical effects take pos_damage's rotation; normal hit effects take the
                        // projectile's rotation.
                        trnfEff = Instantiate(m_player.Hero.CriticalEffect, 
                                              trnfPosDamage.position, 
                                              trnfPosDamage.rotation) as Transform;

                        // Shake Camera
                        Camera.main.SendMessage("OnShakeCamera");

                        //===============================================
                        // CriticalEffect 발생 시, SevenSkill 사용중이지 않는 
                        // 경우 SevenSkillGage 증가로직

                        if (m_player.UseSevenSkill == false)
                        {
                            // Operator order gives 24 / attackCount / 150. With attackCount 4 a
                            // critical adds 0.04, twice the 0.02 of a normal hit, so from 0 the
                            // gauge fills after 25 criticals or 50 normal hits.
                            m_player.Hero.BuffGauge +=12f*2/m_player.Hero.Character.attackCount* (1 / 150f); // 약 10초.

                            // The UI fill follows the gauge directly; nothing here clamps the
                            // gauge, so values above 1 are written as they are.
                            m_player.UIspriteSevenSkill.fillAmount = m_player.Hero.BuffGauge;

                            // The charge indicator turns on at 1 or more and is not turned off
                            // anywhere in this handler.
                            if (m_player.Hero.BuffGauge >= 1f)
                            {
                                m_player.SevenSkillCharge.gameObject.SetActive(true);
                            }
                        }
                    }
                    else
                    {
                        other.transform.root.SendMessage("Damaged", new Damage(m_player.Ap, true));

                        trnfEff = Instantiate(m_player.Hero.AttackedEffect,
                                              trnfPosDamage.position,
                                              transform.rotation) as Transform;

                        //===============================================
                        // SevenSkill 사용중이지 않는 경우가 SevenSkillGage 증가로직.
                        if (m_player.UseSevenSkill == false)
                        {
                            m_player.Hero.BuffGauge += 12f / m_player.Hero.Character.attackCount * (1 / 150f);

                            m_player.UIspriteSevenSkill.fillAmount = m_player.Hero.BuffGauge;

                            if (m_player.Hero.BuffGauge >= 1f)
                            {
                                m_player.SevenSkillCharge.gameObject.SetActive(true);
                            }
                        }
                    }


                    // Hit effects live two seconds; the projectile itself is removed by the check
                    // that ends the monster case.
                    Destroy(trnfEff.gameObject, 2f);
                }
                else
                {
                    // Same flow as the CPlayer path, for a Player object carrying CFreePlayer; if
                    // neither component is present nothing is damaged, but the projectile is still
                    // destroyed below.
                    m_freePlayer = GameObject.FindWithTag("Player").GetComponent<CFreePlayer>();

                    if (m_freePlayer != null)
                    {
                        if (m_freePlayer.TargetMonster != other.transform.parent.gameObject)
                        {
                            m_freePlayer.TargetMonster = other.transform.parent.gameObject;
                        }

                        //================================================
                        // m_freePlayer 의 CriticalRatio 에 대하여 
                        // 0.05f(5%) 만큼의 확률로 또는 연속 Critical Count 가 1 이면 Critical 
                        bool bCritical = false;

                        if (UnityEngine.Random.Range(1f, 100f) <= m_freePlayer.Hero.CriticalRatio * 100f)
                        {
                            bCritical = true;
                        }
                        else
                        {
                            bCritical = false;

                            //====================================================
                            // 연타 Critical 여부
                            if (CGameProxy.Instance.CriticalCountRatio == 1f)
                            {
                                bCritical = true;

                                CGameProxy.Instance.CriticalCount = 0;

                                // Critical Gage 초기화
                                UISprite uispriteGageCrt = GameObject.Find("UI Root")
                                                                    .transform.Find("Panel/GageCrt/Gage")
                                                                    .GetComponent<UISprite>();

                                uispriteGageCrt.fillAmount = CGameProxy.Instance.CriticalCountRatio;
                            }

                        }
                        //================================================


                        Transform trnfEff = null;
                        Transform trnfPosDamage = other.gameObject.transform.Find("pos_damage");

                        if (bCritical)
                        {
                            other.transform.parent.SendMessage("Damaged", new Damage(m_freePlayer.Ap * 2f, true, bCritical));

                            trnfEff = Instantiate(m_freePlayer.Hero.CriticalEffect,
                                                  trnfPosDamage.position,
                                                  trnfPosDamage.rotation) as Transform;

                            // Shake Camera
                            Camera.main.SendMessage("OnShakeCamera");

                            //===============================================
                            // CriticalEffect 발생 시, SevenSkill 사용중이지 않는 
                            // 경우 SevenSkillGage 증가로직

                            if (m_freePlayer.UseSevenSkill == false)
                            {
                                m_freePlayer.Hero.BuffGauge += 12f * 2 / m_freePlayer.Hero.Character.attackCount * (1 / 150f); // 약 10초.

                                m_freePlayer.UIspriteSevenSkill.fillAmount = m_freePlayer.Hero.BuffGauge;

                                if (m_freePlayer.Hero.BuffGauge >= 1f)
                                {
                                    m_freePlayer.SevenSkillCharge.gameObject.SetActive(true);
                                }
                            }
                        }
                        else
                        {
                            other.transform.parent.SendMessage("Damaged", new Damage(m_freePlayer.Ap, true));

                            trnfEff = Instantiate(m_freePlayer.Hero.AttackedEffect,
                                                  trnfPosDamage.position,
                                                  transform.rotation) as Transform;

                            //===============================================
                            // SevenSkill 사용중이지 않는 경우가 SevenSkillGage 증가로직.
                            if (m_freePlayer.UseSevenSkill == false)
                            {
                                m_freePlayer.Hero.BuffGauge += 12f / m_freePlayer.Hero.Character.attackCount * (1 / 150f);

                                m_freePlayer.UIspriteSevenSkill.fillAmount = m_freePlayer.Hero.BuffGauge;

                                if (m_freePlayer.Hero.BuffGauge >= 1f)
                                {
                                    m_freePlayer.SevenSkillCharge.gameObject.SetActive(true);
                                }
                            }
                        }


                        Destroy(trnfEff.gameObject, 2f);
                    
                    }
                }

                
            }
            else if(m_sShoot == "V" && transform.tag == "Projectile")
            {
                // A "V" shot affects a monster only when PVP is 1; it then sends m_gmObj, clears
                // the mode and destroys itself.
                if (m_nPvp == 1)
                {
                    other.transform.root.SendMessage("Damaged", m_gmObj);
                    m_nPvp = 0;
                    Destroy(gameObject);
                }
            }
            else if(m_sShoot == "S" && transform.tag == "Projectile" && m_summon != null)
            {
                // Unlike the player paths, the summon targets the collider's root object rather
                // than its parent.
                if(m_summon.TargetMonster != other.transform.root.gameObject)
				{
					m_summon.TargetMonster = other.transform.root.gameObject;
				}
					
                //================================================
                // Critical 여부
                bool bCritical = false;

                // Summon criticals come only from the ratio roll; the consecutive-hit gauge plays
                // no part here.
                if(UnityEngine.Random.Range(1f,100f) <= m_summon.Hero.CriticalRatio * 100f)
                {
                    bCritical = true;
                }
                else
                {
                    bCritical = false;
                }
                //================================================

                Transform trnf = null;
                Transform trnfPosDamage = other.gameObject.transform.Find("pos_damage");

                if(bCritical)
                {
                    // Summon damage comes from Hero.AttackPoint, and it passes false as the second
                    // Damage argument where player hits pass true.
                    other.transform.parent.SendMessage("Damaged", new Damage(m_summon.Hero.AttackPoint * 2f, false, bCritical));

                    trnf = Instantiate(
                            m_summon.Hero.CriticalEffect, 
                            trnfPosDamage.position,
                            trnfPosDamage.rotation) as Transform;

                    Camera.main.SendMessage("OnShakeCamera");

                    if (m_summon.TargetMonster != null)
                    {
                        Transform trnfTxt = Instantiate(m_trnfCrEffPrf,
                                                        other.gameObject.transform.Find("pos_top").position,
                                                        Quaternion.identity) as Transform;

                        // The tween starts 0.4 units above pos_top and rises to 4 units above it;
                        // the text object is destroyed after one second.
                        TweenPosition tp = trnfTxt.GetComponent<TweenPosition>();
                        tp.from = other.gameObject.transform.Find("pos_top").position + Vector3.up * 0.4f; // small 사이즈일 것이므로.
                        tp.to = other.gameObject.transform.Find("pos_top").position + Vector3.up * 4f;

                        Destroy(trnfTxt.gameObject, 1f);
                    }

                    //===============================================
                    // CriticalEffect 발생 시, SevenSkill 사용중이지 않는 
                    // 경우 SevenSkillGage 증가로직

                    if (m_summon.UseSevenSkill == false)
                    {
                        m_summon.Hero.BuffGauge += 12f*2 / m_summon.Hero.Character.attackCount * (1 / 150f); // 약 10초.

                        // The summon's wing is set only once the gauge strictly exceeds 1, whereas
                        // the player paths react at 1 or more. SetWing is called again on every
                        // later hit while the gauge stays above 1.
                        if (m_summon.Hero.BuffGauge > 1f)
                        {
                            m_summon.SetWing();
                        }
                    }

                }
                else
                {
                    other.transform.parent.SendMessage("Damaged", new Damage(m_summon.Hero.AttackPoint, false));

                    trnf = Instantiate(m_summon.Hero.AttackedEffect,
                                        trnfPosDamage.position,
                                        transform.rotation) as Transform;

                    //===============================================
                    // SevenSkill 사용중이지 않는 경우가 SevenSkillGage 증가로직.
                    if (m_summon.UseSevenSkill == false)
                    {
                        m_summon.Hero.BuffGauge += 12f / m_summon.Hero.Character.attackCount * (1 / 150f);

                        if (m_summon.Hero.BuffGauge > 1f)
                        {
                            m_summon.SetWing();
                        }
                    }
                }


                Destroy(trnf.gameObject, 2f);
            }

            
            // Ends the monster case: the projectile is destroyed unless it is an "M" shot, or a
            // "V" shot with PVP 2, and those two keep flying. A "P" or "S" shot dies on its first
            // monster, and a "V" shot with PVP 0 is destroyed without sending anything.
            if (m_sShoot != "M" && (m_sShoot != "V" || (m_sShoot == "V" && m_nPvp != 2)))
            {
				Destroy(gameObject);
            }
        }
        else if(other.transform.root.tag == "Player" && other.tag == "Character")
        {
            // 총알이 몬스터인 경우.
            if (m_sShoot == "M" && transform.tag == "Projectile")
            {
                // rootempty 와 사변형 사이.
                Transform trnfPosDamage = other.gameObject.transform.Find("pos_damage");

                // Damaged2 carries the attacking monster component itself as its argument. With
                // neither source set, no message or effect is made, yet the projectile is still
                // destroyed below.
                if (m_monster != null)
                {
                    // Damaged2 를 보내 SevenSkill 에 영향이 없게.
                    other.transform.root.SendMessage("Damaged2", m_monster);

                    Transform trnf = Instantiate(
                        m_monster.Monster.AttackedEffect,
                        trnfPosDamage.position, 
                        transform.rotation) as Transform;

                    Destroy(trnf.gameObject, 2f);

                }
                else if(m_freeMonster != null)
                {
                    other.transform.root.SendMessage("Damaged2", m_freeMonster);

                    Transform trnf = Instantiate(
                        m_freeMonster.Monster.AttackedEffect,
                        trnfPosDamage.position,
                        transform.rotation) as Transform;

                    Destroy(trnf.gameObject, 2f);

                }


            }
            else if(m_sShoot == "V" && transform.tag == "Projectile" && m_nPvp == 2)
			{
                // A "V" shot with PVP 2 hits only Player-rooted characters; it sends m_gmObj,
                // clears the mode and destroys itself.
                other.transform.root.SendMessage("Damaged", m_gmObj);
                m_nPvp = 0;
                Destroy(gameObject);
			}

            // Destroys "M" shots and any unknown code, but lets "S" and "P" shots, and "V" shots
            // with PVP 1, pass through player characters.
            if ((m_sShoot != "S" && m_sShoot != "P") && (m_sShoot != "V" || (m_sShoot == "V" && m_nPvp != 1)))
            {
                Destroy(gameObject);
            }
        }
        else if (other.transform.root.tag == "Summon" && other.tag == "Character")
        {
            // 총알이 몬스터인 경우.
            if (m_sShoot == "M" && transform.tag == "Projectile")
            {
                // rootempty 와 사변형 사이.
                Transform trnfPosDamage = other.gameObject.transform.Find("pos_damage");

                if (m_monster != null)
                {
                    // Damaged2 를 보내 SevenSkill 에 영향이 없게.
                    other.transform.root.SendMessage("Damaged2", m_monster);

                    Transform trnf = Instantiate(
                        m_monster.Monster.AttackedEffect,
                        trnfPosDamage.position,
                        transform.rotation) as Transform;

                    Destroy(trnf.gameObject, 2f);

                }
                else if (m_freeMonster != null)
                {
                    other.transform.root.SendMessage("Damaged2", m_freeMonster);

                    Transform trnf = Instantiate(
                        m_freeMonster.Monster.AttackedEffect,
                        trnfPosDamage.position,
                        transform.rotation) as Transform;

                    Destroy(trnf.gameObject, 2f);

                }

                // In the summon case an "M" shot is destroyed right after its hit, whether or not
                // a source was set.
                Destroy(gameObject);
            }

            // Unlike the player case, "V" shots get no exception here; every code except "S" and
            // "P" is destroyed on a summon character.
            if (m_sShoot != "S" && m_sShoot != "P")
            {
                Destroy(gameObject);
            }
        }
        else
        {
            // Any other collider, including a Player or Summon root whose collider is not tagged
            // Character, destroys the projectile after a one-second delay rather than at once.
            Destroy(gameObject, 1f);
        }
    }
}
