/*
 * Runs the shop screen: it holds the tab, goods and popup identifiers, caches scene objects, wires
 * the screen to CGameProxy.Instance events, and starts the card slot lottery view. Awake caches
 * transforms and prefabs under UI Root. Start loads sounds and an effect from asset bundles,
 * subscribes twelve handlers and draws the shop, and OnDestroy removes the same twelve. Update
 * runs every frame: Escape calls ProcessBack, and unless m_bIsBack is set it refreshes the
 * countdown labels for the tab in ShopIndex. For the lottery, HeroLotteryInfo sends a request; its
 * Finished handler refills the target and entry lists and calls SelectCardBegin, whose tweens call
 * SelectButtonBegin when they finish.
 */
using System;
using System.Collections.Generic;


using UnityEngine;

/// <summary>
/// ショップ画面制御クラス
/// </summary>
public partial class CShopController : MonoBehaviour {
    #region 定数
    /// <summary>
    /// スペシャルタブ
    /// </summary>
    public const int kSpecialTab = 1;

    /// <summary>
    /// 勇者抽出タブ
    /// </summary>
    public const int kHeroSummonTab = 2;

    /// <summary>
    /// 機能アイテムタブ
    /// </summary>
    public const int kFunctionalTab = 3;

    /// <summary>
    /// 翼商人タブ
    /// </summary>
    public const int kWingTab = 4;

    /// <summary>
    /// ゴールド＆クリスタルタブ
    /// </summary>
    public const int kGoldCristalTab = 5;

    /// <summary>
    /// ダイヤ販売タブ
    /// </summary>
    public const int kDiaTab = 6;

    /// <summary>
    /// 月間ダイヤパッケージSKU
    /// </summary>
    public const int kMonthlyDia = 60;

    /// <summary>
    /// 無料プレゼント
    /// </summary>
    public const int kFreeGift = 10901;

    /// <summary>
    /// ランダムボックス
    /// </summary>
    public const int kRandomBox = 11001;

    /// <summary>
    /// 初心者お得セット
    /// </summary>
    public const int kJuniorPack = 11101;

    /// <summary>
    /// レベル１０以上お得セット
    /// </summary>
    public const int kLvUpPack = 11102;

    /// <summary>
    /// エンチャントポイント増量１Ｄｙ
    /// </summary>
    public const int kEnchPack = 11103;

    /// <summary>
    /// 強化パック
    /// </summary>
    public const int kUpgradeBooster = 30;

    /// <summary>
    /// 強化パックEx
    /// </summary>
    public const int kUpgradeBooster2 = 38;

    /// <summary>
    /// 翼の宝袋
    /// </summary>
    public const int kWingBag = 31;

    /// <summary>
    /// 勇者の宝袋
    /// </summary>
    public const int kHeroBag = 32;

    /// <summary>
    /// 経験値増量
    /// </summary>
    public const int kExpPlus = 33;

    /// <summary>
    /// ゴールド商品
    /// </summary>
    public const int kGoldItem = 11;

    /// <summary>
    /// クリスタル商品
    /// </summary>
    public const int kCristalItem = 41;

    /// <summary>
    /// ゴールド召喚
    /// </summary>
    public const int kGoldSummon = 1101;

    /// <summary>
    /// ダイヤ商品
    /// </summary>
    public const int kDiaItem = 81;

    /// <summary>
    /// プレゼント商品
    /// </summary>
    public const int kDiaPresent = 1001;

    /// <summary>
    /// 確認ポップアップ
    /// </summary>
    public const int kConfirmPopup = 1;

    /// <summary>
    /// ダイヤ購入確認ポップアップ
    /// </summary>
    public const int kCautionDiaPopup = 2;

    /// <summary>
    /// 翼確認ポップアップ
    /// </summary>
    public const int kCautionHeroPopup = 3;

    /// <summary>
    /// 翼確認ポップアップ
    /// </summary>
    public const int kCautionSpPopup = 4;

    /// <summary>
    /// 勇者の宝袋確認ポップアップ
    /// </summary>
    public const int kConfirmHeroTimeExPopup = 5;

    /// <summary>
    /// 勇者の宝袋購入時確認ポップアップ
    /// </summary>
    public const int kCautionLotHeroPopup = 6;

    /// <summary>
    /// Nofrnd商品購入時確認ポップアップ
    /// </summary>
    public const int kCautionNofrndPopup = 7;

    /// <summary>
    /// サモン権再発行確認ポップアップ
    /// </summary>
    public const int kCautionHeroReissue = 8;

    /// <summary>
    /// ダイヤプレゼント確認ポップアップ
    /// </summary>
    public const int kCautionPresentPopup = 9;


    /// <summary>
    /// 新規商品ポイント％
    /// </summary>
    private const float m_fNewUserPurchaseRate = 0.5f;

    /// <summary>
    /// 初回商品ポイント％
    /// </summary>
    private const float m_fFirstPurchaseRate = 0.3f;
    #endregion

    #region フィールド
    // 変数
    private bool m_bEnabled = true;
    /// <summary>
    /// 画像が初めは縮小化しているので、画面サイズを元に戻すには、
    /// そのためのフィールド
    /// </summary>
    private bool m_bFirst = true;
    /// <summary>
    /// アラートを表示する時のタブを管理するフィールド
    /// </summary>
    private int m_nAlertState = 1;

    /// <summary>
    /// 購入結果表示用
    /// </summary>
    private Transform m_trnfRslt;

    /// <summary>
    /// ルートオブジェクト
    /// </summary>
    private Transform m_trnfRoot;
    /// <summary>
    /// トップUIオブジェクト
    /// </summary>
    private Transform m_trnfTopUI;

    /// <summary>
    /// ショップ用グリッドテーブル
    /// </summary>
    private Transform m_trnfGrid;

