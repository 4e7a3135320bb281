using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 再利用スクロールビューのセル (UIReuseGrid の子)
/// </summary>
public class UIReuseScrollViewCell : MonoBehaviour
{
	#region Methods
	/// <summary>
	/// データ更新 (グリッドから、各セルで表示する)
	/// </summary>
	public virtual void UpdateData (IReuseCellData CellData)
	{
	}

	// 空ならコールバックを登録する (セルは使い回すので1回だけ)
	protected void AddCallback (List<EventDelegate> list, EventDelegate del)
	{
		if (0 == list.Count  &&  null != del)
		{
			EventDelegate.Add (list, del) ;
		}
	}
	#endregion
}
