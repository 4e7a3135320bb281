/*
 * When a collider whose root object is tagged Player enters this trigger, it may show a tutorial
 * step, then removes the trap.
 */
using UnityEngine;

public class CPortalTrapController : MonoBehaviour {
	public CPortalTrapController () {
	}
	
	void OnTriggerEnter( Collider other ) {
		if ( other.transform.root.tag == "Player" ) {
            if ( CGameProxy.Instance.Tutorial == "N" ) {
                CUIController uic      = GameObject.Find( "UI Root" ).GetComponent<CUIController>();
                uic.DisplayTutorialStep();
            }
			// The trap is destroyed whether or not the tutorial step ran, so it reacts only to the
			// first entry.
			Destroy( gameObject );
		}
	}
}
