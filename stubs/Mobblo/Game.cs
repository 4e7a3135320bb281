// Stand-in for the Mobblo platform SDK (MobbloGameLib.Game): each call answers with
// Engine.UnitySendMessage(obj, method, answer) to the obj/method set before with Params. The signed-in
// user, play points, friends and notices come from the SDK's settings file (mobblo.json).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using LitJson;
using UnityEngine;

namespace MobbloGameLib
{
	public class Game
	{
		private const int kInvitesPerDay = 20;

		// params kept from call to call: the game and the signed-in session
		private static readonly string[] s_kept = { "gcd", "muid", "key" };

		private static Game s_instance;
		private static string s_sSettingsPath;

		private Dictionary<string, string> m_params = new Dictionary<string, string>();

		private string m_sMuid;
		private string m_sKey;
		private string m_sNickname;
		private string m_sProfileImage;
		private long m_lnCash;		// Mobblo cash is bought with money: none here
		private bool m_bSignedIn;

		private string m_sEnvFlag;
		private string m_sEnvType = string.Empty;
		private string m_sNotiRcvYn = "Y";
		private int m_nPoint;
		private int m_nPointMax;
		private int m_nTerm;
		private DateTime m_dtCharged = DateTime.UtcNow;
		private int m_nInviteTotal;
		private int m_nInviteToday;
		private List<JsonData> m_friends;
		private List<JsonData> m_notices;
		private long m_lnLogNo;
		private long m_lnPurchaseNo;

		public static Game Instance
		{
			get
			{
				if (s_instance == null)
					s_instance = new Game();
				return s_instance;
			}
		}

		/// The settings file: $MOBBLO_SETTINGS, else stubs/Mobblo/mobblo.json found above the program.
		public static string settingsPath
		{
			get
			{
				if (s_sSettingsPath == null)
					s_sSettingsPath = Environment.GetEnvironmentVariable("MOBBLO_SETTINGS");
				for (string s = AppContext.BaseDirectory; s_sSettingsPath == null && s != null; s = Path.GetDirectoryName(s))
					if (File.Exists(Path.Combine(s, "stubs/Mobblo/mobblo.json")))
						s_sSettingsPath = Path.Combine(s, "stubs/Mobblo/mobblo.json");
				return s_sSettingsPath;
			}
			set
			{
				s_sSettingsPath = value;
				s_instance = null;
			}
		}

		private Game()
		{
			string sPath = settingsPath;
			JsonData settings = sPath != null && File.Exists(sPath) ? JsonMapper.ToObject(File.ReadAllText(sPath)) : new JsonData();
			if (!settings.IsObject)
				settings = new JsonData();
			JsonData user = settings["user"];
			if (user != null && Str(user, "muid") != string.Empty)
			{
				m_sMuid = Str(user, "muid");
				m_sKey = Str(user, "key");
				m_sNickname = Str(user, "nickname");
				m_sProfileImage = Str(user, "profile_image");
				m_bSignedIn = true;
			}
			m_sEnvFlag = Str(settings, "env_flag", "REAL");
			JsonData point = settings["play_point"] ?? new JsonData();
			m_nPointMax = int.Parse(Str(point, "point_max", "5"));
			m_nPoint = Math.Min(m_nPointMax, int.Parse(Str(point, "point", m_nPointMax.ToString())));
			m_nTerm = int.Parse(Str(point, "term", "600"));
			JsonData invite = settings["invite"] ?? new JsonData();
			m_nInviteTotal = int.Parse(Str(invite, "total", "0"));
			m_nInviteToday = int.Parse(Str(invite, "today", "0"));
			m_friends = Items(settings["friends"]);
			m_notices = Items(settings["notices"]);
		}

		#region Helpers

		private static string Str(JsonData d, string sKey, string sDefault = "")
		{
			JsonData v = d.IsObject ? d[sKey] : null;
			return v == null ? sDefault : v.ToString();
		}

		private static List<JsonData> Items(JsonData array)
		{
			List<JsonData> list = new List<JsonData>();
			for (int i = 0; array != null && array.IsArray && i < array.Count; i++)
				list.Add(array[i]);
			return list;
		}

		public void Params(string sKey, string sValue)
		{
			m_params[sKey] = sValue ?? string.Empty;
		}

