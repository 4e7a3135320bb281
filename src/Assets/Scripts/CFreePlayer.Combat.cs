/*
 * Drives the player character's combat in a stage: casting the selected skill, resolving normal
 * and critical hits, playing sound codes, reviving, stun, fever, active items and warp triggers.
 * SkillAttackHandler branches on the hero's skill type, and its area skills hand off to the
 * StartSkillAttack coroutine. That coroutine damages monsters in range over several waves, then
 * resumes play through GoNext when AutoPlay is on or IsFinish otherwise. Buffs are undone later by
 * RemoveBuff, fever by FinishFever or RemoveFever, and post-revive invulnerability by
 * StopNoDamage. State is shared through m_hero, the target fields m_trgtMon, m_trgtSkMon and
 * m_trgtSkMon2, and the CGameProxy singleton.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public partial class CFreePlayer : CCharacter
{
    /// <summary>
    /// Casts the skill at m_hero.SelectedSkillIndex, where -1 means none is selected. It starts
    /// that skill's cooldown and locks its button under a full cooldown overlay, then acts on
    /// SkillType. Types A, T, S and D spawn effects and start delayed area damage, B applies a
    /// timed stat buff, and H heals while the hero is still alive. Any other type gets the cooldown
    /// and button lock but no effect.
    /// </summary>
    public override void SkillAttackHandler()
    {
        if(this.m_hero.SelectedSkillIndex == -1)
        {
            return;
        }

        // Only -1 returns early above; any other negative index also skips everything here.
        if(this.m_hero.SelectedSkillIndex > -1)
        {
            this.m_hero.ResetSkillCoolTime(this.m_hero.SelectedSkillIndex);
            this.m_hero.UseSkill(this.m_hero.SelectedSkillIndex);
            this.DisplayOneButton();
            
            // Effect
            Transform objOnePrf = Instantiate(this.m_trnfOnePrf, new Vector3(0f, 0f, 0f), Quaternion.identity) as Transform;
            // The flash is parented to the one-button UI so it sits in that button's local space,
            // and it is removed after 2 seconds.
            objOnePrf.parent = this.m_uiOnButton.transform;
            objOnePrf.localScale = new Vector3(620f, 620f, 1f);
            objOnePrf.localPosition = new Vector3(-1.771f, 20.3f, 0f);
            Destroy(objOnePrf.gameObject, 2f);

            // Button and overlay are looked up by the same index, so m_charSkillList must be
            // ordered like the hero's skills.
            UIButton btnSkill = this.m_charSkillList[this.m_hero.SelectedSkillIndex].gameObject.GetComponent<UIButton>();
            btnSkill.isEnabled = false;

            UISprite sprtSkillCool = this.m_charSkillList[this.m_hero.SelectedSkillIndex].Find("BackgroundOff").GetComponent<UISprite>();
            sprtSkillCool.fillAmount = 1f;
            
            if(this.m_hero.SkillType == "A" || this.m_hero.SkillType == "T" || 
                this.m_hero.SkillType == "S" || this.m_hero.SkillType == "D")
            {
                // Both points default to the player. The switch moves v3SDestination for
                // player-centred effects (SkillEffect2Object "P") and v3Destination for
                // monster-centred ones.
                Vector3 v3Destination = this.transform.position;
                Vector3 v3SDestination = this.transform.position;
                
                switch(this.m_hero.SkillEffect2Position)
                {
                    // Position 0 uses root transform positions; with no skill target, a
                    // monster-centred effect lands on the player.
                    case 0:
                        if(this.m_hero.SkillEffect2Object == "P")
                        {
                            v3SDestination = this.transform.position;
                        }
                        else
                        {
                            if(this.m_trgtSkMon == null)
                            {
                                v3Destination = this.transform.position;
                            }
                            else
                            {
                                v3Destination = this.m_trgtSkMon.transform.position;
                            }
                        }
                        break;
                    
                    // Position 1 uses the "pos_middle" child of the player's or target's model
                    // transform, so the target must carry a CFreeMonster whose trnfChar has that
                    // child.
                    case 1:
                        if(this.m_hero.SkillEffect2Object == "P")
                        {
                            v3SDestination = this.m_trnfChar.Find("pos_middle").position;
                        }
                        else
                        {
                            if(this.m_trgtSkMon == null)
                            {
                                v3Destination = this.m_trnfChar.Find("pos_middle").position;
                            }
                            else
                            {
                                CFreeMonster monster = this.m_trgtSkMon.GetComponent<CFreeMonster>();
                                v3Destination = monster.trnfChar.Find("pos_middle").position;
                            }
                        }
                        break;
                }
            
                // The secondary effect appears at the player-side point for "P" and at the
                // monster-side point for "M", and it lives 3 seconds.
                if(this.m_hero.SkillEffect2 != null)
                {
                    Transform trnfSkillEffect2 = null;
                    if(this.m_hero.SkillEffect2Object == "P")
                    {
                        trnfSkillEffect2 = Instantiate(this.m_hero.SkillEffect2, 
                            v3SDestination, 
                            this.transform.rotation) as Transform;
                    }
                    else if(this.m_hero.SkillEffect2Object == "M")
                    {
                        trnfSkillEffect2 = Instantiate(this.m_hero.SkillEffect2, 
                            v3Destination, 
                            this.transform.rotation) as Transform;
                    }
                    Destroy(trnfSkillEffect2.gameObject, 3f);
                }

                // The projectile leaves the "pos_bullet" anchor with a one-off force of 50 along
                // the player's facing and is cleared after 1 second, so the prefab needs a
                // Rigidbody.
                if(this.m_hero.SkillProjectileEffect != null)
                {
                    Transform trnfSkillProjectileEffect = 
                        Instantiate(this.m_hero.SkillProjectileEffect,
                            this.m_trnfChar.Find("pos_bullet").position,
                            this.transform.rotation) as Transform;
                    trnfSkillProjectileEffect.rigidbody.AddForce(this.transform.forward * 50f);
                    Destroy(trnfSkillProjectileEffect.gameObject, 1f);
                }

                // The target is copied so the damage waves keep aiming at the monster chosen at
                // cast time, even if m_trgtSkMon changes or is cleared during the delay.
                this.m_trgtSkMon2 = this.m_trgtSkMon;

                // StartSkillAttack reads the skill through SelectedSkillIndex before its first
                // yield, and that part runs during this call.
                StartCoroutine("StartSkillAttack", v3Destination);
            }
            else if(this.m_hero.SkillType == "B")
            {
                // trnfEffect stays null when Stat matches none of the four cases, which also skips
                // the RemoveBuff timer below.
                Transform trnfEffect = null;
                switch (this.m_hero.Stat)
                {
                    //Buff Defence
                    case "D":
                    {
                        // The buff is set to IncRatio outright, not added, so casting again
                        // replaces it rather than stacking.
                        this.m_hero.BuffDefence = this.m_hero.IncRatio;
                        
                        trnfEffect = Instantiate(this.m_hero.SkillEffect2,
                            this.m_trnfChar.Find("pos_middle").position, 
                            this.transform.rotation) as Transform;
                        // Parenting to the "pos_middle" anchor makes the aura follow the character
                        // until EffectTime runs out.
                        trnfEffect.parent = this.m_trnfChar.Find("pos_middle");
                        Destroy(trnfEffect.gameObject, this.m_hero.EffectTime);
                        this.TextEffect("[00EA37]Def  Up![-]");
                    }
                        break;

                    //Buff Attack
                    case "A":
                    {
                        // The attack, attack speed and critical buffs use the same pattern, but
                        // attach their effect to the model transform at the root position.
                        this.m_hero.BuffAttack = this.m_hero.IncRatio;
        
                        trnfEffect = Instantiate(this.m_hero.SkillEffect2,
                            this.transform.position, 
                            this.transform.rotation) as Transform;
                        trnfEffect.parent = this.m_trnfChar;
                        Destroy(trnfEffect.gameObject, this.m_hero.EffectTime);
                        this.TextEffect("[00EA37]Atk Up![-]");
                    }
                        break;

                    //Buff Attack Speed
                    case "S":
                    {
                        this.m_hero.BuffAttackSpeed = this.m_hero.IncRatio;
        
                        trnfEffect = Instantiate(this.m_hero.SkillEffect2,
                            this.transform.position, 
                            this.transform.rotation) as Transform;
                        trnfEffect.parent = this.m_trnfChar;
                        Destroy(trnfEffect.gameObject, this.m_hero.EffectTime);
                        this.TextEffect("[00EA37]Atk Spd Up![-]");
                    }
                    break;

                    //Buff Critical
                    case "C":
                    {
                        this.m_hero.BuffCritical = this.m_hero.IncRatio;
        
                        trnfEffect = Instantiate(this.m_hero.SkillEffect2,
                            this.transform.position, 
                            this.transform.rotation) as Transform;
                        trnfEffect.parent = this.m_trnfChar;
                        Destroy(trnfEffect.gameObject, this.m_hero.EffectTime);
                        this.TextEffect("[00EA37]Critical Up![-]");
                    }
                        break;
                }

                // The undo timer uses the same Stat and EffectTime, so the visual effect and the
                // buff end together.
                if(trnfEffect != null)
                {
                    StartCoroutine(this.RemoveBuff(this.m_hero.Stat, this.m_hero.EffectTime));
                }
            }
            else if(this.m_hero.SkillType == "H" && this.m_hero.CurrentHealthPoint > 0f)
            {
                Transform trnfSkillEffect2;
                float fHeal;
                    
                trnfSkillEffect2 = Instantiate(this.m_hero.SkillEffect, 
                    this.transform.position, this.transform.rotation) as Transform;
                trnfSkillEffect2.parent = this.m_trnfChar;						
                    
                // The heal is a fraction of HealthPoint: with HealthPoint 1000 and skillAttack 0.2
                // the hero regains 200, and the popup shows that amount truncated to an int.
                fHeal = this.m_hero.HealthPoint * this.m_hero.Character.skillAttack;
                
                this.m_hero.AddHealthPoint(this.m_hero.HealthPoint * this.m_hero.Character.skillAttack);
                
                this.HealEffect((int)fHeal);
                
                Destroy(trnfSkillEffect2.gameObject, this.m_hero.EffectTime);
                
                // The HP bar is refreshed from the new ratio. At 30% or more, the danger and
                // change indicators and the change one-button prompt are hidden again.
                UISlider slider = this.m_trnfHpBar.Find("Progress Bar").GetComponent<UISlider>();
                slider.value = this.m_hero.CurrentHealthRatio;
                if(this.m_hero.CurrentHealthRatio >= 0.3f)
                {
                    this.m_trnfDanger.gameObject.SetActive(false);
                    this.m_trnfChg.gameObject.SetActive(false);
                    this.DisplayChangeOneButton(false);
                }
                
                this.TextEffect("[00EA37]ヒール![-]");
            }
        }
    }
    
    /// <summary>
    /// Runs the damage part of an area skill: it waits SkillDelay, then fires SkillCount waves
    /// SkillDuration apart. Each wave sends DamagedRange to every Monster-tagged object within
    /// skillDamageRange plus that monster's ReviseRange plus 0.5. With SkillCount 3 and
    /// SkillDuration 0.5, waves land at SkillDelay, +0.5 and +1.0 seconds, and play resumes 0.5
    /// seconds after the last wave.
    /// </summary>
    IEnumerator StartSkillAttack(Vector3 v3)
    {
        // Captured before the first yield, so changing SelectedSkillIndex afterwards does not
        // alter this cast.
        CSkillVO skillVO = this.m_hero.SkillList[this.m_hero.SelectedSkillIndex];
        
        yield return new WaitForSeconds(skillVO.SkillDelay);
        
        for(int i = 0; i < skillVO.SkillCount; i++)
        {
            // Monsters are searched again each wave, so ones spawned or removed between waves are
            // accounted for.
            GameObject[] gmObjsMons = GameObject.FindGameObjectsWithTag("Monster");
            
            foreach(GameObject mon in gmObjsMons)
            {
                float fDist = 0f;
                
                // "M" centres the blast on the saved target, or on the player once that target is
                // gone; "P" centres it on the player. For any other value fDist stays 0, so a
                // monster passes whenever the summed range is not negative.
                if(skillVO.skillDamageObject == "M")
                {
                    if(this.m_trgtSkMon2 == null)
                    {
                        v3 = this.transform.position;
                    }
                    else
                    {
                        v3 = this.m_trgtSkMon2.transform.position;
                    }
                        
                    fDist = Vector3.Distance(v3, mon.transform.position);
                }
                else if(skillVO.skillDamageObject == "P")
                {
                    fDist = Vector3.Distance(this.transform.position, mon.transform.position);
                }
                
                CFreeMonster monster = mon.GetComponent<CFreeMonster>();
                
                if(fDist <= (skillVO.skillDamageRange + monster.ReviseRange + 0.5f))
                {
                    bool bTarget = false;
                    
                    if(this.m_trgtSkMon2 != null && this.m_trgtSkMon2 == mon)
                    {
                        bTarget = true;
                    }
                    
                    mon.SendMessage("DamagedRange", new SkillDamage(0, skillVO, bTarget, true));
                }
            }
            
            yield return new WaitForSeconds(skillVO.SkillDuration);
        }
        
        // After the last wave, auto play hands off to GoNext; otherwise IsFinish runs.
        if(this.AutoPlay)
        {
            StartCoroutine("GoNext");
        }
        else
        {
            StartCoroutine("IsFinish");
        }
    }
    
    /// <summary>
    /// Clears the buff for stat code sDv after nTm seconds. It writes 0 rather than subtracting, so
    /// it ends whatever value that stat's buff holds when it fires, including one set by a later
    /// cast.
    /// </summary>
    IEnumerator RemoveBuff(string sDv, int nTm)
    {
        yield return new WaitForSeconds(nTm);
        
        switch(sDv)
        {
            case "D":
                this.m_hero.BuffDefence = 0f;
                break;

            case "A":
                this.m_hero.BuffAttack = 0f;
                break;

            case "S":
                this.m_hero.BuffAttackSpeed = 0f;
                break;

            case "C":
                this.m_hero.BuffCritical = 0f;
                break;                                    
        }
    }

    /// <summary>
    /// Plays the clip mapped to nSnd on this character's AudioSource. Codes 0 to 4 are character
    /// sounds taken from m_hero, codes 50 and up are game events, and unknown codes play nothing.
    /// </summary>
    public override void PlaySoundHandler(int nSnd)
    {
        switch(nSnd)
        {
            case 0: //Player Run
                this.audio.PlayOneShot(this.m_hero.RunSoundEffect);
                break;
            
            case 1: //Player Attack
                // Attack and skill sounds play at 0.7 volume, and only when there is a
                // monster-tagged target or a selected skill.
                this.audio.volume = 0.7f;
                if(this.m_trgtMon != null && this.m_trgtMon.tag == "Monster")
                {
                    this.audio.PlayOneShot(this.m_hero.AttackSoundEffect);
                }
                break;
            
            case 2: //Player Got Damage
                this.audio.PlayOneShot(this.m_hero.AttackedSoundEffect);
                break;
            
            case 3: //Player Skill
                this.audio.volume = 0.7f;
                if(this.m_hero.SelectedSkillIndex > -1)
                {
                    this.audio.PlayOneShot(this.m_hero.SkillSoundEffect);
                }
                break;
            
            case 4: //Player Dead
                this.audio.PlayOneShot(this.m_hero.DeathVoice);
                break;
            
            case 50: //Lose
            {
                // Win and lose stop the music on the GameController object before playing their
                // jingle from the sound bundle.
                GameObject.Find("GameController").audio.Stop();
                this.audio.PlayOneShot(this.m_bundleSnds.Load("001_dg_lose_001", typeof(AudioClip)) as AudioClip);
            }
            break;

            case 51: //Win
            {
                GameObject.Find("GameController").audio.Stop();
                
                // The win case checks the AudioSource, the bundle and the loaded clip for null
                // before playing.
                if(this.audio != null && this.m_bundleSnds != null)
                {
                    AudioClip audioWin = this.m_bundleSnds.Load("001_dg_win_001", typeof(AudioClip)) as AudioClip;
                    
                    if(audioWin != null)
                    {
                        this.audio.PlayOneShot(this.m_bundleSnds.Load("001_dg_win_001", typeof(AudioClip)) as AudioClip);
                    }
                }
            }
            break;

            case 52: //Level Up
                this.audio.PlayOneShot(this.m_auLvlUp);
                break;
            
            case 53: //Hurryup
                this.audio.PlayOneShot(this.m_auHrry);
                break;
            
            case 54: //Player HP Down
                this.audio.PlayOneShot(this.m_auHpDn);
                break;
            
            case 55: //Get Gold
                this.audio.PlayOneShot(this.m_auGetGold);
                break;
            
            case 56: //Box Open
                this.audio.PlayOneShot(this.m_auPrtOpen);
                break;
            
            case 57: //warning
                this.audio.PlayOneShot(this.m_auWarn);
                break;
            
            case 58: //Active Item
                this.audio.PlayOneShot(this.m_auActive);
                break;
                
            case 59: //Reviv
                this.audio.PlayOneShot(this.m_auReviv);
                break;
                
            case 60: //Critical
                this.audio.PlayOneShot(this.m_auCrt);
                break;
                
            case 61: //Change Character
                this.audio.PlayOneShot(this.m_auCharChg);
                break;
                
            case 62: //Appearance
                this.audio.PlayOneShot(this.m_auSmmn);
                break;

            case 63: //Get Jewel
                this.audio.PlayOneShot(this.m_auDrpJwl);
                break;

            case 64: //Get Key
                this.audio.PlayOneShot(this.m_auDrpKey);
                break;
            
            case 99: //label
                this.audio.PlayOneShot(this.m_auMon);
                break;
		}
        
        // Volume returns to 1 after every code, so the 0.7 level applies only to the call that set
        // it.
        this.audio.volume = 1f;
    }
    
    /// <summary>
    /// Called for a normal attack hit. If the current target is a monster within AttackRange plus
    /// its ReviseRange plus 1, it applies damage, hit effects and buff gauge gain. Out of range, it
    /// calls AttackMonster again toward the same target. With no valid target, it drops out of the
    /// attack animation.
    /// </summary>
    public override void AttackHandler()
    {
        
        if(this.m_trgtMon != null && this.m_trgtMon.tag == "Monster")
        {
            CFreeMonster monster = this.m_trgtMon.GetComponent<CFreeMonster>();
            if (Vector3.Distance(this.transform.position, this.m_trgtMon.transform.position) <= (this.m_hero.AttackRange + monster.ReviseRange + 1f))
            {
                bool bCritical = false;
                // The roll over 1 to 100 is compared with CriticalRatio as a percentage. A ratio
                // of 0.25 crits on rolls of 25 or less, and a ratio of 0 never crits here.
                if (Random.Range(1f, 100f) <= this.m_hero.CriticalRatio * 100f) // critical
                {
                    bCritical = true;
                } else {
                    bCritical = false;
                    // A failed roll still crits when the shared critical counter is full (ratio
                    // exactly 1). That spends the counter, resets its gauge sprite, hides the
                    // ready effect and plays a burst on the gauge.
                    if (CGameProxy.Instance.CriticalCountRatio == 1f)
                    {
                        bCritical = true;
                        CGameProxy.Instance.CriticalCount = 0;
                        this.m_uiSprtCrt.fillAmount = CGameProxy.Instance.CriticalCountRatio;
                        this.m_uiSprtCrt.transform.parent.Find("GameCrt_FX_ready").gameObject.SetActive(false);

                        // IMG SCALING-HIDING ELEMENT
                        Transform objCrtPrf = Instantiate(this.m_trnfCrtPrf, new Vector3(0f, 0f, 0f), Quaternion.identity) as Transform;
                        objCrtPrf.parent = this.m_uiSprtCrt.transform.parent;
                        objCrtPrf.localScale = new Vector3(620f, 620f, 1f);
                        Destroy(objCrtPrf.gameObject, 2f);
                    } else {
                        this.m_uiSprtCrt.transform.parent.Find("GameCrt_FX_ready").gameObject.SetActive(false);
                    }
                }

                // The hero gains the bonus against the attribute two steps ahead on a cycle of
                // five. For example, hero 4 gives (4+2)%5 = 1, so attribute-1 monsters take 10%
                // more. Criticals double on top of that, reaching 2.2 times AttackPoint.
                float moreDamage = 1f;

                // if the hero's attribute has the advantage over the monster's
                if ((this.m_hero.AttributeType + 2) % 5 == monster.Monster.AttributeType) {
                    moreDamage = 1.1f;
                }

                Transform trnDamage = monster.trnfChar.Find("pos_damage");

                // Critical hits add an effect at the monster's "pos_damage" anchor, the critical
                // sound and a camera shake.
                if (bCritical)
                {
                    this.m_trgtMon.SendMessage("Damaged", new Damage(this.m_hero.AttackPoint * 2f * moreDamage, true, bCritical)); // critical damage
                    Transform trnfAttackedEffect = Instantiate(this.m_hero.CriticalEffect, trnDamage.position, trnDamage.rotation) as Transform;
                    Destroy(trnfAttackedEffect.gameObject, 1f);
                    
                    this.PlaySoundHandler(60);
                    
                    Camera.main.SendMessage("OnShakeCamera");

                    if(!this.m_bUseSevenSkill)
                    {
                        // Gauge gain is 24 / attackCount / 150 for a critical and half that for a
                        // normal hit. With attackCount 4 that is 0.04 and 0.02, so 25 criticals or
                        // 50 normal hits fill it. There is no gain while m_bUseSevenSkill is set,
                        // and reaching 1 shows the charge indicator.
                        this.m_hero.BuffGauge += 24f / this.m_hero.Character.attackCount * 1 / 150f;

                        this.m_uiSprtSev.fillAmount = this.m_hero.BuffGauge;
                        if(this.m_hero.BuffGauge >= 1f)
                        {
                            this.m_trnfSevCharge.gameObject.SetActive(true);
                        }
                    }
                }
                else
                {
                    //note: normal attack
                    this.m_trgtMon.SendMessage("Damaged", new Damage(this.m_hero.AttackPoint * moreDamage, true)); // normal damage
                    if(this.m_hero.AttackedEffect != null)
                    {
                        Transform trnfAttackedEffect = Instantiate(this.m_hero.AttackedEffect, trnDamage.position, trnDamage.rotation) as Transform;
                        Destroy(trnfAttackedEffect.gameObject, 1f);
                    }

                    if(!this.m_bUseSevenSkill)
                    {
                        this.m_hero.BuffGauge += 12f / this.m_hero.Character.attackCount * 1 / 150f;

                        this.m_uiSprtSev.fillAmount = this.m_hero.BuffGauge;
                        if(this.m_hero.BuffGauge >= 1f)
                        {
                            this.m_trnfSevCharge.gameObject.SetActive(true);
                        }
                    }
                }
            }
            else
            {
                this.AttackMonster("A", this.m_trgtMon, this.m_hero.AttackRange);
            }
        }
        else
        {
            // With no monster target, the attack flag and animator state are cleared so the
            // character stops swinging.
            this.IsAttack = false;
            this.m_animator.SetBool("IsAttack", this.IsAttack);
        }
    }
    
    /// <summary>
    /// Handler for the auto-play toggle, read through UIToggle.current, and ignored while stunned
    /// (m_bStop). Switching on with neither a normal nor a skill target starts GoNext at once, and
    /// it disables the manual attack button if enabled. Switching off only clears AutoPlay.
    /// </summary>
    public void SetAutoHandler()
    {
        if(this.m_bStop)
        {
            return;
        }
        
        //is toggled
        if(!this.AutoPlay && (UIToggle.current.value == true))
        {
            if(this.m_trgtMon == null && this.m_trgtSkMon == null)
            {
                StartCoroutine("GoNext");
            }
            if(this.m_trnfAtkBtn.GetComponent<UIButton>().isEnabled == true)
            {
                this.SetAttackButton(false);
            }

            this.AutoPlay = true;
        }
        else if(UIToggle.current.value == false)
        {
            this.AutoPlay = false;
        }
    }

    public void ChangeCharacterHandler()
    {
        UIButton sender = ((UIButton)UIButton.current).GetComponent<UIButton>();
        
        if(sender.isEnabled == false)
            return;
        
        // The button's name carries the hero number after a colon, so "Hero:12" parses to 12,
        // which is then mapped to a slot in m_arrHero. A name without that part throws, and an
        // unknown number yields -1, which is passed on as is.
        int nTargetHeroIndex = this.GetCharacterIndexByHeroNo(int.Parse(((Transform)sender.transform).name.Split(':')[1]));

        this.ChangeCharacter(nTargetHeroIndex);
    }

    /// <summary>
    /// Linear search of m_arrHero that skips empty slots and returns the first slot with that
    /// HeroNo, or -1.
    /// </summary>
    public int GetCharacterIndexByHeroNo(int nHeroNo)
    {
        for(int i = 0; i < this.m_arrHero.Length; i++)
        {
            if((this.m_arrHero[i] != null) && (this.m_arrHero[i].HeroNo == nHeroNo))
            {
                return i;
            }
        }

        return -1;
    }
    
    /// <summary>
    /// Finds the slot holding m_hero by reference, or -1 if the active hero is not in m_arrHero.
    /// </summary>
    private int GetCurrentCharacterIndex()
    {
        for(int i = 0; i < this.m_arrHero.Length; i++)
        {
            if(this.m_arrHero[i] != null && this.m_arrHero[i] == this.m_hero)
            {
                return i;
            }
        }
        
        return -1;
    }
    
    /// <summary>
    /// Entering a Warp trigger saves the party order to CGameProxy: the active hero's slot and the
    /// heroes on change buttons 1 and 2, parsed from their "name:number" names. The stage index
    /// then advances, and the stage controller gets "N" when this warp is the scene's NextWarpName
    /// and "P" for any other warp.
    /// </summary>
    void OnTriggerEnter(Collider other)
    {
        if(other.collider.tag == "Warp")
        {
            CGameProxy.Instance.CurrentHeroIndex = this.GetCurrentCharacterIndex();
            CGameProxy.Instance.SecondHeroIndex = this.GetCharacterIndexByHeroNo(int.Parse(this.m_charImgList[1].name.Split(':')[1]));
            CGameProxy.Instance.ThirdHeroIndex = this.GetCharacterIndexByHeroNo(int.Parse(this.m_charImgList[2].name.Split(':')[1]));
            
            CGameProxy.Instance.CurrentStageIndex++;
            
            if(CGameProxy.Instance.SceneVO.NextWarpName == other.collider.name)
            {
                this.m_stgCtrl.GoNext("N");
            }
            else
            {
                this.m_stgCtrl.GoNext("P");
            }
        }
    }
    
    /// <summary>
    /// Sets the warning text, plays sound 57 after 0.1 seconds, and ends fever at once.
    /// </summary>
    public void DisplayWarning(string sNm)
    {
        UILabel lblWarning = this.m_trnfUIRoot.Find("GameTextPanel/Warning/Label").GetComponent<UILabel>();
        lblWarning.text = sNm;
        this.m_trnfUIRoot.Find("GameTextPanel/Warning").gameObject.SetActive(true);
        
        StartCoroutine(this.PlayAudioClip(57, 0.1f));
        
        this.RemoveFever();
    }
    
    /// <summary>
    /// The banner, its sprite and its sound fire only while the panel is inactive, so repeated
    /// calls do nothing until it is hidden again.
    /// </summary>
    public void DisplayHurryup()
    {
        Transform objHurryup = this.m_trnfUIRoot.Find("GameTextPanel/Hurryup");
        if(!objHurryup.gameObject.activeSelf)
        {
            objHurryup.gameObject.SetActive(true); 
            objHurryup.Find("Sprite").gameObject.SetActive(true);
            objHurryup.Find("Label").gameObject.SetActive(false);
            this.PlaySoundHandler(53);
        }
    }
    
    public void DisplayHurryup2()
    {
    }
    
    /// <summary>
    /// Turns the player toward the nearest monster. It summons the mercenary when bEx is true, the
    /// stage index is above 0, and a mercenary is selected and enabled. It returns early when the
    /// transform has exactly two children.
    /// </summary>
    public void SetDirection(bool bEx)
    {
        if(this.transform.childCount == 2)
        {
            return;
        }        

        this.m_bSetDir = true;
        
        GameObject objMinDistMon = this.GetMinDistMonster();
        
        if(objMinDistMon != null)
        {
            this.transform.LookAt(objMinDistMon.transform.position);
        }

        if(CGameProxy.Instance.CurrentStageIndex > 0 &&
            CGameProxy.Instance.SelectedMercenaryIndex > -1 && CGameProxy.Instance.IsUseMercenary && bEx)
        {
            this.Summon();
        }
    }
    
    /// <summary>
    /// Once no monsters are tagged or the normal target is gone, a living player continues with
    /// GoNext under auto play, or else stops attacking and runs IsFinish.
    /// </summary>
    public void NotifyDead()
    {
        GameObject[] gmObjsMons = GameObject.FindGameObjectsWithTag("Monster");
        
        if(gmObjsMons.Length == 0 || this.m_trgtMon == null)
        {
            if(!this.m_bDead)
            {
                if(this.AutoPlay)
                {
                    StartCoroutine("GoNext");
                }
                else
                {
                    this.IsAttack = false;
                    this.m_animator.SetBool("IsAttack", this.IsAttack);
                    StartCoroutine("IsFinish");
                }
            }
        }
    }

    /// <summary>
    /// Brings the player back after death. It clears movement and animator flags, restores camera
    /// zoom, resumes the game through CGameProxy and zeroes collected gold and jewels. It also
    /// grants 3 seconds without damage, sends RevivePlayer to every monster, resets hero stats,
    /// unlocks skill and change buttons, and resumes play the same way StartSkillAttack ends.
    /// </summary>
    public void Revive()
    {
        this.m_bDead = false;
        this.m_bMove = false;
        this.IsAttack = false;
        this.m_bDamage = false;

        this.m_animator.SetBool("IsDead", this.m_bDead);
        this.m_animator.SetBool("IsMove", this.m_bMove);
        this.m_animator.SetBool("IsAttack", this.IsAttack);
        this.m_animator.SetBool("IsDamage", this.m_bDamage);
        
        this.m_fMinFOV = 40f;
        this.m_fInRatio = 0.1f;
        this.m_bZoomIn = false;
        this.m_bZoomOut = false;
        
        Camera.main.fieldOfView = this.m_fMaxFOV;
        Camera.main.GetComponent<CameraSmooth>().Org = false;
        
        CGameProxy.Instance.ContinuePlay();
        
        // Both the counted and the temporary gold and jewel totals are zeroed, matching the labels
        // reset to "0".
        CGameProxy.Instance.Gold = CGameProxy.Instance.TempGold = 0;
        CGameProxy.Instance.Jewel = CGameProxy.Instance.TempJewel = 0;
        
        this.m_uiLblDropGold.text = "0";
        this.m_uiLblDropJewel.text = "0";

        this.m_lblTimer.text = CGameProxy.Instance.PlayRemainTime;
        this.m_trnfDanger.gameObject.SetActive(false);
        this.m_trnfChg.gameObject.SetActive(false);
        this.DisplayChangeOneButton(false);

        // m_bNoDmg stays true until StopNoDamage clears it 3 seconds later.
        this.m_bNoDmg = true;
        StartCoroutine(this.StopNoDamage());
        GameObject[] gmObjsMons = GameObject.FindGameObjectsWithTag("Monster");
        foreach(GameObject monster in gmObjsMons)
        {
            monster.SendMessage("RevivePlayer");
        }
        
        this.m_trgtMon = null;
        this.m_trgtSkMon = null;
        
        Transform trnfReviveEffect = Instantiate(this.m_bundleEffs.Load("rpmfx_change_smoke", typeof(Transform)), 
            this.transform.position, this.transform.rotation) as Transform;
        Destroy(trnfReviveEffect.gameObject, 1.0f);
        
        this.m_hero.Reset();
        
        UISlider slider = this.m_trnfHpBar.Find("Progress Bar").GetComponent<UISlider>();
        slider.value = this.m_hero.CurrentHealthRatio;
        slider.alpha = 1f;
        
        // The very large value is added to the skill cool times before the loop below unlocks any
        // locked skill button and empties its label and overlay.
        this.m_hero.AddSkillCoolTime(1E6f);
        
        for(int i = 0; i < this.m_charSkillList.Count; i++)
        {
            UIButton btnSkill = this.m_charSkillList[i].gameObject.GetComponent<UIButton>();
            if(btnSkill.isEnabled == false)
            {
                UISprite sprtSkillCool = this.m_charSkillList[i].Find("BackgroundOff").GetComponent<UISprite>();
                UILabel lblSkillCoolTime = this.m_charSkillList[i].Find("Label").GetComponent<UILabel>();
                
                btnSkill.isEnabled = true;
                lblSkillCoolTime.text = string.Empty;
                sprtSkillCool.fillAmount = 0f;
            }
        }
        
        // Slot 0 is skipped. Each other change slot gets 30 added to its shared entry in
        // CGameProxy.coolTimes, and its button is unlocked if locked. m_charImgList needs at least
        // as many entries as coolTimes.
        for(int i = 1; i < CGameProxy.coolTimes.Length; i++)
        {
            CGameProxy.coolTimes[i] += 30f;
            UIButton btnChar = this.m_charImgList[i].GetComponent<UIButton>();
            UILabel lblCharTime = this.m_charImgList[i].Find("Label").GetComponent<UILabel>();
            UISprite sprtCharCool = this.m_charImgList[i].Find("Cover").GetComponent<UISprite>();
            
            if(btnChar.isEnabled == false)
            {
                btnChar.isEnabled = true;
                lblCharTime.text = string.Empty;
                sprtCharCool.fillAmount = 0f;
            }
        }

        Transform trnfReviveCharEffect = Instantiate(this.m_bundleEffs.Load("rpmfx_bringup_cilinder", typeof(Transform)), 
            this.transform.position, 
            this.transform.rotation) as Transform;
        trnfReviveCharEffect.parent = this.m_trnfChar;
        Destroy(trnfReviveCharEffect.gameObject, 3f);

        this.m_hero.ResetSkillSeqence();
        this.DisplayOneButton();
        this.PlaySoundHandler(59);

        if(this.AutoPlay)
        {
            StartCoroutine("GoNext");
        }
        else
        {
            StartCoroutine("IsFinish");
        }
        
        // Music restarts only when the BGM setting is "Y".
        if(CGameProxy.Instance.BGM == "Y")
        {
            GameObject.Find("GameController").audio.Play();
        }
    }
    
    /// <summary>
    /// Ends the post-revive no-damage window after 3 seconds.
    /// </summary>
    IEnumerator StopNoDamage()
    {
        yield return new WaitForSeconds(3f);
        
        this.m_bNoDmg = false;
    }

    //Attack to character is stunned
    public void AttackStun()
    {
        // Stun sets m_bStop, which SetAutoHandler and UseActiveItem check, and it stops the
        // NavMeshAgent, clears both targets and the selection marker, and starts ProcessStun with
        // 5.
        this.m_bStop = true;
        Transform trnfPosTop = this.m_trnfChar.Find("pos_top");

        // The stun marker is made once above the "pos_top" anchor and reused on later stuns.
        if(this.m_trnfStun == null)
        {
            this.m_trnfStun = Instantiate(this.m_trnfDebffEff,
                new Vector3(trnfPosTop.position.x, trnfPosTop.position.y + 0.5f, trnfPosTop.position.z), 
                this.transform.rotation) as Transform;
            this.m_trnfStun.parent = this.m_trnfChar;
        }

        this.m_navMeshAgent.Stop(true);
        this.m_trgtMon = null;
        this.m_trgtSkMon = null;
        
        if(this.m_trnfMonSel != null)
        {
            Destroy(this.m_trnfMonSel.gameObject);
        }
        
        this.m_bMove = false;
        this.IsAttack = false;
        this.m_bDamage = false;
        
        this.m_animator.SetBool("IsMove", this.IsMove);
        this.m_animator.SetBool("IsAttack", this.IsAttack);
        this.m_animator.SetBool("IsDamage", this.m_bDamage);
        
        StartCoroutine("ProcessStun", 5);
        
        this.TextEffect("[FF3C00]気絶[-]");
    }

    /// <summary>
    /// Enters fever: sets m_bFever, attaches an aura widened to 7 on x and z at "pos_middle", and
    /// cancels the attack and damage animations. It also shows the fever UI and starts the 5-second
    /// FinishFever timer.
    /// </summary>
    public void Fever()
    {
        this.m_bFever = true;
        Transform trnfMilldle = this.m_trnfChar.Find("pos_middle");
        this.m_trnfFvrEff = Instantiate(this.m_trnfFvrEffPrf,
                new Vector3(trnfMilldle.position.x, trnfMilldle.position.y, trnfMilldle.position.z), 
                this.transform.rotation) as Transform;
        this.m_trnfFvrEff.parent = trnfMilldle;
        this.m_trnfFvrEff.localScale = new Vector3(7f, 1f, 7f);

        this.IsAttack = false;
        this.m_bDamage = false;
        
        this.m_animator.SetBool("IsAttack", this.IsAttack);
        this.m_animator.SetBool("IsDamage", this.m_bDamage);
        
        this.m_trnfFever.gameObject.SetActive(true);
        
        // Started by name so that RemoveFever's StopCoroutine("FinishFever") can cancel it;
        // Unity's string StopCoroutine only stops coroutines started with the string form.
        StartCoroutine("FinishFever");
        
        this.TextEffect("[FFA200]フィーバーモード![-]");
    }
    
    IEnumerator FinishFever()
    {
        yield return new WaitForSeconds(5);
        
        this.m_bFever = false;
        this.m_trnfFever.gameObject.SetActive(false);
        Destroy(this.m_trnfFvrEff.gameObject);
    }
    
    /// <summary>
    /// Cuts fever short. It cancels the pending FinishFever so that timer cannot later destroy a
    /// newer aura, then destroys the current aura if present.
    /// </summary>
    public void RemoveFever()
    {
        StopCoroutine("FinishFever");
        
        this.m_bFever = false;
        if(this.m_trnfFvrEff != null)
        {
            Destroy(this.m_trnfFvrEff.gameObject);
        }
        this.m_trnfFever.gameObject.SetActive(false);
    }
    
    /// <summary>
    /// Button handler for the hero's active item, ignored when dead, finished, stunned or when the
    /// pressed button is disabled. Once ActiveItemCoolTime reaches ActiveItemCooldownTime, it locks
    /// the button, restarts the cooldown, plays the use effect and completes the item. It then
    /// shows a text for item codes 1 to 9, and an empty text for any other code.
    /// </summary>
    void UseActiveItem()
    {
        if(this.m_bDead || this.m_bFinish)
        {
            return;
        }
        
        if(!((UIButton)UIButton.current).isEnabled)
        {
            return;
        }
        
        if(this.m_bStop)
        {
            return;
        }
        
        // Any selected skill is cancelled, including its animator index and the m_bSkill flag,
        // even when the item is still cooling down.
        this.m_hero.SelectedSkillIndex = -1;
        this.m_animator.SetInteger("SkillIdx", this.m_hero.SelectedSkillIndex);
        this.m_bSkill = false;
        
        if(this.m_hero.ActiveItemCoolTime >= this.m_hero.ActiveItemCooldownTime)
        {
            CActiveItemVO activeItemVO = CGameProxy.Instance.GetActiveItem(this.m_hero.ActiveItemCode);

            ((UIButton)UIButton.current).isEnabled = false;
            
            this.m_hero.ActiveItemCoolTime = 0f;
            
            Transform trnfActPrf = Instantiate(this.m_trnfActPrf, 
                this.transform.position, 
                this.transform.rotation) as Transform;
            Destroy(trnfActPrf.gameObject, 2f);
            
            // With Tutorial "Y", completion goes through CGameProxy, with
            // UseActiveItemFinishHandler subscribed to its UseActiveItemFinish event before the
            // request. Otherwise, the handler is called directly with the item's price.
            if(CGameProxy.Instance.Tutorial == "Y")
            {
                CGameProxy.Instance.UseActiveItemFinish += this.UseActiveItemFinishHandler;
                CGameProxy.Instance.UseActiveItem(this.m_hero.HeroNo, this.m_hero.ActiveItemCode);
            }
            else
            {
                this.UseActiveItemFinishHandler(activeItemVO.Price);
            }

            string sEct = string.Empty;
            switch(this.m_hero.ActiveItemCode)
            {
                case 1: sEct = "[00EA37]ヒール![-]"; break;
                case 2: sEct = "[00EA37]Atk Up![-]"; break;
                case 3: sEct = "[00EA37]Def  Up![-]"; break;
                case 4: sEct = "[00EA37]Atk Spd Up![-]"; break;
                case 5: sEct = "[00EA37]Critical Up![-]"; break;
                case 6: sEct = "[00EA37]スキルCD Reset![-]"; break;
                case 7: sEct = "[00EA37]タッグCD Reset![-]"; break;
                case 8: sEct = "[00EA37]キュア![-]"; break;
                case 9: sEct = "[00EA37]無敵発動![-]"; break;
            }
            this.TextEffect(sEct);
        }
    }
}
