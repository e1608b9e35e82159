/*
 * Position x, y and texture coordinates u, v for one quad corner.
 */
using UnityEngine;

namespace FlowerGarden
{
	struct QuadVertex
	{
		float x;
		float y;
		float u;
		float v;
	};
}
