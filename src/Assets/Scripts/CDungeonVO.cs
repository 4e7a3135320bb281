/*
 * Holds one dungeon's settings and lists, and picks drop items at random from a cumulative-weight
 * list. The constructor parses a colon-separated box string into a four-slot array and starts the
 * stage, image and drop item lists empty. Those lists are returned by reference, so other code
 * fills them through the properties. TimeAttack reads shared state from CGameProxy.Instance on
 * every read, so its result can change between reads. The random selectors expect DropItemList
 * sorted by rising SelectIndex, with the last entry holding the total weight.
 */
using UnityEngine;
using System;
using System.Collections.Generic;


public class CDungeonVO {
    // dungeon attribute type
    public enum TYPE
    {
        NORMAL = 0,
    }

    private int m_nDgnCd;
    private string m_sDgnNm;
    private List<CStageVO> m_stgList;
    private List<string> m_imgList;
    private int m_nTmAtk;
    private float m_fTm;
    private string m_sLstUpDt;
    private float m_fItemDrop;
    private int m_nAttrType;
    private List<CDropItemVO> m_dropItemList;
    /// <summary>
    /// Has exactly four slots. A box string such as "10:20:30:40" gives {10,20,30,40}, and "5:5"
    /// gives {5,5,0,0}. A string with more than four parts throws IndexOutOfRangeException in the
    /// constructor.
    /// </summary>
    private int[] m_nArrBoxPer = new int[4];

    public CDungeonVO(int nDgnCd, string sDgnNm, int nTmAtk, float fTm, string sLstUpDt, float fItemDrop, string sBoxPer, int nAttrType) {
        m_nDgnCd = nDgnCd;
        m_sDgnNm = sDgnNm;
        m_nTmAtk = nTmAtk;
        m_fTm = fTm;
        m_sLstUpDt = sLstUpDt;
        m_fItemDrop = fItemDrop;
        m_nAttrType = nAttrType;

        string[] arrBoxPer = sBoxPer.Split(':');
        for(int i=0; i<arrBoxPer.Length; i++) {
            // int.Parse throws FormatException on any part that is not a whole number.
            m_nArrBoxPer[i] = int.Parse(arrBoxPer[i]);
        }

        m_stgList = new List<CStageVO>();
        m_imgList = new List<string>();
        m_dropItemList = new List<CDropItemVO>();
    }

    public int DungeonCode
    {
        get { return m_nDgnCd; }
    }

    public string DungeonName
    {
        get { return m_sDgnNm; }
    }

    public List<CStageVO> StageList
    {
        get { return m_stgList;}
    }

    public List<string> ImageList
    {
        get { return m_imgList;}
    }

    public float MinTime
    {
        get { return m_fTm; }
    }

    public int TimeAttack
    {
        get { 
			// Adds 60 when the TIME_EXTEND passive item is in use outside an event dungeon, so a
			// stored 180 reads as 240.
			if(CGameProxy.Instance.PassiveItemList[(int)CGameProxy.PassiveItem.TIME_EXTEND].IsUse && !CGameProxy.Instance.IsEventDungeon) {
				return m_nTmAtk + 60;
			}else {
            	return m_nTmAtk; 
			}
		}
    }

    public float ItemDropRatio
    {
        get { return m_fItemDrop; }
    }

    public List<CDropItemVO> DropItemList
    {
        get { return m_dropItemList; }
    }

    public int[] BoxPerList
    {
        get { return m_nArrBoxPer; }
    }

    public CStageVO GetStage(int nStgCd)
    {
        // Linear search that returns the first stage with a matching code, or null when none
        // matches.
        for (int c = 0; c < m_stgList.Count; c++)
		{
			CStageVO stgV = m_stgList[c];
			if (stgV.StageCode == nStgCd)
			{
				return stgV;
			}
		}

        return null;
    }

    public void Reset()
    {
		for (int c = 0; c < m_stgList.Count; c++)
		{
            m_stgList[c].Reset();
		}
    }

    public void UpdateMinTime(float fTm) {
        // -1 marks that no time has been recorded yet. Starting at -1, recording 95.5 stores it,
        // then 102 leaves 95.5, and 80 replaces it.
        if (m_fTm == -1) {
            m_fTm = fTm;
        }
        else if(m_fTm > fTm)
        {
            m_fTm = fTm;
        }
    }

    public CDropItemVO SelectRandomItem()
    {
		// Random.Range with ints excludes the upper bound, so the roll runs from 1 to the last
		// SelectIndex inclusive. With SelectIndex values 30, 70 and 100, a roll of 45 returns the
		// second item. An empty list throws when the last entry is read.
		int nIndex = UnityEngine.Random.Range(1, m_dropItemList[m_dropItemList.Count-1].SelectIndex + 1);
		for (int a = 0; a < m_dropItemList.Count; a++)
		{
			CDropItemVO dropItemV = m_dropItemList[a];
			if (dropItemV.SelectIndex >= nIndex) {
				return dropItemV;
			}
		}

        return null;
    }

    public CDropItemVO SelectShowItem()
    {
		// Picks uniformly by position and ignores the weights. An empty list makes Range(0,0)
		// return 0, and the index then throws.
		int nIndex = UnityEngine.Random.Range(0, m_dropItemList.Count);
		return m_dropItemList[nIndex];
    }

    //등급이 normal인 것
    public CDropItemVO SelectSetItem()
    {
        // Takes as the cap the SelectIndex of the last entry in the leading run with Rare 0, and
        // stops at the first entry with another Rare value. With Rare 0, 0, 1 and SelectIndex 30,
        // 70, 100, the cap is 70 and the roll lands only on the first two entries. If the first
        // entry is not Rare 0, the cap stays 0, Range(1,1) returns 1, and the first entry with
        // SelectIndex of at least 1 is chosen.
        int maxIndex = 0;
        for(int y = 0; y < m_dropItemList.Count; y++) {
            if(m_dropItemList[y].Rare == 0)
                maxIndex = m_dropItemList[y].SelectIndex;
            else
                break;
        }
		int nIndex = UnityEngine.Random.Range(1, maxIndex+1 );
		for (int a = 0; a < m_dropItemList.Count; a++)
		{
			CDropItemVO dropItemV = m_dropItemList[a];
			if(dropItemV.SelectIndex >= nIndex) {
				return dropItemV;
			}
		}

        return null;
    }

    public string GetBossMonster() {
        // Returns the first image name that contains ":B:", or null when none does.
        for(int a = 0; a < m_imgList.Count; a++) {
            string imgName = m_imgList[a];
            if(imgName.IndexOf(":B:") > -1)
                return imgName;
        }

        return null;
    }

    public List<string> GetMonsterList() {
        // Builds a new list of the image names without ":B:". Every ":B:" entry is left out,
        // including any that come after the one GetBossMonster returns.
        List<string> lsTemp = new List<string>();
        for(int a = 0; a < m_imgList.Count; a++) {
            string imgName = m_imgList[a];
            if(imgName.IndexOf(":B:") == -1)
                lsTemp.Add(imgName);
        }

        return lsTemp;
    }

}
