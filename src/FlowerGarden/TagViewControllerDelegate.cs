/*
 * Tag view lifecycle callbacks: did appear, will disappear and did disappear.
 */
using UnityEngine;

namespace FlowerGarden
{
	public interface TagViewControllerDelegate
	{
		void TagViewDidAppear();
		void TagViewWillDisappear();
		void TagViewDidDisappear();
	}
}
