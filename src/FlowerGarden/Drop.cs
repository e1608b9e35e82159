/*
 * Holds one drop's 2D position and velocity, plus a depth value and a size.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;


namespace FlowerGarden
{
	internal struct Drop
	{
		public Vec2 m_pos;
		public Vec2 m_vel;
		public float m_z;
		public float m_size;
	}

}
