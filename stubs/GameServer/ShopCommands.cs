// The stand-in of the game server: the shop's commands beyond buying goods: the hero summon and the daily free gift.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml.Linq;

namespace AllStars.Server
{
	public partial class GameServer
	{
		public const string ERR_SLOT = "22";
		public const string ERR_GIFT = "23";
		public const int FREE_GIFT_MAX = 5;		// free gifts a day

		private readonly Random m_random = new Random();

		partial void AddShopCommands(Dictionary<string, Handler> d)
		{
			d["SummonHero"] = SummonHero;
		}

		// one row of the rows whose last field is a weight, drawn by those weights
		private string[] Draw(List<string[]> list)
		{
			int nTot = 0;
			foreach (string[] r in list)
				nTot += int.Parse(r[r.Length - 1]);
			int nPick = m_random.Next(nTot);
			foreach (string[] r in list)
			{
				nPick -= int.Parse(r[r.Length - 1]);
				if (nPick < 0)
					return r;
			}
			return null;
		}

		// a new hero of the character charNo (a hero seed row of the book) for the account; null when none
		private string[] AddHero(Account acnt, string sCharNo)
		{
			string[] charc = BookCharacters().Find(c => c[2] == sCharNo);
			if (charc == null)
				return null;
			int nNo = 0;
			foreach (string[] h in acnt.Heroes)
				nNo = Math.Max(nNo, int.Parse(h[0]));
			string[] hero = (string[])charc.Clone();
			hero[0] = (nNo + 1).ToString();
			hero[4] = "1";
			hero[5] = "0";
			acnt.Heroes.Add(hero);
			return hero;
		}

		// gds: the summon goods (payment D diamonds, S social points); draws a character of its [summons] rows;
		// sno: the summon just shown when the player summons again from its result (10% off).
		// rows: ret, alarm (0), summon no, goods, diamonds left, account row, new heroes (64 fields each)
		private void SummonHero(Account acnt, XElement req, Rows rows)
		{
			int nGds = Int(req, "gds");
			string[] gds = Goods(nGds);
			List<string[]> draws = m_seed.Rows("summons").FindAll(s => s[0] == nGds.ToString());
			if (gds == null || (gds[3] != "D" && gds[3] != "S") || draws.Count == 0)
			{
				rows.Add(ERR_GOODS).Add("no summon goods " + nGds);
				return;
			}
			if (acnt.Heroes.Count >= acnt.MaxSlot)
			{
				rows.Add(ERR_SLOT).Add("no free hero slot");
				return;
			}
			float fPrice = float.Parse(gds[4], CultureInfo.InvariantCulture);
			long lnSmnNo;
			long.TryParse((string)req.Attribute("sno") ?? "0", out lnSmnNo);
			if (lnSmnNo != 0 && lnSmnNo == acnt.SummonNo)
				fPrice *= 0.9f;
			int nPrice = (int)fPrice;
			bool bDiamond = gds[3] == "D";
			if ((bDiamond ? acnt.Diamond : acnt.SummonPoint) < nPrice)
			{
				rows.Add(ERR_MONEY).Add("not enough " + (bDiamond ? "diamonds" : "social points"));
				return;
			}
			string[] hero = AddHero(acnt, Draw(draws)[1]);
			if (hero == null)
			{
				rows.Add(ERR_HERO).Add("no character to summon");
				return;
			}
			if (bDiamond)
				acnt.Diamond -= nPrice;
			else
				acnt.SummonPoint -= nPrice;
			List<string[]> added = new List<string[]>();
			added.Add(HeroRow(hero, acnt.Heroes.Count - 1));
			acnt.SummonNo = ++m_lnNextNo;
			rows.Add(RET_OK).Add(0).Add(acnt.SummonNo).Add(nGds).Add(acnt.Diamond).Add(acnt.Row());
			rows.List(added, false);
		}

		#region The daily free gift

		// today's free gifts: the count restarts each day
		private static int FreeGiftsToday(Account acnt)
		{
			string sToday = DateTime.Now.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
			if (acnt.FreeGiftDay != sToday)
			{
				acnt.FreeGiftDay = sToday;
				acnt.FreeGiftCount = 0;
			}
			return acnt.FreeGiftCount;
		}

		// the login's free gift row: gifts a day, received today, seconds since the last
		private object[] FreeGiftState(Account acnt)
		{
			int nSince = acnt.FreeGiftLast == DateTime.MinValue ? 24 * 60 * 60 : (int)(DateTime.Now - acnt.FreeGiftLast).TotalSeconds;
			return new object[] { FREE_GIFT_MAX, FreeGiftsToday(acnt), nSince };
		}

		// a gift drawn from the seed's [freegifts] (type|count|charNo|weight) goes to the post box (a hero too). body: purchaseCount, type, count, charcNo
		private string PurchaseFreeGift(Account acnt, XElement body, ref string sMessage)
		{
			if (FreeGiftsToday(acnt) >= FREE_GIFT_MAX)
			{
				sMessage = "no more free gifts today";
				return ERR_GIFT;
			}
			string[] gift = Draw(m_seed.Rows("freegifts"));
			int nType = int.Parse(gift[0]);
			// type 1 a hero (the post's item is its charNo), 2 wings, 3 crystals, 4 gold, 5 diamonds, 6 social points
			string[] charc = BookCharacters().Find(c => c[2] == gift[2]);
			if (nType == 1 && charc == null)
			{
				sMessage = "no character " + gift[2];
				return ERR_GIFT;
			}
			int[] arrItem = { 0, 0, ITEM_WING, 10000, ITEM_GOLD, ITEM_DIAMOND, ITEM_SOCIAL };
			string[] arrName = { "", "", "ウィング", "クリスタル", "ゴールド", "ダイヤ", "ソーシャルポイント" };
			string sItemCd = nType == 1 ? gift[2] : arrItem[nType].ToString();
			string sName = nType == 1 ? charc[1] : arrName[nType];
			acnt.Posts.Add(new string[] { (++m_lnNextNo).ToString(), "運営", sItemCd, gift[1], "ランダムゲット", "", "1", sName, "2099-12-31 23:59:59" });
			acnt.FreeGiftCount++;
			acnt.FreeGiftLast = DateTime.Now;
			body.SetAttributeValue("purchaseCount", acnt.FreeGiftCount);
			body.SetAttributeValue("type", nType);
			body.SetAttributeValue("count", gift[1]);
			body.SetAttributeValue("charcNo", gift[2]);
			return RET_OK;
		}

		#endregion
	}
}
