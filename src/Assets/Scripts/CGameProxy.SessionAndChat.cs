/*
 * Runs the client session from login through asset download, scene loading, wing and gift timers,
 * polling and Photon chat. Login goes Initiate, then OnInitiate, then OnInitGame; that starts
 * CheckVersion (or DownloadAssets directly), and DownloadAssets ends in GetInitInfo, which calls
 * GetAreaList. Update runs every frame: it pumps the chat client, advances the day and free-gift
 * timers and shows download progress. It also animates the loading label, restarts when wall-clock
 * time pulls ahead of frame time, and schedules a daily notification. Requests through m_mobblo
 * name the "GameController" object and a handler method by string, so the handler method names
 * must stay as they are. Chat works through listener callbacks: OnConnected builds the channel
 * names and subscribes, a channel change unsubscribes and OnUnsubscribed subscribes again, and
 * incoming messages are shown and kept in bounded history lists.
 */
using UnityEngine;
using System;
using System.Globalization;
using System.Text;
using LitJson;
using System.Collections;
using System.Collections.Generic;
using MobbloGameLib;
using ExitGames.Client.Photon.Chat;

public partial class CGameProxy : MonoBehaviour, IChatClientListener {

    // chat channel
    public string[] Channels {
        // Returns the array MakeChannel last built; MakeChannel assigns a new array each time, so
        // a caller holding an old reference keeps the old names.
        get {
            return m_sArrChnlNm;
        }
    }

    /// <summary>
    /// True only when a client exists and is ConnectedToFrontEnd; while still connecting it reports
    /// false, and in that case Reload's ConnectChat does nothing because m_chatClient is already
    /// set.
    /// </summary>
    public bool IsChatConn {
        get {
            if (m_chatClient != null) {
                if (m_chatClient.State == ChatState.ConnectedToFrontEnd) {
                    return true;
                }
                else {
                    return false;
                }
            }
            else {
                return false;
            }
        }
    }

	private void Update() {
        // for chat
        if (m_chatClient != null) {
            // The Photon chat client only sends, receives and raises the listener callbacks below
            // (OnConnected, OnGetMessages, OnSubscribed...) when Service is called, so it is
            // pumped every frame.
            m_chatClient.Service();
        }

        // Seconds since midnight: the stored value plus the whole real seconds since
        // m_fTimeForElapsedTimeFromMidnight was taken.
        int nElapsedTimeFromMidnight = m_nElapsedTimeFromMidnight + (int)(Time.realtimeSinceStartup - m_fTimeForElapsedTimeFromMidnight);

        // nGap counts whole days passed. Example: 90000 s gives nGap 1 and a remaining time of
        // 86400*2 - 90000 = 82800 s.
        int nGap = nElapsedTimeFromMidnight / (24 * 60 * 60);
        m_nRemainingTimeToMidnight = (( 24 * 60) * 60)* ( nGap + 1) - nElapsedTimeFromMidnight;

        // When the day count passes the last one seen, the gift becomes available again and
        // today's received count restarts at zero.
        if (nGap > m_nOldDay) {
            m_bFreeGift               = true;
            m_nCurrentFreeGiftCount   = 0;
        }
        
        m_nOldTick = nElapsedTimeFromMidnight;
        m_nOldDay = nGap;

        if (!m_bFreeGift) {
            // Seconds left until the next gift: 600 minus (the server's seconds since the last
            // gift plus real seconds since login). Example: the server said 420 and 100 s have
            // passed, so 600 - 520 = 80.
            int nGiftTime = (600 - ((int)(Time.realtimeSinceStartup - m_fTimeForLastFreeGiftElapsedTime) + m_nLastFreeGiftElapsedTime) );

            m_nFreeGiftTime = nGiftTime;
            // Even when the wait is over, the gift stays off once today's count equals the
            // maximum.
            if (nGiftTime <= 0 && m_nCurrentFreeGiftCount != m_nMaxFreeGiftCount)  {
                m_bFreeGift = true;
            }
        }

		// During a download, shows the current WWW's percent and the downloaded/needed file counts
		// that DownloadAssets and CheckVersion keep.
		if (m_bDown) {
			UISlider slider = m_trnfPanel.Find("Progress Bar").GetComponent<UISlider>();
		
			slider.transform.gameObject.SetActive(true);
			if (m_www != null && m_nDownFiles >= 0) {
				m_lbl.text = string.Format("アップデートパッチをダウンロード中… {0}% {1}/{2}", (int)(m_www.progress * 100), m_nDowndFiles, m_nDownFiles);
				slider.value = m_www.progress;
			}
		}

        m_fSec += Time.deltaTime;

        if (GameObject.FindWithTag("UI Root") != null) {
            Transform trnfLoad = GameObject.FindWithTag("UI Root").transform.Find("Panel/Loading");

            if (trnfLoad != null && trnfLoad.gameObject.activeSelf) {
                Transform trnf = trnfLoad.Find("Label");

                if (trnf != null) {
                    StringBuilder sb = new StringBuilder();

                    sb.Append("しばらくお待ちください");
                    // The dot count is whole seconds mod 5, so it cycles 0 to 4 dots; at m_fSec
                    // 7.3 two dots are shown.
                    for (int i = 0; i < (int)m_fSec % 5; i++) {
                        sb.Append(".");
                    }
                    trnf.GetComponent<UILabel>().text = sb.ToString();
                }
            }

            // Play time only accumulates while an object tagged "UI Root" exists and m_bStart is
            // set.
            if (m_bStart) {
                m_fPlayTime += Time.deltaTime;
            }
        }

        // A value above -1 arms the check; OnInitGame sets m_fCurTime to 0 and records m_lnStTicks
        // at the same moment.
        if (m_fCurTime > -1f) {
            m_fCurTime += Time.deltaTime;

            // Ticks are 100 ns, so dividing by 10^7 gives seconds. fTi is wall-clock seconds since
            // login minus summed frame time, and it grows when time passes without frames.
            // Example: 360 s with no frames gives 360 > 300, so ReStart runs once, guarded by
            // m_bRe.
            float fTi = (DateTime.Now.Ticks - m_lnStTicks) / 10000000.0f - m_fCurTime;

            if (fTi > 300f  && !m_bRe) {
                m_bRe = true;
                ReStart();
            }
        }

        // While CheckWing is armed, the wing countdown also drops per frame between its
        // once-a-second recalculations.
        if (m_bChkWing) {
            m_nWingSec -= Time.deltaTime;
        }

        // ProcessTick runs once each time the whole-second part of m_fTick changes.
        m_fTick += Time.deltaTime;

        if (m_nOldTick != (int)m_fTick) {
            ProcessTick();
            m_nOldTick = (int)m_fTick;
        }

        // Mercenary time only counts while m_bUseMercenary is set and goes back to zero otherwise.
        if (m_bUseMercenary) {
            m_fSmnTime += Time.deltaTime;
        } else {
            m_fSmnTime = 0;
        }

        // Fires when the login server time m_dtCur falls exactly on a ten-minute mark before
        // 23:00, and schedules notification 3001 for the seconds left until 23:00 that day
        // (20:10:00 gives 10200 s). The year check excludes the default DateTime used before
        // login.
        if (m_dtCur.Year >= 2015 && m_dtCur.Hour < 23 && m_dtCur.Minute % 10 == 0 && m_dtCur.Second == 0) {
            DateTime dtEnd = new DateTime(m_dtCur.Year, m_dtCur.Month, m_dtCur.Day, 23, 00, 00);
            TimeSpan ts = dtEnd - m_dtCur;

            SendMobbloLocalNotification(3001, "デイリー", "デイリー終了まで残り1時間！", (int)ts.TotalSeconds);
        }
    }

