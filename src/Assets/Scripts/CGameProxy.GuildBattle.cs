/*
 * Sends account-scoped HTTP requests through CHttpDelegate.Instance and parses the text replies
 * for guild attractions, guild buildings, the post box, hero purchase and cancellation, area and
 * master rewards, tutorial achievements, friend battles and guild battles. Each public method
 * passes the account number from m_acntVO and a success callback; transport errors go to OnError.
 * Each callback splits the reply on SPLIT_TOP, checks the first field against RET_OK, then reads
 * the fields in a fixed order with a running cursor nIdx, splitting records on SPLIT_SECOND. It
 * then builds value objects with the Make...VO helpers, updates shared state and calls the
 * matching ...Finish method. Guild battle calls depend on each other: StartGuildBtl fills the log
 * number, member slots and decks that UpdGuildBtlAcntShfl later reads and rewrites. _DEBUG is
 * defined and then undefined straight away, so it is not defined in this file.
 */
#define _DEBUG
#undef _DEBUG

using UnityEngine;
using System;
using System.Globalization;
using System.Collections.Generic;
using MobbloGameLib;
using ExitGames.Client.Photon;
using ExitGames.Client.Photon.Chat;

public partial class CGameProxy : MonoBehaviour, IChatClientListener {

	#region ギルドアトラクション

	// ギルドアトラクション実行結果
	void OnAddGuildAttend(string sRslt)
	{
		// The cursor nIdx must advance exactly once per field in the order the server writes them;
		// one skipped or extra read shifts every later field.
		string[] arrResults = sRslt.Split((char)CHttpDelegate.SPLIT_TOP);
		int nIdx = 0;

		// On success the fields are: level, troop number, server time, item, character, diamond,
		// guild point, guild gross, then one guild member record.
		if (arrResults[nIdx++] == CHttpDelegate.RET_OK)
		{
			int nLevel	= int.Parse(arrResults[nIdx++]);

			string sTroopNo = (arrResults[nIdx++]);
			// An empty troop field means no matching troop or guild. The client refreshes its
			// guild info and returns without reading the remaining fields or calling
			// AddGuildAttendFinish.
			if (sTroopNo == string.Empty)
			{
				//該当トループ無いしギルド無い
				GetMyGuildInfo();
				return;
			}
			int nTroopNo = int.Parse(sTroopNo);

			// The server time is parsed with COMMON_DATE_FORMAT and the invariant culture, so the
			// device locale does not change the result. m_fCurTime and m_lnStTicks are reset in
			// the same step so all three refer to the same moment.
			m_dtCur = DateTime.ParseExact(arrResults[nIdx++], CHttpDelegate.COMMON_DATE_FORMAT, CultureInfo.InvariantCulture);
			m_fCurTime = 0;
			m_lnStTicks	= DateTime.Now.Ticks;

			//各戦果
			int nItemNo		= int.Parse(arrResults[nIdx++]);
			int nCharNo		= int.Parse(arrResults[nIdx++]);
			int nDiamond	= int.Parse(arrResults[nIdx++]);
			int nGuildPoint	= int.Parse(arrResults[nIdx++]);
			int nGuildGross	= int.Parse(arrResults[nIdx++]);

			// The member record is one SPLIT_TOP field whose subfields are separated by
			// SPLIT_SECOND; the whole array goes to MakeGuildMemVO.
			string[] arrGuildMem = (arrResults[nIdx++]).Split((char)CHttpDelegate.SPLIT_SECOND);
			CGuildMemVO vo = MakeGuildMemVO(arrGuildMem);

			AddGuildAttendFinish(nItemNo, nCharNo, nDiamond, nGuildPoint, nGuildGross, vo, nTroopNo, nLevel);
		}
		else
		{
			// On failure the status field is itself the error code. It is parsed as an int, so a
			// non-numeric status throws FormatException here.
			GuildErrorFinish(int.Parse(arrResults[0]));
		}
	}

	//ギルドトループ報酬受取
	public void ReceiveGuildAttdItem(long lnGCd)
	{		
		// Only sends the request; the reply is handled by OnGetGuildAttend.
		CHttpDelegate.Instance.ReceiveGuildAttdItem( new CHttpDelegate.HttpSucessDelegate(OnGetGuildAttend)
													, new CHttpDelegate.HttpErrorDelegate(OnError)
													, m_acntVO.AccountNo
													, lnGCd);
	}

	#endregion

	#region ギルド建物

	public void GetGuildBdList(long lnGCd)
	{
		// The reply is parsed by OnGetGuildBdList.
		CHttpDelegate.Instance.GetGuildBdList( new CHttpDelegate.HttpSucessDelegate(OnGetGuildBdList)
											 , new CHttpDelegate.HttpErrorDelegate(OnError)
											 , m_acntVO.AccountNo
											 , lnGCd);
	}

	// ギルド建物一覧取得
	void OnGetGuildBdList(string sRslt)
	{
		string[] arrResults = sRslt.Split((char)CHttpDelegate.SPLIT_TOP);
		int nIdx = 0;

		if (arrResults[nIdx++] == CHttpDelegate.RET_OK)
		{
			// This field is the number of building records that follow. -1 is a sentinel for no
			// guild and triggers GetMyGuildInfo instead of the finish call. For example, "2"
			// followed by two building fields yields a list of two CGuildBdVO; "0" yields an empty
			// list that is still passed on.
			int	nLoop		= int.Parse(arrResults[nIdx++]);
			if(nLoop == -1)
			{
				//ギルド無い
				GetMyGuildInfo();
				return;
			}
			List<CGuildBdVO> list = new List<CGuildBdVO>();

			for(int i = 0; i < nLoop; ++i)
			{				
				//ギルド建物
				string[] arrBd	= (arrResults[nIdx++]).Split((char)CHttpDelegate.SPLIT_SECOND);
				CGuildBdVO bdVO	= MakeGuildBdVO(arrBd);
				list.Add(bdVO);
			}
			// Any status other than RET_OK falls into the empty else, so GetGuildBdListFinish is
			// not called on failure.
			GetGuildBdListFinish(list);
		}
		else
		{
		}
	}

	// ギルド建物をレベルアップ（移動もここで）※メモ
	public void UpgradeGuildBd(long lnGCd, int nBdCd)
	{
		// According to its comment, one endpoint handles both level-up and moving a building; the
		// reply goes to OnUpgradeGuildBd.
		CHttpDelegate.Instance.UpgradeGuildBd( new CHttpDelegate.HttpSucessDelegate(OnUpgradeGuildBd)
											 , new CHttpDelegate.HttpErrorDelegate(OnError)
											 , m_acntVO.AccountNo
											 , lnGCd
											 , nBdCd);
	}

