/*
 * Applies an active item's effect once the proxy reports that the item use has finished. It also
 * drives the mission counter display and the end-of-mission stop for the free-play character.
 * UseActiveItemFinishHandler picks a branch by the item's effect letter and spawns the visual
 * effect into the shared m_trnfActEff. For timed effects it starts ResetActiveItem, which undoes
 * the boost and clears m_bNoDmg after the item's skill time. DisplayMission counts the mission
 * label up before DisplayMissionCount settles it on the stage controller's MissionCount.
 * CompleteMission stops movement, attacks and targeting, and marks play as no longer started.
 */
#region using
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
#endregion

public partial class CFreePlayer : CCharacter
{
	#region Event Method
    /// <summary>
    /// Detaches itself first, so one subscription handles exactly one item-use result. Targets are
    /// dropped and the agent is stopped before the effect, so the character does not keep chasing a
    /// monster while the effect plays.
    /// </summary>
    private void UseActiveItemFinishHandler(int nGold)
    {
        CGameProxy.Instance.UseActiveItemFinish -= UseActiveItemFinishHandler;
        CActiveItemVO activeItemVO = CGameProxy.Instance.GetActiveItem(m_hero.ActiveItemCode);

        m_trgtMon = null;
        m_trgtSkMon = null;

        m_navMeshAgent.Stop(true);
        PlaySoundHandler(58);
        switch (activeItemVO.Effect)
        {
            // Heal applies only while the hero is alive. The amount is HealthPoint scaled by the
            // item value (1000 HP with value 0.3 heals 300), and the bar is refreshed from the new
            // ratio.
            case "H":
                if (m_hero.CurrentHealthPoint > 0)
                {
                    m_trnfActEff = Instantiate(activeItemVO.ActiveEffect, m_trnfChar.Find("pos_middle").position, transform.rotation) as Transform;
                    m_trnfActEff.parent = m_trnfChar.Find("pos_middle");
                    float fHpTmp = m_hero.HealthPoint * activeItemVO.Value;
                    m_hero.AddHealthPoint(fHpTmp);

                    Destroy(m_trnfActEff.gameObject, 3);

                    HealEffect((int)fHpTmp);

                    UISlider progress = m_trnfHpBar.Find("Progress Bar").GetComponent<UISlider>();
                    progress.value = m_hero.CurrentHealthRatio;

                    // At 30% health or more, the warning, the change indicator and the one-button
                    // change prompt are hidden. Below that, they are left as they are.
                    if (m_hero.CurrentHealthRatio >= 0.3f)
                    {
                        m_trnfDanger.gameObject.SetActive(false);
                        m_trnfChg.gameObject.SetActive(false);
                        DisplayChangeOneButton(false);
                    }
                }
                break;
            // Timed boosts (A, D, P, C) set one active stat on the hero and start ResetActiveItem
            // with the item's skill time. The effect stays attached until that coroutine destroys
            // it.
            case "A":
                m_trnfActEff = Instantiate(activeItemVO.ActiveEffect, transform.position, transform.rotation) as Transform;
                m_trnfActEff.parent = m_trnfChar;
                m_hero.ActiveAttack = activeItemVO.Value;

                StartCoroutine("ResetActiveItem", activeItemVO.SkillTime);
                break;
            case "D":
                m_trnfActEff = Instantiate(activeItemVO.ActiveEffect, m_trnfChar.Find("pos_middle").position, transform.rotation) as Transform;
                m_trnfActEff.parent = m_trnfChar.Find("pos_middle");
                m_hero.ActiveDefence = activeItemVO.Value;
                StartCoroutine("ResetActiveItem", activeItemVO.SkillTime);
                break;
            case "P":
                m_trnfActEff = Instantiate(activeItemVO.ActiveEffect, transform.position, transform.rotation) as Transform;
                m_trnfActEff.parent = m_trnfChar;
                m_hero.ActiveAttackSpeed = activeItemVO.Value;
                StartCoroutine("ResetActiveItem", activeItemVO.SkillTime);
                break;
            case "C":
                m_trnfActEff = Instantiate(activeItemVO.ActiveEffect, transform.position, transform.rotation) as Transform;
                m_trnfActEff.parent = m_trnfChar;
                m_hero.ActiveCritical = activeItemVO.Value;
                StartCoroutine("ResetActiveItem", activeItemVO.SkillTime);
                break;
            case "I":
                m_trnfActEff = Instantiate(activeItemVO.ActiveEffect, m_trnfChar.Find("pos_middle").position, transform.rotation) as Transform;
                m_trnfActEff.parent = m_trnfChar.Find("pos_middle");
                Destroy(m_trnfActEff.gameObject, 3);

                // Calls AddSkillCoolTime, then force-enables every disabled skill button and
                // clears its countdown label and cooldown fill, so the skills read as ready.
                m_hero.AddSkillCoolTime(1000000);
                for (int i = 0; i < m_charSkillList.Count; i++)
                {
                    UIButton btn = m_charSkillList[i].gameObject.GetComponent<UIButton>();
                    if (!btn.isEnabled)
                    {
                        UISprite uiCd = m_charSkillList[i].Find("BackgroundOff").GetComponent<UISprite>();
                        UILabel uiLbl = m_charSkillList[i].Find("Label").GetComponent<UILabel>();

                        btn.isEnabled = true;
                        uiLbl.text = string.Empty;
                        uiCd.fillAmount = 0f;
                    }
                }
                break;
            case "N":
                m_trnfActEff = Instantiate(activeItemVO.ActiveEffect, m_trnfChar.Find("pos_middle").position, transform.rotation) as Transform;
                m_trnfActEff.parent = m_trnfChar.Find("pos_middle");

                Destroy(m_trnfActEff.gameObject, 3);
                // Starts at index 1, so entry 0 is untouched. Every other entry gets 30 added to
                // its cool time, and its button, if disabled, is re-enabled with its label and
                // cover cleared.
                for (int i = 1; i < CGameProxy.coolTimes.Length; i++)
                {
                    CGameProxy.coolTimes[i] += 30;
                    UIButton btn = m_charImgList[i].GetComponent<UIButton>();
                    UILabel uiLbl = m_charImgList[i].Find("Label").GetComponent<UILabel>();
                    UISprite uiCd = m_charImgList[i].Find("Cover").GetComponent<UISprite>();
                    if (!btn.isEnabled)
                    {
                        btn.isEnabled = true;
                        uiLbl.text = string.Empty;
                        uiCd.fillAmount = 0f;
                    }
                }
                break;
            case "U":
                m_trnfActEff = Instantiate(activeItemVO.ActiveEffect, m_trnfChar.Find("pos_middle").position, transform.rotation) as Transform;
                m_trnfActEff.parent = m_trnfChar.Find("pos_middle");

                Destroy(m_trnfActEff.gameObject, 3);

                RemoveDebuff();
                break;
            case "M":
                // Damage immunity lasts until ResetActiveItem clears m_bNoDmg after the skill
                // time.
                m_bNoDmg = true;

                m_trnfActEff = Instantiate(activeItemVO.ActiveEffect, transform.position, transform.rotation) as Transform;
                m_trnfActEff.parent = m_trnfChar;
                StartCoroutine("ResetActiveItem", activeItemVO.SkillTime);
                break;
        }

        // Every branch, and an unmatched letter, ends here. Auto play moves on through GoNext;
        // otherwise IsFinish runs.
        if (AutoPlay)
        {
            StartCoroutine("GoNext");
        }
        else
        {
            StartCoroutine("IsFinish");
        }
    }
    #endregion

