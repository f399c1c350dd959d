// Stand-in for the Google Play billing plug-in: billing initialises and lists every product asked for, and every purchase fails unpaid.
using System;
using System.Collections.Generic;

/// <summary>
/// A Google Play purchase of one product.
/// </summary>
public class GooglePurchase
{
    public string productId { get; set; }

    public string orderId { get; set; }

    public string originalJson { get; set; }

    public string signature { get; set; }
}

/// <summary>
/// A product the store lists, with its price text.
/// </summary>
public class GoogleSkuInfo
{
    public string productId { get; set; }

    public string price { get; set; }
}

/// <summary>
/// Billing calls. Each answer is raised at once through GoogleIABManager's events.
/// </summary>
public static class GoogleIAB
{
    private static bool s_initialised;
    private static int s_orderCount;
    private static readonly List<GooglePurchase> s_ownedPurchases = new List<GooglePurchase>();

    /// <summary>
    /// Test hook, for a test's own call only: when true the next purchase is paid (then it
    /// resets). Nothing in the game or the Player sets it.
    /// </summary>
    public static bool TestNextPurchasePaid { get; set; }

    public static void init(string publicKey)
    {
        s_initialised = true;
        GoogleIABManager.RaiseBillingSupported();
    }

    /// <summary>
    /// Answers the owned, not yet consumed purchases and a listing for every sku asked for.
    /// </summary>
    public static void queryInventory(string[] skus)
    {
        if (!s_initialised)
        {
            GoogleIABManager.RaiseQueryInventoryFailed("Billing has not been initialised.");
            return;
        }
        List<GoogleSkuInfo> skuInfos = new List<GoogleSkuInfo>();
        foreach (string sku in skus)
        {
            GoogleSkuInfo info = new GoogleSkuInfo();
            info.productId = sku;
            info.price = "$0.99";
            skuInfos.Add(info);
        }
        GoogleIABManager.RaiseQueryInventorySucceeded(new List<GooglePurchase>(s_ownedPurchases), skuInfos);
    }

    public static void purchaseProduct(string sku, string developerPayload)
    {
        if (!s_initialised || !TestNextPurchasePaid)
        {
            Console.Error.WriteLine("[GoogleIAB] Purchase of " + sku + " not completed: billing is not available.");
            GoogleIABManager.RaisePurchaseFailed("Billing is not available: the purchase of " + sku + " was not completed.");
            return;
        }
        TestNextPurchasePaid = false;
        s_orderCount++;
        GooglePurchase purchase = new GooglePurchase();
        purchase.productId = sku;
        purchase.orderId = "GPA.TEST-" + s_orderCount;
        purchase.originalJson = "{\"orderId\":\"" + purchase.orderId + "\",\"productId\":\"" + sku + "\",\"developerPayload\":\"" + developerPayload + "\"}";
        purchase.signature = string.Empty;
        s_ownedPurchases.Add(purchase);
        GoogleIABManager.RaisePurchaseSucceeded(purchase);
    }

    public static void consumeProduct(string sku)
    {
        GooglePurchase owned = s_ownedPurchases.Find(purchase => purchase.productId == sku);
        if (owned == null)
        {
            GoogleIABManager.RaiseConsumePurchaseFailed("Item not owned: " + sku);
            return;
        }
        s_ownedPurchases.Remove(owned);
        GoogleIABManager.RaiseConsumePurchaseSucceeded(owned);
    }
}

/// <summary>
/// The billing plug-in's answers.
/// </summary>
public static class GoogleIABManager
{
    public static event Action billingSupportedEvent;
    public static event Action<string> billingNotSupportedEvent;
    public static event Action<List<GooglePurchase>, List<GoogleSkuInfo>> queryInventorySucceededEvent;
    public static event Action<string> queryInventoryFailedEvent;
    public static event Action<GooglePurchase> purchaseSucceededEvent;
    public static event Action<string> purchaseFailedEvent;
    public static event Action<GooglePurchase> consumePurchaseSucceededEvent;
    public static event Action<string> consumePurchaseFailedEvent;

    internal static void RaiseBillingSupported()
    {
        billingSupportedEvent?.Invoke();
    }

    internal static void RaiseQueryInventorySucceeded(List<GooglePurchase> purchases, List<GoogleSkuInfo> skuInfos)
    {
        queryInventorySucceededEvent?.Invoke(purchases, skuInfos);
    }

    internal static void RaiseQueryInventoryFailed(string error)
    {
        queryInventoryFailedEvent?.Invoke(error);
    }

    internal static void RaisePurchaseSucceeded(GooglePurchase purchase)
    {
        purchaseSucceededEvent?.Invoke(purchase);
    }

    internal static void RaisePurchaseFailed(string error)
    {
        purchaseFailedEvent?.Invoke(error);
    }

    internal static void RaiseConsumePurchaseSucceeded(GooglePurchase purchase)
    {
        consumePurchaseSucceededEvent?.Invoke(purchase);
    }

    internal static void RaiseConsumePurchaseFailed(string error)
    {
        consumePurchaseFailedEvent?.Invoke(error);
    }
}
