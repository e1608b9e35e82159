/*
 * Turns store billing callbacks into queued transactions and applies them to the game's saved
 * state one at a time. Each store event or replayed purchase is wrapped in a PaymentTransaction,
 * enqueued under a lock and announced to the optional delegate. ProcessNextTransaction then drains
 * the queue, dispatching on the transaction state. Non-consumables are granted at once, while
 * consumables are first sent back to the store to be consumed and are granted when that consume
 * result is queued. m_currentProductId and m_boughtWithCredit carry the product being granted into
 * CompleteProductPurchase, so they are set just before it runs.
 */
using System;
using System.Collections.Generic;

namespace FlowerGarden {

/// <summary>
/// Immutable record of one store event: its state, the store product id (null for purchase and
/// consume failures) and the error text (null for successes).
/// </summary>
public class PaymentTransaction
{
    public PaymentTransaction(PaymentState state, string productId, string error)
    {
        transactionState = state;
        this.productId = productId;
        this.error = error;
    }
    
    public PaymentState transactionState { get; private set; }
    public string productId { get; private set; }
    public string error { get; private set; }
}

public class PaymentTransactionHandler
{
    /// <summary>
    /// The shop catalog is indexed by casting a ProductId to int, and granted purchases are written
    /// into this object's game state, seeds and garden.
    /// </summary>
    private AppData m_appData;
    
    IPaymentTransactionDelegate m_delegate = null;
    
    /// <summary>
    /// Set by RestoreCompletedTransactions and cleared by the first inventory result, so only the
    /// inventory response to a restore request is acted on.
    /// </summary>
    private bool m_restoringPurchases;
    
    /// <summary>
    /// True while a dequeued transaction is being handled; a nested ProcessNextTransaction call
    /// made during that time returns at once, and the outer loop picks up what was queued.
    /// </summary>
    private bool m_processingTransaction;
    /// <summary>
    /// Events waiting to be handled, in arrival order; every enqueue and dequeue holds a lock on
    /// the queue itself.
    /// </summary>
    private System.Collections.Generic.Queue<PaymentTransaction> m_transactionQueue;
    
    /// <summary>
    /// Catalog product being granted; DownloadFreeItem, CompleteTransaction or
    /// CompleteConsumableTransaction set it right before CompleteProductPurchase reads it.
    /// </summary>
    private ProductId m_currentProductId;
    private string m_promoCode;
    
    private bool m_reportErrors;
    /// <summary>
    /// When true, CompleteProductPurchase deducts the product's credit price and analytics tag the
    /// purchase as made with credit; store-driven completions reset it to false.
    /// </summary>
    private bool m_boughtWithCredit;
    
    /// <summary>
    /// True only while EntitlePurchases or RestorePurchases replays receipts, which keeps
    /// ContactServer from recording those replays as new purchases in analytics.
    /// </summary>
    private bool m_entitlingPurchases;
    
    /// <summary>
    /// Starts with an empty queue and subscribes to the store's purchase, consume and inventory
    /// events; Dealloc removes these handlers.
    /// </summary>
    public PaymentTransactionHandler(AppData appData)
    {
        m_appData = appData;
        m_transactionQueue = new System.Collections.Generic.Queue<PaymentTransaction>();
        
        m_processingTransaction = false;
        m_reportErrors = true;
        
        GoogleIABManager.purchaseSucceededEvent += PurchaseSucceeded;
        GoogleIABManager.purchaseFailedEvent += PurchaseFailed;
        GoogleIABManager.consumePurchaseSucceededEvent += ConsumePurchaseSucceeded;
        GoogleIABManager.consumePurchaseFailedEvent += ConsumePurchaseFailed;
        GoogleIABManager.queryInventorySucceededEvent += QueryInventorySucceeded;
        GoogleIABManager.queryInventoryFailedEvent += QueryInventoryFailed;
    }
    
    /// <summary>
    /// Removes exactly the handlers the constructor added, one for one, after dropping the queue.
    /// </summary>
    public void Dealloc()
    {
        m_transactionQueue = null;
        
        GoogleIABManager.purchaseSucceededEvent -= PurchaseSucceeded;
        GoogleIABManager.purchaseFailedEvent -= PurchaseFailed;
        GoogleIABManager.consumePurchaseSucceededEvent -= ConsumePurchaseSucceeded;
        GoogleIABManager.consumePurchaseFailedEvent -= ConsumePurchaseFailed;
        GoogleIABManager.queryInventorySucceededEvent -= QueryInventorySucceeded;
        GoogleIABManager.queryInventoryFailedEvent -= QueryInventoryFailed;
    }
    
