// The stand-in of the game server: the mercenaries, a friend's hero that joins a dungeon run.
// The dungeon popup (GetRulerOfDungeon) and the dungeon's entry (GetDungeonStageList) list them;
// a saved result (SaveGameResult, fno/fhno) uses one up for the day. Also the area map's event dungeons (GetRulerInfo).
using System;
using System.Collections.Generic;
using System.Xml.Linq;

namespace AllStars.Server
{
	public partial class GameServer
	{
		// a friend's mercenary, used today: a daily count of that friend
		private static string MercenaryKey(long lnFriendNo)
		{
			return "mercenary " + lnFriendNo;
		}

		// the friends not yet hired today, each with the hero of the most exp:
		// the hero row (64 fields, its skill at 39..63) and the friend's account no at 64
		private List<string[]> MercenaryRows(Account acnt)
		{
			SeedOthers();
			Today(acnt);
			List<string[]> list = new List<string[]>();
			foreach (string[] f in Friends(acnt))
			{
				Account friend;
				if (!m_byNo.TryGetValue(long.Parse(f[0]), out friend) || acnt.DailyCounts.ContainsKey(MercenaryKey(friend.No)))
					continue;
				string[] best = null;
				foreach (string[] h in friend.Heroes)
				{
					if (best == null || int.Parse(h[5]) > int.Parse(best[5]))
						best = h;
				}
				if (best != null)
					list.Add(Concat(HeroRow(best, 0), new string[] { friend.No.ToString() }));
			}
			return list;
		}

		// a saved result with a mercenary (fno, its hero fhno): that friend is used up for today.
		// Answers the friend's account no (0: none), which the client drops from its list.
		private long UseMercenary(Account acnt, XElement req)
		{
			long lnNo;
			if (!long.TryParse((string)req.Attribute("fno") ?? "", out lnNo) || lnNo <= 0 || FriendOf(acnt, lnNo) == null)
				return 0;
			Today(acnt);
			acnt.DailyCounts[MercenaryKey(lnNo)] = 1;
			return lnNo;
		}

		// the area map's event dungeons open now: the seed's [eventdungeons] rows whose from..to holds the time
		private List<string[]> EventDungeonRows()
		{
			List<string[]> list = new List<string[]>();
			string sNow = Now();
			foreach (string[] e in m_seed.Rows("eventdungeons"))
			{
				if (string.CompareOrdinal(e[2], sNow) <= 0 && string.CompareOrdinal(sNow, e[3]) <= 0)
					list.Add(e);
			}
			return list;
		}
	}
}
