/*
 * Purchase outcomes: the four transaction-state names, then consume success and failure, numbered
 * 0 to 5 in declaration order.
 */
using UnityEngine;

namespace FlowerGarden
{
	public enum PaymentState
	{
		SKPaymentTransactionStatePurchasing,
		SKPaymentTransactionStatePurchased,
		SKPaymentTransactionStateFailed,
		SKPaymentTransactionStateRestored,	
		ConsumePurchaseSucceeded,
		ConsumePurchaseFailed
	};
	

}
