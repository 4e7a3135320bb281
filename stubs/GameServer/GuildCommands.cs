// The stand-in of the game server: the guild (私設応援団) commands. The guilds live in the server's state:
// those of the seed (made by other accounts) and those the accounts make; members, applications, notices, buildings.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml.Linq;

namespace AllStars.Server
{
	public partial class GameServer
	{
		public class Guild
		{
			public long Code;
			public string Name;
			public int Level = 1;
			public int Emblem;
			public string Intro;
			public int Point;
			public int MaxMembers = 20;
			public int Background = 1;
			public List<string[]> Members = new List<string[]>();		// acntNo|grade (0 master)|point|level|nickname|day of the point|last login
			public List<long> Applicants = new List<long>();
			public List<string[]> Notices = new List<string[]>();		// regNo|contents|date
			public List<string[]> Buildings = new List<string[]>();	// seed [guildbuildings] rows
			public List<long> Invited = new List<long>();		// accounts invited
			public Dictionary<string, string[]> Acts = new Dictionary<string, string[]>();	// bdCd -> acntNo|expiry of its effect
			public List<string[]> Themes;		// bdCd|bdNo|buyer acntNo|nickname (null: the buildings' own at the first look)
		}

		private const int kGuildMakeLevel = 10;
		private const int kGuildMakeGold = 100000;
		private const int kGuildMaxApps = 3;

		private List<Guild> m_guilds;

		partial void AddGuildCommands(Dictionary<string, Handler> d)
		{
			d["GetMyGuildInfo"] = GetMyGuildInfo;
			d["GetGuildRcmdList"] = GetGuildRcmdList;
			d["GetGuildAppListByAcnt"] = GetGuildAppListByAcnt;
			d["FindGuildByName"] = FindGuildByName;
			d["MakeGuild"] = MakeGuild;
			d["AppGuild"] = AppGuild;
			d["DelGuildApp"] = DelGuildApp;
			d["GetGuildInfo"] = GetGuildInfo;
			d["GetGuildMemList"] = GetGuildMemList;
			d["GetGuildInvite"] = GetGuildInvite;
			d["AddGuildInvite"] = AddGuildInvite;
			d["AcceptGuildInvite"] = AcceptGuildInvite;
			d["DelGuildInvite"] = DelGuildInvite;
		}

		#region State

		// the guilds, at the first look made from the seed's [guilds], [guildmembers] (the day of their points and their
		// last login counted back from now), [guildnotices]
		private List<Guild> Guilds()
		{
			if (m_guilds != null)
				return m_guilds;
			m_guilds = new List<Guild>();
			foreach (string[] g in m_seed.Rows("guilds"))
			{
				Guild guild = NewGuild(long.Parse(g[0]), g[1], int.Parse(g[3]), g[4]);
				guild.Level = int.Parse(g[2]);
				guild.Point = int.Parse(g[5]);
				guild.MaxMembers = int.Parse(g[6]);
				guild.Background = int.Parse(g[7]);
				foreach (string[] m in m_seed.Rows("guildmembers"))
				{
					if (m[0] == g[0])
						guild.Members.Add(new string[] { m[1], m[2], m[3], m[4], m[5],
							DateTime.Now.AddDays(-int.Parse(m[6])).ToString("yyyy-MM-dd", CultureInfo.InvariantCulture),
							DateTime.Now.AddMinutes(-int.Parse(m[7])).ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture) });
				}
				foreach (string[] n in m_seed.Rows("guildnotices"))
				{
					if (n[0] == g[0])
						guild.Notices.Add(new string[] { n[1], n[2], n[3] });
				}
				m_guilds.Add(guild);
			}
			return m_guilds;
		}

		private Guild NewGuild(long lnCode, string sName, int nEmblem, string sIntro)
		{
			Guild guild = new Guild();
			guild.Code = lnCode;
			guild.Name = sName;
			guild.Emblem = nEmblem;
			guild.Intro = sIntro;
			foreach (string[] b in m_seed.Rows("guildbuildings"))
				guild.Buildings.Add((string[])b.Clone());
			return guild;
		}

