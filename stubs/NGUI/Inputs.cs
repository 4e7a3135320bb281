// Stand-in for NGUI: UIInput, UISlider and UITextList (they keep their values; nothing is drawn).
using System.Collections.Generic;
using UnityEngine;

public class UIInput : MonoBehaviour
{
	private string m_sValue = "";
	private UILabel m_label;

	public bool isSelected;

	/// The label that shows the text: the one below the input (the prefab's "Label").
	public UILabel label
	{
		get
		{
			if (m_label == null)
				m_label = GetComponentInChildren<UILabel>();
			if (m_label == null)
				m_label = transform.Find("Label").GetComponent<UILabel>();
			return m_label;
		}
	}

	public string value
	{
		get { return m_sValue; }
		set
		{
			m_sValue = value ?? "";
			UILabel shown = m_label != null ? m_label : GetComponentInChildren<UILabel>();
			if (shown != null)
				shown.text = m_sValue;
		}
	}
}

public class UISlider : MonoBehaviour
{
	private float m_fValue = 1f;
	private float m_fAlpha = 1f;

	public float value
	{
		get { return m_fValue; }
		set { m_fValue = Mathf.Clamp01(value); }
	}

	/// The alpha of the slider's widgets.
	public float alpha
	{
		get { return m_fAlpha; }
		set
		{
			m_fAlpha = value;
			foreach (UIWidget w in GetComponentsInChildren<UIWidget>(true))
				w.alpha = value;
		}
	}
}

public class UITextList : MonoBehaviour
{
	private List<string> m_lnParagraphs = new List<string>();

	/// How many paragraphs are kept.
	public int paragraphHistory = 100;

	/// The label that shows the paragraphs (the one below the list).
	public UILabel textLabel;

	public void Add(string sText)
	{
		m_lnParagraphs.Add(sText);
		while (m_lnParagraphs.Count > paragraphHistory && m_lnParagraphs.Count > 0)
			m_lnParagraphs.RemoveAt(0);
		UpdateLabel();
	}

	public void Clear()
	{
		m_lnParagraphs.Clear();
		UpdateLabel();
	}

	private void UpdateLabel()
	{
		if (textLabel == null)
			textLabel = GetComponentInChildren<UILabel>();
		if (textLabel != null)
			textLabel.text = string.Join("\n", m_lnParagraphs);
	}
}
