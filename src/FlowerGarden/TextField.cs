/*
 * Names which text field is meant, with Any = 0 as default.
 */
using UnityEngine;

namespace FlowerGarden
{
	public enum TextField
	{
		Any = 0,
		Tag,
		ToField,
	};
}
