/*
 * Success and failure callbacks for downloading shop catalog prices.
 */
using UnityEngine;



namespace FlowerGarden
{
	public interface ShopCatalogPriceDownloaderDelegate
	{
		void PricesDownloadSucceeded();
		void PricesDownloadFailed();
	};
}
