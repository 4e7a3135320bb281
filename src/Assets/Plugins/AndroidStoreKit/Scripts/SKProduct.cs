/*
 * Plain data holder for one store product: ID, title, type, a display price string, a long micros
 * amount and a currency code. Every property is a bare get/set over its field with no checks, so
 * unset strings stay null and the amount stays zero.
 */
using UnityEngine;

namespace GalbeNia
{
	/// <summary>
	/// 購入商品の詳細のデータクラス
	/// </summary>
	public class SKProduct
	{
		//アイテムＩＤ
		private string m_sProductId;
		//アイテムのタイトル
		private string m_sTitle;
		//アイテムのタイプ
		private string m_sType;
		//アイテムの値段（これも表示用）
		private string m_sPrice;
		//アイテムの値段（微小額）
		private long m_lnPriceAmountMicros;
		//価格の通貨コード
		private string m_sPriceCurrencyCode;
		
		/// <summary>
		/// ストアキットのプロパティ
		/// </summary>
		public string productId
		{
			get{
				return m_sProductId;
			}set{
				m_sProductId = value;
			}
		}
		public string title
		{
			get{
				return m_sTitle;
			}set{
				m_sTitle = value;
			}
		}
		public string type
		{
			get{
				return m_sType;
			}set{
				m_sType = value;
			}
		}
		public string price
		{
			get{
				return m_sPrice;
			}set{
				m_sPrice = value;
			}
		}
		/// <summary>
		/// Stored apart from the price string; nothing in this class keeps the two values
		/// consistent with each other.
		/// </summary>
		public long priceAmountMicros
		{
			get{
				return m_lnPriceAmountMicros;
			}set{
				m_lnPriceAmountMicros = value;
			}
		}
		public string priceCurrencyCode
		{
			get{
				return m_sPriceCurrencyCode;
			}set{
				m_sPriceCurrencyCode = value;
			}
		}
	}
}
