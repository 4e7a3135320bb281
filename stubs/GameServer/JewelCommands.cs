// The stand-in of the game server: a hero's jewels and equipment on the team screen. A hero seed row
// carries its magic stones at [12] (red), [13] (green) and [14] (yellow) once one is set (HeroRow sends
// the green and the yellow at its [10] and [11]); the heroes' equipment is kept per account.
// Magic stones are made by MakeStone (GrowthCommands.cs).
using System;
using System.Collections.Generic;
using System.Xml.Linq;

namespace AllStars.Server
{
	public partial class GameServer
	{
		// the equipment of each account's heroes: heroNo|catCd|eqmtCd|lgdCd|value|lgdValue|name|grade|lgdName
		private readonly Dictionary<long, List<string[]>> m_equipment = new Dictionary<long, List<string[]>>();

		partial void AddJewelCommands(Dictionary<string, Handler> d)
		{
			d["EquipJewel"] = EquipJewel;
			d["SellJewel"] = SellJewel;
			d["SelectEquipment"] = SelectEquipment;
			d["SelectEquipment2"] = SelectEquipment2;
		}

		// a veteran's jewels (seed [veteranjewels]: userId|the last dungeon cleared, area*100+dungeon|items itemCd:count, backquotes between)
		private void VeteranJewels(Account acnt)
		{
			foreach (string[] v in m_seed.Rows("veteranjewels"))
			{
				if (v[0] != acnt.UserId)
					continue;
				acnt.CurArea = int.Parse(v[1]);
				foreach (string sItem in v[2].Split('`', StringSplitOptions.RemoveEmptyEntries))
				{
					string[] item = sItem.Split(':');
					acnt.Items[int.Parse(item[0])] = int.Parse(item[1]);
				}
			}
		}

		#region Stones

		// the stone in a hero's slot (0 red, 1 green, 2 yellow); "0" for none
		private static string Stone(string[] h, int nSlot)
		{
			return h.Length > 12 + nSlot ? h[12 + nSlot] : "0";
		}

		// a stone 100XY: X the colour (1 red, 2 green, 3 yellow), Y the grade (1..3); 0 when it is none
		private static int StoneColour(int nItem)
		{
			int nColour = (nItem - ITEM_JEWEL) / 10;
			int nGrade = nItem % 10;
			return nItem > ITEM_JEWEL && nColour >= 1 && nColour <= 3 && nGrade >= 1 && nGrade <= 3 ? nColour : 0;
		}

		// hno gets the stone icd in its colour's slot (one taken from the inventory; a stone there before is replaced).
		// rows: ret, icd, hero row
		private void EquipJewel(Account acnt, XElement req, Rows rows)
		{
			string[] hero = FindHero(acnt, Int(req, "hno"));
			int nItem = Int(req, "icd");
			int nColour = StoneColour(nItem);
			int nHave;
			acnt.Items.TryGetValue(nItem, out nHave);
			if (hero == null || nColour == 0 || nHave == 0)
			{
				rows.Add(ERR_GOODS).Add("no stone " + nItem + " for hero " + Int(req, "hno"));
				return;
			}
			acnt.Items[nItem] = nHave - 1;
			string[] grown = Grown(acnt, hero, 15);
			grown[11 + nColour] = nItem.ToString();
			rows.Add(RET_OK).Add(nItem).Add(HeroRowOf(acnt, grown));
		}

		// one stone icd sold: 500 gold for the first grade, five times more a grade.
		// rows: ret, icd, gold added, account row
		private void SellJewel(Account acnt, XElement req, Rows rows)
		{
			int nItem = Int(req, "icd");
			int nHave;
			acnt.Items.TryGetValue(nItem, out nHave);
			if (StoneColour(nItem) == 0 || nHave == 0)
			{
				rows.Add(ERR_GOODS).Add("no stone " + nItem);
				return;
			}
			int nGold = 500;
			for (int i = 1; i < nItem % 10; i++)
				nGold *= 5;
			acnt.Items[nItem] = nHave - 1;
			acnt.Gold += nGold;
			rows.Add(RET_OK).Add(nItem).Add(nGold).Add(acnt.Row());
		}