    private void ProcessTick() {
    }

	/// <summary>
	/// Each m_verList entry is split on the '\x02' separator: field 0 is the bundle file appended
	/// to the base URL and field 2 is its version. The coroutine counts the entries not yet cached
	/// into m_nDownFiles, yields one frame per entry for the progress bar, then starts
	/// DownloadAssets.
	/// </summary>
	private IEnumerator CheckVersion() {
		m_nDownFiles = 0;
		Caching.maximumAvailableDiskSpace = 1073741824;
		m_lbl.text = string.Format("バージョンを確認中…({0}%)", 0);
		UISlider slider = m_trnfPanel.Find("Progress Bar").GetComponent<UISlider>();
		
		slider.transform.gameObject.SetActive(true);
		WWW www = new WWW(CDefine.AST_BDL_URL + m_verList[0].Split('\x02')[0]);
		if (!string.IsNullOrEmpty(www.error)) {
			Alert("サーバーが見つかりません。\nゲームを終了します。", true);
			StopCoroutine("CheckVersion");
		}

		for (int i = 0; i < m_verList.Count; ++i) {
			string[] sArr = m_verList[i].Split('\x02');
			int nVer = 1;

            // int.Parse throws on a malformed version field, which ends the coroutine.
            nVer = int.Parse(sArr[2]);

			// Only the first entry can trigger this: if its version is even and not cached, the
			// whole cache is cleared before counting, so every entry then counts as a download.
			if (i == 0 && nVer % 2 == 0 && !Caching.IsVersionCached(CDefine.AST_BDL_URL + sArr[0], nVer)) {
				Caching.CleanCache();
			}

			if (!Caching.IsVersionCached(CDefine.AST_BDL_URL + sArr[0], nVer)) {
				++m_nDownFiles;
			}
			yield return null;
			m_lbl.text = string.Format("バージョンを確認中…({0}%)", (i + 1) * 100 / m_verList.Count);
			slider.value = (i + 1) * 1.0f / (float)m_verList.Count;
		}

		slider.transform.gameObject.SetActive(false);
		StartCoroutine("DownloadAssets");
	}

