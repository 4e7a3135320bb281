/// <summary>
/// Separators of the server's answer rows.
/// The same characters as CHttpDelegate.SPLIT_TOP / SPLIT_SECOND.
/// </summary>
public class CNetConst
{
	#region Separators
	public const char GS = '\u0001';	// between rows (group)
	public const char US = '\u0002';	// between the fields of one row (unit)
	#endregion
}
