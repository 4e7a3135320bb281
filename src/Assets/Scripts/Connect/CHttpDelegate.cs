/*
 * Wraps every client call to the game server in one persistent component that keeps a single place
 * for sending. Each public builder turns its arguments into one XML request element and passes it
 * to SendRequest. SendRequest AES-encrypts the body, puts the encrypted account number in a custom
 * header and starts SendRequestHandler, which waits for the reply. On success the handler decrypts
 * the reply, hands it to the caller's success delegate and drops the matching entry from
 * m_cmdList. On failure it calls the error delegate and leaves the entry queued, so ReSendRequest
 * can replay the oldest one. The Initiate and InitGame handshakes go through InitRequest instead,
 * with fixed headers and an unencrypted body. Awake must have created both ciphers before any
 * request is sent.
 */
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using System.Text;
using System.Security;
using UnityEngine;

/// <summary>
/// WWW send and get, check internet connection
/// </summary>
public class CHttpDelegate : MonoBehaviour
{	
    /// <summary>
    /// Receives the reply body: the decrypted text for encrypted commands, or the raw text for the
    /// greeting handshake.
    /// </summary>
    public delegate void HttpSucessDelegate(string sRslt);
    /// <summary>
    /// Receives the WWW error text of a failed request; the command stays queued in m_cmdList so it
    /// can be replayed.
    /// </summary>
    public delegate void HttpErrorDelegate(string sRslt);
	
    private const float CHECK_INTERVAL = 3.0f;  // INTERNE CONNECTION CHECK INTERVAL (SECOND)	
    public const int SPLIT_TOP = 0x01;      // separator between rows of an answer
    public const int SPLIT_SECOND = 0x02;   // separator between the fields of a row
    public const string RET_OK = "0";       // first field of a successful answer
    /// <summary>
    /// Pattern for date-time strings: four-digit year, two-digit month and day, then the time on a
    /// 24-hour clock with seconds, all fields zero-padded.
    /// </summary>
    public const string COMMON_DATE_FORMAT = "yyyy-MM-dd HH:mm:ss";
    /// <summary>
    /// Everything needed to rebuild and resend a request. xml is kept as plain text, because
    /// ReSendRequest encrypts it again at send time.
    /// </summary>
    private struct StructCommand
    {
        /// <summary>
        /// Unencrypted request text. SendRequestHandler also uses it, together with responder, to
        /// find this entry again after success.
        /// </summary>
        public string xml;
        public HttpSucessDelegate responder;
        public HttpErrorDelegate error;
        /// <summary>
        /// True when the reply must go through m_aes.Decrypt before reaching responder; false only
        /// for the greeting handshake.
        /// </summary>
        public bool bDecrypt;
        /// <summary>
        /// Headers to reuse on a replay. Only InitRequest stores them here; SendRequest stores null
        /// because its header is rebuilt from lnAcntNo.
        /// </summary>
        public Hashtable hash;
        /// <summary>
        /// Zero marks a handshake entry made by InitRequest. ReSendRequest uses this to choose the
        /// unencrypted path with the stored headers.
        /// </summary>
        public long lnAcntNo;
    }




    /// <summary>
    /// Cipher for request bodies and reply text. It is created in Awake and handed out through Aes,
    /// so other code shares this same instance.
    /// </summary>
    private AESCipher m_aes;
    /// <summary>
    /// Second cipher, used only for the value of the authorization header, never for bodies.
    /// </summary>
    private AESCipher m_aesHd;

    /// <summary>
    /// Held for other code through HashKey; this class only stores and returns it.
    /// </summary>
    private string sHKey;

    /// <summary>
    /// Cached singleton reference, filled on first access to Instance.
    /// </summary>
    private static CHttpDelegate instance = null;

    /// <summary>
    /// Starts as true, so IsConnectedToInternet reports connected until a Ping coroutine finishes
    /// with an error.
    /// </summary>
    private bool bConnectedToInternet = true;

    /// <summary>
    /// Queue of sent commands in send order. Each send appends an entry, and a successful reply
    /// removes its match. ReSendRequest replays index 0, the oldest entry still pending.
    /// </summary>
    private List<StructCommand> m_cmdList = new List<StructCommand>();

    /// <summary>
    /// A private constructor keeps other code from calling new. The component has to come from a
    /// scene object that Instance can find.
    /// </summary>
    private CHttpDelegate() { }
    public static CHttpDelegate Instance
    {
        get
        {
            // Searches the loaded scene only while nothing is cached. If no object has this
            // component, null is returned and the search runs again on the next access.
            if (instance == null)
            {
                instance = FindObjectOfType(typeof(CHttpDelegate)) as CHttpDelegate;
            }
            return instance;
        }
    }
	
    /// <summary>
    /// Internet connection status
    /// </summary>
    public bool IsConnectedToInternet
    {
        get { return bConnectedToInternet; }
    }
    public string HashKey
    {
        get { return sHKey; }
        set { sHKey = value; }
    }

    public AESCipher Aes
    {
        get { return m_aes; }
    }




    /// <summary>
    /// Clears both ciphers and drops the references when the object is destroyed. Because
    /// DontDestroyOnLoad is set in Awake, this happens at shutdown or on an explicit Destroy, not
    /// on scene loads.
    /// </summary>
    private void OnDestroy()
    {
        // ReferenceEquals tests the plain reference, so Clear is skipped for a cipher that was
        // never created.
        if (!ReferenceEquals(m_aes, null))
        {
            m_aes.Clear();
            m_aes = null;
        }
        if (!ReferenceEquals(m_aesHd, null))
        {
            m_aesHd.Clear();
            m_aesHd = null;
        }
    }

    /// <summary>
    /// Builds both ciphers before any request can be sent; SendRequest and SendRequestHandler
    /// dereference them without a null check.
    /// </summary>
    void Awake()
    {
        m_aes = new AESCipher();
        // The header cipher takes two 32-character slices of the same literal, one starting at
        // offset 0 and one at offset 64, plus a third string argument.
        m_aesHd = new AESCipher("00000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000".Substring(0, 32), "00000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000".Substring(64, 32), "SALT_PLACEHOLDER");

        // Keeps this object alive across scene changes, including the Intro load in ReSendRequest,
        // so the queue and the ciphers survive.
        DontDestroyOnLoad(transform.gameObject);
    }
    // Check For Internet Connection
    private void PingService()
    {
        // Check for internet connection by pinging the Service		
        StartCoroutine("Ping");
    }
    // A coroutine that get's the Service URL to check if it's reachabel and updates the variable 'bConnectedToInternet' accordingly		
    private IEnumerator Ping()
    {
        // Cuts the command URL back to its last slash, keeping the slash, and probes that
        // directory: "a/b/cmd" becomes "a/b/". If CMD_URL has no slash, LastIndexOf gives -1, the
        // length becomes 0 and the URL becomes an empty string.
        WWW www = new WWW(CDefine.CMD_URL.Substring(0, CDefine.CMD_URL.LastIndexOf("/") + 1));
        // Suspends the coroutine until the download finishes, successfully or not.
        yield return www;
        // Both a null and an empty error string count as reachable; any other text marks the
        // connection as down until a later Ping succeeds.
        if (www.error == string.Empty || www.error == null)
        {
            bConnectedToInternet = true;
        }
        else
        {
            bConnectedToInternet = false;
        }
    }
    // Stops the repeated 'PingService' invoke
    public void StopPing()
    {
        // Cancels only a pending Invoke or InvokeRepeating of PingService; a Ping coroutine that
        // is already running still finishes and sets the flag.
        if (IsInvoking("PingService"))
            CancelInvoke("PingService");
    }




    /// <summary>
    /// First handshake. The header holds an encrypted marker, and the body is the fixed greeting,
    /// which InitRequest recognises so it skips decryption of the reply.
    /// </summary>
    public void Initiate(HttpSucessDelegate responder, HttpErrorDelegate error)
    {
        WWWForm form = new WWWForm();
        // Only the headers collection of the form is used; the form's own fields are never sent.
        form.headers["Authoriation-Flyff"] = m_aesHd.Encrypt("__BLANK__");

        InitRequest(responder, error, "Nice to meet  you!!!", form.headers);
    }

    /// <summary>
    /// Second handshake, carrying the user identity. The header plaintext joins the fields with
    /// backticks: for id u1, nick n1 and image p1 it reads __KEYCHAGNE__`u1`n1`p1, and a backtick
    /// inside any value would add a field. The body is sKey sent as plain text, and the reply is
    /// decrypted.
    /// </summary>
    public void InitGame(HttpSucessDelegate responder, HttpErrorDelegate error, string sKey, string sUsrId, string sNick, string sPrfImg)
    {
        WWWForm form = new WWWForm();
        form.headers["Authoriation-Flyff"] = m_aesHd.Encrypt("__KEYCHAGNE__`"+sUsrId+"`"+sNick+"`"+sPrfImg);

        InitRequest(responder, error, sKey, form.headers);
    }

    /// <summary>
    /// 유저의 던전 지역 리스트를 읽어온다.
    /// </summary>
    public void GetAreaList(HttpSucessDelegate responder, HttpErrorDelegate error, long lnAcntNo)
    {
        // Each builder from here on produces one self-closing request element whose cmd attribute
        // names the server command. For account 1234 this one yields <request cmd="GetAreaList"
        // acnt="1234" />, which SendRequest then encrypts.
        string sxml = string.Format("<request cmd=\"GetAreaList\" acnt=\"{0}\" />", lnAcntNo);
        // The account number also goes to SendRequest separately, because it becomes the encrypted
        // header and marks the queued entry as a normal command.
        SendRequest(responder, error, sxml, lnAcntNo);
    }

    /// <summary>
    /// 유저의 던전 리스트를 읽어온다.
    /// </summary>
    public void GetDungeonList(HttpSucessDelegate responder, HttpErrorDelegate error, long lnAcntNo, int nAreaCd)
    {
        // acd carries the area code; the reply covers only that area's dungeons, unlike
        // GetDungeonAllList.
        string sxml = string.Format("<request cmd=\"GetDungeonList\" acnt=\"{0}\" acd=\"{1}\" />", lnAcntNo, nAreaCd);
        SendRequest(responder, error, sxml, lnAcntNo);
    }

    /// <summary>
    /// 유저의 전체 던전 리스트를 읽어온다.
    /// </summary>
    public void GetDungeonAllList(HttpSucessDelegate responder, HttpErrorDelegate error, long lnAcntNo)
    {
        string sxml = string.Format("<request cmd=\"GetDungeonAllList\" acnt=\"{0}\" />", lnAcntNo);
        SendRequest(responder, error, sxml, lnAcntNo);
    }

    /// <summary>
    /// 던전의 스테이지 리스트와 플레이 정보를 읽어온다.
    /// </summary>
    public void GetDungeonStageList(HttpSucessDelegate responder, HttpErrorDelegate error, long lnAcntNo, int nAreaCd, int nDgnCd, string sPassItem, int nWing, int nEvt)
    {
        // String arguments such as sPassItem go into the attribute as given, not escaped; only
        // builders that call SecurityElement.Escape encode XML special characters. The doubled
        // space between attributes does not matter to an XML parser.
        string sxml = string.Format("<request cmd=\"GetDungeonStageList\" acnt=\"{0}\" acd=\"{1}\"  dcd=\"{2}\" picds=\"{3}\" wng=\"{4}\" evt=\"{5}\" />", lnAcntNo, nAreaCd, nDgnCd, sPassItem, nWing, nEvt);
        SendRequest(responder, error, sxml, lnAcntNo);
    }

    /// <summary>
    /// 던전의 스테이지 리스트와 플레이 정보를 읽어온다.
    /// </summary>
    public void GetDungeonStageList2(HttpSucessDelegate responder, HttpErrorDelegate error, long lnAcntNo, int nAreaCd, int nDgnCd, string sPassItem)
    {
        // Same command family as GetDungeonStageList but sent as GetDungeonStageList2, without the
        // wng and evt attributes.
        string sxml = string.Format("<request cmd=\"GetDungeonStageList2\" acnt=\"{0}\" acd=\"{1}\"  dcd=\"{2}\" picds=\"{3}\" />", lnAcntNo, nAreaCd, nDgnCd, sPassItem);
        SendRequest(responder, error, sxml, lnAcntNo);
    }

    /// <summary>
    /// 시작 히어로 리스트를 읽어온다.
    /// </summary>
    public void GetHeroList(HttpSucessDelegate responder, HttpErrorDelegate error, long lnAcntNo)
    {
        string sxml = string.Format("<request cmd=\"GetHeroList\" acnt=\"{0}\" />", lnAcntNo);
        SendRequest(responder, error, sxml, lnAcntNo);
    }

