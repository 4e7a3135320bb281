/// <summary>
/// Holds the Japanese text the client shows to players as public const strings, grouped by screen
/// under the ■ section markers, with no state and no methods. Callers read a constant by name, and
/// any constant with {0}-style slots is filled through composite formatting such as string.Format.
/// Bracketed six-digit hex codes like [FF8A00] start a colored run that [-] ends, and [b]…[/b]
/// marks bold, for a label that renders that markup. Because these are const, C# copies each value
/// into every compiled caller, so a changed value reaches another assembly only after that assembly
/// is rebuilt.
/// </summary>
public class CLang
{
	//■Intro
	public const string STR_INTRO_001 = "バージョンを確認中…({0}%)";
	/// <summary>
	/// Takes three arguments in this order: a percentage, then two numbers joined by a slash.
	/// Formatting it with 40, 2 and 5 gives "…40% 2/5". Supplying fewer than three arguments throws
	/// FormatException, because index 2 has no value.
	/// </summary>
	public const string STR_INTRO_002 = "アップデートパッチをダウンロード中… {0}% {1}/{2}";
	public const string STR_INTRO_003 = "スタートボタンをタッチしてください。";
	public const string STR_INTRO_004 = "Mobblo IDを読み込み中…";
	public const string STR_INTRO_005 = "ログインしてください。";
	public const string STR_INTRO_006 = "Mobblo情報を読み込み中…";
	public const string STR_INTRO_007 = "ゲーム情報を読み込み中…";
	public const string STR_INTRO_008 = "ダンジョン情報を読み込み中…";
	public const string STR_INTRO_009 = "ヒーロー情報を読み込み中…";
	/// <summary>
	/// Same text as STR_INTRO_009 with a percentage appended. The % sign is already in the string,
	/// so the argument must be a bare number: 60 gives "(60%)", while passing "60%" would show
	/// "60%%".
	/// </summary>
	public const string STR_INTRO_010 = "ヒーロー情報を読み込み中…({0}%)";
	/// <summary>
	/// Identical to STR_INTRO_007. Each is a separate constant, so editing one leaves the other
	/// unchanged.
	/// </summary>
	public const string STR_INTRO_011 = "ゲーム情報を読み込み中…";
	public const string STR_INTRO_012 = "ゲームアカウント情報を読み込み中…";
	public const string STR_INTRO_013 = "マップ情報作成中…({0}%)";
	public const string STR_INTRO_014 = "装備情報確認中…";
	/// <summary>
	/// Unlike its neighbours, this uses three ASCII dots and then a space, and the slot comes last.
	/// Whatever the caller passes is appended verbatim after that space.
	/// </summary>
	public const string STR_INTRO_015 = "更新ファイルのダウンロードを再試行中... {0}";
	/// <summary>
	/// Each \n is a line break inside the label. A doubled \n\n leaves a blank line between the
	/// message and the follow-up sentence, and most dialogs below use the same layout.
	/// </summary>
	public const string STR_INTRO_016 = "Mobbloログインに失敗しました。\n\n再度お試しください。";
	/// <summary>
	/// Only the message is here. Ending the game is left to whatever code shows it.
	/// </summary>
	public const string STR_INTRO_017 = "サーバーが見つかりません。\nゲームを終了します。";
	
	//■Main
	public const string STR_MAIN_001 = "しばらくお待ちください";
    /// <summary>
    /// Character for character the same as STR_TEAM_MNGR_002.
    /// </summary>
    public const string STR_MAIN_002 = "チームが編成されていません。\nチームを編成してください。";
    /// <summary>
    /// The slot sits inside a colored run, so the caller's text is drawn in that color. The [-]
    /// after {0} ends the run and must stay, or the color would carry on into anything rendered
    /// after it.
    /// </summary>
    public const string STR_MAIN_003 = "(残り時間 [FF8A00]{0}[-])";
	/// <summary>
	/// The trailing space is part of the value, as in the other "Lv{0} " constants.
	/// STR_TEAM_MNGR_003 and STR_GUILD_BD_002 have no trailing space, so switching between them
	/// changes the spacing of the output.
	/// </summary>
	public const string STR_MAIN_004 = "Lv{0} ";
    public const string STR_MAIN_005 = "トレジャーキーが不足しています。";
    public const string STR_MAIN_006 = "ゴールド";
    public const string STR_MAIN_007 = "ダイヤ";
    /// <summary>
    /// Formatting this yields only the argument's default text: an int 1500 becomes "1500", with no
    /// thousands separator and no unit.
    /// </summary>
    public const string STR_MAIN_008 = "{0}";
    public const string STR_MAIN_009 = "最大レベル到達";
    public const string STR_MAIN_010 = "必要プレイヤーLv{0}";
    public const string STR_MAIN_011 = "ゴールドが不足しています。";
    public const string STR_MAIN_012 = "ダイヤが不足しています。";
    /// <summary>
    /// Same text as STR_AREA_001.
    /// </summary>
    public const string STR_MAIN_013 = "チームが編成されていません。\n\nチーム管理に移動しますか？";
	/// <summary>
	/// English text, repeated as STR_GUILD_002.
	/// </summary>
	public const string STR_MAIN_014 = "Coming Soon";
    public const string STR_MAIN_015 = "バフスキルを強化しますか？";

    //■Area
    public const string STR_AREA_001 = "チームが編成されていません。\n\nチーム管理に移動しますか？";
    public const string STR_AREA_002 = "ヒーロースロットがいっぱいです。\n\n続けますか？";
    public const string STR_AREA_003 = "ゴールドが不足しています。";
    public const string STR_AREA_004 = "現在マスターはいません。";
    /// <summary>
    /// The cost of one diamond is written as fixed text, not a slot. The prompt therefore states
    /// the right cost only while the amount charged by the caller stays 1. STR_AREA_031 states 2
    /// and STR_GAME_001 repeats this text.
    /// </summary>
    public const string STR_AREA_005 = "ウィングが不足しているため\nダンジョンに挑戦できません。\n\nダイヤ1個を消費して挑戦しますか？";
    /// <summary>
    /// Two arguments with a literal colon between them. Formatting with 3 and 7 gives "記録 3:7",
    /// with no zero padding, so any padding has to be in the arguments.
    /// </summary>
    public const string STR_AREA_006 = "記録 {0}:{1}";
    public const string STR_AREA_007 = "記録なし";
    public const string STR_AREA_008 = "ゴールドが不足しています。";
    /// <summary>
    /// Extends STR_AREA_006 with a third slot after a space. STR_AREA_010 uses the same three-slot
    /// layout with a different prefix, so the same argument list works for both.
    /// </summary>
    public const string STR_AREA_009 = "記録 {0}:{1} {2}";
    public const string STR_AREA_010 = "最高記録 {0}:{1} {2}";
    public const string STR_AREA_011 = "ブーストアイテムを選択してください。";
    public const string STR_AREA_012 = "最大レベル達成報酬が\nポストに送付されました。";
    /// <summary>
    /// STR_AREA_013, STR_AREA_014, STR_PLAY_RESULT_002 and STR_PLAY_RESULT_003 all hold this same
    /// text.
    /// </summary>
    public const string STR_AREA_013 = "スロットがいっぱいです。\n\n続けますか？";
    public const string STR_AREA_014 = "スロットがいっぱいです。\n\n続けますか？";
    public const string STR_AREA_015 = "エリア{0}";
    public const string STR_AREA_016 = "Lv{0} ";
    public const string STR_AREA_017 = "チケットが不足しています。";
	/// <summary>
	/// The text has no unit around the slot, so the argument must already include its own time
	/// units. The same holds for the other "…まで{0}" and "{0}後" constants.
	/// </summary>
	public const string STR_AREA_018 = "ランキング初期化まで{0}";	
    public const string STR_AREA_019 = "ダイヤが不足しているため\n挑戦できません。";
    public const string STR_AREA_020 = "エリアクリア報酬が\nポストに送付されました。";
    
    public const string STR_AREA_021 = "エリアクリア報酬";
    public const string STR_AREA_022 = "最大レベル達成報酬";
    /// <summary>
    /// The argument is drawn in the [FFE035] color, and the text after the closing [-] returns to
    /// the label's default color.
    /// </summary>
    public const string STR_AREA_023 = "必要なヒーロー:[FFE035]{0}[-]";

    /// <summary>
    /// Ends with a space after the slot, which a trim would remove.
    /// </summary>
    public const string STR_AREA_024 = "ダンジョン終了まで残り{0} ";
    public const string STR_AREA_025 = "記録なし";
	public const string STR_AREA_026 = "挑戦条件を確認してください。";
	public const string STR_AREA_027 = "前のエリアをクリアすると\n挑戦できます。";
	public const string STR_AREA_028 = "挑戦可能時間が終了しています。";
	public const string STR_AREA_029 = "挑戦可能時間終了";
	public const string STR_AREA_030 = "ウィングが不足しているため\nダンジョンに挑戦できません。\n\nポストに移動しますか？";
	/// <summary>
	/// Names a cost of two diamonds as fixed text, unlike the one-diamond prompt in STR_AREA_005.
	/// Each message matches only the charge its caller applies.
	/// </summary>
	public const string STR_AREA_031 = "ウィングが不足しているため\n挑戦することができません。\n\nダイヤ2個を消費して\n挑戦しますか？";

	//■Team Manager
	public const string STR_TEAM_MNGR_001 = "ヒーロー {0}/{1}";
    public const string STR_TEAM_MNGR_002 = "チームが編成されていません。\nチームを編成してください。";
	public const string STR_TEAM_MNGR_003 = "Lv{0}";
	
	//■Bonus
	public const string STR_BONUS_001 = "アイテムを獲得しました。";
    
