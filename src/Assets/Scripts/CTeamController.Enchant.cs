/*
 * Runs the hero enchant screen and the entry to the compose screen as one part of a partial
 * MonoBehaviour. UpdateEnchant rebuilds the material slots from m_enchCellDataList, works out the
 * success percentage and the gold cost, and redraws the star rows. EnchantHero checks gold and
 * roster size, joins the chosen material hero numbers into a colon-separated string and passes it
 * to CGameProxy. DisplayEnchantResult later clears the materials and calls UpdateEnchant again.
 * m_nScene tracks the active screen: Alert saves it into m_nOldScene and CloseAlert restores it.
 * OpenComposeHero fills a grid whose item names carry hero numbers, and ConfirmComposeHeroMat
 * parses those numbers back out.
 */
using UnityEngine;
using System.Collections;
using System.Linq;
using System.Xml.Linq;
using System.Collections.Generic;
using LitJson;
using System;
using System.Security.Cryptography;

public partial class CTeamController : MonoBehaviour {
	// 강화
	void UpdateEnchant(bool bDel){
		// The cost is recomputed from scratch on every call, so it starts at zero. With no
		// materials it stays zero.
		m_nEnchGold = 0;
		int nPlus = 0;
		Transform prntHeroBgTrnf = m_trnfRoot.Find("PanelEnch/PanelBg/HeroBg");
		
		// fTmpPer holds the chance that every material fails, as a product of per-material failure
		// chances. If GetEnchPer returns 0.4 for each of two materials, fTmpPer = 0.6 × 0.6 =
		// 0.36, and the label shows 64%.
		float fTmpPer = 1.0f;
		int nTmpCnt = 0;
		// Each slot H1..Hn is cleared before it is refilled, so repeated calls do not stack icons.
		for( int i=0; i<m_nMaxEnchTarget; i++ ){							
			Transform heroBgItemTrnf = prntHeroBgTrnf.Find("H" + (i+1));
			for( int j=0; j<heroBgItemTrnf.childCount; j++ ){ 
				DestroyImmediate(heroBgItemTrnf.GetChild(j).gameObject);
			}
			// A slot gets an icon only when the list has an entry at index i. Slots past the
			// list's end stay empty.
			if( m_enchCellDataList.Count >= (i + 1) ){
				CHeroVO heroVO = (m_enchCellDataList[i] as TeamCellData).heroVO;
				
				Transform itemTrnf = Instantiate(m_trnfItemPrf, new Vector3(-57f, 57f, 0), Quaternion.identity) as Transform;
				itemTrnf.parent = heroBgItemTrnf;
				itemTrnf.localScale = Vector3.one;	
				
				UISprite uiSprItem = itemTrnf.GetComponent<UISprite>();
				uiSprItem.depth = 23;
				// The sprite is renamed to its slot index, so the icon carries which material
				// entry it shows.
				uiSprItem.name = i.ToString();
				uiSprItem.SetAnchor(heroBgItemTrnf.gameObject, 0, 0, 0, 0);						
				uiSprItem.MakePixelPerfect();
				// MakePixelPerfect resizes the sprite, so the scale is set again afterwards.
				itemTrnf.localScale = new Vector3(0.6927f, 0.6927f, 1f);
				
				UISprite uiSprChar = uiSprItem.transform.Find("Charc").GetComponent<UISprite>();
				uiSprChar.depth = 24;
					
				Transform hero2Trnf = uiSprItem.transform.Find("Charc");									
				DisplayHero(hero2Trnf, heroVO);

				EventDelegate.Add(itemTrnf.GetComponent<UIEventTrigger>().onClick, OnEnchDelMatClickHandler);
				
				// The bonus and the failure chance are both looked up from the target hero by each
				// material's MaxEnchant.
				nPlus += m_heroVO.GetEnchBonus(heroVO.MaxEnchant);
				fTmpPer *= (1 - m_heroVO.GetEnchPer(heroVO.MaxEnchant));
				nTmpCnt++;	
			}
		}
			
		// 특수 약품	
		if( m_nSelEnchItem == 10301 ){
			// Item 10301 lowers the failure chance by 0.3 and item 10302 by 0.5. The result is
			// clamped at zero: 0.36 with item 10302 gives -0.14, which becomes 0, so the label
			// shows 100%.
			fTmpPer -= 0.3f;
		}
		else if( m_nSelEnchItem == 10302 ){
			fTmpPer -= 0.5f;
		}
		if( fTmpPer < 0 ){
			fTmpPer = 0;
		}
		
		
		m_uiLblSucPer.text = ((1 - fTmpPer)*100).ToString("#0.#") + "%";
		m_uiLblBnsPer.text = string.Format("(ボーナス+{0}%)", m_heroVO.EnchantPoint);
		// Cost = ceil(2G × (1 − 0.5^n)), where G is GetEnchGold and n is the material count. For G
		// = 1000: one material costs 1000, two cost 1500, three cost 1750. Each extra material
		// adds half of what the previous one added.
		m_nEnchGold = (int)Mathf.Ceil(((m_heroVO.GetEnchGold() * 2 ) * (1 - Mathf.Pow(0.5f,nTmpCnt))));
		UILabel uiLblGold = m_trnfRoot.Find("PanelEnch/PanelBg/HeroBg/Gold/Label").GetComponent<UILabel>();
		uiLblGold.text = m_nEnchGold.ToString("###,##0");

		// 강화대상 오브젝트 IMAGE ." 
		Transform trnfEnchHero = m_trnfRoot.Find("PanelEnch/PanelBg/HeroBg/EnchHero/Charc");
		// There are seven star slots. Those up to MaxEnchant are shown, and those below Enchant
		// are lit.
		for( int i=0; i<7; i++ ){
			Transform trnf = trnfEnchHero.Find("S" + (i+1));				
			if( i < m_heroVO.MaxEnchant ){	
				trnf.gameObject.SetActive(true);	
				UISprite uiSprStar = trnf.GetComponent<UISprite>();
				if( i < m_heroVO.Enchant ){
					uiSprStar.spriteName = "ico_star";
				}
				else{
					uiSprStar.spriteName = "ico_star_bg";
				}
			}
			else{
				trnf.gameObject.SetActive(false);	
			}
		}

		// 강화대상 오브젝트 IMAGE ." 
		Transform trnfEnch = prntHeroBgTrnf.Find("Ench");
		// The preview row uses <=, so it lights one star more than the hero has now. The sprite at
		// index Enchant is kept in m_uiSprtEnchStar. It stays null when Enchant is not below both
		// MaxEnchant and seven.
		m_uiSprtEnchStar = null;
		for( int i=0; i<7; i++ ){
			Transform trnf = trnfEnch.Find("S" + (i+1));				
			if( i < m_heroVO.MaxEnchant ){	
				trnf.gameObject.SetActive(true);	
				UISprite uiSprStar = trnf.GetComponent<UISprite>();
				if( i == m_heroVO.Enchant ){
					m_uiSprtEnchStar = uiSprStar;
				}
				if( i <= m_heroVO.Enchant ){
					uiSprStar.spriteName = "ico_star";
				}
				else{
					uiSprStar.spriteName = "ico_star_bg";
				}
			}
			else{
				trnf.gameObject.SetActive(false);	
			}
		}
		
		// The first call skips sorting. Every later call re-sorts the grid by experience or grade,
		// following ToggleExpr.
		if( m_bFirst == false ){
			if( m_trnfRoot.Find("PanelEnch/ToggleExpr").GetComponent<UIToggle>().value ){
				SortByExperience(m_enchGrid);
			}
			else{
				SortByGrade(m_enchGrid);
			}
		}
		m_bFirst = false;
	}	
	
	
	// 강화 인벤토리에서 제외할 영웅 설정 ."
	void SetArrayExceptHeroNo(Transform trnTargetObj){		
		int i = 0;

		int nCnt = 1;			
		int nPt = 3;
		int nEqp = nPt*3;
		int pvp =15;
		
		// The capacity is 1 + 9 + m_nMaxEnchTarget + 15. Only the target and the materials are
		// written, so more materials than the capacity would throw. Resize trims the array to the
		// count written, and Distinct drops repeated hero numbers.
		nArrExceptHeroNo = new int[nCnt + nEqp + m_nMaxEnchTarget + pvp];
		
		nArrExceptHeroNo[i++] = m_heroVO.HeroNo;
		
		// 강화재료
		foreach( IReuseCellData cellData in m_enchCellDataList ){
			TeamCellData tCellData = cellData as TeamCellData;
			nArrExceptHeroNo[i++] = tCellData.heroVO.HeroNo;
		}

		System.Array.Resize(ref nArrExceptHeroNo, i);
		nArrExceptHeroNo = nArrExceptHeroNo.Distinct().ToArray();
	}
	
		
	// 강화 부수기능
	public void SetSortHandler2(){
		// The post-increment lets the first two calls return without sorting. The counter keeps
		// rising after that.
		if( m_nFirst3++ < 2 ) return;
		if( UIToggle.current.gameObject.name == "ToggleExpr" ){
			SortByExperience(m_enchGrid);
		}
		else{
			SortByGrade(m_enchGrid);
		}
	}
	/// <summary>
	/// Searches only direct children, in order, and returns the first name match or null.
	/// </summary>
	Transform GetChildByName(Transform trnfParent, string sNm){
		for( int i=0; i<trnfParent.childCount; i++ ){
			Transform trnf1 = trnfParent.GetChild(i);
			if( trnf1.name == sNm ){
				return trnf1;
			}
		}
		return null;
	}
	/// <summary>
	/// Reuses the grid's existing children by index j instead of instantiating new ones. The grid
	/// therefore needs at least as many children as there are heroes that pass the filters.
	/// </summary>
	void Refresh2(){
				// 스크롤되는 강화 재료
		Transform gridTrnf = m_trnfRoot.Find("PanelEnch/PanelView/Grid");
		
		int j = 0;		
		for( int i=0; i<CGameProxy.Instance.HeroList.Count; i++ ){
			if( CGameProxy.Instance.HeroList[i].HeroNo == m_nSelHeroNo ) continue;	
			// 파티는 제외 
			bool bExceptByParty = false;
			// Heroes in any of the three parties are skipped, as are the selected hero and the
			// current materials.
			for(int k=0; k<3; k++){
				if( IsParty(k, CGameProxy.Instance.HeroList[i].HeroNo) ){ 
					bExceptByParty = true;
					break;
				}
			}
			if( bExceptByParty ){ 
				continue;
			}
			bool bExceptByEnch = false;
			// 선택한 영웅은 제외 
			foreach( IReuseCellData cellData in m_enchCellDataList ){
				TeamCellData tCellData = cellData as TeamCellData;
				if( CGameProxy.Instance.HeroList[i].HeroNo == tCellData.heroVO.HeroNo ){
					bExceptByEnch = true;
					break;
				}				
			}
			if( bExceptByEnch ){ 
				continue;
			}
			
				
			UISprite uiSpr = gridTrnf.GetChild(j).GetComponent<UISprite>();						
			uiSpr.depth = 1;
			// The name encodes the list index and HeroNo. For index 7 and hero 1234 it gives
			// "007:Item:1234", and field [2] is the hero number.
			uiSpr.name = i.ToString("00#") + ":Item:" + CGameProxy.Instance.HeroList[i].HeroNo;
				
			Transform hero2Trnf = uiSpr.transform.Find("Charc");									
			DisplayHero(hero2Trnf, CGameProxy.Instance.HeroList[i]);
			
			j++;
		}
		gridTrnf.GetComponent<UIGrid>().Reposition();
	}
	
