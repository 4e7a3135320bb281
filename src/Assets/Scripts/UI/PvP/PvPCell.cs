/*
 * Fills a reused scroll view cell with one hero for the PvP sortie choice. UpdateData renames the
 * cell from its index and hero number (index 5, hero 12 gives "005:Item:12"), hooks the cell's
 * click to the data's callback, then hands the drawing of the Charc child to the screen controller
 * present.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// PvP(出撃ヒーロー選択)のセル
/// </summary>
public class PvPCell : UIReuseScrollViewCell
{
	/// <summary>
	/// データ更新
	/// </summary>
	public override void UpdateData (IReuseCellData CellData)
	{
		PvPCellData data = CellData as PvPCellData ;

		// Other data, or data without a hero, leaves the cell's name, callback and display
		// unchanged.
		if (null == data  ||  null == data.heroVO)
		{
			return ;
		}

		// 名前 「番号:Item:ヒーロー番号」 (SelectHeroHandler が読む)
		name = data.Index.ToString("00#") + ":Item:" + data.heroVO.HeroNo ;

		Transform	trnfCell = transform ;

		// コールバック登録
		AddCallback (trnfCell.GetComponent<UIEventTrigger> ().onClick, data.onClickHero) ;

		DisplayHero (trnfCell.Find ("Charc"), data.heroVO) ;
	}

	/// <summary>
	/// ヒーロー表示 (画面のコントローラーがあれば、その表示に任せる)
	/// </summary>
	private void DisplayHero (Transform trnfCharc, CHeroVO heroVO)
	{
		// The main controller is used when both controllers are present; with neither, nothing is
		// drawn.
		CMainController mainCtrl = FindObjectOfType (typeof(CMainController)) as CMainController ;
		if (null != mainCtrl)
		{
			mainCtrl.DisplayHero (trnfCharc, heroVO, true) ;
			return ;
		}
		CGuildMainController guildCtrl = FindObjectOfType (typeof(CGuildMainController)) as CGuildMainController ;
		if (null != guildCtrl)
		{
			guildCtrl.DisplayHero (trnfCharc, heroVO, true) ;
		}
	}
}