	// ギルド建物をレベルアップ（移動もここで）
	void OnUpgradeGuildBd(string sRslt)
	{
		string[] arrResults = sRslt.Split((char)CHttpDelegate.SPLIT_TOP);
		int nIdx = 0;

		// On success the fields are: remaining genki, guild record, building record, then an
		// optional troop record.
		if (arrResults[nIdx++] == CHttpDelegate.RET_OK)
		{
			//新しい残りゲンキ
			int nGenki = int.Parse(arrResults[nIdx++]);

			//ギルド経験値
			string[] arrGuild = (arrResults[nIdx++]).Split((char)CHttpDelegate.SPLIT_SECOND);
			CGuildVO vo = MakeGuildVO(arrGuild);

			//ギルド建物
			string[] arrBd	= (arrResults[nIdx++]).Split((char)CHttpDelegate.SPLIT_SECOND);
			CGuildBdVO bdVO	= MakeGuildBdVO(arrBd);

			//ギルドアトラクション（ある場合のみ）
			string[] arrTroop;
			// The troop field is optional. When it is empty, null is passed instead of the troop
			// subfield array, and UpgradeGuildBdFinish receives whichever of the two applies.
			if(arrResults[nIdx] != string.Empty)
			{
				arrTroop = (arrResults[nIdx++]).Split((char)CHttpDelegate.SPLIT_SECOND);
				UpgradeGuildBdFinish(nGenki, vo, bdVO, arrTroop);
			}
			else
			{
				//トループ無し
				UpgradeGuildBdFinish(nGenki, vo, bdVO, null);
			}
		}
		else
		{
		}
	}

	// ギルド建物活動情報取得
	public void GetGuildBdActInfo(long lnGCd, int nBdCd)
	{
		// The reply is parsed by OnGetGuildBdActInfo.
		CHttpDelegate.Instance.GetGuildBdActInfo( new CHttpDelegate.HttpSucessDelegate(OnGetGuildBdActInfo)
												, new CHttpDelegate.HttpErrorDelegate(OnError)
												, m_acntVO.AccountNo
												, lnGCd
												, nBdCd);
	}

	// ギルド建物活動情報取得
	void OnGetGuildBdActInfo(string sRslt)
	{
		string[] arrResults = sRslt.Split((char)(CHttpDelegate.SPLIT_TOP));
		int nIdx = 0;

		if (arrResults[nIdx++] == CHttpDelegate.RET_OK)
		{
			// The activity field has three cases. Empty means no activity, so the finish call gets
			// null. "-1" means no guild, so guild info is refreshed. Anything else is split into
			// subfields and passed on unparsed.
			if(arrResults[nIdx] != string.Empty) //あるよ
			{
				if(arrResults[nIdx] == "-1") //ギルド情報無い
				{
					GetMyGuildInfo();
					return;
				}
				string[] arrAct	= (arrResults[nIdx++]).Split((char)CHttpDelegate.SPLIT_SECOND);
				GetGuildBdActInfoFinish(arrAct);
			}
			else
			{
				GetGuildBdActInfoFinish(null);
			}
		}
		else
		{
		}
	}

	// ギルド建物活動作動
	public void ActivateGuildBd(long lnGCd, int nBdCd, string sType)
	{
		// sType is forwarded unchanged to the server; the reply echoes a consumption type that
		// OnActivateGuildBd checks.
		CHttpDelegate.Instance.ActivateGuildBd( new CHttpDelegate.HttpSucessDelegate(OnActivateGuildBd)
											  , new CHttpDelegate.HttpErrorDelegate(OnError)
											  , m_acntVO.AccountNo
											  , lnGCd
											  , nBdCd
											  , sType);
	}

	// ギルド建物活動作動
	void OnActivateGuildBd(string sRslt)
	{
		string[] arrResults = sRslt.Split((char)CHttpDelegate.SPLIT_TOP);
		int nIdx = 0;

		if (arrResults[nIdx++] == CHttpDelegate.RET_OK)
		{
			// アクティベート成功数
			string sRet = (arrResults[nIdx++]);
			
			if(sRet == string.Empty)
			{
				GetMyGuildInfo();
				return;
			}
			
			int nRslt = int.Parse(sRet);

			// 消費タイプ
			string sType = (arrResults[nIdx++]);

			// 残り金額
			int nCnt = int.Parse(arrResults[nIdx++]);

			//課金したら、プレイヤー情報も更新
			if (nRslt == 1)
			{
				if(sType == "D")
				{
					// 残りもぐ
					m_acntVO.Diamond = nCnt;
				}
			}

			//ギルド情報
			string[] arrGuild = (arrResults[nIdx++]).Split((char)CHttpDelegate.SPLIT_SECOND);
			CGuildVO vo = MakeGuildVO(arrGuild);
		
			//ギルド建物
			string[] arrBd = (arrResults[nIdx++]).Split((char)CHttpDelegate.SPLIT_SECOND);
			CGuildBdVO bdVO = MakeGuildBdVO(arrBd);

			//ギルド活動情報
			string[] arrAct	= (arrResults[nIdx++]).Split((char)CHttpDelegate.SPLIT_SECOND);

			//クライアントに情報を送る
			ActivateGuildBdFinish(nRslt, vo, bdVO, arrAct);
		}
		else
		{
		}
	}

	#endregion

	#region メッセージ

	/// 最新情報取得
	/// @param		void
	/// @return		void
	//
	public void GetMyInfo()
	{
		// Refreshes the cached guild code; the reply is parsed by OnGetMyInfo.
		CHttpDelegate.Instance.GetMyInfo(new CHttpDelegate.HttpSucessDelegate(OnGetMyInfo),
									new CHttpDelegate.HttpErrorDelegate(OnError),
									m_acntVO.AccountNo);
	}
	/*最新情報取得*/
	/// 最新情報取得
	/// @param sRslt	レスポンス結果
	/// @return void
	//
	void OnGetMyInfo(string sRslt)
	{
		string[] arrResults = sRslt.Split((char)CHttpDelegate.SPLIT_TOP);
		int nIdx = 0;

		if (arrResults[nIdx++] == CHttpDelegate.RET_OK)
		{
			// An empty guild field means the player has no guild, and m_lnGCd becomes 0. Otherwise
			// subfield 0 of the guild record is the code. For example, a record starting "123"
			// followed by SPLIT_SECOND sets m_lnGCd to 123.
			if (arrResults[nIdx] == string.Empty)
			{
				m_lnGCd = 0;
			}
			else
			{
				//ギルド情報
				string[] arrGuild = (arrResults[nIdx++]).Split((char)CHttpDelegate.SPLIT_SECOND);
				m_lnGCd = long.Parse(arrGuild[0]);
			}

			// GetMyInfoFinish runs only on RET_OK, after m_lnGCd is updated; on failure the method
			// does nothing.
			GetMyInfoFinish();
		}
	}

