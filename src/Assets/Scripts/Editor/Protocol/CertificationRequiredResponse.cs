/// <summary>
/// アカウント認証が必要なコマンドの応答
/// </summary>
public abstract class CertificationRequiredResponse : Response
{
}