	// 강화 처리 
	public void EnchantHero(){
		
		// The checks run in this order: enough gold, more than three heroes owned, not already at
		// max enchant, at least one material, and at least three heroes left after the materials
		// are consumed.
		if( CGameProxy.Instance.CurrentGold < m_nEnchGold ) {
			Alert("ゴールドが不足しています。");
			return;
		}

		if( CGameProxy.Instance.HeroList.Count <= 3 ) {
			Alert("素材ヒーローを除いた3体以上が\n残っている必要があります。");
			return;
		}
			if( m_heroVO.Enchant == m_heroVO.MaxEnchant ) {
				Alert("最大強化済みです。");
				return;
			}
		
		// Builds a list such as "12:34:56", with no leading or trailing separator.
		string sMat = string.Empty;
		int nCnt = 0;
		foreach( IReuseCellData cellData in m_enchCellDataList ){
			TeamCellData tCellData = cellData as TeamCellData;
			if( sMat == string.Empty ){
				sMat = tCellData.heroVO.HeroNo.ToString();
			}
			else{
				sMat += ":" + tCellData.heroVO.HeroNo;
			}
			nCnt++;
		}

		if( sMat.Trim() == string.Empty ){
			Alert("素材として使用するヒーローを\n選択してください。");
			return;
		}
			
		// With 5 heroes and 3 materials, 5 − 3 = 2 is below 3, so the request is refused.
		if( CGameProxy.Instance.HeroList.Count - nCnt < 3 ) {
			Alert("素材ヒーローを除いた3体以上が\n残っている必要があります。");
			return;
		}
				
		// Scene 99 is the same busy value that Alert sets.
		m_nScene = 99;  
		Transform trnfEffect = GameObject.Find("Charc Camera").transform.Find("Effect");
		trnfEffect.gameObject.SetActive(false);

				
		CGameProxy.Instance.EnchantHero(m_heroVO.HeroNo, sMat, m_nSelEnchItem);				
		
		Transform trnfEnchLod = m_trnfRoot.Find("PanelEnchResult");
		trnfEnchLod.gameObject.SetActive(true);
				
		PlaySound(1);
	}
	