    /// <summary>
    /// 선택된 던전의 결과를 저장한다.
    /// </summary>
    public void SaveGameResult(HttpSucessDelegate responder, HttpErrorDelegate error, long lnAcntNo, int nAreaCd, int nDgnCd, float fPlayTm, int nGold, string sSucYn, string sHero, string sExpr, int nJewel, int nDeadCnt, long lnFrndNo, int nFrndHeroNo, string sPssItems)
    {
        // Formatted with the current culture, so fPlayTm 12.5 becomes "12.5" or "12,5" depending
        // on the device locale. Placeholder 8 puts nJewel into the itm attribute, and sPssItems
        // goes into pss.
        string sxml = string.Format("<request cmd=\"SaveGameResult\" acnt=\"{0}\" acd=\"{1}\" dcd=\"{2}\" ptm=\"{3}\" gd=\"{4}\" yn=\"{5}\" hros=\"{6}\" expr=\"{7}\" itm=\"{8}\" dcnt=\"{9}\" fno=\"{10}\" fhno=\"{11}\" pss=\"{12}\" />", lnAcntNo, nAreaCd, nDgnCd, fPlayTm, nGold, sSucYn, sHero, sExpr, nJewel, nDeadCnt, lnFrndNo, nFrndHeroNo, sPssItems);
        SendRequest(responder, error, sxml, lnAcntNo);
    }
    /// <summary>
    /// Overload picked when a long play-log number and an int event code follow nFrndHeroNo instead
    /// of the pass-item string. It sends SaveGameResult2 with pno and evt in place of pss.
    /// </summary>
    public void SaveGameResult(HttpSucessDelegate responder, HttpErrorDelegate error, long lnAcntNo, int nAreaCd, int nDgnCd, float fPlayTm, int nGold, string sSucYn, string sHero, string sExpr, int nJewel, int nDeadCnt, long lnFrndNo, int nFrndHeroNo, long lnPlayLog, int nEvtCd)
    {
        string sxml = string.Format("<request cmd=\"SaveGameResult2\" acnt=\"{0}\" acd=\"{1}\" dcd=\"{2}\" ptm=\"{3}\" gd=\"{4}\" yn=\"{5}\" hros=\"{6}\" expr=\"{7}\" itm=\"{8}\" dcnt=\"{9}\" fno=\"{10}\" fhno=\"{11}\" pno=\"{12}\" evt=\"{13}\" />", lnAcntNo, nAreaCd, nDgnCd, fPlayTm, nGold, sSucYn, sHero, sExpr, nJewel, nDeadCnt, lnFrndNo, nFrndHeroNo, lnPlayLog, nEvtCd);
        SendRequest(responder, error, sxml, lnAcntNo);
    }

    /// <summary>
    /// 선택된 보상을 저장한다.
    /// </summary>
    public void SaveSelectedReward(HttpSucessDelegate responder, HttpErrorDelegate error, long lnAcntNo, long lnLogNo, int nSeqNo, int nItemCd, int nCnt)
    {
        // lno and sno identify which logged reward and which slot were picked; icd and cnt give
        // the item and its quantity.
        string sxml = string.Format("<request cmd=\"SaveSelectedReward\" acnt=\"{0}\" lno=\"{1}\" sno=\"{2}\" icd=\"{3}\" cnt=\"{4}\" />", lnAcntNo, lnLogNo, nSeqNo, nItemCd, nCnt);
        SendRequest(responder, error, sxml, lnAcntNo);
    }

  	/// <summary>
    /// 히어로 교체 기능
    /// </summary>
    public void ExchangeHeroes(HttpSucessDelegate responder, HttpErrorDelegate error, long lnAcntNo, int nHeroNo1, int nRegNo, int nTuto)
    {
        // tt carries nTuto, sent with the exchange as a plain integer.
        string sxml = string.Format("<request cmd=\"ExchangeHeroes\" acnt=\"{0}\" hno1=\"{1}\" rno=\"{2}\" tt=\"{3}\"  />", lnAcntNo, nHeroNo1, nRegNo, nTuto);
        SendRequest(responder, error, sxml, lnAcntNo);
    }

	/// <summary>
    /// 참전 파티 변경
    /// </summary>
    public void UpdActiveTeam(HttpSucessDelegate responder, HttpErrorDelegate error, long lnAcntNo, int nActTeam)
    {
        string sxml = string.Format("<request cmd=\"UpdActiveTeam\" acnt=\"{0}\" tno=\"{1}\" />", lnAcntNo, nActTeam);
        SendRequest(responder, error, sxml, lnAcntNo);
    }

    /// <summary>
    /// 히어로 인챈드
    /// </summary>
    public void EnchantHero(HttpSucessDelegate responder, HttpErrorDelegate error, long lnAcntNo, int nHeroNo, string sMat, int nEnchItem)
    {
        // sMat goes into mat unescaped, as one string; any list format inside it is left to the
        // caller and the server.
        string sxml = string.Format("<request cmd=\"EnchantHero\" acnt=\"{0}\" hno=\"{1}\" mat=\"{2}\"  itm=\"{3}\" />", lnAcntNo, nHeroNo, sMat, nEnchItem);
        SendRequest(responder, error, sxml, lnAcntNo);
    }

    /// <summary>
    /// 히어로 인챈드
    /// </summary>
    public void EnchantHero2(HttpSucessDelegate responder, HttpErrorDelegate error, long lnAcntNo, int nHeroNo)
    {
        // Second enchant command that sends only the hero number, without material or item.
        string sxml = string.Format("<request cmd=\"EnchantHero2\" acnt=\"{0}\" hno=\"{1}\" />", lnAcntNo, nHeroNo);
        SendRequest(responder, error, sxml, lnAcntNo);
    }
       
    /// <summary>
    /// 히어로를 소환
    /// </summary>
    public void SummonHero(HttpSucessDelegate responder, HttpErrorDelegate error, long lnAcntNo, int nGdsNo, long lnSmnNo)
    {
        // gds is the goods number and sno the long summon number, both written as decimal text.
        string sxml = string.Format("<request cmd=\"SummonHero\" acnt=\"{0}\" gds=\"{1}\" sno=\"{2}\" />", lnAcntNo, nGdsNo, lnSmnNo);
        SendRequest(responder, error, sxml, lnAcntNo);
    }

    public void ComposeHero(HttpSucessDelegate responder, HttpErrorDelegate error, long lnAcntNo, int nHeroNo1, int nHeroNo2)
    {
        // ComposeHero and ComposeHero2 send the same two hero attributes and differ only in the
        // cmd value.
        string sxml = string.Format("<request cmd=\"ComposeHero\" acnt=\"{0}\" hno1=\"{1}\" hno2=\"{2}\" />", lnAcntNo, nHeroNo1, nHeroNo2);
        SendRequest(responder, error, sxml, lnAcntNo);
    }
    public void ComposeHero2(HttpSucessDelegate responder, HttpErrorDelegate error, long lnAcntNo, int nHeroNo1, int nHeroNo2)
    {
        string sxml = string.Format("<request cmd=\"ComposeHero2\" acnt=\"{0}\" hno1=\"{1}\" hno2=\"{2}\" />", lnAcntNo, nHeroNo1, nHeroNo2);
        SendRequest(responder, error, sxml, lnAcntNo);
    }

    /// <summary>
    /// 보유 히어로를 판매한다
    /// </summary>
    public void SellHero(HttpSucessDelegate responder, HttpErrorDelegate error, long lnAcntNo, int nHeroNo)
    {
        string sxml = string.Format("<request cmd=\"SellHero\" acnt=\"{0}\" hno=\"{1}\" />", lnAcntNo, nHeroNo);
        SendRequest(responder, error, sxml, lnAcntNo);
    }

    /// <summary>
    /// 보석 만들기
    /// </summary>
    public void MakeStone(HttpSucessDelegate responder, HttpErrorDelegate error, long lnAcntNo, int nItemCd)
    {
        string sxml = string.Format("<request cmd=\"MakeStone\" acnt=\"{0}\" icd=\"{1}\" />", lnAcntNo, nItemCd);
        SendRequest(responder, error, sxml, lnAcntNo);
    }

    /// <summary>
    /// 골드 구매
    /// </summary>
    public void BuyGold(HttpSucessDelegate responder, HttpErrorDelegate error, long lnAcntNo, int nGdsNo)
    {
        // BuyGold, BuyMagic, BuyWing, BuyExtend and BuyExpr share one shape: account plus a goods
        // number in gds, with only cmd changing.
        string sxml = string.Format("<request cmd=\"BuyGold\" acnt=\"{0}\" gds=\"{1}\" />", lnAcntNo, nGdsNo);
        SendRequest(responder, error, sxml, lnAcntNo);
    }

    /// <summary>
    /// 마법 구매
    /// </summary>
    public void BuyMagic(HttpSucessDelegate responder, HttpErrorDelegate error, long lnAcntNo, int nGdsNo)
    {
        string sxml = string.Format("<request cmd=\"BuyMagic\" acnt=\"{0}\" gds=\"{1}\" />", lnAcntNo, nGdsNo);
        SendRequest(responder, error, sxml, lnAcntNo);
    }

    /// <summary>
    /// 날개 구매
    /// </summary>
    public void BuyWing(HttpSucessDelegate responder, HttpErrorDelegate error, long lnAcntNo, int nGdsNo)
    {
        string sxml = string.Format("<request cmd=\"BuyWing\" acnt=\"{0}\" gds=\"{1}\" />", lnAcntNo, nGdsNo);
        SendRequest(responder, error, sxml, lnAcntNo);
    }
  
	/// <summary>
    /// 지역 확장 구맥
    /// </summary>
    public void BuyExtend(HttpSucessDelegate responder, HttpErrorDelegate error, long lnAcntNo, int nGdsNo)
    {
        string sxml = string.Format("<request cmd=\"BuyExtend\" acnt=\"{0}\" gds=\"{1}\" />", lnAcntNo, nGdsNo);
        SendRequest(responder, error, sxml, lnAcntNo);
    }

	/// <summary>
    /// 경험치 획득
    /// </summary>
    public void BuyExpr(HttpSucessDelegate responder, HttpErrorDelegate error, long lnAcntNo, int nGdsNo)
    {
        string sxml = string.Format("<request cmd=\"BuyExpr\" acnt=\"{0}\" gds=\"{1}\" />", lnAcntNo, nGdsNo);
        SendRequest(responder, error, sxml, lnAcntNo);
    }

    /// <summary>
    /// 젬을 장착하여 능력 증가
    /// </summary>
    public void EquipJewel(HttpSucessDelegate responder, HttpErrorDelegate error, long lnAcntNo, int nHeroNo, int nItemCd)
    {
        string sxml = string.Format("<request cmd=\"EquipJewel\" acnt=\"{0}\" hno=\"{1}\" icd=\"{2}\" />", lnAcntNo, nHeroNo, nItemCd);
        SendRequest(responder, error, sxml, lnAcntNo);
    }

    /// <summary>
    /// 젬을 골드로 판매하기
    /// </summary>
    public void SellJewel(HttpSucessDelegate responder, HttpErrorDelegate error, long lnAcntNo, int nItemCd)
    {
        string sxml = string.Format("<request cmd=\"SellJewel\" acnt=\"{0}\" icd=\"{1}\" />", lnAcntNo, nItemCd);
        SendRequest(responder, error, sxml, lnAcntNo);
    }

    /// <summary>
    /// 던전의 최고 순위 1위 정보을 가져 온다.
    /// </summary>
    public void GetRulerOfDungeon(HttpSucessDelegate responder, HttpErrorDelegate error, long lnAcntNo, int nAreaCd, int nDgnCd)
    {
        // Ranking lookup keyed by area and dungeon code, in that attribute order.
        string sxml = string.Format("<request cmd=\"GetRulerOfDungeon\" acnt=\"{0}\" acd=\"{1}\" dcd=\"{2}\" />", lnAcntNo, nAreaCd, nDgnCd);
        SendRequest(responder, error, sxml, lnAcntNo);
    }

    /// <summary>
    /// 메세지 목록을 가져온다.
    /// </summary>
    public void GetMessageList(HttpSucessDelegate responder, HttpErrorDelegate error, long lnAcntNo)
    {
        string sxml = string.Format("<request cmd=\"GetMessageList\" acnt=\"{0}\" />", lnAcntNo);
        SendRequest(responder, error, sxml, lnAcntNo);
    }

    /// <summary>
    /// 액티브 스킬 등록
    /// </summary>
    public void SetActiveItem(HttpSucessDelegate responder, HttpErrorDelegate error, long lnAcntNo, int nHeroNo, int nItemCd)
    {
        // SetActiveItem and UseActiveItem send identical attributes, hero number and item code;
        // only the cmd value tells the server which action to take.
        string sxml = string.Format("<request cmd=\"SetActiveItem\" acnt=\"{0}\" hno=\"{1}\" icd=\"{2}\" />", lnAcntNo, nHeroNo, nItemCd);
        SendRequest(responder, error, sxml, lnAcntNo);
    }

