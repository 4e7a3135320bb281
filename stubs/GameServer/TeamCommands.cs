// The stand-in of the game server: the commands of the team screen, the illustrated book and the post box.
using System;
using System.Collections.Generic;
using System.Xml.Linq;

namespace AllStars.Server
{
	public partial class GameServer
	{
		public const string ERR_HERO = "30";
		public const string ERR_POST = "40";

		// post rewards (item codes)
		private const int ITEM_GOLD = 0;
		private const int ITEM_DIAMOND = 20001;
		private const int ITEM_WING = 20002;
		private const int ITEM_SOCIAL = 30001;
		// a hero's card in a post: 40000 + its character
		private const int ITEM_CARD = 40000;

		partial void AddTeamCommands(Dictionary<string, Handler> d)
		{
			d["GetCharacterList"] = GetCharacterList;
			d["GetCharacterSkillList"] = GetCharacterSkillList;
			d["BuyCharacter"] = BuyCharacter;
			d["ExchangeHeroes"] = ExchangeHeroes;
			d["ReceiveItems"] = ReceiveItems;
			d["ReceivePostAllItems"] = ReceivePostAllItems;
		}

		#region Illustrated book

		// the book: the heroes' characters, then the seed's other characters, each as a hero seed row
		private List<string[]> BookCharacters()
		{
			List<string[]> list = new List<string[]>();
			HashSet<string> seen = new HashSet<string>();
			foreach (string[] h in m_seed.Rows("heroes"))
			{
				if (seen.Add(h[2]))
					list.Add(h);
			}
			foreach (string[] c in m_seed.Rows("characters"))
			{
				if (seen.Add(c[0]))
					list.Add(new string[] { "0", c[1], c[0], c[2], "1", "0", c[3], c[4], c[5], c[6] });
			}
			return list;
		}

		// the book's rows: 26 character fields, owned 1/0, highest owned level, index
		private List<string[]> CharacterListRows(Account acnt)
		{
			List<string[]> list = new List<string[]>();
			List<string[]> book = BookCharacters();
			for (int i = 0; i < book.Count; i++)
			{
				int nLevel = 0;
				bool bOwn = false;
				foreach (string[] h in acnt.Heroes)
				{
					if (h[2] == book[i][2])
					{
						bOwn = true;
						nLevel = Math.Max(nLevel, int.Parse(h[4]));
					}
				}
				list.Add(Concat(Character(book[i], "H"), new string[] { bOwn ? "1" : "0", nLevel.ToString(), i.ToString() }));
			}
			return list;
		}

		// rows: ret, the book's characters; no placeholder
		private void GetCharacterList(Account acnt, XElement req, Rows rows)
		{
			rows.Add(RET_OK);
			rows.List(CharacterListRows(acnt), false);
		}

		// rows: ret, character no, skills (25 fields)
		private void GetCharacterSkillList(Account acnt, XElement req, Rows rows)
		{
			int nCharcNo = Int(req, "cno");
			string[] charc = BookCharacters().Find(c => c[2] == nCharcNo.ToString());
			if (charc == null)
			{
				rows.Add(ERR_HERO).Add("no character " + nCharcNo);
				return;
			}
			List<string[]> skills = new List<string[]>();
			if (charc[9] != "0")
				skills.Add(Skill(charc[9]));
			rows.Add(RET_OK).Add(nCharcNo);
			rows.List(skills, false);
		}

		// cno: an owned character bought again, a Lv1 hero, for the diamonds of goods 10600 + its max enchant
		// (CCharacterVO.price). rows: ret, diamonds left, the new hero's rows (64 fields)
		private void BuyCharacter(Account acnt, XElement req, Rows rows)
		{
			string sCharNo = Int(req, "cno").ToString();
			string[] gds = Goods(10600 + MAX_ENCHANT);
			if (gds == null || acnt.Heroes.Find(h => h[2] == sCharNo) == null)
			{
				rows.Add(ERR_HERO).Add("no re-buy of character " + sCharNo);
				return;
			}
			if (acnt.Heroes.Count >= acnt.MaxSlot)
			{
				rows.Add(ERR_SLOT).Add("no free hero slot");
				return;
			}
			int nPrice = DiamondPrice(10600 + MAX_ENCHANT);
			if (acnt.Diamond < nPrice)
			{
				rows.Add(ERR_MONEY).Add("not enough diamonds");
				return;
			}
			acnt.Diamond -= nPrice;
			string[] hero = AddHero(acnt, sCharNo);
			rows.Add(RET_OK).Add(acnt.Diamond);
			rows.List(NewHeroRows(acnt, hero), false);
		}

		#endregion

		#region Team

