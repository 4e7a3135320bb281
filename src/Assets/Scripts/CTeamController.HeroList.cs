/*
 * Drives the party screen's hero list and hero popups. Update reads mouse and touch input each
 * frame, and m_nScene picks the mode: at 0 a tap on a 3D character opens the info popup, at 1 a
 * drag spins the shown model, and 7 is set while the detail panel is open. OpenHeroPopup stores
 * the chosen hero in m_heroVO and spawns its model under the "Charc Camera" object, and the
 * tooltip, detail and close methods read that field and model, so they rely on it having run
 * first. Exchange and withdraw subscribe RefreshAll to ExchangeHeroesFinish, and RefreshAll
 * unsubscribes, re-sorts and resets the selection to -1 and the mode to 0.
 */
using UnityEngine;

/// <summary>
/// 파티 UI 컨트롤
/// </summary>
public partial class CTeamController : MonoBehaviour
{
	//
	// 함수
	//

	/// <summary>
	/// @brief
	/// 프레임
	/// </summary>
	private void Update ()
	{
		//
		// 보유 별 표시
		//

		if (null != m_uiSprtEnchStar)
		{
			// The timer only advances while the star sprite exists, and DisplayStar reads it to
			// pick the blink frame.
			m_fSec += Time.deltaTime;
			
			DisplayStar();
		}

		//
		// 터치(드래그)
		//

		if (m_nScene == 0)
		{
			// 어디 객체를 터치했는가?
			if (Input.GetMouseButtonUp(0))
			{
				// Release half of the tap: the popup opens only if the press began on a character
				// (m_isMouseDown set in the press branch below) and the release also lands on one.
				Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
				RaycastHit hit;
				
				if (Physics.Raycast(ray, out hit, 100f))
				{
					// 팝업창 등의 UI가 위에 있는 경우는 무시한다.
					if (null != UICamera.hoveredObject) {
						// UI under the pointer cancels the pending tap, so a later release over
						// the 3D scene cannot open the popup.
						m_isMouseDown = false;
						return;
					}
				
					// 캐릭터 터치
					if ((hit.collider.tag == "Character") && m_isMouseDown)
					{
						// Cleared before opening the popup so one press opens it only once.
						m_isMouseDown = false;
						m_trnfSel = hit.collider.transform;

						// 캐릭터 정보창 보기
						m_nSelHeroNo = int.Parse(m_trnfSel.name.Split(':')[1]);

						// true tells OpenHeroPopup that a party model was tapped, so it shows the
						// Reorder and Withdraw buttons without checking the active team.
						OpenHeroPopup(true);
					}
				}

				// Reached on every release that was not swallowed by UI, including a raycast miss,
				// so a press never carries over to a later release.
				m_isMouseDown = false;
			}
			// 캐릭터가 아닌 빈 공간을 터치하면 마우스 다운 리셋
			else if (Input.GetMouseButtonDown(0))
			{
				// Press half of the tap: it only records whether the press hit a Character-tagged
				// collider within 100 units.
				Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
				RaycastHit hit;
				
				if (Physics.Raycast(ray, out hit, 100f))
				{
					// 팝업창 등의 UI가 위에 있는 경우는 무시한다.
					if (null != UICamera.hoveredObject) {
						return;
					}
				
					// 캐릭터 터치
					if (hit.collider.tag == "Character")
					{
						// Read by the release branch above; a press on empty space leaves the flag
						// as it was.
						m_isMouseDown = true;
					}
				}
			}
		}

		// 캐릭터 정보창이 켜 있을 때 캐릭터 회전
		if (m_nScene == 1)
		{
			// Mode 1 rotates the model shown in the info popup, which OpenHeroPopup placed as the
			// first child of "Charc".
			if (Input.touchCount > 0)
			{
				// UI 우측에 짤리는 모습을 보여주지 않으려면 <Character> 오브젝트 안에 있는 <Charc>를 움직이면 됨
				Transform trChar = GameObject.Find("Charc Camera").transform.Find("Charc").GetChild(0);
				
				// 아래와 같이 하면, 핸드폰에서 뿐만아니라 PC에서도 처리할 수 있음
				// 단, 마우스가 조작될 경우 Input.touches[0] 에 콜렉션 인덱스 오류가 발생할 수도 있으니 주의
				//---------------------------------------------------------------
				// 캐릭터 터치 상태 시작
				if (Input.touches[0].phase == TouchPhase.Began)
				{
					// The ray is cast from the model camera, not Camera.main, because the popup
					// model is placed under that camera.
					Ray ray = GameObject.Find("Charc Camera").camera.ScreenPointToRay(Input.mousePosition);
					RaycastHit hit;
					
					if (Physics.Raycast(ray, out hit, 100f))
					{
						if (hit.collider.tag == "Character")
						{
							// Dragging is enabled only when the touch begins on a Character-tagged
							// collider; the release check below clears it.
							m_bDrag = true;
						}
					}
				}
				// 캐릭터 터치 상태(이동, 변화가 있는 경우)
				else if (Input.touches[0].phase == TouchPhase.Moved && m_bDrag)
				{
					// Skipping a zero deltaTime keeps the speed division below from producing an
					// infinite or NaN angle.
					if (Input.touches[0].deltaTime > 0f)
					{
						// The angle is horizontal touch speed scaled down by 100: a move of -20 px
						// over 0.02 s gives -1000 / 100 = -10.
						float fAngle = (Input.touches[0].deltaPosition.x / Input.touches[0].deltaTime) / 100f;
						
						// 뒤로 돌릴 때
						if (Input.touches[0].deltaPosition.x < 0f)
						{
							// Subtracting a negative angle raises the Y rotation, so the -10 from
							// the example turns the model by +10 degrees.
							trChar.localEulerAngles = new Vector3(trChar.localEulerAngles.x, trChar.localEulerAngles.y - fAngle, trChar.localEulerAngles.z);
						}
						// 앞으로 돌릴 때
						else
						{
							trChar.localEulerAngles = new Vector3(trChar.localEulerAngles.x, trChar.localEulerAngles.y - fAngle, trChar.localEulerAngles.z);
						
						}
					}
				}
			}

			// A mouse release ends the drag whatever the touch phase, so the next drag needs a new
			// Began on the character.
			if (Input.GetMouseButtonUp(0))
			{
				m_bDrag = false;
			}
		}

		//
		// 안드로이드 Back 키
		//

		if (Input.GetKeyDown(KeyCode.Escape))
		{
			// Escape is checked in every mode, after the touch handling for this frame.
			ProcessBack();
		}
	}


