/*
 * Drives the tutorial's NGUI panels: a dialog panel with a continue button, and a main panel with
 * the top banner, the completion animation, and the attack, skill and hero buttons. Each button
 * handler hides its highlight and calls the stage controller's ProcessTutorial, so the two classes
 * call each other.
 */
using UnityEngine;
using System.Collections;

public class CTutoUIController : MonoBehaviour
{
	private CTutoStageController	m_stgCtrl;

	private Transform				m_trnfPnlTuto;
	private Transform				m_trnfPnl;

	void Start()
	{
		m_stgCtrl	= GameObject.Find( "Stage" ).GetComponent< CTutoStageController >();

		m_trnfPnlTuto	= transform.Find( "PanelTutorial" );
		m_trnfPnl		= transform.Find( "Panel" );
	}

	void Update()
	{
	}

	public void DisplayMessage( string sStr )
	{
		m_trnfPnlTuto.Find( "Text/Label" ).GetComponent< UILabel >().text	= sStr;
		// The continue button stays hidden for a short delay so the text can be read first.
		m_trnfPnlTuto.Find( "Text/Button" ).gameObject.SetActive( false );
		m_trnfPnlTuto.gameObject.SetActive( true );

		// Step 13 runs while Time.timeScale is 0, so the scaled 2-second wait in StartShowButton
		// would never end. The button is therefore shown at once.
		if( m_stgCtrl.Step == 13 )
		{
			m_trnfPnlTuto.Find( "Text/Button" ).gameObject.SetActive( true );
		}
		else
		{
			StartCoroutine( "StartShowButton" );
		}
	}

	private IEnumerator StartShowButton()
	{
		yield return new WaitForSeconds( 2f );
		
		m_trnfPnlTuto.Find( "Text/Button" ).gameObject.SetActive( true );
	}

	/// <summary>
	/// Clears and hides the dialog before advancing, so the next step's message starts from an
	/// empty panel.
	/// </summary>
	public void GoNextStep()
	{
		m_trnfPnlTuto.Find( "Text/Label" ).GetComponent< UILabel >().text	= string.Empty;
		m_trnfPnlTuto.gameObject.SetActive( false );

		m_stgCtrl.ProcessTutorial();
	}

	public void DisplayTopMessage( string sStr, bool bForward )
	{
		m_trnfPnl.Find( "TopText/Label" ).GetComponent< UILabel >().text	= sStr;

		TweenPosition tweenPos	= m_trnfPnl.Find( "TopText" ).GetComponent< TweenPosition >();
		// The banner slides between x 5000, off screen, and x 0 at height 600. Forward slides it
		// in, and reverse slides it out.
		tweenPos.from			= new Vector3( 5000f, 600, 0 );
		tweenPos.to				= new Vector3( 0, 600, 0 );

		if( bForward )
		{
			tweenPos.PlayForward();
		}
		else
		{
			tweenPos.PlayReverse();
		}

		tweenPos.enabled		= true;
	}

	public void FinishMission()
	{
		DisplayTopMessage( string.Empty, false );

		Transform trnfCmpl	= m_trnfPnl.Find( "Complete" );
		// Resetting the scale and both tweens makes each later completion replay from the start.
		trnfCmpl.localScale	= new Vector3( 0, 0, 1 );

		TweenScale ts	= trnfCmpl.GetComponent< TweenScale >();
		ts.ResetToBeginning();
		ts.enabled		= true;

		TweenAlpha ta	= trnfCmpl.GetComponent< TweenAlpha >();
		ta.ResetToBeginning();
		ta.enabled		= true;

		m_trnfPnl.Find( "Complete" ).gameObject.SetActive( true );
	}

	public void DisplayAttack()
	{
		m_trnfPnl.Find( "Attack/Sprite" ).gameObject.SetActive( true );
	}

	public void Attack()
	{
		m_trnfPnl.Find( "Attack/Sprite" ).gameObject.SetActive( false );
		m_stgCtrl.ProcessTutorial();
	}

	public void DisplayUseSkill()
	{
		m_trnfPnl.Find( "SkillButton1/Sprite" ).gameObject.SetActive( true );
	}

	public void UseSkill()
	{
		m_trnfPnl.Find( "SkillButton1/Sprite" ).gameObject.SetActive( false );
		m_stgCtrl.ProcessTutorial();
	}

	public void DisplayOnButton( bool bShow )
	{
		m_trnfPnlTuto.Find( "One" ).gameObject.SetActive( bShow );
	}

	public void DisplayHeroes()
	{
		m_trnfPnl.Find( "Char1:1" ).gameObject.SetActive( true );
		m_trnfPnl.Find( "Char2:2" ).gameObject.SetActive( true );
		// Only Char2's highlight sprite is shown, and ChangeCharcter clears it.
		m_trnfPnl.Find( "Char2:2" ).Find( "Sprite" ).gameObject.SetActive( true );
		m_trnfPnl.Find( "Char3:3" ).gameObject.SetActive( true );
	}

	public void ChangeCharcter()
	{
		m_trnfPnl.Find( "Char2:2" ).Find( "Sprite" ).gameObject.SetActive( false );
		m_stgCtrl.ProcessTutorial();
	}

	public void DisplayPortal()
	{
		Transform trnfStage	= GameObject.Find( "Stage" ).transform;
		trnfStage.Find( "warpzone_03" ).gameObject.SetActive( true );
		// Activating Arrow2 makes it tappable in the stage controller's Update, which only
		// advances on it at step 24.
		trnfStage.Find( "Arrow2" ).gameObject.SetActive( true );
	}
}