    /// <summary>
    /// 新規ユーザーかどうか判断するフィールド
    /// </summary>
    private bool m_bIsNewUser = true;

    /// <summary>
    /// 新規ユーザー用残り時間フィールド
    /// </summary>
    private int m_nEventRemainTime = 86400;

    /// <summary>
    /// デッキ自動初期化用残り時間フィールド
    /// </summary>
    private int m_nSummonRemainTime = 86400;

    /// <summary>
    /// ゲスト：フレンド招待の次の無料プレゼントの残り時間フィールド
    /// ノーマル：一定時間ごとに一つと無料＆条件を満たした時、一つのプレゼント
    /// の残り時間フィールド
    /// </summary>
    private int m_nFreeGiftRemainTime = 600;

    /// <summary>
    /// 翼召喚エフェクトのゲームオブジェクトプレハブリソース
    /// </summary>
    private Transform m_trnfSmmnPrf;

    /// <summary>
    /// 無料プレゼントが受け取り出来ること通知フィールド
    /// </summary>
    private bool m_bFreeGiftNoti = true;

    /// <summary>
    /// カード選択フラグ
    /// </summary>
    private bool m_bIsCardSelected = true;

    /// <summary>
    /// サモン場表示用OBJフィールド
    /// </summary>
    private Transform m_trnfSprtBg;
    #endregion

    #region プロパティ

    private int m_nScene;

    /// <summary>
    /// プロフィールグッズの商品テーブルのプレハブ
    /// </summary>
    private Transform m_trnfGdsPrf;

    /// <summary>
    /// Loaded in Awake from the ShopItem_long resource, alongside the short item prefab kept in
    /// m_trnfGdsPrf.
    /// </summary>
    private Transform m_trnfLongGdsPrf;

    /// <summary>
    /// フレンド商品テーブルのプレハブ
    /// </summary>
    private Transform m_trnfFrndItemPrf;

    /// <summary>
    /// 勇者のサモン開始時に出力させるサウンド
    /// </summary>
    private AudioClip m_auSmmnStart;

    /// <summary>
    /// 勇者のサモン結果に出力させるサウンド
    /// </summary>
    private AudioClip m_auSmmnResult;

    /// <summary>
    /// 購入時に出力させるサウンド
    /// </summary>
    private AudioClip m_auBuy;

    /// <summary>
    /// While true, Update rewrites the monthly diamond package labels under m_trnfSprtBg on every
    /// frame, so m_trnfSprtBg must already be assigned. Update clears the flag itself once the
    /// remaining time to FixMonth.ToDate comes back as an empty string.
    /// </summary>
    private bool m_bRemTime;

    /// <summary>
    /// カードスロットの最初の画面フィールド
    /// </summary>
    private Transform m_trnfCardSlot;

    /// <summary>
    /// カードサモン表示用キャンバスオブジェクトのフィールド
    /// </summary>
    private Transform m_trnfCardSlotOpen;

    /// <summary>
    /// カードスロットの中のビットお買得ボタンリスト格納オブジェクトフィールド
    /// </summary>
    private Transform m_trnfCardButtonList;

    /// <summary>
    /// カードボタン格納用フィールド
    /// </summary>
    private UIButton[] m_btnCardSlot;

    /// <summary>
    /// カードシャッフル機能フラグ
    /// </summary>
    private bool m_bIsCardShuffled;

    /// <summary>
    /// 選択したスロット番号
    /// </summary>
    private int m_nSelectedSlot;

    /// <summary>
    /// カードスロットのＹ軸角度フィールド
    /// </summary>
    private float m_fCardRotateY;

    /// <summary>
    /// 現在抽選ＩＤフィールド
    /// </summary>
    private long m_lnLotteryId;

    /// <summary>
    /// 無料プレゼントの種類フィールド
    /// 0：無料は新規ユーザーのみ一つ、１：無料継続一分おきに15分に1回、5分おきに3回
    /// 5：翼
    /// </summary>
    private int m_nFreeGiftType;

    /// <summary>
    /// 無料プレゼント受領個数フィールド
    /// </summary>
    private int m_nFreeGiftCount;

    /// <summary>
    /// 無料プレゼントで入手出来る翼のキャラクター番号フィールド
    /// </summary>
    private int m_nFreeGiftCharNo;

    /// <summary>
    /// 全ての無料が無くなった場合メッセージを受信するためのフィールド
    /// </summary>
    private Transform m_trnfFreeGiftMsg;

    /// <summary>
    /// ゲスト：フレンド招待の無料プレゼント完成時に出力されるアイコンフィールド
    /// </summary>
    private Transform m_trnfGetFreeIcon;

    /// <summary>
    /// When true, Update skips all per-tab countdown and badge refreshing; the Escape key check
    /// above it still runs.
    /// </summary>
    private bool m_bIsBack;

    private UILabel m_uiLabel;

    private string m_sGdsNm;

    private int m_goodsNo;

    private CGoodsVO m_gdsVO;

    /// <summary>
    /// 抽選対象リスト
    /// </summary>
    List<XHeroLotteryTarget> m_lotteryTargetList = new List<XHeroLotteryTarget>();

    /// <summary>
    /// 各スロット抽選リストから対象ＩＤ
    /// </summary>
    List<XHeroLotteryEntry> m_lotteryEntryList = new List<XHeroLotteryEntry>();

    /// <summary>
    /// 一回目もスロットマシン状態では戻ってきているの場合、スロットリフレッシュ時残り抽選対象を入れるフィールド
    /// </summary>
    List<XHeroLotteryTarget> m_lotteryRemainList = new List<XHeroLotteryTarget>();

    /// <summary>
    /// フレンドリスト
    /// </summary>
    List<CFriendVO> m_friendList;

    private CFriendVO m_targetFrnd;

    /// <summary>
    /// チュートリアルステップ
    /// </summary>
    int m_nTutoStep = 0;
    #endregion