	//メッセージの一括受取
	public void ReceivePostAllItems(int nIdx)
	{
		// Here nIdx is a request argument, unrelated to the parsing cursor of the same name in the
		// callbacks.
		CHttpDelegate.Instance.ReceivePostAllItems(new CHttpDelegate.HttpSucessDelegate(OnReceivePostAllItems)
												, new CHttpDelegate.HttpErrorDelegate(OnError)
												, m_acntVO.AccountNo
												, nIdx);
		
	}
	void OnReceivePostAllItems(string sRslt)
	{
		string[] arrResults = sRslt.Split((char)CHttpDelegate.SPLIT_TOP);
		int nIdx = 0;

		if (arrResults[nIdx++] == CHttpDelegate.RET_OK)
		{
			// The clock fields are resynced from the server time first, as in OnAddGuildAttend.
			m_dtCur		= DateTime.ParseExact(arrResults[nIdx++], CHttpDelegate.COMMON_DATE_FORMAT, CultureInfo.InvariantCulture);
			m_fCurTime	= 0;
			m_lnStTicks	= DateTime.Now.Ticks;

			// The genki value is kept to pass to ReceivePostAllItemsFinish, while the account
			// record replaces the cached account data through UpdateAccountVO.
			int nGenki = int.Parse(arrResults[nIdx++]);
			// プレイヤー情報
			string[] arrAcount = (arrResults[nIdx++]).Split((char)CHttpDelegate.SPLIT_SECOND);
			UpdateAccountVO(arrAcount);

			//アイテム取得
			//まずは初期化
			m_invenList.Clear();
			//数の分だけ登録
			int nItemLength = int.Parse(arrResults[nIdx++]);
			for (int i = 0; i < nItemLength; i++)
			{
				string[] arrItem = (arrResults[nIdx++]).Split((char)CHttpDelegate.SPLIT_SECOND);
				m_invenList.Add(MakeItemVO(arrItem));         // 取得したアイテムを登録;
			}
			//配置で0になることがあるから
			if(nItemLength == 0)
			{
				nIdx++;
			}
			//ポストボックス取得
			int nPostLength = int.Parse(arrResults[nIdx++]);
			// The post list is replaced, not merged, and m_bNewPost below reflects only this
			// reply's count.
			m_postList.Clear();
			for (int i = 0; i < nPostLength; i++)
			{
				string[] arrPost = (arrResults[nIdx++]).Split((char)CHttpDelegate.SPLIT_SECOND);
				m_postList.Add(MakePostItemVO(arrPost));         // 取得したアイテムを登録;
			}

			//ポストの数が1以上だと新規メッセージあり
			if (nPostLength == 0)
			{
				m_bNewPost = false;
			}
			else
			{
				m_bNewPost = true;
			}

			//ゲーム側にもらったゲンキの情報を送る
			m_mobblo.Params("obj", "GameController");
			m_mobblo.Params("method", "ReceiveWingHandler2");
			m_mobblo.GetGamePlayPoint();

			ReceivePostAllItemsFinish(nGenki);
		}
	}

	#endregion

	#region ヒーロー購入処理

	/// ヒーロー購入処理
	/// @param		nCharNo		キャラ番号
	/// @return		void
	//
	public void BuyCharacter(int nCharNo)
	{
		// The reply is parsed by OnBuyCharacter, which adds the bought hero to m_heroList.
		CHttpDelegate.Instance.BuyCharacter(new CHttpDelegate.HttpSucessDelegate(OnBuyCharacter),
											new CHttpDelegate.HttpErrorDelegate(OnError),
											m_acntVO.AccountNo,
											nCharNo);
	}
	
	/// ヒーロー購入処理
	/// @param sRslt	レスポンス結果
	/// @return void
	//
	void OnBuyCharacter(string sRslt)
	{
		string[] arrResults = sRslt.Split((char)CHttpDelegate.SPLIT_TOP);
		int nIdx = 0;

		CHeroVO vo = null;

		if (arrResults[nIdx++] == CHttpDelegate.RET_OK)
		{
			//新しい残りゲンキ
			int nGenki = int.Parse(arrResults[nIdx++]);
			// A genki of -1 or lower leaves Diamond unchanged; 0 or more overwrites it.
			if (nGenki > -1)
			{
				m_acntVO.Diamond = nGenki;
			}

			//スキル取得
			// スキルレコード数口
			int nSkillRecord = int.Parse(arrResults[nIdx++]);

			for (int i = 0; i < nSkillRecord; i++)
			{
				// Rows are split on character code 2. A row with more than 40 subfields is a hero
				// record. Shorter rows are skill-only and attach to the hero most recently built
				// in this loop, so a hero row must come before its skills.
				string[] arrSkill = (arrResults[nIdx++]).Split((char)2);
				if (arrSkill.Length > 40)
				{
					//ヒーロー
					vo = MakeHeroVO(arrSkill);
					//NEWマークをつける
					vo.IsNew = true;
					//NEWの数を増やす
					CheckNewCharacter(vo.Character.CharacterNo);
					//ヒーロー登録
					m_heroList.Add(vo);

					//スキルついてたら
					if (int.Parse(arrSkill[39]) > 0)
					{
						string[] arrNewSkill = new string[25];
						Array.Copy(arrSkill, 39, arrNewSkill, 0, 25);
						vo.SkillList.Add(MakeSkillVO(arrNewSkill));
					}
					// Init runs right after the hero row; skill-only rows that follow are added to
					// SkillList after Init has run.
					vo.Init();
				}
				else
				{
					//スキルのみの場合
					vo.SkillList.Add(MakeSkillVO(arrSkill));
				}
			}
			BuyCharacterFinish();
		}
		else
		{
		}
	}

	#endregion

	#region エリアの報酬関連処理

	/// エリアの報酬受け取り処理
	/// @param		nAreaCd		エリア番号
	/// @return		void
	//
	public void ReceiveAreaRewards(int nAreaCd)
	{
		CHttpDelegate.Instance.ReceiveAreaRewards(new CHttpDelegate.HttpSucessDelegate(OnReceiveAreaRewards),
												  new CHttpDelegate.HttpErrorDelegate(OnError),
												  m_acntVO.AccountNo,
												  nAreaCd);
	}
	
	/// エリアの報酬受け取り処理
	/// @param sRslt	レスポンス結果
	/// @return void
	//
	void OnReceiveAreaRewards(string sRslt) {
		string[] arrResults = sRslt.Split((char)CHttpDelegate.SPLIT_TOP);
		int nIdx = 0;
		// The account number is the only state read to build the request; the reply fills
		// m_arRewdsList.
		if (arrResults[nIdx++] == CHttpDelegate.RET_OK)
		{
			//初クリア報酬取得
			int nCount = int.Parse(arrResults[nIdx++]);
			//まずは初期化
			m_arRewdsList.Clear();
			for (int i = 0; i < nCount; i++)
			{
				string[] arrAryVo = (arrResults[nIdx++]).Split((char)CHttpDelegate.SPLIT_SECOND);
				m_arRewdsList.Add(MakeAreaRewardsVO(arrAryVo));
			}

			//新規のメッセージがあったよフラグを立てる
			m_bNewPost = true;
			
			ReceiveAreaRewardsFinish();
		}
		else
		{
		}
	}

	#endregion

	#region チュートリアル

	//チュートリアルの達成目標スタート
	public void StartAchieve(int nAchvNo)
	{
		CHttpDelegate.Instance.StartAchieve( new CHttpDelegate.HttpSucessDelegate(OnStartAchieve)
										   , new CHttpDelegate.HttpErrorDelegate(OnError)
										   , m_acntVO.AccountNo
										   , nAchvNo);
	}
	//チュートリアルの達成目標スタート
	void OnStartAchieve(string sRslt)
	{
		string[] arrResults = sRslt.Split((char)CHttpDelegate.SPLIT_TOP);
		int nIdx = 0;
		if (arrResults[nIdx++] == CHttpDelegate.RET_OK)
		{
			//ゲームスタート可能なチュートリアルの目標の数を取得
			int length = int.Parse(arrResults[nIdx++]);

			// A new list is built for each reply, so StartAchieveFinish never sees entries from
			// earlier calls.
			List<CAchieveVO> list = new List<CAchieveVO>();
			for(int i = 0; i < length; ++i)
			{
				string[] arrVO = (arrResults[nIdx++]).Split((char)CHttpDelegate.SPLIT_SECOND);
				list.Add(MakeAchieveVO(arrVO));
			}
			StartAchieveFinish(list);
		}
		else
		{
		}
	}

