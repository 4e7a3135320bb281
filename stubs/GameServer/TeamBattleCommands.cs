// The stand-in of the game server: the commands of the team battle (three heroes against three). The enemy
// teams are those of PVP's contenders (the seed's rivals and the accounts with a full deck).
using System;
using System.Collections.Generic;
using System.Xml.Linq;

namespace AllStars.Server
{
	public partial class GameServer
	{
		public const string ERR_TBTL_APP = "-21";		// StartTeamBtl: no ticket (the client starts again with a diamond)
		public const string ERR_TBTL_DIA = "-3";		// not enough diamonds
		public const string ERR_TBTL_ENEMY = "-2";		// no one to fight

		private long m_lnTBtlLog;

		partial void AddTeamBattleCommands(Dictionary<string, Handler> d)
		{
			d["AddTeamBtlInfo"] = AddTeamBtlInfo;
			d["StartTeamBtl"] = StartTeamBtl;
			d["SaveTeamBtl"] = SaveTeamBtl;
			d["RenounceTeamBtl"] = RenounceTeamBtl;
		}

		#region State

		// the deck's heroNos (0: empty); at first the PVP deck's
		private static int[] TBtlDeckOf(Account acnt)
		{
			if (acnt.TBtlDeck == null)
				acnt.TBtlDeck = (int[])PvpDeckOf(acnt).Clone();
			return acnt.TBtlDeck;
		}

		// the deck rows: slot, heroNo (-1: empty)
		private static List<string[]> TBtlDeckRows(Account acnt)
		{
			List<string[]> list = new List<string[]>();
			int[] deck = TBtlDeckOf(acnt);
			for (int i = 0; i < deck.Length; i++)
			{
				bool bHero = deck[i] > 0 && FindHero(acnt, deck[i]) != null;
				list.Add(new string[] { i.ToString(), bHero ? deck[i].ToString() : "-1" });
			}
			return list;
		}

		// a team's hero rows (StartPvp's enemy's too): 39 hero and character fields, heroNo, slot, 25 skill fields
		private List<string[]> TBtlHeroRows(Account acnt, int[] deck)
		{
			List<string[]> list = new List<string[]>();
			for (int i = 0; i < deck.Length; i++)
				list.Add(SlotHeroRow(FindHero(acnt, deck[i]), i, deck[i].ToString(), i.ToString()));
			return list;
		}

		// a side's row as DisplayPvpDeck reads it: score, nickname, profile image, level
		private string[] TBtlSideRow(Account acnt)
		{
			return new string[] { acnt.TBtlScore.ToString(), acnt.Nick, acnt.ProfileImage, AccountLevel(acnt.Exp).ToString() };
		}

		#endregion

		#region Commands

		// rows: ret, 3 deck rows, the tickets now and the time their next one counts from, then the team skills
		// (the deck heroes' skills: code, name)
		private void AddTeamBtlInfo(Account acnt, XElement req, Rows rows)
		{
			rows.Add(RET_OK);
			List<string[]> deck = TBtlDeckRows(acnt);
			foreach (string[] d in deck)
				rows.Add(d);
			int nPeriods;
			int nApp = Tickets(acnt.TBtlApp, acnt.TBtlAppDt, out nPeriods);
			rows.Add(nApp.ToString(), acnt.TBtlAppDt.AddMinutes(nPeriods * PVP_APP_MIN).ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture));
			foreach (string[] d in deck)
			{
				string[] hero = acnt.Heroes.Find(h => h[0] == d[1]);
				string[] skill = hero == null ? null : m_seed.Rows("skills").Find(k => k[0] == hero[9]);
				if (skill != null)
					rows.Add(skill[0], skill[1]);
			}
		}

