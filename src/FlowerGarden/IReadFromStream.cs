using System.IO;

namespace FlowerGarden
{
	/// <summary>
	/// Defines a interface for reading from a stream
	/// </summary>
	public interface IReadFromStream
	{
		void Read (BinaryReader reader);
	}
}