    /// <summary>
    /// 액티브 스킬 사용
    /// </summary>
    public void UseActiveItem(HttpSucessDelegate responder, HttpErrorDelegate error, long lnAcntNo, int nHeroNo, int nItemCd)
    {
        string sxml = string.Format("<request cmd=\"UseActiveItem\" acnt=\"{0}\" hno=\"{1}\" icd=\"{2}\" />", lnAcntNo, nHeroNo, nItemCd);
        SendRequest(responder, error, sxml, lnAcntNo);
    }

    public void GetRulerInfo(HttpSucessDelegate responder, HttpErrorDelegate error, long lnAcntNo)
    {
        string sxml = string.Format("<request cmd=\"GetRulerInfo\" acnt=\"{0}\" />", lnAcntNo);
        SendRequest(responder, error, sxml, lnAcntNo);
    }

    /// <summary>
    /// 새로 도착한 쪽지 확인
    /// </summary>
    public void GetNewPost(HttpSucessDelegate responder, HttpErrorDelegate error, long lnAcntNo)
    {
        string sxml = string.Format("<request cmd=\"GetNewPost\" acnt=\"{0}\" />", lnAcntNo);
        SendRequest(responder, error, sxml, lnAcntNo);
    }

    /// <summary>
    /// 쪽지 읽기
    /// </summary>
    public void GetPostBoxList(HttpSucessDelegate responder, HttpErrorDelegate error, long lnAcntNo)
    {
        string sxml = string.Format("<request cmd=\"GetPostBoxList\" acnt=\"{0}\" />", lnAcntNo);
        SendRequest(responder, error, sxml, lnAcntNo);
    }

    /// <summary>
    /// 보상 아이템 획득
    /// </summary>
    public void ReceiveItems(HttpSucessDelegate responder, HttpErrorDelegate error, long lnAcntNo, string sRegNos, string sKey)
    {
        // sRegNos and sKey are inserted raw into itms and ky; several registration numbers travel
        // in the one string exactly as the caller joined them.
        string sxml = string.Format("<request cmd=\"ReceiveItems\" acnt=\"{0}\" itms=\"{1}\" ky=\"{2}\" />", lnAcntNo, sRegNos, sKey);
        SendRequest(responder, error, sxml, lnAcntNo);
    }

    /// <summary>
    /// 주인공 캐릭터,스킬 리스트 읽기
    /// </summary>
    public void GetCharacterList(HttpSucessDelegate responder, HttpErrorDelegate error, long lnAcntNo)
    {
        string sxml = string.Format("<request cmd=\"GetCharacterList\" acnt=\"{0}\" />", lnAcntNo);
        SendRequest(responder, error, sxml, lnAcntNo);
    }

    /// <summary>
    /// 캐릭터 스킬 정보 읽기
    /// </summary>
    public void GetCharacterSkillList(HttpSucessDelegate responder, HttpErrorDelegate error, long lnAcntNo, int nCharcNo)
    {
        string sxml = string.Format("<request cmd=\"GetCharacterSkillList\" acnt=\"{0}\" cno=\"{1}\" />", lnAcntNo, nCharcNo);
        SendRequest(responder, error, sxml, lnAcntNo);
    }

    /// <summary>
    /// 이어하기
    /// </summary>
    public void ContinuePlay(HttpSucessDelegate responder, HttpErrorDelegate error, long lnAcntNo)
    {
        string sxml = string.Format("<request cmd=\"ContinuePlay\" acnt=\"{0}\" />", lnAcntNo);
        SendRequest(responder, error, sxml, lnAcntNo);
    }

    public void ChangeNickname(HttpSucessDelegate responder, HttpErrorDelegate error, long lnAcntNo, string sNicknm)
    {
        // Escape turns &, <, >, quotes and apostrophes into entities, so a nickname a"b is sent as
        // a&quot;b and cannot end the nm attribute early.
        string sxml = string.Format("<request cmd=\"ChangeNickname\" acnt=\"{0}\" nm=\"{1}\" />", lnAcntNo, SecurityElement.Escape(sNicknm));
        SendRequest(responder, error, sxml, lnAcntNo);
    }


	/* 피버*/
    public void GetFeverAreaInfo(HttpSucessDelegate responder, HttpErrorDelegate error, long lnAcntNo, int nFvrCd, string sPassItems)
    {
        // Area info for fever mode: fcd is the fever code and pitm the pass-item string, inserted
        // unescaped.
        string sxml = string.Format("<request cmd=\"GetFeverAreaInfo\" acnt=\"{0}\" fcd=\"{1}\" pitm=\"{2}\" />", lnAcntNo, nFvrCd, sPassItems);
        SendRequest(responder, error, sxml, lnAcntNo);
    }

    public void SaveFeverArea(HttpSucessDelegate responder, HttpErrorDelegate error, long lnAcntNo, int nFvrCd, float fTime, string sItems)
    {
        // fTime is formatted with the current culture, as in SaveGameResult; itm receives sItems
        // as given.
        string sxml = string.Format("<request cmd=\"SaveFeverArea\" acnt=\"{0}\" fcd=\"{1}\" tm=\"{2}\" itm=\"{3}\" />", lnAcntNo, nFvrCd, fTime, sItems);
        SendRequest(responder, error, sxml, lnAcntNo);
    }

    public void GetFeverFirstRanker(HttpSucessDelegate responder, HttpErrorDelegate error, long lnAcntNo, int nFvrCd)
    {
        string sxml = string.Format("<request cmd=\"GetFeverFirstRanker\" acnt=\"{0}\" fcd=\"{1}\" />", lnAcntNo, nFvrCd);
        SendRequest(responder, error, sxml, lnAcntNo);
    }

	public void GetSPointTodayCount(HttpSucessDelegate responder, HttpErrorDelegate error, long lnAcntNo, int nDv )
    {
        // dv passes nDv through unchanged; this class does not interpret it.
        string sxml = string.Format("<request cmd=\"GetSPointTodayCount\" acnt=\"{0}\" dv=\"{1}\" />", lnAcntNo, nDv );
        SendRequest(responder, error, sxml, lnAcntNo);
    }
    public void AddSPoint(HttpSucessDelegate responder, HttpErrorDelegate error, long lnAcntNo, string sRUsrId,  int nDv )
    {
        // ruid is the receiving user id string, inserted as given.
        string sxml = string.Format("<request cmd=\"AddSPoint\" acnt=\"{0}\" ruid=\"{1}\" dv=\"{2}\" />", lnAcntNo, sRUsrId, nDv );
        SendRequest(responder, error, sxml, lnAcntNo);
    }


	
    public void GetAccountAchieveList(HttpSucessDelegate responder, HttpErrorDelegate error, long lnAcntNo)
    {
        string sxml = string.Format("<request cmd=\"GetAccountAchieveList\" acnt=\"{0}\" />", lnAcntNo);
        SendRequest(responder, error, sxml, lnAcntNo);
    }

    /// <summary>
    /// 업적 점수 보상 (회원 전체 업적 점수를 획득한다.)
    /// </summary>
    public void ReceiveAchieveRewards(HttpSucessDelegate responder, HttpErrorDelegate error, long lnAcntNo, int nAchvNo, string sKey)
    {
        // ky carries the caller's key string next to the achievement number ano.
        string sxml = string.Format("<request cmd=\"ReceiveAchieveRewards\" acnt=\"{0}\" ano=\"{1}\" ky=\"{2}\" />", lnAcntNo, nAchvNo, sKey);
        SendRequest(responder, error, sxml, lnAcntNo);
    }

    /// <summary>
    /// 업적 보상 횟수를 확인한다.
    /// </summary>
    public void GetAccountAchieveRewardsCount(HttpSucessDelegate responder, HttpErrorDelegate error, long lnAcntNo)
    {
        string sxml = string.Format("<request cmd=\"GetAccountAchieveRewardsCount\" acnt=\"{0}\" />", lnAcntNo);
        SendRequest(responder, error, sxml, lnAcntNo);
    }

    /// <summary>
    /// 지키기 던전의 마법 목록과 플레이 정보를 읽어온다.
    /// </summary>
    public void GetDefenseAreaInfo(HttpSucessDelegate responder, HttpErrorDelegate error, long lnAcntNo, int nDefCd, string sPassItems)
    {
        // pitm carries the pass items for the defense area dcd, mirroring GetFeverAreaInfo.
        string sxml = string.Format("<request cmd=\"GetDefenseAreaInfo\" acnt=\"{0}\" dcd=\"{1}\" pitm=\"{2}\" />", lnAcntNo, nDefCd, sPassItems);
        SendRequest(responder, error, sxml, lnAcntNo);
    }

    /// <summary>
    /// 지키기 최초 랭커 정보
    /// </summary>
    public void GetDefenseFirstRanker(HttpSucessDelegate responder, HttpErrorDelegate error, long lnAcntNo, int nDefCd)
    {
        string sxml = string.Format("<request cmd=\"GetDefenseFirstRanker\" acnt=\"{0}\" dcd=\"{1}\" />", lnAcntNo, nDefCd);
        SendRequest(responder, error, sxml, lnAcntNo);
    }

    /// <summary>
    /// 지키기 결과 저장
    /// </summary>
    public void SaveDefenseArea(HttpSucessDelegate responder, HttpErrorDelegate error, long lnAcntNo, int nFvrCd, float fTime, string sItems, string sSucYn)
    {
        // The parameter named nFvrCd is sent as the dcd attribute; the float fTime goes into tm
        // through culture-dependent formatting.
        string sxml = string.Format("<request cmd=\"SaveDefenseArea\" acnt=\"{0}\" dcd=\"{1}\" tm=\"{2}\" itm=\"{3}\" suc=\"{4}\" />", lnAcntNo, nFvrCd, fTime, sItems, sSucYn);
        SendRequest(responder, error, sxml, lnAcntNo);
    }

    /// <summary>
    /// 지키기 순위보기 캐시 (최대 100명 조회) dv : 1:지역별 스테이지, 2:일일
    /// </summary>
    public void GetRankingList(HttpSucessDelegate responder, HttpErrorDelegate error, long lnAcntNo, int nDv, int nCd)
    {
        // dv chooses the kind of ranking and cd its code; both are passed through as integers.
        string sxml = string.Format("<request cmd=\"GetRankingList\" acnt=\"{0}\" dv=\"{1}\" cd=\"{2}\" />", lnAcntNo, nDv, nCd);
        SendRequest(responder, error, sxml, lnAcntNo);
    }

    /// <summary>
    /// BGM On/Off 설정 값 변경
    /// </summary>
    public void ChangeBGM(HttpSucessDelegate responder, HttpErrorDelegate error, long lnAcntNo, string sYn)
    {
        // yn takes whatever string the caller gives; no check limits it to two values here.
        string sxml = string.Format("<request cmd=\"ChangeBGM\" acnt=\"{0}\" yn=\"{1}\" />", lnAcntNo, sYn);
        SendRequest(responder, error, sxml, lnAcntNo);
    }

    /// <summary>
    /// 스킬 On/Off 설정 값 변경
    /// </summary>
    public void ChangeSND(HttpSucessDelegate responder, HttpErrorDelegate error, long lnAcntNo, string sYn)
    {
        // Same shape as ChangeBGM, for the sound setting, with only the cmd changed.
        string sxml = string.Format("<request cmd=\"ChangeSND\" acnt=\"{0}\" yn=\"{1}\" />", lnAcntNo, sYn);
        SendRequest(responder, error, sxml, lnAcntNo);
    }

    /// <summary>
    /// 튜토리얼 종료 설정 
    /// </summary>
    public void UpdTutorial(HttpSucessDelegate responder, HttpErrorDelegate error, long lnAcntNo)
    {
        string sxml = string.Format("<request cmd=\"UpdTutorial\" acnt=\"{0}\" />", lnAcntNo);
        SendRequest(responder, error, sxml, lnAcntNo);
    }

	/// <summary>
    /// 히어로 최고,최대 레벨 달성 보상
    /// </summary>
    public void ReceiveRewardsItem(HttpSucessDelegate responder, HttpErrorDelegate error, long lnAcntNo, int nItemCd, int nItemCnt, int nDia)
    {
        // Overload taking item code, count and dia; it sends ReceiveRewardsItem.
        string sxml = string.Format("<request cmd=\"ReceiveRewardsItem\" acnt=\"{0}\" icd=\"{1}\" cnt=\"{2}\" dia=\"{3}\" />", lnAcntNo, nItemCd, nItemCnt, nDia);
        SendRequest(responder, error, sxml, lnAcntNo);
    }

