using UnityEngine;
using System;
using System.Globalization;
using System.Xml.Serialization;
using System.Collections.Generic;
using ExitGames.Client.Photon;
using ExitGames.Client.Photon.Chat;


// Login を含めあらゆるサーバー通信処理を行うクラス
// シングルトンインスタンスでアクセスできる
public partial class CGameProxy : MonoBehaviour, IChatClientListener
{

    //----- メソッド -----
    /**************************************************
     * ギルドバトル結果登録.
     * @param lnGCd = チーム１のギルドコード
     * @param lnEGCd = チーム２のギルドコード
     * @param sTInfoList = チーム１の戦闘結果リスト
     * @param sEInfoList = チーム２の戦闘結果リスト
     * @param sSuc = 勝敗結果
     * @retunr なし
     **************************************************/
    public void SaveGuildBtlResult(long lnGCd, long lnEGCd, List<string> sTInfoList
                                 , List<string> sEInfoList, string sSuc)
    {
        // Each side gets nine entries, one per account and deck slot pair. Three accounts times
        // three hero slots fill indexes 0 to 8.
        string[] sArrAcntBtlHeroInfo = new string[9];
        string[] sEArrAcntBtlHeroInfo = new string[9];
        int count = 0;
        // Outer index i selects the account (0 to 2) and inner index j selects its deck slot (0 to
        // 2). Each pair maps to 3 * i + j, so i = 1, j = 2 writes entry 5. Callers must supply
        // sTInfoList and sEInfoList with at least nine items in this same order, or the read
        // throws ArgumentOutOfRangeException.
        for (int i = 0; i < 3; i++)
        {
            for (int j = 0; j < 3; j++)
            {
                // Entry format is RegNo:accountIndex:AccountNo:slotIndex:HeroNo:result. For
                // example, RegNo 7, account 12 and hero 30 at i = 0, j = 1 give "7:0:12:1:30:"
                // followed by the result text. The enemy entry on the next statement uses the same
                // layout from the enemy account and deck arrays.
                sArrAcntBtlHeroInfo[3 * i + j] = m_arrGuildBtlAcnt[i].RegNo.ToString() + ":" + i.ToString() + ":"
                                  + m_arrGuildBtlAcnt[i].AccountNo.ToString() + ":" + j.ToString() + ":"
                                  + m_guilddeckList[i, j].HeroNo.ToString() + ":" + sTInfoList[3 * i + j].ToString();
                sEArrAcntBtlHeroInfo[3 * i + j] = m_arrGuildBtlEnemyAcnt[i].RegNo.ToString() + ":" + i.ToString() + ":"
                                  + m_arrGuildBtlEnemyAcnt[i].AccountNo.ToString() + ":" + j.ToString() + ":"
                                  + m_guildEnemydeckList[i, j].HeroNo.ToString() + ":" + sEInfoList[3 * i + j].ToString();
            }
        }

        // The nine entries are joined in index order with '#' and no trailing separator, so the
        // server receives exactly eight '#' characters per side.
        string sAccountInfo = sArrAcntBtlHeroInfo[0] + "#" + sArrAcntBtlHeroInfo[1] + "#" + sArrAcntBtlHeroInfo[2] + "#"
                            + sArrAcntBtlHeroInfo[3] + "#" + sArrAcntBtlHeroInfo[4] + "#" + sArrAcntBtlHeroInfo[5] + "#"
                            + sArrAcntBtlHeroInfo[6] + "#" + sArrAcntBtlHeroInfo[7] + "#" + sArrAcntBtlHeroInfo[8];
        string sEAccountInfo = sEArrAcntBtlHeroInfo[0] + "#" + sEArrAcntBtlHeroInfo[1] + "#" + sEArrAcntBtlHeroInfo[2] + "#"
                     + sEArrAcntBtlHeroInfo[3] + "#" + sEArrAcntBtlHeroInfo[4] + "#" + sEArrAcntBtlHeroInfo[5] + "#"
                     + sEArrAcntBtlHeroInfo[6] + "#" + sEArrAcntBtlHeroInfo[7] + "#" + sEArrAcntBtlHeroInfo[8];
        
        // http関数呼出
        CHttpDelegate.Instance.SaveGuildBtlResult( // 成功･失敗で呼び出されるdelegate
            new CHttpDelegate.HttpSucessDelegate(OnSaveGuildBtlResult),
            new CHttpDelegate.HttpErrorDelegate(OnError), // 入力パラメータ
            m_acntVO.AccountNo, lnGCd, m_lnLogNo, sAccountInfo, lnEGCd, sEAccountInfo, sSuc);

    } // public void SaveGuildBtlResult( lnGCd )


    // コールが返ってきた場合の処理
    // 失敗の時もコールされるので、デリゲートに指定するメソッドを変える
    private void OnSaveGuildBtlResult(string sRslt)
    {
        // リザルトを区切り文字で分解
        string[] sStrArray = sRslt.Split(new char[] { '\u0001' });
		
        int nIdx = 0;

        // Every reply handler in this class follows the same convention: field 0 is a status code,
        // and "0" means success. The post-increment moves nIdx to 1 so the payload is read from
        // there.
        if (sStrArray[nIdx++] == "0")
        {
			// リザルトを取得する
			int[] nArray = new int[4];
			// On success the four fields after the status are parsed as integers, in order, and
			// handed to SaveGuildBtlResultFinish. Any of them that is missing or not numeric
			// throws.
			nArray[0] = int.Parse(sStrArray[nIdx++]);
			nArray[1] = int.Parse(sStrArray[nIdx++]);
			nArray[2] = int.Parse(sStrArray[nIdx++]);
			nArray[3] = int.Parse(sStrArray[nIdx++]);
			SaveGuildBtlResultFinish(nArray);
		}
        else
        {
            // Non-zero statuses are parsed as integers. A non-numeric status throws
            // FormatException here instead of reaching the generic alert.
            int nRslt = int.Parse(sStrArray[0]);
            // Status -2 shows a message telling the player the challenge conditions are not met
            // and pointing them to the help in the guild battle lobby. Every other failure status
            // gets the generic "unexpected error, try again later" alert.
            if (nRslt == -2)
            {
                Alert("挑戦条件があわないため\n挑戦することができません。\n\nギルドバトルロビー右上のヘルプで\n挑戦条件を確認してください。");
            }
            else 
            {
                Alert("予期しないエラーが発生しました。\n\n時間をおいて再度お試しください。");
            }
        }
    } // private void OnSaveGuildBtlResult(string)


    /**************************************************
     ************** ギルドバトル放棄 ***************
     **************************************************/
    public void UpdGuildBtlRenun(long lnGCd)
    {
        // http関数呼出
        CHttpDelegate.Instance.UpdGuildBtlRenun( // 成功･失敗で呼び出されるdelegate
            new CHttpDelegate.HttpSucessDelegate(OnUpdGuildBtlRenun),
            new CHttpDelegate.HttpErrorDelegate(OnError), // 入力パラメータ
            m_acntVO.AccountNo, lnGCd, m_lnLogNo, "N");

    } // public void UpdGuildBtlRenun( lnGCd )

    // コールが返ってきた場合の処理
    // 失敗の時もコールされるので、デリゲートに指定するメソッドを変える
    private void OnUpdGuildBtlRenun(string sRslt)
    {
        string[] sStrArray = sRslt.Split(new char[] { '\u0001' });
        int nIdx = 0;

        if (sStrArray[nIdx++] == "0")
        {
        }
    } // private void OnUpdGuildBtlRenun(string)

