using UnityEngine;

public class CScrollVertiCalMovement : MonoBehaviour {	
	
	// Set Value
	public Transform ItemPrf;			// 아이템들의 프리팹
	int nViewColsCnt = 4;				// 보여지는 아이템 개수(Grid,
	int nViewRowsCnt = 3;				// 스크롤뷰의 Rows 수
	int nTmpViewRowsCnt = 2;			// 임시 boundary
	public int nItemHeight = 90;		// 아이템사이즈 (기본 90)

	// 스크롤뷰를 포함한 항목들 컨테이너 오브젝트
	UIPanel ScrollPanel; 				// 스크롤뷰 패널
	float nPanelClippingOffsetY;       	// 패널 ClippingOffset 값 저장
	public int nLstRowsIdx = 0;			// Prefab화 하지 않은 부분의 Grid영역 Rows Index
	int nLstDataSelIdx = 0;				// DataList에 있는 항목들의 Index(리스트 항목수, tOpenList.Count)
	
	int nMaxRowsIdx; 					//맥스 인발리드 로케이션 Y(최대 스크롤 가능한 Y값의 Rows 인덱스 개수)
	[HideInInspector]
	public int nTotDataCnt = 0;			// 전체 아이템 개수
	Vector3 vDpPanelLocalPos;
	[HideInInspector]
	public bool bChgPosition = false;	// Item 포지션 변경의 유무

	/***************************************************************/
	[HideInInspector]		
	public Transform trnGrid = null;	
	[HideInInspector]
	public UIGrid uiGrid = null;		
	/***************************************************************/
	float nUiGridLocalPosY;				//CEid_090302
	
	// Property
	public int TotDataCnt { get { return nTotDataCnt; } set { nTotDataCnt = value; } }
	public int LstRowsIdx { get { return nLstRowsIdx; } set { nLstRowsIdx = value; } }	
	
	// Instance
	public void Start () {
		int nLoopCnt = 0;
		
		trnGrid = transform.Find("Grid");
		uiGrid = trnGrid.GetComponent<UIGrid>();
		nUiGridLocalPosY = trnGrid.GetComponent<Transform>().localPosition.y;	//CEid_090302
		
		ScrollPanel = GetComponent<UIPanel>();
		nPanelClippingOffsetY = ScrollPanel.clipOffset.y;
		
		vDpPanelLocalPos = transform.localPosition;
		nItemHeight = (int)uiGrid.cellHeight;
		nViewColsCnt = uiGrid.maxPerLine;	//CEid_090302
		
		nViewRowsCnt = (int)Mathf.Ceil((float)ScrollPanel.baseClipRegion.w / uiGrid.cellHeight);
		
		// 스크롤뷰 전체 맥스 인덱스, 나머지 나온 0이면 -1
		nMaxRowsIdx = (int)Mathf.Ceil((float)nTotDataCnt / (float)nViewColsCnt); 
		if(nMaxRowsIdx == 0)
			nMaxRowsIdx++;
		
		GetComponent<UIScrollView>().disableDragIfFits = false;		// 항목의 수가 많지 않으면 드래그 불가능하게 설정
		if(nViewRowsCnt >= nMaxRowsIdx)
			GetComponent<UIScrollView>().disableDragIfFits = true;
		
		if(nViewRowsCnt >= nMaxRowsIdx)			// 항목수가 보여지는 Rows수보다 작거나 같은 경우
			nLoopCnt = nTotDataCnt;				// 전체 아이템 생성
		else
			nLoopCnt = (nViewRowsCnt + 2) * nViewColsCnt;	// 전체 항목수보다 많은 경우는 보여지는 아이템 만큼만(경계에서 위아래 한줄)
		
		// 아이템 생성
		for(int i = 0; i < nLoopCnt; i++)
		{
			Transform trListItem = Object.Instantiate(ItemPrf, Vector3.zero, Quaternion.identity) as Transform;
			uiGrid.AddChild(trListItem);
			trListItem.transform.name = "Item";		// 아이템 이름			
			trListItem.transform.localScale = new Vector3(1.0f, 1.0f, 0.0f);

			ListItemControl(i, i);			// 컨트롤
			
			if(i > nTotDataCnt -1)	// 전체 아이템 개수보다 많으면 가려준다. 
			{
				trListItem.gameObject.SetActive(false);
			}
			else{
				nLstDataSelIdx++;
			}
		}
		
		uiGrid.Reposition();		// 배열을 수정함

		// 아이템 이동 이벤트 설정
		ScrollPanel.onClipMove = OnMove;
	} // end Start()
	
	
	void Update () {
		
	
	}
	