	/// <summary>
    /// 지역 달성 보상
    /// </summary>
    public void ReceiveRewardsItem(HttpSucessDelegate responder, HttpErrorDelegate error, long lnAcntNo, long lnPlayNo, int nAreaCd, int nDgnCd, int nSel)
    {
        // Overload taking a long play number, area, dungeon and selection; it sends the distinct
        // command ReceiveRewardsItem2 with attributes pno, acd, dcd and sno.
        string sxml = string.Format("<request cmd=\"ReceiveRewardsItem2\" acnt=\"{0}\" pno=\"{1}\" acd=\"{2}\" dcd=\"{3}\" sno=\"{4}\" />", lnAcntNo, lnPlayNo, nAreaCd, nDgnCd, nSel);
        SendRequest(responder, error, sxml, lnAcntNo);
    }

    /// <summary>    
    /// 로비에 있을 경우와 시스템 이벤트가 있을 경우만 사용함
    /// </summary>
    public void Ping(HttpSucessDelegate responder, HttpErrorDelegate error, long lnAcntNo)
    {
        string sxml = string.Format("<request cmd=\"Ping\" acnt=\"{0}\" />", lnAcntNo);
        SendRequest(responder, error, sxml, lnAcntNo);
    }

	/// <summary>
    /// 진행 중인 프리미엄 할인 목록
    /// </summary>
    public void GetUseGoodsList(HttpSucessDelegate responder, HttpErrorDelegate error, long lnAcntNo)
    {
        string sxml = string.Format("<request cmd=\"GetUseGoodsList\" acnt=\"{0}\" />", lnAcntNo);
        SendRequest(responder, error, sxml, lnAcntNo);
    }


	/// <summary>
    /// 친구 정보 조회
    /// </summary>
    public void GetFriendInfoByUserId(HttpSucessDelegate responder, HttpErrorDelegate error, long lnAcntNo, string sVstUsrId)
    {
        // fuid carries the visited user's id string unescaped.
        string sxml = string.Format("<request cmd=\"GetFriendInfoByUserId\" acnt=\"{0}\" fuid=\"{1}\" />", lnAcntNo, sVstUsrId);
        SendRequest(responder, error, sxml, lnAcntNo);
    }

    /// <summary>
    /// 친구찾기
    /// </summary>
    public void GetRandomFriendInfo(HttpSucessDelegate responder, HttpErrorDelegate error, long lnAcntNo)
    {
        string sxml = string.Format("<request cmd=\"GetRandomFriendInfo\" acnt=\"{0}\" />", lnAcntNo);
        SendRequest(responder, error, sxml, lnAcntNo);
    }

	/// <summary>
    /// 장비 장착 2
    /// </summary>
    public void SelectEquipment2(HttpSucessDelegate responder, HttpErrorDelegate error, long lnAcntNo, int nHeroNo, string sPrtct)
    {
        // SelectEquipment2 and SelectEquipment send identical attributes; prtct takes sPrtct as
        // given.
        string sxml = string.Format("<request cmd=\"SelectEquipment2\" acnt=\"{0}\" hno=\"{1}\" prtct=\"{2}\" />", lnAcntNo, nHeroNo, sPrtct);
        SendRequest(responder, error, sxml, lnAcntNo);
    }

	/// <summary>
    /// 장비 장착
    /// </summary>
    public void SelectEquipment(HttpSucessDelegate responder, HttpErrorDelegate error, long lnAcntNo, int nHeroNo, string sPrtct)
    {
        string sxml = string.Format("<request cmd=\"SelectEquipment\" acnt=\"{0}\" hno=\"{1}\" prtct=\"{2}\" />", lnAcntNo, nHeroNo, sPrtct);
        SendRequest(responder, error, sxml, lnAcntNo);
    }

	/// <summary>
    /// 친구 요청
    /// </summary>
    public void AddFriend(HttpSucessDelegate responder, HttpErrorDelegate error, long lnAcntNo, long lnFrndNo)
    {
        string sxml = string.Format("<request cmd=\"AddFriend\" acnt=\"{0}\" fno=\"{1}\" />", lnAcntNo, lnFrndNo);
        SendRequest(responder, error, sxml, lnAcntNo);
    }

	/// <summary>
    /// 친구 삭제
    /// </summary>
    public void DelFriend(HttpSucessDelegate responder, HttpErrorDelegate error, long lnAcntNo, long lnFrndNo)
    {
        string sxml = string.Format("<request cmd=\"DelFriend\" acnt=\"{0}\" fno=\"{1}\" />", lnAcntNo, lnFrndNo);
        SendRequest(responder, error, sxml, lnAcntNo);
    }

    /// <summary>
    /// 친구 리스트
    /// </summary>
    public void GetGameFriendsList(HttpSucessDelegate responder, HttpErrorDelegate error, long lnAcntNo)
    {
        string sxml = string.Format("<request cmd=\"GetGameFriendsList\" acnt=\"{0}\" />", lnAcntNo);
        SendRequest(responder, error, sxml, lnAcntNo);
    }

	/// <summary>
    /// 친구 리스트 (소환 목록)
    /// </summary>
    public void GetGameFriendsListBySummon(HttpSucessDelegate responder, HttpErrorDelegate error, long lnAcntNo)
    {
        string sxml = string.Format("<request cmd=\"GetGameFriendsListBySummon\" acnt=\"{0}\" />", lnAcntNo);
        SendRequest(responder, error, sxml, lnAcntNo);
    }

	/// <summary>
    /// 친구 추가를 위한 친구 리스트
    /// </summary>
    public void GetGameFriendsListByNickname(HttpSucessDelegate responder, HttpErrorDelegate error, long lnAcntNo, string sNicknm)
    {
        // Escaped like ChangeNickname, since the search text comes from free user input.
        string sxml = string.Format("<request cmd=\"GetGameFriendsListByNickname\" acnt=\"{0}\" nick=\"{1}\" />", lnAcntNo, SecurityElement.Escape(sNicknm));
        SendRequest(responder, error, sxml, lnAcntNo);
    }

	/// <summary>
    /// PVP 매인 정보
    /// </summary>
    public void GetPvpInfo(HttpSucessDelegate responder, HttpErrorDelegate error, long lnAcntNo, int nAreaCd)
    {
        string sxml = string.Format("<request cmd=\"GetPvpInfo\" acnt=\"{0}\" acd=\"{1}\" />", lnAcntNo, nAreaCd);
        SendRequest(responder, error, sxml, lnAcntNo);
    }

    /// <summary>
    /// PVP 지역 보상 리스트
    /// </summary>
    public void GetPvpRewardsList(HttpSucessDelegate responder, HttpErrorDelegate error, long lnAcntNo, int nAreaCd)
    {
        string sxml = string.Format("<request cmd=\"GetPvpRewardsList\" acnt=\"{0}\" acd=\"{1}\" />", lnAcntNo, nAreaCd);
        SendRequest(responder, error, sxml, lnAcntNo);
    }

    /// <summary>
    /// PVP 지역별 TOP100
    /// </summary>
    public void GetPvpRankingList(HttpSucessDelegate responder, HttpErrorDelegate error, long lnAcntNo, int nAreaCd)
    {
        string sxml = string.Format("<request cmd=\"GetPvpRankingList\" acnt=\"{0}\" acd=\"{1}\" />", lnAcntNo, nAreaCd);
        SendRequest(responder, error, sxml, lnAcntNo);
    }


    /// <summary>
    /// PVP 덱 감소
    /// </summary>
    public void RemovePvpDeck(HttpSucessDelegate responder, HttpErrorDelegate error, long lnAcntNo, int nAreaCd, int nIdx)
    {
        // idx is the deck slot to clear in area acd.
        string sxml = string.Format("<request cmd=\"RemovePvpDeck\" acnt=\"{0}\" acd=\"{1}\" idx=\"{2}\" />", lnAcntNo, nAreaCd, nIdx);
        SendRequest(responder, error, sxml, lnAcntNo);
    }

    /// <summary>
    /// PVP 덱 변경
    /// </summary>
    public void ChangePvpDeck(HttpSucessDelegate responder, HttpErrorDelegate error, long lnAcntNo, int nAreaCd, int nIdx, int nHeroNo)
    {
        // Same slot addressing as RemovePvpDeck, plus the hero number to place in that slot.
        string sxml = string.Format("<request cmd=\"ChangePvpDeck\" acnt=\"{0}\" acd=\"{1}\" idx=\"{2}\" hno=\"{3}\" />", lnAcntNo, nAreaCd, nIdx, nHeroNo);
        SendRequest(responder, error, sxml, lnAcntNo);
    }

    /// <summary>
    /// PVP 시작 하기
    /// </summary>
    public void StartPvp(HttpSucessDelegate responder, HttpErrorDelegate error, long lnAcntNo, int nAreaCd, string sItem, int nUseDia)
    {
        // itms carries the item string and dia the diamond amount used, both as given.
        string sxml = string.Format("<request cmd=\"StartPvp\" acnt=\"{0}\" acd=\"{1}\" itms=\"{2}\" dia=\"{3}\" />", lnAcntNo, nAreaCd, sItem, nUseDia);
        SendRequest(responder, error, sxml, lnAcntNo);
    }

    /// <summary>
    /// PVP 결과 저장
    /// </summary>
    public void SavePvpResult(HttpSucessDelegate responder, HttpErrorDelegate error, long lnAcntNo, int nAreaCd, string sWinYn, long lnEnmyNo, string sEnmyHeroes, string sMyHeroes, string sReslts, string sPssItems)
    {
        // Eight placeholders in order: win flag, enemy account, the enemy and own hero strings,
        // results and pass items, all strings unescaped.
        string sxml = string.Format("<request cmd=\"SavePvpResult\" acnt=\"{0}\" acd=\"{1}\" wyn=\"{2}\" eno=\"{3}\" ehs=\"{4}\" mhs=\"{5}\" rslt=\"{6}\" pss=\"{7}\" />", lnAcntNo, nAreaCd, sWinYn, lnEnmyNo, sEnmyHeroes, sMyHeroes, sReslts, sPssItems);
        SendRequest(responder, error, sxml, lnAcntNo);
    }

    /// <summary>
    /// 친구에게 하츄 받기
    /// </summary>
    public void SupportHero(HttpSucessDelegate responder, HttpErrorDelegate error, long lnAcntNo, long lnFrndNo)
    {
        string sxml = string.Format("<request cmd=\"SupportHero\" acnt=\"{0}\" fno=\"{1}\" />", lnAcntNo, lnFrndNo);
        SendRequest(responder, error, sxml, lnAcntNo);
    }

	/// <summary>
    /// 친구 하츄 소환
    /// </summary>
    public void SummonFriendHero(HttpSucessDelegate responder, HttpErrorDelegate error, long lnAcntNo, long lnFrndNo, int nTeamIdx)
    {
        // tidx picks the team slot for the friend's hero.
        string sxml = string.Format("<request cmd=\"SummonFriendHero\" acnt=\"{0}\" fno=\"{1}\" tidx=\"{2}\" />", lnAcntNo, lnFrndNo, nTeamIdx);
        SendRequest(responder, error, sxml, lnAcntNo);
    }

    /// <summary>
    /// 씬 시작시 시작 작업
    /// </summary>
    public void GetSceneInfo(HttpSucessDelegate responder, HttpErrorDelegate error, long lnAcntNo, int nScnNo, string sItems)
    {
        // sno is the scene number and itms the item string sent when a scene starts.
        string sxml = string.Format("<request cmd=\"GetSceneInfo\" acnt=\"{0}\" sno=\"{1}\" itms=\"{2}\" />", lnAcntNo, nScnNo, sItems);
        SendRequest(responder, error, sxml, lnAcntNo);
    }

	/// <summary>
    /// 자유대전 메인 정보
    /// </summary>
    public void GetFreeBattleInfo(HttpSucessDelegate responder, HttpErrorDelegate error, long lnAcntNo, int nScnNo, int nAreaCd)
    {
        string sxml = string.Format("<request cmd=\"GetFreeBattleInfo\" acnt=\"{0}\" sno=\"{1}\" acd=\"{2}\" />", lnAcntNo, nScnNo, nAreaCd);
        SendRequest(responder, error, sxml, lnAcntNo);
    }

	/// <summary>
    /// 자유대전 저장
    /// </summary>
    public void SaveFreePlay(HttpSucessDelegate responder, HttpErrorDelegate error, long lnAcntNo, long lnFreeNo, int nScnNo, int nGold, int nJewel, int nKeyCd, string sUseMercs, string sMerHeroes, float fPlayTm, int nMonCnt, string sSucYn)
    {
        // Eleven placeholders. nJewel is sent as mg, nKeyCd as gcd, and fPlayTm as pt through
        // culture-dependent float formatting; merc and mhno carry the mercenary strings as given.
        string sxml = string.Format("<request cmd=\"SaveFreePlay\" acnt=\"{0}\" fno=\"{1}\" sno=\"{2}\" gd=\"{3}\" mg=\"{4}\" gcd=\"{5}\" merc=\"{6}\" mhno=\"{7}\" pt=\"{8}\" mcnt=\"{9}\" suc=\"{10}\" />",  lnAcntNo, lnFreeNo, nScnNo, nGold, nJewel, nKeyCd, sUseMercs, sMerHeroes, fPlayTm, nMonCnt, sSucYn);
        SendRequest(responder, error, sxml, lnAcntNo);
    }

