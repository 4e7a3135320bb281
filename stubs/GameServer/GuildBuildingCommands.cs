// The stand-in of the game server: a guild's buildings from its main screen. A member puts a building's effect
// (the castle, the training ground) into force for a day with diamonds, the master with the guild's points; the guild
// shop (building 3) sells the buildings' themes (their looks) for diamonds, and the master applies one.
// The guilds and their buildings are GuildCommands.cs's.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml.Linq;

namespace AllStars.Server
{
	public partial class GameServer
	{
		private const int kGuildBdActDays = 1;

		partial void AddGuildBuildingCommands(Dictionary<string, Handler> d)
		{
			d["GetGuildBdActInfo"] = GetGuildBdActInfo;
			d["ActivateGuildBd"] = ActivateGuildBd;
			d["GetGuildBdRenewInfo"] = GetGuildBdRenewInfo;
			d["GetGuildBdThemeInfo"] = GetGuildBdThemeInfo;
			d["AddGuildBdThemePoss"] = AddGuildBdThemePoss;
			d["UpdGuildBdThemePoss"] = UpdGuildBdThemePoss;
		}

		#region Helpers

		// the effect in force on the building: acntNo|expiry, else null
		private static string[] ActOf(Guild guild, string sBdCd)
		{
			string[] act;
			if (guild.Acts.TryGetValue(sBdCd, out act) && DateTime.ParseExact(act[1], "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture) > DateTime.Now)
				return act;
			return null;
		}

		// who put the effect into force: acntNo, level, nickname, photo
		private string[] ActRow(string[] act)
		{
			Account a = m_byNo[long.Parse(act[0])];
			return new string[] { act[0], AccountLevel(a.Exp).ToString(), a.Nick, a.ProfileImage };
		}

		// the shop's themes of a building: bdCd|bdNo|name|headquarters level|diamonds, its own look first
		private List<string[]> ThemesOf(string[] b)
		{
			List<string[]> list = m_seed.Rows("guildthemes").FindAll(t => t[0] == b[0]);
			string sOwn = m_seed.Rows("guildbuildings").Find(x => x[0] == b[0])[12];
			if (!list.Exists(t => t[1] == sOwn))
				list.Insert(0, new string[] { b[0], sOwn, b[7], "1", "0" });
			return list;
		}

		// the guild's themes (bdCd|bdNo|buyer|nickname), at the first look each building's own
		private static List<string[]> Possessed(Guild guild)
		{
			if (guild.Themes == null)
			{
				guild.Themes = new List<string[]>();
				foreach (string[] b in guild.Buildings)
					guild.Themes.Add(new string[] { b[0], b[12], "0", "" });
			}
			return guild.Themes;
		}

		// MakeGuildBdThemeVO: guild, bdCd, bdNo, buyer, nickname; of one building, or its theme in use
		private static List<string[]> ThemeRows(Guild guild, string sBdCd, string sBdNo)
		{
			List<string[]> list = new List<string[]>();
			foreach (string[] t in Possessed(guild))
			{
				if (t[0] == sBdCd && (sBdNo == null || t[1] == sBdNo))
					list.Add(new string[] { guild.Code.ToString(), t[0], t[1], t[2], t[3] });
			}
			return list;
		}

		private static string[] Building(Guild guild, XElement req)
		{
			return guild == null ? null : guild.Buildings.Find(x => x[0] == Int(req, "bcd").ToString());
		}

		#endregion

		#region Effects

		// rows: ret, who put the building's effect into force (empty: none; -1 not in that guild)
		private void GetGuildBdActInfo(Account acnt, XElement req, Rows rows)
		{
			Guild guild = MyGuild(acnt, req);
			rows.Add(RET_OK);
			if (guild == null)
			{
				rows.Add("-1");
				return;
			}
			string[] act = ActOf(guild, Int(req, "bcd").ToString());
			rows.Add(act == null ? new string[] { "" } : ActRow(act));
		}

		// the castle's and the training ground's effect for a day: typ D the member's diamonds, P the master's guild points.
		// rows: ret, result (1 done, -4 not such a building or diamonds short, -5 not master, -6 points short, -7 in force),
		// type, diamonds, guild, building, who put it into force (empty: none); result empty: not in that guild
		private void ActivateGuildBd(Account acnt, XElement req, Rows rows)
		{
			Guild guild = MyGuild(acnt, req);
			string[] b = Building(guild, req);
			string sType = (string)req.Attribute("typ") ?? "D";
			if (b == null)
			{
				rows.Add(RET_OK).Add("");
				return;
			}
			int nRet = 1;
			if (b[0] != "1" && b[0] != "2")
				nRet = -4;
			else if (ActOf(guild, b[0]) != null)
				nRet = -7;
			else if (sType == "P" && Grade(guild, acnt.No) != 0)
				nRet = -5;
			else if (sType == "P" && guild.Point < int.Parse(b[6]))
				nRet = -6;
			else if (sType != "P" && acnt.Diamond < int.Parse(b[5]))
				nRet = -4;
			else
			{
				if (sType == "P")
					guild.Point -= int.Parse(b[6]);
				else
					acnt.Diamond -= int.Parse(b[5]);
				guild.Acts[b[0]] = new string[] { acnt.No.ToString(), DateTime.Now.AddDays(kGuildBdActDays).ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture) };
			}
			string[] act = ActOf(guild, b[0]);
			rows.Add(RET_OK).Add(nRet).Add(sType).Add(acnt.Diamond).Add(GuildRow(guild)).Add(BuildingRow(guild, b));
			rows.Add(act == null ? new string[] { "" } : ActRow(act));
		}

		#endregion

		#region Shop

		// rows: ret, buildings (count, rows), their themes in use (count, rows: bdCd, bdNo, name)
		private void GetGuildBdRenewInfo(Account acnt, XElement req, Rows rows)
		{
			Guild guild = MyGuild(acnt, req);
			if (guild == null)
			{
				rows.Add(ERR_UNKNOWN).Add("not in guild " + Int(req, "gcd"));
				return;
			}
			List<string[]> themes = new List<string[]>();
			foreach (string[] b in guild.Buildings)
				themes.Add(ThemesOf(b).Find(t => t[1] == b[12]));
			rows.Add(RET_OK);
			rows.List(BuildingRows(guild), false);
			rows.List(themes, false);
		}

		// rows: ret, the building's themes in the shop (count, rows), the guild's (count, rows), the one in use (count, rows)
		private void GetGuildBdThemeInfo(Account acnt, XElement req, Rows rows)
		{
			Guild guild = MyGuild(acnt, req);
			string[] b = Building(guild, req);
			if (b == null)
			{
				rows.Add(ERR_UNKNOWN).Add("no building " + Int(req, "bcd"));
				return;
			}
			rows.Add(RET_OK);
			rows.List(ThemesOf(b), false);
			rows.List(ThemeRows(guild, b[0], null), false);
			rows.List(ThemeRows(guild, b[0], b[12]), false);
		}

		// a member buys a theme with diamonds. rows: ret, diamonds, the building's themes; else ret -3 (diamonds short),
		// -6 (no such theme or headquarters level short), -12 (the guild has it)
		private void AddGuildBdThemePoss(Account acnt, XElement req, Rows rows)
		{
			Guild guild = MyGuild(acnt, req);
			string[] b = Building(guild, req);
			string sBdNo = Int(req, "bno").ToString();
			string[] hq = guild == null ? null : guild.Buildings.Find(x => x[0] == "5");
			string[] t = b == null ? null : ThemesOf(b).Find(x => x[1] == sBdNo);
			if (t == null || hq == null || int.Parse(hq[1]) < int.Parse(t[3]))
				rows.Add("-6");
			else if (ThemeRows(guild, b[0], sBdNo).Count > 0)
				rows.Add("-12");
			else if (acnt.Diamond < int.Parse(t[4]))
				rows.Add("-3");
			else
			{
				acnt.Diamond -= int.Parse(t[4]);
				Possessed(guild).Add(new string[] { b[0], sBdNo, acnt.No.ToString(), acnt.Nick });
				rows.Add(RET_OK).Add(acnt.Diamond);
				foreach (string[] r in ThemeRows(guild, b[0], null))
					rows.Add(r);
			}
		}

		// the master applies a theme the guild has. rows: ret, guild, building, the building's themes;
		// else ret -4 (in use), -2 (not the master's, or not the guild's)
		private void UpdGuildBdThemePoss(Account acnt, XElement req, Rows rows)
		{
			Guild guild = MyGuild(acnt, req);
			string[] b = Building(guild, req);
			string sBdNo = Int(req, "bno").ToString();
			if (b == null || Grade(guild, acnt.No) != 0 || ThemeRows(guild, b[0], sBdNo).Count == 0)
				rows.Add("-2");
			else if (b[12] == sBdNo)
				rows.Add("-4");
			else
			{
				b[12] = sBdNo;
				rows.Add(RET_OK).Add(GuildRow(guild)).Add(BuildingRow(guild, b));
				foreach (string[] r in ThemeRows(guild, b[0], null))
					rows.Add(r);
			}
		}

		#endregion
	}
}
