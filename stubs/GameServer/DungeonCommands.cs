// The stand-in of the game server: the commands of the area map and the dungeons.
using System;
using System.Collections.Generic;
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
		}

		// rows: ret, new posts, event dungeons open now (+empty), the area and dungeon the account rules (0 0: none)
		private void GetRulerInfo(Account acnt, XElement req, Rows rows)
		{
			rows.Add(RET_OK);
			rows.Add(acnt.Posts.Count);
			rows.List(EventDungeonRows(), true);
			rows.Add(0);
			rows.Add(0);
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
				rows.Add(ruler.No, ruler.Nick, 0, ruler.ProfileImage, ruler.Exp);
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

		// entering a dungeon: takes the gold of the chosen boosters (picds "1:3", their order in [passives]).
		// rows: ret, area, dungeon, play no, refill (0), diamonds, account row, stages (+empty), obstacles (+empty),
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
			acnt.Gold -= nPrice;
			acnt.PlayNo = ++m_lnNextNo;
			acnt.PlayWon = false;
			List<string[]> stageMons = new List<string[]>();
			string sStage = null;
			foreach (string[] m in DungeonRows("stagemonsters", nAreaCd, nDgnCd))
			{
				string[] pos = m[2..];
				stageMons.Add(m[0] != sStage ? Concat(new string[] { m[0], m[1], "1" }, pos) : Concat(new string[] { m[1], "1" }, pos));
				sStage = m[0];
			}
			rows.Add(RET_OK).Add(nAreaCd).Add(nDgnCd).Add(acnt.PlayNo).Add(0).Add(acnt.Diamond).Add(acnt.Row());
			rows.List(stages, true);
			rows.List(None(), true);
			rows.List(MonsterRows(), true);
			rows.List(None(), true);
			rows.List(stageMons, true);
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

		// a saved result (yn Y: won): adds the gold (gd) and jewels (itm, item 10000) the dungeon's monsters can give;
		// each hero's exp (hros "1:2:3", expr the exps gained in the play "e1:e2:e3") rises by the gain sent, at most the
		// monsters' exp, and its level with it; the largest gain goes to the account; a won dungeon is cleared and the next one opens.
		// rows: ret, alarms (0), gold ratio, the mercenary's account (used up; 0: none), last play (backquotes: area, dungeon, time,
		// gold, cleared, dead monsters, gained exps a:b:c, ruler, jewels, achievement, level up, guild gold, guild exp,
		// first clear, 0, 0, mission, account exp gained), first clear, account row, updated heroes (13 fields),
		// new heroes (+empty), inventory (+empty), area rewards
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
			if (nJewel > 0)
				acnt.Items[10000] = (acnt.Items.ContainsKey(10000) ? acnt.Items[10000] : 0) + nJewel;
			List<string[]> updated = new List<string[]>();
			string[] gains = { "0", "0", "0" };
			int nTopGain = 0;
			for (int i = 0; i < arrHero.Length && i < arrExp.Length && bWin; i++)
			{
				int nGain;
				string[] hero = acnt.Heroes.Find(h => h[0] == arrHero[i]);
				if (hero == null || !int.TryParse(arrExp[i], out nGain))
					continue;
				int nOld = int.Parse(hero[5]);
				int nNew = nOld + Math.Clamp(nGain, 0, nMaxExp);
				if (i < gains.Length)
					gains[i] = (nNew - nOld).ToString();
				nTopGain = Math.Max(nTopGain, nNew - nOld);
				hero[5] = nNew.ToString();
				hero[4] = Level(nNew).ToString();
				string[] row = HeroRow(hero, acnt.Heroes.IndexOf(hero));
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
			rows.List(None(), false);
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
			string sSel = Int(req, "sno").ToString();
			string[] drop = DungeonRows("drops", Int(req, "acd"), Int(req, "dcd")).Find(r => r[2] == sSel);
			if (drop != null)
			{
				int nItemCd = int.Parse(drop[0]);
				int nCnt = int.Parse(drop[1]);
				if (nItemCd == 0)
					acnt.Gold += nCnt;
				else if (nCnt > 0)
					acnt.Items[nItemCd] = (acnt.Items.ContainsKey(nItemCd) ? acnt.Items[nItemCd] : 0) + nCnt;
			}
			rows.Add(RET_OK).Add(0).Add(acnt.Row());
			rows.List(ItemRows(acnt), false);
		}
	}
}
