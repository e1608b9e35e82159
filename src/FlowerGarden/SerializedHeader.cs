/*
 * Pair of unsigned values giving a serialized block's data type and version.
 */
using UnityEngine;


namespace FlowerGarden
{
	public struct SerializedHeader
	{
		public uint m_dataType;
		public uint m_version;
	};
}
