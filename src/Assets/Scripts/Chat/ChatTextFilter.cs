/*
 * A singleton list of banned words, each added once. Filter masks them in text with asterisks of
 * the same length, matching case-insensitively.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// チャットの禁止語を伏せ字 (*) にする
/// </summary>
public class ChatTextFilter
{
	#region Fields
	private static ChatTextFilter	s_instance	= null;

	private List<string>			m_lstWords	= new List<string>();
	#endregion

	#region Properties
	public static ChatTextFilter instance
	{
		get
		{
			if (s_instance == null)
			{
				s_instance = new ChatTextFilter();
			}
			return s_instance;
		}
	}
	#endregion

	#region Methods
	public void AddElement(string sWord)
	{
		if (string.IsNullOrEmpty(sWord) || m_lstWords.Contains(sWord))
		{
			return;
		}
		m_lstWords.Add(sWord);
	}

	/// <summary>
	/// 禁止語を同じ長さの * に置き換える (大文字小文字は区別しない)
	/// </summary>
	public string Filter(string sText)
	{
		if (string.IsNullOrEmpty(sText))
		{
			return sText;
		}

		string sRslt = sText;
		for (int i = 0; i < m_lstWords.Count; i++)
		{
			string sWord = m_lstWords[i];
			// Words are applied in insertion order to the running result, so an earlier mask can
			// hide a later word. For example, "Bad" with the word "bad" becomes "***"; the search
			// resumes after each mask.
			int nPos = sRslt.IndexOf(sWord, StringComparison.OrdinalIgnoreCase);
			while (nPos >= 0)
			{
				sRslt = sRslt.Substring(0, nPos) + new string('*', sWord.Length) + sRslt.Substring(nPos + sWord.Length);
				nPos = sRslt.IndexOf(sWord, nPos + sWord.Length, StringComparison.OrdinalIgnoreCase);
			}
		}
		return sRslt;
	}
	#endregion
}
