// The stand-in of the game server: the commands of PVP (the arena). The opponents are the server's other
// accounts with a full deck and the rivals of the seed ([pvprivals], heroes of [pvpheroes]).
using System;
using System.Collections.Generic;
using System.Xml.Linq;

namespace AllStars.Server
{
	public partial class GameServer
	{
		public const string ERR_PVP = "50";
		public const string ERR_PVP_DIA = "1000";		// StartPvp: no ticket and not enough diamonds

		private const int PVP_MAX_APP = 10;
		private const int PVP_APP_MIN = 30;
		private const int PVP_WIN_SCORE = 20;
		private const int PVP_LOSE_SCORE = 10;
		private const int PVP_WIN_SPT = 10;
		private const int PVP_LOSE_SPT = 2;

		private bool m_bRivals;

		partial void AddPvpCommands(Dictionary<string, Handler> d)
		{
			d["GetPvpInfo"] = GetPvpInfo;
			d["StartPvp"] = StartPvp;
			d["SavePvpResult"] = SavePvpResult;
			d["ChangePvpDeck"] = ChangePvpDeck;
			d["RemovePvpDeck"] = RemovePvpDeck;
			d["GetPvpRankingList"] = GetPvpRankingList;
			d["GetPvpRewardsList"] = GetPvpRewardsList;
		}

		#region State

		// the deck's heroNos (0: empty); at first the active team's
		private static int[] PvpDeckOf(Account acnt)
		{
			if (acnt.PvpDeck == null)
				acnt.PvpDeck = (int[])acnt.TeamSlots()[acnt.ActiveTeam].Clone();
			return acnt.PvpDeck;
		}

		private static bool FullDeck(Account acnt)
		{
			foreach (int n in PvpDeckOf(acnt))
			{
				if (n <= 0 || FindHero(acnt, n) == null)
					return false;
			}
			return true;
		}

		// GetHeroList's deck rows: area (from 1), slot, heroNo
		private List<string[]> PvpDeckRows(Account acnt)
		{
			List<string[]> list = new List<string[]>();
			int[] deck = PvpDeckOf(acnt);
			for (int i = 0; i < deck.Length; i++)
			{
				if (deck[i] > 0)
					list.Add(new string[] { "1", i.ToString(), deck[i].ToString() });
			}
			return list;
		}

		// the seed's rivals, made accounts at the first look
		private void Rivals()
		{
			if (m_bRivals)
				return;
			m_bRivals = true;
			foreach (string[] r in m_seed.Rows("pvprivals"))
			{
				Account a = new Account();
				a.No = long.Parse(r[0]);
				a.UserId = "";
				a.Nick = r[1];
				a.Exp = int.Parse(r[2]);
				a.PvpScore = int.Parse(r[3]);
				a.PvpWin = int.Parse(r[4]);
				a.PvpLose = int.Parse(r[5]);
				a.LastLogin = DateTime.Now.AddMinutes(-int.Parse(r[7]));
				string[] arrHero = r[6].Split(':');
				a.PvpDeck = new int[3];
				for (int i = 0; i < arrHero.Length && i < 3; i++)
				{
					string[] hero = m_seed.Rows("pvpheroes").Find(h => h[0] == arrHero[i]);
					if (hero == null)
						continue;
					a.Heroes.Add((string[])hero.Clone());
					a.PvpDeck[i] = int.Parse(hero[0]);
				}
				if (!m_byNo.ContainsKey(a.No))
					m_byNo[a.No] = a;
			}
		}

		// the accounts (the seed's rivals too) in a ranking, the best score first (PVP's and the team battle's)
		private List<Account> Ranked(Predicate<Account> fnIn, Func<Account, int> fnScore)
		{
			Rivals();
			List<Account> list = new List<Account>(m_byNo.Values).FindAll(fnIn);
			list.Sort((x, y) => fnScore(x) != fnScore(y) ? fnScore(y).CompareTo(fnScore(x)) : x.No.CompareTo(y.No));
			return list;
		}

		// 1 + the accounts of the ranking with a better score (0: not ranked)
		private static int Rank(List<Account> list, Account acnt, Func<Account, int> fnScore)
		{
			if (!list.Contains(acnt))
				return 0;
			return 1 + list.FindAll(a => fnScore(a) > fnScore(acnt)).Count;
		}

