/*
 * Switches the active hero in a party of three, fires skills, handles animation events and drives
 * the single "one button" on the HUD. ChangeCharacter swaps m_hero: it resets buffs and state,
 * moves the outgoing hero's portrait into the freed side slot, rebuilds the skill buttons and the
 * SkillSeqList of ready skills, replaces the model and restores the animator flags. Skills start
 * from a skill button (UseSkillHandler) or from the one button (OneButtonClickHandler then
 * UseAutoSkill). Both claim m_hero.SelectedSkillIndex, where -1 means free, and
 * AnimationEndHandler("skill") releases it. DisplayOneButton and DisplayChangeOneButton encode the
 * one button's mode in its normalSprite, and OneButtonClickHandler reads that back to decide what
 * a tap does.
 */
using System.Collections.Generic;
using UnityEngine;
using MobbloGameLib;
using LitJson;

/// <summary>
/// CFreePlayer
/// </summary>
public partial class CFreePlayer : CCharacter
{
    //<summary>
    /// 캐릭터 바꾸기
    /// </summary>
    /// <param name="nIdx">캐릭터 인덱스</param>
    private void ChangeCharacter(int nIdx)
    {
        // 死亡時、コンプリート時処理を止める
        if (m_bDead || m_bFinish)
        {
            return;
        }

        // カメラをフォーカスしている場合
        if (Camera.main.GetComponent<CameraSmooth>().Focus)
        {
            // Switching is refused while CameraSmooth.Focus is set; ResetCameraHandler clears
            // Focus when its tween finishes.
            return;
        }

        // 現在のインデックスと同じ場合
        int defaultIdx = GetCurrentCharacterIndex();
        // Picking the hero already in play does nothing, so none of the resets below run.
        if (nIdx == defaultIdx) 
        {
            return;
        }

        //////////////////////////////////////
        // キャラクター状態初期化
        //////////////////////////////////////
        ResetBuff(m_hero);

        // デバフを全て初期化する
        RemoveDebuff();
        // Buffs, debuffs, fever and active-item use are cleared while m_hero still refers to the
        // outgoing hero, before it is reassigned further down.
        RemoveFever();

        // アクティブアイテム使用処理を初期化する
        m_hero.ResetActive();

        // レベルアップ後、100%無敵機能の解除
        m_bNoDmg = false;

        //////////////////////////////
        // アニメーションを表示するキャラクター
        //////////////////////////////
        int sIdx = 1;
        // Slot 0 of m_charImgList shows the active hero and slots 1 and 2 the benched ones. Each
        // slot is named "CharN:HeroNo", so the text after ':' identifies its hero. If slot 1 does
        // not hold the incoming hero, slot 2 is taken as the one it leaves free. Example: slot 1
        // named "Char2:105" and an incoming HeroNo of 105 gives sIdx 1.
        UIButton btnCtrl = m_charImgList[1].GetComponent<UIButton>();
        if (m_charImgList[1].name.Split(':')[1] != m_arrHero[nIdx].HeroNo.ToString())
        {
            btnCtrl = m_charImgList[2].GetComponent<UIButton>();
            sIdx = 2;
        }

        // The freed slot now shows the outgoing hero (defaultIdx), with the same image for all
        // five button states.
        ChangeUIImageButtonSprites(btnCtrl, m_arrHero[defaultIdx].ImageName, m_arrHero[defaultIdx].ImageName,
            m_arrHero[defaultIdx].ImageName, m_arrHero[defaultIdx].ImageName, m_arrHero[defaultIdx].ImageName);

        // Renaming keeps the "CharN:HeroNo" scheme so the next switch can match slots again. sIdx
        // 2 gives "Char3:" plus the hero number.
        m_charImgList[sIdx].name = "Char" + (sIdx + 1) + ":" + m_arrHero[defaultIdx].HeroNo;
        m_charImgList[sIdx].Find("LvlUp").gameObject.SetActive(false);
        m_charImgList[sIdx].Find("Frame/Attr").GetComponent<UISprite>().spriteName = "attr_" + m_arrHero[defaultIdx].AttributeType;

        // キャラクタースキル初期化
        CGameProxy.coolTimes[sIdx] = 0.0f;
        // The per-slot cool times in CGameProxy are reset to 0 for the freed slot, and that slot's
        // button is disabled.
        CGameProxy.healthCoolTimes[sIdx] = 0.0f;
        btnCtrl.isEnabled = false;

        //////////////////////////////////////
        // プレイキャラクター選択
        //////////////////////////////////////
        m_hero = m_arrHero[nIdx];

        // 選択したスキル状態初期化
        m_hero.SelectedSkillIndex = -1;
        // -1 marks "no skill in progress" in both the hero and the animator's SkillIdx parameter.
        m_animator.SetInteger("SkillIdx", m_hero.SelectedSkillIndex);

        // スキルボタン配置
        {
            // Both lists are rebuilt from scratch. m_charSkillList holds the visible skill button
            // transforms in skill order, and SkillSeqList holds the indices of skills ready to be
            // fired from the one button.
            m_charSkillList.Clear();

            // スキルシーケンススロット
            m_hero.SkillSeqList.Clear();

            // The UI has slots SkillButton1 to SkillButton3. Slots beyond the hero's SkillList
            // count are hidden and lose the UseSkillHandler hook.
            for (int i = 0; i < 3; i++)
            {
                Transform optPart = m_trnfUIRoot.Find("Panel/SkillButton" + (i + 1));
                UIButton btnCtr = optPart.GetComponent<UIButton>();

                if (i < m_hero.SkillList.Count) // 設定したスキルの数
                {
                    m_charSkillList.Add(optPart);
                    optPart.gameObject.SetActive(true);
                    EventDelegate.Add(btnCtr.onClick, UseSkillHandler);

                    // 発射準備時にはボタンを無効にします。
                    if (m_hero.GetSkillCoolTimeByIndex(i) < m_hero.GetSkillCoolDownTimeByIndex(i))
                    {
                        // A skill whose cool time is still below its cool-down time keeps its
                        // button disabled and is not queued.
                        btnCtr.isEnabled = false;
                    }
                    else
                    {
                        // A healing skill ("H") is queued only if the heal would not push HP past
                        // the maximum. Example: HealthPoint 1000 and skillAttackPoint 0.2 give a
                        // heal of 200. At 850 current HP the total is 1050 > 1000, so the skill is
                        // skipped; at 800 HP it is queued.
                        if (m_hero.SkillList[i].skillType == "H")
                        {
                            float healthValue = m_hero.HealthPoint * m_hero.SkillList[i].skillAttackPoint;

                            // 치료へのスキルスロットの挿入
                            if (m_hero.CurrentHealthPoint + healthValue <= m_hero.HealthPoint)
                            {
                                m_hero.SkillSeqList.Add(i);
                            }
                        }
                        else
                        {
                            // Every other ready skill type is queued unconditionally, in button
                            // order.
                            m_hero.SkillSeqList.Add(i);
                        }
                    }
                }
                else
                {
                    optPart.gameObject.SetActive(false);
                    EventDelegate.Remove(btnCtr.onClick, UseSkillHandler);
                }
            }

            // スキル画像変更
            for (int j = 0; j < m_charSkillList.Count; j++)
            {
                // Position j matches the skill index because buttons were added in index order
                // starting at 0.
                UIButton btnCtrl1 = m_charSkillList[j].gameObject.GetComponent<UIButton>();

                ChangeUIImageButtonSprites(btnCtrl1, m_hero.GetSkillImageByIndex(j), m_hero.GetSkillImageByIndex(j),
                   m_hero.GetSkillImageByIndex(j), m_hero.GetSkillImageByIndex(j), m_hero.GetSkillImageByIndex(j));
            }
        }

        // アクティブボタン
        Transform optActPart = m_trnfUIRoot.Find("Panel/ActiveItem");
        // The sprite name is "act" plus the item code with at least two digits: code 3 gives
        // "act03" and code 12 gives "act12".
        ChangeActiveItemSprites(optActPart.GetComponent<UIButton>(), "act" + m_hero.ActiveItemCode.ToString("0#"),
            "act" + m_hero.ActiveItemCode.ToString("0#"), "act" + m_hero.ActiveItemCode.ToString("0#"),
            "act" + m_hero.ActiveItemCode.ToString("0#"), "act" + m_hero.ActiveItemCode.ToString("0#"));

        // HPサイズ初期化
        UISlider uiHpSlider = m_trnfHpBar.Find("Progress Bar").GetComponent<UISlider>();
        // The HP bar takes the incoming hero's own current ratio, read from m_hero.
        uiHpSlider.value = m_hero.CurrentHealthRatio;

        // 現キャラクター削除
        {
            // 날개 원상태 복귀
            m_trnfWingEff1.parent = transform;
            // Both wing effects are reparented from the model to this object, so the Destroy of
            // the old model below does not take them with it. They are then hidden.
            m_trnfWingEff2.parent = transform;
            m_trnfWingEff1.gameObject.SetActive(false);
            m_trnfWingEff2.gameObject.SetActive(false);

            // 모델 변경
            Destroy(m_trnfChar.gameObject);

            // 적용 캐릭터 변경
            // キャラクターアニメーション
            Transform charChgEff = Instantiate(m_trnfChgEffPrf, transform.position, transform.rotation) as Transform;
            // The change effect is parented to this object so it follows it, and is destroyed
            // after 1.2 seconds.
            charChgEff.parent = transform;
            Destroy(charChgEff.gameObject, 1.2f);

            PlaySoundHandler(61);

            m_trnfChar = Instantiate(m_hero.CharacterPrefab, transform.position, transform.rotation) as Transform;
            m_trnfChar.parent = transform;
            m_trnfChar.gameObject.AddComponent<CAnimationEvent>();
            // m_animator and m_trnfCharEff are re-pointed at the new model, since the old
            // references belong to the destroyed one.
            m_animator = m_trnfChar.GetComponent<Animator>();
            m_trnfCharEff = m_trnfChar;

            // The HP bar sits 0.5 units above the model's "pos_top" marker and keeps this object's
            // x and z.
            m_trnfHpBar.position = new Vector3(transform.position.x, m_trnfChar.Find("pos_top").position.y + 0.5f, transform.position.z);

            BoxCollider cldr = m_trnfChar.GetComponent<BoxCollider>();
            // The collider is forced to 3 units tall with its centre at 1.5, so it spans 0 to 3 on
            // the model's local y, whatever height the prefab set.
            cldr.size = new Vector3(cldr.size.x, 3.0f, cldr.size.z);
            cldr.center = new Vector3(cldr.center.x, 1.5f, cldr.center.z);
        }

        // 一番目のキャラクター
        {
            // The atlas name is "UICharacter" plus the first three characters of the hero's
            // ImageName, so ImageName must be at least three characters long.
            UISprite uiSprtChar = m_charImgList[0].Find("Background").GetComponent<UISprite>();
            uiSprtChar.atlas = m_bundleUIChar.Load("UICharacter" + m_arrHero[nIdx].ImageName.Substring(0, 3), typeof(UIAtlas)) as UIAtlas;
            uiSprtChar.spriteName = m_arrHero[nIdx].ImageName;

            m_charImgList[0].name = "Char1:" + m_arrHero[nIdx].HeroNo;
            m_charImgList[0].Find("Lvl").GetComponent<UILabel>().text = "Lv" + m_hero.CurrentLevel;
            m_charImgList[sIdx].Find("LvlUp").gameObject.SetActive(false);
            m_charImgList[0].Find("Frame/Attr").GetComponent<UISprite>().spriteName = "attr_" + m_hero.AttributeType;

            // nCAr adds up a percentage from the two benched heroes' attributes, and the total is
            // shown in "Frame/Per".
            int nCAr = 0;

            for (int i = 0; i < 2; i++)
            {
                // (nIdx + 1) % 3 and (nIdx + 2) % 3 visit the other two party indices. For
                // example, nIdx 2 gives 0 and then 1. Null entries add nothing.
                int nIdx2 = (nIdx + (i + 1)) % 3;
                if (m_arrHero[nIdx2] != null)
                {
                    if (m_hero.AttributeType == m_arrHero[nIdx2].AttributeType)
                        nCAr += 5;
                    else
                    {
                        // Attributes are compared cyclically over five values. A benched hero with
                        // the same attribute adds 5. One whose attribute equals (active + 4) % 5
                        // adds 10. Example: active 0 and benched 4 gives +10, while two benched
                        // heroes matching the active one give 10 in total.
                        if ((m_hero.AttributeType + 4) % 5 == m_arrHero[nIdx2].AttributeType)
                            nCAr += 10;
                    }
                }
            }

            // AttributeColor serves as the format string, and the percentage text such as "15%"
            // fills {0}.
            m_charImgList[0].Find("Frame/Per").GetComponent<UILabel>().text = string.Format(m_arrHero[nIdx].AttributeColor, nCAr + "%");
        }

        // 状態設定
        m_animator.SetBool("IsMove", IsMove);
        // The flags are pushed again because m_animator is now a new model's Animator.
        m_animator.SetBool("IsAttack", IsAttack);
        m_animator.SetBool("IsDead", m_bDead);
        m_animator.SetBool("IsDamage", m_bDamage);
        m_animator.SetBool("IsFinish", m_bFinish);

        // 7絶表示
        Transform trnfSevSkill = m_trnfUIRoot.Find("Panel/SevenSkill");
        // The seven-skill panel appears only when MaxEnchant is exactly 7, with its fill taken
        // from BuffGauge.
        if (m_hero.MaxEnchant != 7)
        {
            trnfSevSkill.gameObject.SetActive(false);
        }
        else
        {
            trnfSevSkill.gameObject.SetActive(true);
            m_uiSprtSev.fillAmount = m_hero.BuffGauge;
        }

        // '7-2'スキル状態初期化
        StopCoroutine("StopSevenSkill");
        // The string-named StopCoroutine stops any StopSevenSkill copy started by name before a
        // new one is started with argument 0.
        StartCoroutine("StopSevenSkill", 0);
        m_uiSprtSev.transform.parent.Find("BackgroundOff").GetComponent<UISprite>().fillAmount = 0;
        m_uiSprtSev.transform.parent.Find("Label").GetComponent<UILabel>().text = string.Empty;
        // The seven-skill use flag is taken from the incoming hero.
        m_bUseSevenSkill = m_hero.SevenSkillUse;

        // '7-2'スキル使用可能マーク
        m_trnfSevCharge.gameObject.SetActive(false);
        // The charge mark shows once BuffGauge reaches 1 or more.
        if (m_hero.BuffGauge >= 1f)
        {
            m_trnfSevCharge.gameObject.SetActive(true);
        }

        // 危険アラームバー
        if (m_trnfDanger.gameObject.activeSelf)
        {
            m_trnfDanger.gameObject.SetActive(false);
        }

        // Change One Button
        if (m_trnfChg.gameObject.activeSelf)
        {
            m_trnfChg.gameObject.SetActive(false);
            // Hiding the change panel also takes the one button out of change mode through
            // DisplayChangeOneButton(false).
            DisplayChangeOneButton(false);
        }

        // Fievr One Button
        if (m_trnfFever.gameObject.activeSelf)
        {
            m_trnfFever.gameObject.SetActive(false);
        }

        // 攻撃ボタン
        SetAttackButton(true);

        // 自動運転時
        if (AutoPlay)
        {
            // Play resumes through the GoNext coroutine in auto play and through IsFinish
            // otherwise.
            StartCoroutine("GoNext");
        }
        else
        {
            StartCoroutine("IsFinish");
        }
    }