	#endregion

	#region 対人戦

	/// 対人戦の相手処理
	/// @param		void
	/// @return		void
	//
	public void BattleWithFriend()
	{
		CHttpDelegate.Instance.BattleWithFriend(	new CHttpDelegate.HttpSucessDelegate(OnBattleWithFriend),
													new CHttpDelegate.HttpErrorDelegate(OnError),
													m_acntVO.AccountNo);
	}

	// アラーム数プロパティ
	public int AlarmCount { get { return m_nAlarm; } }
	
	/// 対人戦の相手処理
	/// @param sRslt	レスポンス結果
	/// @return void
	//
	private void OnBattleWithFriend(string sRslt)
	{
		string[] arrResults = sRslt.Split((char)CHttpDelegate.SPLIT_TOP);
		int nIdx = 0;

		if (arrResults[nIdx++] == CHttpDelegate.RET_OK)
		{
			// On success the second field replaces m_nAlarm, which AlarmCount exposes; on failure
			// the previous count stays.
			m_nAlarm = int.Parse(arrResults[nIdx++]);			// アラーム数更新
		}
		else
		{
		}
	}

	#endregion

	#region マスター達成目標関連処理	// 2014.08.26 ALL

	/// アカウントマスター達成目標情報取得処理	// 2014.10.15 MobbloHunter
	/// @param		void
	/// @return		void
	//
	public void GetAccountMasterAchieveList()
	{
		CHttpDelegate.Instance.GetAccountMasterAchieveList(new CHttpDelegate.HttpSucessDelegate(OnGetAccountMasterAchieveList),
											  new CHttpDelegate.HttpErrorDelegate(OnError),
											  m_acntVO.AccountNo);
	}

	/// アカウントマスター達成目標情報取得処理	// 2014.10.15 MobbloHunter
	/// @param sRslt		レスポンス結果
	/// @return void
	//
	private void OnGetAccountMasterAchieveList(string sRslt)
	{
		string[] arrResults = sRslt.Split((char)CHttpDelegate.SPLIT_TOP);
		int nIdx = 0;

		if (arrResults[nIdx++] == CHttpDelegate.RET_OK)
		{
			// フラグセット
			int nTopAchv = int.Parse(arrResults[nIdx++]);
			int nSecondAchv = int.Parse(arrResults[nIdx++]);

			// アカウントマスター達成目標情報を回数分ループでリストに保存
			int nCount = int.Parse(arrResults[nIdx++]);
			List<CAchieveMstVO> achieveMstList = new List<CAchieveMstVO>();
			for (int i = 0; i < nCount; i++)
			{
				string[] arrArea = (arrResults[nIdx++]).Split((char)CHttpDelegate.SPLIT_SECOND);
				achieveMstList.Add(MakeAchieveMstVO(arrArea));
			}
			GetAccountMasterAchieveListFinish(achieveMstList, nTopAchv, nSecondAchv);
		}
		else
		{
		}
	}

	/// アカウントマスター報酬受け取り処理		// 2014.10.15 MobbloHunter
	/// @param		nAchvNo		達成目標番号
	/// @return		void
	//
	public void ReceiveMasterAchieveRewards(int nAchvNo)
	{
		CHttpDelegate.Instance.ReceiveMasterAchieveRewards(new CHttpDelegate.HttpSucessDelegate(OnReceiveMasterAchieveRewards),
													  new CHttpDelegate.HttpErrorDelegate(OnError),
													  m_acntVO.AccountNo,
													  nAchvNo);
	}

	/// アカウントマスター報酬受け取り処理		// 2014.10.15 MobbloHunter
	/// @param sRslt	レスポンス結果
	/// @return void
	//
	void OnReceiveMasterAchieveRewards(string sRslt)
	{
		string[] arrResults = sRslt.Split((char)CHttpDelegate.SPLIT_TOP);
		int nIdx = 0;
		if (arrResults[nIdx++] == CHttpDelegate.RET_OK)
		{
			// フラグセット
			int nTopAchv = int.Parse(arrResults[nIdx++]);
			int nSecondAchv = int.Parse(arrResults[nIdx++]);

			// アカウントマスター達成目標情報を回数分ループでリストに保存
			int nCount = int.Parse(arrResults[nIdx++]);
			List<CAchieveMstVO> achieveMstList = new List<CAchieveMstVO>();
			for (int i = 0; i < nCount; i++)
			{
				string[] arrArea = (arrResults[nIdx++]).Split((char)CHttpDelegate.SPLIT_SECOND);
				achieveMstList.Add(MakeAchieveMstVO(arrArea));
			}

			// The post box is refreshed and the new-post flag set before the finish call, so the
			// finish handler sees the updated flag.
			UpdatePostBox(true);
			m_bNewPost = true;
			ReceiveMasterAchieveRewardsFinish(achieveMstList, nTopAchv, nSecondAchv);
		}
		else
		{
		}
	}

	/// ダンジョン詳細処理		// 2015.02.02 MobbloHunter
	/// @param		nEvtCd		ラベルナンバー
	/// @param		nPage		ページナンバー
	/// @return		void
	//
	public void GetEventDungeonInfo(int nEvtCd, int nPage)
	{
		// The public name says dungeon info, but the rank-list endpoint is called and its reply
		// goes to OnGetEventDungeonRankList.
		CHttpDelegate.Instance.GetEventDungeonRankList(	new CHttpDelegate.HttpSucessDelegate(OnGetEventDungeonRankList),
														new CHttpDelegate.HttpErrorDelegate(OnError),
														m_acntVO.AccountNo,
														nEvtCd,
														nPage);
	}

	/// ダンジョン詳細処理		// 2015.02.02 MobbloHunter
	/// @param sRslt	レスポンス結果
	/// @return void
	//
	void OnGetEventDungeonRankList(string sRslt)
	{
		string[] arrResults = sRslt.Split((char)CHttpDelegate.SPLIT_TOP);
		int nIdx = 0;
		if (arrResults[nIdx++] == CHttpDelegate.RET_OK)
		{
			// ダンジョン説明を取得
			double dDescript = double.Parse(arrResults[nIdx++], CultureInfo.InvariantCulture);
			// 総件数を取得
			int allCount = int.Parse(arrResults[nIdx++]);
			// ダンジョンランク情報を回数分ループでリストに保存
			int nCount = int.Parse(arrResults[nIdx++]);
			List<CEvtDgnRankVO> evtDgnRankList = new List<CEvtDgnRankVO>();
			for (int i = 0; i < nCount; i++)
			{
				string[] arrRank = (arrResults[nIdx++]).Split((char)CHttpDelegate.SPLIT_SECOND);
				evtDgnRankList.Add(MakeEvtDgnRankVO(arrRank));
			}
			GetEventDungeonRankListFinish(dDescript, allCount, evtDgnRankList);
		}
		else
		{
		}
	}