    #region Use Method
	/// <summary>
	/// Counts the gold label down in 20 steps of 0.05 s, then writes the true balance. The steps
	/// use integer division, so only the final assignment applies the remainder. With nGold 45, the
	/// label drops by 2 twenty times (40), then jumps to InitGold minus 45. Below 20, nDv is 0 and
	/// the loop exits after one wait. The label must hold a formatted integer, because it is parsed
	/// once commas are removed.
	/// </summary>
	IEnumerator MinusGold(int nGold)
	{
        int nCur = int.Parse(m_lblGold.text.Replace(",",string.Empty));
        int nDv = nGold / 20;
        for (int i = 0; i < 20; i++)
        {
            yield return new WaitForSeconds(0.05f);

            if (nDv == 0)
            {
                break;
            }

            nCur -= nDv;
            m_lblGold.text = nCur.ToString("#,##0");
        }
        CGameProxy.Instance.InitGold -= nGold;
        m_lblGold.text = CGameProxy.Instance.InitGold.ToString("#,##0");
        
    }

    /// <summary>
    /// After fSec seconds, resets the hero's active boosts, clears immunity and destroys whatever
    /// effect m_trnfActEff holds at that moment.
    /// </summary>
    IEnumerator ResetActiveItem(float fSec)
    {
        yield return new WaitForSeconds(fSec);
        m_hero.ResetActive();

        m_bNoDmg = false;

        if (m_trnfActEff != null)
        {
            Destroy(m_trnfActEff.gameObject);
        }
    }