	/// <summary>
	/// @brief
	/// 사운드 플레이
	/// </summary>
	private void PlaySound(int nSnd)
	{
		// 사운드 Off면 리턴
		if ("N" == CGameProxy.Instance.SOUND)
		{
			// When the proxy's SOUND setting is "N", no clip plays for any code.
			return;
		}

		// Codes 1 to 8 each pick one clip; any other value plays nothing.
		switch (nSnd)
		{
		// 파티 입장시 : 레터박스 열리는 사운드
		case 1:
			audio.PlayOneShot(m_auStart);							
			break;
		// 모병소 진입뒤 결과 창 제어 : 두둥-타닥-팡 
		case 2:
			audio.PlayOneShot(m_auSmmnResult);
			break;
		// 성공했을 때 : 두둥-팡
		case 3:
			audio.PlayOneShot(m_auEnchTrue);
			break;
		// 실패했을 때 : 파괴소리
		case 4:
			audio.PlayOneShot(m_auEnchFalse);
			break;
		// 판매, 분해 : 촤르르르
		case 5:
			audio.PlayOneShot(m_auSell);
			break;
		// 파견 : 추룹 
		case 6:
			audio.PlayOneShot(m_auEquip);
			break;
		// 선택캐릭터 잠금, 잠금해제 : 덜컥
		case 7:
			audio.PlayOneShot(m_auLock);
			break;
		// 장비 장착
		case 8:
			audio.PlayOneShot(m_auEqmt);
			break;
		}
	}


	/// <summary>
	/// @brief
	/// 보유한 별 상태 표시
	/// </summary>
	private void DisplayStar()
	{
		// The whole-second count picks the frame, so the star blinks once per second: m_fSec 0.5
		// gives 0 and "ico_star", 1.3 gives 1 and "ico_star_bg".
		if ((int)m_fSec % 2 == 0)
		{
			// The sprite is only reassigned when the name differs, so most frames write nothing.
			if (m_uiSprtEnchStar.spriteName != "ico_star")
			{
				m_uiSprtEnchStar.spriteName = "ico_star";
			}
		}
		else
		{
			if (m_uiSprtEnchStar.spriteName != "ico_star_bg")
			{
				m_uiSprtEnchStar.spriteName = "ico_star_bg";
			}
		}
	}




	/// <summary>
	/// @brief
	/// 정렬 토글 반응
	/// </summary>
	public void SetSortHandler()
	{
		// Off 정렬 무시
		if (false == UIToggle.current.value)
		{
			// A toggle group also fires for the toggle being switched off; only the one turning on
			// sorts.
			return;
		}

		// While m_bFirst is true the first "on" callback sorts nothing; it is cleared below, so
		// every later "on" callback sorts.
		if (false == m_bFirst)
		{
			// 경험 순
			if (UIToggle.current.name == "ToggleExpr")
			{
				// Any toggle not named "ToggleExpr" falls through to the grade sort.
				SortByExperience(m_grid);	
			}
			// 등급 순
			else
			{
				SortByGrade(m_grid);
			}
		}

		m_bFirst = false;
	}


	/// <summary>
	/// @brief
	/// 정렬 - 경험 순
	/// </summary>
	/// <param name='uiGrid'>
	/// UI 재사용 그리드
	/// </param>
	private void SortByExperience(UIReuseGrid uiGrid)
	{
		// 보유 캐릭 목록 정렬
		CGameProxy.Instance.HeroList.Sort((CHeroVO x, CHeroVO y) => { return -x.CampareExperience.CompareTo(y.CampareExperience); });

		// 화면에 표시되는 목록 정렬
		uiGrid.SortList((IReuseCellData x, IReuseCellData y) => { return -(x as TeamCellData).heroVO.CampareExperience.CompareTo((y as TeamCellData).heroVO.CampareExperience); });
	}