	/// <summary>
    /// 자유대전 보상 선택 효과과
    /// </summary>
    public void SelectKeyReward(HttpSucessDelegate responder, HttpErrorDelegate error, long lnAcntNo, int nItemCd)
    {
        // SelectKeyReward and UpgradeActiveSkill share one shape, account plus item code icd,
        // differing only in cmd.
        string sxml = string.Format("<request cmd=\"SelectKeyReward\" acnt=\"{0}\" icd=\"{1}\" />", lnAcntNo, nItemCd);
        SendRequest(responder, error, sxml, lnAcntNo);
    }

	/// <summary>
    /// PVP 액티브 스킬 강화
    /// </summary>
    public void UpgradeActiveSkill(HttpSucessDelegate responder, HttpErrorDelegate error, long lnAcntNo, int nItemCd)
    {
        string sxml = string.Format("<request cmd=\"UpgradeActiveSkill\" acnt=\"{0}\" icd=\"{1}\" />", lnAcntNo, nItemCd);
        SendRequest(responder, error, sxml, lnAcntNo);
    }

	/// <summary>
    /// 튜토리얼 던젼 정보
    /// </summary>
    public void GetDungeonTutorial(HttpSucessDelegate responder, HttpErrorDelegate error, long lnAcntNo)
    {
        string sxml = string.Format("<request cmd=\"GetDungeonTutorial\" acnt=\"{0}\" />", lnAcntNo);
        SendRequest(responder, error, sxml, lnAcntNo);
    }

	/// <summary>
    /// 미션 저장
    /// </summary>
    public void UpdMission(HttpSucessDelegate responder, HttpErrorDelegate error, long lnAcntNo, int nIdx)
    {
        // UpdMission and UpdGuide both send a single idx; only cmd tells them apart.
        string sxml = string.Format("<request cmd=\"UpdMission\" acnt=\"{0}\" idx=\"{1}\" />", lnAcntNo, nIdx);
        SendRequest(responder, error, sxml, lnAcntNo);
    }

	/// <summary>
    /// 튜토리얼 저장
    /// </summary>
    public void UpdGuide(HttpSucessDelegate responder, HttpErrorDelegate error, long lnAcntNo, int nIdx)
    {
        string sxml = string.Format("<request cmd=\"UpdGuide\" acnt=\"{0}\" idx=\"{1}\" />", lnAcntNo, nIdx);
        SendRequest(responder, error, sxml, lnAcntNo);
    }

	/// <summary>
    /// 일일미션 리스트 및 진행 정보
    /// </summary>
    public void GetAchieveDailyList(HttpSucessDelegate responder, HttpErrorDelegate error, long lnAcntNo)
    {
        string sxml = string.Format("<request cmd=\"GetAchieveDailyList\" acnt=\"{0}\" />", lnAcntNo);
        SendRequest(responder, error, sxml, lnAcntNo);
    }

	/// <summary>
    /// 일일 업적 보상 받기
    /// </summary>
    public void ReceiveAchieveDailyReward(HttpSucessDelegate responder, HttpErrorDelegate error, long lnAcntNo, int nAchvNo, string sKey)
    {
        // Sends the achievement number as achvno, unlike ReceiveAchieveRewards, which uses ano.
        string sxml = string.Format("<request cmd=\"ReceiveAchieveDailyReward\" acnt=\"{0}\" achvno=\"{1}\" ky=\"{2}\" />", lnAcntNo, nAchvNo, sKey);
        SendRequest(responder, error, sxml, lnAcntNo);
    }

	/// <summary>
    /// 자유 대전 시작시 시작 작업
    /// </summary>
    public void EnterFreeBattle(HttpSucessDelegate responder, HttpErrorDelegate error, long lnAcntNo, int nAreaCd, int nDiff)
    {
        // dff carries the difficulty value nDiff for area acd.
        string sxml = string.Format("<request cmd=\"EnterFreeBattle\" acnt=\"{0}\" acd=\"{1}\" dff=\"{2}\" />", lnAcntNo, nAreaCd, nDiff);
        SendRequest(responder, error, sxml, lnAcntNo);
    }

	/// <summary>
    /// 인게임 구매 아이템 구매 이력 저장 (다이아 사용)
    /// </summary>
    public void AddUseDiaTran(HttpSucessDelegate responder, HttpErrorDelegate error, long lnAcntNo, int nGdsNo)
    {
        // The mxw placeholder is filled with an empty string, so the attribute is present but
        // empty (mxw=""), unlike the overload that sends a wing count.
        string sxml = string.Format("<request cmd=\"AddUseDiaTran\" acnt=\"{0}\" gds=\"{1}\" mxw=\"{2}\" />", lnAcntNo, nGdsNo, "");
        SendRequest(responder, error, sxml, lnAcntNo);
    }
	/// <summary>
    /// 인게임 구매 아이템 구매 이력 저장 (다이아 사용, 날개 에디션)
    /// </summary>
    public void AddUseDiaTran(HttpSucessDelegate responder, HttpErrorDelegate error, long lnAcntNo, int nGdsNo, int nMaxWing)
    {
        string sxml = string.Format("<request cmd=\"AddUseDiaTran\" acnt=\"{0}\" gds=\"{1}\" mxw=\"{2}\" />", lnAcntNo, nGdsNo, nMaxWing);
        SendRequest(responder, error, sxml, lnAcntNo);
    }

	/// <summary>
    /// 인게임 구매 아이템 구매 이력 저장 (다이아 구매)
    /// </summary>
    public void AddBuyDiaTran(HttpSucessDelegate responder, HttpErrorDelegate error, long lnAcntNo, int nGdsNo, string sPrcStr)
    {
        // prcstr carries the price string exactly as supplied, unescaped.
        string sxml = string.Format("<request cmd=\"AddBuyDiaTran\" acnt=\"{0}\" gds=\"{1}\" prcstr=\"{2}\" />", lnAcntNo, nGdsNo, sPrcStr);
        SendRequest(responder, error, sxml, lnAcntNo);
    }

    public void UpdUseDiaTran(HttpSucessDelegate responder, HttpErrorDelegate error, long lnAcntNo, long lnTranNo, string sRslt, string sMsg, string sPurchNo)
    {
        // trn is the long transaction number; rslt, msg and pno are strings passed through as
        // given.
        string sxml = string.Format("<request cmd=\"UpdUseDiaTran\" acnt=\"{0}\" trn=\"{1}\" rslt=\"{2}\" msg=\"{3}\" pno=\"{4}\" />", lnAcntNo, lnTranNo, sRslt, sMsg, sPurchNo);
        SendRequest(responder, error, sxml, lnAcntNo);
    }

	/// <summary>
    /// 이벤트별 모습 및 사용 아이템 가격 체
    /// </summary>
    public void GetEventsInfo(HttpSucessDelegate responder, HttpErrorDelegate error, long lnAcntNo)
    {
        string sxml = string.Format("<request cmd=\"GetEventsInfo\" acnt=\"{0}\" />", lnAcntNo);
        SendRequest(responder, error, sxml, lnAcntNo);
    }

    /// <summary>
    /// 무작위 히어로 레벨업
    /// </summary>
    public void RandomLevelUp(HttpSucessDelegate responder, HttpErrorDelegate error, long lnAcntNo, int nHeroNo)
    {
        // Only the hero number is sent; the level change itself is decided by the server's reply.
        string sxml = string.Format("<request cmd=\"RandomLevelUp\" acnt=\"{0}\" hno=\"{1}\" />", lnAcntNo, nHeroNo);
        SendRequest(responder, error, sxml, lnAcntNo);
    }

    /// <summary>
    /// 추천 리스트
    /// </summary>
    public void GetGuildRcmdList(HttpSucessDelegate responder, HttpErrorDelegate error, long lnAcntNo)
    {
        string sxml = string.Format("<request cmd=\"GetGuildRcmdList\" acnt=\"{0}\" />", lnAcntNo);
        SendRequest(responder, error, sxml, lnAcntNo);
    }

    /// <summary>
    /// 길드 가입 신청 리스트
    /// </summary>
    public void GetGuildAppListByAcnt(HttpSucessDelegate responder, HttpErrorDelegate error, long lnAcntNo)
    {
        string sxml = string.Format("<request cmd=\"GetGuildAppListByAcnt\" acnt=\"{0}\" />", lnAcntNo);
        SendRequest(responder, error, sxml, lnAcntNo);
    }

    /// <summary>
    /// 길드 이름으로 길드 검색
    /// </summary>
    public void FindGuildByName(HttpSucessDelegate responder, HttpErrorDelegate error, long lnAcntNo, string sGNm)
    {
        // Guild names are escaped like nicknames before being placed in gnm.
        string sxml = string.Format("<request cmd=\"FindGuildByName\" acnt=\"{0}\" gnm=\"{1}\" />", lnAcntNo, SecurityElement.Escape(sGNm));
        SendRequest(responder, error, sxml, lnAcntNo);
    }

    /// <summary>
    /// 내 길드 정보
    /// </summary>
    public void GetMyGuildInfo(HttpSucessDelegate responder, HttpErrorDelegate error, long lnAcntNo)
    {
        string sxml = string.Format("<request cmd=\"GetMyGuildInfo\" acnt=\"{0}\" />", lnAcntNo);
        SendRequest(responder, error, sxml, lnAcntNo);
    }

    /// <summary>
    /// 길드 가입 신청
    /// </summary>
    public void AppGuild(HttpSucessDelegate responder, HttpErrorDelegate error, long lnAcntNo, long lnGCd)
    {
        // AppGuild and DelGuildApp send the same account and long guild code gcd, differing only
        // in cmd.
        string sxml = string.Format("<request cmd=\"AppGuild\" acnt=\"{0}\" gcd=\"{1}\" />", lnAcntNo, lnGCd);
        SendRequest(responder, error, sxml, lnAcntNo);
    }

    /// <summary>
    /// 길드 가입 신청 취소
    /// </summary>
    public void DelGuildApp(HttpSucessDelegate responder, HttpErrorDelegate error, long lnAcntNo, long lnGCd)
    {
        string sxml = string.Format("<request cmd=\"DelGuildApp\" acnt=\"{0}\" gcd=\"{1}\" />", lnAcntNo, lnGCd);
        SendRequest(responder, error, sxml, lnAcntNo);
    }

    /// <summary>
    /// 길드 정보
    /// </summary>
    public void GetGuildInfo(HttpSucessDelegate responder, HttpErrorDelegate error, long lnAcntNo, long lnGCd)
    {
        string sxml = string.Format("<request cmd=\"GetGuildInfo\" acnt=\"{0}\" gcd=\"{1}\" />", lnAcntNo, lnGCd);
        SendRequest(responder, error, sxml, lnAcntNo);
    }

    /// <summary>
    /// 팀전 덱 정보
    /// </summary>
    public void AddTeamBtlInfo(HttpSucessDelegate responder, HttpErrorDelegate error, long lnAcntNo)
    {
        string sxml = string.Format("<request cmd=\"AddTeamBtlInfo\" acnt=\"{0}\" />", lnAcntNo);
        SendRequest(responder, error, sxml, lnAcntNo);
    }

    /// <summary>
    /// 팀전 참가 캐릭터 변경
    /// </summary>
    public void UpdTeamBtlDeck(HttpSucessDelegate responder, HttpErrorDelegate error, long lnAcntNo, int nSlotNo, int nHeroNo)
    {
        // sno is the team-battle slot and hno the hero placed in it; DelTeamBtlDeck sends the same
        // pair.
        string sxml = string.Format("<request cmd=\"UpdTeamBtlDeck\" acnt=\"{0}\" sno=\"{1}\" hno=\"{2}\" />", lnAcntNo, nSlotNo, nHeroNo);
        SendRequest(responder, error, sxml, lnAcntNo);
    }

    /// <summary>
    /// 팀전 참가 캐릭터 제거
    /// </summary>
    public void DelTeamBtlDeck(HttpSucessDelegate responder, HttpErrorDelegate error, long lnAcntNo, int nSlotNo, int nHeroNo)
    {
        string sxml = string.Format("<request cmd=\"DelTeamBtlDeck\" acnt=\"{0}\" sno=\"{1}\" hno=\"{2}\" />", lnAcntNo, nSlotNo, nHeroNo);
        SendRequest(responder, error, sxml, lnAcntNo);
    }

    /// <summary>
    /// 팀전 TOP 50
    /// </summary>
    public void GetTeamBtlRank50(HttpSucessDelegate responder, HttpErrorDelegate error, long lnAcntNo)
    {
        string sxml = string.Format("<request cmd=\"GetTeamBtlRank50\" acnt=\"{0}\" />", lnAcntNo);
        SendRequest(responder, error, sxml, lnAcntNo);
    }

