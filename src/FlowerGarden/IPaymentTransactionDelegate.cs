/*
 * Callbacks for purchase progress: a transaction added, started, completed with a count, or
 * cancelled, plus download start and restore finish.
 */
using Microsoft.Xna.Framework;

namespace FlowerGarden
{
	public interface IPaymentTransactionDelegate
	{
		void TransactionAdded();
		
		void TransactionStarted(ProductId productId);
		
		void TransactionCompleted(ProductId productId, int count);
		
		void TransactionCancelled();
		
		void DownloadStarted();
		
		void RestoreFinished();
	}
}
