/*
 * Fills a reused scroll view cell with one hero of the team list. UpdateData renames the cell as
 * "index:Item:heroNo" (index padded to three digits), hooks its click to the data's callback and
 * lets the team controller draw the hero.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// チーム(ヒーロー一覧)のセル
/// </summary>
public class TeamCell : UIReuseScrollViewCell
{
	/// <summary>
	/// データ更新
	/// </summary>
	public override void UpdateData (IReuseCellData CellData)
	{
		TeamCellData data = CellData as TeamCellData ;

		if (null == data  ||  null == data.heroVO)
		{
			return ;
		}

		// 名前 「番号:Item:ヒーロー番号」 (クリックのハンドラーが読む)
		name = data.Index.ToString("00#") + ":Item:" + data.heroVO.HeroNo ;

		Transform	trnfCell = transform ;

		// コールバック登録
		AddCallback (trnfCell.GetComponent<UIEventTrigger> ().onClick, data.sEventClickMethod) ;

		DisplayHero (trnfCell.Find ("Charc"), data.heroVO) ;
	}

	/// <summary>
	/// ヒーロー表示 (画面のコントローラーがあれば、その表示に任せる)
	/// </summary>
	private void DisplayHero (Transform trnfCharc, CHeroVO heroVO)
	{
		// With no team controller in the scene, the Charc child keeps its previous display.
		CTeamController teamCtrl = FindObjectOfType (typeof(CTeamController)) as CTeamController ;
		if (null != teamCtrl)
		{
			teamCtrl.DisplayHero (trnfCharc, heroVO) ;
		}
	}
}