	#endregion

	#region フレンド対戦比較処理

	/// フレンドの対戦比較処理
	/// @param		sWinYn		勝敗フラグ
	/// @return		void
	//
	public void SendFriendBattle(string sWinYn)
	{
		// The friend's account number is read from m_acntFrndVO, which must be set before this
		// call.
		CHttpDelegate.Instance.SendFriendBattle(new CHttpDelegate.HttpSucessDelegate(OnSendFriendBattle),
												new CHttpDelegate.HttpErrorDelegate(OnError),
												m_acntVO.AccountNo,
												m_acntFrndVO.AccountNo,
												sWinYn);
	}

	private void OnSendFriendBattle(string sRslt)
	{
		string[] arrResults = sRslt.Split((char)CHttpDelegate.SPLIT_TOP);
		int nIdx = 0;

		// A successful reply changes no state; per the comment, the area reward information is
		// fetched elsewhere.
		if (arrResults[nIdx++] == CHttpDelegate.RET_OK)
		{
			//エリア報酬の情報を取得するので何もしない
		}
		else
		{
		}
	}

	#endregion

	#region 合成ヒーローキャンセル

	/// 合成ヒーローキャンセル処理
	/// @param		nHeroNo		合成するヒーロー登録番号
	/// @return		void
	//
	public void CancelComposedHero(int nHeroNo)
	{
		CHttpDelegate.Instance.CancelComposedHero(new CHttpDelegate.HttpSucessDelegate(OnCancelComposedHero),
												new CHttpDelegate.HttpErrorDelegate(OnError),
												m_acntVO.AccountNo,
												nHeroNo);
	}

	/// 合成ヒーローキャンセル処理
	/// @param sRslt	レスポンス結果
	/// @return void
	//
	private void OnCancelComposedHero(string sRslt)
	{
		string[] arrResults = sRslt.Split((char)CHttpDelegate.SPLIT_TOP);
		int nIdx = 0;
		if (arrResults[nIdx++] == CHttpDelegate.RET_OK)
		{
			//新しい残りお金
			int nGenki = int.Parse(arrResults[nIdx++]);
			// Unlike OnBuyCharacter, the returned amount overwrites Diamond with no -1 check.
			m_acntVO.Diamond = nGenki;
			// The value read into nHook is passed to DeleteHero before any of the new hero rows
			// are added to m_heroList.
			int nHook = int.Parse(arrResults[nIdx++]);
			DeleteHero(nHook);
			//メインになったヒーローのスキルを作り直す
			int nHeroNo = int.Parse(arrResults[nIdx++]);
			CHeroVO vo = null;
			int nCnt = int.Parse(arrResults[nIdx++]);

			// The rows use the same format as in OnBuyCharacter: hero rows with more than 40
			// subfields, then skill-only rows for the last hero. Heroes added here are not marked
			// new and Init is not called on them.
			for (int i = 0; i < nCnt; i++)
			{
				string[] arrSkill = (arrResults[nIdx++]).Split((char)2);
				if (arrSkill.Length > 40)
				{
					//ヒーロー
					vo = MakeHeroVO(arrSkill);
					//ヒーロー登録
					m_heroList.Add(vo);


					//スキルついてたら
					if (int.Parse(arrSkill[39]) > 0)
					{
						string[] arrNewSkill = new string[25];
						Array.Copy(arrSkill, 39, arrNewSkill, 0, 25);
						vo.SkillList.Add(MakeSkillVO(arrNewSkill));
					}
				}
				else
				{
					//スキルのみの場合
					vo.SkillList.Add(MakeSkillVO(arrSkill));
				}
			}
			// The finish call gets the hero number read above, and UpdateResource runs after it.
			CancelComposedHeroFinish(nHeroNo);
			UpdateResource();
		}
		else
		{
		}
	}
	#endregion

	#region 合成ヒーロー合成完了

	public void AddComposeHeroComplete(int nHero)
	{
		CHttpDelegate.Instance.AddComposeHeroComplete(new CHttpDelegate.HttpSucessDelegate(OnAddComposeHeroComplete),
														new CHttpDelegate.HttpErrorDelegate(OnError),
														m_acntVO.AccountNo,
														nHero);
	}

	private void OnAddComposeHeroComplete(string sRslt)
	{
		string[] arrResults = sRslt.Split((char)CHttpDelegate.SPLIT_TOP);
		int nIdx = 0;
		if (arrResults[nIdx++] == CHttpDelegate.RET_OK)
		{
		
			// No fields are read after the status; success only triggers the finish call.
			AddComposeHeroCompleteFinish();
		}
	}

	#endregion 

	#region ギルドバトル

	/// ギルドバトル情報取得処理		
	/// @param		lnGCd		ギルド番号
	/// @return		void
	//	
	public void GetGuildBtlInfo(long lnGCd)
	{
		CHttpDelegate.Instance.GetGuildBtlInfo( new CHttpDelegate.HttpSucessDelegate(OnGetGuildBtlInfo),
												new CHttpDelegate.HttpErrorDelegate(OnError),
												m_acntVO.AccountNo,
												lnGCd);
	}

	/// ギルドバトル情報取得処理		
	/// @param	sRslt		レスポンス結果
	/// @return void
	//
	void OnGetGuildBtlInfo(string sRslt)
	{
		string[] arrResults = sRslt.Split((char)CHttpDelegate.SPLIT_TOP);
		List<string[]> list = new List<string[]>();

		int nIdx = 0;
		if (arrResults[nIdx++] == CHttpDelegate.RET_OK)
		{
			// The second field is the guild battle value. It is read again from arrResults[1] for
			// GetGuildBtlInfoFinish; both reads use the same field.
			int nGBH = int.Parse(arrResults[nIdx++]);

			// Three deck slots follow. A slot field whose last two characters are "-1" clears that
			// slot to null. Otherwise subfield 1 is a hero number resolved against the local hero
			// list through GetHeroByHeroNo. Each slot field needs at least two characters for
			// Substring.
			for(int i = 0; i < 3; ++i)
			{
				if (arrResults[nIdx].Substring(arrResults[nIdx].Length - 2) == "-1")
				{
					this.GuildBattleDeck[i] = null;
					nIdx++;
				}
				else
				{
					// オマエ誰？レスポンス文字列探索
					string[] arrHero = arrResults[nIdx++].Split((char)CHttpDelegate.SPLIT_SECOND);
					CHeroVO vo = GetHeroByHeroNo(int.Parse(arrHero[1]));

					//最初に来るのがオマエ誰？
					this.GuildBattleDeck[i] = vo;
				}
			}
			
			// Every field after the three slots becomes one entry, because nIdx and i start at the
			// same position. For example, eight fields give status, value, three slots and three
			// list entries.
			for(int i = nIdx; i < arrResults.Length; ++i)
			{
				string[] arr = arrResults[nIdx++].Split((char)CHttpDelegate.SPLIT_SECOND);
				list.Add(arr);
			}

			GetGuildBtlInfoFinish(list, int.Parse(arrResults[1]));
		}
		else if (arrResults[0] == "-9")
		{
			Alert("挑戦条件があわないため\n挑戦することができません。\n\nギルドバトルロビー右上のヘルプで\n挑戦条件を確認してください。");
		}
		else
		{
			Alert("予期しないエラーが発生しました。\n\n時間をおいて再度お試しください。");
		}
	}

