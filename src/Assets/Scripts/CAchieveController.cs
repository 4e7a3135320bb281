/*
 * Runs an achievement screen with three tabs: a daily list, an account list and a master list,
 * each in its own panel. A tab method shows its panel and, only while that tab's list is still
 * null, shows the loading indicator and asks CGameProxy for the data. The matching finish handler,
 * subscribed in Start and removed in OnDestroy, stores the list, builds or refreshes the rows and
 * updates the tab badge counts. Row buttons find their entry through the list index stored in the
 * row's name, and reward results open an acquisition panel. m_nScene gates the Escape key: at 0
 * Escape goes back, at 99 it does nothing.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CAchieveController : MonoBehaviour {
    /// <summary>
    /// Root of every Find lookup in this class; all other transforms are resolved under it in
    /// Awake.
    /// </summary>
    Transform m_trnfRoot;
    Transform m_trnfTopUI;
    Transform m_trnfItemPrf;
    /// <summary>
    /// Row prefabs loaded from Resources; the first list result instantiates one copy per shown
    /// entry, and later refreshes reuse those rows.
    /// </summary>
    Transform m_trnfDyItemPrf;
    Transform m_trnfPanel1;
    Transform m_trnfGrid1;
    UIGrid m_uiGrid1;
    Transform m_trnfPanel2;
    Transform m_trnfGrid2;
    UIGrid m_uiGrid2;
    Transform m_trnfPanel3;

    /// <summary>
    /// Cached lists. Null means the tab's data has not arrived yet, and the tab methods fetch only
    /// while it is null.
    /// </summary>
    List<CAchieveVO> m_achvList;
    List<CAchieveDyVO> m_achvDyList;
    List<CAchieveMstVO> m_achvMstList;

    /// <summary>
    /// Holds m_nScene while an alert is open, so CloseAlert can restore it.
    /// </summary>
    int m_nOldScene;
    /// <summary>
    /// Starts at 0, the int default, which lets Escape go back; the navigation methods and Alert
    /// set it to 99 so Escape is ignored.
    /// </summary>
    int m_nScene;

    /// <summary>
    /// Loading overlay, shown while a request is outstanding and hidden by the matching finish
    /// handler.
    /// </summary>
    Transform m_trnfIndc;

    /// <summary>
    /// The reward button clicked last, disabled while its request runs and re-enabled by the finish
    /// handler; only one is tracked at a time.
    /// </summary>
    UIButton m_uiBtnAch;

    /// <summary>
    /// Every lookup depends on exact hierarchy names; if a panel is missing, the chained Find on it
    /// throws here.
    /// </summary>
    void Awake() {
        m_trnfRoot = GameObject.Find("UI Root").transform;

        m_trnfIndc = m_trnfRoot.Find("PanelIndicator");
        m_trnfTopUI = m_trnfRoot.Find("PanelWindow/TopUI");
        m_trnfItemPrf = Resources.Load("AchieveItem", typeof(Transform)) as Transform;
        m_trnfDyItemPrf = Resources.Load("AchieveDyItem", typeof(Transform)) as Transform;

        m_trnfPanel1 = m_trnfRoot.Find("PanelAchieve/Panel1");
        m_trnfGrid1 = m_trnfPanel1.Find("PanelView/Grid");
        m_uiGrid1 = m_trnfGrid1.GetComponent<UIGrid>();

        m_trnfPanel2 = m_trnfRoot.Find("PanelAchieve/Panel2");
        m_trnfGrid2 = m_trnfPanel2.Find("PanelView/Grid");
        m_uiGrid2 = m_trnfGrid2.GetComponent<UIGrid>();

        m_trnfPanel3 = m_trnfRoot.Find("PanelAchieve/Panel3");
    }

    /// <summary>
    /// Handlers are subscribed before the first request is sent, so the master list result always
    /// has a receiver.
    /// </summary>
    void Start() {
        CGameProxy.Instance.UpdateResource += UpdateResourceHandler;
        CGameProxy.Instance.UpdateMessage += UpdateMessageHandler;
        CGameProxy.Instance.UpdatePostBox += UpdatePostBoxHandler;

        CGameProxy.Instance.GetAchieveDailyListFinish += GetAchieveDailyListFinishHandler;
        CGameProxy.Instance.GetAccountAchieveListFinish += GetAccountAchieveListFinishHandler;
        CGameProxy.Instance.ReceiveAchieveDailyRewardFinish += ReceiveAchieveDailyRewardsFinishHandler;
        CGameProxy.Instance.ReceiveAccountAchieveRewardsFinish += ReceiveAccountAchieveRewardsFinishHandler;

        CGameProxy.Instance.StartAchieveFinish += StartAchieveFinishHandler;

        CGameProxy.Instance.GetAccountMasterAchieveListFinish += GetAccountMasterAchieveListFinishHandler;
        CGameProxy.Instance.ReceiveMasterAchieveRewardsFinish += ReceiveMasterAchieveRewardsFinishHandler;

        UpdateResourceHandler();
        // Opens the master tab first; its result also carries the badge counts for tabs 1 and 2
        // before those lists are loaded.
        GetAccountMasterAchieveList();

        // Sets the post badge from the current flag, since an UpdatePostBox event may have fired
        // before this subscription.
        UpdatePostBoxHandler(CGameProxy.Instance.IsNewPost);
    }

    /// <summary>
    /// Each subscription made in Start is removed here so the proxy does not call into a destroyed
    /// object; the null check skips this when no proxy instance remains.
    /// </summary>
    void OnDestroy() {
        if (CGameProxy.Instance != null) {
            CGameProxy.Instance.ReceiveMasterAchieveRewardsFinish -= ReceiveMasterAchieveRewardsFinishHandler;
            CGameProxy.Instance.GetAccountMasterAchieveListFinish -= GetAccountMasterAchieveListFinishHandler;

            CGameProxy.Instance.StartAchieveFinish -= StartAchieveFinishHandler;

            CGameProxy.Instance.UpdatePostBox -= UpdatePostBoxHandler;
            CGameProxy.Instance.UpdateMessage -= UpdateMessageHandler;
            CGameProxy.Instance.UpdateResource -= UpdateResourceHandler;

            CGameProxy.Instance.GetAchieveDailyListFinish -= GetAchieveDailyListFinishHandler;
            CGameProxy.Instance.GetAccountAchieveListFinish -= GetAccountAchieveListFinishHandler;
            CGameProxy.Instance.ReceiveAchieveDailyRewardFinish -= ReceiveAchieveDailyRewardsFinishHandler; ;
            CGameProxy.Instance.ReceiveAccountAchieveRewardsFinish -= ReceiveAccountAchieveRewardsFinishHandler;
        }
    }

    void Update() {
        // Escape goes through PrevScene, which only acts while m_nScene is 0.
        if (Input.GetKeyDown(KeyCode.Escape)) {
            PrevScene();
        }
    }

    /// <summary>
    /// Switches to panel 3 on every call but sends the request only while m_achvMstList is null;
    /// later calls just switch panels. The tab badge stays hidden until the finish handler recounts
    /// it.
    /// </summary>
    public void GetAccountMasterAchieveList() {
        m_trnfPanel1.gameObject.SetActive(false);
        m_trnfPanel2.gameObject.SetActive(false);
        m_trnfPanel3.gameObject.SetActive(true);
        if (m_achvMstList != null) {
            return;
        }

        m_trnfIndc.gameObject.SetActive(true);
        Transform trnfCnt = m_trnfRoot.Find("PanelAchieve/PanelBg/TabButton3/Cnt");
        trnfCnt.gameObject.SetActive(false);
        CGameProxy.Instance.GetAccountMasterAchieveList();
    }

    /// <summary>
    /// Same pattern for the daily tab, with panel 1 and TabButton1's badge.
    /// </summary>
    public void GetAccountAchieveDailyList() {
        m_trnfPanel1.gameObject.SetActive(true);
        m_trnfPanel2.gameObject.SetActive(false);
        m_trnfPanel3.gameObject.SetActive(false);
        if (m_achvDyList != null) {
            return;
        }

        m_trnfIndc.gameObject.SetActive(true);
        Transform trnfCnt = m_trnfRoot.Find("PanelAchieve/PanelBg/TabButton1/Cnt");
        trnfCnt.gameObject.SetActive(false);
        CGameProxy.Instance.GetAchieveDailyList();
    }

    /// <summary>
    /// Same pattern for the account tab, with panel 2 and TabButton2's badge.
    /// </summary>
    public void GetAccountAchieveList() {
        m_trnfPanel1.gameObject.SetActive(false);
        m_trnfPanel2.gameObject.SetActive(true);
        m_trnfPanel3.gameObject.SetActive(false);
        if (m_achvList != null) {
            return;
        }

        m_trnfIndc.gameObject.SetActive(true);
        Transform trnfCnt = m_trnfRoot.Find("PanelAchieve/PanelBg/TabButton2/Cnt");
        trnfCnt.gameObject.SetActive(false);
        CGameProxy.Instance.GetAccountAchieveList();
    }

    /// <summary>
    /// Fills the fixed slots MasterItem1, MasterItem2 and so on by position, so there must be one
    /// slot per entry or Find returns null. nCnt1 and nCnt2 are the badge counts given for tabs 1
    /// and 2; tab 3 counts "R" entries. For example, statuses R, E and R give a badge of 2.
    /// </summary>
    void GetAccountMasterAchieveListFinishHandler(List<CAchieveMstVO> list, int nCnt1, int nCnt2) {
        m_achvMstList = list;
        m_trnfIndc.gameObject.SetActive(false);

        int nCntMst = 0;
        for (int i = 0; i < m_achvMstList.Count; i++) {
            Transform trnfItem = m_trnfPanel3.Find("MasterItem" + (i + 1));
            DisplayMasterAchieveInfo(trnfItem, m_achvMstList[i]);
            if (m_achvMstList[i].Status == "R") {
                nCntMst++;
            }
        }

        Transform trnfCnt = m_trnfRoot.Find("PanelAchieve/PanelBg/TabButton1/Cnt");
        if (nCnt1 > 0) {
            trnfCnt.gameObject.SetActive(true);
            trnfCnt.Find("Label").GetComponent<UILabel>().text = nCnt1.ToString();
        } else {
            trnfCnt.gameObject.SetActive(false);
        }

        trnfCnt = m_trnfRoot.Find("PanelAchieve/PanelBg/TabButton2/Cnt");
        if (nCnt2 > 0) {
            trnfCnt.gameObject.SetActive(true);
            trnfCnt.Find("Label").GetComponent<UILabel>().text = nCnt2.ToString();
        } else {
            trnfCnt.gameObject.SetActive(false);
        }

        trnfCnt = m_trnfRoot.Find("PanelAchieve/PanelBg/TabButton3/Cnt");
        if (nCntMst > 0) {
            trnfCnt.gameObject.SetActive(true);
            trnfCnt.Find("Label").GetComponent<UILabel>().text = nCntMst.ToString();
        } else {
            trnfCnt.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Status "E" shows the Master mark and hides the reward button, leaving the description and
    /// progress bar untouched. Any other status fills in the progress; a count of 0 sets the bar's
    /// alpha to 0 so it is hidden.
    /// </summary>
    void DisplayMasterAchieveInfo(Transform trnf, CAchieveMstVO achvMstVO) {
        trnf.Find("Tit").GetComponent<UILabel>().text = achvMstVO.Title;
        trnf.Find("Lvl").GetComponent<UILabel>().text = String.Format("ROUND {0}", achvMstVO.CurrentLevel);

        if (achvMstVO.Status == "E") {
            trnf.Find("Stt/ButtonRewds").gameObject.SetActive(false);
            trnf.Find("Master").gameObject.SetActive(true);
        } else {
            trnf.Find("Master").gameObject.SetActive(false);
            trnf.Find("Des").GetComponent<UILabel>().text = achvMstVO.Contents;

            if (achvMstVO.CurrentCount == 0) {
                trnf.Find("Progress Bar").GetComponent<UISlider>().alpha = 0.0f;
            } else {
                trnf.Find("Progress Bar").GetComponent<UISlider>().alpha = 1.0f;
            }
            // The float multiply avoids integer division: CurrentCount 30 with AchieveCount 120
            // gives 0.25, not 0.
            trnf.Find("Progress Bar").GetComponent<UISlider>().value =
                achvMstVO.CurrentCount * 1.0f / achvMstVO.AchieveCount;

            // "#,##0" prints 0 as "0" and 1500 as "1,500", so the label reads for example
            // "1,500/3,000".
            trnf.Find("Progress Bar/Label").GetComponent<UILabel>().text =
                achvMstVO.CurrentCount.ToString("#,##0") + "/" + achvMstVO.AchieveCount.ToString("#,##0");
            trnf.Find("Stt/Rewds/Label").GetComponent<UILabel>().text = "x" + achvMstVO.ItemCount;

            // Only status "R" shows the receive button.
            if (achvMstVO.Status == "R") {
                trnf.Find("Stt/ButtonRewds").gameObject.SetActive(true);
            } else {
                trnf.Find("Stt/ButtonRewds").gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// The slot number is the last character of the button's grandparent name (button, then Stt,
    /// then MasterItemN); "MasterItem3" gives 3. Because only one character is read, this works for
    /// slots 1 to 9.
    /// </summary>
    public void ReceiveMasterAchieveRewards() {
        int nMstAchvNo = int.Parse(UIButton.current.transform.parent.parent.name.Substring(UIButton.current.transform.parent.parent.name.Length - 1));

        m_trnfIndc.gameObject.SetActive(true);
        CGameProxy.Instance.ReceiveMasterAchieveRewards(nMstAchvNo);
    }

    /// <summary>
    /// Replaces the list with the one the reward result returns and redraws every slot. Only the
    /// tab 3 badge is recomputed here.
    /// </summary>
    void ReceiveMasterAchieveRewardsFinishHandler(List<CAchieveMstVO> list, int nItemCd, int nItemCnt) {
        m_achvMstList = list;
        OpenAcqItem(nItemCd, nItemCnt);
        m_trnfIndc.gameObject.SetActive(false);

        int nCntMst = 0;
        for (int i = 0; i < m_achvMstList.Count; i++) {
            Transform trnfItem = m_trnfPanel3.Find("MasterItem" + (i + 1));
            DisplayMasterAchieveInfo(trnfItem, m_achvMstList[i]);
            if (m_achvMstList[i].Status == "R") {
                nCntMst++;
            }
        }

        Transform trnfCnt = m_trnfRoot.Find("PanelAchieve/PanelBg/TabButton3/Cnt");
        if (nCntMst > 0) {
            trnfCnt.gameObject.SetActive(true);
            trnfCnt.Find("Label").GetComponent<UILabel>().text = nCntMst.ToString();
        } else {
            trnfCnt.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// First load of the daily tab: one prefab copy is made per entry and added to grid 1. nCnt
    /// counts entries that are not "E", and nCntDy counts "R" entries for the badge. For example,
    /// statuses R, S and E give a count label of 2 and a badge of 1.
    /// </summary>
    void GetAchieveDailyListFinishHandler() {
        m_achvDyList = CGameProxy.Instance.AchievDailyList;
        int nCnt = 0;
        int nCntDy = 0;

        for (int i = 0; i < m_achvDyList.Count; i++) {
            // AddChild
            Transform trnfItem = Instantiate(m_trnfDyItemPrf, Vector3.zero, Quaternion.identity) as Transform;
            m_uiGrid1.AddChild(trnfItem);
            // Reset to unit scale after AddChild so each row keeps the prefab's size under the
            // grid.
            trnfItem.localScale = new Vector3(1, 1, 1);
            // "0#" pads to two digits, so 3 becomes "AchieveItem:03" and 12 stays "12". The click
            // handlers split on ':' and parse this back to the list index.
            trnfItem.name = "AchieveItem:" + i.ToString("0#");

            DisplayAchieveDyItem(trnfItem, m_achvDyList[i], m_achvDyList.Count);
            if (m_achvDyList[i].Status != "E") {
                nCnt++;
                if (m_achvDyList[i].Status == "R") {
                    nCntDy++;
                }
            }
        }

        // Lays out the rows once all have been added.
        m_uiGrid1.Reposition();

        Transform trnfCnt = m_trnfRoot.Find("PanelAchieve/PanelBg/TabButton1/Cnt");
        if (nCntDy > 0) {
            trnfCnt.gameObject.SetActive(true);
            trnfCnt.Find("Label").GetComponent<UILabel>().text = nCntDy.ToString();
        } else {
            trnfCnt.gameObject.SetActive(false);
        }

        // The count label shows the number of entries that are not "E".
        m_trnfPanel1.Find("Bg/Count").GetComponent<UILabel>().text = String.Format("進行クエスト : {0}", nCnt);
        m_trnfIndc.gameObject.SetActive(false);
    }

    /// <summary>
    /// Creates rows only for entries whose StartLevel is at most the account level. Each row name
    /// holds the list index i, not the row position, so the click handlers can index m_achvList
    /// directly. The count label is non-"E" entries minus "S" entries: R, S, E and one other status
    /// give 3 minus 1, so 2, with a badge of 1.
    /// </summary>
    void GetAccountAchieveListFinishHandler(List<CAchieveVO> list) {
        m_achvList = list;
        int nCnt = 0;
        int nCntAch = 0;
        int nCntDone = 0;
        int nAccLvl = CGameProxy.Instance.AccountLevelVO.Level;

        for (int i = 0; i < list.Count; i++) {
            if (list[i].StartLevel <= nAccLvl) {
                // AddChild
                Transform trnfItem = Instantiate(m_trnfItemPrf, Vector3.zero, Quaternion.identity) as Transform;
                m_uiGrid2.AddChild(trnfItem);
                trnfItem.localScale = Vector3.one;
                trnfItem.name = "AchieveItem:" + i.ToString("0#");
                DisplayAchieveItem(trnfItem, list[i]);
                if (list[i].Status != "E") {
                    nCnt++;
                    if (list[i].Status == "R") {
                        nCntAch++;
                    } else if (list[i].Status == "S") {
                        nCntDone++;
                    }
                }
            }
        }

        m_uiGrid2.Reposition();

        Transform trnfCnt = m_trnfRoot.Find("PanelAchieve/PanelBg/TabButton2/Cnt");
        if (nCntAch > 0) {
            trnfCnt.gameObject.SetActive(true);
            trnfCnt.Find("Label").GetComponent<UILabel>().text = nCntAch.ToString();
        } else {
            trnfCnt.gameObject.SetActive(false);
        }

        m_trnfPanel2.Find("Bg/Count").GetComponent<UILabel>().text = String.Format("進行クエスト : {0}", nCnt-nCntDone);
        m_trnfIndc.gameObject.SetActive(false);
    }

    /// <summary>
    /// Entry number 1 uses the total entry count minus one as its target instead of its own
    /// AchieveCount. With 6 daily entries and 2 done, the label reads "2/5" and the bar is at 0.4.
    /// </summary>
    void DisplayAchieveDyItem(Transform trnfItem, CAchieveDyVO achvDyVO, int nTotCnt) {
        trnfItem.Find("LevelBg/Level").GetComponent<UILabel>().text = "Day";
        trnfItem.Find("Title").GetComponent<UILabel>().text = achvDyVO.Title;
        trnfItem.Find("Cnts").GetComponent<UILabel>().text = achvDyVO.Contents;

        int nAchNo = achvDyVO.AchieveCount;
        if (achvDyVO.AchieveNo == 1) {
            nAchNo = nTotCnt - 1;
        }

        trnfItem.Find("Progress Bar").GetComponent<UISlider>().value = achvDyVO.CurrentCount * 1.0f / nAchNo;
        trnfItem.Find("Progress Bar/Label").GetComponent<UILabel>().text = achvDyVO.CurrentCount.ToString() + "/" + nAchNo.ToString();
        // The foreground is hidden at 0 so an empty bar shows no sliver.
        if (achvDyVO.CurrentCount == 0) {
            trnfItem.Find("Progress Bar/Foreground").gameObject.SetActive(false);
        } else {
            trnfItem.Find("Progress Bar/Foreground").gameObject.SetActive(true);
        }

        UIButton uiBtn = trnfItem.Find("Button").GetComponent<UIButton>();
        // The reward button calls ReceiveDailyRewardsHandler, which finds the entry through this
        // row's name.
        EventDelegate.Add(uiBtn.onClick, ReceiveDailyRewardsHandler);

        // Status "E" shows only the Finish mark; the reward, button and progress are hidden.
        if (achvDyVO.Status == "E") {
            trnfItem.Find("Finish").gameObject.SetActive(true);

            trnfItem.Find("Item").gameObject.SetActive(false);
            trnfItem.Find("ItemCnt").gameObject.SetActive(false);
            trnfItem.Find("Button").gameObject.SetActive(false);
            trnfItem.Find("Progress Bar").gameObject.SetActive(false);
        } else {
            trnfItem.Find("Finish").gameObject.SetActive(false);

            trnfItem.Find("Item").gameObject.SetActive(true);
            trnfItem.Find("ItemCnt").gameObject.SetActive(true);

            UISprite uiSpr = trnfItem.Find("Item").GetComponent<UISprite>();
            // Item codes not listed here leave the sprite as it was, from the prefab or from an
            // earlier display.
            switch (achvDyVO.ItemCode) {
                case 0:
                    uiSpr.spriteName = "big_money";
                    break;
                case 10000:
                    uiSpr.spriteName = "magic";
                    break;
                case 20001:
                    uiSpr.spriteName = "diamond_3";
                    break;
                case 20002:
                    uiSpr.spriteName = "mini_wing";
                    break;
                case 30001:
                    uiSpr.spriteName = "ico_s_pt";
                    break;
            }

            UILabel uiLblRwd = trnfItem.Find("ItemCnt").GetComponent<UILabel>();
            // "#,###" formats 1500 as "1,500" but 0 as an empty string, so a zero count shows just
            // "x".
            uiLblRwd.text = "x" + achvDyVO.ItemCount.ToString("#,###");

            trnfItem.Find("Progress Bar").gameObject.SetActive(true);
            // Only status "R" shows the receive button.
            if (achvDyVO.Status == "R") {
                trnfItem.Find("Button").gameObject.SetActive(true);
            } else {
                trnfItem.Find("Button").gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Account rows have two buttons: status "R" shows the receive button, "S" shows the start
    /// button, and other statuses that are not "E" show neither.
    /// </summary>
    void DisplayAchieveItem(Transform trnfItem, CAchieveVO achvVO) {
        trnfItem.Find("LevelBg/Level").GetComponent<UILabel>().text = achvVO.CurrentLevel.ToString();
        trnfItem.Find("Title").GetComponent<UILabel>().text = achvVO.Title;
        trnfItem.Find("Cnts").GetComponent<UILabel>().text = achvVO.Contents;

        UISlider uiSlider = trnfItem.Find("Progress Bar").GetComponent<UISlider>();
        uiSlider.value = achvVO.CurrentCount * 1.0f / achvVO.AchieveCount;
        trnfItem.Find("Progress Bar/Label").GetComponent<UILabel>().text = achvVO.CurrentCount + "/" + achvVO.AchieveCount;
        if (achvVO.CurrentCount == 0) {
            trnfItem.Find("Progress Bar/Foreground").gameObject.SetActive(false);
        } else {
            trnfItem.Find("Progress Bar/Foreground").gameObject.SetActive(true);
        }

        // Both handlers find the entry through the row name, which the list handlers set before
        // calling this.
        UIButton uiBtn = trnfItem.Find("Button").GetComponent<UIButton>();
        UIButton uiBtnSt = trnfItem.Find("ButtonSt").GetComponent<UIButton>();
        EventDelegate.Add(uiBtn.onClick, ReceiveRewardsHandler);
        EventDelegate.Add(uiBtnSt.onClick, StartAchieveHandler);

        if (achvVO.Status == "E") {
            trnfItem.Find("Finish").gameObject.SetActive(true);
            trnfItem.Find("Item").gameObject.SetActive(false);
            trnfItem.Find("ItemCnt").gameObject.SetActive(false);
            trnfItem.Find("Button").gameObject.SetActive(false);
            trnfItem.Find("Progress Bar").gameObject.SetActive(false);
        } else {
            trnfItem.Find("Finish").gameObject.SetActive(false);

            trnfItem.Find("Item").gameObject.SetActive(true);
            trnfItem.Find("ItemCnt").gameObject.SetActive(true);

            UISprite uiSpr = trnfItem.Find("Item").GetComponent<UISprite>();
            switch (achvVO.ItemCode) {
                case 0:
                    uiSpr.spriteName = "big_money";
                    break;
                case 10000:
                    uiSpr.spriteName = "magic";
                    break;
                case 20001:
                    uiSpr.spriteName = "diamond_3";
                    break;
                case 20002:
                    uiSpr.spriteName = "mini_wing";
                    break;
                case 30001:
                    uiSpr.spriteName = "ico_s_pt";
                    break;
            }

            UILabel uiLblRwd = trnfItem.Find("ItemCnt").GetComponent<UILabel>();
            uiLblRwd.text = "x" + achvVO.ItemCount.ToString("#,###");

            trnfItem.Find("Progress Bar").gameObject.SetActive(true);
            if (achvVO.Status == "R") {
                uiBtn.gameObject.SetActive(true);
                uiBtnSt.gameObject.SetActive(false);
            } else if (achvVO.Status == "S") {
                uiBtn.gameObject.SetActive(false);
                uiBtnSt.gameObject.SetActive(true);
            } else {
                uiBtn.gameObject.SetActive(false);
                uiBtnSt.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Parses the list index from the row name, for example "AchieveItem:03" gives 3, and disables
    /// the clicked button until the daily finish handler turns it back on. m_achvDyList must
    /// already be loaded.
    /// </summary>
    void ReceiveDailyRewardsHandler() {
        int nAchNoIdx = int.Parse(UIButton.current.transform.parent.name.Split(':')[1]);

        m_uiBtnAch = UIButton.current;
        m_uiBtnAch.isEnabled = false;

        CGameProxy.Instance.ReceiveAchieveDailyReward(m_achvDyList[nAchNoIdx].AchieveNo);
    }

    /// <summary>
    /// The parsed index points into the full m_achvList, including entries that got no row because
    /// of StartLevel.
    /// </summary>
    void StartAchieveHandler() {
        int nAchNoIdx = int.Parse(UIButton.current.transform.parent.name.Split(':')[1]);

        m_trnfIndc.gameObject.SetActive(true);
        CGameProxy.Instance.StartAchieve(m_achvList[nAchNoIdx].AchieveNo);
    }

    /// <summary>
    /// Updates the existing grid 2 rows in place instead of creating new ones. k walks the grid
    /// children while i walks the list, so the grid must hold at least as many rows as there are
    /// eligible entries. Rows are renamed so that later clicks map to indexes in the new list.
    /// </summary>
    void StartAchieveFinishHandler(List<CAchieveVO> list) {
        m_achvList.Clear();
        m_achvList = list;
        m_trnfIndc.gameObject.SetActive(false);

        int nCnt = 0;
        int nCntAch = 0;
        int nCntDone = 0;
        int nAccLvl = CGameProxy.Instance.AccountLevelVO.Level;
        int k = 0;
        for (int i = 0; i < list.Count; i++) {
            if (list[i].StartLevel <= nAccLvl) {
                Transform trnfItem = m_trnfGrid2.GetChild(k++);
                trnfItem.name = "AchieveItem:" + i.ToString("0#");
                DisplayAchieveItem(trnfItem, list[i]);
                if (list[i].Status != "E") {
                    nCnt++;
                    if (list[i].Status == "R") {
                        nCntAch++;
                    } else if (list[i].Status == "S") {
                        nCntDone++;
                    }
                }
            }
        }

        // The count label is non-"E" entries minus "S" entries, the same rule as on first load.
        m_uiGrid2.Reposition();
        m_trnfPanel2.Find("Bg/Count").GetComponent<UILabel>().text = String.Format("進行クエスト : {0}", nCnt-nCntDone);

        Transform trnfCnt = m_trnfRoot.Find("PanelAchieve/PanelBg/TabButton2/Cnt");
        if (nCntAch > 0) {
            trnfCnt.gameObject.SetActive(true);
            trnfCnt.Find("Label").GetComponent<UILabel>().text = nCntAch.ToString();
        } else {
            trnfCnt.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Disables the clicked button and shows the indicator; the account reward finish handler
    /// undoes both.
    /// </summary>
    void ReceiveRewardsHandler() {
        int nAchNoIdx = int.Parse(UIButton.current.transform.parent.name.Split(':')[1]);

        m_uiBtnAch = UIButton.current;
        m_uiBtnAch.isEnabled = false;

        m_trnfIndc.gameObject.SetActive(true);
        CGameProxy.Instance.ReceiveAchieveRewards(m_achvList[nAchNoIdx].AchieveNo);
    }

    /// <summary>
    /// Re-enables the button stored by ReceiveDailyRewardsHandler, shows the reward, then redraws
    /// the daily rows.
    /// </summary>
    void ReceiveAchieveDailyRewardsFinishHandler(int nItemCd, int nItemCnt) {
        m_uiBtnAch.isEnabled = true;
        m_trnfIndc.gameObject.SetActive(false);

        OpenAcqItem(nItemCd, nItemCnt);
        updateAchvDyList();
    }

    /// <summary>
    /// Reads the daily list from the proxy again and redraws the rows by position i. This needs
    /// grid 1 to already hold one row per entry, which the first load creates.
    /// </summary>
    void updateAchvDyList() {
        m_achvDyList = CGameProxy.Instance.AchievDailyList;
        int nCnt = 0;
        int nCntDy = 0;

        for (int i = 0; i < m_achvDyList.Count; i++) {
            Transform trnfItem = m_trnfGrid1.GetChild(i);
            trnfItem.name = "AchieveItem:" + i.ToString("0#");

            DisplayAchieveDyItem(trnfItem, m_achvDyList[i], m_achvDyList.Count);
            if (m_achvDyList[i].Status != "E") {
                nCnt++;
                if (m_achvDyList[i].Status == "R") {
                    nCntDy++;
                }
            }
        }

        Transform trnfCnt = m_trnfRoot.Find("PanelAchieve/PanelBg/TabButton1/Cnt");
        if (nCntDy > 0) {
            trnfCnt.gameObject.SetActive(true);
            trnfCnt.Find("Label").GetComponent<UILabel>().text = nCntDy.ToString();
        } else {
            trnfCnt.gameObject.SetActive(false);
        }

        m_uiGrid1.Reposition();
        m_trnfPanel1.Find("Bg/Count").GetComponent<UILabel>().text = String.Format("進行クエスト : {0}", nCnt);
    }

    /// <summary>
    /// Same refresh as StartAchieveFinishHandler, plus the reward panel and re-enabling the button.
    /// m_uiBtnAch must have been set by ReceiveRewardsHandler first.
    /// </summary>
    void ReceiveAccountAchieveRewardsFinishHandler(List<CAchieveVO> list, int nItemCd, int nItemCnt) {
        m_achvList.Clear();
        m_achvList = list;
        m_trnfIndc.gameObject.SetActive(false);

        OpenAcqItem(nItemCd, nItemCnt);
        m_uiBtnAch.isEnabled = true;

        int nCnt = 0;
        int nCntAch = 0;
        int nCntDone = 0;
        int nAccLvl = CGameProxy.Instance.AccountLevelVO.Level;
        
        int k = 0;
        for (int i = 0; i < list.Count; i++) {
            if (list[i].StartLevel <= nAccLvl) {
                Transform trnfItem = m_trnfGrid2.GetChild(k++);
                trnfItem.name = "AchieveItem:" + i.ToString("0#");
                DisplayAchieveItem(trnfItem, list[i]);
                if (list[i].Status != "E") {
                    nCnt++;
                    if (list[i].Status == "R") {
                        nCntAch++;
                    } else if (list[i].Status == "S") {
                        nCntDone++;
                    }
                }
            }
        }

        m_uiGrid2.Reposition();
        m_trnfPanel2.Find("Bg/Count").GetComponent<UILabel>().text = String.Format("進行クエスト : {0}", nCnt-nCntDone);

        Transform trnfCnt = m_trnfRoot.Find("PanelAchieve/PanelBg/TabButton2/Cnt");
        if (nCntAch > 0) {
            trnfCnt.gameObject.SetActive(true);
            trnfCnt.Find("Label").GetComponent<UILabel>().text = nCntAch.ToString();
        } else {
            trnfCnt.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Shows the reward panel with either a fixed item image or a hero portrait, chosen by item
    /// code. Codes 1 to 999 are looked up as character numbers. Any other unlisted code leaves the
    /// Img and Hero state from the last call, while the message and count are set every time.
    /// </summary>
    public void OpenAcqItem(int nItemCd, int nItemCnt) {
        Transform trnfBg = m_trnfRoot.Find("PanelAcq/Bg");
        UISprite uiSpr;

        m_trnfRoot.Find("PanelAcq").gameObject.SetActive(true);

        if (nItemCd == 20001) {
            trnfBg.Find("Sprite/Img").gameObject.SetActive(true);
            trnfBg.Find("Sprite/Hero").gameObject.SetActive(false);

            uiSpr = trnfBg.Find("Sprite/Img").GetComponent<UISprite>();
            uiSpr.spriteName = "shop_81";
        } else if (nItemCd == 20002) {
            trnfBg.Find("Sprite/Img").gameObject.SetActive(true);
            trnfBg.Find("Sprite/Hero").gameObject.SetActive(false);

            uiSpr = trnfBg.Find("Sprite/Img").GetComponent<UISprite>();
            uiSpr.spriteName = "shop_25";
        } else if (nItemCd == 0) {
            trnfBg.Find("Sprite/Img").gameObject.SetActive(true);
            trnfBg.Find("Sprite/Hero").gameObject.SetActive(false);

            uiSpr = trnfBg.Find("Sprite/Img").GetComponent<UISprite>();
            uiSpr.spriteName = "shop_11";
        } else if (nItemCd == 10000) {
            trnfBg.Find("Sprite/Img").gameObject.SetActive(true);
            trnfBg.Find("Sprite/Hero").gameObject.SetActive(false);
            
            uiSpr = trnfBg.Find("Sprite/Img").GetComponent<UISprite>();
            uiSpr.spriteName = "shop_41";
        } else if (nItemCd == 30001) {
            trnfBg.Find("Sprite/Img").gameObject.SetActive(true);
            trnfBg.Find("Sprite/Hero").gameObject.SetActive(false);

            uiSpr = trnfBg.Find("Sprite/Img").GetComponent<UISprite>();
            uiSpr.spriteName = "smn";
        } else if (nItemCd == 10200) {
            trnfBg.Find("Sprite/Img").gameObject.SetActive(true);
            trnfBg.Find("Sprite/Hero").gameObject.SetActive(false);

            uiSpr = trnfBg.Find("Sprite/Img").GetComponent<UISprite>();
            uiSpr.spriteName = "shop_ticket_0";
        } else if (nItemCd > 0 && nItemCd < 1000) {    // char
            Transform trnfHero = trnfBg.Find("Sprite/Hero");
            trnfBg.Find("Sprite/Img").gameObject.SetActive(false);
            trnfHero.gameObject.SetActive(true);

            CHeroVO heroVO = CGameProxy.Instance.GetHeroByCharcNo(nItemCd);

            UISprite uiSprBg = trnfHero.GetComponent<UISprite>();
            int nDepthBg = uiSprBg.depth;

            uiSpr = trnfHero.Find("Frame").GetComponent<UISprite>();
            uiSpr.spriteName = "team_slot_fram_" + heroVO.AttributeType;

            UISprite uiSprHero = trnfHero.Find("Charc").transform.GetComponent<UISprite>();
            // The atlas name is "UICharacter" plus the first three characters of ImageName, loaded
            // from the UICharacters.unity3d bundle; an ImageName shorter than three characters
            // makes Substring throw.
            uiSprHero.atlas = CGameProxy.Instance.GetAssetBundle("UICharacters.unity3d").Load("UICharacter" + heroVO.ImageName.Substring(0, 3), typeof(UIAtlas)) as UIAtlas;
            uiSprHero.spriteName = heroVO.ImageName;
            // The portrait is drawn one depth above the hero background sprite.
            uiSprHero.depth = nDepthBg + 1;

            // Stars S1 to S7 are stacked one depth above another, starting over the frame, and
            // only stars with an index below MaxEnchant are shown; MaxEnchant 4 shows S1 to S4.
            int nDepthHero = trnfHero.Find("Frame").GetComponent<UISprite>().depth;
            for (int i = 0; i < 7; i++) {
                Transform trnfStar = trnfHero.Find("Charc/S" + (i + 1));
                trnfStar.GetComponent<UISprite>().depth = nDepthHero + (i + 1);
                if (i < heroVO.MaxEnchant) {
                    trnfStar.gameObject.SetActive(true);
                } else {
                    trnfStar.gameObject.SetActive(false);
                }
            }
        }

        trnfBg.Find("Sprite/Label").GetComponent<UILabel>().text = "クエスト報酬がポストに\n送付されました。";
        trnfBg.Find("Sprite/Cnt").GetComponent<UILabel>().text = nItemCnt.ToString();
    }

    public void CloseAcqItem() {
        m_trnfRoot.Find("PanelAcq").gameObject.SetActive(false);
    }

    /// <summary>
    /// Only scene 0 goes back; 99, set during navigation or an alert, does nothing.
    /// </summary>
    public void PrevScene() {
        int nType = m_nScene;
        switch (nType) {
            case 0:
                GoBack();
                break;
        }
    }

    public void GoBack() {
        // Set to 99 before the asynchronous load so another Escape cannot start a second load.
        m_nScene = 99;
        CGameProxy.Instance.ExeLoadLevelAsync(CGameProxy.Instance.PreviousSceneName);
    }

    void UpdateResourceHandler() {
        // "###,##0" prints 1234567 as "1,234,567" and 0 as "0".
        m_trnfTopUI.Find("Wing/Label").GetComponent<UILabel>().text = CGameProxy.Instance.CurrentWing + "/" + CGameProxy.Instance.MaxWing;
        m_trnfTopUI.Find("Wing/Label2").GetComponent<UILabel>().text = CGameProxy.Instance.WingSec;
        m_trnfTopUI.Find("Gold/Label").GetComponent<UILabel>().text = CGameProxy.Instance.CurrentGold.ToString("###,##0");
        m_trnfTopUI.Find("Diamond/Label").GetComponent<UILabel>().text = CGameProxy.Instance.CurrentDiamond.ToString("###,##0");
    }

    void UpdateMessageHandler(string sCnts) {
        m_trnfRoot.Find("PanelMessage/Message/Label").GetComponent<UILabel>().text = sCnts;
        m_trnfRoot.Find("PanelMessage/Message").gameObject.SetActive(true);
    }

    void UpdatePostBoxHandler(bool bNew) {
        m_trnfRoot.Find("PanelWindow/TopUI/Postbox/New").gameObject.SetActive(bNew);
    }

    public void GoPost() {
        m_nScene = 99;
        // Stores "achieve" as PreviousSceneName before loading the post scene.
        CGameProxy.Instance.PreviousSceneName = "achieve";
        CGameProxy.Instance.ExeLoadLevelAsync("post");
    }

    public void GoHome() {
        m_nScene = 99;
        CGameProxy.Instance.ExeLoadLevelAsync("main");
    }

    public void GoShopWing() {
        m_nScene = 99;
        CGameProxy.Instance.GoShopWing("achieve");
    }

    public void GoShopGold() {
        m_nScene = 99;
        CGameProxy.Instance.GoShopGold("achieve");
    }

    public void GoShopDiamond() {
        m_nScene = 99;
        CGameProxy.Instance.GoShopDiamond("achieve");
    }

    /// <summary>
    /// Saves the current m_nScene and sets it to 99 so Escape is ignored while the alert is open. A
    /// second Alert before CloseAlert would save 99, and Escape would stay blocked after closing.
    /// </summary>
    public void Alert(string sMsg) {
        Transform trnfAlert = m_trnfRoot.Find("PanelAlert");
        trnfAlert.gameObject.SetActive(true);

        UILabel uiLblMsg = trnfAlert.Find("Bg/Sprite/Label").GetComponent<UILabel>();
        uiLblMsg.text = sMsg;

        m_nOldScene = m_nScene;
        m_nScene = 99;
    }

    public void CloseAlert() {
        Transform trnfAlert = m_trnfRoot.Find("PanelAlert");
        trnfAlert.gameObject.SetActive(false);

        m_nScene = m_nOldScene;
    }
}
