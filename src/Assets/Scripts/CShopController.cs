/*
 * Runs a seven-card hero lottery screen in the shop UI. A tap on a face-down slot checks the
 * diamond balance against a price that rises with each earlier pick, then sends an enter command
 * for that slot. The reply updates diamonds, appends to m_lotteryEntryList, registers the won hero
 * and reveals the cards. SelectAgain then slides and flips the cards back through a chain of
 * one-shot tween callbacks (SelectAgain2, SelectAgain3, SelectAgain_Finished) that re-enables
 * picking. Reissuing fetches a new target list of seven prizes from the server and replays that
 * reset. Slots are found by the names "CardSlot:n" and "CardOpen:n", with n from 1 to 7.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using LitJson;

public partial class CShopController : MonoBehaviour
{
	/// <summary>
	/// For each recorded entry, shows its slot face with the won character's name, frame, portrait
	/// and stars. It then builds m_lotteryRemainList in random order from the targets not yet won,
	/// and fills the still face-down slots, lowest slot number first, from that list with attribute
	/// and stars only.
	/// </summary>
	public void OpenLotteryEntryCard()
    {
        //引き当てたスロットを開くよ
        for (int i = 0; i < m_lotteryEntryList.Count; i++)
        {
            // The slot is found by the name "CardOpen:" plus slotNo, so slotNo must be 1 to 7,
            // matching the scene hierarchy.
            m_trnfCardSlotOpen.Find("CardOpen:" + m_lotteryEntryList[i].slotNo).Find("NotSelectedCard").gameObject.SetActive(false);
            m_trnfCardSlotOpen.Find("CardOpen:" + m_lotteryEntryList[i].slotNo).Find("SelectedCard").gameObject.SetActive(true);

            //引き当てたキャラクタを表示するよ
            CCharacterVO charactorVO = CGameProxy.Instance.GetCharcterByCharcNo(FindCharNoInEntryList(m_lotteryEntryList[i].prizeTargetId));
            m_trnfCardSlotOpen.Find("CardOpen:" + m_lotteryEntryList[i].slotNo).Find("SelectedCard/Label").GetComponent<UILabel>().text = charactorVO.characterName;
            m_trnfCardSlotOpen.Find("CardOpen:" + m_lotteryEntryList[i].slotNo).Find("SelectedCard/Sprite/frame").GetComponent<UISprite>().spriteName = "team_slot_fram_" + charactorVO.attributeType;
            // The atlas is chosen by the first three characters of imageName, so imageName needs
            // at least three characters or Substring throws.
            m_trnfCardSlotOpen.Find("CardOpen:" + m_lotteryEntryList[i].slotNo).Find("SelectedCard/Sprite/mon").GetComponent<UISprite>().atlas = CGameProxy.Instance.GetAssetBundle("UICharacters.unity3d").Load("UICharacter" + charactorVO.imageName.Substring(0, 3), typeof(UIAtlas)) as UIAtlas;
            m_trnfCardSlotOpen.Find("CardOpen:" + m_lotteryEntryList[i].slotNo).Find("SelectedCard/Sprite/mon").GetComponent<UISprite>().spriteName = charactorVO.imageName;
            //引き当てたキャラクタのレア度を灰色表示にするよ
            for (int n = 0; n < 6; n++)
            {
                m_trnfCardSlotOpen.Find("CardOpen:" + m_lotteryEntryList[i].slotNo).Find("SelectedCard/Sprite/frame/Star" + (n + 1).ToString()).gameObject.SetActive(false);
            }

            for (int n = 0; n < charactorVO.maxEnchant; n++)
            {
                m_trnfCardSlotOpen.Find("CardOpen:" + m_lotteryEntryList[i].slotNo).Find("SelectedCard/Sprite/frame/Star" + (n + 1).ToString()).gameObject.SetActive(true);
            }
        }

        //引き当てていないキャラだけで別のリストを作り直すよ
        m_lotteryRemainList.Clear();
        // Reads the first seven targets, so m_lotteryTargetList must hold at least seven; a target
        // is skipped when any entry's prizeTargetId equals its targetId.
        for (int i = 0; i < 7; i++)
        {
            bool found = false;
            for (int j = 0; j < m_lotteryEntryList.Count; j++)
            {
                if (m_lotteryTargetList[i].targetId == m_lotteryEntryList[j].prizeTargetId)
                {
                    found = true;
                    break;
                }
            }
            if (!found)
            {
                // Random.Range with ints excludes the upper bound, so the index is below Count and
                // nothing is appended at the end; on an empty list Range(0,0) gives 0. Trace: [A],
                // then B goes to index 0 giving [B,A], then C goes to 0 or 1; the first target
                // inserted therefore stays last.
                m_lotteryRemainList.Insert(UnityEngine.Random.Range(0, m_lotteryRemainList.Count), m_lotteryTargetList[i]);
            }
        }

        //引き当てたキャラじゃない方のスロットを開くよ
        //開くスロット配置は、通常のリストの順番で
        int j2 = 0;
        for (int i = 0; i < 7; i++)
        {
            // A slot counts as won when the first loop activated its SelectedCard;
            // activeInHierarchy also needs every parent to be active.
            if (!m_trnfCardSlotOpen.Find("CardOpen:" + (i + 1).ToString()).Find("SelectedCard").gameObject.activeInHierarchy)
            {
                m_trnfCardSlotOpen.Find("CardOpen:" + (i + 1).ToString()).Find("NotSelectedCard").gameObject.SetActive(true);

                // Remaining targets give their character number directly, unlike entries, which go
                // through FindCharNoInEntryList.
                CCharacterVO charactorVO = CGameProxy.Instance.GetCharcterByCharcNo(m_lotteryRemainList[j2].charcNo);

                m_trnfCardSlotOpen.Find("CardOpen:" + (i + 1).ToString()).Find("NotSelectedCard/attr").gameObject.SetActive(true);
                m_trnfCardSlotOpen.Find("CardOpen:" + (i + 1).ToString()).Find("NotSelectedCard/attr").GetComponent<UISprite>().spriteName = "attr_" + charactorVO.attributeType;

                for (int n = 0; n < 6; n++)
                {
                    m_trnfCardSlotOpen.Find("CardOpen:" + (i + 1).ToString()).Find("NotSelectedCard/StarSet/Star" + (n + 1).ToString()).gameObject.SetActive(false);
                }

                for (int n = 0; n < charactorVO.maxEnchant; n++)
                {
                    m_trnfCardSlotOpen.Find("CardOpen:" + (i + 1).ToString()).Find("NotSelectedCard/StarSet/Star" + (n + 1).ToString()).gameObject.SetActive(true);
                }

                j2++;
            }
        }
    }

    /// <summary>
    /// Hides the buttons and dim and refreshes the price, then starts two animations: slot 4
    /// rotates back, and the other six slots slide away with TweenPosition. The true flag on
    /// EventDelegate.Add makes each callback one-shot, so SelectAgain3 and SelectAgain2 run once
    /// per finished tween.
    /// </summary>
    public void SelectAgain()
    {
        m_trnfCardButtonList.Find("Set1").gameObject.SetActive(false);
        m_trnfCardButtonList.Find("Set2").gameObject.SetActive(false);
        m_trnfCardButtonList.Find("Set3").gameObject.SetActive(false);
        m_trnfRoot.Find("PanelSelectCard/Dim").gameObject.SetActive(false);

        UpdateLotteryPrice();

        //引き当てたスロットを閉じるよ
        m_trnfCardSlotOpen.Find("CardOpen:4").GetComponent<TweenRotation>().delay = 0.05f;
        m_trnfCardSlotOpen.Find("CardOpen:4").GetComponent<TweenRotation>().duration = 0.05f;
        m_trnfCardSlotOpen.Find("CardOpen:4").GetComponent<TweenRotation>().style = UITweener.Style.Once;
        m_trnfCardSlot.Find("CardSlot:4").GetComponent<TweenRotation>().delay = 0.15f;
        m_trnfCardSlot.Find("CardSlot:4").GetComponent<TweenRotation>().duration = 0.05f;
        m_trnfCardSlot.Find("CardSlot:4").GetComponent<TweenRotation>().style = UITweener.Style.Once;
        // SelectAgain3 is attached only to the rotation of CardSlot:4, so it always runs for that
        // object.
        EventDelegate.Add(m_trnfCardSlot.Find("CardSlot:4").GetComponent<TweenRotation>().onFinished, SelectAgain3, true);

        m_trnfCardSlotOpen.Find("CardOpen:4").GetComponent<TweenRotation>().PlayReverse();
        m_trnfCardSlot.Find("CardSlot:4").GetComponent<TweenRotation>().PlayReverse();

        //全部消して
        for (int i = 0; i < 7; i++)
        {
            if (i != 3)
            {
                m_trnfCardSlot.Find("CardSlot:" + (i + 1)).GetComponent<TweenPosition>().delay = 0.05f;
                m_trnfCardSlot.Find("CardSlot:" + (i + 1)).GetComponent<TweenPosition>().duration = 0.15f;
                // Both the back card and the open card of each of the six slots call SelectAgain2,
                // twelve calls in all, each with UITweener.current set to the finished tween.
                EventDelegate.Add(m_trnfCardSlot.Find("CardSlot:" + (i + 1)).GetComponent<TweenPosition>().onFinished, SelectAgain2, true);
                m_trnfCardSlot.Find("CardSlot:" + (i + 1)).GetComponent<TweenPosition>().Play();

                m_trnfCardSlotOpen.Find("CardOpen:" + (i + 1)).GetComponent<TweenPosition>().delay = 0.05f;
                m_trnfCardSlotOpen.Find("CardOpen:" + (i + 1)).GetComponent<TweenPosition>().duration = 0.15f;
                EventDelegate.Add(m_trnfCardSlotOpen.Find("CardOpen:" + (i + 1)).GetComponent<TweenPosition>().onFinished, SelectAgain2, true);
                m_trnfCardSlotOpen.Find("CardOpen:" + (i + 1)).GetComponent<TweenPosition>().Play();
            }
        }
    }

    /// <summary>
    /// Finds which slot finished from its name. A won slot replays its rotation so it flips; any
    /// other slot has its rotation set directly, 0 for a back card and -90 degrees on y for an open
    /// card, so the back faces the player and the face is edge-on. Then, after 0.2 s, it slides
    /// back with SelectAgain_Finished chained.
    /// </summary>
    public void SelectAgain2()
    {
        // The number after the colon is the slot, e.g. "CardOpen:6" splits into "CardOpen" and
        // "6", giving 6.
        int no = int.Parse(UITweener.current.transform.name.Split(':')[1]);
        bool hit = false;
        for (int i = 0; i < m_lotteryEntryList.Count; i++)
        {
            if (no == m_lotteryEntryList[i].slotNo)
            {
                //引き当てたスロットはひっくり返しておくよ
                UITweener.current.GetComponent<TweenRotation>().Play();
                hit = true;
            }
        }

        //引き当てスロットでない場合は、折り返したように見せる
        if (!hit)
        {
            // The parent's name tells a back card under "CardSlot" apart from an open card.
            if (UITweener.current.transform.parent.name == "CardSlot")
            {
                UITweener.current.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, 0));
            }
            else
            {
                UITweener.current.transform.localRotation = Quaternion.Euler(new Vector3(0, -90, 0));
            }
        }

        //閉じながら戻ってくるよ
        UITweener.current.GetComponent<TweenPosition>().delay = 0.2f;
        UITweener.current.GetComponent<TweenPosition>().duration = 0.15f;
        // SelectAgain_Finished is chained once for every tween that reaches here, so its body must
        // give the same result when repeated.
        EventDelegate.Add(UITweener.current.GetComponent<TweenPosition>().onFinished, SelectAgain_Finished, true);
        UITweener.current.GetComponent<TweenPosition>().PlayReverse();
    }

    /// <summary>
    /// Restores the Set1 buttons and label, then sets the ★6 chance text. If any won character has
    /// maxEnchant 6, it shows that ★6 was already drawn. Otherwise the percent follows the entry
    /// count: 0→1, 1→2, 2→3, 3→10, 4→25, 5→50, 6→100. E.g. two picks with no six-star show 3%. With
    /// seven entries the label is left as it was.
    /// </summary>
    public void SelectAgain_Finished()
    {
        m_trnfCardButtonList.Find("Set1").gameObject.SetActive(true);
        m_trnfCardButtonList.Find("Set2").gameObject.SetActive(false);
        m_trnfCardButtonList.Find("Set3").gameObject.SetActive(false);

        m_trnfRoot.Find("PanelSelectCard/Bg/Label").GetComponent<UILabel>().text = "カード選択時、ダイヤを消費します。";

        bool hit = true;
        for (int i = 0; i < m_lotteryEntryList.Count; i++)
        {
            // Uses the same prize id to character number mapping as OpenLotteryEntryCard.
            if (CGameProxy.Instance.GetCharcterByCharcNo(FindCharNoInEntryList(m_lotteryEntryList[i].prizeTargetId)).maxEnchant == 6)
            {
                hit = false;
                m_trnfCardButtonList.Find("Set1/Label").GetComponent<UILabel>().text = "既に★6は引き当てました。";
                break;
            }
        }

        if (hit)
        {
            if (m_lotteryEntryList.Count == 0)
            {
                m_trnfCardButtonList.Find("Set1/Label").GetComponent<UILabel>().text = string.Format("[FFB90F]★6を引く確率{0}%[-]", 1.ToString()); ;
            }
            else if (m_lotteryEntryList.Count == 1)
            {
                m_trnfCardButtonList.Find("Set1/Label").GetComponent<UILabel>().text = string.Format("[FFB90F]★6を引く確率{0}%[-]", 2.ToString()); ;
            }
            else if (m_lotteryEntryList.Count == 2)
            {
                m_trnfCardButtonList.Find("Set1/Label").GetComponent<UILabel>().text = string.Format("[FFB90F]★6を引く確率{0}%[-]", 3.ToString()); ;
            }
            else if (m_lotteryEntryList.Count == 3)
            {
                m_trnfCardButtonList.Find("Set1/Label").GetComponent<UILabel>().text = string.Format("[FFB90F]★6を引く確率{0}%[-]", 10.ToString()); ;
            }
            else if (m_lotteryEntryList.Count == 4)
            {
                m_trnfCardButtonList.Find("Set1/Label").GetComponent<UILabel>().text = string.Format("[FFB90F]★6を引く確率{0}%[-]", 25.ToString()); ;
            }
            else if (m_lotteryEntryList.Count == 5)
            {
                m_trnfCardButtonList.Find("Set1/Label").GetComponent<UILabel>().text = string.Format("[FFB90F]★6を引く確率{0}%[-]", 50.ToString()); ;
            }
            else if (m_lotteryEntryList.Count == 6)
            {
                m_trnfCardButtonList.Find("Set1/Label").GetComponent<UILabel>().text = string.Format("[FFB90F]★6を引く確率{0}%[-]", 100.ToString()); ;
            }
        }

        // Only slots whose rotation quaternion has a y component of exactly 0, such as backs reset
        // to 0 in SelectAgain2, become tappable; flipped cards stay disabled.
        for (int i = 0; i < 7; i++)
        {
            if (m_btnCardSlot[i].gameObject.transform.localRotation.y == 0f)
            {
                m_btnCardSlot[i].enabled = true;
            }
        }
    }

    /// <summary>
    /// If slot 4 is a won slot, replays its back-card rotation after 0.2 s and its open-card
    /// rotation after m_fFirstPurchaseRate, so the won card turns face up again. If it is not won,
    /// nothing is replayed.
    /// </summary>
    public void SelectAgain3()
    {
        int no = int.Parse(UITweener.current.transform.name.Split(':')[1]);

        for (int i = 0; i < m_lotteryEntryList.Count; i++)
        {
            if (no == m_lotteryEntryList[i].slotNo)
            {
                UITweener.current.GetComponent<TweenRotation>().delay = 0.2f;
                UITweener.current.GetComponent<TweenRotation>().duration = 0.05f;
                UITweener.current.GetComponent<TweenRotation>().style = UITweener.Style.Once;
                m_trnfCardSlotOpen.Find("CardOpen:4").GetComponent<TweenRotation>().delay = m_fFirstPurchaseRate;
                m_trnfCardSlotOpen.Find("CardOpen:4").GetComponent<TweenRotation>().duration = 0.05f;
                m_trnfCardSlotOpen.Find("CardOpen:4").GetComponent<TweenRotation>().style = UITweener.Style.Once;

                UITweener.current.GetComponent<TweenRotation>().Play();
                m_trnfCardSlotOpen.Find("CardOpen:4").GetComponent<TweenRotation>().Play();
            }
        }
    }

    /// <summary>
    /// Called from a slot button. The price is the goods entry at 10701 plus the entry count, so
    /// with two picks goods 10703 is checked. If diamonds are short, it sets alert state 6 and
    /// returns with nothing changed. Otherwise it hides the buttons, disables all slot buttons so
    /// no second tap can happen while the request is pending, and wobbles the chosen card.
    /// </summary>
    public void SelectOneCard()
    {
        if (CGameProxy.Instance.accountVO.Diamond < CGameProxy.Instance.GetGoods(10701 + m_lotteryEntryList.Count).Price)
        {
            m_nAlertState = 6;
            Alert("ダイヤが不足しているため\n購入できません。\n\nダイヤ購入ページに移動しますか？");
            return;
        }

        m_trnfCardButtonList.Find("Set1").gameObject.SetActive(false);
        m_trnfCardButtonList.Find("Set2").gameObject.SetActive(false);
        m_trnfCardButtonList.Find("Set3").gameObject.SetActive(false);
        m_trnfRoot.Find("PanelSelectCard/Bg/Label").gameObject.SetActive(false);

        for (int i = 0; i < 7; i++)
        {
            m_btnCardSlot[i].enabled = false;
        }

        for (int i = 0; i < 7; i++)
        {
            if (i != 3)
            {
                // Disabling the slide tweens stops any still running from SelectAgain.
                m_trnfCardSlot.Find("CardSlot:" + (i + 1)).GetComponent<TweenPosition>().enabled = false;
                m_trnfCardSlotOpen.Find("CardOpen:" + (i + 1)).GetComponent<TweenPosition>().enabled = false;
            }
        }

        // The slot number comes from the pressed button's name after the colon, as in
        // SelectAgain2.
        m_nSelectedSlot = int.Parse(UIButton.current.transform.name.Split(':')[1]);
        m_trnfCardSlot.Find("CardSlot:" + m_nSelectedSlot).GetComponent<TweenRotation>().delay = 0.2f;
        m_trnfCardSlot.Find("CardSlot:" + m_nSelectedSlot).GetComponent<TweenRotation>().duration = 0.05f;
        // PingPong keeps the card swinging until ShowSelectCardCharacter disables this tween after
        // the server replies.
        m_trnfCardSlot.Find("CardSlot:" + m_nSelectedSlot).GetComponent<TweenRotation>().style = UITweener.Style.PingPong;
        m_trnfCardSlot.Find("CardSlot:" + m_nSelectedSlot).GetComponent<TweenRotation>().Play();

        EnterHeroLottery();
    }

	/// <summary>
	/// Sends the pick for m_nSelectedSlot under m_lnLotteryId, the id set by the last reissue; the
	/// reply goes to OnEnterHeroLotteryCommand_Finished.
	/// </summary>
	private void EnterHeroLottery()
	{
		var command = new EnterHeroLotteryCommand();

		command.Finished	+= OnEnterHeroLotteryCommand_Finished;

		command.accountNo	= CGameProxy.Instance.AccountNo;
		command.lotteryId	= m_lnLotteryId;
		command.slotNo		= m_nSelectedSlot;

		command.Send();
	}

    /// <summary>
    /// A failed command or a non-OK reply returns without further UI changes; result -101 also sets
    /// alert state 5 and shows the deck-initialized alert. On success it records diamonds, the
    /// entry and the hero, reveals the cards, and reports any diamond spend to Tapjoy.
    /// </summary>
    private void OnEnterHeroLotteryCommand_Finished(object sender, EventArgs e)
    {
        EnterHeroLotteryCommand command = (EnterHeroLotteryCommand)sender;

        if (!command.isOK)
        {
            return;
        }

        EnterHeroLotteryResponse response = (EnterHeroLotteryResponse)command.response;

        if (!response.isOK)
        {
            if (response.result == -101)
            {
                m_nAlertState = 5;
                Alert("デッキを初期化しました。");
            }
            return;
        }

        // The difference is taken before the balance is overwritten by the server's value, e.g.
        // 500 before and 450 returned gives 50, mapped to "Gacha_7_2".
        int diffDia = CGameProxy.Instance.accountVO.Diamond - response.accountDia;
        CGameProxy.Instance.accountVO.Diamond = response.accountDia;

        // The entry is appended before OpenLotteryEntryCard, which reveals slots from this list.
        m_lotteryEntryList.Add(response.entry);

        // 引き当てたキャラ情報保持
        GetLotteryHeroData(response.heroData, response.alarm);

        OpenLotteryEntryCard();

        if (diffDia > 0)
        {
            string purchaseItem = string.Empty;
            // An amount not listed leaves purchaseItem empty, but the event is still sent.
            switch (diffDia)
            {
                case 40:
                    purchaseItem = "Gacha_7_1";
                    break;
                case 50:
                    purchaseItem = "Gacha_7_2";
                    break;
                case 60:
                    purchaseItem = "Gacha_7_3";
                    break;
                case 100:
                    purchaseItem = "Gacha_7_4";
                    break;
                case 200:
                    purchaseItem = "Gacha_7_5";
                    break;
                case 300:
                    purchaseItem = "Gacha_7_67";
                    break;
            }
            CSDKPlugin.TapjoyCustomEventDetail("Use diamond", "Payment", "Gacha_7Times", purchaseItem, diffDia.ToString());
        }
	}

    // 当選したキャラ列挙
    private void GetLotteryHeroData(string sResult, bool bAlarm)
    {
        // Rows are split on U+0001 and fields on U+0002.
        string[] column = sResult.Split('\u0001');
        CHeroVO heroVO = null;

        foreach (string row in column)
        {
            string[] item = row.Split('\u0002');

            // A row with more than 40 fields starts a new hero; a shorter row is an extra skill
            // for the latest hero, so the first row must be a hero row or heroVO is still null.
            if (item.Length > 40)
            {
                heroVO = CGameProxy.Instance.MakeHeroVO(item);
                heroVO.IsNew = true;
                CGameProxy.Instance.CheckNewCharacter(heroVO.Character.CharacterNo);
                CGameProxy.Instance.AddHero(heroVO);
                // When field 39 is positive, fields 39 to 63 form an inline skill, so the row then
                // needs at least 64 fields or Array.Copy throws.
                if (int.Parse(item[39]) > 0)
                {
                    string[] newItem = new string[25];
                    Array.Copy(item, 39, newItem, 0, 25);
                    heroVO.SkillList.Add(CGameProxy.MakeSkillVO(newItem));
                }
                // Init runs after the inline skill is added but before any skill rows that follow.
                heroVO.Init();
            }
            else
            {
                heroVO.SkillList.Add(CGameProxy.MakeSkillVO(item));
            }
        }

        // Only the last hero parsed is shown.
        StartCoroutine(DisplayLotteryHeroResult(heroVO, bAlarm));
    }

    /// <summary>
    /// Shows the card result at once, waits 1 s, replaces the "effect" child under Bg with a new
    /// instance of m_trnfSmmnPrf, and waits 0.2 s more. It then plays a sound, puts the hero model
    /// under the "Charc Camera", fills in name, attribute and stars, lays out the buttons and shows
    /// any alarm. m_bEnabled becomes true only after all of this.
    /// </summary>
    private IEnumerator DisplayLotteryHeroResult(CHeroVO hero, bool bAlarm)
	{
		//プロフィール画像と結果テキストの描画
		ShowSelectCardCharacter();

        yield return new WaitForSeconds(1.0f);

        Transform trnfBg	= m_trnfRslt.Find("Bg");
        Transform trnfReslt	= trnfBg.Find("Result");

		//古い演出用エフェクトを消す
		Transform trnfEff	= trnfBg.Find("effect");
		if (trnfEff != null)
		{
			Destroy(trnfEff.gameObject);
		}

        Transform trnf = Instantiate(m_trnfSmmnPrf, new Vector3(0, 0, 0), Quaternion.identity) as Transform;
		trnf.name        = "effect";
        trnf.parent      = trnfBg;
        trnf.localScale  = new Vector3(640, 640, 1);
        trnf.localPosition = new Vector3(0, -400, 0);

        yield return new WaitForSeconds(0.2f);
        CHeroVO heroVO = hero;
        PlaySound(2);

		//キャラクター表示
		Camera cmr = GameObject.Find("Charc Camera").camera;
		cmr.enabled = true;
		Transform trnfParent = GameObject.Find("Charc Camera").transform.Find("Charc");
		// Only the first child is removed; DestroyImmediate takes it away at once instead of at
		// the end of the frame.
		if (trnfParent.childCount > 0)
		{
			DestroyImmediate(trnfParent.GetChild(0).gameObject);
		}
		Transform trnfCharc = Instantiate(heroVO.CharacterPrefab, trnfParent.position, trnfParent.rotation) as Transform;
		trnfCharc.parent = trnfParent;
		trnfCharc.GetComponent<Animator>().SetBool("IsReady", true);

		Transform trnfHero = m_trnfRslt.Find("Bg/Result/HeroBg");
		trnfHero.gameObject.SetActive(true);
		// NGUI color tags give "[f7a60a]Lv1[-] name"; the level is always shown as 1.
		trnfHero.Find("Nm").GetComponent<UILabel>().text = string.Format("[{0}]Lv{1}[-] {2}", "f7a60a", 1, heroVO.HeroName);
		trnfHero.Find("Attr").GetComponent<UISprite>().spriteName = "attr_" + heroVO.AttributeType;
		for (int i = 0; i < 7; ++i)
		{
			Transform trnfStar = trnfHero.Find("S" + (i + 1));
			if (i == 0)
			{
				UIAnchor anchor = trnfStar.GetComponent<UIAnchor>();
				// Star S1's anchor shifts left 0.073 per extra star, e.g. MaxEnchant 3 gives
				// -0.146, which moves the start of the row left as more stars are shown.
				anchor.relativeOffset.x = (heroVO.MaxEnchant - 1) * -0.073f;
			}

			// Of the seven objects S1 to S7, the first MaxEnchant are shown.
			if (i < heroVO.MaxEnchant)
			{
				trnfStar.gameObject.SetActive(true);
			}
			else
			{
				trnfStar.gameObject.SetActive(false);
			}
		}

		//ボタン調整
		Transform trnfCloseBtn = trnfReslt.Find("Sprite1/CloseButton");
		Transform trnfSaleBtn = trnfReslt.Find("Sprite1/SaleButton");

		//セールボタン表示調整
		trnfCloseBtn.gameObject.SetActive(true);
		// The sale button is hidden and the close button is moved down to take its place.
		trnfCloseBtn.GetComponent<UIAnchor>().relativeOffset = new Vector2(0f, -0.2f);
		trnfSaleBtn.gameObject.SetActive(false);

		//すぐに閉じれるように調整
		trnfReslt.Find("SpriteClose").GetComponent<BoxCollider>().enabled = true;

		//結果メッセージ表示
		trnfReslt.Find("Sprite1").gameObject.SetActive(true);

		//アラーム
		if (bAlarm)
		{
			Transform trnfAlarm = m_trnfRoot.Find("PanelAlarm");
			trnfAlarm.gameObject.SetActive(true);
			// m_nScene is set to 99 only together with the alarm panel.
			m_nScene = 99;
		}

		m_bEnabled	= true;
	}

    /// <summary>
    /// Chooses the buttons by entry count: 7 shows Set2 with refresh only; 0 resets the open slots
    /// and shows Set2 with the again button; any other count shows Set3. It then stops the chosen
    /// slot's wobble, resets every slot's rotation tweens to a single 0.1 s run and replays them,
    /// and shows the chosen slot's face.
    /// </summary>
    public void ShowSelectCardCharacter()
    {
        m_trnfCardButtonList.Find("Set1").gameObject.SetActive(false);
        m_trnfCardButtonList.Find("Set2").gameObject.SetActive(false);
        m_trnfCardButtonList.Find("Set3").gameObject.SetActive(false);

        if (m_lotteryEntryList.Count == 7)
        {
            m_trnfCardButtonList.Find("Set2").gameObject.SetActive(true);
            m_trnfCardButtonList.Find("Set2/RefreshButton").gameObject.SetActive(true);
            m_trnfCardButtonList.Find("Set2/AgainButton").gameObject.SetActive(false);
        }
        else if (m_lotteryEntryList.Count == 0)
        {
            InitOpenCardSlot();
            m_trnfCardButtonList.Find("Set2").gameObject.SetActive(true);
            m_trnfCardButtonList.Find("Set2/AgainButton").gameObject.SetActive(true);
            m_trnfCardButtonList.Find("Set2/RefreshButton").gameObject.SetActive(false);
        }
        else
        {
            m_trnfCardButtonList.Find("Set3").gameObject.SetActive(true);
        }

        m_trnfRoot.Find("PanelSelectCard/Dim").gameObject.SetActive(true);
        m_trnfRoot.Find("PanelSelectCard/Bg/Label").gameObject.SetActive(true);

        // Disabling the PingPong tween started in SelectOneCard ends the wobble.
        m_trnfCardSlot.Find("CardSlot:" + m_nSelectedSlot).GetComponent<TweenRotation>().enabled = false;
        for (int i = 0; i < 7; i++)
        {
            m_trnfCardSlot.Find("CardSlot:" + (i + 1)).GetComponent<TweenRotation>().duration = 0.1f;
            m_trnfCardSlot.Find("CardSlot:" + (i + 1)).GetComponent<TweenRotation>().style = UITweener.Style.Once;

            m_trnfCardSlotOpen.Find("CardOpen:" + (i + 1)).GetComponent<TweenRotation>().duration = 0.1f;
            m_trnfCardSlotOpen.Find("CardOpen:" + (i + 1)).GetComponent<TweenRotation>().style = UITweener.Style.Once;

            m_trnfCardSlot.Find("CardSlot:" + (i + 1)).GetComponent<TweenRotation>().PlayReverse();
            m_trnfCardSlot.Find("CardSlot:" + (i + 1)).GetComponent<TweenRotation>().Play();

            m_trnfCardSlotOpen.Find("CardOpen:" + (i + 1)).GetComponent<TweenRotation>().PlayReverse();
            m_trnfCardSlotOpen.Find("CardOpen:" + (i + 1)).GetComponent<TweenRotation>().Play();

            m_trnfCardSlotOpen.Find("CardOpen:" + (i + 1)).Find("NotSelectedCard/attr").gameObject.SetActive(true);
        }

        // m_nSelectedSlot must still hold the slot picked in SelectOneCard.
        m_trnfCardSlotOpen.Find("CardOpen:" + m_nSelectedSlot).Find("SelectedCard").gameObject.SetActive(true);
        m_trnfCardSlotOpen.Find("CardOpen:" + m_nSelectedSlot).Find("NotSelectedCard").gameObject.SetActive(false);

        m_trnfRslt.gameObject.SetActive(true);
    }

    public void ReissueHeroLotteryInfo()
    {
        m_nAlertState = 8;
        // Alert state 8 is set before the confirmation is shown.
        Alert("初期化するとデッキが更新され\n新しいリストになります。\n(★6当選率も初期化されます)\n\n初期化しますか？");
    }

    /// <summary>
    /// Closes the alert, checks diamonds against the price of goods 10801 (alert state 6 if short),
    /// hides the buttons and sends the reissue request.
    /// </summary>
    public void ReissueHeroLottery()
    {
        CloseAlert();

        m_trnfRoot.Find("PanelSelectCard/Dim").gameObject.SetActive(false);

        if (CGameProxy.Instance.accountVO.Diamond < CGameProxy.Instance.GetGoods(10801).Price)
        {
            m_nAlertState = 6;
            Alert("ダイヤが不足しているため\n購入できません。\n\nダイヤ購入ページに移動しますか？");
            return;
        }

        m_trnfCardButtonList.Find("Set1").gameObject.SetActive(false);
        m_trnfCardButtonList.Find("Set2").gameObject.SetActive(false);
        m_trnfCardButtonList.Find("Set3").gameObject.SetActive(false);

        //初期化要求
        var command = new ReissueHeroLotteryCommand();

        command.Finished += ReissueHeroLotteryCommand_Finished;

        command.accountNo = CGameProxy.Instance.AccountNo;

        command.Send();

    }

    /// <summary>
    /// On success it clears both lists, takes the new lottery id and copies the new targets. It
    /// then hides every face and attribute and runs SelectAgain; with no entries left, SelectAgain2
    /// treats every slot as not won.
    /// </summary>
    private void ReissueHeroLotteryCommand_Finished(object sender, EventArgs e)
    {
        ReissueHeroLotteryCommand command = (ReissueHeroLotteryCommand)sender;

        if (!command.isAllOK)
        {
            return;
        }

        m_lotteryTargetList.Clear();
        m_lotteryEntryList.Clear();
        ReissueHeroLotteryResponse response = (ReissueHeroLotteryResponse)command.response;
        m_lnLotteryId = response.lotteryId;
        // The cost is taken off locally from the client's goods price, unlike the enter reply,
        // which gives the new balance.
        CGameProxy.Instance.accountVO.Diamond -= (int)CGameProxy.Instance.GetGoods(10801).Price;
        //プールターゲットリスト作成
        for (int i = 0; i < response.targets.Length; i++)
        {
            m_lotteryTargetList.Add(response.targets[i]);
        }

        for (int i = 0; i < 7; i++)
        {
            m_trnfCardSlotOpen.Find("CardOpen:" + (i + 1)).Find("SelectedCard").gameObject.SetActive(false);
            m_trnfCardSlotOpen.Find("CardOpen:" + (i + 1)).Find("NotSelectedCard/attr").gameObject.SetActive(false);
        }
        SelectAgain();
    }

    /// <summary>
    /// Shows the grid, hides the buttons and dim, and turns all fourteen cards back at once with no
    /// delay. It also disables every slot button and lowers the panel depth to -1 so the cards sit
    /// below ShopDetail.
    /// </summary>
    public void CloseSelectCard()
    {
        m_trnfGrid.gameObject.SetActive(true);

        m_trnfCardButtonList.Find("Set1").gameObject.SetActive(false);
        m_trnfCardButtonList.Find("Set2").gameObject.SetActive(false);
        m_trnfCardButtonList.Find("Set3").gameObject.SetActive(false);
        m_trnfRoot.Find("PanelSelectCard/Dim").gameObject.SetActive(false);

        for (int i = 0; i < 7; i++)//スロット閉じる
        {
            m_trnfCardSlot.Find("CardSlot:" + (i + 1)).GetComponent<TweenRotation>().style = UITweener.Style.Once;
            m_trnfCardSlot.Find("CardSlot:" + (i + 1)).GetComponent<TweenRotation>().duration = 0.1f;
            m_trnfCardSlot.Find("CardSlot:" + (i + 1)).GetComponent<TweenRotation>().delay = 0f;

            m_trnfCardSlotOpen.Find("CardOpen:" + (i + 1)).GetComponent<TweenRotation>().style = UITweener.Style.Once;
            m_trnfCardSlotOpen.Find("CardOpen:" + (i + 1)).GetComponent<TweenRotation>().duration = 0.1f;
            m_trnfCardSlotOpen.Find("CardOpen:" + (i + 1)).GetComponent<TweenRotation>().delay = 0f;

            m_trnfCardSlot.Find("CardSlot:" + (i + 1)).GetComponent<TweenRotation>().PlayReverse();
            m_trnfCardSlotOpen.Find("CardOpen:" + (i + 1)).GetComponent<TweenRotation>().PlayReverse();
        }

        for (int i = 0; i < 7; i++)//スロットにタッチできないように
        {
            m_btnCardSlot[i].enabled = false;
        }
        m_trnfRoot.Find("PanelSelectCard").GetComponent<UIPanel>().depth = -1;//カードはShopDetailの下に
    }
}
