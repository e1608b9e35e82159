/*
 * Holds a float start a, end b and a start time; Write emits the three as consecutive binary
 * floats and Read reads them back in the same a, b, startT order, so the two must change together.
 */
using UnityEngine;

using System.IO;

namespace FlowerGarden {
public struct ParamRange
{
    public float a; // start
    public float b; // end
    public float startT; // _start_ time used for timing synchronization (e.g. animation with bloom)
    
    public ParamRange(float a_, float b_)
    {
        a = a_;
        b = b_;
        startT = 0;
    }
    
    public ParamRange(float a_, float b_, float t)
    {
        a = a_;
        b = b_;
        startT = t;
    }
    
    public void Write(System.IO.BinaryWriter writer)
    {
        writer.Write(a);
        writer.Write(b);
        writer.Write(startT);
    }
    
    public static ParamRange Read(System.IO.BinaryReader source)
    {
        ParamRange res = new ParamRange();
        
        res.a = source.ReadSingle();
        res.b = source.ReadSingle();
        res.startT = source.ReadSingle();
        
        return res;
    }
}
} // namespace end
