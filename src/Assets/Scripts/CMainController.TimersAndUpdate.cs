/*
 * Drives the main screen's timed and interactive UI. Coroutines count down a boosted building's
 * remaining time and load cached images, while Update refreshes weekly reset countdowns, a
 * team-battle entry timer, Escape-key handling, character taps and the free-gift badge. Team
 * switching moves the camera between three stored positions and then redraws that team's heroes
 * and attribute bonuses. The rest opens and closes panels, with m_nScene recording which panel
 * Escape should close; 99 blocks Escape while a scene load, quit prompt or alert is active.
 */
using UnityEngine;
using System;
using System.Globalization;
using System.Text;
using System.Net;
using System.Xml.Linq;
using System.Collections;
using LitJson;

public partial class CMainController : MonoBehaviour {
	/// <summary>
	/// Draws the label once straight away, then once a second while m_bTimer stays true. When the
	/// time reaches zero it greys out the building sprite and calls CloseTooltip. CloseTooltip
	/// clears m_bTimer, so the next check leaves the loop.
	/// </summary>
	private IEnumerator StartUseGoodsRemainTime (UILabel uiLbl, CGuildBdVO bdVO) {
		TimeSpan tm = bdVO.ExprDate - CGameProxy.Instance.CurrentDateTime;
		string sTm = GetTimeFormat(tm);
		if (sTm != "00:00:00") {
			uiLbl.text = string.Format("(残り時間 [FF8A00]{0}[-])", sTm);
		} else {
			m_trnfRoot.Find("PanelWindow/Account/GBd" + bdVO.BuildingCode).GetComponent<UISprite>().spriteName = "bd" + bdVO.BuildingCode + "_off";
			bdVO = null;
			CloseTooltip();
			yield break;
		}
		
		// m_bTimer is only raised after this first wait, so the loop below starts in the running
		// state.
		yield return new WaitForSeconds(1f);
		
		m_bTimer = true;
		
		while(true) {
			if (m_bTimer) {
				yield return new WaitForSeconds(1f);
				
				// m_bTimer is checked again after the wait, so a CloseTooltip call during the
				// second ends the loop without writing to a hidden label.
				if (m_bTimer) {
					tm = bdVO.ExprDate - CGameProxy.Instance.CurrentDateTime;
					sTm = GetTimeFormat(tm);
					
					if (sTm != "00:00:00") {
						uiLbl.text = string.Format("(残り時間 [FF8A00]{0}[-])", sTm);
					} else {
						m_trnfRoot.Find("PanelWindow/Account/GBd" + bdVO.BuildingCode).GetComponent<UISprite>().spriteName = "bd" + bdVO.BuildingCode + "_off";
						bdVO = null;
						CloseTooltip();
					}
				} else {
					break;
				}
			} else {
				break;
			}
		}
	}
	
	/// <summary>
	/// Folds whole days into the hour field so long spans stay readable. For example, 1 day 2 h 3 m
	/// 4 s gives 26 + ":03:04" as "26:03:04". Any negative span returns "00:00:00", and callers
	/// treat that string as expired. A span under one second also formats as "00:00:00".
	/// </summary>
	private string GetTimeFormat (TimeSpan tm) {
		if (tm.TotalSeconds >= 0) {
			int nTempHour = tm.Days * 24;
			
			return (tm.Hours + nTempHour).ToString("0#") + ":" + tm.Minutes.ToString("0#") + ":" + tm.Seconds.ToString("0#");
		} else {
			return "00:00:00";
		}
	}
	
	/// <summary>
	/// Clearing both flags stops any running countdown coroutine at its next flag check, as well as
	/// hiding the tooltip panel.
	/// </summary>
	public void CloseTooltip () {
		Transform trnf = m_trnfRoot.Find("PanelWindow/Account/UseDes");
		m_bTimer = false;
		m_bTimer2 = false;
		trnf.gameObject.SetActive(false);
	}
	
