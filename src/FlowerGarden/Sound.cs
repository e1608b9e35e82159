/*
 * Wraps one loaded Song for playback through the shared LanvaNor SoundPlayer, with a per-sound
 * volume scaled by a global master volume. The static s_disabled flag turns Play, Stop and
 * SetVolume into no-ops, and Unload stops playback before disposing the song.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Media;

namespace FlowerGarden
{
    public class Sound
    {
        //
        //      Public data
        //
        
        public static bool s_disabled = false;
        /// <summary>
        /// Every sound's effective volume is multiplied by this value.
        /// </summary>
        public static float s_masterVolume = 0.8f;

        public Song m_player;
        public float m_volume = 1.0f;
        
        //
        //      Constructors
        //
        
        public Sound() { }
        
        //
        //      Destructor
        //

        ~Sound()
        {
            // The finalizer releases only this Sound's song and leaves the shared player alone.
            if (m_player != null)
            {
                m_player.Dispose();
                m_player = null;
            }
        }
        
        //
        //      Public methods
        //
        
        public void Unload()
        {
            Stop();
            
            if (m_player != null)
            {
                m_player.Dispose();
                m_player = null;
            }
        }
        
        public void Play(int loops)
        {
            if (s_disabled) return;
            
            // Effective volume is m_volume times the master volume, for example 1.0 × 0.8 = 0.8.
            // The player is shared, so the last Play or SetVolume call sets the level.
            LanvaNor.SoundPlayer.Instance.MusicVolume = m_volume * Sound.s_masterVolume;
            LanvaNor.SoundPlayer.Instance.PlaySong(m_player);
        }
        
        public void Stop()
        {
            if (s_disabled) return;
            LanvaNor.SoundPlayer.Instance.StopSong();
        }
        
        public void SetVolume(float volume)
        {
            if (s_disabled) return;
            
            m_volume = volume;
            LanvaNor.SoundPlayer.Instance.MusicVolume = m_volume * s_masterVolume;
        }
    }
}
