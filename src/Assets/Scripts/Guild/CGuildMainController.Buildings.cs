/*
 * Runs the guild screen's panels for attendance, the building list, notices, building detail with
 * upgrade and activation, and the guild battle tabs. Most actions follow one pattern: an Open
 * method sets m_nScene, shows a panel with scale and alpha tweens played forward, and sends a
 * request through CGameProxy.Instance. The matching FinishHandler method takes the result, fills
 * the widgets and hides the loading indicator m_trnfIndc. Close methods reverse the tweens and
 * start StartClosePanel. Shared state is m_guildVO (cached guild and building data), m_nBdCd (the
 * selected building, which upgrade and activation act on) and m_nGrd (the member grade that gates
 * actions).
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using LitJson;

public partial class CGuildMainController : MonoBehaviour
{
	////////////////////////////////////////////////// Guild Attend Finish Handler

	private void AddGuildAttendFinishHandler( int nTodayAttdCnt, int nAttdedCnt, int nToday, int nTotAttdedCnt, int nRwdsCnt, CGuildMemVO memVO, int nType, int nAlarm )
	{
		// The first number is today's attendance count and the second is yesterday's, both taken
		// straight from the handler arguments.
		m_trnfPnlAttdSprt.Find( "AttdCnt" ).GetComponent<UILabel>().text = string.Format( "今日{0}人(昨日{1}人)", nToday, nTotAttdedCnt );
		// Attend of "N" means the member has not checked in yet. Even then, the check button is
		// enabled only while nTodayAttdCnt is 0; otherwise the NextDate countdown shows and the
		// button is disabled.
		if( memVO.Attend == "N" )
		{
			if( nTodayAttdCnt == 0 )
			{
				m_trnfPnlAttdSprt.Find( "LabelAttd" ).GetComponent<UILabel>().text = string.Format( "チェックボタンをタッチしてください。" );
				m_trnfPnlAttdSprt.Find( "ButtonAttd" ).GetComponent<UIButton>().isEnabled = true;
			}
			else
			{
				m_trnfPnlAttdSprt.Find( "LabelAttd" ).GetComponent<UILabel>().text = string.Format( "次の出席チェック更新まで{0}", memVO.NextDate );
				m_trnfPnlAttdSprt.Find( "ButtonAttd" ).GetComponent<UIButton>().isEnabled = false;
			}
		}
		else
		{
			m_trnfPnlAttdSprt.Find( "LabelAttd" ).GetComponent<UILabel>().text = string.Format( "次の出席チェック更新まで{0}", memVO.NextDate );
			m_trnfPnlAttdSprt.Find( "ButtonAttd" ).GetComponent<UIButton>().isEnabled = false;
		}
		// Fills four fixed reward slots named Rewd1 to Rewd4 under Bg.
		for( int i=0; i<4; i++ )
		{
			int nTotCnt = i*10;
			
			// nTotCnt is i*10, so Floor(nTotCnt/10)+1 is just i+1, scaled by the guild level
			// halved and rounded up. For guild level 5, Ceil(2.5) is 3, so the labels read x3, x6,
			// x9 and x12.
			int nCnt = ( ( int )Mathf.Floor( (float)nTotCnt / 10f ) + 1 ) * ( int )Mathf.Ceil( m_guildVO.Level / 2f );
			
			m_trnfPnlAttdSprt.Find( "Bg/Rewd" + ( i + 1 ) + "/Rewd" ).GetComponent<UILabel>().text = string.Format( "x{0} 報酬", nCnt );
		}
		// Receiving is blocked once any reward has been taken (nRwdsCnt > 0) or when either
		// attendance count is zero.
		if( nRwdsCnt > 0 || nTotAttdedCnt == 0 || nAttdedCnt == 0 )
			m_trnfPnlAttdSprt.Find( "ButtonRcv" ).GetComponent<UIButton>().isEnabled = false;
		else
			m_trnfPnlAttdSprt.Find( "ButtonRcv" ).GetComponent<UIButton>().isEnabled = true;

		// nType picks the alert: 1 after a check-in, 2 after rewards were sent to the post. Any
		// other value shows no alert.
		if( nType == 1 )
		{
			Alert( "出席チェックが完了しました。" );
		}
		else if( nType == 2 )
		{
			Alert( "ギルド出席報酬が\nポストに送付されました。" );
		}

		m_trnfIndc.gameObject.SetActive( false );

		// A positive nAlarm opens the alarm view after the indicator is hidden.
		if( nAlarm > 0 )
		{
			OpenAlarm();
		}
	}

	public void ReceiveGuildAttdItem()
	{
		CGameProxy.Instance.ReceiveGuildAttdItem( m_guildVO.GuildCode );
	}

	////////////////////////////////////////////////// Common Finish Handler

	private void GuildErrorFinishHandler( int nRetVal )
	{
	}

	////////////////////////////////////////////////// Guild Building List

	public void OpenGuildBdList()
	{
		// The scene is set before the request returns, so it already reads as the building list
		// while the indicator is shown.
		m_nScene = ( int )EGuild.GUILD_BD_LIST;

		m_trnfIndc.gameObject.SetActive( true );

		m_trnfRoot.Find( "PanelBuilding" ).gameObject.SetActive( true );

		// These tweens sit on the parent of the building sprite root. Enabling the component after
		// PlayForward makes sure the tween actually runs.
		TweenScale ts = m_trnfPnlBdSprt.parent.GetComponent<TweenScale>();
		ts.PlayForward();
		ts.enabled = true;
		TweenAlpha ta = m_trnfPnlBdSprt.parent.GetComponent<TweenAlpha>();
		ta.PlayForward();
		ta.enabled = true;
		
		// GetGuildBdListFinishHandler fills the grid and hides the indicator turned on above.
		CGameProxy.Instance.GetGuildBdList( m_guildVO.GuildCode );
	}
	
	private void GetGuildBdListFinishHandler( List<CGuildBdVO> list )
	{
		// Replaces the cached list; GetGuildBdInfo lookups elsewhere read from this list.
		m_guildVO.BdList = list;
		
		Transform trnfBdList = m_trnfPnlBdSprt.Find( "Bg/Scroll View/Grid" );
		
		UIGrid uigStatus = trnfBdList.GetComponent<UIGrid>();
		
		// Captured before any instantiation, so the reuse and trim steps below work against the
		// children that existed beforehand.
		int nTrnfChldCnt = trnfBdList.childCount;
		
		int nShown = 0;
		
		for( int i=0; i<m_guildVO.BdList.Count; i++ )
		{
			// The guard building never gets a row. Rows are indexed by nShown rather than i, so
			// skipping it leaves no gap in the grid.
			if( m_guildVO.BdList[i].BuildingCode == ( int )EGuild.BD_GUARD )
				continue;
			
			Transform trnfItem = null;
			
			if( nShown < nTrnfChldCnt )
			{
				trnfItem = trnfBdList.GetChild( nShown );
			}
			else
			{
				// A new row is created only when the existing children run out. The click handler
				// is added only here, so a reused row is never wired twice.
				trnfItem = Instantiate( m_trnfGBdItemPrf, trnfBdList.position, Quaternion.identity ) as Transform;
				trnfItem.parent = trnfBdList;
				trnfItem.localScale = new Vector3( 1f, 1f, 1f );
				
				EventDelegate.Add( trnfItem.GetComponent<UIEventTrigger>().onClick, OpenBuildingInfo );
			}
			
			// The name keeps the list index i (formatted to two digits) and the building code, for
			// example "BD:03:7". OpenBuildingInfo reads the code from the third field.
			trnfItem.name = "BD:" + i.ToString( "0#" ) + ":" + m_guildVO.BdList[i].BuildingCode;
			
			DisplayGuildBuilding( trnfItem, m_guildVO.BdList[i] );
			
			nShown++;
		}
		
		// Surplus rows are removed from the last child backwards. DestroyImmediate takes them out
		// of the hierarchy at once, so Reposition below does not lay them out.
		if( nTrnfChldCnt > nShown )
		{
			for( int i = 0, nDeleteAmt = nTrnfChldCnt - nShown; i < nDeleteAmt; i++ )
			{
				Transform trnfDelete = trnfBdList.GetChild( nTrnfChldCnt - ( i + 1 ) );
				
				DestroyImmediate( trnfDelete.gameObject );
			}
		}
		
		uigStatus.Reposition();
		
		m_trnfIndc.gameObject.SetActive( false );
	}
	
	private void DisplayGuildBuilding( Transform trnf, CGuildBdVO bdVO )
	{
		UISprite uisImg = trnf.Find( "Img" ).GetComponent<UISprite>();
		
		// Picks the atlas from the Building number: 2 gives "UIGuildBd02", while 0 uses the bare
		// "UIGuildBd". The sprite name then becomes "02_bd_<code>_<level>".
		string szAtlasNm = string.Format( "UIGuildBd{0}", bdVO.Building.ToString( "0#" ) );
		if( bdVO.Building == 0 )
			szAtlasNm = "UIGuildBd";
		
		uisImg.atlas = m_bdlBd.Load( szAtlasNm, typeof( UIAtlas ) ) as UIAtlas;
		uisImg.spriteName = string.Format( "{0}_bd_{1}_{2}", bdVO.Building.ToString( "00" ), bdVO.BuildingCode, bdVO.Level );
		
		trnf.Find( "Nm" ).GetComponent<UILabel>().text = string.Format( "Lv{0}", bdVO.Level ) + " " + bdVO.BuildingName;
		
		// Only the town hall and market show a remaining time. A non-empty ExpiredDate marks them
		// active and switches the background to the active sprite. Other buildings only clear the
		// date; their Bg sprite is not set here.
		if( bdVO.BuildingCode == ( int )EGuild.BD_TOWNHALL || bdVO.BuildingCode == ( int )EGuild.BD_MARKET )
		{
			if( bdVO.ExpiredDate != string.Empty )
			{
				trnf.Find( "Dt" ).GetComponent<UILabel>().text = string.Format( "残り{0}", bdVO.ExpiredDate );
				trnf.Find( "Bg" ).GetComponent<UISprite>().spriteName = "guild_townhall_active";
			}
			else
			{
				trnf.Find( "Dt" ).GetComponent<UILabel>().text = string.Empty;
				trnf.Find( "Bg" ).GetComponent<UISprite>().spriteName = "guild_townhall_inactive";
			}
		}
		else
		{
			trnf.Find( "Dt" ).GetComponent<UILabel>().text = string.Empty;
		}
		
		trnf.Find( "Des" ).GetComponent<UILabel>().text = bdVO.Description;
	}

	/// <summary>
	/// Same rendering as DisplayGuildBuilding, except the name comes from sArr[2], so sArr needs at
	/// least three entries. It has no expiry handling.
	/// </summary>
	private void DisplayGuildBuildingShop( Transform trnf, CGuildBdVO bdVO, string[] sArr )
	{
		UISprite uisImg = trnf.Find( "Img" ).GetComponent<UISprite>();
		
		string szAtlasNm = string.Format( "UIGuildBd{0}", bdVO.Building.ToString( "0#" ) );
		if( bdVO.Building == 0 )
			szAtlasNm = "UIGuildBd";
		
		uisImg.atlas = m_bdlBd.Load( szAtlasNm, typeof( UIAtlas ) ) as UIAtlas;
		uisImg.spriteName = string.Format( "{0}_bd_{1}_{2}", bdVO.Building.ToString( "00" ), bdVO.BuildingCode, bdVO.Level );
		
		trnf.Find( "Nm" ).GetComponent<UILabel>().text = string.Format( "Lv{0}", bdVO.Level ) + " " + sArr[ 2 ];
		
		trnf.Find( "Dt" ).GetComponent<UILabel>().text = string.Empty;
		
		trnf.Find( "Des" ).GetComponent<UILabel>().text = bdVO.Description;
	}
	
	public void CloseGuildBdList()
	{
		// Returns the scene to the main guild view while the panel is still animating out.
		m_nScene = ( int )EGuild.GUILD_MAIN;
		
		Transform trnfPanel = m_trnfRoot.Find( "PanelBuilding" );
		
		TweenScale ts = trnfPanel.GetComponent<TweenScale>();
		ts.PlayReverse();
		ts.enabled = true;
		TweenAlpha ta = trnfPanel.GetComponent<TweenAlpha>();
		ta.PlayReverse();
		ta.enabled = true;
		
		// The coroutine is started by name and handed the panel transform.
		StartCoroutine( "StartClosePanel", trnfPanel );
	}

	////////////////////////////////////////////////// Guild Notice

	public void OpenGuildNotice()
	{
		// Members whose grade value is above GUILD_SUBOFFICE cannot open notices; the method
		// returns before any state changes.
		if( m_nGrd > ( int )EUnion.GUILD_SUBOFFICE )
		{
			return;
		}

		m_nScene = ( int )EGuild.GUILD_NOTICE;
		
		Transform trnfPanel = m_trnfRoot.Find( "PanelNotice" );
		trnfPanel.gameObject.SetActive( true );
		
		TweenScale ts = trnfPanel.GetComponent<TweenScale>();
		ts.PlayForward();
		ts.enabled = true;
		TweenAlpha ta = trnfPanel.GetComponent<TweenAlpha>();
		ta.PlayForward();
		ta.enabled = true;
		
		// The NoItem placeholder shows only when the cached notice list is empty.
		if( m_guildVO.NotiList.Count == 0 )
		{
			trnfPanel.Find( "Bg/Sprite/Notice/NoItem" ).gameObject.SetActive( true );
		}
		else
		{
			trnfPanel.Find( "Bg/Sprite/Notice/NoItem" ).gameObject.SetActive( false );
		}
		
		Transform trnfChatList = trnfPanel.Find( "Bg/Sprite/Notice/Scroll View/Grid" );
		
		UIGrid uigStatus = trnfChatList.GetComponent<UIGrid>();
		
		int nTrnfChldCnt = trnfChatList.childCount;
		
		// Uses the same reuse, create and trim pattern as the building list, but with no filter,
		// so i indexes children directly. No click handler is attached.
		for( int i=0; i<m_guildVO.NotiList.Count; i++ )
		{
			Transform trnfItem = null;
			
			if( i < nTrnfChldCnt )
			{
				trnfItem = trnfChatList.GetChild( i );
			}
			else
			{
				trnfItem = Instantiate( m_trnfNotiItemPrf, trnfChatList.position, Quaternion.identity ) as Transform;
				trnfItem.parent = trnfChatList;
				trnfItem.localScale = new Vector3( 1f, 1f, 1f );
			}
			
			trnfItem.name = "NOTICE:" + i.ToString( "0#" );
			
			trnfItem.Find( "Cnts" ).GetComponent<UILabel>().text = m_guildVO.NotiList[ i ].Contents;
			trnfItem.Find( "RegDt" ).GetComponent<UILabel>().text = string.Format( "{0}前", m_guildVO.NotiList[ i ].RegDate );
			// The per-row button is always hidden in this view.
			trnfItem.Find( "Button" ).gameObject.SetActive( false );
		}
		
		if( nTrnfChldCnt > m_guildVO.NotiList.Count )
		{
			for( int i = 0, nDeleteAmt = nTrnfChldCnt - m_guildVO.NotiList.Count; i < nDeleteAmt; i++ )
			{
				Transform trnfDelete = trnfChatList.GetChild( nTrnfChldCnt - ( i + 1 ) );
				
				DestroyImmediate( trnfDelete.gameObject );
			}
		}
		
		uigStatus.Reposition();
	}
	
	public void CloseGuildNotice()
	{
		m_nScene = ( int )EGuild.GUILD_MAIN;
		
		Transform trnfPanel = m_trnfRoot.Find( "PanelNotice" );
		
		TweenScale ts = trnfPanel.GetComponent<TweenScale>();
		ts.PlayReverse();
		ts.enabled = true;
		TweenAlpha ta = trnfPanel.GetComponent<TweenAlpha>();
		ta.PlayReverse();
		ta.enabled = true;
		
		StartCoroutine( "StartClosePanel", trnfPanel );
	}

	////////////////////////////////////////////////// Guild Building Information

	public void OpenBuildingInfo()
	{
		m_nScene = ( int )EGuild.GUILD_BD_INFO;

		// Parses the code from the clicked row name: "BD:03:7" splits to three parts and yields 7.
		// This works only while UIEventTrigger.current is the clicked row. Unlike
		// OpenBuildingInfoByBdCd, it applies no grade check.
		m_nBdCd = int.Parse( UIEventTrigger.current.name.Split( new char[]{':'} )[ 2 ] );

		CGameProxy.Instance.GetGuildBdActInfo( m_guildVO.GuildCode, m_nBdCd );
	}

	public void OpenBuildingInfoByBdCd( int nBdCd )
	{
		// The direct entry point applies the same grade limit as the notice panel.
		if( m_nGrd > ( int )EUnion.GUILD_SUBOFFICE )
		{
			return;
		}

		m_nScene = ( int )EGuild.GUILD_BD_INFO;
		
		m_nBdCd = nBdCd;
		
		CGameProxy.Instance.GetGuildBdActInfo( m_guildVO.GuildCode, m_nBdCd );
	}

	private void GetGuildBdActInfoFinishHandler( string[] sArr )
	{
		// The shop building gets its own panel and scene, and sets m_bShop. Every other building
		// shares PanelBdInfo. Widgets are filled before the panel is activated.
		if( m_nBdCd == ( int )EGuild.BD_SHOP )
		{
			m_bShop = true;
			m_nScene = ( int )EGuild.GUILD_SHOP_INFO;
			
			DisplayBuildingInfo( m_nBdCd, sArr );
			m_trnfRoot.Find( "PanelShopInfo" ).gameObject.SetActive( true );
			
			TweenScale ts = m_trnfPnlShopSprt.parent.GetComponent<TweenScale>();
			ts.PlayForward();
			ts.enabled = true;
			TweenAlpha ta = m_trnfPnlShopSprt.parent.GetComponent<TweenAlpha>();
			ta.PlayForward();
			ta.enabled = true;
		}
		else
		{
			DisplayBuildingInfo( m_nBdCd, sArr );
			m_trnfRoot.Find( "PanelBdInfo" ).gameObject.SetActive( true );
			
			TweenScale ts = m_trnfPnlInfoSprt.parent.GetComponent<TweenScale>();
			ts.PlayForward();
			ts.enabled = true;
			TweenAlpha ta = m_trnfPnlInfoSprt.parent.GetComponent<TweenAlpha>();
			ta.PlayForward();
			ta.enabled = true;
		}
	}
	
	public void CloseBuildingInfo()
	{
		// Returns to the list scene only if the building list panel is still open underneath. Only
		// PanelBdInfo is closed here, never the shop panel.
		if( m_trnfRoot.Find( "PanelBuilding" ).gameObject.activeSelf )
		{
			m_nScene = ( int )EGuild.GUILD_BD_LIST;
		}
		else
		{
			m_nScene = ( int )EGuild.GUILD_MAIN;
		}
		
		Transform trnfPanel = m_trnfRoot.Find("PanelBdInfo");
		
		TweenScale ts = trnfPanel.GetComponent<TweenScale>();
		ts.PlayReverse();
		ts.enabled = true;
		TweenAlpha ta = trnfPanel.GetComponent<TweenAlpha>();
		ta.PlayReverse();
		ta.enabled = true;
		
		StartCoroutine( "StartClosePanel", trnfPanel );
	}
	
	private void DisplayBuildingInfo( int nBdCd, string[] sArr )
	{
		// Reads the building from the cache refreshed by the list and by the upgrade and
		// activation handlers.
		CGuildBdVO bdVo = m_guildVO.GetGuildBdInfo( nBdCd );
		
		Transform trnfSprt = m_trnfPnlInfoSprt;
		if( nBdCd == ( int )EGuild.BD_SHOP )
		{
			// For the shop, the detail widgets live under TapPanel1 and the title sits on the shop
			// root. All following Find calls then use trnfSprt.
			trnfSprt = m_trnfPnlShopSprt.Find( "TapPanel1" );
			m_trnfPnlShopSprt.Find( "Title/Label" ).GetComponent<UILabel>().text = string.Format( "Lv{0}", bdVo.Level ) + " " + bdVo.BuildingName;
		}
		else
		{
			m_trnfPnlInfoSprt.Find( "Title/Label" ).GetComponent<UILabel>().text = string.Format( "Lv{0}", bdVo.Level ) + " " + bdVo.BuildingName;
		}
		
		UISprite uisBg = trnfSprt.Find( "BgImg" ).GetComponent<UISprite>();
		
		string szAtlasNm = string.Format( "UIGuildBd{0}", bdVo.Building.ToString( "0#" ) );
		if( bdVo.Building == 0 )
			szAtlasNm = "UIGuildBd";
		
		uisBg.atlas = m_bdlBd.Load( szAtlasNm, typeof( UIAtlas ) ) as UIAtlas;
		uisBg.spriteName = string.Format( "{0}_bd_{1}_{2}", bdVo.Building.ToString( "00" ), bdVo.BuildingCode, bdVo.Level );

		trnfSprt.Find( "FuncBg/Ico" ).GetComponent<UISprite>().spriteName = "ico_bd_" + bdVo.BuildingCode;
		trnfSprt.Find( "FuncBg/Label" ).GetComponent<UILabel>().text = bdVo.BuildingFunc;
		
		// Below max level, only grades at or above GUILD_MASTER see the upgrade block. ReqLvl
		// appears only when a guild level requirement exists. ReqPoint is shown with "#,##0", so
		// 12500 reads "12,500".
		if( bdVo.MaxLevel > bdVo.Level )
		{
			if( m_nGrd > ( int )EUnion.GUILD_MASTER )
			{
				trnfSprt.Find( "MaxLvl" ).gameObject.SetActive( false );
				trnfSprt.Find( "ReqLvl" ).gameObject.SetActive( false );
				trnfSprt.Find( "ButtonUpg" ).gameObject.SetActive( false );
			}
			else
			{
				trnfSprt.Find( "MaxLvl" ).gameObject.SetActive( false );
				if( bdVo.ReqLevel == 0 )
				{
					trnfSprt.Find( "ReqLvl" ).gameObject.SetActive( false );
				}
				else
				{
					trnfSprt.Find( "ReqLvl" ).gameObject.SetActive( true );
					trnfSprt.Find( "ReqLvl" ).GetComponent<UILabel>().text = string.Format( "必要ギルドLv{0}", bdVo.ReqLevel );
				}
				trnfSprt.Find( "ButtonUpg" ).gameObject.SetActive( true );
				trnfSprt.Find( "ButtonUpg/Label" ).GetComponent<UILabel>().text = string.Format( "x{0}\nアップグレード", bdVo.ReqPoint.ToString( "#,##0" ) );
			}
		}
		else
		{
			// At max level, only the MaxLvl marker stays visible.
			trnfSprt.Find( "ReqLvl" ).gameObject.SetActive( false );
			trnfSprt.Find( "ButtonUpg" ).gameObject.SetActive( false );
			trnfSprt.Find( "MaxLvl" ).gameObject.SetActive( true );
		}

		trnfSprt.Find( "Des" ).GetComponent<UILabel>().text = bdVo.Description;
		
		// Effect activation exists only for the town hall and market; every other building shows
		// NoAct.
		if( bdVo.BuildingCode != ( int )EGuild.BD_TOWNHALL && bdVo.BuildingCode != ( int )EGuild.BD_MARKET )
		{
			trnfSprt.Find( "ActUser" ).gameObject.SetActive( false );
			trnfSprt.Find( "ButtonActDia" ).gameObject.SetActive( false );
			trnfSprt.Find( "ButtonActPt" ).gameObject.SetActive( false );
			trnfSprt.Find( "NoAct" ).gameObject.SetActive( true );
		}
		else
		{
			if( bdVo.ExpiredDate != string.Empty )
			{
				trnfSprt.Find( "ActUser" ).gameObject.SetActive( true );
				trnfSprt.Find( "ButtonActDia" ).gameObject.SetActive( false );
				trnfSprt.Find( "ButtonActPt" ).gameObject.SetActive( false );
				trnfSprt.Find( "NoAct" ).gameObject.SetActive( false );
				
				// sArr holds the activating user: [1] level, [2] name, [3] profile image URL. When
				// sArr is null, ActUser is shown but its labels keep whatever they held before.
				if( sArr != null )
				{
					Transform trnfSprt2 = trnfSprt.Find( "ActUser" );
					
					trnfSprt2.Find( "Nm" ).GetComponent<UILabel>().text = string.Format( "Lv{0}", sArr[ 1 ] ) + " " + sArr[ 2 ];
					
					trnfSprt2.Find( "Timer/Label" ).GetComponent<UILabel>().text = string.Format( "残り{0}", bdVo.ExpiredDate );
					
					string szProfImageUrl = sArr[ 3 ];
					
					// An empty URL or the literal text "null" falls back to the default profile
					// sprite instead of loading a texture.
					if( szProfImageUrl == string.Empty || szProfImageUrl == "null" )
					{
						trnfSprt2.Find( "Prof/Img" ).gameObject.SetActive( true );
						trnfSprt2.Find( "Prof/Texture" ).gameObject.SetActive( false );
					}
					else
					{
						trnfSprt2.Find( "Prof/Img" ).gameObject.SetActive( false );
						
						trnfSprt2.Find( "Prof/Texture" ).gameObject.SetActive( true );
						
						StartCoroutine( LoadImage( trnfSprt2.Find( "Prof/Texture" ).GetComponent<UITexture>(), szProfImageUrl ) );
					}
				}
			}
			else
			{
				trnfSprt.Find( "ActUser" ).gameObject.SetActive( false );
				trnfSprt.Find( "NoAct" ).gameObject.SetActive( false );
				
				// A master gets both activation buttons, with the diamond button shifted left by a
				// relative offset of -0.21 to make room. Other members get only the diamond
				// button, centered at offset 0.
				if( m_nGrd == ( int )EUnion.GUILD_MASTER )
				{
					trnfSprt.Find( "ButtonActDia" ).gameObject.SetActive( true );
					trnfSprt.Find( "ButtonActDia" ).GetComponent<UIAnchor>().relativeOffset = new Vector2( -0.21f, 0f );
					trnfSprt.Find( "ButtonActDia/Label" ).GetComponent<UILabel>().text = string.Format( "x{0}\n効果適用", bdVo.ActDia );
					
					trnfSprt.Find( "ButtonActPt" ).gameObject.SetActive( true );
					trnfSprt.Find( "ButtonActPt/Label" ).GetComponent<UILabel>().text = string.Format( "x{0}\n効果適用", bdVo.ActPoint );
				}
				else
				{
					trnfSprt.Find( "ButtonActDia" ).gameObject.SetActive( true );
					trnfSprt.Find( "ButtonActDia" ).GetComponent<UIAnchor>().relativeOffset = new Vector2( 0f, 0f );
					trnfSprt.Find( "ButtonActDia/Label" ).GetComponent<UILabel>().text = string.Format( "x{0}\n効果適用", bdVo.ActDia );
					trnfSprt.Find( "ButtonActPt" ).gameObject.SetActive( false );
				}
			}
		}
	}
	
	public void UpgradeGuildBd()
	{
		// Only the guild master can upgrade. The point and level checks below run on the client
		// before any request is sent.
		if( m_nGrd != ( int )EUnion.GUILD_MASTER )
		{
			return;
		}
		
		CGuildBdVO bdVO = m_guildVO.GetGuildBdInfo( m_nBdCd );
		if( bdVO == null )
			return;

		if( m_guildVO.Point < bdVO.ReqPoint )
		{
			Alert( "ギルドポイントが不足しています。" );
			return;
		}

		if( bdVO.ReqLevel > m_guildVO.Level )
		{
			Alert( "ギルドレベルが不足しているため\nアップグレードができません。" );
			return;
		}
		
		// The indicator is hidden again by UpgradeGuildBdFinishHandler, whatever the result.
		m_trnfIndc.gameObject.SetActive( true );
		
		CGameProxy.Instance.UpgradeGuildBd( m_guildVO.GuildCode, m_nBdCd );
	}
	
	private void UpgradeGuildBdFinishHandler( int nRetVal, CGuildVO gVO, CGuildBdVO bdVO, string[] sArr )
	{
		// Only SUCCESS changes anything. Any other result just hides the indicator, with no alert.
		switch( nRetVal )
		{
			case ( int )RESPONSE.SUCCESS :
				
				PlaySound( ( int )ESoundId.UPGRADE );
				
				Transform trnf = m_trnfRoot.Find( "PanelBdInfo" );
				if( bdVO.BuildingCode == ( int )EGuild.BD_SHOP )
					trnf = m_trnfRoot.Find( "PanelShopInfo" );
				
				// The upgrade effect is parented to whichever info panel is open, at a fixed scale
				// and position, and destroyed after 2 seconds.
				Transform trnfUpgEf = Instantiate( m_trnfUpgEffPrf, trnf.position, Quaternion.identity ) as Transform;
				trnfUpgEf.parent = trnf;
				trnfUpgEf.localScale = new Vector3( 630, 630, 0 );
				trnfUpgEf.localPosition = new Vector3( 12, 204, 0 );
				
				Destroy( trnfUpgEf.gameObject, 2f );
				
				// Guild data is merged first, then the cached building entry is updated in place.
				// This way both the detail view and the list redraw from the new values.
				m_guildVO.Update( gVO );
				
				CGuildBdVO bdVo = m_guildVO.GetGuildBdInfo( bdVO.BuildingCode );
				
				bdVo.Update( bdVO );
				
				DisplayBuildingInfo( bdVO.BuildingCode, sArr );
				
				// Reuses the list handler with the cached list to rebuild the grid rows. That
				// handler also hides the indicator.
				GetGuildBdListFinishHandler( m_guildVO.BdList );

				Transform trnfButton = m_trnfPnlGuild.Find( "Button" );
				
				Transform trnfBg = m_trnfPnlGuild.Find( "GuildInfo/Bg" );
				
				// Refreshes the guild header so the new level and the reduced points show right
				// away.
				trnfBg.Find( "GuildName/Label" ).GetComponent<UILabel>().text = string.Format( "Lv{0} ", m_guildVO.Level ) + m_guildVO.GuildName;
				
				trnfBg.Find( "Member/Sprite/Label" ).GetComponent<UILabel>().text = m_guildVO.GuildMemberFormat;
				
				trnfBg.Find( "Point/Sprite/Label" ).GetComponent<UILabel>().text = m_guildVO.Point.ToString( "#,##0" );

				DisplayGuildCastle();
				
				break;
		}
		
		m_trnfIndc.gameObject.SetActive( false );
	}
	
	public void ActivateGuildBd()
	{
		CGuildBdVO bdVO = m_guildVO.GetGuildBdInfo( m_nBdCd );
		if( bdVO == null )
			return;
		// A non-empty ExpiredDate means the effect is already running, so nothing is sent.
		if (bdVO.ExpiredDate != string.Empty)
			return;
		
		// The button name picks the payment: "ButtonActPt" pays with guild points ("P"), and any
		// other button pays with diamonds ("D").
		string szMthd = "D";
		if( UIButton.current.name == "ButtonActPt" )
			szMthd = "P";
		
		if( szMthd == "P" )
		{
			// Only the master may pay with guild points, matching the button layout in
			// DisplayBuildingInfo. Diamonds are checked against the player's own balance.
			if( m_nGrd != ( int )EUnion.GUILD_MASTER )
			{
				return;
			}
			
			if( bdVO.ActPoint > m_guildVO.Point )
			{
				Alert( "ギルドポイントが不足しています。" );
				return;
			}
		}
		else if( bdVO.ActDia > CGameProxy.Instance.Diamond )
		{
			Alert( "ダイヤが不足しています。" );
			return;
		}
		
		m_trnfIndc.gameObject.SetActive( true );
		
		CGameProxy.Instance.ActivateGuildBd( m_guildVO.GuildCode, m_nBdCd, szMthd );
	}
	
	private void ActivateGuildBdFinishHandler( int nRetVal, CGuildVO gVO, CGuildBdVO bdVO, string[] sArr )
	{
		// The returned data is applied before nRetVal is checked, so the detail view, list and
		// castle refresh even on failure codes.
		m_guildVO.Update( gVO );
		
		CGuildBdVO bdVo = m_guildVO.GetGuildBdInfo( bdVO.BuildingCode );
		
		bdVo.Update( bdVO );
		
		DisplayBuildingInfo( bdVO.BuildingCode, sArr );
		
		GetGuildBdListFinishHandler( m_guildVO.BdList );
		
		DisplayGuildCastle();
		
		switch( nRetVal )
		{
			case ( int )RESPONSE.SUCCESS :
				
				PlaySound( ( int )ESoundId.ACTIVATE );

				Transform trnfButton = m_trnfPnlGuild.Find( "Button" );

				Transform trnfBg = m_trnfPnlGuild.Find( "GuildInfo/Bg" );

				trnfBg.Find( "GuildName/Label" ).GetComponent<UILabel>().text = string.Format( "Lv{0} ", m_guildVO.Level ) + m_guildVO.GuildName;
				
				trnfBg.Find( "Member/Sprite/Label" ).GetComponent<UILabel>().text = m_guildVO.GuildMemberFormat;
				
				trnfBg.Find( "Point/Sprite/Label" ).GetComponent<UILabel>().text = m_guildVO.Point.ToString( "#,##0" );
				
				Alert( "施設効果適用を開始しました。" );
				
				break;
			// These four codes share one message saying the activation conditions are not met.
			case ( int )EGuild.UK_GUILD_TOWNHALL :
			case ( int )EGuild.UK_GUILD_MARKET :
			case ( int )EGuild.NO_APPLIABLE_USER :
			case ( int )EGuild.UK_GUILD_USER :
				
				Alert( "効果適用条件に合いません。" );
				
				break;
			case ( int )EGuild.LACK_GUILD_POINT :
				
				Alert( "ギルドポイントが不足しています。" );
				
				break;
			case ( int )EGuild.ALREADY_ACTIVATED :
				
				Alert( "効果適用中です。" );
				
				break;
			// Any unlisted code, including unknown server errors, gets the generic retry message.
			default :
				
				Alert( "エラーが発生しました。\n暫くしてからお試しください。" );
				
				break;
		}
		
		m_trnfIndc.gameObject.SetActive( false );
	}

	public void GoGuildBattle()
	{
		m_nScene = ( int )EGuild.GUILD_BATTLE_SEL;

		Transform trnfPanel = m_trnfRoot.Find( "PanelBattleSelect" );

		TweenScale ts = trnfPanel.GetComponent<TweenScale>();
		// While the scale tween is still enabled, a second tap is ignored. m_nScene has already
		// been set by then.
		if( ts.enabled == true )
			return;

		trnfPanel.gameObject.SetActive( true );
		
		ts.PlayForward();
		ts.enabled = true;
		TweenAlpha ta = trnfPanel.GetComponent<TweenAlpha>();
		ta.PlayForward();
		ta.enabled = true;
	}

	public void CloseBattleSelect()
	{
		// Unlike the other close methods, this one leaves m_nScene unchanged.
		Transform trnfPanel = m_trnfRoot.Find( "PanelBattleSelect" );

		TweenScale ts = trnfPanel.GetComponent<TweenScale>();
		ts.PlayReverse();
		ts.enabled = true;
		TweenAlpha ta = trnfPanel.GetComponent<TweenAlpha>();
		ta.PlayReverse();
		ta.enabled = true;
		
		StartCoroutine( "StartClosePanel", trnfPanel );
	}

	////////////////////////////////////////////////// Guild Battle

	public void OpenGuildBtl()
	{
		m_nScene = ( int )EGuild.GUILD_BATTLE;

		// Caches the battle panel. SelectTabByIndex reads m_trnfGB, so OpenGuildBtl must run
		// before any tab is selected.
		m_trnfGB = m_trnfRoot.Find( "PanelGuildBattle" );

		m_trnfGB.gameObject.SetActive( true );
		
		TweenScale ts = m_trnfGB.GetComponent<TweenScale>();
		ts.PlayForward();
		ts.enabled = true;
		TweenAlpha ta = m_trnfGB.GetComponent<TweenAlpha>();
		ta.PlayForward();
		ta.enabled = true;

		// Stores the guild code on the proxy before requesting the battle info.
		CGameProxy.Instance.GCd = m_guildVO.GuildCode;
		
		CGameProxy.Instance.GetGuildBtlInfo( m_guildVO.GuildCode );
	}
	
	public void SelectTab()
	{
		// Takes the tab number from the last character of the button name, so "Tab3" gives index
		// 2. Only single-digit suffixes work.
		int nIdx = int.Parse( UIButton.current.name.Substring( UIButton.current.name.Length - 1 ) ) - 1;

		SelectTabByIndex( nIdx );
	}
	
	public void SelectTabByIndex( int nIdx )
	{
		Transform trnfTab = m_trnfGB.Find( "Bg/Sprite" );

		// While the indicator is visible, a request is in flight, so tab switches are ignored.
		if( m_trnfIndc.gameObject.activeInHierarchy == true )
			return;

		m_trnfIndc.gameObject.SetActive( true );

		switch( nIdx )
		{
			// Tabs 0 and 1 only hide the other tab sprites, while tabs 2 and 3 also activate their
			// own. An index outside 0 to 3 sends nothing and leaves the indicator on.
			case 0 :
				trnfTab.Find( "TabSprite2" ).gameObject.SetActive( false );
				trnfTab.Find( "TabSprite3" ).gameObject.SetActive( false );
				trnfTab.Find( "TabSprite4" ).gameObject.SetActive( false );

				CGameProxy.Instance.GetGuildBtlInfo( m_guildVO.GuildCode );
				break;
			case 1 :
				trnfTab.Find( "TabSprite1" ).gameObject.SetActive( false );
				trnfTab.Find( "TabSprite3" ).gameObject.SetActive( false );
				trnfTab.Find( "TabSprite4" ).gameObject.SetActive( false );

				// The hero list tab passes a fixed argument of 1 to the PvP hero request.
				CGameProxy.Instance.GetPvpHeroList( 1 );
				break;
			case 2 :
				trnfTab.Find( "TabSprite1" ).gameObject.SetActive( false );
				trnfTab.Find( "TabSprite2" ).gameObject.SetActive( false );
				trnfTab.Find( "TabSprite3" ).gameObject.SetActive( true );
				trnfTab.Find( "TabSprite4" ).gameObject.SetActive( false );
				
				CGameProxy.Instance.GetGuildBtlRank30( m_guildVO.GuildCode );
				break;
			case 3 :
				trnfTab.Find( "TabSprite1" ).gameObject.SetActive( false );
				trnfTab.Find( "TabSprite2" ).gameObject.SetActive( false );
				trnfTab.Find( "TabSprite3" ).gameObject.SetActive( false );
				trnfTab.Find( "TabSprite4" ).gameObject.SetActive( true );
				
				// The last tab loads the guild's member contribution list.
				CGameProxy.Instance.GetGuildBtlAcntCntrbList( m_guildVO.GuildCode );
				break;
		}
	}
}
