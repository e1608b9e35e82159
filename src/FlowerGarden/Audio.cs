/*
 * Picks the background audio: music or ambient sounds, and day or night ambience.
 */
namespace FlowerGarden
{
	public enum BackgroundMusicMode 
	{ 
		Ambient, 
		Music 
	};
	
	
	public enum AmbientMode { Day, Night };
}
