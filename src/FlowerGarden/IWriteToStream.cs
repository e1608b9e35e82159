/*
 * Contract for types that serialize themselves through a caller-supplied BinaryWriter.
 */
using UnityEngine;
using System.IO;

namespace FlowerGarden
{
    public interface IWriteToStream
    {
        void Write(BinaryWriter writer);
    }
}