    #region Unity イベント関数
    /// <summary>
    /// Every lookup here is relative to the object named UI Root, and Unity runs Awake before
    /// Start, so Start and later methods can use these fields. Renaming a child in the scene makes
    /// the matching Find return null, and the first later use of that field then throws.
    /// </summary>
    void Awake() {
        m_trnfRoot = GameObject.Find( "UI Root" ).transform;
        m_trnfTopUI = m_trnfRoot.Find( "PanelWindow/TopUI" );
        m_trnfRslt = m_trnfRoot.Find( "PanelSelectResult" );
        m_trnfGrid = m_trnfRoot.Find( "PanelView/Grid" );
        // Resources.Load with an "as" cast yields null when the resource is missing or is not a
        // Transform, so a wrong name only shows up where the prefab is later instantiated.
        m_trnfGdsPrf = Resources.Load( "ShopItem_short", typeof( Transform ) ) as Transform;
        m_trnfLongGdsPrf = Resources.Load( "ShopItem_long", typeof( Transform ) ) as Transform;
        m_trnfFrndItemPrf = Resources.Load( "FriendPresent", typeof( Transform ) ) as Transform;

        m_trnfCardSlot = m_trnfRoot.Find( "PanelSelectCard/Bg/CardSlot" );
        m_trnfCardSlotOpen = m_trnfRoot.Find( "PanelSelectCard/Bg/CardSlotOpen" );
        m_trnfCardButtonList = m_trnfRoot.Find( "PanelSelectCard/Bg/ButtonList" );
    }

    /// <summary>
    /// Order matters here. Assets are loaded and handlers subscribed first. Then the current state
    /// is drawn, the guide is possibly opened, and pending post state is applied.
    /// </summary>
    void Start() {
        // A SOUND value of "N" disables the AudioSource on this object, so clips played through it
        // stay silent for the whole screen.
        if ( CGameProxy.Instance.SOUND == "N" ) {
            audio.enabled = false;
        }

        // GetAssetBundle must return a loaded bundle; a null bundle makes the Load calls throw
        // before any event is subscribed.
        AssetBundle sounds001 = CGameProxy.Instance.GetAssetBundle( "Sounds001.unity3d" );
        m_auSmmnStart = sounds001.Load( "001_main_progress_001", typeof( AudioClip ) ) as AudioClip;
        m_auSmmnResult = sounds001.Load( "001_main_summon_001", typeof( AudioClip ) ) as AudioClip;
        m_auBuy = sounds001.Load( "001_main_buy_001", typeof( AudioClip ) ) as AudioClip;

        AssetBundle effects001 = CGameProxy.Instance.GetAssetBundle( "Effects001.unity3d" );
        m_trnfSmmnPrf = effects001.Load( "enchant_FX", typeof( Transform ) ) as Transform;

        // Each subscription here has a matching removal in OnDestroy. A new handler needs both, or
        // the proxy keeps calling into a destroyed component.
        CGameProxy.Instance.UpdateResource += new CGameProxy.UpdateResourceDelegate( UpdateResource );
        CGameProxy.Instance.UpdateMessage += new CGameProxy.UpdateMessageDelegate( UpdateMessageHandler );
        CGameProxy.Instance.UpdatePostBox += new CGameProxy.UpdatePostBoxDelegate( UpdatePostBoxHandler );
        CGameProxy.Instance.UpdGuideFinish += new CGameProxy.UpdGuideFinishDelegate( UpdGuideFinishHandler );
        CGameProxy.Instance.BuyWingFinish += new CGameProxy.BuyWingFinishDelegate( BuyWingHandler );
        CGameProxy.Instance.SummonHeroFinish += new CGameProxy.SummonHeroFinishDelegate( SummonHeroHandler );
        CGameProxy.Instance.BuyMagicFinish += new CGameProxy.BuyMagicFinishDelegate( BuyMagicFinishHandler );
        // The method-group form is equivalent to the explicit delegate constructions around it,
        // and OnDestroy's explicit form still removes it because delegate equality compares target
        // and method.
        CGameProxy.Instance.BuyGoldFinish += BuyGoldHandler;
        CGameProxy.Instance.BuyExtendFinish += new CGameProxy.BuyExtendFinishDelegate( BuyExtendHandler );
        CGameProxy.Instance.BuyInAppItemFinish += new CGameProxy.BuyInAppItemFinishDelegate( BuyInAppItemFinishHandler );
        CGameProxy.Instance.GetEventsInfoFinish += new CGameProxy.GetEventsInfoFinishDelegate( GetEventsInfoFinishHandler );
        CGameProxy.Instance.GetFriendsListFinish += GetFriendsListFinishHandler;

        // Subscribing does not invoke the handler, so UpdateResource is called once directly
        // before the shop is drawn.
        UpdateResource();
        DisplayShop();

        UILabel lblSPoint = m_trnfRoot.Find( "PanelWindow/SPoint/Label" ).GetComponent<UILabel>();
        // The label shows the proxy's summon points over a fixed 500. For example, 120 points
        // display as "120/500".
        lblSPoint.text = CGameProxy.Instance.SummonPoint + "/" + 500;

        // The guide opens only when the second entry of Guides is "N"; any other value skips it.
        if ( CGameProxy.Instance.Guides[1] == "N" ) {
            OpenGuide();
        }

        //Check for the New posts 
        UpdatePostBoxHandler( CGameProxy.Instance.IsNewPost );

        // SummonNumber is reset every time this screen starts, after the initial drawing above.
        CGameProxy.Instance.SummonNumber = 0;
    }