	// 이동 메서드
	void OnMove(UIPanel ScrollPanel) {
		
		// 항목의 수가 Grid 수보다 작으면 드래그 불가능 하게 설정
		if(nViewRowsCnt*uiGrid.maxPerLine > nTotDataCnt)
			GetComponent<UIScrollView>().disableDragIfFits = true;

		// 스프링 패널을 실행시 isMoving 인지 체크 하여야 한다.
		if(GetComponent<SpringPanel>() != null) {
			float nMinBoundaryLocationY = 0;
			// 스크롤뷰 Range의 Max Y
			float nMaxBoundaryLocationY = ((int)Mathf.Ceil((float)nTotDataCnt / (float)nViewColsCnt)-nViewRowsCnt) * nItemHeight 
					+ nPanelClippingOffsetY * -1 + (ScrollPanel.clipSoftness.y * 2);

			if(nTotDataCnt != nViewRowsCnt) {
				nMaxBoundaryLocationY += nUiGridLocalPosY; 				//CEid_090302
				nMaxBoundaryLocationY += ScrollPanel.baseClipRegion.y;	//CEid_090302
			}

			nMaxBoundaryLocationY -= nItemHeight;
			float nRealYpos = nMinBoundaryLocationY;				// 실제 위치 값
			
			GetComponent<SpringPanel>().enabled = false;
			if( GetComponent<Transform>().localPosition.y < nMinBoundaryLocationY
				|| GetComponent<Transform>().localPosition.y > nMaxBoundaryLocationY) {
				if( transform.localPosition.y > nMinBoundaryLocationY) {
					nRealYpos = nMaxBoundaryLocationY;
				}
				SpringPanel.Begin(gameObject, new Vector3(transform.localPosition.x, nRealYpos, transform.localPosition.z), 10);
				GetComponent<SpringPanel>().enabled = true;
			}
				
			// 스크롤뷰의 Maxlocation  Y (mMaxLocation)
			if(nViewRowsCnt * uiGrid.maxPerLine < nTotDataCnt) {
				if( GetComponent<Transform>().localPosition.y > (nMaxRowsIdx * uiGrid.cellHeight) - ScrollPanel.baseClipRegion.w) {
					SpringPanel.Begin(gameObject, 
						new Vector3(transform.localPosition.x, (nMaxRowsIdx*uiGrid.cellHeight) - ScrollPanel.baseClipRegion.w, transform.localPosition.z), 10);
					GetComponent<SpringPanel>().enabled = true;
				} // end if
			} // end if
		} // end if

		// 페이지 넘어가는 곳을 예상
		float nPanelCurYpos = GetComponent<Transform>().localPosition.y;	// 현재 위치
		int nCalcTopRowsIdx = (int)(nPanelCurYpos / nItemHeight);			// 전체 Rows 중 맨 위에있는 보이는건 첫줄이기 때문에 Panel.Y좌표 / 아이템Height가 첫줄Row의 Index
		bool bIsPageUp = true;
		int nChkPageUpCnt = 0;
		int nChkPageDownCnt = nViewRowsCnt;
		
		if(bChgPosition) 
		{
			nChkPageDownCnt = 0;
			bChgPosition = false;
		}
		
		if(nLstRowsIdx <= 0)
			nLstRowsIdx = nCalcTopRowsIdx;
			
		if(vDpPanelLocalPos.y > nPanelCurYpos) 	// 아래로 이동해야하는지 확인하여 해야할 행동이다.
			bIsPageUp = false;
		
		if( nPanelCurYpos < 0 
			|| 	nPanelCurYpos > ((nMaxRowsIdx - nViewRowsCnt) * nItemHeight) 	// 놓이는 곳이 스크롤 범위보다큰경우
			||  nMaxRowsIdx < nViewRowsCnt) 									// 항목수가 보여지는 행보다 작은 경우
			return;
		
		if(vDpPanelLocalPos.y != nPanelCurYpos) {			// 이전 Panel 위치와 현재 위치가 같지 않을 때
			// 위로 스와이프 했을 때(scroll Content를 기준으로)
			for(int i = 0; i < trnGrid.childCount; i++) {							// 전체 자식수의 갯수만큼 반복
				if(nChkPageUpCnt >= uiGrid.maxPerLine)
					break;
				
				if(bIsPageUp) {							// UP이면 (컨텐츠가 위로)
					if(nCalcTopRowsIdx -1 < 0) 			// 첫번째 행이면 body를 넘어 갔기 때문에		// 낮은 Index, Top, Next
						break;							// 예) nViewRowsCnt == 3일 때, 첫번째행이면 2-1 = 1이므로 (Index 1)에서 넘어갔다는 표시 (Index 0)에서 넘어간 것이 아님
					// 가시거리 밖으로 넘어갔는지 체크
					if(trnGrid.GetChild(i).localPosition.y >= ((nCalcTopRowsIdx -1) * nItemHeight) * -1) {
						if( nChkPageUpCnt == 0 )		// 한번만 실행
							nLstRowsIdx += 1;			// 3 > 4
						
						trnGrid.GetChild(i).name = "Item" + i + "_" + nChkPageUpCnt + "_" + nLstRowsIdx;
						trnGrid.GetChild(i).localPosition = new Vector2(trnGrid.GetChild(i).localPosition.x, 
																		((nLstRowsIdx + nViewRowsCnt) *nItemHeight) * -1);
	
						ListItemControl(i, ((nLstRowsIdx + nChkPageDownCnt)*nViewColsCnt) + nChkPageUpCnt);
						nChkPageUpCnt++;
					}
				}
				else {									// Down 컨텐츠가 아래로
					if(trnGrid.GetChild(i).localPosition.y <= (nCalcTopRowsIdx +1 +  nViewRowsCnt) * nItemHeight * -1) {
						if( nChkPageUpCnt == 0 )
							nLstRowsIdx -= 1;			// 3-1 = 2
							
						if(nLstRowsIdx -1 < 0)
							break;
						trnGrid.GetChild(i).name = "Item";
						trnGrid.GetChild(i).localPosition = new Vector2(trnGrid.GetChild(i).localPosition.x, 
										((nLstRowsIdx -1) * nItemHeight) * -1);
	
						ListItemControl(i, ((nLstRowsIdx -1)*nViewColsCnt) + nChkPageUpCnt);
						nChkPageUpCnt++;
					}
				}
			}
		} // end if
		vDpPanelLocalPos = GetComponent<Transform>().localPosition;
	}
	