		/// The params of this call; afterwards only the kept ones stay.
		private Dictionary<string, string> TakeParams()
		{
			Dictionary<string, string> call = m_params;
			m_params = new Dictionary<string, string>();
			foreach (string sKey in s_kept)
			{
				string sValue;
				if (call.TryGetValue(sKey, out sValue))
					m_params[sKey] = sValue;
			}
			return call;
		}

		private static string Param(Dictionary<string, string> call, string sKey)
		{
			string sValue;
			return call.TryGetValue(sKey, out sValue) ? sValue : string.Empty;
		}

		private static void Answer(Dictionary<string, string> call, string sAnswer)
		{
			string sObj = Param(call, "obj");
			string sMethod = Param(call, "method");
			if (sObj != string.Empty && sMethod != string.Empty)
				Engine.UnitySendMessage(sObj, sMethod, sAnswer);
		}

		private static JsonData Result(bool bOk, string sMessage)
		{
			JsonData json = new JsonData();
			json["result"] = bOk ? "1" : "0";
			json["message"] = sMessage;
			return json;
		}

		private static void Answer(Dictionary<string, string> call, JsonData json)
		{
			Answer(call, json.ToJson());
		}

		// a JSON array of the rows (an empty one made as LitJSON users make it: add, then clear)
		private static JsonData Rows(params JsonData[] rows)
		{
			JsonData data = new JsonData();
			data.Add(null);
			data.Clear();
			foreach (JsonData row in rows)
				data.Add(row);
			return data;
		}

		private bool IsSession(Dictionary<string, string> call)
		{
			return m_bSignedIn && Param(call, "muid") == m_sMuid && Param(call, "key") == m_sKey;
		}

		private string LoginAnswer()
		{
			return m_bSignedIn ? m_sMuid + "," + m_sKey : string.Empty;
		}

		#endregion

		#region Start and sign-in

		public void InitSDK(bool bDebug)
		{
			Dictionary<string, string> call = TakeParams();
			Debug.Log("[Mobblo] InitSDK gcd=" + Param(call, "gcd"));
			Answer(call, Result(true, "success"));
		}

		public void GetGameEnvironment()
		{
			Dictionary<string, string> call = TakeParams();
			JsonData row = new JsonData();
			row["env_flag"] = m_sEnvFlag;
			JsonData json = Result(true, "success");
			json["data"] = Rows(row);
			Answer(call, json);
		}

		public void SetGameEnvironment()
		{
			Dictionary<string, string> call = TakeParams();
			m_sEnvType = Param(call, "type");
			JsonData json = Result(m_sEnvType != string.Empty, m_sEnvType != string.Empty ? "success" : "no type");
			Answer(call, json);
		}

		public void InitializeCheck(bool bShowUi)
		{
			Answer(TakeParams(), Result(true, "success"));
		}

		/// Answers "muid,key" of the signed-in user, or an empty string when nobody is signed in.
		public void Initialize(bool bShowUi)
		{
			Answer(TakeParams(), LoginAnswer());
		}

		/// Signs in the user of the settings file ("muid,key"); an empty answer when it holds none.
		public void Login()
		{
			Dictionary<string, string> call = TakeParams();
			m_bSignedIn = m_sMuid != null;
			Answer(call, LoginAnswer());
		}

		public void Logout()
		{
			Dictionary<string, string> call = TakeParams();
			m_bSignedIn = false;
			m_params.Remove("muid");
			m_params.Remove("key");
			Answer(call, Result(true, "success"));
		}

		public void GetGameUserInfo()
		{
			Dictionary<string, string> call = TakeParams();
			if (!IsSession(call))
			{
				JsonData fail = Result(false, "not logged in");
				fail["data"] = Rows();
				Answer(call, fail);
				return;
			}
			JsonData row = new JsonData();
			row["muid"] = m_sMuid;
			row["nickname"] = m_sNickname;
			row["profile_image"] = m_sProfileImage;
			row["cash"] = m_lnCash;
			JsonData json = Result(true, "success");
			json["data"] = Rows(row);
			Answer(call, json);
		}

		public void UpdGameUserNickName()
		{
			Dictionary<string, string> call = TakeParams();
			string sName = Param(call, "data");
			bool bOk = m_bSignedIn && sName != string.Empty;
			if (bOk)
				m_sNickname = sName;
			Answer(call, Result(bOk, bOk ? "success" : "no nickname"));
		}

