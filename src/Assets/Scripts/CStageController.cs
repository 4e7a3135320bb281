/*
 * Builds a dungeon stage and stages the boss entrance. Start reads the selected dungeon and the
 * current stage from CGameProxy. It then activates obstacles, spawns traps and ordinary monsters,
 * enables warps, sets the area music on the first stage, and passes the stage to the Player
 * through Init. DisplayBossMonster later spawns the B and D monsters that Start held back, and
 * switches to boss music. SetCamera starts a coroutine chain that pans to a monster, plays
 * effects, shows a warning and pans back; when the tween finishes, the monster, D-type monsters
 * and the player are released.
 */
using UnityEngine;
using System.Collections;
using System;

//#####################################
// ステージ
//#####################################
public class CStageController : MonoBehaviour
{
	/// <summary>
	/// Set in Start. DisplayBossMonster reloads the stage using CurrentStageIndex.
	/// </summary>
	private CDungeonVO m_dgnVO;
	private CStageVO m_stgVO;
	/// <summary>
	/// Effect prefab loaded once in Start and instantiated for every boss-entrance effect.
	/// </summary>
	private Transform m_trnfEff;
	private bool m_bBoss;	// ボス戦
	private bool m_bFus;	// ボス戦（融合）
	private bool m_bBossDead;
	private Transform m_trnfMonPrf;
	/// <summary>
	/// The monster focused by SetCamera, which ResetCamera and ResetCameraFinish use later.
	/// </summary>
	private CMonster m_mon;
	/// <summary>
	/// Holds the finish callback so ResetCameraFinish can remove the same delegate that was added.
	/// </summary>
	private EventDelegate m_evtDlgt;
	
	public bool IsBoss
	{
		get { return m_bBoss; }
		set { m_bBoss = value; }
	}
	
	public bool IsBossDead
	{
		get { return m_bBossDead; }
		set { m_bBossDead = value; }
	}
	
	public string ToWarp
	{
		// Reads m_stgVO, so it only works after Start has run.
		get { return m_stgVO.ToWarp; }
	}
	
