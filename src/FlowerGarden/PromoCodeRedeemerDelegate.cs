/*
 * Reports promo-code redemption: error text, download start, or granted product id and amount.
 */
using UnityEngine;


namespace FlowerGarden
{
	public interface PromoCodeRedeemerDelegate
	{
		void PromoCodeError(string title, string msg);
		void PromoCodeStartedDownload();
		void PromoCodeSuccessful(int productId, int amount);
	};

}
