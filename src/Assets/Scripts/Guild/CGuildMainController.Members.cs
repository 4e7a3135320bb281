/*
 * Drives the member panel of the guild screen. Both tabs request a member list or an application
 * list through CGameProxy, and the finish handlers redraw one shared grid: they reuse existing
 * rows by position, add rows from a prefab and destroy the surplus. Each row's name carries its
 * index and account number, and the row buttons read these back to know whom they act on. Eject,
 * delegate, withdraw, approve and reject each follow the same chain: open a confirm dialog,
 * confirm, show the indicator and call the server, then hide the indicator first in the finish
 * handler. Visiting and withdrawing load another scene.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// ギルドメイン : メンバー管理 (メンバー一覧・申請一覧・追放・委任・脱退・承認・拒否・出席・訪問)
/// </summary>
public partial class CGuildMainController : MonoBehaviour
{
	#region Member List

	//---------------------------------------------------------
	// メンバー一覧取得完了
	//---------------------------------------------------------
	private void GetGuildMemListFinishHandler(List<CGuildMemVO> list)
	{
		// Rows are reused by position. With 5 existing rows and 8 members, rows 0 to 4 are
		// rewritten and 3 rows are made from the member prefab. With 8 rows and 5 members, the
		// last 3 are destroyed afterwards.
		Transform trnfGrid = m_trnfPnlMemSprt.Find("Panel/Grid");
		int nCnt = trnfGrid.childCount;

		for (int i = 0; i < list.Count; i++)
		{
			CGuildMemVO memVO = list[i];
			Transform trnfItem = (i < nCnt) ? trnfGrid.GetChild(i) : NewListItem(m_trnfGMemItemPrf, trnfGrid);

			// The name encodes the index and the account number: index 3 and account 12345 give
			// "0003:GMemItem:12345". GetItemAccountNo and VisitMemberHandler split this name on
			// ':' and read fields 0 and 2.
			trnfItem.name = i.ToString("000#") + ":GMemItem:" + memVO.AccountNo;
			DisplayProfile(trnfItem, memVO.Photo);
			trnfItem.Find("Nm").GetComponent<UILabel>().text = string.Format("Lv{0} ", memVO.Level) + memVO.Nickname;
			trnfItem.Find("Label").GetComponent<UILabel>().text = string.Format("最終ログイン{0}前", memVO.LastVisitDate);
			trnfItem.Find("Point").GetComponent<UILabel>().text = string.Format("{0}pt", memVO.Point);
			trnfItem.Find("Master").gameObject.SetActive(memVO.Grade == (int)EUnion.GUILD_MASTER);

			// Buttons depend on two things: whether the row is the local account, and whether the
			// local user is master. m_nGrd is lowered after a delegation, so the next redraw hides
			// the master-only buttons.
			bool bMe = (memVO.AccountNo == CGameProxy.Instance.AccountNo);
			bool bMaster = (m_nGrd == (int)EUnion.GUILD_MASTER);

			// 訪問 (自分以外)
			SetItemButton(trnfItem, "ButtonVst", !bMe, VisitMemberHandler);
			// 追放・委任 (マスターが自分以外に)
			SetItemButton(trnfItem, "ButtonEject", bMaster && !bMe, OpenEjectGuildMemberConfirm);
			SetItemButton(trnfItem, "ButtonDelegate", bMaster && !bMe, OpenDelegateGuildMasterConfirm);
			// 脱退 (マスター以外の自分)
			SetItemButton(trnfItem, "ButtonWithdraw", bMe && !bMaster, OpenWithdrawGuildMemberConfirm);
		}
		DeleteListItems(trnfGrid, nCnt, list.Count);

		// Shows the member count against the guild's limit, for example "メンバー 12/30". It then
		// hides the indicator that was shown when the list was requested.
		m_trnfPnlMemSprt.Find("Count").GetComponent<UILabel>().text = string.Format("メンバー {0}/{1}", list.Count, m_guildVO.MaxMemberCount);
		m_trnfIndc.gameObject.SetActive(false);
	}

	//---------------------------------------------------------
	// 申請一覧取得完了
	//---------------------------------------------------------
	private void GetGuildAppListFinishHandler(List<CGuildAppVO> list)
	{
		// Keeps the latest application list in m_appList before drawing it. Approve and reject
		// replace the list the same way.
		m_appList = list;
		DisplayGuildAppList(list);
		m_trnfIndc.gameObject.SetActive(false);
	}

	private void DisplayGuildAppList(List<CGuildAppVO> list)
	{
		Transform trnfGrid = m_trnfPnlMemSprt.Find("Panel/Grid");
		int nCnt = trnfGrid.childCount;
		// Only the master sees approve and reject; the visit button appears on every application
		// row.
		bool bMaster = (m_nGrd == (int)EUnion.GUILD_MASTER);

		for (int i = 0; i < list.Count; i++)
		{
			CGuildAppVO appVO = list[i];
			Transform trnfItem = (i < nCnt) ? trnfGrid.GetChild(i) : NewListItem(m_trnfGAppItemPrf, trnfGrid);

			trnfItem.name = i.ToString("000#") + ":GAppItem:" + appVO.AccountNo;
			DisplayProfile(trnfItem, appVO.Photo);
			trnfItem.Find("Nm").GetComponent<UILabel>().text = string.Format("Lv{0} ", appVO.Level) + appVO.Nickname;
			trnfItem.Find("Label").GetComponent<UILabel>().text = string.Format("最終ログイン{0}前", appVO.LastVisitDate);

			SetItemButton(trnfItem, "ButtonVst", true, VisitMemberHandler);
			SetItemButton(trnfItem, "ButtonApprove", bMaster, OpenApproveGuildMemberConfirm);
			SetItemButton(trnfItem, "ButtonReject", bMaster, OpenRejectGuildMemberConfirm);
		}
		DeleteListItems(trnfGrid, nCnt, list.Count);

		m_trnfPnlMemSprt.Find("Count").GetComponent<UILabel>().text = string.Format("申請 {0}件", list.Count);
	}

	// メンバー・申請タブ (Tab1, Tab2): 項目のプレハブが違うので一覧を空にしてから
	public void SelectMemberTabHandler()
	{
		// Removes every row (nUse 0), because both list views reuse rows by position and would
		// otherwise rewrite rows built from the other tab's prefab.
		Transform trnfGrid = m_trnfPnlMemSprt.Find("Panel/Grid");
		DeleteListItems(trnfGrid, trnfGrid.childCount, 0);
		m_trnfIndc.gameObject.SetActive(true);
		// UIButton.current is the tab that fired. Only a button named Tab2 loads applications; any
		// other caller loads members.
		if (UIButton.current.name == "Tab2")
			CGameProxy.Instance.GetGuildAppList(m_guildVO.GuildCode);
		else
			CGameProxy.Instance.GetGuildMemList(m_guildVO.GuildCode);
	}

	// 一覧の項目を作る
	private Transform NewListItem(Transform trnfPrf, Transform trnfGrid)
	{
		// Assigning parent keeps the world scale, so localScale is reset to 1 afterwards to size
		// the row under the grid.
		Transform trnfItem = Instantiate(trnfPrf, trnfGrid.position, Quaternion.identity) as Transform;
		trnfItem.parent = trnfGrid;
		trnfItem.localScale = new Vector3(1, 1, 1);
		return trnfItem;
	}

	// 余った項目を消す
	private void DeleteListItems(Transform trnfGrid, int nCnt, int nUse)
	{
		// Walks from the last child down to index nUse, so each removal leaves the lower indices
		// still to visit unchanged. DestroyImmediate is used because Destroy takes effect only at
		// the end of the frame, and Reposition would still lay out the removed rows. When nCnt is
		// no more than nUse, nothing is removed but the grid is still repositioned.
		for (int i = nCnt - 1; i >= nUse; i--)
		{
			DestroyImmediate(trnfGrid.GetChild(i).gameObject);
		}
		trnfGrid.GetComponent<UIGrid>().Reposition();
	}

	// プロフィール画像
	private void DisplayProfile(Transform trnfItem, string sUrl)
	{
		// The literal text "null" counts as a missing URL and shows the placeholder image.
		if (sUrl == null || sUrl == string.Empty || sUrl == "null")
		{
			trnfItem.Find("Profile/Img").gameObject.SetActive(true);
			trnfItem.Find("Profile/Texture").gameObject.SetActive(false);
		}
		else
		{
			trnfItem.Find("Profile/Img").gameObject.SetActive(false);
			trnfItem.Find("Profile/Texture").gameObject.SetActive(true);
			// The image coroutine runs on this controller, not on the row.
			StartCoroutine(LoadImage(trnfItem.Find("Profile/Texture").GetComponent<UITexture>(), sUrl));
		}
	}

	// 項目のボタン表示とコールバック
	private void SetItemButton(Transform trnfItem, string sBtn, bool bShow, EventDelegate.Callback callback)
	{
		Transform trnfBtn = trnfItem.Find(sBtn);
		trnfBtn.gameObject.SetActive(bShow);
		if (bShow)
		{
			UIButton btn = trnfBtn.GetComponent<UIButton>();
			// Removing before adding keeps a reused row from holding the same handler twice.
			// Hidden buttons keep whatever callbacks they already had.
			EventDelegate.Remove(btn.onClick, callback);
			EventDelegate.Add(btn.onClick, callback);
		}
	}

	// 押されたボタンの項目のアカウント番号
	private long GetItemAccountNo()
	{
		// Reads the name of the pressed button's parent row. For "0003:GMemItem:12345" it sets
		// m_nIdx to 3 and returns 12345. A name without three colon-separated parts makes the
		// parse throw.
		string[] sArr = UIButton.current.transform.parent.name.Split(':');
		m_nIdx = int.Parse(sArr[0]);
		return long.Parse(sArr[2]);
	}

	//---------------------------------------------------------
	// メンバー訪問
	//---------------------------------------------------------
	public void VisitMemberHandler()
	{
		// Parses the account number the same way as GetItemAccountNo, but leaves m_nIdx unchanged.
		long lnAcntNo = long.Parse(UIButton.current.transform.parent.name.Split(':')[2]);

		m_nScene = 99;
		CGameProxy.Instance.VisitedUserId = lnAcntNo.ToString();
		CGameProxy.Instance.PreviousSceneName = "guildMain";
		CGameProxy.Instance.ExeLoadLevelAsync("visit");
	}
	#endregion

	#region Eject
	//---------------------------------------------------------
	// 追放確認
	//---------------------------------------------------------
	public void OpenEjectGuildMemberConfirm()
	{
		// The target goes into a field because the confirm callbacks take no arguments.
		m_lnMemNo = GetItemAccountNo();
		OpenConfirm("このメンバーをギルドから追放しますか？", 6, EjectGuildMember, CloseEjectGuildMemberConfirm);
	}

	public void CloseEjectGuildMemberConfirm()
	{
		CloseConfirm(EjectGuildMember, CloseEjectGuildMemberConfirm);
	}

	private void EjectGuildMember()
	{
		// Closes the dialog first, then shows the indicator until EjectGuildMemberFinishHandler
		// runs.
		CloseEjectGuildMemberConfirm();
		m_trnfIndc.gameObject.SetActive(true);
		CGameProxy.Instance.EjectGuildMember(m_guildVO.GuildCode, m_lnMemNo);
	}

	private void EjectGuildMemberFinishHandler(int nRet, long lnMemNo)
	{
		m_trnfIndc.gameObject.SetActive(false);
		// A negative result means failure; zero or above counts as success.
		if (nRet < 0)
		{
			Alert("追放できませんでした。");
			return;
		}
		// Removes the member stored in m_lnMemNo from the cached guild data, then refetches the
		// list. The refetch redraws the grid and hides the indicator again.
		m_guildVO.DeleteGuildMember(m_lnMemNo);
		Alert("メンバーを追放しました。");
		m_trnfIndc.gameObject.SetActive(true);
		CGameProxy.Instance.GetGuildMemList(m_guildVO.GuildCode);
	}
	#endregion

	#region Delegate Master
	//---------------------------------------------------------
	// マスター委任確認
	//---------------------------------------------------------
	public void OpenDelegateGuildMasterConfirm()
	{
		m_lnMemNo = GetItemAccountNo();
		OpenConfirm("このメンバーにギルドマスターを委任しますか？", 7, DelegateGuildMaster, CloseDelegateGuildMasterConfirm);
	}

	public void CloseDelegateGuildMasterConfirm()
	{
		CloseConfirm(DelegateGuildMaster, CloseDelegateGuildMasterConfirm);
	}

	private void DelegateGuildMaster()
	{
		CloseDelegateGuildMasterConfirm();
		m_trnfIndc.gameObject.SetActive(true);
		CGameProxy.Instance.DelegateGuildMaster(m_guildVO.GuildCode, m_lnMemNo);
	}

	private void DelegateGuildMasterFinishHandler(int nRet)
	{
		m_trnfIndc.gameObject.SetActive(false);
		if (nRet < 0)
		{
			Alert("委任できませんでした。");
			return;
		}
		// Lowering the local grade before the refetch makes the redraw hide the eject and delegate
		// buttons and show withdraw on the user's own row.
		m_nGrd = (int)EUnion.GUILD_SUBOFFICE;
		Alert("ギルドマスターを委任しました。");
		m_trnfIndc.gameObject.SetActive(true);
		CGameProxy.Instance.GetGuildMemList(m_guildVO.GuildCode);
	}
	#endregion

	#region Withdraw
	//---------------------------------------------------------
	// 脱退確認
	//---------------------------------------------------------
	public void OpenWithdrawGuildMemberConfirm()
	{
		OpenConfirm("ギルドから脱退しますか？", 8, WithdrawGuildMember, CloseWithdrawGuildMemberConfirm);
	}

	public void CloseWithdrawGuildMemberConfirm()
	{
		CloseConfirm(WithdrawGuildMember, CloseWithdrawGuildMemberConfirm);
	}

	private void WithdrawGuildMember()
	{
		CloseWithdrawGuildMemberConfirm();
		m_trnfIndc.gameObject.SetActive(true);
		CGameProxy.Instance.WithdrawGuildMember(m_guildVO.GuildCode);
	}

	private void WithdrawGuildMemberFinishHandler(int nRet)
	{
		m_trnfIndc.gameObject.SetActive(false);
		if (nRet < 0)
		{
			Alert("脱退できませんでした。");
			return;
		}
		// ギルドを抜けたのでメインへ
		m_nScene = 99;
		CGameProxy.Instance.PreviousSceneName = "guildMain";
		CGameProxy.Instance.ExeLoadLevelAsync("main");
	}
	#endregion

	#region Approve / Reject
	//---------------------------------------------------------
	// 加入承認確認
	//---------------------------------------------------------
	public void OpenApproveGuildMemberConfirm()
	{
		// Stores the applicant's account number, read from the row name in the same way as for
		// member rows.
		m_lnAppNo = GetItemAccountNo();
		OpenConfirm("このユーザーの加入を承認しますか？", 9, ApproveGuildMember, CloseApproveGuildMemberConfirm);
	}

	public void CloseApproveGuildMemberConfirm()
	{
		CloseConfirm(ApproveGuildMember, CloseApproveGuildMemberConfirm);
	}

	private void ApproveGuildMember()
	{
		CloseApproveGuildMemberConfirm();
		m_trnfIndc.gameObject.SetActive(true);
		CGameProxy.Instance.ApproveGuildMember(m_guildVO.GuildCode, m_lnAppNo);
	}

	private void ApproveGuildMemberFinishHandler(List<CGuildMemVO> listMem, List<CGuildAppVO> list, int nRet)
	{
		m_trnfIndc.gameObject.SetActive(false);
		if (nRet < 0)
		{
			Alert("承認できませんでした。");
			return;
		}
		// The returned application list replaces m_appList and redraws the rows in place. The
		// member list passed in is not drawn here.
		m_appList = list;
		DisplayGuildAppList(list);
		Alert("加入を承認しました。");
	}

	//---------------------------------------------------------
	// 加入拒否確認
	//---------------------------------------------------------
	public void OpenRejectGuildMemberConfirm()
	{
		m_lnAppNo = GetItemAccountNo();
		OpenConfirm("このユーザーの加入を拒否しますか？", 10, RejectGuildMember, CloseRejectGuildMemberConfirm);
	}

	public void CloseRejectGuildMemberConfirm()
	{
		CloseConfirm(RejectGuildMember, CloseRejectGuildMemberConfirm);
	}

	private void RejectGuildMember()
	{
		CloseRejectGuildMemberConfirm();
		m_trnfIndc.gameObject.SetActive(true);
		CGameProxy.Instance.RejectGuildMember(m_guildVO.GuildCode, m_lnAppNo);
	}

	private void RejectGuildMemberFinishHandler(List<CGuildAppVO> list, int nRet)
	{
		m_trnfIndc.gameObject.SetActive(false);
		if (nRet < 0)
		{
			Alert("拒否できませんでした。");
			return;
		}
		// Same as approval: the returned application list is stored and redrawn.
		m_appList = list;
		DisplayGuildAppList(list);
		Alert("加入を拒否しました。");
	}
	#endregion

	#region Attend
	//---------------------------------------------------------
	// 出席ポップアップ
	//---------------------------------------------------------
	public void OpenAttendPopup()
	{
		// Saves the current scene number so CloseAttendPopup can restore it; the number stays 11
		// while the popup is open.
		m_nOldScene = m_nScene;
		m_nScene = 11;
		m_trnfPnlAttdSprt.parent.gameObject.SetActive(true);
		m_trnfIndc.gameObject.SetActive(true);
		CGameProxy.Instance.GetGuildAttend(m_guildVO.GuildCode);
	}

	// 出席チェック (ButtonAttd)
	public void AddGuildAttd()
	{
		// Sends the attendance check without showing the indicator.
		CGameProxy.Instance.AddGuildAttd(m_guildVO.GuildCode);
	}

	public void CloseAttendPopup()
	{
		m_trnfPnlAttdSprt.parent.gameObject.SetActive(false);
		m_nScene = m_nOldScene;
	}

	// 出席情報取得完了 (出席チェック完了と同じ表示)
	private void GetGuildAttendFinishHandler(int nTodayAttdCnt, int nAttdedCnt, int nToday, int nTotAttdedCnt, int nRwdsCnt, CGuildMemVO memVO, int nType)
	{
		// Reuses the display of a finished attendance check, passing 0 as its last argument.
		AddGuildAttendFinishHandler(nTodayAttdCnt, nAttdedCnt, nToday, nTotAttdedCnt, nRwdsCnt, memVO, nType, 0);
	}
	#endregion
}
