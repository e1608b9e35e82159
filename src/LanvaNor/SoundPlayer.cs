using System.Collections.Generic;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Media;

namespace LanvaNor
{
	/// <summary>
	/// Loads and plays the game's music (one song at a time, through MediaPlayer) and sound
	/// effects. Initialize must run before anything is played.
	/// </summary>
	public sealed class SoundPlayer
	{
		static readonly SoundPlayer instance = new SoundPlayer();

		ContentManager contentMgr;
		readonly Dictionary<SoundEffect, SoundEffectInstance> effectInstances = new Dictionary<SoundEffect, SoundEffectInstance>();

		SoundPlayer()
		{
		}

		public static SoundPlayer Instance
		{
			get { return instance; }
		}

		/// <summary>
		/// Keeps the content manager sounds are loaded with and gives MediaPlayer the engine audio
		/// source music plays on.
		/// </summary>
		public void Initialize(ContentManager contentMgr)
		{
			this.contentMgr = contentMgr;
			if (MediaPlayer.Source == null)
			{
				MediaPlayer.Source = new UnityEngine.GameObject("SoundPlayer").AddComponent<UnityEngine.AudioSource>();
			}
		}

		public float MusicVolume
		{
			get { return MediaPlayer.Volume; }
			set { MediaPlayer.Volume = value; }
		}

		/// <summary>
		/// False while the game must leave music to another player; MediaPlayer always yields
		/// control here.
		/// </summary>
		public bool GameCanPlayMusic()
		{
			return MediaPlayer.GameHasControl;
		}

		/// <summary>
		/// Null when the song is not shipped.
		/// </summary>
		public Song LoadSong(string name)
		{
			return contentMgr.Load<Song>(name.Replace("\\", "/"));
		}

		/// <summary>
		/// Plays the song in a loop in place of the current one; null is ignored.
		/// </summary>
		public void PlaySong(Song song)
		{
			MediaPlayer.Play(song);
		}

		public void StopSong()
		{
			MediaPlayer.Stop();
		}

		/// <summary>
		/// Null when the sound is not shipped.
		/// </summary>
		public SoundEffect LoadSound(string name)
		{
			return contentMgr.Load<SoundEffect>(name.Replace("\\", "/"));
		}

		/// <summary>
		/// Plays the effect once at the volume (0 to 1); playing it again restarts it. A null
		/// effect (one that failed to load) is ignored.
		/// </summary>
		public void PlaySound(SoundEffect sfx, float volume)
		{
			if (sfx == null || sfx.IsDisposed)
			{
				return;
			}
			SoundEffectInstance effectInstance;
			if (!effectInstances.TryGetValue(sfx, out effectInstance))
			{
				effectInstance = sfx.CreateInstance();
				effectInstances[sfx] = effectInstance;
			}
			PlaySound(effectInstance, volume);
		}

		/// <summary>
		/// Plays the instance from the start at the volume, looping if it is set to loop.
		/// </summary>
		public void PlaySound(SoundEffectInstance sfx, float volume)
		{
			if (sfx == null)
			{
				return;
			}
			sfx.Volume = volume;
			sfx.Play();
		}

		public void StopSound(SoundEffectInstance sfx)
		{
			if (sfx != null)
			{
				sfx.Stop();
			}
		}
	}
}