	/// <summary>
	/// @brief
	/// 정렬 - 등급 순
	/// </summary>
	/// <param name='uiGrid'>
	/// UI 재사용 그리드
	/// </param>
	private void SortByGrade(UIReuseGrid uiGrid)
	{
		// 보유 캐릭 목록 정렬
		CGameProxy.Instance.HeroList.Sort((CHeroVO x, CHeroVO y) => { return -x.CampareGrade.CompareTo(y.CampareGrade); });
		
		// 화면에 표시되는 목록 정렬
		uiGrid.SortList((IReuseCellData x, IReuseCellData y) => { return -(x as TeamCellData).heroVO.CampareGrade.CompareTo((y as TeamCellData).heroVO.CampareGrade); });
	}


	/// <summary>
	/// @brief
	/// 선택된 캐릭터의 액티브 스킬의 설명을 툴팁으로 보여준다.
	/// </summary>
	public void DisplayActiveItemTooltip()
	{        
		// Reads m_heroVO, which OpenHeroPopup sets, and fills the tooltip's name and description
		// labels before showing it.
		Transform trnfTooltip = m_trnfRoot.Find("PanelBg/Bg/Frame/Active/Tooltip");	
		CActiveItemVO activeItemVO = CGameProxy.Instance.GetActiveItem(m_heroVO.ActiveItemCode);
		trnfTooltip.Find("Label1").GetComponent<UILabel>().text = activeItemVO.ItemName;
		trnfTooltip.Find("Label2").GetComponent<UILabel>().text = activeItemVO.Description;		
		trnfTooltip.gameObject.SetActive(true);
	}


	/// <summary>
	/// @brief
	/// 선택된 캐릭터의 장비 능력의을 툴팁으로 보여준다.
	/// </summary>
	public void DisplayEquipmentTooltip()
	{
		// The last character of the trigger's name gives the equipment slot: a name ending in '2'
		// gives 2 and the path "PanelBg/Bg/Frame/Eqmt2/Tooltip".
		int nType = int.Parse(UIEventTrigger.current.name.Substring(UIEventTrigger.current.name.Length-1));

		Transform trnfTooltip = m_trnfRoot.Find("PanelBg/Bg/Frame/Eqmt"+nType+"/Tooltip");

		// 어떤 장비의 툴팁인가?
		switch (nType)
		{
		// 공격
		case 1:
			// If that slot has no equipment the method returns and the tooltip stays hidden.
			if (null != m_heroVO.EquipmentAp)
			{
				trnfTooltip.Find("Label1").GetComponent<UILabel>().text = m_heroVO.EquipmentAp.EquipmentName;
				trnfTooltip.Find("Label2").GetComponent<UILabel>().text = string.Format("攻撃力+{0}", m_heroVO.EquipmentAp.EquipmentValue);
				// LegendCode 0 means no legend bonus, so the third line is blanked.
				if (m_heroVO.EquipmentAp.LegendCode == 0)
				{
					trnfTooltip.Find("Label3").GetComponent<UILabel>().text = string.Empty;
				}
				else
				{
					// LegendValue is a fraction shown as a percent: 0.15 becomes "+15%".
					trnfTooltip.Find("Label3").GetComponent<UILabel>().text = m_heroVO.EquipmentAp.LegendName + " +" + m_heroVO.EquipmentAp.LegendValue * 100f + "%";
				}
				trnfTooltip.gameObject.SetActive(true);
			}
			else
				return;
			break;
		// 방어
		case 2:
			if (null != m_heroVO.EquipmentDp)
			{
				trnfTooltip.Find("Label1").GetComponent<UILabel>().text = m_heroVO.EquipmentDp.EquipmentName;
				trnfTooltip.Find("Label2").GetComponent<UILabel>().text = string.Format("防御力+{0}", m_heroVO.EquipmentDp.EquipmentValue);
				if (m_heroVO.EquipmentDp.LegendCode == 0)
				{
					trnfTooltip.Find("Label3").GetComponent<UILabel>().text = string.Empty;
				}
				else
				{
					trnfTooltip.Find("Label3").GetComponent<UILabel>().text = m_heroVO.EquipmentDp.LegendName + " +" + m_heroVO.EquipmentDp.LegendValue * 100f + "%";
				}
				trnfTooltip.gameObject.SetActive(true);
			}
			else
				return;
			break;
		// 체력
		case 3:
			if (null != m_heroVO.EquipmentHp)
			{
				trnfTooltip.Find("Label1").GetComponent<UILabel>().text = m_heroVO.EquipmentHp.EquipmentName;
				trnfTooltip.Find("Label2").GetComponent<UILabel>().text = string.Format("HP+{0}", m_heroVO.EquipmentHp.EquipmentValue);
				if (m_heroVO.EquipmentHp.LegendCode == 0)
				{
					trnfTooltip.Find("Label3").GetComponent<UILabel>().text = string.Empty;
				}
				else
				{
					trnfTooltip.Find("Label3").GetComponent<UILabel>().text = m_heroVO.EquipmentHp.LegendName + " +" + m_heroVO.EquipmentHp.LegendValue * 100f + "%";
				}
				trnfTooltip.gameObject.SetActive(true);
			}
			else
				return;
			break;
		}
	}


