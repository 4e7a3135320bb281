/*
 * Handles the player character's targeting and attack movement, drop and reward counting, per-call
 * refresh of the summon, active-item, skill and character-swap cooldown buttons, floating damage,
 * heal and text popups, the end-of-stage result flow, and damage taken from monsters. Attack and
 * the auto-play coroutine GoNext both pick a monster, usually the nearest from GetMinDistMonster,
 * and hand it to AttackMonster, which places the marker and either walks there or stops and faces
 * it. StopAttack tears the target down and starts GoNext or IsFinish to pick the next step. A
 * pending skill target (m_trgtSkMon) takes priority over the nearest monster and is cleared once
 * used. DisplayMessage stores the outcome in m_nDv, which SaveGameStart later reads, and
 * SaveGameFinishedHandler removes its own subscription so it runs once per registration.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public partial class CFreePlayer : CCharacter {

	/// <summary>
	/// Does nothing once m_bFinish is set. sTyp "A" sets the normal attack target; any other value
	/// sets the skill target instead. The marker floats one unit above the monster. The player
	/// walks only when the distance exceeds fRng plus the monster's ReviseRange, e.g. fRng 2,
	/// ReviseRange 1.5 and distance 4 gives 4 &gt; 3.5, so the agent moves; at distance 3 it stops
	/// and turns to face the monster.
	/// </summary>
	private void AttackMonster(string sTyp, GameObject gmObj, float fRng)
	{
		if (m_bFinish) return;
		if (sTyp == "A") {	//通常攻撃ターゲットマーカーをセット
			TargetMonster = gmObj;
		} else {
			m_trgtSkMon = gmObj;
			// The summon, if any, is pointed at the same skill target.
			if (m_smmn != null) m_smmn.TargetMonster = m_trgtSkMon;
		}

		// The marker is created once and then moved; after StopAttack destroys it, Unity's
		// overloaded null check treats the destroyed Transform as null, so a new one is
		// instantiated here.
		if (m_trnfMonSel == null) {	//ターゲットマーカーの生成
			m_trnfMonSel = Instantiate(m_trnfMonSelPrf,
				new Vector3((gmObj.transform.position.x),
					(gmObj.transform.position.y) + 1,  
					(gmObj.transform.position.z)), Quaternion.identity) as Transform;
		} else {	//ターゲットマーカーを移動
			m_trnfMonSel.position = new Vector3(gmObj.transform.position.x,
				gmObj.transform.position.y + 1,
				gmObj.transform.position.z);
		}

		//プレイヤーの攻撃半径距離からモンスターの座標の半径距離内にいる場合そのまま攻撃。外にいる場合移動して攻撃
		CFreeMonster monAttack = gmObj.GetComponent<CFreeMonster>();
		// GetComponent result is used without a check, so gmObj must carry a CFreeMonster.
		if (Vector3.Distance(gmObj.transform.position, transform.position) > fRng + monAttack.ReviseRange)
		{
			IsMove = true;
			m_animator.SetBool("IsMove", IsMove);
			m_navMeshAgent.SetDestination(gmObj.transform.position);
			// The stopping distance is the plain attack range, while the range check above also
			// adds ReviseRange.
			m_navMeshAgent.stoppingDistance = fRng;
			// The summon runs toward the same NavMesh destination the player was just given.
			if (m_smmn != null) m_smmn.Run(m_navMeshAgent.destination, false);
		}
		else
		{
			m_navMeshAgent.Stop(true);
			transform.LookAt(gmObj.transform.position);
			m_bMove = false;
			m_animator.SetBool("IsMove", m_bMove);
		}
	}

	/// <summary>
	/// Clears both targets and destroys the marker and attack effect on every call, even after
	/// finish or death. Only a live, unfinished player goes on: in auto play with no skill selected
	/// it chains into GoNext; otherwise it drops the attack animation and lets IsFinish decide
	/// whether to re-enable the attack button.
	/// </summary>
	public void StopAttack()
	{
		m_trgtMon = null;	//ターゲットモンスターマーカーをクリア
		m_trgtSkMon = null;	//スキルマーカーも併せてクリア
		if (m_trnfMonSel != null) {	//ターゲットモンスターマーカーが表示されていれば削除
			Destroy(m_trnfMonSel.gameObject);
		}
		if (m_trnfAtkEff != null) {
			Destroy(m_trnfAtkEff.gameObject);
		}
		if (m_bFinish)
			return;
		if (m_bDead)
			return;
		// -1 is the value the code treats as no skill selected; GoNext and IsFinish test it again
		// after their delay.
		if (m_hero.SelectedSkillIndex == -1 && AutoPlay)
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
	
	/// <summary>
	/// Ignored while m_bStop is set. The attack button is disabled before the search, so if no
	/// monster exists it stays disabled here.
	/// </summary>
	public void Attack()
	{
		if (m_bStop) return;	//攻撃命令中止
		SetAttackButton(false);
		GameObject gmObj = GetMinDistMonster ();
		if (gmObj != null) {
			AttackMonster("A", gmObj, m_hero.AttackRange);
		}
	}

	/// <summary>
	/// sParams must be "Name:count" with an integer count and one of the five names below, because
	/// the tween at the end is used unconditionally. For example, "GoldKey:2" adds 2 to m_nGdKey,
	/// swaps the key icon's sprite and replays its pop tween.
	/// </summary>
	public void DiaplayReceiveItemEffect(string sParams)
	{
		TweenScale tsItem = null;
		string[] arrPrms = sParams.Split (':');
		int nCnt = int.Parse (arrPrms[1]);

		switch(arrPrms [0]) {
		case "SmallGold":
			m_nGold += nCnt;
			// Each drop counter's icon is the "Sprite" child of the label's parent.
			tsItem = m_uiLblDropGold.transform.parent.Find ("Sprite").GetComponent<TweenScale> ();
			break;
		case "MagicFrag":
			m_nJewel += nCnt;
			tsItem = m_uiLblDropJewel.transform.parent.Find ("Sprite").GetComponent<TweenScale> ();
			break;
		case "GoldKey":
			m_nGdKey += nCnt;
			// All three key kinds share the single Key sprite, so it shows the last kind received.
			Transform trnfKeyGold = m_trnfUIRoot.Find ("Panel/KeyBg/Key");
			trnfKeyGold.GetComponent<UISprite> ().spriteName = "field_key_10101";
			tsItem = trnfKeyGold.GetComponent<TweenScale> ();
			break;
		case "SilverKey":
			m_nSvKey += nCnt;
			Transform trsfKeySilver = m_trnfUIRoot.Find ("Panel/KeyBg/Key");
			trsfKeySilver.GetComponent<UISprite> ().spriteName = "field_key_10102";
			tsItem = trsfKeySilver.GetComponent<TweenScale> ();
			break;
		case "BronzeKey":
			m_nBrKey += nCnt;
			Transform trsfKeyBronze = m_trnfUIRoot.Find ("Panel/KeyBg/Key");
			trsfKeyBronze.GetComponent<UISprite> ().spriteName = "field_key_10103";
			tsItem = trsfKeyBronze.GetComponent<TweenScale> ();
			break;
		}

		// Resetting before enabling restarts the pop animation from its start even if it is
		// already running.
		tsItem.ResetToBeginning ();
		tsItem.enabled = true;
	}

	/// <summary>
	/// The item code picks the counter. Gold and crystals always go to the global CGameProxy totals
	/// and the Term totals, but to the local counters and icon tween only when sMonType is "X".
	/// Keys only touch the proxy. An unlisted code changes nothing and shows an empty text.
	/// </summary>
	public void ReceiveRewards(int nItemCd, int nCnt, string sMonType)
	{
		TweenScale tsItem = null;
		string sMsg = string.Empty;

		switch(nItemCd) {
		case 0:	// ゴールド
			int nGold = nCnt;
			// Example: nCnt 50 with "X" adds 50 to m_nGold, Gold and TermGold; any other type
			// skips m_nGold.
			if (sMonType == "X") m_nGold += nGold;
			CGameProxy.Instance.Gold += nGold;
			CGameProxy.Instance.TermGold += nGold;
			tsItem = m_uiLblDropGold.transform.parent.Find("Sprite").GetComponent<TweenScale>();
			// [FFA200]…[-] is NGUI color markup wrapping the message in that color.
			sMsg = "[FFA200]ゴールドGet![-]";
			break;
		case 10000:	// マジックフラグ
			int nMagF = nCnt;
			if (sMonType == "X") m_nJewel += nMagF;
			CGameProxy.Instance.Jewel += nMagF;
			CGameProxy.Instance.TermJewel += nMagF;
			tsItem = m_uiLblDropJewel.transform.parent.Find("Sprite").GetComponent<TweenScale>();
			sMsg = "[FFA200]クリスタルGet![-]";
			break;
		case 10101:	// 宝箱キー（ゴールド）
			CGameProxy.Instance.GoldKey += nCnt;
			CGameProxy.Instance.TermGoldKey += nCnt;
			sMsg = "[FFA200]ゴールドキーGet![-]";
			break;
		case 10102:	// 宝箱キー（シルバー）
			CGameProxy.Instance.SilverKey += nCnt;
			CGameProxy.Instance.TermSilverKey += nCnt;
			sMsg = "[FFA200]シルバーキーGet![-]";
			break;
		case 10103:	// 宝箱キー（ブロンズ）
			CGameProxy.Instance.BronzeKey += nCnt;
			CGameProxy.Instance.TermBronzeKey += nCnt;
			sMsg = "[FFA200]ブロンズキーGet![-]";
			break;
		}
		if (sMonType == "X" && tsItem != null) {
			tsItem.ResetToBeginning();
			tsItem.enabled = true;
		}
		// TextEffect replaces any floating text still on screen.
		TextEffect(sMsg);
	}

	/// <summary>
	/// Portrait names are "prefix:heroNo"; only the first three slots are scanned, so m_charImgList
	/// needs at least three entries. Returns -1 when no slot matches.
	/// </summary>
	private int GetCharImgIndex(int nHeroNo)
	{
		for (int i = 0; i < 3; i++)
		{
			if ((int.Parse(m_charImgList[i].name.Split(':')[1]) == nHeroNo))
				return i;
		}
		return -1;
	}

	/// <summary>
	/// After half a second, refreshes the leveled hero's portrait HP and shows its LvlUp badge. The
	/// main HP bar is updated only when that hero is the one in play. It also hides the danger and
	/// change indicators and plays sound 52.
	/// </summary>
	private IEnumerator DisplayLevelUp(CHeroVO heroVO)
	{
		int nImgIdx = GetCharImgIndex(heroVO.HeroNo);
		yield return new WaitForSeconds(0.5f);
		UISlider uiSlider = m_charImgList[nImgIdx].Find("Progress Bar").GetComponent<UISlider>();
		uiSlider.value = heroVO.CurrentHealthRatio;
		m_charImgList[nImgIdx].Find("LvlUp").gameObject.SetActive(true);
		if (heroVO.HeroNo == m_hero.HeroNo)
		{
			UISlider uiSliderHp = null;
			if (m_trnfHpBar != null) {
				uiSliderHp = m_trnfHpBar.Find("Progress Bar").GetComponent<UISlider>();
				uiSliderHp.value = heroVO.CurrentHealthRatio;
			}
		}
		m_trnfDanger.gameObject.SetActive(false);
		m_trnfChg.gameObject.SetActive(false);
		DisplayChangeOneButton(false);
		PlaySoundHandler(52);
	}

	/// <summary>
	/// Plays sound nSnd after a delay of fSec seconds.
	/// </summary>
	private IEnumerator PlayAudioClip(int nSnd, float fSec)
	{
		yield return new WaitForSeconds(fSec);
		PlaySoundHandler(nSnd);
	}

	/// <summary>
	/// Runs 0.05 s after a non-auto stop. If stopped, it clears the movement, attack and damage
	/// animator flags. Otherwise, with no skill selected, it zooms out and re-enables the attack
	/// button only if a monster is available and the button is currently disabled.
	/// </summary>
	private IEnumerator IsFinish()
	{
		yield return new WaitForSeconds(0.05f);

		if (m_bStop)
		{
			m_bMove = false;
			IsAttack = false;
			m_bDamage = false;
			m_animator.SetBool("IsMove", IsMove);
			m_animator.SetBool("IsAttack", IsAttack);
			m_animator.SetBool("IsDamage", m_bDamage);
		}
		else
		{
			if (m_hero.SelectedSkillIndex == -1)
			{
				m_bZoomIn = false;
				m_bZoomOut = true;
				GameObject gmObj = null;
				// A skill target only counts while still tagged Monster, and it is consumed here
				// even though IsFinish only uses it to decide about the button.
				if (m_trgtSkMon != null && m_trgtSkMon.tag == "Monster") {	//スキル使用地点が設定されていればそちらを優先
					gmObj = m_trgtSkMon;
					m_trgtSkMon = null;
				}
				else
				{
					gmObj = GetMinDistMonster();
				}
				if (gmObj != null && gmObj.tag == "Monster" && !m_trnfAtkBtn.GetComponent<UIButton>().isEnabled)
				{
					SetAttackButton(true);
				}
			}
		}
	}

	/// <summary>
	/// Auto-play step after an attack ends, with the same stop handling and target choice as
	/// IsFinish. A found target is attacked only while no target pointer is shown, and the camera
	/// zooms out when it is more than 10 units away.
	/// </summary>
	private IEnumerator GoNext()
	{
		yield return new WaitForSeconds(0.01f);
		if (m_bStop)
		{
			m_bMove = false;
			IsAttack = false;
			m_bDamage = false;
			m_animator.SetBool("IsMove", IsMove);
			m_animator.SetBool("IsAttack", IsAttack);
			m_animator.SetBool("IsDamage", m_bDamage);
		}
		else
		{
			if (m_hero.SelectedSkillIndex == -1)
			{
				m_hero.SelectedSkillIndex = -1;
				GameObject gmObj = null;
				if (m_trgtSkMon != null && m_trgtSkMon.tag == "Monster") {
					gmObj = m_trgtSkMon;
					m_trgtSkMon = null;
				}
				else
				{
					gmObj = GetMinDistMonster();
				}
				if (gmObj != null)
				{
					if (m_trnfTargetPointer == null) 
					{
						AttackMonster("A", gmObj, m_hero.AttackRange);
						if (Vector3.Distance(gmObj.transform.position, transform.position) > 10f)
						{
							m_bZoomIn = false;
							m_bZoomOut = true;
						}
					}
				}
				else
				{
					IsAttack = false;
					m_animator.SetBool("IsAttack", IsAttack);
					// With no monster left, this polls once per second and ends only when one
					// appears, so the coroutine stays running until then.
					while (true)
					{
						yield return new WaitForSeconds(1);
						gmObj = GetMinDistMonster();
						if (gmObj != null) break;
					}
					AttackMonster("A", gmObj, m_hero.AttackRange);
				}
			}
		}
	}

	/// <summary>
	/// Does work only while a summon exists. Once SummonTime reaches N_SMN_TIME, the "Summon"
	/// object gets a smoke effect (removed after 1 s) and FinishTimeout, and is then destroyed; the
	/// summon button is reset, disabled if no mercenaries remain, otherwise re-enabled. Before
	/// that, the cover fill tracks elapsed time and the label counts down whole seconds, e.g.
	/// N_SMN_TIME 60 and SummonTime 15.7 give "45".
	/// </summary>
	private void CheckSummonTime()
	{
		if (m_smmn != null) {	//用兵実行中
			if (CGameProxy.Instance.SummonTime >= N_SMN_TIME)
			{
				GameObject gmObjSmn = GameObject.Find("Summon");
				if (gmObjSmn != null) {
					Transform trnfSummonEffect = Instantiate(m_bundleEffs.Load("rpmfx_change_smoke", typeof(Transform)),gmObjSmn.transform.position,gmObjSmn.transform.rotation) as Transform;
					Destroy(trnfSummonEffect.gameObject,1);
					gmObjSmn.GetComponent<CSummon>().FinishTimeout();
					// The object is looked up by name a second time here instead of reusing
					// gmObjSmn.
					Destroy(GameObject.Find("Summon").gameObject);
					m_smmn = null;
					Transform trnfSummonButton = m_trnfUIRoot.Find("Panel/SummonButton");
					if (CGameProxy.Instance.MercenaryList.Count == 0)
					{
						trnfSummonButton.Find("BackgroundOff").GetComponent<UISprite>().fillAmount = 0f;
						trnfSummonButton.GetComponent<UIButton>().enabled = false;
						trnfSummonButton.GetComponent<UIButton>().SetState(UIButtonColor.State.Disabled,true);
						trnfSummonButton.Find("Label").GetComponent<UILabel>().text = string.Empty;
					}
					else
					{
						trnfSummonButton.gameObject.SetActive (true);
						trnfSummonButton.Find ("Label").GetComponent<UILabel> ().text = string.Empty;
						trnfSummonButton.Find ("BackgroundOff").GetComponent<UISprite> ().fillAmount = 0f;
						trnfSummonButton.GetComponent<UIButton> ().enabled = true;
						trnfSummonButton.GetComponent<UIButton> ().SetState (UIButtonColor.State.Normal, true);

						//用兵残り時間の初期化とフラグの後始末
						CGameProxy.Instance.IsUseMercenary = false;	//用兵実行中フラグをクリア 
						CGameProxy.Instance.SummonTime = 0;	//用兵残り実行時間の初期化 
					}	
				}
			}
			else
			{
				Transform trnfSummonButton = m_trnfUIRoot.Find("Panel/SummonButton");
				trnfSummonButton.Find("BackgroundOff").GetComponent<UISprite>().fillAmount = CGameProxy.Instance.SummonTime / N_SMN_TIME;
				trnfSummonButton.Find("Label").GetComponent<UILabel>().text = (N_SMN_TIME - (int)CGameProxy.Instance.SummonTime).ToString();
				
			}
		}
	}

	/// <summary>
	/// Advances every hero's active-item cool time by this frame's delta, then updates the button
	/// only while it is disabled, using the current hero's timers. Example: cooldown 20 and cool
	/// time 7.4 give label "13" and cover fill 1 − 0.37 = 0.63.
	/// </summary>
	private void CheckActiveItem()
	{
		for (int i = 0; i < m_arrHero.Length; i++) {
			m_arrHero[i].AddActiveItemCoolTime(Time.deltaTime);
		}
		Transform trnfActiveItemBtn = m_trnfUIRoot.Find("Panel/ActiveItem");
		UIButton uiBtnActiveItem = trnfActiveItemBtn.GetComponent<UIButton>();
		if (!uiBtnActiveItem.isEnabled)
		{
			UISprite uiSprActiveItem = trnfActiveItemBtn.Find("BackgroundOff").GetComponent<UISprite>();
			UILabel uiLabelActiveItem = trnfActiveItemBtn.Find("Label").GetComponent<UILabel>();
			if (m_hero.ActiveItemCoolTime >= m_hero.ActiveItemCooldownTime)
			{
				uiBtnActiveItem.isEnabled = true;
				uiLabelActiveItem.text = string.Empty;
				uiSprActiveItem.fillAmount = 0f;
			}
			else
			{
				uiLabelActiveItem.text = (m_hero.ActiveItemCooldownTime - Mathf.Floor(m_hero.ActiveItemCoolTime)).ToString();
				uiSprActiveItem.fillAmount = 1-m_hero.ActiveItemCoolTime/m_hero.ActiveItemCooldownTime;
			}
		}
	}

	/// <summary>
	/// Advances all heroes' skill timers, then handles only the current character's skills. Button
	/// i is assumed to match skill index i.
	/// </summary>
	private void CheckSkillButton()
	{
		for (int i = 0; i < m_arrHero.Length; i++) {
			m_arrHero[i].AddSkillCoolTime(Time.deltaTime);
		}
		int nCharaIdx = GetCurrentCharacterIndex();
		
		#region Skill Button
		for (int i = 0; i < m_charSkillList.Count; i++)
		{
			UIButton uiSkill = m_charSkillList[i].gameObject.GetComponent<UIButton>();
			UISprite uiSprSkill = m_charSkillList[i].Find("BackgroundOff").GetComponent<UISprite>();
			UILabel uiLabelSkill = m_charSkillList[i].Find("Label").GetComponent<UILabel>();
			
			if (!uiSkill.isEnabled)
			{
				if (m_arrHero[nCharaIdx].GetSkillCoolTimeByIndex(i) >= m_arrHero[nCharaIdx].GetSkillCoolDownTimeByIndex(i))
				{
					// A type "H" skill is recharged only if its heal fits under max HP. Example:
					// HealthPoint 1000 and skillAttackPoint 0.3 give 300, so at 750 HP the sum
					// 1050 exceeds 1000 and recharge waits; the button is still enabled below.
					if (m_arrHero[nCharaIdx].SkillList [i].skillType == "H") {
						float fHealth = m_arrHero[nCharaIdx].HealthPoint * m_arrHero[nCharaIdx].SkillList[i].skillAttackPoint;
						if (m_arrHero[nCharaIdx].CurrentHealthPoint + fHealth <= m_arrHero[nCharaIdx].HealthPoint) {
							m_arrHero[nCharaIdx].RechargeSkill (i);
							DisplayOneButton ();
						}
					}
					else
					{
						m_arrHero[nCharaIdx].RechargeSkill (i);
						DisplayOneButton ();
					}
					uiSkill.isEnabled = true;
					uiLabelSkill.text = string.Empty;
					uiSprSkill.fillAmount = 0f;
				}
				else
				{
					uiLabelSkill.text = (m_arrHero[nCharaIdx].GetSkillCoolDownTimeByIndex(i) - Mathf.Floor(m_arrHero[nCharaIdx].GetSkillCoolTimeByIndex(i))).ToString();
					uiSprSkill.fillAmount = 1-m_arrHero[nCharaIdx].GetSkillCoolTimeByIndex(i)/m_arrHero[nCharaIdx].GetSkillCoolDownTimeByIndex(i);
				}
			}
			else
			{
				//計算中だがスキル再使用可能になる前にHPが回復した場合はスキルを再使用可能状態にしておく
				if (m_arrHero[nCharaIdx].GetSkillCoolTimeByIndex(i) >= m_arrHero[nCharaIdx].GetSkillCoolDownTimeByIndex(i)) {
					if (m_arrHero [nCharaIdx].SkillList [i].skillType == "H") {
						float fHealth = m_arrHero[nCharaIdx].HealthPoint * m_arrHero[nCharaIdx].SkillList[i].skillAttackPoint;
						if (m_arrHero[nCharaIdx].CurrentHealthPoint + fHealth <= m_arrHero[nCharaIdx].HealthPoint) {
							m_arrHero[nCharaIdx].RechargeSkill (i);
							DisplayOneButton ();
						}
					}
				}
			}
		}
		#endregion
	}

	/// <summary>
	/// Timers live in static arrays on CGameProxy, indexed by portrait slot, and the hero is found
	/// from the slot's name. A disabled swap button re-enables after 30 s of coolTimes. In auto
	/// play it then swaps at once if the current hero is below 30% HP and a next character exists.
	/// </summary>
	private void CheckChangeCharacterButtons()
	{
		for (int i = 0; i < CGameProxy.coolTimes.Length; i++)
		{
			CGameProxy.coolTimes[i] += Time.deltaTime;
			CGameProxy.healthCoolTimes[i] += Time.deltaTime;
			UIButton uiChangeCharaButton = m_charImgList[i].GetComponent<UIButton>();
			UILabel uiChangeCharaLabel = m_charImgList[i].Find("Label").GetComponent<UILabel>();
			UISprite uiChangeCharaCover = m_charImgList[i].Find("Cover").GetComponent<UISprite>();
			int nCharaIdx = GetCharacterIndexByHeroNo(int.Parse(m_charImgList[i].name.Split(':')[1]));

			if (!uiChangeCharaButton.isEnabled)
			{
				if (CGameProxy.coolTimes[i] >= 30f)
				{
					uiChangeCharaButton.isEnabled = true;
					uiChangeCharaLabel.text = string.Empty;
					uiChangeCharaCover.fillAmount = 0f;
					if (AutoPlay) {
						if (m_hero.CurrentHealthRatio < 0.3f) {
							int nIdx = GetNextCharacter();
							if (nIdx > -1) ChangeCharacter(nIdx);
						}
					}
				}
				// While healthCoolTimes is under 30 s, the resting hero regains 1% of max HP per
				// second, e.g. 2000 HP gives 20 per second and up to 600 over the window; the
				// label and cover follow this timer.
				if (CGameProxy.healthCoolTimes[i] < 30f)
				{
					uiChangeCharaLabel.text = (30f - Mathf.Floor( CGameProxy.healthCoolTimes[i])).ToString();
					m_arrHero[nCharaIdx].AddHealthPoint(m_arrHero[nCharaIdx].HealthPoint  * (Time.deltaTime/100f));
					uiChangeCharaCover.fillAmount = 1 - CGameProxy.healthCoolTimes[i] / 30f;
				}
			}
			UISlider uiSlider = m_charImgList[i].Find("Progress Bar").GetComponent<UISlider>();
			uiSlider.value = m_arrHero[nCharaIdx].CurrentHealthRatio ;
			// An empty HP bar is hidden by setting its alpha to 0.
			if (uiSlider.value == 0) uiSlider.alpha = 0;
			else uiSlider.alpha = 1;
		}
	}

	/// <summary>
	/// Linear scan of all Monster-tagged objects; returns null if there are none. Because the test
	/// is &lt;=, a tie goes to the later object, and anything beyond 10,000,000 units is ignored.
	/// </summary>
	private GameObject GetMinDistMonster()
	{
		GameObject[]  gmObjs = GameObject.FindGameObjectsWithTag("Monster");
		GameObject gmObjRet = null;
		float fDist = 10000000f;
		foreach(GameObject gmObj in gmObjs)
		{
			if (gmObj.tag == "Monster")
			{
				float fDistEx = Vector3.Distance(transform.position,gmObj.transform.position);
				if (fDistEx <= fDist)
				{
					gmObjRet = gmObj;
					fDist = fDistEx;
				}
			}
		}
		return gmObjRet;
	}

	/// <summary>
	/// Depth-first, pre-order search that includes trans itself; returns the first Transform named
	/// sNm, or null.
	/// </summary>
	private Transform GetTransformByName(Transform trans, string sNm)
	{
		Transform trnfReturn = null;
		if (trans.name == sNm) return trans;
		foreach (Transform trnfItem in trans)
		{
			trnfReturn = GetTransformByName(trnfItem, sNm);
			if (trnfReturn != null) return trnfReturn;
		}
		return null;
	}

	#region ダメージ表示／回復表示
	/// <summary>
	/// ダメージを表示する
	/// </summary>
	private void DamageEffect(float fDmg)
	{
		m_trnfDmgPrf.localScale = new Vector3(0.02f, 0.02f, 1f);
		UILabel uiLabelPorf = m_trnfDmgPrf.Find("Label").GetComponent<UILabel>();
		uiLabelPorf.text = fDmg.ToString();
		uiLabelPorf.effectColor = Color.black;
		uiLabelPorf.effectDistance = new Vector2(1f,1f);
		Transform trnfDmg = Instantiate(m_trnfDmgPrf,
		                                m_trnfChar.Find ("pos_top").position,
		                                Quaternion.identity) as Transform;
		trnfDmg.position = new Vector3(m_trnfChar.position.x, m_trnfChar.Find ("pos_top").position.y + 0.5f, m_trnfChar.position.z);
		trnfDmg.localEulerAngles = new Vector3(49.96f,0,0);
		TweenPosition tpos = trnfDmg.GetComponent<TweenPosition>();
		
		tpos.from = m_trnfChar.Find ("pos_top").position + (Vector3.up * 0.5f);
		tpos.to = m_trnfChar.Find ("pos_top").position + (Vector3.up * 4.5f);
		// This TweenAlpha belongs to the prefab's label, not the clone, so the duration applies to
		// clones made from the prefab.
		TweenAlpha talpha = uiLabelPorf.transform.GetComponent<TweenAlpha>();
		talpha.duration = 1f;
		Destroy (trnfDmg.gameObject, 1.6f);
	}
	/// <summary>
	/// Critical variant: it starts larger and shrinks from 0.05 to 0.015 scale with its rise tween
	/// disabled, appears 1 unit above pos_top, and lives 1 s.
	/// </summary>
	private void DamageCriticalEffect(float fDmg)
	{
		m_trnfDmgPrf.localScale = new Vector3(0.05f, 0.05f, 1f);
		UILabel uiLabelPorf = m_trnfDmgPrf.Find("Label").GetComponent<UILabel>();
		uiLabelPorf.text = fDmg.ToString();
		uiLabelPorf.effectColor = Color.black;
		uiLabelPorf.effectDistance = new Vector2(1f,1f);
		Transform trnfDmg = Instantiate(m_trnfDmgPrf,
		                                m_trnfChar.Find ("pos_top").position + Vector3.up, Quaternion.identity) as Transform;
		trnfDmg.position = new Vector3(m_trnfChar.position.x, m_trnfChar.Find ("pos_top").position.y + 1f, m_trnfChar.position.z);
		trnfDmg.localEulerAngles = new Vector3(49.96f,0,0);
		TweenAlpha talpha = uiLabelPorf.transform.GetComponent<TweenAlpha>();
		talpha.duration = 1.2f;
		TweenScale tscale = trnfDmg.GetComponent<TweenScale>();
		tscale.from = new Vector3(0.05f,0.05f,1f);
		tscale.to = new Vector3(0.015f,0.015f,1f);
		TweenPosition tpos = trnfDmg.GetComponent<TweenPosition>();
		tpos.enabled = false;
		Destroy (trnfDmg.gameObject,1f);
	}
	
	/// <summary>
	/// 回復を表示する
	/// </summary>
	private void HealEffect(float fHeal)
	{
		m_trnfHealPrf.Find("Label").GetComponent<UILabel>().text = fHeal.ToString();
		Transform trnfHeal = Instantiate(m_trnfHealPrf,
		                                m_trnfChar.Find ("pos_top").position,
		                                Quaternion.identity) as Transform;
		trnfHeal.localEulerAngles = new Vector3(49.96f,0,0);
		trnfHeal.position = new Vector3(m_trnfChar.position.x, m_trnfChar.Find ("pos_top").position.y + 0.5f, m_trnfChar.position.z);
		TweenPosition tpos = trnfHeal.GetComponent<TweenPosition>();
		tpos.from = m_trnfChar.Find ("pos_top").position + (Vector3.up * 0.5f);
		tpos.to = m_trnfChar.Find ("pos_top").position + (Vector3.up * 4.5f);
		Destroy (trnfHeal.gameObject, 1.6f);
	}
	/// <summary>
	/// テキストを表示する
	/// </summary>
	private void TextEffect(string sTxt)
	{
		if (m_trnfTxt != null) Destroy(m_trnfTxt.gameObject);
		UILabel uiTxtLbl = m_trnfTxtPrf.Find("Label").GetComponent<UILabel>();
		uiTxtLbl.text = sTxt;
		uiTxtLbl.effectStyle = UILabel.Effect.Outline;
		uiTxtLbl.effectColor = new Color(255,255,255);
		uiTxtLbl.effectDistance = new Vector2(2,2);
		m_trnfTxt= Instantiate(m_trnfTxtPrf,
		                                 m_trnfChar.Find ("pos_top").position,
		                                 Quaternion.identity) as Transform;
		m_trnfTxt.localEulerAngles = new Vector3(49.96f,0,0);
		m_trnfTxt.position = new Vector3(m_trnfChar.position.x, m_trnfChar.Find ("pos_top").position.y + 1, m_trnfChar.position.z);
		Destroy (m_trnfTxt.gameObject, 3f);
	}
	#endregion

	/// <summary>
	/// Zooms in to a minimum FOV of 20, hides the charge and ready effects, and shows "Win!" only
	/// for 3. It tells every monster to StopAttack and shows totals with "#,##0" (12345 becomes
	/// "12,345"). After 2 s it reports death for 1 or 2, otherwise a finish. m_nDv is kept for
	/// SaveGameStart.
	/// </summary>
	private IEnumerator DisplayMessage(int nDv) //1-死亡 2-全滅 3-討伐
	{
		m_trnfSevCharge.gameObject.SetActive(false);
		Camera.main.GetComponent<CameraSmooth>().Org = true;
		m_fMinFOV = 20f;
		m_fInRatio = 0.2f;
		m_bZoomIn = true;
		m_bZoomOut = false;
		m_nDv = nDv;
		m_uiSprtCrt.transform.parent.Find ("GameCrt_FX_ready").gameObject.SetActive (false);
		m_uiOnButton.transform.Find ("main_sk_fx_light").gameObject.SetActive (false);
		if (nDv == 3) { 
			m_trnfUIRoot.Find("GameTextPanel/Result/Label").GetComponent<UILabel>().text = "Win!";
		}
		else
		{
			m_trnfUIRoot.Find("GameTextPanel/Result/Label").GetComponent<UILabel>().text = "Lose";
		}
		m_trnfUIRoot.Find("GameTextPanel/Result").gameObject.SetActive(true);
		PlaySoundHandler(51);
		
		GameObject[] gmObjsMons=  GameObject.FindGameObjectsWithTag("Monster");
		foreach (GameObject mon in gmObjsMons)
		{
			mon.SendMessage("StopAttack");
		}
		m_uiLblDropGold.text = CGameProxy.Instance.Gold.ToString("#,##0");
		m_uiLblDropJewel.text = CGameProxy.Instance.Jewel.ToString("#,##0");
		if (nDv == 1 || nDv == 2) 
		{
			yield return new WaitForSeconds(2);
			m_stgCtrl.PlayerDead();
		}
		else
		{
			yield return new WaitForSeconds(2);
			m_stgCtrl.PlayerFinish();
		}
	}

	public void FinishResultMessage()
	{
		StartCoroutine ("SaveGameStart");
	}
	
	/// <summary>
	/// Registers the save callback before setting IsWin, which is false only for outcomes 1 and 2.
	/// </summary>
	private IEnumerator SaveGameStart()
	{
		yield return new WaitForSeconds(0.01f);
		CGameProxy.Instance.SaveGameFinished += SaveGameFinishedHandler;
		if (m_nDv == 1 || m_nDv == 2) 
		{
			CGameProxy.Instance.IsWin = false;
		}
		else
		{
			CGameProxy.Instance.IsWin = true;
		}
	}
	
	/// <summary>
	/// Unsubscribes first so the handler runs once. sResult is split on backticks and needs at
	/// least five fields; field 4 equal to "Y" opens the reward popup, anything else shows the play
	/// result.
	/// </summary>
	public void SaveGameFinishedHandler(string sResult, int nAreaNum, int nAlarm)
	{
		CGameProxy.Instance.SaveGameFinished -= SaveGameFinishedHandler;
		string[] sResults = sResult.Split('`');
		m_lblGold.text = CGameProxy.Instance.CurrentGold.ToString("###,##0");
		CUIController ctrler = m_trnfUIRoot.GetComponent<CUIController>();
		if (sResults[4]== "Y") 
		{
			// GetComponents takes every TweenPosition on the Result object itself, so deactivating
			// their gameObject hides the Result panel before the tweens are rewound.
			TweenPosition[] tpRewardMessages = m_trnfUIRoot.Find("GameTextPanel/Result").GetComponents<TweenPosition>();
			for (int i = 0; i < tpRewardMessages.Length; i++) 
			{
				tpRewardMessages[i].gameObject.SetActive(false);
				tpRewardMessages[i].ResetToBeginning();
				tpRewardMessages[i].enabled = true;
			}
			ctrler.OpenRewardPopup(sResults, nAreaNum, nAlarm);
		}
		else
		{
			TweenPosition[] tpRewardMessages = m_trnfUIRoot.Find("GameTextPanel/Result").GetComponents<TweenPosition>();
			for (int i = 0; i < tpRewardMessages.Length; i++) 
			{
				tpRewardMessages[i].gameObject.SetActive(false);
				tpRewardMessages[i].ResetToBeginning();
				tpRewardMessages[i].enabled = true;
			}
			ctrler.DisplayPlayResult(sResults, nAreaNum, nAlarm);
		}
	}

	/// <summary>
	/// Ignored while m_bNoDmg is set or when the attacker is not tagged Monster. With CriticalRatio
	/// 0.25, a roll from 1 to 100 of 25 or less doubles the attack.
	/// </summary>
	private void Damaged(GameObject gmObjMon)
	{
		if (m_bNoDmg) return;	// 無敵
		
		if (gmObjMon.tag == "Monster")
		{
			CFreeMonster cfm = gmObjMon.GetComponent<CFreeMonster>();
			float fAtkPoint = cfm.Ap;
			bool bCrt = false;
			if (Random.Range(1, 100f) <= cfm.Monster.CriticalRatio * 100)
			{
				fAtkPoint = fAtkPoint * 2;
				bCrt = true;
				Transform trnfCrtEff = Instantiate(m_hero.CriticalEffect, transform.position, transform.rotation) as Transform;
				Destroy(trnfCrtEff.gameObject,1);
				PlaySoundHandler(60);	//クリティカルヒット
			}
			// Defence reduction with rounding up. Example: Ap 100, EnchantLevel 5 and DefencePoint
			// 100 give 100 × 1100/1200 = 91.67, so 92; a critical gives 183.33, so 184.
			int nMonAtk = (int)Mathf.Ceil(fAtkPoint * ((1000f + 20f*m_hero.EnchantLevel) / (1000f + 20f*m_hero.EnchantLevel + m_hero.DefencePoint)));
			// モンスターｘキャラ相性判定
			if ((cfm.Monster.AttributeType + 2) % 5 == m_hero.AttributeType)
			{
				nMonAtk = (int)(nMonAtk * 1.1f);
			}
			
			// A sound plays only when the monster has a clip: type "B" plays that clip, and other
			// types play sound 99.
			if (cfm.Monster.AttackedSoundEffect != null)
			{
				if (cfm.Monster.Type == "B")
				{
					audio.PlayOneShot(cfm.Monster.AttackedSoundEffect);
				}
				else
				{
					PlaySoundHandler(99);
				}
			}
			// Damage is applied as a negative amount before the popup and DamageProcess run.
			m_hero.AddHealthPoint(-nMonAtk);
			if (bCrt)
			{
				DamageCriticalEffect(nMonAtk);
			}
			else
			{
				DamageEffect(nMonAtk);
			}
			DamageProcess();
		}
	}
}
