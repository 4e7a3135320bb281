// The stand-in of the game server: the commands of the area map and the dungeons.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml.Linq;

namespace AllStars.Server
{
	public partial class GameServer
	{
		partial void AddDungeonCommands(Dictionary<string, Handler> d)
		{
			d["GetRulerInfo"] = GetRulerInfo;
			d["GetRulerOfDungeon"] = GetRulerOfDungeon;
			d["GetDungeonStageList"] = GetDungeonStageList;
			d["SaveGameResult"] = SaveGameResult;
			d["SaveGameResult2"] = SaveGameResult;
			d["ReceiveRewardsItem2"] = ReceiveRewardsItem2;
			d["ReceiveRewardsItem"] = ReceiveRewardsItem;
			d["ContinuePlay"] = ContinuePlay;
			d["ReceiveAreaRewards"] = ReceiveAreaRewards;
			d["GetEventDungeonRankList"] = GetEventDungeonRankList;
		}

		// the diamonds a continue costs in each area, as CUIController.GetConintuePlayDiaAcount shows them
		// (area 6: 15 in its dungeons 5, 10 and 15); the other reward card's price
		private static readonly int[] s_arrContinueDia = { 0, 3, 4, 5, 7, 10, 12 };
		private const int ANOTHER_CARD_DIA = 10;
		// the exp booster (goods 35) in use: each hero's gain counts this many times, as CGameProxy's m_fIncExpr
		private const double EXP_BOOSTER = 1.3;

		// rows: ret, new posts, event dungeons open now (+empty), the area and dungeon the account rules (the last of the map; 0 0: none)
		private void GetRulerInfo(Account acnt, XElement req, Rows rows)
		{
			string[] ruled = m_seed.Rows("dungeons").FindLast(d => Ruler(int.Parse(d[0]), int.Parse(d[1])) == acnt);
			rows.Add(RET_OK);
			rows.Add(acnt.Posts.Count);
			rows.List(EventDungeonRows(), true);
			rows.Add(ruled == null ? "0" : ruled[0]);
			rows.Add(ruled == null ? "0" : ruled[1]);
		}

		// the ruler of a dungeon: of the accounts that cleared it, the one with the most exp (null: none)
		private Account Ruler(int nAreaCd, int nDgnCd)
		{
			Account ruler = null;
			foreach (Account a in m_byNo.Values)
			{
				if (a.Cleared.Contains(nAreaCd + "/" + nDgnCd) && (ruler == null || a.Exp > ruler.Exp))
					ruler = a;
			}
			return ruler;
		}

		// rows: ret, area, dungeon, ruler (no, nickname, play time, image, exp; no 0: none), mercenaries
		private void GetRulerOfDungeon(Account acnt, XElement req, Rows rows)
		{
			int nAreaCd = Int(req, "acd");
			int nDgnCd = Int(req, "dcd");
			Account ruler = Ruler(nAreaCd, nDgnCd);
			rows.Add(RET_OK).Add(nAreaCd).Add(nDgnCd);
			if (ruler == null)
				rows.Add(0, "", 0, "", 0);
			else
				rows.Add(ruler.No, ruler.Nick, ruler.Times[nAreaCd + "/" + nDgnCd], ruler.ProfileImage, ruler.Exp);
			rows.List(MercenaryRows(acnt), false);
		}

		private string[] Dungeon(int nAreaCd, int nDgnCd)
		{
			return m_seed.Rows("dungeons").Find(d => d[0] == nAreaCd.ToString() && d[1] == nDgnCd.ToString());
		}

		// rows of a seed section that belong to a dungeon (areaCd|dgnCd|...), without those two fields
		private List<string[]> DungeonRows(string sSection, int nAreaCd, int nDgnCd)
		{
			List<string[]> list = new List<string[]>();
			foreach (string[] r in m_seed.Rows(sSection))
			{
				if (r[0] == nAreaCd.ToString() && r[1] == nDgnCd.ToString())
					list.Add(r[2..]);
			}
			return list;
		}

