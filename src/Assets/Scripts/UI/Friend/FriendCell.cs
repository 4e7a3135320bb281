/*
 * Fills one reusable friend-list row from a FriendCellData. It renames the row, hooks the data's
 * delegates to the visit, add and SP buttons and to the long-press trigger, and sets the button
 * states on every call. The name, last login, image, heart and guild emblem are redrawn only when
 * the index changes or a refresh is forced. LoadImage tries a cached file before downloading, and
 * FriendMobbloCell uses it too.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// フレンド一覧のセル
/// </summary>
public class FriendCell : UIReuseScrollViewCell
{
	public static bool	m_isRefresh = false ;		// true の間は同じ番号でも表示し直す

	private Transform	m_trnf ;
	private Transform	m_trnfBtnVst ;				// 訪問ボタン
	private Transform	m_trnfBtnAdd ;				// 追加ボタン
	private Transform	m_trnfBtnSp ;				// SP送付ボタン

	/// <summary>
	/// -1 means this row has never been filled.
	/// </summary>
	private int			m_oldIndex = -1 ;

	void Awake ()
	{
		m_trnf = transform ;
		m_trnfBtnVst = m_trnf.FindChild ("ButtonVst") ;
		m_trnfBtnAdd = m_trnf.FindChild ("ButtonAdd") ;
		m_trnfBtnSp  = m_trnf.FindChild ("ButtonSp") ;
	}

	/// <summary>
	/// データ更新
	/// </summary>
	public override void UpdateData (IReuseCellData CellData)
	{
		FriendCellData data = CellData as FriendCellData ;

		if (null == data  ||  null == data.friendVO)
		{
			return ;
		}

		// 名前 「FriendItem:番号」 (ボタンのハンドラーが親の名前を読む)
		name = string.Format ("FriendItem:{0:000#}", data.Index) ;

		// コールバック登録
		AddCallback (m_trnfBtnVst.GetComponent<UIButton> ().onClick, data.sEventClickVst) ;
		AddCallback (m_trnfBtnAdd.GetComponent<UIButton> ().onClick, data.sEventClickAdd) ;
		AddCallback (m_trnfBtnSp.GetComponent<UIButton> ().onClick, data.sEventClickSp) ;

		// 長押しで削除
		UIEventTrigger	uiTrigger = m_trnf.GetComponent<UIEventTrigger> () ;
		AddCallback (uiTrigger.onPress, data.OnPressHandler) ;
		AddCallback (uiTrigger.onRelease, data.OnReleaseHandler) ;

		// 表示を更新する
		if (m_isRefresh  ||  -1 == m_oldIndex  ||  m_oldIndex != data.Index)
		{
			// Skipping the redraw for an unchanged index avoids restarting the image load for a
			// row that still shows the same friend.
			DisplayFriendInfo (data.friendVO) ;
		}

		// フレンドなので追加ボタンは無し、SPは今日送ったら無効
		m_trnfBtnAdd.gameObject.SetActive (false) ;
		// SpState 1 disables the SP button, and any other value enables it. The add button is
		// hidden every time.
		m_trnfBtnSp.GetComponent<UIButton> ().isEnabled = (1 != data.SpState) ;

		m_oldIndex = data.Index ;
	}

	/// <summary>
	/// フレンド情報を表示する
	/// </summary>
	private void DisplayFriendInfo (CFriendVO frndVO)
	{
		m_trnf.Find ("Nicknm").GetComponent<UILabel> ().text = string.Format ("Lv{0} ", frndVO.Level) + frndVO.Nickname ;
		m_trnf.Find ("Label").GetComponent<UILabel> ().text = string.Format ("最終ログイン{0}前", frndVO.LastUpdateDate) ;

		string sUrl = frndVO.ProfileImage ;
		// The literal text "null" is treated as having no image.
		if (sUrl == null  ||  sUrl == string.Empty  ||  sUrl == "null")
		{
			m_trnf.Find ("Img").gameObject.SetActive (true) ;
			m_trnf.Find ("Texture").gameObject.SetActive (false) ;
		}
		else
		{
			m_trnf.Find ("Img").gameObject.SetActive (false) ;
			Transform trnfTexture = m_trnf.Find ("Texture") ;
			trnfTexture.gameObject.SetActive (true) ;
			// Coroutines cannot start on an inactive object. In that case the texture is shown,
			// but no image is loaded.
			if (gameObject.activeInHierarchy)
			{
				StartCoroutine (LoadImage (trnfTexture.GetComponent<UITexture> (), sUrl)) ;
			}
		}

		// ハート
		if (frndVO.Point == -1)
		{
			// Point -1 picks the sprite by friend status.
			m_trnf.Find ("Frame/Sprite").GetComponent<UISprite> ().spriteName = frndVO.IsFriend ? "ico_heart_2" : "ico_heart_3" ;
		}
		else
		{
			// Otherwise Point selects the sprite directly: Point 1 gives "ico_heart_1".
			m_trnf.Find ("Frame/Sprite").GetComponent<UISprite> ().spriteName = "ico_heart_" + frndVO.Point ;
		}

		// ギルド
		if (frndVO.Gcd > 0)
		{
			m_trnf.Find ("Guild").gameObject.SetActive (true) ;
			// A guild code above 0 shows the emblem; Emb 3 gives "emb_3".
			m_trnf.Find ("Guild/Sprite").GetComponent<UISprite> ().spriteName = "emb_" + frndVO.Emb ;
		}
		else
		{
			m_trnf.Find ("Guild").gameObject.SetActive (false) ;
		}
	}

	// プロフィール画像 (端末に保存済みならそれ、無ければURLから) (FriendMobbloCell も使う)
	public static IEnumerator LoadImage (UITexture uiTexure, string sUrl)
	{
		string[] sArrImg = sUrl.Split ('/') ;
		// Looks for the file under the temporary cache path by the URL's last segment; for
		// "a/b/c.png" that is "c.png".
		WWW bmp = new WWW ("file://" + Application.temporaryCachePath + "/" + sArrImg[sArrImg.Length - 1]) ;
		yield return bmp ;

		if (bmp.error != null)
		{
			// If the cached file cannot be read, it downloads from the URL itself.
			bmp = new WWW (sUrl) ;
			yield return bmp ;
		}
		// If both loads fail, the texture is left unchanged.
		if (bmp.error == null)
		{
			uiTexure.mainTexture = (Texture)bmp.texture ;
		}
	}
}
