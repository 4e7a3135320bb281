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
		}

		// rows: ret, new posts, event dungeons (+empty), the area and dungeon the account rules (0 0: none)
		private void GetRulerInfo(Account acnt, XElement req, Rows rows)
		{
			rows.Add(RET_OK);
			rows.Add(acnt.Posts.Count);
			rows.List(None(), true);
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

		// rows: ret, area, dungeon, ruler (no, nickname, play time, image, exp; no 0: none), mercenaries (none)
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
			rows.List(None(), false);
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
			rows.List(None(), true);
			rows.List(None(), false);
		}
	}
}