		// a dungeon's stage monsters: stage, monster, 1, position (the stage only on a stage's first row)
		private List<string[]> StageMonsterRows(int nAreaCd, int nDgnCd)
		{
			List<string[]> list = new List<string[]>();
			string sStage = null;
			foreach (string[] m in DungeonRows("stagemonsters", nAreaCd, nDgnCd))
			{
				string[] pos = m[2..];
				list.Add(m[0] != sStage ? Concat(new string[] { m[0], m[1], "1" }, pos) : Concat(new string[] { m[1], "1" }, pos));
				sStage = m[0];
			}
			return list;
		}

		// entering a dungeon: takes the gold of the chosen boosters (picds "1:3", their order in [passives]) and
		// spends a wing (the platform's play point); without one, a diamond (the map's offer, refill 1).
		// rows: ret, area, dungeon, play no, refill (0: a wing), diamonds, account row, stages (+empty), obstacles (+empty),
		// monsters (+empty), traps (+empty), stage monsters (+empty; a stage's first row names the stage), drop items (+empty), mercenaries
		private void GetDungeonStageList(Account acnt, XElement req, Rows rows)
		{
			int nAreaCd = Int(req, "acd");
			int nDgnCd = Int(req, "dcd");
			List<string[]> stages = DungeonRows("stages", nAreaCd, nDgnCd);
			if (Dungeon(nAreaCd, nDgnCd) == null || stages.Count == 0)
			{
				rows.Add(ERR_UNKNOWN).Add("no dungeon " + nAreaCd + "-" + nDgnCd);
				return;
			}
			int nPrice = 0;
			foreach (string sIdx in ((string)req.Attribute("picds") ?? "").Split(':', StringSplitOptions.RemoveEmptyEntries))
			{
				int nIdx = int.Parse(sIdx) - 1;
				if (nIdx >= 0 && nIdx < m_seed.Rows("passives").Count)
					nPrice += int.Parse(m_seed.Rows("passives")[nIdx][7]);
			}
			if (acnt.Gold < nPrice)
			{
				rows.Add(ERR_MONEY).Add("not enough gold");
				return;
			}
			int nRefill = 0;
			if (!AddWings(acnt, -1))
			{
				if (acnt.Diamond < 1)
				{
					rows.Add(ERR_MONEY).Add("no wings");
					return;
				}
				acnt.Diamond--;
				nRefill = 1;
			}
			acnt.Gold -= nPrice;
			acnt.PlayNo = ++m_lnNextNo;
			acnt.PlayWon = false;
			acnt.PlayDgn = nAreaCd * 100 + nDgnCd;
			acnt.PlayAnother = false;
			acnt.PlayWingBack = false;
			rows.Add(RET_OK).Add(nAreaCd).Add(nDgnCd).Add(acnt.PlayNo).Add(nRefill).Add(acnt.Diamond).Add(acnt.Row());
			rows.List(stages, true);
			rows.List(None(), true);
			rows.List(MonsterRows(), true);
			rows.List(None(), true);
			rows.List(StageMonsterRows(nAreaCd, nDgnCd), true);
			rows.List(DungeonRows("drops", nAreaCd, nDgnCd), true);
			rows.List(MercenaryRows(acnt), false);
		}

		// the most gold and exp a dungeon's monsters give (a monster drops up to 10 gold, MonsterRow)
		private void DungeonSpoils(int nAreaCd, int nDgnCd, out int nGold, out int nExp, out int nMons)
		{
			nGold = 0;
			nExp = 0;
			nMons = 0;
			foreach (string[] m in DungeonRows("stagemonsters", nAreaCd, nDgnCd))
			{
				string[] mon = m_seed.Rows("monsters").Find(r => r[0] == m[1]);
				if (mon == null)
					continue;
				nGold += 10;
				nExp += int.Parse(mon[5]);
				nMons++;
			}
		}