	//■Hero Enchant
    public const string STR_HERO_ENCH_001 = "{0} ヒーロー強化";
    public const string STR_HERO_ENCH_002 = "強化成功!";
    public const string STR_HERO_ENCH_003 = "強化に失敗しました。";
    public const string STR_HERO_ENCH_005 = "ゴールドが不足しています。";
    /// <summary>
    /// The required count of three remaining heroes is fixed text. STR_HERO_COMP_002 states four
    /// and STR_HERO_SELL_002 states three; each number only describes a limit that other code
    /// enforces.
    /// </summary>
    public const string STR_HERO_ENCH_006 = "素材ヒーローを除いた3体以上が\n残っている必要があります。";
    public const string STR_HERO_ENCH_007 = "最大強化済みです。";
    public const string STR_HERO_ENCH_008 = "素材として使用するヒーローを\n選択してください。";
    /// <summary>
    /// Takes two separate numbers joined by a literal hyphen: 2 and 5 give "2-5をクリアすると…".
    /// STR_HERO_ACT_001 and STR_HERO_EQMT_011 have the same text and slot order.
    /// </summary>
    public const string STR_HERO_ENCH_009 = "{0}-{1}をクリアすると\n使用できます。";
    public const string STR_HERO_ENCH_010 = "最大強化済みです。";
    public const string STR_HERO_ENCH_011 = "編成中のヒーローです。\n\n素材として使用しますか？";
    /// <summary>
    /// The parentheses, plus sign and percent sign are all fixed text. Passing 15 gives
    /// "(ボーナス+15%)".
    /// </summary>
    public const string STR_HERO_ENCH_012 = "(ボーナス+{0}%)";
    /// <summary>
    /// The constant name has two spaces before "=", which has no effect on the value. Like
    /// STR_HERO_ENCH_012, it expects a bare number.
    /// </summary>
    public const string STR_HERO_ENCH_013  = "ボーナス+{0}%増加";
    
    //Select Enchant
    public const string STR_HERO_ENCH_014 = "強化アイテムを選択してください。";
    public const string STR_HERO_ENCH_015 = "選択強化アイテムがありません。";


    //■Hero Composite
    public const string STR_HERO_COMP_001 = "最大レベル、最大強化達成で\n合成ができるようになります。";
    /// <summary>
    /// The threshold of four heroes appears only as fixed text here.
    /// </summary>
    public const string STR_HERO_COMP_002 = "合成を行うには4体以上の\nヒーローが残っている必要があります。";
    /// <summary>
    /// The rank ★7 is part of the message, not an argument.
    /// </summary>
    public const string STR_HERO_COMP_003 = "★7のヒーローは合成できません。";
    public const string STR_HERO_COMP_004 = "素材ヒーローを選択してください。";
    public const string STR_HERO_COMP_005 = "ゴールドが不足しています。";
    public const string STR_HERO_COMP_006 = "編成されているヒーローは\n合成できません。";
    public const string STR_HERO_COMP_007 = "編成されているヒーローは\n合成できません。";
    public const string STR_HERO_COMP_008 = "編成中のヒーローです。\n\n合成に使用しますか？";
    public const string STR_HERO_COMP_009 = "合成しますか？";
    public const string STR_HERO_COMP_010 = "ダイヤが不足しているため\n合成キャンセルができません。";
    public const string STR_HERO_COMP_011 = "ダイヤ消費で合成をキャンセルし\n合成実行前に戻ることができます。\n\n合成をキャンセルしますか？";

    //■Hero Jewel
    public const string STR_HERO_JWL_001 = "ジェムがありません。";
    /// <summary>
    /// {0} is shown on its own line after "売却:" and {1} is the gold amount. Swapping the two
    /// arguments would print the gold where the item list belongs.
    /// </summary>
    public const string STR_HERO_JWL_002 = "売却:{0}\n\n上記を売却して\n{1}ゴールドを獲得しました。";
    
    /// <summary>
    /// Sits under the jewel section, but its name follows a _JWL_COMP_ pattern instead of the
    /// numbering of STR_HERO_JWL_.
    /// </summary>
    public const string STR_HERO_JWL_COMP_001 = "ジェムが不足しています。";

    //■Hero Sell
    public const string STR_HERO_SELL_001 = "編成されているヒーローは\n売却できません。";
    public const string STR_HERO_SELL_002 = "残りのヒーローが3体の場合\n売却できません。";
    public const string STR_HERO_SELL_003 = "ヒーローを売却して\n{0}ゴールドを獲得しました。";
    /// <summary>
    /// {0} is what is being sold and {1} is the price in gold. STR_HERO_SELL_006 adds a formation
    /// warning in front but keeps the same slot order, so one argument list serves both.
    /// </summary>
    public const string STR_HERO_SELL_004 = "売却:{0}\n売却額:{1}ゴールド\n\n上記ヒーローを売却しますか？";
    public const string STR_HERO_SELL_005 = "編成されているヒーローは\n売却できません。";
    public const string STR_HERO_SELL_006 = "編成中のヒーローです。\n\n売却:{0}\n売却額:{1}ゴールド\n\n上記ヒーローを売却しますか？";

    //■Hero Random Level
    public const string STR_HERO_RND_LVL_001 = "ダイヤ{0}個を消費して\nジャンプLvUpをしますか？\n\n※1～9からランダムでLvUp";
    public const string STR_HERO_RND_LVL_002 = "ダイヤが不足しています。";
    public const string STR_HERO_RND_LVL_003 = "最大レベルに達しています。";
    /// <summary>
    /// English text with a plus sign before the slot: 4 gives "Level UP +4".
    /// </summary>
    public const string STR_HERO_RND_LVL_004 = "Level UP +{0}";

    //■Hero Action Skill
    public const string STR_HERO_ACT_001 = "{0}-{1}をクリアすると\n使用できます。";
    public const string STR_HERO_ACT_002 = "ダイヤが不足しています。";
    public const string STR_HERO_ACT_003 = "バフスキルを変更しますか？\n変更するとダイヤが消費されます。";


    //■Hero Equipment
    public const string STR_HERO_EQMT_001 = "装備無し";
    /// <summary>
    /// The plus sign is fixed text, so a negative argument renders badly: -5 gives "攻撃力+-5".
    /// STR_HERO_EQMT_003 and STR_HERO_EQMT_004 share this layout.
    /// </summary>
    public const string STR_HERO_EQMT_002 = "攻撃力+{0}";
    public const string STR_HERO_EQMT_003 = "防御力+{0}";
    public const string STR_HERO_EQMT_004 = "HP+{0}";
    /// <summary>
    /// Has two spaces between the count and the word, kept exactly as written.
    /// </summary>
    public const string STR_HERO_EQMT_005 = "x{0}  生成";
    public const string STR_HERO_EQMT_006 = "クリスタルが不足しています。";
    public const string STR_HERO_EQMT_007 = "ゴールドが不足しています。";
    
    /// <summary>
    /// The limit of two locks is fixed text here.
    /// </summary>
    public const string STR_HERO_EQMT_008 = "ロックは最大2か所まで可能です。";
	/// <summary>
	/// Only the diamond count varies. The line break falls after "ために".
	/// </summary>
	public const string STR_HERO_EQMT_009 = "装備をロックするために\nダイヤ{0}個を使用します。\n\n続けますか？";
    public const string STR_HERO_EQMT_010 = "装備がありません。";
    public const string STR_HERO_EQMT_011 = "{0}-{1}をクリアすると\n使用できます。";



    //■Play Result
    public const string STR_PLAY_RESULT_001 = "ヒーロースロットがいっぱいのため\nポストに送付されました。";
    public const string STR_PLAY_RESULT_002 = "スロットがいっぱいです。\n\n続けますか？";
    public const string STR_PLAY_RESULT_003 = "スロットがいっぱいです。\n\n続けますか？";
    public const string STR_PLAY_RESULT_004 = "ヒーロースロットがいっぱいです。\n\n続けますか？";
    
    public const string STR_PLAY_RESULT_005 = "Lv{0} ";

    /// <summary>
    /// Holds two separate colored runs: an [FF9E10] label and an [E50000] number. Each run ends
    /// with its own [-], so the plain text after the second run returns to the default color.
    /// STR_PLAY_RESULT_007 and STR_PLAY_RESULT_008 use the same pattern.
    /// </summary>
    public const string STR_PLAY_RESULT_006 = "[FF9E10]ダイヤ[-] [E50000]{0}[-]個がポストに送付されました。";
    public const string STR_PLAY_RESULT_007 = "現在の[FF9E10]傭兵利用券上限数[-]は [E50000]{0}[-]です。";
    public const string STR_PLAY_RESULT_008 = "現在の[FF9E10]クリスタルスロット数[-]は [E50000]{0}[-]です。";
    public const string STR_PLAY_RESULT_009 = "チケットスロットがいっぱいのため\nポストに送付されました。";

    /// <summary>
    /// The count is appended straight after the key name with no separator: 3 gives "ゴールドキー3". The
    /// two constants after it behave the same way.
    /// </summary>
    public const string STR_PLAY_RESULT_010 = "ゴールドキー{0}";
    public const string STR_PLAY_RESULT_011 = "シルバーキー{0}";
    public const string STR_PLAY_RESULT_012 = "ブロンズキー{0}";

    /// <summary>
    /// The emoticon holds no braces, so the string is safe as a format string. A literal brace
    /// added to this or any other constant here would have to be written as "{{" or "}}".
    /// </summary>
    public const string STR_PLAY_RESULT_013 = "残念、はずれ(>_<)";
    /// <summary>
    /// A line break splits the label from the "+{0}" value.
    /// </summary>
    public const string STR_PLAY_RESULT_014 = "ギルドボーナス\n+{0}";
	public const string STR_PLAY_RESULT_015 = "Max";
	public const string STR_PLAY_RESULT_016 = "レベルアップ報酬";
	public const string STR_PLAY_RESULT_017 = "ステータス増加";
	public const string STR_PLAY_RESULT_018 = "プレイヤーレベルアップ報酬が\nポストに送付されました。";
    public const string STR_PLAY_RESULT_019 = "傭兵利用券上限増加";
    public const string STR_PLAY_RESULT_020 = "クリスタルスロット上限増加";

