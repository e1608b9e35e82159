/*
 * Loads music files from the Sounds folder into Sound objects through the shared SoundPlayer. The
 * shorter overloads default the volume to 1.0 and preload to false.
 */
using System.IO;
using Microsoft.Xna.Framework;
using LanvaNor;
using Microsoft.Xna.Framework.Media;

namespace FlowerGarden
{
    public class SoundUtils
    {
        //
        //     Constructors
        //
        
        public SoundUtils() { }
        
        //
        //     Public methods
        //
        
        public static void Load(ref Sound sound, string name, string type)
        {
            Load(ref sound, name, type, 1.0f, false);
        }

        public static void Load(ref Sound sound, string name, string type, float volume)
        {
            Load(ref sound, name, type, volume, false);
        }
        
        public static void Load(ref Sound sound, string name, string type, float volume, bool preload)
        {
            // When sound is disabled nothing loads, and the Sound keeps its current song, which is
            // null for a new Sound.
            if (Sound.s_disabled) return;

            string file = Path.Combine("Sounds", name);
            sound.m_player = SoundPlayer.Instance.LoadSong(file);
            sound.m_volume = volume;
        }
    }
}