    /// <summary>
    /// The null check keeps teardown from throwing when the proxy instance is already gone. In that
    /// case there is nothing left to unsubscribe from.
    /// </summary>
    void OnDestroy() {
        if ( CGameProxy.Instance != null ) {
            CGameProxy.Instance.GetEventsInfoFinish -= new CGameProxy.GetEventsInfoFinishDelegate( GetEventsInfoFinishHandler );
            CGameProxy.Instance.BuyInAppItemFinish -= new CGameProxy.BuyInAppItemFinishDelegate( BuyInAppItemFinishHandler );
            CGameProxy.Instance.BuyExtendFinish -= new CGameProxy.BuyExtendFinishDelegate( BuyExtendHandler );
            CGameProxy.Instance.BuyGoldFinish -= new CGameProxy.BuyGoldFinishDelegate( BuyGoldHandler );
            CGameProxy.Instance.BuyMagicFinish -= new CGameProxy.BuyMagicFinishDelegate( BuyMagicFinishHandler );
            CGameProxy.Instance.SummonHeroFinish -= new CGameProxy.SummonHeroFinishDelegate( SummonHeroHandler );
            CGameProxy.Instance.BuyWingFinish -= new CGameProxy.BuyWingFinishDelegate( BuyWingHandler );
            CGameProxy.Instance.UpdGuideFinish -= new CGameProxy.UpdGuideFinishDelegate( UpdGuideFinishHandler );
            CGameProxy.Instance.UpdatePostBox -= new CGameProxy.UpdatePostBoxDelegate( UpdatePostBoxHandler );
            CGameProxy.Instance.UpdateMessage -= new CGameProxy.UpdateMessageDelegate( UpdateMessageHandler );
            CGameProxy.Instance.UpdateResource -= new CGameProxy.UpdateResourceDelegate( UpdateResource );
            CGameProxy.Instance.GetFriendsListFinish -= new CGameProxy.GetFriendsListFinishDelegate( GetFriendsListFinishHandler );
        }
    }



