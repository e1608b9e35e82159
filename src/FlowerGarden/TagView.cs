/*
 * Tag alert kinds and tag transitions, each with zero meaning invalid or none.
 */
using UnityEngine;

namespace FlowerGarden
{
	public enum TagAlertType
	{
		Invalid = 0,
		EditEmail,
		OwnFacebookStream,
	};
	
	public enum TagTransition
	{
		None = 0,
		ToEdit,
		FromEdit,
	};
}
