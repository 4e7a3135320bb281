/*
 * Loads area, dungeon, stage, tutorial and item-use data from server responses into the shared
 * fields of the partial CGameProxy, and runs the startup notice screen. Each response is split by
 * char 1 into records and each record by char 2 into fields. The first record is a status that
 * must be "0", and count-prefixed lists follow, read through one running index x, so the read
 * order must match the response. On startup, GetDungeonAllList leads to OnGetDungeonAllList, then
 * to the notice request, and then to GameUserNotiList_Finish, which shows notices or enables the
 * start button. StartUseGoodsCheck polls the item list every second.
 */
using UnityEngine;
using System;
using System.Globalization;
using System.Collections;
using System.Collections.Generic;
using LitJson;

public partial class CGameProxy : MonoBehaviour, ExitGames.Client.Photon.Chat.IChatClientListener {
	/// <summary>
	/// Reads six lists in a fixed order: areas, levels, PvP items, free items, limit-clear entries
	/// and account levels. It then asks for the hero list. On a non-"0" status no field is touched
	/// and the chain stops.
	/// </summary>
	private void OnGetAreaList(string sRslt) {
		string[] aRslt = sRslt.Split((char)1);
		int x = 0;
		string sRslt2 = aRslt[x++];
		
		if (sRslt2 == "0") {
			// AreaList
			int cnt = int.Parse(aRslt[x++]);
			m_areaList.Clear();
			for(int i = 0; i < cnt; i++) {
				string[] aData = aRslt[x++].Split((char)2);
				m_areaList.Add(MakeAreaVO(aData));
			}
			
			// After a zero count, x steps over one more record so that the next count is read from
			// the right slot.
			if(cnt == 0)
				x++;
			
			// Level
			cnt = int.Parse(aRslt[x++]);
			// A new manager replaces the old one, where the other lists are cleared in place, so
			// any reference to the old manager keeps the old levels.
			m_lvlMngr = new CLevelManager();
			for (int i = 0; i < cnt; i++) {
				string[] aData = aRslt[x++].Split((char)2);
				m_lvlMngr.LevelList.Add(MakeLevelVO(aData));
			}

			if(cnt == 0)
				x++;

			// PvPItemList
			cnt = int.Parse(aRslt[x++]);
			m_pvpList.Clear();
			for(int i = 0; i < cnt; i++) {
				string[] aData = aRslt[x++].Split((char)2);
				m_pvpList.Add(MakeGameItemVO(aData));
			}
			
			if(cnt == 0)
				x++;

			// FreeItemList
			cnt = int.Parse(aRslt[x++]);
			m_freePssList.Clear();
			for(int i = 0; i < cnt; i++) {
				string[] aData = aRslt[x++].Split((char)2);
				m_freePssList.Add(MakeGameItemVO(aData));
			}
			
			if(cnt == 0)
				x++;

			// LimitClearList
			cnt = int.Parse(aRslt[x++]);
			m_lmtClrList.Clear();
			for(int i = 0; i < cnt; i++) {
				string[] aData = aRslt[x++].Split((char)2);
				m_lmtClrList.Add(MakeLimitClearVO(aData));
			}
			
			if(cnt == 0)
				x++;

			// Level
			cnt = int.Parse(aRslt[x++]);
			m_acntLvlMngr = new CLevelManager();
			for (int i = 0; i < cnt; i++) {
				string[] aData = aRslt[x++].Split((char)2);
				m_acntLvlMngr.LevelList.Add(MakeAccountLevelVO(aData));
			}

			// The hero list is requested only after every list above has been filled.
			GetHeroList();
		}
		else {
		}
	}

	/// <summary>
	/// Shows the loading text, starts chat on the world channel, then requests all dungeons for the
	/// account. The reply goes to OnGetDungeonAllList, or to OnError on failure.
	/// </summary>
	public void GetDungeonAllList() {
		m_lbl.text = "ダンジョン情報を読み込み中…";
		ChatManager.instance.Init(ChatManager.instance.worldChannel.worldChannelNo, m_lnGCd);

		CHttpDelegate.Instance.GetDungeonAllList(
			new CHttpDelegate.HttpSucessDelegate(OnGetDungeonAllList), 
			new CHttpDelegate.HttpErrorDelegate(OnError), m_acntVO.AccountNo);
	}