    /// <summary>
    /// オートスキルの使用
    /// </summary>
    private void UseAutoSkill(int nIdx)
    {
        // While stopped, the move, attack and damage flags are cleared and sent to the animator,
        // and no skill starts.
        if (m_bStop)
        {
            m_bMove = false;
            IsAttack = false;
            m_bDamage = false;

            m_animator.SetBool("IsMove", IsMove);
            m_animator.SetBool("IsAttack", IsAttack);
            m_animator.SetBool("IsDamage", m_bDamage);

            return;
        }

        // A disabled skill button, meaning a skill still cooling or a hidden slot, blocks the
        // skill.
        if (!m_charSkillList[nIdx].GetComponent<UIButton>().isEnabled)
        {
            return;
        }

        // A SelectedSkillIndex other than -1 means a skill is already running. It is released in
        // AnimationEndHandler or on the failure paths below.
        if (m_hero.SelectedSkillIndex != -1)
        {
            return;
        }

        m_animator.SetInteger("SkillIdx", -1);

        // 置かれたスキルが治療の場合
        if (m_hero.SkillList[nIdx].skillType == "H")
        {
            float healthValue = m_hero.HealthPoint * m_hero.SkillList[nIdx].skillAttackPoint;
            // This is the same overheal rule as in ChangeCharacter: the skill is skipped when
            // current HP plus HealthPoint × skillAttackPoint exceeds HealthPoint.
            if (m_hero.CurrentHealthPoint + healthValue > m_hero.HealthPoint) // なお且つ、範囲アウトする場合
            {
                return;
            }
        }

        // The index is claimed before the cool-time check, and every branch below that cannot
        // start the skill sets it back to -1.
        m_hero.SelectedSkillIndex = nIdx;

        if (m_hero.SkillCoolTime >= m_hero.SkillCoolDownTime)
        {
            switch (m_hero.SkillType)
            {
                case "B": //破壊
                    bool ret = false;

                    // A "B" skill starts only when Stat is D, A, S or C. It then drops both
                    // targets and halts the NavMeshAgent. Any other Stat releases the claimed
                    // index.
                    switch (m_hero.Stat)
                    {
                        case "D": ret = true; break;
                        case "A": ret = true; break;
                        case "S": ret = true; break;
                        case "C": ret = true; break;
                    }

                    if (ret)
                    {
                        m_trgtMon = null;
                        m_trgtSkMon = null;
                        m_navMeshAgent.Stop(true);
                    }
                    else
                        m_hero.SelectedSkillIndex = -1;

                    break;

                case "H": //回復
                    m_trgtMon = null;
                    m_trgtSkMon = null;
                    // Healing needs no target, so both targets are dropped and the agent is
                    // halted.
                    m_navMeshAgent.Stop(true);

                    break;
                // Targeted types first destroy any leftover target pointer. They reuse m_trgtMon
                // while it is still tagged "Monster"; otherwise they take the nearest monster from
                // GetMinDistMonster.
                case "A":case "T":case "S":case "D":

                    if (m_trnfTargetPointer != null) { Destroy(m_trnfTargetPointer.gameObject); }

                    GameObject mon = null;
                    // 現位置から一番近距離にいる敵を判断することによって選択対象の有無を見る
                    if (m_trgtMon == null || m_trgtMon.tag != "Monster")
                    {
                        mon = GetMinDistMonster();
                    }
                    else
                    {
                        mon = m_trgtMon;
                    }

                    // 対象がいる場合
                    if (mon != null)
                    {
                        IsAttack = false;
                        // IsAttack is cleared before AttackMonster is called with mode "S" and the
                        // hero's SkillRange.
                        AttackMonster("S", mon, m_hero.SkillRange);
                    }
                    else
                    {
                        // With no target the index is released, and GoNext is started here only in
                        // manual play.
                        m_hero.SelectedSkillIndex = -1;

                        if (!AutoPlay)
                        {
                            StartCoroutine("GoNext");
                        }
                    }
                    
                    break;
            }
        }
        else
        {
            // The skill is not ready yet, so the claimed index is released.
            m_hero.SelectedSkillIndex = -1;
        }
    }

