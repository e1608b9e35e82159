/*
 * Callback that delivers the latest news value together with a count.
 */
using UnityEngine;

namespace FlowerGarden
{	
	public interface NewsCheckerDelegate
	{
		void LatestNewsReceived(int latest, int count);		
	};
}