	/// <summary>
	/// Loads every listed bundle through the cache into m_dictAssetBundleRefs. On the first error
	/// it stops and shows the exit alert; otherwise it loads the two UI root prefabs and calls
	/// GetInitInfo.
	/// </summary>
	private IEnumerator DownloadAssets() {
		bool bError = false;

		// Caching calls are only made after the cache system reports ready.
		while (!Caching.ready) {
			yield return null;
		}

		UISlider slider = m_trnfPanel.Find("Progress Bar").GetComponent<UISlider>();
		
		slider.gameObject.SetActive(true);
		m_nDowndFiles = 0;
		for (int i = 0; i < m_verList.Count; ++i ) {
			string[] sArr = m_verList[i].Split('\x02');
			string sUrl = CDefine.AST_BDL_URL + sArr[0];
			int nVer = 1;

            nVer = int.Parse(sArr[2]);
            
			// Bundles GetAssetBundle already returns are skipped without a request.
			if (GetAssetBundle(sUrl, nVer) == null) {
				
                // A cached version is marked as used and not counted; a missing one is counted in
                // m_nDowndFiles, and m_bDown turns on Update's progress display.
                if (Caching.IsVersionCached(sUrl, nVer)) {
					m_bDown = false;

                    Caching.MarkAsUsed(sUrl, nVer);
                } else {
					m_bDown = true;
					m_nDowndFiles++;
				}

				m_www = WWW.LoadFromCacheOrDownload(sUrl, nVer);
                yield return m_www;

                if (!string.IsNullOrEmpty(m_www.error)) {
                    bError = true;
                    m_www.Dispose();
                    m_www = null;
                    GC.Collect();
                    break;
                }
                
                AssetBundleRef abRef = new AssetBundleRef(sUrl, nVer);

                abRef.assetBundle = m_www.assetBundle;
                // The key is the URL followed by the version text, for example url + "3".
                // Dictionary.Add throws if the same key is added twice.
                m_dictAssetBundleRefs.Add(sUrl + nVer, abRef);

                m_lbl.text = string.Format("マップ情報作成中…({0}%)", (i + 1) * 100 / m_verList.Count);
                slider.value = (i + 1) * 1.0f / (float)m_verList.Count;

                // The WWW is disposed only after its assetBundle has been stored in abRef.
                m_www.Dispose();
                m_www = null;
                GC.Collect();

                m_nRetryCnt = 0;
                m_bDown = false;
            } else {
				m_bDown = false;
                bError = false;
			}
		}

        // m_scnList receives the main UI root first and then the area UI root, one frame apart.
        if (!bError) {
		    yield return null;
            
            slider.gameObject.SetActive(false);

		    m_lbl.text = "装備情報確認中…";
		    m_scnList.Add(Resources.Load("UI Root Main", typeof(Transform)) as Transform);
            yield return null;
            m_scnList.Add(Resources.Load("UI Root Area", typeof(Transform)) as Transform);

            GetInitInfo();
		} else {
            Alert("サーバーが見つかりません。\nゲームを終了します。", true);
            StopCoroutine("CheckVersion");
        }
	}

	/// <summary>
	/// Up to a retry count of 5 inclusive, it waits 2 s, updates the label, waits 1 s more and
	/// reruns CheckVersion; above that it hands off to RetryDownload. The counter is not increased
	/// here.
	/// </summary>
	private IEnumerator StartRetryDownload() {
        if (m_nRetryCnt <= 5) {
            yield return new WaitForSeconds(2);
            m_lbl.text = string.Format("更新ファイルのダウンロードを再試行中... {0}", m_nRetryCnt);
            yield return new WaitForSeconds(1);
            StartCoroutine("CheckVersion");
        } else {
            RetryDownload();
        }
	}

    /// <summary>
    /// Hides the alert panel (the grandparent of Sprite), restores the single-button layout, resets
    /// the retry count and restarts the version check.
    /// </summary>
    private void Redownload() {
        Transform trnf = GameObject.FindWithTag("UI Root").transform.Find("PanelAlert/Bg/Sprite");
        
        trnf.parent.parent.gameObject.SetActive(false);
        
        trnf.Find("Button230").gameObject.SetActive(true);
        trnf.Find("ButtonNo").gameObject.SetActive(false);
        trnf.Find("ButtonYes").gameObject.SetActive(false);

        m_nRetryCnt = 0;
        StartCoroutine("CheckVersion");
    }

    /// <summary>
    /// Invoked by name from the "method" param set in GetNoGameFriendsList; it stores the
    /// non-playing friends and calls Finish(2).
    /// </summary>
    private void GetGameUserFriendHandler(string sRslt) {
        m_noGmFrnds = JsonMapper.ToObject<JsonData>(sRslt);
        Finish(2);
    }

    /// <summary>
    /// Invoked by name from GetGameFriendsList; it stores the playing friends and calls Finish(1).
    /// </summary>
    private void GetGameUserFriendHandler2(string sRslt) {
        m_gmFrnds = JsonMapper.ToObject<JsonData>(sRslt);
        Finish(1);
    }

    /// <summary>
    /// Params are set before the call so the response is routed to the named handler on
    /// "GameController". The old list is emptied first.
    /// </summary>
    public void GetNoGameFriendsList() {
        if (m_noGmFrnds != null) {
            m_noGmFrnds.Clear();
        }

		m_mobblo.Params("obj", "GameController"); 
		m_mobblo.Params("method", "GetGameUserFriendHandler");
        m_mobblo.Params("data", "not_play|auth");
		m_mobblo.GetGameUserFriend();
    }

    public void GetGameFriendsList() {
        if (m_gmFrnds != null) {
            m_gmFrnds.Clear();
        }
        
		m_mobblo.Params("obj", "GameController"); 
		m_mobblo.Params("method", "GetGameUserFriendHandler2");
        m_mobblo.Params("data", "play");
		m_mobblo.GetGameUserFriend();
    }

    private void GetInitInfo() {
        GetAreaList();
	}

    /// <summary>
    /// Reads point_max, remain and point from data[0]. lnNow and lnUntil are whole seconds (ticks /
    /// 10^7), and CheckWing measures the countdown against lnUntil.
    /// </summary>
    public void ReceiveWingHandler(string sRslt) {
        JsonData jdRslt = JsonMapper.ToObject<JsonData>(sRslt);

        m_nMaxWing = int.Parse(jdRslt["data"][0]["point_max"].ToString());
        m_nWingSec = int.Parse(jdRslt["data"][0]["remain"].ToString());
        m_nWing    = int.Parse(jdRslt["data"][0]["point"].ToString());

        lnNow = (long)DateTime.Now.Ticks / 10000000;
        lnUntil = (long)DateTime.Now.AddSeconds(m_nWingSec).Ticks / 10000000;


        int nTm = 0;

        // Seconds until full: each missing point after the next takes "term" seconds, plus the
        // remaining seconds, plus 10. Example: max 5, point 2, term 300, remain 120 gives 2*300 +
        // 120 + 10 = 730; at full wing nTm stays 0.
        if (m_nMaxWing > m_nWing) {
            nTm = ((m_nMaxWing - m_nWing - 1) * int.Parse(jdRslt["data"][0]["term"].ToString())) + int.Parse(jdRslt["data"][0]["remain"].ToString()) + 10;
        }

        SendMobbloLocalNotification(1001, "Wing", "ウィングチャージ完了！", nTm);
	}