	/// <summary>
	/// Only Use35 is reset to off before the loop. Each owned goods entry then switches its "Use" +
	/// GoodsNo sprite on. Buildings 3 and 4 light up only when the record exists and its
	/// ExpiredDate is non-empty.
	/// </summary>
	private void UseGoodsUpdateHandler () {
		Transform trnfTemp = m_trnfRoot.Find("PanelWindow/Account");
		trnfTemp.Find("Use35").GetComponent<UISprite>().spriteName = "use35_off";
		for (int i = 0; i < CGameProxy.Instance.UseGoodsList.Count; i++) {
			trnfTemp.Find("Use" + CGameProxy.Instance.UseGoodsList[i].GoodsNo).GetComponent<UISprite>().spriteName = "use" + CGameProxy.Instance.UseGoodsList[i].GoodsNo;
		}
		
		if (CGameProxy.Instance.FixMonth != null) {
			trnfTemp.Find("Use60").GetComponent<UISprite>().spriteName = "use_60";
		} else {
			trnfTemp.Find("Use60").GetComponent<UISprite>().spriteName = "use_60_off";
		}
		
		if (CGameProxy.Instance.Building3 != null) {
			if (CGameProxy.Instance.Building3.ExpiredDate != string.Empty) {
				trnfTemp.Find("GBd3").GetComponent<UISprite>().spriteName = "bd3";
			} else {
				trnfTemp.Find("GBd3").GetComponent<UISprite>().spriteName = "bd3_off";
			}
		} else {
			trnfTemp.Find("GBd3").GetComponent<UISprite>().spriteName = "bd3_off";
		}
		
		if (CGameProxy.Instance.Building4 != null) {
			if (CGameProxy.Instance.Building4.ExpiredDate != string.Empty) {
				trnfTemp.Find("GBd4").GetComponent<UISprite>().spriteName = "bd4";
			} else {
				trnfTemp.Find("GBd4").GetComponent<UISprite>().spriteName = "bd4_off";
			}
		} else {
			trnfTemp.Find("GBd4").GetComponent<UISprite>().spriteName = "bd4_off";
		}
		
		CloseTooltip();
	}
	
	/// <summary>
	/// Steps the team index forward, wrapping from 2 to 0, and tweens the camera from the old
	/// slot's stored position to the new one. Hero, attribute and percent widgets are hidden first,
	/// and ChangeTeamTweenFinish then redraws them without waiting for the tween.
	/// </summary>
	public void ChangeTeamRight () {
		Transform trnfTemp = m_trnfRoot.Find("PanelWindow");
		for (int i = 0; i < 3; i++) {
			Transform trnfTemp01 = trnfTemp.Find("Charc" + (i + 1));
			trnfTemp01.gameObject.SetActive(false);
		}

		TweenAlpha ta1 = trnfTemp.Find("Attr").GetComponent<TweenAlpha>();
		ta1.enabled = false;
		trnfTemp.Find("Attr").gameObject.SetActive(false);
		
		TweenAlpha ta = trnfTemp.Find("Per").GetComponent<TweenAlpha>();
		ta.enabled = false;
		trnfTemp.Find("Per").gameObject.SetActive(false);
		
		TweenPosition tp = Camera.main.transform.GetComponent<TweenPosition>();
		tp.from = m_v3PosCam[m_nTeamIdx];
		m_nTeamIdx++;
		if (m_nTeamIdx > 2) {
			m_nTeamIdx = 0;
		}
		tp.to = m_v3PosCam[m_nTeamIdx];
		
		tp.ResetToBeginning();
		tp.enabled = true;
		
		trnfTemp.Find("NoDeck").gameObject.SetActive(false);
		
		// 여기 뿌려줘야됨
		ChangeTeamTweenFinish();
	}
	
	/// <summary>
	/// Mirror of ChangeTeamRight that steps backward, wrapping from 0 to 2.
	/// </summary>
	public void ChangeTeamLeft () {
		Transform trnfTemp = m_trnfRoot.Find("PanelWindow");
		for (int i = 0; i < 3; i++) {
			Transform trnfTemp01 = trnfTemp.Find("Charc" + (i + 1));
			trnfTemp01.gameObject.SetActive(false);
		}
		
		TweenAlpha ta1 = trnfTemp.Find("Attr").GetComponent<TweenAlpha>();
		ta1.enabled = false;
		trnfTemp.Find("Attr").gameObject.SetActive(false);
		
		TweenAlpha ta = trnfTemp.Find("Per").GetComponent<TweenAlpha>();
		ta.enabled = false;
		trnfTemp.Find("Per").gameObject.SetActive(false);
		
		TweenPosition tp = Camera.main.transform.GetComponent<TweenPosition>();
		tp.from = m_v3PosCam[m_nTeamIdx];
		m_nTeamIdx--;
		if (m_nTeamIdx < 0) {
			m_nTeamIdx = 2;
		}
		tp.to = m_v3PosCam[m_nTeamIdx];
		
		tp.ResetToBeginning();
		tp.enabled = true;
		
		trnfTemp.Find("NoDeck").gameObject.SetActive(false);
		
		// 여기 뿌려줘야됨
		ChangeTeamTweenFinish();
	}
	