    /// <summary>
    /// Runs every frame, so each label lookup below repeats per frame. The tab blocks key off
    /// CGameProxy.Instance.ShopIndex rather than local state.
    /// </summary>
    void Update() {
        // Escape is also what Unity reports for the Android back key, so both paths go through
        // ProcessBack.
        if ( Input.GetKeyDown( KeyCode.Escape ) ) {
            ProcessBack();
        }
        

        // The next-package label is written before the FixMonth check, so it is refreshed on the
        // same frame that the flag is cleared.
        if ( m_bRemTime ) {
            DateTime now = CGameProxy.Instance.CurrentDateTime;

            // Building the DateTime from tomorrow's year, month and day gives midnight at the
            // start of the next day. For example, at 15:20 the countdown target is the following
            // 00:00.
            DateTime tomorrow = now.AddDays( 1 );
            // 現在日時から次の商品の残り日時の検索開始
            DateTime searchFrom = new DateTime( tomorrow.Year, tomorrow.Month, tomorrow.Day, 0, 0, 0 );
            m_trnfSprtBg.Find( "Msg/Label" ).GetComponent<UILabel>().text = string.Format( "[D278F0]次のダイヤパッケージ送付まで{0}[-]", GetRemainTime( CGameProxy.Instance.CurrentDateTime, searchFrom ) );

            // GetRemainTime returning string.Empty is the stop signal: the label keeps its last
            // text and the whole block stops running on later frames.
            string retDate = GetRemainTime( CGameProxy.Instance.CurrentDateTime, CGameProxy.Instance.FixMonth.ToDate );
            if ( retDate != string.Empty ) {
                m_trnfSprtBg.Find( "FixMonth/Label" ).GetComponent<UILabel>().text = string.Format( "{0}後に再購入可能", retDate );
            }
            else
                m_bRemTime = false;
        }

        // All tab-specific refreshing below is skipped while m_bIsBack is set.
        if ( !m_bIsBack ) {
            // ダイヤ新規ユーザー特典
            if ( CGameProxy.Instance.ShopIndex == 9 ) {
                if ( m_bIsNewUser ) {
                    string strTime;
                    // Remaining seconds are m_nEventRemainTime minus the registration elapsed
                    // time, where that elapsed time is the server value plus real seconds since
                    // its snapshot. For example, 86400 − (3600 + 100) = 82700, which shows as
                    // 22:58:20.
                    int nTime = m_nEventRemainTime - ( CGameProxy.Instance.accountVO.regElapsedTime + (int)( Time.realtimeSinceStartup - CGameProxy.Instance.accountVO.timeForRegElapsedTime ) );
                    int hour = nTime / 3600;
                    int minute = ( nTime % 3600 ) / 60;
                    int second = ( ( nTime % 3600 ) % 60 );
                    strTime = hour.ToString( "00" ) + ":" + minute.ToString( "00" ) + ":" + second.ToString( "00" );
                    m_trnfRoot.Find( "PanelWindow/Background/RegTime" ).Find( "Label" ).GetComponent<UILabel>().text = string.Format( "新規特典ダイヤ50%増量終了まで残り[FFB90F]{0}[-]", strTime );
                    // The bonus period ends when the time is used up or when goods 81 through 85
                    // have all been purchased. Clearing m_bIsNewUser makes this a one-time
                    // transition, followed by a refresh of the diamond tab.
                    if ( nTime <= 0 ||
                        ( CGameProxy.Instance.accountVO.IsGoodsPurchased( 81 ) &&
                        CGameProxy.Instance.accountVO.IsGoodsPurchased( 82 ) &&
                        CGameProxy.Instance.accountVO.IsGoodsPurchased( 83 ) &&
                        CGameProxy.Instance.accountVO.IsGoodsPurchased( 84 ) &&
                        CGameProxy.Instance.accountVO.IsGoodsPurchased( 85 ) ) ) {
                        m_bIsNewUser = false;
                        RefreshGoods( kDiaTab );

                        Transform rightOBJ = m_trnfRoot.Find( "PanelWindow/Background/Sprite" );
                        rightOBJ.gameObject.SetActive( true );

                        Transform SPointOBJ = m_trnfRoot.Find( "PanelWindow/SPoint/Label" );
                        SPointOBJ.gameObject.SetActive( true );

                        Transform regOBJ = m_trnfRoot.Find( "PanelWindow/Background/RegTime" );
                        regOBJ.gameObject.SetActive( false );
                    }

                    // While time remains this visibility is reapplied every frame: the right
                    // sprite and points label are hidden and the registration timer is shown.
                    if ( nTime > 0 ) {
                        Transform rightOBJ = m_trnfRoot.Find( "PanelWindow/Background/Sprite" );
                        rightOBJ.gameObject.SetActive( false );

                        Transform SPointOBJ = m_trnfRoot.Find( "PanelWindow/SPoint/Label" );
                        SPointOBJ.gameObject.SetActive( false );

                        Transform regOBJ = m_trnfRoot.Find( "PanelWindow/Background/RegTime" );
                        regOBJ.gameObject.SetActive( true );
                    }

                }
            }

            // 召喚
            if ( CGameProxy.Instance.ShopIndex == kHeroSummonTab ) {
                // カードシャッフルが可能時間
                string strTime;
                // Remaining seconds are m_nSummonRemainTime minus seconds since midnight, taken
                // from the server value plus real time since its snapshot. For example, 86400 −
                // 82800 = 3600, which shows as 01:00:00.
                int nTime = ( m_nSummonRemainTime - ( CGameProxy.Instance.elaspedTimeFromMidnight + (int)( Time.realtimeSinceStartup - CGameProxy.Instance.timeForElapsedTimeFromMidnight ) ) );
                int hour = nTime / 3600;
                int minute = ( nTime % 3600 ) / 60;
                int second = ( ( nTime % 3600 ) % 60 );
                strTime = hour.ToString( "00" ) + ":" + minute.ToString( "00" ) + ":" + second.ToString( "00" );
                // The grid must contain a child named ShopItem:00000:00 with this subtree, because
                // the result is dereferenced without a null check.
                Transform parent = m_trnfGrid.Find( "ShopItem:00000:00/SpriteBg" );
                parent.Find( "Msg/Label" ).GetComponent<UILabel>().text = string.Format( "デッキ自動初期化まで残り[DA70D6]{0}[-]", strTime );

                // The card panel label is written only while the Set1 button group is inactive.
                // Its wording depends on whether all seven slots hold entries.
                if ( m_lotteryEntryList.Count != 7 ) {
                    if ( !m_trnfCardButtonList.Find( "Set1" ).gameObject.activeInHierarchy ) {
                        parent = m_trnfRoot.Find( "PanelSelectCard/Bg" );
                        parent.Find( "Label" ).GetComponent<UILabel>().text =
                            string.Format( "デッキ自動初期化まで\n[FFB90F]{0}時間{1}分{2}秒[-]", hour, minute, second );
                    }
                }
                else {
                    if ( !m_trnfCardButtonList.Find( "Set1" ).gameObject.activeInHierarchy ) {
                        parent = m_trnfRoot.Find( "PanelSelectCard/Bg" );
                        parent.Find( "Label" ).GetComponent<UILabel>().text =
                            string.Format( "自動初期化まで残り\n[FFB90F]{0}時間{1}分{2}秒[-]", hour, minute, second );
                    }
                }

                // カードシャッフルが可能になった場合
                if ( nTime <= 0 ) {
                    // The next reset point moves ahead by whole periods of m_nEventRemainTime. For
                    // example, with m_nOldDay 1 it becomes 86400 × 2 = 172800 seconds after
                    // midnight, which lifts nTime above zero on the next frame.
                    m_nSummonRemainTime = m_nEventRemainTime * ( CGameProxy.Instance.m_nOldDay + 1 );
                    // Depth 11 is the value SelectCardBegin assigns, so the notice appears only
                    // while the card panel is open. m_nAlertState is set first so the popup
                    // carries the hero time kind.
                    if ( m_trnfRoot.Find( "PanelSelectCard" ).GetComponent<UIPanel>().depth == 11 ) {
                        m_nAlertState = kConfirmHeroTimeExPopup;
                        Alert( "デッキを初期化しました。" );
                    }
                }
            }

            // Tab1無料
            if ( CGameProxy.Instance.ShopIndex == kSpecialTab ) {
                string strTime;
                // The free gift timer is given in seconds and formatted as minutes and seconds.
                // For example, 125 becomes 02:05.
                int nTime = CGameProxy.Instance.m_nFreeGiftTime;
                int minute = nTime / 60;
                int second = ( nTime % 60 );
                strTime = minute.ToString( "00" ) + ":" + second.ToString( "00" );

                Transform label = null;
                Transform btltxt = null;
                Transform tab1 = m_trnfRoot.Find( "PanelWindow/Tab1/Free" );
                // Every grid child name needs at least three ':'-separated parts with a numeric
                // third part, and one child must carry kFreeGift. label and btltxt are used below
                // without a null check.
                for ( int i = 0; i < m_trnfGrid.childCount; i++ ) {
                    if ( int.Parse( m_trnfGrid.GetChild( i ).name.Split( ':' )[2] ) == kFreeGift ) {
                        label = m_trnfGrid.GetChild( i ).Find( "SpriteBg/Msg/Label" ).transform;
                        btltxt = m_trnfGrid.GetChild( i ).Find( "SpriteBg/GetFree" ).transform;
                        break;
                    }
                }

                // When a gift can be claimed, the label shows remaining claims as max minus
                // current; for example, max 5 and current 2 show 3/5. The GetFree button and the
                // Tab1 badge are shown as well.
                if ( CGameProxy.Instance.m_bFreeGift ) {
                    label.GetComponent<UILabel>().text = string.Format( "[DA70D6]ランダムゲット {0}/{1}[-]", CGameProxy.Instance.maxFreeGiftCount - CGameProxy.Instance.currentFreeGiftCount, CGameProxy.Instance.maxFreeGiftCount );
                    btltxt.gameObject.SetActive( true );
                    tab1.gameObject.SetActive( true );
                }
                else {
                    // When all claims are used the label shows 0/max. Otherwise, with time left,
                    // it shows the countdown. With nTime at zero and claims left, the label keeps
                    // its previous text.
                    if ( CGameProxy.Instance.currentFreeGiftCount == CGameProxy.Instance.maxFreeGiftCount ) {
                        label.GetComponent<UILabel>().text = string.Format( "[DA70D6]ランダムゲット {0}/{1}[-]", CGameProxy.Instance.maxFreeGiftCount - CGameProxy.Instance.currentFreeGiftCount, CGameProxy.Instance.maxFreeGiftCount );
                    }
                    else if ( nTime > 0 ) {
                        label.GetComponent<UILabel>().text = string.Format( "[DA70D6]{0}後に受け取り可能[-]", strTime );
                    }
                    btltxt.gameObject.SetActive( false );
                    tab1.gameObject.SetActive( false );
                }
            }
            else {
                // On other tabs only the Tab1 badge follows the gift state, so the user can see a
                // claimable gift from anywhere in the shop.
                Transform tab1 = m_trnfRoot.Find( "PanelWindow/Tab1/Free" );
                // 無料プレゼントが受け取り可能な時(タブ1)
                if ( CGameProxy.Instance.m_bFreeGift ) {
                    tab1.gameObject.SetActive( true );
                }
                else {
                    tab1.gameObject.SetActive( false );
                }
            }
        }
    }

