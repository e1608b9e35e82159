/*
 * One touch's current position, delta, start position and timestamp.
 */
using UnityEngine;

namespace FlowerGarden
{
	public struct SingleTouchEvent
	{
		public Vec2 m_pos;
		public Vec2 m_delta;		
		public Vec2 m_startPos;
		public float m_timestamp;
	}
}