		private Guild FindGuild(long lnCode)
		{
			return Guilds().Find(g => g.Code == lnCode);
		}

		// the guild the account belongs to, else null
		private Guild GuildOf(Account acnt)
		{
			return Guilds().Find(g => Member(g, acnt.No) != null);
		}

		private static string[] Member(Guild guild, long lnAcnt)
		{
			return guild.Members.Find(m => m[0] == lnAcnt.ToString());
		}

		// a user of the seed's [veterans] starts with the exp, gold and diamonds he had
		private void Veteran(Account acnt)
		{
			foreach (string[] v in m_seed.Rows("veterans"))
			{
				if (v[0] != acnt.UserId)
					continue;
				acnt.Nick = v[1];
				acnt.Exp = int.Parse(v[2]);
				acnt.Gold = int.Parse(v[3]);
				acnt.Diamond = int.Parse(v[4]);
			}
		}

		#endregion

		#region Rows

		// MakeGuildVO: code, name, level, emblem, intro, point, members, max members, background
		private static string[] GuildRow(Guild g)
		{
			return new string[]
			{
				g.Code.ToString(), g.Name, g.Level.ToString(), g.Emblem.ToString(), g.Intro, g.Point.ToString(),
				g.Members.Count.ToString(), g.MaxMembers.ToString(), g.Background.ToString(),
			};
		}

		private static List<string[]> GuildRows(IEnumerable<Guild> guilds)
		{
			List<string[]> list = new List<string[]>();
			foreach (Guild g in guilds)
				list.Add(GuildRow(g));
			return list;
		}

		// MakeGuildMemVO: acntNo, grade, guild, point, point date, attended (Y/N), attend date, level, nickname,
		// last login, photo; an account of this server shows its own level, nickname and last login
		private string[] MemberRow(Guild g, string[] m)
		{
			string sLevel = m[3];
			string sNick = m[4];
			string sLogin = m[6];
			string sPhoto = "";
			string sAttd = m_attdDay.GetValueOrDefault(long.Parse(m[0]), "");
			Account acnt;
			if (m_byNo.TryGetValue(long.Parse(m[0]), out acnt))
			{
				sLevel = AccountLevel(acnt.Exp).ToString();
				sNick = acnt.Nick;
				sLogin = LastLogin(acnt);
				sPhoto = acnt.ProfileImage;
			}
			return new string[] { m[0], m[1], g.Code.ToString(), m[2], m[5], sAttd.Length > 0 ? "Y" : "N", sAttd, sLevel, sNick, sLogin, sPhoto };
		}

		// the member brings the guild nPt points: his points are the day's (a new day starts them anew)
		private static void AddMemberPoint(Guild g, string[] m, int nPt)
		{
			if (m[5] != Today())
				m[2] = "0";
			m[2] = (int.Parse(m[2]) + nPt).ToString();
			m[5] = Today();
			g.Point += nPt;
		}

		// MakeGuildBdVO (field 0 unread): guild, bdCd, level, reqPt, reqLvl, attr, actDia, actPt, name, func, maxLvl,
		// description, expiry of its effect (past: none), next attr, building no, x, y, z
		private static string[] BuildingRow(Guild g, string[] b)
		{
			string[] row = new string[18];
			string[] act;
			row[0] = g.Code.ToString();
			Array.Copy(b, 0, row, 1, 11);
			row[12] = g.Acts.TryGetValue(b[0], out act) ? act[1] : "2000-01-01 00:00:00";
			Array.Copy(b, 11, row, 13, 5);
			return row;
		}

		// the guild's buildings, a BuildingRow each
		private static List<string[]> BuildingRows(Guild g)
		{
			List<string[]> list = new List<string[]>();
			foreach (string[] b in g.Buildings)
				list.Add(BuildingRow(g, b));
			return list;
		}

		#endregion

		#region Commands

