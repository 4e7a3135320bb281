/*
 * Holds game-wide constants and the server base address, read from the ALLSTARS_SERVER environment
 * variable with a local fallback; CMD_URL and AST_BDL_URL are rebuilt from SERVER_URL on each
 * read.
 */
using System;

/// <summary>
/// ゲーム全体の定数とサーバーアドレス
/// </summary>
public class CDefine
{
	// サーバーアドレスは設定（環境変数 ALLSTARS_SERVER）から: 既定はこのマシン
	public static string SERVER_URL = Environment.GetEnvironmentVariable("ALLSTARS_SERVER") ?? "http://127.0.0.1:8180/";

	public static string CMD_URL
	{
		get { return SERVER_URL + "cmd"; }
	}

	public static string AST_BDL_URL
	{
		get { return SERVER_URL + "bundle/"; }
	}

	public const string GAME_ID = "allstars";
	public const string CHAT_APP_ID = "allstars-chat";
	public const string MOBBLO_MODE = "real";
	public static string GAME_ENV = "";

	/// <summary>
	/// 課金商品（グッズ番号）
	/// </summary>
	public enum PRD
	{
		PRD_CASH_1 = 81,
		/// <summary>
		/// A member without a value is the previous one plus one, so PRD_CASH_2 is 82.
		/// </summary>
		PRD_CASH_2,
		PRD_CASH_3,
		PRD_CASH_4,
		PRD_CASH_5,
		PRD_CASH_PASS = 60,
		PRD_GIFT_1 = 1001,
		PRD_GIFT_2,
		PRD_GIFT_3,
		PRD_GIFT_4,
		PRD_GIFT_5,
		PRD_GOLDGACHA = 1101,
		PRD_RANDOMBOX = 11001,
		PRD_SET_BEGINER = 11101,
		PRD_SET_LEVELUP,
		PRD_SET_ENHANCE,
	}
}