    public void PlayEffectSound(AudioClip au)
    {
        audio.PlayOneShot(au);
    }

    /// <summary>
    /// In auto play the attack button stays disabled whatever bEnabled is. The one-button display
    /// is refreshed in both cases.
    /// </summary>
    private void SetAttackButton(bool bEnabled)
    {
        if (AutoPlay)
            m_trnfAtkBtn.GetComponent<UIButton>().isEnabled = false;
        else
            m_trnfAtkBtn.GetComponent<UIButton>().isEnabled = bEnabled;

        this.DisplayOneButton();
    }
    #endregion

    #region UI Event Method

    /// <summary>
    /// Returns the next character's number. A negative result means there is none, and no change is
    /// made.
    /// </summary>
    public int ChangeCharactersButton()
    {
        int nHeroNo = GetNextCharacter();
        if (nHeroNo > -1)
        {
            ChangeCharacter(nHeroNo);
        }
        return nHeroNo;
    }
    #endregion

    #region Private Method
    private void DisplayMission()
    {
        StartCoroutine("DisplayMissionHandler");
    }

    /// <summary>
    /// Shows 00 up to one below MissionCount at 0.02 s each, then the real count. With 3 missions
    /// it shows 00, 01, 02, then 03.
    /// </summary>
    private IEnumerator DisplayMissionHandler()
    {
        UILabel uiLbl = m_trnfUIRoot.Find("Panel/Mission/Cnt").GetComponent<UILabel>();
        for (int i = 0; i < m_stgCtrl.MissionCount; i++)
        {
            uiLbl.text = i.ToString("00");
            yield return new WaitForSeconds(0.02f);
        }

        DisplayMissionCount();
    }

    /// <summary>
    /// The tween is reset before being enabled, so the scale pop replays on every update. A count
    /// of zero or less shows 00.
    /// </summary>
    public void DisplayMissionCount()
    {
        UILabel uiLbl = m_trnfUIRoot.Find("Panel/Mission/Cnt").GetComponent<UILabel>();
        TweenScale tween1 = m_trnfUIRoot.Find("Panel/Mission/Cnt").GetComponent<TweenScale>();

        tween1.ResetToBeginning();
        if (m_stgCtrl.MissionCount > 0)
        {
            uiLbl.text = m_stgCtrl.MissionCount.ToString("00");
        }
        else
        {
            uiLbl.text = "00";
        }
        tween1.enabled = true;
    }

    /// <summary>
    /// The remaining time is copied into the hurry-up label before that panel is hidden.
    /// </summary>
    public void CompleteMission()
    {
        m_trnfUIRoot.Find("GameTextPanel/Hurryup/Label").GetComponent<UILabel>().text = CGameProxy.Instance.PlayRemainTime;

        RemoveDebuff();
        RemoveFever();
        m_trnfDanger.gameObject.SetActive(false);
        m_trnfUIRoot.Find("GameTextPanel/Hurryup").gameObject.SetActive(false);

        m_trnfFever.gameObject.SetActive(false);

        m_navMeshAgent.Stop(true);
        m_bFinish = true;
        IsMove = false;
        IsAttack = false;

        // The animator flags are set from the fields just cleared, so the character leaves the
        // move and attack states and enters the finish state.
        m_animator.SetBool("IsMove", IsMove);
        m_animator.SetBool("IsAttack", IsAttack);
        m_animator.SetBool("IsFinish", m_bFinish);

        m_trgtMon = null;
        m_trgtSkMon = null;

        if (m_trnfTargetPointer != null)
        {
            Destroy(m_trnfTargetPointer.gameObject);
        }

        CGameProxy.Instance.IsStart = false;
        StartCoroutine("DisplayMessage", 3);
    }
    #endregion
}
