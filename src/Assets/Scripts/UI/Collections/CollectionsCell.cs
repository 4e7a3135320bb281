/*
 * Reusable scroll-list cell that shows one character in the collection. UpdateData renames and
 * scales the cell, hooks the click handler once, then DisplayCharacter sets the frame, icon,
 * stars, dimming and max-level mark. It expects a fixed layout: a Charc child holding New, Lv,
 * LvMx and S1–S7, with Frame and Dim as its siblings.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using LitJson;

/// <summary>
/// Collections cell.
/// </summary>
public class CollectionsCell : UIReuseScrollViewCell
{
	/// <summary>
	/// データ更新
	/// </summary>
	public override void UpdateData (IReuseCellData CellData)
	{
		// Data of any other type, or null, leaves the cell unchanged.
		CollectionsCellData data = CellData as CollectionsCellData ;
	
		if (null == data)
		{
			return ;
		}

		// Index is zero-padded to at least three digits: index 5 with character 12 gives
		// "005:Item:12", and 1234 gives "1234:Item:12".
		name = data.Index.ToString("00#") + ":Item:"+data.charcVO.CharacterNo;

		Transform 			trnfCharac = transform ;
		
		// コールバック登録
		List<EventDelegate>	onClickList = trnfCharac.GetComponent<UIEventTrigger> ().onClick ;
		// The handler is added only while the list is empty, so a reused cell keeps its first
		// delegate and later sEventClickMethod values are not added.
		if (0 == onClickList.Count)
		{
			EventDelegate.Add (onClickList, data.sEventClickMethod) ;
		}

		
		CCharacterVO charcVO			= data.charcVO ;
		
		// Set to the same fixed scale on every update, so reuse never compounds the scaling.
		trnfCharac.localScale = new Vector3(0.78f, 0.78f, 0.78f);
		
		DisplayCharacter (trnfCharac, charcVO, data.m_uiAtlas) ;
	}

	/// <summary>
	/// キャラ情報を表示する
	/// </summary>
	/// <param name="trnformChild">
	/// Trnf child.
	/// </param>
	/// <param name="charcVO">
	/// Charc v.
	/// </param>
	/// <param name="uiAtlas">
	/// Ui atlas.
	/// </param>
	private void DisplayCharacter (Transform trnformChild, CCharacterVO charcVO, UIAtlas uiAtlas)
	{
		// Find results are used without null checks, so a child missing from the layout throws
		// NullReferenceException.
		Transform		trnfSlotChar = trnformChild.FindChild ("Charc") ;

		// 属性フレーム
		UISprite		uisFrame = trnfSlotChar.parent.Find ("Frame").GetComponent <UISprite> ();
		// attributeType is appended directly, e.g. 2 gives "team_slot_fram_2"; the frame's atlas
		// needs a sprite for each value used.
		uisFrame.spriteName = "team_slot_fram_" + charcVO.attributeType;

		// キャラアイコン
		UISprite		uisKyara = trnfSlotChar.GetComponent <UISprite> () ;
		uisKyara.atlas		= uiAtlas ;
		uisKyara.spriteName	= charcVO.imageName ;


		// NEW
		trnfSlotChar.Find ("New").gameObject.SetActive (false) ;

		// Lv表示
		trnfSlotChar.Find ("Lv").GetComponent<UILabel>().gameObject.SetActive(false);



		// リミットブレイク表示
		for (int i=0; i<7; ++i) 
		{
			// S1–S7 map to i 0–6. With maxEnchant 3, S1–S3 show the star sprite and S4–S7 hide; a
			// maxEnchant above 7 still shows only seven stars.
			Transform		trnfStar = trnfSlotChar.Find ("S" + (i+1)) ;

			// 開放済みの星には、ハイライト星を表示する
			if (i < charcVO.maxEnchant)
			{
				trnfStar.gameObject.SetActive (true);
				UISprite	uisStar = trnfStar.GetComponent <UISprite> () ;
				uisStar.spriteName	= "ico_star" ;
			}
			else
			{
				trnfStar.gameObject.SetActive (false);
			}
		}
		// ディミング表示
		if (charcVO.IsOwn)
		{
			// Owned characters are undimmed and get the max mark when Hero is at or above
			// MaxLevel; unowned ones are dimmed and never show it.
			trnfSlotChar.parent.Find ("Dim").gameObject.SetActive(false);
			// Max判定
			// キャラクタのレベルがlvMAX以上ならMAXマークをつける
			
			if(charcVO.Hero >= charcVO.MaxLevel)
			{
				
				// The sprite name and 64×64 size are set on every draw before the mark is
				// activated.
				UISprite clearStar		= trnfSlotChar.Find ("LvMx").GetComponent<UISprite>() ;
				clearStar.spriteName = "maxlv";
				clearStar.width = 64;
				clearStar.height = 64;
				
				trnfSlotChar.Find ("LvMx").gameObject.SetActive(true);
			}
			else
			{
				trnfSlotChar.Find ("LvMx").gameObject.SetActive(false);
			}
		}
		else
		{
			trnfSlotChar.parent.Find ("Dim").gameObject.SetActive(true);
			trnfSlotChar.Find ("LvMx").gameObject.SetActive(false);
		}

	}
}