    /// <summary>
    /// Appends a literal "(Max)" directly after the argument, with no space.
    /// </summary>
    public const string STR_PLAY_RESULT_021 = "{0}(Max)";
    public const string STR_PLAY_RESULT_022 = "ダンジョンマスター報酬が\nポストに送付されました。";
    public const string STR_PLAY_RESULT_023 = "ダンジョンマスター";
    /// <summary>
    /// Only the level is colored. The closing [-] comes before the space, so {1} is drawn in the
    /// default color.
    /// </summary>
    public const string STR_PLAY_RESULT_024 = "[FFC435]Lv{0}[-] {1}";
    public const string STR_PLAY_RESULT_025 = "イベントダンジョンではEXP獲得はありません。";
    /// <summary>
    /// Identical to STR_PLAY_RESULT_025.
    /// </summary>
    public const string STR_PLAY_RESULT_026 = "イベントダンジョンではEXP獲得はありません。";

    public const string STR_PLAY_RESULT_027 = "クリアを諦めると\nウィングが返却されます。";
    public const string STR_PLAY_RESULT_028 = "返却ウィング";

    //■Shop
    public const string STR_SHOP_001 = "購入";
    public const string STR_SHOP_002 = "購入";
    public const string STR_SHOP_003 = "購入";
    /// <summary>
    /// The parentheses and label are fixed text, and only the slot count varies.
    /// </summary>
    public const string STR_SHOP_004 = "(ウィングスロット:{0})";
    public const string STR_SHOP_005 = "(ヒーロースロット:{0})";

    public const string STR_SHOP_006 = "(Max)";

    /// <summary>
    /// Puts spaces around the slash, unlike the "{0}/{1}" form used elsewhere: 2 and 5 give "(2 /
    /// 5)".
    /// </summary>
    public const string STR_SHOP_007 = "({0} / {1})";
    public const string STR_SHOP_008 = "{0}後に再購入可能";
	/// <summary>
	/// The whole sentence is one colored run, so the argument inherits the [D278F0] color. The
	/// leading tabs in the declaration do not affect the value.
	/// </summary>
	public const string STR_SHOP_009		= "[D278F0]次のダイヤパッケージ送付まで{0}[-]";

    public const string STR_SHOP_010 = "{0}を購入しました。";
	public const string STR_SHOP_011 = "決済に失敗しました。";

    //■Shop Selected
    public const string STR_SHOP_SEL1_001 = "スロットがいっぱいのため\nこれ以上購入できません。\n\n拡張購入ページに移動しますか？";
    public const string STR_SHOP_SEL1_002 = "ポイントが不足しているため\n購入できません。\n\nフレンドページに移動しますか？";
    public const string STR_SHOP_SEL1_003 = "ダイヤが不足しているため\n購入できません。\n\nダイヤ購入ページに移動しますか？";

    public const string STR_SHOP_SEL2_001 = "ダイヤが不足しているため\nゴールドを購入できません。\n\nダイヤ購入ページに移動しますか？";
    public const string STR_SHOP_SEL2_002 = "{0}ゴールドを購入しました。";

    public const string STR_SHOP_SEL3_001 = "ダイヤが不足しているため\nウィングを購入できません。\n\nダイヤ購入ページに移動しますか？";
    public const string STR_SHOP_SEL3_002 = "ウィング{0}個を購入しました。";
    public const string STR_SHOP_SEL3_003 = "ポイントが不足しているため\nウィングを購入できません。\n\nフレンドページに移動しますか？";


    public const string STR_SHOP_SEL4_001 = "ダイヤが不足しているため\n拡張できません。\n\nダイヤ購入ページに移動しますか？";
    public const string STR_SHOP_SEL4_002 = "これ以上拡張できません。";
    public const string STR_SHOP_SEL4_003 = "拡張不可";

    public const string STR_SHOP_SEL4_004 = "ウィングスロットを拡張しました。";
    public const string STR_SHOP_SEL4_005 = "ヒーロースロットを拡張しました。";

    public const string STR_SHOP_SEL4_006 = "EXP増加効果が適用されました。";
    public const string STR_SHOP_SEL4_007 = "ダイヤが不足しているため\n購入できません。\n\nダイヤ購入ページに移動しますか？";

    public const string STR_SHOP_SEL5_001 = "ポイントが不足しているため\nクリスタルを購入できません。\n\nフレンドページに移動しますか？";
    public const string STR_SHOP_SEL5_002 = "クリスタル{0}個を購入しました。";
    public const string STR_SHOP_SEL5_003 = "スロットがいっぱいです。";
    public const string STR_SHOP_SEL5_004 = "ダイヤが不足しているため\nクリスタルを購入できません。\n\nダイヤ購入ページに移動しますか？";

    public const string STR_SHOP_SEL6_001 = "ダイヤ{0}個を購入しました。";
	/// <summary>
	/// States a fixed 50 diamonds on purchase. Together with the 30 diamonds a day for 30 days in
	/// STR_SHOP_DAILY_003, that gives 50 + 30 × 30 = 950, the total advertised in
	/// STR_SHOP_DAILY_004. Changing any one of these numbers makes the three texts disagree.
	/// </summary>
	public const string STR_SHOP_SEL6_002		= "ダイヤパッケージを購入しました。\n[FFB90F]ダイヤ50個[-]が\nポストに送付されました。";


	//■Shop Daily
	public const string STR_SHOP_DAILY_001      = "[FFB90F]購入時送付[-]";
	public const string STR_SHOP_DAILY_002      = "[FFB90F]ダイヤパッケージ[-]";
	public const string STR_SHOP_DAILY_003      = "ダイヤパッケージは30日間1日1回\n初回ログイン時にダイヤ30個が\nポストに送付されます。\n\n購入しますか？";
	/// <summary>
	/// The colored run sits inside the bold tags, and its [-] closes the color before [/b] closes
	/// the bold, so the two end in order.
	/// </summary>
	public const string STR_SHOP_DAILY_004      = "得られるダイヤ総数950個！\n[b][FFB90F]超お得[-][/b]なダイヤパッケージ";


	//■Shop Free
	public const string STR_SHOP_FREE_001       = "無料";
	public const string STR_SHOP_FREE_002       = "ランダムゲット";
    /// <summary>
    /// Both slots are inside one colored run: 2 and 5 give "ランダムゲット 2/5" in [DA70D6].
    /// </summary>
    public const string STR_SHOP_FREE_003       = "[DA70D6]ランダムゲット {0}/{1}[-]";
    public const string STR_SHOP_FREE_004       = "[DA70D6]{0}後に受け取り可能[-]";
	/// <summary>
	/// Takes the counts as arguments, while STR_SHOP_FREE_014 states the daily five as fixed text.
	/// </summary>
	public const string STR_SHOP_FREE_005       = "[FFB90F]今日の受け取り可能数 {0}/{1}[-]";
	public const string STR_SHOP_FREE_006       = "ランダムゲットをしますか？\n報酬はポストに送付されます。";
	public const string STR_SHOP_FREE_007       = "{0}を受け取りました。";

    public const string STR_SHOP_FREE_008       = "まだ受け取ることができません。";
    public const string STR_SHOP_FREE_009       = "今日はこれ以上受け取れません。";

    public const string STR_SHOP_FREE_010       = "[FFB90F]ヒーロー[-]獲得\n報酬がポストに送付されました。";
    public const string STR_SHOP_FREE_011       = "[FFB90F]{0}ゴールド[-]獲得\n報酬がポストに送付されました。";

    /// <summary>
    /// The two arguments are joined with no separator and followed by a space inside the colored
    /// run: "100" and "ゴールド" give "100ゴールド " in color.
    /// </summary>
    public const string STR_SHOP_FREE_012       = "[FFB90F]{0}{1} [-]獲得\n報酬がポストに送付されました。";

    public const string STR_SHOP_FREE_013       = "受け取る";
    /// <summary>
    /// The bold run opens before the colored run and closes after the line break, so the line break
    /// sits inside the bold run.
    /// </summary>
    public const string STR_SHOP_FREE_014       = "[b][FFB90F]1日5回ランダムゲット！\n[/b]一体何がでるかな？";

    
	//■Shop Gold Sum
    public const string STR_SHOP_GOLDSUM_001	= "[FFB90F]50,000～150,000ゴールド[-]の範囲からランダムで獲得";
    public const string STR_SHOP_GOLDSUM_002	= "下記の範囲からランダムで\nゴールドを獲得できます。\n[FFB90F]50,000～150,000ゴールド獲得[-]";
    /// <summary>
    /// A plain {0} with an int argument gives no group separators: 120000 shows as "120000" unless
    /// the caller passes text already formatted with commas.
    /// </summary>
    public const string STR_SHOP_GOLDSUM_003	= "[FFB90F]{0}ゴールド[-]を獲得しました。";
    public const string STR_SHOP_GOLDSUM_004	= "ゴールドガチャで運だめし\n[b][FFB90F]大当たり[-][/b]を引くのは君だ！";
	public const string STR_SHOP_GOLDSUM_005	= "[D278F0]当たり![-]";
	public const string STR_SHOP_GOLDSUM_006	= "[FF331E]大当たり!![-]";

	//■Shop Event
    public const string STR_SHOP_EVENT_001 = "新規特典ダイヤ50%増量終了まで残り[FFB90F]{0}[-]";
    /// <summary>
    /// A line break after every two characters turns each of these three badges into three short
    /// lines.
    /// </summary>
    public const string STR_SHOP_EVENT_002 = "新規\n特典\n+50%";
    public const string STR_SHOP_EVENT_003 = "初回\n購入\n+30%";
    public const string STR_SHOP_EVENT_004 = "初回\n特典\n+100%";

    public const string STR_SHOP_EVENT_005 = "[FFB90F]新規特典ダイヤ+{0}個[-]";
    public const string STR_SHOP_EVENT_006 = "[FFB90F]初回購入特典ダイヤ+{0}個[-]";

