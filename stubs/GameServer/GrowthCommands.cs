// The stand-in of the game server: the commands that grow heroes on the team screen (enchant, compose,
// sell) and make magic stones from jewels. A hero seed row carries its enchant at [10] and its
// accumulated enchant bonus points at [11] once enchanted (HeroRow reads them).
using System;
using System.Collections.Generic;
using System.Xml.Linq;

namespace AllStars.Server
{
	public partial class GameServer
	{
		// every character's rank (the character rows' max enchant)
		private const int MAX_ENCHANT = 5;

		// enchant potions: their code and how much they lower the failure
		private const int ITEM_ENCH_POTION1 = 10301;
		private const int ITEM_ENCH_POTION2 = 10302;

		// jewels (100 make a stone) and the stones 100XX: X the colour, the last digit the grade (1..3)
		private const int ITEM_JEWEL = 10000;

		// every hero's maximum level (HeroRow's) and the diamonds a compose's cancel costs for a ★5 hero (the result's price)
		private const int MAX_LEVEL = 30;
		private const int COMPOSE_CANCEL_DIA = 30;

		// a compose not yet closed, by account no: the new hero's no, then the two heroes it took (a cancel gives them back)
		private readonly Dictionary<long, List<string[]>> m_composes = new Dictionary<long, List<string[]>>();

		partial void AddGrowthCommands(Dictionary<string, Handler> d)
		{
			d["EnchantHero"] = EnchantHero;
			d["EnchantHero2"] = EnchantHero2;
			d["ComposeHero"] = ComposeHero;
			d["ComposeHero2"] = ComposeHero2;
			d["SellHero"] = SellHero;
			d["RandomLevelUp"] = RandomLevelUp;
			d["AddComposeHeroComplete"] = AddComposeHeroComplete;
			d["CancelComposedHero"] = CancelComposedHero;
			d["MakeStone"] = MakeStone;
		}

		#region Veterans

		// a veteran's growth (seed [veterangrowth]: userId|missions|charNos of more heroes, ':' between)
		private void VeteranGrowth(Account acnt)
		{
			foreach (string[] v in m_seed.Rows("veterangrowth"))
			{
				if (v[0] != acnt.UserId)
					continue;
				acnt.Missions = v[1].Split(':');
				foreach (string sCharNo in v[2].Split(':', StringSplitOptions.RemoveEmptyEntries))
					AddHero(acnt, sCharNo);
			}
			// heroes grown up (seed [veterangrown]: userId|charNo|level|enchant)
			foreach (string[] g in m_seed.Rows("veterangrown"))
			{
				if (g[0] != acnt.UserId)
					continue;
				string[] hero = AddHero(acnt, g[1]);
				hero[4] = g[2];
				hero[5] = LevelExp(g[2])[1];
				SetEnchant(acnt, hero, int.Parse(g[3]), 0);
			}
		}

		#endregion

		#region Heroes

		private static int Enchant(string[] h)
		{
			return h.Length > 10 ? int.Parse(h[10]) : 0;
		}

		private static int EnchantPoint(string[] h)
		{
			return h.Length > 11 ? int.Parse(h[11]) : 0;
		}

		// the hero's seed row with at least nLen fields (the new ones "0") in its place in the account
		private static string[] Grown(Account acnt, string[] h, int nLen)
		{
			string[] grown = new string[Math.Max(h.Length, nLen)];
			for (int i = 0; i < grown.Length; i++)
				grown[i] = i < h.Length ? h[i] : "0";
			acnt.Heroes[acnt.Heroes.IndexOf(h)] = grown;
			return grown;
		}

		// the hero's enchant and bonus points, kept at [10] and [11]
		private static string[] SetEnchant(Account acnt, string[] h, int nEnch, int nPoint)
		{
			string[] grown = Grown(acnt, h, 12);
			grown[10] = nEnch.ToString();
			grown[11] = nPoint.ToString();
			return grown;
		}

		private static string[] FindHero(Account acnt, int nHeroNo)
		{
			return acnt.Heroes.Find(h => h[0] == nHeroNo.ToString());
		}

		// a hero leaves the account, its team slots and the PVP deck
		private static void RemoveHero(Account acnt, string[] h)
		{
			int nHeroNo = int.Parse(h[0]);
			acnt.Heroes.Remove(h);
			foreach (int[] team in acnt.TeamSlots())
				TakeOut(team, nHeroNo);
			if (acnt.PvpDeck != null)
				TakeOut(acnt.PvpDeck, nHeroNo);
		}

