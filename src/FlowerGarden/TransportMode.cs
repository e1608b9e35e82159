/*
 * Ways to send, with None = 0 first and Count = 5 after the four real ones.
 */
using UnityEngine;

namespace FlowerGarden
{
	public enum TransportMode
	{
		None = 0,
		Email,
		Facebook,
		SMS,
		Twitter,
		Count
	}
}