	/// <summary>
	/// @brief
	/// 장비 툴팁을 닫는다.
	/// </summary>
	public void CloseEquipmentTooltip()
	{
		// Hides the object that raised the event, so this handler is meant for the tooltip itself.
		UIEventTrigger.current.gameObject.SetActive(false);
	}


	/// <summary>
	/// @brief
	/// 선택된 캐릭터의 정보창을 보여준다.
	/// </summary>
	public void OnClickHandler()
	{
		// Takes the third ':'-separated part of the clicked object's name, e.g. "A:B:12" gives
		// hero number 12; the 3D tap in Update reads the second part instead.
		m_nSelHeroNo = int.Parse(UIEventTrigger.current.name.Split(':')[2]);

		// false makes OpenHeroPopup check whether the hero is in the active team before choosing
		// the buttons.
		OpenHeroPopup(false);
	}


	/// <summary>
	/// @brief
	/// 캐릭터 정보창을 보여준다.
	/// </summary>
	private void OpenHeroPopup(bool bTeam)
	{
		// Mode 1 switches Update from tap-to-open to drag-to-rotate.
		m_nScene = 1;
		
		m_trnfPopup.parent.gameObject.SetActive(true);

		// 창에 표시되는 기능을 선택한다.
		// 파티원이면
		if (true == bTeam)
		{
			// Party members get Reorder and Withdraw; other heroes get only Parti.
			m_trnfPopup.Find("Parti").gameObject.SetActive(false);
			m_trnfPopup.Find("Reorder").gameObject.SetActive(true);
			m_trnfPopup.Find("Withdraw").gameObject.SetActive(true);			
		}
		else if (true == IsParty(CGameProxy.Instance.ActiveTeam, m_nSelHeroNo))
		{
			m_trnfPopup.Find("Parti").gameObject.SetActive(false);
			m_trnfPopup.Find("Reorder").gameObject.SetActive(true);
			m_trnfPopup.Find("Withdraw").gameObject.SetActive(true);			
		}
		else
		{
			m_trnfPopup.Find("Parti").gameObject.SetActive(true);
			m_trnfPopup.Find("Reorder").gameObject.SetActive(false);
			m_trnfPopup.Find("Withdraw").gameObject.SetActive(false);			
		}


		// 정보창에 것
		m_heroVO = CGameProxy.Instance.GetHeroByHeroNo(m_nSelHeroNo);
		// The hero looked up here becomes m_heroVO, the hero every tooltip, detail and exchange
		// method reads.
		m_heroVO.Init();

		m_heroVO.IsNew = false;


		// The model camera is switched on so the spawned model below is rendered.
		GameObject.Find("Charc Camera").camera.enabled = true;
		
		// 강화하기
		UIButton	uiBtnEnch = m_trnfRoot.Find("PanelBg/Bg/ButtonEnch").GetComponent<UIButton>();
		UISprite	uiSprtBg = uiBtnEnch.transform.Find("Background").GetComponent<UISprite>();
		UILabel		uiLbEnch = uiBtnEnch.transform.Find("Label").GetComponent<UILabel>();

		// At full opacity only while Enchant is below MaxEnchant; otherwise the button is dimmed
		// to about half opacity.
		if (m_heroVO.MaxEnchant > m_heroVO.Enchant)
		{
			uiSprtBg.color = uiLbEnch.color = uiBtnEnch.defaultColor = new Color(1f, 1f, 1f, 1f);
		}
		else
		{
			uiSprtBg.color = uiLbEnch.color = uiBtnEnch.defaultColor = new Color(1f, 1f, 1f, 0.49803922f);
		}

		// 세력전
		UIButton	uiBtnComp = m_trnfRoot.Find("PanelBg/Bg/ButtonComp").GetComponent<UIButton>();
		UISprite	uiSprtCompBg = uiBtnComp.transform.Find("Background").GetComponent<UISprite>();
		UILabel		uiLbComp = uiBtnComp.transform.Find("Label").GetComponent<UILabel>();

		// Full opacity when the hero is at max enchant and at or above max level with MaxEnchant
		// below 7, or when the WAR mission entry is "N"; otherwise dimmed.
		if ((m_heroVO.MaxEnchant == m_heroVO.Enchant &&
			 m_heroVO.Level >= m_heroVO.MaxLevel &&
			 m_heroVO.MaxEnchant < 7) ||
			 CGameProxy.Instance.Missions[(int)EState.Mission_Completed.WAR] == "N")
		{
			uiSprtCompBg.color = uiLbComp.color = uiBtnComp.defaultColor = new Color(1f, 1f, 1f, 1f);
		}
		else
		{
			uiSprtCompBg.color = uiLbComp.color = uiBtnComp.defaultColor = new Color(1f, 1f, 1f, 0.49803922f);
		}

		// 캐릭터 모델 RenderTexture에 띄우기
		Transform trnfCharc = GameObject.Find("Charc Camera").transform.Find("Charc");

		// The prefab is loaded from the bundle once and cached on the hero, so reopening the same
		// hero skips the load.
		if (null == m_heroVO.CharacterPrefab)
			m_heroVO.CharacterPrefab = CGameProxy.Instance.BundleChar.Load("Character_Stand" + m_heroVO.Character.attributeType.ToString("00") + m_heroVO.Character.code, typeof(Transform)) as Transform;
		// Each open spawns a new model; ClosePopup, WithDraw and DisplaySelectButton destroy the
		// first child of "Charc" to remove it.
		Transform trnfChar = Instantiate(m_heroVO.CharacterPrefab, trnfCharc.position, trnfCharc.rotation) as Transform;
		trnfChar.parent = trnfCharc;
		// Shifts the model 0.53 along local x from the "Charc" anchor.
		trnfChar.localPosition = new Vector3(0.53f, 0f, 0f);

		// 캐릭터 이펙트
		Transform trnfCharcEffect = trnfCharc.parent.Find("Effect");

		// Exactly one of the five effects is on when AttributeType is 0 to 4; any other value
		// turns all five off.
		for (int i = 0; i < 5; i++)
		{
			if(m_heroVO.AttributeType == i)
			{	
				trnfCharcEffect.Find("CharacterInfo_FX_"+i.ToString("00")).gameObject.SetActive(true);
			}
			else
			{
				trnfCharcEffect.Find("CharacterInfo_FX_"+i.ToString("00")).gameObject.SetActive(false);
			}
		}
		
		trnfCharc.parent.Find("Effect").gameObject.SetActive(true);

		// Box Collider 재조정
		BoxCollider col = trnfChar.GetComponent<BoxCollider>();
		// Widens the model's collider to 3 in x and z, keeping its height.
		col.size = new Vector3(3f, col.size.y, 3f);

		// 캐릭터 정보 표시
		Transform trnfCharcInfo = m_trnfPopup.parent.Find("Bg/Hero");

		// Tooltips left open by an earlier hero are closed so they do not show the wrong
		// equipment.
		trnfCharcInfo.parent.Find("Frame/Eqmt1/Tooltip").gameObject.SetActive(false);
		trnfCharcInfo.parent.Find("Frame/Eqmt2/Tooltip").gameObject.SetActive(false);
		trnfCharcInfo.parent.Find("Frame/Eqmt3/Tooltip").gameObject.SetActive(false);
		
		// 선택돤 캐릭터의 액티브 툴팁만 끔
		m_trnfRoot.Find("PanelBg/Bg/Frame/Active/Tooltip").gameObject.SetActive(false);

		// Lv, 이름
		trnfCharcInfo.Find("Nm").GetComponent<UILabel>().text = " [E59909]Lv" + m_heroVO.Level + "[-] "+ m_heroVO.HeroName;
		// 속성
		trnfCharcInfo.Find("Nm/Attr").GetComponent<UISprite>().spriteName = "attr_" + m_heroVO.Character.attributeType;

		// 강화도
		for (int i = 0; i < 7; i++)
		{
			// Seven star slots exist; only the first MaxEnchant are shown, and the first Enchant
			// of those are filled.
			Transform trnfStar = trnfCharcInfo.Find("S" + (i+1));

			if (i < m_heroVO.MaxEnchant)
			{
				trnfStar.gameObject.SetActive(true);
				if (i < m_heroVO.Enchant)
				{
					trnfStar.GetComponent<UISprite>().spriteName = "ico_star";
				}
				else
				{
					trnfStar.GetComponent<UISprite>().spriteName = "ico_star_bg";
				}
				if(i==0)
				{
					UIAnchor uia = trnfStar.GetComponent<UIAnchor>();
					// Moves the first star left by 0.17 per extra star so the row stays centred:
					// MaxEnchant 5 gives (5 - 1) * -0.17 = -0.68.
					uia.relativeOffset.x = (m_heroVO.MaxEnchant - 1) * -0.17f;
				}
			}
			else
			{
				trnfStar.gameObject.SetActive(false);
			}
		}

		// 팝업 트윈
		TweenAlpha ta = trnfCharcInfo.GetComponent<TweenAlpha>();
		// Restarting the fade from its start makes the info fade in again on each open.
		ta.ResetToBeginning();
		ta.enabled = true;
		

		// 액티브
		trnfCharcInfo.parent.Find("Frame/Active/Sprite").GetComponent<UISprite>().spriteName = "active" + m_heroVO.ActiveItemCode.ToString();

		// 장비
		// 공격
		if (null == m_heroVO.EquipmentAp)
		{
			// An empty slot shows the placeholder sprite; otherwise the sprite is a prefix plus
			// EquipmentCode, with "ld" added when a legend bonus exists.
			trnfCharcInfo.parent.Find("Frame/Eqmt1/Sprite").GetComponent<UISprite>().spriteName = "sword_slot";
		}
		else if (m_heroVO.EquipmentAp.LegendCode == 0)
		{
			trnfCharcInfo.parent.Find("Frame/Eqmt1/Sprite").GetComponent<UISprite>().spriteName = "ap" + m_heroVO.EquipmentAp.EquipmentCode;
		}
		else
		{
			trnfCharcInfo.parent.Find("Frame/Eqmt1/Sprite").GetComponent<UISprite>().spriteName = "apld" + m_heroVO.EquipmentAp.EquipmentCode;
		}

		// 방어
		if (null == m_heroVO.EquipmentDp)
		{
			trnfCharcInfo.parent.Find("Frame/Eqmt2/Sprite").GetComponent<UISprite>().spriteName = "shield_slot";
		}
		else if (m_heroVO.EquipmentDp.LegendCode == 0)
		{
			trnfCharcInfo.parent.Find("Frame/Eqmt2/Sprite").GetComponent<UISprite>().spriteName = "dp" + m_heroVO.EquipmentDp.EquipmentCode;
		}
		else
		{
			trnfCharcInfo.parent.Find("Frame/Eqmt2/Sprite").GetComponent<UISprite>().spriteName = "dpld" + m_heroVO.EquipmentDp.EquipmentCode;
		}

		// 체력
		if (null == m_heroVO.EquipmentHp)
		{
			trnfCharcInfo.parent.Find("Frame/Eqmt3/Sprite").GetComponent<UISprite>().spriteName = "armor_slot";
		}
		else if (m_heroVO.EquipmentHp.LegendCode == 0)
		{
			trnfCharcInfo.parent.Find("Frame/Eqmt3/Sprite").GetComponent<UISprite>().spriteName = "hp" + m_heroVO.EquipmentHp.EquipmentCode;
		}
		else
		{
			trnfCharcInfo.parent.Find("Frame/Eqmt3/Sprite").GetComponent<UISprite>().spriteName = "hpld" + m_heroVO.EquipmentHp.EquipmentCode;
		}
	}

