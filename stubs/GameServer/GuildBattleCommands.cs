// The stand-in of the game server: a guild's activities after founding: its buildings (list, level up with
// guild points), the daily attendance and its reward, and the guild battle against another guild.
using System;
using System.Collections.Generic;
using System.Xml.Linq;

namespace AllStars.Server
{
	public partial class GameServer
	{
		private const int kGuildAttdPoint = 10;		// guild and member points of an attendance
		private const int kGuildBtlDaily = 5;		// battles a day
		private const int kGuildBtlWinGP = 30;
		private const int kGuildBtlLoseGP = 5;
		private const int kGuildBtlWinSP = 10;
		private const int kGuildBtlLoseSP = 2;

		// a guild's battle record: battles, wins, points, wins in a row
		private class GuildBtlRecord
		{
			public int Battles;
			public int Wins;
			public int Points;
			public int Streak;
		}

		private readonly Dictionary<long, string> m_attdDay = new Dictionary<long, string>();		// acntNo -> day attended last
		private readonly Dictionary<long, int> m_attdCount = new Dictionary<long, int>();		// acntNo -> attendances
		private readonly Dictionary<long, string> m_attdRewardDay = new Dictionary<long, string>();	// acntNo -> day of the reward taken
		private readonly Dictionary<long, int> m_guildAttd = new Dictionary<long, int>();		// guild -> attendances of its members
		private readonly Dictionary<long, GuildBtlRecord> m_guildBtl = new Dictionary<long, GuildBtlRecord>();
		private readonly Dictionary<long, GuildBtlRecord> m_acntBtl = new Dictionary<long, GuildBtlRecord>();
		private readonly Dictionary<long, string> m_acntBtlDay = new Dictionary<long, string>();	// acntNo -> day|battles that day
		private readonly Dictionary<long, long[]> m_guildBtlLogs = new Dictionary<long, long[]>();	// logNo -> guild, enemy guild
		private readonly Dictionary<long, List<string[]>> m_guildBtlOurs = new Dictionary<long, List<string[]>>();	// logNo -> our 3 fighters
		private readonly Dictionary<long, int[]> m_guildBtlShfl = new Dictionary<long, int[]>();	// logNo -> shuffles left of fighters 2 and 3

		partial void AddGuildBattleCommands(Dictionary<string, Handler> d)
		{
			d["GetGuildBdList"] = GetGuildBdList;
			d["UpgradeGuildBd"] = UpgradeGuildBd;
			d["GetGuildAttend"] = GetGuildAttend;
			d["AddGuildAttd"] = AddGuildAttd;
			d["ReceiveGuildAttdItem"] = ReceiveGuildAttdItem;
			d["GetGuildBtlInfo"] = GetGuildBtlInfo;
			d["UpdGuildBtlDeck"] = UpdGuildBtlDeck;
			d["StartGuildBtl"] = StartGuildBtl;
			d["SaveGuildBtlResult"] = SaveGuildBtlResult;
			d["UpdGuildBtlRenun"] = UpdGuildBtlRenun;
			d["DelGuildBtlDeck"] = DelGuildBtlDeck;
			d["UpdGuildBtlAcntShfl"] = UpdGuildBtlAcntShfl;
			d["GetGuildBtlRank30"] = GetGuildBtlRank30;
			d["GetGuildBtlAcntCntrbList"] = GetGuildBtlAcntCntrbList;
			d["GetGuildBtlRewardsList"] = GetGuildBtlRewardsList;
		}

		#region State

		private static GuildBtlRecord Record(Dictionary<long, GuildBtlRecord> dict, long lnKey)
		{
			GuildBtlRecord r;
			if (!dict.TryGetValue(lnKey, out r))
			{
				r = new GuildBtlRecord();
				dict[lnKey] = r;
			}
			return r;
		}

		// the account's guild when it names that guild, else null
		private Guild MyGuild(Account acnt, XElement req)
		{
			Guild guild = GuildOf(acnt);
			return guild != null && guild.Code == Int(req, "gcd") ? guild : null;
		}

		private bool Attended(long lnAcnt)
		{
			string sDay;
			return m_attdDay.TryGetValue(lnAcnt, out sDay) && sDay == Today();
		}

