/************************************************
 *	액티브아이템 VO클래스
 * **********************************************/
using UnityEngine;

/// <summary>
/// Wraps a game item definition with a level and a per-level increment. Most properties read
/// straight through to that item. Value scales the item's base value by level, and Description
/// fills the item's text template according to its item code. Gold and Dia derive a cost from the
/// level.
/// </summary>
public class CActiveItemVO
{
	// timed effect items (item code 2..5)
	public enum ACTION_IDX
	{
		ATK = 2,		// attack up
		DEF = 3,		// defence up
		SPEED = 4,		// attack speed up
		CRITICAL = 5,	// critical up
	}

	private CGameItemVO m_gmItem;
	private int m_nLvl;			// 레벨
	private float m_fIncPer;	// 레벨당 증가량

	public CActiveItemVO(int nLvl, float fIncPer, CGameItemVO gmItem)
	{
		m_nLvl = nLvl;
		m_fIncPer = fIncPer;
		m_gmItem = gmItem;
	}

	public int Level
	{
		get { return m_nLvl; }
	}

    public int ItemCode
    {
        get { return m_gmItem.ItemCode; }
    }

    public int LimitNo
    {
        get { return m_gmItem.LimitNo; }
    }

    public int CooldownTime
    {
        get { return m_gmItem.CooldownTime; }
    }

    public int SkillTime
    {
        get { return m_gmItem.SkillTime; }
    }

    public string Effect
    {
        get { return m_gmItem.Effect; }
    }

    public Transform ActiveEffect
    {
        get { return m_gmItem.ActiveEffect; }
    }

    public float Value
    {
        // Grows linearly with level: base 0.1, increment 0.02 and level 3 give 0.1 + 0.02 * 3 =
        // 0.16.
        get { return m_gmItem.Value + m_fIncPer * m_nLvl; }
    }

    public int Price
    {
        get
        {
            return 0;
        }
    }

    public string ItemName
    {
        get { return m_gmItem.ItemName; }
    }

    public string Description
    {
        get
        {
            switch (m_gmItem.ItemCode)
            {
                case 1:
                    return string.Format(m_gmItem.Des, Value * 100);

                case 2:
                case 3:
                case 4:
                case 5:
                    // Value is shown as a percent with up to two decimals, so 0.16 appears as 16.
                    return string.Format(m_gmItem.Des, m_gmItem.SkillTime, (Value * 100).ToString("#0.##"));

                case 9:
                    return string.Format(m_gmItem.Des, m_gmItem.SkillTime);

                default:
                    return m_gmItem.Des;
            }
        }
    }
	public int Gold
    {
        // Rounds up to a multiple of 100: level 4 gives 125 + 250 - 4 + 1 - 10 = 362, which rounds
        // 3.62 up to 4, so 400; level 0 gives 100.
        get { return (int)(Mathf.Ceil((Mathf.Pow(m_nLvl + 1, 3f) + 10 * Mathf.Pow(m_nLvl + 1, 2f) - m_nLvl + 1 - 10) / 100f)) * 100; }
    }
	
	public int Dia
	{
		// Rounds up, so any positive Gold costs at least 1; 400 gold gives 1.
		get {return (int)Mathf.Ceil(Gold / 1000f);}
	}
}
