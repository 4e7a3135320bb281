/*
 * Reusable scroll-list cell that shows one friend candidate from JSON: nickname, profile image and
 * an invite button. The button is disabled when the candidate's muid appears in the shared ID
 * string on the data class. UpdateData renames the cell and its button, hooks the invite handler
 * once, and redraws only when the row index changes. Images load through a coroutine that reads a
 * cached file first and downloads the image on a miss.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using LitJson;

/// <summary>
/// Friend add telmelin cell.
/// </summary>
public class FriendAddTelmelinCell : UIReuseScrollViewCell
{
	
	private Transform m_trnf;
	
	private Transform m_trnfBtnInvite ;						// 「友達申請ボタン」の親
	
	/// <summary>
	/// -1 means nothing has been drawn yet; the cell redraws whenever the new Index differs from
	/// this value.
	/// </summary>
	private int m_oldIndex = -1;
	
	void Awake()
	{
		m_trnf = transform;
		// The button lookup is cached once, so the Button child must exist when Awake runs.
		m_trnfBtnInvite = m_trnf.FindChild ("Button") ;
	}
	
	/// <summary>
	/// データ更新
	/// </summary>
	/// <param name="CellData">
	/// データ
	/// </param>
	public override void UpdateData (IReuseCellData CellData)
	{
		FriendAddTelmelinCellData data = CellData as FriendAddTelmelinCellData ;

		if (null == data)
		{
			return ;
		}
		
		// Padded to at least four digits: index 7 gives "FriendItem:0007".
		name = string.Format ("FriendItem:{0:000#}", data.Index) ;
		m_trnfBtnInvite.name = "BTN:"+ data.Index;

		// コールバック登録
		List<EventDelegate>	onClickInviteList = m_trnfBtnInvite.GetComponent<UIButton> ().onClick ;
		// The delegate is added only while the list is empty, so a reused cell keeps its first
		// onClickInvite.
		if (0 == onClickInviteList.Count)
		{
			EventDelegate.Add (onClickInviteList, data.onClickInvite) ;
		}
		
		// 表示を更新する
		if (-1 == m_oldIndex  ||  m_oldIndex != data.Index)
		{
			// Skipped when the same index comes again, so a change to jFriend or sIds under an
			// unchanged index leaves the old display in place.
			DisplayGameFriendInfo(data.jFriend);
		}
		
		m_oldIndex = data.Index;
	}
	
	/// <summary>
	/// アカウント情報を表示する。
	/// </summary>
	/// <param name="frndVO">
	/// 友達情報
	/// </param>
	private void DisplayGameFriendInfo (JsonData frndVO)
	{
		m_trnf.Find ("Nicknm").GetComponent<UILabel>().text = frndVO["nickname"].ToString();

		// まずはボタンをつける
		m_trnfBtnInvite.GetComponent<UIButton>().isEnabled = true;

		string sImageURL = frndVO["profile_image"].ToString();
		// Both an empty string and the literal text "null" count as no image: the placeholder Img
		// shows and Texture hides.
		if(sImageURL == string.Empty || sImageURL == "null")
		{
			m_trnf.Find("Img").gameObject.SetActive(true);
			m_trnf.Find("Texture").gameObject.SetActive(false);
		}
		else
		{
			m_trnf.Find("Img").gameObject.SetActive(false);
			m_trnf.Find("Texture").gameObject.SetActive(true);
			StartCoroutine(LoadImage(m_trnf.Find("Texture").GetComponent<UITexture>(), sImageURL));
		}

		// 友達の場合はボタンを無効にする
		string[] arrFrndMUID = null;
		// sIds is expected to be non-null; an empty string means there are no friends to compare,
		// so the button stays enabled.
		if (FriendAddTelmelinCellData.sIds != string.Empty) 
		{
			// IDs are separated by a backquote, so "a`b" splits into "a" and "b".
			arrFrndMUID = FriendAddTelmelinCellData.sIds.Split ('`');
		}
		
		// 比較して友達の場合はinvite押せないように
		if(arrFrndMUID != null)
		{
			for (int i = 0; i < arrFrndMUID.Length ; i++) 
			{
				// Exact string match. The first match disables the button and ends the search;
				// with no match, the button stays enabled from the reset above.
				if(frndVO["muid"].ToString() == arrFrndMUID[i])
				{
					// ボタンを透過させる
					m_trnfBtnInvite.GetComponent<UIButton>().isEnabled = false;
					break;
				}
			}
		}
		
	}

	private System.Collections.IEnumerator LoadImage(UITexture uiTexure
	                                                 , string sUrl) {
		
		// The cache file name is the URL's last '/'-separated segment, e.g. ".../img/p12.png" is
		// cached as p12.png, so URLs ending in the same name share one file.
		string[] sArrImg = sUrl.Split('/');
		WWW bmp = new WWW("file://" + Application.temporaryCachePath + "/" + sArrImg[sArrImg.Length-1]);
		yield return bmp;
		
		// A failed read means no cached copy. DownloadFile then runs synchronously, so this step
		// does not return until the download finishes, and it throws if the download fails.
		if(bmp.error != null)
		{
			System.Net.WebClient wc = new System.Net.WebClient ();
			wc.DownloadFile(sUrl, Application.temporaryCachePath + "/" + sArrImg[sArrImg.Length -1]) ;
			bmp = new WWW("file://" + Application.temporaryCachePath + "/" + sArrImg[sArrImg.Length-1]);
			yield return bmp;
		}
		// Uses whatever texture the last WWW read produced.
		uiTexure.mainTexture = (Texture)bmp.texture;
	}
}
