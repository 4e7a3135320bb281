// The stand-in of the game server: visiting another account (its base, heroes and teams), the friend
// search, adding and deleting friends, and the social points (SP) given to friends, once a day each.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml.Linq;

namespace AllStars.Server
{
	public partial class GameServer
	{
		private const int kMaxFriends = 50;
		private const int kSPointPerDay = 20;		// gifts a day (the screen shows 20 - count)
		private const int kSPointGift = 5;		// social points in a gift
		private const int REL_FRIEND = 1;		// a friend (the heart ico_heart_1)
		private const int REL_NONE = 3;		// not a friend (ico_heart_3; above 1 the visit offers "add")

		private bool m_bOthersSeeded;

		partial void AddVisitCommands(Dictionary<string, Handler> d)
		{
			d["GetFriendInfoByUserId"] = GetFriendInfoByUserId;
			d["GetRandomFriendInfo"] = GetRandomFriendInfo;
			d["GetGuildInviteVisit"] = GetGuildInviteVisit;
			d["GetGameFriendsListByNickname"] = GetGameFriendsListByNickname;
			d["AddFriend"] = AddFriend;
			d["DelFriend"] = DelFriend;
			d["AddSPoint"] = AddSPoint;
		}

		#region Other accounts

		// the accounts of the seed's [friends] and [players] join the server at the first look, with their [friendheroes]
		private void SeedOthers()
		{
			if (m_bOthersSeeded)
				return;
			m_bOthersSeeded = true;
			List<string[]> others = new List<string[]>(m_seed.Rows("friends"));
			others.AddRange(m_seed.Rows("players"));
			foreach (string[] r in others)
			{
				long lnNo = long.Parse(r[0]);
				if (m_byNo.ContainsKey(lnNo) || m_byUser.ContainsKey(r[3]))
					continue;
				Account a = new Account();
				a.No = lnNo;
				a.UserId = r[3];
				a.Nick = r[1];
				a.Exp = int.Parse(r[2]);
				a.Tutorial = "Y";
				a.MaxSlot = m_seed.Int("maxslot", 20);
				a.MaxTeam = m_seed.Int("maxteam", 3);
				foreach (string[] h in m_seed.Rows("friendheroes"))
				{
					if (h[0] == r[0])
						a.Heroes.Add(h[1..]);
				}
				m_byNo[a.No] = a;
				m_byUser[a.UserId] = a;
			}
		}

		// an account by its number or its userId (the client sends either), else null
		private Account Other(string sId)
		{
			SeedOthers();
			Account a;
			long lnNo;
			if (long.TryParse(sId, out lnNo) && m_byNo.TryGetValue(lnNo, out a))
				return a;
			return m_byUser.TryGetValue(sId, out a) ? a : null;
		}

		private string[] FriendOf(Account acnt, long lnNo)
		{
			return Friends(acnt).Find(f => f[0] == lnNo.ToString());
		}

		private int Relation(Account acnt, Account other)
		{
			return FriendOf(acnt, other.No) != null ? REL_FRIEND : REL_NONE;
		}

		#endregion

		#region Visit

		// rows: ret, alarm, account row, relation, team heroes (+empty: hero and character fields, team, slot, skill fields),
		// the mercenaries' users (+empty: none are served), mercenary in, mercenary out
		// (OnGetFriendInfoByUserId names them idolWings, heroes, bwList, ChAch30Yn, Ach30Yn; the visit reads them in this order)
		private void VisitRows(Account acnt, Account other, Rows rows)
		{
			List<string[]> heroes = new List<string[]>();
			int[][] teams = other.TeamSlots();
			for (int t = 0; t < teams.Length; t++)
			{
				for (int i = 0; i < teams[t].Length; i++)
				{
					int nIdx = other.Heroes.FindIndex(h => h[0] == teams[t][i].ToString());
					if (teams[t][i] == 0 || nIdx < 0)
						continue;
					string[] row = HeroRow(other.Heroes[nIdx], nIdx);
					heroes.Add(Concat(row[..39], new string[] { t.ToString(), i.ToString() }, row[39..]));
				}
			}
			rows.Add(RET_OK).Add(0).Add(other.Row()).Add(Relation(acnt, other));
			rows.List(heroes, true);
			rows.List(None(), true);
			rows.Add("").Add("");
		}

		// fuid: the account number or userId of the visited; empty: a random account
		private void GetFriendInfoByUserId(Account acnt, XElement req, Rows rows)
		{
			string sId = (string)req.Attribute("fuid") ?? "";
			if (sId.Length == 0)
			{
				GetRandomFriendInfo(acnt, req, rows);
				return;
			}
			Account other = Other(sId);
			if (other == null || other == acnt)
			{
				rows.Add(ERR_ACCOUNT).Add("no account " + sId);
				return;
			}
			VisitRows(acnt, other, rows);
		}

		// another account that has heroes, at random
		private void GetRandomFriendInfo(Account acnt, XElement req, Rows rows)
		{
			SeedOthers();
			List<Account> list = new List<Account>();
			foreach (Account a in m_byNo.Values)
			{
				if (a != acnt && a.Heroes.Count > 0)
					list.Add(a);
			}
			if (list.Count == 0)
			{
				rows.Add(ERR_ACCOUNT).Add("no other account");
				return;
			}
			VisitRows(acnt, list[Random.Shared.Next(list.Count)], rows);
		}

