namespace FlowerGarden
{
	/// <summary>
	/// Shows the pot's water on a plant just grown from its growth info (PlantGrower.Grow sets the
	/// plant afresh each frame, so this applies on top each frame). The shine of freshly watered
	/// plants (m_extraGloss) is added to petals and leaves. A dry pot (water state below 0, down to
	/// -1) turns petals, leaves and stem towards straw and curls the petals; an overwatered pot
	/// (above 0, up to 1) darkens them and lets petals and leaves droop.
	/// </summary>
	public class PlantWaterStateUtils
	{
		static readonly Color DryPetalColor = new Color(0.62f, 0.5f, 0.3f);
		static readonly Color DryLeafColor = new Color(0.6f, 0.55f, 0.3f);
		static readonly Color SoggyColor = new Color(0.3f, 0.28f, 0.22f);

		public static void Update(ref PlantInfo info, WaterInfo water)
		{
			info.m_petalInfo.m_gloss += water.m_extraGloss;
			info.m_foliageInfo.m_leafInfo.m_gloss += water.m_extraGloss;

			float state = Clamp.Do(-1.0f, 1.0f, water.m_waterState);
			if (state < 0.0f)
			{
				float dry = -state;
				info.m_petalInfo.m_colorInner = Mix(info.m_petalInfo.m_colorInner, DryPetalColor, 0.7f * dry);
				info.m_petalInfo.m_colorOuter = Mix(info.m_petalInfo.m_colorOuter, DryPetalColor, 0.7f * dry);
				info.m_foliageInfo.m_leafInfo.m_colorInner = Mix(info.m_foliageInfo.m_leafInfo.m_colorInner, DryLeafColor, 0.6f * dry);
				info.m_foliageInfo.m_leafInfo.m_colorOuter = Mix(info.m_foliageInfo.m_leafInfo.m_colorOuter, DryLeafColor, 0.6f * dry);
				info.m_stemInfo.m_color = Mix(info.m_stemInfo.m_color, DryLeafColor, 0.5f * dry);
				info.m_petalInfo.m_curvature += 0.6f * dry;
			}
			else if (state > 0.0f)
			{
				float soggy = state;
				info.m_petalInfo.m_colorInner = Mix(info.m_petalInfo.m_colorInner, SoggyColor, 0.4f * soggy);
				info.m_petalInfo.m_colorOuter = Mix(info.m_petalInfo.m_colorOuter, SoggyColor, 0.4f * soggy);
				info.m_foliageInfo.m_leafInfo.m_colorInner = Mix(info.m_foliageInfo.m_leafInfo.m_colorInner, SoggyColor, 0.4f * soggy);
				info.m_foliageInfo.m_leafInfo.m_colorOuter = Mix(info.m_foliageInfo.m_leafInfo.m_colorOuter, SoggyColor, 0.4f * soggy);
				info.m_stemInfo.m_color = Mix(info.m_stemInfo.m_color, SoggyColor, 0.3f * soggy);
				info.m_petalArrangement.m_insertionAngle += 0.3f * soggy;
				info.m_foliageInfo.m_insertionAngle += 0.3f * soggy;
			}
		}

		static Color Mix(Color a, Color b, float t)
		{
			return new Color(Lerp.Do(a.r, b.r, t), Lerp.Do(a.g, b.g, t), Lerp.Do(a.b, b.b, t), a.a);
		}
	}
}
