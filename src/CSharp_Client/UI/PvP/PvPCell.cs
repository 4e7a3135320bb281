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

		if (null == data  ||  null == data.heroVO)
		{
			return ;
		}

		// 名前 「番号:Item:ヒーロー番号」 (SelectHeroHandler が読む)
		name = data.Index.ToString("00#") + ":Item:" + data.heroVO.HeroNo ;

		Transform	trnfCell = transform ;

		// コールバック登録
		List<EventDelegate>	onClickList = trnfCell.GetComponent<UIEventTrigger> ().onClick ;
		if (0 == onClickList.Count  &&  null != data.onClickHero)
		{
			EventDelegate.Add (onClickList, data.onClickHero) ;
		}

		DisplayHero (trnfCell.Find ("Charc"), data.heroVO) ;
	}

	/// <summary>
	/// ヒーロー表示 (画面のコントローラーがあれば、その表示に任せる)
	/// </summary>
	private void DisplayHero (Transform trnfCharc, CHeroVO heroVO)
	{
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
			return ;
		}

		// 属性フレーム
		trnfCharc.parent.Find ("Frame").GetComponent<UISprite> ().spriteName = "team_slot_fram_" + heroVO.AttributeType ;

		// キャラアイコン
		trnfCharc.GetComponent<UISprite> ().spriteName = heroVO.ImageName ;

		// NEW
		trnfCharc.Find ("New").gameObject.SetActive (heroVO.IsNew) ;

		// Lv表示
		trnfCharc.Find ("Lv").gameObject.SetActive (true) ;
		trnfCharc.Find ("Lv").GetComponent<UILabel> ().text = "Lv" + heroVO.Level ;

		// 星
		for (int i = 0; i < 7; i++)
		{
			Transform trnfStar = trnfCharc.Find ("S" + (i + 1)) ;
			if (i < heroVO.MaxEnchant)
			{
				trnfStar.gameObject.SetActive (true) ;
				trnfStar.GetComponent<UISprite> ().spriteName = (i < heroVO.Enchant) ? "ico_star" : "ico_star_bg" ;
			}
			else
			{
				trnfStar.gameObject.SetActive (false) ;
			}
		}
	}
}