		// rows: ret, the account's guild (its code first) or an empty row when it has none
		private void GetMyGuildInfo(Account acnt, XElement req, Rows rows)
		{
			Guild guild = GuildOf(acnt);
			rows.Add(RET_OK);
			if (guild == null)
				rows.Add("");
			else
				rows.Add(GuildRow(guild));
		}

		// rows: ret, guilds that have room and that the account has not applied to
		private void GetGuildRcmdList(Account acnt, XElement req, Rows rows)
		{
			rows.Add(RET_OK);
			rows.List(GuildRows(Guilds().FindAll(g => g.Members.Count < g.MaxMembers && Member(g, acnt.No) == null && !g.Applicants.Contains(acnt.No))), false);
		}

		// rows: ret, guilds the account applied to
		private void GetGuildAppListByAcnt(Account acnt, XElement req, Rows rows)
		{
			rows.Add(RET_OK);
			rows.List(GuildRows(Guilds().FindAll(g => g.Applicants.Contains(acnt.No))), false);
		}

		// rows: ret, guilds whose name holds gnm
		private void FindGuildByName(Account acnt, XElement req, Rows rows)
		{
			string sName = ((string)req.Attribute("gnm") ?? "").Trim();
			rows.Add(RET_OK);
			rows.List(GuildRows(Guilds().FindAll(g => g.Name.IndexOf(sName, StringComparison.OrdinalIgnoreCase) >= 0)), false);
		}

		// takes the founding gold; the account becomes the master (grade 0).
		// rows: ret, the new guild's code, else an error code (-1 level or gold short, -4 name taken, -5 in a guild,
		// -6 name 2-14, -7 intro 2-30) as MakeGuildErrorHandler reads them
		private void MakeGuild(Account acnt, XElement req, Rows rows)
		{
			string sName = ((string)req.Attribute("gnm") ?? "").Trim();
			string sIntro = ((string)req.Attribute("intro") ?? "").Trim();
			int nEmblem = Int(req, "emb");
			long lnErr = 0;
			if (AccountLevel(acnt.Exp) < kGuildMakeLevel || acnt.Gold < kGuildMakeGold || nEmblem < 1)
				lnErr = -1;
			else if (GuildOf(acnt) != null)
				lnErr = -5;
			else if (sName.Length < 2 || sName.Length > 14)
				lnErr = -6;
			else if (sIntro.Length < 2 || sIntro.Length > 30)
				lnErr = -7;
			else if (Guilds().Exists(g => g.Name == sName))
				lnErr = -4;
			if (lnErr != 0)
			{
				rows.Add(RET_OK).Add(lnErr);
				return;
			}
			acnt.Gold -= kGuildMakeGold;
			Guild guild = NewGuild(++m_lnNextNo, sName, nEmblem, sIntro);
			guild.Members.Add(new string[] { acnt.No.ToString(), "0", "0", "", "", "", "" });
			foreach (Guild g in Guilds())
				g.Applicants.Remove(acnt.No);
			Guilds().Add(guild);
			rows.Add(RET_OK).Add(guild.Code);
		}

		// rows: ret, result (1 applied, -1 no guild, -2 full, -3 in a guild, -4 applied already, -6 too many applications), guild
		private void AppGuild(Account acnt, XElement req, Rows rows)
		{
			long lnCode = Int(req, "gcd");
			Guild guild = FindGuild(lnCode);
			int nRet = 1;
			if (guild == null)
				nRet = -1;
			else if (guild.Members.Count >= guild.MaxMembers)
				nRet = -2;
			else if (GuildOf(acnt) != null)
				nRet = -3;
			else if (guild.Applicants.Contains(acnt.No))
				nRet = -4;
			else if (Guilds().FindAll(g => g.Applicants.Contains(acnt.No)).Count >= kGuildMaxApps)
				nRet = -6;
			else
				guild.Applicants.Add(acnt.No);
			rows.Add(RET_OK).Add(nRet).Add(lnCode);
		}

