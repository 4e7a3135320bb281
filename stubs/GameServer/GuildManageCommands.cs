// The stand-in of the game server: managing a guild from its main screen. The master (or a sub-master) sees the
// applications and approves or rejects them and writes the notices; the master expels a member or hands over the
// master; a member leaves. The guilds, members, applications and notices are GuildCommands.cs's.
using System;
using System.Collections.Generic;
using System.Xml.Linq;

namespace AllStars.Server
{
	public partial class GameServer
	{
		private const int kGuildMaxNotices = 4;

		partial void AddGuildManageCommands(Dictionary<string, Handler> d)
		{
			d["GetGuildAppList"] = GetGuildAppList;
			d["ApproveGuildMember"] = ApproveGuildMember;
			d["RejectGuildMember"] = RejectGuildMember;
			d["EjectGuildMember"] = EjectGuildMember;
			d["DelegateGuildMaster"] = DelegateGuildMaster;
			d["WithdrawGuildMember"] = WithdrawGuildMember;
			d["AddGuildNotice"] = AddGuildNotice;
			d["UpdGuildNotice"] = UpdGuildNotice;
			d["ChangeNoticeTop"] = ChangeNoticeTop;
			d["DeleteNotice"] = DeleteNotice;
			d["ChangeGuild"] = ChangeGuild;
			d["DismissGuild"] = DismissGuild;
		}

		#region Helpers

		// the account's grade in the guild (0 master, 1 sub, 5 member), else -1
		private static int Grade(Guild guild, long lnAcnt)
		{
			string[] m = guild == null ? null : Member(guild, lnAcnt);
			return m == null ? -1 : int.Parse(m[1]);
		}

		// the master or a sub-master: sees the applications, writes the notices
		private static bool Manages(Guild guild, long lnAcnt)
		{
			int nGrd = Grade(guild, lnAcnt);
			return nGrd == 0 || nGrd == 1;
		}

		// MakeGuildAppVO: guild, acntNo, level, nickname, last login, photo
		private List<string[]> AppRows(Guild guild)
		{
			List<string[]> list = new List<string[]>();
			foreach (long lnNo in guild.Applicants)
			{
				Account app;
				if (m_byNo.TryGetValue(lnNo, out app))
					list.Add(new string[] { guild.Code.ToString(), lnNo.ToString(), AccountLevel(app.Exp).ToString(), app.Nick, LastLogin(app), app.ProfileImage });
			}
			return list;
		}

		private List<string[]> MemberRows(Guild guild)
		{
			List<string[]> list = new List<string[]>();
			foreach (string[] m in guild.Members)
				list.Add(MemberRow(guild, m));
			return list;
		}

		// the notice of the request's rno, else null
		private static string[] Notice(Guild guild, XElement req)
		{
			return guild.Notices.Find(n => n[0] == Int(req, "rno").ToString());
		}

		#endregion

		#region Applications

		// rows: ret, applications (count, rows); the applications show to the master and the sub-masters
		private void GetGuildAppList(Account acnt, XElement req, Rows rows)
		{
			Guild guild = FindGuild(Int(req, "gcd"));
			rows.Add(RET_OK);
			rows.List(Manages(guild, acnt.No) ? AppRows(guild) : None(), false);
		}

		// the applicant becomes a member (grade 5) and leaves his other applications.
		// rows: ret, result (1 approved, -1 not master, -2 no such application, -3 full, -4 in a guild), members, applications
		private void ApproveGuildMember(Account acnt, XElement req, Rows rows)
		{
			Guild guild = FindGuild(Int(req, "gcd"));
			long lnApp = Int(req, "ano");
			Account app;
			int nRet = 1;
			if (!Manages(guild, acnt.No))
				nRet = -1;
			else if (!guild.Applicants.Contains(lnApp) || !m_byNo.TryGetValue(lnApp, out app))
				nRet = -2;
			else if (guild.Members.Count >= guild.MaxMembers)
				nRet = -3;
			else if (GuildOf(app) != null)
				nRet = -4;
			else
			{
				guild.Members.Add(new string[] { lnApp.ToString(), "5", "0", "", "", "", "" });
				foreach (Guild g in Guilds())
					g.Applicants.Remove(lnApp);
			}
			rows.Add(RET_OK).Add(nRet);
			rows.List(guild == null ? None() : MemberRows(guild), false);
			rows.List(nRet == -1 ? None() : AppRows(guild), false);
		}

