/*
 * Keeps an ordered list of IReuseCellData and shows one child cell per item in a vertical column,
 * reusing cells made earlier and hiding the ones left over. Every data call goes through CheckInit
 * first, so the lists exist even if InitData was never called. AddItem, RemoveItem and SortList
 * keep each item's Index equal to its place in the list. AddItem, RemoveItem and ClearItem redraw
 * at once unless bUpdate is false, and SortList always redraws. UpdateAllCellData pairs item i
 * with cell i and asks CreateCell for any missing cell.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 再利用グリッド
/// データ(IReuseCellData)の一覧を持ち、子のセルを作って(使い回して)表示する。
/// </summary>
public class UIReuseGrid : MonoBehaviour
{
	#region Fields
	/// <summary>
	/// Must be a UIReuseScrollViewCell subtype. Its Name is also the Resources path of the prefab
	/// that CreateCell loads, and while it is null no cell can be created.
	/// </summary>
	public Type			m_CellType ;					// セルのコンポーネント型
	/// <summary>
	/// Vertical step between cells: cell i sits at local y = -m_fCellHeight * i, so with 100 the
	/// third cell (i = 2) is at -200.
	/// </summary>
	public float		m_fCellHeight	= 100.0f ;		// セルの高さ

	private List<IReuseCellData>		m_listData ;		// データ一覧
	private List<UIReuseScrollViewCell>	m_listCell ;		// 作ったセル
	private bool						m_bInit = false ;
	#endregion

	#region Properties
	/// <summary>
	/// データ数
	/// </summary>
	public int MaxCellData
	{
		get
		{
			return (null == m_listData) ? 0 : m_listData.Count ;
		}
	}
	#endregion

	#region Init
	/// <summary>
	/// 初期化 (データは AddItem で足す)
	/// </summary>
	public void InitData (List<IReuseCellData> listData = null)
	{
		m_listData = new List<IReuseCellData> () ;
		if (null == m_listCell)
		{
			m_listCell = new List<UIReuseScrollViewCell> () ;
		}
		m_bInit = true ;
	}

	/// <summary>
	/// 初期化済みか
	/// </summary>
	public bool IsInit ()
	{
		return m_bInit ;
	}

	private void CheckInit ()
	{
		if (!m_bInit)
		{
			InitData (null) ;
		}
	}
	#endregion

	#region Items
	/// <summary>
	/// データ追加
	/// </summary>
	public void AddItem (IReuseCellData data, bool bUpdate = true)
	{
		CheckInit () ;
		if (null == data)
		{
			return ;
		}
		m_listData.Add (data) ;
		// Index is the item's list position, so the first item added gets 0; GetCellData finds
		// items by this value.
		data.Index = m_listData.Count - 1 ;

		if (bUpdate)
		{
			UpdateAllCellData () ;
		}
	}

	/// <summary>
	/// データ削除 (後ろのデータは詰める)
	/// </summary>
	public void RemoveItem (IReuseCellData data, bool bUpdate = true)
	{
		CheckInit () ;
		// If the item is not in the list, indexes and cells stay untouched; otherwise ResetIndex
		// moves every later item's Index down by one.
		if (null == data  ||  !m_listData.Remove (data))
		{
			return ;
		}
		ResetIndex () ;

		if (bUpdate)
		{
			UpdateAllCellData () ;
		}
	}

	/// <summary>
	/// 全データ削除
	/// </summary>
	public void ClearItem (bool bUpdate = true)
	{
		CheckInit () ;
		m_listData.Clear () ;

		if (bUpdate)
		{
			UpdateAllCellData () ;
		}
	}

	/// <summary>
	/// 番号のデータ
	/// </summary>
	public IReuseCellData GetCellData (int nIndex)
	{
		CheckInit () ;
		for (int i = 0; i < m_listData.Count; i++)
		{
			if (m_listData[i].Index == nIndex)
			{
				return m_listData[i] ;
			}
		}
		return null ;
	}

	/// <summary>
	/// ヒーロー番号の PvP データ
	/// </summary>
	public IReuseCellData getPvpCellDataByHeroNo (int nHeroNo)
	{
		CheckInit () ;
		for (int i = 0; i < m_listData.Count; i++)
		{
			PvPCellData data = m_listData[i] as PvPCellData ;
			if (null != data  &&  null != data.heroVO  &&  data.heroVO.HeroNo == nHeroNo)
			{
				return data ;
			}
		}
		return null ;
	}

	/// <summary>
	/// 並べ替え
	/// </summary>
	public void SortList (Comparison<IReuseCellData> comparison)
	{
		CheckInit () ;
		m_listData.Sort (comparison) ;
		ResetIndex () ;
		UpdateAllCellData () ;
	}

	// 番号を並び順に振り直す
	private void ResetIndex ()
	{
		for (int i = 0; i < m_listData.Count; i++)
		{
			m_listData[i].Index = i ;
		}
	}
	#endregion

	#region Cells
	/// <summary>
	/// 全セルの表示を更新する (足りないセルは作り、余ったセルは隠す)
	/// </summary>
	public void UpdateAllCellData ()
	{
		CheckInit () ;

		for (int i = 0; i < m_listData.Count; i++)
		{
			UIReuseScrollViewCell cell = (i < m_listCell.Count) ? m_listCell[i] : CreateCell () ;
			if (null == cell)
			{
				// Stops at the first cell that could not be created, so later items stay undrawn
				// and surplus cells are not hidden in this pass.
				return ;
			}

			Transform trnfCell = cell.transform ;
			trnfCell.localPosition = new Vector3 (0.0f, -m_fCellHeight * i, 0.0f) ;
			cell.gameObject.SetActive (true) ;
			cell.UpdateData (m_listData[i]) ;
		}

		// Surplus cells are only deactivated, never destroyed, so they can be reused when items
		// are added again.
		for (int i = m_listData.Count; i < m_listCell.Count; i++)
		{
			m_listCell[i].gameObject.SetActive (false) ;
		}
	}

	// セルを1つ作る
	private UIReuseScrollViewCell CreateCell ()
	{
		if (null == m_CellType)
		{
			Debug.LogError ("UIReuseGrid: m_CellType is not set. " + name) ;
			return null ;
		}

		GameObject goPrefab = Resources.Load (m_CellType.Name, typeof(GameObject)) as GameObject ;

		GameObject goCell = (null != goPrefab) ? Instantiate (goPrefab) as GameObject : new GameObject (m_CellType.Name) ;
		Transform trnfCell = goCell.transform ;
		trnfCell.parent = transform ;
		trnfCell.localScale = Vector3.one ;

		UIReuseScrollViewCell cell = goCell.GetComponent (m_CellType) as UIReuseScrollViewCell ;
		if (null == cell)
		{
			cell = goCell.AddComponent (m_CellType) as UIReuseScrollViewCell ;
		}
		m_listCell.Add (cell) ;
		return cell ;
	}
	#endregion
}
