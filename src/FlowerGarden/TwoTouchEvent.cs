/*
 * Two-finger gesture data: current center and finger distance, their deltas, their starting
 * values, and a timestamp.
 */
using UnityEngine;

namespace FlowerGarden
{
	public struct TwoTouchEvent
	{
		public Vec2 m_center;
		public float m_dist;
		public Vec2 m_deltaCenter;
		public float m_deltaDist;
		public Vec2 m_centerStart;
		public float m_distStart;
		public float m_timestamp;
	}
}