		// a saved result (yn Y: won; a lost play returns its wing): adds the gold (gd) and jewels (itm, item 10000) the dungeon's monsters can give;
		// each hero's exp (hros "1:2:3", expr the exps gained in the play "e1:e2:e3") rises by the gain sent, at most the
		// monsters' exp, and its level with it; the largest gain goes to the account; a won dungeon is cleared and the next one opens.
		// rows: ret, alarms (0), gold ratio, the mercenary's account (used up; 0: none), last play (backquotes: area, dungeon, time,
		// gold, cleared, dead monsters, gained exps a:b:c, ruler, jewels, achievement, level up, guild gold, guild exp,
		// first clear, 0, 0, mission, account exp gained), first clear, account row, updated heroes (13 fields),
		// new heroes (+empty), inventory (+empty), area rewards. The monsters defeated (dcnt) count for the account;
		// a won play's time (ptm) is the dungeon's (and the event's, evt) best when shorter.
		private void SaveGameResult(Account acnt, XElement req, Rows rows)
		{
			int nAreaCd = Int(req, "acd");
			int nDgnCd = Int(req, "dcd");
			if (Dungeon(nAreaCd, nDgnCd) == null)
			{
				rows.Add(ERR_UNKNOWN).Add("no dungeon " + nAreaCd + "-" + nDgnCd);
				return;
			}
			bool bWin = (string)req.Attribute("yn") == "Y";
			string[] arrHero = ((string)req.Attribute("hros") ?? "").Split(':');
			string[] arrExp = ((string)req.Attribute("expr") ?? "").Split(':');
			int nMaxGold, nMaxExp, nMons;
			DungeonSpoils(nAreaCd, nDgnCd, out nMaxGold, out nMaxExp, out nMons);
			int nGold = Math.Clamp(Int(req, "gd"), 0, nMaxGold);
			int nJewel = Math.Clamp(Int(req, "itm"), 0, nMons);
			acnt.Gold += nGold;
			acnt.Kills += Math.Clamp(Int(req, "dcnt"), 0, nMons);
			if (nJewel > 0)
				acnt.AddItem(ITEM_JEWEL, nJewel);
			List<string[]> updated = new List<string[]>();
			string[] gains = { "0", "0", "0" };
			int nTopGain = 0;
			double dBoost = UseGoodsRows(acnt).Exists(u => u[0] == "35") ? EXP_BOOSTER : 1;
			for (int i = 0; i < arrHero.Length && i < arrExp.Length && bWin; i++)
			{
				int nGain;
				string[] hero = acnt.Heroes.Find(h => h[0] == arrHero[i]);
				if (hero == null || !int.TryParse(arrExp[i], out nGain))
					continue;
				int nOld = int.Parse(hero[5]);
				int nNew = nOld + (int)(Math.Clamp(nGain, 0, nMaxExp) * dBoost);
				if (i < gains.Length)
					gains[i] = (nNew - nOld).ToString();
				nTopGain = Math.Max(nTopGain, nNew - nOld);
				hero[5] = nNew.ToString();
				hero[4] = Level("levels", nNew).ToString();
				string[] row = HeroRowOf(acnt, hero);
				Array.Resize(ref row, 13);
				updated.Add(row);
			}
			string sDungeon = nAreaCd + "/" + nDgnCd;
			bool bFirst = bWin && !acnt.Cleared.Contains(sDungeon);
			int nOldLvl = AccountLevel(acnt.Exp);
			if (bWin)
			{
				acnt.Exp += nTopGain;
				acnt.Cleared.Add(sDungeon);
				acnt.CurArea = Math.Max(acnt.CurArea, nAreaCd * 100 + nDgnCd);
				acnt.PlayWon = Int(req, "pno") == 0 || Int(req, "pno") == acnt.PlayNo;
				double dTime;
				double.TryParse((string)req.Attribute("ptm") ?? "0", NumberStyles.Any, CultureInfo.InvariantCulture, out dTime);
				acnt.Times[sDungeon] = Math.Min(dTime, acnt.Times.GetValueOrDefault(sDungeon, dTime));
				if (Int(req, "evt") > 0)
					acnt.EventTimes[Int(req, "evt")] = Math.Min(dTime, acnt.EventTimes.GetValueOrDefault(Int(req, "evt"), dTime));
			}
			else if (Int(req, "pno") == acnt.PlayNo && !acnt.PlayWingBack)
			{
				// a lost play: its wing is returned ("返却ウィング") once; the play may still go on (ContinuePlay)
				AddWings(acnt, 1);
				acnt.PlayWingBack = true;
			}
			string sLvlUp = AccountLevel(acnt.Exp) > nOldLvl ? "Y" : "N";
			string sTime = ((string)req.Attribute("ptm") ?? "0").Split('.')[0];
			string sLastPlay = string.Join("`", new string[]
			{
				nAreaCd.ToString(), nDgnCd.ToString(), sTime, nGold.ToString(), bWin ? "Y" : "N",
				Int(req, "dcnt").ToString(), string.Join(":", gains), "N", nJewel.ToString(), "N",
				sLvlUp, "0", "0", bFirst ? "Y" : "N", "0", "0", "0", (bWin ? nTopGain : 0).ToString(),
			});
			rows.Add(RET_OK).Add(0).Add(100).Add(UseMercenary(acnt, req)).Add(sLastPlay).Add(bFirst ? "Y" : "N").Add(acnt.Row());
			rows.List(updated, false);
			rows.List(None(), true);
			rows.List(ItemRows(acnt), true);
			rows.List(AreaRewardRows(acnt), false);
		}

