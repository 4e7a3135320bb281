/*
 * Spawns waves of monsters around this object and starts a new wave once the last one is gone.
 * Each frame, Update checks that the object named "FreePlayer" is within 40 units, no monsters are
 * alive and no wave is pending. It then runs StartMonsterGen, which waits, clears the count and
 * runs GenerateMonster. GenerateMonster places monsters one by one and clears m_bGen at the end.
 * DecreaseMonster lowers the live count, so SectorVO must be set before any wave starts.
 */
using System;
using UnityEngine;
using System.Collections;

public class CSectorController : MonoBehaviour {

    private CSectorVO m_sectorVO;
    private int m_nMonCnt = 0;
    private Transform m_trnfMonPrf = null;
    private Transform m_trnfRoot = null;
    private Transform m_trnfEff = null;
    /// <summary>
    /// Stays true from scheduling until GenerateMonster finishes, so Update cannot queue a second
    /// wave meanwhile.
    /// </summary>
    private bool m_bGen = false;
    private bool m_bFirst = true;

    public CSectorVO SectorVO
    {
        set { m_sectorVO = value; }
    }

	// Use this for initialization
	void Awake () {
        m_trnfMonPrf = Resources.Load("FreeMonster", typeof(Transform)) as Transform;
	}

    void Start()
    {
    }
	
	// Update is called once per frame
	void Update () {
	    GameObject objPlayer = GameObject.Find("FreePlayer");
	    if (objPlayer != null && 
	        Vector3.Distance(objPlayer.transform.position, transform.position) <= 40f && 
	        m_nMonCnt == 0 && 
	        !m_bGen)
	    {
	        m_bGen = true;

	        if (m_bFirst == true)
	        {
	            // The first wave waits a fixed 2 seconds; later waves use the sector's random
	            // regen time.
	            StartCoroutine("StartMonsterGen", 2);
	            m_bFirst = false;
	        }
	        else
	        {
	            StartCoroutine("StartMonsterGen", m_sectorVO.GetRandomRegenTime());
	        }
	    }
	}

    public void Init()
    {
        StartCoroutine("GenerateMonster");
    }

    private IEnumerator GenerateMonster()
    {
        int nBossCnt = 0;
        AssetBundle bundleEffect = CGameProxy.Instance.GetAssetBundle("Effects001.unity3d");
        m_trnfEff = bundleEffect.Load("rpmfx_buff01_red", typeof(Transform)) as Transform;

        // RegenCount counts draws, not spawns: null draws and extra bosses are skipped, so a wave
        // can hold fewer monsters.
        for (int i = 0; i < m_sectorVO.RegenCount; i++)
        {
            CMonsterVO monVO = m_sectorVO.GetRandomMonster();

            if (monVO != null)
            {
                // 보스몬스터는 한 번에 한 마리만. 소형의 경우 모두 생성
                if (monVO.Type == "B")
                {
                    if (nBossCnt == 0)
                    {
                        nBossCnt++;
                    }
                    else
                    {
                        continue;
                    }
                }
                
                // The random point lies in a disc of the sector radius and becomes x/z at local y
                // 0.
                Vector2 vc2MonPos = UnityEngine.Random.insideUnitCircle * m_sectorVO.Radius;
                Transform trnfMon = Instantiate(m_trnfMonPrf, new Vector3(0, 0, 0), Quaternion.identity)
                                   as Transform;

                trnfMon.parent = transform;
                trnfMon.localPosition = new Vector3(vc2MonPos.x, 0, vc2MonPos.y);

                CFreeMonster fm = trnfMon.GetComponent<CFreeMonster>();
                fm.Monster = monVO;

                Transform trnfEff = Instantiate(m_trnfEff, trnfMon.position, Quaternion.identity) as Transform;
                Destroy(trnfEff.gameObject, 2f);
                // A new wave is only allowed once DecreaseMonster brings this back to 0.
                m_nMonCnt++;

                float fRnd = UnityEngine.Random.Range(1f, 2f);
                yield return new WaitForSeconds(fRnd);
            }
        }

        m_bGen = false;

        yield return null;
    }

    public void DecreaseMonster()
    {
        if (m_nMonCnt > 0)
        {
            m_nMonCnt--;
        }
    }

    private IEnumerator StartMonsterGen(int nSec)
    {
        yield return new WaitForSeconds(nSec);
        m_nMonCnt = 0;
        StartCoroutine("GenerateMonster");
    }

}
