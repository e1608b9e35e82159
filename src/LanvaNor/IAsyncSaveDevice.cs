using System.IO;

namespace LanvaNor
{
	/// <summary>
	/// Action performed on a file stream
	/// </summary>
	public delegate void FileAction(Stream stream);

	/// <summary>
	/// Defines a storage device for saving and loading files
	/// </summary>
	public interface IAsyncSaveDevice
	{
		bool IsReady { get; }

		/// <summary>
		/// The action gets the open stream. The return value reports whether the operation ran.
		/// </summary>
		bool Save(string container, string filename, FileAction saveFileAction);

		bool Load(string container, string filename, FileAction loadFileAction);

		string[] GetFiles(string container, string pattern);

		bool FileExists(string container, string filename);

		void Delete(string container, string filename);
	}
}