	// 강화 처리 
	public void EnchantHero2(){
		// Unlike EnchantHero, sends only the target hero number and runs none of the gold, roster
		// or material checks.
		Transform trnfEffect = GameObject.Find("Charc Camera").transform.Find("Effect");
		trnfEffect.gameObject.SetActive(false);
				
		CGameProxy.Instance.EnchantHero2(m_heroVO.HeroNo);
			
		Transform trnfEnchLod = m_trnfRoot.Find("PanelEnchResult");
		trnfEnchLod.gameObject.SetActive(true);
				
		PlaySound(1);
	}


	// 강화 처리 Handler 
	public void EnchantHeroHandler(int nRslt, int nHeroNo, int nAlarm, int nBns){
		// The selected item is cleared before the coroutine's closing UpdateEnchant runs, so the
		// recalculated percentage leaves out the potion.
		m_nSelEnchItem = 0;
		StartCoroutine(DisplayEnchantResult(nRslt, nHeroNo, nAlarm, nBns));

		// Restarts the flash tween from its first frame each time a result arrives.
		TweenAlpha tA = m_trnfRoot.Find("PanelEnchResult/Eff").GetComponent<TweenAlpha>();	
		tA.ResetToBeginning();
		tA.enabled = true;
	}

	// 강화 결과 처리 ."
	public IEnumerator DisplayEnchantResult(int nRslt, int nHeroNo, int nAlarm, int nBns){
		yield return new WaitForSeconds(1.5f);
	
		Transform trnfBg = m_trnfRoot.Find("PanelEnchResult/Bg");
		Transform trnfRslt = trnfBg.Find("Result");	
		
		// nRslt 1 is a success; any other value plays the failure effect and shows the bonus
		// gained. Both effects are named "effect" so that CloseEnchantResult can find and destroy
		// them.
		if( nRslt == 1 ) {
			PlaySound(3);
			Transform trnf = Instantiate(m_trnfEnchPrf, new Vector3(0f, 0f, 0f), Quaternion.identity) as Transform;
			trnf.name = "effect";
			trnf.parent = trnfBg;
			trnf.localScale = new Vector3(640f, 640f, 1f);
			trnf.localPosition = new Vector3(0f, -400f, 0f);
			trnfRslt.Find("Bonus").GetComponent<UILabel>().text = string.Empty;
		}
		else {
			PlaySound(4);
			Transform trnf = Instantiate(m_trnfEnchFailPrf, new Vector3(0f, 0f, 0f), Quaternion.identity) as Transform;
			trnf.name = "effect";
			trnf.parent = trnfBg;
			trnf.localScale = new Vector3(640f, 640f, 1f);
			trnf.localPosition = new Vector3(0f, -400f, 0f);
			trnfRslt.Find("Bonus").GetComponent<UILabel>().text = string.Format("ボーナス+{0}%増加", nBns.ToString());
		}
														
		// Emptying the list makes the final UpdateEnchant show empty slots and a cost of 0.
		m_enchCellDataList.Clear();
				
		Camera cmr = GameObject.Find("Charc Camera").camera;			
        cmr.enabled = true;
		// This zoomed framing is undone by CloseEnchantResult, which sets the size back to 2.5
		// along with the rect and the model offsets.
		cmr.orthographicSize = 1.8f;
		cmr.rect = new Rect(0f, -0.06f, 1f, 1f); 	
		 
		cmr.transform.Find("Charc").localPosition = new Vector3(0.0285604f, -0.85f, 3.343755f);
		cmr.transform.Find("Charc").GetChild(0).localPosition = new Vector3(0f, 0f, 0f);
		cmr.transform.Find("Charc").GetChild(0).localEulerAngles = new Vector3(0f, 0f, 0f);
				
        Transform trnfHero = trnfRslt.Find("HeroBg");
        CHeroVO heroVO = CGameProxy.Instance.GetHeroByHeroNo(nHeroNo);

        trnfHero.Find("Attr").GetComponent<UISprite>().spriteName = "attr_" + heroVO.AttributeType;
        trnfHero.Find("Nm").GetComponent<UILabel>().text = "[f7a60a]Lv" + heroVO.Level + "[-] " + heroVO.HeroName;

        for( int i = 0; i < 7; i++ ) {
            Transform trnfStar = trnfHero.Find("S" + (i + 1));
			
			// Each star's highlight child is hidden first. Only the gained star's child is
			// reactivated on success.
			trnfStar.GetChild(0).gameObject.SetActive(false);
			if( i == 0){
					UIAnchor anchor = trnfStar.GetComponent<UIAnchor>();
					// Moves the first star's anchor left by 0.073 per extra star to center the
					// row. For MaxEnchant 5 the offset is -0.292.
					anchor.relativeOffset.x = (heroVO.MaxEnchant - 1) * (-0.0730f);
            }
            if( i < heroVO.MaxEnchant ) {
                trnfStar.gameObject.SetActive(true);

                UISprite uiSpriteStar = trnfStar.GetComponent<UISprite>();
                if( i < heroVO.Enchant ) {
                    uiSpriteStar.spriteName = "ico_star";
                }
                else {
                    uiSpriteStar.spriteName = "ico_star_bg";
                }
            }
            else {
                trnfStar.gameObject.SetActive(false);
            }
        }
		
        trnfRslt.gameObject.SetActive(true);
		
		if( nRslt == 1 ) {
			yield return new WaitForSeconds(0.2f);
            // Star objects are numbered from 1, so "S" + Enchant is the star just gained. With
            // Enchant 3 it targets S3, the third star.
            Transform trnfStar = trnfHero.Find("S" + heroVO.Enchant + "/Sprite");
            TweenScale[] ts = trnfStar.GetComponents<TweenScale>();			
			trnfStar.gameObject.SetActive(true);
			for(int z = 0; z<ts.Length; z++){
				ts[z].ResetToBeginning();
				ts[z].enabled = true;			 
			}
			yield return new WaitForSeconds(1.8f);
			
			// Shows the stat comparison after the star animation has had 1.8 s to play.
			OpenEnchantStat();
		}
		else{
			cmr.transform.Find("Charc").localEulerAngles = new Vector3(0f, 0f, 0f);

			// On failure, the camera's TweenOrthoSize is replayed from the start.
			// TweenOrthSizeFinish is what enables the result's tap collider and Sprite1.
			TweenOrthoSize tsz = cmr.transform.GetComponent<TweenOrthoSize>();
			tsz.ResetToBeginning();
			tsz.enabled = true;
		}
		
		if( nAlarm > 0 ){
			UIButton uiBtn = m_trnfRoot.Find("PanelAlarm/Sprite/ButtonClose").GetComponent<UIButton>();
			// Removing before adding keeps CloseAlarm subscribed only once across repeated
			// results.
			EventDelegate.Remove(uiBtn.onClick, CloseAlarm);
			EventDelegate.Add(uiBtn.onClick, CloseAlarm);		
			
			m_trnfRoot.Find("PanelAlarm").gameObject.SetActive(true);
		}
		
		ClearEnchantItem();
		UpdateEnchant(false);
	}
	