    public const string STR_SHOP_EVENT_007 = "[FFB90F]購入アイテム[-]";
    public const string STR_SHOP_EVENT_008 = "[FFB90F]新規特典[-]";
    public const string STR_SHOP_EVENT_009 = "[FFB90F]初回購入特典[-]";

    public const string STR_SHOP_EVENT_010 = "購入したダイヤはすぐに付与され\n特典はポストに送付されます。\n\n購入しますか？";
    /// <summary>
    /// {0} is the diamonds bought and {1} is the bonus sent to the post. STR_SHOP_EVENT_012, 015
    /// and 020 use the same order.
    /// </summary>
    public const string STR_SHOP_EVENT_011 = "ダイヤ{0}個を購入しました。\n新規特典ボーナスダイヤ{1}個が\nポストに送付されました。";
    public const string STR_SHOP_EVENT_012 = "ダイヤ{0}個を購入しました。\n初回購入ボーナスダイヤ{1}個が\nポストに送付されました。";
    public const string STR_SHOP_EVENT_013 = "[FFB90F]イベント購入ボーナス+ダイヤ {0}個[-]";
    public const string STR_SHOP_EVENT_014 = "[FFB90F]イベント購入ボーナス[-]";
    public const string STR_SHOP_EVENT_015 = "ダイヤ{0}個を購入しました。\n\nイベント購入ボーナスダイヤ{1}個を\nポストに送付しました。";

    public const string STR_SHOP_EVENT_016 = "イベントボーナス\n+{0}%";
    /// <summary>
    /// Identical to STR_SHOP_EVENT_013. STR_SHOP_EVENT_021 likewise repeats STR_SHOP_EVENT_014.
    /// </summary>
    public const string STR_SHOP_EVENT_017 = "[FFB90F]イベント購入ボーナス+ダイヤ {0}個[-]";
    public const string STR_SHOP_EVENT_018 = "[FFB90F]期間限定購入ボーナス[-]";
    public const string STR_SHOP_EVENT_019 = "[FFB90F]期間限定購入ボーナス+ダイヤ {0}個[-]";
    public const string STR_SHOP_EVENT_020 = "ダイヤ{0}個を購入しました。\n\n期間限定購入ボーナスダイヤ{1}個を\nポストに送付しました。";
    public const string STR_SHOP_EVENT_021 = "[FFB90F]イベント購入ボーナス[-]";

    public const string STR_SHOP_EVENT_051 = "[FFB90F]フレンド\nプレゼント[-]";
    public const string STR_SHOP_EVENT_052 = "[FFB90F]自分\n初回特典[-]";
    /// <summary>
    /// The slot comes after a blank line, so a whole second message can be appended. When that
    /// message is formatted first and passed in as the argument, any braces in its result are
    /// printed as-is, because arguments are not parsed as format strings.
    /// </summary>
    public const string STR_SHOP_EVENT_053 = "初回プレゼントのみボーナスダイヤが\n100%ポストに支給されます。\n\n{0}";
    /// <summary>
    /// Puts a message first and the bonus count second: "購入完了" and 10 give that text, a blank line,
    /// then the bonus line with 10.
    /// </summary>
    public const string STR_SHOP_EVENT_054 = "{0}\n\n初回特典ボーナスダイヤ{1}個が\nポストに送付されました。";
    public const string STR_SHOP_EVENT_055 = "[FFB90F]初回プレゼント特典ダイヤ+{0}個[-]";

    /// <summary>
    /// {0} is the bonus percentage and {1} is appended on the next line.
    /// </summary>
    public const string STR_SHOP_EVENT_056 = "イベントによりボーナスダイヤが\n{0}%ポストに支給されます。\n{1}";
    public const string STR_SHOP_EVENT_057 = "{0}\n\nボーナスダイヤ{1}個が\nポストに送付されました。";
	public const string STR_SHOP_EVENT_058		= "[FFB90F]自分\nイベントボーナス[-]";

	//■Shop Present
	public const string STR_SHOP_PRESENT_001    = "プレゼント対象\n{0}さん\nダイヤ{1}個をプレゼントしますか？";
	public const string STR_SHOP_PRESENT_002    = "プレゼント対象:{0}さん\n\nダイヤ{1}個をプレゼントしました。";
	public const string STR_SHOP_PRESENT_003    = "プレゼント";
    public const string STR_SHOP_PRESENT_004    = "リストに登録されている\nフレンドはいません。\n\nフレンドページに移動しますか？";
	public const string STR_SHOP_PRESENT_005    = "ショップ";
    public const string STR_SHOP_PRESENT_006    = "このアイテムはフレンドにダイヤを\nプレゼントするアイテムです。";
    public const string STR_SHOP_PRESENT_007    = "フレンドにプレゼントするために\nこのアイテムを購入しますか？";
    public const string STR_SHOP_PRESENT_008    = "注意!";



    //■Shop Hero
    public const string STR_SHOP_HERO_001		= "[FFB90F]★4~★7ランク[-]";
	public const string STR_SHOP_HERO_002		= "[FFB90F]★1~★5ランク[-]";
    public const string STR_SHOP_HERO_003       = "[FFB90F]★5ランク[-]";
    public const string STR_SHOP_HERO_004       = "[FFB90F]★5ヒーロー確定召喚![-]";
    
	//■Shop Gacha
    public const string STR_SHOP_GACHA_001		= "デッキ自動初期化まで残り[DA70D6]{0}[-]";
    public const string STR_SHOP_GACHA_002		= "購入";
    public const string STR_SHOP_GACHA_003		= "[FFB90F]★6を引く確率{0}%[-]";
    public const string STR_SHOP_GACHA_004		= "既に★6は引き当てました。";
    public const string STR_SHOP_GACHA_005		= "カード選択時、ダイヤを消費します。";
    /// <summary>
    /// Takes hours, minutes and seconds as three arguments with no padding: 5, 3 and 9 give
    /// "5時間3分9秒". Zero padding would need a format such as {1:00}, which is not present here.
    /// </summary>
    public const string STR_SHOP_GACHA_006		= "デッキ自動初期化まで\n[FFB90F]{0}時間{1}分{2}秒[-]";
    public const string STR_SHOP_GACHA_007		= "自動初期化まで残り\n[FFB90F]{0}時間{1}分{2}秒[-]";
    public const string STR_SHOP_GACHA_008		= "シャッフル";
    public const string STR_SHOP_GACHA_009		= "続けて引く";
    public const string STR_SHOP_GACHA_010		= "デッキ初期化";
    public const string STR_SHOP_GACHA_011		= "やめる";
    public const string STR_SHOP_GACHA_012      = "セブンガチャ";
	public const string STR_SHOP_GACHA_013		= "デッキを初期化しました。";
    /// <summary>
    /// The parenthesis on its own line is part of the confirmation text, and "\n\n" separates it
    /// from the question.
    /// </summary>
    public const string STR_SHOP_GACHA_014      = "初期化するとデッキが更新され\n新しいリストになります。\n(★6当選率も初期化されます)\n\n初期化しますか？";
    /// <summary>
    /// The colored run starts with a space before "必ず", and this space is drawn inside the bold
    /// text.
    /// </summary>
    public const string STR_SHOP_GACHA_015      = "7回以内に\n[b][FFB90F] 必ず★6[-][/b]ヒーローGet!";
    

    //■Bonus
    public const string STR_SHOP_BONUS_001      = "{0}%\nお得";

	//■Package
	public const string STR_SHOP_PACKAGE_001    = "初心者パッケージ";
	public const string STR_SHOP_PACKAGE_002    = "★5ヒーローガチャ券1個";
	public const string STR_SHOP_PACKAGE_003    = "プレミアムガチャ券3個";
	public const string STR_SHOP_PACKAGE_004    = "クリスタル1,000個";
	public const string STR_SHOP_PACKAGE_005    = "100,000ゴールド";
    public const string STR_SHOP_PACKAGE_006    = "アイテムはポストに送付されます。";
	public const string STR_SHOP_PACKAGE_007    = "初心者パッケージアイテムが\nポストに送付されました。";
	public const string STR_SHOP_PACKAGE_008    = "レベルアップパッケージ";
    public const string STR_SHOP_PACKAGE_009    = "★6ヒーローガチャ券1個";
	public const string STR_SHOP_PACKAGE_010    = "プレミアムガチャ券5個";
    public const string STR_SHOP_PACKAGE_011    = "ウィング300個";
    public const string STR_SHOP_PACKAGE_012    = "獲得EXP30%増加(5日)1個";
	public const string STR_SHOP_PACKAGE_013    = "獲得EXP30%増加は即時適用されます。";
	public const string STR_SHOP_PACKAGE_014    = "レベルアップパッケージアイテムが\nポストに送付されました。";
	public const string STR_SHOP_PACKAGE_015    = "EXP増加効果が適用されました。";
	public const string STR_SHOP_PACKAGE_016    = "強化パッケージ";
	public const string STR_SHOP_PACKAGE_017    = "★6ヒーローガチャ券2個";
	public const string STR_SHOP_PACKAGE_018    = "プレミアムガチャ券10個";
	public const string STR_SHOP_PACKAGE_019    = "ヒーロースロット拡張(4枠)";
	public const string STR_SHOP_PACKAGE_020    = "300,000ゴールド";
	/// <summary>
	/// The fallback of 30 diamonds appears here and again in STR_SHOP_PACKAGE_024, so both must
	/// change together to stay consistent.
	/// </summary>
	public const string STR_SHOP_PACKAGE_021    = "スロット拡張、EXP増加は即時適用されます\n(最大拡張済みの場合はダイヤ30個支給)";
	public const string STR_SHOP_PACKAGE_022    = "強化パッケージアイテムが\nポストに送付されました。";
	public const string STR_SHOP_PACKAGE_023    = "ヒーロースロットが拡張されました。";
	public const string STR_SHOP_PACKAGE_024    = "スロット最大拡張済みのため\nダイヤ30個がポストに\n送付されました。";
	public const string STR_SHOP_PACKAGE_025    = "EXP増加効果が適用されました。";
	public const string STR_SHOP_PACKAGE_026    = "初心者に便利なアイテムが\nつまったお得なパッケージ";
	public const string STR_SHOP_PACKAGE_027    = "育成に便利なアイテムが\nつまったお得なパッケージ";
	public const string STR_SHOP_PACKAGE_028    = "ヒーロー強化に便利なアイテムが\nつまったお得なパッケージ";