    #endregion

    #region スロットマシンUI
    /// <summary>
    /// このメソッドは最初のカードオープン時、擬似スワイプモーションで各スロットを初期化するに使われます。
    /// </summary>
    private void InitOpenCardSlot() {
        // All seven unselected card faces are shown first, and then each star row is set
        // explicitly. This keeps stars left over from an earlier opening from carrying over.
        for ( int i = 0; i < 7; i++ ) {
            m_trnfCardSlotOpen.Find( "CardOpen:" + ( i + 1 ) ).Find( "NotSelectedCard" ).gameObject.SetActive( true );
        }
        // Slots 1 to 4 show four stars: Star1–Star4 on, and Star5 and Star6 off.
        for ( int i = 0; i < 4; i++ ) {
            m_trnfCardSlotOpen.Find( "CardOpen:" + ( i + 1 ) ).Find( "NotSelectedCard/StarSet/Star1" ).gameObject.SetActive( true );
            m_trnfCardSlotOpen.Find( "CardOpen:" + ( i + 1 ) ).Find( "NotSelectedCard/StarSet/Star2" ).gameObject.SetActive( true );
            m_trnfCardSlotOpen.Find( "CardOpen:" + ( i + 1 ) ).Find( "NotSelectedCard/StarSet/Star3" ).gameObject.SetActive( true );
            m_trnfCardSlotOpen.Find( "CardOpen:" + ( i + 1 ) ).Find( "NotSelectedCard/StarSet/Star4" ).gameObject.SetActive( true );
            m_trnfCardSlotOpen.Find( "CardOpen:" + ( i + 1 ) ).Find( "NotSelectedCard/StarSet/Star5" ).gameObject.SetActive( false );
            m_trnfCardSlotOpen.Find( "CardOpen:" + ( i + 1 ) ).Find( "NotSelectedCard/StarSet/Star6" ).gameObject.SetActive( false );
        }
        // Slots 5 and 6 show five stars, with only Star6 off.
        m_trnfCardSlotOpen.Find( "CardOpen:5" ).Find( "NotSelectedCard/StarSet/Star1" ).gameObject.SetActive( true );
        m_trnfCardSlotOpen.Find( "CardOpen:5" ).Find( "NotSelectedCard/StarSet/Star2" ).gameObject.SetActive( true );
        m_trnfCardSlotOpen.Find( "CardOpen:5" ).Find( "NotSelectedCard/StarSet/Star3" ).gameObject.SetActive( true );
        m_trnfCardSlotOpen.Find( "CardOpen:5" ).Find( "NotSelectedCard/StarSet/Star4" ).gameObject.SetActive( true );
        m_trnfCardSlotOpen.Find( "CardOpen:5" ).Find( "NotSelectedCard/StarSet/Star5" ).gameObject.SetActive( true );
        m_trnfCardSlotOpen.Find( "CardOpen:5" ).Find( "NotSelectedCard/StarSet/Star6" ).gameObject.SetActive( false );
        m_trnfCardSlotOpen.Find( "CardOpen:6" ).Find( "NotSelectedCard/StarSet/Star1" ).gameObject.SetActive( true );
        m_trnfCardSlotOpen.Find( "CardOpen:6" ).Find( "NotSelectedCard/StarSet/Star2" ).gameObject.SetActive( true );
        m_trnfCardSlotOpen.Find( "CardOpen:6" ).Find( "NotSelectedCard/StarSet/Star3" ).gameObject.SetActive( true );
        m_trnfCardSlotOpen.Find( "CardOpen:6" ).Find( "NotSelectedCard/StarSet/Star4" ).gameObject.SetActive( true );
        m_trnfCardSlotOpen.Find( "CardOpen:6" ).Find( "NotSelectedCard/StarSet/Star5" ).gameObject.SetActive( true );
        m_trnfCardSlotOpen.Find( "CardOpen:6" ).Find( "NotSelectedCard/StarSet/Star6" ).gameObject.SetActive( false );
        // Slot 7 is the only slot with all six stars on.
        m_trnfCardSlotOpen.Find( "CardOpen:7" ).Find( "NotSelectedCard/StarSet/Star1" ).gameObject.SetActive( true );
        m_trnfCardSlotOpen.Find( "CardOpen:7" ).Find( "NotSelectedCard/StarSet/Star2" ).gameObject.SetActive( true );
        m_trnfCardSlotOpen.Find( "CardOpen:7" ).Find( "NotSelectedCard/StarSet/Star3" ).gameObject.SetActive( true );
        m_trnfCardSlotOpen.Find( "CardOpen:7" ).Find( "NotSelectedCard/StarSet/Star4" ).gameObject.SetActive( true );
        m_trnfCardSlotOpen.Find( "CardOpen:7" ).Find( "NotSelectedCard/StarSet/Star5" ).gameObject.SetActive( true );
        m_trnfCardSlotOpen.Find( "CardOpen:7" ).Find( "NotSelectedCard/StarSet/Star6" ).gameObject.SetActive( true );

    }