		/// The Mobblo screen; closing it answers the session key.
		public void ShowMobblo()
		{
			Dictionary<string, string> call = TakeParams();
			Answer(call, m_bSignedIn ? m_sKey : string.Empty);
		}

		public void ShowWebView(string sUrl)
		{
			Dictionary<string, string> call = TakeParams();
			Debug.Log("[Mobblo] ShowWebView " + sUrl);
			Answer(call, Result(true, "success"));
		}

		#endregion

		#region Play points and cash

		// the points regained since the last charge, one a term, up to the maximum
		private void Recharge()
		{
			DateTime dtNow = DateTime.UtcNow;
			if (m_nPoint >= m_nPointMax)
			{
				m_dtCharged = dtNow;
				return;
			}
			int nGained = (int)((dtNow - m_dtCharged).TotalSeconds / m_nTerm);
			m_nPoint = Math.Min(m_nPointMax, m_nPoint + nGained);
			m_dtCharged = m_nPoint >= m_nPointMax ? dtNow : m_dtCharged.AddSeconds((double)nGained * m_nTerm);
		}

		public void GetGamePlayPoint()
		{
			Dictionary<string, string> call = TakeParams();
			Recharge();
			int nRemain = m_nPoint >= m_nPointMax ? 0 : Math.Max(0, m_nTerm - (int)(DateTime.UtcNow - m_dtCharged).TotalSeconds);
			JsonData row = new JsonData();
			row["point"] = m_nPoint;
			row["point_max"] = m_nPointMax;
			row["remain"] = nRemain;
			row["term"] = m_nTerm;
			JsonData json = Result(true, "success");
			json["data"] = Rows(row);
			Answer(call, json);
		}

		/// The platform's side of the game server: adds nPoint play points to the user (spends them when
		/// negative); false when it is not the signed-in user or the points are too few.
		public static bool AddPlayPoint(string sMuid, int nPoint)
		{
			Game game = Instance;
			if (sMuid != game.m_sMuid)
				return false;
			game.Recharge();
			if (game.m_nPoint + nPoint < 0)
				return false;
			game.m_nPoint += nPoint;
			return true;
		}

		public void UpdGameUserPlaypointMax()
		{
			Dictionary<string, string> call = TakeParams();
			int nAdd;
			bool bOk = int.TryParse(Param(call, "point"), out nAdd);
			if (bOk)
			{
				Recharge();
				m_nPointMax += nAdd;
			}
			JsonData row = new JsonData();
			row["point_max"] = m_nPointMax;
			JsonData json = Result(bOk, bOk ? "success" : "bad point");
			json["data"] = Rows(row);
			Answer(call, json);
		}

		/// Spends Mobblo cash: answers the purchase number, the game's transaction number and the cash left.
		public void UpdGameUserCash()
		{
			Dictionary<string, string> call = TakeParams();
			long lnSpend;
			bool bOk = m_bSignedIn && long.TryParse(Param(call, "cash"), out lnSpend) && lnSpend >= 0 && lnSpend <= m_lnCash;
			string sPurchaseNo = string.Empty;
			if (bOk)
			{
				m_lnCash -= long.Parse(Param(call, "cash"));
				sPurchaseNo = (++m_lnPurchaseNo).ToString();
			}
			long lnTrans;
			long.TryParse(Param(call, "no"), out lnTrans);
			JsonData data = new JsonData();
			data["purchase_no"] = sPurchaseNo;
			data["trans_no"] = lnTrans;
			data["cash"] = m_lnCash;
			JsonData json = Result(bOk, bOk ? "success" : "not enough cash");
			json["data"] = data;
			Answer(call, json);
		}

		/// The platform's purchase check: the stand-in takes no money, so it answers unpaid.
		public void Purchase()
		{
			Dictionary<string, string> call = TakeParams();
			JsonData extra = new JsonData();
			extra["purchase_yn"] = "N";
			JsonData json = Result(false, "purchase not completed");
			json["data"] = string.Empty;
			json["extra"] = extra;
			Answer(call, json);
		}

		#endregion

		#region Friends and notices

