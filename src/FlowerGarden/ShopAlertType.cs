/*
 * Kinds of shop alert, with Invalid = 0 as the default of an unset field.
 */
using UnityEngine;

namespace FlowerGarden
{
	public enum ShopAlertType
	{
		Invalid = 0,
		EditName,
		PromoCheck,
		GiftingExplanation,
		CreditQuestion,
		PromoError,

	};
}