    /// <summary>
    /// スロットボタン配置の料金を更新するためのメソッドです。
    /// </summary>
    private void UpdateLotteryPrice() {
        // With fewer than seven entries, every slot shows the same price: goods number 10701 plus
        // the current entry count. For example, 3 entries read the price of goods 10704, so each
        // new entry moves to the next price.
        for ( int i = 0; i < 7; i++ ) {
            if ( m_lotteryEntryList.Count != 7 ) {
                m_trnfCardSlot.Find( "CardSlot:" + ( i + 1 ) ).Find( "Label" ).GetComponent<UILabel>().text = "x" + CGameProxy.Instance.GetGoods( 10701 + m_lotteryEntryList.Count ).Price;
                m_trnfCardSlot.Find( "CardSlot:" + ( i + 1 ) ).Find( "Sprite" ).GetComponent<UISprite>().spriteName = "diamond";
            }
            else {
                // Once all seven slots hold entries, the price text is cleared and the sprite
                // switched to blank.
                m_trnfCardSlot.Find( "CardSlot:" + ( i + 1 ) ).Find( "Label" ).GetComponent<UILabel>().text = string.Empty;
                m_trnfCardSlot.Find( "CardSlot:" + ( i + 1 ) ).Find( "Sprite" ).GetComponent<UISprite>().spriteName = "blank";
            }
        }

        // Both refresh buttons, in Set2 and Set3, show the price of goods 10801.
        m_trnfCardButtonList.Find( "Set2/RefreshButton/Sprite/Label" ).GetComponent<UILabel>().text = CGameProxy.Instance.GetGoods( 10801 ).Price.ToString();
        m_trnfCardButtonList.Find( "Set3/RefreshButton/Sprite/Label" ).GetComponent<UILabel>().text = CGameProxy.Instance.GetGoods( 10801 ).Price.ToString();
    }

    /// <summary>
    /// ロテリー対象でエントリー番号からキャラクターナンバーを探すメソッドです。
    /// </summary>
    /// <param name="p_lnEntryTarget">ロテリー対象ターゲットエントリーナンバー値</param>
    private int FindCharNoInEntryList( long p_lnEntryTarget ) {
        // Linear search returning the charcNo of the first target whose targetId matches. It
        // returns 0 when no target matches or when the list is empty.
        for ( int i = 0; i < m_lotteryTargetList.Count; i++ ) {
            if ( m_lotteryTargetList[i].targetId == p_lnEntryTarget ) {
                return m_lotteryTargetList[i].charcNo;
            }
        }
        return 0;
    }

    /// <summary>
    /// サーバーからロテリー対象、モニタリングデータを受けれるためのメソッドです。
    /// </summary>
    private void HeroLotteryInfo() {
        // The Finished handler is attached before Send, so the response is processed by
        // OnHeroLotteryInfoCommand_Finished.
        HeroLotteryInfoCommand cmd = new HeroLotteryInfoCommand();
        cmd.Finished += OnHeroLotteryInfoCommand_Finished;
        cmd.accountNo = CGameProxy.Instance.AccountNo;
        cmd.Send();
    }

    /// <summary>
    /// サーバーから来るロテリーメセッドで成功の部分だと、うまく行われることを知らせるためのメソッドです。　
    /// </summary>
    /// <param name="sender">サーバーから送るロテリーコマンド</param>
    /// <param name="e"></param>
    private void OnHeroLotteryInfoCommand_Finished( object sender, EventArgs e ) {
        // When isAllOK is false the method returns at once, leaving both lists and the card screen
        // as they were.
        HeroLotteryInfoCommand cmd = (HeroLotteryInfoCommand)sender;
        if ( !cmd.isAllOK ) {
            return;
        }
        HeroLotteryInfoResponse response = (HeroLotteryInfoResponse)cmd.response;

        // ０号対象ロテリー原データ格納
        m_lotteryTargetList.Clear();
        // Both lists are emptied before refilling, so their counts reflect only this response. The
        // slot and button logic relies on the entry count being 0 to 7. m_lotteryRemainList is not
        // touched here.
        m_lotteryEntryList.Clear();
        // 現在ロテリーＩＤ
        m_lnLotteryId = response.lotteryId;
        // Targets are copied in server order; FindCharNoInEntryList returns the first match in
        // this order.
        for ( int i = 0; i < response.targets.Length; i++ ) {
            // ロテリー対象
            m_lotteryTargetList.Add( response.targets[i] );
        }
        // Entries are appended in server order, and their count decides which slots open and which
        // button set appears.
        for ( int i = 0; i < response.entries.Length; i++ ) {
            // エントリー
            m_lotteryEntryList.Add( response.entries[i] );
        }

        // カードスロットによって点滅中ので出てくるカードのナーター番号を指定する
        SelectCardBegin();
    }

