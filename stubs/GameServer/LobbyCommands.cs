// The stand-in of the game server: the main screen's own commands (attendance, settings, buff skills,
// guides, messages, treasure keys).
using System;
using System.Collections.Generic;
using System.Xml.Linq;

namespace AllStars.Server
{
	public partial class GameServer
	{
		partial void AddLobbyCommands(Dictionary<string, Handler> d)
		{
			d["ChangeBGM"] = ChangeBGM;
			d["ChangeSND"] = ChangeSND;
			d["UpgradeActiveSkill"] = UpgradeActiveSkill;
			d["SetActiveItem"] = SetActiveItem;
			d["UseActiveItem"] = UseActiveItem;
			d["UpdGuide"] = UpdGuide;
			d["GetMessageList"] = GetMessageList;
			d["SelectKeyReward"] = SelectKeyReward;
		}

		#region Attendance

		// a login's attendance: the first of a day counts one more day (after the last reward day, day 1 again) and sends
		// that day's reward (seed [attendrewards] day|itemCd|count|special|name) to the post box; 1 then, else 0
		private int Attend(Account acnt)
		{
			if (acnt.AttendDay == Today())
				return 0;
			List<string[]> rewards = m_seed.Rows("attendrewards");
			acnt.AttendDay = Today();
			acnt.AttendCount = acnt.AttendCount % Math.Max(1, rewards.Count) + 1;
			string[] r = rewards.Find(x => x[0] == acnt.AttendCount.ToString());
			if (r != null)
				SendPost(acnt, "運営", r[1], r[2], "出席報酬 " + r[0] + "日目", r[4]);
			return 1;
		}

		#endregion

		#region Settings

		// yn: Y on, N off. rows: ret, the value kept (the account row's BGM and SND)
		private void ChangeBGM(Account acnt, XElement req, Rows rows)
		{
			acnt.Bgm = (string)req.Attribute("yn") == "N" ? "N" : "Y";
			rows.Add(RET_OK).Add(acnt.Bgm);
		}

		private void ChangeSND(Account acnt, XElement req, Rows rows)
		{
			acnt.Snd = (string)req.Attribute("yn") == "N" ? "N" : "Y";
			rows.Add(RET_OK).Add(acnt.Snd);
		}

		// idx: the guide seen (0 lobby, 1 shop, 2 area map). rows: ret, account row
		private void UpdGuide(Account acnt, XElement req, Rows rows)
		{
			int nIdx = Int(req, "idx");
			if (nIdx < 0 || nIdx >= acnt.Guides.Length)
			{
				rows.Add(ERR_ACCOUNT).Add("no guide " + nIdx);
				return;
			}
			acnt.Guides[nIdx] = "Y";
			rows.Add(RET_OK).Add(acnt.Row());
		}

		#endregion

		#region Buff skills (active items)

		// seed [actives] rows with the account's levels ([11]); without bEffect, no action effect ([9]: CGameItemVO loads it
		// from the Effects001 bundle, not yet loaded at InitGame)
		private List<string[]> ActiveRows(Account acnt, bool bEffect = true)
		{
			List<string[]> list = new List<string[]>();
			foreach (string[] a in m_seed.Rows("actives"))
			{
				string[] row = (string[])a.Clone();
				if (!bEffect)
					row[9] = "";
				int nLvl;
				if (acnt.ActiveLevels.TryGetValue(int.Parse(a[1]), out nLvl))
					row[11] = nLvl.ToString();
				list.Add(row);
			}
			return list;
		}