		// hero hno1 into slot rno of the active team (its old slot takes the slot's hero); rno -1 takes it out; tt 1: the lobby guide's.
		// rows: ret, account row, team rows (team, slot, heroNo)
		private void ExchangeHeroes(Account acnt, XElement req, Rows rows)
		{
			int nHeroNo = Int(req, "hno1");
			int nSlot = Int(req, "rno");
			int[] team = acnt.TeamSlots()[acnt.ActiveTeam];
			if (FindHero(acnt, nHeroNo) == null || nSlot < -1 || nSlot >= team.Length)
			{
				rows.Add(ERR_HERO).Add("no hero " + nHeroNo + " or slot " + nSlot);
				return;
			}
			int nOld = Array.IndexOf(team, nHeroNo);
			if (nSlot == -1)
			{
				if (nOld >= 0)
					team[nOld] = 0;
			}
			else
			{
				if (nOld >= 0)
					team[nOld] = team[nSlot];
				team[nSlot] = nHeroNo;
			}
			if (Int(req, "tt") == 1)
				acnt.Missions[0] = "Y";		// the lobby's guided swap
			rows.Add(RET_OK).Add(acnt.Row());
			rows.List(TeamRows(acnt), false);
		}

		#endregion

		#region Post box

		// a post's reward reaches the account; the wings go to the platform's play points (the day's wing present received)
		private void Reward(Account acnt, int nItemCd, int nCnt)
		{
			switch (nItemCd)
			{
			case ITEM_GOLD:
				acnt.Gold += nCnt;
				break;
			case ITEM_DIAMOND:
				acnt.Diamond += nCnt;
				break;
			case ITEM_WING:
				AddWings(acnt, nCnt);
				Today(acnt);
				acnt.DailyCounts["wing post"] = 1;
				break;
			case ITEM_SOCIAL:
				acnt.SummonPoint += nCnt;
				break;
			default:
				acnt.AddItem(nItemCd, nCnt);
				break;
			}
		}

		// itms: the posts' numbers (':' or ',' between them).
		// rows: ret, alarms, account row, diamonds, new heroes (64 fields each, +empty), inventory (+empty), posts left,
		// posts (+empty), server time, received "itemCd:count:name" joined by '`'
		private void ReceiveItems(Account acnt, XElement req, Rows rows)
		{
			string[] arrNo = ((string)req.Attribute("itms") ?? "").Split(new char[] { ':', ',' }, StringSplitOptions.RemoveEmptyEntries);
			List<string> received = new List<string>();
			List<string[]> heroes = new List<string[]>();
			foreach (string sNo in arrNo)
			{
				string[] post = acnt.Posts.Find(p => p[0] == sNo);
				if (post == null)
				{
					rows.Add(ERR_POST).Add("no post " + sNo);
					return;
				}
			}
			foreach (string sNo in arrNo)
			{
				string[] post = acnt.Posts.Find(p => p[0] == sNo);
				int nItemCd = int.Parse(post[2]);
				// an item code 40000 + a character is its hero's card (CGameProxy's received heroes): the new heroes join the account
				bool bHero = nItemCd > ITEM_CARD && nItemCd < ITEM_CARD + 10000;
				for (int i = 0; bHero && i < int.Parse(post[3]); i++)
					heroes.Add(HeroRowOf(acnt, AddHero(acnt, (nItemCd - ITEM_CARD).ToString())));
				if (!bHero)
					Reward(acnt, nItemCd, int.Parse(post[3]));
				acnt.Posts.Remove(post);
				received.Add(post[2] + ":" + post[3] + ":" + post[7]);
			}
			rows.Add(RET_OK).Add(0).Add(acnt.Row()).Add(acnt.Diamond);
			rows.List(heroes, true);
			rows.List(ItemRows(acnt), true);
			rows.Add(acnt.Posts.Count);
			rows.List(acnt.Posts, true);
			rows.Add(Now());
			rows.Add(string.Join("`", received));
		}

		// idx: the post box tab (0 wings, 1 social points, 2 crystals): receives all its posts.
		// rows: ret, server time, count received, account row, inventory (+empty), posts
		private void ReceivePostAllItems(Account acnt, XElement req, Rows rows)
		{
			int[] arrTab = { ITEM_WING, ITEM_SOCIAL, ITEM_JEWEL };
			int nTab = Int(req, "idx");
			if (nTab < 0 || nTab >= arrTab.Length)
			{
				rows.Add(ERR_POST).Add("no tab " + nTab);
				return;
			}
			int nTot = 0;
			foreach (string[] post in acnt.Posts.FindAll(p => p[2] == arrTab[nTab].ToString()))
			{
				Reward(acnt, arrTab[nTab], int.Parse(post[3]));
				nTot += int.Parse(post[3]);
				acnt.Posts.Remove(post);
			}
			rows.Add(RET_OK).Add(Now()).Add(nTot).Add(acnt.Row());
			rows.List(ItemRows(acnt), true);
			rows.List(acnt.Posts, false);
		}

		#endregion
	}
}