	/// <summary>
	/// Same parsing as ReceiveWingHandler, used for the refresh CheckWing requests. It also calls
	/// UpdateResource unless the scene name starts with "a0".
	/// </summary>
	public void ReceiveWingHandler2(string sRslt) {
        JsonData jdRslt = JsonMapper.ToObject<JsonData>(sRslt);

        m_nMaxWing = int.Parse(jdRslt["data"][0]["point_max"].ToString());
        m_nWingSec = int.Parse(jdRslt["data"][0]["remain"].ToString());
        m_nWing    = int.Parse(jdRslt["data"][0]["point"].ToString());

        lnNow = (long)DateTime.Now.Ticks / 10000000;
        lnUntil = (long)DateTime.Now.AddSeconds(m_nWingSec).Ticks / 10000000;

        if (Application.loadedLevelName.Substring(0, 2) != "a0") {
            UpdateResource();
        }

        int nTm = 0;

        if (m_nMaxWing > m_nWing) {
            nTm = ((m_nMaxWing - m_nWing - 1) * int.Parse(jdRslt["data"][0]["term"].ToString())) + int.Parse(jdRslt["data"][0]["remain"].ToString()) + 10;
        }

        SendMobbloLocalNotification(1001, "Wing", "ウィングチャージ完了！", nTm);
	}

    public void StartCheckWing() {
        StartCoroutine("CheckWing");
    }

    /// <summary>
    /// Loops forever, once per second. It recomputes m_nWingSec from lnUntil and refreshes
    /// resources outside the listed scenes. Once lnUntil has passed (and differs from lnNow), it
    /// requests points again every second until ReceiveWingHandler2 sets new values.
    /// </summary>
    private IEnumerator CheckWing() {
        m_bChkWing = true;
        while (true) {
            yield return new WaitForSeconds(1);

            m_nWingSec = lnUntil - ((long)DateTime.Now.Ticks / 10000000);

            if (Application.loadedLevelName.Substring(0, 2) != "a0" && 
                Application.loadedLevelName != "visit" && 
                Application.loadedLevelName != "guildMain" &&
                Application.loadedLevelName != "Gd_pvp_01") {
                UpdateResource();
            }

            if (lnNow != lnUntil) {
                if (lnUntil < (long)DateTime.Now.Ticks / 10000000) {
                    m_mobblo.Params("obj", "GameController");
                    m_mobblo.Params("method", "ReceiveWingHandler2");
                    m_mobblo.GetGamePlayPoint();
                }
            }
        }
    }

    /// <summary>
    /// Sends the tracking events, keeps the Loading bundle and requests play points for
    /// ReceiveWingHandler. It also sets the main BGM clip from the sound bundle, then starts
    /// loading "main" and the polling coroutine.
    /// </summary>
    public void StartGame() {

        CSDKPlugin.TrackEvent("1", string.Empty);
        CSDKPlugin.Eeaf("CPA", "1", string.Empty);

        m_bndlLoading = GetAssetBundle("Loading.unity3d");

        m_mobblo.Params("obj", "GameController"); 
		m_mobblo.Params("method", "ReceiveWingHandler");
        m_mobblo.GetGamePlayPoint();

        if (Instance.Tutorial == "Y") {
            CSDKPlugin.TapjoyPlacement("Lobby1");
        }

        GameObject.Find("GameController").audio.clip = (GetAssetBundle("Sounds001.unity3d").Load("001_main_bgm_003", typeof(AudioClip)) as AudioClip);

        StartCoroutine("LoadLevelAsync", "main");
        StartCoroutine("StartPoolingProcessHandler");

	}

    /// <summary>
    /// Only stores the number; it takes effect the next time MakeChannel runs.
    /// </summary>
    public void SetChannelNo(int nChnl) {
        m_nChnl = nChnl;
    }

    /// <summary>
    /// Creates a client only when none exists, using the nickname as the chat user; OnConnected
    /// follows through Service.
    /// </summary>
    public void ConnectChat() {

        if (m_chatClient == null) {
            m_chatClient = new ChatClient(this);
            m_chatClient.Connect(CDefine.CHAT_APP_ID, "1.0", m_acntVO.Nickname, null);
        }
    }

    /// <summary>
    /// The field is cleared right away, so a later ConnectChat builds a new client.
    /// </summary>
    public void DisconnectChat() {
        if (m_chatClient != null) {
            m_chatClient.Disconnect();
            m_chatClient = null;
        }
    }

    /// <summary>
    /// Does nothing when not connected or when sMsg is empty. nIdx selects channel 0 (world) or 1
    /// (guild, present only with a guild code).
    /// </summary>
    public void SendChatMessage(int nIdx, string sMsg) {
        if (m_chatClient == null || m_chatClient.State != ChatState.ConnectedToFrontEnd) {
            return;
        }

        if (string.IsNullOrEmpty(sMsg)) {
            return;
        }

        // Text starting with a backslash is parsed as a command name plus the rest and is never
        // published.
        if (sMsg[0].Equals('\\')) {
            string[] sArr = sMsg.Split(new char[]{' '}, 2);
                
            if (sArr[0].Equals("\\help")) {
            } else if (sArr[0].Equals("\\state")) {
            } else if (sArr[0].Equals("\\subscribe") && sArr.Length > 1 && !string.IsNullOrEmpty(sArr[1])) {
            } else if (sArr[0].Equals("\\unsubscribe") && sArr.Length > 1 && !string.IsNullOrEmpty(sArr[1])) {
            } else if (sArr[0].Equals("\\clear")) {
            } else if (sArr[0].Equals("\\msg") && sArr.Length > 1 && !string.IsNullOrEmpty(sArr[1])) {
            }
        } else {
            // In private-chat mode, plain text is not published to any channel.
            if (m_bPrivateChat) {
                return;
            }
            m_chatClient.PublishMessage(m_sArrChnlNm[nIdx], sMsg);
        }
    }