	/// ギルドバトル編成変更処理	
	/// @param	lnGCd		ギルド番号
	/// @param	nIdx		編成の場所(攻撃兵)
	/// @param	nHeroNo	ヒーローナンバー
	/// @return void
	//
	public void UpdGuildBtlDeck(long lnGCd, int nIdx, int nHeroNo)
	{
		CHttpDelegate.Instance.UpdGuildBtlDeck(	new CHttpDelegate.HttpSucessDelegate(OnUpdGuildBtlDeck),
													new CHttpDelegate.HttpErrorDelegate(OnError),
													m_acntVO.AccountNo,
													lnGCd,
													nIdx,
													nHeroNo);
	}

	/// ギルドバトル編成変更処理			
	/// @param	sRslt		レスポンス結果
	/// @return void
	//
	void OnUpdGuildBtlDeck(string sRslt)
	{
		string[] arrResults = sRslt.Split((char)CHttpDelegate.SPLIT_TOP);
		int nIdx = 0;

		if (arrResults[nIdx++] == CHttpDelegate.RET_OK)
		{
			// The slot parsing matches OnGetGuildBtlInfo, but this reply has no value field, so
			// the first slot is at index 1.
			for (int i = 0; i < 3; ++i)
			{
				if (arrResults[nIdx].Substring(arrResults[nIdx].Length - 2) == "-1")
				{
					this.GuildBattleDeck[i] = null;
					nIdx++;
				}
				else
				{
					// オマエ誰？レスポンス文字列探索
					string[] arrHero = arrResults[nIdx++].Split((char)CHttpDelegate.SPLIT_SECOND);
					CHeroVO vo = GetHeroByHeroNo(int.Parse(arrHero[1]));

					//最初に来るのがオマエ誰？
					this.GuildBattleDeck[i] = vo;
				}
			}
			UpdGuildBtlDeckFinish();
		}
		else if (arrResults[0] == "-3")
		{
			Alert("同じヒーローを重複して\n編成することはできません。");
		}
		else
		{
			Alert("予期しないエラーが発生しました。\n\n時間をおいて再度お試しください。");
		}
	}

	/// ギルドバトル編成キャンセル処理	
	/// @param	nIdx		編成の場所(攻撃兵)
	/// @return void
	//
	public void DelGuildBtlDeck(int nIdx)
	{
		CHttpDelegate.Instance.DelGuildBtlDeck(new CHttpDelegate.HttpSucessDelegate(OnDelGuildBtlDeck),
													new CHttpDelegate.HttpErrorDelegate(OnError),
													m_acntVO.AccountNo,
													nIdx);
	}

	/// ギルドバトル編成キャンセル処理			
	/// @param	sRslt		レスポンス結果
	/// @return void
	//
	void OnDelGuildBtlDeck(string sRslt)
	{
		string[] arrResults = sRslt.Split((char)CHttpDelegate.SPLIT_TOP);
		int nIdx = 0;

		if (arrResults[nIdx++] == CHttpDelegate.RET_OK)
		{
			for (int i = 0; i < 3; ++i)
			{
				if (arrResults[nIdx].Substring(arrResults[nIdx].Length - 2) == "-1")
				{
					this.GuildBattleDeck[i] = null;
					nIdx++;
				}
				else
				{
					// オマエ誰？レスポンス文字列探索
					string[] arrHero = arrResults[nIdx++].Split((char)CHttpDelegate.SPLIT_SECOND);
					CHeroVO vo = GetHeroByHeroNo(int.Parse(arrHero[1]));

					//最初に来るのがオマエ誰？
					this.GuildBattleDeck[i] = vo;
				}
			}
			DelGuildBtlDeckFinish();
		}
		else
		{
			Alert("予期しないエラーが発生しました。\n\n時間をおいて再度お試しください。");
		}
	}

	/// ギルド報酬(メンバー)取得		
	/// @param	void
	/// @return void
	//
	public void GetGuildBtlMemRewardList()
	{
		// Request type 3 asks for member rewards; GetGuildBtlRewardList below uses types 1 and 2.
		CHttpDelegate.Instance.GetGuildBtlRewardsList(	new CHttpDelegate.HttpSucessDelegate(OnGetGuildBtlMemRewardList),
														new CHttpDelegate.HttpErrorDelegate(OnError),
														m_acntVO.AccountNo,
														3);
	}

	/// ギルド報酬取得			
	/// @param	sRslt		レスポンス結果
	/// @return void
	//
	void OnGetGuildBtlMemRewardList(string sRslt)
	{
		string[] arrResults = sRslt.Split((char)CHttpDelegate.SPLIT_TOP);

		List<string[]> list = new List<string[]>();

		int nIdx = 0;
		if (arrResults[nIdx++] == CHttpDelegate.RET_OK)
		{
			// 報酬一覧文字列探索
			for (int i = 0; i < arrResults.Length - 1; ++i)
			{
				string[] arrReward = arrResults[nIdx++].Split((char)CHttpDelegate.SPLIT_SECOND);
				list.Add(arrReward);
			}
			GetGuildBtlMemRewardListFinish(list);
		}
	}

	/// ギルド報酬取得		
	/// @param	void
	/// @return void
	//
	public void GetGuildBtlRewardList()
	{
		// Two requests are sent back to back, type 1 and type 2, each with its own callback.
		// Nothing here orders their replies, so either finish call may run first.
		CHttpDelegate.Instance.GetGuildBtlRewardsList(	new CHttpDelegate.HttpSucessDelegate(OnGetGuildBtlRewardList),
														new CHttpDelegate.HttpErrorDelegate(OnError),
														m_acntVO.AccountNo,
														1);

		CHttpDelegate.Instance.GetGuildBtlRewardsList(	new CHttpDelegate.HttpSucessDelegate(OnGetGuildBtlPerRewardList),
														new CHttpDelegate.HttpErrorDelegate(OnError),
														m_acntVO.AccountNo,
														2);
	}

	/// ギルド報酬取得			
	/// @param	sRslt		レスポンス結果
	/// @return void
	//
	void OnGetGuildBtlRewardList(string sRslt)
	{
		string[] arrResults = sRslt.Split((char)CHttpDelegate.SPLIT_TOP);

		List<string[]> list = new List<string[]>();

		int nIdx = 0;
		if (arrResults[nIdx++] == CHttpDelegate.RET_OK)
		{
			// 報酬一覧文字列探索
			for (int i = 0; i < arrResults.Length - 1; ++i)
			{
				string[] arrReward = arrResults[nIdx++].Split((char)CHttpDelegate.SPLIT_SECOND);
				list.Add(arrReward);
			}
			GetGuildBtlRewardListFinish(list);
		}
	}