    public void SetDelegate(IPaymentTransactionDelegate callback)
    {
        m_delegate = callback;
    }
    
    /// <summary>
    /// Each notifier does nothing when no delegate has been set through SetDelegate.
    /// </summary>
    private void NotifyDelegateTransactionAdded()
    {
        if (m_delegate != null)
          m_delegate.TransactionAdded();
    }
    
    private void NotifyDelegateTransactionStarted(ProductId productId)
    {
        if (m_delegate != null)
          m_delegate.TransactionStarted(productId);
    }
    
    /// <summary>
    /// Passes how many transactions are still queued, so a delegate can tell whether more results
    /// follow; after the last queued purchase is handled this is 0.
    /// </summary>
    private void NotifyDelegateTransactionCompleted(ProductId productId)
    {
        if (m_delegate != null)
          m_delegate.TransactionCompleted(productId, m_transactionQueue.Count);
    }
    
    private void NotifyDelegateTransactionCancelled()
    {
        if (m_delegate != null)
          m_delegate.TransactionCancelled();
    }
    
    private void NotifyDelegateDownloadStarted()
    {
        if (m_delegate != null)
          m_delegate.DownloadStarted();
    }
    
    private void NotifyDelegateRestoreFinished()
    {
        if (m_delegate != null)
          m_delegate.RestoreFinished();
    }
    
    /// <summary>
    /// Tells the delegate the product's transaction has started and, unless receipts are being
    /// replayed, records a "purchase item" event carrying the credit flag, plus a "purchase with
    /// cash" event for non-credit buys.
    /// </summary>
    private void ContactServer(string action)
    {
        ShopProduct product = m_appData.m_shopCatalog.m_products[(int)m_currentProductId];
        
        NotifyDelegateTransactionStarted(m_currentProductId);
        
        string productId = ShopProductUtils.CreateAppStoreId(product);
        
        if (!m_entitlingPurchases)
        {
            AnalyticsUtils.RecordEvent("purchase item",
                                       "item", productId,
                                       "with credit", m_boughtWithCredit.ToString());
            
            if (!m_boughtWithCredit)
            {
                AnalyticsUtils.RecordEvent("purchase with cash",
                                           "item", productId);
            }
        }
    }
    
    /// <summary>
    /// Grants m_currentProductId: credit buys are charged, and non-gift products have the purchase
    /// recorded with its fertilizer doses, the keychain updated and the game state saved before the
    /// delegate hears of completion.
    /// </summary>
    private void CompleteProductPurchase()
    {
        ShopProduct product = m_appData.m_shopCatalog.m_products[(int)m_currentProductId];
        
        if (m_boughtWithCredit)
        {
            GameStateUtils.ChangeCreditTotal(ref m_appData.m_gameState, -product.m_credits);
        }
        
        if (!ShopProductUtils.IsGift(product))
        {
            PurchaseUtils.SetPurchase(ref m_appData.m_gameState, ref m_appData.m_seeds, m_appData.m_garden, product.m_id, product.m_fertilizerDoses);
            PurchaseUtils.UpdateKeychain(m_appData.m_gameState.m_purchases);
            SerializationUtils.SaveGameState(m_appData.m_gameState);
        }
        
        product.m_new = false;
        // Writing the product back into its catalog slot keeps the cleared new flag in the
        // catalog.
        m_appData.m_shopCatalog.m_products[(int)m_currentProductId] = product;
        
        ContactServer("recordpurchase");
        NotifyDelegateTransactionCompleted(m_currentProductId);
        
        // Clearing the busy flag lets ProcessNextTransaction's loop move on to the next queued
        // event.
        m_processingTransaction = false;
    }
    
