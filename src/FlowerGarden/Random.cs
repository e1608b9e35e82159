/*
 * RandomUtils samples values and points from the shapes it is given, using Random. Random is a
 * seeded linear congruential generator that produces 15-bit values. While stubs remain, the
 * generator returns queued fractions instead of generated values.
 */
namespace FlowerGarden
{
using System;

public class RandomUtils
{
// returns a random float from a gaussian distribution.
	public static float GetFloatGaussian (Random random, float min, float max, int samples)
    {
		float val = 0.0f;
		for(int i = 0; i < samples; i++)
        {
			val += random.GetFloat (min, max);
		}
		val /= samples;
		return val;
	}
	
	public static Vec2 RandomPointOnCircle (Vec2 center, float radius, Random random)
    {
		float angle = random.GetFloat (0.0f, 2.0f * PureMath.PI);
		float cosAngle = (float)Math.Cos(angle);
		float sinAngle = (float)Math.Sin(angle);
		float offsetX = radius * cosAngle;
		float offsetY = radius * sinAngle;
		return center + new Vec2( offsetX, offsetY );
	}
	
	public static Vec2 RandomPointOnDisk (Vec2 center, float radius, Random random)
	{
		//random radius and angle
		float random01 = random.GetFloat (0.0f, 1.0f);
		// The square root spreads points evenly by area; a plain uniform radius would crowd them
		// toward the centre.
		float sqrtRand = (float)Math.Sqrt(random01);
		float angle = random.GetFloat (0.0f, 2.0f * PureMath.PI);
		
		//cos/sin of angle
		float cosAngle = (float)Math.Cos(angle);
		float sinAngle = (float)Math.Sin(angle);
		
		//point on unit circle
		float offsetX = sqrtRand * cosAngle;
		float offsetY = sqrtRand * sinAngle;
		
		//elongate/scale around centre and translate
		return center + new Vec2( offsetX*radius, offsetY*radius );
	}
	
	public static Vec4 RandomPointOnSphere (Vec4 center, float radius, Random random)
    {
		//random angle
		float angle = random.GetFloat (0.0f, 2.0f * PureMath.PI);
		
		//cos/sin of angle
		float cosAngle = (float)Math.Cos(angle);
		float sinAngle = (float)Math.Sin(angle);
		
		//point on unit circle (with random z)
		float planeOffsetZ = random.GetFloat (-1.0f, 1.0f);
		float planeRadius = (float)Math.Sqrt(1.0f - (planeOffsetZ*planeOffsetZ));
		
		float offsetZ = planeOffsetZ;
		float offsetX = (planeRadius * cosAngle);
		float offsetY = (planeRadius * sinAngle);
		
		//elongate / scale
		float elongX = offsetX * radius;
		float elongY = offsetY * radius;
		float elongZ = offsetZ * radius;
		
		Vec4 offset = new Vec4(elongX, elongY, elongZ, 0.0f);
		
		//translate
		return center + offset;
	}	
}

public class Random
{
	/// <summary>
	/// 0x7FFF = 32767, the largest 15-bit value CustomRand can return.
	/// </summary>
	const int				RAND_MAX = 0x7FFF;
	const float				RandMax	 = 0x7FFF;	
	
	uint					m_next;
    int                     m_stubsRemaining;
    float[]                 m_stubs;

	public Random ()
    {
        m_next = 1;
        m_stubsRemaining = 0;
        m_stubs = new float[8];
	}
	
	public void SetSeed(int seed)
    {
		m_next = (uint) seed;
	}
	
	public float GetFloat (float min, float max)
    {
        if (m_stubsRemaining > 0)
        {
            m_stubsRemaining--;
		    return Lerp.Do(min, max, m_stubs[m_stubsRemaining]);
        }
        
		int ret = CustomRand();
		// ratio falls in 0..1, both ends included.
		float ratio = ret / RandMax;
		return Lerp.Do( min, max, ratio ); 
	}
	
    public float GetFloat(Range range)
    {
        return GetFloat(range.min, range.max);
    }
    
    public int GetInt (int min, int max)
	{
        if (m_stubsRemaining > 0)
        {
            m_stubsRemaining--;
            float zeroToOne = m_stubs[m_stubsRemaining];
            // Lerping to max+1 and then clamping keeps max reachable. For example, with 0..2, a
            // stub of 0.99 gives 2.97 → 2, and 1.0 gives 3, clamped to 2.
            int toReturn = (int)Lerp.Do((float)min, (float)(max+1), zeroToOne);
            return Math.Min(toReturn, max);
        }
        
		// The modulo gives min..max inclusive for ranges that fit in 32768 values.
		return ((CustomRand() % ((max-min) + 1)) + min);
	}

    //if you stub a stream of random numbers they will be used in a FIFO pattern
    public void StubPercentages(float[] stubs, int stubCount)
    {
        // Stubs are stored reversed and consumed from the end, so stubs[0] comes out first;
        // stubCount must not exceed 8.
        for(int i = 0; i < stubCount; i++)
            m_stubs[stubCount - i - 1] = stubs[i];

        m_stubsRemaining = stubCount;
    }
    
	int CustomRand()
	{  
	  	// The multiply wraps modulo 2^32, and bits 16 to 30 of the new state are returned.
	  	m_next = m_next * 1103515245 + 12345;
  	  	return (((int)(m_next >> 16)) & RAND_MAX);
	}
}

}
