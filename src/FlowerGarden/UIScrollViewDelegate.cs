/*
 * Scroll view callbacks for snapping and for the end of dragging, each given the sending view.
 */
using UnityEngine;

namespace FlowerGarden
{
	public interface UIScrollViewDelegate
	{
		void ScrollViewDidSnap(UIScrollView sender);
		void ScrollViewDidEndDragging(UIScrollView sender);
		
	}
}
