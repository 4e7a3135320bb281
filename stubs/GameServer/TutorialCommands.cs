// The stand-in of the game server: the commands of the tutorial (the first play of a new player).
using System;
using System.Collections.Generic;
using System.Xml.Linq;

namespace AllStars.Server
{
	public partial class GameServer
	{
		partial void AddTutorialCommands(Dictionary<string, Handler> d)
		{
			d["GetDungeonStageList2"] = GetDungeonStageList2;
			d["UpdTutorial"] = UpdTutorial;
		}

		// a new account's tutorial flag: N (to play) for the users the seed's [tutorial] names, else the default
		private string FirstTutorial(string sUserId, string sDefault)
		{
			return m_seed.Rows("tutorial").Exists(r => r[0] == sUserId) ? "N" : sDefault;
		}

		// the tutorial's dungeon, after its portal (the client asks for area 0, dungeon 1).
		// rows: ret, tutorial heroes (+skill rows), stages (+empty), obstacles (+empty), monsters (+empty),
		// traps (+empty), stage monsters (+empty; a stage's first row names the stage), drop items
		private void GetDungeonStageList2(Account acnt, XElement req, Rows rows)
		{
			int nAreaCd = Int(req, "acd");
			int nDgnCd = Int(req, "dcd");
			List<string[]> stages = DungeonRows("stages", nAreaCd, nDgnCd);
			if (acnt.Tutorial != "N" || stages.Count == 0)
			{
				rows.Add(ERR_UNKNOWN).Add("no tutorial dungeon " + nAreaCd + "-" + nDgnCd);
				return;
			}
			rows.Add(RET_OK);
			rows.List(HeroRows(acnt), false);
			rows.List(stages, true);
			rows.List(None(), true);
			rows.List(MonsterRows(), true);
			rows.List(None(), true);
			rows.List(StageMonsterRows(nAreaCd, nDgnCd), true);
			rows.List(None(), false);
		}

		// the tutorial is done: the flag turns Y. rows: ret, account row
		private void UpdTutorial(Account acnt, XElement req, Rows rows)
		{
			acnt.Tutorial = "Y";
			rows.Add(RET_OK);
			rows.Add(acnt.Row());
		}
	}
}