	/// <summary>
	/// Saves the active team and redraws three slots. A null hero hides that slot's widgets and
	/// counts as empty. NoDeck appears only when all three slots are null.
	/// </summary>
	public void ChangeTeamTweenFinish () {
		CGameProxy.Instance.UpdActiveTeam(m_nTeamIdx);
		CHeroVO[] vo = CGameProxy.Instance.GetTeamList(m_nTeamIdx);
		
		Transform trnfTemp = m_trnfRoot.Find("PanelWindow");
		int nEmptyCnt = 0;
		for (int i = 0; i < 3; i++) {
			Transform trnfTemp01 = trnfTemp.Find("Charc" + (i + 1));
			Transform trnfTemp02 = trnfTemp.Find("Team" + (i + 1));
			
			// Exactly one of the three deck tabs shows "deck_on": the one matching m_nTeamIdx.
			if (m_nTeamIdx == i) trnfTemp02.GetComponent<UISprite>().spriteName = "deck_on";
			else trnfTemp02.GetComponent<UISprite>().spriteName = "deck_off";
			
			if (vo[i] != null) {
				trnfTemp01.gameObject.SetActive(true);
				TweenAlpha taCharc = trnfTemp01.GetComponent<TweenAlpha>();
				taCharc.ResetToBeginning();
				taCharc.enabled = true;
				
				trnfTemp01.Find("Lvl").GetComponent<UILabel>().text = "Lv" + vo[i].Level;
				trnfTemp01.Find("Nm").GetComponent<UILabel>().text = vo[i].HeroName;
				for (int j = 0; j < 7; j++) {
					Transform trnfTemp03 = trnfTemp01.Find("S" + (j + 1));
					if (j == 0) {
						UIAnchor ua = trnfTemp03.GetComponent<UIAnchor>();
						// Shifts the first star left by 0.336 for each star beyond the first so
						// the row stays centred. For example, MaxEnchant 5 gives an offset of
						// -1.344.
						ua.relativeOffset.x = ((vo[i].MaxEnchant - 1) * 0.336f) * -1;
					}
					
					// Of the seven star slots, those below MaxEnchant are shown, and those below
					// Enchant use the filled icon. For example, Enchant 3 with MaxEnchant 5 shows
					// 3 filled stars, 2 empty stars and 2 hidden slots.
					if (j < vo[i].MaxEnchant) {
						trnfTemp03.gameObject.SetActive(true);
						UISprite uis = trnfTemp03.GetComponent<UISprite>();
						if (j < vo[i].Enchant) uis.spriteName = "ico_star";
						else uis.spriteName = "ico_star_bg";
					} else {
						trnfTemp03.gameObject.SetActive(false);
					}
				}
				
				trnfTemp.Find("Attr/Attr" + (i + 1)).GetComponent<UISprite>().spriteName = "attr_" + vo[i].AttributeType;
				trnfTemp.Find("Attr/Attr" + (i + 1)).gameObject.SetActive(true);
				
				// 특성 체크
				int nPlus = 0;
				// Compares this hero with the other two slots, (i+1)%3 and (i+2)%3. A matching
				// attribute adds 5. A neighbour whose attribute equals (own + 4) % 5 adds 10. For
				// example, own 2 with neighbours 2 and 1 gives 5 + 10 = 15%.
				for (int j = 0; j < 2; j++) {
					int nRev = (i + (j + 1)) % 3;
					if (vo[nRev] != null) {
						int nAttrCam = (vo[i].AttributeType + 4) % 5;
						if (vo[i].AttributeType == vo[nRev].AttributeType) {
							nPlus += 5;
						} else if (nAttrCam == vo[nRev].AttributeType) {
							nPlus += 10;
						}
					}
				}
				
				// AttributeColor is used as the format string, and the percent text fills its {0}
				// slot.
				trnfTemp.Find("Per/Per" + (i + 1)).GetComponent<UILabel>().text = string.Format(vo[i].AttributeColor, nPlus + "%");
				trnfTemp.Find("Per/Per" + (i + 1)).gameObject.SetActive(true);
			} else {
				trnfTemp01.gameObject.SetActive(false);
				nEmptyCnt++;
				trnfTemp.Find("Per/Per" + (i + 1)).gameObject.SetActive(false);
				trnfTemp.Find("Attr/Attr" + (i + 1)).gameObject.SetActive(false);
			}
		}
		
		if (nEmptyCnt == 3) {
			trnfTemp.Find("NoDeck").gameObject.SetActive(true);
		}
		
		trnfTemp.Find("Attr").gameObject.SetActive(true);
		TweenAlpha ta1 = trnfTemp.Find("Attr").GetComponent<TweenAlpha>();
		// Both groups fade over 2 seconds, but Attr starts at alpha 1 and Per at 0, so they begin
		// from opposite ends.
		ta1.duration = 2f;
		ta1.value = 1f;
		ta1.ResetToBeginning();
		ta1.PlayForward();
		ta1.enabled = true;
		
		trnfTemp.Find("Per").gameObject.SetActive(true);
		TweenAlpha ta = trnfTemp.Find("Per").GetComponent<TweenAlpha>();
		ta.duration = 2f;
		ta.value = 0f;
		ta.ResetToBeginning();
		ta.PlayForward();
		ta.enabled = true;
	}
	
