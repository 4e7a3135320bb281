/*
 * Runs a chat box over an NGUI UIInput. Submitted text is stripped of symbol markup and sent to
 * the world or guild channel, depending on the ChatWorld toggle. Incoming messages are appended to
 * textList. Subscription and alert callbacks update panels found under the object tagged UI Root.
 */
using UnityEngine;
using LitJson;

[AddComponentMenu("NGUI/Examples/Chat Input")]
[RequireComponent(typeof(UIInput))]
public class CChatInput : MonoBehaviour
{
	public UITextList textList;
	public bool fillWithDummyData = false;

	UIInput mInput;

	void Start ()
	{
		mInput = GetComponent<UIInput>();
		mInput.label.maxLineCount = 1;

		// The thirty test lines alternate white and grey colour tags so neighbouring lines are
		// distinguishable.
		if (fillWithDummyData && textList != null)
		{
			for (int i = 0; i < 30; ++i)
				textList.Add( ((i % 2 == 0) ? "[FFFFFF]" : "[AAAAAA]") +
				              "This is an example paragraph for the text list, testing line " + i + "[-]");
		}

		// textList must be assigned before Start, because this line uses it without a null check.
		textList.paragraphHistory = 100;
	}

	public void OnSubmit ()
	{
		string text = NGUIText.StripSymbols(mInput.value);

		// The field is cleared and deselected even when the stripped text turns out empty.
		mInput.value = string.Empty;
		mInput.isSelected = false;

		if (string.IsNullOrEmpty(text))
			return;

		Transform trnfPanel = GameObject.FindWithTag ("UI Root").transform.Find ("PanelChat");
		if(trnfPanel.Find("Chat Top/ChatWorld").GetComponent<UIToggle>().value)
		{
			ChatManager.instance.worldChannel.SendMessage(text);
		}
		else
		{
			ChatManager.instance.guildChannel.SendMessage(text);
		}
	}

	public void DisplayWorldMessage(string sMsg)
	{
		textList.Add(sMsg);
	}

	public void OnSubscribed()
	{
		// The part of Channels[0] from its seventh character on must parse as an integer,
		// otherwise int.Parse throws.
		int	nChIdx = int.Parse( CGameProxy.Instance.Channels[0].Substring(6) );
		textList.Add( string.Format("[FFC435]Ch.{0}に入場しました。[-]", nChIdx) );

		Transform trnfPanel = GameObject.FindWithTag ("UI Root").transform.Find ("PanelChat");
		// The header label is updated only while the chat panel is open on the world tab.
		if(trnfPanel.gameObject.activeSelf && trnfPanel.Find("Chat Top/ChatWorld").GetComponent<UIToggle>().value)
		{
			trnfPanel.Find("Chat Top/Label").GetComponent<UILabel>().text = string.Format("Ch.{0}", nChIdx);
		}

		// Hides the sibling PanelIndicator2 once the subscription completes.
		trnfPanel.parent.Find ("PanelIndicator2").gameObject.SetActive (false);
	}

	public void Alert(string sMsg)
	{
		Transform trnfPanel = GameObject.FindWithTag ("UI Root").transform.Find ("PanelAlert");
		trnfPanel.gameObject.SetActive (true);
		
		UILabel uiLbl = trnfPanel.Find("Bg/Sprite/Label").GetComponent<UILabel>();
		uiLbl.text = sMsg;
	}
	
	public void CloseAlert()
	{
		Transform trnfPanel = GameObject.FindWithTag ("UI Root").transform.Find ("PanelAlert");
		trnfPanel.gameObject.SetActive (false);
	}
}
