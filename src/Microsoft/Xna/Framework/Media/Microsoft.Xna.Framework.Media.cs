/*
 * Emulates XNA music playback through a Unity AudioSource, which must be assigned to Source before
 * Volume, Play or Stop is used. State always reports Stopped, GameHasControl always true and
 * IsRepeating always false.
 */
using FlowerGarden;
using UnityEngine;

namespace Microsoft.Xna.Framework.Media
{
    public static class MediaPlayer
	{
	    public static AudioSource Source { get; set; }

        public static bool GameHasControl
        {
            get { return true; }
        }

        public static bool IsRepeating
        {
            get { return false; }
            set { }
        }

        public static MediaState State
        {
            get { return MediaState.Stopped; }
        }

        public static float Volume
        {
            get { return Source.volume; }
            set { Source.volume = value; }
        }
		
		public static event System.EventHandler<System.EventArgs> MediaStateChanged;
		
		/// <summary>
		/// Loops the clip whatever IsRepeating was set to, since IsRepeating's setter stores
		/// nothing; a null song or clip is ignored.
		/// </summary>
		public static void Play (Song song)
		{
            if (song != null && song.Clip != null)
            {
                Source.loop = true;
                Source.clip = song.Clip;
                Source.Play();
            }
        }
		
		public static void Stop()
		{
            Source.Stop();
        }
	}
	
	public sealed class Song : System.IDisposable
	{
        public AudioClip Clip { get; set; }

        /// <summary>
        /// Clearing Clip after unloading makes a second Dispose do nothing.
        /// </summary>
        public void Dispose()
        {
            if (Clip != null)
            {
                UnityEngine.Resources.UnloadAsset(Clip);
                Clip = null;
            }
        }
    }
}
