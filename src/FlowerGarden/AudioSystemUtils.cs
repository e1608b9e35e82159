/*
 * Static helpers that send sound loading and playback to LanvaNor.SoundPlayer. Each played sound's
 * volume is multiplied by the AudioSystem's volumeFactor. Turning sound effects off sets that
 * factor to zero, so sounds are still played but at zero volume.
 */
namespace FlowerGarden
{

using XnaAudio = Microsoft.Xna.Framework.Audio;

public class AudioSystemUtils
{
    public AudioSystemUtils () { }
				
    public static void CheckForErrors()
    {
    }
    
    /// <summary>
    /// Reports outside music as playing whenever the sound player says the game may not play its
    /// own music.
    /// </summary>
    public static bool IsIPodPlaying()
    {
        return !(LanvaNor.SoundPlayer.Instance.GameCanPlayMusic());
    }
    
    public static void SetUpAudioSession(bool musicPlaying)
    {
    }

    public static void Init(ref AudioSystem audio, bool soundEffectsOn, bool musicPlaying)
    {
        // With effects off, the factor is 0, so every later Play call passes volume 0.
        audio.volumeFactor = soundEffectsOn ? 1.0f : 0.0f;

        SetUpAudioSession(musicPlaying);
    }

    public static void Resign(ref AudioSystem audio)
    {
    }

    public static void Restore(ref AudioSystem audio, bool musicPlaying)
    {
        SetUpAudioSession(musicPlaying);
    }

    public static void Shutdown(ref AudioSystem audio)
    {
    }

    /// <summary>
    /// Names are looked up under the Sounds folder, so "chime" becomes "Sounds" joined to "chime"
    /// with the platform's path separator.
    /// </summary>
    public static XnaAudio.SoundEffect Load(string name)
    {
        var path = System.IO.Path.Combine("Sounds", name);
        return LanvaNor.SoundPlayer.Instance.LoadSound(path);
    }

    /// <summary>
    /// Always returns 0. The final volume is the requested volume times volumeFactor, so 0.8 plays
    /// at 0.8 with effects on and at 0 with them off.
    /// </summary>
    public static int Play(XnaAudio.SoundEffect sfx, float volume, Vec2 pos, AudioSystem audio)
    {
        LanvaNor.SoundPlayer.Instance.PlaySound(sfx, volume * audio.volumeFactor);
        return 0;
    }

    public static int Play(XnaAudio.SoundEffectInstance sfx, float volume, Vec2 pos, AudioSystem audio)
    {
        LanvaNor.SoundPlayer.Instance.PlaySound(sfx, volume * audio.volumeFactor);
        return 0;
    }
}
} // end namespace FlowerGarden
