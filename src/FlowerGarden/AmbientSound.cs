/*
 * Plays one background track, either an ambient sound chosen by the ambient mode or a music track.
 * PlayTrack unloads and loads only when no player exists or the track mode differs. SetAmbientMode
 * swaps the ambient file only while the ambient track is active.
 */
using System.Threading;
using LanvaNor;

namespace FlowerGarden
{
	public class AmbientSound
	{
		private BackgroundMusicMode m_mode;
		private System.Threading.Timer m_soundFadeInTimer;
		private AmbientMode m_ambientMode;
		private Sound m_sound = new Sound();

		public void SetAmbientMode(AmbientMode mode)
		{
			if ( m_ambientMode == mode ) {
				return;
			}
			// The new mode is stored even when ambient is not playing, so a later
			// PlayTrack(Ambient) loads the matching file.
			m_ambientMode = mode;
			// Restart the background music.
			if ( m_mode == BackgroundMusicMode.Ambient ) {
				m_sound.Unload();
				PlayAmbientSound();
			}
		}

		public void PlayAmbientSound()
		{
			if ( m_soundFadeInTimer != null ) {
				m_soundFadeInTimer.Dispose();
			}
			if ( m_ambientMode == AmbientMode.Day ) {
				SoundUtils.Load(ref m_sound, "Ambient01", "m4a");
			} else {
				SoundUtils.Load(ref m_sound, "Ambient02", "m4a");
			}
			m_sound.m_volume = 0.05f;
			m_sound.m_volume = 1.0f;
			m_sound.Play(-1);
		}
		private void SoundFadeIn(object state)
		{
			m_sound.SetVolume(m_sound.m_volume + 0.05f);
			// Each tick adds 0.05, so from 0.05 the volume reaches 1.0 after 19 ticks. The 0.9999
			// threshold allows for float rounding, so the timer is still disposed.
			if ( m_sound.m_volume >= 0.9999f ) {
				m_soundFadeInTimer.Dispose();
				m_soundFadeInTimer = null;
			}
		}
		public void Stop()
		{
			if ( m_sound.m_player != null ) {
				m_sound.Unload();
			}
		}
		public void SetVolume(float volume)
		{
			m_sound.SetVolume(volume);
		}
		public void PlayTrack(BackgroundMusicMode mode)
		{
			// When playing ambient, only reload sounds if the mode changed.
			if ( ( m_sound.m_player == null ) || ( mode != m_mode ) ) {
				m_sound.Unload();
				switch ( mode ) {
				case BackgroundMusicMode.Ambient:
					AudioSystemUtils.SetUpAudioSession(!AudioSystemUtils.IsIPodPlaying());
					if ( m_soundFadeInTimer != null ) {
						m_soundFadeInTimer.Dispose();
						m_soundFadeInTimer = null;
					}
					PlayAmbientSound();
					break;
				case BackgroundMusicMode.Music:
					AudioSystemUtils.SetUpAudioSession(!AudioSystemUtils.IsIPodPlaying());
					if ( m_soundFadeInTimer != null ) {
						m_soundFadeInTimer.Dispose();
						m_soundFadeInTimer = null;
					}
					SoundUtils.Load(ref m_sound, "Music00", "m4a");
					m_sound.m_volume = 0.7f;
					m_sound.Play(-1);
					break;
				default:
					break;
				}
				// m_mode is updated even for unhandled modes, which only unload the sound.
				m_mode = mode;
			}
		}
	}
}
