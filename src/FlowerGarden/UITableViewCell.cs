/*
 * Single-member style, selection, separator and accessory enums for table cells; each member is 0,
 * so a default-initialized field already holds it.
 */
using Microsoft.Xna.Framework.Graphics;

namespace FlowerGarden
{
	public enum UITableViewCellStyle
	{
		UITableViewCellStyleDefault = 0
	}
	
	public enum UITableViewCellSelectionStyle
	{
		UITableViewCellSelectionStyleNone = 0,
	}
	
	public enum UITableViewCellSeparatorStyle
	{
		UITableViewCellSeparatorStyleNone = 0
	}
	
	public enum UITableViewCellAccessoryType
	{
		UITableViewCellAccessoryDisclosureIndicator = 0,
			
	}
}