		// icd one level up, priced as CActiveItemVO.Gold and Dia: gold while the account's level is above the item's, else diamonds.
		// rows: ret, diamonds used (1) or not (0), diamonds, action (the item code), account row, active items
		private void UpgradeActiveSkill(Account acnt, XElement req, Rows rows)
		{
			int nItemCd = Int(req, "icd");
			string[] a = ActiveRows(acnt).Find(r => r[1] == nItemCd.ToString());
			if (a == null)
			{
				rows.Add(ERR_GOODS).Add("no active item " + nItemCd);
				return;
			}
			int nLvl = int.Parse(a[11]);
			int nGold = (int)Math.Ceiling((Math.Pow(nLvl + 1, 3) + 10 * Math.Pow(nLvl + 1, 2) - nLvl + 1 - 10) / 100f) * 100;
			int nDia = (int)Math.Ceiling(nGold / 1000f);
			bool bDia = AccountLevel(acnt.Exp) <= nLvl;
			if (bDia ? acnt.Diamond < nDia : acnt.Gold < nGold)
			{
				rows.Add(ERR_MONEY).Add("not enough " + (bDia ? "diamonds" : "gold"));
				return;
			}
			if (bDia)
				acnt.Diamond -= nDia;
			else
				acnt.Gold -= nGold;
			acnt.ActiveLevels[nItemCd] = nLvl + 1;
			rows.Add(RET_OK).Add(bDia ? 1 : 0).Add(acnt.Diamond).Add(nItemCd).Add(acnt.Row());
			rows.List(ActiveRows(acnt), false);
		}

		// a hero's buff skill, kept at [15] (1 at first)
		private static string Act(string[] h)
		{
			return h.Length > 15 ? h[15] : "1";
		}

		// hno's buff skill becomes icd, for MaxEnchant * (MaxEnchant + 1) / 2 diamonds (the character's max enchant).
		// rows: ret, diamonds, diamonds used, account row, the hero's 13 fields
		private void SetActiveItem(Account acnt, XElement req, Rows rows)
		{
			string[] h = FindHero(acnt, Int(req, "hno"));
			int nItemCd = Int(req, "icd");
			if (h == null || m_seed.Rows("actives").Find(r => r[1] == nItemCd.ToString()) == null)
			{
				rows.Add(ERR_HERO).Add("no hero " + Int(req, "hno") + " or active item " + nItemCd);
				return;
			}
			int nMax = int.Parse(Character(h, "H")[6]);
			int nCost = nMax * (nMax + 1) / 2;
			if (acnt.Diamond < nCost)
			{
				rows.Add(ERR_MONEY).Add("not enough diamonds");
				return;
			}
			acnt.Diamond -= nCost;
			string[] changed = Grown(acnt, h, 16);
			changed[15] = nItemCd.ToString();
			string[] row = HeroRowOf(acnt, changed);
			Array.Resize(ref row, 13);
			rows.Add(RET_OK).Add(acnt.Diamond).Add(nCost).Add(acnt.Row()).Add(row);
		}

		// the dungeon's buff button: hno uses its buff skill icd. rows: ret
		private void UseActiveItem(Account acnt, XElement req, Rows rows)
		{
			string[] h = FindHero(acnt, Int(req, "hno"));
			if (h == null || Act(h) != Int(req, "icd").ToString())
			{
				rows.Add(ERR_HERO).Add("no hero " + Int(req, "hno") + " with active item " + Int(req, "icd"));
				return;
			}
			rows.Add(RET_OK);
		}

		#endregion

		#region Messages and treasure keys

		// rows: ret, server time, messages (seed [messages] regNo|dv (2 a notice)|contents|rollYn (Y: shown again))
		private void GetMessageList(Account acnt, XElement req, Rows rows)
		{
			rows.Add(RET_OK).Add(Now());
			rows.List(m_seed.Rows("messages"), false);
		}

		// icd: the key opened (10101 gold, 10102 silver, 10103 bronze); its box holds the seed's [keyrewards] keyCd|itemCd|count.
		// rows: ret, hero card (-1: none), item, count, account row, inventory
		private void SelectKeyReward(Account acnt, XElement req, Rows rows)
		{
			int nKey = Int(req, "icd");
			int nHave;
			string[] r = m_seed.Rows("keyrewards").Find(x => x[0] == nKey.ToString());
			if (r == null || !acnt.Items.TryGetValue(nKey, out nHave) || nHave < 1)
			{
				rows.Add(ERR_GOODS).Add("no key " + nKey);
				return;
			}
			acnt.Items[nKey] = nHave - 1;
			Reward(acnt, int.Parse(r[1]), int.Parse(r[2]));
			rows.Add(RET_OK).Add(-1).Add(r[1]).Add(r[2]).Add(acnt.Row());
			rows.List(ItemRows(acnt), false);
		}

		#endregion
	}
}
