// The stand-in of the game server: the shop's commands beyond buying goods: the hero summon, the daily free gift,
// the goods in use, the daily diamonds' transaction and the enchant potions.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Xml.Linq;

namespace AllStars.Server
{
	public partial class GameServer
	{
		public const string ERR_SLOT = "22";
		public const string ERR_GIFT = "23";
		public const int FREE_GIFT_MAX = 5;		// free gifts a day
		private const int DAILY_DIA_GDS = 60;		// the daily diamonds: 50 at once, then 30 a day for 30 days

		private readonly Random m_random = new Random();

		partial void AddShopCommands(Dictionary<string, Handler> d)
		{
			d["SummonHero"] = SummonHero;
			d["GetUseGoodsList"] = GetUseGoodsList;
			d["AddBuyDiaTran"] = AddBuyDiaTran;
			d["AddUseDiaTran"] = AddUseDiaTran;
			d["UpdUseDiaTran"] = UpdUseDiaTran;
			d["GetEventsInfo"] = GetEventsInfo;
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
			acnt.SummonNo = ++m_lnNextNo;
			rows.Add(RET_OK).Add(0).Add(acnt.SummonNo).Add(nGds).Add(acnt.Diamond).Add(acnt.Row());
			rows.List(NewHeroRows(acnt, hero), false);
		}

		#region The daily free gift

		// today's free gifts: the count restarts each day
		private static int FreeGiftsToday(Account acnt)
		{
			if (acnt.FreeGiftDay != Today())
			{
				acnt.FreeGiftDay = Today();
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
			// type 1 a hero (the post's item is its card), 2 wings, 3 crystals, 4 gold, 5 diamonds, 6 social points
			string[] charc = BookCharacters().Find(c => c[2] == gift[2]);
			if (nType == 1 && charc == null)
			{
				sMessage = "no character " + gift[2];
				return ERR_GIFT;
			}
			int[] arrItem = { 0, 0, ITEM_WING, ITEM_JEWEL, ITEM_GOLD, ITEM_DIAMOND, ITEM_SOCIAL };
			string[] arrName = { "", "", "ウィング", "クリスタル", "ゴールド", "ダイヤ", "ソーシャルポイント" };
			string sItemCd = (nType == 1 ? ITEM_CARD + int.Parse(gift[2]) : arrItem[nType]).ToString();
			string sName = nType == 1 ? charc[1] : arrName[nType];
			SendPost(acnt, "運営", sItemCd, gift[1], "ランダムゲット", sName);
			acnt.FreeGiftCount++;
			acnt.FreeGiftLast = DateTime.Now;
			body.SetAttributeValue("purchaseCount", acnt.FreeGiftCount);
			body.SetAttributeValue("type", nType);
			body.SetAttributeValue("count", gift[1]);
			body.SetAttributeValue("charcNo", gift[2]);
			return RET_OK;
		}

		#endregion

		#region Goods in use

		// the goods gdsNo in use up to dtEnd (again: from now on)
		private static void Use(Account acnt, string sGdsNo, DateTime dtEnd)
		{
			acnt.UseGoods.RemoveAll(u => u[0] == sGdsNo);
			acnt.UseGoods.Add(new string[] { sGdsNo, dtEnd.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture) });
		}

		// a veteran's goods in use since before this server (seed [veteranusegoods]: userId|gdsNo|seconds left at the first login)
		private void VeteranUseGoods(Account acnt)
		{
			foreach (string[] u in m_seed.Rows("veteranusegoods"))
			{
				if (u[0] == acnt.UserId)
					Use(acnt, u[1], DateTime.Now.AddSeconds(int.Parse(u[2])));
			}
		}