		// the reward of a won play (pno) chosen on the reward card (sno: 0 the set reward, 1 the random one):
		// the dungeon's first drop of that selection, once. rows: ret, over (0), account row, inventory
		private void ReceiveRewardsItem2(Account acnt, XElement req, Rows rows)
		{
			if (!acnt.PlayWon || Int(req, "pno") != acnt.PlayNo)
			{
				rows.Add(ERR_UNKNOWN).Add("no reward for play " + Int(req, "pno"));
				return;
			}
			acnt.PlayWon = false;
			acnt.PlayAnother = true;
			string sSel = Int(req, "sno").ToString();
			string[] drop = DungeonRows("drops", Int(req, "acd"), Int(req, "dcd")).Find(r => r[2] == sSel);
			if (drop != null)
				Drop(acnt, int.Parse(drop[0]), int.Parse(drop[1]));
			rows.Add(RET_OK).Add(0).Add(acnt.Row());
			rows.List(ItemRows(acnt), false);
		}

		// a reward card's drop: gold (item 0) or a count of an item
		private static void Drop(Account acnt, int nItemCd, int nCnt)
		{
			if (nItemCd == 0)
				acnt.Gold += nCnt;
			else if (nCnt > 0)
				acnt.AddItem(nItemCd, nCnt);
		}

		// the other reward card of the won play (icd, cnt: one of its dungeon's drops), once, for 10 diamonds.
		// rows: ret, over (0), account row, inventory
		private void ReceiveRewardsItem(Account acnt, XElement req, Rows rows)
		{
			int nItemCd = Int(req, "icd");
			int nCnt = Int(req, "cnt");
			if (!acnt.PlayAnother || DungeonRows("drops", acnt.PlayDgn / 100, acnt.PlayDgn % 100).Find(r => r[0] == nItemCd.ToString() && r[1] == nCnt.ToString()) == null)
			{
				rows.Add(ERR_UNKNOWN).Add("no other card " + nItemCd + ":" + nCnt);
				return;
			}
			if (acnt.Diamond < ANOTHER_CARD_DIA)
			{
				rows.Add(ERR_MONEY).Add("not enough diamonds");
				return;
			}
			acnt.PlayAnother = false;
			acnt.Diamond -= ANOTHER_CARD_DIA;
			Drop(acnt, nItemCd, nCnt);
			rows.Add(RET_OK).Add(0).Add(acnt.Row());
			rows.List(ItemRows(acnt), false);
		}

