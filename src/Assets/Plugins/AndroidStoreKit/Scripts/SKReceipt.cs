/*
 * Plain holder for one purchase receipt: product ID, purchase data and signature. Each is a bare
 * get/set with no checks, so unset values stay null.
 */
using UnityEngine;

namespace GalbeNia
{
	/// <summary>
	/// 購入したのレシートのデータクラス
	/// </summary>
	public class SKReceipt
	{
		//商品のIDをあらわすデータ
		private string m_sProductId;
		//購入した
		private string m_sPurchaseData;
		/// <summary>
		/// Kept beside purchaseData; nothing here checks one against the other.
		/// </summary>
		private string m_sSignature;
		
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
		public string purchaseData
		{
			get{
				return m_sPurchaseData;
			}set{
				m_sPurchaseData = value;
			}
		}
		public string signature
		{
			get{
				return m_sSignature;
			}set{
				m_sSignature = value;
			}
		}
	}
}