	/**************************************************
		ギルド招待の参加状況を調査する.
		@param lnAcntNo = 対象のアカウントNo
		@retunr なし
	** *************************************************/
	public void GetGuildInviteVisit(long lnAcntNo)
	{
		// http関数呼出
		CHttpDelegate.Instance.GetGuildInviteVisit(			// 成功･失敗で呼び出されるdelegate
				new CHttpDelegate.HttpSucessDelegate(OnGetGuildInviteVisit),
				new CHttpDelegate.HttpErrorDelegate(OnError),
				// 入力パラメータ
				m_acntVO.AccountNo, m_lnGCd, lnAcntNo);
		
	}	// public void GetGuildInviteVisit()
	
	
	// コールが返ってきた場合の処理
	// 失敗の時もコールされるので、デリゲートに指定するメソッドを変える
	private void OnGetGuildInviteVisit(string sRslt)
	{
		// リザルトを区切り文字で分解
		string[] sStrArray = sRslt.Split(new char[] { '\u0001' });
		
		int nIdx = 0;
		
		List<string> sGuildInfo = new List<string>();
		
		if (sStrArray[nIdx++] == "0")
		{
			string[] sGuildCols = sStrArray[nIdx++].Split(new char[] { '\u0002' });
			CGuildVO gldVO = null;
			
			// A first column of "0" marks that there is no guild, and gldVO stays null.
			// GetGuildInviteVisitFinish therefore must accept a null guild.
			if (sGuildCols[0] != "0")
			{
				gldVO = MakeGuildVO(sGuildCols);
			}
			
			// The loop runs Length - 2 times starting at field 2, so it collects every field after
			// the status and the guild record. For example, a reply with 5 fields yields 3 info
			// strings, taken from fields 2, 3 and 4.
			for (int i = 0; i < sStrArray.Length - 2; i++)
			{
				sGuildInfo.Add(sStrArray[nIdx++]);
			}
			GetGuildInviteVisitFinish(gldVO, sGuildInfo);
		} // if
	} // private void OnGetGuildInviteVisit(string)


	/**************************************************
		ギルド招待を追加する.
		@param lnAcntNo = 招待するアカウントNo
		@retunr なし
	** *************************************************/
	public void AddGuildInvite(long lnAcntNo)
	{
		// http関数呼出
		CHttpDelegate.Instance.AddGuildInvite(			// 成功･失敗で呼び出されるdelegate
				new CHttpDelegate.HttpSucessDelegate(OnAddGuildInvite),
				new CHttpDelegate.HttpErrorDelegate(OnError),
				// 入力パラメータ
				m_acntVO.AccountNo, m_lnGCd, lnAcntNo);
		
	}	// public void AddGuildInvite()
	
	
	// コールが返ってきた場合の処理
	// 失敗の時もコールされるので、デリゲートに指定するメソッドを変える
	private void OnAddGuildInvite(string sRslt)
	{
		// リザルトを区切り文字で分解
		string[] sStrArray = sRslt.Split(new char[] { '\u0001' });
		
		int nIdx = 0;
		
		bool bRslt = false;
		
		// Only success reaches AddGuildInviteFinish, always with true. Failures never call it, so
		// the caller gets no false result.
		if (sStrArray[nIdx++] == "0")
		{
			bRslt = true;
			AddGuildInviteFinish(bRslt);
		}
		else
		{
			// Status -3 alerts that the target is already in a guild. Other failure codes produce
			// no message here.
			if (sStrArray[0] == "-3")
			{
				Alert("既にギルドに加入しています。");
			}
		} // if
	} // private void OnAddGuildInvite(string)


	/**************************************************
		ギルドに加入する.
		@param lnGCd = ギルドコード
		@retunr なし
	** *************************************************/
	public void AcceptGuildInvite(long lnGCd)
	{
		// http関数呼出
		CHttpDelegate.Instance.AcceptGuildInvite(			// 成功･失敗で呼び出されるdelegate
				new CHttpDelegate.HttpSucessDelegate(OnAcceptGuildInvite),
				new CHttpDelegate.HttpErrorDelegate(OnError),
				// 入力パラメータ
				m_acntVO.AccountNo, lnGCd);
		
	}	// public void AcceptGuildInvite()
	
	
	// コールが返ってきた場合の処理
	// 失敗の時もコールされるので、デリゲートに指定するメソッドを変える
	private void OnAcceptGuildInvite(string sRslt)
	{
		// リザルトを区切り文字で分解
		string[] sStrArray = sRslt.Split(new char[] { '\u0001' });
		
		int nIdx = 0;
		
		if (sStrArray[nIdx++] == "0")
		{
			// On success, field 1 holds the joined guild's record.
			string[] sCols = sStrArray[nIdx++].Split(new char[] { '\u0002' });
			
			CGuildVO gldVO = MakeGuildVO(sCols);
			
			// Both the requested and the current guild code are set from the returned record
			// before AcceptGuildInviteFinish runs. Later requests that send m_lnGCd, such as
			// GetGuildInviteVisit, AddGuildInvite and the theme calls, then target the newly
			// joined guild.
			m_lnReqGCd = gldVO.GuildCode;
			m_lnGCd = m_lnReqGCd;
			
			AcceptGuildInviteFinish();
		}
		else
		{
			// Statuses -5 and -6 show the same message: the guild's state changed and registration
			// failed. Other failure codes show nothing.
			if (sStrArray[0] == "-5")
			{
				Alert("該当ギルドの状態が変更され\n登録に失敗しました。");
			}
			else if (sStrArray[0] == "-6")
			{
				Alert("該当ギルドの状態が変更され\n登録に失敗しました。");
			} // if
		} // if
	} // private void OnAcceptGuildInvite(string)


	/**************************************************
		ギルド招待を キャンセルする.
		@param lnGCd = ギルドコード
		@retunr なし
	** *************************************************/
	public void DelGuildInvite(long lnGCd)
	{
		// http関数呼出
		CHttpDelegate.Instance.DelGuildInvite(			// 成功･失敗で呼び出されるdelegate
				new CHttpDelegate.HttpSucessDelegate(OnDelGuildInvite),
				new CHttpDelegate.HttpErrorDelegate(OnError),
				// 入力パラメータ
				m_acntVO.AccountNo, lnGCd);
		
	}	// public void DelGuildInvite()
	
	
	// コールが返ってきた場合の処理
	// 失敗の時もコールされるので、デリゲートに指定するメソッドを変える
	private void OnDelGuildInvite(string sRslt)
	{
		// リザルトを区切り文字で分解
		string[] sStrArray = sRslt.Split(new char[] { '\u0001' });
		
		int nIdx = 0;
		
		if (sStrArray[nIdx++] == "0")
		{
			List<CGuildVO> gldList = new List<CGuildVO>();
			
			// After the status comes a count, then exactly that many guild records. With a count
			// of 2, fields 2 and 3 become guild objects and any later fields are ignored. A count
			// larger than the number of records present throws IndexOutOfRangeException.
			int nCnt = int.Parse(sStrArray[nIdx++]);
			
			for (int i = 0; i < nCnt; i++)
			{
				string[] sCols = sStrArray[nIdx++].Split(new char[] { '\u0002' });
				
				gldList.Add(MakeGuildVO(sCols));
			} // for
			
			DelGuildInviteFinish(gldList);
		}
	} // private void OnDelGuildInvite(string)