    /// <summary>
    /// SkillButton button event
    /// </summary>
    public void UseSkillHandler()
    {
        // Skill taps are ignored while stopped or during fever.
        if (m_bStop || m_bFever)
        {
            return;
        }

        // ボタンの操作が可能か
        if (!UIButton.current.isEnabled)
        {
            return;
        }

        // UIButton.current is the button that raised onClick. A disabled button, or a skill
        // already running, ends the tap.
        if (m_hero.SelectedSkillIndex != -1)
        {
            return;
        }

        // The slot index comes from the button name: "SkillButton2" becomes "2" and then 1. This
        // matches the SkillList index because ChangeCharacter wires only SkillButton1 to
        // SkillButtonN for N skills.
        m_hero.SelectedSkillIndex = int.Parse(UIButton.current.name.Replace("SkillButton", string.Empty)) - 1;

        // The flow matches UseAutoSkill but has no overheal check. In manual play the attack
        // button is also turned off on these paths.
        if (m_hero.SkillCoolTime >= m_hero.SkillCoolDownTime)
        {
            switch (m_hero.SkillType)
            {
                case "B": //破壊
                    bool ret = false;

                    switch (m_hero.Stat)
                    {
                        case "D": ret = true; break;
                        case "A": ret = true; break;
                        case "S": ret = true; break;
                        case "C": ret = true; break;
                    }

                    if (ret)
                    {
                        m_trgtMon = null;
                        m_trgtSkMon = null;
                        m_navMeshAgent.Stop(true);
                    }
                    else
                        m_hero.SelectedSkillIndex = -1;

                    if (!AutoPlay)
                    {
                        SetAttackButton(false);
                    }

                    break;

                case "H": //回復
                    m_trgtMon = null;
                    m_trgtSkMon = null;
                    m_navMeshAgent.Stop(true);

                    if (!AutoPlay)
                    {
                        SetAttackButton(false);
                    }
                    break;
                case "A":case "T":case "S":case "D":

                    if (m_trnfTargetPointer != null) { Destroy(m_trnfTargetPointer.gameObject); }

                    GameObject mon = null;
                    // 現位置から一番近距離にいる敵を判断することによって選択対象の有無を見る
                    if (m_trgtMon == null || m_trgtMon.tag != "Monster")
                    {
                        mon = GetMinDistMonster();
                    }
                    else
                    {
                        mon = m_trgtMon;
                    }

                    // 対象がいる場合
                    if (mon != null)
                    {
                        IsAttack = false;
                        AttackMonster("S", mon, m_hero.SkillRange);

                        if (!AutoPlay)
                        {
                            SetAttackButton(false);
                        }
                    }
                    else
                    {
                        // Unlike UseAutoSkill, this path starts no GoNext when no target is found.
                        m_hero.SelectedSkillIndex = -1;
                    }
                    
                    break;
            }
        }
        else
        {
            m_hero.SelectedSkillIndex = -1;
        }
    }

