/*
 * Connects Google Play in-app billing to the game's NotificationCenter. OnEnable subscribes
 * handlers to the GoogleIABManager events and starts billing with the joined public key. Each
 * handler records state in static fields and posts a named notification. An inventory query fills
 * the sorted SKU list and can find an unconsumed purchase. That purchase stays in _lastPurchase
 * until a consume succeeds and its handler clears it. Because the state is static, it can be read
 * without a reference to the component.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Nomads;

public class DCIAPAndroid : DCBase
{
	// Google商品ID
	private static string[] productIds = null;
	
	// 是否支持billing
	private static bool _billingSupport = false;
	
	public static bool isBillingSupport(){
		return _billingSupport;
	}
	
	/// <summary>
	/// Builds the product ID array on the first call and returns the same array afterwards;
	/// queryInventory passes it to the billing library.
	/// </summary>
	private static string[] getProductIds(){
		if (productIds == null) {
			productIds = new string[] {
				"com.nomads.dungeonclash.150gems",
				"com.nomads.dungeonclash.300gems",
				"com.nomads.dungeonclash.450gems",
				"com.nomads.dungeonclash.750gems",
				"com.nomads.dungeonclash.1500gems" };
		}
		
		return productIds;
	}
	
	// Google billing product list
	static List<GoogleSkuInfo> _productList;
	
	/// <summary>
	/// Null until the first successful inventory query stores the SKU list.
	/// </summary>
	public static List<GoogleSkuInfo> getProductList(){
		return _productList;
	}
	
	// query inventory billing 库存
	public static void queryInventory(){
		GoogleIAB.queryInventory(getProductIds());
	}
	
	// 保存购买记录，以便补充订单
	static GooglePurchase _lastPurchase;
	public static void setLastPurchase(GooglePurchase purchase){
		_lastPurchase = purchase;
	}
	
	// 补充未完成订单，google的神奇设定，购买前需要补充这个订单
	public static void consumeItem(){
		// Consumes by the stored purchase's productId. _lastPurchase is cleared only in the
		// consume-success handler, so a failed consume leaves it for another try.
		if (_lastPurchase != null) {
			GoogleIAB.consumeProduct (_lastPurchase.productId);
		} else {
			Debug.LogError("No purchase data to consume");
		}
	}
	
	public static string getPayload() {
		return "92afa12b62e1944f9381db1cb92e1ec1";
	}
	
	void Awake() {
        // Keeping the object across scene loads keeps its event subscriptions alive between
        // scenes.
        DontDestroyOnLoad( this.gameObject );
    }
	
    // Listen to all events
    void OnEnable() {
		// These are the other events that can be subscribed to besides purchaseSucceededEvent & purchaseFailedEvent
		GoogleIABManager.billingSupportedEvent += billingSupportedEvent;
		GoogleIABManager.billingNotSupportedEvent += billingNotSupportedEvent;
		GoogleIABManager.queryInventorySucceededEvent += queryInventorySucceededEvent;
		GoogleIABManager.queryInventoryFailedEvent += queryInventoryFailedEvent;

		GoogleIABManager.purchaseCompleteAwaitingVerificationEvent += purchaseCompleteAwaitingVerificationEvent;
		GoogleIABManager.purchaseSucceededEvent += purchaseSucceededEvent;
		GoogleIABManager.purchaseFailedEvent += purchaseFailedEvent;

		GoogleIABManager.consumePurchaseSucceededEvent += consumePurchaseSucceededEvent;
		GoogleIABManager.consumePurchaseFailedEvent += consumePurchaseFailedEvent;
		
		// the first 20 characters of the joined key are padding
		string key = null;
		string key3 = "YOUR_GOOGLE_PLAY_PUBLIC_KEY_PART_3";
		string key2 = "YOUR_GOOGLE_PLAY_PUBLIC_KEY_PART_2";
		string key1 = "XXXXXXXXXXXXXXXXXXXXYOUR_GOOGLE_PLAY_PUBLIC_KEY_PART_1";
		// The parts are joined as key1, key2, key3, the reverse of the order they are declared in.
		key = key1 + key2 + key3;
		key = key.Substring(20, key.Length - 20);
        GoogleIAB.init(key);
    }
	
	void OnDisable() {
		// Remove all event handlers
		GoogleIABManager.billingSupportedEvent -= billingSupportedEvent;
		GoogleIABManager.billingNotSupportedEvent -= billingNotSupportedEvent;
		GoogleIABManager.queryInventorySucceededEvent -= queryInventorySucceededEvent;
		GoogleIABManager.queryInventoryFailedEvent -= queryInventoryFailedEvent;		
		GoogleIABManager.purchaseCompleteAwaitingVerificationEvent -= purchaseCompleteAwaitingVerificationEvent;
		GoogleIABManager.purchaseSucceededEvent -= purchaseSucceededEvent;
		GoogleIABManager.purchaseFailedEvent -= purchaseFailedEvent;
		GoogleIABManager.consumePurchaseSucceededEvent -= consumePurchaseSucceededEvent;
		GoogleIABManager.consumePurchaseFailedEvent -= consumePurchaseFailedEvent;		
	}
	
	/// <summary>
	/// The supported and unsupported handlers both post BillingCheckedFinish; listeners call
	/// isBillingSupport to tell the two cases apart.
	/// </summary>
	private void billingSupportedEvent() {
		_billingSupport = true;
		NotificationCenter.DefaultCenter().postNotification("BillingCheckedFinish", null, null);
	}
	
	void billingNotSupportedEvent( string error ) {
		_billingSupport = false;
		NotificationCenter.DefaultCenter().postNotification("BillingCheckedFinish", null, null);
	}
	
	void queryInventorySucceededEvent( List<GooglePurchase> purchases, List<GoogleSkuInfo> skus )
    {
		// 按照SKU ID的排序进行排序
		_productList = skus;
		// Sorts the received list in place, shorter product IDs first and then by string.Compare
		// for equal lengths. So the 150gems, 300gems, 450gems and 750gems IDs come before
		// 1500gems.
		_productList.Sort(
			(GoogleSkuInfo x,GoogleSkuInfo y)=>{
				int res = x.productId.Length.CompareTo(y.productId.Length);
				
				if (res == 0) {
					return string.Compare(x.productId, y.productId);
				} else {
					return res;
				}
			}
		);
		
		// Only the first purchase in the Purchased state is handled: it is stored for consumeItem
		// and reported as PurchaseFindNotConsumeItem. The early return means
		// PurchaseQuerySucceeded is not posted in that case.
		for (var i = 0; i < purchases.Count; i++) {
			if (purchases[i].purchaseState == GooglePurchase.GooglePurchaseState.Purchased) {
				_lastPurchase = purchases[i];

				Dictionary<string, object> param = new Dictionary<string, object>();
				param.Add("purchase", purchases[i]);
				NotificationCenter.DefaultCenter().postNotification("PurchaseFindNotConsumeItem", null, param);
				return;
			}
		}
		
		NotificationCenter.DefaultCenter().postNotification("PurchaseQuerySucceeded", null, null);
    }
	
	void queryInventoryFailedEvent( string error ) {
		Debug.LogWarning("Query inventory failed. " + error);
		NotificationCenter.DefaultCenter().postNotification("PurchaseQueryFailed", null, null);
	}
	
	void purchaseCompleteAwaitingVerificationEvent( string purchaseData, string signature ) {
	}
	
	void purchaseSucceededEvent( GooglePurchase purchase ) {
        Debug.Log ("purchaseSucceededEvent: " + purchase);

		// Listeners find the purchase under the "purchase" key of the notification's parameter
		// dictionary.
		Dictionary<string, object> param = new Dictionary<string, object>();
		param.Add("purchase", purchase);
		
		Debug.LogWarning ("DC post purchase succeeded event");
		NotificationCenter.DefaultCenter().postNotification("PurchaseSucceeded", null, param);
	}
	
	void purchaseFailedEvent( string error, int response) {
		Debug.Log ("purchaseFailedEvent: " + error + ", response: " + response);
		
		Dictionary<string, object> param = new Dictionary<string, object>();
		param.Add("error", error);
		param.Add("response", response);
		
		NotificationCenter.DefaultCenter().postNotification("PurchaseFailed", null, param);
	}
	
	void consumePurchaseSucceededEvent( GooglePurchase purchase ) {
		Debug.Log ("consumePurchaseSucceededEvent: " + purchase);
		// After this, consumeItem logs an error until another purchase is stored.
		_lastPurchase = null;
	
		NotificationCenter.DefaultCenter().postNotification("PurchaseConsumeSucceeded", null, null);
	}
	
	void consumePurchaseFailedEvent( string error ) {
		Debug.Log ("consumePurchaseFailedEvent: " + error);
		Dictionary<string, object> param = new Dictionary<string, object>();
		param.Add("error", error);
		
		NotificationCenter.DefaultCenter().postNotification("PurchaseConsumeFailed", null, param);
	}
}