	/**************************************************
		ギルド招待を取得する.
		@param なし
		@retunr なし
	** *************************************************/
	public void GetGuildInvite()
	{
		// http関数呼出
		CHttpDelegate.Instance.GetGuildInvite(			// 成功･失敗で呼び出されるdelegate
				new CHttpDelegate.HttpSucessDelegate(OnGetGuildInvite),
				new CHttpDelegate.HttpErrorDelegate(OnError),
				// 入力パラメータ
				m_acntVO.AccountNo);
		
	}	// public void GetGuildInvite()
	
	
	// コールが返ってきた場合の処理
	// 失敗の時もコールされるので、デリゲートに指定するメソッドを変える
	private void OnGetGuildInvite(string sRslt)
	{
		// リザルトを区切り文字で分解
		string[] sStrArray = sRslt.Split(new char[] { '\u0001' });
		
		int nIdx = 0;
		
		if (sStrArray[nIdx++] == "0")
		{
			List<CGuildVO> gldList = new List<CGuildVO>();

			// Uses the same count-prefixed guild record layout as OnDelGuildInvite.
			int nCnt = int.Parse(sStrArray[nIdx++]);
			
			for (int i = 0; i < nCnt; i++)
			{
				string[] sCols = sStrArray[nIdx++].Split(new char[] { '\u0002' });
				
				gldList.Add(MakeGuildVO(sCols));
			} // for
			
			GetGuildInviteFinish(gldList);
		}
		else
		{	
		} // if
	} // private void OnGetGuildInvite(string)


	/**************************************************
		ギルド招待のカウントを取得する.
		@param なし
		@retunr なし
	** *************************************************/
	public void GetGuildInviteCnt()
	{
		// http関数呼出
		CHttpDelegate.Instance.GetGuildInviteCnt(			// 成功･失敗で呼び出されるdelegate
				new CHttpDelegate.HttpSucessDelegate(OnGetGuildInviteCnt),
				new CHttpDelegate.HttpErrorDelegate(OnError),
				// 入力パラメータ
				m_acntVO.AccountNo);
		
	}	// public void GetGuildInviteCnt()
	
	
	// コールが返ってきた場合の処理
	// 失敗の時もコールされるので、デリゲートに指定するメソッドを変える
	private void OnGetGuildInviteCnt(string sRslt)
	{
		// リザルトを区切り文字で分解
		string[] sStrArray = sRslt.Split(new char[] { '\u0001' });
		
		int nIdx = 0;
		
		if (sStrArray[nIdx++] == "0")
		{
			// The single field after the status is the invitation count, parsed as an integer and
			// passed on.
			GetGuildInviteCntFinish(int.Parse(sStrArray[nIdx++]));
		}
	} // private void OnGetGuildInviteCnt(string)


	/**************************************************
		チームバトル情報を取得する.
		@param なし
		@retunr なし
	** *************************************************/
	public void AddTeamBtlInfo()
	{
		// http関数呼出
		CHttpDelegate.Instance.AddTeamBtlInfo(			// 成功･失敗で呼び出されるdelegate
				new CHttpDelegate.HttpSucessDelegate(OnAddTeamBtlInfo),
				new CHttpDelegate.HttpErrorDelegate(OnError),
				// 入力パラメータ
				m_acntVO.AccountNo);
		
	}	// public void AddTeamBtlInfo()
	
	
	// コールが返ってきた場合の処理
	// 失敗の時もコールされるので、デリゲートに指定するメソッドを変える
	private void OnAddTeamBtlInfo(string sRslt)
	{
		// リザルトを区切り文字で分解
		string[] sStrArray = sRslt.Split(new char[] { '\u0001' });
		
		int nIdx = 0;
		
		// 変数宣言
		List<string[]> skillStrList = new List<string[]>();
		
		if (sStrArray[nIdx++] == "0")
		{
			for (int i = 0; i < 3; i++)
			{
				// Each of the three deck records has the hero number in column 1. The value "-1"
				// marks an empty slot, which becomes null in m_teamDeckList. nIdx is advanced by
				// hand because this branch does not consume the field.
				if (sStrArray[nIdx].Split(new char[] { '\u0002' })[1] == "-1")
				{
					m_teamDeckList[i] = null;
					
					nIdx++;
				}
				else
				{
					// デッキ取得
					string[] sDeck = sStrArray[nIdx++].Split(new char[] { '\u0002' });
					// A filled slot is resolved through GetHeroByHeroNo from the hero number, so
					// m_teamDeckList holds the objects that lookup returns.
					CHeroVO heroVO = GetHeroByHeroNo(int.Parse(sDeck[1]));
					m_teamDeckList[i] = heroVO;
				} // if
			} // for

			
			// Both i and nIdx start at the first field after the three deck records and rise
			// together. The loop therefore copies every remaining field, as a column array, into
			// skillStrList.
			for (int i = nIdx; i < sStrArray.Length; i++)
			{
				string[] sSklCols = sStrArray[nIdx++].Split(new char[] { '\u0002' });
				skillStrList.Add(sSklCols);
			}
			
			AddTeamBtlInfoFinish(skillStrList);
		}
		else
		{		
			Alert("予期しないエラーが発生しました。\n\n時間をおいて再度お試しください。");
		}
	} // private void OnAddTeamBtlInfo(string)


	/**************************************************
		チームバトルデッキをセットする.
		@param nSlot = スロット番号
		@param nHeroNo = ヒーローNo
		@retunr なし
	** *************************************************/
	public void UpdTeamBtlDeck(int nSlot, int nHeroNo)
	{
		// http関数呼出
		CHttpDelegate.Instance.UpdTeamBtlDeck(			// 成功･失敗で呼び出されるdelegate
				new CHttpDelegate.HttpSucessDelegate(OnUpdTeamBtlDeck),
				new CHttpDelegate.HttpErrorDelegate(OnError),
				// 入力パラメータ
				m_acntVO.AccountNo, nSlot, nHeroNo);
		
	}	// public void UpdTeamBtlDeck()
	
	
	// コールが返ってきた場合の処理
	// 失敗の時もコールされるので、デリゲートに指定するメソッドを変える
	private void OnUpdTeamBtlDeck(string sRslt)
	{
		// リザルトを区切り文字で分解
		string[] sStrArray = sRslt.Split(new char[] { '\u0001' });
		
		int nIdx = 0;
		
		if (sStrArray[nIdx++] == "0")
		{
			int nCnt = int.Parse(sStrArray[nIdx++]);
			
			// In this reply one count field precedes the three slot records. The slot parsing that
			// follows matches OnAddTeamBtlInfo: "-1" in column 1 clears the slot, and any other
			// value looks the hero up.
			for (int i = 0; i < 3; i++)
			{
				if (sStrArray[nIdx].Split(new char[] { '\u0002' })[1] == "-1")
				{
					m_teamDeckList[i] = null;
					
					nIdx++;
				}
				else
				{
					// デッキ取得
					string[] sDeck = sStrArray[nIdx++].Split(new char[] { '\u0002' });
					CHeroVO heroVO = GetHeroByHeroNo(int.Parse(sDeck[1]));
					m_teamDeckList[i] = heroVO;
				} // if
			} // for
			
			UpdTeamBtlDeckFinish();
		}
		else
		{
			Alert("予期しないエラーが発生しました。\n\n時間をおいて再度お試しください。");
		}
	} // private void OnUpdTeamBtlDeck(string)