    /// <summary>
    /// Starts a store purchase; the outcome arrives later through the purchase events, and
    /// CompleteTransaction takes the product from the returned store id, not from this argument.
    /// </summary>
    public void PurchaseItem(ProductId productId)
    {
        m_reportErrors = true;
        m_boughtWithCredit = false;
        
        if (ShopCatalogPriceDownloader.IsBillingSupported)
        {
            ShopProduct product = m_appData.m_shopCatalog.m_products[(int)productId];
            string appStoreId = ShopProductUtils.CreateAppStoreId(product);
            
            GoogleIAB.purchaseProduct(appStoreId);
        }
        else
        {
            // Without billing support the request ends here: the user is alerted and the delegate
            // gets a cancellation instead of a started transaction.
            string okString = Loc.NSLocalizedString("OK", "OK");
            string title = Loc.NSLocalizedString("Purchases Not Enabled", "String telling the user that purchases are not enabled on their device.");
            string message = Loc.NSLocalizedString("To be able to make any in-app purchases, make sure you have the latest version of Google Play.", "String asking the user to check the version of Google Play.");
            
            UIAlertView av = new UIAlertView(title, message, null, okString, null);
            av.Show();
            
            NotifyDelegateTransactionCancelled();
            m_processingTransaction = false;
        }
    }
    
    /// <summary>
    /// Grants a product at once without the store; with withCredit true the negated m_credits is
    /// passed to ChangeCreditTotal.
    /// </summary>
    public void DownloadFreeItem(ProductId productId, bool withCredit)
    {
        m_reportErrors = true;
        
        m_currentProductId = productId;
        m_boughtWithCredit = withCredit;
        
        CompleteProductPurchase();
    }
    
    /// <summary>
    /// Drains the queue in order while no transaction is in progress. The count is rechecked under
    /// the lock, and a null result ends the loop. Purchased, Failed, Restored and the two consume
    /// states set the busy flag before dispatch, and the purchase and consume handlers clear it
    /// before returning, so the loop continues.
    /// </summary>
    private void ProcessNextTransaction()
    {
        if (m_processingTransaction) return;
        
        while(m_transactionQueue.Count > 0)
        {
            PaymentTransaction transaction = null;
            
            lock(m_transactionQueue)
            {
                if(m_transactionQueue.Count > 0)
                    transaction = m_transactionQueue.Dequeue();
            }
            
            if(transaction == null) return;
            
            switch(transaction.transactionState)
            {
                // Purchasing entries are dropped without setting the busy flag.
                case PaymentState.SKPaymentTransactionStatePurchasing:
                    break;
                case PaymentState.SKPaymentTransactionStatePurchased:
                    m_processingTransaction = true;
                    CompleteTransaction(transaction);
                    break;
                case PaymentState.SKPaymentTransactionStateFailed:
                    m_processingTransaction = true;
                    FailedTransaction(transaction);
                    break;
                case PaymentState.SKPaymentTransactionStateRestored:
                    m_processingTransaction = true;
                    RestoreTransaction(transaction);
                    break;
                case PaymentState.ConsumePurchaseSucceeded:
                    m_processingTransaction = true;
                    CompleteConsumableTransaction(transaction);
                    break;
                case PaymentState.ConsumePurchaseFailed:
                    m_processingTransaction = true;
                    FailedConsumableTransaction(transaction);
                    break;
                default:
                    break;
            }
        }
    }
    
    /// <summary>
    /// Maps the store id back to a catalog product. Non-consumables are granted now; consumables
    /// are only sent for consumption, and the grant waits for ConsumePurchaseSucceeded to come back
    /// through the queue.
    /// </summary>
    private void CompleteTransaction(PaymentTransaction transaction)
    {
        ProductId productId = ShopCatalogUtils.GetProductIdFromAppStoreId(m_appData.m_shopCatalog, transaction.productId);
        ShopProduct product = m_appData.m_shopCatalog.m_products[(int)productId];
        
        m_currentProductId = product.m_id;
        m_boughtWithCredit = false;
        
        if (!product.m_consumable)
        {
            CompleteProductPurchase();
        }
        else
        {
            // Cleared before consumeProduct because its result arrives as a new queued event that
            // must not be blocked by this one.
            m_processingTransaction = false;
            GoogleIAB.consumeProduct(transaction.productId);
        }
    }
    
    /// <summary>
    /// Runs once the store has consumed a consumable and grants it through the same path as a
    /// non-consumable, never with credit.
    /// </summary>
    private void CompleteConsumableTransaction(PaymentTransaction transaction)
    {
        ProductId productId = ShopCatalogUtils.GetProductIdFromAppStoreId(m_appData.m_shopCatalog, transaction.productId);
        ShopProduct product = m_appData.m_shopCatalog.m_products[(int)productId];
        
        m_currentProductId = product.m_id;
        m_boughtWithCredit = false;
        
        CompleteProductPurchase();
    }
    
