using System.IO;

namespace Microsoft.Xna.Framework
{
	/// <summary>
	/// Opens files shipped with the game, through the engine's Resources folder; the name is the
	/// path under it, e.g. "Content/GroundGeom.model".
	/// </summary>
	public static class TitleContainer
	{
		/// <summary>
		/// Returns a read-only stream over the whole file; throws FileNotFoundException when the
		/// file is not shipped.
		/// </summary>
		public static Stream OpenStream(string name)
		{
			string path = name.Replace("\\", "/");
			var asset = UnityEngine.Resources.Load(path, typeof(UnityEngine.TextAsset)) as UnityEngine.TextAsset;
			if (asset == null)
			{
				throw new FileNotFoundException("Title file not found: " + name, name);
			}
			return new MemoryStream(asset.bytes, false);
		}
	}
}