	// 캐릭터 정보창을 닫는다.
	public void ClosePopup()
	{
		// Undoes OpenHeroPopup: hides the popup and swap buttons, removes the spawned model and
		// effects, and returns to mode 0.
		m_trnfPopup.parent.gameObject.SetActive(false);

		// 캐릭터 세팅창의 교환 버튼을 끔
		for (int i = 0; i < 3; i++)
		{
			Transform trnfCharc = m_trnfWindow.Find("Charc" + (i + 1));
			trnfCharc.Find("Button").gameObject.SetActive(false);
		}

		Transform trnfCharc2 = GameObject.Find("Charc Camera").transform.Find("Charc");
		// The child count is checked first because the model may already be gone.
		if (0 != trnfCharc2.childCount)
		{
			DestroyImmediate(trnfCharc2.GetChild(0).gameObject);
		}
		
		trnfCharc2.parent.Find("Effect").gameObject.SetActive(false);
		
		// -1 marks that no hero is selected.
		m_nSelHeroNo = -1;

		m_nScene = 0;

		// 현재 팀 정보로 갱신
		UpdateTeam();
	}


	/// <summary>
	/// @brief
	/// 캐릭터 상세정보창을 보여준다.
	/// </summary>
	public void OpenHeroDetailInfo()
	{
		// Mode 7 matches neither branch in Update, so taps and drags are ignored while the detail
		// panel is open.
		m_nScene = 7;
		
		// The popup's model camera is turned off while the detail panel shows its own model
		// through DisplayHero.
		GameObject.Find("Charc Camera").camera.enabled = false;
		
		// 모델창
		Transform trnfInfo = m_trnfRoot.Find("PanelInfo/Bg");		
		DisplayHero(trnfInfo.Find("Item/Charc"), m_heroVO);
		
		// Nm / Lvl
		trnfInfo.Find("Nm").GetComponent<UILabel>().text = m_heroVO.HeroName;
		trnfInfo.Find("Lvl").GetComponent<UILabel>().text = "[E59909]Lv" + m_heroVO.Level + "[-]";

		// 경험치
		UISlider uislider = trnfInfo.Find("Progress Bar").GetComponent<UISlider>();

		// At or above max level the bar's fill is hidden and the label reads "Max".
		if (m_heroVO.Level >= m_heroVO.MaxLevel)
		{
			uislider.transform.Find("Foreground").gameObject.SetActive(false);
			uislider.transform.Find("Label").GetComponent<UILabel>().text = "Max";
		}
		else
		{
			uislider.transform.Find("Foreground").gameObject.SetActive(true);
			// A ratio of 0 hides the slider with alpha 0 instead of showing an empty bar.
			if (m_heroVO.CurrentExperienceRatio > 0f)
			{
				uislider.alpha = 1f;
				uislider.value = m_heroVO.CurrentExperienceRatio;
			}
			else
			{
				uislider.alpha = 0f;
				uislider.value = m_heroVO.CurrentExperienceRatio;
			}

			// The ratio is shown as a percent with up to two decimals: 0.456 gives "45.6%".
			uislider.transform.Find("Label").GetComponent<UILabel>().text = (m_heroVO.CurrentExperienceRatio * 100f).ToString("0.##") + "%";
		}

		// 체력
		int nEquipmentValue = m_heroVO.EquipmentHp == null ? 0 : m_heroVO.EquipmentHp.EquipmentValue;
		// The base figure is the total minus the equipment value, and the bracket adds the
		// equipment back plus the increment: 1200 total, 200 equipment and 50 increment give
		// "1,000(+250)".
		trnfInfo.Find("Hp/Label").GetComponent<UILabel>().text = (m_heroVO.InfoHealthPoint - nEquipmentValue).ToString("###,##0")
																+ "[E59909]" + "(+" + (int)(nEquipmentValue + m_heroVO.InfoHealthPointInc) + ")[-]";
		
		// 공격
		int nEquipmentValue2 = m_heroVO.EquipmentAp == null ? 0 : m_heroVO.EquipmentAp.EquipmentValue;
		trnfInfo.Find("Ap/Label").GetComponent<UILabel>().text = (m_heroVO.OriginAttackPoint - nEquipmentValue2).ToString("###,##0")
																+ "[E59909]" + "(+" + (int)(nEquipmentValue2 + m_heroVO.InfoOriginAttackPointInc) + ")[-]";
		// 방어
		int nEquipmentValue3 = m_heroVO.EquipmentDp == null ? 0 : m_heroVO.EquipmentDp.EquipmentValue;
		trnfInfo.Find("Dp/Label").GetComponent<UILabel>().text = (m_heroVO.OriginDefencePoint - nEquipmentValue3).ToString("###,##0")
																+ "[E59909]" + "(+" + (int)(nEquipmentValue3 + m_heroVO.InfoOriginDefencePointInc) + ")[-]";
		
		// 스킬
		for (int i = 0; i < 3; i++)
		{
			Transform trnfSkill = trnfInfo.Find("Skill" + (i + 1));
			
			// Up to three skill slots are filled; slots past SkillList.Count are hidden.
			if (i < m_heroVO.SkillList.Count)
			{
				trnfSkill.gameObject.SetActive(true);
				// The atlas is chosen by the first three characters of the skill image name, so
				// that name must be at least three characters long.
				trnfSkill.Find("Skill").GetComponent<UISprite>().atlas = m_bundleUIChar.Load("UISkill" + m_heroVO.SkillList[i].skillImage.Substring(0, 3), typeof(UIAtlas)) as UIAtlas;
				trnfSkill.Find("Skill").GetComponent<UISprite>().spriteName = m_heroVO.SkillList[i].skillImage;
				trnfSkill.Find("Label").GetComponent<UILabel>().text = m_heroVO.SkillList[i].skillName;
				
				// The first skill starts selected: its arrow shows and its description fills the
				// text box.
				if (i == 0)
				{
					trnfSkill.Find("Arr").gameObject.SetActive(true);
					trnfInfo.Find("Des/Label").GetComponent<UILabel>().text = m_heroVO.SkillList[i].Description;
				}
				else
				{
					trnfSkill.Find("Arr").gameObject.SetActive(false);
				}
			}
			else
			{
				trnfSkill.gameObject.SetActive(false);
			}
		}
		
		// 팝업 스케일 트윈
		Transform trnfPanelInfo = m_trnfRoot.Find("PanelInfo");
		trnfPanelInfo.gameObject.SetActive(true);

		TweenScale ts = trnfPanelInfo.GetComponent<TweenScale>();
		ts.PlayForward();
		ts.enabled = true;

		TweenAlpha ta = trnfPanelInfo.GetComponent<TweenAlpha>();
		ta.PlayForward();
		ta.enabled = true;
	}