		// the attendance reward taken today
		private bool RewardTaken(long lnAcnt)
		{
			string sDay;
			return m_attdRewardDay.TryGetValue(lnAcnt, out sDay) && sDay == Today();
		}

		private int AttendedToday(Guild guild)
		{
			int n = 0;
			foreach (string[] m in guild.Members)
			{
				if (Attended(long.Parse(m[0])))
					n++;
			}
			return n;
		}

		// the attendance reward: (tier + 1) x ceil(level / 2) diamonds, a tier each 10 attendances of the guild (up to 4)
		private int AttendReward(Guild guild)
		{
			int nTier = Math.Min(m_guildAttd.GetValueOrDefault(guild.Code) / 10, 3);
			return (nTier + 1) * (int)Math.Ceiling(guild.Level / 2.0);
		}

		// the guild battle deck's heroNos; at first the active team's
		private static int[] GuildBtlDeckOf(Account acnt)
		{
			if (acnt.GuildBtlDeck == null)
				acnt.GuildBtlDeck = (int[])acnt.TeamSlots()[acnt.ActiveTeam].Clone();
			return acnt.GuildBtlDeck;
		}

		// a member's three heroes (seed rows), from its account's deck or the seed's [guildbtldecks]; null when not full
		private List<string[]> MemberDeck(string[] m)
		{
			List<string[]> list = new List<string[]>();
			Account a;
			if (m_byNo.TryGetValue(long.Parse(m[0]), out a) && a.UserId != "")
			{
				foreach (int n in GuildBtlDeckOf(a))
				{
					string[] h = FindHero(a, n);
					if (h != null)
						list.Add(h);
				}
			}
			else
			{
				string[] d = m_seed.Rows("guildbtldecks").Find(x => x[0] == m[0]);
				if (d != null)
				{
					foreach (string s in d[1].Split(':'))
					{
						string[] h = m_seed.Rows("pvpheroes").Find(x => x[0] == s);
						if (h != null)
							list.Add(h);
					}
				}
			}
			return list.Count == 3 ? list : null;
		}

		// a side's three fighters: the members with a full deck in turn (again from the first when fewer than three)
		private List<string[]> Fighters(Guild guild)
		{
			List<string[]> withDeck = guild.Members.FindAll(m => MemberDeck(m) != null);
			List<string[]> list = new List<string[]>();
			for (int i = 0; i < 3 && withDeck.Count > 0; i++)
				list.Add(withDeck[i % withDeck.Count]);
			return list;
		}

		// 1 + the guilds with more battle points
		private int BtlRank(Guild guild)
		{
			int nRank = 1;
			foreach (Guild g in Guilds())
			{
				if (g != guild && Record(m_guildBtl, g.Code).Points > Record(m_guildBtl, guild.Code).Points)
					nRank++;
			}
			return nRank;
		}

		// battles the account has left today
		private int BtlLeft(long lnAcnt)
		{
			string s;
			if (!m_acntBtlDay.TryGetValue(lnAcnt, out s) || !s.StartsWith(Today() + "|"))
				return kGuildBtlDaily;
			return kGuildBtlDaily - int.Parse(s.Split('|')[1]);
		}

		#endregion

		#region Rows

		// the deck rows: slot, heroNo (-1: empty)
		private static void GuildBtlDeckRows(Account acnt, Rows rows)
		{
			int[] deck = GuildBtlDeckOf(acnt);
			for (int i = 0; i < 3; i++)
				rows.Add(i, deck[i] > 0 ? deck[i] : -1);
		}

		// the member's record: battles, battles left, "", "", points, wins, losses
		private object[] BtlRecordRow(Account acnt)
		{
			GuildBtlRecord mine = Record(m_acntBtl, acnt.No);
			return new object[] { mine.Battles, BtlLeft(acnt.No), "", "", mine.Points, mine.Wins, mine.Battles - mine.Wins };
		}

		// MakeGuildBtlAcntVO: regNo, slot, acntNo, nickname, photo, level
		private string[] BtlAcntRow(Guild guild, string[] m, int nSlot)
		{
			string[] row = MemberRow(guild, m);
			return new string[] { (nSlot + 1).ToString(), nSlot.ToString(), m[0], row[8], row[10], row[7] };
		}

