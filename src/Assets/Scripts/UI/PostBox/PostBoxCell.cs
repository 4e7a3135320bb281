/*
 * Fills one reusable post-box row. It names the row with its index and registration number, hooks
 * the receive button and re-enables it, then shows the sender, message, item name, count, an icon
 * chosen by item code, and the time remaining against the proxy's current time.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// ポストのセル
/// </summary>
public class PostBoxCell : UIReuseScrollViewCell
{
	private Transform	m_trnf ;
	private Transform	m_trnfBtnRcv ;				// 「受け取る」ボタン

	void Awake ()
	{
		m_trnf = transform ;
		m_trnfBtnRcv = m_trnf.FindChild ("Button") ;
	}

	/// <summary>
	/// データ更新
	/// </summary>
	public override void UpdateData (IReuseCellData CellData)
	{
		PostBoxCellData data = CellData as PostBoxCellData ;

		if (null == data  ||  null == data.postItemVO)
		{
			return ;
		}

		// 名前 「番号:PostItem:ポスト番号」 (ReceiveItem が読む)
		name = data.Index.ToString ("00#") + ":PostItem:" + data.postItemVO.RegNo ;

		// コールバック登録
		UIButton	uiBtn = m_trnfBtnRcv.GetComponent<UIButton> () ;
		AddCallback (uiBtn.onClick, data.onClickReceive) ;
		// Re-enabled on every update, so a reused row never keeps a disabled button from its last
		// item.
		uiBtn.isEnabled = true ;

		DisplayPostItem (data.postItemVO) ;
	}

	/// <summary>
	/// ポストのアイテムを表示する
	/// </summary>
	private void DisplayPostItem (CPostItemVO postItemVO)
	{
		// 送り主・メッセージ
		m_trnf.Find ("Sender").GetComponent<UILabel> ().text = postItemVO.Sender ;
		m_trnf.Find ("Msg").GetComponent<UILabel> ().text = postItemVO.Message ;

		// アイテム名・数量
		m_trnf.Find ("Nm").GetComponent<UILabel> ().text = postItemVO.ItemName ;
		// Groups thousands: a count of 12345 shows "x12,345".
		m_trnf.Find ("Cnt").GetComponent<UILabel> ().text = "x" + postItemVO.Count.ToString ("#,##0") ;

		// アイコン (ヒーローはキャラ画像)
		UISprite	uisIcon = m_trnf.Find ("Icon").GetComponent<UISprite> () ;
		if (20002 == postItemVO.ItemCode)
		{
			uisIcon.spriteName = "ico_wing" ;
		}
		else if (30001 == postItemVO.ItemCode)
		{
			uisIcon.spriteName = "ico_sp" ;
		}
		else if (10000 == postItemVO.ItemCode)
		{
			uisIcon.spriteName = "ico_crystal" ;
		}
		else
		{
			// Three codes have fixed sprites; any other code builds the name, so code 123 gives
			// "ico_item_123".
			uisIcon.spriteName = "ico_item_" + postItemVO.ItemCode ;
		}

		// 残り期間
		string	sTerm = postItemVO.GetRemainTime (CGameProxy.Instance.CurrentDateTime) ;
		// An empty remaining term shows the expired label instead.
		m_trnf.Find ("Exp").GetComponent<UILabel> ().text = (sTerm == string.Empty) ? "期間満了" : sTerm ;
	}
}