	/// ギルド貢献報酬取得			
	/// @param	sRslt		レスポンス結果
	/// @return void
	//
	void OnGetGuildBtlPerRewardList(string sRslt)
	{
		string[] arrResults = sRslt.Split((char)CHttpDelegate.SPLIT_TOP);

		List<string[]> list = new List<string[]>();

		int nIdx = 0;
		if (arrResults[nIdx++] == CHttpDelegate.RET_OK)
		{
			// 報酬一覧文字列探索
			for (int i = 0; i < arrResults.Length - 1; ++i)
			{
				string[] arrReward = arrResults[nIdx++].Split((char)CHttpDelegate.SPLIT_SECOND);
				list.Add(arrReward);
			}
			GetGuildBtlPerRewardListFinish(list);
		}
	}

	/// ギルドバトルランキング30位まで取得処理		
	/// @param	lnGCd		ギルド番号
	/// @return void
	//
	public void GetGuildBtlRank30(long lnGCd)
	{
		CHttpDelegate.Instance.GetGuildBtlRank30(	new CHttpDelegate.HttpSucessDelegate(OnGetGuildBtlRank30),
													new CHttpDelegate.HttpErrorDelegate(OnError),
													m_acntVO.AccountNo,
													lnGCd);
	}

	/// ギルドバトルランキング30位まで取得処理			
	/// @param	sRslt		レスポンス結果
	/// @return void
	//
	void OnGetGuildBtlRank30(string sRslt)
	{
		string[] arrResults = sRslt.Split((char)CHttpDelegate.SPLIT_TOP);

		List<string[]> list = new List<string[]>();

		int nIdx = 0;
		if (arrResults[nIdx++] == CHttpDelegate.RET_OK)
		{
			// ランキング一覧文字列探索
			for (int i = 0; i < arrResults.Length - 1; ++i)
			{
				string[] arrReward = arrResults[nIdx++].Split((char)CHttpDelegate.SPLIT_SECOND);
				list.Add(arrReward);
			}
			GetGuildBtlRank30Finish(list);
		}
	}

	/// ギルドバトル貢献度取得処理	
	/// @param	lnGCd		ギルド番号
	/// @return void
	//
	public void GetGuildBtlAcntCntrbList(long lnGCd)
	{
		CHttpDelegate.Instance.GetGuildBtlAcntCntrbList( new CHttpDelegate.HttpSucessDelegate(OnGetGuildBtlAcntCntrbList),
														 new CHttpDelegate.HttpErrorDelegate(OnError),
														 m_acntVO.AccountNo,
														 lnGCd);
	}

	/// ギルドバトル貢献度取得処理			
	/// @param	sRslt		レスポンス結果
	/// @return void
	//
	void OnGetGuildBtlAcntCntrbList(string sRslt)
	{
		string[] arrResults = sRslt.Split((char)CHttpDelegate.SPLIT_TOP);

		List<string[]> list = new List<string[]>();

		int nIdx = 0;
		if (arrResults[nIdx++] == CHttpDelegate.RET_OK)
		{
			// 貢献度一覧文字列探索
			for (int i = 0; i < arrResults.Length - 1; ++i)
			{
				string[] arrReward = arrResults[nIdx++].Split((char)CHttpDelegate.SPLIT_SECOND);
				list.Add(arrReward);
			}
			GetGuildBtlAcntCntrbListFinish(list);
		}
	}

	/// ギルドバトル
	/// @param	lnGCd		ギルド番号
	/// @return void
	//
	public void StartGuildBtl(long lnGCd)
	{
		// The two trailing arguments are fixed request parameters; the reply is parsed by
		// OnStartGuildBtl.
		CHttpDelegate.Instance.StartGuildBtl(new CHttpDelegate.HttpSucessDelegate(OnStartGuildBtl),
										new CHttpDelegate.HttpErrorDelegate(OnError),
										m_acntVO.AccountNo,
										lnGCd,
										6,
										7);
	}

