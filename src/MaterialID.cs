/// <summary>
/// Count must stay last; its value is the number of materials.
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
	AlphaBlendZ,
	WaterShell,
	NonPremultiplied,
	NonPremultipliedZ,
	Screen,
	TagInfo,
	Text,
	Count
}