	/// <summary>
	/// Reads the tweener that raised the event and picks the next play direction from its current
	/// alpha. TweenAlpha2Handler uses the opposite comparison.
	/// </summary>
	public void TweenAlpha1Handler () {
		TweenAlpha ta = (TweenAlpha)UITweener.current;
		if (ta.value < 0.5f) {
			ta.PlayReverse();	
		} else {
			ta.PlayForward();
		}
	}
	
	public void TweenAlpha2Handler () {
		TweenAlpha ta = (TweenAlpha)UITweener.current;
		if (ta.value > 0.5f) {
			ta.PlayReverse();	
		} else {
			ta.PlayForward();
		}
	}
	
	/// <summary>
	/// A count of zero hides the mission badge instead of showing "0".
	/// </summary>
	private void GetAccountAchieveRewardsCountFinishHandler (int nCnt) {
		Transform trnfTemp = m_trnfRoot.Find("SMenu/Sprite/Mission/Cnt");
		if (nCnt == 0) {
			trnfTemp.gameObject.SetActive(false);
		} else {
			trnfTemp.Find("Label").GetComponent<UILabel>().text = nCnt.ToString();
			trnfTemp.gameObject.SetActive(true);
		}
	}
	
	/// <summary>
	/// Uses the last path segment of the URL as the cache file name in the temporary cache folder.
	/// For example, a URL ending "/icons/hero.png" is cached as "hero.png". If the local read
	/// fails, the file is downloaded, written and read back from disk. If the download fails, the
	/// coroutine stops and the texture is left unchanged.
	/// </summary>
	private IEnumerator LoadImage (UITexture uiTexure, string sUrl) {
		string[] sArrImg = sUrl.Split('/');
		WWW bmp = new WWW("file://" + Application.temporaryCachePath + "/" + sArrImg[sArrImg.Length - 1]);

		yield return bmp;
		
		if (bmp.error != null) {
			WWW dl = new WWW(sUrl);
			yield return dl;
			if (dl.error != null) yield break;
			System.IO.File.WriteAllBytes(Application.temporaryCachePath + "/" + sArrImg[sArrImg.Length - 1], dl.bytes);
			
			bmp = new WWW("file://" + Application.temporaryCachePath + "/" + sArrImg[sArrImg.Length - 1]);

			yield return bmp;
		}
		
		uiTexure.mainTexture = bmp.texture;
	}

