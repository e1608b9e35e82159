/*
 * Three navigation states: idle, scrolling this view itself, or scrolling a neighbor.
 */
using UnityEngine;

namespace FlowerGarden
{
	public enum NavigationState
	{
		Idle,
		ScrollingSelf,
		ScrollingNeighbor
		
	};
}
