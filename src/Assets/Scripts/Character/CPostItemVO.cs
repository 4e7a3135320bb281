/*
 * Holds one post item and formats how long it has left before it expires. The constructor parses
 * the expiry timestamp and splits the etc string on colons into parts that three properties read
 * by position. GetRemainTime measures against a current time the caller passes in.
 */
using UnityEngine;
using System;
using System.Globalization;

public class CPostItemVO {
	private int				m_nRegNo;			//우편 공통 번호
	private string			m_sSnd;				//보낸 사람
	private int 			m_nItemCd;			//아이템 키
	private string			m_sItemNm;			//아이템명
	private int				m_nCnt;				//수량
	private string			m_sMsg;				//메시지
	private string			m_sEtc;				//기타
	private int				m_nSec;				//1 또는 365
	private DateTime		m_dtExp;			//유효 기간
	private string [] 		sArrChar;
	
	public CPostItemVO(int nRegNo, string sSnd, int nItemCd, int nCnt, string sMsg, string sEtc, int nSec, string sItemNm, string sExpDt) {
		this.m_nRegNo = nRegNo;
		this.m_sSnd = sSnd;
		this.m_nItemCd = nItemCd;
		this.m_sItemNm = sItemNm;
		this.m_nCnt = nCnt;
		this.m_sMsg = sMsg;
		this.m_sEtc = sEtc;
		this.m_nSec = nSec;
		
		// ParseExact throws a FormatException when sExpDt does not match this pattern exactly, so
		// the object cannot be built from a differently formatted timestamp.
		this.m_dtExp = DateTime.ParseExact(sExpDt, "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);		
		
		// When etc is empty, sArrChar stays null, and AttributeType then returns an empty string.
		if(this.m_sEtc != string.Empty)	
			sArrChar = m_sEtc.Split(':');
	}
	
	public int ItemCode { get { return m_nItemCd; } }
	public string ItemName { get { return m_sItemNm; } }
	public int Count { get { return m_nCnt; } }
	public string Sender { get { return m_sSnd; } }
	public string Message { get { return m_sMsg; } }
	
	public int RegNo { get { return m_nRegNo; } }
	
	public string CharImageName { get { return sArrChar[0]; } }
	public string Grade { get { return sArrChar[1]; } }
	public string AttributeType { get { 
		if(sArrChar == null)
			return string.Empty;
		if(sArrChar.Length > 2) return sArrChar[2]; 
		return string.Empty;
	} }
	
	public DateTime ExpireDate { get { return m_dtExp; } }
	
	public string GetRemainTime(DateTime dtCur) {
		
		// A negative difference means the item has already expired, and the method returns an
		// empty string.
		TimeSpan tsDiffTime = m_dtExp - dtCur;	

		// The cast truncates, so the notification is sent only on a call whose remaining whole
		// seconds equal exactly one day (86400).
		if ((int)tsDiffTime.TotalSeconds == 60 * 60 * 24)
		{
			CGameProxy.Instance.SendMobbloLocalNotification(5001, "ポスト", "ポストに期限間近のアイテムあり！", 10);
		}
		
		System.Text.StringBuilder sb = new System.Text.StringBuilder();
		if (tsDiffTime.TotalSeconds >= 0)
		{
			// At most two units are shown: days with hours, hours with minutes, or minutes alone.
			// For example, 2 days 5 hours 40 minutes gives 残り2日5時間, and 3 hours 0 minutes gives
			// 残り3時間.
			if(tsDiffTime.Days >= 1)
				sb.Append(string.Format("{0}日", tsDiffTime.Days));
			
			if(sb.Length == 0) {
				if(tsDiffTime.Hours >= 1)
					sb.Append(string.Format("{0}時間", tsDiffTime.Hours));
				
				if(sb.Length == 0) {
					if(tsDiffTime.Minutes >= 1) {
						sb.Append(string.Format("{0}分", tsDiffTime.Minutes));
					} else {
						sb.Append("1分未満 ");
					}
				}
				else  {	
					if(tsDiffTime.Minutes > 0) sb.Append(string.Format("{0}分", tsDiffTime.Minutes));
				}
			}
			else {
				if(tsDiffTime.Hours > 0) 
					sb.Append(string.Format("{0}時間", tsDiffTime.Hours));
			}			
			
			return string.Format("残り{0}", sb.ToString());
		}
		
		return string.Empty;
	}
}
