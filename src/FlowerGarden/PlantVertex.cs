using Microsoft.Xna.Framework.Graphics;

namespace FlowerGarden
{
	/// <summary>
	/// A stem or flower-body vertex: position and normal, drawn with the plant material.
	/// </summary>
	public struct PlantVertex : IVertexComponents
	{
		public float x, y, z;
		public float nx, ny, nz;

		// Microsoft.Xna.Framework.Graphics.IVertexComponents implementation
		public bool HasPosition() { return true; }
		public bool HasNormal() { return true; }
		public bool HasTexCoord(int index) { return false; }
		public bool HasColor() { return false; }

		public Microsoft.Xna.Framework.Vector3 GetPosition()
		{
			return new Microsoft.Xna.Framework.Vector3(x, y, z);
		}

		public Microsoft.Xna.Framework.Vector3 GetNormal()
		{
			return new Microsoft.Xna.Framework.Vector3(nx, ny, nz);
		}

		public Microsoft.Xna.Framework.Vector2 GetTexCoord(int index)
		{
			return Microsoft.Xna.Framework.Vector2.Zero;
		}

		public Microsoft.Xna.Framework.Color GetColor()
		{
			return Microsoft.Xna.Framework.Color.White;
		}

		public MaterialID MaterialID
		{
			get { return global::MaterialID.Plant; }
		}
	}

	/// <summary>
	/// Plant vertices kept as the engine arrays of a locked mesh (positions and normals), the
	/// plant counterpart of PetalVertices. The count starts at 0 and the geometry code raises it
	/// as it fills the arrays, up to capacity.
	/// </summary>
	public struct PlantVertices
	{
		public UnityEngine.Vector3[] position;
		public UnityEngine.Vector3[] normal;

		public int count;
		public int capacity;

		public PlantVertices(UnityEngine.Vector3[] position, UnityEngine.Vector3[] normal, int vertexCount)
		{
			this.position = position;
			this.normal = normal;

			this.count = 0;

			this.capacity = vertexCount;
		}

		public int GetCount()
		{
			return this.count;
		}
	}
}