		#endregion

		#region Equipment

		private List<string[]> Equipment(Account acnt)
		{
			List<string[]> list;
			if (!m_equipment.TryGetValue(acnt.No, out list))
			{
				list = new List<string[]>();
				m_equipment[acnt.No] = list;
			}
			return list;
		}

		// the equipment rows of GetHeroList, by hero
		private List<string[]> EquipmentRows(Account acnt)
		{
			List<string[]> list = new List<string[]>(Equipment(acnt));
			list.Sort((a, b) => int.Parse(a[0]).CompareTo(int.Parse(b[0])));
			return list;
		}

		// new equipment for hno in each category (1 weapon, 2 shield, 3 armour) not protected (prtct "1:0:0": 1 kept),
		// drawn from the seed's [equipments] (catCd|eqmtCd|name|grade|value|weight)
		private void MakeEquipment(Account acnt, string[] hero, string[] arrPrtct)
		{
			List<string[]> list = Equipment(acnt);
			for (int nCat = 1; nCat <= 3; nCat++)
			{
				if (arrPrtct.Length >= nCat && arrPrtct[nCat - 1] == "1")
					continue;
				string[] eq = Draw(m_seed.Rows("equipments").FindAll(e => e[0] == nCat.ToString()));
				if (eq == null)
					continue;
				list.RemoveAll(r => r[0] == hero[0] && r[1] == eq[0]);
				list.Add(new string[] { hero[0], eq[0], eq[1], "0", eq[4], "0", eq[2], eq[3], "" });
			}
		}

		// the crystals (jewels, 10000) a making costs: 5 * rank * (rank - 1) / 2 + 20, five times that for each protected piece
		private static int EquipmentCost(string[] arrPrtct)
		{
			int nCost = 5 * MAX_ENCHANT * (MAX_ENCHANT - 1) / 2 + 20;
			int nTotal = nCost;
			foreach (string s in arrPrtct)
			{
				if (s == "1")
					nTotal += nCost * 5;
			}
			return nTotal;
		}

		// rows: ret, alarm, account row, hero row, inventory, the hero's equipment
		private void SelectEquipment(Account acnt, XElement req, Rows rows)
		{
			AnswerEquipment(acnt, req, rows, true);
		}

		// the equipment tutorial's: free
		private void SelectEquipment2(Account acnt, XElement req, Rows rows)
		{
			AnswerEquipment(acnt, req, rows, false);
		}

		private void AnswerEquipment(Account acnt, XElement req, Rows rows, bool bPaid)
		{
			string[] hero = FindHero(acnt, Int(req, "hno"));
			string[] arrPrtct = ((string)req.Attribute("prtct") ?? "").Split(':');
			if (hero == null)
			{
				rows.Add(ERR_HERO).Add("no hero " + Int(req, "hno"));
				return;
			}
			int nHave;
			acnt.Items.TryGetValue(ITEM_JEWEL, out nHave);
			int nCost = bPaid ? EquipmentCost(arrPrtct) : 0;
			if (nHave < nCost)
			{
				rows.Add(ERR_GOODS).Add("not enough crystals");
				return;
			}
			if (nCost > 0)
				acnt.Items[ITEM_JEWEL] = nHave - nCost;
			if (!bPaid)
				acnt.Missions[3] = "Y";		// the equipment tutorial done
			MakeEquipment(acnt, hero, arrPrtct);
			rows.Add(RET_OK).Add(0).Add(acnt.Row()).Add(HeroRowOf(acnt, hero));
			rows.List(ItemRows(acnt), false);
			rows.List(Equipment(acnt).FindAll(e => e[0] == hero[0]), false);
		}

		#endregion
	}
}
