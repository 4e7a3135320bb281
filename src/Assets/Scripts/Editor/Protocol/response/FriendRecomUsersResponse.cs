/*
 * Response that turns each friendRecomUser element of the body into a CFriendVO and exposes the
 * results as recomUsersList. The list is built locally and assigned only after every element
 * parses, so a failure part way leaves the previous list in place.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml.Linq;

public class FriendRecomUsersResponse : CertificationRequiredResponse 
{
	/// <summary>
	/// Scratch fields overwritten for each element; after parsing they hold the last user's values,
	/// and no property exposes them.
	/// </summary>
	private bool m_bIsFriend;
	private long m_lnAccountNo;
	private string m_sNickName;
	private string m_sProfileImg;
	private string m_sLoginTime;
	private int m_nExp;
	private List<CFriendVO> m_frndRecomUsers;


	public FriendRecomUsersResponse() 
	{
	}

	/// <summary>
	/// Null until HandleBodyXml runs; an empty list when the body has no recommended users.
	/// </summary>
	public List<CFriendVO> recomUsersList 
	{
		get 
		{
			return m_frndRecomUsers;
		}
	}

	/// <summary>
	/// Handles the body xml.
	/// </summary>
	protected override void HandleBodyXml() 
	{
		base.HandleBodyXml ();

		List<CFriendVO> recomUserLister = new List<CFriendVO>();
		foreach(XElement elmtRecomUser in m_xeBody.Elements("friendRecomUser")) 
		{
			// A missing attribute casts to null, so the Parse call throws ArgumentNullException;
			// non-numeric or non-boolean text throws FormatException. Either case aborts the whole
			// loop.
			m_bIsFriend = bool.Parse((string)elmtRecomUser.Attribute("isFriend"));
			m_lnAccountNo = long.Parse((string)elmtRecomUser.Attribute("acntNo"));
			m_sNickName = (string)elmtRecomUser.Attribute("nickname");
			m_sProfileImg = (string)elmtRecomUser.Attribute("profileImg");
			m_sLoginTime = (string)elmtRecomUser.Attribute("loginTime");
			m_nExp = int.Parse((string)elmtRecomUser.Attribute("exp"));
			// 私設応援団
			long nGuildCode = long.Parse ((string) elmtRecomUser.Attribute ("guildCode")) ;
			int nEmb = int.Parse((string) elmtRecomUser.Attribute ("emb")) ;
			
			CFriendVO recomUser = new CFriendVO(m_lnAccountNo, m_sNickName, m_sProfileImg, m_sLoginTime, m_nExp, m_bIsFriend,
			                                    nGuildCode, nEmb) ;
			recomUserLister.Add(recomUser);
		}

		// Assigned only after the loop completes, so readers never see a half-built list.
		m_frndRecomUsers = recomUserLister;
	}
}