	void Start()
	{
		m_trnfEff = CGameProxy.Instance.GetAssetBundle("Effects001.unity3d").Load("rpmfx_buff01_red", typeof(Transform)) as Transform;
		
		m_dgnVO = CGameProxy.Instance.GetSelectedDungeon();
		// CurrentStageIndex must be a valid index into StageList.
		m_stgVO = m_dgnVO.StageList[CGameProxy.Instance.CurrentStageIndex];
		
		// モンスター・プレハブ
		m_trnfMonPrf = Resources.Load("Monster", typeof(Transform)) as Transform;
		
		// 通常ゲームオブジェ
		for (int i = 0; i < m_stgVO.ObstacleList.Count; i++)
			transform.Find(m_stgVO.ObstacleList[i]).gameObject.SetActive(true);
		
		// Trap
		AssetBundle ab = CGameProxy.Instance.GetAssetBundle("Effects001.unity3d");
		// Each trap is a new instance of the bundle's Trap prefab, given the entry's position,
		// rotation and scale. Its CGenerateMonster receives the trap's monster list.
		for (int i = 0; i < m_stgVO.TrapList.Count; i++)
		{
			CTrapVO tmp = m_stgVO.TrapList[i];
			
			Transform trnTrap = GameObject.Instantiate(ab.Load("Trap", typeof(Transform)), tmp.Position, Quaternion.identity) as Transform;
			trnTrap.name  = "Trap";
			trnTrap.eulerAngles = tmp.Rotation;
			trnTrap.localScale  = tmp.Scale;
			
			CGenerateMonster cgm = trnTrap.GetComponent<CGenerateMonster>();
		    cgm.MonsterList = tmp.MonsterList;
		}

		// Monster
		for (int i = 0; i < m_stgVO.MonsterList.Count; i++)
		{
			CMonsterVO vo = m_stgVO.MonsterList[i];
			
			// B and D types are spawned only by DisplayBossMonster. T types become attack traps on
			// new empty objects named "Trap:" plus the index. All other types use the Monster
			// prefab.
			if (vo.Type == "B" || vo.Type == "D")
				continue;
			
			if (vo.Type == "T")		// 攻撃トラップ
			{
				GameObject go = new GameObject("Trap:" + i.ToString());
				go.transform.position = vo.Position;
				go.transform.rotation = Quaternion.Euler(vo.Rotation);
				
				CAttackTrap cat = go.AddComponent<CAttackTrap>();
				cat.Monster    = vo;
				
			}
			else
			{
				Transform trnTrap = GameObject.Instantiate(m_trnfMonPrf, vo.Position, Quaternion.identity) as Transform;
				
				CMonster monster = trnTrap.GetComponent<CMonster>();
			
		
				monster.Monster    = vo;
			}
		}
		
		// ワープ配置
		
		if (m_stgVO.FromWarp != string.Empty)
		{
			// The source warp object is activated only when FromWarp is non-empty.
			Transform trnfWarp = transform.Find(m_stgVO.FromWarp);
			trnfWarp.gameObject.SetActive(true);
		}
		
		// 効果音
		AssetBundle absnd = CGameProxy.Instance.GetAssetBundle("Sounds001.unity3d");
		
		if (m_stgVO.ToWarp != string.Empty)
		{
			Transform trnfWarp = transform.Find(m_stgVO.ToWarp);
			// The destination warp is already active; only its collider is switched on here.
			trnfWarp.gameObject.GetComponent<BoxCollider>().enabled = true;
		}
		
		// Area music is assigned only on stage index 0. With area code 3, for example, the clip
		// name becomes 001_dg_generalroom_003. It plays only when BGM is "Y".
		if (CGameProxy.Instance.CurrentStageIndex == 0)
		{
			// エリアのメイン読込時のみ
			GameObject.Find("GameController").audio.clip = absnd.Load("001_dg_generalroom_00" + CGameProxy.Instance.CurrentAreaCode, typeof(AudioClip)) as AudioClip;
			if (CGameProxy.Instance.BGM == "Y")
				GameObject.Find("GameController").audio.Play();
		}
		
		GameObject gmPlr = GameObject.Find ("Player");
		// Init is sent after every object has been spawned.
		gmPlr.SendMessage("Init", m_stgVO);
	}
	
	public void DisplayBossMonster()
	{
		m_stgVO = m_dgnVO.StageList[CGameProxy.Instance.CurrentStageIndex];
		
		Vector3 v3Boss = Vector3.zero;
		
		// Boss
		for (int i = 0; i < m_stgVO.MonsterList.Count; i++)
		{
			CMonsterVO vo = m_stgVO.MonsterList[i];
			
			// The opposite filter to Start's: only B and D monsters pass.
			if (vo.Type != "B" && vo.Type != "D")
				continue;
			
			AssetBundle ab = CGameProxy.Instance.GetAssetBundle("Characters001.unity3d");
			Transform trnTrap = GameObject.Instantiate(m_trnfMonPrf, vo.Position, Quaternion.identity) as Transform;
			
			CMonster monster = trnTrap.GetComponent<CMonster>();
			monster.Monster    = vo;
		}
		
		// 効果音
		AssetBundle absnd = CGameProxy.Instance.GetAssetBundle("Sounds001.unity3d");
		// Boss music replaces the area clip but plays only when BGM is "Y".
		GameObject.Find("GameController").audio.clip = absnd.Load("001_dg_bossroom_001", typeof(AudioClip)) as AudioClip;
		if (CGameProxy.Instance.BGM == "Y")
				GameObject.Find("GameController").audio.Play();
	}
	
	public void SetCamera(Transform trnfMon)
	{
		StartCoroutine(StartSetCamera(trnfMon));
	}
	