	// 스크롤 한 양 만큼 적용(그리드와 패널이 일치시킬때 사용)
	public virtual void PanelPositionChg(int nSelRowsIdx)
	{
		float nPositionY = 0;
		
		// CRreidSystem-090217_1 ////////////////////////////////////////////////
		nPositionY = nSelRowsIdx * trnGrid.GetComponent<UIGrid>().cellHeight;
		////////////////////////////////////////////////////////////////////////
		
		float nPositionSum = 0;
		
		bChgPosition = true;	// 포지션 변신
		transform.localPosition = new Vector2(transform.localPosition.x, nPositionY);
		ScrollPanel.clipOffset = new Vector2(ScrollPanel.clipOffset.x, nPositionY * -1 );
		ScrollPanel.onClipMove = OnMove;
		
		for(int i = 0 ; i < trnGrid.childCount; i++){
			nPositionSum = (nSelRowsIdx*nItemHeight + (i/trnGrid.GetComponent<UIGrid>().maxPerLine)*nItemHeight) * -1;
			
			trnGrid.GetChild(i).GetComponent<Transform>().localPosition = new Vector2(trnGrid.GetChild(i).GetComponent<Transform>().localPosition.x , nPositionSum);
		}
		
	} // end PanelPositionChg()
	
	// 그리드 내 모든 아이템 정렬
	public void GridItemReSet()
	{
		for(int i = trnGrid.childCount - 1; i >= 0; i--) {
			Object.DestroyImmediate(trnGrid.GetChild(i).gameObject);
		} // end for
		Start();
	} // end GridItemReSet()
	
	// 그리드 하위에 아이템 하나만 추가할 때
	public void GridAddItem(int nDataSelIdx) {
		int nChildrenCount = trnGrid.childCount;
		Transform trListItem = Object.Instantiate(ItemPrf, Vector3.zero, Quaternion.identity) as Transform;
		uiGrid.AddChild(trListItem);
		trListItem.transform.name = "Item";		// 아이템 이름			
		trListItem.transform.localScale = new Vector3(1.0f, 1.0f, 0.0f);
		uiGrid.Reposition();
		ListItemControl(nChildrenCount, nDataSelIdx);

	} // end GridAddItem()
	
	// 자식들 컨트롤, 하위 클래스에서 오버라이드하여 구현
    public virtual void ListItemControl(int nGridItemIdx, int nDataSelIdx) {
    } // end ListItemControl()
} // end class