    /// <summary>
    /// カメラ固定設定
    /// </summary>
    private void SetCameraHandler()
    {
        CameraSmooth camSmooth = Camera.main.GetComponent<CameraSmooth>();

        TweenPosition tweenPosition = Camera.main.transform.GetComponent<TweenPosition>();
        // The previous finish delegate is removed before the new one is added, so
        // ResetCameraHandler runs once per tween.
        tweenPosition.RemoveOnFinished(m_evtDlgt);

        m_evtDlgt = new EventDelegate(ResetCameraHandler);
        tweenPosition.AddOnFinished(m_evtDlgt);

        tweenPosition.duration = 1.0f;
        tweenPosition.from = Camera.main.transform.position;
        // The destination is the camera's iniPos offset shifted by this object's x and z, which
        // centres the camera on the player.
        tweenPosition.to = camSmooth.iniPos + new Vector3(transform.position.x, 0f, transform.position.z);
        // ResetToBeginning followed by enabling restarts the 1-second tween from the camera's
        // current position.
        tweenPosition.ResetToBeginning();
        tweenPosition.enabled = true;
    }

    /// <summary>
    /// カメラ固定解除
    /// </summary>
    private void ResetCameraHandler()
    {
        TweenPosition tweenPosition = Camera.main.transform.GetComponent<TweenPosition>();
        tweenPosition.RemoveOnFinished(m_evtDlgt);

        CameraSmooth camSmooth = Camera.main.GetComponent<CameraSmooth>();
        // Clearing Focus lets ChangeCharacter run again.
        camSmooth.Focus = false;
    }