    /// <summary>
    /// Builds the channel names, then subscribes with m_nHisLen history messages.
    /// </summary>
    public void OnConnected() {
        MakeChannel();

        if (m_sArrChnlNm != null && m_sArrChnlNm.Length > 0) {
            m_chatClient.Subscribe(m_sArrChnlNm, m_nHisLen);
        }
    }

    /// <summary>
    /// Caches both chat inputs when PanelChat exists. Index 0 is always the world channel, and
    /// index 1 is the guild channel, added only when m_lnGCd is not zero.
    /// </summary>
    private void MakeChannel() {
        Transform trnf = GameObject.FindWithTag("UI Root").transform;
        Transform trnfChat = trnf.Find("PanelChat");

        if (trnfChat != null) {
            chatInput = trnfChat.Find("Chat Window1/Chat Input").GetComponent<CChatInput>();
            chatInput2 = trnfChat.Find("Chat Window2/Chat Input").GetComponent<CChatInput>();
        }

        if (m_nChnl == 0) {
            // The integer Random.Range excludes its upper bound, so a channel between 1 and 100 is
            // picked.
            m_nChnl = UnityEngine.Random.Range(1, 101);
        }
        
        if (m_lnGCd == 0) {
            m_sArrChnlNm = new string[1];
            m_sArrChnlNm[0] = MakeWorldChatChannelID();
        } else {
            m_sArrChnlNm = new string[2];
            m_sArrChnlNm[0] = MakeWorldChatChannelID();
            m_sArrChnlNm[1] = MakeGuildChatChannelID();
        }
    }

    private string MakeWorldChatChannelID() {
        // "00#" pads to at least three digits: 7 gives "007", 42 gives "042" and 100 gives "100".
        return "mflyff" + m_nChnl.ToString("00#");
    }

    private string MakeGuildChatChannelID() {
        // The guild code is padded to ten digits: 12345 gives "0000012345".
        return "guild:" + m_lnGCd.ToString("0000000000");
    }

    /// <summary>
    /// Messages are matched to the world or guild channel by name. They are shown only in the
    /// "main" scene but always kept in the history lists that GetChatMessage replays.
    /// </summary>
    public void OnGetMessages(string channelName, string[] senders, object[] messages) {
        if (channelName == m_sArrChnlNm[0]) {
            for (int i = 0; i < senders.Length; ++i) {
                string sMsg = string.Empty;


                // The player's own lines are wrapped in an NGUI color tag ending in "[-]".
                if (senders[i] == accountVO.Nickname) {
                    sMsg = "[6CFF00]" + senders[i] + " : " + messages[i] + "[-]";
                } else {
                    sMsg = senders[i] + " : " + messages[i];
                }
                    
                if (Application.loadedLevelName == "main") {
                    if (chatInput == null) {
                        Transform trnf = GameObject.FindWithTag("UI Root").transform;
                        Transform trnfChat = trnf.Find("PanelChat");

                        if (trnfChat != null) {
                            chatInput = trnfChat.Find("Chat Window1/Chat Input").GetComponent<CChatInput>();
                        }
                    }
                    chatInput.DisplayWorldMessage(sMsg);
                    AddMainToastMessage(false, sMsg);
                }

                // Adding while Count <= m_nHisLen2 lets the list reach m_nHisLen2 + 1 entries
                // before the oldest is dropped; with a limit of 50 it holds 51.
                if (m_chatWdMsgList.Count <= m_nHisLen2) {
                      m_chatWdMsgList.Add(sMsg);
                } else {
                    m_chatWdMsgList.RemoveAt(0);
                    m_chatWdMsgList.Add(sMsg);
                }
            }
        } else if (m_sArrChnlNm.Length == 2 && channelName == m_sArrChnlNm[1]) {
            for (int i = 0; i < senders.Length; ++i) {
                string sMsg = "[1E90FF]" + senders[i] + " : " + messages[i] + "[-]";

                if (Application.loadedLevelName == "main") {
                    if (chatInput2 == null) {
                        Transform trnf = GameObject.FindWithTag("UI Root").transform;
                        Transform trnfChat = trnf.Find("PanelChat");

                        if (trnfChat != null) {
                            chatInput2 = trnfChat.Find("Chat Window2/Chat Input").GetComponent<CChatInput>();
                        }
                    }

                    chatInput2.DisplayWorldMessage(sMsg);
                    AddMainToastMessage(false, sMsg);

                    // A guild message that arrives while the chat panel is hidden replays the chat
                    // button's scale tween, unless it is already running.
                    Transform trnfPlChat = GameObject.FindWithTag("UI Root").transform.Find("PanelChat");
                    if (!trnfPlChat.gameObject.activeSelf) {
                        TweenScale component = GameObject.FindWithTag("UI Root").transform.Find("PanelWindow/TopUI/Chat").GetComponent<TweenScale>();
                        if (!component.enabled) {
                            component.ResetToBeginning();
                            component.enabled = true;
                        }
                    }
                }

                if (m_chatGdMsgList.Count <= m_nHisLen2) {
                      m_chatGdMsgList.Add(sMsg);
                } else {
                    m_chatGdMsgList.RemoveAt(0);
                    m_chatGdMsgList.Add(sMsg);
                }
            }
        }
    }