    /// <summary>
    /// Picks the alert from the error text: "response: 7:" means the item is already owned and
    /// sends the user to Restore Purchases; any other error without "response: -1005" gets a
    /// generic failure alert. The delegate hears of a cancellation in every case.
    /// </summary>
    private void FailedTransaction(PaymentTransaction transaction)
    {
        if (transaction.error.IndexOf("response: 7:") >= 0)
        {
            string okString = Loc.NSLocalizedString("OK", "OK");
            string title = Loc.NSLocalizedString("Purchase cancelled", "String indicating a purchase was cancelled.");
            string message = Loc.NSLocalizedString("Item already owned. Please go to the Flower Shop's settings to Restore Purchases", "String asking the user to restore purchases.");
            UIAlertView av = new UIAlertView(title, message, null, okString, null);
            av.Show();
        }
        else
        {
            bool userCancelled = transaction.error.IndexOf("response: -1005") >= 0;
            // on Nexus, user canceling sends a failed transaction with response code -1005
            
            if (!userCancelled)
            {
                string okString = Loc.NSLocalizedString("OK", "OK");
                string title = Loc.NSLocalizedString("Purchase failed", "String indicating a purchase failed.");
                string message = Loc.NSLocalizedString("Please, try again later.", "String asking the user to try again later.");
                UIAlertView av = new UIAlertView(title, message, null, okString, null);
                av.Show();
            }
        }
        
        NotifyDelegateTransactionCancelled();
        m_processingTransaction = false;
    }
    
    /// <summary>
    /// Consumption is requested in CompleteTransaction after a purchase succeeded, so this alert
    /// still reports success and promises a later grant.
    /// </summary>
    private void FailedConsumableTransaction(PaymentTransaction transaction)
    {
        // ignore consumable failed transactions on restores due to async operation being in progress
        if (transaction.error.IndexOf("Can't start async operation") < 0)
        {
            string okString = Loc.NSLocalizedString("OK", "OK");
            string title = Loc.NSLocalizedString("Purchase succeeded", "String indicating a purchase succeeded.");
            string message = Loc.NSLocalizedString("The item will be granted to you as soon as possible (restarting the game may help)", "String telling the user the item will be granted as soon as possible.");
            
            UIAlertView av = new UIAlertView(title, message, null, okString, null);
            av.Show();
        }
        
        NotifyDelegateTransactionCancelled();
        m_processingTransaction = false;
    }
    
    private void RestoreTransaction(PaymentTransaction transaction)
    {
    }
    
    /// <summary>
    /// Each store callback handler wraps the event, enqueues it under the lock, tells the delegate
    /// a transaction was added and then tries to drain the queue; replay methods call these too.
    /// </summary>
    private void PurchaseSucceeded(GooglePurchase purchase)
    {
        var transaction = new PaymentTransaction(PaymentState.SKPaymentTransactionStatePurchased, purchase.productId, null);
        
        lock(m_transactionQueue)
        {
            m_transactionQueue.Enqueue(transaction);
        }
        
        NotifyDelegateTransactionAdded();
        ProcessNextTransaction();
    }
    
    /// <summary>
    /// Same as PurchaseSucceeded but takes the store id from the receipt's sku; EntitlePurchases
    /// replays receipts through it.
    /// </summary>
    private void AmazonPurchaseSucceeded(AmazonReceipt purchase)
    {
        var transaction = new PaymentTransaction(PaymentState.SKPaymentTransactionStatePurchased, purchase.sku, null);
        
        lock(m_transactionQueue)
        {
            m_transactionQueue.Enqueue(transaction);
        }
        
        NotifyDelegateTransactionAdded();
        ProcessNextTransaction();
    }
    
    /// <summary>
    /// Failures carry no product id and the numeric response is not stored; FailedTransaction looks
    /// for codes inside the error string instead.
    /// </summary>
    private void PurchaseFailed(string error, int response)
    {
        var transaction = new PaymentTransaction(PaymentState.SKPaymentTransactionStateFailed, null, error);
        
        lock(m_transactionQueue)
        {
            m_transactionQueue.Enqueue(transaction);
        }
        
        NotifyDelegateTransactionAdded();
        ProcessNextTransaction();
    }
    
    private void AmazonPurchaseFailed(string reason)
    {
        PurchaseFailed(reason, -1);
    }
    
    private void ConsumePurchaseSucceeded(GooglePurchase purchase)
    {
        var transaction = new PaymentTransaction(PaymentState.ConsumePurchaseSucceeded, purchase.productId, null);
        
        lock(m_transactionQueue)
        {
            m_transactionQueue.Enqueue(transaction);
        }
        
        NotifyDelegateTransactionAdded();
        ProcessNextTransaction();
    }
    
