// The stand-in of the game server: the team battle's deck, ranking and rewards (the PVP ranking and rewards
// are PvpCommands' GetPvpRankingList and GetPvpRewardsList).
using System;
using System.Collections.Generic;
using System.Xml.Linq;

namespace AllStars.Server
{
	public partial class GameServer
	{
		private const int TBTL_RANK_MAX = 50;

		partial void AddRankingCommands(Dictionary<string, Handler> d)
		{
			d["UpdTeamBtlDeck"] = UpdTeamBtlDeck;
			d["DelTeamBtlDeck"] = DelTeamBtlDeck;
			d["GetTeamBtlRank50"] = GetTeamBtlRank50;
			d["GetTeamBtlRewardsList"] = GetTeamBtlRewardsList;
		}

		#region State

		// the accounts with a full team battle deck (the seed's rivals too), the best score first
		private List<Account> TBtlContenders()
		{
			return Ranked(a => TBtlDeckRows(a).TrueForAll(d => d[1] != "-1"), a => a.TBtlScore);
		}

		#endregion

		#region Commands

		// a hero into a slot (it leaves any other slot it held). rows: ret, count, 3 deck rows (slot, heroNo, -1: empty)
		private void UpdTeamBtlDeck(Account acnt, XElement req, Rows rows)
		{
			int nSlot = Int(req, "sno");
			int nHeroNo = Int(req, "hno");
			if (nSlot < 0 || nSlot > 2 || FindHero(acnt, nHeroNo) == null)
			{
				rows.Add(ERR_HERO).Add("no hero " + nHeroNo + " for slot " + nSlot);
				return;
			}
			int[] deck = TBtlDeckOf(acnt);
			TakeOut(deck, nHeroNo);
			deck[nSlot] = nHeroNo;
			rows.Add(RET_OK);
			rows.List(TBtlDeckRows(acnt), false);
		}

		// the hero out of its slot. rows: as UpdTeamBtlDeck
		private void DelTeamBtlDeck(Account acnt, XElement req, Rows rows)
		{
			int nSlot = Int(req, "sno");
			int nHeroNo = Int(req, "hno");
			int[] deck = TBtlDeckOf(acnt);
			if (nSlot < 0 || nSlot > 2 || deck[nSlot] != nHeroNo)
			{
				rows.Add(ERR_HERO).Add("no hero " + nHeroNo + " in slot " + nSlot);
				return;
			}
			deck[nSlot] = 0;
			rows.Add(RET_OK);
			rows.List(TBtlDeckRows(acnt), false);
		}

		// rows: ret, the account's rank (0: none), count, rank rows of the best 50
		// (area, no, acntNo, score, ranking, nickname, profile image, ranking score, exp)
		private void GetTeamBtlRank50(Account acnt, XElement req, Rows rows)
		{
			List<Account> contenders = TBtlContenders();
			List<string[]> list = new List<string[]>();
			foreach (Account a in contenders)
			{
				if (list.Count == TBTL_RANK_MAX)
					break;
				list.Add(RankRow("0", a, a.TBtlScore, Rank(contenders, a, x => x.TBtlScore)));
			}
			rows.Add(RET_OK).Add(Rank(contenders, acnt, x => x.TBtlScore));
			rows.List(list, false);
		}

		// rows: ret, then the reward rows of the seed's [tbtlrewards] (no count)
		private void GetTeamBtlRewardsList(Account acnt, XElement req, Rows rows)
		{
			rows.Add(RET_OK);
			foreach (string[] r in m_seed.Rows("tbtlrewards"))
				rows.Add(r);
		}

		#endregion
	}
}