		// the hero leaves every slot of a team or deck that held it
		private static void TakeOut(int[] deck, int nHeroNo)
		{
			for (int i = 0; i < deck.Length; i++)
			{
				if (deck[i] == nHeroNo)
					deck[i] = 0;
			}
		}

		// a hero row as the handlers read it, at its index in the account
		private string[] HeroRowOf(Account acnt, string[] h)
		{
			return HeroRow(h, acnt.Heroes.IndexOf(h));
		}

		// a new hero's row (its skill in it), as OnComposeHero reads the new heroes
		private List<string[]> NewHeroRows(Account acnt, string[] h)
		{
			List<string[]> list = new List<string[]>();
			list.Add(HeroRowOf(acnt, h));
			return list;
		}

		#endregion

		#region Enchant

		// the gold an enchant costs with nMat materials (CHeroVO.GetEnchGold, as the screen shows it)
		private static int EnchantGold(int nEnch, int nMat)
		{
			int nGold = 1000 + MAX_ENCHANT * (250 * nEnch + 200);
			return (int)Math.Ceiling(nGold * 2 * (1 - Math.Pow(0.5, nMat)));
		}

		// hno enchanted with the material heroes mat ("no:no"), itm an enchant potion (0 none).
		// rows: ret, alarm, result (1 success, 0 failure), heroNo, materials, account row, hero row,
		// inventory (+empty), guild team (+empty), team deck
		private void EnchantHero(Account acnt, XElement req, Rows rows)
		{
			string[] hero = FindHero(acnt, Int(req, "hno"));
			string sMat = (string)req.Attribute("mat") ?? "";
			int nItem = Int(req, "itm");
			List<string[]> mats = new List<string[]>();
			foreach (string sNo in sMat.Split(':', StringSplitOptions.RemoveEmptyEntries))
			{
				string[] m = acnt.Heroes.Find(h => h[0] == sNo);
				if (m == null || m == hero || mats.Contains(m))
				{
					rows.Add(ERR_HERO).Add("no material hero " + sNo);
					return;
				}
				mats.Add(m);
			}
			if (hero == null || mats.Count == 0 || Enchant(hero) >= MAX_ENCHANT || acnt.Heroes.Count - mats.Count < 3)
			{
				rows.Add(ERR_HERO).Add("no enchant of hero " + Int(req, "hno"));
				return;
			}
			int nGold = EnchantGold(Enchant(hero), mats.Count);
			if (acnt.Gold < nGold)
			{
				rows.Add(ERR_MONEY).Add("not enough gold");
				return;
			}
			int nHave = 0;
			if (nItem != 0 && (!acnt.Items.TryGetValue(nItem, out nHave) || nHave == 0))
			{
				rows.Add(ERR_GOODS).Add("no item " + nItem);
				return;
			}

			// every character is of rank MAX_ENCHANT: a material of the same rank makes it sure (CHeroVO.GetEnchPer)
			// and gives 20 bonus points on a failure (GetEnchBonus); a potion lowers the failure, the bonus points raise the chance
			double dFail = 0;
			int nBonus = 20 * mats.Count;
			if (nItem == ITEM_ENCH_POTION1)
				dFail -= 0.3;
			else if (nItem == ITEM_ENCH_POTION2)
				dFail -= 0.5;
			double dSuccess = 1 - Math.Max(dFail, 0) + EnchantPoint(hero) / 100.0;
			bool bSuccess = m_random.NextDouble() < dSuccess;

			acnt.Gold -= nGold;
			if (nItem != 0)
				acnt.Items[nItem] = nHave - 1;
			foreach (string[] m in mats)
				RemoveHero(acnt, m);
			if (bSuccess)
				hero = SetEnchant(acnt, hero, Enchant(hero) + 1, 0);
			else
				hero = SetEnchant(acnt, hero, Enchant(hero), EnchantPoint(hero) + nBonus);

			rows.Add(RET_OK).Add(0).Add(bSuccess ? 1 : 0).Add(hero[0]).Add(sMat).Add(acnt.Row()).Add(HeroRowOf(acnt, hero));
			rows.List(ItemRows(acnt), true);
			rows.List(None(), true);
			rows.List(None(), false);
		}

