/*
 * Drives the player's combat: normal attacks with critical rolls and an attribute bonus, queued
 * skills (area damage, buffs, heals), trap damage over time, sound cues, auto-play toggling, hero
 * switching and stage warps. SkillAttackHandler spends the selected skill, refreshes the main
 * button through DisplayOneButton and hands damage skills to the StartSkillAttack coroutine, which
 * reads the target saved in m_trgtSkMon2. Buff skills start RemoveBuff to clear the same stat
 * after EffectTime. Once a skill's waves end or the last monster dies, control goes to GoNext
 * under auto-play or IsFinish otherwise. Trap and warp contacts come in through OnTriggerEnter.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public partial class CPlayer : CCharacter
{
    private void DisplayOneButton()
    {
		// Leaves the button alone once the run is finished or the hero is dead, and while it shows
		// the "001_change" sprite set for the hero-change prompt, so that prompt is not
		// overwritten.
		if (m_bFinish == false && m_bDead == false && m_uiOnButton.normalSprite != "001_change") {
	        // With nothing queued in SkillSeqList the button falls back to the plain attack image:
	        // dimmed with no light effect under auto-play or while the attack button is disabled,
	        // bright with the light otherwise.
	        if (m_hero.SkillSeqList.Count == 0) {
				if (AutoPlay) {
					m_uiOnButton.gameObject.transform.Find("Background").GetComponent<UISprite>().atlas = m_bundleUIChar.Load("UISkill001", typeof(UIAtlas)) as UIAtlas;
					m_uiOnButton.normalSprite = "001_attack_dim";
					m_uiOnButton.pressedSprite = "001_attack_dim";
					m_uiOnButton.hoverSprite = "001_attack_dim";
					m_uiOnButton.disabledSprite = "001_attack_dim";
					m_uiOnButton.gameObject.transform.Find("Background").GetComponent<UISprite>().spriteName = "001_attack_dim";
					m_uiOnButton.gameObject.transform.Find("main_sk_fx_light").gameObject.SetActive(false);
				} else if (m_trnfAtkBtn.GetComponent<UIButton>().isEnabled == true) {
					m_uiOnButton.gameObject.transform.Find("Background").GetComponent<UISprite>().atlas = m_bundleUIChar.Load("UISkill001", typeof(UIAtlas)) as UIAtlas;
					m_uiOnButton.normalSprite = "001_attack";
					m_uiOnButton.pressedSprite = "001_attack";
					m_uiOnButton.hoverSprite = "001_attack";
					m_uiOnButton.disabledSprite = "001_attack";
	            	m_uiOnButton.gameObject.transform.Find("Background").GetComponent<UISprite>().spriteName = "001_attack";
					m_uiOnButton.gameObject.transform.Find("main_sk_fx_light").gameObject.SetActive(true);
				} else {
					m_uiOnButton.gameObject.transform.Find("Background").GetComponent<UISprite>().atlas = m_bundleUIChar.Load("UISkill001", typeof(UIAtlas)) as UIAtlas;
					m_uiOnButton.normalSprite = "001_attack_dim";
					m_uiOnButton.pressedSprite = "001_attack_dim";
					m_uiOnButton.hoverSprite = "001_attack_dim";
					m_uiOnButton.disabledSprite = "001_attack_dim";
	            	m_uiOnButton.gameObject.transform.Find("Background").GetComponent<UISprite>().spriteName = "001_attack_dim";
					m_uiOnButton.gameObject.transform.Find("main_sk_fx_light").gameObject.SetActive(false);
				}
			} else {
                // The atlas is picked from the first three characters of the queued skill's image
                // name, so a skillImage of "012_slash" loads atlas "UISkill012"; every sprite
                // state gets the same image so pressing or hovering does not change it.
                m_uiOnButton.gameObject.transform.Find("Background").GetComponent<UISprite>().atlas = m_bundleUIChar.Load("UISkill" + m_hero.SkillList[m_hero.SkillSeqList[0]].skillImage.Substring(0, 3), typeof(UIAtlas)) as UIAtlas;
	            m_uiOnButton.normalSprite = m_hero.SkillList[m_hero.SkillSeqList[0]].skillImage;
	            m_uiOnButton.pressedSprite = m_hero.SkillList[m_hero.SkillSeqList[0]].skillImage;
	            m_uiOnButton.hoverSprite = m_hero.SkillList[m_hero.SkillSeqList[0]].skillImage;
	            m_uiOnButton.disabledSprite = m_hero.SkillList[m_hero.SkillSeqList[0]].skillImage;
	            m_uiOnButton.gameObject.transform.Find("Background").GetComponent<UISprite>().spriteName = m_hero.SkillList[m_hero.SkillSeqList[0]].skillImage;
	            m_uiOnButton.isEnabled = true;
				m_uiOnButton.gameObject.transform.Find("main_sk_fx_light").gameObject.SetActive(true);
	        }
		}
    }

    public override void SkillAttackHandler()
    {
        // -1 means no skill is selected, so nothing is spent.
        if (m_hero.SelectedSkillIndex == -1) {
            return;
        }

        if (m_hero.SelectedSkillIndex > -1)
        {
            // The cooldown is reset and the skill used before the button refresh, so
            // DisplayOneButton shows whatever SkillSeqList holds after UseSkill.
            m_hero.ResetSkillCoolTime(m_hero.SelectedSkillIndex);
			m_hero.UseSkill(m_hero.SelectedSkillIndex);

            DisplayOneButton();

            Transform tmpObj;
            // A flash prefab is parented to the main button in UI space, which is why it needs the
            // 620 scale; it removes itself after 2 seconds.
            tmpObj = Instantiate(m_trnfOnePrf, new Vector3(0, 0, 0), Quaternion.identity) as Transform;
            tmpObj.parent = m_uiOnButton.gameObject.transform;
            tmpObj.localScale = new Vector3(620.0f, 620.0f, 1.0f);
            tmpObj.localPosition = new Vector3(-1.771f, 20.300f, 0.0f);
            Destroy(tmpObj.gameObject, 2.0f);

            // The used skill's own button is disabled and its BackgroundOff overlay filled to 1, a
            // full cooldown mask.
            UIButton uiBtn = m_charSkillList[m_hero.SelectedSkillIndex].gameObject.GetComponent<UIButton>();
            uiBtn.isEnabled = false;

            UISprite uiSprt = m_charSkillList[m_hero.SelectedSkillIndex].Find("BackgroundOff").GetComponent<UISprite>();
            uiSprt.fillAmount = 1.0f;

            // Types A, T, S and D deal area damage. v3 is the damage centre given to the
            // coroutine; v3Effect is where a player-anchored ("P") effect appears.
            if (m_hero.SkillType == "A" || m_hero.SkillType == "T" || m_hero.SkillType == "S" || m_hero.SkillType == "D")
            {
                Vector3 v3 = transform.position;
                Vector3 v3Effect = transform.position;
                // Position 0 uses root transforms and 1 the "pos_middle" child. For a "P" effect
                // only v3Effect moves, so v3 stays at the player; otherwise v3 goes to the skill
                // target, or to the player when there is none.
                switch (m_hero.SkillEffect2Position) {
		            case 0:
						if (m_hero.SkillEffect2Object == "P") {
							v3Effect = transform.position;
						} else if (m_trgtSkMon == null) {
	                        v3 = transform.position;
	                    } else {
	                        v3 = m_trgtSkMon.transform.position;
	                    }
		                break;
		            case 1:
						if (m_hero.SkillEffect2Object == "P") {
							v3Effect = m_trnfChar.transform.Find("pos_middle").position;
						} else if (m_trgtSkMon == null) {
							v3 = m_trnfChar.transform.Find("pos_middle").position;
						} else {
							CMonster monster = m_trgtSkMon.GetComponent<CMonster>();
							v3 = monster.trnfChar.transform.Find("pos_middle").position;
						}
		                break;
		        }

                if (m_hero.SkillEffect2 != null)
                {
					Transform skillEffect = null;
					// "P" effects spawn at v3Effect and "M" effects at v3, the target's position
					// when one exists.
					if (m_hero.SkillEffect2Object == "P") {
						skillEffect = Instantiate(m_hero.SkillEffect2, v3Effect, transform.rotation) as Transform;
					} else if (m_hero.SkillEffect2Object == "M") {
						skillEffect = Instantiate(m_hero.SkillEffect2, v3, transform.rotation) as Transform;
					}

    				Destroy(skillEffect.gameObject, 3.0f);
                }

                if (m_hero.SkillProjectileEffect != null)
                {
                    Transform fireEffect;
                    // The projectile leaves the "pos_bullet" point, is pushed forward with a force
                    // of 50 and lives for 1 second.
                    fireEffect = Instantiate(m_hero.SkillProjectileEffect, m_trnfChar.Find("pos_bullet").position, transform.rotation) as Transform;
                    fireEffect.rigidbody.AddForce(transform.forward * 50.0f);
                    Destroy(fireEffect.gameObject, 1.0f);
                }

                // Saves the target at cast time so the coroutine keeps aiming where the skill was
                // cast even if m_trgtSkMon changes during SkillDelay.
                m_trgtSkMon2 = m_trgtSkMon;
                // Started by name, the form that StopCoroutine(string) can stop.
                StartCoroutine("StartSkillAttack", v3);
            }
            else if (m_hero.SkillType == "B")
            {
                Transform skillObj = null;

                // A buff sets one Buff field to IncRatio and shows a timed effect; the defence
                // effect follows "pos_middle", the others the character root. An unrecognised Stat
                // creates no effect and changes nothing.
                switch (m_hero.Stat)
                {
                    case "D":
                        m_hero.BuffDefence = m_hero.IncRatio;
						skillObj = Instantiate(m_hero.SkillEffect2, m_trnfChar.Find("pos_middle").position, transform.rotation) as Transform;
                        skillObj.parent = m_trnfChar.Find("pos_middle");
                        Destroy(skillObj.gameObject, (float)m_hero.EffectTime);
                        TextEffect("[00EA37]Def  Up![-]");
                        break;
                    case "A":
                        m_hero.BuffAttack = m_hero.IncRatio;
                        skillObj = Instantiate(m_hero.SkillEffect2, transform.position, transform.rotation) as Transform;
                        skillObj.parent = m_trnfChar;
                        Destroy(skillObj.gameObject, (float)m_hero.EffectTime);
                        TextEffect("[00EA37]Atk Up![-]");
                        break;
                    case "S":
                        m_hero.BuffAttackSpeed = m_hero.IncRatio;
                        skillObj = Instantiate(m_hero.SkillEffect2, transform.position, transform.rotation) as Transform;
                        skillObj.parent = m_trnfChar;
                        Destroy(skillObj.gameObject, (float)m_hero.EffectTime);
                        TextEffect("[00EA37]Atk Spd Up![-]");
                        break;
                    case "C":
                        m_hero.BuffCritical = m_hero.IncRatio;
                        skillObj = Instantiate(m_hero.SkillEffect2, transform.position, transform.rotation) as Transform;
                        skillObj.parent = m_trnfChar;
                        Destroy(skillObj.gameObject, (float)m_hero.EffectTime);
                        TextEffect("[00EA37]Critical Up![-]");
                        break;
                }

                // RemoveBuff is only scheduled when a recognised stat made an effect, so an
                // unknown Stat leaves no timer.
                if (skillObj != null)
                {
                    // Stat and EffectTime are passed by value now, so the coroutine clears the
                    // stat that was buffed even if m_hero.Stat changes meanwhile.
                    StartCoroutine(RemoveBuff(m_hero.Stat, m_hero.EffectTime));
                }
            }
            else if (m_hero.SkillType == "H")
            {
                // A dead hero cannot heal.
                if (m_hero.CurrentHealthPoint > 0)
                {
                    Transform skillObj = null;

                    skillObj = Instantiate(m_hero.SkillEffect, transform.position, transform.rotation) as Transform;
                    skillObj.parent = m_trnfChar;

                    // The heal is HealthPoint times skillAttack: 1000 HP with skillAttack 0.2
                    // restores 200, and the same figure is shown as the heal number.
                    float dcHp = m_hero.HealthPoint * m_hero.Character.skillAttack;
                    m_hero.AddHealthPoint(m_hero.HealthPoint * m_hero.Character.skillAttack);
                    HealEffect((int)dcHp);

                    Destroy(skillObj.gameObject, (float)m_hero.EffectTime);

                    // The HP bar is set from the ratio after healing.
                    UISlider uiSldr = m_trnfHpBar.Find("Progress Bar").GetComponent<UISlider>();
                    uiSldr.value = m_hero.CurrentHealthRatio;

                    // At 30% health or more the danger warning, the change prompt and the
                    // change-button state are all cleared together with m_bDanger.
                    if (m_hero.CurrentHealthRatio >= 0.3f)
                    {
                        m_trnfDanger.gameObject.SetActive(false);
                        m_bDanger = false;
                        m_trnfChg.gameObject.SetActive(false);
                        DisplayChangeOneButton(false);
                    }

                    TextEffect("[00EA37]ヒール![-]");
                }
            }
        }
    }

    IEnumerator StartSkillAttack(Vector3 v3)
    {
        // The skill is read once, before the delay, from the index selected when the coroutine
        // started.
        CSkillVO skillVO = m_hero.SkillList[m_hero.SelectedSkillIndex];

        yield return new WaitForSeconds(skillVO.SkillDelay);

        // Runs SkillCount waves with SkillDuration seconds between them; a count of 0 deals no
        // damage but still moves on to GoNext or IsFinish.
        for (int nIdx1 = 0; nIdx1 < skillVO.SkillCount; nIdx1++)
        {
            // Monsters are queried again on each wave, so ones killed or spawned between waves are
            // counted correctly.
            GameObject[] gmObjsMons = GameObject.FindGameObjectsWithTag("Monster");
            foreach (GameObject mon in gmObjsMons)
            {
                float fDist = 0;

                // For "M" the centre is the saved target's current position, or the player's once
                // that target is gone. "P" measures from the player. Any other value leaves fDist
                // at 0, which passes the range check for every monster.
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

                CMonster monster = mon.GetComponent<CMonster>();

                // The hit radius is the skill range plus the monster's ReviseRange plus 0.5: range
                // 3 and ReviseRange 1 hit anything within 4.5 units.
                if (fDist <= skillVO.skillDamageRange + monster.ReviseRange + 0.5f)
                {
                    bool bTarget = false;
                    // Marks the monster that was the cast target so the damage message can tell it
                    // apart from bystanders.
                    if (m_trgtSkMon2 != null && m_trgtSkMon2 == mon) {
                        bTarget = true;
                    }

                    mon.SendMessage("DamagedRange", new SkillDamage(0, skillVO, bTarget, true));
                }
            }

            yield return new WaitForSeconds(skillVO.SkillDuration);
        }

        // Damage skills end the player's turn here: auto-play moves on, manual play checks for the
        // end of the stage.
        if (AutoPlay)
        {
            StartCoroutine("GoNext");
        }
        else
        {
            StartCoroutine("IsFinish");
        }
    }

    /// <summary>
    /// Waits nTm seconds, then zeroes the one buff named by sDv; other stats are untouched.
    /// </summary>
    IEnumerator RemoveBuff(string sDv, int nTm)
    {
        yield return new WaitForSeconds(nTm);

        switch (sDv)
        {
            case "D":
                m_hero.BuffDefence = 0.0f;
                break;
            case "A":
                m_hero.BuffAttack = 0.0f;
                break;
            case "S":
                m_hero.BuffAttackSpeed = 0.0f;
                break;
            case "C":
                m_hero.BuffCritical = 0.0f;
                break;
        }
    }

    /// <summary>
    /// Plays the one-shot for a CHARACTER_VOICE code; attack and skill play at 0.7 volume, and
    /// volume goes back to 1.0 after the switch so every other cue plays at full.
    /// </summary>
    public override void PlaySoundHandler(int nSnd)
    {
        switch (nSnd)
        {
            case CHARACTER_VOICE.RUN:
                audio.PlayOneShot(m_hero.RunSoundEffect);
                break;
            case CHARACTER_VOICE.ATTACK:
                audio.volume = 0.7f;
                // The attack sound plays only while the target exists and is still tagged
                // "Monster".
                if (m_trgtMon != null && m_trgtMon.tag == "Monster") {
                    audio.PlayOneShot(m_hero.AttackSoundEffect);
                }
                break;
            case CHARACTER_VOICE.ATTACK2:
                audio.PlayOneShot(m_hero.AttackedSoundEffect);
                break;
            case CHARACTER_VOICE.SKILL:
                audio.volume = 0.7f;
                if (m_hero.SelectedSkillIndex > -1)
                {
                    audio.PlayOneShot(m_hero.SkillSoundEffect);
                }
                break;
            case CHARACTER_VOICE.DEAD:
                audio.PlayOneShot(m_hero.DeathVoice);
                break;
			case CHARACTER_VOICE.LOSE:
			    // Background music on the GameController object is stopped before the lose or win
			    // jingle.
			    GameObject.Find("GameController").audio.Stop();
			    audio.PlayOneShot(m_bundleSnds.Load("001_dg_lose_001", typeof(AudioClip)) as AudioClip);
				break;
			case CHARACTER_VOICE.WIN:
			    GameObject.Find("GameController").audio.Stop();
                // The win cue checks the audio source, the sound bundle and the loaded clip in
                // turn, and ends early if any is missing.
                if (audio == null)
                {
                    break;
                }
                if (m_bundleSnds == null)
                {
                    break;
                }
                AudioClip auWin = m_bundleSnds.Load("001_dg_win_001", typeof(AudioClip)) as AudioClip;
                if (auWin == null)
                {
                    break;
                }
			    audio.PlayOneShot(m_bundleSnds.Load("001_dg_win_001", typeof(AudioClip)) as AudioClip);
				break;
			case CHARACTER_VOICE.LVUP:
				audio.PlayOneShot(m_auLvlUp);
				break;
			case CHARACTER_VOICE.HURRY:
				audio.PlayOneShot(m_auHrry);
				break;
			case CHARACTER_VOICE.HPDN:
				audio.PlayOneShot(m_auHpDn);
				break;
			case CHARACTER_VOICE.RTGOLD:
				audio.PlayOneShot(m_auGetGold);
				break;
			case CHARACTER_VOICE.OPRT:
				audio.PlayOneShot(m_auPrtOpen);
				break;
			case CHARACTER_VOICE.WARN:
				audio.PlayOneShot(m_auWarn);
				break;
			case CHARACTER_VOICE.BEACTV:
				audio.PlayOneShot(m_auActive);
				break;
			case CHARACTER_VOICE.REVIVE:
				audio.PlayOneShot(m_auReviv);
				break;
			case CHARACTER_VOICE.CRITICAL:
				audio.PlayOneShot(m_auCrt);
				break;
			case CHARACTER_VOICE.CHARGE:
				audio.PlayOneShot(m_auCharChg);
				break;
			case CHARACTER_VOICE.SUMMON:
				audio.PlayOneShot(m_auSmmn);
				break;
			case CHARACTER_VOICE.MON:
				audio.PlayOneShot(m_auMon);
				break;
        }
		audio.volume = 1.0f;
    }

    public override void AttackHandler()
    {
        // Attacks only a live target still tagged "Monster"; otherwise the attack animation is
        // turned off.
        if (m_trgtMon != null && m_trgtMon.tag == "Monster")
        {
            CMonster monster = m_trgtMon.GetComponent<CMonster>();

            // Melee reach is AttackRange plus the monster's ReviseRange plus 1.0; out of reach,
            // AttackMonster is called again with the same target.
            if (Vector3.Distance(transform.position, m_trgtMon.transform.position) <= m_hero.AttackRange + monster.ReviseRange + 1.0f)
            {
                bool bCrt = false;
                // A random value from 1 to 100 is compared to CriticalRatio times 100, so a ratio
                // of 0.25 crits on rolls up to 25.
                if (UnityEngine.Random.Range(1.0f, 100.0f) <= m_hero.CriticalRatio * 100.0f) {
                    bCrt = true;
                } else {
                    bCrt = false;
                    // If the roll fails but the shared critical counter is full (ratio 1.0), the
                    // hit becomes a critical and uses up the counter: it is reset to 0, its fill
                    // redrawn, the ready effect hidden and a burst shown. A natural critical
                    // leaves the counter alone.
                    if (CGameProxy.Instance.CriticalCountRatio == 1.0f) {
                                bCrt = true;
                        CGameProxy.Instance.CriticalCount = 0;
                                m_uiSprtCrt.fillAmount = CGameProxy.Instance.CriticalCountRatio;
                                m_uiSprtCrt.transform.parent.Find("GameCrt_FX_ready").gameObject.SetActive(false);

                                Transform tmpObj;

                                tmpObj = Instantiate(m_trnfCrtPrf, new Vector3(0, 0, 0), Quaternion.identity) as Transform;
                                tmpObj.parent = m_uiSprtCrt.transform.parent;
                                tmpObj.localScale = new Vector3(620.0f, 620.0f, 1.0f);
                                Destroy(tmpObj.gameObject, 2.0f);
                        } else {
                                m_uiSprtCrt.transform.parent.Find("GameCrt_FX_ready").gameObject.SetActive(false);
                        }
                }

                float fTypeRatio = 1.0f;

				// The attribute bonus applies when the monster's attribute is two steps ahead on a
				// five-step cycle: hero attribute 4 gives (4 + 2) % 5 = 1, so against attribute 1
				// damage is multiplied by 1.1.
				if ((m_hero.AttributeType + 2) % 5 == monster.Monster.AttributeType) {
					fTypeRatio = 1.1f;
				}

				Transform t_pos_damage = monster.trnfChar.Find("pos_damage");

				if (bCrt) {
                    // Critical hits deal double AttackPoint times the attribute factor, then show
                    // the critical effect, play its sound and shake the camera.
                    m_trgtMon.SendMessage("Damaged", new Damage(m_hero.AttackPoint * 2.0f * fTypeRatio, true, true));

                    Transform critEffect;
                    critEffect = Instantiate(m_hero.CriticalEffect, t_pos_damage.position, t_pos_damage.rotation) as Transform;		
					Destroy(critEffect.gameObject, 1.0f);

		            PlaySoundHandler(CHARACTER_VOICE.CRITICAL);
		            Camera.main.SendMessage("OnShakeCamera");

                    // While the seven skill is not in use, each critical adds 24 / attackCount /
                    // 150 to BuffGauge: with attackCount 4 that is 0.04, so 25 such hits fill it.
                    // At 1.0 or more the charge indicator is shown.
                    if (m_bUseSevenSkill == false)
                    {
                        m_hero.BuffGauge += (((24f / m_hero.Character.attackCount) * 1) / 150.0f);
                        m_uiSprtSev.fillAmount = m_hero.BuffGauge;
                        if (m_hero.BuffGauge >= 1.0f) {
                            m_trnfSevCharge.gameObject.SetActive(true);
                        }
                    }
                }
                else
                {
                    m_trgtMon.SendMessage("Damaged", new Damage(m_hero.AttackPoint * fTypeRatio, true));

                    if (m_hero.AttackedEffect != null)
                    {
                        Transform critEffect;
                        critEffect = Instantiate(m_hero.AttackedEffect, t_pos_damage.position, t_pos_damage.rotation) as Transform;		
						Destroy(critEffect.gameObject, 1.0f);
                    }

                    if (m_bUseSevenSkill == false)
                    {
                        // Normal hits add half as much as criticals, 12 / attackCount / 150; with
                        // attackCount 4 that is 0.02 a hit.
                        m_hero.BuffGauge += (((12f / m_hero.Character.attackCount) * 1) / 150.0f);
                        m_uiSprtSev.fillAmount = m_hero.BuffGauge;
                        if (m_hero.BuffGauge >= 1.0f) {
                            m_trnfSevCharge.gameObject.SetActive(true);
                        }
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

    /// <summary>
    /// Reads UIToggle.current, so it only works when called from a toggle's change callback; it
    /// does nothing while m_bStop is set.
    /// </summary>
    public void SetAutoHandler()
    {
        if (m_bStop == true)
        {
            return;
        }

        // Turning auto-play on with no attack or skill target starts GoNext right away, and
        // disables the manual attack button.
        if (AutoPlay == false && UIToggle.current.value)
        {
            if (m_trgtMon == null && m_trgtSkMon == null)
            {
                StartCoroutine("GoNext");
            }

            if (m_trnfAtkBtn.GetComponent<UIButton>().isEnabled)
            {
                SetAttackButton(false);
            }

            AutoPlay = true;
        }
        else if (UIToggle.current.value == false)
        {
            AutoPlay = false;
        }

        // The minimap camera runs only during manual play.
        GameObject.FindWithTag("Minimap").camera.enabled = !AutoPlay;
    }

    public void ChangeCharacterHandler()
    {
        if (!CGameProxy.Instance.IsStart) {
            return;
        }

        // The pressed button's name carries the hero number after a colon: a button named
        // "Hero:105" selects the hero whose HeroNo is 105. int.Parse throws if that part is not a
        // number.
        UIButton uiBtn = UIButton.current.GetComponent<UIButton>();

        if (uiBtn.isEnabled)
        {
            int nIdx = GetCharacterIndexByHeroNo(int.Parse(uiBtn.transform.name.Split(':')[1]));

            // The index is passed on as returned, including -1 when no hero has that number.
            ChangeCharacter(nIdx);
        }
    }

    /// <summary>
    /// Linear search of m_arrHero that skips empty slots; returns the first match or -1.
    /// </summary>
    public int GetCharacterIndexByHeroNo(int nHeroNo)
    {
        for (int nIdx1 = 0; nIdx1 < m_arrHero.Length; nIdx1++)
        {
            if (m_arrHero[nIdx1] != null && m_arrHero[nIdx1].HeroNo == nHeroNo)
            {
                return nIdx1;
            }
        }

        return -1;
    }

    /// <summary>
    /// Matches by reference to the active hero object, not by HeroNo; returns -1 if m_hero is not
    /// in the array.
    /// </summary>
    private int GetCurrentCharacterIndex()
    {
        for (int nIdx1 = 0; nIdx1 < m_arrHero.Length; nIdx1++)
        {
            if (m_arrHero[nIdx1] != null && m_arrHero[nIdx1] == m_hero)
            {
                return nIdx1;
            }
        }

        return -1;
    }

    public bool IsInWarp
    {
        get { return m_bInWarp; }
    }

    void OnTriggerEnter(Collider other)
    {
        // Touching a warp saves the party order for the next scene: the active hero's index and
        // the heroes in image slots 1 and 2, read from the number after ':' in each image's name.
        // All of this is stored before LoadLevel replaces the scene.
        if (other.collider.tag == "Warp")
        {
            m_bInWarp = true;

            CGameProxy.Instance.CurrentHeroIndex = GetCurrentCharacterIndex();
            CGameProxy.Instance.SecondHeroIndex = GetCharacterIndexByHeroNo(int.Parse(m_charImgList[1].name.Split(':')[1]));
            CGameProxy.Instance.ThirdHeroIndex = GetCharacterIndexByHeroNo(int.Parse(m_charImgList[2].name.Split(':')[1]));
            CGameProxy.Instance.CurrentStageIndex++;

            Application.LoadLevel(CGameProxy.Instance.NextStage);
        }
        else if (other.gameObject.name != "Trap" && other.gameObject.transform.parent != null && other.gameObject.transform.parent.name.Split(':') != null
                 && other.gameObject.transform.parent.name.Split(':')[0] == "Trap")
        {
            // Trap parts are children of an object whose name starts with "Trap:"; the CAttackTrap
            // on that parent supplies damage and status.
            CAttackTrap attackTrap = other.gameObject.transform.parent.GetComponent<CAttackTrap>();
            StartCoroutine("DamagedTrap", attackTrap);
        }
    }

	public void DamagedTrap(CAttackTrap attackTrap)
	{
        // Every trap hit first removes the trap monster's AttackPoint from health and shows it as
        // a damage number.
        m_hero.AddHealthPoint(attackTrap.Monster.AttackPoint * -1);
        DamageEffect((int)attackTrap.Monster.AttackPoint);

        if (attackTrap.Stat == "P")
        {
            // Poison, bleeding and burning share one pattern: the count is set to 4 and the damage
            // per tick to AttackTotalPoint / 4 passed through Ceil (a total of 100 gives 25). The
            // ticking coroutine starts only when the old count was 0, so another hit while it runs
            // only restarts the count and updates the damage instead of stacking a second
            // coroutine.
            int nPsn = CGameProxy.Instance.PoisonCount;

            CGameProxy.Instance.PoisonCount = 4;
            CGameProxy.Instance.PoisonDamage = (int)Mathf.Ceil(attackTrap.Monster.AttackTotalPoint / CGameProxy.Instance.PoisonCount);

            if (nPsn == 0)
            {
                StartCoroutine("ProcessPoison");
            }

            // The status effect object is made once and parented to the character, and reused
            // while it exists.
            if (m_trnfPosn == null)
            {
                m_trnfPosn = Instantiate(attackTrap.Monster.AttackEffect, transform.position, transform.rotation) as Transform;
                m_trnfPosn.parent = m_trnfChar;
            }

            TextEffect("[FF3C00]中毒[-]");
        }
        else if (attackTrap.Stat == "B")
        {
            int nBld = CGameProxy.Instance.BloodCount;

            CGameProxy.Instance.BloodCount = 4;
            CGameProxy.Instance.BloodDamage = (int)Mathf.Ceil(attackTrap.Monster.AttackTotalPoint / CGameProxy.Instance.BloodCount);

            if (nBld == 0)
            {
                StartCoroutine("ProcessBlood");
            }

            if (m_trnfBld == null)
            {
                m_trnfBld = Instantiate(attackTrap.Monster.AttackEffect, transform.position, transform.rotation) as Transform;
                m_trnfBld.parent = m_trnfChar;
            }

            TextEffect("[FF3C00]出血[-]");
        }
        else if (attackTrap.Stat == "F")
        {
            int nFir = CGameProxy.Instance.FireCount;

            CGameProxy.Instance.FireCount = 4;
            CGameProxy.Instance.FireDamage = (int)Mathf.Ceil(attackTrap.Monster.AttackTotalPoint / CGameProxy.Instance.FireCount);

            if (nFir == 0)
            {
                StartCoroutine("ProcessFire");
            }

            if (m_trnfFire == null)
            {
                m_trnfFire = Instantiate(attackTrap.Monster.AttackEffect, transform.position, transform.rotation) as Transform;
                m_trnfFire.parent = m_trnfChar;
            }

            TextEffect("[FF3C00]火傷[-]");
        }
	}

    /// <summary>
    /// Shows the warning banner with the given text, plays the warning sound after 0.1 seconds and
    /// ends fever mode.
    /// </summary>
    public void DisplayWarning(string sNm)
    {
        m_trnfUIRoot.Find("GameTextPanel/Warning/Label").GetComponent<UILabel>().text = sNm;
        m_trnfUIRoot.Find("GameTextPanel/Warning").gameObject.SetActive(true);
        StartCoroutine(PlayAudioClip(CHARACTER_VOICE.WARN, 0.1f));
        RemoveFever();
    }

    public void DisplayHurryup()
    {
        Transform trnf = m_trnfUIRoot.Find("GameTextPanel/Hurryup");
        // Runs only while the banner is hidden, so the hurry sound plays once each time it
        // appears; the sprite is shown and the label hidden.
        if (!trnf.gameObject.activeSelf)
        {
            trnf.gameObject.SetActive(true);
            trnf.Find("Sprite").gameObject.SetActive(true);
            trnf.Find("Label").gameObject.SetActive(false);
            PlaySoundHandler(CHARACTER_VOICE.HURRY);
        }

    }

    public void SetDirection(bool bEx) {
        // A transform with exactly two children skips turning and summoning.
        if (transform.childCount == 2) {
            return;
        }

        m_bSetDir = true;
        // Turns to face the nearest monster, if any.
        GameObject goMon = GetMinDistMonster();
        if (goMon != null)
        {
            transform.LookAt(goMon.transform.position);
        }

        // A mercenary is summoned only after the first stage, with one selected and allowed, and
        // only when bEx is true.
        if (CGameProxy.Instance.CurrentStageIndex > 0 && CGameProxy.Instance.SelectedMercenaryIndex > -1 && CGameProxy.Instance.IsUseMercenary == true && bEx == true)
        {
            Summon();
        }
    }

    /// <summary>
    /// Called when a monster dies: if none remain or the current target is gone and the hero is
    /// alive, auto-play moves on with GoNext, otherwise the attack animation stops and IsFinish
    /// checks whether the stage is over.
    /// </summary>
    public void NotifyDead()
    {
        GameObject[] gmObjsMons = GameObject.FindGameObjectsWithTag("Monster");
        if (gmObjsMons.Length == 0 || m_trgtMon == null)
        {
            if (m_bDead == false)
            {
                if (AutoPlay)
                {
                    StartCoroutine("GoNext");
                }
                else
                {
                    IsAttack = false;
					m_animator.SetBool("IsAttack", IsAttack);
                    StartCoroutine("IsFinish");
                }
            }
        }
    }
}