		// a fighter's heroes: hero and character fields, fighter, slot, skill
		private void FighterHeroes(string[] m, int nFighter, List<string[]> heroes)
		{
			List<string[]> deck = MemberDeck(m);
			for (int j = 0; j < deck.Count; j++)
				heroes.Add(SlotHeroRow(deck[j], j, nFighter.ToString(), j.ToString()));
		}

		// a side: its fighters' rows, then the count and the heroes
		private void BtlSide(Guild guild, List<string[]> fighters, Rows rows, bool bFightersFirst)
		{
			List<string[]> heroes = new List<string[]>();
			for (int i = 0; i < fighters.Count; i++)
				FighterHeroes(fighters[i], i, heroes);
			if (bFightersFirst)
			{
				for (int i = 0; i < fighters.Count; i++)
					rows.Add(BtlAcntRow(guild, fighters[i], i));
			}
			rows.Add(heroes.Count);
			foreach (string[] h in heroes)
				rows.Add(h);
		}

		private static string[] BuildingOf(Guild guild, int nBdCd)
		{
			string[] b = guild.Buildings.Find(x => x[0] == nBdCd.ToString());
			return b != null ? BuildingRow(guild, b) : null;
		}

		#endregion

		#region Buildings

		// rows: ret, count (-1: not in that guild), buildings
		private void GetGuildBdList(Account acnt, XElement req, Rows rows)
		{
			Guild guild = MyGuild(acnt, req);
			rows.Add(RET_OK);
			if (guild == null)
			{
				rows.Add(-1);
				return;
			}
			rows.List(BuildingRows(guild), false);
		}

		// the master raises a building a level with the guild's points (the castle raises the guild's level);
		// the next level costs twice. rows: ret, result (1 done, -1 not), guild, building, no attraction
		private void UpgradeGuildBd(Account acnt, XElement req, Rows rows)
		{
			Guild guild = MyGuild(acnt, req);
			string[] b = Building(guild, req);
			if (b == null)
			{
				rows.Add(ERR_UNKNOWN).Add("no building " + Int(req, "bcd"));
				return;
			}
			int nRet = -1;
			int nReqPt = int.Parse(b[2]);
			if (Member(guild, acnt.No)[1] == "0" && guild.Point >= nReqPt && int.Parse(b[3]) <= guild.Level && int.Parse(b[1]) < int.Parse(b[9]))
			{
				nRet = 1;
				guild.Point -= nReqPt;
				b[1] = (int.Parse(b[1]) + 1).ToString();
				b[2] = (nReqPt * 2).ToString();
				if (b[0] == "1")
					guild.Level = int.Parse(b[1]);
			}
			rows.Add(RET_OK).Add(nRet).Add(GuildRow(guild)).Add(BuildingRow(guild, b)).Add("");
		}

		#endregion

		#region Attendance

		// rows (after ret): check type (empty: not in that guild), now, attended today (0/1), the member's attendances,
		// members attended today, the guild's attendances, rewards taken today, the member's row
		private void AttendRows(Account acnt, Guild guild, int nType, Rows rows)
		{
			if (guild == null)
			{
				rows.Add("");
				return;
			}
			rows.Add(nType).Add(Now()).Add(Attended(acnt.No) ? 1 : 0).Add(m_attdCount.GetValueOrDefault(acnt.No));
			rows.Add(AttendedToday(guild)).Add(m_guildAttd.GetValueOrDefault(guild.Code));
			rows.Add(RewardTaken(acnt.No) ? 1 : 0);
			rows.Add(MemberRow(guild, Member(guild, acnt.No)));
		}

		private void GetGuildAttend(Account acnt, XElement req, Rows rows)
		{
			rows.Add(RET_OK);
			AttendRows(acnt, MyGuild(acnt, req), 0, rows);
		}

