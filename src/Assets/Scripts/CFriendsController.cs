/*
 * Runs the friends screen, which has four tab panels: Panel1 and Panel3 list game friends with
 * gift buttons, Panel2 lists invitable non-players, and Panel4 holds the nickname search and
 * recommended users. It also handles a long-press delete confirmation, help pages, alerts and
 * toasts. Awake caches the UI tree and the two reusable grids, Start subscribes handlers to
 * CGameProxy.Instance events, and OnDestroy removes them. Most actions send a request through
 * CGameProxy.Instance, a command object or MobbloGameLib.Game.Instance, and a handler then
 * rebuilds a grid or updates counters. Each row carries its list index after a colon in its name,
 * and click handlers parse it back. m_nScene records the open overlay so Escape and the close
 * methods know what to undo.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LitJson;

public class CFriendsController : MonoBehaviour
{
    #region Members
    /// <summary>
    /// Upper bound on recommended users asked for in BeginFriendRecomUsers. DisplayCheck also uses
    /// it as its third threshold, so changing it moves that check mark away from 10 invitations.
    /// </summary>
    private const int kMaxRecomUser = 10;
    
    private Transform m_trnfRoot;
    private Transform m_trnfTopUI;
    private Transform m_trnfItemPrf;                 //Mobblo Game Friend UI Plate Mobblo Friends                
    private Transform m_trnfItemPrf2;                // No Game Friend UI Plate (Invite Friend)       
    /// <summary>
    /// Cloned for each new Panel4 row in GetFriendsListByNicknameFinishHandler.
    /// </summary>
    private Transform m_trnfItemPrf3;                // Game Friend UI Plate (Register Friend)        

    // Friends Generic UI
    private Transform m_trnfFriends;
    private Transform m_trnfGrid1;
    /// <summary>
    /// Reusable grid for Panel1, filled with FriendMobbloCellData; Awake gives it its cell class
    /// before any data is added.
    /// </summary>
    private UIReuseGrid m_grid1;
    /// <summary>
    /// Panel2's grid is a plain UIGrid whose rows are built by hand in
    /// OnMobbloLib_GetGameUserFriend_Finished.
    /// </summary>
    private Transform m_trnfGrid2;
    private Transform m_trnfGrid3;
    /// <summary>
    /// Reusable grid for Panel3, filled with FriendCellData and drawn by FriendCell.
    /// </summary>
    private UIReuseGrid m_grid3;

    /// <summary>
    /// Holds the state to restore when help, an alert or the alarm closes.
    /// </summary>
    private int m_nOldScene;
    /// <summary>
    /// Current overlay state read by PrevScene: 0 is the main view, 2 the delete confirmation, 90
    /// help, and 99 an alert, the alarm or a scene change in progress.
    /// </summary>
    private int m_nScene;

    /// <summary>
    /// Tells GoFriendVisit which list a row index belongs to: true after the Panel3 list is built
    /// (m_frndList), false after a search or recommendation load (m_frndList2).
    /// </summary>
    private bool m_bFrnd = true;
    /// <summary>
    /// Row index of the friend being deleted, parsed from m_trnfDel's name in DelFriend.
    /// </summary>
    private int m_nSelIdx = -1;

    /// <summary>
    /// Whole response of the invitable-friends request; InviteNoGameFriends reads data[n].muid from
    /// it by row index.
    /// </summary>
    private JsonData m_jFriendsList = new JsonData();               // Mobblo Friend Json Data 
    
    public string GetSPointSndLst
    {
        get { return sSPointSndLst; }       // 送付したフレンドID ***     
    }
    /// <summary>
    /// Set from the sIds of a successful SP send in AddSPointFinishHandler and exposed read-only.
    /// </summary>
    private string sSPointSndLst;       // 送付したフレンドID

    public string GetInvitSndLst
    {
        get { return sInvitSndLst; }       // 招待状を送付したフレンドID ***    
    }
    /// <summary>
    /// Set from the sIds of a successful invitation in AddSPointFinishHandler and exposed
    /// read-only.
    /// </summary>
    private string sInvitSndLst;       // 招待状を送付したフレンドID

    /// <summary>
    /// Sorted by last login in GetFriendsListFinishHandler, so Panel3 cell i refers to element i
    /// here; DelFriend removes entries to keep that match.
    /// </summary>
    private List<CFriendVO> m_frndList;                     // Game Friend List        既にゲームで使っているフレンド       
    /// <summary>
    /// Last search or recommendation result; AddFriend and GoFriendVisit index it by row number.
    /// </summary>
    private List<CFriendVO> m_frndList2;                     // Find Game Friend List(NICKNAME)   検索(ゲーム名)によってフレンド探し        
    private List<CFriendVO> m_frndRecomUsers;               // Recommended Friend List 最近ログインをログインするフレンド   
    /// <summary>
    /// Ids that arrive with the Panel3 list; a friend whose UserId appears here gets SpState 1.
    /// </summary>
    private List<string> m_sSpointList;                     // Today Gift List  今日フレンドにSPを送付したこと ***    

    /// <summary>
    /// Cell data removed by DelFriend, appended once per removal.
    /// </summary>
    private List<IReuseCellData> m_delFriendList;

    /// <summary>
    /// Tutorial bundle from which the help image helpers load atlases.
    /// </summary>
    private AssetBundle m_bundleTuto;           // Tutorial ***

    /// <summary>
    /// Row pressed last, captured by OnPressHandler; its name gives the index for ConfirmTeam and
    /// DelFriend.
    /// </summary>
    private Transform m_trnfDel;
    /// <summary>
    /// Search row index of the pending add request, matched against row names when the result
    /// arrives.
    /// </summary>
    private int m_nIndex;
    /// <summary>
    /// Invitations left today: 20 minus data.today from GetInviteEvent's answer.
    /// InviteNoGameFriends refuses to send at 0 or below.
    /// </summary>
    private int m_nTodayInviteCount;
    /// <summary>
    /// Nickname of the last target, used by the toasts and by the per-friend SP limit alert.
    /// </summary>
    private string m_tempNickname;
    /// <summary>
    /// SP still sendable today at 5 per send: with 3 sends used it is (20 - 3) * 5 = 85.
    /// AddSPointHandler blocks only when it is exactly 0.
    /// </summary>
    private int m_nAvbSPoint;
    /// <summary>
    /// Invitations left today, 20 minus the used count from SPointFinishHandler or
    /// AddSPointFinishHandler.
    /// </summary>
    private int m_nAvbInv;
    /// <summary>
    /// Sends used today as reported by the last successful SP send; ProcessToast shows 20 minus it.
    /// </summary>
    private int m_nCnt;
    /// <summary>
    /// Help paging state set by OpenHelp: page count, current 1-based page and which help set
    /// ProcessHelp draws.
    /// </summary>
    private int m_nMaxPg;
    private int m_nCurPg;
    private int m_nHelpDv;
    #endregion

    void Awake()
    {
        // Awake runs before Start, so the cached transforms and both grids exist before any
        // CGameProxy event reaches a handler. The scene must contain a "UI Root" object with
        // PanelWindow/TopUI and PanelFriends children, or these lookups throw.
        m_delFriendList = new List<IReuseCellData>();
        m_trnfRoot      = GameObject.Find("UI Root").transform;
        m_trnfTopUI     = m_trnfRoot.Find("PanelWindow/TopUI");
        
        m_trnfItemPrf  = Resources.Load("FriendItem", typeof(Transform)) as Transform;
        m_trnfItemPrf2 = Resources.Load("FriendItem2", typeof(Transform)) as Transform;
        m_trnfItemPrf3 = Resources.Load("FriendItem3", typeof(Transform)) as Transform;
        
        m_trnfFriends = m_trnfRoot.Find("PanelFriends");
        m_trnfGrid1   = m_trnfFriends.Find("Panel1/PanelView/Grid");
        m_grid1       = m_trnfGrid1.GetComponent<UIReuseGrid>();
        // Each reusable grid is told which cell class renders its items; Panel3 uses FriendCell
        // below.
        m_grid1.m_CellType  = typeof(FriendMobbloCell);

        m_trnfGrid2   = m_trnfFriends.Find("Panel2/PanelView/Grid");

        m_trnfGrid3   = m_trnfFriends.Find("Panel3/PanelView/Grid");
        m_grid3       = m_trnfGrid3.GetComponent<UIReuseGrid>();
        m_grid3.m_CellType = typeof(FriendCell);
    }

	// Use this for initialization
	void Start() 
    {
        // Loaded once here for ChangeHelpBackgroundImage and ChangeHelpForegroundText, which load
        // atlases from it.
        m_bundleTuto = CGameProxy.Instance.GetAssetBundle("Tuto001.unity3d");       // Tutorial ***

        // Each handler subscribed here is removed again in OnDestroy, so a new subscription needs
        // its matching removal there.
        CGameProxy.Instance.UpdateResource          += UpdateResourceHandler;
        CGameProxy.Instance.UpdateMessage           += UpdateMessageHandler;
        CGameProxy.Instance.Finish                  += FinishHandler;
        CGameProxy.Instance.UpdatePostBox           += UpdatePostBoxHandler;
        CGameProxy.Instance.AddSPointFinish         += AddSPointFinishHandler;
        CGameProxy.Instance.SPointFinish            += SPointFinishHandler;
        CGameProxy.Instance.GetFriendsListByNicknameFinish  += GetFriendsListByNicknameFinishHandler;
        CGameProxy.Instance.GetFriendsListFinish    += GetFriendsListFinishHandler;
        CGameProxy.Instance.AddFriendFinish         += AddFriendFinishHandler;
        CGameProxy.Instance.DelFriendFinish         += DelFriendFinishHandler;

        // Called directly so the top bar shows wing, gold and diamond values before any update
        // event arrives.
        UpdateResourceHandler();

        // The screen opens on Panel3, with Panels 1 and 2 hidden.
        m_trnfRoot.Find("PanelFriends/Panel1").gameObject.SetActive(false);
        m_trnfRoot.Find("PanelFriends/Panel2").gameObject.SetActive(false);
        m_trnfRoot.Find("PanelFriends/Panel3").gameObject.SetActive(true);

        // Syncs the postbox badge with the proxy's current flag instead of waiting for the next
        // UpdatePostBox event.
        UpdatePostBoxHandler(CGameProxy.Instance.IsNewPost);
	}
    /// <summary>
    /// イベント削除
    /// </summary>
    void OnDestroy()
    {
        // Clears the static backquote-separated id list that AddSPointHandler appends to, so the
        // next visit to this screen starts fresh.
        FriendMobbloCellData.sIds = string.Empty;
        // If the proxy still exists, every subscription from Start is removed so it keeps no
        // delegate to this destroyed component.
        if (CGameProxy.Instance != null)
        {
            CGameProxy.Instance.GetFriendsListByNicknameFinish -= GetFriendsListByNicknameFinishHandler;
            CGameProxy.Instance.SPointFinish -= SPointFinishHandler;
            CGameProxy.Instance.AddSPointFinish -= AddSPointFinishHandler;
            CGameProxy.Instance.UpdatePostBox -= UpdatePostBoxHandler;
            CGameProxy.Instance.Finish -= FinishHandler;
            CGameProxy.Instance.UpdateMessage -= UpdateMessageHandler;
            CGameProxy.Instance.UpdateResource -= UpdateResourceHandler;
            CGameProxy.Instance.GetFriendsListFinish -= GetFriendsListFinishHandler;
            
            CGameProxy.Instance.AddFriendFinish -= AddFriendFinishHandler;
            CGameProxy.Instance.DelFriendFinish -= DelFriendFinishHandler;
        }
    }
    #region イベントハンドラー
    // Update is called once per frame
    void Update()
    {
        // Escape, which Unity also reports for the Android back key, goes through PrevScene.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            PrevScene();
        }

        // Long press: OnPressHandler sets m_bPress, and after 2 seconds of accumulated frame time
        // the delete confirmation opens once. OnReleaseHandler clears the flag and the timer, so a
        // shorter press does nothing.
        if (m_bPress)
        {
            m_fTerm     += Time.deltaTime;
            if (m_fTerm >= 2.0f)
            {
                m_bPress    =false;
                m_fTerm     = 0.0f;
                OpenDeleteFriend();
            }
        }
    }

    /// <summary>
    /// 戻りボタン
    /// </summary>
    public void PrevScene()
    {
        // Only states 0, 2 and 90 react. In state 99 (alert, alarm or scene load) the back key is
        // ignored, so an alert must be closed with its own button.
        switch (m_nScene)
        {
            case 0:
                GoBack();
                break;
            case 2:
                CloseConfirm();
                break;
            case 90:
                CloseHelp();
                break;
        }
    }
    #endregion
    #region SP Get / Send
    /// <summary>
    /// 今日送ったSP, 招待状数取得              招待状のカウント  ** 追加 
    /// </summary>
    /// <param name="nDv"></param>
    private void GetSPointTodayCount(int nDv)
    {
        // Tab 3 asks for the same count as division 1, and other divisions pass straight through.
        // The answer comes back in SPointFinishHandler.
        if (nDv == 3)
        {
            CGameProxy.Instance.GetSPointTodayCount(1);
        }
        else
        {
            CGameProxy.Instance.GetSPointTodayCount(nDv);
        }

    }
    /// <summary>
    /// 今日SP送ったのフレンドリスト                
    /// </summary>
    /// <param name="sIds"></param>
    private void SPointFinishHandler(int nDv, int nCnt, string sIds, int nTot)
    {
        // Divisions 1 and 3 share the SP counter: with nCnt = 4 sends used, m_nAvbSPoint is (20 -
        // 4) * 5 = 80 and the label shows 16/20. Division 1 then calls the proxy's
        // GetGameFriendsList, and division 3 calls GetGameFriendList.
        if (nDv == 1)
        {
            m_nAvbSPoint = (20 - nCnt) * 5;
            m_trnfRoot.Find("PanelFriends/Panel3/Bg/TodayCount").GetComponent<UILabel>().text = string.Format("今日の送付可能回数:{0}/{1} ", 20 - nCnt, 20);
            CGameProxy.Instance.GetGameFriendsList();
        }
        else if (nDv == 3)
        {
            m_nAvbSPoint = (20 - nCnt) * 5;
            m_trnfRoot.Find("PanelFriends/Panel3/Bg/TodayCount").GetComponent<UILabel>().text = string.Format("今日の送付可能回数:{0}/{1} ", 20 - nCnt, 20);
            CGameProxy.Instance.GetGameFriendList();
        }
        else
        {
            // Any other division is the invitation counter: 20 minus the used count, shown on
            // Panel2 with the total.
            m_nAvbInv = 20 - nCnt;
            m_trnfRoot.Find("PanelFriends/Panel2/Bg/TodayCount").GetComponent<UILabel>().text = string.Format("今日の送付可能招待状:{0}/{1} ", 20 - nCnt, 20);
            m_trnfRoot.Find("PanelFriends/Panel2/Bg/TotalInvite").GetComponent<UILabel>().text = "Total Invite : " + nTot;
        }
    }
    #endregion
    #region Home / Back 
    /// <summary>
    /// 戻りタップ
    /// </summary>
    public void GoBack()
    {
        // State 99 stops PrevScene from acting while the previous scene loads.
        m_nScene = 99;
        CGameProxy.Instance.ExeLoadLevelAsync(CGameProxy.Instance.PreviousSceneName);
    }
    #endregion
    #region Select tabs
    /// <summary>
    /// 上のフレンドタブ選択 ** 追加 - Unity Event System
    /// </summary>
    public void SelectTabHandler()
    {
        // Only a toggle whose value is now true is handled, so deselecting a tab changes nothing.
        if (UIToggle.current.value)
        {
            // The tab number is the last character of the toggle's name, so a toggle named Tab3
            // gives 3; only one-digit suffixes fit.
            int nIdx = int.Parse(UIToggle.current.name.Substring(UIToggle.current.name.Length-1));
            if (nIdx == 1)               // Game Friend List
            {
                Transform trnfGrid = m_trnfRoot.Find("PanelFriends/Panel1/PanelView/Grid");
                m_trnfRoot.Find("PanelFriends/Panel1").gameObject.SetActive(true);
                m_trnfRoot.Find("PanelFriends/Panel2").gameObject.SetActive(false);
                m_trnfRoot.Find("PanelFriends/Panel3").gameObject.SetActive(false);
                m_trnfRoot.Find("PanelFriends/Panel4").gameObject.SetActive(false);

                // Panel1 is fetched only while its grid has no children, so returning to the tab
                // keeps the rows already built.
                if (trnfGrid.childCount == 0)               // 照合 ***   
                {
                    GetSPointTodayCount(nIdx);
                }
            }
            else if (nIdx == 2)          // Another Game Friend List
            {
                m_trnfRoot.Find("PanelFriends/Panel1").gameObject.SetActive(false);
                m_trnfRoot.Find("PanelFriends/Panel2").gameObject.SetActive(true);
                m_trnfRoot.Find("PanelFriends/Panel3").gameObject.SetActive(false);
                m_trnfRoot.Find("PanelFriends/Panel4").gameObject.SetActive(false);
                // Panel2 is requested again each time its tab is selected.
                DisplayNoGameFriendsList();
            }
            else if (nIdx == 3)          // Friend
            {
                // Requests the friend list, then today's SP count through GetSPointTodayCount(3),
                // whose handler requests a list again.
                GetGameFriendsList();
                m_trnfRoot.Find("PanelFriends/Panel1").gameObject.SetActive(false);
                m_trnfRoot.Find("PanelFriends/Panel2").gameObject.SetActive(false);
                m_trnfRoot.Find("PanelFriends/Panel3").gameObject.SetActive(true);
                m_trnfRoot.Find("PanelFriends/Panel4").gameObject.SetActive(false);

                GetSPointTodayCount(nIdx);
            }
            else if (nIdx == 4)
            {
                // Clears the search box and loads recommended users into Panel4.
                DisplaySearchFriend();
                m_trnfRoot.Find("PanelFriends/Panel1").gameObject.SetActive(false);
                m_trnfRoot.Find("PanelFriends/Panel2").gameObject.SetActive(false);
                m_trnfRoot.Find("PanelFriends/Panel3").gameObject.SetActive(false);
                m_trnfRoot.Find("PanelFriends/Panel4").gameObject.SetActive(true);
            }
        }
    }
    #endregion
    #region Game Friends List
    /// <summary>
    /// ゲームフレンドのフレンドの取得完了時呼ばれるハンドラー
    /// </summary>
    /// <param name="nDv"></param>
    private void FinishHandler(int nDv)
    {
        // Division 1 rebuilds Panel1 from the proxy's GameFriendsList using
        // FriendMobbloCellData.sIds. Any other division requests today's count for that division.
        if (nDv == 1)               // Display Game Friends List
        {
            DisplayGameFriendsList(FriendMobbloCellData.sIds);
        }
        else
        {
            GetSPointTodayCount(nDv);
        }
    }
    /// <summary>
    /// 1==> Game Friend Visit Mobblo
    /// ミブロフレンド訪問
    /// </summary>
    private void GoFriendVisitMobblo()
    {
        // Row names end in a colon and the list index: FriendItem:0007 parses to 7, which indexes
        // the proxy's GameFriendsList data array.
        int nIdx = int.Parse(UIButton.current.transform.parent.name.Split(':')[1]);
        CGameProxy.Instance.VisitedUserId = CGameProxy.Instance.GameFriendsList["data"][nIdx]["muid"].ToString();
        m_nScene = 99;
        // Records this screen as the previous scene before the load; GoBack loads whatever name
        // that property holds.
        CGameProxy.Instance.PreviousSceneName = "friend";
        CGameProxy.Instance.ExeLoadLevelAsync("visit");
    }
    #endregion
    #region Game UserName Search
    /// <summary>
    /// ゲーム内ユーザー名検索 
    /// </summary>
    private void DisplaySearchFriend()
    {
        // Sets m_bFrnd to false so visits from Panel4 rows index m_frndList2, then requests
        // recommended users to fill the list.
        m_trnfRoot.Find("PanelFriends/Panel4/Bg/NoFrnd").gameObject.SetActive(false);
        UIInput uiInput = m_trnfRoot.Find("PanelFriends/Panel4/Input").GetComponent<UIInput>();
        uiInput.value   = string.Empty;

        m_bFrnd     = false;
        BeginFriendRecomUsers();
    }

    /// <summary>
    /// おすすめのユーザー更新  ** 追加
    /// </summary>
    public void RefreshRecomUsers()
    {
        m_trnfRoot.Find("PanelFriends/Panel4/Bg/NoFrnd").gameObject.SetActive(false);
        UIInput uiInput = m_trnfRoot.Find("PanelFriends/Panel4/Input").GetComponent<UIInput>();
        uiInput.value = string.Empty;

        m_bFrnd = false;
        Transform trnfParent    = m_trnfRoot.Find("PanelFriends/Panel4/PanelView/Grid");
        UIGrid uiGrid           = trnfParent.GetComponent<UIGrid>();
        int nCnt                = trnfParent.childCount;
        // Removing child 0 nCnt times empties the grid because DestroyImmediate detaches each
        // child at once. A deferred Destroy would leave child 0 in place, and the same object
        // would be picked every time.
        for (int i = 0; i < nCnt; i++)
        {
            GameObject.DestroyImmediate(trnfParent.GetChild(0).gameObject);
        }
        
        // Repositioning and refreshing the panel make the emptied view draw before the new results
        // arrive.
        trnfParent.GetComponent<UIGrid>().Reposition();
        trnfParent.parent.GetComponent<UIPanel>().Refresh();

        BeginFriendRecomUsers();
    }
    /// <summary>
    /// 最近ログイン会員更新 (Recently logged member renewal)
    /// </summary>
    private void BeginFriendRecomUsers()
    {
        // Asks for at most kMaxRecomUser (10) users for this account; the reply comes through the
        // Finished event.
        FriendRecomUsersCommand cmd = new FriendRecomUsersCommand();
        cmd.Finished += OnBeginFriendRecomUsersCommand_Finished;
        cmd.accountNo = CGameProxy.Instance.AccountNo;
        cmd.maxCount = kMaxRecomUser;
        cmd.Send();
    }
    /// <summary>
    /// A failed command leaves Panel4 as it is. On success the users are sorted with
    /// CFriendVO.compareLastLogIn and passed to the search handler, so they become m_frndList2 and
    /// get the same Visit and Add buttons as search results.
    /// </summary>
    private void OnBeginFriendRecomUsersCommand_Finished(object sender, EventArgs e)
    {
        FriendRecomUsersCommand cmd = (FriendRecomUsersCommand)sender;
        if (!cmd.isOK)
        {
            return;
        }
        FriendRecomUsersResponse response = cmd.response as FriendRecomUsersResponse;
        List<CFriendVO> recomUsers = response.recomUsersList;
        recomUsers.Sort(CFriendVO.compareLastLogIn);
        GetFriendsListByNicknameFinishHandler(recomUsers);
    }

    /// <summary>
    /// 1==> Game User Name Search
    /// ゲームユーザー名検索
    /// </summary>
    public void GetGameFriendsListByNickname()
    {
        UIInput uiInput = m_trnfRoot.Find("PanelFriends/Panel4/Input").GetComponent<UIInput>();
        // The trimmed text must be at least 2 characters, so "  a " trims to "a" and is refused
        // with an alert. The untrimmed value is what gets sent.
        if (uiInput.value.Trim().Length < 2)
        {
            Alert("検索は2文字からできます。");
            return;
        }

        CGameProxy.Instance.GetGameFriendsListByNickname(uiInput.value);
    }
    /// <summary>
    /// サーバーでゲームフレンドのリストを取得した時に呼ばれるハンドラー
    /// </summary>
    /// <param name="list"></param>
    private void GetFriendsListByNicknameFinishHandler(List<CFriendVO> list)
    {
        // Row i shows list[i] and is named FriendItem: plus i, so AddFriend and GoFriendVisit can
        // map a click back into m_frndList2.
        m_frndList2 = list;
        m_bFrnd = false;
        Transform trnfParent = m_trnfRoot.Find("PanelFriends/Panel4/PanelView/Grid");
        UIGrid uiGrid   = trnfParent.GetComponent<UIGrid>();
        int nCnt        = trnfParent.childCount;
        Transform trnfItem;
        for (int i = 0; i < list.Count; i++)
        {
            // Existing rows are reused in order, and only rows beyond the current child count are
            // created. Click handlers are attached once at creation, so recycled rows keep theirs.
            if (i < nCnt)       // Recycle
            {
                trnfItem = trnfParent.GetChild(i);
            }
            else                 // 新たな作成 create the new one 
            {
                trnfItem = Instantiate(m_trnfItemPrf3, new Vector3(0, 0, 0), Quaternion.identity) as Transform;
                uiGrid.AddChild(trnfItem);
                trnfItem.localScale = new Vector3(1, 1, 1);
                EventDelegate.Add(trnfItem.Find("ButtonVst").GetComponent<UIButton>().onClick, GoFriendVisit);
                EventDelegate.Add(trnfItem.Find("ButtonAdd").GetComponent<UIButton>().onClick, AddFriend);
            }
            
            trnfItem.Find("ButtonAdd").gameObject.SetActive(true);

            // The "000#" format pads to at least three digits: 7 becomes 0007 and 0 becomes 000,
            // and both parse back with int.Parse.
            trnfItem.name = "FriendItem:"+i.ToString("000#");
            DisplayGameFriendInfo(trnfItem, list[i]);
            trnfItem.Find("NoHero").gameObject.SetActive(false);
        }

        // Delete the extra part if there are item having remained
        if (nCnt > list.Count)
        {
            // Trailing rows are removed from the end: with 5 rows and 3 results, nLeft is 2 and
            // children 4 then 3 are destroyed, leaving rows 0 to 2 that were just filled.
            int nLeft = nCnt - list.Count;
            for (int i = 0; i < nLeft; i++)
            {
                Transform trnfLast = trnfParent.GetChild(nCnt - (i + 1));       // Last item count in order to remain deleting is executed
                GameObject.DestroyImmediate(trnfLast.gameObject);
            }
        }

        // 配置
        uiGrid.Reposition();
        // Check Friend
        if (list.Count == 0)
        {
            // An empty result shows the NoFrnd panel with a no-results message.
            // AddFriendFinishHandler reuses the same panel with another message once every row has
            // been added.
            m_trnfRoot.Find("PanelFriends/Panel4/Bg/NoFrnd").gameObject.SetActive(true);
            m_trnfRoot.Find("PanelFriends/Panel4/Bg/NoFrnd/Label").GetComponent<UILabel>().text = "検索結果がありません。";
        }
        else
        {
            m_trnfRoot.Find("PanelFriends/Panel4/Bg/NoFrnd").gameObject.SetActive(false);
        }
    }
    #endregion
    #region Game Friends List
    /// <summary>
    /// 1==> Game Friend List HTTP Communication
    /// ゲームフレンドリストを取得
    /// </summary>
    private void GetGameFriendsList()
    {
        // Thin wrapper over the proxy request; tab 3 and a successful SP send use it.
        CGameProxy.Instance.GetGameFriendList();
    }
    /// <summary>
    /// サーバーでゲームフレンドのリストを取得した時に呼ばれるハンドラー  *** 再
    /// frnd == friends
    /// </summary>
    /// <param name="list"></param>
    private void GetFriendsListFinishHandler(List<CFriendVO> list, List<string> spList)
    {
        // Marks Panel3's list as the one GoFriendVisit indexes.
        m_bFrnd     = true;
        Transform trnfGrayLeft  = m_trnfRoot.Find("PanelFriends/Panel3/Bg");
        Transform trnfParent    = m_trnfRoot.Find("PanelFriends/Panel3/PanelView/Grid");
        UIGrid uiGrid   = trnfParent.GetComponent<UIGrid>();
        int nCnt        = trnfParent.childCount;
        // The reusable grid is initialised only on its first fill. Later fills clear the existing
        // items first, and the clear is skipped while the grid has no child objects.
        if (!m_grid3.IsInit())
        {
            m_grid3.InitData();
        }

        if (m_trnfGrid3.childCount != 0)       // Don't clear initial items 
        {
            m_grid3.ClearItem(false);
        }
        // Sorting before storing keeps cell Index i equal to the position in m_frndList, which
        // DelFriend and AddSPointHandler rely on when they index by row.
        list.Sort(CFriendVO.compareLastLogIn);
        m_frndList = list;
        m_sSpointList = spList;
        FriendCellData cellData = null;
        for (int i = 0; i < list.Count; i++)
        {
            cellData = new FriendCellData();
            cellData.Index = i;

            // SpState becomes 1 when the friend's UserId is in today's sent list and 0 otherwise.
            // With an empty spList the loop never runs, and SpState keeps FriendCellData's
            // default.
            for (int j = 0; j < spList.Count; j++)
            {
                if (list[i].UserId == spList[j])
                {
                    cellData.SpState = 1;
                    break;
                }
                else
                {
                    cellData.SpState = 0;
                }
            }

            cellData.friendVO = list[i];
            
            // These delegates are bound by method name, so renaming GoFriendVisit, AddFriend,
            // AddSPointHandler, OnPressHandler or OnReleaseHandler breaks the row buttons without
            // a compile error.
            cellData.sEventClickVst = new EventDelegate(this, "GoFriendVisit");
            cellData.sEventClickAdd = new EventDelegate(this, "AddFriend");
            cellData.sEventClickSp = new EventDelegate(this, "AddSPointHandler");
            cellData.OnPressHandler = new EventDelegate(this, "OnPressHandler");
            cellData.OnReleaseHandler = new EventDelegate(this, "OnReleaseHandler");
            m_grid3.AddItem(cellData);
        }
        // The static FriendCell.m_isRefresh flag is raised only around the bulk cell update and
        // lowered right after, the same pattern DelFriend uses.
        FriendCell.m_isRefresh = true;
        m_grid3.UpdateAllCellData();
        FriendCell.m_isRefresh = false;
        // Panel3's NoFrnd message shows only for an empty list; DelFriendFinishHandler also shows
        // it when the last friend is removed.
        if (list.Count == 0)
        {
            trnfGrayLeft.Find("NoFrnd").gameObject.SetActive(true);
        }
        else
        {
            trnfGrayLeft.Find("NoFrnd").gameObject.SetActive(false);
        }
    }
    #endregion
    #region Long Tab Display Delete Button
    /// <summary>
    /// Long Tab Display Delete Button The number of friends 
    /// </summary>
    private bool    m_bPress;
    /// <summary>
    /// Seconds the current press has been held, accumulated in Update while m_bPress is set.
    /// </summary>
    private float   m_fTerm;
    /// <summary>
    /// Pressing a Panel3 row starts the long-press timer and remembers that row as the deletion
    /// target.
    /// </summary>
    private void OnPressHandler()
    {
        m_bPress = true;
        m_trnfDel = UIEventTrigger.current.transform;
    }
    /// <summary>
    /// Long tab release handler
    /// </summary>
    private void OnReleaseHandler()
    {
        // Releasing before 2 seconds cancels the pending delete.
        m_bPress    = false;
        m_fTerm     = 0.0f;
    }
    /// <summary>
    /// Called from Update when a press reaches 2 seconds.
    /// </summary>
    private void OpenDeleteFriend()
    {
        ConfirmTeam();
    }
    #endregion
    #region Friends Deletion Confirm
    /// <summary>
    /// フレンド削除Confirm パネル(Window)
    /// </summary>
    public void ConfirmTeam()
    {
        // Reuses the shared alert panel: the single Button230 is hidden, and No and Yes are shown
        // and wired to CloseConfirm and DelFriend. The nickname comes from the cell data at the
        // pressed row's index. State 2 lets the back key close the dialog.
        Transform trnfAlert     = GameObject.Find("UI Root").transform.Find("PanelAlert/Bg/Sprite");

        int nIdx        = int.Parse(m_trnfDel.name.Split(':')[1]);
        
        string sName    = (m_grid3.GetCellData(nIdx) as FriendCellData).friendVO.Nickname;
        UILabel uiLabel = trnfAlert.Find("Label").GetComponent<UILabel>();
        uiLabel.text    = string.Format("解除:{0}さん\n\nフレンドリストから削除しますか？", sName);
        
        trnfAlert.Find("Button230").gameObject.SetActive(false);
        Transform trnf;
        
        trnf    = trnfAlert.Find("ButtonNo");
        trnf.gameObject.SetActive(true);
        UIButton uiBtn  = trnf.GetComponent<UIButton>();
        EventDelegate.Add(uiBtn.onClick, CloseConfirm);
        
        trnf = trnfAlert.Find("ButtonYes");
        trnf.gameObject.SetActive(true);
        uiBtn = trnf.GetComponent<UIButton>();
        EventDelegate.Add(uiBtn.onClick, DelFriend);

        trnfAlert.parent.parent.gameObject.SetActive(true);
        m_nScene = 2;
    }
    /// <summary>
    /// Friend Deletion Confirm Close
    /// </summary>
    public void CloseConfirm()
    {
        // Returns the alert panel to its plain form (Button230 visible, No and Yes hidden), hides
        // it, detaches the two confirm handlers and sets state 0. DelFriendFinishHandler calls it
        // too, so the dialog closes when the server answers.
        Transform trnfAlert = GameObject.Find("UI Root").transform.Find("PanelAlert/Bg/Sprite");
        trnfAlert.Find("Button230").gameObject.SetActive(true);
        trnfAlert.Find("ButtonNo").gameObject.SetActive(false);
        trnfAlert.Find("ButtonYes").gameObject.SetActive(false);
        trnfAlert.parent.parent.gameObject.SetActive(false);

        UIButton uiBtn  = trnfAlert.Find("ButtonNo").GetComponent<UIButton>();
        EventDelegate.Remove(uiBtn.onClick, CloseConfirm);

        uiBtn = trnfAlert.Find("ButtonYes").GetComponent<UIButton>();
        EventDelegate.Remove(uiBtn.onClick, DelFriend);

        m_nScene = 0;
    }
    #endregion
    #region Item Display
    /// <summary>
    /// Game Friends information display
    /// </summary>
    /// <param name="trnfItem"></param>
    /// <param name="frndVO"></param>
    private void DisplayGameFriendInfo(Transform trnfItem, CFriendVO frndVO)
    {
        // Fills search and recommendation rows; LastUpdateDate is inserted into the label as
        // received.
        trnfItem.Find("Nicknm").GetComponent<UILabel>().text    = string.Format("Lv{0} ", frndVO.Level) + frndVO.Nickname;
        trnfItem.Find("Label").GetComponent<UILabel>().text     = string.Format("最終ログイン{0}前", frndVO.LastUpdateDate);

        string sUrl = frndVO.ProfileImage;
        // An empty or literal "null" URL shows the placeholder image. Otherwise the texture object
        // is shown, and a download starts only if the row is active in the hierarchy.
        if (sUrl == string.Empty || sUrl == "null")
        {
            trnfItem.Find("Img").gameObject.SetActive(true);
            trnfItem.Find("Texture").gameObject.SetActive(false);
        }
        else
        {
            trnfItem.Find("Img").gameObject.SetActive(false);

            Transform trnfTexture = trnfItem.Find("Texture");
            trnfTexture.gameObject.SetActive(true);
            if (trnfItem.gameObject.activeInHierarchy)
            {
                StartCoroutine(LoadImage(trnfTexture.GetComponent<UITexture>(), sUrl));
            }
        }

        // Point -1 picks ico_heart_2 for friends and ico_heart_3 for others. Any other value names
        // the sprite directly, so Point 1 gives ico_heart_1.
        if (frndVO.Point == -1)
        {
            if (frndVO.IsFriend)
            {
                trnfItem.Find("Frame/Sprite").GetComponent<UISprite>().spriteName = "ico_heart_2";
            }
            else
            {
                trnfItem.Find("Frame/Sprite").GetComponent<UISprite>().spriteName = "ico_heart_3";
            }
        }
        else
        {
            trnfItem.Find("Frame/Sprite").GetComponent<UISprite>().spriteName = "ico_heart_" + frndVO.Point;			//ハート
        }

        // Gcd above 0 shows the guild emblem sprite emb_ plus Emb, so Emb 4 gives emb_4.
        if (frndVO.Gcd > 0)
        {
            trnfItem.Find("Guild").gameObject.SetActive(true);
            trnfItem.Find("Guild/Sprite").GetComponent<UISprite>().spriteName = "emb_" + frndVO.Emb;
        }
        else
        {
            trnfItem.Find("Guild").gameObject.SetActive(false);
        }
    }
    #endregion
    #region Add Friend
    /// <summary>
    /// 2==> Add Friend
    /// </summary>
    public void AddFriend()
    {
        // The row index points into m_frndList2 and is kept in m_nIndex so AddFriendFinishHandler
        // can remove that row. Adding one's own account is refused with an alert before any
        // request.
        int nIdx = int.Parse(UIButton.current.transform.parent.name.Split(':')[1]);
        m_nIndex = nIdx;

        if (m_frndList2[nIdx].AccountNo == CGameProxy.Instance.AccountNo)
        {
            Alert("自分をリストに追加できません。");
            return;
        }
        m_tempNickname = m_frndList2[nIdx].Nickname;
        CGameProxy.Instance.AddFriend(m_frndList2[nIdx].AccountNo);
    }
    /// <summary>
    /// 解決 - 検索したフレンドを追加する 
    /// </summary>
    private void AddFriendFinishHandler(int nRet, int nRel, string sIn, string sOut, int nAlarm)
    {
        // Result 1 shows the add toast, removes the added row and may open the alarm window.
        // Results -1 and -2 show alerts, and any other value does nothing.
        if (nRet == 1)      // Success 成功
        {
            // All three toasts share one message object, so each is stopped first; otherwise a
            // running timer from an earlier toast would hide the new one early. Starting by name
            // is what lets StopCoroutine by name stop them.
            StopCoroutine("ProcessToast");
            StopCoroutine("ProcessToastInviteFrnd");
            StopCoroutine("ProcessToastAddFrnd");
            StartCoroutine("ProcessToastAddFrnd");

            Transform trnfParent    = m_trnfRoot.Find("PanelFriends/Panel4/PanelView/Grid");
            // Rows keep their original index in their names after a removal, so the match uses the
            // parsed name rather than the child position. The remaining rows still map to the
            // right m_frndList2 entries.
            for (int i = 0; i < trnfParent.childCount; i++)
            {
                if (int.Parse(trnfParent.GetChild(i).name.Split(':')[1]) == m_nIndex)
                {
                    GameObject.DestroyImmediate(trnfParent.GetChild(i).gameObject);
                    trnfParent.GetComponent<UIGrid>().Reposition();
                    break;
                }
            }

            // Once every row has been added, the empty panel prompts a refresh instead of saying
            // there were no results.
            if (trnfParent.childCount == 0)
            {
                m_trnfRoot.Find("PanelFriends/Panel4/Bg/NoFrnd").gameObject.SetActive(true);
                m_trnfRoot.Find("PanelFriends/Panel4/Bg/NoFrnd/Label").GetComponent<UILabel>().text = "更新ボタンを押して\n新しいフレンドを作ろう！";
            }

            // nAlarm 1 opens PanelAlarm in state 99 and saves the prior state for CloseAlarm.
            if (nAlarm == 1)        // Things are saved temporary alarm window display       
            {
                Transform trnfAlarm = m_trnfRoot.Find("PanelAlarm");
                trnfAlarm.gameObject.SetActive(true);
                m_nOldScene = m_nScene;
                m_nScene = 99;
            }
        }
        else if (nRet == -1)
        {
            Alert("既に追加されています。");
        }
        else if (nRet == -2)
        {
            Alert("これ以上追加できません。");
        }
    }
    #endregion
    #region Delete Friend
    /// <summary>
    /// Delete Friend
    /// </summary>
    public void DelFriend()
    {
        // Does nothing unless a row was long-pressed first.
        if (m_trnfDel == null)
        {
            return;
        }
        // The cell is removed from the grid and kept in m_delFriendList. AccountNo is read before
        // RemoveAt so the request names the right friend, and the removal keeps m_frndList in step
        // with the grid's remaining data.
        m_nSelIdx   = int.Parse(m_trnfDel.name.Split(':')[1]);
        IReuseCellData iReuseCellData   = m_grid3.GetCellData(m_nSelIdx);
        FriendCell.m_isRefresh  = true;
        m_grid3.RemoveItem(iReuseCellData, true);
        FriendCell.m_isRefresh  = false;

        m_delFriendList.Add(iReuseCellData);
        
        CGameProxy.Instance.DelFriend(m_frndList[m_nSelIdx].AccountNo);
        m_frndList.RemoveAt(m_nSelIdx);
        // Every button in the alert stays disabled until DelFriendFinishHandler re-enables them,
        // so Yes or No can't be pressed again while the request is pending.
        for (int i = 0; i < m_trnfRoot.Find("PanelAlert/Bg/Sprite").GetComponentsInChildren<UIButton>().Length; i++)
        {
            m_trnfRoot.Find("PanelAlert/Bg/Sprite").GetComponentsInChildren<UIButton>()[i].enabled = false;
        }
    }
    private void DelFriendFinishHandler(int nRet, int nRel)
    {
        // Re-enables the alert buttons and closes the dialog whatever the result, but only result
        // 1 shows the removed message. The NoFrnd message appears once the grid holds no cell
        // data.
        for (int i = 0; i < m_trnfRoot.Find("PanelAlert/Bg/Sprite").GetComponentsInChildren<UIButton>().Length; i++)
        {
            m_trnfRoot.Find("PanelAlert/Bg/Sprite").GetComponentsInChildren<UIButton>()[i].enabled = true;
        }
        CloseConfirm();
        if (nRet == 1)      // Success
        {
            Alert("リストから削除しました。");
        }
        if (m_grid3.MaxCellData == 0)
        {
            m_trnfRoot.Find("PanelFriends/Panel3/Bg/NoFrnd").gameObject.SetActive(true);
        }
    }
    #endregion
    #region Friend Visit
    /// <summary>
    /// 3==> Friend Visit
    /// </summary>
    public void GoFriendVisit()
    {
        // m_bFrnd picks the list, so whichever panel was filled last decides what the index refers
        // to; the visit target is the AccountNo as text.
        int nIdx = int.Parse(UIButton.current.transform.parent.name.Split(':')[1]);
        
        if (m_bFrnd)
        {
            CGameProxy.Instance.VisitedUserId   = m_frndList[nIdx].AccountNo.ToString();
        }
        else
        {
            CGameProxy.Instance.VisitedUserId = m_frndList2[nIdx].AccountNo.ToString();
        }
        m_nScene                    = 99;
        CGameProxy.Instance.PreviousSceneName = "friend";
        CGameProxy.Instance.ExeLoadLevelAsync("visit");
    }
    #endregion
    #region Display Game Friends List
    /// <summary>
    /// 1==> Display Game Friends List
    /// ゲームフレンド一覧を表示
    /// </summary>
    /// <param name="sIds"></param>
    private void DisplayGameFriendsList(string sIds)
    {
        // sIds is the backquote-separated id list kept in FriendMobbloCellData.sIds; without ids
        // arrIds stays null.
        string[] arrIds = null;
        if (sIds != string.Empty)
        {
            arrIds = sIds.Split('`');
        }

        // Both counts come from the proxy's GameFriendsList data; when there are none, Panel1's
        // empty sprite shows.
        int nCntToday = 0;
        if (CGameProxy.Instance.GameFriendsList != null)
        {
            nCntToday = CGameProxy.Instance.GameFriendsList["data"].Count;
        }
        int nCnt    = CGameProxy.Instance.GameFriendsList["data"].Count;          // Know the total number of Game Friends List unrelated to today's existence 

        // The root, panel, grid and grid component are looked up again here before the grid is
        // used.
        m_trnfRoot          = GameObject.Find("UI Root").transform;
        m_trnfFriends       = m_trnfRoot.Find("PanelFriends");

        m_trnfGrid1         = m_trnfFriends.Find("Panel1/PanelView/Grid");
        m_grid1             = m_trnfGrid1.GetComponent<UIReuseGrid>();

        int nItemCnt        = m_trnfGrid1.childCount;

        // Same first-fill and clear pattern as the Panel3 grid.
        if (!m_grid1.IsInit())
        {
            m_grid1.InitData();
        }

        if (nItemCnt != 0)
        {
            m_grid1.ClearItem(false);
        }

        // One cell per entry in the proxy's data array, each holding its JSON node. The Visit and
        // gift buttons bind GoFriendVisitMobblo and AddSPointHandler by method name.
        for (int i = 0; i < nCnt; i++)
        {
            FriendMobbloCellData cellData = new FriendMobbloCellData();
            cellData.Index      = i;
            cellData.jFriend    = CGameProxy.Instance.GameFriendsList["data"][i];
            
            cellData.onClickVst = new EventDelegate(this, "GoFriendVisitMobblo");
            cellData.onClickBtn = new EventDelegate(this, "AddSPointHandler");
            m_grid1.AddItem(cellData);
        }
        m_grid1.UpdateAllCellData();
        if (nCntToday == 0)
        {
            m_trnfRoot.Find("PanelFriends/Panel1/Sprite").gameObject.SetActive(true);
        }
        else
        {
            m_trnfRoot.Find("PanelFriends/Panel1/Sprite").gameObject.SetActive(false);
        }

        // Shows the proxy's SummonPoint against a fixed 500, such as 120/500.
        m_trnfRoot.Find("PanelFriends/Panel1/Bg/SPt").GetComponent<UILabel>().text = CGameProxy.Instance.SummonPoint + "/" + 500;
    }
    #endregion
    #region 送付可能な招待対象
    /// <summary>
    /// 2==> Display No Game Friends List
    /// ゲームユーザーでないフレンド一覧を表示
    /// </summary>
    private void DisplayNoGameFriendsList()
    {
        // Passes this GameObject's name, the callback method's name and a data filter before the
        // request. The answer goes to OnMobbloLib_GetGameUserFriend_Finished, so that method's
        // name must stay as written.
        MobbloGameLib.Game.Instance.Params("obj", name);
        MobbloGameLib.Game.Instance.Params("method", "OnMobbloLib_GetGameUserFriend_Finished");
        MobbloGameLib.Game.Instance.Params("data", "not_play|auth");
        MobbloGameLib.Game.Instance.GetGameUserFriend();
    }

    /// <summary>
    /// 招待可能 - 取得したフレンドのカウント,リスト 
    /// </summary>
    /// <param name="sResultData"></param>
    private void OnMobbloLib_GetGameUserFriend_Finished(string sResultData)
    {
        JsonData resultData;

        // nCnt stays 0 when parsing fails or data isn't an array, which shows Panel2's empty
        // sprite. The invite count is requested in every case.
        int nCnt    = 0;
        if (ParseResponse(sResultData, out resultData))
        {
            if (resultData["data"].IsArray)
            {
                nCnt = resultData["data"].Count;
            }
            // The full response is kept so InviteNoGameFriends can read muid by row index.
            JsonData jFriend     = resultData;
            m_jFriendsList = jFriend;
            UIGrid uiGrid   = m_trnfGrid2.GetComponent<UIGrid>();
            int nItemCnt    = m_trnfGrid2.childCount;
            Transform trnfItem;
            
            // Uses the same scheme as Panel4: existing rows are refilled, and new ones are cloned
            // from the FriendItem2 prefab with InviteNoGameFriends attached once. Surplus rows are
            // destroyed from the end.
            for (int i = 0; i < nCnt; i++)
            {
                if (i < nItemCnt)
                {
                    trnfItem = m_trnfGrid2.GetChild(i);
                }
                else
                {
                    Transform trnfPrefab = Resources.Load("FriendItem2", typeof(Transform)) as Transform;
                    trnfItem = Instantiate(trnfPrefab, new Vector3(0, 0, 0), Quaternion.identity) as Transform;
                    uiGrid.AddChild(trnfItem);
                    trnfItem.localScale = new Vector3(1, 1, 1);
                    EventDelegate.Add(trnfItem.Find("Button").GetComponent<UIButton>().onClick, InviteNoGameFriends);
                }

                trnfItem.name = "FriendItem:" + i.ToString("000#");
                // Calls the JsonData overload, which fills only the nickname and picture.
                DisplayGameFriendInfo(trnfItem, jFriend["data"][i]);
            }

            // Delete the extra part if there are item having remained
            if (nItemCnt > nCnt)
            {
                int nLeft = nItemCnt - nCnt;
                for (int i = 0; i < nLeft; i++)
                {
                    Transform trnfLast = m_trnfGrid2.GetChild(nItemCnt - (i + 1));       // Last item count in order to remain deleting is executed
                    GameObject.DestroyImmediate(trnfLast.gameObject);
                }
            }

            // 配置
            uiGrid.Reposition();
        }
        if (nCnt == 0)
        {
            m_trnfRoot.Find("PanelFriends/Panel2/Sprite").gameObject.SetActive(true);
        }
        else
        {
            m_trnfRoot.Find("PanelFriends/Panel2/Sprite").gameObject.SetActive(false);
        }

        GetInviteEvent();
    }

    /// <summary>
    /// No Game Friend Item Display
    /// </summary>
    /// <param name="trnfItem"></param>
    /// <param name="json"></param>
    private void DisplayGameFriendInfo(Transform trnfItem, JsonData json)
    {
        // Expects nickname and profile_image keys on each entry; the picture rule matches the
        // CFriendVO overload.
        trnfItem.Find("Nicknm").GetComponent<UILabel>().text    = json["nickname"].ToString();

        string sUrl = json["profile_image"].ToString();
        if (sUrl == string.Empty || sUrl == "null")
        {
            trnfItem.Find("Img").gameObject.SetActive(true);
            trnfItem.Find("Texture").gameObject.SetActive(false);
        }
        else
        {
            trnfItem.Find("Img").gameObject.SetActive(false);

            Transform trnfTexture = trnfItem.Find("Texture");
            trnfTexture.gameObject.SetActive(true);
            if (trnfItem.gameObject.activeInHierarchy)
            {
                StartCoroutine(LoadImage(trnfTexture.GetComponent<UITexture>(), sUrl));
            }
        }
    }

    /// <summary>
    /// フレンド招待
    /// </summary>
    private void InviteNoGameFriends()
    {
        // m_nTodayInviteCount comes from the latest GetInviteEvent answer; at 0 or below nothing
        // is sent.
        if (m_nTodayInviteCount <= 0)
        {
            Alert("招待状が不足しています。");
            return;
        }

        // The row index selects data[nIdx].muid from m_jFriendsList, so row order must match that
        // response. The nickname is read from the row's label for later messages.
        int nIdx = int.Parse(UIButton.current.transform.parent.name.Split(':')[1]);
        m_tempNickname = UIButton.current.transform.parent.Find("Nicknm").GetComponent<UILabel>().text;

        //モブロアカウント番号取得
        string sTargetId = m_jFriendsList["data"][nIdx]["muid"].ToString();

        // Request parameters, including the callback object and method name, must be set before
        // InviteFriend; the answer goes to OnShowInviteEvent_Finished.
        MobbloGameLib.Game.Instance.Params("obj", name);
        MobbloGameLib.Game.Instance.Params("method", "OnShowInviteEvent_Finished");
        MobbloGameLib.Game.Instance.Params("type", "facebook");
        MobbloGameLib.Game.Instance.Params("id", sTargetId);
        MobbloGameLib.Game.Instance.Params("nickname", m_tempNickname);
        MobbloGameLib.Game.Instance.InviteFriend();
    }

    /// <summary>
    /// Respose data from server
    /// </summary>
    /// <param name="sData"></param>
    /// <param name="resultData"></param>
    /// <returns></returns>
    public static bool ParseResponse(string sData, out JsonData resultData)
    {
        // A null or empty string returns false with resultData null. Otherwise resultData holds
        // the parsed JSON even when false is returned, which happens when its result field isn't
        // 1.
        resultData = null;
        if (string.IsNullOrEmpty(sData))
        {
            return false;
        }
        resultData = JsonMapper.ToObject(sData);
        if (resultData["result"].ToString() != "1")
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Send Invitation
    /// </summary>
    /// <param name="sResultData"></param>
    private void OnShowInviteEvent_Finished(string sResultData)
    {
        // Only a successful invitation refreshes the remaining count, reloads the invitable list
        // and redraws the top bar.
        JsonData resultData;
        if (!ParseResponse(sResultData, out resultData))
        {
            return;
        }

        //招待可能件数の取得
        GetInviteEvent();
        //招待可能フレンド一覧取得
        DisplayNoGameFriendsList();
        //表示更新処理
        UpdateResourceHandler();
    }

    /// <summary>
    /// 招待可能件数の取得 / Remaining invitation
    /// </summary>
    private void GetInviteEvent()
    {
        // The reply is handled by OnMobbloLib_GetInviteEvent_Finished, found through the method
        // name passed here.
        MobbloGameLib.Game.Instance.Params("obj", name);
        MobbloGameLib.Game.Instance.Params("method", "OnMobbloLib_GetInviteEvent_Finished");
        MobbloGameLib.Game.Instance.Invoke("GetInviteCount");
    }

    /// <summary>
    /// 招待した件数(TotInv, TodInv), 上のチェック
    /// </summary>
    /// <param name="sResultData"></param>
    private void OnMobbloLib_GetInviteEvent_Finished(string sResultData)
    {
        // Today's sendable invitations are 20 minus data.today, so today = 5 shows 15/20.
        // data.total drives both the cumulative label and the check marks.
        JsonData resultData;
        if (ParseResponse(sResultData, out resultData))
        {
            JsonData json       = resultData["data"];
            int nTotalRemaining = int.Parse(json["total"].ToString());
            int nTodayRemaining = int.Parse(json["today"].ToString());
            m_nTodayInviteCount = 20 - nTodayRemaining;

            m_trnfRoot.Find("PanelFriends/Panel2/Bg/TodayCount").GetComponent<UILabel>().text = string.Format("今日の送付可能招待状:{0}/{1} ", m_nTodayInviteCount, 20);
            m_trnfRoot.Find("PanelFriends/Panel2/Bg/TotalInvite").GetComponent<UILabel>().text = string.Format("累積招待:{0} ",  nTotalRemaining);
            DisplayCheck(nTotalRemaining);
        }
    }
    #endregion
    #region Friend SPoint
    /// <summary>
    /// ゲームフレンドに Send SPを送る        送付
    /// </summary>
    public void AddSPointHandler()          // Send SP          5 SP
    {
        // The clicked button is disabled at once so one click sends once. The active panel decides
        // which list the index belongs to: Panel1 uses the proxy's GameFriendsList and Panel3 uses
        // m_frndList. Anything else uses the proxy's NoGameFriendsList as an invitation (division
        // 2).
        int nIdx = int.Parse(UIButton.current.transform.parent.name.Split(':')[1]);
        UIButton.current.isEnabled = false;
        string sId = string.Empty;
        int nDv = 1;

        if (m_trnfRoot.Find("PanelFriends/Panel1").gameObject.activeSelf)
        {
            if (m_nAvbSPoint == 0)
            {
                Alert("今日の送付可能回数を\nすべて消費しました。");
                return;
            }
            sId =  CGameProxy.Instance.GameFriendsList["data"][nIdx]["muid"].ToString();
            // Appends a backquote and the id, so sends to ids 12 and 42 leave "`12`42", the
            // separator DisplayGameFriendsList splits on.
            FriendMobbloCellData.sIds = FriendMobbloCellData.sIds + "`" + sId;
        }
        else if(m_trnfRoot.Find("PanelFriends/Panel3").gameObject.activeSelf)
        {
            if (m_nAvbSPoint == 0)
            {
                Alert("今日の送付可能回数を\nすべて消費しました。");
                return;
            }
            sId = m_frndList[nIdx].UserId;
            m_tempNickname = m_frndList[nIdx].Nickname;
        }
        else
        {
            if (m_nAvbInv == 0)
            {
                Alert("招待状が不足しています。");
                return;
            }
            sId = CGameProxy.Instance.NoGameFriendsList["data"][nIdx]["muid"].ToString();
            nDv = 2;
            FriendAddMobbloCellData.sIds = FriendAddMobbloCellData.sIds + "`" + sId;
        }

        // The result arrives in AddSPointFinishHandler with the same division.
        CGameProxy.Instance.AddSPoint(sId, nDv);
    }

    /// <summary>
    /// ゲームフレンドにSPを送った時に呼ばれるハンドラー
    /// </summary>
    private void AddSPointFinishHandler(int nDv, int nRslt, int nCnt, string sIds, int nTot, int nAlarm)
    {
        // Division 1 is an SP gift. Result 0 shows the gift toast, stores the sent ids, recomputes
        // m_nAvbSPoint and the label from nCnt, may open the alarm and reloads the friend list;
        // -1, -2 and -5 show alerts. Other divisions are invitations: result 0 updates the
        // invitation counters and check marks, and -2 reports none left.
        if (nDv == 1)
        {
            if (nRslt == 0) // SP 送付 完了
            {
                m_nCnt = nCnt;
                StopCoroutine("ProcessToast");
                StopCoroutine("ProcessToastAddFrnd");
                StopCoroutine("ProcessToastInviteFrnd");
                StartCoroutine("ProcessToast");

                sSPointSndLst = null;
                sSPointSndLst = sIds;

                // Same formula as SPointFinishHandler: nCnt = 19 leaves (20 - 19) * 5 = 5.
                m_nAvbSPoint        = (20 - nCnt) * 5;
                m_trnfRoot.Find("PanelFriends/Panel3/Bg/TodayCount").GetComponent<UILabel>().text   = string.Format("今日の送付可能回数:{0}/{1} ", 20 - nCnt, 20);

                if (nAlarm == 1)         // Things are saved - 一時保存があって更新されたら、アラートウィンドウ時々  
                {
                    Transform trnfAlarm = m_trnfRoot.Find("PanelAlarm");
                    trnfAlarm.gameObject.SetActive(true);
                    m_nOldScene = m_nScene;
                    m_nScene = 99;
                }

                GetGameFriendsList();
            }
            else
            {
                switch (nRslt)
                {
                    case -1:
                        Alert("ゲームアカウントが存在しません。");
                        break;
                    case -2:
                        Alert("今日の送付可能回数を\nすべて消費しました。");
                        break;
                    case -5:
                        Alert(string.Format("{0}さん\n\n今日はこれ以上SPを受け取れません。", m_tempNickname));
                        break;
                    
                }
            }
        }
        else
        {
            if (nRslt == 0)                     // 招待完了 
            {
                Alert(string.Format("送付:{0}さん\n\n招待状を送りました。", string.Empty));

                sInvitSndLst = null;
                sInvitSndLst = sIds;
                
                m_nAvbInv            = 20 - nCnt;

                m_trnfRoot.Find("PanelFriends/Panel2/Bg/TodayCount").GetComponent<UILabel>().text   = string.Format("今日の送付可能招待状:{0}/{1} ", 20 - nCnt, 20);
                m_trnfRoot.Find("PanelFriends/Panel2/Bg/TotalInvite").GetComponent<UILabel>().text = "Total Invite : " + nTot;

                // nTot is the cumulative invitation total, so the check marks follow it.
                DisplayCheck(nTot);
            }
            else
            {
                switch (nRslt)
                {
                    case -2:
                        Alert("招待状が不足しています。");
                        break;
                }
            }
        }
    }

    /// <summary>
    /// SP receiver list
    /// </summary>
    /// <returns></returns>
    IEnumerator ProcessToast()
    {
        // Shows the gift toast for 3 seconds; AddSPointFinishHandler starts and stops it by name.
        UpdateToastHandler(string.Format("プレゼント:{0}さん\n\n上記フレンドに5SPを送付しました。\n今日の残り送付可能回数{1}/{2} ",
                                        m_tempNickname, 20 - m_nCnt, 20));
        yield return new WaitForSeconds(3.0f);
        m_trnfRoot.Find("PanelToast/Message").gameObject.SetActive(false);
    }
    /// <summary>
    /// Shows the added-friend toast for 3 seconds; AddFriendFinishHandler starts it by name.
    /// </summary>
    IEnumerator ProcessToastAddFrnd()
    {
        UpdateToastHandler(string.Format("フレンド:{0}さん\n\n上記フレンドをリストに追加しました。",
                                        m_tempNickname));
        yield return new WaitForSeconds(3.0f);
        m_trnfRoot.Find("PanelToast/Message").gameObject.SetActive(false);
    }
    /// <summary>
    /// Shows the invitation toast for 3 seconds; it is stopped by name alongside the other two.
    /// </summary>
    IEnumerator ProcessToastInviteFrnd()
    {
        UpdateToastHandler(string.Format("送付:{0}さん\n\n招待状を送りました。",
                                        m_tempNickname));
        yield return new WaitForSeconds(3.0f);
        m_trnfRoot.Find("PanelToast/Message").gameObject.SetActive(false);
    }
    #endregion
    #region Left
    /// <summary>
    /// クライアントが持っているリストからの訪問
    /// </summary>
    public void GoVisit()
    {
        // Same lookup as GoFriendVisitMobblo, into the proxy's GameFriendsList.
        int nIdx = int.Parse(UIButton.current.transform.parent.name.Split(':')[1]);   // Check
        CGameProxy.Instance.VisitedUserId   = CGameProxy.Instance.GameFriendsList["data"][nIdx]["muid"].ToString();
        m_nScene                            = 99;
        CGameProxy.Instance.PreviousSceneName = "friend";
        CGameProxy.Instance.ExeLoadLevelAsync("visit");
    }
    /// <summary>
    /// 町訪問
    /// </summary>
    public void GoRandomVisit()
    {
        // Loads the visit scene with VisitedUserId cleared instead of set to a friend.
        m_nScene                            = 99;
        CGameProxy.Instance.VisitedUserId   = string.Empty;
        CGameProxy.Instance.PreviousSceneName = "friend";
        CGameProxy.Instance.ExeLoadLevelAsync("visit");
    }
    #endregion
    #region Display Check MarkDisplay Check Mark
    /// <summary>
    /// 左パネルチェックマーク表示 
    /// </summary>
    private void DisplayCheck(int nTot)
    {
        // Hides all five marks, then shows one per threshold reached: 1, 5, kMaxRecomUser (10), 20
        // and 40. A total of 12 shows Chk1 to Chk3.
        Transform trnfChecks = m_trnfRoot.Find("PanelFriends/Panel2");

        trnfChecks.Find("Chk1").gameObject.SetActive(false);
        trnfChecks.Find("Chk2").gameObject.SetActive(false);
        trnfChecks.Find("Chk3").gameObject.SetActive(false);
        trnfChecks.Find("Chk4").gameObject.SetActive(false);
        trnfChecks.Find("Chk5").gameObject.SetActive(false);

        if (nTot >= 1)
        {
            trnfChecks.Find("Chk1").gameObject.SetActive(true);
        }

        if (nTot >= 5)
        {
            trnfChecks.Find("Chk2").gameObject.SetActive(true);
        }

        if (nTot >= kMaxRecomUser)
        {
            trnfChecks.Find("Chk3").gameObject.SetActive(true);
        }

        if (nTot >= 20)
        {
            trnfChecks.Find("Chk4").gameObject.SetActive(true);
        }

        if (nTot >= 40)
        {
            trnfChecks.Find("Chk5").gameObject.SetActive(true);
        }
    }
    #endregion
    #region Image Download
    /// <summary>
    /// イメージダウンロード
    /// </summary>
    /// <param name="uiTexure"></param>
    /// <param name="sUrl"></param>
    /// <returns></returns>
    IEnumerator LoadImage(UITexture uiTexure, string sUrl)
    {
        // The cache key is the last URL segment, so a URL ending in /p/123.jpg reads
        // temporaryCachePath/123.jpg. If that file can't be read, WebClient downloads it
        // synchronously to the same path and the file is read again.
        string[] sArrImg = sUrl.Split('/');
        WWW bmp     = new WWW("file://" + Application.temporaryCachePath + "/" + sArrImg[sArrImg.Length - 1]);

        yield return bmp;
        if (bmp.error != null)
        {
            System.Net.WebClient wc = new System.Net.WebClient();
            wc.DownloadFile(sUrl, Application.temporaryCachePath + "/" + sArrImg[sArrImg.Length - 1]);

            bmp = new WWW("file://" + Application.temporaryCachePath + "/" + sArrImg[sArrImg.Length - 1]);
            yield return bmp;
        }

        // Whatever the last read produced is assigned to the texture.
        uiTexure.mainTexture = bmp.texture;
    }
    #endregion
    #region Tweener
    public void SendWing()
    {
    }
    public void OpenHelp()
    {
        // The part of the button name after the colon picks the help set. Frnd sets 3 pages
        // starting at page 1, so Left is hidden and Right shown. The current state is saved and 90
        // set so Escape runs CloseHelp.
        Transform trnfHelp = m_trnfRoot.Find("PanelHelp");

        switch (UIButton.current.name.Split(':')[1])
        {
            case "Frnd":
                m_nMaxPg = 3;
                m_nCurPg = 1;
                m_nHelpDv = 0;
                break;
        }

        if (m_nCurPg == m_nMaxPg)
        {
            trnfHelp.Find("Bg/ButtonLeft").gameObject.SetActive(false);
            trnfHelp.Find("Bg/ButtonRight").gameObject.SetActive(false);
        }
        else
        {
            trnfHelp.Find("Bg/ButtonLeft").gameObject.SetActive(false);
            trnfHelp.Find("Bg/ButtonRight").gameObject.SetActive(true);
        }
        ProcessHelp();

        m_nOldScene     = m_nScene;
        m_nScene        = 90;

        trnfHelp.gameObject.SetActive(true);
    }
    private void ProcessHelp()
    {
        // Writes the page counter, such as 2/3, and for the friends set swaps the background
        // sprite on page 1.
        Transform trnfHelp = m_trnfRoot.Find("PanelHelp");

        trnfHelp.Find("Bg/Sprite/Label").GetComponent<UILabel>().text = m_nCurPg + "/" + m_nMaxPg;

        if (m_nHelpDv == 0)                 // Friends
        {
            switch (m_nCurPg)
            {
                case 1:
                    trnfHelp           = m_trnfRoot.Find("PanelHelp");
                    UISprite uiSpt     = trnfHelp.Find("Bg/Scn").GetComponent<UISprite>();
                    uiSpt.spriteName   = "h_frnd_bg1";
                    break;
            }
        }
    }
    /// <summary>
    /// Change Help Background Image
    /// </summary>
    /// <param name="sAtlasNm"></param>
    /// <param name="sSprtNm"></param>
    private void ChangeHelpBackgroundImage(string sAtlasNm, string sSprtNm)
    {
        // Loads the named atlas from the tutorial bundle loaded in Start, then picks the sprite;
        // m_bundleTuto must be loaded.
        Transform trnfHelp  = m_trnfRoot.Find("PanelHelp");
        UISprite uiSpt      = trnfHelp.Find("Bg/Scn").GetComponent<UISprite>();
        uiSpt.atlas         = m_bundleTuto.Load(sAtlasNm, typeof(UIAtlas)) as UIAtlas;
        uiSpt.spriteName    = sSprtNm;
    }
    /// <summary>
    /// Change Help Foreground Text
    /// </summary>
    /// <param name="sAtlasNm"></param>
    /// <param name="sSprtNm"></param>
    private void ChangeHelpForegroundText(string sAtlasNm, string sSprtNm)
    {
        // Same as the background helper, applied to the Bg/Scn/Des sprite.
        Transform trnfHelp  = m_trnfRoot.Find("PanelHelp");
        UISprite uiSpt      = trnfHelp.Find("Bg/Scn/Des").GetComponent<UISprite>();
        uiSpt.atlas         = m_bundleTuto.Load(sAtlasNm, typeof(UIAtlas)) as UIAtlas;
        uiSpt.spriteName    = sSprtNm;
    }
    /// <summary>
    /// Go Help Previous
    /// </summary>
    public void GoHelpPrev()
    {
        // Steps back one page, clamped at 1. Left is hidden on page 1, and Right shows while pages
        // remain, so from page 2 of 3 you reach page 1 with Left hidden and Right shown.
        m_nCurPg--;
        if (m_nCurPg < 1)
        {
            m_nCurPg = 1;
        }
        
        if (m_nCurPg == 1)
        {
            m_trnfRoot.Find("PanelHelp/Bg/ButtonLeft").gameObject.SetActive(false);
        }
        else
        {
            m_trnfRoot.Find("PanelHelp/Bg/ButtonLeft").gameObject.SetActive(true);
        }

        if (m_nCurPg < m_nMaxPg)
        {
            m_trnfRoot.Find("PanelHelp/Bg/ButtonRight").gameObject.SetActive(true);
        }
        else
        {
            m_trnfRoot.Find("PanelHelp/Bg/ButtonRight").gameObject.SetActive(false);
        }

        ProcessHelp();
    }
    /// <summary>
    /// Go Help Next
    /// </summary>
    public void GoHelpNext()
    {
        // Steps forward, clamped at m_nMaxPg; on page 3 of 3 Right hides and Left shows.
        m_nCurPg++;
        if (m_nCurPg > m_nMaxPg)
        {
            m_nCurPg = m_nMaxPg;
        }

        if (m_nCurPg == 1)
        {
            m_trnfRoot.Find("PanelHelp/Bg/ButtonLeft").gameObject.SetActive(false);
        }
        else
        {
            m_trnfRoot.Find("PanelHelp/Bg/ButtonLeft").gameObject.SetActive(true);
        }

        if (m_nCurPg < m_nMaxPg)
        {
            m_trnfRoot.Find("PanelHelp/Bg/ButtonRight").gameObject.SetActive(true);
        }
        else
        {
            m_trnfRoot.Find("PanelHelp/Bg/ButtonRight").gameObject.SetActive(false);
        }
        ProcessHelp();
    }
    /// <summary>
    /// Close Help
    /// </summary>
    public void CloseHelp()
    {
        // Restores the state saved by OpenHelp.
        Transform trnfHelp = m_trnfRoot.Find("PanelHelp");
        trnfHelp.gameObject.SetActive(false);
        m_nScene = m_nOldScene;
    }
    /// <summary>
    /// Close Alarm
    /// </summary>
    public void CloseAlarm()
    {
        // Restores the state saved when AddFriendFinishHandler or AddSPointFinishHandler opened
        // the alarm.
        Transform trnfAlarm = m_trnfRoot.Find("PanelAlarm");
        trnfAlarm.gameObject.SetActive(false);
        m_nScene = m_nOldScene;
    }
    #endregion
    #region Handler
    /// <summary>
    /// Update Resource Handler
    /// </summary>
    private void UpdateResourceHandler()
    {
        // The ###,##0 format groups thousands and keeps at least one digit, so 1234567 shows
        // 1,234,567 and 0 shows 0.
        m_trnfTopUI.Find("Wing/Label").GetComponent<UILabel>().text     = CGameProxy.Instance.CurrentWing + "/" + CGameProxy.Instance.MaxWing;
        m_trnfTopUI.Find("Wing/Label2").GetComponent<UILabel>().text    = CGameProxy.Instance.WingSec;

        m_trnfTopUI.Find("Gold/Label").GetComponent<UILabel>().text     = CGameProxy.Instance.CurrentGold.ToString("###,##0");
        m_trnfTopUI.Find("Diamond/Label").GetComponent<UILabel>().text  = CGameProxy.Instance.CurrentDiamond.ToString("###,##0");
    }
    /// <summary>
    /// Update Message Handler
    /// </summary>
    /// <param name="sCnts"></param>
    private void UpdateMessageHandler(string sCnts)
    {
        // Shows the message panel with the given text; nothing here hides it again.
        m_trnfRoot.Find("PanelMessage/Message/Label").GetComponent<UILabel>().text  = sCnts;
        m_trnfRoot.Find("PanelMessage/Message").gameObject.SetActive(true);
    }
    /// <summary>
    /// Update Toast Handler
    /// </summary>
    /// <param name="sCnts"></param>
    private void UpdateToastHandler(string sCnts)
    {
        // Shared by the three toast coroutines, which hide the same object after 3 seconds.
        m_trnfRoot.Find("PanelToast/Message/Label").GetComponent<UILabel>().text    = sCnts;
        m_trnfRoot.Find("PanelToast/Message").gameObject.SetActive(true);
    }
    /// <summary>
    /// Tween Reset
    /// </summary>
    public void ResetTweener()
    {
        // Hides the tweened object, rewinds the tween and re-enables the component so it starts
        // from the beginning next time.
        UITweener.current.gameObject.SetActive(false);
        UITweener.current.ResetToBeginning();
        UITweener.current.enabled = true;
    }
    /// <summary>
    /// Update Postbox
    /// </summary>
    private void UpdatePostBoxHandler(bool bNew)
    {
        // The badge follows the proxy's flag, both at Start and on each UpdatePostBox event.
        m_trnfRoot.Find("PanelWindow/TopUI/Postbox/New").gameObject.SetActive(bNew);
    }
    #endregion
    #region Go Scene
    /// <summary>
    /// Go Home
    /// </summary>
    public void GoHome()
    {
        // Every scene change sets state 99 so Escape can't act during the load.
        m_nScene = 99;
        CGameProxy.Instance.ExeLoadLevelAsync("main");
    }
    /// <summary>
    /// Go Post
    /// </summary>
    public void GoPost()
    {
        // Records friend as the previous scene before loading post.
        m_nScene                            = 99;
        CGameProxy.Instance.PreviousSceneName = "friend";
        CGameProxy.Instance.ExeLoadLevelAsync("post");
    }
    /// <summary>
    /// Go Shop Wing
    /// </summary>
    public void GoShopWing()
    {
        // Each shop call receives friend as the scene name.
        m_nScene = 99;
        CGameProxy.Instance.GoShopWing("friend");
    }
    /// <summary>
    /// Go Shop Gold
    /// </summary>
    public void GoShopGold()
    {
        m_nScene = 99;
        CGameProxy.Instance.GoShopGold("friend");
    }
    /// <summary>
    /// Go Shop Diamond
    /// </summary>
    public void GoShopDiamond()
    {
        m_nScene = 99;
        CGameProxy.Instance.GoShopDiamond("friend");
    }
    #endregion
    #region Alert
    /// <summary>
    /// アラートを表示する処理
    /// 現在のパネルをOFFしてアラートのパネルをON
    /// ０番の値を持つかどうかを判断して0値ではなくそのまま最後画面と合わせる
    /// </summary>
    public void Alert(string sMsg)
    {
        // Saves the current state in m_nOldScene and enters state 99; CloseAlert restores it.
        Transform trnfPanel = m_trnfRoot.Find("PanelAlert");
        trnfPanel.gameObject.SetActive(true);

        UILabel uiLabel = trnfPanel.Find("Bg/Sprite/Label").GetComponent<UILabel>();
        uiLabel.text    = sMsg;

        m_nOldScene     = m_nScene;
        m_nScene        = 99;
    }
    /// <summary>
    /// アラートを閉じる処理
    /// アラートを非活性させる
    /// </summary>
    public void CloseAlert()
    {
        // Hides the alert and returns to the state saved by Alert.
        Transform trnfPanel     = m_trnfRoot.Find("PanelAlert");
        trnfPanel.gameObject.SetActive(false);
        
        m_nScene                = m_nOldScene;
    }
    #endregion
}
