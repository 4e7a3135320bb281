/*
 * Builds the FriendRecomUsers request by adding a maxCount attribute to the base request XML, and
 * pairs the request with a FriendRecomUsersResponse.
 */
using System.Xml.Linq;

/// <summary>
/// 最近ログインしたおすすめユーザー
/// </summary>
public class FriendRecomUsersCommand : CertificationRequiredCommand
{
	private int m_nMaxCount;

	public FriendRecomUsersCommand() : base("FriendRecomUsers")
	{
	}

	public int maxCount
	{
		get
		{
			return m_nMaxCount;
		}
		set
		{
			m_nMaxCount = value;
		}
	}

	protected override Response CreateResponse()
	{
		return new FriendRecomUsersResponse();
	}

	protected override XElement MakeRequestXml()
	{
		XElement xeReq = base.MakeRequestXml();
		// If maxCount was never set, it is sent as 0.
		xeReq.SetAttributeValue("maxCount", m_nMaxCount);
		return xeReq;
	}
}