    /// <summary>
    /// Holds the game's title as fixed text. The same title also appears inside STR_TUTO_001 and
    /// STR_TUTO2_001.
    /// </summary>
    public const string STR_SHOP_NOTI_001       = "フリフオールスターズ";
    public const string STR_SHOP_NOTI_002       = "ダイヤパッケージの期限終了";
    public const string STR_SHOP_NOTI_003       = "ランダムゲット受け取りチャンス！";
    public const string STR_SHOP_NOTI_004       = "Newヒーロー実装！";

    //■Nickname
    public const string STR_NICK_001			= "名前は2～14文字で設定してください";
    public const string STR_NICK_002			= "既に使用されている名前です。";
    public const string STR_NICK_003			= "名前に禁止語句が含まれています。";

    //■Game
    public const string STR_GAME_001			= "ウィングが不足しているため\nダンジョンに挑戦できません。\n\nダイヤ1個を消費して挑戦しますか？";
    public const string STR_GAME_002			= "ゴールドが不足しています。";
    public const string STR_GAME_003			= "ダイヤが不足しています。";

    /// <summary>
    /// English result words without color, unlike the colored Win and Lose pairs in the Friend Pvp
    /// group.
    /// </summary>
    public const string STR_GAME_004			= "Lose";
    public const string STR_GAME_005			= "Win!";
    public const string STR_GAME_006			= "現在の最初のダンジョンのため\n前のダンジョンへは行けません。";
    public const string STR_GAME_007			= "現在の最終ダンジョンのため\n次のダンジョンへは行けません。";

    public const string STR_GAME_008			= "報酬を獲得しました。";
    
    
    public const string STR_GAME_009            = "ダイヤが不足しています。";

    public const string STR_GAME_010			= "ダイヤが不足しているため\n挑戦できません。";

    /// <summary>
    /// Identical to STR_AREA_030.
    /// </summary>
    public const string STR_GAME_011			= "ウィングが不足しているため\nダンジョンに挑戦できません。\n\nポストに移動しますか？";
    
	public const string STR_GAME_012			= "イベント";
    

    //■Post
    public const string STR_POST_001			= "x{0}";
    public const string STR_POST_002			= "差出人:{0}";
    /// <summary>
    /// The four unit strings here each wrap one number. They can be combined and passed into
    /// STR_POST_007: formatting STR_POST_004 with 3 and then STR_POST_007 with that result gives
    /// "残り3時間".
    /// </summary>
    public const string STR_POST_003			= "{0}日";
    public const string STR_POST_004			= "{0}時間";
    public const string STR_POST_005			= "{0}分";
    public const string STR_POST_006			= "{0}秒";
    public const string STR_POST_007			= "残り{0}";
    /// <summary>
    /// A fixed text used instead of a number, ending in a space.
    /// </summary>
    public const string STR_POST_008			= "1分未満 ";
    public const string STR_POST_009			= "期間満了";

    public const string STR_POST_010			= "ポイントがいっぱいです。";
    public const string STR_POST_011			= "ヒーロースロットがいっぱいです。";
    public const string STR_POST_012			= "スロットがいっぱいです。";
    public const string STR_POST_013			= "チケットスロットがいっぱいです。";
	/// <summary>
	/// The argument comes first, then a space and the word.
	/// </summary>
	public const string STR_POST_014		= "{0} 獲得";
    public const string STR_POST_015			= "ポストが空です。";
    public const string STR_POST_016			= "ウィング";
    public const string STR_POST_017			= "ソーシャルポイント";
	public const string STR_POST_018			= "クリスタル";


    //■Favor
	public const string STR_FVR_001       = "Start";
    public const string STR_FVR_002       = "レッドジェム";
    public const string STR_FVR_003       = "グリーンジェム";
    public const string STR_FVR_004       = "イエロージェム";
    /// <summary>
    /// These three tier words stand alone and take no arguments.
    /// </summary>
    public const string STR_FVR_005       = "下級";
    public const string STR_FVR_006       = "中級";
    public const string STR_FVR_007       = "上級";

    public const string STR_FVR_008       = "記録なし";

    //■Friends
    public const string STR_FRND_001		= "今日の送付可能回数:{0}/{1} ";
    public const string STR_FRND_002		= "フレンド : {0}人";
    public const string STR_FRND_003		= "今日の送付可能招待状:{0}/{1} ";
    /// <summary>
    /// The 5 SP amount is fixed text. The slots are, in order, the friend's name, then two counts
    /// shown as "{1}/{2}".
    /// </summary>
    public const string STR_FRND_004		= "プレゼント:{0}さん\n\n上記フレンドに5SPを送付しました。\n今日の残り送付可能回数{1}/{2} ";
    public const string STR_FRND_005		= "ゲームアカウントが存在しません。";
    public const string STR_FRND_006		= "今日の送付可能回数を\nすべて消費しました。";
    public const string STR_FRND_007		= "送付:{0}さん\n\n招待状を送りました。";
    public const string STR_FRND_008		= "招待状が不足しています。";
    public const string STR_FRND_009		= "傭兵利用券 {0}枚";
    public const string STR_FRND_010		= "Lv{0} ";
    public const string STR_FRND_011		= "{0}さん\n\n今日はこれ以上SPを受け取れません。";
    public const string STR_FRND_012		= "フレンド:{0}さん\n\n上記フレンドをリストに追加しました。";
    public const string STR_FRND_013		= "更新ボタンを押して\n新しいフレンドを作ろう！";
	public const string STR_FRND_014		= "検索結果がありません。";
	/// <summary>
	/// The trailing space after the count is part of the value.
	/// </summary>
	public const string STR_FRND_015		= "累積招待:{0} ";
    public const string STR_FRND_016		= "リストがありません。";
    public const string STR_FRND_017		= "検索結果がありません。";

    //■Achievement
    public const string STR_ACHV_001		= "進行クエスト : {0}";
    public const string STR_ACHV_002		= "クエスト報酬がポストに\n送付されました。";
    public const string STR_ACHV_003		= "有効期限が切れているため\n獲得できません。";
    public const string STR_ACHV_004		= "報酬獲得に失敗しました。";
    public const string STR_ACHV_005		= "スロットがいっぱいです。";
    public const string STR_ACHV_006		= "ポイントがいっぱいです。";
    /// <summary>
    /// English prefix and a space: 2 gives "ROUND 2".
    /// </summary>
    public const string STR_ACHV_007		= "ROUND {0}";
    
    
	//■Defense
    public const string STR_DEF_001		= "Start";
    public const string STR_DEF_002		= "ディフェンス成功";
    public const string STR_DEF_003		= "ディフェンス失敗";

    //■Tutorial
    public const string STR_TUTO_001		= "フリフオールスターズへようこそ。冒険へ旅立つ前に、今からチュートリアルダンジョンへ挑戦してみよう！";
    public const string STR_TUTO_002		= "全ての敵を倒せ！";
    public const string STR_TUTO_003		= "ポータルが開かない場合は、\n残っているモンスターを全て倒してみて！";
    public const string STR_TUTO_004		= "しっかり！もう一度試してみよう！";
    public const string STR_TUTO_005		= "これで一人前だね！お祝いに冒険に役立つアイテムをプレゼントするよ！";
    public const string STR_TUTO_006		= "これからもがんばって、最高の冒険者になってね！";
    public const string STR_TUTO_007		= "宝箱を攻撃すると、一定確率でフィーバーが発動するよ！\nフィーバーが発動したら、モンスターをさくさく倒しちゃおう！";

	//■Tutorial 2
	public const string STR_TUTO2_001		= "[6A3409]やっほー！私はアシスタントのベティだよ、よろしくね！ [E50000]フリフオールスターズ【FAS】[-]の世界へようこそ！";
	public const string STR_TUTO2_002		= "[6A3409]これから、この世界で最も基本的な[E50000]戦い方[-]を教えてあげるね！";
	public const string STR_TUTO2_003		= "[6A3409]まずは[E50000]移動[-]をしてみよう！目標地点をタッチすると移動することができるよ。";
	public const string STR_TUTO2_004		= "矢印の地点をタッチして、移動してみよう。";
	public const string STR_TUTO2_006		= "[6A3409]次は攻撃の仕方ね。攻撃したいモンスターを[E50000]タッチ[-]すると攻撃ができるよ。";
	public const string STR_TUTO2_007		= "モンスターをタッチして攻撃してみよう。";
	public const string STR_TUTO2_010		= "[6A3409]下の[E50000]攻撃（剣のマーク）ボタン[-]を使えば一番近くにいるモンスターに攻撃ができるよ。";
	public const string STR_TUTO2_011		= "攻撃ボタンをタッチしてみよう。";
	public const string STR_TUTO2_013		= "[6A3409]モンスターがたくさん！こんな時はヒーローが持つ強力な[E50000]ヒーロースキル[-]を使ってみて。";
	public const string STR_TUTO2_014		= "スキルボタンをタッチしてみよう。";
	public const string STR_TUTO2_017		= "[6A3409]やったね、モンスターを倒せたよ！";
	public const string STR_TUTO2_018		= "[6A3409]中央にある大きな[E50000]ボタン[-]をタッチするだけでも簡単に戦えちゃうから利用してみてね。";
	public const string STR_TUTO2_019		= "[6A3409]HPが少なくなったヒーローは、[E50000]左上の他のヒーローをタッチ[-]してみて。待機しているヒーローは徐々にHPが回復するよ。";
	public const string STR_TUTO2_020		= "他のヒーローをタッチしてチェンジしてみよう。";
	public const string STR_TUTO2_023		= "[6A3409]さあ、全ての準備ができたから、本番に入ってみよう！[E50000]ポータルをタッチして[-]移動してね。";
	public const string STR_TUTO2_024		= "ポータル地点をタッチして移動してみよう。";