		// a ranking row: area, no, acntNo, score, ranking, nickname, profile image, ranking score, exp
		private static string[] RankRow(string sArea, Account a, int nScore, int nRank)
		{
			return new string[]
			{
				sArea, a.No.ToString(), a.No.ToString(), nScore.ToString(), nRank.ToString(),
				a.Nick, a.ProfileImage, nScore.ToString(), a.Exp.ToString(),
			};
		}

		// the accounts in the ranking: those with a full deck
		private List<Account> Contenders()
		{
			return Ranked(FullDeck, a => a.PvpScore);
		}

		private int PvpRank(Account acnt)
		{
			return Rank(Contenders(), acnt, a => a.PvpScore);
		}

		// the tickets now: the base count nApp at dtApp and one more for each PVP_APP_MIN passed, up to PVP_MAX_APP
		// (the PVP's and the team battle's)
		private static int Tickets(int nApp, DateTime dtApp, out int nPeriods)
		{
			nPeriods = (int)((DateTime.Now - dtApp).TotalMinutes / PVP_APP_MIN);
			return Math.Min(PVP_MAX_APP, Math.Max(nApp, nApp + nPeriods));
		}

		// one ticket less; the time of the next one stays where it was unless the tickets were full
		private static void UseTicket(ref int nApp, ref DateTime dtApp)
		{
			int nPeriods;
			int nNow = Tickets(nApp, dtApp, out nPeriods);
			if (nNow >= PVP_MAX_APP)
				dtApp = DateTime.Now;
			else
				dtApp = dtApp.AddMinutes(nPeriods * PVP_APP_MIN);
			nApp = nNow - 1;
		}

		// the PVP account row as MakePvpAccountVO reads it (15 fields): area, pvpNo, score, win, lose, wins in a row,
		// ranking, tickets, their time, minutes a ticket, nickname, profile image, acntNo, ranking score, account exp
		private string[] PvpRow(Account acnt, int nAreaCd)
		{
			return new string[]
			{
				nAreaCd.ToString(), acnt.No.ToString(), acnt.PvpScore.ToString(), acnt.PvpWin.ToString(), acnt.PvpLose.ToString(),
				acnt.PvpSWin.ToString(), PvpRank(acnt).ToString(), acnt.PvpApp.ToString(),
				acnt.PvpAppDt.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture), PVP_APP_MIN.ToString(),
				acnt.Nick, acnt.ProfileImage, acnt.No.ToString(), acnt.PvpScore.ToString(), acnt.Exp.ToString(),
			};
		}

		// the opponent: the contender nearest in a score (PVP's or the team battle's), not the account itself (null: none)
		private Account Opponent(Account acnt, Func<Account, int> fnScore)
		{
			Account enemy = null;
			foreach (Account a in Contenders())
			{
				if (a != acnt && (enemy == null || Math.Abs(fnScore(a) - fnScore(acnt)) < Math.Abs(fnScore(enemy) - fnScore(acnt))))
					enemy = a;
			}
			return enemy;
		}

		#endregion

		#region Commands

		// rows: ret, area, server time, accounts in the ranking, PVP account row
		private void GetPvpInfo(Account acnt, XElement req, Rows rows)
		{
			int nAreaCd = Int(req, "acd");
			rows.Add(RET_OK).Add(nAreaCd).Add(Now()).Add(Contenders().Count).Add(PvpRow(acnt, nAreaCd));
		}

		// a match: takes a ticket (dia 1: a diamond instead) and finds the opponent.
		// rows: ret, dia, diamonds, server time, area, enemy acntNo (0: none, nothing more), account row,
		// PVP account row, enemy's PVP account row, enemy's heroes
		private void StartPvp(Account acnt, XElement req, Rows rows)
		{
			int nAreaCd = Int(req, "acd");
			int nUseDia = Int(req, "dia");
			int nPeriods;
			if (!FullDeck(acnt))
			{
				rows.Add(ERR_PVP).Add("the deck is not full");
				return;
			}
			if (nUseDia == 1 ? acnt.Diamond < 1 : Tickets(acnt.PvpApp, acnt.PvpAppDt, out nPeriods) < 1)
			{
				rows.Add(ERR_PVP_DIA).Add(nUseDia == 1 ? "not enough diamonds" : "no ticket");
				return;
			}
			Account enemy = Opponent(acnt, a => a.PvpScore);
			rows.Add(RET_OK).Add(nUseDia);
			if (enemy == null)
			{
				rows.Add(acnt.Diamond).Add(Now()).Add(nAreaCd).Add(0);
				return;
			}
			if (nUseDia == 1)
				acnt.Diamond--;
			else
				UseTicket(ref acnt.PvpApp, ref acnt.PvpAppDt);
			acnt.PvpEnemy = enemy.No;
			rows.Add(acnt.Diamond).Add(Now()).Add(nAreaCd).Add(enemy.No);
			rows.Add(acnt.Row());
			rows.Add(PvpRow(acnt, nAreaCd));
			rows.Add(PvpRow(enemy, nAreaCd));
			rows.List(TBtlHeroRows(enemy, PvpDeckOf(enemy)), false);
		}