	/// <summary>
	/// @brief
	/// 스킬을 보여준다.
	/// </summary>
	public void ClickSkill()
	{
		// The trigger name after its first five characters is the 1-based slot number: "Skill2"
		// gives index 1.
		int nSkIdx = int.Parse(UIEventTrigger.current.name.Substring(5)) - 1;
		
		// UI
		Transform trnfInfo = m_trnfRoot.Find("PanelInfo/Bg");
		
		// 스킬
		for (int i = 0; i < m_heroVO.SkillList.Count; i++)
		{
			Transform trnfSkill = trnfInfo.Find("Skill" + (i + 1));
			
			// Only the clicked slot keeps its arrow, and its description replaces the text box.
			if (i == nSkIdx)
			{
				trnfSkill.Find("Arr").gameObject.SetActive(true);
				trnfInfo.Find("Des/Label").GetComponent<UILabel>().text = m_heroVO.SkillList[i].Description;
			}
			else
			{
				trnfSkill.Find("Arr").gameObject.SetActive(false);
			}
		}
	}


	/// <summary>
	/// @brief
	/// 캐릭터 상세정보창을 닫는다.
	/// </summary>
	public void CloseHeroDetailInfo()
	{
		Transform trnfPanel = m_trnfRoot.Find("PanelInfo");
		
		// Back to mode 1 with the model camera on, so dragging the popup model works again.
		m_nScene = 1;
		
		GameObject.Find("Charc Camera").camera.enabled = true;
		
		// 팝업 스케일 트윈
		TweenScale ts = trnfPanel.GetComponent<TweenScale>();
		ts.PlayReverse();
		ts.enabled = true;

		TweenAlpha ta = trnfPanel.GetComponent<TweenAlpha>();
		ta.PlayReverse();
		ta.enabled = true;
		
		// The reverse tweens play first; the coroutine named here receives the panel to close.
		StartCoroutine("StartClosePanel", trnfPanel);
	}


