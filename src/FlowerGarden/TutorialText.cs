/*
 * Five tutorial text ids, Welcome = 0 through Done = 4.
 */
using UnityEngine;

namespace FlowerGarden
{
	public enum TutorialText
	{
		Welcome = 0, 
		Water,
		Cut,
		Send,
		Done,
	}	
}
