using UnityEngine;

/// <summary>
/// Everything the engine needs to draw one queued mesh: the mesh, its matrices, up to two
/// textures with their mix factor, the material to use, the colors and the lights.
/// </summary>
public struct DrawMeshData
{
	public Mesh mesh;
	public Matrix4x4 world;
	public Matrix4x4 projection;
	public Texture2D mainTexture;
	public Texture2D subTexture;
	/// <summary>
	/// Weight of subTexture against mainTexture, 0 to 1; only the dual-texture materials read it.
	/// </summary>
	public float textureFactor;
	public MaterialID materialId;
	public Color diffuseColor;
	public Color envColor;
	public LightingData lighting;

	public DrawMeshData(Mesh mesh, Matrix4x4 world, Matrix4x4 projection, Texture2D mainTexture, Texture2D subTexture,
		float textureFactor, MaterialID materialId, Color diffuseColor, Color envColor, LightingData lighting)
	{
		this.mesh = mesh;
		this.world = world;
		this.projection = projection;
		this.mainTexture = mainTexture;
		this.subTexture = subTexture;
		this.textureFactor = textureFactor;
		this.materialId = materialId;
		this.diffuseColor = diffuseColor;
		this.envColor = envColor;
		this.lighting = lighting;
	}
}