    /// <summary>
    /// 屬性値処置
    /// </summary>
    /// <param name="nEff">屬性値</param>
    public override void AnimationEffectHandler(int nEff)
    {
        Transform obj = null;

        switch (nEff)
        {
            case 1: // 攻撃
                // Event 1 spawns the attack effect. It is ignored when the player is dead or when
                // this object's tag is no longer "Player".
                if (m_bDead || transform.tag != "Player")
                {
                    return;
                }

                // The attack effect fires only when the agent is nearly stopped (speed below 0.1)
                // or already attacking, and never after finish.
                if (m_navMeshAgent.velocity.magnitude < 0.1f || IsAttack)
                {
                    if (!m_bFinish)
                    {
                        if (m_trgtMon != null) // 対象がいる場合
                        {
                            transform.LookAt(m_trgtMon.transform.position);
                        }

                        // m_trnfAtkEff is kept so that a skill event or a missing target can
                        // remove it early; otherwise it is destroyed after 2 seconds.
                        m_trnfAtkEff = Instantiate(m_hero.AttackEffect, transform.position, transform.rotation) as Transform;

                        // 攻撃速度
                        Transform trnfChild = m_trnfAtkEff.GetChild(0);
                        // Only the first child is checked for NcAttachPrefab, which receives the
                        // hero's AttackSpeed as its prefab speed.
                        if (trnfChild != null)
                        {
                            NcAttachPrefab cAP = trnfChild.GetComponent<NcAttachPrefab>();
                            if (cAP != null)
                            {
                                cAP.m_fPrefabSpeed = m_hero.AttackSpeed;
                            }
                        }

                        m_trnfAtkEff.parent = m_trnfCharEff;
                        Destroy(m_trnfAtkEff.gameObject, 2.0f);

                        if (m_trgtMon != null) // 対象がいる場合
                        {
                            // A projectile is fired only when there is a target and the hero has a
                            // Projectile prefab. It starts at the model's "pos_bullet" marker, is
                            // pushed along the facing direction with force 100, and has Shooter
                            // set to "P".
                            if (m_hero.Projectile != null)
                            {
                                Transform projectile = Instantiate(m_hero.Projectile,
                                        m_trnfChar.transform.Find("pos_bullet").position, transform.rotation) as Transform;
                                CProjectile cPrj = projectile.GetComponent<CProjectile>();
                                cPrj.Shooter = "P";
                                projectile.rigidbody.AddForce(transform.forward * 100f);
                            }
                        }
                        else
                        {
                            // With no target, the effect just spawned is removed. Auto play then
                            // continues through GoNext; manual play stops attacking and starts
                            // IsFinish.
                            if (m_trnfAtkEff != null)
                            {
                                Destroy(m_trnfAtkEff.gameObject);
                            }

                            if (!m_bDead)
                            {
                                // 自動運行時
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

                break;

            case 2: // スキル
                if (m_bDead || transform.tag != "Player")
                {
                    return;
                }

                // Event 2 acts only while a skill is selected. It replaces any attack effect with
                // the skill effect, which is destroyed after 3 seconds.
                if (m_hero.SelectedSkillIndex > -1)
                {
                    if (m_trnfAtkEff != null)
                    {
                        Destroy(m_trnfAtkEff.gameObject);
                    }

                    if (m_hero.SkillEffect != null)
                    {
                        obj = Instantiate(m_hero.SkillEffect, transform.position, transform.rotation) as Transform;
                        obj.parent = m_trnfCharEff;
                        Destroy(obj.gameObject, 3.0f);
                    }
                }

                break;
        }
    }

    /// <summary>
    /// アニメーション処理
    /// </summary>
    /// <param name="sAni">アニメーション状態値</param>
    public override void AnimationEndHandler(string sAni)
    {
        switch (sAni)
        {
            // The end of the damage animation clears the damage flag.
            case "dmg":
                m_bDamage = false;
                m_animator.SetBool("IsDamage", m_bDamage);
                break;
            case "skill":
                // 自動時、移動アニメーション状態に変更
                if (AutoPlay)
                {
                    // At the end of a skill in auto play, the move flag is set so the animator
                    // goes back to moving.
                    IsMove = true;
                    m_animator.SetBool("IsMove", IsMove);
                }

                // Resetting the index to -1 here is what allows the next skill to start.
                m_hero.SelectedSkillIndex = -1;
                m_animator.SetInteger("SkillIdx", m_hero.SelectedSkillIndex);
                m_bSkill = false;

                // 目標物があるかどうか
                if (m_trgtSkMon != null && m_trgtSkMon.tag == "Monster")
                {
                    // If the skill target still exists and is tagged "Monster", play continues.
                    // Otherwise the skill target is dropped and StopAttack is called.
                    if (AutoPlay)
                    {
                        StartCoroutine("GoNext");
                    }
                    else
                    {
                        StartCoroutine("IsFinish");
                    }
                }
                else
                {
                    m_trgtSkMon = null;
                    StopAttack();
                }

                break;
        }
    }

    /// <summary>
    /// スキルボタンのタッチ事件
    /// </summary>
    public void OneButtonClickHandler()
    {
        // シーンフィニッシュ時 死亡時 不許可処理
        if (!m_bFinish && !m_bDead)
        {
            // クリティカルカウント
            CGameProxy.Instance.CriticalCount++;
            // Every tap raises CriticalCount, even when the rest of the tap does nothing. The
            // gauge shows CriticalCountRatio, and the ready effect is shown only when the fill is
            // exactly 1.
            m_uiSprtCrt.fillAmount = CGameProxy.Instance.CriticalCountRatio;

            if (m_uiSprtCrt.fillAmount == 1.0f)
            {
                if (!m_uiSprtCrt.transform.parent.Find("GameCrt_FX_ready").gameObject.activeSelf)
                {
                    m_uiSprtCrt.transform.parent.Find("GameCrt_FX_ready").gameObject.SetActive(true);
                }
            }
            else
            {
                m_uiSprtCrt.transform.parent.Find("GameCrt_FX_ready").gameObject.SetActive(false);
            }            

            // UIEventTrigger.current is the trigger that fired. The normalSprite of the UIButton
            // on the same object, set by DisplayOneButton or DisplayChangeOneButton, tells which
            // mode the button is in.
            UIButton uiButton = UIEventTrigger.current.GetComponent<UIButton>();
            
            // スキル不足
            if (uiButton.normalSprite == "001_attack_dim")
            {
                // "001_attack_dim" means nothing is usable, so the tap only counts toward the
                // critical gauge.
                return;
            }

            // 変更のみボタンの場合
            if (uiButton.normalSprite == "001_change")
            {
                // キャラクター交代
                ChangeCharactersButton();
            }
            else // スキル使用
            {
                // オートスキルなし
                if (m_hero.SkillSeqList.Count == 0)
                {
                    // 手動自分である場合のみ攻撃可能
                    if (!AutoPlay && m_trnfAtkBtn.GetComponent<UIButton>().isEnabled)
                    {
                        // With no queued skill, a tap attacks only in manual play and only while
                        // the attack button is enabled.
                        Attack();
                    }
                }
                else // オートスキル
                {
                    // The first queued index is tried through UseAutoSkill, which can still reject
                    // it on its own checks.
                    UseAutoSkill(m_hero.SkillSeqList[0]);
                }
            }
        }
    }

    /// <summary>
    /// チェンジボタン軸
    /// </summary>
    /// <param name="bShow">チェンジボタン有無</param>
    private void DisplayChangeOneButton(bool bShow)
    {
        if (!m_bFinish && !m_bDead)
        {
            // 表示する場合
            if (bShow)
            {
                // Showing switches the one button into change mode, marked by the normalSprite
                // "001_change". Only the atlas and the state sprites change here.
                m_uiOnButton.transform.Find("Background").GetComponent<UISprite>().atlas = m_bundleUIChar.Load("UISkill001", typeof(UIAtlas)) as UIAtlas;
                m_uiOnButton.normalSprite = "001_change";
                m_uiOnButton.pressedSprite = "001_change";
                m_uiOnButton.hoverSprite = "001_change";
                m_uiOnButton.disabledSprite = "001_change";
            }
            else
            {
                // チェンジボタン表示になった場合
                if (m_uiOnButton.normalSprite == "001_change")
                {
                    // Hiding acts only in change mode. The marker is cleared first because
                    // DisplayOneButton does nothing while normalSprite is "001_change".
                    m_uiOnButton.normalSprite = string.Empty;
                    DisplayOneButton();
                }
            }
        }
    }

    /// <summary>
    /// One Buttonを表示する
    /// </summary>
    private void DisplayOneButton()
    {
        // Change mode takes precedence, so nothing is redrawn while the change sprite is set.
        if (!m_bFinish && !m_bDead && m_uiOnButton.normalSprite != "001_change") //全部死んで終了して死んだ場合は設定しない
        {
            // オートスキルなし
            if (m_hero.SkillSeqList.Count == 0)
            {
                // In auto play with no queued skill, the button shows the dim attack sprite, which
                // OneButtonClickHandler treats as unusable.
                if (AutoPlay)
                {
                    m_uiOnButton.transform.Find("Background").GetComponent<UISprite>().atlas = m_bundleUIChar.Load("UISkill001", typeof(UIAtlas)) as UIAtlas;
                    m_uiOnButton.normalSprite = "001_attack_dim";
                    m_uiOnButton.pressedSprite = "001_attack_dim";
                    m_uiOnButton.hoverSprite = "001_attack_dim";
                    m_uiOnButton.disabledSprite = "001_attack_dim";
                    m_uiOnButton.transform.Find("Background").GetComponent<UISprite>().spriteName = "001_attack_dim";
                    m_uiOnButton.transform.Find("main_sk_fx_light").gameObject.SetActive(false);
                }
                else // 自分である場合
                {
                    // Manual play mirrors the attack button: the lit attack sprite and light
                    // effect when it is enabled, the dim sprite otherwise.
                    if (m_trnfAtkBtn.GetComponent<UIButton>().isEnabled)
                    {
                        m_uiOnButton.transform.Find("Background").GetComponent<UISprite>().atlas = m_bundleUIChar.Load("UISkill001", typeof(UIAtlas)) as UIAtlas;
                        m_uiOnButton.normalSprite = "001_attack";
                        m_uiOnButton.pressedSprite = "001_attack";
                        m_uiOnButton.hoverSprite = "001_attack";
                        m_uiOnButton.disabledSprite = "001_attack";
                        m_uiOnButton.transform.Find("Background").GetComponent<UISprite>().spriteName = "001_attack";
                        m_uiOnButton.transform.Find("main_sk_fx_light").gameObject.SetActive(true);
                    }
                    else
                    {
                        m_uiOnButton.transform.Find("Background").GetComponent<UISprite>().atlas = m_bundleUIChar.Load("UISkill001", typeof(UIAtlas)) as UIAtlas;
                        m_uiOnButton.normalSprite = "001_attack_dim";
                        m_uiOnButton.pressedSprite = "001_attack_dim";
                        m_uiOnButton.hoverSprite = "001_attack_dim";
                        m_uiOnButton.disabledSprite = "001_attack_dim";
                        m_uiOnButton.transform.Find("Background").GetComponent<UISprite>().spriteName = "001_attack_dim";
                        m_uiOnButton.transform.Find("main_sk_fx_light").gameObject.SetActive(false);
                    }
                }
            }
            else // オートスキル
            {
                // 画像アトラス変更
                m_uiOnButton.transform.Find("Background").GetComponent<UISprite>().atlas = m_bundleUIChar.Load("UISkill" + m_hero.SkillList[m_hero.SkillSeqList[0]].skillImage.Substring(0, 3), typeof(UIAtlas)) as UIAtlas;
                // The button shows SkillSeqList[0], the same skill a tap sends to UseAutoSkill.
                // The atlas is "UISkill" plus the first three characters of the skill image name,
                // and the button is enabled with its light on.
                m_uiOnButton.normalSprite = m_hero.SkillList[m_hero.SkillSeqList[0]].skillImage;
                m_uiOnButton.pressedSprite = m_hero.SkillList[m_hero.SkillSeqList[0]].skillImage;
                m_uiOnButton.hoverSprite = m_hero.SkillList[m_hero.SkillSeqList[0]].skillImage;
                m_uiOnButton.disabledSprite = m_hero.SkillList[m_hero.SkillSeqList[0]].skillImage;
                m_uiOnButton.transform.Find("Background").GetComponent<UISprite>().spriteName = m_hero.SkillList[m_hero.SkillSeqList[0]].skillImage;
                m_uiOnButton.isEnabled = true;
                m_uiOnButton.transform.Find("main_sk_fx_light").gameObject.SetActive(true);
            }
        }
    }
}
