/*
 * Handles the player's timed and one-shot state changes: reviving after death, being stunned,
 * fever mode, and active items that heal, buff or reset cooldowns, plus two small damage payload
 * structs. Several pieces of state are shared across these paths. m_bNoDmg is set by Revive and by
 * item effect "M", and it is cleared by whichever of StopNoDamage or ResetActiveItem finishes
 * first. m_trnfActEff holds only the most recently spawned item effect, and ResetActiveItem
 * destroys it. Coroutines are started by name, so FinishFever can be stopped by name from
 * RemoveFever. Using an item either goes through the game proxy's UseActiveItemFinish event when
 * Tutorial is "Y", or calls the finish handler directly.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 플레이어 컨트롤러
/// </summary>
public partial class CPlayer : CCharacter {
    /// <summary>
    /// 캐릭터를 부활합니다.
    /// </summary>
    public void Revive() {
        // Clear the action flags and push each one into its animator parameter, so the animator
        // leaves the dead, move, attack and damage states together.
        m_bDead         = false;
        m_bMove         = false;
        IsAttack        = false;
        m_bDamage       = false;
        m_animator.SetBool( "IsDead",       m_bDead );
        m_animator.SetBool( "IsMove",       m_bMove );
        m_animator.SetBool( "IsAttack",     IsAttack );
        m_animator.SetBool( "IsDamage",     m_bDamage );

        // Undo any zoom in progress and snap the main camera back to the widest field of view,
        // with the minimum reset to 40.
        m_fMinFOV       = 40.0f;
        m_fInRatio      = 0.1f;
        m_bZoomIn       = false;
        m_bZoomOut      = false;
        Camera.main.fieldOfView = m_fMaxFOV;
        Camera.main.GetComponent<CameraSmooth>().Org = false;

        // Resume the game clock first, so the timer label shows the continued play time rather
        // than a stale value.
        CGameProxy.Instance.ContinuePlay();
        m_lblTimer.text = CGameProxy.Instance.PlayTimeString;
        m_trnfDanger.gameObject.SetActive(false);
        m_bDanger       = false;
        
        // Hide the danger overlay and the change prompt that low health may have shown before
        // death.
        m_trnfChg.gameObject.SetActive( false );
		DisplayChangeOneButton( false );

        // The player is invulnerable for 3 seconds after reviving; StopNoDamage clears the flag.
        m_bNoDmg        = true;
        StartCoroutine( StopNoDamage() );

        // Every object currently tagged "Monster" receives a "RevivePlayer" message, so they can
        // react to the revive.
        GameObject[] arrMon = GameObject.FindGameObjectsWithTag( "Monster" );
        foreach ( GameObject mon in arrMon ) {
            mon.SendMessage( "RevivePlayer" );
        }

        // Drop the attack and skill targets and remove the on-screen target pointer if one exists.
        m_trgtMon       = null;
        if ( m_trnfTargetPointer != null ) {
            Destroy( m_trnfTargetPointer.gameObject );
        }

        m_trgtSkMon     = null;
        Transform trnfEffRevive = Instantiate( m_bundleEffs.Load( "rpmfx_change_smoke", typeof( Transform ) ), transform.position, transform.rotation ) as Transform;
        Destroy( trnfEffRevive.gameObject, 1.0f );

        // Reset every hero in the team, not only the active one, before the HP and buff UI are
        // read back from m_hero.
        for ( int i = 0; i < m_arrHero.Length; i++ ) {
            m_arrHero[i].Reset();
        }

        UISlider hp     = m_trnfHpBar.Find( "Progress Bar" ).GetComponent<UISlider>();
        hp.value        = m_hero.CurrentHealthRatio;
        hp.alpha        = 1.0f;
        
        m_uiSprtSev.fillAmount = m_hero.BuffGauge;
        
        UILabel lblBuff = m_uiSprtSev.transform.parent.Find( "Label" ).GetComponent< UILabel >();
        lblBuff.text    = string.Empty;
        UISprite sprtBuff = m_uiSprtSev.transform.parent.Find( "BackgroundOff" ).GetComponent<UISprite>();
        sprtBuff.fillAmount = 0;

        // Add a very large amount to the skill cool time counter, then re-enable each disabled
        // skill button and clear its countdown label and cover fill. Item effect "I" repeats this
        // same block.
        m_hero.AddSkillCoolTime( 1000000 );
        for ( int i = 0; i < m_charSkillList.Count; i++ ) {
            UIButton sklBtn = m_charSkillList[i].gameObject.GetComponent< UIButton >();
            if( !sklBtn.isEnabled ) {
                UISprite sprtSkill = m_charSkillList[i].Find( "BackgroundOff" ).GetComponent< UISprite >();
                UILabel lblSkill = m_charSkillList[i].Find( "Label" ).GetComponent< UILabel >();

                sklBtn.isEnabled = true;
                lblSkill.text = string.Empty;
                sprtSkill.fillAmount = 0.0f;
            }
        }
        // Starts at index 1, so entry 0 is skipped. Each other entry gets 30 seconds added and its
        // image button re-enabled. For example, if coolTimes has length 3, only entries 1 and 2
        // change. m_charImgList needs at least as many entries as coolTimes.
        for ( int i = 1; i < CGameProxy.coolTimes.Length; i++ ) {
            CGameProxy.coolTimes[i] += 30.0f;

            UIButton imgBtn = m_charImgList[i].GetComponent< UIButton >();
            UILabel lblSkill = m_charImgList[i].Find( "Label" ).GetComponent< UILabel >();
            UISprite sprtSkill = m_charImgList[i].Find( "Cover" ).GetComponent< UISprite >();

            if( !imgBtn.isEnabled ) {
                imgBtn.isEnabled = true;
                lblSkill.text = string.Empty;
                sprtSkill.fillAmount = 0.0f;
            }
        }

        // Parenting the rebirth effect to the character keeps it following the player for its
        // 3-second lifetime.
        Transform trnfEffRebirth = Instantiate( m_bundleEffs.Load( "rpmfx_bringup_cilinder", typeof( Transform ) ), transform.position, transform.rotation ) as Transform;
        trnfEffRebirth.transform.parent = m_trnfChar;
        Destroy( trnfEffRebirth.gameObject, 3.0f );
        
        m_hero.ResetSkillSeqence();
        
        DisplayOneButton();

        PlaySoundHandler( 59 );
        
        // Restart the play loop that matches the current mode: GoNext under auto play, IsFinish
        // otherwise.
        if ( AutoPlay ) {
            StartCoroutine( "GoNext" );
        } else {
            StartCoroutine( "IsFinish" );
        }
        
        // Background music resumes only when the BGM setting is "Y".
        if ( CGameProxy.Instance.BGM == "Y" ) {
            GameObject.Find( "GameController" ).audio.Play();
        }
    }

    /// <summary>
    /// Ends the 3-second post-revive invulnerability.
    /// </summary>
    private IEnumerator StopNoDamage() {
        yield return new WaitForSeconds( 3.0f );
        m_bNoDmg        = false;
    }

    /// <summary>
    /// 기절을 진행합니다.
    /// </summary>
    public void AttackStun() {
        // While m_bStop is set, UseActiveItem refuses to run. The stun effect is created only if
        // none exists yet, 0.5 units above the character's top point, and it is reused on repeated
        // stuns.
        m_bStop                 = true;
        Transform trnfEffectPos = m_trnfChar.Find( "pos_top" );
        if( m_trnfStun == null ) {
            m_trnfStun          = Instantiate( m_trnfDebffEff, new Vector3( trnfEffectPos.position.x, trnfEffectPos.position.y + 0.5f, trnfEffectPos.position.z ), transform.rotation ) as Transform;
            m_trnfStun.parent   = m_trnfChar;
        }

        // Halt navigation and drop both targets so the stunned player neither walks on nor keeps
        // attacking.
        m_navMeshAgent.Stop( true );
        m_trgtMon               = null;
        m_trgtSkMon             = null;

        if ( m_trnfMonSel != null ) {
            Destroy( m_trnfMonSel.gameObject );
        }

        m_bMove         = false;
        IsAttack        = false;
        m_bDamage       = false;
        m_animator.SetBool( "IsMove",       IsMove );
        m_animator.SetBool( "IsAttack",     IsAttack );
        m_animator.SetBool( "IsDamage",     m_bDamage );
        // ProcessStun is started by name with an argument of 5.
        StartCoroutine ("ProcessStun",        5 );

        TextEffect( "[FF3C00]気絶[-]" );
    }

    /// <summary>
    /// 피버 모드를 진행합니다
    /// </summary>
    public void Fever() {
        // The fever effect is parented to the middle point and scaled 11 by 1 by 11, flattening it
        // into a wide disc around the character.
        m_bFever = true;

        Transform middlePos				= m_trnfChar.Find( "pos_middle" );
        m_trnfFvrEff 					= Instantiate( m_trnfFvrEffPrf,new Vector3(  middlePos.position.x, middlePos.position.y, middlePos.position.z ), transform.rotation ) as Transform;
        m_trnfFvrEff.parent 			= middlePos;
        m_trnfFvrEff.localScale 		= new Vector3 (11, 1, 11);
		
        IsAttack        				= false;
        m_bDamage        				= false;
        m_animator.SetBool( "IsAttack",     IsAttack );
        m_animator.SetBool( "IsDamage",     m_bDamage );
        m_trnfFever.gameObject.SetActive ( true );
        // Started by name so RemoveFever can cancel it with StopCoroutine before the 5 seconds run
        // out.
        StartCoroutine ( "FinishFever" );

        TextEffect( "[FFA200]フィーバーモード![-]" );
    }

    /// <summary>
    /// Fever ends automatically after 5 seconds. The flag, the indicator and the effect are undone
    /// together.
    /// </summary>
    private IEnumerator FinishFever() {
        yield return new WaitForSeconds( 5.0f );
        m_bFever                        = false;
        m_trnfFever.gameObject.SetActive( false );
        Destroy( m_trnfFvrEff.gameObject );
    }

    /// <summary>
    /// Ends fever early. The null check also covers an effect already destroyed by FinishFever,
    /// because a destroyed Unity object compares equal to null.
    /// </summary>
    public void RemoveFever() {
        StopCoroutine( "FinishFever" );

        m_bFever                        = false;
        if ( m_trnfFvrEff != null ) {
            Destroy( m_trnfFvrEff.gameObject );
        }
        m_trnfFever.gameObject.SetActive( false );
    }
		
    /// <summary>
    /// 액티브 아이템 사용
    /// </summary>
    private void UseActiveItem() {
        // Guards run in order: a dead or finished player, a disabled button, then a stunned
        // player. UIButton.current is the button that raised this click, so the method only works
        // as a UI click handler.
        if ( m_bDead || m_bFinish ) {
            return;
        }

        if( !UIButton.current.isEnabled ) {
            return;
        }

        if( m_bStop ) {
            return;
        }

        // The item is ready once the accumulated cool time reaches the cooldown. With a cooldown
        // of 60, a value of 60 passes and 59.9 does not. The counter restarts at 0 and the button
        // is disabled.
        if( m_hero.ActiveItemCoolTime >= m_hero.ActiveItemCooldownTime ) {
            CActiveItemVO activeItem        = CGameProxy.Instance.GetActiveItem( m_hero.ActiveItemCode );
            UIButton.current.isEnabled      = false;
            m_hero.ActiveItemCoolTime       = 0;

            Transform trnfActEff            = Instantiate( m_trnfActPrf, transform.position, transform.rotation ) as Transform;
            Destroy( trnfActEff.gameObject, 2.0f );

            // In tutorial mode the handler subscribes to the proxy's finish event and unsubscribes
            // itself when it fires, so each use triggers it once. Otherwise it runs immediately
            // with the item's price.
            if ( CGameProxy.Instance.Tutorial == "Y" ) {
                CGameProxy.Instance.UseActiveItemFinish     += UseActiveItemFinishHandler;
                CGameProxy.Instance.UseActiveItem( m_hero.HeroNo, m_hero.ActiveItemCode );
            } else {
                UseActiveItemFinishHandler( activeItem.Price );
            }

            // Codes outside 1 to 9 leave the popup text empty.
            string strName = string.Empty;
            switch( m_hero.ActiveItemCode ) {
            case 1: strName = "[00EA37]ヒール![-]";     break;
            case 2: strName = "[00EA37]Atk Up![-]";     break;
            case 3: strName = "[00EA37]Def  Up![-]";    break;
            case 4: strName = "[00EA37]Atk Spd Up![-]"; break;
            case 5: strName = "[00EA37]Critical Up![-]";break;
            case 6: strName = "[00EA37]スキルCD Reset![-]";     break;
            case 7: strName = "[00EA37]タッグCD Reset![-]";     break;
            case 8: strName = "[00EA37]キュア![-]";     break;
            case 9: strName = "[00EA37]無敵発動![-]";     break;
            }

            TextEffect( strName );
        }
    }

    private void UseActiveItemFinishHandler( int nGold ) {
        CGameProxy.Instance.UseActiveItemFinish         -= UseActiveItemFinishHandler;
        CActiveItemVO activeItem                        = CGameProxy.Instance.GetActiveItem( m_hero.ActiveItemCode );
        
        PlaySoundHandler( 58 );
        
        // The item's Effect letter picks the behaviour. "A", "D", "P", "C" and "M" are timed and
        // undone by ResetActiveItem, while the rest take effect once.
        switch( activeItem.Effect ) {
        case "H":
            // Healing happens only while the hero is alive, and the amount is a fraction of
            // maximum HP. For example, 1000 HP with Value 0.2 heals 200. At 30% health or above,
            // the danger and change prompts are hidden.
            if ( m_hero.CurrentHealthPoint > 0 ) {
                m_trnfActEff                    = Instantiate( activeItem.ActiveEffect, m_trnfChar.Find( "pos_middle" ).position, transform.rotation ) as Transform;
                m_trnfActEff.parent             = m_trnfChar.Find( "pos_middle" );
                float fHeal                     = m_hero.HealthPoint * activeItem.Value;
                m_hero.AddHealthPoint( fHeal );
                Destroy( m_trnfActEff.gameObject, 3.0f );

                HealEffect( (int) fHeal );
                UISlider hp                     = m_trnfHpBar.Find( "Progress Bar" ).GetComponent<UISlider>();
                hp.value                        = m_hero.CurrentHealthRatio;

                if ( m_hero.CurrentHealthRatio >= 0.3f) {
                    m_trnfDanger.gameObject.SetActive( false );
                    m_bDanger                   = false;
                    m_trnfChg.gameObject.SetActive( false );
                    DisplayChangeOneButton( false );
                }
            }
            break;
        case "A":
            m_trnfActEff                        = Instantiate( activeItem.ActiveEffect, transform.position, transform.rotation ) as Transform;
            m_trnfActEff.parent                 = m_trnfChar;
            // Each timed buff stores Value on the hero and keeps its effect in m_trnfActEff until
            // ResetActiveItem runs after SkillTime seconds.
            m_hero.ActiveAttack                 = activeItem.Value;
            StartCoroutine( "ResetActiveItem", activeItem.SkillTime );
            break;
        case "D":
            m_trnfActEff                        = Instantiate( activeItem.ActiveEffect, m_trnfChar.Find( "pos_middle" ).position, transform.rotation ) as Transform;
            m_trnfActEff.parent                 = m_trnfChar.Find( "pos_middle" );
            m_hero.ActiveDefence                = activeItem.Value;
            StartCoroutine( "ResetActiveItem", activeItem.SkillTime );
            break;
        case "P":
            m_trnfActEff                        = Instantiate( activeItem.ActiveEffect, transform.position, transform.rotation ) as Transform;
            m_trnfActEff.parent                 = m_trnfChar;
            m_hero.ActiveAttackSpeed            = activeItem.Value;
            StartCoroutine( "ResetActiveItem", activeItem.SkillTime );
            break;
        case "C":
            m_trnfActEff                        = Instantiate( activeItem.ActiveEffect, transform.position, transform.rotation ) as Transform;
            m_trnfActEff.parent                 = m_trnfChar;
            m_hero.ActiveCritical               = activeItem.Value;
            StartCoroutine( "ResetActiveItem", activeItem.SkillTime );
            break;
        case "I":
            m_trnfActEff                        = Instantiate( activeItem.ActiveEffect, m_trnfChar.Find( "pos_middle" ).position, transform.rotation ) as Transform;
            m_trnfActEff.parent                 = m_trnfChar.Find( "pos_middle" );
            Destroy( m_trnfActEff.gameObject, 3.0f );
            m_hero.AddSkillCoolTime( 1000000 );
            for ( int i = 0; i < m_charSkillList.Count; i++ ) {
                UIButton sklBtn = m_charSkillList[i].gameObject.GetComponent< UIButton >();
                if( !sklBtn.isEnabled ) {
                    UISprite sprtSkill = m_charSkillList[i].Find( "BackgroundOff" ).GetComponent< UISprite >();
                    UILabel lblSkill = m_charSkillList[i].Find( "Label" ).GetComponent< UILabel >();

                    sklBtn.isEnabled = true;
                    lblSkill.text = string.Empty;
                    sprtSkill.fillAmount = 0.0f;
                }
            }
            break;
        case "N":
            m_trnfActEff                        = Instantiate( activeItem.ActiveEffect, m_trnfChar.Find( "pos_middle" ).position, transform.rotation ) as Transform;
            m_trnfActEff.parent                 = m_trnfChar.Find( "pos_middle" );
            Destroy( m_trnfActEff.gameObject, 3.0f );
            
            // Same tag cooldown extension as in Revive: entry 0 is skipped and 30 seconds are
            // added to each other entry.
            for ( int i = 1; i < CGameProxy.coolTimes.Length; i++ ) {
                CGameProxy.coolTimes[i] += 30.0f;

                UIButton imgBtn     = m_charImgList[i].GetComponent< UIButton >();
                UILabel lblSkill    = m_charImgList[i].Find( "Label" ).GetComponent< UILabel >();
                UISprite sprtSkill  = m_charImgList[i].Find( "Cover" ).GetComponent< UISprite >();

                if( !imgBtn.isEnabled ) {
                    imgBtn.isEnabled = true;
                    lblSkill.text = string.Empty;
                    sprtSkill.fillAmount = 0.0f;
                }
            }
            break;
        case "U":
            m_trnfActEff                        = Instantiate( activeItem.ActiveEffect, m_trnfChar.Find( "pos_middle" ).position, transform.rotation ) as Transform;
            m_trnfActEff.parent                 = m_trnfChar.Find( "pos_middle" );
            Destroy( m_trnfActEff.gameObject, 3.0f );
            RemoveDebuff();
            break;
        case "M":
            // Invulnerability lasts until ResetActiveItem fires after SkillTime. That coroutine
            // also clears m_bNoDmg.
            m_bNoDmg                            = true;
            m_trnfActEff                        = Instantiate( activeItem.ActiveEffect, transform.position, transform.rotation ) as Transform;
            m_trnfActEff.parent                 = m_trnfChar;
            StartCoroutine( "ResetActiveItem", activeItem.SkillTime );
            break;
        }
        
        // Restart the play loop for the current mode, as Revive does.
        if ( AutoPlay ) {
            StartCoroutine( "GoNext" );
        } else {
            StartCoroutine( "IsFinish" );
        }
    }

    /// <summary>
    /// Clears every active stat through ResetActive, not just the one this item set, and drops
    /// invulnerability. Then it destroys whichever effect m_trnfActEff refers to at that moment.
    /// </summary>
    private IEnumerator ResetActiveItem( float fSec ) {
		yield return new WaitForSeconds( fSec );
		m_hero.ResetActive();
        m_bNoDmg        = false;
        if ( m_trnfActEff != null ) {
            Destroy( m_trnfActEff.gameObject );
        }
	}

    public void PlayEffectSound( AudioClip au ) {
        audio.PlayOneShot( au );
    }

    private void SetAttackButton( bool bEnabled ) {
        
        // Under auto play the attack button stays disabled whatever bEnabled says.
        if ( AutoPlay ) {
            m_trnfAtkBtn.GetComponent<UIButton>().isEnabled = false;
        } else {
            m_trnfAtkBtn.GetComponent<UIButton>().isEnabled = bEnabled;
        }
        DisplayOneButton();		
    }

    /// <summary>
    /// 팀원 교체
    /// </summary>
    public int ChangeCharactersButton() {
        // GetNextCharacter returns -1 when there is no one to switch to. The caller then gets -1
        // and no change happens.
        int nidx = GetNextCharacter();
        if ( nidx > -1 ) {
            ChangeCharacter( nidx );
        }
        return nidx;
    }
}


/// <summary>
/// Skill damage
/// </summary>
public struct SkillDamage {
    /// <summary>
    /// Identifies which skill produced the damage.
    /// </summary>
    public int      skillNo;
    public CSkillVO skillVO;                // 스킬의 정보
    public bool     isTarget;               // 타겟 몬스터에게만 데미지 주기
    public bool     isPlayer;               // 플레이어인지 확인

    /// <summary>
    /// Fills every field from the arguments with no validation.
    /// </summary>
    public SkillDamage( int nSk, CSkillVO sklVO, bool bTar, bool bPlayer ) {
        skillNo         = nSk;
        skillVO         = sklVO;
        isTarget        = bTar;
        isPlayer        = bPlayer; 
    }
}

/// <summary>
/// damage
/// </summary>
public struct Damage {
    /// <summary>
    /// The two-argument constructor sets isCritical to false. The three-argument one lets the
    /// caller mark a critical hit.
    /// </summary>
    public float    damage;                 // 최종 데미지
    public bool     isPlayer;               // 플레이어인지 확인
    public bool     isCritical;             // 크리티컬인지 확인

    public Damage( float fDmg, bool bPlayer ) {
        damage          = fDmg;
        isPlayer        = bPlayer;
        isCritical      = false;
    }

    public Damage( float fDmg, bool bPlayer, bool bCritical ) {
        damage          = fDmg;
        isPlayer        = bPlayer;
        isCritical      = bCritical;
    }
}
