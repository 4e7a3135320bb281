// The stand-in of the game server: the free battle (the field): its info, entering it, its scene and its saved result.
using System;
using System.Collections.Generic;
using System.Xml.Linq;

namespace AllStars.Server
{
	public partial class GameServer
	{
		// a field's ticket (the client takes one at GetSceneInfo)
		private const int FREE_TICKET = 10200;

		partial void AddFreeBattleCommands(Dictionary<string, Handler> d)
		{
			d["GetFreeBattleInfo"] = GetFreeBattleInfo;
			d["EnterFreeBattle"] = EnterFreeBattle;
			d["GetSceneInfo"] = GetSceneInfo;
			d["SaveFreePlay"] = SaveFreePlay;
		}

		// seed [freescenes] row of a scene no ((area - 1) * 3 + difficulty)
		private string[] FreeScene(int nScnNo)
		{
			return m_seed.Rows("freescenes").Find(s => s[0] == nScnNo.ToString());
		}

		// the 14 fields that CGameProxy.MakeSceneVO reads
		private static string[] FreeSceneRow(string[] s)
		{
			return s[..14];
		}

		// rows: ret, difficulty, scene, inventory (+empty), mercenaries (none)
		private void GetFreeBattleInfo(Account acnt, XElement req, Rows rows)
		{
			int nAreaCd = Int(req, "acd");
			string[] scene = FreeScene((nAreaCd - 1) * 3 + acnt.FreeDiff);
			if (scene == null)
			{
				rows.Add(ERR_UNKNOWN).Add("no field in area " + nAreaCd);
				return;
			}
			rows.Add(RET_OK).Add(acnt.FreeDiff).Add(FreeSceneRow(scene));
			rows.List(ItemRows(acnt), true);
			rows.List(None(), false);
		}

		// entering a field needs a ticket; the scene entered is the one GetSceneInfo then plays. rows: ret, area, difficulty
		private void EnterFreeBattle(Account acnt, XElement req, Rows rows)
		{
			int nAreaCd = Int(req, "acd");
			int nDiff = Int(req, "dff");
			int nTckts;
			acnt.Items.TryGetValue(FREE_TICKET, out nTckts);
			if (nDiff < 1 || nDiff > 3 || FreeScene((nAreaCd - 1) * 3 + nDiff) == null)
			{
				rows.Add(ERR_UNKNOWN).Add("no field " + nAreaCd + "-" + nDiff);
				return;
			}
			if (nTckts <= 0)
			{
				rows.Add(ERR_GOODS).Add("no ticket");
				return;
			}
			acnt.FreeDiff = nDiff;
			acnt.FreeScene = (nAreaCd - 1) * 3 + nDiff;
			rows.Add(RET_OK).Add(nAreaCd).Add(nDiff);
		}

		// the field's start: takes a ticket and the gold of the boosters (itms: itemCds of [freeitems], ':' between).
		// rows: ret, play no, mission items (itemCd:count, backquotes), plays, account row, scene, sectors, monsters
		// (monster row + select index (of 10000) + sector no; no empty row after a zero count)
		private void GetSceneInfo(Account acnt, XElement req, Rows rows)
		{
			// the client sends the scene of its last info; the one entered is the account's
			int nScnNo = acnt.FreeScene > 0 ? acnt.FreeScene : Int(req, "sno");
			string[] scene = FreeScene(nScnNo);
			int nTckts;
			acnt.Items.TryGetValue(FREE_TICKET, out nTckts);
			if (scene == null || nTckts <= 0)
			{
				rows.Add(ERR_UNKNOWN).Add("no field " + nScnNo + " or no ticket");
				return;
			}
			int nPrice = 0;
			foreach (string sCd in ((string)req.Attribute("itms") ?? "").Split(':', StringSplitOptions.RemoveEmptyEntries))
			{
				string[] p = m_seed.Rows("freeitems").Find(r => r[1] == sCd);
				if (p != null)
					nPrice += int.Parse(p[7]);
			}
			if (acnt.Gold < nPrice)
			{
				rows.Add(ERR_MONEY).Add("not enough gold");
				return;
			}
			acnt.Gold -= nPrice;
			acnt.Items[FREE_TICKET] = nTckts - 1;
			acnt.FreeScene = nScnNo;
			acnt.FreeNo = ++m_lnNextNo;
			acnt.FreePlays++;
			List<string[]> sectors = new List<string[]>();
			List<string[]> mons = new List<string[]>();
			foreach (string[] s in m_seed.Rows("freesectors"))
			{
				if (s[0] == nScnNo.ToString())
					sectors.Add(s);
			}
			foreach (string[] fm in m_seed.Rows("freemonsters"))
			{
				string[] m = m_seed.Rows("monsters").Find(r => r[0] == fm[2]);
				if (fm[0] == nScnNo.ToString() && m != null)
					mons.Add(Concat(MonsterRow(m), new string[] { fm[3], fm[1] }));
			}
			rows.Add(RET_OK).Add(acnt.FreeNo).Add(scene[14]).Add(acnt.FreePlays).Add(acnt.Row()).Add(FreeSceneRow(scene));
			rows.List(sectors, false);
			rows.List(mons, false);
		}

		// a saved result (suc Y: won): adds the gold (gd) and jewels (mg, item 10000) of the monsters defeated (mcnt; at most
		// 10 gold each, and the jewels that the field's mission items give them in turn), the boss key (gcd) and, when won,
		// the field's clear gold.
		// rows: ret, alarms (0), won, key, gold, jewels, box item (0 gold), its count, account row, inventory,
		// new heroes (only when the key and box item are the same: none)
		private void SaveFreePlay(Account acnt, XElement req, Rows rows)
		{
			if (acnt.FreeNo == 0 || long.Parse((string)req.Attribute("fno") ?? "0") != acnt.FreeNo)
			{
				rows.Add(ERR_UNKNOWN).Add("no free play under way");
				return;
			}
			string[] scene = FreeScene(acnt.FreeScene);
			bool bWon = (string)req.Attribute("suc") == "Y";
			int nMons = Math.Max(0, Int(req, "mcnt"));
			int nGold = Math.Clamp(Int(req, "gd"), 0, nMons * 10);
			int nMissionJewels = 0;
			string[] missionItems = scene[14].Split('`');
			for (int i = 0; i < nMons && i < missionItems.Length; i++)
			{
				string[] item = missionItems[i].Split(':');
				if (int.Parse(item[0]) == ITEM_JEWEL)
					nMissionJewels += int.Parse(item[1]);
			}
			int nJewels = Math.Clamp(Int(req, "mg"), 0, nMissionJewels);
			int nKey = Int(req, "gcd");
			int nBonus = bWon ? int.Parse(scene[15]) : 0;
			acnt.FreeNo = 0;
			acnt.Gold += nGold + nBonus;
			if (nJewels > 0)
				acnt.AddItem(ITEM_JEWEL, nJewels);
			if (nKey > 0)
				acnt.AddItem(nKey, 1);
			rows.Add(RET_OK).Add(0).Add(bWon ? "Y" : "N").Add(nKey).Add(nGold).Add(nJewels).Add(0).Add(nBonus);
			rows.Add(acnt.Row());
			rows.List(ItemRows(acnt), false);
			if (nKey == 0)
				rows.List(None(), false);
		}
	}
}