	// 강화 보여주기 
	public void OpenEnchantStat(){
		Transform trnf = m_trnfRoot.Find("PanelEnchResult/Panel");
		Transform trnfBg1 = trnf.Find("Bg/Prev");
		// The Prev labels use the hero's pre-enchant getters and the Curr labels use the current
		// values, formatted with thousands separators.
		trnfBg1.Find("Ap/Label").GetComponent<UILabel>().text = m_heroVO.GetPrevOriginAttackPoint().ToString("###,##0");
		trnfBg1.Find("Dp/Label").GetComponent<UILabel>().text = m_heroVO.GetPrevOriginDefencePoint().ToString("###,##0");
		trnfBg1.Find("Hp/Label").GetComponent<UILabel>().text = m_heroVO.GetPrevInfoHealthPoint().ToString("###,##0");
		
		
		Transform trnfBg2 = trnf.Find("Bg/Curr");
		trnfBg2.Find("Ap/Label").GetComponent<UILabel>().text = m_heroVO.OriginAttackPoint.ToString("###,##0");
		trnfBg2.Find("Dp/Label").GetComponent<UILabel>().text = m_heroVO.OriginDefencePoint.ToString("###,##0");
		trnfBg2.Find("Hp/Label").GetComponent<UILabel>().text = m_heroVO.InfoHealthPoint.ToString("###,##0");
		trnf.gameObject.SetActive(true);
	}
	public void CloseEnchantStat(){
		Transform trnf = m_trnfRoot.Find("PanelEnchResult/Panel");
		trnf.gameObject.SetActive(false);
	}
	public void TweenOrthSizeFinish(){
		Transform trnfBg = m_trnfRoot.Find("PanelEnchResult/Bg");
		Transform trnfRslt = trnfBg.Find("Result");	
		trnfRslt.Find("Sprite").GetComponent<BoxCollider>().enabled = true;
		trnfRslt.Find("Sprite1").gameObject.SetActive(true);
	}
	// 강화 결과 품 
	public void CloseEnchantResult(){
		Transform trnfBg = m_trnfRoot.Find("PanelEnchResult/Bg");
		Transform trnfRslt = trnfBg.Find("Result");	
		trnfRslt.Find("Sprite").GetComponent<BoxCollider>().enabled = false;
		trnfRslt.gameObject.SetActive(false);
		trnfRslt.Find("Sprite1").gameObject.SetActive(false);

		// Transform.Find returns only the first child named "effect".
		Transform trnfEnch = trnfBg.Find("effect");
		if( trnfEnch != null ){
			Destroy(trnfEnch.gameObject);
		}

		Camera cmr = GameObject.Find("Charc Camera").camera;			
        cmr.enabled = false;		
		cmr.orthographicSize = 2.5f;
		cmr.rect = new Rect(-0.88f, -0.125f, 2f, 1f); 
		
		// 효과 지우기
		Transform rootTrans = m_trnfRoot.Find("PanelEnchResult");
		rootTrans.gameObject.SetActive(false);
				
		cmr.transform.Find("Charc").localPosition = new Vector3(0f, 0f, 3f);
		cmr.transform.Find("Charc").localEulerAngles = new Vector3(0f, -180f, 0f);
		cmr.transform.Find("Charc").GetChild(0).localPosition = new Vector3(0.53f, 0f, 0f);
	
		UISprite uiSpr = trnfRslt.GetComponent<UISprite>();
		uiSpr.spriteName = "blank";
		
		CloseEnchantStat();	
		// Returns to scene 2 after the camera and model offsets are set back to their non-result
		// values.
		m_nScene = 2;
    }
	
	
	// 영웅 합성 Alert 처리 ."
	public void Alert(string sMsg){
		// The dialog is reset to its single-button layout, because ConfirmComposeHeroMat switches
		// it to the Yes/No layout.
		Transform trnfAlert = m_trnfRoot.Find("PanelAlert");
		trnfAlert.gameObject.SetActive(true);
		Transform trnf1 = trnfAlert.Find("Bg/Sprite");
		trnf1.Find("Button230").gameObject.SetActive(true);
		trnf1.Find("ButtonNo").gameObject.SetActive(false);		
		trnf1.Find("ButtonYes").gameObject.SetActive(false);						
				
		UILabel uiLblAlert = trnfAlert.Find("Bg/Sprite/Label").GetComponent<UILabel>();
		uiLblAlert.text = sMsg;
				
		// Scene 상태 관리
		m_nOldScene = m_nScene;
		m_nScene = 99;
	}
	public void CloseAlert(){
		Transform trnfAlert = m_trnfRoot.Find("PanelAlert");
		trnfAlert.gameObject.SetActive(false);
		// m_bRecvyCam is set when OpenComposeHero refuses after disabling the thumbnail camera, so
		// closing the alert turns that camera back on.
		if( m_bRecvyCam ){
			Camera cmr = GameObject.Find("Charc Camera").camera;			
	        cmr.enabled = true;
			m_bRecvyCam = false;
		}
		m_nScene = m_nOldScene;
	}
	