		// rows: ret, result (1 rejected, -1 not master, -2 no such application), applications
		private void RejectGuildMember(Account acnt, XElement req, Rows rows)
		{
			Guild guild = FindGuild(Int(req, "gcd"));
			int nRet = 1;
			if (!Manages(guild, acnt.No))
				nRet = -1;
			else if (!guild.Applicants.Remove(Int(req, "ano")))
				nRet = -2;
			rows.Add(RET_OK).Add(nRet);
			rows.List(nRet == -1 ? None() : AppRows(guild), false);
		}

		#endregion

		#region Members

		// rows: ret, result (1 expelled, -1 not master, -2 not a member or the master himself), members left
		private void EjectGuildMember(Account acnt, XElement req, Rows rows)
		{
			Guild guild = FindGuild(Int(req, "gcd"));
			long lnMem = Int(req, "mno");
			int nRet = 1;
			if (Grade(guild, acnt.No) != 0)
				nRet = -1;
			else if (lnMem == acnt.No || Member(guild, lnMem) == null)
				nRet = -2;
			else
				guild.Members.Remove(Member(guild, lnMem));
			rows.Add(RET_OK).Add(nRet).Add(guild == null ? 0 : guild.Members.Count);
		}

		// the member becomes the master, the master a sub-master.
		// rows: ret, result (1 handed over, -1 not master, -2 not a member), the guild (the client reloads its screen)
		private void DelegateGuildMaster(Account acnt, XElement req, Rows rows)
		{
			Guild guild = FindGuild(Int(req, "gcd"));
			long lnMem = Int(req, "mno");
			int nRet = 1;
			if (Grade(guild, acnt.No) != 0)
				nRet = -1;
			else if (lnMem == acnt.No || Member(guild, lnMem) == null)
				nRet = -2;
			else
			{
				Member(guild, lnMem)[1] = "0";
				Member(guild, acnt.No)[1] = "1";
			}
			rows.Add(RET_OK).Add(nRet).Add(Int(req, "gcd"));
		}

		// rows: ret, result (1 left, -1 the master cannot leave, -2 not a member)
		private void WithdrawGuildMember(Account acnt, XElement req, Rows rows)
		{
			Guild guild = FindGuild(Int(req, "gcd"));
			int nGrd = Grade(guild, acnt.No);
			int nRet = 1;
			if (nGrd == 0)
				nRet = -1;
			else if (nGrd < 0)
				nRet = -2;
			else
				guild.Members.Remove(Member(guild, acnt.No));
			rows.Add(RET_OK).Add(nRet);
		}

		#endregion

		#region The guild

		// the master changes the name, emblem and intro.
		// rows: ret, result (1 changed, -2 not master, -4 name taken, -7 intro not 2-30), the guild
		private void ChangeGuild(Account acnt, XElement req, Rows rows)
		{
			Guild guild = FindGuild(Int(req, "gcd"));
			string sName = ((string)req.Attribute("gnm") ?? "").Trim();
			string sIntro = ((string)req.Attribute("intro") ?? "").Trim();
			if (guild == null)
			{
				rows.Add(ERR_UNKNOWN).Add("no guild " + Int(req, "gcd"));
				return;
			}
			int nRet = 1;
			if (Grade(guild, acnt.No) != 0)
				nRet = -2;
			else if (Guilds().Exists(g => g != guild && g.Name == sName))
				nRet = -4;
			else if (!NoticeText(sIntro))
				nRet = -7;
			else
			{
				guild.Name = sName.Length > 0 ? sName : guild.Name;
				guild.Emblem = Int(req, "emb") > 0 ? Int(req, "emb") : guild.Emblem;
				guild.Intro = sIntro;
			}
			rows.Add(RET_OK).Add(nRet).Add(GuildRow(guild));
		}