    public void OnPrivateMessage(string sender, object message, string channelName)
    {
    }

    /// <summary>
    /// Clearing the field lets ConnectChat create a new client.
    /// </summary>
    public void OnDisconnected()
    {
        m_chatClient = null;
    }

    /// <summary>
    /// Only the world channel notifies chatInput; the results array is not read.
    /// </summary>
    public void OnSubscribed(string[] channels, bool[] results)
    {
        foreach (string suc_channel in channels)
        {
            if (suc_channel == m_sArrChnlNm[0]) {
                if (chatInput != null) {
                    chatInput.OnSubscribed();
                }
            } else if (m_sArrChnlNm.Length == 2 && suc_channel == m_sArrChnlNm[1]) {
            }
        }
    }

    /// <summary>
    /// Needs a non-null client. The new number is used when OnUnsubscribed rebuilds the names and
    /// subscribes again.
    /// </summary>
    public void ChangeChannel(int nChnl) {
        m_nChnl = nChnl;
        m_chatClient.Unsubscribe(m_sArrChnlNm);
    }

    /// <summary>
    /// When connected, it replays the history (if a channel is set), rebuilds the names and
    /// unsubscribes, which triggers the resubscribe in OnUnsubscribed. When not connected, it
    /// connects.
    /// </summary>
    public void Reload() {
        if (IsChatConn) {

            if (m_nChnl > 0) {
                GetChatMessage();
            }
            
            MakeChannel();
            m_chatClient.Unsubscribe(m_sArrChnlNm);
        } else {
            ConnectChat();
        }
    }

    /// <summary>
    /// Subscribes again only for channels 1 to 100; any other value leaves the client with no
    /// subscriptions.
    /// </summary>
    public void OnUnsubscribed(string[] channels) {
        if (m_nChnl >= 1 && m_nChnl <= 100) {
            MakeChannel();
            m_chatClient.Subscribe(m_sArrChnlNm, m_nHisLen);
        }
    }

    public void OnChatStateChange(ChatState state) {
    }

    public void OnStatusUpdate(string user, int status, bool gotMessage, object message) {
    }

    /// <summary>
    /// Finds the chat inputs again and replays the stored world history, and the guild history only
    /// when two channels exist.
    /// </summary>
    public void GetChatMessage() {
        if (m_chatClient != null) {
            Transform trnf = GameObject.FindWithTag("UI Root").transform;
            Transform trnfChat = trnf.Find("PanelChat");
            
            if (trnfChat == null) {
                return;
            }
            
            chatInput = trnfChat.Find("Chat Window1/Chat Input").GetComponent<CChatInput>();
            chatInput2 = trnfChat.Find("Chat Window2/Chat Input").GetComponent<CChatInput>();

            for (int i = 0; i < m_chatWdMsgList.Count; ++i) {
                chatInput.DisplayWorldMessage(m_chatWdMsgList[i]);
            }

            if (m_sArrChnlNm.Length == 2) {
                for (int i = 0; i < m_chatGdMsgList.Count; ++i) {
                    chatInput2.DisplayWorldMessage(m_chatGdMsgList[i]);
                }
            }
        }
    }

    /// <summary>
    /// Switches the alert to yes/no mode, wires No to CloseConfirm and Yes to ConnectChat, then
    /// shows the panel.
    /// </summary>
    private void ConnectChatConfirm() {
        Transform trnf = GameObject.FindWithTag("UI Root").transform.Find("PanelAlert/Bg/Sprite");
        UILabel lbl = trnf.Find("Label").GetComponent<UILabel>();

        lbl.text = "ネットワークとの接続が\n切断されました。\n\nもう一度接続しますか？";
        
        trnf.Find("Button230").gameObject.SetActive(false);
        
        trnf.Find("ButtonNo").gameObject.SetActive(true);
        UIButton btn = trnf.Find("ButtonNo").GetComponent<UIButton>();
        EventDelegate.Add(btn.onClick, CloseConfirm);
        
        trnf.Find("ButtonYes").gameObject.SetActive(true);
        btn = trnf.Find("ButtonYes").GetComponent<UIButton>();
        EventDelegate.Add(btn.onClick, ConnectChat);
        
        trnf.parent.parent.gameObject.SetActive(true);
    }

    /// <summary>
    /// Restores the single-button layout and removes the same two delegates that ConnectChatConfirm
    /// added.
    /// </summary>
    private void CloseConfirm() {
        Transform trnf = GameObject.FindWithTag("UI Root").transform.Find("PanelAlert/Bg/Sprite");
        
        trnf.Find("Button230").gameObject.SetActive(true);
        
        trnf.Find("ButtonNo").gameObject.SetActive(false);
        UIButton btn = trnf.Find("ButtonNo").GetComponent<UIButton>();
        EventDelegate.Remove(btn.onClick, CloseConfirm);


        trnf.Find("ButtonYes").gameObject.SetActive(false);
        btn = trnf.Find("ButtonYes").GetComponent<UIButton>();
        EventDelegate.Remove(btn.onClick, ConnectChat);

        trnf.parent.parent.gameObject.SetActive(false);
    }

