/*
 * Unity component that fronts an Android Java billing object. Awake fetches the Java singleton,
 * and Init, Purchase, Consume, GetPurchase, GetAllPurchases and GetProducts forward to it by
 * method name, passing a Unity object and function name for results. It also keeps three in-memory
 * lists (registered product IDs, fetched products and receipts), which callers fill through the
 * Add methods; nothing in this class fills them from the Java side. GetProducts sends the
 * registered IDs, so AddProductId calls must come first. GetInstance hands out one shared
 * component, but only while the static isEnable flag is true.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Text;

namespace GalbeNia
{
	/// <summary>
	/// アプリ内課金とSDKのクラス
	/// </summary>
	public class StoreKit : MonoBehaviour
	{
		//アンドロイドのクラスである、課金を行っているクラス
		private AndroidJavaObject m_joStoreKit;
		
		//アイテムＩＤの登録先である。
		private List<string> m_productIds = new List<string>();
		//取得した商品情報が登録される。
		private List<SKProduct> m_products = new List<SKProduct>();
		//購入した情報が入る
		private List<SKReceipt> m_receipts = new List<SKReceipt>();
		
		//シーングリットをインスタンス化するときのインスタンスのコピーを取っておく
		private static StoreKit s_instance;
		/// <summary>
		/// Gate for GetInstance: while false it returns null and creates nothing, but it does not
		/// affect an instance that already exists.
		/// </summary>
		public static bool isEnable = false;
		/// <summary>
		/// ストアキットのプロパティ
		/// </summary>
		public int productIdCount{
			get{
				return m_productIds.Count;
			}
		}
		
		public int productCount{
			get{
				return m_products.Count;
			}
		}
		
		public int receiptCount{
			get{
				return m_receipts.Count;
			}
		}
		
		// Use this for initialization
		void Awake()
		{
			//アプリ内課金のスクリプトを読み込んでいく。
			AndroidJavaClass ajcStoreKit = new AndroidJavaClass("com.telmelin.storekit.StoreKit");
			// Every bridge method below dereferences this object, so Awake must have run first;
			// AddComponent in GetInstance triggers Awake at once.
			m_joStoreKit = ajcStoreKit.CallStatic<AndroidJavaObject>("getInstance");
			
		}
		
		/// <summary>
		/// 商品IDのプロパティ以下の変数の設定
		/// </summary>
		public void AddProductId(string sProductId)
		{
			// Null, empty and duplicate IDs all throw ArgumentException, so the list holds unique
			// non-empty IDs that GetProducts later joins with '/'.
			if(string.IsNullOrEmpty(sProductId))
			{
				throw new ArgumentException();
			}
			if(m_productIds.Contains(sProductId)) {
				throw new ArgumentException();
			}
			
			m_productIds.Add(sProductId);
		}
		
		public string ProductIdAt(int nIndex)
		{
			// Out-of-range indexes return null instead of throwing; with three IDs, index 3 or -1
			// gives null.
			if((nIndex < 0) || (nIndex >= m_productIds.Count)) {
				return null;
			}
			
			return m_productIds[nIndex];
		}
		
		public IEnumerable<string> EnumerateProductId()
		{
			// Returns the live list, not a copy, so adding an ID while enumerating it throws
			// InvalidOperationException.
			return m_productIds;
		}
		
		//取得商品プロパティ
		public void AddProduct(SKProduct product)
		{
			if(product == null) {
				throw new ArgumentNullException();
			}
			// SKProduct has no Equals override, so Contains compares references: two separate
			// objects with the same productId are both accepted.
			if(m_products.Contains(product)) {
				throw new ArgumentException();
			}
			
			m_products.Add(product);
		}
		
		public SKProduct ProductAt(int nIndex)
		{
			if((nIndex < 0) || (nIndex >= m_products.Count)) {
				return null;
			}
			
			return m_products[nIndex];
		}
		
		/// <summary>
		/// Linear search that returns the first product whose productId equals the argument by
		/// string comparison, or null when none matches.
		/// </summary>
		public SKProduct ProductOf(string sProductId)
		{
			foreach(SKProduct product in m_products) {
				if(product.productId == sProductId) {
					return product;
				}
			}
			
			return null;
		}
		
		public IEnumerable<SKProduct> EnumerateProducts()
		{
			return m_products;
		}
		
		//購入情報（レシート）のプロパティ
		public void AddReceipt(SKReceipt receipt)
		{
			if(receipt == null) {
				throw new ArgumentNullException();
			}
			if(m_receipts.Contains(receipt)) {
				throw new ArgumentException();
			}
			
			m_receipts.Add(receipt);
		}
		
		public SKReceipt ReceiptAt(int nIndex)
		{
			if((nIndex < 0) || (nIndex >= m_receipts.Count)) {
				return null;
			}
			
			return m_receipts[nIndex];
		}
		
		/// <summary>
		/// Invalid indexes are ignored silently. Removing shifts later receipts down by one, so
		/// deleting several by index works safely from the highest index down.
		/// </summary>
		public void DelReceipt(int nIndex)
		{
			if((nIndex < 0) || (nIndex >= m_receipts.Count)) {
				return;
			}
			
			m_receipts.RemoveAt(nIndex);
		}
		
		public IEnumerable<SKReceipt> EnumerateReceipts()
		{
			return m_receipts;
		}
		
		/// <summary>
		/// ライブラリからの処理を呼び出していく。
		/// </summary>
		//アプリ内課金ライブラリの初期化
		public bool Init(string sPublicKey, string sListenerObjectName, string sListenerFunctionName)
		{
			// Returns the Java init result directly; the key and listener names pass through
			// unchanged.
			return m_joStoreKit.Call<bool>("init", sPublicKey, sListenerObjectName, sListenerFunctionName);
		}
		
		//製品を購入する処理
		public void Purchase(string sProductId, string sDeveloperPayload, string sListenerObjectName, string sListenerFunctionName)
		{
			// Nothing comes back from this call, so any outcome can arrive only through the named
			// listener.
			m_joStoreKit.Call("purchase", sProductId, sDeveloperPayload, sListenerObjectName, sListenerFunctionName);
		}
		
		//アイテムを消費する処理
		public void Consume(string sProdutId, string sListenerObjectName, string sListenerFunctionName)
		{
			m_joStoreKit.Call("consume", sProdutId, sListenerObjectName, sListenerFunctionName);
		}
		
		//購入しているアイテムを取得する
		public void GetPurchase(string sProductId, string sListenerObjectName, string sListenerFunctionName)
		{
			m_joStoreKit.Call("getPurchase", sProductId, sListenerObjectName, sListenerFunctionName);
		}
		
		//購入している全部のアイテムを取得する
		public void GetAllPurchases(string sListenerObjectName, string sListenerFunctionName)
		{
			m_joStoreKit.Call("getAllPurchases", sListenerObjectName, sListenerFunctionName);
		}
		
		//製品情報を取得する処理
		public void GetProducts(string sListenerObjectName, string sListenerFunctionName)
		{
			// Joins the registered IDs with '/' and no leading or trailing separator: IDs a, b, c
			// give "a/b/c", and an empty list sends an empty string.
			StringBuilder sbIds = new StringBuilder();
			foreach(string sProductId in m_productIds) {
				// The separator goes before every ID except the first.
				if(sbIds.Length > 0) {
					sbIds.Append("/");
				}
				sbIds.Append(sProductId);
			}
			
			m_joStoreKit.Call("getProducts", sbIds.ToString(), sListenerObjectName, sListenerFunctionName);
		}
		
		/// <summary>
		/// StoreKitオブジェクトを返す
		/// </summary>
		/// <returns>StoreKitオブジェクト</returns>
		public static StoreKit GetInstance()
		{
			//無効化にしていたら強制的に取得しない
			if(!isEnable)
				return null;
			
			//現在のインスタンスがなければ、作る
			if(s_instance == null)
			{
				// Unity's null check also treats a destroyed instance as null, so a new GameObject
				// is made in that case; nothing here keeps it across scene loads.
				GameObject goObject = new GameObject("StoreKit");
				s_instance = goObject.AddComponent<StoreKit>();
				return s_instance;
			}
			else
			{
				return s_instance;
			}
		}
	}
}