	/**************************************************
		チームバトルデッキを削除する.
		@param nSlot = スロット番号
		@param nHeroNo = ヒーローNo
		@retunr なし
	** *************************************************/
	public void DelTeamBtlDeck(int nSlot, int nHeroNo)
	{
		// http関数呼出
		CHttpDelegate.Instance.DelTeamBtlDeck(			// 成功･失敗で呼び出されるdelegate
				new CHttpDelegate.HttpSucessDelegate(OnDelTeamBtlDeck),
				new CHttpDelegate.HttpErrorDelegate(OnError),
				// 入力パラメータ
				m_acntVO.AccountNo, nSlot, nHeroNo);
		
	}	// public void DelTeamBtlDeck()
	
	
	// コールが返ってきた場合の処理
	// 失敗の時もコールされるので、デリゲートに指定するメソッドを変える
	private void OnDelTeamBtlDeck(string sRslt)
	{
		// リザルトを区切り文字で分解
		string[] sStrArray = sRslt.Split(new char[] { '\u0001' });
		
		int nIdx = 0;
		
		if (sStrArray[nIdx++] == "0")
		{
			int nCnt = int.Parse(sStrArray[nIdx++]);
			
			for (int i = 0; i < 3; i++)
			{
				// Deleting a deck hero returns the same layout as the update reply, so all three
				// slots are rebuilt from the server's view and not just the deleted one.
				if (sStrArray[nIdx].Split(new char[] { '\u0002' })[1] == "-1")
				{
					m_teamDeckList[i] = null;
					
					nIdx++;
				}
				else
				{
					// デッキ取得
					string[] sDeck = sStrArray[nIdx++].Split(new char[] { '\u0002' });
					CHeroVO heroVO = GetHeroByHeroNo(int.Parse(sDeck[1]));
					m_teamDeckList[i] = heroVO;
				} // if
			} // for
			
			DelTeamBtlDeckFinish();
		}
		else
		{
			Alert("予期しないエラーが発生しました。\n\n時間をおいて再度お試しください。");
		}
	} // private void OnDelTeamBtlDeck(string)


	/**************************************************
		チームバトルランキング50位取得~.
		@param なし
		@retunr なし
	** *************************************************/
	public void GetTeamBtlRank50()
	{
		// http関数呼出
		CHttpDelegate.Instance.GetTeamBtlRank50(		// 成功･失敗で呼び出されるdelegate
				new CHttpDelegate.HttpSucessDelegate(OnGetTeamBtlRank50),
				new CHttpDelegate.HttpErrorDelegate(OnError),
				// 入力パラメータ
				m_acntVO.AccountNo);
		
	}	// public void GetTeamBtlRank50()
	
	
	// コールが返ってきた場合の処理
	// 失敗の時もコールされるので、デリゲートに指定するメソッドを変える
	private void OnGetTeamBtlRank50(string sRslt)
	{
		// リザルトを区切り文字で分解
		string[] sStrArray = sRslt.Split(new char[] { '\u0001' });
		
		int nIdx = 0;
		
		List<CPvpRankVO> teamVOList = new List<CPvpRankVO>();
		
		if (sStrArray[nIdx++] == "0")
		{
			int nMyRank = int.Parse(sStrArray[nIdx++]);
			
			// The third field is the number of ranking records that follow. Field 1 comes before
			// it and is consumed first.
			int nCnt = int.Parse(sStrArray[nIdx++]);
			
			for (int i = 0; i < nCnt; i++)
			{
				string[] sCols = sStrArray[nIdx++].Split(new char[] { '\u0002' });
				
				teamVOList.Add(MakePvpRankVO(sCols));
			} // for
			
			GetTeamBtlRank50Finish(teamVOList);
		}
		else
		{
			Alert("予期しないエラーが発生しました。\n\n時間をおいて再度お試しください。");
		}
	} // private void OnGetTeamBtlRank50(string)


	/**************************************************
		チームバトル報酬を取得~.
		@param なし
		@retunr なし
	** *************************************************/
	public void GetTeamBtlRewards()
	{
		// http関数呼出
		CHttpDelegate.Instance.GetTeamBtlRewardsList(		// 成功･失敗で呼び出されるdelegate
				new CHttpDelegate.HttpSucessDelegate(OnGetTeamBtlRewards),
				new CHttpDelegate.HttpErrorDelegate(OnError),
				// 入力パラメータ
				m_acntVO.AccountNo);
		
	}	// public void GetTeamBtlRewards()
	
	
	// コールが返ってきた場合の処理
	// 失敗の時もコールされるので、デリゲートに指定するメソッドを変える
	private void OnGetTeamBtlRewards(string sRslt)
	{
		// リザルトを区切り文字で分解
		string[] sStrArray = sRslt.Split(new char[] { '\u0001' });
		
		int nIdx = 0;
		
		List<string[]> allBtlVOList = new List<string[]>();
		
		if (sStrArray[nIdx++] == "0")
		{
			// i and nIdx advance together from field 1, so every field after the status becomes
			// one column array.
			for (int i = nIdx; i < sStrArray.Length; i++)
			{
				string[] sCols = sStrArray[nIdx++].Split(new char[] { '\u0002' });
				
				allBtlVOList.Add(sCols);
			}
		}
		
		// GetTeamBtlRewardsListFinish runs even on a failure status, in that case with an empty
		// list. Callers cannot tell a failure from a reply that had no rewards.
		GetTeamBtlRewardsListFinish(allBtlVOList);
	} // private void OnGetTeamBtlRewards(string)


	/**************************************************
		チームバトルを開始~.
		@param bUseDia = ダイヤを利用するか
		@retunr なし
	** *************************************************/
	public void StartTeamBtl(bool bUseDia)
	{
		// Builds a colon-separated list of the item codes whose IsUse flag is set, in m_pvpList
		// order. For example, codes 101 (used), 102 (unused) and 103 (used) give "101:103". If no
		// item is used the string stays empty.
		string strItemList = string.Empty;
		for (int i = 0; i < m_pvpList.Count; i++)
		{
            if (m_pvpList[i].IsUse)
            {
                if (strItemList == string.Empty)
                {
                    strItemList = m_pvpList[i].ItemCode.ToString();
                }
                else
                {
                    strItemList = strItemList + ":" + m_pvpList[i].ItemCode;
                }
            }
		} // for

		// The only difference between the two calls is the final flag: "Y" asks the server to use
		// diamonds and "N" does not.
		if (bUseDia)
		{
			CHttpDelegate.Instance.StartTeamBtl(new CHttpDelegate.HttpSucessDelegate(OnStartTeamBtl)
					, new CHttpDelegate.HttpErrorDelegate(OnError), m_acntVO.AccountNo, strItemList, "Y");
		}
		else
		{
			CHttpDelegate.Instance.StartTeamBtl(new CHttpDelegate.HttpSucessDelegate(OnStartTeamBtl)
					, new CHttpDelegate.HttpErrorDelegate(OnError), m_acntVO.AccountNo, strItemList, "N");
		}
	}