		// the enchant tutorial's: free and sure, it marks the enchant mission done (missions[1]).
		// rows: ret, result (1), heroNo, account row, hero row
		private void EnchantHero2(Account acnt, XElement req, Rows rows)
		{
			string[] hero = FindHero(acnt, Int(req, "hno"));
			if (hero == null)
			{
				rows.Add(ERR_HERO).Add("no hero " + Int(req, "hno"));
				return;
			}
			hero = SetEnchant(acnt, hero, Math.Min(Enchant(hero) + 1, MAX_ENCHANT), EnchantPoint(hero));
			acnt.Missions[1] = "Y";
			rows.Add(RET_OK).Add(1).Add(hero[0]).Add(acnt.Row()).Add(HeroRowOf(acnt, hero));
		}

		#endregion

		#region Compose

		// a hero of a character drawn from the seed's [composes] (charNo|weight)
		private string[] ComposedHero(Account acnt)
		{
			string[] draw = Draw(m_seed.Rows("composes"));
			return draw == null ? null : AddHero(acnt, draw[0]);
		}

		// hno1 and hno2, both fully enchanted, make a new hero.
		// rows: ret, alarm, hno1, hno2, account row, new heroes, guild team (+empty), team deck
		private void ComposeHero(Account acnt, XElement req, Rows rows)
		{
			string[] h1 = FindHero(acnt, Int(req, "hno1"));
			string[] h2 = FindHero(acnt, Int(req, "hno2"));
			if (h1 == null || h2 == null || h1 == h2 || acnt.Heroes.Count <= 3)
			{
				rows.Add(ERR_HERO).Add("no heroes " + Int(req, "hno1") + " and " + Int(req, "hno2"));
				return;
			}
			if (Enchant(h1) < MAX_ENCHANT || Enchant(h2) < MAX_ENCHANT)
			{
				rows.Add(ERR_HERO).Add("the heroes are not fully enchanted");
				return;
			}
			RemoveHero(acnt, h1);
			RemoveHero(acnt, h2);
			string[] hero = ComposedHero(acnt);
			if (hero == null)
			{
				rows.Add(ERR_HERO).Add("no character to compose");
				return;
			}
			m_composes[acnt.No] = new List<string[]> { new string[] { hero[0] }, h1, h2 };
			rows.Add(RET_OK).Add(0).Add(h1[0]).Add(h2[0]).Add(acnt.Row());
			rows.List(NewHeroRows(acnt, hero), false);
			rows.List(None(), true);
			rows.List(None(), false);
		}

		// the compose tutorial's (on the tutorial's own two heroes): a new hero, free; it marks the compose mission done (missions[2]).
		// rows: ret, result, luck rate, account row, new heroes
		private void ComposeHero2(Account acnt, XElement req, Rows rows)
		{
			string[] hero = ComposedHero(acnt);
			if (hero == null)
			{
				rows.Add(ERR_HERO).Add("no character to compose");
				return;
			}
			acnt.Missions[2] = "Y";
			rows.Add(RET_OK).Add(1).Add(0).Add(acnt.Row());
			rows.List(NewHeroRows(acnt, hero), false);
		}

		// hno: the compose's new hero, kept (its result closed). rows: ret
		private void AddComposeHeroComplete(Account acnt, XElement req, Rows rows)
		{
			List<string[]> compose;
			if (m_composes.TryGetValue(acnt.No, out compose) && compose[0][0] == Int(req, "hno").ToString())
				m_composes.Remove(acnt.No);
			rows.Add(RET_OK);
		}

		// hno: the compose's new hero, given back for diamonds: the two heroes it took return.
		// rows: ret, diamonds left, the hero removed, the first hero's no, heroes back (64 fields each)
		private void CancelComposedHero(Account acnt, XElement req, Rows rows)
		{
			List<string[]> compose;
			string[] hero = FindHero(acnt, Int(req, "hno"));
			if (hero == null || !m_composes.TryGetValue(acnt.No, out compose) || compose[0][0] != hero[0])
			{
				rows.Add(ERR_HERO).Add("no compose of hero " + Int(req, "hno"));
				return;
			}
			if (acnt.Diamond < COMPOSE_CANCEL_DIA)
			{
				rows.Add(ERR_MONEY).Add("not enough diamonds");
				return;
			}
			acnt.Diamond -= COMPOSE_CANCEL_DIA;
			m_composes.Remove(acnt.No);
			RemoveHero(acnt, hero);
			List<string[]> back = new List<string[]>();
			for (int i = 1; i < compose.Count; i++)
			{
				acnt.Heroes.Add(compose[i]);
				back.Add(HeroRowOf(acnt, compose[i]));
			}
			rows.Add(RET_OK).Add(acnt.Diamond).Add(hero[0]).Add(compose[1][0]);
			rows.List(back, false);
		}