    /// <summary>
    /// 팀전 보상 리스트
    /// </summary>
    public void GetTeamBtlRewardsList(HttpSucessDelegate responder, HttpErrorDelegate error, long lnAcntNo)
    {
        string sxml = string.Format("<request cmd=\"GetTeamBtlRewardsList\" acnt=\"{0}\" />", lnAcntNo);
        SendRequest(responder, error, sxml, lnAcntNo);
    }
    
    /// <summary>
    /// 팀전 시작 
    /// </summary>
    public void StartTeamBtl(HttpSucessDelegate responder, HttpErrorDelegate error, long lnAcntNo, string sUseItem, string sUseDia )
    {
        // useitem and usedia are both strings here, inserted as given.
        string sxml = string.Format("<request cmd=\"StartTeamBtl\" acnt=\"{0}\" useitem=\"{1}\" usedia=\"{2}\"/>", lnAcntNo, sUseItem, sUseDia);
        SendRequest(responder, error, sxml, lnAcntNo);
    }

    /// <summary>
    /// 팀전 결과 저장
    /// </summary>
    public void SaveTeamBtl(HttpSucessDelegate responder, HttpErrorDelegate error, long lnAcntNo, long lnLogNo, long lnEnmyNo, string sMyHeroInfo, string sEnmyHeroInfo, string sSucYn)
    {
        // lno links the result to a logged battle; myhero and enmyhero carry the hero strings
        // unescaped.
        string sxml = string.Format("<request cmd=\"SaveTeamBtl\" acnt=\"{0}\" lno=\"{1}\" enmyno=\"{2}\" myhero=\"{3}\" enmyhero=\"{4}\" suc=\"{5}\" />", lnAcntNo, lnLogNo, lnEnmyNo, sMyHeroInfo, sEnmyHeroInfo, sSucYn);
        SendRequest(responder, error, sxml, lnAcntNo);
    }

    /// <summary>
    /// 팀전 기권
    /// </summary>
    public void RenounceTeamBtl(HttpSucessDelegate responder, HttpErrorDelegate error, long lnAcntNo, long lnLogNo)
    {
        string sxml = string.Format("<request cmd=\"RenounceTeamBtl\" acnt=\"{0}\" lno=\"{1}\" />", lnAcntNo, lnLogNo);
        SendRequest(responder, error, sxml, lnAcntNo);
    }

    /// <summary>
    /// 길드 생성
    /// </summary>
    public void MakeGuild(HttpSucessDelegate responder, HttpErrorDelegate error, long lnAcntNo, string sGNm, int nEmb, string sIntro)
    {
        // The name is escaped and emb is an integer, so the formatted text is well-formed XML for
        // LoadXml below.
        string sxml = string.Format("<request cmd=\"MakeGuild\" acnt=\"{0}\" gnm=\"{1}\" emb=\"{2}\" />", lnAcntNo, SecurityElement.Escape(sGNm), nEmb);
        // The free-text intro is not formatted into the string. It is added as an attribute
        // through XmlDocument, whose serializer escapes it.
        XmlDocument oXn = new XmlDocument();
        oXn.LoadXml(sxml);
        XmlAttribute oXa = oXn.CreateAttribute("intro");
        // Setting Value stores the raw text; characters such as < and & become entities only when
        // InnerXml serializes the element.
        oXa.Value = sIntro;
        // The indexer returns the first child element named request, the root built by the format
        // string above.
        XmlElement oXe = oXn["request"];
        oXe.Attributes.Append(oXa);
        // InnerXml re-serializes the whole document, intro included. The resulting text is what
        // gets encrypted and what is matched against the queue after success.
        SendRequest(responder, error, oXn.InnerXml.ToString(), lnAcntNo);
    }

    /// <summary>
    /// 길드 정보 변경
    /// </summary>
    public void ChangeGuild(HttpSucessDelegate responder, HttpErrorDelegate error, long lnAcntNo, long lnGCd, string sGNm, int nEmb, string sIntro)
    {
        // Same build as MakeGuild, with the guild code gcd added before the escaped name and
        // emblem.
        string sxml = string.Format("<request cmd=\"ChangeGuild\" acnt=\"{0}\" gcd=\"{1}\" gnm=\"{2}\" emb=\"{3}\" />", lnAcntNo, lnGCd, SecurityElement.Escape(sGNm), nEmb);
        XmlDocument oXn = new XmlDocument();
        oXn.LoadXml(sxml);
        XmlAttribute oXa = oXn.CreateAttribute("intro");
        oXa.Value = sIntro;
        XmlElement oXe = oXn["request"];
        oXe.Attributes.Append(oXa);
        // The escaped text from InnerXml becomes the queued xml, so a replay resends exactly these
        // bytes before encryption.
        SendRequest(responder, error, oXn.InnerXml.ToString(), lnAcntNo);
    }

    /// <summary>
    /// 길드 공지글 맨 위로
    /// </summary>
    public void ChangeNoticeTop(HttpSucessDelegate responder, HttpErrorDelegate error, long lnAcntNo, long lnGCd, int nRegNo)
    {
        string sxml = string.Format("<request cmd=\"ChangeNoticeTop\" acnt=\"{0}\" gcd=\"{1}\" rno=\"{2}\" />", lnAcntNo, lnGCd, nRegNo);
        SendRequest(responder, error, sxml, lnAcntNo);
    }

    /// <summary>
    /// 길드 공지글 삭제
    /// </summary>
    public void DeleteNotice(HttpSucessDelegate responder, HttpErrorDelegate error, long lnAcntNo, long lnGCd, int nRegNo)
    {
        string sxml = string.Format("<request cmd=\"DeleteNotice\" acnt=\"{0}\" gcd=\"{1}\" rno=\"{2}\" />", lnAcntNo, lnGCd, nRegNo);
        SendRequest(responder, error, sxml, lnAcntNo);
    }

    /// <summary>
    /// 길드 공지글 등록
    /// </summary>
    public void AddGuildNotice(HttpSucessDelegate responder, HttpErrorDelegate error, long lnAcntNo, long lnGCd, string sCnts)
    {
        // Notice text is left out of the format string and attached below as the cnts attribute so
        // the XML serializer escapes it.
        string sxml = string.Format("<request cmd=\"AddGuildNotice\" acnt=\"{0}\" gcd=\"{1}\" />", lnAcntNo, lnGCd);
        XmlDocument oXn = new XmlDocument();
        oXn.LoadXml(sxml);
        XmlAttribute oXa = oXn.CreateAttribute("cnts");
        oXa.Value = sCnts;
        XmlElement oXe = oXn["request"];
        oXe.Attributes.Append(oXa);
        // Serialized document with cnts included, sent and queued like any other command.
        SendRequest(responder, error, oXn.InnerXml.ToString(), lnAcntNo);
    }

    /// <summary>
    /// 길드 공지글 수정
    /// </summary>
    public void UpdGuildNotice(HttpSucessDelegate responder, HttpErrorDelegate error, long lnAcntNo, long lnGCd, int nRegNo, string sCnts)
    {
        // Same pattern as AddGuildNotice, plus the notice registration number rno.
        string sxml = string.Format("<request cmd=\"UpdGuildNotice\" acnt=\"{0}\" gcd=\"{1}\" rno=\"{2}\" />", lnAcntNo, lnGCd, nRegNo);
        XmlDocument oXn = new XmlDocument();
        oXn.LoadXml(sxml);
        XmlAttribute oXa = oXn.CreateAttribute("cnts");
        oXa.Value = sCnts;
        XmlElement oXe = oXn["request"];
        oXe.Attributes.Append(oXa);
        SendRequest(responder, error, oXn.InnerXml.ToString(), lnAcntNo);
    }

    /// <summary>
    /// 길드 해체
    /// </summary>
    public void DismissGuild(HttpSucessDelegate responder, HttpErrorDelegate error, long lnAcntNo, long lnGCd)
    {
        string sxml = string.Format("<request cmd=\"DismissGuild\" acnt=\"{0}\" gcd=\"{1}\" />", lnAcntNo, lnGCd);
        SendRequest(responder, error, sxml, lnAcntNo);
    }

    /// <summary>
    /// 길드원 목록
    /// </summary>
    public void GetGuildMemList(HttpSucessDelegate responder, HttpErrorDelegate error, long lnAcntNo, long lnGCd)
    {
        string sxml = string.Format("<request cmd=\"GetGuildMemList\" acnt=\"{0}\" gcd=\"{1}\" />", lnAcntNo, lnGCd);
        SendRequest(responder, error, sxml, lnAcntNo);
    }

    /// <summary>
    /// 길드 가입신청 목록
    /// </summary>
    public void GetGuildAppList(HttpSucessDelegate responder, HttpErrorDelegate error, long lnAcntNo, long lnGCd)
    {
        string sxml = string.Format("<request cmd=\"GetGuildAppList\" acnt=\"{0}\" gcd=\"{1}\" />", lnAcntNo, lnGCd);
        SendRequest(responder, error, sxml, lnAcntNo);
    }

    /// <summary>
    /// 길드원 탈퇴
    /// </summary>
    public void EjectGuildMember(HttpSucessDelegate responder, HttpErrorDelegate error, long lnAcntNo, long lnGCd, long lnMemNo)
    {
        // mno is the member being removed; acnt is the account issuing the request.
        string sxml = string.Format("<request cmd=\"EjectGuildMember\" acnt=\"{0}\" gcd=\"{1}\" mno=\"{2}\" />", lnAcntNo, lnGCd, lnMemNo);
        SendRequest(responder, error, sxml, lnAcntNo);
    }

    /// <summary>
    /// 길드장 권한 이양
    /// </summary>
    public void DelegateGuildMaster(HttpSucessDelegate responder, HttpErrorDelegate error, long lnAcntNo, long lnGCd, long lnMemNo)
    {
        string sxml = string.Format("<request cmd=\"DelegateGuildMaster\" acnt=\"{0}\" gcd=\"{1}\" mno=\"{2}\" />", lnAcntNo, lnGCd, lnMemNo);
        SendRequest(responder, error, sxml, lnAcntNo);
    }

    /// <summary>
    /// 길드원 탈퇴 처리
    /// </summary>
    public void WithdrawGuildMember(HttpSucessDelegate responder, HttpErrorDelegate error, long lnAcntNo, long lnGCd)
    {
        string sxml = string.Format("<request cmd=\"WithdrawGuildMember\" acnt=\"{0}\" gcd=\"{1}\" />", lnAcntNo, lnGCd);
        SendRequest(responder, error, sxml, lnAcntNo);
    }

    /// <summary>
    /// 길드원 수락
    /// </summary>
    public void ApproveGuildMember(HttpSucessDelegate responder, HttpErrorDelegate error, long lnAcntNo, long lnGCd, long lnAppNo)
    {
        // ano is the application number to accept; RejectGuildMember sends the same attributes.
        string sxml = string.Format("<request cmd=\"ApproveGuildMember\" acnt=\"{0}\" gcd=\"{1}\" ano=\"{2}\" />", lnAcntNo, lnGCd, lnAppNo);
        SendRequest(responder, error, sxml, lnAcntNo);
    }

    /// <summary>
    /// 길드원 거절
    /// </summary>
    public void RejectGuildMember(HttpSucessDelegate responder, HttpErrorDelegate error, long lnAcntNo, long lnGCd, long lnAppNo)
    {
        string sxml = string.Format("<request cmd=\"RejectGuildMember\" acnt=\"{0}\" gcd=\"{1}\" ano=\"{2}\" />", lnAcntNo, lnGCd, lnAppNo);
        SendRequest(responder, error, sxml, lnAcntNo);
    }

    /// <summary>
    /// 길드 출석 정보
    /// </summary>
    public void GetGuildAttend(HttpSucessDelegate responder, HttpErrorDelegate error, long lnAcntNo, long lnGCd)
    {
        string sxml = string.Format("<request cmd=\"GetGuildAttend\" acnt=\"{0}\" gcd=\"{1}\" />", lnAcntNo, lnGCd);
        SendRequest(responder, error, sxml, lnAcntNo);
    }

    /// <summary>
    /// 길드출석
    /// </summary>
    public void AddGuildAttd(HttpSucessDelegate responder, HttpErrorDelegate error, long lnAcntNo, long lnGCd)
    {
        string sxml = string.Format("<request cmd=\"AddGuildAttd\" acnt=\"{0}\" gcd=\"{1}\" />", lnAcntNo, lnGCd);
        SendRequest(responder, error, sxml, lnAcntNo);
    }

    /// <summary>
    /// 길드 출석 아이템 획득
    /// </summary>
    public void ReceiveGuildAttdItem(HttpSucessDelegate responder, HttpErrorDelegate error, long lnAcntNo, long lnGCd)
    {
        string sxml = string.Format("<request cmd=\"ReceiveGuildAttdItem\" acnt=\"{0}\" gcd=\"{1}\" />", lnAcntNo, lnGCd);
        SendRequest(responder, error, sxml, lnAcntNo);
    }

