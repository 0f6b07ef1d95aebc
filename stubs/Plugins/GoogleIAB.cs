// Stands in for the Google in-app billing plugin's calls and events (GoogleIAB, GoogleIABManager).
// Billing is a store service and is not rebuilt: this is an unpaid store. init reports billing
// supported, queryInventory reports the asked SKUs with no purchase, purchaseProduct fails and
// consumeProduct fails. Nothing the game calls reports a purchase as paid: only a test's own call
// (ReportPurchase) does, and that purchase is then owned until consumed.
//
// As on a device, the answers arrive later, not inside the call: they are delivered in the next
// Update of a hidden GoogleIABManager object (kept across scene loads). The logo scene holds both
// DCIAPAndroid (which calls init in OnEnable) and LogoManager (whose starter listens for the
// notification DCIAPAndroid posts on the answer); delivering later lets both be enabled first,
// whatever their order in the scene.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class GoogleIAB
{
	/// <summary>Answers with billingSupportedEvent.</summary>
	public static void init(string publicKey) {
		Debug.Log("GoogleIAB.init: billing is reported as supported (unpaid store stand-in)");
		GoogleIABManager.Later(GoogleIABManager.RaiseBillingSupported);
	}

	/// <summary>Answers with queryInventorySucceededEvent: no purchase, one entry per asked SKU.</summary>
	public static void queryInventory(string[] skus) {
		string[] asked = skus == null ? new string[0] : (string[])skus.Clone();
		GoogleIABManager.Later(() => {
			List<GoogleSkuInfo> infos = new List<GoogleSkuInfo>();
			foreach (string sku in asked) infos.Add(GoogleSkuInfo.Unpriced(sku));
			GoogleIABManager.RaiseQueryInventorySucceeded(new List<GooglePurchase>(), infos);
		});
	}

	/// <summary>
	/// Answers with purchaseFailedEvent, response 2, which the gem store reads as "Google Play
	/// service unavailable": there is no store service behind this stand-in.
	/// </summary>
	public static void purchaseProduct(string sku, string developerPayload) {
		Debug.Log("GoogleIAB.purchaseProduct: " + sku + " is not sold (unpaid store stand-in)");
		GoogleIABManager.Later(() => GoogleIABManager.RaisePurchaseFailed(
			"Store service unavailable: " + sku + " cannot be bought here", GoogleIABManager.ServiceUnavailable));
	}

	/// <summary>Consumes an owned purchase of the SKU (consumePurchaseSucceededEvent); with none,
	/// consumePurchaseFailedEvent: nothing was bought, so nothing is consumed.</summary>
	public static void consumeProduct(string sku) {
		GooglePurchase owned = s_Owned.Find(p => p.productId == sku);
		if (owned != null) {
			s_Owned.Remove(owned);
			GoogleIABManager.Later(() => GoogleIABManager.RaiseConsumePurchaseSucceeded(owned));
			return;
		}
		GoogleIABManager.Later(() => GoogleIABManager.RaiseConsumePurchaseFailed(
			"Store service unavailable: no purchase of " + sku + " to consume"));
	}

	static readonly List<GooglePurchase> s_Owned = new List<GooglePurchase>();
	static int s_Orders;

	/// <summary>
	/// For a test's own call only (the game never calls it): the store reports a paid purchase of
	/// the SKU with the payload (purchaseSucceededEvent), owned until consumed. The package is the
	/// SKU less its last part; the receipt (originalJson) holds the purchase's fields, as Google's
	/// does; with no Google key here the signature is a plain marker.
	/// </summary>
	public static GooglePurchase ReportPurchase(string sku, string developerPayload) {
		GooglePurchase purchase = new GooglePurchase {
			packageName = sku.Substring(0, Math.Max(0, sku.LastIndexOf('.'))), productId = sku,
			orderId = "GPA.0000-" + (++s_Orders), developerPayload = developerPayload,
			purchaseState = GooglePurchase.GooglePurchaseState.Purchased, signature = "unsigned",
		};
		purchase.originalJson = System.Text.Json.JsonSerializer.Serialize(new {
			purchase.orderId, purchase.packageName, purchase.productId, purchaseState = 0, purchase.developerPayload,
		});
		s_Owned.Add(purchase);
		GoogleIABManager.Later(() => GoogleIABManager.RaisePurchaseSucceeded(purchase));
		return purchase;
	}
}

/// <summary>The billing events, raised later from a hidden object's Update (see the top of the file).</summary>
public class GoogleIABManager : MonoBehaviour
{
	/// <summary>The purchase-failed response for "service unavailable", as ImpAndroidGemStore reads it.</summary>
	internal const int ServiceUnavailable = 2;

#pragma warning disable 0067 // declared for the subscribers; the store never raises some of them
	public static event Action billingSupportedEvent;
	public static event Action<string> billingNotSupportedEvent;
	public static event Action<List<GooglePurchase>, List<GoogleSkuInfo>> queryInventorySucceededEvent;
	public static event Action<string> queryInventoryFailedEvent;
	public static event Action<string, string> purchaseCompleteAwaitingVerificationEvent;
	public static event Action<GooglePurchase> purchaseSucceededEvent;
	public static event Action<string, int> purchaseFailedEvent;
	public static event Action<GooglePurchase> consumePurchaseSucceededEvent;
	public static event Action<string> consumePurchaseFailedEvent;
#pragma warning restore 0067

	static GoogleIABManager s_Host;
	static readonly List<Action> s_Pending = new List<Action>();

	/// <summary>Queues an answer for the next Update of the hidden host, making the host if needed.</summary>
	internal static void Later(Action answer) {
		if (s_Host == null) {
			s_Pending.Clear();
			GameObject go = new GameObject("GoogleIABManager");
			DontDestroyOnLoad(go);
			s_Host = go.AddComponent<GoogleIABManager>();
		}
		s_Pending.Add(answer);
	}

	void Update() {
		if (!ReferenceEquals(this, s_Host) || s_Pending.Count == 0) return;
		// Answers queued while these run (a handler asking again) wait for the next frame.
		Action[] due = s_Pending.ToArray();
		s_Pending.Clear();
		foreach (Action answer in due) {
			try {
				answer();
			} catch (Exception e) {
				Debug.LogException(e);
			}
		}
	}

	void OnDestroy() {
		if (!ReferenceEquals(this, s_Host)) return;
		s_Host = null;
		s_Pending.Clear();
	}

	internal static void RaiseBillingSupported() {
		if (billingSupportedEvent != null) billingSupportedEvent();
	}

	internal static void RaiseQueryInventorySucceeded(List<GooglePurchase> purchases, List<GoogleSkuInfo> skus) {
		if (queryInventorySucceededEvent != null) queryInventorySucceededEvent(purchases, skus);
	}

	internal static void RaisePurchaseFailed(string error, int response) {
		if (purchaseFailedEvent != null) purchaseFailedEvent(error, response);
	}

	internal static void RaisePurchaseSucceeded(GooglePurchase purchase) {
		if (purchaseSucceededEvent != null) purchaseSucceededEvent(purchase);
	}

	internal static void RaiseConsumePurchaseSucceeded(GooglePurchase purchase) {
		if (consumePurchaseSucceededEvent != null) consumePurchaseSucceededEvent(purchase);
	}

	internal static void RaiseConsumePurchaseFailed(string error) {
		if (consumePurchaseFailedEvent != null) consumePurchaseFailedEvent(error);
	}
}
