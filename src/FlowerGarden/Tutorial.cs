/*
 * Stores tutorial progress and serializes it as a single Int32; Read expects exactly what Write
 * produced.
 */
using System.IO;

namespace FlowerGarden
{
    public struct Tutorial
    {
        public TutorialState state;

        public void Write( BinaryWriter writer )
        {
            writer.Write( (int) state );
        }

        public void Read( BinaryReader reader )
        {
            state = (TutorialState) reader.ReadInt32();
        }
    }
}