		#endregion

		#region Random level up

		// the diamonds a random level up costs at a level (CHeroVO.RandomLevelUpDiaCount)
		private static int RandomLevelUpDia(int nLevel)
		{
			return nLevel < 10 ? 5 : nLevel < 20 ? 10 : nLevel < 30 ? 50 : nLevel < 40 ? 150 : 300;
		}

		// hno rises 1..9 levels (up to MAX_LEVEL) for diamonds.
		// rows: ret, alarm, diamonds, levels risen, 1 when at the maximum level, heroNo, hero row
		private void RandomLevelUp(Account acnt, XElement req, Rows rows)
		{
			string[] hero = FindHero(acnt, Int(req, "hno"));
			if (hero == null || int.Parse(hero[4]) >= MAX_LEVEL)
			{
				rows.Add(ERR_HERO).Add("no level up of hero " + Int(req, "hno"));
				return;
			}
			int nLevel = int.Parse(hero[4]);
			int nDia = RandomLevelUpDia(nLevel);
			if (acnt.Diamond < nDia)
			{
				rows.Add(ERR_MONEY).Add("not enough diamonds");
				return;
			}
			acnt.Diamond -= nDia;
			int nNew = Math.Min(nLevel + m_random.Next(1, 10), MAX_LEVEL);
			hero[4] = nNew.ToString();
			// the exp where the new level starts, so that the next play's exp counts on from there
			hero[5] = LevelExp(hero[4])[1];
			rows.Add(RET_OK).Add(0).Add(acnt.Diamond).Add(nNew - nLevel).Add(nNew == MAX_LEVEL ? 1 : 0).Add(hero[0]).Add(HeroRowOf(acnt, hero));
		}

		#endregion

		#region Sell

		// hno sold for its price (CHeroVO.SellPrice); 3 heroes stay at least.
		// rows: ret, heroNo, gold added, account row, guild team (+empty), team deck
		private void SellHero(Account acnt, XElement req, Rows rows)
		{
			string[] hero = FindHero(acnt, Int(req, "hno"));
			if (hero == null || acnt.Heroes.Count <= 3)
			{
				rows.Add(ERR_HERO).Add("no hero to sell " + Int(req, "hno"));
				return;
			}
			int nGold = 100 * (1 << (MAX_ENCHANT - 1));
			RemoveHero(acnt, hero);
			acnt.Gold += nGold;
			rows.Add(RET_OK).Add(hero[0]).Add(nGold).Add(acnt.Row());
			rows.List(None(), true);
			rows.List(None(), false);
		}

		#endregion

		#region Magic stones

		// icd: 10000 (100 jewels make a stone of the first grade, of a colour drawn) or a stone 100X1/100X2
		// (5 make one of the next grade, half the time). rows: ret, Y/N, icd, the stone made, inventory
		private void MakeStone(Account acnt, XElement req, Rows rows)
		{
			int nItem = Int(req, "icd");
			int nGrade = nItem % 10;
			int nColour = (nItem - ITEM_JEWEL) / 10;
			bool bJewel = nItem == ITEM_JEWEL;
			if (!bJewel && (nColour < 1 || nColour > 3 || nGrade < 1 || nGrade > 2))
			{
				rows.Add(ERR_GOODS).Add("no stone from " + nItem);
				return;
			}
			int nNeed = bJewel ? 100 : 5;
			int nHave;
			acnt.Items.TryGetValue(nItem, out nHave);
			if (nHave < nNeed)
			{
				rows.Add(ERR_GOODS).Add("not enough of " + nItem);
				return;
			}
			acnt.Items[nItem] = nHave - nNeed;
			int nMade = bJewel ? ITEM_JEWEL + (m_random.Next(3) + 1) * 10 + 1 : nItem + 1;
			bool bSuccess = bJewel || m_random.Next(2) == 0;
			if (bSuccess)
				acnt.AddItem(nMade, 1);
			rows.Add(RET_OK).Add(bSuccess ? "Y" : "N").Add(nItem).Add(bSuccess ? nMade : nItem);
			rows.List(ItemRows(acnt), false);
		}

		#endregion
	}
}
