/*
 * Forwards analytics, purchase, user-property and local-notification requests from game code to a
 * native SDK bridge. Each method first returns at once unless Config.instance.isNativeBuild is
 * set, so in other builds every call does nothing. Otherwise it loads Game.Instance into the
 * shared static field, sets string key/value pairs with Params, then calls SendSDKMsg with a
 * message name ("Track", "Tapjoy" or "LocalNotification"). Within one message name, the "type"
 * parameter picks the sub-action. Eeaf works differently and calls eeafPlugin methods directly,
 * chosen by a type string.
 */
using UnityEngine;
using LitJson;
using MobbloGameLib;

public class CSDKPlugin : MonoBehaviour {
	
	/// <summary>
	/// Overwritten with Game.Instance at the start of each sending method, so it holds no state of
	/// its own between calls.
	/// </summary>
	static MobbloGameLib.Game mobblo;

	static System.Collections.Generic.Dictionary<string,int> sx;
		
	public static void TrackEvent(string sEventId, string sPrice) {
		// All parameters are set before SendSDKMsg in each method, so a new parameter must be
		// added above the send line.
		if( !Config.instance.isNativeBuild ) return;
		
		mobblo = Game.Instance;
		mobblo.Params("type", "Event");
		mobblo.Params("name", sEventId);
		mobblo.SendSDKMsg("Track");
	} // end TrackEvent()
	
	
	// EEAF 이벤트
	public static void Eeaf(string sType, string sEventId, string sPrice) {
		if( !Config.instance.isNativeBuild ) return;
		
		// An sType that matches no case falls through the switch and nothing is sent.
		switch( sType ) {
		case "INIT": eeafPlugin.ADINIT(); break;
		case "CPI": eeafPlugin.CPI("YOUR_EEAF_APP_ID", "mobblo", "allstarjp", string.Empty); break;
		// CPA also reads the current user id from CGameProxy.Instance.accountVO, so that account
		// data must already be loaded when "CPA" is passed.
		case "CPA": eeafPlugin.CPA("YOUR_EEAF_APP_ID", sEventId, CGameProxy.Instance.accountVO.UserId, sPrice); break;
		case "DAU": eeafPlugin.DAU("YOUR_EEAF_APP_ID"); break;
		}
	} // end Eeaf()
	
	
	// Tapjoy Custom Event 사용 시 호출(노트 제출하기 , picture , 2)
	public static void TapjoyCustomEvent(string sCategory, string sName) {
		if( !Config.instance.isNativeBuild ) return;
		
		mobblo = Game.Instance;
		mobblo.Params("type", "CustomEvent");
		mobblo.Params("category", sCategory);
		mobblo.Params("name", sName);
		mobblo.SendSDKMsg("Tapjoy");
	} // end TapjoyCustomEvent()
	
	
	// Tapjoy Custom Event 파라미터 전송 사용 시 호출
	public static void TapjoyCustomEventDetail(string sCategory, string sName, string sParam1, string sParam2, string sValue) {
		if( !Config.instance.isNativeBuild ) return;
		
		mobblo = Game.Instance;
		mobblo.Params("type", "CustomEventDetail");
		mobblo.Params("category", sCategory);
		mobblo.Params("name", sName);
		mobblo.Params("param1", sParam1);
		mobblo.Params("param2", sParam2);
		mobblo.Params("value", sValue);
		mobblo.SendSDKMsg("Tapjoy");
	} // end TapjoyCustomEventDetail()
	
	
	// Tapjoy Placement 사용 시 호출(예) Main , picture, Pro)
	public static void TapjoyPlacement(string sPlacement) {
		if( !Config.instance.isNativeBuild ) return;
		
		mobblo = Game.Instance;
		mobblo.Params("type", "Placement");
		mobblo.Params("name", sPlacement);
		mobblo.SendSDKMsg("Tapjoy");
	} // end TapjoyPlacement()
	
	
	// 유저아이디
	public static void TapjoySetUserId(string sUserId) {
		if( !Config.instance.isNativeBuild ) return;
		
		mobblo = Game.Instance;
		mobblo.Params("type", "UserId");
		mobblo.Params("userid", sUserId);
		mobblo.SendSDKMsg("Tapjoy");
	} // end TapjoySetUserId()
	
	
	// 유저 레벨
	public static void TapjoySetUserLevel(int nLevel) {
		if( !Config.instance.isNativeBuild ) return;
		
		mobblo = Game.Instance;
		mobblo.Params("type", "UserLevel");
		// Params takes only strings, so numbers are converted first; for example, level 12 is sent
		// as "12".
		mobblo.Params("level", nLevel.ToString());
		mobblo.SendSDKMsg("Tapjoy");
	} // end TapjoySetUserLevel()
	
	
	// 유저 보유 다이아
	public static void TapjoySetUserCntDia(int nCntDia) {
		if( !Config.instance.isNativeBuild ) return;
		
		mobblo = Game.Instance;
		mobblo.Params("type", "Cnt_Dia");
		mobblo.Params("cntdia", nCntDia.ToString());
		mobblo.SendSDKMsg("Tapjoy");		
	} // end TapjoySetUserCntDia()
	
	
	// Tapjoy 과금 이벤트
	public static void TapjoyPurchase(string sProductId, string sCurrencyCode, string sPrice) {
		if( !Config.instance.isNativeBuild ) return;		
		
		mobblo = Game.Instance;
		mobblo.Params("type", "Purchase");
		mobblo.Params("productid", sProductId);
		mobblo.Params("currencycode", sCurrencyCode);
		mobblo.Params("price", sPrice);
		mobblo.SendSDKMsg("Tapjoy");
	} // end TapjoyPurchase()

	// Mobblo LocalNotification 사용시
	public static void SendMobbloLocalNotification(int nNotiId, string sName, string sMessage, int nSec) {
		if( !Config.instance.isNativeBuild ) return;
		
		mobblo = Game.Instance;
		// Unlike the other messages, this one sets no "type" key; the "LocalNotification" message
		// name alone selects the action. nSec is sent as "firedate", so a delay of 3600 goes out
		// as "3600".
		mobblo.Params("noti_id", nNotiId.ToString());
		mobblo.Params("notikind", sName);
		mobblo.Params("firedate", nSec.ToString());
		mobblo.Params("notimsg", sMessage);
		mobblo.SendSDKMsg( "LocalNotification" );		
	} // end SendMobbloLocalNotification()
	
} // end class