	// コールが返ってきた場合の処理
	// 失敗の時もコールされるので、デリゲートに指定するメソッドを変える
	private void OnStartTeamBtl(string sRslt)
	{
		// リザルトを区切り文字で分解
		string[] sStrArray = sRslt.Split(new char[] { '\u0001' });
		
		int nIdx = 0;
		
		if (sStrArray[nIdx++] == "0")
		{
			// Success layout: own deck, enemy deck, own skill count and records, enemy skill count
			// and records, log number, enemy account number, diamond count.
			string[] sDeck = sStrArray[nIdx++].Split(new char[] { '\u0002' });
			string[] sEnemyDeck = sStrArray[nIdx++].Split(new char[] { '\u0002' });
			
			int nLoopCnt = int.Parse(sStrArray[nIdx++]);
			int nTmpGNo = -1;
			int nTmpSlotNo = -1;
			for (int i = 0; i < nLoopCnt; i++)
			{
				// 受け取ったスキル情報を区切り文字で分解
				string[] sSklCols = sStrArray[nIdx++].Split(new char[] { '\u0002' });
				
				// heroVO配列にスキルVOを登録していく
				string[] SklCols = new string[25];
				// Each skill record carries at least 66 columns. Columns 41 to 65 are copied out
				// as the 25 columns MakeSkillVO receives, and the whole record goes to MakeHeroVO.
				System.Array.Copy(sSklCols, 41, SklCols, 0, 25);
				
				// Columns 39 and 40 identify the group and deck slot. A new hero object is made
				// only when that pair differs from the previous record's, so consecutive records
				// for the same hero add skills to one object. For example, pairs (5,0), (5,0),
				// (6,1) give slot 0 a hero with two skills and slot 1 a hero with one. Records for
				// one hero must arrive adjacent, because a repeat after another pair replaces the
				// earlier object.
				if (nTmpGNo != int.Parse(sSklCols[39]) || nTmpSlotNo != int.Parse(sSklCols[40]))
				{
					nTmpGNo = int.Parse(sSklCols[39]);
					
					nTmpSlotNo = int.Parse(sSklCols[40]);
					
					m_teamDeckList[nTmpSlotNo] = MakeHeroVO(sSklCols);
				}
				
				m_teamDeckList[nTmpSlotNo].SkillList.Add(MakeSkillVO(SklCols));
				// Init is called after every added skill, not once per hero, so the hero is
				// re-initialised each time its skill list grows.
				m_teamDeckList[nTmpSlotNo].Init();
			}
			// The enemy team is parsed the same way into m_teamenemyDeckList, with its own count
			// and with the group and slot trackers reset to -1.
			nLoopCnt = int.Parse(sStrArray[nIdx++]);
			nTmpGNo = -1;
			nTmpSlotNo = -1;
			for (int i = 0; i < nLoopCnt; i++)
			{
				// 受け取ったスキル情報を区切り文字で分解
				string[] sSklCols = sStrArray[nIdx++].Split(new char[] { '\u0002' });
				
				// heroVO配列にスキルVOを登録していく
				string[] SklCols = new string[25];
				System.Array.Copy(sSklCols, 41, SklCols, 0, 25);
				
				if (nTmpGNo != int.Parse(sSklCols[39]) || nTmpSlotNo != int.Parse(sSklCols[40]))
				{
					nTmpGNo = int.Parse(sSklCols[39]);
					
					nTmpSlotNo = int.Parse(sSklCols[40]);
					
					m_teamenemyDeckList[nTmpSlotNo] = MakeHeroVO(sSklCols);
				}
				
				m_teamenemyDeckList[nTmpSlotNo].SkillList.Add(MakeSkillVO(SklCols));
				m_teamenemyDeckList[nTmpSlotNo].Init();
			}
			
			// These two values are stored for SaveTeamBtl and RenounceTeamBtl, which send them
			// back for this battle.
			m_lnLogNo = long.Parse(sStrArray[nIdx++]);
			m_lnEnemyAcntNo = long.Parse(sStrArray[nIdx++]);
			
			// 参加回数がマイナスで、ダイヤが1つ減っていればそれを反映する
			if (m_nTPvpAppCnt < 0 && m_acntVO.Diamond - 1 == int.Parse(sStrArray[nIdx]))
			{
				// The local diamond count is replaced only when the participation count is
				// negative and the server's figure is exactly one less. For example, a local 10
				// with a server 9 becomes 9, while a server 8 leaves 10 unchanged.
				m_acntVO.Diamond = int.Parse(sStrArray[nIdx]);
			}
			
			StartTeamBtlFinish(sDeck, sEnemyDeck);
		}
		else if (sStrArray[0] == "-21")
		{
			// Status -21 with a negative participation count retries the start with diamonds
			// ("Y"). A -21 reply to that retry with the count still negative issues another
			// request.
			if (m_nTPvpAppCnt < 0)
			{
				// ダイヤを利用して再度開始する
				StartTeamBtl(true);
			}
			else
			{
				Alert("予期しないエラーが発生しました。\n\n時間をおいて再度お試しください。");
			}
		}
		else if (sStrArray[0] == "-3")
		{
			Alert("ダイヤが不足しているためチームバトルに参加できません。");
		}
		else if (sStrArray[0] == "-2")
		{
			Alert("マッチング可能な相手がいません。\n暫くしてから挑戦してください。");
		}
		else if (sStrArray[0] == "-10")
		{
			Alert("相手が見つかりませんでした。");
		}
		else
		{
			Alert("予期しないエラーが発生しました。\n\n時間をおいて再度お試しください。");
		}
	} // private void OnStartTeamBtl(string)


	/**************************************************
		チームバトルを登録~.
		@param sHero = 自チームの結果
		@param sEnemy = 相手チームの結果
		@param sRslt = 勝敗結果
		@retunr なし
	** *************************************************/
	public void SaveTeamBtl(string sHero, string sEnemy, string sRslt)
	{
		// http関数呼出
		CHttpDelegate.Instance.SaveTeamBtl(		// 成功･失敗で呼び出されるdelegate
				new CHttpDelegate.HttpSucessDelegate(OnSaveTeamBtl),
				new CHttpDelegate.HttpErrorDelegate(OnError),
				// 入力パラメータ
				m_acntVO.AccountNo, m_lnLogNo, m_lnEnemyAcntNo,sHero, sEnemy, sRslt);
	}	// public void SaveTeamBtl()
	
	
	// コールが返ってきた場合の処理
	// 失敗の時もコールされるので、デリゲートに指定するメソッドを変える
	private void OnSaveTeamBtl(string sRslt)
	{
		// リザルトを区切り文字で分解
		string[] sStrArray = sRslt.Split(new char[] { '\u0001' });
		
		int nIdx = 0;
		
		if (sStrArray[nIdx++] == "0")
		{
			int lnTAcntNo = int.Parse(sStrArray[nIdx++]);
			int nTWin = int.Parse(sStrArray[nIdx++]);
			int nTLose = int.Parse(sStrArray[nIdx++]);
			
			SaveTeamBtlFinish(lnTAcntNo, nTWin, nTLose);
		}
	} // private void OnSaveTeamBtl(string)


	/**************************************************
		チームバトルを放棄する~.
		@param なし
		@retunr なし
	** *************************************************/
	public void RenounceTeamBtl()
	{
		// http関数呼出
		CHttpDelegate.Instance.RenounceTeamBtl(		// 成功･失敗で呼び出されるdelegate
				new CHttpDelegate.HttpSucessDelegate(OnRenounceTeamBtl),
				new CHttpDelegate.HttpErrorDelegate(OnError),
				// 入力パラメータ
				m_acntVO.AccountNo, m_lnLogNo);
		
	}	// public void RenounceTeamBtl()
	
	
	// コールが返ってきた場合の処理
	// 失敗の時もコールされるので、デリゲートに指定するメソッドを変える
	private void OnRenounceTeamBtl(string sRslt)
	{
		// リザルトを区切り文字で分解
		string[] sStrArray = sRslt.Split(new char[] { '\u0001' });
		
		int nIdx = 0;
		
		if (sStrArray[nIdx++] == "0")
		{
			RenounceTeamBtlFinish();
		}
	} // private void OnRenounceTeamBtl(string)


