// Stands in for the Google in-app billing plugin's data: GooglePurchase (with GooglePurchaseState)
// and GoogleSkuInfo. Plain holders with public getters and setters; the game only reads them.
using System;

public class GooglePurchase
{
	public enum GooglePurchaseState
	{
		Purchased,
		Canceled,
		Refunded
	}

	public string packageName { get; set; }
	public string orderId { get; set; }
	public string productId { get; set; }
	public string developerPayload { get; set; }
	public string signature { get; set; }
	public string originalJson { get; set; }
	public GooglePurchaseState purchaseState { get; set; }

	public override string ToString() {
		return string.Format("<GooglePurchase> packageName: {0}, orderId: {1}, productId: {2}, developerPayload: {3}, purchaseState: {4}",
			packageName, orderId, productId, developerPayload, purchaseState);
	}
}

public class GoogleSkuInfo
{
	public string productId { get; set; }
	public string title { get; set; }
	public string price { get; set; }

	/// <summary>
	/// An inventory entry for a SKU of the unpaid store: the title is made from the SKU's last part
	/// ("...150gems" gives "150 gems (Nomads)", the app name in brackets as the store adds it) and
	/// the price says that nothing is for sale.
	/// </summary>
	internal static GoogleSkuInfo Unpriced(string sku) {
		string tail = sku ?? "";
		int dot = tail.LastIndexOf('.');
		if (dot >= 0) tail = tail.Substring(dot + 1);
		int digits = 0;
		while (digits < tail.Length && char.IsDigit(tail[digits])) digits++;
		if (digits > 0 && digits < tail.Length) tail = tail.Substring(0, digits) + " " + tail.Substring(digits);
		return new GoogleSkuInfo { productId = sku, title = tail + " (Nomads)", price = "n/a" };
	}

	public override string ToString() {
		return string.Format("<GoogleSkuInfo> productId: {0}, title: {1}, price: {2}", productId, title, price);
	}
}
