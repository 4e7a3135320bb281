// Stand-in for NGUI: NGUIText (BBCode symbols of label text) and NGUIDebug (on-screen log, printed here).
using System.Text.RegularExpressions;
using UnityEngine;

public static class NGUIText
{
	// [RRGGBB], [RRGGBBAA], [AA], [-], [b] [i] [u] [s] [c] [sub] [sup] and their closings, [url=...] and [/url]
	private static readonly Regex s_symbol = new Regex(
		@"\[(?:[0-9A-Fa-f]{6}(?:[0-9A-Fa-f]{2})?|[0-9A-Fa-f]{2}|-|/?[biusc]|/?sub|/?sup|url=[^\]]*|/url)\]");

	/// The text without its colour and style symbols.
	public static string StripSymbols(string sText)
	{
		if (sText == null)
			return null;
		return s_symbol.Replace(sText, string.Empty);
	}
}

public static class NGUIDebug
{
	public static void Log(params object[] objs)
	{
		string sText = "";
		for (int i = 0; i < objs.Length; ++i)
			sText += (i == 0 ? "" : ", ") + objs[i];
		Debug.Log(sText);
	}
}
