using System;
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
	#endregion
}