		// rows: ret, the visited's guild (a row "0": none), the visitor's guild: "0", members, max members,
		// invited (0/1: invitations are not served), applicants; the visit offers an invitation when there is room
		private void GetGuildInviteVisit(Account acnt, XElement req, Rows rows)
		{
			Account other = Other(((string)req.Attribute("acntinv")) ?? "");
			Guild theirs = other == null ? null : GuildOf(other);
			Guild mine = GuildOf(acnt);
			rows.Add(RET_OK);
			if (theirs != null)
				rows.Add(GuildRow(theirs));
			else
				rows.Add("0");
			rows.Add("0").Add(mine == null ? 0 : mine.Members.Count).Add(mine == null ? 0 : mine.MaxMembers)
				.Add(mine != null && other != null && mine.Invited.Contains(other.No) ? 1 : 0)
				.Add(mine == null ? 0 : mine.Applicants.Count);
		}

		#endregion

		#region Friends

		// MakeFriendVO's 13 fields of another account: acntNo, nickname, profile image, last login, hearts (the relation),
		// friend no, dv, use, exp, heroes, userId, guild code, emblem
		private string[] FriendVORow(Account acnt, Account other, int nIdx)
		{
			Guild g = GuildOf(other);
			return new string[]
			{
				other.No.ToString(), other.Nick, other.ProfileImage, Now(), Relation(acnt, other).ToString(), (nIdx + 1).ToString(),
				"F", "Y", other.Exp.ToString(), "1:2:3", other.UserId, g == null ? "0" : g.Code.ToString(), g == null ? "0" : g.Emblem.ToString(),
			};
		}

		// nick: a part of the nickname. rows: ret, the other accounts found (MakeFriendVO)
		private void GetGameFriendsListByNickname(Account acnt, XElement req, Rows rows)
		{
			string sNick = (string)req.Attribute("nick") ?? "";
			SeedOthers();
			List<string[]> list = new List<string[]>();
			foreach (Account a in m_byNo.Values)
			{
				if (a != acnt && a.Nick.Length > 0 && a.Nick.IndexOf(sNick, StringComparison.OrdinalIgnoreCase) >= 0)
					list.Add(FriendVORow(acnt, a, list.Count));
			}
			rows.Add(RET_OK);
			rows.List(list, false);
		}

		// fno: the account to add. rows: ret, result (1 added, -1 already, -2 the list is full), relation, in, out, alarm
		private void AddFriend(Account acnt, XElement req, Rows rows)
		{
			Account other = Other(((string)req.Attribute("fno")) ?? "");
			if (other == null || other == acnt)
			{
				rows.Add(ERR_ACCOUNT).Add("no account " + (string)req.Attribute("fno"));
				return;
			}
			int nRet = 1;
			if (FriendOf(acnt, other.No) != null)
				nRet = -1;
			else if (Friends(acnt).Count >= kMaxFriends)
				nRet = -2;
			else
				Friends(acnt).Add(new string[] { other.No.ToString(), other.Nick, other.Exp.ToString(), other.UserId, "0" });
			rows.Add(RET_OK).Add(nRet).Add(Relation(acnt, other)).Add("").Add("").Add(0);
		}

		// fno: the friend to delete. rows: ret, result (1 deleted, -1 not a friend), relation
		private void DelFriend(Account acnt, XElement req, Rows rows)
		{
			long lnNo;
			long.TryParse((string)req.Attribute("fno") ?? "", out lnNo);
			string[] f = FriendOf(acnt, lnNo);
			if (f != null)
				Friends(acnt).Remove(f);
			rows.Add(RET_OK).Add(f != null ? 1 : -1).Add(REL_NONE);
		}

		#endregion

		#region Social points

		// the userIds given social points (dv 1) or invited (dv 2) today; a new day starts both lists again
		private List<string> SentToday(Account acnt, int nDv)
		{
			string sDay = DateTime.Now.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
			if (acnt.SentDay != sDay)
			{
				acnt.SentDay = sDay;
				acnt.SPointSent.Clear();
				acnt.InviteSent.Clear();
			}
			return nDv == 2 ? acnt.InviteSent : acnt.SPointSent;
		}

		// ruid: the receiver's userId, dv: 1 social points (5 to a game friend, once a day each), 2 an invitation.
		// rows: ret, dv, result (0 sent, -1 no account, -2 none left today, -5 the receiver had it today), count today,
		// ids today (backquote joined), invitations in all, alarm
		private void AddSPoint(Account acnt, XElement req, Rows rows)
		{
			int nDv = Int(req, "dv") == 2 ? 2 : 1;
			string sId = (string)req.Attribute("ruid") ?? "";
			List<string> sent = SentToday(acnt, nDv);
			int nRslt = 0;
			Account other = nDv == 1 ? Other(sId) : null;
			if (nDv == 1 && (other == null || other == acnt))
				nRslt = -1;
			else if (sent.Count >= kSPointPerDay)
				nRslt = -2;
			else if (sent.Contains(sId))
				nRslt = -5;
			else
			{
				sent.Add(sId);
				if (other != null)
					other.SummonPoint += kSPointGift;
				else
					acnt.InviteTotal++;
			}
			rows.Add(RET_OK).Add(nDv).Add(nRslt).Add(sent.Count).Add(string.Join("`", sent)).Add(acnt.InviteTotal).Add(0);
		}

		#endregion
	}
}