    /// <summary>
    /// From "main" to "main" or "areamap", it shows the indicator, waits 0.5 s and switches inside
    /// the scene through ChangeScene (m_nScn 0 or 1). From any other scene, it loads
    /// asynchronously, then collects garbage and unloads unused assets.
    /// </summary>
    private IEnumerator LoadLevelAsync(string sNm) {

        if (Application.loadedLevelName == "main") {
            if (sNm == "main" || sNm == "areamap") {

                Transform trnfIndc = GameObject.FindWithTag("UI Root").transform.Find("PanelIndicator");
                trnfIndc.gameObject.SetActive(true);
                yield return new WaitForSeconds(0.5f);
            }
        }

        if (Application.loadedLevelName != "main") {
            Transform trnfIndc = GameObject.FindWithTag("UI Root").transform.Find("PanelIndicator");
            trnfIndc.gameObject.SetActive(true);
        }
        
		if (sNm == "main" || sNm == "areamap") {
            switch (sNm) {
                case "main":
                    m_nScn = 0;
                    break;
                case "areamap":
                    m_nScn = 1;
                    break;
            }
            
            if (Application.loadedLevelName == "main") {
                GameObject.Find("MainController").GetComponent<CMainSceneController>().ChangeScene();
            } else {
			    AsyncOperation async = Application.LoadLevelAsync("main");

			    yield return async;		
                System.GC.Collect();
                Resources.UnloadUnusedAssets();
            }
		} else {	
			AsyncOperation async = Application.LoadLevelAsync(sNm);

			yield return async;

            System.GC.Collect();
            Resources.UnloadUnusedAssets();
		}
	}

    /// <summary>
    /// Starting by name means the coroutine can be stopped with StopCoroutine using the same name.
    /// </summary>
    public void ExeLoadLevelAsync(string sNm) {
        StartCoroutine("LoadLevelAsync", sNm);
    }


    #region Login (key exchange, account)
    // Asks the server for a session key (plain answer), then logs in with it.
    private void Initiate() {
        m_lbl.text = "サーバーに接続中…";
        CHttpDelegate.Instance.Initiate(OnInitiate, OnError);
    }

    private void OnInitiate(string sRslt) {
        // The trimmed key is stored on CHttpDelegate and passed to InitGame together with the user
        // id, nickname and profile image.
        CHttpDelegate.Instance.HashKey = sRslt.Trim();
        CHttpDelegate.Instance.InitGame(OnInitGame, OnError, CHttpDelegate.Instance.HashKey, m_sUsrId, m_sNick, m_sPrfImg);
    }

    // rows (\u0001): ret, account row, server time, then count + rows (\u0002 fields) of
    // asset versions (file, path, version), goods, shop events, inventory, active items, passive items,
    // fever passive items, defense passive items, free gift state
    private void OnInitGame(string sRslt) {
        // x walks the rows in a fixed order. Each list is a count row followed by that many rows,
        // so a wrong count shifts every later read, and int.Parse throws on a non-numeric count.
        string[] aRslt = sRslt.Split((char)CHttpDelegate.SPLIT_TOP);
        int x = 0;

        if (aRslt[x++] != CHttpDelegate.RET_OK) {
            Alert("ログインに失敗しました。\n再度お試しください。", true);
            return;
        }

        m_acntVO = MakeAccountVO(aRslt[x++].Split((char)CHttpDelegate.SPLIT_SECOND));

        // Parsed with the invariant culture. Setting m_fCurTime to 0 together with m_lnStTicks
        // arms Update's restart check.
        m_dtCur = DateTime.ParseExact(aRslt[x++], CHttpDelegate.COMMON_DATE_FORMAT, CultureInfo.InvariantCulture);
        m_fCurTime = 0;
        m_lnStTicks = DateTime.Now.Ticks;

        m_verList.Clear();
        int nCnt = int.Parse(aRslt[x++]);
        for (int i = 0; i < nCnt; i++) {
            m_verList.Add(aRslt[x++]);
        }

        m_gdsList.Clear();
        nCnt = int.Parse(aRslt[x++]);
        for (int i = 0; i < nCnt; i++) {
            m_gdsList.Add(MakeGoodsVO(aRslt[x++].Split((char)CHttpDelegate.SPLIT_SECOND)));
        }

        m_sevtList.Clear();
        nCnt = int.Parse(aRslt[x++]);
        for (int i = 0; i < nCnt; i++) {
            m_sevtList.Add(MakeShopEventVO(aRslt[x++].Split((char)CHttpDelegate.SPLIT_SECOND)));
        }

        // Inventory gets a new list, while the other lists are cleared in place; a reference to
        // the old inventory keeps its old items.
        m_invenList = new List<CItemVO>();
        nCnt = int.Parse(aRslt[x++]);
        for (int i = 0; i < nCnt; i++) {
            m_invenList.Add(MakeItemVO(aRslt[x++].Split((char)CHttpDelegate.SPLIT_SECOND)));
        }

        m_actList.Clear();
        nCnt = int.Parse(aRslt[x++]);
        for (int i = 0; i < nCnt; i++) {
            m_actList.Add(MakeActiveItemVO(aRslt[x++].Split((char)CHttpDelegate.SPLIT_SECOND)));
        }

        m_pssList.Clear();
        nCnt = int.Parse(aRslt[x++]);
        for (int i = 0; i < nCnt; i++) {
            m_pssList.Add(MakeGameItemVO(aRslt[x++].Split((char)CHttpDelegate.SPLIT_SECOND)));
        }

        m_fvrPssList.Clear();
        nCnt = int.Parse(aRslt[x++]);
        for (int i = 0; i < nCnt; i++) {
            m_fvrPssList.Add(MakeGameItemVO(aRslt[x++].Split((char)CHttpDelegate.SPLIT_SECOND)));
        }

        m_defPssList.Clear();
        nCnt = int.Parse(aRslt[x++]);
        for (int i = 0; i < nCnt; i++) {
            m_defPssList.Add(MakeGameItemVO(aRslt[x++].Split((char)CHttpDelegate.SPLIT_SECOND)));
        }

        // the daily free gift: gifts a day, received today, seconds since the last (10 minutes between two)
        string[] aGift = aRslt[x++].Split((char)CHttpDelegate.SPLIT_SECOND);
        m_nMaxFreeGiftCount = int.Parse(aGift[0]);
        m_nCurrentFreeGiftCount = int.Parse(aGift[1]);
        m_nLastFreeGiftElapsedTime = int.Parse(aGift[2]);
        m_fTimeForLastFreeGiftElapsedTime = Time.realtimeSinceStartup;
        // Example: max 5, received 2 and 650 s since the last gives true; with 300 s it gives
        // false, and Update turns it on 300 s later.
        m_bFreeGift = m_nCurrentFreeGiftCount < m_nMaxFreeGiftCount && m_nLastFreeGiftElapsedTime >= 600;

        // a new account has no nickname yet: RegistAccount logs in again with it
        if (string.IsNullOrEmpty(m_acntVO.Nickname)) {
            OpenNickname();
            return;
        }

        GameObject.Find("UI Root").transform.Find("PanelNickname").gameObject.SetActive(false);
        GameObject.Find("UI Root").transform.Find("PanelBg").gameObject.SetActive(false);

        m_nRetryCnt = 0;
        // With no versions, DownloadAssets runs its loop zero times and goes straight to loading
        // the UI roots.
        if (m_verList.Count > 0) {
            StartCoroutine("CheckVersion");
        } else {
            StartCoroutine("DownloadAssets");
        }
    }
    #endregion