    /// <summary>
    /// 길드 건물 목록
    /// </summary>
    public void GetGuildBdList(HttpSucessDelegate responder, HttpErrorDelegate error, long lnAcntNo, long lnGCd)
    {
        string sxml = string.Format("<request cmd=\"GetGuildBdList\" acnt=\"{0}\" gcd=\"{1}\" />", lnAcntNo, lnGCd);
        SendRequest(responder, error, sxml, lnAcntNo);
    }

    /// <summary>
    /// 건물 강화
    /// </summary>
    public void UpgradeGuildBd(HttpSucessDelegate responder, HttpErrorDelegate error, long lnAcntNo, long lnGCd, int nBdCd)
    {
        // bcd selects which guild building to upgrade.
        string sxml = string.Format("<request cmd=\"UpgradeGuildBd\" acnt=\"{0}\" gcd=\"{1}\" bcd=\"{2}\" />", lnAcntNo, lnGCd, nBdCd);
        SendRequest(responder, error, sxml, lnAcntNo);
    }

    /// <summary>
    /// 길드 건물 발동 화면 정보
    /// </summary>
    public void GetGuildBdActInfo(HttpSucessDelegate responder, HttpErrorDelegate error, long lnAcntNo, long lnGCd, int nBdCd)
    {
        string sxml = string.Format("<request cmd=\"GetGuildBdActInfo\" acnt=\"{0}\" gcd=\"{1}\" bcd=\"{2}\" />", lnAcntNo, lnGCd, nBdCd);
        SendRequest(responder, error, sxml, lnAcntNo);
    }

    /// <summary>
    /// 길드 건물 사용하기
    /// </summary>
    public void ActivateGuildBd(HttpSucessDelegate responder, HttpErrorDelegate error, long lnAcntNo, long lnGCd, int nBdCd, string sType)
    {
        // typ takes sType as given, next to the building code.
        string sxml = string.Format("<request cmd=\"ActivateGuildBd\" acnt=\"{0}\" gcd=\"{1}\" bcd=\"{2}\" typ=\"{3}\" />", lnAcntNo, lnGCd, nBdCd, sType);
        SendRequest(responder, error, sxml, lnAcntNo);
    }

    /// <summary>
    /// 내 프로필
    /// </summary>
    public void GetMyInfo(HttpSucessDelegate responder, HttpErrorDelegate error, long lnAcntNo)
    {
        string sxml = string.Format("<request cmd=\"GetMyInfo\" acnt=\"{0}\" />", lnAcntNo);
        SendRequest(responder, error, sxml, lnAcntNo);
    }

    /// <summary>
    /// 배송 24시간 지난 쪽지 전체 받기
    /// </summary>
    public void ReceivePostAllItems(HttpSucessDelegate responder, HttpErrorDelegate error, long lnAcntNo, int nIdx)
    {
        // idx is sent as a plain integer; its meaning is set by the server command.
        string sxml = string.Format("<request cmd=\"ReceivePostAllItems\" acnt=\"{0}\" idx=\"{1}\" />", lnAcntNo, nIdx);
        SendRequest(responder, error, sxml, lnAcntNo);
    }

    /// <summary>
    /// 캐릭터 구매하기
    /// </summary>
    public void BuyCharacter(HttpSucessDelegate responder, HttpErrorDelegate error, long lnAcntNo, int nCharNo)
    {
        string sxml = string.Format("<request cmd=\"BuyCharacter\" acnt=\"{0}\" cno=\"{1}\" />", lnAcntNo, nCharNo);
        SendRequest(responder, error, sxml, lnAcntNo);
    }

    /// <summary>
    /// 지역별 달성 보상(모든 던전 100위이내 기록)
    /// </summary>
    public void ReceiveAreaRewards(HttpSucessDelegate responder, HttpErrorDelegate error, long lnAcntNo, int nAreaCd)
    {
        string sxml = string.Format("<request cmd=\"ReceiveAreaRewards\" acnt=\"{0}\" acd=\"{1}\" />", lnAcntNo, nAreaCd);
        SendRequest(responder, error, sxml, lnAcntNo);
    }

    /// <summary>
    /// 업적 퀘스트 시작
    /// </summary>
    public void StartAchieve(HttpSucessDelegate responder, HttpErrorDelegate error, long lnAcntNo, int nAchvNo)
    {
        string sxml = string.Format("<request cmd=\"StartAchieve\" acnt=\"{0}\" ano=\"{1}\" />", lnAcntNo, nAchvNo);
        SendRequest(responder, error, sxml, lnAcntNo);
    }

    /// <summary>
    /// 친구 대전 시작
    /// </summary>
    public void BattleWithFriend(HttpSucessDelegate responder, HttpErrorDelegate error, long lnAcntNo)
    {
        string sxml = string.Format("<request cmd=\"BattleWithFriend\" acnt=\"{0}\" />", lnAcntNo);
        SendRequest(responder, error, sxml, lnAcntNo);
    }

    /// <summary>
    /// 전체 퀘스트 리스트
    /// </summary>
    public void GetAccountMasterAchieveList(HttpSucessDelegate responder, HttpErrorDelegate error, long lnAcntNo)
    {
        string sxml = string.Format("<request cmd=\"GetAccountMasterAchieveList\" acnt=\"{0}\" />", lnAcntNo);
        SendRequest(responder, error, sxml, lnAcntNo);
    }

    /// <summary>
    /// 전체 퀘스트 보상
    /// </summary>
    public void ReceiveMasterAchieveRewards(HttpSucessDelegate responder, HttpErrorDelegate error, long lnAcntNo, int nAchvNo)
    {
        string sxml = string.Format("<request cmd=\"ReceiveMasterAchieveRewards\" acnt=\"{0}\" ano=\"{1}\" />", lnAcntNo, nAchvNo);
        SendRequest(responder, error, sxml, lnAcntNo);
    }

    /// <summary>
    /// 이벤트 던전 순위 100
    /// </summary>
    public void GetEventDungeonRankList(HttpSucessDelegate responder, HttpErrorDelegate error, long lnAcntNo, int nEvtCd, int nPage)
    {
        // pg selects the page of the event ranking for event code ecd.
        string sxml = string.Format("<request cmd=\"GetEventDungeonRankList\" acnt=\"{0}\" ecd=\"{1}\" pg=\"{2}\" />", lnAcntNo, nEvtCd, nPage);
        SendRequest(responder, error, sxml, lnAcntNo);
    }

    /// <summary>
    /// 친구 대전 소식 전하기
    /// </summary>
    public void SendFriendBattle(HttpSucessDelegate responder, HttpErrorDelegate error, long lnAcntNo, long lnFrndNo, string sWinYn)
    {
        string sxml = string.Format("<request cmd=\"SendFriendBattle\" acnt=\"{0}\" fno=\"{1}\" win=\"{2}\" />", lnAcntNo, lnFrndNo, sWinYn);
        SendRequest(responder, error, sxml, lnAcntNo);
    }

	/// <summary>
    /// 부화 취소
    /// </summary>
    public void CancelComposedHero(HttpSucessDelegate responder, HttpErrorDelegate error, long lnAcntNo, int nHeroNo)
    {
        string sxml = string.Format("<request cmd=\"CancelComposedHero\" acnt=\"{0}\" hno=\"{1}\" />", lnAcntNo, nHeroNo);
        SendRequest(responder, error, sxml, lnAcntNo);
    }

	/// <summary>
    /// 조합 결과 요청
    /// </summary>
    public void AddComposeHeroComplete(HttpSucessDelegate responder, HttpErrorDelegate error, long lnAcntNo, int nHeroNo)
    {
        string sxml = string.Format("<request cmd=\"AddComposeHeroComplete\" acnt=\"{0}\" hno=\"{1}\" />", lnAcntNo, nHeroNo);
        SendRequest(responder, error, sxml, lnAcntNo);
    }

	/// <summary>
    /// 길드 공성전 정보
    /// </summary>
    public void GetGuildBtlInfo(HttpSucessDelegate responder, HttpErrorDelegate error, long lnAcntNo, long lnGCd)
    {
        string sxml = string.Format("<request cmd=\"GetGuildBtlInfo\" acnt=\"{0}\" gcd=\"{1}\" />", lnAcntNo, lnGCd);
        SendRequest(responder, error, sxml, lnAcntNo);
    }

    /// <summary>
    /// 길드 공성전 덱 변경
    /// </summary>
    public void UpdGuildBtlDeck(HttpSucessDelegate responder, HttpErrorDelegate error, long lnAcntNo, long lnGCd, int nIdx, int nHeroNo)
    {
        // idx is the deck slot and hno the hero placed there for the guild battle.
        string sxml = string.Format("<request cmd=\"UpdGuildBtlDeck\" acnt=\"{0}\" gcd=\"{1}\" idx=\"{2}\" hno=\"{3}\" />", lnAcntNo, lnGCd, nIdx, nHeroNo);
        SendRequest(responder, error, sxml, lnAcntNo);
    }

    /// <summary>
    /// 길드 공성전 덱 초기화
    /// </summary>
    public void DelGuildBtlDeck(HttpSucessDelegate responder, HttpErrorDelegate error, long lnAcntNo, int nIdx)
    {
        // Unlike UpdGuildBtlDeck, this clear request carries no guild code, only the slot index.
        string sxml = string.Format("<request cmd=\"DelGuildBtlDeck\" acnt=\"{0}\" idx=\"{1}\" />", lnAcntNo, nIdx);
        SendRequest(responder, error, sxml, lnAcntNo);
    }

    /// <summary>
    /// 길드 공성전 건물 랭킹
    /// </summary>
    public void GetGuildBtlRank30(HttpSucessDelegate responder, HttpErrorDelegate error, long lnAcntNo, long lnGCd)
    {
        string sxml = string.Format("<request cmd=\"GetGuildBtlRank30\" acnt=\"{0}\" gcd=\"{1}\" />", lnAcntNo, lnGCd);
        SendRequest(responder, error, sxml, lnAcntNo);
    }

	/// <summary>
    /// 길드 공성전 멤버 기여도
    /// </summary>
    public void GetGuildBtlAcntCntrbList(HttpSucessDelegate responder, HttpErrorDelegate error, long lnAcntNo, long lnGCd)
    {
        string sxml = string.Format("<request cmd=\"GetGuildBtlAcntCntrbList\" acnt=\"{0}\" gcd=\"{1}\" />", lnAcntNo, lnGCd);
        SendRequest(responder, error, sxml, lnAcntNo);
    }

    /// <summary>
    /// 길드 공성전 보상 리스트
    /// </summary>
    public void GetGuildBtlRewardsList(HttpSucessDelegate responder, HttpErrorDelegate error, long lnAcntNo, int nDv)
    {
        string sxml = string.Format("<request cmd=\"GetGuildBtlRewardsList\" acnt=\"{0}\" dv=\"{1}\" />", lnAcntNo, nDv);
        SendRequest(responder, error, sxml, lnAcntNo);
    }

    /// <summary>
    /// 길드 공성전 시작
    /// </summary>
    public void StartGuildBtl(HttpSucessDelegate responder, HttpErrorDelegate error, long lnAcntNo, long lnGCd, int nEnemyBdCdSword, int nEnemyBdCdDefend)
    {
        // sbcd and dbcd carry the two enemy building codes chosen for the battle.
        string sxml = string.Format("<request cmd=\"StartGuildBtl\" acnt=\"{0}\" gcd=\"{1}\" sbcd=\"{2}\" dbcd=\"{3}\" />", lnAcntNo, lnGCd, nEnemyBdCdSword, nEnemyBdCdDefend);
        SendRequest(responder, error, sxml, lnAcntNo);
    }

    /// <summary>
    /// 길드 공성전 팀 변경
    /// </summary>
    public void UpdGuildBtlAcntShfl(HttpSucessDelegate responder, HttpErrorDelegate error, long lnAcntNo, long lnGCd, long lnLogNo, int nRegNo, int nTeamSlotNo)
    {
        // Moves the registration rno to team slot tsno within the battle logged as lno.
        string sxml = string.Format("<request cmd=\"UpdGuildBtlAcntShfl\" acnt=\"{0}\" gcd=\"{1}\" lno=\"{2}\" rno=\"{3}\" tsno=\"{4}\" />", lnAcntNo, lnGCd, lnLogNo, nRegNo, nTeamSlotNo);
        SendRequest(responder, error, sxml, lnAcntNo);
    }