    private void ConsumePurchaseFailed(string error)
    {
        var transaction = new PaymentTransaction(PaymentState.ConsumePurchaseFailed, null, error);
        
        lock(m_transactionQueue)
        {
            m_transactionQueue.Enqueue(transaction);
        }
        
        NotifyDelegateTransactionAdded();
        ProcessNextTransaction();
    }
    
    // consume the specified purchases
    public void ConsumePurchases(List<GooglePurchase> purchases)
    {
        // receive all purchases at once
        if (purchases == null)
          return;
        
        // Only consumables are replayed; each goes to CompleteTransaction, which asks the store to
        // consume it, and the grant follows when that succeeds. An empty list does nothing.
        foreach (GooglePurchase purchase in purchases)
        {
            ProductId productId = ShopCatalogUtils.GetProductIdFromAppStoreId(m_appData.m_shopCatalog, purchase.productId);
            
            ShopProduct product = m_appData.m_shopCatalog.m_products[(int)productId];
            
            if (product.m_consumable)
            {
                // send fake purchase succeeded event if consuming
                PurchaseSucceeded(purchase);
            }
        }
    }

    // entitle the specified amazon purchases
    public void EntitlePurchases(List<AmazonReceipt> purchases)
    {
        // receive all purchases at once
        if (purchases == null)
          return;
        
        // Set around the loop so ContactServer skips analytics for grants finished inside it; a
        // consumable's grant comes later, after the flag is cleared.
        m_entitlingPurchases = true;
        
        foreach (AmazonReceipt purchase in purchases)
        {
            ProductId productId = ShopCatalogUtils.GetProductIdFromAppStoreId(m_appData.m_shopCatalog, purchase.sku);
            
            ShopProduct product = m_appData.m_shopCatalog.m_products[(int)productId];
            
            AmazonPurchaseSucceeded(purchase);
        }
        
        m_entitlingPurchases = false;
    }

    // restore the specified purchases
    public void RestorePurchases(List<GooglePurchase> purchases)
    {
        // receive all purchases at once
        if (purchases == null)
          return;
        
        m_entitlingPurchases = true;
        
        foreach (GooglePurchase purchase in purchases)
        {
            ProductId productId = ShopCatalogUtils.GetProductIdFromAppStoreId(m_appData.m_shopCatalog, purchase.productId);
            
            ShopProduct product = m_appData.m_shopCatalog.m_products[(int)productId];
            
            // Consumables are skipped here; ConsumePurchases is the method that replays them.
            if (!product.m_consumable)
            {
                // send fake purchase succeeded event to properly entitle item purchase
                PurchaseSucceeded(purchase);
            }
        }
        
        m_entitlingPurchases = false;
    }

    // restore purchases performed on other devices
    public void RestoreCompletedTransactions()
    {
        // Marks a restore as pending so the next inventory result is applied; the query covers
        // every product id the price downloader lists for the catalog.
        m_restoringPurchases = true;
        
        List<string> productIdStrings = ShopCatalogPriceDownloader.GetShopProductIds(m_appData);
        
        GoogleIAB.queryInventory(productIdStrings.ToArray());
    }
    
    private void QueryInventorySucceeded(List<GooglePurchase> purchases, List<GoogleSkuInfo> skus)
    {
        // Inventory results that arrive with no restore pending are ignored.
        if (!m_restoringPurchases)
          return;
        
        // Cleared before replaying so any later inventory result is ignored rather than applied
        // again.
        m_restoringPurchases = false;
        
        RestorePurchases(purchases);
        
        NotifyDelegateRestoreFinished();
    }
    
    private void QueryInventoryFailed(string error)
    {
        if (!m_restoringPurchases)
          return;
        
        m_restoringPurchases = false;
        
        string okString = Loc.NSLocalizedString("OK", "OK");
        string title = Loc.NSLocalizedString("Restore failed", "String indicating that the restore operation failed.");
        string message = Loc.NSLocalizedString("Please, try again later.", "String asking the user to try again later.");
        UIAlertView av = new UIAlertView(title, message, null, okString, null);
        av.Show();
        
        // A failed restore reaches the delegate as a cancellation, not as RestoreFinished.
        NotifyDelegateTransactionCancelled();
    }
}
} // namespace end