	//■Tutorial 3
	public const string STR_TUTO3_001		= "[6A3409]これからが本番だよ！今回は[E50000]AUTOモード[-]で進んでみよう。";
	public const string STR_TUTO3_002		= "[6A3409]AUTOは[E50000]移動[-]と[E50000]通常攻撃[-]を自動的にしてくれるよ。でも[E50000]ヒーロースキル[-]は[E50000]オートにならない[-]から気をつけてね。";
    public const string STR_TUTO3_003		= "全てのモンスターを倒してみよう。";
	public const string STR_TUTO3_004		= "[6A3409]おつかれさま。これが基本的な戦い方だよ。";
	public const string STR_TUTO3_005		= "[6A3409]チュートリアルはこれでおしまい。次にロビーの説明をするからロビーに移動するね。";

	//■Tutorial Common
	public const string STR_TUTO_010		= "[ffb413]ヒーローチェンジ[-]";
	public const string STR_TUTO_011		= "[ffb413]ヒーロースキル[-]";
	public const string STR_TUTO_012		= "[ffb413]バフスキル[-]";
	public const string STR_TUTO_013		= "タッチ！タッチ！";
	public const string STR_TUTO_014		= "やってみて！";
	
	//■ChangeTutorial
	public const string STR_CHG_TUTO_001	= "[6A3409]ここはフリフオールスターズの基本となる[E50000]ロビー[-]だよ。チーム編成の為にチーム管理に移動してみよう。";
	public const string STR_CHG_TUTO_002	= "チーム管理ボタンをタッチしてみよう。";
	public const string STR_CHG_TUTO_003	= "[6A3409]新しいヒーローを用意したから、このヒーローを[E50000]入れ替え[-]してみて。";
	public const string STR_CHG_TUTO_004	= "チームに編成するヒーローを選択してみよう。";
	public const string STR_CHG_TUTO_005	= "編成ボタンをタッチしてみよう。";
	public const string STR_CHG_TUTO_006	= "入れ替えをするヒーローを選択してみよう。";
	public const string STR_CHG_TUTO_007	= "[6A3409]こうやってヒーローを編成して、チームを戦略的に編成していこう。";
	public const string STR_CHG_TUTO_008	= "[6A3409]チーム編成をしたからロビーに戻ろう！";
	public const string STR_CHG_TUTO_009	= "戻るボタンをタッチしてロビーに戻ろう。";
	

	//■EnchantTutorial
	public const string STR_ENCH_TUTO_000	= "[6A3409]基本中の基本！[E50000]強化[-]について教えてあげるね！強化メニューに移動してみよう。";
	/// <summary>
	/// The 【&lt;&gt;】 characters are literal text, not markup. Only square-bracket hex codes and
	/// the b tags act as markup.
	/// </summary>
	public const string STR_ENCH_TUTO_001	= "マップ移動ボタン【<>】をタッチしてみよう。";
	public const string STR_ENCH_TUTO_002	= "チーム管理ボタンをタッチしてみよう。";
	public const string STR_ENCH_TUTO_003	= "強化するヒーローをタッチしてみよう。";
	public const string STR_ENCH_TUTO_004	= "強化ボタンをタッチしてみよう。";
	public const string STR_ENCH_TUTO_005	= "[6A3409]強化は[E50000]他のヒーローを素材[-]として使用し強化を行うヒーローをより強くする方法だよ！";
	public const string STR_ENCH_TUTO_006	= "[6A3409]ヒーローのランクに応じて[E50000]強化可能回数[-]が決まっているよ。";
	public const string STR_ENCH_TUTO_007	= "[6A3409]用意した素材ヒーローを選択してみて。";
	public const string STR_ENCH_TUTO_008	= "素材として使用するヒーローをタッチしてみよう。";
	public const string STR_ENCH_TUTO_009	= "[6A3409]強化は[E50000]ランクが高いヒーロー[-]ほど[E50000]強化成功率[-]が上がるよ。";
	public const string STR_ENCH_TUTO_010	= "[6A3409]強化にはゴールドが必要だけど、チュートリアル進行中は[E50000]無料！[-]";
	public const string STR_ENCH_TUTO_011	= "強化ボタンをタッチしてみよう。";
	public const string STR_ENCH_TUTO_012	= "[6A3409]強化に成功すると、星の色が画面のように[E50000]黄色[-]に変わるよ。";
	public const string STR_ENCH_TUTO_013	= "[6A3409]ダンジョンに行き詰った時は強化でヒーローを強くしてみてね！";
	public const string STR_ENCH_TUTO_014	= "[6A3409]失敗ばかりした時は[E50000]強化成功率UP[-]をぜひ使ってみてね。";

	//■CompositeTutorial
	public const string STR_COMP_TUTO_001	= "[6A3409]いよいよ[E50000]ヒーロー合成[-]について学ぶ時が来たね！合成メニューに移動してみよう。";
	public const string STR_COMP_TUTO_002	= "[6A3409]合成は[E50000]最大レベル[-]と[E50000]最大強化[-]されたヒーローを上位ランクにすることができるよ。";
	public const string STR_COMP_TUTO_003	= "[6A3409]合成は[E50000]同ランク[-]ヒーローが[E50000]2体[-]必要だよ！";
	public const string STR_COMP_TUTO_004	= "合成するヒーローを選択してみよう。";
	public const string STR_COMP_TUTO_005	= "[6A3409]合成は[E50000]100%成功＆無料[-]。さぁ、合成ボタンをタッチしてみて。";
	public const string STR_COMP_TUTO_006	= "合成ボタンをタッチしてみよう。";
	public const string STR_COMP_TUTO_007	= "[6A3409]おめでとう！合成で新しいヒーローが召喚されたよ！";
	public const string STR_COMP_TUTO_008	= "[6A3409]合成で最高ランクのヒーローを目指してがんばってみてね！";
	
	//■EquipmentTutorial
	public const string STR_EQMT_TUTO_001	= "マップ移動ボタン【<>】をタッチしてみよう。";
	public const string STR_EQMT_TUTO_002	= "チーム管理ボタンをタッチしてみよう。";
	public const string STR_EQMT_TUTO_003	= "装備生成するヒーローをタッチしてみよう。";
	public const string STR_EQMT_TUTO_004	= "装備生成ボタンをタッチしてみよう。";
	public const string STR_EQMT_TUTO_005	= "[6A3409]装備生成はヒーローを強くする方法の一つだよ。";
	public const string STR_EQMT_TUTO_006	= "[6A3409]チュートリアルでは[E50000]クリスタル[-]消費無しだからさっそく試してみよう。";
	public const string STR_EQMT_TUTO_007	= "生成ボタンをタッチしてみよう。";
	/// <summary>
	/// Both the emphasised terms and the base text rely on the nested color runs described for the
	/// tutorial group.
	/// </summary>
	public const string STR_EQMT_TUTO_008	= "[6A3409]装備生成は[E50000]武器、盾、鎧[-]の生成/装備が同時に行わて更に一定確率で[E50000]オプション装備[-]ができるよ。";
	public const string STR_EQMT_TUTO_009	= "[6A3409]生成は全ての装備を上書きしちゃうから気に入った装備は[E50000]ロック[-]機能を利用してね。";
	public const string STR_EQMT_TUTO_010	= "[6A3409]じゃあ、さっそく[E50000]ロック[-]機能を試してみよっか？";
	public const string STR_EQMT_TUTO_011	= "ロックボタンをタッチしてみよう。";
	public const string STR_EQMT_TUTO_012	= "生成ボタンをタッチしてみよう。";
	public const string STR_EQMT_TUTO_013	= "[6A3409][E50000]ロック[-]した装備の保護ができたよ。";
	public const string STR_EQMT_TUTO_014	= "[6A3409]上位グレードの[E50000]装備生成[-]にチャレンジして、ヒーローを強くしてみてね！";
	public const string STR_EQMT_TUTO_015	= "[6A3409]基本的な戦い方を学んだところで[E50000]装備生成[-]について教えてあげるね。";
	public const string STR_EQMT_TUTO_016	= "[6A3409]装備生成には[E50000]クリスタル[-]が必要だよ。さっそく装備[E50000]生成[-]に移動してみよう。";

	
	//■Action Guide
	public const string STR_ACT_GUIDE_001	= "[6A3409][E50000]バフスキル[-]は強化することでより強くなるよ。";
	public const string STR_ACT_GUIDE_002	= "[6A3409]バフスキルの[E50000]強化[-]はプレイヤーのレベルに応じて可能で、ダイヤを使えば制限なくできちゃう。";
	public const string STR_ACT_GUIDE_003	= "[6A3409]バフスキルは[E50000]ヒーロー情報[-]で任意のバフスキルに[E50000]変更[-]することもできるよ。";

	//■ShopGuide
	public const string STR_SHOP_GUIDE_001	= "[6A3409]ショップでは、ダイヤで[E50000]プレミアムガチャ[-]やソーシャルポイント(SP)でノーマルガチャができるよ。";
	public const string STR_SHOP_GUIDE_002	= "[6A3409]また、[E50000]ウィングスロット[-]や[E50000]ヒーロースロット拡張[-]、[E50000]EXP増加ポーション[-]など、便利アイテムも盛りだくさん。";
	public const string STR_SHOP_GUIDE_003	= "[6A3409]そして、[E50000]ウィング[-]や[E50000]ゴールド[-]、[E50000]クリスタル[-]、[E50000]ダイヤ[-]もあるからぜひ使ってみてね。";
	