	/**************************************************
		ギルドバトルテーマ情報取得
		@param nBdCd = ボードコード
		@retunr なし
	** *************************************************/
	public void GetGuildBdThemeInfo(int nBdCd)
	{
		// http関数呼出
		CHttpDelegate.Instance.GetGuildBdThemeInfo(			// 成功･失敗で呼び出されるdelegate
				new CHttpDelegate.HttpSucessDelegate(OnGetGuildBdThemeInfo),
				new CHttpDelegate.HttpErrorDelegate(OnError),
				// 入力パラメータ
				m_acntVO.AccountNo, m_lnGCd, nBdCd);
		
	}	// public void GetGuildBdThemeInfo()
	
	
	// コールが返ってきた場合の処理
	// 失敗の時もコールされるので、デリゲートに指定するメソッドを変える
	private void OnGetGuildBdThemeInfo(string sRslt)
	{
		// リザルトを区切り文字で分解
		string[] sStrArray = sRslt.Split(new char[] { '\u0001' });
		
		int nIdx = 0;
		
		// EventInfo
		List<string[]> evntStrList = new List<string[]>();
		// ギルドバトルVO
		List<CGuildBdThemeVO> gldBtlThemeVOList = new List<CGuildBdThemeVO>();
		
		if (sStrArray[nIdx++] == "0")
		{	// EventInfo
			// Three count-prefixed sections follow: event rows kept as raw column arrays, then
			// held themes, then unheld themes. All themes go into one list.
			int nLoopCnt = int.Parse(sStrArray[nIdx++]);
			
			for (int i = 0; i < nLoopCnt; i++)
			{
				string[] sCols = sStrArray[nIdx++].Split(new char[] { '\u0002' });
				evntStrList.Add(sCols);
			}
			
			// ギルドバトルテーマ
			nLoopCnt = int.Parse(sStrArray[nIdx++]);
			
			// The held-theme count is kept separately and passed to the finish method so it can
			// tell where held themes end in the combined list. For example, 4 held themes and 3
			// unheld rows with one blank give a list of 6 and nMWCnt of 4.
			int nMWCnt = nLoopCnt;
			
			for (int i = 0; i < nLoopCnt; i++)
			{
				string[] sCols = sStrArray[nIdx++].Split(new char[] { '\u0002' });
				gldBtlThemeVOList.Add(MakeGuildBdThemeVO(sCols));
			}
			
			// ギルドバトルテーマ(未開催)
			nLoopCnt = int.Parse(sStrArray[nIdx++]);
			
			for (int i = 0; i < nLoopCnt; i++)
			{	
				// 空判定
				string[] sCols = sStrArray[nIdx].Split(new char[] { '\u0002' });
				// A row whose column 3 is empty is skipped and does not appear in the list. nIdx
				// is still advanced so the next row lines up.
				if (sCols[3] == string.Empty)
				{
					// 不正なデータ（他テーブルと結合し、他テーブルに存在しないデータはブランクデータで返す）
					nIdx++;
					continue;
				}
				
				string[] sColsNxt = sStrArray[nIdx++].Split(new char[] { '\u0002' });
				gldBtlThemeVOList.Add(MakeGuildBdThemeVO(sColsNxt));
			}
			
			GetGuildBdThemeInfoFinish(evntStrList, gldBtlThemeVOList, nMWCnt);
		}
		else
		{
			// On failure the status code is appended to the message. The loading indicator panel
			// under the object tagged "UI Root" is hidden, since no finish method will run.
			Alert("予期しないエラーが発生しました。\n\n時間をおいて再度お試しください。 : " + sStrArray[0]);
			
			// indicatorを非表示に設定する
			Transform trParent = GameObject.FindWithTag("UI Root").transform.Find("PanelIndicator");
			// Find returns null if PanelIndicator is missing under UI Root, and this line would
			// then throw NullReferenceException.
			trParent.gameObject.SetActive(false);
			return;
		}	// if
		
	} // private void OnGetGuildBdThemeInfo(string)
	
	
	/**************************************************
		ギルドバトルテーマ追加
		@param nBdCd = ボードコード
		@param nBdNo = ボードNo
		@retunr なし
	** *************************************************/
	public void AddGuildBdThemePoss(int nBdCd, int nBdNo)
	{
		// http関数呼出
		CHttpDelegate.Instance.AddGuildBdThemePoss(			// 成功･失敗で呼び出されるdelegate
				new CHttpDelegate.HttpSucessDelegate(OnAddGuildBdThemePoss),
				new CHttpDelegate.HttpErrorDelegate(OnError),
				// 入力パラメータ
				m_acntVO.AccountNo, m_lnGCd, nBdCd, nBdNo);
		
	}	// public void AddGuildBdThemePoss()
	
	
	// コールが返ってきた場合の処理
	// 失敗の時もコールされるので、デリゲートに指定するメソッドを変える
	private void OnAddGuildBdThemePoss(string sRslt)
	{
		// リザルトを区切り文字で分解
		string[] sStrArray = sRslt.Split(new char[] { '\u0001' });
		
		int nIdx = 0;
		
		// ギルドバトルVO
		List<CGuildBdThemeVO> gldBtlThemeVOList = new List<CGuildBdThemeVO>();
		
		if (sStrArray[nIdx++] == "0")
		{
			// The server returns the new diamond balance, which overwrites the local value before
			// the finish method runs.
			int nDiamond = int.Parse(sStrArray[nIdx++]);
			
			m_acntVO.Diamond = nDiamond;
			
			// ギルドバトルテーマ(未開催)
			for (int i = nIdx; i < sStrArray.Length; i++)
			{
				// Every field after the balance is an unheld theme record.
				string[] sCols = sStrArray[nIdx++].Split(new char[] { '\u0002' });
				gldBtlThemeVOList.Add(MakeGuildBdThemeVO(sCols));
			}
			
			AddGuildBdThemePossFinish(gldBtlThemeVOList);
		}
		else
		{
			// Status -3 means there are not enough diamonds. Each failure branch hides the
			// indicator, because AddGuildBdThemePossFinish is not called on failure.
			if (sStrArray[0] == "-3")
			{
				// ダイヤが不足しています。
				Alert("ダイヤが不足しています。");
				//indicatorを非表示に設定する
				Transform trParent = GameObject.FindWithTag("UI Root").transform.Find("PanelIndicator");
				trParent.gameObject.SetActive(false);
				return;
			} 
            else if (sStrArray[0] == "-6" || sStrArray[0] == "-12") 
            {
                // Statuses -6 and -12 share one message saying the shop state changed and the
                // purchase failed.
                Alert ("ショップ状態が変更され\n購入に失敗しました。");

                //indicatorを非表示に設定する
                Transform trParent = GameObject.FindWithTag("UI Root").transform.Find("PanelIndicator");
                trParent.gameObject.SetActive(false);
                return;
            } 
            else 
            {
                Alert("予期しないエラーが発生しました。\n\n時間をおいて再度お試しください。 : " + sStrArray[0]);

                //indicatorを非表示に設定する
                Transform trParent = GameObject.FindWithTag("UI Root").transform.Find("PanelIndicator");
                trParent.gameObject.SetActive(false);
                return;
            }   // if.elseif.else
        }   // if.else
    } // private void OnAddGuildBdThemePoss(string)