	/// <summary>
	/// @brief
	/// 파견회수
	/// </summary>
	public void WithDraw()
	{
		// 정보창 닫음
		m_trnfPopup.parent.gameObject.SetActive(false);
		
		// 이벤트 구독
		CGameProxy.Instance.ExchangeHeroesFinish += RefreshAll;
		
		// 팀원 교환
		m_nRegNo = -1;
		// A target of -1 withdraws the hero from the team instead of swapping it with a slot.
		CGameProxy.Instance.ExchangeHeroes(m_nSelHeroNo, m_nRegNo, 0);
		
		// UI
		for (int i = 0; i < 3; i++)
		{
			Transform trnfCharc = m_trnfWindow.Find("Charc" + (i + 1));
			trnfCharc.Find("Button").gameObject.SetActive(false);
		}
		
		// 모델		
		Transform trnfCharc2 = GameObject.Find("Charc Camera").transform.Find("Charc");
		// Removes the model OpenHeroPopup spawned.
		DestroyImmediate(trnfCharc2.GetChild(0).gameObject);
		
		trnfCharc2.parent.Find("Effect").gameObject.SetActive(false);
		
		// 현재 팀 정보로 갱신
		UpdateTeam();
	}


	/// <summary>
	/// @brief
	/// 선택 버튼을 표시한다.
	/// </summary>
	public void DisplaySelectButton()
	{
		// 현재 팀 정보로 갱신
		UpdateTeam();

		// 정보창 닫음
		m_trnfPopup.parent.gameObject.SetActive(false);
		

		// 캐릭터 모델
		Transform trnfCharc2 = GameObject.Find("Charc Camera").transform.Find("Charc");
		// The popup model is removed before the swap buttons appear.
		DestroyImmediate(trnfCharc2.GetChild(0).gameObject);
		
		trnfCharc2.parent.Find("Effect").gameObject.SetActive(false);
		
		// 어느 팀창의 몇 번째 캐릭인가?
		int nRegTeam = -1;
		CHeroVO[] arrTeam = CGameProxy.Instance.TeamList;
		// Finds which of the three team slots holds the selected hero; it stays -1 if none does.
		for (int i = 0; i < 3; i++)
		{
			if (null != arrTeam[i])
			{
                if (arrTeam[i].HeroNo == m_nSelHeroNo)
				{
					nRegTeam = i;
					break;
				}
			}
		}

		// UI
		for (int i = 0; i < 3; i++)
		{
			Transform trnfCharc = m_trnfWindow.Find("Charc" + (i + 1));

			// Every slot except the hero's own gets a swap button; if the hero is in no slot, all
			// three show.
			if (nRegTeam != i)
			{
				trnfCharc.Find("Button").gameObject.SetActive(true);
			}
			else
			{
				trnfCharc.Find("Button").gameObject.SetActive(false);
			}
		}
	}


