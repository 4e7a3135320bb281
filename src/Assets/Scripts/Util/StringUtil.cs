using System;
using System.Text;

/// <summary>
/// String util.
/// </summary>
public static class StringUtil
{
	/// <summary>
	/// Build the specified value and nRepeatCount.
	/// </summary>
	public static string Build(char value, int nRepeatCount) 
	{
		StringBuilder sb = new StringBuilder();
		// A negative count throws ArgumentOutOfRangeException, and zero gives an empty string.
		sb.Append(value, nRepeatCount);
		return sb.ToString();
	}
	
	/// <summary>
	/// NULLEmptys the specified value.
	/// </summary>
	public static string NullToEmpty(string sValue) 
	{
		return sValue == null ? string.Empty : sValue;
	}
	
	/// <summary>
	/// base64文字列をデコードする
	/// </summary>
	/// <returns>
	/// 文字列: 必要ならばnull を返却
	/// </returns>
	/// <param name='sValue'>
	/// 文字列はbase64でエンコード済み
	/// </param>
	public static string FromBase64String (string sValue)
	{
		// Null passes through as null, and invalid base64 throws FormatException. E.g. "YWJj"
		// gives "abc".
		return (null == sValue) ? null : Encoding.UTF8.GetString (Convert.FromBase64String (sValue)) ;
	}

	/// <summary>
	/// 文字列をbase64でエンコードする
	/// </summary>
	/// <returns>
	/// The base64 string.
	/// </returns>
	/// <param name='sValue'>
	/// String value.
	/// </param>
	public static string ToBase64String (string sValue)
	{
		// Null passes through as null; the text is encoded as UTF-8 before base64.
		return (null == sValue) ? null : Convert.ToBase64String (Encoding.UTF8.GetBytes (sValue)) ;
	}
}
