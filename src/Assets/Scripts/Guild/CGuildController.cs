/*
 * Drives the guild lobby screen: it looks up NGUI panels under "UI Root", subscribes to CGameProxy
 * events in Start, and sends proxy requests whose finish events come back to the handlers here.
 * Recommended and search results are drawn into panel 1, pending applications into panel 2 and
 * invitations into panel 3. All three use one row prefab, rebuilt by reusing grid children and
 * tagging each row's name with its guild code, which the row buttons later parse back. The
 * make-guild popup and its 40-emblem picker keep a pending and a confirmed emblem choice. m_nScene
 * tracks the open layer so Escape closes the top layer or leaves the scene, and a loading
 * indicator is shown before requests and hidden when replies are drawn.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CGuildController : MonoBehaviour
{
	/// <summary>
	/// Besides the listed values, 3 means the invite popup is open and 99 means an alert is showing
	/// or a scene load has started; PrevScene has no case for 99, so Escape then does nothing.
	/// </summary>
	private int m_nScene;		// 0: Guild, 1: MakeGuild, 2: Emblem
	/// <summary>
	/// Holds the value m_nScene had when an alert opened, so CloseAlert can put it back.
	/// </summary>
	private int m_nOldScene;
	private Transform m_trnfRoot;
	private Transform m_trnfTopUI;
	private Transform m_trnfItemPrf;
	/// <summary>
	/// Loading indicator, shown before each server request and hidden by the matching handler or
	/// display method.
	/// </summary>
	private Transform m_trnfIndc;
	private Transform m_trnfPnlMkGd;
	private Transform m_trnfEmbItemPrf;

	private Transform m_trnfPnl1;
	private Transform m_trnfPnl2;
	private Transform m_trnfPnl3;

	/// <summary>
	/// Confirmed emblem number (1 to 40) used by MakeGuild; -1 means none chosen.
	/// </summary>
	private int m_nSelEmb = -1;
	/// <summary>
	/// Emblem clicked in the open picker but not yet confirmed; -1 means no click since the picker
	/// opened.
	/// </summary>
	private int m_nSelEmb2 = -1;
	private List<CGuildVO> m_guildRcmdList;
	private List<CGuildVO> m_guildAppList;
	private List<CGuildVO> m_guildFindList;
	private List<CGuildVO> m_guildInviteList;
	/// <summary>
	/// Pending invitation count behind the badge on tab 3; set from the server and decremented
	/// locally when an invitation is deleted.
	/// </summary>
	private int m_nInviteCnt;
	/// <summary>
	/// Guild code of the invitation shown in the invite popup, sent by AppInviteGuild or
	/// DelInviteGuild.
	/// </summary>
	private long m_lnSelGuildCd;

	// Use this for initialization
	void Start ()
	{
		// Transforms and prefabs are looked up before any event is subscribed, because every
		// handler below reads them.
		m_trnfRoot = GameObject.Find("UI Root").transform;
		m_trnfIndc = m_trnfRoot.Find("PanelIndicator");
		m_trnfTopUI = m_trnfRoot.Find("PanelWindow/TopUI");

		m_trnfPnl1 = m_trnfRoot.Find("PanelGuild/Panel1");
		m_trnfPnl2 = m_trnfRoot.Find("PanelGuild/Panel2");
		m_trnfPnl3 = m_trnfRoot.Find("PanelGuild/Panel3");

		m_trnfPnlMkGd = m_trnfRoot.Find("PanelMkGuild");
		m_trnfItemPrf = Resources.Load("GuildItem", typeof(Transform)) as Transform;
		m_trnfEmbItemPrf = Resources.Load("EmblemItem", typeof(Transform)) as Transform;

		// Subscriptions made here are matched one for one in OnDestroy.
		CGameProxy.Instance.UpdateResource += UpdateResourceHandler;
		CGameProxy.Instance.UpdateMessage += UpdateMessageHandler;
		CGameProxy.Instance.UpdatePostBox += UpdatePostBoxHandler;

		CGameProxy.Instance.GetGuildRcmdListFinish += GetGuildRcmdListFinishHandler;
		CGameProxy.Instance.GetGuildAppListByAcntFinish += GetGuildAppListFinishHandler;
		CGameProxy.Instance.FindGuildByNameFinish += FindGuildByNameFinishHandler;
		CGameProxy.Instance.AppGuildFinish += AppGuildFinishHandler;
		CGameProxy.Instance.DelGuildAppFinish += DelGuildAppFinishHandler;
		CGameProxy.Instance.MakeGuildError += MakeGuildErrorHandler;

		CGameProxy.Instance.GetGuildInviteCntFinish += GetGuildInviteCntFinishHandler;
		CGameProxy.Instance.GetGuildInviteFinish += GetGuildInviteFinishHandler;
		CGameProxy.Instance.AcceptGuildInviteFinish += AcceptGuildInviteFinishHandler;
		CGameProxy.Instance.DelGuildInviteFinish += DelGuildInviteFinishHandler;
		CGameProxy.Instance.GetGuildInviteCnt();

		// The indicator stays up until GetGuildRcmdListFinishHandler draws the first list and
		// hides it.
		m_trnfIndc.gameObject.SetActive(true);
		CGameProxy.Instance.GetGuildRcmdList();
		
	}

	void OnDestroy()
	{
		// Unsubscribing stops the proxy from calling handlers on this destroyed controller; the
		// null check covers the proxy already being gone.
		if (CGameProxy.Instance != null) {
			CGameProxy.Instance.MakeGuildError -= MakeGuildErrorHandler;
			CGameProxy.Instance.DelGuildAppFinish -= DelGuildAppFinishHandler;
			CGameProxy.Instance.AppGuildFinish -= AppGuildFinishHandler;
			CGameProxy.Instance.FindGuildByNameFinish -= FindGuildByNameFinishHandler;
			CGameProxy.Instance.GetGuildAppListByAcntFinish -= GetGuildAppListFinishHandler;
			CGameProxy.Instance.GetGuildRcmdListFinish -= GetGuildRcmdListFinishHandler;
			CGameProxy.Instance.UpdatePostBox -= UpdatePostBoxHandler;
			CGameProxy.Instance.UpdateMessage -= UpdateMessageHandler;
			CGameProxy.Instance.UpdateResource -= UpdateResourceHandler;

			CGameProxy.Instance.GetGuildInviteCntFinish -= GetGuildInviteCntFinishHandler;
			CGameProxy.Instance.GetGuildInviteFinish -= GetGuildInviteFinishHandler;
			CGameProxy.Instance.AcceptGuildInviteFinish -= AcceptGuildInviteFinishHandler;
			CGameProxy.Instance.DelGuildInviteFinish -= DelGuildInviteFinishHandler;
		}
		if (m_guildRcmdList != null) {
			m_guildRcmdList.Clear();
			m_guildRcmdList = null;
		}
		if (m_guildAppList != null) {
			m_guildAppList.Clear();
			m_guildAppList = null;
		}
		if (m_guildFindList != null) {
			m_guildFindList.Clear();
			m_guildFindList = null;
		}
		if (m_guildInviteList != null) {
			m_guildInviteList.Clear();
			m_guildInviteList = null;
		}
	}

	/// <summary>
	/// Bound to the three tab buttons. The tab number is the last character of the button name, so
	/// "TabButton2" gives 2. Any value other than 1 or 2 falls into the invitation branch, and a
	/// name ending in a non-digit makes int.Parse throw.
	/// </summary>
	public void SelectTabHandler()
	{
		int nTabIdx = int.Parse(UIButton.current.name.Substring(UIButton.current.name.Length-1));
		m_trnfIndc.gameObject.SetActive(true);
		if (nTabIdx == 1) {
			// Tab 1 clears the search box and redraws the cached recommended list with no new
			// request.
			UIInput uiInput = m_trnfPnl1.Find("Input").GetComponent<UIInput>();
			uiInput.value = string.Empty;
			m_trnfPnl1.gameObject.SetActive(true);
			m_trnfPnl2.gameObject.SetActive(false);
			m_trnfPnl3.gameObject.SetActive(false);
			DisplayGuildRcmdList();
		}
		else if (nTabIdx == 2) {
			m_trnfPnl1.gameObject.SetActive(false);
			m_trnfPnl2.gameObject.SetActive(true);
			m_trnfPnl3.gameObject.SetActive(false);
			CGameProxy.Instance.GetGuildAppListByAcnt();
		}
		else {
			m_trnfPnl1.gameObject.SetActive(false);
			m_trnfPnl2.gameObject.SetActive(false);
			m_trnfPnl3.gameObject.SetActive(true);
			CGameProxy.Instance.GetGuildInvite();
		}
	}

	/// <summary>
	/// Result of an application sent by AppGuild or AppFindGuild. 1 is success, -4 already applied,
	/// -6 too many open applications, -5 the guild's applicant limit reached, and -3 to -1 share
	/// one message. Every branch ends by hiding the indicator.
	/// </summary>
	private void AppGuildFinishHandler(int nRetVal, long lnGCd)
	{
		if (nRetVal == 1) {
			// Only the first row with the applied guild code is removed from the recommended list,
			// which is then redrawn.
			for (int i = 0; i < m_guildRcmdList.Count; i++) {
				if (m_guildRcmdList[i].GuildCode == lnGCd) {
					m_guildRcmdList.RemoveAt(i);
					break;
				}
			}
			DisplayGuildRcmdList();
			Alert("ギルド加入申請をしました。");
		}
		else if (nRetVal == -4) {
			Alert("既に加入申請したギルドです。");
		}
		else if (nRetVal == -6) {
			Alert("同時申請可能数を超えています。");
		}
		else if (nRetVal == -5) {
			Alert("ギルド申請者が上限に達しているため\nこれ以上申請ができません。");
		}
		else if (nRetVal >= -3 && nRetVal <= -1) {
			Alert("ギルド状況が変更されたため\n申請できませんでした。");
		}
		else {
			Alert("エラーが発生しました。\n暫くしてからお試しください。");
		}
		m_trnfIndc.gameObject.SetActive(false);
	}

	private void DelGuildAppFinishHandler(int nRetVal, long lnGCd)
	{
		// 1 removes the withdrawn guild from the cached application list and redraws it; -2 is
		// reported as the guild not existing.
		if (nRetVal == 1) {
			for (int i = 0; i < m_guildAppList.Count; i++) {
				if (m_guildAppList[i].GuildCode == lnGCd) {
					m_guildAppList.RemoveAt(i);
					break;
				}
			}
			DisplayGuildAppList();
			Alert("申請を解除しました。");
		}
		else if (nRetVal == -2) {
			Alert("ギルドが存在しません。");
		}
		else {
			Alert("エラーが発生しました。\n暫くしてからお試しください。");
		}
		m_trnfIndc.gameObject.SetActive(false);
	}

	private void FindGuildByNameFinishHandler(List<CGuildVO> list)
	{
		// Search results replace the recommended rows in panel 1's grid; the recommended list
		// itself stays cached for tab 1 and an empty search.
		m_guildFindList = list;
		DisplayGuildFindList();
	}

	private void DisplayGuildFindList()
	{
		Transform trnfGrid = m_trnfPnl1.Find("PanelView/Grid");
		UIGrid uiGrid = trnfGrid.GetComponent<UIGrid>();

		// Children up to the list length are reused, extra rows come from the prefab, and surplus
		// children are destroyed. Rows are never reordered; only their contents and names change.
		int nChildCount = trnfGrid.childCount;
		for (int i = 0; i < m_guildFindList.Count; i++)
		{
			Transform trnfItem = null;
			if (i < nChildCount) {
				 trnfItem = trnfGrid.GetChild(i);
			} else {
				trnfItem = Instantiate(m_trnfItemPrf, trnfGrid.position, Quaternion.identity) as Transform;
				trnfItem.parent = trnfGrid;
				trnfItem.localScale = new Vector3(1.0f, 1.0f, 1.0f);
			}
			// Row name encodes index and guild code, e.g. index 3 and code 1200 give "G:03:1200";
			// row buttons split on ':' and read element 2 to get 1200.
			trnfItem.name = "G:" + i.ToString("0#") + ":" + m_guildFindList[i].GuildCode;
			DisplayGuild(trnfItem, m_guildFindList[i], 3);
		}
		// Surplus rows are taken from the end. With 5 children and 2 items, nCnt is 3 and indices
		// 4, 3, 2 are removed. DestroyImmediate detaches them at once, so Reposition only lays out
		// the remaining rows and earlier indices never shift.
		if (nChildCount > m_guildFindList.Count) {
			int nCnt = nChildCount - m_guildFindList.Count;
			for (int i = 0; i < nCnt; i++) {
				Transform trnf = trnfGrid.GetChild(nChildCount - (i + 1));
				DestroyImmediate(trnf.gameObject);
			}
		}
		uiGrid.Reposition();
		m_trnfIndc.gameObject.SetActive(false);

		// One shared no-data sprite in PanelWindow serves every tab; each display method sets its
		// own text or hides it.
		Transform trnfNoData = m_trnfRoot.Find("PanelWindow/Sprite");
		if (m_guildFindList.Count == 0) {
			UILabel uiLabel = trnfNoData.Find("Label").GetComponent<UILabel>();
			uiLabel.text = "検索結果はありません";
			trnfNoData.gameObject.SetActive(true);
		}
		else {
			trnfNoData.gameObject.SetActive(false);
		}
	}

	private void GetGuildAppListFinishHandler(List<CGuildVO> list)
	{
		m_guildAppList = list;
		DisplayGuildAppList();
	}

	/// <summary>
	/// Same reuse pattern as DisplayGuildFindList, drawn into panel 2 with mode 2, so rows show a
	/// delete button instead of an apply button.
	/// </summary>
	private void DisplayGuildAppList()
	{
		Transform trnfGrid = m_trnfPnl2.Find("PanelView/Grid");
		UIGrid uiGrid = trnfGrid.GetComponent<UIGrid>();

		int nChildCount = trnfGrid.childCount;
		for (int i = 0; i < m_guildAppList.Count; i++)
		{
			Transform trnfItem = null;
			if (i < nChildCount) {
				 trnfItem = trnfGrid.GetChild(i);
			} else {
				trnfItem = Instantiate(m_trnfItemPrf, trnfGrid.position, Quaternion.identity) as Transform;
				trnfItem.parent = trnfGrid;
				trnfItem.localScale = new Vector3(1.0f, 1.0f, 1.0f);
			}
			trnfItem.name = "G:" + i.ToString("0#") + ":" + m_guildAppList[i].GuildCode;
			DisplayGuild(trnfItem, m_guildAppList[i], 2);
		}
		if (nChildCount > m_guildAppList.Count) {
			int nCnt = nChildCount - m_guildAppList.Count;
			for (int i = 0; i < nCnt; i++) {
				Transform trnf = trnfGrid.GetChild(nChildCount - (i + 1));
				DestroyImmediate(trnf.gameObject);
			}
		}
		uiGrid.Reposition();
		m_trnfIndc.gameObject.SetActive(false);

		Transform trnfNoData = m_trnfRoot.Find("PanelWindow/Sprite");
		if (m_guildAppList.Count == 0) {
			UILabel uiLabel = trnfNoData.Find("Label").GetComponent<UILabel>();
			uiLabel.text = "申請中のギルドはありません。";
			trnfNoData.gameObject.SetActive(true);
		}
		else {
			trnfNoData.gameObject.SetActive(false);
		}
	}

	private void GetGuildRcmdListFinishHandler(List<CGuildVO> list)
	{
		m_guildRcmdList = list;
		DisplayGuildRcmdList();
	}

	/// <summary>
	/// Same reuse pattern, drawn into panel 1 with mode 1. It is called after the initial fetch,
	/// after a successful application, on tab 1 and on an empty search.
	/// </summary>
	private void DisplayGuildRcmdList()
	{
		Transform trnfGrid = m_trnfPnl1.Find("PanelView/Grid");
		UIGrid uiGrid = trnfGrid.GetComponent<UIGrid>();

		int nChildCount = trnfGrid.childCount;
		for (int i = 0; i < m_guildRcmdList.Count; i++)
		{
			Transform trnfItem = null;
			if (i < nChildCount) {
				 trnfItem = trnfGrid.GetChild(i);
			} else {
				trnfItem = Instantiate(m_trnfItemPrf, trnfGrid.position, Quaternion.identity) as Transform;
				trnfItem.parent = trnfGrid;
				trnfItem.localScale = new Vector3(1.0f, 1.0f, 1.0f);
			}
			trnfItem.name = "G:" + i.ToString("0#") + ":" + m_guildRcmdList[i].GuildCode;
			DisplayGuild(trnfItem, m_guildRcmdList[i], 1);
		}
		if (nChildCount > m_guildRcmdList.Count) {
			int nCnt = nChildCount - m_guildRcmdList.Count;
			for (int i = 0; i < nCnt; i++) {
				Transform trnf = trnfGrid.GetChild(nChildCount - (i + 1));
				DestroyImmediate(trnf.gameObject);
			}
		}
		uiGrid.Reposition();
		m_trnfIndc.gameObject.SetActive(false);

		Transform trnfNoData = m_trnfRoot.Find("PanelWindow/Sprite");
		if (m_guildRcmdList.Count == 0) {
			UILabel uiLabel = trnfNoData.Find("Label").GetComponent<UILabel>();
			uiLabel.text = "ギルドはありません。";
			trnfNoData.gameObject.SetActive(true);
		}
		else {
			trnfNoData.gameObject.SetActive(false);
		}
	}

	private void GetGuildInviteCntFinishHandler(int nCnt)
	{
		// The count drives the badge on TabButton3: shown with the number when nonzero, hidden
		// otherwise.
		m_nInviteCnt = nCnt;
		Transform trnfNoti = m_trnfRoot.Find("PanelGuild/PanelBg");
		if (m_nInviteCnt != 0) {

			Transform trnfCnt = trnfNoti.Find("TabButton3/Noti");
			trnfCnt.gameObject.SetActive(true);
			trnfCnt.Find("Label").GetComponent<UILabel>().text = m_nInviteCnt.ToString();
		}
		else {
			trnfNoti.Find("TabButton3/Noti").gameObject.SetActive(false);
		}
	}

	private void GetGuildInviteFinishHandler(List<CGuildVO> list)
	{
		m_guildInviteList = list;
		DisplayGuildInviteList();
	}

	/// <summary>
	/// Same reuse pattern, drawn into panel 3 with mode 4, so each row's apply button opens the
	/// invite popup.
	/// </summary>
	private void DisplayGuildInviteList()
	{
		Transform trnfGrid = m_trnfPnl3.Find("PanelView/Grid");
		UIGrid uiGrid = trnfGrid.GetComponent<UIGrid>();

		int nChildCount = trnfGrid.childCount;
		for (int i = 0; i < m_guildInviteList.Count; i++)
		{
			Transform trnfItem = null;
			if (i < nChildCount) {
				 trnfItem = trnfGrid.GetChild(i);
			} else {
				trnfItem = Instantiate(m_trnfItemPrf, trnfGrid.position, Quaternion.identity) as Transform;
				trnfItem.parent = trnfGrid;
				trnfItem.localScale = new Vector3(1.0f, 1.0f, 1.0f);
			}
			trnfItem.name = "G:" + i.ToString("0#") + ":" + m_guildInviteList[i].GuildCode;
			DisplayGuild(trnfItem, m_guildInviteList[i], 4);
		}
		if (nChildCount > m_guildInviteList.Count) {
			int nCnt = nChildCount - m_guildInviteList.Count;
			for (int i = 0; i < nCnt; i++) {
				Transform trnf = trnfGrid.GetChild(nChildCount - (i + 1));
				DestroyImmediate(trnf.gameObject);
			}
		}
		uiGrid.Reposition();
		m_trnfIndc.gameObject.SetActive(false);

		Transform trnfNoData = m_trnfRoot.Find("PanelWindow/Sprite");
		if (m_guildInviteList.Count == 0) {
			UILabel uiLabel = trnfNoData.Find("Label").GetComponent<UILabel>();
			uiLabel.text = "招待されたギルドがありません。";
			trnfNoData.gameObject.SetActive(true);
		}
		else {
			trnfNoData.gameObject.SetActive(false);
		}
	}

	private void AcceptGuildInviteFinishHandler()
	{
		// Accepting an invitation closes the popup and goes straight to the "guildMain" scene.
		CloseInvitePopup();
		CGameProxy.Instance.ExeLoadLevelAsync("guildMain");
	}

	private void DelGuildInviteFinishHandler(List<CGuildVO> list)
	{
		CloseInvitePopup();
		// The list returned by the server replaces the cached one, and the badge count is lowered
		// by one locally instead of being fetched again.
		m_guildInviteList = list;
		--m_nInviteCnt;
		Transform trnfNoti = m_trnfRoot.Find("PanelGuild/PanelBg");
		// The badge stays only while the count is above zero; at 1 before deletion it drops to 0
		// and hides.
		if (m_nInviteCnt > 0) {
			
			Transform trnfCnt = trnfNoti.Find("TabButton3/Noti");
			trnfCnt.gameObject.SetActive(true);
			trnfCnt.Find("Label").GetComponent<UILabel>().text = m_nInviteCnt.ToString();
		}
		else {
			trnfNoti.Find("TabButton3/Noti").gameObject.SetActive(false);
		}
		DisplayGuildInviteList();
	}

	/// <summary>
	/// Fills one row from a guild record. nPnl selects the apply button's action: 1 is recommended
	/// (AppGuild), 2 is applications (apply hidden, delete shown), 3 is search (AppFindGuild) and 4
	/// is invitations (OpenInvitePopup with the btn_yn sprite). Handlers are removed before one is
	/// added because panel 1 rows are reused by both the recommended and search lists.
	/// </summary>
	private void DisplayGuild(Transform trnf, CGuildVO gVO, int nPnl)
	{
		UISprite uiSprite = trnf.Find("EmbBg/Emb").GetComponent<UISprite>();
		uiSprite.spriteName = "emb_" + gVO.Emblem;
		
		UILabel uiLabel = trnf.Find("GuildNm").GetComponent<UILabel>();
		// Shows level then name, e.g. level 5 and name "Alpha" give "Lv5 Alpha".
		uiLabel.text = string.Format("Lv{0} ",gVO.Level) + gVO.GuildName;
		
		uiLabel = trnf.Find("MemCnt").GetComponent<UILabel>();
		uiLabel.text = gVO.GuildMemberFormat;
		
		UIButton uiButton;
		uiButton = trnf.Find("ButtonApp").GetComponent<UIButton>();
		if (nPnl == 1) {
			EventDelegate.Remove(uiButton.onClick, AppFindGuild);
			EventDelegate.Remove(uiButton.onClick, OpenInvitePopup);
			EventDelegate.Remove(uiButton.onClick, AppFindGuild);
			EventDelegate.Add(uiButton.onClick, AppGuild);
		}
		else if (nPnl == 3) {
			EventDelegate.Remove(uiButton.onClick, AppGuild);
			EventDelegate.Remove(uiButton.onClick, AppFindGuild);
			EventDelegate.Remove(uiButton.onClick, OpenInvitePopup);
			EventDelegate.Add(uiButton.onClick, AppFindGuild);
		}
		else if (nPnl == 4) {
			uiButton.transform.Find("Background").GetComponent<UISprite>().spriteName = "btn_yn";
			uiButton.normalSprite = "btn_yn";
			EventDelegate.Remove(uiButton.onClick, AppGuild);
			EventDelegate.Remove(uiButton.onClick, AppFindGuild);
			EventDelegate.Remove(uiButton.onClick, AppGuild);
			EventDelegate.Add(uiButton.onClick, OpenInvitePopup);
		}
		// Mode 2 touches no apply-button handlers; it only hides that button.
		if (nPnl == 2) {
			uiButton.transform.gameObject.SetActive(false);
		}
		else {
			uiButton.transform.gameObject.SetActive(true);
		}

		uiButton = trnf.Find("ButtonVisit").GetComponent<UIButton>();
		// Remove then Add stops a reused row from collecting a second visit handler.
		EventDelegate.Remove(uiButton.onClick, VisitGuild);
		EventDelegate.Add(uiButton.onClick, VisitGuild);
		
		uiButton = trnf.Find("ButtonDel").GetComponent<UIButton>();
		EventDelegate.Remove(uiButton.onClick, DelGuildApp);
		EventDelegate.Add(uiButton.onClick, DelGuildApp);
		if (nPnl == 2) {
			uiButton.transform.gameObject.SetActive(true);
		}
		else {
			uiButton.transform.gameObject.SetActive(false);
		}
	}

	public void FindGuild()
	{
		UIInput uiInput = m_trnfPnl1.Find("Input").GetComponent<UIInput>();
		// Input is judged after trimming: blank input redraws the recommended list, and one
		// visible character such as "  a " alerts. Two or more send the untrimmed text to the
		// server.
		if (uiInput.value.Trim() == string.Empty)
		{
			m_trnfIndc.gameObject.SetActive(true);
			DisplayGuildRcmdList();
		}
		else if (uiInput.value.Trim().Length < 2) {
			Alert("検索は2文字からできます。");
		}
		else {
			CGameProxy.Instance.FindGuildByName(uiInput.value);
		}
	}

	/// <summary>
	/// Opens the make-guild popup with both inputs cleared, the emblem slot showing emb_0, both
	/// emblem selections reset and the duplicate-name message hidden.
	/// </summary>
	public void OpenMakeGuildPopup()
	{
		m_nScene = 1;
		Transform trnfMkGd = m_trnfPnlMkGd.Find("Bg/Sprite/MkGuild");
		
		UIInput uiInput = trnfMkGd.Find("InputGNm").GetComponent<UIInput>();
		uiInput.value = string.Empty;
		uiInput = trnfMkGd.Find("InputIntro").GetComponent<UIInput>();
		uiInput.value = string.Empty;
		UISprite uiSprite = trnfMkGd.Find("EmbBg/Emb").GetComponent<UISprite>();
		uiSprite.spriteName = "emb_0";
		m_nSelEmb = -1;
		m_nSelEmb2 = -1;

		trnfMkGd.Find("DupMsg").gameObject.SetActive(false);

		trnfMkGd.gameObject.SetActive(true);
		m_trnfPnlMkGd.Find("Bg/Sprite/EmblemPopup").gameObject.SetActive(false);
		m_trnfPnlMkGd.gameObject.SetActive(true);
	}

	public void CloseMakeGuildPopUp()
	{
		m_trnfPnlMkGd.gameObject.SetActive(false);
		m_nScene = 0;
	}

	/// <summary>
	/// Switches the popup to the emblem picker. The first opening instantiates 40 items named
	/// "EMB:01" to "EMB:40". Later openings reuse them and only move the check mark to the
	/// confirmed emblem, since the click handler was attached at creation.
	/// </summary>
	public void OpenEmblemPopup()
	{
		m_trnfPnlMkGd.Find("Bg/Sprite/MkGuild").gameObject.SetActive(false);
		m_trnfPnlMkGd.Find("Bg/Sprite/EmblemPopup").gameObject.SetActive(true);
		m_nScene = 2;
		// The pending choice is cleared on each opening, so closing without confirming leaves
		// m_nSelEmb unchanged.
		m_nSelEmb2 = -1;
		Transform trnfGrid = m_trnfPnlMkGd.Find("Bg/Sprite/EmblemPopup/Scroll View/Grid");
		UIGrid uiGrid = trnfGrid.GetComponent<UIGrid>();
		int nChildCount = trnfGrid.childCount;
		if (nChildCount == 0) {
			for (int i = 0; i < 40; i++)	
			{
				Transform trnfItem = Instantiate(m_trnfEmbItemPrf, trnfGrid.position, Quaternion.identity) as Transform;
				trnfItem.parent = trnfGrid;
				trnfItem.localScale = new Vector3(1.0f, 1.0f, 1.0f);
				trnfItem.name = "EMB:" + (i+1).ToString("0#");
				DisplayEmblem(trnfItem, i + 1);
			}
		}
		else {
			for (int i = 0; i < 40; i++)	
			{
				if (m_nSelEmb == (i+1)) {
					trnfGrid.Find("EMB:" + (i+1).ToString("0#") + "/Check").gameObject.SetActive(true);
				}
				else {
					trnfGrid.Find("EMB:" + (i+1).ToString("0#") + "/Check").gameObject.SetActive(false);
				}
			}	
		}
		uiGrid.Reposition();
	}

	private void OpenInvitePopup()
	{
		// Reads the guild code from the row name, e.g. "G:00:1200" gives 1200. That code is kept
		// for the accept and delete buttons, and its record is found in the cached invitation
		// list.
		long lnGCd = long.Parse(UIButton.current.transform.parent.name.Split(new char[] {':'})[2]);
		m_lnSelGuildCd = lnGCd;
		CGuildVO gVO = null;
		for (int i = 0; i < m_guildInviteList.Count; i++) {
			if (m_guildInviteList[i].GuildCode == lnGCd) {
				gVO = m_guildInviteList[i];
				break;
			}
		}
		Transform trnfInvite = m_trnfRoot.Find("PanelInvite");
		Transform trnfSprite = trnfInvite.Find("Bg/Sprite");

		UISprite uiSprite = trnfSprite.Find("EmbBg/Emb").GetComponent<UISprite>();
		uiSprite.spriteName = "emb_" + gVO.Emblem.ToString();
		UILabel uiLabel = trnfSprite.Find("EmbBg/Label").GetComponent<UILabel>();
		uiLabel.text = gVO.GuildName;

		trnfInvite.gameObject.SetActive(true);

		m_nScene = 3;
	}

	public void AppInviteGuild()
	{
		CGameProxy.Instance.AcceptGuildInvite(m_lnSelGuildCd);
	}
	
	public void DelInviteGuild()
	{
		CGameProxy.Instance.DelGuildInvite(m_lnSelGuildCd);
	}

	public void CloseInvitePopup()
	{
		m_trnfRoot.Find("PanelInvite").gameObject.SetActive(false);
		
		m_nScene = 0;
	}

	/// <summary>
	/// Sets the emblem sprite, e.g. number 7 gives "emb_7", and hooks the click handler once, since
	/// items are created only on the picker's first opening.
	/// </summary>
	private void DisplayEmblem(Transform trnf, int nEmb)
	{
		UISprite uiSprite = trnf.Find("Emblem").GetComponent<UISprite>();
		uiSprite.spriteName = "emb_" + nEmb;

		UIEventTrigger uiEvent = trnf.GetComponent<UIEventTrigger>();
		EventDelegate.Add(uiEvent.onClick, SelectEmblemHandler);
	}

	/// <summary>
	/// Returns to the make-guild form and drops any unconfirmed pick.
	/// </summary>
	public void CloseEmblemPopup()
	{
		m_trnfPnlMkGd.Find("Bg/Sprite/MkGuild").gameObject.SetActive(true);
		m_trnfPnlMkGd.Find("Bg/Sprite/EmblemPopup").gameObject.SetActive(false);
		m_nSelEmb2 = -1;
		m_nScene = 1;
	}

	/// <summary>
	/// Unchecks the pending pick if there is one, otherwise the confirmed one, then checks the
	/// clicked item. Its number comes from the item name, e.g. "EMB:07" gives 7.
	/// </summary>
	private void SelectEmblemHandler()
	{
		Transform trnfGrid = m_trnfPnlMkGd.Find("Bg/Sprite/EmblemPopup/Scroll View/Grid");
		if (m_nSelEmb2 > -1) {
			trnfGrid.Find("EMB:" + m_nSelEmb2.ToString("0#")).Find("Check").gameObject.SetActive(false);
		}
		else if (m_nSelEmb > -1) {
			trnfGrid.Find("EMB:" + m_nSelEmb.ToString("0#")).Find("Check").gameObject.SetActive(false);
		}
		UIEventTrigger.current.transform.Find("Check").gameObject.SetActive(true);
		m_nSelEmb2 = int.Parse(UIEventTrigger.current.name.Split(new char[]{':'})[1]);
	}

	public void SelectEmblem()
	{
		// Confirming copies the pending pick, so confirming without clicking sets m_nSelEmb to -1
		// and shows emb_0.
		m_nSelEmb = m_nSelEmb2;
		Transform trnfMkGd = m_trnfPnlMkGd.Find("Bg/Sprite/MkGuild");
		UISprite uiSprite = trnfMkGd.Find("EmbBg/Emb").GetComponent<UISprite>();
		if (m_nSelEmb < 0) {
			uiSprite.spriteName = "emb_0";
		}
		else
		{
			uiSprite.spriteName = "emb_" + m_nSelEmb;
		}
		CloseEmblemPopup();
	}

	/// <summary>
	/// Checks run in order and stop at the first failure: account level at least 10, gold at least
	/// 100000, name 2 to 14 characters, an emblem chosen, and introduction 2 to 30 characters.
	/// Lengths are raw string lengths with no trimming.
	/// </summary>
	public void MakeGuild()
	{
		if (CGameProxy.Instance.AccountLevelVO.Level < 10) {
			Alert("ギルドを作成できません。\n作成条件を確認してください。");
			return;
		}

		if (CGameProxy.Instance.CurrentGold < 100000) {
			Alert("ギルドを作成できません。\n作成条件を確認してください。");
			return;
		}

		Transform trnf = m_trnfPnlMkGd.Find("Bg/Sprite/MkGuild");
		string sName = trnf.Find("InputGNm").GetComponent<UIInput>().value;
		if (sName.Length < 2 || sName.Length > 14) {
			Alert ("ネームは2～14文字で設定できます");
			return;
		}
		
		if (m_nSelEmb < 1) {
			Alert ("エンブレムを選択してください。");
			return;
		}
		
		string sIntro = trnf.Find("InputIntro").GetComponent<UIInput>().value;
		if (sIntro.Length < 2 || sIntro.Length > 30) {
			Alert ("紹介は2～30文字で設定できます");
			return;
		}
		// The duplicate-name message is hidden before sending so an earlier failure does not stay
		// visible. The indicator is hidden by MakeGuildErrorHandler.
		m_trnfPnlMkGd.Find("Bg/Sprite/MkGuild/DupMsg").gameObject.SetActive(false);
		m_trnfIndc.gameObject.SetActive(true);

		CGameProxy.Instance.MakeGuild(sName, m_nSelEmb, sIntro);
	}
	
	private void MakeGuildErrorHandler(long lnErr)
	{
		long lnError = lnErr;
		if (lnError >= -7 && lnError <= -1) {
			// Shifts the range -7..-1 onto 0..6, e.g. -4 becomes 3 (duplicate name, shown inline)
			// and -1 becomes 6. Codes outside the range get the generic error alert.
			int nIndex = (int) (lnError - -7);
			switch (nIndex)
			{
				case 4:
				case 5:
				case 6:
					Alert("ギルドを作成できません。\n作成条件を確認してください。");
					break;
				case 3: // ギルド名重複
					m_trnfPnlMkGd.Find("Bg/Sprite/MkGuild/DupMsg").gameObject.SetActive(true);
					break;
				case 2: // 既にギルドに参加している 
					Alert("既にギルドに加入しています。");
					break;
				case 1: // ギルド名未入力 or DB登録禁止文字列使用不可
					Alert("ネームに禁止語句が\n使用されています。");
					break;
				case 0: // ギルド紹介未入力 or DB登録禁止文字列使用不可
					Alert("ギルド紹介に禁止語句があります。");
					break;
			}
		}
		else {
			Alert("エラーが発生しました。\n暫くしてからお試しください。");
		}
		m_trnfIndc.gameObject.SetActive(false);
	}

	public void AppGuild()
	{
		m_trnfIndc.gameObject.SetActive(true);
		// Apply buttons read the guild code from the parent row name, element 2 after splitting on
		// ':'.
		long lnGCd = long.Parse(UIButton.current.transform.parent.name.Split(new char[]{':'})[2]);

		CGameProxy.Instance.AppGuild(lnGCd);
	}

	public void AppFindGuild()
	{
		m_trnfIndc.gameObject.SetActive(true);
		long lnGCd = long.Parse(UIButton.current.transform.parent.name.Split(new char[]{':'})[2]);
		CGameProxy.Instance.AppGuild(lnGCd);
	}
	
	public void DelGuildApp()
	{
		m_trnfIndc.gameObject.SetActive(true);
		
		long lnGCd = long.Parse(UIButton.current.transform.parent.name.Split(new char[]{':'})[2]);

		CGameProxy.Instance.DelGuildApp(lnGCd);
	}

	public void VisitGuild()
	{
		
		long lnGCd = long.Parse(UIButton.current.transform.parent.name.Split(new char[]{':'})[2]);

		// Records "guild" as the return scene and the guild to show before loading guildMain.
		CGameProxy.Instance.PreviousSceneName = "guild";
		CGameProxy.Instance.ReqGuildCode = lnGCd;
		CGameProxy.Instance.ExeLoadLevelAsync("guildMain");
	}
	
	void Update()
	{
		// Escape works like a back button through PrevScene.
		if (Input.GetKeyDown(KeyCode.Escape)) {
			PrevScene();
		}
	}

	/// <summary>
	/// Closes the top layer given by m_nScene, or leaves the screen when it is 0. It does nothing
	/// for 99.
	/// </summary>
	public void PrevScene()
	{
		switch(m_nScene)
		{
		case 0:
			GoBack();
			break;
		case 1:
			CloseMakeGuildPopUp();
			break;
		case 2:
			CloseEmblemPopup();
			break;
		case 3:
			CloseInvitePopup();
			break;
			
		}
	}

	public void GoBack()
	{
		// Setting 99 stops further Escape presses from acting while the scene loads.
		m_nScene = 99;
		
		CGameProxy.Instance.ExeLoadLevelAsync(CGameProxy.Instance.PreviousSceneName);
	}

	private void UpdateResourceHandler()
	{
		// Wing is shown as current/max, e.g. 3/5. Gold and diamond use "###,##0", so 1234567 shows
		// as "1,234,567" and 0 as "0".
		m_trnfTopUI.Find("Wing/Label").GetComponent<UILabel>().text = CGameProxy.Instance.CurrentWing + "/" + CGameProxy.Instance.MaxWing;
		m_trnfTopUI.Find("Wing/Label2").GetComponent<UILabel>().text = CGameProxy.Instance.WingSec;
		m_trnfTopUI.Find("Gold/Label").GetComponent<UILabel>().text = CGameProxy.Instance.CurrentGold.ToString("###,##0");
		m_trnfTopUI.Find("Diamond/Label").GetComponent<UILabel>().text = CGameProxy.Instance.CurrentDiamond.ToString("###,##0");
	}

	private void UpdateMessageHandler(string sCnts)
	{
		m_trnfRoot.Find("PanelMessage/Message/Label").GetComponent<UILabel>().text = sCnts;
		m_trnfRoot.Find("PanelMessage/Message").gameObject.SetActive(true);
	}
	
	private void UpdatePostBoxHandler(bool bNew)
	{
		m_trnfRoot.Find("PanelWindow/TopUI/Postbox/New").gameObject.SetActive(bNew);
	}

	public void GoPost()
	{
		m_nScene = 99;
		CGameProxy.Instance.PreviousSceneName = "guild";
		CGameProxy.Instance.ExeLoadLevelAsync("post");
	}

	public void GoHome()
	{
		m_nScene = 99;
		CGameProxy.Instance.ExeLoadLevelAsync("main");
	}

	public void GoShopWing()
	{
		m_nScene = 99;
		CGameProxy.Instance.GoShopWing("guild");
	}
	
	public void GoShopGold()
	{
		m_nScene = 99;
		CGameProxy.Instance.GoShopGold("guild");
	}
	
	public void GoShopDiamond()
	{
		m_nScene = 99;
		CGameProxy.Instance.GoShopDiamond("guild");
	}
	
	public void Alert(string sMsg)
	{
		Transform trnfAlert = m_trnfRoot.Find("PanelAlert");
		trnfAlert.gameObject.SetActive(true);
		UILabel uiLabel = trnfAlert.Find("Bg/Sprite/Label").GetComponent<UILabel>();
		uiLabel.text = sMsg;
		// Saves the current layer and sets 99 so Escape is ignored while the alert is open;
		// CloseAlert restores the saved value.
		m_nOldScene = m_nScene;
		m_nScene = 99;

	}

	public void CloseAlert()
	{
		Transform trnfAlert = m_trnfRoot.Find("PanelAlert");
		trnfAlert.gameObject.SetActive(false);
		m_nScene = m_nOldScene;
	}
}
