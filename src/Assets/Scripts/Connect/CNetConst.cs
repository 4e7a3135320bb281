/// <summary>
/// Separators of the server's answer rows.
/// CHttpDelegate.SPLIT_TOP / SPLIT_SECOND as chars.
/// </summary>
public class CNetConst
{
	#region Separators
	public const char GS = (char)CHttpDelegate.SPLIT_TOP;	// between rows (group)
	public const char US = (char)CHttpDelegate.SPLIT_SECOND;	// between the fields of one row (unit)
	#endregion
}