		// the master dismisses a guild he is alone in. rows: ret, result (1 dismissed, -1 not master, -4 members left)
		private void DismissGuild(Account acnt, XElement req, Rows rows)
		{
			Guild guild = FindGuild(Int(req, "gcd"));
			int nRet = 1;
			if (Grade(guild, acnt.No) != 0)
				nRet = -1;
			else if (guild.Members.Count > 1)
				nRet = -4;
			else
				Guilds().Remove(guild);
			rows.Add(RET_OK).Add(nRet);
		}

		#endregion

		#region Notices

		// each: rows: ret, result (1 done, -1 not master, -2 no such notice, 4 no room, -7 not 2-30 letters), notices (count, rows)
		private void NoticeAnswer(Guild guild, int nRet, Rows rows)
		{
			rows.Add(RET_OK).Add(nRet);
			rows.List(guild == null ? None() : guild.Notices, false);
		}

		private static bool NoticeText(string sCnts)
		{
			return sCnts.Length >= 2 && sCnts.Length <= 30;
		}

		// a new notice at the top
		private void AddGuildNotice(Account acnt, XElement req, Rows rows)
		{
			Guild guild = FindGuild(Int(req, "gcd"));
			string sCnts = ((string)req.Attribute("cnts") ?? "").Trim();
			int nRet = 1;
			if (!Manages(guild, acnt.No))
				nRet = -1;
			else if (guild.Notices.Count >= kGuildMaxNotices)
				nRet = 4;
			else if (!NoticeText(sCnts))
				nRet = -7;
			else
			{
				int nNo = 0;
				foreach (string[] n in guild.Notices)
					nNo = Math.Max(nNo, int.Parse(n[0]));
				guild.Notices.Insert(0, new string[] { (nNo + 1).ToString(), sCnts, Now() });
			}
			NoticeAnswer(guild, nRet, rows);
		}

		private void UpdGuildNotice(Account acnt, XElement req, Rows rows)
		{
			Guild guild = FindGuild(Int(req, "gcd"));
			string sCnts = ((string)req.Attribute("cnts") ?? "").Trim();
			int nRet = 1;
			if (!Manages(guild, acnt.No))
				nRet = -1;
			else if (Notice(guild, req) == null)
				nRet = -2;
			else if (!NoticeText(sCnts))
				nRet = -7;
			else
				Notice(guild, req)[1] = sCnts;
			NoticeAnswer(guild, nRet, rows);
		}

		// the notice moves to the top (the main screen shows the first)
		private void ChangeNoticeTop(Account acnt, XElement req, Rows rows)
		{
			Guild guild = FindGuild(Int(req, "gcd"));
			bool bMgr = Manages(guild, acnt.No);
			string[] n = bMgr ? Notice(guild, req) : null;
			if (n != null)
			{
				guild.Notices.Remove(n);
				guild.Notices.Insert(0, n);
			}
			NoticeAnswer(guild, !bMgr ? -1 : n == null ? -2 : 1, rows);
		}

		// answered as ChangeNoticeTop (the client reads both with OnChangeNoticeTop)
		private void DeleteNotice(Account acnt, XElement req, Rows rows)
		{
			Guild guild = FindGuild(Int(req, "gcd"));
			bool bMgr = Manages(guild, acnt.No);
			string[] n = bMgr ? Notice(guild, req) : null;
			if (n != null)
				guild.Notices.Remove(n);
			NoticeAnswer(guild, !bMgr ? -1 : n == null ? -2 : 1, rows);
		}

		#endregion
	}
}