    /// <summary>
    /// サーバーから抽選データを持ってきて、カードスロットを開始する部分だけメソッドです。
    /// </summary>
    public void SelectCardBegin() {
        // オブジェクト詳細設定
        m_trnfRoot.Find( "PanelSelectCard" ).GetComponent<UIPanel>().depth = 11;
        // The shop grid is hidden while the card panel is raised to depth 11; Update checks that
        // depth value for the reset alert.
        m_trnfGrid.gameObject.SetActive( false );
        // Set3 is switched on here and off again below together with Set1 and Set2, so no button
        // set is visible until SelectButtonBegin runs.
        m_trnfCardButtonList.Find( "Set3" ).gameObject.SetActive( true );

        // 各カードスロットの右下金額設定
        UpdateLotteryPrice();

        // 開始時点は最初のスロットをオープンするか、既に７個スロットが選んであったら、
        // 選んだスロットをオープンする。
        if ( m_lotteryEntryList.Count == 0 ) {
            // A fresh deck with no entries gets the default face-down stars; otherwise
            // OpenLotteryEntryCard shows the slots already chosen.
            InitOpenCardSlot();
        }
        else {
            OpenLotteryEntryCard();
        }
        // GetComponentsInChildren without includeInactive collects buttons only from active
        // objects, so this array depends on the slot state set just above.
        m_btnCardSlot = m_trnfCardSlot.GetComponentsInChildren<UIButton>();

        // オブジェクト詳細設定
        m_trnfCardButtonList.Find( "Set1/CloseButton/Label" ).GetComponent<UILabel>().text = "やめる";
        // Labels are reassigned on every opening, so changes made to them elsewhere do not carry
        // over.
        m_trnfCardButtonList.Find( "Set2/CloseButton/Label" ).GetComponent<UILabel>().text = "やめる";
        m_trnfCardButtonList.Find( "Set2/RefreshButton/Label" ).GetComponent<UILabel>().text = "デッキ初期化";
        m_trnfCardButtonList.Find( "Set2/AgainButton/Label" ).GetComponent<UILabel>().text = "シャッフル";
        m_trnfCardButtonList.Find( "Set3/CloseButton/Label" ).GetComponent<UILabel>().text = "やめる";
        m_trnfCardButtonList.Find( "Set3/RefreshButton/Label" ).GetComponent<UILabel>().text = "デッキ初期化";
        m_trnfCardButtonList.Find( "Set3/AgainButton/Label" ).GetComponent<UILabel>().text = "シャッフル";
        m_trnfCardButtonList.Find( "Set1" ).gameObject.SetActive( false );
        m_trnfCardButtonList.Find( "Set2" ).gameObject.SetActive( false );
        m_trnfCardButtonList.Find( "Set3" ).gameObject.SetActive( false );

        // スロットボタン
        for ( int i = 0; i < 7; i++ ) {
            // The slot tween runs from 0.2 to 0.4 seconds and the open tween from 0.45 to 0.65
            // seconds, so the open face turns only after the slot has finished turning.
            m_trnfCardSlot.Find( "CardSlot:" + ( i + 1 ) ).GetComponent<TweenRotation>().delay = 0.2f;
            m_trnfCardSlot.Find( "CardSlot:" + ( i + 1 ) ).GetComponent<TweenRotation>().duration = 0.2f;
            m_trnfCardSlotOpen.Find( "CardOpen:" + ( i + 1 ) ).GetComponent<TweenRotation>().delay = 0.45f;
            m_trnfCardSlotOpen.Find( "CardOpen:" + ( i + 1 ) ).GetComponent<TweenRotation>().duration = 0.2f;
            // The one-shot flag removes the callback after it fires, so repeated openings do not
            // stack handlers. Each of the seven open tweens calls SelectButtonBegin, and it only
            // activates objects, so running it seven times gives the same result as once.
            EventDelegate.Add( m_trnfCardSlotOpen.Find( "CardOpen:" + ( i + 1 ) ).GetComponent<TweenRotation>().onFinished, SelectButtonBegin, true );
            m_trnfCardSlot.Find( "CardSlot:" + ( i + 1 ) ).GetComponent<TweenRotation>().Play();
            m_trnfCardSlotOpen.Find( "CardOpen:" + ( i + 1 ) ).GetComponent<TweenRotation>().Play();
        }
    }

    /// <summary>
    /// カードスロットがオープンした時点で、スロットオープンボタンの状態を設定する部分だけメソッドです。
    /// </summary>
    private void SelectButtonBegin() {

        // ７枚全部のカードスロットが開くとスロットオープンボタンをリフレッシュボタンに入れ替え
        if ( m_lotteryEntryList.Count == 7 ) {
            // With all seven slots filled, Set2 shows only the refresh button, because no slot is
            // left to open.
            m_trnfCardButtonList.Find( "Set2" ).gameObject.SetActive( true );
            m_trnfCardButtonList.Find( "Set2/RefreshButton" ).gameObject.SetActive( true );
            m_trnfCardButtonList.Find( "Set2/AgainButton" ).gameObject.SetActive( false );
        }
            // カードスロット０枚の場合は元のオープンボタンをセットしてカードシャッフルボタンを入れ替え
        else if ( m_lotteryEntryList.Count == 0 ) {
            // With no entries, Set2 shows only the shuffle button and the refresh button is
            // hidden.
            m_trnfCardButtonList.Find( "Set2" ).gameObject.SetActive( true );
            m_trnfCardButtonList.Find( "Set2/AgainButton" ).gameObject.SetActive( true );
            m_trnfCardButtonList.Find( "Set2/RefreshButton" ).gameObject.SetActive( false );
        }
            // カードスロットが１～６枚の場合
        else {
            // One to six entries show Set3.
            m_trnfCardButtonList.Find( "Set3" ).gameObject.SetActive( true );
        }
        // The dim layer is turned on in every case, after the button set is chosen.
        m_trnfRoot.Find( "PanelSelectCard/Dim" ).gameObject.SetActive( true );
    }

    #endregion
}