	private IEnumerator StartSetCamera(Transform trnfMon)
	{
		// Focus is set at once. After 0.5 s the camera tweens from its current position to iniPos
		// offset by the monster's x and z, keeping its height, and the field of view becomes 50.
		Camera.main.GetComponent<CameraSmooth>().Focus = true;
		yield return new WaitForSeconds(0.5f);
		
		CameraSmooth cs = Camera.main.GetComponent<CameraSmooth>();
		TweenPosition twPos = Camera.main.transform.GetComponent<TweenPosition>();
		twPos.duration = 0.5f;
		twPos.from = Camera.main.transform.position;
		twPos.to   = cs.iniPos + new Vector3(trnfMon.transform.position.x, 0 , trnfMon.transform.position.z);
		twPos.enabled = true;		
		
		Camera.main.fieldOfView = 50.0f;
		
		// The CMonster is read from the parent, so trnfMon must be a child of a monster object.
		m_mon = trnfMon.parent.GetComponent<CMonster>();
		
		StartCoroutine(ResetCamera(trnfMon));
	}
	
	private IEnumerator ResetCamera(Transform trnfMon)
	{
		// Each effect is scaled by its monster's Scale and destroyed after 3 s. The focused
		// monster and every D-type monster get one.
		Transform trnfEff = GameObject.Instantiate(m_trnfEff, trnfMon.transform.position, Quaternion.Euler(new Vector3(0, 0, 0))) as Transform;
		trnfEff.localScale = new Vector3(m_mon.Monster.Scale, m_mon.Monster.Scale, m_mon.Monster.Scale);
		
		Destroy(trnfEff.gameObject, 3.0f);	
		
		GameObject[] gmObjs = GameObject.FindGameObjectsWithTag("Monster");
		foreach (GameObject mon in gmObjs)
		{
			CMonster monster = mon.GetComponent<CMonster>();
			if (monster.type == "D")
			{
				Transform trnfEff2 = GameObject.Instantiate(m_trnfEff, mon.transform.position, Quaternion.Euler(new Vector3(0, 0, 0))) as Transform;
				trnfEff2.localScale = new Vector3(monster.Monster.Scale, monster.Monster.Scale, monster.Monster.Scale);
				
				Destroy(trnfEff2.gameObject, 3.0f);
				
			}
		}	
		
		// The warning appears 0.2 s after the effects, and the pan back starts 2 s after that.
		yield return new WaitForSeconds(0.2f);
		
		CPlayer player = GameObject.FindWithTag ("Player").GetComponent<CPlayer>();
		 
		player.DisplayWarning(m_mon.Monster.CharacterVO.characterName);
		
		yield return new WaitForSeconds(2.0f);

		CameraSmooth cs = Camera.main.GetComponent<CameraSmooth>();
		GameObject gmObj = GameObject.Find ("Player");
		TweenPosition twPos = Camera.main.transform.GetComponent<TweenPosition>();
		twPos.eventReceiver = gameObject;
		m_evtDlgt = new EventDelegate(ResetCameraFinish);
		twPos.AddOnFinished(m_evtDlgt);
		twPos.duration = 0.5f;
		twPos.from = Camera.main.transform.position;
		// The camera returns to iniPos offset by the player's x and z, with z shifted 4 further.
		// ResetToBeginning rewinds the tween, which already ran once toward the monster.
		twPos.to   = cs.iniPos + new Vector3(gmObj.transform.position.x, 0 , gmObj.transform.position.z + 4);
		twPos.ResetToBeginning();
		twPos.enabled = true;		
	}
	
	private void ResetCameraFinish()
	{
		TweenPosition twPos = Camera.main.transform.GetComponent<TweenPosition>();
		// Removing the delegate first keeps later tweens on this camera from calling this method
		// again.
		twPos.RemoveOnFinished(m_evtDlgt);
		 
		Camera.main.GetComponent<CameraSmooth>().Focus = false;
		// Unfreezes the focused monster, then every D-type monster, then the player.
		m_mon.IsStop = false;
		
		GameObject[] gmObjsMon = GameObject.FindGameObjectsWithTag("Monster");
		foreach (GameObject mon in gmObjsMon)
		{
			CMonster monster = mon.GetComponent<CMonster>();
			if (monster.type == "D")
				monster.IsStop = false;
		}
		
		CPlayer pl = GameObject.Find ("Player").GetComponent<CPlayer>();
		pl.IsStop = false;
		
		// The camera's start position is reset only after Focus has been cleared.
		Camera.main.GetComponent<CameraSmooth>().SetInitPos();
	}
}
