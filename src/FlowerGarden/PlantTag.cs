/*
 * PlantTagParams holds fixed tag and seed sizes and offsets. PlantTag animates a tag's selection
 * and flip through three CubicInterpolators that advance only when Update is called. Select,
 * Deselect and Flip start each interpolation from its current value, so reversing mid-animation
 * continues from where it is rather than jumping.
 */
using LanvaNor;

namespace FlowerGarden
{
	public class PlantTagParams
	{
		public const float Width = 0.035f;
		public const float Height = 0.070f;
		public const float FinalDestHeight = 256.0f;
		public const float FinalDestWidth = 128.0f;
		public const float FinalDestSeedWidth = 85.0f;
		public const float FinalDestSeedHeight = 96.0f;

		public const float SeedWidth = 0.022f; 
		public const float SeedHeight = 0.024847059f; 
		public static Vec4 SeedOffset = new Vec4(-0.001f, 0.042f, 0.0f);

		public static Vec2 FinalDestSeedOffset = new Vec2(4.0f, 72.0f);
	}

	// Information used for storing and updating details behind tags
	public class PlantTag
	{
		public const uint TagColorNormal = 0x00FDD01D;
		public const uint TagColorConstantBlooms = 0x0090AC4D;

		private const float SelectDuration = 0.3f;
		private const float FlipDuration = 0.4f;

		/// <summary>
		/// Stays true through the fade-out after Deselect; Update clears it.
		/// </summary>
		public bool m_selected; // if it is part of animimation, not whether it is selected, use tagT for that

		public Vec4 m_posPotSpace;
		public float m_yRot;

		public Vec2 m_startPos;

		public CubicInterpolator m_tagSizeT;
		public CubicInterpolator m_backgroundAlpha;
	
		public CubicInterpolator m_flip;

		public PlantTag(int parameterless)
		{
			m_selected = false;
			m_posPotSpace = new Vec4 (0.09f, -0.01f, -0.06f, 1.0f);
			m_yRot = 0.0f;
			m_startPos = new Vec2 (0.0f, 0.0f);
			m_tagSizeT = new CubicInterpolator(0);
			m_backgroundAlpha = new CubicInterpolator(0);
			m_flip = new CubicInterpolator(0);
	 	}

		public void Update(float dt)
		{
			m_backgroundAlpha.Update(dt);
			// Cleared only once the background fade has stopped at about zero, so the tag stays in
			// the animation while it fades.
			if (!m_backgroundAlpha.m_active && m_backgroundAlpha.m_current < 0.0001f)
			{
				m_selected = false;
			}

			m_tagSizeT.Update(dt);
			m_flip.Update(dt);
		}

		public void Select(Vec2 startPosSS)
		{
			m_startPos = startPosSS;
			// Fades the background to 0.4 and grows the tag from 0 to 1 over the same duration.
			m_backgroundAlpha.Start(0.0f, 0.4f, SelectDuration);
			m_tagSizeT.Start(0.0f, 1.0f, SelectDuration);
			m_selected = true;
		}

		public void Deselect()
		{
			m_backgroundAlpha.Start(m_backgroundAlpha.m_current, 0.0f, SelectDuration);
			m_tagSizeT.Start(m_tagSizeT.m_current, 0.0f, SelectDuration);
			// A flipped tag is flipped back as it shrinks.
			if (m_flip.m_current > 0.0001f)
			{
				Flip();
			}
		}

		public void Flip()
		{
			// Toggles by the current value: near 0 heads to 1, otherwise to 0. For example, a flip
			// halfway at 0.5 reverses toward 0.
			float target = m_flip.m_current < 0.0001f ? 1.0f : 0.0f;
			m_flip.Start(m_flip.m_current, target, FlipDuration);
		}
	}
}
