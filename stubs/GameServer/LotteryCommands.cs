// The stand-in of the game server: the shop's Seven Gacha (the hero lottery), XML commands. Each account keeps
// a deck of 7 targets (seed [lottery]); a card drawn from the targets left, by their weights, joins the heroes
// at the price of goods 10701.. (by the cards drawn before it); goods 10801 renews the deck.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Xml.Linq;

namespace AllStars.Server
{
	public partial class GameServer
	{
		public const string ERR_LOTTERY = "-101";		// not the deck under way: the client says it was renewed
		private const int LOTTERY_GDS = 10701;
		private const int LOTTERY_RENEW_GDS = 10801;

		partial void AddLotteryXmlCommands(Dictionary<string, XmlHandler> d)
		{
			d["HeroLotteryInfo"] = HeroLotteryInfo;
			d["EnterHeroLottery"] = EnterHeroLottery;
			d["ReissueHeroLottery"] = ReissueHeroLottery;
			d["PurchaseHeroUpgradeChanceBooster"] = PurchaseHeroUpgradeChanceBooster;		// the shop's, in ShopCommands
		}

		// a new deck of the seed's targets, no card drawn
		private void NewLottery(Account acnt)
		{
			acnt.LotteryId = ++m_lnNextNo;
			acnt.LotteryTargets.Clear();
			acnt.LotteryEntries.Clear();
			foreach (string[] t in m_seed.Rows("lottery"))
				acnt.LotteryTargets.Add(new string[] { (++m_lnNextNo).ToString(), t[0], t[1] });
		}

		// body: lotteryId, a heroLotteryTarget each
		private static void AddLotteryTargets(Account acnt, XElement body)
		{
			body.SetAttributeValue("lotteryId", acnt.LotteryId);
			foreach (string[] t in acnt.LotteryTargets)
				body.Add(new XElement("heroLotteryTarget", new XAttribute("targetId", t[0]), new XAttribute("charcNo", t[1])));
		}

		private static XElement LotteryEntry(string[] e)
		{
			return new XElement("heroLotteryEntry", new XAttribute("slotNo", e[0]), new XAttribute("prizeTargetId", e[1]),
				new XAttribute("prizeHeroNo", e[2]));
		}

		private int DiamondPrice(int nGds)
		{
			return (int)float.Parse(Goods(nGds)[4], CultureInfo.InvariantCulture);
		}

		// body: the deck (a first one made at the first look) and its cards drawn
		private string HeroLotteryInfo(Account acnt, XElement req, XElement body, ref string sMessage)
		{
			if (acnt.LotteryId == 0)
				NewLottery(acnt);
			AddLotteryTargets(acnt, body);
			foreach (string[] e in acnt.LotteryEntries)
				body.Add(LotteryEntry(e));
			return RET_OK;
		}

		// lotteryId, slotNo: draws a card for that slot. body: acntDia, heroData (base64 hero rows), alarm, the entry
		private string EnterHeroLottery(Account acnt, XElement req, XElement body, ref string sMessage)
		{
			long lnId;
			long.TryParse((string)req.Attribute("lotteryId") ?? "0", out lnId);
			int nSlot = Int(req, "slotNo");
			if (lnId == 0 || lnId != acnt.LotteryId)
			{
				sMessage = "not the deck under way";
				return ERR_LOTTERY;
			}
			List<string[]> left = new List<string[]>(acnt.LotteryTargets);
			foreach (string[] e in acnt.LotteryEntries)
			{
				left.RemoveAll(t => t[0] == e[1]);
				if (e[0] == nSlot.ToString())
					nSlot = 0;
			}
			if (nSlot < 1 || nSlot > 7 || left.Count == 0)
			{
				sMessage = "no such slot left";
				return ERR_GOODS;
			}
			int nPrice = DiamondPrice(LOTTERY_GDS + acnt.LotteryEntries.Count);
			if (acnt.Diamond < nPrice)
			{
				sMessage = "not enough diamonds";
				return ERR_MONEY;
			}
			if (acnt.Heroes.Count >= acnt.MaxSlot)
			{
				sMessage = "no free hero slot";
				return ERR_SLOT;
			}
			string[] target = Draw(left);
			string[] hero = AddHero(acnt, target[1]);
			if (hero == null)
			{
				sMessage = "no character " + target[1];
				return ERR_HERO;
			}
			acnt.Diamond -= nPrice;
			string[] entry = { nSlot.ToString(), target[0], hero[0] };
			acnt.LotteryEntries.Add(entry);
			string sHero = string.Join(SECOND.ToString(), HeroRowOf(acnt, hero));
			body.SetAttributeValue("acntDia", acnt.Diamond);
			body.SetAttributeValue("heroData", Convert.ToBase64String(Encoding.UTF8.GetBytes(sHero)));
			body.SetAttributeValue("alarm", "false");
			body.Add(LotteryEntry(entry));
			return RET_OK;
		}

		// a new deck for the diamonds of goods 10801. body: acntDia, the new deck
		private string ReissueHeroLottery(Account acnt, XElement req, XElement body, ref string sMessage)
		{
			int nPrice = DiamondPrice(LOTTERY_RENEW_GDS);
			if (acnt.Diamond < nPrice)
			{
				sMessage = "not enough diamonds";
				return ERR_MONEY;
			}
			acnt.Diamond -= nPrice;
			NewLottery(acnt);
			body.SetAttributeValue("acntDia", acnt.Diamond);
			AddLotteryTargets(acnt, body);
			return RET_OK;
		}
	}
}
