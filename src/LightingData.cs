using UnityEngine;

/// <summary>
/// The fixed-function lights of a BasicEffect as engine values: whether lighting is on, the
/// ambient and emissive colors and three directional lights. The default value means unlit.
/// </summary>
public struct LightingData
{
	public const int LightCount = 3;

	public bool enabled;
	public Color ambient;
	public Color emissive;
	public bool[] lightEnabled;
	public Vector3[] lightDirection;
	public Color[] lightDiffuse;
	public Color[] lightSpecular;

	public LightingData(Microsoft.Xna.Framework.Graphics.BasicEffect effect)
	{
		enabled = effect.LightingEnabled;
		ambient = ToColor(effect.AmbientLightColor);
		emissive = ToColor(effect.EmissiveColor);
		lightEnabled = new bool[LightCount];
		lightDirection = new Vector3[LightCount];
		lightDiffuse = new Color[LightCount];
		lightSpecular = new Color[LightCount];
		var lights = new Microsoft.Xna.Framework.Graphics.DirectionalLight[]
		{
			effect.DirectionalLight0, effect.DirectionalLight1, effect.DirectionalLight2
		};
		for (int i = 0; i < LightCount; i++)
		{
			lightEnabled[i] = lights[i].Enabled;
			var direction = lights[i].Direction;
			lightDirection[i] = new Vector3(direction.X, direction.Y, direction.Z);
			lightDiffuse[i] = ToColor(lights[i].DiffuseColor);
			lightSpecular[i] = ToColor(lights[i].SpecularColor);
		}
	}

	static Color ToColor(Microsoft.Xna.Framework.Vector3 rgb)
	{
		return new Color(rgb.X, rgb.Y, rgb.Z, 1f);
	}
}