	public void OpenCompose(){
		OpenComposeHero(false);
	}
	
	// 영웅 합성 UI 구축." 
	public void OpenComposeHero(bool bTuto){		
		Camera cmrThumb = GameObject.Find("Charc Camera").camera;
		cmrThumb.enabled = false;
		
		// 튜토리얼 ."
		if( bTuto == false && CGameProxy.Instance.Missions[2] == "N" ){
			CGameProxy.Instance.TutoCompStep = 2;
			CCharacterVO charaOne = new CCharacterVO(9, String.Empty, "001_sheep01", 
												"001_sheep01", "C", 2, 2, 0, 0, 0, 0, 0, 0, 0, 0, 0, String.Empty,
												String.Empty, String.Empty, String.Empty, String.Empty, String.Empty,
												String.Empty, String.Empty, 0);

			CHeroVO heroOne = new CHeroVO(-1, String.Empty, 5492450, 99, 50, 0, 0, 2, 0, 0, 0, 0, 2, charaOne);
			CGameProxy.Instance.HeroList.Insert(0, heroOne);			
			
			
			CCharacterVO charaTwo = new CCharacterVO(87, String.Empty, "001_dreamflame01", 
												"001_dreamflame01", "C", 0, 2, 0, 0, 0, 0, 0,0, 0, 0, 0, String.Empty, 
												String.Empty, String.Empty, String.Empty, String.Empty, String.Empty, 
												String.Empty, String.Empty, 0);
			CHeroVO heroTwo = new CHeroVO(-2, String.Empty, 5492450, 99, 50, 0, 0, 2, 0, 0, 0, 0, 2, charaTwo);
			CGameProxy.Instance.HeroList.Insert(1, heroTwo);			
			
			m_nSelHeroNo = heroTwo.HeroNo;
			m_heroVO = heroTwo;			
		}
		
		// A hero with seven max stars is refused. Any other hero must be at full enchant and at
		// least at MaxLevel.
		if( m_heroVO.MaxEnchant == 7 ) {
			m_bRecvyCam = true;	
			Alert("★7のヒーローは合成できません。");
			return;
		}
		else{
			if( m_heroVO.MaxEnchant != m_heroVO.Enchant ) {
				Alert("最大レベル、最大強化達成で\n合成ができるようになります。");
				m_bRecvyCam = true;	
				return;
			}
			if( m_heroVO.Level < m_heroVO.MaxLevel ){
				Alert("最大レベル、最大強化達成で\n合成ができるようになります。");
				m_bRecvyCam = true;	
				return;
			}
		}
					
		m_nScene = 3;  
		m_nCompGold = 0;
		m_nSelCompHeroNo = -1;
				
		Transform gridTrnf = m_trnfRoot.Find("PanelComp/PanelView/Grid");
		UIGrid uiGrid = gridTrnf.GetComponent<UIGrid>();
		ClearGrid(gridTrnf, -320);

		Transform trnfSrc = m_trnfRoot.Find("PanelComp/PanelBg/HeroBg/CompHeroBg");
		
		// Removes a previously placed material icon from the compose slot.
		if( trnfSrc.childCount == 1) {
			DestroyImmediate(trnfSrc.GetChild(0).gameObject);
		}
		Transform trnfTarget = m_trnfRoot.Find("PanelComp/PanelBg/HeroBg");		
		Transform compTrnf = m_trnfRoot.Find("PanelComp");
		compTrnf.gameObject.SetActive(true);
		
		UISprite slotUiSpr = compTrnf.Find("PanelBg/HeroBg/CompHero").GetComponent<UISprite>();
		slotUiSpr.depth = 10;
		Transform hero1Trnf = compTrnf.Find("PanelBg/HeroBg/CompHero/Charc");

		hero1Trnf.parent.Find("Frame").GetComponent<UISprite>().spriteName = "team_slot_fram_" + m_heroVO.AttributeType;
		
		UISprite hero1uiSpr = hero1Trnf.GetComponent<UISprite>();
		
		// The atlas name takes the first three characters of ImageName, so "001_sheep01" loads
		// "UICharacter001".
		hero1uiSpr.atlas = m_bundleUIChar.Load("UICharacter" + m_heroVO.ImageName.Substring(0, 3), typeof(UIAtlas)) as UIAtlas;
		hero1uiSpr.spriteName = m_heroVO.ImageName;
		
		hero1Trnf.Find("Lv").GetComponent<UILabel>().text = "Lv" + m_heroVO.Level;
		for( int i=0; i<7; i++ ){		
			Transform trnf = hero1Trnf.Find("S" + (i+1));				
			if( i < m_heroVO.MaxEnchant ){	
				trnf.gameObject.SetActive(true);	
				UISprite uiSprStar = trnf.GetComponent<UISprite>();
				if( i < m_heroVO.Enchant ){
					uiSprStar.spriteName = "ico_star";
				}
				else{
					uiSprStar.spriteName = "ico_star_bg";
				}
			}
			else{
				trnf.gameObject.SetActive(false);	
			}
		}
		
		for( int i=0; i<CGameProxy.Instance.HeroList.Count; i++ ){
			
			// During tutorial step 2 only index 0, the first inserted hero, is listed. Otherwise a
			// candidate must share the target's MaxEnchant and be fully enchanted and at max
			// level.
			if( CGameProxy.Instance.TutoCompStep == 2 ){
				if( i > 0 )	break;
			}
			else{
				if( CGameProxy.Instance.HeroList[i].HeroNo == m_nSelHeroNo ) continue;			
				if( CGameProxy.Instance.HeroList[i].HeroNo == m_nSelCompHeroNo ) continue;	
				if( m_heroVO.MaxEnchant != CGameProxy.Instance.HeroList[i].MaxEnchant ) continue;	
				if( CGameProxy.Instance.HeroList[i].MaxEnchant != CGameProxy.Instance.HeroList[i].Enchant ) continue;	
				if( CGameProxy.Instance.HeroList[i].Level < CGameProxy.Instance.HeroList[i].MaxLevel ) continue;	
			}
			
			Transform tmpItemTrnf = Instantiate(m_trnfItemPrf, new Vector3(0f, 0f, 0f), Quaternion.identity) as Transform;
			uiGrid.AddChild(tmpItemTrnf);
			tmpItemTrnf.localScale = new Vector3(1f, 1f, 1f);	
		
			UISprite uiSpr = tmpItemTrnf.GetComponent<UISprite>();						
			uiSpr.depth = 1;
			uiSpr.name = i.ToString("00#") + ":Item:" + CGameProxy.Instance.HeroList[i].HeroNo;
						
			Transform hero2Trnf = uiSpr.transform.Find("Charc");							
						
			DisplayHero(hero2Trnf, CGameProxy.Instance.HeroList[i]);
			
			EventDelegate.Add(tmpItemTrnf.GetComponent<UIEventTrigger>().onClick, ConfirmComposeHeroMat);
		}
		gridTrnf.GetComponent<UIGrid>().Reposition();
		
		// 튜토리얼 ."
		if( bTuto == false ){
			if( CGameProxy.Instance.Missions[2] == "N" ){
				CGameProxy.Instance.TutoCompStep = 2;
				m_nDv = 1;
				OpenTutorial();
			}
		}
		
	}
	public void ConfirmComposeHeroMat(){
		m_sSelCompNm = UIEventTrigger.current.gameObject.name;
		// Reads the hero number from field [2] of the item name. Negative tutorial numbers parse
		// as well.
		m_nSelCompHeroNo2 = int.Parse(m_sSelCompNm.Split(':')[2]);
		CHeroVO heroVO2 = CGameProxy.Instance.GetHeroByHeroNo(m_nSelCompHeroNo2);
		if( m_heroVO.HeroNo == m_nSelCompHeroNo2 ) {
			Alert("素材ヒーローを選択してください。");
			return;
		}
	
		if( CGameProxy.Instance.HeroList.Count <= 3 ) {
			Alert("合成を行うには4体以上の\nヒーローが残っている必要があります。");
			return;
		}
		
		// Membership in any party, PvP deck, guild battle deck or team battle deck routes the pick
		// through a Yes/No confirmation at scene 12 instead of selecting it directly.
		bool bIsParty = false;
		for( int i=0; i<3; i++ ){
			if( IsParty(i, heroVO2.HeroNo) ){
				bIsParty = true;
				break;
			}
		}
		if( IsPvpDeck(heroVO2.HeroNo) ){
			bIsParty = true;
		}
		if( IsGuildBtlDeck(heroVO2.HeroNo) ){
			bIsParty = true;
		}
		if( IsTeamBtlDeck(heroVO2.HeroNo) ){
			bIsParty = true;
		}
		
		if( bIsParty ){
			
			Transform trnfAlert = GameObject.Find("UI Root").transform.Find("PanelAlert/Bg/Sprite");
			UILabel uiLblMsg = trnfAlert.Find("Label").GetComponent<UILabel>();
			uiLblMsg.text = "編成中のヒーローです。\n\n合成に使用しますか？";
			
			trnfAlert.Find("Button230").gameObject.SetActive(false);
					
			trnfAlert.Find("ButtonNo").gameObject.SetActive(true);
			UIButton uiBtn = trnfAlert.Find("ButtonNo").GetComponent<UIButton>();		
			// Handlers are added on each confirmation, and CloseConfirmComposeHeroMat removes
			// both.
			EventDelegate.Add(uiBtn.onClick, CloseConfirmComposeHeroMat);					
		
			trnfAlert.Find("ButtonYes").gameObject.SetActive(true);
			uiBtn = trnfAlert.Find("ButtonYes").GetComponent<UIButton>();		
			EventDelegate.Add(uiBtn.onClick, OnCompMatClickHandler);			
				
			trnfAlert.parent.parent.gameObject.SetActive(true);
			m_nScene = 12;
			
			return;
		}

		OnCompMatClickHandler();		
	}
	public void CloseConfirmComposeHeroMat(){
		Transform trnfAlert = GameObject.Find("UI Root").transform.Find("PanelAlert/Bg/Sprite");
		
		// Restores the single-button layout, hides the alert, unsubscribes both handlers and
		// returns to compose scene 3.
		trnfAlert.Find("Button230").gameObject.SetActive(true);	
		trnfAlert.Find("ButtonNo").gameObject.SetActive(false);		
		trnfAlert.Find("ButtonYes").gameObject.SetActive(false);						
		
		trnfAlert.parent.parent.gameObject.SetActive(false);
		UIButton uiBtn = trnfAlert.Find("ButtonNo").GetComponent<UIButton>();		
		EventDelegate.Remove(uiBtn.onClick, CloseConfirmComposeHeroMat);
		uiBtn = trnfAlert.Find("ButtonYes").GetComponent<UIButton>();		
		EventDelegate.Remove(uiBtn.onClick, OnCompMatClickHandler);
		
		m_nScene = 3;
	}
}