		// the play under way goes on after a failure, for the diamonds of its area. rows: ret, play no, diamonds, account row
		private void ContinuePlay(Account acnt, XElement req, Rows rows)
		{
			int nAreaCd = acnt.PlayDgn / 100;
			int nDgnCd = acnt.PlayDgn % 100;
			int nDia = nAreaCd < s_arrContinueDia.Length ? s_arrContinueDia[nAreaCd] : 0;
			if (nAreaCd == 6 && nDgnCd % 5 == 0)
				nDia = 15;
			if (acnt.PlayNo == 0)
			{
				rows.Add(ERR_UNKNOWN).Add("no play under way");
				return;
			}
			if (acnt.Diamond < nDia)
			{
				rows.Add(ERR_MONEY).Add("not enough diamonds");
				return;
			}
			acnt.Diamond -= nDia;
			rows.Add(RET_OK).Add(acnt.PlayNo).Add(acnt.Diamond).Add(acnt.Row());
		}

		// the areas whose every dungeon the account cleared (the map opens them one after another: up to the last cleared,
		// CurArea): areaCd, received (Y/N)
		private List<string[]> AreaRewardRows(Account acnt)
		{
			List<string[]> list = new List<string[]>();
			foreach (string[] a in m_seed.Rows("areas"))
			{
				int nAreaCd = int.Parse(a[0]);
				if (m_seed.Rows("dungeons").TrueForAll(d => d[0] != a[0] || acnt.CurArea >= nAreaCd * 100 + int.Parse(d[1])))
					list.Add(new string[] { a[0], acnt.AreaRewards.Contains(nAreaCd) ? "Y" : "N" });
			}
			return list;
		}

		// acd: a cleared area's reward, once: the card of a hero of the area's character (charcNo), sent to the post box.
		// rows: ret, area rewards (no empty row)
		private void ReceiveAreaRewards(Account acnt, XElement req, Rows rows)
		{
			int nAreaCd = Int(req, "acd");
			string[] area = m_seed.Rows("areas").Find(a => a[0] == nAreaCd.ToString());
			string[] reward = AreaRewardRows(acnt).Find(r => r[0] == nAreaCd.ToString());
			if (area == null || reward == null || reward[1] == "Y")
			{
				rows.Add(ERR_UNKNOWN).Add("no area reward " + nAreaCd);
				return;
			}
			acnt.AreaRewards.Add(nAreaCd);
			string[] charc = BookCharacters().Find(c => c[2] == area[2]);
			SendPost(acnt, "運営", (ITEM_CARD + int.Parse(area[2])).ToString(), "1", "エリアクリア報酬", charc == null ? "" : charc[1]);
			rows.Add(RET_OK);
			rows.List(AreaRewardRows(acnt), false);
		}

		// ecd: an event dungeon's ranking by the accounts' best times (and the seed's [eventrecords]), page pg of 10.
		// rows: ret, the account's time (0: none), participants, ranks (acntNo, time, nickname, image, level)
		private void GetEventDungeonRankList(Account acnt, XElement req, Rows rows)
		{
			int nEvtCd = Int(req, "ecd");
			List<string[]> list = new List<string[]>();
			foreach (string[] r in m_seed.Rows("eventrecords"))
			{
				if (r[0] == nEvtCd.ToString())
					list.Add(r[1..]);
			}
			foreach (Account a in m_byNo.Values)
			{
				if (a.EventTimes.ContainsKey(nEvtCd))
					list.Add(new string[] { a.No.ToString(), a.EventTimes[nEvtCd].ToString(CultureInfo.InvariantCulture), a.Nick, a.ProfileImage, AccountLevel(a.Exp).ToString() });
			}
			list.Sort((x, y) => double.Parse(x[1], CultureInfo.InvariantCulture).CompareTo(double.Parse(y[1], CultureInfo.InvariantCulture)));
			int nFirst = Math.Max(0, Int(req, "pg") - 1) * 10;
			rows.Add(RET_OK).Add(acnt.EventTimes.GetValueOrDefault(nEvtCd, 0)).Add(list.Count);
			rows.List(list.GetRange(Math.Min(nFirst, list.Count), Math.Clamp(list.Count - nFirst, 0, 10)), false);
		}
	}
}