		public void GetGameUserFriend()
		{
			Dictionary<string, string> call = TakeParams();
			bool bPlaying = Param(call, "data").Split('|')[0] == "play";
			JsonData json = Result(m_bSignedIn, m_bSignedIn ? "success" : "not logged in");
			JsonData data = Rows();
			for (int i = 0; m_bSignedIn && i < m_friends.Count; i++)
			{
				JsonData friend = m_friends[i];
				if ((Str(friend, "play", "False") == "True") != bPlaying)
					continue;
				JsonData row = new JsonData();
				row["muid"] = Str(friend, "muid");
				row["nickname"] = Str(friend, "nickname");
				row["profile_image"] = Str(friend, "profile_image");
				data.Add(row);
			}
			json["data"] = data;
			Answer(call, json);
		}

		public void InviteFriend()
		{
			Dictionary<string, string> call = TakeParams();
			string sId = Param(call, "id");
			bool bFriend = false;
			for (int i = 0; i < m_friends.Count; i++)
				bFriend |= Str(m_friends[i], "muid") == sId;
			bool bOk = m_bSignedIn && bFriend && m_nInviteToday < kInvitesPerDay;
			if (bOk)
			{
				m_nInviteTotal++;
				m_nInviteToday++;
				Debug.Log("[Mobblo] InviteFriend " + Param(call, "type") + " " + sId + " " + Param(call, "nickname"));
			}
			Answer(call, Result(bOk, bOk ? "success" : "cannot invite"));
		}

		public void GetGameUserNotiList()
		{
			Dictionary<string, string> call = TakeParams();
			JsonData json = Result(true, "success");
			json["data"] = Rows(m_notices.ToArray());
			Answer(call, json);
		}

		/// Marks the notices read up to the number given in "point".
		public void DelGameUserNotiList()
		{
			Dictionary<string, string> call = TakeParams();
			long lnPoint;
			bool bOk = long.TryParse(Param(call, "point"), out lnPoint);
			if (bOk)
				m_notices.RemoveAll(notice => long.Parse(Str(notice, "noti_no", "0")) <= lnPoint);
			Answer(call, Result(bOk, bOk ? "success" : "bad point"));
		}

		#endregion

		#region Other APIs

		/// The SDK's other web APIs, by name.
		public void Invoke(string sApi)
		{
			Dictionary<string, string> call = TakeParams();
			JsonData json;
			JsonData data = new JsonData();
			switch (sApi)
			{
			case "GetGameUserNotiInfo":
				data["noti_rcv_yn"] = m_sNotiRcvYn;
				json = Result(true, "success");
				json["data"] = Rows(data);
				break;
			case "UpdGameUserNotiRcvYn":
				string sYn = Param(call, "data");
				json = Result(sYn == "Y" || sYn == "N", "noti_rcv_yn " + sYn);
				if (sYn == "Y" || sYn == "N")
					m_sNotiRcvYn = sYn;
				break;
			case "GetInviteCount":
				data["total"] = m_nInviteTotal;
				data["today"] = m_nInviteToday;
				json = Result(true, "success");
				json["data"] = data;
				break;
			case "AddPurchaseProcessLog":
				m_lnLogNo++;
				data["logNo"] = m_lnLogNo;
				data["developerPayload"] = m_lnLogNo + "`" + Param(call, "trn_no") + "`" + m_sMuid;
				json = Result(true, "success");
				json["data"] = data;
				break;
			case "UpdPurchaseProcessLogCancel":
			case "UpdPurchaseProcessLogFinish":
			case "AddPurchaseReceiptLog":
			case "AddPurchaseProcessErrorLog":
				Debug.Log("[Mobblo] " + sApi + " " + Describe(call));
				json = Result(true, "success");
				break;
			default:
				json = Result(false, "unknown api " + sApi);
				break;
			}
			Answer(call, json);
		}

		/// Analytics and local notifications handed to the SDK: one line each.
		public void SendSDKMsg(string sKind)
		{
			Dictionary<string, string> call = TakeParams();
			Debug.Log("[Mobblo] " + sKind + " " + Describe(call));
		}

		private static string Describe(Dictionary<string, string> call)
		{
			StringBuilder sb = new StringBuilder();
			foreach (KeyValuePair<string, string> kv in call)
			{
				if (Array.IndexOf(s_kept, kv.Key) >= 0)
					continue;
				if (sb.Length > 0)
					sb.Append(' ');
				sb.Append(kv.Key).Append('=').Append(kv.Value);
			}
			return sb.ToString();
		}

		#endregion
	}
}
