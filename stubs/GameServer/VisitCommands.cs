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
		public const string ERR_MERC = "60";		// no hire: not a friend, no hero in the team, or no use, rent or receipt left today

		// the visit's hires: kind (M a summon of the owner's hero by the user, S the owner's hero supporting the user)|owner|user|heroNo|time
		private readonly List<string[]> m_hires = new List<string[]>();

		private bool m_bOthersSeeded;
		private readonly Dictionary<string, int[]> m_friendBtl = new Dictionary<string, int[]>();	// acntNo:friend's acntNo -> battles, wins

		partial void AddVisitCommands(Dictionary<string, Handler> d)
		{
			d["GetFriendInfoByUserId"] = GetFriendInfoByUserId;
			d["GetRandomFriendInfo"] = GetRandomFriendInfo;
			d["GetGuildInviteVisit"] = GetGuildInviteVisit;
			d["GetGameFriendsListByNickname"] = GetGameFriendsListByNickname;
			d["AddFriend"] = AddFriend;
			d["DelFriend"] = DelFriend;
			d["AddSPoint"] = AddSPoint;
			d["BattleWithFriend"] = BattleWithFriend;
			d["SendFriendBattle"] = SendFriendBattle;
			d["SummonFriendHero"] = SummonFriendHero;
			d["SupportHero"] = SupportHero;
		}

		partial void AddVisitXmlCommands(Dictionary<string, XmlHandler> d)
		{
			d["FriendRecomUsers"] = FriendRecomUsers;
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
				a.LastLogin = DateTime.Now.AddMinutes(-int.Parse(r[4]));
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

		// an account's last login as the rows carry it
		private static string LastLogin(Account a)
		{
			return a.LastLogin.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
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
					heroes.Add(SlotHeroRow(other.Heroes[nIdx], nIdx, t.ToString(), i.ToString()));
				}
			}
			rows.Add(RET_OK).Add(0).Add(other.Row()).Add(Relation(acnt, other));
			rows.List(heroes, true);
			rows.List(MercUsers(acnt, other), true);
			rows.Add(MercHero(other, acnt, "M")).Add(MercHero(acnt, other, "S"));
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

		#region Mercenaries of the visit

		// today's hire of that kind of owner's hero by user, else null
		private string[] HireOf(Account owner, Account user, string sKind)
		{
			return m_hires.Find(h => h[0] == sKind && h[1] == owner.No.ToString() && h[2] == user.No.ToString() && h[4].StartsWith(Today()));
		}

		// the hero of today's hire, as the visit's menu reads it (':' between): heroNo, charNo, owner, mark, used,
		// enchant, level, name, image, max enchant, attribute; empty: none
		private string MercHero(Account owner, Account user, string sKind)
		{
			string[] hire = HireOf(owner, user, sKind);
			string[] h = hire == null ? null : owner.Heroes.Find(x => x[0] == hire[3]);
			if (h == null)
				return "";
			string[] c = Character(h, "H");
			return string.Join(":", h[0], h[2], owner.No, c[4], "N", Enchant(h), h[4], h[1], c[3], c[6], c[5]);
		}

		// the users of the owner's mercenaries today (傭兵利用者), as the visit reads them: acntNo`image`exp`hired at`relation
		private List<string[]> MercUsers(Account acnt, Account owner)
		{
			List<string[]> list = new List<string[]>();
			foreach (string[] h in m_hires)
			{
				Account user = Other(h[2]);
				if (h[1] == owner.No.ToString() && HireOf(owner, user, h[0]) == h)
					list.Add(new string[] { string.Join("`", user.No, user.ProfileImage, user.Exp, h[4], Relation(acnt, user)) });
			}
			return list;
		}

		// the day's limit of the account's level (field of [acntlevels]: 4 uses, 5 rents, 6 receipts)
		private int LevelMax(Account a, int nField)
		{
			string[] l = m_seed.Rows("acntlevels").Find(x => int.Parse(x[0]) == AccountLevel(a.Exp));
			return l == null ? 0 : int.Parse(l[nField]);
		}

		// a hire of the visit: M the visitor summons the first hero of the visited's team tidx (the visited rents it out),
		// S the first hero of the visitor's active team supports the visited (who receives it); a use of the visitor's
		private void Hire(Account acnt, XElement req, Rows rows, string sKind)
		{
			Account other = Other((string)req.Attribute("fno") ?? "");
			if (other == null || FriendOf(acnt, other.No) == null)
			{
				rows.Add(ERR_MERC).Add("no friend " + (string)req.Attribute("fno"));
				return;
			}
			Account owner = sKind == "M" ? other : acnt;
			Account user = sKind == "M" ? acnt : other;
			int nTeam = sKind == "M" ? Int(req, "tidx") : acnt.ActiveTeam;
			int[][] teams = owner.TeamSlots();
			int nHero = nTeam >= 0 && nTeam < teams.Length ? Array.Find(teams[nTeam], n => n > 0) : 0;
			string sKey = sKind == "M" ? "merc rent" : "merc rcv";
			Today(acnt);
			Today(other);
			if (nHero == 0 || HireOf(owner, user, sKind) != null || acnt.Daily("merc use") >= LevelMax(acnt, 4)
				|| other.Daily(sKey) >= LevelMax(other, sKind == "M" ? 5 : 6))
			{
				rows.Add(ERR_MERC).Add("no hire of " + other.No);
				return;
			}
			m_hires.Add(new string[] { sKind, owner.No.ToString(), user.No.ToString(), nHero.ToString(), Now() });
			acnt.DailyCounts["merc use"] = acnt.Daily("merc use") + 1;
			other.DailyCounts[sKey] = other.Daily(sKey) + 1;
			rows.Add(RET_OK).Add(0).Add(acnt.Row()).Add(other.Row());
			if (sKind == "M")
				rows.Add(Relation(acnt, other));
			rows.List(MercUsers(acnt, other), false);
			rows.Add(MercHero(other, acnt, "M")).Add(MercHero(acnt, other, "S"));
		}

		// fno: the visited, tidx: its team shown. rows: ret, alarm, account row, the visited's row, relation,
		// its mercenary users (no placeholder), in, out
		private void SummonFriendHero(Account acnt, XElement req, Rows rows)
		{
			Hire(acnt, req, rows, "M");
		}

		// fno: the visited. rows: ret, alarm, account row, the visited's row, its mercenary users (no placeholder), in, out
		private void SupportHero(Account acnt, XElement req, Rows rows)
		{
			Hire(acnt, req, rows, "S");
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
				other.No.ToString(), other.Nick, other.ProfileImage, LastLogin(other), Relation(acnt, other).ToString(), (nIdx + 1).ToString(),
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

		// the friends tab 4's recommended users: maxCount accounts not yet friends, drawn anew at each ask.
		// body: a friendRecomUser each (isFriend, acntNo, nickname, profileImg, loginTime, exp, guildCode, emb)
		private string FriendRecomUsers(Account acnt, XElement req, XElement body, ref string sMessage)
		{
			SeedOthers();
			List<Account> list = new List<Account>();
			foreach (Account a in m_byNo.Values)
			{
				if (a != acnt && a.Nick.Length > 0 && FriendOf(acnt, a.No) == null)
					list.Add(a);
			}
			Account[] arr = list.ToArray();
			Random.Shared.Shuffle(arr);
			foreach (Account a in arr[..Math.Min(arr.Length, Int(req, "maxCount"))])
			{
				Guild g = GuildOf(a);
				body.Add(new XElement("friendRecomUser", new XAttribute("isFriend", false), new XAttribute("acntNo", a.No),
					new XAttribute("nickname", a.Nick), new XAttribute("profileImg", a.ProfileImage), new XAttribute("loginTime", LastLogin(a)),
					new XAttribute("exp", a.Exp), new XAttribute("guildCode", g == null ? 0 : g.Code), new XAttribute("emb", g == null ? 0 : g.Emblem)));
			}
			return RET_OK;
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
				Friends(acnt).Add(new string[] { other.No.ToString(), other.Nick, other.Exp.ToString(), other.UserId, ((int)(DateTime.Now - other.LastLogin).TotalMinutes).ToString() });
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
			if (acnt.SentDay != Today())
			{
				acnt.SentDay = Today();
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

		#region Friend battle

		// a practice match against a visited account's team starts. rows: ret, alarms (0)
		private void BattleWithFriend(Account acnt, XElement req, Rows rows)
		{
			rows.Add(RET_OK).Add(0);
		}

		// the match's end against fno (win Y: won): the record of the two. rows: ret
		private void SendFriendBattle(Account acnt, XElement req, Rows rows)
		{
			string sKey = acnt.No + ":" + (string)req.Attribute("fno");
			int[] rec;
			if (!m_friendBtl.TryGetValue(sKey, out rec))
			{
				rec = new int[2];
				m_friendBtl[sKey] = rec;
			}
			rec[0]++;
			if ((string)req.Attribute("win") == "Y")
				rec[1]++;
			rows.Add(RET_OK);
		}

		#endregion
	}
}
