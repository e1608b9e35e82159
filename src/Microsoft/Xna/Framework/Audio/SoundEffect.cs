using System;

namespace Microsoft.Xna.Framework.Audio
{
	/// <summary>
	/// A loaded sound over an engine audio clip. Instances made from it play through engine
	/// audio sources on one shared scene object.
	/// </summary>
	public sealed class SoundEffect : IDisposable
	{
		static UnityEngine.GameObject sourceHost;

		public SoundEffect(UnityEngine.AudioClip clip)
		{
			Clip = clip;
		}

		public UnityEngine.AudioClip Clip { get; private set; }

		public bool IsDisposed { get { return Clip == null; } }

		public SoundEffectInstance CreateInstance()
		{
			return new SoundEffectInstance(this, CreateSource());
		}

		internal static UnityEngine.AudioSource CreateSource()
		{
			if (sourceHost == null)
			{
				sourceHost = new UnityEngine.GameObject("SoundEffects");
			}
			return sourceHost.AddComponent<UnityEngine.AudioSource>();
		}

		public void Dispose()
		{
			if (Clip != null)
			{
				UnityEngine.Resources.UnloadAsset(Clip);
				Clip = null;
			}
		}
	}

	/// <summary>
	/// One playable copy of a sound effect with its own engine audio source, so it can loop and be
	/// stopped on its own.
	/// </summary>
	public sealed class SoundEffectInstance
	{
		readonly SoundEffect effect;
		readonly UnityEngine.AudioSource source;
		float volume = 1f;

		internal SoundEffectInstance(SoundEffect effect, UnityEngine.AudioSource source)
		{
			this.effect = effect;
			this.source = source;
			source.clip = effect.Clip;
		}

		public bool IsLooped { get; set; }

		/// <summary>
		/// 0 to 1; values outside are clamped.
		/// </summary>
		public float Volume
		{
			get { return volume; }
			set
			{
				volume = Math.Max(0f, Math.Min(1f, value));
				source.volume = volume;
			}
		}

		/// <summary>
		/// Playing while the engine source plays (a non-looped sound stops when its clip ends).
		/// </summary>
		public SoundState State
		{
			get { return source.isPlaying ? SoundState.Playing : SoundState.Stopped; }
		}

		public void Play()
		{
			source.clip = effect.Clip;
			source.loop = IsLooped;
			source.volume = volume;
			source.Play();
		}

		public void Stop()
		{
			source.Stop();
		}
	}
}