    private void OpenNickname() {
        GameObject.Find("UI Root").transform.Find("PanelBg").gameObject.SetActive(true);
        GameObject.Find("UI Root").transform.Find("PanelNickname").gameObject.SetActive(true);
    }

    public void RegistAccount() {
        UIInput input = GameObject.Find("UI Root").transform.Find("PanelNickname/Input").GetComponent<UIInput>();
            
        // Length counts UTF-16 code units; 2 to 14 inclusive are accepted. A valid name is stored
        // and login runs again with it.
        if (input.value.Length < 2 || input.value.Length > 14) {
            DisplayErrorMessage("名前は2～14文字で設定してください");
            return;
        }
        
        m_sNick = input.value;

        Initiate();
    }

    private void DisplayErrorMessage(string sMsg) {
        UILabel lbl = GameObject.FindWithTag("UI Root").transform.Find("PanelNickname/ErrMsg").GetComponent<UILabel>();
        lbl.text = sMsg;
    }

    /// <summary>
    /// Counts seconds forever. Every 300 s it stops ProcessMessage and refreshes the message list;
    /// every 120 s it checks for new posts, and at 600 s both fire.
    /// </summary>
    private IEnumerator StartPoolingProcessHandler() {
        while (true) {
            yield return new WaitForSeconds(1);

            ++nPoolSec;

            if (nPoolSec % (60 * 5) == 0) {
                StopCoroutine("ProcessMessage");
                GetMessageList();
            }

            if (nPoolSec % (60 * 2) == 0) {
                GetNewPost();
            }
            
        }
    }

    /// <summary>
    /// Every 10 s it shows the message at m_nMsgIdx in world chat and as a toast (notice when dv is
    /// 2). RollYn "N" messages are removed after one showing, and others advance the index, which
    /// wraps to 0. Example: with 3 messages, removing index 2 wraps to 0.
    /// </summary>
    private IEnumerator ProcessMessage() {
        while (true) {
            yield return new WaitForSeconds(10);

            if (m_msgList.Count > 0) {
                CMessageVO vo = m_msgList[m_nMsgIdx];
                
                ChatManager.instance.worldChannel.AddMessage(vo.Contents);
                
                if (vo.dv == 2) {
                    AddMainToastMessage(true, vo.Contents);
                } else {
                    AddMainToastMessage(false, vo.Contents);
                }

                if (vo.RollYn == "N") {
                    m_msgList.RemoveAt(m_nMsgIdx);
                    if (m_nMsgIdx >= m_msgList.Count) {
                        m_nMsgIdx = 0;
                    }
                } else {
                    ++m_nMsgIdx;
                    if (m_nMsgIdx >= m_msgList.Count) {
                        m_nMsgIdx = 0;
                    }
                }
            }
        }
    }

    /// <summary>
    /// The event is raised only when a handler is attached.
    /// </summary>
    public void AddMainToastMessage(bool bNotice, string sMessage) {
       if (UpdateChatMessage != null) {
            UpdateChatMessage(bNotice, sMessage);
        }
    }

    public WWW WWWProfileImage {
        get {
            return m_profImg;
        }
    }

    /// <summary>
    /// Tries the cached file named after the last path segment of the ProfileImage URL. On error,
    /// WebClient.DownloadFile fetches the file synchronously into the cache path, and it is loaded
    /// again from disk.
    /// </summary>
    private IEnumerator DownloadProfileImage() {
        string[] sArrImg = m_acntVO.ProfileImage.Split('/');

        m_profImg = new WWW("file://" + Application.temporaryCachePath + "/" + sArrImg[sArrImg.Length - 1]);
        
        yield return m_profImg;

        if (m_profImg.error != null) {
            System.Net.WebClient cl = new System.Net.WebClient();

            cl.DownloadFile(m_acntVO.ProfileImage, Application.temporaryCachePath + "/" + sArrImg[sArrImg.Length - 1]);
            
            m_profImg = new WWW("file://" + Application.temporaryCachePath + "/" + sArrImg[sArrImg.Length - 1]);
            
            yield return m_profImg;
        }
    }

    /// <summary>
    /// Sends the account number; the response arrives in OnGetAreaList, and failures go to OnError.
    /// </summary>
    public void GetAreaList() {
        m_lbl.text = "ゲーム情報を読み込み中…";
        CHttpDelegate.Instance.GetAreaList(OnGetAreaList, OnError, m_acntVO.AccountNo);
    }
}