	/// <summary>
	/// @brief
	/// 팀원을 교환한다.
	/// </summary>
	public void ExchangeHeroes()
	{
		// 대상 캐릭터
		m_nRegNo = int.Parse(UIButton.current.transform.parent.name.Replace("Charc", string.Empty)) - 1;
		
		// 이벤트 구독
		CGameProxy.Instance.ExchangeHeroesFinish += RefreshAll;

		// 팀원 교환
		CGameProxy.Instance.ExchangeHeroes(m_nSelHeroNo, m_nRegNo, 0);
		
		// UI
		for (int i = 0; i < 3; i++)
		{
			// Swap buttons are hidden right after the request; the refresh waits for
			// ExchangeHeroesFinish.
			Transform trnfCharc = m_trnfWindow.Find("Charc" + (i + 1));
			trnfCharc.Find("Button").gameObject.SetActive(false);
		}

	}

	/// <summary>
	/// @brief
	/// 팀원을 교환한다.
	/// </summary>
	public void ExchangeHeroesByRegNo(int nRegNo)
	{
		// 대상 캐릭터
		m_nRegNo = nRegNo;

		// 이벤트 구독
		CGameProxy.Instance.ExchangeHeroesFinish += RefreshAll;

		// 팀원 교환
		CGameProxy.Instance.ExchangeHeroes(m_nSelHeroNo, m_nRegNo, 1);

		// UI
		for (int i = 0; i < 3; i++)
		{
			// Same as ExchangeHeroes, but with a caller-supplied slot and a last argument of 1
			// instead of 0.
			Transform trnfCharc = m_trnfWindow.Find("Charc" + (i + 1));
			trnfCharc.Find("Button").gameObject.SetActive(false);
		}
	}


	/// <summary>
	/// @brief
	/// 새로고침
	/// </summary>
	public void RefreshAll()
	{
		// 이벤트 탈퇴
		CGameProxy.Instance.ExchangeHeroesFinish -= RefreshAll;
		
		// UI
		m_trnfWindow.Find("Team" + (CGameProxy.Instance.ActiveTeam + 1)).GetComponent<UIToggle>().value = true;
		// The active team's toggle is turned on first, e.g. ActiveTeam 0 selects "Team1", and then
		// the team info is rebuilt.
		RefreshTeamInfo();

		// Re-sorts by whichever order "ToggleExpr" shows, so the list keeps the user's chosen
		// order after an exchange.
		UIToggle uit = m_trnfRoot.Find("PanelWindow/ToggleExpr").GetComponent<UIToggle>();
		if (uit.value)
		{
			SortByExperience(m_grid);
		}
		else
		{
			SortByGrade(m_grid);
		}

		// Clearing the selection and returning to mode 0 ends the exchange, so the next tap starts
		// fresh.
		m_nSelHeroNo = -1;
		m_nRegNo = -1;

		m_nScene = 0;
	}
}