	void Update () {
		if (m_bRemTime) {
			DateTime dt;
			// Targets the next Sunday at 18:00, with DayOfWeek running from Sunday = 0 to Saturday
			// = 6. On a Sunday before 18:00 today is used. From 18:00 on Sunday, 7 days are added.
			// On other days, 7 minus the day number is added; for example, Wednesday (3) adds 4.
			if (CGameProxy.Instance.CurrentDateTime.DayOfWeek == DayOfWeek.Sunday) {
				if (CGameProxy.Instance.CurrentDateTime.Hour < 18) {
					dt = CGameProxy.Instance.CurrentDateTime.AddDays(0);
				} else {
					dt = CGameProxy.Instance.CurrentDateTime.AddDays(7 - Convert.ToInt32((int)CGameProxy.Instance.CurrentDateTime.DayOfWeek));
				}
			} else {
				dt = CGameProxy.Instance.CurrentDateTime.AddDays(7 - Convert.ToInt32((int)CGameProxy.Instance.CurrentDateTime.DayOfWeek));
			}
			
			DateTime dt1 = new DateTime(dt.Year, dt.Month, dt.Day, 18, 0, 0);
			string sRemTime = GetRemainTime(CGameProxy.Instance.CurrentDateTime, dt1);
			
			m_lblRemTime.text = string.Format("ランキング初期化まで{0}", sRemTime);
		}
		
		if (m_bRemTpvpAppTime) {
			// Runs only while the entry count is below the cap of 10, and turns itself off once
			// the count reaches 10.
			if (CGameProxy.Instance.TeamBtlAppCount != 10) {
				// TimeSpan.ToString gives "hh:mm:ss" with optional fractions. The minute field is
				// taken from 29 and the seconds field from 60. For example, "00:12:30.5" gives
				// nMin 17 and nSec 30, displayed as "17 : 30".
				string sTime = (Convert.ToDateTime(m_sTPvpTime) - CGameProxy.Instance.CurrentDateTime).ToString();
				
				int nMin = 29 - int.Parse(sTime.Split(':')[1]);
				int nSec = 60 - (int)(float.Parse(sTime.Split(':')[2], CultureInfo.InvariantCulture));
				m_lblRemTPvpTime.text = nMin + " : " + nSec.ToString("0#").ToString();
				
				// Once nMin goes negative, one entry is added, the count label is refreshed, and
				// the stored time moves 30 minutes later so the next cycle starts.
				if (nMin < 0) {
					CGameProxy.Instance.TeamBtlAppCount++;
					Transform trnfAccount = m_trnfTeamBtl.Find("Bg/Sprite");
					Transform trnfBtl = trnfAccount.Find("TabSprite1");
					Transform trnfSprite = trnfBtl.Find("Sprite");
					trnfSprite.Find("LabelLarge1").GetComponent<UILabel>().text = CGameProxy.Instance.TeamBtlAppCount.ToString() + " / 10";
					
					m_sTPvpTime = Convert.ToDateTime(m_sTPvpTime).AddMinutes(30d).ToString();
				}
			} else {
				m_bRemTpvpAppTime = false;
			}
		}

		// Same next-Sunday 18:00 target as the ranking countdown above, written to the team-battle
		// label.
		if (m_bRemTPvpTime) {
			DateTime dt;
			if (CGameProxy.Instance.CurrentDateTime.DayOfWeek == DayOfWeek.Sunday) {
				if (CGameProxy.Instance.CurrentDateTime.Hour < 18) {
					dt = CGameProxy.Instance.CurrentDateTime.AddDays(0);
				} else {
					dt = CGameProxy.Instance.CurrentDateTime.AddDays(7 - Convert.ToInt32((int)CGameProxy.Instance.CurrentDateTime.DayOfWeek));
				}
			} else {
				dt = CGameProxy.Instance.CurrentDateTime.AddDays(7 - Convert.ToInt32((int)CGameProxy.Instance.CurrentDateTime.DayOfWeek));
			}
			
			DateTime dt1 = new DateTime(dt.Year, dt.Month, dt.Day, 18, 0, 0);
			string sRemTime = GetRemainTime(CGameProxy.Instance.CurrentDateTime, dt1);
			
			m_lbRemTpvp.text = string.Format("チームバトル初期化まで{0}", sRemTime);
		}
		
		// Escape closes whichever panel m_nScene names. Values with no branch, including 99, make
		// Escape do nothing.
		if (Input.GetKeyDown(KeyCode.Escape)) {
			// 게임을 종료하고 게임 종료버튼 팝업창을 띄운다.
			if (m_nScene == 0) {
				DisplayApplicationQuit();
			} else if (m_nScene == 1) {
				CloseChangeNickname();
			} else if (m_nScene == 2) {
				CloseSettings();
			} else if (m_nScene == 3) {
				CloseFreeBattle();
			} else if (m_nScene == 4) {
				CloseKeyReward();
			} else if (m_nScene == 5) {
				CloseActiveSkill();
			} else if (m_nScene == 6) {
				CloseTutorial();
			} else if (m_nScene == 7) {
				CloseConfirmTeam();
			} else if (m_nScene == 11) {
				CloseChat();
			} else if (m_nScene == 12) {
				CloseChannel();
			} else if (m_nScene == 13) {
				CloseBattlePopup();
			} else if (m_nScene == 14) {
				CloseAreaPvp();
			} else if (m_nScene == 15) {
				CloseHeroInfo();
			} else if (m_nScene == 16) {
				CloseAttend();
			} else if (m_nScene == 17) {
				CloseActiveSkillConfirm();
			} else if (m_nScene == 18) {
				CloseTeamPopup();
			} else if (m_nScene == 19) {
				CloseTPvpConfirm();
            } else if (m_nScene == 90) {
                CloseHelp();
            }
		}

		// UICamera.hoveredObject == null은 UI에서 사용이 없는 상태
		if (UICamera.hoveredObject == null && Input.GetMouseButtonUp(0)) {
			// 캐릭터를 터치했을 때
			Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);		
			RaycastHit hit;		
			// Only hits within 100 units on objects tagged "Character" start the touch animation.
			if (Physics.Raycast(ray, out hit, 100)) {
				if (hit.collider.tag == "Character") {
					m_trnfSel = hit.collider.transform;
					StartCoroutine("PlayOneShot");
				}
			}
		}
		
