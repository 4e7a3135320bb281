using UnityEngine;

/// <summary>
/// エフェクト: 遅れて子プレハブを付ける (攻撃速度に合わせて速さを変える)
/// </summary>
public class NcAttachPrefab : MonoBehaviour
{
	#region Fields
	public GameObject	m_AttachPrefab;					// 付けるプレハブ
	public float		m_fDelayTime		= 0f;		// 付けるまでの時間
	public float		m_fPrefabSpeed		= 1f;		// 速さ (キャラクターの攻撃速度)
	public float		m_fDestroyTime		= 0f;		// 付けたものを消すまで (0: 消さない)

	private GameObject	m_gmObjAttached;
	private float		m_fStartTime;
	#endregion

	#region Unity
	void Start()
	{
		m_fStartTime = Time.time;
	}

	void Update()
	{
		if (m_gmObjAttached != null || m_AttachPrefab == null)
		{
			return;
		}

		float fSpeed = m_fPrefabSpeed > 0f ? m_fPrefabSpeed : 1f;
		if (Time.time - m_fStartTime < m_fDelayTime / fSpeed)
		{
			return;
		}

		m_gmObjAttached = Instantiate(m_AttachPrefab, transform.position, transform.rotation) as GameObject;
		m_gmObjAttached.transform.parent = transform;

		if (m_fDestroyTime > 0f)
		{
			Destroy(m_gmObjAttached, m_fDestroyTime / fSpeed);
		}
	}
	#endregion
}
