// Stand-in for Prime31's Google in-app billing plugin: there is no billing service here, so init, queries, purchases and consumes all end in the "not available" / failed events on a later frame; no purchase is ever reported.

public static class GoogleIAB
{
	private const string NotAvailable = "Billing not available";
	private const int BillingUnavailableResponse = 3;

	public static void init(string publicKey)
	{
		GoogleIABManager.BillingNotSupported(NotAvailable);
	}

	public static void queryInventory(string[] skus)
	{
		GoogleIABManager.QueryInventoryFailed(NotAvailable);
	}

	public static void purchaseProduct(string sku, string developerPayload)
	{
		GoogleIABManager.PurchaseFailed(NotAvailable, BillingUnavailableResponse);
	}

	public static void consumeProduct(string sku)
	{
		GoogleIABManager.ConsumePurchaseFailed(NotAvailable);
	}
}

public class GooglePurchase
{
	public string productId { get; set; }
	public string developerPayload { get; set; }
}

public class GoogleSkuInfo
{
	public string productId { get; set; }
	public string title { get; set; }
	public string description { get; set; }
	public string price { get; set; }
}
