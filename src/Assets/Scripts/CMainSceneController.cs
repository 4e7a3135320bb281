/*
 * Builds the stage by instantiating the CGameProxy scene prefab at the index
 * CGameProxy.Instance.Scene, enabling the stage's main camera only for index 0. ChangeScene
 * destroys tagged characters and the UI Root, frees memory and rebuilds through the same path. The
 * remaining handlers forward messages to the proxy or to the UI Root's CMainController.
 */
using UnityEngine;

public class CMainSceneController : MonoBehaviour {

	// ゲームプロキシのシーンリスト要素を指定し、ロードし、キャラクターをアタッチ　0:メイン 1:フィールド 2:戦闘 
	
	public CMainSceneController(){}
	
	// Use this for initialization
	void Start () {
		SetScene();
	}
	
	// Update is called once per frame
	void Update () {}
	
	//シーン生成
	private void SetScene() {
		if (CGameProxy.Instance.Scene == 0) {
			GameObject.Find("Stage").transform.Find("Main Camera").gameObject.SetActive( true);
		}else{
			GameObject.Find("Stage").transform.Find("Main Camera").gameObject.SetActive( false);
		} 
		Instantiate(CGameProxy.Instance.SceneList[CGameProxy.Instance.Scene],new Vector3(0,0,0),Quaternion.identity);
	}

	public void ChangeScene(){
		GameObject[] character = GameObject.FindGameObjectsWithTag ("Character");
		for (int i = 0; i < character.Length; i++)
		{
			Destroy(character[i].gameObject);
		}
		// Unity's Destroy takes effect at the end of the frame, so these objects still exist when
		// SetScene runs below.
		Destroy(GameObject.FindWithTag ("UI Root").gameObject);
		System.GC.Collect();
		Resources.UnloadUnusedAssets();		//メモリを解放
		SetScene();
	}

	public void ChangeTeamTweenFinish(){
		GameObject.FindWithTag ("UI Root").GetComponent<CMainController> ().ChangeTeamTweenFinish();
	}

	/// <summary>
	/// The result string is ignored; any call triggers the proxy's restart.
	/// </summary>
	public void MobbloLogoutHandler(string sResult){
    CGameProxy.Instance.ReStartAfterLogout();
	}

	/// <summary>
	/// Passes sKey to the proxy's Params call under the name "key".
	/// </summary>
	public void MobbloHide(string sKey){
		CGameProxy.Instance.Mobblo.Params("key", sKey);
	}

	public void ShowWebViewHandler(string sRslt){}

	public void UpdGameUserNickNameHandler(string sResult){}

}