		// once a day: the member and the guild get their points. rows: ret, alarms (0), then as GetGuildAttend (type 1;
		// no reward taken yet today); -2 when attended already
		private void AddGuildAttd(Account acnt, XElement req, Rows rows)
		{
			Guild guild = MyGuild(acnt, req);
			if (guild != null)
			{
				if (Attended(acnt.No))
				{
					rows.Add("-2");
					return;
				}
				m_attdDay[acnt.No] = Today();
				m_attdCount[acnt.No] = m_attdCount.GetValueOrDefault(acnt.No) + 1;
				m_guildAttd[guild.Code] = m_guildAttd.GetValueOrDefault(guild.Code) + 1;
				AddMemberPoint(guild, Member(guild, acnt.No), kGuildAttdPoint);
			}
			rows.Add(RET_OK).Add(0);
			AttendRows(acnt, guild, 1, rows);
		}

		// an attended member takes the day's reward once: diamonds sent to the post box. Rows as GetGuildAttend (type 2)
		private void ReceiveGuildAttdItem(Account acnt, XElement req, Rows rows)
		{
			Guild guild = MyGuild(acnt, req);
			if (guild != null && Attended(acnt.No) && !RewardTaken(acnt.No))
			{
				m_attdRewardDay[acnt.No] = Today();
				SendPost(acnt, guild.Name, ITEM_DIAMOND.ToString(), AttendReward(guild).ToString(), "ギルド出席報酬", "ダイヤ");
			}
			rows.Add(RET_OK);
			AttendRows(acnt, guild, 2, rows);
		}

		#endregion

		#region Battle

		// rows: ret, the guild's rank, the deck (3 rows), then the record: battles|points, rank, guilds,
		// the member's battles|battles left|||points|wins|losses, rank - 1
		private void GetGuildBtlInfo(Account acnt, XElement req, Rows rows)
		{
			Guild guild = MyGuild(acnt, req);
			if (guild == null)
			{
				rows.Add("-9");
				return;
			}
			GuildBtlRecord r = Record(m_guildBtl, guild.Code);
			int nRank = BtlRank(guild);
			rows.Add(RET_OK).Add(nRank);
			GuildBtlDeckRows(acnt, rows);
			rows.Add(r.Battles, r.Points).Add(nRank).Add(Guilds().Count);
			rows.Add(BtlRecordRow(acnt)).Add(nRank - 1);
		}

		// puts a hero of the account in a slot. rows: ret, the deck (3 rows); -3 when the hero is in the deck already
		private void UpdGuildBtlDeck(Account acnt, XElement req, Rows rows)
		{
			int[] deck = GuildBtlDeckOf(acnt);
			int nIdx = Int(req, "idx");
			int nHeroNo = Int(req, "hno");
			if (nIdx < 0 || nIdx > 2 || FindHero(acnt, nHeroNo) == null)
			{
				rows.Add(ERR_UNKNOWN).Add("no hero " + nHeroNo);
				return;
			}
			if (Array.IndexOf(deck, nHeroNo) >= 0 && deck[nIdx] != nHeroNo)
			{
				rows.Add("-3");
				return;
			}
			deck[nIdx] = nHeroNo;
			rows.Add(RET_OK);
			GuildBtlDeckRows(acnt, rows);
		}

		// takes the hero out of the slot idx. rows: ret, the deck (3 rows)
		private void DelGuildBtlDeck(Account acnt, XElement req, Rows rows)
		{
			int nIdx = Int(req, "idx");
			if (nIdx < 0 || nIdx > 2)
			{
				rows.Add(ERR_UNKNOWN).Add("no slot " + nIdx);
				return;
			}
			GuildBtlDeckOf(acnt)[nIdx] = 0;
			rows.Add(RET_OK);
			GuildBtlDeckRows(acnt, rows);
		}

