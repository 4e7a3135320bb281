/// <summary>
/// 友達招待(Mobblo)一覧のCellのデータ: 招待を送った相手
/// </summary>
public class FriendAddMobbloCellData
{
	public static string	sIds = string.Empty ;	// 招待を送った muid (` 区切り)
}
