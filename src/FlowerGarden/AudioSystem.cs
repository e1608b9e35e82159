/*
 * Holds the shared sound state: a volume factor that scales each played sound, and 30 source slots
 * that start with id zero and are marked reusable.
 */
namespace FlowerGarden
{
using XnaAudio = Microsoft.Xna.Framework.Audio;

public class AudioSystemParams
{
    public const int MaxSourceCount = 30;
}

public class AudioSystem
{
    public float volumeFactor = 1.0f;
    public uint[] sourceIds = new uint[AudioSystemParams.MaxSourceCount];
    public bool[] reusable = new bool[AudioSystemParams.MaxSourceCount];

    public AudioSystem()
    {
        for (int i = 0; i < AudioSystemParams.MaxSourceCount; ++i)
        {
            sourceIds[i] = 0;
            reusable[i] = true;
        }
    }
}
} // end namespace FlowerGarden