		// the goods still in use (those run out leave): gdsNo, end, seconds left, name
		private List<string[]> UseGoodsRows(Account acnt)
		{
			List<string[]> list = new List<string[]>();
			acnt.UseGoods.RemoveAll(u => DateTime.ParseExact(u[1], "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture) <= DateTime.Now);
			foreach (string[] u in acnt.UseGoods)
			{
				int nSec = (int)(DateTime.ParseExact(u[1], "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture) - DateTime.Now).TotalSeconds;
				list.Add(new string[] { u[0], u[1], nSec.ToString(), Goods(int.Parse(u[0]))[2] });
			}
			return list;
		}

		// rows: ret, server time, goods in use
		private void GetUseGoodsList(Account acnt, XElement req, Rows rows)
		{
			rows.Add(RET_OK).Add(Now());
			rows.List(UseGoodsRows(acnt), false);
		}

		#endregion

		#region The daily diamonds

		// an open transaction for goods of that payment (C cash, D diamonds): its no, 0 when the goods are not such
		private long OpenPurchase(Account acnt, int nGds, string sPayment)
		{
			string[] gds = Goods(nGds);
			if (gds == null || gds[3] != sPayment)
				return 0;
			long lnTran = ++m_lnNextNo;
			acnt.Purchases[lnTran] = nGds;
			return lnTran;
		}

		// gds: the daily diamonds (cash goods) bought through the billing: a transaction. rows: ret, 0, transaction no
		private void AddBuyDiaTran(Account acnt, XElement req, Rows rows)
		{
			int nGds = Int(req, "gds");
			long lnTran = OpenPurchase(acnt, nGds, "C");
			if (lnTran == 0)
				rows.Add(ERR_GOODS).Add("no cash goods " + nGds);
			else
				rows.Add(RET_OK).Add(0).Add(lnTran);
		}

		// gds: the wing bag (31), paid in Mobblo cash: a transaction. rows: ret, goods, transaction no
		private void AddUseDiaTran(Account acnt, XElement req, Rows rows)
		{
			int nGds = Int(req, "gds");
			long lnTran = OpenPurchase(acnt, nGds, "D");
			if (lnTran == 0)
				rows.Add(ERR_GOODS).Add("no goods " + nGds);
			else
				rows.Add(RET_OK).Add(nGds).Add(lnTran);
		}

		// trn: the transaction the billing or Mobblo's cash answered (rslt 1 paid, else failed); it is closed.
		// The daily diamonds, paid: 50 diamonds to the post box and 30 days in use; rows: ret, 1 paid / 0 failed,
		// diamonds bought, bonus diamonds. The wing bag's rows: ret, 1 paid / 0 failed, goods, diamonds, account row
		private void UpdUseDiaTran(Account acnt, XElement req, Rows rows)
		{
			long lnTran;
			int nGds;
			long.TryParse((string)req.Attribute("trn") ?? "0", out lnTran);
			if (!acnt.Purchases.Remove(lnTran, out nGds))
			{
				rows.Add(ERR_GOODS).Add("no transaction " + lnTran);
				return;
			}
			bool bPaid = (string)req.Attribute("rslt") == "1";
			if (Goods(nGds)[3] != "C")
			{
				rows.Add(RET_OK).Add(bPaid ? 1 : 0).Add(nGds).Add(acnt.Diamond).Add(acnt.Row());
				return;
			}
			if (bPaid)
			{
				SendPost(acnt, "運営", ITEM_DIAMOND.ToString(), "50", "ダイヤパッケージ", "ダイヤ");
				Use(acnt, nGds.ToString(), DateTime.Now.AddDays(30));
			}
			rows.Add(RET_OK).Add(bPaid ? 1 : 0).Add(bPaid ? 50 : 0).Add(0);
		}

		// rows: ret, the daily diamonds in use (event no, from, to, days, bonus; empty: none)
		private void GetEventsInfo(Account acnt, XElement req, Rows rows)
		{
			UseGoodsRows(acnt);
			string[] use = acnt.UseGoods.Find(u => u[0] == DAILY_DIA_GDS.ToString());
			rows.Add(RET_OK);
			if (use == null)
				rows.Add("");
			else
				rows.Add(DAILY_DIA_GDS, Now(), use[1], 30, 0);
		}

		#endregion

		#region The enchant potions

		// goodsNo: 30 or 38, bought with diamonds, the enchant potion 10301 or 10302 (CTeamController.OpenEnchantItem).
		// body: acntDia, inventoryData (base64 of the inventory rows)
		private string PurchaseHeroUpgradeChanceBooster(Account acnt, XElement req, XElement body, ref string sMessage)
		{
			int nGds = Int(req, "goodsNo");
			int nItem = nGds == 30 ? ITEM_ENCH_POTION1 : nGds == 38 ? ITEM_ENCH_POTION2 : 0;
			string[] gds = Goods(nGds);
			if (nItem == 0 || gds == null)
			{
				sMessage = "no enchant potion goods " + nGds;
				return ERR_GOODS;
			}
			int nPrice = DiamondPrice(nGds);
			if (acnt.Diamond < nPrice)
			{
				sMessage = "not enough diamonds";
				return ERR_MONEY;
			}
			acnt.Diamond -= nPrice;
			acnt.AddItem(nItem, int.Parse(gds[5]));
			List<string> items = new List<string>();
			foreach (string[] r in ItemRows(acnt))
				items.Add(string.Join(SECOND.ToString(), r));
			body.SetAttributeValue("acntDia", acnt.Diamond);
			body.SetAttributeValue("inventoryData", Convert.ToBase64String(Encoding.UTF8.GetBytes(string.Join(TOP.ToString(), items))));
			return RET_OK;
		}

		#endregion
	}
}
