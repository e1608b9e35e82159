/*
 * Contract for types that set themselves up through a single Init call.
 */
using LanvaNor;


namespace FlowerGarden
{
	public interface IInitStruct
	{
		void Init();
	}
}
