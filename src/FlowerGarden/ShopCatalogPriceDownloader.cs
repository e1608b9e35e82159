/*
 * Fetches store prices for the shop catalog through the Google Play billing plugin and writes them
 * into the catalog held by the shared AppData. The constructor subscribes to the plugin's events
 * and starts initialization. When billing is reported supported, the static flags are set and
 * Start queries inventory for the SKUs that GetShopProductIds selects. A successful query replaces
 * the catalog's prices, notifies the delegate, and passes the returned purchases to the
 * transaction handler. A failure only clears the in-progress flag and notifies the delegate.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

namespace FlowerGarden {
	public class ShopCatalogPriceDownloader {
		public ShopCatalogPriceDownloader(AppData appData) {
			m_appData = appData;

			// Avoid multiple initializations. GoogleIAB should do this,
			//  but some users are complaining of excessive binds.
			if (!m_billingInitialized) {
				// Each handler is bound to this instance. m_billingInitialized is set only inside
				// the billing callbacks, so the guard skips later constructions only after an
				// earlier initialization has reported back.
				GoogleIABManager.queryInventorySucceededEvent += QueryInventorySucceeded;
				GoogleIABManager.queryInventoryFailedEvent += QueryInventoryFailed;

				GoogleIABManager.billingSupportedEvent += BillingSupported;
				GoogleIABManager.billingNotSupportedEvent += BillingNotSupported;

				string publicKey = "YOUR_GOOGLE_PLAY_LICENSE_PUBLIC_KEY";
				GoogleIAB.init(publicKey);
			}
		}

		/// <summary>
		/// These flags are static, so every instance shares them: a later instance sees the support
		/// result without waiting for a callback.
		/// </summary>
		static bool m_billingInitialized = false;
		static bool m_billingSupported = false;

		public static bool IsBillingSupported {
			get { return m_billingSupported; }
		}

		// Callbacks: Should be invoked in the same order as calls.
		void BillingSupported() {
			m_billingInitialized = true;
			m_billingSupported = true;

			// Signature auto-verification is turned on before the first query. The price query
			// then starts right away.
			GoogleIAB.setAutoVerifySignatures(true);
			Start();
		}

		void BillingNotSupported(string error) {
			m_billingInitialized = true;
			m_billingSupported = false;
		}

		void SdkAvailable(bool isTestMode) {
			m_billingInitialized = true;
			m_billingSupported = true;
		}

		void GetUserIdResponse(string userId) {
			Debug.Log("GetUserIdResponse: " + userId);
		}

		public void SetDelegate(ShopCatalogPriceDownloaderDelegate callback) {
			m_delegate = callback;
		}

		public void Start () {
			// Start does nothing until billing has been reported supported, and while a query is
			// outstanding. The success and failure paths both clear m_queryInProgress.
			if (!m_billingSupported) return;
			if (m_queryInProgress) return;

			m_queryInProgress = true;
			List<string> skus = GetShopProductIds(m_appData);
			GoogleIAB.queryInventory(skus.ToArray());
		}

		public static List<string> GetShopProductIds(AppData appData) {
			List<string> productIds = new List<string>((int)ProductId.Count);
			for (int i = 0; i < (int)ProductId.Count; ++i) {
				ShopProduct product = appData.m_shopCatalog.m_products[i];
				// Products with m_alreadyIncluded set, or with m_getPriceFromStore false, are left
				// out. In Initialize the latter covers the three gift fertilizers and Credit.
				if (product.m_alreadyIncluded || !product.m_getPriceFromStore) continue;
				string appStoreId = ShopProductUtils.CreateAppStoreId(product);
				productIds.Add(appStoreId);
			}
			return productIds;
		}

		// Request callbacks
		void QueryInventorySucceeded(List<GooglePurchase> purchases, List<GoogleSkuInfo> skus) {
			// Prices are stored and the delegate is told before the returned purchases go to the
			// transaction handler.
			RequestDidReceiveResponse(skus);
			ConsumePurchases(purchases);
		}

		void QueryInventoryFailed(string error) {
			RequestDidFailWithError(error);
		}

		void ItemDataRequestFailed() {
			RequestDidFailWithError(string.Empty);
		}
		void ItemDataRequestFinished(List<string> unavailableSkus, List<AmazonItem> availableItems) {
			RequestDidReceiveResponse(availableItems);
		}

		void RequestDidReceiveResponse(List<GoogleSkuInfo> skProducts) {
			// Clear prices
			for (int i = 0; i < (int)ProductId.Count; i++) {
				// Clearing first means any product missing from the response ends up with a null
				// price rather than a stale one.
				m_appData.m_shopCatalog.m_prices[i] = null;
			}

			// Load prices
			for (int i = 0, count = skProducts.Count; i < count; i++) {
				GoogleSkuInfo skProduct = skProducts[i];
				// Lookup uses the text after the last dot. A SKU of a.b.fertilizer2 maps to
				// ProductId.Fertilizer2, while a SKU matching no product name gives Invalid and is
				// skipped.
				ProductId productId = ShopCatalogUtils.GetProductIdFromAppStoreId(m_appData.m_shopCatalog, skProduct.productId);
				if (productId != ProductId.Invalid) {
					m_appData.m_shopCatalog.m_prices[(int)productId] = skProduct.price;
				}
			}
			m_appData.m_shopCatalog.m_pricesLoaded = true;

			m_queryInProgress = false;

			// Callback
			if (m_delegate != null) {
				m_delegate.PricesDownloadSucceeded();
			}
		}

		void RequestDidReceiveResponse(List<AmazonItem> skProducts) {
			// Clear prices
			for (int i = 0; i < (int)ProductId.Count; i++) {
				// This follows the same steps as the Google overload, but matches on each item's
				// sku field.
				m_appData.m_shopCatalog.m_prices[i] = null;
			}

			// Load prices
			for (int i = 0, count = skProducts.Count; i < count; i++) {
				AmazonItem skProduct = skProducts[i];
				ProductId productId = ShopCatalogUtils.GetProductIdFromAppStoreId(m_appData.m_shopCatalog, skProduct.sku);
				if (productId != ProductId.Invalid) {
					m_appData.m_shopCatalog.m_prices[(int)productId] = skProduct.price;
				}
			}
			m_appData.m_shopCatalog.m_pricesLoaded = true;

			m_queryInProgress = false;

			// Callback
			if (m_delegate != null) {
				m_delegate.PricesDownloadSucceeded();
			}
		}

		// This could be a slot id error or a network error.
		void RequestDidFailWithError (string error) {
			// On failure, m_prices and m_pricesLoaded are left as they were, so any prices from an
			// earlier success remain.
			m_queryInProgress = false;

			if (m_delegate != null) {
				m_delegate.PricesDownloadFailed();
			}
		}

		void ConsumePurchases(List<GooglePurchase> purchases) {
			// With no transaction handler, the purchases are not passed on.
			if (m_appData.m_transactionHandler != null) {
				m_appData.m_transactionHandler.ConsumePurchases(purchases);
			}
		}

		void PurchaseUpdatesRequestFailed() {}

		void PurchaseUpdatesRequestSuccessful(List<string> revokedSkus, List<AmazonReceipt> receipts) {
			if (m_appData.m_transactionHandler != null) {
				m_appData.m_transactionHandler.EntitlePurchases(receipts);
			}
		}

		AppData m_appData;
		ShopCatalogPriceDownloaderDelegate m_delegate;

		bool m_queryInProgress;
	}
}