		// a battle against another guild whose members have decks (the nearest in battle points); takes a battle of the day.
		// rows: ret, log no, guild, our 3 fighters, our heroes (count, rows), room, player, their 3 fighters, their guild,
		// their heroes (count, rows), their sword (sbcd) and shield (dbcd) buildings, attraction hp;
		// -3 no deck or no battle left, -5 no enemy; an unknown error when not in that guild
		private void StartGuildBtl(Account acnt, XElement req, Rows rows)
		{
			Guild guild = MyGuild(acnt, req);
			if (guild == null)
			{
				rows.Add(ERR_UNKNOWN).Add("not in guild " + Int(req, "gcd"));
				return;
			}
			if (MemberDeck(Member(guild, acnt.No)) == null || BtlLeft(acnt.No) <= 0)
			{
				rows.Add("-3");
				return;
			}
			int nPoints = Record(m_guildBtl, guild.Code).Points;
			Guild enemy = null;
			foreach (Guild g in Guilds())
			{
				if (g == guild || Fighters(g).Count < 3 || BuildingOf(g, Int(req, "sbcd")) == null || BuildingOf(g, Int(req, "dbcd")) == null)
					continue;
				if (enemy == null || Math.Abs(Record(m_guildBtl, g.Code).Points - nPoints) < Math.Abs(Record(m_guildBtl, enemy.Code).Points - nPoints))
					enemy = g;
			}
			if (enemy == null)
			{
				rows.Add("-5");
				return;
			}
			// the account fights first, then the other members
			List<string[]> ours = Fighters(guild);
			string[] me = Member(guild, acnt.No);
			ours.Remove(me);
			ours.Insert(0, me);
			ours = ours.GetRange(0, 3);

			int nLeft = BtlLeft(acnt.No) - 1;
			m_acntBtlDay[acnt.No] = Today() + "|" + (kGuildBtlDaily - nLeft);
			long lnLog = ++m_lnNextNo;
			m_guildBtlLogs[lnLog] = new long[] { guild.Code, enemy.Code };
			m_guildBtlOurs[lnLog] = ours;
			m_guildBtlShfl[lnLog] = new int[] { 1, 1 };

			rows.Add(RET_OK).Add(lnLog).Add(GuildRow(guild));
			BtlSide(guild, ours, rows, true);
			rows.Add(1).Add(1);
			List<string[]> theirs = Fighters(enemy);
			for (int i = 0; i < theirs.Count; i++)
				rows.Add(BtlAcntRow(enemy, theirs[i], i));
			rows.Add(GuildRow(enemy));
			BtlSide(enemy, theirs, rows, false);
			rows.Add(BuildingOf(enemy, Int(req, "sbcd"))).Add(BuildingOf(enemy, Int(req, "dbcd"))).Add(0);
		}

		// the battle's result (syn Y: won): the guild gets battle and guild points, the account summon points.
		// rows: ret, wins in a row, guild points, summon points, battle points; -2 no such battle
		private void SaveGuildBtlResult(Account acnt, XElement req, Rows rows)
		{
			long lnLog = Int(req, "lno");
			long[] log;
			if (!m_guildBtlLogs.TryGetValue(lnLog, out log) || log[0] != Int(req, "gcd"))
			{
				rows.Add("-2");
				return;
			}
			m_guildBtlLogs.Remove(lnLog);
			bool bWin = (string)req.Attribute("syn") == "Y";
			int nGP = bWin ? kGuildBtlWinGP : kGuildBtlLoseGP;
			int nSP = bWin ? kGuildBtlWinSP : kGuildBtlLoseSP;
			GuildBtlRecord r = Record(m_guildBtl, log[0]);
			GuildBtlRecord mine = Record(m_acntBtl, acnt.No);
			r.Battles++;
			mine.Battles++;
			if (bWin)
			{
				r.Wins++;
				r.Streak++;
				mine.Wins++;
			}
			else
				r.Streak = 0;
			r.Points += nGP;
			mine.Points += nGP;
			Guild guild = FindGuild(log[0]);
			AddMemberPoint(guild, Member(guild, acnt.No), nGP);
			acnt.SummonPoint += nSP;
			rows.Add(RET_OK).Add(r.Streak).Add(nGP).Add(nSP).Add(r.Points);
		}

