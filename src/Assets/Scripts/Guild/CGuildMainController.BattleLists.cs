/*
 * Fills the guild battle screen under m_trnfGB from data already fetched: the three-slot team from
 * CGameProxy.Instance.GuildBattleDeck, summary labels and two building panels, a hero picker grid,
 * and scrolling reward and member contribution lists. Each handler reads its input once and writes
 * labels, sprites and child items directly, and most then hide m_trnfIndc. The team redraw with
 * its per-slot percentage appears in three handlers and the hero grid build in two, so a change to
 * one copy needs the same change in the others. List handlers reuse existing grid children,
 * instantiate a prefab for extra rows, and destroy surplus children before calling Reposition. The
 * fields m_heroList, m_btlEquipHero, m_nTeamGP and m_nPartCnt are written here.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
public partial class CGuildMainController : MonoBehaviour
{
	/// <summary>
	/// Expects list[0] with a count at [0] and points at [1], list[1][0] a rank, list[2][0] the
	/// divisor for the percentage, list[3] a row for the lower labels (empty [0] meaning none) and
	/// list[4][0] a zero-based position. If list[0][0] is empty, every summary label shows "--" and
	/// no other row is read.
	/// </summary>
	void GetGuildBtlInfoFinishHandler( List<string[]> list , int nRank )
	{
		Transform tfBd = m_trnfGB.Find( "Bg/Sprite" );
		Transform tfGC = tfBd.Find( "TabSprite1" );
		tfBd.Find( "TabSprite1" ).gameObject.SetActive( true );
		for(int i = 0;i < 3;++i)
		{
			// An empty deck slot shows its EmptyHero placeholder and hides the Hero object; a
			// filled slot does the reverse and gets a percentage.
			if( CGameProxy.Instance.GuildBattleDeck[i] == null )
			{
				tfBd.Find( "Team/EmptyHero" + (i+1) ).gameObject.SetActive( true );
				tfBd.Find( "Team/Hero" + (i+1) ).gameObject.SetActive( false );
			}
			else
			{
				tfBd.Find( "Team/EmptyHero" + (i+1) ).gameObject.SetActive( false );
				Transform tfTarget = tfBd.Find( "Team/Hero" + (i+1) );
				DisplayHero( tfTarget.Find("Charc") , CGameProxy.Instance.GuildBattleDeck[i] , false );
				tfTarget.gameObject.SetActive( true );
				int nPer = 0;
				// Checks the other two slots, (i+1)%3 and (i+2)%3, adding 5 for a matching
				// AttributeType and 10 when the other's type equals (own+4)%5. Example: slot types
				// 2, 2, 1 give slot 0 5 for slot 1 and 10 for slot 2, since (2+4)%5 is 1, so 15%.
				// The most any slot can get is 20%.
				for(int j = 0;j < 2;++j )
				{
					int nTargetIndx = (i + j + 1)%3;
					if( CGameProxy.Instance.GuildBattleDeck[nTargetIndx] != null )
					{
						if( CGameProxy.Instance.GuildBattleDeck[i].AttributeType == CGameProxy.Instance.GuildBattleDeck[nTargetIndx].AttributeType )
						{
							nPer += 5;
						}
						else if( (CGameProxy.Instance.GuildBattleDeck[i].AttributeType + 4)%5 == CGameProxy.Instance.GuildBattleDeck[nTargetIndx].AttributeType )
						{
							nPer += 10;
						}
					}
				}
				// AttributeColor is used as the format string, so the percentage such as "15%" is
				// inserted at its {0} placeholder.
				tfTarget.Find( "Frame/Per" ).GetComponent<UILabel>().text = string.Format(CGameProxy.Instance.GuildBattleDeck[i].AttributeColor,nPer+"%");
				// Clicking a filled slot calls RemoveGuildBtlHero.
				EventDelegate.Add(tfTarget.GetComponent<UIEventTrigger>().onClick, RemoveGuildBtlHero);
			}
		}
		if( list[0][0] != string.Empty )
		{
			tfGC.Find("LabelLarge1").GetComponent<UILabel>().text = string.Format("{0}点",list[0][1]);
			// int.Parse throws if the field is not a whole number, so the server row must hold
			// digits here.
			m_nTeamGP = int.Parse(list[0][1]);
			tfGC.Find("LabelLarge2").GetComponent<UILabel>().text = string.Format("{0}回",list[0][0]);
			tfGC.Find("LabelLarge3").GetComponent<UILabel>().text = string.Format("{0}位",list[1][0]);
			// With no list[3] entry, the lower labels show "--", the counter shows "5 / 5", and
			// m_nPartCnt keeps its previous value.
			if( list[3][0] == string.Empty )
			{
				tfGC.Find("LabelLarge4").GetComponent<UILabel>().text = string.Format("{0}点","--");
				tfGC.Find("LabelLarge5").GetComponent<UILabel>().text = string.Format("{0}回","--");
				tfGC.Find("LabelLarge7").GetComponent<UILabel>().text = string.Format("{0}回","--");
				tfGC.Find("LabelLarge8").GetComponent<UILabel>().text = string.Format("{0}回","--");
				tfGC.Find("Sprite/LabelLarge1").GetComponent<UILabel>().text = "5 / 5";
			}
			else
			{
				tfGC.Find("LabelLarge4").GetComponent<UILabel>().text = string.Format("{0}点",list[3][4]);
				tfGC.Find("LabelLarge5").GetComponent<UILabel>().text = string.Format("{0}回",list[3][5]);
				tfGC.Find("LabelLarge7").GetComponent<UILabel>().text = string.Format("{0}回",list[3][6]);
				tfGC.Find("LabelLarge8").GetComponent<UILabel>().text = string.Format("{0}回",list[3][0]);
				tfGC.Find("Sprite/LabelLarge1").GetComponent<UILabel>().text = list[3][1] + " / 5";
				m_nPartCnt = int.Parse(list[3][1]);
				// A negative count is shown as "0 / 5" and stored as 0, so m_nPartCnt is never
				// negative after this branch.
				if( int.Parse( list[3][1] ) < 0 )
				{
					tfGC.Find("Sprite/LabelLarge1").GetComponent<UILabel>().text = "0 / 5";
					m_nPartCnt = 0;
				}
			}
			// Example: rank 3 out of 40 gives 3/40*100 = 7.5, shown as "(7.5%)" by the "#.#"
			// format. Because the division is in float, a divisor of 0 gives infinity or NaN
			// instead of throwing.
			float fPer = (float)( int.Parse(list[1][0])) / (float)(int.Parse(list[2][0]))*100;
			tfGC.Find("LabelLarge6").GetComponent<UILabel>().text = "(" + fPer.ToString("#.#") + "%)";
			// list[4][0] is zero-based, so 0 is shown as "1位".
			tfGC.Find("LabelLarge9").GetComponent<UILabel>().text= string.Format("{0}位",(int.Parse(list[4][0])+1));
		}
		else
		{
			tfGC.Find("LabelLarge1").GetComponent<UILabel>().text = string.Format("{0}点","--");
			tfGC.Find("LabelLarge2").GetComponent<UILabel>().text = string.Format("{0}回","--");
			tfGC.Find("LabelLarge3").GetComponent<UILabel>().text = string.Format("{0}位","--");
			tfGC.Find("LabelLarge4").GetComponent<UILabel>().text = string.Format("{0}点","--");
			tfGC.Find("LabelLarge5").GetComponent<UILabel>().text = string.Format("{0}回","--");
			tfGC.Find("LabelLarge6").GetComponent<UILabel>().text = "(--%)";
			tfGC.Find("LabelLarge7").GetComponent<UILabel>().text = string.Format("{0}回","--");
			tfGC.Find("LabelLarge8").GetComponent<UILabel>().text = string.Format("{0}回","--");
			tfGC.Find("LabelLarge9").GetComponent<UILabel>().text = string.Format("{0}位","--");
			tfGC.Find("Sprite/LabelLarge1").GetComponent<UILabel>().text = "5 / 5";
		}
		Transform Psv1 = tfGC.Find("PassiveItem/Passive1");
		UISprite sprBd  = Psv1.Find("BdSprite").GetComponent<UISprite>();
		// The two passive panels are filled the same way from GetGuildBdInfo(6) and
		// GetGuildBdInfo(7).
		CGuildBdVO Gv1 = m_guildVO.GetGuildBdInfo(6);
		Psv1.Find("BdLv").GetComponent<UILabel>().text = string.Format("Lv{0}",Gv1.Level) +" "+Gv1.BuildingName;
		Psv1.Find("Label").GetComponent<UILabel>().text = Gv1.BuildingFunc;
		// The "0#" format pads to two digits, so Building 5 loads atlas "UIGuildBd05"; Building 0
		// uses the plain "UIGuildBd" atlas instead.
		string strBd = string.Format( "UIGuildBd{0}" , Gv1.Building.ToString("0#") );
		if( Gv1.Building == 0 )
			strBd = "UIGuildBd";
		sprBd.atlas = m_bdlBd.Load( strBd , typeof( UIAtlas ) ) as UIAtlas;
		// Example: Building 5, code c, level 3 gives sprite "05_bd_c_3".
		sprBd.spriteName = string.Format("{0}_bd_{1}_{2}",Gv1.Building.ToString("00"),Gv1.BuildingCode,Gv1.Level);

		Psv1 = tfGC.Find("PassiveItem/Passive2");
		sprBd  = Psv1.Find("BdSprite").GetComponent<UISprite>();
		Gv1 = m_guildVO.GetGuildBdInfo(7);
		Psv1.Find("BdLv").GetComponent<UILabel>().text = string.Format("Lv{0}",Gv1.Level) +" "+Gv1.BuildingName;
		Psv1.Find("Label").GetComponent<UILabel>().text = Gv1.BuildingFunc;
		strBd = string.Format( "UIGuildBd{0}" , Gv1.Building.ToString("0#") );
		if( Gv1.Building == 0 )
			strBd = "UIGuildBd";
		sprBd.atlas = m_bdlBd.Load( strBd , typeof( UIAtlas ) ) as UIAtlas;
		sprBd.spriteName = string.Format("{0}_bd_{1}_{2}",Gv1.Building.ToString("00"),Gv1.BuildingCode,Gv1.Level);

		m_trnfIndc.gameObject.SetActive( false );
	}
	void GetPvpHeroListFinishHandler( List<CHeroVO> list )
	{
		// m_heroList holds the same list object that is sorted next, so it sees the sorted order.
		m_heroList = list;
		Transform tfBd = m_trnfGB.Find("Bg/Sprite/TabSprite2");
		tfBd.gameObject.SetActive( true );
		Transform tfGrid =  m_trnfGB.Find("Bg/Sprite/TabSprite2/Panel/Grid");
		UIReuseGrid uiGrid = tfGrid.GetComponent<UIReuseGrid>( );
		uiGrid.m_CellType = typeof( PvPCell );
		// Negating CompareTo sorts by CampareGrade in descending order, highest first.
		list.Sort( delegate(CHeroVO x, CHeroVO y) { return -1*x.CampareGrade.CompareTo(y.CampareGrade); } );
		// The grid is initialised only once; later calls clear its existing cells before new ones
		// are added.
		if( !uiGrid.IsInit() )
			uiGrid.InitData( null );
		if( tfGrid.childCount != 0 )
			uiGrid.ClearItem( false );

		int cnt = list.Count;
		for(int i = 0;i < cnt;++i)
		{
			// Index is the hero's position in the sorted list, and it stays so even when earlier
			// cells are removed for deck heroes.
			PvPCellData cd = new PvPCellData();
			cd.Index = i;
			cd.heroVO = list[i];
			cd.onClickHero = new EventDelegate( this , "SelectHeroHandler" );
			uiGrid.AddItem( cd , false );
			// A hero already in a deck slot (matched by HeroNo) is added and then removed from the
			// grid, and its cell data is stored in m_btlEquipHero for that slot. A slot with no
			// match keeps its earlier m_btlEquipHero entry, and a deck entry that is not a CHeroVO
			// never matches.
			for(int j = 0;j < 3;++j)
			{
				CHeroVO heroVO = CGameProxy.Instance.GuildBattleDeck[j] as CHeroVO;
				if( heroVO != null && heroVO.HeroNo == list[i].HeroNo )
				{
					m_btlEquipHero[j] = cd;
					uiGrid.RemoveItem( cd , false );
					break;
				}
			}
		}
		// Called once, after all cells have been added and removed.
		uiGrid.UpdateAllCellData();
		m_trnfIndc.gameObject.SetActive( false );
	}
	void UpdGuildBtlDeckFinishHandler()
	{
		Transform tfBd = m_trnfGB.Find("Bg/Sprite");
		for(int i = 0;i < 3;++i)
		{
			if( CGameProxy.Instance.GuildBattleDeck[i] == null )
			{
				tfBd.Find( "Team/EmptyHero" + (i+1) ).gameObject.SetActive( true );
				tfBd.Find( "Team/Hero" + (i+1) ).gameObject.SetActive( false );
			}
			else
			{
				tfBd.Find( "Team/EmptyHero" + (i+1) ).gameObject.SetActive( false );
				Transform tfTarget = tfBd.Find( "Team/Hero" + (i+1) );
				DisplayHero( tfTarget.Find("Charc") , CGameProxy.Instance.GuildBattleDeck[i] , false );
				tfTarget.gameObject.SetActive( true );
				int nPer = 0;
				for(int j = 0;j < 2;++j )
				{
					int nTargetIndx = (i + j + 1)%3;
					if( CGameProxy.Instance.GuildBattleDeck[nTargetIndx] != null )
					{
						if( CGameProxy.Instance.GuildBattleDeck[i].AttributeType == CGameProxy.Instance.GuildBattleDeck[nTargetIndx].AttributeType )
						{
							nPer += 5;
						}
						else if( (CGameProxy.Instance.GuildBattleDeck[i].AttributeType + 4)%5 == CGameProxy.Instance.GuildBattleDeck[nTargetIndx].AttributeType )
						{
							nPer += 10;
						}
					}
				}
				tfTarget.Find( "Frame/Per" ).GetComponent<UILabel>().text = string.Format(CGameProxy.Instance.GuildBattleDeck[i].AttributeColor,nPer+"%");
				EventDelegate.Add(tfTarget.GetComponent<UIEventTrigger>().onClick, RemoveGuildBtlHero);
			}
		}
		// Unlike GetPvpHeroListFinishHandler, the grid is rebuilt from
		// CGameProxy.Instance.HeroList instead of a list passed in.
		m_heroList = CGameProxy.Instance.HeroList;
		List<CHeroVO> tempList = new List<CHeroVO>();
		// tempList refers to the same list object as m_heroList, so the Sort below reorders that
		// list in place.
		tempList = m_heroList;
		Transform tfHeroBd = m_trnfGB.Find("Bg/Sprite/TabSprite2");
		tfHeroBd.gameObject.SetActive( true );
		Transform tfGrid =  m_trnfGB.Find("Bg/Sprite/TabSprite2/Panel/Grid");
		UIReuseGrid uiGrid = tfGrid.GetComponent<UIReuseGrid>( );
		uiGrid.m_CellType = typeof( PvPCell );
		tempList.Sort( delegate(CHeroVO x, CHeroVO y) { return -1*x.CampareGrade.CompareTo(y.CampareGrade); } );
		if( !uiGrid.IsInit() )
			uiGrid.InitData( null );
		if( tfGrid.childCount != 0 )
			uiGrid.ClearItem( false );

		int cnt = tempList.Count;
		for(int i = 0;i < cnt;++i)
		{
			PvPCellData cd = new PvPCellData();
			cd.Index = i;
			cd.heroVO = tempList[i];
			cd.onClickHero = new EventDelegate( this , "SelectHeroHandler" );
			uiGrid.AddItem( cd , false );
			for(int j = 0;j < 3;++j)
			{
				CHeroVO heroVO = CGameProxy.Instance.GuildBattleDeck[j] as CHeroVO;
				if( heroVO != null && heroVO.HeroNo == tempList[i].HeroNo )
				{
					m_btlEquipHero[j] = cd;
					uiGrid.RemoveItem( cd , false );
					break;
				}
			}
		}
		uiGrid.UpdateAllCellData();
	}
	void DelGuildBtlDeckFinishHandler()
	{
		// Switches to tab index 1 and checks TabButton2 so the toggle matches, then redraws the
		// three team slots; the hero grid is left as is.
		SelectTabByIndex(1);
		Transform tfTab = m_trnfGB.Find("Bg/Sprite");
		tfTab.Find("TabButton2").GetComponent<UIToggle>().value = true;
		for(int i = 0;i < 3;++i)
		{
			if( CGameProxy.Instance.GuildBattleDeck[i] == null )
			{
				tfTab.Find( "Team/EmptyHero" + (i+1) ).gameObject.SetActive( true );
				tfTab.Find( "Team/Hero" + (i+1) ).gameObject.SetActive( false );
			}
			else
			{
				tfTab.Find( "Team/EmptyHero" + (i+1) ).gameObject.SetActive( false );
				Transform tfTarget = tfTab.Find( "Team/Hero" + (i+1) );
				DisplayHero( tfTarget.Find("Charc") , CGameProxy.Instance.GuildBattleDeck[i] , false );
				tfTarget.gameObject.SetActive( true );
				int nPer = 0;
				for(int j = 0;j < 2;++j )
				{
					int nTargetIndx = (i + j + 1)%3;
					if( CGameProxy.Instance.GuildBattleDeck[nTargetIndx] != null )
					{
						if( CGameProxy.Instance.GuildBattleDeck[i].AttributeType == CGameProxy.Instance.GuildBattleDeck[nTargetIndx].AttributeType )
						{
							nPer += 5;
						}
						else if( (CGameProxy.Instance.GuildBattleDeck[i].AttributeType + 4)%5 == CGameProxy.Instance.GuildBattleDeck[nTargetIndx].AttributeType )
						{
							nPer += 10;
						}
					}
				}
				tfTarget.Find( "Frame/Per" ).GetComponent<UILabel>().text = string.Format(CGameProxy.Instance.GuildBattleDeck[i].AttributeColor,nPer+"%");
				EventDelegate.Add(tfTarget.GetComponent<UIEventTrigger>().onClick, RemoveGuildBtlHero);
			}
		}
	}
	/// <summary>
	/// Each row holds a 1-based order at [0], two thresholds at [1] and [2], and the reward text at
	/// [3]. The panel is activated first, and grid children are reused before the prefab is
	/// instantiated.
	/// </summary>
	void GetGuildBtlMemRewardsListFinishHandler( List<string[]> list )
	{
		Transform tfGC = m_trnfGB.Find("PanelGuildMemReward");
		tfGC.gameObject.SetActive( true );
		Transform tfScrll = tfGC.Find("Bg/Scroll View/Grid");
		UIGrid grid = tfScrll.GetComponent<UIGrid>();
		int cnt = tfScrll.childCount;
		for(int i = 0;i < list.Count; ++i)
		{
			string[] sz = list[i];
			Transform tfItem;
			if( i < cnt )
			{
				tfItem = tfScrll.GetChild(i);
			}
			else
			{
				tfItem = Instantiate( m_trnfBtlMemRewdPrf , tfScrll.position , Quaternion.identity ) as Transform;
				tfItem.parent = tfScrll;
				tfItem.localScale = new Vector3( 1,1,1 );
			}
			// A row whose order does not equal its position i+1 writes nothing, so a reused item
			// keeps its old text and a new one keeps the prefab's.
			if( int.Parse(sz[0]) == (i + 1) )
			{
				// Equal thresholds are shown as one "点" value. Otherwise "1000" is written as
				// "1,000回達成", and any other value as, for example, "50回達成".
				if( sz[1] == sz[2] )
				{
					tfItem.Find("Ranking").GetComponent<UILabel>().text = string.Format("{0}点",sz[1]);
				}
				else if( sz[1] == "1000" )
				{
					tfItem.Find("Ranking").GetComponent<UILabel>().text = string.Format("{0}回達成","1,000");
				}
				else
				{
					tfItem.Find("Ranking").GetComponent<UILabel>().text = string.Format("{0}回達成",sz[1]);
				}
				tfItem.Find("Count").GetComponent<UILabel>().text = sz[3];
			}
		}
		// Surplus items are destroyed from the last child backwards, so the lower indices still to
		// be used stay valid. DestroyImmediate removes them at once, so Reposition lays out only
		// the remaining rows.
		if( cnt > list.Count )
		{
			int delCnt = cnt - list.Count;
			for( int i =0;i < delCnt;++i)
			{
				Transform tfDel = tfScrll.GetChild( cnt - (i+1) );
				DestroyImmediate( tfDel.gameObject );
			}
		}
		grid.Reposition();
		m_trnfIndc.gameObject.SetActive( false );
	}
	/// <summary>
	/// Same reuse, fill and trim pattern as the member reward list, but with rank labels, and it
	/// leaves the panel's active state unchanged.
	/// </summary>
	void  GetGuildBtlRewardsListFinishHandler( List<string[]> list )
	{
		Transform tfGC = m_trnfGB.Find("PanelGuildReward");
		Transform tfScrll = tfGC.Find("Bg/Scroll View/Grid");
		UIGrid grid = tfScrll.GetComponent<UIGrid>();
		int cnt = tfScrll.childCount;
		for(int i = 0;i < list.Count; ++i)
		{
			string[] sz = list[i];
			Transform tfItem;
			if( i < cnt )
			{
				tfItem = tfScrll.GetChild(i);
			}
			else
			{
				tfItem = Instantiate( m_trnfBtlRewdPrf , tfScrll.position , Quaternion.identity ) as Transform;
				tfItem.parent = tfScrll;
				tfItem.localScale = new Vector3( 1,1,1 );
			}

			if( int.Parse(sz[0]) == (i+1) )
			{
				if( sz[1] == sz[2] )
				{
					tfItem.Find("Rank").GetComponent<UILabel>().text = string.Format("{0}位",sz[1]);
				}
				else
				{
					// Differing bounds form a range such as "1位 ~ 10位".
					tfItem.Find("Rank").GetComponent<UILabel>().text = string.Format("{0}位",sz[1]) +  " ~ " + string.Format("{0}位",sz[2]);
				}
				tfItem.Find("Count").GetComponent<UILabel>().text = sz[3];
			}
		}
		if( cnt > list.Count )
		{
			int delCnt = cnt - list.Count;
			for( int i =0;i < delCnt;++i)
			{
				Transform tfDel = tfScrll.GetChild( cnt - (i+1) );
				DestroyImmediate( tfDel.gameObject );
			}
		}
		grid.Reposition();
		m_trnfIndc.gameObject.SetActive( false );
	}
	/// <summary>
	/// Every row instantiates a new prefab and nothing is reused or destroyed, so rows are added
	/// after any children the grid already has.
	/// </summary>
	void GetGuildBtlPerRewardsListFinishHandler( List<string[]> list )
	{
		Transform tfGC = m_trnfGB.Find("PanelGuildReward");
		Transform tfScrll = tfGC.Find("Bg/Scroll View/Grid");
		UIGrid grid = tfScrll.GetComponent<UIGrid>();
		int cnt = tfScrll.childCount;
		for(int i = 0;i < list.Count; ++i)
		{
			string[] sz = list[i];
			Transform tfItem;
			tfItem = Instantiate( m_trnfBtlRewdPrf , tfScrll.position , Quaternion.identity ) as Transform;
			tfItem.parent = tfScrll;
			tfItem.localScale = new Vector3( 1,1,1 );

			if( int.Parse(sz[0]) == (i+1) )
			{
				if( sz[1] == sz[2] )
				{
					tfItem.Find("Rank").GetComponent<UILabel>().text = string.Format("{0}点",sz[1]);
				}
				else
				{
					// Differing bounds form a percentage range such as "10% ~ 20%".
					tfItem.Find("Rank").GetComponent<UILabel>().text = sz[1]+"% ~ "+sz[2]+"%";
				}
				tfItem.Find("Count").GetComponent<UILabel>().text = sz[3];
			}
		}
		grid.Reposition();
		m_trnfIndc.gameObject.SetActive( false );
	}
	/// <summary>
	/// list[0] and list[1] are summary rows and member rows start at list[2], so grid item k shows
	/// list[k+2].
	/// </summary>
	void GetGuildBtlAcntCntrbListFinishHandler( List<string[]> list )
	{
		Transform tfGC = m_trnfGB.Find("Bg/Sprite/TabSprite4");
		Transform tfScrll = tfGC.Find("Panel/Grid");
		UIGrid grid = tfScrll.GetComponent<UIGrid>();
		int cnt = tfScrll.childCount;
		// Example: 7 rows give 5 member items; fewer than 2 rows give 0, so the trim below removes
		// every old child.
		int nItemCnt = Math.Max( list.Count - 2 , 0 );
		// With list[0][0] filled, the summary labels are set, and list[1] supplies labels 2 and 3
		// or "--" when its [0] is empty.
		if( list[0][0] != string.Empty )
		{
			tfGC.Find("GuildBattleRank/Label1").GetComponent<UILabel>().text = string.Format("{0}回",list[0][0]);
			if( list[1][0] == string.Empty )
			{
				tfGC.Find("GuildBattleRank/Label2").GetComponent<UILabel>().text = "--";
				tfGC.Find("GuildBattleRank/Label3").GetComponent<UILabel>().text = "--";
			}
			else
			{
				tfGC.Find("GuildBattleRank/Label2").GetComponent<UILabel>().text = string.Format("{0}回",list[1][0]);
				tfGC.Find("GuildBattleRank/Label3").GetComponent<UILabel>().text = string.Format("{0}点",list[1][4]);
			}
			for(int i = 2;i < list.Count; ++i)
			{
				string[] sz = list[i];
				Transform tfItem;
				if( i-2 < cnt )
				{
					tfItem = tfScrll.GetChild( i -2 );
				}
				else
				{
					tfItem = Instantiate( m_trnfBtlMemPrf , tfScrll.position , Quaternion.identity ) as Transform;
					tfItem.parent = tfScrll;
					tfItem.localScale = new Vector3( 1,1,1 );
				}
				// The name encodes the row index padded to five digits plus the account number,
				// for example "00002:GuildBtlRankItem:" followed by sz[0].
				tfItem.name = i.ToString("0000#") + ":GuildBtlRankItem:" + sz[0];  
				// Member rows start at i = 2, so i-1 makes the first member "1位".
				tfItem.Find("Rank").GetComponent<UILabel>().text = string.Format("{0}位",(i-1).ToString());

				string szURI = sz[3];
				// An empty URI or the literal text "null" shows the default image; otherwise
				// LoadImage runs as a coroutine to fill the texture.
				if( szURI == string.Empty || szURI == "null")
				{
					tfItem.Find("Profile/Img").gameObject.SetActive( true );
				}
				else
				{
					tfItem.Find("Profile/Img").gameObject.SetActive( false );
					tfItem.Find("Profile/Texture").gameObject.SetActive( true );
					StartCoroutine( LoadImage( tfItem.Find("Profile/Texture").GetComponent<UITexture>() , szURI ) );
				}
				tfItem.Find("Nm").GetComponent<UILabel>().text = string.Format("Lv{0} ",sz[1]) + sz[2];
				tfItem.Find("Score").GetComponent<UILabel>().text = string.Format("{0}点",sz[4]) + " / "+string.Format("{0}回",sz[5]);
				// long.Parse throws on a non-numeric account field. The row for the player's own
				// AccountNo hides the visit button.
				if( long.Parse(sz[0]) == CGameProxy.Instance.AccountNo)
				{
					tfItem.Find("Button").gameObject.SetActive( false );
				}
				else
				{
					tfItem.Find("Button").gameObject.SetActive( true );
					UIButton btn = tfItem.Find("Button").GetComponent<UIButton>();
					// Removing before adding keeps a single VisitMemberHandler subscription on
					// items that are reused across calls.
					EventDelegate.Remove( btn.onClick , VisitMemberHandler );
					EventDelegate.Add( btn.onClick , VisitMemberHandler );
				}
			}
			// Trims children beyond the member count, last first, as in the reward lists.
			if( cnt > nItemCnt )
			{
				int delCnt = cnt - nItemCnt;
				for( int i =0;i < delCnt;++i)
				{
					Transform tfDel = tfScrll.GetChild( cnt - (i+1) );
					DestroyImmediate( tfDel.gameObject );
				}
			}
			grid.Reposition();
		}
		else
		{
			// Without a summary row, the header labels show "--", and each member whose sz[4] is
			// empty shows "--" for score and rank.
			tfGC.Find("GuildBattleRank/Label1").GetComponent<UILabel>().text = "--";
			tfGC.Find("GuildBattleRank/Label2").GetComponent<UILabel>().text = "--";
			tfGC.Find("GuildBattleRank/Label3").GetComponent<UILabel>().text = "--";
			for(int i = 2;i < list.Count; ++i)
			{
				string[] sz = list[i];
				Transform tfItem;
				if( i-2 < cnt )
				{
					tfItem = tfScrll.GetChild( i -2 );
				}
				else
				{
					tfItem = Instantiate( m_trnfBtlMemPrf , tfScrll.position , Quaternion.identity ) as Transform;
					tfItem.parent = tfScrll;
					tfItem.localScale = new Vector3( 1,1,1 );
				}
				tfItem.name = i.ToString("0000#") + ":GuildBtlRankItem:" + sz[0];  
				string szURI = sz[3];
				if( szURI == string.Empty || szURI == "null")
				{
					tfItem.Find("Profile/Img").gameObject.SetActive( true );
				}
				else
				{
					tfItem.Find("Profile/Img").gameObject.SetActive( false );
					tfItem.Find("Profile/Texture").gameObject.SetActive( true );
					StartCoroutine( LoadImage( tfItem.Find("Profile/Texture").GetComponent<UITexture>() , szURI ) );
				}
				tfItem.Find("Nm").GetComponent<UILabel>().text = string.Format("Lv{0} ",sz[1]) + sz[2];
				if( sz[4] == string.Empty )
				{
					tfItem.Find("Score").GetComponent<UILabel>().text = "--";
					tfItem.Find("Rank").GetComponent<UILabel>().text = "--";
				}
				else
				{
					tfItem.Find("Score").GetComponent<UILabel>().text = string.Format("{0}点",sz[4]) + " / "+string.Format("{0}回",sz[5]);
					tfItem.Find("Rank").GetComponent<UILabel>().text = string.Format("{0}位",(i-1).ToString());
				}
				if( long.Parse(sz[0]) == CGameProxy.Instance.AccountNo)
				{
					tfItem.Find("Button").gameObject.SetActive( false );
				}
				else
				{
					tfItem.Find("Button").gameObject.SetActive( true );
					UIButton btn = tfItem.Find("Button").GetComponent<UIButton>();
					EventDelegate.Remove( btn.onClick , VisitMemberHandler );
					EventDelegate.Add( btn.onClick , VisitMemberHandler );
				}
			}
			if( cnt > nItemCnt )
			{
				int delCnt = cnt - nItemCnt;
				for( int i =0;i < delCnt;++i)
				{
					Transform tfDel = tfScrll.GetChild( cnt - (i+1) );
					DestroyImmediate( tfDel.gameObject );
				}
			}
			grid.Reposition();
		}
		// The indicator is hidden after either branch has filled the list.
		m_trnfIndc.gameObject.SetActive( false );
	}
}
