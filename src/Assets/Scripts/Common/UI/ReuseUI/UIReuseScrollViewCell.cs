using System;
using UnityEngine;

/// <summary>
/// 再利用スクロールビューのセル (UIReuseGrid の子)
/// </summary>
public class UIReuseScrollViewCell : MonoBehaviour
{
	#region Fields
	protected IReuseCellData	m_cellData ;		// 表示中のデータ
	#endregion

	#region Methods
	/// <summary>
	/// グリッドからデータを受け取る
	/// </summary>
	public void SetData (IReuseCellData CellData)
	{
		m_cellData = CellData ;
		UpdateData (CellData) ;
	}

	/// <summary>
	/// データ更新 (各セルで表示する)
	/// </summary>
	public virtual void UpdateData (IReuseCellData CellData)
	{
	}
	#endregion
}
