/*
 * Holds one game item's settings plus a writable IsUse flag, and builds its display text. When an
 * effect name is given, the constructor loads that Transform from the Effects001.unity3d bundle,
 * fetched through CGameProxy.Instance, so that bundle must already be available there. Description
 * fills the stored format text with different values depending on the category code in m_sDv and
 * on the item code.
 */
using UnityEngine;

public class CGameItemVO {

    private string m_sDv;
    private int m_nItemCd;
    private string m_sItemNm;
    private string m_sEff;
    private float m_fVal;
    private int m_nTm;
    private int m_nClTm;
    private int m_nGold;
    private string m_sDescrpt;
    private Transform m_trnfActEff;
    private int m_nLmtNo;
    /// <summary>
    /// Starts false and changes only through the IsUse setter.
    /// </summary>
    private bool m_bUse;

    public CGameItemVO(string sDv, int nItemCd, string sItemNm, string sEff, float fVal, int nTm, int nClTm, int nGold, string sDescrpt, string sActEff, int nLmtNo) {
        m_sDv = sDv;
        m_nItemCd = nItemCd;
        m_sItemNm = sItemNm;
        m_sEff = sEff;
        m_fVal = fVal;
        m_nTm = nTm;
        m_nClTm = nClTm;
        m_nGold = nGold;
        m_sDescrpt = sDescrpt;

        m_nLmtNo = nLmtNo;
        m_bUse = false;

        // An empty effect name skips the bundle load, and ActiveEffect then stays null.
        if (sActEff != string.Empty)
        {
            AssetBundle assetAB = CGameProxy.Instance.GetAssetBundle("Effects001.unity3d");
            m_trnfActEff = assetAB.Load(sActEff, typeof(Transform)) as Transform;
        }
    }

    public bool IsUse
    {
        get { return m_bUse; }
        set { m_bUse = value; }
    }

    public int ItemCode
    {
        get { return m_nItemCd; }
    }

    public string ItemName
    {
        get { return m_sItemNm; }
    }

    public string Effect
    {
        get { return m_sEff; }
    }

    public float Value
    {
        get { return m_fVal; }
    }

    public int SkillTime
    {
        get { return m_nTm; }
    }

    public int CooldownTime
    {
        get { return m_nClTm; }
    }

    public int Price
    {
        get { return m_nGold; }
    }

    public string Des
    {
        get { return m_sDescrpt; }
    }

    public string Description
    {
        get 
        { 
            // Values are multiplied by 100 to show percentages. For category "A", item code 3 with
            // SkillTime 10 and Value 0.25 fills {0} with 10 and {1} with 25.
            if (m_sDv == "A") {
                switch (m_nItemCd) {
                    case 1:return string.Format(m_sDescrpt, m_fVal*100F);
                    case 2:case 3:case 4:case 5:return string.Format(m_sDescrpt, m_nTm, m_fVal * 100F);
                    case 9:return string.Format(m_sDescrpt, m_nTm);
                    default : return m_sDescrpt;
                }
            }else if (m_sDv == "P" || m_sDv == "F") {
                switch (m_nItemCd) {
                    case 2: case 3: case 4: return string.Format(m_sDescrpt, m_fVal * 100F);
                    // The cast truncates, so a Value of 3.7 fills the text with 3. string.Format
                    // throws FormatException if the text uses more placeholders than the arguments
                    // given.
                    case 5: return string.Format(m_sDescrpt, (int)m_fVal);
                    default : return m_sDescrpt;
                }
            }else if (m_sDv == "V") {
                // Category "V" uses Value times 100 for every item code. Any other category
                // returns the text unformatted.
                return string.Format(m_sDescrpt, m_fVal * 100F);
            }else {
                return m_sDescrpt;
            }
        }
    }

    public Transform ActiveEffect{
        get { return m_trnfActEff; }
    }

    public int LimitNo
    {
        get { return m_nLmtNo; }
    }
}
