using System;

#region Character sounds

/// <summary>
/// キャラクターの音 (PlaySoundHandler の番号)
/// 0-4: アニメーションイベント, 50-: ゲーム進行, 99: モンスター被打
/// </summary>
public static class CHARACTER_VOICE
{
	public const int RUN		= 0;	// 移動
	public const int ATTACK		= 1;	// 通常攻撃
	public const int ATTACK2	= 2;	// 通常被打撃
	public const int SKILL		= 3;	// スキル使用
	public const int DEAD		= 4;	// 死
	public const int LOSE		= 50;	// 試合に負ける
	public const int WIN		= 51;	// 試合に勝つ
	public const int LVUP		= 52;	// レベルアップ
	public const int HURRY		= 53;	// 残り時間
	public const int HPDN		= 54;	// HP減少
	public const int RTGOLD		= 55;	// ゴールド取得
	public const int OPRT		= 56;	// ポータル/箱オープン
	public const int WARN		= 57;	// 警告
	public const int BEACTV		= 58;	// アクティブアイテム
	public const int REVIVE		= 59;	// 復活
	public const int CRITICAL	= 60;	// クリティカル
	public const int CHARGE		= 61;	// キャラクター交代
	public const int SUMMON		= 62;	// 召喚
	public const int MON		= 99;	// モンスター被打
}

/// <summary>
/// キャラクターの処理別の音 (CHARACTER_VOICE と同じ番号)
/// </summary>
public enum EProcessType
{
	RUN			= CHARACTER_VOICE.RUN,
	ATTACK		= CHARACTER_VOICE.ATTACK,
	DAMAGE		= CHARACTER_VOICE.ATTACK2,
	SKILL		= CHARACTER_VOICE.SKILL,
	DEAD		= CHARACTER_VOICE.DEAD,
	ACTIVEITEM	= CHARACTER_VOICE.BEACTV,
	CRITICAL	= CHARACTER_VOICE.CRITICAL,
}

public static class ConstDef
{
	/// <summary>
	/// ダンジョンの音 (CHARACTER_VOICE と同じ番号)
	/// </summary>
	public enum SOUNDS
	{
		LOSE_01		= CHARACTER_VOICE.LOSE,
		WIN_01		= CHARACTER_VOICE.WIN,
		BUTTON_11	= CHARACTER_VOICE.LVUP,
		BOSS_CLEAR	= CHARACTER_VOICE.OPRT,
	}
}

/// <summary>
/// アニメーションイベントのエフェクト番号 (AnimationEffectHandler)
/// </summary>
public enum EEffectType
{
	ATTACK	= 1,	// 通常攻撃
	SKILL	= 2,	// スキル
}

/// <summary>
/// 投射体の陣営 (CProjectile.PVP: 1-プレイヤー 2-敵)
/// </summary>
public enum EGameType
{
	PVP	= 1,
}

#endregion

#region UI sounds

/// <summary>
/// PVP画面の効果音 (CPVPUIController.PlayEffectSound)
/// </summary>
public enum Sounds
{
	SLASH		= 1,
	ROUND		= 2,
	CHARACTER	= 3,
	WIN			= 4,
	RESULT_WIN	= 6,
	RESULT_LOSE	= 7,
	ORDER		= 8,
}

/// <summary>
/// ギルド画面の効果音 (CGuildMainController.PlaySound)
/// </summary>
public enum ESoundId
{
	UPGRADE		= 1,
	ACTIVATE	= 2,
}

/// <summary>
/// メイン画面の効果音 (CMainController.PlaySound)
/// </summary>
public static class SeValues
{
	public const int SoundCanccel	= 2;	// パッシブアイテム切替
}

/// <summary>
/// ショップの効果音 (CShopController.PlaySound)
/// </summary>
public static class CSoundController
{
	public static class Sfx
	{
		public const int GEM	= 3;	// 購入
	}
}

#endregion

#region Scenes and states

/// <summary>
/// メイン画面の状態 (CMainController.m_nScene)
/// </summary>
public enum Scenes
{
	HERO_INFO	= 15,
	VISIT		= 99,	// 他のシーンへ移動
}

/// <summary>
/// ギルド画面: 状態 (m_nScene), 建物コード, 施設効果の結果コード
/// </summary>
public enum EGuild
{
	// 状態
	GUILD_MAIN			= 0,
	GUILD_BD_LIST		= 12,
	GUILD_NOTICE		= 13,
	GUILD_BD_INFO		= 14,
	GUILD_BATTLE		= 15,
	GUILD_BATTLE_SEL	= 16,
	GUILD_SHOP_INFO		= 17,

	// 建物コード
	BD_TOWNHALL			= 1,
	BD_MARKET			= 2,
	BD_SHOP				= 3,
	BD_GUARD			= 4,

	// 施設効果の結果
	UK_GUILD_TOWNHALL	= -2,
	UK_GUILD_MARKET		= -3,
	NO_APPLIABLE_USER	= -4,
	UK_GUILD_USER		= -5,
	LACK_GUILD_POINT	= -6,
	ALREADY_ACTIVATED	= -7,
}

/// <summary>
/// ギルドの階級 (小さいほど上位)
/// </summary>
public enum EUnion
{
	GUILD_MASTER	= 0,
	GUILD_SUBOFFICE	= 1,
}

/// <summary>
/// サーバーの結果
/// </summary>
public enum RESPONSE
{
	SUCCESS	= 1,
}

public static class EState
{
	/// <summary>
	/// ミッションフラグの番号 (CGameProxy.Missions)
	/// </summary>
	public enum Mission_Completed
	{
		WAR	= 4,	// 勢力戦
	}
}

public static class ConstantValue
{
	/// <summary>
	/// ダイヤ使用フラグ
	/// </summary>
	public enum DIA_FLAG
	{
		USE	= 1,
	}
}

#endregion

#region Game constants

public static class CTutorialStatic
{
	/// <summary>
	/// 強化チュートリアルの段階 (CGameProxy.TutoEnchStep)
	/// </summary>
	public static class TutoEnchStep
	{
		public const int INTRODUCE_TUTORIAL	= 4;	// 強化の説明
	}
}

public static class CGameConstBasic
{
	public const int MAX_HERO_ENCH	= 7;	// 最大強化回数
}

public static class CLegendChkStatic
{
	public const int LEGEN_EQUIPMENT_CODE_NOMAL	= 0;	// レジェンドではない装備
}

#endregion
