// The stand-in of the game server: the long rows (hero, monster, character, skill) built from the
// short seed rows, field for field as CGameProxy.MakeHeroVO / MakeMonsterVO / MakeCharacterVO / MakeSkillVO read them.
using System;
using System.Collections.Generic;

namespace AllStars.Server
{
	public partial class GameServer
	{
		// seed: no|name|charNo|model|level|exp|health|attack|defense|skillCd -> 26 character fields
		// (the attack, hit and critical effects, which the game instantiates at each blow, are named after the model)
		private static string[] Character(string[] s, string sType)
		{
			return new string[]
			{
				s[2], s[1], s[3], s[3], sType, "1", "5", s[7], "1", "1", "2", "0.1", s[8],
				"0.05", s[6], "3.5", s[3] + "_atk", "", s[3] + "_hit", s[3] + "_crt", "", "", "", "", "", "0",
			};
		}

		// 25 skill fields; a zero skill code when there is none
		private string[] Skill(string sSkillCd)
		{
			foreach (string[] k in m_seed.Rows("skills"))
			{
				if (k[0] == sSkillCd)
				{
					return new string[]
					{
						k[0], k[1], k[2], k[3], "1", k[4], "skill_" + k[0], "", "", "", "", "", "", k[1], k[5],
						"0", "1", "", "", "", "0", "", "0", "1", "0",
					};
				}
			}
			string[] none = new string[25];
			for (int i = 0; i < none.Length; i++)
				none[i] = i == 0 || i == 2 || i == 3 || i == 4 || i == 5 || i == 15 || i == 16 || i == 20 || i == 22 || i == 23 || i == 24 ? "0" : "";
			return none;
		}

		private static string[] Concat(params string[][] parts)
		{
			List<string> list = new List<string>();
			foreach (string[] p in parts)
				list.AddRange(p);
			return list.ToArray();
		}

		// the level's needed exp (to the next level's accumulated exp, as CLevelManager.GetExprRatio) and its start
		// from the seed's levels (level|exp|accumulated exp); the last level needs its own exp
		private string[] LevelExp(string sLvl)
		{
			string[] cur = m_seed.Rows("levels").Find(l => l[0] == sLvl);
			string[] next = m_seed.Rows("levels").Find(l => l[0] == (int.Parse(sLvl) + 1).ToString());
			if (cur == null)
				return new string[] { "0", "0" };
			return new string[] { next != null ? next[1] : cur[1], cur[2] };
		}

		// 13 hero fields (the enchant of GrowthCommands, the green and yellow stones of JewelCommands, the buff skill of LobbyCommands) + character (13..38) + skill (39..63)
		private string[] HeroRow(string[] h, int nUseIdx)
		{
			string[] lvl = LevelExp(h[4]);
			string[] hero = { h[0], h[1], h[5], nUseIdx.ToString(), h[4], lvl[0], lvl[1], Enchant(h).ToString(), EnchantPoint(h).ToString(), "30", Stone(h, 1), Stone(h, 2), Act(h) };
			return Concat(hero, Character(h, "H"), Skill(h[9]));
		}

		// a hero row with two fields after its 39 hero and character fields (team or heroNo or fighter, then slot), as the visit and the battles read it
		private string[] SlotHeroRow(string[] h, int nIdx, string sFirst, string sSlot)
		{
			string[] row = HeroRow(h, nIdx);
			return Concat(row[..39], new string[] { sFirst, sSlot }, row[39..]);
		}

		// 10 monster fields (type N, or the seed's: B a boss) + character (10..35) + skill (36..60)
		private string[] MonsterRow(string[] m)
		{
			string[] mon = { m[0], m[5], m[4], m.Length > 10 ? m[10] : "N", "1", "1", "10", "1", "1", "1" };
			return Concat(mon, Character(m, "M"), Skill(m[9]));
		}

		private List<string[]> HeroRows(Account acnt)
		{
			List<string[]> list = new List<string[]>();
			for (int i = 0; i < acnt.Heroes.Count; i++)
				list.Add(HeroRow(acnt.Heroes[i], i));
			return list;
		}

		private List<string[]> MonsterRows()
		{
			List<string[]> list = new List<string[]>();
			foreach (string[] m in m_seed.Rows("monsters"))
				list.Add(MonsterRow(m));
			return list;
		}

		// the teams' filled slots (team, slot, heroNo)
		private List<string[]> TeamRows(Account acnt)
		{
			List<string[]> list = new List<string[]>();
			int[][] teams = acnt.TeamSlots();
			for (int t = 0; t < teams.Length; t++)
			{
				for (int i = 0; i < teams[t].Length; i++)
				{
					if (teams[t][i] > 0)
						list.Add(new string[] { t.ToString(), i.ToString(), teams[t][i].ToString() });
				}
			}
			return list;
		}
	}
}