    /**************************************************
		ギルドバトルテーマ更新
		@param nBdCd = ボードコード
		@param nBdNo = ボードNo
		@retunr なし
	** *************************************************/
    public void UpdGuildBdThemePoss(int nBdCd, int nBdNo) 
    {
        // http関数呼出
        CHttpDelegate.Instance.UpdGuildBdThemePoss( // 成功･失敗で呼び出されるdelegate
            new CHttpDelegate.HttpSucessDelegate(OnUpdGuildBdThemePoss),
            new CHttpDelegate.HttpErrorDelegate(OnError),
			// 入力パラメータ
            m_acntVO.AccountNo, m_lnGCd, nBdCd, nBdNo);

    }	// public void UpdGuildBdThemePoss()
	
	
	// コールが返ってきた場合の処理
	// 失敗の時もコールされるので、デリゲートに指定するメソッドを変える
	private void OnUpdGuildBdThemePoss(string sRslt)
	{
		// リザルトを区切り文字で分解
		string[] sStrArray = sRslt.Split(new char[] { '\u0001' });
		
		int nIdx = 0;
		
		// ギルドバトルテーマ(更新)
		List<CGuildBdThemeVO> gldBtlThemeVOList = new List<CGuildBdThemeVO>();
		
		if (sStrArray[nIdx++] == "0")
		{
			// Success layout: guild record, guild board record, then every remaining field as an
			// unheld theme record.
			string[] sGCols = sStrArray[nIdx++].Split(new char[] { '\u0002' });
			CGuildVO gldVO = MakeGuildVO(sGCols);
			
			string[] sBCols = sStrArray[nIdx++].Split(new char[] { '\u0002' });
			CGuildBdVO gldBdVO = MakeGuildBdVO(sBCols);
			
			// ギルドバトルテーマ(未開催)
			for (int i = nIdx; i < sStrArray.Length; i++)
			{
				string[] sCols = sStrArray[nIdx++].Split(new char[] { '\u0002' });
				gldBtlThemeVOList.Add(MakeGuildBdThemeVO(sCols));
			}
			
			UpdGuildBdThemePossFinish(gldVO, gldBdVO, gldBtlThemeVOList);
		}
		else
		{
			// Status -4 means the chosen theme is already the one applied. All other codes get the
			// generic message with the code appended.
			if (sStrArray[0] == "-4")
			{
				// 現在適用中のテーマです。
				Alert("現在適用中のテーマです。");
				//indicatorを非表示に設定する
				Transform trParent = GameObject.FindWithTag("UI Root").transform.Find("PanelIndicator");
				trParent.gameObject.SetActive(false);
				return;
			} 
            else 
            {
                Alert("予期しないエラーが発生しました。\n\n時間をおいて再度お試しください。 : " + sStrArray[0]);
                
                //indicatorを非表示に設定する
                Transform trParent = GameObject.FindWithTag("UI Root").transform.Find("PanelIndicator");
                trParent.gameObject.SetActive(false);
                return;
            }   // if.else
        }   // if.else
    } // private void OnUpdGuildBdThemePoss(string)
    

    /**************************************************
		ギルドバトル更新
		@param なし
		@retunr なし
	** *************************************************/
    public void GetGuildBdRenewInfo() 
    {
        // http関数呼出
        CHttpDelegate.Instance.GetGuildBdRenewInfo( // 成功･失敗で呼び出されるdelegate
            new CHttpDelegate.HttpSucessDelegate(OnGetGuildBdRenewInfo),
            new CHttpDelegate.HttpErrorDelegate(OnError),
			// 入力パラメータ
            m_acntVO.AccountNo, m_lnGCd);

    }	// public void GetGuildBdRenewInfo()
	
	
	// コールが返ってきた場合の処理
	// 失敗の時もコールされるので、デリゲートに指定するメソッドを変える
	private void OnGetGuildBdRenewInfo(string sRslt)
	{
		// リザルトを区切り文字で分解
		string[] sStrArray = sRslt.Split(new char[] { '\u0001' });
		
		int nIdx = 0;
		
		if (sStrArray[nIdx++] == "0")
		{
			// Two count-prefixed sections follow: board records converted with MakeGuildBdVO, then
			// theme rows passed on as raw column arrays. A count of 0 yields an empty list, and
			// the next count is read from the following field.
			int cnt = int.Parse(sStrArray[nIdx++]);
			List<CGuildBdVO> gldBdVOList = new List<CGuildBdVO>();
			for (int i = 0; i < cnt; i++)
			{
				string[] sCols = sStrArray[nIdx++].Split(new char[] { '\u0002' });
				gldBdVOList.Add(MakeGuildBdVO(sCols));
			} // for
			
			cnt = int.Parse(sStrArray[nIdx++]);
			List<string[]> btlThemeStrList = new List<string[]>();
			for (int i = 0; i < cnt; i++)
			{
				string[] sCols = sStrArray[nIdx++].Split(new char[] { '\u0002' });
				btlThemeStrList.Add(sCols);
			} // for
			GetGuildBdRenewInfoFinish(gldBdVOList, btlThemeStrList);
		}
		else
		{
			Alert("予期しないエラーが発生しました。\n\n時間をおいて再度お試しください。 : " + sStrArray[0]);
			
			//indicatorを非表示に設定する
			Transform trParent = GameObject.FindWithTag("UI Root").transform.Find("PanelIndicator");
			trParent.gameObject.SetActive(false);
			return;
		}	// if.else
	} // private void OnGetGuildBdRenewInfo(string)
    
    #region "common error functions"
    /// <summary>
    /// Sets up the shared alert panel for a lost connection. Its No button quits and its Yes button
    /// calls Redownload.
    /// </summary>
    private void RetryDownload()
    {
        // The path PanelAlert/Bg/Sprite must exist under the object tagged "UI Root". Its
        // grandparent is the PanelAlert object, which is switched on at the end.
        Transform trParent = GameObject.FindWithTag("UI Root").transform.Find("PanelAlert/Bg/Sprite");
        //AlertControlerから取得したAlert画面の各種ボタンにdelegateを登録して挙動を記述
        UILabel lblAlert = trParent.Find("Label").GetComponent<UILabel>();
        lblAlert.text = "ネットワークとの接続が\n切断されました。\n\nもう一度接続しますか？";

        // Button230 is hidden while the Yes/No pair is shown. ReStart and ReSendRequest show it
        // again and hide the pair.
        GameObject btnLogistics = trParent.Find("Button230").gameObject;
        btnLogistics.SetActive(false);

        GameObject btnStart = trParent.Find("ButtonNo").gameObject;
        btnStart.SetActive(true);

        UIButton btnStartEven = btnStart.GetComponent<UIButton>();
        // EventDelegate.Add appends to the button's onClick list, so a handler registered here
        // stays on the button together with any others added later.
        EventDelegate.Add(btnStartEven.onClick, QuitApplication);
        GameObject btnUpdata = trParent.Find("ButtonYes").gameObject;

        btnUpdata.SetActive(true);
        btnStartEven = btnUpdata.GetComponent<UIButton>();
        EventDelegate.Add(btnStartEven.onClick, Redownload);

        //PanelAlertオブジェクトをアクティブ切り替え
        GameObject bgObj = trParent.parent.parent.gameObject;
        // The panel is activated only after the label and buttons are configured.
        bgObj.SetActive(true);
    }