		// the battle's fighter tsno (1, 2) makes way for the next member with a deck, once a battle each.
		// rows: ret, shuffles left, the fighter's row, the count and his heroes; -2 no such battle or no shuffle left
		private void UpdGuildBtlAcntShfl(Account acnt, XElement req, Rows rows)
		{
			long lnLog = Int(req, "lno");
			int nSlot = Int(req, "tsno");
			long[] log;
			Guild guild = MyGuild(acnt, req);
			if (guild == null || !m_guildBtlLogs.TryGetValue(lnLog, out log) || log[0] != guild.Code || nSlot < 1 || nSlot > 2
				|| m_guildBtlShfl[lnLog][nSlot - 1] < 1)
			{
				rows.Add("-2");
				return;
			}
			List<string[]> ours = m_guildBtlOurs[lnLog];
			List<string[]> withDeck = guild.Members.FindAll(m => MemberDeck(m) != null);
			ours[nSlot] = withDeck[(withDeck.IndexOf(ours[nSlot]) + 1) % withDeck.Count];
			m_guildBtlShfl[lnLog][nSlot - 1]--;
			List<string[]> heroes = new List<string[]>();
			FighterHeroes(ours[nSlot], nSlot, heroes);
			rows.Add(RET_OK).Add(m_guildBtlShfl[lnLog][nSlot - 1]).Add(BtlAcntRow(guild, ours[nSlot], nSlot)).Add(heroes.Count);
			foreach (string[] h in heroes)
				rows.Add(h);
		}

		// the battle given up: it counts as lost. rows: ret
		private void UpdGuildBtlRenun(Account acnt, XElement req, Rows rows)
		{
			long[] log;
			if (m_guildBtlLogs.TryGetValue(Int(req, "lno"), out log))
			{
				m_guildBtlLogs.Remove(Int(req, "lno"));
				Record(m_guildBtl, log[0]).Battles++;
				Record(m_guildBtl, log[0]).Streak = 0;
				Record(m_acntBtl, acnt.No).Battles++;
			}
			rows.Add(RET_OK);
		}

		#endregion

		#region Ranking and rewards

		// rows: ret, the guild's rank (-1: not in that guild), then the best 30 guilds by battle points:
		// rank, gcd, name, level, emblem, members, battles, points
		private void GetGuildBtlRank30(Account acnt, XElement req, Rows rows)
		{
			Guild guild = MyGuild(acnt, req);
			List<Guild> guilds = new List<Guild>(Guilds());
			guilds.Sort((x, y) => Record(m_guildBtl, y.Code).Points.CompareTo(Record(m_guildBtl, x.Code).Points));
			rows.Add(RET_OK).Add(guild != null ? BtlRank(guild) : -1);
			for (int i = 0; i < guilds.Count && i < 30; i++)
			{
				Guild g = guilds[i];
				GuildBtlRecord r = Record(m_guildBtl, g.Code);
				rows.Add(BtlRank(g), g.Code, g.Name, g.Level, g.Emblem, g.Members.Count, r.Battles, r.Points);
			}
		}

		// rows: ret, the guild's battles (empty: not in that guild), the member's record (battles|battles left|||points|wins|losses),
		// then the members by battle points: acntNo, level, nickname, photo, points, battles
		private void GetGuildBtlAcntCntrbList(Account acnt, XElement req, Rows rows)
		{
			Guild guild = MyGuild(acnt, req);
			rows.Add(RET_OK);
			if (guild == null)
			{
				rows.Add("");
				return;
			}
			rows.Add(Record(m_guildBtl, guild.Code).Battles);
			rows.Add(BtlRecordRow(acnt));
			List<string[]> members = new List<string[]>(guild.Members);
			members.Sort((x, y) => Record(m_acntBtl, long.Parse(y[0])).Points.CompareTo(Record(m_acntBtl, long.Parse(x[0])).Points));
			foreach (string[] m in members)
			{
				string[] row = MemberRow(guild, m);
				GuildBtlRecord r = Record(m_acntBtl, long.Parse(m[0]));
				rows.Add(m[0], row[7], row[8], row[10], r.Points, r.Battles);
			}
		}

		// rows: ret, the rewards of the kind dv (1 guild ranking, 2 guild points, 3 member battles) of the seed's
		// [guildbtlrewards]: no, from, to, reward
		private void GetGuildBtlRewardsList(Account acnt, XElement req, Rows rows)
		{
			rows.Add(RET_OK);
			foreach (string[] r in m_seed.Rows("guildbtlrewards"))
			{
				if (r[0] == Int(req, "dv").ToString())
					rows.Add(r[1..]);
			}
		}

		#endregion
	}
}
