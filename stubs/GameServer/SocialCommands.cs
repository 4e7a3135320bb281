// The stand-in of the game server: the commands of the achievement and friend screens.
using System.Collections.Generic;
using System.Xml.Linq;

namespace AllStars.Server
{
	public partial class GameServer
	{
		partial void AddSocialCommands(Dictionary<string, Handler> d)
		{
			d["GetAccountMasterAchieveList"] = GetAccountMasterAchieveList;
			d["ReceiveMasterAchieveRewards"] = ReceiveMasterAchieveRewards;
			d["GetGameFriendsList"] = GetGameFriendsList;
			d["GetSPointTodayCount"] = GetSPointTodayCount;
		}

		#region Achievements

		// the account's master achievements: achvNo|round|title|itemCd|itemCnt|contents|type|condition|target|count
		private List<string[]> Achieves(Account acnt)
		{
			return FirstLook(ref acnt.Achieves, "achieves");
		}

		// the account's own copy of a seed section's rows, taken at the first look
		private List<string[]> FirstLook(ref List<string[]> list, string sSection)
		{
			if (list == null)
			{
				list = new List<string[]>();
				foreach (string[] r in m_seed.Rows(sSection))
					list.Add((string[])r.Clone());
			}
			return list;
		}

		// the count an achievement has reached: dungeons cleared, heroes owned, monsters defeated, else its own count
		private static int AchieveCount(Account acnt, string[] a)
		{
			switch (a[6])
			{
			case "5":
				return acnt.Kills;
			case "2":
				return acnt.Cleared.Count;
			case "3":
				return acnt.Heroes.Count;
			default:
				return int.Parse(a[9]);
			}
		}

		// MakeAchieveMstVO: achvNo, round, count, status (R reward waits, I in progress), title, itemCd, itemCnt,
		// contents, type, condition, target
		private List<string[]> AchieveRows(Account acnt)
		{
			List<string[]> list = new List<string[]>();
			foreach (string[] a in Achieves(acnt))
			{
				int nCnt = AchieveCount(acnt, a);
				string sStt = nCnt >= int.Parse(a[8]) ? "R" : "I";
				list.Add(new string[] { a[0], a[1], nCnt.ToString(), sStt, a[2], a[3], a[4], a[5], a[6], a[7], a[8] });
			}
			return list;
		}

		// rows: ret, daily rewards waiting, account rewards waiting (AchieveCommands.cs), achievements
		private void GetAccountMasterAchieveList(Account acnt, XElement req, Rows rows)
		{
			rows.Add(RET_OK).Add(DailyRewardsWaiting(acnt)).Add(AcntRewardsWaiting(acnt));
			rows.List(AchieveRows(acnt), false);
		}

		// the reward of a reached achievement goes to the post box and the next round doubles the target.
		// rows: ret, reward item code, reward count (the screen shows them as the item received), achievements
		private void ReceiveMasterAchieveRewards(Account acnt, XElement req, Rows rows)
		{
			string[] a = Achieves(acnt).Find(x => x[0] == Int(req, "ano").ToString());
			if (a == null || AchieveCount(acnt, a) < int.Parse(a[8]))
			{
				rows.Add(ERR_GOODS).Add("no reward waits for achievement " + Int(req, "ano"));
				return;
			}
			PostReward(acnt, a[3], a[4], a[2] + " ROUND " + a[1], a[2]);
			a[1] = (int.Parse(a[1]) + 1).ToString();
			a[8] = (int.Parse(a[8]) * 2).ToString();
			rows.Add(RET_OK).Add(a[3]).Add(a[4]);
			rows.List(AchieveRows(acnt), false);
		}

		#endregion

		#region Friends

		// the account's game friends: acntNo|nickname|exp|userId|minutes since the last login
		private List<string[]> Friends(Account acnt)
		{
			return FirstLook(ref acnt.Friends, "friends");
		}

		// rows: ret, server time, friends (MakeFriendVO's 13 fields: acntNo, nickname, profile image, last login,
		// hearts, friend no, dv, use, exp, heroes, userId, guild code, emblem), ids given SP today (backquote joined)
		private void GetGameFriendsList(Account acnt, XElement req, Rows rows)
		{
			List<string[]> list = new List<string[]>();
			List<string[]> friends = Friends(acnt);
			for (int i = 0; i < friends.Count; i++)
			{
				string[] f = friends[i];
				list.Add(new string[] { f[0], f[1], "", LastLogin(Other(f[0])), "1", (i + 1).ToString(), "F", "Y", f[2], "1:2:3", f[3], "0", "0" });
			}
			rows.Add(RET_OK).Add(Now());
			rows.List(list, false);
			rows.Add(string.Join("`", SentToday(acnt, 1)));
		}

		// rows: ret, dv, SP given (or invitations sent, dv 2) today, ids given to, invitations in all (AddSPoint gives them)
		private void GetSPointTodayCount(Account acnt, XElement req, Rows rows)
		{
			List<string> sent = SentToday(acnt, Int(req, "dv"));
			rows.Add(RET_OK).Add(Int(req, "dv")).Add(sent.Count).Add(string.Join("`", sent)).Add(acnt.InviteTotal);
		}

		#endregion
	}
}