	//■Dungeon Guide
	public const string STR_DGN_GUIDE_001	= "[6A3409]右下の[E50000]スタート[-]ボタンでさまざまな[E50000]プレイモード[-]が選べるからさっそく試してみよう！";
	public const string STR_DGN_GUIDE_002	= "スタートボタンをタッチしてみよう。";
	public const string STR_DGN_GUIDE_003	= "ダンジョンを選択してみよう。";
	public const string STR_DGN_GUIDE_004	= "[6A3409]FASでは複数のエリアと複数の[E50000]ダンジョン[-]で構成されているよ。";
	public const string STR_DGN_GUIDE_005	= "[6A3409]それじゃあ最初のダンジョンに挑戦してみよっか？";
	public const string STR_DGN_GUIDE_006	= "最初のダンジョンを選択してください。";
	public const string STR_DGN_GUIDE_007	= "挑戦するボタンをタッチしてみよう。";

	//■Error
	public const string STR_ERR_001			= "ネットワークとの接続が\n切断されました。\n\nもう一度接続しますか？";

	//■Effect
	public const string STR_EFF_001 = "[FF3C00]Atk Down[-]";
    public const string STR_EFF_002 = "[FF3C00]Def Down[-]";
    public const string STR_EFF_003 = "[FF3C00]Atk Spd Down[-]";
    public const string STR_EFF_004 = "[FF3C00]Mov Spd Down[-]";
    public const string STR_EFF_005 = "[FF3C00]感電[-]";
    public const string STR_EFF_006 = "[FF3C00]恐怖[-]";
    public const string STR_EFF_007 = "[FF3C00]気絶[-]";
    public const string STR_EFF_008 = "[FF3C00]凍結[-]";
    public const string STR_EFF_009 = "[FF3C00]中毒[-]";
    public const string STR_EFF_010 = "[FF3C00]火傷[-]";
    public const string STR_EFF_011 = "[FF3C00]出血[-]";

    public const string STR_EFF_012 = "[00EA37]Atk Up![-]";
    public const string STR_EFF_013 = "[00EA37]Critical Up![-]";
    /// <summary>
    /// Has two spaces between "Def" and "Up!", unlike the other buff labels.
    /// </summary>
    public const string STR_EFF_014 = "[00EA37]Def  Up![-]";
    public const string STR_EFF_015 = "[00EA37]Atk Spd Up![-]";
    public const string STR_EFF_016 = "[00EA37]Mov Spd Up![-]";
    public const string STR_EFF_017 = "[00EA37]無敵発動![-]";
    public const string STR_EFF_018 = "[00EA37]ヒール![-]";
    public const string STR_EFF_019 = "[00EA37]スキルCD Reset![-]";
    public const string STR_EFF_020 = "[00EA37]タッグCD Reset![-]";
    public const string STR_EFF_021 = "[00EA37]キュア![-]";

    public const string STR_EFF_022 = "[FFA200]フィーバーモード![-]";
    public const string STR_EFF_023 = "[FFA200]ゴールドGet![-]";
    public const string STR_EFF_024 = "[FFA200]クリスタルGet![-]";
    public const string STR_EFF_025 = "[FFA200]ジェムGet![-]";
    public const string STR_EFF_026 = "[FFA200]ゴールドキーGet![-]";
    public const string STR_EFF_027 = "[FFA200]シルバーキーGet![-]";
    public const string STR_EFF_028 = "[FFA200]ブロンズキーGet![-]";

    /// <summary>
    /// Uses its own [FFF800] color, separate from the three effect groups above.
    /// </summary>
    public const string STR_EFF_029 = "[FFF800]BONUS TIME![-]";

    
	//■GameFriend
    public const string STR_GM_FRND_001			= "フレンドリストに追加しました。";
    public const string STR_GM_FRND_002			= "これ以上追加できません。";
    public const string STR_GM_FRND_003			= "既に追加されています。";
    public const string STR_GM_FRND_004			= "リストから削除しました。";
    /// <summary>
    /// "前" follows the slot directly, so the argument must carry its own time units.
    /// </summary>
    public const string STR_GM_FRND_005			= "最終ログイン{0}前";
    public const string STR_GM_FRND_006			= "自分をリストに追加できません。";
	public const string STR_GM_FRND_007			= "チームが編成されていないため\n模擬戦ができません。";
	public const string STR_GM_FRND_008			= "Lv{0} ";
    public const string STR_GM_FRND_009			= "{0}個";
    public const string STR_GM_FRND_010			= "チームが編成されていないため\n傭兵支援ができません。";
    public const string STR_GM_FRND_011			= "チームが編成されていないため\n傭兵登録ができません。";
    public const string STR_GM_FRND_012			= "傭兵利用券が不足しているため\n傭兵支援ができません。";
    public const string STR_GM_FRND_013			= "使用制限に達しているため\n傭兵支援ができません。";
    public const string STR_GM_FRND_014			= "傭兵利用券が不足しているため\n傭兵登録ができません。";
    public const string STR_GM_FRND_015			= "使用制限に達しているため\n傭兵登録ができません。";
    public const string STR_GM_FRND_016			= "傭兵利用者:{0}人";
    public const string STR_GM_FRND_017			= "解除:{0}さん\n\nフレンドリストから削除しますか？";
    public const string STR_GM_FRND_018			= "チームが編成されていないため\n模擬戦ができません。";
    /// <summary>
    /// The two-character minimum is fixed text, repeated in STR_GUILD_003.
    /// </summary>
    public const string STR_GM_FRND_019			= "検索は2文字からできます。";

    //■Friend Pvp
    public const string STR_FRND_PVP_001		= "[FFD250]Win[-]";
    public const string STR_FRND_PVP_002		= "[FF0000]Lose[-]";
    public const string STR_FRND_PVP_003		= "[FF9E10]Win!![-]";
    public const string STR_FRND_PVP_004		= "[DA0707]Lose[-]";

    //■Area Pvp
    public const string STR_AREA_PVP_001		= "{0}点";
    public const string STR_AREA_PVP_002		= "{0}勝";
    public const string STR_AREA_PVP_003		= "{0}回";
    public const string STR_AREA_PVP_004		= "{0}勝";
    public const string STR_AREA_PVP_005		= "{0}位";
    public const string STR_AREA_PVP_006		= "ブーストアイテムを選択してください。";
    
	public const string STR_AREA_PVP_007		= "チームを編成してください。";
    public const string STR_AREA_PVP_008		= "{0}連勝";
    /// <summary>
    /// The same output that STR_AREA_PVP_008 gives for 0, but with no formatting needed.
    /// </summary>
    public const string STR_AREA_PVP_009		= "0連勝";
    public const string STR_AREA_PVP_010		= "マッチング可能な相手がいません。\n暫くしてから挑戦してください。";
    /// <summary>
    /// The one-diamond cost is fixed text, as in STR_TEAM_BTL_003.
    /// </summary>
    public const string STR_AREA_PVP_011		= "チケットが不足しています。\nダイヤ1個を使用して挑戦しますか？";
    public const string STR_AREA_PVP_012		= "ダイヤが不足しています。";
    
	public const string STR_AREA_PVP_013		= "チームを編成してください。";
    public const string STR_AREA_PVP_014		= "{0}";
    /// <summary>
    /// Reports maintenance only; the check for it is made by the caller.
    /// </summary>
    public const string STR_AREA_PVP_015		= "現在メンテナンスのため\nアリーナに挑戦できません。";
	
	public const string STR_AREA_PVP_016		= "Lv{0} ";
	public const string STR_AREA_PVP_017		= "アリーナ";
    
    
    //■Free
    public const string STR_FREE_001		= "再挑戦";

	//■Guild
	public const string STR_GUILD_001			= "Lv{0} ";
	public const string STR_GUILD_002			= "Coming Soon";
	public const string STR_GUILD_003			= "検索は2文字からできます。";

	//■Guild Apply
	public const string STR_GUILD_APP_001		= "ギルド加入申請をしました。";
	public const string STR_GUILD_APP_002		= "既に加入申請したギルドです。";
	public const string STR_GUILD_APP_003		= "同時申請可能数を超えています。";
	public const string STR_GUILD_APP_004		= "ギルド申請者が上限に達しているため\nこれ以上申請ができません。";
	public const string STR_GUILD_APP_005		= "ギルド状況が変更されたため\n申請できませんでした。";
	public const string STR_GUILD_APP_006		= "エラーが発生しました。\n暫くしてからお試しください。";
	public const string STR_GUILD_APP_007		= "ギルドはありません。";
	public const string STR_GUILD_APP_008		= "検索結果はありません";
	public const string STR_GUILD_APP_009		= "申請中のギルドはありません。";
	public const string STR_GUILD_APP_010		= "既にギルドに加入しています。";

	//■Guild Invite
	public const string STR_GUILD_INV_001		= "招待されたギルドがありません。";
	public const string STR_GUILD_INV_002		= "該当ギルドの状態が変更され\n登録に失敗しました。";
	public const string STR_GUILD_INV_003		= "既にギルドに加入しています。";
	public const string STR_GUILD_INV_004		= "ギルド招待に成功しました。";
	public const string STR_GUILD_INV_005		= "ギルド招待に失敗しました。";
	
	//■Guild Delete Apply
	public const string STR_GUILD_DEL_APP_001	= "申請を解除しました。";
	public const string STR_GUILD_DEL_APP_002	= "ギルドが存在しません。";

	//■Guild Make
	public const string STR_GUILD_MK_001		= "ギルドを作成できません。\n作成条件を確認してください。";
	public const string STR_GUILD_MK_002		= "ネームは2～14文字で設定できます";
	public const string STR_GUILD_MK_003		= "エンブレムを選択してください。";
	public const string STR_GUILD_MK_004		= "紹介は2～30文字で設定できます";
	public const string STR_GUILD_MK_005		= "既にギルドに加入しています。";
	public const string STR_GUILD_MK_006		= "エラーが発生しました。\n暫くしてからお試しください。";
	public const string STR_GUILD_MK_007		= "ネームに禁止語句が\n使用されています。";
	public const string STR_GUILD_MK_008		= "ギルド紹介に禁止語句があります。";
	