		// The free-gift badge is updated only once the Tutorial flag reads "Y".
		if (CGameProxy.Instance.Tutorial == "Y") {
			Transform trnf = m_trnfRoot.Find("SMenu/Sprite/Shop/Free");
			if (CGameProxy.Instance.m_bFreeGift) trnf.gameObject.SetActive(true);
			else trnf.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Holds IsTouch true for a single frame so the Animator sees a one-shot trigger.
	/// </summary>
	public IEnumerator PlayOneShot () {
		m_ani = m_trnfSel.GetComponent<Animator>();
		
		m_ani.SetBool("IsTouch", true);
		yield return null;
		m_ani.SetBool("IsTouch", false);
	}

	/// <summary>
	/// Setting m_nScene to 99 before the async load keeps Escape from acting on panels while the
	/// scene changes. The other Go methods do the same and also record "main" as the previous
	/// scene.
	/// </summary>
	public void GoDungeon () {
		m_nScene = 99;
		
		CloseBattlePopup();
		CGameProxy.Instance.ExeLoadLevelAsync("areamap");
	}
	
	public void GoTeam () {
		m_nScene = 99;
		CGameProxy.Instance.PreviousSceneName = "main";
		CGameProxy.Instance.ExeLoadLevelAsync("team");
	}
	
	public void GoShop () {
		m_nScene = 99;
		CGameProxy.Instance.PreviousSceneName = "main";
		CGameProxy.Instance.ExeLoadLevelAsync("shop");
	}
	
	public void GoPost () {
		m_nScene = 99;
		CGameProxy.Instance.PreviousSceneName = "main";
		CGameProxy.Instance.ExeLoadLevelAsync("post");
	}
	
	public void GoIllust () {
		m_nScene = 99;
		CGameProxy.Instance.PreviousSceneName = "main";
		CGameProxy.Instance.ExeLoadLevelAsync("illu");
	}
	
	public void GoJewel () {
		m_nScene = 99;
		CGameProxy.Instance.PreviousSceneName = "main";
		CGameProxy.Instance.ExeLoadLevelAsync("jewel");
	}
	
	public void GoFriends () {
		m_nScene = 99;
		CGameProxy.Instance.PreviousSceneName = "main";
		CGameProxy.Instance.ExeLoadLevelAsync("friend");
	}

	public void GoAchieve () {
		m_nScene = 99;
		CGameProxy.Instance.PreviousSceneName = "main";
		CGameProxy.Instance.ExeLoadLevelAsync("achieve");		
	}
	
	/// <summary>
	/// Flips the open flag. Only children that are currently inactive are activated, and only when
	/// opening. Every child's alpha and position tweens are then enabled.
	/// </summary>
	public void MenuControl () {
		GameObject temp = GameObject.Find("UI Root/Footer/BtnSubMenuBox");
		int nChild = temp.transform.childCount;
		
		if (!m_bMenuOpen) {
			m_bMenuOpen = true;
		} else {
			m_bMenuOpen = false;
		}
		
		for (int i = 0; i < nChild; i++) {
			if (temp.transform.GetChild(i).gameObject.activeSelf == false) {
				temp.transform.GetChild(i).gameObject.SetActive(m_bMenuOpen);
			}
			temp.transform.GetChild(i).GetComponent<TweenAlpha>().enabled = true;
			temp.transform.GetChild(i).GetComponent<TweenPosition>().enabled = true;
		}
	}
	
	/// <summary>
	/// Swaps each child's alpha from and to values, plus the x and y of its position tween (z is
	/// left alone). This makes the next MenuControl play in the opposite direction.
	/// </summary>
	public void MenuControlFinish () {
		GameObject temp = GameObject.Find("UI Root/Footer/BtnSubMenuBox");
		int nChild = temp.transform.childCount;
		float fTempX = 0, fTempY = 0, fTempAlpha = 0;
		for (int i = 0; i < nChild; i++) {
			fTempAlpha = temp.transform.GetChild(i).GetComponent<TweenAlpha>().from;
			temp.transform.GetChild(i).GetComponent<TweenAlpha>().from = temp.transform.GetChild(i).GetComponent<TweenAlpha>().to;
			temp.transform.GetChild(i).GetComponent<TweenAlpha>().to = fTempAlpha;
			
			fTempX = temp.transform.GetChild(i).GetComponent<TweenPosition>().from.x;
			fTempY = temp.transform.GetChild(i).GetComponent<TweenPosition>().from.y;
			temp.transform.GetChild(i).GetComponent<TweenPosition>().from.x = temp.transform.GetChild(i).GetComponent<TweenPosition>().to.x;
			temp.transform.GetChild(i).GetComponent<TweenPosition>().from.y = temp.transform.GetChild(i).GetComponent<TweenPosition>().to.y;
			temp.transform.GetChild(i).GetComponent<TweenPosition>().to.x = fTempX;
			temp.transform.GetChild(i).GetComponent<TweenPosition>().to.y = fTempY;
		}
	}
	
	// 닉네임변경창
	public void CloseChangeNickname () {
		// Plays the open tweens in reverse and sets m_nScene back to 0. The panel itself is handed
		// to StartClosePanel.
		m_trnfRoot.Find("PanelBg").gameObject.SetActive(false);
		Transform trnfTemp = m_trnfRoot.Find("PanelNickname");
		
		TweenScale ts = trnfTemp.GetComponent<TweenScale>();
		ts.PlayReverse();
		ts.enabled = true;
		
		TweenAlpha ta = trnfTemp.GetComponent<TweenAlpha>();
		ta.PlayReverse();
		ta.enabled = true;
		
		m_nScene = 0;

		StartCoroutine("StartClosePanel", trnfTemp);
	}

	public void ChangeNickname () {
		UIInput uiInput = m_trnfRoot.Find("PanelNickname/Input").GetComponent<UIInput>();
		byte[] buf = System.Text.Encoding.Default.GetBytes(uiInput.value);

		// Names shorter than 2 characters are rejected locally before any request.
		if (uiInput.value.Length < 2) {
			DisplayErrorMessage("名前は2～14文字で設定してください");
			return;
		}

		// Subscribes before sending; the handler unsubscribes itself so each request is answered
		// once.
		CGameProxy.Instance.ChangeNicknameFinish += new CGameProxy.ChangeNicknameFinishDelegate(ChangeNicknameFinishHandler);
		CGameProxy.Instance.ChangeNickname(uiInput.value.Trim());
	}

	private void ChangeNicknameFinishHandler (int nRet) {
		CGameProxy.Instance.ChangeNicknameFinish -= new CGameProxy.ChangeNicknameFinishDelegate(ChangeNicknameFinishHandler);
		
		// A code of 0 means success. The label is updated from the proxy's Nickname, and the
		// trimmed input is sent to Mobblo before the panel closes. Code -5555 shows the length
		// message. Other codes leave the panel open with no message.
		if (nRet == 0) {
			Transform trnfTemp = m_trnfRoot.Find("PanelWindow/Account");
			UILabel uiLabel = trnfTemp.Find("Nickname").GetComponent<UILabel>();
			
			uiLabel.text = CGameProxy.Instance.Nickname;

			UIInput uiInput = m_trnfRoot.Find("PanelNickname/Input").GetComponent<UIInput>();

			// The "obj" and "method" params name this controller and the handler method expected
			// to receive the reply.
			CGameProxy.Instance.Mobblo.Params("obj", "MainController");
			CGameProxy.Instance.Mobblo.Params("method", "UpdGameUserNickNameHandler");
			CGameProxy.Instance.Mobblo.Params("data", uiInput.value.Trim());
			CGameProxy.Instance.Mobblo.UpdGameUserNickName();
			
			CloseChangeNickname();
		} else if (nRet == -5555) {
			DisplayErrorMessage("名前は2～14文字で設定してください");
		}
	}
	
	private void DisplayErrorMessage (string sMsg) {
		UILabel uiLabel = m_trnfRoot.Find("PanelNickname/ErrMsg").GetComponent<UILabel>();
		uiLabel.text = sMsg;
	}
	
	public void MobbloShow () {
		// 모블로를 띄운다.
		CGameProxy.Instance.Mobblo.Params("obj", "MainController");
		CGameProxy.Instance.Mobblo.Params("method", "MobbloHide");
		CGameProxy.Instance.Mobblo.ShowMobblo();
	}
	
	public void MobbloHide (string sKey) {
		CGameProxy.Instance.Mobblo.Params("key", sKey);
	}
	
	public void MobbloLogout () {
		CGameProxy.Instance.Mobblo.Params("obj", "MainController");
		CGameProxy.Instance.Mobblo.Params("method", "MobbloLogoutHandler");
		CGameProxy.Instance.Mobblo.Logout();
	}
	
	public void MobbloLogoutHandler (string sResult) {
		CGameProxy.Instance.ReStartAfterLogout();
	}
	
	private void DisplayApplicationQuit () {
		// The current scene is saved so Close can restore it. Meanwhile 99 disables Escape while
		// the quit prompt is up.
		m_nOldSceneNo = m_nScene;
		m_nScene = 99;
		m_trnfRoot.Find("PanelQuit").gameObject.SetActive(true);
	}
	
	public void Quit () {
		Application.Quit();
	}
	
	public void Close () {
		m_nScene = m_nOldSceneNo;
		m_trnfRoot.Find("PanelQuit").gameObject.SetActive(false);		
	}
	
	public void Alert (string sMsg) {
		// Uses the same save and restore of m_nScene as the quit prompt; CloseAlert puts the saved
		// value back.
		m_nOldSceneNo = m_nScene;
		m_nScene = 99;
		Transform trnfTemp = m_trnfRoot.Find("PanelAlert");
		trnfTemp.gameObject.SetActive(true);
		
		UILabel uiLabel = trnfTemp.Find("Bg/Sprite/Label").GetComponent<UILabel>();
		uiLabel.text = sMsg;
	}
	
	public void CloseAlert () {
		Transform trnfTemp = m_trnfRoot.Find("PanelAlert");
		trnfTemp.gameObject.SetActive(false);
		m_nScene = m_nOldSceneNo;
	}

	public void OpenSettings () {
		Transform trnfTemp = m_trnfRoot.Find("PanelSettings");
		trnfTemp.gameObject.SetActive(true);
		
		TweenScale ts = trnfTemp.GetComponent<TweenScale>();
		ts.PlayForward();
		ts.enabled = true;
		
		TweenAlpha ta = trnfTemp.GetComponent<TweenAlpha>();
		ta.PlayForward();
		ta.enabled = true;
		
		Transform trnfBg = m_trnfRoot.Find("PanelSettings/Bg/Sprite");
		UIToggle toggleOn = trnfBg.Find("BGM/ToggleOn").GetComponent<UIToggle>();
		UIToggle toggleOff = trnfBg.Find("BGM/ToggleOff").GetComponent<UIToggle>();
		
		// Handlers are removed before the stored setting is applied and re-added after. This way,
		// setting a toggle's value from saved state does not run ChangeBGM, ChangeSND or
		// ChangeNoti.
		EventDelegate.Remove(toggleOn.onChange, ChangeBGM);
		EventDelegate.Remove(toggleOff.onChange, ChangeBGM);
		
		if (CGameProxy.Instance.BGM == "Y") {
			toggleOn.value = true;
		} else {
			toggleOff.value = true;
		}
		
		EventDelegate.Add(toggleOn.onChange, ChangeBGM);
		EventDelegate.Add(toggleOff.onChange, ChangeBGM);
		
		toggleOn = trnfBg.Find("SND/ToggleOn").GetComponent<UIToggle>();
		toggleOff = trnfBg.Find("SND/ToggleOff").GetComponent<UIToggle>();
		
		EventDelegate.Remove(toggleOn.onChange, ChangeSND);
		EventDelegate.Remove(toggleOff.onChange, ChangeSND);
		
		if (CGameProxy.Instance.SOUND == "Y") {
			toggleOn.value = true;
		} else {
			toggleOff.value = true;
		}
		
		EventDelegate.Add(toggleOn.onChange, ChangeSND);
		EventDelegate.Add(toggleOff.onChange, ChangeSND);
		
		toggleOn = trnfBg.Find("PUSH/ToggleOn").GetComponent<UIToggle>();
		toggleOff = trnfBg.Find("PUSH/ToggleOff").GetComponent<UIToggle>();
		EventDelegate.Remove(toggleOn.onChange, ChangeNoti);
		EventDelegate.Remove(toggleOff.onChange, ChangeNoti);
		
		// With no cached NotiState, the setting is requested from Mobblo and the PUSH toggles stay
		// unset here. The handler then fills them and caches the value in PlayerPrefs for later
		// openings.
		if (PlayerPrefs.GetString("NotiState") == string.Empty) {
			CGameProxy.Instance.Mobblo.Params("obj", "GameController");
			CGameProxy.Instance.Mobblo.Params("method", "GetGameUserNotiInfoHandler");
			CGameProxy.Instance.Mobblo.Invoke("GetGameUserNotiInfo");
		} else if (PlayerPrefs.GetString("NotiState") == "N") {
			toggleOff.value = true;
		} else {
			toggleOn.value = true;
		}
		
		EventDelegate.Add(toggleOn.onChange, ChangeNoti);
		EventDelegate.Add(toggleOff.onChange, ChangeNoti);
		
		m_nScene = 2;
	}
	
	/// <summary>
	/// Any result other than "1" falls back to "N". On success the flag is read from the first data
	/// row's noti_rcv_yn field.
	/// </summary>
	private void GetGameUserNotiInfoHandler (string sRslt) {
		JsonData json = JsonMapper.ToObject<JsonData>(sRslt);
		string sResult = json["result"].ToString();
		JsonData jData = json["data"];
		string sState = "N";
		if (sResult == "1") {
			sState = jData[0]["noti_rcv_yn"].ToString();
		}
		
		Transform trnfBg = m_trnfRoot.Find("PanelSettings/Bg/Sprite");
		UIToggle toggleOn = trnfBg.Find("PUSH/ToggleOn").GetComponent<UIToggle>();
		UIToggle toggleOff = trnfBg.Find("PUSH/ToggleOff").GetComponent<UIToggle>();
		
		PlayerPrefs.SetString("NotiState", sState);
		
		if (sState == "N") {
			toggleOff.value = true;
		} else {
			toggleOn.value = true;
		}
	}
}