		// rows: ret, result (1 withdrawn, -2 no such guild or application), guild
		private void DelGuildApp(Account acnt, XElement req, Rows rows)
		{
			long lnCode = Int(req, "gcd");
			Guild guild = FindGuild(lnCode);
			int nRet = guild != null && guild.Applicants.Remove(acnt.No) ? 1 : -2;
			rows.Add(RET_OK).Add(nRet).Add(lnCode);
		}

		// rows: ret, guild, buildings (count, rows), notices (count, rows, an empty row after a zero count),
		// the account's member row (its grade second), else an empty row then 1 (applied) or 0
		private void GetGuildInfo(Account acnt, XElement req, Rows rows)
		{
			Guild guild = FindGuild(Int(req, "gcd"));
			if (guild == null)
			{
				rows.Add(ERR_UNKNOWN).Add("no guild " + Int(req, "gcd"));
				return;
			}
			rows.Add(RET_OK).Add(GuildRow(guild));
			rows.List(BuildingRows(guild), false);
			rows.List(guild.Notices, true);
			string[] m = Member(guild, acnt.No);
			if (m != null)
				rows.Add(MemberRow(guild, m));
			else
				rows.Add("").Add(guild.Applicants.Contains(acnt.No) ? "1" : "0");
		}

		// rows: ret, members (count, rows)
		private void GetGuildMemList(Account acnt, XElement req, Rows rows)
		{
			Guild guild = FindGuild(Int(req, "gcd"));
			if (guild == null)
			{
				rows.Add(ERR_UNKNOWN).Add("no guild " + Int(req, "gcd"));
				return;
			}
			rows.Add(RET_OK);
			rows.List(MemberRows(guild), false);
		}

		// rows: ret, guilds that invited the account (count, rows)
		private void GetGuildInvite(Account acnt, XElement req, Rows rows)
		{
			rows.Add(RET_OK);
			rows.List(GuildRows(Guilds().FindAll(g => g.Invited.Contains(acnt.No))), false);
		}

		// a member invites the account acntinv. rows: ret (-3 in a guild, -2 full or not a member, -4 invited already)
		private void AddGuildInvite(Account acnt, XElement req, Rows rows)
		{
			Guild guild = FindGuild(Int(req, "gcd"));
			long lnInv = Int(req, "acntinv");
			Account inv;
			if (!m_byNo.TryGetValue(lnInv, out inv) || GuildOf(inv) != null)
				rows.Add("-3");
			else if (guild == null || Member(guild, acnt.No) == null || guild.Members.Count >= guild.MaxMembers)
				rows.Add("-2");
			else if (guild.Invited.Contains(lnInv))
				rows.Add("-4");
			else
			{
				guild.Invited.Add(lnInv);
				rows.Add(RET_OK);
			}
		}

		// the account joins the guild that invited it (grade 5), leaving its invitations and applications.
		// rows: ret, the guild, else -5 (no such invitation) or -6 (full, or in a guild)
		private void AcceptGuildInvite(Account acnt, XElement req, Rows rows)
		{
			Guild guild = FindGuild(Int(req, "gcd"));
			if (guild == null || !guild.Invited.Contains(acnt.No))
			{
				rows.Add("-5");
				return;
			}
			if (guild.Members.Count >= guild.MaxMembers || GuildOf(acnt) != null)
			{
				rows.Add("-6");
				return;
			}
			guild.Members.Add(new string[] { acnt.No.ToString(), "5", "0", "", "", "", "" });
			foreach (Guild g in Guilds())
			{
				g.Invited.Remove(acnt.No);
				g.Applicants.Remove(acnt.No);
			}
			rows.Add(RET_OK).Add(GuildRow(guild));
		}

		// rows: ret, the invitations left (count, rows)
		private void DelGuildInvite(Account acnt, XElement req, Rows rows)
		{
			Guild guild = FindGuild(Int(req, "gcd"));
			if (guild != null)
				guild.Invited.Remove(acnt.No);
			GetGuildInvite(acnt, req, rows);
		}

		#endregion
	}
}