		// the match's end: wyn Y won (score +20, summon points +10), else lost (score -10, summon points +2).
		// rows: ret, alarms, score change, summon points change, PVP account row, account row
		private void SavePvpResult(Account acnt, XElement req, Rows rows)
		{
			int nAreaCd = Int(req, "acd");
			long lnEnemy;
			long.TryParse((string)req.Attribute("eno") ?? "0", out lnEnemy);
			if (acnt.PvpEnemy == 0 || lnEnemy != acnt.PvpEnemy)
			{
				rows.Add(ERR_PVP).Add("no match with " + lnEnemy);
				return;
			}
			acnt.PvpEnemy = 0;
			bool bWin = (string)req.Attribute("wyn") == "Y";
			int nScore;
			int nSPt;
			if (bWin)
			{
				nScore = PVP_WIN_SCORE;
				nSPt = PVP_WIN_SPT;
				acnt.PvpWin++;
				acnt.PvpSWin++;
			}
			else
			{
				nScore = -Math.Min(PVP_LOSE_SCORE, acnt.PvpScore);
				nSPt = PVP_LOSE_SPT;
				acnt.PvpLose++;
				acnt.PvpSWin = 0;
			}
			acnt.PvpScore += nScore;
			acnt.SummonPoint += nSPt;
			rows.Add(RET_OK).Add(0).Add(nScore).Add(nSPt);
			rows.Add(PvpRow(acnt, nAreaCd));
			rows.Add(acnt.Row());
		}

		// rows: ret, slot, heroNo (the hero leaves any other slot it held)
		private void ChangePvpDeck(Account acnt, XElement req, Rows rows)
		{
			int nIdx = Int(req, "idx");
			int nHeroNo = Int(req, "hno");
			if (nIdx < 0 || nIdx > 2 || FindHero(acnt, nHeroNo) == null)
			{
				rows.Add(ERR_HERO).Add("no hero " + nHeroNo + " for slot " + nIdx);
				return;
			}
			int[] deck = PvpDeckOf(acnt);
			TakeOut(deck, nHeroNo);
			deck[nIdx] = nHeroNo;
			rows.Add(RET_OK).Add(nIdx).Add(nHeroNo);
		}

		// rows: ret, slot
		private void RemovePvpDeck(Account acnt, XElement req, Rows rows)
		{
			int nIdx = Int(req, "idx");
			if (nIdx < 0 || nIdx > 2)
			{
				rows.Add(ERR_HERO).Add("no slot " + nIdx);
				return;
			}
			PvpDeckOf(acnt)[nIdx] = 0;
			rows.Add(RET_OK).Add(nIdx);
		}

		// rows: ret, count, rank rows (area, pvpNo, acntNo, score, ranking, nickname, profile image, ranking score, exp)
		private void GetPvpRankingList(Account acnt, XElement req, Rows rows)
		{
			int nAreaCd = Int(req, "acd");
			List<string[]> list = new List<string[]>();
			foreach (Account a in Contenders())
			{
				if (list.Count == 100)
					break;
				list.Add(RankRow(nAreaCd.ToString(), a, a.PvpScore, PvpRank(a)));
			}
			rows.Add(RET_OK);
			rows.List(list, false);
		}

		// rows: ret, count, reward rows of the seed's [pvprewards]
		private void GetPvpRewardsList(Account acnt, XElement req, Rows rows)
		{
			rows.Add(RET_OK);
			rows.List(m_seed.Rows("pvprewards"), false);
		}

		#endregion
	}
}