	private void OnGetDungeonAllList(string sRslt) {
		string[] aRslt = sRslt.Split((char)1);
		int x = 0;
		string sRslt2 = aRslt[x++];
		
		if (sRslt2 == "0") {
			int nCnt = int.Parse(aRslt[x++]);
			int nAreaCode = 0;
			CAreaVO areaVO = null;
			CDungeonVO dgnVO = null;
			for(int i = 0; i < nCnt; i++) {
				string[] aData = aRslt[x++].Split((char)2);
				// Records come in three shapes. Ten fields open an area (area code, eight dungeon
				// fields, one image). Nine fields add a dungeon to the current area, with its
				// image at index 8. Any other length is one more image for the last dungeon, so a
				// dungeon record must come before it.
				if(aData.Length == 10) {
					nAreaCode = int.Parse(aData[0]);
					areaVO = GetArea(nAreaCode);
					// The area's dungeons are cleared only when its header record arrives, so a
					// reload replaces them and does not append.
					areaVO.DungeonList.Clear();

					string[] aDgnData = new string[8];
					// Drops the area code so that MakeDungeonVO gets the same eight-field layout
					// as a nine-field record.
					Array.Copy(aData, 1, aDgnData, 0, 8);

					dgnVO = MakeDungeonVO(aDgnData);
					areaVO.DungeonList.Add(dgnVO);
					dgnVO.ImageList.Add(aData[9]);
				}
				else if(aData.Length == 9) {
					dgnVO = MakeDungeonVO(aData);
					areaVO.DungeonList.Add(dgnVO);
					dgnVO.ImageList.Add(aData[8]);
				}
				else {
					dgnVO.ImageList.Add(aData[0]);
				}
			}

			// The position is packed as area*100+dungeon. Example: 305 gives area 3, dungeon 5. An
			// account with CurrentAreaNum 0 starts at area 1, dungeon 1.
			if(m_acntVO.CurrentAreaNum == 0) {
				m_nAreaCd = 1;
				m_nDgnCd = 1;
			}
			else {
				m_nAreaCd = m_acntVO.MapCharacterPos / 100;
				m_nDgnCd = m_acntVO.MapCharacterPos % 100;
			}

			// The server time and the local tick snapshot are reset together with m_fCurTime when
			// each response with a clock arrives.
			m_dtCur = DateTime.ParseExact(aRslt[x++], "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
			m_fCurTime = 0;
			m_lnStTicks = DateTime.Now.Ticks;

			#region UseGoodsList
			nCnt = int.Parse(aRslt[x++]);
			m_useList.Clear();
			for(int i = 0; i < nCnt; i++) {
				string[] aData = aRslt[x++].Split((char)2);
				m_useList.Add(MakeUseGoodsVO(aData));
			}
			
			// StartCoroutine by name starts a new instance on each successful call. The coroutine
			// reads m_useList, which was filled just above.
			StartCoroutine("StartUseGoodsCheck");
			if(nCnt == 0)
				x++;
			#endregion UseGoodsList

			// CharacterList
			nCnt = int.Parse(aRslt[x++]);
			m_charList.Clear();
			
			CCharacterVO charVO = null;
			for(int i = 0; i < nCnt; i++) {
				string[] aData = aRslt[x++].Split((char)2);
				charVO = MakeCharacterVO2(aData);
				// Fields 26 to 28 follow the fields MakeCharacterVO2 reads. Any nonzero value in
				// field 26 marks the character as owned.
				charVO.IsOwn = (int.Parse(aData[26]) == 0 ? false : true);
				charVO.Hero = int.Parse(aData[27]);
				charVO.SelIdx = int.Parse(aData[28]);
				m_charList.Add(charVO);
			}
			
			if(nCnt == 0)
				x++;

			// AreaRewardsList
			nCnt = int.Parse(aRslt[x++]);
			m_arRewdsList.Clear();
			for(int i = 0; i < nCnt; i++) {
				string[] aData = aRslt[x++].Split((char)2);
				m_arRewdsList.Add(MakeAreaRewardsVO(aData));
			}
			
			if(nCnt == 0)
				x++;

			// TipList
			nCnt = int.Parse(aRslt[x++]);
			m_tipList.Clear();
			for(int i = 0; i < nCnt; i++) {
				string[] aData = aRslt[x++].Split((char)2);
				m_tipList.Add(MakeTipVO(aData));
			}
			
			if(nCnt == 0)
				x++;

			// Fixed Event
			if (aRslt[x] == string.Empty) {
				x++;
				m_shopEvtFixVO = null;
			}
			else {
				string[] aData = aRslt[x++].Split((char)2);
				m_shopEvtFixVO = new 
					CShopEventVO(int.Parse(aData[0]), 
					             int.Parse(aData[3]), int.Parse(aData[4]), 
					             string.Empty, aData[1], aData[2]);
			}

			#region GameUserNotiList
			// The library is told, through Params, which object and method to call back. The reply
			// then reaches GameUserNotiList_Finish.
			MobbloGameLib.Game.Instance.Params("obj", this.name);
			MobbloGameLib.Game.Instance.Params("method", "GameUserNotiList_Finish");
			MobbloGameLib.Game.Instance.GetGameUserNotiList();
			#endregion GameUserNotiList
		}
		else {
		}
	}

	#region GameUserNotiList
	/// <summary>
	/// If the response is empty or its result is not "1", the start button is enabled at once. If
	/// notices exist, each becomes a prefab in the grid, and the start button waits for
	/// DelGameUserNotiList_Finish. With no notices, the button is enabled and the Tapjoy startup
	/// events are sent, which happens on that path only.
	/// </summary>
	void GameUserNotiList_Finish(string sResultData)
	{
		JsonData data;
		if (!ParseResponse(sResultData, out data)) {
			m_lbl.text = string.Empty;
			m_trnfPanel.Find("Image Button").gameObject.SetActive(true);
			UIEventTrigger evtStart = m_trnfPanel.Find("BG").GetComponent<UIEventTrigger>();
			EventDelegate.Add(evtStart.onClick, StartGame);
			return;
		}
		
		Transform trnfNoti = GameObject.FindWithTag("UI Root").transform.Find("PanelNotice").transform;
		Transform trnfOut = trnfNoti.transform.Find("PanelView").transform;
		UIGrid grdList = trnfOut.Find("Grid").GetComponent<UIGrid>();

		m_lbl.text = string.Empty;
		m_jNotiData = data;
		if(data["data"].IsArray && data["data"].Count != 0) {
			trnfNoti.gameObject.SetActive(true);
			trnfOut.gameObject.SetActive(true);
			for(int i = 0; i < data["data"].Count; i++) {
				Transform item = Resources.Load("PushList", typeof(Transform)) as Transform;
				Transform trnfNew = UnityEngine.Object.Instantiate(item, new Vector3(0, 0, 0), Quaternion.identity) as Transform;
				grdList.AddChild(trnfNew);
				trnfNew.localScale = new Vector3(1, 1, 1);
				// The noti_no is kept in the object name, such as "PushList:17", because
				// DelGameUserNotiList reads it back from there.
				trnfNew.name = "PushList:"+ data["data"][i]["noti_no"].ToString();
				DisplayGameUserNotiList(trnfNew, data["data"][i]);
			}
			// The grid is laid out once, after all children are added.
			grdList.Reposition();
		}
		else {
			m_trnfPanel.Find("Image Button").gameObject.SetActive(true);
			UIEventTrigger evt = m_trnfPanel.Find("BG").GetComponent<UIEventTrigger>();
			EventDelegate.Add(evt.onClick, StartGame);
			
			#region Tapjoy Check
			CSDKPlugin.TapjoyCustomEvent("Startup", "Wait for start");
			CSDKPlugin.TapjoySetUserId(m_acntVO.UserId);
			CSDKPlugin.TapjoySetUserLevel(m_acntVO.Level);
			CSDKPlugin.Eeaf("DAU", string.Empty, string.Empty);
			#endregion Tapjoy Check
		}
	}

	void DisplayGameUserNotiList(Transform item, JsonData data) {
		// reg_dt is parsed as invariant text and treated as UTC through a zero offset. It is then
		// shown in the device's local time.
		DateTime dt = DateTime.Parse(data["reg_dt"].ToString(), CultureInfo.InvariantCulture);
		DateTimeOffset dto = new DateTimeOffset(dt, new TimeSpan(0));
		DateTime regtemp = dto.LocalDateTime;
		item.Find("Sprite/regtime").GetComponent<UILabel>().text = regtemp.ToString("yyyy-MM-dd HH:mm:ss");
		item.Find("icon/Label").GetComponent<UILabel>().text = data["content"].ToString();
	}

	/// <summary>
	/// Sends only the number of the first grid child as "point", with data "Y". The reply goes to
	/// DelGameUserNotiList_Finish.
	/// </summary>
	public void DelGameUserNotiList() {
		Transform trnfNoti = GameObject.FindWithTag("UI Root").transform.Find("PanelNotice").transform;
		Transform trnfOut = trnfNoti.transform.Find("PanelView").transform;
		UIGrid grdList = trnfOut.Find("Grid").GetComponent<UIGrid>();
		
		// Example: "PushList:17" split on ':' gives 17.
		int point = int.Parse(grdList.GetChild(0).name.Split(':')[1]);
		
		MobbloGameLib.Game.Instance.Params("obj", this.name);
		MobbloGameLib.Game.Instance.Params("method", "DelGameUserNotiList_Finish");
		MobbloGameLib.Game.Instance.Params("point", point.ToString());
		MobbloGameLib.Game.Instance.Params("data", "Y");
		MobbloGameLib.Game.Instance.DelGameUserNotiList();
	}
	
	/// <summary>
	/// The reply text is not read. The notice panels are hidden and the start button becomes
	/// clickable.
	/// </summary>
	private void DelGameUserNotiList_Finish(string sResultData)
	{
		Transform trnfNoti = GameObject.FindWithTag("UI Root").transform.Find("PanelNotice").transform;
		Transform trnfOut = trnfNoti.transform.Find("PanelView").transform;
		trnfNoti.gameObject.SetActive(false);
		trnfOut.gameObject.SetActive(false);
		
		m_trnfPanel.Find("Image Button").gameObject.SetActive(true);
		UIEventTrigger evt = m_trnfPanel.Find("BG").GetComponent<UIEventTrigger>();
		EventDelegate.Add(evt.onClick, StartGame);
	}

	/// <summary>
	/// Returns false for null or empty input, and when the "result" field is not "1". In the second
	/// case resultData still holds the parsed JSON. Malformed JSON is not caught here.
	/// </summary>
	public static bool ParseResponse(string sData, out JsonData resultData) {
		resultData = null;
		
		if (string.IsNullOrEmpty(sData)) {
			return false;
		}
		
		resultData = JsonMapper.ToObject(sData);
		
		if (resultData["result"].ToString() != "1")
			return false;
		
		return true;
	}
	#endregion GameUserNotiList

	/// <summary>
	/// Once a second, each item's end date is compared with CurrentDateTime. Goods number 35 sets
	/// m_fIncExpr to 1 when expired and to 1.3 while active. Any expired item triggers a list
	/// refresh, but only on the "main" scene with m_nScn 0.
	/// </summary>
	private IEnumerator StartUseGoodsCheck() {
		while(true) {
			yield return new WaitForSeconds(1);
			for(int i = 0; i < m_useList.Count; i++) {
				CUseGoodsVO useGdsVO = m_useList[i];

				// Example: an end time of 12:00:10 and a current time of 12:00:00 give 10 seconds,
				// so the item is still active.
				TimeSpan tm = useGdsVO.EndDate - CurrentDateTime;
				if(tm.TotalSeconds <= 0) {
					// 만료
					if(useGdsVO.GoodsNo == 35) {
						// 경험치 부스터 만료
						m_fIncExpr = 1;
					}

					if(Application.loadedLevelName == "main" && m_nScn == 0) {
						GetUseGoodsList();
					}
				}
				else {
					if(useGdsVO.GoodsNo == 35) {
						// 경험치 부스터 사용
						m_fIncExpr = 1.3f;
					}
				}
			}
		}
	}

	/// <summary>
	/// Refreshes the active item list. The reply goes to OnGetUseGoodsList.
	/// </summary>
	public void GetUseGoodsList() {
		CHttpDelegate.Instance.GetUseGoodsList(
			new CHttpDelegate.HttpSucessDelegate(OnGetUseGoodsList), 
			new CHttpDelegate.HttpErrorDelegate(OnError), m_acntVO.AccountNo);
	}

	private void OnGetUseGoodsList(string sRslt) {
		string[] aRslt = sRslt.Split((char)1);
		int x = 0;
		string sRslt2 = aRslt[x++];
		
		if (sRslt2 == "0") {
			m_dtCur = DateTime.ParseExact(aRslt[x++], "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
			m_fCurTime = 0;
			m_lnStTicks = DateTime.Now.Ticks;

			// UseGoodsList
			int nCnt = int.Parse(aRslt[x++]);
			m_useList.Clear();
			// The multiplier goes back to 1 before the scan, so it is 1.3 only if goods 35 is in
			// the new list.
			m_fIncExpr = 1;
			for(int i = 0; i < nCnt; i++) {
				string[] aData = aRslt[x++].Split((char)2);
				CUseGoodsVO useGdsVO = MakeUseGoodsVO(aData);
				m_useList.Add(useGdsVO);

				if(useGdsVO.GoodsNo == 35) {
					// 경험치 부스터 사용
					m_fIncExpr = 1.3f;
				}
			}
			// Called only after the rebuilt list and the clock are both in place.
			UseGoodsUpdate();
		}
		else {
		}
	}

	public void GetDungeonList(int nAreaCd) {
		CHttpDelegate.Instance.GetDungeonList(
			new CHttpDelegate.HttpSucessDelegate(OnGetDungeonList), 
			new CHttpDelegate.HttpErrorDelegate(OnError), m_acntVO.AccountNo, nAreaCd);
	}
	
	/// <summary>
	/// A record with more than four fields is a dungeon, with its image at index 8. A shorter
	/// record is an extra image for the previous dungeon. The rebuilt area is then passed to
	/// DungeonFinish.
	/// </summary>
	private void OnGetDungeonList(string sRslt) {
		string[] aRslt = sRslt.Split((char)1);
		int x = 0;
		string sRslt2 = aRslt[x++];
		
		if (sRslt2 == "0") {
			int nAreaCode = int.Parse(aRslt[x++]);
			int nCnt = int.Parse(aRslt[x++]);
			// The area code must match an area already loaded by OnGetAreaList.
			CAreaVO areaVO = GetArea(nAreaCode);
			CDungeonVO dgnVO = null;
			
			areaVO.DungeonList.Clear();
			for(int i = 0; i < nCnt; i++) {
				string[] aData = aRslt[x++].Split((char)2);
				if(aData.Length > 4) {
					dgnVO = MakeDungeonVO(aData);
					areaVO.DungeonList.Add(dgnVO);
					dgnVO.ImageList.Add(aData[8]);
				}
				else {
					dgnVO.ImageList.Add(aData[0]);
				}
			}
			DungeonFinish(areaVO);
		}
		else {
		}
	}
	#region Tutorial
	/// <summary>
	/// Shows the loading sprite, then waits 1.5 seconds in the coroutine before sending the
	/// request.
	/// </summary>
	public void GetDungeonTutorial() {
		Transform load = GameObject.FindWithTag("UI Root").transform.Find("Panel/Loading");
		UISprite sprLoad = load.GetComponent<UISprite>();
		SetLoadingSprite(sprLoad);
		load.gameObject.SetActive(true);

		StartCoroutine("StartGetDungeonTutorial");
	}

	private IEnumerator StartGetDungeonTutorial() {
		yield return new WaitForSeconds(1.5f);
		
		CHttpDelegate.Instance.GetDungeonTutorial(
			new CHttpDelegate.HttpSucessDelegate(OnGetDungeonTutorial), 
			new CHttpDelegate.HttpErrorDelegate(OnError), m_acntVO.AccountNo);
	}

	/// <summary>
	/// A hero record with more than 40 fields is a new hero. When field 39 is positive, its first
	/// skill is inline from index 39. A shorter record is an extra skill for the previous hero.
	/// Monsters follow the same pattern, with a threshold of 39 and the skill at index 36.
	/// </summary>
	private void OnGetDungeonTutorial(string sRslt) {
		string[] aRslt = sRslt.Split((char)1);
		int x = 0;
		string sRslt2 = aRslt[x++];
		
		if (sRslt2 == "0") {
			m_TutoHeroList.Clear();
			int cnt = int.Parse(aRslt[x++]);
			CHeroVO heroVO = null;
			for (int i = 0; i < cnt; i++) {
				string[] aData = aRslt[x++].Split((char)2);
				if(aData.Length > 40) {
					heroVO = MakeHeroVO(aData);
					m_TutoHeroList.Add(heroVO);
					if(int.Parse(aData[39]) > 0) {
						string[] aSkl = new string[25];
						// Copies 25 fields from index 39, so a hero with an inline skill needs at
						// least 64 fields.
						Array.Copy(aData, 39, aSkl, 0, 25);
						heroVO.SkillList.Add(MakeSkillVO(aSkl));
					}
					// Init runs after the inline skill is added. Skills from later records are
					// appended after Init.
					heroVO.Init();
				}
				else {
					heroVO.SkillList.Add(MakeSkillVO(aData));
				}
			}

			// MonsterList
			cnt = int.Parse(aRslt[x++]);
			m_monList.Clear();
			CMonsterVO monVO = null;
			for(int i = 0; i < cnt; i++) {
				string[] aData = aRslt[x++].Split((char)2);
				if(aData.Length > 39) {
					monVO = MakeMonsterVO(aData);
					m_monList.Add(monVO);
					if(int.Parse(aData[36]) > 0) {
						string[] aSkl = new string[25];
						// Copies 25 fields from index 36, so a monster with an inline skill needs
						// at least 61 fields.
						Array.Copy(aData, 36, aSkl, 0, 25);
						monVO.SkillList.Add(MakeSkillVO(aSkl));
					}
				}
				else {
					monVO.SkillList.Add(MakeSkillVO(aData));
				}
			}

			// The tutorial scene loads only after heroes and monsters are filled.
			ExeLoadLevelAsync("a03_tutorial");
		}
		else {
		}
	}

	/// <summary>
	/// Set by OnGetDungeonStageList2 and cleared by ClearTutorial.
	/// </summary>
	public CAreaVO TutorialArea { get { return m_areaTutorailVO; } }

	public List<CHeroVO> TutorialHeroList {
		get { return m_TutoHeroList; }
	}

	/// <summary>
	/// After this, m_TutoHeroList is null. Both tutorial parsers call Clear on it, so it must be
	/// assigned again before they run.
	/// </summary>
	public void ClearTutorial() { 
		m_areaTutorailVO = null;
		m_TutoHeroList.Clear();
		m_TutoHeroList = null;
	}
	#endregion
	/// <summary>
	/// Resets the stage index and count and shows the loading sprite. The request is sent after a
	/// 1.5-second delay.
	/// </summary>
	public void GetDungeonStageList2(int nAreaCd, int nDgnCd) {
		m_nStgIdx = 0;

		#region LoadImageSet
		Transform load = GameObject.FindWithTag("UI Root").transform.Find("Panel/Loading");
		UISprite sprLoad = load.GetComponent<UISprite>();
		SetLoadingSprite(sprLoad);
		load.gameObject.SetActive(true);
		#endregion

		m_nCrtCnt = 0;

		StartCoroutine(GetDungeonStageList2Start (nAreaCd, nDgnCd));
	}

	private IEnumerator GetDungeonStageList2Start(int nAreaCd, int nDgnCd) {
		yield return new WaitForSeconds(1.5f);

		CHttpDelegate.Instance.GetDungeonStageList2(
			new CHttpDelegate.HttpSucessDelegate(OnGetDungeonStageList2), 
			new CHttpDelegate.HttpErrorDelegate(OnError), m_acntVO.AccountNo, nAreaCd, nDgnCd, string.Empty);
	}
	
	/// <summary>
	/// Builds tutorial area 0 with one dungeon from fixed constructor values. It then reads heroes,
	/// stages, obstacles, monsters, traps, monsters per stage and drops, in that order, and loads
	/// the first stage's scene.
	/// </summary>
	private void OnGetDungeonStageList2(string sRslt) {
		string[] aRslt = sRslt.Split((char)1);
		int x = 0;
		string sRslt2 = aRslt[x++];
		
		if (sRslt2 == "0") {
			m_areaTutorailVO = new CAreaVO(0, "Tutorial", (int)CAreaVO.TYPE.PVE);
			CDungeonVO dgnVO = new CDungeonVO(1, string.Empty, 600, 0, string.Empty, 0.1f, "0:100:101:102", (int)CDungeonVO.TYPE.NORMAL);
			m_areaTutorailVO.DungeonList.Add(dgnVO);

			dgnVO.StageList.Clear();
			// The time-attack value is taken from the fixed dungeon before any stage data arrives.
			m_nTmAtk = dgnVO.TimeAttack;

			#region HeroList
			m_TutoHeroList.Clear();
			int cnt = int.Parse(aRslt[x++]);
			CHeroVO heroVO = null;
			for (int i = 0; i < cnt; i++) {
				string[] aData = aRslt[x++].Split((char)2);
				if(aData.Length > 40) {
					heroVO = MakeHeroVO(aData);
					m_TutoHeroList.Add(heroVO);
					if(int.Parse(aData[39]) > 0) {
						string[] aSkl = new string[25];
						Array.Copy(aData, 39, aSkl, 0, 25);
						heroVO.SkillList.Add(MakeSkillVO(aSkl));
					}
					heroVO.Init();
				}
				else {
					heroVO.SkillList.Add(MakeSkillVO(aData));
				}
			}
			#endregion HeroList

			cnt = int.Parse(aRslt[x++]);
			for(int i = 0; i < cnt; i++) {
				string[] aData = aRslt[x++].Split((char)2);
				dgnVO.StageList.Add(MakeStageVO(aData));
			}

			if(cnt == 0)
				x++;

			cnt = int.Parse(aRslt[x++]);
			int nStgCd = -1;
			CStageVO stgVO = null;
			for(int i = 0; i < cnt; i++) {
				string[] aData = aRslt[x++].Split((char)2);
				// Two fields open a stage (stage code, obstacle). One field adds an obstacle to
				// the current stage. The stage code must be in the stage list read just above.
				if(aData.Length == 2) {
					nStgCd = int.Parse(aData[0]);
					stgVO = dgnVO.GetStage(nStgCd);
					stgVO.ObstacleList.Add(aData[1]);
				}
				else {
					stgVO.ObstacleList.Add(aData[0]);
				}
			}

			if(cnt == 0)
				x++;

			// MonsterList
			cnt = int.Parse(aRslt[x++]);
			// Monsters must be loaded before traps and stage placements, because both look them up
			// through GetMonster.
			m_monList.Clear();
			
			CMonsterVO monVO = null;
			for(int i = 0; i < cnt; i++) {
				string[] aData = aRslt[x++].Split((char)2);
				if(aData.Length > 39) {
					monVO = MakeMonsterVO(aData);
					m_monList.Add(monVO);
					if(int.Parse(aData[36]) > 0) {
						string[] aSkl = new string[25];
						Array.Copy(aData, 36, aSkl, 0, 25);
						monVO.SkillList.Add(MakeSkillVO(aSkl));
					}
				}
				else {
					monVO.SkillList.Add(MakeSkillVO(aData));
				}
			}
			
			if(cnt == 0)
				x++;

			// TrapList
			cnt = int.Parse(aRslt[x++]);
			nStgCd = -1;
			stgVO = null;
			CTrapVO trpVO = null;
			for(int i = 0; i < cnt; i++) {
				string[] aData = aRslt[x++].Split((char)2);
				// Thirteen fields hold a stage code, ten trap fields, a monster code and a count.
				// Twelve fields add a trap to the current stage. Any other length adds monsters to
				// the current trap. Example: a count of 3 adds the monster three times.
				if(aData.Length == 13) {
					nStgCd = int.Parse(aData[0]);
					stgVO = dgnVO.GetStage(nStgCd);
					string[] aTrp = new string[10];
					Array.Copy(aData, 1, aTrp, 0, 10);
					trpVO = MakeTrapVO(aTrp);
					stgVO.TrapList.Add(trpVO);
					// One clone per record is added count times, so those entries are the same
					// object.
					CMonsterVO monTmp = GetMonster(int.Parse(aData[11])).Clone();
					for(int j = 0; j < int.Parse(aData[12]); j++)
						trpVO.MonsterList.Add(monTmp);
				}
				else if(aData.Length == 12) {
					trpVO = MakeTrapVO(aData);
					stgVO.TrapList.Add(trpVO);
					CMonsterVO monTmp = GetMonster(int.Parse(aData[10])).Clone();
					for(int j = 0; j < int.Parse(aData[11]); j++)
						trpVO.MonsterList.Add(monTmp);
				}
				else {
					CMonsterVO monTmp = GetMonster(int.Parse(aData[0])).Clone();
					for(int j = 0; j < int.Parse(aData[1]); j++)
						trpVO.MonsterList.Add(monTmp);
				}
			}
			
			if(cnt == 0)
				x++;

			// MonsterInStageList
			cnt = int.Parse(aRslt[x++]);
			nStgCd = -1;
			stgVO = null;
			for(int i = 0; i < cnt; i++) {
				string[] aData = aRslt[x++].Split((char)2);
				// Nine fields hold stage code, monster code, an unread field, a position (3 to 5)
				// and a rotation (6 to 8). Other records drop the stage code and add to the
				// current stage. Invariant culture makes "1.5" parse the same on any locale.
				if(aData.Length == 9) {
					nStgCd = int.Parse(aData[0]);
					stgVO = dgnVO.GetStage(nStgCd);
					CMonsterVO monTmp = GetMonster(int.Parse(aData[1])).Clone();
					monTmp.Position = new Vector3(
						float.Parse(aData[3], CultureInfo.InvariantCulture),
						float.Parse(aData[4], CultureInfo.InvariantCulture),
						float.Parse(aData[5], CultureInfo.InvariantCulture)
						);
					monTmp.Rotation = new Vector3(
						float.Parse(aData[6], CultureInfo.InvariantCulture),
						float.Parse(aData[7], CultureInfo.InvariantCulture),
						float.Parse(aData[8], CultureInfo.InvariantCulture)
						);
					stgVO.MonsterList.Add(monTmp);
				}
				else {
					CMonsterVO monTmp = GetMonster(int.Parse(aData[0])).Clone();
					monTmp.Position = new Vector3(
						float.Parse(aData[2], CultureInfo.InvariantCulture),
						float.Parse(aData[3], CultureInfo.InvariantCulture),
						float.Parse(aData[4], CultureInfo.InvariantCulture)
						);
					monTmp.Rotation = new Vector3(
						float.Parse(aData[5], CultureInfo.InvariantCulture),
						float.Parse(aData[6], CultureInfo.InvariantCulture),
						float.Parse(aData[7], CultureInfo.InvariantCulture)
						);
					stgVO.MonsterList.Add(monTmp);
				}
			}
			
			if(cnt == 0)
				x++;

			// DropItemList
			dgnVO.DropItemList.Clear();
			cnt = int.Parse(aRslt[x++]);
			for(int i = 0; i < cnt; i++) {
				string[] aData = aRslt[x++].Split((char)2);
				dgnVO.DropItemList.Add(MakeDropItemVO(aData));
			}

			#region SF30Load
			// Loads the first stage's scene, so the stage list must not be empty.
			StartCoroutine(LoadDungeon(dgnVO.StageList[0].SceneName));
			#endregion SF30Load
		}
		else {
		}
	}
	#region Event Dungeon

	public bool IsEventDungeon {
		get { return m_bEvtDgn; }
	}

	/// <summary>
	/// Sets the event flag and takes the area and dungeon from the event. It resets stage counters,
	/// heroes, mercenary and auto play, and requests stages with no booster items and with the
	/// event code. The reply goes to OnGetDungeonStageList, the same as for normal dungeons.
	/// </summary>
	public void GetDungeonStageListByEvent(CEvtDgnVO evtDgnVO) {
		m_bEvtDgn = true;
		this.m_nAreaCd = evtDgnVO.AreaCode;
		this.m_nDgnCd = evtDgnVO.DungeonCode;
		m_nStgIdx = 0;
		m_nCrtCnt = 0;
		
		#region LoadImageSet
		Transform load = GameObject.FindWithTag("UI Root").transform.Find("Panel/Loading");
		UISprite sprLoad = load.GetComponent<UISprite>();
		SetLoadingSprite(sprLoad);
		load.gameObject.SetActive(true);
		#endregion
		
		m_fSec = 0;
		ResetHeroes();
		m_bUseMercenary = false;
		m_bAuto = false;
		
		CHttpDelegate.Instance.GetDungeonStageList(
			new CHttpDelegate.HttpSucessDelegate(OnGetDungeonStageList), 
			new CHttpDelegate.HttpErrorDelegate(OnError), m_acntVO.AccountNo, m_nAreaCd, m_nDgnCd, string.Empty, m_nWing, evtDgnVO.EventCode);
	}
	#endregion Event Dungeon
	public void GetDungeonStageList(int nAreaCd, int nDgnCd, bool bDir) {
		m_bEvtDgn = false;
		this.m_nAreaCd = nAreaCd;
		this.m_nDgnCd = nDgnCd;
		m_bUseMercenary = false;
		
		// When bDir is false and a mercenary was selected, the selection moves to the first
		// mercenary, or to -1 if none exist.
		if(!bDir && m_nSelectedMercenaryIndex > -1) {
			if(m_mercList.Count > 0)
				m_nSelectedMercenaryIndex = 0;
			else
				m_nSelectedMercenaryIndex = -1;
		}

		// Example: area 2, dungeon 3 packs to 203. It counts as new only if it is above
		// CurrentAreaNum.
		if(nAreaCd * 100 + nDgnCd > m_acntVO.CurrentAreaNum) {
			m_bNewDgn = true;
		}
		else {
			m_bNewDgn = false;
		}

		m_nStgIdx = 0;
		m_nCrtCnt = 0;

		#region LoadImageSet
		Transform load = GameObject.FindWithTag("UI Root").transform.Find("Panel/Loading");
		UISprite sprLoad = load.GetComponent<UISprite>();
		SetLoadingSprite(sprLoad);
		load.gameObject.SetActive(true);
		#endregion

		m_fSec = 0;
		ResetHeroes();
		m_bUseMercenary = false;

		#region 스킬부스터
		// Sums the prices of the first five m_pssList entries marked in use. If the gold is below
		// the sum, all five are unmarked and no items are sent. Otherwise their one-based indices
		// are joined by colons; entries 0 and 2 give "1:3".
		int nSum = 0;
		for(int i = 0; i < 5; i++) {
			if(m_pssList[i].IsUse)
				nSum += m_pssList[i].Price;
		}
		
		string strUseItems = string.Empty;
		if(m_acntVO.Gold < nSum) {
			for(int i = 0; i < 5; i++) {
				m_pssList[i].IsUse = false;
			}
		}
		else {
			for(int i = 0; i < 5; i++) {
				if(m_pssList[i].IsUse) {
					if(strUseItems == string.Empty)
						strUseItems = (i + 1).ToString();
					else
						strUseItems = strUseItems + ":" + (i + 1);
				}
			}
		}
		#endregion SkillBooster
		
		// Event code 0 marks a normal dungeon request.
		CHttpDelegate.Instance.GetDungeonStageList(
			new CHttpDelegate.HttpSucessDelegate(OnGetDungeonStageList), 
			new CHttpDelegate.HttpErrorDelegate(OnError), m_acntVO.AccountNo, m_nAreaCd, m_nDgnCd, strUseItems, m_nWing, 0);
	}
}