    /// <summary>
    /// 길드 공성전 결과
    /// </summary>
    public void SaveGuildBtlResult(HttpSucessDelegate responder, HttpErrorDelegate error, long lnAcntNo, long lnGCd, long lnLogNo, string sMyTeamInfo, long lnEnemyGCd, string sEnemyTeamInfo, string sSucYn)
    {
        // mtinfo and etinfo carry both teams' info strings unescaped; egcd is the enemy guild
        // code.
        string sxml = string.Format("<request cmd=\"SaveGuildBtlResult\" acnt=\"{0}\" gcd=\"{1}\" lno=\"{2}\" mtinfo=\"{3}\" egcd=\"{4}\" etinfo=\"{5}\" syn=\"{6}\" />", lnAcntNo, lnGCd, lnLogNo, sMyTeamInfo, lnEnemyGCd, sEnemyTeamInfo, sSucYn);
        SendRequest(responder, error, sxml, lnAcntNo);
    }

    /// <summary>
    /// 길드 공성전 기권
    /// </summary>
    public void UpdGuildBtlRenun(HttpSucessDelegate responder, HttpErrorDelegate error, long lnAcntNo, long lnGCd, long lnLogNo, string sSucYn)
    {
        string sxml = string.Format("<request cmd=\"UpdGuildBtlRenun\" acnt=\"{0}\" gcd=\"{1}\" lno=\"{2}\" syn=\"{3}\" />", lnAcntNo, lnGCd, lnLogNo, sSucYn);
        SendRequest(responder, error, sxml, lnAcntNo);
    }
    


    /// <summary>
    /// 공성전 길드 초대
    /// </summary>
    public void AddGuildInvite(HttpSucessDelegate responder, HttpErrorDelegate error, long lnAcntNo, long lnGCd, long lnAcntNoInv)
    {
        // acntinv is the invited account, written as a long in decimal.
        string sxml = string.Format("<request cmd=\"AddGuildInvite\" acnt=\"{0}\" gcd=\"{1}\" acntinv=\"{2}\" />", lnAcntNo, lnGCd, lnAcntNoInv);
        SendRequest(responder, error, sxml, lnAcntNo);
    }

    /// <summary>
    /// 길드 초대 수락
    /// </summary>
    public void AcceptGuildInvite(HttpSucessDelegate responder, HttpErrorDelegate error, long lnAcntNo, long lnGCd)
    {
        string sxml = string.Format("<request cmd=\"AcceptGuildInvite\" acnt=\"{0}\" gcd=\"{1}\" />", lnAcntNo, lnGCd);
        SendRequest(responder, error, sxml, lnAcntNo);
    }

    /// <summary>
    /// 길드 초대 거부
    /// </summary>
    public void DelGuildInvite(HttpSucessDelegate responder, HttpErrorDelegate error, long lnAcntNo, long lnGCd)
    {
        string sxml = string.Format("<request cmd=\"DelGuildInvite\" acnt=\"{0}\" gcd=\"{1}\" />", lnAcntNo, lnGCd);
        SendRequest(responder, error, sxml, lnAcntNo);
    }

    /// <summary>
    /// 길드 초대 목록
    /// </summary>
    public void GetGuildInvite(HttpSucessDelegate responder, HttpErrorDelegate error, long lnAcntNo)
    {
        string sxml = string.Format("<request cmd=\"GetGuildInvite\" acnt=\"{0}\"  />", lnAcntNo);
        SendRequest(responder, error, sxml, lnAcntNo);
    }

    /// <summary>
    /// 길드 초대 공성전 숫자
    /// </summary>
    public void GetGuildInviteCnt(HttpSucessDelegate responder, HttpErrorDelegate error, long lnAcntNo)
    {
        string sxml = string.Format("<request cmd=\"GetGuildInviteCnt\" acnt=\"{0}\" />", lnAcntNo);
        SendRequest(responder, error, sxml, lnAcntNo);
    }

    /// <summary>
    /// 길드 초대 상대 길드 방문
    /// </summary>
    public void GetGuildInviteVisit(HttpSucessDelegate responder, HttpErrorDelegate error, long lnAcntNo, long lnGCd, long lnAcntNoInv)
    {
        string sxml = string.Format("<request cmd=\"GetGuildInviteVisit\" acnt=\"{0}\" gcd=\"{1}\" acntinv=\"{2}\" />", lnAcntNo, lnGCd, lnAcntNoInv);
        SendRequest(responder, error, sxml, lnAcntNo);
    }

    /// <summary>
    /// 길드 건물 해금
    /// </summary>
    public void AddGuildBdThemePoss(HttpSucessDelegate responder, HttpErrorDelegate error, long lnAcntNo, long lnGCd, int nBdCd, int nBdNo)
    {
        // AddGuildBdThemePoss and UpdGuildBdThemePoss send the same four attributes; only cmd
        // differs.
        string sxml = string.Format("<request cmd=\"AddGuildBdThemePoss\" acnt=\"{0}\" gcd=\"{1}\" bcd=\"{2}\" bno=\"{3}\" />", lnAcntNo, lnGCd, nBdCd, nBdNo);
        SendRequest(responder, error, sxml, lnAcntNo);
    }

    /// <summary>
    /// 길드 건물 꾸미기
    /// </summary>
    public void UpdGuildBdThemePoss(HttpSucessDelegate responder, HttpErrorDelegate error, long lnAcntNo, long lnGCd, int nBdCd, int nBdNo)
    {
        string sxml = string.Format("<request cmd=\"UpdGuildBdThemePoss\" acnt=\"{0}\" gcd=\"{1}\" bcd=\"{2}\" bno=\"{3}\" />", lnAcntNo, lnGCd, nBdCd, nBdNo);
        SendRequest(responder, error, sxml, lnAcntNo);
    }

    /// <summary>
    /// 길드 건물 꾸미기 정보
    /// </summary>
    public void GetGuildBdThemeInfo(HttpSucessDelegate responder, HttpErrorDelegate error, long lnAcntNo, long lnGCd, int nBdCd)
    {
        string sxml = string.Format("<request cmd=\"GetGuildBdThemeInfo\" acnt=\"{0}\" gcd=\"{1}\" bcd=\"{2}\" />", lnAcntNo, lnGCd, nBdCd);
        SendRequest(responder, error, sxml, lnAcntNo);
    }

    /// <summary>
    /// 길드 건물 재건 정보
    /// </summary>
    public void GetGuildBdRenewInfo(HttpSucessDelegate responder, HttpErrorDelegate error, long lnAcntNo, long lnGCd)
    {
        string sxml = string.Format("<request cmd=\"GetGuildBdRenewInfo\" acnt=\"{0}\" gcd=\"{1}\" />", lnAcntNo, lnGCd);
        SendRequest(responder, error, sxml, lnAcntNo);
    }



    /// <summary>
    /// Sends a handshake: the body is the plain UTF-8 bytes of sXml and the headers come from the
    /// caller. The request is then queued with account 0 so ReSendRequest can repeat it with the
    /// same headers.
    /// </summary>
    private void InitRequest(HttpSucessDelegate responder, HttpErrorDelegate error, string sXml, Hashtable headers)
    {
        UTF8Encoding encoding = new UTF8Encoding();

        // Creating WWW with post data and headers starts the POST right away; the coroutine only
        // waits for it to finish.
        WWW www = new WWW(CDefine.CMD_URL, encoding.GetBytes(sXml), headers);
        bool bDecrypt = false;
        // Only the exact greeting text gets an undecrypted reply. Every other handshake body, such
        // as the key sent by InitGame, expects an encrypted reply.
        if (sXml == "Nice to meet  you!!!")
        {
            // StartCoroutine runs the handler up to its first yield on www, so the queue entry
            // added below exists before any reply can try to remove it.
            StartCoroutine(SendRequestHandler(www, sXml, responder, error, bDecrypt));
        }
        else
        {
            bDecrypt = true;
            StartCoroutine(SendRequestHandler(www, sXml, responder, error, bDecrypt));
        }

        // Recorded after the send. The handler's match on xml and responder finds this entry once
        // the reply arrives in a later frame.
        StructCommand cmd = new StructCommand();
        cmd.xml = sXml;
        cmd.responder = responder;
        cmd.error = error;
        cmd.bDecrypt = bDecrypt;
        cmd.hash = headers;
        cmd.lnAcntNo = 0;
        m_cmdList.Add(cmd);
    }
    /// <summary>
    /// Normal command path. The header carries the account number encrypted with the header cipher,
    /// and the body carries the XML encrypted with m_aes. Every reply is decrypted before reaching
    /// responder, and the unencrypted XML is queued for matching and replay.
    /// </summary>
    public void SendRequest(HttpSucessDelegate responder, HttpErrorDelegate error, string sXml, long lnAcntNo)
    {
        WWWForm form = new WWWForm();
        // The header plaintext is the decimal account number, so account 1234 sends the encryption
        // of "1234".
        form.headers["Authoriation-Flyff"] = m_aesHd.Encrypt(lnAcntNo.ToString());

        bool bDecrypt = true;
        UTF8Encoding encoding = new UTF8Encoding();
        // Encrypt returns a string, which is turned into UTF-8 bytes for the POST body.
        WWW www = new WWW(CDefine.CMD_URL, encoding.GetBytes(m_aes.Encrypt(sXml)), form.headers);
        StartCoroutine(SendRequestHandler(www, sXml, responder, error, bDecrypt));

        StructCommand cmd = new StructCommand();
        cmd.xml = sXml;
        cmd.responder = responder;
        cmd.error = error;
        cmd.bDecrypt = bDecrypt;
        // Headers are not stored because ReSendRequest rebuilds them from lnAcntNo.
        cmd.hash = null;
        cmd.lnAcntNo = lnAcntNo;
        m_cmdList.Add(cmd);
    }
    /// <summary>
    /// Replays only the oldest pending command, m_cmdList[0], without removing it. Removal still
    /// happens in SendRequestHandler when a reply succeeds, so a replay adds no duplicate entry.
    /// With an empty queue it loads the Intro scene instead.
    /// </summary>
    public void ReSendRequest()
    {
        if (m_cmdList.Count > 0)
        {
            StructCommand cmd = m_cmdList[0];
            // An account number of 0 marks an entry made by InitRequest. It is resent unencrypted
            // with its stored headers, matching the first attempt.
            if (cmd.lnAcntNo == 0)
            {
                UTF8Encoding encoding = new UTF8Encoding();
                WWW www = new WWW(CDefine.CMD_URL, encoding.GetBytes(cmd.xml), cmd.hash);
                // Both branches pass the stored bDecrypt, so the greeting still gets its reply as
                // plain text and other handshakes get theirs decrypted.
                if (cmd.xml == "Nice to meet  you!!!")
                {
                    StartCoroutine(SendRequestHandler(www, cmd.xml, cmd.responder, cmd.error, cmd.bDecrypt));
                }
                else
                {
                    StartCoroutine(SendRequestHandler(www, cmd.xml, cmd.responder, cmd.error, cmd.bDecrypt));
                }
            }
            else
            {
                // Rebuilt exactly as in SendRequest, with a new header from the stored account
                // number and the plain XML encrypted again.
                WWWForm form = new WWWForm();
                form.headers["Authoriation-Flyff"] = m_aesHd.Encrypt(cmd.lnAcntNo.ToString());

                UTF8Encoding encoding = new UTF8Encoding();
                WWW www = new WWW(CDefine.CMD_URL, encoding.GetBytes(m_aes.Encrypt(cmd.xml)), form.headers);
                StartCoroutine(SendRequestHandler(www, cmd.xml, cmd.responder, cmd.error, cmd.bDecrypt));
            }
        }
        else
        {
            // With nothing left to retry, the Intro scene is loaded by name; this object survives
            // the load because of DontDestroyOnLoad.
            Application.LoadLevel("Intro");
        }
    }
    /// <summary>
    /// Shared completion path for every send and replay. It waits for the download and routes the
    /// result to one of the two delegates; only on success does it remove the matching queue entry.
    /// </summary>
    private IEnumerator SendRequestHandler(WWW www, string sXml, HttpSucessDelegate responder, HttpErrorDelegate error, bool bDecrypt)
    {
        yield return www;
        // Only a null error counts as success here; the reachability probe in Ping also accepts an
        // empty string.
        if (ReferenceEquals(www.error, null))
        {
            if (bDecrypt)
            {
                // The reply text is decrypted with the same shared cipher that encrypted the
                // request.
                responder(m_aes.Decrypt(www.text));
            }
            else
            {
                responder(www.text);
            }
            // Matches on plaintext and delegate equality (same target and method). With two
            // identical pending requests, the earlier one is removed first. If responder throws,
            // this line is not reached and the entry stays queued.
            int nIdx = m_cmdList.FindIndex(cmd => cmd.xml == sXml && cmd.responder == responder);
            if (nIdx >= 0)
            {
                m_cmdList.RemoveAt(nIdx);
            }
        }
        else
        {
            // On failure nothing is removed, so the command stays available to ReSendRequest; the
            // error delegate only receives the message.
            error(www.error);
        }
    }

    /// <summary>
    /// Drops every pending command; after this, a ReSendRequest call loads the Intro scene instead
    /// of replaying.
    /// </summary>
    public void ClearCommand()
    {
        m_cmdList.Clear();
    }
}
