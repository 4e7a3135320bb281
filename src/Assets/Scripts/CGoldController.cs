/*
 * A dropped gold piece or item waits m_fWaitTime seconds after Start. It then moves each frame
 * toward a point one unit above the Player. Once it is within 0.5 units, it sends "name:count" to
 * the player and destroys itself.
 */
using UnityEngine;

/// <summary>
/// 落ちたゴールド・アイテム: しばらく転がってからプレイヤーへ飛び、届くと名前と個数を渡して消える
/// (報酬はモンスターが ReceiveRewards で渡し済み、プレイヤーはカウンターを上げる)
/// </summary>
public class CGoldController : MonoBehaviour
{
	#region Fields
	public float		m_fWaitTime		= 1.0f;			// 落ちてから飛び始めるまで
	public float		m_fSpeed		= 20f;			// 飛ぶ速さ

	private int			m_nCount		= 1;			// 個数 (ゴールドは5まで)
	private float		m_fStartTime;
	private Transform	m_trnfTarget;
	#endregion

	#region Properties
	public int Count
	{
		get { return m_nCount; }
		set { m_nCount = value; }
	}
	#endregion

	#region Unity
	void Start()
	{
		m_fStartTime = Time.time;

		GameObject gmObjPlayer = GameObject.FindWithTag("Player");
		if (gmObjPlayer != null)
		{
			m_trnfTarget = gmObjPlayer.transform;
		}
	}

	void Update()
	{
		if (Time.time - m_fStartTime < m_fWaitTime)
		{
			return;
		}

		// If no Player was found at Start, or it has since been destroyed, the drop removes itself
		// instead of flying.
		if (m_trnfTarget == null)
		{
			Destroy(gameObject);
			return;
		}

		Vector3 v3Trgt = m_trnfTarget.position + Vector3.up;
		transform.position = Vector3.MoveTowards(transform.position, v3Trgt, m_fSpeed * Time.deltaTime);

		if (Vector3.Distance(transform.position, v3Trgt) < 0.5f)
		{
			m_trnfTarget.SendMessage("DiaplayReceiveItemEffect", name + ":" + m_nCount);
			Destroy(gameObject);
		}
	}
	#endregion
}
