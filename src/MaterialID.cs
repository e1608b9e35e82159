/// <summary>
/// Names the render materials; Count comes last and equals 21.
/// </summary>
public enum MaterialID
{
	Default,
	DefaultZOff,
	Plant,
	Petal,
	Shadows,
	AlphaBlend,
	SolidColor,
	Sparkle,
	Additive,
	Drops,
	Gloss,
	Dirt,
	DualBackground,
	DualForeground,
	AlphaBlendZOn,
	WaterShell,
	NonPremultiplied,
	NonPremultipliedZOn,
	Screen,
	TagInfo,
	Text,
	Count
}