		// a battle: takes a ticket (usedia Y: a diamond instead; the tickets as PVP's), the enemy is the contender nearest in score.
		// rows: ret, my side, enemy side, my heroes, enemy heroes, log no, enemy acntNo, diamonds
		private void StartTeamBtl(Account acnt, XElement req, Rows rows)
		{
			bool bDia = (string)req.Attribute("usedia") == "Y";
			int[] deck = TBtlDeckOf(acnt);
			foreach (string[] d in TBtlDeckRows(acnt))
			{
				if (d[1] == "-1")
				{
					rows.Add(ERR_PVP).Add("the deck is not full");
					return;
				}
			}
			int nPeriods;
			if (bDia ? acnt.Diamond < 1 : Tickets(acnt.TBtlApp, acnt.TBtlAppDt, out nPeriods) < 1)
			{
				rows.Add(bDia ? ERR_TBTL_DIA : ERR_TBTL_APP).Add(bDia ? "not enough diamonds" : "no ticket");
				return;
			}
			Account enemy = Opponent(acnt, a => a.TBtlScore);
			if (enemy == null)
			{
				rows.Add(ERR_TBTL_ENEMY).Add("no enemy");
				return;
			}
			if (bDia)
				acnt.Diamond--;
			else
				UseTicket(ref acnt.TBtlApp, ref acnt.TBtlAppDt);
			acnt.TBtlLog = ++m_lnTBtlLog;
			acnt.TBtlEnemy = enemy.No;
			rows.Add(RET_OK).Add(TBtlSideRow(acnt)).Add(TBtlSideRow(enemy));
			rows.List(TBtlHeroRows(acnt, deck), false);
			rows.List(TBtlHeroRows(enemy, PvpDeckOf(enemy)), false);
			rows.Add(acnt.TBtlLog).Add(enemy.No).Add(acnt.Diamond);
		}

		// the battle's end: suc Y won (score +20, summon points +10), else lost (score -10, summon points +2).
		// rows: ret, summon points change, score change, wins in a row
		private void SaveTeamBtl(Account acnt, XElement req, Rows rows)
		{
			long lnLog;
			long lnEnemy;
			long.TryParse((string)req.Attribute("lno") ?? "0", out lnLog);
			long.TryParse((string)req.Attribute("enmyno") ?? "0", out lnEnemy);
			if (acnt.TBtlLog == 0 || lnLog != acnt.TBtlLog || lnEnemy != acnt.TBtlEnemy)
			{
				rows.Add(ERR_PVP).Add("no battle " + lnLog + " with " + lnEnemy);
				return;
			}
			acnt.TBtlLog = 0;
			acnt.TBtlEnemy = 0;
			int nScore;
			int nSPt;
			if ((string)req.Attribute("suc") == "Y")
			{
				nScore = PVP_WIN_SCORE;
				nSPt = PVP_WIN_SPT;
				acnt.TBtlSWin++;
			}
			else
			{
				nScore = -Math.Min(PVP_LOSE_SCORE, acnt.TBtlScore);
				nSPt = PVP_LOSE_SPT;
				acnt.TBtlSWin = 0;
			}
			acnt.TBtlScore += nScore;
			acnt.SummonPoint += nSPt;
			rows.Add(RET_OK).Add(nSPt).Add(nScore).Add(acnt.TBtlSWin);
		}

		// gives the battle up (a loss). rows: ret
		private void RenounceTeamBtl(Account acnt, XElement req, Rows rows)
		{
			long lnLog;
			long.TryParse((string)req.Attribute("lno") ?? "0", out lnLog);
			if (acnt.TBtlLog == 0 || lnLog != acnt.TBtlLog)
			{
				rows.Add(ERR_PVP).Add("no battle " + lnLog);
				return;
			}
			acnt.TBtlLog = 0;
			acnt.TBtlEnemy = 0;
			acnt.TBtlScore -= Math.Min(PVP_LOSE_SCORE, acnt.TBtlScore);
			acnt.TBtlSWin = 0;
			rows.Add(RET_OK);
		}

		#endregion
	}
}
