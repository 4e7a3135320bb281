/*
 * Unity component that keeps per-card state in private fields and exposes only the turn flag to
 * other scripts.
 */
using UnityEngine;

public class CBonusCard : MonoBehaviour
{
	private UISprite			m_uiSprite;
	private int					m_nCnt;
	private bool				m_bTurn;
	private bool				m_bCount;
	private float				m_fCount;
	private UILabel				m_lblCount;
	private UILabel				m_lblItemNm;
	private UIButton			m_uiButton;
	private int					m_nSelIdx;
	private int					m_nSeqNo;
	private AssetBundle			m_bundleEffs;
	private AssetBundle			m_bundleSnds;
	private GameObject			m_gmObjPlayer;

	private float				m_fSpeed					= 3f;

	private int					m_nNextCnt					= 5;
	private int					m_nCdRtCnt					= 6;

	/// <summary>
	/// Reads and writes m_bTurn directly, with no checks or side effects.
	/// </summary>
	public bool Turn
	{
		get{return m_bTurn;}
		set{m_bTurn			= value;}
	}
}