	//■Guild Setting
	public const string STR_GUILD_SET_001		= "ギルド情報が変更されました。";
	public const string STR_GUILD_SET_002		= "ギルド情報変更権限がありません。";
	public const string STR_GUILD_SET_003		= "エラーが発生しました。\n暫くしてからお試しください。";
	public const string STR_GUILD_SET_004		= "ギルドを解体しますか？\n解体すると復旧できません。";
	public const string STR_GUILD_SET_005		= "メンバーが残っているため\nギルドを解体できません。";
	public const string STR_GUILD_SET_006		= "ギルド解体権限がありません。";
	public const string STR_GUILD_SET_007		= "ギルド紹介に禁止語句があります。";
	
	//■Guild Notice
	public const string  STR_GUILD_NOTI_001		= "{0}前";
	public const string  STR_GUILD_NOTI_002		= "ギルド情報変更権限がありません。";
	public const string  STR_GUILD_NOTI_003		= "エラーが発生しました。\n暫くしてからお試しください。";
	public const string  STR_GUILD_NOTI_004		= "これ以上登録できません。";
	public const string  STR_GUILD_NOTI_005		= "告知は2～30文字で設定できます";
	public const string  STR_GUILD_NOTI_006		= "告知に禁止語句があります。";

	//■Guild Member
	public const string STR_GUILD_MEM_001		= "メンバー:{0}";
	public const string STR_GUILD_MEM_002		= "追放者:{0}さん\n\nギルドから追放しますか？";
	public const string STR_GUILD_MEM_003		= "譲渡者:{0}さん\n\nマスターを譲渡しますか？";
	public const string STR_GUILD_MEM_004		= "ギルドから脱退しますか？";
	public const string STR_GUILD_MEM_005		= "マスター権限がありません。";
	public const string STR_GUILD_MEM_006		= "ギルドメンバーはいません。";
	public const string STR_GUILD_MEM_007		= "エラーが発生しました。\n暫くしてからお試しください。";
	public const string STR_GUILD_MEM_008		= "マスターは脱退できません。";
	public const string STR_GUILD_MEM_009		= "申請者:{0}さん\n\n加入申請を受諾しますか？";
	public const string STR_GUILD_MEM_010		= "申請者:{0}さん\n\n加入申請を拒否しますか？";
	public const string STR_GUILD_MEM_011		= "状態が変更されています。\n\n更新をしてからご確認ください。";
	public const string STR_GUILD_MEM_012		= "既にギルドに加入しています。";
	public const string STR_GUILD_MEM_013		= "ギルド最大人数を超えています。";
	public const string STR_GUILD_MEM_014		= "承認待機:{0}";
	
	
	//■Guild Attendance
	public const string STR_GUILD_ATTD_001		= "今日{0}人(昨日{1}人)";
	public const string STR_GUILD_ATTD_002		= "チェックボタンをタッチしてください。";
	public const string STR_GUILD_ATTD_003		= "次の出席チェック更新まで{0}";
	public const string STR_GUILD_ATTD_004		= "昨日出席{0}人";
	public const string STR_GUILD_ATTD_005		= "ギルド出席報酬が\nポストに送付されました。";
	public const string STR_GUILD_ATTD_006		= "条件を満たしていません。";
	public const string STR_GUILD_ATTD_007		= "出席報酬は送付済みです。";
	/// <summary>
	/// A literal "x", the count, a space, then the word.
	/// </summary>
	public const string STR_GUILD_ATTD_008		= "x{0} 報酬";
	public const string STR_GUILD_ATTD_009		= "出席チェックが完了しました。";
	
	//■Guild Building
	public const string STR_GUILD_BD_001 		= "効果適用中{0}個";
	public const string STR_GUILD_BD_002 		= "Lv{0}";
	public const string STR_GUILD_BD_003 		= "残り{0}";
	public const string STR_GUILD_BD_004 		= "必要ギルドLv{0}";
	/// <summary>
	/// The count and the action word are on two lines. STR_GUILD_BD_006 uses the same layout.
	/// </summary>
	public const string STR_GUILD_BD_005 		= "x{0}\nアップグレード";
	public const string STR_GUILD_BD_006 		= "x{0}\n効果適用";
	public const string STR_GUILD_BD_007 		= "ギルドポイントが不足しています。";
	public const string STR_GUILD_BD_008 		= "ギルドレベルが不足しているため\nアップグレードができません。";
	public const string STR_GUILD_BD_009 		= "ダイヤが不足しています。";
	public const string STR_GUILD_BD_010 		= "施設効果適用を開始しました。";
	public const string STR_GUILD_BD_011 		= "効果適用中です。";
	public const string STR_GUILD_BD_012 		= "効果適用条件に合いません。";
	public const string STR_GUILD_BD_013 		= "エラーが発生しました。\n暫くしてからお試しください。";
	
	//■Chat
	public const string STR_CHAT_001 			= "Ch.{0}";
	/// <summary>
	/// The whole notice is inside one colored run: 3 gives "Ch.3に入場しました。" in [FFC435].
	/// </summary>
	public const string STR_CHAT_002 			= "[FFC435]Ch.{0}に入場しました。[-]";
	public const string STR_CHAT_003 			= "ネットワークとの接続が\n切断されました。\n\nもう一度接続しますか？";
	public const string STR_CHAT_004 			= "サーバーに接続中です。\nしばらくお待ちください。";
	
	//■Collection
	public const string  STR_COLL_001		= "x{0} 再購入";
	/// <summary>
	/// Only the diamond count is a slot. The warning about level 1 and no enhancement is fixed
	/// text.
	/// </summary>
	public const string  STR_COLL_002		= "注意\n再購入はLv1、未強化の状態で\n購入が行われます。\n\nダイヤ{0}個で再購入しますか？";
	public const string  STR_COLL_003		= "ダイヤが不足しています。";
	public const string  STR_COLL_004		= "ヒーローを購入しました。";

	//■Push
	public const string STR_PUSH_001			= "確認";
	public const string STR_PUSH_002			= "お知らせ";

	//■Local Notification
	public const string STR_LOCAL_NOTI_001		= "ウィングチャージ完了！";
	public const string STR_LOCAL_NOTI_002		= "対戦チケットチャージ完了！";
	public const string STR_LOCAL_NOTI_003		= "施設効果残りわずか！({0})";
	public const string STR_LOCAL_NOTI_004		= "デイリー終了まで残り1時間！";
	/// <summary>
	/// A one-word label, like STR_LOCAL_NOTI_007 and STR_LOCAL_NOTI_009.
	/// </summary>
	public const string STR_LOCAL_NOTI_005		= "デイリー";
	public const string STR_LOCAL_NOTI_006		= "ポストに期限間近のアイテムあり！";
	public const string STR_LOCAL_NOTI_007		= "ポスト";
	public const string STR_LOCAL_NOTI_008		= "対戦チケットチャージ完了！";
	public const string STR_LOCAL_NOTI_009		= "アリーナ";
	
	//■GuildBattle
	public const string STR_GUILD_BTL_001			= "予期しないエラーが発生しました。\n\n時間をおいて再度お試しください。";
	/// <summary>
	/// Points the player to a help button at a fixed position, so the text stays correct only while
	/// that button keeps its place.
	/// </summary>
	public const string STR_GUILD_BTL_002			= "挑戦条件があわないため\n挑戦することができません。\n\nギルドバトルロビー右上のヘルプで\n挑戦条件を確認してください。";	
	public const string STR_GUILD_BTL_003			= "同じヒーローを重複して\n編成することはできません。";	
	public const string STR_GUILD_BTL_004			= "挑戦条件があわないため\n挑戦することができません。";
	public const string STR_GUILD_BTL_005			= "対戦ギルドが見つかりませんでした。";
	/// <summary>
	/// The count is followed directly by "回達成": 4 gives "4回達成".
	/// </summary>
	public const string STR_GUILD_BTL_006			= "{0}回達成";

	//■TeamBattle
	public const string STR_TEAM_BTL_001			= "マッチング可能な相手がいません。\n暫くしてから挑戦してください。";	
	public const string STR_TEAM_BTL_002			= "相手が見つかりませんでした。";
	public const string STR_TEAM_BTL_003			= "対戦チケットが不足しています。\nダイヤ1個を消費して挑戦しますか？";
	public const string STR_TEAM_BTL_004			= "ダイヤが不足しているためチームバトルに参加できません。";
	/// <summary>
	/// Relies on the argument for its units, like the other countdown texts.
	/// </summary>
	public const string  STR_TEAM_BTL_005		= "チームバトル初期化まで{0}";
	public const string  STR_TEAM_BTL_006		= "チームバトルのチームを編成してください。";
	public const string  STR_TEAM_BTL_007		= "予期しないエラーが発生しました。\n\n時間をおいて再度お試しください。";
	
	
	//■GuildShop
	public const string STR_GUILD_SHOP_001			= "テーマの購入に成功しました。";	
	public const string STR_GUILD_SHOP_002			= "ダイヤが不足しています。";	
	public const string STR_GUILD_SHOP_003			= "ショップ状態が変更され\n購入に失敗しました。";
	/// <summary>
	/// STR_GUILD_SHOP_004 and STR_GUILD_SHOP_005 are plain notices with no slots. Showing them is
	/// left to the caller.
	/// </summary>
	public const string STR_GUILD_SHOP_004			= "現在適用中のテーマです。";
	public const string STR_GUILD_SHOP_005			= "デフォルトのテーマです。";
	public const string STR_GUILD_SHOP_006			= "テーマが適用されました。";
	public const string STR_GUILD_SHOP_007			= "予期しないエラーが発生しました。\n\n時間をおいて再度お試しください。";

}
