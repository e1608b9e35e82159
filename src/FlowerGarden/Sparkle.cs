/*
 * Per-sparkle data: a 3D position, hw, start time and duration, alpha, rotation and rotation
 * velocity.
 */
using UnityEngine;

namespace FlowerGarden
{
	public struct Sparkle
	{
		public float posX;
		public float posY;
		public float posZ;
		public float hw;
		public float startTime;
		public float duration;
		public float alpha;
		public float rot;
		public float rotVel;
	};
	
}
