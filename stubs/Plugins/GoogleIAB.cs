// Stand-in for the Google Play billing plugin (not on these machines): a store where nothing is paid.
// Billing is reported as supported, so the shop can list its products; a price query answers each asked
// sku with a placeholder price and an inventory that holds no purchases; a purchase ends in the failure
// event. The answers come at once, on the calling thread, in the order of the calls.
// Only a test's own calls (the Test* methods below) make it answer otherwise.
using System;
using System.Collections.Generic;

public class GoogleIAB
{
    /// <summary>The price every queried sku is given; the store takes no payments.</summary>
    public const string PlaceholderPrice = "$0.99";

    // Response codes of the billing service that the answers carry.
    const int ResponseError = 6;
    const int ResponseItemAlreadyOwned = 7;
    const int ResponseItemNotOwned = 8;

    static readonly object s_lock = new object();
    // Skus owned and not yet consumed: the inventory reports them.
    static readonly List<string> s_ownedSkus = new List<string>();

    public static void init(string publicKey)
    {
        PluginLog.Write("GoogleIAB", "init publicKey=" + PluginLog.Quote(publicKey) + " -> billing supported");
        GoogleIABManager.BillingSupported();
    }

    public static void setAutoVerifySignatures(bool shouldVerify)
    {
        PluginLog.Write("GoogleIAB", "setAutoVerifySignatures " + shouldVerify);
    }

    public static void queryInventory(string[] skus)
    {
        List<GooglePurchase> purchases = new List<GooglePurchase>();
        List<GoogleSkuInfo> skuInfos = new List<GoogleSkuInfo>();
        lock (s_lock)
        {
            if (skus != null)
            {
                foreach (string sku in skus)
                {
                    if (string.IsNullOrEmpty(sku))
                        continue;
                    skuInfos.Add(new GoogleSkuInfo(sku, PlaceholderPrice));
                    if (s_ownedSkus.Contains(sku))
                        purchases.Add(new GooglePurchase(sku));
                }
            }
        }
        PluginLog.Write("GoogleIAB", "queryInventory skus=[" + (skus == null ? "" : string.Join(",", skus)) + "] -> " + skuInfos.Count + " skus at " + PlaceholderPrice + ", " + purchases.Count + " purchases");
        GoogleIABManager.QueryInventorySucceeded(purchases, skuInfos);
    }

    public static void purchaseProduct(string sku)
    {
        bool owned;
        lock (s_lock)
            owned = s_ownedSkus.Contains(sku);
        if (owned)
        {
            PluginLog.Write("GoogleIAB", "purchaseProduct " + sku + " -> failed: already owned");
            GoogleIABManager.PurchaseFailed("Unable to buy item (response: 7:Item Already Owned)", ResponseItemAlreadyOwned);
        }
        else
        {
            PluginLog.Write("GoogleIAB", "purchaseProduct " + sku + " -> failed: nothing was paid");
            GoogleIABManager.PurchaseFailed("Unable to buy item, nothing was paid: this store takes no payments (response: 6:Error)", ResponseError);
        }
    }

    public static void consumeProduct(string sku)
    {
        bool owned;
        lock (s_lock)
            owned = s_ownedSkus.Remove(sku);
        if (owned)
        {
            PluginLog.Write("GoogleIAB", "consumeProduct " + sku + " -> consumed");
            GoogleIABManager.ConsumePurchaseSucceeded(new GooglePurchase(sku));
        }
        else
        {
            PluginLog.Write("GoogleIAB", "consumeProduct " + sku + " -> failed: not owned");
            GoogleIABManager.ConsumePurchaseFailed("Error consuming " + sku + " (response: " + ResponseItemNotOwned + ":Item not owned)");
        }
    }

    // For tests only: nothing in the game, the run or its settings calls these.

    /// <summary>For tests: records the sku as bought before (e.g. on another device); the inventory
    /// reports it until it is consumed.</summary>
    public static void TestRecordOwned(string sku)
    {
        lock (s_lock)
        {
            if (!s_ownedSkus.Contains(sku))
                s_ownedSkus.Add(sku);
        }
    }

    /// <summary>For tests: the skus owned and not consumed.</summary>
    public static string[] TestOwnedSkus()
    {
        lock (s_lock)
            return s_ownedSkus.ToArray();
    }

    /// <summary>For tests: back to a store where nothing is owned.</summary>
    public static void TestReset()
    {
        lock (s_lock)
            s_ownedSkus.Clear();
    }
}