	/// ギルドバトル					
	/// @param	sRslt		レスポンス結果
	/// @return void
	//
	void OnStartGuildBtl(string sRslt)
	{
		string[] arrResults = sRslt.Split((char)CHttpDelegate.SPLIT_TOP);
		int nIdx = 0;
		if (arrResults[nIdx++] == CHttpDelegate.RET_OK)
		{
			//ギルドバトル開始時のログNo
			m_lnLogNo	= long.Parse(arrResults[nIdx++]);

			//ギルド情報
			string[] arrGuild = (arrResults[nIdx++]).Split((char)CHttpDelegate.SPLIT_SECOND);
			CGuildVO guildvo = MakeGuildVO(arrGuild);

			//ギルドメンバ情報
			for (int i = 0; i < 3; i++)
			{
				arrGuild = (arrResults[nIdx++]).Split((char)CHttpDelegate.SPLIT_SECOND);
				m_arrGuildBtlAcnt[i] = MakeGuildBtlAcntVO(arrGuild);
			}

			//編成ヒーロー情報
			CHeroVO vo = null;
	
			// Hero rows come grouped by building branch (subfield 39) and attack slot (subfield
			// 40). A hero is built only when either value differs from the previous row, and each
			// row's 25 skill subfields at indices 41 to 65 are added to that hero. For example,
			// rows at (0,1), (0,1), (1,0) give two heroes, the first with two skills. Both indices
			// must be 0 to 2.
			CHeroVO[,] tempDeck = new CHeroVO[3,3];
			int bdBranch = -1;
			int nAtkCharNo = -1;

			int length = int.Parse(arrResults[nIdx++]);
			
			for (int i = 0; i < length; ++i)
			{
				arrGuild = (arrResults[nIdx++]).Split((char)CHttpDelegate.SPLIT_SECOND);
				string[] arrGuildTemp = new string[25];
				Array.Copy(arrGuild, 41, arrGuildTemp, 0, 25);

				//計算をこれ１回に抑えるために順番を利用(ギルド建物)
				if (bdBranch != int.Parse(arrGuild[39]) || nAtkCharNo != int.Parse(arrGuild[40]))
				{
					//最初のルートで呼ばれる
					bdBranch = int.Parse(arrGuild[39]);
					nAtkCharNo = int.Parse(arrGuild[40]);
					tempDeck[bdBranch, nAtkCharNo] = MakeHeroVO(arrGuild);
				}
				tempDeck[bdBranch, nAtkCharNo].SkillList.Add(MakeSkillVO(arrGuildTemp));
				// Init runs after every added skill, so each hero is initialised with all skills
				// read so far.
				tempDeck[bdBranch, nAtkCharNo].Init();
			}
		
			int nIdxTmp = 0;
			// The whole 3x3 grid is copied into m_guilddeckList, so positions with no rows become
			// null and no earlier deck data survives.
			for (int i = 0; i < 3; ++i)
			{
				for(int j = 0; j < 3; ++j)
				{
					m_guilddeckList[i, j] = tempDeck[i, j];
				}
			}
			
			//ロードする順番情報
			//room番号
			m_nShuffle[0] = int.Parse(arrResults[nIdx++]);
			//player番号
			m_nShuffle[1] = int.Parse(arrResults[nIdx++]);

			//敵ギルドメンバ情報
			for (int i = 0; i < 3; i++)
			{
				arrGuild = (arrResults[nIdx++]).Split((char)CHttpDelegate.SPLIT_SECOND);
				m_arrGuildBtlEnemyAcnt[i] = MakeGuildBtlAcntVO(arrGuild);
			}

			//敵ギルド情報
			arrGuild = (arrResults[nIdx++]).Split((char)CHttpDelegate.SPLIT_SECOND);
			CGuildVO guildEnemyvo = MakeGuildVO(arrGuild);

			//編成ヒーロー情報
			tempDeck = new CHeroVO[3,3];
			bdBranch = -1;
			nAtkCharNo = -1;
			length = int.Parse(arrResults[nIdx++]);
			for (int i = 0; i < length; ++i)
			{
				arrGuild = (arrResults[nIdx++]).Split((char)CHttpDelegate.SPLIT_SECOND);
				string[] arrGuildTemp = new string[25];
				Array.Copy(arrGuild, 41, arrGuildTemp, 0, 25);

				//計算をこれ１回に抑えるために順番を利用(ギルド建物)
				if (bdBranch != int.Parse(arrGuild[39]) || nAtkCharNo != int.Parse(arrGuild[40]))
				{
					//最初のルートで呼ばれる
					bdBranch = int.Parse(arrGuild[39]);
					nAtkCharNo = int.Parse(arrGuild[40]);
					tempDeck[bdBranch, nAtkCharNo] = MakeHeroVO(arrGuild);
				}
				tempDeck[bdBranch, nAtkCharNo].SkillList.Add(MakeSkillVO(arrGuildTemp));
				tempDeck[bdBranch, nAtkCharNo].Init();
			}

			nIdxTmp = 0;
			for (int i = 0; i < 3; ++i)
			{
				for(int j = 0; j < 3; ++j)
				{
					m_guildEnemydeckList[i, j] = tempDeck[i, j];
				}
			}


			//自分側のギルド建物情報
			arrGuild = (arrResults[nIdx++]).Split((char)CHttpDelegate.SPLIT_SECOND);
			CGuildBdVO bdvo				= MakeGuildBdVO(arrGuild);

			//相手側のギルド建物情報
			arrGuild = (arrResults[nIdx++]).Split((char)CHttpDelegate.SPLIT_SECOND);
			CGuildBdVO bdEnemyvo		= MakeGuildBdVO(arrGuild);

			//ギルドアトラクションHP
			arrGuild					= (arrResults[nIdx++]).Split((char)CHttpDelegate.SPLIT_SECOND);

			StartGuildBtlFinish(guildvo, guildEnemyvo, bdvo, bdEnemyvo);
		}
		else
		{
			// Failure codes: -3, -9 and -6 show the challenge-conditions alert, -5 means no
			// opponent guild was found, and anything else gets the generic alert.
			int nRet = int.Parse(arrResults[0]);
			if (nRet == -3 || nRet == -9)
			{
			    Alert("挑戦条件があわないため\n挑戦することができません。\n\nギルドバトルロビー右上のヘルプで\n挑戦条件を確認してください。");
			}
			else if (nRet == -5)
			{
			    Alert("対戦ギルドが見つかりませんでした。");
			}
			else if (nRet == -6)
			{
			    Alert("挑戦条件があわないため\n挑戦することができません。\n\nギルドバトルロビー右上のヘルプで\n挑戦条件を確認してください。");
			}
			else
			{
				Alert("予期しないエラーが発生しました。\n\n時間をおいて再度お試しください。");
			}
		}
	}

	/// ギルドバトルのメンバシャッフル処理			
	/// @param	lnGCd		ギルド番号
	/// @param	nSlot		スロット番号
	/// @return void
	//
	public void UpdGuildBtlAcntShfl(long lnGCd, int nSlot)
	{
		// m_lnLogNo and m_arrGuildBtlAcnt[nSlot] come from the last successful StartGuildBtl, so
		// that call must have completed first; nSlot must be 0 to 2.
		CHttpDelegate.Instance.UpdGuildBtlAcntShfl( new CHttpDelegate.HttpSucessDelegate(OnUpdGuildBtlAcntShfl),
													new CHttpDelegate.HttpErrorDelegate(OnError),
													m_acntVO.AccountNo,
													lnGCd,
													m_lnLogNo,
													m_arrGuildBtlAcnt[nSlot].RegNo,
													nSlot);
	}

	/// ギルドバトルのメンバシャッフル処理					
	/// @param	sRslt		レスポンス結果
	/// @return void
	//
	public void OnUpdGuildBtlAcntShfl(string sRslt)
	{
		string[] arrResults = sRslt.Split((char)CHttpDelegate.SPLIT_TOP);
		int nIdx = 0;
		if (arrResults[nIdx++] == CHttpDelegate.RET_OK)
		{
			int nShuffle = int.Parse(arrResults[nIdx++]);

			string[] arrGuild = arrResults[nIdx++].Split((char)CHttpDelegate.SPLIT_SECOND);
			// The slot comes from subfield 1 of the returned member record. The shuffle value goes
			// to m_nShuffle[nSlot - 1] and the member to m_arrGuildBtlAcnt[nSlot]. For example,
			// slot 1 writes m_nShuffle[0] and m_arrGuildBtlAcnt[1].
			int nSlot = int.Parse(arrGuild[1]);
			m_nShuffle[nSlot-1] = nShuffle;

			//ギルドメンバ情報
			m_arrGuildBtlAcnt[nSlot] = MakeGuildBtlAcntVO(arrGuild);

			//編成ヒーロー情報
			int length = int.Parse(arrResults[nIdx++]);
			int bdBranch = -1;
			int nAtkCharNo = -1;

			// Rows are written straight into m_guilddeckList with the same grouping rule as
			// StartGuildBtl. Only positions named in the rows are replaced, and a reappearing
			// position gets a new hero. All other positions keep their earlier heroes.
			for (int i = 0; i < length; ++i)
			{
				arrGuild = (arrResults[nIdx++]).Split((char)CHttpDelegate.SPLIT_SECOND);
				string[] arrGuildTemp = new string[25];
				Array.Copy(arrGuild, 41, arrGuildTemp, 0, 25);

				//計算をこれ１回に抑えるために順番を利用(ギルド建物)
				if (bdBranch != int.Parse(arrGuild[39]) || nAtkCharNo != int.Parse(arrGuild[40]))
				{
					//最初のルートで呼ばれる
					bdBranch = int.Parse(arrGuild[39]);
					nAtkCharNo = int.Parse(arrGuild[40]);
					m_guilddeckList[bdBranch, nAtkCharNo] = MakeHeroVO(arrGuild);
				}
				m_guilddeckList[bdBranch, nAtkCharNo].SkillList.Add(MakeSkillVO(arrGuildTemp));
				m_guilddeckList[bdBranch, nAtkCharNo].Init();
			}

			// bdBranch is now the branch of the last row read, or -1 if there were no rows, and it
			// is passed to the finish call.
			UpdGuildBtlAcntShflFinish(bdBranch);
		}
		else
		{
			//アナウンス
			Alert("予期しないエラーが発生しました。\n\n時間をおいて再度お試しください。");
		}
	}

	#endregion
	
}
