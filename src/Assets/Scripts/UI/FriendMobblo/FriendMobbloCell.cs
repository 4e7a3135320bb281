/*
 * Fills one reusable game-friend row from JSON. It renames the row by index, hooks the visit and
 * SP delegates, and redraws the name, image and SP button on every call. The SP button is disabled
 * when the friend's muid appears in the backtick-separated list in FriendMobbloCellData.sIds. The
 * image is loaded through FriendCell.LoadImage.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LitJson;

/// <summary>
/// ゲームフレンド(Mobblo)一覧のセル
/// </summary>
public class FriendMobbloCell : UIReuseScrollViewCell
{
	private Transform	m_trnf ;
	private Transform	m_trnfBtnVst ;				// 訪問ボタン
	private Transform	m_trnfBtnSp ;				// SP送付ボタン

	void Awake ()
	{
		m_trnf = transform ;
		m_trnfBtnVst = m_trnf.FindChild ("ButtonVst") ;
		m_trnfBtnSp  = m_trnf.FindChild ("Button") ;
	}

	/// <summary>
	/// データ更新
	/// </summary>
	public override void UpdateData (IReuseCellData CellData)
	{
		FriendMobbloCellData data = CellData as FriendMobbloCellData ;

		if (null == data  ||  null == data.jFriend)
		{
			return ;
		}

		// 名前 「FriendItem:番号」 (ボタンのハンドラーが親の名前を読む)
		name = string.Format ("FriendItem:{0:000#}", data.Index) ;

		// コールバック登録
		AddCallback (m_trnfBtnVst.GetComponent<UIButton> ().onClick, data.onClickVst) ;
		AddCallback (m_trnfBtnSp.GetComponent<UIButton> ().onClick, data.onClickBtn) ;

		DisplayGameFriendInfo (data.jFriend) ;
	}

	/// <summary>
	/// ゲームフレンド情報を表示する
	/// </summary>
	private void DisplayGameFriendInfo (JsonData frndVO)
	{
		m_trnf.Find ("Nicknm").GetComponent<UILabel> ().text = frndVO["nickname"].ToString () ;

		string sImageURL = frndVO["profile_image"].ToString () ;
		if (sImageURL == string.Empty  ||  sImageURL == "null")
		{
			m_trnf.Find ("Img").gameObject.SetActive (true) ;
			m_trnf.Find ("Texture").gameObject.SetActive (false) ;
		}
		else
		{
			m_trnf.Find ("Img").gameObject.SetActive (false) ;
			m_trnf.Find ("Texture").gameObject.SetActive (true) ;
			// Coroutines cannot start on an inactive object, so an inactive row shows the texture
			// without loading an image.
			if (gameObject.activeInHierarchy)
			{
				StartCoroutine (FriendCell.LoadImage (m_trnf.Find ("Texture").GetComponent<UITexture> (), sImageURL)) ;
			}
		}

		// 今日SPを送った相手はボタンを無効にする
		bool bSent = false ;
		if (!string.IsNullOrEmpty (FriendMobbloCellData.sIds))
		{
			// With sIds "a`b`c" and a muid of "b", the loop matches and stops.
			string[] arrMUID = FriendMobbloCellData.sIds.Split ('`') ;
			string sMUID = frndVO["muid"].ToString () ;
			for (int i = 0; i < arrMUID.Length; i++)
			{
				if (sMUID == arrMUID[i])
				{
					bSent = true ;
					break ;
				}
			}
		}
		// An empty sIds leaves every SP button enabled.
		m_trnfBtnSp.GetComponent<UIButton> ().isEnabled = !bSent ;
	}
}
