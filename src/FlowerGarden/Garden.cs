/*
 * Two plain data structs: GardenInfo holds a garden's purchase and load flags, its GardenId and
 * its ground and overlay images, and GridCoords holds a page, row and column position.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Media;

using UnityEngine;

#region Garden Info structure
namespace FlowerGarden
{      
	public struct GardenInfo
	{
		public bool m_purchased;
		public bool m_loaded;
		
		public GardenId m_gardenId;
		public UIImageView m_groundImage;
		public UIImageView m_overlayImage;
		
		/// <summary>
		/// The int argument is ignored; it only gives the struct a constructor that sets these
		/// starting values.
		/// </summary>
		public GardenInfo( int parameterless )
		{
			m_purchased = false;
			m_loaded = false;
			m_gardenId = GardenId.Initial;
			m_groundImage = null;
			m_overlayImage = null;

		}
	}
}
#endregion

namespace FlowerGarden
{            
	public struct GridCoords
	{
		public int page;
		public int row;
		public int col;
		
		/// <summary>
		/// Sets every coordinate to -1, whereas default(GridCoords) leaves them all at 0.
		/// </summary>
		private GridCoords( int parameterless )
		{
			page = -1;
			row = -1;
			col = -1;
		}
	}
}