    /// <summary>
    /// Used as the error delegate for every request in this class. It shows the disconnect message
    /// with a Yes/No choice that depends on the current scene.
    /// </summary>
    public void OnError(string sErr)
    {
        Transform trParent = GameObject.FindWithTag("UI Root").transform.Find("PanelAlert/Bg/Sprite");
        //AlertControlerから取得したAlert画面の各種ボタンにdelegateを登録して挙動を記述
        UILabel lblAlert = trParent.Find("Label").GetComponent<UILabel>();
        lblAlert.text = "ネットワークとの接続が\n切断されました。\n\nもう一度接続しますか？";

        GameObject btnLogistics = trParent.Find("Button230").gameObject;
        btnLogistics.SetActive(false);

		// In the intro scene, No quits the application and Yes restarts into the Intro scene.
		if( Application.loadedLevelName == "intro" )
		{
			GameObject btnStart = trParent.Find("ButtonNo").gameObject;
	        btnStart.SetActive(true);
	
	        UIButton btnStartEven = btnStart.GetComponent<UIButton>();
	        EventDelegate.Add(btnStartEven.onClick, QuitApplication);
	        GameObject btnUpdata = trParent.Find("ButtonYes").gameObject;

	        btnUpdata.SetActive(true);
	        btnStartEven = btnUpdata.GetComponent<UIButton>();
	        EventDelegate.Add(btnStartEven.onClick, ReStart);
		}
		else
		{
			// In any other scene, No restarts through the singleton instance and Yes resends the
			// pending request through ReSendRequest.
			GameObject btnStart = trParent.Find("ButtonNo").gameObject;
			btnStart.SetActive(true);
			
			UIButton btnStartEven = btnStart.GetComponent<UIButton>();
			EventDelegate.Add(btnStartEven.onClick, instance.ReStart);
			GameObject btnUpdata = trParent.Find("ButtonYes").gameObject;
			
			btnUpdata.SetActive( true );
			btnStartEven = btnUpdata.GetComponent<UIButton>();
			EventDelegate.Add(btnStartEven.onClick, instance.ReSendRequest);
		}
		
        //PanelAlertオブジェクトをアクティブ切り替え
        GameObject bgObj = trParent.parent.parent.gameObject;
        bgObj.SetActive(true);
	}
	
	/// <summary>
	/// Application.Quit has no effect in the Unity editor; it ends the player only in a built
	/// application.
	/// </summary>
	public void QuitApplication() {
		Application.Quit();
	}
	
	/// <summary>
	/// Hides the alert panel, restores Button230 and hides the Yes/No pair, so the panel is back in
	/// its normal state after the scene reload.
	/// </summary>
	public void ReStart() 
	{
        Transform trParent = GameObject.FindWithTag("UI Root").transform.Find("PanelAlert/Bg/Sprite");
		
		GameObject bgObj = trParent.parent.parent.gameObject;
		bgObj.SetActive(false);
		
		GameObject btnLog = trParent.Find("Button230").gameObject;
		btnLog.SetActive(true);
		
		GameObject btnStart = trParent.Find("ButtonNo").gameObject;
		btnStart.SetActive(false);
		
		GameObject btnUpdata = trParent.Find("ButtonYes").gameObject;
		
		btnUpdata.SetActive( false );

		// The HTTP delegate's pending commands are cleared before the scene changes.
		CHttpDelegate.Instance.ClearCommand();
		
		// The GameController object is destroyed when it is found. Destroy takes effect at the end
		// of the frame, before the loaded scene starts.
		GameObject GO = GameObject.Find("GameController");
		if(GO != null)
		{
			Destroy(GO);
		}
		// LoadLevel switches to the "Intro" scene by name, so that scene must be in the build
		// settings.
		Application.LoadLevel ("Intro");
	} 


	/// <summary>
	/// Does the same clearing, destroy and reload as ReStart, without touching the alert panel.
	/// </summary>
	public void ReStartAfterLogout(){
		CHttpDelegate.Instance.ClearCommand();
		GameObject GO = GameObject.Find("GameController");
		if(GO != null)
		{
			DestroyImmediate(GO);
			Destroy(GO);
		}
        Application.LoadLevel ("Intro");
	}

    /// <summary>
    /// Puts the alert panel back in its normal state, as ReStart does, and then asks CHttpDelegate
    /// to send its request again instead of reloading.
    /// </summary>
    public void ReSendRequest()
    {
        Transform trParent = GameObject.FindWithTag("UI Root").transform.Find("PanelAlert/Bg/Sprite");
		
        GameObject bgObj = trParent.parent.parent.gameObject;
        bgObj.SetActive(false);
		
        GameObject btnLog = trParent.Find("Button230").gameObject;
        btnLog.SetActive(true);
		
        GameObject btnStart = trParent.Find("ButtonNo").gameObject;
        btnStart.SetActive(false);
		
        GameObject btnUpdata = trParent.Find("ButtonYes").gameObject;
		
		btnUpdata.SetActive( false );

		// Resending goes through CHttpDelegate, so its reply reaches whichever success and error
		// delegates it holds for that request.
		CHttpDelegate.Instance.ReSendRequest ();
	} 
    #endregion

	/*
	 * コンバーター
	 */
    private CAreaVO MakeAreaVO(string[] sArrCols)
    {
        return new CAreaVO(int.Parse(sArrCols[0]),
                           sArrCols[1],
                           int.Parse(sArrCols[2])
                           );

    } // private CAreaVO MakeAreaVO(string[])

    private CDungeonVO MakeDungeonVO(string[] sArrCols)
    {
        // Needs at least 8 columns. Floats use the invariant culture so '.' is the decimal
        // separator whatever the device locale; a comma decimal would throw FormatException.
        return new CDungeonVO(int.Parse(sArrCols[0]),
                              sArrCols[1],
                              int.Parse(sArrCols[2]),
                              float.Parse(sArrCols[3], CultureInfo.InvariantCulture),
                              sArrCols[4],
                              float.Parse(sArrCols[5], CultureInfo.InvariantCulture),
                              sArrCols[6],
                              int.Parse(sArrCols[7])
                             );

    } // private CDungeonVO MakeDungeonVO(string[] )

    private CStageVO MakeStageVO(string[] sArrCols)
    {
        // Needs at least 8 columns. Columns 5, 6 and 7 become the x, y and z of a Vector3, parsed
        // with the invariant culture.
        return new CStageVO(int.Parse(sArrCols[0]),
                             int.Parse(sArrCols[1]),
                             sArrCols[2],
                             sArrCols[3],
                             sArrCols[4],
                             new Vector3(float.Parse(sArrCols[5], CultureInfo.InvariantCulture),
                                         float.Parse(sArrCols[6], CultureInfo.InvariantCulture),
                                         float.Parse(sArrCols[7], CultureInfo.InvariantCulture)
                                       )
                           );

    } // private CStageVO MakeStageVO(string[] )
    
    private CCharacterVO MakeCharacterVO(string[] sArrCols)
    {
        // Needs at least 26 columns in this fixed order. Columns 7 and 9 to 15 are floats parsed
        // with the invariant culture, and the integer columns are 0, 5, 6, 8 and 25.
        return new CCharacterVO(int.Parse(sArrCols[0]),
                                sArrCols[1],
                                sArrCols[2],
                                sArrCols[3],
                                sArrCols[4],
                                int.Parse(sArrCols[5]),
                                int.Parse(sArrCols[6]),
                                float.Parse(sArrCols[7], CultureInfo.InvariantCulture),
                                int.Parse(sArrCols[8]),
                                float.Parse(sArrCols[9], CultureInfo.InvariantCulture),
                                float.Parse(sArrCols[10], CultureInfo.InvariantCulture),
                                float.Parse(sArrCols[11], CultureInfo.InvariantCulture),
                                float.Parse(sArrCols[12], CultureInfo.InvariantCulture),
                                float.Parse(sArrCols[13], CultureInfo.InvariantCulture),
                                float.Parse(sArrCols[14], CultureInfo.InvariantCulture),
                                float.Parse(sArrCols[15], CultureInfo.InvariantCulture),
                                sArrCols[16],
                                sArrCols[17],
                                sArrCols[18],
                                sArrCols[19],
                                sArrCols[20],
                                sArrCols[21],
                                sArrCols[22],
                                sArrCols[23],
                                sArrCols[24],
                                int.Parse(sArrCols[25])
                               );
    } // private CCharacterVO MakeCharacterVO(string[] )
}	// public partial class CGameProxy
